/*
 * Static geometry helpers that share no state: building a bounding box and expanding a box by a
 * transformed one, clipping a segment against a circle at the origin, meeting two 3D lines, and
 * finding the nearest point on a segment in 3D and 2D.
 */
namespace SyraVo;

public static class GeomUtil
{
    /// <summary>
    /// 获取包裹这个对象的包围盒
    /// </summary>
    public static box3d_t GetBox3d(this IExpandToBox3d src)
    {
        return new box3d_t(src);
    }

    /// <inheritdoc cref="IExpandToBox3d.ExpandToBox3d(ref box3d_t)"/>
    public static void ExpandToBox3d
    (
        this IExpandToBox3d src, mat4d_t mat, ref box3d_t dst
    )
    {
        // The box, not the object itself, is transformed by mat, and the result only grows dst.
        var box = new box3d_t(src);
        box = box.GetTransformedBoundingBox(mat);
        box.ExpandToBox3d(ref dst);
    }

    public static double IntersectLineSegmentCircle
    (
        vec2d_t p0, vec2d_t p1,
        double rr,
        out vec2d_t? pA, out vec2d_t? pB
    )
    {
        var v = p1 - p0;
        // The segment is p0 + t·v, and the circle is |p|² = rr around the origin, so the
        // coefficients are |p0|² − rr, 2·v·p0 and |v|². For example, p0 = (−2,0), p1 = (2,0) and
        // rr = 1 give t = 0.25 and 0.75, which are the points (−1,0) and (1,0).
        var n = MathUtil.SolveQuadratic
        (
            p0.LengthSquare - rr, 2 * v.Dot(p0), v.LengthSquare,
            out var t1, out var t2
        );
        if (n <= 0) { pA = default; pB = default; return n; }

        // 两个交点中有一个可能不在线段上，必须判断一下
        if (t1 is >= 0 and <= 1) { pA = p0 + v * t1; }
        else { pA = default; }

        // n counts the roots of the whole line, so it can be positive while pA and pB are both
        // null.
        if (t2 is >= 0 and <= 1) { pB = p0 + v * t2; return n; }

        pB = default; return n;
    }

    /// <summary>
    /// 射线A与射线B求交点
    /// </summary>
    public static vec3d_t GetRayIntersection
    (
        vec3d_t rayABegin, vec3d_t rayAVec,
        vec3d_t rayBBegin, vec3d_t rayBVec
    )
    {
        // A = (0,0,0) with vA = (1,0,0) and B = (5,−3,0) with vB = (0,1,0) give dist 3 and the
        // point (5,0,0). dist is not clamped, and parallel directions make cross zero, which
        // yields NaN or infinity.
        var cross = rayAVec.GetCross(rayBVec);
        var dist = rayAVec.GetCross(rayABegin - rayBBegin).Dot(cross)
            / cross.LengthSquare;
        return rayBBegin + rayBVec * dist;
    }

    /// <summary>
    /// 获取点在线段上的最近点
    /// </summary>
    /// <param name="point">要计算的点</param>
    /// <param name="lineStart">线段起点</param>
    /// <param name="lineEnd">线段终点</param>
    /// <returns>线段上距离给定点最近的点</returns>
    public static vec3d_t GetNearestPointOnLineSegment
    (vec3d_t point, vec3d_t lineStart, vec3d_t lineEnd)
    {
        var lineDir = lineEnd - lineStart;
        var pointVec = point - lineStart;

        var lineLengthSq = lineDir.LengthSquare;
        // A near-zero length would divide by almost nothing, so the start point stands in for the
        // segment.
        if (lineLengthSq < 1e-10d)
        {
            return lineStart;
        }

        // With a segment from (0,0,0) to (2,0,0) and the point (3,1,0), the projection is 6/4 =
        // 1.5, which clamps to 1 and gives (2,0,0).
        var t = System.Math.Max
        (0, System.Math.Min(1, pointVec.Dot(lineDir) / lineLengthSq));
        return lineStart + lineDir * t;
    }

    /// <summary>
    /// 获取点在线段上的最近点
    /// </summary>
    /// <param name="point">要计算的点</param>
    /// <param name="lineStart">线段起点</param>
    /// <param name="lineEnd">线段终点</param>
    /// <returns>线段上距离给定点最近的点</returns>
    public static vec2d_t GetNearestPointOnLineSegment
    (vec2d_t point, vec2d_t lineStart, vec2d_t lineEnd)
    {
        var lineDir = lineEnd - lineStart;
        var pointVec = point - lineStart;

        var lineLengthSq = lineDir.LengthSquare;
        if (lineLengthSq < 1e-10d)
        {
            return lineStart;
        }

        var t = System.Math.Max
        (0, System.Math.Min(1, pointVec.Dot(lineDir) / lineLengthSq));
        return lineStart + lineDir * t;
    }
}
