/// <summary>
/// Request to show a briefing from a file and then return to the given mode; it counts as priority
/// through check B.
/// </summary>
public class CPeticionBriefing : CPeticion
{
    protected string m_pszFile;
    protected CGestorAplicacion.TModo m_ModoRetorno;

    public CPeticionBriefing(string pszFile, CGestorAplicacion.TModo ModoRetorno)
	{
		m_pszFile = pszFile;
		m_ModoRetorno = ModoRetorno;
	}

    public override void Ejecuta() { Globals.g_pGestorAplicacion.EjecutaPeticionBriefing(m_pszFile, m_ModoRetorno, false); }
	public override bool EsPrioritariaB() { return (true); }
};
