/*
 * Runs the per-tick AI for an allied character in two states: holding a posted position, and
 * taking up a position at a window. In each state a Run method first rebuilds the current target
 * from the senses, then dispatches on m_SubEstadoIndep to a SubRun handler. In the posted state,
 * Run_STI_APOSTADO stores the latest sensation as a bit in m_uEventosAPO. Each handler asks
 * TestEventos_APO which bit wins under its own mask, then checks the movement manager or shooter
 * before calling PasaEstadoAPO or FinDeEstado. The window state is entered through one of two
 * PonEnEstado_STI_APOSTADO_VENTANA overloads and advances through PonEnSubEstado methods, each of
 * which sets the substate and starts a movement, posture or weapon action that a SubRun handler
 * then polls until it ends.
 */
using UnityEngine;

public partial class CAliadoScript : CCompor
{
	/// <summary>
	/// Runs the posted state for one tick: it counts down the timer, rebuilds the event bits and
	/// target from the senses, and then runs the handler for the current substate.
	/// </summary>
	private void Run_STI_APOSTADO()
	{
		// Saturating countdown, one step per tick. The substate handlers read a zero m_uTimerAPO
		// as permission to draw and shoot again.
		if (this.m_uTimerAPO != 0U)
		{
			this.m_uTimerAPO -= 1U;
		}
		// Resets the events to 1, the value TestEventos_APO reports as "no event". A sensation
		// read later in this tick can overwrite it with 4 or 16, so an event lasts only for the
		// tick in which it is sensed.
		this.m_uEventosAPO = 1U;
		// Releases last tick's target before reading new sensations. QuitaAtacante here balances
		// the SumaAtacante made when the target was assigned, so each bicho's attacker count stays
		// right even when the same target is assigned again below.
		if (this.m_TargetVisto_STI_APOSTADO.Asignado())
		{
			this.m_TargetVisto_STI_APOSTADO.GetBichoAunqueSeaDummy().QuitaAtacante();
			if (this.m_pSentidosCh != null)
			{
				this.m_pSentidosCh.SetBichoAlQueEstoyAtacando(null);
			}
			this.m_TargetVisto_STI_APOSTADO.Clear();
			// The stored sound position is cleared only when a target had been assigned. A sound
			// position kept with no target survives into later ticks.
			this.m_DescPosSonidoAPO.Posicion = TVector3.Zero;
			this.m_DescPosSonidoAPO.pSector = null;
		}
		// Sensations are taken only while bit 4096 of m_uFlagsChusma is set. Otherwise
		// m_uEventosAPO stays 1 and the handlers see no event.
		if ((this.m_uFlagsChusma & 4096U) != 0U && this.m_pSentidosCh != null && this.m_pSentidosCh.TestHayEventoInteres())
		{
			CSentidosChusma.TSensacion eventoInteres = this.m_pSentidosCh.GetEventoInteres();
			switch (eventoInteres.Evento)
			{
				case CSentidosChusma.TEvento.EV_VER_ENEMIGO:
				case CSentidosChusma.TEvento.EV_VER_HAB_ENEMIGO:
				case CSentidosChusma.TEvento.EV_COL_ENEMIGO:
					// Seen or collided enemies become the target and register this character as
					// attacking them. Event bit 4 marks the tick.
					this.m_TargetVisto_STI_APOSTADO.Asigna(eventoInteres.TargetVisto);
					this.m_TargetVisto_STI_APOSTADO.GetBichoAunqueSeaDummy().SumaAtacante();
					this.m_pSentidosCh.SetBichoAlQueEstoyAtacando(this.m_TargetVisto_STI_APOSTADO.GetBichoAunqueSeaDummy());
					this.m_uEventosAPO = 4U;
					break;
				case CSentidosChusma.TEvento.EV_OIR_DISPARO_ENEMIGO:
				case CSentidosChusma.TEvento.EV_OIR_HAB_ENEMIGO:
					// Heard enemies do not set a target. Only their position is copied for a later
					// turn, and event bit 16 marks the tick.
					this.m_DescPosSonidoAPO.CopyFrom(eventoInteres.DescPos);
					this.m_uEventosAPO = 16U;
					break;
				default:
					break;
			}
		}
		switch (this.m_SubEstadoIndep)
		{
			case CAliadoScript.TSubEstadoIndep.SSTI_APO_CAMBIA_POSTURA:
				this.SubRun_SSTI_APO_CAMBIA_POSTURA();
				break;
			case CAliadoScript.TSubEstadoIndep.SSTI_APO_ESPERA:
				this.SubRun_SSTI_APO_ESPERA();
				break;
			case CAliadoScript.TSubEstadoIndep.SSTI_APO_GIRA_POS_INICIAL:
				this.SubRun_SSTI_APO_GIRA_POS_INICIAL();
				break;
			case CAliadoScript.TSubEstadoIndep.SSTI_APO_DISPARA_DESENFUNDA:
				this.SubRun_SSTI_APO_DISPARA_DESENFUNDA();
				break;
			case CAliadoScript.TSubEstadoIndep.SSTI_APO_ESPERA_FIN_DISPARO:
				this.SubRun_SSTI_APO_ESPERA_FIN_DISPARO();
				break;
			case CAliadoScript.TSubEstadoIndep.SSTI_APO_DISPARA_ESPERA_ENFUNDADO:
				this.SubRun_SSTI_APO_DISPARA_ESPERA_ENFUNDADO();
				break;
			case CAliadoScript.TSubEstadoIndep.SSTI_APO_GIRA_HACIA_POS:
				this.SubRun_SSTI_APO_GIRA_HACIA_POS();
				break;
			case CAliadoScript.TSubEstadoIndep.SSTI_APO_PAUSA_DESPUES_DISPARO_GIRO:
				this.SubRun_SSTI_APO_PAUSA_DESPUES_DISPARO_GIRO();
				break;
			default:
				break;
		}
	}
	/// <summary>
	/// Waits for the posture change started by the movement manager to end; failure counts the same
	/// as success.
	/// </summary>
	private void SubRun_SSTI_APO_CAMBIA_POSTURA()
	{
		switch (this.m_pGMov.GetEstado())
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				// Only bit 268435456 is tested here. If it is present the state ends; otherwise
				// the periscope view is enabled at the posture's height before turning to the
				// initial heading.
				if (this.TestEventos_APO(268435456U) != 1U)
				{
					this.FinDeEstado();
				}
				else
				{
					this.m_pBicho.GetVista().ActivaPeriscopio(this.m_pBicho.GetGEL().GetAlturaPeriscopio());
					this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_GIRA_POS_INICIAL);
				}
				break;
		}
	}
	private void SubRun_SSTI_APO_ESPERA()
	{
		// The mask 268435476 is 268435456 + 16 + 4, so all three event bits are considered while
		// waiting.
		uint uEvento = this.TestEventos_APO(268435476U);
		if (uEvento != 1U)
		{
			CAliadoScript.EV_DISPARA_SONIDO ev_DISPARA_SONIDO = (CAliadoScript.EV_DISPARA_SONIDO)uEvento;
			switch (ev_DISPARA_SONIDO)
			{
				case CAliadoScript.EV_DISPARA_SONIDO.EV_TARGET_VISTO:
					// 146 is passed through to the watcher unchanged, as it is at every other
					// FijaVistaEnTarget call in this file.
					if (this.m_pVigilador != null)
						this.m_pVigilador.FijaVistaEnTarget(this.m_TargetVisto_STI_APOSTADO, 146U);
					this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_DISPARA_DESENFUNDA);
					break;
				case CAliadoScript.EV_DISPARA_SONIDO.EV_SONIDO_OIDO:
					this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_GIRA_HACIA_POS);
					break;
				case CAliadoScript.EV_DISPARA_SONIDO.EV_CAMBIO_A_MODO_NO_AGRESIVO:
					this.FinDeEstado();
					break;
			}
		}
	}
	private void SubRun_SSTI_APO_GIRA_POS_INICIAL()
	{
		bool bSinEvento = true;
		// Until the character is flagged as posted, the mask keeps only bit 268435456, so sight
		// and sound are ignored during the first turn. After that, all three bits react.
		uint uEvento = this.TestEventos_APO(this.m_pBicho.EstaApostado() ? 268435476U : 268435456U);
		if (uEvento != 1U)
		{
			bSinEvento = false;
			// Any reported event cancels the turn in progress before the switch picks the next
			// substate.
			this.m_pGMov.Para();
			CAliadoScript.EV_DISPARA_SONIDO ev_DISPARA_SONIDO = (CAliadoScript.EV_DISPARA_SONIDO)uEvento;
			switch (ev_DISPARA_SONIDO)
			{
				case CAliadoScript.EV_DISPARA_SONIDO.EV_TARGET_VISTO:
					if (this.m_pVigilador != null)
						this.m_pVigilador.FijaVistaEnTarget(this.m_TargetVisto_STI_APOSTADO, 146U);
					this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_DISPARA_DESENFUNDA);
					break;
				case CAliadoScript.EV_DISPARA_SONIDO.EV_SONIDO_OIDO:
					this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_GIRA_HACIA_POS);
					break;
				case CAliadoScript.EV_DISPARA_SONIDO.EV_CAMBIO_A_MODO_NO_AGRESIVO:
					this.FinDeEstado();
					break;
			}
		}
		if (bSinEvento)
		{
			switch (this.m_pGMov.GetEstado())
			{
				case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
					break;
				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
					// The first completed turn marks the character as posted. Unless its parapet
					// was destroyed, that turn also registers a movable parapet centred on the
					// current heading in degrees, ANG_PARAPETO_MOVIL wide to each side.
					if (!this.m_pBicho.EstaApostado())
					{
						this.m_pBicho.PonFlagApostado();
						if (!this.m_bParapetoDestruido)
							this.m_InfoChusma.DatosApostado.SetParapetoMovil(3U, this.m_pBicho.GetAngulo().GetGrados(), ANG_PARAPETO_MOVIL, ANG_PARAPETO_MOVIL, this.m_pBicho);
					}
					this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_ESPERA);
					break;
				// Any movement state other than executing, completed or failed also moves on to
				// waiting, so the turn cannot hang on an unexpected state.
				default:
					this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_ESPERA);
					break;
			}
		}
	}
	private void SubRun_SSTI_APO_DISPARA_DESENFUNDA()
	{
		bool bSinEvento = true;
		// The weapon counts as drawn when a shooter exists and is not in the middle of drawing.
		// Any other shooter state, including idle, passes.
		bool bDesenfundado = this.m_pDisparador != null && this.m_pDisparador.GetEstado() != CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA;
		uint uEvento = this.TestEventos_APO(268435476U);
		if (uEvento != 1U)
		{
			bSinEvento = false;
			CAliadoScript.EV_DISPARA_SONIDO ev_DISPARA_SONIDO = (CAliadoScript.EV_DISPARA_SONIDO)uEvento;
			switch (ev_DISPARA_SONIDO)
			{
				case CAliadoScript.EV_DISPARA_SONIDO.EV_TARGET_VISTO:
					// While still drawing, a seen target leaves the substate unchanged and is
					// retried on the next tick, provided the senses report it again.
					if (!bDesenfundado)
					{
						break;
					}
					if (this.m_pVigilador != null)
						this.m_pVigilador.FijaVistaEnTarget(this.m_TargetVisto_STI_APOSTADO, 146U);
					// If DisparoATarget returns false, the substate stays, and the shot is retried
					// on later ticks while the target is still seen.
					if (this.m_pDisparador != null && this.m_pDisparador.DisparoATarget(this.m_TargetVisto_STI_APOSTADO))
						this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_ESPERA_FIN_DISPARO);
					break;
				case CAliadoScript.EV_DISPARA_SONIDO.EV_SONIDO_OIDO:
					this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_GIRA_HACIA_POS);
					break;
				case CAliadoScript.EV_DISPARA_SONIDO.EV_CAMBIO_A_MODO_NO_AGRESIVO:
					// Leaving aggressive mode holsters the weapon first. The holster substate then
					// ends the posted state when it sees the same event again.
					this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_DISPARA_ESPERA_ENFUNDADO);
					break;
			}
		}
		// With no event and the weapon drawn, the character pauses and then turns back to its
		// initial heading, rather than waiting in place.
		if (bSinEvento && bDesenfundado)
		{
			this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_PAUSA_DESPUES_DISPARO_GIRO);
		}
	}
	private void SubRun_SSTI_APO_ESPERA_FIN_DISPARO()
	{
		if (this.m_pDisparador != null)
		{
			// Only a completed or failed shot moves on to holstering; every other shooter state
			// keeps polling.
			switch (this.m_pDisparador.GetEstado())
			{
				case CGestorDisparador.TEstado.ST_CUMPLIDO:
				case CGestorDisparador.TEstado.ST_FALLADO:
					this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_DISPARA_ESPERA_ENFUNDADO);
					break;
			}
		}
	}
	private void SubRun_SSTI_APO_DISPARA_ESPERA_ENFUNDADO()
	{
		bool bSinEvento = true;
		// Mirrors bDesenfundado: true unless the shooter is missing or still holstering.
		bool bEnfundado = this.m_pDisparador != null && this.m_pDisparador.GetEstado() != CGestorDisparador.TEstado.ST_EJEC_ENFUNDA;
		uint uEvento = this.TestEventos_APO(268435476U);
		if (uEvento != 1U)
		{
			bSinEvento = false;
			CAliadoScript.EV_DISPARA_SONIDO ev_DISPARA_SONIDO = (CAliadoScript.EV_DISPARA_SONIDO)uEvento;
			switch (ev_DISPARA_SONIDO)
			{
				case CAliadoScript.EV_DISPARA_SONIDO.EV_TARGET_VISTO:
					if (this.m_pVigilador != null)
						this.m_pVigilador.FijaVistaEnTarget(this.m_TargetVisto_STI_APOSTADO, 146U);
					// Drawing again needs both the holster to be finished and the cooldown
					// m_uTimerAPO to have reached zero. Until then, a seen target only keeps the
					// view fixed on it.
					if (this.m_uTimerAPO == 0U && bEnfundado)
						this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_DISPARA_DESENFUNDA);
					break;
				case CAliadoScript.EV_DISPARA_SONIDO.EV_SONIDO_OIDO:
					this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_GIRA_HACIA_POS);
					break;
				case CAliadoScript.EV_DISPARA_SONIDO.EV_CAMBIO_A_MODO_NO_AGRESIVO:
					this.FinDeEstado();
					break;
			}
		}
		if (bSinEvento && this.m_uTimerAPO == 0U && bEnfundado)
		{
			this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_PAUSA_DESPUES_DISPARO_GIRO);
		}
	}
	private void SubRun_SSTI_APO_GIRA_HACIA_POS()
	{
		bool bSinEvento = true;
		// The mask 268435460 is 268435456 + 4 and leaves out the sound bit 16, so new sounds do
		// not interrupt a turn toward a heard position.
		uint uEvento = this.TestEventos_APO(268435460U);
		if (uEvento != 1U)
		{
			bSinEvento = false;
			// Sight or a mode change stops the turn. If the target is seen while m_uTimerAPO is
			// still running, the character stays in this substate without moving.
			this.m_pGMov.Para();
			CAliadoScript.EV_DISPARA_SONIDO ev_DISPARA_SONIDO = (CAliadoScript.EV_DISPARA_SONIDO)uEvento;
			if (ev_DISPARA_SONIDO != CAliadoScript.EV_DISPARA_SONIDO.EV_TARGET_VISTO)
			{
				if (ev_DISPARA_SONIDO == CAliadoScript.EV_DISPARA_SONIDO.EV_CAMBIO_A_MODO_NO_AGRESIVO)
				{
					this.FinDeEstado();
				}
			}
			else
			{
				if (this.m_pVigilador != null)
					this.m_pVigilador.FijaVistaEnTarget(this.m_TargetVisto_STI_APOSTADO, 146U);
				if (this.m_uTimerAPO == 0U)
					this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_DISPARA_DESENFUNDA);
			}
		}
		if (bSinEvento)
		{
			// When no event interrupts, the finished or failed turn returns the character to plain
			// waiting.
			switch (this.m_pGMov.GetEstado())
			{
				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
					this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_ESPERA);
					break;
			}
		}
	}
	private void SubRun_SSTI_APO_PAUSA_DESPUES_DISPARO_GIRO()
	{
		bool bSinEvento = true;
		// The pause counter is decremented before the check at the end. A value of 3 on entry
		// moves back to GIRA_POS_INICIAL on the third quiet tick, once it reaches 0.
		if (this.m_uTiempoEsperaTrasDisparoGiro_APO != 0U)
		{
			this.m_uTiempoEsperaTrasDisparoGiro_APO -= 1U;
		}
		uint uEvento = this.TestEventos_APO(268435476U);
		if (uEvento != 1U)
		{
			bSinEvento = false;
			CAliadoScript.EV_DISPARA_SONIDO ev_DISPARA_SONIDO = (CAliadoScript.EV_DISPARA_SONIDO)uEvento;
			switch (ev_DISPARA_SONIDO)
			{
				case CAliadoScript.EV_DISPARA_SONIDO.EV_TARGET_VISTO:
					if (this.m_pVigilador != null)
						this.m_pVigilador.FijaVistaEnTarget(this.m_TargetVisto_STI_APOSTADO, 146U);
					this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_DISPARA_DESENFUNDA);
					break;
				case CAliadoScript.EV_DISPARA_SONIDO.EV_SONIDO_OIDO:
					this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_GIRA_HACIA_POS);
					break;
				case CAliadoScript.EV_DISPARA_SONIDO.EV_CAMBIO_A_MODO_NO_AGRESIVO:
					this.FinDeEstado();
					break;
			}
		}
		if (bSinEvento && this.m_uTiempoEsperaTrasDisparoGiro_APO == 0U)
		{
			this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_GIRA_POS_INICIAL);
		}
	}
	/// <summary>
	/// Picks one event bit from m_uEventosAPO under a mask, by priority: 268435456 first, then 4
	/// (seen), then 16 (heard). It returns 1 when none is set. Example: events 4 with mask
	/// 268435476 gives 4; events 16 with mask 268435460 gives 0 after masking, so 1 is returned.
	/// </summary>
	private uint TestEventos_APO(uint _uEvATestear)
	{
		uint uEvento = 1U;
		uint uEventos = this.m_uEventosAPO & _uEvATestear;
		if (uEventos != 1U)
		{
			if ((uEventos & 268435456U) != 0U)
			{
				uEvento = 268435456U;
			}
			else if ((uEventos & 4U) != 0U)
			{
				uEvento = 4U;
			}
			else if ((uEventos & 16U) != 0U)
			{
				uEvento = 16U;
			}
		}
		return uEvento;
	}
	/// <summary>
	/// Enters the window state from anywhere. It stores the window object, takes the destination
	/// position from its special info, and sets the posted flag. It stops listening to sounds and
	/// stops current movement before walking to the window.
	/// </summary>
	private void PonEnEstado_STI_APOSTADO_VENTANA(CBicho pBichoVentana, bool bCorriendo)
	{
		this.SetEstadoIn(CAliadoScript.TEstadoIndep.STI_APOSTADO_VENTANA);
		this.Pri_ActivaCache(true);
		this.m_pBichoVentana_STI_APOSTADO_VENTANA = pBichoVentana;
		// An explicit cast, so the window's special info must be a TInfoVentana; any other type
		// throws InvalidCastException.
		TInfoVentana infoVentana = (TInfoVentana)this.m_pBichoVentana_STI_APOSTADO_VENTANA.GetInfoEspecial();
		this.m_DescPos_STI_APOSTADO_VENTANA.Posicion = infoVentana.GetPosDestino();
		this.m_DescPos_STI_APOSTADO_VENTANA.pSector = infoVentana.GetSectorDestino();
		this.m_pBicho.PonFlagApostado();
		if (this.m_pSentidosCh != null)
		{
			this.m_pSentidosCh.SetAtiendoASonidos(false);
		}
		this.m_pGMov.Para();
		if (this.m_pVigilador != null)
		{
			this.m_pVigilador.Activar();
		}
		this.m_pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_5);
		this.PonEnSubEstado_SSTI_APV_YENDO_A_VENTANA(bCorriendo);
	}
	/// <summary>
	/// Re-enters the window state at the covered wait without walking or turning. It reuses the
	/// window already stored in m_pBichoVentana_STI_APOSTADO_VENTANA and only replaces the position
	/// to look toward.
	/// </summary>
	private void PonEnEstado_STI_APOSTADO_VENTANA(TDescriptorPosicion DescPos)
	{
		this.m_DescPos_STI_APOSTADO_VENTANA.CopyFrom(DescPos);
		this.PonEnSubEstado_SSTI_APV_ESPERANDO_A_CUBIERTO();
		this.m_InfoChusma.DatosApostado.SetEnVentana(3U, this.m_pBicho, this.m_pBichoVentana_STI_APOSTADO_VENTANA);
		this.m_pBicho.PonFlagApostado();
		if (this.m_pSentidosCh != null)
		{
			this.m_pSentidosCh.SetAtiendoASonidos(false);
		}
	}
	private void PonEnSubEstado_SSTI_APV_YENDO_A_VENTANA(bool bCorriendo)
	{
		this.SetSubEstadoIn(CAliadoScript.TSubEstadoIndep.SSTI_APV_YENDO_A_VENTANA);
		// Walks or runs to the window's position, choosing the speed from bCorriendo.
		// SubRun_SSTI_APV_YENDO_A_VENTANA polls the result.
		this.m_pGMov.VeAPunto(this.m_pBichoVentana_STI_APOSTADO_VENTANA.GetpDescPos(), this.GetVel(bCorriendo, false), bCorriendo, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, false, TTipoMovilidad.TMOV_ALEMAN, 75U);
	}
	private void PonEnSubEstado_SSTI_APV_GIRANDO_HACIA_VENTANA()
	{
		this.SetSubEstadoIn(CAliadoScript.TSubEstadoIndep.SSTI_APV_GIRANDO_HACIA_VENTANA);
		TAngulo AngHaciaFuera = new TAngulo();
		// The heading is the window's own angle plus 180 degrees, the same value used when
		// teleporting in the next substate.
		AngHaciaFuera.SetSuma(this.m_pBichoVentana_STI_APOSTADO_VENTANA.GetAngulo(), TAngulo.c_180_Ang);
		this.m_pGMov.GiraSobreMundo(AngHaciaFuera, TipoGiro.TIPO_GIRO_RAPIDO);
	}
	private void PonEnSubEstado_SSTI_APV_CAMBIANDO_A_VENTANA_ABAJO()
	{
		this.SetSubEstadoIn(CAliadoScript.TSubEstadoIndep.SSTI_APV_CAMBIANDO_A_VENTANA_ABAJO);
		TAngulo ang = new TAngulo();
		ang.SetSuma(this.m_pBichoVentana_STI_APOSTADO_VENTANA.GetAngulo(), TAngulo.c_180_Ang);
		// Snaps the character onto the window's position, facing, scenario and sector. It then
		// registers the window as occupied and makes the character non-pushable before the
		// window-down posture starts.
		this.m_pBicho.Teleport(this.m_pBichoVentana_STI_APOSTADO_VENTANA.GetPos(), ang, (uint)this.m_pBichoVentana_STI_APOSTADO_VENTANA.m_nEscenario, this.m_pBichoVentana_STI_APOSTADO_VENTANA.GetSector(), true);
		this.m_InfoChusma.DatosApostado.SetEnVentana(3U, this.m_pBicho, this.m_pBichoVentana_STI_APOSTADO_VENTANA);
		this.m_pBicho.SetApartable(false);
		this.m_pGMov.CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO, this.m_pBichoVentana_STI_APOSTADO_VENTANA);
	}
	private void PonEnSubEstado_SSTI_APV_DESENFUNDANDO()
	{
		this.SetSubEstadoIn(CAliadoScript.TSubEstadoIndep.SSTI_APV_DESENFUNDANDO);
		if (this.m_pDisparador != null)
		{
			this.m_pDisparador.DesenfundaArma();
		}
	}
	private void PonEnSubEstado_SSTI_APV_ESPERANDO_A_CUBIERTO()
	{
		this.SetSubEstadoIn(CAliadoScript.TSubEstadoIndep.SSTI_APV_ESPERANDO_A_CUBIERTO);
		// Restarts the tick counter that SubRun_SSTI_APV_ESPERANDO_A_CUBIERTO compares against 25,
		// so each entry gives a full wait.
		this.m_nTiempo_STI_APOSTADO_VENTANA = 0;
		if (this.m_pVigilador != null)
		{
			this.m_pVigilador.SetCabezaLibre();
		}
		// The turn toward the stored position is issued only while the character is looking
		// through the window.
		if (this.m_pBicho.CompruebaEstaMirandoPorVentana())
		{
			this.m_pGMov.GiraHaciaPos(this.m_DescPos_STI_APOSTADO_VENTANA, TipoGiro.TIPO_GIRO_RAPIDO);
		}
	}
	private void PonEnSubEstado_SSTI_APV_DE_CUBIERTO_A_DESCUBIERTO()
	{
		// Chooses a weapon for the target's type before leaving cover. With no target assigned,
		// the current weapon is kept.
		if (this.m_TargetVisto_STI_APOSTADO_VENTANA.Asignado())
		{
			this.SeleccionaArmaSegunTipoBicho(this.m_TargetVisto_STI_APOSTADO_VENTANA.GetBichoAunqueSeaDummy());
		}
		this.SetSubEstadoIn(CAliadoScript.TSubEstadoIndep.SSTI_APV_DE_CUBIERTO_A_DESCUBIERTO);
		// Chains straight into ESPERANDO_A_DESCUBIERTO in the same call, so
		// DE_CUBIERTO_A_DESCUBIERTO is set only for a moment.
		this.PonEnSubEstado_SSTI_APV_ESPERANDO_A_DESCUBIERTO();
	}
	private void PonEnSubEstado_SSTI_APV_ESPERANDO_A_DESCUBIERTO()
	{
		this.SetSubEstadoIn(CAliadoScript.TSubEstadoIndep.SSTI_APV_ESPERANDO_A_DESCUBIERTO);
		// Fires only when a target is assigned, both shooter and watcher exist, and the watcher
		// sees the target now. After firing, the method returns and the character stays uncovered.
		if (this.m_TargetVisto_STI_APOSTADO_VENTANA.Asignado() && this.m_pDisparador != null && this.m_pVigilador != null && this.m_pVigilador.VeoTargetAhora(this.m_TargetVisto_STI_APOSTADO_VENTANA))
		{
			this.m_pDisparador.DisparoATarget(this.m_TargetVisto_STI_APOSTADO_VENTANA);
			return;
		}
		// Without a shot, the posture decides the next step. Outside the window-down posture the
		// character looks at the target and waits 50 ticks; in that posture it goes back under
		// cover.
		if (this.m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO)
		{
			if (this.m_pVigilador != null)
			{
				this.m_pVigilador.FijaVistaEnTarget(this.m_TargetVisto_STI_APOSTADO_VENTANA, 146U);
			}
			this.PonEnSubEstado_SSTI_APV_ESPERAR_ANTES_DE_VOLVER_A_VENTANA();
			return;
		}
		this.PonEnSubEstado_SSTI_APV_DE_DESCUBIERTO_A_CUBIERTO();
	}
	private void PonEnSubEstado_SSTI_APV_DE_DESCUBIERTO_A_CUBIERTO()
	{
		this.SetSubEstadoIn(CAliadoScript.TSubEstadoIndep.SSTI_APV_DE_DESCUBIERTO_A_CUBIERTO);
		// Like the uncovered transition, this passes through its own substate and lands directly
		// in ESPERANDO_A_CUBIERTO, resetting the wait counter.
		this.PonEnSubEstado_SSTI_APV_ESPERANDO_A_CUBIERTO();
	}
	private void PonEnSubEstado_SSTI_APV_GIRANDO()
	{
	}
	private void PonEnSubEstado_SSTI_APV_ESPERAR_ANTES_DE_VOLVER_A_VENTANA()
	{
		this.SetSubEstadoIn(CAliadoScript.TSubEstadoIndep.SSTI_APV_ESPERAR_ANTES_DE_VOLVER_A_VENTANA);
		// Sets the delay counter to 50 ticks.
		this.m_nTiempo_STI_APOSTADO_VENTANA = 50;
	}
	/// <summary>
	/// Runs the window state for one tick. Unlike the posted state, it does not use event bits:
	/// seeing, hearing or colliding with an enemy all set the target directly, and only while bit
	/// 4096 of m_uFlagsChusma is set.
	/// </summary>
	private void Run_STI_APOSTADO_VENTANA()
	{
		// Each tick starts with no target and releases the attacker registration from the previous
		// tick. A target persists only while the senses keep reporting it.
		if (this.m_TargetVisto_STI_APOSTADO_VENTANA.Asignado())
		{
			this.m_TargetVisto_STI_APOSTADO_VENTANA.GetBichoAunqueSeaDummy().QuitaAtacante();
			this.m_TargetVisto_STI_APOSTADO_VENTANA.Clear();
			if (this.m_pSentidosCh != null)
			{
				this.m_pSentidosCh.SetBichoAlQueEstoyAtacando(null);
			}
		}
		if (this.m_pSentidosCh != null && this.m_pSentidosCh.TestHayEventoInteres())
		{
			CSentidosChusma.TSensacion eventoInteres = this.m_pSentidosCh.GetEventoInteres();
			switch (eventoInteres.Evento)
			{
				case CSentidosChusma.TEvento.EV_VER_ENEMIGO:
				case CSentidosChusma.TEvento.EV_VER_HAB_ENEMIGO:
				case CSentidosChusma.TEvento.EV_OIR_DISPARO_ENEMIGO:
				case CSentidosChusma.TEvento.EV_OIR_HAB_ENEMIGO:
				case CSentidosChusma.TEvento.EV_COL_ENEMIGO:
					if ((this.m_uFlagsChusma & 4096U) != 0U)
					{
						this.m_TargetVisto_STI_APOSTADO_VENTANA.Asigna(eventoInteres.TargetVisto);
						this.m_TargetVisto_STI_APOSTADO_VENTANA.GetBichoAunqueSeaDummy().SumaAtacante();
						this.m_pSentidosCh.SetBichoAlQueEstoyAtacando(this.m_TargetVisto_STI_APOSTADO_VENTANA.GetBichoAunqueSeaDummy());
					}
					break;
				default:
					break;
			}
		}
		switch (this.m_SubEstadoIndep)
		{
			case CAliadoScript.TSubEstadoIndep.SSTI_APV_YENDO_A_VENTANA:
				this.SubRun_SSTI_APV_YENDO_A_VENTANA();
				break;
			case CAliadoScript.TSubEstadoIndep.SSTI_APV_GIRANDO_HACIA_VENTANA:
				this.SubRun_SSTI_APV_GIRANDO_HACIA_VENTANA();
				break;
			case CAliadoScript.TSubEstadoIndep.SSTI_APV_CAMBIANDO_A_VENTANA_ABAJO:
				this.SubRun_SSTI_APV_CAMBIANDO_A_VENTANA_ABAJO();
				break;
			case CAliadoScript.TSubEstadoIndep.SSTI_APV_DESENFUNDANDO:
				this.SubRun_SSTI_APV_DESENFUNDANDO();
				break;
			case CAliadoScript.TSubEstadoIndep.SSTI_APV_ESPERANDO_A_CUBIERTO:
				this.SubRun_SSTI_APV_ESPERANDO_A_CUBIERTO();
				break;
			case CAliadoScript.TSubEstadoIndep.SSTI_APV_DE_CUBIERTO_A_DESCUBIERTO:
				this.SubRun_SSTI_APV_DE_CUBIERTO_A_DESCUBIERTO();
				break;
			case CAliadoScript.TSubEstadoIndep.SSTI_APV_ESPERANDO_A_DESCUBIERTO:
				this.SubRun_SSTI_APV_ESPERANDO_A_DESCUBIERTO();
				break;
			case CAliadoScript.TSubEstadoIndep.SSTI_APV_DE_DESCUBIERTO_A_CUBIERTO:
				this.SubRun_SSTI_APV_DE_DESCUBIERTO_A_CUBIERTO();
				break;
			case CAliadoScript.TSubEstadoIndep.SSTI_APV_GIRANDO:
				this.SubRun_SSTI_APV_GIRANDO();
				break;
			case CAliadoScript.TSubEstadoIndep.SSTI_APV_ESPERAR_ANTES_DE_VOLVER_A_VENTANA:
				this.SubRun_SSTI_APV_ESPERAR_ANTES_DE_VOLVER_A_VENTANA();
				break;
			default:
				break;
		}
	}
	private void SubRun_SSTI_APV_YENDO_A_VENTANA()
	{
		// The window counts as free unless its info exists and reports itself blocked. A null
		// window or null info leaves it free.
		bool bVentanaLibre = true;
		if (this.m_pBichoVentana_STI_APOSTADO_VENTANA != null)
		{
			TInfoVentana tInfoVentana = (TInfoVentana)this.m_pBichoVentana_STI_APOSTADO_VENTANA.GetInfoEspecial();
			if (tInfoVentana != null && tInfoVentana.EstaBloqueado())
			{
				bVentanaLibre = false;
			}
		}
		if (bVentanaLibre)
		{
			// Arrival or failure both continue to turning. A blocked window instead stops the walk
			// and drops the character into doing nothing, whatever the movement state.
			switch (this.m_pGMov.GetEstado())
			{
				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
					this.PonEnSubEstado_SSTI_APV_GIRANDO_HACIA_VENTANA();
					break;
			}
		}
		if (!bVentanaLibre)
		{
			this.m_pGMov.Para();
			this.PonEnEstado_STI_HACIENDO_NADA();
		}
	}
	private void SubRun_SSTI_APV_GIRANDO_HACIA_VENTANA()
	{
		switch (this.m_pGMov.GetEstado())
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				// Failed turns still proceed to the teleport, which sets the final facing anyway.
				this.PonEnSubEstado_SSTI_APV_CAMBIANDO_A_VENTANA_ABAJO();
				break;
		}
	}
	private void SubRun_SSTI_APV_CAMBIANDO_A_VENTANA_ABAJO()
	{
		switch (this.m_pGMov.GetEstado())
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				this.PonEnSubEstado_SSTI_APV_DESENFUNDANDO();
				break;
		}
	}
	private void SubRun_SSTI_APV_DESENFUNDANDO()
	{
		if (this.m_pDisparador != null)
		{
			CGestorDisparador.TEstado estado = this.m_pDisparador.GetEstado();
			// Advances only once the shooter reports the draw as completed; every other state
			// keeps polling.
			if (estado != CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA && estado == CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA)
			{
				// When the viewed scenario does not use the subjective camera, the character is
				// marked as looking through this window, the camera is adjusted, and the
				// sub-interface, if any, is told.
				if (!Globals.g_pMundo.GetDescEscenario(this.m_pBicho.GetEscenarioAlQueMiroPorVentana()).MirarConCamaraSubjetiva())
				{
					this.m_pBicho.SetMirandoPorVentana(this.m_pBichoVentana_STI_APOSTADO_VENTANA, true);
					Misc.GestionaCamaraAlAsomarAVentana(this.m_pBicho, this.m_pBichoVentana_STI_APOSTADO_VENTANA);
					CSubInterfaz subInterfaz = Misc.GetSubInterfaz(this.m_pBicho);
					if (subInterfaz != null)
					{
						subInterfaz.NotificaMeAsomoAEscenario2D();
					}
				}
				this.PonEnSubEstado_SSTI_APV_ESPERANDO_A_CUBIERTO();
			}
		}
	}
	private void SubRun_SSTI_APV_ESPERANDO_A_CUBIERTO()
	{
		// While a target exists and the watcher's public state is non-zero, movement is stopped
		// and the view is held on the target every tick of the wait.
		if (this.m_TargetVisto_STI_APOSTADO_VENTANA.GetBichoAunqueSeaDummy() != null && this.m_pVigilador != null && this.m_pVigilador.GetEstadoPublico() != 0)
		{
			this.m_pGMov.Para();
			this.m_pVigilador.FijaVistaEnTarget(this.m_TargetVisto_STI_APOSTADO_VENTANA, 146U);
		}
		this.m_nTiempo_STI_APOSTADO_VENTANA++;
		// The counter starts at 0, so this passes on the 26th tick of the wait. With a target, the
		// character then stops and goes uncovered. Without one, it re-enters this substate, which
		// resets the counter and turns toward the position again.
		if (this.m_nTiempo_STI_APOSTADO_VENTANA > 25L)
		{
			if (this.m_TargetVisto_STI_APOSTADO_VENTANA.GetBichoAunqueSeaDummy() != null)
			{
				this.m_pGMov.Para();
				this.PonEnSubEstado_SSTI_APV_DE_CUBIERTO_A_DESCUBIERTO();
				return;
			}
			this.PonEnSubEstado_SSTI_APV_ESPERANDO_A_CUBIERTO();
		}
	}
	private void SubRun_SSTI_APV_DE_CUBIERTO_A_DESCUBIERTO()
	{
	}
}
