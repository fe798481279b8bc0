/// <summary>
/// Request that passes a notice kind and its message text to the application manager when executed.
/// </summary>
public class CPeticionAvisoIntendencia : CPeticion
{
    protected IdAvisoIntendencia m_Aviso;
    protected string m_pszMsg;

    public CPeticionAvisoIntendencia(IdAvisoIntendencia Aviso, string pszMsg)
	{
		m_Aviso = Aviso;
		m_pszMsg = pszMsg;
	}

    public override void Ejecuta() { Globals.g_pGestorAplicacion.EjecutaPeticionAvisoIntendencia(m_Aviso, m_pszMsg); }
};
