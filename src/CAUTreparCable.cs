/// <summary>
/// Runs one character (m_pBicho) through a state machine for walking to a pole, climbing it, moving
/// along its cable, looking or slipping through a window from the cable, letting go, falling and
/// diving. User orders (RecibeOrdenUsuario) and messages (RecibeMensaje) start a motor or movement
/// action and set m_uEstado. Each Run call polls the motor, the movement manager or the death
/// state, and moves to the next state when that action finishes or fails. While m_bConDramatica is
/// set, the window is blocked, the dramatic window slot m_iVentana is held and the bicho cannot be
/// pushed aside; the deactivation, exhaustion, stop-looking and slip-through paths release these
/// together. IniciaDesactivacion returns everything to INACTIVA, and Serialise stores the full
/// state so a loaded game resumes mid-action.
/// </summary>
public class CAUTreparCable : CAcUsuario
{
    /// <summary>
    /// INACTIVA is the only state CompruebaEstasActiva treats as off. ENGANCHANDO_POSTE and
    /// SUBIENDO_A_CABLE share one Run handler, which tells them apart by m_uEstado. PARADO_COLGADO
    /// and MIRANDO_POR_VENTANA do no work per frame and wait for the next order.
    /// </summary>
    private enum TEstado
    {
        INACTIVA,
        YENDO_AL_POSTE,
        LEVANTANDOSE_PARA_USAR_POSTE,
        SUBIENDO_A_CABLE,
        COGIENDO_POSTE_DESDE_CABLE,
        BAJANDO_DEL_CABLE,
        ESPERANDO_CHAPUZON,
        CAYENDO_HERIDO,
        CAYENDO,
        PASANDO_CABLE,
        PARADO_COLGADO,
        MIRANDO_POR_VENTANA,
        FRENANDO,
        BAJANDO_POSTE,
        ENGANCHANDO_POSTE,
        PAUSADO_EN_POSTE,
        YENDO_A_BAJAR_DEL_POSTE,
        YENDO_A_ASOMARSE_A_VENTANA,
        YENDO_A_COLARSE_POR_TRANSFER,
        COLANDOSE_POR_TRANSFER
    }
    
    /// <summary>
    /// Chooses which Run handler executes each frame, and which orders have any effect.
    /// </summary>
    private TEstado m_uEstado;
    /// <summary>
    /// Pole taken from the last use-pole order; cleared on deactivation and by BorraVars.
    /// </summary>
    private CBicho m_pPoste;
    /// <summary>
    /// Window target; its GetInfoEspecial is cast to TInfoVentana wherever it is used, so the Run
    /// handlers that read it expect a window set by a previous order.
    /// </summary>
    private CBicho m_pVentana;
    /// <summary>
    /// True while the dramatic window slot is held and the window is blocked by this action;
    /// whatever clears it must also release m_iVentana, unblock the window, take the bicho off the
    /// window and make it pushable again.
    /// </summary>
    private bool m_bConDramatica;
    private const float VEL_GIRO = 3f;
    /// <summary>
    /// Length of the water wait in Run calls: the counter is set to 10 and is decremented once per
    /// Run; the camera dives on the first Run that finds 0, which is the 11th Run after entering
    /// ESPERANDO_CHAPUZON.
    /// </summary>
    private const int TIEMPO_CHAPUZON = 10;
    private int m_iTiempoChapuzon;
    /// <summary>
    /// Scenario of the cable in use, or -1 before one is known; Run_PasandoCable recentres the
    /// camera while the bicho's scenario differs from it.
    /// </summary>
    private int m_iEscenarioCable;
    /// <summary>
    /// Handle returned by QuieroUtilizarLaVentanaDramatica; -1 when no slot is held. It is only
    /// meaningful while m_bConDramatica is true.
    /// </summary>
    private int m_iVentana;
    /// <summary>
    /// Latched true once bicho flag bit 4 is seen while hooking, climbing, pausing or descending.
    /// While it is true, finishing a climb step leaves the bicho visible instead of hiding it.
    /// </summary>
    private bool m_bMeHanVistoAlemanes;
    /// <summary>
    /// Read from USO_CABLES in Init. It picks whether mask 1u or 0u is tested on FlagsPuedo, and
    /// that result is passed to SubePoste.
    /// </summary>
    private bool m_bUsoCables;

    /// <summary>
    /// Input device that gave the current pole orders. Only CONTROL_PAD lets V_PAUSA_ESCALADA pause
    /// on the pole; with the mouse the same order makes the bicho let go.
    /// </summary>
    private enum TTipoControl
    {
        CONTROL_RATON = 0,
        CONTROL_PAD = 1,
        CONTROL_INVALID = -1
    }

    /// <summary>
    /// Set by each use, climb and descend order; CONTROL_INVALID until one arrives.
    /// </summary>
    private TTipoControl m_TipoControl;
    
    /// <summary>
    /// Gives every field a defined value before Init runs.
    /// </summary>
    public CAUTreparCable() 
    {
        BorraVars();
    }

    /// <summary>
    /// Frees and ends the base only when the object was initialised successfully.
    /// </summary>
    public override void End()
    {
        if( IsOk() )
        {
            LiberaVars();
            base.End();
        }
    }

    public override int Init(CMsb pMsb )
    {
        // Clearing first means a reused instance starts from INACTIVA even if base.Init fails.
        BorraVars();
        base.Init( pMsb );
        if( IsOk() )
        {
            // Read only after base initialisation succeeded; true is passed as the second argument
            // of FindKeyedBool.
            m_bUsoCables = pMsb.FindKeyedBool( "USO_CABLES", true );
        }

        // Returns 1 on failure and 0 on success, following the same convention as Attach.
        if( ! IsOk() )
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Reports 0 only when base.Attach returns 0, and 1 for any other base result.
    /// </summary>
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario )
    {
        int iResultado = 1;
        if( base.Attach( pBicho, pComporUsuario ) == 0 )
        {
            iResultado = 0;
        }
        return iResultado;
    }

    public override void Run()
    {
        // Base update runs first; the state handler then reads motor and movement states for this
        // frame.
        base.Run();
        
        switch( m_uEstado )
        {
            case TEstado.YENDO_AL_POSTE:
                Run_YendoAlPoste();
                break;
            case TEstado.LEVANTANDOSE_PARA_USAR_POSTE:
                Run_LevantandoseParaUsarPoste();
                break;
            case TEstado.SUBIENDO_A_CABLE:
                Run_SubiendoACable();
                break;
            case TEstado.PASANDO_CABLE:
                Run_PasandoCable();
                break;
            case TEstado.BAJANDO_DEL_CABLE:
                Run_BajandoDelCable();
                break;
            case TEstado.ESPERANDO_CHAPUZON:
                Run_EsperandoChapuzon();
                break;
            case TEstado.FRENANDO:
                Run_Frenando();
                break;
            case TEstado.CAYENDO_HERIDO:
                Run_CayendoHerido();
                break;
            case TEstado.PAUSADO_EN_POSTE:
                Run_PausadoEnPoste();
                break;
            case TEstado.BAJANDO_POSTE:
                Run_BajandoPoste();
                break;
            case TEstado.YENDO_A_BAJAR_DEL_POSTE:
                Run_YendoABajarDelPoste();
                break;
            case TEstado.YENDO_A_ASOMARSE_A_VENTANA:
                Run_YendoAAsomarasePorVentana();
                break;
            case TEstado.YENDO_A_COLARSE_POR_TRANSFER:
                Run_YendoAColarsePorVentana();
                break;
            case TEstado.COLANDOSE_POR_TRANSFER:
                Run_ColandosePorVentana();
                break;
            case TEstado.COGIENDO_POSTE_DESDE_CABLE:
                Run_CogiendoPosteDesdeCable();
                break;
            case TEstado.CAYENDO:
                Run_Cayendo();
                break;
            // Hooking onto the pole is handled by the climb handler, which starts the real climb
            // once the hook completes.
            case TEstado.ENGANCHANDO_POSTE:
                Run_SubiendoACable();
                break;
            // Hanging still and looking through the window only change through orders or messages.
            case TEstado.PARADO_COLGADO:
            case TEstado.MIRANDO_POR_VENTANA:
                break;
        }
    }
    
    /// <summary>
    /// Returns true only for messages handled here; every other message, and the hit message, is
    /// passed on to the base class.
    /// </summary>
    public override bool RecibeMensaje(int iMensaje, object objParam )
    {
        bool bProcesado = true;
        switch ((TMensaje)iMensaje)
        {
            // Si hemos sido derribados...saltamos!
            case TMensaje.MSG_ERES_IMPACTADO:
                // The state changes, but bProcesado is false, so the base class also handles the
                // hit. Run_CayendoHerido then waits for the death sequence to finish.
                m_uEstado = TEstado.CAYENDO_HERIDO;
                bProcesado = false;
                break;
            case TMensaje.MSG_ESFUERZO_AGOTADO:
                // Gives up the window before dropping, so no slot or block is left behind when the
                // bicho falls.
                if( m_bConDramatica )
                {
                    Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica( m_iVentana );
                    TInfoVentana pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
                    pInfoVentana.DejoDeBloquearte();
                    m_pBicho.QuitaDeLaVentana();
                    // The dummy is placed only when this lookup was non-null, so removal uses the
                    // same test to match that placement.
                    if( Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(pInfoVentana.GetEscenarioDestino()) != null )
                    {
                        Misc.QuitaDummyDeVentana(m_pBicho);
                    }
                    m_pBicho.SetApartable( true );
                    m_bConDramatica = false;
                }
                // States that are already dropping, falling or diving are left alone, so a
                // repeated exhaustion message does not restart the fall.
                if( m_uEstado != TEstado.ESPERANDO_CHAPUZON &&
                    m_uEstado != TEstado.CAYENDO_HERIDO &&
                    m_uEstado != TEstado.CAYENDO &&
                    m_uEstado != TEstado.BAJANDO_DEL_CABLE )
                {
                    TInfoAliado pInfoAliado = m_pBicho.GetInfoAliado();
                    // On a cable the bicho lets go of it, passing whether FlagsPuedo bit 32 is
                    // set; otherwise it drops from the pole and Run_Cayendo ends the action.
                    if( m_pBicho.GetMotor().GetCable() != null )
                    {
                        m_pBicho.GetMotor().SueltaCable( pInfoAliado.FlagsPuedo.IsSet( 32u ) );
                        m_uEstado = TEstado.BAJANDO_DEL_CABLE;
                    }
                    else
                    {
                        m_pBicho.GetMotor().Descuelgate();
                        m_uEstado = TEstado.CAYENDO;
                    }
                    Pri_HazVisible( true );
                }
                break;
            default:
                bProcesado = false;
                break;
        }
    
        // The base handler is consulted only when the message was not handled here.
        return bProcesado || base.RecibeMensaje( iMensaje, objParam );
    }

   /// <summary>
   /// Returns false for verbs not listed, so callers can route them elsewhere. Most pole orders
   /// record the control type before they delegate, which later decides how a pause order behaves.
   /// </summary>
   public override bool RecibeOrdenUsuario( TOrdenUsuario pOrdenUsuario )
    {
        bool bRecibida = true;
        switch( pOrdenUsuario.m_Verbo )
        {
            case TOrdenUsuario.Verbo.Val.V_USA_POSTE_CON_CABLE:
                m_TipoControl = TTipoControl.CONTROL_RATON;
                GestionaOrdenUsarPosteConCable( pOrdenUsuario );
                break;
            case TOrdenUsuario.Verbo.Val.V_USA_POSTE_CON_CABLE_CON_PAD:
                m_TipoControl = TTipoControl.CONTROL_PAD;
                // A pad-driven use hides the bicho at once. The mouse path hides it only after the
                // hook-and-climb sequence completes unseen.
                Pri_HazVisible( false );
                GestionaOrdenUsarPosteConCable( pOrdenUsuario );
                break;
            case TOrdenUsuario.Verbo.Val.V_GOTO_INICIO_CABLE:
            case TOrdenUsuario.Verbo.Val.V_GOTO_FIN_CABLE:
                GestionaOrdenGotoCable( pOrdenUsuario );
                break;
            case TOrdenUsuario.Verbo.Val.V_AVANZA_SEGUN_PAD:
                GestionaOrdenAvanzarPorPad( pOrdenUsuario );
                break;
            case TOrdenUsuario.Verbo.Val.V_DEJA_CABLE:
                GestionaOrdenDejaCable( pOrdenUsuario );
                break;
            case TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER_EN_CABLE:
                GestionaOrdenAsomarseATransfer( pOrdenUsuario );
                break;
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                GestionaOrdenDejarDeIr( pOrdenUsuario );
                break;
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_CABLE:
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE:
                GestionaOrdenDejarDeAsomarse( pOrdenUsuario );
                break;
            case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO_EN_CABLE:
                GestionaOrdenColarsePorTransferAsomado( pOrdenUsuario );
                break;
            case TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA_POSTE:
                // Drops from whatever state is current, with no check of the phase, and sets
                // CAYENDO and visibility.
                Descuelgate();
                m_pBicho.GetMotor().Descuelgate();
                m_uEstado = TEstado.CAYENDO;
                Pri_HazVisible( true );
                break;
            case TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA:
                // Example: a pad user climbing gets PAUSADO_EN_POSTE with the motor stopped. A
                // mouse user climbing falls through to the else branch and lets go. A bicho
                // already paused, or taking the pole from the cable, ignores the order.
                if( (m_uEstado  == TEstado.SUBIENDO_A_CABLE || 
                    m_uEstado  == TEstado.BAJANDO_POSTE ||
                    m_uEstado  == TEstado.ENGANCHANDO_POSTE) &&
                    m_TipoControl == TTipoControl.CONTROL_PAD )
                {
                    m_pBicho.GetMotor().Para();
                    m_uEstado =  TEstado.PAUSADO_EN_POSTE;
                }
                else if( m_uEstado != TEstado.PAUSADO_EN_POSTE &&
                         m_uEstado != TEstado.COGIENDO_POSTE_DESDE_CABLE )
                {
                    Descuelgate();
                }
                break;
            case TOrdenUsuario.Verbo.Val.V_SUBE_POSTE_CON_PAD:
                 m_TipoControl = TTipoControl.CONTROL_PAD;
                GestionaOrdenSubePoste();
                break;
            case TOrdenUsuario.Verbo.Val.V_SUBE_POSTE:
                // This plain climb order sets mouse control.
                m_TipoControl = TTipoControl.CONTROL_RATON;
                GestionaOrdenSubePoste();
                break;
            case TOrdenUsuario.Verbo.Val.V_BAJA_POSTE_CON_PAD:
                m_TipoControl = TTipoControl.CONTROL_PAD;
                GestionaOrdenBajaPoste();
                break;
            case TOrdenUsuario.Verbo.Val.V_BAJA_POSTE:
                m_TipoControl = TTipoControl.CONTROL_RATON;
                GestionaOrdenBajaPoste();
                break;
            case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_DESDE_CABLE:
                GestionaOrdenColarsePorTransfer( pOrdenUsuario );
                break;
            default:
                bRecibida = false;
                break;
        }
        return bRecibida;
    }

    /// <summary>
    /// Starting the action by an order is handled exactly like a later order.
    /// </summary>
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario )
    {
        RecibeOrdenUsuario( pOrdenUsuario );
    }

    /// <summary>
    /// Starting the action by a message is handled exactly like a later message.
    /// </summary>
    public override void IniciaActivacionPorMensaje( int iMensaje, object uParam )
    {
        RecibeMensaje( iMensaje, uParam );
    }

   public override void IniciaDesactivacion( TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION )
    {
        // The window is released before anything else, because the later steps clear m_pVentana,
        // which this release reads.
        if( m_bConDramatica )
        {
            Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica( m_iVentana );
            TInfoVentana pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
            pInfoVentana.DejoDeBloquearte();
            m_pBicho.QuitaDeLaVentana();
            if( Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(pInfoVentana.GetEscenarioDestino()) != null )
            {
                Misc.QuitaDummyDeVentana(m_pBicho);
            }
            m_pBicho.SetApartable( true );
            m_bConDramatica = false;
        }

        // Walking and braking are driven by the movement manager; every other state is driven by
        // the motor, so only the active one is stopped.
        if( m_uEstado == TEstado.YENDO_AL_POSTE || m_uEstado == TEstado.FRENANDO)
        {
            m_pComporUsuario.Para();
        }
        else
        {
            m_pBicho.GetMotor().Para();
        }
                        
        // Clearing the references and setting INACTIVA makes later Run calls do nothing until a
        // new order arrives.
        m_pPoste = null;
        m_pVentana = null;
        m_uEstado = TEstado.INACTIVA;
        Pri_HazVisible( true );
        // Gives control back from the action's own initiative, which
        // GestionaOrdenUsarPosteConCable turned on.
        m_pComporUsuario.ActivaIniciativaPropia( false );
    }

   public override bool CompruebaEstasActiva()
    {
        return ( m_uEstado != TEstado.INACTIVA );
    }
    
   /// <summary>
   /// Outside these five states (for example while on the cable, falling, diving or looking through
   /// a window), the action reports that it cannot be interrupted.
   /// </summary>
   public override bool CompruebaPuedesSerDesactivada()
    {
        return m_uEstado == TEstado.YENDO_AL_POSTE || 
               m_uEstado == TEstado.INACTIVA ||
               m_uEstado == TEstado.SUBIENDO_A_CABLE ||
               m_uEstado == TEstado.BAJANDO_POSTE ||
               m_uEstado == TEstado.PAUSADO_EN_POSTE;
    }

    public override void RellenaInfoAliado( TInfoAliado pInfoAliado )
    {
        // Idle or walking states advertise the flags that let the pole be used. Hooking, climbing
        // and descending set FlagsGenerales2 bit 128 instead.
        switch( m_uEstado )
        {
            case TEstado.YENDO_AL_POSTE:
            case TEstado.INACTIVA:
                pInfoAliado.FlagsPuedeUsar.Set( 16777216u );
                pInfoAliado.FlagsPuedo.Set( 1024u );                
                break;
            case TEstado.SUBIENDO_A_CABLE:
            case TEstado.BAJANDO_POSTE:
            case TEstado.ENGANCHANDO_POSTE:
                pInfoAliado.FlagsGenerales2.Set( 128u );
                break;
        }
               
        // Always written, so it is null whenever the motor holds no cable.
        pInfoAliado.pCableDelQueCuelgo = m_pBicho.GetMotor().GetCable();
        
        // The window is reported only while the bicho is actually looking through it, not while it
        // is only moving toward it.
        if( m_pVentana != null &&
            m_pBicho.CompruebaEstaMirandoPorVentana() )
        {
            pInfoAliado.pTransferPorElQueCotilleo = m_pVentana;
        }
    }

    public override IdAU.Val GetId() { return IdAU.Val.ID_AU_TREPAR_CABLE; }

    public override int Serialise( ISavRW _pRW )
    {
        // On load, fields are reset first, so anything not read back keeps its BorraVars default.
        if( _pRW.IsReading())
            BorraVars();

        base.Serialise( _pRW );
           
        // Each field must be read in the same order it is written; a new field has to be added at
        // the same place on both sides. The method returns 0 whether or not this block runs.
        if( IsOk())
        {
            // The state is stored as a byte, which holds all 20 TEstado values.
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            m_bConDramatica = _pRW.savType(m_bConDramatica);
            m_pPoste = _pRW.savPtr(m_pPoste);
            m_pVentana = _pRW.savPtr(m_pVentana);
            m_bMeHanVistoAlemanes = _pRW.savType(m_bMeHanVistoAlemanes);
            m_bUsoCables = _pRW.savType(m_bUsoCables);
            m_iTiempoChapuzon = _pRW.savType(m_iTiempoChapuzon);
            m_iEscenarioCable = _pRW.savType(m_iEscenarioCable);
            m_iVentana = _pRW.savType(m_iVentana);
            // Stored as int so CONTROL_INVALID (-1) survives a round trip.
            m_TipoControl = (TTipoControl)_pRW.savType((int)m_TipoControl);
        }
        
        return 0;
    }

    //  Funciones auxiliares
    //
    //
    private void Run_YendoAlPoste()
    {
        // Polls the movement manager each frame, but the pole is checked first, so a dead or
        // missing pole ends the action whatever the movement state.
        CGestorMovimiento.TEstadoEjec eEstadoMov = m_pComporUsuario.GetEstadoMovimiento();
                        
        if( m_pPoste != null && !m_pPoste.EstaMuerto() )
        {
            switch( eEstadoMov )
            {
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    //comprobamos si el bicho está agachado
                    if( !m_pBicho.EstaAgachado() )
                    {
                        // Standing bicho: climbing starts straight away on arrival.
                        Pri_UsaPoste( m_pPoste );
                    }
                    else
                    {
                        //primero cuadramos el estado lógico
                        m_pComporUsuario.CambiaEstadoLogico( CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null );
                        // The next Run waits for the movement manager to report STE_CUMPLIDO
                        // before climbing.
                        m_uEstado = TEstado.LEVANTANDOSE_PARA_USAR_POSTE;
                    }
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    // no he podido llegar
                    IniciaDesactivacion();
                    break;
                default:
                    // no llego aún a llegar
                    break;
            }
        }    
        else
        {
            // nO tengo poste válido
            IniciaDesactivacion();
        }  
    }
    
    private void Run_LevantandoseParaUsarPoste()
    {
        // Any movement state other than STE_CUMPLIDO keeps the bicho waiting in this state.
        CGestorMovimiento.TEstadoEjec eEstadoMov = m_pComporUsuario.GetEstadoMovimiento();
        
        if( eEstadoMov == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO )
        {
            // The pole is checked again because it may have died while the bicho was standing up.
            if( m_pPoste != null && ! m_pPoste.EstaMuerto() )
            {
                Pri_UsaPoste( m_pPoste );
            }
            else
            {
                // nO tengo poste válido
                IniciaDesactivacion();
            }  
        } 
    }

    private void Run_SubiendoACable()
    {
        // Example: in ENGANCHANDO_POSTE, a completed hook starts SubePoste and moves to
        // SUBIENDO_A_CABLE. The next completion moves to PAUSADO_EN_POSTE. Both completions hide
        // the bicho unless it has been seen.
        switch( m_pBicho.GetMotor().GetEstado() )
        {
            case CMotor.TEstado.ST_CUMPLIDO:
                if ( m_uEstado == TEstado.ENGANCHANDO_POSTE )
                {
                    m_pBicho.GetMotor().SubePoste( m_pBicho.GetInfoAliado().FlagsPuedo.IsSet( m_bUsoCables ? 1u : 0u ) );
                    m_uEstado = TEstado.SUBIENDO_A_CABLE;
                }
                else
                {
                    m_uEstado = TEstado.PAUSADO_EN_POSTE;
                }
                if(! m_bMeHanVistoAlemanes )
                {
                    Pri_HazVisible( false );
                }
                break;
            case CMotor.TEstado.ST_FALLADO:
                IniciaDesactivacion();
                break;
            case CMotor.TEstado.ST_EJECUTANDO:
                // Keeps the latch set once the flag has been seen during any frame of the climb.
                m_bMeHanVistoAlemanes |= m_pBicho.GetFlags().IsSet( 4u );
                break;
        }
    }

    private void Run_PasandoCable()
    {
        // Recentres the camera on every frame in which the bicho is outside the cable's scenario.
        if( m_pBicho.m_nEscenario != m_iEscenarioCable )
        {
            Misc.CentraCamaraEnBichoSiEsElActivo( m_pBicho );
        }
    
        switch( m_pBicho.GetMotor().GetEstado() )
        {
            case CMotor.TEstado.ST_CUMPLIDO:
                // Reaching the target while still on the cable means hanging still and waiting for
                // orders. Reaching it in any other physical state ends the action.
                if( m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE )
                {
                    m_pBicho.GetMotor().Para();
                    m_uEstado = TEstado.PARADO_COLGADO;
                }
                else
                    IniciaDesactivacion();
                
                break;
            case CMotor.TEstado.ST_FALLADO:
                // A failed move along the cable also leaves the bicho hanging, not deactivated.
                m_pBicho.GetMotor().Para();
                m_uEstado = TEstado.PARADO_COLGADO;
                break;
        }
    }

    private void Run_BajandoDelCable()
    {
        CMotor.TEstado eEstado = m_pBicho.GetMotor().GetEstado();
        switch( eEstado )
        {
            case CMotor.TEstado.ST_CUMPLIDO:
            case CMotor.TEstado.ST_FALLADO:
                // Landing in water, whether the drop completed or failed, leads to the dive wait;
                // any other landing ends the action.
                if( m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
                {
                    m_iTiempoChapuzon = TIEMPO_CHAPUZON;
                    m_uEstado = TEstado.ESPERANDO_CHAPUZON;
                }
                else
                    IniciaDesactivacion();
                break;
            default:
                break;
        }
    }

    private void Run_EsperandoChapuzon()
    {
        // Example: the counter starts at 10, so Runs 1 to 10 count down to 0 and Run 11 dives the
        // camera and deactivates.
        if ( m_iTiempoChapuzon <= 0 )
        {
            SumergeCamara();
            NotificaComienzoModoBuzo();
            IniciaDesactivacion();
        }
        else
        {
            m_iTiempoChapuzon--;
        }
    }

    private void Run_Frenando()
    {
        // Braking ends the action as soon as the movement manager stops, whether it succeeded or
        // failed.
        CGestorMovimiento.TEstadoEjec eEstadoMov = m_pComporUsuario.GetEstadoMovimiento();    
        if( eEstadoMov == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || eEstadoMov == CGestorMovimiento.TEstadoEjec.STE_FALLADO )
        {
            IniciaDesactivacion();
        }
    }

    private void Run_CayendoHerido()
    {
        // Waits until the death sequence reports completion; in water the bicho goes through the
        // same dive wait as after letting go.
        if( m_pComporUsuario.GetEstadoMuerte() == CComporUsuario.TEstadoMuerte.ST_MUERTE_CUMPLIDO )
        {
            if( m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
            {
                m_iTiempoChapuzon = TIEMPO_CHAPUZON;
                m_uEstado = TEstado.ESPERANDO_CHAPUZON;
            }
            else
                IniciaDesactivacion();
        }
    }

    private void Run_PausadoEnPoste()
    {
        // Paused on the pole, the bicho only watches the flag; leaving this state needs an order
        // or message.
        if( m_pBicho.GetFlags().IsSet( 4u ) )
        {
            m_bMeHanVistoAlemanes = true;
        }
    }

    private void Run_BajandoPoste()
    {
        switch( m_pBicho.GetMotor().GetEstado() )
        {
            // Reaching the bottom or failing to descend ends the action either way.
            case CMotor.TEstado.ST_CUMPLIDO:
            case CMotor.TEstado.ST_FALLADO:
                IniciaDesactivacion();
                break;
            case CMotor.TEstado.ST_EJECUTANDO:
                m_bMeHanVistoAlemanes |= m_pBicho.GetFlags().IsSet( 4u );
                break;
        }
    }
    
    private void Run_YendoABajarDelPoste()
    {
        switch( m_pBicho.GetMotor().GetEstado() )
        {
            case CMotor.TEstado.ST_CUMPLIDO:
                // Once the bicho is over the pole on the cable, it grabs the pole that the use
                // order stored.
                m_pBicho.GetMotor().CogePosteDesdeCable( m_pPoste );
                m_uEstado = TEstado.COGIENDO_POSTE_DESDE_CABLE;
                break;
            case CMotor.TEstado.ST_FALLADO:
                // Failing to reach the point leaves the bicho hanging on the cable.
                m_pBicho.GetMotor().Para();
                m_uEstado = TEstado.PARADO_COLGADO;
                break;
        }
    }
    
    private void Run_CogiendoPosteDesdeCable()
    {
        CMotor.TEstado eEstado = m_pBicho.GetMotor().GetEstado();
        switch( eEstado )
        {
            // Success and failure both continue into descending, so BajaPoste is issued even when
            // the grab failed.
            case CMotor.TEstado.ST_CUMPLIDO:
            case CMotor.TEstado.ST_FALLADO:
                m_uEstado = TEstado.BAJANDO_POSTE;
                m_pBicho.GetMotor().BajaPoste();
                break;
        }
    }

    private void Run_YendoAAsomarasePorVentana()
    {
        TInfoVentana pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
        // If the window has been blocked while the bicho was on its way, the approach stops and
        // the bicho hangs still.
        if( pInfoVentana != null && pInfoVentana.EstaBloqueado() )
        {
            m_pBicho.GetMotor().Para();
            m_uEstado = TEstado.PARADO_COLGADO;
            return;
        }

    
        switch( m_pBicho.GetMotor().GetEstado() )
        {
            case CMotor.TEstado.ST_CUMPLIDO:
                // On arrival: the dramatic window slot is taken, looking is set, the window is
                // blocked, a dummy is placed when the lookup is non-null, and the bicho is made
                // non-pushable. The release path undoes each of these.
                m_iVentana = Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica( m_pBicho, CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_COTILLEO, m_pVentana );
                m_bConDramatica = true;
                m_pBicho.SetMirandoPorVentana( m_pVentana, false );
                pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
                pInfoVentana.TeEstoyBloqueando();
                if( Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva( pInfoVentana.GetEscenarioDestino()) != null )
                {
                    Misc.PonDummyEnVentana( m_pBicho, m_pVentana );
                }
                m_pBicho.SetApartable( false );
                m_uEstado = TEstado.MIRANDO_POR_VENTANA;
                break;
            case CMotor.TEstado.ST_FALLADO:
                m_pBicho.GetMotor().Para();
                m_uEstado = TEstado.PARADO_COLGADO;
                break;
        }
    }

    private void Run_YendoAColarsePorVentana()
    {
        TInfoVentana pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
        // Same blocked-window check as the look approach, repeated every frame until arrival.
        if( pInfoVentana != null && pInfoVentana.EstaBloqueado() )
        {
            m_pBicho.GetMotor().Para();
            m_uEstado = TEstado.PARADO_COLGADO;
            return;
        }

    
        switch( m_pBicho.GetMotor().GetEstado() )
        {
            case CMotor.TEstado.ST_CUMPLIDO:
                // Blocks the window as the slip-through starts, so other users find it taken.
                m_pBicho.GetMotor().CuelatePorVentanaDesdeCable( m_pVentana );
                ((TInfoVentana)m_pVentana.GetInfoEspecial()).TeEstoyBloqueando();
                m_uEstado = TEstado.COLANDOSE_POR_TRANSFER;
                break;
            case CMotor.TEstado.ST_FALLADO:
                m_pBicho.GetMotor().Para();
                m_uEstado = TEstado.PARADO_COLGADO;
                break;
        }
    }

    private void Run_ColandosePorVentana()
    {
        switch( m_pBicho.GetMotor().GetEstado() )
        {
            case CMotor.TEstado.ST_CUMPLIDO:
                // The camera follows the transfer before the window is unblocked and the action
                // ends.
                Misc.GestionaCamaraAlTransferir( m_pBicho, m_pVentana, false );
                ((TInfoVentana)m_pVentana.GetInfoEspecial()).DejoDeBloquearte();
                IniciaDesactivacion();
                break;
            case CMotor.TEstado.ST_FALLADO:
                ((TInfoVentana)m_pVentana.GetInfoEspecial()).DejoDeBloquearte();
                m_pBicho.GetMotor().Para();
                m_uEstado = TEstado.PARADO_COLGADO;
                break;
        }
    }
    
    private void Run_Cayendo()
    {
        // Aún puedo hacer algo si dejo de caer
        if( m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO )
        {
            // Turns off own initiative at once; IniciaDesactivacion turns it off again.
            m_pComporUsuario.ActivaIniciativaPropia( false );
            IniciaDesactivacion();        
        }                
    }

    private void GestionaOrdenUsarPosteConCable( TOrdenUsuario pOrdenUsuario )
    {
        // A null target clears m_pPoste and leaves the state unchanged.
        m_pPoste = null;
        if( pOrdenUsuario.u.pBicho != null ) 
        {
            m_pPoste = pOrdenUsuario.u.pBicho;
            // Two cases: a bicho already on a cable moves along it to the point above the pole; a
            // bicho on the ground walks to the pole's climb point.
            if( m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE )
            {
                if( m_pPoste != null )
                {
                    // Assumes the motor holds a cable whenever the physical state is
                    // FST_PASANDO_CABLE.
                    CCable pCable = m_pBicho.GetMotor().GetCable();
                    TDescriptorPosicion pDescPos = new TDescriptorPosicion();
                    if( pCable.CalculaPuntoParaBajarPorPoste( m_pPoste, pDescPos, m_pBicho.GetPos() ) )
                    {
                        m_pBicho.GetMotor().GotoPosCable( pDescPos.Posicion );
                        m_uEstado  = TEstado.YENDO_A_BAJAR_DEL_POSTE;
                    }
                    else // algo ha id mal, paramos para no tener aqu’n listo
                    {
                        m_pBicho.GetMotor().Para();
                        m_uEstado = TEstado.PARADO_COLGADO;
                    }
                }
            }
            else if( pOrdenUsuario.u.pBicho != null )
            {
                m_pPoste = pOrdenUsuario.u.pBicho;
                TInfoPoste pInfoPoste = (TInfoPoste)m_pPoste.GetInfoEspecial();
                CCable pCable = pInfoPoste.GetCable();
                if( pCable != null )
                {
                    // The cable's scenario is stored now, so later cable moves can compare it with
                    // the bicho's scenario.
                    m_iEscenarioCable = pCable.GetEscenario();
                }
                // The action drives the walk itself from here on; IniciaDesactivacion turns this
                // off.
                m_pComporUsuario.ActivaIniciativaPropia( true );
                                        
                bool bCorriendo = ( pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE );
                CGestorEstadosLogicos.TEstadoLogico eEstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

                TDescriptorPosicion pDescPos = new TDescriptorPosicion();
                // Both steps must succeed: a climb point must be computed, and VeteAPunto must
                // return 0. Otherwise the action deactivates.
                if( pInfoPoste.CalculaPuntoParaSubir( m_pPoste, pDescPos ) &&
                    m_pComporUsuario.VeteAPunto( pDescPos, bCorriendo, eEstadoLogico ) == 0 )
                {
                    m_uEstado =  TEstado.YENDO_AL_POSTE;
                }
                else
                {
                    // Por x causa no ha sido posible ir hacia el poste, desactivamos
                    IniciaDesactivacion();
                }
            }
            else
            {
                IniciaDesactivacion();
            }                
        }
    }
    
    private void GestionaOrdenGotoCable( TOrdenUsuario pOrdenUsuario )
    {                                
        // Ignored unless the bicho hangs on a cable. V_GOTO_INICIO_CABLE targets the start
        // position, and the only other verb routed here targets the end.
        CCable pCable = m_pBicho.GetMotor().GetCable();
        if( pCable != null && 
            m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE )
        {
            m_iEscenarioCable = pCable.GetEscenario();
            if( pOrdenUsuario.m_Verbo == TOrdenUsuario.Verbo.Val.V_GOTO_INICIO_CABLE )
            {
                m_pBicho.GetMotor().GotoCable( pCable.GetPosIni() );
            }
            else 
            {
                m_pBicho.GetMotor().GotoCable( pCable.GetPosFin() );
            }
            m_uEstado =  TEstado.PASANDO_CABLE;        
        }                
    }

    private void GestionaOrdenDejaCable( TOrdenUsuario pOrdenUsuario )
    {
        // Example: two orders during PASANDO_CABLE. The first stops the bicho in PARADO_COLGADO;
        // the second lets go and moves to BAJANDO_DEL_CABLE if PodriaSoltarCable allows it.
        switch( m_uEstado )
        {
            case TEstado.INACTIVA:
            case TEstado.PARADO_COLGADO:
            case TEstado.PAUSADO_EN_POSTE:
                // Letting go needs both a held cable and the motor's permission; otherwise the
                // state stays as it is.
                if( m_pBicho.GetMotor().GetCable() != null && 
                    m_pBicho.GetMotor().PodriaSoltarCable())
                {
                    TInfoAliado pInfoAliado = m_pBicho.GetInfoAliado();
                    m_pBicho.GetMotor().SueltaCable( pInfoAliado.FlagsPuedo.IsSet( 32u ) );
                    m_uEstado =  TEstado.BAJANDO_DEL_CABLE;
                    Pri_HazVisible( true );
                }
                break;    

            case TEstado.PASANDO_CABLE:
            case TEstado.YENDO_A_BAJAR_DEL_POSTE:
            case TEstado.YENDO_A_ASOMARSE_A_VENTANA:
            case TEstado.YENDO_A_COLARSE_POR_TRANSFER:
                m_pBicho.GetMotor().Para();
                m_uEstado =  TEstado.PARADO_COLGADO;
                break;    

            //Comportamiento mal definido, mejor pasarse el resto de acciones
            //p no hacer nada
            case TEstado.MIRANDO_POR_VENTANA:
            case TEstado.FRENANDO:
            case TEstado.YENDO_AL_POSTE:
            case TEstado.BAJANDO_POSTE:
            case TEstado.ENGANCHANDO_POSTE:
                break;
        }
    }

    private void GestionaOrdenAvanzarPorPad( TOrdenUsuario pOrdenUsuario )
    {
        // Running mode selects the speed from Misc for this bicho. The state becomes PASANDO_CABLE
        // whatever the current phase, without checking the physical state.
        bool bCorriendo = ( pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE );
        m_pBicho.GetMotor().AvanzaControlPad( pOrdenUsuario.u.Angulo, Misc.CompruebaVelocidadBuscadorSegunBicho( m_pBicho, bCorriendo ), bCorriendo );
        m_uEstado =  TEstado.PASANDO_CABLE;        
    }

    private void GestionaOrdenAsomarseATransfer( TOrdenUsuario pOrdenUsuario )
    {    
        // A null target clears m_pVentana and does nothing else. A blocked window, or a bicho not
        // on a cable, ends the action.
        m_pVentana = null;
        if( pOrdenUsuario.u.pBicho != null ) 
        {
            m_pVentana = pOrdenUsuario.u.pBicho;
            TInfoVentana pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
            if( pInfoVentana != null && ! pInfoVentana.EstaBloqueado())
            {
                if( m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE )
                {
                    CCable pCable = m_pBicho.GetMotor().GetCable();
                    TDescriptorPosicion pDescPos = new TDescriptorPosicion();
                    // The approach point is computed on the cable held by the motor; if no point
                    // is found, the bicho stops and hangs.
                    if( pCable.CalculaPuntoParaMirarPorVentana( m_pVentana, pDescPos ) )
                    {
                        m_pBicho.GetMotor().GotoPosCable( pDescPos.Posicion );
                        m_uEstado  = TEstado.YENDO_A_ASOMARSE_A_VENTANA;
                    }
                    else // algo ha id mal, paramos para no tener aqu’n listo
                    {
                        m_pBicho.GetMotor().Para();
                        m_uEstado = TEstado.PARADO_COLGADO;
                    }
                }
                else
                {
                   IniciaDesactivacion();
                }
            }
            else
            {
                IniciaDesactivacion();
            }
        }          
    }
    
    private void GestionaOrdenDejarDeIr( TOrdenUsuario pOrdenUsuario )
    {
        // Only acts while walking to the pole; the order is ignored in every other state.
        switch( m_uEstado )
        {
            case TEstado.YENDO_AL_POSTE:
                // Si ya he terminado, me busco zona de frenado
                if( m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL )
                {
                    m_uEstado = TEstado.FRENANDO;
                    m_pComporUsuario.Frena();
                }
                else
                {
                    IniciaDesactivacion();
                } 
                break;
        }
    }
    private void GestionaOrdenDejarDeAsomarse( TOrdenUsuario pOrdenUsuario )
    {
        // Only acts while looking: it releases the window and leaves the bicho hanging on the
        // cable.
        switch( m_uEstado )
        {
            case TEstado.MIRANDO_POR_VENTANA:
                if( m_bConDramatica )
                {
                    Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica( m_iVentana );
                    TInfoVentana pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
                    pInfoVentana.DejoDeBloquearte();
                    m_pBicho.QuitaDeLaVentana();
                    if( Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(pInfoVentana.GetEscenarioDestino()) != null )
                    {
                        Misc.QuitaDummyDeVentana(m_pBicho);
                    }
                    m_pBicho.SetApartable( true );
                    m_bConDramatica = false;
                }
                m_uEstado = TEstado.PARADO_COLGADO;
                break;
        }
    }
    
    private void GestionaOrdenColarsePorTransfer( TOrdenUsuario pOrdenUsuario )
    {    
        // Same checks as the look order, using the same look point on the cable, but the approach
        // ends in the slip-through state.
        m_pVentana = null;
        if( pOrdenUsuario.u.pBicho != null ) 
        {
            m_pVentana = pOrdenUsuario.u.pBicho;
            TInfoVentana pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
            if( pInfoVentana != null && ! pInfoVentana.EstaBloqueado())
            {
                if( m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE )
                {
                    CCable pCable = m_pBicho.GetMotor().GetCable();
                    TDescriptorPosicion pDescPos = new TDescriptorPosicion();
                    if( pCable.CalculaPuntoParaMirarPorVentana( m_pVentana, pDescPos ) )
                    {
                        m_pBicho.GetMotor().GotoPosCable( pDescPos.Posicion );
                        m_uEstado  = TEstado.YENDO_A_COLARSE_POR_TRANSFER;
                    }
                    else // algo ha id mal, paramos para no tener aqu’n listo
                    {
                        m_pBicho.GetMotor().Para();
                        m_uEstado = TEstado.PARADO_COLGADO;
                    }
                }
                else
                {
                   IniciaDesactivacion();
                }
            }
            else
            {
                IniciaDesactivacion();
            }
        }          
    }
    
    private void GestionaOrdenColarsePorTransferAsomado( TOrdenUsuario pOrdenUsuario )
    {    
        // Only acts while looking. Since looking blocked the window, the blocked branch releases
        // the dramatic slot and the block, then blocks the window again for the slip-through.
        if( m_uEstado == TEstado.MIRANDO_POR_VENTANA )
        {
            TInfoVentana pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
            if( pInfoVentana != null && pInfoVentana.EstaBloqueado())
            {
                if( m_bConDramatica )
                {
                    Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica( m_iVentana );
                    pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
                    pInfoVentana.DejoDeBloquearte();
                    m_pBicho.QuitaDeLaVentana();
                    m_pBicho.SetApartable( true );
                    if( Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(pInfoVentana.GetEscenarioDestino()) != null )
                    {
                        Misc.QuitaDummyDeVentana(m_pBicho);
                    }
                    m_bConDramatica = false;
                }

                m_pBicho.GetMotor().CuelatePorVentanaDesdeCable( m_pVentana );
                ((TInfoVentana)m_pVentana.GetInfoEspecial()).TeEstoyBloqueando();
                m_uEstado = TEstado.COLANDOSE_POR_TRANSFER;
            }
            else
            {
                // An unblocked window is blocked again and the bicho keeps looking, so repeating
                // the order then finds it blocked and slips through.
                pInfoVentana.TeEstoyBloqueando();
            }
        }
    }
    
    private void SumergeCamara()
    {
        // Passes the bicho's current angle and position so the camera dives from where the bicho
        // is.
        TAngulo pAngulo = m_pBicho.GetAngulo();
        TDescriptorPosicion pDescPos = m_pBicho.GetDescPos_INSTANCE();
        Misc.GestionaCamaraAlSumergir( m_pBicho, pDescPos, pAngulo );
    }
    
    private void NotificaComienzoModoBuzo()
    {
        TAngulo pAngulo = new TAngulo();
        pAngulo.SetGrados( VEL_GIRO );
    }

    private void GestionaOrdenBajaPoste()
    {
        // Descending starts only when paused, climbing or inactive; other states ignore the order.
        if( m_uEstado == TEstado.PAUSADO_EN_POSTE ||
            m_uEstado == TEstado.SUBIENDO_A_CABLE ||
            m_uEstado == TEstado.INACTIVA )
        {
            m_pBicho.GetMotor().BajaPoste();
            m_uEstado =  TEstado.BAJANDO_POSTE;
        }
    }
    
    private void GestionaOrdenSubePoste()
    {
        // Climbing starts only when paused, descending or inactive, with the same SubePoste
        // argument as after hooking.
        if( m_uEstado == TEstado.PAUSADO_EN_POSTE ||
            m_uEstado == TEstado.BAJANDO_POSTE ||
            m_uEstado == TEstado.INACTIVA )
        {
            m_pBicho.GetMotor().SubePoste( m_pBicho.GetInfoAliado().FlagsPuedo.IsSet( m_bUsoCables ? 1u : 0u ) );
            m_uEstado =  TEstado.SUBIENDO_A_CABLE;
        }
    }

    /// <summary>
    /// Shared drop used by the pause orders: the motor drops, Run_Cayendo ends the action when the
    /// motor stops, and the bicho is shown.
    /// </summary>
    private void Descuelgate()
    {
        m_pBicho.GetMotor().Descuelgate();
        m_uEstado = TEstado.CAYENDO;
        Pri_HazVisible( true );
    }

    private void Pri_UsaPoste( CBicho pPoste )
    {
        /*
            * No puedo estar seguro de que el SIFs sea el adecuado,
            * por lo que hay que comprobar si hay cable o no, y s¡ no
            * parar el bicho
            */
        TInfoPoste pInfoPoste = (TInfoPoste)pPoste.GetInfoEspecial();
        // The motor is told whether the pole actually has a cable, so it can stop the bicho when
        // there is none.
        if( pInfoPoste.GetCable() != null )
        {
            m_pBicho.GetMotor().TrepaPorPoste( pPoste, true );
        }
        else
        {
            m_pBicho.GetMotor().TrepaPorPoste( pPoste, false );
        }
        m_uEstado = TEstado.ENGANCHANDO_POSTE;
        // The latch is reset from the current flag value here rather than cleared, so a bicho
        // already seen when it hooks stays visible.
        m_bMeHanVistoAlemanes = m_pBicho.GetFlags().IsSet( 4u );                                 
    }

    private void Pri_HazVisible( bool bHacerVisible )
    {
        // Membership in world list group 4 changes only when it differs from the request, so
        // repeated calls do nothing.
        if( bHacerVisible )
        {
            if( ( m_pBicho.GetFlagsListas() & 4u ) == 0u )  
            {
                Globals.g_pMundo.MeteBichoEnListas( m_pBicho, 4u, true );
            }
        }
        else
        {
            if( ( m_pBicho.GetFlagsListas() & 4u ) != 0u)
            {
                Globals.g_pMundo.SacaBichoDeListas( m_pBicho, 4u, true );
            }
        }
    }
    
    private void BorraVars()
    {
        // Defaults used by the constructor, Init and loading: no targets, no window slot (-1), no
        // cable scenario (-1), and an invalid control type.
        m_uEstado = TEstado.INACTIVA;
        m_pPoste = null; 
        m_pVentana = null;
        m_TipoControl = TTipoControl.CONTROL_INVALID;
        m_iTiempoChapuzon = 0;
        m_iEscenarioCable = -1;
        m_bConDramatica = false;
        m_bMeHanVistoAlemanes = false;
        m_bUsoCables = false;
        m_iVentana = -1;
    }

    private void LiberaVars()
    {
    }
}
