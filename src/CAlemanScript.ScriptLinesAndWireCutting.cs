/*
 * Runs a German soldier's script one line at a time and carries out the wire-cutting order.
 * EjecutaLineaActualScript reads the current line type from m_pSigueScript and takes one of two
 * paths. Some lines act at once and call EjecutaSiguienteLineaScript straight away. Others enter a
 * PonEnEstado_Sc_* state, and that state's Run_Sc_* method advances the script on later ticks.
 * Every PonEnEstado_Sc_* here calls AlSalirDelEstado first, and any result other than ASR_NORMAL
 * makes it store its arguments through an Aplaza method and defer to EjecutaEstadoIntermedio. The
 * code shares state through bits in m_uFlags, through m_pBichoAlambrada, m_bYendoAAlambrada and
 * m_iTimerAnimacionCAL, and through m_uSecuenciaPuesta.
 */
using UnityEngine;

public partial class CAlemanScript : CCompor
{
    /// <summary>
    /// Dispatches on the current line's type. Instant lines change flags or the body and then
    /// advance, so several of them can chain inside one call. The other lines enter a script state
    /// and leave the advance to that state's Run method. Once the script is at its end, it is
    /// finalized and the soldier goes back to patrolling.
    /// </summary>
    private void EjecutaLineaActualScript()
    {
        // Cleared before each line runs, so a true value can only be set by something that happens
        // during or after this line.
        m_bHeInterrumpidoScript = false;
        if (!m_pSigueScript.IsAtEnd)
        {
            // The script's reactivity flags are reapplied on every line, before the line's own
            // action, so any state entered below already sees the current perception settings.
            ActualizaFlagsReactividad();
            CScript.TTipoLinea tTipoLinea = m_pSigueScript.LineaAct_GetTipo();
            switch (tTipoLinea)
            {
                case CScript.TTipoLinea.TL_PONTE_A_ESCANEAR:
                    // This flag records that scanning was ordered by the script.
                    // TL_DEJA_DE_ESCANEAR clears it and frees the head again.
                    m_bEscanearPorOrdenTL_PONTE_A_ESCANEAR = true;
                    m_pVigilador.Escanear();
                    EjecutaSiguienteLineaScript();
                    break;
                case CScript.TTipoLinea.TL_DEJA_DE_ESCANEAR:
                    m_bEscanearPorOrdenTL_PONTE_A_ESCANEAR = false;
                    m_pVigilador.SetCabezaLibre();
                    EjecutaSiguienteLineaScript();
                    break;
                case CScript.TTipoLinea.TL_ESPERAR_TIEMPO:
                {
                    // The local tiempo starts as TIEMPO_INFINITO_BEBIENDO. It becomes a sequence
                    // id, looked up by animation name, only when the line names a wait animation.
                    // It then goes in as the second argument, after the line's wait time.
                    uint tiempo = TIEMPO_INFINITO_BEBIENDO;
                    if (m_pSigueScript.LineaAct_HayAnim_Espera())
                    {
                        tiempo = CInfoAnim.ENUMSEC_FindByName(m_pSigueScript.LineaAct_GetAnim_Espera());
                    }
                    PonEnEstado_Sc_Esperando(m_pSigueScript.LineaAct_GetTiempo_Espera(), tiempo);
                    break;
                }
                case CScript.TTipoLinea.TL_CORTA_ALAMBRADA:
                {
                    // cutting records whether a cut state was entered. If the wire object is null,
                    // has no TInfoAlambrada or is already cut, the line is skipped and the script
                    // moves on at once.
                    bool cutting = false;
                    CBicho alambrada_CortaAlambrada = m_pSigueScript.LineaAct_GetAlambrada_CortaAlambrada();
                    if (alambrada_CortaAlambrada != null)
                    {
                        TInfoAlambrada tInfoAlambrada = (TInfoAlambrada)alambrada_CortaAlambrada.GetInfoEspecial();
                        if (tInfoAlambrada != null && !tInfoAlambrada.Cortada())
                        {
                            // PonEnEstado_Sc_CortandoAlambrada repeats these same checks itself,
                            // so this check only decides whether to fall through to the next line
                            // here.
                            PonEnEstado_Sc_CortandoAlambrada(alambrada_CortaAlambrada);
                            cutting = true;
                        }
                    }
                    if (!cutting)
                    {
                        EjecutaSiguienteLineaScript();
                    }
                    break;
                }
                case CScript.TTipoLinea.TL_PONTE_EN_MODO_ESPECIAL:
                    // A special mode that is not listed in this inner switch enters no state and
                    // does not advance the script.
                    switch (m_pSigueScript.LineaAct_Get_ModoEspecial())
                    {
                        case TModoEspecial.ME_VIGIA:
                            PonEnEstado_Sc_VigiaMirandoPorPrismaticos(m_pSigueScript.LineaAct_Get_TiempoModoEspecial());
                            break;
                        case TModoEspecial.ME_FRANCOTIRADOR:
                            SeleccionaRifleFrancotiradorSiTieneBalas();
                            PonEnEstado_Sc_Esperando(m_pSigueScript.LineaAct_Get_TiempoModoEspecial(), TIEMPO_INFINITO_BEBIENDO);
                            break;
                        case TModoEspecial.ME_TORTURADOR:
                            PonEnEstado_Sc_Torturador();
                            break;
                    }
                    break;
                case CScript.TTipoLinea.TL_IRAPOS:
                case CScript.TTipoLinea.TL_IRAPOSPREDEF:
                {
                    CScript.TDatosLineaIrAPos tDatosLineaIrAPos = new CScript.TDatosLineaIrAPos();
                    m_pSigueScript.LineaAct_GetDatosIrAPos(tDatosLineaIrAPos);
                    // Running gives 5.5 whatever bSlow says. Otherwise bSlow gives 1.5 and plain
                    // walking gives 3. For example, bCorriendo false with bSlow true gives 1.5.
                    // PonEnEstado_Sc_YendoAPosicion later runs only when the speed is above 3, so
                    // only 5.5 counts as running there.
                    float speed = (!tDatosLineaIrAPos.bCorriendo) ? (tDatosLineaIrAPos.bSlow ? 1.5f : 3f) : 5.5f;
                    // A predefined position is hooked onto, with true as the second argument.
                    // Otherwise the soldier walks to the bare descriptor.
                    if (tDatosLineaIrAPos.pPosicion != null)
                    {
                        PonEnEstado_Sc_EnganchandoAPosicion(tDatosLineaIrAPos.pPosicion, true, tDatosLineaIrAPos.EstadoLogico, speed);
                    }
                    else
                    {
                        PonEnEstado_Sc_YendoAPosicion(tDatosLineaIrAPos.pDPos, tDatosLineaIrAPos.EstadoLogico, speed);
                    }
                    break;
                }
                case CScript.TTipoLinea.TL_ENGANCHA_POSICION:
                    // A plain hook line always uses speed 5.5 and EL_NORMAL, and passes false
                    // where the TL_IRAPOS path passes true.
                    PonEnEstado_Sc_EnganchandoAPosicion(m_pSigueScript.LineaAct_GetPosicion_Engancha(), false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, 5.5f);
                    break;
                case CScript.TTipoLinea.TL_DISPARA_POS:
                {
                    TDescriptorPosicion dPos_DisparaPos = m_pSigueScript.LineaAct_GetDPos_DisparaPos();
                    // Without a target position, the soldier waits one unit instead of shooting.
                    if (dPos_DisparaPos != null)
                    {
                        PonEnEstado_Sc_DisparandoPos(dPos_DisparaPos, null);
                    }
                    else
                    {
                        PonEnEstado_Sc_Esperando(1, TIEMPO_INFINITO_BEBIENDO);
                    }
                    break;
                }
                case CScript.TTipoLinea.TL_DISPARA_MATA:
                {
                    TTargetDisparoScript tTargetDisparoScript = new TTargetDisparoScript();
                    m_pSigueScript.LineaAct_GetTarget_DisparaMata(tTargetDisparoScript);
                    // Shooting starts only when the target has both a sector and a victim.
                    if (tTargetDisparoScript.DPos.pSector != null && tTargetDisparoScript.pVictima != null)
                    {
                        PonEnEstado_Sc_DisparandoPos(tTargetDisparoScript.DPos, tTargetDisparoScript.pVictima);
                    }
                    break;
                }
                case CScript.TTipoLinea.TL_ASOMA_POR_TRANSFER:
                    PonEnEstado_Sc_Asomandose();
                    break;
                case CScript.TTipoLinea.TL_DEJA_DE_ASOMARTE:
                    PonEnEstado_Sc_DejandoDeAsomarse();
                    break;
                case CScript.TTipoLinea.TL_USA_RUTA:
                {
                    string nombreRuta_UsaRuta = m_pSigueScript.LineaAct_GetNombreRuta_UsaRuta();
                    // The route is looked up by name in the world's intendencia each time this
                    // line runs.
                    CRuta ruta = Globals.g_pMundo.GetIntendencia().GetRuta(nombreRuta_UsaRuta);
                    PonEnEstado_Sc_UsandoRuta(ruta);
                    break;
                }
                case CScript.TTipoLinea.TL_SE_FANTASMA:
                    // Ghost mode makes the soldier unpainted and takes it out of the world lists.
                    // It also sets the notebook dot to undefined, sets bit 0x4000000 in the body
                    // flags and turns off sight and hearing.
                    m_pBicho.SetPintable(bPintable: false);
                    // The list flags are saved before removal so that TL_NOSEAS_FANTASMA can put
                    // the body back into the same lists.
                    m_uFlagsListas = m_pBicho.GetFlagsListas();
                    Globals.g_pMundo.SacaBichoDeListas(m_pBicho, m_uFlagsListas);
                    m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO);
                    m_pBicho.GetFlags().Set(67108864u);
                    m_pBicho.GetVista().PermiteVista(bPerm: false);
                    m_pBicho.GetOido().PermiteOido(bPerm: false);
                    // Bit 2 of m_uFlags records that ghost mode was entered through the script.
                    // TL_NOSEAS_FANTASMA tests this bit.
                    m_uFlags |= 2u;
                    m_pBicho.SetFantasma(bEsFantasma: true);
                    EjecutaSiguienteLineaScript();
                    break;
                case CScript.TTipoLinea.TL_NOSEAS_FANTASMA:
                    // Undoing happens only while bit 2 is set, so an un-ghost line without an
                    // earlier ghost line only advances. 4294967293u is ~2u and clears that bit
                    // alone.
                    if ((m_uFlags & 2u) != 0)
                    {
                        m_pBicho.SetPintable(bPintable: true);
                        Globals.g_pMundo.MeteBichoEnListas(m_pBicho, m_uFlagsListas);
                        m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
                        m_pBicho.GetFlags().Clear(67108864u);
                        m_pBicho.GetVista().PermiteVista(bPerm: true);
                        m_pBicho.GetOido().PermiteOido(bPerm: true);
                        m_uFlags &= 4294967293u;
                        m_pBicho.SetFantasma(bEsFantasma: false);
                    }
                    EjecutaSiguienteLineaScript();
                    break;
                case CScript.TTipoLinea.TL_SET_ESTADO_LOGICO:
                {
                    CGestorEstadosLogicos.TEstadoLogico estadoLogico_SetEstadoLogico = m_pSigueScript.LineaAct_GetEstadoLogico_SetEstadoLogico();
                    // The three window states are not entered through this line, which is simply
                    // skipped for them. The lateral and lower window states are set through the
                    // TL_SET_EL_VENTANA_* lines, which also pass a transfer.
                    if (estadoLogico_SetEstadoLogico != CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO && estadoLogico_SetEstadoLogico != CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_LATERAL && estadoLogico_SetEstadoLogico != CGestorEstadosLogicos.TEstadoLogico.EL_VIGILANDO_VENTANA)
                    {
                        PonEnEstado_Sc_CambiandoEstadoLogico(estadoLogico_SetEstadoLogico);
                    }
                    else
                    {
                        EjecutaSiguienteLineaScript();
                    }
                    break;
                }
                case CScript.TTipoLinea.TL_ESPERAR_INFINITO:
                    PonEnEstado_Sc_Esperando(-1, TIEMPO_INFINITO_BEBIENDO);
                    break;
                case CScript.TTipoLinea.TL_SET_ANGULO:
                    PonEnEstado_Sc_Encarando(m_pSigueScript.LineaAct_GetAngulo_SetAngulo());
                    break;
                case CScript.TTipoLinea.TL_SET_EL_VENTANA_LATERAL:
                    PonEnEstado_Sc_Apostandose(CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_LATERAL, m_pSigueScript.LineaAct_GetTransfer_SetEL());
                    break;
                case CScript.TTipoLinea.TL_SET_EL_VENTANA_ABAJO:
                    PonEnEstado_Sc_Apostandose(CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO, m_pSigueScript.LineaAct_GetTransfer_SetEL());
                    break;
                case CScript.TTipoLinea.TL_PARAPETARSE_ABAJO:
                    PonEnEstado_Sc_CambiandoEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_ABAJO);
                    break;
                case CScript.TTipoLinea.TL_PARAPETARSE_LATERAL:
                    PonEnEstado_Sc_CambiandoEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_LATERAL);
                    break;
                case CScript.TTipoLinea.TL_PON_ANIMSECUENCIA:
                {
                    CScript.TDatosLineaPonAnimSecuencia tDatosLineaPonAnimSecuencia = new CScript.TDatosLineaPonAnimSecuencia();
                    m_pSigueScript.LineaAct_GetDatosPonAnimSecuencia(tDatosLineaPonAnimSecuencia);
                    // bMantener is inverted, so a sequence that is to be kept is launched with
                    // false as the second argument.
                    PonEnEstado_Sc_LanzandoAnimacion(tDatosLineaPonAnimSecuencia.pszNombre, !tDatosLineaPonAnimSecuencia.bMantener);
                    break;
                }
                case CScript.TTipoLinea.TL_VIGILA_ZONAPOSACT:
                    PonEnEstado_Sc_VigilandoZona(m_pSigueScript.LineaAct_GetTiempo_VigilaZonaPosAct());
                    break;
                case CScript.TTipoLinea.TL_SEGUIR_MAPA_INVASION:
                    // End followed by Init restarts the invasion from the node given by the line,
                    // even if an invasion was already running. MINV_EJEC_AHORA then runs it at
                    // once.
                    m_pInvasion.End();
                    m_pInvasion.Init(Globals.g_pMundo.GetMapaInvasion(), m_pSigueScript.LineaAct_GetNodoInicialMapaInvasion());
                    PonEnModo_Invasion(TModoInvasion.MINV_EJEC_AHORA);
                    break;
                case CScript.TTipoLinea.TL_TELEPORT:
                {
                    TDescriptorPosicion dPos_Teleport = m_pSigueScript.LineaAct_GetDPos_Teleport();
                    // The teleport keeps the current facing and takes the scenario index from the
                    // target sector.
                    TAngulo angulo = m_pBicho.GetAngulo();
                    m_pBicho.Teleport(dPos_Teleport.Posicion, angulo, (uint)dPos_Teleport.pSector.GetIndiceEscenario(), dPos_Teleport.pSector);
                    EjecutaSiguienteLineaScript();
                    break;
                }
                case CScript.TTipoLinea.TL_SET_INVISIBLE:
                    // A true value clears visibility bits 0 and 10. A false value sets only bit 0
                    // and leaves bit 10 as it is.
                    if (m_pSigueScript.LineaAct_Get_SetInvisible())
                    {
                        m_pBicho.GetFlagsVisibilidad().Clear(0);
                        m_pBicho.GetFlagsVisibilidad().Clear(10);
                    }
                    else
                    {
                        m_pBicho.GetFlagsVisibilidad().Set(0);
                    }
                    EjecutaSiguienteLineaScript();
                    break;
                case CScript.TTipoLinea.TL_SET_PERCEPCION_INVASION:
                    EntroEnComportamientoInvasion();
                    EjecutaSiguienteLineaScript();
                    break;
                case CScript.TTipoLinea.TL_SET_MODO_HUIDA:
                    EntroEnComportamientoHuida();
                    EjecutaSiguienteLineaScript();
                    break;
                case CScript.TTipoLinea.TL_PONTE_EN_HABITACULO:
                {
                    CBicho pBicho_PonteEnHabitaculo = m_pSigueScript.LineaAct_GetBicho_PonteEnHabitaculo();
                    uint uiTiempo_PonteEnHabitaculo = (uint)m_pSigueScript.LineaAct_GetTiempo_PonteEnHabitaculo();
                    PonEnEstado_Sc_AlemanEnHabitaculo(pBicho_PonteEnHabitaculo, uiTiempo_PonteEnHabitaculo);
                    break;
                }
                case CScript.TTipoLinea.TL_TESTEA_SI_CAJABOTELLAS_ESTA_NARCOTIZADA:
                {
                    CBicho cajaBotellas_TestearSiNarcotizada = m_pSigueScript.LineaAct_GetCajaBotellas_TestearSiNarcotizada();
                    // Only a narcotized bottle crate sets bits 0x20000 and 0x40000 in m_uFlags
                    // together (393216 is 0x60000). TL_BEBE_LOGICO later uses these bits.
                    if (cajaBotellas_TestearSiNarcotizada != null && cajaBotellas_TestearSiNarcotizada.GetTipoBicho() == TipoBicho.TPB_CAJADEBOTELLAS)
                    {
                        TInfoCajaDeBotellas tInfoCajaDeBotellas = (TInfoCajaDeBotellas)cajaBotellas_TestearSiNarcotizada.GetInfoEspecial();
                        if (tInfoCajaDeBotellas != null && tInfoCajaDeBotellas.bNarcotizada)
                        {
                            m_uFlags |= 393216u;
                        }
                    }
                    EjecutaSiguienteLineaScript();
                    break;
                }
                case CScript.TTipoLinea.TL_ENTRA_EN_HABITACULO:
                {
                    CBicho pBicho_EntraEnHabitaculo = m_pSigueScript.LineaAct_GetBicho_EntraEnHabitaculo();
                    PonEnEstado_Sc_EntrarEnHabitaculo(pBicho_EntraEnHabitaculo);
                    break;
                }
                case CScript.TTipoLinea.TL_SAL_DEL_HABITACULO:
                    // Leaving on foot happens only while the soldier is inside a vehicle.
                    if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
                    {
                        m_pBicho.GetUsaHab().Salir(TTipoSalida.TS_DEPIE, bUsaAnimacionDeSalirSiTiene: true);
                    }
                    // 4261412863u is ~0x2000000. It clears that bit whether or not the soldier was
                    // inside.
                    m_uFlags &= 4261412863u;
                    EjecutaSiguienteLineaScript();
                    break;
                case CScript.TTipoLinea.TL_BEBE_LOGICO:
                    // This acts only while 0x20000 is set. It clears that bit (4294836223u is
                    // ~0x20000) and sets 0x4000000. If 0x40000 is also set, that bit is cleared
                    // (4294705151u is ~0x40000) and the vehicle's other users are narcotized.
                    // Example: after a narcotized crate test both bits are set, so the first drink
                    // line clears both and narcotizes the others. A second drink line finds
                    // 0x20000 clear and only advances.
                    if ((m_uFlags & 0x20000) != 0)
                    {
                        m_uFlags &= 4294836223u;
                        m_uFlags |= 67108864u;
                        if ((m_uFlags & 0x40000) != 0)
                        {
                            m_uFlags &= 4294705151u;
                            NarcotizaAlRestoDeUsuariosDelVehiculo(m_pBicho);
                        }
                    }
                    EjecutaSiguienteLineaScript();
                    break;
                case CScript.TTipoLinea.TL_PON_ANIM_COSTUMBRISTA:
                {
                    // The record is filled field by field from the line. Every animation name,
                    // including the second animation and both transitions, is turned into a
                    // sequence id even when its Hay flag is false.
                    ANIM_COSTUMBRISTA animCostumbrista = new ANIM_COSTUMBRISTA();
                    if (animCostumbrista != null)
                    {
                        animCostumbrista.iTiempoTotal = m_pSigueScript.LineaAct_GetTiempoTotal_Costumbrista();
                        animCostumbrista.uAnim1 = CInfoAnim.ENUMSEC_FindByName(m_pSigueScript.LineaAct_GetAni1_Costumbrista());
                        animCostumbrista.uMinVecesAnim1 = (uint)m_pSigueScript.LineaAct_GetTime1Ani1_Costumbrista();
                        animCostumbrista.uMaxVecesAnim1 = (uint)m_pSigueScript.LineaAct_GetTime2Ani1_Costumbrista();
                        animCostumbrista.bHayAnim2 = m_pSigueScript.LineaAct_HayAni2_Costumbrista();
                        animCostumbrista.uAnim2 = CInfoAnim.ENUMSEC_FindByName(m_pSigueScript.LineaAct_GetAni2_Costumbrista());
                        animCostumbrista.uMinVecesAnim2 = (uint)m_pSigueScript.LineaAct_GetTime1Ani2_Costumbrista();
                        animCostumbrista.uMaxVecesAnim2 = (uint)m_pSigueScript.LineaAct_GetTime2Ani2_Costumbrista();
                        animCostumbrista.bHayAnimInicio = m_pSigueScript.LineaAct_HayTransicion1_Costumbrista();
                        animCostumbrista.uAnimInicio = CInfoAnim.ENUMSEC_FindByName(m_pSigueScript.LineaAct_GetTransicion1_Costumbrista());
                        animCostumbrista.bHayAnimFinal = m_pSigueScript.LineaAct_HayTransicion2_Costumbrista();
                        animCostumbrista.uAnimFinal = CInfoAnim.ENUMSEC_FindByName(m_pSigueScript.LineaAct_GetTransicion2_Costumbrista());
                        PonEnEstado_Sc_PonAnimCostumbrista(animCostumbrista);
                    }
                    break;
                }
                case CScript.TTipoLinea.TL_PON_VARIACION_ANDAR:
                    // The walk variation takes effect at once, and the line then waits one unit
                    // like the default case.
                    m_pBicho.GetMotor().SetVariacionModoAndar(ClassVariacionesAndar.GetVariacionAndarString(m_pSigueScript.LineaAct_GetVariacionAndar()));
                    PonEnEstado_Sc_Esperando(1, TIEMPO_INFINITO_BEBIENDO);
                    break;
                default:
                    // Any line type not listed above waits one unit.
                    PonEnEstado_Sc_Esperando(1, TIEMPO_INFINITO_BEBIENDO);
                    break;
            }
        }
        else
        {
            // At the end of the script, it is finalized with m_pStScript and the soldier falls
            // back to patrolling.
            m_pSigueScript.FinalizaScript(m_pStScript);
            PonEnModo_Patrullando();
        }
    }

    /// <summary>
    /// Restores normal behaviour after an interruption. It frees the head, resets the maximum
    /// shooting time and clears the current sensation unless bit 0x80000000 of m_uFlags is set,
    /// then processes pending events and re-enters flee behaviour if that was already entered. It
    /// then resumes the invasion when bit 0x80 is set, otherwise the script if one is loaded,
    /// otherwise patrolling.
    /// </summary>
    private void VuelveAlScriptSiHay()
    {
        m_pVigilador.SetCabezaLibre();
        m_pDisparador.SetMaxTiempoDisparo();
        if ((m_uFlags & 0x80000000u) == 0)
        {
            m_pSentidos.BorraSensacionActual();
        }
        m_pSentidos.ProcesaEventosPendientes();
        if (m_bYaHeEntradoEnComportamientoHuida)
        {
            EntroEnComportamientoHuida();
        }
        if ((m_uFlags & 0x80) != 0)
        {
            PonEnModo_Invasion(TModoInvasion.MINV_REANUDA);
        }
        else if (m_pSigueScript.TieneScript())
        {
            PonEnModo_Script();
        }
        else
        {
            PonEnModo_Patrullando();
        }
    }

    /// <summary>
    /// Calls VuelveAlScriptSiHay directly, so callers get its behaviour within the same call.
    /// </summary>
    private void VuelveAlScriptSiHay_EnSiguienteRun()
    {
        VuelveAlScriptSiHay();
    }

    /// <summary>
    /// Each script flag switches a fixed group of perception events on or off. Both branches touch
    /// the same events, so the result does not depend on what was set before.
    /// </summary>
    private void ActualizaFlagsReactividad()
    {
        if (m_pSigueScript.Fl_ReactivoVerEnemigos())
        {
            m_pSentidos.HaceCasoAEvento(CASSentidos.TEvento.EV_VEB_ALIADO);
            m_pSentidos.HaceCasoAEvento(CASSentidos.TEvento.EV_VED_ALIADO);
            m_pSentidos.HaceCasoAEvento(CASSentidos.TEvento.EV_VEB_HAB_ALIADO);
            m_pSentidos.HaceCasoAEvento(CASSentidos.TEvento.EV_VEB_INDEFINIDO);
            m_pSentidos.HaceCasoAEvento(CASSentidos.TEvento.EV_VED_INDEFINIDO);
        }
        else
        {
            m_pSentidos.NoHaceCasoAEvento(CASSentidos.TEvento.EV_VEB_ALIADO);
            m_pSentidos.NoHaceCasoAEvento(CASSentidos.TEvento.EV_VED_ALIADO);
            m_pSentidos.NoHaceCasoAEvento(CASSentidos.TEvento.EV_VEB_HAB_ALIADO);
            m_pSentidos.NoHaceCasoAEvento(CASSentidos.TEvento.EV_VEB_INDEFINIDO);
            m_pSentidos.NoHaceCasoAEvento(CASSentidos.TEvento.EV_VED_INDEFINIDO);
        }
        if (m_pSigueScript.Fl_ReactivoOirSonidos())
        {
            m_pSentidos.HaceCasoAOido();
        }
        else
        {
            m_pSentidos.NoHaceCasoAOido();
        }
        if (m_pSigueScript.Fl_AtenderCadaveres())
        {
            m_pSentidos.HaceCasoAEvento(CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO);
            m_pSentidos.HaceCasoAEvento(CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE);
        }
        else
        {
            m_pSentidos.NoHaceCasoAEvento(CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO);
            m_pSentidos.NoHaceCasoAEvento(CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE);
        }
        // Bit 0 of m_uFlags is the inverse of Fl_SalirDelSitio: it is set when leaving the spot is
        // not allowed. 4294967294u is ~1u.
        if (m_pSigueScript.Fl_SalirDelSitio())
        {
            m_uFlags &= 4294967294u;
        }
        else
        {
            m_uFlags |= 1u;
        }
        if (m_pSigueScript.Fl_AtenderDistracciones())
        {
            m_pSentidos.HaceCasoAEvento(CASSentidos.TEvento.EV_OIR_GOLPE_EN_PARED);
            m_pSentidos.HaceCasoAEvento(CASSentidos.TEvento.EV_OIR_SENUELO);
            m_pSentidos.HaceCasoAEvento(CASSentidos.TEvento.EV_VEB_TINTORRO);
            m_pSentidos.HaceCasoAEvento(CASSentidos.TEvento.EV_VEB_TABACO);
            m_pSentidos.HaceCasoAEvento(CASSentidos.TEvento.EV_TOMA_UN_TRAGUITO);
            m_pSentidos.HaceCasoAEvento(CASSentidos.TEvento.EV_FUMATE_UN_PITILLO);
            m_pSentidos.HaceCasoAEvento(CASSentidos.TEvento.EV_OIR_PERRITO);
            m_pSentidos.HaceCasoAEvento(CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA);
        }
        else
        {
            m_pSentidos.NoHaceCasoAEvento(CASSentidos.TEvento.EV_OIR_GOLPE_EN_PARED);
            m_pSentidos.NoHaceCasoAEvento(CASSentidos.TEvento.EV_OIR_SENUELO);
            m_pSentidos.NoHaceCasoAEvento(CASSentidos.TEvento.EV_VEB_TINTORRO);
            m_pSentidos.NoHaceCasoAEvento(CASSentidos.TEvento.EV_VEB_TABACO);
            m_pSentidos.NoHaceCasoAEvento(CASSentidos.TEvento.EV_TOMA_UN_TRAGUITO);
            m_pSentidos.NoHaceCasoAEvento(CASSentidos.TEvento.EV_FUMATE_UN_PITILLO);
            m_pSentidos.NoHaceCasoAEvento(CASSentidos.TEvento.EV_OIR_PERRITO);
            m_pSentidos.NoHaceCasoAEvento(CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA);
        }
    }

    private bool Assert_FlagsReactividad_Estan_Actualizados()
    {
        return true;
    }

    /// <summary>
    /// The sequence is recorded in m_uSecuenciaPuesta so that QuitaSecuenciaAleSiPuesta knows one
    /// is active. _bPermiteSecHerido is passed on to SetSoloSangre, and wire cutting passes false.
    /// </summary>
    private void PonSecuenciaAle(uint _uSec, bool _bPermiteSecHerido = true)
    {
        m_uSecuenciaPuesta = _uSec;
        m_pGestorAnimPeaton.PonSecuencia(_uSec);
        m_pMuerte.SetSoloSangre(_bPermiteSecHerido);
    }

    private void QuitaSecuenciaAle()
    {
        // uint.MaxValue marks that no sequence is set. The mark is reset even for a dead soldier,
        // but then the sequence and SetSoloSangre are left alone.
        m_uSecuenciaPuesta = uint.MaxValue;
        if (m_pMuerte.GetSalud() != CMuerte.TEstadoSalud.STS_MUERTO)
        {
            m_pGestorAnimPeaton.QuitaSecuencia();
            m_pMuerte.SetSoloSangre(bSoloSangre: false);
        }
    }

    private void QuitaSecuenciaAleSiPuesta()
    {
        if (m_uSecuenciaPuesta != uint.MaxValue)
        {
            QuitaSecuenciaAle();
        }
    }

    /// <summary>
    /// If VeAPunto returns 1, the state switches straight to EsperandoParaContinuar. Otherwise
    /// Run_Sc_YendoAPosicion waits for the movement to finish.
    /// </summary>
    private void PonEnEstado_Sc_YendoAPosicion(TDescriptorPosicion DescPos, CGestorEstadosLogicos.TEstadoLogico EstadoLogico, float _fVel)
    {
        TAlSaRet tAlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
        if (tAlSaRet != TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_Sc_YendoAPosicion(tAlSaRet, DescPos, EstadoLogico, _fVel);
            return;
        }
        SetEstadoSc(TEstadoScript.STS_YENDO_A_POSICION, TSubEstadoScript.SSTS_NULO);
        // The running argument is true only above 3, so 5.5 runs while 3 and 1.5 walk.
        int moveResult = m_pGMov.VeAPunto(DescPos, _fVel, bCorriendo: _fVel > 3f, EstadoLogico, TTipoMovilidad.TMOV_ALEMAN, 203u);
        if (moveResult == 1)
        {
            PonEnEstado_Sc_EsperandoParaContinuar();
        }
    }

    /// <summary>
    /// Stores the resume target (STG_SCRIPT with STS_YENDO_A_POSICION) and the arguments for the
    /// deferred entry. CopyFrom copies the descriptor's contents into m_DescPosScYAP instead of
    /// keeping the caller's object.
    /// </summary>
    private void AplazaEstado_Sc_YendoAPosicion(TAlSaRet AlSaRet, TDescriptorPosicion DescPos, CGestorEstadosLogicos.TEstadoLogico EstadoLogico, float _fVel)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
        m_EstadoScRes = TEstadoScript.STS_YENDO_A_POSICION;
        m_DescPosScYAP.CopyFrom(DescPos);
        m_StLogScYAP = EstadoLogico;
        m_fVelYAP = _fVel;
        EjecutaEstadoIntermedio(AlSaRet);
    }

    /// <summary>
    /// Each tick checks vigilance first, and anything it reports ends the tick. A finished move and
    /// a failed move both advance the script, so a failed move does not stop it.
    /// </summary>
    private void Run_Sc_YendoAPosicion()
    {
        if (!TestSucedeAlgoEnVigilancia_Script(_bNotifica: true))
        {
            switch (m_pGMov.GetEstado())
            {
                case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    EjecutaSiguienteLineaScript();
                    break;
            }
        }
    }

    /// <summary>
    /// The soldier looks around while pausing before the script continues.
    /// </summary>
    private void PonEnEstado_Sc_EsperandoParaContinuar()
    {
        SetEstadoSc(TEstadoScript.STS_ESPERANDO_PARA_CONTINUAR_SCRIPT, TSubEstadoScript.SSTS_NULO);
        m_pVigilador.MirarAlrededor();
    }

    /// <summary>
    /// Goes back to the script, or to whichever mode VuelveAlScriptSiHay picks, once the
    /// vigilador's public state is anything other than its default value.
    /// </summary>
    private void Run_Sc_EsperandoParaContinuar()
    {
        if (!TestSucedeAlgoEnVigilancia_Script(_bNotifica: true))
        {
            CVigilador.TEstadoPublico estadoPublico = m_pVigilador.GetEstadoPublico();
            if (estadoPublico != default(CVigilador.TEstadoPublico))
            {
                VuelveAlScriptSiHay();
            }
        }
    }

    /// <summary>
    /// When the soldier leaves the active cutting substate, the wire gets message 156 with false.
    /// This pairs with the true sent when cutting started.
    /// </summary>
    private void AlSalirDelSubEstadoActual_Sc_CortandoAlambrada(TSubEstadoScript SubEstadoProximo)
    {
        TSubEstadoScript subEstadoSc = m_SubEstadoSc;
        if (subEstadoSc == TSubEstadoScript.SSTS_CAL_CORTANDO)
        {
            m_pBichoAlambrada.RecibeMensaje(156, new MsgTypeContainer(aValue: false));
        }
    }

    /// <summary>
    /// Stores the wire and the script state so that the cutting order can be entered after the
    /// intermediate state.
    /// </summary>
    private void AplazaEstado_Sc_CortandoAlambrada(TAlSaRet AlSaRet, CBicho pBichoAlambrada)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
        m_EstadoScRes = TEstadoScript.STS_CORTANDO_ALAMBRADA;
        m_pBichoAlambrada = pBichoAlambrada;
        EjecutaEstadoIntermedio(AlSaRet);
    }

    /// <summary>
    /// Repeats the wire checks, and if they fail the line is skipped. If nobody is cutting the wire
    /// yet, this soldier goes to cut it. Otherwise it goes to the waiting position.
    /// m_pBichoAlambrada is set only after SetEstadoSc, and both substate methods read it.
    /// </summary>
    private void PonEnEstado_Sc_CortandoAlambrada(CBicho pBichoAlambrada)
    {
        bool cutting = false;
        if (pBichoAlambrada != null)
        {
            TInfoAlambrada tInfoAlambrada = (TInfoAlambrada)pBichoAlambrada.GetInfoEspecial();
            if (tInfoAlambrada != null && !tInfoAlambrada.Cortada())
            {
                cutting = true;
                TAlSaRet tAlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
                if (tAlSaRet != TAlSaRet.ASR_NORMAL)
                {
                    AplazaEstado_Sc_CortandoAlambrada(tAlSaRet, pBichoAlambrada);
                    return;
                }
                SetEstadoSc(TEstadoScript.STS_CORTANDO_ALAMBRADA, TSubEstadoScript.SSTS_NULO);
                m_pBichoAlambrada = pBichoAlambrada;
                tInfoAlambrada = (TInfoAlambrada)m_pBichoAlambrada.GetInfoEspecial();
                if (!tInfoAlambrada.SiendoCortada())
                {
                    PonEnSubEstado_Sc_CortandoAlambrada_Cortando();
                }
                else
                {
                    PonEnSubEstado_Sc_CortandoAlambrada_EnganchadoEsperando();
                }
            }
        }
        if (!cutting)
        {
            EjecutaSiguienteLineaScript();
        }
    }

    /// <summary>
    /// Runs at 5.5 to the first cutting position and sends message 156 with true to the wire.
    /// m_bYendoAAlambrada makes Run handle the approach before the cutting animation.
    /// </summary>
    private void PonEnSubEstado_Sc_CortandoAlambrada_Cortando()
    {
        TInfoAlambrada tInfoAlambrada = (TInfoAlambrada)m_pBichoAlambrada.GetInfoEspecial();
        m_bYendoAAlambrada = true;
        m_pGMov.VeAPunto(tInfoAlambrada.GetPosicionCortarParaAleman()[0], 5.5f, bCorriendo: true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, false, TTipoMovilidad.TMOV_ALEMAN, 75u);
        m_pBichoAlambrada.RecibeMensaje(156, new MsgTypeContainer(aValue: true));
        SetSubEstadoSc(TSubEstadoScript.SSTS_CAL_CORTANDO);
    }

    /// <summary>
    /// The soldier hooks onto the waiting position only if it exists and is free. The substate is
    /// set either way, so Run keeps watching the wire.
    /// </summary>
    private void PonEnSubEstado_Sc_CortandoAlambrada_EnganchadoEsperando()
    {
        TInfoAlambrada tInfoAlambrada = (TInfoAlambrada)m_pBichoAlambrada.GetInfoEspecial();
        CPosicion posicionEsperar = tInfoAlambrada.GetPosicionEsperar();
        if (posicionEsperar != null && !posicionEsperar.HayOcupante())
        {
            m_pGMov.VeYEnganchaAPosicion(posicionEsperar, 5.5f, bCorriendo: true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoMovilidad.TMOV_ALEMAN, 75u);
        }
        SetSubEstadoSc(TSubEstadoScript.SSTS_CAL_ENGANCHADO_ESPERANDO);
    }

    private void Run_Sc_CortandoAlambrada()
    {
        switch (m_SubEstadoSc)
        {
            case TSubEstadoScript.SSTS_CAL_CORTANDO:
                Run_Sc_CortandoAlambrada_Cortando();
                break;
            case TSubEstadoScript.SSTS_CAL_ENGANCHADO_ESPERANDO:
                Run_Sc_CortandoAlambrada_EnganchadoEsperando();
                break;
        }
    }

    /// <summary>
    /// Works in two phases, the approach and then the animation. On arrival, sequence 667 is used
    /// when the soldier is crouched or prone and 666 otherwise, and the timer is set to that
    /// sequence's frame count. On each later tick, message 46 goes to the wire when the sequence
    /// reaches the CORTA_ALAMBRADA mark. The timer is then decremented, and at zero the sequence is
    /// removed and the script advances. Example: a 40-frame sequence advances 40 ticks after the
    /// arrival tick.
    /// </summary>
    private void Run_Sc_CortandoAlambrada_Cortando()
    {
        if (m_bYendoAAlambrada)
        {
            switch (m_pGMov.GetEstado())
            {
                case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    m_bYendoAAlambrada = false;
                    if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO || m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO)
                    {
                        PonSecuenciaAle(667u, _bPermiteSecHerido: false);
                        m_iTimerAnimacionCAL = m_pGestorAnimPeaton.GetNumFramesSecuencia(667u);
                    }
                    else
                    {
                        PonSecuenciaAle(666u, _bPermiteSecHerido: false);
                        m_iTimerAnimacionCAL = m_pGestorAnimPeaton.GetNumFramesSecuencia(666u);
                    }
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    EjecutaSiguienteLineaScript();
                    break;
            }
            // Returning here keeps the arrival tick from also decrementing the timer, so the first
            // decrement happens on the next run.
            return;
        }
        bool atCutMark = false;
        atCutMark = ((m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO || m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO) ? m_pGestorAnimPeaton.CompruebaSecuenciaEstaEnMarcaDeTiempo(667u, "CORTA_ALAMBRADA") : m_pGestorAnimPeaton.CompruebaSecuenciaEstaEnMarcaDeTiempo(666u, "CORTA_ALAMBRADA"));
        if (atCutMark)
        {
            TInfoAlambrada tInfoAlambrada = (TInfoAlambrada)m_pBichoAlambrada.GetInfoEspecial();
            m_pBichoAlambrada.RecibeMensaje(46, null);
        }
        m_iTimerAnimacionCAL--;
        if (m_iTimerAnimacionCAL == 0)
        {
            QuitaSecuenciaAle();
            EjecutaSiguienteLineaScript();
        }
    }

    /// <summary>
    /// After the vigilance check, a wire that is already cut makes the soldier advance. A wire that
    /// nobody is cutting any more makes this soldier take over the cutting. A failed move to the
    /// waiting spot also advances the script.
    /// </summary>
    private void Run_Sc_CortandoAlambrada_EnganchadoEsperando()
    {
        if (TestSucedeAlgoEnVigilancia_Script(_bNotifica: true))
        {
            return;
        }
        TInfoAlambrada tInfoAlambrada = (TInfoAlambrada)m_pBichoAlambrada.GetInfoEspecial();
        if (tInfoAlambrada.Cortada())
        {
            EjecutaSiguienteLineaScript();
        }
        else if (!tInfoAlambrada.SiendoCortada())
        {
            PonEnSubEstado_Sc_CortandoAlambrada_Cortando();
        }
        CGestorMovimiento.TEstadoEjec estado = m_pGMov.GetEstado();
        if (estado == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
        {
            EjecutaSiguienteLineaScript();
        }
    }
}
