/*
 * Tests tri3d_t: splitting by a weight at each corner along the weights' zero crossings, normal,
 * area, winding and transforms, the binary round trip, and clipping against a plane given by a
 * triangle. Most cases use the right triangle A, B, C with legs of 4 in the xy-plane, so its area
 * is 8 and its normal is +Z.
 */
using SyraVo;

namespace Tests;

public class TriangleTests
{
    private static readonly vec3d_t A = new(0, 0, 0), B = new(4, 0, 0), C = new(0, 4, 0);

    /// <summary>
    /// Points compare within 1e-12, because cut and transformed coordinates carry rounding.
    /// </summary>
    private static void Near(vec3d_t expected, vec3d_t actual) => Assert.True(expected.Equals(actual, 1e-12), $"{expected} != {actual}");

    [Fact]
    public void GetTriSplition_ByWeights_CutsAtTheZeroCrossings()
    {
        var tri = new tri3d_t(A, B, C);
        // Weights 1, 1 and -1 cross zero halfway along BC, at (2, 2, 0), and along CA, at (0, 2,
        // 0). The positive side is a quadrilateral of area 6, split into two triangles, and the
        // negative side is the corner triangle at C, of area 2.
        tri.GetTriSplition([1, 1, -1], out var positive, out var negative);
        Assert.Equal(2, positive!.Length);
        Assert.Equal(6.0, positive.Sum(t => t.Area), 12);
        var cut = Assert.Single(negative!);
        Assert.Equal(new[] { B, new vec3d_t(2, 2, 0), new vec3d_t(0, 2, 0), A }, positive.SelectMany(t => t.Apexes).Distinct());
        // Every piece's stored normal must match the one rebuilt from its winding.
        Assert.All(positive.Append(cut), t => Near(t.n, t.GetBuiltNormal()));
        // The fourth argument is the stored normal.
        Assert.Equal(new tri3d_t(new vec3d_t(2, 2, 0), C, new vec3d_t(0, 2, 0), vec3d_t.UnitZ), cut);
    }

    [Fact]
    public void GetTriSplition_OneSidedZeroAndUnevenWeights()
    {
        var tri = new tri3d_t(A, B, C);
        // With every weight zero, neither side gets a part.
        tri.GetTriSplition([0, 0, 0], out var positive, out var negative);
        Assert.Null(positive);
        Assert.Null(negative);

        // With every weight negative, the whole triangle falls on the negative side.
        tri.GetTriSplition([-1, -2, -3], out positive, out negative);
        Assert.Null(positive);
        Assert.Equal(8.0, Assert.Single(negative!).Area, 12);

        // A corner on the cut with the rest on one side keeps the whole triangle.
        tri.GetTriSplition([0, 1, 1], out positive, out negative);
        Assert.Null(negative);
        Assert.Equal(8.0, Assert.Single(positive!).Area, 12);

        // A corner on the cut between the two sides belongs to both parts.
        tri.GetTriSplition([1, 0, -1], out positive, out negative);
        // With weights 1, 0 and -1, the crossing on AC is its midpoint (0, 2, 0). Each side gets a
        // triangle of area 4, and both contain B.
        Assert.Equal(4.0, Assert.Single(positive!).Area, 12);
        Assert.Equal(4.0, Assert.Single(negative!).Area, 12);
        Assert.Contains(B, negative![0].Apexes);
        tri.GetTriSplition([0, 1, -1], out positive, out negative);
        // With A on the cut, the crossing is the midpoint of BC, and each part's corners follow
        // the original winding.
        Assert.Equal(new[] { B, new vec3d_t(2, 2, 0), A }, Assert.Single(positive!).Apexes);
        Assert.Equal(new[] { new vec3d_t(2, 2, 0), C, A }, Assert.Single(negative!).Apexes);

        // Weights 2 and -1 put the crossing two thirds of the way along the edge.
        tri.GetTriSplition([2, -1, -1], out positive, out negative);
        var corner = Assert.Single(positive!);
        Assert.Contains(new vec3d_t(8.0 / 3, 0, 0), corner.Apexes);
        // A crossing at 2/3 along AB and along AC gives corners (8/3, 0, 0) and (0, 8/3, 0), so
        // the corner triangle's area is (8/3)² / 2 = 32/9.
        Assert.Equal(32.0 / 9, corner.Area, 12);
        Assert.Equal(8.0 - 32.0 / 9, negative!.Sum(t => t.Area), 12);
    }

    [Fact]
    public void Tri3d_NormalAreaRewindAndTransforms()
    {
        var tri = new tri3d_t(A, new vec3d_t(1, 0, 0), new vec3d_t(0, 1, 0));
        Assert.Equal(vec3d_t.UnitZ, tri.n);
        Assert.Equal(0.5, tri.Area, 12);
        var rewound = tri.GetRewind();
        Assert.Equal(-vec3d_t.UnitZ, rewound.n);
        Assert.Equal(rewound.GetBuiltNormal(), rewound.n);
        // Moved up to z = 3 with normal +Z, the triangle's plane has a signed distance of -3 to
        // the origin.
        Assert.Equal(0.0, tri.GetTranslate(new vec3d_t(0, 0, 3)).GetDistanceToOrigin() + 3, 12);

        // A point mirror keeps the winding's normal when rebuilt but flips the carried one.
        var mirror = new mat4d_t(vec3d_t.Zero).GetScaleMat(-1);
        Assert.Equal(vec3d_t.UnitZ, new tri3d_t(tri, mirror).n);
        Assert.Equal(-vec3d_t.UnitZ, tri.GetTransform(mirror).n);
        // The point (0, 1, 0) is turned by π/2 about X to (0, 0, 1) and then moved by +1 in x to
        // (1, 0, 1); the normal is only turned, from +Z to -Y.
        var moved = tri.GetTransform(new mat4d_t(vec3d_t.UnitX, Math.PI / 2) * new mat4d_t(vec3d_t.UnitX));
        Near(new vec3d_t(2, 0, 0), moved.p1);
        Near(new vec3d_t(1, 0, 1), moved.p2);
        Near(-vec3d_t.UnitY, moved.n);
    }

    [Fact]
    public void Tri3d_Binary_RoundTripsTheStoredNormal()
    {
        var tri = new tri3d_t(A, B, C, new vec3d_t(0.5, 0, 0));
        using var stream = new MemoryStream();
        tri.WriteBin(new BinaryWriter(stream));
        // Three corners and a normal, each three 8-byte doubles, make 96 bytes. The non-unit
        // normal (0.5, 0, 0) comes back as written.
        Assert.Equal(96, stream.Length);
        stream.Position = 0;
        Assert.Equal(tri, tri3d_t.ReadBin(new BinaryReader(stream)));
    }

    [Fact]
    public void GetSegmentsFromPlaneClip_GivesTheCutAcrossThePlane()
    {
        // The plane's triangle lies in y = 1. The test triangle crosses it on AC at (0, 1, 0) and
        // on BC at (3, 1, 0).
        var plane = new tri3d_t(new vec3d_t(0, 1, 0), new vec3d_t(0, 1, 1), new vec3d_t(1, 1, 0));
        var segment = Assert.Single(new tri3d_t(A, B, C).GetSegmentsFromPlaneClip(plane));
        Assert.Equal(new[] { new vec3d_t(0, 1, 0), new vec3d_t(3, 1, 0) }.ToHashSet(), new[] { segment.P0, segment.P1 }.ToHashSet());

        // A corner on the plane counts once, together with the crossing on the opposite edge.
        segment = Assert.Single(new tri3d_t(new vec3d_t(1, 1, 0), A, new vec3d_t(2, 2, 5)).GetSegmentsFromPlaneClip(plane));
        // The corner (1, 1, 0) lies on the plane, and the opposite edge from A to (2, 2, 5)
        // crosses it halfway, at (1, 1, 2.5).
        Assert.Equal(new Segment3d(new vec3d_t(1, 1, 0), new vec3d_t(1, 1, 2.5)), segment);

        // A triangle that only touches the plane at a corner gives no segment, and neither does a
        // null plane.
        Assert.Empty(new tri3d_t(A, B, new vec3d_t(0, 1, 0)).GetSegmentsFromPlaneClip(plane));
        Assert.Empty(new tri3d_t(A, B, C).GetSegmentsFromPlaneClip(null));
    }
}
