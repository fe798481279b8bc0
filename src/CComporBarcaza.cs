/*
 * Runs a barge vehicle component on a CBicho body. Init reads settings from a CMsb tree and builds
 * helpers: a rail path tool, an impact manager, an animation manager, a passenger manager and a
 * state manager. Attach binds the helpers to the body, and PostInit applies the start-up and rail
 * settings once the body is attached. Each Run tick runs the rail tool, then the active or
 * inactive branch, then particles, then still-detection. RecibeMensaje routes pilot, passenger and
 * impact messages to handlers while the component is active. Serialise writes or reads all state
 * in one fixed order and ends with MiSav, which re-links the helpers on load.
 */
using System;
using UnityEngine;

/// <summary>
/// Fields at the end of the class hold both settings read in Init and per-tick state, and Serialise
/// walks all of them in a fixed order.
/// </summary>
public class CComporBarcaza : CCompor
{
    public CComporBarcaza()
    {
    }

    /// <summary>
    /// Calls End and BorraVars first so a repeated Init starts from reset fields. Each later stage
    /// runs only if the one before it returned Base.RET_OK.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();

        // Init returns this start value if the base Init or tool creation fails, if the VEL key is
        // missing, or if no impact manager is made. It becomes Base.RET_OK only when the impact
        // manager initialises.
        int iRetVar = 1;

        // The rail path tool is created whether or not RAILES is set, because Run, Attach and
        // Detach use it in both modes.
        if (base.Init(pMsb) == Base.RET_OK &&
            RailPathManager.RPM_CreateRailPathTool(ref m_pRailPathTool) == Base.RET_OK)
        {
            m_Info.SetTipoVehiculo(TTipoVehiculo.TV_BARCAZA);

            m_iNumTicksPeticionCambioMarchaLargaACorta = pMsb.FindKeyedInt("TICKS_PETICION_LARGA_A_CORTA");
            // Any nonzero RAILES value turns on rail handling, which sends OnGoto and OnPara to
            // the rail path tool instead of the motor.
            m_bGestionRailes = (pMsb.FindKeyedInt("RAILES") == 0 ? false : true);
            // Only read here. PostInit acts on it by putting the state manager into ST_ARRANCANDO.
            m_bArrancarInicialmente = pMsb.FindKeyedBool("COMIENZAARRANCADO");
            // While set, OnArranca does nothing and the GOTO, PARA and INFORMA messages are
            // ignored.
            m_bEstropeado = pMsb.FindKeyedBool("ESTROPEADO");

            CargaPosicionesParticulas(pMsb);

            // The VEL key gates the rest of this block, including the impact and state managers,
            // so Init fails without it.
            CMsb pTMsb = pMsb.FindKey("VEL");
            if (pTMsb != null)
            {
                m_fVelNormal = pTMsb.FindKeyedFloat("NORMAL");
                m_fVelRapida = pTMsb.FindKeyedFloat("RAPIDA");
                m_fVelSuperRapida = pTMsb.FindKeyedFloat("SUPER_RAPIDA");

                CMsb pMsbTipoImpacto = pMsb.FindKey("TIPO_RECEPCION_IMPACTO");
                // A missing key gives an empty string, so no impact manager is made and Init
                // fails. A value other than ENERGIA or EXACTO has the same effect.
                string sRecepcionImpacto = (pMsbTipoImpacto != null) ? pMsbTipoImpacto.GetStr() : string.Empty;
                if (sRecepcionImpacto.Length != 0)
                {
                    if (Base.strcmp(sRecepcionImpacto, "ENERGIA") == 0)
                    {
                        m_pGestorImpactos = new CGestorImpactosEnergia();
                    }
                    else if (Base.strcmp(sRecepcionImpacto, "EXACTO") == 0)
                    {
                        m_pGestorImpactos = new CGestorImpactosExacto();
                    }
                }

                if (m_pGestorImpactos != null)
                {
                    CMsb pMsbGestorImpactos = pMsb.FindKey("RECEPTOR_IMPACTOS");

                    if (m_pGestorImpactos.Init(pMsbGestorImpactos) == Base.RET_OK)
                    {
                        // The manager type is kept so MiSav can rebuild the same concrete impact
                        // manager when a save is loaded.
                        m_TipoGestor = m_pGestorImpactos.GetTipoGestor();
                        iRetVar = Base.RET_OK;
                    }
                }

                if (iRetVar == Base.RET_OK)
                {
                    CMsb pMsbGestorEstados = pMsb.FindKey("GESTOR_ESTADOS");
                    iRetVar = m_GestorEstados.Init(pMsbGestorEstados);
                }
            }
        }

        // The animation and passenger managers are built only if every earlier step succeeded.
        if (iRetVar == Base.RET_OK)
        {
            iRetVar = InitGestorAnimaciones(pMsb);
        }

        if (iRetVar == Base.RET_OK)
        {
            iRetVar = InitGestorPasajeros(pMsb);
        }

        if (iRetVar != Base.RET_OK)
        {
            // On failure m_bActivo keeps the false value set by BorraVars, so Run takes the
            // inactive branch and RecibeMensaje drops every message.
            base.End();
        }
        else
        {
            m_bActivo = true;
        }

        return iRetVar;
    }

    public override void End()
    {
        // LiberaVars and the base End run only while IsOk reports true.
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override void Run()
    {
        // siempre ejecutado.... no importa si está "activo"
        if (m_pRailPathTool != null)
        {
            m_pRailPathTool.Run();
        }

        if (m_bActivo)
        {
            Run_Activo();
        }
        else
        {
            Run_Inactivo();
        }

        // Particles run in both branches. This lets particles started while active keep running
        // until they finish, and Run_Inactivo waits on that through ParticulasAcabadas.
        RunParticulas();

        // Runs before the removal block below. On the tick where removal is pending,
        // ActualizaInfoCache skips its check, and this block then sets the body quiet itself.
        ActualizaInfoCache();
        // The flag is set by Run_Inactivo after the explosion ends. One Run later the body is
        // frozen and removed from the world lists with 64u, and the flag is cleared so this
        // happens once.
        if (m_bQuitaDeEjecutablesSiguienteRun)
        {
            m_bQuitaDeEjecutablesSiguienteRun = false;
            m_pBicho.Anim_Quieto(true);
            Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 64u, true);
        }

        // Actualizamos el flag de "EnMovimiento" según la velocidad del motor
        m_Info.SetEnMovimiento(Math.Abs(m_pBicho.GetMotor().GetVel()) > 0.5f);
    }

    /// <summary>
    /// Every message is dropped once m_bActivo is false, after an explosion or a failed Init.
    /// objParam is cast to the type each case expects, so a payload of the wrong reference type
    /// throws InvalidCastException.
    /// </summary>
    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        if (m_bActivo)
        {
            switch ((TMensaje)iMensaje)
            {
                case TMensaje.MSG_IMPACTO_ANGULAR:
                    break;

                case TMensaje.MSG_ERES_IMPACTADO:
                    OnEresImpactado((TMsgImpacto)objParam);
                    break;

                case TMensaje.MSG_PILOTO_ARRANCAR:
                    // Start requests are ignored while m_pBicho.EsFantasma() is true.
                    if (!(m_pBicho.EsFantasma()))
                    {
                        OnArranca((CBicho)objParam);
                    }
                    break;

                case TMensaje.MSG_PILOTO_GIRA:
                    // no implementado en barcaza
                    break;

                case TMensaje.MSG_PILOTO_APAGAR:
                    OnApaga((TPasajero)objParam);
                    break;

                case TMensaje.MSG_PILOTO_GOTO:
                    if (!m_bEstropeado)
                    {
                        OnGoto((TMsgPilotoGoto)objParam);
                    }
                    break;

                case TMensaje.MSG_PILOTO_PARA:
                    if (!m_bEstropeado)
                    {
                        OnPara();
                    }
                    break;


                // El pasajero entra en el vehículo
                case TMensaje.MSG_PASAJERO_RECIENENTRADO:
                    // The three entry variants (plain, after load and after init) all make the
                    // same passenger-manager call with false.
                    if (m_pGestorPasajerosVehiculo != null)
                    {
                        m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                    }
                    break;

                case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA:
                    if (m_pGestorPasajerosVehiculo != null)
                    {
                        m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                    }
                    break;

                case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_INIT:
                    if (m_pGestorPasajerosVehiculo != null)
                    {
                        m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                    }
                    break;

                case TMensaje.MSG_PASAJERO_RECIENSALIDO:
                    if (m_pGestorPasajerosVehiculo != null)
                    {
                        m_pGestorPasajerosVehiculo.GestionPasajeroSaliendo((TInfoPasajeroRecienSalido)objParam);
                    }
                    break;

                case TMensaje.MSG_PILOTO_INFORMA:
                    if (!m_bEstropeado)
                    {
                        OnPilotoInforma((TMsgPilotoInforma)objParam);
                    }
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Registers the body as a vehicle that owns m_Info, then attaches the helpers in order.
    /// &amp;&amp; short-circuits, so the first failure leaves later helpers unattached and
    /// m_bEnListas false. Needs a successful Init, because the impact, animation and passenger
    /// managers are used without null checks. The passenger manager is linked last, after the
    /// animation and state managers it receives are attached.
    /// </summary>
    public override int Attach(CBicho pBicho)
    {
        int iRetVar = 1;
        if (base.Attach(pBicho) == Base.RET_OK)
        {
            pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO, m_Info);
            pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_VEHICULO);
            pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_0);
            m_Info.SetPadre(pBicho);

            if ((m_pRailPathTool.Init() == Base.RET_OK) &&
                (m_pRailPathTool.Attach(m_pBicho) == Base.RET_OK) &&
                (m_pGestorImpactos.Attach(m_pBicho) == Base.RET_OK) &&
                (m_pGestorAnimVehiculo.Attach(m_pBicho) == Base.RET_OK) &&
                (m_GestorEstados.Attach(pBicho) == Base.RET_OK) &&
                (m_pGestorPasajerosVehiculo.LigaConGestorAnimBarcaza(m_pBicho,
                                                                     m_pGestorAnimVehiculo,
                                                                     m_GestorEstados) == Base.RET_OK)
              )
            {
                // Run_Inactivo clears this once it has taken the body out of the world lists after
                // an explosion, which makes that removal happen only once.
                m_bEnListas = true;
                iRetVar = Base.RET_OK;
            }
        }

        return iRetVar;
    }

    /// <summary>
    /// Clears the vehicle type before the base Detach, then detaches each helper that exists.
    /// m_GestorEstados needs no check because it is created with the object.
    /// </summary>
    public override void Detach()
    {
        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);
        base.Detach();

        if (m_pRailPathTool != null)
        {
            m_pRailPathTool.Detach();
        }
        if (m_pGestorImpactos != null)
        {
            m_pGestorImpactos.Detach();
        }
        if (m_pGestorAnimVehiculo != null)
        {
            m_pGestorAnimVehiculo.Detach();
        }
        if (m_pGestorPasajerosVehiculo != null)
        {
            m_pGestorPasajerosVehiculo.Detach();
        }
        m_GestorEstados.Detach();
    }

    /// <summary>
    /// Resets fields to their pre-Init values without releasing anything. Init and a Serialise load
    /// call it so values from an earlier setup do not carry over.
    /// </summary>
    private void BorraVars()
    {
        m_pRailPathTool = null;

        m_fVelNormal = 0.0F;
        m_fVelRapida = 0.0F;
        m_fVelSuperRapida = 0.0F;
        m_TipoVel = TTipoVelVeh.VEL_NORMAL;

        m_pGestorImpactos = null;

        m_bUltimaDireccionRetroceso = false;

        m_pGestorAnimVehiculo = null;

        m_vec3UltimaPos = TVector3.Zero;
        m_angUltimoAngulo.SetZero();


        m_iCounter = 0;
        m_iNumTicksPeticionCambioMarchaLargaACorta = 0;
        m_bEstoyEsperandoEstadoEspecial = false;
        m_bEstadoEspecialMoviendose = false;
        // The component stays inactive until Init succeeds or a save restores this flag.
        m_bActivo = false;

        m_EstadoAlPausar = TEstadoMovVehiculo.ST_INACTIVO;
        m_bOldMoviHaciaAtras = false;

        m_bGestionRailes = false;

        m_bArrancarInicialmente = false;

        m_bEsperandoActivacionCache = false;
        m_uCacheTicksRetardoActivacion = 0;
        m_bUltimoEstadoCache = false;

        m_bEstropeado = false;

        m_bEnListas = false;

        m_bQuitaDeEjecutablesSiguienteRun = false;

        m_pParticulas = null;
        m_nManguerasL = 0;
        m_nManguerasR = 0;
        m_aOffsetsManguerasL = null;
        m_aOffsetsManguerasR = null;
    }

    /// <summary>
    /// Drops the helper references and hands the rail path tool to RailPathManager, which takes it
    /// by ref to destroy it.
    /// </summary>
    private void LiberaVars()
    {
        m_pGestorImpactos = null;

        m_pGestorAnimVehiculo = null;

        m_pGestorPasajerosVehiculo = null;

        RailPathManager.RPM_DestroyRailPathTool(ref m_pRailPathTool);

        m_aOffsetsManguerasL = null;
        m_aOffsetsManguerasR = null;
        m_pParticulas = null;
    }


    /// <summary>
    /// Needs an attached body, because with rail handling on it reads m_pBicho's motor, position,
    /// sector and angle.
    /// </summary>
    public override void PostInit()
    {
        if (m_bArrancarInicialmente)
        {
            m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_ARRANCANDO);
        }

        if (m_pGestorAnimVehiculo != null)
        {
            m_pGestorAnimVehiculo.PostInit();
        }

        if (m_bGestionRailes == true)
        {
            // Anchors the motor's rail position to where the body is now, so rail movement starts
            // from its placed spot.
            m_pBicho.GetMotor().SetPosRailesAsociada(m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho.GetAngulo());
        }
    }

    public override void PostCarga()
    {
        if (m_pGestorAnimVehiculo != null)
        {
            m_pGestorAnimVehiculo.PostCarga();
        }
    }


    /// <summary>
    /// Starts the engine only if the sender may drive this vehicle according to its habitaculo, and
    /// only from ST_INACTIVO. A start request while running or switching off is ignored.
    /// </summary>
    private void OnArranca(CBicho pBicho)
    {
        if (pBicho != null && !m_bEstropeado)
        {
            CHabitaculo pHab = m_pBicho.GetHabitaculo();
            if (pHab != null && pHab.PuedeConducirme(pBicho) == true)
            {
                if (m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_INACTIVO)
                {
                    m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_ARRANCANDO);
                }
            }
        }
    }

    /// <summary>
    /// Only a passenger in a seat marked bUsadoPorConductor can switch the engine off. A vehicle
    /// already inactive is left as it is.
    /// </summary>
    private void OnApaga(TPasajero pPasajero)
    {
        if (pPasajero != null && pPasajero.pAsiento != null && pPasajero.pAsiento.bUsadoPorConductor == true)
        {
            if (m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_INACTIVO)
            {
                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_APAGANDO);
            }
        }
    }

    /// <summary>
    /// Picks one of the three configured speeds from the requested speed type. Off rails, the motor
    /// is sent straight to the target and the state manager moves to a moving state. On rails, a
    /// sector near the target is looked up and the rail path tool moves there.
    /// </summary>
    private void OnGoto(TMsgPilotoGoto pParam)
    {
        float fVel = 0.0f;
        bool bRapida = false;
        TEstadoMovVehiculo EstadoAfinal = TEstadoMovVehiculo.ST_INACTIVO;

        if (!m_bGestionRailes)
        {
            // The request is ignored while passengers are entering or leaving, or while the engine
            // is switching off.
            if (m_pGestorPasajerosVehiculo.HayPasajerosEntrandoOSaliendo() == false &&
                m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_APAGANDO)
            {
                // The type is stored in m_TipoVel. For example, VEL_TURBO gives m_fVelRapida,
                // bRapida true and ST_MOVIENDOSE_RAPIDO. Both turbo levels lead to the same state
                // and differ only in speed. A value outside the three cases leaves fVel at 0 and
                // the target state at ST_INACTIVO.
                m_TipoVel = pParam.velDeseada;
                switch (m_TipoVel)
                {
                    case TTipoVelVeh.VEL_NORMAL:
                        fVel = m_fVelNormal;
                        bRapida = false;
                        EstadoAfinal = TEstadoMovVehiculo.ST_MOVIENDOSE;
                        break;

                    case TTipoVelVeh.VEL_TURBO:
                        fVel = m_fVelRapida;
                        bRapida = true;
                        EstadoAfinal = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
                        break;

                    case TTipoVelVeh.VEL_SUPER_TURBO:
                        fVel = m_fVelSuperRapida;
                        bRapida = true;
                        EstadoAfinal = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
                        break;
                }

                m_pBicho.GetMotor().GotoVehiculo(pParam.vec3DestPos, fVel, bRapida);

                m_GestorEstados.SetEstadoMovimiento(EstadoAfinal);
            }
        }
        else
        {
            // On rails only the speed is chosen. Neither m_TipoVel nor the movement state is
            // changed here.
            switch (pParam.velDeseada)
            {
                case TTipoVelVeh.VEL_NORMAL:
                    fVel = m_fVelNormal;
                    break;

                case TTipoVelVeh.VEL_TURBO:
                    fVel = m_fVelRapida;
                    break;

                case TTipoVelVeh.VEL_SUPER_TURBO:
                    fVel = m_fVelSuperRapida;
                    break;
            }

            // The search starts from the current position and sector. If no sector is found, the
            // request is dropped.
            TSector pSectorDestino = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), pParam.vec3DestPos, m_pBicho.GetSector());
            if (pSectorDestino != null)
            {
                m_pRailPathTool.Mueve(pSectorDestino, pParam.vec3DestPos, fVel, 0);
            }

        }
    }

    /// <summary>
    /// The driver is read before the branch, and GetHabitaculo is dereferenced directly, so a
    /// habitaculo must exist.
    /// </summary>
    private void OnPara()
    {
        TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();

        if (!m_bGestionRailes)
        {
            // Off rails, only a moving vehicle is stopped. The speed type resets to normal and the
            // motor stops. The state drops to ST_RALENTI only if a driver is present, otherwise it
            // stays as it was.
            if (m_GestorEstados.EstoyMoviendome())
            {
                m_TipoVel = TTipoVelVeh.VEL_NORMAL;

                m_pBicho.GetMotor().Para();

                if (pConductor != null)
                {
                    m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);

                    // Solo para que el conductor se quite la mano del volante si viene
                    // de conducir marcha atrás
                    if (pConductor.pAsiento != null && pConductor.pAsiento.bPintable == true)
                    {
                        pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                    }
                }
                // Cleared so that MeQuieroMover treats the next reverse as a change and switches
                // the driver's animation.
                m_bUltimaDireccionRetroceso = false;
            }
        }
        else
        {
            m_pRailPathTool.Para();
        }
    }

    /// <summary>
    /// Applies state changes the pilot reports. AP_PAUSA saves the current state and reverse flag,
    /// drops to idle and resets the driver to the forward animation. AP_DESPAUSA restores the saved
    /// state and picks the forward or backward animation from the saved flag.
    /// </summary>
    private void OnPilotoInforma(TMsgPilotoInforma pParam)
    {
        TPasajero pConductor = null;

        switch (pParam.uAccionPiloto)
        {
            case TEnmAccionPiloto.AP_MOVIMIENTO:
                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE);
                break;

            case TEnmAccionPiloto.AP_MOVIMIENTO_TURBO:
                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO);
                break;

            case TEnmAccionPiloto.AP_PARADA:
                pConductor = m_pBicho.GetHabitaculo().GetpConductor();

                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);

                if (pConductor != null && pConductor.pAsiento != null)
                {
                    if (pConductor.pAsiento.bPintable == true)
                    {
                        pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                    }
                }
                break;

            case TEnmAccionPiloto.AP_PAUSA:
                pConductor = m_pBicho.GetHabitaculo().GetpConductor();
                // Saved before the switch to ST_RALENTI. Otherwise the resume would restore idle
                // instead of the state in force when the pause came.
                m_EstadoAlPausar = m_GestorEstados.GetEstadoMovimiento();
                m_bOldMoviHaciaAtras = Retrocediendo();

                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);

                if (pConductor != null && pConductor.pAsiento != null)
                {
                    if (pConductor.pAsiento.bPintable == true)
                    {
                        pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                    }
                }

                break;

            case TEnmAccionPiloto.AP_DESPAUSA:
                pConductor = m_pBicho.GetHabitaculo().GetpConductor();
                // A resume with no pause before it restores whatever m_EstadoAlPausar holds, which
                // is ST_INACTIVO after BorraVars.
                m_GestorEstados.SetEstadoMovimiento(m_EstadoAlPausar);
                if (pConductor != null && pConductor.pAsiento != null)
                {
                    if (pConductor.pAsiento.bPintable == true)
                    {
                        if (m_bOldMoviHaciaAtras == true)
                        {
                            pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1.0f, 1.0f);
                        }
                        else
                        {
                            pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                        }
                    }
                }
                break;

            case TEnmAccionPiloto.AP_MOVIMIENTO_SUPERTURBO:
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Damage is applied unless three things hold: the game is invulnerable, the body's side is 0,
    /// and the habitaculo is missing or holds at least one ally. So invulnerability protects only a
    /// side-0 vehicle that is empty of habitaculo or carries allies.
    /// </summary>
    private void OnEresImpactado(TMsgImpacto pImpacto)
    {
        if (!Globals.g_pJuego.IsInvulnerable() ||
            m_pBicho.GetTipoBando() != 0 ||
            (m_pBicho.GetHabitaculo() != null && m_pBicho.GetHabitaculo().CalcNumAliados() == 0))
        {
            m_pGestorImpactos.RecibeImpacto(pImpacto);

            if (m_bActivo)
            {
                // Runs at most once. It makes m_bActivo false, and from then on RecibeMensaje
                // stops delivering impacts. It informs the habitaculo and encuesta, flags the body
                // dead, starts the explosion animation and moves to ST_APAGANDO.
                if (m_pGestorImpactos.HayExplosion())
                {
                    m_bActivo = false;

                    m_pBicho.GetHabitaculo().InformaExplosion();
                    m_pBicho.GetEncuesta().MeHeMuerto();
                    m_pBicho.GetFlags().Set(CBicho.TFlags.FL_BICHO_MUERTO);

                    m_pGestorAnimVehiculo.InformaExplosionado();

                    m_bActivo = false;
                    m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_APAGANDO);
                }
            }

        }

        // An explosion-type impact starts the hit animation from the impact's origin even when
        // damage was blocked above, unless a hit animation is already running.
        if ((m_pGestorAnimVehiculo.EstaRecibiendoImpacto() == false) &&
            (pImpacto != null) && (pImpacto.pImpacto != null) && (pImpacto.pImpacto.GetInfo().TipoImpacto == CImpacto.TTipoImpacto.EXPLOSION))
        {
            m_pGestorAnimVehiculo.RecibeImpacto(pImpacto.DescPosOrigen.Posicion, pImpacto.DescPosOrigen.pSector);
        }
    }

    private int InitGestorAnimaciones(CMsb pMsb)
    {
        int iRetVar = 1;

        // FindKey can return null, so a missing GESTOR_ANIMACIONES key reaches the manager's Init
        // as null.
        CMsb pMsbGestor = pMsb.FindKey("GESTOR_ANIMACIONES");

        m_pGestorAnimVehiculo = new CGestorAnimBarcaza();
        if (m_pGestorAnimVehiculo != null)
        {
            iRetVar = m_pGestorAnimVehiculo.Init(pMsbGestor);
        }

        return iRetVar;
    }

    private int InitGestorPasajeros(CMsb pMsb)
    {
        int iRetVar = 1;

        // As with the animation manager, a missing GESTOR_PASAJEROS key reaches Init as null.
        CMsb pMsbGestor = pMsb.FindKey("GESTOR_PASAJEROS");

        m_pGestorPasajerosVehiculo = new CGestorPasajerosVehiculo();
        if (m_pGestorPasajerosVehiculo != null)
        {
            iRetVar = m_pGestorPasajerosVehiculo.Init(pMsbGestor);
        }

        return iRetVar;
    }

    private void ReadVarsGestorAnims()
    {

    }

    /// <summary>
    /// Any negative desired speed counts as reverse. Zero and positive values count as forward.
    /// </summary>
    private bool Retrocediendo()
    {
        // Esto significa que está haciendo marcha atrás, o que la está intentando
        // pues no chequea que esté moviéndose. De ahí el "estoyintentado marchaatrás"
        return (m_pBicho.GetMotor().GetVelDeseada() < 0.0f);
    }

    /// <summary>
    /// Tests x and y only: the point is projected to 2D and checked against the collision polygon
    /// placed at the body's current position and angle. The cast throws if the collision volume is
    /// not a CVolColisionPoligonal.
    /// </summary>
    private bool EstaDentroVolumenColision(TVector3 pPos)
    {
        CVolColisionPoligonal pVol = (CVolColisionPoligonal)m_pBicho.GetVolColision();
        TVector2 pos = new TVector2(pPos.x, pPos.y);

        return pVol.GetPolyMundo(m_pBicho.GetPos(), m_pBicho.GetAngulo()).IsInside(pos);
    }

    /// <summary>
    /// Decides whether the barge is still this tick. The position must equal last tick's exactly in
    /// each component, the angle must be equal, and the animation, passenger and state managers and
    /// the particles must all report quiet. The last position and angle are stored every tick
    /// whatever the result.
    /// </summary>
    private void ActualizaInfoCache()
    {
        bool bQuieto = false;

        // Skipped on the tick where removal is pending, because Run then sets the body quiet
        // itself.
        if (!m_bQuitaDeEjecutablesSiguienteRun)
        {
            if (m_vec3UltimaPos.x == m_pBicho.GetPos().x
                && m_vec3UltimaPos.y == m_pBicho.GetPos().y
                && m_vec3UltimaPos.z == m_pBicho.GetPos().z
                && m_angUltimoAngulo.EsIgual(m_pBicho.GetAngulo()) == true
                )
            {
                bQuieto = true;
            }

            m_vec3UltimaPos = m_pBicho.GetPos();
            m_angUltimoAngulo.Set(m_pBicho.GetAngulo());

            bQuieto = bQuieto
                        && m_pGestorAnimVehiculo.Quieto()
                        && m_pGestorPasajerosVehiculo.Quieto()
                        && m_GestorEstados.Quieto()
                        && ParticulasAcabadas();
            PonQuieto(bQuieto);
        }
    }

    /// <summary>
    /// Delays going quiet but not waking up. The first quiet tick sets the counter to 6 and reports
    /// moving. The next quiet ticks test 6, 5, 4, 3, 2, 1 with a post-decrement and still report
    /// moving. On the following tick the test of 0 fails and the body is finally reported quiet, on
    /// the eighth quiet tick in a row. A moving tick at any point cancels the wait.
    /// </summary>
    private void PonQuieto(bool bQuieto)
    {
        bool bQuietoDefinitivo = bQuieto;
        if (m_bEsperandoActivacionCache)
        {
            if (!bQuieto)
            {
                m_bEsperandoActivacionCache = false;
            }
            else if (m_uCacheTicksRetardoActivacion-- > 0)
            {
                bQuietoDefinitivo = false;
            }
            else
            {
                // The post-decrement at 0 wraps the uint, but the wait ends on this tick and the
                // counter is set again before it is next used.
                m_bEsperandoActivacionCache = false;
            }
        }
        else if (bQuieto && !m_bUltimoEstadoCache)
        {
            m_bEsperandoActivacionCache = true;
            m_uCacheTicksRetardoActivacion = CACHE_TICKS_RETARDO_ACTIVACION;
            bQuietoDefinitivo = false;
        }

        m_pBicho.Anim_Quieto(bQuietoDefinitivo);
        m_bUltimoEstadoCache = bQuietoDefinitivo;
    }


    /// <summary>
    /// Called on each active tick with zero desired speed. It enters mamboleo mode on the animation
    /// manager, then, off rails and while the state manager reports moving, drops to idle if a
    /// driver is present. The reverse flag is cleared even when no driver is present.
    /// </summary>
    private void NoMeQuieroMover(TPasajero pConductor)
    {
        // El orden es importante.
        if (!m_pGestorAnimVehiculo.EstaEnModoMamboleo())
        {
            m_pGestorAnimVehiculo.ComienzaMamboleo();
        }

        if (!m_bGestionRailes)
        {
            if (m_GestorEstados.EstoyMoviendome())
            {
                if (pConductor != null)
                {
                    m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);

                    // Cancels any pending special-state countdown that Run_Activo would otherwise
                    // finish.
                    m_bEstoyEsperandoEstadoEspecial = false;
                    // SOLO para que el conductor se quite la mano del volante si viene
                    // de conducir marcha atrás
                    if (m_bUltimaDireccionRetroceso && pConductor.pAsiento != null && pConductor.pAsiento.bPintable == true)
                    {
                        pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                    }
                }
                m_bUltimaDireccionRetroceso = false;
            }
        }
    }

    /// <summary>
    /// Called on each active tick with nonzero desired speed. It leaves mamboleo mode, then off
    /// rails keeps the driver's animation matching the direction of travel.
    /// </summary>
    private void MeQuieroMover(TPasajero pConductor)
    {
        // El orden es importante.
        if (m_pGestorAnimVehiculo.EstaEnModoMamboleo())
        {
            m_pGestorAnimVehiculo.FinalizaMamboleo();
        }


        if (!m_bGestionRailes)
        {
            if (m_GestorEstados.EstoyMoviendome())
            {
                bool bRetrocediendo = Retrocediendo();

                // For example, with the flag false and desired speed -2, bRetrocediendo is true,
                // so the backward animation plays and the flag becomes true. Further ticks at -2
                // change nothing until the sign flips.
                if (m_bUltimaDireccionRetroceso != bRetrocediendo)
                {
                    if (pConductor != null)
                    {
                        if (pConductor.pAsiento != null && pConductor.pAsiento.bPintable == true)
                        {
                            if (bRetrocediendo == true)
                            {
                                pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1.0f, 1.0f);
                            }
                            else
                            {
                                pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                            }
                        }
                    }
                    // Recorded even when no driver is seated. A driver who sits down later
                    // therefore gets no switch until the direction changes again.
                    m_bUltimaDireccionRetroceso = bRetrocediendo;
                }
            }
            else
            {
                // When not moving, only a change into reverse sets an animation, but the flag
                // follows the direction either way.
                if (pConductor != null)
                {
                    bool bRetrocediendo = Retrocediendo();

                    if (m_bUltimaDireccionRetroceso != bRetrocediendo)
                    {
                        if (bRetrocediendo == true && pConductor.pAsiento != null && pConductor.pAsiento.bPintable == true)
                        {
                            pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1.0f, 1.0f);
                        }

                        m_bUltimaDireccionRetroceso = bRetrocediendo;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per-tick work while active. It needs a habitaculo, because the driver is read from it
    /// without a check. The order is: movement intent, then passengers, animation and states, then
    /// the special-state countdown.
    /// </summary>
    private void Run_Activo()
    {
        TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();

        // Reset to false at the start of every active tick.
        m_Info.SetEjecutandoOrdenDisparo(false);

        ReadVarsGestorAnims();

        // Tests the desired speed rather than the actual speed. A vehicle still coasting after a
        // stop counts as not wanting to move.
        if (m_pBicho.GetMotor().GetVelDeseada() == 0.0) // Reposo total.
        {
            NoMeQuieroMover(pConductor);
        }
        else
        {
            MeQuieroMover(pConductor);
        }

        if (m_pGestorPasajerosVehiculo != null)
        {
            m_pGestorPasajerosVehiculo.Run();
        }

        // Termina de gestionar la animación de la barcaza
        if (m_pGestorAnimVehiculo != null)
        {
            m_pGestorAnimVehiculo.Run();
        }

        m_GestorEstados.Run();

        // m_iCounter drops by one per tick. At zero or below, the state becomes ST_MOVIENDOSE if
        // m_bEstadoEspecialMoviendose is set, otherwise ST_MOVIENDOSE_RAPIDO, and the wait ends. A
        // counter of 3 fires on the third tick.
        if (m_bEstoyEsperandoEstadoEspecial)
        {
            if (--m_iCounter <= 0)
            {
                if (m_bEstadoEspecialMoviendose)
                {
                    m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE);
                }
                else
                {
                    m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO);
                }
                m_bEstoyEsperandoEstadoEspecial = false;
            }
        }

    }

    /// <summary>
    /// While inactive, only the state manager runs unless the impact manager reports an explosion.
    /// In that case the explosion animation is run until it ends.
    /// </summary>
    private void Run_Inactivo()
    {
        m_GestorEstados.Run();

        if (m_pGestorImpactos.HayExplosion())
        {
            if (m_pGestorAnimVehiculo.EstaExplosionando())
            {
                m_pGestorAnimVehiculo.Run();
            }

            // Guarded by m_bEnListas so the body is taken out of the world lists and set to side 2
            // only once, and only after the motor has left ST_EJECUTANDO.
            if (m_bEnListas && (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO))
            {
                Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 447u, true);
                m_pBicho.SetTipoBando(2);
                m_bEnListas = false;
            }

            // Once the animation, the state manager and the particles have all finished, removal
            // is scheduled for the next Run and the render volume is reset.
            if (!m_pGestorAnimVehiculo.EstaExplosionando() && (m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_INACTIVO) && ParticulasAcabadas())
            {
                m_bQuitaDeEjecutablesSiguienteRun = true;
                m_pBicho.Anim_SetAlturaVolRender(1.0f);
                m_pBicho.GetAnimador().Anim_SetVolRenderCaja(1.0f, -142, 114, -93, 117);
            }
        }
    }

    /// <summary>
    /// The counts are fixed here. One left entry is read by index from POSICIONES_PARTICULAS_L. The
    /// right array is created empty, so its loop does not run.
    /// </summary>
    private void CargaPosicionesParticulas(CMsb pMsb)
    {
        CMsb pMsbIzdas = pMsb.FindKey("POSICIONES_PARTICULAS_L");
        CMsb pMsbDchas = pMsb.FindKey("POSICIONES_PARTICULAS_R");

        if (pMsbIzdas != null)
        {
            m_nManguerasL = 1;
            m_aOffsetsManguerasL = new TVector3[m_nManguerasL];
            for (int i = 0; i < m_nManguerasL; i++)
            {
                pMsbIzdas.GetByIndex(i).GetVector3(ref m_aOffsetsManguerasL[i]);
            }
        }

        if (pMsbDchas != null)
        {
            m_nManguerasR = 0;
            m_aOffsetsManguerasR = new TVector3[m_nManguerasR];
            for (int i = 0; i < m_nManguerasR; i++)
            {
                pMsbDchas.GetByIndex(i).GetVector3(ref m_aOffsetsManguerasR[i]);
            }
        }
    }

    /// <summary>
    /// Creates the particle manager once, when none exists and at least one offset is set, sized
    /// for left plus right offsets. Each offset is rotated about Z by the body's angle and added to
    /// the body's position to place particle idxPart, left offsets first.
    /// </summary>
    private void ActivaParticulas()
    {
        if ((m_pParticulas == null) && (m_nManguerasL > 0 || m_nManguerasR > 0))
        {
            m_pParticulas = new CGestorParticulas();
            if (m_pParticulas.Init(
                (uint)m_pBicho.GetSector().GetIndiceEscenario(), m_pBicho.GetPos(), m_pBicho.GetAngulo(), (uint)(m_nManguerasL + m_nManguerasR),
                -1.0f, -1.0f,
                true) != Base.RET_OK)
            {
                return;
            }
            TVector3 pos3;
            pos3 = new TVector3();

            // Sine and cosine are computed once and reused for every offset.
            m_pBicho.GetAngulo().SinCos(out float sinAng, out float cosAng);

            int i;

            int idxPart = 0;

            for (i = 0; i < m_nManguerasL; ++i)
            {
                GlobalMembers.RotateVectorZ(ref pos3, m_aOffsetsManguerasL[i], cosAng, sinAng);
                GlobalMembers.AddVector(ref pos3, pos3, m_pBicho.GetPos());
                m_pParticulas.SetParticula(idxPart, 3, pos3, TVector3.Zero, 0, -1);
                ++idxPart;
            }

            for (i = 0; i < m_nManguerasR; ++i)
            {
                GlobalMembers.RotateVectorZ(ref pos3, m_aOffsetsManguerasR[i], cosAng, sinAng);
                GlobalMembers.AddVector(ref pos3, pos3, m_pBicho.GetPos());
                m_pParticulas.SetParticula(idxPart, 3, pos3, TVector3.Zero, 0, -1);
                ++idxPart;
            }
        }
    }

    /// <summary>
    /// The manager stays assigned here. RunParticulas drops it once IsFinished reports true.
    /// </summary>
    private void DesactivaParticulas()
    {
        if (m_pParticulas != null)
        {
            m_pParticulas.DesactivaParticulas();
        }
    }

    /// <summary>
    /// Each tick decides from linear and angular speed whether particles should be on. When a
    /// manager exists, it is steered by the body's position and angle.
    /// </summary>
    private void RunParticulas()
    {
        if (m_pBicho != null)
        {
            // A manager from a different escenario than the body's m_nEscenario is discarded.
            if (m_pParticulas != null && m_pBicho.m_nEscenario != m_pParticulas.GetEscenario())
            {
                m_pParticulas = null;
            }

            TVector2 vecVel = new TVector2();
            TAngulo angVel = new TAngulo();
            // A dead motor counts as zero speed, which switches particles off.
            if (m_pBicho.GetMotor().EstaMuerto())
            {
                vecVel = TVector2.Zero;
                angVel = TAngulo.c_ZeroAng;
            }
            else
            {
                vecVel = m_pBicho.GetMotor().GetVecVel();
                angVel.CopyFrom(m_pBicho.GetMotor().GetVelAng());
            }

            bool bHaciaatras = false;
            // Mod2Vector is compared against the threshold squared, 1.2 × 1.2 = 1.44.
            bool bVel = (GlobalMembers.Mod2Vector(vecVel) > UMBRAL_VELOCIDAD_PARTICULAS * UMBRAL_VELOCIDAD_PARTICULAS);
            bool bAngVel = Math.Abs(angVel.GetGrados()) > UMBRAL_VELANGULAR_PARTICULAS;

            if (bVel || bAngVel)
            {
                // Any motion starts as backward. It becomes forward only when linear speed passes
                // and the velocity direction is within 60 degrees of the heading, so turning in
                // place counts as backward.
                bHaciaatras = true;
                if (bVel)
                {
                    TAngulo angVel2;
                    angVel2 = new TAngulo();
                    angVel2.SetAtan2(vecVel.y, vecVel.x);
                    if (angVel2.GetDistancia(m_pBicho.GetAngulo()).EsMenorQue(TAngulo.c_60_Ang))
                    {
                        bHaciaatras = false;
                    }
                }
                ActivaParticulas();
            }
            else
            {
                DesactivaParticulas();
            }

            if (m_pParticulas != null)
            {
                float vel = m_pBicho.GetMotor().EstaMuerto() ? 0.0f : m_pBicho.GetMotor().GetVel();
                m_pParticulas.SetPos(m_pBicho.GetPos());
                TAngulo ang;
                ang = new TAngulo();
                // Backward adds 180 degrees. For example, heading 0 with velocity pointing at 170
                // degrees is beyond 60 degrees, so the particle angle is 180.
                ang.SetSuma(m_pBicho.GetAngulo(), bHaciaatras ? TAngulo.c_180_Ang : TAngulo.c_ZeroAng);
                m_pParticulas.SetAngulo(ang);

                float fvel = vel * UMBRAL_VELOCIDAD_PARTICULAS / 6.0f;
                fvel = fvel > 1.5f ? 1.5f : fvel;
                TVector3 pos3;
                pos3 = new TVector3();
                m_pBicho.GetAngulo().SinCos(out float sinAng, out float cosAng);

                int i;

                int idxPart = 0;

                for (i = 0; i < m_nManguerasL; ++i)
                {
                    GlobalMembers.RotateVectorZ(ref pos3, m_aOffsetsManguerasL[i], cosAng, sinAng);
                    GlobalMembers.AddVector(ref pos3, pos3, m_pBicho.GetPos());
                    m_pParticulas.UpdatePosParticula(idxPart, GameToUnity.UpdateToBodgedPos(m_pBicho.GetPos()));
                    m_pParticulas.UpdateDirParticula(idxPart, m_pBicho);
                    ++idxPart;
                }

                m_pParticulas.Run();
                // A finished manager is dropped, so ParticulasAcabadas reports done and
                // ActivaParticulas can make a new one on the next motion.
                if (m_pParticulas.IsFinished())
                {
                    m_pParticulas = null;
                }
            }
        }
    }

    private bool ParticulasAcabadas()
    {
        // Used both by the still check and by the explosion cleanup in Run_Inactivo.
        return m_pParticulas == null || m_pParticulas.IsFinished();
    }

    /// <summary>
    /// Final step of Serialise. On load it rebuilds the concrete impact manager from m_TipoGestor,
    /// re-links the passenger manager to the state and animation managers, and registers the body
    /// as a vehicle again. Then, in both directions, the impact manager serialises its own data. An
    /// unknown type leaves no impact manager, so no impact data is read.
    /// </summary>
    private int MiSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            switch (m_TipoGestor)
            {
                case CGestorImpactosBase.TTipoGestor.TG_ENERGIA:
                    m_pGestorImpactos = new CGestorImpactosEnergia();
                    break;

                case CGestorImpactosBase.TTipoGestor.TG_EXACTO:
                    m_pGestorImpactos = new CGestorImpactosExacto();
                    break;
            }

            m_pGestorPasajerosVehiculo.AssignGestorEstadosVehiculo(m_GestorEstados);
            m_pGestorPasajerosVehiculo.AssignGestorAnimBarcaza(m_pGestorAnimVehiculo);

            m_pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO, m_Info);
            m_Info.SetPadre(m_pBicho);
        }

        if (m_pGestorImpactos != null)
        {
            m_pGestorImpactos.Serialise(_pRW);
        }

        return Base.RET_OK;
    }

    /// <summary>
    /// One call both writes and reads, depending on IsReading. Each savType returns either the
    /// value read or the value passed in, so the field order must match exactly between save and
    /// load. Enums go through byte casts. On load BorraVars runs first, and everything after
    /// base.Serialise is skipped unless IsOk.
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

            // Helper instances are restored here, before MiSav re-links them to each other.
            _pRW.savSerialiseInstance(ref m_pRailPathTool);

            m_fVelNormal = _pRW.savType(m_fVelNormal);
            m_fVelRapida = _pRW.savType(m_fVelRapida);
            m_fVelSuperRapida = _pRW.savType(m_fVelSuperRapida);
            m_TipoVel = (TTipoVelVeh)_pRW.savType((byte)m_TipoVel);
            // Must be read before MiSav uses it to rebuild the impact manager.
            m_TipoGestor = (CGestorImpactosBase.TTipoGestor)_pRW.savType((byte)m_TipoGestor);

            m_bUltimaDireccionRetroceso = _pRW.savType(m_bUltimaDireccionRetroceso);

            _pRW.savSerialiseInstance(ref m_pGestorAnimVehiculo);

            _pRW.savSerialiseInstance(ref m_pGestorPasajerosVehiculo);

            m_vec3UltimaPos = _pRW.savType(m_vec3UltimaPos);
            m_angUltimoAngulo = _pRW.savType(m_angUltimoAngulo);

            m_GestorEstados.Serialise(_pRW);

            m_iCounter = _pRW.savType(m_iCounter);
            m_iNumTicksPeticionCambioMarchaLargaACorta = _pRW.savType(m_iNumTicksPeticionCambioMarchaLargaACorta);

            m_bEstoyEsperandoEstadoEspecial = _pRW.savType(m_bEstoyEsperandoEstadoEspecial);
            m_bEstadoEspecialMoviendose = _pRW.savType(m_bEstadoEspecialMoviendose);
            m_bActivo = _pRW.savType(m_bActivo);

            m_EstadoAlPausar = (TEstadoMovVehiculo)_pRW.savType((byte)m_EstadoAlPausar);
            m_bOldMoviHaciaAtras = _pRW.savType(m_bOldMoviHaciaAtras);

            m_bGestionRailes = _pRW.savType(m_bGestionRailes);

            m_Info.Serialise(_pRW);

            m_bArrancarInicialmente = _pRW.savType(m_bArrancarInicialmente);

            m_bEsperandoActivacionCache = _pRW.savType(m_bEsperandoActivacionCache);
            m_uCacheTicksRetardoActivacion = _pRW.savType(m_uCacheTicksRetardoActivacion);
            m_bUltimoEstadoCache = _pRW.savType(m_bUltimoEstadoCache);

            m_bEstropeado = _pRW.savType(m_bEstropeado);

            m_bEnListas = _pRW.savType(m_bEnListas);

            m_bQuitaDeEjecutablesSiguienteRun = _pRW.savType(m_bQuitaDeEjecutablesSiguienteRun);

            m_nManguerasL = _pRW.savType(m_nManguerasL);
            m_nManguerasR = _pRW.savType(m_nManguerasR);
            m_aOffsetsManguerasL = _pRW.savStandardSerialise(m_aOffsetsManguerasL);
            m_aOffsetsManguerasR = _pRW.savStandardSerialise(m_aOffsetsManguerasR);

            // Must stay last, because it relies on the helpers and m_TipoGestor restored above.
            MiSav(_pRW);

        }
        return Base.RET_OK;
    }

    /// <summary>
    /// Number of quiet ticks PonQuieto counts down before reporting the body quiet.
    /// </summary>
    const int CACHE_TICKS_RETARDO_ACTIVACION = 6;

    /// <summary>
    /// Linear speed limit for particles, compared squared in RunParticulas.
    /// </summary>
    const float UMBRAL_VELOCIDAD_PARTICULAS = 1.2f;
    /// <summary>
    /// Compared with the absolute GetGrados value of the motor's angular speed.
    /// </summary>
    const float UMBRAL_VELANGULAR_PARTICULAS = 2.0f;
    const float FACTOR_VELOCIDAD_PARTICULAS = 0.2f;

    private CRailPathTool m_pRailPathTool;

    private float m_fVelNormal;
    private float m_fVelRapida;
    private float m_fVelSuperRapida;
    private TTipoVelVeh m_TipoVel;

    /// <summary>
    /// Created in Init from TIPO_RECEPCION_IMPACTO, or in MiSav from m_TipoGestor.
    /// </summary>
    private CGestorImpactosBase m_pGestorImpactos;
    private CGestorImpactosBase.TTipoGestor m_TipoGestor;

    /// <summary>
    /// Created with the object and never replaced. Init, Attach, Detach and Serialise all act on
    /// this one instance.
    /// </summary>
    private CGestorEstadosVehiculo m_GestorEstados = new CGestorEstadosVehiculo();

    /// <summary>
    /// True when the last driver animation set was the backward one. Stopping clears it.
    /// </summary>
    private bool m_bUltimaDireccionRetroceso;

    private CGestorAnimBarcaza m_pGestorAnimVehiculo;

    private CGestorPasajerosVehiculo m_pGestorPasajerosVehiculo;

    /// <summary>
    /// Last tick's position and angle, compared exactly in ActualizaInfoCache.
    /// </summary>
    private TVector3 m_vec3UltimaPos;
    private TAngulo m_angUltimoAngulo;

    /// <summary>
    /// Countdown for the special-state wait handled in Run_Activo.
    /// </summary>
    private int m_iCounter;

    private int m_iNumTicksPeticionCambioMarchaLargaACorta;

    private bool m_bEstoyEsperandoEstadoEspecial;
    private bool m_bEstadoEspecialMoviendose;
    /// <summary>
    /// Chooses Run_Activo or Run_Inactivo and gates RecibeMensaje. An explosion clears it.
    /// </summary>
    private bool m_bActivo;

    /// <summary>
    /// State and reverse flag captured on AP_PAUSA and restored on AP_DESPAUSA.
    /// </summary>
    private TEstadoMovVehiculo m_EstadoAlPausar;
    private bool m_bOldMoviHaciaAtras;

    private bool m_bGestionRailes;

    private TInfoVehiculo m_Info = new TInfoVehiculo();

    private bool m_bArrancarInicialmente;

    /// <summary>
    /// State for PonQuieto's delay: whether a wait is running, the ticks left, and the last quiet
    /// value reported to the body.
    /// </summary>
    private bool m_bEsperandoActivacionCache;
    private uint m_uCacheTicksRetardoActivacion;
    private bool m_bUltimoEstadoCache;

    private bool m_bEstropeado;

    private bool m_bEnListas;

    /// <summary>
    /// Set by Run_Inactivo and used up by the next Run.
    /// </summary>
    private bool m_bQuitaDeEjecutablesSiguienteRun;
    private CGestorParticulas m_pParticulas;
    private TVector3[] m_aOffsetsManguerasL;
    private TVector3[] m_aOffsetsManguerasR;
    /// <summary>
    /// Lengths the particle loops use for the offset arrays, set in CargaPosicionesParticulas or
    /// restored by Serialise.
    /// </summary>
    private int m_nManguerasL;
    private int m_nManguerasR;
}
