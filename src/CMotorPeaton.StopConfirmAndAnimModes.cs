/*
 * Part of the pedestrian motor that halts the current activity, pushes its staged movement state
 * onto the creature, and picks the animation modes for each movement mode. ParaInterno branches on
 * m_uTipoActividad and then on m_uEstado, and returns true when it handled the stop. On a climbing
 * surface or hook it also keeps the per-object counters of climbers going up, going down and
 * stopped. The Confirma methods copy m_EstadoEstaticoDinamico (position, sector, angle, speeds)
 * into m_pBicho. The SetAnimModo methods clear one of the advance or idle modes on m_UsaAnim and
 * set the other from the motor's current mode.
 */
using Newtonsoft.Json;
using UnityEngine;

public partial class CMotorPeaton : CMotor
{
	/// <summary>
	/// Stops whatever the motor is doing in the current activity and returns true when that
	/// activity and state have a stop handling. It returns false for unlisted activities, for
	/// ACTIVIDAD_PASANDO_CABLE outside states 97 and 98, and for the climbing and hook states that
	/// only break or call InterrumpeEstadoActual.
	/// </summary>
	private bool ParaInterno()
	{
		bool result = false;
		// Captured before the switch because most cases change m_uEstado, and the final
		// free-sequence check needs the state that was left.
		uint uEstadoInicial = this.m_uEstado;
		CMotorPeaton.TipoActividad tipoActividad = (CMotorPeaton.TipoActividad)this.m_uTipoActividad;
		switch (tipoActividad)
		{
		case CMotorPeaton.TipoActividad.ACTIVIDAD_HORIZONTAL:
			// Clears every speed component (scalar, vertical, angular, both 2D velocity vectors)
			// so no leftover motion is applied on the next tick.
			this.SetVel(0f);
			this.m_fVelZ = 0f;
			this.m_VelAngActual = TAngulo.c_ZeroAng;
			GlobalMembers.SetVector(ref this.m_VecVelocidad, 0f, 0f);
			GlobalMembers.SetVector(ref this.m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
			this.SetEstadoSTIN_SIN_HACER_NADA();
			// Uses the confirmed advance mode, not a pending one, to tell whether the creature was
			// actually swimming when stopped.
			if (this.m_UsaAnim.GetModoAvanceConfirmado() == TModoAvance.MA_NADANDO || this.m_UsaAnim.GetModoAvanceConfirmado() == TModoAvance.MA_NADANDO_RAPIDO)
			{
				if (this.m_bTieneNuevasSecuenciasNadar)
				{
					// Only creatures flagged with the newer swim sequences get this free sequence;
					// others keep whatever swim animation SetAnimModoHorizontalParado leaves.
					this.PonSecuenciaLibre(561u, 0);
				}
			}
			result = true;
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_ARRASTRANDO_CABLE_GARFIO:
			this.SetVel(0f);
			this.m_fVelZ = 0f;
			this.m_VelAngActual = TAngulo.c_ZeroAng;
			GlobalMembers.SetVector(ref this.m_VecVelocidad, 0f, 0f);
			GlobalMembers.SetVector(ref this.m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
			// Drops the free sequence and closes the horizontal order before setting the cable
			// idle pose and walking mode. Confirma is called last so it runs after both modes are
			// set.
			this.QuitaSecuenciaLibre();
			this.CumpleOrdenDesplazamientoHorizontal();
			this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_QUIETO_CABLE_GARFIO);
			this.m_ModoHorizontalMotor = CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO;
			this.m_UsaAnim.Confirma();
			this.SetEstadoSTIN_SIN_HACER_NADA();
			result = true;
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_FACHADA:
			result = this.ParaInterno_Fachadas();
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_ESCALANDO:
		{
			EstadosMotorPeaton estadoActual = (EstadosMotorPeaton)this.m_uEstado;
			TInfoEscala tInfoEscala;
			switch (estadoActual)
			{
			// Climbing onto a fence is left running: result stays false.
			case EstadosMotorPeaton.STIN_ENCARAMANDOSE_ESCALAR_VALLA:
				break;
			// Stopping mid-climb moves this creature from the climbing-up counter to the stopped
			// counter of the ladder info. A sheet-type ladder uses the hook idle pose.
			case EstadosMotorPeaton.STIN_ESCALANDO_PARA_ASOMARSE:
				this.m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
				tInfoEscala = null;
				if (this.m_pEscala != null)
				{
					tInfoEscala = (TInfoEscala)this.m_pEscala.GetInfoEspecial();
				}
				if (tInfoEscala != null && tInfoEscala.EsSabana())
				{
					this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
				}
				else
				{
					this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO);
				}
				this.SetEstadoSTIN_ESCALANDO_DETENIDO();
				if (tInfoEscala != null)
				{
					tInfoEscala.DecNumBichosSubiendo();
					tInfoEscala.IncNumBichosParados();
				}
				result = true;
				break;
			// Unlike the peek-out state, the creature may be climbing without a ladder object
			// (m_pEscala null), which selects the wall idle pose. With a ladder, the up or down
			// counter is picked by m_bSubiendo before the stopped counter is raised.
			case EstadosMotorPeaton.STIN_ESCALANDO:
				this.m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
				tInfoEscala = null;
				if (this.m_pEscala != null)
				{
					tInfoEscala = (TInfoEscala)this.m_pEscala.GetInfoEspecial();
				}
				if (this.m_pEscala != null)
				{
					if (tInfoEscala != null && tInfoEscala.EsSabana())
					{
						this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
					}
					else
					{
						this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO);
					}
				}
				else
				{
					this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_MURO);
				}
				this.SetEstadoSTIN_ESCALANDO_DETENIDO();
				if (this.m_pEscala != null)
				{
					if (this.m_bSubiendo)
					{
						tInfoEscala.DecNumBichosSubiendo();
					}
					else
					{
						tInfoEscala.DecNumBichosBajando();
					}
					tInfoEscala.IncNumBichosParados();
				}
				result = true;
				break;
			case EstadosMotorPeaton.STIN_ENCARAMANDOSE_ESCALAR:
			case EstadosMotorPeaton.STIN_DESENCARAMANDOSE_ESCALAR:
			case EstadosMotorPeaton.STIN_DESENCARAMANDOSE_ESCALAR_POR_VALLA:
				// When the ladder leads to another scenario, interrupting the mount or dismount
				// places the creature directly at the ladder's top point, sector and angle through
				// Transfer instead of leaving it halfway.
				if (this.m_pEscala != null && ((TInfoEscala)this.m_pEscala.GetInfoEspecial()).SubeAOtroEscenario())
				{
					TInfoEscala infoEscalaSubida = (TInfoEscala)this.m_pEscala.GetInfoEspecial();
					this.m_EstadoEstaticoDinamico.Posicion = infoEscalaSubida.GetPuntoSubida();
					this.m_EstadoEstaticoDinamico.pSector = infoEscalaSubida.GetSectorSubidaOtroEscenario();
					this.m_EstadoEstaticoDinamico.Ang.CopyFrom(infoEscalaSubida.GetAnguloSubida());
					this.m_pBicho.Transfer(this.m_EstadoEstaticoDinamico.Posicion, this.m_EstadoEstaticoDinamico.pSector, this.m_EstadoEstaticoDinamico.Ang);
					// After the transfer the climb is closed in this order: end climbing, release
					// the up/down counter, drop the forced visual and sort-position locks, reset
					// m_uTipoActividad to 0 before RecalculaEstadoFisico, then set the standing
					// idle pose and the point-reached state.
					this.FinalizaActividadEscalada();
					if (this.m_pEscala != null)
					{
						TInfoEscala infoEscala = (TInfoEscala)this.m_pEscala.GetInfoEspecial();
						if (this.m_bSubiendo)
						{
							infoEscala.DecNumBichosSubiendo();
						}
						else
						{
							infoEscala.DecNumBichosBajando();
						}
					}
					this.m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
					this.m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
					this.m_uTipoActividad = 0u;
					this.RecalculaEstadoFisico();
					this.SetAnimModoHorizontalParado();
					this.SetEstadoSTIN_PUNTOALCANZADO();
				}
				else
				{
					// Ladders that stay in the same scenario are handled by
					// FinalizaEncaramamientoEscalar.
					this.FinalizaEncaramamientoEscalar();
				}
				result = true;
				break;
			// The creature is already in the other scenario, so no Transfer is needed; only the
			// climb is closed and the counter released.
			case EstadosMotorPeaton.STIN_ENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO:
			case EstadosMotorPeaton.STIN_DESENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO:
				this.FinalizaActividadEscalada();
				if (this.m_pEscala != null)
				{
					TInfoEscala infoEscala = (TInfoEscala)this.m_pEscala.GetInfoEspecial();
					if (this.m_bSubiendo)
					{
						infoEscala.DecNumBichosSubiendo();
					}
					else
					{
						infoEscala.DecNumBichosBajando();
					}
				}
				this.m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
				this.m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
				this.m_uTipoActividad = 0u;
				this.RecalculaEstadoFisico();
				this.SetAnimModoHorizontalParado();
				this.SetEstadoSTIN_PUNTOALCANZADO();
				result = true;
				break;
			case EstadosMotorPeaton.STIN_INCORPORANDOSE_ESCALAR:
				this.FinalizaActividadEscalada();
				if (this.m_pEscala != null)
				{
					TInfoEscala infoEscala = (TInfoEscala)this.m_pEscala.GetInfoEspecial();
					// While getting on, an automatic climb was counted as going up and a manual
					// one as stopped, so the matching counter is decremented here.
					if (this.m_bSubidaAutomatica)
					{
						infoEscala.DecNumBichosSubiendo();
					}
					else
					{
						infoEscala.DecNumBichosParados();
					}
				}
				this.m_uTipoActividad = 0u;
				this.RecalculaEstadoFisico();
				this.SetAnimModoHorizontalParado();
				this.SetEstadoSTIN_PUNTOALCANZADO();
				result = true;
				break;
			case EstadosMotorPeaton.STIN_DESINCORPORANDOSE_ESCALAR:
				this.FinalizaActividadEscalada();
				if (this.m_pEscala != null)
				{
					((TInfoEscala)this.m_pEscala.GetInfoEspecial()).DecNumBichosBajando();
				}
				this.m_uTipoActividad = 0u;
				this.RecalculaEstadoFisico();
				this.SetAnimModoHorizontalParado();
				this.SetEstadoSTIN_PUNTOALCANZADO();
				result = true;
				break;
			case EstadosMotorPeaton.STIN_INCORPORANDOSE_ESCALAR_OTRO_ESCENARIO:
				this.FinalizaActividadEscalada();
				if (this.m_pEscala != null)
				{
					((TInfoEscala)this.m_pEscala.GetInfoEspecial()).DecNumBichosSubiendo();
				}
				this.m_uTipoActividad = 0u;
				this.RecalculaEstadoFisico();
				this.SetAnimModoHorizontalParado();
				this.SetEstadoSTIN_PUNTOALCANZADO();
				result = true;
				break;
			case EstadosMotorPeaton.STIN_DESINCORPORANDOSE_ESCALAR_OTRO_ESCENARIO:
				this.FinalizaActividadEscalada();
				if (this.m_pEscala != null)
				{
					((TInfoEscala)this.m_pEscala.GetInfoEspecial()).DecNumBichosBajando();
				}
				this.m_uTipoActividad = 0u;
				this.RecalculaEstadoFisico();
				this.SetAnimModoHorizontalParado();
				this.SetEstadoSTIN_PUNTOALCANZADO();
				result = true;
				break;
			// Already stopped or failed: nothing to change, but the stop still counts as handled.
			case EstadosMotorPeaton.STIN_ESCALANDO_DETENIDO:
				result = true;
				break;
			case EstadosMotorPeaton.STIN_FALLADO:
				result = true;
				break;
			}
			break;
		}
		case CMotorPeaton.TipoActividad.ACTIVIDAD_ESCALANDO_GANCHO:
		{
			EstadosMotorPeaton estadoActual = (EstadosMotorPeaton)this.m_uEstado;
			switch (estadoActual)
			{
			// Window jumps and slips from the hook are not interrupted; result stays false.
			case EstadosMotorPeaton.STIN_SALTANDO_VENTANA_PRE_GANCHO:
				break;
			case EstadosMotorPeaton.STIN_SALTANDO_VENTANA_GANCHO:
				break;
			case EstadosMotorPeaton.STIN_COLANDOSE_VENTANA_DESDE_GANCHO:
				break;
			case EstadosMotorPeaton.STIN_COLANDOSE_VENTANA_DESDE_GANCHO_T2:
				break;
			case EstadosMotorPeaton.STIN_ESCALANDO_GANCHO:
			case EstadosMotorPeaton.STIN_ESCALANDO_GANCHO_PARA_ASOMARSE:
				this.m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
				if (this.m_pGancho != null)
				{
					this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
				}
				// As with ladders, a creature stopping on the hook leaves the up or down counter
				// and joins the stopped counter. When m_pGancho is null only the state changes.
				this.SetEstadoSTIN_ESCALANDO_GANCHO_DETENIDO();
				if (this.m_pGancho != null)
				{
					TInfoGancho tInfoGancho = (TInfoGancho)this.m_pGancho.GetInfoEspecial();
					if (this.m_bSubiendo)
					{
						tInfoGancho.DecNumBichosSubiendo();
					}
					else
					{
						tInfoGancho.DecNumBichosBajando();
					}
					tInfoGancho.IncNumBichosParados();
				}
				result = true;
				break;
			case EstadosMotorPeaton.STIN_DESENCARAMANDOSE_ESCALAR_GANCHO:
			case EstadosMotorPeaton.STIN_DESENCARAMANDOSE_ESCALAR_GANCHO_POR_VALLA:
				// Mounting and dismounting the hook are interrupted through
				// InterrumpeEstadoActual, and result stays false, so the free-sequence check below
				// does not run.
				this.InterrumpeEstadoActual();
				break;
			case EstadosMotorPeaton.STIN_ENCARAMANDOSE_ESCALAR_GANCHO_VALLA:
			case EstadosMotorPeaton.STIN_ENCARAMANDOSE_ESCALAR_GANCHO:
				this.InterrumpeEstadoActual();
				break;
			case EstadosMotorPeaton.STIN_INCORPORANDOSE_ESCALAR_GANCHO:
				// Here the counters are released before FinalizaActividadEscaladaGancho, while the
				// ladder cases close the activity first.
				if (this.m_pGancho != null)
				{
					TInfoGancho tInfoGancho = (TInfoGancho)this.m_pGancho.GetInfoEspecial();
					if (this.m_bSubidaAutomatica)
					{
						tInfoGancho.DecNumBichosSubiendo();
					}
					else
					{
						tInfoGancho.DecNumBichosParados();
					}
				}
				this.FinalizaActividadEscaladaGancho();
				this.m_uTipoActividad = 0u;
				this.RecalculaEstadoFisico();
				this.SetAnimModoHorizontalParado();
				this.SetEstadoSTIN_PUNTOALCANZADO();
				result = true;
				break;
			case EstadosMotorPeaton.STIN_DESINCORPORANDOSE_ESCALAR_GANCHO:
				if (this.m_pGancho != null)
				{
					((TInfoGancho)this.m_pGancho.GetInfoEspecial()).DecNumBichosBajando();
				}
				this.FinalizaActividadEscaladaGancho();
				this.m_uTipoActividad = 0u;
				this.RecalculaEstadoFisico();
				this.SetAnimModoHorizontalParado();
				this.SetEstadoSTIN_PUNTOALCANZADO();
				result = true;
				break;
			case EstadosMotorPeaton.STIN_ESCALANDO_GANCHO_DETENIDO:
				result = true;
				break;
			case EstadosMotorPeaton.STIN_FALLADO:
				result = true;
				break;
			}
			break;
		}
		case CMotorPeaton.TipoActividad.ACTIVIDAD_PASANDO_CABLE:
			// Only these two cable states can be stopped; in any other cable state the call
			// reports false.
			if (this.m_uEstado == 97u || this.m_uEstado == 98u)
			{
				this.SetEstadoSTIN_PASANDO_CABLE_DETENIDO();
				result = true;
			}
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_PEGADO_PARED:
			this.SetEstadoSTIN_PEGADO_PARED_DETENIDO();
			result = true;
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_3DFREE:
			this.SetEstadoSTIN_KEYCONTROLLED_3DFREE();
			result = true;
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_CAMBIANDO_MODO:
			// A mode change in progress is completed rather than abandoned before going idle.
			this.FinalizaCambioDeModo();
			this.SetEstadoSTIN_SIN_HACER_NADA();
			result = true;
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_HORIZONTAL_DE_LADO:
			// Sideways movement clears the scalar speed and both velocity vectors but leaves the
			// vertical and angular speeds untouched.
			this.SetVel(0f);
			GlobalMembers.SetVector(ref this.m_VecVelocidad, 0f, 0f);
			GlobalMembers.SetVector(ref this.m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
			this.SetEstadoSTIN_SIN_HACER_NADA();
			result = true;
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_TREPANDO_POSTE:
			this.SetEstadoSTIN_TREPANDO_POSTE_DETENIDO();
			result = true;
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_ESTATICA:
			result = true;
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_EXTERIOR_HABITACULO:
			this.SetEstadoSTIN_SIN_HACER_NADA();
			result = true;
			break;
		}
		if (result)
		{
			// uEstadoInicial holds the state captured on entry, so the free sequence is dropped when the
			// state being left used one, even though the cases above have already switched to a
			// new state.
			if (CMotorPeaton.RegistroEstados[(int)uEstadoInicial].SecuenciaLibre())
			{
				this.QuitaSecuenciaLibre();
			}
		}
		return result;
	}

	/// <summary>
	/// Facade stop: clears all motion, sets the facade idle pose, cancels any pending detach order
	/// and goes idle. It always returns true.
	/// </summary>
	private bool ParaInterno_Fachadas()
	{
		this.SetVel(0f);
		this.m_fVelZ = 0f;
		this.m_VelAngActual = TAngulo.c_ZeroAng;
		GlobalMembers.SetVector(ref this.m_VecVelocidad, 0f, 0f);
		GlobalMembers.SetVector(ref this.m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
		this.m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
		this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_FACHADA);
		this.AnularOrdenPreviaFachada_Despegar();
		this.SetEstadoSTIN_SIN_HACER_NADA();
		return true;
	}

	private void UpdatePosSombra()
	{
		TVector3 posSombra = default(TVector3);
		posSombra.x = this.m_pBicho.m_DescPos.Posicion.x;
		posSombra.y = this.m_pBicho.m_DescPos.Posicion.y;
		posSombra.z = this.m_pBicho.GetSector().GetAltura(posSombra);
	}

	/// <summary>
	/// Plays the splash sounds and starts the jump-splash effect at Posicion. The mix id is 1 for
	/// side 0 and 2 for any other side, and the logical sound, which carries m_pBicho, is skipped
	/// for side 1.
	/// </summary>
	private void CreaChofAgua(TVector3 Posicion, TSector pSector)
	{
		uint mix_id;
		if (this.m_pBicho.GetTipoBando() == 0u)
		{
			mix_id = 1u;
		}
		else
		{
			mix_id = 2u;
		}
		PrimSonidos.Play_SonidoFisicoPos(Base.STR2FLI('Z', 'A', 'M', 'B'), Posicion, pSector.GetIndiceEscenario(), mix_id, null, 0.75f);
		if (this.m_pBicho.GetTipoBando() != 1u)
		{
			PrimSonidos.PlaySonidoLogico(Base.STR2FLI('C', 'H', 'P', '2'), Posicion, pSector, this.m_pBicho);
		}
		CEfectoVPSimple cEfectoVPSimple = new CEfectoVPSimple();
		uint bitmapIndex = Globals.g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary().GetBitmapIndex("JumpSplash01");
		// An Init result of 0 is treated as success: only then is the particle splash created, the
		// effect started and handed to the world through MeteEfectoEnMundo.
		if (cEfectoVPSimple.Init(this.m_pBicho, Posicion, pSector, Globals.g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary(), RADIO_CHARCO_PEATON_DEFECTO, bitmapIndex, 20u, 5u, 1f) == 0)
		{
			CPSystemChapoteo cPSystemChapoteo = new CPSystemChapoteo();
			// If the particle system's Init does not return 1, the system is deactivated. The
			// visual effect is still started.
			if (cPSystemChapoteo.Init(GameToUnity.ParticleSystem.SplashMedium, GameToUnity.UpdateToBodgedPos(Posicion), TVector3.Zero, ChapoteoType.CHAPOTEO_SUAVE, pSector.GetIndiceEscenario()) != 1)
			{
				cPSystemChapoteo.ActivarSistema(false);
			}
			cEfectoVPSimple.Start();
			Globals.g_pMundo.MeteEfectoEnMundo(cEfectoVPSimple);
			return;
		}
		if (cEfectoVPSimple != null)
		{
			cEfectoVPSimple = null;
		}
	}

	/// <summary>
	/// Pushes the staged angular speed and angle onto the motor and the creature.
	/// </summary>
	private void ConfirmaEstaticoDinamicoAngular()
	{
		this.m_VelAngActual.CopyFrom(this.m_EstadoEstaticoDinamico.VelAng);
		this.m_pBicho.SetAngulo(this.m_EstadoEstaticoDinamico.Ang);
	}

	/// <summary>
	/// Applies the staged velocity and position. The previous z is saved into m_fZAntigua before
	/// the move, so it must be read before ConfirmaEstadoEstaticoLineal changes the creature's
	/// position.
	/// </summary>
	private void ConfirmaEstaticoDinamicoLineal()
	{
		this.m_VecVelocidad = this.m_EstadoEstaticoDinamico.VecVel;
		this.m_fZAntigua = this.m_pBicho.m_DescPos.Posicion.z;
		this.ConfirmaEstadoEstaticoLineal(this.m_EstadoEstaticoDinamico.Posicion, this.m_EstadoEstaticoDinamico.pSector);
	}

	private void ConfirmaEstadoEstatico()
	{
		this.ConfirmaEstadoEstaticoLineal(this.m_EstadoEstaticoDinamico.Posicion, this.m_EstadoEstaticoDinamico.pSector);
		this.m_pBicho.SetAngulo(this.m_EstadoEstaticoDinamico.Ang);
	}

	/// <summary>
	/// Sets the sector before the position, so the new position is applied while the creature
	/// already belongs to its new sector.
	/// </summary>
	private void ConfirmaEstadoEstaticoLineal(TVector3 Pos, TSector pSector)
	{
		this.m_pBicho.SetSector(pSector);
		this.m_pBicho.SetPos(Pos);
	}

	/// <summary>
	/// Confirms a tick of turning toward the search target. Once the remaining turn is under 15
	/// degrees it switches to STIN_GOTOBUSCADOR. For example, a heading 10 degrees off switches,
	/// while 20 degrees off keeps turning.
	/// </summary>
	private void ConfirmaSTIN_ENCARANDO_GOTOBUSCADOR()
	{
		TAngulo angulo;
		// The staged step crossed into another sector.
		if (this.m_EstadoEstaticoDinamico.pSector != this.m_pBicho.GetSector())
		{
			// When a wall has been passed, the position is adjusted on that wall unless the staged
			// sector is already the wall's other sector. Then the step is confirmed, the
			// horizontal order is completed and the method returns.
			if (this.m_bParedRebasada)
			{
				if (this.m_EstadoEstaticoDinamico.pSector != this.m_pParedARebasar.GetOtroSector())
				{
					this.AjustaPosicionEnParedARebasar();
				}
				this.ConfirmaEstaticoDinamicoLineal();
				this.CumpleOrdenDesplazamientoHorizontal();
				return;
			}
			// Otherwise the next pedestrian-avoidance sub-destination is taken from the new sector
			// and position, and inertia is turned off. In this branch the staged position and
			// angle are not confirmed.
			this.SiguienteSubDestinoEsquivarPeatones(this.m_EstadoEstaticoDinamico.pSector, this.m_EstadoEstaticoDinamico.Posicion);
			this.m_bInercias = false;
			// The desired angle points from the creature's current position to m_Destino, which
			// SiguienteSubDestinoEsquivarPeatones may just have changed.
			this.m_AngDeseado.SetAtan2(this.m_Destino.y - this.m_pBicho.m_DescPos.Posicion.y, this.m_Destino.x - this.m_pBicho.m_DescPos.Posicion.x);
			angulo = this.m_pBicho.GetAngulo();
			angulo = angulo.GetDistancia(this.m_AngDeseado);
			if (angulo.EsMenorQue(TAngulo.MakeAnguloGrados(15f)))
			{
				this.SetEstadoSTIN_GOTOBUSCADOR();
				this.SetAnimModoHorizontal();
				// Marks the first tick after the turn, which this branch and the
				// multi-sub-destination branch below set and the single-destination branch does
				// not.
				this.m_bPrimerTickTrasGiroComienzo = true;
				return;
			}
		}
		else
		{
			// With more than one sub-destination pending, the next one is taken once the staged
			// position is within the Dist2VectorXY threshold of 4 of the current target, and
			// inertia is kept on.
			if (this.m_SubDestinosEsquivarPeatones.Cuenta() > 1u)
			{
				if (GlobalMembers.Dist2VectorXY(this.m_EstadoEstaticoDinamico.Posicion, this.m_Destino) < 4f)
				{
					this.SiguienteSubDestinoEsquivarPeatones(this.m_EstadoEstaticoDinamico.pSector, this.m_EstadoEstaticoDinamico.Posicion);
					this.m_bInercias = true;
				}
				this.m_AngDeseado.SetAtan2(this.m_Destino.y - this.m_pBicho.m_DescPos.Posicion.y, this.m_Destino.x - this.m_pBicho.m_DescPos.Posicion.x);
				angulo = this.m_pBicho.GetAngulo();
				angulo = angulo.GetDistancia(this.m_AngDeseado);
				if (angulo.EsMenorQue(TAngulo.MakeAnguloGrados(15f)))
				{
					this.SetEstadoSTIN_GOTOBUSCADOR();
					this.SetAnimModoHorizontal();
					this.m_bPrimerTickTrasGiroComienzo = true;
				}
			}
			else
			{
				this.m_AngDeseado.SetAtan2(this.m_Destino.y - this.m_pBicho.m_DescPos.Posicion.y, this.m_Destino.x - this.m_pBicho.m_DescPos.Posicion.x);
				angulo = this.m_pBicho.GetAngulo();
				angulo = angulo.GetDistancia(this.m_AngDeseado);
				if (angulo.EsMenorQue(TAngulo.MakeAnguloGrados(15f)))
				{
					this.SetEstadoSTIN_GOTOBUSCADOR();
					this.SetAnimModoHorizontal();
				}
			}
			// In the same-sector case the staged position and angle are always applied, whether or
			// not the turn finished.
			this.ConfirmaEstaticoDinamicoLineal();
			this.ConfirmaEstaticoDinamicoAngular();
		}
	}

	/// <summary>
	/// Checks whether the staged sector suits the current activity, using the
	/// m_pFCriterioSectorValido delegate for horizontal, cable-hook and 3D-free activities. During
	/// an uninterruptible activity it checks walkability only while falling. Other activities start
	/// as valid. The size-based check VolumenEnSectoresValidosSegunCanijez runs only if the first
	/// check passed.
	/// </summary>
	protected virtual bool VolumenEnSectoresValidos()
	{
		bool bValido = true;
		CMotorPeaton.TipoActividad tipoActividad = (CMotorPeaton.TipoActividad)this.m_uTipoActividad;
		switch (tipoActividad)
		{
		case CMotorPeaton.TipoActividad.ACTIVIDAD_HORIZONTAL:
			bValido = this.m_pFCriterioSectorValido.Invoke(this.m_EstadoEstaticoDinamico.pSector);
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_ININTERRUMPIBLE:
			if (this.m_ModoIninterrumpibleMotor == CMotorPeaton.ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_CAYENDO)
			{
				bValido = this.m_EstadoEstaticoDinamico.pSector.EsTransitable();
			}
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_ARRASTRANDO_CABLE_GARFIO:
			bValido = this.m_pFCriterioSectorValido.Invoke(this.m_EstadoEstaticoDinamico.pSector);
			break;
		case CMotorPeaton.TipoActividad.ACTIVIDAD_3DFREE:
			bValido = this.m_pFCriterioSectorValido.Invoke(this.m_EstadoEstaticoDinamico.pSector);
			break;
		}
		if (bValido)
		{
			bValido = this.VolumenEnSectoresValidosSegunCanijez(this.m_EstadoEstaticoDinamico.pSector);
		}
		return bValido;
	}

	/// <summary>
	/// Collects forced impulses from run-overs and explosions for this tick and returns true if
	/// there was at least one. m_uNumImpulsos and m_Impulso are reset first, so only this tick's
	/// impulses count.
	/// </summary>
	private bool AcumulaImpulsosForzosos()
	{
		bool bImpactoMortal = false;
		this.m_uNumImpulsos = 0u;
		GlobalMembers.SetVector(ref this.m_Impulso, 0f, 0f);
		this.GestionaAtropellos(ref bImpactoMortal);
		this.GestionaExplosiones(ref bImpactoMortal);
		if (this.m_uNumImpulsos > 0u)
		{
			// Divides the accumulated impulse by the count: two impulses accumulated to (4,0) give
			// (2,0). With zero impulses the division is skipped.
			GlobalMembers.ScaleVector(ref this.m_Impulso, this.m_Impulso, 1f / (float)this.m_uNumImpulsos);
		}
		// A deadly impact launches the creature unless it is already dying (m_bPalmando), is on
		// initial side 0 while the game is invulnerable, or is immortal by its own initiative. The
		// window variant is used when m_pVentanaVolando is set.
		if (this.m_pVentanaVolando == null && !this.m_bPalmando && bImpactoMortal && (this.m_pBicho.GetTipoBandoInicial() != 0u || !Globals.g_pJuego.IsInvulnerable()) && !this.EsInmortalIniciativaPropia())
		{
			this.SetEstadoSTIN_VOLANDO_POR_LOS_AIRES();
		}
		else if (this.m_pVentanaVolando != null && !this.m_bPalmando && bImpactoMortal && (this.m_pBicho.GetTipoBandoInicial() != 0u || !Globals.g_pJuego.IsInvulnerable()) && !this.EsInmortalIniciativaPropia())
		{
			this.SetEstadoSTIN_VOLANDO_POR_LOS_AIRES_POR_VENTANA_F1();
		}
		return this.m_uNumImpulsos != 0u;
	}

	/// <summary>
	/// Sets the standing-still animation for the current horizontal mode after clearing the turn
	/// mode and the advance mode.
	/// </summary>
	private void SetAnimModoHorizontalParado()
	{
		this.DesactivaModoGiro();
		this.m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
		CMotorPeaton.ModoHorizontalMotor modoHorizontalMotor = this.m_ModoHorizontalMotor;
		switch (modoHorizontalMotor)
		{
		case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO:
			this.PonModoQuietoDePie();
			break;
		case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO:
			// Without the newer swim sequences there is no swim idle pose, so an advance mode is
			// kept while stopped: fast swimming if there is no slow swim sequence, slow swimming
			// otherwise.
			if (this.m_bTieneNuevasSecuenciasNadar)
			{
				this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_NADANDO);
			}
			else if (!this.m_bTieneSecuenciaNadarLento)
			{
				this.m_UsaAnim.SetModoAvance(TModoAvance.MA_NADANDO_RAPIDO);
			}
			else
			{
				this.m_UsaAnim.SetModoAvance(TModoAvance.MA_NADANDO);
			}
			break;
		case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_AGACHADO:
			this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_CUERPO_A_TIERRA);
			break;
		case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ENCORVADO:
			this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ENCORVADO);
			break;
		case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_LLEVANDO_ALGO:
			this.m_UsaAnim.SetModoQuieto(TVariacionLlevandoAlgo.GetModoQuieto(this.m_uVariacionLlevandoAlgo));
			break;
		}
	}

	/// <summary>
	/// Sets the moving animation for the current horizontal mode, clearing the idle mode first.
	/// </summary>
	private void SetAnimModoHorizontal()
	{
		this.DesactivaModoGiro();
		this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_NINGUNO);
		CMotorPeaton.ModoHorizontalMotor modoHorizontalMotor = this.m_ModoHorizontalMotor;
		switch (modoHorizontalMotor)
		{
		case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO:
			if (this.m_bCorriendo)
			{
				this.UpdateAnimCorriendo();
			}
			else
			{
				this.UpdateAnimAndando();
			}
			break;
		case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO:
			// Twisting animals use their own swim animation. A value other than walrus or
			// crocodile sets no advance mode here.
			if (this.m_enmTipoAnimalTorsionable != CMotorPeaton.TTipoAnimalTorsionable.TAT_NINGUNO)
			{
				CMotorPeaton.TTipoAnimalTorsionable enmTipoAnimalTorsionable = this.m_enmTipoAnimalTorsionable;
				if (enmTipoAnimalTorsionable != CMotorPeaton.TTipoAnimalTorsionable.TAT_MORSA)
				{
					if (enmTipoAnimalTorsionable == CMotorPeaton.TTipoAnimalTorsionable.TAT_COCODRILO)
					{
						this.m_UsaAnim.SetModoAvance(TModoAvance.MA_NADANDO_COCODRILO);
					}
				}
				else
				{
					this.m_UsaAnim.SetModoAvance(TModoAvance.MA_NADANDO_MORSA);
				}
			}
			else if (this.m_bCorriendo || !this.m_bTieneSecuenciaNadarLento)
			{
				this.m_UsaAnim.SetModoAvance(TModoAvance.MA_NADANDO_RAPIDO);
			}
			else
			{
				this.m_UsaAnim.SetModoAvance(TModoAvance.MA_NADANDO);
			}
			break;
		case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_AGACHADO:
			this.m_UsaAnim.SetModoAvance(TModoAvance.MA_ARRASTRANDO);
			break;
		case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ENCORVADO:
			this.m_UsaAnim.SetModoAvance(TModoAvance.MA_ENCORVADO);
			break;
		case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_LLEVANDO_ALGO:
			this.m_UsaAnim.SetModoAvance(TVariacionLlevandoAlgo.GetModoAvance(this.m_uVariacionLlevandoAlgo));
			break;
		}
	}

	private void SetAnimModo3DFreeParado()
	{
		this.DesactivaModoGiro();
		this.m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
		CMotorPeaton.Modo3DFreeMotor modo3DFreeMotor = this.m_Modo3DFreeMotor;
		if (modo3DFreeMotor == CMotorPeaton.Modo3DFreeMotor.MODO_3DFREE_MOTOR_BUCEANDO)
		{
			this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_BUCEANDO);
		}
	}

	/// <summary>
	/// While diving, the fast dive animation is used only when the speed is strictly above
	/// m_fVelTeclasNormal; at exactly that speed the normal dive is used.
	/// </summary>
	private void SetAnimModo3DFree()
	{
		this.DesactivaModoGiro();
		this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_NINGUNO);
		CMotorPeaton.Modo3DFreeMotor modo3DFreeMotor = this.m_Modo3DFreeMotor;
		if (modo3DFreeMotor == CMotorPeaton.Modo3DFreeMotor.MODO_3DFREE_MOTOR_BUCEANDO)
		{
			if (this.GetVel() > this.m_fVelTeclasNormal)
			{
				this.m_UsaAnim.SetModoAvance(TModoAvance.MA_BUCEANDO_RAPIDO);
			}
			else
			{
				this.m_UsaAnim.SetModoAvance(TModoAvance.MA_BUCEANDO);
			}
		}
	}

	/// <summary>
	/// Maps the static mode to its idle pose after clearing the advance mode. A static mode outside
	/// this list gets no idle pose here.
	/// </summary>
	private void SetAnimModoEstatico()
	{
		this.DesactivaModoGiro();
		this.m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
		CMotorPeaton.ModoEstaticoMotor modoEstaticoMotor = this.m_ModoEstaticoMotor;
		switch (modoEstaticoMotor)
		{
		case CMotorPeaton.ModoEstaticoMotor.MODO_ESTATICO_MOTOR_ARRODILLADO:
			this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ARRODILLADO);
			break;
		case CMotorPeaton.ModoEstaticoMotor.MODO_ESTATICO_MOTOR_TUMBADO:
			this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_TUMBADO);
			break;
		case CMotorPeaton.ModoEstaticoMotor.MODO_ESTATICO_MOTOR_VENTANA_ABAJO:
			this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_VENTANA_ABAJO);
			break;
		case CMotorPeaton.ModoEstaticoMotor.MODO_ESTATICO_MOTOR_VENTANA_LATERAL:
			this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_VENTANA_LATERAL);
			break;
		case CMotorPeaton.ModoEstaticoMotor.MODO_ESTATICO_MOTOR_VIGILANDO_VENTANA:
			this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_VIGILANDO_VENTANA);
			break;
		case CMotorPeaton.ModoEstaticoMotor.MODO_ESTATICO_MOTOR_PARAPETADO_ABAJO:
			this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_PARAPETADO_ABAJO);
			break;
		case CMotorPeaton.ModoEstaticoMotor.MODO_ESTATICO_MOTOR_PARAPETADO_LATERAL:
			this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_PARAPETADO_LATERAL);
			break;
		case CMotorPeaton.ModoEstaticoMotor.MODO_ESTATICO_MOTOR_PARAPETADO_ALTO:
			this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_PARAPETADO_ALTO);
			break;
		}
	}
}
