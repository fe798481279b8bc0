/*
 * Builds small vector values and does component-wise copy, add, subtract and scale on TVector3
 * into a ref destination. TVector3, TVector2 and TVectorI2 are filled field by field, while angle
 * and cylindrical values are set through TAngulo's own methods.
 */
using System.Runtime.CompilerServices;
using Unity.Mathematics;

public static partial class GlobalMembers
{
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static TVector3 MakeVector3(float x, float y, float z)
	{
		TVector3 v;
		v.x = x;
		v.y = y;
		v.z = z;
		return v;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static TAngulo MakeAngulo(float x, float y)
	{
		TAngulo Ang;
		Ang = default(TAngulo);
		Ang.SetFromVector(x, y);
		return Ang;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static TVector2 MakeVector2(float x, float y)
	{
		TVector2 v;
		v.x = x;
		v.y = y;
		return v;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static TVectorI2 MakeVectorI2(int x, int y)
	{
		TVectorI2 v;
		v.x = x;
		v.y = y;
		return v;
	}

	public static TVectorCyl MakeVectorCyl(TAngulo Ang, float Dist, float Altura)
	{
		TVectorCyl v;
		v = default(TVectorCyl);
		v.Ang.Set(Ang);
		v.Dist = Dist;
		v.Altura = Altura;
		return v;
	}

	public static TVector2 MakeVector2FromTAngulo(TAngulo Ang)
	{
		TVector2 vVec = default(TVector2);
		// The first SinCos output goes to y and the second to x; AddVector reads them as sine then
		// cosine, so this yields (cos, sin).
		Ang.SinCos(out vVec.y, out vVec.x);
		return vVec;
	}
	//-----------------------------------------------

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void CopyVector(ref TVector3 Vec3D, TVector3 Vec3A)
	{
		Vec3D.x = Vec3A.x;
		Vec3D.y = Vec3A.y;
		Vec3D.z = Vec3A.z;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void AddVector(ref TVector3 Vec3D, TVector3 Vec3A, TVector3 Vec3B)
	{
		// TVector3 is a value type here (MakeVector3 fills an unassigned local), so inputs are
		// copies and the destination may be one of them.
		Vec3D.x = Vec3A.x + Vec3B.x;
		Vec3D.y = Vec3A.y + Vec3B.y;
		Vec3D.z = Vec3A.z + Vec3B.z;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void SubVector(ref TVector3 Vec3D, TVector3 Vec3A, TVector3 Vec3B)
	{
		Vec3D.x = Vec3A.x - Vec3B.x;
		Vec3D.y = Vec3A.y - Vec3B.y;
		Vec3D.z = Vec3A.z - Vec3B.z;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void ScaleVector(ref TVector3 Vec3D, TVector3 Vec3A, float k)
	{
		Vec3D.x = Vec3A.x * k;
		Vec3D.y = Vec3A.y * k;
		Vec3D.z = Vec3A.z * k;
	}
}
