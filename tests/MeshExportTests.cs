/*
 * Exports a flat array of triangle numbers to OBJ text and binary PLY, and tests the small STL
 * host types. Each triangle takes 15 numbers: colour r, g and b, the normal, then three corners.
 * The surplus seventh number forms no triangle and adds no vertex. GenStlFuncHost wraps a function
 * from a resolution to an Stl, and StlBody pairs an Stl with a host.
 */
using System.Globalization;
using System.Text;
using SyraVo;
using SyraVo.Resolution;

namespace Tests;

public class MeshExportTests
{
    // Two coloured triangles (r, g, b, normal, three corners) and one surplus number.
    private static readonly double[] Tris =
    [
        0.25, 0.5, 1, 0, 0, 1, 0, 0, 0, 1.5, 0, 0, 0, 2.25, 1e-5,
        -1, 2, 0.5, 1, 0, 0, 3, 0, 0, 3, 1, 0, 3, 0, -1,
        7,
    ];

    [Fact]
    public void ObjUtil_WriteText_WritesColouredVerticesNormalsAndFaces()
    {
        var file = Path.GetTempFileName();
        try
        {
            ObjUtil.WriteText(file, Tris);
            var lines = File.ReadAllLines(file);
            // The numbers after each tag are parsed with the invariant culture, so they read the
            // same on any machine.
            double[] Numbers(string line) => line.Split(' ').Skip(1).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            var v = lines.Where(l => l.StartsWith("v ")).Select(Numbers).ToArray();
            var vn = lines.Where(l => l.StartsWith("vn ")).Select(Numbers).ToArray();
            Assert.Equal(6, v.Length);
            // Each v line holds the position and then the colour, here corner (0, 0, 0) with
            // colour (0.25, 0.5, 1).
            Assert.Equal([0, 0, 0, 0.25, 0.5, 1], v[0]);
            Assert.Equal([1.5, 0, 0, 0.25, 0.5, 1], v[1]);
            // The small z value is compared within a tolerance in case the text rounds it.
            Assert.Equal(1e-5, v[2][2], 9);
            Assert.Equal([3, 0, -1, -1, 2, 0.5], v[5]);
            Assert.Equal([[0, 0, 1], [1, 0, 0]], vn);
            // Relative indices -3, -2 and -1 name the last three vertices and -1 the last normal,
            // so both triangles write the same face line.
            Assert.Equal(2, lines.Count(l => l == "f -3//-1 -2//-1 -1//-1"));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void PlyUtil_WriteBin_WritesHeaderVerticesWithByteColoursAndFaces()
    {
        using var stream = new MemoryStream();
        PlyUtil.WriteBin(stream, Tris);
        var bytes = stream.ToArray();
        var end = Encoding.ASCII.GetBytes("end_header\n");
        // The binary body starts right after the "end_header\n" line.
        var bodyStart = bytes.AsSpan().IndexOf(end) + end.Length;
        var header = Encoding.ASCII.GetString(bytes, 0, bodyStart).Split('\n');
        Assert.Equal("ply", header[0]);
        Assert.Contains("element vertex 6", header);
        Assert.Contains("element face 2", header);
        // A vertex is three 4-byte floats plus three colour bytes, 15 bytes in all. A face is a
        // count byte plus three 4-byte indices, 13 bytes.
        Assert.Equal(bodyStart + 6 * 15 + 2 * 13, bytes.Length);

        using var reader = new BinaryReader(new MemoryStream(bytes, bodyStart, bytes.Length - bodyStart));
        var vertices = Enumerable.Range(0, 6).Select(_ => (reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte())).ToArray();
        // The colour bytes fit scaling by 255, rounding and clamping: 0.25 gives 63.75, stored as
        // 64, -1 gives 0 and 2 gives 255.
        Assert.Equal((1.5f, 0f, 0f, (byte)64, (byte)128, (byte)255), vertices[1]);
        Assert.Equal((3f, 0f, -1f, (byte)0, (byte)255, (byte)128), vertices[5]);
        for (uint j = 0; j < 2; j++)
        {
            Assert.Equal(3, reader.ReadByte());
            // Face j lists vertices 3j to 3j + 2, which are written in triangle order.
            Assert.Equal([3 * j, 3 * j + 1, 3 * j + 2], new[] { reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32() });
        }
    }

    private class Resolution : IPolarResolution2d
    {
        public double LinearResolution_mm { get; set; }
        public double AngleResolution_rad { get; set; }
    }

    [Fact]
    public void GenStlFuncHost_PassesTheResolutionToItsFunction()
    {
        var stl = new Stl();
        IPolarResolution2d? seen = new Resolution();
        var host = new GenStlFuncHost(r => { seen = r; return stl; });
        Assert.Same(stl, ((IGetStl)host).GetStl());
        // Through IGetStl, the host calls its function with a null resolution, replacing the
        // non-null starting value.
        Assert.Null(seen);
        var resolution = new Resolution();
        Assert.Same(stl, ((IGenStl)host).GenStl(resolution));
        Assert.Same(resolution, seen);
        // A host made without a function gives no Stl.
        Assert.Null(new GenStlFuncHost().GetStl());
    }

    [Fact]
    public void StlBody_ComparesAndPrintsItsMembers()
    {
        var stl = new Stl();
        var host = new GenStlFuncHost();
        var body = new StlBody(stl, host);
        Assert.Equal(new StlBody(stl, host), body);
        Assert.NotEqual(new StlBody(new Stl(), host), body);
        var text = body.ToString();
        // ToString lists the Stl before the host and closes with " }".
        Assert.True(text.IndexOf(stl.ToString()!) < text.LastIndexOf(host.ToString()!), text);
        Assert.EndsWith(" }", text);
    }
}
