/// <summary>
/// Runs a character's use of a ladder as a state machine held in m_uEstado. User orders and
/// messages pick a ladder or a ladder access and send the character walking to it; climbing,
/// descending, peeking and falling are then handed to the character's motor. Run is called each
/// tick and hands off to one Run_ handler for the current state. Each handler polls the movement
/// manager, the animation manager or the motor, and advances the state when that work finishes or
/// fails. IniciaDesactivacion returns to INACTIVA, and Serialise saves or restores the same fields
/// that BorraVars resets.
/// </summary>
public class CAUUsarEscala : CAcUsuario
{

    /// <summary>
    /// Current step of the state machine. Run chooses its handler from this value, most orders
    /// check it before acting, and INACTIVA is what CompruebaEstasActiva reports as off.
    /// </summary>
    private CAUUsarEscala.TEstado m_uEstado;
    /// <summary>
    /// Ladder in use. It is set from the order target during the approach, or read back from the
    /// motor once the character is on it. It stays null when the approach goes through an access,
    /// and is cleared on deactivation.
    /// </summary>
    private CBicho m_pEscala;
    /// <summary>
    /// Access object targeted by V_USA_ACCESO_A_ESCALA. IniciaDesactivacion does not clear it; only
    /// BorraVars resets it to null.
    /// </summary>
    private CBicho m_pAccesoEscala;
    /// <summary>
    /// Scene number stored when climbing starts. Run_Escalando compares it each tick to detect that
    /// the character has moved into another scene. It is -1 while inactive.
    /// </summary>
    private int m_iEscenarioInicio;
    /// <summary>
    /// Id returned by QuieroUtilizarLaVentanaDramatica in MiraPorEscala and passed back when the
    /// window is released. BorraVars sets it to -1.
    /// </summary>
    private int m_iVentana;
    /// <summary>
    /// Selects EscalaDesdeAcceso over Escala when the approach ends. It is true only after an
    /// access order.
    /// </summary>
    private bool m_bUsaAcceso;
    /// <summary>
    /// Marks a pending peek order. Run_EnganchandoParaSubir uses it to choose between
    /// SubeParaAsomarte and Sube. It also makes a pad pause order be ignored.
    /// </summary>
    private bool m_bOrdenMirar;
    /// <summary>
    /// True while the dramatic viewer window is held, so the exit paths know it has to be released
    /// with m_iVentana.
    /// </summary>
    private bool m_bConVentanaDramatica;
    /// <summary>
    /// Viewer yaw and pitch, copied on each climbing tick while the scene is unchanged.
    /// Deactivation sets them back to zero.
    /// </summary>
    private TAngulo m_GiroVisor;
    private TAngulo m_InclinacionVisor;
    /// <summary>
    /// Input device of the last order that sets it. A pause order under mouse control in a paused
    /// state drops the character instead of stopping it.
    /// </summary>
    private CAUUsarEscala.TTipoControl m_TipoControl;

    public CAUUsarEscala()
    {
    }

    public override void End()
    {
        // When IsOk is false, End does nothing, so a failed Init leaves nothing to release.
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override int Init(CMsb pMsb)
    {
        var iRes = default(int);
        // Fields are reset before base.Init, so they hold defaults even when base initialisation
        // fails and RET_FAIL is returned.
        BorraVars();
        iRes = Base.RET_FAIL;
        if (base.Init(pMsb) == Base.RET_OK)
        {
            iRes = Base.RET_OK;
        }
        return iRes;
    }

    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }

    public override void Run()
    {
        // Base logic runs first each tick. INACTIVA, MIRANDO_POR_ESCALA, PAUSADO_EN_ESCALA and
        // SUBIENDO_ESCALA_PARA_ASOMARSE have no case below, so they change only through orders or
        // messages.
        base.Run();
        switch (m_uEstado)
        {
            case CAUUsarEscala.TEstado.YENDO_A_ESCALA:
                {
                    Run_YendoAEscala();
                    break;
                }

            case CAUUsarEscala.TEstado.ESCALANDO:
                {
                    Run_Escalando();
                    break;
                }

            case CAUUsarEscala.TEstado.SUBIENDO_PARA_MIRAR:
                {
                    Run_SubiendoAMirar();
                    break;
                }

            case CAUUsarEscala.TEstado.FRENANDO:
                {
                    Run_Frenando();
                    break;
                }

            case CAUUsarEscala.TEstado.LEVANTANDOSE_PARA_USAR_ESCALA:
                {
                    Run_LevantandoseParaUsarEscala();
                    break;
                }

            case CAUUsarEscala.TEstado.ENGANCHANDO_PARA_SUBIR:
                {
                    Run_EnganchandoParaSubir();
                    break;
                }

            case CAUUsarEscala.TEstado.CAYENDO:
                {
                    Run_Cayendo();
                    break;
                }

            case CAUUsarEscala.TEstado.ESPERANDO_ANIMACION:
                {
                    Run_EsperandoAnimacion();
                    break;
                }
        }
    }

    public override bool RecibeMensaje(int iMensaje, object objParam)
    {
        var result = true;
        // Only exhausted effort is handled here. It returns true in every state, and because of
        // the short-circuit || the base class never sees it. Any other message gives false locally
        // and is passed to base.RecibeMensaje.
        if ((TMensaje)iMensaje == TMensaje.MSG_ESFUERZO_AGOTADO)
        {
            switch (m_uEstado)
            {
                case CAUUsarEscala.TEstado.MIRANDO_POR_ESCALA:
                    {
                        // The dramatic window is released before the character drops, so it is not
                        // left held while falling.
                        if (m_bConVentanaDramatica)
                        {
                            Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
                            m_bConVentanaDramatica = false;
                        }
                        m_pBicho.QuitaDeLaEscala();
                        m_pBicho.GetMotor().Descuelgate();
                        // CAYENDO hands control to Run_Cayendo, which waits for the motor to
                        // finish the drop and then deactivates.
                        m_uEstado = CAUUsarEscala.TEstado.CAYENDO;
                        break;
                    }

                case CAUUsarEscala.TEstado.ESCALANDO:
                case CAUUsarEscala.TEstado.SUBIENDO_PARA_MIRAR:
                // Exhaustion while climbing, rising to peek or paused drops the character the same
                // way, but no dramatic window is held in these states.
                case CAUUsarEscala.TEstado.PAUSADO_EN_ESCALA:
                    {
                        m_pBicho.QuitaDeLaEscala();
                        m_pBicho.GetMotor().Descuelgate();
                        m_uEstado = CAUUsarEscala.TEstado.CAYENDO;
                        break;
                    }

                default:
                    {
                        break;
                    }
            }
        }
        else
        {
            result = false;
        }
        return result || base.RecibeMensaje(iMensaje, objParam);
    }

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // True is returned for every verb listed below, even when the current state makes the
        // order do nothing. Only unlisted verbs return false.
        var result = true;
        switch (pOrdenUsuario.m_Verbo)
        {
            // The pad and mouse variants of an order differ only in the m_TipoControl they record
            // before the shared handler runs.
            case TOrdenUsuario.Verbo.Val.V_USA_ESCALA_CON_PAD:
                {
                    m_TipoControl = CAUUsarEscala.TTipoControl.CONTROL_PAD;
                    m_bOrdenMirar = false;
                    GestionaVerboUsaEscala(pOrdenUsuario);
                    break;
                }

            case TOrdenUsuario.Verbo.Val.V_USA_ESCALA:
                {
                    m_TipoControl = CAUUsarEscala.TTipoControl.CONTROL_RATON;
                    m_bOrdenMirar = false;
                    GestionaVerboUsaEscala(pOrdenUsuario);
                    break;
                }

            // Access orders leave m_TipoControl as it was.
            case TOrdenUsuario.Verbo.Val.V_USA_ACCESO_A_ESCALA:
                {
                    m_bOrdenMirar = false;
                    GestionaVerboUsarAccesoAEscala(pOrdenUsuario);
                    break;
                }

            case TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA:
                {
                    // Under pad control, a pending peek makes a pause order be ignored entirely.
                    // For example, m_bOrdenMirar true with CONTROL_PAD skips the block, while
                    // CONTROL_RATON proceeds and clears the peek flag.
                    if (!m_bOrdenMirar || m_TipoControl != CAUUsarEscala.TTipoControl.CONTROL_PAD)
                    {
                        m_bOrdenMirar = false;
                        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO)
                        {
                            // Physically on the ladder but still in an approach state means there
                            // is nothing to pause, so the action deactivates.
                            if (m_uEstado == CAUUsarEscala.TEstado.YENDO_A_ESCALA || m_uEstado == CAUUsarEscala.TEstado.LEVANTANDOSE_PARA_USAR_ESCALA)
                            {
                                IniciaDesactivacion();
                            }
                            else
                            {
                                // With the mouse, pausing while already paused or inactive lets go
                                // of the ladder. For example, two mouse pause orders while
                                // climbing first stop the character and then drop them. Pad pauses
                                // always just stop the motor.
                                if ((m_uEstado == CAUUsarEscala.TEstado.PAUSADO_EN_ESCALA || m_uEstado == CAUUsarEscala.TEstado.INACTIVA) && m_TipoControl == CAUUsarEscala.TTipoControl.CONTROL_RATON)
                                {
                                    m_pBicho.GetMotor().Descuelgate();
                                    m_uEstado = CAUUsarEscala.TEstado.CAYENDO;
                                }
                                else
                                {
                                    m_pBicho.GetMotor().Para();
                                    m_uEstado = CAUUsarEscala.TEstado.PAUSADO_EN_ESCALA;
                                }

                                // Played for both branches above, not for the approach-state
                                // deactivation.
                                PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
                            }
                        }
                    }
                    break;
                }

            case TOrdenUsuario.Verbo.Val.V_SUBE_ESCALA_CON_PAD:
                {
                    m_TipoControl = CAUUsarEscala.TTipoControl.CONTROL_PAD;
                    GestionaOrdenSubir();
                    break;
                }

            case TOrdenUsuario.Verbo.Val.V_SUBE_ESCALA:
                {
                    m_TipoControl = CAUUsarEscala.TTipoControl.CONTROL_RATON;
                    GestionaOrdenSubir();
                    break;
                }

            case TOrdenUsuario.Verbo.Val.V_BAJA_ESCALA_CON_PAD:
                {
                    m_TipoControl = CAUUsarEscala.TTipoControl.CONTROL_PAD;
                    GestionaOrdenBajar();
                    break;
                }

            case TOrdenUsuario.Verbo.Val.V_BAJA_ESCALA:
                {
                    m_TipoControl = CAUUsarEscala.TTipoControl.CONTROL_RATON;
                    GestionaOrdenBajar();
                    break;
                }

            case TOrdenUsuario.Verbo.Val.V_ASOMATE_A_ESCALA:
                {
                    m_bOrdenMirar = true;
                    // When already on the ladder while climbing or paused, the character rises to
                    // peek directly. Off the ladder, the order is treated as a use order with
                    // m_bOrdenMirar already set, so the peek follows once the character hooks on.
                    if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO)
                    {
                        if (m_uEstado == CAUUsarEscala.TEstado.ESCALANDO || m_uEstado == CAUUsarEscala.TEstado.PAUSADO_EN_ESCALA)
                        {
                            // The character is already on a ladder, so the ladder is taken from
                            // the motor rather than from the order.
                            m_pEscala = m_pBicho.GetMotor().GetEscala();
                            m_pBicho.GetMotor().SubeParaAsomarte();
                            m_uEstado = CAUUsarEscala.TEstado.SUBIENDO_PARA_MIRAR;
                        }
                    }
                    else
                    {
                        GestionaVerboUsaEscala(pOrdenUsuario);
                    }
                    break;
                }

            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE:
                {
                    // A scene not viewed with a subjective camera gets its camera restored by the
                    // helper. Otherwise the dramatic window is released if one was taken in
                    // MiraPorEscala.
                    if (!Globals.g_pMundo.GetDescEscenario(m_pBicho.GetEscenarioAlQueMiroPorEscala()).MirarConCamaraSubjetiva())
                    {
                        Misc.GestionaCamaraAlDejarDeAsomarAEscala(m_pBicho, m_pEscala);
                    }
                    else if (m_bConVentanaDramatica)
                    {
                        Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
                    }
                    m_pBicho.QuitaDeLaEscala();
                    m_pComporUsuario.Para();
                    // Removing the sequence stops any peek gesture. PAUSADO_EN_ESCALA lets a later
                    // climb, descend or peek order continue from here.
                    m_pComporUsuario.QuitaSecuencia();
                    m_uEstado = CAUUsarEscala.TEstado.PAUSADO_EN_ESCALA;
                    break;
                }

            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                {
                    m_bOrdenMirar = false;
                    if (m_uEstado == CAUUsarEscala.TEstado.YENDO_A_ESCALA)
                    {
                        // In the normal logical state the character brakes and Run_Frenando
                        // deactivates once braking ends. In any other logical state the action
                        // deactivates at once.
                        if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
                        {
                            m_uEstado = CAUUsarEscala.TEstado.FRENANDO;
                            m_pComporUsuario.Frena();
                        }
                        else
                        {
                            IniciaDesactivacion();
                        }
                    }
                    else if (m_uEstado == CAUUsarEscala.TEstado.SUBIENDO_PARA_MIRAR)
                    {
                        // Stopping a rise to peek leaves the character paused on the ladder. Other
                        // states ignore this order.
                        m_pBicho.GetMotor().Para();
                        m_uEstado = CAUUsarEscala.TEstado.PAUSADO_EN_ESCALA;
                    }
                    break;
                }

            case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO:
                {
                    GestionaOrdenColarsePorEscala(pOrdenUsuario);
                    break;
                }

            case TOrdenUsuario.Verbo.Val.V_MIRAR_POR_VENTANA_DESDE_ESCALA:
                {
                    GestionaOrdenMirarPorVentanaDesdeEscala();
                    break;
                }

            default:
                {
                    result = false;
                    break;
                }
        }
        return result;
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Activation has no separate setup. The order goes through the normal handler, which sets
        // the state.
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaActivacionPorMensaje(int iMensaje, object uParam)
    {
        RecibeMensaje(iMensaje, uParam);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // The motor is told to stop climbing only when deactivating mid-climb for a reason other
        // than FIN_ACCION or the zero value. A normal end of action leaves the motor untouched.
        if ((m_uEstado == CAUUsarEscala.TEstado.ESCALANDO) && Motivo != TMotivoDesactivacion.FIN_ACCION && Motivo != 0)
        {
            m_pBicho.GetMotor().DejaDeEscalar();
        }
        // This resets the approach and climb state but keeps m_pAccesoEscala, m_TipoControl,
        // m_bOrdenMirar, m_iVentana and m_bConVentanaDramatica. BorraVars is the full reset.
        m_pComporUsuario.Para();
        m_uEstado = CAUUsarEscala.TEstado.INACTIVA;
        m_pEscala = null;
        m_pComporUsuario.ActivaIniciativaPropia(false);
        m_iEscenarioInicio = -1;
        m_bUsaAcceso = false;
        m_GiroVisor.SetZero();
        m_InclinacionVisor.SetZero();
        // For the zero reason the character's current animation sequence is kept.
        if (Motivo != 0)
        {
            m_pComporUsuario.QuitaSecuencia();
        }
    }

    public override bool CompruebaEstasActiva()
    {
        return m_uEstado != CAUUsarEscala.TEstado.INACTIVA;
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
        // Hooking on and climbing cannot be interrupted. Every other state, including falling and
        // peeking, allows deactivation.
        var result = true;
        switch (m_uEstado)
        {
            case CAUUsarEscala.TEstado.ENGANCHANDO_PARA_SUBIR:
            case CAUUsarEscala.TEstado.ESCALANDO:
                {
                    result = false;
                    break;
                }
        }
        return result;
    }

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_USAR_ESCALA;
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);
        // Outside ESCALANDO, the ally info reports that the character can use ladders and ladder
        // accesses.
        if (m_uEstado != CAUUsarEscala.TEstado.ESCALANDO)
        {
            pInfoAliado.FlagsPuedeUsar.Set(CBicho.TFlagsUsar.FU_ESCALA);
            pInfoAliado.FlagsPuedeUsar.Set(CBicho.TFlagsUsar.FU_ACCESO_A_ESCALA);
        }
        // While peeking, the ladder is exposed as the transfer being peeked through.
        if (m_uEstado == CAUUsarEscala.TEstado.MIRANDO_POR_ESCALA)
        {
            pInfoAliado.pTransferPorElQueCotilleo = m_pEscala;
        }
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // Fields are cleared before reading, so when IsOk is false after base.Serialise, the
            // unread fields keep their defaults.
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk())
        {
            // Read and write go through the same calls in the same order, so this field order must
            // stay identical for both. The state is stored as a byte, and the control type as an
            // int so that INVALID (-1) round-trips.
            m_uEstado = (CAUUsarEscala.TEstado)_pRW.savType((byte)m_uEstado);
            m_pEscala = _pRW.savPtr(m_pEscala);
            m_pAccesoEscala = _pRW.savPtr(m_pAccesoEscala);
            m_iEscenarioInicio = _pRW.savType(m_iEscenarioInicio);
            m_iVentana = _pRW.savType(m_iVentana);
            m_bUsaAcceso = _pRW.savType(m_bUsaAcceso);
            m_bOrdenMirar = _pRW.savType(m_bOrdenMirar);
            m_bConVentanaDramatica = _pRW.savType(m_bConVentanaDramatica);
            m_GiroVisor = _pRW.savType(m_GiroVisor);
            m_InclinacionVisor = _pRW.savType(m_InclinacionVisor);
            m_TipoControl = (CAUUsarEscala.TTipoControl)_pRW.savType((int)m_TipoControl);
        }
        return 0;
    }

    private void GestionaVerboUsaEscala(TOrdenUsuario pOrdenUsuario)
    {
        // A use order without a target object is ignored.
        if (pOrdenUsuario.u.pBicho != null)
        {
            // Accepted only when idle or already approaching, so a second use order during the
            // approach retargets it to a new ladder.
            if (m_uEstado == CAUUsarEscala.TEstado.INACTIVA || m_uEstado == CAUUsarEscala.TEstado.YENDO_A_ESCALA)
            {
                m_pComporUsuario.ActivaIniciativaPropia(true);
                var corre = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
                m_pEscala = pOrdenUsuario.u.pBicho;
                var infoEscala = (TInfoEscala)m_pEscala.GetInfoEspecial();
                // Descriptors for both ends of the ladder, each a point plus its sector, are built
                // for the pathfinding calls below.
                var descEscBajo = new TDescriptorPosicion();
                var descEscAlto = new TDescriptorPosicion();
                descEscBajo.Posicion = infoEscala.GetPuntoBajo();
                descEscBajo.pSector = infoEscala.GetSectorBajo(false);
                descEscAlto.Posicion = infoEscala.GetPuntoAlto();
                descEscAlto.pSector = infoEscala.GetSectorAlto();
                var uEstadoLogicoMovActual = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
                // A ladder deployed from a window can only be approached at its low end. If that
                // end has no sector, the order is refused and the action deactivates.
                if (infoEscala.EstaDesplegadaDesdeVentana())
                {
                    if (descEscBajo.pSector != null)
                    {
                        if (m_pComporUsuario.VeteAPunto(descEscBajo, corre, uEstadoLogicoMovActual) == 0)
                        {
                            PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                            m_uEstado = CAUUsarEscala.TEstado.YENDO_A_ESCALA;
                            m_bUsaAcceso = false;
                        }
                        else
                        {
                            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                            IniciaDesactivacion();
                        }
                    }
                    else
                    {
                        PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                        IniciaDesactivacion();
                    }
                }
                else
                {
                    // Otherwise both ends are offered, top end first, and EligeCaminoMasCorto
                    // picks whichever path is shorter. Run_YendoAEscala later decides by distance
                    // whether the character hooks on or descends.
                    var descEsc = new TDescriptorPosicion[] { descEscAlto, descEscBajo };
                    var iNumDescEsc = 2;
                    uint uPtoEligido = 0u;
                    // A zero return means a path was accepted and the approach starts.
                    if (m_pComporUsuario.EligeCaminoMasCorto(descEsc, iNumDescEsc, corre, ref uPtoEligido, uEstadoLogicoMovActual) == 0)
                    {
                        PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                        m_uEstado = CAUUsarEscala.TEstado.YENDO_A_ESCALA;
                        m_bUsaAcceso = false;
                    }
                    else
                    {
                        IniciaDesactivacion();
                        PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                    }
                }
            }
        }
    }

    private void GestionaVerboUsarAccesoAEscala(TOrdenUsuario pOrdenUsuario)
    {
        if (pOrdenUsuario.u.pBicho != null)
        {
            // Same entry rule as the direct use order. m_pEscala is left untouched here, so the
            // later states rely on m_pAccesoEscala.
            if (m_uEstado == CAUUsarEscala.TEstado.INACTIVA || m_uEstado == CAUUsarEscala.TEstado.YENDO_A_ESCALA)
            {
                m_pComporUsuario.ActivaIniciativaPropia(true);
                var corre = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
                var uEstadoLogicoMovActual = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
                m_pAccesoEscala = pOrdenUsuario.u.pBicho;
                // The character walks to the access with USO_APROXIMAR. If that movement is
                // refused, the action deactivates with a negation effect.
                if (m_pAccesoEscala != null && m_pComporUsuario.VeteABicho(m_pAccesoEscala, corre, uEstadoLogicoMovActual, TTipoUso.USO_APROXIMAR) == 0)
                {
                    PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                    m_uEstado = CAUUsarEscala.TEstado.YENDO_A_ESCALA;
                    m_bUsaAcceso = true;
                }
                else
                {
                    PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                    IniciaDesactivacion();
                }
            }
        }
    }

    private void GestionaOrdenColarsePorEscala(TOrdenUsuario pOrdenUsuario)
    {
        // Same camera or window release as V_DEJA_DE_ASOMARTE. The character then climbs on from
        // the peek position, and ESCALANDO lets Run_Escalando handle the scene change.
        if (!Globals.g_pMundo.GetDescEscenario(m_pBicho.GetEscenarioAlQueMiroPorEscala()).MirarConCamaraSubjetiva())
        {
            Misc.GestionaCamaraAlDejarDeAsomarAEscala(m_pBicho, m_pEscala);
        }
        else if (m_bConVentanaDramatica)
        {
            Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
        }
        m_pBicho.QuitaDeLaEscala();
        m_pBicho.GetMotor().Sube();
        m_uEstado = CAUUsarEscala.TEstado.ESCALANDO;
    }

    /// <summary>
    /// This assumes the motor currently holds a ladder. infoEscala is read but not used.
    /// </summary>
    private void GestionaOrdenMirarPorVentanaDesdeEscala()
    {
        // Goes straight to rising to peek, without checking the physical state or the current
        // state.
        m_bOrdenMirar = true;
        m_pEscala = m_pBicho.GetMotor().GetEscala();
        var infoEscala = (TInfoEscala)m_pEscala.GetInfoEspecial();
        m_pBicho.GetMotor().SubeParaAsomarte();
        m_uEstado = CAUUsarEscala.TEstado.SUBIENDO_PARA_MIRAR;
    }

    private void GestionaOrdenSubir()
    {
        m_bOrdenMirar = false;
        // Only acts while physically on a ladder and in INACTIVA, ESCALANDO or PAUSADO_EN_ESCALA.
        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO)
        {
            switch (m_uEstado)
            {
                case CAUUsarEscala.TEstado.INACTIVA:
                case CAUUsarEscala.TEstado.ESCALANDO:
                case CAUUsarEscala.TEstado.PAUSADO_EN_ESCALA:
                    {
                        // The starting scene is stored so Run_Escalando can detect the transfer.
                        m_iEscenarioInicio = m_pBicho.m_nEscenario;
                        m_pBicho.GetMotor().Sube();
                        m_uEstado = CAUUsarEscala.TEstado.ESCALANDO;
                        // The ladder is read back from the motor, which covers entry from INACTIVA
                        // where m_pEscala is null.
                        m_pEscala = m_pBicho.GetMotor().GetEscala();
                        PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                        break;
                    }
            }
        }
    }

    private void GestionaOrdenBajar()
    {
        m_bOrdenMirar = false;
        // Same checks and steps as GestionaOrdenSubir, but Baja is used and m_bUsaAcceso is
        // cleared.
        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO)
        {
            switch (m_uEstado)
            {
                case CAUUsarEscala.TEstado.INACTIVA:
                case CAUUsarEscala.TEstado.ESCALANDO:
                case CAUUsarEscala.TEstado.PAUSADO_EN_ESCALA:
                    {
                        m_iEscenarioInicio = m_pBicho.m_nEscenario;
                        m_pBicho.GetMotor().Baja();
                        m_uEstado = CAUUsarEscala.TEstado.ESCALANDO;
                        m_pEscala = m_pBicho.GetMotor().GetEscala();
                        m_bUsaAcceso = false;
                        PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                        break;
                    }
            }
        }
    }

    private void Run_YendoAEscala()
    {
        var uEstadoMov = m_pComporUsuario.GetEstadoMovimiento();
        var uEscala = m_pEscala != null ? (TInfoEscala)m_pEscala.GetInfoEspecial() : null;
        // && binds tighter than ||, so this passes when an access is set, when the ladder is not
        // deployable, or when it reports PuedeSerUsada. For example, a non-deployable ladder
        // passes regardless of PuedeSerUsada, while a deployable one needs it to be true.
        if (m_pAccesoEscala != null || ((m_pEscala != null) && !uEscala.EsDesplegable() || uEscala.PuedeSerUsada()))
        {
            // Movement states other than done or failed keep the approach waiting.
            switch (uEstadoMov)
            {
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    {
                        // A crouched character first returns to the normal logical state, and
                        // LEVANTANDOSE_PARA_USAR_ESCALA waits for that before climbing.
                        if (!(m_pBicho.EstaAgachado()))
                        {
                            m_iEscenarioInicio = m_pBicho.m_nEscenario;
                            if (m_bUsaAcceso)
                            {
                                m_pBicho.GetMotor().EscalaDesdeAcceso(m_pAccesoEscala);
                            }
                            else
                            {
                                m_pBicho.GetMotor().Escala(m_pEscala, false);
                            }
                            if (m_pEscala != null)
                            {
                                // A window-deployed ladder is always hooked onto from below.
                                // Otherwise the nearer end decides. For example, Dist2Vector
                                // giving 4 to the low point and 25 to the high point chooses
                                // ENGANCHANDO_PARA_SUBIR. A tie, or being nearer the top, goes
                                // straight to ESCALANDO.
                                if (uEscala.EstaDesplegadaDesdeVentana())
                                {
                                    m_uEstado = CAUUsarEscala.TEstado.ENGANCHANDO_PARA_SUBIR;
                                }
                                else
                                {
                                    if (GlobalMembers.Dist2Vector(uEscala.GetPuntoBajo(), m_pBicho.GetPos()) < GlobalMembers.Dist2Vector(uEscala.GetPuntoAlto(), m_pBicho.GetPos()))
                                    {
                                        m_uEstado = CAUUsarEscala.TEstado.ENGANCHANDO_PARA_SUBIR;
                                    }
                                    else
                                    {
                                        m_uEstado = CAUUsarEscala.TEstado.ESCALANDO;
                                    }
                                }
                            }
                            else
                            {
                                // An access with no ladder object skips hooking on and goes
                                // straight to climbing.
                                m_uEstado = CAUUsarEscala.TEstado.ESCALANDO;
                            }
                        }
                        else
                        {
                            m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
                            m_uEstado = CAUUsarEscala.TEstado.LEVANTANDOSE_PARA_USAR_ESCALA;
                        }
                        break;
                    }

                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    {
                        IniciaDesactivacion();
                        break;
                    }
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    private void Run_LevantandoseParaUsarEscala()
    {
        // Mirrors the completion branch of Run_YendoAEscala, so changes to the state choice there
        // should be repeated here. There is no failure branch, so it waits until the movement
        // reports done.
        var uEscala = m_pEscala != null ? ((TInfoEscala)m_pEscala.GetInfoEspecial()) : null;
        if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
        {
            if (m_pAccesoEscala != null || ((m_pEscala != null) && !uEscala.EsDesplegable() || uEscala.PuedeSerUsada()))
            {
                m_iEscenarioInicio = m_pBicho.m_nEscenario;
                if (m_bUsaAcceso)
                {
                    m_pBicho.GetMotor().EscalaDesdeAcceso(m_pAccesoEscala);
                }
                else
                {
                    m_pBicho.GetMotor().Escala(m_pEscala, false);
                }
                if (m_pEscala != null)
                {
                    if (uEscala.EstaDesplegadaDesdeVentana())
                    {
                        m_uEstado = CAUUsarEscala.TEstado.ENGANCHANDO_PARA_SUBIR;
                    }
                    else
                    {
                        if (GlobalMembers.Dist2Vector(uEscala.GetPuntoBajo(), m_pBicho.GetPos()) < GlobalMembers.Dist2Vector(uEscala.GetPuntoAlto(), m_pBicho.GetPos()))
                        {
                            m_uEstado = CAUUsarEscala.TEstado.ENGANCHANDO_PARA_SUBIR;
                        }
                        else
                        {
                            m_uEstado = CAUUsarEscala.TEstado.ESCALANDO;
                        }
                    }
                }
                else
                {
                    m_uEstado = CAUUsarEscala.TEstado.ESCALANDO;
                }
            }
            else
            {
                IniciaDesactivacion();
            }
        }
    }

    private void Run_Escalando()
    {
        var uRespMotor = m_pBicho.GetMotor().GetEstado();
        var pVisor = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
        // While in the starting scene, the viewer angles are copied each tick. When the scene
        // number changes, it is re-stored and the camera helper is called once for the transfer,
        // using the ladder or else the access.
        if (m_pBicho.m_nEscenario == m_iEscenarioInicio)
        {
            if (pVisor != null)
            {
                m_GiroVisor.CopyFrom(pVisor.GetGiro());
                m_InclinacionVisor.CopyFrom(pVisor.GetInclinacion());
            }
        }
        else
        {
            m_iEscenarioInicio = m_pBicho.m_nEscenario;
            Misc.GestionaCamaraAlTransferir(m_pBicho, (m_pEscala != null) ? m_pEscala : m_pAccesoEscala, false);
        }
        switch (uRespMotor)
        {
            case CMotor.TEstado.ST_CUMPLIDO:
                {
                    // A finished motor step while still on the ladder or releasing it keeps
                    // ESCALANDO. Only leaving both of those physical states ends the action.
                    if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ESCALANDO && m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA)
                    {
                        IniciaDesactivacion();
                    }
                    break;
                }

            case CMotor.TEstado.ST_FALLADO:
                {
                    // Deactivation uses the default FIN_ACCION reason, so DejaDeEscalar is not
                    // called on motor failure.
                    IniciaDesactivacion();
                    break;
                }
        }
    }

    private void Run_EnganchandoParaSubir()
    {
        var uRespMotor = m_pBicho.GetMotor().GetEstado();
        switch (uRespMotor)
        {
            case CMotor.TEstado.ST_CUMPLIDO:
                {

                    var uEscala = m_pEscala != null ? ((TInfoEscala)m_pEscala.GetInfoEspecial()) : null;
                    // Once hooked on, the same usability test as the approach is applied again
                    // before climbing.
                    if (m_pAccesoEscala != null || ((m_pEscala != null) && !uEscala.EsDesplegable() || uEscala.PuedeSerUsada()))
                    {
                        // A pending peek order makes the character rise to peek instead of
                        // climbing normally.
                        if (m_bOrdenMirar)
                        {
                            m_pBicho.GetMotor().SubeParaAsomarte();
                            m_uEstado = CAUUsarEscala.TEstado.SUBIENDO_PARA_MIRAR;
                        }
                        else
                        {
                            m_pBicho.GetMotor().Sube();
                            m_uEstado = CAUUsarEscala.TEstado.ESCALANDO;
                        }
                    }
                    else
                    {
                        IniciaDesactivacion();
                    }
                    break;
                }

            case CMotor.TEstado.ST_FALLADO:
                {
                    IniciaDesactivacion();
                    break;
                }
        }
    }

    private void Run_Frenando()
    {
        // Braking that completes or fails both end the action.
        if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
        {
            IniciaDesactivacion();
        }
    }

    private void Run_Cayendo()
    {
        // Any motor state other than executing ends the fall, whether it succeeded or failed.
        if (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
        {
            m_pComporUsuario.ActivaIniciativaPropia(false);
            IniciaDesactivacion();
        }
    }

    private void Run_SubiendoAMirar()
    {
        switch (m_pBicho.GetMotor().GetEstado())
        {
            case CMotor.TEstado.ST_CUMPLIDO:
                {
                    // If the character has the keyhole-peek gesture, it plays first and the peek
                    // view opens from Run_EsperandoAnimacion. Otherwise the view opens now.
                    if (m_pBicho.Anim_TieneSecuencia((uint)CAnimaciones.TSecuencia.SEC_GESTO_PEEK_THRU_KEYHOLE))
                    {
                        m_pComporUsuario.PonSecuencia((uint)CAnimaciones.TSecuencia.SEC_GESTO_PEEK_THRU_KEYHOLE);
                        m_uEstado = CAUUsarEscala.TEstado.ESPERANDO_ANIMACION;
                    }
                    else
                    {
                        MiraPorEscala();
                        m_uEstado = CAUUsarEscala.TEstado.MIRANDO_POR_ESCALA;
                    }
                    break;
                }

            case CMotor.TEstado.ST_FALLADO:
                {
                    IniciaDesactivacion();
                    break;
                }
        }
    }

    private void Run_EsperandoAnimacion()
    {
        var uRespAnim = m_pComporUsuario.GetEstadoAnim();
        if (uRespAnim == CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
        {
            // While the gesture runs, the view opens when the sequence reaches its time mark. A
            // sequence without a mark keeps waiting until the animation stops running.
            if (m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo((uint)CAnimaciones.TSecuencia.SEC_GESTO_PEEK_THRU_KEYHOLE) && m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo((uint)CAnimaciones.TSecuencia.SEC_GESTO_PEEK_THRU_KEYHOLE))
            {
                MiraPorEscala();
                m_uEstado = CAUUsarEscala.TEstado.MIRANDO_POR_ESCALA;
            }
        }
        else
        {
            // Any non-running animation state, completed or failed, opens the view.
            MiraPorEscala();
            m_uEstado = CAUUsarEscala.TEstado.MIRANDO_POR_ESCALA;
        }
    }

    private void MiraPorEscala()
    {
        // The scene being looked into is read only after SetMirandoPorEscala has been called.
        m_pBicho.SetMirandoPorEscala(m_pEscala, true);
        if (Globals.g_pMundo.GetDescEscenario(m_pBicho.GetEscenarioAlQueMiroPorEscala()).MirarConCamaraSubjetiva())
        {
            // The window id and flag stored here are what the exit paths use to release the
            // window.
            m_iVentana = Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica(m_pBicho, CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_COTILLEO, m_pEscala);
            m_bConVentanaDramatica = true;
        }
        else
        {
            Misc.GestionaCamaraAlAsomarAEscala(m_pBicho, m_pEscala);
        }
    }

    private void BorraVars()
    {
        // Full reset, including the fields that IniciaDesactivacion keeps. It runs from Init and
        // before a save is read.
        m_uEstado = CAUUsarEscala.TEstado.INACTIVA;
        m_pEscala = null;
        m_pAccesoEscala = null;
        m_iEscenarioInicio = -1;
        m_bUsaAcceso = false;
        m_bOrdenMirar = false;
        m_bConVentanaDramatica = false;
        m_TipoControl = CAUUsarEscala.TTipoControl.INVALID;
        m_GiroVisor.SetZero();
        m_InclinacionVisor.SetZero();
        m_iVentana = -1;
    }

    /// <summary>
    /// Called from End and holds nothing to release.
    /// </summary>
    private void LiberaVars()
    {
    }

    /// <summary>
    /// Values are saved as a byte by Serialise, so renumbering them changes the meaning of existing
    /// saved data.
    /// </summary>
    private enum TEstado
    {
        INACTIVA = 0,
        YENDO_A_ESCALA = 1,
        LEVANTANDOSE_PARA_USAR_ESCALA = 2,
        ENGANCHANDO_PARA_SUBIR = 3,
        ESCALANDO = 4,
        CAYENDO = 5,
        SUBIENDO_PARA_MIRAR = 6,
        MIRANDO_POR_ESCALA = 7,
        ESPERANDO_ANIMACION = 8,
        FRENANDO = 9,
        PAUSADO_EN_ESCALA = 10,
        SUBIENDO_ESCALA_PARA_ASOMARSE = 11
    }

    /// <summary>
    /// INVALID comes only from BorraVars and lasts until an order sets pad or mouse.
    /// </summary>
    private enum TTipoControl
    {
        CONTROL_RATON = 0,
        CONTROL_PAD = 1,
        INVALID = -1
    }
}
