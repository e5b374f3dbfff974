namespace SyraVo;

/// <summary>
/// Interpolation, unit conversions and small numeric helpers shared by the geometry, colour and
/// time-series code.
/// </summary>
public static class MathUtil
{
    /// <summary>
    /// (v - a) / (b - a): 0 at a, 1 at b; values outside [a, b] give ratios outside [0, 1].
    /// </summary>
    public static double GetInterpolationRatio(double a, double b, double v) => (v - a) / (b - a);

    public static double GetInterpolationRatio(TimeSpan a, TimeSpan b, TimeSpan v) => (v - a) / (b - a);

    public static double GetInterpolationRatio<TKey>(TKey a, TKey b, TKey key, Func<TKey, TKey, TKey> minusFunc, Func<TKey, TKey, double> divFunc)
        => divFunc(minusFunc(key, a), minusFunc(b, a));

    /// <summary>
    /// a at ratio 0, b at ratio 1.
    /// </summary>
    public static double Interpolate(double a, double b, double ratio) => a + (b - a) * ratio;

    public static T Interpolate<T>(T a, T b, double ratio, Func<T, T, T> addingFunc, Func<T, double, T> scalingFunc)
        => addingFunc(scalingFunc(a, 1 - ratio), scalingFunc(b, ratio));

    /// <summary>
    /// Interpolates the two items at the ratio of <paramref name="key"/> between their own keys.
    /// </summary>
    public static TItem Interpolate<TItem, TKey>(TItem a, TItem b, TKey key, Func<TItem, TKey> getKeyFunc, Func<TKey, TKey, TKey> minusFunc, Func<TKey, TKey, double> divFunc, Func<TItem, TItem, TItem> addingFunc, Func<TItem, double, TItem> scalingFunc)
        => Interpolate(a, b, GetInterpolationRatio(getKeyFunc(a), getKeyFunc(b), key, minusFunc, divFunc), addingFunc, scalingFunc);

    public static double Convert_mmds_To_mmdmin(double feedrate_mmds) => feedrate_mmds * 60;
    public static double Convert_mmdmin_To_mmds(double feedrate_mmdmin) => feedrate_mmdmin / 60;
    public static double Convert_radds_To_rpm(double speed_radds) => speed_radds * 60 / (2 * Math.PI);
    public static double Convert_rpm_To_radds(double speed_rpm) => speed_rpm * 2 * Math.PI / 60;

    public static double ToDeg(double rad) => rad * 180 / Math.PI;
    public static double ToRad(double deg) => deg * Math.PI / 180;

    /// <summary>
    /// Brings v into [min, max] by whole periods of (max - min): a value already inside, max
    /// included, stays as it is, and one outside lands in [min, max).
    /// </summary>
    public static double Cycle(double v, double min, double max)
    {
        if (v >= min && v <= max) return v;
        var period = max - min;
        return v - Math.Floor((v - min) / period) * period;
    }

    /// <summary>
    /// 0, 1/2, 1/4, 3/4, 1/8, 5/8, 3/8, 7/8, …: each index halves the unit interval ever finer,
    /// so consecutive indices spread evenly over [0, 1). It is the bit-reversed index read as a
    /// binary fraction.
    /// </summary>
    public static double BinaryDividentSequence(int index)
    {
        var r = 0.0;
        var weight = 0.5;
        for (var n = index; n > 0; n >>= 1, weight /= 2)
        {
            if ((n & 1) != 0) r += weight;
        }
        return r;
    }

    public static double Erf(double v) => MathNet.Numerics.SpecialFunctions.Erf(v);

    /// <summary>
    /// Real roots of a·t² + b·t + c = 0, ascending; returns how many there are. A double root
    /// counts once and is given in both outputs; a degenerate linear equation gives one root, and
    /// an equation with no roots (or only 0 = 0) gives 0 with NaN outputs.
    /// </summary>
    public static int SolveQuadratic(double c, double b, double a, out double t1, out double t2)
    {
        t1 = t2 = double.NaN;
        if (a == 0)
        {
            if (b == 0) return 0;
            t1 = t2 = -c / b;
            return 1;
        }
        var d = b * b - 4 * a * c;
        if (d < 0) return 0;
        if (d == 0)
        {
            t1 = t2 = -b / (2 * a);
            return 1;
        }
        // Avoids cancellation between -b and the root of d.
        var q = -(b + Math.CopySign(Math.Sqrt(d), b)) / 2;
        var r1 = q / a;
        var r2 = c / q;
        (t1, t2) = r1 < r2 ? (r1, r2) : (r2, r1);
        return 2;
    }
}
