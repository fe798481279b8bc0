/*
 * Geometry helpers: 3D, 2D and integer vector arithmetic, integer rectangles (x, y, w, h), 2D
 * lines and 3D planes, 3×3 matrix rotation, and offsets given as angle, distance and height. Lines
 * and planes store a normal in x, y (and z) plus dist, satisfying normal·p + dist = 0. The line
 * and plane Set routines compute the normal from points, then call CalcLineDist or CalcPlaneDist
 * with the first point. RectContains and Intersect treat rectangles as spanning [x, x+w) and [y,
 * y+h).
 */
using System.Runtime.CompilerServices;
using Unity.Mathematics;

public static partial class GlobalMembers
{
	[MethodImpl(MethodImplOptions.AggressiveInlining)] public static void SetVector(ref TVector3 Vec3D, float x, float y, float z)
	{
		Vec3D.x = x;
		Vec3D.y = y;
		Vec3D.z = z;
	}

	/// <summary>
	/// Squared length, no square root; enough for comparing lengths.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static float Mod2Vector(TVector3 Vec3)
	{
		return (Vec3.x * Vec3.x + Vec3.y * Vec3.y + Vec3.z * Vec3.z);
	}

	/// <summary>
	/// Ignores z, e.g. (3, 4, 12) gives 25 here against 169 from Mod2Vector.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static float Mod2VectorXY(TVector3 Vec3)
	{
		return (Vec3.x * Vec3.x + Vec3.y * Vec3.y);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static float ModVector(TVector3 Vec3)
	{
		return math.sqrt(Vec3.x * Vec3.x + Vec3.y * Vec3.y + Vec3.z * Vec3.z);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static float ModVectorXY(TVector3 Vec3)
	{
		return math.sqrt(Vec3.x * Vec3.x + Vec3.y * Vec3.y);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static float DistVector(TVector3 Vec3A, TVector3 Vec3B)
	{
		float x, y, z;
		x = Vec3A.x - Vec3B.x;
		y = Vec3A.y - Vec3B.y;
		z = Vec3A.z - Vec3B.z;
		return math.sqrt(x * x + y * y + z * z);
	}

	/// <summary>
	/// Squared distance, cheaper than DistVector for comparisons against a squared radius.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static float Dist2Vector(TVector3 Vec3A, TVector3 Vec3B)
	{
		float x, y, z;
		x = Vec3A.x - Vec3B.x;
		y = Vec3A.y - Vec3B.y;
		z = Vec3A.z - Vec3B.z;
		return (x * x + y * y + z * z);
	}

	/// <summary>
	/// Distance in the XY plane only; z differences are dropped.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static float DistVectorXY(TVector3 Vec3A, TVector3 Vec3B)
	{
		float x, y;
		x = Vec3A.x - Vec3B.x;
		y = Vec3A.y - Vec3B.y;
		return math.sqrt(x * x + y * y);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static float Dist2VectorXY(TVector3 Vec3A, TVector3 Vec3B)
	{
		float x, y;
		x = Vec3A.x - Vec3B.x;
		y = Vec3A.y - Vec3B.y;
		return (x * x + y * y);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void NormalizeVector(ref TVector3 Vec3)
	{
		float fMod2;

		// Multiplies by the reciprocal length; a zero vector yields non-finite components.
		fMod2 = 1f / math.sqrt(Vec3.x * Vec3.x + Vec3.y * Vec3.y + Vec3.z * Vec3.z);

		Vec3.x *= fMod2;
		Vec3.y *= fMod2;
		Vec3.z *= fMod2;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static float DotProdVector(TVector3 Vec3A, TVector3 Vec3B)
	{
		return (Vec3A.x * Vec3B.x + Vec3A.y * Vec3B.y + Vec3A.z * Vec3B.z);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void CrossProdVector(ref TVector3 Vec3D, TVector3 Vec3A, TVector3 Vec3B)
	{
		// Right-handed cross product: (1,0,0)×(0,1,0) gives (0,0,1).
		Vec3D.x = Vec3A.y * Vec3B.z - Vec3A.z * Vec3B.y;
		Vec3D.y = Vec3A.z * Vec3B.x - Vec3A.x * Vec3B.z;
		Vec3D.z = Vec3A.x * Vec3B.y - Vec3A.y * Vec3B.x;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void AddScaledVector(ref TVector3 Vec3D, TVector3 Vec3A, TVector3 Vec3B, float k)
	{
		// Result is A + k·B; k = 0 returns A unchanged.
		Vec3D.x = Vec3A.x + k * Vec3B.x;
		Vec3D.y = Vec3A.y + k * Vec3B.y;
		Vec3D.z = Vec3A.z + k * Vec3B.z;
	}

	/// <summary>
	/// Rotates about z by the angle whose cosine and sine the caller passes, and copies z. With cos
	/// 0 and sin 1, (1, 0, z) becomes (0, 1, z).
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void RotateVectorZ(ref TVector3 Vec3D, TVector3 vPos, float cosAngle, float sinAngle)
	{
		//     [ cos(a)  -sin(a)  0 ] [ x ]
		// R = [ sin(a)   cos(a)  0 ] [ y ]
		//     [ 0        0       1 ] [ z ]
		Vec3D.x = vPos.x * cosAngle - vPos.y * sinAngle;
		Vec3D.y = vPos.x * sinAngle + vPos.y * cosAngle;
		Vec3D.z = vPos.z;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void AddRotatedVectorZ(ref TVector3 Vec3D, TVector3 vOffset, TVector3 vPos, float cosAngle, float sinAngle)
	{
		// Rotates vPos in XY, then adds vOffset to all three components, z included.
		Vec3D.x = vOffset.x + vPos.x * cosAngle - vPos.y * sinAngle;
		Vec3D.y = vOffset.y + vPos.x * sinAngle + vPos.y * cosAngle;
		Vec3D.z = vOffset.z + vPos.z;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void LerpVector(ref TVector3 Vec3D, TVector3 Vec3A, TVector3 Vec3B, float k)
	{
		// k is not clamped: k = 0 gives A, k = 1 gives B, and values outside extrapolate.
		float k1 = 1f - k;
		Vec3D.x = Vec3A.x * k1 + Vec3B.x * k;
		Vec3D.y = Vec3A.y * k1 + Vec3B.y * k;
		Vec3D.z = Vec3A.z * k1 + Vec3B.z * k;
	}

	//-----------------------------------------------
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void CopyVector(ref TVector2 Vec2D, TVector2 Vec2A)
	{
		Vec2D.x = Vec2A.x;
		Vec2D.y = Vec2A.y;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void AddVector(ref TVector2 Vec2D, TVector2 Vec2A, TVector2 Vec2B)
	{
		Vec2D.x = Vec2A.x + Vec2B.x;
		Vec2D.y = Vec2A.y + Vec2B.y;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void SubVector(ref TVector2 Vec2D, TVector2 Vec2A, TVector2 Vec2B)
	{
		Vec2D.x = Vec2A.x - Vec2B.x;
		Vec2D.y = Vec2A.y - Vec2B.y;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void ScaleVector(ref TVector2 Vec2D, TVector2 Vec2A, float k)
	{
		Vec2D.x = Vec2A.x * k;
		Vec2D.y = Vec2A.y * k;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void SetVector(ref TVector2 Vec2D, float x, float y)
	{
		Vec2D.x = x;
		Vec2D.y = y;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void SetVectorNormal(ref TVector2 Vec2D, float x, float y)
	{
		// Rotates (x, y) a quarter turn counterclockwise, as HallaNormal does: (1, 0) becomes (0,
		// 1).
		Vec2D.x = -y;
		Vec2D.y = x;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static float Mod2Vector(TVector2 Vec2)
	{
		return (Vec2.x * Vec2.x + Vec2.y * Vec2.y);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static float ModVector(TVector2 Vec2)
	{
		return math.sqrt(Vec2.x * Vec2.x + Vec2.y * Vec2.y);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static float DistVector(TVector2 Vec2A, TVector2 Vec2B)
	{
		float x, y;
		x = Vec2A.x - Vec2B.x;
		y = Vec2A.y - Vec2B.y;
		return math.sqrt(x * x + y * y);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static float Dist2Vector(TVector2 Vec2A, TVector2 Vec2B)
	{
		float x, y;
		x = Vec2A.x - Vec2B.x;
		y = Vec2A.y - Vec2B.y;
		return (x * x + y * y);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void NormalizeVector(ref TVector2 Vec2)
	{
		float fMod2;

		// A zero vector yields non-finite components.
		fMod2 = 1f / math.sqrt(Vec2.x * Vec2.x + Vec2.y * Vec2.y);

		Vec2.x *= fMod2;
		Vec2.y *= fMod2;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void HallaNormal(ref TVector2 pvDestino, TVector2 pvOrigen)
	{
		pvDestino.x = -pvOrigen.y;
		pvDestino.y = pvOrigen.x;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static float DotProdVector(TVector2 Vec2A, TVector2 Vec2B)
	{
		return (Vec2A.x * Vec2B.x + Vec2A.y * Vec2B.y);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void AddScaledVector(ref TVector2 Vec2D, TVector2 Vec2A, TVector2 Vec2B, float k)
	{
		Vec2D.x = Vec2A.x + k * Vec2B.x;
		Vec2D.y = Vec2A.y + k * Vec2B.y;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void RotateVector(ref TVector2 Vec2D, TVector2 vPos, float cosAngle, float sinAngle)
	{
		Vec2D.x = vPos.x * cosAngle - vPos.y * sinAngle;
		Vec2D.y = vPos.x * sinAngle + vPos.y * cosAngle;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void AddRotatedVector(ref TVector2 Vec2D, TVector2 vOffset, TVector2 vPos, float cosAngle, float sinAngle)
	{
		Vec2D.x = vOffset.x + vPos.x * cosAngle - vPos.y * sinAngle;
		Vec2D.y = vOffset.y + vPos.x * sinAngle + vPos.y * cosAngle;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void LerpVector(ref TVector2 Vec2D, TVector2 Vec2A, TVector2 Vec2B, float k)
	{
		float k1 = 1f - k;
		Vec2D.x = Vec2A.x * k1 + Vec2B.x * k;
		Vec2D.y = Vec2A.y * k1 + Vec2B.y * k;
	}

	//-----------------------------------------------
	public static void CopyVector(ref TVectorI2 VecI2D, TVectorI2 VecI2A)
	{
		VecI2D.x = VecI2A.x;
		VecI2D.y = VecI2A.y;
	}

	public static void AddVector(ref TVectorI2 VecI2D, TVectorI2 VecI2A, TVectorI2 VecI2B)
	{
		VecI2D.x = VecI2A.x + VecI2B.x;
		VecI2D.y = VecI2A.y + VecI2B.y;
	}

	public static void SubVector(ref TVectorI2 VecI2D, TVectorI2 VecI2A, TVectorI2 VecI2B)
	{
		VecI2D.x = VecI2A.x - VecI2B.x;
		VecI2D.y = VecI2A.y - VecI2B.y;
	}

	public static void SetVector(ref TVectorI2 VecI2D, int x, int y)
	{
		VecI2D.x = x;
		VecI2D.y = y;
	}

	public static int Mod2Vector(TVectorI2 VecI2)
	{
		// Integer squares wrap in the default unchecked context, e.g. x = y = 32768 sums to 2^31,
		// which wraps negative.
		return (VecI2.x * VecI2.x + VecI2.y * VecI2.y);
	}

	public static int Dist2Vector(TVectorI2 VecI2A, TVectorI2 VecI2B)
	{
		TVectorI2 VecTemp;
		VecTemp = default(TVectorI2);
		// The difference comes first, then the squared length, so the same wrap applies to
		// far-apart points.
		SubVector(ref VecTemp, VecI2A, VecI2B);
		return (Mod2Vector(VecTemp));
	}

	//-----------------------------------------------
	public static void SetRect(ref TRect RectD, int x, int y, int w, int h)
	{
		RectD.x = x;
		RectD.y = y;
		RectD.w = w;
		RectD.h = h;
	}

	public static void SetRect(ref TRect RectD, TVectorI2 Vec2A, TVectorI2 Vec2B)
	{
		RectD.x = Vec2A.x;
		RectD.y = Vec2A.y;
		// Width and height are corner differences and turn negative when Vec2B lies left of or
		// above Vec2A; NormalizeRect fixes that.
		RectD.w = Vec2B.x - Vec2A.x;
		RectD.h = Vec2B.y - Vec2A.y;
	}

	public static void SetNormalizedRect(ref TRect RectD, int x0, int y0, int x1, int y1)
	{
		// Orders each coordinate pair, e.g. (5, 2) and (1, 8) give x 1, w 4, y 2, h 6.
		if (x0 < x1)
		{
			RectD.x = x0;
			RectD.w = x1 - x0;
		}
		else
		{
			RectD.x = x1;
			RectD.w = x0 - x1;
		}

		if (y0 < y1)
		{
			RectD.y = y0;
			RectD.h = y1 - y0;
		}
		else
		{
			RectD.y = y1;
			RectD.h = y0 - y1;
		}
	}

	public static void NormalizeRect(ref TRect RectD, TRect RectA)
	{
		if (RectA.w < 0)
		{
			// A negative width moves the origin back: x 10, w -4 becomes x 6, w 4.
			RectD.x = RectA.x + RectA.w;
			RectD.w = -RectA.w;
		}
		else
		{
			RectD.x = RectA.x;
			RectD.w = RectA.w;
		}

		if (RectA.h < 0)
		{
			RectD.y = RectA.y + RectA.h;
			RectD.h = -RectA.h;
		}
		else
		{
			RectD.y = RectA.y;
			RectD.h = RectA.h;
		}
	}

	public static void IntersectRect(ref TRect RectD, TRect RectA, TRect RectB)
	{
		int iXB1; // x al final de Rect B (contando con el W).
		int iXD1;
		int iYB1; // x al final de Rect B (contando con el H).
		int iYD1;
		int iDelta;

		iXB1 = RectB.x + RectB.w;

		// Per axis: start at the later of the two starts, trim the end to RectB's end, and clamp
		// negatives to 0. Example: A (0,0,10,10), B (4,2,10,3) gives (4,2,6,3).
		iDelta = RectB.x - RectA.x;
		if (iDelta > 0)
		{
			RectD.x = RectB.x;
			RectD.w = RectA.w - iDelta;
		}
		else
		{
			RectD.x = RectA.x;
			RectD.w = RectA.w;
		}

		iXD1 = RectD.x + RectD.w;
		if (iXD1 > iXB1)
		{
			RectD.w -= iXD1 - iXB1;
		}

		// With no overlap the width is 0 but x still holds a start, so test emptiness with
		// IsEmptyRect.
		if (RectD.w < 0)
		{
			RectD.w = 0;
		}

		iYB1 = RectB.y + RectB.h;

		iDelta = RectB.y - RectA.y;
		if (iDelta > 0)
		{
			RectD.h = RectA.h - iDelta;
			RectD.y = RectB.y;
		}
		else
		{
			RectD.y = RectA.y;
			RectD.h = RectA.h;
		}

		iYD1 = RectD.y + RectD.h;
		if (iYD1 > iYB1)
		{
			RectD.h -= iYD1 - iYB1;
		}

		if (RectD.h < 0)
		{
			RectD.h = 0;
		}
	}

	public static void IntersectRectRelativo(ref TRect RectD, TRect RectA, TRect RectB, int iOX, int iOY)
	{
		// Intersects as IntersectRect does, then expresses the result relative to (iOX, iOY).
		IntersectRect(ref RectD, RectA, RectB);
		RectD.x -= iOX;
		RectD.y -= iOY;
	}

	public static bool IntersectClippingRect(ref TRect RectD, ref TVectorI2 vecSkip, TRect RectA, TRect RectB)
	{
		int iXB1; // x al final de Rect B (contando con el W).
		int iXD1;
		int iYB1; // x al final de Rect B (contando con el H).
		int iYD1;
		int iDelta;

		iXB1 = RectB.x + RectB.w;

		// RectA is placed relative to RectB's origin: a negative A.x is cut off at RectB's left
		// edge, and vecSkip.x records how many columns were skipped.
		iDelta = 0 - RectA.x;
		if (iDelta > 0)
		{
			RectD.x = RectB.x;
			RectD.w = RectA.w - iDelta;
			vecSkip.x = iDelta;
		}
		else
		{
			// Otherwise the destination starts at RectB's origin plus A's offset, with nothing
			// skipped.
			RectD.x = RectB.x + RectA.x;
			RectD.w = RectA.w;
			vecSkip.x = 0;
		}

		iXD1 = RectD.x + RectD.w;
		if (iXD1 > iXB1)
		{
			RectD.w -= iXD1 - iXB1;
		}

		// Returns false as soon as one axis is empty; in the x case the y fields and vecSkip.y are
		// left untouched.
		if (RectD.w <= 0)
		{
			return false;
		}

		iYB1 = RectB.y + RectB.h;

		iDelta = 0 - RectA.y;
		if (iDelta > 0)
		{
			RectD.y = RectB.y;
			RectD.h = RectA.h - iDelta;
			vecSkip.y = iDelta;
		}
		else
		{
			RectD.y = RectB.y + RectA.y;
			RectD.h = RectA.h;
			vecSkip.y = 0;
		}

		iYD1 = RectD.y + RectD.h;
		if (iYD1 > iYB1)
		{
			RectD.h -= iYD1 - iYB1;
		}

		if (RectD.h <= 0)
		{
			return false;
		}

		// Example: A (-3,5,10,4) in B (100,200,8,20) gives D (100,205,7,4), skip (3,0), true.
		return true;
	}

	public static bool IsEmptyRect(TRect RectA)
	{
		// Empty when either width or height is zero or negative.
		return ((RectA.w <= 0) || !(RectA.h > 0));
	}

	public static bool RectContains(TRect rect, int x, int y)
	{
		// Half-open test: x = rect.x + rect.w lies outside.
		return (x >= rect.x) && (x < (rect.x + rect.w)) && (y >= rect.y) && (y < (rect.y + rect.h));
	}

	public static bool Intersect(TRect r1, TRect r2)
	{
		// Per axis, overlap means either start lies in the other's half-open span. Touching edges
		// do not count, but a zero-width rect whose x lies inside the other does.
		return (((r1.x >= r2.x) && (r1.x < r2.x + r2.w)) || ((r2.x >= r1.x) && (r2.x < r1.x + r1.w)))
		       &&
		       (((r1.y >= r2.y) && (r1.y < r2.y + r2.h)) || ((r2.y >= r1.y) && (r2.y < r1.y + r1.h)));
	}

	public static void AddRect(ref TRect RectD, TRect RectA, TRect RectB)
	{
		// Bounding box of both rects, e.g. (0,0,2,2) and (5,1,1,4) give (0,0,6,5); empty inputs
		// are not skipped.
		int iXA1 = (RectA.x + RectA.w);
		int iXB1 = (RectB.x + RectB.w);
		int iYA1 = (RectA.y + RectA.h);
		int iYB1 = (RectB.y + RectB.h);

		RectD.x = (RectA.x < RectB.x) ? RectA.x : RectB.x;
		RectD.y = (RectA.y < RectB.y) ? RectA.y : RectB.y;
		RectD.w = ((iXA1 > iXB1) ? iXA1 : iXB1) - RectD.x;
		RectD.h = ((iYA1 > iYB1) ? iYA1 : iYB1) - RectD.y;
	}

	//-----------------------------------------------
	// lineas
	public static void CalcLineDist(ref TLine2 line, TVector2 v0)
	{
		// dist is chosen so that DistanceLine(line, v0) is 0.
		line.dist = -DotProdVector((TVector2)line, v0);
	}

	public static void SetLine(ref TLine2 line, TVector2 v0, TVector2 v1)
	{
		// The normal is the direction v1 - v0 turned a quarter clockwise, e.g. v0 (0,0), v1 (1,0)
		// gives (0,-1). It is not normalized and has the segment's length.
		line.x = (v1.y - v0.y);
		line.y = (v0.x - v1.x);
		CalcLineDist(ref line, v0);
	}

	public static void SetNormalizedLine(ref TLine2 line, TVector2 v0, TVector2 v1)
	{
		// Same normal, scaled to unit length; v0 equal to v1 gives non-finite fields.
		TVector2 vNormal = new TVector2(v1.y - v0.y, v0.x - v1.x);
		NormalizeVector(ref vNormal);
		line.x = vNormal.x;
		line.y = vNormal.y;
		CalcLineDist(ref line, v0);
	}

	public static void NormalizeLine(ref TLine2 lineDest, TLine2 line)
	{
		// All three fields share one factor, so the set of points on the line is kept.
		float fNorm = 1f / ModVector((TVector2)line);
		lineDest.x = line.x * fNorm;
		lineDest.y = line.y * fNorm;
		lineDest.dist = line.dist * fNorm;
	}

	public static float DistanceLine(TLine2 line, TVector2 v0)
	{
		return (DotProdVector((TVector2)line, v0) + line.dist);
	}

	public static float CalcXOfLine(TLine2 line, float y)
	{
		// Solves line.x·X + line.y·y + dist = 0 for X; a horizontal line (x = 0) divides by zero.
		return -(line.y * y + line.dist) / line.x;
	}

	public static float CalcYOfLine(TLine2 line, float x)
	{
		// Solves for Y; divides by line.y, which is zero for a vertical line.
		return -(line.x * x + line.dist) / line.y;
	}

	//-----------------------------------------------
	// plano
	public static void CalcPlaneDist(ref TPlane3 plane, TVector3 v0)
	{
		// dist makes DistancePlane(plane, v0) zero.
		plane.dist = -DotProdVector((TVector3)plane, v0);
	}

	public static void SetPlane(ref TPlane3 plane, TVector3 v0, TVector3 v1, TVector3 v2)
	{
		TVector3 vDir1, vDir2, vNormal;
		vDir1 = default(TVector3);
		vDir2 = default(TVector3);
		vNormal = default(TVector3);

		// The normal is (v1-v0)×(v2-v1): points (0,0,0), (1,0,0), (1,1,0) give (0,0,1), so winding
		// sets the side. Collinear points give a zero normal.
		SubVector(ref vDir1, v1, v0);
		SubVector(ref vDir2, v2, v1);
		CrossProdVector(ref vNormal, vDir1, vDir2);
		plane.x = vNormal.x;
		plane.y = vNormal.y;
		plane.z = vNormal.z;
		CalcPlaneDist(ref plane, v0);
	}

	public static void SetNormalizedPlane(ref TPlane3 plane, TVector3 v0, TVector3 v1, TVector3 v2)
	{
		TVector3 vDir1, vDir2, vNormal;
		vDir1 = default(TVector3);
		vDir2 = default(TVector3);
		vNormal = default(TVector3);

		// calculo normal
		SubVector(ref vDir1, v1, v0);
		SubVector(ref vDir2, v2, v1);
		CrossProdVector(ref vNormal, vDir1, vDir2);

		// ahora normalizo y calculo distancia:
		NormalizeVector(ref vNormal);
		plane.x = vNormal.x;
		plane.y = vNormal.y;
		plane.z = vNormal.z;
		CalcPlaneDist(ref plane, v0);
	}

	public static void NormalizePlane(ref TPlane3 planeDest, TPlane3 plane)
	{
		// Normal and dist share one factor, keeping the plane's points.
		float fNorm = 1f / ModVector((TVector3)plane);

		TVector3 vNormTemp;
		vNormTemp = default(TVector3);
		ScaleVector(ref vNormTemp, (TVector3)plane, fNorm);
		planeDest.x = vNormTemp.x;
		planeDest.y = vNormTemp.y;
		planeDest.z = vNormTemp.z;

		planeDest.dist = plane.dist * fNorm;
	}

	public static float DistancePlane(TPlane3 plane, TVector3 v0)
	{
		return (DotProdVector((TVector3)plane, v0) + plane.dist);
	}

	/// <summary>
	/// Solves the plane equation for x; a plane with plane.x = 0 divides by zero. The Y and Z
	/// variants mirror this.
	/// </summary>
	public static float CalcXOfPlane(TPlane3 plane, float y, float z)
	{
		return -(plane.y * y + plane.z * z + plane.dist) / plane.x;
	}

	public static float CalcYOfPlane(TPlane3 plane, float x, float z)
	{
		return -(plane.x * x + plane.z * z + plane.dist) / plane.y;
	}

	public static float CalcZOfPlane(TPlane3 plane, float x, float y)
	{
		return -(plane.x * x + plane.y * y + plane.dist) / plane.z;
	}

	//-----------------------------------------------
	// basados en matrices
	public static void RotateVector(ref TVector3 vecDest, TVector3 vecPos, TMatrix3 mat)
	{
		// Computes m·v: each output is a row of m dotted with vecPos.
		vecDest.x = vecPos.x * mat.m[0][0] + vecPos.y * mat.m[0][1] + vecPos.z * mat.m[0][2];
		vecDest.y = vecPos.x * mat.m[1][0] + vecPos.y * mat.m[1][1] + vecPos.z * mat.m[1][2];
		vecDest.z = vecPos.x * mat.m[2][0] + vecPos.y * mat.m[2][1] + vecPos.z * mat.m[2][2];
	}

	public static void InvRotateVector(ref TVector3 vecDest, TVector3 vecPos, TMatrix3 mat)
	{
		// Uses the transpose, mᵀ·v, which undoes RotateVector when m is a rotation (orthonormal).
		vecDest.x = vecPos.x * mat.m[0][0] + vecPos.y * mat.m[1][0] + vecPos.z * mat.m[2][0];
		vecDest.y = vecPos.x * mat.m[0][1] + vecPos.y * mat.m[1][1] + vecPos.z * mat.m[2][1];
		vecDest.z = vecPos.x * mat.m[0][2] + vecPos.y * mat.m[1][2] + vecPos.z * mat.m[2][2];
	}

	public static void SetMatrix(TMatrix3 pMat, float p00, float p01, float p02, float p10, float p11, float p12,
		float p20, float p21, float p22)
	{
		// Writes into the existing rows of pMat.m, so those arrays must already exist; p01 lands
		// in m[0][1].
		pMat.m[0][0] = p00;
		pMat.m[0][1] = p01;
		pMat.m[0][2] = p02;
		pMat.m[1][0] = p10;
		pMat.m[1][1] = p11;
		pMat.m[1][2] = p12;
		pMat.m[2][0] = p20;
		pMat.m[2][1] = p21;
		pMat.m[2][2] = p22;
	}

	//--------------------------------------------
	// Vectores Mixtos
	public static void SetZero(ref TVectorCyl v)
	{
		v.Ang.Set(TAngulo.c_ZeroAng);
		v.Dist = 0f;
		v.Altura = 0f;
	}

	public static void AddVector(ref TVector3 pvDest, TVector3 vPosIni, TAngulo AngIni, TVectorCyl vCylRel)
	{
		TAngulo AngDestino;
		AngDestino = default(TAngulo);
		// The angles are added first; the horizontal offset is then (c·Dist, s·Dist), with Altura
		// as z. If SinCos gives s 1 and c 0, with Dist 2 and Altura 1, the offset is (0, 2, 1).
		AngDestino.SetSuma(AngIni, vCylRel.Ang);
		AngDestino.SinCos(out float s, out float c);

		TVector3 vDist;
		vDist.x = c * vCylRel.Dist;
		vDist.y = s * vCylRel.Dist;
		vDist.z = vCylRel.Altura;

		// vPosIni is a copy, so pvDest may be the same variable.
		AddVector(ref pvDest, vPosIni, vDist);
	}

	public static bool EsZero(TVectorCyl v)
	{
		// These are exact float comparisons: any nonzero Dist or Altura, however small, is not
		// zero.
		return ((v.Ang.EsZero()) && (v.Dist == 0f) && (v.Altura == 0f));
	}
}
