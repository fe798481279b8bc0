/// <summary>
/// Saved route record: a start patch plus one link per patch change, with start and end points. A
/// route that stays on one patch has zero links.
/// </summary>
public class CFachadaPath : ISavRWSerialise {
    private bool m_bOk;
    private uint m_uEscenario;

    private CFachada m_pFachadaInicial;
    private TVector3 m_vec3PuntoInicial;
    private TVector3 m_vec3PuntoFinal;
    private uint m_uNumLinks;
    private TLinkInterFachadas[] m_papListaLinks;

    //--
    public CFachadaPath() {
        m_bOk = false;
    }

    //--
    public int Init() {
        End();
        BorraVars();
        m_bOk = true;

        return 0;
    }

    //--
    public void End() {
        if(IsOk()) {
            LiberaVars();

            m_bOk = false;
        }
    }
   
    //--
    public bool IsOk() {
        return m_bOk;
    }

    //--
    public uint GetEscenario() {
        return m_uEscenario;
    }

    //--
    public uint GetNumFachadas() {
        // A route through N links visits N+1 patches, the start one included. For example, 3 links
        // give 4 patches.
        return m_uNumLinks + 1;
    }

    //--
    public CFachada GetFachada(uint i) {
        // Index 0 is the start patch. Index i > 0 is the destination of link i-1, so valid indices
        // run from 0 to m_uNumLinks.
        if(i == 0) {
            return m_pFachadaInicial;
        }

        return m_papListaLinks[i-1].pDestFachada;
    }

    //--
    public TVector3 GetInitPoint() {
        return m_vec3PuntoInicial;
    }

    //--
    public TVector3 GetEndPoint() {
        return m_vec3PuntoFinal;
    }

    //--
    public uint GetNumConexiones() {
        return m_uNumLinks;
    }

    //--
    public TLinkInterFachadas GetConexion(uint i) {
        return m_papListaLinks[i];
    }

    //--
    public int MiSav(ISavRW _pRW) {
        m_papListaLinks =
            _pRW.savSerialiseArray(m_papListaLinks);
       

        return 0;
    }



    //--
    public int Serialise(ISavRW _pRW) {
        // Clearing first means a record saved with m_bOk false reads back with every field at its
        // reset value.
        if(_pRW.IsReading()) {
            BorraVars();
        }
        
        // m_bOk is written first and gates the rest, so the reader must see the same flag before
        // it knows whether any fields follow.
        m_bOk = _pRW.savType(m_bOk);
        if(m_bOk == true) {
            m_uEscenario = _pRW.savType(m_uEscenario);
            m_pFachadaInicial = _pRW.savPtr(m_pFachadaInicial);
            m_vec3PuntoInicial = _pRW.savType(m_vec3PuntoInicial);
            m_vec3PuntoFinal = _pRW.savType(m_vec3PuntoFinal);
            m_uNumLinks = _pRW.savType(m_uNumLinks);

            // The link array goes after the count so it is read back in the same order it was
            // written.
            MiSav(_pRW);
        }

        return 0;
    }

    //--
    private void BorraVars() {
        m_pFachadaInicial = null;
        m_vec3PuntoInicial = TVector3.Zero;
        m_vec3PuntoFinal = TVector3.Zero;
        m_uNumLinks = 0;
        m_papListaLinks = null;
    }

    //--
    private void LiberaVars() {
        m_papListaLinks = null;
    }

    //--
    public int InitNumLinks(uint uNumLinks) {
        // Also returns 0 when the record is not initialised or the count is zero. In that case the
        // array stays null and the stored count is zero.
        int nRes = 1;

        m_papListaLinks = null;
        m_uNumLinks = 0;

        if(IsOk() && uNumLinks!=0) {
            //--
            m_papListaLinks = Arrays.NewArray<TLinkInterFachadas>(uNumLinks);
            if(m_papListaLinks != null) {
                m_uNumLinks = uNumLinks;
                nRes = 0;
            }
        } else {
            nRes = 0;
        }

        return nRes;
    }

    //--
    public void SetEscenario(uint uEscenario) {
        m_uEscenario = uEscenario;
    }

    //--
    public void SetFachadaInicial(CFachada pFachada) {
        m_pFachadaInicial = pFachada;
    }

    //--
    public void SetPuntoInicial(TVector3 pInit) {
        m_vec3PuntoInicial = pInit;
    }

    //--
    public void SetPuntoFinal(TVector3 pEnd) {
        m_vec3PuntoFinal = pEnd;
    }

    //--
    public CFachada GetFachadaInicial() {
        return m_pFachadaInicial;
    }

    //--
    public TVector3 GetPuntoInicial() {
        return m_vec3PuntoInicial;
    }

    //--
    public TVector3 GetPuntoFinal() {
        return m_vec3PuntoFinal;
    }

    //--
    public CFachada GetFachadaFinal() {
        // Needs at least one link. With zero links the unsigned subtraction wraps and the index is
        // out of range.
        return m_papListaLinks[(int)(m_uNumLinks - 1)].pDestFachada;
    }
}


/// <summary>
/// A* over walkable patches. The open list is a circular doubly linked list, sorted by F ascending
/// and anchored at a sentinel. Its nodes are copies held in a shared pool.
/// </summary>
public static class FachadaPathFinder {
    private static CPool<TFachadaHeuristicNode> s_poolOfSearchNodes = new CPool<TFachadaHeuristicNode>(); //!< Pool de nodos para poder usar en el buscador.
	private static TFachadaHeuristicNode s_sentinel = new TFachadaHeuristicNode();                        //!< Nodo sentinel para la lista de busqueda.
	private	static bool s_bFachadaPFInitialized = false;                                                  //!< Indica si la clase de desplazamiento por fachadas se inició bien o no.

	/// Inicia la clase de desplazamiento por fachadas.
	public static int FACHADAPF_Init(uint nMaximoNumeroDePathsDeFachadas) {
        // Re-initialising releases the previous pool and optimiser first.
        FACHADAPF_End();

		int nRes = 1;

        //--
		if(s_poolOfSearchNodes.Init(nMaximoNumeroDePathsDeFachadas) == 0) {
			if(FachadaPathOptimizer.FOPT_Init() == 0) {
				s_bFachadaPFInitialized = true;

				//--
                InitSentinel();
				nRes = 0;
			}
		}

		return nRes;
	}

    //--
    /// Busca un camino entre dos posiciones para un bicho 
    /// Hace una busqueda de los vecinos de los fachada
    public static int FACHADAPF_FindPath(TVector3 pSrcPos, CFachada pSrcFachada, 
                                         TVector3 pDestPos, CFachada pDestFachada, 
                                         CFachadaPath pDestPath, uint uFlags) {
        int nRes = 1;

		if(s_bFachadaPFInitialized) {
			if(pSrcFachada  != null && pSrcFachada.IsOk()  && 
                pDestFachada != null && pDestFachada.IsOk() &&
                pDestPath    != null) {

                pDestPath.SetEscenario(pSrcFachada.GetEscenario());

                pDestPath.SetPuntoInicial(pSrcPos);
                pDestPath.SetPuntoFinal(pDestPos);

                // Every search starts from an empty open list, an emptied pool and cleared visit
                // flags. Without this, nodes and flags from the previous search would leak in.
                InitSentinel();
                s_poolOfSearchNodes.Reset();
                Globals.g_pMundo.ResetVisitaFachadas();

				TFachadaHeuristicNode pFinalNode = TreatInitialNode(s_sentinel, pSrcFachada);
				// The search stops on one of three conditions: the head node is the destination,
				// the open list is empty (the head is the sentinel), or an expansion failed
				// (TreatNode returns the sentinel).
				while(pFinalNode != null && pFinalNode != s_sentinel && !NodoLlegado(ref pFinalNode, pDestFachada)) {
					pFinalNode = TreatNode(s_sentinel, pFinalNode, pSrcFachada, pDestFachada, uFlags, pSrcPos, pDestPos);
				}

				// Si se llegq a la meta, se hace el volcado de paths y se da OK.
				if(pFinalNode != s_sentinel)  {
					// Depth counts patches including the start, so links = depth - 1. A final node
					// at depth 1 means start and destination are the same patch, so there are zero
					// links.
					if(pDestPath.InitNumLinks(pFinalNode.GetDepth() - 1) == 0) { //- caso en que el initpoint y el endpoint estan en el mismo fachada
                        pDestPath.SetFachadaInicial(pSrcFachada);
						pDestPath.SetPuntoInicial(pSrcPos);
						pDestPath.SetPuntoFinal(pDestPos);

						uint nNodeDepth = pFinalNode.GetDepth();
						if(nNodeDepth > 1) {
							TFachadaHeuristicNode pCurNode = pFinalNode;
							// Walks the father chain from the destination backwards, filling links
							// last to first. The start node (depth 1) is reached when i becomes
							// -1, so it is never written as a link.
							for(int i = (int)nNodeDepth-2; pCurNode != null && i >= 0; pCurNode = pCurNode.GetpFather(), i--) {
								pDestPath.GetConexion((uint)i).pDestFachada = pCurNode.GetpFachada();
							}
						} 

						nRes = 0;
					}
                }
			}
		}

		return nRes;
	}

    //--
    /// Deshace el desplazamiento por fachadas.
	public static void FACHADAPF_End() {
        s_poolOfSearchNodes.End();
		FachadaPathOptimizer.FOPT_End();
	}



    //- Private static methods
    /// Inicializa el sentinel de la lista ordenada.
	private static void InitSentinel() {
		// An empty list is the sentinel pointing to itself both ways. Insertions and removals then
		// need no null checks at the ends.
		s_sentinel.SetNext(s_sentinel);
		s_sentinel.SetPrev(s_sentinel);
	}

	/// Inserta un nodo (lo copia a uno nuevo) ordenado en la lista (de mejor a peor).
    private static TFachadaHeuristicNode InsertSort(TFachadaHeuristicNode pSentinel, TFachadaHeuristicNode pNode) {
		TFachadaHeuristicNode pCurNode = pSentinel;
		// The pool stores a copy, so the caller's temporary node is not linked. A null result
		// means the pool is full.
		TFachadaHeuristicNode pRes = s_poolOfSearchNodes.Add(pNode);

		if(pRes != null) {
			// Skips nodes with a strictly lower F. The new node goes before the first node whose F
			// is greater or equal, so among equal F the newest node is tried first.
			do {
				pCurNode = pCurNode.GetpNext();
			} while(pCurNode != pSentinel && pRes.SoyPeorQue(pCurNode));

			pCurNode = pCurNode.GetpPrev();

			pRes.SetNext(pCurNode.GetpNext());
			pRes.SetPrev(pCurNode);
			pCurNode.GetpNext().SetPrev(pRes);
			pCurNode.SetNext(pRes);
		}

		return pRes;
	}

	/// Quita el nodo de la lista.
	private static void DeleteNode(TFachadaHeuristicNode pNode) {
		// Only the neighbours are relinked. The removed node keeps its own prev/next and stays in
		// the pool, so father chains through it remain valid.
		TFachadaHeuristicNode pNeighbour = pNode.GetpPrev();
        if(pNeighbour != null) {
            pNeighbour.SetNext(pNode.GetpNext());
        }
			
		pNeighbour = pNode.GetpNext();
		if(pNeighbour != null) {
            pNeighbour.SetPrev(pNode.GetpPrev());
        }
	}

	/// Inicializa y manda el primer nodo de recursion.
	private static TFachadaHeuristicNode TreatInitialNode(TFachadaHeuristicNode pSentinel, CFachada pSrcFachada) {
		TFachadaHeuristicNode pRes = null;
		// This temporary is copied into the pool by InsertSort, and the pooled copy is what gets
		// linked.
		TFachadaHeuristicNode NodoActual = new TFachadaHeuristicNode();
		if(s_bFachadaPFInitialized && pSentinel != null && pSrcFachada != null) {
			NodoActual.SetFachada(pSrcFachada);
            NodoActual.SetDepth(1);
			NodoActual.SetG(0);
			// The start patch is marked visited so expansions never create a second node for it.
			pSrcFachada.SetVisitada();

            pRes = (InsertSort(pSentinel, NodoActual)!=null) ? pSentinel.GetpNext() : null;
		}
		return pRes;
	}

	/// Trata el nodo de la lista de busqueda
	private static TFachadaHeuristicNode TreatNode(TFachadaHeuristicNode pSentinel, TFachadaHeuristicNode pCurrHNode, 
                                                   CFachada pInitFachada, CFachada pEndFachada, uint nFlags,
                                                   TVector3 pPosInicial, TVector3 pPosFinal) {
		TFachadaHeuristicNode pRes = null;
		TFachadaHeuristicNode pPreviousHNode;
		TParedFachada pPared;
        int nErr = 0;
		uint i = 0;
		
		if(pSentinel != null && pCurrHNode != null && pInitFachada != null && pEndFachada != null) {
			CFachada pCurrFachada = pCurrHNode.GetpFachada();
			// The current node leaves the open list before its neighbours are expanded. Later
			// lookups by id therefore no longer find it.
			DeleteNode(pCurrHNode);

			// Explrar fachadas de la izquierda
            for(i=0; nErr==0 && i<pCurrHNode.GetpFachada().GetNumParedesIzquierdas(); i++) {
                pPared = pCurrHNode.GetpFachada().GetParedIz(i);
				if( pPared.pDestFachada != null && pPared.pDestFachada.EsTransitable()) {
					if(!pPared.pDestFachada.EstaVisitada()) {
                        nErr = ExpandeFachada_NoVisitada(pSentinel, pCurrHNode, pPared.pDestFachada, pEndFachada, pPosInicial, pPosFinal, 0);
					} else {
						// Only patches still in the open list are found here. Visited patches
						// already expanded return null and are skipped.
						pPreviousHNode = GetNodoFachadaById(pPared.pDestFachada.GetId());
						if(pPreviousHNode != null) {
                            nErr = ExpandeFachada_Visitada(pSentinel, pCurrHNode, pPared.pDestFachada, pInitFachada, pEndFachada, pPosInicial, pPosFinal, 0, pPreviousHNode);
						}
					}
				}
			}

			// Explorar fachadas de la derecha
			for(i=0; nErr==0 && i<pCurrHNode.GetpFachada().GetNumParedesDerechas(); i++) {
                pPared = pCurrHNode.GetpFachada().GetParedDer(i);
				if( pPared.pDestFachada != null && pPared.pDestFachada.EsTransitable()) {
					if(!pPared.pDestFachada.EstaVisitada()) {
                        nErr = ExpandeFachada_NoVisitada(pSentinel, pCurrHNode, pPared.pDestFachada, pEndFachada, pPosInicial, pPosFinal, 0);
					} else {
						pPreviousHNode = GetNodoFachadaById(pPared.pDestFachada.GetId());
						if(pPreviousHNode != null) {
                            nErr = ExpandeFachada_Visitada(pSentinel, pCurrHNode, pPared.pDestFachada, pInitFachada, pEndFachada, pPosInicial, pPosFinal, 0, pPreviousHNode);
						}
					}
				}
			}

            // Actualizo el nodo que hay en la cabeza, si no se rompe uno de los bucles de arriba.
            pRes = nErr==0 ? pSentinel.GetpNext() : pSentinel;
		}

		return pRes;
	}

	/// Calcula el coste entre dos fachadas.
	private static float GetCost(CFachada pFachadaSrc, CFachada pFachadaDest, CFachada pPrevFachada, 
                                 TVector3 pSrcPoint, TVector3 pDestPoint) {
        float fRes = float.MaxValue;
		// If the two patches share no wall, the midpoint stays at the zero vector and the distance
		// is measured from it.
		TVector3 vec3PuntoMedioParedDest = new TVector3();
		TVector3 vec3PuntoMedioParedCurr = new TVector3();

		if(pFachadaSrc != null && pFachadaDest != null) {
			CalcPuntoMedioParedComun(pFachadaSrc, pFachadaDest, ref vec3PuntoMedioParedDest);
			
            if(pPrevFachada == null) {
                fRes = GlobalMembers.DistVector(vec3PuntoMedioParedDest, pSrcPoint);
            } else {
			    CalcPuntoMedioParedComun(pPrevFachada, pFachadaSrc, ref vec3PuntoMedioParedCurr);
                fRes = GlobalMembers.DistVector(vec3PuntoMedioParedDest, vec3PuntoMedioParedCurr);
            }
		}

		return fRes;
	}

	/// Estimacion del coste funcion para A*.
	private static float GetEstimation(CFachada pFachadaSrc, CFachada pFachadaFinal,
									   TVector3 pSrcPoint, TVector3 pDestPoint) {
		float fRes = float.MaxValue;

        if(pFachadaSrc != null && pFachadaFinal != null) {
            fRes = GlobalMembers.DistVector(pFachadaSrc.GetCentroide(), pFachadaFinal.GetCentroide());
        }
        return fRes;
	}

	/// Calcula el punto medio de la pared comun entre dos fachadas.
	private static void CalcPuntoMedioParedComun(CFachada pSrcFachada, CFachada pDestFachada, ref TVector3 pDestPoint) {
		TParedFachada pPared = null;
		uint i = 0;

		if(pSrcFachada != null && pDestFachada != null){
			// Buscar pared derecha de fachada origen
            for(i=0; pPared==null && i<pSrcFachada.GetNumParedesDerechas(); i++) {
				if(pSrcFachada.GetParedDer(i).pDestFachada != null && pSrcFachada.GetParedDer(i).pDestFachada.GetId() == pDestFachada.GetId()) {
					pPared = pSrcFachada.GetParedDer(i);
				}
			}

			// Buscar pared izquierda de fachada origen si no se encontro en la pared derecha
            for(i=0; pPared==null && i<pSrcFachada.GetNumParedesIzquierdas(); i++) {
				if(pSrcFachada.GetParedIz(i).pDestFachada != null && pSrcFachada.GetParedIz(i).pDestFachada.GetId() == pDestFachada.GetId()) {
					pPared = pSrcFachada.GetParedIz(i);
				}
			}

			// Si se encontrq la pared comun que les une, calcular el punto medio de esa pared
			if(pPared != null) {
				// The midpoint is (p0 + p1) * 0.5. For example, p0 (0,0,0) and p1 (2,0,4) give
				// (1,0,2).
				GlobalMembers.AddVector(ref pDestPoint, pPared.p0, pPared.p1);
				GlobalMembers.ScaleVector(ref pDestPoint, pDestPoint, 0.5f);
			}
		}
	}

	/// Comprueba si se ha llegado al fachada destino
	private static bool NodoLlegado(ref TFachadaHeuristicNode ppHNodo, CFachada pFachadaDestino) {
		bool bRes = false;

		if(s_bFachadaPFInitialized &&
           pFachadaDestino != null &&
           ppHNodo != null) {
            // Reaching the goal is judged by patch identity, not by the end point.
            bRes = ppHNodo.GetpFachada()==pFachadaDestino;
        }

		return bRes;
	}

	/// Crea un nuevo nodo para expandir un fachada no visitado
	private static int ExpandeFachada_NoVisitada(TFachadaHeuristicNode pSentinel, TFachadaHeuristicNode pCurrHNode, CFachada pDestFachada, CFachada pEndFachada, TVector3 pPosInicial, TVector3 pPosFinal, uint uFachadaExpansion) {
		CFachada pCurrFachada;
		TFachadaHeuristicNode NodoActual = new TFachadaHeuristicNode();
		int nRes = 1;

		if(s_bFachadaPFInitialized && pSentinel != null && pCurrHNode != null && pDestFachada != null && pEndFachada != null) {
			pCurrFachada = pCurrHNode.GetpFachada();

			// The father's patch is passed so GetCost can locate the wall through which the
			// current patch was entered.
			NodoActual.SetG(pCurrHNode.GetG() + GetCost(pCurrFachada, pDestFachada, 
                                                        pCurrHNode.GetpFather()!=null ? pCurrHNode.GetpFather().GetpFachada() : null, 
                                                        pPosInicial, pPosFinal));
			NodoActual.SetH(GetEstimation(pDestFachada, pEndFachada, pPosInicial, pPosFinal));
			NodoActual.SetFachada(pDestFachada);
			// The parameter value is stored on the node but this search never reads it back.
			NodoActual.SetFatherParam(uFachadaExpansion);
			NodoActual.SetFather(pCurrHNode);
            NodoActual.SetDepth(pCurrHNode.GetDepth() + 1);
			if(InsertSort(pSentinel, NodoActual) != null) {
				nRes = 0;
			}

			// The patch is marked visited even when the pool was full and insertion failed. The
			// non-zero result then aborts the search.
			pDestFachada.SetVisitada();
		}

		return nRes;
	}

	/// Vuelve a expandir un fachada visitado
	private static int ExpandeFachada_Visitada(TFachadaHeuristicNode pSentinel, TFachadaHeuristicNode pCurrHNode, 
                                               CFachada pDestFachada, CFachada pInitFachada, CFachada pEndFachada,
                                               TVector3 pPosInicial, TVector3 pPosFinal,
											   uint uNumNodoExpandiendose, TFachadaHeuristicNode pHNodeRepetido) {
		CFachada pCurrFachada;
		TFachadaHeuristicNode NodoActual = new TFachadaHeuristicNode();
		float fNewF, fOldF, fG, fH;
        int nRes = 1;

		if(s_bFachadaPFInitialized &&
           pSentinel           != null && 
           pCurrHNode          != null && 
           pDestFachada        != null &&
		   pInitFachada        != null &&
           pEndFachada         != null && 
           pHNodeRepetido      != null) {
			nRes = 0; 

			// Si no es el fachada de origen, comprueba el coste, y si es mejor lo guarda.
			if(pDestFachada != pInitFachada) {
				pCurrFachada = pCurrHNode.GetpFachada();
				fOldF = pHNodeRepetido.GetF();
				fG = pCurrHNode.GetG() + GetCost(pCurrHNode.GetpFachada(), pDestFachada, 
                                                 (pCurrHNode.GetpFather()!=null) ? pCurrHNode.GetpFather().GetpFachada() : null, 
                                                 pPosInicial, pPosFinal);
				fH = GetEstimation(pDestFachada, pEndFachada, pPosInicial, pPosFinal);
				if(fG + fH < fOldF) {
					pHNodeRepetido.SetG(fG);
					pHNodeRepetido.SetH(fH);
					pHNodeRepetido.SetFachada(pDestFachada);
					pHNodeRepetido.SetFatherParam(uNumNodoExpandiendose);
					pHNodeRepetido.SetFather(pCurrHNode);
					pHNodeRepetido.SetDepth(pCurrHNode.GetDepth() + 1);
					ReordenaNodoEnLista(s_sentinel, pHNodeRepetido);
				}
			}
		}

		return nRes;
	}

	/// Reordena la lista (nodo que ha llegado ya bajado al fondo de la lista ordenada)
	private static void ReordenaNodoEnLista(TFachadaHeuristicNode pSentinel, TFachadaHeuristicNode pHNode) {
		TFachadaHeuristicNode pCurNode;

		// Sacar el nodo de la lista.
		pCurNode = pHNode.GetpPrev();
		if(pCurNode != null)  
            pCurNode.SetNext(pHNode.GetpNext());
		pCurNode = pHNode.GetpNext();
		if(pCurNode != null)  
            pCurNode.SetPrev(pHNode.GetpPrev());

		// Volver a meterse en la lista ordenada.
		pCurNode = pSentinel;
		// The node is placed before the first node whose F is greater or equal, which keeps the
		// ascending order.
		do {
			pCurNode = pCurNode.GetpNext();
		} while(pCurNode != pSentinel && pHNode.GetF() > pCurNode.GetF());

		pCurNode = pCurNode.GetpPrev();

		pHNode.SetNext(pCurNode.GetpNext());
		pHNode.SetPrev(pCurNode);
		pCurNode.GetpNext().SetPrev(pHNode);
		pCurNode.SetNext(pHNode);
	}

	/// Busca un nodo en la lista mediante su id de fachada.
	private static TFachadaHeuristicNode GetNodoFachadaById(uint uId) {
		// This is a linear scan of the open list, so its cost grows with the number of pending
		// nodes.
		TFachadaHeuristicNode pNodeToCheck = s_sentinel.GetpNext();
		TFachadaHeuristicNode pRes = null;
		while(pRes==null && pNodeToCheck != s_sentinel) {
			if(pNodeToCheck.GetpFachada() != null && pNodeToCheck.GetpFachada().GetId() == uId) {
				pRes = pNodeToCheck;
			}
			pNodeToCheck = pNodeToCheck.GetpNext();
		}
		return pRes;
	}




    /// <summary>
    /// A search node holds the patch, the accumulated cost G, the estimate H, the father for route
    /// rebuilding, and its prev/next links in the open list.
    /// </summary>
    private class TFachadaHeuristicNode {
        //- private attributes
		private float                 m_fG;                  //!< Acumulado de coste... parte no heuristica de la funcion de estimacion
		private float                 m_fH;                  //!< H de la funcion de estimacion de A* para esta fachada.
		private TFachadaHeuristicNode m_pFather;             //!< Puntero a nodo padre, para poder recorrer la ruta
		private TFachadaHeuristicNode m_pPrev;               //!< Puntero al nodo anterior en la lista de busqueda ordenada.
		private TFachadaHeuristicNode m_pNext;               //!< Puntero al siguiente nodo en la lista de busqueda ordenada.
        private uint                  m_nLevel;              //!< Nivel en el que esta este nodo.
		private uint                  m_nParam;              //!< Parametro del nodo padre necesario para expandir este nodo. Puede remplazarse por un int
		private CFachada              m_pFachada;            //!< Fachada que representa el nodo

        //- Constructor
        public TFachadaHeuristicNode() {
            InitAttributes();
        }

        //--
        public TFachadaHeuristicNode(CFachada pFachada) {
            InitAttributes();
            m_pFachada = pFachada;
        }

        //--
        public void Reset() {
            InitAttributes();
        }

        //-
		public void SetG(float fG) {
			m_fG = fG;
		}
		
        //--
		public void SetH(float fH) {
			m_fH = fH;
		}
		
        //--
		public void SetFachada(CFachada pFachada) {
			m_pFachada = pFachada;
		}

		//--
		public void SetFatherParam(uint param) {
			m_nParam = param;
		}
		
        //--
		public void SetFather(TFachadaHeuristicNode pFather) {
			m_pFather = pFather;
		}
		
        //--
		public void SetPrev(TFachadaHeuristicNode pPrev) {
			m_pPrev = pPrev;
		}
		
        //--
		public void SetNext(TFachadaHeuristicNode pNext) {
			m_pNext = pNext;
		}

        //--
        public void SetDepth(uint nLevel) {
            m_nLevel = nLevel;
        }

        //--
		public float GetG() {
			return m_fG;
		}
		
        //--
		public float GetH() {
			return m_fH;
		}
		
        //--
		public float GetF() {
			// F = G + H is the key the open list is sorted by.
			return m_fG + m_fH;
		}
		
        //--
		public CFachada GetpFachada() {
			return m_pFachada;
		}
		
        //--
		public uint GetFatherParam() {
			return m_nParam;
		}
		
        //--
		public TFachadaHeuristicNode GetpFather() {
			return m_pFather;
		}
		
        //--
		public TFachadaHeuristicNode GetpPrev() {
			return m_pPrev;
		}
		
        //--
		public TFachadaHeuristicNode GetpNext() {
			return m_pNext;
		}

        //--
        public uint GetDepth() {
            return m_nLevel;
        }

        //--
		public bool SoyMejorQue(TFachadaHeuristicNode pOtro) {
			return GetF() < pOtro.GetF();
		}
		
        //--
		public bool SoyPeorQue(TFachadaHeuristicNode pOtro) {
			return GetF() > pOtro.GetF();
		}


        //- Private methods
        //--
        private void InitAttributes()
		{
			// Reset also clears the links, so a reused pool node never carries list pointers from
			// a previous search.
			m_pFather = m_pPrev = m_pNext = null;
			m_fH = m_fG = 0;
            m_nLevel = 0;
            m_pFachada = null;
		}
    }
}
