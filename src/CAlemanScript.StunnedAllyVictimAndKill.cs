/*
 * Drives several independent behaviours of one character as tick-driven state machines: handling
 * tobacco, attending a stunned ally, attending a victim, shooting to kill, and recovering from a
 * wound. Each behaviour has an entry method that first calls AlSalirDelEstado. If that returns
 * non-zero, the entry is deferred: the target state goes into m_EstadoGlRes/m_EstadoInRes and
 * EjecutaEstadoIntermedio takes over. Otherwise the entry sets m_SubEstadoIn, and each tick a Run_
 * method dispatches on it to a SubRun_ method. That method polls the movement, vigilance, shooter,
 * animation or death manager and switches substate or hands control back to the script.
 */
using UnityEngine;


#region MIS_USINGS
using static CAlemanScript;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
#endregion

public partial class CAlemanScript : CCompor
{
    /// <summary>
    /// Enters the smoking substate at phase 1, picking the lighting-up sequence from the current
    /// posture. The phase timer is that sequence's frame count. Callers pass false to skip the exit
    /// handler for the current substate.
    /// </summary>
    private void PonEnSubEstado_In_AtendiendoTabaco_FumaPitillo(bool _bLLamaSalir = true)
    {
        if (_bLLamaSalir)
            AlSalirDelSubEstadoActual_In_AtendiendoTabaco(TSubEstadoIndep.SSTI_ATT_FUMA_PITILLO);
        m_pGMov.Para();
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATT_FUMA_PITILLO);
        m_uFaseAnimFumar = 1u;
        // Agachado and tumbado share one sequence. Postures not listed here start no sequence and
        // leave m_iTimerInATT unchanged.
        switch (m_pBicho.GetGEL().GetEstadoLogico())
        {
            case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
                PonSecuenciaAle(461u);
                m_iTimerInATT = m_pGestorAnimPeaton.GetNumFramesSecuencia(461u);
                break;
            case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
            case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
                PonSecuenciaAle(467u);
                m_iTimerInATT = m_pGestorAnimPeaton.GetNumFramesSecuencia(467u);
                break;
            case CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO:
                PonSecuenciaAle(464u);
                m_iTimerInATT = m_pGestorAnimPeaton.GetNumFramesSecuencia(464u);
                break;
        }
    }
    /// <summary>
    /// Any vigilance event reported by TestSucedeAlgoEnVigilancia takes priority and suppresses
    /// this tick's substate work.
    /// </summary>
    private void Run_In_AtendiendoTabaco()
    {
        if (TestSucedeAlgoEnVigilancia(false))
            return;
        switch (m_SubEstadoIn)
        {
            default:
                break;
            case TSubEstadoIndep.SSTI_ATT_YENDO_HASTA_TABACO:
                SubRun_In_AtendiendoTabaco_YendoHastaTabaco();
                break;
            case TSubEstadoIndep.SSTI_ATT_MIRANDO_FIJO:
                SubRun_In_AtendiendoTabaco_MirandoFijo();
                break;
            case TSubEstadoIndep.SSTI_ATT_COGIENDO_TABACO:
                SubRun_In_AtendiendoTabaco_CogiendoTabaco();
                break;
            case TSubEstadoIndep.SSTI_ATT_FUMA_PITILLO:
                SubRun_In_AtendiendoTabaco_FumaPitillo();
                break;
        }
    }
    /// <summary>
    /// Polls the walk towards the tobacco that was started elsewhere; running and paused walks just
    /// wait.
    /// </summary>
    private void SubRun_In_AtendiendoTabaco_YendoHastaTabaco()
    {
        switch (m_pGMov.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                // A failed walk mutes the tobacco sighting event for FRAMES_PARADO_AL_FINAL ticks,
                // so the same item is not reacted to again at once.
                m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_TABACO, FRAMES_PARADO_AL_FINAL);
                VuelveAlScriptSiHay();
                break;
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                // On arrival the item must still exist, not be inside a container, and lie within
                // handling reach; otherwise the character returns to its script.
                if (m_pBichoTabaco == null || m_pBichoTabaco.GetBichoContenedorEnElQueEsta() != null || !m_pBicho.EstaEnAreaDeManejo(m_pBichoTabaco))
                    VuelveAlScriptSiHay();
                else
                    PonEnSubEstado_In_AtendiendoTabaco_MirandoFijo();
                break;
        }
    }
    /// <summary>
    /// The post-decrement compares before decrementing, so a timer of 2 fires on the third call (2,
    /// 1, then 0).
    /// </summary>
    private void SubRun_In_AtendiendoTabaco_MirandoFijo()
    {
        if (m_iTimerInATT-- == 0)
        {
            if (PuedoCogerBicho(m_pBichoTabaco))
                PonEnSubEstado_In_AtendiendoTabaco_CogiendoTabaco();
            else VuelveAlScriptSiHay();
        }
    }
    /// <summary>
    /// Two timers run side by side: m_iTimerInATT_MarcaTiempo marks the pickup moment and
    /// m_iTimerInATT ends the substate.
    /// </summary>
    private void SubRun_In_AtendiendoTabaco_CogiendoTabaco()
    {
        // The mark is decremented every tick because it is the first operand. The pickup is only
        // tried on the tick it reads exactly 0. If any check fails on that tick, later ticks see a
        // negative mark and do not try again.
        if (m_iTimerInATT_MarcaTiempo-- == 0 && m_pBichoTabaco != null && PuedoCogerBicho(m_pBichoTabaco) && m_pBichoTabaco.GetBichoContenedorEnElQueEsta() == null)
        {
            Pri_MeteBichoEnInventario(m_pBichoTabaco);
            // Once the item is in the inventory, m_uTimerPendiente starts counting down from the
            // global TICKS_HASTA_FUMARSE_PITILLO value.
            m_uTimerPendiente = (uint)(Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_HASTA_FUMARSE_PITILLO);
        }

        if (m_iTimerInATT-- == 0) VuelveAlScriptSiHay();
    }
    /// <summary>
    /// Runs three phases in order: 1 lights up, 2 smokes, 3 finishes, then 0 and back to the
    /// script. The timer is decremented only while non-zero, so it rests at 0 and each phase ends
    /// on the first tick it reads 0. For example, a 30-frame sequence ends phase 1 after 30 calls.
    /// </summary>
    private void SubRun_In_AtendiendoTabaco_FumaPitillo()
    {
        if (m_iTimerInATT != 0) m_iTimerInATT--;
        switch (m_uFaseAnimFumar)
        {
            case 1:
                if (m_iTimerInATT == 0)
                {
                    QuitaSecuenciaAle();
                    // Phase 2 lasts the global TIEMPO_FUMANDO_PITILLO value rather than an
                    // animation length.
                    m_uFaseAnimFumar = 2u;
                    switch (m_pBicho.GetGEL().GetEstadoLogico())
                    {
                        case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
                            PonSecuenciaAle(460u);
                            break;
                        case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
                        case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
                            PonSecuenciaAle(466u);
                            break;
                        case CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO:
                            PonSecuenciaAle(463u);
                            break;
                    }
                    m_iTimerInATT = Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_FUMANDO_PITILLO;
                }
                break;
            case 2:
                if (m_iTimerInATT == 0)
                {
                    QuitaSecuenciaAle();
                    m_uFaseAnimFumar = 3u;
                    switch (m_pBicho.GetGEL().GetEstadoLogico())
                    {
                        case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
                            PonSecuenciaAle(459u);
                            m_iTimerInATT = m_pGestorAnimPeaton.GetNumFramesSecuencia(459u);
                            break;
                        // Window postures start no closing sequence and leave the timer at 0, so
                        // phase 3 ends on the very next tick.
                        case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO:
                        case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_LATERAL:
                            break;
                        case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
                        case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
                            PonSecuenciaAle(465u);
                            m_iTimerInATT = m_pGestorAnimPeaton.GetNumFramesSecuencia(465u);
                            break;
                        case CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO:
                            PonSecuenciaAle(462u);
                            m_iTimerInATT = m_pGestorAnimPeaton.GetNumFramesSecuencia(462u);
                            break;
                    }
                }
                break;
            case 3:
                if (m_iTimerInATT == 0)
                {
                    QuitaSecuenciaAle();
                    m_uFaseAnimFumar = 0;
                    VuelveAlScriptSiHay();
                }
                break;
        }
    }
    /// <summary>
    /// Tears down the aiming visual. It is first removed from its scenario's visual world, if that
    /// scenario and its world can be found, and then ended. Nulling the field and setting the index
    /// to -1 makes a second call a no-op.
    /// </summary>
    private void DestruyeMiraFranco()
    {
        if (m_pVisualDinMiraFranco != null)
        {
            CDescEscenario cDescEscenario = Globals.g_pMundo.GetDescEscenario(m_iEscenarioMiraFranco);
            CEscenarioMundoVisual cEscenario = null;
            if (cDescEscenario != null)
                cEscenario = cDescEscenario.GetEmv();
            if (cEscenario != null)
                cEscenario.BorrarVisualDinamico(m_pVisualDinMiraFranco);
            m_pVisualDinMiraFranco.End();
            m_pVisualDinMiraFranco = null;
            m_iEscenarioMiraFranco = (-1);
        }
    }
    /// <summary>
    /// Clears visibility flag bit 10 on every exit from an attending-stunned-ally substate.
    /// </summary>
    private void AlSalirDelSubEstadoActual_In_AtendiendoAlemanAtontado(TSubEstadoIndep SubEstadoProximo)
    {
        m_pBicho.GetFlagsVisibilidad().Clear(10);
        switch (m_SubEstadoIn)
        {
            case TSubEstadoIndep.SSTI_ATA_YENDO_HASTA_ALEMAN_ATONTADO:
                break;
            case TSubEstadoIndep.SSTI_ATA_ESPERANDO_JUNTO_ALEMAN_ATONTADO:
                break;
        }
    }
    /// <summary>
    /// Stores the deferred state and a copy of the seen target, then lets EjecutaEstadoIntermedio
    /// act on the exit result.
    /// </summary>
    private void AplazaEstado_In_AtendiendoAlemanAtontado(TAlSaRet AlSaRet, TBichoVisto BichoVisto)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_ALEMAN_ATONTADO;
        m_BichoAlemanAtontado_InATA.CopyFrom(BichoVisto);
        EjecutaEstadoIntermedio(AlSaRet);
    }
    private void PonEnEstado_In_AtendiendoAlemanAtontado(TBichoVisto BichoVisto)
    {
        // A non-zero exit result means the previous state cannot be left yet, so entry is deferred
        // instead.
        TAlSaRet tAlSaRet = AlSalirDelEstado();
        if (tAlSaRet != 0)
        {
            AplazaEstado_In_AtendiendoAlemanAtontado(tAlSaRet, BichoVisto);
            return;
        }
        SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_ALEMAN_ATONTADO, TSubEstadoIndep.SSTI_NULO);
        m_BichoAlemanAtontado_InATA.CopyFrom(BichoVisto);
        // The claim flag starts false; only the waiting substate sets it, after this instance
        // marks the target.
        m_bSiendoAtendidoPorMiATA = false;
        PonEnSubEstado_In_AtendiendoAlemanAtontado_YendoHastaAlemanAtontado();
        PonTrazaNaranja(m_BichoAlemanAtontado_InATA.pBicho);
    }
    /// <summary>
    /// Chooses among three cases. If not next to the target, it runs fast towards it. If next to it
    /// but not facing it, it stops and turns its view onto it. If next to it and facing it, it
    /// waits. m_bYendoAAlemanAtontadoInATA tells the SubRun whether to poll movement (true) or the
    /// vigilance manager (false).
    /// </summary>
    private void PonEnSubEstado_In_AtendiendoAlemanAtontado_YendoHastaAlemanAtontado()
    {
        if (!Misc.BichosEstanJuntos(m_pBicho, m_BichoAlemanAtontado_InATA.pBicho, TTipoMovilidad.TMOV_ALEMAN))
        {
            AlSalirDelSubEstadoActual_In_AtendiendoAlemanAtontado(TSubEstadoIndep.SSTI_ATA_YENDO_HASTA_ALEMAN_ATONTADO);
            SetSubEstadoIn(TSubEstadoIndep.SSTI_ATA_YENDO_HASTA_ALEMAN_ATONTADO);
            VeABicho(m_BichoAlemanAtontado_InATA.pBicho, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
            m_bYendoAAlemanAtontadoInATA = true;
        }
        else if (!Misc.CompruebaEstaEncaradoABicho(m_pBicho, m_BichoAlemanAtontado_InATA.pBicho, ANG_MARGEN_ENCARADO))
        {
            AlSalirDelSubEstadoActual_In_AtendiendoAlemanAtontado(TSubEstadoIndep.SSTI_ATA_YENDO_HASTA_ALEMAN_ATONTADO);
            m_pGMov.Para();
            SetSubEstadoIn(TSubEstadoIndep.SSTI_ATA_YENDO_HASTA_ALEMAN_ATONTADO);
            CTargetVisto cTargetVisto = new CTargetVisto();
            cTargetVisto.Init();
            cTargetVisto.Asigna(m_BichoAlemanAtontado_InATA.pBicho);
            m_bYendoAAlemanAtontadoInATA = false;
            // If the target position is unusable for aiming the view, the return to the script is
            // scheduled for the next run, not done immediately.
            if (PosicionValidaFijaVista(cTargetVisto.GetDescPos()))
                m_pVigilador.FijaVistaEnTarget(cTargetVisto, 146);
            else {
                VuelveAlScriptSiHay_EnSiguienteRun();
            }
        }
        else
        {
            m_pGMov.Para();
            PonEnSubEstado_In_AtendiendoAlemanAtontado_EsperandoJuntoAlemanAtontado();
        }
    }
    /// <summary>
    /// Only waits if the target is still near where it was seen, by a Dist2Vector measure under
    /// 100. Otherwise it returns to the script.
    /// </summary>
    private void PonEnSubEstado_In_AtendiendoAlemanAtontado_EsperandoJuntoAlemanAtontado()
    {
        if (GlobalMembers.Dist2Vector(m_BichoAlemanAtontado_InATA.GetBicho().GetPos(), m_BichoAlemanAtontado_InATA.GetDescPosVisto().Posicion) < 100.0f)
        {
            AlSalirDelSubEstadoActual_In_AtendiendoAlemanAtontado(TSubEstadoIndep.SSTI_ATA_ESPERANDO_JUNTO_ALEMAN_ATONTADO);
            SetSubEstadoIn(TSubEstadoIndep.SSTI_ATA_ESPERANDO_JUNTO_ALEMAN_ATONTADO);
            // Made non-apartable while waiting; this exit handler does not restore it.
            m_pBicho.SetApartable(false);
            // Flag bit 134217728 on the target is set only if it is not already set, and
            // m_bSiendoAtendidoPorMiATA records that this instance set it.
            if (!m_BichoAlemanAtontado_InATA.GetBicho().GetFlags().IsSet(134217728u))
            {
                m_bSiendoAtendidoPorMiATA = true;
                m_BichoAlemanAtontado_InATA.GetBicho().GetFlags().Set(134217728u);
            }
            m_iTimerInATA = TIEMPO_ESPERANDO_JUNTO_ALEMAN_ATONTADO;
            // Only the claiming instance plays sequence 707 on a gagged target and sends it
            // message 148. The wait then becomes that sequence's length instead of the fixed
            // constant.
            if (m_bSiendoAtendidoPorMiATA && m_BichoAlemanAtontado_InATA.GetBicho().EstaAmordazado())
            {
                PonSecuenciaAle(707u);
                m_iTimerInATA = m_pGestorAnimPeaton.GetNumFramesSecuencia(707u);
                m_BichoAlemanAtontado_InATA.pBicho.RecibeMensaje(148, m_pBicho);
            }
        }
        else
            VuelveAlScriptSiHay();
    }
    private void Run_In_AtendiendoAlemanAtontado()
    {
        if (TestSucedeAlgoEnVigilancia(true))
            return;
        switch (m_SubEstadoIn)
        {
            case TSubEstadoIndep.SSTI_ATA_YENDO_HASTA_ALEMAN_ATONTADO:
                SubRun_In_AtendiendoAlemanAtontado_YendoHastaAlemanAtontado();
                break;
            case TSubEstadoIndep.SSTI_ATA_ESPERANDO_JUNTO_ALEMAN_ATONTADO:
                SubRun_In_AtendiendoAlemanAtontado_EsperandoJuntoAlemanAtontado();
                break;
        }
    }
    /// <summary>
    /// While walking, a target that is neither stunned nor gagged any more cuts the walk short.
    /// Waiting then rechecks the distance.
    /// </summary>
    private void SubRun_In_AtendiendoAlemanAtontado_YendoHastaAlemanAtontado()
    {
        if (m_bYendoAAlemanAtontadoInATA)
        {
            switch (m_pGMov.GetEstado())
            {
                case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                    if (!m_BichoAlemanAtontado_InATA.GetBicho().EstaAtontado() && !m_BichoAlemanAtontado_InATA.GetBicho().EstaAmordazado())
                    { m_pGMov.Para(); PonEnSubEstado_In_AtendiendoAlemanAtontado_EsperandoJuntoAlemanAtontado(); }
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    VuelveAlScriptSiHay();
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    // Arrival switches to view-turning. Clearing the flag makes later ticks poll
                    // the vigilance manager in the else branch.
                    m_bYendoAAlemanAtontadoInATA = false;
                    CTargetVisto cTargetVisto = new CTargetVisto();
                    cTargetVisto.Init();
                    cTargetVisto.Asigna(m_BichoAlemanAtontado_InATA.pBicho);
                    if (PosicionValidaFijaVista(cTargetVisto.GetDescPos()))
                        m_pVigilador.FijaVistaEnTarget(cTargetVisto, 146);
                    else
                        VuelveAlScriptSiHay();
                    break;
            }
        }
        else
        {
            switch (m_pVigilador.GetEstadoPublico())
            {
                case CVigilador.TEstadoPublico.STP_EJECUTANDO:
                    break;
                case CVigilador.TEstadoPublico.STP_CUMPLIDO:
                    PonEnSubEstado_In_AtendiendoAlemanAtontado_EsperandoJuntoAlemanAtontado();
                    break;
                case CVigilador.TEstadoPublico.STP_FALLADO:
                    VuelveAlScriptSiHay();
                    break;
            }
        }
    }
    /// <summary>
    /// The timer counts down to 0 and stays there. The wait only ends on a tick with no vigilance
    /// event, which is tested again here on top of the check in Run_.
    /// </summary>
    private void SubRun_In_AtendiendoAlemanAtontado_EsperandoJuntoAlemanAtontado()
    {
        if (m_iTimerInATA != 0)
            m_iTimerInATA--;
        if (!TestSucedeAlgoEnVigilancia(true) && m_iTimerInATA == 0)
        {
            // Message 148 is resent only by the claiming instance, and only if the target is still
            // stunned.
            if (m_bSiendoAtendidoPorMiATA && (m_BichoAlemanAtontado_InATA.GetBicho() != null && m_BichoAlemanAtontado_InATA.GetBicho().EstaAtontado()))
                m_BichoAlemanAtontado_InATA.pBicho.RecibeMensaje(148, m_pBicho);
            VuelveAlScriptSiHay();
        }
    }
    /// <summary>
    /// Leaving the look-at-corpse substate undoes what its entry did: apartable back on, and its
    /// animation sequence removed.
    /// </summary>
    private void AlSalirDelSubEstadoActual_In_AtendiendoVictima(TSubEstadoIndep SubEstadoProximo)
    {
        m_pBicho.GetFlagsVisibilidad().Clear(10);
        switch (m_SubEstadoIn)
        {
            case TSubEstadoIndep.SSTI_ATV_MIRANDO_MUERTO:
                m_pBicho.SetApartable(true);
                QuitaSecuenciaAle();
                break;
            case TSubEstadoIndep.SSTI_NULO:
                break;
            case TSubEstadoIndep.SSTI_ATV_YENDO_HASTA_CADAVER:
                break;
            case TSubEstadoIndep.SSTI_ATV_MIRANDO_ALREDEDOR:
                break;
        }
    }
    private void AplazaEstado_In_AtendiendoVictima(TAlSaRet AlSaRet, TBichoVisto BichoTarget)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_VICTIMA;
        m_BichoVictimaInATV.CopyFrom(BichoTarget);
        EjecutaEstadoIntermedio(AlSaRet);
    }
    /// <summary>
    /// If the character may not leave its post, the corpse is marked as attended. All four corpse
    /// sighting events are then muted for NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS ticks before
    /// switching to the shrugging state, so the same corpse does not retrigger this at once.
    /// </summary>
    private void PonEnEstado_In_AtendiendoVictima(TBichoVisto BichoTarget)
    {
        TAlSaRet tAlSaRet = AlSalirDelEstado();
        if (tAlSaRet != 0)
        {
            AplazaEstado_In_AtendiendoVictima(tAlSaRet, BichoTarget);
            return;
        }
        SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_VICTIMA, TSubEstadoIndep.SSTI_NULO);
        m_BichoVictimaInATV.CopyFrom(BichoTarget);
        if (TestPuedeSalirDelSitio())
            PonEnSubEstado_In_AtendiendoVictima_YendoHastaCadaver();
        else
        {
            m_pSentidos.SetCadaverAtendido(m_BichoVictimaInATV.GetBicho());
            m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);
            m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);
            m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE_VISTO, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);
            m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO_VISTO, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);
            PonEnModo_Independiente(TEstadoIndep.STI_ENCOGIENDO_HOMBROS);
        }
    }
    private void PonEnSubEstado_In_AtendiendoVictima_YendoHastaCadaver()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoVictima(TSubEstadoIndep.SSTI_ATV_YENDO_HASTA_CADAVER);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATV_YENDO_HASTA_CADAVER);
        TDescriptorPosicion cDescPto = new TDescriptorPosicion();
        // The destination is computed from the character's own position and the corpse's seen
        // position, with the distance DIST_PARA_MIRAR_CADAVER passed negated.
        cDescPto.CopyFrom(Misc.CalcPosRespectoMasAllaDePunto(m_pBicho.GetDescPos_INSTANCE(), m_BichoVictimaInATV.DescPosVisto, -DIST_PARA_MIRAR_CADAVER));
        VeAPunto(cDescPto, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
    }
    private void PonEnSubEstado_In_AtendiendoVictima_MirandoMuerto()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoVictima(TSubEstadoIndep.SSTI_ATV_MIRANDO_MUERTO);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATV_MIRANDO_MUERTO);
        m_pBicho.SetApartable(false);
        PonSecuenciaAle(544u, _bPermiteSecHerido: false);
    }
    private void PonEnSubEstado_In_AtendiendoVictima_MirandoAlrededor()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoVictima(TSubEstadoIndep.SSTI_ATV_MIRANDO_ALREDEDOR);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATV_MIRANDO_ALREDEDOR);
        m_pVigilador.MirarAlrededor();
    }
    private void Run_In_AtendiendoVictima()
    {
        if (TestSucedeAlgoEnVigilancia(false))
            return;
        switch (m_SubEstadoIn)
        {
            default:
                break;
            case TSubEstadoIndep.SSTI_ATV_YENDO_HASTA_CADAVER:
                SubRun_In_AtendiendoVictima_YendoHastaCadaver();
                break;
            case TSubEstadoIndep.SSTI_ATV_MIRANDO_MUERTO:
                SubRun_In_AtendiendoVictima_MirandoMuerto();
                break;
            case TSubEstadoIndep.SSTI_ATV_MIRANDO_ALREDEDOR:
                SubRun_In_AtendiendoVictima_MirandoAlrededor();
                break;
        }
    }
    /// <summary>
    /// A failed walk still leads to looking around rather than giving up at once.
    /// </summary>
    private void SubRun_In_AtendiendoVictima_YendoHastaCadaver()
    {
        switch (m_pGMov.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                PonEnSubEstado_In_AtendiendoVictima_MirandoAlrededor();
                break;
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                // The corpse is only looked at if its current position descriptor exactly equals
                // the one seen. Any movement since then sends the character to look around
                // instead.
                if (TDescriptorPosicion.SonExactamenteIguales(m_BichoVictimaInATV.DescPosVisto, m_BichoVictimaInATV.pBicho.GetpDescPos()))
                    PonEnSubEstado_In_AtendiendoVictima_MirandoMuerto();
                else
                    PonEnSubEstado_In_AtendiendoVictima_MirandoAlrededor();
                break;
        }
    }
    /// <summary>
    /// Waits for the animation manager to report the sequence done, then looks around.
    /// </summary>
    private void SubRun_In_AtendiendoVictima_MirandoMuerto()
    {
        switch (m_pGestorAnimPeaton.GetEstado())
        {
            case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
                break;
            case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
                PonEnSubEstado_In_AtendiendoVictima_MirandoAlrededor();
                break;
        }
    }
    /// <summary>
    /// Success and failure of the look-around both end in a return to the script.
    /// </summary>
    private void SubRun_In_AtendiendoVictima_MirandoAlrededor()
    {
        switch (m_pVigilador.GetEstadoPublico())
        {
            case CVigilador.TEstadoPublico.STP_EJECUTANDO:
                break;
            case CVigilador.TEstadoPublico.STP_CUMPLIDO:
            case CVigilador.TEstadoPublico.STP_FALLADO:
                VuelveAlScriptSiHay();
                break;
        }
    }
    /// <summary>
    /// Clears visibility flag bit 10 on every exit from a shoot-to-kill substate.
    /// </summary>
    private void AlSalirDelSubEstadoActual_In_DisparandoMata(TSubEstadoIndep SubEstadoProximo)
    {
        m_pBicho.GetFlagsVisibilidad().Clear(10);
        switch (m_SubEstadoIn)
        {
            case TSubEstadoIndep.SSTI_NULO:
                break;
            case TSubEstadoIndep.SSTI_DIM_ENCARANDO:
                break;
            case TSubEstadoIndep.SSTI_DIM_DISPARADOR:
                // The weapon is holstered only when leaving shoot-to-kill entirely (next substate
                // SSTI_NULO) and it is drawn. The shooter is paused on any exit from the shooting
                // substate.
                if (m_pDisparador.TestArmaDesenfundada() && SubEstadoProximo == TSubEstadoIndep.SSTI_NULO)
                    m_pDisparador.EnfundaArma();
                m_pDisparador.Pausa();
                break;
        }
    }
    /// <summary>
    /// Keeps the target and the continue-script choice so the deferred entry can use them.
    /// </summary>
    private void AplazaEstado_In_DisparandoMata(TAlSaRet AlSaRet, CBicho pBicho, bool bContinuaConScript)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_DISPARANDO_MATA;
        m_pBichoResInDIM = pBicho;
        m_bContinuaConScriptInDIM = bContinuaConScript;
        EjecutaEstadoIntermedio(AlSaRet);
    }
    private void PonEnEstado_In_DisparandoMata(CBicho pBicho, bool bContinuaConScript)
    {
        // FL_ALS_NO_ENFUNDA is passed so leaving the previous state does not holster a weapon this
        // state may use.
        TAlSaRet tAlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);
        if (tAlSaRet != 0)
        {
            AplazaEstado_In_DisparandoMata(tAlSaRet, pBicho, bContinuaConScript);
            return;
        }
        SetEstadoIn(TEstadoIndep.STI_DISPARANDO_MATA, TSubEstadoIndep.SSTI_NULO);
        // With no target, the aim point is DIST_CALC_PUNTO ahead along the character's own angle.
        // With a target, its position at entry time is used and not tracked afterwards.
        if (pBicho == null)
        {
            m_BichoTargetInDIM.pBicho = null;
            m_BichoTargetInDIM.DescPosVisto.CopyFrom(Misc.CalculaPosRespecto(m_pBicho.GetDescPos_INSTANCE(), m_pBicho.GetAngulo(), DIST_CALC_PUNTO, TAngulo.c_ZeroAng));
        }
        else
        {
            m_BichoTargetInDIM.pBicho = pBicho;
            m_BichoTargetInDIM.DescPosVisto.CopyFrom(pBicho.GetpDescPos());
        }
        m_bContinuaConScriptInDIM = bContinuaConScript;
        m_pGMov.Para();
        PonEnSubEstado_In_DisparandoMata_Encarando();
        m_pBicho.SetApartable(false);
    }
    /// <summary>
    /// Stops and turns the view onto the stored point. An unusable point skips to the next script
    /// line on the next run.
    /// </summary>
    private void PonEnSubEstado_In_DisparandoMata_Encarando()
    {
        AlSalirDelSubEstadoActual_In_DisparandoMata(TSubEstadoIndep.SSTI_DIM_ENCARANDO);
        m_pGMov.Para();
        SetSubEstadoIn(TSubEstadoIndep.SSTI_DIM_ENCARANDO);
        if (PosicionValidaFijaVista(m_BichoTargetInDIM.DescPosVisto))
            m_pVigilador.FijaVistaEnPunto(m_BichoTargetInDIM.DescPosVisto, 73);
        else
            EjecutaSiguienteLineaScript_EnSiguienteRun();
    }
    /// <summary>
    /// Fires at once if the weapon is drawn. Otherwise it draws, and the SubRun fires when drawing
    /// completes.
    /// </summary>
    private void PonEnSubEstado_In_DisparandoMata_Disparador()
    {
        AlSalirDelSubEstadoActual_In_DisparandoMata(TSubEstadoIndep.SSTI_DIM_DISPARADOR);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_DIM_DISPARADOR);
        if (m_pDisparador.TestArmaDesenfundada())
            m_pDisparador.Disparo(m_BichoTargetInDIM.DescPosVisto);
        else
            PriDesenfundaArma();
    }
    /// <summary>
    /// Unlike the other Run_ methods, no vigilance check is made here, so shooting is not
    /// interrupted by events.
    /// </summary>
    private void Run_In_DisparandoMata()
    {
        switch (m_SubEstadoIn)
        {
            case TSubEstadoIndep.SSTI_DIM_ENCARANDO:
                SubRun_In_DisparandoMata_Encarando();
                break;
            case TSubEstadoIndep.SSTI_DIM_DISPARADOR:
                SubRun_In_DisparandoMata_Disparador();
                break;
        }
    }
    private void SubRun_In_DisparandoMata_Encarando()
    {
        switch (m_pVigilador.GetEstadoPublico())
        {
            case CVigilador.TEstadoPublico.STP_EJECUTANDO:
                break;
            case CVigilador.TEstadoPublico.STP_CUMPLIDO:
                PonEnSubEstado_In_DisparandoMata_Disparador();
                break;
            case CVigilador.TEstadoPublico.STP_FALLADO:
                // m_bContinuaConScriptInDIM chooses between advancing to the next script line and
                // the general return to the script.
                if (m_bContinuaConScriptInDIM)
                    EjecutaSiguienteLineaScript();
                else
                    VuelveAlScriptSiHay();
                break;
        }
    }
    private void SubRun_In_DisparandoMata_Disparador()
    {
        switch (m_pDisparador.GetEstado())
        {
            case CGestorDisparador.TEstado.ST_EJECUTANDO:
            case CGestorDisparador.TEstado.ST_EJEC_ENFUNDA:
            case CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA:
                break;
            // Whether the shot succeeded or failed, a message 5 carrying an IMPACTO_SALVAJE impact
            // from this character's position is sent to the target, if one exists. Holstering then
            // follows.
            case CGestorDisparador.TEstado.ST_CUMPLIDO:
            case CGestorDisparador.TEstado.ST_FALLADO:
                CImpacto cImpacto = new CImpacto();
                cImpacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
                TMsgImpacto tMsgImpacto = new TMsgImpacto();
                tMsgImpacto.pBicho = m_pBicho;
                tMsgImpacto.pImpacto = cImpacto;
                tMsgImpacto.DescPosOrigen.CopyFrom(m_pBicho.GetpDescPos());
                if (m_BichoTargetInDIM.pBicho != null)
                    m_BichoTargetInDIM.pBicho.RecibeMensaje(5, tMsgImpacto);
                m_pDisparador.EnfundaArma();
                break;
            // Only after holstering completes does control leave this state.
            case CGestorDisparador.TEstado.ST_CUMP_ENFUNDA:
                if (m_bContinuaConScriptInDIM)
                    EjecutaSiguienteLineaScript();
                else
                    VuelveAlScriptSiHay();
                break;
            // Reached after PriDesenfundaArma, so the shot is fired once drawing finishes.
            case CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA:
                m_pDisparador.Disparo(m_BichoTargetInDIM.DescPosVisto);
                break;
        }
    }
    /// <summary>
    /// Acts only when the death manager reports done; while it is running, the wounded state just
    /// waits.
    /// </summary>
    private void Run_Gl_Herido()
    {
        switch (m_pMuerte.GetEstado())
        {
            case CMuerte.TEstado.ST_EJECUTANDO:
                break;
            case CMuerte.TEstado.ST_CUMPLIDO:
                // 4294967295 - (1u << 31) equals 0x7FFFFFFF, so this clears bit 31 of m_uFlags.
                m_uFlags &= 4294967295 - (1u << 31);
                if (m_pMuerte.GetSalud() == CMuerte.TEstadoSalud.STS_MUERTO) PonEnEstado_Gl_Muerto();
                else
                {
                    m_pVigilador.DespausaPorHerido();
                    // 4294965247 equals 0xFFFFF7FF, so this clears bit 11 (2048) when it is set.
                    if ((m_uFlags & 2048u) != 0) m_uFlags &= 4294965247;
                    // When the last impact source is known, it is reported to the senses. A
                    // character is preferred over a dummy when both are set.
                    if (m_UltBichoImpacto.GetBicho() != null || m_UltDummyImpacto.GetDummy() != null)
                    {
                        CTargetVisto cTargetVisto = new CTargetVisto();
                        if (m_UltBichoImpacto.GetBicho() != null)
                            cTargetVisto.Asigna(m_UltBichoImpacto.GetBicho());
                        else
                        if (m_UltDummyImpacto.GetDummy() != null)
                            cTargetVisto.Asigna(m_UltDummyImpacto.GetDummy());
                        m_pSentidos.RecibidoImpactoDe(cTargetVisto);
                    }
                }
                break;
        }
    }
}
