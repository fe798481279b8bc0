/*
 * Moves a character that must stay on water sectors, like a motorboat. Each Run builds a candidate
 * position, heading and velocity in m_EstadoEstaticoDinamico from the current internal state, then
 * accepts it, lets it slide along a wall, or cancels it. Orders such as Goto, Gira, GotoRail, Para
 * and the key handlers only choose a state through SetEstado and set targets.
 * CalculaNuevoEstadoEstaticoDinamico turns that state into motion, and ConfirmaEstaticoDinamico or
 * AnulaEstaticoDinamico advance the state machine from the result. Impulses gathered between Runs
 * are averaged at the start of Run and cleared after it, and a collision braking factor scales the
 * stored velocity at the end of each Run and is undone at the start of the next.
 */
using UnityEngine;

public class CMotorLanchaMotora : CMotor {
    /// <summary>
    /// Internal states, stored as uint in m_uEstado. SetEstado sets the motor-active flag for
    /// DETENIENDO, both ENCARANDO states, NAVEGANDO, GIRANDO, SOLO_SIENDO_IMPULSADO and
    /// KEYCONTROLLED. It clears that flag for MUERTO, PUNTOALCANZADO, SIN_HACER_NADA and FALLADO,
    /// and leaves flags untouched for PAUSADO.
    /// </summary>
    public enum TEstadoInterno {
        STIN_SIN_HACER_NADA = 0,
        STIN_MUERTO,
        STIN_SOLO_SIENDO_IMPULSADO,
        STIN_DETENIENDO,
        STIN_ENCARANDO_NAVEGAR,
        STIN_ENCARANDO_LENTAMENTE,
        STIN_NAVEGANDO,
        STIN_GIRANDO,
        STIN_KEYCONTROLLED,
        STIN_PUNTOALCANZADO,
        STIN_PAUSADO,
        STIN_FALLADO
    };

    /// <summary>
    /// Angular defaults are in degrees and are added to the heading once per Run, so 1.30 means 1.3
    /// degrees per Run at most and 0.150 is the change in angular speed per Run.
    /// </summary>
    private const float VELOCIDAD_ANGULAR_MAX_DEFECTO = 1.30f;
    private const float ACELERACION_ANGULAR_MAX_DEFECTO =  0.150f;
    /// <summary>
    /// Heading tolerances in degrees: 5 decides when Goto, Gira, CalculaGiro and the GIRANDO and
    /// ENCARANDO_NAVEGAR states count the heading as reached, and 10 lets ENCARANDO_LENTAMENTE
    /// switch to NAVEGANDO.
    /// </summary>
    private const float UMBRAL_CERCANIA_ANGULO = 5.0f;
    private const float UMBRAL_CERCANIA_ANGULO_LENTAMENTE = 10.0f;

    /// <summary>
    /// Linear speeds are distances per Run, because every displacement routine adds the velocity
    /// vector straight onto the position once per Run.
    /// </summary>
    private const float VELOCIDAD_MAX_DEFECTO = 4.0f;
    private const float ACELERACION_MAX_DEFECTO = 1.0f;
    /// <summary>
    /// Distances are compared against squared distances, so 40 becomes 1600 and 300 becomes 90000
    /// in Goto and ConfirmaEstaticoDinamico.
    /// </summary>
    private const float UMBRAL_CERCANIA_GOTO = 40.0f;
    private const float UMBRAL_CERCANIA_GOTO_MARCHA_ATRAS = 300.0f;
    private const float UMBRAL_CERCANIA_GOTO_LENTAMENTE = 200.0f;
    /// <summary>
    /// Weights handed to LerpVector to blend a new velocity with the committed m_VecVelocidad, and
    /// factors that multiply the angular speed each Run: 0.70 while steering keys are released and
    /// 0.30 while DETENIENDO.
    /// </summary>
    private const float FACTOR_INERCIA = 0.75f;
    private const float FACTOR_INERCIA_ANGULAR = 0.70f;
    private const float FACTOR_INERCIA_ANGULAR_DETENIENDO = 0.30f;
    private const float FACTOR_INERCIA_ENCARANDO_LENTAMENTE = 0.97f;
    /// <summary>
    /// Below this speed the left and right keys cannot steer and instead shuffle the hull sideways;
    /// the test uses the squared modulus, so the cut-off is 0.64.
    /// </summary>
    private const float UMBRAL_VELOCIDAD_MINIMA_KEYGIRO = 0.80f;
    /// <summary>
    /// ENCARANDO_LENTAMENTE crawls toward the destination at 0.30 when it is almost stopped, and
    /// otherwise adds -0.50 along the heading as a drag.
    /// </summary>
    private const float VELOCIDAD_ENCARANDO_LENTAMENTE = 0.30f;
    private const float ACELERACION_ENCARANDO_LENTAMENTE = -0.50f;

    /// <summary>
    /// Current internal state as a TEstadoInterno value; it is written by SetEstado except in
    /// Despausa and Serialise, which assign it directly.
    /// </summary>
    uint m_uEstado;
    /// <summary>
    /// State saved by Pausa and restored by Despausa.
    /// </summary>
    uint m_uEstadoPausa;
    bool m_bControlableTeclas;
    /// <summary>
    /// Per-frame key requests set by the key handlers, read by the key-controlled calculation and
    /// cleared by Run after that calculation.
    /// </summary>
    bool m_bRunAceleradoTeclas;
    bool m_bRunGiradoTeclas;
    /// <summary>
    /// Latched in Run from the per-frame flags, so it describes the keys pressed during the last
    /// Run; GetVelDeseada and TengoIniciativaMovimiento read it.
    /// </summary>
    bool m_bIniciativaMovimientoTeclas;
    bool m_bIniciativaMovimientoTeclasTurbo;
    /// <summary>
    /// Cleared whenever a move is confirmed; AnulaEstaticoDinamico skips the wall-slide attempt
    /// while it is set.
    /// </summary>
    bool m_bFalloPorChoqueConBicho;
    /// <summary>
    /// Sideways shuffle request from KeyIzquierda or KeyDerecha at low speed; Run applies it once
    /// and resets both fields.
    /// </summary>
    bool m_bMovimientoSinAvance;
    int m_iLadoMovimientoSinAvance;  // 1 si el giro es a la derecha, -1 si es a la izquierda
    bool m_bTeclaTurbo;
    /// <summary>
    /// Set by ActualizaAnguloDeseadoSegunDestino when the destination lies behind; the displacement
    /// routines then drive along heading plus 180 degrees.
    /// </summary>
    bool m_bMarchaAtras;
    TAngulo m_AngDeseado;
    TAngulo m_VelAngMax;
    TAngulo m_VelAngDeseada;
    TAngulo m_VelAngActual;
    TAngulo m_AcelAngMax;
    TVector3 m_Destino;
    /// <summary>
    /// Velocity committed by the last accepted move; GetVel, the inertia blend and the braking
    /// scaling all work on it.
    /// </summary>
    TVector2 m_VecVelocidad;
    /// <summary>
    /// Starting point of the last Goto, used by DestinoRebasadoSegunOrigen to detect overshooting.
    /// </summary>
    TVector3 m_OrigenGoto;   // Origen del goto
    float m_fVelMax;
    float m_fVelTeclasNormal;
    float m_fVelTeclasTurbo;
    float m_fVelDeseada;
    float m_fAcelMax;
    bool m_bInercias;
    /// <summary>
    /// Candidate pose for the current Run; Run seeds it from the character, the Calcula routines
    /// fill it and the Confirma routines copy it back to the character.
    /// </summary>
    TEstadoEstaticoDinamico m_EstadoEstaticoDinamico = new TEstadoEstaticoDinamico();
    TEstadoEstaticoDinamico m_AntiguoEstEstDin = new TEstadoEstaticoDinamico();
    /// <summary>
    /// Sum of impulses received since the last Run and how many there were; Run divides the sum by
    /// the count, and LimpiaImpulsos clears both afterwards.
    /// </summary>
    TVector2 m_Impulso;
    uint m_uNumImpulsos;
    TVector2 m_AntiguoImpulso;
    TAngulo m_Torque;
    /// <summary>
    /// Braking factor multiplied into each step's displacement; the previous value lets Run undo
    /// the scaling it applied to m_VecVelocidad at the end of the last Run.
    /// </summary>
    float m_fFactorFrenadaChoque;
    float m_fFactorFrenadaChoqueAnterior;
    /// <summary>
    /// Sector reported by EstasEnSectorAutotransfer, with a latch so that one stay in that sector
    /// triggers only one transfer.
    /// </summary>
    TSector m_pSectorAutotransfer;
    bool m_bPuedeAutotransferirse;

    /// <summary>
    /// Returns 0 on success and 1 on failure. End and BorraVars run first, so calling Init again
    /// resets everything before the message block is read.
    /// </summary>
    public override int Init(CMsb pMsb, CBicho pBicho) {
        int iRet = 1;

        End();
        BorraVars();

        // A base.Init result of 0 means success; the keys are optional and fall back to the
        // defaults, and the angular ones are converted from degrees.
        if (base.Init(pMsb, pBicho) == 0) {
            CMsb pSubKeyMB;

            // VELOCIDAD_ANGULAR_MAX
            pSubKeyMB = pMsb.FindKey("VELANGULARMAX");
            if (pSubKeyMB != null) {
                m_VelAngMax = TAngulo.MakeAnguloGrados(pSubKeyMB.GetFloat());
            } else {
                m_VelAngMax = TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_MAX_DEFECTO);
            }

            // ACELERACION_ANGULAR
            pSubKeyMB = pMsb.FindKey("ACELANGULAR");
            if (pSubKeyMB != null) {
                m_AcelAngMax = TAngulo.MakeAnguloGrados(pSubKeyMB.GetFloat());
            } else {
                m_AcelAngMax = TAngulo.MakeAnguloGrados(ACELERACION_ANGULAR_MAX_DEFECTO);
            }

            // LIMIT SPEED LIMIT
            pSubKeyMB = pMsb.FindKey("VELMAX");
            if (pSubKeyMB != null) {
                m_fVelMax = pSubKeyMB.GetFloat();
            } else {
                m_fVelMax = VELOCIDAD_MAX_DEFECTO;
            }

            pSubKeyMB = pMsb.FindKey("ACEL");
            if (pSubKeyMB != null) {
                m_fAcelMax = pSubKeyMB.GetFloat();
            } else {
                m_fAcelMax = ACELERACION_MAX_DEFECTO;
            }

            // Entering SIN_HACER_NADA zeroes desired speed and both velocities and clears the
            // active flag, so a new motor starts at rest.
            SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);

            // Tipo Motor [Representa la fisica del estado, no su tipo]
            m_uTipoMotor = CMotor.TIPO_MOTOR_LANCHA_MOTORA;

            // Sectores válidos para ir
            m_pFCriterioSectorValido = CondicionesValidezSectoresLanchaMotora;

            // Preloads the sound that AnulaEstaticoDinamico plays when the hull scrapes.
            PrimSonidos.PreloadSonido(Base.STR2FLI('S','C','H','Z'));


            iRet = 0;
        } else {
            LiberaVars();
            base.End();
        }
        return iRet;
    }

    /// <summary>
    /// Does nothing unless IsOk reports an initialised motor, so calling it twice, or on a motor
    /// that was never initialised, is harmless.
    /// </summary>
    public override void End() {
        if (IsOk()) {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// One physics step. The order matters: undo last step's braking scale, handle autotransfer,
    /// seed the candidate from the character, average impulses, compute and validate the candidate,
    /// then clear impulses, call base.Run and reapply braking.
    /// </summary>
    public override void Run() {
        // Deshago scalado problemático por claves negativas
        GlobalMembers.ScaleVector(ref m_VecVelocidad, m_VecVelocidad, (1.0f / m_fFactorFrenadaChoqueAnterior)); 

        // Done before seeding the candidate, because a transfer moves the character and overwrites
        // m_EstadoEstaticoDinamico.
        ComprobacionesAutotransferirse();

        // The candidate always starts from the character's real pose; velocity and angular speed
        // are kept from the last Run, and the Calcula routines read them.
        m_EstadoEstaticoDinamico.Ang.Set(m_pBicho.GetAngulo());
        m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();

        // Averages the summed impulses, for example two received impulses summing to (2,4) become
        // (1,2).
        if (m_uNumImpulsos > 0) {
            // An impulse wakes an idle motor into SOLO_SIENDO_IMPULSADO; a motor that is already
            // active keeps its state and gets the impulse added by its displacement routine.
            if (!EstaActivo()) {
                SetEstado(TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO);
            }

            GlobalMembers.ScaleVector(ref m_Impulso, m_Impulso, ( 1.0f / m_uNumImpulsos));
        }

        if (EstaActivo()) {
            m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);

            // The low-speed shuffle moves the candidate 0.025 units perpendicular to the heading,
            // at heading plus 90 degrees for side -1 and plus 270 for side 1. With heading 0, side
            // -1 gives cos 0 and sin 1, so y grows by 0.025. Only the key-controlled calculation
            // adds to this seeded position; the other routines rebuild the position from the
            // character.
            if (m_bMovimientoSinAvance) {
                TAngulo AngAprovisionado = default(TAngulo);
                TAngulo AngActual = default(TAngulo);

                switch(m_iLadoMovimientoSinAvance) {
                case -1:
                    AngAprovisionado.SetGrados(90.0f);
                    AngActual.SetSuma(m_pBicho.GetAngulo(), AngAprovisionado);
                    AngActual.SinCos(out float fSin, out float fCos);
                    m_EstadoEstaticoDinamico.Posicion.x += fCos * 0.025f;
                    m_EstadoEstaticoDinamico.Posicion.y += fSin * 0.025f;
                    m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.GetPos(), m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector());
                    break;
                case 1:
                    AngAprovisionado.SetGrados(270.0f);
                    AngActual.SetSuma(m_pBicho.GetAngulo(), AngAprovisionado);
                    AngActual.SinCos(out float fSin2, out float fCos2);
                    m_EstadoEstaticoDinamico.Posicion.x += fCos2 * 0.025f;
                    m_EstadoEstaticoDinamico.Posicion.y += fSin2 * 0.025f;
                    m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.GetPos(), m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector());
                    break;
                }
            }

            // Fills the candidate according to m_uEstado; states without a case leave it at the
            // seeded pose.
            CalculaNuevoEstadoEstaticoDinamico(m_EstadoEstaticoDinamico);

            // Runs after the calculation that read the per-frame key flags. Clearing them means a
            // key handler must be called in every frame to keep accelerating, turning or using
            // turbo.
            if (m_uEstado == (uint)TEstadoInterno.STIN_KEYCONTROLLED) {
                m_bIniciativaMovimientoTeclas = m_bRunAceleradoTeclas || m_bRunGiradoTeclas;
                m_bRunAceleradoTeclas = false;
                m_bRunGiradoTeclas = false;

                m_bIniciativaMovimientoTeclasTurbo = m_bTeclaTurbo;
                m_bTeclaTurbo = false;
            }

            ResetVisitaMotores();
            // The wall-rub check only runs when the candidate actually moved, and it uses the
            // direction from the current position to the candidate; it may change m_AngDeseado
            // through the ref argument.
            float modEstEstDin = GlobalMembers.Dist2Vector(m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetPos());

            if (modEstEstDin > 0.0f) {
                TAngulo vPos = new TAngulo();
                vPos.SetFromVector(m_EstadoEstaticoDinamico.Posicion.x - m_pBicho.GetPos().x, m_EstadoEstaticoDinamico.Posicion.y - m_pBicho.GetPos().y);

                CompruebaChoqueConLineasRoce(m_EstadoEstaticoDinamico, vPos, ref m_AngDeseado);
            }

            // A move is accepted if it stays on valid water and no other character blocks it.
            // Otherwise it is accepted if the hull can slide along a wall, the position is still
            // legal and no other character blocks it. If neither holds, the move is cancelled.
            if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) &&
                !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico)) {
                    ConfirmaEstaticoDinamico();
            } else if (PuedeArrascarPared(m_EstadoEstaticoDinamico) && PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) &&
                !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico)) {
                ConfirmaEstaticoDinamico();
            } else {
                AnulaEstaticoDinamico();
            }
        }

        // Impulses and the shuffle request last for one Run only, whatever happened to the move.
        LimpiaImpulsos();
        m_bMovimientoSinAvance = false;
        m_iLadoMovimientoSinAvance = 0;

        // The base Run runs after the candidate has been confirmed or cancelled, so it sees the
        // updated character pose.
        base.Run();

        // The braking factor recovers by 10% per Run up to 1, for example 0.5, 0.55, 0.605 and so
        // on, reaching 1 after eight Runs. The scaled velocity is what gets stored until the next
        // Run's division.
        m_fFactorFrenadaChoque = Mathf.Min(1.0f, m_fFactorFrenadaChoque * 1.1f);
        m_fFactorFrenadaChoqueAnterior = m_fFactorFrenadaChoque;
        GlobalMembers.ScaleVector(ref m_VecVelocidad, m_VecVelocidad, m_fFactorFrenadaChoqueAnterior); 
    }

    /// <summary>
    /// Aligns the candidate and its saved copy with the character's spawn pose, with zero velocity,
    /// and picks the physical state from whether the sector is water.
    /// </summary>
    public override void PostInit() {
        if (IsOk()) {
            m_EstadoEstaticoDinamico.Ang.CopyFrom(m_pBicho.GetAngulo());
            m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
            m_VelAngActual.SetGrados(0.0f);
            GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
            m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();
            m_EstadoEstaticoDinamico.fVel = 0.0f;
            m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);

            if (m_pBicho.GetSector().EsTerrenoAcuatico()) {
                m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_NADANDO);
            } else {
                m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
            }
        }
    }

    /// <summary>
    /// Clamps the magnitude to m_fVelMax and keeps the sign, so with a maximum of 4, SetVel(-6)
    /// stores -4 and SetVel(3) stores 3; it is ignored once dead.
    /// </summary>
    public override void SetVel(float fVel) {
        if (m_uEstado != (uint) TEstadoInterno.STIN_MUERTO) {
            if (Mathf.Abs(fVel) <= m_fVelMax) { 
                m_fVelDeseada = fVel;
            } else {
                if ( fVel >= 0.0f) {
                    m_fVelDeseada = m_fVelMax;
                } else {
                    m_fVelDeseada = -m_fVelMax;
                }
            }
        }
    }

    /// <summary>
    /// Starts navigation toward pos, unless the target lies within 40 units in XY, in which case it
    /// reports success at once.
    /// </summary>
    public override void Goto(TVector3 pos) {
        if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO) {
            // The origin is recorded even when the target is already reached, and the overshoot
            // test measures against it.
            m_OrigenGoto = m_pBicho.GetPos();

            // Squared XY distance against 40 squared (1600); a target 30 units away gives 900, so
            // PUNTOALCANZADO follows.
            if (GlobalMembers.Dist2VectorXY(m_pBicho.GetPos(), pos) > UMBRAL_CERCANIA_GOTO*UMBRAL_CERCANIA_GOTO) {
                m_Destino = pos;
                TAngulo umbralMarchaAtrasAng = TAngulo.c_90_Ang;

                float farestino = GlobalMembers.Dist2Vector(m_Destino, m_pBicho.GetPos());

                // Sets m_AngDeseado and m_bMarchaAtras with a 90-degree reverse threshold, so a
                // target more than 90 degrees off the heading is approached in reverse.
                ActualizaAnguloDeseadoSegunDestino(umbralMarchaAtrasAng);

                TAngulo difangActualDestino = m_pBicho.GetAngulo();
                difangActualDestino = difangActualDestino.GetDistancia(m_AngDeseado);
                // Chooses the approach. Example: a target 100 units away at 60 degrees off the
                // desired heading gives 10000 below 90000, and 60 lies between 45 and 135, so
                // ENCARANDO_LENTAMENTE is chosen. At 20 degrees off it is ENCARANDO_NAVEGAR, and
                // within 5 degrees the heading snaps and NAVEGANDO starts.
                if (difangActualDestino.EsMayorQue(TAngulo.MakeAnguloGrados(UMBRAL_CERCANIA_ANGULO))) {
                    if (farestino < UMBRAL_CERCANIA_GOTO_MARCHA_ATRAS*UMBRAL_CERCANIA_GOTO_MARCHA_ATRAS) {
                        difangActualDestino = m_pBicho.GetAngulo();
                        difangActualDestino = difangActualDestino.GetDistancia(m_AngDeseado);
                        if ( difangActualDestino.EsMayorQue(TAngulo.c_45_Ang) &&
                             difangActualDestino.EsMenorQue(TAngulo.MakeAnguloGrados(135.0f))
                           ) {    // Miro si distancia de ángulo actual a deseado es razonable
                            SetEstado(TEstadoInterno.STIN_ENCARANDO_LENTAMENTE);
                        } else {
                            SetEstado(TEstadoInterno.STIN_ENCARANDO_NAVEGAR);
                        }
                    } else {
                        SetEstado(TEstadoInterno.STIN_ENCARANDO_NAVEGAR);
                    }
                } else {
                    // When already within 5 degrees, the heading is snapped onto the character at
                    // once, with zero angular speed.
                    m_EstadoEstaticoDinamico.Ang.Set(m_AngDeseado);
                    m_EstadoEstaticoDinamico.VelAng.SetZero();
                    ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
                    SetEstado(TEstadoInterno.STIN_NAVEGANDO);
                }

                // The public state is set after SetEstado, because none of the states chosen here
                // sets it.
                SetEstadoPublico(TEstado.ST_EJECUTANDO);
            } else {
                SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                SetEstadoPublico(TEstado.ST_CUMPLIDO);
            }
        }
    }

    /// <summary>
    /// Jumps straight to pos and Angulo. No map legality check is made; only other characters can
    /// make it fail, which sets FALLADO.
    /// </summary>
    public virtual void GotoRail(TVector3 pos, TAngulo Angulo) {
        if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO) {
            m_EstadoEstaticoDinamico.Posicion = pos;
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.GetPos(), pos, m_pBicho.GetSector());

            m_EstadoEstaticoDinamico.Ang.CopyFrom(Angulo);

            // The whole displacement is stored as velocity and committed, but
            // SetEstado(PUNTOALCANZADO) then zeroes both velocities, so nothing carries into the
            // next Run.
            m_EstadoEstaticoDinamico.VecVel.x = pos.x - m_pBicho.GetPos().x;
            m_EstadoEstaticoDinamico.VecVel.y = pos.y - m_pBicho.GetPos().y;

            if (!OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico)) {
                ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
                ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);

                SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                SetEstadoPublico(TEstado.ST_CUMPLIDO);
            } else {
                SetEstado(TEstadoInterno.STIN_FALLADO);
            }
        }
    }

    /// <summary>
    /// Stops at once: zeroes linear and angular speeds and drops any steering request before going
    /// idle with a finished public state.
    /// </summary>
    public override void Para() {
        if (m_uEstado != (uint) TEstadoInterno.STIN_MUERTO) {
            GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
            m_bRunGiradoTeclas = false;

            m_EstadoEstaticoDinamico.VelAng.SetZero();
            m_VelAngActual.SetZero();

            SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
            SetEstadoPublico(TEstado.ST_CUMPLIDO);
        }
    }

    /// <summary>
    /// SetVel runs first, so that a target already within reach ends with speed 0, because Goto's
    /// PUNTOALCANZADO calls SetVel(0).
    /// </summary>
    public override void GotoVehiculo(TVector3 Pos, float fVel, bool bMovimientoFluido = false) {
        SetVel(fVel);
        Goto(Pos);
    }

    /// <summary>
    /// Moves the character to Pos, Ang and pSector when bChequeaFisica is false, or when the pose
    /// is legal water that no other character blocks. Returns true on success; a dead motor returns
    /// false without change.
    /// </summary>
    public override bool Transfer(TSector pSector, TVector3 Pos, TAngulo Ang, bool bChequeaFisica = true, CBicho.TEstadoFisico EstFisDest = CBicho.TEstadoFisico.FST_NINGUNO) {
        bool bRet = false;

        if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO) {
            // The old candidate is kept in m_AntiguoEstEstDin, and on failure the candidate keeps
            // the rejected pose until the next Run seeds it again from the character.
            m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);
            m_EstadoEstaticoDinamico.Posicion = Pos;
            m_EstadoEstaticoDinamico.pSector = pSector;
            m_EstadoEstaticoDinamico.Ang.CopyFrom(Ang);
            if (!bChequeaFisica || (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) &&
                !OtrosBichosImpidenTeleportarme(m_EstadoEstaticoDinamico))) {
                SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                m_pBicho.Transfer(Pos, pSector, Ang);
                bRet = true;
            } else {
                SetEstado(TEstadoInterno.STIN_FALLADO);
                bRet = false;
            }
        }
        return bRet;
    }

    /// <summary>
    /// Same as Transfer with the physical-state argument fixed to FST_NINGUNO.
    /// </summary>
    public override bool Teleport(TSector pSector, TVector3 Pos, TAngulo Ang, bool b = true) {
        return Transfer(pSector, Pos, Ang, b, CBicho.TEstadoFisico.FST_NINGUNO);
    }

    /// <summary>
    /// Stores the desired angular speed; it is not blocked when dead, and the key handlers flip its
    /// sign to choose the turn side.
    /// </summary>
    public override void SetVelGiro(TAngulo VelAng) {
        m_VelAngDeseada.CopyFrom(VelAng);
    }

    /// <summary>
    /// A target within 5 degrees counts as reached at once; otherwise GIRANDO makes CalculaGiro
    /// turn toward it without moving the hull.
    /// </summary>
    public override void Gira(TAngulo Ang) {
        if (m_uEstado != (uint) TEstadoInterno.STIN_MUERTO)
        {
            TAngulo infDifAngulo = m_pBicho.GetAngulo();
            infDifAngulo = infDifAngulo.GetDistancia(Ang);
            if (infDifAngulo.EsMenorQue(TAngulo.MakeAnguloGrados(UMBRAL_CERCANIA_ANGULO))) {
                SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                SetEstadoPublico(TEstado.ST_CUMPLIDO);
            } else {
                m_AngDeseado.CopyFrom(Ang);
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
                m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();

                SetEstado(TEstadoInterno.STIN_GIRANDO);
                SetEstadoPublico(TEstado.ST_EJECUTANDO);
            }
        }
    }

    /// <summary>
    /// Only succeeds if BegControlTeclas does. The desired angle is set to the current heading so
    /// that no earlier turn target stays pending, and inertia is switched on.
    /// </summary>
    public override bool BegControl(TAngulo VelGiro, float fVelNormal, float fVelTurbo, float fVelSuperTurbo, float fVelMarchaAtras = 0.0f) {
        bool bRet = false;

        if (m_uEstado != (uint) TEstadoInterno.STIN_MUERTO)
        {
            bRet = BegControlTeclas();
            if (bRet) {
                SetVelGiro(VelGiro);
                m_bRunGiradoTeclas = false;
                m_bRunAceleradoTeclas = false;
                m_bTeclaTurbo = false;
                m_fVelTeclasNormal = fVelNormal;
                m_fVelTeclasTurbo = fVelTurbo;
                m_AngDeseado.CopyFrom(m_pBicho.GetAngulo());
                m_bControlableTeclas = true;
                m_bInercias = true;
                SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);
            }
        }
        return bRet;
    }

    /// <summary>
    /// After this the key handlers are ignored, but m_uEstado is left as it was.
    /// </summary>
    public override bool EndControl() {
        bool bRet = false;

        if (m_uEstado != (uint) TEstadoInterno.STIN_MUERTO)
        {
            bRet = base.EndControl();
            m_bControlableTeclas = false;
        }
        return bRet;
    }

    /// <summary>
    /// A second Pausa while paused does not overwrite the saved state.
    /// </summary>
    public override void Pausa() {
        if ((m_uEstado != (uint) TEstadoInterno.STIN_MUERTO) &&
            (m_uEstado != (uint) TEstadoInterno.STIN_PAUSADO)) {
            m_uEstadoPausa = m_uEstado;
            SetEstado(TEstadoInterno.STIN_PAUSADO);
        }
    }

    /// <summary>
    /// Restores the saved value directly instead of through SetEstado, so flags, velocities and
    /// public state are left as they were while paused.
    /// </summary>
    public override void Despausa() {
        if ((m_uEstado != (uint) TEstadoInterno.STIN_MUERTO) &&
            (m_uEstado == (uint) TEstadoInterno.STIN_PAUSADO)) {
            m_uEstado = m_uEstadoPausa;
        }
    }

    public override void BorraFisica() {
        if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO) {
            GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
            SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
            SetEstadoPublico(TEstado.ST_SIN_HACER_NADA);
        }
    }

    /// <summary>
    /// After this, every method here that checks for STIN_MUERTO ignores its call.
    /// </summary>
    public override void Muerete() {
        if (m_uEstado != (uint) TEstadoInterno.STIN_MUERTO) {
            ActivaFlags((uint)FlagsMotor.FL_MOTOR_MUERTO);
            SetEstado(TEstadoInterno.STIN_MUERTO);
            SetEstadoPublico(TEstado.ST_CUMPLIDO);
            SetEstadoPublico(TEstado.ST_CUMPLIDO);
        }
    }

    /// <summary>
    /// The push follows the pusher's facing with length fFuerza, so a pusher facing 0 degrees with
    /// force 2 gives (2,0); it is handed to RecibeImpulso.
    /// </summary>
    public override void EresEmpujado(CBicho pEmpujador, float fFuerza) {
        if (m_uEstado != (uint) TEstadoInterno.STIN_MUERTO)
        {
            TVector2 fuerza = new TVector2();
            pEmpujador.GetAngulo().SinCos(out float fSin, out float fCos);
            fuerza.x = fCos * fFuerza;
            fuerza.y = fSin * fFuerza;
            TImpulso Impulso = new TImpulso();
            Impulso.Init(pEmpujador, pEmpujador.GetPos(), fuerza);
            RecibeImpulso(Impulso);
        }
    }

    public override float GetVel() {
        return GlobalMembers.ModVector(m_VecVelocidad);
    }

    public override TVector2 GetVecVel() {
        return m_VecVelocidad;
    }

    /// <summary>
    /// Desired speed along the current heading; a negative speed gives a backward vector.
    /// </summary>
    public override TVector2 GetVecVelDeseada() {
        float fVel = GetVelDeseada();
        m_pBicho.GetAngulo().SinCos(out float fSin, out float fCos);
        return new TVector2(fVel * fCos, fVel * fSin);
    }

    /// <summary>
    /// Under key control this is 0 unless a key was pressed during the last Run, and then it is the
    /// signed normal or turbo speed.
    /// </summary>
    public override float GetVelDeseada() {
        if (m_uEstado != (uint) TEstadoInterno.STIN_KEYCONTROLLED) {
            return m_fVelDeseada;
        } else {
            if (!m_bIniciativaMovimientoTeclas) {
                return 0.0f;
            } else {
                return GetVelDeseadaTeclas();
            }
        }
    }

    public override float GetVelMax() {
        return m_fVelMax;
    }

    public override float GetAcel() {
        return m_fAcelMax;
    }

    /// <summary>
    /// The ENCARANDO states, NAVEGANDO and GIRANDO fall through to the default and report true.
    /// </summary>
    public override bool TengoIniciativaMovimiento() {    // Si es falso, quiere decir que estoy completamente parado
        bool bRet = true;
        switch ((TEstadoInterno)m_uEstado) {
            case TEstadoInterno.STIN_SIN_HACER_NADA:
            case TEstadoInterno.STIN_MUERTO:
            case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
            case TEstadoInterno.STIN_DETENIENDO:
            case TEstadoInterno.STIN_PUNTOALCANZADO:
            case TEstadoInterno.STIN_PAUSADO:
            case TEstadoInterno.STIN_FALLADO:
                bRet = false;
                break;
            case TEstadoInterno.STIN_KEYCONTROLLED:
                bRet = m_bIniciativaMovimientoTeclas;
                break;
            default:
                break;
        }

        return bRet;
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
    /// The factor multiplies each step's displacement and the stored velocity, and Run lets it
    /// recover by 10% per Run up to 1.
    /// </summary>
    public void SetVelRetencion(float fFac) {
        m_fFactorFrenadaChoque = fFac;
    }

    public float GetVelRetencion() {
        return m_fFactorFrenadaChoque;
    }

    /// <summary>
    /// Counts the impulse and adds to m_Impulso a term built from the heading direction and the
    /// projection parameter t of the impulse, then forces SOLO_SIENDO_IMPULSADO, even when the
    /// motor was navigating or key controlled.
    /// </summary>
    public override void RecibeImpulso(TImpulso Impulso) {
        m_uNumImpulsos++;

        TVector2 vDir = new TVector2();
        // SinCos returns sine then cosine, so swapping the outputs gives vDir as the unit heading
        // (cos, sin).
        m_pBicho.GetAngulo().SinCos(out vDir.y, out vDir.x);
        float t = 0.0f;
        Geometry.geom2d_project_point_on_line(vDir.x, vDir.y, 0.0f, 0.0f, Impulso.VecImpulso.x, Impulso.VecImpulso.y, ref t);

        // Impulses whose projection parameter has a magnitude of 0.09 or less add nothing but are
        // still counted, which lowers the average Run computes.
        if (Mathf.Abs(t) > 0.09f) {       // Solo ha sido empujado hacia delante
            m_Impulso.x += vDir.x / t;
            m_Impulso.y += vDir.y / t;
        }

        // This state turns inertia off, so the first impulse step is not blended with the old
        // velocity.
        SetEstado(TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO);
    }

    /// <summary>
    /// Applies only the impulse displacement to EstadoEstDin and checks map legality. When
    /// EstaVisitado is true, only legality decides; otherwise other characters must not block the
    /// move either.
    /// </summary>
    protected override bool ImpulsoAsumible(TEstadoEstaticoDinamico EstadoEstDin) {
        bool bRet;

        CalculaDesplazamientoSoloImpulsos(EstadoEstDin);
        bRet = PosicionEnMapaEsLegal(EstadoEstDin);

        if (EstaVisitado()) {
            return bRet;
        }

        return bRet && !OtrosBichosImpidenMoverme(EstadoEstDin);
    }

    /// <summary>
    /// Only records the sector; ComprobacionesAutotransferirse acts on it at the start of the next
    /// Run.
    /// </summary>
    public override void EstasEnSectorAutotransfer(TSector pSector) {
        m_pSectorAutotransfer = pSector;
    }

    /// <summary>
    /// Always stores the state first, then applies its side effects. Entering PUNTOALCANZADO,
    /// SIN_HACER_NADA or FALLADO zeroes the desired speed and both velocities.
    /// </summary>
    public void SetEstado(TEstadoInterno Estado) {
        m_uEstado = (uint)Estado;
        switch(Estado) {
            case TEstadoInterno.STIN_MUERTO:
                DesactivaFlags((uint)FlagsMotor.FL_MOTOR_ACTIVO);    // Desactivando flag de movimiento
                break;
            // Braking starts with the public state already finished and inertia on, so the hull
            // slows down instead of stopping dead.
            case TEstadoInterno.STIN_DETENIENDO:
                m_fVelDeseada = 0.0f;
                ActivaFlags((uint)FlagsMotor.FL_MOTOR_ACTIVO); // Activando flag de movimiento
                SetEstadoPublico(TEstado.ST_CUMPLIDO);
                m_bInercias = true;
                break;
            case TEstadoInterno.STIN_ENCARANDO_NAVEGAR:
                ActivaFlags((uint)FlagsMotor.FL_MOTOR_ACTIVO); // Activando flag de movimiento
                break;
            case TEstadoInterno.STIN_ENCARANDO_LENTAMENTE:
                ActivaFlags((uint)FlagsMotor.FL_MOTOR_ACTIVO); // Activando flag de movimiento
                break;
            case TEstadoInterno.STIN_NAVEGANDO:
                ActivaFlags((uint)FlagsMotor.FL_MOTOR_ACTIVO); // Activando flag de movimiento
                break;
            case TEstadoInterno.STIN_GIRANDO:
                ActivaFlags((uint)FlagsMotor.FL_MOTOR_ACTIVO); // Activando flag de movimiento
                break;
            // Reaching a point sets the public state to finished here, so callers do not need to
            // set it.
            case TEstadoInterno.STIN_PUNTOALCANZADO:
                SetVel(0.0f);
                GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
                DesactivaFlags((uint)FlagsMotor.FL_MOTOR_ACTIVO);			// Desactivando flag de movimiento
                SetEstadoPublico(TEstado.ST_CUMPLIDO);
                break;
            case TEstadoInterno.STIN_SIN_HACER_NADA:
                SetVel(0.0f);
                GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
                DesactivaFlags((uint)FlagsMotor.FL_MOTOR_ACTIVO);// Desactivando flag de movimiento
                break;
            case TEstadoInterno.STIN_FALLADO:
                SetVel(0.0f);
                GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
                m_VelAngActual = TAngulo.c_ZeroAng;
                DesactivaFlags((uint)FlagsMotor.FL_MOTOR_ACTIVO);      // Desactivando flag de movimiento
                SetEstadoPublico(TEstado.ST_FALLADO);
                break;
            case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
                ActivaFlags((uint) FlagsMotor.FL_MOTOR_ACTIVO);      // Activando flag de movimiento
                m_bInercias = false;
                break;
            case TEstadoInterno.STIN_KEYCONTROLLED:
                ActivaFlags((uint) FlagsMotor.FL_MOTOR_ACTIVO);
                m_bInercias = true;
                break;
            case TEstadoInterno.STIN_PAUSADO:
            default:
                break;
        }
    }

    /// <summary>
    /// The sector-validity delegate cannot be saved, so it is set again whenever a save is read.
    /// </summary>
    private int MiSav(ISavRW _pRW) {
        if (_pRW.IsReading()) {
            m_pFCriterioSectorValido = CondicionesValidezSectoresLanchaMotora;
        }
        return 0;
    }

    /// <summary>
    /// Reads or writes the motor state through one sequence of calls, so the order of the savType
    /// calls defines the save layout. Reordering, adding or removing a call changes that layout. On
    /// reading, BorraVars first resets every field so that nothing from before the load remains.
    /// </summary>
    public override int Serialise(ISavRW _pRW) {
        if(_pRW.IsReading()) {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk()) {
            m_uEstado = _pRW.savType(m_uEstado);
            m_uEstadoPausa = _pRW.savType(m_uEstadoPausa);
            m_bControlableTeclas = _pRW.savType(m_bControlableTeclas);
            m_bRunAceleradoTeclas = _pRW.savType(m_bRunAceleradoTeclas);
            m_bRunGiradoTeclas = _pRW.savType(m_bRunGiradoTeclas);
            m_bIniciativaMovimientoTeclas = _pRW.savType(m_bIniciativaMovimientoTeclas);
            m_bIniciativaMovimientoTeclasTurbo = _pRW.savType(m_bIniciativaMovimientoTeclasTurbo);
            m_bFalloPorChoqueConBicho = _pRW.savType(m_bFalloPorChoqueConBicho);

            m_bMovimientoSinAvance = _pRW.savType(m_bMovimientoSinAvance);
            m_iLadoMovimientoSinAvance = _pRW.savType(m_iLadoMovimientoSinAvance);
            m_bTeclaTurbo = _pRW.savType(m_bTeclaTurbo);
            m_bMarchaAtras = _pRW.savType(m_bMarchaAtras);
            m_EstadoEstaticoDinamico.Serialise(_pRW);
            m_AntiguoEstEstDin.Serialise(_pRW);

            m_AngDeseado = _pRW.savType(m_AngDeseado);
            m_VelAngMax = _pRW.savType(m_VelAngMax);
            m_VelAngDeseada = _pRW.savType(m_VelAngDeseada);
            m_VelAngActual = _pRW.savType(m_VelAngActual);
            m_AcelAngMax = _pRW.savType(m_AcelAngMax);
            m_Destino = _pRW.savType(m_Destino);
            m_VecVelocidad = _pRW.savType(m_VecVelocidad);
            m_OrigenGoto = _pRW.savType(m_OrigenGoto);
            m_fVelMax = _pRW.savType(m_fVelMax);
            m_fVelTeclasNormal = _pRW.savType(m_fVelTeclasNormal);
            m_fVelTeclasTurbo = _pRW.savType(m_fVelTeclasTurbo);
            m_fVelDeseada = _pRW.savType(m_fVelDeseada);
            m_fAcelMax = _pRW.savType(m_fAcelMax);
            m_bInercias = _pRW.savType(m_bInercias);

            m_Impulso = _pRW.savType(m_Impulso);
            m_uNumImpulsos = _pRW.savType(m_uNumImpulsos);
            m_AntiguoImpulso = _pRW.savType(m_AntiguoImpulso);
            m_Torque = _pRW.savType(m_Torque);
            m_fFactorFrenadaChoque = _pRW.savType(m_fFactorFrenadaChoque);
            m_fFactorFrenadaChoqueAnterior = _pRW.savType(m_fFactorFrenadaChoqueAnterior);
            m_pSectorAutotransfer = _pRW.savPtr(m_pSectorAutotransfer);
            m_bPuedeAutotransferirse = _pRW.savType(m_bPuedeAutotransferirse);
            m_fFactorFrenadaChoque = _pRW.savType(m_fFactorFrenadaChoque);
            m_fFactorFrenadaChoqueAnterior = _pRW.savType(m_fFactorFrenadaChoqueAnterior);

            // Runs after all fields, so the delegate is restored on a loaded motor.
            MiSav(_pRW);
        }
        return 0;
    }

    protected override bool BichoImpideMoverme(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho) {
        pOtroBicho.GetVolColision();

        return OtroBichoColisionaMiMovimiento(EstEstDin, pOtroBicho, pOtroBicho.GetPos(), pOtroBicho.GetAngulo());
    }

    /// <summary>
    /// Returns true when both characters have sectors on the same map, the other has a collision
    /// volume, and my volume at the candidate pose intersects the other's volume at PosicionOtro
    /// and AnguloOtro. Any missing sector or volume gives false.
    /// </summary>
    public override bool OtroBichoColisionaMiMovimiento(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho, TVector3 PosicionOtro, TAngulo AnguloOtro) {
        CVolColision pOtroVolColision = pOtroBicho.GetVolColision();

        return ((pOtroBicho.GetSector() != null) &&
            (m_pBicho.GetSector() != null) &&
            (pOtroVolColision != null) &&
            (pOtroBicho.GetSector().GetMapa() == m_pBicho.GetSector().GetMapa()) &&
            CVolColision.SiIntersecanVolumenes(
                m_pBicho.GetVolColision(), EstEstDin.Posicion, EstEstDin.Ang,
                pOtroVolColision, PosicionOtro, AnguloOtro));
    }

    /// <summary>
    /// A null sector is never legal. With a collision volume, the whole footprint at the candidate
    /// pose must lie over valid water sectors; without one, only the candidate sector is tested.
    /// </summary>
    protected override bool PosicionEnMapaEsLegal(TEstadoEstaticoDinamico EstEstDin) {
        bool Ret1 = false;

        if (EstEstDin.pSector != null) {
            CVolColision pVolumenColision = m_pBicho.m_pVolColision;
            if (pVolumenColision != null) {
                Ret1 = CVolColision.VolumenEstaSobreSectoresCorrectos(pVolumenColision, EstEstDin.Posicion, EstEstDin.pSector, EstEstDin.Ang, CondicionesValidezSectoresLanchaMotora);
            } else {
                Ret1 = CondicionesValidezSectoresLanchaMotora(EstEstDin.pSector);
            }
        }
        return Ret1;
    }

    protected override bool MotorCorrectoSobreSectores(CVolColision Vol, TVector3 Pos, TSector pSector, TAngulo Ang) {
        return CVolColision.VolumenEstaSobreSectoresCorrectos(Vol, Pos, pSector, Ang, CondicionesValidezSectoresLanchaMotora);
    }

    protected override TEstadoEstaticoDinamico GetpEstadoEstaticoDinamico() {
        return m_EstadoEstaticoDinamico;
    }

    /// <summary>
    /// One transfer per visit: when a sector is reported and the latch is open, it transfers and
    /// closes the latch. The latch reopens only once the reported sector is null again, so standing
    /// in the sector does not repeat the transfer.
    /// </summary>
    private void ComprobacionesAutotransferirse() {
        if (m_bPuedeAutotransferirse && m_pSectorAutotransfer != null) {
            AutotransferDesdeSector();
            m_bPuedeAutotransferirse = false;
        }

        if (m_pSectorAutotransfer == null) {
            m_bPuedeAutotransferirse = true;
        }
    }

    /// <summary>
    /// Transfers only when the world has autotransfer info for the sector, with a destination
    /// sector, and the info allows vehicles.
    /// </summary>
    private void AutotransferDesdeSector() {
        if (m_pSectorAutotransfer != null) {
            CAutoTransfers.TATInfo ATInfo = Globals.g_pMundo.GetAutoTransferInfo(m_pSectorAutotransfer);
            if ((ATInfo != null) && (ATInfo.GetSectorDestino() != null) &&
                (ATInfo.AutoTransferVehiculos())) {
                TDescriptorPosicion desc = m_pBicho.GetDescPos_INSTANCE();
                TAngulo AngAux = m_pBicho.GetAngulo();

                m_pBicho.SetUltimoSectorAutoTransferPasado(m_pSectorAutotransfer);
                TAngulo difAng = new TAngulo();
                // Keeps the heading relative to the portal. Example: heading 30, origin angle 10
                // and destination angle 100 give a new heading of 120.
                difAng.SetResta(m_pBicho.GetAngulo(), ATInfo.GetAnguloOrigen());
                m_EstadoEstaticoDinamico.Ang.SetSuma(difAng, ATInfo.GetAnguloDestino());

                m_EstadoEstaticoDinamico.pSector = ATInfo.GetSectorDestino();
                m_EstadoEstaticoDinamico.Posicion = ATInfo.GetPosicionDestino();

                Transfer(m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.Ang);

                // The camera helper gets the position descriptor and heading captured before the
                // transfer.
                Misc.GestionaCamaraAlAutotransferir(m_pBicho, desc, AngAux);
            }
        }
    }

    /// <summary>
    /// Signed, because KeyAcelera and KeyFrena flip the stored speeds.
    /// </summary>
    private float GetVelDeseadaTeclas() {
        if (m_bIniciativaMovimientoTeclasTurbo) {
            return m_fVelTeclasTurbo;
        } else {
            return m_fVelTeclasNormal;
        }
    }

    /// <summary>
    /// The desired angle is the bearing to m_Destino. If it is more than AngMarchaAtras away from
    /// the heading, reverse is chosen and the bearing is turned by 180. Example: heading 0, bearing
    /// 150 and threshold 120 give reverse with desired 330.
    /// </summary>
    private void ActualizaAnguloDeseadoSegunDestino(TAngulo AngMarchaAtras) {
        m_AngDeseado.SetAtan2(m_Destino.y - m_pBicho.GetPos().y, m_Destino.x - m_pBicho.GetPos().x);
        m_bMarchaAtras = m_pBicho.GetAngulo().GetDistancia(m_AngDeseado).EsMayorQue(AngMarchaAtras);
        if (m_bMarchaAtras) {
            m_AngDeseado.SetSuma(m_AngDeseado, TAngulo.c_180_Ang);
        }
    }

    /// <summary>
    /// True when vActual lies on the far side of the line through the destination perpendicular to
    /// the origin-destination direction. Example: origin (0,0), destination (100,0) and current
    /// (110,0) give (-100,0)·(10,0) = -1000, so true.
    /// </summary>
    private bool DestinoRebasadoSegunOrigen(TVector3 vActual, TVector3 vDestino, TVector3 vOrigen) {
        bool bRet = false;
        TVector2 vA_D = new TVector2();
        TVector2 vAct_D = new TVector2();
        GlobalMembers.SetVector(ref vA_D, vOrigen.x - vDestino.x, vOrigen.y - vDestino.y);
        GlobalMembers.SetVector(ref vAct_D, vActual.x - vDestino.x, vActual.y - vDestino.y);
        if ((vAct_D.x * vA_D.x + vAct_D.y * vA_D.y) < 0.0f) {
            bRet = true;
        }
        return bRet;
    }

    /// <summary>
    /// Accepts the candidate and advances the state machine. The transition is chosen before the
    /// commit, and only the parts that belong to the state are copied to the character.
    /// </summary>
    private void ConfirmaEstaticoDinamico() {
        m_bFalloPorChoqueConBicho = false;

        switch ((TEstadoInterno)m_uEstado) {
            case TEstadoInterno.STIN_ENCARANDO_LENTAMENTE:
                // Stops when within 40 units of the destination or past it; otherwise a heading
                // within 10 degrees switches to full NAVEGANDO.
                if ((GlobalMembers.Dist2VectorXY(m_EstadoEstaticoDinamico.Posicion, m_Destino) < UMBRAL_CERCANIA_GOTO*UMBRAL_CERCANIA_GOTO) ||
                    DestinoRebasadoSegunOrigen(m_EstadoEstaticoDinamico.Posicion, m_Destino, m_OrigenGoto)) {
                        SetEstado(TEstadoInterno.STIN_DETENIENDO);
                } else if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).GetGrados() < UMBRAL_CERCANIA_ANGULO_LENTAMENTE)
                {
                    SetEstado(TEstadoInterno.STIN_NAVEGANDO);
                }
                ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
                ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
                break;
            case TEstadoInterno.STIN_ENCARANDO_NAVEGAR:
                if ((GlobalMembers.Dist2VectorXY(m_EstadoEstaticoDinamico.Posicion, m_Destino) < UMBRAL_CERCANIA_GOTO*UMBRAL_CERCANIA_GOTO) ||
                    DestinoRebasadoSegunOrigen(m_EstadoEstaticoDinamico.Posicion, m_Destino, m_OrigenGoto)) {
                        SetEstado(TEstadoInterno.STIN_DETENIENDO);
                } else if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).GetGrados() < UMBRAL_CERCANIA_ANGULO)
                {
                    SetEstado(TEstadoInterno.STIN_NAVEGANDO);
                }
                ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
                ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
                break;
            case TEstadoInterno.STIN_NAVEGANDO:
                if ((GlobalMembers.Dist2VectorXY(m_EstadoEstaticoDinamico.Posicion, m_Destino) < UMBRAL_CERCANIA_GOTO*UMBRAL_CERCANIA_GOTO) ||
                    DestinoRebasadoSegunOrigen(m_EstadoEstaticoDinamico.Posicion, m_Destino, m_OrigenGoto)) {
                        SetEstado(TEstadoInterno.STIN_DETENIENDO);
                }
                ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
                ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
                break;
            // Only the heading is committed, so the hull turns in place even if the candidate
            // position changed.
            case TEstadoInterno.STIN_GIRANDO:
                if ((m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado)).EsMenorQue(TAngulo.MakeAnguloGrados(UMBRAL_CERCANIA_ANGULO))) {
                    SetEstado(TEstadoInterno.STIN_DETENIENDO);
                }
                ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
                break;
            // Leaves the state after a Run with no impulses. The count is still this Run's,
            // because Run clears impulses after confirming; only the linear part is committed, so
            // impulses never rotate the hull.
            case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
                if (m_uNumImpulsos == 0) {
                    SetEstado(TEstadoInterno.STIN_DETENIENDO);
                }
                ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
                m_bInercias = true;
                break;
            case TEstadoInterno.STIN_DETENIENDO:
                // GetVel reads m_VecVelocidad before this Run's commit, so the stop test uses the
                // previous step's speed; below 0.01 speed and 0.1 degrees angular speed the motor
                // goes idle.
                if (GetVel() < 0.01f) {
                    if (GetVelAng().GetGrados() < 0.1f) {
                        SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
                        m_bInercias = false;
                    }
                }
                ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
                ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
                break;
            case TEstadoInterno.STIN_KEYCONTROLLED:
                ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
                ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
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
    /// Handles a rejected candidate. If no character collision flagged the move and the hull can
    /// slide along the wall, it may play a scrape sound and checks the candidate again. When that
    /// fails too, the order fails, except under key control, where motion is just cancelled.
    /// </summary>
    private void AnulaEstaticoDinamico() {
        bool bFalloAlNavegar = true;
        float dif_pos_v = 0.0f;
        float vol_snd = 0.0f;
        string name = m_pBicho != null ? m_pBicho.GetToken() : null;

        if (!m_bFalloPorChoqueConBicho && PuedeArrascarPared(m_EstadoEstaticoDinamico)) {
            if (m_uTicksUltimaColision <= 0) {
                dif_pos_v = GlobalMembers.DistVector(m_pBicho.GetPos(), m_EstadoEstaticoDinamico.Posicion);
                if (dif_pos_v > 1.5f) {
                    m_uTicksUltimaColision = 35;
                    // Volume is the displacement times 0.150, clamped to 0.5 to 1; a displacement
                    // of 2 gives 0.3, raised to 0.5, and one of 8 gives 1.2, capped at 1. The tick
                    // counter sets how long before another scrape sound.
                    vol_snd = Mathf.Min(1.0f, Mathf.Max(0.5f, dif_pos_v * ACELERACION_ANGULAR_MAX_DEFECTO));
                    PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('S', 'C', 'H', 'Z'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, name, vol_snd);
                }
            }

            // Puedo ir por donde quiero
            if (!OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico) &&
                PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico)) {
                bFalloAlNavegar = false;
                ConfirmaEstaticoDinamico();
                ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
            }
        } else {
            // Without a slide, the sound depends on how far the character moved from
            // m_PosicionAnterior, with a higher 1.7 threshold and a shorter 15-tick pause.
            if (m_uTicksUltimaColision <= 0) {
                dif_pos_v = GlobalMembers.DistVector(m_PosicionAnterior, m_pBicho.GetPos());
                if (dif_pos_v > 1.7f) {
                    vol_snd = Mathf.Min(1.0f, Mathf.Max(0.5f, dif_pos_v * ACELERACION_ANGULAR_MAX_DEFECTO));
                    m_uTicksUltimaColision = 15;
                    PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('S','C','H','Z'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, name, vol_snd);
                }
            }
        }

        if (bFalloAlNavegar) {
            switch ((TEstadoInterno)m_uEstado) {
                case TEstadoInterno.STIN_ENCARANDO_NAVEGAR:
                    SetEstado(TEstadoInterno.STIN_FALLADO);
                    break;
                case TEstadoInterno.STIN_NAVEGANDO:
                    SetEstado(TEstadoInterno.STIN_FALLADO);
                    break;
                case TEstadoInterno.STIN_GIRANDO:
                    SetEstado(TEstadoInterno.STIN_FALLADO);
                    break;
                // Key control never fails: it drops the pending turn and zeroes velocities and
                // angular speed but stays in KEYCONTROLLED, so the next key press works.
                case TEstadoInterno.STIN_KEYCONTROLLED:
                    m_AngDeseado.CopyFrom(m_pBicho.GetAngulo());
                    GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
                    GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
                    m_VelAngActual = TAngulo.c_ZeroAng;
                    break;
                default:
                    SetEstado(TEstadoInterno.STIN_FALLADO);
                    break;
            }
        }
    }

    /// <summary>
    /// Makes the key speed in use positive for forward thrust. Turbo is chosen from m_bTeclaTurbo
    /// at this moment, so KeyTurbo must be called before this in the same frame.
    /// </summary>
    protected override void KeyAcelera() {
        if (m_bControlableTeclas) {
            SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);
            m_bIniciativaMovimientoTeclasTurbo = m_bTeclaTurbo;
            if (m_bTeclaTurbo) {
                if (m_fVelTeclasTurbo < 0.0f) {
                    m_fVelTeclasTurbo = -m_fVelTeclasTurbo;
                }
            } else {
                if (m_fVelTeclasNormal < 0.0f) {
                    m_fVelTeclasNormal = -m_fVelTeclasNormal;
                }
            }
            m_bRunAceleradoTeclas = true;
        }
    }

    /// <summary>
    /// Same as KeyAcelera but makes the key speed in use negative, so acceleration points backward
    /// along the heading.
    /// </summary>
    protected override void KeyFrena() {
        if (m_bControlableTeclas) {
            SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);
            m_bIniciativaMovimientoTeclasTurbo = m_bTeclaTurbo;
            if (m_bTeclaTurbo) {
                if (m_fVelTeclasTurbo > 0.0f) {
                    m_fVelTeclasTurbo = -m_fVelTeclasTurbo;
                }
            } else {
                if (m_fVelTeclasNormal > 0.0f) {
                    m_fVelTeclasNormal = -m_fVelTeclasNormal;
                }
            }
            m_bRunAceleradoTeclas = true;
        }
    }

    /// <summary>
    /// Above 0.8 speed this steers; below it, it asks Run for a sideways shuffle on side -1.
    /// </summary>
    protected override void KeyIzquierda() {
        if (m_bControlableTeclas) {
            SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);

            if (GlobalMembers.Mod2Vector(m_VecVelocidad) > UMBRAL_VELOCIDAD_MINIMA_KEYGIRO * UMBRAL_VELOCIDAD_MINIMA_KEYGIRO) {
                m_bRunGiradoTeclas = true;
                // Forward or reverse is judged from the sign of the key speed, not from the real
                // velocity; in reverse the desired angular speed is made negative, so steering
                // mirrors the forward case.
                if ((m_bTeclaTurbo && m_fVelTeclasTurbo >= 0.0f) ||
                    (!m_bTeclaTurbo && m_fVelTeclasNormal >= 0.0f)) {
                    if (!m_VelAngDeseada.EsPositivo()) {
                        m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
                    }
                } else {
                    if (m_VelAngDeseada.EsPositivo()) {
                        m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
                    }
                }

                m_bMovimientoSinAvance = false;
                m_iLadoMovimientoSinAvance = 0;
            } else {
                m_bMovimientoSinAvance = true;
                m_iLadoMovimientoSinAvance = -1;
            }
        }
    }

    /// <summary>
    /// Mirror of KeyIzquierda: the opposite sign of angular speed when moving, and side 1 for the
    /// low-speed shuffle.
    /// </summary>
    protected override void KeyDerecha() {
        if (m_bControlableTeclas) {
            SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);

            if (GlobalMembers.Mod2Vector(m_VecVelocidad) > UMBRAL_VELOCIDAD_MINIMA_KEYGIRO * UMBRAL_VELOCIDAD_MINIMA_KEYGIRO) {
                m_bRunGiradoTeclas = true;
                if ((m_bTeclaTurbo && m_fVelTeclasTurbo >= 0.0f) ||
                    (!m_bTeclaTurbo && m_fVelTeclasNormal >= 0.0f)) {
                    if (m_VelAngDeseada.EsPositivo()) {
                        m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
                    }
                } else {
                    if (!m_VelAngDeseada.EsPositivo()) {
                        m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
                    }
                }

                m_bMovimientoSinAvance = false;
                m_iLadoMovimientoSinAvance = 0;
            } else {
                m_bMovimientoSinAvance = true;
                m_iLadoMovimientoSinAvance = 1;
            }
        }
    }

    /// <summary>
    /// One-frame flag; Run copies it and clears it after each step.
    /// </summary>
    protected override void KeyTurbo() {
        m_bTeclaTurbo = true;
    }

    /// <summary>
    /// Turns the candidate toward m_AngDeseado, working from the committed angular speed. Within 5
    /// degrees it snaps to the target with zero angular speed.
    /// </summary>
    private void CalculaGiro(TEstadoEstaticoDinamico EstEstDin) {
        TAngulo AngDestino = m_AngDeseado;
        TAngulo inf_dif_actual_destino = m_pBicho.GetAngulo();
        inf_dif_actual_destino = inf_dif_actual_destino.GetDistancia(AngDestino);

        // Outside the tolerance, the angular speed changes by m_AcelAngMax per Run, with the sign
        // chosen by which way the target is nearer, until it is within 0.3 degrees of
        // m_VelAngDeseada and is set equal to it. Example: from 0 with acceleration 0.15 and
        // desired 3, it takes 18 Runs to reach 2.7, then jumps to 3.
        if (inf_dif_actual_destino.EsMayorQue(TAngulo.MakeAnguloGrados(UMBRAL_CERCANIA_ANGULO))) {
            inf_dif_actual_destino = m_VelAngActual.GetDistancia(m_VelAngDeseada);
            if (inf_dif_actual_destino.GetGrados() > 0.30f)
            {
                inf_dif_actual_destino = m_pBicho.GetAngulo();
                if (inf_dif_actual_destino.SentidoPositivoMasCercano(AngDestino)) {
                    EstEstDin.VelAng.SetSuma(m_VelAngActual, m_AcelAngMax);
                } else {
                    EstEstDin.VelAng.SetResta(m_VelAngActual, m_AcelAngMax);
                }
            } else {
                EstEstDin.VelAng.CopyFrom(m_VelAngDeseada);
            }
            EstEstDin.Ang.SetSuma(m_pBicho.GetAngulo(), EstEstDin.VelAng);
        } else {
            EstEstDin.Ang.CopyFrom(AngDestino);
            EstEstDin.VelAng = TAngulo.c_ZeroAng;
        }
    }

    /// <summary>
    /// Course holding while NAVEGANDO: the bearing to m_Destino, less 180 in reverse, decides
    /// whether the candidate angular speed gains or loses m_AcelAngMax.
    /// </summary>
    private void CalculaGiroAlabeo(TEstadoEstaticoDinamico EstEstDin) {
        TAngulo distanciaAngulo = default(TAngulo);
        TAngulo difAngActualDestino = default(TAngulo);

        distanciaAngulo.SetAtan2(m_Destino.y - m_pBicho.GetPos().y, m_Destino.x - m_pBicho.GetPos().x);

        if (!m_bMarchaAtras) {
            difAngActualDestino.SetResta(distanciaAngulo, m_pBicho.GetAngulo());
        } else {
            difAngActualDestino.SetResta(distanciaAngulo, m_pBicho.GetAngulo());
            difAngActualDestino.SetResta(difAngActualDestino, TAngulo.c_180_Ang);
        }

        if (difAngActualDestino.EsPositivo()) {
            EstEstDin.VelAng.SetSuma(EstEstDin.VelAng, m_AcelAngMax);
        } else {
            EstEstDin.VelAng.SetResta(EstEstDin.VelAng, m_AcelAngMax);
        }

        // Damping by 0.6 limits the angular speed. From 0 with acceleration 0.15 on one side it
        // goes 0.09, 0.144, and so on, toward 1.5 times 0.15, which is 0.225 degrees per Run.
        EstEstDin.VelAng = TAngulo.MakeAnguloGrados(EstEstDin.VelAng.GetGrados() * 0.6f);

        EstEstDin.Ang.SetSuma(m_pBicho.GetAngulo(), EstEstDin.VelAng);
    }

    /// <summary>
    /// Velocity is the heading unit vector, turned 180 in reverse, times m_fVelDeseada, plus the
    /// averaged impulse. The new position starts from the character, not from the seeded candidate.
    /// </summary>
    private void CalculaDesplazamiento(TEstadoEstaticoDinamico EstEstDin) {
        TAngulo AngAux = default(TAngulo);

        if (!m_bMarchaAtras) {
            AngAux.CopyFrom(m_pBicho.GetAngulo());
        } else {
            AngAux.SetSuma(m_pBicho.GetAngulo(), TAngulo.c_180_Ang);
        }

        TVector2 VecAux = new TVector2();

        AngAux.SinCos(out VecAux.y, out VecAux.x);

        // The unit vector's modulus is 1, so f is the desired speed.
        float f = m_fVelDeseada / GlobalMembers.ModVector(VecAux);

        GlobalMembers.ScaleVector(ref EstEstDin.VecVel, VecAux, f);

        if (m_uNumImpulsos > 0) {
            DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);
        }

        if (m_bInercias) {
            GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, FACTOR_INERCIA);
        }

        // Braking shortens the step. Heading 0, speed 4 and factor 0.5 move the candidate 2 units
        // along x; the sector is found along the move and z taken from its height.
        EstEstDin.Posicion.x = m_pBicho.GetPos().x + EstEstDin.VecVel.x * m_fFactorFrenadaChoque;
        EstEstDin.Posicion.y = m_pBicho.GetPos().y + EstEstDin.VecVel.y * m_fFactorFrenadaChoque;
        EstEstDin.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.GetPos(), EstEstDin.Posicion, m_pBicho.GetSector());
        EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura(EstEstDin.Posicion);
    }

    /// <summary>
    /// Slow approach. The candidate velocity ends up as a multiple of the vector to the
    /// destination, so it points straight at it or is zero.
    /// </summary>
    private void CalculaDesplazamientoLentamente(TEstadoEstaticoDinamico EstEstDin) {
        TVector2 AngAux1 = new TVector2();
        TVector2 VelAux = new TVector2();
        AngAux1.x = m_Destino.x - m_pBicho.GetPos().x;
        AngAux1.y = m_Destino.y - m_pBicho.GetPos().y;

        float mod1 = GlobalMembers.Mod2Vector(m_VecVelocidad);

        // Moving faster than 0.3 applies the drag along the heading, reversed in reverse;
        // otherwise it starts a crawl at 0.30 toward the destination.
        if (mod1 > 0.09f || mod1 < -0.09f) {
            m_pBicho.GetAngulo().SinCos(out float fSin, out float fCos);
            TVector2 RoceImaginario = new TVector2();
            RoceImaginario.x = fCos * ACELERACION_ENCARANDO_LENTAMENTE;
            RoceImaginario.y = fSin * ACELERACION_ENCARANDO_LENTAMENTE;
            if (m_bMarchaAtras) {
                RoceImaginario.x = -RoceImaginario.x;
                RoceImaginario.y = -RoceImaginario.y;
            }

            VelAux.x = EstEstDin.VecVel.x + RoceImaginario.x;
            VelAux.y = EstEstDin.VecVel.y + RoceImaginario.y;
        } else {
            GlobalMembers.ScaleVector(ref VelAux, AngAux1, (VELOCIDAD_ENCARANDO_LENTAMENTE / GlobalMembers.ModVector(AngAux1)));
        }

        // l is the projection parameter of the trial velocity on the line toward the destination.
        // A negative value is flipped in reverse; a value that is still not positive stops the
        // hull.
        float l = 0.0f;
        Geometry.geom2d_project_point_on_line(VelAux.x, VelAux.y, 0.0f, 0.0f, AngAux1.x, AngAux1.y, ref l);
        l = ((l < 0.0f) && m_bMarchaAtras) ? -l : l;
        if (l > 0.0f) {
            GlobalMembers.ScaleVector(ref EstEstDin.VecVel, AngAux1, l);
        } else {
            GlobalMembers.SetVector(ref EstEstDin.VecVel, 0.0f, 0.0f);
        }

        if (m_uNumImpulsos > 0) {
            DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);
        }

        if (m_bInercias) {
            // Uses the stronger 0.97 blend weight with m_VecVelocidad while approaching slowly.
            GlobalMembers.LerpVector(ref EstEstDin.VecVel, EstEstDin.VecVel, m_VecVelocidad, FACTOR_INERCIA_ENCARANDO_LENTAMENTE);
        }

        EstEstDin.Posicion.x = m_pBicho.GetPos().x + EstEstDin.VecVel.x * m_fFactorFrenadaChoque;
        EstEstDin.Posicion.y = m_pBicho.GetPos().y + EstEstDin.VecVel.y * m_fFactorFrenadaChoque;
        EstEstDin.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.GetPos(), EstEstDin.Posicion, m_pBicho.GetSector());
        EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura(EstEstDin.Posicion);
    }

    /// <summary>
    /// Braking step. Angular speed is multiplied by 0.30 each Run, for example 1.0, 0.3, 0.09. The
    /// linear candidate is zeroed, so any remaining motion comes from impulses and the inertia
    /// blend with m_VecVelocidad.
    /// </summary>
    private void CalculaDesplazamientoDeteniendose(TEstadoEstaticoDinamico EstEstDin) {
        EstEstDin.VelAng = TAngulo.MakeAnguloGrados(EstEstDin.VelAng.GetGrados() * FACTOR_INERCIA_ANGULAR_DETENIENDO);
        EstEstDin.Ang.SetSuma(m_pBicho.GetAngulo(), EstEstDin.VelAng);

        GlobalMembers.SetVector(ref EstEstDin.VecVel, 0.0f, 0.0f);

        if (m_uNumImpulsos > 0) {
            DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);
        }

        if (m_bInercias) {
            GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, FACTOR_INERCIA);
        }

        EstEstDin.Posicion.x = m_pBicho.GetPos().x + EstEstDin.VecVel.x * m_fFactorFrenadaChoque;
        EstEstDin.Posicion.y = m_pBicho.GetPos().y + EstEstDin.VecVel.y * m_fFactorFrenadaChoque;
        EstEstDin.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.GetPos(), EstEstDin.Posicion, m_pBicho.GetSector());
        EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura(EstEstDin.Posicion);
    }

    /// <summary>
    /// Key-controlled step. The steering and throttle flags set by the key handlers during the last
    /// frame decide turning and thrust, and the position is added onto the seeded candidate, so a
    /// sideways shuffle from Run is kept.
    /// </summary>
    private void CalculaEstadoEstaticoDinamicoKeyControlled(TEstadoEstaticoDinamico EstEstDin) {
        if (m_bRunGiradoTeclas) {
            // Angular speed moves toward the signed desired value by m_AcelAngMax per Run and
            // snaps once within 0.3 degrees.
            if (m_VelAngActual.GetDistancia(m_VelAngDeseada).EsMayorQue(TAngulo.MakeAnguloGrados(0.30f))) {
                if (m_VelAngActual.SentidoPositivoMasCercano(m_VelAngDeseada)) {
                    EstEstDin.VelAng.SetSuma(m_VelAngActual, m_AcelAngMax);
                } else {
                    EstEstDin.VelAng.SetResta(m_VelAngActual, m_AcelAngMax);
                }
            } else {
                EstEstDin.VelAng.CopyFrom(m_VelAngDeseada);
            }
        } else {
            // With no steering key, the angular speed decays by 0.70 per Run, for example 3, 2.1,
            // 1.47.
            EstEstDin.VelAng = TAngulo.MakeAnguloGrados(EstEstDin.VelAng.GetGrados() * FACTOR_INERCIA_ANGULAR);
        }

        EstEstDin.Ang.SetSuma(m_pBicho.GetAngulo(), EstEstDin.VelAng);

        // Thrust adds m_fAcelMax along the heading, reversed for a negative key speed, to the
        // committed velocity. The result is capped at the key speed and projected on the heading,
        // which removes sideways drift. Example: from rest with acceleration 1 and key speed 4,
        // speeds go 1, 2, 3, 4, then stay at 4.
        if (m_bRunAceleradoTeclas) {
            TVector2 vAceleracion = new TVector2();
            m_pBicho.GetAngulo().SinCos(out float fSin, out float fCos);
            vAceleracion.x = fCos * m_fAcelMax;
            vAceleracion.y = fSin * m_fAcelMax;

            if (GetVelDeseadaTeclas() < 0.0f) {
                vAceleracion.x *= -1.0f;
                vAceleracion.y *= -1.0f;
            }

            TVector2 vActualDeseada = new TVector2();
            GlobalMembers.AddVector(ref vActualDeseada, m_VecVelocidad, vAceleracion);

            float mod = GlobalMembers.ModVector(vActualDeseada);

            if (mod > Mathf.Abs(GetVelDeseadaTeclas())) {
                GlobalMembers.ScaleVector(ref vActualDeseada, vActualDeseada, Mathf.Abs(GetVelDeseadaTeclas()) / mod);
            }

            float mod_recorte = 0.0f;
            m_pBicho.GetAngulo().SinCos(out fSin, out fCos);
            Geometry.geom2d_project_point_on_line(vActualDeseada.x, vActualDeseada.y, Vector2.zero.x, Vector2.zero.y, fCos, fSin, ref mod_recorte);

            EstEstDin.VecVel.x = fCos * mod_recorte;
            EstEstDin.VecVel.y = fSin * mod_recorte;
        } else {
            // Without thrust the candidate speed halves each Run, for example 4, 2, 1.
            GlobalMembers.ScaleVector(ref EstEstDin.VecVel, EstEstDin.VecVel, 0.5f);
        }

        if (m_uNumImpulsos > 0) {
            DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);
        }

        if (m_bInercias) {
            GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, FACTOR_INERCIA);
        }

        EstEstDin.Posicion.x = EstEstDin.Posicion.x + EstEstDin.VecVel.x * m_fFactorFrenadaChoque;
        EstEstDin.Posicion.y = EstEstDin.Posicion.y + EstEstDin.VecVel.y * m_fFactorFrenadaChoque;
        EstEstDin.pSector = EstEstDin.pSector.GetMapa().FindSectorDirec(m_pBicho.GetPos(), EstEstDin.Posicion, m_pBicho.GetSector());
        EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura(EstEstDin.Posicion);
    }

    /// <summary>
    /// Impulse-only step. Unlike the other routines, the step is not multiplied by the braking
    /// factor.
    /// </summary>
    private void CalculaDesplazamientoSoloImpulsos(TEstadoEstaticoDinamico EstEstDin) {
        DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);

        if (m_bInercias) {
            GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, FACTOR_INERCIA);
        }

        EstEstDin.Posicion.x = m_pBicho.GetPos().x + EstEstDin.VecVel.x;
        EstEstDin.Posicion.y = m_pBicho.GetPos().y + EstEstDin.VecVel.y;
        EstEstDin.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.GetPos(), EstEstDin.Posicion, m_pBicho.GetSector());
        EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura(EstEstDin.Posicion);
    }

    /// <summary>
    /// Dispatches on the internal state; states without a case leave the candidate at its seeded
    /// pose.
    /// </summary>
    protected virtual void CalculaNuevoEstadoEstaticoDinamico(TEstadoEstaticoDinamico EstEstDin) {
        switch ((TEstadoInterno)m_uEstado) {
            case TEstadoInterno.STIN_ENCARANDO_NAVEGAR:
                // The desired heading and reverse flag are recomputed every Run as the hull moves,
                // here with a 120-degree reverse threshold instead of the 90 used by Goto.
                ActualizaAnguloDeseadoSegunDestino(TAngulo.MakeAnguloGrados(120.0f));
                CalculaGiro(EstEstDin);
                CalculaDesplazamiento(EstEstDin);
                break;
            case TEstadoInterno.STIN_ENCARANDO_LENTAMENTE:
                ActualizaAnguloDeseadoSegunDestino(TAngulo.c_90_Ang);
                CalculaGiro(EstEstDin);
                CalculaDesplazamientoLentamente(EstEstDin);
                break;
            // m_AngDeseado is not updated here; CalculaGiroAlabeo steers from m_Destino directly.
            case TEstadoInterno.STIN_NAVEGANDO:
                CalculaGiroAlabeo(EstEstDin);
                CalculaDesplazamiento(EstEstDin);
                break;
            case TEstadoInterno.STIN_GIRANDO:
                CalculaGiro(EstEstDin);
                break;
            case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
                CalculaDesplazamientoSoloImpulsos(EstEstDin);
                m_bInercias = true;
                break;
            case TEstadoInterno.STIN_DETENIENDO:
                CalculaDesplazamientoDeteniendose(EstEstDin);
                break;
            case TEstadoInterno.STIN_KEYCONTROLLED:
                CalculaEstadoEstaticoDinamicoKeyControlled(EstEstDin);
                break;
            default:break;
        }
    }

    /// <summary>
    /// A wall can be crossed only when the sector beyond it passes the water-sector test and
    /// TraceLineMove succeeds between the two sector centroids.
    /// </summary>
    protected override bool ParedAtravesable(TPared pPared) {
        TSector pSectorOrigen = pPared.GetOtroSector();
        TSector pSectorDestino = null;    // Es una variable inservible. Me sirve para que lancen la llamada a la función "geom_test_segment_hits_some_wall"

        bool Ret = CondicionesValidezSectoresLanchaMotora(pSectorOrigen) &&
            m_EstadoEstaticoDinamico.pSector.GetMapa().TraceLineMove(
                m_EstadoEstaticoDinamico.pSector.GetCentroide(),
                pSectorOrigen.GetCentroide(),
                m_EstadoEstaticoDinamico.pSector,
                1.0f,
                1.0f, ref
                pSectorDestino);
        return Ret;
    }

    /// <summary>
    /// Resets the impulse count, the summed impulse and the torque.
    /// </summary>
    protected override void LimpiaImpulsos() {
        m_uNumImpulsos = 0;
        GlobalMembers.SetVector(ref m_Impulso, 0.0f, 0.0f);
        m_Torque = TAngulo.c_ZeroAng;
    }

    /// <summary>
    /// Reset values for Init and for loading. Braking factors of 1 make the first division in Run
    /// leave the velocity unchanged, and the desired angular speed starts at 3 degrees per Run.
    /// </summary>
    private void BorraVars() {
        m_uEstadoPausa = (uint)TEstadoInterno.STIN_SIN_HACER_NADA;
        m_fMaxSubida = 1.0f;
        m_fMaxBajada = 1.0f;
        m_fVelDeseada = 0.0f;
        m_bInercias = false;
        m_fVelTeclasNormal = 0.0f;
        m_fVelTeclasTurbo = 0.0f;
        m_bTeclaTurbo = false;
        m_bControlableTeclas = false;
        m_bMovimientoSinAvance = false;
        m_iLadoMovimientoSinAvance = 0; // 1 si el giro es a la derecha, -1 si es a la izquierda
        m_bIniciativaMovimientoTeclas = false;
        m_bIniciativaMovimientoTeclasTurbo = false;
        m_bRunAceleradoTeclas = false;
        m_bRunGiradoTeclas = false;
        m_bMarchaAtras = false;
        m_bFalloPorChoqueConBicho = false;
        m_pSectorAutotransfer = null;
        m_bPuedeAutotransferirse = true;
        m_fFactorFrenadaChoque = 1.0f;
        m_fFactorFrenadaChoqueAnterior = 1.0f;
        m_AngDeseado = TAngulo.c_ZeroAng;
        m_VelAngActual = TAngulo.c_ZeroAng;
        LimpiaImpulsos();
        SetVelGiro(TAngulo.MakeAnguloGrados(3.0f));
        GlobalMembers.SetVector(ref m_AntiguoImpulso, 0.0f, 0.0f);
        GlobalMembers.SetVector(ref m_Destino, 0.0f, 0.0f, 0.0f);
        GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
        GlobalMembers.SetVector(ref m_OrigenGoto, 0.0f, 0.0f, 0.0f);
        BorraEstadoEstaticoDinamico(m_EstadoEstaticoDinamico);
        BorraEstadoEstaticoDinamico(m_AntiguoEstEstDin);
    }

    private void LiberaVars() {
    }

    /// <summary>
    /// Shared predicate for legal water sectors, used by the legality checks and by the delegate
    /// set in Init and MiSav; a null sector returns false.
    /// </summary>
    private static bool CondicionesValidezSectoresLanchaMotora(TSector pSector) {
        return (pSector != null &&
            pSector.EsTransitable() &&
            pSector.EsTerrenoAcuatico() &&
            !pSector.EstaFueraDelMapa() &&
            !pSector.EsProximamenteIntransitable());
    }
}
