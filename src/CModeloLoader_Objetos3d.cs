/// <summary>
/// Does not read the file or fill the model; Init and Load report success without doing so.
/// </summary>
public class CModeloLoader_Objetos3d
{
    public enum AnonymousEnum3
    {
        ERR_FICHERO_NO_EXISTE = 2,
        ERR_MODELO_NULO,
        ERR_CARGANDO_CABECERA,
        ERR_CARGANDO_FALTAMEMORIA,
        ERR_CARGANDO_ESQUELETO,
        ERR_CARGANDO_MATERIALES,
        ERR_CARGANDO_JOINTANIMS,
        ERR_CARGANDO_SECUENCIAS,
        ERR_ULTIMO
    };

    /// <summary>
    /// A scale other than 1 is logged as an error but still returns 0, and the model is left
    /// unscaled.
    /// </summary>
    public int Init(CFichero pFile, CModelo_Objetos3d pModelo, float fScale, bool bCreaNormales)
    {
        if (fScale != 1.0f)
            UnityEngine.Debug.LogError("ERROR: scale is not 1! (" + fScale + ")");

        return 0;
    }

    public void End()
    {
    }

    public bool IsOk() => true;

    public int Load(uint uVersion)
    {
        return 0;
    }
}
