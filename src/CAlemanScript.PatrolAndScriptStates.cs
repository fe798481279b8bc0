/*
 * Handles the patrol, dead and script-driven states of CAlemanScript, plus the entry into targeted
 * shooting. Each PonEnEstado method first calls AlSalirDelEstado; a nonzero result means the exit
 * needs an intermediate step. In that case the matching AplazaEstado method stores the wanted
 * global state, sub-state and arguments in the *Res fields and calls EjecutaEstadoIntermedio.
 * Otherwise the state is entered at once. Each Run method polls the movement manager (m_pGMov),
 * the shooting manager (m_pDisparador) or the watcher (m_pVigilador), then moves to the next state
 * or calls EjecutaSiguienteLineaScript.
 */
using UnityEngine;

public partial class CAlemanScript : CCompor
{
	/// <summary>
	/// Saves the turn-only flag in m_bSoloGiroPaVAO along with the pending state, so the return to
	/// origin can be resumed with the same choice after the intermediate state.
	/// </summary>
	private void AplazaEstado_Pa_VolviendoAOrigen(TAlSaRet AlSaRet, bool bSoloGiro)
	{
		m_EstadoGlRes = TEstadoGlobal.STG_PATRULLANDO;
		m_EstadoPaRes = TEstadoPatru.STP_VOLVIENDO_A_ORIGEN;
		m_bSoloGiroPaVAO = bSoloGiro;
		EjecutaEstadoIntermedio(AlSaRet);
	}

	private void AplazaEstado_Pa_EnPuntoPatrulla(TAlSaRet AlSaRet)
	{
		m_EstadoGlRes = TEstadoGlobal.STG_PATRULLANDO;
		m_EstadoPaRes = TEstadoPatru.STP_EN_PUNTO_PATRULLA;
		EjecutaEstadoIntermedio(AlSaRet);
	}

	private void AplazaEstado_Pa_EnPatrullaje(TAlSaRet AlSaRet)
	{
		m_EstadoGlRes = TEstadoGlobal.STG_PATRULLANDO;
		m_EstadoPaRes = TEstadoPatru.STP_EN_PATRULLAJE;
		EjecutaEstadoIntermedio(AlSaRet);
	}

	private void AplazaEstado_Pa_QuietoEnSitio(TAlSaRet AlSaRet)
	{
		m_EstadoGlRes = TEstadoGlobal.STG_PATRULLANDO;
		m_EstadoPaRes = TEstadoPatru.STP_QUIETO_EN_SITIO;
		EjecutaEstadoIntermedio(AlSaRet);
	}

	/// <summary>
	/// Sends the creature back to its starting post. If there is a starting-position object, it
	/// walks to and hooks onto that object and stops there. Otherwise it either walks to
	/// m_DescPosInicial and then turns, or only turns to m_AnguloInicial.
	/// </summary>
	private void PonEnEstado_Pa_VolviendoAOrigen(bool bSoloGiro)
	{
		TAlSaRet aLSaRet = AlSalirDelEstado();
		if (aLSaRet != 0)
		{
			AplazaEstado_Pa_VolviendoAOrigen(aLSaRet, bSoloGiro);
			return;
		}
		m_pGMov.Para();
		SetEstadoPa(TEstadoPatru.STP_VOLVIENDO_A_ORIGEN);
		// Loads the calm-down counter only when it is zero, so a countdown already running is not
		// restarted.
		if (EstoyNervioso() && m_TicksParaRecuperarLaCalma == 0)
		{
			m_TicksParaRecuperarLaCalma = m_uParGlobalTicksParaCalma;
		}
		if (m_pPosicionInicial != null)
		{
			m_pGMov.VeYEnganchaAPosicion(m_pPosicionInicial, 3f, bCorriendo: false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoMovilidad.TMOV_ALEMAN);
			return;
		}
		// If the creature already stands on its start position, walking is pointless, so the
		// request becomes a turn only.
		if (!bSoloGiro & Misc.SonPosicionesEquivalentes(m_DescPosInicial, m_pBicho.GetpDescPos()))
		{
			bSoloGiro = true;
		}
		if (!bSoloGiro)
		{
			VeAPunto(m_DescPosInicial, 3f, bCorriendo: false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, bUsaTransfers: true);
			// m_bAndandoInPAT tells Run_Pa_VolviendoAOrigen that the walk is in progress and that
			// a turn to the start angle is still owed when it ends.
			m_bAndandoInPAT = true;
		}
		else
		{
			m_pGMov.GiraSobreMundo(m_AnguloInicial, TipoGiro.TIPO_GIRO_RAPIDO);
			m_bAndandoInPAT = false;
		}
	}

	private void PonEnEstado_Pa_EnPuntoPatrulla()
	{
		TAlSaRet aLSaRet = AlSalirDelEstado();
		if (aLSaRet != 0)
		{
			AplazaEstado_Pa_EnPuntoPatrulla(aLSaRet);
		}
		else
		{
			SetEstadoPa(TEstadoPatru.STP_EN_PUNTO_PATRULLA);
		}
	}

	private void PonEnEstado_Pa_EnPatrullaje()
	{
		TAlSaRet aLSaRet = AlSalirDelEstado();
		if (aLSaRet != 0)
		{
			AplazaEstado_Pa_EnPatrullaje(aLSaRet);
			return;
		}
		SetEstadoPa(TEstadoPatru.STP_EN_PATRULLAJE);
		// The manager is switched to the creature's own route before SigueRuta, so following
		// begins on that route and not on one left by an earlier state.
		m_pGMov.CambiaARutaPropia();
		m_pGMov.SigueRuta();
	}

	private void PonEnEstado_Pa_QuietoEnSitio()
	{
		TAlSaRet aLSaRet = AlSalirDelEstado();
		if (aLSaRet != 0)
		{
			AplazaEstado_Pa_QuietoEnSitio(aLSaRet);
			return;
		}
		SetEstadoPa(TEstadoPatru.STP_QUIETO_EN_SITIO);
		m_pGMov.Para();
	}

	/// <summary>
	/// Runs only while TestSucedeAlgoEnVigilancia returns false. Only the returning and at-post
	/// sub-states have per-run logic here; the patrolling and standing sub-states leave the work to
	/// the movement manager. While patrolling is stopped, m_bStoppedCachePuesta is set once.
	/// </summary>
	private void Run_Gl_Patrullando()
	{
		if (!TestSucedeAlgoEnVigilancia())
		{
			if (!m_pGMov.PatrullajeEstaEnStopped())
			{
				switch (m_EstadoPa)
				{
				case TEstadoPatru.STP_VOLVIENDO_A_ORIGEN:
					Run_Pa_VolviendoAOrigen();
					break;
				case TEstadoPatru.STP_EN_PUNTO_PATRULLA:
					Run_Pa_EnPuntoPatrulla();
					break;
				}
			}
			else if (!m_bStoppedCachePuesta)
			{
				m_bStoppedCachePuesta = true;
			}
		}
	}

	/// <summary>
	/// Works in two phases. While m_bAndandoInPAT is true, a finished walk starts the turn and
	/// clears the flag, so the next run checks the turn instead. A finished turn puts the creature
	/// at its post. A failure in either phase leaves it standing in place, and any other movement
	/// state just waits.
	/// </summary>
	private void Run_Pa_VolviendoAOrigen()
	{
		if (m_bAndandoInPAT)
		{
			switch (m_pGMov.GetEstado())
			{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				m_pGMov.GiraSobreMundo(m_AnguloInicial, TipoGiro.TIPO_GIRO_RAPIDO);
				m_bAndandoInPAT = false;
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				PonEnEstado_Pa_QuietoEnSitio();
				break;
			}
			return;
		}
		switch (m_pGMov.GetEstado())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			PonEnEstado_Pa_EnPuntoPatrulla();
			break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			PonEnEstado_Pa_QuietoEnSitio();
			break;
		}
	}

	/// <summary>
	/// Checks on each run that the creature is still at its post. A logical-state mismatch with the
	/// position object or a moved position makes it walk back. A heading off by 3 degrees or more
	/// makes it only turn back. For example, if GetDistancia gives 5 degrees, that is not less than
	/// 3, so it turns.
	/// </summary>
	private void Run_Pa_EnPuntoPatrulla()
	{
		TAngulo puntoAngultatrulla;
		if (m_pPosicionInicial != null)
		{
			// Both sources are copied into one reused descriptor, so the position comparison below
			// reads the same variable whichever source applies.
			m_TDescriptorPosicion_temp.CopyFrom(m_pPosicionInicial.GetDPos());
			puntoAngultatrulla = m_pPosicionInicial.GetAngulo();
		}
		else
		{
			m_TDescriptorPosicion_temp.CopyFrom(m_DescPosInicial);
			puntoAngultatrulla = m_AnguloInicial;
		}
		if (m_pPosicionInicial != null && m_pPosicionInicial.GetEstadoLogico() != m_pBicho.GetGEL().GetEstadoLogico())
		{
			PonEnEstado_Pa_VolviendoAOrigen(bSoloGiro: false);
		}
		else if (!Misc.SonPosicionesEquivalentes(m_TDescriptorPosicion_temp, m_pBicho.GetpDescPos()))
		{
			PonEnEstado_Pa_VolviendoAOrigen(bSoloGiro: false);
		}
		else
		{
			TAngulo angulo = m_pBicho.GetAngulo();
			angulo = angulo.GetDistancia(puntoAngultatrulla);
			if (!angulo.EsMenorQue(TAngulo.MakeAnguloGrados(3f)))
			{
				PonEnEstado_Pa_VolviendoAOrigen(bSoloGiro: true);
			}
		}
	}

	/// <summary>
	/// Enters the dead state without holstering. It sets a flag bit, disables the watcher, marks
	/// the body as grabbable and records where it died. It also ends any running script, withdraws
	/// the creature from script use and takes its cursor flags from entry 4 of ms_TblEstadosGl.
	/// </summary>
	private void PonEnEstado_Gl_Muerto()
	{
		AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);
		m_EstadoGl = TEstadoGlobal.STG_MUERTO;
		m_uFlags |= 524288u;
		m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO);
		m_pVigilador.Desactivar();
		m_pBicho.GetFlagsCogible().Set(1u);
		m_DescPosMuerto.CopyFrom(m_pBicho.GetpDescPos());
		if (m_pSigueScript.TieneScript())
		{
			// The script is finished before bDisponibleParaScript is cleared, so FinalizaScript
			// still sees the creature as available.
			m_pSigueScript.FinalizaScript(m_pStScript);
		}
		m_pStScript.bDisponibleParaScript = false;
		m_pBicho.GetFlagsCursor().ClearAll();
		m_pBicho.GetFlagsCursor().Set(ms_TblEstadosGl[4].uFlagsCursor);
		// The window and grenadier alert happens only once invasion behaviour has started and the
		// creature belongs to a real scenario.
		if (!m_bYaHeEntradoEnComportamientoInvasion || m_pBicho.m_nEscenario == EEscenarioID.ESC_00_NULO)
		{
			return;
		}
		CBicho innerWindow = BuscaVentanaInteriorMasCercana(m_pBicho.GetDescPos_INSTANCE());
		if (innerWindow != null)
		{
			// Chain: nearest inner window, then its twin window, then the grenadier nearest that
			// twin. The grenadier gets message 208 with the twin's position, and each step stops
			// quietly on null.
			MarcaVentanasCercanas(innerWindow);
			CBicho twinWindow = DameVentanaGemela(innerWindow);
			if (twinWindow != null)
			{
				TDescriptorPosicion dPosCache = twinWindow.GetDescPos_INSTANCE();
				CBicho grenadier = BuscaGranaderoCercano(dPosCache);
				if (grenadier != null)
				{
					grenadier.RecibeMensaje(208, dPosCache);
				}
			}
		}
	}

	/// <summary>
	/// While the body is carried, it only copies the carrier's heading each run. Otherwise a value
	/// of -1 in m_iNumTicksParpadeando means no fade is running. During a fade, alpha is remaining
	/// ticks over total ticks, so 30 of 60 gives 0.5.
	/// </summary>
	private void Run_Gl_Muerto()
	{
		if (m_bLlevadoGlMUE)
		{
			m_pBicho.SetAngulo(m_pBichoQueMeLlevaGlMUE.GetAngulo());
			return;
		}
		if (m_iNumTicksParpadeando != -1)
		{
			m_pBicho.GetAnimador().Anim_EnableAlfaModelo3d((float)m_iNumTicksParpadeando / (float)m_iNumTicksAParpadear);
			m_iNumTicksParpadeando--;
			// After the run that drew alpha 0, the count reaches -1. The body is then hidden,
			// alpha is turned off and it is removed from the world lists, so this happens once.
			if (m_iNumTicksParpadeando == -1)
			{
				m_pBicho.SetPintable(bPintable: false);
				m_pBicho.GetAnimador().Anim_DisableAlfaModelo3d();
				Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 64u, bComunicaErrorSoloEnProcesoDeCarga: true);
			}
		}
	}

	private void PonEnEstado_Sc_Esperando(int iTiempo, uint uAnimAPoner = 4294967295u)
	{
		TAlSaRet aLSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA_VINIENDO_DE_SCRIPT);
		if (aLSaRet != 0)
		{
			AplazaEstado_Sc_Esperando(aLSaRet, iTiempo, uAnimAPoner);
			return;
		}
		SetEstadoSc(TEstadoScript.STS_ESPERANDO, TSubEstadoScript.SSTS_NULO);
		m_iTimerScESP = iTiempo;
		// A time of -1 means wait forever, and Run_Sc_Esperando then never advances the script on
		// its own.
		m_bEsperaInfinitaScESP = iTiempo == -1;
		m_pGMov.Para();
		m_uAnimScESP = uAnimAPoner;
		PonSecuenciaAle(uAnimAPoner, _bPermiteSecHerido: true);
	}

	private void AplazaEstado_Sc_Esperando(TAlSaRet AlSaRet, int iTiempoEspera, uint uAnimAPoner)
	{
		m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
		m_EstadoScRes = TEstadoScript.STS_ESPERANDO;
		m_iTimerScESP = iTiempoEspera;
		m_uAnimScESP = uAnimAPoner;
		EjecutaEstadoIntermedio(AlSaRet);
	}

	/// <summary>
	/// The timer is tested before it is decremented. With iTiempo 2 the runs see 2, then 1, then 0,
	/// so the next script line runs on the third run.
	/// </summary>
	private void Run_Sc_Esperando()
	{
		if (!TestSucedeAlgoEnVigilancia_Script() && !m_bEsperaInfinitaScESP)
		{
			if (m_iTimerScESP <= 0)
			{
				EjecutaSiguienteLineaScript();
			}
			m_iTimerScESP--;
		}
	}

	/// <summary>
	/// Bit 10 of the visibility flags is cleared on every sub-state exit. The switch does no
	/// per-sub-state work.
	/// </summary>
	private void AlSalirDelSubEstadoActual_Sc_DisparandoPos(TSubEstadoScript SubEstadoProximo)
	{
		m_pBicho.GetFlagsVisibilidad().Clear(10);
		switch (m_SubEstadoSc)
		{
		default:
			break;
		case TSubEstadoScript.SSTS_NULO:
		case TSubEstadoScript.SSTS_DIP_ENCARANDO:
		case TSubEstadoScript.SSTS_DIP_DISPARADOR:
		case TSubEstadoScript.SSTS_DIP_ENFUNDANDO:
		case TSubEstadoScript.SSTS_DIP_ASOMANDOSE:
			break;
		}
	}

	private void AplazaEstado_Sc_DisparandoPos(TAlSaRet AlSaRet, TDescriptorPosicion DescPosDisp, CBicho pBicho)
	{
		m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
		m_EstadoScRes = TEstadoScript.STS_DISPARANDO_POS;
		m_PosTargetScDIP.CopyFrom(DescPosDisp);
		m_pBichoTargetScDIP = pBicho;
		EjecutaEstadoIntermedio(AlSaRet);
	}

	/// <summary>
	/// A target creature takes priority over DescPosDisp: the aim point is copied from the
	/// creature's current position. At a window the creature must be looking out before it faces
	/// the target, so if it is not, it leans out first.
	/// </summary>
	private void PonEnEstado_Sc_DisparandoPos(TDescriptorPosicion DescPosDisp, CBicho pBicho = null)
	{
		TAlSaRet aLSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);
		if (aLSaRet != 0)
		{
			AplazaEstado_Sc_DisparandoPos(aLSaRet, DescPosDisp, pBicho);
			return;
		}
		SetEstadoSc(TEstadoScript.STS_DISPARANDO_POS, TSubEstadoScript.SSTS_NULO);
		m_pBichoTargetScDIP = pBicho;
		if (pBicho != null)
		{
			m_PosTargetScDIP.CopyFrom(pBicho.GetpDescPos());
		}
		else
		{
			m_PosTargetScDIP.CopyFrom(DescPosDisp);
		}
		m_pGMov.Para();
		m_pDisparador.SetTiempoDisparo(CTiemposDisparador.TTiempo.TM_CORTO);
		m_pBicho.SetApartable(bApart: false);
		if (m_pBicho.GetGEL().CompruebaEstaEnVentana())
		{
			if (!m_pBicho.CompruebaEstaMirandoPorVentana())
			{
				PonEnSubEstado_Sc_DisparandoPos_Asomandose();
			}
			else
			{
				PonEnSubEstado_Sc_DisparandoPos_Encarando();
			}
		}
		else
		{
			PonEnSubEstado_Sc_DisparandoPos_Encarando();
		}
	}

	private void PonEnSubEstado_Sc_DisparandoPos_Encarando()
	{
		AlSalirDelSubEstadoActual_Sc_DisparandoPos(TSubEstadoScript.SSTS_DIP_ENCARANDO);
		SetSubEstadoSc(TSubEstadoScript.SSTS_DIP_ENCARANDO);
		m_pGMov.Para();
		// If the point cannot be used to fix the view, no shot is fired and the script moves on
		// during the next run.
		if (PosicionValidaFijaVista(m_PosTargetScDIP))
		{
			m_pVigilador.FijaVistaEnPunto(m_PosTargetScDIP, 73u);
		}
		else
		{
			EjecutaSiguienteLineaScript_EnSiguienteRun();
		}
	}

	private void PonEnSubEstado_Sc_DisparandoPos_Disparador()
	{
		AlSalirDelSubEstadoActual_Sc_DisparandoPos(TSubEstadoScript.SSTS_DIP_DISPARADOR);
		SetSubEstadoSc(TSubEstadoScript.SSTS_DIP_DISPARADOR);
		// With the weapon already drawn, it fires a blank at once. Otherwise it draws, and
		// SubRun_Sc_DisparandoPos_Disparador fires when the draw completes.
		if (m_pDisparador.TestArmaDesenfundada())
		{
			m_pDisparador.DisparoFogueo(m_PosTargetScDIP);
		}
		else
		{
			PriDesenfundaArma();
		}
	}

	private void PonEnSubEstado_Sc_DisparandoPos_Enfundando()
	{
		AlSalirDelSubEstadoActual_Sc_DisparandoPos(TSubEstadoScript.SSTS_DIP_ENFUNDANDO);
		SetSubEstadoSc(TSubEstadoScript.SSTS_DIP_ENFUNDANDO);
		m_pDisparador.EnfundaArmaConAnimacion();
	}

	private void PonEnSubEstado_Sc_DisparandoPos_Asomandose()
	{
		AlSalirDelSubEstadoActual_Sc_DisparandoPos(TSubEstadoScript.SSTS_DIP_ASOMANDOSE);
		SetSubEstadoSc(TSubEstadoScript.SSTS_DIP_ASOMANDOSE);
		PriDesenfundaArma();
	}

	private void Run_Sc_DisparandoPos()
	{
		if (TestSucedeAlgoEnVigilancia_Script())
		{
			return;
		}
		switch (m_SubEstadoSc)
		{
		case TSubEstadoScript.SSTS_DIP_ENCARANDO:
			SubRun_Sc_DisparandoPos_Encarando();
			break;
		case TSubEstadoScript.SSTS_DIP_DISPARADOR:
			SubRun_Sc_DisparandoPos_Disparador();
			break;
		case TSubEstadoScript.SSTS_DIP_ENFUNDANDO:
			SubRun_Sc_DisparandoPos_Enfundando();
			break;
		case TSubEstadoScript.SSTS_DIP_ASOMANDOSE:
			SubRun_Sc_DisparandoPos_Asomandose();
			break;
		}
	}

	/// <summary>
	/// The unsigned cast maps value 0 to uint.MaxValue, so only public states 1 and 2 pass the
	/// check and start the shot.
	/// </summary>
	private void SubRun_Sc_DisparandoPos_Encarando()
	{
		CVigilador.TEstadoPublico estadoPublico = m_pVigilador.GetEstadoPublico();
		if ((uint)(estadoPublico - 1) <= 1u)
		{
			PonEnSubEstado_Sc_DisparandoPos_Disparador();
		}
	}

	/// <summary>
	/// Both success and failure lead to holstering. When the draw completes, it fires a blank at
	/// the aim point. If a target creature was given, that creature also gets message 5 with a
	/// savage impact whose origin is this creature's position.
	/// </summary>
	private void SubRun_Sc_DisparandoPos_Disparador()
	{
		switch (m_pDisparador.GetEstado())
		{
		case CGestorDisparador.TEstado.ST_CUMPLIDO:
		case CGestorDisparador.TEstado.ST_FALLADO:
			PonEnSubEstado_Sc_DisparandoPos_Enfundando();
			break;
		case CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA:
			m_pDisparador.DisparoFogueo(m_PosTargetScDIP);
			if (m_pBichoTargetScDIP != null)
			{
				CImpacto cImpacto = new CImpacto();
				cImpacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
				TMsgImpacto msgImpacto = new TMsgImpacto();
				msgImpacto.pBicho = m_pBicho;
				msgImpacto.pImpacto = cImpacto;
				msgImpacto.DescPosOrigen.CopyFrom(m_pBicho.GetpDescPos());
				m_pBichoTargetScDIP.RecibeMensaje(5, msgImpacto);
			}
			break;
		}
	}

	/// <summary>
	/// The next script line runs when holstering has completed or the shooting manager is in its
	/// zero state, which ends the sequence: lean out, face, shoot, holster.
	/// </summary>
	private void SubRun_Sc_DisparandoPos_Enfundando()
	{
		CGestorDisparador.TEstado estado = m_pDisparador.GetEstado();
		if (estado == CGestorDisparador.TEstado.ST_CUMP_ENFUNDA || estado == 0)
		{
			EjecutaSiguienteLineaScript();
		}
	}

	/// <summary>
	/// Leaning out ends once the weapon is drawn, and facing the target then starts with the weapon
	/// already out.
	/// </summary>
	private void SubRun_Sc_DisparandoPos_Asomandose()
	{
		if (m_pDisparador.GetEstado() == CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA)
		{
			PonEnSubEstado_Sc_DisparandoPos_Encarando();
		}
	}

	/// <summary>
	/// Draws the weapon unless it is already drawn. Run_Sc_Asomandose moves the script on once
	/// drawing completes or the manager is in its zero state.
	/// </summary>
	private void PonEnEstado_Sc_Asomandose()
	{
		TAlSaRet aLSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);
		if (aLSaRet != 0)
		{
			AplazaEstado_Sc_Asomandose(aLSaRet);
			return;
		}
		SetEstadoSc(TEstadoScript.STS_ASOMANDOSE, TSubEstadoScript.SSTS_NULO);
		if (!m_pDisparador.TestArmaDesenfundada())
		{
			PriDesenfundaArma();
		}
	}

	private void AplazaEstado_Sc_Asomandose(TAlSaRet AlSaRet)
	{
		m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
		m_EstadoScRes = TEstadoScript.STS_ASOMANDOSE;
		EjecutaEstadoIntermedio(AlSaRet);
	}

	private void Run_Sc_Asomandose()
	{
		if (!TestSucedeAlgoEnVigilancia_Script())
		{
			CGestorDisparador.TEstado estado = m_pDisparador.GetEstado();
			if (estado == CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA || estado == 0)
			{
				EjecutaSiguienteLineaScript();
			}
		}
	}

	/// <summary>
	/// Holsters without the animated call and frees the head. Run_Sc_DejandoDeAsomarse moves the
	/// script on only at ST_CUMP_ENFUNDA.
	/// </summary>
	private void PonEnEstado_Sc_DejandoDeAsomarse()
	{
		TAlSaRet aLSaRet = AlSalirDelEstado();
		if (aLSaRet != 0)
		{
			AplazaEstado_Sc_DejandoDeAsomarse(aLSaRet);
			return;
		}
		SetEstadoSc(TEstadoScript.STS_DEJANDO_DE_ASOMARSE, TSubEstadoScript.SSTS_NULO);
		m_pDisparador.EnfundaArma();
		m_pVigilador.SetCabezaLibre();
	}

	private void AplazaEstado_Sc_DejandoDeAsomarse(TAlSaRet AlSaRet)
	{
		m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
		m_EstadoScRes = TEstadoScript.STS_DEJANDO_DE_ASOMARSE;
		EjecutaEstadoIntermedio(AlSaRet);
	}

	private void Run_Sc_DejandoDeAsomarse()
	{
		if (!TestSucedeAlgoEnVigilancia_Script())
		{
			CGestorDisparador.TEstado estado = m_pDisparador.GetEstado();
			if (estado != CGestorDisparador.TEstado.ST_EJEC_ENFUNDA && estado == CGestorDisparador.TEstado.ST_CUMP_ENFUNDA)
			{
				EjecutaSiguienteLineaScript();
			}
		}
	}

	/// <summary>
	/// The script moves on whether the route completes or fails, so a blocked route does not stall
	/// it. The deferred form keeps the route in m_pRutaScSRU.
	/// </summary>
	private void PonEnEstado_Sc_UsandoRuta(CRuta pRuta)
	{
		TAlSaRet aLSaRet = AlSalirDelEstado();
		if (aLSaRet != 0)
		{
			AplazaEstado_Sc_UsandoRuta(aLSaRet, pRuta);
			return;
		}
		SetEstadoSc(TEstadoScript.STS_SIGUIENDO_RUTA, TSubEstadoScript.SSTS_NULO);
		m_pGMov.CambiaARutaConcreta(pRuta);
		m_pGMov.SigueRuta();
	}

	private void AplazaEstado_Sc_UsandoRuta(TAlSaRet AlSaRet, CRuta pRuta)
	{
		m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
		m_EstadoScRes = TEstadoScript.STS_SIGUIENDO_RUTA;
		m_pRutaScSRU = pRuta;
		EjecutaEstadoIntermedio(AlSaRet);
	}

	private void Run_Sc_UsandoRuta()
	{
		if (!TestSucedeAlgoEnVigilancia_Script())
		{
			switch (m_pGMov.GetEstado())
			{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				EjecutaSiguienteLineaScript();
				break;
			}
		}
	}

	private void PonEnEstado_In_DisparandoTarget(CTargetVisto TargetVisto)
	{
		// The checks run in priority order. The first branch that takes the target clears targetPending, so
		// later branches are skipped.
		bool targetPending = true;
		if (targetPending && m_ModoEspecialQueSoy == TModoEspecial.ME_FRANCOTIRADOR && m_bModoFrancotiradorActivado)
		{
			PonEnEstado_In_DisparandoFrancotirador(TargetVisto);
			targetPending = false;
		}
		// 160000 equals 400 squared. In normal mode, a target beyond that value from Dist2Vector
		// is handed to lookout shooting. A nearer target resets the view type and falls through to
		// the movement check.
		if (targetPending && m_ModoEspecialQueSoy == TModoEspecial.ME_NORMAL && GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, TargetVisto.GetBicho().m_DescPos.Posicion) > 160000f)
		{
			PonEnModo_Independiente(TEstadoIndep.STI_DISPARANDO_VIGIA, TargetVisto);
			targetPending = false;
		}
		if (targetPending && m_ModoEspecialQueSoy == TModoEspecial.ME_NORMAL)
		{
			SetTipoVista(TTipoVistaAlemanScript.VISTA_INICIAL);
		}
		if (targetPending)
		{
			// Creatures allowed to leave their spot shoot while moving; the others shoot in place.
			if (TestPuedeSalirDelSitio())
			{
				PonEnEstado_In_Disparando(TargetVisto);
			}
			else
			{
				PonEnEstado_In_DisparandoQuieto(TargetVisto);
			}
		}
	}

	/// <summary>
	/// Undoes what the current sub-state set up. It makes the creature pushable again, drops the
	/// track creature, and tells the target that shooting or aiming stopped. Leaving fixed aim also
	/// resets its timer to the global parameter and calls QuitaPegote.
	/// </summary>
	private void AlSalirDelSubEstadoActual_In_Disparando(TSubEstadoIndep SubEstadoProximo)
	{
		m_pBicho.GetFlagsVisibilidad().Clear(10);
		switch (m_SubEstadoIn)
		{
		case TSubEstadoIndep.SSTI_DIS_ENCARANDO:
			m_pBicho.SetApartable(bApart: true);
			break;
		case TSubEstadoIndep.SSTI_DIS_SIGUIENDO_PISTA:
			m_pBichoPistaInDIS = null;
			break;
		case TSubEstadoIndep.SSTI_DIS_DISPARANDO:
			m_pBicho.SetApartable(bApart: true);
			Notifica_TeDejoDeDisparar(m_TargetVistoDisparadoInDIS);
			break;
		case TSubEstadoIndep.SSTI_DIS_APUNTANDO_FIJO:
			m_pBicho.SetApartable(bApart: true);
			Notifica_TeDejoDeApuntar(m_TargetVistoDisparadoInDIS);
			m_uTimerApuntandoFijoDIS = m_uParGlobalTicksApuntadoFijoDIS;
			QuitaPegote();
			break;
		case TSubEstadoIndep.SSTI_DIS_BUSCANDOFALLADO_ENCARANDO:
			m_pBicho.SetApartable(bApart: true);
			break;
		}
	}

	private void AplazaEstado_In_Disparando(TAlSaRet AlSaRet, CTargetVisto TargetVistoInDIS)
	{
		m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
		m_EstadoInRes = TEstadoIndep.STI_DISPARANDO;
		// The target and the position intuited from it are stored now, so the resumed shooting
		// state has them after the intermediate state.
		m_TargetVistoDisparadoInDIS.Asigna(TargetVistoInDIS);
		m_TargetVistoDisparadoInDIS_PosIntuida.Intuye(m_TargetVistoDisparadoInDIS);
		EjecutaEstadoIntermedio(AlSaRet);
	}

	private void PonEnEstado_In_Disparando(CTargetVisto TargetVisto)
	{
		TAlSaRet aLSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);
		if (aLSaRet != 0)
		{
			AplazaEstado_In_Disparando(aLSaRet, TargetVisto);
			return;
		}
		m_pSentidos.SetDisparando(_bApuntando: true);
		Notifica_TeTomoDeTarget(TargetVisto);
		// Read before SetEstadoIn changes the state. Retargeting while already shooting, moving or
		// not, therefore skips the 21 marker and the alarm.
		bool wasShooting = m_EstadoGl == TEstadoGlobal.STG_INDEPENDIENTE && (m_EstadoIn == TEstadoIndep.STI_DISPARANDO || m_EstadoIn == TEstadoIndep.STI_DISPARANDO_QUIETO);
		m_TargetVistoDisparadoInDIS.CopyFrom(TargetVisto);
		ResetTickSinVerTargetInDIS();
		SetEstadoIn(TEstadoIndep.STI_DISPARANDO, TSubEstadoIndep.SSTI_NULO);
		if (!wasShooting)
		{
			PonPegote(21, TIEMPO_ADMIRACION_DIS);
			if (EstoyNervioso())
			{
				LanzaAlarma(_bConsultarIntendencia: true);
			}
		}
		bool lookingOutWindow = m_pBicho.CompruebaEstaMirandoPorVentana();
		m_pBicho.GetGEL().CompruebaEstaEnVentana();
		m_TargetVistoDisparadoInDIS.EsDummy();
		// When looking out a window, a live target in the creature's scenario (dummy-aware) is
		// faced, a dead one sends it back to any script, and another scenario starts a search.
		// Without a window, a live target in the same scenario is faced and every other case
		// searches.
		if (lookingOutWindow)
		{
			if (TargetVisto.GetBichoAunqueSeaDummy().m_nEscenario == m_pBicho.GetDummy().GetEscenario())
			{
				if (!TargetVisto.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
				{
					PonEnSubEstado_In_Disparando_Encarando();
				}
				else
				{
					VuelveAlScriptSiHay();
				}
			}
			else
			{
				PonEnSubEstado_In_Disparando_Buscando();
			}
			return;
		}
		if (TargetVisto.EsBicho())
		{
			if (m_pBicho.m_nEscenario == TargetVisto.GetBicho().m_nEscenario)
			{
				if (!TargetVisto.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
				{
					PonEnSubEstado_In_Disparando_Encarando();
				}
				else
				{
					PonEnSubEstado_In_Disparando_Buscando();
				}
			}
			else
			{
				PonEnSubEstado_In_Disparando_Buscando();
			}
			return;
		}
		if (m_pBicho.m_nEscenario == TargetVisto.GetDummy().GetEscenario())
		{
			if (!TargetVisto.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
			{
				PonEnSubEstado_In_Disparando_Encarando();
			}
			else
			{
				PonEnSubEstado_In_Disparando_Buscando();
			}
		}
		else
		{
			PonEnSubEstado_In_Disparando_Buscando();
		}
	}
}
