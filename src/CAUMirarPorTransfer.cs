/*
 * Runs an ordered action in which a character walks to a window, door, ladder or ladder access,
 * turns and sets its posture, plays a look animation, and then either stays looking through it,
 * slips through to the other scene, climbs, or jumps from a window onto a cable, facade, hook,
 * ladder or the ground. RecibeOrdenUsuario turns each order into a new value of m_uEstado, and Run
 * advances that state once per call by polling the movement, animation or motor state until it
 * reports done or failed. m_pTransfer holds the target object across states, and the look,
 * slip-through and stop-looking helpers all branch on its type. When the look animation ends, the
 * action deactivates but the look stays on the character until DejaDeMirar undoes it. Serialise
 * stores every field, so an action that is under way comes back in the same state after loading.
 */
using UnityEngine;

/// <summary>
/// Acts on the character m_pBicho through m_pComporUsuario, both set up by the base class. Every
/// field below belongs to one instance, and BorraVars resets the per-run ones.
/// </summary>
public class CAUMirarPorTransfer : CAcUsuario
{
    //----------------------------------------
    private enum TEstado
    {
        /// <summary>
        /// INACTIVA is the only state that CompruebaEstasActiva treats as inactive. BorraVars and
        /// IniciaDesactivacion both return the action to it.
        /// </summary>
        INACTIVA = 0,
        YENDO_A_TRANSFER,
        GIRANDO_HACIA_TRANSFER,
        CAMBIANDO_DE_POSTURA,
        /// <summary>
        /// Entered from every PonAsomandose method. While in this state with a transfer already
        /// being looked through, CompruebaPuedesSerDesactivada refuses deactivation.
        /// </summary>
        ESPERANDO_ANIMACION,
        ASOMADO_A_TRANSFER,
        FRENANDO,
        COLANDOSE_POR_VENTANA,
        COLANDOSE_POR_PUERTA,
        COLANDOSE_POR_ESCALA,
        COLANDOSE_POR_ACCESO_ESCALA,
        /// <summary>
        /// Run has no case for this state, so nothing happens per frame. Only a climb, descend or
        /// pause order moves the action out of it.
        /// </summary>
        PARADO_EN_ESCALA,
        ESCALANDO,
        /// <summary>
        /// Set by GestionaOrdenSaltarDeVentanaA for every window jump verb. Run_SaltandoDeVentanaA
        /// then watches the motor until it finishes or fails.
        /// </summary>
        SALTANDO_DE_VENTANA_A,
        CAYENDO,
    };

    //----------------------------------------
    private TEstado m_uEstado;
    private TAngulo m_GiroInicialVentana;
    private TAngulo m_InclinacionInicialVentana;
    /// <summary>
    /// The scene index the climbing, slipping and jumping states last saw; BorraVars sets it to -1.
    /// When it differs from m_pBicho.m_nEscenario, the character has just crossed into another
    /// scene. The matching Run method then handles the camera or window once and copies the new
    /// index here.
    /// </summary>
    private int m_iEscenarioTransfer;
    /// <summary>
    /// True from the TeEstoyBloqueando call in PonAsomandoseAVentana until the matching
    /// DejoDeBloquearte. CuelatePorVentana reads it to decide whether the window still has to be
    /// released.
    /// </summary>
    private bool m_bVentanaBloqueada;
    /// <summary>
    /// Records whether Run_YendoATransfer asked for a posture change. When it is false,
    /// Run_CambiandoPostura turns at once instead of waiting for the movement to finish.
    /// </summary>
    private bool m_bHayQueCambiarDePostura;
    /// <summary>
    /// Checked before DejoDeBloquearte is called on a door in CuelatePorPuerta and
    /// DejaDeMirarPorPuerta. It is cleared after both.
    /// </summary>
    private bool m_bPuertaBloqueada;
    /// <summary>
    /// Handle returned by QuieroUtilizarLaVentanaDramatica, and -1 after BorraVars. It is passed
    /// back to DejoDeUtilizarLaVentanaDramatica whenever the dramatic window is released.
    /// </summary>
    private int m_iVentana;
    /// <summary>
    /// Permissions that Init reads from the keyed booleans of the definition.
    /// GestionaOrdenSaltarDeVentanaA checks the cable, facade, hook, ladder and impulse flags
    /// before it starts the matching jump.
    /// </summary>
    private bool m_bPuedoSaltarAFachada;
    private bool m_bPuedoSaltarACanalon;
    private bool m_bPuedoSaltarACalle;
    private bool m_bPuedoSaltarACable;
    private bool m_bPuedoSaltarAEscala;
    private bool m_bPuedoSaltarAGancho;
    private bool m_bPuedoSaltarConImpulso;
    private bool m_bQuieroSaltarConImpulso;
    /// <summary>
    /// True while the look goes through the dramatic window instead of the 2D view. On deactivation
    /// by death or any motive other than FIN_ACCION, this flag decides whether DejaDeMirar runs.
    /// </summary>
    private bool m_bConVentanaDramatica;
    /// <summary>
    /// Target object of the action. Its GetTipoBicho selects the branch in nearly every method, and
    /// null means there is no target. Slipping, jumping and stop-looking set it back to null when
    /// they finish.
    /// </summary>
    private CBicho m_pTransfer;

    //----------------------------------------
    public CAUMirarPorTransfer()
    {
    }

    //----------------------------------------
    public override void End()
    {
        // Frees and ends the base only when IsOk reports the action is set up. LiberaVars has no
        // statements, so in practice this just calls base.End.
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    //----------------------------------------
    public override int Init(CMsb pMsb)
    {
        // Clears the state first, so a re-initialised instance starts INACTIVA with m_iVentana and
        // m_iEscenarioTransfer at -1, whatever base.Init does.
        BorraVars();
        int Ret = base.Init(pMsb);
        // Each permission comes from one keyed boolean of the definition. The return value of
        // base.Init is passed back unchanged whatever these reads give.
        m_bPuedoSaltarAFachada   = pMsb.FindKeyedBool("FACHADA");
        m_bPuedoSaltarACanalon = pMsb.FindKeyedBool("CANALON");
        m_bPuedoSaltarACalle   = pMsb.FindKeyedBool("CALLE");
        m_bPuedoSaltarACable   = pMsb.FindKeyedBool("CABLE");
        m_bPuedoSaltarAEscala  = pMsb.FindKeyedBool("ESCALA");
        m_bPuedoSaltarConImpulso = pMsb.FindKeyedBool("IMPULSO");
        m_bPuedoSaltarAGancho    = pMsb.FindKeyedBool("GANCHO");
        return Ret;
    }

    //----------------------------------------
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        // Returns 0 only when base.Attach returns 0, and 1 otherwise. No extra setup happens here.
        int Ret = 1;
        if (base.Attach(pBicho, pComporUsuario) == 0)
        {
            Ret = 0;
        }
        return Ret;
    }

    //----------------------------------------
    public override void Run()
    {
        // The base step runs before the state dispatch. INACTIVA, ASOMADO_A_TRANSFER and
        // PARADO_EN_ESCALA have no case, so in those states a call does nothing beyond the base
        // step.
        base.Run();
        switch (m_uEstado)
        {
            case TEstado.YENDO_A_TRANSFER: Run_YendoATransfer();break;
            case TEstado.CAMBIANDO_DE_POSTURA: Run_CambiandoPostura(); break;
            case TEstado.GIRANDO_HACIA_TRANSFER: Run_GirandoHaciaTransfer();break;
            case TEstado.ESPERANDO_ANIMACION: Run_EsperandoAnimacion();break;
            case TEstado.FRENANDO: Run_Frenando();break;
            case TEstado.COLANDOSE_POR_VENTANA: Run_ColandosePorVentana();break;
            case TEstado.COLANDOSE_POR_PUERTA: Run_ColandosePorPuerta();break;
            case TEstado.COLANDOSE_POR_ESCALA: Run_ColandosePorEscala();break;
            case TEstado.COLANDOSE_POR_ACCESO_ESCALA: Run_ColandosePorAccesoEscala();break;
            case TEstado.ESCALANDO: Run_Escalando();break;
            case TEstado.SALTANDO_DE_VENTANA_A: Run_SaltandoDeVentanaA();break;
            case TEstado.CAYENDO: Run_Cayendo();break;
        }
    }

    //----------------------------------------
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // True means the order was taken. It turns false for verbs with no case and for a
        // slip-through order when no spied transfer is known.
        bool Ret = true;

        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER: GestionaOrdenAsomarseATransfer(pOrdenUsuario);break;            
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE: GestionaOrdenDejarDeAsomarse(pOrdenUsuario);break;
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR: GestionaOrdenDejaDeIr(pOrdenUsuario);break;
            case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER:
                // A plain slip-through order is taken only when the ally info names a transfer the
                // character is already looking through. RellenaInfoAliado fills that same field.
                // The _ASOMADO verb below skips this check.
                TInfoAliado TI = m_pBicho.GetInfoAliado();
                if (TI != null && TI.pTransferPorElQueCotilleo != null)
                {
                    GestionaOrdenColarsePorTransfer(pOrdenUsuario);
                }
                else
                {
                    Ret = false;
                }
                break;
            case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO: GestionaOrdenColarsePorTransfer(pOrdenUsuario); break;
            case TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA: GestionaOrdenPausaEscalada();break;
            case TOrdenUsuario.Verbo.Val.V_SUBE_ESCALA: GestionaOrdenSubeEscala();break;
            case TOrdenUsuario.Verbo.Val.V_BAJA_ESCALA: GestionaOrdenBajaEscala();break;
            case TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_ESCALA:
            case TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_SUELO:
            case TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_FACHADA:
            case TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_GANCHO:
            case TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_CABLE:
                // All five window jump verbs go to one handler. It receives the order's object and
                // the verb, and picks the jump from the verb.
                GestionaOrdenSaltarDeVentanaA(pOrdenUsuario.u.pBicho, pOrdenUsuario.m_Verbo);
                break;

            default: Ret = false;break;
        }

        return Ret;
    }

    //----------------------------------------
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Activation simply forwards the first order, so that order sets the starting state.
        // Whether the order was taken is discarded here.
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    //------------------------------------------
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // Movement is stopped and own initiative is turned off for every motive before the
        // motive-specific clean-up runs.
        m_pComporUsuario.Para();
        m_uEstado = TEstado.INACTIVA;
        m_pComporUsuario.ActivaIniciativaPropia(false);
        // FIN_ACCION keeps the current sequence and any look in place; this is how a finished look
        // outlasts the action. MUERTE undoes the look only when it uses the dramatic window. Every
        // other motive also removes the sequence before doing the same.
        switch (Motivo)
        {
            case TMotivoDesactivacion.MUERTE:
                if (m_bConVentanaDramatica==true)
                {
                    DejaDeMirar(true);
                }
                break;
            case TMotivoDesactivacion.FIN_ACCION:
                break;
            default:
                m_pComporUsuario.QuitaSecuencia();
                if (m_bConVentanaDramatica == true)
                {
                    DejaDeMirar(true);
                }
                break;
        }

        // Cleared for every motive, so a later deactivation of the same instance will not run
        // DejaDeMirar again.
        m_bConVentanaDramatica = false;
    }

    //----------------------------------------
    public override bool CompruebaEstasActiva()
    {
        // Every state except INACTIVA counts as active, including PARADO_EN_ESCALA, where nothing
        // runs per frame.
        return m_uEstado != TEstado.INACTIVA;
    }

    //------------------------------------------
    public override bool CompruebaPuedesSerDesactivada()
    {
        // Deactivation is refused in two cases: while waiting on the look animation with a
        // transfer already being looked through, and throughout a slip through a window.
        // GestionaOrdenSaltarDeVentanaA uses this check as its guard as well.
        bool bRet = true;

        switch (m_uEstado)
        {
            case TEstado.ESPERANDO_ANIMACION:
                if (m_pBicho.GetTransferPorElQueMiro() != null) { bRet = false;} break;
            case TEstado.COLANDOSE_POR_VENTANA: bRet = false;break;
        }

        return bRet;
    }

    //------------------------------------------
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        // The base fills its part first. pTransferPorElQueCotilleo is then set only when the
        // character is really looking through the target in the way that matches its type, which
        // is what a later plain slip-through order depends on.
        base.RellenaInfoAliado(pInfoAliado);

        if (m_pTransfer!=null)
        {
            switch (m_pTransfer.GetTipoBicho())
            {
                case TipoBicho.TPB_VENTANA: if (m_pBicho.CompruebaEstaMirandoPorVentana() == true) { pInfoAliado.pTransferPorElQueCotilleo = m_pTransfer; } break;
                case TipoBicho.TPB_PUERTA: if (m_pBicho.CompruebaEstaMirandoPorPuerta() == true) { pInfoAliado.pTransferPorElQueCotilleo = m_pTransfer; } break;
                case TipoBicho.TPB_ESCALA:
                case TipoBicho.TPB_ESCALA_ENROLLABLE:
                case TipoBicho.TPB_ESCALA_SABANA: if (m_pBicho.CompruebaEstaMirandoPorEscala() == true) { pInfoAliado.pTransferPorElQueCotilleo = m_pTransfer; } break;
                case TipoBicho.TPB_ACCESOESCALA: if (m_pBicho.CompruebaEstaMirandoPorAccesoEscala() == true) { pInfoAliado.pTransferPorElQueCotilleo = m_pTransfer; } break;
            }
        }

        if (m_uEstado==TEstado.ESPERANDO_ANIMACION)
        {
            // Bit 1 of the general flags marks the wait for the look animation. Nothing here
            // clears it, so clearing is left to the base or the caller.
            pInfoAliado.FlagsGenerales.Set(1u);
        }

        // Bit 8 is set or cleared on every call, following whether a spied transfer ended up
        // non-null. That includes a value left by the base call.
        pInfoAliado.FlagsPuedeUsar.Actualizar(8u, pInfoAliado.pTransferPorElQueCotilleo != null);
    }

    //------------------------------------------
    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_MIRAR_POR_TRANSFER;
    }

    //------------------------------------------
    public override int SavEx(ISavRW _pRW, CComporUsuario pComporUsuario)
    {
        // Writes only the base part and returns 0 whatever the base returns. The fields of this
        // class are stored by Serialise.
        base.SavEx(_pRW, pComporUsuario);
        return 0;
    }

    //------------------------------------------
    public override int Serialise(ISavRW _pRW)
    {
        // On load, the fields are reset first. If IsOk fails after base.Serialise, the action
        // therefore stays INACTIVA with -1 handles.
        if (_pRW.IsReading() == true)
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk() == true)
        {
            // The same calls both read and write, so this order must not change between saving and
            // loading. The state is stored as a byte, so TEstado must keep fewer than 256 values.
            // The target is stored through savPtr.
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            m_GiroInicialVentana = _pRW.savType(m_GiroInicialVentana);
            m_InclinacionInicialVentana = _pRW.savType(m_InclinacionInicialVentana);
            m_iEscenarioTransfer = _pRW.savType(m_iEscenarioTransfer);
            m_bVentanaBloqueada = _pRW.savType(m_bVentanaBloqueada);
            m_bHayQueCambiarDePostura = _pRW.savType(m_bHayQueCambiarDePostura);
            m_bPuertaBloqueada = _pRW.savType(m_bPuertaBloqueada);
            m_iVentana = _pRW.savType(m_iVentana);
            m_bPuedoSaltarAFachada = _pRW.savType(m_bPuedoSaltarAFachada);
            m_bPuedoSaltarACanalon = _pRW.savType(m_bPuedoSaltarACanalon);
            m_bPuedoSaltarACalle = _pRW.savType(m_bPuedoSaltarACalle);
            m_bPuedoSaltarACable = _pRW.savType(m_bPuedoSaltarACable);
            m_bPuedoSaltarAEscala = _pRW.savType(m_bPuedoSaltarAEscala);
            m_bPuedoSaltarAGancho = _pRW.savType(m_bPuedoSaltarAGancho);
            m_bPuedoSaltarConImpulso = _pRW.savType(m_bPuedoSaltarConImpulso);
            m_bQuieroSaltarConImpulso = _pRW.savType(m_bQuieroSaltarConImpulso);
            m_bConVentanaDramatica = _pRW.savType(m_bConVentanaDramatica);
            m_pTransfer = _pRW.savPtr(m_pTransfer);
        }
        return 0;
    }

    //------------------------------------------
    private void Run_YendoATransfer()
    {
        // Polls the approach walk. Any movement state other than done or failed means the walk is
        // still running, so the state stays as it is.
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                if (m_pTransfer != null)
                {
                    // A door needs the posture it allows: crouched if SoloSePasaAgachado,
                    // otherwise normal. Every other target type needs the normal posture. The flag
                    // records whether a change was requested, so the next state knows whether to
                    // wait for it.
                    if (m_pTransfer.GetTipoBicho() == TipoBicho.TPB_PUERTA)
                    {
                        m_bHayQueCambiarDePostura = false;

                        CGestorEstadosLogicos.TEstadoLogico EstadoLogico = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;

                        if (((TInfoPuerta)m_pTransfer.GetInfoEspecial()).SoloSePasaAgachado() == true)
                        {
                            EstadoLogico = CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO;
                        }

                        if (m_pBicho.GetGEL().GetEstadoLogico() != EstadoLogico)
                        {
                            m_pComporUsuario.CambiaEstadoLogico(EstadoLogico);
                            m_bHayQueCambiarDePostura = true;
                        }

                        m_uEstado = TEstado.CAMBIANDO_DE_POSTURA;
                    }
                    else
                    {
                        if (m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
                        {
                            m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
                            m_bHayQueCambiarDePostura = true;
                        }
                        m_uEstado = TEstado.CAMBIANDO_DE_POSTURA;
                    }
                }
                else
                {
                    // The walk finished but there is no target left to face, so the action ends.
                    IniciaDesactivacion();
                }
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                IniciaDesactivacion();
                break;
        }
    }

    //------------------------------------------
    private void Run_GirandoHaciaTransfer()
    {
        // The check runs again on every frame of the turn. If the target becomes unusable or null,
        // the action ends instead of starting the lean-in.
        if (AunPuedoMirar() == true)
        {
            switch (m_pComporUsuario.GetEstadoMovimiento())
            {
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    // The turn is done, so the lean-in for the target type starts. A type with no
                    // case leaves the state unchanged.
                    switch (m_pTransfer.GetTipoBicho())
                    {
                        case TipoBicho.TPB_VENTANA: PonAsomandoseAVentana(); break;
                        case TipoBicho.TPB_PUERTA: PonAsomandoseAPuerta(); break;
                        case TipoBicho.TPB_ESCALA:
                        case TipoBicho.TPB_ESCALA_ENROLLABLE:
                        case TipoBicho.TPB_ESCALA_SABANA: PonAsomandoseAEscala(); break;
                        case TipoBicho.TPB_ACCESOESCALA: PonAsomandoseAAccesoAEscala(); break;
                    }
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    IniciaDesactivacion(); break;
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    //------------------------------------------
    private void Run_CambiandoPostura()
    {
        // Goes on when the posture change is done or none was needed. Otherwise it keeps waiting,
        // and it ends the action only if the movement failed.
        if ((m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)|| (m_bHayQueCambiarDePostura==false))
        {
            TAngulo TemporalAngulo = new TAngulo();

            switch (m_pTransfer.GetTipoBicho())
            {
                case TipoBicho.TPB_VENTANA:
                    {
                        // Windows and doors are faced from outside, so the heading is c_180_Ang
                        // plus the object's own angle. For example, a window set at 30 degrees
                        // gives a heading of 210 degrees.
                        TemporalAngulo.SetSuma(TAngulo.c_180_Ang, m_pTransfer.GetAngulo());
                    }
                    break;
                case
                TipoBicho.TPB_ESCALA:
                case TipoBicho.TPB_ESCALA_ENROLLABLE:
                case TipoBicho.TPB_ESCALA_SABANA:
                    {
                        // Ladders are faced along their climb angle directly. A ladder access
                        // faces the opposite of the climb angle of its linked ladder, read through
                        // GetEscala.
                        TInfoEscala TInfo = (TInfoEscala)m_pTransfer.GetInfoEspecial();

                        TemporalAngulo.Set(TInfo.GetAnguloSubida());
                    }
                    break;
                case TipoBicho.TPB_PUERTA:
                    {
                        TemporalAngulo.SetSuma(TAngulo.c_180_Ang, m_pTransfer.GetAngulo());
                    }
                    break;
                case TipoBicho.TPB_ACCESOESCALA:
                    {
                        TInfoEscala TI = (TInfoEscala)((TInfoAccesoEscala)(m_pTransfer.GetInfoEspecial())).GetEscala().GetInfoEspecial();
                        TemporalAngulo.SetSuma(TAngulo.c_180_Ang, TI.GetAnguloSubida());
                    }
                    break;
            }

            // Any type without a case turns to a default TAngulo. Run_GirandoHaciaTransfer then
            // polls the turn.
            m_pComporUsuario.GiraSobreMundo(TemporalAngulo);
            m_uEstado = TEstado.GIRANDO_HACIA_TRANSFER;
        }
        else
        {
            if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
            {
                IniciaDesactivacion();
            }
        }
            
    }

    //------------------------------------------
    private void Run_EsperandoAnimacion()
    {
        uint AnimMirar;

        // The id comes from the same type table that the PonAsomandose methods use when they start
        // the sequence.
        AnimMirar = GetSecuenciaMirar();
        // The look starts at the first of three events: the sequence has no time mark, it reaches
        // its time mark, or the animation finishes. Deactivating with FIN_ACCION then leaves the
        // look in place.
        if ((m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(AnimMirar) == false)                     ||
            (m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(AnimMirar) == true)                     ||
            (m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
           )
        {
            MiraPorTransfer();
            IniciaDesactivacion();
        }
    }

    //------------------------------------------
    private void Run_Frenando()
    {
        // The brake ends the action whether it completes or fails.
        CGestorMovimiento.TEstadoEjec EstadoMovimiento = m_pComporUsuario.GetEstadoMovimiento();
        if ((EstadoMovimiento == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)||
            (EstadoMovimiento == CGestorMovimiento.TEstadoEjec.STE_FALLADO))
        {
            IniciaDesactivacion();
        }
    }

    //------------------------------------------
    private void Run_ColandosePorVentana()
    {
        // CuelatePorVentana stored the window's scene. Each time the character's scene differs
        // from the stored one, the camera or dummy is handled once and the stored value catches
        // up, so this block runs only on a change.
        int iEscenario = m_pBicho.m_nEscenario;

        if (m_iEscenarioTransfer!= iEscenario)
        {
            // If the new scene uses the subjective view, the camera is moved for the transfer.
            // Otherwise the dummy left at the window is removed.
            if (Misc.GetDescEscenarioSiEsMirarEnSubjetiva(iEscenario) != null)
            {
                Misc.GestionaCamaraAlTransferir(m_pBicho, m_pTransfer, true);
            }
            else
            {
                Misc.QuitaDummyDeVentana(m_pBicho);
            }

            m_iEscenarioTransfer = iEscenario;
            m_pBicho.SetEstoyCambiandoDeEscenario(false, 0);
        }

        // The motor finished or failed. The target is dropped before deactivating, so
        // RellenaInfoAliado stops reporting it.
        switch (m_pBicho.GetMotor().GetEstado())
        {
            case CMotor.TEstado.ST_FALLADO:
            case CMotor.TEstado.ST_CUMPLIDO:
                m_pTransfer = null;
                IniciaDesactivacion();
                break;
        }
    }

    //------------------------------------------
    private void Run_ColandosePorPuerta()
    {
        // Reached only from CuelatePorPuerta when the door has no info. Any other outcome of that
        // call deactivates at once.
        switch (m_pBicho.GetMotor().GetEstado())
        {
            case CMotor.TEstado.ST_FALLADO:
            case CMotor.TEstado.ST_CUMPLIDO:
                PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
                m_pTransfer = null;
                IniciaDesactivacion();
                break;
        }
    }

    //------------------------------------------
    private void Run_ColandosePorEscala()
    {
        // A finished or failed ladder transfer plays the completion sound, drops the target and
        // ends the action.
        switch (m_pBicho.GetMotor().GetEstado())
        {
            case CMotor.TEstado.ST_FALLADO:
            case CMotor.TEstado.ST_CUMPLIDO:
                PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
                m_pTransfer = null;
                IniciaDesactivacion();
                break;
        }
    }

    //------------------------------------------
    private void Run_ColandosePorAccesoEscala()
    {
        // Same scene-change pattern as the window slip, except that the camera is always handled
        // for the transfer. The ladder climb from the access then runs until the motor stops.
        if (m_iEscenarioTransfer != m_pBicho.m_nEscenario)
        {
            Misc.GestionaCamaraAlTransferir(m_pBicho, m_pTransfer, true);
            m_iEscenarioTransfer = m_pBicho.m_nEscenario;
            m_pBicho.SetEstoyCambiandoDeEscenario(false, 0);
        }

        switch (m_pBicho.GetMotor().GetEstado())
        {
            case CMotor.TEstado.ST_FALLADO:
            case CMotor.TEstado.ST_CUMPLIDO:
                PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
                m_pTransfer = null;
                IniciaDesactivacion();
                break;
        }
    }

    //------------------------------------------
    private void Run_Escalando()
    {
        // Tracks scene crossings during a climb ordered with the climb up or climb down orders.
        // The camera is handled once per crossing, and no sound plays at the end.
        if (m_iEscenarioTransfer!= m_pBicho.m_nEscenario)
        {
            m_iEscenarioTransfer = m_pBicho.m_nEscenario;
            Misc.GestionaCamaraAlTransferir(m_pBicho, m_pTransfer, true);
            m_pBicho.SetEstoyCambiandoDeEscenario(false, 0);
        }

        switch (m_pBicho.GetMotor().GetEstado())
        {
            case CMotor.TEstado.ST_FALLADO:
            case CMotor.TEstado.ST_CUMPLIDO:
                m_pTransfer = null;
                IniciaDesactivacion();
                break;
        }
    }

    //------------------------------------------
    private void Run_SaltandoDeVentanaA()
    {
        // While the jump runs, the first frame in a new scene releases the window: it removes the
        // dummy, unblocks the window, takes the character off it, drops the dramatic-window flag
        // and the target, and makes the character movable again. This happens once, because the
        // stored scene catches up.
        switch (m_pBicho.GetMotor().GetEstado())
        {
            case CMotor.TEstado.ST_EJECUTANDO:
                if (m_pBicho.m_nEscenario != m_iEscenarioTransfer)
                {
                    m_iEscenarioTransfer = m_pBicho.m_nEscenario;
                    Misc.QuitaDummyDeVentana(m_pBicho);
                    ((TInfoVentana)m_pTransfer.GetInfoEspecial()).DejoDeBloquearte();
                    m_bVentanaBloqueada = false;
                    m_pBicho.QuitaDeLaVentana();
                    m_bConVentanaDramatica = false;
                    m_pTransfer = null;
                    m_pBicho.SetApartable(true);
                    m_pBicho.SetEstoyCambiandoDeEscenario(false, 0);
                }
                break;
            // A finished or failed jump ends the action with FIN_ACCION.
            case CMotor.TEstado.ST_CUMPLIDO:
            case CMotor.TEstado.ST_FALLADO:
                IniciaDesactivacion();
                break;
        }

    }

    //------------------------------------------
    private void Run_Cayendo()
    {
        // Any motor state other than running ends the fall. Own initiative is turned off here as
        // well as in IniciaDesactivacion.
        if (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
        {
            m_pComporUsuario.ActivaIniciativaPropia(false);
            IniciaDesactivacion();
        }
    }

    //------------------------------------------
    private bool AunPuedoMirar()
    {
        // Returns false for a null target or a type with no case. Otherwise it returns the result
        // of the Misc check for that type, and all three ladder kinds share the ladder check.
        bool bRet = false;

        if (m_pTransfer != null)
        {
            switch (m_pTransfer.GetTipoBicho())
            {
                case TipoBicho.TPB_VENTANA: bRet = Misc.CompruebaPuedeMirarPorVentana(m_pTransfer, m_pBicho); break;
                case TipoBicho.TPB_PUERTA: bRet = Misc.CompruebaPuedeMirarPorPuerta(m_pTransfer, m_pBicho); break;
                case TipoBicho.TPB_ESCALA:
                case TipoBicho.TPB_ESCALA_ENROLLABLE:
                case TipoBicho.TPB_ESCALA_SABANA: bRet = Misc.CompruebaPuedeMirarPorEscala(m_pTransfer, m_pBicho); break;
                case TipoBicho.TPB_ACCESOESCALA: bRet = Misc.CompruebaPuedeMirarPorAccesoEscala(m_pTransfer, m_pBicho); break;
            }
        }

        return bRet;
    }

    //------------------------------------------
    private void GestionaOrdenAsomarseATransfer(TOrdenUsuario pOrdenUsuario)
    {
        // If the character is already looking through anything, the order is ignored with no sound
        // and no change of state. Otherwise the target type picks the check, and a type with no
        // case counts as failed.
        bool bPuedoMirar = false;

        if ((m_pBicho.CompruebaEstaMirandoPorVentana() == false) &&
            (m_pBicho.CompruebaEstaMirandoPorPuerta() == false) &&
            (m_pBicho.CompruebaEstaMirandoPorEscala() == false) &&
            (m_pBicho.CompruebaEstaMirandoPorAccesoEscala() == false))
        {
            switch (pOrdenUsuario.u.pBicho.GetTipoBicho())
            {
                case TipoBicho.TPB_VENTANA: bPuedoMirar = Misc.CompruebaPuedeMirarPorVentana(pOrdenUsuario.u.pBicho, m_pBicho); break;
                case TipoBicho.TPB_PUERTA: bPuedoMirar = Misc.CompruebaPuedeMirarPorPuerta(pOrdenUsuario.u.pBicho, m_pBicho); break;
                case TipoBicho.TPB_ESCALA:
                case TipoBicho.TPB_ESCALA_ENROLLABLE:
                case TipoBicho.TPB_ESCALA_SABANA: bPuedoMirar = Misc.CompruebaPuedeMirarPorEscala(pOrdenUsuario.u.pBicho, m_pBicho); break;
                case TipoBicho.TPB_ACCESOESCALA: bPuedoMirar = Misc.CompruebaPuedeMirarPorAccesoEscala(pOrdenUsuario.u.pBicho, m_pBicho); break;
            }

            if (bPuedoMirar==true)
            {
                // The target is stored before the walk starts. VeteABicho returning 0 means the
                // approach began. It runs when the order mode is CORRE and uses the posture judged
                // best for moving.
                m_pTransfer = pOrdenUsuario.u.pBicho;
                if (m_pComporUsuario.VeteABicho(m_pTransfer, pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE, m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse(), TTipoUso.USO_APROXIMAR)==0)
                {
                    // Own initiative stays on while the action drives the character.
                    // IniciaDesactivacion turns it off.
                    m_pComporUsuario.ActivaIniciativaPropia(true);
                    PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR); 
                    m_uEstado = TEstado.YENDO_A_TRANSFER;
                }
                else
                {
                    // The approach could not start, so the character signals refusal and the
                    // action ends.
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
    }

    //------------------------------------------
    private void GestionaOrdenDejarDeAsomarse(TOrdenUsuario pOrdenUsuario)
    {
        // Camera handling is skipped while the state is still waiting on the animation. The camera
        // calls in MiraPorTransfer only run after that wait, so there is nothing to undo yet.
        PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA); 
        bool bGestionaCamara = true;
        if (m_uEstado== TEstado.ESPERANDO_ANIMACION)
        {
            bGestionaCamara = false;
        }
        DejaDeMirar(bGestionaCamara);
        IniciaDesactivacion();
    }

    //------------------------------------------
    private void GestionaOrdenDejaDeIr(TOrdenUsuario pOrdenUsuario)
    {
        // While walking, the character brakes and the action ends in Run_Frenando. While slipping
        // through a ladder or ladder access, the order is ignored. In any other state the action
        // ends at once.
        switch (m_uEstado)
        {
            case TEstado.YENDO_A_TRANSFER:
                m_pComporUsuario.Frena();
                m_uEstado = TEstado.FRENANDO;
                m_pTransfer = null;
                break;
            case TEstado.COLANDOSE_POR_ESCALA:
            case TEstado.COLANDOSE_POR_ACCESO_ESCALA:
                break;
            default:
                IniciaDesactivacion();
                break;
        }
    }

    //------------------------------------------
    private void GestionaOrdenColarsePorTransfer(TOrdenUsuario pOrdenUsuario)
    {
        // Ignored while the character is already jumping through a transfer. The target is stored
        // only for the four types with a case; other ladder kinds get no case here and the order
        // has no effect.
        if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER)
        {
            switch (pOrdenUsuario.u.pBicho.GetTipoBicho())
            {
                case TipoBicho.TPB_VENTANA:
                    m_pTransfer = pOrdenUsuario.u.pBicho;
                    CuelatePorVentana(); break;
                case TipoBicho.TPB_PUERTA:
                    m_pTransfer = pOrdenUsuario.u.pBicho;
                    CuelatePorPuerta(); break;
                case TipoBicho.TPB_ESCALA:
                    m_pTransfer = pOrdenUsuario.u.pBicho;
                    CuelatePorEscala(); break;
                case TipoBicho.TPB_ACCESOESCALA:
                    m_pTransfer = pOrdenUsuario.u.pBicho;
                    CuelatePorAccesoEscala(); break;
            }
        }
    }

    //------------------------------------------
    private void GestionaOrdenPausaEscalada()
    {
        // Acts only while the character is physically climbing. During the approach or posture
        // change it ends the action. A pause while already stopped lets go of the ladder, and any
        // other state stops the motor. For example, pause then pause gives PARADO_EN_ESCALA and
        // then CAYENDO.
        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO)
        {
            if ((m_uEstado == TEstado.YENDO_A_TRANSFER) || (m_uEstado == TEstado.CAMBIANDO_DE_POSTURA))
            {
                IniciaDesactivacion();
            }
            else if (m_uEstado == TEstado.PARADO_EN_ESCALA)
            {
                m_pBicho.GetMotor().Descuelgate();
                m_uEstado = TEstado.CAYENDO;
            }
            else
            {
                m_pBicho.GetMotor().Para();
                m_uEstado = TEstado.PARADO_EN_ESCALA;
            }
        }
    }

    //------------------------------------------
    private void GestionaOrdenBajaEscala()
    {
        // Moving down is allowed only while stopped, climbing or slipping through a ladder access,
        // and only while physically climbing. Both conditions must hold, and any other state
        // ignores the order.
        switch (m_uEstado)
        {
            case TEstado.PARADO_EN_ESCALA:
            case TEstado.ESCALANDO:
            case TEstado.COLANDOSE_POR_ACCESO_ESCALA:
                if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO)
                {
                    m_pBicho.GetMotor().Baja();
                    m_uEstado = TEstado.ESCALANDO;
                }
                break;

        }
    }

    //------------------------------------------
    private void GestionaOrdenSubeEscala()
    {
        // Moving up follows the same rules as moving down. A successful order always leaves the
        // state at ESCALANDO.
        switch (m_uEstado)
        {
            case TEstado.PARADO_EN_ESCALA:
            case TEstado.ESCALANDO:
            case TEstado.COLANDOSE_POR_ACCESO_ESCALA:
                if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO)
                {
                    m_pBicho.GetMotor().Sube();
                    m_uEstado = TEstado.ESCALANDO;
                }
                break;
        }
    }

    //------------------------------------------
    private void GestionaOrdenSaltarDeVentanaA(CBicho pTransfer,TOrdenUsuario.Verbo.Val verbo)
    {
        // The jump needs an action that can be deactivated, which rules out a window slip or a
        // look still waiting on its animation, and permission from the Misc jump check. The
        // current scene is recorded, and the character is marked as moving to the scene it looks
        // at, before the verb is examined.
        if ((CompruebaPuedesSerDesactivada() == true)&&(Misc.CompruebaPuedeSaltarPorVentana(pTransfer, m_pBicho) == true))
        {
            m_iEscenarioTransfer = m_pBicho.m_nEscenario;
            m_pBicho.SetEstoyCambiandoDeEscenario(true, m_pBicho.GetEscenarioAlQueMiroPorVentana());
            // Only windows go further. Any other target type returns after the scene marking
            // above.
            if (pTransfer.GetTipoBicho() == TipoBicho.TPB_VENTANA)
            {
                TInfoVentana TInfo = (TInfoVentana)pTransfer.GetInfoEspecial();
                // Each verb needs both the window feature and the permission read in Init. If
                // either is missing, no motor jump starts, but the lines after the switch still
                // run for every verb.
                switch (verbo)
                {
                    case TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_CABLE:
                        if ((TInfo.TieneCable() == true) && (m_bPuedoSaltarACable == true))
                        {
                            m_pComporUsuario.QuitaSecuencia();
                            m_pComporUsuario.QuitaSecuenciaDummy();
                            m_pBicho.GetMotor().SaltaPorTransferHastaCable(pTransfer);
                        }
                        break;
                    case TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_FACHADA:
                        if ((TInfo.TieneFachada() == true) && (m_bPuedoSaltarAFachada == true))
                        {
                            m_pComporUsuario.QuitaSecuencia();
                            m_pComporUsuario.QuitaSecuenciaDummy();
                            m_pBicho.GetMotor().CuelatePorVentanaHastaFachada(pTransfer);
                        }
                        break;
                    case TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_GANCHO:
                        // The hook is checked on the window returned by GetHermano rather than on
                        // this one. A null sibling counts as having no hook.
                        CBicho THermano = TInfo.GetHermano();
                        TInfoVentana TInfoHermano = (THermano != null) ? (TInfoVentana)(THermano.GetInfoEspecial()) : null;

                        if ((TInfoHermano != null) && (TInfoHermano.TieneGancho() == true) && (m_bPuedoSaltarAGancho == true))
                        {
                            m_pComporUsuario.QuitaSecuencia();
                            m_pComporUsuario.QuitaSecuenciaDummy();
                            m_pBicho.GetMotor().SaltaPorTransferHastaGancho(pTransfer);
                        }
                        break;
                    case TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_ESCALA:
                        if ((TInfo.TieneEscalaDesenrollable() == true) && (m_bPuedoSaltarAEscala == true))
                        {
                            m_pComporUsuario.QuitaSecuencia();
                            m_pComporUsuario.QuitaSecuenciaDummy();
                            m_pBicho.GetMotor().SaltaPorTransferHastaEscala(pTransfer);
                        }
                        break;
                    case TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_SUELO:
                        // A jump to the ground checks only the impulse permission. No feature of
                        // the window is tested.
                        if ((m_bPuedoSaltarConImpulso == true))
                        {
                            m_pComporUsuario.QuitaSecuencia();
                            m_pComporUsuario.QuitaSecuenciaDummy();
                            m_pBicho.GetMotor().SaltaPorTransferImpulsado(pTransfer);
                        }
                        break;
                }

                // These lines run for every window verb. They leave the 2D view, play the start
                // effect, turn on initiative, enter SALTANDO_DE_VENTANA_A, clear user flag bit 16
                // and make the character movable again.
                Misc.GetSubInterfaz(m_pBicho).NotificaDejoDeAsomarmeAEscenario2D();
                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                m_pComporUsuario.ActivaIniciativaPropia(true);
                m_uEstado = TEstado.SALTANDO_DE_VENTANA_A;
                m_pComporUsuario.GetFlagsUsuario().Clear(16u);
                m_pBicho.SetApartable(true);
            }
        }
    }

    //------------------------------------------
    private void PonAsomandoseAVentana()
    {
        // Registers the character at the window with the look not yet active, then blocks the
        // window. MiraPorVentana switches the look on after the animation.
        m_pBicho.SetMirandoPorVentana(m_pTransfer, false);
        TInfoVentana TInfo = (TInfoVentana)m_pTransfer.GetInfoEspecial();
        GetInfoVentana().TeEstoyBloqueando();

        // A dummy is placed only when the destination scene does not use the subjective view and
        // the window asks for one.
        if ((Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(GetInfoVentana().GetEscenarioDestino()) != null) &&
             (TInfo.TieneQuePonerDummy() == true))
        {
            Misc.PonDummyEnVentana(m_pBicho, m_pTransfer);
        }

        // The same id is started on the character and on its dummy. It is also the id
        // GetSecuenciaMirar returns for windows, so Run_EsperandoAnimacion checks this sequence.
        m_pComporUsuario.PonSecuencia(336u);
        m_pComporUsuario.PonSecuenciaDummy(336u);

        m_bVentanaBloqueada = true;
        // The character cannot be pushed aside while leaning in. The DejaDeMirar helpers restore
        // this.
        m_pBicho.SetApartable(false);
        m_uEstado = TEstado.ESPERANDO_ANIMACION;
    }

    //------------------------------------------
    private void PonAsomandoseAPuerta()
    {
        m_pBicho.SetMirandoPorPuerta(m_pTransfer,false);
        TInfoPuerta TInfo = (TInfoPuerta)m_pTransfer.GetInfoEspecial();

        // A null door info falls to the else branch. Type 1 with entry mode 2, the mode that
        // CuelatePorPuerta handles by diving, gets the other sequence.
        if ((TInfo != null) && (TInfo.GetTipoPuerta() == 1) && (TInfo.GetModoAlEntrar() == 2))
        {
            m_pComporUsuario.PonSecuencia(222u);
        }
        else
        {
            m_pComporUsuario.PonSecuencia(646u);
        }

        m_pBicho.SetApartable(false);
        m_uEstado = TEstado.ESPERANDO_ANIMACION;
    }

    //------------------------------------------
    private void PonAsomandoseAEscala()
    {
        // Same lean-in pattern for all three ladder kinds: register without an active look, start
        // the sequence, lock the character in place and wait for the animation.
        m_pBicho.SetMirandoPorEscala(m_pTransfer, false);
        m_pComporUsuario.PonSecuencia(221u);
        m_pBicho.SetApartable(false);
        m_uEstado = TEstado.ESPERANDO_ANIMACION;
    }

    //------------------------------------------
    private void PonAsomandoseAAccesoAEscala()
    {
        // Same lean-in pattern as the ladder, with the sequence id that GetSecuenciaMirar gives
        // ladder accesses.
        m_pBicho.SetMirandoPorAccesoEscala(m_pTransfer, false);
        m_pComporUsuario.PonSecuencia(222u);
        m_pBicho.SetApartable(false);
        m_uEstado = TEstado.ESPERANDO_ANIMACION;
    }

    //------------------------------------------
    private void MiraPorTransfer()
    {
        // With a null target nothing happens, and the action then deactivates without any look.
        if (m_pTransfer != null)
        {
            switch (m_pTransfer.GetTipoBicho())
            {
                case TipoBicho.TPB_VENTANA: MiraPorVentana(); break;
                case TipoBicho.TPB_PUERTA: MiraPorPuerta(); break;
                case TipoBicho.TPB_ESCALA:
                case TipoBicho.TPB_ESCALA_ENROLLABLE:
                case TipoBicho.TPB_ESCALA_SABANA: MiraPorEscala(); break;
                case TipoBicho.TPB_ACCESOESCALA: MiraPorAccesoEscala(); break;
            }
        }

    }

    //------------------------------------------
    private void MiraPorVentana()
    {
        // If the scene looked at does not use the subjective view, the look becomes active, the
        // camera moves and the sub-interface is told about the 2D view. Otherwise the dramatic
        // window is requested and its handle is kept for release later.
        if (Globals.g_pMundo.GetDescEscenario(m_pBicho.GetEscenarioAlQueMiroPorVentana()).MirarConCamaraSubjetiva() == false)
        {
            m_pBicho.SetMirandoPorVentana(m_pTransfer, true);
            Misc.GestionaCamaraAlAsomarAVentana(m_pBicho, m_pTransfer);
            
            CSubInterfaz pMiSubInterfaz = Misc.GetSubInterfaz(m_pBicho);

            if (pMiSubInterfaz != null)
            {
                pMiSubInterfaz.NotificaMeAsomoAEscenario2D();
            }
        }
        else
        {
            m_iVentana = Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica(m_pBicho, CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_COTILLEO, m_pTransfer);
            m_bConVentanaDramatica = true;
        }
    }

    //------------------------------------------
    private void MiraPorPuerta()
    {
        // Same choice as for windows, made on the scene looked at through the door.
        if (Globals.g_pMundo.GetDescEscenario(m_pBicho.GetEscenarioAlQueMiroPorPuerta()).MirarConCamaraSubjetiva() == false)
        {
            m_pBicho.SetMirandoPorPuerta(m_pTransfer, true);
            Misc.GestionaCamaraAlAsomarAPuerta(m_pBicho, m_pTransfer);

            CSubInterfaz pMiSubInterfaz = Misc.GetSubInterfaz(m_pBicho);

            if (pMiSubInterfaz != null)
            {
                pMiSubInterfaz.NotificaMeAsomoAEscenario2D();
            }
        }
        else
        {
            m_iVentana = Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica(m_pBicho, CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_COTILLEO, m_pTransfer);
            m_bConVentanaDramatica = true;
        }
    }

    //------------------------------------------
    private void MiraPorEscala()
    {
        // As with windows and doors, a subjective scene uses the dramatic window.
        if (Globals.g_pMundo.GetDescEscenario(m_pBicho.GetEscenarioAlQueMiroPorEscala()).MirarConCamaraSubjetiva() == true)
        {
            m_iVentana = Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica(m_pBicho, CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_COTILLEO, m_pTransfer);
            m_bConVentanaDramatica = true;
        }
        else
        {
            m_pBicho.SetMirandoPorEscala(m_pTransfer, true);
            Misc.GestionaCamaraAlAsomarAEscala(m_pBicho, m_pTransfer);

            CSubInterfaz pMiSubInterfaz = Misc.GetSubInterfaz(m_pBicho);

            if (pMiSubInterfaz != null)
            {
                pMiSubInterfaz.NotificaMeAsomoAEscenario2D();
            }
        }
    }

    //------------------------------------------
    private void MiraPorAccesoEscala()
    {
        // Same choice as for ladders, using the scene looked at through the access and the access
        // camera call.
        if (Globals.g_pMundo.GetDescEscenario(m_pBicho.GetEscenarioAlQueMiroPorAccesoEscala()).MirarConCamaraSubjetiva() == true)
        {
            m_iVentana = Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica(m_pBicho, CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_COTILLEO, m_pTransfer);
            m_bConVentanaDramatica = true;
        }
        else
        {
            m_pBicho.SetMirandoPorAccesoEscala(m_pTransfer, true);
            Misc.GestionaCamaraAlAsomarAAccesoEscala(m_pBicho, m_pTransfer);

            CSubInterfaz pMiSubInterfaz = Misc.GetSubInterfaz(m_pBicho);

            if (pMiSubInterfaz != null)
            {
                pMiSubInterfaz.NotificaMeAsomoAEscenario2D();
            }
        }
    }

    //------------------------------------------
    private void CuelatePorVentana()
    {
        // Checks that the slip is possible. It then releases the window block and the dramatic
        // window, marks the scene change, takes the character off the window and clears both
        // sequences. The motor slip is started last, so nothing from the look remains when it
        // runs.
        if (Misc.CompruebaPuedeColarsePorVentana(m_pTransfer,m_pBicho)==true)
        {
            if (m_bVentanaBloqueada == true)
            {
                GetInfoVentana().DejoDeBloquearte();
                m_bVentanaBloqueada = false;
            }
            Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
            m_pBicho.SetEstoyCambiandoDeEscenario(true, m_pBicho.GetEscenarioAlQueMiroPorVentana());

            if (m_pBicho.CompruebaEstaMirandoPorVentana() == true)
            {
                m_pBicho.QuitaDeLaVentana();
            }

            m_bConVentanaDramatica = false;
            m_pComporUsuario.QuitaSecuenciaDummy();
            m_pComporUsuario.QuitaSecuencia();
            Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
            m_iEscenarioTransfer = m_pTransfer.m_nEscenario; // El escenario al que miro, no al que estoy actualmente.
            m_pBicho.GetMotor().CuelatePorVentana(m_pTransfer);

            // Tells the window about the character through message 76 before the state changes to
            // the slip.
            m_pTransfer.RecibeMensaje(76, m_pBicho);
            Misc.GetSubInterfaz(m_pBicho).NotificaDejoDeAsomarmeAEscenario2D();
            m_uEstado = TEstado.COLANDOSE_POR_VENTANA;
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    //------------------------------------------
    private void CuelatePorPuerta()
    {
        // Checks that passing through the door is possible, then releases any door block and the
        // dramatic window before the transfer starts.
        if (Misc.CompruebaPuedeColarsePorPuerta(m_pTransfer,m_pBicho)==true)
        {
            if (m_bPuertaBloqueada == true)
            {
                GetInfoPuerta().DejoDeBloquearte();
                m_bPuertaBloqueada = false;
            }

            Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);

            if (m_pBicho.CompruebaEstaMirandoPorPuerta() == true)
            {
                m_pBicho.QuitaDeLaPuerta();
            } 

            m_bConVentanaDramatica = false; 
            m_pComporUsuario.QuitaSecuencia();
            TInfoPuerta TInfo = (TInfoPuerta)m_pTransfer.GetInfoEspecial();
            // With door info present the transfer is done at once, either as diving for mode 2
            // when valid or as a direct transfer, and the action deactivates; the state below is
            // set only when the info is missing.
            if (TInfo != null)
            {
                if (TInfo.GetModoAlEntrar() == 2)
                {
                    // Diving happens only when ModoBucearValido returns non-null for the
                    // destination. If it returns null, no movement starts, but the action still
                    // deactivates below.
                    if (m_pBicho.GetMotor().ModoBucearValido(TInfo.GetPosDestino(),TInfo.GetEscenarioDestino())!=null)
                    {
                        m_pBicho.GetMotor().SetModoBucear(TInfo.GetPosDestino(), TInfo.GetEscenarioDestino(),0);
                        m_pComporUsuario.EmpiezaABucear();
                    }
                    
                }
                else
                {
                    // Every other entry mode moves the character straight to the destination
                    // sector, position and angle in one Transfer call.
                    m_pBicho.GetMotor().Transfer(TInfo.GetSectorDestino(), TInfo.GetPosDestino(), TInfo.GetAnguloDestino(), true, CBicho.TEstadoFisico.FST_NINGUNO);
                }
                Misc.GestionaCamaraAlTransferir(m_pBicho, m_pTransfer, true);
                IniciaDesactivacion();
            }

            Misc.GetSubInterfaz(m_pBicho).NotificaDejoDeAsomarmeAEscenario2D();

            if (TInfo == null)
            {
                m_uEstado = TEstado.COLANDOSE_POR_PUERTA;
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    //------------------------------------------
    private void CuelatePorEscala()
    {
        // A null target is ignored without deactivating. Otherwise the character is taken off the
        // ladder and moved to the climb point in the other scene's sector, facing the climb angle.
        if (m_pTransfer != null)
        {
            if (Misc.CompruebaPuedeColarsePorEscala(m_pTransfer, m_pBicho)==true)
            {
                Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);

                if (m_pBicho.CompruebaEstaMirandoPorEscala() == true)
                {
                    m_pBicho.QuitaDeLaEscala();
                }

                m_bConVentanaDramatica = false;
                m_pComporUsuario.QuitaSecuencia();
                // The current scene is stored before Transfer. The changing-scene flag is cleared
                // at the end of this method, since Run_ColandosePorEscala has no scene check.
                m_iEscenarioTransfer = m_pBicho.m_nEscenario;
                TInfoEscala TInfo = (TInfoEscala)m_pTransfer.GetInfoEspecial();
                m_pBicho.GetMotor().Transfer(TInfo.GetSectorSubidaOtroEscenario(), TInfo.GetPuntoSubida(), TInfo.GetAnguloSubida(), true, CBicho.TEstadoFisico.FST_NINGUNO);
                Misc.GestionaCamaraAlTransferir(m_pBicho, m_pTransfer, true);
                Misc.GetSubInterfaz(m_pBicho).NotificaDejoDeAsomarmeAEscenario2D();
                m_uEstado = TEstado.COLANDOSE_POR_ESCALA;
                m_pBicho.SetEstoyCambiandoDeEscenario(false, 0);
            }
            else
            {
                IniciaDesactivacion();
            }
        }

    }

    //------------------------------------------
    private void CuelatePorAccesoEscala()
    {
        if (m_pTransfer != null)
        {
            // A failed check plays the refusal effect and ends the action. A null target is
            // ignored.
            if (Misc.CompruebaPuedeColarsePorAccesoEscala(m_pTransfer, m_pBicho)==true)
            {
                Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
                m_pBicho.SetEstoyCambiandoDeEscenario(true, m_pBicho.GetEscenarioAlQueMiroPorAccesoEscala());

                if (m_pBicho.CompruebaEstaMirandoPorAccesoEscala()==true)
                {
                    m_pBicho.QuitaDelAccesoEscala();
                }

                m_bConVentanaDramatica = false;
                m_pComporUsuario.QuitaSecuenciaDummy();
                m_pComporUsuario.QuitaSecuencia();
                m_iEscenarioTransfer = m_pBicho.m_nEscenario;
                // The scene is recorded before the climb from the access starts, so
                // Run_ColandosePorAccesoEscala notices the first crossing.
                m_pBicho.GetMotor().EscalaDesdeAcceso(m_pTransfer, -1);
                Misc.GetSubInterfaz(m_pBicho).NotificaDejoDeAsomarmeAEscenario2D();
                m_uEstado = TEstado.COLANDOSE_POR_ACCESO_ESCALA;
            }
            else
            {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION); 
                IniciaDesactivacion();
            }
        }
    }

    //------------------------------------------
    private void DejaDeMirar(bool bGestionaCamara)
    {
        // A null target does nothing, and that includes keeping the current sequences. Otherwise
        // the type-specific undo runs first and both sequences are removed afterwards.
        if (m_pTransfer!=null)
        {
            switch (m_pTransfer.GetTipoBicho())
            {
                case TipoBicho.TPB_VENTANA: DejaDeMirarPorVentana(bGestionaCamara); break;
                case TipoBicho.TPB_PUERTA: DejaDeMirarPorPuerta(bGestionaCamara); break;
                case TipoBicho.TPB_ESCALA:
                case TipoBicho.TPB_ESCALA_ENROLLABLE:
                case TipoBicho.TPB_ESCALA_SABANA: DejaDeMirarPorEscala(bGestionaCamara); break;
                case TipoBicho.TPB_ACCESOESCALA: DejaDeMirarPorAccesoEscala(bGestionaCamara); break;
            }

            m_pComporUsuario.QuitaSecuencia();
            m_pComporUsuario.QuitaSecuenciaDummy();
        }
    }

    //------------------------------------------
    private void DejaDeMirarPorVentana(bool bGestionaCamara)
    {
        // Only undoes the window look when the character is registered at the window. The target
        // is forgotten and the character made movable again in every case.
        if (m_pBicho.CompruebaEstaMirandoPorVentana() == true)
        {
            TInfoVentana TInfo = (TInfoVentana)m_pTransfer.GetInfoEspecial();
            // Without the subjective view, the dummy is removed if the window uses one, the camera
            // is restored when asked for, and the sub-interface is told. With it, the dramatic
            // window handle is released.
            if (Globals.g_pMundo.GetDescEscenario(m_pBicho.GetEscenarioAlQueMiroPorVentana()).MirarConCamaraSubjetiva() == false)
            {
                if (TInfo.TieneQuePonerDummy() == true)
                {
                    Misc.QuitaDummyDeVentana(m_pBicho);
                }

                if (bGestionaCamara == true)
                {
                    Misc.GestionaCamaraAlDejarDeAsomarAVentana(m_pBicho, m_pTransfer);
                }

                CSubInterfaz pMiSubInterfaz = Misc.GetSubInterfaz(m_pBicho);

                if (pMiSubInterfaz != null)
                {
                    pMiSubInterfaz.NotificaDejoDeAsomarmeAEscenario2D();
                }
            }
            else
            {
                Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
            }

            m_bVentanaBloqueada = false;
            m_pBicho.QuitaDeLaVentana();
            m_bConVentanaDramatica = false;
            // The window block set in PonAsomandoseAVentana is released after the character leaves
            // the window.
            TInfo.DejoDeBloquearte();
        }

        m_pTransfer = null;

        m_pBicho.SetApartable(true);
    }

    //------------------------------------------
    private void DejaDeMirarPorPuerta(bool bGestionaCamara)
    {
        if (m_pBicho.CompruebaEstaMirandoPorPuerta() == true)
        {

            // Same two paths as for windows. In this method, being made movable again happens only
            // on the path without the subjective view.
            if (Globals.g_pMundo.GetDescEscenario(m_pBicho.GetEscenarioAlQueMiroPorPuerta()).MirarConCamaraSubjetiva() == false)
            {
                m_pBicho.SetApartable(true);
                if (bGestionaCamara == true)
                {
                    Misc.GestionaCamaraAlDejarDeAsomarAPuerta(m_pBicho, m_pTransfer);
                }

                CSubInterfaz pMiSubInterfaz = Misc.GetSubInterfaz(m_pBicho);

                if (pMiSubInterfaz != null)
                {
                    pMiSubInterfaz.NotificaDejoDeAsomarmeAEscenario2D();
                }
            }
            else
            {
                Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
            }

            // The door block is released only when m_bPuertaBloqueada says it was taken.
            m_pBicho.QuitaDeLaPuerta();
            m_bConVentanaDramatica = false;
            if (m_bPuertaBloqueada == true)
            {
                TInfoPuerta TInfo = (TInfoPuerta)m_pTransfer.GetInfoEspecial();
                TInfo.DejoDeBloquearte();
            }
            
        }

        m_pTransfer = null;
        m_bPuertaBloqueada = false;

    }

    //------------------------------------------
    private void DejaDeMirarPorEscala(bool bGestionaCamara)
    {
        // Same two paths as for windows, without dummy or block handling. The flag, the movable
        // state and the target are reset even when the character was not at the ladder.
        if (m_pBicho.CompruebaEstaMirandoPorEscala() == true)
        {
            if (Globals.g_pMundo.GetDescEscenario(m_pBicho.GetEscenarioAlQueMiroPorEscala()).MirarConCamaraSubjetiva() == false)
            {
                if (bGestionaCamara == true)
                {
                    Misc.GestionaCamaraAlDejarDeAsomarAEscala(m_pBicho, m_pTransfer);
                }

                CSubInterfaz pMiSubInterfaz = Misc.GetSubInterfaz(m_pBicho);

                if (pMiSubInterfaz != null)
                {
                    pMiSubInterfaz.NotificaDejoDeAsomarmeAEscenario2D();
                }
            }
            else
            {
                Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
            }
            m_pBicho.QuitaDeLaEscala();
        }

        m_bConVentanaDramatica = false;
        m_pBicho.SetApartable(true);
        m_pTransfer = null;
    }

    //------------------------------------------
    private void DejaDeMirarPorAccesoEscala(bool bGestionaCamara)
    {
        // Same pattern as the ladder undo, using the access camera call and QuitaDelAccesoEscala.
        if (m_pBicho.CompruebaEstaMirandoPorAccesoEscala() == true)
        {
            if (Globals.g_pMundo.GetDescEscenario(m_pBicho.GetEscenarioAlQueMiroPorAccesoEscala()).MirarConCamaraSubjetiva() == false)
            {
                if (bGestionaCamara == true)
                {
                    Misc.GestionaCamaraAlDejarDeAsomarAAccesoEscala(m_pBicho, m_pTransfer);
                }

                CSubInterfaz pMiSubInterfaz = Misc.GetSubInterfaz(m_pBicho);

                if (pMiSubInterfaz != null)
                {
                    pMiSubInterfaz.NotificaDejoDeAsomarmeAEscenario2D();
                }
            }
            else
            {
                Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
            }

            m_pBicho.QuitaDelAccesoEscala();
        }

        m_pTransfer = null;
        m_bConVentanaDramatica = false;
        m_pBicho.SetApartable(true);
    }

    //------------------------------------------
    private TInfoVentana GetInfoVentana() {
        // Casts with no type check. Callers must hold a non-null target of the matching type, and
        // this one is used only on window paths.
        return (TInfoVentana)m_pTransfer.GetInfoEspecial();
    }

    //------------------------------------------
    private TInfoPuerta GetInfoPuerta()
    {
        // Same precondition: the target must be a non-null door. It is called only when
        // m_bPuertaBloqueada is set.
        return (TInfoPuerta)m_pTransfer.GetInfoEspecial();
    }

    //------------------------------------------
    private TInfoEscala GetInfoEscala()
    {
        return (TInfoEscala)m_pTransfer.GetInfoEspecial();
    }

    //------------------------------------------
    private TInfoAccesoEscala GetInfoAccesoEscala()
    {
        return (TInfoAccesoEscala)m_pTransfer.GetInfoEspecial();
    }

    //------------------------------------------
    private uint GetSecuenciaMirar()
    {
        // uint.MaxValue stands for no target or a type with no case. Run_EsperandoAnimacion then
        // queries the sequence state with that id.
        uint IdAnimMirar = uint.MaxValue;

        if (m_pTransfer != null)
        {
            switch (m_pTransfer.GetTipoBicho())
            {
                case TipoBicho.TPB_VENTANA: IdAnimMirar = 336u; break;
                case TipoBicho.TPB_PUERTA: IdAnimMirar = 646u; break;
                case TipoBicho.TPB_ESCALA:
                case TipoBicho.TPB_ESCALA_ENROLLABLE:
                case TipoBicho.TPB_ESCALA_SABANA: IdAnimMirar = 221u; break;
                case TipoBicho.TPB_ACCESOESCALA: IdAnimMirar = 222u; break;
            }
        }

        return IdAnimMirar;
    }

    //------------------------------------------
    private void BorraVars()
    {
        // Resets the per-run state and sets the two handles to -1. The jump permissions and
        // m_bQuieroSaltarConImpulso are left alone, and Init sets the permissions right after.
        m_pTransfer = null;
        m_uEstado = TEstado.INACTIVA;
        m_GiroInicialVentana.SetZero();
        m_InclinacionInicialVentana.SetZero();
        m_iEscenarioTransfer = -1;
        m_bVentanaBloqueada = false;
        m_bPuertaBloqueada = false;
        m_bConVentanaDramatica = false;
        m_bHayQueCambiarDePostura = false;
        m_iVentana = -1;
    }

    //------------------------------------------
    private void LiberaVars()
    {
    }
}
