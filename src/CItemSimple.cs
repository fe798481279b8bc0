/*
 * Base for single-selection items. It keeps an ok flag, an active flag, a token, an item id and an
 * element id, and exposes virtual activation, deactivation and cursor hooks that receive the bicho
 * being handled. It stores no sub-interface, so subclasses look one up when they send orders.
 * Serialise stores the ok flag and, only when that flag is true, the rest.
 */
using System.Resources;
using System.Runtime.CompilerServices;

public class CItemSimple
{
    private bool m_bOk;
    protected bool m_bActivo;
    protected string m_sToken;
    protected IdItemSimple.Val m_IdItem;
    protected IdElem.Val m_IdElem;
    public CItemSimple()
    {
        m_bOk = false;
    }
    public int Init(string _pszToken, IdItemSimple.Val _IdItem, IdElem.Val _IdElem)
    {
        // Resets ids, active flag and token to their defaults first, so a rejected Init does not
        // keep old values.
        BorraVars();
        // Returns 1 unless both ids are non-null.
        if (_IdItem != IdItemSimple.Val.IT_NULO_S && _IdElem != IdElem.Val.ELEM_NULO)
        {
            m_IdItem = _IdItem;
            m_IdElem = _IdElem;
            m_sToken = _pszToken;
            m_bOk = true;
        }
        if (!m_bOk)
        {
            return 1; // error
        }
        return 0; // ok
    }
    public virtual void End()
    {
        // Unlike CItemMulti.End, this checks m_bOk itself, so a second End does nothing.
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
    public bool CompruebaEstasActivo()
    {
        return m_bActivo;
    }
    public virtual void IniciaActivacion(CBicho pBichoManejable)
    {
    }
    public virtual void Desactiva(CBicho pBichoManejable)
    {
    }
    public virtual CLS.Val GetCursorLogico()
    {
        return CLS.Val.CUR_FLECHA_S;
    }
    public IdItemSimple.Val GetIdItem()
    {
        return m_IdItem;
    }
    public IdElem.Val GetIdElem()
    {
        return m_IdElem;
    }
    public string GetTokenString()
    {
        return m_sToken;
    }
    public virtual int Serialise(ISavRW _pRW)
    {
        int nError = 0;
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        // With m_bOk false, a read leaves the fields as BorraVars set them.
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_bActivo = _pRW.savType(m_bActivo);
            m_sToken = _pRW.savStandardSerialise(m_sToken);
            // Both ids are stored as bytes after the token.
            m_IdItem = (IdItemSimple.Val)_pRW.savType((byte)m_IdItem);
            m_IdElem = (IdElem.Val)_pRW.savType((byte)m_IdElem);
        }
        return nError;
    }
    private void BorraVars()
    {
        m_IdItem = IdItemSimple.Val.IT_NULO_S;
        m_IdElem = IdElem.Val.ELEM_NULO;
        m_bActivo = false;
        m_sToken = "";
    }
    private void LiberaVars()
    { }
}
