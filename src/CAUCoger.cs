/// <summary>
/// Runs the pick-up user action as a per-frame state machine for the controlled bicho. An order
/// enters through RecibeOrdenUsuario and GestionaOrdenCogerBicho, which stores the target and
/// either walks to it (YENDO_A_COGER) or, when leaning out of a window, asks the world to roll up a
/// ladder or unhook a hook and waits for its completion message (ESPERANDO_MENSAJE). Run then
/// dispatches on m_uEstado: after arrival the character may turn to face the target, wall ladders
/// and hooks may need a world operation first, and Pri_CogeBicho launches the animation that
/// Run_Cogiendo watches until the item goes into the inventory or a chichinabo is credited.
/// PuedoTerminarOperacion is rechecked at nearly every step, and every exit goes through
/// IniciaDesactivacion, which finishes an interrupted pickup when it is still possible and resets
/// the per-order fields. Serialise stores all of those fields so a save can resume mid-action.
/// </summary>
public class CAUCoger : CAcUsuario
{
    /// <summary>
    /// Tolerance passed to Misc.CompruebaEstaEncaradoABicho on arrival; when the facing check
    /// passes within it, the ENCARANDO_A_BICHO turn is skipped entirely.
    /// </summary>
    public const float MARGEN_ERROR = 2f;

    /// <summary>
    /// Current step of the action; INACTIVA is the only value for which CompruebaEstasActiva
    /// returns false, and Run does nothing in it.
    /// </summary>
    private CAUCoger.TEstado m_uEstado;

    /// <summary>
    /// Frame budget for COGIENDO_BICHO: Pri_CogeBicho sets it to the sequence length, or leaves it
    /// at 1 when there is no sequence, and Run_Cogiendo counts it down to end the action.
    /// </summary>
    private int m_iNumFramesCoger;

    /// <summary>
    /// Marks that Pri_CogeBicho started a sequence, so a new order removes it with QuitaSecuencia
    /// before starting over.
    /// </summary>
    private bool m_bSecuenciaLanzada;

    /// <summary>
    /// Set by RecibeMensaje when the ladder operation finishes; Run_Esperando polls it, and
    /// IniciaDesactivacion sends message 66 to the ladder only while it is still false.
    /// </summary>
    private bool m_bRecibidoMensajeEscala;

    /// <summary>
    /// Hook counterpart of m_bRecibidoMensajeEscala: polled by Run_Esperando, and while false
    /// IniciaDesactivacion sends message 73 to the hook.
    /// </summary>
    private bool m_bRecibidoMensajeGancho;

    /// <summary>
    /// True once the target was handed over to the inventory or credited; it makes
    /// PuedoTerminarOperacion succeed even after the target has moved, and stops
    /// IniciaDesactivacion from handing it over a second time.
    /// </summary>
    private bool m_bCogido;

    /// <summary>
    /// Target of the current order; null whenever the action is inactive, and every Run_ step
    /// dereferences it, so they rely on the state only leaving INACTIVA with a target set.
    /// </summary>
    private CBicho m_pBichoACoger;

    /// <summary>
    /// Published to allies through RellenaInfoAliado; Run_YendoACoger compares the ally info built
    /// from it against the target's cogible flags before picking up.
    /// </summary>
    private CFlags m_FlagsPuedoCoger = new CFlags();

    public CAUCoger()
    {
    }

    /// <summary>
    /// Releases only when the base reports a successful init; LiberaVars currently holds nothing.
    /// </summary>
    public override void End()
    {
        if (base.IsOk())
        {
            this.LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Fields are cleared before the base init so they are defined even if it fails; the
    /// can-pick-up flags are set only on a 0 base result, and the returned code follows IsOk rather
    /// than that result.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        this.BorraVars();
        if (base.Init(pMsb) == 0)
        {
            this.m_FlagsPuedoCoger.Set(983038u);
        }
        if (!base.IsOk())
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Adds nothing to the base attachment.
    /// </summary>
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }

    /// <summary>
    /// Base Run goes first each frame, then only the handler for the current state runs; INACTIVA
    /// has no case and does nothing.
    /// </summary>
    public override void Run()
    {
        base.Run();
        switch (this.m_uEstado)
        {
            case CAUCoger.TEstado.YENDO_A_COGER:
                this.Run_YendoACoger();
                break;
            case CAUCoger.TEstado.COGIENDO_BICHO:
                this.Run_Cogiendo();
                break;
            case CAUCoger.TEstado.FRENANDO:
                this.Run_Frenando();
                break;
            case CAUCoger.TEstado.ENCARANDO_A_BICHO:
                this.Run_EncarandoABicho();
                break;
            case CAUCoger.TEstado.ESPERANDO_MENSAJE:
                this.Run_Esperando();
                break;
        }
    }

    /// <summary>
    /// Returns true for the three verbs handled here even when the order changes nothing, and false
    /// for any other verb so it can be handled elsewhere.
    /// </summary>
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool result = true;
        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_COGE_BICHO:
                this.GestionaOrdenCogerBicho(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_COGE_CHICHINABO_DE_INVENTARIO:
                this.GestionaOrdenCogerChichinaboDeInventario(pOrdenUsuario);
                break;
            // Stopping only matters while walking to the target; in any other state the order is
            // accepted and ignored.
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                if (this.m_uEstado == CAUCoger.TEstado.YENDO_A_COGER)
                {
                    // In the normal logical state the character brakes and Run_Frenando waits for
                    // the stop; in any other logical state the action ends at once without
                    // braking.
                    if (this.m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
                    {
                        this.m_uEstado = CAUCoger.TEstado.FRENANDO;
                        this.m_pComporUsuario.Frena();
                    }
                    else
                    {
                        this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    }
                }
                break;
            default:
                result = false;
                break;
        }
        return result;
    }

    /// <summary>
    /// Only records the two completion messages that Run_Esperando waits for; the returned value is
    /// whatever the base reports, because the local result never becomes true.
    /// </summary>
    public override bool RecibeMensaje(int iMensaje, object objParam)
    {
        bool result = false;
        switch ((TMensaje)iMensaje)
        {
            case TMensaje.MSG_FIN_OPERACION_ESCALA_DESPLEGABLE:
                this.m_bRecibidoMensajeEscala = true;
                break;
            case TMensaje.MSG_FIN_OPERACION_GANCHO:
                this.m_bRecibidoMensajeGancho = true;
                break;
        }
        return result || base.RecibeMensaje(iMensaje, objParam);
    }

    /// <summary>
    /// Activation is handled exactly like a later order, so the first order also goes through
    /// GestionaOrdenCogerBicho's reset.
    /// </summary>
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        this.RecibeOrdenUsuario(pOrdenUsuario);
    }

    /// <summary>
    /// Single exit path of the action: it frees the character to be pushed aside, stops movement
    /// and any sequence, completes a pickup cut short mid-way, then resets every per-order field.
    /// </summary>
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        this.m_pBicho.SetApartable(true);
        this.m_pComporUsuario.Para();
        this.m_pComporUsuario.QuitaSecuencia();
        this.m_bSecuenciaLanzada = false;
        // Finishing early applies only when the target is not yet taken, the action was animating
        // or waiting on a ladder or hook, and the pickup is still valid; for example, cancelling
        // in ESPERANDO_MENSAJE on a deployed wall ladder sends it message 66 and still puts it in
        // the inventory.
        if (!this.m_bCogido && this.m_pBichoACoger != null && (this.m_uEstado == CAUCoger.TEstado.COGIENDO_BICHO || this.m_uEstado == CAUCoger.TEstado.ESPERANDO_MENSAJE) && this.PuedoTerminarOperacion())
        {
            // Picks frames by posture: 333 while diving, 330 in the normal logical state, and 331
            // for any other logical state, the same ids Pri_CogeBicho uses for its sequences.
            uint nActionId = (this.m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_BUCEANDO) ? ((this.m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL) ? 331u : 330u) : 333u;
            this.m_pComporUsuario.ActivaFramesRepresentativos(nActionId);
            // Both ladder kinds get message 66 and a hook gets message 73, each only when its
            // completion message has not arrived, so the object is told to end its own operation
            // before it is taken.
            if (this.m_pBichoACoger.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE && !this.m_bRecibidoMensajeEscala)
            {
                this.m_pBichoACoger.RecibeMensaje(66, null);
            }
            if (this.m_pBichoACoger.GetTipoBicho() == TipoBicho.TPB_ESCALA_SABANA && !this.m_bRecibidoMensajeEscala)
            {
                this.m_pBichoACoger.RecibeMensaje(66, null);
            }
            else if (this.m_pBichoACoger.GetTipoBicho() == TipoBicho.TPB_GANCHO && !this.m_bRecibidoMensajeGancho)
            {
                this.m_pBichoACoger.RecibeMensaje(73, null);
            }
            // A chichinabo is credited and removed from the world instead of being stored.
            if (this.m_pBichoACoger.GetTipoBicho() == TipoBicho.TPB_CHICHINABO)
            {
                this.Pri_GestionaChichinabo(this.m_pBichoACoger);
            }
            else
            {
                this.Pri_MeteBichoEnInventario();
            }
        }
        // This reset runs whether or not the early completion above happened, and
        // ActivaIniciativaPropia(false) undoes the true set when the order was accepted.
        this.m_pBichoACoger = null;
        this.m_uEstado = CAUCoger.TEstado.INACTIVA;
        this.m_bCogido = false;
        this.m_bRecibidoMensajeEscala = false;
        this.m_bRecibidoMensajeGancho = false;
        this.m_iNumFramesCoger = 0;
        this.m_pComporUsuario.ActivaIniciativaPropia(false);
    }

    public override bool CompruebaEstasActiva()
    {
        return this.m_uEstado != CAUCoger.TEstado.INACTIVA;
    }

    /// <summary>
    /// The action never refuses deactivation; IniciaDesactivacion handles any cleanup needed
    /// mid-pickup.
    /// </summary>
    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_COGER;
    }

    /// <summary>
    /// Adds flag 8 to what this ally can do and copies in the can-pick-up flags set by Init.
    /// </summary>
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);
        pInfoAliado.FlagsPuedo.Set(8u);
        pInfoAliado.FlagsPuedeCoger.Set(this.m_FlagsPuedoCoger.GetVal());
    }

    /// <summary>
    /// When reading, fields are cleared first so a failed base read leaves a clean inactive state;
    /// the read and write order of the fields below must stay identical.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            this.BorraVars();
        }
        base.Serialise(_pRW);
        if (this.IsOk())
        {
            // The state is saved as a byte, so its numeric values in TEstado are part of the save
            // format.
            this.m_uEstado = (CAUCoger.TEstado)_pRW.savType((byte)this.m_uEstado);
            this.m_iNumFramesCoger = _pRW.savType(this.m_iNumFramesCoger);
            this.m_bSecuenciaLanzada = _pRW.savType(this.m_bSecuenciaLanzada);
            this.m_FlagsPuedoCoger.Serialise(_pRW);
            this.m_bRecibidoMensajeEscala = _pRW.savType(this.m_bRecibidoMensajeEscala);
            this.m_bRecibidoMensajeGancho = _pRW.savType(this.m_bRecibidoMensajeGancho);
            this.m_bCogido = _pRW.savType(this.m_bCogido);
            // The target is saved as a pointer reference through savPtr, so it is restored to the
            // same bicho rather than stored by value.
            this.m_pBichoACoger = _pRW.savPtr(this.m_pBichoACoger);
        }
        return 0;
    }

    /// <summary>
    /// Waits for the walk to finish; while movement is still running neither case matches and
    /// nothing happens this frame, and STE_FALLADO ends the action.
    /// </summary>
    private void Run_YendoACoger()
    {
        CGestorMovimiento.TEstadoEjec estadoMovimiento = this.m_pComporUsuario.GetEstadoMovimiento();
        if (this.PuedoTerminarOperacion())
        {
            switch (estadoMovimiento)
            {
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    {
                        this.m_pComporUsuario.Para();
                        TInfoAliado infoAliado = this.m_pBicho.GetInfoAliado();
                        CFlags flagsCogible = this.m_pBichoACoger.GetFlagsCogible();
                        // The ally may pick this target only if at least one of its can-pick-up
                        // bits overlaps the target's cogible bits; with no overlap the action ends
                        // after the walk.
                        if (!infoAliado.FlagsPuedeCoger.IsAnySet(flagsCogible.GetVal()))
                        {
                            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                        }
                        else
                        {
                            // Kept unpushable from here on so the character stays in place during
                            // the pickup; IniciaDesactivacion sets it back to true.
                            this.m_pBicho.SetApartable(false);
                            if (Misc.CompruebaEstaEncaradoABicho(this.m_pBicho, this.m_pBichoACoger, MARGEN_ERROR))
                            {
                                if (this.m_pBichoACoger.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE || this.m_pBichoACoger.GetTipoBicho() == TipoBicho.TPB_ESCALA_SABANA)
                                {
                                    TInfoEscala tInfoEscala = (TInfoEscala)this.m_pBichoACoger.GetInfoEspecial();
                                    // A ladder with no special info or with someone on it cannot
                                    // be taken, so the action ends.
                                    if (tInfoEscala != null && !tInfoEscala.HayAlguienEnLaEscala())
                                    {
                                        // A deployed ladder must first be rolled up by the world;
                                        // the action then waits for
                                        // MSG_FIN_OPERACION_ESCALA_DESPLEGABLE, while an already
                                        // rolled ladder is picked up directly.
                                        if (tInfoEscala.EstaDesplegada())
                                        {
                                            Globals.g_pMundo.EnrollarEscalaDePared(this.m_pBichoACoger, this.m_pBicho);
                                            this.m_uEstado = CAUCoger.TEstado.ESPERANDO_MENSAJE;
                                        }
                                        else
                                        {
                                            this.Pri_CogeBicho();
                                        }
                                    }
                                    else
                                    {
                                        this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                                    }
                                }
                                else if (this.m_pBichoACoger.GetTipoBicho() == TipoBicho.TPB_GANCHO)
                                {
                                    TInfoGancho tInfoGancho = (TInfoGancho)this.m_pBichoACoger.GetInfoEspecial();
                                    // Same rule for hooks: missing info or someone on it ends the
                                    // action, a hung hook is first taken down by the world and its
                                    // completion message awaited.
                                    if (tInfoGancho != null && !tInfoGancho.HayAlguienEnElGancho())
                                    {
                                        if (tInfoGancho.EstaColgado())
                                        {
                                            Globals.g_pMundo.DescualgaGanchoDePared(this.m_pBichoACoger, this.m_pBicho);
                                            this.m_uEstado = CAUCoger.TEstado.ESPERANDO_MENSAJE;
                                        }
                                        else
                                        {
                                            this.Pri_CogeBicho();
                                        }
                                    }
                                    else
                                    {
                                        this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                                    }
                                }
                                else
                                {
                                    this.Pri_CogeBicho();
                                }
                            }
                            else
                            {
                                // Not facing the target within MARGEN_ERROR, so the character
                                // turns to its position and Run_EncarandoABicho resumes the same
                                // checks once the turn completes.
                                this.m_pComporUsuario.EncaraHaciaPosicion(this.m_pBichoACoger.GetpDescPos());
                                this.m_uEstado = CAUCoger.TEstado.ENCARANDO_A_BICHO;
                            }
                        }
                    }
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    break;
            }
        }
        else
        {
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    /// <summary>
    /// Runs every frame of the pickup animation; the handover happens on the frame the sequence
    /// reaches its time mark, and the action ends once the frame budget is used up.
    /// </summary>
    private void Run_Cogiendo()
    {
        if (this.PuedoTerminarOperacion())
        {
            // GetNumSec recomputes the sequence id from the current posture, so the time mark
            // checked is the one of the sequence matching how the character stands now.
            if (!this.m_bCogido && this.m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(this.GetNumSec(), null))
            {
                if (this.m_pBichoACoger.GetTipoBicho() == TipoBicho.TPB_CHICHINABO)
                {
                    this.Pri_GestionaChichinabo(this.m_pBichoACoger);
                }
                else
                {
                    this.Pri_MeteBichoEnInventario();
                }
                // Marked taken after the handover so later frames skip it and
                // PuedoTerminarOperacion keeps succeeding even though the target is now in the
                // inventory or gone.
                this.m_bCogido = true;
                this.m_iNumFramesCoger--;
            }
            else if (this.m_iNumFramesCoger <= 0)
            {
                this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
            else
            {
                this.m_iNumFramesCoger--;
            }
        }
        else
        {
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    /// <summary>
    /// Reached after V_DEJA_DE_IR while walking. It waits for the brake to complete or fail
    /// before deactivating.
    /// </summary>
    private void Run_Frenando()
    {
        if (this.m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || this.m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
        {
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    /// <summary>
    /// Continues after the turn ordered by Run_YendoACoger; only STE_CUMPLIDO advances, and any
    /// other movement status leaves the state for the next frame.
    /// </summary>
    private void Run_EncarandoABicho()
    {
        if (this.PuedoTerminarOperacion())
        {
            if (this.m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
            {
                // Same ladder, hook and plain-object handling as the facing branch of
                // Run_YendoACoger, now that the character faces the target.
                if (this.m_pBichoACoger.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE || this.m_pBichoACoger.GetTipoBicho() == TipoBicho.TPB_ESCALA_SABANA)
                {
                    TInfoEscala tInfoEscala = (TInfoEscala)this.m_pBichoACoger.GetInfoEspecial();
                    if (tInfoEscala != null && !tInfoEscala.HayAlguienEnLaEscala())
                    {
                        if (tInfoEscala.EstaDesplegada())
                        {
                            Globals.g_pMundo.EnrollarEscalaDePared(this.m_pBichoACoger, this.m_pBicho);
                            this.m_uEstado = CAUCoger.TEstado.ESPERANDO_MENSAJE;
                        }
                        else
                        {
                            this.Pri_CogeBicho();
                        }
                    }
                    else
                    {
                        this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    }
                }
                else if (this.m_pBichoACoger.GetTipoBicho() == TipoBicho.TPB_GANCHO)
                {
                    TInfoGancho tInfoGancho = (TInfoGancho)this.m_pBichoACoger.GetInfoEspecial();
                    if (tInfoGancho != null && !tInfoGancho.HayAlguienEnElGancho())
                    {
                        if (tInfoGancho.EstaColgado())
                        {
                            Globals.g_pMundo.DescualgaGanchoDePared(this.m_pBichoACoger, this.m_pBicho);
                            this.m_uEstado = CAUCoger.TEstado.ESPERANDO_MENSAJE;
                        }
                        else
                        {
                            this.Pri_CogeBicho();
                        }
                    }
                    else
                    {
                        this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    }
                }
                else
                {
                    this.Pri_CogeBicho();
                }
            }
        }
        else
        {
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    /// <summary>
    /// Polls the flags set by RecibeMensaje; once the world reports the ladder or hook operation
    /// done, the pickup animation starts, and Pri_CogeBicho moves the state on.
    /// </summary>
    private void Run_Esperando()
    {
        if (this.m_bRecibidoMensajeEscala)
        {
            this.Pri_CogeBicho();
        }
        if (this.m_bRecibidoMensajeGancho)
        {
            this.Pri_CogeBicho();
        }
    }

    /// <summary>
    /// An order without a target is ignored, and repeating the order for the target already being
    /// animated is ignored so the pickup is not restarted.
    /// </summary>
    private void GestionaOrdenCogerBicho(TOrdenUsuario pOrdenUsuario)
    {
        if (pOrdenUsuario.u.pBicho == null)
        {
            return;
        }
        if (this.m_uEstado != CAUCoger.TEstado.COGIENDO_BICHO || pOrdenUsuario.u.pBicho != this.m_pBichoACoger)
        {
            // Any other order first drops the previous target and its flags and removes a running
            // sequence, so switching targets mid-action starts from a clean state.
            this.m_pBichoACoger = null;
            this.m_uEstado = CAUCoger.TEstado.INACTIVA;
            this.m_bCogido = false;
            this.m_bRecibidoMensajeEscala = false;
            this.m_bRecibidoMensajeGancho = false;
            this.m_iNumFramesCoger = 0;
            if (this.m_bSecuenciaLanzada)
            {
                this.m_pComporUsuario.QuitaSecuencia();
                this.m_bSecuenciaLanzada = false;
            }
            this.m_pComporUsuario.ActivaIniciativaPropia(true);
            // Running is requested only for the CORRE mode; any other mode walks.
            bool correr = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
            if (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE)
            {
                correr = true;
            }
            this.m_pBichoACoger = pOrdenUsuario.u.pBicho;
            // PuedoTerminarOperacion reads m_pBichoACoger, so it can only be checked after the new
            // target is stored.
            if (this.PuedoTerminarOperacion())
            {
                // When leaning out of a window the character does not walk; only ladders and hooks
                // are handled from here, and any other target type returns without changing state.
                if (this.m_pBicho.GetBichoVentanaAsomado() != null)
                {
                    TipoBicho tipoBicho = this.m_pBichoACoger.GetTipoBicho();
                    if (tipoBicho != TipoBicho.TPB_ESCALA_ENROLLABLE)
                    {
                        if (tipoBicho != TipoBicho.TPB_ESCALA_SABANA)
                        {
                            if (tipoBicho == TipoBicho.TPB_GANCHO)
                            {
                                TInfoGancho tInfoGancho = (TInfoGancho)this.m_pBichoACoger.GetInfoEspecial();
                                bool desactivarGancho = true;
                                // A free hook hung at a window is taken down through the window's
                                // sibling bicho; a 0 result from DescuelgaGanchoDeVentana means
                                // the operation started and the action waits for its message.
                                if (tInfoGancho != null && !tInfoGancho.HayAlguienEnElGancho() && tInfoGancho.EstaColgadoAVentana())
                                {
                                    TInfoVentana tInfoVentana = (TInfoVentana)this.m_pBicho.GetBichoVentanaAsomado().GetInfoEspecial();
                                    if (tInfoVentana != null)
                                    {
                                        CBicho hermano = tInfoVentana.GetHermano();
                                        if (hermano != null && Globals.g_pMundo.DescuelgaGanchoDeVentana(this.m_pBicho, hermano, this.m_pBichoACoger) == 0)
                                        {
                                            this.m_uEstado = CAUCoger.TEstado.ESPERANDO_MENSAJE;
                                            desactivarGancho = false;
                                        }
                                    }
                                }
                                if (desactivarGancho)
                                {
                                    this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                                    return;
                                }
                                return;
                            }
                            return;
                        }
                        // Both ladder kinds use the same window path: a free deployed ladder is
                        // rolled up through the window, and a 0 result from
                        // EnrollarEscalaDeVentana puts the action into waiting, otherwise it ends.
                        TInfoEscala tInfoEscala = (TInfoEscala)this.m_pBichoACoger.GetInfoEspecial();
                        bool desactivar = true;
                        if (tInfoEscala != null && !tInfoEscala.HayAlguienEnLaEscala() && tInfoEscala.EstaDesplegada() && Globals.g_pMundo.EnrollarEscalaDeVentana(this.m_pBicho, this.m_pBicho.GetBichoVentanaAsomado(), this.m_pBichoACoger) == 0)
                        {
                            this.m_uEstado = CAUCoger.TEstado.ESPERANDO_MENSAJE;
                            desactivar = false;
                        }
                        if (desactivar)
                        {
                            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                        }
                    }
                    else
                    {
                        TInfoEscala tInfoEscala2 = (TInfoEscala)this.m_pBichoACoger.GetInfoEspecial();
                        bool desactivar = true;
                        if (tInfoEscala2 != null && !tInfoEscala2.HayAlguienEnLaEscala() && tInfoEscala2.EstaDesplegada() && Globals.g_pMundo.EnrollarEscalaDeVentana(this.m_pBicho, this.m_pBicho.GetBichoVentanaAsomado(), this.m_pBichoACoger) == 0)
                        {
                            this.m_uEstado = CAUCoger.TEstado.ESPERANDO_MENSAJE;
                            desactivar = false;
                        }
                        if (desactivar)
                        {
                            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                        }
                    }
                }
                else
                {
                    // Normal case: walk to the target in the logical state best suited for moving,
                    // using the pick-up use type; a 0 result starts the walk with an affirmation
                    // sound, anything else ends the action with a negation sound.
                    CGestorEstadosLogicos.TEstadoLogico estadoLogicoMasAdecuadoParaMoverse = this.m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
                    if (this.m_pComporUsuario.VeteABicho(this.m_pBichoACoger, correr, estadoLogicoMasAdecuadoParaMoverse, TTipoUso.USO_COGER) == 0)
                    {
                        this.m_uEstado = CAUCoger.TEstado.YENDO_A_COGER;
                        base.PonerEfectoAfirmacion(this.m_pBicho, TTiposSonidos.TS_EMPEZAR);
                    }
                    else
                    {
                        this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                        base.PonerEfectoNegacion(this.m_pBicho, TTiposSonidos.TS_NEGACION);
                    }
                }
            }
            else
            {
                this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
    }

    /// <summary>
    /// Takes a chichinabo out of the container it sits in without placing it in the world and
    /// credits it at once; the action state is not touched, and a target outside any container is
    /// ignored.
    /// </summary>
    private void GestionaOrdenCogerChichinaboDeInventario(TOrdenUsuario pOrdenUsuario)
    {
        CBicho pBicho = pOrdenUsuario.u.pBicho;
        if (pBicho != null && pBicho.GetBichoContenedorEnElQueEsta() != null)
        {
            pBicho.GetBichoContenedorEnElQueEsta().SacaDeInventarioSinInsertarEnMundo(pBicho);
            this.Pri_GestionaChichinabo(pBicho);
        }
    }

    /// <summary>
    /// Starts the pickup animation: it notifies the target, chooses a sequence by posture and the
    /// target's cogible bit 8, and uses the sequence length as the frame budget for Run_Cogiendo.
    /// </summary>
    private void Pri_CogeBicho()
    {
        if (this.PuedoTerminarOperacion())
        {
            this.Pri_MandaMensajeCoger();
            this.m_iNumFramesCoger = 1;
            bool bEsAgachableObjeto = this.m_pBichoACoger.GetFlagsCogible().IsSet(8u);
            // uint.MaxValue marks that no sequence is played; diving uses 333, the normal state
            // 330 or 332 when bit 8 is set, crouching 331 or none when bit 8 is set, and any other
            // logical state none.
            uint numSec = 4294967295u;
            if (this.m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
            {
                numSec = 333u;
            }
            else
            {
                switch (this.m_pBicho.GetGEL().GetEstadoLogico())
                {
                    case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
                        numSec = ((!bEsAgachableObjeto) ? 330u : 332u);
                        break;
                    case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
                        numSec = ((!bEsAgachableObjeto) ? 331u : 4294967295u);
                        break;
                }
            }
            // Without a sequence the budget stays at 1, which sends the pickup down the immediate
            // path below.
            if (numSec != 4294967295u)
            {
                this.m_iNumFramesCoger = this.m_pComporUsuario.GetNumFramesSecuencia(numSec);
                this.m_pComporUsuario.PonSecuencia(numSec);
            }
            // A budget of 1 means there is nothing to wait for, so the handover happens now; for
            // example, crouching toward a target with bit 8 set picks no sequence and completes
            // here.
            if (this.m_iNumFramesCoger == 1)
            {
                if (this.m_pBichoACoger.GetTipoBicho() == TipoBicho.TPB_CHICHINABO)
                {
                    this.Pri_GestionaChichinabo(this.m_pBichoACoger);
                }
                else if (this.m_pBichoACoger.GetTipoBicho() != TipoBicho.TPB_BREADCRUMB)
                {
                    this.Pri_MeteBichoEnInventario();
                }
                this.m_bCogido = true;
                this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
            this.m_bSecuenciaLanzada = true;
            this.m_uEstado = CAUCoger.TEstado.COGIENDO_BICHO;
        }
        else
        {
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    /// <summary>
    /// Reports the pickup to the world's Intendencia first, then stores the target in one of three
    /// ways: an unworn ice suit is put on, a picker for which GetContenedor returns null only
    /// handles a backpack, and every other case goes into the normal inventory logic.
    /// </summary>
    private void Pri_MeteBichoEnInventario()
    {
        if (this.PuedoTerminarOperacion())
        {
            Globals.g_pMundo.GetIntendencia().EVI_BichoCogido(this.m_pBichoACoger, this.m_pBicho);
            // An unworn ice suit is not stored: it becomes the worn suit, stops being drawn and is
            // sentenced in the world.
            if (this.CompruebaEsTrajeDeHieloYNoLoLlevoPuesto(this.m_pBichoACoger))
            {
                this.m_pBichoACoger.SacaExplicacionBichoSiTipoNoExplicado(false);
                this.m_pBichoACoger.SetPintable(false);
                this.m_pComporUsuario.SetTraje(this.m_pBichoACoger);
                Globals.g_pMundo.SentenciaBicho(this.m_pBichoACoger);
            }
            else if (this.m_pBicho.GetContenedor() == null)
            {
                TipoBicho tipoBicho = this.m_pBichoACoger.GetTipoBicho();
                // A backpack is used only when the picker has no inventory yet: one is created,
                // the backpack's contents move into it, and the backpack leaves the world lists if
                // nothing stays behind.
                if (tipoBicho == TipoBicho.TPB_MOCHILA)
                {
                    if (!this.m_pBicho.TengoInventario())
                    {
                        this.m_pBicho.CreateInventario();
                        this.m_pBichoACoger.TransfiereTodoLoQuePuedasAOtroInventario(this.m_pBicho);
                        if (this.m_pBichoACoger.GetNumBichosContenidos() == 0u)
                        {
                            Globals.g_pMundo.SacaBichoDeListas(this.m_pBichoACoger, 511u, true);
                            this.m_pBichoACoger.SetPintable(false);
                        }
                    }
                }
            }
            else
            {
                this.m_pBichoACoger.SacaExplicacionBichoSiTipoNoExplicado(false);
                TipoBicho tipoBicho = this.m_pBichoACoger.GetTipoBicho();
                // An activated bomb gets message 125 before it is stored.
                if (tipoBicho == TipoBicho.TPB_BOMBA_ACT || tipoBicho == TipoBicho.TPB_BOMBA_RELOJ)
                {
                    TBombaInfo tBombaInfo = (TBombaInfo)this.m_pBichoACoger.GetInfoEspecial();
                    if (tBombaInfo != null && tBombaInfo.GetActivada())
                    {
                        this.m_pBichoACoger.RecibeMensaje(125, null);
                    }
                }
                bool insertarNuevo = false;
                bool fusionar = false;
                // insertarNuevo means insert as a new item. fusionar means merge into the matching stack. When
                // the match fails the fusable check, neither is set and nothing happens.
                if (Misc.EsDeTipoFusionable(this.m_pBichoACoger))
                {
                    CBicho bichoEnInventarioFusionableConBicho = this.m_pBicho.GetBichoEnInventarioFusionableConBicho(this.m_pBichoACoger);
                    if (bichoEnInventarioFusionableConBicho != null)
                    {
                        if (Misc.BichoEsFusionableConBicho(bichoEnInventarioFusionableConBicho, this.m_pBichoACoger))
                        {
                            fusionar = true;
                        }
                    }
                    else
                    {
                        insertarNuevo = true;
                    }
                }
                else
                {
                    insertarNuevo = true;
                }
                if (insertarNuevo)
                {
                    // New items are inserted by type: breadcrumbs are skipped, a grenade box hands
                    // over what fits and disappears only when emptied, and other types are
                    // inserted only when CompruebaSiCabeEnInventario allows it, between the before
                    // and after insert updates.
                    switch (this.m_pBichoACoger.GetTipoBicho())
                    {
                        case TipoBicho.TPB_BREADCRUMB:
                            break;
                        case TipoBicho.TPB_CAJA_GRANADAS:
                            this.m_pBichoACoger.TransfiereTodoLoQuePuedasAOtroInventario(this.m_pBicho);
                            if (this.m_pBichoACoger.GetNumBichosContenidos() == 0u)
                            {
                                this.m_pBichoACoger.SetPintable(false);
                                Globals.g_pMundo.SacaBichoDeListas(this.m_pBichoACoger, 1u, true);
                            }
                            break;
                        case TipoBicho.TPB_SENUELO:
                            if (this.m_pBicho.CompruebaSiCabeEnInventario(this.m_pBichoACoger))
                            {
                                this.m_pComporUsuario.ActualizaAntesDeInsertar(this.m_pBichoACoger);
                                this.m_pBicho.InsertaEnInventario(this.m_pBichoACoger, false, -1, -1);
                                this.m_pComporUsuario.ActualizaTrasInsertar(this.m_pBichoACoger);
                            }
                            break;
                        default:
                            if (this.m_pBicho.CompruebaSiCabeEnInventario(this.m_pBichoACoger))
                            {
                                this.m_pComporUsuario.ActualizaAntesDeInsertar(this.m_pBichoACoger);
                                this.m_pBicho.InsertaEnInventario(this.m_pBichoACoger, false, -1, -1);
                                this.m_pComporUsuario.ActualizaTrasInsertar(this.m_pBichoACoger);
                                // An activated bomb picked up by the artificer reorders the
                                // placed-bomb list and clears its dropped mark.
                                if (this.m_pBichoACoger.GetTipoBicho() == TipoBicho.TPB_BOMBA_ACT)
                                {
                                    if (IdAliado.GetIdAliadoPorBicho(this.m_pBicho) == IdAliado.Val.ID_ARTIFICIERO)
                                    {
                                        this.m_pComporUsuario.ReorganizaListaBombasActPorRecogida(this.m_pBichoACoger);
                                        TBombaInfo tBombaInfo2 = (TBombaInfo)this.m_pBichoACoger.GetInfoEspecial();
                                        if (tBombaInfo2 != null)
                                        {
                                            tBombaInfo2.ClrSoltada();
                                        }
                                    }
                                }
                                else if (this.m_pBichoACoger.GetTipoBicho() == TipoBicho.TPB_CUCHILLO && IdAliado.GetIdAliadoPorBicho(this.m_pBicho) == IdAliado.Val.ID_LANCHERO)
                                {
                                    HUD_ActionPanelMulti.Instance().ReEquipKnifeOnDiverPickedUp();
                                }
                            }
                            break;
                    }
                }
                else
                {
                    if (fusionar)
                    {
                        this.m_pComporUsuario.ActualizaAntesDeInsertar(this.m_pBichoACoger);
                        // FusionaEnInventario returns the bicho that disappears in the merge: if
                        // it is the picked target it is hidden and removed from the lists,
                        // otherwise the old inventory stack is removed and the target takes its
                        // place in the inventory.
                        CBicho cBicho = this.m_pBicho.FusionaEnInventario(this.m_pBichoACoger);
                        if (cBicho == this.m_pBichoACoger)
                        {
                            cBicho.SetPintable(false);
                            Globals.g_pMundo.SacaBichoDeListas(cBicho, 511u, true);
                        }
                        else
                        {
                            this.m_pBicho.SacaDeInventarioSinPintar(cBicho);
                            Globals.g_pMundo.SacaBichoDeListas(cBicho, 511u, true);
                            this.m_pBicho.InsertaEnInventario(this.m_pBichoACoger, false, -1, -1);
                            this.m_pComporUsuario.ActualizaTrasInsertar(this.m_pBichoACoger);
                        }
                        // The absorbed bicho is prepared for the merge and sentenced in both
                        // branches.
                        cBicho.PreparaFusion();
                        Globals.g_pMundo.SentenciaBicho(cBicho);
                        return;
                    }
                }
            }
        }
        else
        {
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    /// <summary>
    /// Sends message 109 to the target with the picker as parameter, only while the pickup is still
    /// valid.
    /// </summary>
    private void Pri_MandaMensajeCoger()
    {
        if (this.PuedoTerminarOperacion())
        {
            this.m_pBichoACoger.RecibeMensaje(109, this.m_pBicho);
        }
    }

    /// <summary>
    /// Credits the chichinabo's number to the Intendencia and sentences it; without special info
    /// nothing happens, and no validity check is made here.
    /// </summary>
    private void Pri_GestionaChichinabo(CBicho pBichoACoger)
    {
        TInfoChichinabo tInfoChichinabo = (TInfoChichinabo)pBichoACoger.GetInfoEspecial();
        if (tInfoChichinabo != null)
        {
            Globals.g_pMundo.GetIntendencia().EVI_ChichinaboConseguido(tInfoChichinabo.iNumChichinabo);
            Globals.g_pMundo.SentenciaBicho(pBichoACoger);
        }
    }

    /// <summary>
    /// Must keep the same sequence table as Pri_CogeBicho, because Run_Cogiendo uses it to find the
    /// time mark of the sequence that was launched.
    /// </summary>
    private uint GetNumSec()
    {
        bool bEsAgachableObjeto = this.m_pBichoACoger.GetFlagsCogible().IsSet(8u);
        uint result = 4294967295u;
        if (this.m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
        {
            result = 333u;
        }
        else
        {
            switch (this.m_pBicho.GetGEL().GetEstadoLogico())
            {
                case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
                    result = ((!bEsAgachableObjeto) ? 330u : 332u);
                    break;
                case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
                    result = ((!bEsAgachableObjeto) ? 331u : 4294967295u);
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Resets only the per-order fields; m_FlagsPuedoCoger is left as Init set it.
    /// </summary>
    private void BorraVars()
    {
        this.m_pBichoACoger = null;
        this.m_uEstado = CAUCoger.TEstado.INACTIVA;
        this.m_iNumFramesCoger = 0;
        this.m_bSecuenciaLanzada = false;
        this.m_bCogido = false;
        this.m_bRecibidoMensajeEscala = false;
        this.m_bRecibidoMensajeGancho = false;
    }

    private void LiberaVars()
    {
    }

    /// <summary>
    /// Decides whether the pickup can still complete: always once taken, always for a chichinabo,
    /// and otherwise only when the target is still somewhere the picker can take it from and there
    /// is room for it.
    /// </summary>
    private bool PuedoTerminarOperacion()
    {
        bool puedoTerminar = false;
        if (this.m_bCogido)
        {
            puedoTerminar = true;
        }
        else if (this.m_pBichoACoger != null && this.m_pBichoACoger.GetTipoBicho() == TipoBicho.TPB_CHICHINABO)
        {
            puedoTerminar = true;
        }
        else if (this.m_pBichoACoger != null)
        {
            // A backpack, or a target already inside the picker's inventory, is always acceptable.
            puedoTerminar = (this.m_pBichoACoger.GetTipoBicho() == TipoBicho.TPB_MOCHILA || this.m_pBichoACoger.GetBichoContenedorEnElQueEsta() == this.m_pBicho);
            if (!puedoTerminar)
            {
                // A target lying free in the world must also be alive; for example, one held in
                // another container or dying returns false.
                puedoTerminar = (!this.m_pBichoACoger.EstaMuertoOMuriendo() && this.m_pBichoACoger.GetBichoContenedorEnElQueEsta() == null);
                if (puedoTerminar)
                {
                    if (this.CompruebaEsTrajeDeHieloYNoLoLlevoPuesto(this.m_pBichoACoger))
                    {
                        puedoTerminar = true;
                    }
                    else
                    {
                        CBicho bichoEnInventarioFusionableConBicho = this.m_pBicho.GetBichoEnInventarioFusionableConBicho(this.m_pBichoACoger);
                        // Otherwise there must be room for it or a matching stack it can merge
                        // into; with a full inventory and no such stack the result is false and
                        // the action ends.
                        puedoTerminar = (this.m_pBicho.CompruebaSiCabeEnInventario(this.m_pBichoACoger) || (bichoEnInventarioFusionableConBicho != null && Misc.BichoEsFusionableConBicho(this.m_pBichoACoger, bichoEnInventarioFusionableConBicho)));
                    }
                }
            }
        }
        return puedoTerminar;
    }

    /// <summary>
    /// True only for a generic suit whose info says it is the allied snow suit while user flag
    /// value 352 is not set.
    /// </summary>
    private bool CompruebaEsTrajeDeHieloYNoLoLlevoPuesto(CBicho pBichoACoger)
    {
        bool result = false;
        if (pBichoACoger.GetTipoBicho() == TipoBicho.TPB_TRAJEGENERICO)
        {
            TInfoTraje tInfoTraje = (TInfoTraje)pBichoACoger.GetInfoEspecial();
            if (tInfoTraje != null && tInfoTraje.TipoTraje == TTipoTraje.TRAJENIEVEALIADO)
            {
                result = !this.m_pComporUsuario.GetFlagsUsuario().IsSet(352u);
            }
        }
        return result;
    }

    /// <summary>
    /// Saved as a byte by Serialise, so adding values at the end keeps old saves readable, while
    /// reordering them changes what a saved state means.
    /// </summary>
    private enum TEstado
    {
        INACTIVA,
        YENDO_A_COGER,
        COGIENDO_BICHO,
        FRENANDO,
        ENCARANDO_A_BICHO,
        ESPERANDO_MENSAJE
    }
}
