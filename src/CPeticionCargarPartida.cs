/// <summary>
/// Request to load a saved game from a file.
/// </summary>
public class CPeticionCargarPartida : CPeticion
{
    protected string m_pszFile;

    public CPeticionCargarPartida(string pszFile)
	{
		m_pszFile = pszFile;
	}

    /// <summary>
    /// The load runs only when the event manager exists and is in NORMAL mode; otherwise this call
    /// does nothing.
    /// </summary>
    public override void Ejecuta()
	{
        if (Globals.g_pGestorEventos != null)
        {
            IAppWindowEventHandler.Modo ModoActual = Globals.g_pGestorEventos.GetModo();
            if (ModoActual == IAppWindowEventHandler.Modo.NORMAL)
            {
                Globals.g_pGestorAplicacion.EjecutaPeticionCargarPartida(m_pszFile);
            }
        }
    }
};
