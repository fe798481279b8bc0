/*
 * Stores one route through a rail network as an ordered list of edge ids plus the matching list of
 * junction nodes, with the scenario the ids belong to, start and end points and parameters, and a
 * route type. A route finder fills it by calling Init, the setters, InitAristas and InitNodos,
 * then writing ids through GetDirPosicionIdxArista, and finally CreaNodosAPartirDeAristas, which
 * derives the nodes from the ids. Edges are kept only as ids and are looked up again through the
 * world's rail system for m_iEscenario on every GetArista call, while nodes are held as direct
 * references.
 */
using System;
using Unity.Mathematics;
using static Globals;
public class CRailPath : ISavRWSerialise
{
    public CRailPath()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Drops any earlier contents through End, resets the fields BorraVars covers and marks the
    /// path ready. Returns TB_FALSE, which RAILPF_FindPath checks as the success code before
    /// filling the path.
    /// </summary>
    public int Init()
    {
        End();
        BorraVars();
        m_bOk = true;
        return (int)TBool.TB_FALSE;
    }

    /// <summary>
    /// Only a ready path drops its arrays and becomes not ready; on a path that is not ready this
    /// does nothing.
    /// </summary>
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
    /// <summary>
    /// Empties the path but, unlike End, leaves the ready flag as it was.
    /// </summary>
    public void Clear()
    {
        LiberaVars();
        BorraVars();
    }

    public void SetTipoPath(CRailPath.TTipo tipo){ m_enmTipoPath = tipo; }

    /// <summary>
    /// Reads the rail system from the first node, so a path with no nodes gives null.
    /// </summary>
    public CSistemaRailes GetSistemaRailes()
    {
        return m_uNumNodos > 0u ? m_papListaNodos[0].pSistemaRailes : null;
    }
    public uint GetNumNodos(){ return m_uNumNodos; }

    public uint GetNumAristas() { return m_uNumAristas; }

    /// <summary>
    /// Gives the stored id only; GetArista turns it into an edge. An i at or past the edge count
    /// throws.
    /// </summary>
    public uint GetIdArista(uint i)
    {
        return m_pauListaIdArista[(int)i].anIndex;
    }

    public TRailNodo GetNodo(uint i) { return m_papListaNodos[(int)i]; }

    /// <summary>
    /// Looks the id up on each call in the rail system of m_iEscenario; gives null when that
    /// scenario has no rail system, otherwise whatever GetAristaById returns.
    /// </summary>
    public TRailArista GetArista(uint i)
    {
        TRailArista result = null;
        CSistemaRailes sistemaRailesByEscenario = g_pMundo.GetMundoRailes().GetSistemaRailesByEscenario(m_iEscenario);
        if (sistemaRailesByEscenario != null)
        {
            uint idArista = GetIdArista(i);
            result = sistemaRailesByEscenario.GetAristaById(idArista);
        }
        return result;
    }

    public int GetEscenario()
    {
        return m_iEscenario;
    }

	public CRailPath.TTipo GetTipoPath()
	{
		return m_enmTipoPath;
	}

    /// <summary>
    /// On reading, fields are reset first so a path saved as not ready comes back empty. The ready
    /// flag goes first and the rest only when it is true; reads and writes must keep this exact
    /// order and types, with the type as one byte, or saved data will not line up.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_uNumNodos = _pRW.savType(m_uNumNodos);
            m_enmTipoPath = (CRailPath.TTipo)_pRW.savType((byte)m_enmTipoPath);
            m_papListaNodos = _pRW.savPtrArray(m_papListaNodos);
            m_uNumAristas = _pRW.savType(m_uNumAristas);
            m_pauListaIdArista = _pRW.savStandardSerialise(m_pauListaIdArista);
            m_iEscenario = _pRW.savType(m_iEscenario);
            m_vec3PuntoInicial = _pRW.savType(m_vec3PuntoInicial);
            m_vec3PuntoFinal = _pRW.savType(m_vec3PuntoFinal);
            m_fParamInicial = _pRW.savType(m_fParamInicial);
            m_fParamFinal = _pRW.savType(m_fParamFinal);
        }
        return (int)TBool.TB_FALSE;
    }
    /// <summary>
    /// Puts counts, arrays, type, scenario (-1) and both points back to empty values; the two float
    /// parameters keep theirs.
    /// </summary>
    private void BorraVars()
    {
        m_uNumNodos = 0u;
        m_enmTipoPath = CRailPath.TTipo.TP_NORMAL;
        m_papListaNodos = null;
        m_uNumAristas = 0u;
        m_pauListaIdArista = null;
        m_iEscenario = -1;
        m_vec3PuntoInicial = TVector3.Zero;
        m_vec3PuntoFinal = TVector3.Zero;
    }
    private void LiberaVars()
    {
        m_papListaNodos = null;
        m_pauListaIdArista = null;
    }

	/// <summary>
	/// Gives false as soon as an interior node equals the node before or after it. Example: [A,B,A]
	/// passes, [A,A,B] fails at index 1. With one or two nodes the loop does not run and the result
	/// is true.
	/// </summary>
	private bool TestListaNodos()
	{
		bool result = true;
		for (uint i = 1u; m_papListaNodos != null && result && i < m_uNumNodos - 1u; i += 1u)
		{
			result = m_papListaNodos[(int)i] != m_papListaNodos[(int)i - 1] && m_papListaNodos[(int)i] != m_papListaNodos[(int)i + 1];
		}
		return result;
	}

    private TVector3 GetPuntoInicial()
    {
        return m_vec3PuntoInicial;
    }
    
    private TVector3 GetPuntoFinal()
    {
        return m_vec3PuntoFinal;
    }

    private float GetParamInicial()
    {
        return m_fParamInicial;
    }

    public float GetParamFinal()
    {
        return m_fParamFinal;
    }

    /// <summary>
    /// Gives false unless the path is ready and EsDeManiobras is true for its first edge. Then it
    /// scans from the first edge and gives true at the first edge with EsDeManiobras false or a
    /// uIdGrupo different from the first edge's; edges that resolve to null are skipped. Example:
    /// three marked edges with groups 7, 7, 9 give true at the third.
    /// </summary>
    public bool SaleDelLazo()
    {
        bool result = false;
        if (IsOk())
        {
            uint numAristas = GetNumAristas();
            if (GetArista(0u).EsDeManiobras())
            {
                uint uIdGrupo = GetArista(0u).uIdGrupo;
                uint i = 0u;
                while (!result && i < numAristas)
                {
                    TRailArista arista = GetArista(i);
                    if (arista != null)
                    {
                        result = (!arista.EsDeManiobras() || arista.uIdGrupo != uIdGrupo);
                    }
                    i += 1u;
                }
            }
        }
        return result;
    }
    public void SetEscenario(int iEscenario)
    {
        m_iEscenario = iEscenario;
    }
    
    public void SetPuntoInicial(TVector3 pInit)
    {
        m_vec3PuntoInicial = pInit;
    }

    public void SetPuntoFinal(TVector3 pEnd)
    {
        m_vec3PuntoFinal = pEnd;
    }

    public void SetParamInicial(float fParam)
    {
        m_fParamInicial = fParam;
    }

    public void SetParamFinal(float fParam)
    {
        m_fParamFinal = fParam;
    }

    /// <summary>
    /// Replaces the node list with uNumNodos null slots for CreaNodosAPartirDeAristas to fill; zero
    /// leaves no array and a count of zero. Both branches return TB_FALSE.
    /// </summary>
    public int InitNodos(uint uNumNodos)
    {
        int result = 1;
        m_papListaNodos = null;
        m_uNumNodos = 0u;
        if (uNumNodos != 0u)
        {
            m_papListaNodos = new TRailNodo[(int)uNumNodos];
            m_uNumNodos = uNumNodos;
            for (uint i = 0u; i < uNumNodos; i += 1u)
            {
                m_papListaNodos[(int)i] = null;
            }
            result = (int)TBool.TB_FALSE;
        }
        else
        {
            result = (int)TBool.TB_FALSE;
        }
        return result;
    }

    /// <summary>
    /// Replaces the id list with uNumAristas holders from Arrays.NewArray; zero leaves no array and
    /// a count of zero. Both branches return TB_FALSE.
    /// </summary>
    public int InitAristas(uint uNumAristas)
    {
        int result = 1;
        m_pauListaIdArista = null;
        m_uNumAristas = 0u;
        if (uNumAristas != 0u)
        {
            m_pauListaIdArista = Arrays.NewArray<IdxHolder>(uNumAristas);
            m_uNumAristas = uNumAristas;
            result = (int)TBool.TB_FALSE;
        }
        else
        {
            result = (int)TBool.TB_FALSE;
        }
        return result;
    }

    public TRailNodo GetDirPosicionNodo(uint i)
    {
        return m_papListaNodos[(int)i];
    }

    /// <summary>
    /// Returns the holder object itself, so a caller can write an id into it in place, as
    /// RAILPF_FindPath does.
    /// </summary>
    public CRailPath.IdxHolder GetDirPosicionIdxArista(uint i)
    {
        return m_pauListaIdArista[(int)i];
    }

    /// <summary>
    /// Needs the ids filled and a node list sized to the edge count plus one, as RAILPF_FindPath
    /// prepares. A single edge gives its two nodes in the edge's own stored order; longer lists
    /// join neighbouring edges through CalcNodoComun. Returns 1 with the nodes untouched when the
    /// scenario has no rail system.
    /// </summary>
    public int CreaNodosAPartirDeAristas()
    {
        int result = 1;
        CSistemaRailes sistemaRailesByEscenario = g_pMundo.GetMundoRailes().GetSistemaRailesByEscenario(m_iEscenario);
        if (sistemaRailesByEscenario != null)
        {
            TRailArista pArista = null;
            TRailNodo pNodoComun = null;
            TRailNodo pOtroDeArista = null;
            TRailNodo ppOtroDeAristaSiguiente = null;
            if (m_uNumAristas == 1u)
            {
                pArista = sistemaRailesByEscenario.GetAristaById(m_pauListaIdArista[0].anIndex);
                m_papListaNodos[0] = pArista.pNodo0;
                m_papListaNodos[1] = pArista.pNodo1;
                result = (int)TBool.TB_FALSE;
            }
            else
            {
                TRailArista pArista2 = (m_uNumAristas != 0u) ? sistemaRailesByEscenario.GetAristaById(m_pauListaIdArista[0].anIndex) : null;
                uint i;
                // For segments A, B, C the result is [far end of A, A∩B, B∩C, far end of C]. The
                // loop exits with i equal to the segment count, which is the last junction slot.
                for (i = 1u; i < m_uNumAristas; i += 1u)
                {
                    pArista = sistemaRailesByEscenario.GetAristaById(m_pauListaIdArista[(int)i].anIndex);
                    CalcNodoComun(pArista2, pArista, ref pNodoComun, ref pOtroDeArista, ref ppOtroDeAristaSiguiente);
                    if (i == 1u)
                    {
                        // The far end of the first edge is known only once its neighbour is, so
                        // slot 0 is set on the first pass.
                        m_papListaNodos[0] = pOtroDeArista;
                    }
                    m_papListaNodos[(int)i] = pNodoComun;
                    pArista2 = pArista;
                }
                m_papListaNodos[(int)i] = ppOtroDeAristaSiguiente;
                result = (int)TBool.TB_FALSE;
            }
        }
        return result;
    }

    /// <summary>
    /// Tests the four endpoint pairings in a fixed order and uses the first match. Example: edges
    /// (n1,n2) and (n2,n3) match on pNodo1 == pNodo0, giving common n2, n1 as the first edge's
    /// other end and n3 as the second's. When they share no node, or either is null, both other-end
    /// outputs become null while ppNodoComun keeps its earlier value.
    /// </summary>
    public void CalcNodoComun(TRailArista pArista, TRailArista pAristaSiguiente, ref TRailNodo ppNodoComun, ref TRailNodo ppOtroDeArista, ref TRailNodo ppOtroDeAristaSiguiente)
    {
        TRailNodo pOtroDeArista = null;
        TRailNodo pOtroDeAristaSiguiente = null;
        if (pArista != null && pAristaSiguiente != null)
        {
            if (pArista.pNodo0 == pAristaSiguiente.pNodo0)
            {
                ppNodoComun = pArista.pNodo0;
                pOtroDeArista = pArista.pNodo1;
                pOtroDeAristaSiguiente = pAristaSiguiente.pNodo1;
            }
            else if (pArista.pNodo0 == pAristaSiguiente.pNodo1)
            {
                ppNodoComun = pArista.pNodo0;
                pOtroDeArista = pArista.pNodo1;
                pOtroDeAristaSiguiente = pAristaSiguiente.pNodo0;
            }
            else if (pArista.pNodo1 == pAristaSiguiente.pNodo0)
            {
                ppNodoComun = pArista.pNodo1;
                pOtroDeArista = pArista.pNodo0;
                pOtroDeAristaSiguiente = pAristaSiguiente.pNodo1;
            }
            else if (pArista.pNodo1 == pAristaSiguiente.pNodo1)
            {
                ppNodoComun = pArista.pNodo1;
                pOtroDeArista = pArista.pNodo0;
                pOtroDeAristaSiguiente = pAristaSiguiente.pNodo0;
            }
        }
        ppOtroDeArista = pOtroDeArista;
        ppOtroDeAristaSiguiente = pOtroDeAristaSiguiente;
    }

    private bool m_bOk;
    private CRailPath.TTipo m_enmTipoPath;
    private uint m_uNumNodos;
    /// <summary>
    /// Junction nodes in travel order; after CreaNodosAPartirDeAristas there is one more node than
    /// edges.
    /// </summary>
    private TRailNodo[] m_papListaNodos;
    private uint m_uNumAristas;
    private CRailPath.IdxHolder[] m_pauListaIdArista;
    private int m_iEscenario;
    private TVector3 m_vec3PuntoInicial;
    private TVector3 m_vec3PuntoFinal;
    private float m_fParamInicial;
    private float m_fParamFinal;

    /// <summary>
    /// Wraps an edge id in a reference type so it can be written through the object
    /// GetDirPosicionIdxArista returns.
    /// </summary>
    [System.Serializable]
    public class IdxHolder
    {
        public uint anIndex;
    }
    public enum TTipo
    {
        TP_NORMAL,
        TP_CICLICA
    }
}
