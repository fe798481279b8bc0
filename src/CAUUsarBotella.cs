/// <summary>
/// Runs a character's use of a bottle from its inventory as a small state machine. An order picks a
/// normal or narcotized bottle and a target position, starts the put-bottle sequence and enters
/// LANZANDO. Each Run call then advances the current state until the sequence's time mark moves the
/// bottle out of the inventory to the target and sends it a thrown message. The per-state handlers
/// read movement and animation status from m_pComporUsuario and end through IniciaDesactivacion,
/// which resets every field via BorraVars. The narcotized flag must be set before
/// GestionaOrdenDejarBotella runs, because every later bottle lookup uses it.
/// </summary>
public class CAUUsarBotella : CAcUsuario
{
    private enum TEstado//ONLY_SAVE_VARS = BOOL
    {
        INACTIVO = 0,
        YENDO_A_PUNTO,
        PONIENDO_BOTELLA,
        FRENANDO,
        LANZANDO,
        VUELVE_A_MIRAR_DESPUES_DE_LANZAR
    };
    /// <summary>
    /// Passed, in degrees, as the allowed facing error to the facing check in
    /// GestionaOrdenDejarBotella; a target already faced within this margin causes no turn.
    /// </summary>
    const float ANG_MARGEN = 5f;
    /// <summary>
    /// INACTIVO means the action is not running, which is what CompruebaEstasActiva reports.
    /// </summary>
    TEstado m_Estado;                //ONLY_SAVE_VARS
    /// <summary>
    /// Target copied from the order; LanzaBotella places the bottle here, and IniciaDesactivacion
    /// treats a null sector as no pending throw.
    /// </summary>
    TDescriptorPosicion m_DescPosTarget = new TDescriptorPosicion();//SAVE
    /// <summary>
    /// Set once PonBotella drops the bottle, so the time mark in PONIENDO_BOTELLA drops it only
    /// once.
    /// </summary>
    bool m_bBotellaSoltada;//SAVE
    /// <summary>
    /// Bottle found when the order was accepted; PonBotella drops this one, while LanzaBotella
    /// looks a bottle up again by type.
    /// </summary>
    CBicho m_pBotella;//SAVE 
    /// <summary>
    /// True selects narcotized bottles and false normal ones, for the order handler,
    /// PuedoPonerBotella and LanzaBotella.
    /// </summary>
    bool m_bNarcotizada;//SAVE
    /// <summary>
    /// Both Run_Lanzando and IniciaDesactivacion throw only while this is false, so a bottle is
    /// thrown at most once per order.
    /// </summary>
    bool m_bBotellaLanzada;//SAVE

    public CAUUsarBotella()
    {
        BorraVars();
    }
    public override void End()
    {
        // Clears state only when IsOk; base.End runs before BorraVars, so the fields are still set
        // while the base shuts down.
        if(IsOk())//ONLY_SAVE
        {
            LiberaVars();//ONLY_SAVE
            base.End();
            BorraVars();
        }
    }
    public override int Init(CMsb pMsb)//ONLY_SAVE
    {
        // Fields are cleared before base initialisation, and the base result is returned
        // unchanged.
        BorraVars();
        return base.Init(pMsb);
    }
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)//ONLY_SAVE
    {
        return base.Attach(pBicho, pComporUsuario);
    }
    public override void Run()
    {
        // INACTIVO has no case, so an idle action only runs base.Run, which always follows the
        // state handler.
        switch(m_Estado)
        {
            case TEstado.YENDO_A_PUNTO: Run_YendoAPunto(); break;
            case TEstado.PONIENDO_BOTELLA: Run_PoniendoBotella(); break;
            case TEstado.FRENANDO: Run_Frenando(); break;
            case TEstado.LANZANDO: Run_Lanzando(); break;
            case TEstado.VUELVE_A_MIRAR_DESPUES_DE_LANZAR: Run_VuelveAMirarDespuesDeLanzar(); break;
        }
        base.Run();
    }
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // True for the two put-bottle verbs and the stop verb; any other verb returns false and
        // leaves the action unchanged.
        bool bEstaAceptada = true;
        switch(pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_PON_BOTELLA_EN_POSICION : 
            {
                // Set before the handler, because GestionaOrdenDejarBotella chooses the bottle
                // type from this flag.
                m_bNarcotizada = false;
                GestionaOrdenDejarBotella(pOrdenUsuario);
            }
            break;
            case TOrdenUsuario.Verbo.Val.V_PON_BOTELLA_NARCOTIZADA_EN_POSICION : 
            {
                m_bNarcotizada = true;
                GestionaOrdenDejarBotella(pOrdenUsuario);
            }
            break;
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR : GestionaOrdenDejaDeIr(); break;
            default: bEstaAceptada = false; break;
        }
        return bEstaAceptada;
    }
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // The accepted result is ignored on activation.
        RecibeOrdenUsuario(pOrdenUsuario);
    }
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // Stopping in LANZANDO before the release mark still throws the bottle, provided a target
        // sector exists and a bottle of the chosen type is carried; the sequence's representative
        // frames are activated first.
        if(!m_bBotellaLanzada && m_DescPosTarget.pSector != null && m_Estado == TEstado.LANZANDO && PuedoPonerBotella())
        {
            m_pComporUsuario.ActivaFramesRepresentativos(GetSecuencia());
            LanzaBotella();
        }

        // LanzaBotella turns own initiative on; every deactivation turns it off here.
        m_pComporUsuario.ActivaIniciativaPropia(false);

        // A NORMALIZANDO deactivation keeps the current sequence; any other reason removes it.
        if(Motivo != TMotivoDesactivacion.NORMALIZANDO) 
        {
            m_pComporUsuario.QuitaSecuencia();
        }

        BorraVars();
    }
    public override bool CompruebaEstasActiva()
    {
        return m_Estado != TEstado.INACTIVO;
    }
    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }
    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_USAR_BOTELLA;
    }
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);
        // Flags are set only when at least one bottle of that type is carried, while both counts
        // are written in every case.
        if(m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_BOTELLA))
            pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_BOTELLA);
        if(m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_BOTELLA_NARCOTIZADA))
            pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_BOTELLA_NARCOTIZADA);
        pInfoAliado.uNumBotellasNormales = m_pBicho.GetNumBichosDeTipo(TipoBicho.TPB_BOTELLA);
        pInfoAliado.uNumBotellasNarcotizadas = m_pBicho.GetNumBichosDeTipo(TipoBicho.TPB_BOTELLA_NARCOTIZADA);

    }
    public override int Serialise(ISavRW _pRW)
    {
        // On load the fields are cleared first, so a base that is not IsOk leaves the action
        // inactive.
        if(_pRW.IsReading()) BorraVars();

        base.Serialise(_pRW);
        if(IsOk())
        {
            // State is stored as one byte; this field order must be the same on save and load.
            m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
            m_pBotella = _pRW.savPtr(m_pBotella);
            m_bBotellaSoltada = _pRW.savType(m_bBotellaSoltada);
            m_bNarcotizada = _pRW.savType(m_bNarcotizada);
            m_bBotellaLanzada = _pRW.savType(m_bBotellaLanzada);
            m_DescPosTarget.Serialise(_pRW);
        }
        return 0;
    }
    void Run_YendoAPunto()
    {
        // Arrival calls SetApartable(false), starts the put sequence and moves to
        // PONIENDO_BOTELLA; a failed move ends the action, and any other status keeps waiting.
        switch(m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            {
                m_pBicho.SetApartable(false);
                m_pComporUsuario.PonSecuencia(GetSecuencia());
                m_Estado = TEstado.PONIENDO_BOTELLA;
            }
            break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO :
                IniciaDesactivacion(); 
            break;
        }
    }
    void Run_PoniendoBotella()
    {
        // At the time mark the stored bottle is dropped once at the character's own position; if
        // no bottle of the chosen type is carried any more, the action ends instead.
        if(!m_bBotellaSoltada && SecuenciaEnMarcaDeTiempo(GetSecuencia()))
        {
            if(PuedoPonerBotella())
            {
                PonBotella();
            }
            else
            {
                IniciaDesactivacion();
            }
        }

        CGestorAnimPeaton.TEstadoEjecucion nEstadoAnim = m_pComporUsuario.GetEstadoAnim();
        // The end of the animation finishes the action with the order-done sound, whether or not
        // the bottle was dropped.
        if(nEstadoAnim == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
        {    
            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    void Run_Frenando()
    {
        // Waits until the braking move stops executing, whatever its result, then ends.
        if(m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            IniciaDesactivacion();
        }
    }
    void Run_VuelveAMirarDespuesDeLanzar()
    {
        // Ends once the look sequence set after throwing from a window stops executing.
        if(m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
            IniciaDesactivacion();
    }
    void Run_Lanzando()
    {
        // The release mark is checked every frame in LANZANDO until the bottle is thrown; the call
        // to LanzaBotella does not change state, so the end of the animation is what leaves this
        // state.
        if(!m_bBotellaLanzada && SecuenciaEnMarcaDeTiempo(GetSecuencia()))
        {
            // The bottle can leave the inventory between the order and the mark; then nothing is
            // thrown and the action ends.
            if(PuedoPonerBotella())
            {
                LanzaBotella();
            }
            else
            {
                IniciaDesactivacion();
            }
        }
        else
        {   
            // Runs only on frames where no throw happens, so the end of the animation is seen no
            // earlier than the frame after the throw.
            if(m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
            {
                PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
               
                // A character leaning out of a window first plays SdS_ASOMA_MIRA_YO and waits for
                // it in VUELVE_A_MIRAR_DESPUES_DE_LANZAR; otherwise the action ends now.
                if(m_pBicho.GetBichoVentanaAsomado() != null)
                {
                    m_pBicho.GetDummy().Anim_SetSecLibre((uint)TAnim.SdS_ASOMA_MIRA_YO, -1);
                    m_Estado = TEstado.VUELVE_A_MIRAR_DESPUES_DE_LANZAR;
                }
                else
                {
                    IniciaDesactivacion();
                }
            }
        }
    }

    void GestionaOrdenDejarBotella(TOrdenUsuario pOrdenUsuario)
    {
        // The order is accepted only if the target has a sector and a bottle of the chosen type is
        // carried; otherwise the action ends with no start sound.
        TDescriptorPosicion DescPos = new TDescriptorPosicion();
        CBicho pBotella = null;
        if(m_bNarcotizada)
        {
            pBotella = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_BOTELLA_NARCOTIZADA);
        }
        else
        {
            pBotella = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_BOTELLA);
        }

        DescPos.CopyFrom(pOrdenUsuario.u.Pos);
        if(DescPos.pSector != null && pBotella != null)
        {
            PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);

            // LanzaBotella clears this mark on the bottle it throws.
            pBotella.SetNoTransferiblePorUso(true);
            
            m_pComporUsuario.PonSecuencia(GetSecuencia());
            m_DescPosTarget.CopyFrom(pOrdenUsuario.u.Pos);
            m_pBotella = pBotella;

            // When leaning out of a window, the same sequence is also set as a free animation on
            // the dummy.
            if(m_pBicho.GetBichoVentanaAsomado() != null)
            {
                m_pBicho.GetDummy().Anim_SetSecLibre(GetSecuencia(), -1);
            }

            // Turns only when the target is in the same scenario and not already faced within
            // ANG_MARGEN.
            if(m_pBicho.m_nEscenario == pOrdenUsuario.u.Pos.pSector.GetIndiceEscenario()
            && !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pOrdenUsuario.u.Pos, TAngulo.MakeAnguloGrados(ANG_MARGEN)))
            {
                m_pComporUsuario.EncaraHaciaPosicion(pOrdenUsuario.u.Pos);
            }

            // Cleared so that a repeated order can throw again.
            m_bBotellaLanzada = false;
            m_Estado = TEstado.LANZANDO;
        }
        else
        {
            IniciaDesactivacion();
        }


    }
    void GestionaOrdenDejaDeIr()
    {
        // YENDO_A_PUNTO brakes and waits in FRENANDO; PONIENDO_BOTELLA drops the bottle and ends
        // if it is not yet dropped, and does nothing otherwise; every other state ends
        // immediately.
        switch(m_Estado)
        {
            case TEstado.YENDO_A_PUNTO: 
            {
                m_pComporUsuario.Frena();
                m_Estado = TEstado.FRENANDO;
            }break;
            case TEstado.PONIENDO_BOTELLA:
            {
                if(!m_bBotellaSoltada)
                {
                    PonBotella();
                    IniciaDesactivacion();
                }
            }
            break;
            default : IniciaDesactivacion(); break;
        }
    }

    void BorraVars()
    {
        m_Estado = TEstado.INACTIVO;
        m_pBotella = null;
        m_bBotellaSoltada = false;
        m_bNarcotizada = false;
        m_bBotellaLanzada = false;
        m_DescPosTarget.DP_NULL();
    }
    void LiberaVars()
    {}

    bool PuedoPonerBotella()
    {
        // Checks only that some bottle of the chosen type is carried, not that it is the one
        // stored in m_pBotella.
        bool bPuedo = false;
        
        if(m_bNarcotizada)
        {
            bPuedo = m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_BOTELLA_NARCOTIZADA);
        }
        else
        {
            bPuedo = m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_BOTELLA);
        }
        return bPuedo;
    }

    void PonBotella()
    {
        // Uses the character's own position, sector and scenario; with no stored bottle nothing
        // happens and m_bBotellaSoltada stays false.
        if(m_pBotella != null)
        {
            m_pBicho.SacaDeInventarioEnPos(m_pBotella, m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho.m_nEscenario);
            m_bBotellaSoltada = true;
        }
    }
    void LanzaBotella()
    {
        // Searches again by type rather than using m_pBotella, so any carried bottle of the chosen
        // type is the one thrown.
        CBicho pBotella = null;

        if(m_bNarcotizada)
            pBotella = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_BOTELLA_NARCOTIZADA);
        else
            pBotella = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_BOTELLA);

        if(pBotella != null)
        {
            m_pComporUsuario.ActivaIniciativaPropia(true);

            pBotella.SetNoTransferiblePorUso(false);
            
            // Needs a non-null target sector; the order handler only enters LANZANDO with one, and
            // IniciaDesactivacion checks it before calling.
            m_pBicho.SacaDeInventarioEnPos(pBotella, m_DescPosTarget.Posicion, m_DescPosTarget.pSector, m_DescPosTarget.pSector.GetIndiceEscenario());
            pBotella.SetPintable(false);

            // The message carries the thrower and a copy of the target, with no transfer object.
            TMsgTeLanzo Msg = new TMsgTeLanzo();
            Msg.pBichoLanzador = m_pBicho;
            Msg.DescPosLanzamiento.CopyFrom(m_DescPosTarget);
            Msg.pTransfer = null;
            
            pBotella.RecibeMensaje((int)TMensaje.MSG_TE_ARROJAN, Msg);
            // Set only when a bottle was found, so a failed search leaves the throw pending for
            // IniciaDesactivacion.
            m_bBotellaLanzada = true;
        }
    }

    uint GetSecuencia()
    {
        // The standing sequence is used in EL_NORMAL and the crouched one in any other logical
        // state, so the choice follows the posture at each call.
        if(m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            return (uint)TAnim.SdS_PON_BOTELLA_NORMAL;
        else
            return (uint)TAnim.SdS_PON_BOTELLA_AGACHADO;
    }
    bool SecuenciaEnMarcaDeTiempo(uint uSec)
    {
        bool bEstamos;
        // A sequence without a time mark falls back to frame 0, so the drop or throw happens as
        // soon as that frame is reached.
        if(m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(uSec))
            bEstamos = m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(uSec);
        else
            bEstamos = m_pComporUsuario.CompruebaSecuenciaEstaEnFrame(uSec, 0);
        
        return bEstamos;
    }
}
