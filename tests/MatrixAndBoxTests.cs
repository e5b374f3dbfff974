/*
 * Tests mat4d_t transforms applied to row vectors as p * m, box3d_t building, expanding, overlap,
 * view matrices, triangulation and serialisation, and GeomUtil's intersection and nearest-point
 * helpers. View matrices are checked by where they put a box's centre, corners and face centres.
 * Near compares vectors within 1e-12 and prints both vectors when they differ.
 */
using System.Xml.Linq;
using SyraVo;

namespace Tests;

public class MatrixAndBoxTests
{
    private static void Near(vec3d_t expected, vec3d_t actual) => Assert.True(expected.Equals(actual, 1e-12), $"{expected} != {actual}");

    [Fact]
    public void Mat4d_TranslationRotationScaleAndProduct_MapPoints()
    {
        var p = new vec3d_t(1, 2, 3);
        var move = new mat4d_t(new vec3d_t(1, 0, 0));
        // A vector alone makes a translation, while an axis with an angle makes a rotation about
        // that axis, here matching GetZRotation about z.
        var turn = new mat4d_t(new vec3d_t(0, 0, 2), 0.3);
        Near(new vec3d_t(2, 2, 3), p * move);
        Near(p.GetZRotation(0.3), p * turn);
        // The scale applies after the shift: (2, 2, 3) * 2 = (4, 4, 6).
        Near(new vec3d_t(4, 4, 6), p * move.GetScaleMat(2));
        // Multiplying by a product equals applying its left factor first, in either order of the
        // factors.
        Near(p * move * turn, p * (move * turn));
        Near(p * turn * move, p * (turn * move));
        // A third of a turn about the diagonal carries x to y and y to z.
        var third = new mat4d_t(new vec3d_t(1, 1, 1), 2 * Math.PI / 3);
        Near(vec3d_t.UnitY, vec3d_t.UnitX * third);
        Near(vec3d_t.UnitZ, vec3d_t.UnitY * third);
        // GetMulWithoutTrans drops the translation, so (0, 2, 0) is only turned onto z and move's
        // x shift is not added.
        Near(new vec3d_t(0, 0, 2), new vec3d_t(0, 2, 0).GetMulWithoutTrans(third * move));
    }

    [Fact]
    public void Box3d_FromPoints_FitsTheFrontView()
    {
        var box = new box3d_t(new[] { new vec3d_t(0, 0, 0), new vec3d_t(10, 2, 1), new vec3d_t(4, 4, 2) });
        // The box fitted to the points spans their minimum (0, 0, 0) and maximum (10, 4, 2).
        Assert.Equal(new box3d_t(0, 0, 0, 10, 4, 2), box);
        // FrontView moves the centre (5, 2, 1) to the origin and scales by 1/5 for this box: (0 -
        // 5, 0 - 2, 0 - 1) / 5 = (-1, -0.4, -0.2).
        Near(new vec3d_t(-1, -0.4, -0.2), box.Min * box.FrontView);
        Near(new vec3d_t(1, 0.4, 0.2), box.Max * box.FrontView);
    }

    [Theory]
    [InlineData("Front", 0, -1, 0)]
    [InlineData("Rear", 0, 1, 0)]
    [InlineData("RightSide", 1, 0, 0)]
    [InlineData("LeftSide", -1, 0, 0)]
    [InlineData("Top", 0, 0, 1)]
    [InlineData("Bottom", 0, 0, -1)]
    public void Box3d_EachView_TurnsItsFaceTowardTheViewer(string view, double nx, double ny, double nz)
    {
        var box = new box3d_t(0, 0, 0, 10, 4, 2);
        var mat = view switch
        {
            "Front" => box.FrontView,
            "Rear" => box.RearView,
            "RightSide" => box.RightSideView,
            "LeftSide" => box.LeftSideView,
            "Top" => box.TopView,
            _ => box.BottomView,
        };
        // Each face centre is the box centre plus half the box's size along the face's outward
        // normal.
        var faceCenter = box.Center + new vec3d_t(nx, ny, nz).GetMulEach(box.Dim) / 2;
        // Every view turns its own face toward -y, the direction the front face already has.
        Near(new vec3d_t(0, -1, 0), (faceCenter * mat).GetNormalized());
        // The half diagonal, √120 / 2, becomes √120 / 10 in every view, so all views scale alike.
        Assert.Equal(box.Dim.Length / 10, (box.Max * mat - box.Center * mat).Length, 12);
    }

    [Fact]
    public void Box3d_IsometricView_PutsEveryCornerOnTheUnitSphere()
    {
        var box = new box3d_t(0, 0, 0, 10, 4, 2);
        Near(vec3d_t.Zero, box.Center * box.IsometricView);
        for (var i = 0; i < 8; i++)
        {
            // A box's corners are all at the same distance from its centre, so scaling by that
            // distance puts each of them at length 1.
            Assert.Equal(1.0, (box.ApexAt(i) * box.IsometricView).Length, 12);
        }
    }

    [Fact]
    public void Box3d_IsometricView_ShowsTheThreeAxesAtEqualLengths()
    {
        var box = new box3d_t(0, 0, 0, 10, 4, 2);
        var view = box.IsometricView;
        // Dropping y, the depth after the view, leaves the screen length of each axis, and all
        // three lengths must match.
        var lengths = new[] { vec3d_t.UnitX, vec3d_t.UnitY, vec3d_t.UnitZ }
            .Select(axis => axis.GetMulWithoutTrans(view))
            .Select(p => Math.Sqrt(p.x * p.x + p.z * p.z))
            .ToArray();
        Assert.Equal(lengths[0], lengths[1], 12);
        Assert.Equal(lengths[0], lengths[2], 12);
    }

    [Fact]
    public void Box3d_BuildingExpandingAndOverlap()
    {
        // An empty source gives the reversed-pole box, which leaves a box unchanged when expanded
        // with it and overlaps nothing.
        Assert.True(new box3d_t(Array.Empty<IExpandToBox3d>()).IsReversedPoleBox);
        var unit = box3d_t.UnitBox;
        Assert.Equal(unit, unit.Expanded(box3d_t.ReversedPoleBox));
        var tri = new tri3d_t(new vec3d_t(2, 0, 0), new vec3d_t(0, 3, 0), new vec3d_t(0, 0, -1));
        // The union of the unit box and the triangle spans (0, 0, -1) to (2, 3, 1), and the point
        // inside adds nothing.
        Assert.Equal(new box3d_t(0, 0, -1, 2, 3, 1), new box3d_t(unit, tri, new vec3d_t(0.5, 0.5, 0.5)));
        Assert.Equal(new box3d_t(-1, 0, 0, 1, 2, 1), new box3d_t(new[] { unit, unit.Translated(new vec3d_t(-1, 1, 0)) }));
        // The NaN coordinate is skipped, so x keeps 0 to 1 while z grows to 2.
        Assert.Equal(new box3d_t(0, 0, 0, 1, 1, 2), unit.Expanded(new vec3d_t(double.NaN, 0.5, 2)));

        Assert.Equal(new vec3d_t(1, 0, 1), unit.ApexAt(5));
        // Boxes that only share the face x = 1 still count as overlapping.
        Assert.True(unit.IsOverlapped(unit.Translated(vec3d_t.UnitX)));
        Assert.False(unit.IsOverlapped(unit.Translated(new vec3d_t(0.5, 1.1, 0))));
        Assert.False(unit.IsOverlapped(unit.Translated(new vec3d_t(0.5, 0, -1.1))));
        Assert.False(unit.IsOverlapped(box3d_t.ReversedPoleBox));

        // A 45° turn about z sends corner (1, 0) to (h, h), (0, 1) to (-h, h) and (1, 1) to (0,
        // 2h), so the bounds are x from -h to h and y from 0 to 2h, with z unchanged.
        var turned = unit.GetTransformedBoundingBox(new mat4d_t(vec3d_t.UnitZ, Math.PI / 4));
        var h = Math.Sqrt(0.5);
        Near(new vec3d_t(-h, 0, 0), turned.Min);
        Near(new vec3d_t(h, 2 * h, 1), turned.Max);
    }

    [Fact]
    public void Box3d_GetTris_CoverEachFaceWoundOutward()
    {
        var box = new box3d_t(1, 2, 3, 4, 6, 8);
        var tris = new List<tri3d_t>();
        // Two triangles per face make 12, with six distinct normals.
        Assert.Equal(12, box.GetTris(tris));
        Assert.Equal(12, tris.Count);
        Assert.Equal(6, tris.Select(t => t.n).Distinct().Count());
        foreach (var t in tris)
        {
            Near(t.n, t.GetBuiltNormal());
            var face = Enumerable.Range(0, 8).Max(i => t.n.Dot(box.ApexAt(i)));
            // Each stored normal matches the one built from the corners, and every corner lies on
            // the face plane that reaches farthest along that normal, so the normal points
            // outward.
            Assert.All(t.Apexes, p => Assert.Equal(face, t.n.Dot(p)));
        }
        // Sizes 3, 4 and 5 give a surface area of 2 * (12 + 20 + 15) = 94.
        Assert.Equal(2 * (3 * 4 + 4 * 5 + 5 * 3), tris.Sum(t => t.Area), 12);
    }

    [Fact]
    public void Box3d_XmlBinaryAndPresentDto_RoundTrip()
    {
        var box = new box3d_t(-1.5, 0, 2, 3, 4.25, 5);
        var xml = XElement.Parse(box.MakeXmlSource().ToString());
        Assert.Equal(box3d_t.XName, xml.Name.LocalName);
        Assert.Equal(box, new box3d_t(xml));

        using var stream = new MemoryStream();
        box.WriteBin(new BinaryWriter(stream));
        // 48 bytes is six 8-byte doubles.
        Assert.Equal(48, stream.Length);
        stream.Position = 0;
        Assert.Equal(box, box3d_t.ReadBin(new BinaryReader(stream)));

        var dto = (IDictionary<string, object>)box.ToPresentDto();
        Assert.Contains(box3d_t.XName, dto.Values);
        var names = xml.Elements().Select(e => e.Name.LocalName).ToArray();
        // The DTO nests one dictionary per XML child element name. The first holds the minimum,
        // with x -1.5, and the second the maximum, with y 4.25.
        Assert.Equal(-1.5, ((IDictionary<string, object?>)dto[names[0]])["x"]);
        Assert.Equal(4.25, ((IDictionary<string, object?>)dto[names[1]])["y"]);
    }

    [Fact]
    public void GeomUtil_BoxesOfObjectsAndTransformedObjects()
    {
        var tri = new tri3d_t(new vec3d_t(2, 0, 0), new vec3d_t(0, 3, 0), new vec3d_t(0, 0, -1));
        Assert.Equal(new box3d_t(0, 0, -1, 2, 3, 0), tri.GetBox3d());

        var dst = box3d_t.UnitBox;
        box3d_t.UnitBox.ExpandToBox3d(new mat4d_t(new vec3d_t(5, 0, -2)), ref dst);
        // The matrix shifts the unit box by (5, 0, -2) before it is merged into dst, which already
        // holds the unit box, so dst becomes (0, 0, -2) to (6, 1, 1).
        Assert.Equal(new box3d_t(0, 0, -2, 6, 1, 1), dst);
    }

    [Fact]
    public void GeomUtil_IntersectLineSegmentCircle_CountsLineRootsAndKeepsSegmentPoints()
    {
        // A segment crossing the circle yields both points, ordered from its start.
        Assert.Equal(2, GeomUtil.IntersectLineSegmentCircle(new vec2d_t(-2, 0), new vec2d_t(2, 0), 1, out var a, out var b));
        Assert.Equal(new vec2d_t(-1, 0), a);
        Assert.Equal(new vec2d_t(1, 0), b);

        // The expected points fit a circle of radius 2 when 4 is passed: the line meets it at y 2
        // and y -2, and only y 2 lies on the segment from y 3 to y -1, so the count is 2 but b
        // stays null.
        Assert.Equal(2, GeomUtil.IntersectLineSegmentCircle(new vec2d_t(0, 3), new vec2d_t(0, -1), 4, out a, out b));
        Assert.Equal(new vec2d_t(0, 2), a);
        Assert.Null(b);

        Assert.Equal(1, GeomUtil.IntersectLineSegmentCircle(new vec2d_t(-2, 1), new vec2d_t(2, 1), 1, out a, out b));
        Assert.Equal(new vec2d_t(0, 1), a);
        // A tangent line has one root, and both outputs hold the same point.
        Assert.Equal(a, b);

        Assert.Equal(0, GeomUtil.IntersectLineSegmentCircle(new vec2d_t(-2, 2), new vec2d_t(2, 2), 1, out a, out b));
        Assert.Null(a);
        Assert.Null(b);
        // A zero-length segment outside the circle yields no point.
        Assert.Equal(0, GeomUtil.IntersectLineSegmentCircle(new vec2d_t(3, 0), new vec2d_t(3, 0), 1, out a, out _));
        Assert.Null(a);
    }

    [Fact]
    public void GeomUtil_RayIntersectionAndNearestPoint()
    {
        Near(new vec3d_t(2, 0, 0), GeomUtil.GetRayIntersection(vec3d_t.Zero, vec3d_t.UnitX, new vec3d_t(2, -1, 0), new vec3d_t(0, 2, 0)));
        // Lines that miss each other give the point on the second line nearest the first, here t =
        // 1 along the y direction from (2, -1, 5).
        Near(new vec3d_t(2, 0, 5), GeomUtil.GetRayIntersection(vec3d_t.Zero, vec3d_t.UnitX, new vec3d_t(2, -1, 5), vec3d_t.UnitY));

        var start = new vec3d_t(1, 1, 0);
        var end = new vec3d_t(3, 1, 0);
        Assert.Equal(new vec3d_t(2, 1, 0), GeomUtil.GetNearestPointOnLineSegment(new vec3d_t(2, 5, 7), start, end));
        // The projection is clamped to the segment, so a point past the end gives the end.
        Assert.Equal(end, GeomUtil.GetNearestPointOnLineSegment(new vec3d_t(9, 0, 0), start, end));
        // A zero-length segment gives its start.
        Assert.Equal(start, GeomUtil.GetNearestPointOnLineSegment(new vec3d_t(9, 0, 0), start, start));
        Assert.Equal(new vec2d_t(1, 1), GeomUtil.GetNearestPointOnLineSegment(new vec2d_t(-4, 0), new vec2d_t(1, 1), new vec2d_t(3, 1)));
    }
}
