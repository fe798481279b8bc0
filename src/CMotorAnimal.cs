/*
 * Moves an animal creature one tick at a time. Commands such as Goto, Gira, Para, BegControl and
 * the Key* handlers only choose an internal state and targets. Each Run then builds a candidate
 * position, sector, angle and velocity for that state in m_EstadoEstaticoDinamico and checks it
 * against the map and against other creatures. A passing candidate is confirmed, which writes it
 * onto the creature and may change the state. A failing one is annulled, which may let the
 * creature slide along a wall or may mark the order as failed. Impulses from pushes pile up
 * between ticks, are used by the next Run and are then cleared, and SetEstado keeps flag bit 1 in
 * step with whether the state moves.
 */
using System;

public class CMotorAnimal : CMotor {
	/// <summary>
	/// Default turn values in degrees, converted with MakeAnguloGrados in Init when the
	/// VELANGULARMAX or ACELANGULAR keys are missing.
	/// </summary>
	const float VELOCIDAD_ANGULAR_MAX_DEFECTO = 4f;
	const float ACELERACION_ANGULAR_MAX_DEFECTO = 0.8f;
	/// <summary>
	/// Angular closeness in degrees: Goto and Gira treat a heading gap under this as already
	/// aligned, and the turning state finishes once the gap drops below it.
	/// </summary>
	const float UMBRAL_CERCANIA_ANGULO = 2f;
	const float VELOCIDAD_MAX_DEFECTO = 7f;
	const float ACELERACION_MAX_DEFECTO = 0.5f;
	/// <summary>
	/// Distance threshold, always compared squared (2 × 2 = 4) against Dist2D2;
	/// ConfirmaEstaticoDinamico also reuses it as a 2 degree heading tolerance.
	/// </summary>
	const float UMBRAL_CERCANIA_GOTO = 2f;
	const float MANIOBRABILIDAD_DEFECTO = 0.5f;
	/// <summary>
	/// FACTOR_INERCIA is the blend factor for the linear inertia step; FACTOR_INERCIA_ANGULAR
	/// scales the angular speed each key-controlled tick without steering, e.g. 4° becomes 2.8° and
	/// then 1.96°.
	/// </summary>
	const float FACTOR_INERCIA = 0.3f;
	const float FACTOR_INERCIA_ANGULAR = 0.7f;
	const uint ALTURA_AGUA_NADANDO = 4;
	/// <summary>
	/// Once a move across the land/water boundary is confirmed, this many ticks must pass before
	/// another one can be; Run only counts the cooldown down while in STIN_KEYCONTROLLED.
	/// </summary>
	const uint TICKS_ESPERA_PARA_CAMBIAR_DE_MEDIO = 17; // para que no cambie de run andando a run nadando, demasiado seguido

	/// <summary>
	/// Stored as a uint in m_uEstado, so every comparison in the class casts the enum value.
	/// </summary>
	public enum TEstadoInterno {
		STIN_SIN_HACER_NADA = 0,
		STIN_MUERTO = 1,
		STIN_SOLO_SIENDO_IMPULSADO = 2,
		STIN_DETENIENDO = 3,
		STIN_AVANZANDOYGIRANDO = 4,
		STIN_AVANZANDO = 5,
		STIN_KEYCONTROLLED = 6,
		STIN_GIRANDO = 7,
		STIN_PUNTOALCANZADO = 8,
		STIN_PAUSADO = 9,
		STIN_FALLADO = 10
	}
	
	/// <summary>
	/// Current TEstadoInterno value; always change it through SetEstado, because that also sets
	/// flag bit 1 and clears velocities, except in Despausa, which restores it directly.
	/// </summary>
	uint m_uEstado;
	/// <summary>
	/// State that was active when Pausa was called, restored by Despausa.
	/// </summary>
	uint m_uEstadoPausa;
	bool m_bAnfibio;
	/// <summary>
	/// Medium-change cooldown in ticks: 0 means a land/water crossing may be confirmed now.
	/// </summary>
	uint m_uCntEsperaCambioAguaTierra;
	/// <summary>
	/// Whether the creature was moving forward when it last changed medium; during the cooldown,
	/// key-controlled movement is only computed while this still matches the current direction.
	/// </summary>
	bool m_bEstabaAvanzandoAlCambiarDeMedio;
	/// <summary>
	/// Set by BegControl and cleared by EndControl; the accelerate, brake and steer handlers do
	/// nothing while it is false.
	/// </summary>
	bool m_bControlableTeclas;
	/// <summary>
	/// Per-tick key flags set by the Key* handlers. Run latches them into the m_bIniciativa* fields
	/// and clears them, so a key must be reported again before every tick to keep acting.
	/// </summary>
	bool m_bRunAceleradoTeclas;
	bool m_bRunGiradoTeclas;
	bool m_bTeclaTurbo;
	/// <summary>
	/// Becomes true once the distance to the destination first shrinks during
	/// STIN_AVANZANDOYGIRANDO; until then a growing distance is not treated as failure.
	/// </summary>
	bool m_bYaAcercandose;

	bool m_bIniciativaMovimientoTeclas;
	bool m_bIniciativaMovimientoTeclasTurbo;
	bool m_bIniciativaMovimientoTeclasSuperTurbo;
	bool m_bFalloPorChoqueConBicho;
	/// <summary>
	/// Squared distance to m_Destino at the previous confirmation, used to tell approaching from
	/// moving away.
	/// </summary>
	float m_fDistanciaADestino_2;
	float m_fManiobrabilidad;
	/// <summary>
	/// Candidate state for the current tick; m_AntiguoEstEstDin keeps the one from before it was
	/// recomputed.
	/// </summary>
	TEstadoEstaticoDinamico m_EstadoEstaticoDinamico = new TEstadoEstaticoDinamico();
	TEstadoEstaticoDinamico m_AntiguoEstEstDin = new TEstadoEstaticoDinamico();
	TAngulo m_AngDeseado;
	TAngulo m_VelAngMax;
	TAngulo m_VelAngDeseada;
	TAngulo m_VelAngActual;
	TAngulo m_AcelAngMax;
	TVector3 m_Destino;
	/// <summary>
	/// Velocity actually confirmed last tick; GetVel and the inertia blends read it.
	/// </summary>
	TVector2 m_VecVelocidad;
	bool m_bHaciaAtras;
	float m_fVelMax;
	float m_fVelTeclasMarchaAtras;
	float m_fVelTeclasNormal;
	float m_fVelTeclasTurbo;
	float m_fVelTeclasSuperTurbo;
	/// <summary>
	/// Signed desired speed: negative means moving backwards, with the body facing away from the
	/// travel direction.
	/// </summary>
	float m_fVelDeseada;
	float m_fAcelMax;
	
	/// <summary>
	/// Enables blending the new velocity with the previous one; receiving an impulse turns it off
	/// until the impulse state is confirmed.
	/// </summary>
	bool m_bInercias;
	/// <summary>
	/// Sum of the impulses received since the last Run, with m_uNumImpulsos as their count;
	/// LimpiaImpulsos clears both at the end of each Run.
	/// </summary>
	TVector2 m_Impulso;
	uint m_uNumImpulsos;
	TVector2 m_AntiguoImpulso;
	TAngulo m_Torque;

	/// <summary>
	/// Returns 0 on success and 1 on failure. End and BorraVars run first, so a reused motor starts
	/// from zeroed fields. Each key read from pMsb falls back to its constant when missing.
	/// </summary>
	public override int Init(CMsb pMsb, CBicho pBicho) {
		int iRes = 1;
		End();
		BorraVars();
		// Everything below depends on the base class having bound m_pBicho, so it only runs when
		// base.Init succeeded.
		if (base.Init(pMsb, pBicho) == 0){
			CMsb pMsbAuxiliar;
			pMsbAuxiliar = pMsb.FindKey("VELANGULARMAX");
			if (pMsbAuxiliar != null) m_VelAngMax = TAngulo.MakeAnguloGrados(pMsbAuxiliar.GetFloat());
			else m_VelAngMax = TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_MAX_DEFECTO);
			pMsbAuxiliar = pMsb.FindKey("ACELANGULAR");
			if (pMsbAuxiliar != null) m_AcelAngMax = TAngulo.MakeAnguloGrados(pMsbAuxiliar.GetFloat());
			else m_AcelAngMax = TAngulo.MakeAnguloGrados(ACELERACION_ANGULAR_MAX_DEFECTO);
            CMsb pMsbAuxiliar_2 = pMsb.FindKey("VELMAX");
			if (pMsbAuxiliar_2 != null) m_fVelMax = pMsbAuxiliar_2.GetFloat();
			else m_fVelMax = VELOCIDAD_MAX_DEFECTO;
			CMsb pMsbAuxiliar_3 = pMsb.FindKey("ACEL");
			if (pMsbAuxiliar_3 != null) m_fAcelMax = pMsbAuxiliar_3.GetFloat();
			else m_fAcelMax = ACELERACION_MAX_DEFECTO;
			CMsb pMsbAuxiliar_4 = pMsb.FindKey("MANIOBRABILIDAD");
			if (pMsbAuxiliar_4 != null) m_fManiobrabilidad = pMsbAuxiliar_4.GetFloat();
			else m_fManiobrabilidad = MANIOBRABILIDAD_DEFECTO;
			m_bAnfibio = pMsb.FindKeyedBool("ANFIBIO", false);
			
            m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
			SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
			
			m_uTipoMotor = 10u;
			
			// The sector criterion picked here is used for map legality, for volume checks over
			// sectors and for walls that can be crossed; MiSav picks it again after loading.
			m_pFCriterioSectorValido = CondicionesValidezSectoresAnimal;
			if (m_bAnfibio) m_pFCriterioSectorValido = CondicionesValidezSectoresAnimalAnfibio;

			iRes = 0;
		} else {
			// On failure, resources are released and the base shut down, leaving the motor
			// uninitialised.
			LiberaVars();
			base.End();
		}
		return iRes;
	}

	/// <summary>
	/// Guarded by IsOk, so calling End on a motor that never initialised or was already ended has
	/// no effect.
	/// </summary>
	public override void End() {
		if (IsOk()) {
			LiberaVars();
			base.End();
		}
	}

	/// <summary>
	/// A land animal needs a non-null, passable sector inside the map that is not crouch-only, has
	/// walkable terrain and is not closed to vehicles now or soon.
	/// </summary>
	static bool CondicionesValidezSectoresAnimal(TSector pSector) { //mira si el sector tiene condiciones para 
		return ( 
				(pSector != null) && pSector.EsTransitable() && !pSector.EstaFueraDelMapa() &&
				!pSector.EsSoloAgachado() && pSector.EsTerrenoCaminable() && 
				!pSector.EsIntransitableVehiculos() && !pSector.EsProximamenteIntransitable()
				);
	}
	
	/// <summary>
	/// Same rules as the land criterion, except the terrain test accepts shore, dry land or deep
	/// water instead of walkable terrain.
	/// </summary>
	static bool CondicionesValidezSectoresAnimalAnfibio(TSector pSector) { //mira si el sector tiene condiciones para 
	 	return (
				 (pSector != null) && pSector.EsTransitable() && 
				 	!pSector.EstaFueraDelMapa() && !pSector.EsSoloAgachado() &&
				  (pSector.EsTerrenoOrilla() || pSector.EsTerrenoSeco() || pSector.EsTerrenoAguaProfunda()) &&
				   !pSector.EsIntransitableVehiculos() && !pSector.EsProximamenteIntransitable()
				 );
	}
	
	public override void Run() {
		// Sampled before moving so the animation change at the end can detect entering or leaving
		// deep water during this tick.
		bool bEstabaEnAguaProfunda = (m_pBicho.GetSector().EsTerrenoAguaProfunda());
		TVector3 PosAntes = m_pBicho.GetPos();
		// An idle motor that received pushes switches to the impulse-only state, so the push still
		// moves it this tick.
		if (!(EstaActivo()) && (m_uNumImpulsos > 0))
			SetEstado(TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO);
		
		if (EstaActivo()) {
			// Keeps the previous candidate before it is overwritten for this tick.
			m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);
			CalculaNuevoEstadoEstaticoDinamico(m_EstadoEstaticoDinamico);
			
			if (m_uEstado == (uint) TEstadoInterno.STIN_KEYCONTROLLED) {
				
				// Movement initiative for this tick comes from the key flags set since the
				// previous Run; clearing them means holding a key only keeps working while the
				// handler is called again each tick.
				m_bIniciativaMovimientoTeclas = m_bRunAceleradoTeclas || m_bRunGiradoTeclas;
				m_bRunAceleradoTeclas = false; // se pondrá a true si se aceleró con press; otra cosa es seguir pulsando
				m_bRunGiradoTeclas = false;
				
				m_bIniciativaMovimientoTeclasTurbo = m_bTeclaTurbo;
				m_bTeclaTurbo = false;
				
				if (m_uCntEsperaCambioAguaTierra > 0)
					m_uCntEsperaCambioAguaTierra--;
				
			}
			
			CMotor.ResetVisitaMotores();
			
			// Only a candidate that is legal on the map and not blocked by another creature can be
			// confirmed; otherwise AnulaEstaticoDinamico decides between sliding and failing.
			if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !(OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))) {
				bool bTransferOk = false;
				// When the candidate crosses into or out of deep water, the physical state
				// switches at once. The move itself is only confirmed when the cooldown is 0,
				// which restarts it at 17; during the cooldown the crossing move is annulled.
				switch (m_pBicho.GetEstadoFisico()) {
				case CBicho.TEstadoFisico.FST_ANDANDO:
					if (m_EstadoEstaticoDinamico.pSector.EsTerrenoAguaProfunda()) {
						m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_NADANDO);
						if (m_uCntEsperaCambioAguaTierra == 0) {
							bTransferOk = true;
							m_uCntEsperaCambioAguaTierra = TICKS_ESPERA_PARA_CAMBIAR_DE_MEDIO;
							m_bEstabaAvanzandoAlCambiarDeMedio = !m_bHaciaAtras;
						}
					}
					else
						bTransferOk = true;
					break;
				case CBicho.TEstadoFisico.FST_NADANDO:
					if (!(m_EstadoEstaticoDinamico.pSector.EsTerrenoAguaProfunda())) {
						m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
						if (m_uCntEsperaCambioAguaTierra == 0) {
							bTransferOk = true;
							m_uCntEsperaCambioAguaTierra = TICKS_ESPERA_PARA_CAMBIAR_DE_MEDIO;
							m_bEstabaAvanzandoAlCambiarDeMedio = !m_bHaciaAtras;
						}
					}
					else
						bTransferOk = true;
					break;
				// Any other physical state leaves bTransferOk false, so the candidate is annulled.
				default:// nada
					break;
				}
				if (bTransferOk)
					ConfirmaEstaticoDinamico();
				else
					AnulaEstaticoDinamico();
			} else {
				AnulaEstaticoDinamico();
			}
		} else { // los que hayan cumplido en este tick, se confirmarán en el próximo
			ConfirmaEstaticoDinamico();
		}
		
		// Impulses are used only in the Run that follows their arrival.
		LimpiaImpulsos();
		
		// Angle of the displacement actually applied this tick. A negative dot product with the
		// body's facing means the creature moved backwards, e.g. facing 0° while moving toward
		// 180°.
		TAngulo Ang = new TAngulo();
		Ang.SetFromVector(m_pBicho.GetPos().x - PosAntes.x , m_pBicho.GetPos().y - PosAntes.y);
		float SinAngMov, CosAngMov;
		Ang.SinCos(out SinAngMov, out CosAngMov);
		float SinAngBicho, CosAngBicho;
		m_pBicho.GetAngulo().SinCos(out SinAngBicho, out CosAngBicho);
		bool es_hacia_atras = GlobalMembers.DotProdVector(new TVector2(CosAngMov, SinAngMov), new TVector2(CosAngBicho, SinAngBicho)) < 0;
		// Leaving deep water switches to a walking animation, backwards or forwards, unless the
		// animator's current mode already equals the value compared here.
		if (bEstabaEnAguaProfunda && !(m_pBicho.GetSector().EsTerrenoAguaProfunda())) {
			if (es_hacia_atras) {
				if (m_pBicho.GetAnimador().GetModoAvanceActual() != TModoAvance.MA_ANDANDO_DER)
					m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_RETROCEDIENDO);
			}
			else if (m_pBicho.GetAnimador().GetModoAvanceActual() != TModoAvance.MA_ANDANDO)
				m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_AVANZANDO);
			
		}
		else if (!(bEstabaEnAguaProfunda) && m_pBicho.GetSector().EsTerrenoAguaProfunda()) {
			// Entering deep water chooses the swimming counterparts in the same way.
			if (es_hacia_atras) {
				if (m_pBicho.GetAnimador().GetModoAvanceActual() != TModoAvance.MA_PEGADO_PARED_IZQ)
					m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_RETROCEDIENDO_NADAR);
			}
			else if (m_pBicho.GetAnimador().GetModoAvanceActual() != TModoAvance.MA_ANDANDO_LADO_IZQ)
				m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_AVANZANDO_NADAR);
		}
		
		// The base Run executes after this motor's own step.
		base.Run();
		}

	/// <summary>
	/// Clamps to ±m_fVelMax while keeping the sign, e.g. with a maximum of 7, -10 becomes -7 and 5
	/// stays 5; ignored once dead.
	/// </summary>
	public override void SetVel(float fVel) {
		if (m_uEstado == (uint) TEstadoInterno.STIN_MUERTO) return;
		if (System.Math.Abs(fVel) <= m_fVelMax) m_fVelDeseada = fVel;
		else if (fVel >= 0) m_fVelDeseada = m_fVelMax;
		else m_fVelDeseada = -m_fVelMax;
	}

	/// <summary>
	/// Call SetVel first (as GotoAnimal does), because the sign of the current desired speed is
	/// flipped here to choose forwards or reverse.
	/// </summary>
	public override void Goto(TVector3 pos) {
		if (m_uEstado == (uint) TEstadoInterno.STIN_MUERTO) return;
		float Dist2_2 = DefsMotores.Dist2D2(m_pBicho.GetPos(), pos);
		// Targets within 2 units (squared distance ≤ 4) count as reached immediately, without
		// moving.
		if (Dist2_2 <= UMBRAL_CERCANIA_GOTO * UMBRAL_CERCANIA_GOTO) {
			SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
			SetEstadoPublico(TEstado.ST_CUMPLIDO);
			return;
		}
		
		m_Destino = pos;
		
		TAngulo Ang = new TAngulo();
		Ang.SetAtan2(m_Destino.y - m_pBicho.GetPos().y
				   , m_Destino.x - m_pBicho.GetPos().x);
		TAngulo Ang2 = new TAngulo();
		Ang2.SetResta(m_pBicho.GetAngulo(), Ang);
		// A target more than 90° off the facing is approached in reverse, e.g. facing 0° with the
		// target at 180°; a desired speed of 0 stays 0 either way.
		if (Math.Abs(Ang2.GetGrados()) > 90f) { // hacia atrás
			if (m_fVelDeseada > 0)
				m_fVelDeseada = -m_fVelDeseada;
		} else if (m_fVelDeseada < 0)
				m_fVelDeseada = -m_fVelDeseada;

		TAngulo Diferencia = m_pBicho.GetAngulo();
		Diferencia = Diferencia.GetDistancia(Ang);
		// A heading gap above 2° needs combined steering, and the starting squared distance is
		// stored so ConfirmaEstaticoDinamico can judge progress.
		if (Diferencia.EsMayorQue(TAngulo.MakeAnguloGrados(UMBRAL_CERCANIA_ANGULO))) {
			m_AngDeseado.CopyFrom(Ang);
			m_bYaAcercandose = false;
			m_fDistanciaADestino_2 = DefsMotores.Dist2D2(m_pBicho.GetPos(), m_Destino);
			SetEstado(TEstadoInterno.STIN_AVANZANDOYGIRANDO);
		} else {
			Diferencia = m_pBicho.GetAngulo();
			Diferencia.Set(Ang);
			SetEstado(TEstadoInterno.STIN_AVANZANDO);		
		}
		// Set after SetEstado because none of the moving states sets a public state on its own.
		SetEstadoPublico(TEstado.ST_EJECUTANDO);
	}

		/// <summary>
		/// Stops the creature in place and reports the order as done; ignored once dead.
		/// </summary>
		public override void Para() {
			if (m_uEstado == (uint) TEstadoInterno.STIN_MUERTO) return;
			GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
			SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
			SetEstadoPublico(TEstado.ST_CUMPLIDO);
		}

		/// <summary>
		/// The order of calls matters: the speed must be set before Goto chooses its sign.
		/// </summary>
		public override void GotoAnimal(TVector3 Pos, float fVel) {
			SetVel(fVel);
			Goto(Pos);
		}

		/// <summary>
		/// The candidate is overwritten with the target placement, so the legality checks run on
		/// it. With bChequeaFisica false the creature is moved without map or collision checks.
		/// Returns true when the creature was moved, and false when dead or when the checks failed,
		/// in which case the state becomes STIN_FALLADO.
		/// </summary>
		public override bool Transfer(TSector pSector, TVector3 Pos, TAngulo Ang, bool bChequeaFisica = true, CBicho.TEstadoFisico EstFisDest = CBicho.TEstadoFisico.FST_NINGUNO) {
			bool bRes = false;
			if (m_uEstado == (uint) TEstadoInterno.STIN_MUERTO) return bRes;

			m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);
			m_EstadoEstaticoDinamico.Posicion = Pos;
			m_EstadoEstaticoDinamico.pSector = pSector;
			m_EstadoEstaticoDinamico.Ang.CopyFrom(Ang);

			if (!(bChequeaFisica) || (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !(OtrosBichosImpidenTeleportarme(m_EstadoEstaticoDinamico)))) {
				SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
				m_pBicho.Transfer(Pos, pSector, Ang);
				bRes = true;
			} else {
				SetEstado(TEstadoInterno.STIN_FALLADO);
				bRes = false;
			}

			return bRes;
		}

		public override bool Teleport(TSector pSector, TVector3 Pos, TAngulo Ang, bool b = true) {
			return Transfer(pSector, Pos, Ang, b, CBicho.TEstadoFisico.FST_NINGUNO);
		}

		public override void SetVelGiro(TAngulo VelAng) {
			m_VelAngDeseada.CopyFrom(VelAng);
		}

		/// <summary>
		/// Gaps under 2° finish at once. Otherwise the candidate's position and sector are synced
		/// to the creature, so the turning step only changes the angle.
		/// </summary>
		public override void Gira(TAngulo Ang) {
			if (m_uEstado == (uint) TEstadoInterno.STIN_MUERTO) return;

			TAngulo Diferencia = m_pBicho.GetAngulo();
			Diferencia = Diferencia.GetDistancia(Ang);
			
			if (Diferencia.EsMenorQue(TAngulo.MakeAnguloGrados(UMBRAL_CERCANIA_ANGULO))) {
				SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
				SetEstadoPublico(TEstado.ST_CUMPLIDO);
				return;
			}
				
			m_AngDeseado.CopyFrom(Ang);
			m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
			m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();
			SetEstado(TEstadoInterno.STIN_GIRANDO);
			SetEstadoPublico(TEstado.ST_EJECUTANDO);
		}

		/// <summary>
		/// Only when the base accepts key control are the speeds stored and the state set to
		/// key-controlled; returns the base's result, and false once dead.
		/// </summary>
		public override bool BegControl(TAngulo VelGiro, float fVelNormal, float fVelTurbo, float fVelSuperTurbo, float fVelMarchaAtras = 0f) {
			bool bRes = false;
			if (m_uEstado == (uint) TEstadoInterno.STIN_MUERTO) return bRes;

			bRes = BegControlTeclas();
			if (bRes) {
				SetVelGiro(VelGiro);
				m_bRunAceleradoTeclas = false;
				m_bRunGiradoTeclas = false;
				m_bTeclaTurbo = false;
				m_fVelTeclasMarchaAtras = fVelMarchaAtras;
				m_fVelTeclasNormal = fVelNormal;
				m_fVelTeclasTurbo = fVelTurbo;
				m_fVelTeclasSuperTurbo = fVelSuperTurbo;
				m_AngDeseado.CopyFrom(m_pBicho.GetAngulo()); // importante cuando primero se gira y luego se va recto, que gire al lado contrario
				m_bControlableTeclas = true;
				m_bInercias = true;
				SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);
			}
			return bRes;
		}

		/// <summary>
		/// The internal state is left unchanged, but further accelerate, brake and steer keys are
		/// ignored because the flag is cleared.
		/// </summary>
		public override bool EndControl() {
			bool bRes = false;
			if (m_uEstado == (uint) TEstadoInterno.STIN_MUERTO) return bRes;

			bRes = base.EndControl();
			
			m_bControlableTeclas = false;

			return bRes;
		}

		/// <summary>
		/// A second Pausa is ignored, so the saved state is never overwritten by STIN_PAUSADO
		/// itself.
		/// </summary>
		public override void Pausa() {
			if (m_uEstado == (uint) TEstadoInterno.STIN_MUERTO) return;
			if (m_uEstado == (uint) TEstadoInterno.STIN_PAUSADO) return;

			m_uEstadoPausa = m_uEstado;
			SetEstado(TEstadoInterno.STIN_PAUSADO);
		}

		/// <summary>
		/// The saved state is written back directly: entering STIN_PAUSADO did not touch flag bit
		/// 1, so it is still correct, and the velocity resets of SetEstado are skipped.
		/// </summary>
		public override void Despausa() {
			if (m_uEstado == (uint) TEstadoInterno.STIN_MUERTO) return;

			if (m_uEstado == (uint) TEstadoInterno.STIN_PAUSADO) {
				m_uEstado = m_uEstadoPausa;
				return;
			}
		}

		/// <summary>
		/// Clears motion and reports idle rather than done, unlike Para.
		/// </summary>
		public override void BorraFisica() {
			if (m_uEstado == (uint) TEstadoInterno.STIN_MUERTO) return;

			GlobalMembers.SetVector(ref m_VecVelocidad, 0f, 0f);
			SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
			SetEstadoPublico(TEstado.ST_SIN_HACER_NADA);
		}

		/// <summary>
		/// Sets flag bit 2 and enters STIN_MUERTO, which clears flag bit 1; after this, every
		/// method that checks for STIN_MUERTO returns early.
		/// </summary>
		public override void Muerete() {
			if (m_uEstado == (uint) TEstadoInterno.STIN_MUERTO) return;
			
			ActivaFlags(2u);
			
			SetEstado(TEstadoInterno.STIN_MUERTO);
			SetEstadoPublico(TEstado.ST_CUMPLIDO);
			SetEstadoPublico(TEstado.ST_CUMPLIDO);
		}

		/// <summary>
		/// The push is the pusher's facing unit vector scaled by fFuerza, e.g. facing 90° with
		/// force 3 gives (0, 3), and it is applied through RecibeImpulso.
		/// </summary>
		public override void EresEmpujado(CBicho pEmpujador, float fFuerza) {
			if (m_uEstado == (uint) TEstadoInterno.STIN_MUERTO) return;

			TVector2 Vector = new TVector2();
			float fSinAng, fCosAng;
			pEmpujador.GetAngulo().SinCos(out fSinAng, out fCosAng);
			Vector.x = fCosAng * fFuerza;
			Vector.y = fSinAng * fFuerza;
			TImpulso Impulso = new TImpulso();
			Impulso.Init(pEmpujador
				   , pEmpujador.GetPos() // escogido al azar
				   , Vector);

			this.RecibeImpulso(Impulso);
		}

		public override float GetVel() {
			return GlobalMembers.ModVector(m_VecVelocidad);
		}

		public override TVector2 GetVecVel() {
			return m_VecVelocidad;
		}

		/// <summary>
		/// The desired speed laid along the current facing; a negative speed points the vector
		/// backwards.
		/// </summary>
		public override TVector2 GetVecVelDeseada() {
			float fVel = this.GetVelDeseada();
			float fSinAng, fCosAng;
			m_pBicho.GetAngulo().SinCos(out fSinAng, out fCosAng);
			return new TVector2(fVel * fCosAng, fVel * fSinAng);
		}

		/// <summary>
		/// In key control the speed counts only if a key gave initiative in the latest Run;
		/// otherwise it is m_fVelDeseada.
		/// </summary>
		public override float GetVelDeseada() {
			if (m_uEstado == (uint) TEstadoInterno.STIN_KEYCONTROLLED)
				return 
					(m_bIniciativaMovimientoTeclas ? this.GetVelDeseadaTeclas() : 0f);
			else
				return m_fVelDeseada;
		}

		public override float GetVelMax() {
			return m_fVelMax;
		}

		public override float GetAcel() {
			return m_fAcelMax;
		}

		/// <summary>
		/// Only the moving, turning and key-controlled states can be true; the key state depends on
		/// the latched key flag.
		/// </summary>
		public override bool TengoIniciativaMovimiento() {
			bool bRes = true;

			switch ((TEstadoInterno) m_uEstado) {
			case TEstadoInterno.STIN_SIN_HACER_NADA :
			case TEstadoInterno.STIN_MUERTO :
			case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO :
			case TEstadoInterno.STIN_DETENIENDO :
			case TEstadoInterno.STIN_PUNTOALCANZADO :
			case TEstadoInterno.STIN_PAUSADO :
			case TEstadoInterno.STIN_FALLADO :
				bRes = false;
				break;
			case TEstadoInterno.STIN_KEYCONTROLLED :
				bRes = this.m_bIniciativaMovimientoTeclas;
				break;
			}

			return bRes;
		}

		public override TAngulo GetAngDeseado() {
			return m_AngDeseado;
		}

		public override TAngulo GetVelAng() {
			return m_VelAngActual;
		}

		public override TAngulo GetVelAngDeseada() {
			return m_VelAngDeseada;
		}

		public override bool EstaPausado() {
			return m_uEstado == (uint) TEstadoInterno.STIN_PAUSADO;
		}

		/// <summary>
		/// Moving states set flag bit 1; dead, reached, idle and failed clear it. Reached, idle and
		/// failed also zero the desired, confirmed and candidate velocities. Reached and failed set
		/// the public outcome.
		/// </summary>
		public void SetEstado(TEstadoInterno Estado) {
			m_uEstado = (uint) Estado;

			switch (Estado) {
			case TEstadoInterno.STIN_MUERTO :
				{
					DesactivaFlags(1u);
					break;
				}
			case TEstadoInterno.STIN_AVANZANDOYGIRANDO :
				{
					ActivaFlags(1u);
					break;
				}
			case TEstadoInterno.STIN_AVANZANDO :
				{
					ActivaFlags(1u);
					break;
				}
			case TEstadoInterno.STIN_GIRANDO :
				{
					ActivaFlags(1u);
					break;
				}
			case TEstadoInterno.STIN_PUNTOALCANZADO :
				{
					SetVel(0f);
					GlobalMembers.SetVector(ref m_VecVelocidad, 0f, 0f);
					GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
					DesactivaFlags(1u);
					SetEstadoPublico(TEstado.ST_CUMPLIDO);
					break;
				}
			case TEstadoInterno.STIN_SIN_HACER_NADA :
				{
					SetVel(0f);
					GlobalMembers.SetVector(ref m_VecVelocidad, 0f, 0f);
					GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
					DesactivaFlags(1u);
					break;
				}
			case TEstadoInterno.STIN_FALLADO :
				{
					SetVel(0f);
					GlobalMembers.SetVector(ref m_VecVelocidad, 0f, 0f);
					GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
					DesactivaFlags(1u);
					SetEstadoPublico(TEstado.ST_FALLADO);
					break;
				}
			case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO :
				{
					ActivaFlags(1u);
					// Inertia is turned off while impulses drive the motion; the impulse branch of
					// ConfirmaEstaticoDinamico turns it back on.
					m_bInercias = false;
					break;
				}
			case TEstadoInterno.STIN_KEYCONTROLLED :
				{
					ActivaFlags(1u);
					break;
				}
			case TEstadoInterno.STIN_DETENIENDO :
			case TEstadoInterno.STIN_PAUSADO :
			default :
				// nada
				break;
			}
		}

		/// <summary>
		/// Syncs both the candidate and the previous state with where the creature already is, with
		/// zero velocities, so the first Run starts from its real placement.
		/// </summary>
		public override void PostInit() {
			if (IsOk()) {
				m_EstadoEstaticoDinamico.Ang.CopyFrom(m_pBicho.GetAngulo());
				m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
				m_VelAngActual.SetGrados(0f);
				GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
				m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
				m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();
				m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);
			}
		}

		/// <summary>
		/// The sector-criterion delegate is not in the saved data, so after reading it is chosen
		/// again from the loaded m_bAnfibio.
		/// </summary>
		private int MiSav(ISavRW _pRW) {
			if (_pRW.IsReading()) {
				if (m_bAnfibio) m_pFCriterioSectorValido = CondicionesValidezSectoresAnimalAnfibio;
				else m_pFCriterioSectorValido = CondicionesValidezSectoresAnimal;
			}

			return 0;
		}

		/// <summary>
		/// Reading and writing share this one sequence, so fields must keep the same order on both
		/// sides; MiSav comes last because it needs m_bAnfibio.
		/// </summary>
		public override int Serialise(ISavRW _pRW) {
			if(_pRW.IsReading()) BorraVars();

			base.Serialise(_pRW);

			if (IsOk()) {
				m_uEstado = _pRW.savType(m_uEstado);
				m_uEstadoPausa = _pRW.savType(m_uEstadoPausa);
				m_bAnfibio = _pRW.savType(m_bAnfibio);
				m_uCntEsperaCambioAguaTierra = _pRW.savType(m_uCntEsperaCambioAguaTierra);
				m_bEstabaAvanzandoAlCambiarDeMedio = _pRW.savType(m_bEstabaAvanzandoAlCambiarDeMedio);
				m_bControlableTeclas = _pRW.savType(m_bControlableTeclas);
				m_bRunAceleradoTeclas = _pRW.savType(m_bRunAceleradoTeclas);
				m_bRunGiradoTeclas = _pRW.savType(m_bRunGiradoTeclas);
				m_bTeclaTurbo = _pRW.savType(m_bTeclaTurbo);
				m_bYaAcercandose = _pRW.savType(m_bYaAcercandose);
				m_bIniciativaMovimientoTeclas = _pRW.savType(m_bIniciativaMovimientoTeclas);
				m_bIniciativaMovimientoTeclasTurbo = _pRW.savType(m_bIniciativaMovimientoTeclasTurbo);
				m_bIniciativaMovimientoTeclasSuperTurbo = _pRW.savType(m_bIniciativaMovimientoTeclasSuperTurbo);
				m_bFalloPorChoqueConBicho = _pRW.savType(m_bFalloPorChoqueConBicho);
				m_fDistanciaADestino_2 = _pRW.savType(m_fDistanciaADestino_2);
				m_fManiobrabilidad = _pRW.savType(m_fManiobrabilidad);
				m_EstadoEstaticoDinamico.Serialise(_pRW);
				m_AntiguoEstEstDin.Serialise(_pRW);
				m_AngDeseado = _pRW.savType(m_AngDeseado);
				m_VelAngMax = _pRW.savType(m_VelAngMax);
				m_VelAngDeseada = _pRW.savType(m_VelAngDeseada);
				m_VelAngActual = _pRW.savType(m_VelAngActual);
				m_AcelAngMax = _pRW.savType(m_AcelAngMax);
				m_Destino = _pRW.savType(m_Destino);
				m_VecVelocidad = _pRW.savType(m_VecVelocidad);
				m_bHaciaAtras = _pRW.savType(m_bHaciaAtras);
				m_fVelMax = _pRW.savType(m_fVelMax);
				m_fVelTeclasMarchaAtras = _pRW.savType(m_fVelTeclasMarchaAtras);
				m_fVelTeclasNormal = _pRW.savType(m_fVelTeclasNormal);
				m_fVelTeclasTurbo = _pRW.savType(m_fVelTeclasTurbo);
				m_fVelTeclasSuperTurbo = _pRW.savType(m_fVelTeclasSuperTurbo);
				m_fVelDeseada = _pRW.savType(m_fVelDeseada);
				m_fAcelMax = _pRW.savType(m_fAcelMax);
				m_bInercias = _pRW.savType(m_bInercias);
				m_Impulso = _pRW.savType(m_Impulso);
				m_uNumImpulsos = _pRW.savType(m_uNumImpulsos);
				m_AntiguoImpulso = _pRW.savType(m_AntiguoImpulso);
				m_Torque = _pRW.savType(m_Torque);
				
				MiSav(_pRW);
			}
			return 0;
		}

		/// <summary>
		/// Tests against the other creature's current position and angle.
		/// </summary>
		protected override bool BichoImpideMoverme(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho) {
			pOtroBicho.GetVolColision();
		return OtroBichoColisionaMiMovimiento(EstEstDin, pOtroBicho, pOtroBicho.GetPos(), pOtroBicho.GetAngulo());
		}

		/// <summary>
		/// A collision only counts when the other creature has a sector and a collision volume on
		/// the same map, and its volume meets this creature's volume placed at the candidate
		/// position and angle.
		/// </summary>
		public override bool OtroBichoColisionaMiMovimiento(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho, TVector3 PosicionOtro, TAngulo AnguloOtro) {
			CVolColision pVolOtroBicho = pOtroBicho.GetVolColision();

			return
					pOtroBicho.GetSector() != null && pVolOtroBicho != null &&
					pOtroBicho.GetSector().GetMapa() == m_pBicho.GetSector().GetMapa()
				      && CVolColision.SiIntersecanVolumenes(m_pBicho.GetVolColision(), EstEstDin.Posicion, EstEstDin.Ang,
                         															  pVolOtroBicho, PosicionOtro, AnguloOtro);
		}

		/// <summary>
		/// A null candidate sector is always illegal, which is how the displacement steps reject a
		/// failed trace. With a collision volume every sector under it must pass the criterion;
		/// without one only the candidate sector is tested.
		/// </summary>
		protected override bool PosicionEnMapaEsLegal(TEstadoEstaticoDinamico EstEstDin) {
			bool bRes = false;
			if (EstEstDin.pSector != null) {
				CVolColision pVolMiBicho = m_pBicho.GetVolColision();
				if (pVolMiBicho != null) {
					bRes = CVolColision.VolumenEstaSobreSectoresCorrectos(pVolMiBicho
				      , EstEstDin.Posicion
                      , EstEstDin.pSector
                      , EstEstDin.Ang
                      , m_pFCriterioSectorValido
                      , 10f
                      , false);
				} else
					bRes = m_pFCriterioSectorValido(EstEstDin.pSector);
			}
			return bRes;
		}

		protected override bool MotorCorrectoSobreSectores(CVolColision Vol, TVector3 Pos, TSector pSector, TAngulo Ang) {
			return
				CVolColision.VolumenEstaSobreSectoresCorrectos(Vol, Pos, pSector, Ang, this.m_pFCriterioSectorValido, 10f, false);
		}
		
		protected override TEstadoEstaticoDinamico GetpEstadoEstaticoDinamico() {
			return m_EstadoEstaticoDinamico;
		}

		/// <summary>
		/// The stored impulse always lies along the creature's facing. The facing unit vector is
		/// checked against the line from the origin through the push, and when the value from
		/// geom2d_project_point_on_line has magnitude above 0.09, facing / value is added, e.g. 0.5
		/// adds twice the facing; smaller values add nothing, which avoids dividing by a near-zero
		/// number.
		/// </summary>
		public override void RecibeImpulso(TImpulso Impulso) {
			m_uNumImpulsos++;
			TVector2 vector = new TVector2();
			float sin;
			float cos;
			m_pBicho.GetAngulo().SinCos(out sin, out cos);
			vector.x = cos;
			vector.y = sin;
			float fModulo = 0f;
			Geometry.geom2d_project_point_on_line(vector.x, vector.y
			        , 0f, 0f
			        , Impulso.VecImpulso.x, Impulso.VecImpulso.y, ref fModulo);
			if (Math.Abs(fModulo) > 0.09f) {
				m_Impulso.x += vector.x / fModulo;
				m_Impulso.y += vector.y / fModulo;
			}
			m_bInercias = false;

			SetEstado(TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO);
		}

		/// <summary>
		/// Fills the given state with the impulse-only displacement, then accepts it if it is legal
		/// and unblocked, or illegal but able to slide along a wall.
		/// </summary>
		protected override bool ImpulsoAsumible(TEstadoEstaticoDinamico EstadoEstDin) {
			this.CalculaDesplazamientoSoloImpulsos(EstadoEstDin);
			return (PosicionEnMapaEsLegal(EstadoEstDin) && !(OtrosBichosImpidenMoverme(EstadoEstDin)))
			       || (!(PosicionEnMapaEsLegal(EstadoEstDin)) && PuedeArrascarPared(EstadoEstDin));
		}

		protected override void LimpiaImpulsos() {
			m_uNumImpulsos = 0;
			GlobalMembers.SetVector(ref m_Impulso, 0f, 0f);
			m_Torque = TAngulo.c_ZeroAng;
		}

		/// <summary>
		/// Priority is super turbo, then turbo, then reverse or normal; reverse gives a negative
		/// speed.
		/// </summary>
		float GetVelDeseadaTeclas() {
			float fRes = 0;
			
			if (m_bIniciativaMovimientoTeclasSuperTurbo)
				fRes = m_fVelTeclasSuperTurbo;
			else
				if (m_bIniciativaMovimientoTeclasTurbo)
					fRes = m_fVelTeclasTurbo;
				else
					fRes = (m_bHaciaAtras ? -m_fVelTeclasMarchaAtras : m_fVelTeclasNormal);
			return fRes;
		}

		/// <summary>
		/// Applies the candidate to the creature as the current state allows, and may move to a new
		/// state first. The linear or angular apply still runs after a change; for a change to
		/// reached, the candidate velocity was zeroed, so only the position sticks.
		/// </summary>
		void ConfirmaEstaticoDinamico() {
			m_bFalloPorChoqueConBicho = false;
			switch ((TEstadoInterno) m_uEstado) {
			case TEstadoInterno.STIN_AVANZANDOYGIRANDO:
				float fDistActual_2 = DefsMotores.Dist2D2(m_EstadoEstaticoDinamico.Posicion, m_Destino);
				// Within 2 units the target is reached.
				if (fDistActual_2 < UMBRAL_CERCANIA_GOTO * UMBRAL_CERCANIA_GOTO)
					SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
				else {
					// Once approaching, the turn ends when the heading is within 2° of the bearing
					// (turned 180° when reversing), switching to straight travel. If the heading
					// is still off and the distance grew, e.g. from 81 back to 90 squared, the
					// order fails.
					if (m_bYaAcercandose) {
						TAngulo Ang = new TAngulo();
						Ang.SetAtan2(m_Destino.y - m_EstadoEstaticoDinamico.Posicion.y
						   , m_Destino.x - m_EstadoEstaticoDinamico.Posicion.x);
						if (m_fVelDeseada < 0)
							Ang.SetSuma(Ang, TAngulo.MakeAnguloGrados(180));
						if (m_EstadoEstaticoDinamico.Ang.GetDistancia(Ang).EsMenorQue(TAngulo.MakeAnguloGrados(UMBRAL_CERCANIA_GOTO)))
							SetEstado(TEstadoInterno.STIN_AVANZANDO);
						else {
							if (fDistActual_2 > m_fDistanciaADestino_2)
								SetEstado(TEstadoInterno.STIN_FALLADO);
						}
					} else {
						if (fDistActual_2 < m_fDistanciaADestino_2)
							m_bYaAcercandose = true;
					}
					m_fDistanciaADestino_2 = fDistActual_2;
				}
				ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
				ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
			break;

			case TEstadoInterno.STIN_AVANZANDO :
				// Also finishes when the step went past the destination, so a fast creature cannot
				// overshoot and keep going.
				if ((DefsMotores.Dist2D2(m_EstadoEstaticoDinamico.Posicion, m_Destino) < UMBRAL_CERCANIA_GOTO * UMBRAL_CERCANIA_GOTO) ||
					 DefsMotores.DestinoRebasado(m_EstadoEstaticoDinamico.Posicion, m_Destino, m_pBicho.GetPos()))
					SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
				ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
				break;
				
			case TEstadoInterno.STIN_GIRANDO :
				if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).GetGrados() < UMBRAL_CERCANIA_ANGULO)
					SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
				ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
				break;

			case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO :
				// The count is still from before this Run's clearing, so a tick with no new push
				// starts the slowing-down state.
				if (m_uNumImpulsos == 0)
					SetEstado(TEstadoInterno.STIN_DETENIENDO);
				ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
				m_bInercias = true; // se puso a falso al recibir un impulso
				break;

			case TEstadoInterno.STIN_DETENIENDO :
				// GetVel reads the velocity confirmed last tick, because the linear apply comes
				// after this test.
				if (GetVel() < 0.01f) {
					SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
					m_bInercias = false;
				}
				ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
				ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
				break;

			case TEstadoInterno.STIN_KEYCONTROLLED :
				// Key-driven moves keep the creature on the ground by taking z from the sector
				// height at the new position.
				if (m_EstadoEstaticoDinamico.pSector != null)
					m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
				ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
				ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
				break;

			// Idle, reached, failed, paused and dead states apply nothing.
			default:
				//nada
				break;
			}
		}

		protected override void ConfirmaEstaticoDinamicoAngular(TEstadoEstaticoDinamico EstEstDin) {
			m_VelAngActual.CopyFrom(EstEstDin.VelAng);
			m_pBicho.SetAngulo(EstEstDin.Ang);
		}

		protected override void ConfirmaEstaticoDinamicoLineal(TEstadoEstaticoDinamico EstEstDin) {
			m_VecVelocidad = EstEstDin.VecVel;
			m_pBicho.SetPos(EstEstDin.Posicion);
			m_pBicho.SetSector(EstEstDin.pSector);
		}

		/// <summary>
		/// If the failure did not come from hitting a creature and the creature can slide along the
		/// wall without being blocked, the candidate is applied anyway. Otherwise ordered moves
		/// fail, while key control cancels the motion but keeps the key-controlled state.
		/// </summary>
		void AnulaEstaticoDinamico() {
			bool bArrascar = true;

			if (!(m_bFalloPorChoqueConBicho) && PuedeArrascarPared(m_EstadoEstaticoDinamico) && !(OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))) {
				// si ha chocado contra una pared, a uno de los dos les volverá a engañar de
				// nuevo la colisión
				bArrascar = false;
				ConfirmaEstaticoDinamico(); // sobreescritura parcial
				ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
			}

			if (bArrascar) {
				switch ((TEstadoInterno) m_uEstado) {
				case TEstadoInterno.STIN_AVANZANDOYGIRANDO :
					SetEstado(TEstadoInterno.STIN_FALLADO);
					break;
				case TEstadoInterno.STIN_AVANZANDO :
					SetEstado(TEstadoInterno.STIN_FALLADO);
					break;
				case TEstadoInterno.STIN_GIRANDO :
					SetEstado(TEstadoInterno.STIN_FALLADO);
					break;
				case TEstadoInterno.STIN_KEYCONTROLLED :
					// Resetting the desired angle to the current one stops the next key tick from
					// turning toward a stale target.
					m_AngDeseado.CopyFrom(m_pBicho.GetAngulo());
					GlobalMembers.SetVector(ref m_VecVelocidad, 0f, 0f);
					GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
					m_VelAngActual = TAngulo.c_ZeroAng;
					break;
				default:
					SetEstado(TEstadoInterno.STIN_FALLADO);
					break;
				}
			}
		}

		/// <summary>
		/// Forces the key state, and the move is computed only in the next Run.
		/// </summary>
		protected override void KeyAcelera() {
			if (m_bControlableTeclas) {
				SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);
				m_bHaciaAtras = false;
				m_bIniciativaMovimientoTeclasTurbo = m_bTeclaTurbo;
				m_bHaciaAtras = false;
				m_bRunAceleradoTeclas = true;
			}
		}

		/// <summary>
		/// Braking drives backwards at the reverse key speed, never with turbo.
		/// </summary>
		protected override void KeyFrena() {
			if (m_bControlableTeclas) {
				SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);
				m_bIniciativaMovimientoTeclasTurbo = false; // para rebajar la velocidad, no queremos turbo ni al parar, ni en marcha hacia atrás
				m_bHaciaAtras = true;
				m_bRunAceleradoTeclas = true;
			}
		}

		/// <summary>
		/// Left makes the desired angular speed positive by negating it when it is not; right below
		/// makes it negative by negating it when it is positive.
		/// </summary>
		protected override void KeyIzquierda() {
			if (m_bControlableTeclas) {
	            SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);
				m_bRunGiradoTeclas = true;
				if (!(m_VelAngDeseada.EsPositivo())) m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
			}
		}

		protected override void KeyDerecha() {
			if (m_bControlableTeclas) {
	            SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);
				m_bRunGiradoTeclas = true;
				if (m_VelAngDeseada.EsPositivo()) m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
			}
		}

		/// <summary>
		/// Recorded even when key control is off; Run latches and clears it.
		/// </summary>
		protected override void KeyTurbo() {
			m_bTeclaTurbo = true;
		}

		protected override void KeySuperTurbo() {
		}

		/// <summary>
		/// A negative desired speed targets the opposite heading, so a reversing creature turns its
		/// back toward m_AngDeseado.
		/// </summary>
		void CalculaGiro(TEstadoEstaticoDinamico EstEstDin) {
			TAngulo AngFinal = new TAngulo();
			AngFinal.SetZero();
			if (m_fVelDeseada >= 0)
				AngFinal.Set(m_AngDeseado);
			else
				AngFinal.SetSuma(m_AngDeseado, TAngulo.c_180_Ang);
			TAngulo AngDistancia = m_pBicho.GetAngulo();
			AngDistancia = AngDistancia.GetDistancia(AngFinal);
			// The creature turns by its angular speed each tick. When the remaining gap is smaller
			// than that step, it snaps to the target angle. The angular speed rises by
			// m_AcelAngMax per tick until it is within 1.6 degrees of the desired speed.
			if (AngDistancia.EsMayorQue(EstEstDin.VelAng)) {
				// AngDistancia is reused here for the gap between the current and desired angular
				// speed.
				AngDistancia = m_VelAngActual.GetDistancia(m_VelAngDeseada);
				if (AngDistancia.GetGrados() > 1.6f) { // no alcanzo la deseada, aplico aceleracion
					if (m_VelAngActual.SentidoPositivoMasCercano(m_VelAngDeseada))
						EstEstDin.VelAng.SetSuma(m_VelAngActual, m_AcelAngMax);
					else
						EstEstDin.VelAng.SetResta(m_VelAngActual, m_AcelAngMax);
				} else // alcanzo la deseada
					EstEstDin.VelAng.CopyFrom(m_VelAngDeseada);
				// Turns by the new angular speed in the shorter direction toward the target.
				AngDistancia = m_pBicho.GetAngulo();
				if (AngDistancia.SentidoPositivoMasCercano(AngFinal))
					EstEstDin.Ang.SetSuma(m_pBicho.GetAngulo(), EstEstDin.VelAng);
				else
					EstEstDin.Ang.SetResta(m_pBicho.GetAngulo(), EstEstDin.VelAng);
			} else
				EstEstDin.Ang.CopyFrom(AngFinal);
		}

		void CalculaGiroProporcionalADesplazamiento(TEstadoEstaticoDinamico EstEstDin, TAngulo NuevoAnguloManiobrable) {
			// es como un proporcional, pero al revés! lo deseado es lo que tiene que hacer, y la EstEstDin lo nuevo
			m_AngDeseado.CopyFrom(NuevoAnguloManiobrable);
			EstEstDin.Ang.Set(NuevoAnguloManiobrable);
			// The angular speed is recorded as the difference between the new and current angles.
			EstEstDin.VelAng.SetResta(NuevoAnguloManiobrable, m_pBicho.GetAngulo());
		}

		/// <summary>
		/// One tick's step is the facing times m_fVelDeseada, since the unit vector has length 1,
		/// with impulses added and optional inertia blending with m_VecVelocidad. The result is
		/// added to the current position and traced across the map.
		/// </summary>
		void CalculaDesplazamiento(TEstadoEstaticoDinamico EstEstDin) {
			TVector2 VectorUnitario = new TVector2();
			float sinAng;
			float cosAng;
			m_pBicho.GetAngulo().SinCos(out sinAng, out cosAng);
			VectorUnitario.x = cosAng;
			VectorUnitario.y = sinAng;
			float fFactor = m_fVelDeseada / GlobalMembers.ModVector(VectorUnitario);
			GlobalMembers.ScaleVector(ref EstEstDin.VecVel, VectorUnitario, fFactor);
			if (m_uNumImpulsos > 0)
				DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);
			if (m_bInercias) {
				GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, FACTOR_INERCIA);
			}
			EstEstDin.Posicion.x = m_pBicho.GetPos().x + EstEstDin.VecVel.x;
			EstEstDin.Posicion.y = m_pBicho.GetPos().y + EstEstDin.VecVel.y;
			TVector3 PosInicialClipeado = new TVector3();
			// The 10 and 15 passed here equal the climb and drop limits BorraVars sets.
			if (!(m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.GetPos(), EstEstDin.Posicion, m_pBicho.GetSector(), 10f, 15f, ref EstEstDin.pSector
						                          , ref PosInicialClipeado))) { // no habia hueco para llegar hasta la posicion deseada
				// ¿podemos llegar al destino final deseado?
				if ((DefsMotores.Dist2D2(PosInicialClipeado, m_Destino) < UMBRAL_CERCANIA_GOTO * UMBRAL_CERCANIA_GOTO) ||
						DefsMotores.DestinoRebasado(PosInicialClipeado, m_Destino, m_pBicho.GetPos())) {
					// A blocked trace keeps the clipped point only if it is near or past
					// m_Destino. Otherwise the sector becomes null, which makes the candidate
					// illegal.
					EstEstDin.Posicion = PosInicialClipeado;
				} else
					EstEstDin.pSector = null;
			} else // sí había
				if (EstEstDin.pSector != m_pBicho.GetSector()) { //Comprobación de que al desplazarse no se pasa del destino
					if (DefsMotores.DestinoRebasado(EstEstDin.Posicion, m_Destino, m_pBicho.GetPos())) {
						EstEstDin.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.GetPos(), m_Destino
				                                                                   , m_pBicho.GetSector());
						EstEstDin.Posicion = m_Destino;
					}
			}
		}

		void CalculaDesplazamientoKeyControlled(TEstadoEstaticoDinamico EstEstDin) {
			TVector2 VectorUnitario = new TVector2();
			TVector3 PosInicialClipeado = new TVector3();
			// SinCos writes the sine into y and the cosine into x, so this fills the facing unit
			// vector.
			m_pBicho.GetAngulo().SinCos(out VectorUnitario.y, out VectorUnitario.x);
			GlobalMembers.ScaleVector(ref EstEstDin.VecVel, VectorUnitario, GetVelDeseadaTeclas());
			if (m_uNumImpulsos > 0)
				DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);
			if (m_bInercias) {
				GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, FACTOR_INERCIA);
			}

			// potencial nueva posicion
			EstEstDin.Posicion.x = m_pBicho.GetPos().x + EstEstDin.VecVel.x;
			EstEstDin.Posicion.y = m_pBicho.GetPos().y + EstEstDin.VecVel.y;

			if (!(m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.GetPos(), EstEstDin.Posicion, m_pBicho.GetSector(), 10f, 15f, ref EstEstDin.pSector
						                          , ref PosInicialClipeado))) { // no habia hueco para llegar hasta la posicion deseada
				// ¿podemos llegar al destino final deseado?
				if ((DefsMotores.Dist2D2(PosInicialClipeado, m_Destino) < UMBRAL_CERCANIA_GOTO * UMBRAL_CERCANIA_GOTO) ||
						DefsMotores.DestinoRebasado(PosInicialClipeado, m_Destino, m_pBicho.GetPos()))
					EstEstDin.Posicion = PosInicialClipeado;	
				else
					EstEstDin.pSector = null;
			}
		}

		/// <summary>
		/// The creature's own speed is dropped; only impulses and inertia move it, and the angle is
		/// held.
		/// </summary>
		void CalculaDesplazamientoDeteniendose(TEstadoEstaticoDinamico EstEstDin) {
			TVector3 PosInicialClipeado = new TVector3();
			GlobalMembers.SetVector(ref EstEstDin.VecVel, 0f, 0f);
			if (m_uNumImpulsos > 0)
				DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);
			if (m_bInercias) {
				GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, FACTOR_INERCIA);
			}
			EstEstDin.Ang.Set(m_pBicho.GetAngulo());
			EstEstDin.Posicion.x = m_pBicho.GetPos().x + EstEstDin.VecVel.x;
			EstEstDin.Posicion.y = m_pBicho.GetPos().y + EstEstDin.VecVel.y;
			if (!(m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.GetPos(), EstEstDin.Posicion, m_pBicho.GetSector(), 10f, 15f, ref EstEstDin.pSector
						                          , ref PosInicialClipeado))) { // no habia hueco para llegar hasta la posicion deseada
				// ¿podemos llegar al destino final deseado?
				if ((DefsMotores.Dist2D2(PosInicialClipeado, m_Destino) < UMBRAL_CERCANIA_GOTO * UMBRAL_CERCANIA_GOTO) ||
						DefsMotores.DestinoRebasado(PosInicialClipeado, m_Destino, m_pBicho.GetPos()))
					EstEstDin.Posicion = PosInicialClipeado;
				else
					EstEstDin.pSector = null;
			}
		}

		void CalculaDesplazamientoSoloImpulsos(TEstadoEstaticoDinamico EstadoEstDin) {
			// Impulses add to the velocity already in the candidate rather than to a fresh one,
			// and the inertia blend here uses 0.95.
			DefsMotores.AplicaImpulsos(ref EstadoEstDin.VecVel, m_Impulso);
			if (m_bInercias) {
				GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, 0.95f);
			}
			EstadoEstDin.Posicion.x = m_pBicho.GetPos().x + EstadoEstDin.VecVel.x;
			EstadoEstDin.Posicion.y = m_pBicho.GetPos().y + EstadoEstDin.VecVel.y;
			// Trace limits are 10 and 10, with no clipped fallback: a blocked path always nulls
			// the sector.
			if (!(m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.GetPos(), EstadoEstDin.Posicion, m_pBicho.GetSector(), 10f, 10f,
						                          ref EstadoEstDin.pSector))) { // no habia hueco para llegar hasta la posicion deseada
				EstadoEstDin.pSector = null;
			}
		}

		/// <summary>
		/// States not listed leave the candidate as it was.
		/// </summary>
		protected virtual void CalculaNuevoEstadoEstaticoDinamico(TEstadoEstaticoDinamico EstEstDin) {
			switch ((TEstadoInterno) m_uEstado) {
			case TEstadoInterno.STIN_AVANZANDOYGIRANDO:
				CalculaDesplazamiento(EstEstDin);
				CalculaGiroProporcionalADesplazamiento(EstEstDin, GetNuevoAnguloManiobrable());
				break;
			case TEstadoInterno.STIN_AVANZANDO:
				CalculaDesplazamiento(EstEstDin);
				break;
			case TEstadoInterno.STIN_GIRANDO:
				CalculaGiro(EstEstDin);
				break;
			case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
				CalculaDesplazamientoSoloImpulsos(EstEstDin);
				break;
			case TEstadoInterno.STIN_DETENIENDO:
				CalculaDesplazamientoDeteniendose(EstEstDin);
				break;
			case TEstadoInterno.STIN_KEYCONTROLLED:
				CalculaEstadoEstaticoDinamicoKeyControlled(EstEstDin);
				break;
			}
		}
		
		void CalculaEstadoEstaticoDinamicoKeyControlled(TEstadoEstaticoDinamico EstEstDin) {
			// 17 es el máximo que permito de ticks seguidos en los que se produzca un cambio de medio, para que no lo haga cada puñetero tick
			// NO es que el cambio de medio se haga en un tiempo superior, más bien limito la frecuencia
			if (m_uCntEsperaCambioAguaTierra == 0 || m_bEstabaAvanzandoAlCambiarDeMedio == !m_bHaciaAtras) {
				// Angular speed builds up only while both steering and accelerating keys were
				// pressed; otherwise it decays by FACTOR_INERCIA_ANGULAR.
				if (m_bRunGiradoTeclas && m_bRunAceleradoTeclas) {
					if (m_VelAngActual.GetDistancia(m_VelAngDeseada).EsMayorQue(TAngulo.MakeAnguloGrados(1.6f))) {
						// no alcanzo la deseada, aplico aceleracion
						if (m_VelAngActual.SentidoPositivoMasCercano(m_VelAngDeseada))
							EstEstDin.VelAng.SetSuma(m_VelAngActual, m_AcelAngMax);
						else
							EstEstDin.VelAng.SetResta(m_VelAngActual, m_AcelAngMax);
					} else // alcanzo la deseada
						EstEstDin.VelAng.CopyFrom(m_VelAngDeseada);
				} else // inercia
						EstEstDin.VelAng = TAngulo.MakeAnguloGrados(EstEstDin.VelAng.GetGrados() * FACTOR_INERCIA_ANGULAR);
				// Reversing applies the turn the other way, so steering is mirrored when backing
				// up.
				if (!(m_bHaciaAtras))
					EstEstDin.Ang.SetSuma(m_pBicho.GetAngulo(), EstEstDin.VelAng);
				else
					EstEstDin.Ang.SetResta(m_pBicho.GetAngulo(), EstEstDin.VelAng);
				
				TVector3 PosInicialClipeado = new TVector3();

				// The target velocity along the facing is added to last tick's confirmed velocity
				// and limited to the key speed, e.g. (5,0) plus (7,0) = 12, scaled back to 7. It
				// is then reduced to its component along the facing, so no sideways drift remains.
				if (m_bRunAceleradoTeclas) {
					// velocidad final deseada, en función de siel jugador está acelerando
					TVector2 VectorObjetivo = new TVector2();
					float fSinAng, fCosAng;
					m_pBicho.GetAngulo().SinCos(out fSinAng, out fCosAng);
					VectorObjetivo.x = fCosAng * Math.Abs(GetVelDeseadaTeclas());
					VectorObjetivo.y = fSinAng * Math.Abs(GetVelDeseadaTeclas());
					if (GetVelDeseadaTeclas() < 0) {
						VectorObjetivo.x = -VectorObjetivo.x;
						VectorObjetivo.y = -VectorObjetivo.y;
					}
					TVector2 VectorTotal = new TVector2();
					GlobalMembers.AddVector(ref VectorTotal, m_VecVelocidad, VectorObjetivo);

					// si módulo más grande, se limita a velocidad máxima
					float fTotal = GlobalMembers.ModVector(VectorTotal);
					if (fTotal > Math.Abs(GetVelDeseadaTeclas()))
						GlobalMembers.ScaleVector(ref VectorTotal, VectorTotal, Math.Abs(GetVelDeseadaTeclas()) / fTotal);
					
					float fFinal = 0f;
					m_pBicho.GetAngulo().SinCos(out fSinAng, out fCosAng);
					Geometry.geom2d_project_point_on_line(VectorTotal.x, VectorTotal.y
						, 0f, 0f
						, fCosAng, fSinAng, ref fFinal);
				
					EstEstDin.VecVel.x = fCosAng * fFinal;
					EstEstDin.VecVel.y = fSinAng * fFinal;
				
					// todavía no aplico los imapctos de los vectores recibidos
				}	
				else 
					GlobalMembers.ScaleVector(ref EstEstDin.VecVel, EstEstDin.VecVel, 0.5f); // "inercia" del movimiento, frenada

				if (m_uNumImpulsos > 0) // aplico vectores recibidos, si los hay
					DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);

				if (m_bInercias) {
					GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, FACTOR_INERCIA);
				}

				EstEstDin.Posicion.x = m_pBicho.GetPos().x + EstEstDin.VecVel.x;
				EstEstDin.Posicion.y = m_pBicho.GetPos().y + EstEstDin.VecVel.y;

				// Key-driven moves use wider trace limits of 15 and 20, and a blocked path nulls
				// the sector.
				if (!(m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.GetPos(), EstEstDin.Posicion, m_pBicho.GetSector(), 15f, 20f, ref EstEstDin.pSector
							                          , ref PosInicialClipeado
					))) { // no habia hueco para llegar hasta la posicion deseada
					EstEstDin.pSector = null;
				}
			}
		}

		/// <summary>
		/// A wall can be crossed when the sector behind it passes the same criterion used for map
		/// legality.
		/// </summary>
		protected override bool ParedAtravesable(TPared pPared) { 
			TSector pOtroSector = pPared.GetOtroSector();
			return (m_pFCriterioSectorValido(pOtroSector));
		}

		/// <summary>
		/// Bearing to m_Destino, turned 180° when m_fVelDeseada is zero or negative. The heading
		/// moves toward it by GetVel × m_fManiobrabilidad degrees, e.g. speed 7 and 0.5 give 3.5°,
		/// and snaps when the gap is smaller. A stationary creature does not turn here.
		/// </summary>
		TAngulo GetNuevoAnguloManiobrable() { //Cambio del ángulo en el sentido de hacia donde debe mover
			TAngulo AngManiobrable = new TAngulo();
			TAngulo AngObjetivo = new TAngulo();
			AngObjetivo.SetAtan2(m_Destino.y - m_pBicho.GetPos().y
			   , m_Destino.x - m_pBicho.GetPos().x);
			if (m_fVelDeseada > 0)
				AngManiobrable.CopyFrom(AngObjetivo);
			else
				AngManiobrable.SetSuma(AngObjetivo, TAngulo.MakeAnguloGrados(180));
			float fVelAng = GetVel() * m_fManiobrabilidad;
			TAngulo AngFinalSalida = m_pBicho.GetAngulo();
			TAngulo AngDistancia = AngFinalSalida.GetDistancia(AngManiobrable);
			if (fVelAng > AngDistancia.GetGrados())
				AngFinalSalida.CopyFrom(AngManiobrable);
			else if (AngFinalSalida.SentidoPositivoMasCercano(AngManiobrable))
					 AngFinalSalida.SetSuma(AngFinalSalida, TAngulo.MakeAnguloGrados(fVelAng));
				     else
						 AngFinalSalida.SetResta(AngFinalSalida, TAngulo.MakeAnguloGrados(fVelAng));
				
			return AngFinalSalida;
		}

		/// <summary>
		/// Zeroes every field and sets the climb and drop limits to 10 and 15. Speeds and
		/// manoeuvrability stay 0 until Init or a load fills them.
		/// </summary>
		void BorraVars() {
			m_fMaxSubida = 10f;
			m_fMaxBajada = 15f;
			m_uEstado = 0;
			m_uEstadoPausa = 0;
			m_bAnfibio = false;
			m_uCntEsperaCambioAguaTierra = 0;
			m_bEstabaAvanzandoAlCambiarDeMedio = false;
			m_bControlableTeclas = false;
			m_bRunAceleradoTeclas = false;
			m_bRunGiradoTeclas = false;
			m_bTeclaTurbo = false;
			m_bYaAcercandose = false;
			m_bIniciativaMovimientoTeclas = false;
			m_bIniciativaMovimientoTeclasTurbo = false;
			m_bIniciativaMovimientoTeclasSuperTurbo = false;
			m_bFalloPorChoqueConBicho = false;
			m_fDistanciaADestino_2 = 0;
			m_fManiobrabilidad = 0;
			BorraEstadoEstaticoDinamico(m_EstadoEstaticoDinamico);
			BorraEstadoEstaticoDinamico(m_AntiguoEstEstDin);
			m_AngDeseado.SetZero();
			m_VelAngMax.SetZero();
			m_VelAngDeseada.SetZero();
			m_VelAngActual.SetZero();
			m_AcelAngMax.SetZero();
			GlobalMembers.SetVector(ref m_Destino, 0f, 0f, 0f);
			GlobalMembers.SetVector(ref m_VecVelocidad, 0f, 0f);
			m_bHaciaAtras = false;
			m_fVelMax = 0f;
			m_fVelTeclasMarchaAtras = 0f;
			m_fVelTeclasNormal = 0f;
			m_fVelTeclasTurbo = 0f;
			m_fVelTeclasSuperTurbo = 0f;
			m_fVelDeseada = 0f;
			m_fAcelMax = 0f;
			m_bInercias = false;
			GlobalMembers.SetVector(ref m_Impulso, 0f, 0f);
			m_uNumImpulsos = 0;
			GlobalMembers.SetVector(ref m_AntiguoImpulso, 0f, 0f);
			m_Torque.SetZero();
		}

		void LiberaVars() {
		}
	}
