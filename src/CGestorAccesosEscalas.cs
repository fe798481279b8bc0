// Gestiona los Accesos a Escala activos
public class CGestorAccesosEscalas : ISavRWSerialise
{
    bool m_bOk;

    /// <summary>
    /// One entry per sector, each holding that sector's CBicho list; sectors are matched by
    /// identifier and escenario index.
    /// </summary>
    CLinkedListPtr<TEntradaGAE> m_ListaEntradas = new CLinkedListPtr<TEntradaGAE>();

    /// <summary>
    /// Static iterators are shared by every instance; each helper calls Init and End around a
    /// single walk, so one walk must finish before another starts.
    /// </summary>
    static CLinkedListPtrIterator<TEntradaGAE> s_TEntradaGAE_Iter = new CLinkedListPtrIterator<TEntradaGAE>();
    static CLinkedListPtrIterator<CBicho> s_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

    public CGestorAccesosEscalas()
    {
        m_bOk = false;
    }
    public int Init()
    {
        // Returns 0 in every case.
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
    // clases cliente
    public bool Activa(TSector pSector, CBicho pAccesoEscala)
    {
        bool b = false;

        // Returns true only when the CBicho was inserted. It returns false when not initialised,
        // when either argument is null, when a CBicho with the same token is already listed, or
        // when an insertion fails.
        if ((IsOk()) && (pSector != null) && (pAccesoEscala != null))
        {
            TEntradaGAE pEntradaGAE = FindEntradaBySector(m_ListaEntradas, pSector);

            if (pEntradaGAE != null)
            {
                // Si el acceso a escala aun no estaba en la lista, lo insertamos
                if (EstaEnLaLista(pEntradaGAE.ListaAccesosEscala, pAccesoEscala) == false)
                {
                    b = pEntradaGAE.ListaAccesosEscala.Inserta(pAccesoEscala);
                }
            }
            else
            {
                // Creates an entry when the sector has none yet; it joins m_ListaEntradas only
                // after its first insertion succeeds.
                pEntradaGAE = new TEntradaGAE();

                if (pEntradaGAE != null)
                {
                    // Metemos los datos
                    pEntradaGAE.pSector = pSector;
                    b = pEntradaGAE.ListaAccesosEscala.Inserta(pAccesoEscala);

                    if (b == false)
                    {
                        // The entry is dropped when the insert fails, so no empty entry is added
                        // to the list.
                        pEntradaGAE = null;
                    }
                    else
                    {
                        b = m_ListaEntradas.Inserta(pEntradaGAE);
                    }
                }
            }
        }

        return b;
    }
    public bool Desactiva(TSector pSector, CBicho pAccesoEscala)
    {
        bool b = false;

        if ((IsOk()) && (pSector != null) && (pAccesoEscala != null))
        {
            // Returns true only if a CBicho with the same token was found and removed; the
            // sector's entry stays even if its list becomes empty.
            TEntradaGAE pEntradaGAE = FindEntradaBySector(m_ListaEntradas, pSector);

            if (pEntradaGAE != null)
            {
                b = BorraDeLaLista(pEntradaGAE.ListaAccesosEscala, pAccesoEscala);
            }
        }

        return b;
    }


    // clases cliente
    public CLinkedListPtr<CBicho> GetListaAccesosEscala(TSector pSector)
    {
        CLinkedListPtr<CBicho> pLista = null;

        // Null comes back when not initialised, when the sector is null, or when the sector has no
        // entry.
        if ((IsOk()) && (pSector != null))
        {
            TEntradaGAE pEntradaGAE = FindEntradaBySector(m_ListaEntradas, pSector);
            if (pEntradaGAE != null)
            {
                pLista = pEntradaGAE.ListaAccesosEscala;
            }
        }

        return pLista;
    }
    public int miSav (ISavRW _pRW)
    {
        return 0;
    }

    // Save & Load
    public int Serialise(ISavRW _pRW)
    {
        int iRet = Base.RET_OK;

        if (_pRW.IsReading())
            BorraVars();

        m_bOk = _pRW.savType(m_bOk);

        if (m_bOk)
        {
            // Entries are written or read only when m_bOk is true.
            _pRW.SavSerialiseList(m_ListaEntradas);

            miSav(_pRW);
        }

        return iRet;
    }
    //---------------
    // Metodos Privados
    //---------------
    void BorraVars()
    {
    }
    void LiberaVars()
    {
        m_ListaEntradas.Init();
    }
    /// <summary>
    /// Linear search that stops at the first entry whose sector has the same identifier and
    /// escenario index.
    /// </summary>
    static TEntradaGAE FindEntradaBySector(CLinkedListPtr<TEntradaGAE> pListaEntradas, TSector pSector)
    {
        TEntradaGAE pEntrada = null;

        if ((pListaEntradas != null) && (pSector != null))
        {   // metodo FIND() de CLinkedList
            s_TEntradaGAE_Iter.Init(pListaEntradas, true);

            while ((pEntrada == null) && (s_TEntradaGAE_Iter.IsAtEnd == false))
            {
                TEntradaGAE pEntradaGAE = (TEntradaGAE)s_TEntradaGAE_Iter;

                // Compares sector values rather than references, so a different TSector object
                // with the same identifier and index matches.
                if (pEntradaGAE.pSector.GetIdentificador() == pSector.GetIdentificador() &&
                    pEntradaGAE.pSector.GetIndiceEscenario() == pSector.GetIndiceEscenario())
                {
                    pEntrada = pEntradaGAE;
                }

                s_TEntradaGAE_Iter++;
            }

            s_TEntradaGAE_Iter.End();
        }

        return pEntrada;
    }
    /// <summary>
    /// CBichos are matched by token through Base.EqualString, not by reference.
    /// </summary>
    static bool EstaEnLaLista(CLinkedListPtr<CBicho> pListaAccesosEscala, CBicho pAccesoEscala)
    {
        bool b = false;
        if ((pListaAccesosEscala != null) && (pAccesoEscala != null))
        {
            s_CBicho_Iter.Init(pListaAccesosEscala, true);

            while ((b == false) && (s_CBicho_Iter.IsAtEnd == false))
            {
                b = Base.EqualString(((CBicho)s_CBicho_Iter).GetToken(), pAccesoEscala.GetToken());

                s_CBicho_Iter++;
            }

            s_CBicho_Iter.End();
        }

        return b;
    }
    static bool BorraDeLaLista(CLinkedListPtr<CBicho> pListaAccesosEscala, CBicho pAccesoEscala)
    {
        bool b = false;

        if ((pListaAccesosEscala != null) && (pAccesoEscala != null))
        {
            s_CBicho_Iter.Init(pListaAccesosEscala, true);

            // Only the first match is removed; after BorraAct the loop ends because b is true, so
            // the iterator is not advanced.
            while ((b == false) && (s_CBicho_Iter.IsAtEnd == false))
            {
                b = Base.EqualString(((CBicho)s_CBicho_Iter).GetToken(), pAccesoEscala.GetToken());

                if (b == true)
                {
                    s_CBicho_Iter.BorraAct();
                }
                else
                {
                    s_CBicho_Iter++;
                }
            }

            s_CBicho_Iter.End();
        }

        return b;
    }
}

/// <summary>
/// Pairs one sector with the CBichos registered for it; it is serialised as a sector reference
/// followed by a pointer list.
/// </summary>
public class TEntradaGAE:ISavRWSerialise
{
    public TSector pSector;
    public CLinkedListPtr<CBicho> ListaAccesosEscala = new CLinkedListPtr<CBicho>();

    public TEntradaGAE()
    {
        pSector = null;
    }

    public void Dispose()
    {
        ListaAccesosEscala.End();
    }

    // Save & Load
    public int Serialise(ISavRW _pRW)
    {
        pSector = _pRW.savPtr(pSector);
        _pRW.SavSerialisePtrList(ListaAccesosEscala);

        return Base.RET_OK;
    }
}
