public partial class CAlemanScript : CCompor
{
	/// <summary>
	/// Each tick the pending-situation table is checked first, and any match switches state and
	/// skips the rest. Otherwise the attack animation timer counts down, and the hit lands on the
	/// single tick when the timer equals the time-mark frame of animation 757. For example, if that
	/// mark is frame 5 and the timer started at 12, the hit is tested on the seventh tick after the
	/// decrement.
	/// </summary>
	private void SubRun_In_AtacarALeches_Ataca() //CAlemanScript
	{
		if (!ChequeaCambioDeSituacion(m_uFlagsAAL, SubRun_In_AtacarALeches_Ataca_TablaSaltos1))
		{
			// Bit 1 is only set when the target was sensed, so the view and a fast turn follow the
			// intuited position only while there is fresh information.
			if ((m_uFlagsAAL & 1u) != 0)
			{
				FijaVista(m_TargetVistoInAAL_PosIntuida.GetDescPosIntuida());
				m_pGMov.GiraHaciaPos(m_TargetVistoInAAL_PosIntuida.GetDescPosIntuida(), TipoGiro.TIPO_GIRO_RAPIDO);
			}
			// The timer is unsigned, so this guard keeps it from wrapping below zero before the
			// frame comparison.
			if (m_uTimerAnimAAL > 0)
			{
				m_uTimerAnimAAL--;
			}
			// A hit needs three things: bit 2 (the target was within DIST2_EN_RANGO at the last
			// event), the exact mark frame, and a current distance value under m_Dist2Minima
			// measured against the live position of the target's body. Missing the frame means no
			// hit for this swing.
			if ((m_uFlagsAAL & 2u) != 0 && (int)m_uTimerAnimAAL == m_pGestorAnimPeaton.GetFrameMarcaDeTiempo(757u, null) && GlobalMembers.Dist2Vector(m_pBicho.GetPos(), m_TargetVistoAAL.GetBichoAunqueSeaDummy().GetPos()) < m_Dist2Minima)
			{
				CImpacto Impacto = new CImpacto();
				Impacto.Set(CImpacto.TTipoImpacto.GOLPE_JAIMITO);
				TMsgImpacto MsgImpacto = new TMsgImpacto();
				MsgImpacto.pBicho = m_pBicho;
				MsgImpacto.pImpacto = Impacto;
				MsgImpacto.DescPosOrigen.CopyFrom(m_pBicho.GetpDescPos());
				// The impact is delivered as message 5 to the target's body, whether or not it is
				// a dummy, carrying the attacker and its position as origin.
				m_TargetVistoAAL.GetBichoAunqueSeaDummy().RecibeMensaje(5, MsgImpacto);
				PrimSonidos.PlaySonidoLogico(Base.STR2FLI('C', 'A', 'C', 'U'), m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho);
			}
			// At the end of a swing both timers are reloaded before the second table check. A jump
			// taken there still leaves fresh timers, and with no jump the ATACA substate is
			// re-entered to start the next swing.
			if (m_uTimerAnimAAL == 0)
			{
				m_uTimerAAL = TICKS_HASTA_OTRO_GOLPE;
				m_uTimerAnimAAL = TICKS_ANIM_GOLPE;
				if (!ChequeaCambioDeSituacion(m_uFlagsAAL, SubRun_In_AtacarALeches_Ataca_TablaSaltos2))
				{
					PasaEstado_AAL(TSubEstadoIndep.SSTI_AAL_ATACA, true);
				}
			}
		}
	}
	/// <summary>
	/// While moving toward the target this waits; both a completed and a failed move fall back to
	/// looking around, so losing the path is not treated as an error.
	/// </summary>
	private void SubRun_In_AtacarALeches_BuscaTarget() //CAlemanScript
	{
		if (!ChequeaCambioDeSituacion(m_uFlagsAAL, SubRun_In_AtacarALeches_BuscaTarget_TablaSaltos))
		{
			switch (m_pGMov.GetEstado())
			{
				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
					PasaEstado_AAL(TSubEstadoIndep.SSTI_AAL_MIRANDO_ALREDEDOR, true);
					return;
				case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
				case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
					break;
				case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
					PasaEstado_AAL(TSubEstadoIndep.SSTI_AAL_MIRANDO_ALREDEDOR, true);
					break;
			}
		}
	}
	/// <summary>
	/// Looking around ends only through a table jump or when m_uTimerAAL reaches zero, which then
	/// hands control back to the script if there is one.
	/// </summary>
	private void SubRun_In_AtacarALeches_MirandoAlrededor() //CAlemanScript
	{
		if (!ChequeaCambioDeSituacion(m_uFlagsAAL, SubRun_In_AtacarALeches_MirandoAlrededor_TablaSaltos) && m_uTimerAAL == 0)
		{
			VuelveAlScriptSiHay();
		}
	}
	private void SubRun_In_AtacarALeches_MirandoFijo() //CAlemanScript
	{
		// The view is fixed before any table check, so the look direction is refreshed even on a
		// tick that jumps to another substate.
		if ((m_uFlagsAAL & 1u) != 0)
		{
			FijaVista(m_TargetVistoInAAL_PosIntuida.GetDescPosIntuida());
		}
		// The second table is consulted only once the timer has expired, so its jumps apply just
		// at the end of the stare, and the script resumes only if neither table matched.
		if (!ChequeaCambioDeSituacion(m_uFlagsAAL, SubRun_In_AtacarALeches_MirandoFijo_TablaSaltos1) && m_uTimerAAL == 0 && !ChequeaCambioDeSituacion(m_uFlagsAAL, SubRun_In_AtacarALeches_MirandoFijo_TablaSaltos2))
		{
			VuelveAlScriptSiHay();
		}
	}
	/// <summary>
	/// Rebuilds the m_uFlagsAAL situation bits from the highest-priority sense event and returns
	/// true when control was passed to the general watch handling. The SubRun methods then feed
	/// those bits to ChequeaCambioDeSituacion.
	/// </summary>
	private bool TestEventosAAL() //CAlemanScript
	{
		bool bSalir = false;
		bool bContinuar = true;

		// Keeps only bit 16 and bits 24 to 29 from the previous tick and clears the per-tick bits
		// 1, 2, 4 and 8. For example, 0x0100001F becomes 0x01000010.
		m_uFlagsAAL &= 0x3F000010u;

		if (m_pSentidos.TestHayEventoInteres())
		{
			// The first read passes false. Only the ally-sighting branch below calls it again with
			// true.
			CASSentidos.TSensacion Sensacion = m_pSentidos.GetEventoInteres(false);
			switch (Sensacion.Evento)

			{
				case CASSentidos.TEvento.EV_VEB_ALIADO:
				case CASSentidos.TEvento.EV_VED_ALIADO:
				case CASSentidos.TEvento.EV_COL_ALIADO:
					{
						bool bIntuicionExacta = true;
						float fDist2IntentoAnterior = 0;
						bContinuar = false;
						m_uFlagsAAL |= 1u;

						// A fresh sighting clears bit 16 and bits 24 to 29, the same bits that
						// survive the mask above and that the idle path sets.
						m_uFlagsAAL &= 0xC0FFFFEFu;

						m_pSentidos.GetEventoInteres(true);
						m_TargetVistoAAL.CopyFrom(Sensacion.TargetVisto);

						// With no stored sector there is no earlier guess to compare against, so
						// the sighting counts as an exact intuition.
						if (m_TargetVistoInAAL_PosIntuida.GetDescPosIntuida().pSector != null)
						{
							fDist2IntentoAnterior = Misc.Dist2DescPos(m_TargetVistoInAAL_PosIntuida.GetDescPosIntuida(), Sensacion.TargetVisto.GetDescPos());
							bIntuicionExacta = false;
						}

						// Bit 8 marks a new or moved target. For example, a distance value of 1.5
						// from the last guess sets it, while 0.4 does not.
						if (bIntuicionExacta || fDist2IntentoAnterior > 1f)
						{
							m_uFlagsAAL |= 8u;
						}

						m_TargetVistoInAAL_PosIntuida.Intuye(Sensacion.TargetVisto);

						// Bits 2 and 4 are exclusive: 2 when within DIST2_EN_RANGO, 4 otherwise.
						// The attack only strikes with bit 2.
						if (Misc.Dist2DescPos(m_pBicho.GetpDescPos(), Sensacion.TargetVisto.GetDescPos()) < DIST2_EN_RANGO)
						{
							m_uFlagsAAL |= 2u;
						}
						else
						{
							m_uFlagsAAL |= 4u;
						}
					}
					break;
				case CASSentidos.TEvento.EV_VEB_HAB_ALIADO:
				case CASSentidos.TEvento.EV_VEB_PISTA:
					break;
				case CASSentidos.TEvento.EV_VEB_DETENIDO:
					// Seeing the same body detained ends the chase by removing the overlay and
					// returning to the script.
					if (Sensacion.TargetVisto.GetBichoAunqueSeaDummy() == m_TargetVistoAAL.GetBichoAunqueSeaDummy())
					{
						QuitaPegote();
						VuelveAlScriptSiHay();
					}
					break;
				case CASSentidos.TEvento.EV_SEMOS_DESLUMBRADOS:
				case CASSentidos.TEvento.EV_VEB_GRUPO_ALIADO:
				case CASSentidos.TEvento.EV_VEB_VENTANA_INTERESANTE:
				default:
					bSalir = true;
					break;
				// A heard movement from the current target only refreshes the intuited position.
				// It marks it as sensed, changed and out of range, and never as in range, because
				// hearing gives no reach.
				case CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA:
					if (Sensacion.SonLog.pBicho == m_TargetVistoAAL.GetBichoAunqueSeaDummy())
					{
						m_TargetVistoInAAL_PosIntuida.Intuye(Sensacion.TargetVisto);
						m_uFlagsAAL |= (1u | 8u | 4u);
						m_uFlagsAAL &= ~(2u);
						m_uFlagsAAL &= 0xC0FFFFEFu;
						bContinuar = false;
					}
					else
						bSalir = true;
					break;
			}
		}

		// Unhandled events defer to the general watch test. When nothing set bContinuar to false,
		// the flags are replaced outright by bit 4 plus bit 24, which drops any bits kept by the
		// earlier mask.
		if (bSalir)
		{
			TestSucedeAlgoEnVigilancia(true);
		}
		else
			if (bContinuar)
			{
				m_uFlagsAAL = 16u;
				m_uFlagsAAL |= 16777216u;
			}

		return bSalir;
	}
	/// <summary>
	/// Scans the table in order and stops at the end or at the first entry whose uFlag is zero,
	/// which acts as a terminator. The first entry sharing any bit with _uFlags wins, so table
	/// order is priority. For example, with flags 6 and entries {4, A}, {2, B}, the jump goes to A.
	/// A null table never jumps.
	/// </summary>
	private bool ChequeaCambioDeSituacion(uint _uFlags, TEST_EV[] _pTablaSaltos) //CAlemanScript
	{
		bool bRet = false;

		if (_pTablaSaltos != null)
		{
			bool bEncontrado = false;
			for (int i = 0; !bEncontrado && i < _pTablaSaltos.Length && _pTablaSaltos[i].uFlag != 0; i++)
			{
				if ((_uFlags & _pTablaSaltos[i].uFlag) != 0)
				{
					PasaEstado_AAL((TSubEstadoIndep)_pTablaSaltos[i].uEstadoASaltar, _pTablaSaltos[i].bLlamaASalirDelEstado);
					bRet = true;
					bEncontrado = true;
				}
			}
		}

		return bRet;
	}
	//{{Estado AtendiendoGarfio
	private void AlSalirDelSubEstadoActual_In_AtendiendoGarfio(TSubEstadoIndep SubEstadoProximo)
	{
		switch (m_SubEstadoIn)
		{
			case TSubEstadoIndep.SSTI_NULO:
			case TSubEstadoIndep.SSTI_ATG_YENDO:
				break;
		}
	}
	/// <summary>
	/// When leaving the current state cannot finish at once, the target and the state to resume are
	/// stored, and the intermediate state runs first.
	/// </summary>
	private void AplazaEstado_In_AtendiendoGarfio(TAlSaRet AlSaRet, TDescriptorPosicion DescPos)
	{
		// Ponemos estos estados nominales para que cuando salgan del estado de transicion sepa que nos hemos quedado a medias.
		m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
		m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_GARFIO;
		m_descposTargetATG.CopyFrom(DescPos);

		EjecutaEstadoIntermedio(AlSaRet);
	}
	private void PonEnEstado_In_AtendiendoGarfio(TDescriptorPosicion DescPos)
	{
		// Entry is deferred unless leaving the current state returned ASR_NORMAL. In that case
		// nothing below runs, and the target is kept by the deferral.
		TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
		if (AlSaRet != TAlSaRet.ASR_NORMAL)
		{
			AplazaEstado_In_AtendiendoGarfio(AlSaRet, DescPos);
			return;
		}

		// Hook events are ignored for a while from entry, so the same hook does not restart this
		// state while it is handled.
		m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_MIRA_EL_GARFIO, FRAMES_PARADO_AL_FINAL);

		m_descposTargetATG.CopyFrom(DescPos);

		SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_GARFIO, TSubEstadoIndep.SSTI_NULO);
		// Any movement in progress is stopped before the new walk is issued.
		m_pGMov.Para();
		PonEnSubEstado_In_AtendiendoGarfio_YendoHastaGarfio();
	}
	private void PonEnSubEstado_In_AtendiendoGarfio_YendoHastaGarfio()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoGarfio(TSubEstadoIndep.SSTI_ATG_YENDO);

		SetSubEstadoIn(TSubEstadoIndep.SSTI_ATG_YENDO);
		VeAPunto(m_descposTargetATG, 3f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);
	}
	private void PonEnSubEstado_In_AtendiendoGarfio_MirandoAlrededor()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoGarfio(TSubEstadoIndep.SSTI_ATG_MIRANDO_ALREDEDOR);

		SetSubEstadoIn(TSubEstadoIndep.SSTI_ATG_MIRANDO_ALREDEDOR);
		m_pVigilador.MirarAlrededor();
		PonPegote(ID_PEGOTE_ANIM_MIRAR_SORPRENDIDO, TIEMPO_SORPRESA_ATG);
	}
	/// <summary>
	/// Dispatches to the substate handler each tick, unless the general watch test took over.
	/// </summary>
	private void Run_In_AtendiendoGarfio() //CAlemanScript
	{
		if (!TestSucedeAlgoEnVigilancia(false))
		{
			switch (m_SubEstadoIn)
			{
				case TSubEstadoIndep.SSTI_ATG_YENDO:
					SubRun_In_AtendiendoGarfio_YendoHastaGarfio();
					break;
				case TSubEstadoIndep.SSTI_ATG_MIRANDO_ALREDEDOR:
					SubRun_In_AtendiendoGarfio_MirandoAlrededor();
					break;
			}
		}
	}
	/// <summary>
	/// On arrival the guard looks around. On failure the hook stays ignored for the same period and
	/// the script resumes.
	/// </summary>
	private void SubRun_In_AtendiendoGarfio_YendoHastaGarfio()
	{
		switch (m_pGMov.GetEstado())
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				PonEnSubEstado_In_AtendiendoGarfio_MirandoAlrededor();
				break;
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				// En cas d'error que s'enrecordi de no mirar mes aquest garfio si existeix.
				m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_MIRA_EL_GARFIO, FRAMES_PARADO_AL_FINAL);
				VuelveAlScriptSiHay();
				break;
		}
	}
	/// <summary>
	/// Either end of looking around, done or failed, removes the overlay and returns to the script.
	/// </summary>
	private void SubRun_In_AtendiendoGarfio_MirandoAlrededor()
	{
		CVigilador.TEstadoPublico EstadoPub = m_pVigilador.GetEstadoPublico();
		if (EstadoPub == CVigilador.TEstadoPublico.STP_CUMPLIDO || EstadoPub == CVigilador.TEstadoPublico.STP_FALLADO)
		{
			QuitaPegote();
			VuelveAlScriptSiHay();
		}
	}
	//}}	
	//{{Estado AtendiendoMolotov
	private void AlSalirDelSubEstadoActual_In_AtendiendoMolotov(TSubEstadoIndep SubEstadoProximo)
	{
		// Visibility flag 10 is cleared on every substate change in this state, whatever the
		// current substate.
		m_pBicho.GetFlagsVisibilidad().Clear(10);

		switch (m_SubEstadoIn)
		{
			case TSubEstadoIndep.SSTI_ATM_DANDO_ALARMA:
				QuitaSecuenciaAle();
				break;
			case TSubEstadoIndep.SSTI_ATM_YENDO_A_PUNTO:
				m_pGMov.Para();
				break;
			case TSubEstadoIndep.SSTI_ATM_MIRANDO_ALREDEDOR:
				m_pVigilador.Para();
				break;
			case TSubEstadoIndep.SSTI_ATM_ESPERANDO:
			case TSubEstadoIndep.SSTI_NULO:
				break;
		}

		// Runs after the per-substate cleanup, so any sequence still set is removed even for
		// substates that don't stop one themselves.
		QuitaSecuenciaAleSiPuesta();
	}
	private void AplazaEstado_In_AtendiendoMolotov(TAlSaRet AlSaRet, TDescriptorPosicion DescPos)
	{
		// Ponemos estos estados nominales para que cuando salgan del estado de transicion sepa que nos hemos quedado a medias.
		m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
		m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_MOLOTOV;
		m_DescposMolotovInATM.CopyFrom(DescPos);

		EjecutaEstadoIntermedio(AlSaRet);
	}
	// Llamar siempre con {AlSaRet=AL_SALIR_NO_ENFUNDA}
	private void PonEnEstado_In_AtendiendoMolotov(TDescriptorPosicion DescPos)
	{
		// A position without a sector cannot be attended, so control goes straight back to the
		// script without changing state.
		if (DescPos.pSector != null)
		{
			TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);
			if (AlSaRet != TAlSaRet.ASR_NORMAL)
			{
				AplazaEstado_In_AtendiendoMolotov(AlSaRet, DescPos);
				return;
			}

			SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_MOLOTOV, TSubEstadoIndep.SSTI_NULO);

			m_pGMov.Para();

			m_DescposMolotovInATM.CopyFrom(DescPos);

			PonPegote(ID_PEGOTE_ANIM_MIRAR_SORPRENDIDO, TIEMPO_SORPRESA_ATM);

			PonEnSubEstado_In_AtendiendoMolotov_DandoAlarma();
		}
		else
		{
			VuelveAlScriptSiHay();
		}
	}
	private void Run_In_AtendiendoMolotov() //CAlemanScript
	{
		if (!TestSucedeAlgoEnVigilancia(true))
		{
			switch (m_SubEstadoIn)
			{
				case TSubEstadoIndep.SSTI_ATM_DANDO_ALARMA:
					SubRun_In_AtendiendoMolotov_DandoAlarma();
					break;
				case TSubEstadoIndep.SSTI_ATM_ESPERANDO:
					SubRun_In_AtendiendoMolotov_Esperando();
					break;
				case TSubEstadoIndep.SSTI_ATM_YENDO_A_PUNTO:
					SubRun_In_AtendiendoMolotov_YendoAPunto();
					break;
				case TSubEstadoIndep.SSTI_ATM_MIRANDO_ALREDEDOR:
					SubRun_In_AtendiendoMolotov_MirandoAlrededor();
					break;
			}
		}
	}
	/// <summary>
	/// Turns toward the molotov and plays sequence 471. If that animation has no time mark 471, the
	/// alarm is raised at once. Otherwise SubRun raises it when the sequence reaches the mark.
	/// </summary>
	private void PonEnSubEstado_In_AtendiendoMolotov_DandoAlarma()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoMolotov(TSubEstadoIndep.SSTI_ATM_DANDO_ALARMA);

		SetSubEstadoIn(TSubEstadoIndep.SSTI_ATM_DANDO_ALARMA);

		m_pGMov.GiraHaciaPos(m_DescposMolotovInATM, TipoGiro.TIPO_GIRO_RAPIDO);
		PonSecuenciaAle(471u, true);
		if (!m_pGestorAnimPeaton.TestTieneMarcaDeTiempo(471u))
		{
			LanzaAlarma(false); // Sin sonido, el sonido se lanza cuando acaba de leer el cartel.
		}
	}
	private void PonEnSubEstado_In_AtendiendoMolotov_Esperando()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoMolotov(TSubEstadoIndep.SSTI_ATM_ESPERANDO);

		SetSubEstadoIn(TSubEstadoIndep.SSTI_ATM_ESPERANDO);

		// Counted down by the waiting substate. Only an exact zero ends the wait, so a start value
		// of 3 moves on at the third tick.
		m_iTimerATM = TIEMPO_ESPERANDO_MOLOTOV;
	}
	private void PonEnSubEstado_In_AtendiendoMolotov_YendoAPunto()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoMolotov(TSubEstadoIndep.SSTI_ATM_YENDO_A_PUNTO);

		SetSubEstadoIn(TSubEstadoIndep.SSTI_ATM_YENDO_A_PUNTO);
		// A guard that may not leave its spot shrugs instead, and molotov events are ignored for a
		// while so the same one is not read again at once.
		if (TestPuedeSalirDelSitio())
		{
			VeAPunto(m_DescposMolotovInATM, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);
		}
		else
		{
			// Se pone durante un tiempo a cero hemos de evitar leer el mismo cartel varias veces en poco tiempo.
			m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_MOLOTOV, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);
			PonEnModo_Independiente(TEstadoIndep.STI_ENCOGIENDO_HOMBROS);
		}
	}
	private void PonEnSubEstado_In_AtendiendoMolotov_MirandoAlrededor()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoMolotov(TSubEstadoIndep.SSTI_ATM_MIRANDO_ALREDEDOR);

		SetSubEstadoIn(TSubEstadoIndep.SSTI_ATM_MIRANDO_ALREDEDOR);
		m_pVigilador.MirarAlrededor();
	}
	private void SubRun_In_AtendiendoMolotov_DandoAlarma()
	{
		if (m_pGestorAnimPeaton.TestTieneMarcaDeTiempo(471u) && m_pGestorAnimPeaton.CompruebaSecuenciaEstaEnMarcaDeTiempo(471u, null))
		{
			LanzaAlarma(false);
		}

		// Waiting starts only once both the animation and the turn have stopped running.
		if (m_pGestorAnimPeaton.GetEstado() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO && m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			PonEnSubEstado_In_AtendiendoMolotov_Esperando();
		}
	}
	private void SubRun_In_AtendiendoMolotov_Esperando()
	{
		m_iTimerATM--;
		if (m_iTimerATM == 0)
		{
			PonEnSubEstado_In_AtendiendoMolotov_YendoAPunto();
		}
	}
	private void SubRun_In_AtendiendoMolotov_YendoAPunto()
	{
		// Any movement state other than running, including paused or failed, moves on to looking
		// around.
		if (m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			PonEnSubEstado_In_AtendiendoMolotov_MirandoAlrededor();
		}
	}
	private void SubRun_In_AtendiendoMolotov_MirandoAlrededor()
	{
		if (m_pVigilador.GetEstadoPublico() != CVigilador.TEstadoPublico.STP_EJECUTANDO)
		{
			VuelveAlScriptSiHay();
		}
	}
	//}}	
	//{{Estado DarAlarmaTarget
	private void AplazaEstado_In_DarAlarmaTarget(TAlSaRet _AlSaRet, CTargetVisto Target)
	{
		// Ponemos estos estados nominales para que cuando salgan del estado de transicion sepa que nos hemos quedado a medias.
		m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
		m_EstadoInRes = TEstadoIndep.STI_DANDO_ALARMA;
		m_TargetInDarAlarmaTarget.CopyFrom(Target);

		EjecutaEstadoIntermedio(_AlSaRet);
	}
	private void PonEnEstado_In_DarAlarmaTarget(CTargetVisto Target)
	{
		TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);
		if (AlSaRet != TAlSaRet.ASR_NORMAL)
		{
			AplazaEstado_In_DarAlarmaTarget(AlSaRet, Target);
			return;
		}

		m_TargetInDarAlarmaTarget.CopyFrom(Target);

		// At least 100 ticks in this state, even if animation and turn end sooner.
		m_iTimerInDandoAlarma = 100;
		SetEstadoIn(TEstadoIndep.STI_DANDO_ALARMA, TSubEstadoIndep.SSTI_NULO);
		SetSubEstadoIn(TSubEstadoIndep.SSTI_DANDO_ALARMA_TARGET);
		m_pGMov.Para();
		m_pGMov.GiraHaciaPos(Target.GetDescPos(), TipoGiro.TIPO_GIRO_RAPIDO);
		PonSecuenciaAle(471u, true);
		// Without time mark 471 the alarm sounds play at entry. With it, they play from
		// Run_In_DarAlarmaTarget at the mark. The spoken line depends on the guard's language
		// flag, and with neither flag only the logical sound plays.
		if (!m_pGestorAnimPeaton.TestTieneMarcaDeTiempo(471u))
		{
			PrimSonidos.PlaySonidoLogico(Base.STR2FLI('A', 'L', 'A', 'R'), m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho);
			if (m_pBicho.GetHabloEnAleman())
			{
				PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'L', '0', '2'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "AL02", VOLUMEN_SONIDO);
			}
			else
				if (m_pBicho.GetHabloEnJapones())
				{
					PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('J', 'P', '0', '2'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "JP02", VOLUMEN_SONIDO);
				}
		}
	}
	private void Run_In_DarAlarmaTarget() //CAlemanScript
	{
		if (!TestSucedeAlgoEnVigilancia(true))
		{
			if (m_iTimerInDandoAlarma != 0)
			{
				m_iTimerInDandoAlarma--;
			}
			if (m_pGestorAnimPeaton.TestTieneMarcaDeTiempo(471u) && m_pGestorAnimPeaton.CompruebaSecuenciaEstaEnMarcaDeTiempo(471u, null)) // Cuando llega a leer el cartel.
			{
				PrimSonidos.PlaySonidoLogico(Base.STR2FLI('A', 'L', 'A', 'R'), m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho);
				if (m_pBicho.GetHabloEnAleman())
				{
					PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'L', '0', '2'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "AL02", VOLUMEN_SONIDO);
				}
				else
					if (m_pBicho.GetHabloEnJapones())
					{
						PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('J', 'P', '0', '2'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "JP02", VOLUMEN_SONIDO);
					}
			}
			// Re-turns whenever the target leaves the 5 tolerance, which keeps movement running
			// and so delays the exit below.
			if (!Misc.CompruebaEstaEncaradoATargetVisto(m_pBicho, m_TargetInDarAlarmaTarget, 5f))
			{
				m_pGMov.Para();
				m_pGMov.GiraHaciaPos(m_TargetInDarAlarmaTarget.GetDescPos(), TipoGiro.TIPO_GIRO_RAPIDO);
			}

			// The script resumes only when animation and movement have stopped and the minimum
			// timer is spent.
			if (m_pGestorAnimPeaton.GetEstado() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO && m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO && m_iTimerInDandoAlarma == 0)
			{
				VuelveAlScriptSiHay();
			}
		}
	}
	//}}	
	//{{Estado EncogerHombros
	private void AplazaEstado_In_EncogerHombros(TAlSaRet _AlSaRet)
	{
		// Ponemos estos estados nominales para que cuando salgan del estado de transicion sepa que nos hemos quedado a medias.
		m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
		m_EstadoInRes = TEstadoIndep.STI_ENCOGIENDO_HOMBROS;

		EjecutaEstadoIntermedio(_AlSaRet);
	}
	private void PonEnEstado_In_EncogerHombros()
	{
		// Re-entry while already shrugging is ignored, so the running shrug animation is not
		// restarted.
		if (m_EstadoGl != TEstadoGlobal.STG_INDEPENDIENTE || m_EstadoIn != TEstadoIndep.STI_ENCOGIENDO_HOMBROS)
		{
			TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);
			if (AlSaRet != TAlSaRet.ASR_NORMAL)
			{
				AplazaEstado_In_EncogerHombros(AlSaRet);
				return;
			}

			SetEstadoIn(TEstadoIndep.STI_ENCOGIENDO_HOMBROS, TSubEstadoIndep.SSTI_NULO);
			SetSubEstadoIn(TSubEstadoIndep.SSTI_ENCOGIENDO_HOMBROS);
			m_pGMov.Para();

			// The shrug sequence depends on the logical posture: normal, lying or crouching, and
			// kneeling each have their own. Any other posture keeps the initial value.
			uint uFotograma = TIEMPO_INFINITO_BEBIENDO;
			switch (m_pBicho.GetGEL().GetEstadoLogico())
			{
				case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
					uFotograma = 785u;
					break;
				case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
				case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
					uFotograma = 787u;
					break;
				case CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO:
					uFotograma = 786u;
					break;
			}
			PonSecuenciaAle(uFotograma, true);
		}
	}
	private void Run_In_EncogerHombros() //CAlemanScript
	{
		if (!TestSucedeAlgoEnVigilancia(true))
		{
			// The shrug ends when its animation stops, unless the watch test takes over first.
			if (m_pGestorAnimPeaton.GetEstado() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
			{
				VuelveAlScriptSiHay();
			}
		}
	}
	//}}	
	//{{Estado AtendiendoFoso
	private void AlSalirDelSubEstadoActual_In_AtendiendoFoso(TSubEstadoIndep SubEstadoProximo)
	{
		switch (m_SubEstadoIn)
		{
			case TSubEstadoIndep.SSTI_ATF_MIRANDO_ALREDEDOR:
				m_pVigilador.Para();
				break;
			case TSubEstadoIndep.SSTI_ATF_AGACHANDOSE:
				QuitaSecuenciaAleSiPuesta();
				break;
			case TSubEstadoIndep.SSTI_ATF_DANDO_ALARMA:
				QuitaSecuenciaAleSiPuesta();
				break;
			case TSubEstadoIndep.SSTI_NULO:
			case TSubEstadoIndep.SSTI_ATF_YENDO:
				break;
		}
	}
	private void AplazaEstado_In_AtendiendoFoso(TAlSaRet AlSaRet, CBicho pBicho)
	{
		// Ponemos estos estados nominales para que cuando salgan del estado de transicion sepa que nos hemos quedado a medias.
		m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
		m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_FOSO;
		// Stores the pit body and the state to resume when entry is deferred.
		m_pBicho_Foso_in_ATF = pBicho;

		EjecutaEstadoIntermedio(AlSaRet);
	}

	private void PonEnEstado_In_AtendiendoFoso(CBicho pBicho)
	{
		TAlSaRet AlSaRet;

		AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
		if (AlSaRet != TAlSaRet.ASR_NORMAL)
		{
			AplazaEstado_In_AtendiendoFoso(AlSaRet, pBicho);
			return;
		}

		m_pBicho_Foso_in_ATF = pBicho;
		// The orange trace is first placed with -1. It is placed again with a fading duration only
		// if the guard cannot leave.
		PonTrazaNaranja(m_pBicho_Foso_in_ATF, -1);

		SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_FOSO, TSubEstadoIndep.SSTI_NULO);
		m_pGMov.Para();

		// A guard that cannot leave its spot shrugs, and pit events are ignored for a while to
		// avoid repeating the same reaction.
		if (TestPuedeSalirDelSitio())
		{
			PonEnSubEstado_In_AtendiendoFoso_YendoHastaFoso();
		}
		else
		{
			PonTrazaNaranja(m_pBicho_Foso_in_ATF, TICKS_TRAZA_NARANJA_DESVANECIENTE);
			// Se pone durante un tiempo a cero hemos de evitar leer el mismo cartel varias veces en poco tiempo.
			m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_MIRA_LA_TRAMPA_FOSO, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);
			PonEnModo_Independiente(TEstadoIndep.STI_ENCOGIENDO_HOMBROS);
		}
	}
	private void PonEnSubEstado_In_AtendiendoFoso_YendoHastaFoso()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoFoso(TSubEstadoIndep.SSTI_ATF_YENDO);

		SetSubEstadoIn(TSubEstadoIndep.SSTI_ATF_YENDO);
		// Approaches the pit body itself rather than a stored position.
		VeABicho(m_pBicho_Foso_in_ATF, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoUso.USO_APROXIMAR);
	}
	private void PonEnSubEstado_In_AtendiendoFoso_MirandoAlrededor()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoFoso(TSubEstadoIndep.SSTI_ATF_MIRANDO_ALREDEDOR);

		SetSubEstadoIn(TSubEstadoIndep.SSTI_ATF_MIRANDO_ALREDEDOR);
		m_pVigilador.MirarAlrededor();
		PonPegote(ID_PEGOTE_ANIM_MIRAR_SORPRENDIDO, TIEMPO_SORPRESA_ATF);
	}
	private void PonEnSubEstado_In_AtendiendoFoso_Agachandose()
	{
		AlSalirDelSubEstadoActual_In_AtendiendoFoso(TSubEstadoIndep.SSTI_ATF_AGACHANDOSE);
		SetSubEstadoIn(TSubEstadoIndep.SSTI_ATF_AGACHANDOSE);
		PonSecuenciaAle(544u, true);
	}
	private void PonEnSubEstado_In_AtendiendoFoso_DandoAlarma()
	{
		// The argument does not affect cleanup. AlSalirDelSubEstadoActual_In_AtendiendoFoso
		// switches only on the current m_SubEstadoIn.
		AlSalirDelSubEstadoActual_In_AtendiendoFoso(TSubEstadoIndep.SSTI_ATF_MIRANDO_ALREDEDOR);

		SetSubEstadoIn(TSubEstadoIndep.SSTI_ATF_DANDO_ALARMA);
		// As with the molotov, the alarm is raised at once only when animation 471 has no time
		// mark to raise it later.
		if (!m_pGestorAnimPeaton.TestTieneMarcaDeTiempo(471u))
		{
			LanzaAlarma(false);
		}
		PonSecuenciaAle(471u, true);
	}
	/// <summary>
	/// Dispatches the four pit substates each tick, unless the general watch test, called with
	/// false, took over.
	/// </summary>
	private void Run_In_AtendiendoFoso() //CAlemanScript
	{
		if (!TestSucedeAlgoEnVigilancia(false))
		{
			switch (m_SubEstadoIn)
			{
				case TSubEstadoIndep.SSTI_ATF_YENDO:
					SubRun_In_AtendiendoFoso_YendoHastaFoso();
					break;
				case TSubEstadoIndep.SSTI_ATF_MIRANDO_ALREDEDOR:
					SubRun_In_AtendiendoFoso_MirandoAlrededor();
					break;
				case TSubEstadoIndep.SSTI_ATF_AGACHANDOSE:
					SubRun_In_AtendiendoFoso_Agachandose();
					break;
				case TSubEstadoIndep.SSTI_ATF_DANDO_ALARMA:
					SubRun_In_AtendiendoFoso_DandoAlarma();
					break;
			}
		}
	}
}
