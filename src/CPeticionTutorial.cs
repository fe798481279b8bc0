/// <summary>
/// Request that passes a tutorial name to the application manager when executed.
/// </summary>
public class CPeticionTutorial : CPeticion
{
    protected string m_pszTutorial;

    public CPeticionTutorial(string pszTutorial)
	{
		m_pszTutorial = pszTutorial;
	}

    public override void Ejecuta() { Globals.g_pGestorAplicacion.EjecutaPeticionTutorial(m_pszTutorial); }
};
