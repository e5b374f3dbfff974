namespace SyraVo;

/// <summary>
/// Axis-aligned 2D box, the plane counterpart of <see cref="box3d_t"/>.
/// </summary>
public struct box2d_t(vec2d_t min, vec2d_t max)
{
    public vec2d_t Min = min;
    public vec2d_t Max = max;

    /// <summary>
    /// Works on a copy; each axis is widened on its own, so a NaN coordinate is skipped.
    /// </summary>
    public readonly box2d_t Expanded(vec2d_t p)
    {
        var r = this;
        for (var i = 0; i < 2; ++i)
        {
            var pi = p.At(i);
            if (r.Min.At(i) > pi) r.Min[i] = pi;
            if (r.Max.At(i) < pi) r.Max[i] = pi;
        }
        return r;
    }
}
