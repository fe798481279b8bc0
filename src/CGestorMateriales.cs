using UnityEngine;

using uint32 = System.UInt32;


/// Nombre e id del material
public class TDatoDiccMateriales
{
    /// Nombre del material
    public string szNombre;

    /// 1,...,n   (matID == 0) significa que no existe el material
    public int iID;
}

/// Clase para gestionar varios materiales
public class CGestorMateriales
{
    /// <summary>
    /// Placeholder manager: every method returns a fixed value and keeps no state.
    /// </summary>
    public CGestorMateriales()
    {
    }

    public int Init(uint32 uMaxMateriales)
    {
        return 0;
    }//Init
    public void End()
    {
    }//End

    public int InsertaMaterial(uint32 uAncho, uint32 uAlto, bool bPalette = true)
    {
        return 0;
    }//InsertaMaterial

    /// <summary>
    /// Always false, so callers that check this will treat the manager as not running.
    /// </summary>
    public bool IsOk()
    {
        return false;
    }
    public CMaterial_GestorMateriales GetMaterial(int iId)
    {
        return null;
    }//GetMaterial

    public CMaterial_GestorMateriales Material(int iId)
    {
        return null;
    }
    public int GetMaterialID(string szNombre)
    {
        return 0;
    }//GetMaterialID
    /// <summary>
    /// Reports one material even though none are stored.
    /// </summary>
    public uint32 GetNumMateriales()
    {
        return 1;
    }//GetNumMateriales
    public bool IsTilled()
    {
        return true;
    }//IsTilled
    public bool TillearMateriales()
    {
        return true;
    }//TillearMateriales
    public int HayMaterialIdentico(CMaterial_GestorMateriales matA)
    {
        return 0;
    }//HayMaterialIdentico

    public void InsertaEnDiccionarioRepetidos(ref string szNombre, int iID)
    {

    }//InsertaEnDiccionarioRepetidos
    public int BuscaEnDiccionarioRepetidos(string szNombre)
    {
        return 0;
    }//BuscaEnDiccionarioRepetidos
    public byte BuscaMemoria(uint32 uAncho, uint32 uAlto)
    {
        return 0;
    }
}//CGestorMateriales
