/*
 * Finds a route between two rail edges with a best-first search that ranks partial routes by cost
 * so far plus an estimate from GetEstimation, and writes the result into a CRailPath. Search nodes
 * live in a static pool and in an open list, a circular doubly linked list around a static
 * sentinel that InsertSort keeps sorted by ascending F, so the head is the cheapest. RAILPF_Init
 * must run first to set up the pool; each RAILPF_FindPath then resets the pool, the sentinel and
 * the edges' visited marks and expands the head through TreatNode until NodoLlegado accepts it or
 * the list empties. The route is rebuilt by following father links back from the accepted node.
 */
using Unity.Mathematics;
using static Globals;

public class RailPathFinder
{
    /// <summary>
    /// Ends any previous pool, then initialises it with nMaximoNumeroDeTramosDeRail; gives TB_FALSE
    /// on success and 1 otherwise, in which case the sentinel is not linked.
    /// </summary>
    public static int RAILPF_Init(uint nMaximoNumeroDeTramosDeRail)
    {
        RAILPF_End();
        int result = 1;
        if (RailPathFinder.s_poolOfSearchNodes.Init(nMaximoNumeroDeTramosDeRail) == (int)TBool.TB_FALSE)
        {
            RailPathFinder.InitSentinel();
            result = (int)TBool.TB_FALSE;
        }
        return result;
    }

    /// <summary>
    /// Returns 1 without searching if the start edge lacks a node, the destination edge or path is
    /// null, or the path fails Init. bSentidoInicialDefecto true makes s_uNodoEntrada 0, so
    /// SonAristasUnibles rejects leaving the start edge through pNodo0 unless bit 1 of uFlags is
    /// set. The result is 1 when no route is found, else what CreaNodosAPartirDeAristas returns.
    /// </summary>
    public static int RAILPF_FindPath(TRailArista pAristaInicio, float fParamInicio, bool bSentidoInicialDefecto, TVector3 pSrcPos, TSector pSrcSector, TRailArista pAristaDestino, float fParamFin, TVector3 pDestPos, TSector pDestSector, CRailPath pDestRailPath, uint uFlags)
    {
        int result = 1;
        if (pAristaInicio != null && pAristaInicio.pNodo0 != null && pAristaInicio.pNodo1 != null
			&& pAristaDestino != null && pDestRailPath != null
				&& pDestRailPath.Init() == (int)TBool.TB_FALSE)
        {
            RailPathFinder.s_uNodoEntrada = (bSentidoInicialDefecto ? 0u : 1u);
            pDestRailPath.SetTipoPath(CRailPath.TTipo.TP_NORMAL);
            pDestRailPath.SetEscenario((int)pAristaInicio.pNodo0.uEscenario);
            pDestRailPath.SetPuntoInicial(pSrcPos);
            pDestRailPath.SetPuntoFinal(pDestPos);
            pDestRailPath.SetParamInicial(fParamInicio);
            pDestRailPath.SetParamFinal(fParamFin);
            CSistemaRailes pSistemaRailes = pAristaInicio.pNodo0.pSistemaRailes;
            if (pSistemaRailes != null)
            {
                // Each search starts with an empty pool and list and clears the visited marks of
                // the whole rail system, so marks from an earlier search cannot block edges.
                RailPathFinder.InitSentinel();
                RailPathFinder.s_poolOfSearchNodes.Reset();
                pSistemaRailes.ResetVisitaAristas();
                RailPathFinder.TRailHeuristicNode trailHeuristicNode = RailPathFinder.TreatInitialNode(RailPathFinder.s_sentinel, pSrcSector, pAristaInicio, fParamInicio, bSentidoInicialDefecto);
                // Stops when NodoLlegado accepts the head, or when the list is empty, which shows
                // as the sentinel being its own next.
                while (trailHeuristicNode != RailPathFinder.s_sentinel && !RailPathFinder.NodoLlegado(ref trailHeuristicNode, pAristaDestino, fParamFin, uFlags))
                {
                    trailHeuristicNode = RailPathFinder.TreatNode(RailPathFinder.s_sentinel, trailHeuristicNode, pAristaInicio, pAristaDestino, pSrcSector, uFlags, pSrcPos, pDestPos, fParamFin);
                }
                // Depth counts the edges on the father chain including the start edge, so a goal
                // at depth 3 gives three ids and four nodes.
                if (trailHeuristicNode != RailPathFinder.s_sentinel && pDestRailPath.InitAristas(trailHeuristicNode.GetDepth()) == (int)TBool.TB_FALSE && pDestRailPath.InitNodos(trailHeuristicNode.GetDepth() + 1u) == (int)TBool.TB_FALSE)
                {
                    // Walks from the goal back through the fathers and fills the ids from the last
                    // slot down. indiceArista wraps past zero only after the start node, whose father is
                    // null, ends the loop.
                    uint indiceArista = trailHeuristicNode.GetDepth() - 1u;
                    while (trailHeuristicNode != null)
                    {
                        pDestRailPath.GetDirPosicionIdxArista(indiceArista).anIndex = trailHeuristicNode.GetpArista().uId;
                        trailHeuristicNode = trailHeuristicNode.GetpFather();
                        indiceArista -= 1u;
                    }
                    result = pDestRailPath.CreaNodosAPartirDeAristas();
                }
            }
        }
        return result;
    }

    public static void RAILPF_End()
    {
        RailPathFinder.s_poolOfSearchNodes.End();
    }

    /// <summary>
    /// A sentinel linked to itself both ways is the empty open list.
    /// </summary>
    private static void InitSentinel()
    {
        RailPathFinder.s_sentinel.SetNext(RailPathFinder.s_sentinel);
        RailPathFinder.s_sentinel.SetPrev(RailPathFinder.s_sentinel);
    }
    /// <summary>
    /// Adds pNode to the pool and links the node Add returns, not pNode, into the list. The walk
    /// passes nodes with strictly lower F and inserts before the first with equal or higher F, so a
    /// new node goes ahead of older ties. Example: F [3,5,8] plus a new 5 gives [3,5new,5,8]. If
    /// Add returns null nothing is linked and the sentinel is returned.
    /// </summary>
    private static RailPathFinder.TRailHeuristicNode InsertSort( RailPathFinder.TRailHeuristicNode pSentinel, RailPathFinder.TRailHeuristicNode pNode)
    {
        RailPathFinder.TRailHeuristicNode trailHeuristicNode = pSentinel;
        RailPathFinder.TRailHeuristicNode trailHeuristicNode2 = RailPathFinder.s_poolOfSearchNodes.Add(pNode);
        if (trailHeuristicNode2 != null)
        {
            do
            {
                trailHeuristicNode = trailHeuristicNode.GetpNext();
            }
            while (trailHeuristicNode != pSentinel && trailHeuristicNode2.SoyPeorQue(trailHeuristicNode));
            trailHeuristicNode = trailHeuristicNode.GetpPrev();
            trailHeuristicNode2.SetNext(trailHeuristicNode.GetpNext());
            trailHeuristicNode2.SetPrev(trailHeuristicNode);
            trailHeuristicNode.GetpNext().SetPrev(trailHeuristicNode2);
            trailHeuristicNode.SetNext(trailHeuristicNode2);
        }
        else
        {
            trailHeuristicNode2 = pSentinel;
        }
        return trailHeuristicNode2;
    }
    /// <summary>
    /// Unlinks the node from its neighbours but leaves its own links and father in place; the
    /// father link is still needed to rebuild the route.
    /// </summary>
    private static void DeleteNode( RailPathFinder.TRailHeuristicNode pNode)
    {
        RailPathFinder.TRailHeuristicNode trailHeuristicNode = pNode.GetpPrev();
        if (trailHeuristicNode != null)
        {
            trailHeuristicNode.SetNext(pNode.GetpNext());
        }
        trailHeuristicNode = pNode.GetpNext();
        if (trailHeuristicNode != null)
        {
            trailHeuristicNode.SetPrev(pNode.GetpPrev());
        }
    }
    /// <summary>
    /// The start node has depth 1, G and H 0, no father, T at the start parameter and the given
    /// direction; its edge is marked visited for that direction before the list head is returned.
    /// </summary>
    private static RailPathFinder.TRailHeuristicNode TreatInitialNode(
    RailPathFinder.TRailHeuristicNode pSentinel, TSector pInitSector, TRailArista pInitArista, float fInitT, bool bSentidoInicialPorDefecto)
    {
        RailPathFinder.TRailHeuristicNode trailHeuristicNode = new RailPathFinder.TRailHeuristicNode();
        trailHeuristicNode.SetRailArista(pInitArista);
        trailHeuristicNode.SetT(fInitT);
        trailHeuristicNode.SetEsSentidoDef(bSentidoInicialPorDefecto);
        trailHeuristicNode.SetDepth(1u);
        trailHeuristicNode.SetG(0f);
        pInitArista.SetVisitada(bSentidoInicialPorDefecto);
        RailPathFinder.InsertSort(pSentinel, trailHeuristicNode);
        return pSentinel.GetpNext();
    }
    /// <summary>
    /// Removes the current node from the list, then tries every outgoing edge of each of its edge's
    /// two end nodes. A candidate must pass SonAristasUnibles; an active edge not yet visited from
    /// the end it would be entered at is expanded normally, any other goes to
    /// ExpandeArista_Visitada. Returns the new head, or the sentinel when nothing is left.
    /// </summary>
    private static RailPathFinder.TRailHeuristicNode TreatNode(
      RailPathFinder.TRailHeuristicNode pSentinel,
      RailPathFinder.TRailHeuristicNode pCurrHNode,
      TRailArista pInitArista,
      TRailArista pEndArista,
      TSector pSrcSector,
      uint nFlags,
      TVector3 pPosInicial,
      TVector3 pPosFinal,
      float fTFinal)
    {
        TRailNodo[] nodos = Arrays.NewArray<TRailNodo>(2);
        TRailArista pArista = pCurrHNode.GetpArista();
        RailPathFinder.DeleteNode(pCurrHNode);
        nodos[0] = pArista.pNodo0;
        nodos[1] = pArista.pNodo1;
        for (uint indiceNodo = 0u; indiceNodo < 2u; indiceNodo += 1u)
        {
            for (uint indiceSaliente = 0u; indiceSaliente < nodos[(int)indiceNodo].uNumAristasSalientes; indiceSaliente += 1u)
            {
                TRailArista trailArista = nodos[(int)indiceNodo].ppAristasSalientes[(int)indiceSaliente];
                // True when the candidate would be entered at its pNodo0; this keys the visited
                // check and matches the mark the expand methods set.
                bool bAristaInicial = RailPathFinder.EsSentidoHipoteticoAristaDestinoDefecto(pArista, trailArista);
                // A start node has no father, so s_uNodoEntrada, set from the caller's direction,
                // gives its entry end.
                uint nParam = (pCurrHNode.GetpFather() != null) ? pCurrHNode.GetFatherParam() : RailPathFinder.s_uNodoEntrada;
                if (trailArista != null && RailPathFinder.SonAristasUnibles(pArista, trailArista, nodos[(int)indiceNodo], nParam, nFlags))
                {
                    if (!trailArista.EstaVisitada(bAristaInicial) && trailArista.bActiva)
                    {
                        RailPathFinder.ExpandeArista_NoVisitada(pSentinel, pCurrHNode, trailArista, pEndArista, pPosInicial, pSrcSector, pPosFinal, nodos[(int)indiceNodo], indiceNodo);
                    } else
                    {
                        RailPathFinder.ExpandeArista_Visitada(pSentinel, pCurrHNode, trailArista, pInitArista, pEndArista, pPosInicial, pSrcSector, pPosFinal, fTFinal, nodos[(int)indiceNodo], indiceNodo);
                    }
                }
            }
        }
        return pSentinel.GetpNext();
    }

	/// <summary>
	/// Gives float.MaxValue if an argument is null. Leaving the start edge costs the distance from
	/// pSrcPoint to the node both edges share; any later move costs the whole length of the source
	/// edge. If no node is shared, the distance is measured from the zero vector.
	/// </summary>
	private static float GetCost(TRailArista pAristaSrc, TRailArista pAristaDest, bool bAristaInicial, TVector3 pSrcPoint, TVector3 pDestPoint, TSector pSrcSector)
	{
		float result = float.MaxValue;
		TVector3 v = default(TVector3);
		if (pAristaSrc != null && pAristaDest != null && pSrcSector != null)
		{
			if (bAristaInicial)
			{
				RailPathFinder.CalcPosComun(pAristaSrc, pAristaDest, ref v);
				result = GlobalMembers.DistVector(v, pSrcPoint);
			}
			else
			{
                result = RailPathFinder.CalcLenArista(pAristaSrc);
			}
		}
		return result;
	}
    

    /// <summary>
    /// Measures from the middle of pAristaSrc, or from pSrcPoint when bAristaInicial is true, to
    /// the middle of pAristaFinal, with each middle's height replaced by the ground height of the
    /// sector FindSectorCercano returns. Gives float.MaxValue if an argument is null or a sector
    /// lookup fails.
    /// </summary>
    private static float GetEstimation(TRailArista pAristaSrc, TRailArista pAristaFinal, bool bAristaInicial, TVector3 pSrcPoint, TVector3 pDestPoint, TSector pSrcSector)
	{
		float fFinalDist = float.MaxValue;
		TVector3 pFinalPos = default(TVector3);
		TVector3 pSrcPos = default(TVector3);
		TSector pSector = null;
		if (pAristaSrc != null && pAristaFinal != null && pSrcSector != null)
		{
			RailPathFinder.CalcPosCentralArista(pAristaFinal, ref pFinalPos);
			pSector = pSrcSector.GetMapa().FindSectorCercano(pSrcPoint, pFinalPos, pSrcSector);
			if (pSector != null)
			{
				pFinalPos.z = pSector.GetAltura(pFinalPos);
				if (bAristaInicial)
				{
					fFinalDist = GlobalMembers.DistVector(pFinalPos, pSrcPoint);
				}
				else
				{
					RailPathFinder.CalcPosCentralArista(pAristaSrc, ref pSrcPos);
					pSector = pSrcSector.GetMapa().FindSectorCercano(pSrcPoint, pSrcPos, pSrcSector);
					if (pSector != null)
					{
						pSrcPos.z = pSector.GetAltura(pSrcPos);
						fFinalDist = GlobalMembers.DistVector(pFinalPos, pSrcPos);
					}
				}
			}
		}
		return fFinalDist;
	}
    /// <summary>
    /// Builds the edge's Hermite curve with RAILUT_DefineCurva and returns CalcLenCurva's length;
    /// float.MaxValue when the edge or an end node is null.
    /// </summary>
    private static float CalcLenArista(TRailArista pArista)
    {
        float result = float.MaxValue;
        CCurvaHermite mcurva = new CCurvaHermite();
        if (pArista != null && pArista.pNodo0 != null && pArista.pNodo1 != null)
        {
            UtilRailes.RAILUT_DefineCurva(pArista, mcurva, 1f);
            result = mcurva.CalcLenCurva(0.25f);
        }
        return result;
    }
    /// <summary>
    /// Writes the position of the shared node, tested in the same order as CalcNodoComun; with a
    /// null pointer or no shared node, pDestPoint keeps its value.
    /// </summary>
    private static void CalcPosComun(TRailArista pArista, TRailArista pAristaSiguiente, ref TVector3 pDestPoint)
    {
        if (pArista != null && pAristaSiguiente != null && pArista.pNodo0 != null &&
            pArista.pNodo1 != null && pAristaSiguiente.pNodo0 != null && pAristaSiguiente.pNodo1 != null)
        {
            if (pArista.pNodo0 == pAristaSiguiente.pNodo0)
            {
                pDestPoint = pArista.pNodo0.vec3Pos;
                return;
            }
            if (pArista.pNodo0 == pAristaSiguiente.pNodo1)
            {
                pDestPoint = pArista.pNodo0.vec3Pos;
                return;
            }
            if (pArista.pNodo1 == pAristaSiguiente.pNodo0)
            {
                pDestPoint = pArista.pNodo1.vec3Pos;
                return;
            }
            if (pArista.pNodo1 == pAristaSiguiente.pNodo1)
            {
                pDestPoint = pArista.pNodo1.vec3Pos;
            }
        }
    }
    private static TRailNodo CalcNodoComun(TRailArista pSrc, TRailArista pDest)
    {
        TRailNodo result = null;
        if (pSrc != null && pDest != null)
        {
            if (pSrc.pNodo0 == pDest.pNodo0)
            {
                result = pSrc.pNodo0;
            }
            else if (pSrc.pNodo0 == pDest.pNodo1)
            {
                result = pSrc.pNodo0;
            }
            else if (pSrc.pNodo1 == pDest.pNodo0)
            {
                result = pSrc.pNodo1;
            }
            else if (pSrc.pNodo1 == pDest.pNodo1)
            {
                result = pSrc.pNodo1;
            }
        }
        return result;
    }

    /// <summary>
    /// Takes x and y from the curve at parameter 0.5 and the higher end node's z; with a null edge
    /// or end node, pDestPoint is left as it was.
    /// </summary>
    private static void CalcPosCentralArista(TRailArista pArista, ref TVector3 pDestPoint)
    {
        CCurvaHermite mcurva = new CCurvaHermite();
        TVector2 pDestPoint2 = default(TVector2);
        if (pArista != null && pArista.pNodo0 != null && pArista.pNodo1 != null)
        {
            float z = math.max(pArista.pNodo0.vec3Pos.z, pArista.pNodo1.vec3Pos.z);
            UtilRailes.RAILUT_DefineCurva(pArista, mcurva, 1f);
            mcurva.CalcPointByParam(0.5f, ref pDestPoint2);
            pDestPoint.x = pDestPoint2.x;
            pDestPoint.y = pDestPoint2.y;
            pDestPoint.z = z;
        }
    }
    /// <summary>
    /// nParam is the end through which pSrc was entered, 0 for pNodo0 and 1 for pNodo1; other
    /// values are rejected. The edges must pass ExisteContinuidad and then, unless bit 1 of nFlags
    /// is set, pNodo must not be that entry end. Example: pSrc entered at pNodo0 cannot be left
    /// through pNodo0 without the flag.
    /// </summary>
    private static bool SonAristasUnibles(TRailArista pSrc, TRailArista pDest, TRailNodo pNodo, uint nParam, uint nFlags)
    {
        bool result = false;
        if (pSrc != null && pDest != null && pNodo != null)
        {
            if (nParam == 0u || nParam == 1u)
            {
                if (RailPathFinder.ExisteContinuidad(pSrc, pDest))
                {
                    if ((nFlags & 1u) != 0u)
                    {
                        result = true;
                    }
                    else
                    {
                        result = (pNodo != ((nParam == 0u) ? pSrc.pNodo0 : pSrc.pNodo1));
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Finds the shared end, then takes -R1 or R4 from pSrc and R1 or -R4 from pDest, R1 at pNodo0
    /// and R4 at pNodo1, and asks Forman0Grados whether they agree. Example: pSrc meeting at its
    /// pNodo1 with R4 (1,0) and pDest at its pNodo0 with R1 (2,0) give cosine 1 and join; an edge
    /// against itself at pNodo0 gives -R1 and R1, cosine -1, and does not. No shared end gives
    /// false.
    /// </summary>
    private static bool ExisteContinuidad(TRailArista pSrc, TRailArista pDest)
    {
        int extremoSrc = -1;
        int extremoDest = -1;
        bool result = false;
        if (pSrc != null && pDest != null && pSrc.pNodo0 != null && pSrc.pNodo1 != null && pDest.pNodo0 != null && pDest.pNodo1 != null)
        {
            if (pSrc.pNodo0 == pDest.pNodo0)
            {
                extremoSrc = 0;
                extremoDest = 0;
            }
            else if (pSrc.pNodo0 == pDest.pNodo1)
            {
                extremoSrc = 0;
                extremoDest = 1;
            }
            else if (pSrc.pNodo1 == pDest.pNodo0)
            {
                extremoSrc = 1;
                extremoDest = 0;
            }
            else if (pSrc.pNodo1 == pDest.pNodo1)
            {
                extremoSrc = 1;
                extremoDest = 1;
            }
            if (extremoSrc != -1 && extremoDest != -1)
            {
                TVector2 tangenteSrc;
                if (extremoSrc == 0)
                {
                    tangenteSrc = new TVector2(-pSrc.vec2VecControlR1.x, -pSrc.vec2VecControlR1.y);
                }
                else
                {
                    tangenteSrc = new TVector2(pSrc.vec2VecControlR4.x, pSrc.vec2VecControlR4.y);
                }
                TVector2 tangenteDest;
                if (extremoDest == 0)
                {
                    tangenteDest = new TVector2(pDest.vec2VecControlR1.x, pDest.vec2VecControlR1.y);
                }
                else
                {
                    tangenteDest = new TVector2(-pDest.vec2VecControlR4.x, -pDest.vec2VecControlR4.y);
                }
                result = RailPathFinder.Forman0Grados(tangenteSrc, tangenteDest);
            }
        }
        return result;
    }
    /// <summary>
    /// Computes the cosine of the angle between a and b and accepts it when Base.DENTRO_ENTORNOi
    /// finds it within s_fAnguloUmbral of 1.
    /// </summary>
    private static bool Forman0Grados(TVector2 a, TVector2 b)
    {
        return Base.DENTRO_ENTORNOi((a.x * b.x + a.y * b.y) / (GlobalMembers.ModVector(a) * GlobalMembers.ModVector(b)), 1f, RailPathFinder.s_fAnguloUmbral);
    }

    /// <summary>
    /// Only a node on the destination edge can be accepted. With bit 1 of uFlags any arrival
    /// counts; otherwise a default-direction node needs T at or below fParaFin and any other needs
    /// T at or above it. Example: entering the destination at pNodo0 in the default direction gives
    /// T 0, accepted for any fParaFin of 0 or more.
    /// </summary>
    private static bool NodoLlegado(ref RailPathFinder.TRailHeuristicNode ppHNodo, TRailArista pAristaDestino, float fParaFin, uint uFlags)
    {
        bool result = false;
        if (pAristaDestino != null && ppHNodo != null && ppHNodo.GetpArista() == pAristaDestino)
        {
            if ((uFlags & 1u) != 0u)
            {
                result = true;
            } else if (ppHNodo.EsSentidoDef())
            {
                result = (ppHNodo.GetT() <= fParaFin);
            }
            else
            {
                result = (ppHNodo.GetT() >= fParaFin);
            }
        }
        return result;
    }

    private static bool EsSentidoHipoteticoAristaDestinoDefecto(TRailArista pSrcArista, TRailArista pDestArista)
    {
        bool result = false;
        if (pSrcArista != null && pDestArista != null)
        {
            TRailNodo trailNodo = RailPathFinder.CalcNodoComun(pSrcArista, pDestArista);
            if (trailNodo != null)
            {
                result = (pDestArista.pNodo0 == trailNodo);
            }
        }
        return result;
    }

    /// <summary>
    /// Builds a child for an edge not yet visited from this end: G adds GetCost to the parent's G,
    /// H is GetEstimation from the new edge to the end edge, T is 0 or 1 for the end entered, and
    /// the edge is marked visited from that end. With a null argument nothing is added.
    /// </summary>
    private static void ExpandeArista_NoVisitada(RailPathFinder.TRailHeuristicNode pSentinel, RailPathFinder.TRailHeuristicNode pCurrHNode, TRailArista pDestArista, TRailArista pEndArista, TVector3 pPosInicial, TSector pSrcSector, TVector3 pPosFinal, TRailNodo pNodoExpandiendose, uint uNumNodoExpandiendose)
    {
        RailPathFinder.TRailHeuristicNode trailHeuristicNode = new RailPathFinder.TRailHeuristicNode();
        if (pSentinel != null && pCurrHNode != null && pDestArista != null && pEndArista != null && pSrcSector != null && pNodoExpandiendose != null)
        {
            TRailArista pArista = pCurrHNode.GetpArista();
            bool esSentidoDef;
            // esSentidoDef is true when a default-direction node is left through pNodo0, or any
            // other node through pNodo1; for a default-direction start node that is the end
            // SonAristasUnibles rejects without bit 1 of the flags, so the doubled cost weighs
            // moves needing that flag.
            if (pCurrHNode.EsSentidoDef())
            {
                esSentidoDef = (uNumNodoExpandiendose == 0u);
            }
            else
            {
                esSentidoDef = (uNumNodoExpandiendose == 1u);
            }
            float coste = RailPathFinder.GetCost(pArista, pDestArista, pCurrHNode.GetpFather() == null, pPosInicial, pPosFinal, pSrcSector);
            if (esSentidoDef)
            {
                coste *= 2f;
            }
            trailHeuristicNode.SetG(pCurrHNode.GetG() + coste);
            trailHeuristicNode.SetH(RailPathFinder.GetEstimation(pDestArista, pEndArista, false, pPosInicial, pPosFinal, pSrcSector));
            trailHeuristicNode.SetRailArista(pDestArista);
            trailHeuristicNode.SetFatherParam((uint)((pDestArista.pNodo0 == pNodoExpandiendose) ? 0 : 1));
            trailHeuristicNode.SetT((trailHeuristicNode.GetFatherParam() == 0u) ? 0f : 1f);
            trailHeuristicNode.SetFather(pCurrHNode);
            trailHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1u);
            bool bSentidoInicialPorDefecto = (pNodoExpandiendose == pDestArista.pNodo0);
            // Direction flips when leaving through pNodo0 into the new edge's pNodo0 or through
            // pNodo1 into its pNodo1, and is kept otherwise. Example: a default-direction edge
            // left through pNodo1 into the next edge's pNodo0 stays default.
            if ((uNumNodoExpandiendose == 0u && pNodoExpandiendose == pDestArista.pNodo0) || (uNumNodoExpandiendose == 1u && pNodoExpandiendose == pDestArista.pNodo1))
            {
                trailHeuristicNode.SetEsSentidoDef(!pCurrHNode.EsSentidoDef());
            }
            else
            {
                trailHeuristicNode.SetEsSentidoDef(pCurrHNode.EsSentidoDef());
            }
            RailPathFinder.InsertSort(pSentinel, trailHeuristicNode);
            pDestArista.SetVisitada(bSentidoInicialPorDefecto);
        }
    }
    /// <summary>
    /// Receives edges already visited or inactive, and adds a node only when that edge is both the
    /// start and the destination edge, so a route can come back onto the start edge to reach a goal
    /// on it. The child keeps the parent's G with H 0 and T equal to fTFinal, so whichever test
    /// NodoLlegado applies holds once it reaches the head.
    /// </summary>
    private static void ExpandeArista_Visitada(RailPathFinder.TRailHeuristicNode pSentinel, RailPathFinder.TRailHeuristicNode pCurrHNode, TRailArista pDestArista, TRailArista pInitArista, TRailArista pEndArista, TVector3 pPosInicial, TSector pSrcSector, TVector3 pPosFinal, float fTFinal, TRailNodo pNodoExpandiendose, uint uNumNodoExpandiendose)
    {
        RailPathFinder.TRailHeuristicNode trailHeuristicNode = new RailPathFinder.TRailHeuristicNode();
        if (pSentinel != null && pCurrHNode != null && pDestArista != null && pInitArista != null && pEndArista != null && pSrcSector != null && pNodoExpandiendose != null && pDestArista == pInitArista && pDestArista == pEndArista)
        {
            trailHeuristicNode.SetG(pCurrHNode.GetG());
            trailHeuristicNode.SetH(0f);
            trailHeuristicNode.SetRailArista(pDestArista);
            trailHeuristicNode.SetFatherParam((uint)((pDestArista.pNodo0 == pNodoExpandiendose) ? 0 : 1));
            trailHeuristicNode.SetT(fTFinal);
            trailHeuristicNode.SetFather(pCurrHNode);
            trailHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1u);
            bool bSentidoInicialPorDefecto = (pNodoExpandiendose == pDestArista.pNodo0);
            if ((uNumNodoExpandiendose == 0u && pNodoExpandiendose == pDestArista.pNodo0) || (uNumNodoExpandiendose == 1u && pNodoExpandiendose == pDestArista.pNodo1))
            {
                trailHeuristicNode.SetEsSentidoDef(!pCurrHNode.EsSentidoDef());
            }
            else
            {
                trailHeuristicNode.SetEsSentidoDef(pCurrHNode.EsSentidoDef());
            }
            RailPathFinder.InsertSort(pSentinel, trailHeuristicNode);
            pDestArista.SetVisitada(bSentidoInicialPorDefecto);
        }
    }
    private static void DumpPathToConsole(CRailPath pDestPath)
    {
        if (pDestPath != null)
        {
            for (uint i = 0u; i < pDestPath.GetNumNodos(); i += 1u)
            {
                pDestPath.GetNodo(i);
            }
        }
    }
    /// <summary>
    /// Entry end of the start node, 0 or 1 from bSentidoInicialDefecto; TreatNode reads it when a
    /// node has no father.
    /// </summary>
    private static uint s_uNodoEntrada;
    /// <summary>
    /// Every node linked into the open list, apart from the sentinel, comes from this pool, shared
    /// by all calls and reset at the start of each search.
    /// </summary>
    private static CPool<RailPathFinder.TRailHeuristicNode> s_poolOfSearchNodes = new CPool<RailPathFinder.TRailHeuristicNode>();
    /// <summary>
    /// Marks both ends of the open list; its next is the best node.
    /// </summary>
    private static RailPathFinder.TRailHeuristicNode s_sentinel = new RailPathFinder.TRailHeuristicNode();
    private const float s_fAnguloUmbral = 0.06f;
    /// <summary>
    /// One search step: an edge, cost G so far and estimate H, parameter T, travel direction, entry
    /// end, depth, a father for rebuilding the route, and prev and next links in the open list.
    /// </summary>
    private class TRailHeuristicNode
    {
        public TRailHeuristicNode()
        {
            InitAttributes();
        }
        public TRailHeuristicNode(TRailArista pArista)
        {
            InitAttributes();
            m_pRailArista = pArista;
        }
        public void Reset()
        {
            InitAttributes();
        }
        public void SetG(float fG)
        {
            m_fG = fG;
        }
        public void SetH(float fH)
        {
            m_fH = fH;
        }
        public void SetRailArista(TRailArista pArista)
        {
            m_pRailArista = pArista;
        }

        public void SetFatherParam(uint param)
        {
            m_nParam = param;
        }

        public void SetT(float fT)
        {
            m_fT = fT;
        }

        public void SetEsSentidoDef(bool bSentidoDefecto)
        {
            m_bSentidoDefecto = bSentidoDefecto;
        }

        public void SetFather(RailPathFinder.TRailHeuristicNode pFather)
        {
            m_pFather = pFather;
        }
        public void SetPrev(RailPathFinder.TRailHeuristicNode pPrev)
        {
            m_pPrev = pPrev;
        }
        public void SetNext(RailPathFinder.TRailHeuristicNode pNext)
        {
            m_pNext = pNext;
        }
        public void SetDepth(uint nLevel)
        {
            m_nLevel = nLevel;
        }
        public float GetG()
        {
            return m_fG;
        }
        public float GetH()
        {
            return m_fH;
        }
        public float GetF()
        {
            return m_fG+ m_fH;
        }
        public TRailArista GetpArista()
        {
            return m_pRailArista;
        }

        public uint GetFatherParam()
        {
            return m_nParam;
        }

        public float GetT()
        {
            return m_fT;
        }

        public bool EsSentidoDef()
        {
            return m_bSentidoDefecto;
        }

        public RailPathFinder.TRailHeuristicNode GetpFather()
        {
            return m_pFather;
        }
        public RailPathFinder.TRailHeuristicNode GetpPrev()
        {
            return m_pPrev;
        }
        public RailPathFinder.TRailHeuristicNode GetpNext()
        {
            return m_pNext;
        }
        public uint GetDepth()
        {
            return m_nLevel;
        }

        public bool SoyMejorQue(RailPathFinder.TRailHeuristicNode pOtro)
        {
            return GetF() < pOtro.GetF();
        }
        public bool SoyPeorQue(RailPathFinder.TRailHeuristicNode pOtro)
        {
            return GetF()> pOtro.GetF();
        }
        /// <summary>
        /// Clears costs, links, father, depth and edge; T, direction and entry end keep their
        /// values.
        /// </summary>
        private void InitAttributes()
        {
            m_fH = (m_fG = 0f);
            this.m_pFather = null;
            this.m_pPrev = this.m_pNext = null;
            this.m_nLevel = 0u;
            this.m_pRailArista = null;
        }

        private float m_fG;

        private float m_fH;

        /// <summary>
        /// Position along the edge: 0 or 1 at the entry end, or the caller's start or end
        /// parameter.
        /// </summary>
        private float m_fT;
        private bool m_bSentidoDefecto;

        private RailPathFinder.TRailHeuristicNode m_pFather;

        private RailPathFinder.TRailHeuristicNode m_pPrev;

        private RailPathFinder.TRailHeuristicNode m_pNext;

        /// <summary>
        /// Edges from the start edge to this one inclusive; the start node has 1.
        /// </summary>
        private uint m_nLevel;

        /// <summary>
        /// End through which this node's edge was entered, 0 for pNodo0 and 1 for pNodo1.
        /// </summary>
        private uint m_nParam;

        private TRailArista m_pRailArista;
    }
}
