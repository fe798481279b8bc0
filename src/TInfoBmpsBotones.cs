/// <summary>
/// Groups a named array of button bitmap sequences, a count and library settings.
/// </summary>
public class TInfoBmpsBotones
{
    public string pszNombre;

    public TInfoSecuenciaBoton [] pTablaSecuencias;

    public int iNumSecuencias;

    public string pszLibreria;

    public bool bUsarLibreria;
};
