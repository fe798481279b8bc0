/*
 * Runs a guard's per-tick behaviour for several states: a distraction, script steps that change
 * stance, wait as a ghost, face an angle, take post at a spot, play a named animation or walk back
 * to resume a script, and the reaction to a seen corpse. Most states use the same entry pattern. A
 * PonEnEstado method calls AlSalirDelEstado, and if that returns a non-default result, an
 * AplazaEstado method stores the wanted state and its arguments in the m_...Res and per-state
 * fields and runs the intermediate state first; otherwise it sets the state and starts movement, a
 * turn or an animation. Run methods are then called each tick: most return at once when the
 * vigilance test fires, otherwise they poll the movement manager, the watcher or their own timers
 * to change sub-state or move the script on. Sub-state entry methods call the state's
 * AlSalirDelSubEstadoActual cleanup before switching.
 */
using UnityEngine;

public partial class CAlemanScript : CCompor
{
    // Estado STI_DISTRAIDO
    void AplazaEstado_In_Distraido(TAlSaRet AlSaRet, CBicho pBicho)
    {
        // Records the distraction as the independent state to resume, keeps the creature that
        // caused it, and defers entry until the intermediate state picked by AlSalirDelEstado has
        // run.
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_DISTRAIDO;
        m_TargetVistoQueMeDistrae.Asigna(pBicho);
        EjecutaEstadoIntermedio(AlSaRet);
    }

    /// <summary>
    /// m_uEventosIDO holds a pending event (1: look at the point, 2: walk to it) that resets the
    /// sub-step m_uEstadoIDO; with no event, step 1 waits for the walk to end and step 2 counts
    /// m_uTimerIDO down before returning to the script.
    /// </summary>
    void Run_In_Distraido()
    {
        // When the vigilance test fires, the distracting creature, if any, is sent message 87 and
        // the rest of the distraction logic is skipped for this tick, though the flag reset at the
        // end still runs.
        if (TestSucedeAlgoEnVigilancia_Distraido(true))
        {
            if (m_TargetVistoQueMeDistrae.GetBichoAunqueSeaDummy() != null)
                m_TargetVistoQueMeDistrae.GetBichoAunqueSeaDummy().RecibeMensaje(87, null);
        }
        else
        {
            switch (m_uEventosIDO)
            {
                case 1:
                    // Movement is stopped only if a walk was under way (step 1); the look timer
                    // then restarts from the global parameter.
                    if (m_uEstadoIDO == 1u)
                        m_pGMov.Para();
                    m_pVigilador.SetCabezaLibre();
                    m_pVigilador.FijaVistaEnPunto(m_DescPosDestinoIDO, 73u);
                    m_uTimerIDO = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_MIRANDO_DISTRAIDO;
                    m_uEventosIDO = 0u;
                    m_uEstadoIDO = 2u;
                    break;

                case 2:
                    m_pVigilador.SetCabezaLibre();
                    // Walks toward the distraction point at speed 3; step 1 then waits for the
                    // movement manager to leave STE_EJECUTANDO.
                    VeAPunto(m_DescPosDestinoIDO, 3f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);
                    m_uEventosIDO = 0u;
                    m_uEstadoIDO = 1u;
                    break;

                case 0:
                    // If the distracting creature exists and has visibility flag 1 set, the guard
                    // notifies it and switches to shooting at it instead of carrying on with the
                    // distraction.
                    if (m_TargetVistoQueMeDistrae.GetBichoAunqueSeaDummy() != null && m_TargetVistoQueMeDistrae.GetBichoAunqueSeaDummy().GetFlagsVisibilidad().IsSet(1))
                    {
                        if (m_TargetVistoQueMeDistrae.GetBichoAunqueSeaDummy() != null)
                            m_TargetVistoQueMeDistrae.GetBichoAunqueSeaDummy().RecibeMensaje(87, null);
                        PonEnEstado_In_Disparando(m_TargetVistoQueMeDistrae);
                    }
                    else
                    {
                        switch (m_uEstadoIDO)
                        {
                            case 1:
                                // Any movement state other than executing, failure included,
                                // counts as arrival and starts the look timer.
                                if (m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
                                {
                                    m_uTimerIDO = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_MIRANDO_DISTRAIDO;
                                    m_uEstadoIDO = 2u;
                                }
                                break;

                            case 2:
                                // The timer drops by one per tick and the exit is tried only once
                                // it is zero: with a parameter of 3 it goes 3 to 2, 2 to 1, 1 to
                                // 0, and the fourth tick leaves.
                                if (m_uTimerIDO != 0u)
                                {
                                    m_uTimerIDO--;
                                }
                                else if (!m_bMensajeDistrayendoRecibido)
                                {
                                    // The exit is held back while m_bMensajeDistrayendoRecibido is
                                    // set, so a new distracting message every tick keeps the guard
                                    // at timer zero; both counters are cleared before resuming the
                                    // script.
                                    m_uEstadoIDO = 0u;
                                    m_uEventosIDO = 0u;
                                    VuelveAlScriptSiHay();
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        // Cleared on every Run call, so the flag only reflects a message received since the
        // previous tick.
        m_bMensajeDistrayendoRecibido = false;
    }

    // Estado STS_CAMBIANDO_ESTADO_LOGICO
    void PonEnEstado_Sc_CambiandoEstadoLogico(CGestorEstadosLogicos.TEstadoLogico EstadoLogico)
    {
        // Movement is stopped even when the stance already matches; in that case the script just
        // advances without leaving the current state.
        m_pGMov.Para();
        if (m_pBicho.GetGEL().GetEstadoLogico() != EstadoLogico)
        {
            TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
            // A non-default result means an intermediate state must run first; the requested
            // stance is kept in m_StLogScCEL so the change can be started later.
            if (AlSaRet != default(TAlSaRet))
            {
                AplazaEstado_Sc_CambiandoEstadoLogico(AlSaRet, EstadoLogico);
                return;
            }
            SetEstadoSc(TEstadoScript.STS_CAMBIANDO_ESTADO_LOGICO, TSubEstadoScript.SSTS_NULO);
            // Asks for the stance change with no target creature; Run_Sc_CambiandoEstadoLogico
            // then waits for it to end.
            m_pGMov.CambiaPostura(EstadoLogico, null);
        }
        else
        {
            EjecutaSiguienteLineaScript();
        }
    }

    void AplazaEstado_Sc_CambiandoEstadoLogico(TAlSaRet AlSaRet, CGestorEstadosLogicos.TEstadoLogico EstadoLogico)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
        m_EstadoScRes = TEstadoScript.STS_CAMBIANDO_ESTADO_LOGICO;
        m_StLogScCEL = EstadoLogico;
        EjecutaEstadoIntermedio(AlSaRet);
    }

    void Run_Sc_CambiandoEstadoLogico()
    {
        if (TestSucedeAlgoEnVigilancia_Script(true))
            return;

        // Success and failure of the stance change both advance the script; while it is still
        // running, nothing happens this tick.
        switch (m_pGMov.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                EjecutaSiguienteLineaScript();
                break;
        }
    }

    // Estado STS_FANTASMEANDO
    void PonEnEstado_Sc_Fantasmeando()
    {
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
        if (AlSaRet != default(TAlSaRet))
        {
            AplazaEstado_Sc_Fantasmeando(AlSaRet);
            return;
        }
        SetEstadoSc(TEstadoScript.STS_FANTASMEANDO, TSubEstadoScript.SSTS_NULO);
        // Starts the countdown that Run_Sc_Fantasmeando decrements once per tick.
        m_iTimerScFAN = TIEMPO_FANTASMEANDO;
    }

    void AplazaEstado_Sc_Fantasmeando(TAlSaRet AlSaRet)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
        m_EstadoScRes = TEstadoScript.STS_FANTASMEANDO;
        EjecutaEstadoIntermedio(AlSaRet);
    }

    void Run_Sc_Fantasmeando()
    {
        if (TestSucedeAlgoEnVigilancia_Script(true))
            return;

        // The check comes before the decrement, so a start value of 2 advances the script on the
        // third Run call, when the timer reads 0.
        if (m_iTimerScFAN <= 0)
            EjecutaSiguienteLineaScript();
        m_iTimerScFAN--;
    }

    // Estado STS_ENCARANDO
    void PonEnEstado_Sc_Encarando(TAngulo Angulo)
    {
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
        if (AlSaRet != default(TAlSaRet))
        {
            AplazaEstado_Sc_Encarando(AlSaRet, Angulo);
            return;
        }
        SetEstadoSc(TEstadoScript.STS_ENCARANDO, TSubEstadoScript.SSTS_NULO);
        // Turns fast to the given world angle; the angle is copied into m_AnguloScENC only when
        // entry is deferred.
        m_pGMov.GiraSobreMundo(Angulo, TipoGiro.TIPO_GIRO_RAPIDO);
    }

    void AplazaEstado_Sc_Encarando(TAlSaRet AlSaRet, TAngulo Angulo)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
        m_EstadoScRes = TEstadoScript.STS_ENCARANDO;
        m_AnguloScENC.CopyFrom(Angulo);
        EjecutaEstadoIntermedio(AlSaRet);
    }

    void Run_Sc_Encarando()
    {
        if (TestSucedeAlgoEnVigilancia_Script(true))
            return;

        // As with the stance change, a finished or failed turn both continue the script.
        switch (m_pGMov.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                EjecutaSiguienteLineaScript();
                break;
        }
    }

    // Estado STS_APOSTANDOSE
    void AlSalirDelSubEstadoActual_Sc_Apostandose(TSubEstadoScript SubEstadoProximo)
    {
        // Clears visibility flag 10 on the guard's own creature whenever a posting sub-state is
        // entered; the next sub-state argument is not used.
        m_pBicho.GetFlagsVisibilidad().Clear(10);
    }

    void AplazaEstado_Sc_Apostandose(TAlSaRet AlSaRet, CGestorEstadosLogicos.TEstadoLogico EstadoLogico, CBicho pBichoTransfer)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
        m_EstadoScRes = TEstadoScript.STS_APOSTANDOSE;
        m_StLogScAPO = EstadoLogico;
        // Only the creature is stored when deferring; its position is copied when the state is
        // really entered.
        m_BichoTransferScAPO.pBicho = pBichoTransfer;
        EjecutaEstadoIntermedio(AlSaRet);
    }

    void PonEnEstado_Sc_Apostandose(CGestorEstadosLogicos.TEstadoLogico EstadoLogico, CBicho pBichoTransfer)
    {
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
        if (AlSaRet != default(TAlSaRet))
        {
            AplazaEstado_Sc_Apostandose(AlSaRet, EstadoLogico, pBichoTransfer);
            return;
        }
        SetEstadoSc(TEstadoScript.STS_APOSTANDOSE, TSubEstadoScript.SSTS_NULO);
        m_BichoTransferScAPO.pBicho = pBichoTransfer;
        // Takes a copy of the transfer creature's position now, and later sub-states walk to, look
        // at and teleport to this copy. pBichoTransfer is dereferenced here, so it must not be
        // null.
        m_BichoTransferScAPO.DescPosVisto.CopyFrom(pBichoTransfer.GetpDescPos());
        m_StLogScAPO = EstadoLogico;
        // Sub-states run in order: walking to the spot, then facing, then the posture animation.
        PonEnSubEstado_Sc_Apostandose_YendoAVentana();
    }

    void PonEnSubEstado_Sc_Apostandose_Encarando()
    {
        AlSalirDelSubEstadoActual_Sc_Apostandose(TSubEstadoScript.SSTS_APO_ENCARANDO);
        SetSubEstadoSc(TSubEstadoScript.SSTS_APO_ENCARANDO);
        // If the spot is not a valid point to fix the view on, the script advances on the next Run
        // call instead of waiting for the watcher.
        if (PosicionValidaFijaVista(m_BichoTransferScAPO.DescPosVisto))
            m_pVigilador.FijaVistaEnPunto(m_BichoTransferScAPO.DescPosVisto, 0u);
        else
            EjecutaSiguienteLineaScript_EnSiguienteRun();
    }

    void PonEnSubEstado_Sc_Apostandose_YendoAVentana()
    {
        AlSalirDelSubEstadoActual_Sc_Apostandose(TSubEstadoScript.SSTS_APO_YENDO_A_VENTANA);
        SetSubEstadoSc(TSubEstadoScript.SSTS_APO_YENDO_A_VENTANA);
        VeAPunto(m_BichoTransferScAPO.DescPosVisto, 3f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);
    }

    void PonEnSubEstado_Sc_Apostandose_Animacion()
    {
        AlSalirDelSubEstadoActual_Sc_Apostandose(TSubEstadoScript.SSTS_APO_ANIMACION);
        SetSubEstadoSc(TSubEstadoScript.SSTS_APO_ANIMACION);
        m_pGMov.CambiaPostura(m_StLogScAPO, m_BichoTransferScAPO.pBicho);
    }

    void Run_Sc_Apostandose()
    {
        if (TestSucedeAlgoEnVigilancia_Script(true))
            return;

        switch (m_SubEstadoSc)
        {
            case TSubEstadoScript.SSTS_APO_YENDO_A_VENTANA:
                SubRun_Sc_Apostandose_YendoAVentana();
                break;
            case TSubEstadoScript.SSTS_APO_ENCARANDO:
                SubRun_Sc_Apostandose_Encarando();
                break;
            case TSubEstadoScript.SSTS_APO_ANIMACION:
                SubRun_Sc_Apostandose_Animacion();
                break;
        }
    }

    void SubRun_Sc_Apostandose_Encarando()
    {
        // Waits until the watcher has either fixed its view on the point or failed to; any other
        // watcher state keeps the guard in this sub-state.
        CVigilador.TEstadoEjec EstadoVigilador = (CVigilador.TEstadoEjec)m_pVigilador.GetEstadoPublico();
        if (EstadoVigilador != CVigilador.TEstadoEjec.STE_FIJANDO_EN_PUNTO && EstadoVigilador != CVigilador.TEstadoEjec.STE_FALLADO_FIJANDO_EN_PUNTO)
            return;

        // Se coloca de espaldas al bicho en el que se aposta
        TAngulo AnguloOpuesto = default(TAngulo);
        // Adds 180 degrees to the transfer creature's angle, then teleports the guard onto the
        // saved position, in that creature's scenario and the saved sector, with the opposite
        // facing.
        AnguloOpuesto.Set(m_BichoTransferScAPO.pBicho.GetAngulo());
        AnguloOpuesto.SetSuma(AnguloOpuesto, TAngulo.c_180_Ang);
        m_pBicho.Teleport(m_BichoTransferScAPO.DescPosVisto.Posicion, AnguloOpuesto, (uint)m_BichoTransferScAPO.pBicho.m_nEscenario, m_BichoTransferScAPO.DescPosVisto.pSector, true);
        PonEnSubEstado_Sc_Apostandose_Animacion();
    }

    void SubRun_Sc_Apostandose_YendoAVentana()
    {
        // Arrival and failure both go on to facing, so the teleport is reached even when the walk
        // fails.
        switch (m_pGMov.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                PonEnSubEstado_Sc_Apostandose_Encarando();
                break;
        }
    }

    void SubRun_Sc_Apostandose_Animacion()
    {
        switch (m_pGMov.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                // The creature the guard is posted on is remembered only once the posture change
                // ends, whether it succeeded or failed.
                m_pEnElQueSeAposta = m_BichoTransferScAPO.pBicho;
                EjecutaSiguienteLineaScript();
                break;
        }
    }

    // Estado STS_LANZANDO_ANIMACION
    void PonEnEstado_Sc_LanzandoAnimacion(string szAnimacion, bool bQuitarAlFinal)
    {
        // Resolves the animation name to a sequence index; the name itself is stored only when
        // entry is deferred.
        uint uSecuencia = CInfoAnim.ENUMSEC_FindByName(szAnimacion, false);
        if (uSecuencia != TIEMPO_INFINITO_BEBIENDO)
        {
            TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
            if (AlSaRet != default(TAlSaRet))
            {
                AplazaEstado_Sc_LanazandoAnimacion(AlSaRet, szAnimacion, bQuitarAlFinal);
                return;
            }
            SetEstadoSc(TEstadoScript.STS_LANZANDO_ANIMACION, TSubEstadoScript.SSTS_NULO);
            // The timer starts at the sequence length from Anim_GetLongitudSecuencia and is
            // counted down once per Run call.
            m_iTimerLAN = m_pBicho.Anim_GetLongitudSecuencia(uSecuencia);
            m_bQuitarAlFinalLAN = bQuitarAlFinal;
            PonSecuenciaAle(uSecuencia, true);
        }
        else
        {
            EjecutaSiguienteLineaScript();
        }
    }

    void AplazaEstado_Sc_LanazandoAnimacion(TAlSaRet AlSaRet, string szAnimacion, bool bQuitarAlFinal)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
        m_EstadoScRes = TEstadoScript.STS_LANZANDO_ANIMACION;
        m_sAnimScLAN = szAnimacion;
        m_bQuitarAlFinalLAN = bQuitarAlFinal;
        EjecutaEstadoIntermedio(AlSaRet);
    }

    void Run_Sc_LanzandoAnimacion()
    {
        if (TestSucedeAlgoEnVigilancia_Script(true))
            return;

        // Same timing as the ghost timer: a length of 2 ends on the third Run call. The sequence
        // is removed first only if bQuitarAlFinal was asked for, and the flag is cleared so the
        // removal happens once.
        if (m_iTimerLAN <= 0)
        {
            if (m_bQuitarAlFinalLAN)
            {
                QuitaSecuenciaAle();
                m_bQuitarAlFinalLAN = false;
            }
            EjecutaSiguienteLineaScript();
        }
        m_iTimerLAN--;
    }

    // Estado STS_YENDO_A_POS_PARA_RECONTINUAR_CON_SCRIPT
    void AplazaEstado_Sc_YendoAPosParaRecontinuarConScript(TAlSaRet AlSaRet)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
        m_EstadoScRes = TEstadoScript.STS_YENDO_A_POS_PARA_RECONTINUAR_CON_SCRIPT;
        EjecutaEstadoIntermedio(AlSaRet);
    }

    void PonEnEstado_Sc_YendoAPosParaRecontinuarConScript()
    {
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
        if (AlSaRet != default(TAlSaRet))
        {
            AplazaEstado_Sc_YendoAPosParaRecontinuarConScript(AlSaRet);
            return;
        }
        SetEstadoSc(TEstadoScript.STS_YENDO_A_POS_PARA_RECONTINUAR_CON_SCRIPT, TSubEstadoScript.SSTS_NULO);

        // A non-null compartment from the script follower means approaching that creature;
        // otherwise the guard walks to the saved point and turns to the saved angle. Both use the
        // most suitable stance for moving.
        CBicho pHabitaculo = m_pSigueScript.GetHabitaculoParaRecontinuarConScript();
        int nResultado = 0;
        if (pHabitaculo != null)
            nResultado = m_pGMov.VeABicho(pHabitaculo, 3f, false, GetEstadoLogicoMasConvenienteParaMoverme(), TTipoMovilidad.TMOV_ALEMAN, 75u, TTipoUso.USO_APROXIMAR);
        else
            nResultado = m_pGMov.VeAPuntoYEncara(m_pSigueScript.GetPosParaRecontinuarConScript(), m_pSigueScript.GetAngParaRecontinuarConScript(), 3f, false, GetEstadoLogicoMasConvenienteParaMoverme(), false, TTipoMovilidad.TMOV_ALEMAN, 75u);

        // A result of 1 from the movement call goes straight to waiting to continue, without any
        // Run tick in this state.
        if (nResultado == 1)
            PonEnEstado_Sc_EsperandoParaContinuar();
    }

    void Run_Sc_YendoAPosParaRecontinuarConScript()
    {
        if (TestSucedeAlgoEnVigilancia_Script(true))
            return;

        // Only a completed movement continues; a failed one leaves the guard in this state.
        if (m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
            return;

        // The calm-down countdown starts only if the guard is nervous and no countdown is already
        // running.
        if (EstoyNervioso() && m_TicksParaRecuperarLaCalma == 0u)
            m_TicksParaRecuperarLaCalma = m_uParGlobalTicksParaCalma;

        CBicho pHabitaculo = m_pSigueScript.GetHabitaculoParaRecontinuarConScript();
        // Enters the compartment when one was the target, then runs the current script line again
        // rather than the next one.
        if (pHabitaculo != null)
            m_pBicho.GetUsaHab().Entrar(pHabitaculo, false);

        EjecutaLineaActualScript();
    }

    // Estado STI_ATENDIENDO_CADAVER
    void AlSalirDelSubEstadoActual_In_AtendiendoCadaver(TSubEstadoIndep SubEstadoProximo)
    {
        // Besides clearing flag 10, this restores the movable flag only when leaving the
        // corpse-looking sub-state that cleared it, and removes any added sequence.
        m_pBicho.GetFlagsVisibilidad().Clear(10);
        if (m_SubEstadoIn == TSubEstadoIndep.SSTI_ATC_MIRANDO_CADAVER)
            m_pBicho.SetApartable(true);
        QuitaSecuenciaAleSiPuesta();
    }

    void AplazaEstado_In_AtendiendoCadaver(TAlSaRet AlSaRet, TBichoVisto BichoCadaver)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_CADAVER;
        m_BichoCadaverInATC.CopyFrom(BichoCadaver);
        EjecutaEstadoIntermedio(AlSaRet);
    }

    void PonEnEstado_In_AtendiendoCadaver(TBichoVisto BichoCadaver)
    {
        CBicho pCadaver = BichoCadaver.GetBicho();
        // Returns to the script without reacting when the body is gone, when this guard already
        // attended it, or when flag 16 of the guard's second flag set is on.
        if (pCadaver == null || ReferenceEquals(pCadaver.GetPorQuienHasSidoAtendido(), m_pBicho) || m_pBicho.GetFlags2().IsSet(16u))
        {
            VuelveAlScriptSiHay();
            return;
        }

        // Leaves the current state without holstering.
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);
        if (AlSaRet != default(TAlSaRet))
        {
            AplazaEstado_In_AtendiendoCadaver(AlSaRet, BichoCadaver);
            return;
        }

        SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_CADAVER, TSubEstadoIndep.SSTI_NULO);
        m_pGMov.Para();
        m_BichoCadaverInATC.CopyFrom(BichoCadaver);
        PonPegote(ID_PEGOTE_ANIM_MIRAR_SORPRENDIDO, TIEMPO_SORPRESA_ATC2);

        // Exclamación al ver a un compañero muerto que nadie ha atendido
        if (pCadaver.GetTipoBando() == m_pBicho.GetTipoBando() && pCadaver.GetPorQuienHasSidoAtendido() == null)
        {
            // The voice line plays only for a same-side body nobody has attended yet, picked by
            // the language the guard speaks; a guard speaking neither language plays nothing.
            if (m_pBicho.GetHabloEnAleman())
                PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'L', '0', '8'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "AL08", 0.75f);
            else if (m_pBicho.GetHabloEnJapones())
                PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('J', 'P', '0', '8'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "JP08", 0.75f);
        }

        // When the guard may leave its post, it marks the body with a trace of duration -1 and
        // picks where to walk.
        if (TestPuedeSalirDelSitio())
        {
            PonTrazaNaranja(m_BichoCadaverInATC.pBicho, -1);
            TDescriptorPosicion DescPosAsesino = new TDescriptorPosicion();
            // DamedescPosDelAsesinoOSuVentana fills DescPosAsesino and reports whether a position
            // was found; only the flag is used here.
            bool bHayPosAsesino = DamedescPosDelAsesinoOSuVentana(DescPosAsesino);
            // A body of side 1 with a known killer position sends the guard toward the killer;
            // every other case walks to a point past the body.
            if (BichoCadaver.pBicho.GetTipoBando() == 1u && bHayPosAsesino)
                PonEnSubEstado_In_AtendiendoCadaver_YendoHastaAsesino();
            else
                PonEnSubEstado_In_AtendiendoCadaver_YendoHastaPx();
            return;
        }

        // No puede salir de su sitio: se encoge de hombros e ignora los cadáveres durante un tiempo
        PonTrazaNaranja(m_BichoCadaverInATC.pBicho, TICKS_TRAZA_NARANJA_DESVANECIENTE);
        m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);
        m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);
        m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE_VISTO, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);
        m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO_VISTO, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);
        PonEnModo_Independiente(TEstadoIndep.STI_ENCOGIENDO_HOMBROS);
        VuelveAlScriptSiHay();
    }

    void PonEnSubEstado_In_AtendiendoCadaver_YendoHastaPx()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoCadaver(TSubEstadoIndep.SSTI_ATC_YENDO_HASTA_PX);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATC_YENDO_HASTA_PX);
        m_bAproxVistaATC = false;
        // Targets a point DIST_MAS_ALLA_CADAVER beyond the body's seen position, measured from the
        // guard's own position, walking fast.
        TDescriptorPosicion DescPosPx = Misc.CalcPosRespectoMasAllaDePunto(m_pBicho.GetDescPos_INSTANCE(), m_BichoCadaverInATC.DescPosVisto, DIST_MAS_ALLA_CADAVER);
        m_bEnPxInATC = false;
        VeAPunto(DescPosPx, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);
    }

    void PonEnSubEstado_In_AtendiendoCadaver_YendoHastaCadaver()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoCadaver(TSubEstadoIndep.SSTI_ATC_YENDO_HASTA_CADAVER);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATC_YENDO_HASTA_CADAVER);
        TDescriptorPosicion DescPosCadaver = new TDescriptorPosicion();
        // Uses the same helper as the walk past the body, but with the distance negated.
        DescPosCadaver.CopyFrom(Misc.CalcPosRespectoMasAllaDePunto(m_pBicho.GetDescPos_INSTANCE(), m_BichoCadaverInATC.DescPosVisto, -DIST_PARA_MIRAR_CADAVER));
        VeAPunto(DescPosCadaver, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);
    }

    void PonEnSubEstado_In_AtendiendoCadaver_MirandoCadaver()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoCadaver(TSubEstadoIndep.SSTI_ATC_MIRANDO_CADAVER);
        // Stops first, then keeps the guard from being pushed aside for the whole look; the
        // sub-state cleanup restores this.
        m_pGMov.Para();
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATC_MIRANDO_CADAVER);
        m_pBicho.SetApartable(false);
        // The look lasts m_nTiempoCadaver ticks.
        m_iTimerInATC = m_nTiempoCadaver;
    }

    void PonEnSubEstado_In_AtendiendoCadaver_MirandoAlrededor(bool bHaMiradoMuerto = false)
    {
        AlSalirDelSubEstadoActual_In_AtendiendoCadaver(TSubEstadoIndep.SSTI_ATC_MIRANDO_ALREDEDOR);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATC_MIRANDO_ALREDEDOR);
        m_bHaMiradoCadaverInATC = bHaMiradoMuerto;
        m_pVigilador.MirarAlrededor();
        PonPegote(22, -1);
    }

    void PonEnSubEstado_In_AtendiendoCadaver_DandoAlarma()
    {
        // Starts by assuming the body was already attended; the guard claims it only if no one
        // has.
        bool bYaAtendido = true;
        bool bAlarmaLanzada = false;

        if (!m_BichoCadaverInATC.GetBicho().TestMuertoAtendido())
        {
            m_BichoCadaverInATC.GetBicho().SetPorQuienHasSidoAtendido(m_pBicho);
            bYaAtendido = false;
        }

        // Only side-1 bodies raise the alarm; if none was raised or the body was already attended,
        // the guard just returns to the script.
        if (m_BichoCadaverInATC.GetBicho().GetTipoBando() == 1u)
            bAlarmaLanzada = LanzaAlarma(false);

        if (bAlarmaLanzada && !bYaAtendido)
        {
            // The switch to the alarm sub-state and sequence 471 happen only when this guard is
            // the first to attend and an alarm went out.
            AlSalirDelSubEstadoActual_In_AtendiendoCadaver(TSubEstadoIndep.SSTI_ATC_DANDO_ALARMA);
            SetSubEstadoIn(TSubEstadoIndep.SSTI_ATC_DANDO_ALARMA);
            if (m_BichoCadaverInATC.GetBicho().GetTipoBando() == 1u)
                LanzaAlarma(false);
            PonSecuenciaAle(471u, true);
            return;
        }

        VuelveAlScriptSiHay();
    }

    void PonEnSubEstado_In_AtendiendoCadaver_YendoHastaAsesino()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoCadaver(TSubEstadoIndep.SSTI_ATC_YENDO_HASTA_ASESINO);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATC_YENDO_HASTA_ASESINO);
        m_bAproxVistaATC = false;
        m_bParaSiLoVeriasATC = false;

        TDescriptorPosicion DescPosAsesino = new TDescriptorPosicion();
        // The view is aimed at the killer's position only when one is known and the guard is in
        // the scenario from which the body was killed.
        if (DamedescPosDelAsesinoOSuVentana(DescPosAsesino) && m_pBicho.m_nEscenario == m_BichoCadaverInATC.pBicho.GetEscenarioDesdeElQueMeMataron())
        {
            // Posición de los ojos, desde la ventana si está mirando por ella
            TDescriptorPosicion DescPosOjos = new TDescriptorPosicion(m_pBicho.CompruebaEstaMirandoPorVentana() && m_pBicho.GetDummy() != null ? m_pBicho.GetDummy().GetDescPos() : m_pBicho.GetpDescPos());
            // The eye point is raised by the collision height, starting from the window dummy when
            // the guard looks through a window; m_bParaSiLoVeriasATC is set when that point cannot
            // see the killer's position.
            DescPosOjos.Posicion.z += m_pBicho.GetVolColision().GetAltura();
            m_bParaSiLoVeriasATC = !TestVisibilidad.TestVisibilidadPosicion(DescPosOjos, DescPosAsesino.Posicion, null, null);
            m_pVigilador.AproxVistaAPuntoSiempre(DescPosAsesino, 73u);
            m_bAproxVistaATC = true;
        }

        // Whatever the view does, the guard walks to the body's seen position; the timer and the
        // attended flag are reset for the SubRun.
        VeAPunto(m_BichoCadaverInATC.DescPosVisto, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);
        m_uTimerATC = 0u;
        m_bPosAsesinoAtendida = false;
    }

    void Run_In_AtendiendoCadaver()
    {
        // Unlike the script states, this state uses the general vigilance test.
        if (TestSucedeAlgoEnVigilancia(true))
            return;

        // Dispatches to one SubRun per sub-state; a sub-state not listed does nothing this tick.
        switch (m_SubEstadoIn)
        {
            case TSubEstadoIndep.SSTI_ATC_YENDO_HASTA_PX:
                SubRun_In_AtendiendoCadaver_YendoHastaPx();
                break;
            case TSubEstadoIndep.SSTI_ATC_YENDO_HASTA_CADAVER:
                SubRun_In_AtendiendoCadaver_YendoHastaCadaver();
                break;
            case TSubEstadoIndep.SSTI_ATC_MIRANDO_CADAVER:
                SubRun_In_AtendiendoCadaver_MirandoCadaver();
                break;
            case TSubEstadoIndep.SSTI_ATC_MIRANDO_ALREDEDOR:
                SubRun_In_AtendiendoCadaver_MirandoAlrededor();
                break;
            case TSubEstadoIndep.SSTI_ATC_DANDO_ALARMA:
                SubRun_In_AtendiendoCadaver_DandoAlarma();
                break;
            case TSubEstadoIndep.SSTI_ATC_YENDO_HASTA_ASESINO:
                SubRun_In_AtendiendoCadaver_YendoHastaAsesino();
                break;
        }
    }
}
