/// <summary>
/// Runs a breadth-first flood over connected sectors, one ring at a time, starting from the sector
/// given to Init. m_Sectors holds only the current ring. Each FindNextLevel call empties that ring
/// and refills it with unvisited sectors reached through a wall's other side. Visited flags are
/// kept on the map's sectors, so End (also called by Init) resets them. Init clears the filter, so
/// SetSectorIsValidFn must be called after Init. A sector the filter rejects is still marked
/// visited, so it is never reached again and the flood does not pass through it.
/// </summary>
public class CFindSectorFlood
{
    private readonly CLinkedListPtr<TSector> m_Sectors = new CLinkedListPtr<TSector>();
    private bool m_bOk, m_bEnd;
    private CMapa m_pMapa;

    private CLinkedListPtrIterator<TSector> m_TSector_Ptr_Iter = new CLinkedListPtrIterator<TSector>();
    private CLinkedListIterator<TSector> m_TSector_Iter = new CLinkedListIterator<TSector>();

    private FnTestVSector m_pfnValidSector;

    public CFindSectorFlood()
    {
        m_bOk = false;
        m_bEnd = false;
        m_pMapa = null;
    }

    /// <summary>
    /// Returns 0 on success and 1 when _pFirstSector is null; in the null case the list is empty
    /// and IsOk stays false.
    /// </summary>
    public int Init(TSector _pFirstSector)
    {
        // Ends any previous flood first, which clears its visited flags and its list.
        End();
        m_bEnd = false;
        if(_pFirstSector != null)
        {
            m_pMapa = Globals.g_pMundo.GetMapaSectoresById(_pFirstSector.GetIndiceEscenario());
            m_pMapa.ResetVisitaSectores();
            _pFirstSector.SetVisitado();
            m_Sectors.InsUltimo(_pFirstSector);
            m_pfnValidSector = null;
            m_bOk = true;
        }

        if (m_bOk == false)
            return 1;
        else
            return 0;
    }
    public void End()
    {
        if (m_bOk == true)
        {
            m_pMapa.ResetVisitaSectores();
            m_bOk = false;
        }
        // Removes every entry, so the list is empty whether or not a flood was running.
        m_TSector_Ptr_Iter.Set(m_Sectors, true);
        while (m_TSector_Ptr_Iter.IsAtEnd == false)
        {
            m_TSector_Ptr_Iter.BorraAct();
        }
        m_TSector_Ptr_Iter.End();
    }

    public bool IsOk()
    {
        return m_bOk;
    }
    public bool IsAtEnd()
    {
        return m_bEnd;
    }

    /// <summary>
    /// Returns true while the new ring is non-empty. Example: start A with neighbours B and C gives
    /// {B,C} on the first call; A is already visited, so the next call reaches only sectors beyond
    /// B and C.
    /// </summary>
    public bool FindNextLevel()
    {
        if(m_bEnd == false)
        {
            CLinkedList<TSector> NextLevel = new CLinkedList<TSector>();
            
            m_TSector_Ptr_Iter.Set(m_Sectors, true);
            while(m_TSector_Ptr_Iter.IsAtEnd == false && m_bEnd == false)
            {
                TSector pSect = (TSector)m_TSector_Ptr_Iter;
                // Removing as we go leaves m_Sectors empty, ready to receive the next ring below.
                m_TSector_Ptr_Iter.BorraAct();
                // expand des de el sector actual
                uint NumParedes = pSect.GetNumParedes();
                for (uint p = 0; p < NumParedes; p++)
                {
                    TSector pSectAux = pSect.GetPared(p).GetOtroSector();
                    if (pSectAux != null)
                    {
                        if(pSectAux.EstaVisitado() == false)
                        {
                            // Marked before the filter runs, so a sector reached from two walls is
                            // queued once and a rejected one is not tested again.
                            pSectAux.SetVisitado();
                            if(m_pfnValidSector == null || m_pfnValidSector(pSectAux))
                            {
                                NextLevel.InsUltimo(pSectAux);
                            }
                        }
                    }
                }
            }
            m_TSector_Ptr_Iter.End();

            // transfiere NextLevel a Sectors
            m_TSector_Iter.Set(NextLevel, true);
            while(m_TSector_Iter.IsAtEnd == false)
            {
                TSector pSect = (TSector)m_TSector_Iter;
                m_Sectors.InsUltimo(pSect);
                m_TSector_Iter++;
            }
            m_TSector_Iter.End();

            // Once no new sector is found the flood is finished and later calls return false
            // without doing any work.
            m_bEnd = (m_Sectors.Cuenta() == 0)?true:false;
        }
        if (m_bEnd == false)
            return true;
        else
            return false;
    }

    public uint Count()
    {
        return m_Sectors.Cuenta();
    }

    /// <summary>
    /// Walks from the head, so cost grows with the index; index 2 advances twice. Returns null when
    /// out of range.
    /// </summary>
    public TSector GetSector(uint _uIdx)
    {
        TSector pSect = null;
        if(_uIdx < m_Sectors.Cuenta())
        {
            m_TSector_Ptr_Iter.Set(m_Sectors, true);
            while (_uIdx-- != 0)
            {
                m_TSector_Ptr_Iter++;
            }

            pSect = (TSector)m_TSector_Ptr_Iter;
        }
        m_TSector_Ptr_Iter.End();
        return pSect;
    }

    public void SetSectorIsValidFn(FnTestVSector _pfn)
    {
        m_pfnValidSector = _pfn;
    }

}
