/*
 * Stores a triangle as three corners plus a normal and provides the operations other geometry code
 * needs: indexing, binary IO, transforms, box growth, equality, splitting by per-corner weights
 * and cutting by a plane. The normal is a stored field, so constructors and helpers either rebuild
 * it from the corners with BuildNormal or carry a given normal unchanged. Plane cutting reduces
 * the clip plane to its normal and GetDistanceToOrigin and evaluates n·p + d at each corner, so
 * the signs of those values decide which edges cross.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using MinoVel;

namespace SyraVo;

public struct tri3d_t : ITri3d, IFlat3d, IExpandToBox3d, IEquatable<tri3d_t>, IWriteBin {
	#region Data

	/// <summary>
	/// Corners p0, p1, p2 in winding order, plus the normal n. Nothing ties n to the corners once
	/// it is set: the four-vector constructor, GetTranslate and GetTransform keep or transform a
	/// given normal rather than rebuilding it.
	/// </summary>
	public vec3d_t p0, p1, p2, n;

	/// <summary>
	/// Index 0, 1 or 2 maps to p0, p1, p2; any other index throws ArgumentOutOfRangeException on
	/// both get and set, and GetApex, GetEdgeArrow and GetTriSplition all go through this.
	/// </summary>
	public vec3d_t
		this [ int i ] {
		readonly get 
			=> i switch {
				0
					=> p0,
				1
					=> p1,
				2
					=> p2,
				_
					=> throw new ArgumentOutOfRangeException( nameof( i ), i, $"{i}" ),
			};
		set {
			switch (i) {
				case 0:
					p0 = value;
					break;
				case 1:
					p1 = value;
					break;
				case 2:
					p2 = value;
					break;
				default:
					throw new ArgumentOutOfRangeException( nameof( i ), i, $"{i}" );
			}
		}
	}

	/// <summary>
	/// Yields the corners in index order p0, p1, p2.
	/// </summary>
	public readonly IEnumerable<vec3d_t>
		Apexes {
		get {
			yield return p0;
			yield return p1;
			yield return p2;
		}
	}

	/// <summary>
	/// Half the cross product length of two edges; e.g. corners (0,0,0), (1,0,0), (0,1,0) give 0.5.
	/// </summary>
	public readonly double Area {
		get {
			// Both edges meet at p1, so the length of their cross product is twice the area
			// whatever the winding; collinear corners give 0.
			var v01 = p1 - p0;
			var v12 = p2 - p1;
			var cross = v01.GetCross( v12 );
			double result = cross.Length / 2;
			return result;
		}
	}

	#endregion

	#region Initialize

	public tri3d_t( vec3d_t p0, vec3d_t p1, vec3d_t p2 ) {
		this.p0 = p0;
		this.p1 = p1;
		this.p2 = p2;
		// The normal is rebuilt from the corners, so it follows their winding: swapping p1 and p2
		// flips it.
		this.n = BuildNormal( p0, p1, p2 );
	}

	public tri3d_t( vec3d_t p0, vec3d_t p1, vec3d_t p2, vec3d_t n ) {
		this.p0 = p0;
		this.p1 = p1;
		this.p2 = p2;
		this.n = n;
	}

	public tri3d_t( tri3d_t t ) {
		this.p0 = t.p0;
		this.p1 = t.p1;
		this.p2 = t.p2;
		this.n = t.n;
	}

	public tri3d_t( ITri3d t ) {
		this.p0 = t.GetApex( 0 );
		this.p1 = t.GetApex( 1 );
		this.p2 = t.GetApex( 2 );
		this.n = t.GetNormal();
	}

	/// <summary>
	/// Each corner is moved by mat and the normal is rebuilt from the moved corners; GetTransform
	/// instead transforms the stored normal.
	/// </summary>
	public tri3d_t( ITri3d t, mat4d_t mat ) {
		this.p0 = t.GetApex( 0 ) * mat;
		this.p1 = t.GetApex( 1 ) * mat;
		this.p2 = t.GetApex( 2 ) * mat;
		this.n = BuildNormal( p0, p1, p2 );
	}

	#endregion

	#region IO

	/// <summary>
	/// Reads four vectors in the order p0, p1, p2, n, the same order WriteBin writes them, so the
	/// two must change together.
	/// </summary>
	public tri3d_t( BinaryReader reader ) {
		this.p0 = new vec3d_t( reader );
		this.p1 = new vec3d_t( reader );
		this.p2 = new vec3d_t( reader );
		this.n = new vec3d_t( reader );
	}

	public static tri3d_t ReadBin( BinaryReader reader ) {
		return new tri3d_t( reader );
	}

	public readonly void WriteBin( BinaryWriter writer ) {
		p0.WriteBin( writer );
		p1.WriteBin( writer );
		p2.WriteBin( writer );
		n.WriteBin( writer );
	}

	/// <summary>
	/// In-memory size of the whole struct including the normal, taken with sizeof in an unsafe
	/// context.
	/// </summary>
	public static unsafe int NativeByteSize => sizeof( tri3d_t );

	#endregion

	/// <summary>
	/// Cross product of the two edges leaving p0; e.g. corners (0,0,0), (1,0,0), (0,1,0) give
	/// (1,0,0)×(0,1,0) = (0,0,1). Collinear corners give a zero cross product before normalizing.
	/// </summary>
	public static vec3d_t BuildNormal( vec3d_t p0, vec3d_t p1, vec3d_t p2 ) {
		return vec3d_t.Cross( p1 - p0, p2 - p0 ).GetNormalized();
	}

	/// <summary>
	/// Swapping p1 and p2 reverses the winding, so the stored normal is negated to match.
	/// </summary>
	public readonly tri3d_t GetRewind() =>
		new( p0, p2, p1, -n );

	public readonly vec3d_t GetBuiltNormal() =>
		BuildNormal( p0, p1, p2 );

	public readonly tri3d_t GetNormalRebuilt() =>
		new( p0, p1, p2, BuildNormal( p0, p1, p2 ) );

	/// <summary>
	/// A translation does not change direction, so n is kept as it is.
	/// </summary>
	public readonly tri3d_t GetTranslate( vec3d_t v ) =>
		new( p0 + v, p1 + v, p2 + v, n );

	/// <summary>
	/// Corners are multiplied by the full matrix, but the normal goes through GetMulWithoutTrans so
	/// the matrix's translation part does not move it.
	/// </summary>
	public readonly tri3d_t GetTransform( mat4d_t mat ) =>
		new( p0 * mat, p1 * mat, p2 * mat, n.GetMulWithoutTrans( mat ) );


	/// <summary>
	/// pointWeights needs at least three entries, one per corner. Positive corners go to
	/// positiveTris, negative ones to negativeTris, and zero-weight corners to both. E.g. weights
	/// (1,1,-1) give positive points a1, J12, J20, a0, a quad that is fanned into triangles, and
	/// negative points J12, a2, J20, where J12 and J20 are the crossings on edges 1–2 and 2–0.
	/// </summary>
	public readonly void
		GetTriSplition( double[] pointWeights, out tri3d_t[]? positiveTris, out tri3d_t[]? negativeTris ) {
		var positivePoints = new List<vec3d_t>( 4 );
		var negativePoints = new List<vec3d_t>( 4 );

		// Walks each edge start to end; every step adds the zero crossing when the sign flips,
		// then the edge's end corner to its side, or to both when its weight is zero since it lies
		// on the cut, so each polygon stays in the triangle's winding order.
		for (int startApexIndex = 0; startApexIndex < 3; startApexIndex++) {
			var weight0 = pointWeights[ startApexIndex ];
			var weight1 = pointWeights[ ( startApexIndex + 1 ) % 3 ];

			var p0 = this[ startApexIndex ];
			var p1 = this[ ( startApexIndex + 1 ) % 3 ];
			if (( weight0 > 0 && weight1 < 0 ) || ( weight0 < 0 && weight1 > 0 )) {
				// Crossing point on the edge where the weight interpolates to zero; e.g.
				// weights 2 and -1 put it two thirds of the way from p0 to p1. It goes into
				// both polygons so they share the cut.
				var junction = vec3d_t.Interpolate( p0, p1, MathUtil.GetInterpolationRatio( weight0, weight1, 0d ) );
				positivePoints.Add( junction );
				negativePoints.Add( junction );
			}
			if (weight1 >= 0) {
				positivePoints.Add( p1 );
			}
			if (weight1 <= 0) {
				negativePoints.Add( p1 );
			}
		}

		// All-zero weights put every corner in both lists, so this returns null for both sides
		// instead of two copies of the triangle.
		if (pointWeights[ 0 ] == 0 && pointWeights[ 1 ] == 0 && pointWeights[ 2 ] == 0) {
			positiveTris = null;
			negativeTris = null;
			return;
		}

		// A side with fewer than three points has no area part.
		var n = this.GetNormal();
		// Both fans are given the stored normal n, not a normal rebuilt from the collected points.
		positiveTris = positivePoints.Count >= 3 ? Tri3dUtil.GenTrisByFan( positivePoints, n ).ToArray() : null;
		negativeTris = negativePoints.Count >= 3 ? Tri3dUtil.GenTrisByFan( negativePoints, n ).ToArray() : null;
	}



	/// <summary>
	/// Normal first, then the corners, separated by tabs.
	/// </summary>
	public override readonly string ToString() => $"{n}\t{p0}\t{p1}\t{p2}";

	public readonly vec3d_t GetLocate() => p0;

	public readonly vec3d_t GetNormal() => n;

	/// <summary>
	/// Only the corners grow the box; the normal is a direction and is left out.
	/// </summary>
	public readonly void ExpandToBox3d( ref box3d_t dst ) {
		dst = dst.Expanded( p0 );
		dst = dst.Expanded( p1 );
		dst = dst.Expanded( p2 );
	}

	public readonly vec3d_t GetApex( int i ) => this[ i ];

	/// <summary>
	/// Vector from apex i to the next apex in winding order; i = 2 wraps around to p0 - p2. Any i
	/// outside 0..2 throws through the indexer.
	/// </summary>
	public readonly vec3d_t GetEdgeArrow( int i )
		=> this[ (i + 1) % 3 ] - this[ i ];


	public override readonly bool Equals( [NotNullWhen( true )] object? obj ) {
		var result
			= obj is tri3d_t t
				? Equals( t )
				: false;
		return result;
	}

	/// <summary>
	/// Exact comparison that includes n, so triangles with the same corners but opposite or
	/// differently rounded normals are unequal; GetHashCode combines the same four fields to stay
	/// consistent.
	/// </summary>
	public readonly bool Equals( tri3d_t other ) {
		var result
			= this.p0.Equals( other.p0 )
			&& this.p1.Equals( other.p1 )
			&& this.p2.Equals( other.p2 )
			&& this.n.Equals( other.n );
		return result;
	}

	public override readonly int GetHashCode() => HashCode.Combine( p0, p1, p2, n );

	public static bool operator ==( tri3d_t left, tri3d_t right ) => left.Equals( right );

	public static bool operator !=( tri3d_t left, tri3d_t right ) => !left.Equals( right );

	/// <summary>
	/// Offset d of the plane n·x + d = 0 through p0; e.g. n (0,0,1) and p0 (0,0,5) give -5, so with
	/// this triangle as the clip plane a point at z 7 evaluates to 2.
	/// </summary>
	public readonly double GetDistanceToOrigin() => -GetNormal().Dot( GetLocate() );


	#region PlaneClipping
	#region SelfInteruction

	// 平面とカットしてできる線分を列挙する
	public readonly IEnumerable<Segment3d> GetSegmentsFromPlaneClip( IFlat3d? clipPlane ) {
		// A null plane returns an empty sequence at once. The work is done in a static local
		// iterator that receives the triangle by value, so the null check runs when the method is
		// called, not on first enumeration.
		if (clipPlane == null) {
			return [];
		}
		return Internal( this, clipPlane );

		// 内部実装
		static IEnumerable<Segment3d> Internal(
			tri3d_t tri,
			IFlat3d plane
		) {
			var normalVec = plane.GetNormal();
			var distance = plane.GetDistanceToOrigin();

			var distanceToPoints = new double[ 3 ];
			for (int i = 0; i < 3; i++) {
				var point = tri.GetApex( i );
				// Signed distance of each corner, positive on the side the plane normal points to.
				distanceToPoints[ i ] = normalVec.Dot( point ) + distance;
			}

			// Values within ±1e-10 count as on the plane, so a triangle that only touches the
			// plane or lies in it yields no segment.
			bool hasAbove = false;
			bool hasBelow = false;
			for (int i = 0; i < 3; i++) {
				if (distanceToPoints[ i ] > +1e-10) {
					hasAbove = true;
				}

				if (distanceToPoints[ i ] < -1e-10) {
					hasBelow = true;
				}
			}

			if (!hasAbove || !hasBelow) {
				yield break;
			}

			// 交点の算出
			var intersectionPoints = new List<vec3d_t>();
			for (int i = 0; i < 3; i++) {
				int j = ( i + 1 ) % 3;

				// Edge crossings use exact signs while the on-plane test uses the tolerance. alpha
				// is the fraction of the way from pi to pj; e.g. distances -1 and 3 give 0.25.
				if ((distanceToPoints[ i ] < 0 && distanceToPoints[ j ] > 0)
					|| (distanceToPoints[ i ] > 0 && distanceToPoints[ j ] < 0)) {
					// 辺が平面と交差
					double alpha
						= Math.Abs( distanceToPoints[ i ] )
						/ (Math.Abs( distanceToPoints[ i ] ) + Math.Abs( distanceToPoints[ j ] ));

					var pi = tri.GetApex( i );
					var pj = tri.GetApex( j );

					var intersection = vec3d_t.Interpolate( pi, pj, alpha );
					intersectionPoints.Add( intersection );
				} else if (Math.Abs( distanceToPoints[ i ] ) < 1e-10) {
					// 点が平面上にある
					intersectionPoints.Add( tri.GetApex( i ) );
				}
			}

			// Duplicates are removed only when more than two points were found, treating points
			// under 1e-10 squared distance apart as one; exactly two points go straight to a
			// single segment.
			if (intersectionPoints.Count > 2) {
				var uniquePoints = new List<vec3d_t>();
				foreach (var point in intersectionPoints) {
					var isDuplicate = false;
					foreach (var existing in uniquePoints) {
						var diff = point - existing;
						if (diff.LengthSquare < 1e-10) {
							isDuplicate = true;
							break;
						}
					}
					if (!isDuplicate) {
						uniquePoints.Add( point );
					}
				}
				intersectionPoints = uniquePoints;
			}

			// 交点が2つある場合は線分を生成
			if (intersectionPoints.Count == 2) {
				yield return new Segment3d( intersectionPoints[ 0 ], intersectionPoints[ 1 ] );
			} else if (intersectionPoints.Count > 2) {
				// 交点が3つ以上ある場合は凸包を計算して線分を生成

				// 平面上の座標系を構築
				var planeCenter = default( vec3d_t );
				foreach (var point in intersectionPoints) {
					planeCenter += point;
				}
				planeCenter /= intersectionPoints.Count;

				// Switches to the Y axis when the normal is within about 25 degrees of X (|cos| >
				// 0.9), which keeps the cross product that gives uAxis well away from zero.
				var referenceAxis = new vec3d_t( 1, 0, 0 );
				if (Math.Abs( normalVec.Dot( referenceAxis ) ) > 0.9) {
					referenceAxis = new vec3d_t( 0, 1, 0 );
				}

				var uAxis = normalVec.GetCross( referenceAxis );
				uAxis = uAxis.GetNormalized();
				var vAxis = uAxis.GetCross( normalVec );
				vAxis = vAxis.GetNormalized();
				
				// 角度でソートして凸包を構築
				intersectionPoints.Sort(
					( a, b ) => {
						var da = a - planeCenter;
						var db = b - planeCenter;
						// Atan2 takes the u coordinate first, so angles are measured from vAxis;
						// any consistent starting direction gives the same cyclic order around
						// planeCenter.
						var angleA = Math.Atan2( da.Dot( uAxis ), da.Dot( vAxis ) );
						var angleB = Math.Atan2( db.Dot( uAxis ), db.Dot( vAxis ) );
						return angleA.CompareTo( angleB );
					}
				);

				// 隣接する点を線分で結ぶ
				for (int i = 0; i < intersectionPoints.Count; i++) {
					// The last point links back to the first to close the loop, so n sorted points
					// yield n segments.
					var p0 = intersectionPoints[ i ];
					var p1 = intersectionPoints[ (i + 1) % intersectionPoints.Count ];
					yield return new Segment3d( p0, p1 );
				}
			}
		}
	}

	#endregion
	#endregion
}
