// CGestorCMsb.cs : Version mejorada de CGestorGestorMsb ya que este ultimo
// no parece más que un apaño.
// No es un gestor general de cualquier msb, sino que está especializado
// en la carga de los tipos CMsbxxx. Las listas se cargan con CList.
// Los demás tipos de datos que sea necesario cargar deben cargarse con una
// carga especializada.
using System;

public class CGestorCMsb
{
	private bool m_bOk;
	//----------------
	public const int MAXMSBLOAD = 5;
	/// <summary>
	/// Fixed table of loaded infos in which a null slot is free. The Load methods fill it,
	/// UnLoadMsb empties slots and GetInfoCMsb searches it.
	/// </summary>
	private CInfoCMsb[] m_TablaMsbLoad = new CInfoCMsb[MAXMSBLOAD];	// CMsbs en memoria.
	/// <summary>
	/// Cache of the last info GetInfoCMsb returned, so repeated lookups for CMsbs of the same info
	/// skip the table scan; SacaInfoMsb clears it when that info is unloaded.
	/// </summary>
	private CInfoCMsb m_pLastFound;
	//-------------------------------------------------------------------
	public CGestorCMsb()
	{
		m_bOk = false;
	}

	//-------------------------------------------------------------------
	public void Dispose()
	{
		End();
	}
	//-------------------------------------------------------------------
	public int Init()
	{
		// Nothing here can fail, so Init always ends with m_bOk true and returns 0.
		int iRes = 0;

		End();
		BorraVars();

		if (iRes == 0) {
			m_bOk = true;
		} else {
			LiberaVars();
		}

		if (!IsOk()) {
			return 1;
		}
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
	// Private methods: Uso interno
	//---------------------------------------------------
	private void BorraVars()
	{
		// Empties every slot and the cache; infos loaded earlier are no longer reachable through
		// this object.
		m_pLastFound = null;
		for (int i=0; i<MAXMSBLOAD; i++) {
			m_TablaMsbLoad[i] = null;
		}
	}
	//---------------------------------------------------
	private void LiberaVars()
	{
	}

	//---------------------------------------------------
	// Internal methos to load CMsb's (all the classes that don't require special load):
	// CMsbIndex, CMsbValue, CMsbTagged
	public CMsb CargarMsbText(CTokenizer pTokenizer, CGestorMacrosMsb pGestorMacrosMsb)
	{
		CMsb pMsb = null;
		int nextToken;

		// The next token is only peeked, so the chosen CMsb's Init or the macro parameter parser
		// still reads it.
		nextToken = pTokenizer.PeekToken();
		bool tryToLoadMacro = false;
		// The token value picks the CMsb type; any value not listed leaves pMsb null and the
		// method returns null.
		switch(nextToken) {
			case 0: pMsb = new CMsbIndex(); break;
			case 5: pMsb = new CMsbValue(); break;
			case 2: pMsb = new CMsbTagged(); break;
			// Macro.
			case 7: tryToLoadMacro = true; break;
			default: break;
		}
		// A CMsb whose Init returns nonzero is discarded and null is returned.
		if (pMsb != null) {
			if (pMsb.Init(pTokenizer, pGestorMacrosMsb)!=0) {
				pMsb = null;
			}
		}
		// In the macro case the result is whatever the expanded macro text loads as.
		if (tryToLoadMacro) {
			pMsb = CargarMsbMacroText(pTokenizer, pGestorMacrosMsb);
		}
		return pMsb;
	}
	//----------------------------------------------
	private CMsb CargarMsbMacroText(CTokenizer pTokenizer, CGestorMacrosMsb pGestorMacrosMsb)
	{
		CMsb pMsb = null;
		CInfoParamMacroMsb pParamsMacro = new CInfoParamMacroMsb();
		if (pParamsMacro != null) {
			if (pParamsMacro.Init(pTokenizer) != 0) {
				pParamsMacro = null;
			} else {
				// Definitions are looked up and cached through pGestorMacrosMsb, so it must not be
				// null on this path.
				CDefMacroMsb pDefMacroMsb = pGestorMacrosMsb.Load(pParamsMacro.GetFileMacro());
				if (pDefMacroMsb != null) {
					CCadenaDinamica pCadenaDinamica = new CCadenaDinamica();
					// Expand writes the macro body with this call's parameters into
					// pCadenaDinamica; a nonzero return leaves pMsb null.
					if (pDefMacroMsb.Expand(pCadenaDinamica, pParamsMacro) == 0) {
						CTokenizer pTokenizerMacro = new CTokenizer();
						pTokenizerMacro.Init(pCadenaDinamica.GetCadena(), false);
						// Because this goes back through CargarMsbText, an expansion may itself
						// start with another macro.
						pMsb = CargarMsbText(pTokenizerMacro, pGestorMacrosMsb);		// Carga.
					}
				}
			}
			pParamsMacro = null;
		}
		return pMsb;
	}

	//---------------------------------------------------
	// Cargas tratadas como caso especial
	public CInfoCMsb LoadMsbDesdeCadena(ByteBuffer aBuffer, CGestorMacrosMsb pGestorMacrosMsb = null)
	{
		// Treats the buffer as text, with no format check as in LoadMsbDesdeFichero.
		CInfoCMsbText pInfoCMsb = new CInfoCMsbText();
		pInfoCMsb.Init(aBuffer, pGestorMacrosMsb);
		if(!pInfoCMsb.IsOk()) {
			pInfoCMsb = null;
		}
		if(pInfoCMsb!=null) {
			InsertaInfoMsb(pInfoCMsb);
		}
		return pInfoCMsb;
	}
	//----------------------------------------------
	// Metodo de carga generico: Cualquier tipo (bin,txt,comprimido...)
	public CInfoCMsb LoadMsbDesdeFichero(string pszFile, CSistemaFicheros.TTipoAcceso tipoAcceso = CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE, CGestorMacrosMsb pGestorMacrosMsb = null)
	{
		// Reads the whole file into memory and lets the buffer overload detect the format.
		ByteBuffer szFileMemory = CSistemaFicheros.CargaFicheroAscii(pszFile, tipoAcceso);
		return LoadMsbDesdeFichero(szFileMemory, tipoAcceso, pGestorMacrosMsb);
	}
	//----------------------------------------------
	public CInfoCMsb LoadMsbDesdeFichero(ByteBuffer szFileMemory, CSistemaFicheros.TTipoAcceso tipoAcceso = CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE, CGestorMacrosMsb pGestorMacrosMsb = null)
	{
		CInfoCMsb pInfoCMsb = null;

		// An empty buffer yields null.
		if(szFileMemory.GetSize()>0) {
			// The first four bytes, read as a U32 and converted by Base.Fli2Str, are compared with
			// "BMSB": a match selects the binary loader, and anything else is parsed as text.
			if(Base.strcmp(Base.Fli2Str(szFileMemory.FetchU32(0)), "BMSB")!=0) {
				// En este caso le pasamos en dos parametros el puntero al handle de memoria y la
				// longitud del fichero.
				CInfoCMsbText pText = new CInfoCMsbText();
				pText.Init(szFileMemory, pGestorMacrosMsb);
				pInfoCMsb = pText;
			}else{
				CInfoCMsbBin pBin = new CInfoCMsbBin();
				pBin.Init(szFileMemory);
				pInfoCMsb = pBin;
			}
		}

		// Failed loads are neither stored nor returned.
		if(pInfoCMsb!=null && !pInfoCMsb.IsOk()) {
			pInfoCMsb = null;
		}
		// If all MAXMSBLOAD slots are taken, the info is still returned but not stored, so
		// GetInfoCMsb will not find it.
		if(pInfoCMsb!=null) {
			InsertaInfoMsb(pInfoCMsb);
		}
		return pInfoCMsb;
	}

	//----------------------------------------------
	public void UnLoadMsb(CInfoCMsb pInfoCmsb)
	{
		if (pInfoCmsb != null) {
			SacaInfoMsb(pInfoCmsb);
			pInfoCmsb = null;
		}
	}

	//---------------------------------------------------
	public CInfoCMsb GetInfoCMsb(CMsb pMsb)
	{
		CInfoCMsb pInfo = null;

		// Uses the cache when it owns pMsb; otherwise scans the table.
		if ((m_pLastFound == null) || ((m_pLastFound != null) && (!m_pLastFound.IsYours(pMsb)))) {
			// The scan stops at the first info whose IsYours accepts pMsb.
			for (int i=0; (i<MAXMSBLOAD) && (pInfo == null); i++) {
				if (m_TablaMsbLoad[i] != null) {
					if (m_TablaMsbLoad[i].IsYours(pMsb)) {
						pInfo = m_TablaMsbLoad[i];
					}
				}
			}
			// The cache is overwritten, even with null when no info owns pMsb.
			m_pLastFound = pInfo;
		} else {
			pInfo = m_pLastFound;
		}
		return pInfo;
	}
	//-------------------------------------------------------------------
	private void InsertaInfoMsb(CInfoCMsb pInfo)
	{
		bool bInsertado = false;
		// The first free slot wins.
		for (int i=0; (i<MAXMSBLOAD) && (!bInsertado); i++) {
			if (m_TablaMsbLoad[i] == null) {
				m_TablaMsbLoad[i] = pInfo;
				bInsertado = true;
			}
		}
	}
	//-------------------------------------------------------------------
	private void SacaInfoMsb(CInfoCMsb pInfo)
	{
		bool bSacado = false;
		for (int i=0; (i<MAXMSBLOAD) && (!bSacado); i++) {
			// Matching is by reference, and only the first matching slot is cleared.
			if(m_TablaMsbLoad[i] == pInfo) {
				m_TablaMsbLoad[i] = null;
				bSacado = true;
			}
		}
		// Clearing the cache keeps GetInfoCMsb from returning an info that was unloaded.
		if (pInfo == m_pLastFound) {
			m_pLastFound = null;
		}
	}
}
