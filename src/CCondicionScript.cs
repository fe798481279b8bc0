/// <summary>
/// Evaluates a relational expression with one or two operands, read from a message block, against a
/// variable set. Init parses the operands and the operator once. On each call GetDato re-reads the
/// operands from the given variable set and writes the outcome into a single result object that the
/// condition owns and returns.
/// </summary>
public class CCondicionScript
{
    public CCondicionScript()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Two entries are read as operator then operand, and three as operand, operator, operand; the
    /// operator reader is told its position (1 or 2). The second operand expects the first
    /// operand's current type. Any other entry count, or a null block, parses nothing, returns 0
    /// and leaves the condition OK.
    /// </summary>
    public int Init(TTipoDatoScript TipoADevolver,
                    CMsb pMsb,
                    CCjtoVarScript pCjtoVar,
                    string pszScript,
                    string pszGrupo,
                    uint nLinea)
    {
        End();
        BorraVars();
        int iRes = 0;
        m_TipoADevolver = TipoADevolver;
        m_pDatoScript = new CDatoScript();

        if (pMsb != null)
            switch (pMsb.GetNumIndexed())
            {
                default:
                    break;
                case 2:
                    iRes = Operadores.LeerOperadorDesdeMsb(pMsb.GetByIndex(0), ref m_Operador, 1, pszScript, pszGrupo, nLinea);
                    if (iRes != 0)
                        break;
                    iRes = TParScript.LeerParScriptDesdeMsb(pMsb.GetByIndex(1), ref m_pPar1, TTipoDatoScript.TDS_OBTENER_TIPO, pCjtoVar, pszScript, pszGrupo, nLinea, null);
                    break;
                case 3:
                    iRes = TParScript.LeerParScriptDesdeMsb(pMsb.GetByIndex(0), ref m_pPar1, TTipoDatoScript.TDS_OBTENER_TIPO, pCjtoVar, pszScript, pszGrupo, nLinea, null);
                    if (iRes == 0)
                        iRes = Operadores.LeerOperadorDesdeMsb(pMsb.GetByIndex(1), ref m_Operador, 2, pszScript, pszGrupo, nLinea);
                    if (iRes == 0)
                        iRes = TParScript.LeerParScriptDesdeMsb(pMsb.GetByIndex(2), ref m_pPar2, m_pPar1.GetDato(pCjtoVar).GetTipo(), pCjtoVar, pszScript, pszGrupo, nLinea, null);
                    break;
            }

        m_bOk = (iRes == 0);
        return iRes;
    }
    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk() => m_bOk;

    // Comprueba si las primeras palabras del msb son una condición
    // inicial.
    public static bool EsUnaCondicion(CMsb pMsb)
    {
        bool bEsUna = false;
        if (pMsb != null)
            switch ((uint)pMsb.GetNumIndexed())
            {
                case 2:
                    bEsUna = Operadores.EsUnOperador(pMsb.GetByIndex(0));
                    break;
                case 3:
                    bEsUna = Operadores.EsUnOperador(pMsb.GetByIndex(1));
                    break;
            }

        return bEsUna;
    }
    public static bool PuedeDevolverTipo(TTipoDatoScript Tipo)
    {
        if (Tipo == TTipoDatoScript.TDS_BOOL)
            return true;

        return false;
    }

    /// <summary>
    /// Recomputes on every call and returns the same object each time, so a reference kept by a
    /// caller is overwritten by the next evaluation.
    /// </summary>
    public CDatoScript GetDato(CCjtoVarScript pCjtoVar)
    {
        CalcularDatoResultado(pCjtoVar);
        return m_pDatoScript;
    }

    public int PostCargaBichos()
    {
        int iRes = 0;
        // The second operand is processed only when it exists and the first one succeeded.
        iRes = m_pPar1.PostCargaBichos();
        if (iRes == 0 && m_pPar2 != null)
            iRes = m_pPar2.PostCargaBichos();

        return iRes;
    }

    void BorraVars()
    {
        m_pPar1 = null;
        m_pPar2 = null;
        m_Operador = TOperadorRel.OPR_INDEFINIDO;
        m_TipoADevolver = TTipoDatoScript.TDS_INDEFINIDO;
        m_pDatoScript = null;
    }

    void LiberaVars()
    {
        m_pPar1 = null;
        m_pPar2 = null;
        m_pDatoScript = null;
    }

    void CalcularDatoResultado(CCjtoVarScript pCjtoVar)
    {
        // The result is re-initialised to the declared return type before each computation. pDato2
        // stays null for the single-operand form.
        m_pDatoScript.Init(m_TipoADevolver);
        var pDato1 = m_pPar1.GetDato(pCjtoVar);
        CDatoScript pDato2 = null;
        if (m_pPar2 != null)
            pDato2 = m_pPar2.GetDato(pCjtoVar);

        m_pDatoScript.CalcularConOperador(pDato1, m_Operador, pDato2);
    }

    bool m_bOk;

    TParScript m_pPar1;
    TParScript m_pPar2;
    TOperadorRel m_Operador;    // Es para calcular el valor devuelto por la condición.
    TTipoDatoScript m_TipoADevolver;
    CDatoScript m_pDatoScript;  // Guarda el valor del result.
}
