/// <summary>
/// Holds four bitmap names for one button sequence entry.
/// </summary>
public class TInfoSecuenciaBoton
{
    public string pszBmpNormal;

    public string pszBmpMascara;

    public string pszBmpSeleccionado;

    public string pszBmpBloqueado;
};
