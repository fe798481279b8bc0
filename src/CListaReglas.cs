/// <summary>
/// Holds an array of CRegla objects built from the indexed children of a CMsb. It forwards each
/// engine hook (events, bicho destroyed, picked up, dropped, post-load, Run, first Run) to every
/// rule in index order. m_uCantReglas is the loop bound for all the forwarding methods and must
/// match the array length.
/// </summary>
public class CListaReglas : ISavRWSerialise {
    private bool m_bOk;

    private uint m_uCantReglas;

    private CRegla[] m_papReglas;

    public CListaReglas() {
        m_bOk = false;
    }

    public bool IsOk() {
        return m_bOk;
    }

    /// <summary>
    /// A null CMsb gives a ready object with zero rules. With N indexed children, rule i is
    /// initialised from child i. Example: 3 children produce an m_papReglas of length 3 and an
    /// m_uCantReglas of 3.
    /// </summary>
    public int Init(CMsb _data) {
        End();
        m_papReglas = null;
        m_uCantReglas = 0u;
        m_bOk = true;
        if (_data != null) {
            m_uCantReglas = (uint)_data.GetNumIndexed();
            if (m_uCantReglas > 0) {
                m_papReglas = new CRegla[m_uCantReglas];
            }
            for (uint i = 0u; i < m_uCantReglas; i++) {
                CMsb byIndex = _data.GetByIndex((int)i);
                CRegla cRegla = new CRegla();
                cRegla.Init(byIndex);
                m_papReglas[i] = cRegla;
            }
        }
        if (!m_bOk) {
            return 1;
        }
        return 0;
    }

    public void End() {
        if (m_bOk) {
            if (m_papReglas != null) {
                for (uint i = 0u; i < m_uCantReglas; i++) {
                    if (m_papReglas[i] != null) {
                        m_papReglas[i] = null;
                    }
                }
                m_papReglas = null;
            }
            m_bOk = false;
        }
    }

    public void RecibeEvento(uint _ev) {
        for (uint i = 0u; i < m_uCantReglas; i++) {
            // This caller always passes 0 as the second argument.
            m_papReglas[i].RecibeEvento(_ev, 0u);
        }
    }

    public void NotificaBichoDestruido(CBicho pBicho) {
        for (uint i = 0u; i < m_uCantReglas; i++) {
            m_papReglas[i].NotificaBichoDestruido(pBicho);
        }
    }

    public void NotificaBichoCogido(CBicho pBichoContenido, CBicho pBichoContenedor) {
        for (uint i = 0u; i < m_uCantReglas; i++) {
            m_papReglas[i].NotificaBichoCogido(pBichoContenido, pBichoContenedor);
        }
    }

    public void NotificaBichoSoltado(CBicho pBichoDesContenido, CBicho pBichoContenedor) {
        for (uint i = 0u; i < m_uCantReglas; i++) {
            m_papReglas[i].NotificaBichoSoltado(pBichoDesContenido, pBichoContenedor);
        }
    }

    public void PostCargaBichos() {
        for (uint i = 0u; i < m_uCantReglas; i++) {
            m_papReglas[i].PostCargaBichos();
        }
    }

    public void Run() {
        for (uint i = 0u; i < m_uCantReglas; i++) {
            m_papReglas[i].Run();
        }
    }

    public void AntesPrimerRun() {
        for (uint i = 0u; i < m_uCantReglas; i++) {
            m_papReglas[i].AntesPrimerRun();
        }
    }

    /// <summary>
    /// The count is stored next to the array, and both are restored on read.
    /// </summary>
    public int Serialise(ISavRW _pRW) {
        m_bOk = _pRW.savType(m_bOk);
        m_uCantReglas = _pRW.savType(m_uCantReglas);
        m_papReglas = _pRW.savSerialiseArray(m_papReglas);
        return 0;
    }
}
