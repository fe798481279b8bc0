/// <summary>
/// Holds zones read from a CMsb list; each names a scenario and a zone in that scenario's map, and
/// can carry a list of points. CZonasPerdidas initialises one CZonaPerdida per list entry and uses
/// its list index as its ID. It also groups the zones per scenario in input order, so
/// EstaSectorEnZonaPerdida checks only the zones of the sector's scenario. CZonasPerdidas.Init must
/// succeed before any lookup, because the per-scenario tables are built there.
/// </summary>
public class CZonaPerdida
{
    public int m_nIndiceZona;

    public int m_nIndiceEscenario;

    public int m_nZonaPerdidaID;

    public TVector3[] m_pv3Puntos;

    public int m_nCantidadDePuntos;

    private bool m_bOk;

    public CZonaPerdida()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Resolves the scenario by name through the world, then the zone index in that scenario's map.
    /// PUNTOS is optional; without it the zone has no points and a null array. The ID is not set
    /// here; CZonasPerdidas sets it after this call.
    /// </summary>
    public int Init(CMsb pMsb)
    {
        End();
        BorraVars();
        int result = 0;
        string nombreZona = pMsb.FindKeyedStr("ZONA", "");
        string nombreEscenario = pMsb.FindKeyedStr("ESC", "");
        m_nIndiceEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(nombreEscenario);
        CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(m_nIndiceEscenario);
        m_nIndiceZona = pMapa.GetIndiceZona(nombreZona);
        CMsb cMsb = pMsb.FindKey("PUNTOS");
        if (cMsb != null)
        {
            m_nCantidadDePuntos = cMsb.GetNumIndexed();
            m_pv3Puntos = new TVector3[m_nCantidadDePuntos];
            if (m_pv3Puntos == null)
            {
                result = 1;
            }

            if (result == 0)
            {
                for (int i = 0; i < m_nCantidadDePuntos; i++)
                {
                    cMsb.GetByIndex(i).GetVector3(ref m_pv3Puntos[i]);
                }
            }
        }

        m_bOk = result == 0;
        return result;
    }

    /// <summary>
    /// Resets every field except m_nZonaPerdidaID.
    /// </summary>
    public void BorraVars()
    {
        m_nIndiceZona = -1;
        m_nIndiceEscenario = -1;
        m_pv3Puntos = null;
        m_nCantidadDePuntos = 0;
        m_bOk = false;
    }

    public void End()
    {
        if (m_bOk)
        {
            m_pv3Puntos = null;
        }
    }

    public int GetCantidadDePuntos()
    {
        return m_nCantidadDePuntos;
    }

    /// <summary>
    /// There is no range check, so i must be below GetCantidadDePuntos.
    /// </summary>
    public TVector3 GetPunto(int i)
    {
        return m_pv3Puntos[i];
    }

    public int GetID()
    {
        return m_nZonaPerdidaID;
    }

    public int GetIndiceEscenario()
    {
        return m_nIndiceEscenario;
    }
}
public class CZonasPerdidas
{
    private bool m_bOk;

    private CZonaPerdida[][] m_pppZonaPerdidaOrdenada;

    private CZonaPerdida[] m_pZonaPerdida;

    private int[] m_pnCuentaZonasEnEscenario;

    private int m_nCantZonasPerdida;

    private int m_nNumEscenarios;

    public CZonasPerdidas()
    {
        m_bOk = false;
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    public int Init(CMsb pMsb)
    {
        int result = 0;
        End();
        BorraVars();
        if (pMsb != null && pMsb.GetNumIndexed() > 0)
        {
            m_nCantZonasPerdida = pMsb.GetNumIndexed();
            m_pZonaPerdida = Arrays.NewArray<CZonaPerdida>(m_nCantZonasPerdida);
            if (m_pZonaPerdida == null)
            {
                result = 1;
            }

            if (result == 0)
            {
                // Once a zone's Init fails, the later zones are neither initialised nor given an
                // ID.
                for (int i = 0; i < m_nCantZonasPerdida; i++)
                {
                    if (result == 0)
                    {
                        result = m_pZonaPerdida[i].Init(pMsb.GetByIndex(i));
                        m_pZonaPerdida[i].m_nZonaPerdidaID = i;
                    }
                }
            }
        }

        // The tables are sized by the world's scenario count, even when there are no zones.
        m_nNumEscenarios = Globals.g_pMundo.GetNumEscenariosMundoVisual();
        m_pppZonaPerdidaOrdenada = new CZonaPerdida[m_nNumEscenarios][];
        m_pnCuentaZonasEnEscenario = new int[m_nNumEscenarios];
        if (result == 0)
        {
            // Counts zones per scenario; a zone whose scenario index lies outside 0 to the count
            // minus one falls in no group. For zone scenarios [1, 0, 1] and two scenarios, the
            // counts are [1, 2].
            for (int j = 0; j < m_nNumEscenarios; j++)
            {
                for (int k = 0; k < m_nCantZonasPerdida; k++)
                {
                    if (m_pZonaPerdida[k].m_nIndiceEscenario == j)
                    {
                        m_pnCuentaZonasEnEscenario[j]++;
                    }
                }
            }
        }

        if (result == 0)
        {
            // Copies each scenario's zones into its own row in input order. In the example, row 0
            // holds zone 1 and row 1 holds zones 0 and 2. Scenarios with no zones keep a null row.
            for (int l = 0; l < m_nNumEscenarios; l++)
            {
                if (m_pnCuentaZonasEnEscenario[l] == 0)
                {
                    continue;
                }

                m_pppZonaPerdidaOrdenada[l] = new CZonaPerdida[m_pnCuentaZonasEnEscenario[l]];
                int iZona = 0;
                int iOrdenada = 0;
                while (iOrdenada < m_pnCuentaZonasEnEscenario[l])
                {
                    // Scans forward through the zones in input order; the counts taken beforehand
                    // make sure a match exists, so iZona stays in range.
                    while (m_pZonaPerdida[iZona].m_nIndiceEscenario != l)
                    {
                        iZona++;
                    }

                    m_pppZonaPerdidaOrdenada[l][iOrdenada] = m_pZonaPerdida[iZona];
                    iZona++;
                    iOrdenada++;
                }
            }
        }

        m_bOk = result == 0;
        if (!m_bOk)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Clears m_bOk before releasing, so a second End does nothing.
    /// </summary>
    public void End()
    {
        if (IsOk())
        {
            m_bOk = false;
            LiberaVars();
        }
    }

    /// <summary>
    /// Looks only at the sector's scenario, whose index must lie within the scenario count. When
    /// several zones contain the sector, the last one in input order wins. pnZonaPerdidaID is
    /// written only on a match.
    /// </summary>
    public bool EstaSectorEnZonaPerdida(TSector pSector, ref int pnZonaPerdidaID)
    {
        CZonaPerdida cZonaPerdida = null;
        if (pSector != null)
        {
            int indiceEscenario = pSector.GetIndiceEscenario();
            for (int i = 0; i < m_pnCuentaZonasEnEscenario[indiceEscenario]; i++)
            {
                if (pSector.GetEstaEnZona((uint)m_pppZonaPerdidaOrdenada[indiceEscenario][i].m_nIndiceZona,
                        m_pppZonaPerdidaOrdenada[indiceEscenario][i].m_nIndiceEscenario))
                {
                    cZonaPerdida = m_pppZonaPerdidaOrdenada[indiceEscenario][i];
                }
            }
        }

        if (cZonaPerdida != null)
        {
            pnZonaPerdidaID = cZonaPerdida.m_nZonaPerdidaID;
        }

        return cZonaPerdida != null;
    }

    /// <summary>
    /// nID is the list index that Init assigned as the ID.
    /// </summary>
    public CZonaPerdida GetZonaPerdida(uint nID)
    {
        return m_pZonaPerdida[nID];
    }

    /// <summary>
    /// Reads and writes nothing; the zones come only from Init.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        return 0;
    }

    private void BorraVars()
    {
        m_bOk = false;
        m_pppZonaPerdidaOrdenada = null;
        m_pZonaPerdida = null;
        m_pnCuentaZonasEnEscenario = null;
        m_nCantZonasPerdida = 0;
        m_nNumEscenarios = 0;
    }

    private void LiberaVars()
    {
        for (int i = 0; i < m_nNumEscenarios; i++)
        {
            m_pppZonaPerdidaOrdenada[i] = null;
        }

        m_pppZonaPerdidaOrdenada = null;
        m_pnCuentaZonasEnEscenario = null;
        m_pZonaPerdida = null;
    }
}
