/*
 * Stands in for a 3D model: it keeps a skeleton built from a level entry and a material manager,
 * and every other query, build or draw method returns a fixed value without reading its arguments
 * or writing to them. Code that drives it gets constant answers. For example, it always gets one
 * material, material ID 0 and a zero root position. The geometry-building methods return 1, and
 * the drawing, adjusting and setup methods return 0. Init must run before GetEsqueleto can return
 * anything but null.
 */
using System;

public class CModelo_Objetos3d
{
    /// <summary>
    /// Values run from 0 to 3, and EC_NUM_ESTADOS (4) is the count of real states, not a state in
    /// itself.
    /// </summary>
    public enum TEstadoCalidad
    {
        EC_BIEN = 0,
        EC_CHUNGO,
        EC_MU_CHUNGO,
        EC_CHUNGUISIMO,
        EC_NUM_ESTADOS
    };

    public CEsqueleto_Objetos3d GetEsqueleto() => m_skeleton;
    public CGestorMateriales GetMateriales() => m_materials;

    /// <summary>
    /// Reports one material no matter what the manager returned by GetMateriales holds.
    /// </summary>
    public uint GetNumMateriales() => 1;

    /// <summary>
    /// Every name, null or empty included, maps to ID 0, so callers cannot tell an unknown name
    /// from the first material.
    /// </summary>
    public int GetMaterialID(string psNombre) => 0;

    /// <summary>
    /// Returns 0 for any name.
    /// </summary>
    public int BuscaEnDiccionarioRepetidos(string szNombre) => 0;

    /// <summary>
    /// Both root positions are the zero vector, so any offset computed from their difference is
    /// also zero.
    /// </summary>
    public TVector3 GetPosRootDefecto() => TVector3.Zero;
    public TVector3 GetPosRoot() => TVector3.Zero;

    /// <summary>
    /// Both overloads return 1 and leave InfoRot and the filter untouched; the overload with pOrg
    /// ignores the origin too.
    /// </summary>
    public int HazInfoRotacional(TPeticionSecuencia_Objetos3d pPeticion, CInfoRotacional_Objetos3d InfoRot, CFiltroInfoRotacional pFiltroRotacional, uint uGeometria, TVector3 pOrg) => 1;
    public int HazInfoRotacional(TPeticionSecuencia_Objetos3d pPeticion, CInfoRotacional_Objetos3d InfoRot, CFiltroInfoRotacional pFiltroRotacional, uint uGeometria) => 1;

    /// <summary>
    /// The plain, shadow and projected-shadow geometry builders all return 1 without filling
    /// InfoGeom or InfoRender.
    /// </summary>
    public int HazInfoGeometrica(TPeticionSecuencia_Objetos3d pPeticion, CInfoRotacional_Objetos3d InfoRot, CInfoGeometrica_Objetos3d InfoGeom, int iGeometria, CTransformacionMundo Transf, TInfoRender_Objetos3d InfoRender) => 1;
    public int HazInfoGeometricaSombra(TPeticionSecuencia_Objetos3d pPeticion, CInfoRotacional_Objetos3d InfoRot, CInfoGeometrica_Objetos3d InfoGeom, int iGeometria, CTransformacionMundo Transf, TInfoRender_Objetos3d InfoRender) => 1;
    public int HazInfoGeometricaSombraProyectada(TPeticionSecuencia_Objetos3d pPeticion, CInfoRotacional_Objetos3d InfoRot, CInfoGeometrica_Objetos3d InfoGeom, int iGeometria, CTransformacionMundo Transf, TInfoRender_Objetos3d InfoRender) => 1;

    /// <summary>
    /// The adjusters with and without water height return 0 and leave InfoGeom unchanged, whatever
    /// the bounds vMin and vMax are.
    /// </summary>
    public int AjustaInfoGeometrica_SinAlturaAgua(TVector3 vMin, TVector3 vMax, TPeticionSecuencia_Objetos3d pPeticion, CInfoRotacional_Objetos3d InfoRot, CInfoGeometrica_Objetos3d InfoGeom, uint uGeometria) => 0;
    public int AjustaInfoGeometrica_ConAlturaAgua(TVector3 vMin, TVector3 vMax, TPeticionSecuencia_Objetos3d pPeticion, CInfoRotacional_Objetos3d InfoRot, CInfoGeometrica_Objetos3d InfoGeom, uint uGeometria) => 0;
    /// <summary>
    /// Static and stateless: returns 0 without touching InfoGraf, whether or not the z-buffer flag
    /// is set.
    /// </summary>
    public static int SetUpInfoGrafica(TVector3 vMin, TVector3 vMax, CInfoGrafica_Objetos3d InfoGraf, bool bUsaZbuffer) => 0;

    /// <summary>
    /// None of the opaque-polygon rasterizers in this group writes through its ref draw buffer or
    /// z-buffer, so the caller's values come back unchanged; each returns 0 for any polygon count,
    /// including 0.
    /// </summary>
    public int HazInfoGrafica_PoligonosOpacos_ZBuffer_Poligonos(int iCurvaColores, ref UInt16 pDrawBuffer, ref UInt32 pZBuffer, int iDrawWidth, uint[] pauTablaTraduccionMateriales, uint uNumPoli, TVector3[] aVertices, CPoligono3d[] aPoligonos) => 0;

    public int HazInfoGrafica_PoligonosOpacos_ZBuffer_SiSuperSample_SoloTriangulos(int iCurvaColores, ref UInt16 pDrawBuffer, ref UInt32 pZBuffer, int iDrawWidth, uint[] pauTablaTraduccionMateriales, uint uNumPoli, TVector3[] aVertices, CPoligono3d[] aPoligonos) => 0;

    public int HazInfoGrafica_PoligonosOpacos_ZBuffer_NoSuperSample_SoloTriangulos(int iCurvaColores, ref UInt16 pDrawBuffer, ref UInt32 pZBuffer, int iDrawWidth, uint[] pauTablaTraduccionMateriales, uint uNumPoli, TVector3[] aVertices, CPoligono3d[] aPoligonos) => 0;
    /// <summary>
    /// The _FiltroMaterial variants take the same inputs plus a rotational filter, and they ignore
    /// it just as the unfiltered ones ignore theirs.
    /// </summary>
    public int HazInfoGrafica_PoligonosOpacos_ZBuffer_Poligonos_FiltroMaterial(int iCurvaColores, ref UInt16 pDrawBuffer, ref UInt32 pZBuffer, int iDrawWidth, uint[] pauTablaTraduccionMateriales, uint uNumPoli, TVector3[] aVertices, CPoligono3d[] aPoligonos, CFiltroInfoRotacional pFiltroRotacional) => 0;
    public int HazInfoGrafica_PoligonosOpacos_ZBuffer_NoSuperSample_SoloTriangulos_FiltroMaterial(int iCurvaColores, ref UInt16 pDrawBuffer, ref UInt32 pZBuffer, int iDrawWidth, uint[] pauTablaTraduccionMateriales, uint uNumPoli, TVector3[] aVertices, CPoligono3d[] aPoligonos, CFiltroInfoRotacional pFiltroRotacional) => 0;
    public int HazInfoGrafica_PoligonosOpacos_ZBuffer_SiSuperSample_SoloTriangulos_FiltroMaterial(int iCurvaColores, ref UInt16 pDrawBuffer, ref UInt32 pZBuffer, int iDrawWidth, uint[] pauTablaTraduccionMateriales, uint uNumPoli, TVector3[] aVertices, CPoligono3d[] aPoligonos, CFiltroInfoRotacional pFiltroRotacional) => 0;

    /// <summary>
    /// The NoZBuffer variants take no z-buffer reference, and like the z-buffered ones they return
    /// 0 and leave pDrawBuffer as passed.
    /// </summary>
    public int HazInfoGrafica_PoligonosOpacos_NoZBuffer_NoSuperSample_Poligonos(int iCurvaColores, ref UInt16 pDrawBuffer, int iDrawWidth, uint[] pauTablaTraduccionMateriales, uint uNumPoli, TVector3[] aVertices, CPoligono3d[] aPoligonos) => 0;
    public int HazInfoGrafica_PoligonosOpacos_NoZBuffer_NoSuperSample_Poligonos_FiltroMaterial(int iCurvaColores, ref UInt16 pDrawBuffer, int iDrawWidth, uint[] pauTablaTraduccionMateriales, uint uNumPoli, TVector3[] aVertices, CPoligono3d[] aPoligonos, CFiltroInfoRotacional pFiltroRotacional) => 0;
    public int HazInfoGrafica_PoligonosOpacos_NoZBuffer_SiSuperSample_Poligonos(int iCurvaColores, ref UInt16 pDrawBuffer, int iDrawWidth, uint[] pauTablaTraduccionMateriales, uint uNumPoli, TVector3[] aVertices, CPoligono3d[] aPoligonos) => 0;
    public int HazInfoGrafica_PoligonosOpacos_NoZBuffer_SiSuperSample_Poligonos_FiltroMaterial(int iCurvaColores, ref UInt16 pDrawBuffer, int iDrawWidth, uint[] pauTablaTraduccionMateriales, uint uNumPoli, TVector3[] aVertices, CPoligono3d[] aPoligonos, CFiltroInfoRotacional pFiltroRotacional) => 0;
    public int HazInfoGrafica_PoligonosOpacos_NoZBuffer_NoSuperSample_SoloTriangulos(int iCurvaColores, ref UInt16 pDrawBuffer, int iDrawWidth, uint[] pauTablaTraduccionMateriales, uint uNumPoli, TVector3[] aVertices, CPoligono3d[] aPoligonos) => 0;
    public int HazInfoGrafica_PoligonosOpacos_NoZBuffer_SiSuperSample_SoloTriangulos(int iCurvaColores, ref UInt16 pDrawBuffer, int iDrawWidth, uint[] pauTablaTraduccionMateriales, uint uNumPoli, TVector3[] aVertices, CPoligono3d[] aPoligonos) => 0;
    public int HazInfoGrafica_PoligonosOpacos_NoZBuffer_NoSuperSample_SoloTriangulos_FiltroMaterial(int iCurvaColores, ref UInt16 pDrawBuffer, int iDrawWidth, uint[] pauTablaTraduccionMateriales, uint uNumPoli, TVector3[] aVertices, CPoligono3d[] aPoligonos, CFiltroInfoRotacional pFiltroRotacional) => 0;
    public int HazInfoGrafica_PoligonosOpacos_NoZBuffer_SiSuperSample_SoloTriangulos_FiltroMaterial(int iCurvaColores, ref UInt16 pDrawBuffer, int iDrawWidth, uint[] pauTablaTraduccionMateriales, uint uNumPoli, TVector3[] aVertices, CPoligono3d[] aPoligonos, CFiltroInfoRotacional pFiltroRotacional) => 0;

    /// <summary>
    /// Shadow rasterizers return 0; the z-buffered one also ignores uColorSombra.
    /// </summary>
    public int HazInfoGrafica_PoligonosSombra_NoZBuffer(ref UInt16 pDrawBuffer, int iDrawWidth, uint uNumPoli, TVector3[] aVertices, CPoligono3d[] aPoligonos) => 0;
    public int HazInfoGrafica_PoligonosSombra_ZBuffer(ref UInt16 pDrawBuffer, ref UInt32 pZBuffer, int iDrawWidth, uint uNumPoli, TVector3[] aVertices, CPoligono3d[] aPoligonos, uint uColorSombra) => 0;


    /// <summary>
    /// Unlike the opaque rasterizers, these take the material table and vertices as single ref or
    /// value parameters; both return 0 and write nothing.
    /// </summary>
    public int HazInfoGrafica_PoligonosPasables(ref UInt16 pDrawBuffer, ref UInt32 pZBuffer, int iDrawWidth, ref UInt32 pauTablaTraduccionMateriales, CFiltroInfoRotacional pFiltroRotacional, TVector3 aVertices) => 0;
    public int HazInfoGrafica_PoligonosTransparentes(ref UInt16 pDrawBuffer, ref UInt32 pZBuffer, int iDrawWidth, ref UInt32 pauTablaTraduccionMateriales, CFiltroInfoRotacional pFiltroRotacional, TVector3 aVertices) => 0;

    /// <summary>
    /// The filter defaults to null, so callers may leave it out; the call returns 0 whatever
    /// quality is forced.
    /// </summary>
    public int HazInfoGrafica(int iCurvaColores, TPeticionSecuencia_Objetos3d pPeticion, CInfoGeometrica_Objetos3d InfoGeom_Modelo, CInfoGeometrica_Objetos3d InfoGeom_Sombra, CInfoGrafica_Objetos3d InfoGraf, int iGeometriaModelo, int iGeometriaSombra, bool bForzarBuenaCalidad, CFiltroInfoRotacional pFiltroRotacional = null) => 0;

    /// <summary>
    /// Joint flags are not stored, so nothing can read back a value set here.
    /// </summary>
    public void SetJointFlags(uint uJ, uint flags) { }

    /// <summary>
    /// Neither accessor keeps a shared state: GetEstadoParaCalidad returns EC_BIEN no matter what
    /// was passed to SetEstadoParaCalidad before.
    /// </summary>
    public static void SetEstadoParaCalidad(TEstadoCalidad EstadoCalidad) { }
    public static TEstadoCalidad GetEstadoParaCalidad() => TEstadoCalidad.EC_BIEN;
    /// <summary>
    /// Both joint methods return without changing InfoRot or the visible-node array.
    /// </summary>
    public void ProcesaJoint(uint uJ, CInfoRotacional_Objetos3d InfoRot) { }
    public void GeneraDependenciasJoints(uint[] auNodosVisibles, uint uG) { }

    // PRIVATE

    private CEsqueleto_Objetos3d m_skeleton;
    /// <summary>
    /// Created along with the model, so GetMateriales gives a non-null manager even before Init
    /// runs.
    /// </summary>
    private CGestorMateriales m_materials = new CGestorMateriales();

    /// <summary>
    /// Builds the skeleton from the level entry and always returns 0. A second call replaces the
    /// earlier skeleton.
    /// </summary>
    public int Init(LevelData.AbiEntry anEntry)
    {
        m_skeleton = new CEsqueleto_Objetos3d(anEntry);
        return 0;
    }

    /// <summary>
    /// Leaves the skeleton in place, so GetEsqueleto still returns it after End.
    /// </summary>
    public void End()
    {
    }

    /// <summary>
    /// Reports true even before Init, while the skeleton is still null.
    /// </summary>
    public bool IsOk() => true;

    // public ------------------------------------------------------------------------
    public CModelo_Objetos3d() { }
}
