/*
 * Holds the map's nodes and edges, built from NODOS and ARISTAS entries. Init creates every node
 * before any edge, since edge Init looks nodes up by id. InitPostBichos must follow once creatures
 * exist, reading ARISTAS entries in the same index order. Run ages every edge weight, lookups scan
 * the arrays by token or id, and the Destruye methods mark nodes or edges destroyed.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class MI_CMapa
{
    private MI_CArista[] m_aAristas;
    private uint m_uNumAristas;
    private MI_CNodo[] m_aNodos;
    private uint m_uNumNodos;
    private bool m_bOk;

    //////////////////
    // cMapaInteres public
    public MI_CMapa()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Errors from every node and edge are OR-ed together, so one failure makes the map not ready
    /// and returns 1; a null pMsb leaves an empty map and returns 0.
    /// </summary>
    public int Init(CMsb pMsb)
    {
        int iErr = 0;
        BorraVars();

        if (pMsb != null)
        {
            m_bOk = true;

            CMsb pMsbNodos, pMsbAristas;
            uint i;
            
            pMsbNodos = pMsb.FindKey("NODOS");
            m_uNumNodos = (uint)pMsbNodos.GetNumIndexed();
            m_aNodos = Arrays.NewArray<MI_CNodo>(m_uNumNodos);
            for (i=0; i<m_uNumNodos; i++)
                iErr |= GetNodo(i).Init(pMsbNodos.GetByIndex((int)i));

            pMsbAristas = pMsb.FindKey("ARISTAS");
            m_uNumAristas = (uint)pMsbAristas.GetNumIndexed();
            m_aAristas = Arrays.NewArray<MI_CArista>(m_uNumAristas);
            for (i=0; i<m_uNumAristas; i++)
                iErr |= GetArista(i).Init(pMsbAristas.GetByIndex((int)i), this);
        }

        m_bOk = (iErr==0);
        if (iErr != 0)
            return 1;
        return 0;
    }

    /// <summary>
    /// Relies on Init having sized the edge array; ARISTAS entry i goes to edge i.
    /// </summary>
    public int InitPostBichos(CMsb pMsb)
    {
        int iErr = 0;
        CMsb pMsbAristas;
        pMsbAristas = pMsb.FindKey("ARISTAS");
        for (uint i=0; i<m_uNumAristas; i++)
            iErr |= GetArista(i).InitPostBichos(pMsbAristas.GetByIndex((int)i));

        if (iErr != 0)
            return 1;
        return 0;
    }

    public void End()
    {
        if (IsOk()) LiberaVars();
		m_bOk = false;
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// Each call lowers every edge weight by one; see MI_CArista.GetPesoEnvejecido.
    /// </summary>
    public void Run()
    {
        uint i;
        i = m_uNumAristas;
        while (i-- != 0)
            GetArista(i).GetPesoEnvejecido();
    }

    public MI_CNodo GetNodo(string TokenNodo) 
    {
        MI_CNodo pNodo=null;
        uint i;
        // Scans from the last node down and stops at the first match, so with duplicate tokens the
        // highest index wins; returns null when none match.
        for (i=m_uNumNodos; i-- != 0 && (pNodo == null); )
        {
            pNodo = GetNodo(i);
            if (Base.strcmp(pNodo.GetToken(), TokenNodo) != 0)
                pNodo=null;
        }
        return pNodo;
    }
    public MI_CArista GetArista(string TokenArista)
    {
        MI_CArista pArista=null;
        uint i;
        for (i=m_uNumAristas; i-- != 0 && (pArista == null); )
        {
            pArista = GetArista(i);
            if (Base.strcmp(pArista.GetToken(), TokenArista) != 0)
                pArista=null;
        }
        return pArista;
    }

    /// <summary>
    /// Out-of-range indexes return null instead of throwing.
    /// </summary>
    public MI_CNodo GetNodo(uint uNodo)
    {
        if (uNodo >= m_uNumNodos)
            return null;
        return m_aNodos[uNodo];
    }

    public MI_CArista GetArista(uint uArista)
    {
        if (uArista >= m_uNumAristas)
            return null;
        return m_aAristas[uArista];
    }

    public uint GetNumAristas() { return m_uNumAristas; }
    public uint GetNumNodos() { return m_uNumNodos; }

    public void DestruyeNodo(string tokenNodo)
    {
        MI_CNodo pNodo;
        pNodo = GetNodo(tokenNodo);
        if (pNodo != null)
            pNodo.Destruye();
    }
    public void DestruyeNodo(uint uId)
    {
        MI_CNodo pNodo;
        pNodo = GetNodoPorId(uId);
        if (pNodo != null)
            pNodo.Destruye();
    }
		
    public void DestruyeArista(string TokenArista)
    {
        MI_CArista pArista;
        pArista = GetArista(TokenArista);
        if (pArista != null)
            pArista.Destruye();
    }
    public void DestruyeArista(uint uId)
    {
        MI_CArista pArista;
        pArista = GetAristaPorId(uId);
        if (pArista != null)
            pArista.Destruye();
    }

    /// <summary>
    /// Like the token search, scans from the end, so duplicate ids resolve to the highest index.
    /// </summary>
    public MI_CNodo GetNodoPorId(uint uId)
    { 
        uint i;
        MI_CNodo pNodoEncontrado = null;
        for (i=m_uNumNodos; i--!=0 && (pNodoEncontrado == null); )
            if (GetNodo(i).GetId() == uId)
                pNodoEncontrado = GetNodo(i);
        return pNodoEncontrado;
    }

    public MI_CArista GetAristaPorId(uint uId)
    {
        uint i;
        MI_CArista pAristaEncontrada = null;
        for (i=m_uNumAristas; i--!=0 && (pAristaEncontrada == null); )
            if (GetArista(i).GetId() == uId)
                pAristaEncontrada = GetArista(i);
        return pAristaEncontrada;
    }

    /// <summary>
    /// Considers only nodes that have a token and a sector in the same scene as Pos. bOk lets the
    /// first candidate set the starting distance, and ties keep the earlier node. Returns null when
    /// no node qualifies.
    /// </summary>
    public string GetTokenNodoMasCercano(TDescriptorPosicion Pos)
    {
        string pToken = null;
        float dist = 0.0f;
        bool bOk=false;
        for (uint i = 0; i<m_uNumNodos; i++)
        {
            MI_CNodo pNodo = GetNodo(i);
            if (pNodo.GetToken()!=null && (pNodo.GetDescPos().pSector!=null))
            {
                if (pNodo.GetDescPos().pSector.GetIndiceEscenario() == Pos.pSector.GetIndiceEscenario())
                {
                    float d = GlobalMembers.Dist2VectorXY(Pos.Posicion, pNodo.GetDescPos().Posicion);
                    if (d < dist || !bOk)
                    {
                        bOk = true;
                        dist = d;
                        pToken = pNodo.GetToken();
                    }
                }
            }
        }
        return pToken;
    }


    /////////////
    // Serialise
    public int Serialise(ISavRW _pRW)
    {
        m_bOk = _pRW.savType(m_bOk);
        miSav(_pRW);
        return 0;
    }
    
    //////////////////
    // cMapaInteres private
    private void BorraVars()
    {
        m_uNumAristas = 0;
        m_aAristas = null;
        m_uNumNodos = 0;
        m_aNodos = null;
    }
    private void LiberaVars()
    {
        while (m_uNumAristas-- != 0)
            m_aAristas[m_uNumAristas].End();
        m_aAristas = null;
        while (m_uNumNodos-- != 0)
            m_aNodos[m_uNumNodos].End();
        m_aNodos = null;
    }

    private int miSav(ISavRW pRW)
    {
        int iErr = 0;
        uint i;
        i = m_uNumAristas;
        while (i-- != 0)
            iErr |= GetArista(i).Serialise(pRW);
        if (iErr != 0)
            return 1;
        return 0;
    }
}
