/*
 * Drives a soldier through incapacitated modes: being stunned, tripping over a cable trap, being
 * tied and gagged, running off when made useless or when escaping a run-over zone, plus a shove
 * timeout and a distraction entry. The stun, cable and tie modes each have an entry that runs the
 * exit hooks, sets m_EstadoGl and shuts senses or the watcher, a Run_Gl_ method that advances a
 * stage field when a frame timer reaches zero, and an exit that restores senses and the
 * SetColorPuntoLibreta colour. Stage timers are mostly loaded from GetNumFramesSecuencia, so each
 * stage ends with its animation. The stun, cable and tie paths set
 * FLAG_ALEMAN_SORPRENDIDO_POR_VISUAL on entry and clear it once the soldier is back up. The stun
 * and tie paths hand over to fleeing when the soldier is no longer EsUtil.
 */
using System;
using UnityEngine;

public partial class CAlemanScript : CCompor
{
    // m_uFlags bits of the stun that TFlags does not name.
    private const uint FLAG_ALEMAN_SORPRENDIDO_POR_VISUAL = 0x10000000u;
    /// <summary>
    /// Marks a stun whose fall uses the FURTIVOS sequence constants; the stage switch in
    /// Run_Gl_Atontado checks it before the HEMBRAS bit.
    /// </summary>
    private const uint FLAG_ALEMAN_SECUENCIA_ATONTADO_POR_FURTIVOS = 0x20000000u;
    /// <summary>
    /// While set, the ATN_LEVANTANDOSE stage cannot run, so the soldier stays down until this bit
    /// is cleared, for example by SalDelModoAtontado.
    /// </summary>
    private const uint FLAG_ALEMAN_SECUENCIA_ATONTADO_POR_HEMBRAS = 0x40000000u;
    // Sequence numbers (positions in CInfoAnim.s_TablaConversionSecuencias).
    private const uint SEC_ALE_ATONTADO_DE_PIE_INI = 630u;        // CAER_ATONTADO
    private const uint SEC_ALE_ATONTADO_ARRODILLADO_INI = 631u;   // CAER_ATONTADO_ARROD
    private const uint SEC_ALE_ATONTADO_TUMBADO_INI = 632u;       // CAER_ATONTADO_TUMB
    private const uint SEC_ALE_ATONTADO_BUCLE = 633u;             // ESTAR_ATONTADO
    private const uint SEC_ALE_ATONTADOSOR_INI = 634u;            // DESPERTAR_DE_ATONTADO
    /// <summary>
    /// The three FURTIVOS fall constants hold the same numbers as the plain ones above (630 to
    /// 632), so both branches in Run_Gl_Atontado start the same sequence.
    /// </summary>
    private const uint SEC_ALE_ATONTADO_POR_FURTIVOS_DE_PIE_INI = 630u;       // CAER_ATONTADO
    private const uint SEC_ALE_ATONTADO_POR_FURTIVOS_ARRODILLADO_INI = 631u;  // CAER_ATONTADO_ARROD
    private const uint SEC_ALE_ATONTADO_POR_FURTIVOS_TUMBADO_INI = 632u;      // CAER_ATONTADO_TUMB
    /// <summary>
    /// Played in order by PasaEstadoAYA: the intro once, the loop while tied, and the release when
    /// getting up.
    /// </summary>
    private const uint SEC_ALE_AYA_INI = 708u;                    // SER_ATADO
    private const uint SEC_ALE_AYA_BUCLE = 709u;                  // ESTAR_ATADO
    private const uint SEC_ALE_AYA_FIN = 710u;                    // SER_LIBERADO
    // Expression overlays (TiposPegoteExpresion): 23 SORPRESA, 24 ATOLONDRAO.
    private const int ID_PEGOTE_ANIM_MIRAR_SORPRENDIDO = 23;
    private const int ID_PEGOTE_ANIM_ATONTADO = 24;
    /// <summary>
    /// Same overlay id as ID_PEGOTE_ANIM_ATONTADO, so the two PonPegote calls in ATN_ESTAR_ATONTADO
    /// differ only in the duration passed.
    /// </summary>
    private const int ID_PEGOTE_ANIM_ATONTADO_FURTIVOS = 24;

    //---------------------------------------------------------------------------------------
    // Funciones privadas
    //---------------------------------------------------------------------------------------
    private void PonEnModo_Atontado(UInt32 _uTiempoAtontado)
    {
        // A full restart is needed when the soldier is not stunned, or is stunned but already
        // getting up or past it. A hit during the fall or the loop only restarts the loop further
        // down.
        bool fullRestart =
            m_EstadoGl != TEstadoGlobal.STG_ATONTADO ||
            (m_EstadoGl == TEstadoGlobal.STG_ATONTADO &&
                (m_NextAtontadoStage == TAtontadoStage.ATN_LEVANTANDOSE ||
                m_NextAtontadoStage == TAtontadoStage.ATN_PREPARA_SORPRENDIDO ||
                m_NextAtontadoStage == TAtontadoStage.ATN_MIRANDO_SORPRENDIDO ||
                m_NextAtontadoStage == TAtontadoStage.ATN_FIN));

        if (fullRestart)
        {
            // Stops any shooting in progress before the exit hooks run, so the stun never starts
            // while the shooter is still firing.
            if (m_pDisparador.EstaEjecutando())
            {
                m_pDisparador.Para();
            }
            AlSalirDelModo(TFlagAlSaModo.FLASM_NULO);
            // The FL_ALS_NO_* flags are passed so that leaving the previous state does not itself
            // trigger the side effects those flags name.
            AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ATONTA | TFlagAlSalir.FL_ALS_NO_DISTRAIDO | TFlagAlSalir.FL_ALS_NO_ENFUNDA);

            m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_ATONTADO);
            m_EstadoGl = TEstadoGlobal.STG_ATONTADO;
            // FL_ATONTADO marks a stun sequence already set up. Its setup runs
            // only once, until getting up or SalDelModoAtontado clears the flag.
            if ((m_uFlags & (uint)TFlags.FL_ATONTADO) == 0)
            {
                // The one-time setup runs only when FL_ATONTADO is clear. If the flag is already
                // set, for example during ATN_LEVANTANDOSE before it is cleared, the else branch
                // only restarts the loop.
                SetFlagsDeEstado_Gl(TEstadoGlobal.STG_ATONTADO);
                // A soldier inside a habitáculo is taken out on foot first, so the stun animations
                // play in the world and not inside it.
                if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
                {
                    m_pBicho.GetUsaHab().Salir(TTipoSalida.TS_DEPIE, true);
                }
                m_pDisparador.Para();
                m_pVigilador.Desactivar();
                m_pSentidos.SetDesactivo();
                // A soldier at a window is forced into the kneeling posture before the posture
                // switch below reads the logical state.
                if (m_pBicho.GetGEL().CompruebaEstaEnVentana())
                {

                    m_pGMov.CambiaPosturaASaco(CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO, null);
                }
                m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ATONTADO);
                m_pBicho.SetApartable(false);
                // Wiping the sense memory means that, on waking, the soldier does not act on
                // anything sensed before the stun.
                m_pSentidos.BorraMemoria();

                m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
                // A zero timer makes the first Run_Gl_Atontado call start the fall animation at
                // once.
                m_iTimerGlAtontado = 0;
                m_uFlags |= (uint)TFlags.FL_ATONTADO;
                m_uFlags |= (FLAG_ALEMAN_SORPRENDIDO_POR_VISUAL);
                // Kept for ATN_ESTAR_ATONTADO. When non-zero it replaces the difficulty-based loop
                // time. When zero, that stage falls back to m_nTiempoEnModoAtontado or its easy
                // variant.
                m_uTicksAtontado = _uTiempoAtontado;

                // Saved so ReponArma can reselect the same weapon when the soldier gets up, if it
                // still has ammo.
                m_uArmaAntesDeAtontado = m_pDisparador.GetTipoArmaSeleccionada();

                // Maps the current logical posture to one of three fall animations. For example,
                // EL_AGACHADO falls lying down and EL_VENTANA_ABAJO falls kneeling. Any posture
                // not listed keeps the ATN_DE_PIE set above.
                switch (m_pBicho.GetGEL().GetEstadoLogico())
                {
                    default:
                        break;
                    case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
                        m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
                        break;
                    case CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO:
                        m_NextAtontadoStage = TAtontadoStage.ATN_ARRODILLADO;
                        break;
                    case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
                        m_NextAtontadoStage = TAtontadoStage.ATN_TUMBADO;
                        break;
                    case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO:
                        m_NextAtontadoStage = TAtontadoStage.ATN_ARRODILLADO;
                        break;
                    case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_LATERAL:
                        m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
                        break;
                    case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
                        m_NextAtontadoStage = TAtontadoStage.ATN_TUMBADO;
                        break;
                    case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_ABAJO:
                        m_NextAtontadoStage = TAtontadoStage.ATN_ARRODILLADO;
                        break;
                    case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_LATERAL:
                        m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
                        break;
                    case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_DE_PIE:
                        m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
                        break;
                    case CGestorEstadosLogicos.TEstadoLogico.EL_MEDIA_ALTURA:
                        m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
                        break;
                    case CGestorEstadosLogicos.TEstadoLogico.EL_VIGILANDO_VENTANA:
                        m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
                        break;
                    case CGestorEstadosLogicos.TEstadoLogico.EL_BUSCANDO_EN_VENTANA:
                        m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
                        break;
                }
            }
            else
            {
                // This is the re-stun path when FL_ATONTADO is still set. The soldier is kept
                // lying and the loop restarts with the difficulty time, but m_NextAtontadoStage is
                // not touched, so a stage already at ATN_LEVANTANDOSE gets up again once that time
                // runs out.
                m_pBicho.GetMotor().SetVolColisionYZonaSel(CGestorCambioModo.TIndicePostura.POSTURA_TUMBADO);
                QuitaSecuenciaAleSiPuesta();
                PonSecuenciaAle(SEC_ALE_ATONTADO_BUCLE, true);
                // The easy difficulty level uses m_nTiempoEnModoAtontadoFacil; every other level
                // uses m_nTiempoEnModoAtontado.
                m_iTimerGlAtontado = (Dificultad.GetNivelDificultadActual() == Dificultad.ND_FACIL ? m_nTiempoEnModoAtontadoFacil : m_nTiempoEnModoAtontado);
            }
        }
        else
        {
            // The soldier was hit again during the fall or the loop, so only the loop and its
            // timer restart. The current stage resumes when the new timer reaches zero.
            m_pBicho.GetMotor().SetVolColisionYZonaSel(CGestorCambioModo.TIndicePostura.POSTURA_TUMBADO);
            QuitaSecuenciaAleSiPuesta();
            PonSecuenciaAle(SEC_ALE_ATONTADO_BUCLE, true);
            m_iTimerGlAtontado = (Dificultad.GetNivelDificultadActual() == Dificultad.ND_FACIL ? m_nTiempoEnModoAtontadoFacil : m_nTiempoEnModoAtontado);
        }
    }

    private void Run_Gl_Atontado()
    {
        // Each stage acts only when m_iTimerGlAtontado is zero, then reloads the timer and names
        // the next stage. The countdown at the end of the method is what advances it.
        switch (m_NextAtontadoStage)
        {
            case TAtontadoStage.ATN_DE_PIE:
                {
                    if (m_iTimerGlAtontado == 0)
                    {
                        if ((m_uFlags & FLAG_ALEMAN_SECUENCIA_ATONTADO_POR_FURTIVOS) != 0)
                        {
                            PonSecuenciaAle(SEC_ALE_ATONTADO_POR_FURTIVOS_DE_PIE_INI, false);
                            // The timer is loaded with the fall animation's frame count, so
                            // ATN_ESTAR_ATONTADO begins on the tick that animation finishes.
                            m_iTimerGlAtontado = m_pGestorAnimPeaton.GetNumFramesSecuencia(SEC_ALE_ATONTADO_POR_FURTIVOS_DE_PIE_INI);
                        }
                        else if ((m_uFlags & FLAG_ALEMAN_SECUENCIA_ATONTADO_POR_HEMBRAS) != 0)
                        {
                            PonSecuenciaAle(SEC_ALE_ATONTADO_DE_PIE_INI, false);
                            m_iTimerGlAtontado = m_pGestorAnimPeaton.GetNumFramesSecuencia(SEC_ALE_ATONTADO_DE_PIE_INI);
                        }
                        else
                        {
                            PonSecuenciaAle(SEC_ALE_ATONTADO_DE_PIE_INI, false);
                            m_iTimerGlAtontado = m_pGestorAnimPeaton.GetNumFramesSecuencia(SEC_ALE_ATONTADO_DE_PIE_INI);
                        }
                        // The standing, kneeling and lying fall stages all lead to the same loop
                        // stage.
                        m_NextAtontadoStage = TAtontadoStage.ATN_ESTAR_ATONTADO;
                    }
                    break;
                }
            case TAtontadoStage.ATN_ARRODILLADO:
                {
                    if (m_iTimerGlAtontado == 0)
                    {
                        QuitaSecuenciaAle();
                        if ((m_uFlags & FLAG_ALEMAN_SECUENCIA_ATONTADO_POR_FURTIVOS) != 0)
                        {
                            PonSecuenciaAle(SEC_ALE_ATONTADO_POR_FURTIVOS_ARRODILLADO_INI, false);
                            m_iTimerGlAtontado = m_pGestorAnimPeaton.GetNumFramesSecuencia(SEC_ALE_ATONTADO_POR_FURTIVOS_ARRODILLADO_INI);
                        }
                        else if ((m_uFlags & FLAG_ALEMAN_SECUENCIA_ATONTADO_POR_HEMBRAS) != 0)
                        {
                            PonSecuenciaAle(SEC_ALE_ATONTADO_ARRODILLADO_INI, false);
                            m_iTimerGlAtontado = m_pGestorAnimPeaton.GetNumFramesSecuencia(SEC_ALE_ATONTADO_ARRODILLADO_INI);
                        }
                        else
                        {
                            PonSecuenciaAle(SEC_ALE_ATONTADO_ARRODILLADO_INI, false);
                            m_iTimerGlAtontado = m_pGestorAnimPeaton.GetNumFramesSecuencia(SEC_ALE_ATONTADO_ARRODILLADO_INI);
                        }

                        m_NextAtontadoStage = TAtontadoStage.ATN_ESTAR_ATONTADO;
                    }
                    break;
                }
            case TAtontadoStage.ATN_TUMBADO:
                {
                    if (m_iTimerGlAtontado == 0)
                    {
                        QuitaSecuenciaAle();
                        if ((m_uFlags & FLAG_ALEMAN_SECUENCIA_ATONTADO_POR_FURTIVOS) != 0)
                        {
                            PonSecuenciaAle(SEC_ALE_ATONTADO_POR_FURTIVOS_TUMBADO_INI, false);
                            m_iTimerGlAtontado = m_pGestorAnimPeaton.GetNumFramesSecuencia(SEC_ALE_ATONTADO_POR_FURTIVOS_TUMBADO_INI);
                        }
                        else if ((m_uFlags & FLAG_ALEMAN_SECUENCIA_ATONTADO_POR_HEMBRAS) != 0)
                        {
                            PonSecuenciaAle(SEC_ALE_ATONTADO_TUMBADO_INI, false);
                            m_iTimerGlAtontado = m_pGestorAnimPeaton.GetNumFramesSecuencia(SEC_ALE_ATONTADO_TUMBADO_INI);
                        }
                        else
                        {
                            PonSecuenciaAle(SEC_ALE_ATONTADO_TUMBADO_INI, false);
                            m_iTimerGlAtontado = m_pGestorAnimPeaton.GetNumFramesSecuencia(SEC_ALE_ATONTADO_TUMBADO_INI);
                        }
                        m_NextAtontadoStage = TAtontadoStage.ATN_ESTAR_ATONTADO;
                    }
                    break;
                }
            case TAtontadoStage.ATN_ESTAR_ATONTADO:
                {
                    if (m_iTimerGlAtontado == 0)
                    {
                        QuitaSecuenciaAle();
                        // The lying collision volume and selection zone are kept for the whole
                        // loop and are restored only in ATN_LEVANTANDOSE.
                        m_pBicho.GetMotor().SetVolColisionYZonaSel(CGestorCambioModo.TIndicePostura.POSTURA_TUMBADO);
                        // FL_MODO_STANDBY suppresses only the animation; the
                        // timer is still computed from the loop length.
                        if ((m_uFlags & (uint)TFlags.FL_MODO_STANDBY) == 0)
                        {
                            PonSecuenciaAle(SEC_ALE_ATONTADO_BUCLE, true);
                        }
                        m_iTimerGlAtontado = m_pGestorAnimPeaton.GetNumFramesSecuencia(SEC_ALE_ATONTADO_BUCLE);
                        // The loop lasts its own frame count, plus the requested stun ticks or the
                        // difficulty time when none were given. For example, a 40-frame loop with
                        // _uTiempoAtontado 200 gives 240 before the random extra below.
                        m_iTimerGlAtontado += (m_uTicksAtontado != 0) ? (int)m_uTicksAtontado : (Dificultad.GetNivelDificultadActual() == Dificultad.ND_FACIL ? m_nTiempoEnModoAtontadoFacil : m_nTiempoEnModoAtontado);
                        // A random extra from GetRandUnsigned with TICKS_ANIM_GOLPE keeps several
                        // soldiers stunned together from waking on the same tick.
                        m_iTimerGlAtontado += (int)m_pRandom.GetRandUnsigned(TICKS_ANIM_GOLPE, 0);


                        // With the HEMBRAS bit set, the overlay gets -1 instead of the computed
                        // timer. Otherwise it lasts as long as the stun loop.
                        if ((m_uFlags & FLAG_ALEMAN_SECUENCIA_ATONTADO_POR_HEMBRAS) != 0)
                        {
                            PonPegote(ID_PEGOTE_ANIM_ATONTADO_FURTIVOS, -1);
                        }
                        else
                        {
                            PonPegote(ID_PEGOTE_ANIM_ATONTADO, m_iTimerGlAtontado);
                        }
                        // If SalDelModoAtontado already ran, the computed time is dropped. The
                        // value 1 is counted down to 0 at the end of this call, so
                        // ATN_LEVANTANDOSE runs on the next call.
                        if (m_bSaliendoDeAtontado)
                        {
                            m_iTimerGlAtontado = 1;
                        }
                        m_NextAtontadoStage = TAtontadoStage.ATN_LEVANTANDOSE;
                    }
                    break;
                }
            case TAtontadoStage.ATN_LEVANTANDOSE:
                {
                    // Besides the timer, this stage waits for the HEMBRAS bit to be cleared.
                    if (m_iTimerGlAtontado == 0 && (m_uFlags & FLAG_ALEMAN_SECUENCIA_ATONTADO_POR_HEMBRAS) == 0)
                    {
                        QuitaSecuenciaAle();
                        // The state flags are swapped and the posture and collision volume
                        // restored before the wake animation starts, so the soldier stands in a
                        // normal volume while it plays.
                        UnsetFlagsDeEstado_Gl(TEstadoGlobal.STG_ATONTADO);
                        SetFlagsDeEstado_Gl(TEstadoGlobal.STG_INDEPENDIENTE);
                        m_pGMov.CambiaPosturaASaco(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
                        m_pBicho.GetMotor().RestauraVolColisionYZonaSel();
                        PonSecuenciaAle(SEC_ALE_ATONTADOSOR_INI, false);
                        // The timer takes the wake animation's length, so ATN_PREPARA_SORPRENDIDO
                        // acts when the soldier is fully up.
                        m_iTimerGlAtontado = m_pGestorAnimPeaton.GetNumFramesSecuencia(SEC_ALE_ATONTADOSOR_INI);
                        m_NextAtontadoStage = TAtontadoStage.ATN_PREPARA_SORPRENDIDO;

                        m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ATONTADO);
                        if ((m_uFlags & FLAG_ALEMAN_SECUENCIA_ATONTADO_POR_HEMBRAS) == 0)
                        {
                            // The two language checks pick one of two voice sounds; a soldier that
                            // speaks neither language plays nothing.
                            if (m_pBicho.GetHabloEnAleman())
                            {
                                PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'L', '0', '3'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "AL02", VOLUMEN_SONIDO);
                            }
                            else if (m_pBicho.GetHabloEnJapones())
                            {
                                PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('J', 'P', '0', '3'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "JP02", VOLUMEN_SONIDO);
                            }
                        }
                        // Reselects the weapon saved at stun time. If it has no ammo, or the
                        // shooter is not armed, the current selection stays.
                        ReponArma(m_uArmaAntesDeAtontado);
                        // XOR with all ones turns the mask into its complement, so this clears
                        // FL_ATONTADO and both sequence-variant bits and leaves every other bit
                        // alone. A later stun will then run the full setup again.
                        m_uFlags &= 0xffffffff ^ ((uint)TFlags.FL_ATONTADO | FLAG_ALEMAN_SECUENCIA_ATONTADO_POR_FURTIVOS | FLAG_ALEMAN_SECUENCIA_ATONTADO_POR_HEMBRAS);
                        m_pSentidos.SetActivo();
                    }
                    break;
                }
            case TAtontadoStage.ATN_PREPARA_SORPRENDIDO:
                {
                    if (m_iTimerGlAtontado == 0)
                    {
                        // A soldier that is no longer EsUtil skips the surprised look and runs off
                        // instead.
                        if (m_pBicho.EsUtil())
                        {
                            m_uFlags &= ~FLAG_ALEMAN_SORPRENDIDO_POR_VISUAL;
                            PonPegote(ID_PEGOTE_ANIM_MIRAR_SORPRENDIDO, TIEMPO_SORPRESA_ATC);
                            m_pVigilador.Activar();
                            m_NextAtontadoStage = TAtontadoStage.ATN_MIRANDO_SORPRENDIDO;
                            // The timer is left at zero, so ATN_MIRANDO_SORPRENDIDO waits only on
                            // TestSucedeAlgoEnVigilancia.
                            m_iTimerGlAtontado = 0;
                            QuitaSecuenciaAle();
                            m_pBicho.SetApartable(true);
                        }
                        else
                        {
                            PonEnModo_HuyendoSinRopaOSinArma();
                        }
                    }
                    break;
                }
            case TAtontadoStage.ATN_MIRANDO_SORPRENDIDO:
                {
                    // TestSucedeAlgoEnVigilancia is evaluated first and so runs on every call,
                    // even while the timer is still counting. The stage waits while it returns
                    // true.
                    if (!TestSucedeAlgoEnVigilancia(true) && m_iTimerGlAtontado == 0)
                    {
                        // Gives MirarAlrededor 100 ticks before ATN_FIN checks again.
                        m_iTimerGlAtontado = 100;
                        m_pVigilador.MirarAlrededor();
                        m_NextAtontadoStage = TAtontadoStage.ATN_FIN;
                    }
                    break;
                }
            case TAtontadoStage.ATN_FIN:
                {
                    if (!TestSucedeAlgoEnVigilancia(true) && m_iTimerGlAtontado == 0)
                    {
                        if (m_pBicho.EsUtil())
                        {
                            // A useful soldier resumes by searching points of interest; otherwise
                            // it flees like the other non-useful exits.
                            PonEnEstado_In_BuscaPuntosInteresantesYRecorrelos();
                        }
                        else
                        {
                            PonEnModo_HuyendoSinRopaOSinArma();
                        }
                    }
                    break;
                }
        }

        // The countdown runs after the switch. A stage that loads N at one call acts N calls
        // later: at 3, it reads 2, 1 and then 0 on the third call after.
        if (m_iTimerGlAtontado != 0)
        {
            m_iTimerGlAtontado--;
        }
    }

    private void SalDelModoAtontado()
    {
        // The guard makes the exit run only once, however many times it is requested.
        if (!m_bSaliendoDeAtontado)
        {
            m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
            m_bSaliendoDeAtontado = true;
            m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ATONTADO);
            QuitaPegote();

            // A soldier already waiting in ATN_LEVANTANDOSE gets up on the next Run_Gl_Atontado
            // call. An earlier stage is shortened through the m_bSaliendoDeAtontado check in
            // ATN_ESTAR_ATONTADO instead.
            if (m_NextAtontadoStage == TAtontadoStage.ATN_LEVANTANDOSE)
            {
                m_iTimerGlAtontado = 0;
            }

            // Clearing the HEMBRAS bit here is what unblocks ATN_LEVANTANDOSE.
            m_uFlags &= 0xffffffff ^ ((uint)TFlags.FL_ATONTADO | FLAG_ALEMAN_SECUENCIA_ATONTADO_POR_FURTIVOS | FLAG_ALEMAN_SECUENCIA_ATONTADO_POR_HEMBRAS);
        }
    }

    private void PonEnModo_Cae_En_Trampa_Cable()
    {
        // Re-entry while already tripping is ignored, so a second trigger does not restart the
        // fall.
        if (m_EstadoGl != TEstadoGlobal.STG_CAE_TRAMPA_CABLE)
        {
            AlSalirDelModo(TFlagAlSaModo.FLASM_NULO);
            AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);

            m_EstadoGl = TEstadoGlobal.STG_CAE_TRAMPA_CABLE;
            SetFlagsDeEstado_Gl(TEstadoGlobal.STG_CAE_TRAMPA_CABLE);
            // Resetting the cable sub-flags drops any FCTC_LEVANTATE_Y_ANDA left from an earlier
            // trap, which would otherwise cut the new lying time short.
            m_uFlagsCTC = 0;
            m_pGMov.Para();
            // The shooter is paused, not stopped, and the watcher is shut along with the senses
            // for the whole trap sequence.
            m_pDisparador.Pausa();
            m_pVigilador.SetCabezaLibre();
            m_pVigilador.Desactivar();
            m_pSentidos.SetDesactivo();
            m_uFlags |= (uint)TFlags.FL_TRAMPA_CABLE;
            m_uFlags |= FLAG_ALEMAN_SORPRENDIDO_POR_VISUAL;
            uint uSigEstado = ECTC_CAYENDO_DE_PIE;
            PasaEstadoCTC(uSigEstado);
        }
    }

    private void PasaEstadoCTC(uint _uEstadoCTC)
    {
        // Stage changes are ignored unless the soldier is in the cable-trap mode.
        if (m_EstadoGl == TEstadoGlobal.STG_CAE_TRAMPA_CABLE)
        {
            UInt32 u32Secuencia = TIEMPO_INFINITO_BEBIENDO;
            // Bit 0 plays u32Secuencia and bit 1 loads m_uTimerCTC from its frame count. Stages
            // that clear bits skip those steps.
            UInt32 u32SubFuncStEntrada = 3;

            switch (_uEstadoCTC)
            {
                default:
                    u32SubFuncStEntrada = 0;
                    // An unknown stage leaves the mode at once and plays nothing.
                    SalDelModo_Cae_En_Trampa_Cable();
                    break;
                case ECTC_CAYENDO_DE_PIE:
                    // The fall itself is driven by the motor. The timer is not used here because
                    // Run_Gl_Cae_En_Trampa_Cable waits for the motor to stop executing.
                    m_pBicho.GetMotor().TropiezaConCable();
                    m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_ATONTADO);
                    u32SubFuncStEntrada = 0;
                    break;
                case ECTC_EN_SUELO:
                    {
                        PonPegote(ID_PEGOTE_ANIM_ATONTADO, -1);
                        m_pBicho.GetMotor().Para();
                        m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_ATONTADO);

                        u32Secuencia = SEC_ALE_ATONTADO_BUCLE;

                        m_pBicho.GetMotor().SetVolColisionYZonaSel(CGestorCambioModo.TIndicePostura.POSTURA_TUMBADO);
                        // The lying time comes from TIEMPO_EN_MODO_CAE_TRAMPA_CABLE, not from the
                        // loop's length, so bit 1 is cleared below so it is not overwritten.
                        m_uTimerCTC = TIEMPO_EN_MODO_CAE_TRAMPA_CABLE;

                        m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_CAIDO_EN_TRAMPA_CABLE);
                        m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ATONTADO);
                        // This leaves only bit 0, so the loop sequence plays but m_uTimerCTC keeps
                        // the value set above.
                        u32SubFuncStEntrada &= ~(uint)2;
                        break;
                    }
                case ECTC_LEVANTANDOME:
                    QuitaPegote();
                    QuitaSecuenciaAle();
                    m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
                    m_uFlags &= ~(uint)TFlags.FL_TRAMPA_CABLE;
                    m_pSentidos.SetActivo();
                    m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_CAIDO_EN_TRAMPA_CABLE);
                    m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ATONTADO);
                    // With both bits still set, the wake sequence plays and m_uTimerCTC takes its
                    // frame count, so ECTC_LEVANTANDOME ends when the soldier is up.
                    u32Secuencia = SEC_ALE_ATONTADOSOR_INI;
                    m_pBicho.GetMotor().RestauraVolColisionYZonaSel();
                    break;
                case ECTC_MIRANDO_A_LOS_LADOS:
                    {
                        QuitaSecuenciaAle();
                        m_pVigilador.MirarAlrededor();
                        PonPegote(ID_PEGOTE_ANIM_MIRAR_SORPRENDIDO, TIEMPO_SORPRESA_ATC);
                        break;
                    }
            }
            // A zero value (the fall and unknown stages) skips both the sequence and the timer.
            if (u32SubFuncStEntrada != 0)
            {
                if ((u32SubFuncStEntrada & 1) != 0)
                {
                    PonSecuenciaAle(u32Secuencia, u32Secuencia != SEC_ALE_ATONTADO_BUCLE);
                }
                if ((u32SubFuncStEntrada & 2) != 0)
                {
                    m_uTimerCTC = (uint)m_pGestorAnimPeaton.GetNumFramesSecuencia(u32Secuencia);
                }
            }
            m_uEstadoCTC = _uEstadoCTC;
        }
    }

    private void Run_Gl_Cae_En_Trampa_Cable()
    {
        // The timer is decremented before the switch, so a value of N loaded by PasaEstadoCTC
        // during one call reaches zero N calls later.
        if (m_uTimerCTC != 0) { m_uTimerCTC--; }
        switch (m_uEstadoCTC)
        {
            default:
                SalDelModo_Cae_En_Trampa_Cable();
                break;
            case ECTC_CAYENDO_DE_PIE:
                // The soldier reaches the ground when the motor leaves ST_EJECUTANDO. The motor is
                // then stopped explicitly before the lying stage begins.
                if (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
                {
                    m_pBicho.GetMotor().Para();
                    uint uSigEstado = ECTC_EN_SUELO;
                    PasaEstadoCTC(uSigEstado);
                }
                break;
            case ECTC_EN_SUELO:
                {
                    // FCTC_LEVANTATE_Y_ANDA lets outside code cut the lying time short.
                    if (m_uTimerCTC == 0 || (m_uFlagsCTC & FCTC_LEVANTATE_Y_ANDA) != 0)
                    {
                        uint uSigEstado = ECTC_LEVANTANDOME;
                        PasaEstadoCTC(uSigEstado);
                    }
                    break;
                }
            case ECTC_LEVANTANDOME:
                {
                    if (m_uTimerCTC == 0)
                    {
                        m_uFlags &= ~FLAG_ALEMAN_SORPRENDIDO_POR_VISUAL;
                        uint uSigEstado = ECTC_MIRANDO_A_LOS_LADOS;
                        PasaEstadoCTC(uSigEstado);
                    }
                    break;
                }
            case ECTC_MIRANDO_A_LOS_LADOS:
                // The mode ends once the watcher has stopped executing MirarAlrededor.
                if (m_pVigilador.GetEstadoPublico() != CVigilador.TEstadoPublico.STP_EJECUTANDO)
                {
                    SalDelModo_Cae_En_Trampa_Cable();
                }
                break;

        }
    }

    private void SalDelModo_Cae_En_Trampa_Cable()
    {
        // Only the flags, senses, colour and watcher are restored here; the next state is left to
        // VuelveAlScriptSiHay.
        m_uFlags &= ~(uint)TFlags.FL_TRAMPA_CABLE;
        m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
        m_pSentidos.SetActivo();
        VuelveAlScriptSiHay();
        m_pVigilador.Activar();
    }

    //---------------------------------------------------------------------------------------
    // Funciones de estado
    //---------------------------------------------------------------------------------------

    private void PonEnModo_AtadoYAmordazado()
    {
        // The entry is not guarded against re-entry. Calling it while already tied sends
        // PasaEstadoAYA through the FL_ATADO_Y_AMORDAZADO check, which resumes the current stage
        // instead of replaying the intro.
        AlSalirDelModo(TFlagAlSaModo.FLASM_NULO);
        AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ATONTA | TFlagAlSalir.FL_ALS_NO_DISTRAIDO | TFlagAlSalir.FL_ALS_NO_ENFUNDA);
        m_uFlags |= FLAG_ALEMAN_SORPRENDIDO_POR_VISUAL;
        m_pSentidos.SetDesactivo();
        m_EstadoGl = TEstadoGlobal.STG_ATADO_Y_AMORDAZADO;
        m_pSentidos.BorraMemoria();
        // PasaEstadoAYA acts only after m_EstadoGl is set, which is why the state assignment comes
        // first.
        PasaEstadoAYA(EAYA_SER_ATADO);
    }

    private void PasaEstadoAYA(uint _uEstadoAYA)
    {
        if (m_EstadoGl == TEstadoGlobal.STG_ATADO_Y_AMORDAZADO)
        {
            // bSeguro decides whether the requested stage is stored in m_uEstadoAYA. It is false
            // when the mode was left, or when a recursive call already stored the stage.
            bool bSeguro = true;
            switch (_uEstadoAYA)
            {
                default:
                    // An unknown stage leaves the mode and is not recorded.
                    SalDelModoAtadoYAmordazado();
                    bSeguro = false;
                    break;
                case EAYA_SER_ATADO:
                    {
                        // FL_ATADO_Y_AMORDAZADO means the tying intro has already played;
                        // it is cleared on untying or on leaving the mode.
                        if ((m_uFlags & (uint)TFlags.FL_ATADO_Y_AMORDAZADO) == 0)
                        {
                            m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_INUTIL);
                            SetFlagsDeEstado_Gl(TEstadoGlobal.STG_ATADO_Y_AMORDAZADO);
                            m_pVigilador.Desactivar();
                            m_pBicho.SetApartable(false);
                            m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ATADO_Y_AMORDAZADO);
                            // While tied, the soldier can be picked up with the German-type
                            // pick-up flag; the flag is removed on getting up.
                            m_pBicho.GetFlagsCogible().Set(CTarea_Recoger.ID_FLAG_COGIBLE_TIPO_ALEMAN);
                            PonSecuenciaAle(SEC_ALE_AYA_INI, false);
                            m_uTimerAYA = (uint)m_pGestorAnimPeaton.GetNumFramesSecuencia(SEC_ALE_AYA_INI);
                            m_pBicho.GetMotor().SetVolColisionYZonaSel(CGestorCambioModo.TIndicePostura.POSTURA_TUMBADO);
                            m_uFlags |= (uint)TFlags.FL_ATADO_Y_AMORDAZADO;
                            // Assignment rather than OR drops any leftover bits, such as
                            // FAYA_LEVANTATE_Y_ANDA, and queues the voice line for the first loop
                            // stage.
                            m_uFlagsAYA = FAYA_TOCA_SONIDO;
                        }
                        else
                        {
                            // On re-entry the soldier resumes where the AYA flags say it is.
                            // FAYA_LEVANTANDOSE is set by EAYA_LEVANTANDOME.
                            if ((m_uFlagsAYA & FAYA_LEVANTANDOSE) != 0)
                            {
                                PasaEstadoAYA(EAYA_LEVANTANDOME);
                            }
                            else if ((m_uFlagsAYA & FAYA_MIRANDO_ALREDEDOR) != 0)
                            {
                                PasaEstadoAYA(EAYA_MIRANDO_ALREDEDOR);
                            }
                            else
                            {
                                PasaEstadoAYA(EAYA_ESTAR_ATADO);
                                // This runs after the recursive call, so a pending voice line
                                // still plays once before all AYA flags, including
                                // FAYA_LEVANTATE_Y_ANDA, are cleared.
                                m_uFlagsAYA = 0;
                            }
                            bSeguro = false;
                        }
                        break;
                    }
                case EAYA_ESTAR_ATADO:
                    QuitaSecuenciaAle();
                    m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_INUTIL);
                    // Standby suppresses both the voice line and the loop animation, but the timer
                    // below is still loaded from the loop's length.
                    if ((m_uFlags & (uint)TFlags.FL_MODO_STANDBY) == 0)
                    {
                        if ((m_uFlagsAYA & FAYA_TOCA_SONIDO) != 0)
                        {
                            if (m_pBicho.GetHabloEnAleman())
                            {
                                PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'L', '0', '9'),m_pBicho.GetPos(), m_pBicho.m_nEscenario, "AL09",
                                0.75f);
                            }
                            else if (m_pBicho.GetHabloEnJapones())
                            {
                                PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('J', 'P', '0', '9'),m_pBicho.GetPos(), m_pBicho.m_nEscenario, "JP09",
                                0.75f);

                            }
                            // Clearing the bit makes the voice line play only on the first entry
                            // to the loop.
                            m_uFlagsAYA &= ~FAYA_TOCA_SONIDO;
                        }
                        PonSecuenciaAle(SEC_ALE_AYA_BUCLE, true);
                    }
                    m_uTimerAYA = (uint)m_pGestorAnimPeaton.GetNumFramesSecuencia(SEC_ALE_AYA_BUCLE);
                    break;
                case EAYA_LEVANTANDOME:
                    QuitaSecuenciaAle();
                    m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
                    // The state flags switch to independent as soon as the release starts, even
                    // though m_EstadoGl stays tied until the mode is left.
                    UnsetFlagsDeEstado_Gl(TEstadoGlobal.STG_ATADO_Y_AMORDAZADO);
                    SetFlagsDeEstado_Gl(TEstadoGlobal.STG_INDEPENDIENTE);
                    PonSecuenciaAle(SEC_ALE_AYA_FIN, false);
                    m_uTimerAYA = (uint)m_pGestorAnimPeaton.GetNumFramesSecuencia(SEC_ALE_AYA_FIN);
                    m_pBicho.GetFlagsCogible().Clear(CTarea_Recoger.ID_FLAG_COGIBLE_TIPO_ALEMAN);
                    m_uFlags &= ~(uint)TFlags.FL_ATADO_Y_AMORDAZADO;
                    m_pBicho.SetApartable(true);
                    m_pSentidos.SetActivo();
                    // Recorded so that a re-entry through EAYA_SER_ATADO resumes the get-up and
                    // does not restart the loop.
                    m_uFlagsAYA |= FAYA_LEVANTANDOSE;
                    break;
                case EAYA_MIRANDO_ALREDEDOR:
                    m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
                    QuitaSecuenciaAle();
                    m_pSentidos.SetActivo();
                    if (m_pBicho.EsUtil())
                    {
                        PonPegote(ID_PEGOTE_ANIM_MIRAR_SORPRENDIDO, TIEMPO_SORPRESA_ATC);
                        m_pVigilador.Activar();
                        m_pBicho.SetApartable(true);
                        // Gives the look-around at least 100 ticks before Run_Gl_AtadoYAmordazado
                        // may leave the mode.
                        m_uTimerAYA = 100;
                        m_pVigilador.MirarAlrededor();
                    }
                    else
                    {
                        PonEnModo_HuyendoSinRopaOSinArma();
                    }
                    break;

            }
            if (bSeguro)
            {
                // NOTA: si _uEstadoAYA == EAYA_SER_ATADO entonces 
                // puede que se haya quedado en el switch por una entrada anticipada.
                m_uEstadoAYA = _uEstadoAYA;
            }
        }
    }

    /// <summary>
    /// Per-tick driver for the tie-and-gag state. The timer is decremented first and each step
    /// waits for it to reach zero. The loop step also needs FAYA_LEVANTATE_Y_ANDA, which is
    /// set outside this code.
    /// </summary>
    private void Run_Gl_AtadoYAmordazado()
    {
        if (m_uTimerAYA != 0) { m_uTimerAYA--; }
        switch (m_uEstadoAYA)
        {
            default:
                break;
            case EAYA_SER_ATADO:
                if (m_uTimerAYA == 0)
                {
                    PasaEstadoAYA(EAYA_ESTAR_ATADO);
                }
                break;
            case EAYA_ESTAR_ATADO:
                {
                    // Getting free needs both the loop timer at zero and FAYA_LEVANTATE_Y_ANDA.
                    // Without that bit the soldier stays tied indefinitely, replaying nothing new.
                    if (m_uTimerAYA == 0 && (m_uFlagsAYA & FAYA_LEVANTATE_Y_ANDA) != 0)
                    {
                        m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ATADO_Y_AMORDAZADO);
                        // The normal weapon is reselected before the release animation, subject to
                        // the same ammo check in ReponArma.
                        ReponArma(m_uIdArmaNormal);
                        PasaEstadoAYA(EAYA_LEVANTANDOME);
                    }
                    break;
                }
            case EAYA_LEVANTANDOME:
                if (m_uTimerAYA == 0)
                {
                    m_uFlags &= ~FLAG_ALEMAN_SORPRENDIDO_POR_VISUAL;
                    // A soldier that is no longer useful skips the look-around.
                    // SalDelModoAtadoYAmordazado then sends it off to flee.
                    if (m_pBicho.EsUtil())
                    {
                        PasaEstadoAYA(EAYA_MIRANDO_ALREDEDOR);
                    }
                    else
                    {
                        SalDelModoAtadoYAmordazado();
                    }
                }
                break;
            case EAYA_MIRANDO_ALREDEDOR:
                {
                    if (!TestSucedeAlgoEnVigilancia(true) && m_uTimerAYA == 0)
                    {
                        SalDelModoAtadoYAmordazado();
                    }
                    break;
                }
        }
    }

    private void SalDelModoAtadoYAmordazado()
    {
        // Clearing FL_ATADO_Y_AMORDAZADO and all AYA flags means a later
        // PonEnModo_AtadoYAmordazado plays the tying intro again.
        m_uFlags &= ~((uint)TFlags.FL_ATADO_Y_AMORDAZADO);
        m_uFlagsAYA = 0;
        m_pSentidos.SetActivo();
        m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
        if (m_pBicho.EsUtil())
        {
            PonEnEstado_In_BuscaPuntosInteresantesYRecorrelos();
        }
        else
        {
            PonEnModo_HuyendoSinRopaOSinArma();
        }
    }

    private void PonEnModo_HuyendoSinRopaOSinArma()
    {

        // Setting the bit and the useless colour first marks the soldier before the exit hooks
        // below run.
        m_uFlags |= (FLAG_ALEMAN_SORPRENDIDO_POR_VISUAL);
        m_bTengoLinterna = false;
        m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_INUTIL);
        AlSalirDelModo(TFlagAlSaModo.FLASM_NULO);
        AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);
        SetFlagsDeEstado_Gl(TEstadoGlobal.STG_HUYENDO_SIN_ROPA_O_SIN_ARMA);
        m_EstadoGl = TEstadoGlobal.STG_HUYENDO_SIN_ROPA_O_SIN_ARMA;
        m_pVigilador.Desactivar();
        // Important objects are dropped before the route is chosen, so they stay where the soldier
        // became useless.
        SueltaObjetosImportantes();
        TDescriptorPosicion pDescPos = new TDescriptorPosicion();
        uint uNumPuntos = Globals.g_pMundo.GetCantExitPoints();
        TDescriptorPosicion[] pTablaExPt = Globals.g_pMundo.GetTablaExitPoints();
        bool bEncontrado = false;

        // Exit points are tried in table order, and the first one VeAPunto accepts with FMOV_OK is
        // used. With zero exit points the loop does not run and the fallback below applies.
        for (uint i = 0; i < uNumPuntos && !bEncontrado; i++)
        {
            pDescPos.CopyFrom(pTablaExPt[i]);
            if (m_pGMov.VeAPunto(pDescPos, VEL_SIGUE_RAPIDO, true,
                CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoMovilidad.TMOV_ALEMAN, (uint)CPathTool.TFlags.PF_DEFAULT) == CGestorMovimiento.TEstadoMovimiento.FMOV_OK)
            {
                bEncontrado = true;
            }
        }
        if (!bEncontrado)
        {
            // With no reachable exit point, the soldier is sent to its own position, so the
            // movement ends almost at once and Run_Gl_HuyendoSinRopaOSinArma removes it.
            pDescPos.CopyFrom(m_pBicho.GetpDescPos());
            m_pGMov.VeAPunto(pDescPos, VEL_SIGUE_RAPIDO, true,
                CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, false, TTipoMovilidad.TMOV_ALEMAN, (uint)CPathTool.TFlags.PF_DEFAULT);
        }
        m_pBicho.PonFlagIncapacitado();
    }

    private void Run_Gl_HuyendoSinRopaOSinArma()
    {
        switch (m_pGMov.GetEstado())
        {
            default:
                break;
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                break;
            // Success and failure are handled the same way. Either way the soldier is taken out of
            // the world lists and stops being drawn.
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                {
                    m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO);
                    Globals.g_pMundo.SacaBichoDeListas(m_pBicho, m_pBicho.GetFlagsListas(), false);
                    m_pBicho.SetPintable(false);
                    m_pVigilador.Desactivar();
                    break;
                }
        }
    }

    private bool ReponArma(IdArma.Val _tIdArma)
    {
        bool bIntenta = false;
        // Returns true only when the shooter is armed and the requested weapon has ammo. Otherwise
        // the current selection stays and false is returned, which the callers here ignore.
        if (m_pDisparador.EstaArmado() && m_pDisparador.CheckArmaConBalas(_tIdArma))
        {
            m_pDisparador.SeleccionaArmaTipo(_tIdArma);
            bIntenta = true;
        }
        return bIntenta;
    }

    private void PonEnModo_HuyendoDeZonaDeAtropello(TVector3 pv3PosDeEscape)
    {
        if (m_EstadoGl != TEstadoGlobal.STG_HUYENDO_DE_ZONA_DE_ATROPELLO)
        {
            // Shooting is stopped and the sequence removed before the sector lookup. These two
            // steps happen even when the escape below is not possible.
            if (m_pDisparador.EstaEjecutando())
            {
                m_pDisparador.Para();
            }
            QuitaSecuenciaAleSiPuesta();
            TDescriptorPosicion pDescPos = new TDescriptorPosicion();
            pDescPos.Posicion = pv3PosDeEscape;
            // The sector is found by searching from the current position towards the escape point,
            // starting in the soldier's own sector.
            pDescPos.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.GetPos(), pDescPos.Posicion, m_pBicho.GetSector());
            // With no sector found, or with the soldier dead or dying, the state is left unchanged
            // and no movement starts.
            if (pDescPos.pSector != null && !m_pBicho.EstaMuertoOMuriendo())
            {
                AlSalirDelModo(TFlagAlSaModo.FLASM_NULO);
                AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);
                SetFlagsDeEstado_Gl(TEstadoGlobal.STG_HUYENDO_DE_ZONA_DE_ATROPELLO);
                m_EstadoGl = TEstadoGlobal.STG_HUYENDO_DE_ZONA_DE_ATROPELLO;
                m_pDisparador.Pausa();
                m_pVigilador.SetCabezaLibre();
                m_pGMov.VeAPunto(pDescPos, VEL_SIGUE_RAPIDO, true,
                    CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, false, TTipoMovilidad.TMOV_ALEMAN,
                    (uint)CPathTool.TFlags.PF_DEFAULT);
            }
        }
    }

    private void Run_Gl_HuyendoDeZonaDeAtropello()
    {
        switch (m_pGMov.GetEstado())
        {
            default:
                break;
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                break;
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            // The run-over escape ends when the movement either completes or fails, and control
            // goes back to the script.
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                {
                    VuelveAlScriptSiHay();
                    break;
                }
        }
    }
    private void Run_Gl_Empujado()
    {
        // The counter is decremented before the test. A starting value of 3 exits on the third
        // call.
        m_iTimerGlEmpujado--;
        if (m_iTimerGlEmpujado == 0)
        {
            // XOR with all ones clears just this bit before control returns to the script.
            m_uFlags &= 0xffffffff ^ FLAG_ALEMAN_SORPRENDIDO_POR_VISUAL;
            VuelveAlScriptSiHay();
        }
    }

    private void PonEnEstado_In_Distraido(CBicho pBicho)
    {
        TAlSaRet eAlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
        // When AlSalirDelEstado reports anything but ASR_NORMAL, the previous state cannot be left
        // now, so the distraction is deferred with that result.
        if (eAlSaRet != TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_In_Distraido(eAlSaRet, pBicho);
        }
        else
        {
            m_pGMov.Para();
            SetEstadoIn(TEstadoIndep.STI_DISTRAIDO, TSubEstadoIndep.SSTI_NULO);
            m_uEstadoIDO = ST_IDO_ESPERANDO;
            m_uTimerIDO = 0;
            m_TargetVistoQueMeDistrae.Asigna(pBicho);
            m_uTimerIDO = 0;
            // The soldier only fixes its gaze on the distracting target when that position passes
            // PosicionValidaFijaVista. Otherwise control returns to the script on the next run.
            if (PosicionValidaFijaVista(m_TargetVistoQueMeDistrae.GetDescPos()))
            {
                m_pVigilador.FijaVistaEnTarget(m_TargetVistoQueMeDistrae, (uint)CBicho.TTipoFrase.FRAS_ALEMAN_SIN_ESPAÑOL);
            }
            else
            {
                VuelveAlScriptSiHay_EnSiguienteRun();
            }
        }
    }
}
