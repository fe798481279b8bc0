/*
 * Drives a guard dog creature as a per-tick state machine on top of a movement helper, an
 * animation helper and a death/health helper, which it creates in Init and binds to the creature
 * in Attach. Each Run first ticks those three helpers, then hands control to the dead or hurt
 * handler if either applies. Otherwise it scans vision, dummies and heard sounds for the strongest
 * event the current state allows, and lets GestionaEvento switch state on it. Only if no switch
 * happened does it run the handler of the current state. State changes go through SetEstado or the
 * PonEnEstado_ helpers, which clean up the outgoing state before storing the new one, and
 * Serialise saves and restores all of this in a fixed order.
 */
using static CComporDoberman;
using static GlobalMembers;
using static Unity.Mathematics.math;

public partial class CComporDoberman : CCompor
{
    /// <summary>
    /// Bit indexes stored in m_uFlags; since AlSalirDelEstado clears every flag on each state
    /// change, a flag only lives within the state that set it.
    /// </summary>
    enum AnonymousEnum
    {
        F_NULO,
        F_COMER_A_QUIETO,
        F_DURMIENDOSE
    };

    TEstado m_nEstado;    //! El estado actual del comportamiento
    CFlags m_uFlags = new CFlags();
    /// <summary>
    /// Shared countdown reused by ST_COMIENDO, ST_ESPERANDO, ST_ATENDIENDO_RUIDO and the barking
    /// states; each PonEnEstado_ helper that needs it reloads it.
    /// </summary>
    int m_nTiempoEnEstado;                //! Tiempo hasta que lanzar evento de estado
    int m_nTiempoParaLadridoNormal;    //! Tiempo hasta que lance el próximo ladrido normal
    uint m_uTiempoComiendo;            //! El tiempo que dura comiendo
    uint m_uNumTicksNarcotico;        //! El número de ticks atontado que lo cuenta el anim
    uint m_uNumGiro;                    //! Por las curvas. En buscando aliado numero de giros ejecutados
    float m_fVelCorriendo;   //! La velocidad corriendo
    /// <summary>
    /// Recomputed from scratch in every ActualizaEventoDeMayorPrioridad, and set even when the ally
    /// event loses the priority filter, so states that are already chasing can still tell whether
    /// the ally is in sight.
    /// </summary>
    bool m_bVeoAliadoEnEsteTick;    //! Veo aliado en este tick
    /// <summary>
    /// Holds the last sequence started through Pri_PonSecuencia; Run_ST_ATONTADO overwrites it with
    /// uint.MaxValue.
    /// </summary>
    uint m_uAnimPuesta;            //! anim que he puesto
    /// <summary>
    /// Set when the food being approached is of the narcotized type; Run_ST_COMIENDO uses it to
    /// decide whether eating ends in ST_ATONTADO.
    /// </summary>
    bool m_bEstoyComiendoFileteNarcotizado;
    /// <summary>
    /// Cleared at the start of each attack, so the fallback bite at the end of the sequence is only
    /// sent if the time mark never fired.
    /// </summary>
    bool m_bHeMordido;
    /// <summary>
    /// Read from the DURMIENTE key in Init; sends both the initial state and every return to route
    /// to ST_DURMIENDO instead.
    /// </summary>
    bool m_bSoyDormilon;

    /// <summary>
    /// Winning event of the current tick, written by ActualizaEventoDeMayorPrioridad and read by
    /// GestionaEvento.
    /// </summary>
    TEvento m_Evento = new TEvento();

    //! Datos relacionados con el estado ST_HERIDO / ST_MUERTO
    CImpacto m_ImpactoRecibido = new CImpacto();    //! El impacto que ha recibido
    /// <summary>
    /// Origin of the last impact; it is also copied to m_UltimoPunto, so the dog heads there once
    /// the hurt reaction ends.
    /// </summary>
    TDescriptorPosicion m_DescPosImpacto = new TDescriptorPosicion();

    /// <summary>
    /// Squared bite range: Init squares the configured distance so Pri_EnviaImpacto can compare it
    /// with Dist2Vector without a square root.
    /// </summary>
    float m_Dist2Minima = 0;

    /// <summary>
    /// Seeded in Attach from the creature token; supplies the random offsets and the bark
    /// intervals.
    /// </summary>
    CRandom m_Random = new CRandom();


    /// <summary>
    /// Half-width in degrees, compared against TAngulo.GetGrados in EstaBichoTargetEnRangoMirada.
    /// </summary>
    const float ANGULORANGOMIRADA = 40.0f;


    /// <summary>
    /// Helpers created in Init, bound in Attach, ticked at the start of every Run and serialised as
    /// instances by MiSav.
    /// </summary>
    CGestorMovimiento m_pGMov;
    CMuerte m_pMuerte;
    CGestorAnimPeaton m_pGestorAnim;

    CBicho m_pBichoTarget;    //! El bicho sobre el que me he fijado de manera específica (con la tabla de targets)
    CBicho m_pBichoComida;    //! La comida de perro que estoy yendo a comer
    CDummy m_pDummyTarget; 
    TDescriptorPosicion m_UltimoPunto =
        new TDescriptorPosicion(); //! Desc Pos. Guarda aliado, posicion de impacto, ...
    TDescriptorPosicion m_PosSonidoAAtender = new TDescriptorPosicion();    //! Donde comportamiento oyó el sonido

    TDescriptorPosicion m_DescPosBichoTarget = new TDescriptorPosicion(); //! Desc pos en la que se ha visto al bicho target
    TDescriptorPosicion m_DescPosBichoComida = new TDescriptorPosicion(); //! Desc pos en la que se ha visto al bicho de comida doom
    TDescriptorPosicion m_DescPosDummyTarget = new TDescriptorPosicion();

    /// <summary>
    /// Reused on each tick to walk the list of heard sounds; Set and End bracket every scan.
    /// </summary>
    CLinkedListPtrIterator<TSonLog> m_TSonLog_Iter = new CLinkedListPtrIterator<TSonLog>();

    const int NUMSECSATENDERRUIDO = 2;                //! Segundos que atiende un ruido
    /// <summary>
    /// Ticks, shared by ST_ESPERANDO and the countdown after turning in ST_ATENDIENDO_RUIDO.
    /// </summary>
    const int TIEMPO_ESPERANDO = 50;
    /// <summary>
    /// Ticks between barking rounds in ST_LADRANDO_A_ALIADO and ST_LADRANDO_A_DUMMY.
    /// </summary>
    const int TIEMPO_ENTRE_LADRIDOS = 10;

    public CComporDoberman() { }

    /// <summary>
    /// Ends any previous setup and resets every field before reading configuration, so a used
    /// instance can be initialised again. Returns the first non-zero result from the base, movement
    /// or death setup, or 0 when all of them succeed.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();
        int ret = 0;

        ret = base.Init(pMsb);

        // Read before the ret check, so a sleeping dog is flagged even if base initialisation
        // failed.
        m_bSoyDormilon = pMsb.FindKeyedBool("DURMIENTE", false);

        if (ret == 0)
        {
            // Tick counts from the global parameters: how long eating lasts, and the length loaded
            // for the narcotized state.
            m_uTiempoComiendo = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_NUM_TICKS_DOBERMAN_COMIENDO;
            m_uNumTicksNarcotico = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_NUM_TICKS_DOBERMAN_NARCOTIZADO;

            //! GestorMovimiento
            if (ret == 0)
            {
                m_pGMov = new CGestorMovimiento();
                // Each helper is configured from its own sub-key of the message block.
                CMsb subMsb = pMsb.FindKey("GESTOR_MOVIMIENTO");

                ret = m_pGMov != null ? m_pGMov.Init(subMsb) : 1;
            }

            //! Muerte
            if (ret == 0)
            {
                m_pMuerte = new CMuerte();
                CMsb subMsb4 = pMsb.FindKey("MUERTE");
                ret = m_pMuerte != null ? m_pMuerte.Init(subMsb4, false) : 1;
            }
        }


        // Preloads the same sound identifier that Ladra plays for alarm barks.
        PrimSonidos.PreloadSonido(Base.STR2FLI('P', 'E', 'R', '2'));

        // Set after BorraVars has zeroed it; every chase, approach and flight request uses this
        // speed.
        m_fVelCorriendo = 8.0f;
        
        m_nEstado = TEstado.ST_INICIO;

        m_Dist2Minima = Globals.g_pParametrosGlobales.GetPorIndice_Float_DISTANCIAMUERDODOBERMAN;

        // Stored squared: a configured bite distance of 1.5 becomes 2.25, which matches the
        // squared result of Dist2Vector.
        m_Dist2Minima *= m_Dist2Minima;

        if (ret == 0)
        {
            // The animation helper is created after the other helpers, and its Init result does
            // not change ret.
            m_pGestorAnim = new CGestorAnimPeaton();
            if (m_pGestorAnim != null)
                m_pGestorAnim.Init();
            else
                ret = 0;
        }

        return ret;
    }


    /// <summary>
    /// Releases the helper references only when the base reports an initialised component, then
    /// ends the base.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }


    /// <summary>
    /// Order matters: the helpers tick first so that this tick's movement, animation and health
    /// status are current before the state machine reads them.
    /// </summary>
    public override void Run()
    {
        m_pGMov.Run();
        m_pGestorAnim.Run();
        m_pMuerte.Run();

        // Cleared on every tick and set again only by the approach and attack handlers, so other
        // creatures see the flag only while the dog is actively going for an ally.
        m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ANIMAL_ATACANDO_ALIADO);

        // Death and the hurt state override everything: while either holds, neither event scanning
        // nor the regular state handler runs.
        if (m_pMuerte.GetSalud() == CMuerte.TEstadoSalud.STS_MUERTO)
        {
            Run_ST_MUERTO();
            return;
        }
        else if (m_nEstado == TEstado.ST_HERIDO)
        {
            Run_ST_HERIDO();
            return;
        }

        // Refreshes m_Evento and m_bVeoAliadoEnEsteTick; it must run before the state handlers,
        // which read that flag.
        bool hayeventonuevo = ActualizaEventoDeMayorPrioridad();
        bool estadoguardado = false;

        //! Atiende evento anterior, si no puede, ejecuta máquina de estados
        if (hayeventonuevo)
        {
            // True only when the event caused a state change; the new state's handler then waits
            // until the next tick.
            estadoguardado = GestionaEvento();
        }

        if (!estadoguardado)
        {
            // Dispatch on the current state; ST_HERIDO is not listed because it was handled above.
            switch (m_nEstado)
            {
                case TEstado.ST_INICIO: Run_ST_INICIO(); break;
                case TEstado.ST_SIGUIENDORUTA: Run_ST_SIGUIENDORUTA(); break;
                case TEstado.ST_YENDO_A_ALIADO: Run_ST_YENDO_A_ALIADO(); break;
                case TEstado.ST_YENDO_A_ULTIMO_PUNTO_ALIADO: Run_ST_YENDO_A_ULTIMO_PUNTO_ALIADO(); break;
                case TEstado.ST_BUSCANDO_ALIADO: Run_ST_BUSCANDO_ALIADO(); break;
                case TEstado.ST_ATACANDO_ALIADO: Run_ST_ATACANDO_ALIADO(); break;
                case TEstado.ST_YENDO_A_COMIDA: Run_ST_YENDO_A_COMIDA(); break;
                case TEstado.ST_COMIENDO: Run_ST_COMIENDO(); break;
                case TEstado.ST_ATONTADO: Run_ST_ATONTADO(); break;
                case TEstado.ST_LADRANDO_A_ALIADO: Run_ST_LADRANDO_A_ALIADO(); break;
                case TEstado.ST_LADRANDO_A_DUMMY: Run_ST_LADRANDO_A_DUMMY(); break;
                case TEstado.ST_ESPERANDO: Run_ST_ESPERANDO(); break;
                case TEstado.ST_ATENDIENDO_PASOS: Run_ST_ATENDIENDO_PASOS(); break;
                case TEstado.ST_ATENDIENDO_RUIDO: Run_ST_ATENDIENDO_RUIDO(); break;
                case TEstado.ST_MUERTO: Run_ST_MUERTO(); break;
                case TEstado.ST_DURMIENDO: Run_ST_DURMIENDO(); break;
                case TEstado.ST_HUYENDO_ATROPELLO: Run_ST_HUYENDO_ATROPELLO(); break;
                case TEstado.ST_ATENDIENDO_HABITACULO: Run_ST_ATENDIENDO_HABITACULO(); break;

            }
        }
    }


    /// <summary>
    /// Handles impacts, bark-position queries and flight requests sent by other objects; any other
    /// message is ignored.
    /// </summary>
    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        TMensaje eMensaje = (TMensaje)iMensaje;

        switch (eMensaje)
        {
            case TMensaje.MSG_ERES_IMPACTADO:
                {
                    // Impact details are kept for the hurt and death states, and the impact origin
                    // becomes the point to investigate once the hurt reaction is over.
                    TMsgImpacto pMensaje = (TMsgImpacto)objParam;
                    if (pMensaje != null)
                    {
                        m_pMuerte.RecibeImpacto(pMensaje);

                        m_ImpactoRecibido.CopyFrom(pMensaje.pImpacto);
                        m_DescPosImpacto.CopyFrom(pMensaje.DescPosOrigen);

                        m_UltimoPunto.CopyFrom(m_DescPosImpacto);

                    }

                    // While the death helper is playing its reaction, the dog switches to
                    // ST_HERIDO; AlSalirDelEstado runs first so the outgoing state can clean up.
                    if (m_pMuerte.GetEstado() == CMuerte.TEstado.ST_EJECUTANDO)
                    {
                        AlSalirDelEstado( TEstado.ST_HERIDO);
                        m_nEstado = TEstado.ST_HERIDO;
                    }

                    // Checked after the hurt switch, so a lethal hit ends in ST_MUERTO even when
                    // it also started a reaction.
                    if (m_pMuerte.GetSalud() == CMuerte.TEstadoSalud.STS_MUERTO)
                    {
                        PonEnEstado_ST_MUERTO();
                    }

                    break;
                }
            case TMensaje.MSG_A_DONDE_LADRAS:
                {
                    // Only in the chasing, barking and waiting states is the caller's descriptor
                    // overwritten with the last known ally position; otherwise it keeps whatever
                    // the caller put in it.
                    if ((m_nEstado == TEstado.ST_YENDO_A_ALIADO) || (m_nEstado == TEstado.ST_YENDO_A_ULTIMO_PUNTO_ALIADO) ||
                        (m_nEstado == TEstado.ST_LADRANDO_A_ALIADO) || (m_nEstado == TEstado.ST_ESPERANDO))
                    {
                        ((TDescriptorPosicion)objParam).CopyFrom(m_UltimoPunto);
                    }

                    break;
                }
            case TMensaje.MSG_ESTAS_EN_ZONA_DE_ATROPELLO:
                {
                    // A dead or dying dog ignores the warning; otherwise it runs toward the given
                    // position.
                    if (!m_pBicho.EstaMuertoOMuriendo())
                    {
                        PonEnEstado_ST_HUYENDO_ATROPELLO(((TDescriptorPosicion)objParam).Posicion);
                    }

                    break;
                }
            case TMensaje.MSG_ESPECIAL_LEFTCLICK: break; // ignore
        }
    }


    /// <summary>
    /// Binds the base, movement and death helpers to the creature in that order, stopping at the
    /// first non-zero result, then seeds the random generator. The vision and cursor flags are set
    /// whatever the result.
    /// </summary>
    public override int Attach(CBicho pBicho)
    {
        int ret = 0;
        ret = base.Attach(pBicho);

        if ((m_pGMov != null) && (ret == 0))
        {
            ret = m_pGMov.Attach(pBicho);

            // Dogs with a patrol use the TMOV_ALEMAN mobility type for it.
            if (m_pGMov.HayPatrullaje())
            {
                m_pGMov.SetFlagsYMovilidadPatrullaje(0, TTipoMovilidad.TMOV_ALEMAN);
            }
        }

        if ((m_pMuerte != null) && (ret == 0))
        {
            ret = m_pMuerte.Attach(pBicho);

            if (ret == 0)
            {
                // Links the death helper to the movement helper that was attached just before.
                ret = m_pMuerte.LigaGestorMovimiento(m_pGMov);
            }
        }

        if (ret == 0)
        {
            ret = m_Random.Init(m_pBicho.GetToken());
        }

        // Establecer flags de a quien veo
        CBitArray pFlags = pBicho.GetVista().GetFlagsAQuienVeo();
        // Makes the vision component report allies, ally crowds, FL_VIS_HAB_ALIADO creatures and
        // dogs; ActualizaEventoDeMayorPrioridad turns these sightings into events.
        pFlags.Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO);
        pFlags.Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO_CHUSMA);
        pFlags.Set((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
        pFlags.Set((int)CBicho.TFlagsVisibilidad.FL_VIS_PERRO);

        if (ret == 0)
        {
            m_pGestorAnim.Attach(m_pBicho);
        }

        // Sets FL_CUR_DISPARABLE on the creature's cursor flags.
        m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_DISPARABLE);

        return ret;
    }


    /// <summary>
    /// Unbinds the helpers before clearing m_pBicho; the helper objects themselves stay allocated.
    /// </summary>
    public override void Detach()
    {
        m_pGMov.Detach();

        m_pGestorAnim.Detach();
        m_pMuerte.Detach();

        m_pBicho = null;
    }


    /// <summary>
    /// Resets every field to its empty value without ending anything; Init and the reading side of
    /// Serialise call it before filling the fields again.
    /// </summary>
    public void BorraVars()
    {
        m_nEstado = TEstado.ST_INICIO;

        m_pGMov = null;
        m_pMuerte = null;

        m_nTiempoEnEstado = 0;
        m_nTiempoParaLadridoNormal = 0;
        m_fVelCorriendo = 0.0f;

        m_pBichoTarget = null;
        m_pDummyTarget = null;
        m_pBichoComida = null;

        m_uAnimPuesta = 0;

        m_UltimoPunto.Posicion = TVector3.Zero;
        m_UltimoPunto.pSector = null;
        m_uNumGiro = 0;

        m_bVeoAliadoEnEsteTick = false;

        m_pGestorAnim = null;

        m_bEstoyComiendoFileteNarcotizado = false;
        m_bHeMordido = false;

        m_uTiempoComiendo = 0;
        m_uNumTicksNarcotico = 0;

        m_DescPosBichoTarget.DP_NULL();
        m_DescPosBichoComida.DP_NULL();
        m_DescPosDummyTarget.DP_NULL();
        m_PosSonidoAAtender.DP_NULL();

        m_ImpactoRecibido.BorraVars();
        m_DescPosImpacto.DP_NULL();


        m_uFlags.ClearAll();
    }


    /// <summary>
    /// Drops the three helper references; called from End.
    /// </summary>
    public void LiberaVars()
    {
        m_pGMov = null;
        m_pMuerte = null;

        m_pGestorAnim = null;
    }


    /// <summary>
    /// Serialises the three helper instances. On reading, the death helper is linked again to the
    /// freshly read movement helper, as Attach does on a fresh start.
    /// </summary>
    public int MiSav(ISavRW _pRW)
    {
        _pRW.savSerialiseInstance(ref m_pGMov);
        _pRW.savSerialiseInstance(ref m_pMuerte);
        _pRW.savSerialiseInstance(ref m_pGestorAnim);

        if (_pRW.IsReading())
        {
            // Reatachar m_pMuerte
            m_pMuerte.LigaGestorMovimiento(m_pGMov);
        }

        return 0;
    }


    /// <summary>
    /// On reading, BorraVars runs first so that fields not covered below start from their reset
    /// values; the save calls must run in the same order when writing and reading.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            // The state is stored as a byte; TEstado has 20 values, so it fits.
            m_nEstado = (TEstado)_pRW.savType((byte)m_nEstado);
            m_uFlags.Serialise(_pRW);
            m_nTiempoEnEstado = _pRW.savType(m_nTiempoEnEstado);
            m_nTiempoParaLadridoNormal = _pRW.savType(m_nTiempoParaLadridoNormal);

            m_uTiempoComiendo = _pRW.savType(m_uTiempoComiendo);
            m_uNumTicksNarcotico = _pRW.savType(m_uNumTicksNarcotico);
            m_uNumGiro = _pRW.savType(m_uNumGiro);
            m_fVelCorriendo = _pRW.savType(m_fVelCorriendo);

            m_bVeoAliadoEnEsteTick = _pRW.savType(m_bVeoAliadoEnEsteTick);
            m_uAnimPuesta = _pRW.savType(m_uAnimPuesta);
            m_bEstoyComiendoFileteNarcotizado = _pRW.savType(m_bEstoyComiendoFileteNarcotizado);
            m_bHeMordido = _pRW.savType(m_bHeMordido);
            m_bSoyDormilon = _pRW.savType(m_bSoyDormilon);

            m_ImpactoRecibido.Serialise(_pRW);
            m_DescPosImpacto.Serialise(_pRW);

            m_Dist2Minima = _pRW.savType(m_Dist2Minima);

            m_Random.Serialise(_pRW);

            // Creature and dummy references go through savPtr rather than being stored as values.
            m_pBichoTarget = _pRW.savPtr(m_pBichoTarget);
            m_pBichoComida = _pRW.savPtr(m_pBichoComida);
            m_pDummyTarget = _pRW.savPtr(m_pDummyTarget);

            m_UltimoPunto.Serialise(_pRW);
            m_PosSonidoAAtender.Serialise(_pRW);

            m_DescPosBichoTarget.Serialise(_pRW);
            m_DescPosBichoComida.Serialise(_pRW);
            m_DescPosDummyTarget.Serialise(_pRW);

            // The helpers are serialised last, after all plain fields.
            MiSav(_pRW);
        }

        return 0;
    }

    //------------- Métodos Privados ---------------
    void AlSalirDelEstado(TEstado EstadoProximo)
    {
        // Runs while m_nEstado still holds the outgoing state, so the switch below cleans up after
        // the state being left; every exit clears all m_uFlags bits and the expression overlay.
        m_uFlags.ClearAll();

        m_pBicho.Anim_SetPegoteExpresion((int)TPegoteObjetos.PO_NULO);

        switch (m_nEstado)
        {
            // These two states turned vision off and left a sequence running, so leaving them
            // turns vision back on and drops the sequence.
            case TEstado.ST_ATONTADO:
            case TEstado.ST_DURMIENDO:
                {
                    m_pBicho.GetVista().ActivaVista();
                    m_pBicho.Anim_SetPegoteExpresion((int)TPegoteObjetos.PO_NULO);

                    m_pGestorAnim.QuitaSecuencia();
                    break;
                }

            case TEstado.ST_ATACANDO_ALIADO:
            case TEstado.ST_COMIENDO:
            case TEstado.ST_LADRANDO_A_ALIADO:
            case TEstado.ST_LADRANDO_A_DUMMY:
            case TEstado.ST_HERIDO:

                {
                    // Leaving an animation-driven state drops its sequence, except when going to
                    // ST_MUERTO or ST_HERIDO, which are left to handle the sequence themselves.
                    switch (EstadoProximo)
                    {
                        // Si es a un estado de transición le dejo a él que haga el QuitaSecuencia()
                        case TEstado.ST_MUERTO:
                        case TEstado.ST_HERIDO:
                            {
                                break;
                            }

                        default:
                            m_pGestorAnim.QuitaSecuencia();
                            break;
                    }

                    break;
                }
        }
    }


    /// <summary>
    /// Single entry point for state changes: cleanup of the old state always comes before the
    /// assignment.
    /// </summary>
    void SetEstado(TEstado Estado)
    {
        AlSalirDelEstado(Estado);
        m_nEstado = Estado;
    }


    /// <summary>
    /// Tries to run at the ally; if VeABicho returns non-zero, the dog barks from where it stands
    /// instead.
    /// </summary>
    void PonEnEstado_ST_YENDO_A_ALIADO()
    {
        // Starts the last known point at the ally's seen position, so losing sight leads the dog
        // to where the ally was last seen.
        m_UltimoPunto.CopyFrom(m_DescPosBichoTarget);
        Ladra(TTipoLadrido.LADRIDO_ALARMA);

        // Stops any current movement before issuing the new path request, as the other
        // movement-starting helpers also do.
        m_pGMov.Para();

        if (m_pGMov.VeABicho(
            m_pBichoTarget,
            m_fVelCorriendo,
            true,
            CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL,
            TTipoMovilidad.TMOV_ALEMAN,
            0,
            TTipoUso.USO_APROXIMAR) == 0)
        {
            SetEstado(TEstado.ST_YENDO_A_ALIADO);
        }
        else
        {
            PonEnEstado_ST_LADRANDO_A_ALIADO();
        }
    }


    /// <summary>
    /// Starts a bite sequence and resets m_bHeMordido so this bite is counted afresh.
    /// </summary>
    void PonEnEstado_ST_ATACANDO_ALIADO()
    {
        SetEstado(TEstado.ST_ATACANDO_ALIADO);

        m_bHeMordido = false;

        Pri_PonSecuencia((uint)Sequence.SEC_ATACAR_CENTRADO);
    }


    /// <summary>
    /// Approaches the food creature; whether it is narcotized is decided here, from the food's
    /// type, before eating starts.
    /// </summary>
    void PonEnEstado_ST_YENDO_A_COMIDA()
    {
        SetEstado(TEstado.ST_YENDO_A_COMIDA);

        if (m_pBichoComida.GetTipoBicho() == TipoBicho.TPB_COMIDA_PERRO_NARCOTIZADA)
        {
            m_bEstoyComiendoFileteNarcotizado = true;
        }

        Ladra(TTipoLadrido.LADRIDO_NORMAL);

        m_pGMov.Para();
        m_pGMov.VeABicho(m_pBichoComida, m_fVelCorriendo, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL,
            TTipoMovilidad.TMOV_ALIADO, 0, TTipoUso.USO_APROXIMAR);
    }


    /// <summary>
    /// Starts eating: the food receives MSG_FAKE_MUERTO and the eating countdown is loaded. With
    /// m_uTiempoComiendo at 3, Run_ST_COMIENDO decrements on three ticks and leaves on the fourth.
    /// </summary>
    void PonEnEstado_ST_COMIENDO()
    {
        SetEstado(TEstado.ST_COMIENDO);

        Pri_PonSecuencia((uint)Sequence.SEC_QUIETO_A_COMER);

        m_pBichoComida.RecibeMensaje((int)TMensaje.MSG_FAKE_MUERTO, null);
        m_nTiempoEnEstado = (int)m_uTiempoComiendo;
    }


    void PonEnEstado_ST_MUERTO()
    {
        SetEstado(TEstado.ST_MUERTO);
    }


    /// <summary>
    /// Narcotized reaction: vision off, an expression overlay, and the transition from eating to
    /// standing still with F_COMER_A_QUIETO set so Run_ST_ATONTADO knows when it ends; the death
    /// helper gets SetSoloSangre(true).
    /// </summary>
    void PonEnEstado_ST_ATONTADO()
    {
        SetEstado(TEstado.ST_ATONTADO);
        m_pBicho.Anim_SetPegoteExpresion((int)TPegoteObjetos.PO_GENERICO_NUMEROS);
        m_pBicho.GetVista().DesactivaVista();

        Pri_PonSecuencia((uint)Sequence.SEC_COMER_A_QUIETO);

        m_uFlags.Set((uint)AnonymousEnum.F_COMER_A_QUIETO);

        m_nTiempoEnEstado = (int)m_uNumTicksNarcotico;
        m_pMuerte.SetSoloSangre(true);
    }


    /// <summary>
    /// Sleepy dogs never follow a route; they go to sleep instead.
    /// </summary>
    void PonEnEstado_ST_SIGUIENDORUTA()
    {
        if (m_bSoyDormilon)
        {
            PonEnEstado_ST_DURMIENDO();
        }
        else
        {
            SetEstado(TEstado.ST_SIGUIENDORUTA);

            m_pGMov.SigueRuta();
        }
    }


    /// <summary>
    /// Walks to m_UltimoPunto with a questioning expression; the caller must have filled
    /// m_UltimoPunto first.
    /// </summary>
    void PonEnEstado_ST_YENDO_A_ULTIMO_PUNTO_ALIADO()
    {
        SetEstado(TEstado.ST_YENDO_A_ULTIMO_PUNTO_ALIADO);
        m_pBicho.Anim_SetPegoteExpresion((int)TPegoteObjetos.PO_GENERICO_INTERGOGATORIO);

        m_pGMov.Para();
        m_pGMov.VeAPunto(
            m_UltimoPunto,
            m_fVelCorriendo,
            true,
            CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL,
            TTipoMovilidad.TMOV_ALEMAN,
            0);
    }


    /// <summary>
    /// Starts a look-around: the first turn adds 120 degrees, m_uNumGiro restarts at 0 and the
    /// target is forgotten.
    /// </summary>
    void PonEnEstado_ST_BUSCANDO_ALIADO()
    {
        SetEstado(TEstado.ST_BUSCANDO_ALIADO);
        m_pBicho.Anim_SetPegoteExpresion((int)TPegoteObjetos.PO_GENERICO_INTERGOGATORIO);  

        TAngulo Destino = new TAngulo();
        Destino.SetSuma(m_pBicho.GetAngulo(), TAngulo.c_120_Ang);

        m_pGMov.Para();
        m_pGMov.GiraSobreMundo(Destino, TipoGiro.TIPO_GIRO_RAPIDO);

        m_uNumGiro = 0;
        m_pBichoTarget = null;
    }


    /// <summary>
    /// Idle wait of TIEMPO_ESPERANDO ticks, counted down in Run_ST_ESPERANDO.
    /// </summary>
    void PonEnEstado_ST_ESPERANDO()
    {
        SetEstado(TEstado.ST_ESPERANDO);

        m_nTiempoEnEstado = TIEMPO_ESPERANDO;
    }


    /// <summary>
    /// Barks at the ally in place, keeps m_UltimoPunto up to date and arms the barking countdown.
    /// </summary>
    void PonEnEstado_ST_LADRANDO_A_ALIADO()
    {
        SetEstado(TEstado.ST_LADRANDO_A_ALIADO);
     

        m_pBicho.Anim_SetPegoteExpresion((int)TPegoteObjetos.PO_DOBERMAN_FURIOSO);

        m_UltimoPunto.CopyFrom(m_DescPosBichoTarget);

        Ladra(TTipoLadrido.LADRIDO_ALARMA);

        m_nTiempoEnEstado = TIEMPO_ENTRE_LADRIDOS;

        Pri_PonSecuencia((uint)Sequence.SEC_LADRANDO_ENEMIGO);
    }


    /// <summary>
    /// Same as barking at an ally, but aimed at the dummy's position.
    /// </summary>
    void PonEnEstado_ST_LADRANDO_A_DUMMY()
    {
        SetEstado(TEstado.ST_LADRANDO_A_DUMMY);

        m_pBicho.Anim_SetPegoteExpresion((int)TPegoteObjetos.PO_DOBERMAN_FURIOSO);

        m_nTiempoEnEstado = TIEMPO_ENTRE_LADRIDOS;
        Pri_PonSecuencia((uint)Sequence.SEC_LADRANDO_ENEMIGO);

        m_UltimoPunto.CopyFrom(m_DescPosDummyTarget);

        Ladra(TTipoLadrido.LADRIDO_ALARMA);
    }


    /// <summary>
    /// Only sounds from the dog's own scenario are investigated, and any other sends it back to
    /// route; investigating means stopping and turning toward the sound.
    /// </summary>
    void PonEnEstado_ST_ATENDIENDO_PASOS( TDescriptorPosicion DescPos)
    {
        if (DescPos.pSector.GetIndiceEscenario() == m_pBicho.m_nEscenario)
        {
            SetEstado(TEstado.ST_ATENDIENDO_PASOS);
            m_pBicho.Anim_SetPegoteExpresion((int)TPegoteObjetos.PO_DOBERMAN_HUELE);

            m_PosSonidoAAtender.CopyFrom(DescPos);

            m_pGMov.Para();
            m_pGMov.GiraHaciaPos(m_PosSonidoAAtender, TipoGiro.TIPO_GIRO_RAPIDO);
        }
        else
        {
            PonEnEstado_ST_SIGUIENDORUTA();
        }
    }


    /// <summary>
    /// Like ST_ATENDIENDO_PASOS, plus a TIEMPO_ESPERANDO countdown that keeps the dog facing the
    /// noise after the turn.
    /// </summary>
    void PonEnEstado_ST_ATENDIENDO_RUIDO(TDescriptorPosicion DescPos)
    {
        if (DescPos.pSector.GetIndiceEscenario() == m_pBicho.m_nEscenario)
        {
            SetEstado(TEstado.ST_ATENDIENDO_RUIDO);
            m_pBicho.Anim_SetPegoteExpresion((int)TPegoteObjetos.PO_DOBERMAN_HUELE);

            m_PosSonidoAAtender.CopyFrom(DescPos);
            m_nTiempoEnEstado = TIEMPO_ESPERANDO;

            m_pGMov.Para();
            m_pGMov.GiraHaciaPos(m_PosSonidoAAtender, TipoGiro.TIPO_GIRO_RAPIDO);
        }
        else
        {
            PonEnEstado_ST_SIGUIENDORUTA();
        }
    }


    /// <summary>
    /// Sleep: vision off, sleeping overlay and a crouch request; F_DURMIENDOSE marks that the
    /// crouch is still under way.
    /// </summary>
    void PonEnEstado_ST_DURMIENDO()
    {
        SetEstado(TEstado.ST_DURMIENDO);
        m_pBicho.Anim_SetPegoteExpresion((int)TPegoteObjetos.PO_DOBERMAN_DURMIENDO);
        m_pBicho.GetVista().DesactivaVista();

        m_uFlags.Set((uint)AnonymousEnum.F_DURMIENDOSE);

        m_pGMov.CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO, null);
    }


    /// <summary>
    /// Flees toward pPos, finding the sector in that direction from the current one, and uses a
    /// path flag that ignores static creatures.
    /// </summary>
    void PonEnEstado_ST_HUYENDO_ATROPELLO( TVector3 pPos)
    {
        SetEstado(TEstado.ST_HUYENDO_ATROPELLO);

        TDescriptorPosicion DescPos = new TDescriptorPosicion();
        DescPos.Posicion = pPos;
        DescPos.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.GetPos(), DescPos.Posicion, m_pBicho.GetSector());

        m_pGMov.Para();
        m_pGMov.VeAPunto(
            DescPos,
            m_fVelCorriendo,
            true,
            CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL,
            false,
            TTipoMovilidad.TMOV_ALEMAN,
            (uint)CPathTool.TFlags.PF_IGNORA_BICHOS_ESTATICOS);
    }


    /// <summary>
    /// Sets ST_LADRANDO_A_ALIADO rather than ST_ATENDIENDO_HABITACULO, so the ally-barking handler
    /// runs on the next ticks.
    /// </summary>
    void PonEnEstado_ST_ATENDIENDO_HABITACULO()
    {
        SetEstado(TEstado.ST_LADRANDO_A_ALIADO);

        m_pBicho.Anim_SetPegoteExpresion((int)TPegoteObjetos.PO_DOBERMAN_FURIOSO);

        m_UltimoPunto.CopyFrom(m_DescPosBichoTarget);

        Ladra(TTipoLadrido.LADRIDO_ALARMA);

        Pri_PonSecuencia((uint)Sequence.SEC_LADRANDO_ENEMIGO);
    }


    /// <summary>
    /// On the first tick, chooses between sleeping and following the route.
    /// </summary>
    void Run_ST_INICIO()
    {
        if (m_bSoyDormilon)
        {
            PonEnEstado_ST_DURMIENDO();
        }
        else
        {
            PonEnEstado_ST_SIGUIENDORUTA();
        }
    }


    /// <summary>
    /// Follows the movement helper's status. While moving, the dog keeps tracking the ally, or
    /// falls back to the last point if sight is lost. On arrival it attacks if the ally is still
    /// seen, and if the path fails it returns to route.
    /// </summary>
    void Run_ST_YENDO_A_ALIADO()
    {
        switch (m_pGMov.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                {
                    if (!m_bVeoAliadoEnEsteTick)
                    {
                        PonEnEstado_ST_YENDO_A_ULTIMO_PUNTO_ALIADO();
                    }
                    else
                    {
                        // Tells the target it is being watched and raises the attacking flag that
                        // is cleared at the top of Run.
                        m_pBichoTarget.RecibeMensaje((int)TMensaje.MSG_QUE_ESTAS_VIENDO, m_pBicho);
                        m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ANIMAL_ATACANDO_ALIADO);

                        // Gaze is pinned on the target only while it lies within ANGULORANGOMIRADA
                        // of the dog's heading.
                        if (EstaBichoTargetEnRangoMirada())
                        {
                            m_pBicho.GetVista().FijaEnPunto(m_DescPosBichoTarget.Posicion);
                        }

                        // Actualiza punto
                        m_UltimoPunto.CopyFrom(m_DescPosBichoTarget);
                    }

                    break;
                }

            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                {
                    if (m_bVeoAliadoEnEsteTick)
                    {
                        PonEnEstado_ST_ATACANDO_ALIADO();
                    }
                    else
                    {
                        PonEnEstado_ST_YENDO_A_ULTIMO_PUNTO_ALIADO();
                    }

                    break;
                }

            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                {
                    PonEnEstado_ST_SIGUIENDORUTA();
                    break;
                }
        }
    }


    /// <summary>
    /// The bite lands when the sequence reaches its time mark. If the sequence ends first, a bite
    /// is sent anyway, and then the dog resumes chasing or heads to the last point.
    /// </summary>
    void Run_ST_ATACANDO_ALIADO()
    {
        if ((m_pBicho.Anim_EstaSecEnMarcaTiempo((uint)Sequence.SEC_ATACAR_CENTRADO)))
        {
            m_pBichoTarget.RecibeMensaje((int)TMensaje.MSG_QUE_ESTAS_VIENDO, m_pBicho);
            m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ANIMAL_ATACANDO_ALIADO);

            Pri_EnviaImpacto();

            m_bHeMordido = true;
            return;
        }

        // Si he terminado secuencia caso normal impongo bofetón
        if (m_pGestorAnim.GetEstado() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
        {
            // Fallback so that each attack sequence produces a bite attempt even if the mark was
            // never seen.
            if (!m_bHeMordido)
            {
                Pri_EnviaImpacto();
                m_bHeMordido = true;
            }

            m_pGestorAnim.QuitaSecuencia();

            if (m_bVeoAliadoEnEsteTick)
            {
                PonEnEstado_ST_YENDO_A_ALIADO();
            }
            else
            {
                PonEnEstado_ST_YENDO_A_ULTIMO_PUNTO_ALIADO();
            }
        }
    }


    /// <summary>
    /// Returns to route when the food has no bites left or the path fails, and starts eating on
    /// arrival.
    /// </summary>
    void Run_ST_YENDO_A_COMIDA()
    {
        // En el tick anterior me han birlado la comida
        if (((TInfoComidaPerro)m_pBichoComida.GetInfoEspecial()).iNumBocados == 0)
        {
            PonEnEstado_ST_SIGUIENDORUTA();
        }
        else
        {
            switch (m_pGMov.GetEstado())
            {
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    {
                        PonEnEstado_ST_COMIENDO();

                        break;
                    }

                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    {
                        PonEnEstado_ST_SIGUIENDORUTA();

                        break;
                    }
            }
        }
    }


    /// <summary>
    /// Restarts SEC_COMER whenever the previous sequence ends, so the transition into eating is
    /// followed by a loop until the countdown runs out.
    /// </summary>
    void Run_ST_COMIENDO()
    {
        if (m_pGestorAnim.GetEstado() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
        {
            Pri_PonSecuencia((uint)Sequence.SEC_COMER);
        }

        // When the countdown reaches zero the meal ends: narcotized food leads to ST_ATONTADO, and
        // any other food back to route.
        if (m_nTiempoEnEstado <= 0)
        {
            if (m_bEstoyComiendoFileteNarcotizado == true)
            {
                PonEnEstado_ST_ATONTADO();
            }
            else
            {
                m_pGestorAnim.QuitaSecuencia();
                PonEnEstado_ST_SIGUIENDORUTA();
            }
        }
        else
        {
            m_nTiempoEnEstado--;
        }
    }


    void Run_ST_MUERTO()
    {
    }


    /// <summary>
    /// Once the transition from eating to standing still finishes, the flag is cleared so this runs
    /// only once, and the dog crouches.
    /// </summary>
    void Run_ST_ATONTADO()
    {
        if ((m_uFlags.IsSet((uint)AnonymousEnum.F_COMER_A_QUIETO)
            && (m_pGestorAnim.GetEstado() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)))
        {
            // FIN TRANSICION COMER A QUIETO
            m_uFlags.Clear((uint)AnonymousEnum.F_COMER_A_QUIETO);

            m_pGMov.CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO, null);
            m_uAnimPuesta = uint.MaxValue;
        }
    }


    void Run_ST_SIGUIENDORUTA()
    {
    }


    /// <summary>
    /// Gaze is held straight ahead while walking; when movement stops for any reason, the dog
    /// starts looking around.
    /// </summary>
    void Run_ST_YENDO_A_ULTIMO_PUNTO_ALIADO()
    {
        m_pBicho.GetVista().FijaEnAngulos(TAngulo.c_ZeroAng, TAngulo.c_ZeroAng);

        if (m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            PonEnEstado_ST_BUSCANDO_ALIADO();
        }
    }


    /// <summary>
    /// Each completed turn advances m_uNumGiro. Turns 1 and 2 add 120 degrees each, which with the
    /// first turn makes a full circle. Turn 3 subtracts 135 degrees, turn 4 adds 135 back, and the
    /// fifth completion returns to route.
    /// </summary>
    void Run_ST_BUSCANDO_ALIADO()
    {
        m_pBicho.GetVista().FijaEnAngulos(TAngulo.c_ZeroAng, TAngulo.c_ZeroAng);

        if (m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            TAngulo Destino = new TAngulo();
            ++m_uNumGiro;

            switch (m_uNumGiro)
            {
                case 1:
                case 2:
                    Destino.SetSuma(m_pBicho.GetAngulo(), TAngulo.c_120_Ang);
                    m_pGMov.Para();
                    m_pGMov.GiraSobreMundo(Destino, TipoGiro.TIPO_GIRO_RAPIDO);
                    break;

                case 3:
                    Destino.SetResta(m_pBicho.GetAngulo(), TAngulo.c_135_Ang);
                    m_pGMov.Para();
                    m_pGMov.GiraSobreMundo(Destino, TipoGiro.TIPO_GIRO_RAPIDO);
                    break;

                case 4:
                    Destino.SetSuma(m_pBicho.GetAngulo(), TAngulo.c_135_Ang);
                    m_pGMov.Para();
                    m_pGMov.GiraSobreMundo(Destino, TipoGiro.TIPO_GIRO_RAPIDO);
                    break;

                case 5:
                   PonEnEstado_ST_SIGUIENDORUTA();
                   break;
            }
        }
    }


    /// <summary>
    /// Counts down TIEMPO_ENTRE_LADRIDOS ticks while keeping m_UltimoPunto on the ally; losing
    /// sight switches to waiting, and when the countdown hits zero the dog tries to approach again.
    /// </summary>
    void Run_ST_LADRANDO_A_ALIADO()
    {
        m_nTiempoEnEstado--;

        m_UltimoPunto.CopyFrom(m_DescPosBichoTarget);

        if (!m_bVeoAliadoEnEsteTick)
        {
            PonEnEstado_ST_ESPERANDO();
        }

        if (m_nTiempoEnEstado == 0)
        {
            // NOTA.- Considero que siempre es useless atender a los pasos cuando estoy
            // ante un aliado --> considero que el aliado no hará ruido y con su vista
            // tengo más que suficiente.
            m_pGestorAnim.QuitaSecuencia();
            PonEnEstado_ST_YENDO_A_ALIADO();
        }
    }


    /// <summary>
    /// Seeing an ally restarts the approach; otherwise, after TIEMPO_ESPERANDO ticks, the dog
    /// returns to route.
    /// </summary>
    void Run_ST_ESPERANDO()
    {
        m_nTiempoEnEstado--;

        if (m_bVeoAliadoEnEsteTick)
        {
            PonEnEstado_ST_YENDO_A_ALIADO();
        }

        if (m_nTiempoEnEstado == 0)
        {
            PonEnEstado_ST_SIGUIENDORUTA();
        }
    }


    /// <summary>
    /// Every TIEMPO_ENTRE_LADRIDOS ticks, the dummy-barking state is entered again, which reloads
    /// the countdown and barks once more.
    /// </summary>
    void Run_ST_LADRANDO_A_DUMMY()
    {
        m_nTiempoEnEstado--;

        m_UltimoPunto.CopyFrom(m_DescPosDummyTarget);

        if (!m_bVeoAliadoEnEsteTick)
        {
            PonEnEstado_ST_ESPERANDO();
        }

        if (m_nTiempoEnEstado == 0)
        {
            // NOTA.- Considero que siempre es useless atender a los pasos cuando estoy
            // ante un aliado --> considero que el aliado no hará ruido y con su vista
            // tengo más que suficiente.
            m_pGestorAnim.QuitaSecuencia();
            PonEnEstado_ST_LADRANDO_A_DUMMY();
        }
    }


    /// <summary>
    /// Switches to ST_ESPERANDO once the turn toward the steps stops.
    /// </summary>
    void Run_ST_ATENDIENDO_PASOS()
    {
        if (m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            m_pGMov.Para();
            PonEnEstado_ST_ESPERANDO();
        }
    }


    /// <summary>
    /// Both the turn and the countdown must be finished; until then the countdown is decremented,
    /// stopping at 0.
    /// </summary>
    void Run_ST_ATENDIENDO_RUIDO()
    {
        if ((m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO) &&
            (m_nTiempoEnEstado == 0))
        {
            m_pGMov.Para();
            PonEnEstado_ST_ESPERANDO();
        }
        else
        {
            if (m_nTiempoEnEstado != 0)
            {
                m_nTiempoEnEstado--;
            }
        }
    }


    /// <summary>
    /// Stays hurt while the death helper plays its reaction, then goes to m_UltimoPunto, which the
    /// impact set to its origin.
    /// </summary>
    void Run_ST_HERIDO()
    {
        // Ha acabado la animación de herido
        if (m_pMuerte.GetEstado() != CMuerte.TEstado.ST_EJECUTANDO)
        {
            PonEnEstado_ST_YENDO_A_ULTIMO_PUNTO_ALIADO();
        }
    }


    /// <summary>
    /// When the crouch requested on falling asleep finishes, the sleeping overlay is applied again,
    /// once.
    /// </summary>
    void Run_ST_DURMIENDO()
    {
        if ((m_uFlags.IsSet((uint)AnonymousEnum.F_DURMIENDOSE)) &&
            (m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO))
        {
            m_uFlags.Clear((uint)AnonymousEnum.F_DURMIENDOSE);

            m_pBicho.Anim_SetPegoteExpresion((int)TPegoteObjetos.PO_DOBERMAN_DURMIENDO);
        }
    }


    /// <summary>
    /// Whatever ends the flight, success or failure, leads into the look-around.
    /// </summary>
    void Run_ST_HUYENDO_ATROPELLO()
    {
        // He acabado de huir
        if (m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            PonEnEstado_ST_BUSCANDO_ALIADO();
        }
    }


    /// <summary>
    /// Counts down like the barking states, then tries to approach the target.
    /// </summary>
    void Run_ST_ATENDIENDO_HABITACULO()
    {
        m_nTiempoEnEstado--;

        if (m_nTiempoEnEstado == 0)
        {
            // NOTA.- Considero que siempre es useless atender a los pasos cuando estoy
            // ante un aliado --> considero que el aliado no hará ruido y con su vista
            // tengo más que suficiente.
            m_pGestorAnim.QuitaSecuencia();
            PonEnEstado_ST_YENDO_A_ALIADO();
        }
    }


    /// <summary>
    /// Turns m_Evento into a state change and returns true only when one happened. Nothing is
    /// handled while narcotized, and an event that matches the state already running is ignored so
    /// that state is not restarted.
    /// </summary>
    bool GestionaEvento()
    {
        bool ret = false;

        if (m_nEstado != TEstado.ST_ATONTADO)
        {
            // EV_VEO_PERRO has no case here, so a dog sighting can win the event scan without
            // changing state.
            switch (m_Evento.m_eTipoEvento)
            {
                case TTipoEvento.EV_NULO:
                    {

                        break;
                    }

                case TTipoEvento.EV_VEO_ALIADO:
                    {
                        // Already closing in or biting: a new ally sighting changes nothing.
                        if ((m_nEstado == TEstado.ST_YENDO_A_ALIADO) || (m_nEstado == TEstado.ST_ATACANDO_ALIADO))
                        {
                        }
                        else
                        {
                            m_pBichoTarget = m_Evento.m_pBicho;
                            m_DescPosBichoTarget.CopyFrom(m_Evento.m_DescPos);
                            PonEnEstado_ST_YENDO_A_ALIADO();
                            ret = true;
                        }

                        break;
                    }

                case TTipoEvento.EV_VEO_ALIADO_DUMMY:
                    {
                        if (m_nEstado == TEstado.ST_LADRANDO_A_DUMMY)
                        {
                        }
                        else
                        {
                            m_pDummyTarget = m_Evento.m_pDummy;
                            m_DescPosDummyTarget.CopyFrom(m_Evento.m_DescPos);
                            PonEnEstado_ST_LADRANDO_A_DUMMY();
                            ret = true;
                        }

                        break;
                    }

                case TTipoEvento.EV_SIENTO_COMIDA:
                    {
                        // Food is ignored while the dog is already going to or eating food, or
                        // when the food's iTiempoPudrirse is zero or less.
                        if ((m_nEstado == TEstado.ST_YENDO_A_COMIDA) || (m_nEstado == TEstado.ST_COMIENDO) ||
                            (((TInfoComidaPerro)m_Evento.m_pBicho.GetInfoEspecial()).iTiempoPudrirse <= 0))
                        {
                        }
                        else
                        {
                            m_pBichoComida = m_Evento.m_pBicho;
                            m_DescPosBichoComida.CopyFrom(m_Evento.m_DescPos);
                            PonEnEstado_ST_YENDO_A_COMIDA();
                            ret = true;
                        }

                        break;
                    }

                case TTipoEvento.EV_OIGO_RUIDO:
                    {
                        if (m_nEstado == TEstado.ST_ATENDIENDO_RUIDO)
                        {
                        }
                        else
                        {
                            PonEnEstado_ST_ATENDIENDO_RUIDO(m_Evento.m_DescPos);
                            ret = true;
                        }

                        break;
                    }

                case TTipoEvento.EV_OIGO_PASOS:
                    {
                        if (m_nEstado == TEstado.ST_ATENDIENDO_PASOS)
                        {
                        }
                        else
                        {
                            PonEnEstado_ST_ATENDIENDO_PASOS(m_Evento.m_DescPos);
                            ret = true;
                        }

                        break;
                    }

                case TTipoEvento.EV_VEO_HABITACULO:
                    {
                        if (m_nEstado != TEstado.ST_ATENDIENDO_HABITACULO)
                        {
                            m_pBichoTarget = m_Evento.m_pBicho;
                            m_DescPosBichoTarget.CopyFrom(m_Evento.m_DescPos);
                            PonEnEstado_ST_ATENDIENDO_HABITACULO();
                            ret = true;
                        }

                        break;
                    }
            }
        }

        return ret;
    }


    /// <summary>
    /// Drops the running sequence before starting the new one, and records its number in
    /// m_uAnimPuesta.
    /// </summary>
    void Pri_PonSecuencia(uint uNumSecuencia)
    {
        m_pGestorAnim.QuitaSecuencia();
        m_uAnimPuesta = uNumSecuencia;
        m_pGestorAnim.PonSecuencia(m_uAnimPuesta);
    }

    /// <summary>
    /// Overload that takes the Sequence enum directly.
    /// </summary>
    void Pri_PonSecuencia(Sequence uNumSecuencia) => Pri_PonSecuencia((uint)uNumSecuencia);


    /// <summary>
    /// Bites only if the target is within the squared range m_Dist2Minima; the neck-bite impact
    /// carries the dog as sender and the dog's own position as origin.
    /// </summary>
    void Pri_EnviaImpacto()
    {
        if (Dist2Vector(m_pBicho.GetPos(), m_pBichoTarget.GetPos()) < m_Dist2Minima)
        {
            // Mandar impacto a B!
            CImpacto pImpacto = new CImpacto();

            pImpacto.Set(CImpacto.TTipoImpacto.MORDISCO_CUELLO);

            TMsgImpacto msgImpacto = new TMsgImpacto();

            msgImpacto.pBicho = m_pBicho;
            msgImpacto.DescPosOrigen.CopyFrom(m_pBicho.GetpDescPos());
            msgImpacto.pImpacto = pImpacto;

            m_pBichoTarget.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, msgImpacto);
        }
    }


    //! CALCULA SI EL BICHO TARGET ESTÁ EN RANGO DE MIRADA DEL DOBERMAN
    bool EstaBichoTargetEnRangoMirada()
    {
        // Takes the planar direction (x and y only) from the dog to the target's seen position,
        // turns it into an angle, and returns true when its difference from the dog's heading is
        // below ANGULORANGOMIRADA degrees; without a target it returns false.
        bool ret = false;

        if (m_pBichoTarget != null)
        {
            TVector3 vDirAlVictimo = new TVector3();

            SubVector(ref vDirAlVictimo, m_DescPosBichoTarget.Posicion, m_pBicho.GetPos());

            TAngulo Arctangente = new TAngulo();
            Arctangente.SetFromVector(vDirAlVictimo.x, vDirAlVictimo.y);

            TAngulo DifAng = new TAngulo();
            DifAng.SetResta(m_pBicho.GetAngulo(), Arctangente);

            if (DifAng.GetGrados() < ANGULORANGOMIRADA)
            {
                ret = true;
            }
        }

        return ret;
    }


    // Se calcula un punto aleatorio en el circulo con distancia el
    void CalculaPosicionOffsetAleatoria(float fMinDistanciaDeSiMismo, float fMaxDistanciaDeSiMismo, ref TVector3 pv3Pos,
        ref TSector ppSector)
    {
        // Picks a random angle between 0 and 2π and a distance between the two bounds, places the
        // candidate at the dog's height, and traces toward it with TMOV_ALIADO mobility. If the
        // trace reports no obstacle, the full candidate is returned; otherwise pv3Pos and ppSector
        // keep what the trace wrote. For example, a distance of 2 at angle 0 gives a candidate 2
        // units along +x.
        TVector3 v3Direccion = new TVector3();

        float Inc = m_Random.GetRandFloat(2.0f * PI, 0.0f);

        float Dist = m_Random.GetRandFloat(fMaxDistanciaDeSiMismo, fMinDistanciaDeSiMismo);

        //! El offset con respecto a si mismo.
        v3Direccion.x = m_pBicho.GetPos().x + (Dist * cos(Inc));
        v3Direccion.y = m_pBicho.GetPos().y + (Dist * sin(Inc));
        v3Direccion.z = m_pBicho.GetPos().z;

        // Coger un punto entre la nueva y la vieja
        if (m_pBicho.GetSector().GetMapa().TraceLineMoveConMovilidadYEsquivables(m_pBicho.GetPos(),
            v3Direccion, m_pBicho.GetSector(), TTipoMovilidad.TMOV_ALIADO,
            ref ppSector, ref pv3Pos, null, null))
        {
            // No he encontrado obstáculos
            pv3Pos = v3Direccion;
        }
    }

    /// <summary>
    /// LADRIDO_ALARMA plays the preloaded sound both physically and as a logical sound at the dog's
    /// position, with the dog as its source.
    /// </summary>
    void Ladra(TTipoLadrido TipoLadrido)
    {
        switch (TipoLadrido)
        {
            case TTipoLadrido.LADRIDO_NORMAL: break;

            case TTipoLadrido.LADRIDO_ALARMA:
                {
                    PrimSonidos.PlaySonidoFisicoYLogico(Base.STR2FLI('P', 'E', 'R', '2'), m_pBicho.GetPos(), m_pBicho.GetSector(),
                        m_pBicho, 0.75f);
                    break;
                }

            case TTipoLadrido.LADRIDO_DANO: break;
        }
    }


    /// <summary>
    /// Acts only while following the route: it counts m_nTiempoParaLadridoNormal down by one per
    /// call and, at zero or below, barks and draws a new interval from m_Random with bounds 1000
    /// and 300.
    /// </summary>
    void Run_LadridoNormal()
    {
        switch (m_nEstado){
            case TEstado.ST_SIGUIENDORUTA:
                {
                    if (m_nTiempoParaLadridoNormal <= 0)
                    {
                        Ladra(TTipoLadrido.LADRIDO_NORMAL);
                        m_nTiempoParaLadridoNormal = (int)m_Random.GetRandUnsigned(1000, 300);
                    }
                    else
                    {
                        m_nTiempoParaLadridoNormal--;
                    }

                    break;
                }
        }
    }


    // Mira si hay que cambiar el estado actual (m_eTipoEventoActual) por uno más prioritario
    bool ActualizaEventoDeMayorPrioridad()
    {
        // EventoActual starts as EV_NULO and keeps the best event found so far; each candidate
        // rewrites EventoNuevo before the filter.
        TEvento EventoActual = new TEvento();
        TEvento EventoNuevo = new TEvento();
        CDynamicSet<TBichoViendose> BichosViendose = m_pBicho.GetVista().GetConjuntoBichosViendose();

        CDynamicSet<TDummyViendose> DummysViendose = m_pBicho.GetVista().GetConjuntoDummysViendose();

        // Reset on every scan so it reflects only this tick's vision.
        m_bVeoAliadoEnEsteTick = false;

        for (int i = 0; i < BichosViendose.Cuenta(); i++)
        {
            CBicho pBichoAux = BichosViendose.GetpElem(i).pBicho;

            if (pBichoAux != null)
            {
                CBitArray FlagsVis = pBichoAux.GetFlagsVisibilidad();

                // Flags are checked in a fixed order, so a creature with several flags counts as
                // its first match: ally, then dog, then food, then FL_VIS_HAB_ALIADO.
                if (FlagsVis.IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO) || FlagsVis.IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO_CHUSMA))
                {
                    EventoNuevo.Asigna(pBichoAux, BichosViendose.GetpElem(i).DescPos, TTipoEvento.EV_VEO_ALIADO);
                    m_bVeoAliadoEnEsteTick = true;
                }
                else if (FlagsVis.IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_PERRO))
                {
                    EventoNuevo.Asigna(pBichoAux, BichosViendose.GetpElem(i).DescPos, TTipoEvento.EV_VEO_PERRO);
                }
                else if (FlagsVis.IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_COMIDA_PERRO))
                {
                    EventoNuevo.Asigna(pBichoAux, BichosViendose.GetpElem(i).DescPos, TTipoEvento.EV_SIENTO_COMIDA);
                }
                else if (FlagsVis.IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO))
                {
                    EventoNuevo.Asigna(pBichoAux, BichosViendose.GetpElem(i).DescPos, TTipoEvento.EV_VEO_HABITACULO);
                }

                // An event passes only if its enum value is below the current state's nPrioridad.
                // In ST_YENDO_A_ALIADO (threshold EV_VEO_ALIADO_DUMMY) only EV_VEO_ALIADO passes;
                // in ST_SIGUIENDORUTA (threshold EV_NULO) every event does.
                if ((int)EventoNuevo.m_eTipoEvento < (int)ms_TblEstadoParam[(int)m_nEstado].nPrioridad)
                {
                    // EventoActual is passed both as the result and as the first candidate, so it
                    // is replaced only when the new event wins.
                    ComparaEventos_DevuelveElDeMayorPrioridad(EventoActual, EventoActual, EventoNuevo);
                }
            }
        }

        // Miro en los dummys
        for (int i = 0; i < DummysViendose.Cuenta(); i++)
        {
            CDummy pDummyAux = DummysViendose.GetpElem(i).pDummy;

            if (pDummyAux != null)
            {
                // A dummy is judged by the visibility flags of its own creature.
                CBitArray FlagsVis = pDummyAux.GetBicho().GetFlagsVisibilidad();

                if (FlagsVis.IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO) || FlagsVis.IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO_CHUSMA))
                {
                    EventoNuevo.Asigna(pDummyAux, DummysViendose.GetpElem(i).DescPos, TTipoEvento.EV_VEO_ALIADO_DUMMY);
                    m_bVeoAliadoEnEsteTick = true;
                }


                if ((int)EventoNuevo.m_eTipoEvento < (int)ms_TblEstadoParam[(int)m_nEstado].nPrioridad)
                {
                    ComparaEventos_DevuelveElDeMayorPrioridad(EventoActual, EventoActual, EventoNuevo);
                }
            }
        }

        // Miro los sonidos
        CLinkedListPtr<TSonLog> pLSonLog = m_pBicho.GetOido().GetListaSonidosOidos();

        m_TSonLog_Iter.Set(pLSonLog, true);

        while (!m_TSonLog_Iter.IsAtEnd)
        {
            TSonLog pSonLog = (TSonLog)m_TSonLog_Iter;

            // Sound type codes map to events: the first code checked gives food, the next two give
            // steps, and all others give noise.
            if (pSonLog.uTipoSonido == 15)    // Veo comida
            {
                CBicho pBicho = (pSonLog.pBicho);

                TDescriptorPosicion DescPos = new TDescriptorPosicion();
                DescPos.Posicion = pSonLog.Posicion;
                DescPos.pSector = pSonLog.pSector;

                EventoNuevo.Asigna(pBicho, DescPos, TTipoEvento.EV_SIENTO_COMIDA);
            }
            else if ((pSonLog.uTipoSonido == 4) || pSonLog.uTipoSonido == 16)     //! Talón o fillete caen al suelo 
            {
                EventoNuevo.Asigna(pSonLog.Posicion, pSonLog.pSector, TTipoEvento.EV_OIGO_PASOS);
            }
            else
            {
                EventoNuevo.Asigna(pSonLog.Posicion, pSonLog.pSector, TTipoEvento.EV_OIGO_RUIDO);
            }

            if ((int)EventoNuevo.m_eTipoEvento < (int)ms_TblEstadoParam[(int)m_nEstado].nPrioridad)
            {
                ComparaEventos_DevuelveElDeMayorPrioridad(EventoActual, EventoActual, EventoNuevo);
            }

            m_TSonLog_Iter++;
        }

        m_TSonLog_Iter.End();

        if ((int)EventoNuevo.m_eTipoEvento < (int)ms_TblEstadoParam[(int)m_nEstado].nPrioridad)
        {
            ComparaEventos_DevuelveElDeMayorPrioridad(EventoActual, EventoActual, EventoNuevo);
        }

        // Copied into the member so that GestionaEvento can read it.
        m_Evento.CopyFrom(EventoActual);

        return !(EventoActual.m_eTipoEvento == TTipoEvento.EV_NULO);
    }


    /// <summary>
    /// The lower enum value wins. For events of the same type, the one closer to the dog by squared
    /// distance wins, and exact ties go to Evento2. Example: current EV_OIGO_RUIDO against new
    /// EV_VEO_ALIADO gives Cual 2.
    /// </summary>
    void ComparaEventos_DevuelveElDeMayorPrioridad(TEvento pEventoMayorPrioridad, TEvento Evento1, TEvento Evento2)
    {
        int Cual = -1;

        if ((int)Evento1.m_eTipoEvento < (int)Evento2.m_eTipoEvento)
        {
            Cual = 1;
        }
        else if ((int)Evento2.m_eTipoEvento < (int)Evento1.m_eTipoEvento)
        {
            Cual = 2;
        }
        else
        {
            float Dist1 = Dist2Vector(m_pBicho.GetPos(), Evento1.m_DescPos.Posicion);
            float Dist2 = Dist2Vector(m_pBicho.GetPos(), Evento2.m_DescPos.Posicion);

            if (Dist1 < Dist2)
            {
                Cual = 1;
            }
            else
            {
                Cual = 2;
            }
        }

        switch (Cual)
        {
            case 1: pEventoMayorPrioridad.Asigna(Evento1); break;
            case 2: pEventoMayorPrioridad.Asigna(Evento2); break;
        }
    }

}
