/*
 * Runs three tick-driven behaviours of CAlemanScript as state machines: an artillery operator
 * returning to its cannon, an operator working a static weapon, and a walk through a set of
 * interesting points. The state entries PonEnEstado_In_ConductorArmaEstatica and
 * PonEnEstado_In_AlemanIrPuntos first call AlSalirDelEstado. If that does not return ASR_NORMAL,
 * they record the wanted state and call EjecutaEstadoIntermedio instead of entering. A
 * PonEnSubEstado_ method runs the current substate's exit handler, stops m_pGMov, sets the
 * substate and issues its one-time action. The matching Run_ method then calls one SubRun_ per
 * tick unless the vigilance test takes over first. Timers and target fields are members shared
 * across these calls, and the weapon is steered only by messages sent to m_pBichoCanonDeArtillero.
 */
using UnityEngine;
public partial class CAlemanScript : CCompor {
    /// <summary>
    /// Stops any walk before entering, so that m_pGMov does not keep moving the body once it is
    /// inside m_pBichoCanonDeArtillero. Entrar is called without checking the result, and the next
    /// Run tick moves on to the turning stage regardless.
    /// </summary>
    void PonEnSubEstado_In_ArtilleroVolviendoACanon_EntrandoEnCanon() {
        AlSalirDelSubEstadoActual_In_ArtilleroVolviendoACanon(TSubEstadoIndep.SSTI_AVC_ARTILLERO_ENTRANDO_EN_CANON);
        m_pGMov.Para();

        SetSubEstadoIn(TSubEstadoIndep.SSTI_AVC_ARTILLERO_ENTRANDO_EN_CANON);
        m_pBicho.GetUsaHab().Entrar(m_pBichoCanonDeArtillero, false);
    }
    /// <summary>
    /// A true result from TestSucedeAlgoEnVigilancia skips the substate tick for this frame. The
    /// stages chain one per tick: YendoACanon, then EntrandoEnCanon, then GirandoCanon, which ends
    /// this state.
    /// </summary>
    void Run_In_ArtilleroVolviendoACanon() {
        if (TestSucedeAlgoEnVigilancia(true))
            return;

        switch (m_SubEstadoIn) {
            case TSubEstadoIndep.SSTI_AVC_ARTILLERO_YENDO_A_CANON: SubRun_In_ArtilleroVolviendoACanon_YendoACanon(); break;
            case TSubEstadoIndep.SSTI_AVC_ARTILLERO_GIRANDO_CANON: SubRun_In_ArtilleroVolviendoACanon_GirandoCanon(); break;
            case TSubEstadoIndep.SSTI_AVC_ARTILLERO_ENTRANDO_EN_CANON: SubRun_In_ArtilleroVolviendoACanon_EntrandoEnCanon(); break;
       }

    }
    /// <summary>
    /// Failure to reach the cannon abandons the return and goes to
    /// PonEnEstado_Sc_EsperandoParaContinuar. Executing and paused movement both just wait for a
    /// later tick.
    /// </summary>
    void SubRun_In_ArtilleroVolviendoACanon_YendoACanon() {
        switch (m_pGMov.GetEstado()) {
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO: PonEnEstado_Sc_EsperandoParaContinuar(); break;
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                PonEnSubEstado_In_ArtilleroVolviendoACanon_EntrandoEnCanon();
                break;
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                break;
            default: break;
       }
    }


    /// <summary>
    /// Sends the turn to m_AnguloInicialCanonDeArtillero and leaves for ArtilleroEstandoEnCanon in
    /// the same call, without waiting for the cannon to finish turning.
    /// </summary>
    void SubRun_In_ArtilleroVolviendoACanon_GirandoCanon() {
        TMsgPilotoGira msg = new TMsgPilotoGira();
        msg.angAngulo.Set(m_AnguloInicialCanonDeArtillero);
        m_pBichoCanonDeArtillero.RecibeMensaje((int)TMensaje.MSG_COPILOTO_GIRA_CANION, msg);
        PonEnEstado_In_ArtilleroEstandoEnCanon();
    }

    void SubRun_In_ArtilleroVolviendoACanon_EntrandoEnCanon() {
        PonEnSubEstado_In_ArtilleroVolviendoACanon_GirandoCanon();
    }



    /// <summary>
    /// Returns true only when the body is in no habitaculo at all. Any other outcome of
    /// GetBichoHabitaculoEnElQueEsta counts as already at the cannon.
    /// </summary>
    bool TestArtilleroNecesitaVolverAlCanon() {
        // Se podrían hacer otros test también.

        bool bRet = false;

        if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null) {
            bRet = true;
        }


        return bRet;
    }

    /// <summary>
    /// Of all the listed substates, only DISPARANDO has an exit action. It undoes the
    /// SetDisparando(true) made on entry, so any transition out of firing clears the flag in
    /// m_pSentidos.
    /// </summary>
    void AlSalirDelSubEstadoActual_In_ConductorArmaEstatica(TSubEstadoIndep SubEstadoProximo) {
        switch (m_SubEstadoIn) {
            case TSubEstadoIndep.SSTI_CAE_DISPARANDO:
                // Por si acaso marcamos el flag nosotros también cuando salimos.
                m_pSentidos.SetDisparando(false);
                break;
            case TSubEstadoIndep.SSTI_NULO: break;

            case TSubEstadoIndep.SSTI_CAE_YENDO_A_ARMA:
                break;

            case TSubEstadoIndep.SSTI_CAE_HACIENDO_NADA:
                break;

            case TSubEstadoIndep.SSTI_CAE_ENCARANDO_ENEMIGO:
                break;

            case TSubEstadoIndep.SSTI_CAE_ESPERANDO_TRAS_DISPARO:
                break;

            case TSubEstadoIndep.SSTI_CAE_BUSCANDO_ENEMIGO:
                break;

            case TSubEstadoIndep.SSTI_CAE_GIRANDO_HACIA_ANGULO_INICIAL:
                break;
            
            case TSubEstadoIndep.SSTI_CAE_GIRANDO_HACIA_SONIDO:                
                break;
        }
    }

    /// <summary>
    /// Stores the target global and independent state in m_EstadoGlRes and m_EstadoInRes, and keeps
    /// DescPos in the member through CopyFrom rather than holding the caller's object.
    /// </summary>
    void AplazaEstado_In_ConductorArmaEstatica(TAlSaRet AlSaRet, TDescriptorPosicion DescPos) {
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_CONDUCTOR_ARMA_ESTATICA;
        // Sólo usaremos esta variable miembro. Cuerpo e información que pueden estar en
        // gestores sobre los que no tenemos control sobre su ciclo de vida.
        m_DescPos_Orientar_In_CAE.CopyFrom(DescPos);
        EjecutaEstadoIntermedio(AlSaRet);
    }

    /// <summary>
    /// DP_NULL runs before the ASR_NORMAL check, so both the deferred path and the direct path work
    /// from the reset position. The orientation choice below then reads that reset member.
    /// </summary>
    void PonEnEstado_In_ConductorArmaEstatica() {
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
        m_DescPos_Orientar_In_CAE.DP_NULL();

        if (AlSaRet != TAlSaRet.ASR_NORMAL) {
            // Passes the member itself, so the CopyFrom inside AplazaEstado copies the member onto
            // itself.
            AplazaEstado_In_ConductorArmaEstatica(AlSaRet, m_DescPos_Orientar_In_CAE);
            return;
        }

        SetEstadoIn(TEstadoIndep.STI_CONDUCTOR_ARMA_ESTATICA, TSubEstadoIndep.SSTI_NULO);

        // Si no estamos en el arma, lo primero que haremos será ir a ella.

        if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null) {
            PonEnSubEstado_In_ConductorArmaEstatica_YendoAArma();
        } else {
            if (m_DescPos_Orientar_In_CAE.pSector != null) {
                PonEnSubEstado_In_ConductorArmaEstatica_GirandoHaciaSonido(m_DescPos_Orientar_In_CAE.Posicion);
            } else {
                PonEnSubEstado_In_ConductorArmaEstatica_GirandoHaciaAnguloInicial();
            }
        }
    }

    /// <summary>
    /// When the state is deferred, DescPos goes straight to AplazaEstado, which copies it.
    /// Otherwise it is copied only after AlSalirDelEstado has returned ASR_NORMAL.
    /// </summary>
    void PonEnEstado_In_ConductorArmaEstatica(TDescriptorPosicion DescPos) {
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);

        if (AlSaRet != TAlSaRet.ASR_NORMAL) {
            AplazaEstado_In_ConductorArmaEstatica(AlSaRet, DescPos);
            return;
        }
        m_DescPos_Orientar_In_CAE.CopyFrom(DescPos);

        SetEstadoIn(TEstadoIndep.STI_CONDUCTOR_ARMA_ESTATICA, TSubEstadoIndep.SSTI_NULO);

        // Si no estamos en el arma, lo primero que haremos será ir a ella.
        if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null) {
            PonEnSubEstado_In_ConductorArmaEstatica_YendoAArma();
        } else {
            // Reads the member, which holds a copy of DescPos, so the orientation comes from the
            // position passed in.
            if (m_DescPos_Orientar_In_CAE.pSector != null) {
                PonEnSubEstado_In_ConductorArmaEstatica_GirandoHaciaSonido(m_DescPos_Orientar_In_CAE.Posicion);
            } else {
                PonEnSubEstado_In_ConductorArmaEstatica_GirandoHaciaAnguloInicial();
            }
        }
    }

    /// <summary>
    /// When TestPuedeSalirDelSitio allows it, the body walks to m_pBichoCanonDeArtillero and
    /// SubRun_..._YendoAArma waits for the walk. Otherwise it enters on the spot and switches
    /// straight to a turning substate in this same call, so YENDO_A_ARMA is left again immediately.
    /// </summary>
    void PonEnSubEstado_In_ConductorArmaEstatica_YendoAArma() {
        AlSalirDelSubEstadoActual_In_ConductorArmaEstatica(TSubEstadoIndep.SSTI_CAE_YENDO_A_ARMA);
        m_pGMov.Para();

        SetSubEstadoIn(TSubEstadoIndep.SSTI_CAE_YENDO_A_ARMA);

        if (TestPuedeSalirDelSitio()) {
            m_pGMov.VeABicho(m_pBichoCanonDeArtillero, VEL_SIGUE_RAPIDO, true, m_pBicho.GetGEL().GetEstadoLogico(), TTipoMovilidad.TMOV_ALEMAN, 1, TTipoUso.USO_VEHICULO);
        } else {
            m_pBicho.GetUsaHab().Entrar(m_pBichoCanonDeArtillero, false); // No hay necesidad de comprobar si tiene éxito el aleman a la hora de entrar.
            if (m_DescPos_Orientar_In_CAE.pSector != null) {
                PonEnSubEstado_In_ConductorArmaEstatica_GirandoHaciaSonido(m_DescPos_Orientar_In_CAE.Posicion);
            } else {
                PonEnSubEstado_In_ConductorArmaEstatica_GirandoHaciaAnguloInicial();
            }
        }
    }

    void PonEnSubEstado_In_ConductorArmaEstatica_HaciendoNada() {
        AlSalirDelSubEstadoActual_In_ConductorArmaEstatica(TSubEstadoIndep.SSTI_CAE_HACIENDO_NADA);
        m_pGMov.Para();

        SetSubEstadoIn(TSubEstadoIndep.SSTI_CAE_HACIENDO_NADA);
    }

    /// <summary>
    /// GirarArmaEstaticaAPosicion sets m_bConductorArmaEstatica_EstaEncaradaATarget. The next
    /// EncarandoEnemigo tick reads that flag to decide between firing and searching.
    /// </summary>
    void PonEnSubEstado_In_ConductorArmaEstatica_EncarandoEnemigo() {
        AlSalirDelSubEstadoActual_In_ConductorArmaEstatica(TSubEstadoIndep.SSTI_CAE_ENCARANDO_ENEMIGO);
        m_pGMov.Para();

        SetSubEstadoIn(TSubEstadoIndep.SSTI_CAE_ENCARANDO_ENEMIGO);

        GirarArmaEstaticaAPosicion(m_TargetVisto_In_CAE.GetDescPos().Posicion);
    }

    /// <summary>
    /// The fire message needs a target seen this tick. Without one, the switch to BuscandoEnemigo
    /// runs the exit handler, which clears the firing flag set just above.
    /// </summary>
    void PonEnSubEstado_In_ConductorArmaEstatica_Disparando() {
        AlSalirDelSubEstadoActual_In_ConductorArmaEstatica(TSubEstadoIndep.SSTI_CAE_DISPARANDO);
        m_pGMov.Para();

        SetSubEstadoIn(TSubEstadoIndep.SSTI_CAE_DISPARANDO);

        m_pSentidos.SetDisparando(true);

        if (m_TargetVisto_In_CAE.Asignado()) {
            m_pBichoCanonDeArtillero.RecibeMensaje((int)TMensaje.MSG_COPILOTO_DISPARA_PUNTO, m_TargetVisto_In_CAE.GetDescPos().Posicion);
        } else {
            PonEnSubEstado_In_ConductorArmaEstatica_BuscandoEnemigo();
        }
    }

    /// <summary>
    /// The timer is counted down once per tick by the SubRun. With a value of 3, ticks see 3, 2 and
    /// 1 and decrement, and the fourth tick sees 0 and transitions, so the wait lasts value plus
    /// one ticks.
    /// </summary>
    void PonEnSubEstado_In_ConductorArmaEstatica_EsperandoTrasDisparo() {
        AlSalirDelSubEstadoActual_In_ConductorArmaEstatica(TSubEstadoIndep.SSTI_CAE_ESPERANDO_TRAS_DISPARO);
        m_pGMov.Para();

        SetSubEstadoIn(TSubEstadoIndep.SSTI_CAE_ESPERANDO_TRAS_DISPARO);
        m_nTimer_In_ConductorArmaEstatica = TIEMPO_ESPERANDO_TRAS_DISPARO;
    }

    /// <summary>
    /// Counts down like the other CAE timers. When the timer reaches zero, the SubRun may report a
    /// lost target and then returns the weapon to its initial angle.
    /// </summary>
    void PonEnSubEstado_In_ConductorArmaEstatica_BuscandoEnemigo() {
        AlSalirDelSubEstadoActual_In_ConductorArmaEstatica(TSubEstadoIndep.SSTI_CAE_BUSCANDO_ENEMIGO);
        m_pGMov.Para();

        SetSubEstadoIn(TSubEstadoIndep.SSTI_CAE_BUSCANDO_ENEMIGO);
        
        m_nTimer_In_ConductorArmaEstatica = TIEMPO_BUSCANDO_ENEMIGO;
    }

    /// <summary>
    /// Only issues the turn. The next SubRun tick moves to HaciendoNada without waiting for the
    /// cannon to finish turning.
    /// </summary>
    void PonEnSubEstado_In_ConductorArmaEstatica_GirandoHaciaAnguloInicial() {
        AlSalirDelSubEstadoActual_In_ConductorArmaEstatica(TSubEstadoIndep.SSTI_CAE_GIRANDO_HACIA_ANGULO_INICIAL);
        m_pGMov.Para();

        SetSubEstadoIn(TSubEstadoIndep.SSTI_CAE_GIRANDO_HACIA_ANGULO_INICIAL);

        TMsgPilotoGira msg = new TMsgPilotoGira();
        msg.angAngulo.Set(m_AnguloInicialCanonDeArtillero);
        m_pBichoCanonDeArtillero.RecibeMensaje((int)TMensaje.MSG_COPILOTO_GIRA_CANION, msg);            
    }

    /// <summary>
    /// Builds the heading on the x and y plane from the body's position to v3PosDest and compares
    /// it with the body's angle. The turn is sent only beyond the margin, but the timer is reset
    /// either way, so each new sound restarts the wait before searching. Unlike
    /// GirarArmaEstaticaAPosicion, it leaves m_bConductorArmaEstatica_EstaEncaradaATarget
    /// unchanged.
    /// </summary>
    void PonEnSubEstado_In_ConductorArmaEstatica_GirandoHaciaSonido(TVector3 v3PosDest) {
        AlSalirDelSubEstadoActual_In_ConductorArmaEstatica(TSubEstadoIndep.SSTI_CAE_GIRANDO_HACIA_SONIDO);
        m_pGMov.Para();

        SetSubEstadoIn(TSubEstadoIndep.SSTI_CAE_GIRANDO_HACIA_SONIDO);

        TVector3 v3Difer = new TVector3();
        GlobalMembers.SubVector(ref v3Difer, v3PosDest, m_pBicho.GetPos());
        TMsgPilotoGira msg = new TMsgPilotoGira();
        msg.angAngulo.SetFromVector(v3Difer.x, v3Difer.y);

        TAngulo angDif = msg.angAngulo.GetDistancia(m_pBicho.GetAngulo());
        if (angDif.EsMayorQue(TAngulo.MakeAnguloGrados(ANGULO_MARGEN_ENCARAR_ARMA_ESTATICA_DEG))) { // 5 grados de margen de error.
            m_pBichoCanonDeArtillero.RecibeMensaje((int)TMensaje.MSG_COPILOTO_GIRA_CANION, msg);
        }
        m_nTimer_In_ConductorArmaEstatica = TIEMPO_GIRANDO_HACIA_SONIDO;
    }

    /// <summary>
    /// Handles at most one interest event per call, taken with GetEventoInteres(true). It returns
    /// true only when control passes to another mode: firing at an ally out of the weapon's reach,
    /// or an undefined sighting. Sighting an ally, tackling it and reacting to sounds otherwise
    /// keep this state and return false.
    /// </summary>
    bool TestSucedeAlgoEnVigilancia_In_ConductorArmaEstatica() {
        // While m_pDisparador is executing, ally sightings below are ignored and no target is
        // recorded.
        bool bDispSonido = m_pDisparador.EstaEjecutando();
        bool bRet = false;

        // Cleared on every tick, so m_TargetVisto_In_CAE is assigned only when an ally is seen in
        // this very call. m_LastTargetVisto_In_CAE keeps the most recent one across ticks.
        m_TargetVisto_In_CAE.Clear();

        if (m_pSentidos.TestHayEventoInteres()) {
            CASSentidos.TSensacion Sensacion = m_pSentidos.GetEventoInteres(true);
            switch (Sensacion.Evento) {
            case CASSentidos.TEvento.EV_OIR_ALARMA:
            case CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE:
            case CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO:
            case CASSentidos.TEvento.EV_VEB_ALEMAN_ATONTADO_O_ATADO_Y_AMORDAZADO:
            case CASSentidos.TEvento.EV_VEB_TIO_EN_PELOTAS:
            case CASSentidos.TEvento.EV_OIR_GOLPE_EN_PARED:
            case CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE_VISTO:
            case CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO_VISTO:
            case CASSentidos.TEvento.EV_MIRA_LA_TRAMPA_FOSO:
            case CASSentidos.TEvento.EV_VEB_CHIVATAZO:
            case CASSentidos.TEvento.EV_VEB_PISADA:
            case CASSentidos.TEvento.EV_OIR_MUERTO_VISTO:
            case CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO:
            case CASSentidos.TEvento.EV_IR_TELEFONO:
            case CASSentidos.TEvento.EV_OIR_SENUELO:
            case CASSentidos.TEvento.EV_VEB_MISIONERO:
            case CASSentidos.TEvento.EV_VEB_NINO:
                break;

            case CASSentidos.TEvento.EV_VEB_DETENIDO:
                // Runs right after the clear above, so the comparison uses the last target seen.
                if (Sensacion.TargetVisto.GetBichoAunqueSeaDummy() == m_LastTargetVisto_In_CAE.GetBichoAunqueSeaDummy()) {
                    QuitaPegote();
                    VuelveAlScriptSiHay();
                }
                break;

            case CASSentidos.TEvento.EV_VEB_ALIADO:
            case CASSentidos.TEvento.EV_COL_ALIADO:
            case CASSentidos.TEvento.EV_VEB_HAB_ALIADO:
                // Dead or dying bodies are skipped, so they never become a target.
                if (!Sensacion.TargetVisto.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo() && !bDispSonido) {
                    m_TargetVisto_In_CAE.Asigna(Sensacion.TargetVisto);
                    m_LastTargetVisto_In_CAE.Asigna(Sensacion.TargetVisto);

                    // For an in-range target, only idle, searching and turning substates switch to
                    // EncarandoEnemigo. Encarando, Disparando and EsperandoTrasDisparo keep their
                    // own cycle, and walking to the weapon is left alone.
                    switch (TestTargetATiroDeArmaEstatica(m_TargetVisto_In_CAE.GetBicho())) {
                        case ETARGET_A_TIRO.T_OBJETIVO_EN_RANGO:
                            switch (m_SubEstadoIn) {
                                // SI ya está yendo al arma NO VOY A DAR UN TIMEOUT DESPUES DE Q LLEGUE PORQUE EL ENEMIGO HA DEJADO DE VERSE.
                                case TSubEstadoIndep.SSTI_CAE_YENDO_A_ARMA: break;

                                case TSubEstadoIndep.SSTI_CAE_HACIENDO_NADA:
                                case TSubEstadoIndep.SSTI_CAE_BUSCANDO_ENEMIGO:
                                case TSubEstadoIndep.SSTI_CAE_GIRANDO_HACIA_ANGULO_INICIAL:
                                case TSubEstadoIndep.SSTI_CAE_GIRANDO_HACIA_SONIDO:
                                    PonEnSubEstado_In_ConductorArmaEstatica_EncarandoEnemigo();
                                    m_pVigilador.FijaVistaEnTarget(Sensacion.TargetVisto, 146);
                                    break;
                            }
                            break;

                        // This branch covers a target that is too close, outside the weapon's
                        // angular range, or null (T_NULO). The cannon is stopped unless the body
                        // is still walking to it, control passes to DisparandoTarget, and the body
                        // is turned to face the target on the x and y plane.
                        default:
                            if (m_SubEstadoIn != TSubEstadoIndep.SSTI_CAE_YENDO_A_ARMA) {
                                m_pBichoCanonDeArtillero.RecibeMensaje((int)TMensaje.MSG_COPILOTO_PARA_CANION, null);
                            }
                            PonEnModo_Independiente_DisparandoTarget(Sensacion.TargetVisto);

                            m_pVigilador.SetCabezaLibre();

                            TAngulo ang = new TAngulo();
                            ang.SetFromVector(Sensacion.TargetVisto.GetDescPos().Posicion.x - m_pBicho.GetpDescPos().Posicion.x,
                                              Sensacion.TargetVisto.GetDescPos().Posicion.y - m_pBicho.GetpDescPos().Posicion.y);
                            m_pBicho.SetAngulo(ang);
                            bRet = true;
                            break;
                    }
                }
                break;
            // Explosions take their position from SonLog, while the sounds below use
            // Sensacion.DescPos. Both are ignored while walking to the weapon or when
            // m_bConductorArmaEstatica_AtiendeSonidos is false.
            case CASSentidos.TEvento.EV_OIR_EXPLOSION:
                if (m_bConductorArmaEstatica_AtiendeSonidos && m_SubEstadoIn != TSubEstadoIndep.SSTI_CAE_YENDO_A_ARMA) {
                    PonEnSubEstado_In_ConductorArmaEstatica_GirandoHaciaSonido(Sensacion.SonLog.DescPos.Posicion);
                }
                break;

            case CASSentidos.TEvento.EV_OIR_DISPARO:
            case CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA:
            case CASSentidos.TEvento.EV_OIR_CAER_CUERPO:
                if (m_bConductorArmaEstatica_AtiendeSonidos && m_SubEstadoIn != TSubEstadoIndep.SSTI_CAE_YENDO_A_ARMA) {
                    PonEnSubEstado_In_ConductorArmaEstatica_GirandoHaciaSonido(Sensacion.DescPos.Posicion);
                }
                break;
            // The target was cleared at the top of this call, so for these events Run finds
            // nothing to turn towards.
            case CASSentidos.TEvento.EV_VEB_INDEFINIDO:
            case CASSentidos.TEvento.EV_VED_INDEFINIDO:
                PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_ENEMIGO_FACIL, Sensacion.TargetVisto);
                bRet = true;
                break;
            default: break;
        }
        }

        return bRet;
    }
    /// <summary>
    /// After a true test, the weapon turns only in the out-of-reach ally case, since only that case
    /// leaves a target assigned. The substate tick is then skipped for this frame.
    /// </summary>
    void Run_In_ConductorArmaEstatica() {
        if (TestSucedeAlgoEnVigilancia_In_ConductorArmaEstatica()) {
            // Este if es para manejar correctamente los casos en los que le han retirado el arma y puede llegarse a nulls, porque se le retiró la
            // habitación.
            if (m_TargetVisto_In_CAE.Asignado() && m_pBicho.GetBichoHabitaculoEnElQueEsta() != null) {
                GirarArmaEstaticaAPosicion(m_TargetVisto_In_CAE.GetDescPos().Posicion);
            }
            return;
        }

        switch (m_SubEstadoIn) {
            case TSubEstadoIndep.SSTI_CAE_YENDO_A_ARMA:          SubRun_In_ConductorArmaEstatica_YendoAArma(); break;
            case TSubEstadoIndep.SSTI_CAE_HACIENDO_NADA:         SubRun_In_ConductorArmaEstatica_HaciendoNada(); break;
            case TSubEstadoIndep.SSTI_CAE_ENCARANDO_ENEMIGO:     SubRun_In_ConductorArmaEstatica_EncarandoEnemigo(); break;
            case TSubEstadoIndep.SSTI_CAE_DISPARANDO:            SubRun_In_ConductorArmaEstatica_Disparando(); break;
            case TSubEstadoIndep.SSTI_CAE_ESPERANDO_TRAS_DISPARO: SubRun_In_ConductorArmaEstatica_EsperandoTrasDisparo(); break;
            case TSubEstadoIndep.SSTI_CAE_BUSCANDO_ENEMIGO:      SubRun_In_ConductorArmaEstatica_BuscandoEnemigo(); break;
            case TSubEstadoIndep.SSTI_CAE_GIRANDO_HACIA_ANGULO_INICIAL: SubRun_In_ConductorArmaEstatica_GirandoHaciaAnguloInicial(); break;
            case TSubEstadoIndep.SSTI_CAE_GIRANDO_HACIA_SONIDO: SubRun_In_ConductorArmaEstatica_GirandoHaciaSonido(); break;
        }
    }

    /// <summary>
    /// Completion and failure both end in Entrar, unlike the artillery return, which gives up on
    /// failure. Orientation then follows the stored sound position when pSector is set, and the
    /// initial angle otherwise.
    /// </summary>
    void SubRun_In_ConductorArmaEstatica_YendoAArma() {
        switch (m_pGMov.GetEstado()) {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                break;
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                m_pBicho.GetUsaHab().Entrar(m_pBichoCanonDeArtillero, false); // No hay necesidad de comprobar si tiene éxito el aleman a la hora de entrar.
                if (m_DescPos_Orientar_In_CAE.pSector != null) {
                    PonEnSubEstado_In_ConductorArmaEstatica_GirandoHaciaSonido(m_DescPos_Orientar_In_CAE.Posicion);
                } else {
                    PonEnSubEstado_In_ConductorArmaEstatica_GirandoHaciaAnguloInicial();
                }
                break;
        }
    }

    /// <summary>
    /// Idle. Only TestSucedeAlgoEnVigilancia_In_ConductorArmaEstatica moves the body out of this
    /// substate.
    /// </summary>
    void SubRun_In_ConductorArmaEstatica_HaciendoNada() {  }

    /// <summary>
    /// With no target this tick, the substate stays as it is and has no timer. Example: entering
    /// with a target 30 degrees off sends a turn and clears the flag, so the next sighting goes to
    /// BuscandoEnemigo. A later sighting there re-enters Encarando and measures again, and once the
    /// angle is within the margin the body fires.
    /// </summary>
    void SubRun_In_ConductorArmaEstatica_EncarandoEnemigo() {
        if (m_TargetVisto_In_CAE.Asignado()) {
            EnfocaVistaAlTargetVistoCAE();
            if (m_bConductorArmaEstatica_EstaEncaradaATarget) {
                PonEnSubEstado_In_ConductorArmaEstatica_Disparando();
            } else {
                PonEnSubEstado_In_ConductorArmaEstatica_BuscandoEnemigo();
            }
        }
    }

    /// <summary>
    /// Firing lasts one tick. Entering EsperandoTrasDisparo runs the exit handler, which clears the
    /// firing flag.
    /// </summary>
    void SubRun_In_ConductorArmaEstatica_Disparando() {
        EnfocaVistaAlTargetVistoCAE();
        PonEnSubEstado_In_ConductorArmaEstatica_EsperandoTrasDisparo();
    }

    /// <summary>
    /// At zero, the next substate depends only on whether a target was seen in this same tick.
    /// </summary>
    void SubRun_In_ConductorArmaEstatica_EsperandoTrasDisparo() {
        EnfocaVistaAlTargetVistoCAE();
        
        if (m_nTimer_In_ConductorArmaEstatica == 0) {
            if (m_TargetVisto_In_CAE.Asignado()) {
                PonEnSubEstado_In_ConductorArmaEstatica_EncarandoEnemigo();
            } else {
                PonEnSubEstado_In_ConductorArmaEstatica_BuscandoEnemigo();
            }
        } else {
            m_nTimer_In_ConductorArmaEstatica--;
        }
    }

    /// <summary>
    /// If the wait ends with nothing seen this tick but a remembered target, the loss is reported
    /// once to the world's intendencia, and the remembered target is then cleared so the next
    /// timeout does not report it again.
    /// </summary>
    void SubRun_In_ConductorArmaEstatica_BuscandoEnemigo() {
        if (m_nTimer_In_ConductorArmaEstatica == 0) {
            if (!m_TargetVisto_In_CAE.Asignado() && m_LastTargetVisto_In_CAE.Asignado()) {
                var pIntendencia = Globals.g_pMundo.GetIntendencia();
                pIntendencia.EVI_PerdidoAliado(m_LastTargetVisto_In_CAE.GetBichoAunqueSeaDummy(), m_LastTargetVisto_In_CAE.GetDescPosBicho());
                m_LastTargetVisto_In_CAE.Clear();
            }
            PonEnSubEstado_In_ConductorArmaEstatica_GirandoHaciaAnguloInicial();

        } else {
            m_nTimer_In_ConductorArmaEstatica--;
        }
    }

    /// <summary>
    /// The turn was sent on entry, so this substate lasts one tick and then idles.
    /// </summary>
    void SubRun_In_ConductorArmaEstatica_GirandoHaciaAnguloInicial() {
        PonEnSubEstado_In_ConductorArmaEstatica_HaciendoNada(); // no tiene que pasar a ningún lado después de terminar de girar,,,
    }

    void SubRun_In_ConductorArmaEstatica_GirandoHaciaSonido() {
        // Timer para salir del estado.
        if (m_nTimer_In_ConductorArmaEstatica == 0) {
            PonEnSubEstado_In_ConductorArmaEstatica_BuscandoEnemigo();
        } else {
            m_nTimer_In_ConductorArmaEstatica--;
        }
    }

    /// <summary>
    /// Shares the heading and margin test with GirandoHaciaSonido. Here the result is also kept in
    /// m_bConductorArmaEstatica_EstaEncaradaATarget: false when a turn had to be sent, true when
    /// already within the margin.
    /// </summary>
    void GirarArmaEstaticaAPosicion(TVector3 v3PosDest) {
        TVector3 v3Difer = new TVector3();
        GlobalMembers.SubVector(ref v3Difer, v3PosDest, m_pBicho.GetPos());
        TMsgPilotoGira msg = new TMsgPilotoGira();
        msg.angAngulo.SetFromVector(v3Difer.x, v3Difer.y);

        TAngulo angDif = msg.angAngulo.GetDistancia(m_pBicho.GetAngulo());
        if (angDif.EsMayorQue(TAngulo.MakeAnguloGrados(ANGULO_MARGEN_ENCARAR_ARMA_ESTATICA_DEG))) { // 5 grados de margen de error.
            m_pBichoCanonDeArtillero.RecibeMensaje((int)TMensaje.MSG_COPILOTO_GIRA_CANION, msg);
            m_bConductorArmaEstatica_EstaEncaradaATarget = false;
        } else {
            m_bConductorArmaEstatica_EstaEncaradaATarget = true;
        }
    }

    /// <summary>
    /// There is nothing to leave in SSTI_NULO or while still walking to the weapon. In any other
    /// substate the body gets out on foot, at Angulo when bConAngulo is set.
    /// </summary>
    void ConductorArmaEstaticaSalDelArma(bool bConAngulo, TAngulo Angulo) {
        switch (m_SubEstadoIn) {
            case TSubEstadoIndep.SSTI_NULO: break;
            case TSubEstadoIndep.SSTI_CAE_YENDO_A_ARMA: break;
            default:
                if (bConAngulo) {
                    m_pBicho.GetUsaHab().SalirConAngulo(TTipoSalida.TS_DEPIE, Angulo, true);
                } else
                    m_pBicho.GetUsaHab().Salir(TTipoSalida.TS_DEPIE, true);
                break;
        }
    }
    /// <summary>
    /// c_ZeroAng is only a filler, since the angle is read only when bConAngulo is true.
    /// </summary>
    void ConductorArmaEstaticaSalDelArma(bool bConAngulo = false) {
        ConductorArmaEstaticaSalDelArma(bConAngulo, TAngulo.c_ZeroAng);
    }

    /// <summary>
    /// The order of checks matters: a target nearer than the squared-distance limit of 22500.0f is
    /// reported as too close even if it is also outside the angular range. Without a TInfoVehiculo,
    /// the angular check is skipped and the target counts as in range. A null target gives T_NULO.
    /// </summary>
    ETARGET_A_TIRO TestTargetATiroDeArmaEstatica(CBicho _pTarget) {
        ETARGET_A_TIRO TargetARetornar = ETARGET_A_TIRO.T_NULO;

        if (_pTarget != null) {
            if (Misc.Dist2DescPos(_pTarget.GetpDescPos(), m_pBichoCanonDeArtillero.GetpDescPos()) < 22500.0f) {
                TargetARetornar = ETARGET_A_TIRO.T_OBJETIVO_MAS_CERCA_DE_LA_DISTANCIA_MINIMA_DE_DISPARO;
            } else {
                TInfoVehiculo pInfoVehiculo = null;
                if (m_pBichoCanonDeArtillero != null && m_pBichoCanonDeArtillero.GetInfoEspecial() != null)
                    pInfoVehiculo = (TInfoVehiculo)m_pBichoCanonDeArtillero.GetInfoEspecial();
                if (pInfoVehiculo != null && pInfoVehiculo.EsPuntoEncaramientoValido(_pTarget.GetPos()) == false) {
                    TargetARetornar = ETARGET_A_TIRO.T_OBJETIVO_FUERA_DEL_RANGO_ANGULAR_DEL_ARMA;
                } else {
                    TargetARetornar = ETARGET_A_TIRO.T_OBJETIVO_EN_RANGO;
                }
            }
        }
        return TargetARetornar;
    }

    /// <summary>
    /// Returns whether a target was aimed at. It only turns the view and never sends a message to
    /// the weapon.
    /// </summary>
    bool EnfocaVistaAlTargetVistoCAE() {
        bool bRet = false;

        if (m_TargetVisto_In_CAE.Asignado()) {
            m_pVigilador.AproxVistaAPuntoSiempre(m_TargetVisto_In_CAE.GetDescPos(), 73); // No hay que poner la cara con precisión, pues estamos en vigilancia no en disparo táctico.
            bRet = true;
        }

        return bRet;
    }

    /// <summary>
    /// Clears m_bMovilidadPuntosInteresantes before SalDelSubEstado_AIP, on every substate exit.
    /// </summary>
    void AlSalirDelSubEstadoActual_In_AlemanIrPuntos(TSubEstadoIndep _tSiguienteSubEstado) {
        m_bMovilidadPuntosInteresantes = false;
        SalDelSubEstado_AIP(_tSiguienteSubEstado);
    }

    void AplazaEstado_In_AlemanIrPunto(TAlSaRet _AlSaRet) {
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_ALEMAN_IR_PUNTOS;
        EjecutaEstadoIntermedio(_AlSaRet);
    }

    /// <summary>
    /// A non-empty set is reset with End and Init(8) before searching again. When
    /// BuscaPuntosInteresantes finds nothing, the body returns to its script instead of entering
    /// the state.
    /// </summary>
    void PonEnEstado_In_BuscaPuntosInteresantesYRecorrelos() {
        bool bPuedeHacerlo = false;

        if (m_ConjuntoDestinosAIP.Cuenta() != 0) {
            m_ConjuntoDestinosAIP.End();
            m_ConjuntoDestinosAIP.Init(8);
        }
        if (BuscaPuntosInteresantes(m_pBicho, m_ConjuntoDestinosAIP)) {
            // tenemos que tomar esos puntos como "camino".
            m_bMovilidadPuntosInteresantes = true;
            PonEnEstado_In_AlemanIrPuntos();
            bPuedeHacerlo = true;
        }

        if (!bPuedeHacerlo) {
            VuelveAlScriptSiHay();
        }
    }

    /// <summary>
    /// The first substate is always the walk. PasaEstado_AIP gets false here and true for the later
    /// transitions.
    /// </summary>
    void PonEnEstado_In_AlemanIrPuntos() {
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);

        if (AlSaRet != TAlSaRet.ASR_NORMAL) {
            AplazaEstado_In_AlemanIrPunto(AlSaRet);
            return;
        }

        SetEstadoIn(TEstadoIndep.STI_ALEMAN_IR_PUNTOS, TSubEstadoIndep.SSTI_NULO);

        PasaEstado_AIP(TSubEstadoIndep.SSTI_AIP_YENDO_A_PUNTO, false);  // Se ejecuta primero siempre
    }


    void Run_In_AlemanIrPuntos() {
        if (TestSucedeAlgoEnVigilancia(true))
            return;

        switch (m_SubEstadoIn) {
            case TSubEstadoIndep.SSTI_AIP_YENDO_A_PUNTO: SubRun_In_AlemanIrPunto_YendoAPunto(); break;
            case TSubEstadoIndep.SSTI_AIP_MIRANDO_ALREDEDOR: SubRun_In_AlemanIrPunto_MirandoAlrededor(); break;
       }
    }

    /// <summary>
    /// Reaching a point and failing to reach it both lead to looking around. Any other movement
    /// state waits.
    /// </summary>
    void SubRun_In_AlemanIrPunto_YendoAPunto() {
        switch (m_pGMov.GetEstado()) {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO: break;
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                PasaEstado_AIP(TSubEstadoIndep.SSTI_AIP_MIRANDO_ALREDEDOR, true);
                break;
        }       
    }

    /// <summary>
    /// The nonzero guard keeps the counter at 0 instead of stepping below it. With a value of 2,
    /// the first tick leaves 1 and the second leaves 0 and transitions, so this wait lasts exactly
    /// its value, or one tick when it starts at 0. Leftover destinations restart the walk, and an
    /// empty set returns to the script.
    /// </summary>
    void SubRun_In_AlemanIrPunto_MirandoAlrededor() {
        if (m_uTimerAIP != 0)
            --m_uTimerAIP;

        if (m_uTimerAIP == 0) {
            if (m_ConjuntoDestinosAIP.Cuenta() != 0) {
                PasaEstado_AIP(TSubEstadoIndep.SSTI_AIP_YENDO_A_PUNTO, true);
            } else {
                VuelveAlScriptSiHay();
            }
	    }
    }


}
