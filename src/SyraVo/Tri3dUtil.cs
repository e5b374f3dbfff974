namespace SyraVo;

public static class Tri3dUtil
{
    /// <summary>
    /// The fan (first, i-th, (i+1)-th) over the points in order, each triangle carrying
    /// <paramref name="normal"/>; fewer than three points give no triangle.
    /// </summary>
    public static IEnumerable<tri3d_t> GenTrisByFan(IEnumerable<vec3d_t> points, vec3d_t normal)
    {
        var ps = points.ToList();
        for (var i = 1; i + 1 < ps.Count; i++)
        {
            yield return new tri3d_t(ps[0], ps[i], ps[i + 1], normal);
        }
    }
}
