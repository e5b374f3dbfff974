/*
 * Two-component double vector for 2D geometry: construction from integers, axis-ordered pairs,
 * delegates and text, binary and CSV IO, exact and tolerant equality, arithmetic operators and
 * common measurements. All text forms follow one rule: finite values may use a format string, but
 * non-finite ones always go through XmlConvert, so NaN and infinities come out as XmlConvert
 * tokens. The struct is split across partial declarations, one of which adds IFormattable. x and y
 * are its only state, laid out sequentially, so NativeByteSize is the size of two doubles.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using System.Numerics;
using System.Xml;

using MinoVel;
using MinoVel.CsvUtils;
using Hi.Physics;

namespace SyraVo;

[StructLayout( LayoutKind.Sequential )]
public partial struct vec2d_t :
	IExpandToBox2d,
	IEquatable<vec2d_t>,
	ICsvRowIo,
	IEqualityOperators<vec2d_t, vec2d_t, bool>,
	IAdditionOperators<vec2d_t, vec2d_t, vec2d_t>,
	ISubtractionOperators<vec2d_t, vec2d_t, vec2d_t>,
	IMultiplyOperators<vec2d_t, double, vec2d_t>,
	IDivisionOperators<vec2d_t, double, vec2d_t>,
	IVec<double> {
	#region Data items

	/// <summary>
	/// The only state; the X and Y properties and the indexer all read and write these two fields.
	/// </summary>
	public double
		x,
		y;

	#endregion

	public double X {
		readonly get => this.x;
		set => this.x = value;
	}

	public double Y {
		readonly get => this.y;
		set => this.y = value;
	}

	#region Construct

	public vec2d_t(
		Vec2i src
	) {
		this.x = src.x;
		this.y = src.y;
	}

	public vec2d_t( double x, double y ) {
		this.x = x;
		this.y = y;
	}

	public vec2d_t( vec2d_t src )
		: this( src.x, src.y ) { }

	/// <summary>
	/// dir modulo 2 picks the axis order: even puts a in x, odd puts a in y, so dir 3 gives x = b,
	/// y = a. A negative odd dir leaves a remainder of -1 in C# and throws.
	/// </summary>
	public vec2d_t( int dir, double a, double b ) {
		switch (dir % 2) {
			case 0:
				this.x = a;
				this.y = b;
				break;
			case 1:
				this.y = a;
				this.x = b;
				break;
			default:
				throw new Exception($"order out of range. [0, 1, 2]");
		}
	}

	/// <summary>
	/// Calls the delegate with 0 for x, then with 1 for y, in that order.
	/// </summary>
	public vec2d_t( Func<int, double> dirToValueFunc ) {
		this.x = dirToValueFunc( 0 );
		this.y = dirToValueFunc( 1 );
	}

	/// <summary>
	/// <paramref name="src"/> must be this format:
	/// <code>
	/// (1.0e-3, 1.0e-3)
	/// </code>
	/// </summary>
	public vec2d_t( string src ) {
		// The text between '(' and the first ',' after it becomes x, and the text from there up to
		// the next ')' becomes y; both are parsed with XmlConvert in invariant format, so this
		// reads back the output of ToString().
		var start = src.IndexOf( '(' );
		var end = src.IndexOf( ',', start + 1 );
		this.x = XmlConvert.ToDouble( src.Substring( start + 1, end - start - 1 ) );

		start = end;
		end = src.IndexOf( ')', start + 1 );
		this.y = XmlConvert.ToDouble( src.Substring( start + 1, end - start - 1 ) );
	}

	#endregion

	#region IO

	/// <summary>
	/// Reads x then y, the order WriteBin writes them.
	/// </summary>
	public vec2d_t( BinaryReader reader ) {
		this.x = reader.ReadDouble();
		this.y = reader.ReadDouble();
	}

	public static vec2d_t ReadBin( BinaryReader reader ) {
		return new vec2d_t( reader );
	}

	public readonly void WriteBin( BinaryWriter writer ) {
		writer.Write( this.x );
		writer.Write( this.y );
	}

	public static unsafe int NativeByteSize => sizeof( vec2d_t );

	#endregion

	#region Convert

	public readonly string CsvTitleText => $"x,y";

	/// <summary>
	/// Both values go through XmlConvert so ParseByCsv can read them back; it splits on commas and
	/// parses the first two fields.
	/// </summary>
	public readonly string CsvText
		=> XmlConvert.ToString( x ) + "," + XmlConvert.ToString( y );

	public static vec2d_t ParseByCsv( string csvText ) {
		var fields = csvText.Split( "," );
		return new vec2d_t( XmlConvert.ToDouble( fields[ 0 ] ), XmlConvert.ToDouble( fields[ 1 ] ) );
	}

	/// <summary>
	/// Finite values use the given format with invariant culture; non-finite values go through
	/// XmlConvert and so come out in the same tokens as CsvText.
	/// </summary>
	public readonly string GetCsvText( string format ) {
		var text = "";

		if (double.IsFinite( x )) {
			text += x.ToString( format, CultureInfo.InvariantCulture );
		} else {
			text += XmlConvert.ToString( x );
		}

		text += ",";

		if (double.IsFinite( y )) {
			text += y.ToString( format, CultureInfo.InvariantCulture );
		} else {
			text += XmlConvert.ToString( y );
		}

		return text;
	}


	public override readonly string ToString() => $"({XmlConvert.ToString( x )},{XmlConvert.ToString( y )})";

	/// <summary>
	/// Finite values are formatted with the current culture here, unlike GetCsvText, so the decimal
	/// separator can differ; the IFormattable overload lets the caller choose the provider.
	/// </summary>
	public readonly string ToString( string format ) {
		return $"({(double.IsFinite( x ) ? x.ToString( format ) : XmlConvert.ToString( x ))},{(double.IsFinite( y ) ? y.ToString( format ) : XmlConvert.ToString( y ))})";
	}

	#endregion

	#region Equality

	public override readonly bool Equals( object? obj ) {
		var result
			= obj is vec2d_t src
				? Equals( src )
				: false;
		return result;
	}


	/// <summary>
	/// Exact comparison: a NaN component never compares equal, so a NaN vector is unequal even to
	/// itself, both here and through ==.
	/// </summary>
	public readonly bool Equals( vec2d_t other ) {
		var result
			= this.x == other.x
			&& this.y == other.y;
		return result;
	}

	/// <summary>
	/// Each component must differ by strictly less than the tolerance, so a tolerance of 0 never
	/// matches.
	/// </summary>
	public readonly bool Equals( vec2d_t other, double toleranceForEachComponent ) {
		var result
			= Math.Abs( this.x - other.x ) < toleranceForEachComponent
			&& Math.Abs( this.y - other.y ) < toleranceForEachComponent;
		return result;
	}

	/// <summary>
	/// Multiply-add hash over both components; the unchecked block lets overflow wrap instead of
	/// throwing.
	/// </summary>
	public override readonly int GetHashCode() {
		unchecked {
			int hashCode = 373119288;
			hashCode = hashCode * -1521134295 + this.x.GetHashCode();
			hashCode = hashCode * -1521134295 + this.y.GetHashCode();
			return hashCode;
		}
	}

	public static vec2d_t operator -( vec2d_t src ) {
		var result = new vec2d_t( -src.x, -src.y );
		return result;
	}

	public static vec2d_t operator +( vec2d_t left, vec2d_t right ) {
		var result = new vec2d_t( left.x + right.x, left.y + right.y );
		return result;
	}

	public static vec2d_t operator -( vec2d_t a, vec2d_t b ) {
		var result = new vec2d_t( a.x - b.x, a.y - b.y );
		return result;
	}

	public static vec2d_t operator *( vec2d_t a, double b ) {
		var result = new vec2d_t( a.x * b, a.y * b );
		return result;
	}

	/// <summary>
	/// Multiplies by the reciprocal. Dividing by 0 follows IEEE rules instead of throwing, e.g.
	/// (1,0)/0 gives (+∞, NaN) because 0 times infinity is NaN.
	/// </summary>
	public static vec2d_t operator /( vec2d_t a, double b ) {
		var rcp = 1 / b;
		var result = new vec2d_t( a.x * rcp, a.y * rcp );
		return result;
	}

	public static bool operator ==( vec2d_t left, vec2d_t right ) => left.x == right.x && left.y == right.y;
	public static bool operator !=( vec2d_t left, vec2d_t right ) => !( left == right );


	/// <summary>
	/// Any dir other than 0 selects y, so out-of-range values do not throw; WithAt and the indexer
	/// setter follow the same rule.
	/// </summary>
	public readonly double At( int dir ) {
		if (dir == 0) {
			return x;
		} else {
			return y;
		}
	}

	public readonly vec2d_t WithAt( int dir, double value ) {
		if (dir == 0) {
			return new vec2d_t( value, y );
		} else {
			return new vec2d_t( x, value );
		}
	}

	#endregion

	#region Calculation

	// 内積
	public readonly double Dot( vec2d_t src ) {
		return this.x * src.x + this.y * src.y;  //x1x2+y1y2
	}

	//外積
	public readonly double Cross( vec2d_t src ) {
		return this.x * src.y - this.y * src.x; //x1y2-x2y1
	}

	public readonly double Length => Math.Sqrt( LengthSquare );

	public readonly double LengthSquare => x * x + y * y;

	public readonly bool IsZero => x == 0 && y == 0;

	// すべての要素が有限値ならtrue。
	public readonly bool IsAllFinite => double.IsFinite( x ) && double.IsFinite( y );

	//任意の要素が有限値ならtrue。
	public readonly bool IsAnyFinite => double.IsFinite( x ) || double.IsFinite( y );

	public readonly bool IsAllPositiveInfinity => double.IsPositiveInfinity( x ) && double.IsPositiveInfinity( y );

	public readonly bool IsAllNegativeInfinity => double.IsNegativeInfinity( x ) && double.IsNegativeInfinity( y );

	public readonly bool IsAllNaN => double.IsNaN( x ) && double.IsNaN( y );

	/// <summary>
	/// コサインを取る
	/// </summary>
	/// <param name="v">相手</param>
	/// <returns>-1～＋1の値だが、極端に大きな値、小さな値になることが希にある</returns>
	public readonly double GetCosWith( vec2d_t v ) {
		// A zero-length vector on either side makes this 0/0, which is NaN.
		return Dot( v ) / Math.Sqrt( LengthSquare * v.LengthSquare );
	}

	/// <summary>
	/// Angle from the +x axis in radians; e.g. (0,1) gives π/2 and (-1,0) gives π.
	/// </summary>
	public readonly double Angle_rad => Math.Atan2( y, x );

	public readonly double Angle_deg => MathUtil.ToDeg( Angle_rad );


	public readonly AmpPhase AmpPhase => new AmpPhase( Length, Angle_rad );

	public readonly double MinValue => Math.Min( x, y );

	public readonly double MaxValue => Math.Max( x, y );

	/// <summary>
	/// Ties go to x, so (2,2) gives 0; MinDir breaks ties the same way.
	/// </summary>
	public readonly int MaxDir => x >= y ? 0 : 1;

	public readonly int MaxAbsDir => (Math.Abs( x ) >= Math.Abs( y ) ? 0 : 1);

	/// <summary>
	/// それぞれの要素の絶対値を、すべて合算して返す。
	/// </summary>
	public readonly double AbsSum => Math.Abs( x ) + Math.Abs( y );

	public readonly bool IsAnyNaN => double.IsNaN( x ) || double.IsNaN( y );

	#endregion

	public readonly void ExpandToBox2d( ref box2d_t dst ) {
		dst = dst.Expanded( this );
	}

	public readonly int Rank => 2;
	public double this[ int dir ] {
		readonly get => this.At( dir );
		set {
			if (dir == 0) {
				x = value;
			} else {
				y = value;
			}
		}
	}
}

public partial struct vec2d_t {
	#region Constants

	public static vec2d_t Zero => new( 0, 0 );
	public static vec2d_t AllOne => new( 1, 1 );
	public static vec2d_t UnitX => new( 1, 0 );
	public static vec2d_t UnitY => new( 0, 1 );
	public static vec2d_t NaN => new( double.NaN, double.NaN );
	public static vec2d_t PositiveInfinity => new( double.PositiveInfinity, double.PositiveInfinity );
	public static vec2d_t NegativeInfinity => new( double.NegativeInfinity, double.NegativeInfinity );

	public static vec2d_t GenZero() => new( 0, 0 );
	public static vec2d_t GenOne() => new( 1, 1 );
	public static vec2d_t GenUnitX() => new( 1, 0 );
	public static vec2d_t GenUnitY() => new( 0, 1 );
	public static vec2d_t GenNaN() => new( double.NaN, double.NaN );
	public static vec2d_t GenPositiveInfinity() => new( double.PositiveInfinity, double.PositiveInfinity );
	public static vec2d_t GenNegativeInfinity() => new( double.NegativeInfinity, double.NegativeInfinity );
	/// <summary>
	/// alpha 0 gives a and 1 gives b, while other values extrapolate linearly; e.g. a (0,0), b
	/// (2,4), alpha 0.25 give (0.5,1).
	/// </summary>
	public static vec2d_t Interpolate( vec2d_t a, vec2d_t b, double alpha ) => a * ( 1 - alpha ) + b * alpha;
	public static vec2d_t All( double v ) => new( v, v );

	#endregion

	public readonly vec2d_t GetMulEach( vec2d_t vec ) {
		var result = new vec2d_t( x * vec.x, y * vec.y );
		return result;
	}

	// 内積コサイン**2 余弦
	public readonly double GetCosSquareWith( vec2d_t src ) {
		// Squaring the dot product avoids the square root but drops the sign, so opposite and
		// equal directions both give 1.
		var dot = Dot( src );
		var cosSquare = dot * dot / ( LengthSquare * src.LengthSquare );

		return cosSquare;
	}

	/// <summary>
	/// Cosines that rounding pushes past ±1 become angles 0 and π, because Acos would return NaN
	/// for them; a NaN cosine still gives NaN.
	/// </summary>
	public readonly double GetRadian( vec2d_t v ) {
		double cosine = this.GetCosWith( v );
		if (cosine > 1) return Math.Acos( +1.0d );
		if (cosine < -1) return Math.Acos( -1.0d );
		return Math.Acos( cosine );
	}

	#region String

	/// <summary>
	/// Each formatted component is padded on the left to leftPadding characters so that columns
	/// line up.
	/// </summary>
	public readonly string ToString( string format, int leftPadding ) {
		return $"({(double.IsFinite( x ) ? x.ToString( format ) : XmlConvert.ToString( x )).PadLeft( leftPadding )},{(double.IsFinite( y ) ? y.ToString( format ) : XmlConvert.ToString( y )).PadLeft( leftPadding )})";
	}
	#endregion

	/// <summary>
	/// Only NaN components become 0; infinities are kept.
	/// </summary>
	public readonly vec2d_t GetEachNanToZero()
		=> new vec2d_t( double.IsNaN( x ) ? 0 : x,
						double.IsNaN( y ) ? 0 : y );

	public readonly vec2d_t GetEachValueAbs() {
		return new vec2d_t( Math.Abs( x ), Math.Abs( y ) );
	}

	/// <summary>
	/// For a zero vector the reciprocal is infinite, and 0 times infinity makes both components
	/// NaN.
	/// </summary>
	public readonly vec2d_t GetNormalized() {
		var normRcp = 1 / Math.Sqrt( x * x + y * y );
		return new vec2d_t( x * normRcp, y * normRcp );
	}

	/// <summary>
	/// Compares the squared length with 1 to skip the square root; the default band of 1e-7 on the
	/// square is about 5e-8 on the length.
	/// </summary>
	public readonly bool
		IsNormalized(
			double toleranceSquare = 1e-7 ) {
		return Math.Abs( 1 - LengthSquare ) <= toleranceSquare;
	}

	public readonly int MinDir => x <= y ? 0 : 1;

	/// <summary>
	/// Applies the same function to x, then to y.
	/// </summary>
	public readonly vec2d_t GetTransform( Func<double, double> transformingFunc )
		=> new vec2d_t( transformingFunc( this.X ), transformingFunc( this.Y ) );
}



#region STRING_FORMATING

public partial struct vec2d_t : IFormattable {
	/// <summary>
	/// Finite values use the caller's format and provider; non-finite ones still use XmlConvert
	/// tokens.
	/// </summary>
	public readonly string ToString( string? format, IFormatProvider? formatProvider )
		=> $"({(double.IsFinite( x ) ? x.ToString( format, formatProvider ) : XmlConvert.ToString( x ))},{(double.IsFinite( y ) ? y.ToString( format, formatProvider ) : XmlConvert.ToString( y ))})";
}
#endregion
