/*
 * Drives a patrol vehicle entity. Init reads configuration keys from a CMsb tree and builds the
 * turret rotation, impact, animation, passenger and state managers, and Attach then binds them all
 * to the entity. RecibeMensaje turns pilot, passenger and impact messages into motor orders, state
 * changes and a small shot state machine, which Run_Activo advances once per tick. When the impact
 * manager reports an explosion, the component goes inactive. Run_Inactivo then plays the
 * explosion, takes the wreck off the world lists and finally removes it from execution. Every Run
 * also decides whether the entity is still enough to freeze its animation, and Serialise saves all
 * fields and rebuilds the links between managers on load.
 */
using System;
using TMPro;
using static CGestorImpactosBase;
using UnityEngine;

public class CComporPatrullera : CCompor {
    /// <summary>
    /// Shot states. OnDisparaPunto moves ST_VOID to ST_PREPARANDO_DISPARO.
    /// Run_Preparando_Disparo_Punto moves it on to ST_DISPARANDO, or back to ST_VOID.
    /// Run_Disparando_Punto returns it to ST_VOID once the animation manager stops shooting. Turret
    /// orders and aborts reset it to ST_VOID from any state.
    /// </summary>
    private enum TEstadoDisparo : int {
        ST_VOID,
        ST_PREPARANDO_DISPARO,
        ST_DISPARANDO
    };
    /// <summary>
    /// Ticks that PonQuieto keeps the animation running after the entity first looks still. With 6,
    /// the first still tick and the next six report "not still", and the freeze starts on the
    /// eighth consecutive still tick.
    /// </summary>
    private const int CACHE_TICKS_RETARDO_ACTIVACION = 6;
    /// <summary>
    /// Multiplier applied to motor speed in RunParticulas when the relative frame speed for the
    /// hose particles is derived.
    /// </summary>
    private const float UMBRAL_VELOCIDAD_PARTICULAS = 1.2f;
    /// <summary>
    /// Angular speed in degrees per tick above which RunParticulas treats the vehicle as turning
    /// and emits particles, even when it has no linear speed.
    /// </summary>
    private const float UMBRAL_VELANGULAR_PARTICULAS = 2.0f;

    /// <summary>
    /// Created through RailPathManager in Init, run at the start of every Run, and destroyed
    /// through RailPathManager in LiberaVars. Movement and stop orders go to it instead of the
    /// motor when m_bGestionRailes is set.
    /// </summary>
    private CRailPathTool m_pRailPathTool = null;
    /// <summary>
    /// Turret rotation manager. Init hands it to m_Info, Attach hands it to the animation manager,
    /// and MiSav re-links it to both after a load, so all three share one instance.
    /// </summary>
    private CGestorGiros m_pGestorGirosTorreta = null;
    private TVector3 m_vec3PosTorreta = new TVector3();
    private TVector3 m_vec3PosDisparo = new TVector3();
    private CComporPatrullera.TEstadoDisparo m_EstadoDisparo = CComporPatrullera.TEstadoDisparo.ST_VOID;
    private float m_fUmbralDisparo = 0.0f;
    private float m_fVelNormal = 0.0f;
    private float m_fVelRapida = 0.0f;
    private float m_fVelSuperRapida = 0.0f;
    private TAngulo m_angVelGiro = new TAngulo();
    private TTipoVelVeh m_TipoVel = TTipoVelVeh.VEL_NORMAL;
    /// <summary>
    /// Vehicle position and heading captured when a shot is ordered. Run_Preparando_Disparo_Punto
    /// fires only if the current pose still equals these exactly.
    /// </summary>
    private TVector3 m_vec3PosAlDisparar = new TVector3();
    private TAngulo m_angAnguloAlDisparar = new TAngulo();
    /// <summary>
    /// Kind of impact manager created by Init. It is saved so that MiSav can recreate the same
    /// subclass when loading.
    /// </summary>
    private CGestorImpactosBase.TTipoGestor m_TipoGestor = CGestorImpactosBase.TTipoGestor.TG_VOID;
    private CGestorImpactosBase m_pGestorImpactos = null;
    /// <summary>
    /// Driving direction for which the driver's animation was last chosen, with true meaning
    /// reverse. MeQuieroMover compares it with the motor's desired speed each tick to detect a
    /// change of direction.
    /// </summary>
    private bool m_bUltimaDireccionRetroceso = false;
    private CGestorAnimPatrullera m_pGestorAnimVehiculo = null;
    /// <summary>
    /// Position, heading and turret angle seen on the previous tick. ActualizaInfoCache compares
    /// against them and then overwrites them on every tick.
    /// </summary>
    private TVector3 m_vec3UltimaPos = new TVector3();
    private TAngulo m_angUltimoAngulo = new TAngulo();
    private TAngulo m_angUltimoAnguloTorreta = new TAngulo();
    private bool m_bEsperandoBalaLlegar = false;
    private CGestorEstadosVehiculo m_GestorEstados = new CGestorEstadosVehiculo();
    private int m_iCounter = 0;                             //Para el control del tiempo de estado
    /// <summary>
    /// Ticks left before OnDisparaPunto accepts another shot order. It is loaded from
    /// TICKS_NUEVO_DISPARO when an order is accepted, and Run_Activo decrements it once per tick,
    /// stopping at 0.
    /// </summary>
    private int m_iCounterEsperaDisparo = 0;
    private int m_iNumTicksPeticionCambioMarchaLargaACorta = 0;
    private bool m_bEstoyEsperandoEstadoEspecial = false;   //Indica si toy esperando en un estado concreto (p.e. disparando o parado del todo)
    private bool m_bEstadoEspecialMoviendose = false;       //Indica el estado al que debo pasar cuando salga del estado especial en el que esté (p.e. moviendose o corriendo)
    private int m_iNumTicksNuevoDisparo = 0;
    private bool m_bAutoCentradoTorreta = false;
    private uint m_uNumTicksTorretaInactiva = 0;            //Cuenta los ticks que la torreta lleva sin girar
    /// <summary>
    /// Set only when Init fully succeeds and cleared on explosion. It selects Run_Activo or
    /// Run_Inactivo and gates every message in RecibeMensaje.
    /// </summary>
    private bool m_bActivo = false;
    private TInfoVehiculo m_Info = new TInfoVehiculo();
    private float m_fMinDistDisparoCanion = 0.0f;           //Deteccion
    private float m_fMaxAngInclinacionCanion = 0.0f;        //Deteccion
    private TEstadoMovVehiculo m_EstadoAlPausar;
    private bool m_bOldMoviHaciaAtras = false;
    private bool m_bGestionRailes = false;                  //Control rail
    private bool m_bArrancarInicialmente = false;
    /// <summary>
    /// Delay state for PonQuieto: whether a freeze is pending, the ticks left, and whether the last
    /// tick actually froze the animation.
    /// </summary>
    private bool m_bEsperandoActivacionCache = false;
    private uint m_uCacheTicksRetardoActivacion = 0;
    private bool m_bUltimoEstadoCache = false;
    /// <summary>
    /// Read from ESTROPEADO. A broken vehicle refuses to start and ignores goto, stop, turret, shot
    /// and report orders.
    /// </summary>
    private bool m_bEstropeado = false;
    /// <summary>
    /// Set by a successful Attach. Run_Inactivo clears it after taking the wreck off the lists, so
    /// that removal and the switch to neutral side happen once.
    /// </summary>
    private bool m_bEnListas = false;
    /// <summary>
    /// Set by Run_Inactivo when the wreck is done. The following Run freezes the animation and
    /// removes the entity from every list.
    /// </summary>
    private bool m_bQuitaDeEjecutablesSiguienteRun = false;
    private CGestorParticulas m_pParticulas = null;
    /// <summary>
    /// Hose particle offsets in vehicle-local coordinates. ActivaParticulas and RunParticulas
    /// rotate them by the vehicle heading and add the vehicle position.
    /// </summary>
    private TVector3[] m_aOffsetsManguerasL = null;
    private TVector3[] m_aOffsetsManguerasR = null;
    private int m_nManguerasL = 0;
    private int m_nManguerasR = 0;
    private CGestorPasajerosVehiculo m_pGestorPasajerosVehiculo = null;

    public CComporPatrullera()
    {
    }
    //+-----------------------------------------------------------------------------
    //| Init
    //+-----------------------------------------------------------------------------
    public override int Init(CMsb pMsb) {
        // Releases and resets everything first, so a repeated Init starts from default values
        // rather than from a previous configuration.
        End();
        BorraVars();

        // Stays 1 until the impact manager initialises. Any earlier missing key or failing
        // sub-step leaves Init returning 1; after that point, sub-manager return codes are passed
        // through unchanged.
        int iReturn = 1;

        m_pGestorGirosTorreta = new CGestorGiros();
        // base.Init, the turret manager and the rail tool creation must all succeed before any key
        // is read.
        if ((base.Init(pMsb) == 0) && (m_pGestorGirosTorreta != null) && (RailPathManager.RPM_CreateRailPathTool(ref m_pRailPathTool) == 0)) {
            m_Info.SetTipoVehiculo(TTipoVehiculo.TV_PATRULLERA);
            m_Info.SetGestorGirosTorreta(m_pGestorGirosTorreta);
            m_iNumTicksPeticionCambioMarchaLargaACorta = pMsb.FindKeyedInt("TICKS_PETICION_LARGA_A_CORTA", 0);
            // Any nonzero value in AUTOCENTRADO or RAILES enables the flag. A missing key counts
            // as 0, which disables it.
            m_bAutoCentradoTorreta = (pMsb.FindKeyedInt("AUTOCENTRADO", 0) == 0) ? false : true;
            m_bGestionRailes = (pMsb.FindKeyedInt("RAILES", 0) == 0) ? false : true;
            m_iNumTicksNuevoDisparo = pMsb.FindKeyedInt("TICKS_NUEVO_DISPARO", 0);
            m_bArrancarInicialmente = pMsb.FindKeyedBool("COMIENZAARRANCADO");
            m_bEstropeado = pMsb.FindKeyedBool("ESTROPEADO");
            CargaPosicionesParticulas(pMsb);
            // Without a VEL block, the speed, turret and impact setup is skipped entirely and Init
            // returns 1.
            CMsb pMsgVel = pMsb.FindKey("VEL");
            if (pMsgVel != null) {
                m_fVelNormal = pMsgVel.FindKeyedFloat("NORMAL", 0.0f);
                m_fVelRapida = pMsgVel.FindKeyedFloat("RAPIDA", 0.0f);
                m_fVelSuperRapida = pMsgVel.FindKeyedFloat("SUPER_RAPIDA", 0.0f);
                m_angVelGiro = TAngulo.MakeAnguloGrados(pMsgVel.FindKeyedFloat("GIRO", 0.0f));
                // TORRETA is looked up on the root block, not under VEL. It must exist, because
                // its result is dereferenced directly.
                CMsb pMsgTorreta = pMsb.FindKey("TORRETA");
                CMsb pMsb1;
                CMsb pMsb2;
                float fGiroVel;
                fGiroVel = pMsgTorreta.FindKeyedFloat("GIROVEL", 0.0f);
                float fGiroAceleracion;
                fGiroAceleracion = pMsgTorreta.FindKeyedFloat("GIROACEL", 0.0f);
                float fAngulo;
                fAngulo = pMsgTorreta.FindKeyedFloat("ANGULO", 0.0f);
                pMsgTorreta.FindKeyedVector3("XYZ", ref m_vec3PosTorreta);
                // UMBRAL_DISPARO defaults to 1.0 and is also passed to the turret Config.
                // MIN_DIST_DISPARO_CANION defaults to 70 and is the shortest turret-to-target
                // distance OnDisparaPunto accepts.
                m_fUmbralDisparo = pMsgTorreta.FindKeyedFloat("UMBRAL_DISPARO", 1.0f);
                m_fMinDistDisparoCanion = pMsgTorreta.FindKeyedFloat("MIN_DIST_DISPARO_CANION", 70);
                // The turret is configured with its initial angle in degrees, its rotation speed
                // and acceleration, and the shot threshold. A failure here leaves iReturn at 1.
                if ((m_pGestorGirosTorreta.Init() == 0) && (m_pGestorGirosTorreta.Config(TAngulo.MakeAnguloGrados(fAngulo), fGiroVel, fGiroAceleracion, m_fUmbralDisparo) == 0)) {
                    string pStrTipoGestor;
                    // A TIPO_RECEPCION_IMPACTO other than ENERGIA or EXACTO, or none, leaves the
                    // manager null, and Init then fails.
                    CMsb pMsbTipoImpacto = pMsb.FindKey("TIPO_RECEPCION_IMPACTO");
                    // A missing key yields an empty string, which selects no manager.
                    pStrTipoGestor = (pMsbTipoImpacto != null) ? pMsbTipoImpacto.GetStr() : string.Empty;

                    if (pStrTipoGestor.Length > 0) {
                        if (Base.strcmp(pStrTipoGestor, "ENERGIA") == 0)
                            m_pGestorImpactos = new CGestorImpactosEnergia();
                        else if (Base.strcmp(pStrTipoGestor, "EXACTO") == 0)
                            m_pGestorImpactos = new CGestorImpactosExacto();
                    }
                    if (m_pGestorImpactos != null) {
                        // The RECEPTOR_IMPACTOS subtree goes to the impact manager as found,
                        // whether or not it exists.
                        pMsb1 = pMsb.FindKey("RECEPTOR_IMPACTOS");
                        if (m_pGestorImpactos.Init(pMsb1) == 0) {
                            // The manager reports its own kind, which is kept in m_TipoGestor for
                            // reloading.
                            m_TipoGestor = m_pGestorImpactos.GetTipoGestor();
                            iReturn = 0;
                        }
                    }
                    if (iReturn == 0) {
                        // The state manager is initialised only after the impact manager
                        // succeeded. Its return code becomes Init's result.
                        pMsb2 = pMsb.FindKey("GESTOR_ESTADOS");
                        iReturn = m_GestorEstados.Init(pMsb2);
                    }
                }
            }
        }
        // The animation and passenger managers are created only after everything above succeeded.
        // Each returns its own Init code.
        if (iReturn == 0)
            iReturn = InitGestorAnimaciones(pMsb);
        if (iReturn == 0)
            iReturn = InitGestorPasajeros(pMsb);

        // On any failure the base part is ended and m_bActivo stays false, so RecibeMensaje
        // ignores every message.
        if (iReturn != 0)
            base.End();
        else
            m_bActivo = true;
        return iReturn;
    }

    //+-----------------------------------------------------------------------------
    //| End
    //+-----------------------------------------------------------------------------
    public override void End() {
        // LiberaVars and base.End run only while IsOk returns true. This is why Init can call End
        // before anything has been set up.
        if (IsOk()) {
            LiberaVars();
            base.End();
        }
    }


    //+-----------------------------------------------------------------------------
    //| Run
    //+-----------------------------------------------------------------------------
    public override void Run() {
        // The rail tool runs every tick, whether the vehicle is active or destroyed.
        if (m_pRailPathTool != null)
            m_pRailPathTool.Run();
        if (m_bActivo)
            Run_Activo();
        else
            Run_Inactivo();
        // Stillness is evaluated after this tick's movement and state updates, so it compares the
        // new pose with the previous one.
        ActualizaInfoCache();

        // Removal happens one tick after Run_Inactivo sets the flag. ActualizaInfoCache skips that
        // tick because the flag is still set when it runs.
        if (m_bQuitaDeEjecutablesSiguienteRun) {
            m_bQuitaDeEjecutablesSiguienteRun = false;
            m_pBicho.Anim_Quieto(true);
            Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_TODAS, true);
        }

        //aqui indicamos si se mueve o no
        m_Info.SetEnMovimiento(Mathf.Abs(m_pBicho.GetMotor().GetVel()) > 0.5f);
    }

    //+-----------------------------------------------------------------------------
    //| RecibeMensaje
    //+-----------------------------------------------------------------------------
    public override void RecibeMensaje(int iMensaje, object objParam) {
        // After an explosion or a failed Init, every message, including impacts, is ignored.
        if (m_bActivo) {
            switch ((TMensaje)iMensaje) {
                case TMensaje.MSG_PILOTO_ARRANCAR:
                    // A ghost vehicle cannot be started.
                    if (m_pBicho.EsFantasma())
                        break;
                    OnArranca((CBicho)objParam);
                    break;
                case TMensaje.MSG_PILOTO_APAGAR:
                    OnApaga((TPasajero)objParam);
                    break;
                case TMensaje.MSG_PILOTO_GOTO:
                    // A broken vehicle ignores goto, stop, turret, shot and report orders.
                    // Switch-off, abort, passenger and impact messages still go through.
                    if (m_bEstropeado)
                        break;
                    OnGoto((TMsgPilotoGoto)objParam);
                    break;
                case TMensaje.MSG_PILOTO_PARA:
                    if (m_bEstropeado)
                        break;
                    OnPara();
                    break;
                case TMensaje.MSG_PILOTO_GIRA_TORRETA:
                    if (m_bEstropeado)
                        break;
                    OnGiraTorreta((TMsgPilotoGira)objParam);
                    break;
                case TMensaje.MSG_PILOTO_PARA_TORRETA:
                    if (m_bEstropeado)
                        break;
                    OnParaTorreta();
                    break;
                case TMensaje.MSG_PILOTO_DISPARA_PUNTO:
                    if (m_bEstropeado)
                        break;
                    OnDisparaPunto((TVector3)objParam);
                    break;
                case TMensaje.MSG_PILOTO_ABORTA_DISPARO:
                    OnAbortaDisparo();
                    break;
                case TMensaje.MSG_PILOTO_INFORMA:
                    if (m_bEstropeado)
                        break;
                    OnPilotoInforma((TMsgPilotoInforma)objParam);
                    break;

                // All three entry variants are handled the same way, with the flag passed as
                // false.
                case TMensaje.MSG_PASAJERO_RECIENENTRADO:
                    if (m_pGestorPasajerosVehiculo != null)
                        m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                    break;
                case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA:
                    if (m_pGestorPasajerosVehiculo != null)
                        m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                    break;
                case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_INIT:
                    if (m_pGestorPasajerosVehiculo != null)
                        m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                    break;
                case TMensaje.MSG_PASAJERO_RECIENSALIDO:
                    if (m_pGestorPasajerosVehiculo != null)
                        m_pGestorPasajerosVehiculo.GestionPasajeroSaliendo((TInfoPasajeroRecienSalido)objParam);
                    break;

                // Impacts are handled for any active vehicle, broken or not.
                case TMensaje.MSG_ERES_IMPACTADO:
                    OnEresImpactado((TMsgImpacto)objParam);
                    break;
            }
        }
    }

    //+-----------------------------------------------------------------------------
    //| Attach
    //+-----------------------------------------------------------------------------
    public override int Attach(CBicho pBicho) {
        // Returns 0 only if base.Attach and every manager attach step succeed. Otherwise it
        // returns 1.
        int iReturn = 1;

        if (base.Attach(pBicho) == 0) {
            // Registers the entity as a vehicle described by m_Info, so other code can query the
            // turret position and state through it.
            pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO, m_Info);
            pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_VEHICULO);
            pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_0);
            m_Info.SetPadre(pBicho);

            // The chain stops at the first nonzero result. The rail tool is initialised here
            // rather than in Init. All the managers dereferenced here come from Init, so Init must
            // have succeeded first.
            if (m_pRailPathTool.Init() == 0 && m_pRailPathTool.Attach(m_pBicho) == 0
            && m_pGestorImpactos.Attach(m_pBicho) == 0 && m_pGestorAnimVehiculo.Attach(m_pBicho) == 0
            && m_GestorEstados.Attach(pBicho) == 0 && m_pGestorPasajerosVehiculo.LigaConGestorAnimPatrullera(m_pBicho, m_pGestorAnimVehiculo, m_GestorEstados) == 0
            && m_pGestorAnimVehiculo.LigaGestorGirosTorreta(m_pGestorGirosTorreta) == 0) {
                m_bEnListas = true;
                // The turret position in m_Info is taken from the animation manager's pivot,
                // replacing the TORRETA XYZ value for aiming.
                m_Info.SetPosTorreta(m_pGestorAnimVehiculo.GetPivoteTorreta());
                iReturn = 0;
            }
        }
        return iReturn;
    }

    //+-----------------------------------------------------------------------------
    //| Detach
    //+-----------------------------------------------------------------------------
    public override void Detach() {
        // The vehicle type is cleared before the base detaches. Each manager is detached only if
        // it exists, so Detach after a partial Init still works.
        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);
        base.Detach();
        if (m_pRailPathTool != null)  m_pRailPathTool.Detach();
        if (m_pGestorImpactos != null)m_pGestorImpactos.Detach();
        if(m_pGestorAnimVehiculo != null)m_pGestorAnimVehiculo.Detach();
        if (m_pGestorAnimVehiculo != null)m_pGestorAnimVehiculo.DesligaGestorGirosTorreta();
        if (m_pGestorPasajerosVehiculo != null)m_pGestorPasajerosVehiculo.Detach();
        m_GestorEstados.Detach();
    }
    //+-----------------------------------------------------------------------------
    //| BorraVars
    //+-----------------------------------------------------------------------------
    private void BorraVars() {
        // Called before Init and before reading a save. It resets the configuration and runtime
        // fields but keeps the passenger manager, state manager and m_Info references.
        m_pRailPathTool =                       null;
        m_pGestorGirosTorreta =                 null;
        m_vec3PosTorreta =                      TVector3.Zero;
        m_vec3PosDisparo =                      TVector3.Zero;
        m_EstadoDisparo =                       CComporPatrullera.TEstadoDisparo.ST_VOID;
        m_fUmbralDisparo =                      0.0f;
        m_fVelNormal =                          0.0f;
        m_fVelRapida =                          0.0f;
        m_fVelSuperRapida =                     0.0f;
        m_angVelGiro.SetZero();
        m_TipoVel =                             TTipoVelVeh.VEL_NORMAL;
        m_vec3PosAlDisparar =                   TVector3.Zero;
        m_angAnguloAlDisparar.SetZero();
        m_pGestorImpactos =                     null;
        m_bUltimaDireccionRetroceso =           false;
        m_pGestorAnimVehiculo =                 null;
        m_vec3UltimaPos =                       TVector3.Zero;
        m_angUltimoAngulo.SetZero();
        m_iCounter =                            0;
        m_iCounterEsperaDisparo =               0;
        m_iNumTicksPeticionCambioMarchaLargaACorta = 0;
        m_bEstoyEsperandoEstadoEspecial =       false;
        m_bEstadoEspecialMoviendose =           false;
        m_iNumTicksNuevoDisparo =               0;
        m_bAutoCentradoTorreta =                false;
        m_bActivo =                             false;
        m_EstadoAlPausar =                      TEstadoMovVehiculo.ST_INACTIVO;
        m_bOldMoviHaciaAtras =                  false;
        m_bGestionRailes =                      false;
        m_bArrancarInicialmente =               false;
        m_bEsperandoActivacionCache =           false;
        m_uCacheTicksRetardoActivacion =        0;
        m_bUltimoEstadoCache =                  false;
        m_bEstropeado =                         false;
        m_bEnListas =                           false;
        m_bQuitaDeEjecutablesSiguienteRun =     false;

        m_pParticulas = null;
        m_nManguerasL = 0;
        m_nManguerasR = 0;
        m_aOffsetsManguerasL = null;
        m_aOffsetsManguerasR = null;
    }

    //+-----------------------------------------------------------------------------
    //| LiberaVars
    //+-----------------------------------------------------------------------------
    private void LiberaVars() {
        // Drops the manager references. The rail tool goes back through RailPathManager, and the
        // turret manager is ended before its reference is cleared.
        m_pGestorImpactos = null;
        m_pGestorAnimVehiculo = null;
		m_pGestorPasajerosVehiculo = null;
        RailPathManager.RPM_DestroyRailPathTool(ref m_pRailPathTool);
        if (m_pGestorGirosTorreta != null)
            m_pGestorGirosTorreta.End();
        m_pGestorGirosTorreta = null;
        m_aOffsetsManguerasL = null;
        m_aOffsetsManguerasR = null;
        m_pParticulas = null;
    }

    //+-----------------------------------------------------------------------------
    //| PostInit
    //+-----------------------------------------------------------------------------
    public override void PostInit() {
        // With COMIENZAARRANCADO set, the vehicle starts in the starting-up state without any
        // pilot message.
        if (m_bArrancarInicialmente)
            m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_ARRANCANDO);
        if (m_pGestorAnimVehiculo != null)
            m_pGestorAnimVehiculo.PostInit();
        // In rail mode, the motor is anchored to the entity's current position, sector and
        // heading.
        if (m_bGestionRailes)
            m_pBicho.GetMotor().SetPosRailesAsociada(m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho.GetAngulo());
    }

    //+-----------------------------------------------------------------------------
    //| PostCarga
    //+-----------------------------------------------------------------------------
    public override void PostCarga() {
        if (m_pGestorAnimVehiculo != null)
            m_pGestorAnimVehiculo.PostCarga();
    }

    //+-----------------------------------------------------------------------------
    //| OnArranca
    //+-----------------------------------------------------------------------------
    private void OnArranca(CBicho pBicho) {
        // Starting up requires a candidate driver, a vehicle that is not broken, a cabin that
        // allows that entity to drive, and an inactive state. Otherwise the message is ignored.
        if ((pBicho != null) && !m_bEstropeado && (m_pBicho.GetHabitaculo() != null) && (m_pBicho.GetHabitaculo().PuedeConducirme(pBicho)) && (m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_INACTIVO))
            m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_ARRANCANDO);
    }

    //+-----------------------------------------------------------------------------
    //| OnApaga
    //+-----------------------------------------------------------------------------
    private void OnApaga(TPasajero pPasajero) {
        // Only a passenger sitting in the driver's seat can switch off the vehicle, and only when
        // it is not already inactive.
        if ((pPasajero != null) && (pPasajero.pAsiento != null) && (pPasajero.pAsiento.bUsadoPorConductor) && (m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_INACTIVO))
            m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_APAGANDO);
    }

    //+-----------------------------------------------------------------------------
    //| OnGoto
    //+-----------------------------------------------------------------------------
    private void OnGoto(TMsgPilotoGoto pParam) {
        // Speed, turbo flag and target state default to 0, false and ST_INACTIVO. An unknown speed
        // type therefore sends the motor a zero-speed goto and sets the inactive state.
        float fVelocity;
        fVelocity = 0.0f;
        bool bSuperTurbo;
        bSuperTurbo = false;
        TEstadoMovVehiculo nuevoEstado;
        nuevoEstado = TEstadoMovVehiculo.ST_INACTIVO;

        //Un vehiculo ligado no me vale para nada o lo controlo a mano o hago que siga un rail
        if (!m_bGestionRailes) {
            // Free-driving orders are dropped while passengers are getting in or out, or while the
            // vehicle is switching off.
            if (!m_pGestorPasajerosVehiculo.HayPasajerosEntrandoOSaliendo() && m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_APAGANDO) {
                m_TipoVel = pParam.velDeseada;
                // For example, VEL_TURBO uses m_fVelRapida with the turbo flag set and
                // ST_MOVIENDOSE_RAPIDO. VEL_SUPER_TURBO differs only in using m_fVelSuperRapida.
                switch (m_TipoVel) {
                    case TTipoVelVeh.VEL_NORMAL:
                        fVelocity = m_fVelNormal;
                        bSuperTurbo = false;
                        nuevoEstado = TEstadoMovVehiculo.ST_MOVIENDOSE;
                        break;
                    case TTipoVelVeh.VEL_TURBO:
                        fVelocity = m_fVelRapida;
                        bSuperTurbo = true;
                        nuevoEstado = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
                        break;
                    case TTipoVelVeh.VEL_SUPER_TURBO:
                        fVelocity = m_fVelSuperRapida;
                        bSuperTurbo = true;
                        nuevoEstado = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
                        break;
                }
                m_pBicho.GetMotor().GotoVehiculo(pParam.vec3DestPos, fVelocity, bSuperTurbo);
                m_GestorEstados.SetEstadoMovimiento(nuevoEstado);
            }
        } else {
            //Recuperamos la velocidad.
            switch (pParam.velDeseada) {
                case TTipoVelVeh.VEL_NORMAL:
                    fVelocity = m_fVelNormal;
                    break;
                case TTipoVelVeh.VEL_TURBO:
                    fVelocity = m_fVelRapida;
                    break;
                case TTipoVelVeh.VEL_SUPER_TURBO:
                    fVelocity = m_fVelSuperRapida;
                    break;
            }

            // In rail mode, the motor and state manager are not touched. The rail tool moves
            // toward the destination through the sector found from the current position toward it.
            // If no sector is found, the order is dropped.
            TSector pSectorRailCercana;
            pSectorRailCercana = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), pParam.vec3DestPos, m_pBicho.GetSector());
            if (pSectorRailCercana != null) {
                m_pRailPathTool.Mueve(pSectorRailCercana, pParam.vec3DestPos, fVelocity);
            }
        }
    }

    //+-----------------------------------------------------------------------------
    //| OnPara
    //+-----------------------------------------------------------------------------
    private void OnPara() {
        // The cabin must exist, because it is dereferenced without a check.
        TPasajero pPasajero;
        pPasajero = m_pBicho.GetHabitaculo().GetpConductor();

        if (!m_bGestionRailes) {
            // A stop matters only while moving. The idle state and the forward driver animation
            // are set only when there is a driver. The direction memory is reset either way.
            if (m_GestorEstados.EstoyMoviendome()) {
                m_TipoVel = TTipoVelVeh.VEL_NORMAL;
                m_pBicho.GetMotor().Para();
                if (pPasajero != null) {
                    m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
                    if ((pPasajero.pAsiento != null) && pPasajero.pAsiento.bPintable)
                        pPasajero.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                }
                m_bUltimaDireccionRetroceso = false;
            }
        } else
            m_pRailPathTool.Para();
    }

    //+-----------------------------------------------------------------------------
    //| OnGiraTorreta
    //+-----------------------------------------------------------------------------
    private void OnGiraTorreta(TMsgPilotoGira pGira) {
        // Only the angle is copied into a fresh message. Any turret order cancels a pending shot
        // by resetting the shot state.
        TMsgPilotoGira giro = new TMsgPilotoGira();

        m_EstadoDisparo = CComporPatrullera.TEstadoDisparo.ST_VOID;
        giro.angAngulo.CopyFrom(pGira.angAngulo);
        m_pGestorGirosTorreta.Gira(giro, true);
        // The extra state stays set until Run_Activo sees the turret stopped.
        m_GestorEstados.SetEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
    }

    //+-----------------------------------------------------------------------------
    //| OnParaTorreta
    //+-----------------------------------------------------------------------------
    private void OnParaTorreta() {
        m_EstadoDisparo = CComporPatrullera.TEstadoDisparo.ST_VOID;
        m_pGestorGirosTorreta.Para();
        m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
    }

    //+-----------------------------------------------------------------------------
    //| OnDisparaPunto
    //+-----------------------------------------------------------------------------
    private void OnDisparaPunto(TVector3 pPos) {
        // Accepts a shot only while idle, with the cooldown at 0 and a target m_Info considers
        // valid. It then turns the turret toward the target and enters the preparing state.
        TVector3 vAux = new TVector3();
        TVector3 vXYtorreta;
        TVector3 vAuxrotado = new TVector3();
        TMsgPilotoGira giro = new TMsgPilotoGira();
        TAngulo pAngAngulo;
        pAngAngulo = new TAngulo();
        //Obtiene el angulo respecto del angulo logico del vehiculo
        //el conductor que puede disparar será el que decida hacia donde
        //quiere disparar
        if (((m_EstadoDisparo == CComporPatrullera.TEstadoDisparo.ST_VOID) &&
            (m_iCounterEsperaDisparo == 0) &&
            m_Info.EsPuntoEncaramientoValido(pPos) &&
            (CompruebaQuePuedoDisparar(pPos)))) {
            //Se debe esperar un tiempo para disparar
            m_iCounterEsperaDisparo = m_iNumTicksNuevoDisparo;

            // The turret offset's x is scaled by the cosine and y by the sine of the vehicle
            // heading, and z is kept. Adding the vehicle position gives the origin of the aiming
            // vector.
            vXYtorreta = new TVector3(
                m_Info.GetPosTorreta().x * m_pBicho.GetAngulo().Cos(),
                m_Info.GetPosTorreta().y * m_pBicho.GetAngulo().Sin(),
                m_Info.GetPosTorreta().z);

            GlobalMembers.AddVector(ref vAuxrotado, vXYtorreta, m_pBicho.GetPos());
            GlobalMembers.SubVector(ref vAux, pPos, vAuxrotado);
            float fDistAEnCarar;
            // The distance is taken before normalising and is compared with
            // m_fMinDistDisparoCanion below.
            fDistAEnCarar = GlobalMembers.ModVector(vAux);
            GlobalMembers.NormalizeVector(ref vAux);
            // World heading to the target minus the vehicle heading gives the turret-relative
            // angle. For example, a target at 90° with the vehicle at 30° gives 60°.
            pAngAngulo.SetFromVector(vAux.x, vAux.y);
            pAngAngulo.SetResta(pAngAngulo, m_pBicho.GetAngulo());
            // vAux now holds the target point itself, which is used for the collision test and
            // stored as the shot position.
            vAux = pPos;
            //Contemplar si se sale del radio de la torreta
            //Previamente comprobar que no se mete dentro del vehiculo (por si las moscas) y
            //comprobar que que es un angulo alcanzable por la torreta
            bool bEjecutarOrden;
            // A target inside the vehicle's collision polygon or too close leaves the shot state
            // idle. The cooldown set above still runs.
            if (!EstaDentroVolumenColision(vAux) && fDistAEnCarar >= m_fMinDistDisparoCanion)
            {
                giro.angAngulo.CopyFrom(pAngAngulo);
                m_vec3PosDisparo = vAux;
                //Arrancamos la torreta. Comprobamos antes de hacer el giro si la torreta
                //no estaba girando o lo esta haciendo en el sentido contrario
                if (!m_pGestorGirosTorreta.EstaGirando()) {
                    bEjecutarOrden = true;
                    //El siguiente método ya hace las comprobaciones oportunas para saber
                    //que el giro es posible y por donde ir en el caso de tener que cambiar de
                    //dirección
                    m_pGestorGirosTorreta.Gira(giro, true);
                } else {
                    // If the turret was already turning, the order counts only if Gira reversed
                    // the rotation direction.
                    bool bGiroClockWiseSinOrden;
                    bGiroClockWiseSinOrden = m_pGestorGirosTorreta.IsGiroClockWise();
                    //El siguiente método ya hace las comprobaciones oportunas para saber
                    //que el giro es posible y por donde ir en el caso de tener que cambiar de
                    //dirección
                    m_pGestorGirosTorreta.Gira(giro, true);
                    bEjecutarOrden = (bGiroClockWiseSinOrden != m_pGestorGirosTorreta.IsGiroClockWise());
                }
                // The rotation flag is refreshed from the turret's real state, so it is set only
                // if the turret ended up moving.
                if (bEjecutarOrden) {
                    m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
                    if (m_pGestorGirosTorreta.GetEstado() != CGestorGiros.TState.ST_PARADO)
                        m_GestorEstados.SetEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
                    else
                        m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
                }
                // The preparing state and the pose snapshot are set whether or not the order
                // counted as a new rotation.
                m_EstadoDisparo = CComporPatrullera.TEstadoDisparo.ST_PREPARANDO_DISPARO;
                m_vec3PosAlDisparar = m_pBicho.GetPos();
                m_angAnguloAlDisparar.CopyFrom(m_pBicho.GetAngulo());
            }
        }
    }

    //+-----------------------------------------------------------------------------
    //| OnAbortaDisparo
    //+-----------------------------------------------------------------------------
    private void OnAbortaDisparo() {
        // Allowed even on a broken vehicle. It stops the turret and drops any shot in progress.
        m_EstadoDisparo = CComporPatrullera.TEstadoDisparo.ST_VOID;
        m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
        m_pGestorGirosTorreta.Para();
    }

    //+-----------------------------------------------------------------------------
    //| OnPilotoInforma
    //+-----------------------------------------------------------------------------
    private void OnPilotoInforma(TMsgPilotoInforma pParam) {
        TPasajero pConductor;
        // The pilot reports what it is already doing, and the vehicle state follows without any
        // motor order.
        switch (pParam.uAccionPiloto) {
            case TEnmAccionPiloto.AP_MOVIMIENTO:
                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE);
                break;
            case TEnmAccionPiloto.AP_MOVIMIENTO_TURBO:
                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO);
                break;
            case TEnmAccionPiloto.AP_PARADA:
                pConductor = m_pBicho.GetHabitaculo().GetpConductor();
				m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
                if ((pConductor != null) && (pConductor.pAsiento != null) && (pConductor.pAsiento.bPintable)) 
                    pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                break;
            case TEnmAccionPiloto.AP_PAUSA:
                pConductor = m_pBicho.GetHabitaculo().GetpConductor();
                // Pausing stores the movement state and the reverse flag, so that AP_DESPAUSA can
                // restore the state and pick the matching driver animation.
                m_EstadoAlPausar = m_GestorEstados.GetEstadoMovimiento();
                m_bOldMoviHaciaAtras = Retrocediendo();
                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
                if ((pConductor != null) && (pConductor.pAsiento != null) && (pConductor.pAsiento.bPintable))
                    pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                break;
            case TEnmAccionPiloto.AP_DESPAUSA:
                pConductor = m_pBicho.GetHabitaculo().GetpConductor();
				m_GestorEstados.SetEstadoMovimiento(m_EstadoAlPausar);
                if ((pConductor != null) && (pConductor.pAsiento != null) && (pConductor.pAsiento.bPintable)) {
                    if (m_bOldMoviHaciaAtras)
                        pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1.0f, 1.0f);
                    else
                        pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                }
                break;
            // A super-turbo report changes nothing.
            case TEnmAccionPiloto.AP_MOVIMIENTO_SUPERTURBO:
                break;
        }
    }

    //+-----------------------------------------------------------------------------
    //| OnEresImpactado
    //+-----------------------------------------------------------------------------
    private void OnEresImpactado(TMsgImpacto pImpacto) {
        // The impact is applied unless global invulnerability is on, the vehicle is allied, and it
        // either has no cabin or carries at least one ally. For example, invulnerable and allied
        // with a cabin of zero allies still takes the impact.
        if (!Globals.g_pJuego.IsInvulnerable() || (m_pBicho.GetTipoBando() !=
        TipoBando.TBA_ALIADO) || ((m_pBicho.GetHabitaculo() !=  null) && (m_pBicho.GetHabitaculo().CalcNumAliados() == 0))) {
            m_pGestorImpactos.RecibeImpacto(pImpacto);

            // m_bActivo makes this run once: the cabin, the census and the animation manager are
            // told of the explosion, and the vehicle stops being active.
            if (m_bActivo && m_pGestorImpactos.HayExplosion()) {
                m_bActivo = false;
                m_pBicho.GetHabitaculo().InformaExplosion();
                m_pBicho.GetEncuesta().MeHeMuerto();
                m_pBicho.GetFlags().Set(1u);
                m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO);
                m_pGestorAnimVehiculo.InformaExplosionado();

                m_bActivo = false;
                // Switching off lets the state manager wind down to inactive, which Run_Inactivo
                // waits for before the final removal.
                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_APAGANDO);
            }
        }
        // The hit animation plays for explosion-type impacts even when damage was skipped or the
        // vehicle is destroyed, but not while a previous hit animation is still playing.
        if (!m_pGestorAnimVehiculo.EstaRecibiendoImpacto() && (pImpacto != null) && (pImpacto.pImpacto != null) &&
        (pImpacto.pImpacto.GetInfo().TipoImpacto == CImpacto.TTipoImpacto.EXPLOSION)) {
            m_pGestorAnimVehiculo.RecibeImpacto(pImpacto.DescPosOrigen.Posicion, pImpacto.DescPosOrigen.pSector);
        }
    }

    //+-----------------------------------------------------------------------------
    //| Run_Girando_Torreta
    //+-----------------------------------------------------------------------------
    private void Run_Girando_Torreta() {
        // Advances the turret and clears the rotation flag as soon as the turret reports it has
        // stopped.
        m_pGestorGirosTorreta.Run();
        if (m_pGestorGirosTorreta.GetEstado() == CGestorGiros.TState.ST_PARADO)
            m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
    }

    //+-----------------------------------------------------------------------------
    //| Run_Preparando_Disparo_Punto
    //+-----------------------------------------------------------------------------
    private void Run_Preparando_Disparo_Punto() {
        if (m_pGestorGirosTorreta.GetEstado() == CGestorGiros.TState.ST_PARADO)
            m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
        // The shot waits until the turret has stopped and the animation manager is not already
        // shooting.
        if ((m_pGestorGirosTorreta.GetEstado() == CGestorGiros.TState.ST_PARADO) && !m_pGestorAnimVehiculo.EstaDisparando()) {
            TSector pSectorDestino;
            //El sector no debe de ser NULL, el vehiculo no ha podido llegar a fuera del mapa
            pSectorDestino = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), m_vec3PosDisparo, m_pBicho.GetSector());
            //Recalculamos la nueva altura del punto de destino
            m_vec3PosDisparo.z = pSectorDestino.GetAltura(m_vec3PosDisparo.x, m_vec3PosDisparo.y);
            //Si no ha pasado nada debemos de disparar
            if ((pSectorDestino != null) && (m_vec3PosAlDisparar.x == m_pBicho.GetPos().x) &&
            (m_vec3PosAlDisparar.y == m_pBicho.GetPos().y) && (m_vec3PosAlDisparar.z == m_pBicho.GetPos().z) && (m_angAnguloAlDisparar.EsIgual(m_pBicho.GetAngulo()))) {
                m_pGestorAnimVehiculo.HazDisparo(m_vec3PosDisparo, pSectorDestino);
                m_EstadoDisparo = CComporPatrullera.TEstadoDisparo.ST_DISPARANDO;
                // Besides the animation, the shot is also registered through SHOOT at the same
                // target point.
                SHOOT.Aliado_DisparaMetralletaPatrulleraPos(m_pBicho, m_vec3PosDisparo, TShootAliado.TA_COMANDO, 1u, 1.0f);
            } else
                m_EstadoDisparo = CComporPatrullera.TEstadoDisparo.ST_VOID;
        }
    }

    //+-----------------------------------------------------------------------------
    //| Run_Disparando_Punto
    //+-----------------------------------------------------------------------------
    private void Run_Disparando_Punto() {
        // Shooting ends when the animation manager reports it is no longer firing.
        if (!m_pGestorAnimVehiculo.EstaDisparando())
            m_EstadoDisparo = CComporPatrullera.TEstadoDisparo.ST_VOID;
    }

    //+-----------------------------------------------------------------------------
    //| InitGestorAnimaciones
    //+-----------------------------------------------------------------------------
    private int InitGestorAnimaciones(CMsb pMsb) {
        // Returns 1 if the manager cannot be created. Otherwise it returns that manager's Init
        // code for the GESTOR_ANIMACIONES subtree.
        int iReturn;

        iReturn = 1;
        CMsb pMsbGestor;
        pMsbGestor = pMsb.FindKey("GESTOR_ANIMACIONES");
        m_pGestorAnimVehiculo = new CGestorAnimPatrullera();
        if (m_pGestorAnimVehiculo != null)
            iReturn = m_pGestorAnimVehiculo.Init(pMsbGestor);
        return iReturn;
    }

    //+-----------------------------------------------------------------------------
    //| InitGestorPasajeros
    //+-----------------------------------------------------------------------------
    private int InitGestorPasajeros(CMsb pMsb) {
        // Same pattern as InitGestorAnimaciones, using the GESTOR_PASAJEROS subtree.
        int iReturn;

        iReturn = 1;
        CMsb pMsbGestor;
        pMsbGestor = pMsb.FindKey("GESTOR_PASAJEROS");
        m_pGestorPasajerosVehiculo = new CGestorPasajerosVehiculo();
        if (m_pGestorPasajerosVehiculo != null)
            iReturn = m_pGestorPasajerosVehiculo.Init(pMsbGestor);
        return iReturn;
    }

    //+-----------------------------------------------------------------------------
    //| ReadVarsGestorAnims
    //+-----------------------------------------------------------------------------
    private void ReadVarsGestorAnims() {
    }

    //+-----------------------------------------------------------------------------
    //| Retrocediendo
    //+-----------------------------------------------------------------------------
    private bool Retrocediendo() {
        // Reverse means a negative desired motor speed, not the current speed.
        return (m_pBicho.GetMotor().GetVelDeseada() < 0.0f);
    }

    //+-----------------------------------------------------------------------------
    //| EstaDentroVolumenColision
    //+-----------------------------------------------------------------------------
    private bool EstaDentroVolumenColision(TVector3 pPos) {
        // The volume must be polygonal for the cast to work. The test is 2D: x and y are checked
        // against the polygon placed at the current pose, and z is ignored.
        CVolColisionPoligonal pVol = (CVolColisionPoligonal)m_pBicho.GetVolColision();
        TVector2 coords;
        coords = new TVector2(pPos.x, pPos.y);
        return ((pVol.GetPolyMundo(m_pBicho.GetPos(), m_pBicho.GetAngulo()).IsInside(coords)));
    }

    //+-----------------------------------------------------------------------------
    //| ActualizaInfoCache
    //+-----------------------------------------------------------------------------
    private void ActualizaInfoCache() {
        // The vehicle is still only if its position and heading are exactly equal to last tick,
        // the turret angle is unchanged, and the animation, passenger and state managers and the
        // particles all report still.
        bool bQuieto;
        bQuieto = false;
        // Skipped on the removal tick, so the last-pose fields keep their values from the previous
        // tick.
        if (!m_bQuitaDeEjecutablesSiguienteRun) {
            if ((m_vec3UltimaPos.x == m_pBicho.GetPos().x) && (m_vec3UltimaPos.y == m_pBicho.GetPos().y)
            && (m_vec3UltimaPos.z == m_pBicho.GetPos().z) && (m_angUltimoAngulo.EsIgual(m_pBicho.GetAngulo())))
                bQuieto = true;
            // The last-pose fields are overwritten every tick, so each comparison covers a single
            // tick.
            m_vec3UltimaPos = m_pBicho.GetPos();
            m_angUltimoAngulo.Set(m_pBicho.GetAngulo());
            if (bQuieto && (m_angUltimoAnguloTorreta.EsIgual(m_pGestorGirosTorreta.GetAnguloRel())))
                bQuieto = true;
            else
                bQuieto = false;
            m_angUltimoAnguloTorreta.Set(m_pGestorGirosTorreta.GetAnguloRel());
            // Every sub-manager is required, so passengers or particles still in motion keep the
            // animation running.
            bQuieto = bQuieto && m_pGestorAnimVehiculo.Quieto() && m_pGestorPasajerosVehiculo.Quieto() && m_GestorEstados.Quieto() && ParticulasAcabadas();
            PonQuieto(bQuieto);
        }
    }

    //+-----------------------------------------------------------------------------
    //| PonQuieto
    //+-----------------------------------------------------------------------------
    private void PonQuieto(bool bQuieto) {
        // Trace: on the first still tick, a wait of 6 is armed and the output is "not still". Six
        // more still ticks decrement 6 down to 0 while still reporting "not still". The next still
        // tick finds 0, ends the wait and freezes. Any moving tick cancels a pending wait.
        bool bEfectiveQuieto;
        bEfectiveQuieto = bQuieto;
        if (m_bEsperandoActivacionCache) {
            if (!bEfectiveQuieto)
                m_bEsperandoActivacionCache = false;
            else {
                // Post-decrement: the value is tested before it drops. When it reaches 0 the
                // unsigned counter wraps, but it is reloaded before it is read again.
                if (m_uCacheTicksRetardoActivacion-- > 0)
                    bEfectiveQuieto = false;
                else
                    m_bEsperandoActivacionCache = false;
            }
        } else {
            //No estabamos esperando a nada, pero quizá debamos poner en marcha la cosa
            if (bEfectiveQuieto && !m_bUltimoEstadoCache) {
                m_bEsperandoActivacionCache = true;
                m_uCacheTicksRetardoActivacion = CACHE_TICKS_RETARDO_ACTIVACION;
                bEfectiveQuieto = false;
            }
        }
        m_pBicho.Anim_Quieto(bEfectiveQuieto);
        m_bUltimoEstadoCache = bEfectiveQuieto;
    }

    //+-----------------------------------------------------------------------------
    //| CompruebaQuePuedoDisparar
    //+-----------------------------------------------------------------------------
    private bool CompruebaQuePuedoDisparar(TVector3 pPos) {
        return (true);
    }

    //+-----------------------------------------------------------------------------
    //| NoMeQuieroMover
    //+-----------------------------------------------------------------------------
    private void NoMeQuieroMover(TPasajero pConductor) {
        // When the water-bobbing preference is on, bobbing starts as soon as the vehicle wants to
        // stand still.
        if(Globals.g_pPreferencias.HacerMamboleoVehiculosAgua() && !m_pGestorAnimVehiculo.EstaEnModoMamboleo())
        {
            m_pGestorAnimVehiculo.ComienzaMamboleo();
        }
        if (!m_bGestionRailes) {
            // Only when the state is a moving one. With a driver, the state becomes idle and any
            // special-state wait is cancelled. The forward animation is restored only if the
            // driver was last shown reversing.
            if (m_GestorEstados.EstoyMoviendome()) {
                //En el caso de que sea ST_RALENTI es que ya había hecho la transición
                if (pConductor != null) {
                    m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
                    m_bEstoyEsperandoEstadoEspecial = false;
                    if (m_bUltimaDireccionRetroceso && (pConductor.pAsiento != null) && pConductor.pAsiento.bPintable)
                        pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                }
                m_bUltimaDireccionRetroceso = false;
            }
        }
    }

    //+-----------------------------------------------------------------------------
    //| MeQuieroMover
    //+-----------------------------------------------------------------------------
    private void MeQuieroMover(TPasajero pConductor) {
        // Bobbing ends as soon as the vehicle wants to move.
        if(Globals.g_pPreferencias.HacerMamboleoVehiculosAgua() && m_pGestorAnimVehiculo.EstaEnModoMamboleo())
        {
            m_pGestorAnimVehiculo.FinalizaMamboleo();
        }
        if (!m_bGestionRailes) {
            // While in a moving state, the driver animation is switched each time the desired
            // direction flips between forward and reverse.
            if (m_GestorEstados.EstoyMoviendome()) {
                bool bRetrocediendo;
                bRetrocediendo = Retrocediendo();
                if (m_bUltimaDireccionRetroceso != bRetrocediendo) {
                    if (pConductor != null) {
                        if ((pConductor.pAsiento != null) && pConductor.pAsiento.bPintable) {
                            if (bRetrocediendo)
                                pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1.0f, 1.0f);
                            else
                                pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                        }
                    }
                    m_bUltimaDireccionRetroceso = bRetrocediendo;
                }
            } else {
                // Outside a moving state, only a switch to reverse changes the animation, but the
                // direction is recorded either way.
                if (pConductor != null) {
                    bool bRetrocediendo;
                    bRetrocediendo = Retrocediendo();
                    if (m_bUltimaDireccionRetroceso != bRetrocediendo) {
                        if (bRetrocediendo && (pConductor.pAsiento != null) && pConductor.pAsiento.bPintable)
                            pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1.0f, 1.0f);
                        m_bUltimaDireccionRetroceso = bRetrocediendo;
                    }
                }
            }
        }
    }

    //+-----------------------------------------------------------------------------
    //| Run_Activo
    //+-----------------------------------------------------------------------------
    private void Run_Activo() {
        // The order matters: movement intent is applied first, then the sub-managers and turret
        // advance, then the shot state and counters.
        TPasajero pConductor;
        pConductor = m_pBicho.GetHabitaculo().GetpConductor();
        // m_Info reports an order in progress while the shot is being prepared or fired.
        m_Info.SetEjecutandoOrdenDisparo(m_EstadoDisparo == CComporPatrullera.TEstadoDisparo.ST_DISPARANDO
                || m_EstadoDisparo == CComporPatrullera.TEstadoDisparo.ST_PREPARANDO_DISPARO);
        ReadVarsGestorAnims();
        //Hace las comprobaciones de si debe de moverse o no
        if (m_pBicho.GetMotor().GetVelDeseada() == 0.0f)
            NoMeQuieroMover(pConductor);
        else
            MeQuieroMover(pConductor);

        // The passenger and animation managers run only if they exist. The state manager and
        // turret run unconditionally.
        if (m_pGestorPasajerosVehiculo != null)
            m_pGestorPasajerosVehiculo.Run();
        if (m_pGestorAnimVehiculo != null)
            m_pGestorAnimVehiculo.Run();
        m_GestorEstados.Run();
        m_pGestorGirosTorreta.Run();

        // The rotation flag is cleared here once the turret stops, so the flag follows the turret
        // even without a shot.
        if (m_GestorEstados.EstaActivado(TEstadoExtra.STX_GIRATORRETA) && (m_pGestorGirosTorreta.GetEstado() == CGestorGiros.TState.ST_PARADO))
            m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);

        switch (m_EstadoDisparo) {
            case CComporPatrullera.TEstadoDisparo.ST_PREPARANDO_DISPARO:
                Run_Preparando_Disparo_Punto();
                break;
            case CComporPatrullera.TEstadoDisparo.ST_DISPARANDO:
                Run_Disparando_Punto();
                break;
        }

        // The countdown runs down to at most 0. For example, m_iCounter at 3 switches state on the
        // third tick: ST_MOVIENDOSE if m_bEstadoEspecialMoviendose is set, otherwise
        // ST_MOVIENDOSE_RAPIDO.
        if (m_bEstoyEsperandoEstadoEspecial) {
            if (--m_iCounter <= 0) {
                if (m_bEstadoEspecialMoviendose)
                    m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE);
                else
                    m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO);
                m_bEstoyEsperandoEstadoEspecial = false;
            }
        }

        // The shot cooldown drops by one per active tick and stops at 0.
        if (m_iCounterEsperaDisparo != 0)
            m_iCounterEsperaDisparo--;
    }

    //+-----------------------------------------------------------------------------
    //| Run_Inactivo
    //+-----------------------------------------------------------------------------
    private void Run_Inactivo() {
        // The state manager keeps running after destruction, so the switch-off started on
        // explosion can reach inactive.
        m_GestorEstados.Run();
        // The explosion animation runs while it plays; the dead hull is still checked after it
        // ends. It is taken off the render, interaction and flash lists once the motor is no
        // longer running.
        if (m_pGestorImpactos.HayExplosion()) {
            if (m_pGestorAnimVehiculo.EstaExplosionando())
                m_pGestorAnimVehiculo.Run();
            // Runs once, through m_bEnListas. The wreck also becomes neutral, so it no longer
            // counts as either side.
            if (m_bEnListas && (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)) {
                Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)(CEstadoListas.FlagsListasBichos.FL_LISTA_VISI |
                                                                  CEstadoListas.FlagsListasBichos.FL_LISTA_SELE|
                                                                  CEstadoListas.FlagsListasBichos.FL_LISTA_FLAS | CEstadoListas.FlagsListasBichos.FL_LISTA_FLAE),
                                                                  true);
                m_pBicho.SetTipoBando(TipoBando.TBA_NEUTRAL);
                m_bEnListas = false;
            }
            // The final step waits for the explosion animation to end, the state to reach inactive
            // and the particles to finish. It then adjusts the render volume and lets the next Run
            // remove the entity.
            if (!m_pGestorAnimVehiculo.EstaExplosionando() && (m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_INACTIVO) && ParticulasAcabadas()) {
                m_bQuitaDeEjecutablesSiguienteRun = true;
                m_pBicho.Anim_SetAlturaVolRender(1.0f);
                m_pBicho.GetAnimador().Anim_SetVolRenderCaja(1.0f, -142.0f, 114.0f, -93.0f, 117.0f);
            }
        }
    }

    //+-----------------------------------------------------------------------------
    //| CargaPosicionesParticulas
    //+-----------------------------------------------------------------------------
    private void CargaPosicionesParticulas(CMsb pMsb) {
        // Offsets are read by index from the two list keys. L reads the first two entries; R's
        // count is 0, so its array is empty.
        int i;

        CMsb pL;
        CMsb pR;

        pL = pMsb.FindKey("POSICIONES_PARTICULAS_L");
        pR = pMsb.FindKey("POSICIONES_PARTICULAS_R");

        if (pL != null) {
            m_nManguerasL = 2;
            m_aOffsetsManguerasL = new TVector3[m_nManguerasL];
            for (i = 0; i < m_nManguerasL; i++)
                pL.GetByIndex(i).GetVector3(ref m_aOffsetsManguerasL[i]);
        }
        if (pR != null) {
            m_nManguerasR = 0;
            m_aOffsetsManguerasR = new TVector3[m_nManguerasR];
            for (i = 0; i < m_nManguerasR; i++)
                pR.GetByIndex(i).GetVector3(ref m_aOffsetsManguerasR[i]);
        }
    }

    //+-----------------------------------------------------------------------------
    //| ActivaParticulas
    //+-----------------------------------------------------------------------------
    private void ActivaParticulas() {
        int i, j;

        TVector3 v = new TVector3();
        float sin, cos;

        // Creates the particle manager once, and only if there is at least one hose. It is sized
        // for L plus R particles.
        if ((m_pParticulas == null) && ((m_nManguerasL > 0) || (m_nManguerasR > 0))) {
            m_pParticulas = new CGestorParticulas();
            if (m_pParticulas.Init((uint)m_pBicho.GetSector().GetIndiceEscenario(), m_pBicho.GetPos(),
                m_pBicho.GetAngulo(), (uint)m_nManguerasL + (uint)m_nManguerasR, -1, -1, true) == 0) {
                Debug.Log("How many particles patrullera " + ((uint)m_nManguerasL + (uint)m_nManguerasR));

                // Each offset is rotated by the heading and moved to the vehicle position. j keeps
                // counting across both lists, so right-side particles follow the left-side ones.
                m_pBicho.GetAngulo().SinCos(out sin, out cos);
                //Seteamos la posicion de las mangueras
                for (i = 0, j = 0; i < m_nManguerasL; i++, j++) {
                    GlobalMembers.RotateVectorZ(ref v, m_aOffsetsManguerasL[i], cos, sin);
                    GlobalMembers.AddVector(ref v, v, m_pBicho.GetPos());
                    m_pParticulas.SetParticula(j, 13, v, TVector3.Zero, CPart.TMode.MD_NORMAL, -1);
                }
                for (i = 0; i < m_nManguerasR; i++, j++) {
                    GlobalMembers.RotateVectorZ(ref v, m_aOffsetsManguerasR[i], cos, sin);
                    GlobalMembers.AddVector(ref v, v, m_pBicho.GetPos());
                    m_pParticulas.SetParticula(j, 13, v, TVector3.Zero, CPart.TMode.MD_NORMAL, -1);
                }
            }
        }
    }

    //+-----------------------------------------------------------------------------
    //| DesactivaParticulas
    //+-----------------------------------------------------------------------------
    private void DesactivaParticulas() {
        if (m_pParticulas != null)
            m_pParticulas.DesactivaParticulas();
    }

    //+-----------------------------------------------------------------------------
    //| RunParticulas
    //+-----------------------------------------------------------------------------
    private void RunParticulas() {
        int i;
        int j;

        TVector2 vDir;
        TAngulo angVel = new TAngulo();

        float sin, cos;

        TVector3 vaux = new TVector3();

        if (m_pBicho != null) {
            // If the entity has moved to another scenario, the particle manager is dropped and
            // recreated by ActivaParticulas when needed.
            if ((m_pParticulas != null) && (m_pBicho.m_nEscenario != m_pParticulas.GetEscenario()))
                m_pParticulas = null;

            if (m_pBicho.GetMotor().EstaMuerto()) {
                vDir = TVector2.Zero;
                angVel = TAngulo.c_ZeroAng;
            } else {
                vDir = m_pBicho.GetMotor().GetVecVel();
                angVel.CopyFrom(m_pBicho.GetMotor().GetVelAng());
            }

            bool bTrasera = false;
            // The squared speed is compared with 1.44, which means speed above 1.2. For example, a
            // velocity of (1, 1) has a squared speed of 2 and counts as moving.
            bool bMoviendose = GlobalMembers.Mod2Vector(vDir) > 1.44f;
            bool bGirando = System.Math.Abs(angVel.GetGrados()) > UMBRAL_VELANGULAR_PARTICULAS;
            if (bMoviendose || bGirando) {
                bTrasera = true;
                // Emission is rear-facing unless the vehicle moves within 60° of its heading.
                // Turning in place counts as rear.
                if (bMoviendose) {
                    TAngulo angDir = new TAngulo();
                    angDir.SetAtan2(vDir.y, vDir.x);
                    if (angDir.GetDistancia(m_pBicho.GetAngulo()).EsMenorQue(TAngulo.c_60_Ang))
                        bTrasera = false;
                }
                ActivaParticulas();
            } else
                DesactivaParticulas();

            if (m_pParticulas != null) {
                //Salida de Mangueras
                float fVelocity;
                fVelocity = (m_pBicho.GetMotor().EstaMuerto()) ? 0.0f : m_pBicho.GetMotor().GetVel();
                m_pParticulas.SetPos(m_pBicho.GetPos());
                TAngulo a = new TAngulo();
                // Rear emission turns the emitter 180° from the vehicle heading.
                a.SetSuma(m_pBicho.GetAngulo(), (bTrasera) ? TAngulo.c_180_Ang : TAngulo.c_ZeroAng);
                m_pParticulas.SetAngulo(a);

                float fVelRelFrames = (fVelocity * UMBRAL_VELOCIDAD_PARTICULAS / 6.0f);
                fVelRelFrames = ((fVelRelFrames > 1.5f) ? 1.5f : fVelRelFrames);

                m_pBicho.GetAngulo().SinCos(out sin, out cos);

                // Only the left-hose particles get their positions and directions updated every
                // tick.
                for (i = 0, j = 0; i < m_nManguerasL; i++, j++) {
                    GlobalMembers.RotateVectorZ(ref vaux, m_aOffsetsManguerasL[i], cos, sin);
                    GlobalMembers.AddVector(ref vaux, vaux, m_pBicho.GetPos());
                    m_pParticulas.UpdatePosParticula(j, GameToUnity.UpdateToBodgedPos(vaux));
                    m_pParticulas.UpdateDirParticula(j, m_pBicho);
                }
                m_pParticulas.Run();

                // A finished particle manager is dropped, so ParticulasAcabadas reports true.
                if (m_pParticulas.IsFinished())
                    m_pParticulas = null;
            }
        }
    }

    //+-----------------------------------------------------------------------------
    //| ParticulasAcabadas
    //+-----------------------------------------------------------------------------
    private bool ParticulasAcabadas() {
        // No particle manager counts as finished, so a vehicle without hoses never blocks
        // stillness or removal.
        return (m_pParticulas == null) || (m_pParticulas.IsFinished());
    }

    /// <summary>
    /// On load, recreates the impact manager subclass recorded in m_TipoGestor and re-links the
    /// turret, state and animation managers with each other, m_Info and the entity. With TG_VOID no
    /// impact manager exists and its data is skipped.
    /// </summary>
    private int MiSav(ISavRW _pRW) {
        if (_pRW.IsReading())
        {
            switch(m_TipoGestor)
            {
                case CGestorImpactosBase.TTipoGestor.TG_ENERGIA :
                    m_pGestorImpactos = new CGestorImpactosEnergia();
                    break;
                case CGestorImpactosBase.TTipoGestor.TG_EXACTO :
                    m_pGestorImpactos = new CGestorImpactosExacto();
                    break;
            }
            m_pGestorAnimVehiculo.AssignGestorGirosTorreta(m_pGestorGirosTorreta);
            m_pGestorPasajerosVehiculo.AssignGestorEstadosVehiculo(m_GestorEstados);
            m_pGestorPasajerosVehiculo.AssignGestorAnimPatrullera(m_pGestorAnimVehiculo);
            m_Info.SetGestorGirosTorreta(m_pGestorGirosTorreta);
            m_pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO, m_Info);
            m_Info.SetPadre(m_pBicho);
        }
        if (m_pGestorImpactos != null)
            m_pGestorImpactos.Serialise(_pRW);
        return 0;
    }

    public override int Serialise(ISavRW _pRW) {
        // Reading starts from default values, so fields that are not in the stream keep their
        // BorraVars values.
        if (_pRW.IsReading())
            BorraVars();
        base.Serialise(_pRW);
        // Reads and writes follow the same sequence, so any field added, removed or reordered here
        // changes the save format.
        if (IsOk()) {
            _pRW.savSerialiseInstance<CRailPathTool>(ref m_pRailPathTool);
            _pRW.savSerialiseInstance<CGestorGiros>(ref m_pGestorGirosTorreta);
            m_vec3PosTorreta = _pRW.savType(m_vec3PosTorreta);
            m_vec3PosDisparo = _pRW.savType(m_vec3PosDisparo);
            // Enums are stored as a single byte each.
            m_EstadoDisparo = (TEstadoDisparo)(_pRW.savType((byte)m_EstadoDisparo));
            m_fUmbralDisparo = _pRW.savType(m_fUmbralDisparo);
            m_fVelNormal = _pRW.savType(m_fVelNormal);
            m_fVelRapida = _pRW.savType(m_fVelRapida);
            m_fVelSuperRapida = _pRW.savType(m_fVelSuperRapida);
            m_angVelGiro = _pRW.savType(m_angVelGiro);
            m_TipoVel = (TTipoVelVeh)(_pRW.savType((byte)m_TipoVel));
            m_vec3PosAlDisparar = _pRW.savType(m_vec3PosAlDisparar);
            m_angAnguloAlDisparar = _pRW.savType(m_angAnguloAlDisparar);
            m_TipoGestor = (TTipoGestor)(_pRW.savType((byte)m_TipoGestor));
            m_bUltimaDireccionRetroceso = _pRW.savType(m_bUltimaDireccionRetroceso);
            _pRW.savSerialiseInstance<CGestorAnimPatrullera>(ref m_pGestorAnimVehiculo);
            _pRW.savSerialiseInstance<CGestorPasajerosVehiculo>(ref m_pGestorPasajerosVehiculo);
            m_vec3UltimaPos = _pRW.savType(m_vec3UltimaPos);
            m_angUltimoAngulo = _pRW.savType(m_angUltimoAngulo);
            m_angUltimoAnguloTorreta = _pRW.savType(m_angUltimoAnguloTorreta);
            m_bEsperandoBalaLlegar = _pRW.savType(m_bEsperandoBalaLlegar);
            m_GestorEstados.Serialise(_pRW);
            m_EstadoAlPausar = (TEstadoMovVehiculo)(_pRW.savType((byte)m_EstadoAlPausar));

            m_iCounter = _pRW.savType(m_iCounter);
            m_iCounterEsperaDisparo = _pRW.savType(m_iCounterEsperaDisparo);
            m_iNumTicksPeticionCambioMarchaLargaACorta = _pRW.savType(m_iNumTicksPeticionCambioMarchaLargaACorta);
            m_bEstoyEsperandoEstadoEspecial = _pRW.savType(m_bEstoyEsperandoEstadoEspecial);
            m_bEstadoEspecialMoviendose = _pRW.savType(m_bEstadoEspecialMoviendose);
            m_iNumTicksNuevoDisparo = _pRW.savType(m_iNumTicksNuevoDisparo);
            m_bAutoCentradoTorreta = _pRW.savType(m_bAutoCentradoTorreta);
            m_uNumTicksTorretaInactiva = _pRW.savType(m_uNumTicksTorretaInactiva);
            m_bActivo = _pRW.savType(m_bActivo);
            m_fMinDistDisparoCanion = _pRW.savType(m_fMinDistDisparoCanion);
            m_fMaxAngInclinacionCanion = _pRW.savType(m_fMaxAngInclinacionCanion);
            // m_EstadoAlPausar occupies two slots in the stream. Both must stay for saves to line
            // up.
            m_EstadoAlPausar = (TEstadoMovVehiculo)(_pRW.savType((byte)m_EstadoAlPausar));
            m_bOldMoviHaciaAtras = _pRW.savType(m_bOldMoviHaciaAtras);
            m_bGestionRailes = _pRW.savType(m_bGestionRailes);
            m_Info.Serialise(_pRW);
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
			// MiSav comes last because it needs m_TipoGestor and the managers already restored
			// above.
			MiSav(_pRW);
        }
        return 0;
    }


}
