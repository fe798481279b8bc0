public class CCursorFlechaMulti : CCursorLogicoMulti
{
	private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();
	
	public CCursorFlechaMulti()
	{
		
	}
	
	public override int Init()
	{
		BorraVars();
		
		base.Init();
		if (!this.IsOk())
		{
			return 1;
		}
		
		return Base.RET_OK;
	}

	public override void End()
	{
		if (this.IsOk())
		{
			LiberaVars();
			
			base.End();
		}	
	}
	
	public override bool EsSensibleABicho(CBicho pBicho, CLinkedListPtr<CBicho> pListaBichosManejables)
	{
		return false;
	}
	
	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CLinkedListPtr<CBicho> pListaBichosManejables)
	{
		return false;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CLinkedListPtr<CBicho> pListaBichosManejables)
	{
		CursorGrafico.Val eCursorGrafico = CursorGrafico.Val.DEFECTO;
		
		if (pDescPosCursor.pSector != null)
		{
			// An auto-transfer sector takes priority over water when choosing the cursor.
			if (pDescPosCursor.pSector.EsAutoTransferPeatones())
			{
				eCursorGrafico = CursorGrafico.Val.PASO;
			}
			else if (pDescPosCursor.pSector.EsTerrenoAguaProfunda() || pDescPosCursor.pSector.EsTerrenoSubmarino())
			{
				eCursorGrafico = CursorGrafico.Val.NADAR;
			}
		}
		
		return eCursorGrafico;
	}
	
	public override bool CompruebaBotonDerechoDesactiva()
	{
		return false;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CLinkedListPtr<CBicho> pListaBichosManejables)
	{
		TOrdenUsuario pOrden = new TOrdenUsuario();
		bool bManejaOrdenBichos = false;
		pOrden.RellenaValoresPorDefecto();
		
		TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
		
		// Compruebo si está en la multiselección el dueño de whisky.
		bool bDuenoWhiskyEnSeleccion = false;
	
		// Busco al dueño de whisky en la selección.
		CBicho pDuenoWhisky = null;
		// The first pass keeps the last owner found among the allies in the list. The second pass
		// then checks whether that owner is itself selected.
		m_CBicho_Iter.Set(pListaBichosManejables, true);
		while (!m_CBicho_Iter.IsAtEnd)
		{
			CBicho pBicho = (CBicho)m_CBicho_Iter;
	
			TInfoAliado pInfoAliado = pBicho.GetInfoAliado();
			if (pInfoAliado != null && pInfoAliado.pDuenoWhisky != null)
			{
				pDuenoWhisky = pInfoAliado.pDuenoWhisky;
			}
	
			m_CBicho_Iter++;
		}
		m_CBicho_Iter.End();
		
		m_CBicho_Iter.Set(pListaBichosManejables, true);
		while (!m_CBicho_Iter.IsAtEnd)
		{
			CBicho pBicho = (CBicho)m_CBicho_Iter;
			if (object.ReferenceEquals(pBicho, pDuenoWhisky))
			{
				bDuenoWhiskyEnSeleccion = true;				
			}
			m_CBicho_Iter++;
		}
		m_CBicho_Iter.End();
	
		switch(pInfoPulsacion.pEvInput.Tipo)
		{
			case TEvInput.TTipo.RIGHTUNCLICK:
				//////////////////////////////////////////////////////////////////////////
				// RB CLICK
				//////////////////////////////////////////////////////////////////////////
				pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
				bManejaOrdenBichos = true;
				
				break;
	
			case TEvInput.TTipo.LEFTCLICK:
			
			case TEvInput.TTipo.LEFTDOUBLECLICK:
				//////////////////////////////////////////////////////////////////////////
				// LB CLICK
				//////////////////////////////////////////////////////////////////////////
				if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
				{
					pOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
				}
				
				if (pDescPosCursor != null && pDescPosCursor.pSector != null)
				{
					MandaOrdenIrAPuntoCentrado(pDescPosCursor, pListaBichosManejables, pOrden.m_Modo, bDuenoWhiskyEnSeleccion);
				}
				break;
			
		}

		// Only the right-click case sets this flag. Left clicks send their orders from inside
		// MandaOrdenIrAPuntoCentrado.
		if (bManejaOrdenBichos && pListaBichosManejables != null)
		{
			m_CBicho_Iter.Set(pListaBichosManejables, true);
			while (!m_CBicho_Iter.IsAtEnd)
			{
				CBicho pBicho = (CBicho)m_CBicho_Iter;
				
				// Solo si están en estado de recibir ordenes seleccionarlos !
				if (Misc.AliadoPuedeRecibirOrdenesEstandoEnMultiseleccion(pBicho) && (IdAliado.GetIdAliadoPorToken(pBicho.GetToken()) != IdAliado.Val.ID_WHISKY || bDuenoWhiskyEnSeleccion))
				{
					pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
					// Si esta apostado, en on clic derecho se le activa
					if (pBicho.GetFlags().IsSet(CBicho.TFlags.FL_APOSTADO))
					{
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DESAPOSTATE;
					}
	
					Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().MandaOrdenABichoSeleccionado(pOrden, pBicho);
				}
				
				m_CBicho_Iter++;
			}
			m_CBicho_Iter.End();
		}
		
		
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}

		return base.Serialise(_pRW);
	}

#region privadas

	public override void BorraVars()
	{
	}

	public override void LiberaVars()
	{
	}

	private void MandaOrdenIrAPuntoCentrado(TDescPosicionCursor pDescPosCursor, CLinkedListPtr<CBicho> pListaBichosManejables, TOrdenUsuario.Modo.Val Modo, bool bDuenoWhiskyEnSeleccion)
	{
		CSubInterfazMultiple pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple();

		if (pSubInterfaz != null && pDescPosCursor.pSector != null)
		{
			TOrdenUsuario pOrden = new TOrdenUsuario();
			pOrden.RellenaValoresPorDefecto();
			
			/////////////////////////////////////////////////////////////////////////////
			// 1. Inicializaciones
			
			// Posición y sector elegidos por el usuario.
			TVector3 PosCursor = pDescPosCursor.PosMundo;
			TSector pSectorCursor = pDescPosCursor.pSector;		
			
			// Variables con valores de los bichos seleccionados.
			const int MAX_BICHOS_A_MANDAR = 10;
			CBicho[] apBichosOrdenados = new CBicho[MAX_BICHOS_A_MANDAR];
			float[] afDistancias = new float[MAX_BICHOS_A_MANDAR];
			TVector3[] PosAliado = new TVector3[MAX_BICHOS_A_MANDAR];
			
			// Estos son los desplazamientos para cada uno de los formatos posibles.
			float[][] formatos = new float[][]
			{
				new float[]{0.0f, 0.0f}, new float[]{-16,0}, new float[]{16,0},
				new float[]{-32,0}, new float[]{0,0}, new float[]{32,0},
				new float[]{-20,-20}, new float[]{20,-20}, new float[]{-20,20}, new float[]{20,20},
				new float[]{0,-25}, new float[]{-25,0}, new float[]{0,0}, new float[]{25,0}, new float[]{0,25},
				new float[]{-40,-20}, new float[]{0,-20}, new float[]{40,-20}, new float[]{-40,20}, new float[]{0,20}, new float[]{40,20},
				new float[]{-40,-20}, new float[]{0,-20}, new float[]{40,-20}, new float[]{-40,20}, new float[]{0,20}, new float[]{40,20}, new float[]{0,60},
				new float[]{-40,-40}, new float[]{0,-40}, new float[]{40,-40}, new float[]{-40,0}, new float[]{0,0}, new float[]{40,0}, new float[]{-40,40}, new float[]{0,40},
				new float[]{-40,-40}, new float[]{0,-40}, new float[]{40,-40}, new float[]{-40,0}, new float[]{0,0}, new float[]{40,0}, new float[]{-40,40}, new float[]{0,40}, new float[]{40,40},
				new float[]{-40,-40}, new float[]{0,-40}, new float[]{40,-40}, new float[]{-40,0}, new float[]{0,0}, new float[]{40,0}, new float[]{-40,40}, new float[]{0,40}, new float[]{40,40}, new float[]{0,64}
			};
		
			// Número de aliados seleccionados
			int iNumSeleccionados = (int)pListaBichosManejables.Cuenta();

			// Calculo los aliados y sus posiciones.
			Pri_RellenaTablasAliadosYPosiciones(pListaBichosManejables, apBichosOrdenados, PosAliado);
			
			// 1. Fin de inicializaciones.
			/////////////////////////////////////////////////////////////////////////////
			// 2. Compruebo si es válido el punto destino y me traigo uno bueno en otro caso
			
			TVector3 PosValida = PosCursor;
			TSector pSectorValido = pSectorCursor;
			// The destination is checked against every ally. If any ally has neither a valid
			// sector nor a valid nearest point, no order is sent to anyone.
			if (Pri_CompruebaCalculaPosYSectorValido(pListaBichosManejables, PosCursor, pSectorCursor, ref PosValida, ref pSectorValido) == Base.RET_OK)
			{
			
				//////////////////////////////////////////////////////////////////////////
				// 3. Ordeno los personajes seleccionados y sus posiciones, en función de 
				// la distancia entre la posición válida y su posición relativa.
				int i = 0;
				// Only the first iNumSeleccionados entries are filled. The arrays hold at most
				// MAX_BICHOS_A_MANDAR allies, and the formation table only has groups for up to
				// 10.
				for (i = 0; i < iNumSeleccionados; i++)
				{
					afDistancias[i] = GlobalMembers.Dist2Vector(PosValida, PosAliado[i]);
				}
				// After sorting, the ally farthest from the destination comes first, so it picks
				// its slot in the formation before the nearer ones do.
				Pri_OrdenaAliadosYPosicionesPorDistanciaAlPuntoDestino(afDistancias, apBichosOrdenados, PosAliado, iNumSeleccionados);
								
				//////////////////////////////////////////////////////////////////////////
				// 4. Calculo el índice del formato que necesito.
				int iFormato = 0;
				// The formation table is laid out as consecutive groups of sizes 1, 2, 3, ..., 10,
				// so the group for N allies starts at 0+1+...+(N-1). For example, 4 selected
				// allies give 3+2+1 = 6, which is the four diagonal offsets at entries 6 to 9.
				// With one ally the loop never runs, and the index stays at 0.
				for (int n = iNumSeleccionados-1; n > 0; n--)
				{
					iFormato += n;
				}
				
				//////////////////////////////////////////////////////////////////////////
				// 5. Traduzco la posición del aliado en la posición en el mundo.
				for (i = 0; i < iNumSeleccionados; i++)
				{
					// Busco la siguiente posición válida en el formato en función de la que corresponda al aliado, en relación con el punto destino.
					int iPosicionOptima = 0;
					TVector3 VectorRelativo = TVector3.Zero;
					for (int j = 0; j < iNumSeleccionados; j++)
					{
						if (formatos[iFormato + j][0] != -10000 && formatos[iFormato + j][1] != -10000)
						{
							TVector3 VectorRelativoActual = new TVector3(formatos[iFormato + j][0], formatos[iFormato + j][1], 0.0f);
							TVector3 PosActual = TVector3.Zero, PosOptima = TVector3.Zero;
							GlobalMembers.AddVector(ref PosActual, PosValida, VectorRelativoActual);
							GlobalMembers.AddVector(ref PosOptima, PosValida, VectorRelativo);
							
							float fDistanciaActual = GlobalMembers.Dist2Vector(PosActual, PosAliado[i]);
							float fDistanciaOptima = GlobalMembers.Dist2Vector(PosOptima, PosAliado[i]);
							// The first free slot is always taken, and after that a slot replaces
							// it only if it is strictly closer to this ally's current position. On
							// a tie, the earlier entry in the table wins.
							if ((iPosicionOptima == 0) || (fDistanciaActual < fDistanciaOptima))
							{
								iPosicionOptima = iFormato + j;
								VectorRelativo = VectorRelativoActual;
							}
						}
					}
					
					// Si hemos encontrado alguno libre, ya no está libre más.
					if (iPosicionOptima != 0)
					{
						// A slot that has been taken is marked with -10000 so that later allies
						// skip it. This changes the local table, which is rebuilt on every call.
						formatos[iPosicionOptima][0] = -10000;
						formatos[iPosicionOptima][1] = -10000;
					}
									
					//////////////////////////////////////////////////////////////////////////
					// 5.1. Reúno los datos del aliado y la posición inicial y me traigo una 
					// posición válida.

					TVector3 PosFinal = TVector3.Zero;
					GlobalMembers.AddVector(ref PosFinal, PosValida, VectorRelativo);
					
					// Sector final, inicialmente es nulo.
					TSector pSectorFinal = null;
					Pri_CompruebaReCalculaPosicionFinal(ref PosFinal, ref pSectorFinal, apBichosOrdenados[i], PosValida, pSectorValido);
					
					// A single order object is reused for every ally. Each field that changes must
					// be set again on every pass through the loop.
					pOrden.m_Modo = Modo;
						
					// Compruebo si hay que cambiar el verbo porque el bicho este en el agua...
					if (apBichosOrdenados[i].GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO)
					{
						// A swimming ally whose final sector is neither walkable nor water keeps
						// whatever verb the previous ally left in the order.
						if (pSectorFinal.EsTerrenoCaminable())
						{
							pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_AGUA_EN_PUNTO;
						}
						else if (pSectorFinal.EsTerrenoAcuatico() || pSectorFinal.EsTerrenoAguaProfunda())
						{
							pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_NADA_A_PUNTO;
						}
					}
					else // En otro caso, verbo de ir a punto normal...
					{
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
					}
					
					//////////////////////////////////////////////////////////////////////////
					// 6. Mando las ordenes.
				
					// Asigno posición y sector a la orden.
					pOrden.u.Pos.Posicion = PosFinal;
					pOrden.u.Pos.pSector = pSectorFinal;
					
					// Filtro previo.
					if (Misc.AliadoPuedeRecibirOrdenesEstandoEnMultiseleccion(apBichosOrdenados[i]) && (IdAliado.GetIdAliadoPorToken(apBichosOrdenados[i].GetToken()) != IdAliado.Val.ID_WHISKY || bDuenoWhiskyEnSeleccion))
					{
						pSubInterfaz.MandaOrdenABichoSeleccionado(pOrden, apBichosOrdenados[i]);
					}
					
				}
				
			}
		}
	}
	
	private void Pri_RellenaTablasAliadosYPosiciones(CLinkedListPtr<CBicho> pListaBichosManejables, CBicho[] apBichosOrdenados, TVector3[] pPosAliado)
	{
		int iContadorBichos = 0;
		
		// Calculo los aliados y sus posiciones.
		m_CBicho_Iter.Set(pListaBichosManejables, true);
		while (!m_CBicho_Iter.IsAtEnd)
		{
			CBicho pBicho = (CBicho)m_CBicho_Iter;
			// Guardo los aliados.
			apBichosOrdenados[iContadorBichos] = pBicho;
			// Guardo su posición.
			pPosAliado[iContadorBichos] = pBicho.GetPos();
			// Incremento el contador de bichos.
			iContadorBichos++;
			
			// Siguiente bicho.
			m_CBicho_Iter++;
		}
		m_CBicho_Iter.End();
	}
	
	/**
	 * Comprueba si el punto es válido para todos los aliados seleccionados, y si no calcula uno y el sector válido más
	 * óptimo para los pers en cuestión.
	 */
	private int Pri_CompruebaCalculaPosYSectorValido(CLinkedListPtr<CBicho> pListaBichosManejables, TVector3 PosObjetivo, TSector pSectorObjetivo, ref TVector3 PosValida, ref TSector ppSectorValido)
	{
		int eRes = Base.RET_OK;
		// Compruebo si es válido el punto destino y me traigo uno bueno en otro caso...
		if (pSectorObjetivo != null)
		{
			m_CBicho_Iter.Set(pListaBichosManejables, true);
			while(!m_CBicho_Iter.IsAtEnd && eRes == Base.RET_OK)
			{
				CBicho pBicho = (CBicho)m_CBicho_Iter;
				
				// Comprobamos que la posición es válida y calculamos la nueva (válida) si no lo es...
				if (!CSEC.SectorEsValido(ppSectorValido, pBicho, TTipoMovilidad.TMOV_ALIADO_ANFIBIO)
					&& pBicho.GetSector() != null && CSEC.PuntoValidoMasCercano(PosObjetivo, ppSectorValido, pBicho, ref ppSectorValido, ref PosValida, TTipoMovilidad.TMOV_ALIADO) == false)
				{
					eRes = Base.RET_FAIL;
				}
			
				// Siguiente bicho.
				m_CBicho_Iter++;
			}
			m_CBicho_Iter.End();
		}
		
		return eRes;
	}
	
	private void Pri_OrdenaAliadosYPosicionesPorDistanciaAlPuntoDestino(float[] pfDistancias2, CBicho[] apBichosOrdenados, TVector3[] pPosAliado, int iNumAliados)
	{
		// Algoritmo de la burbuja para ordenar los aliados y las posiciones en función del punto destino.
		for (int i = 0; i < iNumAliados-1; i++)
		{
			for (int j = 0; j < iNumAliados-1; j++)
			{
				// Si el anterior está más cerca, intercambio posiciones.
				if (pfDistancias2[j] < pfDistancias2[j+1])
				{
					// Distancias...
					float fTmpDist = pfDistancias2[j];
					pfDistancias2[j] = pfDistancias2[j+1];
					pfDistancias2[j+1] = fTmpDist;
					
					// Bichos....
					CBicho pTmpBicho = apBichosOrdenados[j];
					apBichosOrdenados[j] = apBichosOrdenados[j+1];
					apBichosOrdenados[j+1] = pTmpBicho;
					
					// Posiciones de los bichos...
					TVector3 PosTmp = pPosAliado[j];
					pPosAliado[j] = pPosAliado[j+1];
					pPosAliado[j+1] = PosTmp;
				}
			}
		}
	}
	
	
	private void Pri_CompruebaReCalculaPosicionFinal(ref TVector3 pPosFinal, ref TSector ppSectorFinal, CBicho pBichoSeleccionado, TVector3 PosValida, TSector pSectorValido)
	{
		// Añadimos chequeo extra para el caso de que el bicho seleccinado esté dentro de un habitáculo.		
		if (pBichoSeleccionado.GetBichoHabitaculoEnElQueEsta() != null)
		{
			// Si es caso, la posición que recibe es la final.
			pPosFinal = PosValida;
			ppSectorFinal = pSectorValido;
			return;
		}
		
		// Busco el sector cercano a la posición destino; si no es válido me quedo con el sector seleccionado.
		ppSectorFinal = pSectorValido.GetMapa().FindSectorCercano(PosValida, pPosFinal, pSectorValido);
		// If no nearby sector is found, or the one found is not valid for this ally, the ally
		// falls back to the shared destination point.
		if (ppSectorFinal == null || !CSEC.SectorEsValido(ppSectorFinal, pBichoSeleccionado, TTipoMovilidad.TMOV_ALIADO_ANFIBIO))
		{
			ppSectorFinal = pSectorValido;
			pPosFinal = PosValida;
		}

		// Si no llego a la posición, debemos buscar una posición valida entre las dos.
		// Buscar el punto mas cercano al final del camino que se pueda llegar, no llegar a un bicho...
		TTipoMovilidad pTipoMovilidad = TTipoMovilidad.TMOV_ALIADO_ANFIBIO;
		if (pBichoSeleccionado.EstaAgachado())
		{
			pTipoMovilidad = TTipoMovilidad.TMOV_ALIADO_AGACHADO;
		}
		// Diving is checked after crouching, so when both apply, diving wins.
		if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
		{
			pTipoMovilidad = TTipoMovilidad.TMOV_ALIADO_BUCEANDO;
		}
				
		TSector pSector1bis = null;
		TVector3 pPosFinalbis = TVector3.Zero;
		// If the straight move from the destination to the slot is blocked, the ally stops at the
		// point where the line reaches the obstacle.
		if (! pSectorValido.GetMapa().TraceLineMoveConMovilidadYEsquivables(PosValida, pPosFinal, pSectorValido, pTipoMovilidad, ref pSector1bis, ref pPosFinalbis))
		{
			// a. Si hay obstáculo que impida la llegada, me guardo la posición que alcanza...
			ppSectorFinal = pSector1bis;
			pPosFinal = pPosFinalbis;
				
		}
			
		// c. Calcular altura del pers.
		pPosFinal.z = ppSectorFinal.GetAltura(pPosFinal.x, pPosFinal.y);
	}
	
#endregion        
}
