public partial class CAlemanScript : CCompor
{
    /// <summary>
    /// Stores what PonEnEstado_In_GranaderoAtacaVentana would set, so the window attack can start
    /// later. That is the reserved global and independent state pair, a copy of the seen target and
    /// a cleared destination. It then hands the exit result to EjecutaEstadoIntermedio instead of
    /// entering the state now.
    /// </summary>
    private void AplazaEstado_In_GranaderoAtacaVentana(CAlemanScript.TAlSaRet AlSaRet, CTargetVisto _TargetVisto)
    {
        m_EstadoGlRes = CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_ENEMIGO_VENTANA;
        m_BichoVistoGAV.CopyFrom(_TargetVisto);
        m_PosDestinoGAV.DP_NULL();
        EjecutaEstadoIntermedio(AlSaRet);
    }

    /// <summary>
    /// Entry to the window attack when only a destination is known. AlSalirDelEstado is asked to
    /// leave the current state first. Any result other than ASR_NORMAL defers the switch through
    /// the Aplaza variant, which keeps the destination. On a normal exit the state is set with
    /// SSTI_NULO, the destination is stored, any old target is forgotten and walking starts.
    /// </summary>
    private void PonEnEstado_In_GranaderoVeHaciaVentana(TDescriptorPosicion _pDescPos)
    {
        CAlemanScript.TAlSaRet alSaRet = AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NULO);
        if (alSaRet != CAlemanScript.TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_In_GranaderoVeHaciaVentana(alSaRet, _pDescPos);
            return;
        }
        SetEstadoIn(CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_ENEMIGO_VENTANA, CAlemanScript.TSubEstadoIndep.SSTI_NULO);
        m_PosDestinoGAV.CopyFrom(_pDescPos);
        m_BichoVistoGAV.Clear();
        // False skips sub-state exit actions: the sub-state is SSTI_NULO here, and
        // SalDelSubEstado_GAV has nothing to undo for it.
        PasaEstado_GAV(CAlemanScript.TSubEstadoIndep.SSTI_GAV_YENDO, false);
    }

    /// <summary>
    /// Same sequence as the destination entry, but it starts from a seen target. The destination is
    /// cleared and the first sub-state is throwing, not walking.
    /// </summary>
    private void PonEnEstado_In_GranaderoAtacaVentana(CTargetVisto _TargetVisto)
    {
        CAlemanScript.TAlSaRet alSaRet = AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NULO);
        if (alSaRet != CAlemanScript.TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_In_GranaderoAtacaVentana(alSaRet, _TargetVisto);
            return;
        }
        SetEstadoIn(CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_ENEMIGO_VENTANA, CAlemanScript.TSubEstadoIndep.SSTI_NULO);
        m_BichoVistoGAV.CopyFrom(_TargetVisto);
        m_PosDestinoGAV.DP_NULL();
        PasaEstado_GAV(CAlemanScript.TSubEstadoIndep.SSTI_GAV_LANZANDO, false);
    }

    /// <summary>
    /// Transition routine for the window attack. It can run the old sub-state's exit actions, then
    /// records the new sub-state and runs its entry actions. Any entry that cannot start clears
    /// bEstadoValido and falls back to MIRANDO_ALREDEDOR. That entry never clears the flag, so the
    /// fallback recursion stops after one extra level.
    /// </summary>
    private void PasaEstado_GAV(CAlemanScript.TSubEstadoIndep _tSubEstado, bool _bLlamaASalirDelEstado = false)
    {
        bool bEstadoValido = true;
        // The exit must run before SetSubEstadoIn, because SalDelSubEstado_GAV switches on
        // m_SubEstadoIn and would otherwise undo the new sub-state instead of the old one.
        if (_bLlamaASalirDelEstado)
        {
            SalDelSubEstado_GAV(_tSubEstado);
        }
        SetSubEstadoIn(_tSubEstado);
        switch (_tSubEstado)
        {
            case CAlemanScript.TSubEstadoIndep.SSTI_GAV_YENDO:
                m_pVigilador.Escanear();
                // Only a VeAPunto result of exactly 1 counts as the walk failing to start. Any
                // other value leaves the creature walking toward m_PosDestinoGAV.
                if (VeAPunto(m_PosDestinoGAV, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true) == 1)
                {
                    bEstadoValido = false;
                }
                break;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAV_LANZANDO:
                // Throwing needs an assigned target; without one the entry is invalid and the
                // creature looks around instead.
                if (m_BichoVistoGAV.Asignado())
                {
                    // The voice line depends on the creature's language flags. When neither German
                    // nor Japanese is set, no sound plays.
                    if (m_pBicho.GetHabloEnAleman())
                    {
                        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'L', '0', '7'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "AL07", 0.75f);
                    }
                    else if (m_pBicho.GetHabloEnJapones())
                    {
                        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('J', 'P', '0', '7'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "JP07", 0.75f);
                    }
                    // The animation follows posture: 490 when standing, 491 when crouched. The
                    // timer gets that sequence's frame count, so the grenade is released once
                    // SubRun_SSTI_GAV_LANZANDO has counted it down. For example, a 40-frame
                    // sequence releases on the 40th tick.
                    m_pGestorAnimPeaton.PonSecuencia((uint)((!m_pBicho.EstaAgachado()) ? 490 : 491));
                    m_uTimerGAV = (uint)m_pGestorAnimPeaton.GetNumFramesSecuencia((uint)((!m_pBicho.EstaAgachado()) ? 490 : 491));
                    // Keeps the head aimed at the target's position for the whole throw.
                    m_pVigilador.FijaVistaEnPunto(m_BichoVistoGAV.GetDescPosBicho(), 73u);
                }
                else
                {
                    bEstadoValido = false;
                }
                break;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAV_ESPERA_TRAS_LANZAR:
                // The head is only fixed when a target is still assigned, but the wait timer is
                // set in every case.
                if (m_BichoVistoGAV.Asignado())
                {
                    m_pVigilador.FijaVistaEnPunto(m_BichoVistoGAV.GetDescPosBicho(), 73u);
                }
                m_uTimerGAV = CAlemanScript.TICKS_HASTA_OTRO_GOLPE;
                break;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAV_MIRANDO_ALREDEDOR:
                m_pVigilador.MirarAlrededor();
                // Looking around lasts 100 quiet ticks before the creature returns to its script.
                m_uTimerGAV = 100u;
                break;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAV_REMATA_FAENA:
                // Picks the next window to attack. The twin of the current target is used if one
                // exists. A window still marked in the scenario as its twin overrides it and also
                // clears the target. If neither is found, the destination is the freshly built
                // descriptor.
                if (m_BichoVistoGAV.Asignado())
                {
                    TDescriptorPosicion pDescPos = new TDescriptorPosicion();
                    CBicho ventanaGemelaBicho = m_BichoVistoGAV.GetBicho();
                    CBicho bicho_Gemelo;
                    if ((bicho_Gemelo = DameVentanaGemela(ventanaGemelaBicho)) != null)
                    {
                        pDescPos.CopyFrom(bicho_Gemelo.GetpDescPos());
                    }
                    bicho_Gemelo = TestQuedaAlgunaVentanaMarcadaEnElEscenarioGemelaDeEsta(m_BichoVistoGAV.GetBicho());
                    if (bicho_Gemelo != null)
                    {
                        pDescPos.CopyFrom(bicho_Gemelo.GetpDescPos());
                        m_BichoVistoGAV.Clear();
                    }
                    m_PosDestinoGAV.CopyFrom(pDescPos);
                    m_pVigilador.Escanear();
                    // True here runs the exit actions of REMATA_FAENA, which was just set: the
                    // head is freed and movement is stopped before the new walk starts.
                    PasaEstado_GAV(CAlemanScript.TSubEstadoIndep.SSTI_GAV_YENDO, true);
                }
                else
                {
                    bEstadoValido = false;
                }
                break;
            default:
                bEstadoValido = false;
                break;
        }
        // The fallback passes true so the exit actions of the sub-state just set undo its partial
        // entry, such as a started move or a fixed gaze.
        if (!bEstadoValido)
        {
            PasaEstado_GAV(CAlemanScript.TSubEstadoIndep.SSTI_GAV_MIRANDO_ALREDEDOR, true);
        }
    }

    /// <summary>
    /// Undoes what each sub-state's entry set up, keyed on the current m_SubEstadoIn. Every
    /// window-attack sub-state frees the head. Walking and finishing also stop movement, and
    /// throwing removes its animation if it is still playing. Any other sub-state has nothing to
    /// undo.
    /// </summary>
    private void SalDelSubEstado_GAV(CAlemanScript.TSubEstadoIndep _tSiguienteSubEstado)
    {
        switch (m_SubEstadoIn)
        {
            case CAlemanScript.TSubEstadoIndep.SSTI_GAV_YENDO:
                m_pVigilador.SetCabezaLibre();
                m_pGMov.Para();
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAV_LANZANDO:
                QuitaSecuenciaAleSiPuesta();
                m_pVigilador.SetCabezaLibre();
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAV_ESPERA_TRAS_LANZAR:
                m_pVigilador.SetCabezaLibre();
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAV_MIRANDO_ALREDEDOR:
                m_pVigilador.SetCabezaLibre();
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAV_REMATA_FAENA:
                m_pVigilador.SetCabezaLibre();
                m_pGMov.Para();
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// Per-tick dispatcher that runs the handler for the current window-attack sub-state. Any other
    /// sub-state does nothing.
    /// </summary>
    private void Run_In_GranaderoAtacaVentana()
    {
        switch (m_SubEstadoIn)
        {
            case CAlemanScript.TSubEstadoIndep.SSTI_GAV_YENDO:
                SubRun_SSTI_GAV_YENDO();
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAV_LANZANDO:
                SubRun_SSTI_GAV_LANZANDO();
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAV_ESPERA_TRAS_LANZAR:
                SubRun_SSTI_GAV_ESPERA_TRAS_LANZAR();
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAV_MIRANDO_ALREDEDOR:
                SubRun_SSTI_GAV_MIRANDO_ALREDEDOR();
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAV_REMATA_FAENA:
                SubRun_SSTI_GAV_REMATA_FAENA();
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// Walking tick. It reads at most one event of interest per tick. A seen interesting window, or
    /// an ally leaning out of a window (mapped to that window's twin), gives a candidate window.
    /// Such an event also skips the vigilance check for this tick. Otherwise,
    /// TestSucedeAlgoEnVigilancia returning true ends the tick before the movement state is read.
    /// </summary>
    private void SubRun_SSTI_GAV_YENDO()
    {
        bool bContinuar = true;
        bool bSinEventoUtil = true;
        CBicho pVentana = null;
        if (m_pSentidos.TestHayEventoInteres())
        {
            CASSentidos.TSensacion eventoInteres = m_pSentidos.GetEventoInteres(true);
            switch (eventoInteres.Evento)
            {
                case CASSentidos.TEvento.EV_VEB_VENTANA_INTERESANTE:
                    pVentana = eventoInteres.TargetVisto.GetBicho();
                    bSinEventoUtil = false;
                    break;
                case CASSentidos.TEvento.EV_VED_ALIADO:
                {
                    CBicho bichoAunqueSeaDummy = eventoInteres.TargetVisto.GetBichoAunqueSeaDummy();
                    if (bichoAunqueSeaDummy != null && bichoAunqueSeaDummy.CompruebaEstaMirandoPorVentana())
                    {
                        CBicho bichoVentanaAsomado = bichoAunqueSeaDummy.GetBichoVentanaAsomado();
                        if (bichoVentanaAsomado != null)
                        {
                            // An ally only yields a candidate if the window it leans from has a
                            // twin. With no twin the event is consumed but treated as not useful.
                            pVentana = DameVentanaGemela(bichoVentanaAsomado);
                            if (pVentana != null)
                            {
                                bSinEventoUtil = false;
                            }
                        }
                    }
                    break;
                }
            }
        }
        if (bSinEventoUtil && TestSucedeAlgoEnVigilancia(false))
        {
            bContinuar = false;
        }
        if (bContinuar)
        {
            // Decisions are only taken while the move is running, finished or failed. Any other
            // movement state leaves the walk untouched this tick.
            switch (m_pGMov.GetEstado())
            {
                case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                    if (pVentana != null)
                    {
                        // Squared distances avoid a square root. With a minimum distance of 12,
                        // the squared distance is compared with 144, so a window 10 units away
                        // (100) starts the throw.
                        if (Misc.Dist2Bichos(m_pBicho, pVentana) < m_fParGlobalMinDistLanzamientoGAV * m_fParGlobalMinDistLanzamientoGAV)
                        {
                            m_BichoVistoGAV.Asigna(pVentana);
                            PasaEstado_GAV(CAlemanScript.TSubEstadoIndep.SSTI_GAV_LANZANDO, true);
                            return;
                        }
                    }
                    else if (Misc.Dist2BichoADescPos(m_pBicho, m_PosDestinoGAV) < m_fParGlobalMinDistLanzamientoGAV * m_fParGlobalMinDistLanzamientoGAV)
                    {
                        // With no candidate window but within range of the destination, the line
                        // of sight is tested from eye level. The eye point is the dummy's position
                        // when the creature is looking through a window and has a dummy, and its
                        // own position otherwise.
                        TDescriptorPosicion descPosOjos = new TDescriptorPosicion((m_pBicho.CompruebaEstaMirandoPorVentana() && m_pBicho.GetDummy() != null) ? m_pBicho.GetDummy().GetDescPos() : m_pBicho.GetpDescPos());
                        // Raising z by the collision volume's height turns the foot position into
                        // eye height for the visibility test.
                        descPosOjos.Posicion.z += m_pBicho.GetVolColision().GetAltura();
                        if (TestVisibilidad.TestVisibilidadPosicion(descPosOjos, m_PosDestinoGAV.Posicion, null, null))
                        {
                            // The attack switches to finishing only when an exterior window is
                            // found near the destination. Otherwise the creature keeps walking.
                            CBicho pVentanaExterior = BuscaVentanaExteriorCercana(m_PosDestinoGAV);
                            if (pVentanaExterior != null)
                            {
                                m_BichoVistoGAV.Asigna(pVentanaExterior);
                                // False skips the walking exit actions here. REMATA_FAENA's entry
                                // immediately re-enters walking with its own exit actions, which
                                // stop movement and free the head.
                                PasaEstado_GAV(CAlemanScript.TSubEstadoIndep.SSTI_GAV_REMATA_FAENA, false);
                                return;
                            }
                        }
                    }
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    // Arriving and failing to move both end in looking around, with the walking
                    // exit actions run.
                    PasaEstado_GAV(CAlemanScript.TSubEstadoIndep.SSTI_GAV_MIRANDO_ALREDEDOR, true);
                    return;
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    PasaEstado_GAV(CAlemanScript.TSubEstadoIndep.SSTI_GAV_MIRANDO_ALREDEDOR, true);
                    break;
                default:
                    return;
            }
        }
    }

    /// <summary>
    /// Throwing tick. A window or ally event skips the vigilance check. It refreshes the target
    /// only when the event concerns the same creature, or its dummy. When the timer expires, nearby
    /// windows are unmarked, the grenade is placed through the window and one grenade is spent.
    /// </summary>
    private void SubRun_SSTI_GAV_LANZANDO()
    {
        bool bContinuar = true;
        bool bSinEventoUtil = true;
        if (m_pSentidos.TestHayEventoInteres())
        {
            CASSentidos.TSensacion eventoInteres = m_pSentidos.GetEventoInteres(true);
            if (eventoInteres.Evento == CASSentidos.TEvento.EV_VEB_VENTANA_INTERESANTE || eventoInteres.Evento == CASSentidos.TEvento.EV_VED_ALIADO)
            {
                // Comparing by GetBichoAunqueSeaDummy lets a dummy and its owner count as the same
                // target.
                if (eventoInteres.TargetVisto.GetBichoAunqueSeaDummy() == m_BichoVistoGAV.GetBichoAunqueSeaDummy())
                {
                    m_BichoVistoGAV.CopyFrom(eventoInteres.TargetVisto);
                }
                bSinEventoUtil = false;
            }
        }
        if (bSinEventoUtil && TestSucedeAlgoEnVigilancia(false))
        {
            bContinuar = false;
        }
        if (bContinuar)
        {
            bool bSinObjetivo = false;
            if (!m_BichoVistoGAV.Asignado())
            {
                bSinObjetivo = true;
            }
            if (!bSinObjetivo)
            {
                // The timer is decremented first and then tested, so a value of N fires on the Nth
                // tick and a value of 0 fires at once.
                if (m_uTimerGAV != 0u)
                {
                    m_uTimerGAV -= 1u;
                }
                if (m_uTimerGAV == 0u)
                {
                    DesmarcaVentanasCercanas(m_BichoVistoGAV.GetBicho());
                    MeteGranadaPorLaVentana(m_pBicho, m_BichoVistoGAV.GetBicho(), RADIO_EXPLOSION_INTERIOR);
                    m_uNumGranadas -= 1u;
                    // With 3 grenades: after the first throw 2 remain and the creature waits;
                    // after the third the count is 0 and control goes back to the script.
                    if (m_uNumGranadas != 0u)
                    {
                        PasaEstado_GAV(CAlemanScript.TSubEstadoIndep.SSTI_GAV_ESPERA_TRAS_LANZAR, true);
                    }
                    else
                    {
                        VuelveAlScriptSiHay();
                    }
                }
            }
            if (bSinObjetivo)
            {
                // False skips the throwing exit actions, so QuitaSecuenciaAleSiPuesta is not
                // called on this path.
                PasaEstado_GAV(CAlemanScript.TSubEstadoIndep.SSTI_GAV_MIRANDO_ALREDEDOR, false);
            }
        }
    }

    /// <summary>
    /// Wait-after-throw tick. bObjetivoVisto is local, so only an event read on the tick the timer
    /// reaches zero sends the creature back to throwing. A window event read on an earlier tick
    /// still replaces m_BichoVistoGAV, which the next throw will use.
    /// </summary>
    private void SubRun_SSTI_GAV_ESPERA_TRAS_LANZAR()
    {
        bool bContinuar = true;
        bool bObjetivoVisto = false;
        if (m_pSentidos.TestHayEventoInteres())
        {
            CASSentidos.TSensacion eventoInteres = m_pSentidos.GetEventoInteres(true);
            switch (eventoInteres.Evento)
            {
                case CASSentidos.TEvento.EV_VEB_VENTANA_INTERESANTE:
                    m_BichoVistoGAV.CopyFrom(eventoInteres.TargetVisto);
                    bObjetivoVisto = true;
                    break;
                case CASSentidos.TEvento.EV_VED_ALIADO:
                    if (eventoInteres.TargetVisto.Asignado() && eventoInteres.TargetVisto.GetBichoAunqueSeaDummy().CompruebaEstaMirandoPorVentana())
                    {
                        // An ally event only counts when the window the ally leans from is the
                        // twin of the current target.
                        if (eventoInteres.TargetVisto.GetBichoAunqueSeaDummy().GetBichoVentanaAsomado() == DameVentanaGemela(m_BichoVistoGAV.GetBicho()))
                        {
                            bObjetivoVisto = true;
                        }
                    }
                    break;
            }
        }
        if (!bObjetivoVisto && TestSucedeAlgoEnVigilancia(false))
        {
            bContinuar = false;
        }
        if (bContinuar)
        {
            if (m_uTimerGAV != 0u)
            {
                m_uTimerGAV -= 1u;
            }
            if (m_uTimerGAV == 0u)
            {
                if (bObjetivoVisto)
                {
                    // False skips the waiting exit action, so the head stays fixed on the target
                    // into the next throw.
                    PasaEstado_GAV(CAlemanScript.TSubEstadoIndep.SSTI_GAV_LANZANDO, false);
                }
                else
                {
                    // No confirmation of the target moves to REMATA_FAENA, whose entry picks the
                    // next window and starts walking there.
                    PasaEstado_GAV(CAlemanScript.TSubEstadoIndep.SSTI_GAV_REMATA_FAENA, true);
                }
            }
        }
    }

    private void SubRun_SSTI_GAV_MIRANDO_ALREDEDOR()
    {
        // The countdown only advances on ticks with no vigilance event. From 100, control returns
        // to the script after 100 quiet ticks.
        if (!TestSucedeAlgoEnVigilancia(false))
        {
            if (m_uTimerGAV != 0u)
            {
                m_uTimerGAV -= 1u;
            }
            if (m_uTimerGAV == 0u)
            {
                VuelveAlScriptSiHay();
            }
        }
    }

    private void SubRun_SSTI_GAV_REMATA_FAENA()
    {
        // Finishing tick: arrival leads to looking around and a failed move returns straight to
        // the script. Any other movement state just waits.
        if (!TestSucedeAlgoEnVigilancia(false))
        {
            switch (m_pGMov.GetEstado())
            {
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    PasaEstado_GAV(CAlemanScript.TSubEstadoIndep.SSTI_GAV_MIRANDO_ALREDEDOR, true);
                    return;
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    VuelveAlScriptSiHay();
                    return;
                default:
                    return;
            }
        }
    }

    /// <summary>
    /// Exit hook for the group attack; it delegates to SalDelSubEstado_GAG with the next sub-state.
    /// </summary>
    private void AlSalirDelSubEstadoActual_In_GranaderoAtacaGrupo(CAlemanScript.TSubEstadoIndep _tSiguienteSubEstado)
    {
        SalDelSubEstado_GAG(_tSiguienteSubEstado);
    }

    /// <summary>
    /// Deferred entry for walking toward a group: it reserves the group-attack state, stores the
    /// position and clears any target.
    /// </summary>
    private void AplazaEstado_In_GranaderoVeHaciaGrupo(CAlemanScript.TAlSaRet AlSaRet, TDescriptorPosicion _pDescPos)
    {
        m_EstadoGlRes = CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_GRUPO;
        m_DescPosGrupoGAG.CopyFrom(_pDescPos);
        m_BichoVistoGAG.Clear();
        EjecutaEstadoIntermedio(AlSaRet);
    }

    /// <summary>
    /// Deferred entry for throwing at a seen group: the position is cleared and the target is
    /// assigned.
    /// </summary>
    private void AplazaEstado_In_GranaderoAtacaGrupo(CAlemanScript.TAlSaRet AlSaRet, CTargetVisto _pTarget)
    {
        m_EstadoGlRes = CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_GRUPO;
        m_DescPosGrupoGAG.DP_NULL();
        m_BichoVistoGAG.Asigna(_pTarget);
        EjecutaEstadoIntermedio(AlSaRet);
    }

    /// <summary>
    /// Deferred entry for attacking a position. It reserves STI_GRANADERO_ATACA_GRUPO and stores
    /// the same fields as AplazaEstado_In_GranaderoVeHaciaGrupo.
    /// </summary>
    private void AplazaEstado_In_GranaderoAtacaPos(CAlemanScript.TAlSaRet AlSaRet, TDescriptorPosicion _pDescPos)
    {
        m_EstadoGlRes = CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_GRUPO;
        m_DescPosGrupoGAG.CopyFrom(_pDescPos);
        m_BichoVistoGAG.Clear();
        EjecutaEstadoIntermedio(AlSaRet);
    }

    /// <summary>
    /// Entry for walking toward a group position, using the same leave-or-defer sequence as the
    /// window entries.
    /// </summary>
    private void PonEnEstado_In_GranaderoVeHaciaGrupo(TDescriptorPosicion _pDescPos)
    {
        CAlemanScript.TAlSaRet alSaRet = AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NULO);
        if (alSaRet != CAlemanScript.TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_In_GranaderoVeHaciaGrupo(alSaRet, _pDescPos);
            return;
        }
        SetEstadoIn(CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_GRUPO, CAlemanScript.TSubEstadoIndep.SSTI_NULO);
        m_DescPosGrupoGAG.CopyFrom(_pDescPos);
        m_BichoVistoGAG.Clear();
        PasaEstado_GAG(CAlemanScript.TSubEstadoIndep.SSTI_GAG_YENDO, false);
    }

    /// <summary>
    /// Entry for throwing at a seen group. No destination is kept, and the target's position is
    /// taken when the throw sub-state starts.
    /// </summary>
    private void PonEnEstado_In_GranaderoAtacaGrupo(CTargetVisto _pTarget)
    {
        CAlemanScript.TAlSaRet alSaRet = AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NULO);
        if (alSaRet != CAlemanScript.TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_In_GranaderoAtacaGrupo(alSaRet, _pTarget);
            return;
        }
        SetEstadoIn(CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_GRUPO, CAlemanScript.TSubEstadoIndep.SSTI_NULO);
        m_DescPosGrupoGAG.DP_NULL();
        m_BichoVistoGAG.Asigna(_pTarget);
        PasaEstado_GAG(CAlemanScript.TSubEstadoIndep.SSTI_GAG_LANZANDO, false);
    }

    /// <summary>
    /// Entry for throwing at a fixed position. It uses the group-attack state with the LANZANDO_POS
    /// sub-state, and no target is assigned.
    /// </summary>
    private void PonEnEstado_In_GranaderoAtacaPos(TDescriptorPosicion _pDescPos)
    {
        CAlemanScript.TAlSaRet alSaRet = AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NULO);
        if (alSaRet != CAlemanScript.TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_In_GranaderoAtacaPos(alSaRet, _pDescPos);
            return;
        }
        SetEstadoIn(CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_GRUPO, CAlemanScript.TSubEstadoIndep.SSTI_NULO);
        m_DescPosGrupoGAG.CopyFrom(_pDescPos);
        m_BichoVistoGAG.Clear();
        PasaEstado_GAG(CAlemanScript.TSubEstadoIndep.SSTI_GAG_LANZANDO_POS, false);
    }

    /// <summary>
    /// Transition routine for the group attack. Successful throw, wait and look-around entries
    /// return early, which skips the fallback. Both throw entries stop movement, fix the gaze and
    /// create a danger zone at the throw point.
    /// </summary>
    private void PasaEstado_GAG(CAlemanScript.TSubEstadoIndep _tSubEstado, bool _bLlamaASalirDelEstado = false)
    {
        bool bEstadoValido = true;
        if (_bLlamaASalirDelEstado)
        {
            SalDelSubEstado_GAG(_tSubEstado);
        }
        SetSubEstadoIn(_tSubEstado);
        switch (_tSubEstado)
        {
            case CAlemanScript.TSubEstadoIndep.SSTI_GAG_YENDO:
                m_pVigilador.Escanear();
                if (VeAPunto(m_DescPosGrupoGAG, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true) == 1)
                {
                    bEstadoValido = false;
                }
                break;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAG_LANZANDO:
                // Without an assigned target this case breaks with bEstadoValido still true, so
                // there is no fallback. The sub-state stays LANZANDO, and on the next tick
                // SubRun_SSTI_GAG_LANZANDO sees no target and goes back to walking.
                if (m_BichoVistoGAG.Asignado())
                {
                    if (m_pBicho.GetHabloEnAleman())
                    {
                        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'L', '0', '7'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "AL07", 0.75f);
                    }
                    else if (m_pBicho.GetHabloEnJapones())
                    {
                        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('J', 'P', '0', '7'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "JP07", 0.75f);
                    }
                    PonSecuenciaAle((uint)((!m_pBicho.EstaAgachado()) ? 490 : 491), false);
                    // The timer takes the frame count of the posture-chosen sequence (490
                    // standing, 491 crouched), so the release matches the animation length.
                    m_uTimerGAG = (uint)m_pGestorAnimPeaton.GetNumFramesSecuencia((uint)((!m_pBicho.EstaAgachado()) ? 490 : 491));
                    m_pGMov.Para();
                    m_pVigilador.FijaVistaEnPunto(m_BichoVistoGAG.GetDescPosBicho(), 73u);
                    // The target's position is copied into m_DescPosGrupoGAG first, so the danger
                    // zone and the later grenade use the same point.
                    m_DescPosGrupoGAG.CopyFrom(m_BichoVistoGAG.GetDescPosBicho());
                    Pri_CreaZonaPeligrosa(m_DescPosGrupoGAG);
                    return;
                }
                break;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAG_LANZANDO_POS:
                // A position counts as usable only if it has a sector. A null sector makes the
                // entry invalid and leads to looking around.
                if (m_DescPosGrupoGAG.pSector != null)
                {
                    if (m_pBicho.GetHabloEnAleman())
                    {
                        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'L', '0', '7'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "AL07", 0.75f);
                    }
                    else if (m_pBicho.GetHabloEnJapones())
                    {
                        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('J', 'P', '0', '7'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "JP07", 0.75f);
                    }
                    PonSecuenciaAle((uint)((!m_pBicho.EstaAgachado()) ? 490 : 491), false);
                    m_uTimerGAG = (uint)m_pGestorAnimPeaton.GetNumFramesSecuencia((uint)((!m_pBicho.EstaAgachado()) ? 490 : 491));
                    m_pGMov.Para();
                    m_pVigilador.FijaVistaEnPunto(m_DescPosGrupoGAG, 73u);
                    Pri_CreaZonaPeligrosa(m_DescPosGrupoGAG);
                    return;
                }
                bEstadoValido = false;
                break;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAG_ESPERA_TRAS_LANZAR:
                // The wait length comes from TICKS_ESPERA_TRAS_LANZAR, which is separate from the
                // window attack's TICKS_HASTA_OTRO_GOLPE.
                m_uTimerGAG = TICKS_ESPERA_TRAS_LANZAR;
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAG_MIRANDO_ALREDEDOR:
                m_pVigilador.MirarAlrededor();
                m_uTimerGAG = 100u;
                return;
            default:
                bEstadoValido = false;
                break;
        }
        if (!bEstadoValido)
        {
            PasaEstado_GAG(CAlemanScript.TSubEstadoIndep.SSTI_GAG_MIRANDO_ALREDEDOR, true);
        }
    }

    /// <summary>
    /// Undoes each group sub-state's entry: the head is always freed, walking also stops movement,
    /// and both throw sub-states remove their animation. Any other sub-state has nothing to undo.
    /// </summary>
    private void SalDelSubEstado_GAG(CAlemanScript.TSubEstadoIndep _tSiguienteSubEstado)
    {
        switch (m_SubEstadoIn)
        {
            case CAlemanScript.TSubEstadoIndep.SSTI_GAG_YENDO:
                m_pVigilador.SetCabezaLibre();
                m_pGMov.Para();
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAG_LANZANDO:
                QuitaSecuenciaAle();
                m_pVigilador.SetCabezaLibre();
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAG_LANZANDO_POS:
                QuitaSecuenciaAle();
                m_pVigilador.SetCabezaLibre();
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAG_ESPERA_TRAS_LANZAR:
                m_pVigilador.SetCabezaLibre();
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAG_MIRANDO_ALREDEDOR:
                m_pVigilador.SetCabezaLibre();
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// Per-tick dispatcher for the group-attack sub-states. Any other sub-state does nothing.
    /// </summary>
    private void Run_In_GranaderoAtacaGrupo()
    {
        switch (m_SubEstadoIn)
        {
            case CAlemanScript.TSubEstadoIndep.SSTI_GAG_YENDO:
                SubRun_SSTI_GAG_YENDO();
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAG_LANZANDO:
                SubRun_SSTI_GAG_LANZANDO();
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAG_LANZANDO_POS:
                SubRun_SSTI_GAG_LANZANDO_POS();
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAG_ESPERA_TRAS_LANZAR:
                SubRun_SSTI_GAG_ESPERA_TRAS_LANZAR();
                return;
            case CAlemanScript.TSubEstadoIndep.SSTI_GAG_MIRANDO_ALREDEDOR:
                SubRun_SSTI_GAG_MIRANDO_ALREDEDOR();
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// Walking tick for the group attack. Only an EV_VEB_GRUPO_ALIADO event gives a candidate and
    /// skips the vigilance check. Other events are consumed and ignored.
    /// </summary>
    private void SubRun_SSTI_GAG_YENDO()
    {
        bool bContinuar = true;
        bool bSinEventoUtil = true;
        CBicho pGrupo = null;
        if (m_pSentidos.TestHayEventoInteres())
        {
            CASSentidos.TSensacion eventoInteres = m_pSentidos.GetEventoInteres(true);
            if (eventoInteres.Evento == CASSentidos.TEvento.EV_VEB_GRUPO_ALIADO)
            {
                pGrupo = eventoInteres.TargetVisto.GetBicho();
                bSinEventoUtil = false;
            }
        }
        if (bSinEventoUtil && TestSucedeAlgoEnVigilancia(false))
        {
            bContinuar = false;
        }
        if (bContinuar)
        {
            switch (m_pGMov.GetEstado())
            {
                case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                    if (pGrupo != null)
                    {
                        // This uses the same squared-range test as the window attack, but with
                        // m_fParGlobalMinDistLanzamientoGAG.
                        if (Misc.Dist2Bichos(m_pBicho, pGrupo) < m_fParGlobalMinDistLanzamientoGAG * m_fParGlobalMinDistLanzamientoGAG)
                        {
                            m_BichoVistoGAG.Asigna(pGrupo);
                            PasaEstado_GAG(CAlemanScript.TSubEstadoIndep.SSTI_GAG_LANZANDO, true);
                            return;
                        }
                    }
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    PasaEstado_GAG(CAlemanScript.TSubEstadoIndep.SSTI_GAG_MIRANDO_ALREDEDOR, true);
                    return;
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    PasaEstado_GAG(CAlemanScript.TSubEstadoIndep.SSTI_GAG_MIRANDO_ALREDEDOR, true);
                    break;
                default:
                    return;
            }
        }
    }

    /// <summary>
    /// Group throw tick; it has no event or vigilance checks. The target's position is copied every
    /// tick, so the grenade lands where the group is at release. The world's launcher gets the
    /// grenade if one exists, but the count drops either way.
    /// </summary>
    private void SubRun_SSTI_GAG_LANZANDO()
    {
        bool bSinObjetivo = false;
        if (!m_BichoVistoGAG.Asignado())
        {
            bSinObjetivo = true;
        }
        if (!bSinObjetivo)
        {
            m_DescPosGrupoGAG.CopyFrom(m_BichoVistoGAG.GetDescPos());
            if (m_uTimerGAG != 0u)
            {
                m_uTimerGAG -= 1u;
            }
            if (m_uTimerGAG == 0u)
            {
                TDescriptorPosicion descriptorPosicion = m_DescPosGrupoGAG;
                CLanzadorGranadas lanzadorGranadas = Globals.g_pMundo.GetLanzadorGranadas();
                if (lanzadorGranadas != null)
                {
                    lanzadorGranadas.InsertaGranada(descriptorPosicion, CAlemanScript.TICKS_HASTA_EXPLOSION, RADIO_EXPLOSION_EXTERIOR, m_pBicho);
                }
                m_uNumGranadas -= 1u;
                if (m_uNumGranadas == 0u)
                {
                    // On the last grenade, that flag bit is cleared from the creature before
                    // control returns to the script.
                    m_pBicho.GetFlags().Clear(16777216u);
                    VuelveAlScriptSiHay();
                }
                else
                {
                    PasaEstado_GAG(CAlemanScript.TSubEstadoIndep.SSTI_GAG_ESPERA_TRAS_LANZAR, true);
                }
            }
        }
        if (bSinObjetivo)
        {
            // Losing the target sends the creature back to walking toward the last stored group
            // position.
            PasaEstado_GAG(CAlemanScript.TSubEstadoIndep.SSTI_GAG_YENDO, true);
        }
    }

    /// <summary>
    /// Positional throw tick. There is no target to track, so the grenade goes to the stored
    /// position when the timer expires. Both branches return to the script after one throw; only
    /// the last grenade also clears the flag bit.
    /// </summary>
    private void SubRun_SSTI_GAG_LANZANDO_POS()
    {
        if (m_uTimerGAG != 0u)
        {
            m_uTimerGAG -= 1u;
        }
        if (m_uTimerGAG == 0u)
        {
            TDescriptorPosicion descriptorPosicion = m_DescPosGrupoGAG;
            CLanzadorGranadas lanzadorGranadas = Globals.g_pMundo.GetLanzadorGranadas();
            if (lanzadorGranadas != null)
            {
                lanzadorGranadas.InsertaGranada(descriptorPosicion, CAlemanScript.TICKS_HASTA_EXPLOSION, RADIO_EXPLOSION_EXTERIOR, m_pBicho);
            }
            m_uNumGranadas -= 1u;
            if (m_uNumGranadas == 0u)
            {
                m_pBicho.GetFlags().Clear(16777216u);
                VuelveAlScriptSiHay();
            }
            else
            {
                VuelveAlScriptSiHay();
            }
        }
    }

    /// <summary>
    /// Wait tick for the group attack. A group event refreshes both target and position.
    /// bGrupoVisto is local, so only an event on the tick the timer expires leads to another throw.
    /// Otherwise the creature walks toward the last stored position.
    /// </summary>
    private void SubRun_SSTI_GAG_ESPERA_TRAS_LANZAR()
    {
        bool bContinuar = true;
        bool bGrupoVisto = false;
        if (m_pSentidos.TestHayEventoInteres())
        {
            CASSentidos.TSensacion eventoInteres = m_pSentidos.GetEventoInteres(true);
            if (eventoInteres.Evento == CASSentidos.TEvento.EV_VEB_GRUPO_ALIADO)
            {
                m_BichoVistoGAG.CopyFrom(eventoInteres.TargetVisto);
                m_DescPosGrupoGAG.CopyFrom(m_BichoVistoGAG.GetDescPos());
                bGrupoVisto = true;
            }
        }
        if (!bGrupoVisto && TestSucedeAlgoEnVigilancia(false))
        {
            bContinuar = false;
        }
        if (bContinuar)
        {
            if (m_uTimerGAG != 0u)
            {
                m_uTimerGAG -= 1u;
            }
            if (m_uTimerGAG == 0u)
            {
                if (bGrupoVisto)
                {
                    PasaEstado_GAG(CAlemanScript.TSubEstadoIndep.SSTI_GAG_LANZANDO, true);
                    return;
                }
                PasaEstado_GAG(CAlemanScript.TSubEstadoIndep.SSTI_GAG_YENDO, true);
            }
        }
    }

    private void SubRun_SSTI_GAG_MIRANDO_ALREDEDOR()
    {
        // The countdown only advances on quiet ticks. From 100, control returns to the script
        // after 100 ticks with no vigilance event.
        if (!TestSucedeAlgoEnVigilancia(false))
        {
            if (m_uTimerGAG != 0u)
            {
                m_uTimerGAG -= 1u;
            }
            if (m_uTimerGAG == 0u)
            {
                VuelveAlScriptSiHay();
            }
        }
    }

    /// <summary>
    /// Exit hook for the position-to-position attack; it delegates to SalDelSubEstado_GAPDP with
    /// the next sub-state.
    /// </summary>
    private void AlSalirDelSubEstadoActual_In_GranaderoAtacaPosDesdePos(CAlemanScript.TSubEstadoIndep _tSiguienteSubEstado)
    {
        SalDelSubEstado_GAPDP(_tSiguienteSubEstado);
    }
}
