/*
 * Runs the German soldier's scripted behaviours as sub-state machines that advance once per run.
 * In the SAB states he walks to m_pBichoMesaSAB, enters and sits, then drinks on a timer. A sense
 * event, the end-of-playback flag or a script advance makes him get up. He then either returns to
 * the script or walks to the event, looks around and returns; a pending flag drugs him instead.
 * The EEH states walk into m_pHabitaculoEEH and advance the follow-script, and the PAC states loop
 * flavour animations until a total timer or any sense event ends them. Each PasaEstado_ call first
 * runs the matching SalDelSubEstado_ cleanup for the current sub-state unless told not to;
 * PonEnEstado_ entry points defer through EjecutaEstadoIntermedio when leaving the current state
 * doesn't return ASR_NORMAL.
 */
#define LOG_ENABLED
#define UNITY_ASSERTIONS
#define USE_ENSAMBLADORPROPIO
using UnityEngine;
// dentro de CAlemanScript
public partial class CAlemanScript : CCompor
{
    /// <summary>
    /// Single-bit masks over m_uFlags, each a distinct power of two so several can be tested or
    /// cleared at once. This one is read in Bebiendo to make him stand up and is cleared in
    /// Levantandose once he is out of the object.
    /// </summary>
    private const uint UFLG_SIGUESCRIPT_FINREPRODUCIENDOFICH = 8192u;
    /// <summary>
    /// Set by Bebiendo when the drinking timer advances the follow-script. Levantandose reads it so
    /// that, once outside, he returns to the script instead of walking to the event position.
    /// </summary>
    private const uint UFLG_SIGUESCRIPT_ESPERANDONOACABARSALIR = 16384u;
    /// <summary>
    /// When set, drinking ends in the NARCOTIZADO sub-state. It is consumed by PasaEstado_SAB on
    /// entering BEBIENDO, but the per-run check in Bebiendo leaves it set.
    /// </summary>
    private const uint UFLG_SIGUESCRIPT_TIENEQUEACABARSALTANDOAINTERMEDIO = 131072u;
    /// <summary>
    /// Checked and cleared once on entering NARCOTIZADO, so only the first drugging also narcotizes
    /// the other users of the vehicle.
    /// </summary>
    private const uint UFLG_SIGUESCRIPT_NECESITOQUESEALEJENDOARDER = 262144u;
    /// <summary>
    /// Set when the EEH DENTRO sub-state advances the follow-script. The PAC run clears it when a
    /// sense event forces him out of the object.
    /// </summary>
    private const uint UFLG_SIGUESCRIPT_DENTRODEHABITACULO = 33554432u;

    /// <summary>
    /// Polls the movement started by PasaEstado_SAB(IR_A_LA_CAMA). Executing and paused states just
    /// wait for a later run, while both success and failure enter the object and move on.
    /// </summary>
    private void SubRun_Sc_AlemanEnHabitaculo_IrALaCama()
    {
        switch (m_pGMov.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                break;
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                // Entrar must be called before switching, because Sentandose only advances once
                // GetBichoHabitaculoEnElQueEsta reports a non-null object.
                m_pBicho.GetUsaHab().Entrar(m_pBichoMesaSAB);
                PasaEstado_SAB(CAlemanScript.TSubEstadoScript.SSTS_SAB_SENTANDOSE);
                break;
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                // lo consideramos cumplido
                m_pBicho.GetUsaHab().Entrar(m_pBichoMesaSAB);
                PasaEstado_SAB(CAlemanScript.TSubEstadoScript.SSTS_SAB_SENTANDOSE);
                break;
        }
    }

    /// <summary>
    /// Waits, with no timeout, until the character is reported inside an object, then starts
    /// drinking.
    /// </summary>
    private void SubRun_Sc_AlemanEnHabitaculo_Sentandose()
    {
        if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
        {
            PasaEstado_SAB(CAlemanScript.TSubEstadoScript.SSTS_SAB_BEBIENDO);
        }
    }

    /// <summary>
    /// Per-run drinking logic, checked in a fixed order: a pending drug flag, then at most one
    /// sense event, then the end-of-playback flag, then the drinking timer.
    /// </summary>
    private void SubRun_Sc_AlemanEnHabitaculo_Bebiendo()
    {
        // Becomes false once a transition has been issued, so later checks in the same run don't
        // start a second one.
        bool bSeguimosEnScript = true;
        // ¿Alguien nos morreo?
        if ((m_uFlags & UFLG_SIGUESCRIPT_TIENEQUEACABARSALTANDOAINTERMEDIO) != 0)
        {
            bSeguimosEnScript = false;
            PasaEstado_SAB(CAlemanScript.TSubEstadoScript.SSTS_SAB_NARCOTIZADO);
        }
        if (bSeguimosEnScript)
        {
            //Ya estamos bebiendo en nuestro sitio, miramos a ver que nos ha pasado, que cojones
            //Leemos la última sensacion
            if (m_pSentidos.TestHayEventoInteres())
            {
                CASSentidos.TSensacion sensacion = m_pSentidos.GetEventoInteres();
                switch (sensacion.Evento)
                {
                    // A decoy is ignored when decoys are switched off, or when it matches the last
                    // decoy's position. That comparison only runs when both positions have a
                    // non-null sector.
                    case CASSentidos.TEvento.EV_OIR_SENUELO:
                        //Ese puto senuelo otra vez no
                        // BUG-FIX [4-3-2004] Peta porque el puesto que me ha dado no es valido
                        if (this.m_bNuncaMasAtenderSenuelo ||
                             (m_DescPosUltimoSenuelo.pSector != null && sensacion.DescPos.pSector != null && Misc.SonPosicionesEquivalentes(sensacion.DescPos, m_DescPosUltimoSenuelo)))
                        {
                            //El senuelo ha sido el nuestro
                        }
                        else
                        {
                            // The stored position is what Levantandose aims the exit angle at and
                            // what YendoOrigenEvento walks to.
                            m_descPosEventoSAB.CopyFrom(sensacion.DescPos);
                            PonPegote(23, 50);
                            PasaEstado_SAB(CAlemanScript.TSubEstadoScript.SSTS_SAB_LEVANTANDOSE);
                            bSeguimosEnScript = false;
                        }
                        break;
                    // All of these sounds are handled alike: store the sound's position and stand
                    // up.
                    case CASSentidos.TEvento.EV_OIR_DISPARO:
                    case CASSentidos.TEvento.EV_OIR_EXPLOSION:
                    case CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA:
                    case CASSentidos.TEvento.EV_OIR_CAER_CUERPO:
                    case CASSentidos.TEvento.EV_OIR_ALARMA:
                    case CASSentidos.TEvento.EV_OIR_GOLPE_EN_PARED:
                        m_descPosEventoSAB.CopyFrom(sensacion.DescPos);
                        PonPegote(23, 50);
                        PasaEstado_SAB(CAlemanScript.TSubEstadoScript.SSTS_SAB_LEVANTANDOSE);
                        bSeguimosEnScript = false;
                        break;
                    // For a seen ally, the target position is the seen creature's position, not
                    // the sensation's own DescPos.
                    case CASSentidos.TEvento.EV_VEB_ALIADO:
                        //Ver a amigos comiendo es una putada en el bar, le toca interesarse por sus cosas también
                        m_descPosEventoSAB.CopyFrom(sensacion.TargetVisto.GetBichoVisto().GetDescPosVisto());
                        PonPegote(23, 50);
                        PasaEstado_SAB(CAlemanScript.TSubEstadoScript.SSTS_SAB_LEVANTANDOSE);
                        bSeguimosEnScript = false;
                        break;
                }
            }
            //Nadie nos ha visto comiendo y hemos acabado de comer seguimos lo que teniamos que hacer en 
            //nuestro sitio
            if ((m_uFlags & UFLG_SIGUESCRIPT_FINREPRODUCIENDOFICH) != 0)
            {
                PasaEstado_SAB(CAlemanScript.TSubEstadoScript.SSTS_SAB_LEVANTANDOSE);
            }
            if (bSeguimosEnScript)
            {
                // The timer is left alone at zero and at TIEMPO_INFINITO_BEBIENDO, so the infinite
                // value never expires and only events end the drinking. For example, a loaded
                // value of 3 reaches 0 on the third run.
                if (m_uTimerSAB != 0 && m_uTimerSAB != CAlemanScript.TIEMPO_INFINITO_BEBIENDO)
                {
                    m_uTimerSAB--;
                }
                // At zero he only gets up if there is a follow-script that allows advancing.
                // Otherwise the check repeats on every later run.
                if (m_uTimerSAB == 0)
                {
                    if (m_pSigueScript != null && m_pSigueScript.SePuedeAvanzar())
                    {
                        m_pSigueScript.AvanzarScript(m_pStScript);
                        // This marks the exit as script-driven, so Levantandose returns to the
                        // script instead of going to the event.
                        m_uFlags |= UFLG_SIGUESCRIPT_ESPERANDONOACABARSALIR;
                        PasaEstado_SAB(CAlemanScript.TSubEstadoScript.SSTS_SAB_LEVANTANDOSE);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The exit itself was started on entering LEVANTANDOSE. This run only waits until he is no
    /// longer inside an object.
    /// </summary>
    private void SubRun_Sc_AlemanEnHabitaculo_Levantandose()
    {
        //En realidad tenemos que saltar a otro punto "cercano al evento" ya que el evento que nos habia 
        //interrumpido se ha acabado antes de que saliesemos del habitáculo
        if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null)
        {
            // Either flag means the exit was not caused by an event. Both are cleared together so
            // a later stay starts clean.
            if ((m_uFlags & (UFLG_SIGUESCRIPT_ESPERANDONOACABARSALIR | UFLG_SIGUESCRIPT_FINREPRODUCIENDOFICH)) != 0)
            {
                m_uFlags &= ~(UFLG_SIGUESCRIPT_ESPERANDONOACABARSALIR | UFLG_SIGUESCRIPT_FINREPRODUCIENDOFICH);
                VuelveAlScriptSiHay();
            }
            else
            {
                PasaEstado_SAB(CAlemanScript.TSubEstadoScript.SSTS_SAB_YENDO_ORIGEN_EVENTO);
            }
        }
    }

    /// <summary>
    /// Reaching the event position and failing to reach it both lead to looking around.
    /// </summary>
    private void SubRun_Sc_AlemanEnHabitaculo_YendoOrigenEvento()
    {
        switch (m_pGMov.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                break;
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                PasaEstado_SAB(CAlemanScript.TSubEstadoScript.SSTS_SAB_MIRANDO_ALREDEDOR);
                break;
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                PasaEstado_SAB(CAlemanScript.TSubEstadoScript.SSTS_SAB_MIRANDO_ALREDEDOR);
                break;
        }
    }

    /// <summary>
    /// The timer is loaded with 100 on entering MIRANDO_ALREDEDOR, so he looks around for 100 runs
    /// before returning to the script.
    /// </summary>
    private void SubRun_Sc_AlemanEnHabitaculo_MirandoAlrededor()
    {
        if (m_uTimerSAB != 0)
        {
            m_uTimerSAB--;
        }
        if (m_uTimerSAB == 0)
        {
            VuelveAlScriptSiHay();
        }
    }

    /// <summary>
    /// Callers inside this method pass false when chaining. By then the sub-state is the
    /// intermediate one, so skipping cleanup avoids undoing what was just started. Any state that
    /// sets bContinuarScript false ends in VuelveAlScriptSiHay.
    /// </summary>
    private void PasaEstado_SAB(CAlemanScript.TSubEstadoScript _tSubEstado, bool _bLlamaASalirDelEstado = true)
    {
        bool bContinuarScript = true;
        if (_bLlamaASalirDelEstado == true)
        {
            SalDelSubEstado_SAB(_tSubEstado);
        }
        // The sub-state is set before the switch so nested PasaEstado_SAB calls and the next
        // cleanup both see the new value.
        SetSubEstadoSc(_tSubEstado);
        switch (_tSubEstado)
        {
            case TSubEstadoScript.SSTS_SAB_IR_A_LA_CAMA:
                // If he is already inside an object, the walk is skipped and he goes straight to
                // drinking.
                if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null)
                {
                    m_pGMov.VeABicho(m_pBichoMesaSAB, 3f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoMovilidad.TMOV_ALEMAN, 75u, TTipoUso.USO_VEHICULO);
                }
                else
                {
                    PasaEstado_SAB(TSubEstadoScript.SSTS_SAB_BEBIENDO, false);
                }
                break;
            // Drinking frees the head and loads the timer from m_uTiempoBebiendoSAB. If the drug
            // flag is pending, the flag is consumed and he goes straight to NARCOTIZADO instead.
            case TSubEstadoScript.SSTS_SAB_BEBIENDO:
                m_pVigilador.SetCabezaLibre();
                if ((m_uFlags & UFLG_SIGUESCRIPT_TIENEQUEACABARSALTANDOAINTERMEDIO) == 0)
                {
                    m_uTimerSAB = m_uTiempoBebiendoSAB;
                }
                else
                {
                    m_uFlags &= ~UFLG_SIGUESCRIPT_TIENEQUEACABARSALTANDOAINTERMEDIO;
                    PasaEstado_SAB(CAlemanScript.TSubEstadoScript.SSTS_SAB_NARCOTIZADO, false);
                }
                break;
            // Drugged: he is marked as useless in the notebook, the watcher and senses are
            // disabled, cursor and visibility flags are cleared and he is removed from the world
            // lists before the sequence is played.
            case TSubEstadoScript.SSTS_SAB_NARCOTIZADO:
                m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_INUTIL);
                m_pVigilador.Desactivar();
                m_pSentidos.SetDesactivo();
                m_pBicho.GetFlagsCursor().ClearAll();
                m_pBicho.GetFlagsVisibilidad().ClearAll();
                //El aleman esta durmiendo, sacamos su bicho de todos los sitios
                Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 1u, true);
                PonSecuenciaAle(633u, false);
                if ((m_uFlags & UFLG_SIGUESCRIPT_NECESITOQUESEALEJENDOARDER) != 0)
                {
                    m_uFlags &= ~UFLG_SIGUESCRIPT_NECESITOQUESEALEJENDOARDER;
                    NarcotizaAlRestoDeUsuariosDelVehiculo(m_pBicho);
                }
                break;
            // If he is inside, the exit angle is derived from the vector between his position and
            // the event. For example, he at (4,5) and the event at (10,5) gives (6,0). If he is
            // not inside, he chains directly to walking to the event.
            case TSubEstadoScript.SSTS_SAB_LEVANTANDOSE:
                if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
                {
                    TAngulo ang = TAngulo.c_ZeroAng;
                    float xs = m_descPosEventoSAB.Posicion.x - m_pBicho.GetPos().x;
                    float ys = m_descPosEventoSAB.Posicion.y - m_pBicho.GetPos().y;
                    ang.SetFromVector(xs, ys);
                    InterrumpeScript();
                    //Nos marchamos, el que esta bebiendo es nuestro amigo el boxeador
                    m_pBicho.GetUsaHab().SalirConAngulo(TTipoSalida.TS_DEPIE, ang);
                }
                else
                {
                    PasaEstado_SAB(TSubEstadoScript.SSTS_SAB_YENDO_ORIGEN_EVENTO, false);
                }
                break;
            case TSubEstadoScript.SSTS_SAB_YENDO_ORIGEN_EVENTO:
                // A result of 1 ends the state and returns to the script. Any other value leaves
                // the movement running for YendoOrigenEvento to poll.
                int iRes = VeAPunto(m_descPosEventoSAB, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);
                if (iRes == 1)
                {
                    bContinuarScript = false;
                }
                break;
            case TSubEstadoScript.SSTS_SAB_MIRANDO_ALREDEDOR:
                m_pVigilador.MirarAlrededor();
                m_uTimerSAB = 100;
                break;
            // Nothing to start here, because IrALaCama already called Entrar before switching to
            // this sub-state.
            case TSubEstadoScript.SSTS_SAB_SENTANDOSE:
                //Ya lo hemos hecho!
                break;
            // Any sub-state outside this machine hands control back to the script.
            default:
                bContinuarScript = false;
                break;
        }
        if (!bContinuarScript)
        {
            VuelveAlScriptSiHay();
        }
    }

    /// <summary>
    /// Cleanup is chosen by the sub-state being left (m_SubEstadoSc). Walking states stop movement,
    /// drinking removes the pegote, NARCOTIZADO restores the normal notebook colour and looking
    /// around frees the head.
    /// </summary>
    private void SalDelSubEstado_SAB(CAlemanScript.TSubEstadoScript _tSiguienteSubEstado)
    {
        switch (m_SubEstadoSc)
        {
            case TSubEstadoScript.SSTS_SAB_IR_A_LA_CAMA:
                m_pGMov.Para();
                break;
            case TSubEstadoScript.SSTS_SAB_BEBIENDO:
                QuitaPegote();
                break;
            case TSubEstadoScript.SSTS_SAB_NARCOTIZADO:
                m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
                break;
            case TSubEstadoScript.SSTS_SAB_YENDO_ORIGEN_EVENTO:
                m_pGMov.Para();
                break;
            case TSubEstadoScript.SSTS_SAB_MIRANDO_ALREDEDOR:
                m_pVigilador.SetCabezaLibre();
                break;
            case TSubEstadoScript.SSTS_SAB_SENTANDOSE:
                //No se me ocurrió ningún caso
                break;
            case TSubEstadoScript.SSTS_SAB_LEVANTANDOSE:
                //No se me ocurrio ningún caso
                break;
            default:
                VuelveAlScriptSiHay();
                break;
        }
    }

    /// <summary>
    /// Forwards the generic leave-sub-state hook to the EEH cleanup.
    /// </summary>
    private void AlSalirDelSubEstadoActual_Sc_EntrarEnHabitaculo(CAlemanScript.TSubEstadoScript _tSiguienteSubEstado)
    {
        SalDelSubEstado_EEH(_tSiguienteSubEstado);
    }

    /// <summary>
    /// Records STG_SCRIPT and STS_ALEMAN_EN_HABITACULO as the state to resume, and keeps the object
    /// so it is available afterwards, then runs the intermediate state given by _AlSaRet.
    /// </summary>
    private void AplazaEstado_Sc_EntrarEnHabitaculo(CAlemanScript.TAlSaRet _AlSaRet, CBicho _pHabitaculo)
    {
        m_EstadoGlRes = CAlemanScript.TEstadoGlobal.STG_SCRIPT;
        m_EstadoScRes = CAlemanScript.TEstadoScript.STS_ALEMAN_EN_HABITACULO;
        m_pHabitaculoEEH = _pHabitaculo;
        EjecutaEstadoIntermedio(_AlSaRet);
    }

    /// <summary>
    /// Entry point for walking into an object. It defers when leaving the current state is not
    /// ASR_NORMAL.
    /// </summary>
    private void PonEnEstado_Sc_EntrarEnHabitaculo(CBicho _pHabitaculo)
    {
        CAlemanScript.TAlSaRet alSaRet = AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NULO);
        if (alSaRet != TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_Sc_EntrarEnHabitaculo(alSaRet, _pHabitaculo);
            return;
        }
        m_pHabitaculoEEH = _pHabitaculo;
        SetEstadoSc(CAlemanScript.TEstadoScript.STS_ENTRAR_EN_HABITACULO, CAlemanScript.TSubEstadoScript.SSTS_NULO);
        // false is needed because the sub-state was just set to SSTS_NULO, and SalDelSubEstado_EEH
        // would treat that as unknown and return to the script.
        PasaEstado_EEH(CAlemanScript.TSubEstadoScript.SSTS_EEH_IR_AL_HABITACULO, false);
    }

    /// <summary>
    /// While he is walking, a vigilance hit clears m_bHeInterrumpidoScript instead of stepping the
    /// walk. DENTRO is stepped by an empty method, and any other sub-state returns to the script.
    /// </summary>
    private void Run_Sc_EntrarEnHabitaculo()
    {
        switch (m_SubEstadoSc)
        {
            case TSubEstadoScript.SSTS_EEH_IR_AL_HABITACULO:
                if (TestSucedeAlgoEnVigilancia_Script(true))
                {
                    m_bHeInterrumpidoScript = false;
                }
                else
                {
                    SubRun_Sc_EntrarEnHabitaculo_IrAlHabitaculo();
                }
                break;
            case TSubEstadoScript.SSTS_EEH_DENTRO:
                SubRun_Sc_EntrarEnHabitaculo_Dentro();
                break;
            default:
                VuelveAlScriptSiHay();
                break;
        }
    }

    /// <summary>
    /// Polls the walk to m_pHabitaculoEEH. Arrival enters the object and moves to DENTRO, while
    /// failure gives up and returns to the script.
    /// </summary>
    private void SubRun_Sc_EntrarEnHabitaculo_IrAlHabitaculo()
    {
        switch (m_pGMov.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                break;
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                m_pBicho.GetUsaHab().Entrar(m_pHabitaculoEEH, false);
                PasaEstado_EEH(CAlemanScript.TSubEstadoScript.SSTS_EEH_DENTRO);
                break;
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                VuelveAlScriptSiHay();
                break;
        }
    }

    /// <summary>
    /// Intentionally empty. All the work for DENTRO happens when it is entered in PasaEstado_EEH.
    /// </summary>
    private void SubRun_Sc_EntrarEnHabitaculo_Dentro()
    {
    }

    /// <summary>
    /// Same pattern as PasaEstado_SAB: optional cleanup of the current sub-state, set the new one,
    /// start its action, and return to the script when bContinuarScript ends false.
    /// </summary>
    private void PasaEstado_EEH(CAlemanScript.TSubEstadoScript _tSubEstado, bool _bLlamaASalirDelEstado = true)
    {
        bool bContinuarScript = true;
        if (_bLlamaASalirDelEstado == true)
        {
            SalDelSubEstado_EEH(_tSubEstado);
        }
        SetSubEstadoSc(_tSubEstado);
        switch (_tSubEstado)
        {
            case TSubEstadoScript.SSTS_EEH_IR_AL_HABITACULO:
                if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null)
                {
                    m_pGMov.VeABicho(m_pHabitaculoEEH, 3f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoMovilidad.TMOV_ALEMAN, 75u, TTipoUso.USO_VEHICULO);
                }
                else
                {
                    PasaEstado_EEH(TSubEstadoScript.SSTS_EEH_DENTRO, false);
                }
                break;
            // If the follow-script cannot advance yet, he stays in DENTRO with nothing polling it.
            case TSubEstadoScript.SSTS_EEH_DENTRO:
                if (m_pSigueScript != null && m_pSigueScript.SePuedeAvanzar())
                {
                    m_pSigueScript.AvanzarScript(m_pStScript);
                    m_uFlags |= UFLG_SIGUESCRIPT_DENTRODEHABITACULO;
                    VuelveAlScriptSiHay();
                }
                break;
            default:
                bContinuarScript = false;
                break;
        }
        if (!bContinuarScript)
        {
            VuelveAlScriptSiHay();
        }
    }

    /// <summary>
    /// Only the walking sub-state needs cleanup, which stops movement. An unknown current sub-state
    /// returns to the script.
    /// </summary>
    private void SalDelSubEstado_EEH(CAlemanScript.TSubEstadoScript _tSiguienteSubEstado)
    {
        switch (m_SubEstadoSc)
        {
            case TSubEstadoScript.SSTS_EEH_IR_AL_HABITACULO:
                m_pGMov.Para();
                break;
            case TSubEstadoScript.SSTS_EEH_DENTRO:
                break;
            default:
                VuelveAlScriptSiHay();
                break;
        }
    }

    /// <summary>
    /// Forwards the generic leave-sub-state hook to the PAC cleanup.
    /// </summary>
    private void AlSalirDelSubEstadoActual_Sc_PonAnimCostumbrista(CAlemanScript.TSubEstadoScript _tSiguienteSubEstado)
    {
        SalDelSubEstado_PAC(_tSiguienteSubEstado);
    }

    /// <summary>
    /// Records the PAC script state to resume with its animation set, then runs the intermediate
    /// state.
    /// </summary>
    private void AplazaEstado_Sc_PonAnimCostumbrista(CAlemanScript.TAlSaRet _AlSaRet, ANIM_COSTUMBRISTA _pAnimCostumbrista)
    {
        m_EstadoGlRes = CAlemanScript.TEstadoGlobal.STG_SCRIPT;
        m_EstadoScRes = CAlemanScript.TEstadoScript.STS_PON_ANIM_COSTUMBRISTA;
        m_pAnimCostumbristaPAC = _pAnimCostumbrista;
        EjecutaEstadoIntermedio(_AlSaRet);
    }

    /// <summary>
    /// Entry point for a flavour animation. The total run budget comes from iTiempoTotal cast to
    /// uint, so a negative value would wrap to a very large count.
    /// </summary>
    private void PonEnEstado_Sc_PonAnimCostumbrista(ANIM_COSTUMBRISTA _pAnimCostumbrista)
    {
        CAlemanScript.TAlSaRet alSaRet = AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NULO);
        if (alSaRet != TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_Sc_PonAnimCostumbrista(alSaRet, _pAnimCostumbrista);
            return;
        }
        m_pAnimCostumbristaPAC = _pAnimCostumbrista;
        m_iTimerEjecucionPAC = (uint)_pAnimCostumbrista.iTiempoTotal;
        SetEstadoSc(CAlemanScript.TEstadoScript.STS_PON_ANIM_COSTUMBRISTA, CAlemanScript.TSubEstadoScript.SSTS_NULO);
        // false skips cleanup of SSTS_NULO, which has no case in SalDelSubEstado_PAC.
        PasaEstado_PAC(CAlemanScript.TSubEstadoScript.SSTS_PAC_INIT, false);
    }

    /// <summary>
    /// Both timers count down once per run. FIN starts only when the total budget and the current
    /// sequence have both finished. For example, with 10 runs left and a 30-frame sequence just
    /// started, FIN waits the full 30 runs.
    /// </summary>
    private void Run_Sc_PonAnimCostumbrista()
    {
        bool bHayEvento = false;
        if (m_iTimerEjecucionPAC > 0)
        {
            m_iTimerEjecucionPAC--;
        }
        if (m_uTimerPAC > 0)
        {
            m_uTimerPAC--;
        }
        if (m_iTimerEjecucionPAC == 0 && m_uTimerPAC == 0 && m_SubEstadoSc != TSubEstadoScript.SSTS_PAC_FIN)
        {
            PasaEstado_PAC(CAlemanScript.TSubEstadoScript.SSTS_PAC_FIN);
        }
        else if (m_pSentidos.TestHayEventoInteres())
        {
            CASSentidos.TSensacion sensacion = m_pSentidos.GetEventoInteres(true);
            TAngulo angulo = default(TAngulo);
            TDescriptorPosicion descPos = new TDescriptorPosicion();
            // Starting from a null descriptor keeps pSector null unless a case below copies a
            // position in. The exit then falls back to a plain Salir.
            descPos.DP_NULL();
            bHayEvento = true;
            switch (sensacion.TipoEvento)
            {
                case CASSentidos.TTipoEvento.TEV_BICHO:
                case CASSentidos.TTipoEvento.TEV_DUMMY:
                    descPos.CopyFrom(sensacion.TargetVisto.GetDescPos());
                    break;
                case CASSentidos.TTipoEvento.TEV_DESCPOS:
                    descPos.CopyFrom(sensacion.DescPos);
                    break;
                case CASSentidos.TTipoEvento.TEV_SONIDO:
                    descPos.CopyFrom(sensacion.SonLog.DescPos);
                    break;
                // Event types not listed carry no position, so the run falls through to normal
                // animation stepping.
                default:
                    bHayEvento = false;
                    break;
            }
            if (bHayEvento)
            {
                if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
                {
                    InterrumpeScript();
                    // With a known sector he exits facing the event; without one he just exits
                    // standing.
                    if (descPos.pSector != null)
                    {
                        TAngulo angSalida = default(TAngulo);
                        float xs = descPos.Posicion.x - m_pBicho.GetPos().x;
                        float ys = descPos.Posicion.y - m_pBicho.GetPos().y;
                        angSalida.SetFromVector(xs, ys);
                        m_pBicho.GetUsaHab().SalirConAngulo(TTipoSalida.TS_DEPIE, angSalida, true);
                    }
                    else
                    {
                        m_pBicho.GetUsaHab().Salir(TTipoSalida.TS_DEPIE, true);
                    }
                    // He is no longer inside, so the flag set by EEH DENTRO is cleared.
                    m_uFlags &= ~UFLG_SIGUESCRIPT_DENTRODEHABITACULO;
                    // After leaving he also turns his body toward the event, using the descriptor
                    // positions.
                    angulo.SetFromVector(descPos.Posicion.x - m_pBicho.GetpDescPos().Posicion.x, descPos.Posicion.y - m_pBicho.GetpDescPos().Posicion.y);
                    m_pBicho.SetAngulo(angulo);
                }
                TestSucedeAlgoEnVigilancia(false);
            }
        }
        // An event advances the script instead of stepping the animation. DECIDE_VECES needs no
        // per-run work because entering it immediately chains into ANIMACION1.
        if (bHayEvento)
        {
            AvanzaScript();
        }
        else
        {
            switch (m_SubEstadoSc)
            {
                case TSubEstadoScript.SSTS_PAC_INIT:
                    SubRun_Sc_SSTS_PAC_INICIO();
                    break;
                case TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION1:
                    SubRun_Sc_SSTS_PAC_PONIENDO_ANIMACION1();
                    break;
                case TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION2:
                    SubRun_Sc_SSTS_PAC_PONIENDO_ANIMACION2();
                    break;
                case TSubEstadoScript.SSTS_PAC_FIN:
                    SubRun_Sc_SSTS_PAC_FIN();
                    break;
                case TSubEstadoScript.SSTS_PAC_DECIDE_VECES:
                    break;
            }
        }
    }

    /// <summary>
    /// Animation flow: INIT plays the optional intro, DECIDE_VECES picks the repeat counts,
    /// ANIMACION1 and ANIMACION2 repeat, and the cycle loops back to DECIDE_VECES until the total
    /// timer sends him to FIN. Each animation's timer is its frame count.
    /// </summary>
    private void PasaEstado_PAC(CAlemanScript.TSubEstadoScript _tSubEstado, bool _bLlamaASalirDelEstado = true)
    {
        bool bContinuarScript = true;
        if (_bLlamaASalirDelEstado == true)
        {
            SalDelSubEstado_PAC(_tSubEstado);
        }
        SetSubEstadoSc(_tSubEstado);
        switch (_tSubEstado)
        {
            case TSubEstadoScript.SSTS_PAC_INIT:
                if (m_pAnimCostumbristaPAC.bHayAnimInicio)
                {
                    PonSecuenciaAle(m_pAnimCostumbristaPAC.uAnimInicio, true);
                    m_uTimerPAC = (uint)m_pGestorAnimPeaton.GetNumFramesSecuencia(m_pAnimCostumbristaPAC.uAnimInicio);
                }
                else
                {
                    PasaEstado_PAC(TSubEstadoScript.SSTS_PAC_DECIDE_VECES, false);
                }
                break;
            case TSubEstadoScript.SSTS_PAC_DECIDE_VECES:
                m_uTimerPAC = 0;
                // When min is less than max, a random count is drawn from the range. Otherwise min
                // is used, for example min 3 and max 3 gives 3.
                if (m_pAnimCostumbristaPAC.uMinVecesAnim1 < m_pAnimCostumbristaPAC.uMaxVecesAnim1)
                {
                    m_uVeces1PAC = m_pRandom.GetRandUnsigned(m_pAnimCostumbristaPAC.uMaxVecesAnim1, m_pAnimCostumbristaPAC.uMinVecesAnim1);
                }
                else
                {
                    m_uVeces1PAC = m_pAnimCostumbristaPAC.uMinVecesAnim1;
                }
                // Reset first so the count stays 0 when there is no second animation.
                m_uVeces2PAC = 0;
                if (m_pAnimCostumbristaPAC.bHayAnim2)
                {
                    if (m_pAnimCostumbristaPAC.uMinVecesAnim2 < m_pAnimCostumbristaPAC.uMaxVecesAnim2)
                    {
                        m_uVeces2PAC = m_pRandom.GetRandUnsigned(m_pAnimCostumbristaPAC.uMaxVecesAnim2, m_pAnimCostumbristaPAC.uMinVecesAnim2);
                    }
                    else
                    {
                        m_uVeces2PAC = m_pAnimCostumbristaPAC.uMinVecesAnim2;
                    }
                }
                PasaEstado_PAC(TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION1, false);
                break;
            // Each entry plays anim1 once and uses up one repeat. A count of 2 plays it twice
            // before moving on; a count of 0 still plays it once, because the decrement is
            // guarded.
            case TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION1:
                PonSecuenciaAle(m_pAnimCostumbristaPAC.uAnim1, false);
                m_uTimerPAC = (uint)m_pGestorAnimPeaton.GetNumFramesSecuencia(m_pAnimCostumbristaPAC.uAnim1);
                if (m_uVeces1PAC > 0)
                {
                    m_uVeces1PAC--;
                }
                break;
            case TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION2:
                if (m_pAnimCostumbristaPAC.bHayAnim2)
                {
                    PonSecuenciaAle(m_pAnimCostumbristaPAC.uAnim2, false);
                    m_uTimerPAC = (uint)m_pGestorAnimPeaton.GetNumFramesSecuencia(m_pAnimCostumbristaPAC.uAnim2);
                    if (m_uVeces2PAC > 0)
                    {
                        m_uVeces2PAC--;
                    }
                }
                else
                {
                    AvanzaScript();
                    bContinuarScript = false;
                }
                break;
            // With no final animation, the machine ends at once instead of waiting on m_uTimerPAC.
            case TSubEstadoScript.SSTS_PAC_FIN:
                if (m_pAnimCostumbristaPAC.bHayAnimFinal)
                {
                    PonSecuenciaAle(m_pAnimCostumbristaPAC.uAnimFinal, true);
                    m_uTimerPAC = (uint)m_pGestorAnimPeaton.GetNumFramesSecuencia(m_pAnimCostumbristaPAC.uAnimFinal);
                }
                else
                {
                    bContinuarScript = false;
                }
                break;
            default:
                bContinuarScript = false;
                break;
        }
        // Ending sequence, shared with SubRun_Sc_SSTS_PAC_FIN: advance the script, clear the
        // interrupted flag, and hand control back to the script.
        if (!bContinuarScript)
        {
            AvanzaScript();
            m_bHeInterrumpidoScript = false;
            VuelveAlScriptSiHay();
        }
    }

    /// <summary>
    /// INIT and FIN use the conditional removal because their animations are optional. ANIMACION1
    /// always has a sequence, and ANIMACION2 only has one when bHayAnim2 is set.
    /// </summary>
    private void SalDelSubEstado_PAC(CAlemanScript.TSubEstadoScript _tSiguienteSubEstado)
    {
        switch (m_SubEstadoSc)
        {
            case TSubEstadoScript.SSTS_PAC_INIT:
                QuitaSecuenciaAleSiPuesta();
                break;
            case TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION1:
                QuitaSecuenciaAle();
                break;
            case TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION2:
                if (m_pAnimCostumbristaPAC.bHayAnim2)
                {
                    QuitaSecuenciaAle();
                }
                break;
            case TSubEstadoScript.SSTS_PAC_FIN:
                QuitaSecuenciaAleSiPuesta();
                break;
            case TSubEstadoScript.SSTS_PAC_DECIDE_VECES:
                break;
        }
    }

    /// <summary>
    /// Moves to the first animation once the intro's frame count has run out. With no intro, INIT
    /// was already left when it was entered.
    /// </summary>
    private void SubRun_Sc_SSTS_PAC_INICIO()
    {
        if (m_uTimerPAC == 0)
        {
            PasaEstado_PAC(CAlemanScript.TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION1);
        }
    }

    /// <summary>
    /// When a pass ends, anim1 replays while repeats remain, then goes to anim2 if there is one,
    /// otherwise back to DECIDE_VECES to pick new counts.
    /// </summary>
    private void SubRun_Sc_SSTS_PAC_PONIENDO_ANIMACION1()
    {
        if (m_uTimerPAC == 0)
        {
            if (m_uVeces1PAC != 0)
            {
                PasaEstado_PAC(CAlemanScript.TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION1);
            }
            else if (m_pAnimCostumbristaPAC.bHayAnim2)
            {
                PasaEstado_PAC(CAlemanScript.TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION2);
            }
            else
            {
                PasaEstado_PAC(CAlemanScript.TSubEstadoScript.SSTS_PAC_DECIDE_VECES);
            }
        }
    }

    /// <summary>
    /// Replays anim2 while repeats remain, then returns to DECIDE_VECES so the cycle restarts.
    /// </summary>
    private void SubRun_Sc_SSTS_PAC_PONIENDO_ANIMACION2()
    {
        if (m_uTimerPAC == 0)
        {
            if (m_uVeces2PAC != 0)
            {
                PasaEstado_PAC(CAlemanScript.TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION2);
            }
            else
            {
                PasaEstado_PAC(CAlemanScript.TSubEstadoScript.SSTS_PAC_DECIDE_VECES);
            }
        }
    }

    /// <summary>
    /// Waits for the final animation's frames, then finishes the same way PasaEstado_PAC does when
    /// it has no final animation.
    /// </summary>
    private void SubRun_Sc_SSTS_PAC_FIN()
    {
        if (m_uTimerPAC == 0)
        {
            AvanzaScript();
            m_bHeInterrumpidoScript = false;
            VuelveAlScriptSiHay();
        }
    }

    /// <summary>
    /// Clears visibility flag 10 on every exit. He is made apartable again only when leaving
    /// ENCARANDO, the only sub-state that turns that off.
    /// </summary>
    private void AlSalirDelSubEstadoActual_In_AtendiendoNino(CAlemanScript.TSubEstadoIndep SubEstadoProximo)
    {
        m_pBicho.GetFlagsVisibilidad().Clear(10);
        if (m_SubEstadoIn == TSubEstadoIndep.SSTI_ANI_ENCARANDO)
        {
            m_pBicho.SetApartable(true);
        }
    }

    /// <summary>
    /// Records the child-attending state to resume, with the child and a copy of the sighting, then
    /// runs the intermediate state.
    /// </summary>
    private void AplazaEstado_In_AtendiendoNino(CAlemanScript.TAlSaRet AlSaRet, CBicho pNino, TBichoVisto BichoVisto)
    {
        m_EstadoGlRes = CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = CAlemanScript.TEstadoIndep.STI_ATENDIENDO_NINO;
        m_pNinoInANI = pNino;
        m_BichoVistoInANI.CopyFrom(BichoVisto);
        EjecutaEstadoIntermedio(AlSaRet);
    }

    /// <summary>
    /// The child must be stored before PonEnSubEstado_In_AtendiendoNino_Encarando, which reads
    /// m_pNinoInANI to check the facing.
    /// </summary>
    private void PonEnEstado_In_AtendiendoNino(CBicho pNino, TBichoVisto BichoVisto)
    {
        CAlemanScript.TAlSaRet alSaRet = AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NULO);
        if (alSaRet != TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_In_AtendiendoNino(alSaRet, pNino, BichoVisto);
            return;
        }
        SetEstadoIn(CAlemanScript.TEstadoIndep.STI_ATENDIENDO_NINO, CAlemanScript.TSubEstadoIndep.SSTI_NULO);
        m_BichoVistoInANI.CopyFrom(BichoVisto);
        m_pNinoInANI = pNino;
        PonEnSubEstado_In_AtendiendoNino_Encarando();
    }

    /// <summary>
    /// If he isn't already facing the child within the 5f tolerance, he stops, becomes
    /// non-apartable and fixes his gaze on a new target built from the child. If that target's
    /// position is rejected, he returns to the script on the next run. If he already faces the
    /// child, he goes straight to listening.
    /// </summary>
    private void PonEnSubEstado_In_AtendiendoNino_Encarando()
    {
        if (!Misc.CompruebaEstaEncaradoABicho(m_pBicho, m_pNinoInANI, 5f))
        {
            // This runs while m_SubEstadoIn still holds the previous sub-state, so apartability is
            // only restored if that previous one was ENCARANDO.
            AlSalirDelSubEstadoActual_In_AtendiendoNino(CAlemanScript.TSubEstadoIndep.SSTI_ANI_ENCARANDO);
            m_pGMov.Para();
            SetSubEstadoIn(CAlemanScript.TSubEstadoIndep.SSTI_ANI_ENCARANDO);
            m_pBicho.SetApartable(false);
            CTargetVisto targetVisto = new CTargetVisto();
            targetVisto.Init();
            targetVisto.Asigna(new TBichoVisto(m_pNinoInANI));
            if (PosicionValidaFijaVista(targetVisto.GetDescPos()))
            {
                m_pVigilador.FijaVistaEnTarget(targetVisto, 146u);
            }
            else
            {
                VuelveAlScriptSiHay_EnSiguienteRun();
            }
        }
        else
        {
            m_pGMov.Para();
            PonEnSubEstado_In_AtendiendoNino_EscuchandoChivatazoDeNino();
        }
    }

    /// <summary>
    /// Listening lasts ANI_TIEMPO_ESCUCHANDO_CHIVATAZO_DE_NINO, loaded into
    /// m_iTimerEscuchandoInANI.
    /// </summary>
    private void PonEnSubEstado_In_AtendiendoNino_EscuchandoChivatazoDeNino()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoNino(CAlemanScript.TSubEstadoIndep.SSTI_ANI_ESCUCHANDO_CHIVATAZO_DE_NINO);
        SetSubEstadoIn(CAlemanScript.TSubEstadoIndep.SSTI_ANI_ESCUCHANDO_CHIVATAZO_DE_NINO);
        m_iTimerEscuchandoInANI = ANI_TIEMPO_ESCUCHANDO_CHIVATAZO_DE_NINO;
    }

    /// <summary>
    /// The sub-state is only stepped on runs where the vigilance check reports nothing.
    /// </summary>
    private void Run_In_AtendiendoNino()
    {
        if (!TestSucedeAlgoEnVigilancia(false))
        {
            switch (m_SubEstadoIn)
            {
                case TSubEstadoIndep.SSTI_ANI_ENCARANDO:
                    SubRun_In_AtendiendoNino_Encarando();
                    break;
                case TSubEstadoIndep.SSTI_ANI_ESCUCHANDO_CHIVATAZO_DE_NINO:
                    SubRun_In_AtendiendoNino_EscuchandoChivatazoDeNino();
                    break;
            }
        }
    }
}
