/*
 * Skeleton loader whose calls all succeed without reading the file or filling the skeleton. Init
 * only logs an error through Unity's Debug when the scale is not 1 and still returns 0. Load
 * returns 0 and IsOk is always true, so none of the error codes below are ever returned by this
 * class.
 */
using UnityEngine;

public class CEsqueletoLoader_Objetos3d
{
	//Errores
	public enum AnonymousEnum
	{
		/// <summary>
		/// Codes start at 2, leaving 0 for success, and each next entry counts up by one, e.g.
		/// ERR_CARGANDO_CABECERA is 5.
		/// </summary>
		ERR_FICHERO_NO_EXISTE = 2,
		ERR_ESQUELETO_NULO,
		ERR_CARGANDO_NOINI,
		ERR_CARGANDO_CABECERA,
		ERR_CARGANDO_FALTAMEMORIA,
		ERR_CARGANDO_VERTICES,
		ERR_CARGANDO_POLIGONOS,
		ERR_CARGANDO_JOINTS,
		ERR_CARGANDO_JOINTLINKS,
		ERR_ULTIMO
	};

	//-------------------------------------------------------------------
	// Init
	//-------------------------------------------------------------------
	public CEsqueletoLoader_Objetos3d()
	{
	}
	
	public int Init(CFichero pFile, CEsqueleto_Objetos3d pEsqueleto, float fScale)
	{
		// Exact float comparison: a scale of 1.0001 logs the error, yet Init still returns 0.
		if (fScale != 1) {
			Debug.LogError("ERROR: scale is not 1! (" + fScale + ")");
		}
		
		return 0; // No hace nada :)
	}


	//-------------------------------------------------------------------
	// End
	//-------------------------------------------------------------------
	public void End()
	{
	}


	//-------------------------------------------------------------------
	// OK?
	//-------------------------------------------------------------------
	public bool IsOk() { return true; }
	

	//-------------------------------------------------------------------
	// Cargar los datos del esqueleto. Devuelve 0 si lo consigue.
	//-------------------------------------------------------------------
	public int Load(uint uVersion, ref uint paConversionMat, CGestorMateriales pGestorMat, bool bCreaNormales)
	{
		return 0;
	}
}
