/*
 * A mutable value type for a three-component double vector. It provides arithmetic, dot and cross
 * products, angles, axis rotations and transformation by a 4x4 matrix, along with text, CSV and
 * binary conversion, plus a small single-precision counterpart, vec3f_t. Axis index 0 is x, 1 is y
 * and 2 is z; At, the indexer, WithAt, the Min/Max direction properties and the direction-based
 * constructor all use this numbering. ToString and Parse/TryParse use the same "(x,y,z)" form,
 * with numbers written through XmlConvert so the text round-trips. WriteBin and ReadBin use the
 * same three-double layout.
 */
using MinoVel;
using MinoVel.CsvUtils;
using System.Numerics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using MinoVel.XmlUtils;
using MathNet.Numerics.LinearAlgebra;

namespace SyraVo
{
    /// <summary>
    /// 倍精度ベクター用
    /// </summary>
    public struct vec3d_t :
        IEquatable<vec3d_t>,
        IExpandToBox3d,
        IWriteBin,
        ICsvRowIo,
        IEqualityOperators<vec3d_t, vec3d_t, bool>,
        IAdditionOperators<vec3d_t, vec3d_t, vec3d_t>,
        ISubtractionOperators<vec3d_t, vec3d_t, vec3d_t>,
        IMultiplyOperators<vec3d_t, double, vec3d_t>,
        IMultiplyOperators<vec3d_t, mat4d_t, vec3d_t>,
        IDivisionOperators<vec3d_t, double, vec3d_t>,
        IVec<double>,
        IFormattable,
        IToPresentDto
    {
        /// <summary>
        /// Public mutable fields; the X/Y/Z properties and the indexer read and write these same
        /// fields, so setting them on a copy leaves the original unchanged.
        /// </summary>
        public double x, y, z;
        public double X { readonly get => x; set => x = value; }
        public double Y { readonly get => y; set => y = value; }
        public double Z { readonly get => z; set => z = value; }
        public vec2d_t XY { readonly get => new vec2d_t(x, y); set { X = value.x; Y = value.y; } }
        /// <summary>
        /// Treats dir as the axis normal to a plane and returns the other two components in cyclic
        /// order after it. For example, dir 1 gives (z, x). This matches the b and c order of the
        /// (dir, a, b, c) constructor.
        /// </summary>
        public readonly vec2d_t GetVec2dByPlaneDir(int dir) => dir switch
        { 0 => new vec2d_t(Y, Z), 1 => new vec2d_t(Z, X), 2 => new vec2d_t(X, Y), _ => throw new ArgumentOutOfRangeException(nameof(dir), dir, null) };


        #region コンストラクタ

        public vec3d_t(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public vec3d_t(vec2d_t xy, double z) { x = xy.x; y = xy.y; this.z = z; }
        /// <summary>
        /// Reads only the first three elements of the sequence, in x, y, z order; any further
        /// elements are ignored.
        /// </summary>
        public vec3d_t(IEnumerable<double> src) { var e = src.GetEnumerator(); e.MoveNext(); x = e.Current; e.MoveNext(); y = e.Current; e.MoveNext(); z = e.Current; }
        /// <summary>
        /// Calls the function once per axis, with 0, 1 and 2 in that order.
        /// </summary>
        public vec3d_t(System.Func<int, double> dirToValueFunc)
        { x = dirToValueFunc(0); y = dirToValueFunc(1); z = dirToValueFunc(2); }
        public vec3d_t((double, double, double) src) : this(src.Item1, src.Item2, src.Item3) { }
        public vec3d_t(vec3d_t src) : this(src.x, src.y, src.z) { }
        public vec3d_t(vec3f_t src) : this(src.x, src.y, src.z) { }
        /// <summary>
        /// Places a on axis dir and b and c on the next two axes cyclically. Example: dir 1 with
        /// (1,2,3) sets y=1, z=2, x=3, giving (3,1,2). A dir of 4 behaves like 1, while a negative
        /// dir gives a negative remainder and reaches the throwing default.
        /// </summary>
        public vec3d_t(int dir, double a, double b, double c)
        {
            switch (dir % 3)
            {
                case 0: x = a; y = b; z = c; break;
                case 1: y = a; z = b; x = c; break;
                case 2: z = a; x = b; y = c; break;
                default: throw new Exception();
            }
        }
        /// <summary>
        /// Cylindrical to Cartesian: x = r·cos(angle), y = r·sin(angle), and z is copied unchanged.
        /// </summary>
        public vec3d_t(Polar3d src) : this(src.r * Math.Cos(src.angle_rad), src.r * Math.Sin(src.angle_rad), src.z) { }
        /// <summary>
        /// If '(' is missing, si is -1 and reading starts at index 0, so "1,2,3)" also parses. Text
        /// after ')' is ignored. Any failure in the index or number steps is rethrown as
        /// FormatException.
        /// </summary>
        public vec3d_t(string src)
        {
            try
            {
                // カンマ区切りでパースする
                var si = src.IndexOf('(');
                var ei = src.IndexOf(',', si + 1);
                x = XmlConvert.ToDouble(src.Substring(si + 1, ei - si - 1));

                // Each next search starts just after the previous comma, so the three fields must
                // appear in order x, y, z.
                si = ei;
                ei = src.IndexOf(',', si + 1);
                y = XmlConvert.ToDouble(src.Substring(si + 1, ei - si - 1));

                si = ei;
                ei = src.IndexOf(')', si + 1);
                z = XmlConvert.ToDouble(src.Substring(si + 1, ei - si - 1));
            }
            catch (Exception) { throw new FormatException("vec_" + src + "をパースできませんでした."); }
        }

        /// <summary>
        /// Reads three doubles in x, y, z order, which is the same layout WriteBin writes.
        /// </summary>
        public vec3d_t(BinaryReader reader)
        {
            x = reader.ReadDouble();
            y = reader.ReadDouble();
            z = reader.ReadDouble();
        }
        public static vec3d_t ReadBin(BinaryReader reader) => new vec3d_t(reader);
        public readonly void WriteBin(BinaryWriter writer)
        {
            writer.Write(x);
            writer.Write(y);
            writer.Write(z);
        }
        /// <summary>
        /// Unmanaged size of the struct, which is the three double fields.
        /// </summary>
        public static unsafe int NativeByteSize => sizeof(vec3d_t);
        public readonly string CsvTitleText => "x,y,z";
        /// <summary>
        /// Column order matches CsvTitleText. XmlConvert writes invariant text that ParseByCsv can
        /// read back.
        /// </summary>
        public readonly string CsvText => XmlConvert.ToString(X) + "," + XmlConvert.ToString(Y) + "," + XmlConvert.ToString(Z);

        /// <summary>
        /// 精度指定版
        /// </summary>
        public readonly string GetCsvText(string format)
        {
            var sb = new StringBuilder();
            if (double.IsFinite(x)) sb.Append(x.ToString(format, CultureInfo.InvariantCulture));
            else sb.Append(XmlConvert.ToString(x));
            sb.Append(',');
            if (double.IsFinite(y)) sb.Append(y.ToString(format, CultureInfo.InvariantCulture));
            else sb.Append(XmlConvert.ToString(y));
            sb.Append(',');
            if (double.IsFinite(z)) sb.Append(z.ToString(format, CultureInfo.InvariantCulture));
            else sb.Append(XmlConvert.ToString(z));
            return sb.ToString();
        }
        /// <summary>
        /// Like ToString(format), but pads each component on the left to leftPadding characters so
        /// columns line up. Finite values use the current culture.
        /// </summary>
        public readonly string ToString(string format, int leftPadding) =>
            "(" +
            (double.IsFinite(x) ? x.ToString(format) : XmlConvert.ToString(x)).PadLeft(leftPadding) + "," +
            (double.IsFinite(y) ? y.ToString(format) : XmlConvert.ToString(y)).PadLeft(leftPadding) + "," +
            (double.IsFinite(z) ? z.ToString(format) : XmlConvert.ToString(z)).PadLeft(leftPadding) + ")";

        /// <summary>
        /// Finite components are formatted with the current culture, so the result may not parse
        /// back under a culture whose decimal separator is a comma.
        /// </summary>
        public readonly string ToString(string format) =>
            "(" +
            (double.IsFinite(x) ? x.ToString(format) : XmlConvert.ToString(x)) + "," +
            (double.IsFinite(y) ? y.ToString(format) : XmlConvert.ToString(y)) + "," +
            (double.IsFinite(z) ? z.ToString(format) : XmlConvert.ToString(z)) + ")";

        /// <summary>
        /// A dictionary tagged with the type name under "$type", holding the raw component values.
        /// </summary>
        public readonly object ToPresentDto() => new Dictionary<string, object?>
        {
            ["$type"] = nameof(vec3d_t),
            ["x"] = x,
            ["y"] = y,
            ["z"] = z
        };
        /// <summary>
        /// Produces the "(x,y,z)" text that Parse and TryParse accept.
        /// </summary>
        public override readonly string ToString() => "(" + XmlConvert.ToString(x) + "," + XmlConvert.ToString(y) + "," + XmlConvert.ToString(z) + ")";
        public override readonly bool Equals(object obj) { if (obj is vec3d_t src) return Equals(src); else return false; }
        /// <summary>
        /// Uses exact == on each component, so any NaN component makes the comparison false.
        /// </summary>
        public readonly bool Equals(vec3d_t other) => x == other.x && y == other.y && z == other.z;
        /// <summary>
        /// Uses a strict less-than, so a tolerance of 0 never reports equality, and each axis is
        /// checked independently rather than by distance.
        /// </summary>
        public readonly bool Equals(vec3d_t other, double toleranceForEachComponent) =>
            Math.Abs(x - other.x) < toleranceForEachComponent &&
            Math.Abs(y - other.y) < toleranceForEachComponent &&
            Math.Abs(z - other.z) < toleranceForEachComponent;

        /// <summary>
        /// Folds the three component hashes together with a multiply-and-add; vectors equal by
        /// value produce the same result.
        /// </summary>
        public override readonly int GetHashCode() { var hashCode = 373119288; hashCode = hashCode * -1521134295 + x.GetHashCode(); hashCode = hashCode * -1521134295 + y.GetHashCode(); hashCode = hashCode * -1521134295 + z.GetHashCode(); return hashCode; }

        #endregion
        #region 単項演算子
        public static vec3d_t operator -(vec3d_t src) => new vec3d_t(-src.x, -src.y, -src.z);
        #endregion
        #region 二項演算子
        public static vec3d_t operator +(vec3d_t left, vec3d_t right) => new vec3d_t(left.x + right.x, left.y + right.y, left.z + right.z);
        public static vec3d_t operator -(vec3d_t a, vec3d_t b) => new vec3d_t(a.x - b.x, a.y - b.y, a.z - b.z);
        public static vec3d_t operator *(vec3d_t a, double s) => new vec3d_t(a.x * s, a.y * s, a.z * s);
        /// <summary>
        /// Treats p as a row vector with w = 1. Rows 0–2 of the matrix rotate and scale, and row 3
        /// is added as a translation; there is no division by w. Example: with an identity matrix
        /// except At(3,0)=5, (1,2,3) becomes (6,2,3).
        /// </summary>
        public static vec3d_t operator *(vec3d_t p, mat4d_t src) => new vec3d_t(
            p.x * src.At(0, 0) + p.y * src.At(1, 0) + p.z * src.At(2, 0) + src.At(3, 0),
            p.x * src.At(0, 1) + p.y * src.At(1, 1) + p.z * src.At(2, 1) + src.At(3, 1),
            p.x * src.At(0, 2) + p.y * src.At(1, 2) + p.z * src.At(2, 2) + src.At(3, 2));
        /// <summary>
        /// 各要素の積(HLSLの*演算子と同じ)
        /// </summary>
        public readonly vec3d_t GetMulEach(vec3d_t vec) => new vec3d_t(x * vec.x, y * vec.y, z * vec.z);

        /// <summary>
        /// Same product as the matrix operator but without adding row 3, so translation is skipped.
        /// This suits directions and normals.
        /// </summary>
        public readonly vec3d_t GetMulWithoutTrans(mat4d_t mat) => new vec3d_t(
            x * mat.At(0, 0) + y * mat.At(1, 0) + z * mat.At(2, 0),
            x * mat.At(0, 1) + y * mat.At(1, 1) + z * mat.At(2, 1),
            x * mat.At(0, 2) + y * mat.At(1, 2) + z * mat.At(2, 2));
        /// <summary>
        /// 割り算
        /// </summary>
        public static vec3d_t operator /(vec3d_t a, double d) { var s = 1.0 / d; return new vec3d_t(a.x * s, a.y * s, a.z * s); }

        /// <summary>左辺値と右辺値が同じならばtrue</summary>
        public static bool operator ==(vec3d_t left, vec3d_t right) => left.x == right.x && left.y == right.y && left.z == right.z;
        /// <summary>左辺値と右辺値が異なる場合true</summary>
        public static bool operator !=(vec3d_t left, vec3d_t right) => !(left == right);

        #endregion
        #region IVec<double> 実装

        /// <summary>
        /// 配列化
        /// </summary>
        public readonly double[] ToArray() => [x, y, z];

        /// <summary>
        /// Writes into the first three slots of dst, which must hold at least three elements.
        /// </summary>
        public readonly void ToBuf(double[] dst)
        {
            dst[0] = x;
            dst[1] = y;
            dst[2] = z;
        }
        /// <summary>
        /// Writes at p, advances p by 3 through the ref, and returns the count written so callers
        /// can pack several vectors into one buffer.
        /// </summary>
        public readonly int ToBuf(double[] dst, ref int p)
        {
            dst[p++] = x;
            dst[p++] = y;
            dst[p++] = z;
            return 3;
        }
        /// <summary>
        /// Any dir other than 0 or 1, including negative or out-of-range values, selects z.
        /// </summary>
        public readonly double At(int dir) => dir switch { 0 => x, 1 => y, _ => z };
        /// <summary>
        /// Returns a modified copy with the same fallback as At: an unknown dir replaces z.
        /// </summary>
        public readonly vec3d_t WithAt(int dir, double value) => dir switch { 0 => new vec3d_t(value, y, z), 1 => new vec3d_t(x, value, z), _ => new vec3d_t(x, y, value) };
        /// <summary>
        /// An iterator declared on a struct works on a copy taken at the call, so later changes to
        /// the original are not seen.
        /// </summary>
        public readonly IEnumerable<double> Enumerate()
        {
            yield return At(0);
            yield return At(1);
            yield return At(2);
        }
        public readonly double Dot(vec3d_t src) => x * src.x + y * src.y + z * src.z;
        /// <summary>
        /// Right-handed cross product. Example: UnitX × UnitY = (0·0−0·1, 0·0−1·0, 1·1−0·0) =
        /// UnitZ.
        /// </summary>
        public readonly vec3d_t GetCross(vec3d_t src) => new vec3d_t(y * src.z - z * src.y, z * src.x - x * src.z, x * src.y - y * src.x);

        /// <summary>
        /// Squared cosine of the angle, which avoids the square root. If either vector has zero
        /// length, the division is 0/0 and the result is NaN.
        /// </summary>
        public readonly double GetCosSquareWith(vec3d_t src)
        {
            var dot = Dot(src);
            return dot * dot / (LengthSquare * src.LengthSquare);
        }
        /// <summary>
        /// A zero vector gives 1/0 = infinity and then 0·infinity = NaN in every component.
        /// </summary>
        public readonly vec3d_t GetNormalized() { var s = 1.0 / Math.Sqrt(x * x + y * y + z * z); return new vec3d_t(x * s, y * s, z * s); }
        /// <summary>
        /// The tolerance applies to the squared length, not the length, compared against 1.
        /// </summary>
        public readonly bool IsNormalized(double toleranceSquare = 1.0e-7) => Math.Abs(1.0 - LengthSquare) <= toleranceSquare;
        public readonly double Length => Math.Sqrt(LengthSquare);
        public readonly double LengthSquare => x * x + y * y + z * z;
        public readonly bool IsZero => x == 0.0 && y == 0.0 && z == 0.0;
        /// <summary>全ての成分が数値か</summary>
        public readonly bool IsAllFinite => double.IsFinite(x) && double.IsFinite(y) && double.IsFinite(z);
        /// <summary>1つでも数値の成分があるか</summary>
        public readonly bool IsAnyFinite => double.IsFinite(x) || double.IsFinite(y) || double.IsFinite(z);
        /// <summary>全ての成分が無限大か</summary>
        public readonly bool IsAllPositiveInfinity => double.IsPositiveInfinity(x) && double.IsPositiveInfinity(y) && double.IsPositiveInfinity(z);
        /// <summary>全ての成分が無限大か</summary>
        public readonly bool IsAllNegativeInfinity => double.IsNegativeInfinity(x) && double.IsNegativeInfinity(y) && double.IsNegativeInfinity(z);
        /// <summary>全ての成分がNan</summary>
        public readonly bool IsAllNaN => double.IsNaN(x) && double.IsNaN(y) && double.IsNaN(z);
        /// <summary>
        /// Cosine from the dot product over the product of lengths; zero-length input yields NaN.
        /// </summary>
        public readonly double GetCosWith(vec3d_t v) => Dot(v) / Math.Sqrt(LengthSquare * v.LengthSquare);
        /// <summary>
        /// Clamping keeps a cosine pushed just outside [-1, 1] by rounding from making Acos return
        /// NaN. The result lies in [0, π].
        /// </summary>
        public readonly double GetRadian(vec3d_t v)
        {
            var cos = GetCosWith(v);
            if (cos > 1.0) return Math.Acos(1.0);
            else if (cos < -1.0) return Math.Acos(-1.0);
            else return Math.Acos(cos);
        }
        /// <summary>
        /// Skips the length division, so the result is an angle only when both vectors are already
        /// unit length.
        /// </summary>
        public readonly double GetRadianByUnitVector(vec3d_t v)
        {
            var cos = Dot(v);
            if (cos > 1.0) return Math.Acos(1.0);
            else if (cos < -1.0) return Math.Acos(-1.0);
            else return Math.Acos(cos);
        }
        /// <summary>
        /// 2つのベクトルのなす角度を全域（0～2π）で求める
        /// nは法線ベクトル
        /// </summary>
        public readonly double GetRadian(vec3d_t v, vec3d_t n)
        {
            // Crossing with n projects both vectors into the plane normal to n and turns them a
            // quarter turn. Their angle gives 0..π, and v's side of np0 picks the sweep. Example:
            // n=UnitZ, this=UnitX, v=-UnitY gives np0=UnitY and cross=UnitX, so rad=π/2; v·np0 =
            // -1 < 0, so the result is 3π/2.
            var np0 = n.GetCross(this);
            var cross = n.GetCross(v);
            var rad = np0.GetRadian(cross);
            if (v.Dot(np0) < 0.0) return (Math.PI * 2.0 - rad);
            else return rad;
        }
        /// <summary>
        /// Right-handed rotation about the x axis; a positive angle turns +y toward +z, and x is
        /// unchanged.
        /// </summary>
        public readonly vec3d_t GetXRotation(double rad)
        {
            var cos = Math.Cos(rad);
            var sin = Math.Sin(rad);
            return new vec3d_t(x, +y * cos - z * sin, +y * sin + z * cos);
        }
        /// <summary>
        /// Rotation about y; a positive angle turns +z toward +x. Example: UnitZ rotated by π/2
        /// gives (1,0,0).
        /// </summary>
        public readonly vec3d_t GetYRotation(double rad)
        {
            var cos = Math.Cos(rad);
            var sin = Math.Sin(rad);
            return new vec3d_t(+x * cos + z * sin, y, -x * sin + z * cos);
        }
        /// <summary>
        /// Rotation about z; a positive angle turns +x toward +y. Example: UnitX rotated by π/2
        /// gives (0,1,0).
        /// </summary>
        public readonly vec3d_t GetZRotation(double rad)
        {
            var cos = Math.Cos(rad);
            var sin = Math.Sin(rad);
            return new vec3d_t(+x * cos - y * sin, +x * sin + y * cos, z);
        }
        public readonly vec3d_t GetEachValueAbs() => new vec3d_t(Math.Abs(x), Math.Abs(y), Math.Abs(z));
        /// <summary>
        /// Only NaN is replaced by zero; infinities are left as they are.
        /// </summary>
        public readonly vec3d_t GetEachNanToZero() => new vec3d_t(double.IsNaN(x) ? 0 : x, double.IsNaN(y) ? 0 : y, double.IsNaN(z) ? 0 : z);
        /// <summary>
        /// ベクトルの中の最小値
        /// </summary>
        public readonly double MinValue => Math.Min(Math.Min(x, y), z);
        /// <summary>
        /// ベクトルの中の最大値
        /// </summary>
        public readonly double MaxValue => Math.Max(Math.Max(x, y), z);
        /// <summary>
        /// Ties go to the lower axis index. Example: (0,0,1) gives 0, and (1,1,0) gives 2.
        /// </summary>
        public readonly int MinDir
        {
            get
            {
                if (x <= y)
                {
                    if (x <= z) return 0;
                    else return 2;
                }
                else
                {
                    if (y <= z) return 1;
                    else return 2;
                }
            }
        }
        /// <summary>
        /// Ties go to the lower axis index. Example: (2,2,1) gives 0.
        /// </summary>
        public readonly int MaxDir
        {
            get
            {
                if (x >= y)
                {
                    if (x >= z) return 0;
                    else return 2;
                }
                else
                {
                    if (y >= z) return 1;
                    else return 2;
                }
            }
        }
        /// <summary>
        /// 絶対値最大成分の位置
        /// </summary>
        public readonly int MaxAbsDir
        {
            // Compares absolute values with ties to the lower index. Example: (-3,2,3) gives 0.
            get
            {
                if (Math.Abs(x) >= Math.Abs(y))
                {
                    if (Math.Abs(x) >= Math.Abs(z)) return 0;
                    else return 2;
                }
                else
                {
                    if (Math.Abs(y) >= Math.Abs(z)) return 1;
                    else return 2;
                }
            }
        }
        /// <summary>
        /// ベクトルの中の絶対値の合計
        /// </summary>
        public readonly double AbsSum => Math.Abs(x) + Math.Abs(y) + Math.Abs(z);

        /// <summary>
        /// 成分で一つでもNaNならtrue
        /// </summary>
        public readonly bool IsAnyNaN => double.IsNaN(x) || double.IsNaN(y) || double.IsNaN(z);
        /// <summary>
        /// Replaces dst with the box returned by Expanded with this point.
        /// </summary>
        public readonly void ExpandToBox3d(ref box3d_t dst) => dst = dst.Expanded(this);
        /// <summary>それぞれの成分にfunc関数を適用していく</summary>
        public readonly vec3d_t GetTransform(Func<double, double> transformingFunc) => new vec3d_t(transformingFunc(X), transformingFunc(Y), transformingFunc(Z));

        /// <summary>
        /// 外積
        /// </summary>
        public static vec3d_t Cross(vec3d_t a, vec3d_t b) => new vec3d_t(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        /// <summary>
        /// Static component count; Rank reports the same 3 on an instance.
        /// </summary>
        public static int ElementNum => 3;
        public static vec3d_t Zero => new vec3d_t(0.0, 0, 0);
        public static vec3d_t AllOne => new vec3d_t(1.0, 1, 1);
        public static vec3d_t All(double v) => new vec3d_t(v, v, v);
        public static vec3d_t UnitX => new vec3d_t(1.0, 0, 0);
        public static vec3d_t UnitY => new vec3d_t(0.0, 1, 0);
        public static vec3d_t UnitZ => new vec3d_t(0.0, 0, 1);
        public static vec3d_t NaN => new vec3d_t(double.NaN, double.NaN, double.NaN);
        public static vec3d_t PositiveInfinity => new vec3d_t(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity);
        public static vec3d_t NegativeInfinity => new vec3d_t(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity);


        public readonly int Rank => 3;

        /// <summary>
        /// The setter uses the same fallback as At: any index other than 0 or 1 writes z.
        /// </summary>
        public double this[int dir] { readonly get => At(dir); set { switch (dir) { case 0: x = value; break; case 1: y = value; break; default: z = value; break; } } }
        #endregion

        #region パーサ・変換系

        /// <summary>
        /// 括弧付きのテキストから変換（例：(0.5,0.3,0.8)）
        /// </summary>
        public static vec3d_t Parse(string src) => new vec3d_t(src);
        /// <summary>
        /// Takes the first three comma-separated fields without parentheses; extra fields are
        /// ignored. Fewer than three fields make strs[2] throw.
        /// </summary>
        public static vec3d_t ParseByCsv(string csvText)
        {
            var strs = csvText.Split(',');
            return new vec3d_t(XmlConvert.ToDouble(strs[0]), XmlConvert.ToDouble(strs[1]), XmlConvert.ToDouble(strs[2]));
        }
        /// <summary>
        /// Unlike the string constructor, this requires '(' to be present. Each failed step returns
        /// false with dst left as NaN.
        /// </summary>
        public static bool TryParse(string src, out vec3d_t dst)
        {
            dst = vec3d_t.NaN;

            // xパース
            var si = src.IndexOf('(');
            if (si == -1) return false;

            var ei = src.IndexOf(',', si + 1);
            if (ei == -1) return false;

            if (!XmlUtil.TryToDouble(src.Substring(si + 1, ei - si - 1), out var x)) return false;

            // yパース
            si = ei;
            ei = src.IndexOf(',', si + 1);
            if (ei == -1) return false;

            if (!XmlUtil.TryToDouble(src.Substring(si + 1, ei - si - 1), out var y)) return false;

            // zパース
            si = ei;
            ei = src.IndexOf(')', si + 1);
            if (ei == -1) return false;

            if (!XmlUtil.TryToDouble(src.Substring(si + 1, ei - si - 1), out var z)) return false;

            dst = new vec3d_t(x, y, z);
            return true;
        }

        /// <summary>
        /// カンマやスペースで緩く区切られた3要素のテキストから変換（例：0.5,0.3,0.8 または 0.5 0.3 0.8）
        /// </summary>
        public static bool TryParseLoose(string text, out vec3d_t dst)
        {
            dst = vec3d_t.NaN;
            // Trims whitespace, then any of the listed bracket characters from both ends, so "[1;
            // 2 3]" and "((1,2,3))" are both accepted.
            text = text.Trim().Trim('(', ')', '[', ']', '{', '}');
            // Comma, semicolon and space all separate values, and empty entries from repeated
            // separators are dropped.
            var strs = text.Split([',', ';', ' '], StringSplitOptions.RemoveEmptyEntries);

            // More than three tokens is accepted, and only the first three are read. On failure,
            // rely on the return value rather than dst, since components read before the failing
            // one are already stored.
            if (strs.Length >= 3 &&
                XmlUtil.TryToDouble(strs[0], out dst.x) &&
                XmlUtil.TryToDouble(strs[1], out dst.y) &&
                XmlUtil.TryToDouble(strs[2], out dst.z)) return true;

            return false;
        }
        #endregion
        #region 補間系

        /// <summary>
        /// An alpha of 0 returns a and 1 returns b. Alpha is not clamped, so values outside 0..1
        /// extrapolate along the line.
        /// </summary>
        public static vec3d_t Interpolate(vec3d_t a, vec3d_t b, double alpha) => a * (1 - alpha) + b * alpha;
        /// <summary>
        /// Weights sum to 1. u moves along the second index and v along the first. Example: u=1,
        /// v=0 gives p01, and u=0, v=1 gives p10.
        /// </summary>
        public static vec3d_t BilinearInterpolate(vec3d_t p00, vec3d_t p01, vec3d_t p10, vec3d_t p11, double u, double v) =>
            p00 * ((1 - u) * (1 - v)) + p01 * (u * (1 - v)) + p10 * ((1 - u) * v) + p11 * (u * v);
        #endregion
        /// <summary>
        /// IFormattable form of ToString; non-finite components still use XmlConvert text
        /// regardless of the provider.
        /// </summary>
        public readonly string ToString(string format, IFormatProvider formatProvider) =>
            "(" +
            (double.IsFinite(x) ? x.ToString(format, formatProvider) : XmlConvert.ToString(x)) + "," +
            (double.IsFinite(y) ? y.ToString(format, formatProvider) : XmlConvert.ToString(y)) + "," +
            (double.IsFinite(z) ? z.ToString(format, formatProvider) : XmlConvert.ToString(z)) + ")";
    }



    /// <summary>単精度ベクター用</summary>
    public struct vec3f_t : IEquatable<vec3f_t>
    {
        /// <summary>
        /// Single-precision storage, converted from vec3d_t only through the narrowing constructor
        /// below.
        /// </summary>
        public float x, y, z;

        #region コンストラクタ

        public vec3f_t(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        /// <summary>
        /// Each component is cast to float, which loses precision; doubles beyond the float range
        /// become infinity.
        /// </summary>
        public vec3f_t(vec3d_t src) { x = (float)src.x; y = (float)src.y; z = (float)src.z; }
        #endregion
        #region 二項演算子

        public override bool Equals(object obj) { if (obj is vec3f_t src) return Equals(src); else return false; }
        public bool Equals(vec3f_t other) => x == other.x && y == other.y && z == other.z;

        /// <summary>
        /// Combines the three components with HashCode.Combine, which is consistent with the exact
        /// component equality above.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        /// <summary>左辺値と右辺値が同じならばtrue</summary>
        public static bool operator ==(vec3f_t left, vec3f_t right) => left.Equals(right);
        /// <summary>左辺値と右辺値が異なる場合true</summary>
        public static bool operator !=(vec3f_t left, vec3f_t right) => !(left == right);
        #endregion
    }
}
