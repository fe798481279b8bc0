/// <summary>
/// Static gun component attached to a CBicho. Init configures it from a CMsb. Attach wires its
/// managers to the bicho. Run advances it once per tick, and RecibeMensaje feeds it copilot orders,
/// passenger changes and impacts. Turn and fire orders drive the turret through a CGestorGiros,
/// whose relative angle Run copies onto the bicho, and a fire state machine that waits for the turn
/// to stop, starts the fire animation, then issues the SHOOT call once the animation reports the
/// shot. When the impact manager reports an explosion the component turns inactive and Run plays
/// out the explosion and takes the bicho out of the world lists. Each tick ends by deciding, with a
/// delay, whether the bicho is reported still.
/// </summary>
public class CComporCanionEstatico
  : CCompor
{
  /// <summary>
  /// Fire cycle: ST_PREPARANDO_DISPARO waits for the turret to stop and the cooldown to reach 0,
  /// ST_DISPARANDO waits for the animation to release and finish the shot, and ST_VOID means no
  /// fire order is active.
  /// </summary>
  enum TEstadoDisparo { ST_VOID, ST_PREPARANDO_DISPARO, ST_DISPARANDO }
  /// <summary>
  /// STG_GIRANDO is set by a plain turn order, and Run_Girando clears it when the turret manager
  /// stops turning.
  /// </summary>
  enum TEstadoGiro { STG_VOID, STG_GIRANDO }

  /// <summary>
  /// Number of countdown ticks PonQuieto adds before it reports a still request. With 6, a request
  /// that stays still is reported on its 8th consecutive tick: one tick starts the wait, six ticks
  /// count the value from 6 down to 0, and the next tick releases it.
  /// </summary>
  const uint CACHE_TICKS_RETARDO_ACTIVACION = 6;

  /// <summary>
  /// Set only when Init succeeds, and cleared when the impact manager reports an explosion. It
  /// selects which branch Run takes, and while it is false RecibeMensaje ignores every message,
  /// including further impacts.
  /// </summary>
  bool                         m_bActivo;
  /// <summary>
  /// True while PonQuieto is counting down before it reports still.
  /// </summary>
  bool                         m_bEsperandoActivacionCache;
  /// <summary>
  /// Countdown for the wait above. It is reloaded from CACHE_TICKS_RETARDO_ACTIVACION each time a
  /// wait starts.
  /// </summary>
  uint                         m_uCacheTicksRetardoActivacion;
  /// <summary>
  /// Value last passed to Anim_Quieto. While it is true, a still request is reported at once
  /// without a new wait.
  /// </summary>
  bool                         m_bUltimoEstadoCache;
  /// <summary>
  /// Cooldown read from TICKS_NUEVO_DISPARO (default 0). It is copied into m_iCounterEsperaDisparo
  /// each time a shot starts.
  /// </summary>
  int                          m_iNumTicksNuevoDisparo;
  /// <summary>
  /// Decremented once per active Run until it reaches 0. A new shot can only start while it is 0.
  /// </summary>
  int                          m_iCounterEsperaDisparo;
  /// <summary>
  /// Event launched through the world's intendencia on explosion. It stays 0, which means no event,
  /// when EVENTO_AL_REVENTAR is empty or absent.
  /// </summary>
  uint                         m_uEventoAlReventar;
  /// <summary>
  /// Target point of the current fire order. Its z is replaced by the ground height of the nearest
  /// sector just before firing.
  /// </summary>
  TVector3                     m_vec3PosDisparo;
  TEstadoDisparo               m_EstadoDisparo;
  TEstadoGiro                  m_EstadoGiro;
  TTipoDisparoCanion           m_TipoDisparo;
  /// <summary>
  /// Becomes true once the SHOOT call for the current shot has been made. This keeps the call to
  /// one per shot and gates retargeting in OnDisparaPunto.
  /// </summary>
  bool                         m_bRealmenteSeHaDisparado;
  TInfoVehiculo                m_Info = new TInfoVehiculo();
  /// <summary>
  /// Bicho angle seen on the previous ActualizaInfoCache call, used to tell whether the bicho
  /// rotated during the last tick.
  /// </summary>
  TAngulo                      m_angUltimoAngulo;
  /// <summary>
  /// Saved so that loading can recreate the same impact manager subtype in MiSav.
  /// </summary>
  CGestorImpactosBase.TTipoGestor m_TipoGestor;
  CGestorImpactosBase          m_pGestorImpactos;
  CGestorAnimCanionEstatico    m_pGestorAnimCanionEstatico;
  CGestorPasajerosVehiculo     m_pGestorPasajeros;
  CGestorEstadosVehiculo       m_GestorEstados = new CGestorEstadosVehiculo();
  CGestorGiros                 m_GestorGirosTorreta = new CGestorGiros();
  /// <summary>
  /// Read from LIMITE_ANGULAR. The two limits below, in degrees, are only handed to m_Info in
  /// Attach, where the bicho position is known.
  /// </summary>
  bool                         m_bHayLimiteRangoAngular;
  TAngulo                      m_Iz;
  TAngulo                      m_Der;
  /// <summary>
  /// True from a successful Attach until the explosion handling removes the bicho from the lists,
  /// so that removal and the bando change happen once.
  /// </summary>
  bool                         m_bEnListas;
  /// <summary>
  /// Set in the inactive branch of Run and consumed at the end of the same Run call.
  /// </summary>
  bool                         m_bQuitaDeEjecutablesSiguienteRun;
  /// <summary>
  /// Number of ticks after a passenger enters during which PonQuieto will not report still.
  /// BorraVars sets it to 4, and it is saved, so a load can carry another value.
  /// </summary>
  uint                         m_uNumTicksSinCacheTrasEntrarPavo;
  /// <summary>
  /// Loaded from m_uNumTicksSinCacheTrasEntrarPavo on every passenger entry and decremented on
  /// every PonQuieto call.
  /// </summary>
  uint                         m_uCntrSinCache;



  // Usar este método en lugar del constructor.
    public override int Init(CMsb pMsb)
    {
        // End followed by BorraVars means a repeated Init drops the previous managers and resets
        // every field before reading the new config. End does nothing unless the component IsOk.
        End();
        BorraVars();
        // The result follows the file's convention, 0 for success and anything else for failure.
        // Each stage below runs only while the result is still 0.
        int _iTodoEnOrden = 1;

        if (pMsb != null && 0 == base.Init(pMsb))
        {
            string _sEventoReventar;
            // The empty default means a missing key leaves m_uEventoAlReventar at 0.
            _sEventoReventar = pMsb.FindKeyedStr("EVENTO_AL_REVENTAR", "");
            if (_sEventoReventar.Length > 0)
                m_uEventoAlReventar = Base.Str2Fli(_sEventoReventar);

            m_Info.SetGestorGirosTorreta(m_GestorGirosTorreta);
            // Turn speed and acceleration default to 0, and the fire threshold defaults to 1.0.
            // They are applied later by Config, once the turret manager is initialised.
            m_iNumTicksNuevoDisparo = pMsb.FindKeyedInt("TICKS_NUEVO_DISPARO", 0);
            float _fVelGiro = pMsb.FindKeyedFloat("GIROVEL", 0.0f);
            float _fAcelGiro = pMsb.FindKeyedFloat("GIROACEL", 0.0f);
            float _fUmbralGiro = pMsb.FindKeyedFloat("UMBRAL_DISPARO", 1.0f);

            // Both branches set the result to 0, so the angular limit is optional and never fails
            // Init.
            m_bHayLimiteRangoAngular = pMsb.FindKeyedBool("LIMITE_ANGULAR", false);
            if (m_bHayLimiteRangoAngular)
            {
                m_Der.SetGrados(pMsb.FindKeyedFloat("LIMITE_DERECHO", 0.0f));
                m_Iz.SetGrados(pMsb.FindKeyedFloat("LIMITE_IZQUIERDO", 0.0f));
                _iTodoEnOrden = 0;
            }
            else
            {
                _iTodoEnOrden = 0;
            }

            if (0 == _iTodoEnOrden)
            {
                // The result goes back to 1 here because the impact manager is required. Only
                // TIPO_RECEPCION_IMPACTO equal to "ENERGIA" or "EXACTO", followed by a successful
                // Init from RECEPTOR_IMPACTOS, returns it to 0. A missing key or any other string
                // leaves the manager null and fails Init.
                _iTodoEnOrden = 1;
                string _sTipoGestor;
                CMsb pMsbTipoImpacto = pMsb.FindKey("TIPO_RECEPCION_IMPACTO");
                _sTipoGestor = (pMsbTipoImpacto != null) ? pMsbTipoImpacto.GetStr() : string.Empty;
                if (_sTipoGestor.Length != 0)
                {
                    if (0 == Base.strcmp(_sTipoGestor, "ENERGIA"))
                        m_pGestorImpactos = new CGestorImpactosEnergia();
                    else if (0 == Base.strcmp(_sTipoGestor, "EXACTO"))
                        m_pGestorImpactos = new CGestorImpactosExacto();
                }
                if (m_pGestorImpactos != null)
                {
                    CMsb _pmsbReceptor = pMsb.FindKey("RECEPTOR_IMPACTOS");
                    if (0 == m_pGestorImpactos.Init(_pmsbReceptor))
                    {
                        m_TipoGestor = m_pGestorImpactos.GetTipoGestor();
                        // An exact-type manager is told to share out the impacts it receives.
                        if (CGestorImpactosBase.TTipoGestor.TG_EXACTO == m_TipoGestor)
                            ((CGestorImpactosExacto)m_pGestorImpactos).SetReparteImpacto(true);
                        _iTodoEnOrden = 0;
                    }
                }
            }
            if (0 == _iTodoEnOrden)
            {
                // The turret manager is initialised and then configured with a zero angle. Attach
                // later sets its relative angle from the bicho.
                _iTodoEnOrden = m_GestorGirosTorreta.Init();
            }
            if (0 == _iTodoEnOrden)
            {
                _iTodoEnOrden = m_GestorGirosTorreta.Config(TAngulo.c_ZeroAng, _fVelGiro, _fAcelGiro, _fUmbralGiro);
            }
            if (0 == _iTodoEnOrden)
            {
                // Returns 0 whenever pMsb is non-null, which it is here. An unrecognised
                // TIPO_EXACTO keeps the heavy cannon default from BorraVars and leaves the vehicle
                // type unset.
                _iTodoEnOrden = InitTipoExacto(pMsb);
            }
            if (0 == _iTodoEnOrden)
            {
                // GESTOR_ANIMACIONES, GESTOR_PASAJEROS and GESTOR_ESTADOS are each required. Each
                // helper returns 1 when its key is missing.
                _iTodoEnOrden = InitGestorAnimCanionEstatico(pMsb);
            }
            if (0 == _iTodoEnOrden)
            {
                _iTodoEnOrden = InitGestorPasajeros(pMsb);
            }
            if (0 == _iTodoEnOrden)
            {
                _iTodoEnOrden = InitGestorEstados(pMsb);
            }
        }

        // A null pMsb or a failing base.Init also reaches this point with the result 1. On failure
        // m_bActivo stays false.
        if (0 != _iTodoEnOrden)
            base.End();
        else
            m_bActivo = true;

        return _iTodoEnOrden;
    }



    // Usar este método en lugar del destructor.
    public override void End()
    {
        // Only the references created in Init are dropped. The embedded state and turret managers
        // are ended by BorraVars on the next Init.
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }


    public override void Run()
    {
        TPasajero _pConductor = m_pBicho.GetHabitaculo().GetpConductor();

        if (m_bActivo)
        {
            // Tells m_Info whether a fire order is under way, whether it is preparing or firing.
            m_Info.SetEjecutandoOrdenDisparo(TEstadoDisparo.ST_DISPARANDO == m_EstadoDisparo || TEstadoDisparo.ST_PREPARANDO_DISPARO == m_EstadoDisparo);

            // The sub-managers run first, then the turret, so the angle copied to the bicho and
            // the state handlers below all see this tick's rotation.
            if (m_pGestorPasajeros != null)
                m_pGestorPasajeros.Run();
            if (m_pGestorAnimCanionEstatico != null)
                m_pGestorAnimCanionEstatico.Run();

            m_GestorEstados.Run();

            m_GestorGirosTorreta.Run();
            // The bicho angle is written only when it differs from the turret's relative angle.
            if (!m_pBicho.GetAngulo().EsIgual(m_GestorGirosTorreta.GetAnguloRel()))
                m_pBicho.SetAngulo(m_GestorGirosTorreta.GetAnguloRel());

            // OnGiraCanion resets the fire state and OnDisparaPunto resets the turn state, so an
            // order normally leaves only one of these switches with work to do.
            switch (m_EstadoDisparo)
            {
                case TEstadoDisparo.ST_PREPARANDO_DISPARO: Run_Preparando_Disparo_Punto(); break;
                case TEstadoDisparo.ST_DISPARANDO: Run_Disparando_Punto(); break;
            }

            switch (m_EstadoGiro)
            {
                case TEstadoGiro.STG_GIRANDO: Run_Girando(); break;
            }

            // The decrement comes after the fire switch, so the tick that starts a shot already
            // counts. With TICKS_NUEVO_DISPARO = 3, a shot at tick t leaves the counter at 2, then
            // 1 at t+1 and 0 at t+2, so the earliest next shot is at t+3.
            if (0 != m_iCounterEsperaDisparo)
                m_iCounterEsperaDisparo--;
        }
        else
        {
            // While inactive, the state manager keeps running so the movement state set on
            // explosion stays in effect.
            m_GestorEstados.Run();

            // Nothing else happens while inactive until the impact manager reports an explosion.
            if (m_pGestorImpactos.HayExplosion())
            {
                if (m_pGestorAnimCanionEstatico.EstaExplosionando())
                {
                    m_pGestorAnimCanionEstatico.Run();
                }
                // Removal from the lists and the bando change are done once, guarded by
                // m_bEnListas.
                if (m_bEnListas)
                {
                    Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 447u, true);
                    m_pBicho.SetTipoBando(2u);
                    m_bEnListas = false;
                }
                // Once the explosion animation has finished and the movement state is ST_INACTIVO,
                // removal from the executables is requested. The flag is handled a few lines below
                // in the same call.
                if (!m_pGestorAnimCanionEstatico.EstaExplosionando() && TEstadoMovVehiculo.ST_INACTIVO == m_GestorEstados.GetEstadoMovimiento())
                {
                    m_bQuitaDeEjecutablesSiguienteRun = true;
                    m_pBicho.Anim_SetAlturaVolRender(1.0f);
                }
            }
        }
        // This applies to both branches. The bicho is marked still before it is taken out of the
        // lists.
        if (m_bQuitaDeEjecutablesSiguienteRun)
        {
            m_bQuitaDeEjecutablesSiguienteRun = false;
            m_pBicho.Anim_Quieto(true);
            Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 64u, true);
        }

        // Runs every tick, active or not, so m_angUltimoAngulo and the still counters always
        // advance.
        ActualizaInfoCache();

    }  // End Run()



    // Gestión de mensajes, peticiones y llamadas.
    // Cada componente debe implementar este método para informarme de que le ha llegado un mensaje y que hacer con él.
    public override void RecibeMensaje(int iMensaje, System.Object objParam)
    {

        // The casts assume each message carries the payload type its case expects. A different
        // object type throws InvalidCastException.
        if (m_bActivo)
        {
            switch ((TMensaje)iMensaje)
            {
                case TMensaje.MSG_ASCENSOR_SUBE:
                case TMensaje.MSG_ASCENSOR_BAJA:
                case TMensaje.MSG_ASCENSOR_TOGGLE_PISO:
                case TMensaje.MSG_REPARA_VEHICULO:
                // Messages not listed in any case are ignored in the same way as these.
                case TMensaje.MSG_HAS_ACABADO_DE_SALIR: break; // MENSAJES IRRELEVANTES

                case TMensaje.MSG_PASAJERO_RECIENENTRADO: OnPasajeroRecienEntrado((TMsgPasajeroAEntrar)objParam); break;
                case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_INIT: OnPasajeroRecienEntrado_PostInit((TMsgPasajeroAEntrar)objParam); break;
                case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA: OnPasajeroRecienEntrado_PostCarga((TMsgPasajeroAEntrar)objParam); break;
                case TMensaje.MSG_PASAJERO_RECIENSALIDO: OnPasajeroRecienSalido((TInfoPasajeroRecienSalido)objParam); break;
                case TMensaje.MSG_ERES_IMPACTADO: OnEresImpactado((TMsgImpacto)objParam); break;

                case TMensaje.MSG_COPILOTO_GIRA_CANION: OnGiraCanion((TMsgPilotoGira)objParam); break;
                case TMensaje.MSG_COPILOTO_PARA_CANION: OnParaCanion(); break;
                case TMensaje.MSG_COPILOTO_DISPARA_PUNTO: OnDisparaPunto((TVector3)objParam); break;
            }
        }

    }  // RecibeMensaje()



    // Cada componente debe implementar este método para sus propósitos internos.
    // Devuelve 0 si no ha habido problemas y distinto de 0 en caso contrario.
    public override int Attach(CBicho pBicho)
    {
        int _iTodoEnOrden = 1;

        if (pBicho != null && 0 == base.Attach(pBicho))
        {
            // Registers the bicho as a vehicle, with m_Info as its type data.
            pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO, m_Info);
            pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_VEHICULO);
            pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_0);

            m_Info.SetPadre(pBicho);
            // The limits need the bicho position, so they are set here and not in Init.
            if (m_bHayLimiteRangoAngular)
                m_Info.SetLimitesAngulares(pBicho.GetpPos(), m_Iz, m_Der);


            // Nos liamos con gestor impactos, estados y pasaeros vehículo.
            if (0 == m_pGestorImpactos.Attach(m_pBicho) &&
                0 == m_GestorEstados.Attach(pBicho) &&
                0 == m_pGestorPasajeros.LigaConGestorAnimCanionEstatico(pBicho, m_pGestorAnimCanionEstatico, m_GestorEstados) &&
                0 == m_pGestorAnimCanionEstatico.Attach(pBicho) &&
                0 == m_pGestorAnimCanionEstatico.LigaGestorGirosTorreta(m_GestorGirosTorreta))
            {
                // Reached only when all five calls in the chain above returned 0. The && evaluates
                // them left to right, so the first failure skips the rest, leaves m_bEnListas
                // false and makes Attach return 1.
                m_bEnListas = true;

                // The turret pivot from the animation manager is stored in m_Info. OnDisparaPunto
                // subtracts it when it computes the aim direction.
                m_Info.SetPosTorreta(m_pGestorAnimCanionEstatico.GetPivoteTorreta());
                // Run copies the turret's relative angle onto the bicho every tick. Seeding it
                // from the bicho keeps the cannon facing the way it was placed instead of taking
                // the angle configured in Init.
                m_GestorGirosTorreta.SetAnguloRel(pBicho.GetAngulo());
                _iTodoEnOrden = 0;
            }
        }

        return _iTodoEnOrden;
    }



    public override void Detach()
    {
        base.Detach();
        m_GestorEstados.Detach();
        m_pGestorPasajeros.Detach();
        m_pGestorAnimCanionEstatico.Detach();
    }



    /// <summary>
    /// Returns every field to its starting value. The embedded state and turret managers are ended
    /// rather than replaced, because they live as long as the component. m_Info is not touched
    /// here.
    /// </summary>
    void BorraVars()
    {
        m_bActivo = false;
        m_bEsperandoActivacionCache = false;
        m_uCacheTicksRetardoActivacion = 0;
        m_bUltimoEstadoCache = false;
        m_iNumTicksNuevoDisparo = 0;
        m_iCounterEsperaDisparo = 0;
        m_uEventoAlReventar = 0;
        m_vec3PosDisparo = TVector3.Zero;
        m_EstadoDisparo = TEstadoDisparo.ST_VOID;
        m_EstadoGiro = TEstadoGiro.STG_VOID;
        // Heavy cannon is the default fire type, and it is kept when TIPO_EXACTO matches none of
        // the known names.
        m_TipoDisparo = TTipoDisparoCanion.TD_CANION_PESADO;
        m_bRealmenteSeHaDisparado = false;
        m_angUltimoAngulo.SetZero();
        m_pGestorImpactos = null;
        m_pGestorAnimCanionEstatico = null;
        m_pGestorPasajeros = null;
        m_GestorEstados.End();
        m_GestorGirosTorreta.End();
        m_bEnListas = false;
        m_bQuitaDeEjecutablesSiguienteRun = false;
        m_uNumTicksSinCacheTrasEntrarPavo = 4;
        m_uCntrSinCache = 0;
    }
    /// <summary>
    /// Drops only the three manager references that Init creates with new.
    /// </summary>
    void LiberaVars()
    {
        m_pGestorImpactos = null;
        m_pGestorAnimCanionEstatico = null;
        m_pGestorPasajeros = null;
    }




    public override void PostInit() { }
    public override void PostCarga() { }


    /// <summary>
    /// Handles a plain turn order: the requested angle is clamped into the allowed sector, any
    /// pending shot is cancelled, and the turret starts or retargets its turn.
    /// </summary>
    void OnGiraCanion(TMsgPilotoGira pGira)
    {
        TPasajero _pConductor = m_pBicho.GetHabitaculo().GetpConductor();
        TMsgPilotoGira _msgGira = new TMsgPilotoGira();
        // Only the angle is taken from the incoming message. It goes through CorrigeAngulo into a
        // fresh message, so a target outside the limits becomes a limit edge.
        CorrigeAngulo(pGira.angAngulo, ref _msgGira.angAngulo);

        bool _bEmpiezaGiroAqui;
        if (!m_GestorGirosTorreta.EstaGirando())
        {
            _bEmpiezaGiroAqui = true;
            // The second argument comes from HayQueGirarPorElSentidoMasCorto, which is false only
            // when a limit exists and the swept sector from the current angle to the target lies
            // inside the allowed sector.
            m_GestorGirosTorreta.Gira(
                    _msgGira,
                    HayQueGirarPorElSentidoMasCorto(m_GestorGirosTorreta.GetAnguloRel(), _msgGira.angAngulo));
        }
        else
        {
            // While a turn is running, the new target counts as a fresh start only if it flips the
            // turning direction. Otherwise the running turn just keeps the extra state set.
            bool _bSentidoOriginal = m_GestorGirosTorreta.IsGiroClockWise();
            m_GestorGirosTorreta.Gira(
                    _msgGira,
                    HayQueGirarPorElSentidoMasCorto(m_GestorGirosTorreta.GetAnguloRel(), _msgGira.angAngulo));
            _bEmpiezaGiroAqui = (_bSentidoOriginal != m_GestorGirosTorreta.IsGiroClockWise());
        }

        // A turn order cancels any fire order that was preparing or firing.
        m_EstadoDisparo = TEstadoDisparo.ST_VOID;
        m_EstadoGiro = TEstadoGiro.STG_GIRANDO;

        if (_bEmpiezaGiroAqui)
        {
            // The extra state is cleared and set again only if Gira left the turret moving. A
            // turret already in ST_PARADO keeps it cleared.
            m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
            if (CGestorGiros.TState.ST_PARADO != m_GestorGirosTorreta.GetEstado())
                m_GestorEstados.SetEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
            else
                m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);

            // The driver plays a turning animation in the new direction, except for the submarine
            // anti-aircraft type.
            if (m_TipoDisparo != TTipoDisparoCanion.TD_CANION_METRALLETA_ANTIAEREO_SUBMARINO)
            {
                bool _bEsSentidoHorario = m_GestorGirosTorreta.IsGiroClockWise();
                _pConductor.pBicho.Anim_QuitaSecLibre();
                _pConductor.pBicho.Anim_SetModoAvance(_bEsSentidoHorario ? TModoAvance.MA_GIRAR_SENTIDO_HORARIO : TModoAvance.MA_GIRAR_SENTIDO_ANTIHORARIO);
            }
        }
        else
        {
            m_GestorEstados.SetEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
        }
    }


    /// <summary>
    /// Stops the turret at once and clears both the fire and turn states. The driver animation is
    /// reset only when a driver bicho exists.
    /// </summary>
    void OnParaCanion()
    {
        TPasajero _pConductor = m_pBicho.GetHabitaculo().GetpConductor();

        m_EstadoDisparo = TEstadoDisparo.ST_VOID;
        m_EstadoGiro = TEstadoGiro.STG_VOID;

        m_GestorGirosTorreta.Para();
        m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);

        if (null != _pConductor && null != _pConductor.pBicho)
            _pConductor.pBicho.Anim_SetModoAvance(TModoAvance.MA_NINGUNO);
    }


    void OnDisparaPunto(TVector3 pPos)
    {
        TVector3 _posDisparo = new TVector3();
        TVector3 _vec3Direccion = new TVector3();
        TVector2 _vec2PosRefinada = pPos.IsValid() ? new TVector2(pPos.x, pPos.y) : TVector2.Zero;
        TAngulo _angDireccionInicial = new TAngulo(), _angDireccionFinal = new TAngulo();
        TMsgPilotoGira _msgGira = new TMsgPilotoGira();
        bool _bEmpiezaGiroAqui;

        TPasajero _pConductor = m_pBicho.GetHabitaculo().GetpConductor();
        TVector2 _v2Req = new TVector2(_vec2PosRefinada.x - m_pBicho.GetPos().x, _vec2PosRefinada.y - m_pBicho.GetPos().y);
        _angDireccionInicial.SetFromVector(_v2Req.x, _v2Req.y);

        // The order is dropped when there is no driver, the point is invalid, m_Info rejects the
        // facing, a shot is still in progress, or CompruebaQuePuedoDisparar refuses. A shot counts
        // as in progress while firing and either the SHOOT call is still pending or the animation
        // says the bullet has not arrived. Because || stops at the first true test, the driver
        // check runs before CompruebaQuePuedoDisparar dereferences the driver.
        if (
          !m_pBicho.GetHabitaculo().TieneConductor() ||
          !pPos.IsValid() ||
          !m_Info.EsPuntoEncaramientoValido(pPos) ||
          ((TEstadoDisparo.ST_DISPARANDO == m_EstadoDisparo) && (!m_bRealmenteSeHaDisparado || !m_pGestorAnimCanionEstatico.HaLlegadoLaBala())) ||
          !CompruebaQuePuedoDisparar(pPos)
        )
        {
            return;
        }

        // Any running fire animation is stopped before the turret is aimed at the new point.
        m_pGestorAnimCanionEstatico.DetenDisparo();

        // Direction = target − turret pivot − bicho position, then normalised, so the pivot is
        // used as an offset from the bicho. Bicho at (10,0,0), pivot (1,0,0) and target (21,5,0)
        // give (10,5,0) before normalising.
        GlobalMembers.SubVector(ref _posDisparo, pPos, m_Info.GetPosTorreta());
        GlobalMembers.SubVector(ref _posDisparo, _posDisparo, m_pBicho.GetPos());
        GlobalMembers.NormalizeVector(ref _posDisparo);
        _vec3Direccion = pPos;

        // Points inside the bicho's own 2D collision polygon are refused.
        // EstaDentroVolumenColision also returns true when it cannot test a polygon, which ends
        // the order here as well.
        if (EstaDentroVolumenColision(_vec3Direccion))
            return;

        _angDireccionFinal.SetFromVector(_posDisparo.x, _posDisparo.y);
        _msgGira.angAngulo.Set(_angDireccionFinal);
        // The raw target is kept. Run_Preparando_Disparo_Punto later replaces its height.
        m_vec3PosDisparo = _vec3Direccion;



        //	Si gira empieza en este mismo momento.
        if (!m_GestorGirosTorreta.EstaGirando() || TEstadoDisparo.ST_DISPARANDO == m_EstadoDisparo)
        {
            // Reached when the turret is idle or the previous shot is in ST_DISPARANDO, so the
            // turn starts from this order. A running turn otherwise counts as restarted only if
            // its direction flips, as in OnGiraCanion.
            _bEmpiezaGiroAqui = true;
            m_GestorGirosTorreta.Gira(
                    _msgGira,
                    HayQueGirarPorElSentidoMasCorto(m_GestorGirosTorreta.GetAnguloRel(), _msgGira.angAngulo));
        }
        else
        {
            bool _bSentidoOriginal = m_GestorGirosTorreta.IsGiroClockWise();
            m_GestorGirosTorreta.Gira(
                    _msgGira,
                    HayQueGirarPorElSentidoMasCorto(m_GestorGirosTorreta.GetAnguloRel(), _msgGira.angAngulo));
            _bEmpiezaGiroAqui = (_bSentidoOriginal != m_GestorGirosTorreta.IsGiroClockWise());
        }

        if (_bEmpiezaGiroAqui)
        {
            m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
            if (CGestorGiros.TState.ST_PARADO != m_GestorGirosTorreta.GetEstado())
                m_GestorEstados.SetEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
            else
                m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);

            if (m_TipoDisparo != TTipoDisparoCanion.TD_CANION_METRALLETA_ANTIAEREO_SUBMARINO)
            {
                bool _bEsSentidoHorario = m_GestorGirosTorreta.IsGiroClockWise();
                _pConductor.pBicho.Anim_QuitaSecLibre();
                _pConductor.pBicho.Anim_SetModoAvance(_bEsSentidoHorario ? TModoAvance.MA_GIRAR_SENTIDO_HORARIO : TModoAvance.MA_GIRAR_SENTIDO_ANTIHORARIO);
            }
        }

        // Every order that gets past the checks ends in the preparing state. The shot itself waits
        // in Run until the turret stops and the cooldown reaches 0.
        m_EstadoDisparo = TEstadoDisparo.ST_PREPARANDO_DISPARO;
        m_EstadoGiro = TEstadoGiro.STG_VOID;
    }
    /// <summary>
    /// Shows the passenger in the animation, passes it to the passenger manager with false, and
    /// blocks still reporting for m_uNumTicksSinCacheTrasEntrarPavo ticks.
    /// </summary>
    void OnPasajeroRecienEntrado(TMsgPasajeroAEntrar pPasajeroAEntrar)
    {
        if (m_pGestorAnimCanionEstatico != null)
            m_pGestorAnimCanionEstatico.AsomaPasajero(pPasajeroAEntrar.pPasajero);
        if (m_pGestorPasajeros != null)
            m_pGestorPasajeros.GestionPasajeroEntrando(pPasajeroAEntrar, false);
        m_uCntrSinCache = m_uNumTicksSinCacheTrasEntrarPavo;
    }
    void OnPasajeroRecienEntrado_PostInit(TMsgPasajeroAEntrar pPasajeroAEntrar)
    {
        if (m_pGestorAnimCanionEstatico != null)
            m_pGestorAnimCanionEstatico.AsomaPasajero(pPasajeroAEntrar.pPasajero);
        if (m_pGestorPasajeros != null)
            m_pGestorPasajeros.GestionPasajeroEntrando(pPasajeroAEntrar, false);
        m_uCntrSinCache = m_uNumTicksSinCacheTrasEntrarPavo;
    }
    /// <summary>
    /// Unlike the other two entry handlers, this one does not call AsomaPasajero and passes true to
    /// the passenger manager.
    /// </summary>
    void OnPasajeroRecienEntrado_PostCarga(TMsgPasajeroAEntrar pPasajeroAEntrar)
    {
        if (m_pGestorPasajeros != null)
            m_pGestorPasajeros.GestionPasajeroEntrando(pPasajeroAEntrar, true);
        m_uCntrSinCache = m_uNumTicksSinCacheTrasEntrarPavo;
    }
    void OnPasajeroRecienSalido(TInfoPasajeroRecienSalido pPasajeroASalir)
    {
        // Only a leaving driver cancels firing and stops the turret. m_EstadoGiro is left as it
        // is, and Run_Girando clears it once EstaGirando reports false.
        if (pPasajeroASalir.bEstabaConduciendo)
        {
            m_EstadoDisparo = TEstadoDisparo.ST_VOID;
            m_GestorGirosTorreta.Para();
            m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
            if (m_pGestorAnimCanionEstatico != null)
                m_pGestorAnimCanionEstatico.DetenDisparo();
        }
        if (m_pGestorAnimCanionEstatico != null)
            m_pGestorAnimCanionEstatico.EscondePasajero(pPasajeroASalir.pBicho, pPasajeroASalir.uAsientoQueOcupaba, true);
        if (m_pGestorPasajeros != null)
            m_pGestorPasajeros.GestionPasajeroSaliendo(pPasajeroASalir);
    }
    void OnEresImpactado(TMsgImpacto pImpacto)
    {
        // The impact is skipped only when the game is invulnerable, the bicho's bando is 0, and
        // either there is no habitaculo or it counts at least one ally. Any other combination
        // processes the impact.
        if (!Globals.g_pJuego.IsInvulnerable() || 0 != m_pBicho.GetTipoBando() || (m_pBicho.GetHabitaculo() != null && 0 == m_pBicho.GetHabitaculo().CalcNumAliados()))
        {
            m_pGestorImpactos.RecibeImpacto(pImpacto);
            // The m_bActivo test makes the explosion sequence run once. It ends by setting the
            // movement state to ST_INACTIVO, which the inactive branch of Run waits for before
            // removing the bicho.
            if (m_bActivo && m_pGestorImpactos.HayExplosion())
            {
                m_bActivo = false;
                m_pBicho.GetHabitaculo().InformaExplosion();
                m_pBicho.GetEncuesta().MeHeMuerto();
                m_pBicho.GetFlags().Set(1u);
                // The event is launched only when EVENTO_AL_REVENTAR gave a non-zero id.
                if (m_uEventoAlReventar != 0)
                    Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEventoAlReventar);
                m_pGestorAnimCanionEstatico.InformaExplosionado();
                m_bActivo = false;
                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_INACTIVO);
            }
        }
    }



    void Run_Preparando_Disparo_Punto()
    {
        TPasajero _pConductor = m_pBicho.GetHabitaculo().GetpConductor();

        // The turning flag is cleared as soon as the turret stops, even if firing must still wait
        // for the cooldown or the animation.
        if (CGestorGiros.TState.ST_PARADO == m_GestorGirosTorreta.GetEstado())
            m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);

        if (
          CGestorGiros.TState.ST_PARADO == m_GestorGirosTorreta.GetEstado() &&
          !m_pGestorAnimCanionEstatico.EstaDisparando() &&
          0 == m_iCounterEsperaDisparo
        )
        {
            // The sector nearest the target is looked up from the bicho's sector. If none is
            // found, the state stays preparing and the lookup is retried on the next tick.
            TSector _pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), m_vec3PosDisparo, m_pBicho.GetSector());
            if (_pSector != null)
            {
                // The target height is replaced by the ground height of that sector at the
                // target's x and y.
                m_vec3PosDisparo.z = _pSector.GetAltura(m_vec3PosDisparo.x, m_vec3PosDisparo.y);
                if (_pConductor != null && null != _pConductor.pBicho)
                {
                    _pConductor.pBicho.Anim_SetModoAvance(TModoAvance.MA_NINGUNO);
                    if (m_TipoDisparo == TTipoDisparoCanion.TD_CANION_METRALLETA)
                    {
                        const uint bypassError = 440;
                        _pConductor.pBicho.Anim_SetSecLibre(bypassError, -1.0f, 1.0f);
                    }
                }
                // The cooldown is reloaded here and then counted down at the end of Run.
                m_iCounterEsperaDisparo = m_iNumTicksNuevoDisparo;
                m_pGestorAnimCanionEstatico.HazDisparo(m_vec3PosDisparo, _pSector, m_TipoDisparo);
                m_EstadoDisparo = TEstadoDisparo.ST_DISPARANDO;
                // The flag is reset so Run_Disparando_Punto issues the SHOOT call once, when the
                // animation reports the shot.
                m_bRealmenteSeHaDisparado = false;
            }
        }
    }
    void Run_Disparando_Punto()
    {
        TPasajero _pConductor = m_pBicho.GetHabitaculo().GetpConductor();
        CBicho _pBichoConductor = (_pConductor != null) ? _pConductor.pBicho : null;

        // The SHOOT call is made once per shot: only with a driver bicho present, only before the
        // flag is set, and only after the animation reports that the shot has left.
        if (null != _pBichoConductor && !m_bRealmenteSeHaDisparado && m_pGestorAnimCanionEstatico.SeHaDisparadoYa())
        {
            m_bRealmenteSeHaDisparado = true;

            // A driver whose initial bando is 0 uses the plain SHOOT calls. Any other bando uses
            // the _NoSndLog variants with a 0 argument. The range always comes from the driver's
            // aliado id.
            if (0 == _pBichoConductor.GetTipoBandoInicial())
            {
                switch (m_TipoDisparo)
                {
                    case TTipoDisparoCanion.TD_CANION_PESADO:
                        SHOOT.Aliado_DisparaCanionEstaticoPos(m_pBicho, m_vec3PosDisparo, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(_pBichoConductor)), 1, 1.0f);
                        break;
                    case TTipoDisparoCanion.TD_CANION_LIGERO:
                        SHOOT.Aliado_DisparaCanionEstaticoLigeroPos(m_pBicho, m_vec3PosDisparo, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(_pBichoConductor)), 1, 1.0f);
                        break;
                    case TTipoDisparoCanion.TD_CANION_METRALLETA:
                        SHOOT.Aliado_DisparaCanionEstaticoMetralletaPos(m_pBicho, m_vec3PosDisparo, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(_pBichoConductor)), 1, 1.0f);
                        break;
                    case TTipoDisparoCanion.TD_CANION_ANTIAEREO:
                        SHOOT.Aliado_DisparaCanionEstaticoAntiaereoPos(m_pBicho, m_vec3PosDisparo, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(_pBichoConductor)), 0, 1.0f);
                        break;
                    case TTipoDisparoCanion.TD_CANION_METRALLETA_ANTIAEREO_SUBMARINO:
                        SHOOT.Aliado_DisparaAmetralladoraEstaticaAntiaereoPos(m_pBicho, m_vec3PosDisparo, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(_pBichoConductor)), 0, 1.0f);
                        break;
                }
            }
            else
            {
                const uint sinSound = 0;
                switch (m_TipoDisparo)
                {
                    case TTipoDisparoCanion.TD_CANION_PESADO:
                        SHOOT.Aliado_DisparaCanionEstaticoPos_NoSndLog(m_pBicho, m_vec3PosDisparo, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(_pBichoConductor)), sinSound, 1.0f);
                        break;
                    case TTipoDisparoCanion.TD_CANION_LIGERO:
                        SHOOT.Aliado_DisparaCanionEstaticoLigeroPos_NoSndLog(m_pBicho, m_vec3PosDisparo, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(_pBichoConductor)), sinSound, 1.0f);
                        break;
                    case TTipoDisparoCanion.TD_CANION_METRALLETA:
                        SHOOT.Aliado_DisparaCanionEstaticoMetralletaPos_NoSndLog(m_pBicho, m_vec3PosDisparo, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(_pBichoConductor)), sinSound, 1.0f);
                        break;
                    case TTipoDisparoCanion.TD_CANION_ANTIAEREO:
                        SHOOT.Aliado_DisparaCanionEstaticoAntiaereoPos_NoSndLog(m_pBicho, m_vec3PosDisparo, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(_pBichoConductor)), sinSound, 1.0f);
                        break;
                    case TTipoDisparoCanion.TD_CANION_METRALLETA_ANTIAEREO_SUBMARINO:
                        SHOOT.Aliado_DisparaAmetralladoraEstaticaAntiaereoPos_NoSndLog(m_pBicho, m_vec3PosDisparo, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(_pBichoConductor)), sinSound, 1.0f);
                        break;
                }
            }
        }
        // When the fire animation ends, the state returns to ST_VOID and the driver goes back to
        // its seat's inside sequence.
        if (!m_pGestorAnimCanionEstatico.EstaDisparando())
        {
            m_EstadoDisparo = TEstadoDisparo.ST_VOID;
            if (null != _pConductor && null != _pBichoConductor)
                _pBichoConductor.Anim_SetSecLibre(_pConductor.pAsiento.uNumSecDentro, -1.0f, 1.0f);
        }
    }
    void Run_Girando()
    {
        TPasajero _pConductor = m_pBicho.GetHabitaculo().GetpConductor();

        // Waits for the turret manager to finish, then resets both states, the turning flag and
        // the driver's turn animation.
        if (!m_GestorGirosTorreta.EstaGirando())
        {
            m_EstadoDisparo = TEstadoDisparo.ST_VOID;
            m_EstadoGiro = TEstadoGiro.STG_VOID;
            m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
            if (null != _pConductor && null != _pConductor.pBicho)
                _pConductor.pBicho.Anim_SetModoAvance(TModoAvance.MA_NINGUNO);
        }
    }
    /// <summary>
    /// Returns 1 when GESTOR_ANIMACIONES is missing. Otherwise the result of the new manager's Init
    /// is returned.
    /// </summary>
    int InitGestorAnimCanionEstatico(CMsb pMsb)
    {
        int _iTodoEnOrden = 1;

        CMsb _pMsbGestorAnims = pMsb.FindKey("GESTOR_ANIMACIONES");
        if (null != _pMsbGestorAnims)
        {
            m_pGestorAnimCanionEstatico = new CGestorAnimCanionEstatico();
            if (null != m_pGestorAnimCanionEstatico)
                _iTodoEnOrden = m_pGestorAnimCanionEstatico.Init(_pMsbGestorAnims);
        }

        return _iTodoEnOrden;
    }
    /// <summary>
    /// Returns 1 when GESTOR_PASAJEROS is missing. Otherwise the result of the new manager's Init
    /// is returned.
    /// </summary>
    int InitGestorPasajeros(CMsb pMsb)
    {
        int _iTodoEnOrden = 1;

        CMsb _pMsbGestorPasajeros = pMsb.FindKey("GESTOR_PASAJEROS");
        if (null != _pMsbGestorPasajeros)
        {
            m_pGestorPasajeros = new CGestorPasajerosVehiculo();
            if (null != m_pGestorPasajeros)
                _iTodoEnOrden = m_pGestorPasajeros.Init(_pMsbGestorPasajeros);
        }

        return _iTodoEnOrden;
    }
    /// <summary>
    /// Returns 1 when GESTOR_ESTADOS is missing. The state manager itself is embedded and only
    /// initialised here.
    /// </summary>
    int InitGestorEstados(CMsb pMsb)
    {
        int _iTodoEnOrden = 1;

        CMsb _pMsbGestEst = pMsb.FindKey("GESTOR_ESTADOS");
        if (null != _pMsbGestEst)
            _iTodoEnOrden = m_GestorEstados.Init(_pMsbGestEst);

        return _iTodoEnOrden;
    }
    /// <summary>
    /// Matches TIPO_EXACTO without regard to case against five names. Each name sets both the fire
    /// type and the vehicle type in m_Info.
    /// </summary>
    int InitTipoExacto(CMsb pMsb)
    {
        int _iTodoEnOrden = 1;

        if (pMsb != null)
        {
            string _sTipoExacto = pMsb.FindKeyedStr("TIPO_EXACTO", "");
            if (Base.EqualStringNoCase(_sTipoExacto, "CANION_PESADO"))
            {
                m_TipoDisparo = TTipoDisparoCanion.TD_CANION_PESADO;
                m_Info.SetTipoVehiculo(TTipoVehiculo.TV_CANION_ESTATICO);
            }
            else if (Base.EqualStringNoCase(_sTipoExacto, "CANION_LIGERO"))
            {
                m_TipoDisparo = TTipoDisparoCanion.TD_CANION_LIGERO;
                m_Info.SetTipoVehiculo(TTipoVehiculo.TV_CANION_ESTATICO_LIGERO);
            }
            else if (Base.EqualStringNoCase(_sTipoExacto, "CANION_METRALLETA"))
            {
                m_TipoDisparo = TTipoDisparoCanion.TD_CANION_METRALLETA;
                m_Info.SetTipoVehiculo(TTipoVehiculo.TV_AMETRALLADORA_ESTATICA);
            }
            else if (Base.EqualStringNoCase(_sTipoExacto, "CANION_ANTIAEREO"))
            {
                m_TipoDisparo = TTipoDisparoCanion.TD_CANION_ANTIAEREO;
                m_Info.SetTipoVehiculo(TTipoVehiculo.TV_CANION_ESTATICO_ANTIAEREO);
            }
            else if (Base.EqualStringNoCase(_sTipoExacto, "CANION_ANTIAEREO_SUBMARINO"))
            {
                m_TipoDisparo = TTipoDisparoCanion.TD_CANION_METRALLETA_ANTIAEREO_SUBMARINO;
                m_Info.SetTipoVehiculo(TTipoVehiculo.TV_CANION_ESTATICO_ANTIAEREO_SUBMARINO);
            }
            _iTodoEnOrden = 0;
        }

        return _iTodoEnOrden;
    }
    /// <summary>
    /// A still request is made only when the bicho angle did not change since the last call, no
    /// animator transition is running (or there is no animator), and the animation, passenger and
    /// state managers all report Quieto.
    /// </summary>
    void ActualizaInfoCache()
    {
        bool _bOrdenParadaCache = false;

        int _iNumPasajeros = 0;
        if (m_pBicho.GetHabitaculo() != null)
            _iNumPasajeros = (int)m_pBicho.GetHabitaculo().GetNumPasajeros();

        if (m_angUltimoAngulo.EsIgual(m_pBicho.GetAngulo()))
        {
            if (null == m_pBicho.GetAnimador() || !m_pBicho.GetAnimador().Anim_HayTransicionEnCurso())
                _bOrdenParadaCache = true;
        }
        // The angle is stored on every call, so the next comparison covers exactly one tick.
        m_angUltimoAngulo.Set(m_pBicho.GetAngulo());

        _bOrdenParadaCache = _bOrdenParadaCache && m_pGestorAnimCanionEstatico.Quieto() &&
          m_pGestorPasajeros.Quieto() && m_GestorEstados.Quieto();

        PonQuieto(_bOrdenParadaCache);
    }
    /// <summary>
    /// Delays the start of a still state while letting its end through at once. A false input is
    /// reported immediately and cancels any wait. A true input after a moving tick starts the
    /// countdown described at CACHE_TICKS_RETARDO_ACTIVACION.
    /// </summary>
    void PonQuieto(bool bQuieto)
    {
        bool _bDecirLoQueQuieroDecir = bQuieto;

        if (m_bEsperandoActivacionCache)
        {
            if (!_bDecirLoQueQuieroDecir)
                m_bEsperandoActivacionCache = false;
            else if (m_uCacheTicksRetardoActivacion-- > 0)
                _bDecirLoQueQuieroDecir = false;
            else
                m_bEsperandoActivacionCache = false;
        }
        else if (_bDecirLoQueQuieroDecir && !m_bUltimoEstadoCache)
        {
            m_bEsperandoActivacionCache = true;
            m_uCacheTicksRetardoActivacion = CACHE_TICKS_RETARDO_ACTIVACION;
            _bDecirLoQueQuieroDecir = false;
        }

        // The entry counter is decremented before it is tested. Loaded with 4, it reaches 3, 2 and
        // 1 on the next three calls, which block a still report, and 0 on the fourth call, which
        // allows it.
        if (0 != m_uCntrSinCache)
            m_uCntrSinCache--;
        if (_bDecirLoQueQuieroDecir && 0 != m_uCntrSinCache)
            _bDecirLoQueQuieroDecir = false;

        m_pBicho.Anim_Quieto(_bDecirLoQueQuieroDecir);
        // The reported value, not the request, is kept. A still report is therefore followed by
        // further still reports without another wait.
        m_bUltimoEstadoCache = _bDecirLoQueQuieroDecir;
    }
    /// <summary>
    /// Returns true by default. Only a polygonal collision volume whose shape is not TPG_OCAEDRO is
    /// tested: the point's x and y are checked against the polygon placed at the bicho's position
    /// and angle.
    /// </summary>
    bool EstaDentroVolumenColision(TVector3 pPos)
    {
        bool _bEstaDentro = true;
        CVolColisionPoligonal _pColPoli = ((m_pBicho != null) ? m_pBicho.GetVolColision() : null) as CVolColisionPoligonal;
        if (IsOk() && m_pBicho != null && _pColPoli != null && _pColPoli.GetFormaVolumen() != CVolColision.FormaVolumen.TPG_OCAEDRO)
        {
            TVector2 _v2Pos = new TVector2(pPos.x, pPos.y);
            _bEstaDentro = _pColPoli.GetPolyMundo(m_pBicho.GetPos(), m_pBicho.GetAngulo()).IsInside(_v2Pos);
        }
        return _bEstaDentro;
    }



    //!  Determina si un giro desde AnguloRel al ángulo indicado hace que por el sentido más corto el cañón pueda exceder sus ángulos máximos de giro.
    bool HayQueGirarPorElSentidoMasCorto(TAngulo aSrc, TAngulo aDest)
    {
        // Returns true with no angular limit or when no valid sector can be built. Otherwise it
        // builds the sector from aSrc to aDest, or the reverse if that fails, and returns false
        // exactly when that sector is REL_CONTENIDO within the allowed sector.
        bool _bSentidoMasCorto = true;
        CSectorAngular _angSubSectorFuturo = new CSectorAngular();

        if (m_Info.TieneLimiteAngular())
        {
            //			Comprobar si el cañon podria coger el camino fuera del sector pasando por el borde máximo del sector.
            if (!_angSubSectorFuturo.SetAngulos(m_pBicho.GetpPos(), aSrc, aDest, true))
                _angSubSectorFuturo.SetAngulos(m_pBicho.GetpPos(), aDest, aSrc, true);
            if (_angSubSectorFuturo.IsOk())
                _bSentidoMasCorto = (CSectorAngular.TRelacion.REL_CONTENIDO != _angSubSectorFuturo.GetRelacionSector(m_Info.GetSectorAngular(), null));
        }

        return _bSentidoMasCorto;
    }
    /// <summary>
    /// An invalid point always gives false. A driver whose initial bando is 1 can always fire.
    /// Otherwise the cannon types run a SHOOT range test, and both anti-aircraft types always pass.
    /// </summary>
    bool CompruebaQuePuedoDisparar(TVector3 pPos)
    {
        bool _bPuedeDisparar = false;
        uint _uEbldSndLog = 0;

        CBicho _pBichoConductor = m_pBicho.GetHabitaculo().GetpConductor().pBicho;
        if (pPos.IsValid())
        {
            _uEbldSndLog |= 2u;
            if (1 == _pBichoConductor.GetTipoBandoInicial())
            {
                _bPuedeDisparar = true;
            }
            else
            {
                switch (m_TipoDisparo)
                {
                    case TTipoDisparoCanion.TD_CANION_PESADO:
                        _bPuedeDisparar = SHOOT.Aliado_TestDisparaCanionEstaticoPos(m_pBicho, pPos, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(_pBichoConductor)), _uEbldSndLog, 1.0f);
                        break;
                    case TTipoDisparoCanion.TD_CANION_LIGERO:
                        _bPuedeDisparar = SHOOT.Aliado_TestDisparaCanionEstaticoLigeroPos(m_pBicho, pPos, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(_pBichoConductor)), _uEbldSndLog, 1.0f);
                        break;
                    case TTipoDisparoCanion.TD_CANION_METRALLETA:
                        _bPuedeDisparar = SHOOT.Aliado_TestDisparaCanionEstaticoMetralletaPos(m_pBicho, pPos, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(_pBichoConductor)), _uEbldSndLog, 1.0f);
                        break;
                    case TTipoDisparoCanion.TD_CANION_ANTIAEREO:
                        _bPuedeDisparar = true;
                        break;
                    case TTipoDisparoCanion.TD_CANION_METRALLETA_ANTIAEREO_SUBMARINO:
                        _bPuedeDisparar = true;
                        break;
                }
            }
        }
        return _bPuedeDisparar;
    }
    /// <summary>
    /// The range comes from the driver's aliado id for the cannon and machine-gun types. Both
    /// anti-aircraft types return float.MaxValue, so they have no range limit.
    /// </summary>
    float CalcDistMaxDisparo()
    {
        float _fDistMaxDisparo = 0.0f;

        CBicho _pBichoConductor = m_pBicho.GetHabitaculo().GetpConductor().pBicho;
        switch (m_TipoDisparo)
        {
            case TTipoDisparoCanion.TD_CANION_PESADO:
                _fDistMaxDisparo = SHOOT.Aliado_GetAlcanceCanionEstatico(AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(_pBichoConductor)));
                break;
            case TTipoDisparoCanion.TD_CANION_LIGERO:
                _fDistMaxDisparo = SHOOT.Aliado_GetAlcanceCanionEstaticoLigero(AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(_pBichoConductor)));
                break;
            case TTipoDisparoCanion.TD_CANION_METRALLETA:
                _fDistMaxDisparo = SHOOT.Aliado_GetAlcanceCanionEstaticoMetralleta(AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(_pBichoConductor)));
                break;
            case TTipoDisparoCanion.TD_CANION_ANTIAEREO:
                _fDistMaxDisparo = float.MaxValue;
                break;
            case TTipoDisparoCanion.TD_CANION_METRALLETA_ANTIAEREO_SUBMARINO:
                _fDistMaxDisparo = float.MaxValue;
                break;
        }
        return _fDistMaxDisparo;
    }
    /// <summary>
    /// Clamps a requested angle into the allowed sector, writes it to pAnguloCorregido and returns
    /// how the angle relates to the sector. With no limit the angle passes through as
    /// REL_CONTENIDO.
    /// </summary>
    CSectorAngular.TRelacion CorrigeAngulo(TAngulo aAngulo, ref TAngulo pAnguloCorregido)
    {
        CSectorAngular.TRelacion _eRelAng = CSectorAngular.TRelacion.REL_ERROR;

        TAngulo _angAux, _angAuy;
        _angAux = new TAngulo();
        _angAuy = new TAngulo();

        if (m_Info.TieneLimiteAngular())
        {
            _eRelAng = m_Info.GetSectorAngular().GetRelacionAngulo(aAngulo);
            if (m_Info.LimiteAngularMasQue180())
            {
                // For a sector wider than 180 degrees, relations whose numeric value is 2 or less
                // are accepted unchanged as REL_CONTENIDO. A REL_CONTENIDO result is instead moved
                // to the nearer edge, and any other relation leaves pAnguloCorregido untouched.
                if ((uint)_eRelAng <= 2u)
                {
                    pAnguloCorregido.Set(aAngulo);
                    _eRelAng = CSectorAngular.TRelacion.REL_CONTENIDO;
                }
                else if (_eRelAng == CSectorAngular.TRelacion.REL_CONTENIDO)
                {
                    _angAux.CopyFrom(aAngulo.GetDistancia(m_Info.GetSectorAngular().GetAngDer()));
                    _angAuy.CopyFrom(aAngulo.GetDistancia(m_Info.GetSectorAngular().GetAngIz()));
                    if (_angAux.EsMayorQue(_angAuy))
                    {
                        // Being farther from the right limit snaps the angle to the left limit,
                        // reported as REL_DERECHA. The other case snaps to the right limit,
                        // reported as REL_IZQUIERDA.
                        _eRelAng = CSectorAngular.TRelacion.REL_DERECHA;
                        pAnguloCorregido.Set(m_Info.GetSectorAngular().GetAngIz());
                    }
                    else
                    {
                        _eRelAng = CSectorAngular.TRelacion.REL_IZQUIERDA;
                        pAnguloCorregido.Set(m_Info.GetSectorAngular().GetAngDer());
                    }
                }
            }
            else
            {
                // For a sector of 180 degrees or less, left goes to the left limit, right to the
                // right limit, and contained passes through. An error relation snaps to the nearer
                // edge, and a tie goes to the right limit.
                switch (_eRelAng)
                {
                    case CSectorAngular.TRelacion.REL_IZQUIERDA:
                        pAnguloCorregido.Set(m_Info.GetSectorAngular().GetAngIz());
                        break;
                    case CSectorAngular.TRelacion.REL_DERECHA:
                        pAnguloCorregido.Set(m_Info.GetSectorAngular().GetAngDer());
                        break;
                    case CSectorAngular.TRelacion.REL_CONTENIDO:
                        pAnguloCorregido.Set(aAngulo);
                        break;
                    case CSectorAngular.TRelacion.REL_ERROR:
                        _angAuy.CopyFrom(aAngulo.GetDistancia(m_Info.GetSectorAngular().GetAngIz()));
                        _angAux.CopyFrom(aAngulo.GetDistancia(m_Info.GetSectorAngular().GetAngDer()));
                        if (_angAuy.EsMenorQue(_angAux))
                            pAnguloCorregido.Set(m_Info.GetSectorAngular().GetAngIz());
                        else
                            pAnguloCorregido.Set(m_Info.GetSectorAngular().GetAngDer());
                        break;
                }
            }
        }
        else
        {
            pAnguloCorregido.Set(aAngulo);
            _eRelAng = CSectorAngular.TRelacion.REL_CONTENIDO;
        }
        return (_eRelAng);
    }


    /// <summary>
    /// Saves the animation and passenger managers as instances, then the impact manager's own data.
    /// On load, the cross-links that Init and Attach set up are not in the save, so they are
    /// rebuilt here before the impact data is read.
    /// </summary>
    int MiSav(ISavRW _pRW)
    {
        _pRW.savSerialiseInstance<CGestorAnimCanionEstatico>(ref m_pGestorAnimCanionEstatico);
        _pRW.savSerialiseInstance<CGestorPasajerosVehiculo>(ref m_pGestorPasajeros);

        if (_pRW.IsReading())
        {
            // m_TipoGestor was already read in Serialise. It selects which impact manager class is
            // created, and that class then reads its own data.
            switch (m_TipoGestor)
            {
                case CGestorImpactosBase.TTipoGestor.TG_ENERGIA: m_pGestorImpactos = new CGestorImpactosEnergia(); break;
                case CGestorImpactosBase.TTipoGestor.TG_EXACTO: m_pGestorImpactos = new CGestorImpactosExacto(); break;
            }

            m_pGestorAnimCanionEstatico.AssignGestorGirosTorreta(m_GestorGirosTorreta);
            m_pGestorPasajeros.AssignGestorEstadosVehiculo(m_GestorEstados);
            m_pGestorPasajeros.AssignGestorAnimCanionEstatico(m_pGestorAnimCanionEstatico);
            m_Info.SetGestorGirosTorreta(m_GestorGirosTorreta);
            m_Info.SetPadre(m_pBicho);
            m_pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO, m_Info);
        }

        if (null != m_pGestorImpactos)
            m_pGestorImpactos.Serialise(_pRW);

        return (0);
    }





    #region Progreso
    /// <summary>
    /// On load, everything is reset first and base data is read before this component's fields.
    /// Each savType call writes the current value or returns the stored one, so the order of these
    /// calls is the save layout, and changing it makes older saves unreadable.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            // Enum states are stored as one byte each.
            m_EstadoDisparo = (TEstadoDisparo)_pRW.savType((byte)m_EstadoDisparo);
            m_EstadoGiro = (TEstadoGiro)_pRW.savType((byte)m_EstadoGiro);
            m_TipoDisparo = (TTipoDisparoCanion)_pRW.savType((byte)m_TipoDisparo);

            m_bActivo = _pRW.savType(m_bActivo);
            m_bEsperandoActivacionCache = _pRW.savType(m_bEsperandoActivacionCache);
            m_uCacheTicksRetardoActivacion = _pRW.savType(m_uCacheTicksRetardoActivacion);
            m_bUltimoEstadoCache = _pRW.savType(m_bUltimoEstadoCache);
            m_iNumTicksNuevoDisparo = _pRW.savType(m_iNumTicksNuevoDisparo);
            m_iCounterEsperaDisparo = _pRW.savType(m_iCounterEsperaDisparo);
            m_uEventoAlReventar = _pRW.savType(m_uEventoAlReventar);
            m_vec3PosDisparo = _pRW.savType(m_vec3PosDisparo);
            // The three states appear a second time in the layout. On load, the values read here
            // overwrite those read above.
            m_EstadoDisparo = (TEstadoDisparo)_pRW.savType((byte)m_EstadoDisparo);
            m_EstadoGiro = (TEstadoGiro)_pRW.savType((byte)m_EstadoGiro);
            m_TipoDisparo = (TTipoDisparoCanion)_pRW.savType((byte)m_TipoDisparo);
            m_bRealmenteSeHaDisparado = _pRW.savType(m_bRealmenteSeHaDisparado);
            m_Info.Serialise(_pRW);
            m_angUltimoAngulo = _pRW.savType(m_angUltimoAngulo);
            // Must come before MiSav, which uses it to choose the impact manager class to create.
            m_TipoGestor = (CGestorImpactosBase.TTipoGestor)_pRW.savType((byte)m_TipoGestor);


            m_GestorEstados.Serialise(_pRW);
            m_GestorGirosTorreta.Serialise(_pRW);
            m_bEnListas = _pRW.savType(m_bEnListas);
            m_bQuitaDeEjecutablesSiguienteRun = _pRW.savType(m_bQuitaDeEjecutablesSiguienteRun);
            m_uNumTicksSinCacheTrasEntrarPavo = _pRW.savType(m_uNumTicksSinCacheTrasEntrarPavo);
            m_uCntrSinCache = _pRW.savType(m_uCntrSinCache);

            // MiSav runs last, after m_TipoGestor and the embedded managers have been handled.
            MiSav(_pRW);
        }

        return (0);
    }
    #endregion
}
