/*
 * Skeleton object built around a LevelData.AbiEntry given at construction, which answers joint and
 * geometry lookups by name. Vertex, normal, polygon and joint accessors ignore their arguments and
 * return zero, null or constant values. Init, End and IsOk never fail, and the joint count and
 * lookups depend only on whether the entry is null.
 */
using System;

using UnityEngine;

public class CEsqueleto_Objetos3d
{
	/// <summary>
	/// May be null, in which case the joint count and both name lookups fall back to 0.
	/// </summary>
	LevelData.AbiEntry abiEntry;
	
	public CEsqueleto_Objetos3d(LevelData.AbiEntry anEntry)
	{
		abiEntry = anEntry;
	}
	//-------------------------------------------------------------------
	//	Init
	//-------------------------------------------------------------------
	public int Init(String pszName,
				 ref uint paConversionMat, 
				 CGestorMateriales pGestorMat, 
				 float fScale,
				 bool bCreaNormales)
	{
		// Same exact check as the loader; any other scale only logs and Init still returns 0.
		if (fScale != 1) {
			Debug.LogError("ERROR: scale is not 1! (" + fScale + ")");
		}
		
		return 0; // No hace nada :)
	}


	//-------------------------------------------------------------------
	//	End
	//-------------------------------------------------------------------
	public void End()
	{
	}

	//-------------------------------------------------------------------
	//	OK?
	//-------------------------------------------------------------------
	public bool IsOk() { return true; }


	//-------------------------------------------------------------------
	//
	//-------------------------------------------------------------------
	public uint GetNumJoints() { if (abiEntry != null) return 20; else return 0; }
	public uint GetNumVertices(uint uG) { return 0; }
	public uint GetNumPoligonos(uint uG) { return 0; }
	public TVector3 GetVertice(uint uV, uint uG) { return TVector3.Zero; }
	public TVector3 GetNormal(uint uN, uint uG) { return TVector3.Zero; }
	/// <summary>
	/// Always null, like GetJointLink and GetJoint, so callers must not dereference the result.
	/// </summary>
	public CPoligono3d GetPoligono(uint uP, uint uG) { return null; }
	public CJointLink_Objetos3d GetJointLink(uint uJ, uint uG) { return null; }
	public CJoint_Objetos3d GetJoint(uint uJ) { return null; }
	/// <summary>
	/// With a null entry the result is 0 instead of a not-found value, so callers receive joint
	/// index 0.
	/// </summary>
	public int GetJointID(String szNombre) { int ret = 0; if (abiEntry != null) { ret = abiEntry.GetNodeIndex(szNombre); } return ret; }
	/// <summary>
	/// Same fallback as GetJointID: FindGeometryIndex's result with an entry, otherwise 0.
	/// </summary>
	public int GetGeometriaID(String szNombre) { if (abiEntry != null) { return abiEntry.FindGeometryIndex(szNombre); } return 0; }
	public void SetJointFlags(uint uJ, uint flags) { }
	/// <summary>
	/// Constant true, as is GetTieneNormales, whether or not an entry is present.
	/// </summary>
	public bool GetSoloTriangulos() { return true; }
	public bool GetTieneNormales() { return true; }
	public void RecalculaTexturas(uint uG, TVector3[] aNormales) { }
	public void CalculaNormales() { }
}
