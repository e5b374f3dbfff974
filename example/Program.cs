// Bounds a few points with a box, fits the box into the front view, and writes its faces, each in
// its own colour, as a Wavefront OBJ file.
using Hi.Coloring;
using SyraVo;

var points = new[] { new vec3d_t(0, 0, 0), new vec3d_t(10, 2, 1), new vec3d_t(4, 6, 3) };
var box = new box3d_t(points);
var view = box.FrontView;
Console.WriteLine($"box {box.Min} .. {box.Max}, in the front view {box.Min * view} .. {box.Max * view}");

var tris = new List<tri3d_t>();
box.GetTris(tris);
var rgbTris = tris.Select(t => new tri3d_t(t, view)).SelectMany((t, i) =>
    ColorUtil.GetDiscreteRgb(i / 2).ToArray()
        .Concat(t.n.ToArray()).Concat(t.p0.ToArray()).Concat(t.p1.ToArray()).Concat(t.p2.ToArray()))
    .ToArray();

var file = args.FirstOrDefault() ?? "box.obj";
ObjUtil.WriteText(file, rgbTris);
Console.WriteLine($"{tris.Count} triangles written to {Path.GetFullPath(file)}");
