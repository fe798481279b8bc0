/*
 * Drives a truck-type vehicle: it reads its settings from a CMsb block, reacts to pilot, impact
 * and passenger messages, and advances its state each tick. Init builds the impact, animation and
 * passenger managers, and Attach links them to the creature and to the shared m_GestorEstados.
 * After that, RecibeMensaje and Run move the vehicle through its movement states (starting,
 * idling, moving, fast, shutting down) and drive the driver's animations. An explosion clears
 * m_bActivo and sets m_bMuriendo, so later ticks only play out the explosion. Serialise saves and
 * loads the same fields in one fixed order, and MiSav rebuilds the impact manager and the links
 * between managers after a load.
 */
using System;

public class CComporCamion : CCompor
{
	public CComporCamion()
	{
	}

	/// <summary>
	/// Returns 0 on success and nonzero on failure. If the VEL block is missing, or
	/// TIPO_RECEPCION_IMPACTO names neither ENERGIA nor EXACTO, result stays 1 and the whole init
	/// fails, because later steps only run while result is 0.
	/// </summary>
	public override int Init(CMsb pMsb)
	{
		// End then BorraVars come first, so calling Init again on a live object releases the
		// previous managers and starts from zeroed fields.
		this.End();
		this.BorraVars();
		int result = 1;
		if (base.Init(pMsb) == 0)
		{
			// ES_TIPO_JAPO only chooses which vehicle type TInfoVehiculo reports; no other
			// behaviour in this file depends on it.
			if (pMsb.FindKeyedBool("ES_TIPO_JAPO", false))
			{
				this.m_Info.SetTipoVehiculo(TTipoVehiculo.TV_CAMION_JAPO);
			}
			else
			{
				this.m_Info.SetTipoVehiculo(TTipoVehiculo.TV_CAMION);
			}
			this.m_iNumTicksPeticionCambioMarchaLargaACorta = pMsb.FindKeyedInt("TICKS_PETICION_LARGA_A_CORTA", 0);
			// Any nonzero RAILES value turns rail handling on, which makes NoMeQuieroMover and
			// MeQuieroMover do nothing.
			this.m_bGestionRailes = (pMsb.FindKeyedInt("RAILES", 0) != 0);
			this.m_bArrancarInicialmente = pMsb.FindKeyedBool("COMIENZAARRANCADO", false);
			this.m_bEstropeado = pMsb.FindKeyedBool("ESTROPEADO", false);
			this.m_bDebeDesaparecerAlMorir = pMsb.FindKeyedBool("DESAPARECE_AL_MORIR", false);
			CMsb cmsb = pMsb.FindKey("VEL");
			if (cmsb != null)
			{
				this.m_fVelNormal = cmsb.FindKeyedFloat("NORMAL", 0f);
				this.m_fVelRapida = cmsb.FindKeyedFloat("RAPIDA", 0f);
				this.m_fVelSuperRapida = cmsb.FindKeyedFloat("SUPER_RAPIDA", 0f);
				// GIRO is written in degrees in the data and is stored as a TAngulo.
				this.m_angVelGiro = TAngulo.MakeAnguloGrados(cmsb.FindKeyedFloat("GIRO", 0f));
				// TIPO_RECEPCION_IMPACTO and RECEPTOR_IMPACTOS are looked up on the outer block,
				// not inside VEL, although they are only read when VEL exists.
				CMsb pMsbTipoImpacto = pMsb.FindKey("TIPO_RECEPCION_IMPACTO");
				string str = (pMsbTipoImpacto != null) ? pMsbTipoImpacto.GetStr() : string.Empty;
				if (str.Length > 0)
				{
					if (Base.strcmp(str, "ENERGIA") == 0)
					{
						this.m_pGestorImpactos = new CGestorImpactosEnergia();
					}
					else if (Base.strcmp(str, "EXACTO") == 0)
					{
						this.m_pGestorImpactos = new CGestorImpactosExacto();
					}
				}
				if (this.m_pGestorImpactos != null)
				{
					CMsb cMsbReceptorImpactos = pMsb.FindKey("RECEPTOR_IMPACTOS");
					if (this.m_pGestorImpactos.Init(cMsbReceptorImpactos) == 0)
					{
						// The manager kind is kept apart from the manager itself because Serialise
						// saves only this byte, and MiSav uses it to rebuild the right class on
						// load.
						this.m_TipoGestor = this.m_pGestorImpactos.GetTipoGestor();
						result = 0;
					}
				}
				if (result == 0)
				{
					CMsb cMsbGestorEstados = pMsb.FindKey("GESTOR_ESTADOS");
					result = this.m_GestorEstados.Init(cMsbGestorEstados);
				}
			}
		}
		if (result == 0)
		{
			// The animation and passenger managers are created only after the impact and state
			// managers succeed, so a failure here leaves m_bActivo false.
			result = this.InitGestorAnimaciones(pMsb);
		}
		if (result == 0)
		{
			result = this.InitGestorPasajeros(pMsb);
		}
		if (result != 0)
		{
			// On failure only the base End runs; the object stays inactive, and RecibeMensaje
			// ignores most messages while inactive.
			base.End();
		}
		else
		{
			this.m_bActivo = true;
		}
		return result;
	}

	public override void End()
	{
		// IsOk guards the teardown, so End on an object that never initialised, or was already
		// ended, does nothing.
		if (this.IsOk())
		{
			this.m_GestorEstados.End();
			this.LiberaVars();
			base.End();
		}
	}

	/// <summary>
	/// Called once per tick, with three exclusive modes: active (full simulation), dying (playing
	/// out the explosion), or dead/idle (only refreshing the still-cache).
	/// </summary>
	public override void Run()
	{
		TPasajero conductor = this.m_pBicho.GetHabitaculo().GetpConductor();
		if (this.m_bActivo)
		{
			this.ReadVarsGestorAnims();
			float velDeseada = this.m_pBicho.GetMotor().GetVelDeseada();
			// The test is exact, so only a desired speed of exactly zero counts as stopping; a
			// small reverse speed still goes through MeQuieroMover.
			if (velDeseada == 0f)
			{
				this.NoMeQuieroMover(conductor);
			}
			else
			{
				this.MeQuieroMover(conductor);
			}
			if (this.m_pGestorPasajerosVehiculo != null)
			{
				this.m_pGestorPasajerosVehiculo.Run();
			}
			if (this.m_pGestorAnimVehiculo != null)
			{
				// The speed type chosen by OnGoto or OnInfoControl is pushed to the animation
				// manager before its Run, so it animates with the current choice.
				this.m_pGestorAnimVehiculo.SetTipoVelocidad(this.m_TipoVel);
				this.m_pGestorAnimVehiculo.Run();
			}
			this.m_GestorEstados.Run();
			// Countdown armed by OnInfoControl: each tick lowers m_iCounter, and at zero or below
			// the pending state is applied. For example, with TICKS_PETICION_LARGA_A_CORTA = 3 the
			// counter goes 2, 1, 0 and the state changes on the third tick, unless another key
			// message arrives first.
			if (this.m_bEstoyEsperandoEstadoEspecial)
			{
				int contador = --this.m_iCounter;
				if (contador <= 0)
				{
					// m_bEstadoEspecialMoviendose picks the target: true gives ST_MOVIENDOSE and
					// false gives ST_MOVIENDOSE_RAPIDO.
					if (this.m_bEstadoEspecialMoviendose)
					{
						this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE);
					}
					else
					{
						this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO);
					}
					this.m_bEstoyEsperandoEstadoEspecial = false;
				}
			}
			this.ActualizaInfoCache();
		}
		else if (this.m_bMuriendo)
		{
			this.m_pGestorAnimVehiculo.Run();
			// The dying branch keeps running the animation until the explosion ends, then runs
			// once more and clears m_bMuriendo, so from then on the final else branch handles
			// every tick.
			if (!this.m_pGestorAnimVehiculo.EstaExplosionando())
			{
				this.ActualizaInfoCache();
				if (this.m_bDebeDesaparecerAlMorir)
				{
					this.m_pBicho.Anim_Muerto(true);
					Globals.g_pMundo.SacaBichoDeListas(this.m_pBicho, 511u, true);
				}
				this.m_bMuriendo = false;
			}
		}
		else
		{
			this.ActualizaInfoCache();
		}
		// Runs in every mode: the vehicle counts as in motion when the motor's actual speed is
		// above 0.5 in either direction, whatever speed was requested.
		this.m_Info.SetEnMovimiento(Math.Abs(this.m_pBicho.GetMotor().GetVel()) > 0.5f);
	}

	public override void RecibeMensaje(int iMensaje, object objParam)
	{
		// Almost every case is dropped while the vehicle is inactive. Driving commands (goto,
		// stop, control info, pilot reports) are also dropped while it is broken down, and message
		// ids not listed here are ignored.
		switch ((TMensaje)iMensaje)
		{
		case TMensaje.MSG_PILOTO_ARRANCAR:
			// Starting is also refused when the creature reports EsFantasma.
			if (!this.m_bActivo || this.m_pBicho.EsFantasma())
			{
				return;
			}
			this.OnArranca((CBicho)objParam);
			break;
		case TMensaje.MSG_PILOTO_APAGAR:
			if (!this.m_bActivo)
			{
				return;
			}
			this.OnApaga((TPasajero)objParam);
			break;
		case TMensaje.MSG_PILOTO_GOTO:
			if (!this.m_bActivo || this.m_bEstropeado)
			{
				return;
			}
			this.OnGoto((TMsgPilotoGoto)objParam);
			break;
		case TMensaje.MSG_PILOTO_PARA:
			if (!this.m_bActivo || this.m_bEstropeado)
			{
				return;
			}
			this.OnPara();
			break;
		case TMensaje.MSG_PILOTO_BEG_CONTROL:
			if (!this.m_bActivo)
			{
				return;
			}
			this.OnBegControl();
			break;
		case TMensaje.MSG_PILOTO_INFO_CONTROL:
			if (!this.m_bActivo || this.m_bEstropeado)
			{
				return;
			}
			this.OnInfoControl((TMsgPilotoInfoControl)objParam);
			break;
		case TMensaje.MSG_PILOTO_END_CONTROL:
			if (!this.m_bActivo)
			{
				return;
			}
			this.OnEndControl();
			break;
		case TMensaje.MSG_ERES_IMPACTADO:
			if (!this.m_bActivo)
			{
				return;
			}
			this.OnEresImpactado((TMsgImpacto)objParam);
			break;
		case TMensaje.MSG_COLISION_DINAMICA:
			if (!this.m_bActivo)
			{
				return;
			}
			this.OnColisionDinamica((CBicho)objParam);
			break;
		case TMensaje.MSG_HAS_SIDO_TELETRANSPORTADO:
			if (!this.m_bActivo)
			{
				return;
			}
			this.OnHasSidoTeletransportado();
			break;
		case TMensaje.MSG_PASAJERO_RECIENENTRADO:
			if (!this.m_bActivo || this.m_pGestorPasajerosVehiculo == null)
			{
				return;
			}
			this.m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
			break;
		case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_INIT:
			if (!this.m_bActivo || this.m_pGestorPasajerosVehiculo == null)
			{
				return;
			}
			this.m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
			break;
		// Only the after-load variant passes true to GestionPasajeroEntrando; the plain and
		// post-init variants pass false.
		case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA:
			if (!this.m_bActivo || this.m_pGestorPasajerosVehiculo == null)
			{
				return;
			}
			this.m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, true);
			break;
		case TMensaje.MSG_PASAJERO_RECIENSALIDO:
			// Passengers leaving are handled even when the vehicle is inactive; only a missing
			// passenger manager blocks them.
			if (this.m_pGestorPasajerosVehiculo == null)
			{
				return;
			}
			this.m_pGestorPasajerosVehiculo.GestionPasajeroSaliendo((TInfoPasajeroRecienSalido)objParam);
			break;
		case TMensaje.MSG_PILOTO_INFORMA:
			if (!this.m_bActivo || this.m_bEstropeado)
			{
				return;
			}
			this.OnPilotoInforma((TMsgPilotoInforma)objParam);
			break;
		case TMensaje.MSG_REPARA_VEHICULO:
			if (this.m_bActivo)
			{
				this.OnRepararVehiculo();
			}
			break;
		}
	}

	/// <summary>
	/// Returns 0 on success. It uses the managers created by Init, so Init must have succeeded
	/// first.
	/// </summary>
	public override int Attach(CBicho pBicho)
	{
		int result = 1;
		if (base.Attach(pBicho) == 0)
		{
			pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO, this.m_Info);
			pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_VEHICULO);
			pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_0);
			this.m_Info.SetPadre(pBicho);
			// The && chain runs in order and stops at the first nonzero result: impacts attach
			// first, then animation is bound to states, then states attach, and last passengers
			// are bound to animation and states. Any failure leaves result at 1.
			if (this.m_pGestorImpactos.Attach(this.m_pBicho) == 0 && this.m_pGestorAnimVehiculo.LigaConGestorEstados(this.m_pBicho, this.m_GestorEstados) == 0 && this.m_GestorEstados.Attach(pBicho) == 0 && this.m_pGestorPasajerosVehiculo.LigaConGestorAnimVehiculo(this.m_pBicho, this.m_pGestorAnimVehiculo, this.m_GestorEstados) == 0)
			{
				result = 0;
			}
		}
		return result;
	}

	public override void Detach()
	{
		// The creature's vehicle type and info link are cleared before the base and the managers
		// detach.
		this.m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);
		base.Detach();
		this.m_pGestorImpactos.Detach();
		this.m_pGestorAnimVehiculo.Detach();
		this.m_pGestorPasajerosVehiculo.Detach();
		this.m_GestorEstados.Detach();
	}

	/// <summary>
	/// Puts every per-instance field back to its default. m_GestorEstados and m_Info are kept,
	/// since they are created once with the object, and the manager references are dropped rather
	/// than ended.
	/// </summary>
	private void BorraVars()
	{
		this.m_fVelNormal = 0f;
		this.m_fVelRapida = 0f;
		this.m_fVelSuperRapida = 0f;
		this.m_angVelGiro.SetZero();
		this.m_TipoVel = TTipoVelVeh.VEL_NORMAL;
		this.m_pGestorImpactos = null;
		this.m_bUltimaDireccionRetroceso = false;
		this.m_pGestorAnimVehiculo = null;
		this.m_vec3UltimaPos = TVector3.Zero;
		this.m_angUltimoAngulo.SetZero();
		this.m_pGestorPasajerosVehiculo = null;
		this.m_iCounter = 0;
		this.m_iNumTicksPeticionCambioMarchaLargaACorta = 0;
		this.m_bEstoyEsperandoEstadoEspecial = false;
		this.m_bEstadoEspecialMoviendose = false;
		this.m_bActivo = false;
		this.m_bMuriendo = false;
		this.m_EstadoAlPausar = TEstadoMovVehiculo.ST_INACTIVO;
		this.m_bOldMoviHaciaAtras = false;
		this.m_bGestionRailes = false;
		this.m_bArrancarInicialmente = false;
		this.m_bEsperandoActivacionCache = false;
		this.m_uCacheTicksRetardoActivacion = 0u;
		this.m_bUltimoEstadoCache = false;
		this.m_bEstropeado = false;
		this.m_bDebeDesaparecerAlMorir = false;
	}

	private void LiberaVars()
	{
		this.m_pGestorImpactos = null;
		this.m_pGestorAnimVehiculo = null;
		this.m_pGestorPasajerosVehiculo = null;
	}

	/// <summary>
	/// When COMIENZAARRANCADO was set, the vehicle enters the starting state here, once the whole
	/// scene has been initialised, rather than inside Init.
	/// </summary>
	public override void PostInit()
	{
		if (this.m_bArrancarInicialmente)
		{
			this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_ARRANCANDO);
		}
		if (this.m_pGestorAnimVehiculo != null)
		{
			this.m_pGestorAnimVehiculo.PostInit();
		}
	}

	public override void PostCarga()
	{
	}

	private void OnArranca(CBicho pBicho)
	{
		// Starting needs a cabin whose PuedeConducirme accepts the sender, a vehicle that is not
		// broken down, and the inactive state. A start request while the vehicle is already
		// running is therefore ignored.
		if (pBicho != null && !this.m_bEstropeado && this.m_pBicho.GetHabitaculo() != null && this.m_pBicho.GetHabitaculo().PuedeConducirme(pBicho) && this.m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_INACTIVO)
		{
			this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_ARRANCANDO);
		}
	}

	private void OnApaga(TPasajero pPasajero)
	{
		// Only a passenger whose seat is marked as the driver's seat can shut the vehicle down,
		// and only from a state other than inactive.
		if (pPasajero != null && pPasajero.pAsiento != null && pPasajero.pAsiento.bUsadoPorConductor && this.m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_INACTIVO)
		{
			this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_APAGANDO);
		}
	}

	/// <summary>
	/// A pilot goto is ignored while passengers are getting in or out, or while the engine is
	/// shutting down.
	/// </summary>
	private void OnGoto(TMsgPilotoGoto pParam)
	{
		float velDeseada = 0f;
		bool primaMotor = false;
		TEstadoMovVehiculo estado = TEstadoMovVehiculo.ST_INACTIVO;
		if (!this.m_pGestorPasajerosVehiculo.HayPasajerosEntrandoOSaliendo() && this.m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_APAGANDO)
		{
			this.m_TipoVel = pParam.velDeseada;
			// Both turbo kinds map to ST_MOVIENDOSE_RAPIDO here, while OnInfoControl maps super
			// turbo to ST_MOVIENDOSE_SUPER_RAPIDO. Any other speed type leaves speed 0 and the
			// inactive state.
			switch (this.m_TipoVel)
			{
			case TTipoVelVeh.VEL_NORMAL:
				velDeseada = this.m_fVelNormal;
				primaMotor = false;
				estado = TEstadoMovVehiculo.ST_MOVIENDOSE;
				break;
			case TTipoVelVeh.VEL_TURBO:
				velDeseada = this.m_fVelRapida;
				primaMotor = true;
				estado = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
				break;
			case TTipoVelVeh.VEL_SUPER_TURBO:
				velDeseada = this.m_fVelSuperRapida;
				primaMotor = true;
				estado = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
				break;
			}
			this.m_pBicho.GetMotor().GotoVehiculo(pParam.vec3DestPos, velDeseada, primaMotor);
			this.m_GestorEstados.SetEstadoMovimiento(estado);
		}
	}

	/// <summary>
	/// Acts only while moving. The motor is always stopped and the speed type reset to normal, but
	/// the idle state and the driver's forward animation are set only when there is a driver.
	/// </summary>
	private void OnPara()
	{
		TPasajero conductor = this.m_pBicho.GetHabitaculo().GetpConductor();
		if (this.m_GestorEstados.EstoyMoviendome())
		{
			this.m_TipoVel = TTipoVelVeh.VEL_NORMAL;
			this.m_pBicho.GetMotor().Para();
			if (conductor != null)
			{
				this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
				if (conductor.pAsiento != null && conductor.pAsiento.bPintable)
				{
					conductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1f, 1f);
				}
			}
			this.m_bUltimaDireccionRetroceso = false;
		}
	}

	private void OnBegControl()
	{
		// Hands the turning speed and all three configured speeds to the motor for manual driving;
		// the last argument is always 0.
		this.m_pBicho.GetMotor().BegControl(this.m_angVelGiro, this.m_fVelNormal, this.m_fVelRapida, this.m_fVelSuperRapida, 0f);
	}

	private void OnInfoControl(TMsgPilotoInfoControl pControl)
	{
		// Key bits: up 1, down 2, left 4, right 8, turbo 64, super turbo 128. For example, up +
		// left with turbo held gives 1 | 4 | 64 = 69.
		uint uTeclas = 0u;
		bool bEstoyEsperandoEstadoEspecial = this.m_bEstoyEsperandoEstadoEspecial;
		if (pControl.bLeftKey)
		{
			uTeclas |= 4u;
		}
		if (pControl.bRightKey)
		{
			uTeclas |= 8u;
		}
		if (pControl.bUpKey)
		{
			uTeclas |= 1u;
		}
		if (pControl.bDownKey)
		{
			uTeclas |= 2u;
		}
		// Nothing reaches the motor when no direction key is held, when passengers are getting in
		// or out, or while the engine is shutting down.
		if (uTeclas != 0u && !this.m_pGestorPasajerosVehiculo.HayPasajerosEntrandoOSaliendo() && this.m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_APAGANDO)
		{
			// Turbo takes priority when both turbo flags are set.
			if (pControl.bTurbo)
			{
				this.m_TipoVel = TTipoVelVeh.VEL_TURBO;
			}
			else if (pControl.bSuperTurbo)
			{
				this.m_TipoVel = TTipoVelVeh.VEL_SUPER_TURBO;
			}
			else
			{
				this.m_TipoVel = TTipoVelVeh.VEL_NORMAL;
			}
			// Exactly one of up and down must be held. Holding both, or only steering keys, skips
			// the pending-state logic.
			if (((uTeclas & 1u) != 0u) ^ ((uTeclas & 2u) != 0u))
			{
				this.m_bEstoyEsperandoEstadoEspecial = true;
				this.m_iCounter = this.m_iNumTicksPeticionCambioMarchaLargaACorta;
				// The first forward/back message only arms the countdown that Run uses. The target
				// is set when leaving ST_MOVIENDOSE_RAPIDO without turbo, or
				// ST_MOVIENDOSE_SUPER_RAPIDO without super turbo; otherwise the previous target is
				// kept.
				if (!bEstoyEsperandoEstadoEspecial)
				{
					if (!pControl.bTurbo && this.m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO)
					{
						this.m_bEstadoEspecialMoviendose = true;
					}
					else if (!pControl.bSuperTurbo && this.m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO)
					{
						this.m_bEstadoEspecialMoviendose = false;
					}
				}
				else
				{
					// A forward/back message that arrives while a countdown is still pending
					// applies the state for the current speed type at once and cancels the
					// countdown.
					TEstadoMovVehiculo estado = TEstadoMovVehiculo.ST_INACTIVO;
					switch (this.m_TipoVel)
					{
					case TTipoVelVeh.VEL_NORMAL:
						estado = TEstadoMovVehiculo.ST_MOVIENDOSE;
						break;
					case TTipoVelVeh.VEL_TURBO:
						estado = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
						break;
					case TTipoVelVeh.VEL_SUPER_TURBO:
						estado = TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO;
						break;
					}
					this.m_bEstoyEsperandoEstadoEspecial = false;
					this.m_GestorEstados.SetEstadoMovimiento(estado);
				}
			}
			switch (this.m_TipoVel)
			{
			case TTipoVelVeh.VEL_TURBO:
				uTeclas |= 64u;
				break;
			case TTipoVelVeh.VEL_SUPER_TURBO:
				uTeclas |= 128u;
				break;
			}
			this.m_pBicho.GetMotor().RecibeEstadoTeclas(uTeclas);
		}
	}

	private void OnEndControl()
	{
		this.m_pBicho.GetMotor().EndControl();
	}

	private void OnHasSidoTeletransportado()
	{
	}

	private void OnEresImpactado(TMsgImpacto pImpacto)
	{
		// The impact is skipped only when the game is invulnerable, the creature's bando is 0, and
		// there is either no cabin or a cabin with allies. In every other case it goes to the
		// impact manager.
		if (!Globals.g_pJuego.IsInvulnerable() || this.m_pBicho.GetTipoBando() != 0u || (this.m_pBicho.GetHabitaculo() != null && this.m_pBicho.GetHabitaculo().CalcNumAliados() == 0u))
		{
			this.m_pGestorImpactos.RecibeImpacto(pImpacto);
			// The explosion sequence runs once: clearing m_bActivo blocks re-entry, since
			// RecibeMensaje drops later impacts while inactive.
			if (this.m_bActivo && this.m_pGestorImpactos.HayExplosion())
			{
				this.m_bActivo = false;
				this.m_bMuriendo = true;
				this.m_pBicho.GetHabitaculo().InformaExplosion();
				this.m_pBicho.GetEncuesta().MeHeMuerto();
				this.m_pBicho.GetFlags().Set(1u);
				this.m_pGestorAnimVehiculo.InformaExplosionado();
				this.m_pBicho.GetMotor().Muerete();
				this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_INACTIVO);
				uint listas;
				// The set of world lists the creature leaves depends on DESAPARECE_AL_MORIR; Run
				// later removes it from more lists once the explosion animation ends.
				if (this.m_bDebeDesaparecerAlMorir)
				{
					listas = 447u;
				}
				else
				{
					listas = 5u;
				}
				Globals.g_pMundo.SacaBichoDeListas(this.m_pBicho, listas, true);
				this.m_pBicho.SetTipoBando(2u);
			}
		}
	}

	private void OnColisionDinamica(CBicho pColision)
	{
	}

	private void OnPilotoInforma(TMsgPilotoInforma pParam)
	{
		switch (pParam.uAccionPiloto)
		{
		case TEnmAccionPiloto.AP_MOVIMIENTO:
			this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE);
			return;
		case TEnmAccionPiloto.AP_MOVIMIENTO_TURBO:
			this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO);
			return;
		case TEnmAccionPiloto.AP_PARADA:
		{
			TPasajero conductor = this.m_pBicho.GetHabitaculo().GetpConductor();
			this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
			if (conductor != null && conductor.pAsiento != null && conductor.pAsiento.bPintable)
			{
				conductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1f, 1f);
			}
			return;
		}
		// Pausing records the current movement state and whether the vehicle was reversing, then
		// idles with the forward driving animation.
		case TEnmAccionPiloto.AP_PAUSA:
		{
			TPasajero conductor = this.m_pBicho.GetHabitaculo().GetpConductor();
			this.m_EstadoAlPausar = this.m_GestorEstados.GetEstadoMovimiento();
			this.m_bOldMoviHaciaAtras = this.Retrocediendo();
			this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
			if (conductor != null && conductor.pAsiento != null && conductor.pAsiento.bPintable)
			{
				conductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1f, 1f);
			}
			return;
		}
		// Resuming restores the recorded state and picks the driver's animation from the recorded
		// reversing flag, not from the current motor.
		case TEnmAccionPiloto.AP_DESPAUSA:
		{
			TPasajero conductor = this.m_pBicho.GetHabitaculo().GetpConductor();
			this.m_GestorEstados.SetEstadoMovimiento(this.m_EstadoAlPausar);
			if (conductor != null && conductor.pAsiento != null && conductor.pAsiento.bPintable)
			{
				if (this.m_bOldMoviHaciaAtras)
				{
					conductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1f, 1f);
					return;
				}
				conductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1f, 1f);
			}
			break;
		}
		default:
			return;
		}
	}

	private void OnRepararVehiculo()
	{
		this.m_bEstropeado = false;
	}

	private int InitGestorAnimaciones(CMsb pMsb)
	{
		int result = 1;
		// The sub-block may be absent; the new manager's Init gets whatever FindKey returned and
		// its result becomes this method's result.
		CMsb cMsbGestorAnimaciones = pMsb.FindKey("GESTOR_ANIMACIONES");
		this.m_pGestorAnimVehiculo = new CGestorAnimVehiculo();
		if (this.m_pGestorAnimVehiculo != null)
		{
			result = this.m_pGestorAnimVehiculo.Init(cMsbGestorAnimaciones);
		}
		return result;
	}

	private int InitGestorPasajeros(CMsb pMsb)
	{
		int result = 1;
		CMsb cMsbGestorPasajeros = pMsb.FindKey("GESTOR_PASAJEROS");
		this.m_pGestorPasajerosVehiculo = new CGestorPasajerosVehiculo();
		if (this.m_pGestorPasajerosVehiculo != null)
		{
			result = this.m_pGestorPasajerosVehiculo.Init(cMsbGestorPasajeros);
		}
		return result;
	}

	private void ReadVarsGestorAnims()
	{
	}

	private bool Retrocediendo()
	{
		// A negative desired speed means the vehicle is asked to reverse.
		return this.m_pBicho.GetMotor().GetVelDeseada() < 0f;
	}

	private void ActualizaInfoCache()
	{
		bool quieto = false;
		// Position and angle must match last tick's values exactly. Because && stops early, the
		// three managers' Quieto checks run only when the vehicle has not moved.
		if (this.m_vec3UltimaPos.x == this.m_pBicho.GetPos().x && this.m_vec3UltimaPos.y == this.m_pBicho.GetPos().y && this.m_vec3UltimaPos.z == this.m_pBicho.GetPos().z && this.m_angUltimoAngulo.EsIgual(this.m_pBicho.GetAngulo()))
		{
			quieto = true;
		}
		// The last position and angle are stored on every call, so the comparison is always with
		// the previous tick.
		this.m_vec3UltimaPos = this.m_pBicho.GetPos();
		this.m_angUltimoAngulo.Set(this.m_pBicho.GetAngulo());
		quieto = (quieto && this.m_pGestorAnimVehiculo.Quieto() && this.m_pGestorPasajerosVehiculo.Quieto() && this.m_GestorEstados.Quieto());
		this.PonQuieto(quieto);
	}

	/// <summary>
	/// Delays reporting stillness: the first still tick arms a 6-tick wait. Tracing it, ticks 1 to
	/// 7 report not still and tick 8 reports still. Any moving tick during the wait cancels it and
	/// the count starts over.
	/// </summary>
	private void PonQuieto(bool bQuieto)
	{
		bool quietoEfectivo = bQuieto;
		if (this.m_bEsperandoActivacionCache)
		{
			if (!quietoEfectivo)
			{
				this.m_bEsperandoActivacionCache = false;
			}
			else if (this.m_uCacheTicksRetardoActivacion-- > 0u)
			{
				quietoEfectivo = false;
			}
			else
			{
				this.m_bEsperandoActivacionCache = false;
			}
		}
		else if (quietoEfectivo && !this.m_bUltimoEstadoCache)
		{
			this.m_bEsperandoActivacionCache = true;
			this.m_uCacheTicksRetardoActivacion = 6u;
			quietoEfectivo = false;
		}
		this.m_pBicho.Anim_Quieto(quietoEfectivo);
		this.m_bUltimoEstadoCache = quietoEfectivo;
	}

	private void NoMeQuieroMover(TPasajero pConductor)
	{
		// Called when desired speed is exactly zero: while moving and not on rails, the vehicle
		// drops to idle when it has a driver, and any pending countdown state is cancelled.
		if (!this.m_bGestionRailes && this.m_GestorEstados.EstoyMoviendome())
		{
			if (pConductor != null)
			{
				this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
				this.m_bEstoyEsperandoEstadoEspecial = false;
				if (this.m_bUltimaDireccionRetroceso && pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
				{
					pConductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1f, 1f);
				}
			}
			// The direction is reset to forward even without a driver, so the next reverse request
			// switches the animation again.
			this.m_bUltimaDireccionRetroceso = false;
		}
	}

	private void MeQuieroMover(TPasajero pConductor)
	{
		if (!this.m_bGestionRailes)
		{
			if (this.m_GestorEstados.EstoyMoviendome())
			{
				// While moving, any change of direction switches the driver's animation, but only
				// for a seat marked as drawable.
				bool retrocediendo = this.Retrocediendo();
				if (this.m_bUltimaDireccionRetroceso != retrocediendo)
				{
					if (pConductor != null && pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
					{
						if (retrocediendo)
						{
							pConductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1f, 1f);
						}
						else
						{
							pConductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1f, 1f);
						}
					}
					this.m_bUltimaDireccionRetroceso = retrocediendo;
					return;
				}
			}
			else if (pConductor != null)
			{
				// While not moving, only a change into reverse sets an animation. The direction is
				// still recorded, so a later forward change is noticed.
				bool retrocediendo = this.Retrocediendo();
				if (this.m_bUltimaDireccionRetroceso != retrocediendo)
				{
					if (retrocediendo && pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
					{
						pConductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1f, 1f);
					}
					this.m_bUltimaDireccionRetroceso = retrocediendo;
				}
			}
		}
	}

	private int MiSav(ISavRW _pRW)
	{
		// On load the impact manager is rebuilt from the m_TipoGestor byte, which Serialise reads
		// earlier. The loaded managers are then linked to each other and the vehicle info is
		// registered on the creature again, mirroring what Attach and Init set up.
		if (_pRW.IsReading())
		{
			switch (this.m_TipoGestor)
			{
			case CGestorImpactosBase.TTipoGestor.TG_ENERGIA:
				this.m_pGestorImpactos = new CGestorImpactosEnergia();
				break;
			case CGestorImpactosBase.TTipoGestor.TG_EXACTO:
				this.m_pGestorImpactos = new CGestorImpactosExacto();
				break;
			}
			this.m_pGestorPasajerosVehiculo.AssignGestorEstadosVehiculo(this.m_GestorEstados);
			this.m_pGestorPasajerosVehiculo.AssignGestorAnimVehiculo(this.m_pGestorAnimVehiculo);
			this.m_pGestorAnimVehiculo.AssignGestorEstadosVehiculo(this.m_GestorEstados);
			this.m_pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO, this.m_Info);
			this.m_Info.SetPadre(this.m_pBicho);
		}
		// The impact manager's own data comes last in the stream, after it has been rebuilt.
		if (this.m_pGestorImpactos != null)
		{
			this.m_pGestorImpactos.Serialise(_pRW);
		}
		return 0;
	}

	public override int Serialise(ISavRW _pRW)
	{
		// Loading clears every field first, so whatever is not in the stream keeps its default.
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		base.Serialise(_pRW);
		if (this.IsOk())
		{
			// Read and write use this same call sequence, so the field order is the file format:
			// any field added, removed or moved must change both directions together, or older
			// saves become unreadable.
			this.m_fVelNormal = _pRW.savType(this.m_fVelNormal);
			this.m_fVelRapida = _pRW.savType(this.m_fVelRapida);
			this.m_fVelSuperRapida = _pRW.savType(this.m_fVelSuperRapida);
			this.m_angVelGiro = _pRW.savType(this.m_angVelGiro);
			this.m_TipoVel = (TTipoVelVeh)_pRW.savType((byte)this.m_TipoVel);
			this.m_TipoGestor = (CGestorImpactosBase.TTipoGestor)_pRW.savType((byte)this.m_TipoGestor);
			this.m_bUltimaDireccionRetroceso = _pRW.savType(this.m_bUltimaDireccionRetroceso);
			_pRW.savSerialiseInstance<CGestorAnimVehiculo>(ref this.m_pGestorAnimVehiculo);
			this.m_vec3UltimaPos = _pRW.savType(this.m_vec3UltimaPos);
			this.m_angUltimoAngulo = _pRW.savType(this.m_angUltimoAngulo);
			_pRW.savSerialiseInstance<CGestorPasajerosVehiculo>(ref this.m_pGestorPasajerosVehiculo);
			this.m_GestorEstados.Serialise(_pRW);
			this.m_iCounter = _pRW.savType(this.m_iCounter);
			this.m_iNumTicksPeticionCambioMarchaLargaACorta = _pRW.savType(this.m_iNumTicksPeticionCambioMarchaLargaACorta);
			this.m_bEstoyEsperandoEstadoEspecial = _pRW.savType(this.m_bEstoyEsperandoEstadoEspecial);
			this.m_bEstadoEspecialMoviendose = _pRW.savType(this.m_bEstadoEspecialMoviendose);
			this.m_bActivo = _pRW.savType(this.m_bActivo);
			this.m_bMuriendo = _pRW.savType(this.m_bMuriendo);
			this.m_EstadoAlPausar = (TEstadoMovVehiculo)_pRW.savType((byte)this.m_EstadoAlPausar);
			this.m_bOldMoviHaciaAtras = _pRW.savType(this.m_bOldMoviHaciaAtras);
			this.m_bGestionRailes = _pRW.savType(this.m_bGestionRailes);
			this.m_Info.Serialise(_pRW);
			this.m_bEsperandoActivacionCache = _pRW.savType(this.m_bEsperandoActivacionCache);
			this.m_uCacheTicksRetardoActivacion = _pRW.savType(this.m_uCacheTicksRetardoActivacion);
			this.m_bUltimoEstadoCache = _pRW.savType(this.m_bUltimoEstadoCache);
			this.m_bEstropeado = _pRW.savType(this.m_bEstropeado);
			this.m_bDebeDesaparecerAlMorir = _pRW.savType(this.m_bDebeDesaparecerAlMorir);
			this.MiSav(_pRW);
		}
		return 0;
	}

	/// <summary>
	/// Matches the wait of 6 that PonQuieto loads, giving the eighth-tick report traced there.
	/// </summary>
	private const uint CACHE_TICKS_RETARDO_ACTIVACION = 6u;

	private float m_fVelNormal;

	private float m_fVelRapida;

	private float m_fVelSuperRapida;

	private TAngulo m_angVelGiro;

	private TTipoVelVeh m_TipoVel;

	/// <summary>
	/// Saved instead of the impact manager object; it says which manager class MiSav must create.
	/// </summary>
	private CGestorImpactosBase.TTipoGestor m_TipoGestor;

	private CGestorImpactosBase m_pGestorImpactos;

	/// <summary>
	/// Direction last shown by the driver's animation: true means reverse. Compared with
	/// Retrocediendo to spot direction changes.
	/// </summary>
	private bool m_bUltimaDireccionRetroceso;

	private CGestorAnimVehiculo m_pGestorAnimVehiculo;

	private TVector3 m_vec3UltimaPos;

	private TAngulo m_angUltimoAngulo;

	private CGestorPasajerosVehiculo m_pGestorPasajerosVehiculo;

	/// <summary>
	/// Ticks left before the pending movement state applies; it may go negative, and only a value
	/// of zero or less matters.
	/// </summary>
	private int m_iCounter;

	/// <summary>
	/// Countdown length from TICKS_PETICION_LARGA_A_CORTA, copied into m_iCounter each time a
	/// forward/back key message arrives.
	/// </summary>
	private int m_iNumTicksPeticionCambioMarchaLargaACorta;

	/// <summary>
	/// True while Run is counting down toward a pending movement state armed by OnInfoControl.
	/// </summary>
	private bool m_bEstoyEsperandoEstadoEspecial;

	private bool m_bEstadoEspecialMoviendose;

	private bool m_bActivo;

	private bool m_bMuriendo;

	/// <summary>
	/// Movement state stored at pause and restored at unpause.
	/// </summary>
	private TEstadoMovVehiculo m_EstadoAlPausar;

	private bool m_bOldMoviHaciaAtras;

	private bool m_bGestionRailes;

	/// <summary>
	/// Created with the object and kept across Init and BorraVars; the animation and passenger
	/// managers both hold onto it through their linking calls.
	/// </summary>
	private CGestorEstadosVehiculo m_GestorEstados = new CGestorEstadosVehiculo();

	private bool m_bArrancarInicialmente;

	private TInfoVehiculo m_Info = new TInfoVehiculo();

	/// <summary>
	/// These three fields carry PonQuieto's state between ticks and are saved, so a wait in
	/// progress resumes after loading.
	/// </summary>
	private bool m_bEsperandoActivacionCache;

	private uint m_uCacheTicksRetardoActivacion;

	private bool m_bUltimoEstadoCache;

	private bool m_bEstropeado;

	private bool m_bDebeDesaparecerAlMorir;
}
