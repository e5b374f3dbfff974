/*
 * Tests the time-series helpers. These interpolate by time, linearly between neighbouring samples
 * and by extending the end segments beyond them, for a SortedList of doubles, a SortedList of
 * TimeValue entries blended through caller-supplied add and scale functions, and a List of
 * TimeValue. The tests also cover trapezoid averages over fixed windows, Fourier coefficients over
 * whole base periods computed on one thread or several, and a list's time span and average step.
 * The three containers in each test hold the same samples, so their results must agree.
 */
using Hi.Physics;
using SyraVo;

namespace Tests;

public class TimeSeriesTests
{
    private static TimeSpan S(double seconds) => TimeSpan.FromSeconds(seconds);

    [Fact]
    public void GetInterpolatedValueByTime_EveryOverload_InterpolatesBetweenSamples()
    {
        var sorted = new SortedList<double, double> { [0] = 0, [1] = 10, [2] = 30 };
        var list = new List<TimeValue> { new(S(0), 0), new(S(1), 10), new(S(2), 30) };
        // The TimeValue entries are keyed by their time in seconds, so this container holds the
        // same samples as the other two.
        var items = new SortedList<double, TimeValue>(list.ToDictionary(e => e.Timecode.TotalSeconds));

        // Time 1.5 lies halfway between (1, 10) and (2, 30), giving 20.
        Assert.Equal(20, sorted.GetInterpolatedValueByTime(1.5), 12);
        // The add and scale functions let the generic overload blend two TimeValue entries; the
        // blend also carries the interpolated time of 1.5 s.
        var item = items.GetInterpolatedValueByTime(1.5, (a, b) => a + b, (a, s) => a * s);
        Assert.Equal(20, item.value, 12);
        Assert.Equal(S(1.5), item.Timecode);
        Assert.Equal(20, list.GetInterpolatedValueByTime(S(1.5)), 12);
        // On a sample the stored value comes back.
        Assert.Equal(10, sorted.GetInterpolatedValueByTime(1));
        // On an exact key, the stored instance itself comes back rather than a blended copy.
        Assert.Same(list[1], items.GetInterpolatedValueByTime(1, (a, b) => a + b, (a, s) => a * s));
        Assert.Equal(10, list.GetInterpolatedValueByTime(S(1)));
    }

    [Fact]
    public void GetInterpolatedValueByTime_BeyondTheSamples_ExtrapolatesTheEndSegments()
    {
        var sorted = new SortedList<double, double> { [0] = 0, [1] = 10, [2] = 30 };
        var list = new List<TimeValue> { new(S(0), 0), new(S(1), 10), new(S(2), 30) };
        var items = new SortedList<double, TimeValue>(list.ToDictionary(e => e.Timecode.TotalSeconds));

        // Time -0.5 extends the first segment (slope 10) to 0 - 5 = -5, and time 2.5 extends the
        // last segment (slope 20) to 30 + 10 = 40.
        Assert.Equal(-5, sorted.GetInterpolatedValueByTime(-0.5), 12);
        Assert.Equal(40, sorted.GetInterpolatedValueByTime(2.5), 12);
        Assert.Equal(-5, items.GetInterpolatedValueByTime(-0.5, (a, b) => a + b, (a, s) => a * s).value, 12);
        Assert.Equal(40, items.GetInterpolatedValueByTime(2.5, (a, b) => a + b, (a, s) => a * s).value, 12);
        Assert.Equal(-5, list.GetInterpolatedValueByTime(S(-0.5)), 12);
        Assert.Equal(40, list.GetInterpolatedValueByTime(S(2.5)), 12);
    }

    [Fact]
    public void GetInterpolatedAvgValueByTime_Windows_AreTrapezoidAverages()
    {
        // The doc's example: (0, 0) to (3, 3) in windows of 1.
        KeyValuePair<double, double>[] ramp = [new(0, 0), new(3, 3)];
        KeyValuePair<double, double>[] rampAvg = [new(0.5, 0.5), new(1.5, 1.5), new(2.5, 2.5)];
        // Each window's average sits at the window's middle; on the line y = t, the average over
        // [0, 1] is 0.5.
        Assert.Equal(rampAvg, ramp.GetInterpolatedAvgValueByTime(1));
        Assert.Equal(rampAvg, ramp.GetInterpolatedAvgValueByTime(1, (a, b) => a + b, (a, s) => a * s));

        // A sample inside a window, one on its end, one past the next end, and a partial last
        // window averaged over the half window it covers.
        KeyValuePair<double, double>[] mixed = [new(0, 0), new(0.5, 1), new(1, 0), new(2.5, 3)];
        // In window [0, 1] the peak at 0.5 gives a triangle of area 0.5. In window [1, 2] the line
        // rises from 0 to 2, averaging 1. The partial window [2, 2.5] runs from 2 to 3, averaging
        // 2.5.
        KeyValuePair<double, double>[] mixedAvg = [new(0.5, 0.5), new(1.5, 1), new(2.5, 2.5)];
        Assert.Equal(mixedAvg, mixed.GetInterpolatedAvgValueByTime(1));
        Assert.Equal(mixedAvg, mixed.GetInterpolatedAvgValueByTime(1, (a, b) => a + b, (a, s) => a * s));
    }

    /// <summary>
    /// A timecoded sample with two channels, so one transform can run several value functions at
    /// once.
    /// </summary>
    private sealed class Sample(TimeSpan timecode, double a, double b) : ITimecoded
    {
        public TimeSpan Timecode { get; set; } = timecode;
        public double A = a;
        public double B = b;
    }

    [Fact]
    public void FourierTransform_OffsetSine_GivesMeanAndHarmonic()
    {
        // 2 + sin(2πt) over one base period of 1 s.
        var times = Enumerable.Range(0, 1001).Select(i => i / 1000.0).ToList();
        var values = times.Select(t => new TimeValue(S(t), 2 + Math.Sin(2 * Math.PI * t))).ToList();
        var samples = times.Select(t => new Sample(S(t), 2 + Math.Sin(2 * Math.PI * t), 3 * Math.Cos(2 * Math.PI * t))).ToList();
        Func<Sample, double>[] funcs = [s => s.A, s => s.B];

        foreach (var threadNum in new[] { 1, 3 })
        {
            // Element 0 holds the mean, 2. Element 1 holds the first harmonic, where the sine part
            // lands in y, giving (0, 1), and a cosine part would land in x. Running with 1 thread
            // and with 3 must give the same coefficients.
            var series = values.FourierTransformSeries(S(1), S(0.25), threadNum);
            Assert.Equal(4, series.Count);
            AssertVec(new(2, 0), series[0]);
            AssertVec(new(0, 1), series[1]);
            AssertVec(new(0, 0), series[2]);

            var ap = values.FourierTransformApSeries(S(1), S(0.25), threadNum);
            Assert.Equal(1, ap[1].Amplitude, 4);
            // The harmonic (0, 1) has amplitude 1 and phase π/2.
            Assert.Equal(Math.PI / 2, ap[1].Phase_rad, 4);

            // The multi-function result is indexed first by harmonic and then by function.
            // Function B, 3cos(2πt), gives (3, 0) at harmonic 1.
            var multi = samples.FourierTransformSeries(S(1), S(0.25), funcs, threadNum);
            AssertVec(new(2, 0), multi[0][0]);
            AssertVec(new(0, 0), multi[0][1]);
            AssertVec(new(0, 1), multi[1][0]);
            AssertVec(new(3, 0), multi[1][1]);
            Assert.Equal(3, samples.FourierTransformApSeries(S(1), S(0.25), funcs, threadNum)[1][1].Amplitude, 4);
        }

        // The singletons take the span of the samples as the period.
        AssertVec(new(2, 0), values.FourierTransformSingleton(0));
        // With the 1 s span as the period, an argument of 0 gives the mean and 2π gives the first
        // harmonic.
        AssertVec(new(0, 1), values.FourierTransformSingleton(2 * Math.PI));
        AssertVec(new(3, 0), samples.FourierTransformSingleton(2 * Math.PI, funcs)[1]);
    }

    [Fact]
    public void FourierTransformSeries_SpanPastWholeBasePeriods_IntegratesTheWholePeriodsOnly()
    {
        // 3 + 2cos(2πt) on [0, 2.5] s with a 1 s base: only [0, 2] s enters the integrals.
        var times = Enumerable.Range(0, 251).Select(i => i / 100.0).ToList();
        var values = times.Select(t => new TimeValue(S(t), 3 + 2 * Math.Cos(2 * Math.PI * t))).ToList();
        var samples = times.Select(t => new Sample(S(t), 3 + 2 * Math.Cos(2 * Math.PI * t), 0)).ToList();

        var series = values.FourierTransformSeries(S(1), S(0.5));
        AssertVec(new(3, 0), series[0]);
        // Only the x (cosine) part is checked, to 2 decimals, on a grid of 0.01 s.
        Assert.Equal(2, series[1].x, 2);
        var multi = samples.FourierTransformSeries(S(1), S(0.5), [s => s.A]);
        AssertVec(new(3, 0), multi[0][0]);
        Assert.Equal(2, multi[1][0].x, 2);
    }

    /// <summary>
    /// Compares the components to 4 decimals, since the coefficients come from numeric integration
    /// over the samples.
    /// </summary>
    private static void AssertVec(vec2d_t expected, vec2d_t actual)
    {
        Assert.Equal(expected.x, actual.x, 4);
        Assert.Equal(expected.y, actual.y, 4);
    }

    [Fact]
    public void Periods_SpanAndAverageStep()
    {
        var list = new List<TimeValue> { new(S(1), 0), new(S(2), 0), new(S(4), 0) };
        // The span is 4 - 1 = 3 s, and the average step is 3 s over 2 intervals, or 1.5 s; an
        // empty list has a zero span.
        Assert.Equal(S(3), list.GetFullPeriod());
        Assert.Equal(S(1.5), list.GetAvgTimeInterval());
        Assert.Equal(TimeSpan.Zero, new List<TimeValue>().GetFullPeriod());
    }
}
