// CGestorMacrosMsb.cs
// Clase que se encarga de almacenar en memoria las definiciones de macros.

public class CGestorMacrosMsb
{
	/// <summary>
	/// True between Init and End.
	/// </summary>
	private bool m_bOk;
	//------------------------------------------
	private System.Collections.Generic.LinkedList<CDefMacroMsb> m_ListaMacros = new System.Collections.Generic.LinkedList<CDefMacroMsb>();
	//------------------------------------------
	public CGestorMacrosMsb()
	{
		m_bOk = false;
	}

	//---------------------------------------------------
	public void Dispose()
	{
		End();
	}
	//---------------------------------------------------
	public int Init()
	{
		// BorraVars recreates the list that End released, so after End, Init must run again before
		// Load.
		End();
		BorraVars();
		m_bOk = true;
		return 0;
	}

	//---------------------------------------------------
	public void End()
	{
		if (m_bOk) {
			LiberaVars();
			m_bOk = false;
		}
	}
	//---------------------------------------------------
	public bool IsOk()
	{
		return m_bOk;
	}

	//---------------------------------------------------
	//---------------------------------------------------
	public CDefMacroMsb Load(string pszFileMacro)
	{
		// Returns the cached or newly loaded definition for pszFileMacro, or null if it cannot be
		// loaded.
		CDefMacroMsb pDefMacroMsb = null;

		// Buscamos si ya está cargada.
		foreach(CDefMacroMsb pDef in m_ListaMacros) {
			// Names compare case-insensitively, and the loop runs to the end, so the last match is
			// kept.
			if (Base.stricmp(pszFileMacro, pDef.GetFileName())==0) {
				pDefMacroMsb = pDef;
			}
		}
		// Si no lo está la cargamos.
		if (pDefMacroMsb == null) {
			CDefMacroMsb pDef = new CDefMacroMsb();
			if (pDef!=null) {
				// Only definitions whose Init returns 0 are cached; for a failed file this returns
				// null and the file is tried again on the next call.
				if (pDef.Init(pszFileMacro)==0) {
					pDefMacroMsb = pDef;
					m_ListaMacros.AddLast(pDef);
				}
			}
		}

		return pDefMacroMsb;
	}

	//---------------------------------------------------
	// Private methods: Uso interno
	//---------------------------------------------------
	private void BorraVars()
	{
		if (m_ListaMacros == null) {
			m_ListaMacros = new System.Collections.Generic.LinkedList<CDefMacroMsb>();
		}
	}
	//---------------------------------------------------
	private void LiberaVars()
	{
		// Dropping the list discards every cached definition.
		m_ListaMacros = null;
	}

	//---------------------------------------------------
	//---------------------------------------------------
}
