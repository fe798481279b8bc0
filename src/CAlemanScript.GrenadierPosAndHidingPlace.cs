/*
 * Runs three independent-mode behaviours of the character as sub-state machines that advance once
 * per call of their Run_In_* method. The first walks to one position and throws grenades at
 * another. The second reacts to a seen creature by facing it, shooting, searching or looking
 * around. The third walks up to an empty one, plays an examination sequence and then visits
 * vertices of its collision polygon. Each PonEnEstado_* entry first calls AlSalirDelEstado; if
 * that does not return ASR_NORMAL, it stores the requested state and its argument in
 * m_EstadoGlRes, m_EstadoInRes and a member copy, then defers through EjecutaEstadoIntermedio.
 * Most sub-state switches undo the current sub-state through an exit method before SetSubEstadoIn
 * overwrites m_SubEstadoIn, and VuelveAlScriptSiHay is the common way out.
 */
using UnityEngine;


using static Base;
using static Globals;

public partial class CAlemanScript : CCompor
{
    // ------------------------- Estado GranaderoAtacaPosDesdePos -------------------------
    void AplazaEstado_In_GranaderoAtacaPosDesdePos(TAlSaRet AlSaRet, TDobleDescPos _DDescPos)
    {
        // Deferred path: the global and independent state are recorded so the intermediate state
        // can enter this behaviour later, and the descriptor is stored through CopyFrom into the
        // member that the deferred entry will read.
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_GRANADERO_ATACA_POS_DESDE_POS;
        m_DDescPos_In_GAPDP.CopyFrom(_DDescPos);
        EjecutaEstadoIntermedio(AlSaRet);
    }
    void PonEnEstado_In_GranaderoAtacaPosDesdePos(TDobleDescPos _DDescPos)
    {
        // AlSalirDelEstado tears down the current state first. Any result other than ASR_NORMAL
        // means the switch cannot happen now, so the request is deferred and this call returns
        // without touching the sub-state.
        TAlSaRet AlSaRet = AlSalirDelEstado();
        if (AlSaRet != TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_In_GranaderoAtacaPosDesdePos(AlSaRet, _DDescPos);
            return;
        }

        SetEstadoIn(TEstadoIndep.STI_GRANADERO_ATACA_POS_DESDE_POS);
        // DP1 is the position walked to in YENDO, and DP2 is the position passed to
        // Pri_CreaZonaPeligrosa and InsertaGranada in LANZANDO.
        m_DDescPos_In_GAPDP.CopyFrom(_DDescPos);
        // The default false skips SalDelSubEstado_GAPDP here, since the previous state was already
        // exited through AlSalirDelEstado above.
        PasaEstado_GAPDP(TSubEstadoIndep.SSTI_GAPDP_YENDO);
    }

    /// <summary>
    /// Changes sub-state and starts its work. SalDelSubEstado_GAPDP must run before SetSubEstadoIn,
    /// because it reads m_SubEstadoIn to decide what to undo. An unknown sub-state, or a walk that
    /// VeAPunto reports as finished at once, ends the behaviour through VuelveAlScriptSiHay.
    /// </summary>
    void PasaEstado_GAPDP(TSubEstadoIndep _tSubEstado, bool _bLlamaASalirDelEstado = false)
    {
        bool bSigueEnEstado = true;
        if (_bLlamaASalirDelEstado)
            SalDelSubEstado_GAPDP(_tSubEstado);

        SetSubEstadoIn(_tSubEstado);
        switch (_tSubEstado)
        {
            case TSubEstadoIndep.SSTI_GAPDP_YENDO:
                m_pVigilador.Escanear();
                // A return value of 1 (marked immediate) clears bSigueEnEstado, so control returns
                // to the script instead of waiting for the movement manager to report
                // STE_CUMPLIDO.
                if (VeAPunto(m_DDescPos_In_GAPDP.DP1, VEL_SIGUE_RAPIDO, true/*tipoAnim*/, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL) == 1/*inmedi*/)
                    bSigueEnEstado = false;
                break;
            case TSubEstadoIndep.SSTI_GAPDP_LANZANDO:
                // The voice, the throw sequence, the timer and the danger zone are all set up only
                // when DP2 has a sector. Otherwise m_uTimerGAPDP keeps its previous value while
                // the sub-state is LANZANDO.
                if (m_DDescPos_In_GAPDP.DP2.pSector != null)
                {
                    if (m_pBicho.GetHabloEnAleman())
                    {
                        // The voice line depends on the language flags, and Alemán is checked
                        // first. If neither flag is set, no sound plays.
                        PrimSonidos.PlaySonidoFisicoPos(STR2FLI('A','L','0','7'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "AL07", 0.75f);
                    }
                    else if (m_pBicho.GetHabloEnJapones())
                    {
                        PrimSonidos.PlaySonidoFisicoPos(STR2FLI('J','P','0','7'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "JP07", 0.75f);
                    }

                    // The same crouch test picks the sequence and its frame count, so
                    // m_uTimerGAPDP equals that sequence's length. For example, a 40-frame
                    // sequence makes SubRun_SSTI_GAPDP_LANZANDO release the grenade on its 40th
                    // call.
                    PonSecuenciaAle(m_pBicho.EstaAgachado() ? (uint)491 : (uint)490, false);
                    m_uTimerGAPDP = (uint)m_pGestorAnimPeaton.GetNumFramesSecuencia(m_pBicho.EstaAgachado() ? (uint)491 : (uint)490);
                    // The danger zone at DP2 is created when the throw animation starts, before
                    // InsertaGranada runs.
                    Pri_CreaZonaPeligrosa(m_DDescPos_In_GAPDP.DP2);
                }
                break;
            case TSubEstadoIndep.SSTI_GAPDP_ESPERA_TRAS_LANZAR:
                // The pause after a throw is counted down in SubRun_SSTI_GAPDP_ESPERA_TRAS_LANZAR.
                m_uTimerGAPDP = TICKS_ESPERA_TRAS_LANZAR;
                break;
            default:
                bSigueEnEstado = false;
                break;
        }

        // This runs after SetSubEstadoIn, so m_SubEstadoIn already holds the new sub-state when
        // the behaviour returns to the script.
        if(!bSigueEnEstado)
            VuelveAlScriptSiHay();
    }

    // salgo borrando lo que viene de fuera
    void SalDelSubEstado_GAPDP(TSubEstadoIndep _tSiguienteSubEstado)
    {
        // Undoes only what the current sub-state started. Leaving YENDO also stops the movement
        // manager, and leaving LANZANDO removes the throw sequence. All three sub-states free the
        // head.
        switch (m_SubEstadoIn)
        {
            case TSubEstadoIndep.SSTI_GAPDP_YENDO:
                m_pVigilador.SetCabezaLibre();
                m_pGMov.Para();
                break;
            case TSubEstadoIndep.SSTI_GAPDP_LANZANDO:
                QuitaSecuenciaAle();
                m_pVigilador.SetCabezaLibre();
                break;
            case TSubEstadoIndep.SSTI_GAPDP_ESPERA_TRAS_LANZAR:
                m_pVigilador.SetCabezaLibre();
                break;
        }
    }

    /// <summary>
    /// Called every tick while this state is active. A sub-state outside these three does nothing.
    /// </summary>
    void Run_In_GranaderoAtacaPosDesdePos()
    {
        switch (m_SubEstadoIn)
        {
            case TSubEstadoIndep.SSTI_GAPDP_YENDO:
                SubRun_SSTI_GAPDP_YENDO();
                break;
            case TSubEstadoIndep.SSTI_GAPDP_LANZANDO:
                SubRun_SSTI_GAPDP_LANZANDO();
                break;
            case TSubEstadoIndep.SSTI_GAPDP_ESPERA_TRAS_LANZAR:
                SubRun_SSTI_GAPDP_ESPERA_TRAS_LANZAR();
                break;
        }
    }

    void SubRun_SSTI_GAPDP_YENDO()
    {
        // Any event of interest during the walk abandons the throw. Without one, only the two
        // terminal movement results act; while the movement is still running, this simply waits.
        if(!m_pSentidos.TestHayEventoInteres())
        {
            switch (m_pGMov.GetEstado())
            {
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    // On arrival it switches to LANZANDO with cleanup, so the head is freed and
                    // the movement manager is stopped before the throw starts.
                    PasaEstado_GAPDP(TSubEstadoIndep.SSTI_GAPDP_LANZANDO, true);
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    VuelveAlScriptSiHay();
                    break;
            }
        }
        else
            VuelveAlScriptSiHay();
    }
    void SubRun_SSTI_GAPDP_LANZANDO()
    {
        // The timer is decremented first and tested second. A timer already at 0 fires on the
        // first call, and a timer of N fires on the Nth call.
        if (m_uTimerGAPDP>0)    --m_uTimerGAPDP;
        if (m_uTimerGAPDP==0)
        {
            TDescriptorPosicion DescPos = m_DDescPos_In_GAPDP.DP2;
            // If the world returns no grenade launcher, no grenade is inserted, but the count
            // below is still decremented.
            CLanzadorGranadas LansaGran = g_pMundo.GetLanzadorGranadas();
            if(LansaGran != null)
            {
                LansaGran.InsertaGranada(DescPos, TICKS_HASTA_EXPLOSION,RADIO_EXPLOSION_EXTERIOR,m_pBicho);
            }
            // The count is unsigned, and only reaching exactly 0 ends the sequence. For example, 2
            // grenades lead to one wait, and the next throw brings the count to 0.
            --m_uNumGranadas;
            if (m_uNumGranadas == 0)
            {
                // Once the last grenade is out, the flag mask given as a literal is cleared before
                // returning to the script.
                m_pBicho.GetFlags().Clear(16777216u);
                VuelveAlScriptSiHay();
            }
            else
            {
                // espero hasta el lanzamiento de la próxima
                PasaEstado_GAPDP(TSubEstadoIndep.SSTI_GAPDP_ESPERA_TRAS_LANZAR, true);
            }
        }
    }
    void SubRun_SSTI_GAPDP_ESPERA_TRAS_LANZAR()
    {
        bool bVuelveAlScriptSiHay = true;
        // When TestSucedeAlgoEnVigilancia returns true, this tick neither counts down nor leaves.
        // The wait is paused rather than ended.
        if (TestSucedeAlgoEnVigilancia(false/*muestraDebug*/))
            bVuelveAlScriptSiHay = false;

        if (bVuelveAlScriptSiHay)
        {
            // When the wait runs out, the behaviour returns to the script. m_uNumGranadas keeps
            // the remaining count.
            if (m_uTimerGAPDP > 0)    --m_uTimerGAPDP;
            if (m_uTimerGAPDP == 0)
                VuelveAlScriptSiHay();
        }
    }


    // ------------------------- Estado AtendiendoHab -------------------------
    void AlSalirDelSubEstadoActual_In_AtendiendoHab(TSubEstadoIndep SubEstadoProximo)
    {
        // Every sub-state change in this state clears visibility flag value 10. Leaving BUSCANDO
        // also removes the pegote set when that sub-state was entered.
        m_pBicho.GetFlagsVisibilidad().Clear(10);
        switch (m_SubEstadoIn)
        {
            case TSubEstadoIndep.SSTI_ATH_BUSCANDO:
                QuitaPegote();
                break;
        }
    }
    void AplazaEstado_In_AtendiendoHab(TAlSaRet AlSaRet, TBichoVisto BichoHab)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_HAB;
        // The seen-creature record is stored so the deferred entry can restart the reaction
        // against the same creature.
        m_BichoHabInATH.CopyFrom(BichoHab);
        EjecutaEstadoIntermedio(AlSaRet);
    }
    void PonEnEstado_In_AtendiendoHab(TBichoVisto BichoHab)
    {
        // This is the only entry in this document that passes FL_ALS_NO_ENFUNDA to
        // AlSalirDelEstado.
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);
        if (AlSaRet != TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_In_AtendiendoHab(AlSaRet, BichoHab);
            return;
        }

        SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_HAB);
        // The surprise pegote is set before facing starts and lasts TIEMPO_SORPRESA_ATH.
        PonPegote(ID_PEGOTE_ANIM_MIRAR_SORPRENDIDO, TIEMPO_SORPRESA_ATH);
        m_BichoHabInATH.CopyFrom(BichoHab);
        // The sub-run methods call this entry again when a different creature is seen. That
        // restarts the whole state, including AlSalirDelEstado, against the new record.
        PonEnSubEstado_In_AtendiendoHab_Encarando();
    }
    void PonEnSubEstado_In_AtendiendoHab_Encarando()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoHab(TSubEstadoIndep.SSTI_ATH_ENCARANDO);
        // Movement is stopped so the character turns in place while the watcher fixes its view.
        m_pGMov.Para();
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATH_ENCARANDO);
        // A fresh CTargetVisto is built from the stored record each time. If its position fails
        // PosicionValidaFijaVista, the return to the script is postponed to the next run instead
        // of happening now.
        CTargetVisto TargetHab = new CTargetVisto();
        TargetHab.Init();
        TargetHab.Asigna(m_BichoHabInATH);
        if (PosicionValidaFijaVista(TargetHab.GetDescPos()))
            m_pVigilador.FijaVistaEnTarget(TargetHab, 146u);
        else
            VuelveAlScriptSiHay_EnSiguienteRun();
    }
    void PonEnSubEstado_In_AtendiendoHab_Disparando()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoHab(TSubEstadoIndep.SSTI_ATH_DISPARANDO);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATH_DISPARANDO);
        // The shot aims at the stored creature. SubRun_In_AtendiendoHab_Disparando waits for
        // ST_CUMPLIDO or ST_FALLADO before deciding what comes next.
        m_pDisparador.Disparo(m_BichoHabInATH.pBicho);
    }
    void PonEnSubEstado_In_AtendiendoHab_Buscando()
    {
        // If the character may not leave its spot, searching becomes looking around. That path
        // skips this sub-state's pegote and walk.
        if (TestPuedeSalirDelSitio())
        {
            AlSalirDelSubEstadoActual_In_AtendiendoHab(TSubEstadoIndep.SSTI_ATH_BUSCANDO);
            SetSubEstadoIn(TSubEstadoIndep.SSTI_ATH_BUSCANDO);
            // QuitaPegote removes this pegote when BUSCANDO is exited.
            PonPegote(22, -1);
            // A drawn weapon is holstered first, and m_bEnfundandoInATH makes
            // SubRun_In_AtendiendoHab_Buscando wait for ST_CUMP_ENFUNDA before walking. Otherwise
            // the walk starts at once.
            if (m_pDisparador.TestArmaDesenfundada())
            {
                m_pDisparador.EnfundaArmaConAnimacion();
                m_bEnfundandoInATH = true;
            }
            else
            {
                // The immediate walk uses VeAPuntoParaCuandoLoPuedasVer at speed 5.5f. The walk
                // after holstering uses VeAPunto at VEL_SIGUE_RAPIDO.
                VeAPuntoParaCuandoLoPuedasVer(m_BichoHabInATH.DescPosVisto, 5.5f, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
                m_bEnfundandoInATH = false;
            }
        }
        else
            PonEnSubEstado_In_AtendiendoHab_MirandoAlrededor();
    }

    void PonEnSubEstado_In_AtendiendoHab_MirandoAlrededor()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoHab(TSubEstadoIndep.SSTI_ATH_MIRANDO_ALREDEDOR);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATH_MIRANDO_ALREDEDOR);
        m_pVigilador.MirarAlrededor();
    }

    void Run_In_AtendiendoHab()
    {
        // miro si me distrae algo
        bool bVuelveAlScriptSiHay = true;
        // EV_VEB_ALIADO and EV_VED_ALIADO switch to shooting that target, but not during
        // DISPARANDO or while the shooter is busy. In every other case, the sub-state runner below
        // handles the tick.
        if (m_pSentidos.TestHayEventoInteres())
        {
            if (m_SubEstadoIn != TSubEstadoIndep.SSTI_ATH_DISPARANDO && !m_pDisparador.EstaEjecutando())
            {
                CASSentidos.TSensacion sensa = m_pSentidos.GetEventoInteres();
                switch (sensa.Evento)
                {
                    case CASSentidos.TEvento.EV_VEB_ALIADO:
                    case CASSentidos.TEvento.EV_VED_ALIADO:
                        PonEnModo_Independiente_DisparandoTarget(sensa.TargetVisto);
                        bVuelveAlScriptSiHay = false;
                        break;
                }
            }
        }

        if (bVuelveAlScriptSiHay)
        {
            switch (m_SubEstadoIn)
            {
                case TSubEstadoIndep.SSTI_ATH_ENCARANDO:
                    SubRun_In_AtendiendoHab_Encarando();
                    break;
                case TSubEstadoIndep.SSTI_ATH_DISPARANDO:
                    SubRun_In_AtendiendoHab_Disparando();
                    break;
                case TSubEstadoIndep.SSTI_ATH_BUSCANDO:
                    SubRun_In_AtendiendoHab_Buscando();
                    break;
                case TSubEstadoIndep.SSTI_ATH_MIRANDO_ALREDEDOR:
                    SubRun_In_AtendiendoHab_MirandoAlrededor();
                    break;
            }
        }
    }

    void SubRun_In_AtendiendoHab_Encarando()
    {
        // Facing counts as finished whether the watcher succeeded or failed. Until then, nothing
        // is checked.
        CVigilador.TEstadoPublico EstadoVig = m_pVigilador.GetEstadoPublico();
        if (EstadoVig == CVigilador.TEstadoPublico.STP_CUMPLIDO || EstadoVig == CVigilador.TEstadoPublico.STP_FALLADO)
        {
            if (m_pSentidos.TestHayEventoInteres())
            {
                // compruebo que no haya un cambio de lo que he visto
                CASSentidos.TSensacion sensa = m_pSentidos.GetEventoInteres();
                // Three outcomes: the same creature is refreshed and shot at; a different one
                // restarts the state; the empty variant hands over to AtendiendoHabVacio. Any
                // other event leaves ENCARANDO as it is, so the check repeats next tick.
                if (sensa.Evento == CASSentidos.TEvento.EV_VEB_HAB_ALIADO)
                {
                    if (sensa.TargetVisto.GetBicho() != m_BichoHabInATH.pBicho)
                        PonEnEstado_In_AtendiendoHab(sensa.TargetVisto.GetBichoVisto());
                    else
                    {
                        m_BichoHabInATH.Actualiza();
                        PonEnSubEstado_In_AtendiendoHab_Disparando();
                    }
                }
                else if (sensa.Evento == CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO)
                {
                    PonEnEstado_In_AtendiendoHabVacio(sensa.TargetVisto.GetBichoVisto());
                }
            }
            else
                // no lo estoy viendo
                PonEnSubEstado_In_AtendiendoHab_Buscando();
        }
    }
    void SubRun_In_AtendiendoHab_Disparando()
    {
        CGestorDisparador.TEstado EstadoDisparo = m_pDisparador.GetEstado();
        // Nothing is decided while the shot is still in progress.
        if (EstadoDisparo != CGestorDisparador.TEstado.ST_CUMPLIDO && EstadoDisparo != CGestorDisparador.TEstado.ST_FALLADO)
            return;

        if (m_pSentidos.TestHayEventoInteres())         // si sigo viendo al enemigo
        {
            CASSentidos.TSensacion sensa = m_pSentidos.GetEventoInteres();
            switch (sensa.Evento)
            {
                case CASSentidos.TEvento.EV_VEB_ALIADO:
                case CASSentidos.TEvento.EV_VED_ALIADO:
                    PonEnModo_Independiente_DisparandoTarget(sensa.TargetVisto);
                    break;
                case CASSentidos.TEvento.EV_VEB_HAB_ALIADO:
                    // A live, identical target is refreshed and shot again, so this loops until it
                    // dies or is lost. A dead one leads to looking around.
                    if (m_BichoHabInATH.pBicho != sensa.TargetVisto.GetBicho())     // veo otro enemigo
                        PonEnEstado_In_AtendiendoHab(sensa.TargetVisto.GetBichoVisto());
                    else if (!m_BichoHabInATH.pBicho.EstaMuertoOMuriendo())            // el mismo
                    {
                        m_BichoHabInATH.Actualiza();
                        PonEnSubEstado_In_AtendiendoHab_Disparando();
                    }
                    else
                        PonEnSubEstado_In_AtendiendoHab_MirandoAlrededor();
                    break;
                case CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO:
                    PonEnEstado_In_AtendiendoHabVacio(sensa.TargetVisto.GetBichoVisto());
                    break;
                default:
                    PonEnSubEstado_In_AtendiendoHab_Buscando();
                    break;
            }
        }
        else
        {
            // With no event, a dead target ends the behaviour, and a live one starts a search
            // toward its last seen position.
            if (m_BichoHabInATH.pBicho.EstaMuertoOMuriendo())
                VuelveAlScriptSiHay();
            else
                PonEnSubEstado_In_AtendiendoHab_Buscando();
        }
    }

    void SubRun_In_AtendiendoHab_Buscando()
    {
        if (m_pSentidos.TestHayEventoInteres())         // si sigo viendo al enemigo
        {
            CASSentidos.TSensacion sensa = m_pSentidos.GetEventoInteres();
            switch (sensa.Evento)
            {
                case CASSentidos.TEvento.EV_VEB_HAB_ALIADO:
                    if (m_BichoHabInATH.pBicho != sensa.TargetVisto.GetBicho())     // veo otro más peligroso
                        PonEnEstado_In_AtendiendoHab(sensa.TargetVisto.GetBichoVisto());
                    else                                                        // veo el mismo enemigo
                    {
                        m_BichoHabInATH.Actualiza();
                        PonEnSubEstado_In_AtendiendoHab_Encarando();
                    }
                    break;
                case CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO:
                    PonEnEstado_In_AtendiendoHabVacio(sensa.TargetVisto.GetBichoVisto());
                    break;

            }
        }
        else if (!m_bEnfundandoInATH)
        {
            // The walk to the last seen position ends in looking around whether it arrived or
            // failed. Other movement states keep waiting.
            switch (m_pGMov.GetEstado())
            {
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    PonEnSubEstado_In_AtendiendoHab_MirandoAlrededor();
                    break;
            }
        }
        else    // enfundando
        {
            CGestorDisparador.TEstado EstadoGDisp = m_pDisparador.GetEstado();
            // Any shooter state other than these two leaves the character in BUSCANDO without
            // walking.
            if (EstadoGDisp == CGestorDisparador.TEstado.ST_EJEC_ENFUNDA)
            {
                // espero a que se enfunde
            }
            else if (EstadoGDisp == CGestorDisparador.TEstado.ST_CUMP_ENFUNDA)
            {
                // After holstering, the walk to the last seen position starts. Clearing
                // m_bEnfundandoInATH hands later ticks to the movement branch above.
                VeAPunto(m_BichoHabInATH.DescPosVisto, VEL_SIGUE_RAPIDO, true/*tipoAnim*/, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
                m_bEnfundandoInATH = false;
            }
        }
    }
    void SubRun_In_AtendiendoHab_MirandoAlrededor()
    {
        // Seeing the same creature again restarts facing, a different one restarts the state, and
        // an empty one hands over to AtendiendoHabVacio.
        if (m_pSentidos.TestHayEventoInteres())
        {
            CASSentidos.TSensacion sensa = m_pSentidos.GetEventoInteres();
            switch (sensa.Evento)
            {
                case CASSentidos.TEvento.EV_VEB_HAB_ALIADO:
                    if (m_BichoHabInATH.pBicho != sensa.TargetVisto.GetBicho())
                        PonEnEstado_In_AtendiendoHab(sensa.TargetVisto.GetBichoVisto());
                    else
                    {
                        m_BichoHabInATH.Actualiza();
                        PonEnSubEstado_In_AtendiendoHab_Encarando();
                    }
                    break;
                case CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO:
                    PonEnEstado_In_AtendiendoHabVacio(sensa.TargetVisto.GetBichoVisto());
                    break;
            }
        }
        else
        {
            CVigilador.TEstadoPublico EstadoVig = m_pVigilador.GetEstadoPublico();
            // With nothing seen, the behaviour ends once the watcher's look-around finishes,
            // whether it succeeded or failed.
            if (EstadoVig == CVigilador.TEstadoPublico.STP_CUMPLIDO || EstadoVig == CVigilador.TEstadoPublico.STP_FALLADO)
                VuelveAlScriptSiHay();
        }
    }

    // --------------------- Estado AtendiendoHabVacio -------------------------
    void AlSalirDelSubEstadoActual_In_AtendiendoHabVacio(TSubEstadoIndep SubEstadoProximo)
    {
        // The only cleanup here is the visibility flag. The examination sequence is removed in
        // SubRun_In_AtendiendoHabVacio_Examinando before the next sub-state starts.
        m_pBicho.GetFlagsVisibilidad().Clear(10);
    }
    void AplazaEstado_In_AtendiendoHabVacio(TAlSaRet AlSaRet, TBichoVisto BichoHab)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_HAB_VACIO;
        m_BichoHabInAHV.CopyFrom(BichoHab);
        EjecutaEstadoIntermedio(AlSaRet);
    }

    void PonEnEstado_In_AtendiendoHabVacio(TBichoVisto BichoHab)
    {
        // This test runs before AlSalirDelEstado and before the record is stored. When it fails,
        // empty-variant events are ignored for NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS and the
        // character shrugs instead.
        if (!TestPuedeSalirDelSitio())
        {
            m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);
            PonEnModo_Independiente(TEstadoIndep.STI_ENCOGIENDO_HOMBROS);
            return;
        }

        TAlSaRet AlSaRet = AlSalirDelEstado();
        if (AlSaRet != TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_In_AtendiendoHabVacio(AlSaRet, BichoHab);
            return;
        }

        SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_HAB_VACIO);
        m_BichoHabInAHV.CopyFrom(BichoHab);
        PonEnSubEstado_In_AtendiendoHabVacio_YendoHastaHab();
    }

    void PonEnSubEstado_In_AtendiendoHabVacio_YendoHastaHab()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoHabVacio(TSubEstadoIndep.SSTI_AHV_YENDO_HASTA_HAB);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_AHV_YENDO_HASTA_HAB);
        // The character approaches the creature itself with USO_APROXIMAR.
        // SubRun_In_AtendiendoHabVacio_YendoHastaHab starts the examination on STE_CUMPLIDO.
        VeABicho(m_BichoHabInAHV.pBicho, VEL_SIGUE_RAPIDO, true/*tipoAnim*/, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoUso.USO_APROXIMAR);
    }
    void PonEnSubEstado_In_AtendiendoHabVacio_Examinando()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoHabVacio(TSubEstadoIndep.SSTI_AHV_EXAMINANDO);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_AHV_EXAMINANDO);
        // The examination sequence runs until the animation manager reports STE_CUMPLIDO.
        PonSecuenciaAle(324u, true);
    }
    void PonEnSubEstado_In_AtendiendoHabVacio_MirandoAlrededorHab()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoHabVacio(TSubEstadoIndep.SSTI_AHV_MIRANDO_ALREDEDOR_HAB);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_AHV_MIRANDO_ALREDEDOR_HAB);

        // Only a polygonal collision volume can be walked around. Any other shape ends the
        // behaviour.
        CVolColision VolCol = m_BichoHabInAHV.pBicho.GetVolColision();
        if(VolCol.GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_POLIGONAL)
        {
            TVector2 VectorDistMinima = new TVector2();
            float fDistVertice;
            float fDistMinima = float.MaxValue;
            int iVerticeMasCercano = -1;
            // The world-space polygon is built from the creature's polygon, position and angle. It
            // is kept in m_PolyInAHV because each later vertex step reuses it.
            CVolColision.InitPolyMundo(m_PolyInAHV, (CVolColisionPoligonal) VolCol, m_BichoHabInAHV.pBicho.GetPos(), m_BichoHabInAHV.pBicho.GetAngulo());
            // Only x and y of the character's position are compared. The vertex with the smallest
            // Dist2Vector wins; the strict less-than keeps the earlier vertex on ties. With no
            // vertices, the index stays -1 and is passed on as is.
            VectorDistMinima.x = m_pBicho.GetPos().x;
            VectorDistMinima.y = m_pBicho.GetPos().y;
            for (uint i=0; i< m_PolyInAHV.GetNVertices(); ++i)
            {
                fDistVertice = GlobalMembers.Dist2Vector(m_PolyInAHV.GetVertex(i), VectorDistMinima);
                if (fDistVertice < fDistMinima)
                {
                    fDistMinima = fDistVertice;
                    iVerticeMasCercano = (int)i;
                }
            }
            TDescriptorPosicion DescPosMasCercano = new TDescriptorPosicion();
            // CalcPosRespVertEnPol fills the descriptor for that vertex and writes the facing
            // angle into m_AngEnVerticeInAHV, which STMAH_YENDO_A_DEST later turns to. A
            // descriptor without a sector ends the behaviour.
            CalcPosRespVertEnPol(iVerticeMasCercano, m_PolyInAHV, m_BichoHabInAHV.pBicho, DescPosMasCercano, ref m_AngEnVerticeInAHV);
            if(DescPosMasCercano.pSector != null)
            {
                // Starts the vertex cycle at the nearest vertex, with CANT_VERTICES_A_MIRAR looks
                // to make.
                m_EstadoMAHInAHV = TEstadoMAH.STMAH_YENDO_A_DEST;
                m_iVertActInAHV = iVerticeMasCercano;
                m_iCantVertMirarInAHV = CANT_VERTICES_A_MIRAR;
                VeAPunto(DescPosMasCercano, VEL_SIGUE_RAPIDO, true/*tipoAnim*/, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
            }
            else
                VuelveAlScriptSiHay();
        }
        else
            VuelveAlScriptSiHay();
    }

    void Run_In_AtendiendoHabVacio()
    {
        // An ally or a non-empty seen creature pre-empts this state. The returns stop the
        // sub-state runner from acting on the same tick.
        if (m_pSentidos.TestHayEventoInteres())
        {
            CASSentidos.TSensacion sensa = m_pSentidos.GetEventoInteres();
            switch (sensa.Evento)
            {
                case CASSentidos.TEvento.EV_VEB_ALIADO:
                case CASSentidos.TEvento.EV_VED_ALIADO:
                    PonEnModo_Independiente_DisparandoTarget(sensa.TargetVisto);
                    return;

                case CASSentidos.TEvento.EV_VEB_HAB_ALIADO:
                    PonEnEstado_In_AtendiendoHab(sensa.TargetVisto.GetBichoVisto());
                    return;
            }
        }
        switch (m_SubEstadoIn)
        {
            case TSubEstadoIndep.SSTI_AHV_YENDO_HASTA_HAB:
                SubRun_In_AtendiendoHabVacio_YendoHastaHab();
                break;
            case TSubEstadoIndep.SSTI_AHV_EXAMINANDO:
                SubRun_In_AtendiendoHabVacio_Examinando();
                break;
            case TSubEstadoIndep.SSTI_AHV_MIRANDO_ALREDEDOR_HAB:
                SubRun_In_AtendiendoHabVacio_MirandoAlrededorHab();
                break;
        }
    }
    void SubRun_In_AtendiendoHabVacio_YendoHastaHab()
    {
        switch (m_pGMov.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                PonEnSubEstado_In_AtendiendoHabVacio_Examinando();
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                VuelveAlScriptSiHay();
                break;
        }
    }
    void SubRun_In_AtendiendoHabVacio_Examinando()
    {
        // The character waits while the sequence runs. Only STE_CUMPLIDO moves on; other animation
        // states do nothing.
        switch (m_pGestorAnimPeaton.GetEstado())
        {
            case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
                break;
            case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
                QuitaSecuenciaAle();
                PonEnSubEstado_In_AtendiendoHabVacio_MirandoAlrededorHab();
                break;
        }
    }
    void SubRun_In_AtendiendoHabVacio_MirandoAlrededorHab()
    {
        // The cycle runs YENDO_A_DEST, then ENCARANDO (turning to m_AngEnVerticeInAHV), then
        // ESPERANDO, then YENDO_A_TRANSICION, which on arrival advances one more vertex and
        // returns to YENDO_A_DEST. As a result, every second vertex is looked at. For example,
        // with 4 vertices, a start at vertex 3 and a count of 3, the looks are at vertices 3, 1
        // and 3.
        switch (m_EstadoMAHInAHV)
        {
            case TEstadoMAH.STMAH_YENDO_A_DEST:
                switch (m_pGMov.GetEstado())
                {
                    case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                    case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                        // sigo
                        break;
                    case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                        VuelveAlScriptSiHay();
                        break;
                    case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                        m_EstadoMAHInAHV = TEstadoMAH.STMAH_ENCARANDO;
                        m_pGMov.GiraSobreMundo(m_AngEnVerticeInAHV, TipoGiro.TIPO_GIRO_RAPIDO);
                        break;
                }
                break;
            case TEstadoMAH.STMAH_YENDO_A_TRANSICION:
                switch (m_pGMov.GetEstado())
                {
                    case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                    case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                        // sigo
                        break;
                    case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                        VuelveAlScriptSiHay();
                        break;
                    case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                        TDescriptorPosicion DescPosMasCercano = new TDescriptorPosicion();
                        // The modulo wraps the index past the last vertex back to 0.
                        m_iVertActInAHV = (int)((m_iVertActInAHV + 1) % m_PolyInAHV.GetNVertices());
                        CalcPosRespVertEnPol(m_iVertActInAHV, m_PolyInAHV, m_BichoHabInAHV.pBicho, DescPosMasCercano, ref m_AngEnVerticeInAHV);
                        if (DescPosMasCercano.pSector != null)
                        {
                            m_EstadoMAHInAHV = TEstadoMAH.STMAH_YENDO_A_DEST;
                            VeAPunto(DescPosMasCercano, VEL_SIGUE_RAPIDO, true/*tipoAnim*/, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
                        }
                        else
                            VuelveAlScriptSiHay();
                        break;
                }
                break;
            case TEstadoMAH.STMAH_ENCARANDO:
                switch (m_pGMov.GetEstado())
                {
                    case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                    case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                        // sigo
                        break;
                    case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                        VuelveAlScriptSiHay();
                        break;
                    case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                        m_EstadoMAHInAHV = TEstadoMAH.STMAH_ESPERANDO;
                        // The timer is set when the turn finishes, and ESPERANDO counts it down.
                        m_iTimerInAHV = TIEMPO_MIRANDO_EN_VERTICE;
                        break;
                }
                break;
            case TEstadoMAH.STMAH_ESPERANDO:
                // The test happens before the decrement. A timer of T therefore fires on the
                // (T+1)th ESPERANDO tick, and a failed descriptor ends the behaviour.
                if (m_iTimerInAHV <= 0)
                {
                    --m_iCantVertMirarInAHV;
                    if (m_iCantVertMirarInAHV > 0)
                    {
                        TDescriptorPosicion DescPosSiguiente = new TDescriptorPosicion();
                        m_iVertActInAHV = (int)((m_iVertActInAHV + 1) % m_PolyInAHV.GetNVertices());
                        CalcPosRespVertEnPol(m_iVertActInAHV, m_PolyInAHV, m_BichoHabInAHV.pBicho, DescPosSiguiente, ref m_AngEnVerticeInAHV);
                        if (DescPosSiguiente.pSector != null)
                        {
                            m_EstadoMAHInAHV = TEstadoMAH.STMAH_YENDO_A_TRANSICION;
                            VeAPunto(DescPosSiguiente, VEL_SIGUE_RAPIDO, true/*tipoAnim*/, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
                        }
                        else
                            VuelveAlScriptSiHay();
                    }
                    else
                        VuelveAlScriptSiHay();
                }
                // This decrement also runs on the tick that fires, leaving -1. The next vertex
                // sets the timer again before ESPERANDO reads it.
                --m_iTimerInAHV;
                break;
        }
    }
}
