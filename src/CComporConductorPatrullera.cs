/// <summary>
/// Patrol-boat driver on rails. Run re-checks sight first and then runs one state; the rail path
/// tool, rail patrol and turret watcher run after the state, every tick. Events are latched as flag
/// bits and consumed only by the states that test them.
/// </summary>
public class CComporConductorPatrullera : CCompor
{
    // Estados
    private const uint E_NULO = 0;
    private const uint E_INACTIVA = 1;
    private const uint E_PARADA_EN_PUERTO = 2;
    private const uint E_PATRULLANDO = 3;
    private const uint E_VIGILA_PUNTO = 4;
    private const uint E_BUSCA_ALIADOS_CON_VISTA = 5;
    private const uint E_GOTO_PUERTO = 6;
    private const uint E_DISPARANDO = 7;

    // Flags. Van para eventos y otras cosas boolean
    private const uint F_NULO = 0;
    private const uint F_EV_INICIA_PATRULLA_NORMAL = 1;             //  Le llega un evento para que inicie patrulla normal
    private const uint F_EV_VIGILA_PUNTO = 2;                       //  Le llega un evento de vigilancia de un punto
    private const uint F_EV_ALIADO_VISTO = 4;                       //  Se ve a un aliado
    /// <summary>
    /// Mask of the three event bits. Only the docked state and the return-to-port state test all of
    /// them; the moving states test fewer, so a patrol-start event stays latched there until one of
    /// those two states runs.
    /// </summary>
    private const uint F_HAY_ALGUN_EVENTO = (F_EV_INICIA_PATRULLA_NORMAL | F_EV_VIGILA_PUNTO | F_EV_ALIADO_VISTO);
    /// <summary>
    /// The high bits record what the boat was doing before it stopped to shoot or search.
    /// EstadoAPoner reads them to pick the state to resume; they are kept apart from the low event
    /// bits.
    /// </summary>
    private const uint F_PATRULLA_NORMAL = 0x10000000;                 //  Se supone que esta haciendo una patrulla normal.
    private const uint F_BUSCANDO_ALIADO = 0x20000000;                 //  Se supone que esta yendo a buscar a alguien que vio o lo esta buscando.
    private const uint F_DISPARANDO = 0x40000000;                      //  Esta disparando a alguien que vio.

    // Defines de strings de Msb
    private const string STR_MSB_PATRULLAJE_RAIL = "PATRULLAJE_RAIL";    // "PATRULLAJE_RAIL"     
    private const string STR_MSB_EMPIEZA_PARADO = "EMPIEZA_PARADA";      // "EMPIEZA_PARADO"
    private const string STR_MSB_EV_INICIO_PATRULLA_RAILES = "EV_INICIO_PATRULLA_RAIL";  // 
    private const string STR_MSB_TIEMPO_RECARGA = "TIEMPO_RECARGA";      // 
    /// <summary>
    /// Reload in Run ticks. The value read from the Msb only sets the first delay; after every shot
    /// the timer resets to this constant.
    /// </summary>
    private const uint TIEMPO_RECARGA = 100;

    // Defines de velocidad
    private const float VEL_LANCHA_DEFAULT = 2.5f;      //  Velocidad de la lancha por defecto

    // Ángulos de la vista
    private const float ANG_VISTA_EN_PUERTO = 0.0f;
    private const float ANG_INF_VISTA = -60.0f;
    private const float ANG_SUP_VISTA = 60.0f;
    /// <summary>
    /// Degrees added each tick while sweeping between ANG_INF_VISTA and ANG_SUP_VISTA. A full sweep
    /// from -60 to 60 takes about 24 ticks.
    /// </summary>
    private const float INC_ANG_VISTA = 5.0f;

    // Vars
    private   uint            m_uEstado;                        //  Estado actual
    private   uint            m_uFlags;                         //  Flags
    private   uint            m_uEventoInicioPatrulla;          //  Flags
    private   TVector3        m_v3PosDestino;                   //  Posición destino
    private   uint            m_uTiempoRecarga;                 //  Tiempo de recarga del disparo
    private   float           m_fVelPatrullera;                 //  Velocidad de la lancha
    private   bool            m_bSentidoVista;                  //  Derecha o izquierda
    private   float           m_fAngBarrido;                    //  Ángulo de barrido que realiza al buscar aliados con vista
    private   float           m_fAngCabeza;                     //  Ángulo de cabeza que se aloja
    private   CBicho          m_pVehiculo;                      //  Vehiculo que lo contiene
    private   CBicho          m_pTarget;                        //  Bicho target al que dispara
    private   CRailPathTool   m_pPathToolRail;                  //  Path tool raíles
    private   CVigiladorTorreta   m_pVigTorreta;                //  Vigilador de la torreta
    private   CPatrullajeRail      m_pPatrullajeRail;            //  Objeto asociado para hacer la patrulla por railes
    /// <summary>
    /// Start position, captured at Attach. E_GOTO_PUERTO copies it into m_DescPosVigilar and drives
    /// back to it.
    /// </summary>
    private   TDescriptorPosicion  m_DescPosInicio   = new TDescriptorPosicion();    
    /// <summary>
    /// Doubles as the current rail destination. TestRailFinTrayecto retries toward whatever this
    /// holds.
    /// </summary>
    private   TDescriptorPosicion  m_DescPosVigilar  = new TDescriptorPosicion();    

    //
    //  Constructor
    //
    public CComporConductorPatrullera() 
    {
    }

    //
    //  Métodos públicos de interfaz CCompor
    //
    public override int Init(CMsb _pMsb) 
    {
        int iErr = Base.RET_FAIL;

        // Inicializa variables a NULL
        BorraVars();

        // Verifica parámetros de entrada
        if (base.Init(_pMsb) == Base.RET_OK)
        {
            // Crea objeto de gestión de patrulla de rieles e inicializa
            m_pPatrullajeRail = new CPatrullajeRail();
            m_pPatrullajeRail.Init(_pMsb.FindKey(STR_MSB_PATRULLAJE_RAIL));

            // Tiempo de recarga del disparo
            m_uTiempoRecarga = (uint)_pMsb.FindKeyedInt(STR_MSB_TIEMPO_RECARGA, (int)TIEMPO_RECARGA);

            // Estado inicial por defecto es PDA_PARADO
            if (_pMsb.FindKeyedBool(STR_MSB_EMPIEZA_PARADO, true) == false)
            {
                m_uFlags |= F_EV_INICIA_PATRULLA_NORMAL;
            }

            // Evento de inicio de patrulla
            if (_pMsb.FindKey(STR_MSB_EV_INICIO_PATRULLA_RAILES) != null)
            {
                string sEvento = _pMsb.FindKeyedStr(STR_MSB_EV_INICIO_PATRULLA_RAILES, "");
                m_uEventoInicioPatrulla = Base.Str2Fli(sEvento);
            }

            // Crea el path tool de rieles
            RailPathManager.RPM_CreateRailPathTool(ref m_pPathToolRail);

            // Inicialización de parámetros  
            m_pPathToolRail.Init(); 

            // Vigilador de la torreta
            m_pVigTorreta = new CVigiladorTorreta();

            // Inicialización de parámetros
            m_pVigTorreta.Init(null); 

            // Velocidad
            m_fVelPatrullera = Globals.g_pParametrosGlobales.GetPorIndice_Float_VELOCIDAD_PATRULLERA_RAILES;

            // Nos quedamos en estado de parada en puerto
            m_uEstado = E_PARADA_EN_PUERTO;

            // Init ok
            iErr = Base.RET_OK;
        }

        return iErr;
    }

    public override void End()
    {
        // Only releases helpers when Init succeeded, since a failed Init leaves them null.
        if (IsOk())
        {
            // End de los objetos asociados
            m_pPatrullajeRail.End();
            m_pVigTorreta.End();
            m_pPathToolRail.End();

            // End de las variables de la clase
            LiberaVars();

            // End por defecto
            base.End();
        }
    }

    public override int Attach(CBicho _pBicho) 
    {
        int iErr = Base.RET_FAIL;

        // Attach por defecto
        if (base.Attach(_pBicho) == Base.RET_OK)
        {
            // Copia punto de inicio
            m_DescPosInicio.CopyFrom(_pBicho.GetpDescPos());

            // Attach ok
            iErr = Base.RET_OK;
        }

        return iErr;
    }

    public override void Detach()
    {
        // Unlinks the rail patrol from the path tool and turret watcher. PostCarga and PrimerRun
        // relink them.
        m_pVigTorreta.Detach();
        m_pPatrullajeRail.DesligaRailPathTool();
        m_pPatrullajeRail.DesligaVigiladorTorreta();

        base.Detach();
    }

    public override void RecibeMensaje(int _iMensaje, object _uParam)
    {
        MsgTypeContainer mpEvent = _uParam as MsgTypeContainer;
        switch ((TMensaje)_iMensaje)
        {
            case TMensaje.MSG_TRIGGER:
                ProcesaEvIntendencia(mpEvent.m_uint);
                break;

            case TMensaje.MSG_VIGILA_PUNTO:
                // A point report is ignored while already checking a point, while shooting, or
                // while the search flag is still set. This keeps the current destination in
                // m_DescPosVigilar from being overwritten.
                if (m_uEstado != E_VIGILA_PUNTO && m_uEstado != E_DISPARANDO && (m_uFlags & F_BUSCANDO_ALIADO) == 0)
                {
                    // This message carries the descriptor itself, not a MsgTypeContainer. The
                    // explicit cast throws if the payload is of another type.
                    TDescriptorPosicion pDescPos = (TDescriptorPosicion)_uParam;
                    if (pDescPos != null)
                    {
                        m_DescPosVigilar.Posicion = pDescPos.Posicion;
                        m_DescPosVigilar.pSector = pDescPos.pSector;
                        m_uFlags |= F_EV_VIGILA_PUNTO;   
                    }
                }
                break;
        }
    }

    public override void Run()
    {
        // Chequea si hay target en vista
        ChequeaTargetVista();

        // Estados
        switch(m_uEstado)
        {
            case E_INACTIVA:
                RunInactiva();
                break;
            case E_PARADA_EN_PUERTO:
                RunParadaEnPuerto();
                break;
            case E_PATRULLANDO:
                RunPatrullaNormal();
                break;
            case E_VIGILA_PUNTO:
                RunVigilaPunto();
                break;
            case E_BUSCA_ALIADOS_CON_VISTA:
                RunBuscaAliadosConVista();
                break;
            case E_GOTO_PUERTO:
                RunGotoPuerto();
                break;
            case E_DISPARANDO:
                RunDisparando();
                break;
        }
        // Ejecuta los objetos asociados
        m_pPathToolRail.Run();
        m_pPatrullajeRail.Run();
        m_pVigTorreta.Run();

        // Disminye contador para disparar
        if (m_uTiempoRecarga > 0)
        {
            m_uTiempoRecarga--;
        }
    }

    public override void HasSidoTeletransportado() 
    {
    }

    public override void PostCarga()
    {
        // Recupera el path tool de rieles
        m_pPatrullajeRail.LigaRailPathTool(m_pPathToolRail);
        m_pPatrullajeRail.LigaVigiladorTorreta(m_pVigTorreta);
    }
    
    public override void PostInit()
    {
        PrimerRun();
    }
    //
    //  Métodos privados
    //

    // Primer run
    private void PrimerRun()
    {
        // Primera vuelta. Le pone las flags correspondientes al bicho asociado
        m_pBicho.GetVista().GetFlagsAQuienVeo().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO_CHUSMA);
        m_pBicho.GetVista().GetFlagsAQuienVeo().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
        m_pBicho.GetVista().GetFlagsAQuienVeo().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO);

        // Ve a todos agachados en todo su rango.
        m_pBicho.GetVista().SetVeAgachadosEnTodoRango(true);

        // Guarda puntero a lancha en la que está
        m_pVehiculo = m_pBicho.GetBichoHabitaculoEnElQueEsta();

        // Ligado del path tool
        m_pPathToolRail.Attach(m_pVehiculo);

        // PostInit del patrullaje
        m_pVigTorreta.Attach(m_pVehiculo, m_pBicho);
        m_pPatrullajeRail.Attach(m_pVehiculo);
        m_pPatrullajeRail.LigaRailPathTool(m_pPathToolRail);
        m_pPatrullajeRail.LigaVigiladorTorreta(m_pVigTorreta);

        // Inicializa the guay de rail
        m_pVehiculo.GetMotor().SetPosRailesAsociada(m_pVehiculo.GetPos(), m_pVehiculo.GetSector(), m_pVehiculo.GetAngulo());

        // Salva posición para poder restaurarla.
        m_pVigTorreta.SalvaPosAct();

        // Se registra en el intendente
        if (m_uEventoInicioPatrulla != CFLI.FLI_NULL)
        {
            Globals.g_pMundo.GetIntendencia().Registra(m_uEventoInicioPatrulla, m_pBicho);
        }
    }
    //
    //  Estados
    //
    private void RunInactiva()
    {
        // No hay nada que hacer
    }

    private void RunParadaEnPuerto()
    {
        // Test eventos
        uint uNuevoEstado = TestEventos(F_HAY_ALGUN_EVENTO);
        if (uNuevoEstado != E_NULO)
        {
            PasaEstado(uNuevoEstado);
        }
    }

    private void RunPatrullaNormal()
    {
        bool bDoit = true;

        // Test eventos
        uint uNuevoEstado = TestEventos(F_EV_VIGILA_PUNTO | F_EV_ALIADO_VISTO);
        // Here and in the following states, a zero return is E_NULO, meaning no event was latched.
        if (uNuevoEstado != 0)
        {
            PasaEstado(uNuevoEstado);
            bDoit = false;
        }

        // Movimiento
        if (bDoit)
        {
            // Mueve vista
            MueveVista();
        }
    }
    private void RunVigilaPunto()
    {
        bool bDoit = true;

        // Test eventos
        uint uNuevoEstado = TestEventos(F_EV_ALIADO_VISTO);
        if (uNuevoEstado != 0)
        {
            PasaEstado(uNuevoEstado);
            bDoit = false;
        }

        // Movimiento
        if (bDoit)
        {
            // Mueve vista
            MueveVista();

            // Si termina el trayecto, empieza a buscar aliados con vista
            if (TestRailFinTrayecto(false))
            {
                // Clears the search flag before sweeping, so after a full turn EstadoAPoner falls
                // back to patrol or to port instead of revisiting the point.
                m_uFlags &= ~F_BUSCANDO_ALIADO;
                PasaEstado(E_BUSCA_ALIADOS_CON_VISTA);
            }
        }
    }

    private void RunBuscaAliadosConVista()
    {
        bool bDoit = true;

        // Test eventos
        uint uNuevoEstado = TestEventos(F_EV_ALIADO_VISTO);
        if (uNuevoEstado != 0)
        {
            PasaEstado(uNuevoEstado);
            bDoit = false;
        }

        // Movimiento
        if (bDoit)
        {
            // Mueve vista
            TAngulo Ang = new TAngulo();
            Ang.SetGrados(m_fAngCabeza + m_fAngBarrido);
            m_pBicho.GetVista().SetAngCabeza(Ang);

            // Incrementa el barrido
            m_fAngBarrido += m_bSentidoVista == true ? 5.0f : -5.0f;

            // Test barridos: Si se ha barrido 360 grados vuelve al estado anterior
            if ((m_fAngBarrido > 0 && m_fAngBarrido > 360) || (m_fAngBarrido < 0 && m_fAngBarrido < -360))
            {
                PasaEstado(EstadoAPoner());
            }
        }
    }

    private void RunGotoPuerto()
    {
        bool bTermino = false;

        // Mueve hacia la posición indicada
        if (m_pPathToolRail != null)
        {
            bool bDoit = true;

            // Test eventos
            uint uNuevoEstado = TestEventos(F_HAY_ALGUN_EVENTO);
            if (uNuevoEstado != E_NULO)
            {
                // Para
                m_pPathToolRail.Para();

                // Informa al piloto
                TMsgPilotoInforma pMsg = new TMsgPilotoInforma();
                pMsg.uAccionPiloto = TEnmAccionPiloto.AP_PARADA;
                m_pPathToolRail.GetBicho().RecibeMensaje((int)TMensaje.MSG_PILOTO_INFORMA, pMsg);

                // Cambia estado
                PasaEstado(uNuevoEstado);
                bDoit = false;
            }

            // Movimiento
            if (bDoit)
            {
                // Mueve vista
                MueveVista();

                // Si termina el trayecto sale
                if (TestRailFinTrayecto(true))
                {
                    bTermino = true;
                }
            }
        }

        // Test posición final
        if (bTermino)
        {
            PasaEstado(E_PARADA_EN_PUERTO);
        }
    }
    
    private void RunDisparando()
    {
        // A null or dying target ends shooting. The turret is re-centred to local angle zero and
        // the previous activity resumes.
        if (m_pTarget != null && !m_pTarget.EstaMuertoOMuriendo())//  Chequea si el bicho esta muerto
        {
            // Mueve vista
            FijaVista(m_pTarget);
     
            // Si el target sigue encarado
            if (m_pVigTorreta.EstaEncaradoABicho(m_pTarget))
            {
                // Test Disparo torreta
                if (!((TInfoVehiculo)m_pVehiculo.GetInfoEspecial()).EjecutandoOrdenDeDisparo() && m_uTiempoRecarga == 0)
                {
                    m_pVehiculo.RecibeMensaje((int)TMensaje.MSG_ORDEN_DISPARO_TORRETA, m_pTarget.GetPos());
                    m_uTiempoRecarga = TIEMPO_RECARGA;
                }
            }
            else
            {
                // No está encarado. Si no la está encarando la pone a encarar
                if (m_pVigTorreta.GetEstado() != CVigiladorTorreta.TEstadoEjec.STE_EJECUTANDO)
                {
                    m_pVigTorreta.EncaraABicho(m_pTarget, false);
                }
            }
        }
        else
        {
            // Ha muerto el tío que estaba mirando
            TAngulo Ang = new TAngulo();
            Ang.SetZero();

            //  Pone la torreta en el angulo
            m_pVigTorreta.EncaraAnguloLocal(Ang, false);
            PasaEstado(EstadoAPoner());
        }
    }

    //
    //  Métodos
    //
    private void PasaEstado(uint _uEstado)
    {
        switch (_uEstado)
        {
            case E_PARADA_EN_PUERTO:
                // Pone la cabeza en ángulo 0
                TAngulo Ang = new TAngulo();
                m_fAngCabeza = ANG_VISTA_EN_PUERTO;
                Ang.SetGrados(m_fAngCabeza);
                m_pBicho.GetVista().SetAngCabeza(Ang);
                break;

            case E_PATRULLANDO:
                // Evento de inicio de patrulla atendido
                m_uFlags &= ~F_EV_INICIA_PATRULLA_NORMAL;    
                
                // Está patrullando. 
                m_uFlags |= F_PATRULLA_NORMAL;

                // Inicia la patrulla
                m_pPatrullajeRail.DesPausa();
                break;

            case E_VIGILA_PUNTO:
                // Evento de vigilancia atendido
                m_uFlags &= ~F_EV_VIGILA_PUNTO;    

                // Pausa la patrulla si está en modo patrulla
                if ( (m_uFlags & F_PATRULLA_NORMAL) != 0 && (m_uFlags & F_BUSCANDO_ALIADO) == 0)
                {
                    m_pPatrullajeRail.Pausa();
                }
                // Pasa a buscar aliados
                m_uFlags |= F_BUSCANDO_ALIADO;
                
                // Fija el destino
                GotoRail(m_DescPosVigilar);
                break;

            case E_BUSCA_ALIADOS_CON_VISTA:
                // Ángulo de barridos de la cabeza
                m_fAngBarrido = 0; 
                break;

            case E_GOTO_PUERTO:
                // Vuelve al punto de inicio
                m_DescPosVigilar.CopyFrom(m_DescPosInicio);  

                // Fija el destino
                GotoRail(m_DescPosVigilar);
                break;

            case E_DISPARANDO:
                // Sólo si se ve a alguien
                if (m_pTarget != null)
                {
                    // Para camino
                    m_pPathToolRail.Pause();

                    // Informa al piloto
                    TMsgPilotoInforma pMsg = new TMsgPilotoInforma();
                    pMsg.uAccionPiloto = TEnmAccionPiloto.AP_PAUSA;
                    m_pPathToolRail.GetBicho().RecibeMensaje((int)TMensaje.MSG_PILOTO_INFORMA, pMsg);

                    // Pone la cabeza encarada al target
                    FijaVista(m_pTarget);

                    // Pausa la patrulla si está en modo patrulla y no está vigilando
                    if ( (m_uFlags & F_PATRULLA_NORMAL) != 0 && (m_uFlags & F_BUSCANDO_ALIADO) == 0)
                    {
                        m_pPatrullajeRail.Pausa();
                    }
                    // Encara también la torreta el tío
                    m_pVigTorreta.EncaraABicho(m_pTarget, false);
                }
                break;

                case E_NULO:
                case E_INACTIVA:
                break;

                default:
                break;
        }

        // Cambio de estado
        m_uEstado = _uEstado; 
    }

    private void ProcesaEvIntendencia(uint _uParam)
    {
        switch(m_uEstado)
        {
            case E_PARADA_EN_PUERTO:
            case E_GOTO_PUERTO:
                // Patrol-start events are ignored while already patrolling, and in any state other
                // than docked, returning to port or checking a point.
                if (_uParam == m_uEventoInicioPatrulla && (m_uFlags & F_PATRULLA_NORMAL) == 0)
                {
                    m_uFlags |= F_EV_INICIA_PATRULLA_NORMAL;
                }
                break;

            case E_VIGILA_PUNTO:
                if (_uParam == m_uEventoInicioPatrulla && (m_uFlags & F_PATRULLA_NORMAL) == 0)
                {
                    m_uFlags |= F_EV_INICIA_PATRULLA_NORMAL;
                }
                break;
        }
    }

    // Mueve la vista entre unos ángulos
    private void MueveVista()
    {
        // Mueve vista
        TAngulo Ang = new TAngulo();
        Ang.SetGrados(m_fAngCabeza);
        m_pBicho.GetVista().SetAngCabeza(Ang);

        // Incrementa desde el mínimo o máximo la vista
        m_fAngCabeza += m_bSentidoVista == true ? INC_ANG_VISTA : - INC_ANG_VISTA;
        // The head bounces between -60 and 60. Going right from 55, it sets 55, steps to 60, then
        // to 65; past 60 the direction flips. The actual head angle therefore reaches at most 65.
        if ((m_bSentidoVista == true && m_fAngCabeza > ANG_SUP_VISTA) || (m_bSentidoVista == false && m_fAngCabeza < ANG_INF_VISTA))
        {
            // Cambia de sentido
            m_bSentidoVista = !m_bSentidoVista;
        }
    }

    // Test fin del camino
    private bool TestRailFinTrayecto(bool _bReintentaDestino = false)
    {
        bool bRet = false;
        if (m_pPathToolRail != null)
        {
            int iResult = (int)m_pPathToolRail.GetEstado();
            switch (iResult)
            {
                case (int)CRailPathFollower.TEstado.EJECUTANDO:
                    // Sigue en movimiento. No hace nada
                    break;

                // With a retry, the route to m_DescPosVigilar is reissued. If the path tool
                // accepts it and reports movement, the trip counts as finished, and the caller
                // then moves to its next state.
                case (int)CRailPathFollower.TEstado.FALLADO:
                    if (_bReintentaDestino == true)
                    {
                        // Reintenta el camino
                        if(GotoRail(m_DescPosVigilar) == Base.RET_OK)
                        {
                            // Da el trayecto por terminado
                            bRet = true;
                        }
                    }
                    break;

                // Any other path-tool state, including errors, counts as arrival, and the pilot is
                // told the vehicle has stopped.
                default:
                    // Ha terminado
                    bRet = true;

                    // Informa al piloto
                    TMsgPilotoInforma pMsg = new TMsgPilotoInforma();
                    pMsg.uAccionPiloto = TEnmAccionPiloto.AP_PARADA;
                    m_pPathToolRail.GetBicho().RecibeMensaje((int)TMensaje.MSG_PILOTO_INFORMA, pMsg);
                    break;
            }
        }
        return bRet;
    }

    // Chequeo de vista para encontrar target
    private void ChequeaTargetVista()
    {
        CBicho pBichoVisto = BuscaTargetVista(m_pTarget);
        // Only a change of the seen creature resets the target. While the same one stays in view,
        // the event flag stays as it was.
        if (pBichoVisto != m_pTarget)
        {
            // Nuevo target de vista o target perdido
            m_pTarget = null;
            m_uFlags &= ~F_EV_ALIADO_VISTO;

            // A new target is not taken while shooting. m_pTarget becomes null instead, and
            // RunDisparando reads that as the target being lost.
            if (pBichoVisto != null && !pBichoVisto.EstaMuertoOMuriendo() && m_uEstado != E_DISPARANDO)
            {
                // Hay nuevo bicho en vista
                m_pTarget = pBichoVisto;
                m_uFlags |= F_EV_ALIADO_VISTO;
            }
        }
    }

    // Busca bichos en vista
    private CBicho BuscaTargetVista(CBicho _pBichoVistoAnteriormente)
    {
        CBicho pRet = null;

                              
        CDynamicSet<TBichoViendose> BichosViendose = m_pBicho.GetVista().GetConjuntoBichosViendose();
        bool bSalir = false;

        // Recorre al conjunto
        for (int i = 0; i < BichosViendose.Cuenta() && !bSalir; i++)
        {
            // El bicho que está viendo
            CBicho pBicho = BichosViendose.GetpElem(i).pBicho;

            // Le tiene que haber dado tiempo a la torreta a inciarse
            if (pBicho != null)
            {
                CBitArray FlagsBicho = pBicho.GetFlagsVisibilidad();

                // Chequea la flag de visibilidad
                if (FlagsBicho.IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO_CHUSMA) ||
                    FlagsBicho.IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO) ||
                    FlagsBicho.IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO))
                {                    
                    // Chequea que no esté muerto
                    if (!pBicho.EstaMuertoOMuriendo())
                    {
                        // Lo agrega al conjunto de bichos vistos
                        pRet = pBicho;

                        // Sólo si es el mismo que el anterior. 
                        if (_pBichoVistoAnteriormente == null || _pBichoVistoAnteriormente == pRet)
                        {
                            // Sale del bucle porque ya está el recién visto
                            bSalir = true;
                        }
                    }
                }
            }
        }
        return pRet;
    }

    // Fija la vista hacia el bicho target
    private void FijaVista(CBicho _pTarget)
    {
        TAngulo AngVehiculo = new TAngulo();
        TAngulo Ang = m_pBicho.GetAngulo();
        TAngulo AngAApuntar = new TAngulo();        
        // Direction to the target in the x/y plane, made relative to the driver's own facing so
        // that it can be set as a head angle.
        TVector2 Dist = new TVector2(_pTarget.GetPos().x - m_pBicho.GetPos().x, _pTarget.GetPos().y - m_pBicho.GetPos().y);
        AngVehiculo.SetFromVector(Dist.x, Dist.y);
        AngAApuntar.SetResta(AngVehiculo, Ang);
        m_pBicho.GetVista().SetAngCabeza(AngAApuntar);
    }

    // Ir haci el raíl indicado. 
    private int GotoRail(TDescriptorPosicion _pDescPos)
    {
        int iRet = Base.RET_FAIL;

        // Va hacia el destino indicado
        if (m_pPathToolRail != null)
        {
            // Final argument 0. The return value is a path-tool status; the pilot is told about
            // movement unless it is FIN_CAMINO_ERROR.
            iRet = m_pPathToolRail.Mueve(_pDescPos.pSector, _pDescPos.Posicion, m_fVelPatrullera, 0);
        }

        // Comportamiento por defecto
        if (iRet != Base.RET_FAIL)
        {
            // Informa al piloto
            TMsgPilotoInforma pMsg = new TMsgPilotoInforma();
            pMsg.uAccionPiloto = TEnmAccionPiloto.AP_MOVIMIENTO;
            m_pPathToolRail.GetBicho().RecibeMensaje((int)TMensaje.MSG_PILOTO_INFORMA, pMsg);
        }
        return iRet;
    }

    // Determina el estado a poner
    private uint EstadoAPoner()
    {
        // Resume order: an unfinished search comes first, then a normal patrol, otherwise back to
        // port.
        uint uEstado = E_GOTO_PUERTO;
        if ( (m_uFlags & F_BUSCANDO_ALIADO) != 0)
        {
            // Buscaba a alguien
            uEstado = E_VIGILA_PUNTO;
        }
        else if ((m_uFlags & F_PATRULLA_NORMAL) != 0)
        {
            // Estaba en patrulla normal
            uEstado = E_PATRULLANDO;
        }

        return uEstado;
    }

    // Procesa eventos
    private uint TestEventos(uint _uFlagsEvTest)
    {
        // Pone en el estado
        uint uEstado = E_NULO;

        // Test eventos
        if ( (m_uFlags & _uFlagsEvTest) != 0)
        {
            // Hay algún evento. Hará slo lo primero que encuentre
            uint uFlagCoincidentes = m_uFlags & _uFlagsEvTest;
            
            // Priority when several events are latched: a seen target, then a point to check, then
            // a patrol start. Lower-priority bits stay set for a later tick.
            if ((uFlagCoincidentes & F_EV_ALIADO_VISTO) != 0)
            {
                // Hay algún aliado visto
                uEstado = E_DISPARANDO;
            }
            else if ((uFlagCoincidentes & F_EV_VIGILA_PUNTO) != 0)
            {
                // Sólo el punto
                uEstado = E_VIGILA_PUNTO;
            }
            // El último que se comprueba
            else if ((uFlagCoincidentes & F_EV_INICIA_PATRULLA_NORMAL) != 0)
            {
                // Sólo la flag
                uEstado = E_PATRULLANDO;
            }
        }

        return uEstado;
    }
    //
    //  Variables
    //
    // Borra
    private void BorraVars()
    {
        // Estado
        m_uEstado = E_NULO;
        m_uFlags = F_NULO;
        m_uEventoInicioPatrulla = CFLI.FLI_NULL;
        m_v3PosDestino = TVector3.Zero;
        m_uTiempoRecarga = 0;
        m_bSentidoVista = false;
        m_fAngBarrido = 0.0f;
        m_fAngCabeza = ANG_VISTA_EN_PUERTO;

        // Punterillos
        m_pVehiculo = null;
        m_pTarget = null;

        // Descriptores de posición
        m_DescPosInicio.Posicion = TVector3.Zero;
        m_DescPosInicio.pSector = null;
        m_DescPosVigilar.Posicion = TVector3.Zero;
        m_DescPosVigilar.pSector = null;

        // Path Tool rails
        m_pPathToolRail = null;

        // Punterillos de patrulla
        m_pPatrullajeRail = null;
        m_pVigTorreta = null;

        // Velocidad
        m_fVelPatrullera = VEL_LANCHA_DEFAULT;
    }

    // End de las variables
    private void LiberaVars()
    {
        m_pPatrullajeRail = null;
        m_pVigTorreta = null;
        RailPathManager.RPM_DestroyRailPathTool(ref m_pPathToolRail);
    }

    private int MiSav(ISavRW _pRW)
    {
        // Objetos de patrulla
        _pRW.savSerialiseInstance(ref m_pPatrullajeRail);
        _pRW.savSerialiseInstance(ref m_pVigTorreta);
        
        // Path Tool rails
        _pRW.savSerialiseInstance(ref m_pPathToolRail);
        return Base.RET_OK;
    }

    //
    //  Serialización
    //  
    public override int Serialise(ISavRW _pRW)
    {
        // En Read --> Borra todas las variables
        if (_pRW.IsReading())
        {
            // Reset on load so that fields missing from the save start from known values rather
            // than stale ones.
            BorraVars();
        }

        // Serialización de base
        base.Serialise(_pRW);

        // Lee/escribe las cosas
        if (IsOk())
        {
            m_uEstado = _pRW.savType(m_uEstado);
            m_uFlags = _pRW.savType(m_uFlags);
            m_uEventoInicioPatrulla = _pRW.savType(m_uEventoInicioPatrulla);
            m_v3PosDestino = _pRW.savType(m_v3PosDestino);
            m_uTiempoRecarga = _pRW.savType(m_uTiempoRecarga);
            m_fVelPatrullera = _pRW.savType(m_fVelPatrullera);
            m_bSentidoVista = _pRW.savType(m_bSentidoVista);
            m_fAngBarrido = _pRW.savType(m_fAngBarrido);
            m_fAngCabeza = _pRW.savType(m_fAngCabeza);
            // Pointers are saved as references and resolved by the reader. The helper links are
            // remade in PostCarga.
            m_pVehiculo = _pRW.savPtr(m_pVehiculo);
            m_pTarget = _pRW.savPtr(m_pTarget);
            m_DescPosVigilar.Serialise(_pRW);    
            m_DescPosInicio.Serialise(_pRW);    
            
            // Serializa lo de la clase
            MiSav(_pRW);
        }
        return Base.RET_OK;
    }
}
