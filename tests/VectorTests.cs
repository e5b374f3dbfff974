/*
 * Tests the vector types. For vec3d_t: arithmetic, dot and cross products, matrix transforms,
 * rotations and angles, binary form, and strict, CSV and loose text parsing. For vec2d_t:
 * conversion from Vec2i, angle and amplitude-phase, growing a box, text and binary. For dvec3d_t,
 * a point paired with a normal: how operators and matrices treat each half. Also covered are
 * Polar3d conversion and the degree view of an angle resolution.
 */
using Hi.Physics;
using SyraVo;
using SyraVo.Resolution;

namespace Tests;

public class VectorTests
{
    private static void Near(vec3d_t expected, vec3d_t actual) => Assert.True(expected.Equals(actual, 1e-12), $"{expected} != {actual}");

    [Fact]
    public void Vec3d_ArithmeticBinaryAndMatrix_GiveTheExpectedPoint()
    {
        var a = new vec3d_t(1, 2, 3);
        var b = new vec3d_t(4, -5, 6);
        Assert.Equal(new vec3d_t(5, -3, 9), a + b);
        Assert.Equal(new vec3d_t(-3, 7, -3), a - b);
        Assert.Equal(new vec3d_t(0.5, 1, 1.5), a / 2);
        // The dot product is 4 - 10 + 18 = 12.
        Assert.Equal(12.0, a.Dot(b));
        // The cross product is (2·6 - 3·(-5), 3·4 - 1·6, 1·(-5) - 2·4) = (27, 6, -13).
        Assert.Equal(new vec3d_t(27, 6, -13), a.GetCross(b));
        Assert.Equal(vec3d_t.Cross(a, b), a.GetCross(b));
        Assert.Equal(1.0, (b * 3).GetNormalized().Length, 12);
        // A matrix built from one vector translates by it: (1, 2, 3) + (5, 0, 0).
        Near(new vec3d_t(6, 2, 3), a * new mat4d_t(new vec3d_t(5, 0, 0)));

        using var stream = new MemoryStream();
        a.WriteBin(new BinaryWriter(stream));
        stream.Position = 0;
        Assert.Equal(a, vec3d_t.ReadBin(new BinaryReader(stream)));
    }

    [Fact]
    public void Vec3d_RotationsAndAngles_FollowTheRightHand()
    {
        Near(vec3d_t.UnitZ, vec3d_t.UnitY.GetXRotation(Math.PI / 2));
        Near(vec3d_t.UnitX, vec3d_t.UnitZ.GetYRotation(Math.PI / 2));
        Near(vec3d_t.UnitY, vec3d_t.UnitX.GetZRotation(Math.PI / 2));
        // Without a reference axis the angle is unsigned, so -X is π away. With +Z as the
        // reference, the angle is measured counterclockwise, so -Y lies at 3π/2.
        Assert.Equal(Math.PI / 2, vec3d_t.UnitX.GetRadian(new vec3d_t(0, 3, 0)), 12);
        Assert.Equal(Math.PI, vec3d_t.UnitX.GetRadian(-vec3d_t.UnitX), 12);
        Assert.Equal(Math.PI / 2, vec3d_t.UnitX.GetRadian(vec3d_t.UnitY, vec3d_t.UnitZ), 12);
        Assert.Equal(3 * Math.PI / 2, vec3d_t.UnitX.GetRadian(-vec3d_t.UnitY, vec3d_t.UnitZ), 12);
        // The vectors are 45° apart, and cos² 45° = 0.5.
        Assert.Equal(0.5, new vec3d_t(1, 1, 0).GetCosSquareWith(vec3d_t.UnitX), 12);
    }

    [Fact]
    public void Vec3d_Text_RoundTripsAndRejectsMalformedInput()
    {
        // An infinite component must survive both the ToString and the CSV round trips; in CSV it
        // is written as INF.
        var v = new vec3d_t(1.5, -2, double.PositiveInfinity);
        Assert.Equal(v, vec3d_t.Parse(v.ToString()));
        Assert.True(vec3d_t.TryParse(v.ToString(), out var parsed));
        Assert.Equal(v, parsed);
        Assert.Equal(v, vec3d_t.ParseByCsv(v.GetCsvText("F3")));
        Assert.Equal(v, vec3d_t.ParseByCsv(v.CsvText));
        Assert.Equal("1.500,-2.000,INF", v.GetCsvText("F3"));

        // The constructor reads from the start when '(' is missing; TryParse rejects that.
        Assert.Equal(new vec3d_t(1, 2, 3), vec3d_t.Parse("1,2,3)"));
        Assert.False(vec3d_t.TryParse("1,2,3)", out var missing));
        // A failed TryParse leaves the result all NaN.
        Assert.True(missing.IsAllNaN);
        // TryParse refuses two components and a non-number, and Parse throws FormatException on
        // the latter.
        Assert.False(vec3d_t.TryParse("(1,2)", out _));
        Assert.False(vec3d_t.TryParse("(1,x,3)", out _));
        Assert.Throws<FormatException>(() => vec3d_t.Parse("(1,x,3)"));

        // Loose parsing accepts brackets, semicolons and runs of spaces between the numbers, but
        // still needs three of them.
        Assert.True(vec3d_t.TryParseLoose(" [1; 2  3] ", out var loose));
        Assert.Equal(new vec3d_t(1, 2, 3), loose);
        Assert.False(vec3d_t.TryParseLoose("1 2", out _));
    }

    [Fact]
    public void Vec2d_FromVec2iWithAngleAmpPhaseAndBox()
    {
        var v = new vec2d_t(new Vec2i(-3, 3));
        // (-3, 3) points at 135°, with amplitude √18 and phase 3π/4.
        Assert.Equal(135.0, v.Angle_deg, 12);
        AmpPhase ap = v.AmpPhase;
        Assert.Equal(Math.Sqrt(18), ap.Amplitude, 12);
        Assert.Equal(3 * Math.PI / 4, ap.Phase_rad, 12);

        // The box starts inverted, with +∞ as its minimum and -∞ as its maximum, so the first
        // point sets both corners.
        var box = new box2d_t(vec2d_t.PositiveInfinity, vec2d_t.NegativeInfinity);
        v.ExpandToBox2d(ref box);
        new vec2d_t(1, 5).ExpandToBox2d(ref box);
        new vec2d_t(double.NaN, -1).ExpandToBox2d(ref box);
        // The point with a NaN x leaves the x bounds unchanged, but its y of -1 still lowers the
        // minimum y.
        Assert.Equal(new vec2d_t(-3, -1), box.Min);
        Assert.Equal(new vec2d_t(1, 5), box.Max);
    }

    [Fact]
    public void Vec2d_OrderTextAndBinary_RoundTrip()
    {
        // A first argument of 0 keeps the order (1, 2), 3 swaps it to (2, 1), and -1 throws.
        Assert.Equal(new vec2d_t(1, 2), new vec2d_t(0, 1, 2));
        Assert.Equal(new vec2d_t(2, 1), new vec2d_t(3, 1, 2));
        Assert.ThrowsAny<Exception>(() => new vec2d_t(-1, 1, 2));
        // The 2D cross product is 1·2 - 2·3 = -4.
        Assert.Equal(-4.0, new vec2d_t(1, 2).Cross(new vec2d_t(3, 2)));
        Assert.Equal(Math.PI / 2, new vec2d_t(2, 0).GetRadian(new vec2d_t(0, -1)), 12);

        var v = new vec2d_t(0.25, double.NegativeInfinity);
        Assert.Equal(v, new vec2d_t(v.ToString()));
        // The string constructor also reads exponents and spaces after commas.
        Assert.Equal(new vec2d_t(1e-3, 2), new vec2d_t("(1.0e-3, 2)"));
        Assert.Equal(v, vec2d_t.ParseByCsv(v.GetCsvText("0.00")));
        using var stream = new MemoryStream();
        v.WriteBin(new BinaryWriter(stream));
        stream.Position = 0;
        Assert.Equal(v, vec2d_t.ReadBin(new BinaryReader(stream)));
    }

    [Fact]
    public void Dvec3d_StringBinaryAndMatrix_KeepPointAndNormal()
    {
        var d = new dvec3d_t(1, 2, 3, 0, 0, 1);
        Assert.Equal(d, new dvec3d_t(d.ToString()));
        using var stream = new MemoryStream();
        d.WriteBin(new BinaryWriter(stream));
        stream.Position = 0;
        Assert.Equal(d, dvec3d_t.ReadBin(new BinaryReader(stream)));

        // The point is moved and turned; the normal is only turned.
        var m = new mat4d_t(vec3d_t.UnitX, Math.PI / 2) * new mat4d_t(new vec3d_t(10, 0, 0));
        var moved = d * m;
        // The point (1, 2, 3) turns by π/2 about X to (1, -3, 2) and then moves by 10 in x; the
        // normal (0, 0, 1) only turns, to (0, -1, 0).
        Near(new vec3d_t(11, -3, 2), moved.Point);
        Near(new vec3d_t(0, -1, 0), moved.Normal);
        // Built from a matrix, the point is the matrix's translation and the normal is +Z turned
        // by its rotation.
        var fromMat = new dvec3d_t(m);
        Near(new vec3d_t(10, 0, 0), fromMat.Point);
        Near(new vec3d_t(0, -1, 0), fromMat.Normal);
    }

    [Fact]
    public void Dvec3d_OperatorsAndPartialBinary()
    {
        var a = new dvec3d_t(new double[] { 1, 2, 3, 4, 5, 6 });
        var b = new dvec3d_t(new vec3d_t(1, 1, 1), new vec3d_t(2, 2, 2));
        Assert.Equal(new dvec3d_t(2, 3, 4, 6, 7, 8), a + b);
        Assert.Equal(new dvec3d_t(0, 1, 2, 2, 3, 4), a - b);
        Assert.Equal(new dvec3d_t(-1, -2, -3, -4, -5, -6), -a);
        Assert.Equal(new dvec3d_t(0.5, 1, 1.5, 2, 2.5, 3), a / 2);
        Assert.Equal(a, new dvec3d_t(a.Enumerate()));

        // The stream holds a one-byte value of 1 followed by three doubles. Reading it fills only
        // the point, and the normal stays all NaN.
        using var stream = new MemoryStream([1, .. BitConverter.GetBytes(7.0), .. BitConverter.GetBytes(8.0), .. BitConverter.GetBytes(9.0)]);
        var onlyPoint = new dvec3d_t(new BinaryReader(stream));
        Assert.Equal(new vec3d_t(7, 8, 9), onlyPoint.Point);
        Assert.True(onlyPoint.Normal.IsAllNaN);
    }

    /// <summary>
    /// A bare implementation; the degree properties used below come from the interface itself.
    /// </summary>
    private class Resolution : IPolarResolution2d
    {
        public double LinearResolution_mm { get; set; }
        public double AngleResolution_rad { get; set; }
    }

    [Fact]
    public void Polar3dAndAngleResolution_ConvertBetweenUnits()
    {
        // Radius 2 at angle π/2 in the xy-plane, with height 3, gives (0, 2, 3).
        Near(new vec3d_t(0, 2, 3), new vec3d_t(new Polar3d(2, Math.PI / 2, 3)));

        IPolarResolution2d resolution = new Resolution { AngleResolution_rad = Math.PI / 4 };
        Assert.Equal(45.0, resolution.AngleResolution_deg, 12);
        // Setting the degree view writes the radian value, so 90° becomes π/2.
        resolution.AngleResolution_deg = 90;
        Assert.Equal(Math.PI / 2, resolution.AngleResolution_rad, 12);
    }
}
