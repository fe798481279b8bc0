/*
 * Hands out sequential names per pattern. Each distinct pattern string has a record with its own
 * counter. GetName finds that record, or creates one starting at 0, then formats the pattern
 * followed by the counter padded to five digits, and increments the counter. For example, "Caja"
 * gives "Caja00000", then "Caja00001". The records are saved and restored through Serialise, so
 * numbering carries on after a load.
 */
using System.Globalization;

public class TInfoNombresAutomatico : ISavRWSerialise
{
    public CToken m_Token = new CToken();

    public int m_iNumero;

    public int Serialise(ISavRW _pRW)
    {
        // The token is written before the number, and reading relies on that same order.
        m_Token.Serialise(_pRW);
        m_iNumero = _pRW.savType(m_iNumero);
        return 0;
    }
}
public class CCreadorNombresAutomatico : ISavRWSerialise
{
    private bool m_bOk;

    private CLinkedListPtr<TInfoNombresAutomatico> m_ListaInfoNombres = new CLinkedListPtr<TInfoNombresAutomatico>();

    private CLinkedListPtrIterator<TInfoNombresAutomatico> m_TInfoNombresAutomatico_Iter = new CLinkedListPtrIterator<TInfoNombresAutomatico>();

    public CCreadorNombresAutomatico()
    {
        m_bOk = false;
    }

    public int Init()
    {
        int iError = 0;
        // iError never leaves 0, so Init always ends with m_bOk true and returns 0.
        End();
        BorraVars();
        if (iError == 0)
        {
            m_bOk = true;
        }
        else
        {
            LiberaVars();
        }
        if (!IsOk())
        {
            return 1;
        }
        return 0;
    }

    public void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    public void GetName(CToken Token, string pszPatron)
    {
        TInfoNombresAutomatico pInfo = null;
        m_TInfoNombresAutomatico_Iter.Set(m_ListaInfoNombres);
        while (!m_TInfoNombresAutomatico_Iter.IsAtEnd && pInfo == null)
        {
            TInfoNombresAutomatico pInfoActual = m_TInfoNombresAutomatico_Iter;
            // Patterns are matched by exact string comparison, so a new pattern string starts its
            // own counter at 0.
            if (Base.strcmp(pInfoActual.m_Token.GetString(), pszPatron) == 0)
            {
                pInfo = pInfoActual;
            }
            m_TInfoNombresAutomatico_Iter++;
        }
        m_TInfoNombresAutomatico_Iter.End();
        if (pInfo == null)
        {
            pInfo = new TInfoNombresAutomatico();
            pInfo.m_Token.SetString(pszPatron);
            pInfo.m_iNumero = 0;
            m_ListaInfoNombres.Inserta(pInfo);
        }
        // The invariant culture keeps digits culture-independent. D5 is only a minimum width, so
        // 100000 prints with six digits.
        string strNombre = string.Format(CultureInfo.InvariantCulture, "{0}{1:D5}", pInfo.m_Token.GetString(), pInfo.m_iNumero);
        pInfo.m_iNumero++;
        Token.SetString(strNombre);
    }

    public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        m_bOk = _pRW.savType(m_bOk);
        // The list is stored only when the creator was initialised. On reading, a false flag
        // leaves the list untouched.
        if (m_bOk)
        {
            _pRW.SavSerialiseList(m_ListaInfoNombres);
        }
        return 0;
    }

    private void BorraVars()
    {
    }

    private void LiberaVars()
    {
        m_TInfoNombresAutomatico_Iter.Set(m_ListaInfoNombres);
        while (!m_TInfoNombresAutomatico_Iter.IsAtEnd)
        {
            m_TInfoNombresAutomatico_Iter.BorraAct();
        }
        m_TInfoNombresAutomatico_Iter.End();
    }
}
