/// <summary>
/// Keeps a list of active ladders (CBicho objects whose special info is a TInfoEscala) and links
/// each one to the walls it joins. Init must run before use, and End empties the list and clears
/// the ok flag. ActivaEscala adds a ladder and links it to its ascending wall. DesactivaEscala
/// removes a ladder, unlinks its walls and notifies PathManager. Serialise writes the ok flag first
/// and writes the list only when that flag is set.
/// </summary>
public class CGestorEscalas : ISavRWSerialise
{
    protected bool m_bOk;

    private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();
    protected CLinkedListPtr<CBicho> m_Escalas = new CLinkedListPtr<CBicho>();

    public CGestorEscalas()
    {
        m_bOk = false;
    }

    public void End()
    {
        if (IsOk())
        {
            VaciaListaEscalas();
            m_bOk = false;
        }
    }

    public int Init()
    {
        m_bOk = true;
        return 0;
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    public bool ActivaEscala(CBicho pEscala)
    {
        bool bRetorno = false;

        if (pEscala != null)
        {
            TInfoEscala infoEscala = (TInfoEscala)pEscala.GetInfoEspecial();

            // Activation is refused when either wall already has a usable ladder; the ladder is
            // added to the list before linking, so it stays listed even if AsociaEscala returns
            // false.
            if (!infoEscala.GetParedSubida().TieneEscalaUsable() && !infoEscala.GetParedBajada().TieneEscalaUsable())
            {
                m_Escalas.Inserta(pEscala);
                bRetorno = infoEscala.GetParedSubida().AsociaEscala(pEscala);
            }
        }

        return bRetorno;
    }

    public bool DesactivaEscala(CBicho pEscala)
    {
        bool bRetorno = false;

        if (pEscala != null)
        {
            // The loop ends once a removal returns true; BorraAct deletes the current node instead
            // of advancing the iterator.
            for (m_CBicho_Iter.Set(m_Escalas, true); !m_CBicho_Iter.IsAtEnd && !bRetorno; /* nada */)
            {
                CBicho escala = (CBicho)m_CBicho_Iter;

                if (ReferenceEquals(escala, pEscala))
                {
                    TInfoEscala infoEscala = (TInfoEscala)(escala.GetInfoEspecial());

                    infoEscala.GetParedSubida().TieneEscalaUsable();
                    infoEscala.GetParedBajada().TieneEscalaUsable();

                    // The walls are unlinked and PathManager is told only when both walls report a
                    // usable ladder; the entry leaves the list in every case.
                    if (infoEscala.GetParedSubida().TieneEscalaUsable() && infoEscala.GetParedBajada().TieneEscalaUsable())
                    {
                        // Automatic ladders unlink both walls, and others unlink only the
                        // ascending wall.
                        if (infoEscala.EsAutomatica())
                        {
                            bRetorno = infoEscala.GetParedSubida().DesAsociaEscala() && infoEscala.GetParedBajada().DesAsociaEscala();
                        }
                        else
                        {
                            bRetorno = infoEscala.GetParedSubida().DesAsociaEscala();
                        }

                        PathManager.PM_ProcessChange_EscalaOff(pEscala);
                    }

                    m_CBicho_Iter.BorraAct();
                }
                else
                {
                    ++m_CBicho_Iter;
                }
            }
            m_CBicho_Iter.End();
        }

        return bRetorno;
    }

    public int miSav(ISavRW _pRW)
    {
        return 0;
    }

    public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            this.BorraVars();

        // Reading and writing must follow the same order: the flag, then the list, then miSav.
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            _pRW.SavSerialisePtrList(m_Escalas);

            this.miSav(_pRW);
        }

        return 0;
    }

    /// <summary>
    /// Deletes nodes one at a time through the shared iterator until the list is empty.
    /// </summary>
    protected void VaciaListaEscalas()
    {
        m_CBicho_Iter.Set(m_Escalas, true);
        while (!m_CBicho_Iter.IsAtEnd)
        {
            m_CBicho_Iter.BorraAct();
        }
        m_CBicho_Iter.End();

    }

    protected void BorraVars()
    {
    }

    protected void LiberaVars()
    {
    }
}
