/*
 * Coordinates a mission's rule and event subsystems and keeps them in step. Init creates every
 * subsystem and feeds each its section of a CMsb configuration in a fixed order, stopping at the
 * first nonzero result. m_bOk records whether that succeeded, and most public calls check it
 * first. After loading, the game calls PostCargaBichos, then Run each step; the first Run also
 * triggers the one-time AntesPrimerRun pass. The EVI_ hooks pass game events on to the subsystems
 * that track them, and a per-mission CIntendenciaLocal subclass chosen by id adds local behaviour.
 * Serialise stores the flags, routes, interlude events and every subsystem, and rebuilds the local
 * subclass from its stored id on load.
 */
using static CIntendenciaLocal;

/// <summary>
/// Implements ISavRWSerialise so the whole coordinator, including all its subsystems, can be
/// written to and restored from a save.
/// </summary>
public class CIntendencia : ISavRWSerialise
{
	/// <summary>
	/// One interlude trigger read from the EVENTOS_INTERLUDIO section. It pairs an event code with
	/// an interlude file, a window position and the scenario and camera settings that
	/// interludios_notif_ev applies before requesting the interlude.
	/// </summary>
	private class TEvInterludio : ISavRWSerialise
	{
		public string szitlfile;
		public uint ev;
		public TVectorI2 vwndpos;
		public int iscn;
		public TVector3 vpos;
		public int icamara;
		public float fangcamara;
		public float fangincl;
		public float fzoom;

        /// <summary>
        /// The order of these calls sets the stored layout of one interlude entry. Reordering or
        /// adding fields changes the layout that a later load expects.
        /// </summary>
        public int Serialise(ISavRW _pRW)
        {
            szitlfile = _pRW.savStandardSerialise(szitlfile);
            ev = _pRW.savType(ev);
            vwndpos = _pRW.savType(vwndpos);
            iscn = _pRW.savType(iscn);
            vpos = _pRW.savType(vpos);
            icamara = _pRW.savType(icamara);
            fangcamara = _pRW.savType(fangcamara);
            fangincl = _pRW.savType(fangincl);
            fzoom = _pRW.savType(fzoom);
            return 0;
        }
    }
	
	/// <summary>
	/// Only marks the object as not ready. The subsystems are not built until Init.
	/// </summary>
	public CIntendencia()
	{
		m_bOk = false;
	}




    public bool IsOk()
	{
		return m_bOk;
	}



    /// <summary>
    /// Releases the subsystems only when Init succeeded and then clears m_bOk, so a second call
    /// does nothing.
    /// </summary>
    public void End()
	{
		if(m_bOk)
		{
			LiberaVars();
			m_bOk = false;
		}
	}




    /// <summary>
    /// Returns 0 on success, or the nonzero code of the first step that fails. Because every step
    /// is guarded by iRes==0, the steps after a failure are skipped. It calls End first so a
    /// repeated Init releases the previous set. A missing section reaches the subsystem's Init as
    /// whatever FindKey returns for it.
    /// </summary>
    public int Init(CMsb pMsb)
	{
		End();
		int iRes = 0;
		
		// Clears the references and resets the flags, cheat event and alarm option to their
		// defaults before the new subsystems are created.
		BorraVars();
		
		//Crear los sistemas necesarios
		m_pZonas = (new CIntZonas());  //Hay que crear las zonas antes del script
		m_pScore = (new CScore());
		m_pFinalMision = (new CFinalMision());
		m_pReglas = (new CListaReglas());
		m_pFlags = (new CIntFlags());		 //Hay que crear las flags antes de parsear las notífs: al parsearlas es posible que registremos scripts, y si existen algunas zonas de re-disparo en los scripts estos intentan ponerse a la escucha
        m_pVariables = (new CIntVariables()); // Crear las variables antes de parsear los notífs
		m_pInfoJug = (new CIntInfoJug());
		m_pNotificador = (new CNotificador()); //A partir de aquí pueden existir scripts registrados, por lo que la init de los anteriores debe haberse producido antes de esta línea
		m_pZonasVisParaPlayer = (new CZonasVisParaPlayer());
		m_pGestorAlarmas = (new CIntGestorAlarmas());
		m_pCondExternas = (new CIntCondExternas());
		m_pGZonasReact = (new CGZonasReact());
		m_pGestorChichinabos = (new CGestorChichinabos());
		m_pListasBichos = (new CListasBichos());
		
		//Se cargan las variables y flags
		if(iRes==0) iRes = m_pFlags.Init(pMsb.FindKey("FLAGS"));
		if(iRes==0) iRes = m_pVariables.Init(pMsb.FindKey("VARIABLES"));// Crear las variables antes de parsear los notífs

        // Applies the configured sector flag changes through the world object before the zones are
        // set up.
        if (iRes == 0) iRes = Init_CambiosInicialesSectores(pMsb.FindKey("CAMBIOS_INICIALES_SECTORES"));
        
		//Zonas
		if(iRes==0) iRes = m_pZonas.Init(pMsb.FindKey("ZONAS"));
		
		//Modo Demo
		if(iRes==0) iRes = m_ModoDemo.Init(pMsb.FindKey("MODODEMO"));

        //Final misiones
        if(iRes==0) iRes = m_pFinalMision.Init(pMsb.FindKey("FINMISION"));

		//Gestor de alarmas
		if(iRes==0) iRes = m_pGestorAlarmas.Init(pMsb.FindKey("ALARMAS"));

        //Shit Zones
        if(iRes == 0) iRes = m_pGZonasReact.Init(pMsb.FindKey("REACTS"));

		//Info_Jug
		if(iRes==0) iRes = m_pInfoJug.Init(pMsb.FindKey("INFOJUG"));
		
		// Listas
		if(iRes==0) iRes = m_pListasBichos.Init(pMsb.FindKey("LISTAS_BICHOS"));
		    
		    
		//regias:
		if(iRes==0) iRes = m_pReglas.Init(pMsb.FindKey("REGLAS"));
		
		//IntendenciaLocal y escenario
		if(iRes==0)
		{
			// The mission name picks the local subclass. It comes from LOCAL/MISION when the LOCAL
			// section exists, otherwise "TU05" for the TU05 directory or "ITK" for the ITK
			// mission, and otherwise it stays at its initial value.
			string pszMision = "";
			
			CMsb pMsbLoc = pMsb.FindKey("LOCAL");
			if(pMsbLoc!=null)
			{
				pszMision = pMsbLoc.FindKey("MISION").GetStr();
			}
			else if(Globals.g_pGlobalInfo.GetDirectorio()=="TU05")
			{//Decir que ca de TU05 es en realidad de TU04
				pszMision = "TU05";
			}
			else if(Globals.g_pGlobalInfo.GetMision()=="ITK")
			{
				pszMision = "ITK";
			}

                //Resetear la UI si pasa a otro sitio principal
                if (Globals.g_pGlobalInfo.GetDirectorio() == "PA" || Globals.g_pGlobalInfo.GetDirectorio() == "SB" || Globals.g_pGlobalInfo.GetDirectorio() == "SB_N" || Globals.g_pGlobalInfo.GetDirectorio() == "IS")
                {
                    if (ConsoleInteractionHandler.Instance != null)
                    {
                        GameUIManager.ResetConsoleUI();
                    }
                }


                // The mission name is turned into an id, and CrearIntendenciaLocal builds the
                // matching subclass. That object is then given the LOCAL section, which is null
                // when the configuration has none.
                if (iRes == 0) iRes = CrearIntendenciaLocal(CIntendenciaLocal.GetIdIntendenciaLocalPorNombre(pszMision));
			if (iRes == 0) iRes = m_pIntendenciaLocal.Init(pMsbLoc);
		}

        //Banco de rutas
        if(iRes == 0) iRes = m_BancoRutas.Init(pMsb.FindKey("BANCORUTAS"));
		    
		//Eventos iniciales
		if(iRes==0) iRes = m_pNotificador.Init(pMsb.FindKey("EVENTOS"));
		    
		//Score
		if(iRes==0) iRes = m_pScore.Init(pMsb.FindKey("SCORE"));

        //Eventos para interludios
        if (iRes == 0) iRes = init_eventos_interludio(pMsb.FindKey("EVENTOS_INTERLUDIO")) ? 0 : 1;
        
        //Visibilidad zonas por player 2
        if(iRes==0) iRes = m_pZonasVisParaPlayer.Init();
        
        //Inicializar condiciones externas
        if(iRes==0) iRes = m_pCondExternas.Init();

        //Inicializar interaccion con Chichinabos
        if(iRes==0) iRes = m_pGestorChichinabos.Init(pMsb.FindKey("GESTOR_CHICHINABOS"));


        //Cheat evento final
        if (iRes == 0)
        {
            // A cheat end event is taken only when the string has exactly four characters; it is
            // then converted with Str2Fli. For example, "ABCD" is accepted and "ABC" is ignored,
            // which leaves the default set in BorraVars.
            string pszEvento = pMsb.FindKeyedStr("EVENTO_CHEAT_FINAL", "");
            if (pszEvento.Length == 4)
            {
                m_bHayEventoCheatFinal = true;
                m_uEventoCheatFinal = Base.Str2Fli(pszEvento);
            }
        }

        //Dar alarma al verme aliado
        if (iRes == 0)
        {
            CMsb pMsbDarAlarmaAlm = pMsb.FindKey("DAR_ALARMA_AL_VER_ALIADO");
            // The option is overwritten only when the key is present. Otherwise it stays false, as
            // BorraVars set it.
            if (pMsbDarAlarmaAlm != null) m_bDarAlarmaAlVerAliado = pMsbDarAlarmaAlm.GetBool();
        }

        // m_bOk is set only here. After a failure the subsystems already created stay allocated,
        // but the IsOk checks keep them from being called.
        m_bOk = (iRes == 0);
		return iRes;
	}




    /// <summary>
    /// Runs after the creatures are loaded, passing the hook to six subsystems in this order, with
    /// the lists first. It does nothing before a successful Init.
    /// </summary>
    public void PostCargaBichos()
	{
		if(IsOk())
		{
			m_pListasBichos.PostCargaBichos();
            m_pNotificador.PostCargaBichos();
			m_pIntendenciaLocal.PostCargaBichos();
			m_pFinalMision.PostCargaBichos();
			m_pReglas.PostCargaBichos();
			m_pGestorAlarmas.PostCargaBichos();

                //Resetear la UI si pasa a otro sitio principal
                if (Globals.g_pGlobalInfo.GetDirectorio() == "PA" || Globals.g_pGlobalInfo.GetDirectorio() == "SB" || Globals.g_pGlobalInfo.GetDirectorio() == "SB_N" || Globals.g_pGlobalInfo.GetDirectorio() == "IS")
                {
                    if (ConsoleInteractionHandler.Instance != null)
                    {
                        GameUIManager.ResetConsoleUI();
                    }
                }
        }
	}




    /// <summary>
    /// Returns 1 when the coordinator is not initialised; otherwise it returns the notifier's own
    /// result. The other registration overloads follow the same pattern.
    /// </summary>
    public int Registra(uint _ev, CReceptorMensajes _pRM)
	{
		int iRes = 1;
		if(IsOk())
			iRes = m_pNotificador.Registra(_ev, _pRM);
		return iRes;
	}


    public int Registra(uint ev, CGrupoScript pGrupo)
	{
		int iRes = 1;
		if(IsOk())
			iRes = m_pNotificador.Registra(ev, pGrupo);
		return iRes;
	}



	public int DesRegistra(uint ev, CGrupoScript pGrupo)
	{
		int iRes = 1;
		if(IsOk())
			iRes = m_pNotificador.DesRegistra(ev, pGrupo);
		return iRes;
	}

    /// <summary>
    /// Reports false whenever the coordinator is not initialised.
    /// </summary>
    public bool EstaRegistrado(uint ev, CGrupoScript pGrupo)
    {
        bool bEst = false;
        if (IsOk())
            bEst = m_pNotificador.EstaRegistrado(ev, pGrupo);
        return bEst;
    }

    public void EVI_SonidoLogico(TSonLog _pSonLog)
	{
		if(IsOk())
		{
			//Zona de react
			if(_pSonLog.uTipoSonido == 1u || _pSonLog.uTipoSonido == 2u || _pSonLog.uTipoSonido == 3u || _pSonLog.uTipoSonido == 5u || _pSonLog.uTipoSonido == 8u)
				m_pGZonasReact.RecibeSonido(_pSonLog);
		}
	}


    public void EVI_Impacto(CBicho pBichoEnv, CBicho pBichoRec, CImpacto pImpacto)
	{
		if(IsOk())
		{
			m_pScore.NotificaImpacto(pBichoEnv, pBichoRec, pImpacto);
		}
	}



    public void EVI_PerdidoAliado(CBicho pBicho, TDescriptorPosicion DPos)
	{
		if(IsOk())
		{
			m_pIntendenciaLocal.EVI_PerdidoAliado(pBicho, DPos);
		}
	}



    /// <summary>
    /// Unlike most hooks, this one and the other score notifications below do not check IsOk; they
    /// call the score object directly.
    /// </summary>
    public void EVI_AlemanHaVistoUnAliado()
	{
		GetScore().NotificaHeVistoAAliado();
	}



	public void EVI_CargaDePartidaRealizada()
	{
		GetScore().NotificaSeHaCargadoPartida();
	}

	/// <summary>
	/// Also skips the IsOk check and goes straight to the collectible manager.
	/// </summary>
	public void EVI_ChichinaboConseguido(int Id)
	{
		m_pGestorChichinabos.NotificaChichinaboConseguido(Id);
	}

    /// <summary>
    /// Passes one destroyed creature to five subsystems in turn: rules, mission end, score, local
    /// logic and the creature lists.
    /// </summary>
    public void EVI_BichoDestruido(CBicho pBicho)
	{
		if(IsOk())
		{
			m_pReglas.NotificaBichoDestruido(pBicho);
			m_pFinalMision.NotificaBichoDestruido(pBicho);
			m_pScore.NotificaBichoDestruido(pBicho);
			m_pIntendenciaLocal.NotificaBichoDestruido(pBicho);
			m_pListasBichos.NotificaBichoDestruido(pBicho);
		}
	}




    public void EVI_BichoCogido(CBicho pBichoContenido, CBicho pBichoContenedor)
	{
		if(IsOk())
		{
			m_pReglas.NotificaBichoCogido(pBichoContenido, pBichoContenedor);
			m_pIntendenciaLocal.NotificaBichoCogido(pBichoContenido, pBichoContenedor);
		}
	}




    public void EVI_BichoSoltado(CBicho pBichoDesContenido, CBicho pBichoContenedor)
	{
		if(IsOk())
		{
			m_pReglas.NotificaBichoSoltado(pBichoDesContenido, pBichoContenedor);
		}
	}



    public void EVI_AliadoHaVisitadoEscenario(int iIndEscenario)
	{
		GetScore().NotificaEscenarioVisitado(iIndEscenario);
	}




    /// <summary>
    /// Returns false when not initialised; otherwise it returns the notifier's answer for that
    /// event code.
    /// </summary>
    public bool LanzarEvento(uint fli)
	{
		bool bRes = false;
		if(IsOk())
		{
			bRes = m_pNotificador.LanzarEvento(fli);
		}
		return bRes;
	}




    /// <summary>
    /// The first Run after Init runs AntesPrimerRun once. Because m_bHechoPrimerRun is saved, a
    /// loaded game does not repeat that pass.
    /// </summary>
    public void Run()
	{
		if(IsOk())
		{
			if(!m_bHechoPrimerRun)
			{
				AntesPrimerRun();
			}

			m_pScore.Run();
            m_pFinalMision.Run();
			m_pReglas.Run();
			m_pGestorAlarmas.Run();
			m_pIntendenciaLocal.Run();
			
			//Notificador
			m_pNotificador.Run();				//El notificador va después de las reglas, pues quizá esreglas hayan cambiado condiciones que los scriptsneceiten y con el notificador al final la cosa va a false
		}
	}




    /// <summary>
    /// Draws only the local mission layer, and only once Init has succeeded and a local object
    /// exists.
    /// </summary>
    public void Draw(CRenderContext prc)
	{
		if(IsOk() && m_pIntendenciaLocal!=null)
		{
			m_pIntendenciaLocal.Draw(prc);
		}
	}
	
	//-----------------

    public CRuta GetRuta(string NombreRuta)
	{
		return m_BancoRutas.GetRuta(NombreRuta);
	}




    public CIntFlags GetFlags()
	{
		return m_pFlags;
	}

	public CIntZonas GetZonas()
	{
		return m_pZonas;
	}
	

	public CIntGestorAlarmas GetGestorAlarmas()
	{
		return m_pGestorAlarmas;
	}
	
	/// <summary>
	/// Does not check IsOk, so it relies on the local object created by Init or by loading.
	/// </summary>
	public bool EsSectorHuidaAhora(TSector pSector)
	{
		return m_pIntendenciaLocal.EsSectorHuidaAhora(pSector);
	}	

	public bool DeboDarAlarmaAlVerAliado()
	{
		return m_bDarAlarmaAlVerAliado;
	}

	public bool HayEventoCheatFinal()
	{
		return m_bHayEventoCheatFinal;
	}

	public uint GetEventoCheatFinal()
	{
		return m_uEventoCheatFinal;
	}
	
	//Condiciones externas
	public bool IsTrueCondicion(uint uId)
	{
		bool bRes = false;
		if(IsOk())
			bRes = m_pCondExternas.IsTrueCondicion(uId);
		return bRes;
	}
	
	/// <summary>
	/// Returns uint.MaxValue as the "no id" value when the coordinator is not initialised.
	/// </summary>
	public uint GetIdCondicion(string pszLit)
	{
		uint uId = uint.MaxValue;
		if(IsOk())
			uId = m_pCondExternas.GetIdCondicion(pszLit);
		return uId;
	}



    public CModoDemo GetModoDemo()
	{
		return m_ModoDemo;
	}
    public CFinalMision GetFinalMision()
	{
		return m_pFinalMision;
	}
    public CScore GetScore()
	{
		return m_pScore;
	}
    public CIntInfoJug GetInfoJug()
	{
		return m_pInfoJug;
	}
    public CZonasVisParaPlayer GetZonasVisParaPlayer()
	{
		return m_pZonasVisParaPlayer;
	}
    public CListaReglas GetListaReglas()
	{
		return m_pReglas;
	}
    public CIntendenciaLocal GetIntendenciaLocal()
	{
		return m_pIntendenciaLocal;
	}



    /// <summary>
    /// Walks the interlude list and acts on the first entry whose event code matches, then stops
    /// looking. For that entry it switches the desktop to the single-view format, moves the
    /// selected world viewer to the stored scenario and camera, and asks the application to play
    /// the interlude file at the stored window position.
    /// </summary>
    public void interludios_notif_ev(uint _ev)
	{
		 bool b_ya_se_ha_el_evento = false;

		 m_TEvInterludio_Iter.Set(m_evsinterludio, true);
		 while(!b_ya_se_ha_el_evento && !m_TEvInterludio_Iter.IsAtEnd)
		 {
			 CIntendencia.TEvInterludio evitl = (CIntendencia.TEvInterludio)m_TEvInterludio_Iter;
			 if(_ev == evitl.ev)
			 {
				 CVentanaVisorMundo pvisorsel;

				 b_ya_se_ha_el_evento = true;

				 // The selected viewer is fetched before the desktop format changes, and that same
				 // viewer is the one repositioned.
				 pvisorsel = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
				       
				 Globals.g_pJuego.GetGestorVentanasVisor().SetFormatoEscritorio(CGestorVentanasVisor.FORMATO_UNO_0, true);
				 
				pvisorsel.SetEscenario(evitl.iscn, evitl.vpos, evitl.icamara, evitl.fangincl, evitl.fangcamara, evitl.fzoom);
				
				Globals.g_pGestorAplicacion.PeticionInterludio(evitl.szitlfile, evitl.vwndpos);
			 }
			 m_TEvInterludio_Iter++;
		 }
		 // Releases the shared iterator so that LiberaVars can rebind it later.
		 m_TEvInterludio_Iter.End();
	}


    public CIntCondExternas GetCondExternas()
	{
		return m_pCondExternas;
	}
	
	public CGestorChichinabos GetGestorChichinabos()
	{
		return m_pGestorChichinabos;
	}
	
	public CListasBichos GetListasBichos()
	{
		return m_pListasBichos;
	}

    public CIntVariables GetVariables()
    {
        return m_pVariables;
    }

    //-----------------
    
    public int Serialise(ISavRW _pRW)
	{
		m_bOk = _pRW.savType(m_bOk);
		m_bHechoPrimerRun = _pRW.savType(m_bHechoPrimerRun);
		m_bDarAlarmaAlVerAliado = _pRW.savType(m_bDarAlarmaAlVerAliado);

		m_bHayEventoCheatFinal = _pRW.savType(m_bHayEventoCheatFinal);
		m_uEventoCheatFinal = _pRW.savType(m_uEventoCheatFinal);

		m_ModoDemo.Serialise(_pRW);
		
		m_BancoRutas.Serialise(_pRW);

		_pRW.SavSerialiseList<TEvInterludio>(m_evsinterludio);

		miSav(_pRW);

		return 0;
	}

	//Miembros privados
	
	
	private void AntesPrimerRun()
	{
		m_pListasBichos.AntesPrimerRun();
		m_pReglas.AntesPrimerRun();
		m_pFinalMision.AntesPrimerRun();
		m_pIntendenciaLocal.AntesPrimerRun();
		m_pGestorAlarmas.AntesPrimerRun();
		m_pGestorChichinabos.AntesPrimerRun();
		
		m_bHechoPrimerRun = true;
	}
	
    /// <summary>
    /// Maps a local id to its subclass. Any id not listed falls back to the plain
    /// CIntendenciaLocal. It returns 0 when an object was created.
    /// </summary>
    private int CrearIntendenciaLocal(uint uIdInt)
	{
		m_pIntendenciaLocal = null;
		
		int iRes = 1;
		
		switch((Local)uIdInt)
		{
		    case Local.IL_BU: m_pIntendenciaLocal = new CIntendencia_BU(); break;
		    case Local.IL_CZ: m_pIntendenciaLocal = new CIntendencia_CZ(); break;
		    case Local.IL_HL: m_pIntendenciaLocal = new CIntendencia_HL(); break;
		    case Local.IL_IS: m_pIntendenciaLocal = new CIntendencia_IS(); break;
		    case Local.IL_KW: m_pIntendenciaLocal = new CIntendencia_KW(); break;
		    case Local.IL_PA: m_pIntendenciaLocal = new CIntendencia_PA(); break;
		    case Local.IL_PT: m_pIntendenciaLocal = new CIntendencia_PT(); break;
		    case Local.IL_RY: m_pIntendenciaLocal = new CIntendencia_RY(); break;
		    case Local.IL_SB: m_pIntendenciaLocal = new CIntendencia_SB(); break;
		    case Local.IL_SB_NOCTURNA: m_pIntendenciaLocal = new CIntendencia_SBnoc(); break;
		    case Local.IL_SH: m_pIntendenciaLocal = new CIntendencia_SH(); break;
		    case Local.IL_ECL: m_pIntendenciaLocal = new CIntendencia_ECL(); break;
		    case Local.IL_TU02: m_pIntendenciaLocal = new CIntendencia_TU02(); break;
		    case Local.IL_NINGUNA: m_pIntendenciaLocal = new CIntendenciaLocal(); break;
		    case Local.IL_VERSUS: m_pIntendenciaLocal = new CIntendencia_Versus(); break;
		    case Local.IL_TU05: m_pIntendenciaLocal = new CIntendencia_TU05(); break;
		    case Local.IL_ITK: m_pIntendenciaLocal = new CIntendencia_ITK(); break;

            default: m_pIntendenciaLocal = new CIntendenciaLocal(); uIdInt = this.m_pIntendenciaLocal.GetId(); break;
		}

		if(m_pIntendenciaLocal!=null) iRes = 0;

		return iRes;
	}
	
	/// <summary>
	/// Each subsystem is passed by ref, so loading can replace the instance held in the field.
	/// </summary>
	private int miSav(ISavRW _pRW)
	{
		_pRW.savSerialiseInstance<CNotificador>(ref m_pNotificador);
		_pRW.savSerialiseInstance<CIntZonas>(ref m_pZonas);
		_pRW.savSerialiseInstance<CScore>(ref m_pScore);
		_pRW.savSerialiseInstance<CListasBichos>(ref m_pListasBichos);
		_pRW.savSerialiseInstance<CListaReglas>(ref m_pReglas);
		_pRW.savSerialiseInstance<CIntFlags>(ref m_pFlags);
		_pRW.savSerialiseInstance<CIntVariables>(ref m_pVariables);
		_pRW.savSerialiseInstance<CFinalMision>(ref m_pFinalMision);
		_pRW.savSerialiseInstance<CIntInfoJug>(ref m_pInfoJug);
		_pRW.savSerialiseInstance<CZonasVisParaPlayer>(ref m_pZonasVisParaPlayer);
		_pRW.savSerialiseInstance<CIntGestorAlarmas>(ref m_pGestorAlarmas);
		_pRW.savSerialiseInstance<CIntCondExternas>(ref m_pCondExternas);
		_pRW.savSerialiseInstance<CGZonasReact>(ref m_pGZonasReact);
		_pRW.savSerialiseInstance<CGestorChichinabos>(ref m_pGestorChichinabos);
		
		// When writing, the local object's id is stored ahead of its data. On reading, that id is
		// needed first to rebuild the right subclass before its data can be read into it.
		if(_pRW.IsWriting())
		{
			_pRW.savType(m_pIntendenciaLocal.GetId());

			m_pIntendenciaLocal.Serialise(_pRW);
		}
		else
		{
			// On load, the stored id is taken from the call's result; 0u only supplies the value
			// type.
			uint uIdInt = _pRW.savType(0u);
			
			m_pIntendenciaLocal = null;
			CrearIntendenciaLocal(uIdInt);
			
			m_pIntendenciaLocal.Serialise(_pRW);
		}
		
		
		return 0;
	}
	
	

	
	
    /// <summary>
    /// Drops the subsystem references and resets the run flag, the alarm option and the cheat-event
    /// state. The cheat event code defaults to the code built from four '-' characters.
    /// </summary>
    private void BorraVars()
	{
		//Instancias dinámicas
		m_pIntendenciaLocal = null;
		m_pZonas = null;
		
		m_pFinalMision = null;
		m_pReglas = null;
		m_pFlags = null;
		m_pVariables = null;
		m_pInfoJug = null;
		m_pGestorAlarmas = null;
		m_pCondExternas = null;
        m_pGZonasReact = null;
        m_pGestorChichinabos = null;
	    m_pListasBichos = null;

		
		m_bHechoPrimerRun = false;

		m_bDarAlarmaAlVerAliado = false;

		m_bHayEventoCheatFinal = false;
		m_uEventoCheatFinal = Base.STR2FLI('-', '-', '-', '-');
	}
	
    /// <summary>
    /// Drops every subsystem reference, ends the demo mode and the route bank, and empties the
    /// interlude list.
    /// </summary>
    private void LiberaVars()
	{

		//Notificador
		m_pNotificador = null;

        //Eventos
        m_ModoDemo.End();
        m_pReglas = null;
		m_pFinalMision = null;
		m_pFlags = null;
		m_pVariables = null;
		m_BancoRutas.End();
		
		//Evs interludio
		m_TEvInterludio_Iter.Set(m_evsinterludio, true);
					
		// The loop has no explicit step; it relies on BorraAct removing the current entry and
		// moving the iterator on until it reaches the end.
		while(!m_TEvInterludio_Iter.IsAtEnd)
		{			
			CIntendencia.TEvInterludio pevitl = (CIntendencia.TEvInterludio)m_TEvInterludio_Iter;

            m_TEvInterludio_Iter.BorraAct();
		}
		
		m_TEvInterludio_Iter.End();
		
		//Sist. Información
        m_pIntendenciaLocal = null;
		
		//Otros
		m_pZonas = null;
		m_pScore = null;
		m_pInfoJug = null;
		m_pZonasVisParaPlayer = null;
		m_pGestorAlarmas = null;
		m_pCondExternas = null;
		m_pGZonasReact = null;
		m_pGestorChichinabos = null;
		m_pListasBichos = null;
	}





    /// <summary>
    /// Builds one TEvInterludio for each indexed entry in the section. When the section is null
    /// there are no events and the result is true. Missing optional keys keep their defaults: zero
    /// for the camera, angles and zoom, and "" for the file. Reading stops, and false is returned,
    /// as soon as InsUltimo fails.
    /// </summary>
    private bool init_eventos_interludio(CMsb _pevsitl)
	{
		bool b_okloop = true;
		if(_pevsitl!=null)
		{
			uint uNumEvs = (uint)_pevsitl.GetNumIndexed();
			uint u;
			
			for(u=0; b_okloop && u<uNumEvs; ++u)
			{
				CMsb pevsitl_cur = _pevsitl.GetByIndex((int)u);
				CIntendencia.TEvInterludio pevitl_cur;
				
				pevitl_cur = (new CIntendencia.TEvInterludio());
				if(pevitl_cur!=null)
				{
					pevsitl_cur.FindKeyedVector3("POS_CAMARA", ref pevitl_cur.vpos);
				    pevsitl_cur.FindKeyedVectorI2("POS_VENTANA", ref pevitl_cur.vwndpos);
				    pevitl_cur.szitlfile = pevsitl_cur.FindKeyedStr("FICHERO_INTERLUDIO", "");
					// EVENTO is converted with Str2Fli in the same way as the cheat event.
					// ESCENARIO is resolved to the world's visual scenario index by name.
					pevitl_cur.ev = Base.Str2Fli(pevsitl_cur.FindKey("EVENTO").GetStr());
					pevitl_cur.iscn = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pevsitl_cur.FindKey("ESCENARIO").GetStr());
					
					pevitl_cur.icamara = pevsitl_cur.FindKeyedInt("CAMARA", 0);
					
					pevitl_cur.fangcamara = pevsitl_cur.FindKeyedFloat("ANGULO_CAMARA", 0.0f);
					pevitl_cur.fangincl = pevsitl_cur.FindKeyedFloat("ANGULO_INCLINACION", 0.0f);
					pevitl_cur.fzoom = pevsitl_cur.FindKeyedFloat("ZOOM", 0.0f);
								        
					b_okloop = m_evsinterludio.InsUltimo(pevitl_cur);
				}
			}
		}
		
		return b_okloop;
	}






    /// <summary>
    /// Each indexed entry holds three positional items: item 0 is the sector description, item 1
    /// the action and item 2 the sector flag name. For example, an entry holding a sector,
    /// "activar" and a flag name calls ActivaFlags on that sector, because the action is compared
    /// without regard to case. Any action other than ACTIVAR or DESACTIVAR changes nothing. A null
    /// or empty section returns 0, and the loop stops at the first nonzero result.
    /// </summary>
    private int Init_CambiosInicialesSectores(CMsb pMsb)
    {
        int iRes = 0;
        if (pMsb != null)
        {


            if (pMsb.GetNumIndexed() > 0)
            {
                for (int i = 0; i < pMsb.GetNumIndexed() && iRes == 0; ++i)
                {
                    CMsb pMsbPutoSector = pMsb.GetByIndex(i);

                    if (iRes == 0)
                    {
                        uint uFlag = TSector.GetFlagSectorPorNombre(pMsbPutoSector.GetByIndex(2).GetStr(), true, ref iRes);

                        TSector pSector = null;
                        iRes = InitFunciones.Init_Sector_Limpia(pMsbPutoSector.GetByIndex(0), ref pSector);

                        if (iRes == 0)
                        {
                            string pszAccion = pMsbPutoSector.GetByIndex(1).GetStr();

                            if (Base.EqualStringNoCase(pszAccion, "DESACTIVAR")) Globals.g_pMundo.GetCambiaSectores().DesactivaFlags(pSector, uFlag);
                            if (Base.EqualStringNoCase(pszAccion, "ACTIVAR")) Globals.g_pMundo.GetCambiaSectores().ActivaFlags(pSector, uFlag);
                        }
                    }
                }
            }



        }
        return iRes;
    }



    private CNotificador GetNotificador()
	{
		return m_pNotificador;
	}


	//Variables miembro
	private bool m_bOk;
	/// <summary>
	/// Saved with the rest of the state so that AntesPrimerRun runs once per mission, not once per
	/// load.
	/// </summary>
	private bool m_bHechoPrimerRun;
	private bool m_bDarAlarmaAlVerAliado;

	private bool m_bHayEventoCheatFinal;
	/// <summary>
	/// Meaningful only while m_bHayEventoCheatFinal is true.
	/// </summary>
	private uint m_uEventoCheatFinal;

	
	//Instancias dinámicas
	private CNotificador m_pNotificador;
	private CFinalMision m_pFinalMision;
	private CScore m_pScore;
	private CListaReglas m_pReglas;
	private CGZonasReact m_pGZonasReact;

	private CIntFlags m_pFlags;
    private CIntVariables m_pVariables;
    
    
    private CIntendenciaLocal m_pIntendenciaLocal;
	private CIntZonas m_pZonas;
	private CIntInfoJug m_pInfoJug;
	private CZonasVisParaPlayer m_pZonasVisParaPlayer;
	private CIntGestorAlarmas m_pGestorAlarmas;
	private CIntCondExternas m_pCondExternas;
	private CGestorChichinabos m_pGestorChichinabos;
	private CListasBichos m_pListasBichos;

	/// <summary>
	/// Created with the object rather than in Init, so Init and End never replace it; LiberaVars
	/// only calls End on it.
	/// </summary>
	private CModoDemo m_ModoDemo = new CModoDemo();
	
	private CBancoRutas m_BancoRutas = new CBancoRutas();

	//EV Interludios
	private CLinkedList<TEvInterludio> m_evsinterludio = new CLinkedList<TEvInterludio>();
	/// <summary>
	/// A single iterator shared by interludios_notif_ev and LiberaVars. Each rebinds it with Set
	/// and releases it with End.
	/// </summary>
	private CLinkedListIterator<TEvInterludio> m_TEvInterludio_Iter = new CLinkedListIterator<TEvInterludio>();
}
