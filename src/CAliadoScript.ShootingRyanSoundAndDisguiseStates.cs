/*
 * Runs the per-call state handlers of an allied character: facing and shooting at a seen target,
 * the Ryan pain and healing animations, firing a blank at a given character, turning toward a
 * heard sound and searching, waiting to put on a disguise, fleeing in disguise, and becoming a
 * prisoner. Each PonEnEstado_* method sets the independent state and does its entry work, usually
 * ending by picking a first substate. The matching Run_* method then reads sensed events from
 * m_pSentidosCh where relevant and dispatches on m_SubEstadoIndep to a SubRun_* handler. Those
 * handlers poll the movement manager, the watcher (m_pVigilador) and the shooter (m_pDisparador),
 * and either move to another substate or call FinDeEstado. Per-state fields such as the target,
 * timers and event bits carry data between calls.
 */
using System.Collections.Generic;

public partial class CAliadoScript : CCompor
{
	/// <summary>
	/// Waits for the shooter to finish or fail, treating both alike. It then goes back to cover if
	/// the logical state is EL_VENTANA_ABAJO, and otherwise waits before returning to the window.
	/// While the shooter is still running, or m_pDisparador is null, the substate does not change.
	/// </summary>
	private void SubRun_SSTI_APV_ESPERANDO_A_DESCUBIERTO()
	{
		if (m_pDisparador != null)
		{
			switch (m_pDisparador.GetEstado())
			{
			case CGestorDisparador.TEstado.ST_CUMPLIDO:
			case CGestorDisparador.TEstado.ST_FALLADO:
				if (m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO)
				{
					PonEnSubEstado_SSTI_APV_ESPERAR_ANTES_DE_VOLVER_A_VENTANA();
				}
				else
				{
					PonEnSubEstado_SSTI_APV_DE_DESCUBIERTO_A_CUBIERTO();
				}
				break;
			}
		}
	}

	private void SubRun_SSTI_APV_DE_DESCUBIERTO_A_CUBIERTO()
	{
	}

	/// <summary>
	/// A completed turn and a failed turn both lead to waiting under cover.
	/// </summary>
	private void SubRun_SSTI_APV_GIRANDO()
	{
		switch (m_pGMov.GetEstado())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			PonEnSubEstado_SSTI_APV_ESPERANDO_A_CUBIERTO();
			break;
		}
	}

	/// <summary>
	/// Zero is tested before decrementing, so a counter of 3 gives three calls of waiting and the
	/// turn toward the window starts on the fourth. A remembered target cuts the wait short and
	/// leaves cover in the same call.
	/// </summary>
	private void SubRun_SSTI_APV_ESPERAR_ANTES_DE_VOLVER_A_VENTANA()
	{
		if (m_nTiempo_STI_APOSTADO_VENTANA == 0)
		{
			PonEnSubEstado_SSTI_APV_GIRANDO_HACIA_VENTANA();
			return;
		}
		m_nTiempo_STI_APOSTADO_VENTANA--;
		// The watcher is only given the target when it is not already executing, so this call does
		// not replace a look that is in progress.
		if (m_TargetVisto_STI_APOSTADO_VENTANA.GetBichoAunqueSeaDummy() != null && m_pVigilador != null && m_pVigilador.GetEstadoPublico() != CVigilador.TEstadoPublico.STP_EJECUTANDO)
		{
			m_pVigilador.FijaVistaEnTarget(m_TargetVisto_STI_APOSTADO_VENTANA, 146u);
		}
		if (m_TargetVisto_STI_APOSTADO_VENTANA.GetBichoAunqueSeaDummy() != null)
		{
			PonEnSubEstado_SSTI_APV_DE_CUBIERTO_A_DESCUBIERTO();
		}
	}

	/// <summary>
	/// GetBichoAunqueSeaDummy is dereferenced without a check, so the target passed in must resolve
	/// to a character. The SumaAtacante here is balanced by the QuitaAtacante at the top of
	/// Run_STI_DISPARANDO.
	/// </summary>
	private void PonEnEstado_STI_DISPARANDO(CTargetVisto TargetVisto)
	{
		m_TargetVisto_STI_DISPARANDO.Asigna(TargetVisto);
		m_TargetVisto_STI_DISPARANDO.GetBichoAunqueSeaDummy().SumaAtacante();
		if (m_pSentidosCh != null)
		{
			m_pSentidosCh.SetBichoAlQueEstoyAtacando(m_TargetVisto_STI_DISPARANDO.GetBichoAunqueSeaDummy());
		}
		SetEstadoIn(TEstadoIndep.STI_DISPARANDO);
		Pri_ActivaCache(bActiva: false);
		PonEnSubEstado_SSTI_DIS_ENCARANDO();
	}

	/// <summary>
	/// Movement is stopped so the watcher can turn the view. SubRun_SSTI_DIS_ENCARANDO waits for
	/// that look to end before shooting.
	/// </summary>
	private void PonEnSubEstado_SSTI_DIS_ENCARANDO()
	{
		SetSubEstadoIn(TSubEstadoIndep.SSTI_DIS_ENCARANDO);
		m_pGMov.Para();
		if (m_pVigilador != null)
		{
			m_pVigilador.FijaVistaEnTarget(m_TargetVisto_STI_DISPARANDO, 146u);
		}
	}

	/// <summary>
	/// When DesenfundaArmaSiNecesario returns true, nothing is fired and no wait is started. The
	/// substate stays DISPARANDO, and SubRun_SSTI_DIS_DISPARANDO fires once the shooter reports
	/// ST_CUMP_DESENFUNDA. An unassigned target, or one the watcher cannot see right now, falls
	/// through to the waiting substate.
	/// </summary>
	private void PonEnSubEstado_SSTI_DIS_DISPARANDO()
	{
		bool bEsperarDesenfundado = false;
		if (m_TargetVisto_STI_DISPARANDO.Asignado())
		{
			SetSubEstadoIn(TSubEstadoIndep.SSTI_DIS_DISPARANDO);
			SeleccionaArmaSegunTipoBicho(m_TargetVisto_STI_DISPARANDO.GetBichoAunqueSeaDummy());
			if (m_pDisparador != null && !m_pDisparador.DesenfundaArmaSiNecesario())
			{
				if (m_pVigilador != null && m_pVigilador.VeoTargetAhora(m_TargetVisto_STI_DISPARANDO))
				{
					m_pDisparador.DisparoATarget(m_TargetVisto_STI_DISPARANDO);
				}
				else
				{
					bEsperarDesenfundado = true;
				}
			}
		}
		else
		{
			bEsperarDesenfundado = true;
		}
		if (bEsperarDesenfundado)
		{
			PonEnSubEstado_SSTI_DIS_ESPERANDO_DESENFUNDADO();
		}
	}

	/// <summary>
	/// Gives 50 calls of grace. SubRun_SSTI_DIS_ESPERANDO_DESENFUNDADO holsters when the counter
	/// reaches zero without a target. Each entry resets the counter to 50.
	/// </summary>
	private void PonEnSubEstado_SSTI_DIS_ESPERANDO_DESENFUNDADO()
	{
		SetSubEstadoIn(TSubEstadoIndep.SSTI_DIS_ESPERANDO_DESENFUNDADO);
		m_nTiempo_SSTI_DIS_ESPERANDO_DESENFUNDADO = 50;
	}

	private void PonEnSubEstado_SSTI_DIS_ENFUNDANDO()
	{
		SetSubEstadoIn(TSubEstadoIndep.SSTI_DIS_ENFUNDANDO);
		if (m_pDisparador != null)
		{
			m_pDisparador.EnfundaArmaConAnimacion();
		}
	}

	/// <summary>
	/// The target is released at the start of every call: the attacker count is lowered, the target
	/// is cleared and it is unregistered from the senses. It is assigned again only if this call's
	/// sensed event names an enemy. As a result, the Asignado() tests in the substates see only a
	/// target seen in this call.
	/// </summary>
	private void Run_STI_DISPARANDO()
	{
		if (m_TargetVisto_STI_DISPARANDO.Asignado())
		{
			m_TargetVisto_STI_DISPARANDO.GetBichoAunqueSeaDummy().QuitaAtacante();
			m_TargetVisto_STI_DISPARANDO.Clear();
			if (m_pSentidosCh != null)
			{
				m_pSentidosCh.SetBichoAlQueEstoyAtacando(null);
			}
		}
		bool bEjecutaSubEstado = true;
		if (m_pSentidosCh != null && m_pSentidosCh.TestHayEventoInteres())
		{
			CSentidosChusma.TSensacion eventoInteres = m_pSentidosCh.GetEventoInteres();
			switch (eventoInteres.Evento)
			{
			case CSentidosChusma.TEvento.EV_VER_ENEMIGO:
			case CSentidosChusma.TEvento.EV_VER_HAB_ENEMIGO:
			case CSentidosChusma.TEvento.EV_COL_ENEMIGO:
				// Bit 0x1000 of m_uFlagsChusma decides the reaction. When it is set, the seen or
				// collided enemy becomes the target again and the attacker count goes back up.
				// When it is clear, the shooter is paused and the weapon holstered, unless
				// holstering is already under way.
				if ((m_uFlagsChusma & 0x1000u) != 0)
				{
					m_TargetVisto_STI_DISPARANDO.Asigna(eventoInteres.TargetVisto);
					m_TargetVisto_STI_DISPARANDO.GetBichoAunqueSeaDummy().SumaAtacante();
					m_pSentidosCh.SetBichoAlQueEstoyAtacando(m_TargetVisto_STI_DISPARANDO.GetBichoAunqueSeaDummy());
					// Waiting or holstering is interrupted so the character faces the re-seen
					// enemy again. In the other substates the current step simply continues with
					// the new target.
					if (m_SubEstadoIndep == TSubEstadoIndep.SSTI_DIS_ESPERANDO_DESENFUNDADO || m_SubEstadoIndep == TSubEstadoIndep.SSTI_DIS_ENFUNDANDO)
					{
						PonEnSubEstado_SSTI_DIS_ENCARANDO();
					}
				}
				else if (m_SubEstadoIndep != TSubEstadoIndep.SSTI_DIS_ENFUNDANDO)
				{
					if (m_pDisparador != null)
					{
						m_pDisparador.Pausa();
					}
					PonEnSubEstado_SSTI_DIS_ENFUNDANDO();
				}
				break;
			// A heard enemy changes the whole state to turning toward the sound. The substate
			// dispatch is then skipped because m_SubEstadoIndep now belongs to that state.
			case CSentidosChusma.TEvento.EV_OIR_DISPARO_ENEMIGO:
			case CSentidosChusma.TEvento.EV_OIR_HAB_ENEMIGO:
				if ((m_uFlagsChusma & 0x1000u) != 0)
				{
					PonEnEstado_STI_GIRA_HACIA_SONIDO(eventoInteres.DescPos);
					bEjecutaSubEstado = false;
				}
				break;
			case CSentidosChusma.TEvento.EV_VER_PRISIONERO:
				break;
			// Any other event ends the state. bEjecutaSubEstado stays true, so the substate
			// handler still runs in the same call.
			default:
				FinDeEstado();
				break;
			}
		}
		if (bEjecutaSubEstado)
		{
			switch (m_SubEstadoIndep)
			{
			case TSubEstadoIndep.SSTI_DIS_ENCARANDO:
				SubRun_SSTI_DIS_ENCARANDO();
				break;
			case TSubEstadoIndep.SSTI_DIS_DISPARANDO:
				SubRun_SSTI_DIS_DISPARANDO();
				break;
			case TSubEstadoIndep.SSTI_DIS_ESPERANDO_DESENFUNDADO:
				SubRun_SSTI_DIS_ESPERANDO_DESENFUNDADO();
				break;
			case TSubEstadoIndep.SSTI_DIS_ENFUNDANDO:
				SubRun_SSTI_DIS_ENFUNDANDO();
				break;
			default:
				FinDeEstado();
				break;
			}
		}
	}

	/// <summary>
	/// A look that completes and one that fails are handled alike. With no target left after the
	/// event check, the character waits instead of shooting. With a null watcher, this substate
	/// does nothing.
	/// </summary>
	private void SubRun_SSTI_DIS_ENCARANDO()
	{
		if (m_pVigilador != null)
		{
			switch (m_pVigilador.GetEstadoPublico())
			{
			case CVigilador.TEstadoPublico.STP_EJECUTANDO:
				break;
			case CVigilador.TEstadoPublico.STP_CUMPLIDO:
			case CVigilador.TEstadoPublico.STP_FALLADO:
				if (m_TargetVisto_STI_DISPARANDO.Asignado())
				{
					PonEnSubEstado_SSTI_DIS_DISPARANDO();
				}
				else
				{
					PonEnSubEstado_SSTI_DIS_ESPERANDO_DESENFUNDADO();
				}
				break;
			default:
				FinDeEstado();
				break;
			}
		}
	}

	/// <summary>
	/// This forms the firing loop. A finished or failed shot goes to waiting, and on the next call
	/// waiting goes straight back to DISPARANDO if the target was re-seen, which issues another
	/// shot.
	/// </summary>
	private void SubRun_SSTI_DIS_DISPARANDO()
	{
		if (m_pDisparador != null)
		{
			switch (m_pDisparador.GetEstado())
			{
			case CGestorDisparador.TEstado.ST_EJECUTANDO:
			case CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA:
				break; // hacer nada mientras dure
			case CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA:
				if (m_TargetVisto_STI_DISPARANDO.Asignado() && m_pVigilador != null && m_pVigilador.VeoTargetAhora(m_TargetVisto_STI_DISPARANDO))
				{
					m_pDisparador.DisparoATarget(m_TargetVisto_STI_DISPARANDO);
				}
				else
				{
					PonEnSubEstado_SSTI_DIS_ESPERANDO_DESENFUNDADO();
				}
				break;
			case CGestorDisparador.TEstado.ST_CUMPLIDO:
			case CGestorDisparador.TEstado.ST_FALLADO:
				PonEnSubEstado_SSTI_DIS_ESPERANDO_DESENFUNDADO();
				break;
			default:
				FinDeEstado();
				break;
			}
		}
	}

	/// <summary>
	/// The counter is decremented before it is tested and never goes below zero. From 50 with no
	/// target, the 50th call takes it from 1 to 0 and holsters.
	/// </summary>
	private void SubRun_SSTI_DIS_ESPERANDO_DESENFUNDADO()
	{
		if (m_nTiempo_SSTI_DIS_ESPERANDO_DESENFUNDADO != 0)
		{
			m_nTiempo_SSTI_DIS_ESPERANDO_DESENFUNDADO--;
		}
		if (m_TargetVisto_STI_DISPARANDO.Asignado())
		{
			PonEnSubEstado_SSTI_DIS_DISPARANDO();
		}
		else if (m_nTiempo_SSTI_DIS_ESPERANDO_DESENFUNDADO == 0)
		{
			PonEnSubEstado_SSTI_DIS_ENFUNDANDO();
		}
	}

	/// <summary>
	/// The state ends as soon as the shooter is not in ST_EJEC_ENFUNDA, whether holstering
	/// completed or anything else. With a null shooter, this handler never ends the state.
	/// </summary>
	private void SubRun_SSTI_DIS_ENFUNDANDO()
	{
		if (m_pDisparador != null)
		{
			switch (m_pDisparador.GetEstado())
			{
			case CGestorDisparador.TEstado.ST_EJEC_ENFUNDA:
				break;
			case CGestorDisparador.TEstado.ST_CUMP_ENFUNDA:
				FinDeEstado();
				break;
			default:
				FinDeEstado();
				break;
			}
		}
	}

	/// <summary>
	/// Setting the counter to 0 makes the first Run call start the animation and the sound at once.
	/// </summary>
	private void PonEnEstado_STI_RYAN_RETORCIENDOSE_DE_DOLOR()
	{
		SetEstadoIn(TEstadoIndep.STI_RYAN_RETORCIENDOSE_DE_DOLOR);
		Pri_ActivaCache(bActiva: true);
		m_nTiempoSec_STI_RYAN_RETORCIENDOSE_DE_DOLOR = 0;
		m_InfoAliado.EstadoSalud = TEstadoSalud.INERTE;
		if (m_pVigilador != null)
		{
			m_pVigilador.Desactivar();
		}
		m_pBicho.SetApartable(bApart: false);
	}

	private void Run_STI_RYAN_RETORCIENDOSE_DE_DOLOR()
	{
		if (m_nTiempoSec_STI_RYAN_RETORCIENDOSE_DE_DOLOR == 0)
		{
			if (m_pGestorAnim.GetEstado() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
			{
				PonSecuencia(555u);
			}
			// Each cycle lasts a random value from GetRandUnsigned(200u, 0u) plus the frame count
			// of sequence 555. For example, 120 plus 80 frames gives 200 calls of countdown, and
			// the animation and cough repeat on the next call.
			m_nTiempoSec_STI_RYAN_RETORCIENDOSE_DE_DOLOR = (int)(m_pRandom.GetRandUnsigned(200u, 0u) + m_pGestorAnim.GetNumFramesSecuencia(555u));
			Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESAEspecial(m_pBicho, TTiposSonidosEspeciales.TS_SMITH_TOSE);
		}
		else
		{
			m_nTiempoSec_STI_RYAN_RETORCIENDOSE_DE_DOLOR--;
		}
	}

	/// <summary>
	/// -1 marks that the healing animation has not started yet. The curing event is sent once, on
	/// entry, and only if it is nonzero.
	/// </summary>
	private void PonEnEstado_STI_RYAN_SIENDO_CURADO()
	{
		SetEstadoIn(TEstadoIndep.STI_RYAN_SIENDO_CURADO);
		Pri_ActivaCache(bActiva: false);
		if (m_uEventoCuracion != 0)
		{
			Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEventoCuracion);
		}
		m_nTiempoSec_STI_RYAN_SIENDO_CURADO = -1;
		m_InfoAliado.EstadoSalud = TEstadoSalud.DEBIL;
		if (m_pVigilador != null)
		{
			m_pVigilador.Desactivar();
		}
	}

	/// <summary>
	/// The handler first waits for any running animation to stop, then starts sequence 584 and
	/// counts down its frame count before ending the state. A frame count of 0 ends the state on
	/// the next call.
	/// </summary>
	private void Run_STI_RYAN_SIENDO_CURADO()
	{
		if (m_nTiempoSec_STI_RYAN_SIENDO_CURADO == -1)
		{
			if (m_pGestorAnim.GetEstado() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
			{
				PonSecuencia(584u);
				m_nTiempoSec_STI_RYAN_SIENDO_CURADO = m_pGestorAnim.GetNumFramesSecuencia(584u);
			}
		}
		else if (m_nTiempoSec_STI_RYAN_SIENDO_CURADO == 0)
		{
			FinDeEstado();
		}
		else
		{
			m_nTiempoSec_STI_RYAN_SIENDO_CURADO--;
		}
	}

	/// <summary>
	/// The target character is stored for both substates, which read its position when facing and
	/// when shooting.
	/// </summary>
	private void PonEnEstado_STI_MATANDO_A_BICHO(CBicho pBicho)
	{
		SetEstadoIn(TEstadoIndep.STI_MATANDO_A_BICHO);
		Pri_ActivaCache(bActiva: false);
		m_pBicho_STI_MATANDO_A_BICHO = pBicho;
		if (m_pVigilador != null)
		{
			m_pVigilador.Desactivar();
		}
		m_pBicho.PonFlagACubierto();
		m_pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_3);
		PonEnSubEstado_SSTI_MAB_ENCARANDO();
	}

	private void PonEnSubEstado_SSTI_MAB_ENCARANDO()
	{
		SetSubEstadoIn(TSubEstadoIndep.SSTI_MAB_ENCARANDO);
		if (m_pVigilador != null)
		{
			m_pVigilador.FijaVistaEnPunto(m_pBicho_STI_MATANDO_A_BICHO.GetpDescPos(), 73u);
		}
		m_pBicho.SetApartable(bApart: false);
	}

	/// <summary>
	/// The blank is fired here only when DesenfundaArmaSiNecesario returns false. Otherwise
	/// SubRun_SSTI_MAB_DISPARANDO fires it when the shooter reports ST_CUMP_DESENFUNDA.
	/// </summary>
	private void PonEnSubEstado_SSTI_MAB_DISPARANDO()
	{
		SetSubEstadoIn(TSubEstadoIndep.SSTI_MAB_DISPARANDO);
		if (m_pDisparador != null && !m_pDisparador.DesenfundaArmaSiNecesario())
		{
			m_pDisparador.DisparoFogueo(m_pBicho_STI_MATANDO_A_BICHO.GetDescPos_INSTANCE());
		}
		m_pBicho.SetApartable(bApart: false);
	}

	/// <summary>
	/// Only the two MAB substates are dispatched. Any other substate value does nothing, and none
	/// of these handlers calls FinDeEstado.
	/// </summary>
	private void Run_STI_MATANDO_A_BICHO()
	{
		switch (m_SubEstadoIndep)
		{
		case TSubEstadoIndep.SSTI_MAB_ENCARANDO:
			SubRun_SSTI_MAB_ENCARANDO();
			break;
		case TSubEstadoIndep.SSTI_MAB_DISPARANDO:
			SubRun_SSTI_MAB_DISPARANDO();
			break;
		}
	}

	private void SubRun_SSTI_MAB_ENCARANDO()
	{
		if (m_pVigilador != null)
		{
			switch (m_pVigilador.GetEstadoPublico())
			{
			case CVigilador.TEstadoPublico.STP_CUMPLIDO:
			case CVigilador.TEstadoPublico.STP_FALLADO:
				PonEnSubEstado_SSTI_MAB_DISPARANDO();
				break;
			}
		}
	}

	/// <summary>
	/// Every shooter state except ST_CUMP_DESENFUNDA is ignored, so the blank is fired only after a
	/// draw has finished.
	/// </summary>
	private void SubRun_SSTI_MAB_DISPARANDO()
	{
		if (m_pDisparador != null)
		{
			switch (m_pDisparador.GetEstado())
			{
			case CGestorDisparador.TEstado.ST_EJECUTANDO:
			case CGestorDisparador.TEstado.ST_CUMPLIDO:
			case CGestorDisparador.TEstado.ST_EJEC_ENFUNDA:
			case CGestorDisparador.TEstado.ST_CUMP_ENFUNDA:
			case CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA:
			case CGestorDisparador.TEstado.ST_FALLADO:
				break;
			case CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA:
				m_pDisparador.DisparoFogueo(m_pBicho_STI_MATANDO_A_BICHO.GetDescPos_INSTANCE());
				break;
			}
		}
	}

	/// <summary>
	/// The sound position is copied because Run_STI_GIRANDO_HACIA_SONIDO clears m_DescPosSonidoGHS
	/// on every call.
	/// </summary>
	private void PonEnEstado_STI_GIRA_HACIA_SONIDO(TDescriptorPosicion _DescPosSonido)
	{
		Pri_ActivaCache(bActiva: false);
		SetEstadoIn(TEstadoIndep.STI_GIRA_HACIA_SONIDO);
		m_DescPosSonidoGHS.CopyFrom(_DescPosSonido);
		PasaEstadoGHS(TSubEstadoIndep.SSTI_GHS_ESPERA_FIN_GIRO);
	}

	/// <summary>
	/// Sets the GHS substate and then runs its entry action. The turn frees the head and turns
	/// quickly toward the stored sound. The search sets m_uTimerGHS and starts scanning. The end
	/// frees the head and holsters if needed.
	/// </summary>
	private void PasaEstadoGHS(TSubEstadoIndep _tSubEstado)
	{
		SetSubEstadoIn(_tSubEstado);
		switch (_tSubEstado)
		{
		case TSubEstadoIndep.SSTI_GHS_ESPERA_FIN_GIRO:
			if (m_pVigilador != null)
			{
				m_pVigilador.SetCabezaLibre();
			}
			m_pGMov.GiraHaciaPos(m_DescPosSonidoGHS, TipoGiro.TIPO_GIRO_RAPIDO);
			break;
		case TSubEstadoIndep.SSTI_GHS_BUSCA:
			m_uTimerGHS = MAX_FRAMES_BUSCANDO_TARGET;
			if (m_pVigilador != null)
			{
				m_pVigilador.Escanear();
			}
			break;
		case TSubEstadoIndep.SSTI_GHS_FIN:
			if (m_pVigilador != null)
			{
				m_pVigilador.SetCabezaLibre();
			}
			if (m_pDisparador != null)
			{
				m_pDisparador.EnfundaArmaSiNecesario();
			}
			break;
		}
	}

	/// <summary>
	/// Undoes what a GHS substate started: a turn that is still running is stopped, and the head is
	/// freed after a search.
	/// </summary>
	private void AlSalirDeSubEstadoGHS()
	{
		switch (m_SubEstadoIndep)
		{
		case TSubEstadoIndep.SSTI_GHS_ESPERA_FIN_GIRO:
			if (m_pGMov.GetEstado() == CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
			{
				m_pGMov.Para();
			}
			break;
		case TSubEstadoIndep.SSTI_GHS_BUSCA:
			if (m_pVigilador != null)
			{
				m_pVigilador.SetCabezaLibre();
			}
			break;
		}
	}

	/// <summary>
	/// Each call resets the event bits to 1 (no event) and clears the seen target and the sound
	/// position. Only this call's sensed event counts: bit 16 for a heard enemy, with its position
	/// copied, and bit 4 for a seen or collided enemy, with its target. Without bit 0x1000 of
	/// m_uFlagsChusma, no event is read and only the timers and movement drive the substates.
	/// </summary>
	private void Run_STI_GIRANDO_HACIA_SONIDO()
	{
		if (m_uTimerGHS > 0)
		{
			m_uTimerGHS--;
		}
		m_uEventosGHS = 1u;
		m_TargetVistoGHS.Clear();
		m_DescPosSonidoGHS.Posicion = TVector3.Zero;
		m_DescPosSonidoGHS.pSector = null;
		if ((m_uFlagsChusma & 0x1000u) != 0 && m_pSentidosCh != null && m_pSentidosCh.TestHayEventoInteres())
		{
			CSentidosChusma.TSensacion eventoInteres = m_pSentidosCh.GetEventoInteres();
			switch (eventoInteres.Evento)
			{
			case CSentidosChusma.TEvento.EV_OIR_DISPARO_ENEMIGO:
			case CSentidosChusma.TEvento.EV_OIR_HAB_ENEMIGO:
				m_DescPosSonidoGHS.CopyFrom(eventoInteres.DescPos);
				m_uEventosGHS = 16u;
				break;
			case CSentidosChusma.TEvento.EV_VER_ENEMIGO:
			case CSentidosChusma.TEvento.EV_VER_HAB_ENEMIGO:
			case CSentidosChusma.TEvento.EV_COL_ENEMIGO:
				m_uEventosGHS = 4u;
				m_TargetVistoGHS.Asigna(eventoInteres.TargetVisto);
				break;
			}
		}
		switch (m_SubEstadoIndep)
		{
		case TSubEstadoIndep.SSTI_GHS_ESPERA_FIN_GIRO:
			SubRun_SSTI_GHS_ESPERA_FIN_GIRO();
			break;
		case TSubEstadoIndep.SSTI_GHS_BUSCA:
			SubRun_SSTI_GHS_BUSCA();
			break;
		case TSubEstadoIndep.SSTI_GHS_FIN:
			SubRun_SSTI_GHS_FIN();
			break;
		}
	}

	private void SubRun_SSTI_GHS_ESPERA_FIN_GIRO()
	{
		bool bSinEvento = true;
		// Mask 0x10000004 leaves out bit 16, so a new sound does not interrupt a turn in progress.
		// TestEventos_GHS returns 1 when nothing matched.
		uint evento = TestEventos_GHS(0x10000004u);
		if (evento != 1)
		{
			bSinEvento = false;
			switch ((EV_DISPARA_SONIDO)evento)
			{
			case EV_DISPARA_SONIDO.EV_CAMBIO_A_MODO_NO_AGRESIVO:
				PasaEstadoGHS(TSubEstadoIndep.SSTI_GHS_FIN);
				break;
			case EV_DISPARA_SONIDO.EV_TARGET_VISTO:
				PonEnEstado_STI_DISPARANDO(m_TargetVistoGHS);
				break;
			}
		}
		// A finished or failed turn with no event this call starts the search.
		if (bSinEvento && m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			PasaEstadoGHS(TSubEstadoIndep.SSTI_GHS_BUSCA);
		}
	}

	/// <summary>
	/// m_uTimerGHS is decremented in Run_STI_GIRANDO_HACIA_SONIDO before this handler runs. The
	/// search therefore lasts MAX_FRAMES_BUSCANDO_TARGET calls unless an event comes first.
	/// </summary>
	private void SubRun_SSTI_GHS_BUSCA()
	{
		bool bSinEvento = true;
		uint evento = TestEventos_GHS(0x10000004u);
		if (evento != 1)
		{
			bSinEvento = false;
			switch ((EV_DISPARA_SONIDO)evento)
			{
			case EV_DISPARA_SONIDO.EV_CAMBIO_A_MODO_NO_AGRESIVO:
				PasaEstadoGHS(TSubEstadoIndep.SSTI_GHS_FIN);
				break;
			case EV_DISPARA_SONIDO.EV_TARGET_VISTO:
				PonEnEstado_STI_DISPARANDO(m_TargetVistoGHS);
				break;
			}
		}
		if (bSinEvento && m_uTimerGHS == 0)
		{
			PasaEstadoGHS(TSubEstadoIndep.SSTI_GHS_FIN);
		}
	}

	private void SubRun_SSTI_GHS_FIN()
	{
		bool bSinEvento = true;
		// Mask 0x14 accepts bits 4 and 16, so in this substate a new sound restarts the turn. The
		// turn aims at the position copied from that event in the same call.
		uint evento = TestEventos_GHS(0x14u);
		if (evento != 1)
		{
			bSinEvento = false;
			switch ((EV_DISPARA_SONIDO)evento)
			{
			case EV_DISPARA_SONIDO.EV_TARGET_VISTO:
				PonEnEstado_STI_DISPARANDO(m_TargetVistoGHS);
				break;
			case EV_DISPARA_SONIDO.EV_SONIDO_OIDO:
				PasaEstadoGHS(TSubEstadoIndep.SSTI_GHS_ESPERA_FIN_GIRO);
				break;
			}
		}
		// The state ends only once a shooter exists and is not holstering. With a null
		// m_pDisparador, it stays in FIN.
		if (bSinEvento && m_pDisparador != null && !m_pDisparador.EstaEnfundando())
		{
			FinDeEstado();
		}
	}

	/// <summary>
	/// Returns the highest-priority bit that survives the mask: 0x10000000, then 4, then 16, or 1
	/// if none does. For example, m_uEventosGHS = 16 with mask 0x10000004 gives 0 and returns 1,
	/// while with mask 0x14 it returns 16.
	/// </summary>
	private uint TestEventos_GHS(uint _uEvATestear)
	{
		uint result = 1u;
		uint uEventos = m_uEventosGHS & _uEvATestear;
		if (uEventos != 1)
		{
			if ((uEventos & 0x10000000u) != 0)
			{
				result = 268435456u;
			}
			else if ((uEventos & 4u) != 0)
			{
				result = 4u;
			}
			else if ((uEventos & 0x10u) != 0)
			{
				result = 16u;
			}
		}
		return result;
	}

	/// <summary>
	/// Clears the watcher, visibility and cursor flags, removes the current sequence and sets walk
	/// variation 5. It then walks to the first flee point, in list order, whose sector is non-null
	/// and for which VeAPunto returns RET_OK. The shared descriptor field is overwritten for each
	/// point tried.
	/// </summary>
	private void PonEnEstado_STI_HUYENDO_DISFRAZADO_DISIMULADAMENTE()
	{
		SetEstadoIn(TEstadoIndep.STI_HUYENDO_DISFRAZADO_DISIMULADAMENTE);
		if (m_pVigilador != null)
		{
			m_pVigilador.Desactivar();
		}
		m_uFlagsAQuienVeo.ClearAll();
		m_nFlagsVisibilidad.ClearAll();
		m_pBicho.GetFlagsCursor().ClearAll();
		QuitaSecuencia();
		m_pBicho.GetMotor().SetVariacionModoAndar(5u);
		int iNumPuntosHuida = ((Globals.g_pMundo.GetGestorPuntosHuidaDisimulo() != null) ? (Globals.g_pMundo.GetGestorPuntosHuidaDisimulo().GetNumPuntosHuida()) : 0);
		bool bPuntoHuidaValido = false;
		if (iNumPuntosHuida != 0 && Globals.g_pMundo.GetGestorPuntosHuidaDisimulo() != null)
		{
			for (LinkedListNode<TDescriptorPosicion> linkedListNode = Globals.g_pMundo.GetGestorPuntosHuidaDisimulo().GetPuntosHuida().realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
			{
				if (bPuntoHuidaValido)
				{
					break;
				}
				TDescriptorPosicion DescPosHuida = linkedListNode.Value;
				PonEnEstado_STI_HUYENDO_DISFRAZADO_DISIMULADAMENTE_DescPos.Posicion = DescPosHuida.Posicion;
				PonEnEstado_STI_HUYENDO_DISFRAZADO_DISIMULADAMENTE_DescPos.pSector = DescPosHuida.pSector;
				if (PonEnEstado_STI_HUYENDO_DISFRAZADO_DISIMULADAMENTE_DescPos.pSector != null && m_pGMov.VeAPunto(PonEnEstado_STI_HUYENDO_DISFRAZADO_DISIMULADAMENTE_DescPos, GetVel(bCorriendo: false, bSLOW: false), bCorriendo: false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, bFluido: false, TTipoMovilidad.TMOV_ALEMAN, 203u) == Base.RET_OK)
				{
					bPuntoHuidaValido = true;
				}
			}
		}
		// With no flee points, or none accepted, VeAPunto is called with the character's own
		// position.
		if (!bPuntoHuidaValido)
		{
			m_pGMov.VeAPunto(m_pBicho.GetpDescPos(), GetVel(bCorriendo: false, bSLOW: false), bCorriendo: false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, bFluido: false, TTipoMovilidad.TMOV_ALEMAN, 75u);
		}
	}

	/// <summary>
	/// When the walk ends or fails, the character is taken out of the world lists, made unpaintable
	/// and its watcher disabled. FinDeEstado is not called here.
	/// </summary>
	private void Run_STI_HUYENDO_DISFRAZADO_DISIMULADAMENTE()
	{
		switch (m_pGMov.GetEstado())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO);
			Globals.g_pMundo.SacaBichoDeListas(m_pBicho, m_pBicho.GetFlagsListas(), false);
			m_pBicho.SetPintable(bPintable: false);
			if (m_pVigilador != null)
			{
				m_pVigilador.Desactivar();
			}
			break;
		}
	}

	private void PonEnEstado_STI_ESPERANDO_PARA_PONERSE_EL_DISFRAZ()
	{
		Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 4u, true);
		m_iContadorTicksAntesDeHuirDisfrazado = TICKS_ANTES_DE_HUIR_DISFRAZADO;
		QuitaSecuencia();
		SetEstadoIn(TEstadoIndep.STI_ESPERANDO_PARA_PONERSE_EL_DISFRAZ);
	}

	/// <summary>
	/// The countdown advances only on calls where the character is not seen by the Germans, and any
	/// sighting resets it to TICKS_ANTES_DE_HUIR_DISFRAZADO. At zero without a suit in the
	/// inventory, the counter stays at zero and the search is retried on each unseen call.
	/// </summary>
	private void Run_STI_ESPERANDO_PARA_PONERSE_EL_DISFRAZ()
	{
		if (!m_pBicho.EstaSiendoVistoPorAlemanes())
		{
			if (m_iContadorTicksAntesDeHuirDisfrazado == 0)
			{
				CBicho pTraje = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_TRAJEGENERICO);
				if (pTraje != null)
				{
					PonDisfraz(pTraje);
					PonEnEstado_STI_HUYENDO_DISFRAZADO_DISIMULADAMENTE();
					return;
				}
			}
			else
			{
				m_iContadorTicksAntesDeHuirDisfrazado--;
			}
		}
		else
		{
			m_iContadorTicksAntesDeHuirDisfrazado = TICKS_ANTES_DE_HUIR_DISFRAZADO;
		}
	}

	/// <summary>
	/// The prisoner state starts in the inactive substate and removes the character from the lists
	/// selected by 8u.
	/// </summary>
	private void PonEnEstado_STI_PRISIONERO()
	{
		Pri_ActivaCache(bActiva: false);
		SetEstadoIn(TEstadoIndep.STI_PRISIONERO);
		PasaEstadoPRI(TSubEstadoIndep.SSTI_PRI_INACTIVO);
		Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 8u, true);
	}
}
