/*
 * Turns tokenizer input into three kinds of script value: an ordered list of values (CMsbIndex), a
 * set of named values looked up by tag (CMsbTagged), and a single scalar kept as text (CMsbValue).
 * Each type's Init runs the base CMsbText.Init first and parses only when that returns 0. Nested
 * elements are loaded through Globals.g_pGestorCMsb.CargarMsbText, so lists and tagged sets can
 * contain each other. ConvierteACadena writes each structure back out as text, recursing into
 * children.
 */
using System;
using System.Collections.Generic;

public class CMsbIndex : CMsbText
{
    /// <summary>
    /// Filled only when Parser succeeds; stays null for an empty list, and then
    /// m_iNumElemTablaMsbIndex is 0.
    /// </summary>
    CMsb[]	m_papmsbTablaElemMsbIndex	= null;		// Table of CMsbText
    int			m_iNumElemTablaMsbIndex		= 0;		// Size of Array of CMsbText

    /// <summary>
    /// Returns 0 whatever Parser reports; a parse that fails leaves the element count at 0, so the
    /// object looks like an empty list.
    /// </summary>
    public override int Init(CTokenizer pTokenizer, CGestorMacrosMsb pGestorMacrosMsb = null)
    {
        if (base.Init(pTokenizer, pGestorMacrosMsb) == 0 ) {
            Parser(pTokenizer, pGestorMacrosMsb);
        }

        return 0;
    }
    /// <summary>
    /// An index at or past the count gives null rather than an exception, e.g. index 3 on a
    /// 3-element list returns null.
    /// </summary>
    public override CMsb GetByIndex(int iIndex)
    {
        CMsb pRet = null;
        if (iIndex < m_iNumElemTablaMsbIndex) {
            pRet = m_papmsbTablaElemMsbIndex[iIndex];
        }
        return pRet;
    }
    public override int GetNumIndexed() { return m_iNumElemTablaMsbIndex; }
    /// <summary>
    /// Writes "( ", then each element's own text, then ") "; null slots are skipped.
    /// </summary>
    public override void ConvierteACadena(CCadenaDinamica _pRetCadena)
    {
        _pRetCadena.InsertaCad("( ");
        for (int i = 0; i < m_iNumElemTablaMsbIndex; i++) {
            if (m_papmsbTablaElemMsbIndex[i] != null) {
                m_papmsbTablaElemMsbIndex[i].ConvierteACadena(_pRetCadena);
            }
        }
        _pRetCadena.InsertaCad(") ");
    }
    /// <summary>
    /// Reads an opening token that must give status 0, loads elements until a peek gives status 1,
    /// 6 or 11, then reads a closing token that must give status 1. Returns 0 on success and 1 on
    /// any failure.
    /// </summary>
    int Parser(CTokenizer pTokenizer, CGestorMacrosMsb pGestorMacrosMsb = null) {
        int iRet = 0;
        string sToken = "";
        int iStatus = pTokenizer.ReadToken(ref sToken, 2u);
        if (iStatus == 0) {
            LinkedList<CMsb> listaMsb = new LinkedList<CMsb>();
            iStatus = pTokenizer.PeekToken();
            while ((iStatus != 1) &&
                    (iStatus != 6) &&
                    (iStatus != 11) &&
                    (iRet == 0)) {
                // Each element is parsed recursively and may itself be an index, tagged set or
                // value.
                CMsb pMsb = Globals.g_pGestorCMsb.CargarMsbText(pTokenizer, pGestorMacrosMsb);
                if (pMsb != null)
                    listaMsb.AddLast(pMsb);
                else
                    iRet = 1;

                // Peeking rather than reading leaves the next token in place for CargarMsbText or
                // for the closing read.
                iStatus = pTokenizer.PeekToken();
            }

            iStatus = pTokenizer.ReadToken(ref sToken, 2u);
            if (iRet == 0) {
                if (iStatus != 1)
                    iRet = 1;
            }

            // Elements are gathered in a linked list first because the count is unknown until the
            // closing token; the array is sized only once parsing has succeeded.
            if (iRet == 0) {
                m_iNumElemTablaMsbIndex = listaMsb.Count;
                if (m_iNumElemTablaMsbIndex > 0)
                    m_papmsbTablaElemMsbIndex = new CMsb[m_iNumElemTablaMsbIndex];
            }

            int tMsbi = 0;
            foreach (CMsb pMsb in listaMsb)
            {
                if (iRet == 0)
                    m_papmsbTablaElemMsbIndex[tMsbi++] = pMsb;
            }

        }
        else {
            iRet = 1;
        }
        return iRet;
    }


};

/// <summary>
/// Named children parsed from the tokenizer, kept in insertion order.
/// </summary>
public class CMsbTagged : CMsbText
{
    private class TElemMsbTagged {
        public string m_pacTag;	// Nombre
        public CMsb m_pValor;		// Lo que apuntaba el Tagged al cargar
    };

    /// <summary>
    /// Tags must be unique; InsertElem rejects a repeat, and FindKey scans this list in order.
    /// </summary>
    LinkedList<TElemMsbTagged> m_ListaElemMsbTagged = new LinkedList<TElemMsbTagged>();

    public override int Init(CTokenizer pTokenizer, CGestorMacrosMsb pGestorMacrosMsb = null)
    {
        if (base.Init(pTokenizer, pGestorMacrosMsb) == 0) {
            Parser(pTokenizer, pGestorMacrosMsb);
        }

        return 0;
    }
    /// <summary>
    /// Linear search with string value equality; returns null when no tag matches.
    /// </summary>
    public override CMsb FindKey(string pszTag)
    {
        foreach (TElemMsbTagged pTag in m_ListaElemMsbTagged)
        {
            if (object.Equals(pTag.m_pacTag, pszTag))
                return pTag.m_pValor;
        }
        return null;
    }
    /// <summary>
    /// Writes "[ ", then ".tag value" for each entry in insertion order, then "] ".
    /// </summary>
    public override void ConvierteACadena(CCadenaDinamica _pRetCadena)
    {
        _pRetCadena.InsertaCad("[ ");

        foreach (TElemMsbTagged pTag in m_ListaElemMsbTagged)
        {
            _pRetCadena.InsertaChar('.');
            _pRetCadena.InsertaCad(pTag.m_pacTag);
            _pRetCadena.InsertaChar(' ');
            pTag.m_pValor.ConvierteACadena(_pRetCadena);
        }

        _pRetCadena.InsertaCad("] ");
    }
    /// <summary>
    /// Returns 1 without adding anything when the tag is already present, and 0 otherwise.
    /// </summary>
    int InsertElem(string pszTag, CMsb pValor) {
        int iRet = 0;

        if (FindKey(pszTag) == null) {
            TElemMsbTagged pNuevoElem = new TElemMsbTagged();
            if (m_ListaElemMsbTagged.AddLast(pNuevoElem) != null) {
                pNuevoElem.m_pacTag = pszTag;
                pNuevoElem.m_pValor = pValor;
            }
            else {
                pNuevoElem = null;
            }
        }
        else {
            iRet = 1;
        }

        return iRet;
    }
    /// <summary>
    /// Expects a token with status 2, then repeated pairs of a tag token with status 4 and a value,
    /// and finally a token with status 3. Returns 1 on a missing or duplicate tag or a failed
    /// value, and entries inserted before that point stay in the list.
    /// </summary>
    int Parser(CTokenizer pTokenizer, CGestorMacrosMsb pGestorMacrosMsb = null) {
        int iRet = 0;

        string sToken = "";
        int iStatus = pTokenizer.ReadToken(ref sToken, 2u);
        if (iStatus == 2) {
            iStatus = pTokenizer.ReadToken(ref sToken, 2u);
            while (iStatus != 11 && iStatus == 4 && iRet == 0)
            {
                CMsb pMsb = Globals.g_pGestorCMsb.CargarMsbText(pTokenizer, pGestorMacrosMsb);
                if (pMsb != null)
                {
                    // A repeated tag stops the whole parse instead of overwriting the earlier
                    // value.
                    if (InsertElem(sToken, pMsb) != 0)
                    {
                        iRet = 1;
                        pMsb = null;
                    }
                }
                else
                {
                    iRet = 1;
                }

                if (iRet == 0)
                    iStatus = pTokenizer.ReadToken(ref sToken, 2u);
            }

            if (iRet == 0) {
                if (iStatus != 3) {
                    iRet = 1;
                }
            }

        }
        else {
            iRet = 1;
        }

        return iRet;
    }
};
public class CMsbValue : CMsbText
{
    string m_pacValor	= null;		// Value

    public override int Init(CTokenizer pTokenizer, CGestorMacrosMsb pGestorMacrosMsb = null)
    {
        if (base.Init(pTokenizer, pGestorMacrosMsb) == 0)
        {
            string sToken = "";
            // Only a token with status 5 is stored; for anything else m_pacValor stays null.
            if (pTokenizer.ReadToken(ref sToken, 2u) == 5)
            {
                m_pacValor = sToken;
            }
        }

        return 0;
    }
    /// <summary>
    /// Drops a trailing f or F before parsing with invariant culture, so "2.5f" gives 2.5 whatever
    /// the thread culture is.
    /// </summary>
    public override float GetFloat()
    {
        string szValor = m_pacValor;
        if (szValor.Length > 0)
        {
            if (szValor[szValor.Length - 1] == 'f' || szValor[szValor.Length - 1] == 'F')
                szValor = szValor.Substring(0, szValor.Length - 1);
        }
        return (float)Convert.ToDouble(szValor, System.Globalization.CultureInfo.InvariantCulture);
    }
    public override int GetInt()
    {
        // Convert.ToInt32 on a string uses the current culture, gives 0 for null and throws on
        // text that is not an integer.
        return Convert.ToInt32(m_pacValor);
    }
    public override string GetStr()
    {
        return m_pacValor;
    }
    /// <summary>
    /// Any nonzero integer text gives true, e.g. "2" or "-1"; "0" gives false.
    /// </summary>
    public override bool GetBool() {
        if (Convert.ToInt32(m_pacValor) != 0)
            return true;
        return false;
    }
    public override void GetToken(ref CToken Token)
    {
        Token.SetString(m_pacValor);
    }
    public override void ConvierteACadena(CCadenaDinamica _pRetCadena)
    {
        _pRetCadena.InsertaCad(m_pacValor);
        _pRetCadena.InsertaChar(' ');
    }
};
