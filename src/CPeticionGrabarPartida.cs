/// <summary>
/// Request to save the game to a file.
/// </summary>
public class CPeticionGrabarPartida : CPeticion
{
    protected string m_pszFile;

    public CPeticionGrabarPartida(string pszFile)
	{
		m_pszFile = pszFile;
	}

    public override void Ejecuta()
	{
        if (Globals.g_pGestorEventos != null)
        {            
            // Save slots are marked dirty whenever the event manager exists, even if the mode is
            // not NORMAL and no save happens.
            UnitySaveData.SetSaveSlotsDirty();

            IAppWindowEventHandler.Modo ModoActual = Globals.g_pGestorEventos.GetModo();
            if (ModoActual == IAppWindowEventHandler.Modo.NORMAL)
            {
                Globals.g_pGestorAplicacion.EjecutaPeticionGrabarPartida(m_pszFile);
            }
        }
    }
};
