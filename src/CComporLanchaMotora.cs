/*
 * Drives a motorboat vehicle component. Init reads speeds, impact, state, animation and passenger
 * settings from a CMsb config, Attach links those managers to the body, and Run is then called
 * once per tick. Pilot messages arrive through RecibeMensaje and become motor commands plus a
 * movement state held in m_GestorEstados, and Run uses the motor's movement initiative to keep the
 * driver's pose and any pending gear change in step with that state. An impact can make the boat
 * explode; after that, Run keeps animating until the explosion and the wake particles end, then
 * hides the body. Serialise writes or reads every field in a fixed order, and MiSav then rebuilds
 * the links between the managers.
 */
using System;
using System.Linq;

using Newtonsoft.Json.Linq;

/// <summary>
/// Vehicle component bound to one CBicho; m_pBicho is reached through the base class once Attach
/// has run.
/// </summary>
public class CComporLanchaMotora : CCompor
{
    /// <summary>
    /// Number of extra consecutive still ticks PonQuieto waits before it reports the boat as still
    /// to the animator; PonQuieto traces the full count.
    /// </summary>
    private const uint CACHE_TICKS_RETARDO_ACTIVACION = 6;
    /// <summary>
    /// Speed above which wake particles run; RunParticulas compares its square (1.44) with the
    /// squared velocity, and the same value scales the particle alpha.
    /// </summary>
    private const float UMBRAL_VELOCIDAD_PARTICULAS = (1.2f);
    /// <summary>
    /// Angular speed, in the degrees returned by GetGrados, above which turning alone keeps the
    /// wake particles running.
    /// </summary>
    private const float UMBRAL_VELANGULAR_PARTICULAS = (2.0f);

    /// <summary>
    /// Speeds read from the VEL section; OnGoto picks one by velocity type, and OnBegControl passes
    /// all three to the motor.
    /// </summary>
    private float m_fVelNormal, m_fVelRapida, m_fVelSuperRapida;
    private TAngulo m_angVelGiro;
    /// <summary>
    /// Current velocity type. OnGoto and OnInfoControl set it, stopping resets it to normal, and
    /// Run passes it to the animation manager on every active tick.
    /// </summary>
    private TTipoVelVeh m_TipoVel;

    /// <summary>
    /// Kind of impact manager created in Init; it is saved so that MiSav can recreate the matching
    /// manager class after a read.
    /// </summary>
    private CGestorImpactosBase.TTipoGestor m_TipoGestor;
    private CGestorImpactosBase m_pGestorImpactos;
    
    /// <summary>
    /// True when the driver was last shown driving backwards; it is compared with Retrocediendo so
    /// the driver's pose changes only when the direction flips.
    /// </summary>
    private bool m_bUltimaDireccionRetroceso;
    private CGestorAnimVehiculo m_pGestorAnimVehiculo;
    /// <summary>
    /// Position and angle from the previous tick; ActualizaInfoCache uses them to detect that the
    /// boat did not move at all.
    /// </summary>
    private TVector3 m_vec3UltimaPos;
    private TAngulo m_angUltimoAngulo;
    private CGestorPasajerosVehiculo m_pGestorPasajerosVehiculo;

    /// <summary>
    /// Created with the object rather than in Init, so it outlives End and LiberaVars and every
    /// Init reuses it.
    /// </summary>
    private CGestorEstadosVehiculo m_GestorEstados = new CGestorEstadosVehiculo();
    /// <summary>
    /// Ticks left before a pending gear change is applied; it is loaded from
    /// m_iNumTicksPeticionCambioMarchaLargaACorta and decremented in Run.
    /// </summary>
    private int m_iCounter;
    private int m_iNumTicksPeticionCambioMarchaLargaACorta;
    /// <summary>
    /// m_bEstoyEsperandoEstadoEspecial marks a pending delayed gear change, and
    /// m_bEstadoEspecialMoviendose picks its target: true gives ST_MOVIENDOSE, false gives
    /// ST_MOVIENDOSE_RAPIDO.
    /// </summary>
    private bool m_bEstoyEsperandoEstadoEspecial;
    private bool m_bEstadoEspecialMoviendose;

    /// <summary>
    /// m_bActivo gates the normal tick and most messages. Once an explosion clears it, m_bMuriendo
    /// keeps the death animation running until that animation ends.
    /// </summary>
    private bool m_bActivo, m_bMuriendo;
    /// <summary>
    /// Movement state and backwards flag captured on AP_PAUSA and restored on AP_DESPAUSA.
    /// </summary>
    private TEstadoMovVehiculo m_EstadoAlPausar;
    private bool m_bOldMoviHaciaAtras;
    /// <summary>
    /// When set, NoMeQuieroMover and MeQuieroMover skip all handling of driver poses and idle
    /// states.
    /// </summary>
    private bool m_bGestionRailes;
    private bool m_bArrancarInicialmente;
    /// <summary>
    /// Vehicle info handed to the body in Attach; Run records in it whether the boat is moving.
    /// </summary>
    private TInfoVehiculo m_Info = new TInfoVehiculo();

    /// <summary>
    /// State of the stillness debounce in PonQuieto: whether a delay is running, how many ticks
    /// remain, and the value last sent to Anim_Quieto.
    /// </summary>
    private bool m_bEsperandoActivacionCache;
    private uint m_uCacheTicksRetardoActivacion;
    private bool m_bUltimoEstadoCache;

    /// <summary>
    /// While set, goto, stop, manual control and pilot reports are ignored; only
    /// MSG_REPARA_VEHICULO clears it.
    /// </summary>
    private bool m_bEstropeado;

    private CGestorParticulas m_pParticulas;
    /// <summary>
    /// Emitter offsets in body space. The first half of each array is used when moving forward and
    /// the second half when reversing, so each count covers both halves.
    /// </summary>
    private TVector3[] m_aOffsetsManguerasL;
    private TVector3[] m_aOffsetsManguerasR;
    /// <summary>
    /// Set when the velocity points more than 60 degrees away from the heading; it selects the
    /// reverse half of the offsets and turns the emitter by 180 degrees.
    /// </summary>
    private bool m_bParticulasRetroceder;

    private int m_nManguerasL, m_nManguerasR;

    private float m_fFactorFrenadaChoque;

    public CComporLanchaMotora()
    {

    }

    /// <summary>
    /// Returns 0 on success and nonzero on failure. Success needs the base init to pass, a VEL
    /// section, a TIPO_RECEPCION_IMPACTO of ENERGIA or EXACTO whose manager initialises from
    /// RECEPTOR_IMPACTOS, and then the state, animation and passenger managers all returning 0.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        // End and BorraVars run first, so calling Init again on a live component releases and
        // resets the previous setup.
        End();
        BorraVars();
        // Starts as failure. Only the impact manager's successful Init sets it to 0, so a missing
        // VEL section or an unknown impact type leaves Init failing.
        int iRes = 1;

        if (base.Init(pMsb) == 0)
        {
            CMsb pMsbAux;
            string pszAux;
            m_Info.SetTipoVehiculo(TTipoVehiculo.TV_LANCHA_MOTORA);

            m_iNumTicksPeticionCambioMarchaLargaACorta = pMsb.FindKeyedInt("TICKS_PETICION_LARGA_A_CORTA");
            m_bGestionRailes = (pMsb.FindKeyedInt("RAILES") != 0) ? true : false;
            m_bArrancarInicialmente = pMsb.FindKeyedBool("COMIENZAARRANCADO");
            m_bEstropeado = pMsb.FindKeyedBool("ESTROPEADO");

            // Particle offsets are read even if the rest of the config later fails.
            CargaPosicionesParticulas(pMsb);

            if ((pMsbAux = pMsb.FindKey("VEL")) != null)
            {
                m_fVelNormal = pMsbAux.FindKeyedFloat("NORMAL");
                m_fVelRapida = pMsbAux.FindKeyedFloat("RAPIDA");
                m_fVelSuperRapida = pMsbAux.FindKeyedFloat("SUPER_RAPIDA");
                m_angVelGiro = TAngulo.MakeAnguloGrados(pMsbAux.FindKeyedFloat("GIRO"));

                CMsb pMsbTipoImpacto = pMsb.FindKey("TIPO_RECEPCION_IMPACTO");
                // A missing key becomes an empty string; then no impact manager is created and
                // iRes stays 1.
                pszAux = (pMsbTipoImpacto != null) ? pMsbTipoImpacto.GetStr() : string.Empty;
                if (pszAux.Length != 0)
                {
                    if (Base.strcmp(pszAux, "ENERGIA") == 0)
                    {
                        m_pGestorImpactos = new CGestorImpactosEnergia();
                    }
                    else if (Base.strcmp(pszAux, "EXACTO") == 0)
                    {
                        m_pGestorImpactos = new CGestorImpactosExacto();
                    }
                }

                if (m_pGestorImpactos != null)
                {
                    pMsbAux = pMsb.FindKey("RECEPTOR_IMPACTOS");

                    if (m_pGestorImpactos.Init(pMsbAux) == 0)
                    {
                        m_TipoGestor = m_pGestorImpactos.GetTipoGestor();
                        iRes = 0;
                    }
                }

                // The state manager is initialised only after an impact manager has succeeded, and
                // its result becomes the overall result.
                if (iRes == 0)
                {
                    pMsbAux = pMsb.FindKey("GESTOR_ESTADOS");
                    iRes = m_GestorEstados.Init(pMsbAux);
                }
            }
        }

        if (iRes == 0)
        {
            iRes = InitGestorAnimaciones(pMsb);
        }

        if (iRes == 0)
        {
            iRes = InitGestorPasajeros(pMsb);
        }

        // On any failure only the base part is ended. m_bActivo stays false from BorraVars, so Run
        // and most messages do nothing.
        if (iRes != 0)
        {
            base.End();
        }
        else
        {
            m_bActivo = true;
        }
        return (iRes);
    }

    /// <summary>
    /// Acts only when IsOk is true. The state manager is ended before the manager references are
    /// dropped, and the base is ended last.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            m_GestorEstados.End();
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// GetHabitaculo is dereferenced before any check, so the body needs a cabin on every tick,
    /// active or not.
    /// </summary>
    public override void Run()
    {
        TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();

        if (m_bActivo)
        {
            ReadVarsGestorAnims();

            // With no movement initiative the boat drops to idle; otherwise the driver's pose
            // follows forward or reverse.
            if (!m_pBicho.GetMotor().TengoIniciativaMovimiento())
            {
                NoMeQuieroMover(pConductor);
            }
            else
            {
                MeQuieroMover(pConductor);
            }
            
            if (m_pGestorPasajerosVehiculo != null)
            {
                // gestión pasajeros
                m_pGestorPasajerosVehiculo.Run();
            }

            // gestión del gestor mamboleo animaciones
            if (m_pGestorAnimVehiculo != null)
            {
                // Bobbing runs only when the preference allows it. Active suspension ends bobbing,
                // and a boat without movement initiative starts it.
                if (Globals.g_pPreferencias.HacerMamboleoVehiculosAgua())
                {
                    if (m_pGestorAnimVehiculo.SuspensionActiva())
                    {
                        if (m_pGestorAnimVehiculo.EstaEnModoMamboleo())
                        {
                            m_pGestorAnimVehiculo.FinalizaMamboleo();
                        }
                    }
                    else
                    {
                        if (!m_pGestorAnimVehiculo.EstaEnModoMamboleo() && !m_pBicho.GetMotor().TengoIniciativaMovimiento())
                        {
                            m_pGestorAnimVehiculo.ComienzaMamboleo();
                        }
                    }
                }

                // The velocity type is passed before the animation's Run, so this tick's animation
                // already uses it.
                m_pGestorAnimVehiculo.SetTipoVelocidad(m_TipoVel);
                m_pGestorAnimVehiculo.Run();    // animación
            }

            // gestión estados vehículo
            m_GestorEstados.Run();

            // Delayed gear change from OnInfoControl. With a configured delay of 10, the new state
            // is applied on the tenth Run after the request; a delay of 0 or less applies it on
            // the next Run.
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

            RunParticulas();
        }
        else if (m_bMuriendo)
        {
            // While dying, only animation and particles advance. The body stops being drawn once
            // the explosion animation and all particles have finished.
            m_pGestorAnimVehiculo.Run();    // animación

            RunParticulas();

            if (!m_pGestorAnimVehiculo.EstaExplosionando() && ParticulasAcabadas())
            {
                m_pBicho.GetAnimador().SetPintable(false);
                m_bMuriendo = false;
            }
        }

        // Runs in every branch, including after death, so the stillness flag keeps updating.
        ActualizaInfoCache();

        // The boat counts as moving when the motor's speed magnitude exceeds 0.5, whichever branch
        // ran.
        m_Info.SetEnMovimiento((Math.Abs(m_pBicho.GetMotor().GetVel()) > 0.5f));
    }

    /// <summary>
    /// Dispatches by message id and casts objParam to the type each handler expects; a payload of
    /// another type throws InvalidCastException. Most messages are ignored unless m_bActivo, and
    /// control messages are also ignored while m_bEstropeado.
    /// </summary>
    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        switch ((TMensaje)iMensaje)
        {
            case TMensaje.MSG_PILOTO_ARRANCAR:
                // A ghost body never starts its engine.
                if (m_bActivo && !m_pBicho.EsFantasma()) OnArranca((CBicho)(objParam));
                break;
            case TMensaje.MSG_PILOTO_APAGAR:
                if (m_bActivo) OnApaga((TPasajero)(objParam));
                break;
            case TMensaje.MSG_PILOTO_GOTO:
                if (m_bActivo && !m_bEstropeado) OnGoto((TMsgPilotoGoto)(objParam));
                break;
            case TMensaje.MSG_PILOTO_PARA:
                if (m_bActivo && !m_bEstropeado) OnPara();
                break;
            case TMensaje.MSG_PILOTO_BEG_CONTROL:
                if (m_bActivo) OnBegControl();
                break;
            case TMensaje.MSG_PILOTO_INFO_CONTROL:
                if (m_bActivo && !m_bEstropeado) OnInfoControl((TMsgPilotoInfoControl)(objParam));
                break;
            case TMensaje.MSG_PILOTO_END_CONTROL:
                if (m_bActivo) OnEndControl();
                break;
            case TMensaje.MSG_ERES_IMPACTADO:
                if (m_bActivo) OnEresImpactado((TMsgImpacto)(objParam));
                break;
            case TMensaje.MSG_COLISION_DINAMICA:
                if (m_bActivo) OnColisionDinamica((CBicho)(objParam));
                break;
            case TMensaje.MSG_HAS_SIDO_TELETRANSPORTADO:
                if (m_bActivo) OnHasSidoTeletransportado();
                break;

            // The three entry messages are handled in the same way.
            case TMensaje.MSG_PASAJERO_RECIENENTRADO:
                if (m_bActivo && m_pGestorPasajerosVehiculo != null)
                {
                    // pasajero acaba de entrar a través gestión estados vehículo
                    m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                }
                break;
            case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_INIT:
                if (m_bActivo && m_pGestorPasajerosVehiculo != null)
                {
                    // pasajero acaba de entrar a través gestión estados vehículo
                    m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                }
                break;
            case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA:
                if (m_bActivo && m_pGestorPasajerosVehiculo != null)
                {
                    // pasajero acaba de entrar a través gestión estados vehículo
                    m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                }
                break;
            // Unlike entries, exits are handled without checking m_bActivo, so they still go
            // through after an explosion has cleared it.
            case TMensaje.MSG_PASAJERO_RECIENSALIDO:
                if (m_pGestorPasajerosVehiculo != null)
                {
                    m_pGestorPasajerosVehiculo.GestionPasajeroSaliendo((TInfoPasajeroRecienSalido)objParam);
                }
                break;

            case TMensaje.MSG_PILOTO_INFORMA:
                if (m_bActivo && !m_bEstropeado)
                {
                    OnPilotoInforma((TMsgPilotoInforma)(objParam));
                }
                break;

            case TMensaje.MSG_REPARA_VEHICULO:
                if (m_bActivo)
                {
                    OnRepararVehiculo();
                }
                break;

            // These listed messages are accepted and ignored, the same as any unknown id.
            case TMensaje.MSG_IMPACTO_ANGULAR:
            case TMensaje.MSG_PILOTO_GIRA:
            case TMensaje.MSG_PILOTO_DISPARA_BICHO:
            case TMensaje.MSG_PILOTO_DISPARA_PUNTO:
            case TMensaje.MSG_PILOTO_ABORTA_DISPARO:
            case TMensaje.MSG_PILOTO_GIRA_TORRETA:
            case TMensaje.MSG_PILOTO_PARA_TORRETA:
            case TMensaje.MSG_PILOTO_ENDEREZA_TORRETA:
            case TMensaje.MSG_HAS_ACABADO_DE_SALIR:
            case TMensaje.MSG_PASAJERO_ENTRANDO_RECIENSALIDO:
            case TMensaje.MSG_HABITACULO_DESTRUIDO:
            default:
                break;
        }
    }

    /// <summary>
    /// Returns 0 only if the base attach and all four manager links succeed. The &amp;&amp; chain
    /// stops at the first failure and leaves the later managers unlinked. Init must have succeeded
    /// first, because every manager is used without a null check.
    /// </summary>
    public override int Attach(CBicho pBicho)
    {
        int iRes = 1;

        if (base.Attach(pBicho) == 0)
        {
            // Registers the body as a vehicle with m_Info as its type data, and m_Info points back
            // to the body.
            pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO, m_Info);
            pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_VEHICULO);
            pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_0);

            m_Info.SetPadre(pBicho);

            if (m_pGestorImpactos.Attach(m_pBicho) == 0 &&
                m_pGestorAnimVehiculo.LigaConGestorEstados(m_pBicho, m_GestorEstados) == 0 &&
                m_GestorEstados.Attach(pBicho) == 0 &&
                m_pGestorPasajerosVehiculo.LigaConGestorAnimVehiculo(m_pBicho, m_pGestorAnimVehiculo, m_GestorEstados) == 0)
            {
                iRes = 0;
            }
        }

        return (iRes);
    }
    /// <summary>
    /// Clears the vehicle type on the body before the base detach, then detaches each manager; it
    /// relies on Attach having set them all up.
    /// </summary>
    public override void Detach()
    {
        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);

        base.Detach();

        m_pGestorImpactos.Detach();
        m_pGestorAnimVehiculo.Detach();
        m_pGestorPasajerosVehiculo.Detach();

        m_GestorEstados.Detach();
    }

    /// <summary>
    /// Reset state: speeds zero, normal velocity type, inactive, no managers and no particle
    /// emitters. Init calls it before reading config, and Serialise calls it before reading a save.
    /// </summary>
    private void BorraVars()
    {
        m_fVelNormal = 0.0f;
        m_fVelRapida = 0.0f;
        m_fVelSuperRapida = 0.0f;
        m_angVelGiro.SetZero();
        m_TipoVel = TTipoVelVeh.VEL_NORMAL;

        m_pGestorImpactos = null;

        m_bUltimaDireccionRetroceso = false;
        m_pGestorAnimVehiculo = null;
        m_vec3UltimaPos = TVector3.Zero;
        m_angUltimoAngulo.SetZero();
        m_pGestorPasajerosVehiculo = null;

        m_iCounter = 0;
        m_iNumTicksPeticionCambioMarchaLargaACorta = 0;
        m_bEstoyEsperandoEstadoEspecial = false;
        m_bEstadoEspecialMoviendose = false;

        m_bActivo = false;
        m_bMuriendo = false;
        m_EstadoAlPausar = TEstadoMovVehiculo.ST_INACTIVO;
        m_bOldMoviHaciaAtras = false;
        m_bGestionRailes = false;
        m_bArrancarInicialmente = false;

        m_bEsperandoActivacionCache = false;
        m_uCacheTicksRetardoActivacion = 0;
        m_bUltimoEstadoCache = false;

        m_bEstropeado = false;

        m_pParticulas = null;
        m_nManguerasL = m_nManguerasR = 0;
        m_aOffsetsManguerasL = null;
        m_aOffsetsManguerasR = null;
    }
    /// <summary>
    /// Drops the references to the managers and particle data created in Init. m_GestorEstados is
    /// kept because it lives as long as the object and End ends it separately.
    /// </summary>
    private void LiberaVars()
    {
        m_pGestorImpactos = null;
        m_pGestorAnimVehiculo = null;
        m_pGestorPasajerosVehiculo = null;

        m_aOffsetsManguerasL = null;
        m_aOffsetsManguerasR = null;
        m_pParticulas = null;

    }

    /// <summary>
    /// With COMIENZAARRANCADO set, the boat enters the starting state right after init, without a
    /// pilot message.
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
    }

    public override void PostCarga()
    {
    }

    /// <summary>
    /// Starts only from ST_INACTIVO and only for a body the cabin accepts as driver; start requests
    /// while already running do nothing.
    /// </summary>
    private void OnArranca(CBicho pBicho)
    {
        if (pBicho != null &&
            m_pBicho.GetHabitaculo() != null && m_pBicho.GetHabitaculo().PuedeConducirme(pBicho) &&
            m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_INACTIVO)
        {
            // por ahora si el piloto me pide que arranque pues arranco, pero habría que comprobar si esto puede pasar
            m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_ARRANCANDO);
        }
    }
    /// <summary>
    /// Only the passenger in the driver's seat can switch the boat off, and only when it is not
    /// already inactive.
    /// </summary>
    private void OnApaga(TPasajero pPasajero)
    {
        if (pPasajero != null &&
            pPasajero.pAsiento != null && pPasajero.pAsiento.bUsadoPorConductor &&
            m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_INACTIVO)
        {
            m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_APAGANDO);
        }
    }
    /// <summary>
    /// Ignored while passengers get in or out, or while switching off. Normal speed gives
    /// ST_MOVIENDOSE; both turbo levels give ST_MOVIENDOSE_RAPIDO and differ only in the speed sent
    /// to the motor.
    /// </summary>
    private void OnGoto(TMsgPilotoGoto pParam)
    {
        float fVelocidad = 0;
        bool bTurbo = false;
        // If velDeseada matches none of the cases, the motor gets speed 0 without turbo and the
        // state becomes ST_INACTIVO.
        TEstadoMovVehiculo EstadoNuevo = TEstadoMovVehiculo.ST_INACTIVO;
        if (!m_pGestorPasajerosVehiculo.HayPasajerosEntrandoOSaliendo() && m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_APAGANDO)
        {
            m_TipoVel = pParam.velDeseada;
            switch (m_TipoVel)
            {
                case TTipoVelVeh.VEL_NORMAL:
                    fVelocidad = m_fVelNormal;
                    bTurbo = false;
                    EstadoNuevo = TEstadoMovVehiculo.ST_MOVIENDOSE;
                    break;

                case TTipoVelVeh.VEL_TURBO:
                    fVelocidad = m_fVelRapida;
                    bTurbo = true;
                    EstadoNuevo = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
                    break;

                case TTipoVelVeh.VEL_SUPER_TURBO:
                    fVelocidad = m_fVelSuperRapida;
                    bTurbo = true;
                    EstadoNuevo = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
                    break;
            }
            
            m_pBicho.GetMotor().GotoVehiculo(pParam.vec3DestPos, fVelocidad, bTurbo);

            m_GestorEstados.SetEstadoMovimiento(EstadoNuevo);
        }
    }
    /// <summary>
    /// The motor is told to stop in every case; state and pose change only if the state manager
    /// reports movement.
    /// </summary>
    private void OnPara()
    {
        TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();

        m_pBicho.GetMotor().Para();
        if (m_GestorEstados.EstoyMoviendome())
        {
            m_TipoVel = TTipoVelVeh.VEL_NORMAL;

            if (pConductor != null) 
            {
                // Going idle needs a driver. Without one the state stays as it was, and only the
                // velocity type and the direction flag reset.
                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);

                if (pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
                {
                    pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                }
            }
            m_bUltimaDireccionRetroceso = false;
        }
    }
    /// <summary>
    /// Hands the turn speed and the three speeds to the motor for direct control; the last argument
    /// is always 0.
    /// </summary>
    private void OnBegControl()
    {
        m_pBicho.GetMotor().BegControl(m_angVelGiro, m_fVelNormal, m_fVelRapida, m_fVelSuperRapida, 0.0f);
    }
    /// <summary>
    /// Turns key flags into a bit mask for the motor: up 1, down 2, left 4, right 8, plus 64 for
    /// turbo or 128 for super turbo. Nothing is sent when no key is held, while passengers move in
    /// or out, or while switching off.
    /// </summary>
    private void OnInfoControl(TMsgPilotoInfoControl pControl)
    {
        uint uKeys = 0;
        // Snapshot of the pending flag at entry. If a delayed change is already running, this call
        // neither restarts it nor sets a state directly.
        bool bEstoyEsperandoEstadoEspecial = m_bEstoyEsperandoEstadoEspecial;

        if (pControl.bLeftKey)
        {
            uKeys |= 4u;
        }
        if (pControl.bRightKey)
        {
            uKeys |= 8u;
        }
        if (pControl.bUpKey)
        {
            uKeys |= 1u;
        }
        if (pControl.bDownKey)
        {
            uKeys |= 2u;
        }


        if (uKeys != 0 &&
            !m_pGestorPasajerosVehiculo.HayPasajerosEntrandoOSaliendo() && m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_APAGANDO)
        {

            // parte gestion estados
            if (pControl.bTurbo)
            {
                m_TipoVel = TTipoVelVeh.VEL_TURBO;
            }
            else if (pControl.bSuperTurbo)
            {
                m_TipoVel = TTipoVelVeh.VEL_SUPER_TURBO;
            }
            else
            {
                m_TipoVel = TTipoVelVeh.VEL_NORMAL;
            }

            // The state changes only when exactly one of up or down is held; both or neither leave
            // the state alone, but the keys are still sent.
            if (((uKeys & 1u) != 0) ^ ((uKeys & 2u) != 0))
            {
                // The direction flag is updated only while not yet moving.
                if (!m_GestorEstados.EstoyMoviendome())
                {
                    if ((uKeys & 1u) != 0)
                        m_bUltimaDireccionRetroceso = true;
                    else if ((uKeys & 2u) != 0)
                        m_bUltimaDireccionRetroceso = false;
                }

                // Compruebo si tengo que esperar antes de empezar con el nuevo estado            
                if (!bEstoyEsperandoEstadoEspecial)
                {
                    m_bEstoyEsperandoEstadoEspecial = true;
                    // A delay is kept only when leaving a fast state. From ST_MOVIENDOSE_RAPIDO
                    // without turbo it waits and then goes to ST_MOVIENDOSE; from
                    // ST_MOVIENDOSE_SUPER_RAPIDO without super turbo it waits and then goes to
                    // ST_MOVIENDOSE_RAPIDO. Any other case cancels the wait at once.
                    m_iCounter = m_iNumTicksPeticionCambioMarchaLargaACorta;
                    if (!pControl.bTurbo && m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO)
                    {
                        // quiero pasarme a marcha corta
                        m_bEstadoEspecialMoviendose = true;
                    }
                    else if (!pControl.bSuperTurbo && m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO)
                    {
                        // quiero pasarme a marcha larga
                        m_bEstadoEspecialMoviendose = false;
                    }
                    else
                    {
                        m_bEstoyEsperandoEstadoEspecial = false;
                    }
                }

                // With no delay pending, the state follows the velocity type directly; for
                // example, super turbo gives ST_MOVIENDOSE_SUPER_RAPIDO.
                if (!m_bEstoyEsperandoEstadoEspecial)
                {
                    // PONEMOS EL NUEVO ESTADO

                    TEstadoMovVehiculo estado = TEstadoMovVehiculo.ST_INACTIVO;
                    switch (m_TipoVel)
                    {
                        case TTipoVelVeh.VEL_NORMAL:
                            estado = TEstadoMovVehiculo.ST_MOVIENDOSE;
                            break;

                        case TTipoVelVeh.VEL_TURBO:
                            estado = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
                            break;

                        case TTipoVelVeh.VEL_SUPER_TURBO:
                            estado = TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO;
                            break;
                    }

                    m_GestorEstados.SetEstadoMovimiento(estado);
                }
            }

            // parte gestion piloto
            switch (m_TipoVel)
            {
                // Turbo bits are added after the state logic, so the motor sees the velocity type
                // chosen in this call; for example, up plus turbo sends 1 | 64 = 65.
                case TTipoVelVeh.VEL_TURBO:
                    uKeys |= 64u;
                    break;

                case TTipoVelVeh.VEL_SUPER_TURBO:
                    uKeys |= 128u;
                    break;

            }

            m_pBicho.GetMotor().RecibeEstadoTeclas(uKeys);
        }
    }
    /// <summary>
    /// Ends the direct control started by OnBegControl.
    /// </summary>
    private void OnEndControl()
    {
        m_pBicho.GetMotor().EndControl();
    }

    private void OnHasSidoTeletransportado()
    {
    }

    /// <summary>
    /// Damage is skipped only when the game is invulnerable, the body has bando 0, and its cabin is
    /// missing or has allies. Otherwise the impact manager receives the impact.
    /// </summary>
    private void OnEresImpactado(TMsgImpacto pImpacto)
    {
        if (!Globals.g_pJuego.IsInvulnerable() || m_pBicho.GetTipoBando() != 0u || (m_pBicho.GetHabitaculo() != null && m_pBicho.GetHabitaculo().CalcNumAliados() == 0))
        {
            m_pGestorImpactos.RecibeImpacto(pImpacto);

            // comprobamos hay explosión
            if (m_bActivo && m_pGestorImpactos.HayExplosion())
            {
                // The m_bActivo check lets the explosion sequence run only once; later impacts
                // still reach the impact manager but change nothing here.
                m_bActivo = false;
                m_bMuriendo = true;

                m_pBicho.GetHabitaculo().InformaExplosion();
                m_pBicho.GetEncuesta().MeHeMuerto();
                m_pBicho.GetFlags().Set(1u);

                m_pGestorAnimVehiculo.InformaExplosionado();
                m_pBicho.GetMotor().Muerete();
                m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO);

                // State is set to inactive after the motor is killed, so no movement state remains
                // for the death tick.
                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_INACTIVO);

                uint ENM_LISTA_X = 5u;
                Globals.g_pMundo.SacaBichoDeListas(m_pBicho, ENM_LISTA_X, true);

                m_pBicho.SetTipoBando(2u);
            }
        }
    }

    /// <summary>
    /// Only buoys matter. At full retention (1 or more), retention drops to |cos(d)| * 0.55, where
    /// d is the difference between the heading and the direction from buoy to boat: d = 0 gives
    /// 0.55 and d = 90 degrees gives 0. Below full, each hit multiplies retention by 0.87 and
    /// clamps it to 0.32..1; for example, 0.5 becomes 0.435 and 0.35 becomes 0.32.
    /// </summary>
    private void OnColisionDinamica(CBicho pColision)
    {
        if (pColision != null && pColision.GetTipoBicho() == TipoBicho.TPB_BOYA)
        {
            // The motor must be a CMotorLanchaMotora; the cast throws InvalidCastException
            // otherwise.
            if (((CMotorLanchaMotora)m_pBicho.GetMotor()).GetVelRetencion() >= 1.0f) {
                TAngulo ang = new TAngulo();
                ang.SetFromVector(m_pBicho.GetPos().x - pColision.GetPos().x, m_pBicho.GetPos().y - pColision.GetPos().y);

                TAngulo diff = new TAngulo();
                diff.CopyFrom(ang.GetDistancia(m_pBicho.GetAngulo()));

                float fTope = Math.Abs(diff.Cos() * 0.55f);
                ((CMotorLanchaMotora)m_pBicho.GetMotor()).SetVelRetencion(fTope);
            } else {
                ((CMotorLanchaMotora)m_pBicho.GetMotor()).SetVelRetencion(Math.Max(0.32f, ((CMotorLanchaMotora)m_pBicho.GetMotor()).GetVelRetencion() * 0.87f));
                ((CMotorLanchaMotora)m_pBicho.GetMotor()).SetVelRetencion(Math.Min(1.0f, ((CMotorLanchaMotora)m_pBicho.GetMotor()).GetVelRetencion()));
            }
        }
    }

    /// <summary>
    /// Mirrors pilot actions into the state manager and keeps the driver's pose in step; stopping
    /// and pausing show the forward-driving animation.
    /// </summary>
    private void OnPilotoInforma(TMsgPilotoInforma pParam)
    {
        TPasajero pConductor;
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
                if (pConductor != null && pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
                {
                    pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                }
                break;
            case TEnmAccionPiloto.AP_PAUSA:
                pConductor = m_pBicho.GetHabitaculo().GetpConductor();
                // Pause saves the current state and whether the motor wanted reverse, so
                // AP_DESPAUSA can restore both. A second pause before resuming overwrites the
                // saved values.
                m_EstadoAlPausar = m_GestorEstados.GetEstadoMovimiento();
                m_bOldMoviHaciaAtras = Retrocediendo();
                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
                if (pConductor != null && pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
                {
                    pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                }
                break;
            case TEnmAccionPiloto.AP_DESPAUSA:
                pConductor = m_pBicho.GetHabitaculo().GetpConductor();
                m_GestorEstados.SetEstadoMovimiento(m_EstadoAlPausar);
                if (pConductor != null && pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
                {
                    if (m_bOldMoviHaciaAtras)
                    {
                        pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1.0f, 1.0f);
                    }
                    else
                    {
                        pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                    }
                }

                break;
            default:
                break;

        }
    }

    /// <summary>
    /// Clears the broken flag so control messages are accepted again.
    /// </summary>
    private void OnRepararVehiculo()
    {
        m_bEstropeado = false;
    }

    /// <summary>
    /// Creates the animation manager, initialises it from GESTOR_ANIMACIONES, and returns that
    /// Init's result, with 0 meaning success.
    /// </summary>
    private int InitGestorAnimaciones(CMsb pMsb)
    {
        CMsb pDatos;
        int iRes = 1;

        pDatos = pMsb.FindKey("GESTOR_ANIMACIONES");
        m_pGestorAnimVehiculo = new CGestorAnimVehiculo();
        if (m_pGestorAnimVehiculo != null)
        {
            iRes = m_pGestorAnimVehiculo.Init(pDatos);
        }

        return (iRes);

    }
    /// <summary>
    /// Creates the passenger manager, initialises it from GESTOR_PASAJEROS, and returns that Init's
    /// result.
    /// </summary>
    private int InitGestorPasajeros(CMsb pMsb)
    {
        CMsb pDatos;

        pDatos = pMsb.FindKey("GESTOR_PASAJEROS");
        m_pGestorPasajerosVehiculo = new CGestorPasajerosVehiculo();
        return (m_pGestorPasajerosVehiculo.Init(pDatos));
    }

    private void ReadVarsGestorAnims()
    {
    }
    /// <summary>
    /// Reverse means the motor's desired speed is negative; a desired speed of exactly 0 counts as
    /// forward.
    /// </summary>
    private bool Retrocediendo()
    {
        return (m_pBicho.GetMotor().GetVelDeseada() < 0.0f);
    }

    /// <summary>
    /// Still means position and angle exactly equal to last tick's, with no tolerance, and the
    /// animation, passenger and state managers plus the particles all reporting quiet. The last
    /// position is stored every tick, whatever the outcome.
    /// </summary>
    private void ActualizaInfoCache()
    {
        bool bQuieto = false;

        if (m_vec3UltimaPos.x == m_pBicho.GetPos().x &&
            m_vec3UltimaPos.y == m_pBicho.GetPos().y &&
            m_vec3UltimaPos.z == m_pBicho.GetPos().z &&
            (m_angUltimoAngulo.EsIgual(m_pBicho.GetAngulo())))
        {
            bQuieto = true;
        }
        m_vec3UltimaPos = m_pBicho.GetPos();
        m_angUltimoAngulo.Set(m_pBicho.GetAngulo());

        bQuieto = (bQuieto && m_pGestorAnimVehiculo.Quieto() && m_pGestorPasajerosVehiculo.Quieto() && m_GestorEstados.Quieto() && ParticulasAcabadas());

        PonQuieto(bQuieto);
    }
    /// <summary>
    /// Debounces stillness before Anim_Quieto sees it. The first still tick starts a 6-tick
    /// countdown and reports not still, ticks 2 to 7 keep reporting not still, and the eighth
    /// consecutive still tick reports still. Any movement during the wait cancels it, and once
    /// still is reported it stays until a moving tick.
    /// </summary>
    private void PonQuieto(bool bQuieto)
    {
        bool bNuevoEstado = bQuieto;

        if (m_bEsperandoActivacionCache)
        {
            // estoy esperando a que se active la cache
            if (!bNuevoEstado)
            {
                // he rectificado y seguimos sin estar quietos
                m_bEsperandoActivacionCache = false;
            }
            else
            {
                // seguimos quietos, vemos si ha caducado el tiempo de espera
                if (m_uCacheTicksRetardoActivacion-- > 0)
                {
                    // aún hay que esperar un poco mas
                    bNuevoEstado = false;
                }
                else
                {
                    // The post-decrement has taken the unsigned counter below zero here, but the
                    // counter is set again before the next wait.
                    m_bEsperandoActivacionCache = false;
                    // dejamos bNuevoEstado a true
                }
            }
        }
        else
        {
            if (bNuevoEstado && !m_bUltimoEstadoCache)
            {
                // se pone a quieto, activo la espera
                m_bEsperandoActivacionCache = true;
                m_uCacheTicksRetardoActivacion = CACHE_TICKS_RETARDO_ACTIVACION;
                bNuevoEstado = false;
            }
        }

        m_pBicho.Anim_Quieto(bNuevoEstado);
        // Stores what was reported, not what was measured, so the next still tick after a
        // cancelled wait starts a new wait.
        m_bUltimoEstadoCache = bNuevoEstado;
    }

    /// <summary>
    /// Runs when the motor has no movement initiative. A moving boat drops to idle, any pending
    /// gear change is cancelled, and a driver shown reversing is switched to the forward pose.
    /// </summary>
    private void NoMeQuieroMover(TPasajero pConductor)
    {
        if (!m_bGestionRailes)
        {
            if (m_GestorEstados.EstoyMoviendome())
            {
                if (pConductor != null)
                {
                    m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
                    m_bEstoyEsperandoEstadoEspecial = false;

                    if (m_bUltimaDireccionRetroceso)
                    {
                        // Si no le metemos ningún estado el conductor seguirá en marcha atrás
                        if (pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
                        {
                            pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                        }
                    }
                }

                // Reset even without a driver, so the next movement starts from forward.
                m_bUltimaDireccionRetroceso = false;
            }
        }
    }
    /// <summary>
    /// With movement initiative, swaps the driver between forward and reverse poses only when the
    /// direction changes. When not yet moving, only a switch into reverse changes the pose; a
    /// switch back to forward only updates the flag.
    /// </summary>
    private void MeQuieroMover(TPasajero pConductor)
    {
        if (!m_bGestionRailes)
        {
            if (m_GestorEstados.EstoyMoviendome())
            {
                // GESTION MARCHA ADELANTE / ATRÁS / ROTAR. ACTUALIZAMOS LA ANIMACION SI NO HABÍA VARIDO

                bool bRetrocediendo = Retrocediendo();
                if (m_bUltimaDireccionRetroceso != bRetrocediendo)
                {
                    if (pConductor != null && pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
                    {
                        if (bRetrocediendo)
                        {
                            pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1.0f, 1.0f);
                        }
                        else
                        {
                            pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
                        }
                    }

                    // Updated even when the pose could not be set, so the change is not retried on
                    // later ticks.
                    m_bUltimaDireccionRetroceso = bRetrocediendo;
                }
            }
            else if (pConductor != null)
            {
                // GESTION MARCHA ADELANTE / ATRÁS / ROTAR CUANDO NO SE MUEVE EL BICHO
                bool bRetrocediendo = Retrocediendo();
                if (m_bUltimaDireccionRetroceso != bRetrocediendo)
                {
                    if (bRetrocediendo &&
                        pConductor.pAsiento != null &&
                        pConductor.pAsiento.bPintable)
                    {
                        pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1.0f, 1.0f);
                    }

                    m_bUltimaDireccionRetroceso = bRetrocediendo;
                }
            }
        }
    }

    /// <summary>
    /// Reads wake emitter offsets. The left side is used only when L_AVANZAR and L_RETROCEDER have
    /// the same nonzero number of entries; then two slots are made, index 0 from the first forward
    /// entry and index 1 from the first reverse entry.
    /// </summary>
    private void CargaPosicionesParticulas(CMsb pMsb)
    {
        CMsb pJson_R_AVANZAR, pJson_R_RETROCEDER;
        CMsb pMsbAux;

        pMsbAux = pMsb.FindKey("POSICIONES_PARTICULAS_L_AVANZAR");
        CMsb pDatos = pMsb.FindKey("POSICIONES_PARTICULAS_L_RETROCEDER");

        int iDatosLI = 0, iDatosLR = 0;
        if (pMsbAux != null)
        {
            iDatosLI= pMsbAux.GetNumIndexed();
        }
        if (pDatos !=null)
        {
            iDatosLR = pDatos.GetNumIndexed();
        }
        if (iDatosLI == iDatosLR && iDatosLI > 0)
        {
            m_nManguerasL = 2;
        }

        // Posiciones mangueras Kawasaki izquierda
        if (m_nManguerasL > 0)
        {
            m_aOffsetsManguerasL = new TVector3[m_nManguerasL];

            // The count holds both halves, so the loop runs over half of it, writing forward
            // offsets at i and reverse offsets at i + half.
            for (int i=0; i < m_nManguerasL >> 1; i++)
            {
                //Adelante
                pMsbAux.GetByIndex(i).GetVector3(ref m_aOffsetsManguerasL[i]);
                //Atrás
                pDatos.GetByIndex(i).GetVector3(ref m_aOffsetsManguerasL[i + (m_nManguerasL >> 1)]);
            }
        }

        pJson_R_AVANZAR = pMsb.FindKey("POSICIONES_PARTICULAS_R_AVANZAR");
        pJson_R_RETROCEDER = pMsb.FindKey("POSICIONES_PARTICULAS_R_RETROCEDER");

        int nDatosRI = 0, nDatosRR = 0;
        if (pJson_R_AVANZAR != null)
        {
            nDatosRI = pJson_R_AVANZAR.GetNumIndexed();
        }
        if (pJson_R_RETROCEDER != null)
        {
            nDatosRR = pJson_R_RETROCEDER.GetNumIndexed();
        }

        // For the right side, equal counts set m_nManguerasR to 0, and the right array is built
        // only when m_nManguerasR is positive.
        if (nDatosRI == nDatosRR)
        {
            m_nManguerasR = 0;
        }

        // Posiciones mangueras Kawasaki derecha
        if (m_nManguerasR > 0)
        {
            m_aOffsetsManguerasR = new TVector3[m_nManguerasR];

            for (int i = 0; i < m_nManguerasR >> 1; i++)
            {
                //Adelante
                pJson_R_AVANZAR.GetByIndex(i).GetVector3(ref m_aOffsetsManguerasR[i]);
                //Atrás
                pJson_R_RETROCEDER.GetByIndex(i).GetVector3(ref m_aOffsetsManguerasR[i + (m_nManguerasR >> 1)]);
            }
        }
    }

    /// <summary>
    /// Creates the particle manager once per burst, sized for all slots of both sides. It places
    /// particles at the offsets from the half matching m_bParticulasRetroceder at that moment, each
    /// offset rotated by the boat's heading around Z and added to the boat position.
    /// </summary>
    private void ActivaParticulas()
    {
        if (m_pParticulas == null)
        {
            if (m_nManguerasL > 0 || m_nManguerasR > 0)
            {
                m_pParticulas = new CGestorParticulas();
                if (m_pParticulas.Init((uint)m_pBicho.GetSector().GetIndiceEscenario(), m_pBicho.GetPos(), m_pBicho.GetAngulo(),
                    (uint)(m_nManguerasL + m_nManguerasR), -1.0f, -1.0f, true) == 0)
                {
                    TVector3 vPos = new TVector3();
                    float fSen, fCoss;
                    m_pBicho.GetAngulo().SinCos(out fSen, out fCoss);

                    int nndex;

                    // The start index jumps to the second half when reversing; with two left
                    // slots, forward uses offset 0 and reverse uses offset 1.
                    int iEmpIzquierdas = m_bParticulasRetroceder ? m_nManguerasL >> 1 : 0;
                    int iEmpDerechas = m_bParticulasRetroceder ? m_nManguerasR >> 1 : 0;

                    int i = 0;
                    for (nndex = 0; nndex < m_nManguerasL >> 1; nndex++)
                    {
                        GlobalMembers.RotateVectorZ(ref vPos, m_aOffsetsManguerasL[nndex + iEmpIzquierdas], fCoss, fSen);
                        GlobalMembers.AddVector(ref vPos, vPos, m_pBicho.GetPos());

                        // Particles are numbered in one sequence: left emitters first, then the
                        // right ones.
                        m_pParticulas.SetParticula(i, 3, vPos, TVector3.Zero, 0, -1);
                        i++;
                    }
                    for (nndex = 0; nndex < m_nManguerasR >> 1; nndex++)
                    {
                        GlobalMembers.RotateVectorZ(ref vPos, m_aOffsetsManguerasR[nndex + iEmpDerechas], fCoss, fSen);
                        GlobalMembers.AddVector(ref vPos, vPos, m_pBicho.GetPos());

                        m_pParticulas.SetParticula(i, 3, vPos, TVector3.Zero, 0, -1);
                        i++;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Tells an existing manager to stop emitting; it stays referenced until RunParticulas sees it
    /// finished.
    /// </summary>
    private void DesactivaParticulas()
    {
        if (m_pParticulas != null)
        {
            m_pParticulas.DesactivaParticulas();
        }
    }

    /// <summary>
    /// Each tick decides from the motor's velocity whether wake particles should run. While a
    /// manager exists, it moves the manager with the boat and discards it once finished.
    /// </summary>
    private void RunParticulas()
    {
        if (m_pBicho != null && m_pBicho.GetMotor() != null)
        {
            if (m_pParticulas != null)
                if (m_pBicho.m_nEscenario != m_pParticulas.GetEscenario())
                {
                    // A manager from another scenario is dropped without being stopped, so a new
                    // one is created in the current scenario if movement continues.
                    m_pParticulas = null;
                }

            TVector2 vVel = new TVector2();
            TAngulo angVel = new TAngulo();

            // A dead motor counts as motionless, so the wake winds down after an explosion.
            if (m_pBicho.GetMotor().EstaMuerto())
            {
                vVel = TVector2.Zero;
                angVel = TAngulo.c_ZeroAng;
            }
            else
            {
                vVel = m_pBicho.GetMotor().GetVecVel();
                angVel = m_pBicho.GetMotor().GetVelAng();
            }

            // Comparing squared length with the squared threshold avoids a square root: a speed of
            // 1.3 gives 1.69 > 1.44 and runs particles, while 1.1 gives 1.21 and does not.
            bool bMovimiento = (GlobalMembers.Mod2Vector(vVel) > (UMBRAL_VELOCIDAD_PARTICULAS * UMBRAL_VELOCIDAD_PARTICULAS));
            bool bGiro = (Math.Abs(angVel.GetGrados()) > UMBRAL_VELANGULAR_PARTICULAS);

            if (bMovimiento || bGiro)
            {
                m_bParticulasRetroceder = false;
                if (bMovimiento)
                {
                    TAngulo angVelocidad = new TAngulo();
                    angVelocidad.SetAtan2(vVel.y, vVel.x);

                    // Velocity more than 60 degrees off the heading counts as reversing; turning
                    // on the spot keeps the forward setting.
                    if (angVelocidad.GetDistancia(m_pBicho.GetAngulo()).EsMayorQue(TAngulo.c_60_Ang))
                    {
                        m_bParticulasRetroceder = true;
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
                float fVel = m_pBicho.GetMotor().EstaMuerto() ? 0.0f : Math.Abs(m_pBicho.GetMotor().GetVel());
                m_pParticulas.SetPos(m_pBicho.GetPos());
                TAngulo angParticulas = new TAngulo();
                // In reverse the whole emitter is turned 180 degrees from the heading.
                angParticulas.SetSuma(m_pBicho.GetAngulo(), m_bParticulasRetroceder ? TAngulo.c_180_Ang : TAngulo.c_ZeroAng);
                m_pParticulas.SetAngulo(angParticulas);

                // Alpha grows with speed and is capped: speed 5 gives 5 * 1.2 / 6 = 1.0, and speed
                // 10 would give 2.0 and is cut to 1.5.
                float fAlpha = fVel * UMBRAL_VELOCIDAD_PARTICULAS / 6.0f;
                fAlpha = (fAlpha > 1.5f) ? 1.5f : fAlpha;

                TVector3 vec3Avance = new TVector3();
                TVector3 vec3Retroceso = new TVector3();
                TVector3 vec3Aux = new TVector3();

                float fSen, fCoss;
                m_pBicho.GetAngulo().SinCos(out fSen, out fCoss);

                // Forward direction (-sin, cos) scaled by alpha, and its exact opposite.
                GlobalMembers.SetVector(ref vec3Avance, -fSen * fAlpha, fCoss * fAlpha, 0.0f);
                GlobalMembers.SetVector(ref vec3Retroceso, fSen * fAlpha, -fCoss * fAlpha, 0.0f);

                // Actualización particulas mangueras Kawasaki izquierda
                int iEmpMangIzq = m_bParticulasRetroceder ? m_nManguerasL >> 1 : 0;

                int i = 0;
                // Only the left emitters are refreshed here; each gets the body's position and
                // direction.
                for (int j = 0; j < m_nManguerasL >> 1; j++)
                {
                    GlobalMembers.RotateVectorZ(ref vec3Aux, m_aOffsetsManguerasL[j + iEmpMangIzq], fCoss, fSen);
                    GlobalMembers.AddVector(ref vec3Aux, vec3Aux, m_pBicho.GetPos());
                    m_pParticulas.UpdatePosParticula(i, GameToUnity.UpdateToBodgedPos(m_pBicho.GetPos()));
                    m_pParticulas.UpdateDirParticula(i, m_pBicho);
                    i++;
                }

                m_pParticulas.Run();

                // A finished manager is dropped so the next movement creates a fresh one in
                // ActivaParticulas.
                if (m_pParticulas.IsFinished())
                {
                    m_pParticulas = null;
                }

            }
        }
    }

    /// <summary>
    /// Having no manager counts as finished, which lets the death sequence and the stillness check
    /// end when no particles were ever made.
    /// </summary>
    private bool ParticulasAcabadas()
    {
        return (m_pParticulas == null || m_pParticulas.IsFinished());
    }

    /// <summary>
    /// Last step of Serialise. On read it recreates the impact manager from the saved m_TipoGestor
    /// and relinks the deserialised passenger and animation managers to m_GestorEstados; then the
    /// impact manager writes or reads its own data. An unknown gestor type leaves the manager null,
    /// and no impact data is handled.
    /// </summary>
    private int MiSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // INICIALIZA GESTOR IMPACTOS
            switch (m_TipoGestor)
            {
                case CGestorImpactosBase.TTipoGestor.TG_ENERGIA:
                    m_pGestorImpactos = new CGestorImpactosEnergia();
                    break;
                case CGestorImpactosBase.TTipoGestor.TG_EXACTO:
                    m_pGestorImpactos = new CGestorImpactosExacto();
                    break;
            }

            // UNA VEZ CREADO LOS GESTORES LEGIBLES, LIGAMOS CON EL GESTOR DE ESTADOS

            m_pGestorPasajerosVehiculo.AssignGestorEstadosVehiculo(m_GestorEstados);
            m_pGestorPasajerosVehiculo.AssignGestorAnimVehiculo(m_pGestorAnimVehiculo);
            m_pGestorAnimVehiculo.AssignGestorEstadosVehiculo(m_GestorEstados);


            // Re-registers m_Info on the body in the same way Attach does.
            m_pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO, m_Info);
            m_Info.SetPadre(m_pBicho);
        }
        if (m_pGestorImpactos != null)
        {
            m_pGestorImpactos.Serialise(_pRW);
        }

        return (0);
    }

    /// <summary>
    /// Writes or reads fields in one fixed sequence shared by both directions, so any reorder or
    /// insertion makes earlier data land in the wrong fields. Enums pass through as bytes, and
    /// fields are handled only when IsOk holds after the base part.
    /// </summary>
    override public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // Reading starts from reset defaults, so fields that are not stored keep those
            // defaults.
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_fVelNormal = _pRW.savType(m_fVelNormal);
            m_fVelRapida = _pRW.savType(m_fVelRapida);
            m_fVelSuperRapida = _pRW.savType(m_fVelSuperRapida);
            m_angVelGiro = _pRW.savType(m_angVelGiro);
            m_TipoVel = (TTipoVelVeh)_pRW.savType((byte)m_TipoVel);

            m_TipoGestor = (CGestorImpactosBase.TTipoGestor)_pRW.savType((byte)m_TipoGestor);

            m_bUltimaDireccionRetroceso = _pRW.savType(m_bUltimaDireccionRetroceso);

            // Manager instances are saved whole; MiSav restores their links to the other managers.
            _pRW.savSerialiseInstance<CGestorAnimVehiculo>(ref m_pGestorAnimVehiculo);
            m_vec3UltimaPos = _pRW.savType(m_vec3UltimaPos);
            m_angUltimoAngulo = _pRW.savType(m_angUltimoAngulo);
            _pRW.savSerialiseInstance<CGestorPasajerosVehiculo>(ref m_pGestorPasajerosVehiculo);

            m_GestorEstados.Serialise(_pRW);

            m_iCounter = _pRW.savType(m_iCounter);
            m_iNumTicksPeticionCambioMarchaLargaACorta = _pRW.savType(m_iNumTicksPeticionCambioMarchaLargaACorta);
            m_bEstoyEsperandoEstadoEspecial = _pRW.savType(m_bEstoyEsperandoEstadoEspecial);
            m_bEstadoEspecialMoviendose = _pRW.savType(m_bEstadoEspecialMoviendose);

            m_bActivo = _pRW.savType(m_bActivo);
            m_bMuriendo = _pRW.savType(m_bMuriendo);
            m_EstadoAlPausar = (TEstadoMovVehiculo)_pRW.savType((byte)m_EstadoAlPausar);
            m_bOldMoviHaciaAtras = _pRW.savType(m_bOldMoviHaciaAtras);
            m_bGestionRailes = _pRW.savType(m_bGestionRailes);

            m_Info.Serialise(_pRW);

            m_bEsperandoActivacionCache = _pRW.savType(m_bEsperandoActivacionCache);
            m_uCacheTicksRetardoActivacion = _pRW.savType(m_uCacheTicksRetardoActivacion);
            m_bUltimoEstadoCache = _pRW.savType(m_bUltimoEstadoCache);

            m_bEstropeado = _pRW.savType(m_bEstropeado);

            m_fFactorFrenadaChoque = _pRW.savType(m_fFactorFrenadaChoque);

            m_bParticulasRetroceder = _pRW.savType(m_bParticulasRetroceder);
            m_nManguerasL = _pRW.savType(m_nManguerasL);
            m_nManguerasR = _pRW.savType(m_nManguerasR);
            m_aOffsetsManguerasL = _pRW.savStandardSerialise(m_aOffsetsManguerasL);
            m_aOffsetsManguerasR = _pRW.savStandardSerialise(m_aOffsetsManguerasR);

            // Must stay last, because on read it depends on m_TipoGestor and the manager instances
            // read above.
            MiSav(_pRW);
        }

        return (0);
    }
}
