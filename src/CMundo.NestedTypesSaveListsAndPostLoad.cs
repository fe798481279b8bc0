/*
 * Saves and loads the world's state in stages through one ISavRW, running the same code in both
 * directions. Values pass through savType or savPtr and are read back from their return value, so
 * each read step must come in the same order as its write. IsWriting and IsReading pick a branch
 * only where the two directions differ. When saving, bichos, entes and balas come from the live
 * collections. When loading, bichos and entes are taken by index from m_pSavBichos and
 * m_pSavEntes, while balas are built from a stored type byte. PostCarga and PostInit then run
 * per-object hooks in set passes, sharing the member iterators m_bicho_Iter and m_Entes_Iter,
 * which each loop Sets and Ends.
 */
using UnityEngine;




public partial class CMundo
{
	// ----------------------------------------------------------------------------------
	public enum eTonoHuellas
	{
		TH_INDEFINIDO,
		TH_NEGRO,
		TH_GRIS,
		TH_AZUL,
		TH_AZULADO,		
	}

	// ----------------------------------------------------------------------------------
	public delegate bool pnfChequeaDelegate(CBicho pBichoSel, CBicho BichoTarget);

	// ----------------------------------------------------------------------------------
	public static int s_splitPercent = 50;

	// ----------------------------------------------------------------------------------
	public class TBichoAndListas
	{
		public CBicho pBicho;
		public uint uFlagsListas;
	}

	// ----------------------------------------------------------------------------------
	private class TDatLuzAmbiente
	{
		public int iLuzAmbiente;
		public TColor Color = new TColor();

		/// <summary>
		/// Handles iLuzAmbiente first, then Color, and stores the result of each call back into its
		/// field, so the same method serves both saving and loading; always returns 0.
		/// </summary>
		public int Serialise(ISavRW _pRW)
		{
			iLuzAmbiente = _pRW.savType(iLuzAmbiente);
			Color = _pRW.savType(Color);
			return 0;
		}

		/// <summary>
		/// Zeroes the integer and the r, g and b channels of the existing TColor instance rather
		/// than assigning a new one.
		/// </summary>
		public void BorraVars()
		{
			iLuzAmbiente = 0;
			Color.r = Color.g = Color.b = 0;
		}
	}

	// ----------------------------------------------------------------------------------
	private class TCambiaFlagsSectorYSacaBichos : ISavRWSerialise
	{
		public TSector pSector;
		public TSector pSectorEscape;
		public uint uFlagsActivar;
		public uint uFlagsDesactivar;

		/// <summary>
		/// The two sectors go through savPtr and the two flag words through savType; this order
		/// must match between saving and loading.
		/// </summary>
		public int Serialise(ISavRW _pRW)
		{
			pSector = _pRW.savPtr(pSector);
			pSectorEscape = _pRW.savPtr(pSectorEscape);
			uFlagsActivar = _pRW.savType(uFlagsActivar);
			uFlagsDesactivar = _pRW.savType(uFlagsDesactivar);
			return 0;
		}
	}

	// ----------------------------------------------------------------------------------
	//--------------------------------------------------------------------
	int MiSavListaBichos(ISavRW _pRW)
	{		
		// The stream order here is fixed: sound manager, fachadas, areas, dummys and logical
		// sounds come before the bichos, and a load must consume them in exactly this sequence.
		_pRW.savSerialiseInstance<CGestorSonidosFisicos>(ref m_pSonidosFisicos);

		_pRW.SavSerialiseList<CFachada>( m_ListaFachadas );
		_pRW.savRegistroList( m_ListaAreas );

		MiSavDummys(_pRW);

		_pRW.savSerialiseInstance<CGestorSonidosLogicos>(ref m_pSonidosLogicos);

		// The live count passes through savType, so when writing it is the stored count and when
		// reading the returned value is the number of bichos to load.
		uint uNumBichos = _pRW.savType(m_Bichos.Cuenta());
		if (_pRW.IsWriting())
		{
			uint i = 0;
			foreach(CBicho bicho in m_Bichos.realList)
			{
				bicho.Serialise(_pRW);
				// Progress is the integer percentage of bichos done, for example the fourth of 12
				// (i = 3) gives 3*100/12 = 25.
				Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.GP, CBarraProgreso.InternalEnum.GP,(int)(i*100/uNumBichos));
				++i;
			}
		}
		else
		{
			for (uint i = 0; i < uNumBichos; ++i)
			{
				// Loading does not construct bichos: it takes the object already held at index i
				// by m_pSavBichos, fills it from the stream and then inserts it into m_Bichos.
				CBicho bicho = m_pSavBichos.GetBicho((int)i);
				bicho.Serialise(_pRW);
				m_Bichos.Inserta(bicho);

				Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CP, CBarraProgreso.InternalEnum.CM_BICHOS, (int)(i*100/uNumBichos));
			}
		}

		m_Bichos.Actualiza();

		// These subset lists are stored through SavSerialisePtrList only after every bicho has
		// been handled, and the fourteen lists must keep this order.
		_pRW.SavSerialisePtrList(m_BichosChocables);
		_pRW.SavSerialisePtrList(m_BichosOclusores);
		_pRW.SavSerialisePtrList(m_BichosVisibles);
		_pRW.SavSerialisePtrList(m_BichosSeleccionables);
		_pRW.SavSerialisePtrList(m_BichosSelecPref);
		_pRW.SavSerialisePtrList(m_BichosEsquivables);
		_pRW.SavSerialisePtrList(m_BichosEjecutables);
		_pRW.SavSerialisePtrList(m_BichosFlasheables_ObjetosMundo);
		_pRW.SavSerialisePtrList(m_BichosFlasheables_Adicionales);
		_pRW.SavSerialisePtrList(m_BichosFlasheables_Enemigos);
		_pRW.SavSerialisePtrList(m_BichosBandoAliado);
		_pRW.SavSerialisePtrList(m_BichosBandoAleman);
		_pRW.SavSerialisePtrList(m_BichosConAnimador);
		_pRW.SavSerialisePtrList(m_BichosSentenciados);

		Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.GP,CBarraProgreso.InternalEnum.CM_ESCENARIOS, 100);
		
		Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CP,CBarraProgreso.InternalEnum.CM_ENTES, 100);

		return 0;	
	}
	
	//--------------------------------------------------------------------
	int MiSavListaEntes(ISavRW _pRW)
	{
		
		// Same count handling as for bichos: the returned value drives how many entes are read
		// back.
		uint uNumEntes = _pRW.savType(m_Entes.Cuenta());
		if(_pRW.IsWriting())
		{
			uint i = 0;
			// The shared entes iterator is Set on the list here and released with End once the
			// loop finishes.
			m_Entes_Iter.Set(m_Entes);
			while(!m_Entes_Iter.IsAtEnd)
			{
				CEnte pEnte = (CEnte)m_Entes_Iter;
				pEnte.Serialise( _pRW );
				Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.GP, CBarraProgreso.InternalEnum.CM_BICHOS,(int)(i*100/uNumEntes));
				++i;
				m_Entes_Iter++;
				
			}
			m_Entes_Iter.End();
		
		}
		else
		{
			for( uint i=0; i<uNumEntes; ++i)
			{
				// GetEnteAndToken returns an ente with a token, and only the ente part is used: it
				// is filled from the stream and inserted.
				CSavEntes.TEnteAndToken pEnte = m_pSavEntes.GetEnteAndToken((int)i);				
				pEnte.pEnte.Serialise(_pRW);

				m_Entes.Inserta( pEnte.pEnte );

				Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CP, CBarraProgreso.InternalEnum.CM_INTENDENCIA,(int)(i*100/uNumEntes));
			}
			
		}
		
		// Serializamos los que se van a borrar
		_pRW.SavSerialisePtrList(m_EntesSentenciados);
		
		Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.GP,CBarraProgreso.InternalEnum.CM_ENTES, 100);

		
		Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CP,CBarraProgreso.InternalEnum.CM_SUPRAINTERFAZ, 100);
		
		Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CP,CBarraProgreso.InternalEnum.CM_ULTIMO, 100);

		return 0;	
	}
	
	//--------------------------------------------------------------------
	int MiSavDespuesdeBichosYEntes(ISavRW _pRW)
	{		
		// A new CTrazaLaser is created and initialised only on load, before any of the managers
		// below are read.
		if (_pRW.IsReading())
		{
			m_pTrazaLaser = new CTrazaLaser();
			m_pTrazaLaser.Init();
		}

		_pRW.savSerialiseInstance<CGestorBichosPorEsc>(ref m_pGestorBichosPorEsc);
		_pRW.savSerialiseInstance<CGestorTrazasLaser>(ref m_pGestorTrazasLaser);
		_pRW.savSerialiseInstance<CChivato>(ref m_pChivato);
		_pRW.savSerialiseInstance<CTestigo>(ref m_pTestigoVistas);
		_pRW.savSerialiseInstance<CGestorInfoUtilPlayer>(ref m_pGestorInfoUtilPlayer);

		_pRW.SavSerialiseList<CDetectorExpl>( m_DetectoresExplosion );
		
		_pRW.SavSerialiseList<CFarola>( m_Farolas );
		
		_pRW.SavSerialiseList<CZonaPuerta>( m_ZonasPuerta );
		
		// Runs in both directions, after the detector, farola and door-zone lists.
		IdAliado.InicializaTablaPunterosAliados();

		if (_pRW.IsReading())
		{
			// Each PostCargaBichos hook runs only on load and is skipped when its manager is null.
			if( m_pGestorGruposScript != null )
				m_pGestorGruposScript.PostCargaBichos();
			
			if( m_pBancoPosiciones != null )
				m_pBancoPosiciones.PostCargaBichos();
			
			if( m_pIntendencia != null )
				m_pIntendencia.PostCargaBichos();
			
			CGestorEscenarios pGestEsc = Globals.g_pMundo.GetGestorEscenarios();
			if( pGestEsc != null )
			{
				// Covers every escenario up to GetNumEscenariosMundoVisual, skipping null
				// descriptors, and calls CreaConectividadesSaltoValla for each bicho in that
				// escenario's valla list.
				for( int i = 0; i < pGestEsc.GetNumEscenariosMundoVisual(); ++i )
				{
					CDescEscenario pDesc = pGestEsc.GetDescEscenario(i);
					if( pDesc != null )
					{
						// Para cada bicho que salte vallas, buscaremos su vuelta a tierra más cercana y crearemos la conectividad Salto-vuelta
						m_bicho_Iter.Set( pDesc.GetListaBichosValla() );
						while( !m_bicho_Iter.IsAtEnd )
						{
							CBicho pBicho = (CBicho)m_bicho_Iter;
							CreaConectividadesSaltoValla(pBicho);
							++m_bicho_Iter;				
						}
						m_bicho_Iter.End();
					
					}
				}
			}
			
		}
				
		// Only on load and only when an invasion map exists; its data comes from the
		// "MAPA_INVASION" key of m_pmsbCargaPartida.
		if (_pRW.IsReading() && GetMapaInvasion() != null)
		{
			GetMapaInvasion().InitPostBichos(m_pmsbCargaPartida.FindKey("MAPA_INVASION"));
		}

		_pRW.savSerialiseInstance<CGestorReaccionAlemanes>(ref m_pGestorReaccionAlemanes);
		_pRW.savSerialiseInstance<CGestorEscalas>(ref m_pGestorEscalas);
		_pRW.savSerialiseInstance<CGestorAccesosEscalas>(ref m_pGestorAccesosEscalas);
		_pRW.savSerialiseInstance<CGestorTransfers>(ref m_pGestorTransfers);
		
		_pRW.savSerialiseInstance<CCambiaSectores>(ref m_pCambiaSectores);
		
		_pRW.SavSerialiseList<CExplosionLogica>(m_Explosiones);

		// ----------------------------------------
		// Chuminadas
		_pRW.savRegistroList( m_Chuminadas );

		_pRW.savSerialiseInstance<CGestorRastros>(ref m_pGestorRastros);

		// Re-flash
		if( _pRW.IsReading() )
			Globals.g_pMundo.EjecutaBichosFlasheables(true);
		
		return 0;	
	}
	

	//--------------------------------------------------------------------
	int MiSavBalas(ISavRW _pRW)
	{
		// Each bala is stored as one byte holding its TipoBandoBala followed by its own data, so
		// loading can pick the right subclass before reading the rest.
		uint uNumBalas = _pRW.savType(m_Balas.Cuenta());
		if (_pRW.IsWriting())
		{
			m_IteratorListaBalas.Set(m_Balas);
			while( !m_IteratorListaBalas.IsAtEnd )
			{
				CBala bala = (CBala)m_IteratorListaBalas;
				// Primero serializamos el tipo de bala (bando)
				TipoBandoBala TipoBala = bala.GetBandoBala();
				// The bando is narrowed to a byte, so its enum values must fit in 0 to 255.
				_pRW.savType( (byte)TipoBala );

				// Ahora ya podemos serializar
				bala.Serialise( _pRW );

				++m_IteratorListaBalas;			

			}
			m_IteratorListaBalas.End();
	
		}
		else
		{
			for(uint i=0; i<uNumBalas; ++i)
			{
				// The 0 only fixes the type being read. A byte matching none of the three bandos
				// leaves bala null, and nothing further is read or inserted for that entry.
				TipoBandoBala TipoBala = (TipoBandoBala)_pRW.savType( (byte)0 );
				CBala bala = null;
				if( TipoBala == TipoBandoBala.BALA_ALIADA )
					bala = new CBalaAliada();
				else if( TipoBala == TipoBandoBala.BALA_ALEMANA )
					bala = new CBalaAlemana();
				else if( TipoBala == TipoBandoBala.BALA_NEUTRAL )
					bala = new CBalaNeutral();

				if( bala != null )
				{
					bala.Serialise(_pRW);
					m_Balas.Inserta(bala);
				}
			}

		}

		return 0;	
	}	
	// ----------------------------------------------------------------------------------
	int MiSavPuertasSector(ISavRW _pRW)
	{
		// Stored as the number of lists, then for each list its count followed by one savPtr per
		// bicho; for example two lists holding 3 and 0 bichos give 2, 3, three pointers, 0.
		m_uNumListasDePuertasSector = _pRW.savType(m_uNumListasDePuertasSector);
		if( _pRW.IsWriting() )
		{
			for(uint indice = 0; indice < m_uNumListasDePuertasSector; ++indice)
			{
				uint cuenta = m_paListasDePuertasSector[indice].Cuenta();
				_pRW.savType( cuenta );
				m_bicho_Iter.Set(m_paListasDePuertasSector[indice] );
				while( !m_bicho_Iter.IsAtEnd )
				{
					CBicho pBicho = (CBicho)m_bicho_Iter;
					_pRW.savPtr(pBicho);
					++m_bicho_Iter;

				}

				m_bicho_Iter.End();

			}
			

		}
		else // reading
		{
			// Loading replaces the array with fresh, Init-ed lists instead of reusing the existing
			// ones.
			m_paListasDePuertasSector = new CLinkedListPtr<CBicho>[m_uNumListasDePuertasSector];
			for(uint indice = 0; indice < m_uNumListasDePuertasSector; ++indice)
			{
				m_paListasDePuertasSector[indice] = new CLinkedListPtr<CBicho>();
				m_paListasDePuertasSector[indice].Init();
				// The 0u argument only selects the type; the returned value is the stored count
				// for this list.
				uint cuenta = _pRW.savType( 0u );
				for(uint i = 0; i < cuenta; ++i)
				{
					// The null cast fixes savPtr's type so it returns the stored bicho reference.
					CBicho pBicho = _pRW.savPtr((CBicho)null);
					m_paListasDePuertasSector[indice].Inserta( pBicho );

				}

			}

		}

		return 0;
	}

	int MiSavNamespaces(ISavRW _pRW)
	{
		// params_ch comes before vista_comp, and a load must keep that order.
		params_ch.Serialise(_pRW);
		vista_comp.Serialise(_pRW);
		return 0;
	}

	int MiSavUltimo(ISavRW _pRW)
	{
		
		// The grenade launcher and both damage managers are saved last, in this fixed order.
		_pRW.savSerialiseInstance<CLanzadorGranadas>(ref m_pLanzadorGranadas);
		_pRW.savSerialiseInstance<CGestorDestrozosLogicos>(ref m_pGestorDestrozosLogicos);
		_pRW.savSerialiseInstance<CGestorDestrozosGraficos>(ref m_pGestorDestrozosGraficos);

		return 0;
	}

	//--------------------------------------------------------------------
	void PostCarga()
	{
		// Any pending entries in UnityToGame.exceptionalObjects are dropped before the post-load
		// hooks run.
		if (UnityToGame.exceptionalObjects.Count > 0)
			UnityToGame.exceptionalObjects.Clear();

		foreach(CBicho bicho in m_Bichos.realList)
			bicho.PostCarga();

		m_Entes_Iter.Set(m_Entes, true);
		while(!m_Entes_Iter.IsAtEnd)
		{
			CEnte pEnte = (CEnte)m_Entes_Iter;
			pEnte.PostCarga();
			m_Entes_Iter++;
		}
		m_Entes_Iter.End();

		CLinkedListPtrIterator<CCable> itCables = new CLinkedListPtrIterator<CCable>(m_ListaCables, true);
		while(!itCables.IsAtEnd)
		{
			CCable pCable = (CCable)itCables;
			if( pCable != null )
				pCable.PostCarga();
			itCables++;
		}
		itCables.End();

		foreach(CDummy dummy in m_ListaDummys.realList)
		{
			if( dummy != null )
				dummy.PostCarga();
		}

		CLinkedListPtrIterator<CFachada> itFachadas = new CLinkedListPtrIterator<CFachada>(m_ListaFachadas, true);
		while(!itFachadas.IsAtEnd)
		{
			CFachada pFachada = (CFachada)itFachadas;
			if( pFachada != null )
				pFachada.PostCarga();
			itFachadas++;
		}

		m_pCreadorTramosPared.RecalculaTramos();

		// A second pass over the bichos, so every bicho's PostCarga has finished before any motor
		// reloads its esquivable state.
		foreach(CBicho bicho in m_Bichos.realList)
		{
			if( bicho.GetMotor() != null )
				bicho.GetMotor().RecargaEsquivableDespuesPostCarga();
		}

		// Las minas vuelven al mapa
		m_bicho_Iter.Set(Globals.g_pMundo.GetListaBombas(), true);
		while(!m_bicho_Iter.IsAtEnd)
		{
			CBicho pBomba = (CBicho)m_bicho_Iter;
			// Each non-null entry in the world's bomb list goes back into the map through
			// MeteMinaEnMapa.
			if( pBomba != null )
				MeteMinaEnMapa(pBomba);
			m_bicho_Iter++;
		}
		m_bicho_Iter.End();
	}

	//--------------------------------------------------------------------
	void PostInit()
	{
		if (UnityToGame.exceptionalObjects.Count > 0)
			UnityToGame.exceptionalObjects.Clear();

		// The lists are refreshed and vallas processed before any bicho's PostInit runs.
		ActualizaListasPlus();
		ProcesaVallas();

		foreach(CBicho bicho in m_Bichos.realList)
			bicho.PostInit();

		// A separate pass, so every bicho has run PostInit before any animator's PostInitEnganche.
		foreach(CBicho bicho in m_Bichos.realList)
		{
			if( bicho != null && bicho.GetAnimador() != null )
				bicho.GetAnimador().PostInitEnganche();
		}

		// Silhouettes are switched off for the world-object and enemy flasheable lists only, not
		// for the Adicionales list.
		foreach(CBicho bicho in m_BichosFlasheables_ObjetosMundo.realList)
		{
			if( bicho != null )
				bicho.Anim_SetUsaSilueta(false);
		}

		foreach(CBicho bicho in m_BichosFlasheables_Enemigos.realList)
		{
			if( bicho != null )
				bicho.Anim_SetUsaSilueta(false);
		}

		// Entes get PostCarga here, not PostInit.
		foreach(CEnte ente in m_Entes.realList)
			ente.PostCarga();

		m_pBancoPosiciones.PostInit();

		if( m_pGestorCarceles != null )
			m_pGestorCarceles.PostInit();

		foreach(CCable cable in m_ListaCables.realList)
		{
			if( cable != null )
				cable.PostInit();
		}

		foreach(CDummy dummy in m_ListaDummys.realList)
		{
			if( dummy != null )
				dummy.PostInit();
		}

		foreach(CFachada fachada in m_ListaFachadas.realList)
		{
			if( fachada != null )
				fachada.PostInit();
		}

		// A second pass, so TerminaDeRelacionar sees every fachada after all of them have run
		// PostInit.
		foreach(CFachada fachada in m_ListaFachadas.realList)
		{
			if( fachada != null )
				fachada.TerminaDeRelacionar();
		}

		// Agrupamos las fachadas por jerarquias
		ResetVisitaFachadas();
		// The counter rises for every entry, null or visited, so group ids are list positions:
		// with three fachadas where only the first and third are unvisited when reached, the ids
		// are 0 and 2.
		uint uIdGrupo = 0;
		foreach(CFachada fachada in m_ListaFachadas.realList)
		{
			if( fachada != null && !fachada.EstaVisitada() )
			{
				fachada.AsociaIdGrupoAJerarquia(uIdGrupo);
				fachada.SetVisitada();
			}
			++uIdGrupo;
		}

		// Wall sections are recalculated after the fachadas have been related and grouped.
		m_pCreadorTramosPared.RecalculaTramos();

		if( m_pGestorPuntosHuidaDentroDelMapa != null )
			m_pGestorPuntosHuidaDentroDelMapa.PostInit();

		int iNumEscenarios = m_pGestorEscenarios.GetNumEscenariosMundoVisual();
		for( int i = 0; i < iNumEscenarios; ++i )
		{
			CDescEscenario pDesc = m_pGestorEscenarios.GetDescEscenario(i);
			if( pDesc != null )
				pDesc.PostInit();
		}

		// The post-init modifier runs at most once: the reference is cleared afterwards, so a
		// later PostInit skips it.
		if( m_pModifDatPostInit != null )
			m_pModifDatPostInit.PostInit();
		m_pModifDatPostInit = null;
	}

	//--------------------------------------------------------------------
	void ActualizaListasPlus()
	{
		// Calls Actualiza on m_Bichos, thirteen subset lists and both dummy lists, plus the
		// per-escenario manager when it exists; m_BichosSentenciados is not among them.
		m_Bichos.Actualiza();
		m_BichosSeleccionables.Actualiza();
		m_BichosSelecPref.Actualiza();
		m_BichosVisibles.Actualiza();
		m_BichosChocables.Actualiza();
		m_BichosOclusores.Actualiza();
		m_BichosEsquivables.Actualiza();
		m_BichosEjecutables.Actualiza();
		m_BichosFlasheables_ObjetosMundo.Actualiza();
		m_BichosFlasheables_Enemigos.Actualiza();
		m_BichosFlasheables_Adicionales.Actualiza();
		m_BichosBandoAliado.Actualiza();
		m_BichosBandoAleman.Actualiza();
		m_BichosConAnimador.Actualiza();

		if( m_pGestorBichosPorEsc != null )
			m_pGestorBichosPorEsc.ActualizaListasPlus();

		m_ListaDummys.Actualiza();
		m_ListaDummysActivos.Actualiza();
	}

	//--------------------------------------------------------------------
	CFachada FindFachadaPorId_Interna(uint uId)
	{
		// Linear search that returns the first fachada with this id, or null when none matches.
		foreach(CFachada fachada in m_ListaFachadas.realList)
		{
			if( fachada.GetId() == uId )
				return fachada;
		}
		return null;
	}

	//--------------------------------------------------------------------
	public static bool FuncCompararBichoPorToken(CBicho pBicho, object pvToken)
	{
		// A token that is not a string, or a null bicho, gives false; otherwise it matches when
		// Base.stricmp returns 0.
		string szToken = pvToken as string;
		if( szToken == null || pBicho == null )
			return false;

		return Base.stricmp(pBicho.GetToken(), szToken) == 0;
	}

	//--------------------------------------------------------------------
	public static bool FuncCompararDummyPorTokenBicho(CDummy pDummy, object pvToken)
	{
		string szToken = pvToken as string;
		// False when the dummy has no bicho; otherwise the bicho's token is compared through
		// Base.stricmp.
		return pDummy.GetBicho() != null && Base.stricmp(pDummy.GetBicho().GetToken(), szToken) == 0;
	}

	//--------------------------------------------------------------------
	public static bool FuncCompararDummyPorBicho(CDummy pDummy, object pvBicho)
	{
		// Compares by reference. An argument that is not a CBicho becomes null, so it matches
		// dummies that have no bicho.
		CBicho pBicho = pvBicho as CBicho;
		return ReferenceEquals(pDummy.GetBicho(), pBicho);
	}
	
};

public class TDatInitZonaFlotante
{
	public string szZona;
	public int iEsc;	// zonaflotante por global entera (no la paso por _szGlobal)
	public bool bTodoElEscenario;
	
}
