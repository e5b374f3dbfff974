namespace SyraVo;

/// <summary>
/// 4×4 double matrix for row vectors: a point maps as p * M, row 3 holds the translation, and
/// <see cref="m"/> is row-major, so At(r, c) is m[r * 4 + c]. The elements are never changed
/// after construction, so copies stay independent.
/// </summary>
public readonly struct mat4d_t
{
    public readonly double[] m;

    private mat4d_t(double[] m) => this.m = m;

    /// <summary>
    /// The translation by <paramref name="translation"/>.
    /// </summary>
    public mat4d_t(vec3d_t translation) : this(new double[]
    {
        1, 0, 0, 0,
        0, 1, 0, 0,
        0, 0, 1, 0,
        translation.x, translation.y, translation.z, 1,
    })
    { }

    /// <summary>
    /// The rotation about <paramref name="axis"/> through the origin by
    /// <paramref name="angle_rad"/>, counterclockwise seen from the axis tip, as
    /// <see cref="vec3d_t.GetZRotation"/> turns about Z.
    /// </summary>
    public mat4d_t(vec3d_t axis, double angle_rad) : this(GetRotation(axis.GetNormalized(), Math.Cos(angle_rad), Math.Sin(angle_rad))) { }

    private static double[] GetRotation(vec3d_t k, double c, double s)
    {
        var t = 1 - c;
        return
        [
            c + k.x * k.x * t, k.x * k.y * t + k.z * s, k.x * k.z * t - k.y * s, 0,
            k.x * k.y * t - k.z * s, c + k.y * k.y * t, k.y * k.z * t + k.x * s, 0,
            k.x * k.z * t + k.y * s, k.y * k.z * t - k.x * s, c + k.z * k.z * t, 0,
            0, 0, 0, 1,
        ];
    }

    public double At(int row, int col) => m[row * 4 + col];

    /// <summary>
    /// This matrix followed by a uniform scale by <paramref name="scale"/> about the origin.
    /// </summary>
    public mat4d_t GetScaleMat(double scale)
    {
        var r = (double[])m.Clone();
        for (var i = 0; i < 16; i++)
        {
            if (i % 4 != 3) r[i] *= scale;
        }
        return new mat4d_t(r);
    }

    /// <summary>
    /// a then b: p * (a * b) equals (p * a) * b.
    /// </summary>
    public static mat4d_t operator *(mat4d_t a, mat4d_t b)
    {
        var r = new double[16];
        for (var row = 0; row < 4; row++)
        {
            for (var col = 0; col < 4; col++)
            {
                for (var k = 0; k < 4; k++)
                {
                    r[row * 4 + col] += a.At(row, k) * b.At(k, col);
                }
            }
        }
        return new mat4d_t(r);
    }
}
