/// <summary>
/// Request to start a mission from a directory and a file, either fully or only as a preview.
/// </summary>
public class CPeticionArrancarMision : CPeticion
{
    protected string m_pszFile;
    protected string m_pszDirectorio;
    protected bool m_bSoloPreview;

    public CPeticionArrancarMision(string pszDirectorio, string pszFile, bool bSoloPreview = false)
	{
		m_pszFile = pszFile;
		m_pszDirectorio = pszDirectorio;
		m_bSoloPreview = bSoloPreview;
	}

    /// <summary>
    /// The manager receives the directory, the file, false, and then the preview flag.
    /// </summary>
    public override void Ejecuta() { Globals.g_pGestorAplicacion.EjecutaPeticionArrancarMision(m_pszDirectorio, m_pszFile, false, m_bSoloPreview); }
};
