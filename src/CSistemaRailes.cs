using UnityEngine;

public class CSistemaRailes
{
    private bool m_bOk; //Indica si ha sido iniciado con exito
    private int m_iEscenario; //Indica el escenario para el cual está pensado el sistema de rutas

    private uint m_uNumNodos; //Número de nodos
    private TRailNodo[] m_paListaDeNodos; //Vecor de nodos

    private uint m_uNumAristas; //Número de aristas
    private TRailArista[] m_paListaDeAristas; //Vector de aristas

    private uint m_uNumeroVisita; //Contador del número de visitas del subtest

    private CLinkedList<uint> m_ListaAristasNoActivas;

    #region Funciones Base Clase
    public CSistemaRailes()
    {
        m_bOk = false;
        m_ListaAristasNoActivas = new CLinkedList<uint>();
    }
    /// <summary>
    /// Any earlier state is released first, so Init can be called again. Node and edge arrays stay
    /// null until InitNodos and InitAristas run.
    /// </summary>
    public int Init ()
    {
         //End for safety.
        End();
        BorraVars();
        m_bOk = true;
        return(0);
    }
    public void End ()
    {
        if (IsOk() == true)
        {
            LiberaVars();
            m_bOk = false;
        }
    }
    public bool IsOk ()
    {
        return(m_bOk);
    }
    #endregion
    #region Funciones Propias Clase
    public int GetEscenario() { return m_iEscenario; }
    public uint GetNumNodos() { return m_uNumNodos; }
    public TRailNodo GetNodo(uint i)
    {
        return m_paListaDeNodos[i];
    }
    /// <summary>
    /// Linear search; returns null when no node has the id.
    /// </summary>
    public TRailNodo GetNodoById(uint id)
    {
        for (uint i = 0; i < m_uNumNodos; ++i)
        {
            if (m_paListaDeNodos[i].uId == id)
            {
                return (m_paListaDeNodos[i]);
            }
        }
        return null;
    }
    public uint GetNumAristas() { return m_uNumAristas; }
    public TRailArista GetArista(uint i)
    {
        return m_paListaDeAristas[i];
    }
    /// <summary>
    /// Linear search; returns null when no edge has the id.
    /// </summary>
    public TRailArista GetAristaById(uint id)
    {
        for (uint i = 0; i < m_uNumAristas; ++i)
        {
            if (m_paListaDeAristas[i].uId == id)
            {
                return (m_paListaDeAristas[i]);
            }
        }
        return null;
    }
    /// <summary>
    /// Unknown ids and edges already inactive are ignored. The flag is cleared only when the id is
    /// inserted into the inactive list, so the list and the flags stay in step.
    /// </summary>
    public void DesactivaArista(uint uId)
    {
        TRailArista pArista = GetAristaById(uId);
        if (pArista != null && pArista.bActiva)
        {
            if (m_ListaAristasNoActivas.Inserta(pArista.uId))
            {
                pArista.bActiva = false;
            }
        }
    }
    /// <summary>
    /// Starts a new visit pass by bumping the shared counter, so edges marked in an earlier pass no
    /// longer count as visited without touching every edge. Only when the counter would overflow is
    /// it wrapped to 1 and every edge's per-direction counters cleared to 0, so a stale mark cannot
    /// match the new pass number.
    /// </summary>
    public void ResetVisitaAristas()
    {
        if(m_uNumeroVisita < uint.MaxValue)
        {
            m_uNumeroVisita++;
        }
        else
        {
            m_uNumeroVisita = 1;

            for(uint i = 0; i < m_uNumAristas; i++)
            {
                m_paListaDeAristas[i].m_uNumeroVisita_SentidoDefecto = 0;
                m_paListaDeAristas[i].m_uNumeroVisita_SentidoContrario = 0;
            }
        }
    }

    //Función auxiliar que borra las variables de la clase
    void BorraVars()
    {
        m_iEscenario = 0;
        m_uNumNodos = 0;
        m_paListaDeNodos = null;
        m_uNumAristas = 0;
        m_paListaDeAristas = null;
        // Starts at 1 rather than 0, so edges whose counters are 0 are not yet taken as visited.
        m_uNumeroVisita = 1;
    }
    //Función auxiliar que libera los recurso de las variables de la clase
    void LiberaVars()
    {
        m_paListaDeNodos = null;
        m_paListaDeAristas = null;
    }

    //Función auxiliar que propaga el idGrupo a todo el grupo de aristas maniobrables descendientes
    void AsignaIdGrupoAJerarquiaAristasManiobrables(TRailArista pArista, uint uIdGrupo)
    {
        TRailNodo[] apNodo = Arrays.NewArray<TRailNodo>(2);
        // Stops at null edges, non-manoeuvring edges and the group id uint.MaxValue, so the
        // recursion ends at the boundary of the manoeuvring group.
        if (pArista != null && pArista.EsDeManiobras() && uIdGrupo != uint.MaxValue)
        {
            pArista.uIdGrupo = uIdGrupo;
            // Both directions are marked visited, so the check before recursing skips this edge
            // whichever way it is reached and the recursion cannot loop back.
            pArista.SetVisitada(true);
            pArista.SetVisitada(false);

            apNodo[0] = pArista.pNodo0;
            apNodo[1] = pArista.pNodo1;

            for (uint i = 0; i < 2; i++)
            {
                // The group spreads only through a node whose outgoing edges are all manoeuvring;
                // a node with any other edge ends the group there.
                if (apNodo[i] != null && UtilRailes.RAILUT_SonTodasLasAristasSalientesManiobrables(apNodo[i]) == true)
                {
                    for (uint uSalienteActual = 0; uSalienteActual < apNodo[i].uNumAristasSalientes; uSalienteActual++)
                    {
                        TRailArista pAux = apNodo[i].ppAristasSalientes[uSalienteActual];
                        // The edge itself is skipped, as are edges already reached in this pass
                        // from either direction.
                        if (pArista != pAux && pAux.EstaVisitada(true) == false && pAux.EstaVisitada(false) == false)
                        {
                            AsignaIdGrupoAJerarquiaAristasManiobrables(pAux, uIdGrupo);
                        }
                    }
                }
            }
        }
    }

    //Función que inicializa la lista de nodos
    public int InitNodos(uint uNumNodos)
    {
        int iRetVal = 1;
        m_paListaDeNodos = null;
        m_uNumNodos = 0;
        if (uNumNodos > 0)
        {
            m_paListaDeNodos = Arrays.NewArray<TRailNodo>(uNumNodos);
            m_uNumNodos = uNumNodos;
            iRetVal = 0;
        }
        return (iRetVal);
    }

    //Función que inicializa la lista de arostas
    public int InitAristas(uint uNumAristas)
    {
        int iRetVal = 1;
        m_paListaDeAristas = null;
        m_uNumAristas = 0;
        if (uNumAristas > 0)
        {
            m_paListaDeAristas = Arrays.NewArray<TRailArista>(uNumAristas);
            m_uNumAristas = uNumAristas;
            iRetVal = 0;
        }
        return (iRetVal);
    }

    //Función que indica el escenario al que pertenece los subtests
    public void SetEscenario(int iEscenario)
    {
        m_iEscenario = iEscenario;
    }
    //Función que devuelve la lista con los gids de las aristas no activas
    public CLinkedList<uint> GetpListaAristasNoActivas() { return m_ListaAristasNoActivas; }
    //Función que devuelve el numero de visitas en las aristas
    public uint GetNumVisitaAristas() { return m_uNumeroVisita; }

    //Función auxiliar que devuelve el indice en la lista de nodos del nodo con uId = id, si no lo encuentra devuelve -1
    int GetNodoIndexById(uint id)
    {
        for (uint i = 0; i < m_uNumNodos; ++i)
        {
            if (m_paListaDeNodos[i].uId == id)
            {
                return ((int)i);
            }
        }
        return (-1);
    }
    //Función auxiliar que devuelve el indice en la lista de aristas de la arista con uId = id, si no lo encuentra devvuelve -1
    int GetAristaIndexById(uint id)
    {
        for (uint i = 0; i < m_uNumAristas; ++i)
        {
            if (m_paListaDeAristas[i].uId == id)
            {
                return ((int)i);
            }
        }
        return (-1);
    }
    //Función auxiliar que comprueba que las aristas con uId = IdSRC y uId = IdDest tienen conectividad (por lo menos por un nodo)
    bool TieneConectividadAristas(uint uIdSrc, uint uIdDest)
    {

        // Precondition: both ids must exist. A missing id gives -1, which casts to uint.MaxValue
        // and makes the array index out of range.
        uint uIndexSRC = (uint)GetAristaIndexById(uIdSrc);
        uint uIndexDest = (uint)GetAristaIndexById(uIdDest);

        TRailArista pArista0 = m_paListaDeAristas[uIndexSRC];
        TRailArista pArista1 = m_paListaDeAristas[uIndexDest];

        //Comprobamos que los Nodos0 y Nodos1 de las aristas son los mismos
        if (pArista0.pNodo1 == pArista1.pNodo0 && pArista0.uNodo1Id == pArista1.uNodo0Id)
            return true;
        if (pArista0.pNodo1 == pArista1.pNodo1 && pArista0.uNodo1Id == pArista1.uNodo1Id)
            return true;
        if (pArista0.pNodo0 == pArista1.pNodo0 && pArista0.uNodo0Id == pArista1.uNodo0Id)
            return true;
        if (pArista0.pNodo0 == pArista1.pNodo1 && pArista0.uNodo0Id == pArista1.uNodo1Id)
            return true;

        //si no hay conexión devolvemos false
        return false;
    }
    //Función auxiliar que comprueba que os nodos con uId = IdSRC y uId = IdDest tienen conectividad (por lo menos por una arista)
    bool TieneConectividadNodos(uint uIdSrc, uint uIdDest)
    {
        bool bRetVal = false;

        // Same precondition as for edges: a missing node id casts -1 to uint.MaxValue and throws
        // on indexing.
        uint uIndexSRC = (uint)GetNodoIndexById(uIdSrc);
        uint uIndexDest = (uint)GetNodoIndexById(uIdDest);

        TRailNodo pArista0 = m_paListaDeNodos[uIndexSRC];
        TRailNodo pArista1 = m_paListaDeNodos[uIndexDest];

        // Only the source node's outgoing edges are checked, and the loop stops at the first edge
        // that reaches the destination node.
        for (uint i = 0; !bRetVal && i < pArista0.uNumAristasSalientes; ++i)
        {
            if (pArista0.ppAristasSalientes[i].pNodo0 == pArista1 ||
                pArista0.ppAristasSalientes[i].pNodo1 == pArista1)
            {
                bRetVal = true;
            }
        }

        return bRetVal;
    }

    //Función que crea grupos de aristas maniobrables en busqueda de obtener un rendimiento mejor en la detección de colisiones.
    public void CreaGruposAristasManiobrables()
    {
        // Needs Init to have run. Group ids are numbered in edge-list order starting at 0, and one
        // new id is used for each manoeuvring edge not yet reached by an earlier group.
        if (IsOk())
        {
            uint uIdGrupoActual = 0;
            // Opens a fresh visit pass, so marks left by earlier graph searches do not keep edges
            // out of a group.
            ResetVisitaAristas();
            for (uint i = 0; i < m_uNumAristas; i++)
            {
                TRailArista pAux = m_paListaDeAristas[i];
                if (pAux.EsDeManiobras() && pAux.EstaVisitada(true) == false && pAux.EstaVisitada(false) == false)
                {
                    AsignaIdGrupoAJerarquiaAristasManiobrables(pAux, uIdGrupoActual);
                    uIdGrupoActual++;
                }
            }
        }
    }
    #endregion
} //CSistemaRailes
