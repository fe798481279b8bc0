/// <summary>
/// Holds owner and hiding-place tokens plus a hiding-place reference, and InicializaVariables
/// clears them.
/// </summary>
public class TInicializacionCUsuario
{
    public string szTokenDuenoWhisky;
    public string szTokenEscondite;
    public CBicho pEscondite;
    
    public void InicializaVariables()
    {
        szTokenDuenoWhisky = "";
        szTokenEscondite = "";
        pEscondite = null;
    }
}
