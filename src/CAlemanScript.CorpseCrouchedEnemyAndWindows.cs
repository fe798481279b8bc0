/*
 * Runs several independent behaviours of a scripted enemy soldier, one tick at a time: reacting to
 * a corpse, reacting to a comrade killed by a crouched enemy, walking to a sniper position, and
 * helpers that find windows, mark them, throw grenades through them and manage a grenade danger
 * zone. Each behaviour starts in a PonEnEstado_ method, which asks AlSalirDelEstado whether the
 * current state can be left. If it cannot, an Aplaza method stores the requested state and its
 * data in the m_...Res fields and the state's own fields, then calls EjecutaEstadoIntermedio.
 * Otherwise the state is set and a PasaEstado_ method starts the first sub-state. The Run_ and
 * SubRun_ methods then poll the movement manager (m_pGMov), the pedestrian animation manager or
 * the watcher (m_pVigilador), move to the next sub-state when one finishes or fails, and end
 * through VuelveAlScriptSiHay.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CAlemanScript : CCompor
{
	/// <summary>
	/// Works in two phases chosen by m_bEnPxInATC. While it is false, it waits for the walk to the
	/// point to end: success sets the flag, loads m_iTimerInATC and turns the head to both sides,
	/// and failure goes straight to looking around with false. While it is true, it counts the
	/// timer down and then starts the walk to the corpse.
	/// </summary>
	private void SubRun_In_AtendiendoCadaver_YendoHastaPx()
	{
		if (!this.m_bEnPxInATC)
		{
			CGestorMovimiento.TEstadoEjec estado = this.m_pGMov.GetEstado();
			// While the move is still running or paused, this tick does nothing and the check
			// repeats next tick.
			if (estado != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO && estado != CGestorMovimiento.TEstadoEjec.STE_PAUSADO)
			{
				if (estado != CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
				{
					if (estado == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
					{
						this.PonEnSubEstado_In_AtendiendoCadaver_MirandoAlrededor(false);
					}
				}
				else
				{
					this.m_bEnPxInATC = true;
					this.m_iTimerInATC = TIEMPO_MIRANDO_EN_PX;
					this.m_pVigilador.MirarLados(2);
				}
			}
		}
		else
		{
			// The test comes before the decrement, so a timer loaded with 3 is seen as 3, 2, 1 and
			// 0, and the walk to the corpse starts on the fourth tick. The decrement still runs on
			// that tick.
			if (this.m_iTimerInATC <= 0)
			{
				this.PonEnSubEstado_In_AtendiendoCadaver_YendoHastaCadaver();
			}
			this.m_iTimerInATC--;
		}
	}

	/// <summary>
	/// On arrival it checks that the body is still near where it was last seen: Dist2Vector between
	/// its current position and the seen position must be under 100. If it is, the soldier inspects
	/// it. If the body has moved, the behaviour ends and the script resumes. A failed move falls
	/// back to looking around with false.
	/// </summary>
	private void SubRun_In_AtendiendoCadaver_YendoHastaCadaver()
	{
		CGestorMovimiento.TEstadoEjec estado = this.m_pGMov.GetEstado();
		if (estado != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO && estado != CGestorMovimiento.TEstadoEjec.STE_PAUSADO)
		{
			if (estado != CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
			{
				if (estado == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
				{
					this.PonEnSubEstado_In_AtendiendoCadaver_MirandoAlrededor(false);
				}
			}
			else
			{
				if (GlobalMembers.Dist2Vector(this.m_BichoCadaverInATC.GetBicho().GetPos(), this.m_BichoCadaverInATC.GetDescPosVisto().Posicion) < 100f)
				{
					this.PonEnSubEstado_In_AtendiendoCadaver_MirandoCadaver();
				}
				else
				{
					this.VuelveAlScriptSiHay();
				}
			}
		}
	}

	/// <summary>
	/// m_iTimerInATC acts as a delay counter. Because it drops by one every tick, the == 0 branch
	/// runs on a single tick and starts animation sequence 544 once. After that the counter stays
	/// negative and the method waits for the animation to report completion.
	/// </summary>
	private void SubRun_In_AtendiendoCadaver_MirandoCadaver()
	{
		if (this.m_iTimerInATC == 0)
		{
			this.PonSecuenciaAle(544u, true);
		}
		if (this.m_iTimerInATC < 0)
		{
			CGestorAnimPeaton.TEstadoEjecucion estado = this.m_pGestorAnimPeaton.GetEstado();
			// Only a completed animation ends the inspection. The corpses are then marked through
			// Pri_MarcaCadaveres and the look-around starts with true, unlike the failure paths,
			// which pass false.
			if (estado != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO && estado == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
			{
				this.QuitaSecuenciaAle();
				Pri_MarcaCadaveres(this.m_pSentidos, this.m_BichoCadaverInATC.GetBicho());
				this.PonEnSubEstado_In_AtendiendoCadaver_MirandoAlrededor(true);
			}
		}
		this.m_iTimerInATC--;
	}

	/// <summary>
	/// Waits for the watcher to finish or fail its sweep; any other watcher state leaves the
	/// sub-state running. The pegote is then removed, and the alarm follows only when the soldier
	/// is not diving and m_bHaMiradoCadaverInATC is set. Otherwise control returns to the script.
	/// </summary>
	private void SubRun_In_AtendiendoCadaver_MirandoAlrededor()
	{
		CVigilador.TEstadoPublico estadoPublico = this.m_pVigilador.GetEstadoPublico();
		switch (estadoPublico)
		{
		case CVigilador.TEstadoPublico.STP_CUMPLIDO:
		case CVigilador.TEstadoPublico.STP_FALLADO:
			this.QuitaPegote();
			if (this.m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_BUCEANDO && this.m_bHaMiradoCadaverInATC)
			{
				this.PonEnSubEstado_In_AtendiendoCadaver_DandoAlarma();
			}
			else
			{
				this.VuelveAlScriptSiHay();
			}
			break;
		}
	}

	private void SubRun_In_AtendiendoCadaver_DandoAlarma()
	{
		// The alarm needs three things: the current animation has time mark 471, it has reached
		// that mark, and the corpse belongs to side 1. Each check is made again on every tick
		// while the animation plays.
		if (this.m_pGestorAnimPeaton.TestTieneMarcaDeTiempo(471u) && this.m_pGestorAnimPeaton.CompruebaSecuenciaEstaEnMarcaDeTiempo(471u, null) && this.m_BichoCadaverInATC.GetBicho().GetTipoBando() == 1u)
		{
			this.LanzaAlarma(false);
		}
		// The sub-state ends when the alarm animation completes, after which the sequence is
		// removed and the script resumes.
		CGestorAnimPeaton.TEstadoEjecucion estado = this.m_pGestorAnimPeaton.GetEstado();
		if (estado != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO && estado == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
		{
			this.QuitaSecuenciaAle();
			this.VuelveAlScriptSiHay();
		}
	}

	/// <summary>
	/// Drives the walk toward the killer. If m_bParaSiLoVeriasATC is set and the killer's spot
	/// would be visible after turning, the soldier stops, faces it, and m_uTimerATC starts at 1.
	/// While the position is not yet attended and the timer is non-zero, movement is not polled.
	/// The counter rises each tick, and when it passes 5 (1 → 6 takes five ticks) the soldier heads
	/// to where the corpse was seen. The timer then resets and m_bPosAsesinoAtendida blocks a
	/// second stop.
	/// </summary>
	private void SubRun_In_AtendiendoCadaver_YendoHastaAsesino()
	{
		bool checkMovement = true;
		if (!this.m_bPosAsesinoAtendida && this.m_uTimerATC != 0u)
		{
			checkMovement = false;
			this.m_uTimerATC += 1u;
			if (this.m_uTimerATC > 5u)
			{
				this.VeAPunto(this.m_BichoCadaverInATC.DescPosVisto, 5.5f, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);
				this.m_bPosAsesinoAtendida = true;
				this.m_uTimerATC = 0u;
			}
		}
		if (checkMovement)
		{
			CGestorMovimiento.TEstadoEjec estado = this.m_pGMov.GetEstado();
			// A completed move leads to inspecting the corpse, and a failed one to looking around
			// with false. A paused move does nothing.
			if (estado != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
			{
				if (estado != CGestorMovimiento.TEstadoEjec.STE_PAUSADO)
				{
					if (estado != CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
					{
						if (estado == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
						{
							this.PonEnSubEstado_In_AtendiendoCadaver_MirandoAlrededor(false);
						}
					}
					else
					{
						this.PonEnSubEstado_In_AtendiendoCadaver_MirandoCadaver();
					}
				}
			}
			else
			{
				bool keepWalking = true;
				// Checked only while walking, only once per approach (timer still 0, position not
				// yet attended), and only when a shooter or window position is known.
				if (this.m_bParaSiLoVeriasATC && !this.m_bPosAsesinoAtendida && this.m_uTimerATC == 0u)
				{
					TDescriptorPosicion killerPos = new TDescriptorPosicion();
					if (this.DamedescPosDelAsesinoOSuVentana(killerPos))
					{
						bool wouldSee = this.m_pBicho.GetVista().SiHubieseUnBichoAhiYMeGiraseLoVeria(killerPos);
						if (wouldSee)
						{
							// The heading comes from the x and y of the vector from the soldier to
							// the killer's spot, so only the horizontal direction is used.
							TVector3 toKiller = default(TVector3);
							GlobalMembers.SubVector(ref toKiller, killerPos.Posicion, this.m_pBicho.GetPos());
							TAngulo angulo = default(TAngulo);
							angulo.SetFromVector(toKiller.x, toKiller.y);
							this.m_pGMov.Para();
							this.m_pVigilador.FijaVistaEnPunto(killerPos, 73u);
							this.m_pBicho.SetAngulo(angulo);
							this.m_uTimerATC += 1u;
							keepWalking = false;
						}
					}
				}
				if (keepWalking)
				{
					// m_bAproxVistaATC records which head mode is active. The soldier scans while
					// in a different escenario from the one the kill came from, and aims his gaze
					// at the killer's spot once he is in the same one. Flipping the flag makes
					// each call happen only when the escenario relation changes, not every tick.
					if (this.m_bAproxVistaATC && this.m_pBicho.m_nEscenario != this.m_BichoCadaverInATC.pBicho.GetEscenarioDesdeElQueMeMataron())
					{
						this.m_pVigilador.Escanear();
						this.m_bAproxVistaATC = false;
					}
					else if (!this.m_bAproxVistaATC && this.m_pBicho.m_nEscenario == this.m_BichoCadaverInATC.pBicho.GetEscenarioDesdeElQueMeMataron())
					{
						TDescriptorPosicion killerPos = new TDescriptorPosicion();
						if (this.DamedescPosDelAsesinoOSuVentana(killerPos))
						{
							this.m_pVigilador.AproxVistaAPuntoSiempre(killerPos, 73u);
						}
						this.m_bAproxVistaATC = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Prefers the position the corpse was shot from and falls back to the window position. A
	/// position counts only if its sector is non-null. Returns false and leaves _pDescPos untouched
	/// when _pDescPos is null or neither position has a sector.
	/// </summary>
	private bool DamedescPosDelAsesinoOSuVentana(TDescriptorPosicion _pDescPos)
	{
		bool result = false;
		if (_pDescPos != null)
		{
			TDescriptorPosicion shotFromPos = new TDescriptorPosicion();
			TDescriptorPosicion windowPos = new TDescriptorPosicion();
			this.m_BichoCadaverInATC.GetBicho().GetPosDesdeLaQueMeMataron(shotFromPos, windowPos);
			if (shotFromPos.pSector != null)
			{
				_pDescPos.CopyFrom(shotFromPos);
				result = true;
			}
			else if (windowPos.pSector != null)
			{
				_pDescPos.CopyFrom(windowPos);
				result = true;
			}
		}
		return result;
	}

	private void AlSalirDelSubEstadoActual_In_AtendiendoEnemigoAgachado(CAlemanScript.TSubEstadoIndep _tSiguienteSubEstado)
	{
		CAlemanScript.TSubEstadoIndep subEstadoIn = this.m_SubEstadoIn;
		// Only the null sub-state and the two AEA sub-states are cleaned up; any other sub-state
		// leaves here unchanged.
		if (subEstadoIn == CAlemanScript.TSubEstadoIndep.SSTI_NULO || subEstadoIn == CAlemanScript.TSubEstadoIndep.SSTI_AEA_YENDO || subEstadoIn == CAlemanScript.TSubEstadoIndep.SSTI_AEA_MIRANDO_ALREDEDOR)
		{
			this.SalDelSubEstado_AEA(_tSiguienteSubEstado);
		}
	}

	private void AplazaEstado_In_AtendiendoEnemigoAgachado(CAlemanScript.TAlSaRet AlSaRet, TBichoVisto BichoCadaver, CBicho _pBichoAsesino)
	{
		// Stores the requested state, the corpse and the killer so that the state can be entered
		// after the intermediate state that AlSalirDelEstado demanded.
		this.m_EstadoGlRes = CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE;
		this.m_EstadoInRes = CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ENEMIGO_AGACHADO;
		this.m_BichoCadaverInAEA.CopyFrom(BichoCadaver);
		this.m_pAsesinoAEA = _pBichoAsesino;
		this.EjecutaEstadoIntermedio(AlSaRet);
	}

	/// <summary>
	/// Enters the crouched-enemy reaction. When the soldier may leave his spot, it alerts the
	/// nearest sniper, sets the state, shows a surprise pegote and starts walking. When he may not,
	/// it marks the corpse as attended if the body is dead, ignores all four corpse events for
	/// 3000, and switches to shrugging. Movement is stopped and the corpse copied before the
	/// branch, so both paths see the same data.
	/// </summary>
	private void PonEnEstado_In_AtendiendoEnemigoAgachado(TBichoVisto _BichoCadaver, CBicho _pBichoAsesino)
	{
		this.IniciaModoIndependiente();
		CAlemanScript.TAlSaRet tAlSaRet = this.AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NO_ENFUNDA);
		if (tAlSaRet != CAlemanScript.TAlSaRet.ASR_NORMAL)
		{
			this.AplazaEstado_In_AtendiendoEnemigoAgachado(tAlSaRet, _BichoCadaver, _pBichoAsesino);
		}
		else
		{
			this.m_pGMov.Para();
			this.m_BichoCadaverInAEA.CopyFrom(_BichoCadaver);
			if (this.TestPuedeSalirDelSitio())
			{
				if (_BichoCadaver.GetBicho() != null)
				{
					// The sniper's target is the killer's own position when a killer was passed.
					// Otherwise it is where the corpse was seen, and the escenario for the search
					// is chosen the same way.
					TDescriptorPosicion sniperTarget = ((_pBichoAsesino == null) ? _BichoCadaver.DescPosVisto : _pBichoAsesino.GetpDescPos());
					int escenario = ((_pBichoAsesino == null) ? _BichoCadaver.GetBicho().m_nEscenario : _pBichoAsesino.m_nEscenario);
					CBicho nearSniper = BuscaFrancotiradorCercano(sniperTarget, escenario);
					if (nearSniper != null)
					{
						nearSniper.RecibeMensaje(207, sniperTarget);
					}
				}
				this.SetEstadoIn(CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ENEMIGO_AGACHADO, CAlemanScript.TSubEstadoIndep.SSTI_NULO);
				this.PonPegote(ID_PEGOTE_ANIM_MIRAR_SORPRENDIDO, TIEMPO_SORPRESA_AEA);
				this.PasaEstado_AEA(CAlemanScript.TSubEstadoIndep.SSTI_AEA_YENDO);
			}
			else
			{
				if (this.m_BichoCadaverInAEA.GetBicho().EstaMuerto())
				{
					this.m_pSentidos.SetCadaverAtendido(this.m_BichoCadaverInAEA.GetBicho());
				}
				// All four corpse-sighting events are muted together, so none of them starts the
				// reaction again right away on the same body.
				this.m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE, 3000u);
				this.m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, 3000u);
				this.m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE_VISTO, 3000u);
				this.m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO_VISTO, 3000u);
				this.PonEnModo_Independiente(CAlemanScript.TEstadoIndep.STI_ENCOGIENDO_HOMBROS);
			}
		}
	}

	/// <summary>
	/// Sets the sub-state and then starts its actions. The look-around sub-state turns the head to
	/// both sides and loads m_uTimerAEA. The walking sub-state moves the soldier crouched to a
	/// point built by Misc.CalcPosRespectoMasAllaDePunto from his own position, the corpse's seen
	/// position and DIST_MAS_ALLA_CADAVER. His gaze follows the spot the corpse was shot from when
	/// PosicionValidaFijaVista accepts it; otherwise the head is freed and he scans.
	/// </summary>
	private void PasaEstado_AEA(CAlemanScript.TSubEstadoIndep _tSubEstado)
	{
		this.SetSubEstadoIn(_tSubEstado);
		if (_tSubEstado != CAlemanScript.TSubEstadoIndep.SSTI_AEA_YENDO)
		{
			if (_tSubEstado == CAlemanScript.TSubEstadoIndep.SSTI_AEA_MIRANDO_ALREDEDOR)
			{
				this.m_pVigilador.MirarLados(2);
				this.m_uTimerAEA = TICKS_ESPERA_MIRANDO_AEA;
			}
		}
		else
		{
			if (this.m_BichoCadaverInAEA.GetBicho() != null)
			{
				TDescriptorPosicion pointWithAngle = new TDescriptorPosicion();
				// The computed position is copied into a new descriptor, which is then handed to
				// VeAPunto.
				pointWithAngle.CopyFrom(Misc.CalcPosRespectoMasAllaDePunto(this.m_pBicho.GetDescPos_INSTANCE(), this.m_BichoCadaverInAEA.DescPosVisto, DIST_MAS_ALLA_CADAVER));
				this.VeAPunto(pointWithAngle, 3f, false, CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO, true, true);
				if (this.m_BichoCadaverInAEA.GetBicho() != null && this.PosicionValidaFijaVista(this.m_BichoCadaverInAEA.GetBicho().GetPosDesdeLaQueMeMataron()))
				{
					this.m_pVigilador.AproxVistaAPuntoSiempre(this.m_BichoCadaverInAEA.GetBicho().GetPosDesdeLaQueMeMataron(), 73u);
				}
				else
				{
					this.m_pVigilador.SetCabezaLibre();
					this.m_pVigilador.Escanear();
				}
			}
		}
	}

	private void SalDelSubEstado_AEA(CAlemanScript.TSubEstadoIndep _tSiguienteSubEstado)
	{
		// Leaving the walk stops movement, and both sub-states free the head so the watcher stops
		// following the fixed point.
		switch (this.m_SubEstadoIn)
		{
		case CAlemanScript.TSubEstadoIndep.SSTI_AEA_YENDO:
			this.m_pGMov.Para();
			this.m_pVigilador.SetCabezaLibre();
			break;
		case CAlemanScript.TSubEstadoIndep.SSTI_AEA_MIRANDO_ALREDEDOR:
			this.m_pVigilador.SetCabezaLibre();
			break;
		}
	}

	private void Run_In_AtendiendoEnemigoAgachado()
	{
		// TestSucedeAlgoEnVigilancia runs first on every tick, and the sub-state logic runs only
		// if it returns false. The null sub-state does nothing.
		if (!this.TestSucedeAlgoEnVigilancia(false))
		{
			switch (this.m_SubEstadoIn)
			{
			case CAlemanScript.TSubEstadoIndep.SSTI_AEA_YENDO:
				this.SubRun_SSTI_AEA_YENDO();
				break;
			case CAlemanScript.TSubEstadoIndep.SSTI_AEA_MIRANDO_ALREDEDOR:
				this.SubRun_SSTI_AEA_MIRANDO_ALREDEDOR();
				break;
			}
		}
	}

	private void SubRun_SSTI_AEA_YENDO()
	{
		CGestorMovimiento.TEstadoEjec estado = this.m_pGMov.GetEstado();
		// Arriving and failing both end in the look-around, so a blocked path still makes the
		// soldier look around where he stands.
		if (estado != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO && estado != CGestorMovimiento.TEstadoEjec.STE_PAUSADO)
		{
			if (estado != CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
			{
				if (estado == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
				{
					this.PasaEstado_AEA(CAlemanScript.TSubEstadoIndep.SSTI_AEA_MIRANDO_ALREDEDOR);
				}
			}
			else
			{
				this.PasaEstado_AEA(CAlemanScript.TSubEstadoIndep.SSTI_AEA_MIRANDO_ALREDEDOR);
			}
		}
	}

	private void SubRun_SSTI_AEA_MIRANDO_ALREDEDOR()
	{
		// The guard keeps the unsigned counter from wrapping below zero. A timer of 3 returns to
		// the script on the third tick, and a timer of 0 returns at once.
		if (this.m_uTimerAEA != 0u)
		{
			this.m_uTimerAEA -= 1u;
		}
		if (this.m_uTimerAEA == 0u)
		{
			this.VuelveAlScriptSiHay();
		}
	}

	private void AlSalirDelSubEstadoActual_In_FrancotiradorGotoPos(CAlemanScript.TSubEstadoIndep _tSiguienteSubEstado)
	{
		CAlemanScript.TSubEstadoIndep subEstadoIn = this.m_SubEstadoIn;
		if (subEstadoIn == CAlemanScript.TSubEstadoIndep.SSTI_NULO || subEstadoIn == CAlemanScript.TSubEstadoIndep.SSTI_FGP_YENDO || subEstadoIn == CAlemanScript.TSubEstadoIndep.SSTI_FGP_MIRANDO_ALREDEDOR)
		{
			this.SalDelSubEstado_FGP(_tSiguienteSubEstado);
		}
	}

	private void AplazaEstado_In_FrancotiradorGotoPos(CAlemanScript.TAlSaRet AlSaRet, TDobleDescPos DDescPos)
	{
		this.m_EstadoGlRes = CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE;
		this.m_EstadoInRes = CAlemanScript.TEstadoIndep.STI_FRANCOTIRADOR_GOTO_POS;
		this.m_DDescPosDestinoFGP.CopyFrom(DDescPos);
		this.EjecutaEstadoIntermedio(AlSaRet);
	}

	/// <summary>
	/// Entering the sniper walk needs two things: the soldier may leave his spot and the sniper
	/// rifle has ammunition. In that case it selects the rifle, turns on sniper mode and the scope
	/// view, stores the destination pair and starts walking. In every other case the script resumes
	/// at once.
	/// </summary>
	private void PonEnEstado_In_FrancotiradorGotoPos(TDobleDescPos DDescPos)
	{
		CAlemanScript.TAlSaRet tAlSaRet = this.AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NO_ENFUNDA);
		if (tAlSaRet != CAlemanScript.TAlSaRet.ASR_NORMAL)
		{
			this.AplazaEstado_In_FrancotiradorGotoPos(tAlSaRet, DDescPos);
		}
		else
		{
			this.m_pGMov.Para();
			bool backToScript = true;
			if (this.TestPuedeSalirDelSitio() && this.m_pDisparador.CheckArmaConBalas(IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO))
			{
				this.m_pDisparador.SeleccionaArmaTipo(IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO);
				this.m_bModoFrancotiradorActivado = true;
				this.SetTipoVista(CAlemanScript.TTipoVistaAlemanScript.VISTA_FRANCOTIRADOR_MIRA);
				this.SetEstadoIn(CAlemanScript.TEstadoIndep.STI_FRANCOTIRADOR_GOTO_POS, CAlemanScript.TSubEstadoIndep.SSTI_NULO);
				// The destination has to be stored before PasaEstado_FGP, because that method
				// reads m_DDescPosDestinoFGP to start the move.
				this.m_DDescPosDestinoFGP.CopyFrom(DDescPos);
				this.PonPegote(ID_PEGOTE_ANIM_MIRAR_SORPRENDIDO, TIEMPO_SORPRESA_FGP);
				this.PasaEstado_FGP(CAlemanScript.TSubEstadoIndep.SSTI_FGP_YENDO);
				backToScript = false;
			}
			if (backToScript)
			{
				this.VuelveAlScriptSiHay();
			}
		}
	}

	/// <summary>
	/// The walking sub-state asks VeAPuntoParaCuandoLoPuedasVer to go crouched toward DP1. If that
	/// returns 1, it walks to DP2 when DP2 has a sector and otherwise returns to the script. Every
	/// time the walk starts, the gaze is aimed at DP1.
	/// </summary>
	private void PasaEstado_FGP(CAlemanScript.TSubEstadoIndep _tSubEstado)
	{
		this.SetSubEstadoIn(_tSubEstado);
		if (_tSubEstado != CAlemanScript.TSubEstadoIndep.SSTI_FGP_YENDO)
		{
			if (_tSubEstado == CAlemanScript.TSubEstadoIndep.SSTI_FGP_MIRANDO_ALREDEDOR)
			{
				this.m_pVigilador.MirarLados(2);
				this.m_uTimerFGP = TICKS_ESPERA_MIRANDO_FGP;
			}
		}
		else
		{
			int moveResult = this.VeAPuntoParaCuandoLoPuedasVer(this.m_DDescPosDestinoFGP.DP1, 3f, false, CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO);
			if (moveResult == 1)
			{
				if (this.m_DDescPosDestinoFGP.DP2.pSector != null)
				{
					this.VeAPunto(this.m_DDescPosDestinoFGP.DP2, 3f, false, CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO, true, true);
				}
				else
				{
					this.VuelveAlScriptSiHay();
				}
			}
			// This line runs after both outcomes above, including the path that has just called
			// VuelveAlScriptSiHay.
			this.m_pVigilador.AproxVistaAPuntoSiempre(this.m_DDescPosDestinoFGP.DP1, 73u);
		}
	}

	private void SalDelSubEstado_FGP(CAlemanScript.TSubEstadoIndep _tSiguienteSubEstado)
	{
		switch (this.m_SubEstadoIn)
		{
		case CAlemanScript.TSubEstadoIndep.SSTI_FGP_YENDO:
			this.m_pGMov.Para();
			this.m_pVigilador.SetCabezaLibre();
			break;
		case CAlemanScript.TSubEstadoIndep.SSTI_FGP_MIRANDO_ALREDEDOR:
			this.m_pVigilador.SetCabezaLibre();
			break;
		}
	}

	private void Run_In_FrancotiradorGotoPos()
	{
		if (!this.TestSucedeAlgoEnVigilancia(false))
		{
			switch (this.m_SubEstadoIn)
			{
			case CAlemanScript.TSubEstadoIndep.SSTI_FGP_YENDO:
				this.SubRun_SSTI_FGP_YENDO();
				break;
			case CAlemanScript.TSubEstadoIndep.SSTI_FGP_MIRANDO_ALREDEDOR:
				this.SubRun_SSTI_FGP_MIRANDO_ALREDEDOR();
				break;
			}
		}
	}

	private void SubRun_SSTI_FGP_YENDO()
	{
		CGestorMovimiento.TEstadoEjec estado = this.m_pGMov.GetEstado();
		// As in the AEA walk, success and failure both lead to looking around.
		if (estado != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO && estado != CGestorMovimiento.TEstadoEjec.STE_PAUSADO)
		{
			if (estado != CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
			{
				if (estado == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
				{
					this.PasaEstado_FGP(CAlemanScript.TSubEstadoIndep.SSTI_FGP_MIRANDO_ALREDEDOR);
				}
			}
			else
			{
				this.PasaEstado_FGP(CAlemanScript.TSubEstadoIndep.SSTI_FGP_MIRANDO_ALREDEDOR);
			}
		}
	}

	private void SubRun_SSTI_FGP_MIRANDO_ALREDEDOR()
	{
		// Counts down in the same guarded way as the AEA timer: the script resumes on the tick the
		// counter reaches 0.
		if (this.m_uTimerFGP != 0u)
		{
			this.m_uTimerFGP -= 1u;
		}
		if (this.m_uTimerFGP == 0u)
		{
			this.VuelveAlScriptSiHay();
		}
	}

	/// <summary>
	/// Scans every collidable creature and keeps the living one with flag 16777216 set that is
	/// closest to the given position, by DistVector. isFirst accepts the first match without a
	/// starting distance, and ties keep the earlier entry in the list. Returns null when the sector
	/// is null or no creature qualifies.
	/// </summary>
	private CBicho BuscaGranaderoCercano(TDescriptorPosicion _DescPos)
	{
		CBicho result = null;
		if (_DescPos.pSector != null)
		{
			bool isFirst = true;
			float minDist = 0f;
			LinkedListNode<CBicho> linkedListNode = Globals.g_pMundo.GetListaBichosChocables().realList.First;
			while (linkedListNode != null)
			{
				CBicho bicho = linkedListNode.Value;
				if (bicho != null && !bicho.EstaMuertoOMuriendo() && bicho.GetFlags().IsSet(16777216u))
				{
					float dist = GlobalMembers.DistVector(bicho.GetPos(), _DescPos.Posicion);
					if (isFirst || dist < minDist)
					{
						isFirst = false;
						result = bicho;
						minDist = dist;
					}
				}
				linkedListNode = linkedListNode.Next;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the first exterior window in the position's escenario that lies within 2 units, in
	/// list order, not the nearest one. Windows with no info are skipped. Returns null when none
	/// matches.
	/// </summary>
	private CBicho BuscaVentanaExteriorCercana(TDescriptorPosicion _DescPos)
	{
		if (_DescPos.pSector != null)
		{
			int indiceEscenario = _DescPos.pSector.GetIndiceEscenario();
			LinkedListNode<CBicho> linkedListNode = Misc.GetListaVentanasEscenario(indiceEscenario).realList.First;
			while (linkedListNode != null)
			{
				CBicho window = linkedListNode.Value;
				if (window != null && window.GetTipoBicho() == TipoBicho.TPB_VENTANA && GlobalMembers.DistVector(window.GetPos(), _DescPos.Posicion) < 2f)
				{
					TInfoVentana tInfoVentana = (TInfoVentana)window.GetInfoEspecial();
					if (tInfoVentana != null && !tInfoVentana.EsInterior())
					{
						return window;
					}
				}
				linkedListNode = linkedListNode.Next;
			}
		}
		return null;
	}

	/// <summary>
	/// Picks the closest interior window within 200 units that TraceLinePermiteExplosion can reach
	/// from the given position. pTSector_Out is reused across iterations because only the trace
	/// result is used.
	/// </summary>
	private CBicho BuscaVentanaInteriorMasCercana(TDescriptorPosicion _DescPos)
	{
		CBicho result = null;
		float minDist = 0f;
		if (_DescPos.pSector != null)
		{
			int indiceEscenario = _DescPos.pSector.GetIndiceEscenario();
			LinkedListNode<CBicho> linkedListNode = Misc.GetListaVentanasEscenario(indiceEscenario).realList.First;
			while (linkedListNode != null)
			{
				CBicho window = linkedListNode.Value;
				if (window != null && window.GetTipoBicho() == TipoBicho.TPB_VENTANA && ((TInfoVentana)window.GetInfoEspecial()).EsInterior())
				{
					TSector pTSector_Out = null;
					if (_DescPos.pSector.GetMapa().TraceLinePermiteExplosion(_DescPos.Posicion, window.GetPos(), _DescPos.pSector, ref pTSector_Out))
					{
						float dist = GlobalMembers.DistVector(window.GetPos(), _DescPos.Posicion);
						if (dist < 200f && (result == null || dist < minDist))
						{
							result = window;
							minDist = dist;
						}
					}
				}
				linkedListNode = linkedListNode.Next;
			}
		}
		return result;
	}

	private CBicho DameVentanaGemela(CBicho _pVentana)
	{
		CBicho result = null;
		// The twin comes from the window's TInfoVentana. The result is null for a null creature,
		// for anything that is not a window, or when the window has no info.
		if (_pVentana != null && _pVentana.GetTipoBicho() == TipoBicho.TPB_VENTANA)
		{
			TInfoVentana tInfoVentana = (TInfoVentana)_pVentana.GetInfoEspecial();
			if (tInfoVentana != null)
			{
				result = tInfoVentana.GetHermano();
			}
		}
		return result;
	}

	/// <summary>
	/// Looks for an interior window whose twin is exterior and has floor, lies within 200 units,
	/// and can be seen along TraceLineVisible. The &amp;&amp; order means the trace only runs for
	/// candidates that are closer than the current best. Returns the closest such window, or null.
	/// </summary>
	private CBicho BuscaVentanaConTracelineDirectoALaAlturaDelSuelo(TDescriptorPosicion _DescPos)
	{
		CBicho result = null;
		float minDist = 0f;
		if (_DescPos.pSector != null)
		{
			int indiceEscenario = _DescPos.pSector.GetIndiceEscenario();
			LinkedListNode<CBicho> linkedListNode = Misc.GetListaVentanasEscenario(indiceEscenario).realList.First;
			while (linkedListNode != null)
			{
				CBicho window = linkedListNode.Value;
				this.DameVentanaGemela(window);
				if (window != null && window.GetTipoBicho() == TipoBicho.TPB_VENTANA)
				{
					TInfoVentana tInfoVentana = (TInfoVentana)window.GetInfoEspecial();
					TInfoVentana twinInfo = (TInfoVentana)this.DameVentanaGemela(window).GetInfoEspecial();
					if (tInfoVentana.EsInterior() && !twinInfo.EsInterior() && twinInfo.TieneSuelo())
					{
						float dist = GlobalMembers.DistVector(window.GetPos(), _DescPos.Posicion);
						if (dist < 200f && (result == null || dist < minDist) && _DescPos.pSector.GetMapa().TraceLineVisible(_DescPos.Posicion, window.GetPos(), _DescPos.pSector))
						{
							result = window;
							minDist = dist;
						}
					}
				}
				linkedListNode = linkedListNode.Next;
			}
		}
		return result;
	}

	/// <summary>
	/// Every window in the same escenario that an explosion trace from this window's position can
	/// reach has message 231 sent to its twin. The given window's own twin receives it last.
	/// </summary>
	private bool MarcaVentanasCercanas(CBicho _pVentana)
	{
		bool result = false;
		if (_pVentana != null)
		{
			CBicho twin = this.DameVentanaGemela(_pVentana);
			TVector3 pos = _pVentana.GetPos();
			TSector sector = _pVentana.GetSector();
			TSector pTSector_Out = null;
			LinkedListNode<CBicho> linkedListNode = Misc.GetListaVentanasMismoEscenario(_pVentana).realList.First;
			while (linkedListNode != null)
			{
				CBicho window = linkedListNode.Value;
				if (window != null && window.GetTipoBicho() == TipoBicho.TPB_VENTANA && sector.GetMapa().TraceLinePermiteExplosion(pos, window.GetPos(), sector, ref pTSector_Out))
				{
					CBicho nearbyTwin = this.DameVentanaGemela(window);
					nearbyTwin.RecibeMensaje(231, null);
				}
				linkedListNode = linkedListNode.Next;
			}
			if (twin != null)
			{
				twin.RecibeMensaje(231, null);
			}
		}
		return result;
	}

	/// <summary>
	/// The grenade is inserted at the twin of the given exterior window, with this soldier as its
	/// owner. Nothing happens when the window or its twin is null, or when the world has no grenade
	/// launcher.
	/// </summary>
	private void MeteGranadaPorLaVentana(CBicho _pBicho, CBicho _pVentanaExterior, float _fRadioExplosionInterior)
	{
		if (_pVentanaExterior != null)
		{
			CBicho twin = this.DameVentanaGemela(_pVentanaExterior);
			if (twin != null)
			{
				CLanzadorGranadas lanzadorGranadas = Globals.g_pMundo.GetLanzadorGranadas();
				if (lanzadorGranadas != null)
				{
					lanzadorGranadas.InsertaGranada(twin.GetpDescPos(), 10u, _fRadioExplosionInterior, this.m_pBicho);
				}
			}
		}
	}

	/// <summary>
	/// Walks the windows in the twin's escenario and looks at each one's twin, keeping those whose
	/// visibility flag 36 is set. Among them it returns the one nearest to this soldier by
	/// Dist2Bichos, or null when none is marked.
	/// </summary>
	private CBicho TestQuedaAlgunaVentanaMarcadaEnElEscenarioGemelaDeEsta(CBicho _pVentanaExterior)
	{
		CBicho nearestTwin = null;
		if (_pVentanaExterior != null)
		{
			CBicho twin = this.DameVentanaGemela(_pVentanaExterior);
			if (twin != null)
			{
				float minDist2 = 0f;
				TSector sector = twin.GetSector();
				int twinEscenario = twin.m_nEscenario;
				LinkedListNode<CBicho> linkedListNode = Misc.GetListaVentanasMismoEscenario(twin).realList.First;
				while (linkedListNode != null)
				{
					CBicho window = linkedListNode.Value;
					if (window != null && window.GetTipoBicho() == TipoBicho.TPB_VENTANA && window.m_nEscenario == twinEscenario)
					{
						CBicho candidateTwin = this.DameVentanaGemela(window);
						if (candidateTwin != null && candidateTwin.GetFlagsVisibilidad().IsSet(36))
						{
							float dist2 = Misc.Dist2Bichos(this.m_pBicho, candidateTwin);
							if (nearestTwin == null || dist2 < minDist2)
							{
								minDist2 = dist2;
								nearestTwin = candidateTwin;
							}
						}
					}
					linkedListNode = linkedListNode.Next;
				}
			}
		}
		return nearestTwin;
	}

	/// <summary>
	/// Undoes the marking with message 232. Here the traces start from the twin's position, and the
	/// last message goes to the given window itself rather than to its twin.
	/// </summary>
	private void DesmarcaVentanasCercanas(CBicho _pVentana)
	{
		if (_pVentana != null)
		{
			CBicho twin = this.DameVentanaGemela(_pVentana);
			TVector3 pos = twin.GetPos();
			TSector sector = twin.GetSector();
			TSector pTSector_Out = null;
			LinkedListNode<CBicho> linkedListNode = Misc.GetListaVentanasMismoEscenario(twin).realList.First;
			while (linkedListNode != null)
			{
				CBicho window = linkedListNode.Value;
				if (window != null && window.GetTipoBicho() == TipoBicho.TPB_VENTANA && sector.GetMapa().TraceLinePermiteExplosion(pos, window.GetPos(), sector, ref pTSector_Out))
				{
					CBicho nearbyTwin = this.DameVentanaGemela(window);
					nearbyTwin.RecibeMensaje(232, null);
				}
				linkedListNode = linkedListNode.Next;
			}
			_pVentana.RecibeMensaje(232, null);
		}
	}

	/// <summary>
	/// Projects from the window's 2D position along its facing angle to find a walkable sector with
	/// FindSectorTransitableDirec, and writes that point into _descPosDestino. When no sector is
	/// found, the window's own descriptor is copied instead. A null window leaves the output
	/// unchanged.
	/// </summary>
	private void DamePosVentana(CBicho _pVentana, TDescriptorPosicion _descPosDestino)
	{
		if (_pVentana != null)
		{
			TVector2 windowDir = TVector2.Zero;
			TSector sector = _pVentana.GetSector();
			TVector3 p_vDest_Const = TVector3.Zero;
			TSector destSector = null;
			TVector2 p_v2Punto = new TVector2(_pVentana.GetPos().x, _pVentana.GetPos().y);
			windowDir = GlobalMembers.MakeVector2FromTAngulo(_pVentana.GetAngulo());
			destSector = _pVentana.GetSector().GetMapa().FindSectorTransitableDirec(p_v2Punto, windowDir, sector, ref p_vDest_Const);
			if (destSector != null)
			{
				_descPosDestino.Posicion = p_vDest_Const;
				_descPosDestino.pSector = destSector;
			}
			else
			{
				_descPosDestino.CopyFrom(_pVentana.GetpDescPos());
			}
		}
	}

	/// <summary>
	/// True only when the target is assigned, resolves to a creature, and that creature reports
	/// that a crouched enemy killed it.
	/// </summary>
	private bool MuertoPorEnemigoAgachado(CTargetVisto _TV_Muerto, CBicho _pBAsesino)
	{
		bool result = false;
		if (_TV_Muerto.Asignado())
		{
			CBicho bicho = _TV_Muerto.GetBicho();
			if (bicho != null)
			{
				result = bicho.TestMeMatoUnBichoAgachado();
			}
		}
		return result;
	}

	/// <summary>
	/// Same pattern as the crouched check, but it asks whether the kill came from a window.
	/// </summary>
	private bool MuertoPorEnemigoEnVentana(CTargetVisto _TV_Muerto)
	{
		bool result = false;
		if (_TV_Muerto.Asignado())
		{
			CBicho bicho = _TV_Muerto.GetBicho();
			if (bicho != null)
			{
				result = bicho.TestMeMatoDesdeUnaVentana();
			}
		}
		return result;
	}

	private bool MuertoPorGrupoDeEnemigos(CTargetVisto _TV_Muerto)
	{
		bool result = false;
		if (_TV_Muerto.Asignado())
		{
			// Unlike the two checks above, this one accepts a dummy creature, and counts only a
			// victim on this soldier's own side.
			CBicho bichoAunqueSeaDummy = _TV_Muerto.GetBichoAunqueSeaDummy();
			if (bichoAunqueSeaDummy != null && bichoAunqueSeaDummy.GetTipoBando() == this.m_pBicho.GetTipoBando())
			{
				result = bichoAunqueSeaDummy.TestMeMatoUnGrupoEnemigo();
			}
		}
		return result;
	}

	private void Pri_EliminaZonaPeligrosa()
	{
		// An id of -1 means no zone is active. Clearing sets both the id and the timer back to -1,
		// so the removal cannot run twice.
		if (this.m_iIdZonaPeligrosa != -1)
		{
			Globals.g_pMundo.EliminaZonaPeligrosa(this.m_iIdZonaPeligrosa);
			this.m_iIdZonaPeligrosa = -1;
			this.m_iTimerZonaPeligrosa = -1;
		}
	}

	/// <summary>
	/// Replaces any existing zone with one centred on the given position. Its radius is the grenade
	/// explosion's end radius plus 100, and its height is the grenade height. The timer is
	/// m_uTimerGAG + 10, so a grenade timer of 30 gives 40. A null sector changes nothing and keeps
	/// the old zone.
	/// </summary>
	private void Pri_CreaZonaPeligrosa(TDescriptorPosicion DescPos)
	{
		if (DescPos.pSector != null)
		{
			this.Pri_EliminaZonaPeligrosa();
			this.m_iIdZonaPeligrosa = Globals.g_pMundo.InsertaZonaPeligrosa(DescPos.pSector.GetIndiceEscenario(), DescPos.pSector, DescPos.Posicion, TRegistroTiposExplosion.GetRegistroTiposExplosion(TTipoExplosion.EXPLO_GRANADA).fRadioFin + 100f, TRegistroTiposExplosion.GetRegistroTiposExplosion(TTipoExplosion.EXPLO_GRANADA).fAltura);
			this.m_iTimerZonaPeligrosa = (int)(this.m_uTimerGAG + 10u);
		}
	}

	private void AlSalirDelSubEstadoActual_In_GranaderoAtacaVentana(CAlemanScript.TSubEstadoIndep _tSiguienteSubEstado)
	{
		// Every exit from this state goes to SalDelSubEstado_GAV, whatever the current sub-state
		// is.
		this.SalDelSubEstado_GAV(_tSiguienteSubEstado);
	}

	/// <summary>
	/// Stores the grenadier's pending state and target position, and clears m_BichoVistoGAV so that
	/// the state starts with no seen creature when it resumes.
	/// </summary>
	private void AplazaEstado_In_GranaderoVeHaciaVentana(CAlemanScript.TAlSaRet AlSaRet, TDescriptorPosicion _pDescPos)
	{
		this.m_EstadoGlRes = CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE;
		this.m_EstadoInRes = CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_ENEMIGO_VENTANA;
		this.m_PosDestinoGAV.CopyFrom(_pDescPos);
		this.m_BichoVistoGAV.Clear();
		this.EjecutaEstadoIntermedio(AlSaRet);
	}
}
