/*
 * Drives the ladder, fence-ladder, window and hook climbing sub-states of the motor's state
 * machine. Each state has a SetEstado method that records a state code with ActualizaEstado and
 * usually starts an animation with PonSecuenciaLibre, then reads m_uTimerAnim to set up tick
 * markers. A matching SubRun method runs once per tick, counts m_uTimerAnim down, and hands off to
 * a finishing routine or to the next state when the timer reaches zero or the marker
 * m_uTickMarcaTiempo. The states share m_EstadoEstaticoDinamico, m_uTimerAnim, m_uTickMarcaTiempo,
 * m_uCntr, m_uNumTicksParabola and m_fVelZ, and they keep per-ladder and per-hook counts of
 * creatures going up, going down or standing.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using Unity.Mathematics;
using UnityEngine;

public partial class CMotorPeaton : CMotor
{
	private void SubRunSTIN_ENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO()
	{
		// Counts down the animation; the climb onto the other scene only finishes on the tick the
		// timer reaches zero.
		m_uTimerAnim--;
		if(m_uTimerAnim == 0)
		{
			AcabaDeEncaramarteEscalarOtroEscenario();
		}
	}

	/// <summary>
	/// Moves the creature to the ladder's climb point, in the other scene's sector and facing the
	/// climb angle, before the climb-on animation plays.
	/// </summary>
	private void SetEstadoSTIN_ENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO()
	{
		ActualizaEstado(54);
		TInfoEscala pInfoEscala = (TInfoEscala)this.m_pEscala.GetInfoEspecial();
		this.m_EstadoEstaticoDinamico.Posicion = pInfoEscala.GetPuntoSubida();
		this.m_EstadoEstaticoDinamico.pSector = pInfoEscala.GetSectorSubidaOtroEscenario();
		TAngulo _Ang = pInfoEscala.GetAnguloSubida();
		this.m_EstadoEstaticoDinamico.Ang.CopyFrom(_Ang);
		this.m_pBicho.Transfer(this.m_EstadoEstaticoDinamico.Posicion, this.m_EstadoEstaticoDinamico.pSector, this.m_EstadoEstaticoDinamico.Ang);
		float pSeno;
		float pCoseno;
		this.m_EstadoEstaticoDinamico.Ang.SinCos(out pSeno, out pCoseno);
		TVector3 _Pos = this.m_EstadoEstaticoDinamico.Posicion;
		// Pins the visual reference 22 units behind the creature along its facing. For angle 0,
		// sin is 0 and cos is 1, so the reference sits at x - 22 with y unchanged.
		_Pos.x += -pCoseno * 22f;
		_Pos.y += -pSeno * 22f;
		this.m_pBicho.Anim_FijarVisualDinamico_Ref(_Pos);
	}

	/// <summary>
	/// Runs in two phases. While the timer is above the marker the creature rises by m_fVelZ each
	/// tick; on the marker tick it snaps to the ladder's high point.
	/// </summary>
	private void SubRunSTIN_ENCARAMANDOSE_ESCALAR_VALLA()
	{
		TInfoEscala pInfoEscala = ((this.m_pEscala != null) ? ((TInfoEscala)this.m_pEscala.GetInfoEspecial()) : null);
		this.m_uTimerAnim--;
		if(m_uTimerAnim > m_uTickMarcaTiempo)
		{
			m_EstadoEstaticoDinamico.Posicion.z += m_fVelZ;
			this.ConfirmaEstaticoDinamicoLineal();
		}
		else if(m_uTimerAnim == m_uTickMarcaTiempo)
		{
			this.m_EstadoEstaticoDinamico.Posicion = pInfoEscala.GetPuntoAlto();
			this.m_EstadoEstaticoDinamico.pSector = pInfoEscala.GetSectorAlto();
			if(this.m_EstadoEstaticoDinamico.pSector != null)
			{
				// Replaces the stored z of the high point with the sector's ground height, so the
				// creature stands on the floor. This only happens when a high sector exists.
				this.m_EstadoEstaticoDinamico.Posicion.z = this.m_EstadoEstaticoDinamico.pSector.GetAltura(this.m_EstadoEstaticoDinamico.Posicion);
				this.ConfirmaEstaticoDinamicoLineal();
			}
		}
		// Checked apart from the branches above, so with a marker of 0 the snap and the finish
		// both happen on the same tick.
		if(m_uTimerAnim == 0U)
		{
			this.AcabaDeEncaramarteEscalarValla();
		}
	}

	private void SetEstadoSTIN_ENCARAMANDOSE_ESCALAR_VALLA()
	{
		ActualizaEstado(55);
		// The physical state is set to walking both before and after the activity fields are
		// reset.
		this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
		this.m_uTipoActividad = 0U;
		this.m_ModoHorizontalMotor = ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO;
		this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
		this.PonSecuenciaLibre(226, -1);
		// The marker is the timer minus the marker frame of sequence 226. The ticks between the
		// start and the marker form the rising phase.
		this.m_uTickMarcaTiempo = this.m_uTimerAnim - this.m_pBicho.Anim_GetFrameMarcaTiempo(226U);

		// Only the magnitude of this height is used here. The same constant offsets the hook top
		// in the hook facing state.
		float _LongZ = -67.82f;
		float _AbsLongZ = math.abs(_LongZ);

		// Spreads the height over the rising ticks. For a timer of 40 and a marker frame of 10,
		// the marker is 30 and the speed is 67.82 / 10 = 6.782 per tick. Any shortfall is
		// corrected by the snap on the marker tick.
		this.m_fVelZ = _AbsLongZ / (m_uTimerAnim - m_uTickMarcaTiempo);
	}

	/// <summary>
	/// Each tick restarts from the creature's current position and adds one share of the
	/// animation's total height. The step is committed only if no other creature is in the way.
	/// </summary>
	private void SubRunSTIN_DESENCARAMANDOSE_ESCALAR()
	{
		this.m_uTimerAnim--;
		if(m_uTimerAnim != 0)
		{
			this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.m_DescPos.Posicion;
			TVectorCyl _Des;
			_Des = default(TVectorCyl);
			_Des.Altura = 0f;
			//mira si es escala normal
			if(this.m_pEscala != null)
			{
				this.m_pBicho.Anim_GetPosRelGenSecuencia(216U, ref _Des);
				// Divides the sequence's total height by its length to get the height added per
				// tick. A total of 60 over a length of 30 adds 2 each tick.
				this.m_EstadoEstaticoDinamico.Posicion.z += _Des.Altura / this.m_pBicho.Anim_GetLongitudSecuencia(216U);
			}
			else //En caso contrario es una escala que simula ser de valla
			{
				// Without flag 16 the height stays 0, so z does not change.
				if(m_FlagsAnims.IsSet(16U))
				{
					this.m_pBicho.Anim_GetPosRelGenSecuencia(276U, ref _Des);
				}
				this.m_EstadoEstaticoDinamico.Posicion.z += _Des.Altura / this.m_pBicho.Anim_GetLongitudSecuencia(276U);
			}
			if(!this.OtrosBichosImpidenMoverme(this.m_EstadoEstaticoDinamico))
			{
				this.ConfirmaEstaticoDinamicoLineal();
			}
		}
		else
		{
			this.AcabaDeDesencaramarteEscalar();
		}
	}

	private void SetEstadoSTIN_DESENCARAMANDOSE_ESCALAR()
	{
		ActualizaEstado(56);
		this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO);

		//en el caso de ser escala normal
		if(this.m_pEscala != null)
		{
			// The second argument to PonSecuenciaLibre is -1 when creature and ladder share a
			// scene and 0 when they do not.
			if(this.m_pBicho.m_nEscenario == this.m_pEscala.m_nEscenario)
			{
				this.PonSecuenciaLibre(216U, -1);
			}
			else
			{
				this.PonSecuenciaLibre(216U, (int)0);
			}
		}
		else //En el caso de una escala de valla
		{
			if(m_FlagsAnims.IsSet(16U))
			{
				this.PonSecuenciaLibre(276U, -1);
			}
			else
			{
				// No animation starts here. A timer of 1 makes the next SubRun finish on its first
				// tick.
				m_uTimerAnim = 1U;
			}
		}

		this.ComienzaActividadEscalada();
	}

	/// <summary>
	/// Follows the parabolic jump while the timer is above the marker, checking map legality and
	/// other creatures each tick. After the marker no checks are made.
	/// </summary>
	private void SubRunSTIN_DESENCARAMANDOSE_ESCALAR_POR_VALLA()
	{
		TInfoEscala _InfoEscala = ((m_pEscala != null) ? ((TInfoEscala)m_pEscala.GetInfoEspecial()) : null);

		m_uTimerAnim--;
		m_uCntr++;

		bool _Cond;
		if(m_uTimerAnim > m_uTickMarcaTiempo)
		{
			CalculaDesplazamientoParabolico(m_uNumTicksParabola, m_uCntr);
			_Cond = (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico));
		}
		else
		{
			_Cond = true;
		}

		if(_Cond)
		{
			// Finishing runs before the confirm below, so the last tick still commits
			// m_EstadoEstaticoDinamico.
			if(m_uTimerAnim == 0U)
			{
				this.AcabaDeDesencaramarteEscalarValla();
			}

			ConfirmaEstaticoDinamicoLineal();
		}
		else
		{
			// A blocked or illegal point on the arc aborts the whole state as failed.
			SetEstadoSTIN_FALLADO();
		}
	}

	private void SetEstadoSTIN_DESENCARAMANDOSE_ESCALAR_POR_VALLA()
	{
		ActualizaEstado(57);
		this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO);
		this.PonSecuenciaLibre(225, -1);
		this.m_uNumTicksParabola = this.m_pBicho.Anim_GetFrameMarcaTiempo(225);
		// The parabola covers the marker frame's count of ticks. For a timer of 30 and a marker
		// frame of 12, the marker is 18, and timers 29 to 19 sample the parabola with counters 1
		// to 11.
		this.m_uTickMarcaTiempo = this.m_uTimerAnim - this.m_uNumTicksParabola;
		this.m_uCntr = 0U;
		// The facing to keep after the jump comes from the end-of-animation angle.
		this.m_AngDeseado.CopyFrom(m_AngDeseadoFinAnim);
		this.ComienzaActividadEscalada();
	}

	/// <summary>
	/// At the marker tick, if the ladder leads to another scene, switches to the ordinary
	/// climb-down state and moves the creature there. The timer is not decremented on that tick.
	/// </summary>
	private void SubRunSTIN_DESENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO()
	{
		if(m_uTimerAnim == m_uTickMarcaTiempo && ((TInfoEscala)this.m_pEscala.GetInfoEspecial()).SubeAOtroEscenario())
		{
			TAngulo _Ang;
			_Ang = default(TAngulo);
			// Builds the facing from the negated x and the y of the wall vector. The double
			// negation leaves y unchanged.
			_Ang.SetAtan2(-m_pPared.VecPared.x, -(-m_pPared.VecPared.y));

			int _FotogramaActual = (int)this.m_pBicho.GetAnimador().GetFotogramaActual();

			// Entering the ordinary climb-down state starts sequence 216 again and begins the
			// climbing activity before the creature is repositioned.
			this.SetEstadoSTIN_DESENCARAMANDOSE_ESCALAR();
			this.PonEnPosicionInicioEscalada(m_bSubiendo);

			TVectorCyl _Des = default;

			this.m_pBicho.Anim_GetPosRelGenSecuencia(216U, ref _Des);
			m_pBicho.Anim_FijarVisualDinamico_Ref(m_EstadoEstaticoDinamico.Posicion);

			// Adds half of the sequence's total height, which matches the marker that SetEstado
			// places at half the timer.
			this.m_EstadoEstaticoDinamico.Posicion.z += _Des.Altura * 0.5f;
			this.m_pBicho.Transfer(this.m_EstadoEstaticoDinamico.Posicion, this.m_EstadoEstaticoDinamico.pSector, _Ang);
			this.m_UsaAnim.Confirma();
		}
		else
		{
			this.m_uTimerAnim--;
		}
	}

	private void SetEstadoSTIN_DESENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO()
	{
		ActualizaEstado(58);
		this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
		this.PonSecuenciaLibre(216U, -1);

		// Anchors the visual 22 units behind the creature's current position, the same offset used
		// when climbing on.
		TVector3 _Pos = this.m_pBicho.m_DescPos.Posicion;
		float _Seno;
		float _Coseno;
		this.m_pBicho.GetAngulo().SinCos(out _Seno, out _Coseno);
		_Pos.x += -_Coseno * 22f;
		_Pos.y += -_Seno * 22f;
		this.m_pBicho.Anim_FijarVisualDinamico_Ref(_Pos);

		this.m_UsaAnim.Confirma();

		// A timer of 1 makes the marker 1, so the first SubRun meets it at once. Otherwise the
		// marker is at the half point by integer division: 40 gives 20 and 41 gives 20.
		if(this.m_uTimerAnim == 1U)
		{
			this.m_uTickMarcaTiempo = 1U;
		}
		else
		{
			this.m_uTickMarcaTiempo = this.m_uTimerAnim / 2U;
		}

		this.ComienzaActividadEscalada();
	}

	private void SubRunSTIN_INCORPORANDOSE_ESCALAR()
	{
		this.m_uTimerAnim--;

		if(m_uTimerAnim == 0U)
		{
			this.AcabaDeIncorporarteAEscalar();
		}
	}

	private void SetEstadoSTIN_INCORPORANDOSE_ESCALAR()
	{
		ActualizaEstado(59);

		// Null exactly when there is no ladder. In that case the fence-ladder branch below is
		// taken.
		TInfoEscala _InfoEscala = ((this.m_pEscala != null) ? ((TInfoEscala)this.m_pEscala.GetInfoEspecial()) : null);
		if(this.m_pEscala != null)
		{
			// Registers the creature on the ladder, either as going up automatically or as
			// standing.
			if(m_bSubidaAutomatica)
			{
				_InfoEscala.IncNumBichosSubiendo();
			}
			else
			{
				_InfoEscala.IncNumBichosParados();
			}

			// In deep water no mounting animation plays. The idle mode is set, mounting finishes
			// at once, the visual anchors are released, and the public state reports done.
			if(m_pBicho.GetSector().EsTerrenoAguaProfunda())
			{
				if(_InfoEscala != null && _InfoEscala.EsSabana())
				{
					this.m_pBicho.Anim_SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
				}
				else
				{
					this.m_pBicho.Anim_SetModoQuieto(TModoQuieto.MQ_ESCALANDO);
				}

				this.AcabaDeIncorporarteAEscalar();
				this.m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
				this.m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
				SetEstadoPublico(TEstado.ST_CUMPLIDO);
			}
			else
			{
				if(this.m_pBicho.m_nEscenario == this.m_pEscala.m_nEscenario)
				{
					this.PonSecuenciaLibre(215U, -1);
					SetEstadoPublico(TEstado.ST_EJECUTANDO);
				}
				else
				{
					this.PonSecuenciaLibre(215U, (int)0);
					SetEstadoPublico(TEstado.ST_EJECUTANDO);
				}
			}
		}
		else //Parte de escala de valla
		{
			if(m_FlagsAnims.IsSet(16U))
			{
				this.PonSecuenciaLibre(275U, -1);
			}
			else
			{
				m_uTimerAnim = 1U;
			}

			SetEstadoPublico(TEstado.ST_EJECUTANDO);
		}

		this.ComienzaActividadEscalada();
	}

	/// <summary>
	/// Mirrors the climb-down-to-other-scene state for a ladder that leads down to another scene.
	/// At the marker tick it switches to the ordinary mounting state and transfers the creature.
	/// </summary>
	private void SubRunSTIN_INCORPORANDOSE_ESCALAR_OTRO_ESCENARIO()
	{
		if(m_uTimerAnim == m_uTickMarcaTiempo && this.m_pEscala != null && ((TInfoEscala)m_pEscala.GetInfoEspecial()).BajaAOtroEscenario())
		{
			TAngulo _Ang;
			_Ang = default(TAngulo);
			_Ang.SetAtan2(-m_pPared.VecPared.x, -(-m_pPared.VecPared.y));

			int _FotogramaActual = (int)this.m_pBicho.GetAnimador().GetFotogramaActual();

			this.SetEstadoSTIN_INCORPORANDOSE_ESCALAR();
			this.PonEnPosicionInicioEscalada(m_bSubiendo);
			this.m_pBicho.Transfer(this.m_EstadoEstaticoDinamico.Posicion, this.m_EstadoEstaticoDinamico.pSector, _Ang);
			this.m_UsaAnim.Confirma();
		}
		else
		{
			this.m_uTimerAnim--;
		}
	}

	private void SetEstadoSTIN_INCORPORANDOSE_ESCALAR_OTRO_ESCENARIO()
	{
		ActualizaEstado(60);
		// Tries the ladder sequence, then the fence sequence 275 when flag 16 is set, and
		// otherwise uses a one-tick timer.
		if(this.m_pEscala != null)
		{
			this.PonSecuenciaLibre(215U, -1);
		}
		else if(m_FlagsAnims.IsSet(16U))
		{
			this.PonSecuenciaLibre(275U, -1);
		}
		else
		{
			m_uTimerAnim = 1U;
		}

		if(this.m_uTimerAnim == 1U)
		{
			this.m_uTickMarcaTiempo = 1U;
		}
		else
		{
			this.m_uTickMarcaTiempo = this.m_uTimerAnim / 2U;
		}

		this.ComienzaActividadEscalada();
	}

	/// <summary>
	/// If the ladder leads down to another scene, the marker tick hands off to the other-scene
	/// dismount state without counting down. Otherwise the countdown ends with the dismount
	/// finishing.
	/// </summary>
	private void SubRunSTIN_DESINCORPORANDOSE_ESCALAR()
	{
		if(m_uTimerAnim == m_uTickMarcaTiempo && m_pEscala != null && ((TInfoEscala)m_pEscala.GetInfoEspecial()).BajaAOtroEscenario())
		{
			SetEstadoSTIN_DESINCORPORANDOSE_ESCALAR_OTRO_ESCENARIO();
		}
		else
		{
			this.m_uTimerAnim--;
			if(m_uTimerAnim == 0U)
			{
				this.AcabaDeDesincorporarteDeEscalar();
			}
		}
	}

	private void SetEstadoSTIN_DESINCORPORANDOSE_ESCALAR()
	{

		ActualizaEstado(61);

		// Resets the activity to walking on the ground before the dismount animation plays.
		this.m_uTipoActividad = 0U;
		this.m_ModoHorizontalMotor = ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO;
		this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);

		if(this.m_pEscala != null)
		{
			this.PonSecuenciaLibre(218U, -1);
		}
		else if(m_FlagsAnims.IsSet(16U))
		{
			this.PonSecuenciaLibre(278U, -1);
		}
		else
		{
			m_uTimerAnim = 1U;
		}

		if(this.m_uTimerAnim == 1U)
		{
			this.m_uTickMarcaTiempo = 1U;
		}
		else
		{
			this.m_uTickMarcaTiempo = this.m_uTimerAnim / 2U;
		}
	}

	/// <summary>
	/// When the timer runs out, the order of steps matters: the animation is cleared and the visual
	/// anchors are released, the creature is placed at the ladder's bottom point and committed,
	/// then the point is marked reached, the order completed and the climbing activity ended.
	/// </summary>
	private void SubRunSTIN_DESINCORPORANDOSE_ESCALAR_OTRO_ESCENARIO()
	{
		this.m_uTimerAnim--;
		if(this.m_uTimerAnim == 0U)
		{
			this.QuitaSecuenciaLibre();
			m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
			m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
			this.m_EstadoEstaticoDinamico.Posicion = ((TInfoEscala)this.m_pEscala.GetInfoEspecial()).GetPuntoBajada();
			this.ConfirmaEstaticoDinamicoLineal();
			this.RecalculaEstadoFisico();
			this.SetAnimModoHorizontalParado();
			this.SetEstadoSTIN_PUNTOALCANZADO();
			this.DaOrdenPorCumplida();
			this.FinalizaActividadEscalada();

			// Removes the creature from the ladder's count for the direction it travelled.
			if(this.m_pEscala != null)
			{
				var pInfo = (TInfoEscala)this.m_pEscala.GetInfoEspecial();

				if(m_bSubiendo)
				{
					pInfo.DecNumBichosSubiendo();
				}
				else
				{
					pInfo.DecNumBichosBajando();
				}
			}
		}
	}

	/// <summary>
	/// Transfers the creature to the ladder's bottom point, in the other scene's sector with the
	/// descent angle, and pins the visual there while the timer runs.
	/// </summary>
	private void SetEstadoSTIN_DESINCORPORANDOSE_ESCALAR_OTRO_ESCENARIO()
	{
		ActualizaEstado(62);
		this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);

		TInfoEscala _InfoEscala = (TInfoEscala)this.m_pEscala.GetInfoEspecial();
		this.m_EstadoEstaticoDinamico.Posicion = _InfoEscala.GetPuntoBajada();
		this.m_EstadoEstaticoDinamico.pSector = _InfoEscala.GetSectorBajadaOtroEscenario();
		this.m_EstadoEstaticoDinamico.Ang.CopyFrom(_InfoEscala.GetAnguloBajada());

		m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
		m_pBicho.Anim_FijarVisualDinamico_Ref(m_EstadoEstaticoDinamico.Posicion);
	}

	/// <summary>
	/// Turns toward m_AngDeseado each tick. Once within 1 degree it stops turning and starts the
	/// other-scene mount when going up or the other-scene dismount when going down, counting the
	/// creature on the ladder.
	/// </summary>
	private void SubRunSTIN_ENCARANDO_ACCESO_ESCALA()
	{
		this.CalculaGiro();
		if(this.PosicionEnMapaEsLegal(this.m_EstadoEstaticoDinamico) && !this.OtrosBichosImpidenMoverme(this.m_EstadoEstaticoDinamico))
		{
			if(this.m_EstadoEstaticoDinamico.Ang.GetDistancia(this.m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1f)))
			{
				this.DesactivaModoGiro();
				if(m_bSubiendo)
				{
					this.SetEstadoSTIN_INCORPORANDOSE_ESCALAR_OTRO_ESCENARIO();

					if(m_pEscala != null)
					{
						((TInfoEscala)m_pEscala.GetInfoEspecial()).IncNumBichosSubiendo();
					}
				}
				else
				{
					this.SetEstadoSTIN_DESENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO();

					if(m_pEscala != null)
					{
						((TInfoEscala)m_pEscala.GetInfoEspecial()).IncNumBichosBajando();
					}
				}
			}
			// The angular state is committed on every legal tick, including the tick that changes
			// state.
			this.ConfirmaEstaticoDinamicoAngular();
		}
		else
		{
			// An illegal or blocked position during the turn fails the state.
			SetEstadoSTIN_FALLADO();
		}
	}

	private void SetEstadoSTIN_ENCARANDO_ACCESO_ESCALA()
	{
		this.ActualizaEstado(63);

		// Takes the starting position and sector from the creature, so the turn begins where it
		// actually stands.
		this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.m_DescPos.Posicion;
		this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();

		this.SetAnimModoGiro(this.m_AngDeseado);
		this.m_bCorriendo = false;
	}

	private void SubRunSTIN_COLANDOSE_VENTANA_DESDE_ESCALA()
	{
		// Reads the destination angle, position and sector from the info of the window's sibling,
		// which the creature arrives at.
		TInfoVentana _InfoVentanaHermano = (TInfoVentana)((TInfoVentana)this.m_pVentana.GetInfoEspecial()).GetHermano().GetInfoEspecial();
		this.m_uTimerAnim--;
		if(this.m_uTimerAnim == 0U)
		{
			// When the first window animation ends, the creature takes the sibling's angle, enters
			// the second phase, and is transferred to the sibling's destination position and
			// sector.
			this.m_EstadoEstaticoDinamico.Ang.CopyFrom(_InfoVentanaHermano.GetAnguloDestino());
			this.SetEstadoSTIN_COLANDOSE_VENTANA_DESDE_ESCALA_T2();
			this.m_EstadoEstaticoDinamico.Posicion = _InfoVentanaHermano.GetPosDestino();
			this.m_EstadoEstaticoDinamico.pSector = _InfoVentanaHermano.GetSectorDestino();

			m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
			// Records the window as the last door or window passed.
			m_pBicho.SetUltimaPuertaOVentanaPasada(m_pVentana);
		}
	}

	private void SetEstadoSTIN_COLANDOSE_VENTANA_DESDE_ESCALA()
	{
		this.ActualizaEstado(64);

		// Marks the motor as uninterruptible while jumping through the window.
		this.m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
		this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER);
		this.PonSecuenciaLibre(334U, -1);
	}

	private void SubRunSTIN_COLANDOSE_VENTANA_DESDE_ESCALA_T2()
	{
		this.m_uTimerAnim--;
		if(this.m_uTimerAnim == 0U)
		{
			TVectorCyl _posRelGen;
			_posRelGen = default(TVectorCyl);

			_posRelGen.Dist = 0f;
			_posRelGen.Altura = 0f;

			float _Seno;
			float _Coseno;
			this.m_EstadoEstaticoDinamico.Ang.SinCos(out _Seno, out _Coseno);
			this.m_EstadoEstaticoDinamico.Posicion.x += _Coseno * _posRelGen.Dist;
			this.m_EstadoEstaticoDinamico.Posicion.y += _Seno * _posRelGen.Dist;
			this.m_EstadoEstaticoDinamico.Posicion.z += _posRelGen.Altura;

			// On a legal, unblocked landing, inertia and both velocities are cleared before
			// deciding between falling and standing.
			if(PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
			{
				this.m_bInercias = false;

				GlobalMembers.SetVector(ref this.m_VecVelocidad, 0f, 0f);
				GlobalMembers.SetVector(ref this.m_EstadoEstaticoDinamico.VecVel, 0f, 0f);

				var _Suelo = this.m_EstadoEstaticoDinamico.pSector.GetAltura(this.m_EstadoEstaticoDinamico.Posicion);

				// More than 3 units above the floor starts a fall with sequence 581 and
				// submerging. Otherwise z snaps to the floor. With a floor at 100, z 102 snaps to
				// 100 and z 104 falls.
				if(this.m_EstadoEstaticoDinamico.Posicion.z > _Suelo + 3f)
				{
					this.m_fVelZ = -1f;
					this.PonSecuenciaLibre(581U, (int)0);
					this.SetSumergirse(true);
					this.SetEstadoSTIN_CAYENDO();
				}
				else
				{
					this.m_uTipoActividad = 0U;
					this.QuitaSecuenciaLibre();
					this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
					this.m_EstadoEstaticoDinamico.Posicion.z = _Suelo;

					this.SetEstadoSTIN_PUNTOALCANZADO();
					this.SetAnimModoHorizontalParado();
					this.DaOrdenPorCumplida();
				}
				// Both outcomes make the creature able to be moved aside and commit the static
				// state.
				m_bApartableInterno = true;
				ConfirmaEstadoEstatico();
			}
			else
			{
				this.SetEstadoSTIN_FALLADO();
			}
		}
	}

	private void SetEstadoSTIN_COLANDOSE_VENTANA_DESDE_ESCALA_T2()
	{
		this.ActualizaEstado(65);

		this.m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
		this.PonSecuenciaLibre(335U, -1);
	}

	private void SubRunSTIN_ENCARANDO_ESCALAR_GANCHO()
	{
		TInfoGancho _InfoGancho = ((this.m_pGancho != null) ? ((TInfoGancho)this.m_pGancho.GetInfoEspecial()) : null);
		this.CalculaGiro();
		if(this.PosicionEnMapaEsLegal(this.m_EstadoEstaticoDinamico) && !this.OtrosBichosImpidenMoverme(this.m_EstadoEstaticoDinamico))
		{
			if(this.m_EstadoEstaticoDinamico.Ang.GetDistancia(this.m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1f)))
			{
				// Positions the creature at the hook's start point, except when going down a hook
				// hung from a fence. In that case only the climb top is set, to the hook's high z
				// minus 67.82, so a top z of 200 gives 132.18.
				if(m_bSubiendo || _InfoGancho == null || !_InfoGancho.EstaColgadoAValla())
				{
					this.PonEnPosicionInicioEscaladaGancho(m_bSubiendo);
				}
				else if(_InfoGancho.EstaColgadoAValla())
				{
					this.m_fTopEscalada = _InfoGancho.GetPuntoAlto().z + -67.82f;
				}

				this.ConfirmaEstadoEstaticoLineal(this.m_EstadoEstaticoDinamico.Posicion, this.m_EstadoEstaticoDinamico.pSector);
				this.DesactivaModoGiro();
				// Going up mounts the hook. Going down dismounts either normally or through the
				// fence, which also starts the fence-to-hook pass.
				if(m_bSubiendo)
				{
					this.SetEstadoSTIN_INCORPORANDOSE_ESCALAR_GANCHO();
				}
				else
				{
					if(_InfoGancho == null || !_InfoGancho.EstaColgadoAValla())
					{
						this.SetEstadoSTIN_DESENCARAMANDOSE_ESCALAR_GANCHO();
					}
					else
					{
						this.SetEstadoSTIN_DESENCARAMANDOSE_ESCALAR_GANCHO_POR_VALLA();
						this.ComienzaPasaPorVallaAGancho();
					}
				}
			}
			this.ConfirmaEstaticoDinamicoAngular();
		}
		else
		{
			this.SetEstadoSTIN_FALLADO();
		}
	}

	private void SetEstadoSTIN_ENCARANDO_ESCALAR_GANCHO()
	{
		this.ActualizaEstado(66);
		this.SetAnimModoGiro(this.m_AngDeseado);
		this.m_bCorriendo = false;
	}

	private void SubRunSTIN_INCORPORANDOSE_ESCALAR_GANCHO()
	{
		this.m_uTimerAnim--;
		if(this.m_uTimerAnim == 0U)
		{
			// The argument false is passed to the finishing routine, and the order is completed
			// only after it.
			this.AcabaDeIncorporarteAEscalarGancho(false);
			this.DaOrdenPorCumplida();
		}
	}

	private void SetEstadoSTIN_INCORPORANDOSE_ESCALAR_GANCHO()
	{
		this.ActualizaEstado(67);
		TInfoGancho _InfoGancho = ((this.m_pGancho != null) ? ((TInfoGancho)this.m_pGancho.GetInfoEspecial()) : null);
		// With no hook info this state does nothing beyond recording its code.
		if(_InfoGancho != null)
		{
			// In deep water mounting finishes at once without an animation. The counters and the
			// climbing activity below are still updated afterwards.
			if(m_pBicho.GetSector().EsTerrenoAguaProfunda())
			{
				this.m_pBicho.Anim_SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
				this.AcabaDeIncorporarteAEscalarGancho(false);
				this.m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
				this.m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
			}
			else if(this.m_pBicho.m_nEscenario == this.m_pGancho.m_nEscenario)
			{
				this.PonSecuenciaLibre(240U, -1);
			}
			else
			{
				this.PonSecuenciaLibre(240U, (int)0);
			}

			// Registers the creature on the hook as going up automatically or as standing.
			if(m_bSubidaAutomatica)
			{
				_InfoGancho.IncNumBichosSubiendo();
			}
			else
			{
				_InfoGancho.IncNumBichosParados();
			}

			this.ComienzaActividadEscaladaGancho();
		}
	}

	/// <summary>
	/// Same per-tick height share as the ladder dismount, using sequence 241, and only when a hook
	/// is present. On zero the dismount finishes with true and the order is completed.
	/// </summary>
	private void SubRunSTIN_DESENCARAMANDOSE_ESCALAR_GANCHO()
	{
		TVectorCyl _RelGen;
		_RelGen = default(TVectorCyl);

		this.m_uTimerAnim--;
		if(this.m_uTimerAnim != 0U)
		{
			this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.m_DescPos.Posicion;
			_RelGen.Altura = 0f;
			if(this.m_pGancho != null)
			{
				this.m_pBicho.Anim_GetPosRelGenSecuencia(241U, ref _RelGen);
				this.m_EstadoEstaticoDinamico.Posicion.z += _RelGen.Altura / this.m_pBicho.Anim_GetLongitudSecuencia(241U);
			}

			if(!this.OtrosBichosImpidenMoverme(this.m_EstadoEstaticoDinamico))
			{
				this.ConfirmaEstaticoDinamicoLineal();
			}
		}
		else
		{
			this.AcabaDeDesencaramarteEscalarGancho(true);
			this.DaOrdenPorCumplida();
		}
	}

	private void SetEstadoSTIN_DESENCARAMANDOSE_ESCALAR_GANCHO()
	{
		this.ActualizaEstado(68);

		TInfoGancho _InfoGancho = ((this.m_pGancho != null) ? ((TInfoGancho)this.m_pGancho.GetInfoEspecial()) : null);
		if(_InfoGancho != null)
		{
			this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO);
			if(this.m_pGancho != null)
			{
				if(this.m_pBicho.m_nEscenario == this.m_pGancho.m_nEscenario)
				{
					this.PonSecuenciaLibre(241U, -1);
				}
				else
				{
					this.PonSecuenciaLibre(241U, (int)0);
				}
			}
			this.ComienzaActividadEscaladaGancho();

			// Counts the creature as going down the hook once the activity has started.
			_InfoGancho.IncNumBichosBajando();
		}
	}

	/// <summary>
	/// Follows a parabola in the same way as the fence-ladder jump. The hook-fence finish and order
	/// completion run on the final tick, before the commit.
	/// </summary>
	private void SubRunSTIN_DESENCARAMANDOSE_ESCALAR_GANCHO_POR_VALLA()
	{
		TInfoGancho _InfoGancho = ((this.m_pGancho != null) ? ((TInfoGancho)this.m_pGancho.GetInfoEspecial()) : null);

		m_uTimerAnim--;
		m_uCntr++;

		bool _Cond;
		if(m_uTimerAnim > m_uTickMarcaTiempo)
		{
			CalculaDesplazamientoParabolico(m_uNumTicksParabola, m_uCntr);
			_Cond = (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico));
		}
		else
		{
			_Cond = true;
		}

		if(_Cond)
		{
			if(m_uTimerAnim == 0U)
			{
				this.AcabaDeDesencaramarteEscalarGanchoValla(false);
				this.DaOrdenPorCumplida();
			}

			this.ConfirmaEstaticoDinamicoLineal();
		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}
	}

	private void SetEstadoSTIN_DESENCARAMANDOSE_ESCALAR_GANCHO_POR_VALLA()
	{
		this.ActualizaEstado(69);

		TInfoGancho _InfoGancho = ((this.m_pGancho != null) ? ((TInfoGancho)this.m_pGancho.GetInfoEspecial()) : null);
		if(_InfoGancho != null)
		{
			this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO);
			this.PonSecuenciaLibre(246, -1);
			this.m_uNumTicksParabola = this.m_pBicho.Anim_GetFrameMarcaTiempo(246);
			// The marker frame of sequence 246 sets both the number of parabola ticks and the
			// marker, in the same way as the fence-ladder version.
			this.m_uTickMarcaTiempo = this.m_uTimerAnim - this.m_uNumTicksParabola;
			this.m_uCntr = 0U;
			this.m_AngDeseado.CopyFrom(m_AngDeseadoFinAnim);
			this.ComienzaActividadEscaladaGancho();

			_InfoGancho.IncNumBichosBajando();
		}
	}
}
