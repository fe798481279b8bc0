public partial class CAliadoScript : CCompor
{
	// Estados de script comunes
////////////////////////
// Estado STS_EJECUTANDO_LINEAS_SCRIPT

	void Run_STS_EJECUTANDO_LINEAS_SCRIPT()
	{
		Pri_InterpretaLineaActualDeScript();
	}
	
////////////////////////
// Estado STS_ESPERANDO

	void PonEnEstado_STS_ESPERANDO(int nTiempo)
	{
		SetEstadoSc(TEstadoScript.STS_ESPERANDO);
		// Se cachea todos los ciclos para tener ordenados a los peatones saltarines gilipollas.
		Pri_ActivaCache(true);
		m_pBicho.SetApartable(false);
		m_nTimer_STS_ESPERANDO = nTiempo;
	}
	/// <summary>
	/// Runs the wait countdown and, separately, the prayer sound timer. A nTiempo of -1 makes the
	/// wait open-ended, because the countdown is skipped. With nTiempo 2 the counter goes 2, 1, 0,
	/// and FinDeEstado is called on the third tick.
	/// </summary>
	void Run_STS_ESPERANDO()
	{
		if (m_nTimer_STS_ESPERANDO != -1)
		{
			if (m_nTimer_STS_ESPERANDO == 0)
			{
				FinDeEstado();
			}
			// The decrement also runs after FinDeEstado and takes 0 to -1, which stops any further
			// countdown just as an open-ended wait does.
			m_nTimer_STS_ESPERANDO--;
		}
		if (m_bComienzaRezando)
		{
			// The prayer sound can only play while bit 2048 of the cursor flags is set. Otherwise
			// the prayer timer keeps its current value.
			if(m_pBicho.GetFlagsCursor().IsSet(2048u))
			{
				if (m_nTimerLamaRezo>0)
				{
					m_nTimerLamaRezo--;
				}
				else
				{
					Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESAEspecial(m_pBicho,TTiposSonidosEspeciales.TS_LAMA_REZA);
					// Reloading the timer with 200 after playing makes the sound repeat once every
					// 201 ticks while the flag stays set.
					m_nTimerLamaRezo = 200;
				}
			}

		}
	}
	
////////////////////////
// Estado STS_YENDO_A_POSICION

	void PonEnEstado_STS_YENDO_A_POSICION(TDescriptorPosicion pDescPos, bool bCorriendo, bool bSLOW, CGestorEstadosLogicos.TEstadoLogico EstadoLogico, TAngulo Angulo)
	{
		// The angle is stored and its flag raised before delegating, so SubRun_SSTS_YAP_YENDO
		// turns to this angle on arrival instead of ending the state.
		m_Angulo_STS_YENDO_A_POSICION.CopyFrom(Angulo);
		m_bAnguloDefinido_STS_YENDO_A_POSICION = true;
		PonEnEstado_STS_YENDO_A_POSICION(pDescPos, bCorriendo, bSLOW, EstadoLogico);
	}
	void PonEnEstado_STS_YENDO_A_POSICION(TDescriptorPosicion pDescPos, bool bCorriendo, bool bSLOW, CGestorEstadosLogicos.TEstadoLogico EstadoLogico)
	{
		SetEstadoSc(TEstadoScript.STS_YENDO_A_POSICION);
		Pri_ActivaCache(false);
		// Running is only kept in the EL_NORMAL logical state. A request to run in any other
		// logical state becomes a walk.
		bCorriendo = bCorriendo && (EstadoLogico == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
		PonEnSubEstado_SSTS_YAP_YENDO(pDescPos, bCorriendo,bSLOW, EstadoLogico);
	}
	void PonEnSubEstado_SSTS_YAP_YENDO(TDescriptorPosicion pDescPos, bool bCorriendo, bool bSLOW, CGestorEstadosLogicos.TEstadoLogico EstadoLogico)
	{
		SetSubEstadoSc(TSubEstadoScript.SSTS_YAP_YENDO);
		// If the movement manager refuses the destination, the script moves to
		// STI_ESPERANDO_VOLVER_SCRIPT rather than ending the state.
		if(m_pGMov.VeAPunto(pDescPos, GetVel(bCorriendo,bSLOW), bCorriendo, EstadoLogico, false, GetTipoMovilidad(), GetFlagsMovimiento()) != Base.RET_OK)
		{
			PonEnEstado_STI_ESPERANDO_VOLVER_SCRIPT();
		}
	}
	void PonEnSubEstado_SSTS_YAP_GIRANDO()
	{
		SetSubEstadoSc(TSubEstadoScript.SSTS_YAP_GIRANDO);
		// Turns to the angle stored by the angled overload of PonEnEstado_STS_YENDO_A_POSICION.
		m_pGMov.GiraSobreMundo(m_Angulo_STS_YENDO_A_POSICION,TipoGiro.TIPO_GIRO_RAPIDO);
	}
	void Run_STS_YENDO_A_POSICION()
	{
		switch(m_SubEstadoScript)
		{
			case TSubEstadoScript.SSTS_YAP_YENDO:
				SubRun_SSTS_YAP_YENDO();
				break;
			case TSubEstadoScript.SSTS_YAP_GIRANDO:
				SubRun_SSTS_YAP_GIRANDO();
				break;
		}
	}
	/// <summary>
	/// Arrival and failure are handled alike. A failed path still leads to the final turn when an
	/// angle was given, so the character faces the requested way wherever it stopped.
	/// </summary>
	void SubRun_SSTS_YAP_YENDO()
	{
		switch(m_pGMov.GetEstado())
		{
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				if (m_bAnguloDefinido_STS_YENDO_A_POSICION)
				{
					PonEnSubEstado_SSTS_YAP_GIRANDO();	
				}
				else
				{
					FinDeEstado();
				}
				break;
		}
	}
	/// <summary>
	/// The turn ends the state whether it completes or fails. While the turn is running or paused,
	/// the state keeps waiting.
	/// </summary>
	void SubRun_SSTS_YAP_GIRANDO()
	{
		switch(m_pGMov.GetEstado())
		{
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				FinDeEstado();
				break;
		}
	}
	
////////////////////////
// Estado STS_DISPARANDO
	
	void PonEnEstado_STS_DISPARANDO(TDescriptorPosicion DescPos)
	{
		// Both overloads use the same sub-state sequence: optionally draw at a window, face the
		// target, fire, then holster.
		SetEstadoSc(TEstadoScript.STS_DISPARANDO);
		Pri_ActivaCache(false);
		m_DescPos_STS_DISPARANDO.CopyFrom(DescPos);
		// A null target bicho marks a shot at a position only, so SubRun_SSTS_DIS_DISPARANDO sends
		// no impact message.
		m_pBicho_STS_DISPARANDO = null;

		// If the logical state is at a window and the bicho is not already looking out of it, the
		// weapon is drawn first in SSTS_DIS_ASOMANDOSE. Facing the target comes after that.
		if (m_pBicho.GetGEL().CompruebaEstaEnVentana() && !m_pBicho.CompruebaEstaMirandoPorVentana())
		{
			PonEnSubEstado_SSTS_DIS_ASOMANDOSE();
		}
		else
		{
			PonEnSubEstado_SSTS_DIS_ENCARANDO();
		}
	}
	void PonEnEstado_STS_DISPARANDO(CBicho pBicho)
	{
		SetEstadoSc(TEstadoScript.STS_DISPARANDO);
		Pri_ActivaCache(false);
		m_pBicho_STS_DISPARANDO = pBicho;
		// The target's position is copied at this moment, so facing and firing aim at this
		// snapshot.
		m_DescPos_STS_DISPARANDO.CopyFrom(pBicho.GetpDescPos());

		if (m_pBicho.GetGEL().CompruebaEstaEnVentana() && !m_pBicho.CompruebaEstaMirandoPorVentana())
		{
			PonEnSubEstado_SSTS_DIS_ASOMANDOSE();
		}
		else
		{
			PonEnSubEstado_SSTS_DIS_ENCARANDO();
		}
	}
	
	void PonEnSubEstado_SSTS_DIS_ASOMANDOSE()
	{
		SetSubEstadoSc(TSubEstadoScript.SSTS_DIS_ASOMANDOSE);
		if (m_pDisparador != null)
		{
			m_pDisparador.DesenfundaArma();
		}
	}
	void PonEnSubEstado_SSTS_DIS_ENCARANDO()
	{
		SetSubEstadoSc(TSubEstadoScript.SSTS_DIS_ENCARANDO);
		if (m_pVigilador != null)
		{
			// Fixes the gaze on the stored target position, using flags 73.
			m_pVigilador.FijaVistaEnPunto(m_DescPos_STS_DISPARANDO,73u);
		}
	}
	void PonEnSubEstado_SSTS_DIS_DISPARANDO()
	{
		SetSubEstadoSc(TSubEstadoScript.SSTS_DIS_DISPARANDO);
		if (m_pDisparador != null)
		{
			// If DesenfundaArmaSiNecesario returns false, the blank shot is fired at once. If it
			// returns true, SubRun_SSTS_DIS_DISPARANDO fires once the disparador reports that the
			// draw has finished.
			if (!m_pDisparador.DesenfundaArmaSiNecesario())
			{
				m_pDisparador.DisparoFogueo(m_DescPos_STS_DISPARANDO );
			}
		}
	}
	void PonEnSubEstado_SSTS_DIS_ENFUNDANDO()
	{
		SetSubEstadoSc(TSubEstadoScript.SSTS_DIS_ENFUNDANDO);
		if (m_pDisparador != null)
		{
			m_pDisparador.EnfundaArmaConAnimacion();
		}
	}
	
	/// <summary>
	/// Each sub-state advances only from its matching SubRun method, so there is at most one
	/// transition per tick.
	/// </summary>
	void Run_STS_DISPARANDO()
	{
		switch(m_SubEstadoScript)
		{
			case TSubEstadoScript.SSTS_DIS_ASOMANDOSE:
				SubRun_SSTS_DIS_ASOMANDOSE();
				break;

			case TSubEstadoScript.SSTS_DIS_ENCARANDO:
				SubRun_SSTS_DIS_ENCARANDO();
				break;
			
			case TSubEstadoScript.SSTS_DIS_DISPARANDO:
				SubRun_SSTS_DIS_DISPARANDO();
				break;
			
			case TSubEstadoScript.SSTS_DIS_ENFUNDANDO:
				SubRun_SSTS_DIS_ENFUNDANDO();
				break;
		}
	}
	
	void SubRun_SSTS_DIS_ASOMANDOSE()
	{
		if (m_pDisparador != null)
		{
			switch(m_pDisparador.GetEstado())
			{
				// The sub-state moves on only when the disparador reports that the draw is
				// complete. Any other disparador state leaves it here.
				case CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA:
					break;
				case CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA:
					PonEnSubEstado_SSTS_DIS_ENCARANDO();
					break;
			}
		}
	}
	
	void SubRun_SSTS_DIS_ENCARANDO()
	{
		if (m_pVigilador != null)
		{
			switch(m_pVigilador.GetEstadoPublico())
			{
				// Facing does not need to succeed. A failed gaze still goes on to fire.
				case CVigilador.TEstadoPublico.STP_CUMPLIDO:
				case CVigilador.TEstadoPublico.STP_FALLADO:
					PonEnSubEstado_SSTS_DIS_DISPARANDO();
					break;
			}
		}
	} 
	
	void SubRun_SSTS_DIS_DISPARANDO()
	{
		if (m_pDisparador != null)
		{
			switch(m_pDisparador.GetEstado())
			{
				case CGestorDisparador.TEstado.ST_EJECUTANDO:
				case CGestorDisparador.TEstado.ST_EJEC_ENFUNDA:
				case CGestorDisparador.TEstado.ST_CUMP_ENFUNDA:
				case CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA:
					break;
				// Fires the deferred shot from PonEnSubEstado_SSTS_DIS_DISPARANDO once the weapon
				// has been drawn.
				case CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA:
					m_pDisparador.DisparoFogueo(m_DescPos_STS_DISPARANDO );
					break;
				case CGestorDisparador.TEstado.ST_CUMPLIDO:
				
					// Mandamos Impacto si es necesario
					if (m_pBicho_STS_DISPARANDO != null)
					{
						// Only a shot at a bicho produces an impact. It is an IMPACTO_SALVAJE
						// impact whose origin is this bicho's position, sent as
						// MSG_ERES_IMPACTADO.
						CImpacto Impacto = new CImpacto();
						Impacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
						
						TMsgImpacto Msg = new TMsgImpacto();
						Msg.pBicho = m_pBicho;
						Msg.pImpacto = Impacto;
						Msg.DescPosOrigen.CopyFrom(m_pBicho.GetpDescPos());
						
						m_pBicho_STS_DISPARANDO.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, Msg);
					}
					// Holstering follows a completed shot whether the target was a bicho or a
					// position.
					PonEnSubEstado_SSTS_DIS_ENFUNDANDO();
					break;
			}
			
		}
	}
	
	void SubRun_SSTS_DIS_ENFUNDANDO()
	{
		if (m_pDisparador != null)
		{
			switch(m_pDisparador.GetEstado())
			{
				case CGestorDisparador.TEstado.ST_EJEC_ENFUNDA:
					break;
				case CGestorDisparador.TEstado.ST_CUMP_ENFUNDA:
					// The firing state ends only after the holster animation reports completion.
					FinDeEstado();
					break;
			}
		}
	}
	
////////////////////////
// Estado STS_SIGUIENDO_RUTA

	void PonEnEstado_STS_SIGUIENDO_RUTA(CRuta pRuta)
	{
		SetEstadoSc(TEstadoScript.STS_SIGUIENDO_RUTA);
		Pri_ActivaCache(false);
		// The route must be installed with CambiaARutaConcreta before SigueRuta starts following
		// it.
		m_pGMov.CambiaARutaConcreta(pRuta);
		m_pGMov.SigueRuta();
	}
	void Run_STS_SIGUIENDO_RUTA()
	{
		// Completion and failure both end the state. While the route is running or paused, the
		// state keeps waiting.
		switch(m_pGMov.GetEstado())
		{
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				FinDeEstado();
				break;
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				FinDeEstado();
				break;
		}
	}
////////////////////////
// Estado STS_CAMBIANDO_DE_ESTADO_LOGICO
	void PonEnEstado_STS_CAMBIANDO_DE_ESTADO_LOGICO(CGestorEstadosLogicos.TEstadoLogico EstadoLogico)
	{
		SetEstadoSc(TEstadoScript.STS_CAMBIANDO_DE_ESTADO_LOGICO);
		Pri_ActivaCache(false);
		// Movement is stopped first. Then the posture for the new logical state is requested with
		// no transfer bicho.
		m_pGMov.Para();
		m_pGMov.CambiaPostura(EstadoLogico, null);
		// Bit 8192 of the general flags marks a posture change in progress.
		m_InfoAliado.FlagsGenerales.Set(8192u);
	}
	
	/// <summary>
	/// While TestEstaCambiandoDePostura is true the bit is set again each tick. The state ends on
	/// the first tick where the change is over and the bit has been cleared.
	/// </summary>
	void Run_STS_CAMBIANDO_DE_ESTADO_LOGICO()
	{
		if (m_pGMov.TestEstaCambiandoDePostura())
		{
			m_InfoAliado.FlagsGenerales.Set(8192u);
		}
		if (!m_InfoAliado.FlagsGenerales.IsSet(8192u))
		{
			FinDeEstado();
		}
	}
////////////////////////
// Estado STS_ANGULANDOSE
	void PonEnEstado_STS_ANGULANDOSE(TAngulo Angulo)
	{
		SetEstadoSc(TEstadoScript.STS_ANGULANDOSE);
		Pri_ActivaCache(false);
		// Current movement is stopped before the turn, so the manager state that
		// Run_STS_ANGULANDOSE checks belongs to this turn.
		m_pGMov.Para();
		m_pGMov.GiraSobreMundo(Angulo, TipoGiro.TIPO_GIRO_RAPIDO);
	}
	
	void Run_STS_ANGULANDOSE()
	{
		switch(m_pGMov.GetEstado())
		{
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				FinDeEstado();
				break;
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				FinDeEstado();
				break;
		}
	}

////////////////////////
// Estado STS_APOSTANDOSE
	void PonEnEstado_STS_APOSTANDOSE(CBicho pBichoTransfer, CGestorEstadosLogicos.TEstadoLogico EstadoLogico)
	{
		SetEstadoSc(TEstadoScript.STS_APOSTANDOSE);
		// The cache is enabled here, as in STS_ESPERANDO and STS_VIGILANDO_ZONA, while the other
		// movement states disable it.
		Pri_ActivaCache(true);
		// The transfer bicho serves all three sub-states. It gives the destination, the point to
		// face and the partner for the posture change.
		m_pBichoTransfer_STS_APOSTANDOSE = pBichoTransfer;
		m_EstadoLogico_STS_APOSTANDOSE = EstadoLogico;
		PonEnSubEstado_SSTS_APO_YENDO_A_VENTANA();
	}
	
	void PonEnSubEstado_SSTS_APO_YENDO_A_VENTANA()
	{
		SetSubEstadoSc(TSubEstadoScript.SSTS_APO_YENDO_A_VENTANA);
		if (m_pBichoTransfer_STS_APOSTANDOSE != null)
		{
			// The destination is built in a reused field from the transfer bicho's current
			// position and sector.
			PonEnSubEstado_SSTS_APO_YENDO_A_VENTANA_PosicionTransfer.Posicion = m_pBichoTransfer_STS_APOSTANDOSE.GetPos();
			PonEnSubEstado_SSTS_APO_YENDO_A_VENTANA_PosicionTransfer.pSector = m_pBichoTransfer_STS_APOSTANDOSE.GetSector();

			bool bCorriendo = true;
			
			// The approach always runs, in EL_NORMAL, with TMOV_ALEMAN mobility and movement flags
			// 75. The requested logical state is applied only later, by CambiaPostura.
			if(m_pGMov.VeAPunto(PonEnSubEstado_SSTS_APO_YENDO_A_VENTANA_PosicionTransfer, GetVel(bCorriendo, false), bCorriendo, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, false, TTipoMovilidad.TMOV_ALEMAN, 75u) != Base.RET_OK)
			{
				// A refused path aborts entering the state, but the SetApartable call below still
				// runs afterwards.
				AbortaPonEnEstado();
			}
			
			m_pBicho.SetApartable(false);
		}
		else
		{
			// Without a transfer bicho there is no destination, so entering the state is aborted.
			AbortaPonEnEstado();
		}
	}
	
	void PonEnSubEstado_SSTS_APO_ENCARANDOSE()
	{
		SetSubEstadoSc(TSubEstadoScript.SSTS_APO_ENCARANDOSE);
		if (m_pVigilador != null)
		{
			// Fixes the gaze on the transfer bicho's position, with no flags.
			m_pVigilador.FijaVistaEnPunto(m_pBichoTransfer_STS_APOSTANDOSE.GetpDescPos(),0);
		}
		m_pBicho.SetApartable(false);
	}
	
	void PonEnSubEstado_SSTS_APO_APOSTANDOSE()
	{
		SetSubEstadoSc(TSubEstadoScript.SSTS_APO_APOSTANDOSE);
		// Applies the requested logical state together with the transfer bicho. Bit 8192 is
		// raised, as in STS_CAMBIANDO_DE_ESTADO_LOGICO.
		m_pGMov.CambiaPostura(m_EstadoLogico_STS_APOSTANDOSE, m_pBichoTransfer_STS_APOSTANDOSE);
		m_InfoAliado.FlagsGenerales.Set(8192u);
		m_pBicho.SetApartable(false);
	}

	void Run_STS_APOSTANDOSE()
	{
		switch(m_SubEstadoScript)
		{
			case TSubEstadoScript.SSTS_APO_YENDO_A_VENTANA:
				SubRun_SSTS_APO_YENDO_A_VENTANA();
				break;

			case TSubEstadoScript.SSTS_APO_ENCARANDOSE:
				SubRun_SSTS_APO_ENCARANDOSE();
				break;
			
			case TSubEstadoScript.SSTS_APO_APOSTANDOSE:
				SubRun_SSTS_APO_APOSTANDOSE();
				break;
		}
	}
	
	void SubRun_SSTS_APO_YENDO_A_VENTANA()
	{
		switch(m_pGMov.GetEstado())
		{
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				PonEnSubEstado_SSTS_APO_ENCARANDOSE();
				break;
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
				break;
			// A failed approach ends the state directly, skipping the facing and posture steps.
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				FinDeEstado();
				break;
		}
	}
	
	void SubRun_SSTS_APO_ENCARANDOSE()
	{
		if (m_pVigilador != null)
		{
			switch(m_pVigilador.GetEstadoPublico())
			{
				case CVigilador.TEstadoPublico.STP_CUMPLIDO:
				// As with firing, the posture change goes ahead whether facing succeeded or
				// failed.
				case CVigilador.TEstadoPublico.STP_FALLADO:
					PonEnSubEstado_SSTS_APO_APOSTANDOSE();
					break;
			}
		}
	} 
	
	void SubRun_SSTS_APO_APOSTANDOSE()
	{
		// Ends once the movement manager reports that no posture change is running. This check
		// does not look at bit 8192.
		if (!m_pGMov.TestEstaCambiandoDePostura())
		{
			FinDeEstado();
		}
	}
////////////////////////
// Estado STS_ENGANCHANDOSE_A_POSICION

	void PonEnEstado_STS_ENGANCHANDOSE_A_POSICION(CPosicion pPosicion)
	{
		SetEstadoSc(TEstadoScript.STS_ENGANCHANDOSE_A_POSICION);
		Pri_ActivaCache(false);
		// If the movement manager cannot hook onto the position, entering the state is aborted.
		if(m_pGMov.EnganchaAPosicion(pPosicion) != Base.RET_OK)
		{
			AbortaPonEnEstado();
		}
	}
	void Run_STS_ENGANCHANDOSE_A_POSICION()
	{
		switch(m_pGMov.GetEstado())
		{
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				// The periscope is activated, at the height given by the logical state manager,
				// only on success. A failure ends the state without it.
				m_pBicho.GetVista().ActivaPeriscopio(m_pBicho.GetGEL().GetAlturaPeriscopio());
				FinDeEstado();
				break;
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				FinDeEstado();
				break;
		}
	}
////////////////////////
// Estado STS_YENDO_ENGANCHANDOSE_A_POSICION
	void PonEnEstado_STS_YENDO_ENGANCHANDOSE_A_POSICION(CPosicion pPosicion, bool bCorriendo, bool bSLOW, CGestorEstadosLogicos.TEstadoLogico EstadoLogico)
	{
		SetEstadoSc(TEstadoScript.STS_YENDO_ENGANCHANDOSE_A_POSICION);
		Pri_ActivaCache(false);
		bCorriendo = bCorriendo && (EstadoLogico == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
		// Walking to the position and hooking onto it are one movement request. Running follows
		// the same EL_NORMAL rule as STS_YENDO_A_POSICION.
		if(m_pGMov.VeYEnganchaAPosicion(pPosicion, GetVel(bCorriendo,bSLOW), bCorriendo, EstadoLogico, GetTipoMovilidad(), GetFlagsMovimiento()) != Base.RET_OK)
		{
			AbortaPonEnEstado();
		}
	}
	
	void Run_STS_YENDO_ENGANCHANDOSE_A_POSICION()
	{
		switch(m_pGMov.GetEstado())
		{
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				// As in Run_STS_ENGANCHANDOSE_A_POSICION, the periscope is turned on only after a
				// successful hook.
				m_pBicho.GetVista().ActivaPeriscopio(m_pBicho.GetGEL().GetAlturaPeriscopio());
				FinDeEstado();
				break;
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				FinDeEstado();
				break;
		}
	}

////////////////////////
// Estado STS_PON_ANIM_COSTUMBRISTA
	void PonEnEstado_STS_PON_ANIM_COSTUMBRISTA()
	{
		SetEstadoSc(TEstadoScript.STS_PON_ANIM_COSTUMBRISTA);
		// m_iContadorEjecucionPAC is the total playing time in ticks. m_iContadorPAC is the number
		// of frames left in the current sequence. Run_STS_PON_ANIM_COSTUMBRISTA counts both down.
		m_iContadorEjecucionPAC = m_pAnimCostumbrista.iTiempoTotal;
		m_pBicho.SetApartable(false);
		PasaEstado_PAC(TSubEstadoScript.SSTS_PAC_INIT);
	}
	
	
	/// <summary>
	/// Both counters are decremented before the sub-state's SubRun method runs. A sequence of N
	/// frames is therefore seen as finished on the Nth tick after it started.
	/// </summary>
	void Run_STS_PON_ANIM_COSTUMBRISTA()
	{
		bool bFinDeEstado = false;
		// Ticks spent in either transition do not use up the total time, so the whole budget goes
		// to the central animations.
		if (m_iContadorEjecucionPAC != 0)
		{
			switch(m_SubEstadoScript)
			{
				case TSubEstadoScript.SSTS_PAC_PONIENDO_TRANSICION1:
					break;
				case TSubEstadoScript.SSTS_PAC_PONIENDO_TRANSICION2:
					break;
				default:
					m_iContadorEjecucionPAC--;
					break;
			} 
		}
		if (m_iContadorPAC != 0)
		{
			m_iContadorPAC--;
		}
		// If the total time runs out in the middle of a sequence, the budget is extended by the
		// frames still left. For example, with 12 frames left the budget becomes 12. Both counters
		// then reach 0 on the same tick, and the closing transition starts or the state ends.
		// Transition 2 is excluded, so it always plays to its end.
		if (m_iContadorEjecucionPAC == 0)
		{
			switch(m_SubEstadoScript)
			{
				case TSubEstadoScript.SSTS_PAC_PONIENDO_TRANSICION2:
					break;
				default:
					if (m_iContadorPAC != 0)
					{
						m_iContadorEjecucionPAC = m_iContadorPAC;
					}
					else
					{
						if (m_pAnimCostumbrista.bHayTran2)
						{
							PasaEstado_PAC(TSubEstadoScript.SSTS_PAC_PONIENDO_TRANSICION2);
						}
						else
						{
							bFinDeEstado = true;
						}
					}
					break;
			} 
		}

		if (bFinDeEstado)
		{
			FinDeEstado();
		}
		else
		{
			switch(m_SubEstadoScript)
			{
				case TSubEstadoScript.SSTS_PAC_PONIENDO_TRANSICION1:
					SubRun_SSTS_PAC_PONIENDO_TRANSICION1();
					break;
				case TSubEstadoScript.SSTS_PAC_PONIENDO_TRANSICION2:
					SubRun_SSTS_PAC_PONIENDO_TRANSICION2();
					break;
				case TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION1:
					SubRun_SSTS_PAC_PONIENDO_ANIMACION1();
					break;
				case TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION2:
					SubRun_SSTS_PAC_PONIENDO_ANIMACION2();
					break;
			}
		}
	}
	
	/// <summary>
	/// Enters a sub-state and starts its work. INIT and INIT_ANIMACIONES_CENTRALES do no work of
	/// their own and chain at once to the next sub-state by recursion. The local flag is cleared
	/// only for an unhandled sub-state, or for ANIMACION2 when there is no second animation. In
	/// those cases the state ends.
	/// </summary>
	void PasaEstado_PAC(TSubEstadoScript _tSubEstado)
	{
		bool bFinDeEstado = true;
		SetSubEstadoSc(_tSubEstado);
		switch(_tSubEstado)
		{
			case TSubEstadoScript.SSTS_PAC_INIT:
				if (m_pAnimCostumbrista.bHayTran1)
				{
					PasaEstado_PAC(TSubEstadoScript.SSTS_PAC_PONIENDO_TRANSICION1);
				}
				else
				{
					PasaEstado_PAC(TSubEstadoScript.SSTS_PAC_INIT_ANIMACIONES_CENTRALES);
				}
				break;
			case TSubEstadoScript.SSTS_PAC_INIT_ANIMACIONES_CENTRALES:
				m_iContadorPAC = 0;
				// When the minimum is smaller than the maximum, the repeat count is a random draw
				// between them. Otherwise the minimum is used as it is, so min 3 and max 3 give
				// exactly 3.
				m_iVeces1PAC = (m_pAnimCostumbrista.uMinVecesAnim1 < m_pAnimCostumbrista.uMaxVecesAnim1)?(int)m_pRandom.GetRandUnsigned(m_pAnimCostumbrista.uMaxVecesAnim1, m_pAnimCostumbrista.uMinVecesAnim1):(int)m_pAnimCostumbrista.uMinVecesAnim1;
				m_iVeces2PAC = 0;
				if (m_pAnimCostumbrista.bHayAnim2)
				{
					m_iVeces2PAC = (m_pAnimCostumbrista.uMinVecesAnim2 < m_pAnimCostumbrista.uMaxVecesAnim2)?(int)m_pRandom.GetRandUnsigned(m_pAnimCostumbrista.uMaxVecesAnim2, m_pAnimCostumbrista.uMinVecesAnim2):(int)m_pAnimCostumbrista.uMinVecesAnim2;
				}
				PasaEstado_PAC(TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION1);
				break;
			case TSubEstadoScript.SSTS_PAC_PONIENDO_TRANSICION1:
				PonSecuencia(m_pAnimCostumbrista.uTran1);
				// Each sub-state that plays a sequence starts it and loads m_iContadorPAC with its
				// frame count, which Run then counts down.
				m_iContadorPAC = m_pGestorAnim.GetNumFramesSecuencia(m_pAnimCostumbrista.uTran1);
				break;
			case TSubEstadoScript.SSTS_PAC_PONIENDO_TRANSICION2:
				PonSecuencia(m_pAnimCostumbrista.uTran2);
				m_iContadorPAC = m_pGestorAnim.GetNumFramesSecuencia(m_pAnimCostumbrista.uTran2);
				break;
			case TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION1:
				PonSecuencia(m_pAnimCostumbrista.uAnim1);
				m_iContadorPAC = m_pGestorAnim.GetNumFramesSecuencia(m_pAnimCostumbrista.uAnim1);
				// One repeat is used up each time a play starts. A count of 3 plays the animation
				// three times (3 to 2, 2 to 1, 1 to 0), and a count of 0 plays it once.
				if (m_iVeces1PAC!=0)
				{
					m_iVeces1PAC--;
				}
				break;
			case TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION2:
				if (m_pAnimCostumbrista.bHayAnim2)
				{
					PonSecuencia(m_pAnimCostumbrista.uAnim2);
					m_iContadorPAC = m_pGestorAnim.GetNumFramesSecuencia(m_pAnimCostumbrista.uAnim2);
					if (m_iVeces2PAC!=0)
					{
						m_iVeces2PAC--;
					}
				}
				else
				{
					bFinDeEstado = false;
				}
				break;
			default:
				bFinDeEstado = false;
				break;
		}
				
		if (!bFinDeEstado)
		{
			FinDeEstado();
		}
	}
	
	void SalDelSubEstado_PAC()
	{
		// When leaving the state, removes the sequence set by one of the playing sub-states. This
		// is skipped while the bicho is dead or dying.
		if (!m_pBicho.EstaMuertoOMuriendo())
		{
			switch(m_SubEstadoScript)
			{
				case TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION1:
				case TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION2:
				case TSubEstadoScript.SSTS_PAC_PONIENDO_TRANSICION1:
				case TSubEstadoScript.SSTS_PAC_PONIENDO_TRANSICION2:
					QuitaSecuencia();
					break;
			}
		}
	}
	
	/// <summary>
	/// When the first animation's repeats run out, the second animation follows if there is one.
	/// Otherwise new counts are drawn and the cycle restarts, until the total-time check in
	/// Run_STS_PON_ANIM_COSTUMBRISTA stops it.
	/// </summary>
	void SubRun_SSTS_PAC_PONIENDO_ANIMACION1()
	{
		if (m_iContadorPAC == 0)
		{			
			if (m_iVeces1PAC != 0)
			{
				PasaEstado_PAC(TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION1);
			}
			else if(m_pAnimCostumbrista.bHayAnim2)
			{
				PasaEstado_PAC(TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION2);
			}
			else
			{
				PasaEstado_PAC(TSubEstadoScript.SSTS_PAC_INIT_ANIMACIONES_CENTRALES);
			}
		}
	}
	
	void SubRun_SSTS_PAC_PONIENDO_ANIMACION2()
	{
		if (m_iContadorPAC == 0)
		{
			if (m_iVeces2PAC != 0)
			{
				PasaEstado_PAC(TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION2);
			}
			else
			{
				PasaEstado_PAC(TSubEstadoScript.SSTS_PAC_INIT_ANIMACIONES_CENTRALES);
			}
		}
	}
	
	void SubRun_SSTS_PAC_PONIENDO_TRANSICION1()
	{
		if (m_iContadorPAC == 0)
		{
			// After the opening transition, the central animations start with freshly drawn repeat
			// counts.
			PasaEstado_PAC(TSubEstadoScript.SSTS_PAC_INIT_ANIMACIONES_CENTRALES);
		}
	}
	
	void SubRun_SSTS_PAC_PONIENDO_TRANSICION2()
	{
		if (m_iContadorPAC == 0)
		{
			// The closing transition ends the state once its frames are used up.
			FinDeEstado();
		}
	}
////////////////////////
// Estado STS_LANZANDO_SECUENCIA
	void PonEnEstado_STS_LANZANDO_SECUENCIA(string szAnimacion, bool bQuitarAlFinal)
	{
		// Looks up the sequence by name. Its length in frames becomes the tick countdown.
		uint iIndAnimacion = CInfoAnim.ENUMSEC_FindByName(szAnimacion, false);
		SetEstadoSc(TEstadoScript.STS_LANZANDO_SECUENCIA);
		m_iContadorLSA = m_pBicho.Anim_GetLongitudSecuencia(iIndAnimacion);
		m_bQuitarAlFinalLSA = bQuitarAlFinal;
		m_pBicho.SetApartable(false);
		PonSecuencia(iIndAnimacion);
	}
	
	void Run_STS_LANZANDO_SECUENCIA()
	{
		// The check comes before the decrement. A sequence of length 3 therefore ends on the
		// fourth tick: 3, 2, 1, then 0.
		if (m_iContadorLSA <= 0)
		{
			if (m_bQuitarAlFinalLSA)
			{
				QuitaSecuencia();
				// Clearing the flag stops the sequence from being removed a second time.
				m_bQuitarAlFinalLSA = false;
			}
			FinDeEstado();
		}
		m_iContadorLSA--;
	}
////////////////////////
// Estado STS_EMERGIENDO
	void PonEnEstado_STS_EMERGIENDO()
	{
		// A result of -1 means the scenario has no dive exit. The state then ends at once without
		// being set.
		int nSalida = Globals.g_pMundo.GetDestinoSalidaBuceo(m_pBicho.m_nEscenario);
		if (nSalida != -1)
		{
			// The motor is started before the state is recorded. Run_STS_EMERGIENDO then waits for
			// the motor to finish or fail.
			m_pBicho.GetMotor().Emerge(m_pBicho.GetPos(), nSalida);
			SetEstadoSc(CAliadoScript.TEstadoScript.STS_EMERGIENDO);
		}
		else
		{
			FinDeEstado();
		}
	}
	void Run_STS_EMERGIENDO()
	{
		switch(m_pBicho.GetMotor().GetEstado())
		{
			case CMotor.TEstado.ST_CUMPLIDO:
			case CMotor.TEstado.ST_FALLADO:
				FinDeEstado();
				break;
		}
	}
////////////////////////
// Estado STS_VIGILANDO_ZONA
	void PonEnEstado_STS_VIGILANDO_ZONA(int nTiempoVigilarZona)
	{
		SetEstadoSc(TEstadoScript.STS_VIGILANDO_ZONA);
		// The cache stays on for the whole watch, as in STS_ESPERANDO.
		Pri_ActivaCache(true);
		if(m_pBicho.TestEstaEnganchadoAPosicion())
		{
			m_pBicho.GetPosicionEnganchado().GetZonaTarget();
		}
		
		// The periscope is turned on at the logical state's height whether or not the bicho is
		// hooked to a position.
		m_pBicho.GetVista().ActivaPeriscopio(m_pBicho.GetGEL().GetAlturaPeriscopio());
		m_pBicho.SetApartable(false);
		// The watch time is only stored here; none of the code in this state reads it.
		m_nTiempo_STS_VIGILANDO_ZONA = nTiempoVigilarZona;
		if (m_pVigilador != null)
		{
			m_pVigilador.SetCabezaLibre();
		}
		PonEnSubEstado_SSTS_VIG_VIGILANDO();
	}
	
	void PonEnSubEstado_SSTS_VIG_VIGILANDO()
	{
		SetSubEstadoSc(TSubEstadoScript.SSTS_VIG_VIGILANDO);
		// Entering either watch sub-state marks the bicho apartable again, after
		// PonEnEstado_STS_VIGILANDO_ZONA had set it to false.
		m_pBicho.SetApartable(true);
	}
	
	void PonEnSubEstado_SSTS_VIG_ESPERANDO()
	{
		SetSubEstadoSc(TSubEstadoScript.SSTS_VIG_ESPERANDO);
		m_pBicho.SetApartable(true);
		// The wait length is drawn by wait type: with bounds 5 and 1 for a short wait, and with
		// bounds MAX_RAND_TIEMPO_NORMAL and 5 for a normal one. Any other type keeps the previous
		// value.
		switch(m_TipoTiempoEspera_STS_VIGILANDO_ZONA)
		{
			case TTiempoEspera.TIEMPO_ESPERA_CORTO:
				m_nTiempo_SSTS_VIG_ESPERANDO = m_pRandom.GetRandSigned(5,1);
				break;
			case TTiempoEspera.TIEMPO_ESPERA_NORMAL:
				m_nTiempo_SSTS_VIG_ESPERANDO = m_pRandom.GetRandSigned(MAX_RAND_TIEMPO_NORMAL,5);
			break;
		}
	}
}
