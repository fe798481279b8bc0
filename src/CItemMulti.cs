/// <summary>
/// Base for items used while several bichos are selected. It holds an ok flag, an active flag, a
/// token, an item id, an element id and the sub-interface that orders are sent through. Init
/// accepts the values only when neither id is null. The virtual IniciaActivacion, Desactiva and
/// GetCursorLogico are overridden by the concrete items. SavEx serialises through the virtual
/// Serialise and then reattaches the sub-interface, which is not part of the saved data.
/// </summary>
public class CItemMulti
{
    private bool m_bOk;
    /// <summary>
    /// Set and cleared by subclasses; Serialise stores it only when m_bOk is true.
    /// </summary>
    protected bool m_bActivo;
    protected string m_sToken;
    protected CSubInterfaz m_pSubInterfazMulti;
    protected IdItemMulti.Val m_IdItem;
    protected IdElem.Val m_IdElem;
    public CItemMulti()
    {
        m_bOk = false;
    }
    public int Init(CSubInterfaz _pSubInterfazMulti, string _pszToken, IdItemMulti.Val _IdItem, IdElem.Val _IdElem)
    {
        BorraVars();
        // Both ids must be non-null; for example IT_NULO_M with a valid element id makes Init
        // return 1.
        if (_IdItem != IdItemMulti.Val.IT_NULO_M && _IdElem != IdElem.Val.ELEM_NULO)
        {
            m_bOk = true;
            m_pSubInterfazMulti = _pSubInterfazMulti;
            m_IdItem = _IdItem;
            m_IdElem = _IdElem;
            m_sToken = _pszToken;
        }
        if (!m_bOk)
        {
            return 1; // error
        }
        return 0; // ok
    }
    public virtual void End()
    {
        // Clears m_bOk without checking it; the subclasses guard this call with IsOk.
        LiberaVars();
        m_bOk = false;
    }
    public bool IsOk()
    {
        return m_bOk;
    }
    public bool CompruebaEstasActivo()
    {
        return m_bActivo;
    }
    public virtual void IniciaActivacion()
    {
    }
    public virtual void Desactiva()
    {
    }
    public virtual CLM.Val GetCursorLogico()
    {
        // Default cursor for items that do not override it.
        return CLM.Val.CUR_FLECHA_M;
    }
    public IdItemMulti.Val GetIdItem()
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
    public int SavEx(ISavRW _pRW, CSubInterfaz _pSubInterfaz)
    {
        // Virtual dispatch, so a subclass's extra fields are read or written in the same pass.
        int pError = Serialise(_pRW);
        if (_pRW.IsReading())
        {
            // Serialise clears the sub-interface when reading, so it is restored here from the
            // caller.
            m_pSubInterfazMulti = _pSubInterfaz;
        }
        return pError;
    }

    public virtual int Serialise(ISavRW _pRW)
    {
        int nError = 0;
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        // Handled first; when false, nothing else of the base is stored or read.
        m_bOk = _pRW.savType(m_bOk);

        if (m_bOk)
        {
            m_bActivo = _pRW.savType(m_bActivo);
            m_sToken = _pRW.savStandardSerialise(m_sToken);
            m_IdItem = (IdItemMulti.Val)_pRW.savType((byte)m_IdItem);
            m_IdElem = (IdElem.Val)_pRW.savType((byte)m_IdElem);
        }
        return nError;
    }
    private void BorraVars()
    {
        m_pSubInterfazMulti = null;
        m_IdItem = IdItemMulti.Val.IT_NULO_M;
        m_IdElem = IdElem.Val.ELEM_NULO;
    }
    private void LiberaVars()
    { }
}
