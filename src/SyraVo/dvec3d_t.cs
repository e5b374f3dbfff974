/*
 * Holds a point and a normal as one six-value vector, indexed 0–2 for the point and 3–5 for the
 * normal across At, the indexer, Enumerate and the function constructor. Values can be built from
 * arrays, sequences, strings, matrices or a binary stream, and written back with WriteBin. The
 * arithmetic operators work component-wise, except matrix multiplication, which treats the two
 * parts differently.
 */
namespace SyraVo;

using MinoVel;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Numerics;

/// <summary>
/// This structure manages a plane and its normal vector
/// </summary>
public struct dvec3d_t :
	IEquatable<dvec3d_t>,
	IWriteBin,
	IEqualityOperators<dvec3d_t, dvec3d_t, bool>,
	IAdditionOperators<dvec3d_t, dvec3d_t,dvec3d_t>,
	ISubtractionOperators<dvec3d_t, dvec3d_t, dvec3d_t>,
	IMultiplyOperators<dvec3d_t, double, dvec3d_t>,
	IMultiplyOperators<dvec3d_t, mat4d_t, dvec3d_t>,
	IDivisionOperators<dvec3d_t, double, dvec3d_t>,
	IVec<double>,
	IFormattable
{
	public vec3d_t Point;
	public vec3d_t Normal;

	public dvec3d_t(vec3d_t p, vec3d_t n)
	{
		this.Point = p;
		this.Normal = n;
	}
	/// <summary>
	/// Reads src[0..2] as the point and src[3..5] as the normal; a shorter array throws
	/// IndexOutOfRangeException.
	/// </summary>
	public dvec3d_t(double[] src){
		this.Point = new vec3d_t(src[0],src[1],src[2]);
		this.Normal = new vec3d_t(src[3],src[4],src[5]);
	}
	public dvec3d_t(double px,double py,double pz, double nx, double ny, double nz)
	{
		this.Point = new vec3d_t(px, py, pz);
		this.Normal = new vec3d_t(nx, ny, nz);
	}

	/// <summary>
	/// The sequence is enumerated twice: with exactly six values the first three form the point and
	/// the last three the normal, but with four values elements 1–2 would feed both parts.
	/// </summary>
	public dvec3d_t(IEnumerable<double> src)
	{
		this.Point = new(src.Take(3));
		this.Normal = new(src.TakeLast(3));
	}

	public dvec3d_t(Func<int, double> dirToValueFunc)
	{
		Point = new(dirToValueFunc(0), dirToValueFunc(1), dirToValueFunc(2));
		Normal = new(dirToValueFunc(3), dirToValueFunc(4), dirToValueFunc(5));
	}

	/// <summary>
	/// Takes elements 12–14 of the matrix array as the point and elements 8–10 as the normal.
	/// </summary>
	public dvec3d_t(mat4d_t mat)
	{
		this.Point = new(mat.m[12], mat.m[13], mat.m[14]);
		this.Normal = new(mat.m[8], mat.m[9], mat.m[10]);
	}
	public dvec3d_t(dvec3d_t src)
	{
		this.Point = src.Point;
		this.Normal = src.Normal;
	}
	/// <summary>
	/// Skips the first '(' as the outer bracket, then cuts each part from its own '(' to the next
	/// ')', so "((1,2,3),(0,0,1))" yields "(1,2,3)" and "(0,0,1)"; brackets nested inside a part
	/// would cut it short.
	/// </summary>
	public dvec3d_t(string str)
	{
		int from = 0;
		from = str.IndexOf('(', from);
		from = str.IndexOf('(', from + 1);
		int to = str.IndexOf(')', from + 1);
		Point = new vec3d_t(str.Substring(from, to - from + 1));
		from = to;
		from = str.IndexOf('(', from + 1);
		to = str.IndexOf(')', from + 1);
		Normal = new vec3d_t(str.Substring(from, to - from + 1));
	}
	public dvec3d_t(BinaryReader reader)
	{
		// A leading flag byte tells which parts follow; a part whose flag is absent is set to NaN
		// and is not read.
		PartFlags flags = (PartFlags)reader.ReadByte();
		Point = flags.HasFlag(PartFlags.Point) ? new(reader) : vec3d_t.NaN;
		Normal = flags.HasFlag(PartFlags.Normal) ? new(reader) : vec3d_t.NaN;
	}

	public static dvec3d_t ReadBin(BinaryReader reader) => new(reader);

	public readonly void WriteBin(BinaryWriter writer)
	{
		// Always sets both flags, so the reading constructor gets both parts back.
		writer.Write((byte)(PartFlags.Point | PartFlags.Normal));
		Point.WriteBin(writer);
		Normal.WriteBin(writer);
	}

	/// <summary>
	/// Any index outside 0–5 falls back to Point.x instead of throwing.
	/// </summary>
	public readonly double At(int dir) => dir switch
	{
		0 => Point.x,
		1 => Point.y,
		2 => Point.z,
		3 => Normal.x,
		4 => Normal.y,
		5 => Normal.z,
		_ => Point.x,
	};

	///<inheritdoc/>
	public readonly IEnumerable<double> Enumerate()
	{
		foreach (var item in Point.Enumerate()){
			yield return item;
		}
		foreach (var item in Normal.Enumerate()){
			yield return item;
		}
	}

	public readonly dvec3d_t GetEachValueAbs() => new(Point.GetEachValueAbs(), Normal.GetEachValueAbs());

	///<inheritdoc/>
	public override readonly bool Equals([NotNullWhen(true)] object? obj) => obj is dvec3d_t vec && Equals(vec);

	///<inheritdoc/>
	public readonly bool Equals(dvec3d_t other) => Point.Equals(other.Point) && Normal.Equals(other.Normal);

	///<inheritdoc/>
	public override readonly int GetHashCode() => unchecked((-705925000 * -1521134295 + Point.GetHashCode()) * -1521134295 + Normal.GetHashCode());

	///<inheritdoc/>
	public override readonly string ToString() => $"({Point},{Normal})";

	///<inheritdoc/>
	public readonly string ToString(string format) => $"({Point.ToString(format)},{Normal.ToString(format)})";

	public readonly string ToString(string format, IFormatProvider formatProvider) => $"({Point.ToString(format, formatProvider)},{Normal.ToString(format, formatProvider)})";

	public readonly int Rank => 6;

	public double this[int index] {
		readonly get => At(index);
		// Unlike the getter, an index outside 0–5 is ignored and nothing changes.
		set {
			switch (index)
			{
				case 0:
					Point.x = value;
					break;
				case 1:
					Point.y = value;
					break;
				case 2:
					Point.z = value;
					break;
				case 3:
					Normal.x = value;
					break;
				case 4:
					Normal.y = value;
					break;
				case 5:
					Normal.z = value;
					break;
			}

		}
	}

	public static dvec3d_t operator -(dvec3d_t src) => new(-src.Point.x,-src.Point.y, -src.Point.z, -src.Normal.x, -src.Normal.y, -src.Normal.z);
	public static dvec3d_t operator +(dvec3d_t a, dvec3d_t b) => new(a.Point.x + b.Point.x, a.Point.y + b.Point.y, a.Point.z + b.Point.z,a.Normal.x + b.Normal.x, a.Normal.y + b.Normal.y, a.Normal.z + b.Normal.z);
	public static dvec3d_t operator -(dvec3d_t a, dvec3d_t b) => new(a.Point.x - b.Point.x, a.Point.y - b.Point.y, a.Point.z - b.Point.z, a.Normal.x - b.Normal.x, a.Normal.y - b.Normal.y, a.Normal.z - b.Normal.z);
	public static dvec3d_t operator *(dvec3d_t src,double s) => new(src.Point*s,src.Normal*s);
	/// <summary>
	/// Multiplies by the reciprocal, so s = 0 gives an infinite factor instead of throwing.
	/// </summary>
	public static dvec3d_t operator /(dvec3d_t src,double s) => src * (1/s);
	/// <summary>
	/// Only the point takes the full matrix product; the normal goes through GetMulWithoutTrans.
	/// </summary>
	public static dvec3d_t operator *(dvec3d_t a, mat4d_t b) => new(a.Point*b, a.Normal.GetMulWithoutTrans(b));

	public static bool operator ==(dvec3d_t left, dvec3d_t right) => left.Point == right.Point && left.Normal == right.Normal;
	public static bool operator !=(dvec3d_t left, dvec3d_t right) => !(left == right);

	/// <summary>
	/// Each part is interpolated on its own with the same ratio.
	/// </summary>
	public static dvec3d_t Interpolate(dvec3d_t a, dvec3d_t b, double ratio) => new(vec3d_t.Interpolate(a.Point, b.Point, ratio), vec3d_t.Interpolate(a.Normal, b.Normal, ratio));

	public readonly bool IsFinite => Point.IsAllFinite && Normal.IsAllFinite;
	public readonly bool IsAllNaN => Point.IsAllNaN && Normal.IsAllNaN;

	[SuppressMessage("Critical Code Smell", "S2743:静的フィールドを使用して汎用型を実装しないでください", Justification = "<保留中>")]
	public static int ElementNum => 6;
	[SuppressMessage("Critical Code Smell", "S2743:静的フィールドを使用して汎用型を実装しないでください", Justification = "<保留中>")]
	public unsafe static int NativeByteSize => sizeof(dvec3d_t);

	/// <summary>
	/// A NaN part is the same value the binary reader assigns to a part whose flag is absent.
	/// </summary>
	public static dvec3d_t NaN => new(vec3d_t.NaN, vec3d_t.NaN);
	public static dvec3d_t GenNaN() => new(vec3d_t.NaN, vec3d_t.NaN);
	public static dvec3d_t Zero => new(vec3d_t.Zero, vec3d_t.Zero);
	public static dvec3d_t GenZero() => new(vec3d_t.Zero, vec3d_t.Zero);

	/// <summary>
	/// Bit flags in the first byte of the binary form; a value with both parts present writes 3.
	/// </summary>
	private enum PartFlags : byte
	{
		Point = 1,
		Normal = 2,
	}
}
