/*
 * Finds routes for a CBicho between sectors of a CMapa, writes them into a CAbstractPath, and
 * returns 0 on success or 1 on failure. PF_FindPath first tries a straight trace line between the
 * two points. If that line is rejected, it runs an A* search whose open list is a circular doubly
 * linked list behind s_sentinel, kept in ascending order of F, with nodes drawn from
 * s_poolOfNodes. TreatNode unlinks the head node, inserts its successors through pared, escala,
 * valla, transfer and auto-transfer links, and returns the new head; CreaCamino then walks father
 * links back from the goal. Some failed requests are kept in a 50-slot ring cache so that an
 * identical request fails at once. All state is static, so PF_Init must run first and only one
 * search can be in progress at a time.
 */
using UnityEngine;

public class PathFinder
{
	/// <summary>
	/// Prepares both node pools for up to nMaximoNumeroDeSectores entries and returns 0 on success,
	/// 1 otherwise. PF_End runs first, so a second call releases the previous pools before creating
	/// new ones. Only when both pool Init calls return 0 are the two sentinels reset to empty
	/// circular lists, the failure cache emptied and s_bPFInitialized set. TreatInitialNode and
	/// several expansion helpers check that flag before doing any work.
	/// </summary>
	public static int PF_Init(uint nMaximoNumeroDeSectores)
	{
		PF_End();
		int result = 1;
		if (s_poolOfNodes.Init(nMaximoNumeroDeSectores) == 0 && s_poolOfNodesAndG.Init(nMaximoNumeroDeSectores) == 0)
		{
			s_bPFInitialized = true;
			InitSentinel();
			InitSentinelOfNodesAndG();
			PF_AnulaCache();
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Fills pDestPath with a route from pInitPoint in pInitSector to pEndPoint in pEndSector and
	/// returns 0. It returns 1 when no route is found, the request is invalid, or the request
	/// matches a cached failure. A straight line is tried first, and the A* search runs only when
	/// that line is rejected. A zero or positive fLimiteG caps the accumulated cost the search may
	/// reach. bTenerEnCuentaBicho decides whether the bicho's physical state can veto the search
	/// and choose the start node type.
	/// </summary>
	public static int PF_FindPath(CBicho pBicho, TSector pInitSector, TVector3 pInitPoint, TSector pEndSector, TVector3 pEndPoint, CAbstractPath pDestPath, TTipoMovilidad TipoMovilidad, uint nFlags, CFlagYVal pFlagAndVal, bool bSoyManejable, bool bTenerEnCuentaBicho = true, float fLimiteG = -1f)
	{
		int result = 1;
		// With bTenerEnCuentaBicho false the physical state is not checked, but a null pBicho
		// still makes the request invalid.
		bool bichoValido = pBicho != null && (!bTenerEnCuentaBicho || EsEstadoFisicoValidoParaRealizarBusqueda(pBicho.GetEstadoFisico()));
		bool peticionValida = pInitSector != null && pEndSector != null && pDestPath != null && pEndSector.EsTransitable() && bichoValido;
		// A hit means an equal request already failed and was recorded, so the method returns 1
		// without searching, without reporting an error and without adding another cache entry.
		bool enCache = peticionValida && IsPFCacheHit(pBicho, pInitSector, pInitPoint, pEndSector, pEndPoint, TipoMovilidad, nFlags, pFlagAndVal);
		if (peticionValida && !enCache)
		{
			s_InfoBuscador.v3InitPoint = pInitPoint;
			s_InfoBuscador.pInitSector = pInitSector;
			s_InfoBuscador.v3EndPoint = pEndPoint;
			s_InfoBuscador.pEndSector = pEndSector;
			s_InfoBuscador.pDestPath = pDestPath;
			s_InfoBuscador.TipoMovilidad = TipoMovilidad;
			s_InfoBuscador.nFlags = nFlags;
			s_InfoBuscador.pSectorFlagAndVal = pFlagAndVal;
			s_InfoBuscador.bBusquedaDeManejable = bSoyManejable;
			s_InfoBuscador.pBicho = pBicho;
			// A bicho in FST_ESCALANDO starts the search from an escala node instead of a sector.
			// A bicho grabbing or releasing an escala starts from its sector with
			// bHayQuePararAntesDeMoverse set. The straight-line test below runs only for sector
			// starts.
			s_InfoBuscador.TipoNodoInicial = (bTenerEnCuentaBicho ? CalculaTipoNodoInicial(s_InfoBuscador, ref s_InfoBuscador.bHayQuePararAntesDeMoverse) : TPathNode.TTipoNodo.NODO_SECTOR);
			// Sectors flagged as outside the map may be crossed when bit 0x80 is set or when the
			// start sector is itself outside the map, so a bicho out there can still be routed
			// back.
			s_InfoBuscador.bPermitidosSectoresFueraDeMapa = ((nFlags & 0x80u) != 0 || pInitSector.EstaFueraDelMapa());
			s_InfoBuscador.fLimiteG = fLimiteG;
			// The mobility descriptor is used only by the immersion check further down; a null
			// descriptor skips that check.
			TDescriptorMovilidad descriptorMovilidad = TDescriptorMovilidad.GetDescriptorMovilidad(s_InfoBuscador.TipoMovilidad);
			// The path is reset before any attempt, so a failed call leaves pDestPath freshly
			// initialized rather than holding an older route.
			pDestPath.Init();
			bool caminoDirecto = false;
			CMapa mapa = pInitSector.GetMapa();
			// The straight line is considered only for sector starts whose end sector has the same
			// escenario index; otherwise caminoDirecto stays false and the A* search decides.
			if (s_InfoBuscador.TipoNodoInicial == TPathNode.TTipoNodo.NODO_SECTOR && pEndSector.GetIndiceEscenario() == pInitSector.GetIndiceEscenario())
			{
				bool lineaLibre;
				TVector3 pIntersectionPoint2 = default(TVector3);
				TVector3 pIntersectionPoint = default(TVector3);
				TPared pOutObstaclePared = null;
				// Both branches trace the same line and differ only in the sector criterion.
				// Criteria_TraceLineBuscadorConSectoresFueraMapa accepts sectors outside the map
				// and Criteria_TraceLineBuscadorSinSectoresFueraMapa refuses them; both refuse
				// auto-transfer sectors.
				if (s_InfoBuscador.bPermitidosSectoresFueraDeMapa)
				{
					TSector pTraceSector2 = null;
					lineaLibre = mapa.TraceLineMoveConMovilidadYEsquivablesCriteria(pInitPoint, s_InfoBuscador.v3EndPoint, pInitSector, TipoMovilidad, Criteria_TraceLineBuscadorConSectoresFueraMapa, ref pTraceSector2, ref pIntersectionPoint2, ref pIntersectionPoint, s_InfoBuscador.pSectorFlagAndVal, ref pOutObstaclePared, null, s_InfoBuscador.bPermitidosSectoresFueraDeMapa, false);
				}
				else
				{
					TSector pTraceSector3 = null;
					lineaLibre = mapa.TraceLineMoveConMovilidadYEsquivablesCriteria(pInitPoint, s_InfoBuscador.v3EndPoint, pInitSector, TipoMovilidad, Criteria_TraceLineBuscadorSinSectoresFueraMapa, ref pTraceSector3, ref pIntersectionPoint2, ref pIntersectionPoint, s_InfoBuscador.pSectorFlagAndVal, ref pOutObstaclePared, null, s_InfoBuscador.bPermitidosSectoresFueraDeMapa, false);
				}
				if (!lineaLibre)
				{
					// A blocked line can still count as direct when the blocking pared leads into
					// an auto-transfer sector with the same destination sector as the
					// auto-transfer end sector, and the jump over that pared suits the mobility.
					// The end is then moved into the pared's other sector at the intersection
					// point, pulled toward its centroid, so the route stops where the
					// auto-transfer takes over.
					if (pOutObstaclePared != null && EsCorrectoSaltoParaMovilidad(TipoMovilidad, pOutObstaclePared, s_InfoBuscador.nFlags) && s_InfoBuscador.pEndSector.EsAutoTransferPeatones() && pOutObstaclePared.pOtroSector != null && pOutObstaclePared.pOtroSector.EsAutoTransferPeatones())
					{
						CAutoTransfers.TATInfo autoTransferInfo = Globals.g_pMundo.GetAutoTransferInfo(s_InfoBuscador.pEndSector);
						CAutoTransfers.TATInfo autoTransferInfo2 = Globals.g_pMundo.GetAutoTransferInfo(pOutObstaclePared.pOtroSector);
						if (autoTransferInfo != null && autoTransferInfo2 != null && autoTransferInfo.GetSectorDestino() == autoTransferInfo2.GetSectorDestino())
						{
							s_InfoBuscador.pEndSector = pOutObstaclePared.pOtroSector;
							s_InfoBuscador.v3EndPoint = pIntersectionPoint;
							pOutObstaclePared.pOtroSector.TiraHaciaCentroide(ref s_InfoBuscador.v3EndPoint);
							caminoDirecto = true;
						}
					}
				}
				else
				{
					caminoDirecto = true;
				}
			}
			// With bit 0x2000 set, a direct line survives only if every pared it crosses is lower
			// than fAlturaMaximaParedesParaNoHacerBusqueda (35). The same bit makes GetCost_Sector
			// charge for jump height, so the search then weighs those crossings instead.
			if (caminoDirecto && (nFlags & 0x2000) != 0)
			{
				caminoDirecto = mapa.TraceLineTestParedesAlturaMenorQueK(s_InfoBuscador.v3InitPoint, s_InfoBuscador.v3EndPoint, s_InfoBuscador.pInitSector, fAlturaMaximaParedesParaNoHacerBusqueda);
			}
			// For immersion mobilities, a line that steps between land or shore and deep water is
			// refused, so the A* search chooses where to make that crossing.
			if (caminoDirecto && descriptorMovilidad != null && descriptorMovilidad.EsMovilidadDeInmersion())
			{
				caminoDirecto = !HayPasosDirectosADesdeAgua(s_InfoBuscador.v3InitPoint, s_InfoBuscador.pInitSector, s_InfoBuscador.v3EndPoint, s_InfoBuscador.pEndSector);
			}
			// The last check is that the line must not enter any non-transitable or
			// search-ignorable sector. The direct path is then marked with SetDirectPath and given
			// its end points, sectors and bicho, with the stop flag cleared.
			if (caminoDirecto && !HaySectorIgnorableBusqueda(s_InfoBuscador.v3InitPoint, s_InfoBuscador.pInitSector, s_InfoBuscador.v3EndPoint, s_InfoBuscador.pEndSector))
			{
				pDestPath.SetDirectPath(bFlag: true);
				pDestPath.SetInitPoint(s_InfoBuscador.v3InitPoint);
				pDestPath.SetEndPoint(s_InfoBuscador.v3EndPoint);
				pDestPath.SetEndSector(s_InfoBuscador.pEndSector);
				pDestPath.SetInitSector(s_InfoBuscador.pInitSector);
				pDestPath.SetEndSector(s_InfoBuscador.pEndSector);
				pDestPath.SetBicho(s_InfoBuscador.pBicho);
				pDestPath.SetFlagParada(bHayQuePararAntesDeMoverse: false);
				result = 0;
			}
			else
			{
				// The straight line was rejected, so the A* search fills pDestPath itself and
				// returns 0 or 1.
				result = BusquedaAStar(s_InfoBuscador);
			}
		}
		// Errors are reported only for real search failures of a valid bicho, never for invalid
		// requests or cache hits.
		if (bichoValido && result != 0 && peticionValida && !enCache)
		{
			PonError(s_InfoBuscador.pBicho, s_InfoBuscador.v3InitPoint, s_InfoBuscador.pInitSector, s_InfoBuscador.v3EndPoint, s_InfoBuscador.pEndSector);
		}
		// Only failures of searches without a cost limit are cached. A limited search can fail
		// merely because fLimiteG was reached, and caching that failure would make a later
		// unlimited request with the same key fail without searching.
		if (result == 1 && peticionValida && !enCache && fLimiteG < 0f)
		{
			AddPFCacheEntry(pBicho, pInitSector, pInitPoint, pEndSector, pEndPoint, TipoMovilidad, nFlags, pFlagAndVal);
		}
		return result;
	}

	/// <summary>
	/// Tries only the straight line between the two points and returns 0 with a direct path or 1
	/// otherwise. It applies the same-escenario, trace-line, low-pared (bit 0x2000) and
	/// ignorable-sector checks of PF_FindPath, but has no immersion check, no auto-transfer
	/// retargeting and no A* fallback. bAvisaError decides whether a failed valid, uncached request
	/// is reported. A null pBicho is accepted and is treated as a sector start.
	/// </summary>
	public static int PF_FindPath_StraightLine(CBicho pBicho, TSector pInitSector, TVector3 pInitPoint, TSector pEndSector, TVector3 pEndPoint, CAbstractPath pDestPath, TTipoMovilidad TipoMovilidad, uint nFlags, CFlagYVal pFlagAndVal, bool bSoyManejable, bool bAvisaError)
	{
		TVector3 pIntersectionPoint = default(TVector3);
		TVector3 pIntersectionPoint2 = default(TVector3);
		TPared pOutObstaclePared = null;
		CMapa mapa = (pInitSector != null) ? pInitSector.GetMapa() : null;
		int result = 1;
		bool caminoDirecto = false;
		bool fueraDeMapaPermitido = (nFlags & 0x80) != 0 || (pInitSector != null && pInitSector.EstaFueraDelMapa());
		bool peticionValida = pInitSector != null && pEndSector != null && pDestPath != null && pEndSector.EsTransitable();
		bool enCache = peticionValida && IsPFCacheHit(pBicho, pInitSector, pInitPoint, pEndSector, pEndPoint, TipoMovilidad, nFlags, pFlagAndVal);
		if (peticionValida && !enCache)
		{
			// A bicho on an escala, or an end in another escenario, can never get a path here,
			// because there is no search to fall back on.
			caminoDirecto = CalculaTipoNodoInicial(pBicho) == TPathNode.TTipoNodo.NODO_SECTOR && pEndSector.GetIndiceEscenario() == pInitSector.GetIndiceEscenario();
			if (caminoDirecto)
			{
				if (fueraDeMapaPermitido)
				{
					TSector pTraceSector = null;
					caminoDirecto = mapa.TraceLineMoveConMovilidadYEsquivablesCriteria(pInitPoint, pEndPoint, pInitSector, TipoMovilidad, Criteria_TraceLineBuscadorConSectoresFueraMapa, ref pTraceSector, ref pIntersectionPoint2, ref pIntersectionPoint, pFlagAndVal, ref pOutObstaclePared, null, fueraDeMapaPermitido, false);
				}
				else
				{
					TSector pTraceSector2 = null;
					caminoDirecto = mapa.TraceLineMoveConMovilidadYEsquivablesCriteria(pInitPoint, pEndPoint, pInitSector, TipoMovilidad, Criteria_TraceLineBuscadorSinSectoresFueraMapa, ref pTraceSector2, ref pIntersectionPoint2, ref pIntersectionPoint, pFlagAndVal, ref pOutObstaclePared, null, false, false);
				}
			}
			if (caminoDirecto && (nFlags & 0x2000) != 0)
			{
				caminoDirecto = mapa.TraceLineTestParedesAlturaMenorQueK(pInitPoint, pEndPoint, pInitSector, fAlturaMaximaParedesParaNoHacerBusqueda);
			}
			if (caminoDirecto && !HaySectorIgnorableBusqueda(pInitPoint, pInitSector, pEndPoint, pEndSector))
			{
				// Unlike PF_FindPath, this method resets pDestPath only on success, so on failure
				// the path keeps whatever it held before the call.
				pDestPath.Init();
				pDestPath.SetDirectPath(bFlag: true);
				pDestPath.SetInitPoint(pInitPoint);
				pDestPath.SetEndPoint(pEndPoint);
				pDestPath.SetEndSector(pEndSector);
				pDestPath.SetInitSector(pInitSector);
				pDestPath.SetEndSector(pEndSector);
				pDestPath.SetBicho(pBicho);
				pDestPath.SetFlagParada(bHayQuePararAntesDeMoverse: false);
				result = 0;
			}
			else
			{
				result = 1;
			}
		}
		if (result != 0 && bAvisaError && peticionValida && !enCache)
		{
			PonError(pBicho, pInitPoint, pInitSector, pEndPoint, pEndSector);
		}
		// Failures are recorded whatever bAvisaError says, so a later PF_FindPath with the same
		// key also returns 1 at once. AddPFCacheEntry skips requests it cannot key on its own.
		if (result == 1 && !enCache)
		{
			AddPFCacheEntry(pBicho, pInitSector, pInitPoint, pEndSector, pEndPoint, TipoMovilidad, nFlags, pFlagAndVal);
		}
		return result;
	}

	/// <summary>
	/// Releases both pools. PF_Init calls this before allocating again.
	/// </summary>
	public static void PF_End()
	{
		s_poolOfNodes.End();
		s_poolOfNodesAndG.End();
	}

	/// <summary>
	/// Empties the failure cache by resetting its count and both ring indices. The slots keep their
	/// old entries, but IsPFCacheHit and PF_GetCacheEntry read only the first s_uNumElementosCache
	/// of them.
	/// </summary>
	public static void PF_AnulaCache()
	{
		s_uNumElementosCache = 0u;
		s_uIndiceActual = 0u;
		s_uIndicePrimero = 0u;
	}

	public static uint PF_GetNumCacheEntries()
	{
		return s_uNumElementosCache;
	}

	/// <summary>
	/// Returns the i-th most recent cache entry, where 0 is the newest, or null when i is out of
	/// range or bOrdenaPorMasRecientes is false. It starts one slot behind s_uIndiceActual, the
	/// next write position, and steps back i times, wrapping from 0 to 49. Example: with
	/// s_uIndiceActual 1 and i 2 the walk starts at slot 0, moves to 49 and then to 48, and returns
	/// slot 48.
	/// </summary>
	public static TEntradaCache PF_GetCacheEntry(uint i, bool bOrdenaPorMasRecientes = true)
	{
		TEntradaCache result = null;
		if (i < PF_GetNumCacheEntries() && bOrdenaPorMasRecientes)
		{
			uint uIndice = (s_uIndiceActual > 0u) ? (s_uIndiceActual - 1u) : 49u;
			for (uint paso = 0u; paso < i; paso++)
			{
				uIndice = (uIndice > 0u) ? (uIndice - 1u) : 49u;
			}
			result = s_aCacheFallos[uIndice];
		}
		return result;
	}

	/// <summary>
	/// Trace-line criterion used when sectors outside the map are allowed: any non-null sector that
	/// is not an auto-transfer sector can be crossed.
	/// </summary>
	public static bool Criteria_TraceLineBuscadorConSectoresFueraMapa(TSector pSector)
	{
		return pSector != null && !pSector.EsAutoTransferPeatones();
	}

	/// <summary>
	/// Stricter criterion that also refuses sectors outside the map.
	/// </summary>
	public static bool Criteria_TraceLineBuscadorSinSectoresFueraMapa(TSector pSector)
	{
		return pSector != null && !pSector.EsAutoTransferPeatones() && !pSector.EstaFueraDelMapa();
	}

	/// <summary>
	/// True when pPunto lies inside an esquivable of pOtroSector. CondicionesExpansionEscala uses
	/// it to refuse escala ends that land inside one.
	/// </summary>
	public static bool DentroDeAlgunEsquivable(TSector pOtroSector, TVector3 pPunto)
	{
		return pOtroSector != null && pOtroSector.CalcAlgoEsquivableContenedorDePunto(pPunto) != null;
	}

	/// <summary>
	/// Records a failed request in the 50-slot ring s_aCacheFallos. An entry is keyed by both
	/// sectors, the tramo group of each point, the mobility, the flags and a copy of pFlagAndVal.
	/// Only requests with non-null sectors and pFlagAndVal and a bicho whose GetTipoBando is 0 are
	/// recorded; all others are skipped. Each record is a new TEntradaCache, so overwriting a slot
	/// does not change an entry returned earlier by PF_GetCacheEntry.
	/// </summary>
	public static void AddPFCacheEntry(CBicho pBicho, TSector pInitSector, TVector3 pInitPoint, TSector pEndSector, TVector3 pEndPoint, TTipoMovilidad TipoMovilidad, uint nFlags, CFlagYVal pFlagAndVal)
	{
		TEntradaCache tEntradaCache = new TEntradaCache();
		if (pBicho != null && pInitSector != null && pEndSector != null && pFlagAndVal != null && pBicho.GetTipoBando() == 0)
		{
			int idGrupoInicio = pInitSector.GetIdGrupo(pInitPoint);
			int idGrupoFin = pEndSector.GetIdGrupo(pEndPoint);
			tEntradaCache.iSrcGrupoTramos = idGrupoInicio;
			tEntradaCache.pSrcSector = pInitSector;
			tEntradaCache.iDestGrupoTramos = idGrupoFin;
			tEntradaCache.pDestSector = pEndSector;
			tEntradaCache.enmMovilidad = TipoMovilidad;
			tEntradaCache.uFlags = nFlags;
			tEntradaCache.FlagsEspeciales.CopyFrom(pFlagAndVal);
			// s_uIndiceActual is the next slot to write and wraps from 49 to 0. Once the count has
			// reached 49, s_uIndicePrimero advances with each write, and the count stops growing
			// at 50. Example: with 50 entries, s_uIndiceActual 10 and s_uIndicePrimero 10, the
			// write replaces slot 10, and both indices become 11.
			s_aCacheFallos[s_uIndiceActual] = tEntradaCache;
			s_uIndiceActual = (s_uIndiceActual < 49u) ? (s_uIndiceActual + 1u) : 0u;
			if (s_uNumElementosCache >= 49u)
			{
				s_uIndicePrimero = (s_uIndicePrimero < 49u) ? (s_uIndicePrimero + 1u) : 0u;
			}
			if (s_uNumElementosCache < 50u)
			{
				s_uNumElementosCache++;
			}
		}
	}

	/// <summary>
	/// Returns true when a recorded failure matches this request on end sector and group, flags,
	/// mobility, start sector and group, and the special flags. The scan starts at the oldest slot,
	/// visits s_uNumElementosCache slots with wrap-around, and stops at the first match. Requests
	/// the cache cannot key (null arguments, or a bicho whose GetTipoBando is not 0) never hit, so
	/// they always go to the search.
	/// </summary>
	public static bool IsPFCacheHit(CBicho pBicho, TSector pInitSector, TVector3 pInitPoint, TSector pEndSector, TVector3 pEndPoint, TTipoMovilidad TipoMovilidad, uint nFlags, CFlagYVal pFlagAndVal)
	{
		bool result = false;
		if (pBicho != null && pInitSector != null && pEndSector != null && pFlagAndVal != null && pBicho.GetTipoBando() == 0)
		{
			uint uIndice = s_uIndicePrimero;
			// Groups are recomputed from the points, so two requests between the same sectors but
			// in different tramo groups are kept apart.
			int idGrupoInicio = pInitSector.GetIdGrupo(pInitPoint);
			int idGrupoFin = pEndSector.GetIdGrupo(pEndPoint);
			for (uint revisadas = 0u; !result && revisadas < s_uNumElementosCache; revisadas++)
			{
				TEntradaCache tEntradaCache = s_aCacheFallos[uIndice];
				if (tEntradaCache.pDestSector == pEndSector && tEntradaCache.iDestGrupoTramos == idGrupoFin && tEntradaCache.uFlags == nFlags && tEntradaCache.enmMovilidad == TipoMovilidad && tEntradaCache.pSrcSector == pInitSector && tEntradaCache.iSrcGrupoTramos == idGrupoInicio && tEntradaCache.FlagsEspeciales.IsEqualTo(pFlagAndVal))
				{
					result = true;
				}
				uIndice = (uIndice < 49u) ? (uIndice + 1u) : 0u;
			}
		}
		return result;
	}

	/// <summary>
	/// An empty circular list is a sentinel that points to itself in both directions; every list
	/// walk in this class stops when it comes back to the sentinel.
	/// </summary>
	private static void InitSentinel()
	{
		s_sentinel.SetNext(s_sentinel);
		s_sentinel.SetPrev(s_sentinel);
	}

	private static void InitSentinelOfNodesAndG()
	{
		s_sentinelOfNodesAndG.SetNext(s_sentinelOfNodesAndG);
		s_sentinelOfNodesAndG.SetPrev(s_sentinelOfNodesAndG);
	}

	/// <summary>
	/// Adds pNode to s_poolOfNodes and links the node that Add returns into the open list, which is
	/// kept in ascending order of F. The walk stops at the first node whose F is not smaller, and
	/// the new node goes just before it, so it becomes the first among equal F values. Example:
	/// with F values 3, 5, 5, 8 and a new F of 5, the list becomes 3, 5 (new), 5, 8. A null from
	/// Add links nothing.
	/// </summary>
	private static THeuristicNode InsertSort(THeuristicNode pNode, bool bAniadeListaExtraNodosG)
	{
		THeuristicNode cursor = s_sentinel;
		THeuristicNode nuevo = s_poolOfNodes.Add(pNode);
		if (nuevo != null)
		{
			do
			{
				cursor = cursor.GetpNext();
			}
			while (cursor != s_sentinel && nuevo.GetF() > cursor.GetF());
			cursor = cursor.GetpPrev();
			nuevo.SetNext(cursor.GetpNext());
			nuevo.SetPrev(cursor);
			cursor.GetpNext().SetPrev(nuevo);
			cursor.SetNext(nuevo);
			// For limited searches, a TGNode carrying the same G is also added to the G list that
			// BusquedaAStar checks against fLimiteG.
			if (bAniadeListaExtraNodosG)
			{
				TGNode tGNode = new TGNode();
				tGNode.SetHeuristicNode(nuevo);
				tGNode.SetG(nuevo.GetG());
				InsertSortNodesAndG(tGNode);
			}
		}
		return nuevo;
	}

	/// <summary>
	/// Keeps the G list in descending order. The walk passes nodes with a larger G, so the node
	/// after s_sentinelOfNodesAndG holds the largest G added since the last reset. Example: with G
	/// values 9, 4, 2 and a new G of 6, the list becomes 9, 6, 4, 2. BusquedaAStar compares
	/// fLimiteG with that head, so the search stops as soon as any created node costs more than the
	/// limit.
	/// </summary>
	private static void InsertSortNodesAndG(TGNode pNode)
	{
		TGNode cursor = s_sentinelOfNodesAndG;
		TGNode nuevo = s_poolOfNodesAndG.Add(pNode);
		if (nuevo != null)
		{
			do
			{
				cursor = cursor.GetpNext();
			}
			while (cursor != s_sentinelOfNodesAndG && nuevo.GetG() < cursor.GetG());
			cursor = cursor.GetpPrev();
			nuevo.SetNext(cursor.GetpNext());
			nuevo.SetPrev(cursor);
			cursor.GetpNext().SetPrev(nuevo);
			cursor.SetNext(nuevo);
		}
	}

	/// <summary>
	/// Unlinks pNode from the open list by joining its neighbours to each other. The node keeps its
	/// own prev, next and father links, so it stays reachable as a father when CreaCamino walks
	/// back. Callers may insert children before calling this, because InsertSort updates pNode's
	/// prev or next when a child lands beside it.
	/// </summary>
	private static void DeleteNode(THeuristicNode pNode)
	{
		THeuristicNode tHeuristicNode = pNode.GetpPrev();
		if (tHeuristicNode != null)
		{
			tHeuristicNode.SetNext(pNode.GetpNext());
		}
		tHeuristicNode = pNode.GetpNext();
		if (tHeuristicNode != null)
		{
			tHeuristicNode.SetPrev(pNode.GetpPrev());
		}
	}

	/// <summary>
	/// Seeds the open list according to TipoNodoInicial and returns its head. It returns null
	/// before PF_Init and for any other start type.
	/// </summary>
	private static THeuristicNode TreatInitialNode(TInfoBuscador pInfoBuscador)
	{
		THeuristicNode result = null;
		if (s_bPFInitialized && pInfoBuscador != null)
		{
			switch (pInfoBuscador.TipoNodoInicial)
			{
			case TPathNode.TTipoNodo.NODO_SECTOR:
				result = TreatInitialNode_NodeSector(pInfoBuscador);
				break;
			case TPathNode.TTipoNodo.NODO_ESCALA:
				result = TreatInitialNode_NodeEscala(pInfoBuscador);
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Starts the search on the escala returned by the bicho's motor. The node belongs to the
	/// escala's lower sector, and nParam is the index of the ascent pared in that sector, which
	/// TreatNodeEscala and GetEstimation_Escala use to find the escala again. Both paredes of the
	/// escala are marked as escala-visited. Returns null when the motor has no escala or the escala
	/// has no info.
	/// </summary>
	private static THeuristicNode TreatInitialNode_NodeEscala(TInfoBuscador pInfoBuscador)
	{
		TPathNode tPathNode = new TPathNode();
		THeuristicNode tHeuristicNode = new THeuristicNode();
		THeuristicNode result = null;
		CBicho escala = pInfoBuscador.pBicho.GetMotor().GetEscala();
		TInfoEscala tInfoEscala = ((escala != null) ? ((TInfoEscala)escala.GetInfoEspecial()) : null);
		if (tInfoEscala != null)
		{
			tPathNode.enmType = TPathNode.TTipoNodo.NODO_ESCALA;
			tPathNode.pOwnerSector = tInfoEscala.GetSectorBajo(bForzar: true);
			tPathNode.nParam = (uint)CalcIndicePared(tPathNode.pOwnerSector, tInfoEscala.GetParedSubida());
			tInfoEscala.GetParedSubida().SetVisitadaEscala();
			tInfoEscala.GetParedBajada().SetVisitadaEscala();
			tHeuristicNode.SetNode(tPathNode);
			tHeuristicNode.SetDepth(1u);
			tHeuristicNode.SetG(0f);
			InsertSort(tHeuristicNode, pInfoBuscador.fLimiteG >= 0f);
			result = s_sentinel.GetpNext();
		}
		return result;
	}

	/// <summary>
	/// Starts the search at pInitSector with G 0 and depth 1, so a node's depth equals the number
	/// of nodes on its path. The start sector is marked visited, per group when it has esquivables
	/// and iInitGrupo is known, so later expansions treat it as already reached.
	/// </summary>
	private static THeuristicNode TreatInitialNode_NodeSector(TInfoBuscador pInfoBuscador)
	{
		TPathNode tPathNode = new TPathNode();
		THeuristicNode tHeuristicNode = new THeuristicNode();
		tPathNode.enmType = TPathNode.TTipoNodo.NODO_SECTOR;
		tPathNode.pOwnerSector = pInfoBuscador.pInitSector;
		tHeuristicNode.SetNode(tPathNode);
		tHeuristicNode.SetDepth(1u);
		tHeuristicNode.SetG(0f);
		if (pInfoBuscador.pInitSector.TieneBichosEsquivables() && pInfoBuscador.iInitGrupo != -1)
		{
			pInfoBuscador.pInitSector.SetVisitadoGrupo(pInfoBuscador.iInitGrupo);
		}
		else
		{
			pInfoBuscador.pInitSector.SetVisitado();
		}
		InsertSort(tHeuristicNode, pInfoBuscador.fLimiteG >= 0f);
		return s_sentinel.GetpNext();
	}

	/// <summary>
	/// Runs A* from the start node toward pEndSector and returns 0 when CreaCamino builds a path, 1
	/// otherwise. tPathNode describes the goal and is what the estimates aim at; it keeps the
	/// original pEndSector even if NodoLlegado later moves it. The loop keeps handing the head of
	/// the open list to TreatNode, which closes it, inserts its successors and returns the new
	/// head.
	/// </summary>
	private static int BusquedaAStar(TInfoBuscador pInfoBuscador)
	{
		TPathNode tPathNode = new TPathNode();
		CMapa mapa = pInfoBuscador.pInitSector.GetMapa();
		int result = 1;
		tPathNode.enmType = TPathNode.TTipoNodo.NODO_SECTOR;
		tPathNode.pOwnerSector = pInfoBuscador.pEndSector;
		tPathNode.nParam = 0u;
		tPathNode.nLinkParam = 0u;
		// The G list is maintained only for limited searches; unlimited searches never read it.
		if (pInfoBuscador.fLimiteG >= 0f)
		{
			InitSentinelOfNodesAndG();
			s_poolOfNodesAndG.Reset();
		}
		// Each search starts with an empty open list, an empty pool and no visited sectors on the
		// map, so no state from a previous search carries over.
		InitSentinel();
		s_poolOfNodes.Reset();
		mapa.ResetVisitaSectores();
		// Both groups are computed after the reset and before the start node is seeded, because
		// TreatInitialNode_NodeSector and NodoLlegado read iInitGrupo and iEndGrupo.
		pInfoBuscador.iInitGrupo = pInfoBuscador.pInitSector.GetIdGrupo(pInfoBuscador.v3InitPoint);
		pInfoBuscador.iEndGrupo = pInfoBuscador.pEndSector.GetIdGrupo(pInfoBuscador.v3EndPoint);
		THeuristicNode tHeuristicNode = TreatInitialNode(pInfoBuscador);
		// The start node's group is set after seeding; NodoLlegado and the group-aware sector
		// expansion read it.
		tHeuristicNode.SetGrupoTramos(pInfoBuscador.iInitGrupo);
		// The loop body is empty; all the work happens in the condition and in TreatNode. The loop
		// ends when the head is the goal, when the open list is empty (the head is the sentinel),
		// or when the largest G created exceeds fLimiteG. NodoLlegado runs before any expansion,
		// so a goal node is returned without being expanded.
		for (; tHeuristicNode != null && tHeuristicNode != s_sentinel && !NodoLlegado(ref tHeuristicNode, pInfoBuscador) && (pInfoBuscador.fLimiteG < 0f || pInfoBuscador.fLimiteG >= s_sentinelOfNodesAndG.GetpNext().GetG()); tHeuristicNode = TreatNode(tHeuristicNode, tPathNode, pInfoBuscador))
		{
		}
		// A head other than the sentinel means either the goal was reached or the cost limit
		// stopped the loop. The limit test is repeated so that only the first case builds a path.
		if (tHeuristicNode != s_sentinel)
		{
			if (pInfoBuscador.fLimiteG < 0f || pInfoBuscador.fLimiteG >= s_sentinelOfNodesAndG.GetpNext().GetG())
			{
				result = CreaCamino(pInfoBuscador, tHeuristicNode);
				if (result == 0)
				{
					// A successful search keeps the stop flag chosen by CalculaTipoNodoInicial,
					// while a direct path always clears it.
					pInfoBuscador.pDestPath.SetFlagParada(pInfoBuscador.bHayQuePararAntesDeMoverse);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Decides whether a pared's jump suits the mobility. A pared for which EsParedBajada is true
	/// passes when bit 0x200 is set or fSaltoMaximo is below fMaxSaltoBajada; any other pared
	/// passes when fSaltoMaximo is below fMaxSaltoSubida. Example: fSaltoMaximo 60 with
	/// fMaxSaltoSubida 50 fails on a non-bajada pared. An unknown mobility or a null pared gives
	/// false.
	/// </summary>
	private static bool EsCorrectoSaltoParaMovilidad(TTipoMovilidad Movilidad, TPared pPared, uint uFlags)
	{
		bool result = false;
		TDescriptorMovilidad descriptorMovilidad = TDescriptorMovilidad.GetDescriptorMovilidad(Movilidad);
		if (descriptorMovilidad != null && pPared != null)
		{
			if (pPared.EsParedBajada())
			{
				result = (((uFlags & 0x200) != 0) || pPared.fSaltoMaximo < descriptorMovilidad.fMaxSaltoBajada);
			}
			else
			{
				result = pPared.fSaltoMaximo < descriptorMovilidad.fMaxSaltoSubida;
			}
		}
		return result;
	}

	/// <summary>
	/// Goal test for the head node; only sector nodes can be the goal. When the end sector and the
	/// node's sector are both auto-transfer sectors with the same destination, reaching either one
	/// counts, and pEndSector and v3EndPoint move to the node's sector and its centroid so the path
	/// ends there. Otherwise the node must be in pEndSector and, unless iEndGrupo is -1, in the end
	/// point's tramo group.
	/// </summary>
	private static bool NodoLlegado(ref THeuristicNode ppHNodo, TInfoBuscador pInfoBuscador)
	{
		bool result = false;
		if (pInfoBuscador.pEndSector != null && ppHNodo.GetpNode() != null && ppHNodo.GetpNode().pOwnerSector != null && ppHNodo.GetpNode().IsSector())
		{
			if (pInfoBuscador.pEndSector.EsAutoTransferPeatones() && ppHNodo.GetpNode().pOwnerSector.EsAutoTransferPeatones())
			{
				CAutoTransfers.TATInfo autoTransferInfo = Globals.g_pMundo.GetAutoTransferInfo(pInfoBuscador.pEndSector);
				CAutoTransfers.TATInfo autoTransferInfo2 = Globals.g_pMundo.GetAutoTransferInfo(ppHNodo.GetpNode().pOwnerSector);
				if (autoTransferInfo != null && autoTransferInfo2 != null)
				{
					result = autoTransferInfo.GetSectorDestino() == autoTransferInfo2.GetSectorDestino();
					if (result)
					{
						pInfoBuscador.pEndSector = ppHNodo.GetpNode().pOwnerSector;
						pInfoBuscador.v3EndPoint = ppHNodo.GetpNode().pOwnerSector.GetCentroide();
					}
				}
			}
			else if (ppHNodo.GetpNode().pOwnerSector == pInfoBuscador.pEndSector)
			{
				result = (pInfoBuscador.iEndGrupo == -1 || ppHNodo.GetGrupoTramos() == pInfoBuscador.iEndGrupo);
			}
		}
		return result;
	}

	/// <summary>
	/// Expands a sector or puerta sector node. Sectors with esquivables are split into tramo groups
	/// and use the group-aware variant, which follows only the links reachable from the node's own
	/// group.
	/// </summary>
	private static THeuristicNode TreatNodeSector(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador)
	{
		THeuristicNode result = null;
		if (pCurrHNode.GetpNode().IsSector() || pCurrHNode.GetpNode().IsPuertaSector())
		{
			if (pCurrHNode.GetpNode().pOwnerSector.TieneBichosEsquivables())
			{
				result = TreatNodeSector_Troceado(pCurrHNode, pEndNode, pInfoBuscador);
			}
			else
			{
				result = TreatNodeSector_NoTroceado(pCurrHNode, pEndNode, pInfoBuscador);
			}
		}
		return result;
	}

	/// <summary>
	/// Closes the node for its group, unlinks it, and expands through the sector's paredes, then
	/// through the auto-transfer, transfer and valla links. A pared can yield escala,
	/// encaramamiento and acantilado nodes, and pared crossings are filtered by the tramos whose
	/// group matches the node's group. An iGrupoActual of -1 means the node has no group, and the
	/// condition helpers then skip their group filter.
	/// </summary>
	private static THeuristicNode TreatNodeSector_Troceado(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador)
	{
		uint indice = 0u;
		int iGrupoActual = pCurrHNode.GetGrupoTramos();
		TSector pOwnerSector = pCurrHNode.GetpNode().pOwnerSector;
		// A node without a group closes the whole sector instead of a single group.
		if (iGrupoActual != -1)
		{
			pOwnerSector.SetVisitadoGrupo(iGrupoActual);
		}
		else
		{
			pOwnerSector.SetVisitado();
		}
		// The node is unlinked before its successors are added, so it cannot be picked again, and
		// the new head comes from the nodes that remain.
		DeleteNode(pCurrHNode);
		// Auto-transfer sectors are left only through their auto-transfer link, so their paredes
		// and vallas are not expanded.
		if (!pOwnerSector.EsAutoTransferPeatones())
		{
			for (indice = 0u; indice < pOwnerSector.GetNumParedes(); indice++)
			{
				TPared pPared = pOwnerSector.GetPared(indice);
				if (pPared == null)
				{
					continue;
				}
				if (CondicionesExpansionEscala(pInfoBuscador, pPared, iGrupoActual))
				{
					ExpandePorEscala(pCurrHNode, pEndNode, pInfoBuscador, indice, -1);
				}
				if (CondicionesExpansionEncaramamiento(pInfoBuscador, pPared, iGrupoActual))
				{
					ExpandePorEncaramamiento(pCurrHNode, pEndNode, pInfoBuscador, indice, -1);
				}
				if (CondicionesExpansionAcantilado(pInfoBuscador, pPared, iGrupoActual))
				{
					ExpandePorAcantilado(pCurrHNode, pEndNode, pInfoBuscador, indice, -1);
				}
				if (!CondicionesExpansionPared(pInfoBuscador, pPared))
				{
					continue;
				}
				// A pared whose single tramo covers it end to end behaves like an unsplit one. It
				// is crossed once as a whole (subParam -1) when tramo 0 is in the current group or
				// when this sector is a non-transitable interior door sector.
				if (!EstaRealmenteTroceada(pPared))
				{
					if ((!pPared.pSector.EsTransitable() && pPared.pSector.EsSectorPuertaInterior()) || iGrupoActual == pPared.pConjuntoTramosPasables.GetElem(0).uIdGrupo)
					{
						ExpandePorPared(pCurrHNode, pEndNode, pInfoBuscador, indice, -1, pPared);
					}
					continue;
				}
				// A pared with no passable tramos can still be crossed when bit 0x40 is set and
				// one side is a non-transitable interior door sector. The group then comes from
				// the door's contact point on the non-door side. Unless this sector is itself a
				// non-transitable door sector, the crossing is allowed only from that group.
				if (pPared.pConjuntoTramosPasables.Cuenta() == 0 && (pInfoBuscador.nFlags & 0x40) != 0 && ((!pPared.pOtroSector.EsTransitable() && pPared.pOtroSector.EsSectorPuertaInterior()) || (!pPared.pSector.EsTransitable() && pPared.pSector.EsSectorPuertaInterior())))
				{
					int grupo;
					if (!pPared.pSector.EsSectorPuertaInterior())
					{
						grupo = GetGrupoPuntoContacto(pPared.pSector, pPared.pOtroSector);
					}
					else
					{
						grupo = GetGrupoPuntoContacto(pPared.pOtroSector, pPared.pSector);
					}
					if ((pPared.pSector.EsTransitable() || !pPared.pSector.EsSectorPuertaInterior()) && iGrupoActual != grupo)
					{
						continue;
					}
					ExpandePorPared(pCurrHNode, pEndNode, pInfoBuscador, indice, -1, pPared);
				}
				else
				{
					// Otherwise each tramo is a separate crossing. Next to a non-transitable
					// interior door sector every tramo is taken; elsewhere only tramos of the
					// current group that EsTramoLoSuficientementeGrande accepts are taken.
					int indiceTramo = 0;
					while (indiceTramo < pPared.pConjuntoTramosPasables.Cuenta())
					{
						if (!pPared.pOtroSector.EsTransitable() && pPared.pOtroSector.EsSectorPuertaInterior() || (!pPared.pSector.EsTransitable() && pPared.pSector.EsSectorPuertaInterior()))
						{
							ExpandePorPared(pCurrHNode, pEndNode, pInfoBuscador, indice, indiceTramo, pPared);
						}
						else if (iGrupoActual == pPared.pConjuntoTramosPasables.GetElem(indiceTramo).uIdGrupo && EsTramoLoSuficientementeGrande(pPared.pConjuntoTramosPasables.GetpElem(indiceTramo)))
						{
							ExpandePorPared(pCurrHNode, pEndNode, pInfoBuscador, indice, indiceTramo, pPared);
						}
						indiceTramo++;
					}
				}
			}
		}
		// indice is passed only as the new node's father param. After the pared loop it holds the
		// pared count, or 0 when the loop was skipped.
		if (CondicionesExpansionAutoTransfer(pInfoBuscador, pCurrHNode, iGrupoActual))
		{
			ExpandePorSectorAutoTransfer(pCurrHNode, pEndNode, pInfoBuscador, indice, -1);
		}
		if (CondicionesExpansionTransfer(pInfoBuscador, pCurrHNode, pInfoBuscador.bBusquedaDeManejable, iGrupoActual))
		{
			ExpandePorTransfer(pCurrHNode, pEndNode, pInfoBuscador);
		}
		// Valla connections are checked without iGrupoActual, so each connection of the sector is
		// considered whatever the node's group.
		if (!pOwnerSector.EsAutoTransferPeatones() && pOwnerSector.m_pConectividadesPorValla != null)
		{
			for (indice = 0u; indice < pOwnerSector.m_pConectividadesPorValla.Cuenta(); indice++)
			{
				TConectividadValla pCurrValla = pOwnerSector.m_pConectividadesPorValla.GetpElem((int)indice);
				if (pCurrValla != null && CondicionesExpansionValla(pInfoBuscador, pCurrValla))
				{
					ExpandePorValla(pCurrHNode, pEndNode, pInfoBuscador, indice, -1);
				}
			}
		}
		// The successors may now come before older open nodes, so the new head is whatever
		// InsertSort left first, or the sentinel when nothing is open.
		return s_sentinel.GetpNext();
	}

	/// <summary>
	/// Same expansion as the split variant but without groups: the whole sector is closed at once
	/// and each pared is crossed as a whole. Only this variant adds the escala accesses listed for
	/// the sector, gated by bit 2.
	/// </summary>
	private static THeuristicNode TreatNodeSector_NoTroceado(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador)
	{
		uint indice = 0u;
		TSector pOwnerSector = pCurrHNode.GetpNode().pOwnerSector;
		// The sector is closed as a whole because it has no tramo groups.
		pOwnerSector.SetVisitado();
		DeleteNode(pCurrHNode);
		if (!pOwnerSector.EsAutoTransferPeatones())
		{
			for (indice = 0u; indice < pOwnerSector.GetNumParedes(); indice++)
			{
				TPared pPared = pOwnerSector.GetPared(indice);
				if (pPared == null)
				{
					continue;
				}
				if (CondicionesExpansionEscala(pInfoBuscador, pPared))
				{
					ExpandePorEscala(pCurrHNode, pEndNode, pInfoBuscador, indice, -1);
				}
				if (CondicionesExpansionEncaramamiento(pInfoBuscador, pPared))
				{
					ExpandePorEncaramamiento(pCurrHNode, pEndNode, pInfoBuscador, indice, -1);
				}
				if (CondicionesExpansionAcantilado(pInfoBuscador, pPared))
				{
					ExpandePorAcantilado(pCurrHNode, pEndNode, pInfoBuscador, indice, -1);
				}
				if (CondicionesExpansionPared(pInfoBuscador, pPared))
				{
					ExpandePorPared(pCurrHNode, pEndNode, pInfoBuscador, indice, -1, pPared);
				}
			}
		}
		// Escala accesses are not expanded from auto-transfer sectors, which are left only through
		// their auto-transfer.
		if (!pOwnerSector.EsAutoTransferPeatones() && CondicionesExpansionAccesoEscala(pInfoBuscador))
		{
			ExpandePorAccesosEscala(pCurrHNode, pEndNode, pInfoBuscador);
		}
		if (CondicionesExpansionAutoTransfer(pInfoBuscador, pCurrHNode))
		{
			ExpandePorSectorAutoTransfer(pCurrHNode, pEndNode, pInfoBuscador, indice, -1);
		}
		if (CondicionesExpansionTransfer(pInfoBuscador, pCurrHNode, pInfoBuscador.bBusquedaDeManejable))
		{
			ExpandePorTransfer(pCurrHNode, pEndNode, pInfoBuscador);
		}
		if (!pOwnerSector.EsAutoTransferPeatones() && pOwnerSector.m_pConectividadesPorValla != null)
		{
			for (indice = 0u; indice < pOwnerSector.m_pConectividadesPorValla.Cuenta(); indice++)
			{
				TConectividadValla pCurrValla = pOwnerSector.m_pConectividadesPorValla.GetpElem((int)indice);
				if (pCurrValla != null && CondicionesExpansionValla(pInfoBuscador, pCurrValla))
				{
					ExpandePorValla(pCurrHNode, pEndNode, pInfoBuscador, indice, -1);
				}
			}
		}
		return s_sentinel.GetpNext();
	}

	/// <summary>
	/// Expands an escala node into sector nodes at its two ends. The escala is found through the
	/// pared at nParam of the node's sector. An end that leaves the escenario uses the other
	/// escenario's sector, with the group of the subida or bajada point there. An end already
	/// visited in its group is skipped, and each new end is marked visited at once, so another
	/// escala leading to the same place cannot add it again.
	/// </summary>
	private static THeuristicNode TreatNodeEscala(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador)
	{
		TSector[] sectoresExtremo = new TSector[2];
		int[] gruposExtremo = new int[2];
		THeuristicNode tHeuristicNode = new THeuristicNode();
		TPathNode tPathNode = new TPathNode();
		TInfoEscala tInfoEscala = (TInfoEscala)pCurrHNode.GetpNode().pOwnerSector.GetPared(pCurrHNode.GetpNode().nParam).GetEscala().GetInfoEspecial();
		bool subeAOtroEscenario = tInfoEscala.SubeAOtroEscenario();
		bool bajaAOtroEscenario = tInfoEscala.BajaAOtroEscenario();
		if (subeAOtroEscenario && bajaAOtroEscenario)
		{
			return s_sentinel.GetpNext();
		}
		if (!subeAOtroEscenario && !bajaAOtroEscenario)
		{
			sectoresExtremo[0] = tInfoEscala.GetSectorAlto();
			// For a same-escenario escala, the upper end's group is read from the last tramo of
			// the descent pared and the lower end's group from the last tramo of the ascent pared,
			// because subParam 0 maps to count - 1 - 0.
			gruposExtremo[0] = GetIdGrupoParedGemela(tInfoEscala.GetParedSubida(), 0, tInfoEscala.GetParedBajada());
			sectoresExtremo[1] = tInfoEscala.GetSectorBajo(true);
			gruposExtremo[1] = GetIdGrupoParedGemela(tInfoEscala.GetParedBajada(), 0, tInfoEscala.GetParedSubida());
		}
		else if (subeAOtroEscenario)
		{
			sectoresExtremo[0] = tInfoEscala.GetSectorSubidaOtroEscenario();
			gruposExtremo[0] = sectoresExtremo[0].GetIdGrupo(tInfoEscala.GetPuntoSubida());
			sectoresExtremo[1] = tInfoEscala.GetSectorBajo(true);
			gruposExtremo[1] = GetIdGrupoParedGemela(tInfoEscala.GetParedBajada(), 0, tInfoEscala.GetParedSubida());
		}
		else
		{
			sectoresExtremo[0] = tInfoEscala.GetSectorBajadaOtroEscenario();
			gruposExtremo[0] = sectoresExtremo[0].GetIdGrupo(tInfoEscala.GetPuntoBajada());
			sectoresExtremo[1] = tInfoEscala.GetSectorAlto();
			gruposExtremo[1] = GetIdGrupoParedGemela(tInfoEscala.GetParedSubida(), 0, tInfoEscala.GetParedBajada());
		}
		// Each end becomes a new sector node only when it is not yet visited in its group, or not
		// visited at all when its group is -1.
		for (uint extremo = 0u; extremo < 2; extremo++)
		{
			if (((gruposExtremo[extremo] != -1) ? (!sectoresExtremo[extremo].EstaVisitadoGrupo(gruposExtremo[extremo])) : (!sectoresExtremo[extremo].EstaVisitado())))
			{
				tPathNode.enmType = TPathNode.TTipoNodo.NODO_SECTOR;
				tPathNode.pOwnerSector = sectoresExtremo[extremo];
				bool esDestino = (tPathNode.IsSector() || tPathNode.IsPuertaSector()) && tPathNode.pOwnerSector == pInfoBuscador.pEndSector;
				// GetCost receives the escala node as source and the end sector as destination, so
				// SortNodesByType makes that sector the reference, and GetCost_Escala measures
				// from the end sector's centroid.
				tHeuristicNode.SetG(pCurrHNode.GetG() + GetCost(pInfoBuscador, pCurrHNode.GetpNode(), tPathNode, esDestino, pInfoBuscador.v3EndPoint, pCurrHNode.GetpNode().nParam, -1, -1, -1, pInfoBuscador.v3InitPoint));
				tHeuristicNode.SetH(GetEstimation(pInfoBuscador, tPathNode, pEndNode, pInfoBuscador.v3InitPoint, pInfoBuscador.v3EndPoint));
				tHeuristicNode.SetNode(tPathNode);
				tHeuristicNode.SetFatherParam(pCurrHNode.GetpNode().nParam);
				tHeuristicNode.SetFatherSubParam(-1);
				tHeuristicNode.SetGrupoTramos(gruposExtremo[extremo]);
				tHeuristicNode.SetFather(pCurrHNode);
				tHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1);
				if (gruposExtremo[extremo] != -1)
				{
					sectoresExtremo[extremo].SetVisitadoGrupo(gruposExtremo[extremo]);
				}
				else
				{
					sectoresExtremo[extremo].SetVisitado();
				}
				InsertSort(tHeuristicNode, pInfoBuscador.fLimiteG >= 0f);
			}
		}
		// The node is unlinked after the ends are inserted. DeleteNode still joins the right
		// neighbours, because InsertSort keeps this node's links current.
		DeleteNode(pCurrHNode);
		return s_sentinel.GetpNext();
	}

	/// <summary>
	/// Turns an escala access node into the sector at the far end of its escala. The access and
	/// escala are found again by the list position stored in nParam. The new node's group is taken
	/// from the landing point ptoDestino, and the landing sector is marked visited after insertion,
	/// per group when it has esquivables.
	/// </summary>
	private static THeuristicNode TreatNodeAccesoEscala(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador)
	{
		CBicho pOutAccesoEscala = null;
		CBicho pOutEscala = null;
		THeuristicNode tHeuristicNode = new THeuristicNode();
		TPathNode tPathNode = new TPathNode();
		TVector3 ptoDestino = default(TVector3);
		if (!s_bPFInitialized || pCurrHNode == null || pEndNode == null || pInfoBuscador == null || !pCurrHNode.GetpNode().IsAccesoEscala())
		{
			return s_sentinel.GetpNext();
		}
		GetAccesoEscalaYEscala(pCurrHNode.GetpNode().pOwnerSector, pCurrHNode.GetpNode().nParam, ref pOutAccesoEscala, ref pOutEscala);
		TInfoEscala tInfoEscala = ((pOutEscala != null) ? ((TInfoEscala)pOutEscala.GetInfoEspecial()) : null);
		TInfoAccesoEscala tInfoAccesoEscala = ((pOutAccesoEscala != null) ? ((TInfoAccesoEscala)pOutAccesoEscala.GetInfoEspecial()) : null);
		if (pOutAccesoEscala != null && pOutEscala != null && tInfoEscala != null && tInfoAccesoEscala != null)
		{
			TSector tSector;
			// An access that hooks on from below leads to the top or to the upper other-escenario
			// sector; any other access leads to the bottom or to the lower other-escenario sector.
			if (tInfoAccesoEscala.SeEnganchaPorAbajo())
			{
				if (tInfoEscala.SubeAOtroEscenario())
				{
					tSector = tInfoEscala.GetSectorSubidaOtroEscenario();
					ptoDestino = tInfoEscala.GetPuntoSubida();
				}
				else
				{
					tSector = tInfoEscala.GetSectorAlto();
					ptoDestino = tInfoEscala.GetPuntoAlto();
				}
			}
			else if (tInfoEscala.BajaAOtroEscenario())
			{
				tSector = tInfoEscala.GetSectorBajadaOtroEscenario();
				ptoDestino = tInfoEscala.GetPuntoBajada();
			}
			else
			{
				tSector = tInfoEscala.GetSectorBajo(true);
				ptoDestino = tInfoEscala.GetPuntoBajo();
			}
			tPathNode.enmType = TPathNode.TTipoNodo.NODO_SECTOR;
			tPathNode.pOwnerSector = tSector;
			int grupoDestino = tSector.GetIdGrupo(ptoDestino);
			bool esDestino = (tPathNode.IsSector() || tPathNode.IsPuertaSector()) && tPathNode.pOwnerSector == pInfoBuscador.pEndSector;
			tHeuristicNode.SetG(pCurrHNode.GetG() + GetCost(pInfoBuscador, pCurrHNode.GetpNode(), tPathNode, esDestino, pInfoBuscador.v3EndPoint, pCurrHNode.GetpNode().nParam, -1, -1, -1, pInfoBuscador.v3InitPoint));
			tHeuristicNode.SetH(GetEstimation(pInfoBuscador, tPathNode, pEndNode, pInfoBuscador.v3InitPoint, pInfoBuscador.v3EndPoint));
			tHeuristicNode.SetNode(tPathNode);
			tHeuristicNode.SetFatherParam(pCurrHNode.GetpNode().nParam);
			tHeuristicNode.SetFatherSubParam(-1);
			tHeuristicNode.SetGrupoTramos(grupoDestino);
			tHeuristicNode.SetFather(pCurrHNode);
			tHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1);
			DeleteNode(pCurrHNode);
			InsertSort(tHeuristicNode, pInfoBuscador.fLimiteG >= 0f);
			if (tSector.TieneBichosEsquivables() && grupoDestino != -1)
			{
				tSector.SetVisitadoGrupo(grupoDestino);
			}
			else
			{
				tSector.SetVisitado();
			}
		}
		return s_sentinel.GetpNext();
	}

	/// <summary>
	/// Crosses the valla connection into pSectorFin, with the new node grouped by the group of
	/// PosFin. The node is inserted before pSectorFin is marked visited, and the mark is per group
	/// only when pSectorFin has esquivables and a known group.
	/// </summary>
	private static THeuristicNode TreatNodeValla(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador)
	{
		THeuristicNode tHeuristicNode = new THeuristicNode();
		TPathNode tPathNode = new TPathNode();
		// nParam indexes m_pConectividadesPorValla of the owner sector, as set by ExpandePorValla.
		TConectividadValla tConectividadValla = pCurrHNode.GetpNode().pOwnerSector.m_pConectividadesPorValla.GetpElem((int)pCurrHNode.GetpNode().nParam);
		TSector pSectorFin = tConectividadValla.pSectorFin;
		int idGrupo = pSectorFin.GetIdGrupo(tConectividadValla.PosFin);
		tPathNode.enmType = TPathNode.TTipoNodo.NODO_SECTOR;
		tPathNode.pOwnerSector = pSectorFin;
		bool esDestino = (tPathNode.IsSector() || tPathNode.IsPuertaSector()) && tPathNode.pOwnerSector == pInfoBuscador.pEndSector;
		tHeuristicNode.SetG(pCurrHNode.GetG() + GetCost(pInfoBuscador, pCurrHNode.GetpNode(), tPathNode, esDestino, pInfoBuscador.v3EndPoint, pCurrHNode.GetpNode().nParam, -1, -1, -1, pInfoBuscador.v3InitPoint));
		tHeuristicNode.SetH(GetEstimation(pInfoBuscador, tPathNode, pEndNode, pInfoBuscador.v3InitPoint, pInfoBuscador.v3EndPoint));
		tHeuristicNode.SetNode(tPathNode);
		tHeuristicNode.SetFatherParam(pCurrHNode.GetpNode().nParam);
		tHeuristicNode.SetFatherSubParam(-1);
		tHeuristicNode.SetGrupoTramos(idGrupo);
		tHeuristicNode.SetFather(pCurrHNode);
		tHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1);
		DeleteNode(pCurrHNode);
		InsertSort(tHeuristicNode, pInfoBuscador.fLimiteG >= 0f);
		if (pSectorFin.TieneBichosEsquivables() && idGrupo != -1)
		{
			pSectorFin.SetVisitadoGrupo(idGrupo);
		}
		else
		{
			pSectorFin.SetVisitado();
		}
		return s_sentinel.GetpNext();
	}

	/// <summary>
	/// Leaves a sector through its transfer bicho. A TPB_VENTANA or TPB_PUERTA supplies the
	/// destination sector and position, and the group of that position becomes the new node's
	/// group. The father param is 0 because the transfer is reached through GetpTransfer, not
	/// through an index.
	/// </summary>
	private static THeuristicNode TreatNodeTransfer(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador)
	{
		THeuristicNode tHeuristicNode = new THeuristicNode();
		TPathNode tPathNode = new TPathNode();
		CBicho cBicho = pCurrHNode.GetpNode().pOwnerSector.GetpTransfer();
		TipoBicho tipoBicho = cBicho.GetTipoBicho();
		TSector sector = null;
		TVector3 pos = default(TVector3);
		if (tipoBicho != TipoBicho.TPB_VENTANA)
		{
			if (tipoBicho == TipoBicho.TPB_PUERTA)
			{
				TInfoPuerta tInfoPuerta = (TInfoPuerta)cBicho.GetInfoEspecial();
				sector = tInfoPuerta.GetSectorDestino();
				pos = tInfoPuerta.GetPosDestino();
			}
		}
		else
		{
			TInfoVentana tInfoVentana = (TInfoVentana)cBicho.GetInfoEspecial();
			sector = tInfoVentana.GetSectorDestino();
			pos = tInfoVentana.GetPosDestino();
		}
		int idGrupo = sector.GetIdGrupo(pos);
		tPathNode.enmType = TPathNode.TTipoNodo.NODO_SECTOR;
		tPathNode.pOwnerSector = sector;
		bool esDestino = (tPathNode.IsSector() || tPathNode.IsPuertaSector()) && tPathNode.pOwnerSector == pInfoBuscador.pEndSector;
		tHeuristicNode.SetG(pCurrHNode.GetG() + GetCost(pInfoBuscador, pCurrHNode.GetpNode(), tPathNode, esDestino, pInfoBuscador.v3EndPoint, 0u, -1, -1, -1, pInfoBuscador.v3InitPoint));
		tHeuristicNode.SetH(GetEstimation(pInfoBuscador, tPathNode, pEndNode, pInfoBuscador.v3InitPoint, pInfoBuscador.v3EndPoint));
		tHeuristicNode.SetNode(tPathNode);
		tHeuristicNode.SetFatherParam(0u);
		tHeuristicNode.SetFatherSubParam(-1);
		tHeuristicNode.SetGrupoTramos(idGrupo);
		tHeuristicNode.SetFather(pCurrHNode);
		tHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1);
		DeleteNode(pCurrHNode);
		InsertSort(tHeuristicNode, pInfoBuscador.fLimiteG >= 0f);
		if (sector.TieneBichosEsquivables() && idGrupo != -1)
		{
			sector.SetVisitadoGrupo(idGrupo);
		}
		else
		{
			sector.SetVisitado();
		}
		return s_sentinel.GetpNext();
	}

	/// <summary>
	/// Climbs over the pared at nParam into its other sector. The new node's group is that of the
	/// twin pared's last tramo, because GetIdGrupoParedGemela maps subParam 0 to count - 1. The
	/// other sector is marked visited after insertion.
	/// </summary>
	private static THeuristicNode TreatNodeEncaramarse(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador)
	{
		THeuristicNode tHeuristicNode = new THeuristicNode();
		TPathNode tPathNode = new TPathNode();
		TPared pPared = pCurrHNode.GetpNode().pOwnerSector.GetPared(pCurrHNode.GetpNode().nParam);
		TSector pOtroSector = pPared.pOtroSector;
		int idGrupoParedGemela = GetIdGrupoParedGemela(pPared, 0);
		tPathNode.enmType = TPathNode.TTipoNodo.NODO_SECTOR;
		tPathNode.pOwnerSector = pOtroSector;
		bool esDestino = (tPathNode.IsSector() || tPathNode.IsPuertaSector()) && tPathNode.pOwnerSector == pInfoBuscador.pEndSector;
		tHeuristicNode.SetG(pCurrHNode.GetG() + GetCost(pInfoBuscador, pCurrHNode.GetpNode(), tPathNode, esDestino, pInfoBuscador.v3EndPoint, pCurrHNode.GetpNode().nParam, -1, -1, -1, pInfoBuscador.v3InitPoint));
		tHeuristicNode.SetH(GetEstimation(pInfoBuscador, tPathNode, pEndNode, pInfoBuscador.v3InitPoint, pInfoBuscador.v3EndPoint));
		tHeuristicNode.SetNode(tPathNode);
		tHeuristicNode.SetFatherParam(pCurrHNode.GetpNode().nParam);
		tHeuristicNode.SetFatherSubParam(-1);
		tHeuristicNode.SetGrupoTramos(idGrupoParedGemela);
		tHeuristicNode.SetFather(pCurrHNode);
		tHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1);
		DeleteNode(pCurrHNode);
		InsertSort(tHeuristicNode, pInfoBuscador.fLimiteG >= 0f);
		if (pOtroSector.TieneBichosEsquivables() && idGrupoParedGemela != -1)
		{
			pOtroSector.SetVisitadoGrupo(idGrupoParedGemela);
		}
		else
		{
			pOtroSector.SetVisitado();
		}
		return s_sentinel.GetpNext();
	}

	/// <summary>
	/// Same steps as TreatNodeEncaramarse for an acantilado pared. Only the cost and estimate
	/// differ, through the node type that GetCost dispatches on.
	/// </summary>
	private static THeuristicNode TreatNodeAcantilado(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador)
	{
		THeuristicNode tHeuristicNode = new THeuristicNode();
		TPathNode tPathNode = new TPathNode();
		TPared pPared = pCurrHNode.GetpNode().pOwnerSector.GetPared(pCurrHNode.GetpNode().nParam);
		TSector pOtroSector = pPared.pOtroSector;
		int idGrupoParedGemela = GetIdGrupoParedGemela(pPared, 0);
		tPathNode.enmType = TPathNode.TTipoNodo.NODO_SECTOR;
		tPathNode.pOwnerSector = pOtroSector;
		bool esDestino = (tPathNode.IsSector() || tPathNode.IsPuertaSector()) && tPathNode.pOwnerSector == pInfoBuscador.pEndSector;
		tHeuristicNode.SetG(pCurrHNode.GetG() + GetCost(pInfoBuscador, pCurrHNode.GetpNode(), tPathNode, esDestino, pInfoBuscador.v3EndPoint, pCurrHNode.GetpNode().nParam, -1, -1, -1, pInfoBuscador.v3InitPoint));
		tHeuristicNode.SetH(GetEstimation(pInfoBuscador, tPathNode, pEndNode, pInfoBuscador.v3InitPoint, pInfoBuscador.v3EndPoint));
		tHeuristicNode.SetNode(tPathNode);
		tHeuristicNode.SetFatherParam(pCurrHNode.GetpNode().nParam);
		tHeuristicNode.SetFatherSubParam(-1);
		tHeuristicNode.SetGrupoTramos(idGrupoParedGemela);
		tHeuristicNode.SetFather(pCurrHNode);
		tHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1);
		DeleteNode(pCurrHNode);
		InsertSort(tHeuristicNode, pInfoBuscador.fLimiteG >= 0f);
		if (pOtroSector.TieneBichosEsquivables() && idGrupoParedGemela != -1)
		{
			pOtroSector.SetVisitadoGrupo(idGrupoParedGemela);
		}
		else
		{
			pOtroSector.SetVisitado();
		}
		return s_sentinel.GetpNext();
	}

	/// <summary>
	/// Dispatches on node type; each handler returns the new head of the open list. Any other type
	/// returns null, which ends the search loop.
	/// </summary>
	private static THeuristicNode TreatNode(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador)
	{
		THeuristicNode result = null;
		switch (pCurrHNode.GetpNode().enmType)
		{
		case TPathNode.TTipoNodo.NODO_SECTOR:
		case TPathNode.TTipoNodo.NODO_SECTOR_AUTOTRANSFERIDO:
		case TPathNode.TTipoNodo.NODO_PUERTA_SECTOR:
			result = TreatNodeSector(pCurrHNode, pEndNode, pInfoBuscador);
			break;
		case TPathNode.TTipoNodo.NODO_ESCALA:
			result = TreatNodeEscala(pCurrHNode, pEndNode, pInfoBuscador);
			break;
		case TPathNode.TTipoNodo.NODO_ACCESO_ESCALA:
			result = TreatNodeAccesoEscala(pCurrHNode, pEndNode, pInfoBuscador);
			break;
		case TPathNode.TTipoNodo.NODO_TRANSFER:
			result = TreatNodeTransfer(pCurrHNode, pEndNode, pInfoBuscador);
			break;
		case TPathNode.TTipoNodo.NODO_VALLA:
			result = TreatNodeValla(pCurrHNode, pEndNode, pInfoBuscador);
			break;
		case TPathNode.TTipoNodo.NODO_ENCARAMARSE:
			result = TreatNodeEncaramarse(pCurrHNode, pEndNode, pInfoBuscador);
			break;
		case TPathNode.TTipoNodo.NODO_ACANTILADO:
			result = TreatNodeAcantilado(pCurrHNode, pEndNode, pInfoBuscador);
			break;
		}
		return result;
	}

	/// <summary>
	/// Puts the sector-like node first as the reference and reports whether that node was the
	/// source (pbOrdenPorDefecto true). When both nodes are sectors, the source is the reference
	/// and the destination's type selects the cost; when neither is, the destination becomes the
	/// reference.
	/// </summary>
	private static void SortNodesByType(TPathNode pNode0, TPathNode pNode1, out TPathNode ppDestReference, out TPathNode ppDestOther, out bool pbOrdenPorDefecto)
	{
		if (pNode0.IsSector() || pNode0.IsPuertaSector())
		{
			ppDestReference = pNode0;
			ppDestOther = pNode1;
			pbOrdenPorDefecto = true;
		}
		else
		{
			ppDestReference = pNode1;
			ppDestOther = pNode0;
			pbOrdenPorDefecto = false;
		}
	}

	/// <summary>
	/// Cost of one step, chosen by the type of the non-reference node. fromParam and fromSubParam
	/// name the pared and tramo by which the source sector was entered. A value of -1 means
	/// pSrcNodePoint is used as the entry point instead. Types not listed cost 0.
	/// </summary>
	private static float GetCost(TInfoBuscador pInfoBuscador, TPathNode pSrcNode, TPathNode pDestNode, bool bDestEqEnd, TVector3 pEndPoint, uint uParam, int subParam = -1, int fromParam = -1, int fromSubParam = -1, TVector3 pSrcNodePoint = default(TVector3))
	{
		TPathNode ppDestReference = null;
		TPathNode ppDestOther = null;
		bool pbOrdenPorDefecto = false;
		float result = 0f;
		SortNodesByType(pSrcNode, pDestNode, out ppDestReference, out ppDestOther, out pbOrdenPorDefecto);
		switch (ppDestOther.enmType)
		{
		case TPathNode.TTipoNodo.NODO_SECTOR:
		case TPathNode.TTipoNodo.NODO_PUERTA_SECTOR:
			result = GetCost_Sector(pInfoBuscador, ppDestReference, ppDestOther, bDestEqEnd, pEndPoint, pbOrdenPorDefecto, uParam, subParam, fromParam, fromSubParam, pSrcNodePoint);
			break;
		case TPathNode.TTipoNodo.NODO_SECTOR_AUTOTRANSFERIDO:
			result = GetCost_SectorAutoTransfer(pInfoBuscador, ppDestReference, ppDestOther, bDestEqEnd, pEndPoint, pbOrdenPorDefecto, uParam, subParam, fromParam, fromSubParam, pSrcNodePoint);
			break;
		case TPathNode.TTipoNodo.NODO_TRANSFER:
			result = GetCost_Transfer(pInfoBuscador, ppDestReference, ppDestOther, bDestEqEnd, pEndPoint, pbOrdenPorDefecto, uParam, subParam, fromParam, fromSubParam, pSrcNodePoint);
			break;
		case TPathNode.TTipoNodo.NODO_ESCALA:
			result = GetCost_Escala(pInfoBuscador, ppDestReference, ppDestOther, bDestEqEnd, pEndPoint, pbOrdenPorDefecto, uParam, subParam, fromParam, fromSubParam, pSrcNodePoint);
			break;
		case TPathNode.TTipoNodo.NODO_ACCESO_ESCALA:
			result = GetCost_AccesoEscala(pInfoBuscador, ppDestReference, ppDestOther, bDestEqEnd, pEndPoint, pbOrdenPorDefecto, uParam, subParam, fromParam, fromSubParam, pSrcNodePoint);
			break;
		case TPathNode.TTipoNodo.NODO_ENCARAMARSE:
			result = GetCost_Encaramarse(pInfoBuscador, ppDestReference, ppDestOther, bDestEqEnd, pEndPoint, pbOrdenPorDefecto, uParam, subParam, fromParam, fromSubParam, pSrcNodePoint);
			break;
		case TPathNode.TTipoNodo.NODO_ACANTILADO:
			result = GetCost_Acantilado(pInfoBuscador, ppDestReference, ppDestOther, bDestEqEnd, pEndPoint, pbOrdenPorDefecto, uParam, subParam, fromParam, fromSubParam, pSrcNodePoint);
			break;
		case TPathNode.TTipoNodo.NODO_VALLA:
			result = GetCost_Valla(pInfoBuscador, ppDestReference, ppDestOther, bDestEqEnd, pEndPoint, pbOrdenPorDefecto, uParam, subParam, fromParam, fromSubParam, pSrcNodePoint);
			break;
		}
		return result;
	}

	/// <summary>
	/// Cost of crossing the reference sector from its entry to the exit pared uParam (tramo
	/// subParam). It is the distance between the two midpoints, scaled down for wide openings, plus
	/// 5 times the exit pared's fSaltoMaximo when bit 0x2000 is set. The whole cost is multiplied
	/// by 10 when stepping from shore into deep water.
	/// </summary>
	private static float GetCost_Sector(TInfoBuscador pInfoBuscador, TPathNode pReferenceNode, TPathNode pOtherNode, bool bDestEqEnd, TVector3 pEndPoint, bool bOrdenPorDefecto, uint uParam, int subParam, int fromParam, int fromSubParam, TVector3 pSrcNodePoint)
	{
		float factorAnchura = 1f;
		float longitudEntrada = 0f;
		float costeSalto;
		TPared tPared;
		TVector2 ladoPortal = default(TVector2);
		TVector2 puntoEntrada = default(TVector2);
		TVector2 puntoSalida = default(TVector2);
		// Without an entry pared, the entry point is pSrcNodePoint reduced to x and y, and the
		// entry length counts as 0, which halves the average used for the width factor.
		if (fromParam == -1)
		{
			puntoEntrada = new TVector2(pSrcNodePoint.x, pSrcNodePoint.y);
		}
		else
		{
			tPared = pReferenceNode.pOwnerSector.GetPared((uint)fromParam);
			TVector2 iniEntrada;
			TVector2 finEntrada;
			if (fromSubParam != -1)
			{
				TTramoPared tramoEntrada = tPared.pConjuntoTramosPasables.GetElem(fromSubParam);
				iniEntrada = tramoEntrada.PosIni;
				finEntrada = tramoEntrada.PosFin;
			}
			else
			{
				iniEntrada = tPared.pV0.Coords;
				finEntrada = tPared.pV1.Coords;
			}
			GlobalMembers.AddVector(ref puntoEntrada, iniEntrada, finEntrada);
			GlobalMembers.ScaleVector(ref puntoEntrada, puntoEntrada, 0.5f);
			GlobalMembers.SubVector(ref ladoPortal, finEntrada, iniEntrada);
			longitudEntrada = GlobalMembers.ModVector(ladoPortal);
		}
		tPared = pReferenceNode.pOwnerSector.GetPared(uParam);
		TVector2 iniSalida;
		TVector2 finSalida;
		if (subParam != -1)
		{
			TTramoPared tramoSalida = tPared.pConjuntoTramosPasables.GetElem(subParam);
			iniSalida = tramoSalida.PosIni;
			finSalida = tramoSalida.PosFin;
		}
		else
		{
			iniSalida = tPared.pV0.Coords;
			finSalida = tPared.pV1.Coords;
		}
		GlobalMembers.AddVector(ref puntoSalida, iniSalida, finSalida);
		GlobalMembers.ScaleVector(ref puntoSalida, puntoSalida, 0.5f);
		GlobalMembers.SubVector(ref ladoPortal, finSalida, iniSalida);
		float longitudSalida = GlobalMembers.ModVector(ladoPortal);
		float longitudMedia = (longitudEntrada + longitudSalida) / 2f;
		// Openings whose average length is 125 or less keep the full distance; wider ones shrink
		// it in proportion. Example: entry 100 and exit 300 average 200, giving a factor of 125 /
		// 200 = 0.625, so an 80 unit midpoint distance costs 50. With no entry pared and an exit
		// of 300, the average is 150 and the factor is about 0.83.
		factorAnchura = ((longitudMedia <= 125f) ? 1f : (125f / longitudMedia));
		if ((pInfoBuscador.nFlags & 0x2000) != 0)
		{
			costeSalto = 5f * tPared.fSaltoMaximo;
		}
		else
		{
			costeSalto = 0f;
		}
		float coste = GlobalMembers.DistVector(puntoEntrada, puntoSalida) * factorAnchura + costeSalto;
		// The test uses the reference sector and the other node's sector; with the source as
		// reference, this is a step from a shore sector into deep water.
		if (pReferenceNode.pOwnerSector.EsTerrenoOrilla() && pOtherNode.pOwnerSector.EsTerrenoAguaProfunda())
		{
			coste *= 10f;
		}
		return coste;
	}

	/// <summary>
	/// Auto-transfer steps are free; float.MaxValue is returned only when a node is null.
	/// </summary>
	private static float GetCost_SectorAutoTransfer(TInfoBuscador pInfoBuscador, TPathNode pReferenceNode, TPathNode pOtherNode, bool bDestEqEnd, TVector3 pEndPoint, bool bOrdenPorDefecto, uint uParam, int subParam, int fromParam, int fromSubParam, TVector3 pSrcNodePoint)
	{
		float result = float.MaxValue;
		if (pReferenceNode != null && pOtherNode != null)
		{
			result = 0f;
		}
		return result;
	}

	/// <summary>
	/// Distance in x and y from the reference sector's centroid to the transfer. When the source
	/// sector owns the transfer, the distance is to the transfer bicho itself; when arriving from
	/// the transfer node, it is to the ventana's or puerta's destination position.
	/// </summary>
	private static float GetCost_Transfer(TInfoBuscador pInfoBuscador, TPathNode pReferenceNode, TPathNode pOtherNode, bool bDestEqEnd, TVector3 pEndPoint, bool bOrdenPorDefecto, uint uParam, int subParam, int fromParam, int fromSubParam, TVector3 pSrcNodePoint)
	{
		TVector2 tVector = default(TVector2);
		TVector2 tVector2 = default(TVector2);
		tVector.x = pReferenceNode.pOwnerSector.GetCentroide().x;
		tVector.y = pReferenceNode.pOwnerSector.GetCentroide().y;
		CBicho cBicho = (bOrdenPorDefecto ? pReferenceNode.pOwnerSector.GetpTransfer() : pOtherNode.pOwnerSector.GetpTransfer());
		if (bOrdenPorDefecto)
		{
			tVector2.x = cBicho.m_DescPos.Posicion.x;
			tVector2.y = cBicho.m_DescPos.Posicion.y;
		}
		else
		{
			TVector3 posDestino = default(TVector3);
			switch (cBicho.GetTipoBicho())
			{
			case TipoBicho.TPB_VENTANA:
			{
				TInfoVentana tInfoVentana = (TInfoVentana)cBicho.GetInfoEspecial();
				posDestino = tInfoVentana.GetPosDestino();
				break;
			}
			case TipoBicho.TPB_PUERTA:
			{
				TInfoPuerta tInfoPuerta = (TInfoPuerta)cBicho.GetInfoEspecial();
				posDestino = tInfoPuerta.GetPosDestino();
				break;
			}
			}
			tVector2.x = posDestino.x;
			tVector2.y = posDestino.y;
		}
		return GlobalMembers.DistVector(tVector, tVector2);
	}

	/// <summary>
	/// Cost between a sector and an escala: half the escala's height plus the distance from the
	/// reference centroid to an escala point. When leaving, the point is the end nearest the sector
	/// (the bottom from the lower sector); when arriving, it is the end in the reference sector or
	/// the other escenario's subida or bajada point. Example: height 200 and distance 30 cost 130.
	/// An escala leaving the escenario at both ends costs 0.
	/// </summary>
	private static float GetCost_Escala(TInfoBuscador pInfoBuscador, TPathNode pReferenceNode, TPathNode pOtherNode, bool bDestEqEnd, TVector3 pEndPoint, bool bOrdenPorDefecto, uint uParam, int subParam, int fromParam, int fromSubParam, TVector3 pSrcNodePoint)
	{
		CBicho tEscala;
		TVector3 ptoAux = default(TVector3);
		TVector3 ptoAcceso = default(TVector3);
		float result = 0f;
		if (bOrdenPorDefecto)
		{
			tEscala = pReferenceNode.pOwnerSector.GetPared(uParam).GetEscala();
		}
		else
		{
			tEscala = pOtherNode.pOwnerSector.GetPared(pOtherNode.nParam).GetEscala();
		}
		TInfoEscala tInfoEscala = (TInfoEscala)tEscala.GetInfoEspecial();
		ptoAcceso = pReferenceNode.pOwnerSector.GetCentroide();
		bool subeAOtroEscenario = tInfoEscala.SubeAOtroEscenario();
		bool bajaAOtroEscenario = tInfoEscala.BajaAOtroEscenario();
		if (subeAOtroEscenario && bajaAOtroEscenario)
		{
			return result;
		}
		if (bOrdenPorDefecto)
		{
			if (!subeAOtroEscenario && !bajaAOtroEscenario)
			{
				ptoAux = ((pReferenceNode.pOwnerSector == tInfoEscala.GetSectorBajo(true)) ? tInfoEscala.GetPuntoBajo() : tInfoEscala.GetPuntoAlto());
				result = tInfoEscala.GetAltura() / 2f + GlobalMembers.DistVector(ptoAcceso, ptoAux);
			}
			else
			{
				ptoAux = (subeAOtroEscenario ? tInfoEscala.GetPuntoBajo() : tInfoEscala.GetPuntoAlto());
				result = tInfoEscala.GetAltura() / 2f + GlobalMembers.DistVector(ptoAcceso, ptoAux);
			}
		}
		else if (!subeAOtroEscenario && !bajaAOtroEscenario)
		{
			ptoAux = ((pReferenceNode.pOwnerSector == tInfoEscala.GetSectorAlto()) ? tInfoEscala.GetPuntoAlto() : tInfoEscala.GetPuntoBajo());
			result = tInfoEscala.GetAltura() / 2f + GlobalMembers.DistVector(ptoAcceso, ptoAux);
		}
		else
		{
			ptoAux = (subeAOtroEscenario ? tInfoEscala.GetPuntoSubida() : tInfoEscala.GetPuntoBajada());
			result = tInfoEscala.GetAltura() / 2f + GlobalMembers.DistVector(ptoAcceso, ptoAux);
		}
		return result;
	}

	/// <summary>
	/// Cost to or from an escala access: half the escala's height plus a centroid distance. When
	/// leaving the sector, the distance is to the access bicho's position; when arriving, it is to
	/// the landing point at the far end. Returns 0 when the access or escala cannot be resolved.
	/// </summary>
	private static float GetCost_AccesoEscala(TInfoBuscador pInfoBuscador, TPathNode pReferenceNode, TPathNode pOtherNode, bool bDestEqEnd, TVector3 pEndPoint, bool bOrdenPorDefecto, uint uParam, int subParam, int fromParam, int fromSubParam, TVector3 pSrcNodePoint)
	{
		CBicho pOutAccesoEscala = null;
		CBicho pOutEscala = null;
		float result = 0f;
		TVector3 ptoAux = default(TVector3);
		if (bOrdenPorDefecto)
		{
			GetAccesoEscalaYEscala(pReferenceNode.pOwnerSector, uParam, ref pOutAccesoEscala, ref pOutEscala);
			TInfoEscala tInfoEscala = ((pOutEscala != null) ? ((TInfoEscala)pOutEscala.GetInfoEspecial()) : null);
			if (pOutEscala != null && pOutAccesoEscala != null && tInfoEscala != null)
			{
				result = tInfoEscala.GetAltura() / 2f + GlobalMembers.DistVector(pReferenceNode.pOwnerSector.GetCentroide(), pOutAccesoEscala.m_DescPos.Posicion);
			}
			return result;
		}
		GetAccesoEscalaYEscala(pOtherNode.pOwnerSector, uParam, ref pOutAccesoEscala, ref pOutEscala);
		TInfoEscala tInfoEscala2 = ((pOutEscala != null) ? ((TInfoEscala)pOutEscala.GetInfoEspecial()) : null);
		TInfoAccesoEscala tInfoAccesoEscala = ((pOutAccesoEscala != null) ? ((TInfoAccesoEscala)pOutAccesoEscala.GetInfoEspecial()) : null);
		if (pOutEscala != null && pOutAccesoEscala != null && tInfoEscala2 != null && tInfoAccesoEscala != null)
		{
			if (tInfoAccesoEscala.SeEnganchaPorAbajo())
			{
				ptoAux = ((!tInfoEscala2.SubeAOtroEscenario()) ? tInfoEscala2.GetPuntoAlto() : tInfoEscala2.GetPuntoSubida());
			}
			else if (tInfoEscala2.BajaAOtroEscenario())
			{
				ptoAux = tInfoEscala2.GetPuntoBajada();
			}
			else
			{
				ptoAux = tInfoEscala2.GetPuntoBajo();
			}
			result = tInfoEscala2.GetAltura() / 2f + GlobalMembers.DistVector(pReferenceNode.pOwnerSector.GetCentroide(), ptoAux);
		}
		return result;
	}

	/// <summary>
	/// Distance from the reference centroid to the valla's PosIni when leaving, or to its PosFin
	/// when arriving. When the arriving sector is the goal, the distance is measured from the end
	/// point instead. A fixed 299 is then added, so crossing a valla always costs at least 299.
	/// Example: 40 units to PosIni cost 339.
	/// </summary>
	private static float GetCost_Valla(TInfoBuscador pInfoBuscador, TPathNode pReferenceNode, TPathNode pOtherNode, bool bDestEqEnd, TVector3 pEndPoint, bool bOrdenPorDefecto, uint uParam, int subParam, int fromParam, int fromSubParam, TVector3 pSrcNodePoint)
	{
		TConectividadValla tConectividadValla = null;
		float factor = 1f;
		TVector2 centroide = default(TVector2);
		float result = float.MaxValue;
		centroide.x = pReferenceNode.pOwnerSector.GetCentroide().x;
		centroide.y = pReferenceNode.pOwnerSector.GetCentroide().y;
		if (bOrdenPorDefecto)
		{
			tConectividadValla = pReferenceNode.pOwnerSector.m_pConectividadesPorValla.GetpElem((int)uParam);
		}
		else
		{
			tConectividadValla = pOtherNode.pOwnerSector.m_pConectividadesPorValla.GetpElem((int)uParam);
		}
		TVector2 puntoValla = default(TVector2);
		if (tConectividadValla != null)
		{
			if (bOrdenPorDefecto)
			{
				puntoValla = new TVector2(tConectividadValla.PosIni.x, tConectividadValla.PosIni.y);
			}
			else
			{
				puntoValla = new TVector2(tConectividadValla.PosFin.x, tConectividadValla.PosFin.y);
			}
			TVector2 puntoFinal = new TVector2(pEndPoint.x, pEndPoint.y);
			result = ((!bDestEqEnd) ? (GlobalMembers.DistVector(centroide, puntoValla) * factor) : (GlobalMembers.DistVector(puntoFinal, puntoValla) * factor));
			result += 299f;
		}
		return result;
	}

	/// <summary>
	/// Five times half the pared's fSaltoMaximo plus the distance from the reference centroid to
	/// the pared's midpoint. Example: fSaltoMaximo 40 and a 60 unit distance give 5 times 20 plus
	/// 60, which is 160. The pared is taken by uParam from whichever node owns it.
	/// </summary>
	private static float GetCost_Encaramarse(TInfoBuscador pInfoBuscador, TPathNode pReferenceNode, TPathNode pOtherNode, bool bDestEqEnd, TVector3 pEndPoint, bool bOrdenPorDefecto, uint uParam, int subParam, int fromParam, int fromSubParam, TVector3 pSrcNodePoint)
	{
		TVector2 centroide = default(TVector2);
		centroide.x = pReferenceNode.pOwnerSector.GetCentroide().x;
		centroide.y = pReferenceNode.pOwnerSector.GetCentroide().y;
		TPared tPared = ((!bOrdenPorDefecto) ? pOtherNode.pOwnerSector.GetPared(uParam) : pReferenceNode.pOwnerSector.GetPared(uParam));
		TVector2 puntoMedioPared = new TVector2(tPared.pV1.Coords.x + tPared.pV0.Coords.x, tPared.pV1.Coords.y + tPared.pV0.Coords.y);
		GlobalMembers.ScaleVector(ref puntoMedioPared, puntoMedioPared, 0.5f);
		return 5f * (tPared.fSaltoMaximo / 2f) + GlobalMembers.DistVector(centroide, puntoMedioPared);
	}

	/// <summary>
	/// Same formula as GetCost_Encaramarse, applied to acantilado steps.
	/// </summary>
	private static float GetCost_Acantilado(TInfoBuscador pInfoBuscador, TPathNode pReferenceNode, TPathNode pOtherNode, bool bDestEqEnd, TVector3 pEndPoint, bool bOrdenPorDefecto, uint uParam, int subParam, int fromParam, int fromSubParam, TVector3 pSrcNodePoint)
	{
		TVector2 centroide = default(TVector2);
		centroide.x = pReferenceNode.pOwnerSector.GetCentroide().x;
		centroide.y = pReferenceNode.pOwnerSector.GetCentroide().y;
		TPared tPared = ((!bOrdenPorDefecto) ? pOtherNode.pOwnerSector.GetPared(uParam) : pReferenceNode.pOwnerSector.GetPared(uParam));
		TVector2 puntoMedioPared = new TVector2(tPared.pV1.Coords.x + tPared.pV0.Coords.x, tPared.pV1.Coords.y + tPared.pV0.Coords.y);
		GlobalMembers.ScaleVector(ref puntoMedioPared, puntoMedioPared, 0.5f);
		return 5f * (tPared.fSaltoMaximo / 2f) + GlobalMembers.DistVector(centroide, puntoMedioPared);
	}

	/// <summary>
	/// Heuristic H from a node toward pDestNode, chosen by the source node's type; unknown types
	/// estimate 0.
	/// </summary>
	private static float GetEstimation(TInfoBuscador pInfoBuscador, TPathNode pSrcNode, TPathNode pDestNode, TVector3 pSrcNodePoint, TVector3 pDestNodePoint, int fromParam = -1, int fromSubParam = -1)
	{
		float result = 0f;
		switch (pSrcNode.enmType)
		{
		case TPathNode.TTipoNodo.NODO_SECTOR:
		case TPathNode.TTipoNodo.NODO_SECTOR_AUTOTRANSFERIDO:
		case TPathNode.TTipoNodo.NODO_PUERTA_SECTOR:
			result = GetEstimation_Sector(pInfoBuscador, pSrcNode, pDestNode, pSrcNodePoint, pDestNodePoint, fromParam, fromSubParam);
			break;
		case TPathNode.TTipoNodo.NODO_TRANSFER:
			result = GetEstimation_Transfer(pInfoBuscador, pSrcNode, pDestNode, pSrcNodePoint, pDestNodePoint, fromParam, fromSubParam);
			break;
		case TPathNode.TTipoNodo.NODO_ESCALA:
			result = GetEstimation_Escala(pInfoBuscador, pSrcNode, pDestNode, pSrcNodePoint, pDestNodePoint, fromParam, fromSubParam);
			break;
		case TPathNode.TTipoNodo.NODO_ACCESO_ESCALA:
			result = GetEstimation_AccesoEscala(pInfoBuscador, pSrcNode, pDestNode, pSrcNodePoint, pDestNodePoint, fromParam, fromSubParam);
			break;
		case TPathNode.TTipoNodo.NODO_ENCARAMARSE:
			result = GetEstimation_Encaramarse(pInfoBuscador, pSrcNode, pDestNode, pSrcNodePoint, pDestNodePoint, fromParam, fromSubParam);
			break;
		case TPathNode.TTipoNodo.NODO_ACANTILADO:
			result = GetEstimation_Acantilado(pInfoBuscador, pSrcNode, pDestNode, pSrcNodePoint, pDestNodePoint, fromParam, fromSubParam);
			break;
		case TPathNode.TTipoNodo.NODO_VALLA:
			result = GetEstimation_Valla(pInfoBuscador, pSrcNode, pDestNode, pSrcNodePoint, pDestNodePoint, fromParam, fromSubParam);
			break;
		}
		return result + 0f;
	}

	/// <summary>
	/// From a known entry pared, the estimate runs from the pared's midpoint (or the tramo's
	/// midpoint) straight to the end point when the node is already in the goal sector; otherwise
	/// it runs through this sector's centroid. Without an entry pared, it is the 3D distance from
	/// the centroid to the end point. Example: a midpoint 10 from the centroid and a centroid 50
	/// from the end give 60.
	/// </summary>
	private static float GetEstimation_Sector(TInfoBuscador pInfoBuscador, TPathNode pSrcNode, TPathNode pDestNode, TVector3 pSrcNodePoint, TVector3 pDestNodePoint, int fromParam, int fromSubParam)
	{
		float result = float.MaxValue;
		TVector2 puntoMedioPared = default(TVector2);
		TVector2 destino = new TVector2(pDestNodePoint.x, pDestNodePoint.y);
		TVector2 centroide = new TVector2(pSrcNode.pOwnerSector.GetCentroide().x, pSrcNode.pOwnerSector.GetCentroide().y);
		bool desdePared = false;
		if (fromParam != -1)
		{
			TPared pPared = pSrcNode.pOwnerSector.GetPared((uint)fromParam);
			desdePared = true;
			if (fromSubParam != -1)
			{
				TTramoPared pTramoPared = pPared.pConjuntoTramosPasables.GetpElem(fromSubParam);
				GlobalMembers.AddVector(ref puntoMedioPared, pTramoPared.PosFin, pTramoPared.PosIni);
				GlobalMembers.ScaleVector(ref puntoMedioPared, puntoMedioPared, 0.5f);
			}
			else
			{
				GlobalMembers.AddVector(ref puntoMedioPared, pPared.pV1.Coords, pPared.pV0.Coords);
				GlobalMembers.ScaleVector(ref puntoMedioPared, puntoMedioPared, 0.5f);
			}
		}
		if (desdePared)
		{
			if (pSrcNode.pOwnerSector == pDestNode.pOwnerSector)
			{
				result = GlobalMembers.DistVector(puntoMedioPared, destino);
			}
			else
			{
				result = GlobalMembers.DistVector(puntoMedioPared, centroide) + GlobalMembers.DistVector(centroide, destino);
			}
		}
		else
		{
			result = GlobalMembers.DistVector(pSrcNode.pOwnerSector.GetCentroide(), pDestNodePoint);
		}
		return result;
	}

	/// <summary>
	/// Distance from the transfer's destination position to the goal sector's centroid, for
	/// ventanas and puertas. Other types keep float.MaxValue, which sorts the node behind any node
	/// with a finite F.
	/// </summary>
	private static float GetEstimation_Transfer(TInfoBuscador pInfoBuscador, TPathNode pSrcNode, TPathNode pDestNode, TVector3 pSrcNodePoint, TVector3 pDestNodePoint, int fromParam, int fromSubParam)
	{
		float result = float.MaxValue;
		CBicho cBicho = pSrcNode.pOwnerSector.GetpTransfer();
		switch (cBicho.GetTipoBicho())
		{
		case TipoBicho.TPB_VENTANA:
		{
			TInfoVentana tInfoVentana = (TInfoVentana)cBicho.GetInfoEspecial();
			result = GlobalMembers.DistVector(tInfoVentana.GetPosDestino(), pDestNode.pOwnerSector.GetCentroide());
			break;
		}
		case TipoBicho.TPB_PUERTA:
		{
			TInfoPuerta tInfoPuerta = (TInfoPuerta)cBicho.GetInfoEspecial();
			result = GlobalMembers.DistVector(tInfoPuerta.GetPosDestino(), pDestNode.pOwnerSector.GetCentroide());
			break;
		}
		}
		return result;
	}

	/// <summary>
	/// Half the height plus the distance from the escala's far end to the goal centroid. The far
	/// end is the top when the node's sector is the lower sector and the bottom otherwise, or the
	/// other escenario's point when one end leaves the escenario.
	/// </summary>
	private static float GetEstimation_Escala(TInfoBuscador pInfoBuscador, TPathNode pSrcNode, TPathNode pDestNode, TVector3 pSrcNodePoint, TVector3 pDestNodePoint, int fromParam, int fromSubParam)
	{
		float result = float.MaxValue;
		TInfoEscala tInfoEscala = (TInfoEscala)pSrcNode.pOwnerSector.GetPared(pSrcNode.nParam).GetEscala().GetInfoEspecial();
		bool subeAOtroEscenario = tInfoEscala.SubeAOtroEscenario();
		bool bajaAOtroEscenario = tInfoEscala.BajaAOtroEscenario();
		if (subeAOtroEscenario && bajaAOtroEscenario)
		{
			return result;
		}
		if (!subeAOtroEscenario && !bajaAOtroEscenario)
		{
			bool desdeAbajo = pSrcNode.pOwnerSector == tInfoEscala.GetSectorBajo(true);
			result = tInfoEscala.GetAltura() / 2f + GlobalMembers.DistVector((desdeAbajo ? tInfoEscala.GetPuntoAlto() : tInfoEscala.GetPuntoBajo()), pDestNode.pOwnerSector.GetCentroide());
		}
		else if (subeAOtroEscenario)
		{
			result = tInfoEscala.GetAltura() / 2f + GlobalMembers.DistVector(tInfoEscala.GetPuntoSubida(), pDestNode.pOwnerSector.GetCentroide());
		}
		else
		{
			result = tInfoEscala.GetAltura() / 2f + GlobalMembers.DistVector(tInfoEscala.GetPuntoBajada(), pDestNode.pOwnerSector.GetCentroide());
		}
		return result;
	}

	/// <summary>
	/// Half the height plus the distance from the landing point, chosen as in GetCost_AccesoEscala
	/// on arrival, to the goal centroid. Returns float.MaxValue when the access cannot be resolved.
	/// </summary>
	private static float GetEstimation_AccesoEscala(TInfoBuscador pInfoBuscador, TPathNode pSrcNode, TPathNode pDestNode, TVector3 pSrcNodePoint, TVector3 pDestNodePoint, int fromParam, int fromSubParam)
	{
		CBicho pOutAccesoEscala = null;
		CBicho pOutEscala = null;
		float result = float.MaxValue;
		TVector3 ptoAux = default(TVector3);
		GetAccesoEscalaYEscala(pSrcNode.pOwnerSector, pSrcNode.nParam, ref pOutAccesoEscala, ref pOutEscala);
		TInfoEscala tInfoEscala = ((pOutEscala != null) ? ((TInfoEscala)pOutEscala.GetInfoEspecial()) : null);
		TInfoAccesoEscala tInfoAccesoEscala = ((pOutAccesoEscala != null) ? ((TInfoAccesoEscala)pOutAccesoEscala.GetInfoEspecial()) : null);
		if (pSrcNode != null && pOutEscala != null && tInfoEscala != null && tInfoAccesoEscala != null)
		{
			if (tInfoAccesoEscala.SeEnganchaPorAbajo())
			{
				ptoAux = (tInfoEscala.SubeAOtroEscenario() ? tInfoEscala.GetPuntoSubida() : tInfoEscala.GetPuntoAlto());
			}
			else if (tInfoEscala.BajaAOtroEscenario())
			{
				ptoAux = tInfoEscala.GetPuntoBajada();
			}
			else
			{
				ptoAux = tInfoEscala.GetPuntoBajo();
			}
			result = tInfoEscala.GetAltura() / 2f + GlobalMembers.DistVector(ptoAux, pDestNode.pOwnerSector.GetCentroide());
		}
		return result;
	}

	/// <summary>
	/// The valla's length plus the distance from PosFin to the end point when pSectorFin is the
	/// goal sector, or to the goal centroid otherwise. Returns float.MaxValue when the connection
	/// is missing.
	/// </summary>
	private static float GetEstimation_Valla(TInfoBuscador pInfoBuscador, TPathNode pSrcNode, TPathNode pDestNode, TVector3 pSrcNodePoint, TVector3 pDestNodePoint, int fromParam, int fromSubParam)
	{
		float result = float.MaxValue;
		float factor = 1f;
		TConectividadValla tConectividadValla = pSrcNode.pOwnerSector.m_pConectividadesPorValla.GetpElem((int)pSrcNode.nParam);
		if (tConectividadValla != null)
		{
			TVector3 tVector = default(TVector3);
			// The valla length is the distance between PosIni and PosFin.
			GlobalMembers.SubVector(ref tVector, tConectividadValla.PosIni, tConectividadValla.PosFin);
			float longitudValla = GlobalMembers.ModVector(tVector);
			if (pDestNode.pOwnerSector == tConectividadValla.pSectorFin)
			{
				result = (longitudValla + GlobalMembers.DistVector(tConectividadValla.PosFin, pDestNodePoint)) * factor;
			}
			else
			{
				result = (longitudValla + GlobalMembers.DistVector(tConectividadValla.PosFin, pDestNode.pOwnerSector.GetCentroide())) * factor;
			}
		}
		return result;
	}

	/// <summary>
	/// The pared's midpoint is lifted to the goal sector's height at that x and y before measuring
	/// to the goal centroid. The jump term, 5 times fSaltoMaximo over 2, matches
	/// GetCost_Encaramarse.
	/// </summary>
	private static float GetEstimation_Encaramarse(TInfoBuscador pInfoBuscador, TPathNode pSrcNode, TPathNode pDestNode, TVector3 pSrcNodePoint, TVector3 pDestNodePoint, int fromParam, int fromSubParam)
	{
		TPared tPared = pSrcNode.pOwnerSector.GetPared(pSrcNode.nParam);
		TVector2 tVector = new TVector2(tPared.pV1.Coords.x + tPared.pV0.Coords.x, tPared.pV1.Coords.y + tPared.pV0.Coords.y);
		GlobalMembers.ScaleVector(ref tVector, tVector, 0.5f);
		TVector3 pPoint = new TVector3(tVector.x, tVector.y, pDestNode.pOwnerSector.GetAltura(tVector));
		return 5f * (tPared.fSaltoMaximo / 2f) + GlobalMembers.DistVector(pPoint, pDestNode.pOwnerSector.GetCentroide());
	}

	/// <summary>
	/// Same estimate as GetEstimation_Encaramarse, used for acantilado nodes.
	/// </summary>
	private static float GetEstimation_Acantilado(TInfoBuscador pInfoBuscador, TPathNode pSrcNode, TPathNode pDestNode, TVector3 pSrcNodePoint, TVector3 pDestNodePoint, int fromParam, int fromSubParam)
	{
		TPared tPared = pSrcNode.pOwnerSector.GetPared(pSrcNode.nParam);
		TVector2 tVector = new TVector2(tPared.pV1.Coords.x + tPared.pV0.Coords.x, tPared.pV1.Coords.y + tPared.pV0.Coords.y);
		GlobalMembers.ScaleVector(ref tVector, tVector, 0.5f);
		TVector3 pPoint = new TVector3(tVector.x, tVector.y, pDestNode.pOwnerSector.GetAltura(tVector));
		return 5f * (tPared.fSaltoMaximo / 2f) + GlobalMembers.DistVector(pPoint, pDestNode.pOwnerSector.GetCentroide());
	}

	//Expand
	private static void ExpandePorEscala(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador, uint param, int subParam)
	{
		// Adds an escala node owned by the current sector, with nParam set to the pared index that
		// later code uses to find the escala. No transition test is made here and nothing is
		// marked visited; TreatNodeEscala does that when it expands the escala's ends.
		TPathNode tPathNode = new TPathNode();
		TTransicion pTransicion = new TTransicion();
		THeuristicNode tHeuristicNode = new THeuristicNode();
		tPathNode.enmType = TPathNode.TTipoNodo.NODO_ESCALA;
		tPathNode.pOwnerSector = pCurrHNode.GetpNode().pOwnerSector;
		tPathNode.nParam = param;
		pTransicion.pSrcNode = pCurrHNode.GetpNode();
		pTransicion.pDestNode = tPathNode;
		bool bDestEqEnd = (tPathNode.IsSector() || tPathNode.IsPuertaSector()) && tPathNode.pOwnerSector == pInfoBuscador.pEndSector;
		tHeuristicNode.SetG(pCurrHNode.GetG() + GetCost(pInfoBuscador, pCurrHNode.GetpNode(), tPathNode, bDestEqEnd, pInfoBuscador.v3EndPoint, param, -1, -1, -1, pInfoBuscador.v3InitPoint));
		tHeuristicNode.SetH(GetEstimation(pInfoBuscador, tPathNode, pEndNode, pInfoBuscador.v3InitPoint, pInfoBuscador.v3EndPoint));
		tHeuristicNode.SetNode(tPathNode);
		tHeuristicNode.SetFatherParam(param);
		tHeuristicNode.SetFatherSubParam(-1);
		tHeuristicNode.SetFather(pCurrHNode);
		tHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1);
		InsertSort(tHeuristicNode, pInfoBuscador.fLimiteG >= 0f);
	}

	/// <summary>
	/// Adds one node for each escala access of the current sector whose far sector is not yet
	/// visited. nParam is the access's position in the list and counts each entry, including
	/// skipped ones, so GetAccesoEscalaYEscala finds the same access by walking the same list. The
	/// visited test covers the whole sector, not a group, and no sector is marked here.
	/// </summary>
	private static void ExpandePorAccesosEscala(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador)
	{
		TPathNode tPathNode = new TPathNode();
		THeuristicNode tHeuristicNode = new THeuristicNode();
		if (s_bPFInitialized && pCurrHNode != null && pEndNode != null && pInfoBuscador != null && (pCurrHNode.GetpNode().IsSector() || pCurrHNode.GetpNode().IsPuertaSector()))
		{
			CLinkedListPtr<CBicho> listaAccesosEscalaSector = Globals.g_pMundo.GetListaAccesosEscalaSector(pCurrHNode.GetpNode().pOwnerSector);
			if (listaAccesosEscalaSector != null)
			{
				uint indiceAcceso = 0u;
				foreach (CBicho current in listaAccesosEscalaSector.realList)
				{
					// The escala and both infos come from the access's own info. An entry missing
					// any of them is skipped but still advances indiceAcceso.
					CBicho cBicho = ((current != null) ? ((TInfoAccesoEscala)current.GetInfoEspecial()).GetEscala() : null);
					TInfoAccesoEscala tInfoAccesoEscala = ((current != null) ? ((TInfoAccesoEscala)current.GetInfoEspecial()) : null);
					TInfoEscala tInfoEscala = ((cBicho != null) ? ((TInfoEscala)cBicho.GetInfoEspecial()) : null);
					if (cBicho != null && current != null && tInfoEscala != null && tInfoAccesoEscala != null)
					{
						// An access that hooks on from above leads to the lower end or the lower
						// other-escenario sector; otherwise it leads to the upper end or the upper
						// other-escenario sector.
						TSector tSector = (tInfoAccesoEscala.SeEnganchaPorArriba() ? (tInfoEscala.BajaAOtroEscenario() ? tInfoEscala.GetSectorBajadaOtroEscenario() : tInfoEscala.GetSectorBajo(true)) : (tInfoEscala.SubeAOtroEscenario() ? tInfoEscala.GetSectorSubidaOtroEscenario() : tInfoEscala.GetSectorAlto()));
						if (!tSector.EstaVisitado())
						{
							tPathNode.enmType = TPathNode.TTipoNodo.NODO_ACCESO_ESCALA;
							tPathNode.pOwnerSector = pCurrHNode.GetpNode().pOwnerSector;
							tPathNode.nParam = indiceAcceso;
							bool esDestino = (tPathNode.IsSector() || tPathNode.IsPuertaSector()) && tPathNode.pOwnerSector == pInfoBuscador.pEndSector;
							tHeuristicNode.SetG(pCurrHNode.GetG() + GetCost(pInfoBuscador, pCurrHNode.GetpNode(), tPathNode, esDestino, pInfoBuscador.v3EndPoint, indiceAcceso, -1, -1, -1, pInfoBuscador.v3InitPoint));
							tHeuristicNode.SetH(GetEstimation(pInfoBuscador, tPathNode, pEndNode, pInfoBuscador.v3InitPoint, pInfoBuscador.v3EndPoint));
							tHeuristicNode.SetNode(tPathNode);
							tHeuristicNode.SetFatherParam(indiceAcceso);
							tHeuristicNode.SetFatherSubParam(-1);
							tHeuristicNode.SetFather(pCurrHNode);
							tHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1);
							InsertSort(tHeuristicNode, pInfoBuscador.fLimiteG >= 0f);
						}
					}
					indiceAcceso += 1u;
				}
			}
		}
	}

	//Expand
	private static void ExpandePorValla(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador, uint param, int subParam = -1)
	{
		// Adds a valla node for connection param of the current sector, but only when
		// TEST_TestTransicion accepts the step for this mobility and flag set.
		TPathNode tPathNode = new TPathNode();
		TTransicion pTransicion = new TTransicion();
		THeuristicNode tHeuristicNode = new THeuristicNode();
		tPathNode.enmType = TPathNode.TTipoNodo.NODO_VALLA;
		tPathNode.pOwnerSector = pCurrHNode.GetpNode().pOwnerSector;
		tPathNode.nParam = param;
		pTransicion.pSrcNode = pCurrHNode.GetpNode();
		pTransicion.pDestNode = tPathNode;
		if (PathTests.TEST_TestTransicion(pInfoBuscador.TipoMovilidad, pTransicion, pInfoBuscador.pSectorFlagAndVal, false, pInfoBuscador.bPermitidosSectoresFueraDeMapa, false))
		{
			bool bDestEqEnd = (tPathNode.IsSector() || tPathNode.IsPuertaSector()) && tPathNode.pOwnerSector == pInfoBuscador.pEndSector;
			tHeuristicNode.SetG(pCurrHNode.GetG() + GetCost(pInfoBuscador, pCurrHNode.GetpNode(), tPathNode, bDestEqEnd, pInfoBuscador.v3EndPoint, param, -1, -1, -1, pInfoBuscador.v3InitPoint));
			tHeuristicNode.SetH(GetEstimation(pInfoBuscador, tPathNode, pEndNode, pInfoBuscador.v3InitPoint, pInfoBuscador.v3EndPoint));
			tHeuristicNode.SetNode(tPathNode);
			tHeuristicNode.SetFatherParam(param);
			tHeuristicNode.SetFatherSubParam(-1);
			tHeuristicNode.SetFather(pCurrHNode);
			tHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1);
			InsertSort(tHeuristicNode, pInfoBuscador.fLimiteG >= 0f);
		}
	}

	/// <summary>
	/// Adds an encaramamiento node for pared param. CondicionesExpansionEncaramamiento has already
	/// checked the target sector, so no transition test is made here.
	/// </summary>
	private static void ExpandePorEncaramamiento(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador, uint param, int subParam = -1)
	{
		TPathNode tPathNode = new TPathNode();
		TTransicion pTransicion = new TTransicion();
		THeuristicNode tHeuristicNode = new THeuristicNode();
		tPathNode.enmType = TPathNode.TTipoNodo.NODO_ENCARAMARSE;
		tPathNode.pOwnerSector = pCurrHNode.GetpNode().pOwnerSector;
		tPathNode.nParam = param;
		pTransicion.pSrcNode = pCurrHNode.GetpNode();
		pTransicion.pDestNode = tPathNode;
		bool bDestEqEnd = (tPathNode.IsSector() || tPathNode.IsPuertaSector()) && tPathNode.pOwnerSector == pInfoBuscador.pEndSector;
		tHeuristicNode.SetG(pCurrHNode.GetG() + GetCost(pInfoBuscador, pCurrHNode.GetpNode(), tPathNode, bDestEqEnd, pInfoBuscador.v3EndPoint, param, -1, -1, -1, pInfoBuscador.v3InitPoint));
		tHeuristicNode.SetH(GetEstimation(pInfoBuscador, tPathNode, pEndNode, pInfoBuscador.v3InitPoint, pInfoBuscador.v3EndPoint));
		tHeuristicNode.SetNode(tPathNode);
		tHeuristicNode.SetFatherParam(param);
		tHeuristicNode.SetFather(pCurrHNode);
		tHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1);
		InsertSort(tHeuristicNode, pInfoBuscador.fLimiteG >= 0f);
	}

	/// <summary>
	/// Adds an acantilado node for pared param, like ExpandePorEncaramamiento. bDestEqEnd is passed
	/// as false because this node type is never a sector goal.
	/// </summary>
	private static void ExpandePorAcantilado(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador, uint param, int subParam = -1)
	{
		TPathNode tPathNode = new TPathNode();
		TTransicion pTransicion = new TTransicion();
		THeuristicNode tHeuristicNode = new THeuristicNode();
		tPathNode.enmType = TPathNode.TTipoNodo.NODO_ACANTILADO;
		tPathNode.pOwnerSector = pCurrHNode.GetpNode().pOwnerSector;
		tPathNode.nParam = param;
		pTransicion.pSrcNode = pCurrHNode.GetpNode();
		pTransicion.pDestNode = tPathNode;
		tHeuristicNode.SetG(pCurrHNode.GetG() + GetCost(pInfoBuscador, pCurrHNode.GetpNode(), tPathNode, false, pInfoBuscador.v3EndPoint, param, -1, -1, -1, pInfoBuscador.v3InitPoint));
		tHeuristicNode.SetH(GetEstimation(pInfoBuscador, tPathNode, pEndNode, pInfoBuscador.v3InitPoint, pInfoBuscador.v3EndPoint));
		tHeuristicNode.SetNode(tPathNode);
		tHeuristicNode.SetFatherParam(param);
		tHeuristicNode.SetFather(pCurrHNode);
		tHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1);
		InsertSort(tHeuristicNode, pInfoBuscador.fLimiteG >= 0f);
	}

	//Expande auto transferencia
	private static void ExpandePorSectorAutoTransfer(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador, uint param, int subParam = -1)
	{
		// Adds a NODO_SECTOR_AUTOTRANSFERIDO node owned by the auto-transfer's destination sector;
		// GetCost_SectorAutoTransfer makes the step cost 0. Nothing is added for sectors that are
		// not auto-transfer sectors, or when the world has no auto-transfer info for the sector.
		TPathNode tPathNode = new TPathNode();
		THeuristicNode tHeuristicNode = new THeuristicNode();
		if (pCurrHNode != null && pEndNode != null && pInfoBuscador != null && pCurrHNode.GetpNode().IsSector() && pCurrHNode.GetpNode().pOwnerSector.EsAutoTransferPeatones())
		{
			tPathNode.enmType = TPathNode.TTipoNodo.NODO_SECTOR_AUTOTRANSFERIDO;
			CAutoTransfers.TATInfo autoTransferInfo = Globals.g_pMundo.GetAutoTransferInfo(pCurrHNode.GetpNode().pOwnerSector);
			if (autoTransferInfo != null)
			{
				tPathNode.pOwnerSector = autoTransferInfo.GetSectorDestino();
				bool bDestEqEnd = (tPathNode.IsSector() || tPathNode.IsPuertaSector()) && tPathNode.pOwnerSector == pInfoBuscador.pEndSector;
				tHeuristicNode.SetG(pCurrHNode.GetG() + GetCost(pInfoBuscador, pCurrHNode.GetpNode(), tPathNode, bDestEqEnd, pInfoBuscador.v3EndPoint, 0u, -1, -1, -1, pInfoBuscador.v3InitPoint));
				tHeuristicNode.SetH(GetEstimation(pInfoBuscador, tPathNode, pEndNode, pInfoBuscador.v3InitPoint, pInfoBuscador.v3EndPoint));
				tHeuristicNode.SetNode(tPathNode);
				tHeuristicNode.SetFatherParam(param);
				tHeuristicNode.SetFatherSubParam(-1);
				tHeuristicNode.SetFather(pCurrHNode);
				tHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1);
				InsertSort(tHeuristicNode, pInfoBuscador.fLimiteG >= 0f);
			}
		}
	}

	//Expand pared
	private static void ExpandePorPared(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador, uint param, int subParam, TPared pPared)
	{
		// Crosses pared param (tramo subParam, or -1 for the whole pared) into its other sector.
		// The step must pass TEST_TestTransicion, or be a deep-water-to-land step for an immersion
		// mobility. An unvisited target then gets a new node. A visited target still in the open
		// list may get a cheaper path, and a visited target that is no longer open is left alone.
		THeuristicNode ppDestNode = null;
		TPathNode tPathNode = new TPathNode();
		TTransicion pTransicion = new TTransicion();
		CBicho puertaSector = null;
		TInfoPuertaSector tInfoPuertaSector = null;
		TDescriptorMovilidad descriptorMovilidad = TDescriptorMovilidad.GetDescriptorMovilidad(pInfoBuscador.TipoMovilidad);
		if (pPared != null)
		{
			puertaSector = (Globals.g_pMundo.GetPuertaSector(pPared.pOtroSector));
		}
		if (puertaSector != null)
		{
			tInfoPuertaSector = (TInfoPuertaSector)puertaSector.GetInfoEspecial();
		}
		// When the other sector has a puerta sector that is not open, the destination is a
		// NODO_PUERTA_SECTOR node, which TreatNodeSector still expands.
		tPathNode.enmType = ((tInfoPuertaSector == null || tInfoPuertaSector.EstaAbierta()) ? TPathNode.TTipoNodo.NODO_SECTOR : TPathNode.TTipoNodo.NODO_PUERTA_SECTOR);
		tPathNode.pOwnerSector = pPared.pOtroSector;
		pTransicion.pSrcNode = pCurrHNode.GetpNode();
		pTransicion.pDestNode = tPathNode;
		// The current node's link fields hold this pared and tramo only while the transition test
		// runs and are restored afterwards. As a result, the stored values change only through
		// CreaCamino or a successful improvement in ExpandePorPared_NoNewNod.
		uint nLinkParam = pCurrHNode.GetpNode().nLinkParam;
		uint nLinkSubParam = (uint)pCurrHNode.GetpNode().nLinkSubParam;
		pCurrHNode.GetpNode().nLinkParam = param;
		pCurrHNode.GetpNode().nLinkSubParam = subParam;
		bool transicionValida = PathTests.TEST_TestTransicion(pInfoBuscador.TipoMovilidad, pTransicion, pInfoBuscador.pSectorFlagAndVal, puertaSector != null, pInfoBuscador.bPermitidosSectoresFueraDeMapa, false) || (PathTests.TEST_TransicionAguaProfundaTierra(pTransicion) && descriptorMovilidad.EsMovilidadDeInmersion());
		pCurrHNode.GetpNode().nLinkParam = nLinkParam;
		pCurrHNode.GetpNode().nLinkSubParam = (int)nLinkSubParam;
		if (!transicionValida)
		{
			return;
		}
		if (!CalcNodoPotencialVisitado(pPared, subParam, out ppDestNode))
		{
			ExpandePorPared_NewNod(pCurrHNode, pEndNode, pInfoBuscador, param, subParam, pPared);
		}
		else if (ppDestNode != null)
		{
			ExpandePorPared_NoNewNod(pCurrHNode, pEndNode, pInfoBuscador, param, subParam, pPared, ppDestNode);
		}
	}

	/// <summary>
	/// Creates the node for a first visit across pared param. Its group is the twin pared's tramo
	/// group, or the door contact group when the current sector is an interior door sector. G adds
	/// the step cost from the pared by which the current sector was entered. H is measured from the
	/// pared by which the new sector is entered, found with CalcFromParams.
	/// </summary>
	private static void ExpandePorPared_NewNod(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador, uint param, int subParam, TPared pPared)
	{
		TPathNode tPathNode = new TPathNode();
		THeuristicNode tHeuristicNode = new THeuristicNode();
		CBicho pCPuertaSector = null;
		TInfoPuertaSector tInfoPuertaSector = null;
		TVector3 pTeleportPoint = default(TVector3);
		if (pPared != null)
		{
			pCPuertaSector = Globals.g_pMundo.GetPuertaSector(pPared.pOtroSector);
		}
		if (pCPuertaSector != null)
		{
			tInfoPuertaSector = (TInfoPuertaSector)pCPuertaSector.GetInfoEspecial();
		}
		int fromParam = -1;
		int fromSubParam = -1;
		tPathNode.enmType = ((tInfoPuertaSector == null || tInfoPuertaSector.EstaAbierta()) ? TPathNode.TTipoNodo.NODO_SECTOR : TPathNode.TTipoNodo.NODO_PUERTA_SECTOR);
		tPathNode.pOwnerSector = pPared.pOtroSector;
		int grupo = ((!pPared.pSector.EsSectorPuertaInterior()) ? GetIdGrupoParedGemela(pPared, subParam) : GetGrupoPuntoContacto(pPared.pOtroSector, pPared.pSector));
		bool desdePuerta = false;
		// Only nodes with a father have an entry pared; for the start node the entry point is
		// v3InitPoint.
		if (pCurrHNode.GetpFather() != null)
		{
			CalcFromParams(pCurrHNode, pCurrHNode.GetpFather(), out fromParam, out fromSubParam);
			// When the current node was reached through a NODO_TRANSFER whose transfer has info,
			// the puerta's destination position becomes the entry point, so the cost is measured
			// from where the transfer sets the bicho down.
			if (pCurrHNode.GetpFather().GetpNode() != null && pCurrHNode.GetpFather().GetpNode().enmType == TPathNode.TTipoNodo.NODO_TRANSFER && pCurrHNode.GetpFather().GetpNode().pOwnerSector != null)
			{
				CBicho tPuerta = pCurrHNode.GetpFather().GetpNode().pOwnerSector.GetpTransfer();
				if (tPuerta != null && tPuerta.GetInfoEspecial() != null)
				{
					TInfoPuerta tInfoPuerta = (TInfoPuerta)tPuerta.GetInfoEspecial();
					desdePuerta = true;
					pTeleportPoint = tInfoPuerta.GetPosDestino();
				}
			}
		}
		tHeuristicNode.SetNode(tPathNode);
		tHeuristicNode.SetFatherParam(param);
		tHeuristicNode.SetFatherSubParam(subParam);
		tHeuristicNode.SetGrupoTramos(grupo);
		tHeuristicNode.SetFather(pCurrHNode);
		tHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1);
		bool bDestEqEnd = (tPathNode.IsSector() || tPathNode.IsPuertaSector()) && tPathNode.pOwnerSector == pInfoBuscador.pEndSector;
		if (!desdePuerta)
		{
			tHeuristicNode.SetG(pCurrHNode.GetG() + GetCost(pInfoBuscador, pCurrHNode.GetpNode(), tPathNode, bDestEqEnd, pInfoBuscador.v3EndPoint, param, subParam, fromParam, fromSubParam, pInfoBuscador.v3InitPoint));
		}
		else
		{
			tHeuristicNode.SetG(pCurrHNode.GetG() + GetCost(pInfoBuscador, pCurrHNode.GetpNode(), tPathNode, bDestEqEnd, pInfoBuscador.v3EndPoint, param, subParam, fromParam, fromSubParam, pTeleportPoint));
		}
		// This call must follow SetFather and SetFatherParam above, because CalcFromParams reads
		// the new node's father and father params to find the twin pared in the new sector.
		CalcFromParams(tHeuristicNode, pCurrHNode, out fromParam, out fromSubParam);
		tHeuristicNode.SetH(GetEstimation(pInfoBuscador, tPathNode, pEndNode, pInfoBuscador.v3InitPoint, pInfoBuscador.v3EndPoint, fromParam, fromSubParam));
		InsertSort(tHeuristicNode, pInfoBuscador.fLimiteG >= 0f);
		// The target is marked visited after insertion, so a later crossing into the same sector
		// and group goes through ExpandePorPared_NoNewNod instead.
		if (pPared.pOtroSector.TieneBichosEsquivables() && grupo != -1)
		{
			pPared.pOtroSector.SetVisitadoGrupo(grupo);
		}
		else
		{
			pPared.pOtroSector.SetVisitado();
		}
	}

	/// <summary>
	/// Relaxes an open node that already exists for the same sector and group. The candidate G and
	/// H are computed as for a new node, and only a strictly smaller F replaces the node's data and
	/// father and moves it to its new place in the list. The current node's link fields are then
	/// set to this pared and tramo.
	/// </summary>
	private static void ExpandePorPared_NoNewNod(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador, uint param, int subParam, TPared pPared, THeuristicNode pHNodeRepetido)
	{
		if (pCurrHNode == null || pEndNode == null || pInfoBuscador == null || pPared == null || !pEndNode.IsSector() || pHNodeRepetido == null)
		{
			return;
		}
		TPathNode tPathNode = new TPathNode();
		THeuristicNode tHeuristicNode = new THeuristicNode();
		CBicho puertaSector = null;
		TInfoPuertaSector tInfoPuertaSector = null;
		if (pPared != null)
		{
			puertaSector = (Globals.g_pMundo.GetPuertaSector(pPared.pOtroSector));
		}
		if (puertaSector != null)
		{
			tInfoPuertaSector = (TInfoPuertaSector)puertaSector.GetInfoEspecial();
		}
		tPathNode.enmType = ((tInfoPuertaSector == null || tInfoPuertaSector.EstaAbierta()) ? TPathNode.TTipoNodo.NODO_SECTOR : TPathNode.TTipoNodo.NODO_PUERTA_SECTOR);
		tPathNode.pOwnerSector = pPared.pOtroSector;
		int grupo = ((!pPared.pSector.EsSectorPuertaInterior()) ? GetIdGrupoParedGemela(pPared, subParam) : GetGrupoPuntoContacto(pPared.pOtroSector, pPared.pSector));
		int fromParam = -1;
		int fromSubParam = -1;
		if (pCurrHNode.GetpFather() != null)
		{
			CalcFromParams(pCurrHNode, pCurrHNode.GetpFather(), out fromParam, out fromSubParam);
		}
		bool bDestEqEnd = (tPathNode.IsSector() || tPathNode.IsPuertaSector()) && tPathNode.pOwnerSector == pInfoBuscador.pEndSector;
		float fAnterior = pHNodeRepetido.GetF();
		float gNueva = pCurrHNode.GetG() + GetCost(pInfoBuscador, pCurrHNode.GetpNode(), tPathNode, bDestEqEnd, pInfoBuscador.v3EndPoint, param, subParam, fromParam, fromSubParam, pInfoBuscador.v3InitPoint);
		tHeuristicNode.SetNode(tPathNode);
		tHeuristicNode.SetFatherParam(param);
		tHeuristicNode.SetFatherSubParam(subParam);
		tHeuristicNode.SetGrupoTramos(grupo);
		tHeuristicNode.SetFather(pCurrHNode);
		tHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1);
		CalcFromParams(tHeuristicNode, pCurrHNode, out fromParam, out fromSubParam);
		float hNueva = GetEstimation(pInfoBuscador, tPathNode, pEndNode, pInfoBuscador.v3InitPoint, pInfoBuscador.v3EndPoint, fromParam, fromSubParam);
		// Example: an open node with F 120, now reached with G 70 and H 40, gets F 110 and the
		// current node as father; G 80 with H 40 would leave it unchanged.
		if (gNueva + hNueva < fAnterior)
		{
			pHNodeRepetido.SetG(gNueva);
			pHNodeRepetido.SetH(hNueva);
			pHNodeRepetido.SetNode(tPathNode);
			pHNodeRepetido.SetFatherParam(param);
			pHNodeRepetido.SetFatherSubParam(subParam);
			pHNodeRepetido.SetGrupoTramos(grupo);
			pHNodeRepetido.SetFather(pCurrHNode);
			pHNodeRepetido.SetDepth(pCurrHNode.GetDepth() + 1);
			ReordenaNodoEnLista(pHNodeRepetido);
			pCurrHNode.GetpNode().nLinkParam = param;
			pCurrHNode.GetpNode().nLinkSubParam = subParam;
		}
	}

	/// <summary>
	/// Adds a transfer node for the current sector, with uint.MaxValue as father param rather than
	/// a pared index. TreatNodeTransfer later resolves the destination from the sector's transfer
	/// bicho.
	/// </summary>
	private static void ExpandePorTransfer(THeuristicNode pCurrHNode, TPathNode pEndNode, TInfoBuscador pInfoBuscador)
	{
		TPathNode tPathNode = new TPathNode();
		THeuristicNode tHeuristicNode = new THeuristicNode();
		tPathNode.enmType = TPathNode.TTipoNodo.NODO_TRANSFER;
		tPathNode.pOwnerSector = pCurrHNode.GetpNode().pOwnerSector;
		bool bDestEqEnd = (tPathNode.IsSector() || tPathNode.IsPuertaSector()) && tPathNode.pOwnerSector == pInfoBuscador.pEndSector;
		tHeuristicNode.SetG(pCurrHNode.GetG() + GetCost(pInfoBuscador, pCurrHNode.GetpNode(), tPathNode, bDestEqEnd, pInfoBuscador.v3EndPoint, 0u, -1, -1, -1, pInfoBuscador.v3InitPoint));
		tHeuristicNode.SetH(GetEstimation(pInfoBuscador, tPathNode, pEndNode, pInfoBuscador.v3InitPoint, pInfoBuscador.v3EndPoint));
		tHeuristicNode.SetNode(tPathNode);
		tHeuristicNode.SetFatherParam(uint.MaxValue);
		tHeuristicNode.SetFatherSubParam(-1);
		tHeuristicNode.SetFather(pCurrHNode);
		tHeuristicNode.SetDepth(pCurrHNode.GetDepth() + 1);
		InsertSort(tHeuristicNode, pInfoBuscador.fLimiteG >= 0f);
	}

	/// <summary>
	/// Decides whether the escala on pPared may be used. Bit 2 must be set, and the escala must
	/// exist, must not be desplegable and must not leave the escenario at both ends. The target
	/// sector must be unvisited (per group when it has esquivables) and not search-ignorable; with
	/// esquivables in the same-escenario case, the landing point must also lie outside any
	/// esquivable. With iGrupoActual given, pPared's tramo 0 must be in that group.
	/// </summary>
	private static bool CondicionesExpansionEscala(TInfoBuscador pInfoBuscador, TPared pPared, int iGrupoActual = -1)
	{
		bool result = false;
		bool subeAOtroEscenario = false;
		bool bajaAOtroEscenario = false;
		int iGrupoTramos;
		CBicho pEscala = pPared.GetEscala();
		TInfoEscala tInfoEscala = ((pEscala != null) ? ((TInfoEscala)pEscala.GetInfoEspecial()) : null);
		TPared tPared = null;
		TSector tSector = null;
		TVector3 pPoint = default(TVector3);
		if (tInfoEscala != null)
		{
			// tPared is the escala's other pared, and tSector and pPoint are the opposite end: the
			// upper sector and point when pPared lies in the lower sector, the lower ones
			// otherwise.
			tPared = ((pPared == tInfoEscala.GetParedSubida()) ? tInfoEscala.GetParedBajada() : tInfoEscala.GetParedSubida());
			tSector = ((pPared.pSector == tInfoEscala.GetSectorBajo(true)) ? tInfoEscala.GetSectorAlto() : tInfoEscala.GetSectorBajo(true));
			pPoint = ((pPared.pSector == tInfoEscala.GetSectorBajo(true)) ? tInfoEscala.GetPuntoAlto() : tInfoEscala.GetPuntoBajo());
			subeAOtroEscenario = tInfoEscala.SubeAOtroEscenario();
			bajaAOtroEscenario = tInfoEscala.BajaAOtroEscenario();
		}
		result = (tInfoEscala != null && (!subeAOtroEscenario || !bajaAOtroEscenario) && ((pInfoBuscador.nFlags & 2) != 0 && !tInfoEscala.EsDesplegable() && pPared.GetEscala() != null && tPared != null) && tSector != null);
		if (result)
		{
			if (!subeAOtroEscenario && !bajaAOtroEscenario)
			{
				if (tSector.TieneBichosEsquivables())
				{
					// With esquivables, the target group is read from tramo 0 of the escala's
					// other pared.
					iGrupoTramos = (int)tPared.pConjuntoTramosPasables.GetpElem(0).uIdGrupo;
					result = (!tSector.EstaVisitadoGrupo(iGrupoTramos) && !tSector.EsIgnorableBusqueda() && !DentroDeAlgunEsquivable(tSector, pPoint));
				}
				else
				{
					result = (!tSector.EstaVisitado() && !tSector.EsIgnorableBusqueda());
				}
			}
			else
			{
				if (subeAOtroEscenario)
				{
					TSector sectorSubidaOtroEscenario = tInfoEscala.GetSectorSubidaOtroEscenario();
					if (sectorSubidaOtroEscenario.TieneBichosEsquivables())
					{
						iGrupoTramos = sectorSubidaOtroEscenario.GetIdGrupo(tInfoEscala.GetPuntoSubida());
						result = (!sectorSubidaOtroEscenario.EstaVisitadoGrupo(iGrupoTramos) && !sectorSubidaOtroEscenario.EsIgnorableBusqueda());
					}
					else
					{
						result = (!sectorSubidaOtroEscenario.EstaVisitado() && !sectorSubidaOtroEscenario.EsIgnorableBusqueda());
					}
				}
				else
				{
					TSector sectorBajadaOtroEscenario = tInfoEscala.GetSectorBajadaOtroEscenario();
					if (sectorBajadaOtroEscenario.TieneBichosEsquivables())
					{
						iGrupoTramos = sectorBajadaOtroEscenario.GetIdGrupo(tInfoEscala.GetPuntoBajada());
						result = (!sectorBajadaOtroEscenario.EstaVisitadoGrupo(iGrupoTramos) && !sectorBajadaOtroEscenario.EsIgnorableBusqueda());
					}
					else
					{
						result = (!sectorBajadaOtroEscenario.EstaVisitado() && !sectorBajadaOtroEscenario.EsIgnorableBusqueda());
					}
				}
			}
		}
		if (result && iGrupoActual != -1)
		{
			result = (iGrupoActual == pPared.pConjuntoTramosPasables.GetElem(0).uIdGrupo);
		}
		return result;
	}

	/// <summary>
	/// Escala access expansion depends only on bit 2 and on initialization.
	/// </summary>
	private static bool CondicionesExpansionAccesoEscala(TInfoBuscador pInfoBuscador)
	{
		bool result = false;
		if (s_bPFInitialized && (pInfoBuscador.nFlags & 2) != 0)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Decides whether a valla connection may be crossed: bit 0x10 allows any valla, and bit 0x20
	/// allows only special ones. pSectorFin must be transitable, legal for the mobility, not an
	/// alambrada and not crouch-only, and PosFin must lie outside any esquivable. The landing
	/// sector must be unvisited in PosFin's group and not ignorable. With iGrupoActual given, it
	/// must equal the group pSectorFin reports for PosIni.
	/// </summary>
	private static bool CondicionesExpansionValla(TInfoBuscador pInfoBuscador, TConectividadValla pCurrValla, int iGrupoActual = -1)
	{
		bool result = false;
		int iGrupoTramos;
		TInfoValla tInfoValla = ((pCurrValla != null && pCurrValla.pValla != null) ? ((TInfoValla)pCurrValla.pValla.GetInfoEspecial()) : null);
		if (tInfoValla != null && ((pInfoBuscador.nFlags & 0x10) != 0 || ((pInfoBuscador.nFlags & 0x20) != 0 && tInfoValla.bEsVallaEspecial)) && pCurrValla != null && pCurrValla.pSectorFin != null && pCurrValla.pSectorFin.EsTransitable() && PathTests.TEST_EsLegal(pInfoBuscador.TipoMovilidad, pCurrValla.pSectorFin, null, false, false) && !pCurrValla.pSectorFin.EsAlambrada() && !pCurrValla.pSectorFin.EsSoloAgachado())
		{
			if (pCurrValla.pSectorFin.TieneBichosEsquivables())
			{
				if (pCurrValla.pSectorFin.CalcAlgoEsquivableContenedorDePunto(pCurrValla.PosFin) != null)
				{
					result = false;
				}
				else
				{
					iGrupoTramos = pCurrValla.pSectorFin.GetIdGrupo(pCurrValla.PosFin);
					result = (!pCurrValla.pSectorFin.EstaVisitadoGrupo(iGrupoTramos) && !pCurrValla.pSectorFin.EsIgnorableBusqueda());
				}
			}
			else
			{
				result = (!pCurrValla.pSectorFin.EstaVisitado() && !pCurrValla.pSectorFin.EsIgnorableBusqueda());
			}
		}
		if (result && iGrupoActual != -1)
		{
			result = (iGrupoActual == pCurrValla.pSectorFin.GetIdGrupo(pCurrValla.PosIni));
		}
		return result;
	}

	/// <summary>
	/// Only TPB_PUERTA transfers pass, and only with bit 0x1 set. The puerta must report neither
	/// BuscadorNoEncuentra nor EstaInutilizada. For TMOV_ALIADO_SIGUIENTE_OBJETIVO that is enough.
	/// Otherwise bSoyAliado selects the lock checks (EstaBloqueado and EstaCerradaConLLave on one
	/// side, EstaBloqueadoParaUnAleman on the other), and crouch-only or canijo-only puertas need a
	/// matching bicho. The destination must be unvisited in its group and not ignorable.
	/// </summary>
	private static bool CondicionesExpansionTransfer(TInfoBuscador pInfoBuscador, THeuristicNode pCurrHNode, bool bSoyAliado, int iGrupoActual = -1)
	{
		bool result = false;
		int iGrupoTramos;
		CBicho tTransfer = pCurrHNode.GetpNode().pOwnerSector.GetpTransfer();
		if (!pCurrHNode.GetpNode().pOwnerSector.EsAutoTransferPeatones() && tTransfer != null)
		{
			TipoBicho tipoBicho = tTransfer.GetTipoBicho();
			if (tipoBicho == TipoBicho.TPB_PUERTA)
			{
				TInfoPuerta tInfoPuerta = (TInfoPuerta)tTransfer.GetInfoEspecial();
				result = ((pInfoBuscador.nFlags & 0x1) != 0 && !tInfoPuerta.BuscadorNoEncuentra() && !tInfoPuerta.EstaInutilizada() && ((pInfoBuscador.TipoMovilidad == TTipoMovilidad.TMOV_ALIADO_SIGUIENTE_OBJETIVO) || (((!bSoyAliado || !tInfoPuerta.EstaBloqueado()) && (bSoyAliado || !tInfoPuerta.EstaBloqueadoParaUnAleman())) && (!bSoyAliado || !tInfoPuerta.EstaCerradaConLLave()) && (!tInfoPuerta.SoloSePasaAgachado() || pInfoBuscador.pBicho.EstaAgachado()) && (!tInfoPuerta.SoloPasanCanijos() || pInfoBuscador.pBicho.GetFlags().IsSet(CBicho.TFlags.FL_BICHO_CANIJO)))));
				if (result)
				{
					if (!tInfoPuerta.GetSectorDestino().TieneBichosEsquivables())
					{
						result = (!tInfoPuerta.GetSectorDestino().EstaVisitado() && !tInfoPuerta.GetSectorDestino().EsIgnorableBusqueda());
					}
					else
					{
						iGrupoTramos = tInfoPuerta.GetSectorDestino().GetIdGrupo(tInfoPuerta.GetPosDestino());
						result = (!tInfoPuerta.GetSectorDestino().EstaVisitadoGrupo(iGrupoTramos) && !tInfoPuerta.GetSectorDestino().EsIgnorableBusqueda());
					}
				}
			}
		}
		// With a group given, the puerta must stand in that group of its own sector.
		if (result && iGrupoActual != -1)
		{
			TVector2 pos = new TVector2(tTransfer.m_DescPos.Posicion.x, tTransfer.m_DescPos.Posicion.y);
			result = (iGrupoActual == tTransfer.GetSector().GetIdGrupo(pos));
		}
		return result;
	}

	/// <summary>
	/// Allows leaving an auto-transfer sector when the destination sector is unvisited in the
	/// destination point's group and not ignorable. With a group given, that group must equal the
	/// start point's group in pInitSector.
	/// </summary>
	private static bool CondicionesExpansionAutoTransfer(TInfoBuscador pInfoBuscador, THeuristicNode pCurrHNode, int iGrupoActual = -1)
	{
		bool result = false;
		int iGrupoTramos;
		if (pInfoBuscador != null && pInfoBuscador.pBicho != null && pCurrHNode != null)
		{
			TSector pOwnerSector = pCurrHNode.GetpNode().pOwnerSector;
			if (pOwnerSector != null && pOwnerSector.EsAutoTransferPeatones())
			{
				CAutoTransfers.TATInfo autoTransferInfo = Globals.g_pMundo.GetAutoTransferInfo(pOwnerSector);
				if (autoTransferInfo != null && autoTransferInfo.GetSectorDestino() != null)
				{
					TSector sectorDestino = autoTransferInfo.GetSectorDestino();
					TVector3 posicionDestino = autoTransferInfo.GetPosicionDestino();
					if (!sectorDestino.TieneBichosEsquivables())
					{
						result = (!sectorDestino.EstaVisitado() && !sectorDestino.EsIgnorableBusqueda());
					}
					else
					{
						iGrupoTramos = sectorDestino.GetIdGrupo(posicionDestino);
						result = (!sectorDestino.EstaVisitadoGrupo(iGrupoTramos) && !sectorDestino.EsIgnorableBusqueda());
					}
					if (result && iGrupoActual != -1)
					{
						result = (iGrupoActual == pInfoBuscador.pInitSector.GetIdGrupo(pInfoBuscador.v3InitPoint));
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Bit 8 enables encaramamiento across an encaramable pared into a transitable sector. When
	/// that sector has esquivables, the group comes from tramo 0 of the twin pared, and a twin
	/// without tramos refuses the move.
	/// </summary>
	private static bool CondicionesExpansionEncaramamiento(TInfoBuscador pInfoBuscador, TPared pPared, int iGrupoActual = -1)
	{
		int iGrupoTramos;
		bool result = (pInfoBuscador.nFlags & 8) != 0 && pPared.pOtroSector != null && pPared.pOtroSector.EsTransitable() && pPared.EsEncaramable();
		if (result)
		{
			if (pPared.pOtroSector.TieneBichosEsquivables())
			{
				if (pPared.pParedGemela.pConjuntoTramosPasables != null && pPared.pParedGemela.pConjuntoTramosPasables.Cuenta() > 0)
				{
					iGrupoTramos = (int)pPared.pParedGemela.pConjuntoTramosPasables.GetpElem(0).uIdGrupo;
					result = (!pPared.pOtroSector.EstaVisitadoGrupo(iGrupoTramos) && !pPared.pOtroSector.EsIgnorableBusqueda());
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = (!pPared.pOtroSector.EstaVisitado() && !pPared.pOtroSector.EsIgnorableBusqueda());
			}
		}
		if (result && iGrupoActual != -1)
		{
			result = (iGrupoActual == pPared.pConjuntoTramosPasables.GetElem(0).uIdGrupo);
		}
		return result;
	}

	/// <summary>
	/// Allows two kinds of drop. With bit 0x400, a drop from non-aquatic ground into deep water
	/// across a bajada pared, or a pared whose absolute fSaltoMaximo is at most 0.1, with
	/// fSaltoMaximo not negative. With bit 0x200, a bajada drop between dry sectors of at least 50.
	/// Both need a legal, non-ignorable target, no interior door sector on either side, and pared
	/// flag 0x40 clear. Example: a 30 drop onto dry ground fails and a 60 drop passes.
	/// </summary>
	private static bool CondicionesExpansionAcantilado(TInfoBuscador pInfoBuscador, TPared pPared, int iGrupoActual = -1)
	{
		int iGrupoTramos;
		bool result = false;
		if ((pInfoBuscador.nFlags & 0x200) != 0 || (pInfoBuscador.nFlags & 0x400) != 0)
		{
			if (pPared != null && pPared.pSector != null && pPared.pOtroSector != null && !pPared.pOtroSector.EsIgnorableBusqueda() && !pPared.pOtroSector.EsSectorPuertaInterior() && !pPared.pSector.EsSectorPuertaInterior() && PathTests.TEST_EsLegal(pInfoBuscador.TipoMovilidad, pPared.pOtroSector, null, false, false) && (pPared.GetFlags() & 0x40) == 0)
			{
				if ((pInfoBuscador.nFlags & 0x400) != 0 && (pPared.EsParedBajada() || Mathf.Abs(pPared.fSaltoMaximo) <= 0.1f) && !pPared.pSector.EsTerrenoAcuatico() && pPared.pOtroSector.EsTerrenoAguaProfunda() && pPared.fSaltoMaximo >= 0f)
				{
					result = true;
				}
				else
				{
					result = (pInfoBuscador.nFlags & 0x200) != 0 && pPared.EsParedBajada() && !pPared.pSector.EsTerrenoAcuatico() && !pPared.pOtroSector.EsTerrenoAguaProfunda() && pPared.fSaltoMaximo >= 50f;
				}
			}
		}
		if (result)
		{
			if (pPared.pOtroSector.TieneBichosEsquivables())
			{
				if (pPared.pParedGemela.pConjuntoTramosPasables != null && pPared.pParedGemela.pConjuntoTramosPasables.Cuenta() > 0)
				{
					iGrupoTramos = (int)pPared.pParedGemela.pConjuntoTramosPasables.GetpElem(0).uIdGrupo;
					result = (!pPared.pOtroSector.EstaVisitadoGrupo(iGrupoTramos) && !pPared.pOtroSector.EsIgnorableBusqueda());
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = (!pPared.pOtroSector.EstaVisitado() && !pPared.pOtroSector.EsIgnorableBusqueda());
			}
		}
		if (result && iGrupoActual != -1)
		{
			result = (iGrupoActual == pPared.pConjuntoTramosPasables.GetElem(0).uIdGrupo);
		}
		return result;
	}

	/// <summary>
	/// Decides whether pPared may be crossed into its other sector. That sector must exist, must
	/// not be ignorable, and must not be an auto-transfer sector when bit 0x800 is set. It must
	/// then be transitable, or, with bit 0x40, an interior door sector with known info that is not
	/// electrified unless the bicho's GetTipoBando is 0.
	/// </summary>
	private static bool CondicionesExpansionPared(TInfoBuscador pInfoBuscador, TPared pPared)
	{
		TInfoPuertaSector tInfoPuertaSector = null;
		CBicho puertaSector = null;
		if (pPared.pOtroSector != null && pPared.pOtroSector.EsSectorPuertaInterior())
		{
			puertaSector = Globals.g_pMundo.GetPuertaSector(pPared.pOtroSector);
			tInfoPuertaSector = ((puertaSector != null) ? ((TInfoPuertaSector)puertaSector.GetInfoEspecial()) : null);
		}
		if (pPared.pOtroSector != null && !pPared.pOtroSector.EsIgnorableBusqueda() && (!pPared.pOtroSector.EsAutoTransferPeatones() || (pInfoBuscador.nFlags & 0x800) == 0))
		{
			return pPared.pOtroSector.EsTransitable() || ((pInfoBuscador.nFlags & 0x40) != 0 && pPared.pOtroSector.EsSectorPuertaInterior() && tInfoPuertaSector != null && (!tInfoPuertaSector.EstaElectrificada() || pInfoBuscador.pBicho.GetTipoBando() == 0));
		}
		return false;
	}

	/// <summary>
	/// True whenever bit 0x40 is set after initialization; pCurrHNode and iGrupoActual do not
	/// affect the result.
	/// </summary>
	private static bool CondicionesExpansionPuertaSector(TInfoBuscador pInfoBuscador, THeuristicNode pCurrHNode, int iGrupoActual = -1)
	{
		bool result = false;
		if (s_bPFInitialized && (pInfoBuscador.nFlags & 0x40) != 0)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Finds the access at position param (counting from 0, with null entries counted) in the
	/// sector's escala access list, and its escala. Both outputs are reset to null first and stay
	/// null past the end of the list. Before PF_Init, or with a null sector, the outputs are left
	/// as the caller passed them.
	/// </summary>
	private static void GetAccesoEscalaYEscala(TSector pSector, uint param, ref CBicho ppAccesoEscala, ref CBicho ppEscala)
	{
		if (s_bPFInitialized && pSector != null)
		{
			ppAccesoEscala = null;
			ppEscala = null;
			CLinkedListPtr<CBicho> listaAccesosEscalaSector = Globals.g_pMundo.GetListaAccesosEscalaSector(pSector);
			if (listaAccesosEscalaSector != null)
			{
				uint indice = 0u;
				foreach (CBicho current in listaAccesosEscalaSector.realList)
				{
					if (indice == param)
					{
						ppAccesoEscala = current;
						break;
					}
					indice += 1u;
				}
				ppEscala = (ppAccesoEscala != null ? ((TInfoAccesoEscala)ppAccesoEscala.GetInfoEspecial()).GetEscala() : null);
			}
		}
	}

	/// <summary>
	/// Linear scan of the open list for a sector node of pSector in group grupo. It returns null
	/// when no such node is open, which ExpandePorPared treats as nothing to improve.
	/// </summary>
	private static THeuristicNode GetSectorNodeByGrupo(TSector pSector, int grupo)
	{
		THeuristicNode tHeuristicNode = s_sentinel.GetpNext();
		THeuristicNode result = null;
		while (result == null && tHeuristicNode != s_sentinel)
		{
			if (tHeuristicNode.GetGrupoTramos() == grupo && tHeuristicNode.GetpNode() != null && tHeuristicNode.GetpNode().pOwnerSector == pSector && tHeuristicNode.GetpNode().IsSector())
			{
				result = tHeuristicNode;
			}
			tHeuristicNode = tHeuristicNode.GetpNext();
		}
		return result;
	}

	/// <summary>
	/// A pared counts as split when it has zero tramos, two or more tramos, or a single tramo whose
	/// end points differ from pV0 and pV1 in x or y. Example: one tramo running from pV0 to pV1
	/// gives false, while one ending short of pV1 gives true. A pared with no tramo set gives
	/// false.
	/// </summary>
	private static bool EstaRealmenteTroceada(TPared pPared)
	{
		bool result = false;
		if (pPared != null && pPared.pConjuntoTramosPasables != null)
		{
			if (pPared.pConjuntoTramosPasables.Cuenta() == 1)
			{
				TTramoPared elem = pPared.pConjuntoTramosPasables.GetElem(0);
				result = ((elem.PosIni.x != pPared.pV0.Coords.x || elem.PosIni.y != pPared.pV0.Coords.y) || (elem.PosFin.x != pPared.pV1.Coords.x || elem.PosFin.y != pPared.pV1.Coords.y));
			}
			else
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Moves an open node after its F changed: it unlinks the node and reinserts it by the same
	/// rule as InsertSort, just before the first node whose F is not smaller.
	/// </summary>
	private static void ReordenaNodoEnLista(THeuristicNode pHNode)
	{
		THeuristicNode tHeuristicNode = pHNode.GetpPrev();
		if (tHeuristicNode != null)
		{
			tHeuristicNode.SetNext(pHNode.GetpNext());
		}
		tHeuristicNode = pHNode.GetpNext();
		if (tHeuristicNode != null)
		{
			tHeuristicNode.SetPrev(pHNode.GetpPrev());
		}
		tHeuristicNode = s_sentinel;
		do
		{
			tHeuristicNode = tHeuristicNode.GetpNext();
		}
		while (tHeuristicNode != s_sentinel && pHNode.GetF() > tHeuristicNode.GetF());
		tHeuristicNode = tHeuristicNode.GetpPrev();
		pHNode.SetNext(tHeuristicNode.GetpNext());
		pHNode.SetPrev(tHeuristicNode);
		tHeuristicNode.GetpNext().SetPrev(pHNode);
		tHeuristicNode.SetNext(pHNode);
	}

	/// <summary>
	/// Finds the pared of pNode's sector through which it was entered from its father. This is the
	/// twin of the father's pared at pNode's father param, searched among pNode's paredes. The
	/// tramo index is mapped as count - 1 - fatherSubParam, as in GetIdGrupoParedGemela; with 4
	/// tramos, father tramo 1 becomes 2. Both outputs stay -1 unless both nodes are simple sectors
	/// and the twin is found.
	/// </summary>
	private static void CalcFromParams(THeuristicNode pNode, THeuristicNode pFather, out int piParam, out int piSubParam)
	{
		int iParam = -1;
		int iSubParam = -1;
		if (pNode != null && pFather != null && pNode.GetpNode() != null && pFather.GetpNode() != null && pNode.GetpNode().IsSectorSimple() && pFather.GetpNode().IsSectorSimple())
		{
			TSector pOwnerSector = pNode.GetpNode().pOwnerSector;
			TPared tparedGemela = pNode.GetpFather().GetpNode().pOwnerSector.GetPared(pNode.GetFatherParam()).pParedGemela;
			int fatherSubParam = pNode.GetFatherSubParam();
			bool encontrada = false;
			for (uint indicePared = 0U; !encontrada && indicePared < pOwnerSector.GetNumParedes(); indicePared += 1U)
			{
				TPared pared = pOwnerSector.GetPared(indicePared);
				encontrada = (pared == tparedGemela);
				if (encontrada)
				{
					if (fatherSubParam != -1)
					{
						if (pared.pConjuntoTramosPasables != null)
						{
							iParam = (int)indicePared;
							iSubParam = pared.pConjuntoTramosPasables.Cuenta() - 1 - fatherSubParam;
						}
					}
					else
					{
						iParam = (int)indicePared;
					}
				}
			}
			piParam = iParam;
			piSubParam = iSubParam;
			return;
		}
		piParam = iParam;
		piSubParam = iSubParam;
	}

	private static void PonError(CBicho pBicho, TVector3 pInitPoint, TSector pInitSector, TVector3 pEndPoint, TSector pEndSector)
	{
	}

	/// <summary>
	/// Returns the group of the twin pared's tramo that corresponds to tramo subParam, mapped as
	/// count - 1 - subParam; subParam -1 takes tramo 0. With pParedPseudoGemela given, that pared's
	/// tramos are read instead. Returns -1 when the pared read has no tramos. Example: with 3
	/// tramos, subParam 0 reads tramo 2.
	/// </summary>
	private static int GetIdGrupoParedGemela(TPared pPared, int subParam, TPared pParedPseudoGemela = null)
	{
		int indiceTramo;
		int result = -1;
		if (pParedPseudoGemela == null)
		{
			if (pPared != null && pPared.pParedGemela != null && pPared.pParedGemela.pConjuntoTramosPasables != null && pPared.pParedGemela.pConjuntoTramosPasables.Cuenta() != 0)
			{
				indiceTramo = ((subParam == -1) ? 0 : (pPared.pParedGemela.pConjuntoTramosPasables.Cuenta() - 1 - subParam));
				result = (int)pPared.pParedGemela.pConjuntoTramosPasables.GetElem(indiceTramo).uIdGrupo;
			}
		}
		else if (pPared != null && pParedPseudoGemela != null && pParedPseudoGemela.pConjuntoTramosPasables != null && pParedPseudoGemela.pConjuntoTramosPasables.Cuenta() != 0)
		{
			indiceTramo = ((subParam == -1) ? 0 : (pParedPseudoGemela.pConjuntoTramosPasables.Cuenta() - 1 - subParam));
			result = (int)pParedPseudoGemela.pConjuntoTramosPasables.GetElem(indiceTramo).uIdGrupo;
		}
		return result;
	}

	/// <summary>
	/// Works out the group the crossing would land in and reports whether the other sector is
	/// already visited in it, or visited as a whole when the group is -1. Interior door sectors
	/// change the rule: with no tramos, the group is -1 from the non-door side and the contact
	/// group from the door side. For a visited target it also looks up the open node with that
	/// sector and group.
	/// </summary>
	private static bool CalcNodoPotencialVisitado(TPared pPared, int tramo, out THeuristicNode ppDestNode)
	{
		bool bVisitado = false;
		ppDestNode = null;
		if (pPared != null)
		{
			bool sinTramos;
			int grupo;
			if (pPared.pSector.EsSectorPuertaInterior() || pPared.pOtroSector.EsSectorPuertaInterior())
			{
				sinTramos = (pPared.pConjuntoTramosPasables == null || pPared.pConjuntoTramosPasables.Cuenta() == 0);
				if (!pPared.pSector.EsSectorPuertaInterior())
				{
					if (sinTramos)
					{
						grupo = -1;
					}
					else
					{
						grupo = GetIdGrupoParedGemela(pPared, tramo);
					}
				}
				else if (sinTramos)
				{
					grupo = GetGrupoPuntoContacto(pPared.pOtroSector, pPared.pSector);
				}
				else
				{
					grupo = GetIdGrupoParedGemela(pPared, tramo);
				}
			}
			else
			{
				grupo = GetIdGrupoParedGemela(pPared, tramo);
			}
			// Visited is tested per group when a group is known, otherwise for the whole sector.
			bVisitado = ((grupo != -1) ? pPared.pOtroSector.EstaVisitadoGrupo(grupo) : pPared.pOtroSector.EstaVisitado());
			if (bVisitado)
			{
				ppDestNode = GetSectorNodeByGrupo(pPared.pOtroSector, grupo);
			}
		}
		return bVisitado;
	}

	/// <summary>
	/// Copies the chain of fathers from the goal into pDestPath, which SetUp sizes to the node
	/// count (the depth) and must accept with 0. Nodes go to indices depth - 1 down to 0. Each node
	/// except the goal takes as link params the father params of its successor, that is, the pared
	/// and tramo it leaves by. Example with depth 3: goal at 2, its father at 1 with the goal's
	/// father params, and the start at 0 with node 1's.
	/// </summary>
	private static int CreaCamino(TInfoBuscador pInfoBuscador, THeuristicNode pCurrHNode)
	{
		uint result = 1u;
		uint linkParam = 0u;
		uint linkSubParam = 0u;
		float gTotal = 0f;
		if (pInfoBuscador.pDestPath.SetUp(pCurrHNode.GetDepth()) == 0)
		{
			uint depth = pCurrHNode.GetDepth();
			gTotal = pCurrHNode.GetG();
			uint indiceNodo = depth - 1u;
			while (pCurrHNode != null)
			{
				if (indiceNodo == depth - 1U)
				{
					linkParam = pCurrHNode.GetFatherParam();
					linkSubParam = (uint)pCurrHNode.GetFatherSubParam();
				}
				else
				{
					pCurrHNode.GetpNode().nLinkParam = linkParam;
					pCurrHNode.GetpNode().nLinkSubParam = (int)linkSubParam;
					linkParam = pCurrHNode.GetFatherParam();
					linkSubParam = (uint)pCurrHNode.GetFatherSubParam();
				}
				pCurrHNode.GetpNode().uIndex = indiceNodo;
				pInfoBuscador.pDestPath.SetNode(indiceNodo, pCurrHNode.GetpNode());
				pCurrHNode = pCurrHNode.GetpFather();
				indiceNodo--;
			}
			// The start and end data come from pInfoBuscador, so an end moved by NodoLlegado is
			// the end the path reports.
			pInfoBuscador.pDestPath.SetInitSector(pInfoBuscador.pInitSector);
			pInfoBuscador.pDestPath.SetInitPoint(pInfoBuscador.v3InitPoint);
			pInfoBuscador.pDestPath.SetEndSector(pInfoBuscador.pEndSector);
			pInfoBuscador.pDestPath.SetEndPoint(pInfoBuscador.v3EndPoint);
			pInfoBuscador.pDestPath.SetEndSector(pInfoBuscador.pEndSector);
			pInfoBuscador.pDestPath.SetBicho(pInfoBuscador.pBicho);
			pInfoBuscador.pDestPath.SetG(gTotal);
			result = 0u;
		}
		return (int)result;
	}

	/// <summary>
	/// Overload for callers that do not need the stop flag.
	/// </summary>
	private static TPathNode.TTipoNodo CalculaTipoNodoInicial(TInfoBuscador pInfoBuscador)
	{
		bool hayQuePararAntesDeMoverse = false;
		return CalculaTipoNodoInicial(pInfoBuscador, ref hayQuePararAntesDeMoverse);
	}

	/// <summary>
	/// Chooses the start node type from the bicho's physical state: an escala node for
	/// FST_ESCALANDO and a sector node for any other state. pbHayQuePararAntesDeMoverse is set
	/// while the bicho is grabbing or releasing an escala. A null pInfoBuscador gives a sector node
	/// and leaves the flag unchanged.
	/// </summary>
	private static TPathNode.TTipoNodo CalculaTipoNodoInicial(TInfoBuscador pInfoBuscador, ref bool pbHayQuePararAntesDeMoverse)
	{
		TPathNode.TTipoNodo result = TPathNode.TTipoNodo.NODO_SECTOR;
		if (pInfoBuscador != null)
		{
			pbHayQuePararAntesDeMoverse = false;
			switch (pInfoBuscador.pBicho.GetEstadoFisico())
			{
			case CBicho.TEstadoFisico.FST_ESCALANDO:
				result = TPathNode.TTipoNodo.NODO_ESCALA;
				break;
			case CBicho.TEstadoFisico.FST_COGIENDO_ESCALA:
			case CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA:
				pbHayQuePararAntesDeMoverse = true;
				result = TPathNode.TTipoNodo.NODO_SECTOR;
				break;
			default:
				result = TPathNode.TTipoNodo.NODO_SECTOR;
				break;
			}
		}
		return result;
	}

	private static TPathNode.TTipoNodo CalculaTipoNodoInicial(CBicho pBicho)
	{
		bool hayQuePararAntesDeMoverse = false;
		return CalculaTipoNodoInicial(pBicho, ref hayQuePararAntesDeMoverse);
	}

	/// <summary>
	/// Makes the same choice directly from a CBicho; a null bicho gives a sector node and leaves
	/// the flag unchanged.
	/// </summary>
	private static TPathNode.TTipoNodo CalculaTipoNodoInicial(CBicho pBicho, ref bool pbHayQuePararAntesDeMoverse)
	{
		TPathNode.TTipoNodo result = TPathNode.TTipoNodo.NODO_SECTOR;
		if (pBicho != null)
		{
			pbHayQuePararAntesDeMoverse = false;
			switch (pBicho.GetEstadoFisico())
			{
			case CBicho.TEstadoFisico.FST_ESCALANDO:
				result = TPathNode.TTipoNodo.NODO_ESCALA;
				break;
			case CBicho.TEstadoFisico.FST_COGIENDO_ESCALA:
			case CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA:
				pbHayQuePararAntesDeMoverse = true;
				result = TPathNode.TTipoNodo.NODO_SECTOR;
				break;
			default:
				result = TPathNode.TTipoNodo.NODO_SECTOR;
				break;
			}
		}
		return result;
	}

	private static void DumpPathInfoToConsole(CAbstractPath pDestPath)
	{
	}

	private static void DumpPathToConsole(CAbstractPath pDestPath)
	{
	}

	private static void DumpPoolToConsole(CPool<THeuristicNode> pPool, uint uSizeOfHistory)
	{
	}

	/// <summary>
	/// Returns the index of pPared among the sector's paredes, or -1 when it is absent or either
	/// argument is null.
	/// </summary>
	private static int CalcIndicePared(TSector pSector, TPared pPared)
	{
		int result = -1;
		if (pSector != null && pPared != null)
		{
			for (uint indice = 0u; result == -1 && indice < pSector.GetNumParedes(); indice += 1u)
			{
				if (pPared == pSector.GetPared(indice))
				{
					result = (int)indice;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Accepts a tramo when GlobalMembers.Dist2Vector between its two ends is at least 0.09; a null
	/// tramo is refused.
	/// </summary>
	private static bool EsTramoLoSuficientementeGrande(TTramoPared pTramoPared)
	{
		bool result = false;
		if (pTramoPared != null)
		{
			TVector2 pPoint = pTramoPared.PosFin;
			result = (GlobalMembers.Dist2Vector(pPoint, pTramoPared.PosIni) >= 0.09f);
		}
		return result;
	}

	/// <summary>
	/// Walks the line from pSrcPos sector by sector and stops at the first sector that is not
	/// transitable or is search-ignorable, returning true in that case. The flag holds the value
	/// from the last step, so a line that reaches its destination returns false.
	/// </summary>
	private static bool HaySectorIgnorableBusqueda(TVector3 pSrcPos, TSector pSrcSector, TVector3 pDestPos, TSector pDestSector)
	{
		bool bChoqueConSectorIntransitable = false;
		CTraceline cTraceline = new CTraceline();
		if (pSrcSector != null && pDestSector != null)
		{
			cTraceline.Init(pSrcPos, pDestPos, pSrcSector);
			while (cTraceline.NoChoqueYDestinoNoAlcanzado())
			{
				bChoqueConSectorIntransitable = (!cTraceline.GetSectorActual().EsTransitable() || cTraceline.GetSectorActual().EsIgnorableBusqueda());
				cTraceline.ChocaSi(bChoqueConSectorIntransitable);
			}
		}
		return bChoqueConSectorIntransitable;
	}

	/// <summary>
	/// True when the line steps between land or shore and deep water in either direction; the walk
	/// stops at the first such step.
	/// </summary>
	private static bool HayPasosDirectosADesdeAgua(TVector3 pSrcPos, TSector pSrcSector, TVector3 pDestPos, TSector pDestSector)
	{
		bool result = false;
		if (pSrcSector != null && pDestSector != null)
		{
			CTraceline tTraceLine = new CTraceline();
			tTraceLine.Init(pSrcPos, pDestPos, pSrcSector);
			while (tTraceLine.NoChoqueYDestinoNoAlcanzado())
			{
				result = (tTraceLine.GetSectorAnterior().EsTerrenoTierra() || tTraceLine.GetSectorAnterior().EsTerrenoOrilla()) && tTraceLine.GetSectorActual().EsTerrenoAguaProfunda() || ((tTraceLine.GetSectorActual().EsTerrenoTierra() || tTraceLine.GetSectorActual().EsTerrenoOrilla()) && tTraceLine.GetSectorAnterior().EsTerrenoAguaProfunda());
				tTraceLine.ChocaSi(result);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the group in pSector of whichever initial end of the puerta sector lies in pSector,
	/// checking Pos0 before Pos1. Returns -1 when neither end lies there or the puerta sector has
	/// no info.
	/// </summary>
	private static int GetGrupoPuntoContacto(TSector pSector, TSector pPuertaSector)
	{
		CBicho puertaSector = Globals.g_pMundo.GetPuertaSector(pPuertaSector);
		TInfoPuertaSector tInfoPuertaSector = ((puertaSector != null) ? ((TInfoPuertaSector)puertaSector.GetInfoEspecial()) : null);
		TDescriptorPosicion pos0 = new TDescriptorPosicion();
		TDescriptorPosicion pos1 = new TDescriptorPosicion();
		int result = -1;
		if (pSector != null && pPuertaSector != null && tInfoPuertaSector != null)
		{
			pos0.CopyFrom(tInfoPuertaSector.GetPos0Inicial());
			pos1.CopyFrom(tInfoPuertaSector.GetPos1Inicial());
			if (pos0.pSector == pSector)
			{
				result = pos0.pSector.GetIdGrupo(pos0.Posicion);
			}
			else if (pos1.pSector == pSector)
			{
				result = pos1.pSector.GetIdGrupo(pos1.Posicion);
			}
		}
		return result;
	}

	/// <summary>
	/// The states in the first list allow a search; the second list and any state not listed refuse
	/// it. PF_FindPath consults this only when bTenerEnCuentaBicho is true.
	/// </summary>
	private static bool EsEstadoFisicoValidoParaRealizarBusqueda(CBicho.TEstadoFisico EstadoFisico)
	{
		bool result = false;
		switch (EstadoFisico)
		{
		case CBicho.TEstadoFisico.FST_ANDANDO:
		case CBicho.TEstadoFisico.FST_NADANDO:
		case CBicho.TEstadoFisico.FST_BUCEANDO:
		case CBicho.TEstadoFisico.FST_AGACHADO:
		case CBicho.TEstadoFisico.FST_ENCORVADO:
		case CBicho.TEstadoFisico.FST_PEGADO_PARED:
		case CBicho.TEstadoFisico.FST_ARRODILLADO:
		case CBicho.TEstadoFisico.FST_TUMBADO:
		case CBicho.TEstadoFisico.FST_ANDANDO_DE_LADO:
		case CBicho.TEstadoFisico.FST_PARAPETADO_LATERAL:
		case CBicho.TEstadoFisico.FST_PARAPETADO_ABAJO:
		case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
		case CBicho.TEstadoFisico.FST_APOSTADO_ESQUINA:
		case CBicho.TEstadoFisico.FST_PARAPETADO_ALTO:
			result = true;
			break;
		case CBicho.TEstadoFisico.FST_ENHABITACULO:
		case CBicho.TEstadoFisico.FST_CAYENDO:
		case CBicho.TEstadoFisico.FST_SALTANDO_VALLA:
		case CBicho.TEstadoFisico.FST_ENCARAMANDOSE:
		case CBicho.TEstadoFisico.FST_COGIENDO_ESCALA:
		case CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA:
		case CBicho.TEstadoFisico.FST_VENTANA_ABAJO:
		case CBicho.TEstadoFisico.FST_VENTANA_LATERAL:
		case CBicho.TEstadoFisico.FST_TREPANDO:
		case CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER:
		case CBicho.TEstadoFisico.FST_PASANDO_CANALON:
		case CBicho.TEstadoFisico.FST_SALTANDO:
			break;
		}
		return result;
	}

	/// <summary>
	/// Ring of recorded failures; its size of 50 matches the wrap at 49 used by each index update
	/// in this class.
	/// </summary>
	private static TEntradaCache[] s_aCacheFallos = Arrays.NewArray<TEntradaCache>(50);

	/// <summary>
	/// Set by a successful PF_Init; TreatInitialNode, GetAccesoEscalaYEscala and
	/// CondicionesExpansionAccesoEscala do nothing until it is set.
	/// </summary>
	private static bool s_bPFInitialized = false;

	/// <summary>
	/// Storage for the G list, filled only by searches whose fLimiteG is zero or above.
	/// </summary>
	private static CPool<TGNode> s_poolOfNodesAndG = new CPool<TGNode>();

	/// <summary>
	/// Storage for open-list nodes, sized by PF_Init and reset at the start of each search.
	/// </summary>
	private static CPool<THeuristicNode> s_poolOfNodes = new CPool<THeuristicNode>();

	/// <summary>
	/// Head of the G list, kept in descending order of G, so its next node holds the largest G.
	/// </summary>
	private static TGNode s_sentinelOfNodesAndG = new TGNode();

	/// <summary>
	/// Head of the open list, kept in ascending order of F; the sentinel as head means the list is
	/// empty.
	/// </summary>
	private static THeuristicNode s_sentinel = new THeuristicNode();

	/// <summary>
	/// Number of valid cache entries, at most 50.
	/// </summary>
	private static uint s_uNumElementosCache = 0u;

	/// <summary>
	/// Next slot AddPFCacheEntry writes; PF_GetCacheEntry counts back from it.
	/// </summary>
	private static uint s_uIndiceActual = 0u;

	/// <summary>
	/// Oldest slot, where IsPFCacheHit starts its scan.
	/// </summary>
	private static uint s_uIndicePrimero = 0u;

	/// <summary>
	/// Request data shared by PF_FindPath and the search helpers for the duration of one call.
	/// </summary>
	private static TInfoBuscador s_InfoBuscador = new TInfoBuscador();

	/// <summary>
	/// Paredes lower than this let a straight line stand when bit 0x2000 is set.
	/// </summary>
	private const float fAlturaMaximaParedesParaNoHacerBusqueda = 35f;
}
