// CGenMsb.cs
// Clase para la generación de ficheros msb (desde c)
// Mediante esta clase se pueden generar msbs en memoria.

public class CGenMsb
{
	/// <summary>
	/// Cap on nesting depth: IncNivel stops counting one below this, so indentation never exceeds
	/// 255 levels.
	/// </summary>
	public const int MAX_NIVELES_ANIDACION = 256;
	/// <summary>
	/// Spaces that AddIndent writes for each nesting level.
	/// </summary>
	public const int CANT_ESPACIOS_TAB = 2;

	public const int TPN_TOKENS = 0;
	public const int TPN_LISTA = 1;
	public const int TPN_INDIFERENTE = 2;

	/// <summary>
	/// Block kinds for AddKeyToken; any other value passed there opens no block.
	/// </summary>
	public const int TPN_CORCHETE = 0;
	public const int TPN_PARENTESIS = 1;


	/// <summary>
	/// Set by Init and cleared by End; End only empties the buffer while this is true.
	/// </summary>
	private bool m_bOk;

	/// <summary>
	/// Current depth, kept between 0 and MAX_NIVELES_ANIDACION-1 and multiplied by
	/// CANT_ESPACIOS_TAB to get each line's leading spaces.
	/// </summary>
	private int m_uNivelAct;		// Indica el nivel de anidación activo.
	private string m_pszBuf;			// Cadena de memoria que retiene la secuencia msb en memoria

	
	//-------------------------------------------------------------
	public CGenMsb()
	{
		m_bOk = false;
	}

	//-------------------------------------------------------------
	public void Dispose()
	{
		End();
	}

	//-------------------------------------------------------------
	public int Init()
	{
		int iRes = 0;

		// Going through End first lets Init be called again to start a new document, discarding
		// any text built so far.
		End();
		BorraVars();

		m_pszBuf = "";

		m_bOk = iRes == 0;

		return iRes;
	}
	//-------------------------------------------------------------
	public void End()
	{
		if (IsOk()) {
			LiberaVars();
			m_bOk = false;
		}
	}

	//-------------------------------------------------------------
	public bool IsOk() { return m_bOk; }

	//-------------------------------------------------------------
	public void AbrirCorchete()
	{
		// The bracket is written at the current depth and the depth is raised afterwards, so the
		// block's contents are indented one level deeper.
		AddIndent();
		AddBuf_crlf("[");
		// Acciones adicionales.
		IncNivel(TPN_CORCHETE);
	}
	//-------------------------------------------------------------
	public void CerrarCorchete()
	{
		// Acciones adicionales.
		DecNivel(TPN_CORCHETE);
		// The depth is lowered before writing, so the closing bracket lines up with its opening
		// one.
		AddIndent();
		AddBuf_crlf("]");
	}
	//-------------------------------------------------------------
	public void AbrirParentesis()
	{
		AddIndent();
		AddBuf_crlf("(");
		// Acciones adicionales.
		IncNivel(TPN_PARENTESIS);
	}
	//-------------------------------------------------------------
	public void CerrarParentesis()
	{
		// Acciones adicionales.
		DecNivel(TPN_PARENTESIS);
		AddIndent();
		AddBuf_crlf(")");
	}
	//-------------------------------------------------------------
	public void AddValInt(int iVal, string pszToken = "")
	{
		// Invariant culture keeps the output independent of the machine's locale, e.g.
		// AddValFloat(1.5f, ...) writes "1.5" and not "1,5".
		string szNum = iVal.ToString(System.Globalization.CultureInfo.InvariantCulture);
		AddValStr(szNum, pszToken);
	}
	//-------------------------------------------------------------
	public void AddValBool(bool bVal, string pszToken)
	{
		// Booleans are written as the integers 1 and 0.
		int iVal = bVal ? 1 : 0;
		string szNum = iVal.ToString(System.Globalization.CultureInfo.InvariantCulture);
		AddValStr(szNum, pszToken);
	}
	//-------------------------------------------------------------
	public void AddValFloat(float fVal, string pszToken)
	{
		string szNum = fVal.ToString(System.Globalization.CultureInfo.InvariantCulture);
		AddValStr(szNum, pszToken);
	}
	//-------------------------------------------------------------
	public void AddValStr(string pszVal, string pszToken = "")
	{
		AddIndent();
		// With a token the line becomes ".token value"; e.g. AddValStr("3", "width") at depth 1
		// writes two spaces, then ".width 3" and CRLF. With an empty token only the value is
		// written.
		if (pszToken.Length > 0) {
			AddBuf(".");
			AddBuf(pszToken);
			AddBuf(" ");
		}
		AddBuf_crlf(pszVal);
	}
	//-------------------------------------------------------------
	public void AddValStr_Comillas(string pszVal, string pszToken)
	{
		// Quotes are added around the value as it is given.
		string szCad = "\"";
		szCad += pszVal;
		szCad += "\"";
		AddValStr(szCad, pszToken);
	}
	//-------------------------------------------------------------
	public void AddKeyToken(string pszToken, int uTipoBloque = TPN_CORCHETE)
	{
		// Añadir el indentado.
		AddIndent();
		// Añadir el token.
		AddBuf(".");
		// The token line goes at the current depth, and the opened block then raises the depth for
		// the lines that follow; the caller closes it with the matching Cerrar method.
		AddBuf_crlf(pszToken);
		// Abrir subbloque.
		switch (uTipoBloque) {
			case TPN_CORCHETE: AbrirCorchete(); break;
			case TPN_PARENTESIS: AbrirParentesis(); break;
		}
	}
	//-------------------------------------------------------------
	public string GetStrTodoElBuf()
	{
		// Text accumulated since Init; empty after End.
		return m_pszBuf;
	}

	//-------------------------------------------------------------
	// Private methods: Uso interno
	//-------------------------------------------------------------
	private void BorraVars()
	{
		m_pszBuf = "";
		m_uNivelAct = 0;
	}
	//-------------------------------------------------------------
	private void LiberaVars()
	{
		m_pszBuf = "";
	}
	//-------------------------------------------------------------
	private void IncNivel(int uTipo)
	{
		// Once the depth reaches MAX_NIVELES_ANIDACION-1, further opens leave it unchanged.
		if (m_uNivelAct < MAX_NIVELES_ANIDACION-1) {
			m_uNivelAct++;
		}
	}
	//-------------------------------------------------------------
	private void DecNivel(int uTipo)
	{
		// The depth never goes below zero, so an extra close leaves it at 0.
		if (m_uNivelAct > 0) {
			m_uNivelAct--;
		}
	}
	//-------------------------------------------------------------
	private void AddIndent()
	{
		// E.g. depth 3 gives 6 spaces; depth 0 adds nothing.
		AddBuf(" ", m_uNivelAct*CANT_ESPACIOS_TAB);
	}
	//-------------------------------------------------------------
	private void AddBuf(string pszLit, int aNumRepeats = 1)
	{
		// Appends pszLit aNumRepeats times; a count of zero or less adds nothing.
		for (int i=0; i<aNumRepeats; i++) {
			m_pszBuf += pszLit;
		}
	}
	//-------------------------------------------------------------
	private void AddBuf_crlf(string pszLit)
	{
		// Every line ends with CRLF.
		AddBuf(pszLit);
		AddBuf("\r\n");
	}
	//----------------------------------------------
}
