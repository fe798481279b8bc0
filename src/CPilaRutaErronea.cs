/// <summary>
/// A stack of sectors kept on a linked list whose last element is the top. The constructor calls
/// Init, so the stack can be used at once. Serialise stores the ok flag and the pointer list.
/// </summary>
public class CPilaRutaErronea
{
    private bool m_bOk;

    private CLinkedListPtr<TSector> m_Pila = new CLinkedListPtr<TSector>();

    public CPilaRutaErronea()
    {
        m_bOk = false;
        Init();
    }

    public int Init()
    {
        End();
        BorraVars();
        m_bOk = true;
        return 0;
    }

    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    public bool EstaVacia()
    {
        return m_Pila.Cuenta() == 0;
    }

    public void Vaciar()
    {
        while (m_Pila.Cuenta() > 0)
        {
            m_Pila.SacaUltimo();
        }
    }

    public TSector GetCima()
    {
        return EstaVacia() ? null : m_Pila.GetUltimo();
    }

    /// <summary>
    /// Tests membership over the whole stack, not only the top.
    /// </summary>
    public bool EstaApilado(TSector pSector)
    {
        return m_Pila.EstaInsertado(pSector);
    }

    public void Apila(TSector pSector)
    {
        m_Pila.Inserta(pSector);
    }

    public void DesapilaCima()
    {
        if (!EstaVacia())
        {
            m_Pila.SacaUltimo();
        }
    }

    /// <summary>
    /// Pops the top until it has popped pSector itself. Example: with A, B, C and C on top, pSector
    /// B leaves only A. A sector not on the stack empties it.
    /// </summary>
    public void DesapilaHasta(TSector pSector)
    {
        bool encontrado = false;
        while (!EstaVacia() && !encontrado)
        {
            if (pSector == GetCima())
            {
                encontrado = true;
            }
            DesapilaCima();
        }
    }

    public CLinkedListPtr<TSector> GetLista()
    {
        return m_Pila;
    }

    public int Serialise(ISavRW _pRW)
    {
        m_bOk = _pRW.savType(m_bOk);
        _pRW.SavSerialisePtrList(m_Pila);
        return 0;
    }

    private void BorraVars()
    {
        m_Pila.Init();
    }

    private void LiberaVars()
    {
    }
}
