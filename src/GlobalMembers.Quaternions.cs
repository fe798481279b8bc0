/*
 * Quaternion math on TQuaternion, with x, y, z the vector part and w the scalar (identity w = 1).
 * Basic routines build, negate, conjugate, measure, normalize, invert and multiply, writing into a
 * destination argument. Componer and DesComponer combine the product and the inverse to join or
 * separate parent and child rotations. HazQuaternionDeSlerp blends two rotations, and
 * HazMatrizDeQuaternion turns a unit quaternion into a TMatrix3.
 */
using Unity.Mathematics;
using UnityEngine;


public static partial class GlobalMembers
{
	public static readonly TQuaternion c_UnitQuat = new TQuaternion() {x = 0, y = 0, z = 0, w = 1};

	// cons y dest
	public static void HazQuaternionIdentidad(TQuaternion qQ)
	{
		qQ.x = qQ.y = qQ.z = 0;
		qQ.w = 1f;
	}

	public static void HazQuaternion(TQuaternion qD, TQuaternion qO)
	{
		qD.x = qO.x;
		qD.y = qO.y;
		qD.z = qO.z;
		qD.w = qO.w;
	}

	public static void HazQuaternion(TQuaternion qD, float fX, float fY, float fZ, float fW)
	{
		qD.x = fX;
		qD.y = fY;
		qD.z = fZ;
		qD.w = fW;
	}

	public static void HazQuaternionDeVectorAngulo(TQuaternion qD, float fX, float fY, float fZ, float fA)
	{
		float fSen;
		// Axis-angle: w = cos(A/2) and vector = axis·sin(A/2), with the angle in radians; the
		// result is unit only for a unit axis, e.g. axis (0,0,1), A = π gives (0,0,1,≈0).
		math.sincos(fA * 0.5f, out fSen, out qD.w);
		qD.x = fX * fSen;
		qD.y = fY * fSen;
		qD.z = fZ * fSen;
	}

	public static void NegarQuaternion(TQuaternion qQ)
	{
		qQ.x = -qQ.x;
		qQ.y = -qQ.y;
		qQ.z = -qQ.z;
		qQ.w = -qQ.w;
	}

	public static void NegarQuaternion(TQuaternion qD, TQuaternion qO)
	{
		qD.x = -qO.x;
		qD.y = -qO.y;
		qD.z = -qO.z;
		qD.w = -qO.w;
	}

	public static void ConjugarQuaternion(TQuaternion qQ)
	{
		qQ.x = -qQ.x;
		qQ.y = -qQ.y;
		qQ.z = -qQ.z;
	}

	public static void ConjugarQuaternion(TQuaternion qD, TQuaternion qO)
	{
		qD.x = -qO.x;
		qD.y = -qO.y;
		qD.z = -qO.z;
		qD.w = qO.w;
	}

	/// <summary>
	/// Returns the squared length, with no square root; ModuloDeQuaternion is the rooted form.
	/// </summary>
	public static float NormaDeQuaternion(TQuaternion qQ)
	{
		return (qQ.x * qQ.x + qQ.y * qQ.y + qQ.z * qQ.z + qQ.w * qQ.w);
	}

	public static float ModuloDeQuaternion(TQuaternion qQ)
	{
		return math.sqrt(qQ.x * qQ.x + qQ.y * qQ.y + qQ.z * qQ.z + qQ.w * qQ.w);
	}

	public static void NormalizarQuaternion(TQuaternion qQ)
	{
		float fMod2;
		fMod2 = NormaDeQuaternion(qQ);

		// An exact 1 skips the rescale; a zero quaternion gives non-finite components.
		if (fMod2 != 1f)
		{
			fMod2 = 1f / math.sqrt(fMod2);
			qQ.x = qQ.x * fMod2;
			qQ.y = qQ.y * fMod2;
			qQ.z = qQ.z * fMod2;
			qQ.w = qQ.w * fMod2;
		}
	}

	public static void InvertirQuaternion(TQuaternion qQ)
	{
		// The inverse is the conjugate divided by the squared length; conjugating first is
		// harmless since it leaves that length unchanged.
		ConjugarQuaternion(qQ);
		float fMod;
		fMod = NormaDeQuaternion(qQ);

		if (fMod != 1f)
		{
			fMod = 1f / fMod;
			qQ.x *= fMod;
			qQ.y *= fMod;
			qQ.z *= fMod;
			qQ.w *= fMod;
		}
	}

	public static void InvertirQuaternion(ref TQuaternion qD, TQuaternion qO)
	{
		qD = qO;
		InvertirQuaternion(qD);
	}

	public static void MultiplicaQuaternion(ref TQuaternion qD, TQuaternion qL, TQuaternion qR)
	{
		TQuaternion qQ = new TQuaternion();
		qQ.x = qL.w * qR.x + qL.x * qR.w + qL.y * qR.z - qL.z * qR.y;
		qQ.y = qL.w * qR.y + qL.y * qR.w + qL.z * qR.x - qL.x * qR.z;
		qQ.z = qL.w * qR.z + qL.z * qR.w + qL.x * qR.y - qL.y * qR.x;
		qQ.w = qL.w * qR.w - qL.x * qR.x - qL.y * qR.y - qL.z * qR.z;
		qD = qQ;
	}

	// componer y descomponer
	// `qHijoObjeto` es la composición de `qHijoLocal` con `qPadre`:
	public static void Componer(TQuaternion qHijoObjeto, TQuaternion qHijoLocal, TQuaternion qPadre)
	{
		TQuaternion qQ = new TQuaternion();
		MultiplicaQuaternion(ref qQ, qHijoLocal, qPadre);
		HazQuaternion(qHijoObjeto, qQ);
	}

	// `qHijoLocal` es la componente de `qHijoObjeto` respecto de `qPadre`:
	public static void DesComponer(TQuaternion qHijoLocal, TQuaternion qHijoObjeto, TQuaternion qPadre)
	{
		TQuaternion qInvPadre = new TQuaternion();
		InvertirQuaternion(ref qInvPadre, qPadre);
		TQuaternion qQ = new TQuaternion();
		// Multiplying by the parent's inverse on the right undoes Componer: (L·P)·P⁻¹ = L.
		MultiplicaQuaternion(ref qQ, qHijoObjeto, qInvPadre);
		HazQuaternion(qHijoLocal, qQ);
	}

	// interpolación esférica
	public static void HazQuaternionDeSlerp(TQuaternion qD, TQuaternion qA, TQuaternion qB, float fLambda)
	{
		float fTheta, fBeta;

		float fCosTheta = qA.x * qB.x + qA.y * qB.y + qA.z * qB.z + qA.w * qB.w;
		// q and -q are the same rotation, so a negative dot flips qA to take the shorter arc.
		if (fCosTheta < 0f)
		{
			NegarQuaternion(qA);
			fCosTheta = -fCosTheta;
		}

		if (fCosTheta + 1f > 0.05f)
		{
			// Within 0.05 of cos = 1 the sine would be near zero, so plain linear weights are
			// used, e.g. λ = 0.25 gives 0.75 and 0.25.
			if (1f - fCosTheta < 0.05f)
			{
				fBeta = 1f - fLambda;
				fTheta = fLambda;
			}
			else
			{
				float fThet = math.acos(fCosTheta);
				// Slerp weights sin((1-λ)θ)/sinθ and sin(λθ)/sinθ; e.g. cos 0 gives θ = π/2 and,
				// at λ = 0.5, both weights ≈ 0.707.
				float fSin = 1f / math.sin(fThet);
				fBeta = math.sin(fThet * (1f - fLambda)) * fSin;
				fTheta = math.sin(fThet * fLambda) * fSin;
			}
		}
		else
		{
			HazQuaternion(qB, -qA.y, qA.x, -qA.w, qA.z);
			fBeta = math.sin(math.PI * (0.5f - fLambda));
			fTheta = math.sin(math.PI * fLambda);
		}

		qD.x = fBeta * qA.x + fTheta * qB.x;
		qD.y = fBeta * qA.y + fTheta * qB.y;
		qD.z = fBeta * qA.z + fTheta * qB.z;
		qD.w = fBeta * qA.w + fTheta * qB.w;
	}

	// convertir a matriz
	// se basa en un quaternión *NORMALIZADO*:
	public static void HazMatrizDeQuaternion(TMatrix3 mM, TQuaternion qQ)
	{
		float s = 2f;
		float xs, yys, zs;
		xs = qQ.x * s;
		yys = qQ.y * s;
		zs = qQ.z * s;

		float xx, yy, zz, xys, xzs, yzs, wxs, wys, wzs;

		xx = qQ.x * xs;
		yy = qQ.y * yys;
		zz = qQ.z * zs;
		xys = qQ.x * yys;
		xzs = qQ.x * zs;
		yzs = qQ.y * zs;
		wxs = qQ.w * xs;
		wys = qQ.w * yys;
		wzs = qQ.w * zs;

		// m[0][1] holds 2(xy + wz), the transpose of the usual column-vector rotation matrix, and
		// diagonal terms such as 1 - 2(y² + z²) are correct only for unit length.
		mM.m[0][0] = (float)(1.0f - (yy + zz));
		mM.m[0][1] = xys + wzs;
		mM.m[0][2] = xzs - wys;

		mM.m[1][0] = xys - wzs;
		mM.m[1][1] = (float)(1.0f - (xx + zz));
		mM.m[1][2] = yzs + wxs;

		mM.m[2][0] = xzs + wys;
		mM.m[2][1] = yzs - wxs;
		mM.m[2][2] = (float)(1.0f - (xx + yy));
	}
}
