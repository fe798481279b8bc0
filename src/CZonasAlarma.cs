/// <summary>
/// Keeps a list of temporary alarm zones and answers whether a point falls inside any of them. Each
/// zone is a centre, a scenario number and a radius. Each Run ages every zone by one frame and
/// drops the zones older than the global alarm duration, which Init reads once. Init must succeed
/// before the other calls do anything. End drains the list, and Serialise saves or restores the
/// duration along with every zone.
/// </summary>
public class CZonasAlarma : ISavRWSerialise
{
    private class ZONA_ALARMA : ISavRWSerialise
    {
        public TVector3 pos;
        public int iEscenario;
        public float fRadio;
        /// <summary>
        /// Number of Run calls since the zone was inserted; Set restarts it at zero.
        /// </summary>
        public uint uFramesActiva;

        public void BorraVars()
        {
            pos = TVector3.Zero;
            iEscenario = -1;
            fRadio = 0.0f;
            uFramesActiva = 0;
        }

        public void Set(TVector3 _pos, int _iEscenario, float _fRadio)
        {
            pos = _pos;
            iEscenario = _iEscenario;
            fRadio = _fRadio;
            uFramesActiva = 0;
        }

        public int Serialise(ISavRW _pRW)
        {
            pos = _pRW.savType(pos);
            iEscenario = _pRW.savType(iEscenario);
            fRadio = _pRW.savType(fRadio);

            // Saving the age keeps a restored zone's remaining lifetime.
            uFramesActiva = _pRW.savType(uFramesActiva);

            return 0;
        }
    }

    private bool m_bOk;

    /// <summary>
    /// Zone lifetime counted in Run calls, read from the global parameters at Init; it is also
    /// saved, so a loaded game uses the saved value.
    /// </summary>
    private uint m_uParGlobalTicksDuracionAlarma;

    private CLinkedListPtrIterator<ZONA_ALARMA> m_ZONA_ALARMA_Iter = new();

    private CLinkedListPtr<ZONA_ALARMA> m_ListaZonasAlarma = new();

    public CZonasAlarma()
    {
        m_bOk = false;
    }

    public int Init()
    {
        // Returns 0 on success, and 1 if the list was already initialised or fails to initialise.
        int iRes = 1;

        if (!m_bOk)
        {

            if (m_ListaZonasAlarma.Init() == 0)
            {
                m_bOk = true;
                m_uParGlobalTicksDuracionAlarma = (uint)(Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_DURACION_ZONA_ALARMA);

                iRes = 0;
            }
        }
        return iRes;
    }
    public void End()
    {
        if (m_bOk)
        {
            LiberaVars();

            m_ListaZonasAlarma.End();

            m_bOk = false;
        }
    }

    public void Run()
    {
        if (m_bOk)
        {
            bool bAvanza;
            ZONA_ALARMA pZona;

            for (m_ZONA_ALARMA_Iter.Set(m_ListaZonasAlarma, true); !m_ZONA_ALARMA_Iter.IsAtEnd;)
            {
                bAvanza = true;

                pZona = (ZONA_ALARMA)m_ZONA_ALARMA_Iter;
                if (pZona != null)
                {
                    pZona.uFramesActiva++;
                    // A zone survives while its age is at most the duration. With a duration of 3
                    // it is still present after three Run calls and is removed on the fourth.
                    if (pZona.uFramesActiva > m_uParGlobalTicksDuracionAlarma)
                    {
                        m_ZONA_ALARMA_Iter.BorraAct();

                        pZona = null;
                        // The iterator is not advanced after BorraAct; the loop resumes from
                        // wherever the removal left it.
                        bAvanza = false;
                    }
                }

                if (bAvanza)
                    m_ZONA_ALARMA_Iter++;
            }
            m_ZONA_ALARMA_Iter.End();
        }
    }

    /// <summary>
    /// Returns false before Init; the default radius is 400.
    /// </summary>
    public bool InsertaZona(TVector3 _pos, int _iEscenario, float _fRadio = 400.0f)
    {
        bool bRes = false;

        if (m_bOk)
        {
            ZONA_ALARMA pZona = new();

            if (pZona != null)
            {
                pZona.Set(_pos, _iEscenario, _fRadio);
                m_ListaZonasAlarma.InsUltimo(pZona);

                bRes = true;
            }
        }

        return bRes;
    }

    public bool TestHayZonaEnPos(TVector3 _pos, int _iEscenario)
    {
        bool bRes = false;

        if (m_bOk)
        {
            ZONA_ALARMA pZona;

            // The loop stops at the first zone that contains the point.
            for (m_ZONA_ALARMA_Iter.Set(m_ListaZonasAlarma, true); !m_ZONA_ALARMA_Iter.IsAtEnd && (!bRes); m_ZONA_ALARMA_Iter++)
            {
                pZona = (ZONA_ALARMA)m_ZONA_ALARMA_Iter;
                if (pZona != null)
                    if (TestPuntoEnZona(_pos, _iEscenario, pZona))
                        bRes = true;
            }
            m_ZONA_ALARMA_Iter.End();
        }

        return bRes;
    }

    private bool TestPuntoEnZona(TVector3 _pos, int _iEscenario, ZONA_ALARMA _pZona)
    {
        bool bRes = false;

        // A point counts only in the same scenario and when its distance is at most the radius, so
        // a point exactly on the edge is inside.
        if ((_pZona != null) && (_pZona.iEscenario == _iEscenario) && (GlobalMembers.DistVector(_pos, _pZona.pos) <= _pZona.fRadio))
            bRes = true;

        return bRes;
    }

    private void BorraVars()
    {
        // Clearing m_bOk here lets Serialise read the flag back in from a blank state.
        m_bOk = false;

        m_uParGlobalTicksDuracionAlarma = 0;

        m_ListaZonasAlarma.Init();
    }
    private void LiberaVars()
    {
        if (m_bOk)
        {
            // Takes every zone out, so End closes an empty list.
            while (m_ListaZonasAlarma.Cuenta() > 0)
            {
                ZONA_ALARMA pZona = null;

                if ((m_ListaZonasAlarma.SacaPrimero(ref pZona)) && (pZona != null))
                {
                    pZona = null;
                }
            }
        }
    }

    //Serialización para guardado/carga completa de la partida
    //-1 -> error en la serialización
    // 0 -> ok
    public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        m_bOk = _pRW.savType(m_bOk);

        if (m_bOk)
        {
            m_uParGlobalTicksDuracionAlarma = _pRW.savType(m_uParGlobalTicksDuracionAlarma);

            _pRW.SavSerialiseList<ZONA_ALARMA>(m_ListaZonasAlarma);
        }

        return 0;
    }
}
