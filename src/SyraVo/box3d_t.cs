/*
 * An axis-aligned 3D box stored as a Min and a Max corner. It can be read and written as XML,
 * binary and text, and it builds view matrices and triangle meshes. Boxes are built up from
 * points, boxes or IExpandToBox3d sources by starting from ReversedPoleBox and calling the
 * Expanded overloads. In ReversedPoleBox every Min coordinate is +∞ and every Max coordinate is
 * −∞, so the first input sets both corners. The accumulating constructors therefore return
 * ReversedPoleBox when given no input.
 */
namespace SyraVo;
using MinoVel;
using pu = ml.pu;

public struct box3d_t(vec3d_t min, vec3d_t max) : IExpandToBox3d, IEquatable<box3d_t>, IWriteBin, IFormattable, IToPresentDto {
    public vec3d_t Min = min;
    public vec3d_t Max = max;

    public static string XName => pu.Df();

    #region ctor

    /// <summary>
    /// Reads the corner elements by name. XElement.Element returns null when an element is missing,
    /// so the ! lets a missing corner throw a NullReferenceException at .Value.
    /// </summary>
    public box3d_t(System.Xml.Linq.XElement src) : this(
        new vec3d_t(src.Element(pu.Dd())!.Value),
        new vec3d_t(src.Element(pu.DE())!.Value)) {
    }

    public readonly System.Xml.Linq.XElement MakeXmlSource() => new(XName, new System.Xml.Linq.XElement(pu.Dd(), Min.ToString()), new System.Xml.Linq.XElement(pu.DE(), Max.ToString()));

    public box3d_t(box3d_t src) : this(src.Min, src.Max) {
    }

    public box3d_t(double minx, double miny, double minz, double maxx, double maxy, double maxz) : this(
        new vec3d_t(minx, miny, minz), new vec3d_t(maxx, maxy, maxz)) {
    }

    /// <summary>
    /// Each source adds itself through ExpandToBox3d(ref this). Sources can be boxes or other
    /// shapes, in any order, since expanding is order-independent.
    /// </summary>
    public box3d_t(params IExpandToBox3d[] src) : this(vec3d_t.PositiveInfinity, vec3d_t.NegativeInfinity) {
        foreach (var b in src) {
            b.ExpandToBox3d(ref this);
        }
    }

    public box3d_t(IEnumerable<IExpandToBox3d> src) : this(vec3d_t.PositiveInfinity, vec3d_t.NegativeInfinity) {
        foreach (var s in src) {
            s.ExpandToBox3d(ref this);
        }
    }

    /// <summary>
    /// Each point only widens the box, so for points (1,5,2) and (3,0,4) the result is
    /// (1,0,2)-(3,5,4).
    /// </summary>
    public box3d_t(IEnumerable<vec3d_t> ps) : this(vec3d_t.PositiveInfinity, vec3d_t.NegativeInfinity) {
        foreach (var p in ps) {
            this = Expanded(p);
        }
    }

    public box3d_t(IEnumerable<box3d_t> boxes) : this(vec3d_t.PositiveInfinity, vec3d_t.NegativeInfinity) {
        foreach (var box in boxes) {
            this = Expanded(box);
        }
    }
    #endregion ctor

    #region binary read/write

    /// <summary>
    /// C# evaluates arguments left to right, so Min is read before Max, the same order that
    /// WriteBin writes them.
    /// </summary>
    public box3d_t(System.IO.BinaryReader reader) : this(new vec3d_t(reader), new vec3d_t(reader)) { }

    public static box3d_t ReadBin(System.IO.BinaryReader reader) => new(reader);

    public readonly void WriteBin(System.IO.BinaryWriter writer) {
        Min.WriteBin(writer);
        Max.WriteBin(writer);
    }

    /// <summary>
    /// The size comes from sizeof on the struct itself, so it depends on the field layout of
    /// vec3d_t.
    /// </summary>
    public static unsafe int NativeByteSize => sizeof(box3d_t);

    #endregion

    /// <summary>
    /// Transforms all eight corners and boxes them again, starting from ReversedPoleBox. After a
    /// rotation the result can be larger than the box's contents would need.
    /// </summary>
    public readonly box3d_t GetTransformedBoundingBox(mat4d_t mat) {
        var r = ReversedPoleBox;
        for (var i = 0; i < 8; ++i) {
            r = r.Expanded(ApexAt(i) * mat);
        }
        return r;
    }

    public readonly vec3d_t Dim => Max - Min;
    public readonly vec3d_t Center => (Max + Min) / 2;
    public readonly vec3d_t TopCenter => new((Max.x + Min.x) / 2, (Max.y + Min.y) / 2, Max.z);
    public readonly vec3d_t BottomCenter => new((Max.x + Min.x) / 2, (Max.y + Min.y) / 2, Min.z);

    public readonly double DiagonalLength => Dim.Length;

    /// <summary>
    /// Uses strict comparisons, so boxes that only share a face count as overlapping. A NaN
    /// coordinate makes each comparison false, which makes the result true.
    /// </summary>
    public readonly bool IsOverlapped(box3d_t otherBox) =>
        !(Min.x > otherBox.Max.x || otherBox.Min.x > Max.x ||
        Min.z > otherBox.Max.z || otherBox.Min.z > Max.z ||
        Min.y > otherBox.Max.y || otherBox.Min.y > Max.y);

    /// <summary>
    /// Bit 0 of the index picks Max.x, bit 1 picks Max.y and bit 2 picks Max.z. So 5 (0b101) gives
    /// (Max.x, Min.y, Max.z). Higher bits are ignored, so 8 gives the Min corner.
    /// </summary>
    public readonly vec3d_t ApexAt(int index) => new(
              (index & 0b001) != 0 ? Max.x : Min.x,
              (index & 0b010) != 0 ? Max.y : Min.y,
              (index & 0b100) != 0 ? Max.z : Min.z);

    /// <summary>
    /// Index 1 gives Max; any other value gives Min.
    /// </summary>
    public readonly vec3d_t MemberAt(int iter) => iter == 1 ? Max : Min;

    public readonly box3d_t Translated(vec3d_t vec) => new(Min + vec, Max + vec);

    /// <summary>
    /// Scales each corner's offset from the center. For (0,0,0)-(2,2,2) with s=2 the center is
    /// (1,1,1), giving (-1,-1,-1)-(3,3,3). A negative s leaves Min greater than Max.
    /// </summary>
    public readonly box3d_t ScaledFromCenter(double s) {
        var c = Center;
        return new((Min - c) * s + c, (Max - c) * s + c);
    }

    /// <summary>
    /// Lowers Min on each axis where p is smaller and raises Max where p is larger. For example,
    /// (0,0,0)-(1,1,1) expanded by (2,-1,0.5) becomes (0,-1,0)-(2,1,1).
    /// </summary>
    public readonly box3d_t Expanded(vec3d_t p) {
        var r = this;
        for (var i = 0; i < 3; ++i) {
            var pi = p.At(i);
            if (r.Min.At(i) > pi) r.Min[i] = pi;
            if (r.Max.At(i) < pi) r.Max[i] = pi;
        }
        return r;
    }

    public readonly box3d_t Expanded(IEnumerable<vec3d_t> ps) {
        var r = this;
        foreach (var p in ps) {
            r = r.Expanded(p);
        }
        return r;
    }

    public readonly bool IsFinite => Min.IsAllFinite && Max.IsAllFinite;
    public readonly bool IsReversedPoleBox => Min.IsAllPositiveInfinity && Max.IsAllNegativeInfinity;
    public readonly bool IsAllNaN => Min.IsAllNaN && Max.IsAllNaN;

    /// <summary>
    /// Dim of ReversedPoleBox is −∞ on every axis, so Volume gives −∞ while HasVolume is false.
    /// HasVolume is also false for a flat box of zero thickness.
    /// </summary>
    public readonly double Volume { get { var d = Dim; return d.x * d.y * d.z; } }
    public readonly bool HasVolume { get { var d = Dim; return d.x > 0 && d.y > 0 && d.z > 0; } }

    /// <summary>
    /// Merges two boxes as the smaller Min and the larger Max per axis. Merging with
    /// ReversedPoleBox leaves the box unchanged, because +∞ is never smaller and −∞ is never
    /// larger.
    /// </summary>
    public readonly box3d_t Expanded(box3d_t src) {
        var r = this;
        for (var i = 0; i < 3; ++i) {
            var mini = src.Min.At(i);
            if (r.Min.At(i) > mini)
                r.Min[i] = mini;
            var maxi = src.Max.At(i);
            if (r.Max.At(i) < maxi)
                r.Max[i] = maxi;
        }
        return r;
    }

    #region view matrix

    /// <summary>
    /// Moves the center to the origin and scales by 2 over Dim.MaxValue, so that axis spans 2
    /// units. A box of zero size gives a division by zero here. Points are multiplied as p * mat,
    /// so in the other views the rotation on the right acts after this scaling.
    /// </summary>
    public readonly mat4d_t FrontView {
        get {
            var dim = Dim.MaxValue;
            var translate = new mat4d_t(-Center);
            return translate.GetScaleMat(2 / dim);
        }
    }

    /// <summary>
    /// Same centering and scaling as FrontView, followed by a half turn about z.
    /// </summary>
    public readonly mat4d_t RearView {
        get {
            var dim = Dim.MaxValue;
            var translate = new mat4d_t(-Center);
            return translate.GetScaleMat(2 / dim) * new mat4d_t(new vec3d_t(0, 0, 1), Math.PI);
        }
    }

    /// <summary>
    /// Same centering and scaling as FrontView, followed by a quarter turn about z with a negative
    /// angle; LeftSideView uses the positive angle.
    /// </summary>
    public readonly mat4d_t RightSideView {
        get {
            var dim = Dim.MaxValue;
            var translate = new mat4d_t(-Center);
            return translate.GetScaleMat(2 / dim) * new mat4d_t(new vec3d_t(0, 0, 1), -Math.PI / 2);
        }
    }

    public readonly mat4d_t LeftSideView {
        get {
            var dim = Dim.MaxValue;
            var translate = new mat4d_t(-Center);
            return translate.GetScaleMat(2 / dim) * new mat4d_t(new vec3d_t(0, 0, 1), Math.PI / 2);
        }
    }

    /// <summary>
    /// Same centering and scaling as FrontView, followed by a quarter turn about x; BottomView uses
    /// the opposite angle.
    /// </summary>
    public readonly mat4d_t TopView {
        get {
            var dim = Dim.MaxValue;
            var translate = new mat4d_t(-Center);
            return translate.GetScaleMat(2 / dim) * new mat4d_t(new vec3d_t(1, 0, 0), Math.PI / 2);
        }
    }
    public readonly mat4d_t BottomView {
        get {
            var dim = Dim.MaxValue;
            var translate = new mat4d_t(-Center);
            return translate.GetScaleMat(2 / dim) * new mat4d_t(new vec3d_t(1, 0, 0), -Math.PI / 2);
        }
    }

    /// <summary>
    /// Rotates 45° about z and then atan(1/√2) (about 35.26°) about x, the isometric tilt from this
    /// front view, so the x, y and z axes show at equal lengths. It scales by the
    /// diagonal instead of the longest side so that the rotated box still fits within 2 units.
    /// </summary>
    public readonly mat4d_t IsometricView {
        get {
            mat4d_t r = new(new vec3d_t(0, 0, 1), MathUtil.ToRad(45));
            r *= new mat4d_t(new vec3d_t(1, 0, 0), Math.Atan(1 / Math.Sqrt(2)));
            var dim = DiagonalLength;
            var translate = new mat4d_t(-Center);
            return translate.GetScaleMat(2 / dim) * r;
        }
    }

    #endregion

    #region box

    /// <summary>
    /// Lets a box be passed wherever IExpandToBox3d sources are merged, such as the params
    /// constructor.
    /// </summary>
    public readonly void ExpandToBox3d(ref box3d_t dst) => dst = dst.Expanded(this);

    /// <summary>
    /// Adds two triangles per face, each carrying its outward face normal as the fourth argument.
    /// The faces come in the order −x, −y, +x, +y, +z, −z. Triangles are appended to dst without
    /// clearing it.
    /// </summary>
    public readonly int GetTris(System.Collections.Generic.ICollection<tri3d_t> dst) {
        dst.Add(new tri3d_t(
            new vec3d_t(Min.x, Min.y, Max.z),
            new vec3d_t(Min.x, Max.y, Max.z),
            new vec3d_t(Min.x, Min.y, Min.z),
            new vec3d_t(-1, 0, 0)));
        dst.Add(new tri3d_t(
            new vec3d_t(Min.x, Min.y, Min.z),
            new vec3d_t(Min.x, Max.y, Max.z),
            new vec3d_t(Min.x, Max.y, Min.z),
            new vec3d_t(-1, 0, 0)));

        dst.Add(new tri3d_t(
            new vec3d_t(Max.x, Min.y, Max.z),
            new vec3d_t(Min.x, Min.y, Max.z),
            new vec3d_t(Max.x, Min.y, Min.z),
            new vec3d_t(0, -1, 0)));
        dst.Add(new tri3d_t(
            new vec3d_t(Max.x, Min.y, Min.z),
            new vec3d_t(Min.x, Min.y, Max.z),
            new vec3d_t(Min.x, Min.y, Min.z),
            new vec3d_t(0, -1, 0)));

        dst.Add(new tri3d_t(
            new vec3d_t(Max.x, Max.y, Max.z),
            new vec3d_t(Max.x, Min.y, Max.z),
            new vec3d_t(Max.x, Max.y, Min.z),
            new vec3d_t(1, 0, 0)));
        dst.Add(new tri3d_t(
            new vec3d_t(Max.x, Max.y, Min.z),
            new vec3d_t(Max.x, Min.y, Max.z),
            new vec3d_t(Max.x, Min.y, Min.z),
            new vec3d_t(1, 0, 0)));

        dst.Add(new tri3d_t(
            new vec3d_t(Min.x, Max.y, Max.z),
            new vec3d_t(Max.x, Max.y, Max.z),
            new vec3d_t(Min.x, Max.y, Min.z),
            new vec3d_t(0, 1, 0)));
        dst.Add(new tri3d_t(
            new vec3d_t(Min.x, Max.y, Min.z),
            new vec3d_t(Max.x, Max.y, Max.z),
            new vec3d_t(Max.x, Max.y, Min.z),
            new vec3d_t(0, 1, 0)));

        dst.Add(new tri3d_t(
            new vec3d_t(Max.x, Min.y, Max.z),
            new vec3d_t(Max.x, Max.y, Max.z),
            new vec3d_t(Min.x, Min.y, Max.z),
            new vec3d_t(0, 0, 1)));
        dst.Add(new tri3d_t(
            new vec3d_t(Min.x, Min.y, Max.z),
            new vec3d_t(Max.x, Max.y, Max.z),
            new vec3d_t(Min.x, Max.y, Max.z),
            new vec3d_t(0, 0, 1)));

        dst.Add(new tri3d_t(
            new vec3d_t(Max.x, Max.y, Min.z),
            new vec3d_t(Max.x, Min.y, Min.z),
            new vec3d_t(Min.x, Max.y, Min.z),
            new vec3d_t(0, 0, -1)));
        dst.Add(new tri3d_t(
            new vec3d_t(Min.x, Max.y, Min.z),
            new vec3d_t(Max.x, Min.y, Min.z),
            new vec3d_t(Min.x, Min.y, Min.z),
            new vec3d_t(0, 0, -1)));

        // The return value is the number of triangles added.
        return 12;
    }

    #endregion

    /// <summary>
    /// A dictionary holding a type tag and both corners in their own DTO form.
    /// </summary>
    public readonly object ToPresentDto() => new Dictionary<string, object> {
        [pu.DG()] = pu.Df(),
        [pu.Dd()] = Min.ToPresentDto(),
        [pu.DE()] = Max.ToPresentDto(),
    };
    public override readonly string ToString() => $"{pu.Dg()}{Min}{pu.DF()}{Max}{pu.BP()}";

    public readonly string ToString(string format, IFormatProvider formatProvider) => $"{pu.Dg()}{Min.ToString(format, formatProvider)}{pu.DF()}{Max.ToString(format, formatProvider)}{pu.BP()}";

    public override readonly bool Equals(object? obj) => obj is box3d_t r && Equals(r);
    public readonly bool Equals(box3d_t other) => Min.Equals(other.Min) && Max.Equals(other.Max);
    /// <summary>
    /// Combines the corner hashes with fixed multipliers, so boxes that are equal by Equals give
    /// the same hash.
    /// </summary>
    public override readonly int GetHashCode() => ((unchecked(-897720056 * -1521134295) + Min.GetHashCode()) * -1521134295) + Max.GetHashCode();
    public static bool operator ==(box3d_t left, box3d_t right) => left.Equals(right);
    public static bool operator !=(box3d_t left, box3d_t right) => !left.Equals(right);

    public static box3d_t CenterUnitBox => new(vec3d_t.AllOne / -2, vec3d_t.AllOne / 2);
    public static box3d_t UnitBox => new(vec3d_t.Zero, vec3d_t.AllOne);
    public static box3d_t ZeroBox => new(vec3d_t.Zero, vec3d_t.Zero);
    /// <summary>
    /// InfiniteBox holds everything, while ReversedPoleBox below is its inverse and the empty start
    /// for accumulating. Its Center is NaN, since +∞ plus −∞ is NaN.
    /// </summary>
    public static box3d_t InfiniteBox => new(vec3d_t.NegativeInfinity, vec3d_t.PositiveInfinity);
    public static box3d_t ReversedPoleBox => new(vec3d_t.PositiveInfinity, vec3d_t.NegativeInfinity);
    public static box3d_t NaN => new(vec3d_t.NaN, vec3d_t.NaN);
}
