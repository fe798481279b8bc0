/*
 * Animates an armoured vehicle held in a CBicho, which may run on tracks or on wheels, from the
 * motor's motion and a few event calls. Init reads tuning keys from a CMsb. Attach stores the
 * vehicle and finds its turret and wheel joint offsets, PostInit seeds the last position, and
 * after that Run is called once per frame. Run snapshots the motor velocity and then takes the
 * rail path or the free path: these advance tracks or wheels, steer, play shot and impact tilts,
 * place a copilot, step the idle bobbing, fit a terrain plane for the suspension, and finally push
 * every value to the CBicho Anim_ setters. HazDisparo, RecibeImpacto, Explosiona, the passenger
 * notices and InformaExplosionado only set flags, timers and counters that later Run calls
 * consume, and Serialise writes or reads nearly all of this state in one fixed order.
 */
using System;

public class CGestorAnimTanque : ISavRWSerialise
{
    /// <summary>
    /// Weight given to the absolute angular speed, in degrees, when RunGenerico_AvanceRuedas works
    /// out the wheel roll for one frame. In free mode the weight is zero, so only linear speed
    /// turns the wheels. In rail mode the next constant adds 0.4 times the turning rate, so a
    /// vehicle that pivots on its rail still rolls its wheels.
    /// </summary>
    private const float FACTOR_VEL_ANG_AVANCE_RUEDAS_LIBRE = 0.0f;
    private const float FACTOR_VEL_ANG_AVANCE_RUEDAS_RAILES = 0.4f;
    private const float EPSILON_CERCANIA_DISPARO = 0.5f;
    /// <summary>
    /// Volume passed to PlaySonidoFisicoPos both when a fired shell lands and when the vehicle
    /// itself blows up.
    /// </summary>
    private const float VOL_SONIDO = 0.75f;

    /// <summary>
    /// Set to true only at the end of Init and cleared by End. IsOk gates End, the copilot methods,
    /// GestionExplotando and CalcPosYAngTorretero, and Serialise uses this flag to decide whether
    /// any further fields are written or read.
    /// </summary>
    private bool m_bOk;
    /// <summary>
    /// Vehicle being animated. Attach sets it, and Detach or BorraVars clear it. Nearly every Run
    /// step dereferences it without checking, so Run, PostInit and the effect starters need it to
    /// be set first.
    /// </summary>
    private CBicho m_pBicho;
    /// <summary>
    /// Turret yaw and gun elevation controllers, linked from outside. Their relative angles drive
    /// the turret and gun animation, the shot direction, the muzzle position and the copilot
    /// placement, and Quieto counts a missing controller as stopped. Serialise does not store them,
    /// so after a load they must be linked again.
    /// </summary>
    private CGestorGiros m_pGestorGirosTorre;
    private CGestorGiros m_pGestorGirosCanion;
    /// <summary>
    /// Set by the MODO key. It picks whether Run takes the rail path or the free path and which
    /// steering formula CalcTantoPorUnoAnimVolante applies; any other value makes Run skip both
    /// paths.
    /// </summary>
    private TTipoGestion m_enmTipoGestion;
    /// <summary>
    /// Sub-state of the explosion sequence, read only while m_bExplotando is set:
    /// InformaExplosionado enters the stopping phase, and GestionExplotando_Parando moves on to the
    /// exploding phase once the motor has halted.
    /// </summary>
    private TEstadoExplotando m_enmEstadoExplotando;
    /// <summary>
    /// Model variant from the TIPO key. It selects the wheel count, the joint name tables, the
    /// plane fitting method, the hatch sequence ids, the muzzle geometry and whether a turret or a
    /// steering wheel exists.
    /// </summary>
    private TTipoTanque m_enmTipoTanque;
    /// <summary>
    /// Idle-motion state stepped by Run_Quieto. ComienzaMamboleo switches it to bobbing,
    /// FinalizaMamboleo to the transition, and Run_MamboleoTransicion returns it to doing nothing
    /// once all three axes have locked.
    /// </summary>
    private TEstadoQuieto m_EstadoQuieto;
    /// <summary>
    /// Capability flag. Init keeps it true only when the type is ANFIBIO as well.
    /// </summary>
    private bool m_bEsAnfibio;
    /// <summary>
    /// True while the vehicle is afloat. While it holds, track advance is skipped and the water
    /// suspension and water apply methods replace the land ones. SetModoAnfibio copies the
    /// capability flag into it, so non-amphibious vehicles never enter this mode.
    /// </summary>
    private bool m_bEstaEnModoAnfibio;
    /// <summary>
    /// True from HazDisparo until GetFuncionLongitudinal or GetFuncionTransversal sees the shared
    /// timer reach m_uT2. While it is true, both Run paths play the shot tilt and the cannon
    /// recoil.
    /// </summary>
    private bool m_bDisparando;
    /// <summary>
    /// Same life cycle as m_bDisparando, but started by RecibeImpacto or Explosiona. It plays only
    /// the tilt, with a faster rise, and both effects share m_uTDisparo and the multipliers.
    /// </summary>
    private bool m_bRecibiendoImpacto;
    /// <summary>
    /// Set by InformaExplosionado and cleared when the explosion countdown ends. While it is set,
    /// Quieto reports the vehicle as busy and GestionExplotando advances the explosion sequence.
    /// </summary>
    private bool m_bExplotando;
    /// <summary>
    /// Speed class from SetTipoVelocidad. EsVelRapida treats VEL_TURBO and anything later in the
    /// enum as fast, which changes the steering range, the wheel steering limit and the wheel roll
    /// damping.
    /// </summary>
    private TTipoVelVeh m_TipoVel;
    /// <summary>
    /// Radius used both to spread the two terrain samples taken under each wheel and to turn linear
    /// speed into wheel roll. The roll is speed divided by this value, so it must be non-zero for
    /// the wheeled type.
    /// </summary>
    private float m_fRadioRuedas;
    /// <summary>
    /// Scales the forward speed into track advance per frame. The angular factor below scales the
    /// turning rate in degrees, added to one track and subtracted from the other.
    /// </summary>
    private float m_fFactorLineal;
    private float m_fFactorAngular;
    /// <summary>
    /// Largest lateral wheel angle, in degrees, at full steering lock, for slow and fast speed.
    /// RunGenerico_AvanceRuedas multiplies the chosen value by the signed steering offset.
    /// </summary>
    private float m_fAnguloRuedasMaximoAVelMin;
    private float m_fAnguloRuedasMaximoAVelMax;
    /// <summary>
    /// Current lateral wheel angle in degrees, recomputed each frame for the wheeled type and sent
    /// to the front wheels, with its negation sent to the rear wheels.
    /// </summary>
    private float m_fGiroRuedas;
    /// <summary>
    /// Angular speed, in degrees, at which the rail-mode steering wheel reaches full lock. It is
    /// also the divisor in the rail steering formula, so it must be non-zero when the wheeled type
    /// runs on rails.
    /// </summary>
    private float m_fVelAngRefPorcentageGiroVolante;
    /// <summary>
    /// Half-width, in degrees, of the heading window that the free-mode steering wheel maps onto
    /// its 0 to 1 range. CalcTantoPorUnoAnimVolante_GestionLibre takes the VEL_MIN value when
    /// EsVelRapida is true and the VEL_MAX value otherwise.
    /// </summary>
    private float m_fRangoAnguloAVelMinDelVolante;
    private float m_fRangoAnguloAVelMaxDelVolante;
    /// <summary>
    /// Largest change of the steering wheel position per frame, on the 0 to 1 scale. A smaller gap
    /// to the target snaps at once; a larger one starts a stepped interpolation.
    /// </summary>
    private float m_fAceleracionVolante;
    /// <summary>
    /// Interpolation state of the steering wheel: the active flag, the signed step per frame and
    /// the target position. The step is plus or minus m_fAceleracionVolante.
    /// </summary>
    private bool m_bInterpolaAnimVolante;
    private float m_fIncAnimVolante;
    private float m_fDestAnimVolante;
    /// <summary>
    /// Fixed pitch and roll offsets, in degrees, added to every suspension angle on land and in
    /// water.
    /// </summary>
    private float m_fAlfaDefecto;
    private float m_fBetaDefecto;
    /// <summary>
    /// Coefficients of the fitted terrain plane z = A*x + B*y + C from the last land suspension
    /// step. They are kept for saving, and the wheel and chassis heights are derived from the same
    /// values.
    /// </summary>
    private float m_fAPlano;
    private float m_fBPlano;
    private float m_fCPlano;
    /// <summary>
    /// Land inertia tilt settings: the clamp on each angle, the largest change per frame (the
    /// "aceleracion" values act as interpolation steps) and the factors that turn vehicle-frame
    /// acceleration into degrees.
    /// </summary>
    private float m_fMaxAnguloLongitudinal;
    private float m_fMaxAnguloTransversal;
    private float m_fAceleracionLongitudinal;
    private float m_fAceleracionTransversal;
    private float m_fFactorLongitudinal;
    private float m_fFactorTransversal;
    /// <summary>
    /// Per-axis interpolation state of the inertia tilt. It is recomputed every frame by
    /// RunGenerico_Suspension, and SuspensionActiva reports it.
    /// </summary>
    private bool m_bInterpolacionLongitudinal;
    private bool m_bInterpolacionTransversal;
    private float m_fIncAnimTransmisionLongitudinal;
    private float m_fIncAnimTransmisionTransversal;
    private float m_fAnguloFinalLongitudinal;
    private float m_fAnguloFinalTransversal;
    /// <summary>
    /// Inertia pitch and roll actually shown, in degrees, which move toward the target by at most
    /// one step per frame.
    /// </summary>
    private float m_fCurrAnguloLongitudinal;
    private float m_fCurrAnguloTransversal;
    /// <summary>
    /// Terrain plane pitch and roll in degrees, and the chassis height offset from the vehicle's
    /// own z.
    /// </summary>
    private float m_fAlfa;
    private float m_fBeta;
    private float m_fCurrAlturaChasis;
    /// <summary>
    /// Weights for the partial planes combined by the six-wheel plane fitters and the SDK fitter.
    /// They come from the PLANO*_FACTOR keys and default to 1.
    /// </summary>
    private float m_fTanquePlano0Factor;
    private float m_fTanquePlano1Factor;
    private float m_fTanquePlano2Factor;
    /// <summary>
    /// Largest drop of a wheel below the fitted plane. Any terrain lower than this is raised to the
    /// plane minus this amount, so a wheel over a ditch does not hang further.
    /// </summary>
    private float m_fDifMaxAltRuedas;
    /// <summary>
    /// Copies of the land suspension settings and state used only while afloat.
    /// RunModoAnfibio_Suspension fills the angles and sets the plane angles and chassis height to
    /// zero.
    /// </summary>
    private float m_fMaxAnguloLongitudinal_Agua;
    private float m_fMaxAnguloTransversal_Agua;
    private float m_fAceleracionLongitudinal_Agua;
    private float m_fAceleracionTransversal_Agua;
    private float m_fFactorLongitudinal_Agua;
    private float m_fFactorTransversal_Agua;
    private bool m_bInterpolacionLongitudinal_Agua;
    private bool m_bInterpolacionTransversal_Agua;
    private float m_fIncAnimTransmisionLongitudinal_Agua;
    private float m_fIncAnimTransmisionTransversal_Agua;
    private float m_fAnguloFinalLongitudinal_Agua;
    private float m_fAnguloFinalTransversal_Agua;
    private float m_fCurrAnguloLongitudinal_Agua;
    private float m_fCurrAnguloTransversal_Agua;
    private float m_fAlfa_Agua;
    private float m_fBeta_Agua;
    private float m_fCurrAlturaChasis_Agua;
    private float m_fTanquePlano0Factor_Agua;
    private float m_fTanquePlano1Factor_Agua;
    private float m_fTanquePlano2Factor_Agua;
    /// <summary>
    /// Half-extents of the hull from the vehicle origin. They are the lever arms that turn the shot
    /// and impact tilt into chassis lift.
    /// </summary>
    private float m_fAnchuraIz;
    private float m_fAnchuraDer;
    private float m_fLarguraDetras;
    private float m_fLarguraDelante;
    /// <summary>
    /// Steering wheel position on a 0 to 1 scale, where 0.5 is centred. It is saved with the game
    /// and read by the wheel steering in RunGenerico_AvanceRuedas.
    /// </summary>
    private float m_fUltimaPosVolante;
    /// <summary>
    /// Running totals of track advance, grown each frame and passed whole to Anim_SetAvanceCadenaL
    /// and Anim_SetAvanceCadenaR.
    /// </summary>
    private float m_fUltimoAvanceCadenaDerecha;
    private float m_fUltimoAvanceCadenaIzquierda;
    /// <summary>
    /// Frame counter shared by the shot and impact effects. Each starter resets it to 0 and
    /// IncContadorEfecto advances it once per Run.
    /// </summary>
    private uint m_uTDisparo;
    /// <summary>
    /// Ends of the rise, fall and oscillation phases of the shot tilt, counted in frames from the
    /// start. GetFuncion* expects m_uT0 &lt; m_uT1 &lt; m_uT2.
    /// </summary>
    private uint m_uT0;
    private uint m_uT1;
    private uint m_uT2;
    /// <summary>
    /// Direction weights that split one tilt curve into pitch and roll. They are set per event from
    /// the turret direction or the impact direction.
    /// </summary>
    private float m_fMultiplicadorLongitudinal;
    private float m_fMultiplicadorTransversal;
    /// <summary>
    /// Peak pitch and roll of the shot tilt in degrees. Only the fraction in m_fTantoPorUno*Max of
    /// these peaks is reached at the end of the rise.
    /// </summary>
    private float m_fAnguloLongitudinalMaximo;
    private float m_fAnguloTransversalMaximo;
    /// <summary>
    /// Current shot or impact tilt in degrees and the chassis lift derived from it.
    /// AplicaParametros_Generico adds them to the suspension.
    /// </summary>
    private float m_fAnguloLongitudinalDisparo;
    private float m_fAnguloTransversalDisparo;
    private float m_fAlturaChasisDisparo;
    /// <summary>
    /// Start and end amplitudes of the damped oscillation between m_uT1 and m_uT2. The amplitude
    /// changes linearly from one to the other.
    /// </summary>
    private float m_fAmplitudInicialLongitudinal;
    private float m_fAmplitudInicialTransversal;
    private float m_fAmplitudFinalLongitudinal;
    private float m_fAmplitudFinalTransversal;
    /// <summary>
    /// Exponential bases precomputed by each effect starter, so that 1 - 1/base^t reaches the
    /// chosen fraction exactly at the end of each phase.
    /// </summary>
    private float m_fBaseFase0Transversal;
    private float m_fBaseFase0Longitudinal;
    private float m_fBaseFase1Transversal;
    private float m_fBaseFase1Longitudinal;
    /// <summary>
    /// Fraction of the peak angle reached at the end of the rise. It must stay below 1 because the
    /// starters take 1/(1 - fraction).
    /// </summary>
    private float m_fTantoPorUnoLongMax;
    private float m_fTantoPorUnoTransMax;
    /// <summary>
    /// Angular frequency, in radians per frame, of the damped oscillation phase.
    /// </summary>
    private float m_fT2Angulo;
    /// <summary>
    /// Slack that the shot lift must exceed before a wheel joint rises at all. Only the excess
    /// lifts the wheel.
    /// </summary>
    private float m_fHolguraRuedas;
    /// <summary>
    /// Recoil timing. The tube slides back exponentially until m_uT0Retroceso and then returns
    /// linearly to rest at m_uT1Retroceso.
    /// </summary>
    private uint m_uT0Retroceso;
    private uint m_uT1Retroceso;
    private float m_fMaxRetroceso;
    private float m_fTantoPorUnoRetrocesoMax;
    /// <summary>
    /// Current tube recoil, sent every frame by RunGenerico_Extras. m_fBaseRetroceso and
    /// m_fPendiente are precomputed per shot.
    /// </summary>
    private float m_fCurrRetroceso;
    private float m_fBaseRetroceso;
    private float m_fPendiente;
    private uint m_uNumBrazosExplosionTanque;
    /// <summary>
    /// Shell travel speed used to turn distance into an arrival delay in frames.
    /// </summary>
    private float m_fBoomVelBala;
    /// <summary>
    /// Frame of the shot timer at which the shell counts as arrived. m_bBalaLlegada makes sure the
    /// arrival is handled only once per shot.
    /// </summary>
    private uint m_uBoomRetardo;
    private bool m_bBalaLlegada;
    /// <summary>
    /// From HACER_EXPLOSION. It adds a graphic explosion at the landing point; the logical
    /// explosion and the sounds happen either way.
    /// </summary>
    private bool m_bHazExplosion;
    /// <summary>
    /// Landing point, pulled back half a unit toward the shooter and set to the ground height of
    /// m_pSectorDestBala.
    /// </summary>
    private TVector3 m_vec3PosDestinoBala;
    /// <summary>
    /// Hatch key frames read from the passenger's animation: open from T0 to T1, held open until
    /// T2, closed by T3.
    /// </summary>
    private uint m_uT0Tapa;
    private uint m_uT1Tapa;
    private uint m_uT2Tapa;
    private uint m_uT3Tapa;
    /// <summary>
    /// Hatch travel at fully open. GetPosTapa_Tanque returns the negative of the interpolated
    /// value.
    /// </summary>
    private float m_fMaxTapa;
    private bool m_bAbriendoTapa;
    private bool m_bCerrandoTapa;
    /// <summary>
    /// Frames since the hatch animation started. Run_AbriendoTapa and Run_CerrandoTapa increase it,
    /// and FinAnimTapa stops the animation once it passes m_uT3Tapa.
    /// </summary>
    private uint m_uCounterTapa;
    private float m_fPosTapa;
    /// <summary>
    /// Offset of the turret joint found by Attach. The copilot's outside seat position is rotated
    /// around it.
    /// </summary>
    private TVector3 m_vec3PivoteGiroTorreta;
    /// <summary>
    /// True while a passenger stands out of the turret. Both Run paths then call Run_Copiloto every
    /// frame.
    /// </summary>
    private bool m_bCopilotoAsomado;
    private TVector3 m_vec3UltimaPos;
    private TAngulo m_angUltimoAngulo;
    /// <summary>
    /// Snapshot of the motor's horizontal velocity, speed, desired speed and angular speed, taken
    /// by CalculaParametrosMovimiento at the start of each Run.
    /// </summary>
    private TVector3 m_vec3GenericVecVel;
    private float m_fGenericVel;
    private float m_fGenericVelDeseada;
    private TAngulo m_angGenericVelAng;
    /// <summary>
    /// Last horizontal velocity, used to get this frame's acceleration as a difference, and the
    /// speed and acceleration split into forward (tangential) and sideways (normal) parts.
    /// </summary>
    private TVector2 m_vec2UltimoVectorVelocidad;
    private float m_fUltimaVelNormal;
    private float m_fUltimaVelTangencial;
    private float m_fUltimaAceleracionNormal;
    private float m_fUltimaAceleracionTangencial;
    /// <summary>
    /// Bobbing geometry: lever lengths and peak heights that turn the pitch and roll phases into
    /// small angles, plus the peak vertical travel of the hull.
    /// </summary>
    private float m_fLongMamboleoAlfa;
    private float m_fLongMamboleoBeta;
    private float m_fAlturaMaximaMamboleoLongitudinal;
    private float m_fAlturaMaximaMamboleoTransversal;
    private float m_fAlturaMaximaPlataformaMamboleo;
    /// <summary>
    /// Phase advance per frame of the pitch, roll and heave bobbing. The speeds differ, so the
    /// combined motion rarely repeats.
    /// </summary>
    private TAngulo m_aVelAlfaMamboleo;
    private TAngulo m_aVelBetaMamboleo;
    private TAngulo m_aVelVerticalMamboleo;
    /// <summary>
    /// Direction of each phase: true adds the speed every frame, false subtracts it.
    /// </summary>
    private bool m_bIncAlfaFuncionMamboleo;
    private bool m_bIncBetaFuncionMamboleo;
    private bool m_bIncAlturaFuncionMamboleo;
    /// <summary>
    /// Set by FinalizaMamboleo for each axis. True means the transition stops that axis when its
    /// phase turns negative, false when it turns positive.
    /// </summary>
    private bool m_bDecrementarAlfaTransicion;
    private bool m_bDecrementarBetaTransicion;
    private bool m_bDecrementarAlturaTransicion;
    /// <summary>
    /// Per-axis lock reached during the transition. When all three are set, the idle state goes
    /// back to doing nothing.
    /// </summary>
    private bool m_bBloqueoAlfaTransicion;
    private bool m_bBloqueoBetaTransicion;
    private bool m_bBloqueoAlturaTransicion;
    /// <summary>
    /// Running bobbing phases, zeroed by ComienzaMamboleo.
    /// </summary>
    private TAngulo m_aAlfaFuncionMamboleo;
    private TAngulo m_aBetaFuncionMamboleo;
    private TAngulo m_aAlturaFuncionMamboleo;
    /// <summary>
    /// Bobbing output: pitch and roll in radians and hull height. It is recomputed every frame for
    /// the amphibious type and is zero outside bobbing.
    /// </summary>
    private float m_fAlfaMamboleo;
    private float m_fBetaMamboleo;
    private float m_fAlturaChasisMamboleo;
    /// <summary>
    /// Sector of the shell landing point, found in HazDisparo. It is non-null whenever a shot is
    /// active, because HazDisparo cancels the shot if no sector is found.
    /// </summary>
    private TSector m_pSectorDestBala;
    /// <summary>
    /// The passenger standing out of the turret and its seat record. Only the CBicho is saved;
    /// PostCarga rebuilds the record from the vehicle's cabin after a load.
    /// </summary>
    private CBicho m_pCopiloto;
    private TPasajero m_pPasajeroCopiloto;
    /// <summary>
    /// Explosion animation switch. When enabled, the file and sequence are loaded at frame
    /// m_uFrameDePonerAni of the explosion, and m_uCntrExplosionado then counts down that
    /// sequence's length.
    /// </summary>
    private bool m_bHacerCambioAni;
    private uint m_uFrameDePonerAni;
    private uint m_uCntrExplosionLlamas;
    private uint m_uSecExplosion;
    private uint m_uCntrExplosionado;
    /// <summary>
    /// Wheel joint offsets per side, filled by LeePosRuedas. Six slots are kept even for four-wheel
    /// types.
    /// </summary>
    private TVector3[] m_aListaRuedasIz = new TVector3[6];
    private TVector3[] m_aListaRuedasDer = new TVector3[6];
    /// <summary>
    /// Wheel heights relative to the vehicle's z, written by the suspension step and sent to the
    /// wheel joints.
    /// </summary>
    private float[] m_afZRuedasIz = new float[6];
    private float[] m_afZRuedasDer = new float[6];
    private float[] m_afAvanceRuedasDerechas = new float[6];
    private float[] m_afAvanceRuedasIzquierdas = new float[6];
    /// <summary>
    /// Accumulated roll angle of each wheel for the wheeled type. All slots advance equally, and
    /// slot 0 of the right side drives the animation.
    /// </summary>
    private TAngulo[] m_angUltimoAvRuedasDer = new TAngulo[6];
    private TAngulo[] m_angUltimoAvRuedasIz = new TAngulo[6];
    /// <summary>
    /// Replaced by Init with the ANI_EXPLOTANDO value and by BorraVars with an empty string.
    /// </summary>
    private string m_pszFicheroAniExplosion = new string(new char[100]);

    /// <summary>
    /// Leaves the manager unusable, since IsOk is false until Init succeeds.
    /// </summary>
    public CGestorAnimTanque()
    {
        this.m_bOk = false;
    }


    /// <summary>
    /// Calls End and BorraVars first, so calling Init again starts from the same defaults. Every
    /// key has a fallback value, so a missing key never fails. The result is 0, and m_bOk is set
    /// before the explosion sound is preloaded.
    /// </summary>
    public int Init(CMsb pMsb)
    {
        End();
        BorraVars();

        // Tipo de gestion
        // ---------------
        string pszTipo = pMsb.FindKeyedStr("TIPO", "DESCONOCIDO");
        // An unknown or missing TIPO leaves m_enmTipoTanque as it was, because BorraVars does not
        // reset it; on a fresh object that is PANZER, value 0.
        if (Base.strcmp(pszTipo, "TANQUE_PANZER") == 0)
            m_enmTipoTanque = TTipoTanque.PANZER;
        else if (Base.strcmp(pszTipo, "TANQUE_TIGER") == 0)
            m_enmTipoTanque = TTipoTanque.TIGER;
        else if (Base.strcmp(pszTipo, "TANQUE_T18") == 0)
            m_enmTipoTanque = TTipoTanque.T18;
        else if (Base.strcmp(pszTipo, "TANQUE_SDK") == 0)
            m_enmTipoTanque = TTipoTanque.SDK;
        else if (Base.strcmp(pszTipo, "TANQUE_97") == 0)
            m_enmTipoTanque = TTipoTanque.TANKE97;
        else if (Base.strcmp(pszTipo, "TANQUE_ANFIBIO") == 0)
            m_enmTipoTanque = TTipoTanque.ANFIBIO;

        // Modo
        // ----
        pszTipo = pMsb.FindKeyedStr("MODO", "DESCONOCIDO");
        // As with TIPO, an unknown MODO keeps the previous value. On a fresh object that is
        // GESTION_RAILES, value 0.
        if (Base.strcmp(pszTipo, "RAILES") == 0)
            m_enmTipoGestion = TTipoGestion.GESTION_RAILES;
        else if (Base.strcmp(pszTipo, "LIBRE") == 0)
            m_enmTipoGestion = TTipoGestion.GESTION_LIBRE;


        // Animación al salir por explotación
        // ----------------------------------
        m_bHacerCambioAni = pMsb.FindKeyedBool("CAMBIAR_ANI", false);
        // An empty sequence name stores UInt32.MaxValue, the same marker BorraVars uses. Otherwise
        // the name is looked up in the animation sequence table.
        pszTipo = pMsb.FindKeyedStr("ANI_EXPLOTANDO", "");
        m_pszFicheroAniExplosion = pszTipo;
        pszTipo = pMsb.FindKeyedStr("SEC_EXPLOTANDO", "");
        m_uSecExplosion = pszTipo.Length == 0 ? UInt32.MaxValue : CInfoAnim.ENUMSEC_FindByName(pszTipo, false);
        // Frame of the explosion count at which the animation swap happens when CAMBIAR_ANI is
        // set.
        m_uFrameDePonerAni = (uint)pMsb.FindKeyedInt("FRAME_INICIO", 0);


        // Volante
        // -------
        m_fRangoAnguloAVelMinDelVolante = pMsb.FindKeyedFloat("VOLANTE_ANGULO_A_VEL_MIN", 0);
        m_fRangoAnguloAVelMaxDelVolante = pMsb.FindKeyedFloat("VOLANTE_ANGULO_A_VEL_MAX", 0);
        m_fAceleracionVolante = pMsb.FindKeyedFloat("VOLANTE_ACELERACION", 0);

        // Tanque con ruedas
        // -----------------
        m_fVelAngRefPorcentageGiroVolante = pMsb.FindKeyedFloat("VEL_ANG_REF_PORCENTAGE_GIRO_VOLANTE", 0);
        m_fRadioRuedas = pMsb.FindKeyedFloat("RUEDAS_RADIO", 0);
        m_fFactorLineal = pMsb.FindKeyedFloat("RUEDAS_AVANCE_FACTOR_LINEAL", 0);
        m_fFactorAngular = pMsb.FindKeyedFloat("RUEDAS_AVANCE_FACTOR_ANGULAR", 0);
        m_fAnguloRuedasMaximoAVelMin = pMsb.FindKeyedFloat("RUEDAS_MAX_ANGULO_A_VEL_MIN", 0);
        m_fAnguloRuedasMaximoAVelMax = pMsb.FindKeyedFloat("RUEDAS_MAX_ANGULO_A_VEL_MAX", 0);

        // Longitudinal
        // ------------
        m_fMaxAnguloLongitudinal = pMsb.FindKeyedFloat("MAX_ANGULO_LONGITUDINAL", 0);
        m_fAceleracionLongitudinal = pMsb.FindKeyedFloat("ACELERACION_LONGITUDINAL", 0);
        m_fFactorLongitudinal = pMsb.FindKeyedFloat("FACTOR_LONGITUDINAL", 0);

        // Longitudinal Agua
        // -----------------
        m_fMaxAnguloLongitudinal_Agua = pMsb.FindKeyedFloat("MAX_ANGULO_LONGITUDINAL_AGUA", 0);
        m_fAceleracionLongitudinal_Agua = pMsb.FindKeyedFloat("ACELERACION_LONGITUDINAL_AGUA", 0);
        m_fFactorLongitudinal_Agua = pMsb.FindKeyedFloat("FACTOR_LONGITUDINAL_AGUA", 0);


        // Transversal
        // -----------
        m_fMaxAnguloTransversal = pMsb.FindKeyedFloat("MAX_ANGULO_TRANSVERSAL", 0);
        m_fAceleracionTransversal = pMsb.FindKeyedFloat("ACELERACION_TRANSVERSAL", 0);
        m_fFactorTransversal = pMsb.FindKeyedFloat("FACTOR_TRANSVERSAL", 0);

        // Transversal Agua
        // ----------------
        m_fMaxAnguloTransversal_Agua = pMsb.FindKeyedFloat("MAX_ANGULO_TRANSVERSAL_AGUA", 0);
        m_fAceleracionTransversal_Agua = pMsb.FindKeyedFloat("ACELERACION_TRANSVERSAL_AGUA", 0);
        m_fFactorTransversal_Agua = pMsb.FindKeyedFloat("FACTOR_TRANSVERSAL_AGUA", 0);

        // Geometria
        // ---------
        m_fAnchuraIz = pMsb.FindKeyedFloat("VEHICULO_ANCHURA_IZ", 0);
        m_fAnchuraDer = pMsb.FindKeyedFloat("VEHICULO_ANCHURA_DER", 0);
        m_fLarguraDetras = pMsb.FindKeyedFloat("VEHICULO_LARGURA_DETRAS", 0);
        m_fLarguraDelante = pMsb.FindKeyedFloat("VEHICULO_LARGURA_DELANTE", 0);

        // Defecto Torreta
        // ---------------
        m_fAlfaDefecto = pMsb.FindKeyedFloat("ANGULO_LONGITUDINAL_DEFECTO", 0);
        m_fBetaDefecto = pMsb.FindKeyedFloat("ANGULO_TRANSVERSAL_DEFECTO", 0);

        // Gestión del disparo - Leemos el archivo
        // ---------------------------------------
        m_uT0 = (uint)pMsb.FindKeyedInt("T_ETAPA0_DISPARO", 0);
        m_uT1 = (uint)pMsb.FindKeyedInt("T_ETAPA1_DISPARO", 0);
        m_uT2 = (uint)pMsb.FindKeyedInt("T_ETAPA2_DISPARO", 0);
        m_fAnguloLongitudinalMaximo = pMsb.FindKeyedFloat("MAX_ANG_LONG_DISPARO", 0);
        m_fAnguloTransversalMaximo = pMsb.FindKeyedFloat("MAX_ANG_TRAN_DISPARO", 0);
        m_fAmplitudInicialLongitudinal = pMsb.FindKeyedFloat("T_ETAPA2_AMP_INI_LONG", 0);
        m_fAmplitudInicialTransversal = pMsb.FindKeyedFloat("T_ETAPA2_AMP_INI_TRAN", 0);
        m_fAmplitudFinalLongitudinal = pMsb.FindKeyedFloat("T_ETAPA2_AMP_FIN_LONG", 0);
        m_fAmplitudFinalTransversal = pMsb.FindKeyedFloat("T_ETAPA2_AMP_FIN_TRAN", 0);
        m_fT2Angulo = pMsb.FindKeyedFloat("T_2_ANG", 0);
        // Fraction of the peak reached at the end of the rise. Values must stay below 1, since
        // 1/(1 - fraction) is taken.
        m_fTantoPorUnoLongMax = pMsb.FindKeyedFloat("TANTO_X_UNO_MAX_LONG", 0);
        m_fTantoPorUnoTransMax = pMsb.FindKeyedFloat("TANTO_X_UNO_MAX_TRAN", 0);
        // With the key missing, this fallback of 0 replaces the 100 set by BorraVars, so any
        // positive lift then moves the wheels.
        m_fHolguraRuedas = pMsb.FindKeyedFloat("HOLGURA_RUEDAS_DISPARO", 0);

        // La holgura de ruedas que no quieran poner, que sea calamitosa
        // -------------------------------------------------------------
        m_fDifMaxAltRuedas = pMsb.FindKeyedFloat("MAX_DIF_ALTURA_RUEDAS", 0);

        // Partial plane weights, with a fallback of 1 so that missing keys give plain averages.
        m_fTanquePlano0Factor = pMsb.FindKeyedFloat("PLANO0_FACTOR", 1);
        m_fTanquePlano1Factor = pMsb.FindKeyedFloat("PLANO1_FACTOR", 1);
        m_fTanquePlano2Factor = pMsb.FindKeyedFloat("PLANO2_FACTOR", 1);
        m_fTanquePlano0Factor_Agua = pMsb.FindKeyedFloat("PLANO0_FACTOR_AGUA", 1);
        m_fTanquePlano1Factor_Agua = pMsb.FindKeyedFloat("PLANO1_FACTOR_AGUA", 1);
        m_fTanquePlano2Factor_Agua = pMsb.FindKeyedFloat("PLANO2_FACTOR_AGUA", 1);

        // Retroceso canon
        // ---------------
        m_uT0Retroceso = (uint)pMsb.FindKeyedInt("T_ETAPA0_RETROCESO_CANION", 0);
        m_uT1Retroceso = (uint)pMsb.FindKeyedInt("T_ETAPA1_RETROCESO_CANION", 0);
        m_fMaxRetroceso = pMsb.FindKeyedFloat("MAX_RETROCESO", 0);
        m_fTantoPorUnoRetrocesoMax = pMsb.FindKeyedFloat("RETROCESO_TANTO_X_UNO_MAX", 0);

        // Gestión de la explosion de un tanque
        // ------------------------------------
        m_uNumBrazosExplosionTanque = (uint)pMsb.FindKeyedInt("NUM_BRAZOS_EXPLOSION_TNK", 0);
        // Shell speed divides the distance in HazDisparo, so a zero value gives no finite arrival
        // delay.
        m_fBoomVelBala = pMsb.FindKeyedFloat("EXPL_VEL_BALA", 0);
        m_bHazExplosion = pMsb.FindKeyedBool("HACER_EXPLOSION", false);


        // Las tapas
        // ---------
        m_fMaxTapa = pMsb.FindKeyedFloat("MAXTAPA", 0);

        // Anfibios
        // ---------
        m_bEsAnfibio = pMsb.FindKeyedBool("ANFIBIO", false);
        // Bobbing geometry with built-in defaults. These are the only keys here whose fallbacks
        // are not 0 or 1.
        m_fLongMamboleoAlfa = pMsb.FindKeyedFloat("LONG_MAMBOLEO_ALFA", 134);
        m_fLongMamboleoBeta = pMsb.FindKeyedFloat("LONG_MAMBOLEO_BETA", 45);
        m_fAlturaMaximaMamboleoLongitudinal = pMsb.FindKeyedFloat("ALTURA_MAXIMA_MAMBOLEO_ALFA", 3.05f);
        m_fAlturaMaximaMamboleoTransversal = pMsb.FindKeyedFloat("ALTURA_MAXIMA_MAMBOLEO_BETA", 2.28f);
        m_fAlturaMaximaPlataformaMamboleo = pMsb.FindKeyedFloat("ALTURA_MAXIMA_PLATAFORMA_MAMBOLEO", 2.28f);

        // The speeds are given in degrees and stored as angles, so each Run_Mamboleo step adds
        // that many degrees to a phase.
        m_aVelAlfaMamboleo.SetGrados(pMsb.FindKeyedFloat("VEL_MAMBOLEO_ALFA", 11.05f));
        m_aVelBetaMamboleo.SetGrados(pMsb.FindKeyedFloat("VEL_MAMBOLEO_BETA", 8.59f));
        m_aVelVerticalMamboleo.SetGrados(pMsb.FindKeyedFloat("VEL_MAMBOLEO_VERTICAL", 11.48f));

        // Si no es tanque anfibio, ostias que no lo es
        // --------------------------------------------
        if ((m_bEsAnfibio) && (m_enmTipoTanque != TTipoTanque.ANFIBIO))
            m_bEsAnfibio = false;


        // a currar
        // --------
        m_bOk = true;

        // precarga
        // --------
        int nRet = 0;
        if (0 == nRet)
        {
            // Loads the explosion sound ahead of use, so the first shell landing or the vehicle's
            // own explosion can play it at once.
            uint uSonidoFI = Base.STR2FLI('E', 'X', 'B', '2');
            PrimSonidos.PreloadSonido(uSonidoFI);
        }

        return nRet;
    }

    /// <summary>
    /// Does nothing unless Init succeeded. It clears m_bOk last, so a later Init starts from an
    /// unloaded manager.
    /// </summary>
    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// Returns 0 on success and 1 when a required joint is missing. A null pBicho, or one with no
    /// animator, also returns 0 and leaves m_pBicho unchanged.
    /// </summary>
    public int Attach(CBicho pBicho)
    {
        int nRet = 0;
        if (pBicho != null)
        {
            if (pBicho.GetAnimador() != null)
            {
                this.m_pBicho = pBicho;
                TVector3[] pListaPos = new TVector3[1];

                // For types with a turret, a failed turret joint search returns 1 before the
                // wheels are read. For ANFIBIO the search is skipped, and the pivot takes the
                // untouched first slot of pListaPos.
                if (TieneTorreta() && pBicho.GetAnimador().FindOffsetJoints(1, pNameHuesoTorreta, pListaPos) != 0)
                    nRet = 1;
                else
                {
                    m_vec3PivoteGiroTorreta = pListaPos[0];

                    // The result of the wheel search becomes the result of Attach.
                    nRet = LeePosRuedas();
                }
            }
        }
        return nRet;
    }

    /// <summary>
    /// Only drops the vehicle reference. Run must not be called again until a new Attach.
    /// </summary>
    public void Detach()
    {
        this.m_pBicho = null;
    }


    /// <summary>
    /// Order matters here. The motor snapshot comes first because every later step reads it. The
    /// hatch and explosion steps run even when the mode matches neither path.
    /// </summary>
    public void Run()
    {
        // parámetros de movimiento
        CalculaParametrosMovimiento();

        switch (GetTipoGestion())
        {
            default:
                break;

            case TTipoGestion.GESTION_RAILES:
                Run_GestionRail();
                break;

            case TTipoGestion.GESTION_LIBRE:
                Run_GestionLibre();
                break;
        }

        if (m_bAbriendoTapa)
            Run_AbriendoTapa();
        if (m_bCerrandoTapa)
            Run_CerrandoTapa();

        GestionExplotando();
        GestionEspecialCopiloto();

        ReadVars();
    }


    // Iniciador
    public void PostInit()
    {
        // Seeds the last position and angle from the attached vehicle, so PostInit must follow
        // Attach.
        m_vec3UltimaPos = m_pBicho.GetPos();
        m_angUltimoAngulo.Set(m_pBicho.GetAngulo());
    }

    // Tras cargar una partida recuperamos el pasajero del copiloto
    public void PostCarga()
    {
        // Finds the copilot's seat record again after a load, because Serialise stores only
        // m_pCopiloto and not its record.
        if (m_pCopiloto != null)
            m_pPasajeroCopiloto = m_pBicho.GetHabitaculo().GetPasajero(m_pCopiloto);
    }

    // Liga gestor de giros torreta
    public int LigaGestorGirosTorreta(CGestorGiros pGestor)
    {
        // Always returns 0. AssignGestorGirosTorreta does the same without a return value.
        this.m_pGestorGirosTorre = pGestor;
        return 0;
    }

    // Liga gestor de giros canión
    public int LigaGestorGirosCanion(CGestorGiros pGestor)
    {
        this.m_pGestorGirosCanion = pGestor;
        return 0;
    }

    public void DesligaGestorGirosTorreta()
    {
        this.m_pGestorGirosTorre = null;
    }

    public void DesligaGestorGirosCanion()
    {
        this.m_pGestorGirosCanion = null;
    }

    public void SetTipoVelocidad(TTipoVelVeh Vel)
    {
        this.m_TipoVel = Vel;
    }

    /// <summary>
    /// Starts the shot effect. It sets the direction weights, resets the shared timer, precomputes
    /// the curve bases, spawns muzzle smoke and works out when and where the shell lands. It needs
    /// both angle controllers linked.
    /// </summary>
    public void HazDisparo(TVector3 pPos, TSector pSector)
    {
        double angulo_rel;
        CVPSHumoDisparoTanque pParticula;
        TVector3 pos0 = new TVector3();
        TAngulo tmp_ang = new TAngulo();
        TVector2 ptmp1 = new TVector2();
        CEscenarioMundoVisual emv;

        // Asignamos la dirección del disparo
        angulo_rel = m_pGestorGirosTorre.GetAnguloRel().GetRadianes() + Math.PI;
        float sinAngRel, cosAngRel;
        Unity.Mathematics.math.sincos((float)angulo_rel, out sinAngRel, out cosAngRel);
        m_fMultiplicadorLongitudinal = -cosAngRel * (float)Math.Cos(Base.DEG_2_RAD(m_fCurrAnguloLongitudinal));
        m_fMultiplicadorTransversal = sinAngRel * (float)Math.Cos(Base.DEG_2_RAD(m_fCurrAnguloTransversal));

        // Comenzamos el tiro
        m_fAnguloLongitudinalDisparo = 0.0f;
        m_fAnguloTransversalDisparo = 0.0f;
        m_bDisparando = true;
        // The timer is shared with the impact effect, so a shot started during an impact restarts
        // the curve from frame 0 with the new direction.
        m_uTDisparo = 0;

        // Precalculamos
        m_fBaseFase0Longitudinal = (float)(Math.Pow(Math.E, Math.Log(1.0f / (1.0f - m_fTantoPorUnoLongMax)) / m_uT0));
        m_fBaseFase0Transversal = (float)(Math.Pow(Math.E, Math.Log(1.0f / (1.0f - m_fTantoPorUnoTransMax)) / m_uT0));
        // The fall phase uses the same fraction over T1 - T0 frames. As unsigned values, T1 must
        // exceed T0.
        m_fBaseFase1Longitudinal = (float)(Math.Pow(Math.E, Math.Log(1.0f / (1.0f - m_fTantoPorUnoLongMax)) / (m_uT1 - m_uT0)));
        m_fBaseFase1Transversal = (float)(Math.Pow(Math.E, Math.Log(1.0f / (1.0f - m_fTantoPorUnoTransMax)) / (m_uT1 - m_uT0)));

        m_fBaseRetroceso = (float)(Math.Pow(Math.E, Math.Log(1.0f / (1.0f - m_fTantoPorUnoRetrocesoMax)) / m_uT0Retroceso));
        // Slope of the linear return, from max*p at T0Retroceso down to zero at T1Retroceso.
        // Example: max 10, p 0.8, T0 5 and T1 15 give -8/10 = -0.8 per frame, reaching 0 at frame
        // 15.
        m_fPendiente = -(m_fMaxRetroceso * m_fTantoPorUnoRetrocesoMax) / (float)(m_uT1Retroceso - m_uT0Retroceso);

        // Metemos una particula de humo en el mundo por cada disparo
        pParticula = new CVPSHumoDisparoTanque();
        // Smoke is placed at the muzzle and faces the vehicle yaw plus the turret angle. If the
        // world refuses the particle, the reference is dropped.
        if (pParticula != null)
        {
            tmp_ang.SetSuma(m_pBicho.GetAngulo(), m_pGestorGirosTorre.GetAnguloRel());
            GetPosicionPuntaCanion(ref pos0);
            emv = Globals.g_pMundo.GetDescEscenario(m_pBicho.m_nEscenario).GetEmv();
            pParticula.Init(emv, pos0, tmp_ang, m_pGestorGirosCanion.GetAnguloRel());
            if (Globals.g_pMundo.MeteParticulaEnMundo(pParticula) != 0)
                pParticula = null;
        }

        // La bala destino
        m_bBalaLlegada = false;
        // Arrival delay rounded to the nearest frame by adding 0.5 before truncating. Example: 630
        // units at speed 40 gives 15.75 + 0.5 = 16.25, so 16 frames.
        m_uBoomRetardo = (uint)(0.5f + GlobalMembers.DistVector(m_pBicho.GetPos(), pPos) / m_fBoomVelBala);
        // Landing point pulled back half a unit toward the shooter in the ground plane. Example:
        // shooter at (0,0) and target at (10,0) give the direction (1,0), scaled by -0.5 to
        // (-0.5,0), so the landing is at (9.5,0).
        ptmp1.x = pPos.x - m_pBicho.GetPos().x;
        ptmp1.y = pPos.y - m_pBicho.GetPos().y;
        GlobalMembers.NormalizeVector(ref ptmp1);
        GlobalMembers.ScaleVector(ref ptmp1, ptmp1, -0.5f);
        m_vec3PosDestinoBala.x = pPos.x + ptmp1.x;
        m_vec3PosDestinoBala.y = pPos.y + ptmp1.y;
        m_vec3PosDestinoBala.z = pPos.z;
        // With no sector near the landing point, the whole shot effect is cancelled: no tilt, no
        // recoil and no arrival explosion.
        m_pSectorDestBala = pSector.GetMapa().FindSectorCercano(pPos, m_vec3PosDestinoBala, pSector);
        if (m_pSectorDestBala != null)
            m_vec3PosDestinoBala.z = m_pSectorDestBala.GetAltura(m_vec3PosDestinoBala);
        else
            m_bDisparando = false;

    }

    /// <summary>
    /// Starts the impact tilt. The direction comes from the hit point as seen from the vehicle, and
    /// the strength fades with distance. It uses the same curves as a shot but without recoil or a
    /// shell.
    /// </summary>
    public void RecibeImpacto(TVector3 pPos, TSector pSector)
    {
        TVector3 ptmp0 = new TVector3();
        TAngulo tmp_ang = new TAngulo();
        float dist;
        float fMulMax;
        float seno, coseno;


        // Asignamos la dirección del disparo
        GlobalMembers.SubVector(ref ptmp0, m_pBicho.GetPos(), pPos);
        tmp_ang.SetFromVector(ptmp0.x, ptmp0.y);
        tmp_ang.SetResta(tmp_ang, m_pBicho.GetAngulo());

        // Sacamos la multiplicacion del impacto
        dist = GlobalMembers.DistVector(m_pBicho.GetPos(), pPos);
        // Full strength within 100 units, linear fade to zero at 300, none beyond. Example: a hit
        // 200 units away gives 1 - 100/200 = 0.5.
        if (dist <= 100.0f)
            fMulMax = 1.0f;
        else
        {
            if (dist <= 300.0f)
                fMulMax = 1.0f - (dist - 100.0f) / 200.0f;
            else
                fMulMax = 0.0f;
        }

        // Los multiplicadores
        tmp_ang.SinCos(out seno, out coseno);
        // Example: a hit lying straight along the heading gives relative angle 0, sin 0 and cos 1,
        // so pitch takes -strength and roll is unchanged.
        m_fMultiplicadorLongitudinal = -coseno * fMulMax;
        m_fMultiplicadorTransversal = seno * fMulMax;

        // Comenzamos el tiro
        m_fAnguloLongitudinalDisparo = 0f;
        m_fAnguloTransversalDisparo = 0f;
        m_bRecibiendoImpacto = true;
        m_uTDisparo = 0;

        // Precalculamos
        m_fBaseFase0Longitudinal = (float)(Math.Pow(Math.E, Math.Log(1.0f / (1.0f - m_fTantoPorUnoLongMax)) / m_uT0));
        m_fBaseFase0Transversal = (float)(Math.Pow(Math.E, Math.Log(1.0f / (1.0f - m_fTantoPorUnoTransMax)) / m_uT0));
        m_fBaseFase1Longitudinal = (float)(Math.Pow(Math.E, Math.Log(1.0f / (1.0f - m_fTantoPorUnoLongMax)) / (m_uT1 - m_uT0)));
        m_fBaseFase1Transversal = (float)(Math.Pow(Math.E, Math.Log(1.0f / (1.0f - m_fTantoPorUnoTransMax)) / (m_uT1 - m_uT0)));

        m_fBaseRetroceso = (float)(Math.Pow(Math.E, Math.Log(1.0f / (1.0f - m_fTantoPorUnoRetrocesoMax)) / m_uT0Retroceso));
        m_fPendiente = -(m_fMaxRetroceso * m_fTantoPorUnoRetrocesoMax) / (float)(m_uT1Retroceso - m_uT0Retroceso);
    }

    /// <summary>
    /// Produces the same direction, distance fade and impact tilt as RecibeImpacto and sets the
    /// same flag, so an explosion nearby looks like a hit. It needs m_pBicho set.
    /// </summary>
    public void Explosiona(TVector3 pPos, TSector pSector)
    {
        TVector3 ptmp0 = new TVector3();
        TAngulo tmp_ang = new TAngulo();
        float dist;
        float fMulMax;
        float seno, coseno;

        // Asignamos la dirección del disparo
        GlobalMembers.SubVector(ref ptmp0, m_pBicho.GetPos(), pPos);
        tmp_ang.SetFromVector(ptmp0.x, ptmp0.y);
        tmp_ang.SetResta(tmp_ang, m_pBicho.GetAngulo());

        // Sacamos la multiplicacion del impacto
        dist = GlobalMembers.DistVector(m_pBicho.GetPos(), pPos);
        if (dist <= 100.0f)
            fMulMax = 1.0f;
        else
        {
            if (dist <= 300.0f)
                fMulMax = 1.0f - (dist - 100.0f) / 200.0f;
            else
                fMulMax = 0.0f;
        }

        // Los multiplicadores
        tmp_ang.SinCos(out seno, out coseno);
        m_fMultiplicadorLongitudinal = (float)(-coseno * fMulMax);
        m_fMultiplicadorTransversal = (float)(seno * fMulMax);

        // Comenzamos el tiro
        m_fAnguloLongitudinalDisparo = 0.0f;
        m_fAnguloTransversalDisparo = 0.0f;

        m_bRecibiendoImpacto = true;
        m_uTDisparo = 0;

        // Precalculamos
        m_fBaseFase0Longitudinal = (float)(Math.Pow(Math.E, Math.Log(1.0f / (1.0f - m_fTantoPorUnoLongMax)) / m_uT0));
        m_fBaseFase0Transversal = (float)(Math.Pow(Math.E, Math.Log(1.0f / (1.0f - m_fTantoPorUnoTransMax)) / m_uT0));
        m_fBaseFase1Longitudinal = (float)(Math.Pow(Math.E, Math.Log(1.0f / (1.0f - m_fTantoPorUnoLongMax)) / (m_uT1 - m_uT0)));
        m_fBaseFase1Transversal = (float)(Math.Pow(Math.E, Math.Log(1.0f / (1.0f - m_fTantoPorUnoTransMax)) / (m_uT1 - m_uT0)));

        m_fBaseRetroceso = (float)(Math.Pow(Math.E, Math.Log(1.0f / (1.0f - m_fTantoPorUnoRetrocesoMax)) / m_uT0Retroceso));
        m_fPendiente = -(m_fMaxRetroceso * m_fTantoPorUnoRetrocesoMax) / (float)(m_uT1Retroceso - m_uT0Retroceso);
    }

    /// <summary>
    /// Starts the hatch opening when the entry is animated. The four key frames come from named
    /// time marks in the passenger's animation sequence for this vehicle type. Without animation
    /// nothing changes.
    /// </summary>
    public void AvisaPasajeroEntrando(TPasajero pPasajero, bool bEsConductor, bool bConAnimacion = true)
    {
        uint uDist_0uno;

        // Comenzamos a abrir la tapa
        if (bConAnimacion)
        {
            m_bAbriendoTapa = true;
            m_uCounterTapa = 0;

            // El timing de la tapa depende del tipo de vehículo
            switch (this.m_enmTipoTanque)
            {
                case TTipoTanque.T18:
                    break;

                case TTipoTanque.TIGER:
                    {
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(545, "T0_TAPA_ABRIR");
                        this.m_uT0Tapa = uDist_0uno;
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(545, "T1_TAPA_ABRIR");
                        this.m_uT1Tapa = uDist_0uno;
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(545, "T2_TAPA_ABRIR");
                        this.m_uT2Tapa = uDist_0uno;
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(545, "T3_TAPA_ABRIR");
                        this.m_uT3Tapa = uDist_0uno;
                    }
                    break;

                case TTipoTanque.PANZER:
                    {
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(545, "T0_TAPA_ABRIR");
                        this.m_uT0Tapa = uDist_0uno;

                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(545, "T1_TAPA_ABRIR");
                        this.m_uT1Tapa = uDist_0uno;

                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(545, "T2_TAPA_ABRIR");
                        this.m_uT2Tapa = uDist_0uno;

                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(545, "T3_TAPA_ABRIR");
                        this.m_uT3Tapa = uDist_0uno;
                    }
                    break;

                case TTipoTanque.ANFIBIO:
                    {
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(547, "T0_TAPA_ABRIR");
                        this.m_uT0Tapa = uDist_0uno;
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(547, "T1_TAPA_ABRIR");
                        this.m_uT1Tapa = uDist_0uno;
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(547, "T2_TAPA_ABRIR");
                        this.m_uT2Tapa = uDist_0uno;
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(547, "T3_TAPA_ABRIR");
                        this.m_uT3Tapa = uDist_0uno;
                    }
                    break;

                case TTipoTanque.TANKE97:
                    {
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(549, "T0_TAPA_ABRIR");
                        this.m_uT0Tapa = uDist_0uno;
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(549, "T1_TAPA_ABRIR");

                        this.m_uT1Tapa = uDist_0uno;
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(549, "T2_TAPA_ABRIR");

                        this.m_uT2Tapa = uDist_0uno;
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(549, "T3_TAPA_ABRIR");

                        this.m_uT3Tapa = uDist_0uno;
                    }
                    break;

                case TTipoTanque.SDK:
                    {
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(551, "T0_TAPA_ABRIR");
                        this.m_uT0Tapa = uDist_0uno;
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(551, "T1_TAPA_ABRIR");
                        this.m_uT1Tapa = uDist_0uno;
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(551, "T2_TAPA_ABRIR");
                        this.m_uT2Tapa = uDist_0uno;
                        uDist_0uno = pPasajero.pBicho.Anim_GetFrameMarcaTiempo(551, "T3_TAPA_ABRIR");
                        this.m_uT3Tapa = uDist_0uno;
                    }
                    break;
            }
        }
    }

    public void AvisaFinEntrando(bool bConductor)
    {
    }

    /// <summary>
    /// Starts closing the hatch only when the leaving passenger has an exit sequence and uses it.
    /// The key frames come from closing marks in a per-type sequence, with the same trapezoid shape
    /// as opening.
    /// </summary>
    public void AvisaPasajeroSaliendo(TInfoPasajeroRecienSalido pPasajeroRecienSalido)
    {
        uint uDist_0uno;

        // Comenzamos a cerrar la tapa
        if ((pPasajeroRecienSalido.bTieneSecSalir) && (pPasajeroRecienSalido.bHacerUsoDeSecSalir))
        {
            m_bCerrandoTapa = true;
            m_uCounterTapa = 0;

            // El timing de la tapa depende del tipo de vehículo
            switch (this.m_enmTipoTanque)
            {
                case TTipoTanque.T18:
                    break;

                case TTipoTanque.TIGER:
                    {
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(546, "T0_TAPA_CERRAR");
                        this.m_uT0Tapa = uDist_0uno;

                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(546, "T1_TAPA_CERRAR");

                        this.m_uT1Tapa = uDist_0uno;
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(546, "T2_TAPA_CERRAR");

                        this.m_uT2Tapa = uDist_0uno;
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(546, "T3_TAPA_CERRAR");

                        this.m_uT3Tapa = uDist_0uno;
                    }
                    break;

                case TTipoTanque.PANZER:
                    {
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(546, "T0_TAPA_CERRAR");

                        this.m_uT0Tapa = uDist_0uno;
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(546, "T1_TAPA_CERRAR");

                        this.m_uT1Tapa = uDist_0uno;
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(546, "T2_TAPA_CERRAR");
                        this.m_uT2Tapa = uDist_0uno;

                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(546, "T3_TAPA_CERRAR");

                        this.m_uT3Tapa = uDist_0uno;
                    }
                    break;

                case TTipoTanque.ANFIBIO:
                    {
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(548, "T0_TAPA_CERRAR");

                        this.m_uT0Tapa = uDist_0uno;
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(548, "T1_TAPA_CERRAR");

                        this.m_uT1Tapa = uDist_0uno;
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(548, "T2_TAPA_CERRAR");

                        this.m_uT2Tapa = uDist_0uno;
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(548, "T3_TAPA_CERRAR");

                        this.m_uT3Tapa = uDist_0uno;
                    }
                    break;

                case TTipoTanque.TANKE97:
                    {
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(550, "T0_TAPA_CERRAR");

                        this.m_uT0Tapa = uDist_0uno;
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(550, "T1_TAPA_CERRAR");

                        this.m_uT1Tapa = uDist_0uno;
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(550, "T2_TAPA_CERRAR");

                        this.m_uT2Tapa = uDist_0uno;
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(550, "T3_TAPA_CERRAR");

                        this.m_uT3Tapa = uDist_0uno;
                    }
                    break;

                case TTipoTanque.SDK:
                    {
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(552, "T0_TAPA_CERRAR");
                        this.m_uT0Tapa = uDist_0uno;
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(552, "T1_TAPA_CERRAR");
                        this.m_uT1Tapa = uDist_0uno;
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(552, "T2_TAPA_CERRAR");
                        this.m_uT2Tapa = uDist_0uno;
                        uDist_0uno = pPasajeroRecienSalido.pBicho.Anim_GetFrameMarcaTiempo(552, "T3_TAPA_CERRAR");
                        this.m_uT3Tapa = uDist_0uno;
                    }
                    break;
            }
        }
    }

    public bool EstaCopilotoFuera()
    {
        return m_bCopilotoAsomado;
    }

    /// <summary>
    /// Moves a seated passenger out to stand in the turret. It does nothing when already in use,
    /// when the passenger is null or has no seat, or before Init. m_bCopilotoAsomado is set at
    /// the end if everything succeeded; otherwise it keeps its previous value.
    /// </summary>
    public void PonCopilotoEnTorreta(TPasajero pPasajero)
    {
        // vars
        bool bOk = false;
        TVector3 posTmp = new TVector3();
        TAngulo angTmp = new TAngulo();
        TSector ppSectorTmp = null;

        // vemos que se puede realizar la operación
        if (IsOk())
        {
            if (!m_bCopilotoAsomado)
            {
                if (pPasajero != null)
                {
                    if (pPasajero.pAsiento != null)
                    {
                        // nuevo pasajero
                        this.m_pCopiloto = pPasajero.pBicho;
                        // The copilot is set before CalcPosYAngTorretero runs, because that method
                        // writes nothing while m_pCopiloto is null.
                        this.m_pCopiloto.SetPintable(true);

                        // anotamos sus apuntes
                        this.m_pPasajeroCopiloto = pPasajero;

                        // lo enganchamos
                        this.m_pCopiloto.GetAnimador().Engancha(this.m_pBicho);

                        // actualiza la visualización de su asiento
                        pPasajero.pAsiento.bEstaFuera = true;

                        // sacamos parametros iniciales
                        CalcPosYAngTorretero(pPasajero, ref posTmp, ref ppSectorTmp, ref angTmp);

                        // le ponemos donde tiene que estar
                        this.m_pCopiloto.SetPos(posTmp);
                        this.m_pCopiloto.SetAngulo(angTmp);
                        this.m_pCopiloto.SetSector(ppSectorTmp);

                        // vista lista original
                        pPasajero.pBicho.GetUsaHab().SetListasOriginales(0);

                        // cambiamos los permisos
                        this.m_pCopiloto.PermiteVista(true);
                        this.m_pCopiloto.PermiteOido(true);

                        // El estado fisico
                        this.m_pCopiloto.SetEstadoFisico(CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO);

                        // GIRO DINAMICO
                        this.m_pCopiloto.Anim_FijarAnguloVisualDinamico_Ref(this.m_pBicho.GetAngulo());

                        // POSICIÓN DINAMICA
                        this.m_pCopiloto.Anim_FijarVisualDinamico_Ref(this.m_pBicho.GetPos());

                        // y todo ok
                        bOk = true;
                    }
                }
            }
        }

        // a correr
        this.m_bCopilotoAsomado = this.m_bCopilotoAsomado || bOk;
    }

    /// <summary>
    /// Reverses PonCopilotoEnTorreta. It needs Init, an attached vehicle, a copilot out and a
    /// stored seat record, and otherwise does nothing.
    /// </summary>
    public void QuitaCopilotoDeTorreta()
    {
        TVector3 posTmp = new TVector3();
        TAngulo angTmp = new TAngulo();
        TSector ppSectorTmp = null;

        // vemos que se puede realizar la operación
        if (IsOk())
        {
            if (m_pPasajeroCopiloto != null)
            {
                if (m_pBicho != null)
                {
                    if (m_bCopilotoAsomado)
                    {
                        if (m_pCopiloto != null)
                        {
                            // a pasear
                            m_pCopiloto.GetAnimador().Desengancha();

                            // quita cualquier giro interpolado
                            m_pCopiloto.Anim_QuitaFijarAnguloVisualDinamico_Ref();

                            // posicion dinamica
                            m_pCopiloto.Anim_QuitaFijarVisualDinamico_Ref();

                            // actualiza la visualización de su asiento
                            m_pPasajeroCopiloto.pAsiento.bEstaFuera = false;

                            // ya no esta en el copiloto
                            m_bCopilotoAsomado = false;

                            // la pintabilidad
                            m_pCopiloto.SetPintable(m_pPasajeroCopiloto.pAsiento.bPintable);

                            // cambiamos los permisos
                            m_pCopiloto.PermiteVista(false);
                            m_pCopiloto.PermiteOido(false);

                            // El estado fisico
                            m_pCopiloto.SetEstadoFisico(CBicho.TEstadoFisico.FST_ENHABITACULO);

                            // vista lista original
                            m_pCopiloto.GetUsaHab().SetListasDentroBicho();

                            // paramos su motor por si las moscas
                            m_pCopiloto.GetMotor().Para();

                            // sacamos parametros iniciales
                            CalcPosYAngTorretero(m_pPasajeroCopiloto, ref posTmp, ref ppSectorTmp, ref angTmp);

                            // le ponemos donde tiene que estar
                            m_pCopiloto.SetPos(posTmp);
                            m_pCopiloto.SetAngulo(angTmp);
                            m_pCopiloto.SetSector(ppSectorTmp);

                            // ok
                            m_pCopiloto = null;
                            m_pPasajeroCopiloto = null;
                        }
                    }
                }
            }
        }
    }

    public bool EsElCopiloto(CBicho pBicho)
    {
        // Compares references, so two different CBicho objects never match.
        return (object)pBicho == (object)m_pCopiloto;
    }

    public bool EsAnfibio()
    {
        return m_bEsAnfibio;
    }

    public void SetModoAnfibio()
    {
        // Has no effect on a vehicle without the amphibious capability.
        m_bEstaEnModoAnfibio = m_bEsAnfibio;
    }

    public void QuitaModoAnfibio()
    {
        m_bEstaEnModoAnfibio = false;
    }

    public bool EstaEnModoAnfibio()
    {
        // Reports false for non-amphibious vehicles even if the mode flag was loaded as true.
        if (!m_bEsAnfibio)
            return false;
        return m_bEstaEnModoAnfibio;
    }

    /// <summary>
    /// Starts bobbing from zero phase on all three axes with the pitch and roll phases rising. The
    /// heave direction flag keeps its previous value.
    /// </summary>
    public void ComienzaMamboleo()
    {
        this.m_EstadoQuieto = TEstadoQuieto.ST_QUIETO_MAMBOLEO;
        this.m_bBloqueoAlfaTransicion = false;
        this.m_bBloqueoBetaTransicion = false;
        this.m_bBloqueoAlturaTransicion = false;

        this.m_bIncAlfaFuncionMamboleo = true;
        this.m_bIncBetaFuncionMamboleo = true;

        this.m_aAlfaFuncionMamboleo.SetZero();
        this.m_aBetaFuncionMamboleo.SetZero();
        this.m_aAlturaFuncionMamboleo.SetZero();
    }

    /// <summary>
    /// Ends bobbing smoothly. It records, per axis, whether the phase lies strictly between 0 and
    /// 180 degrees. Run_MamboleoTransicion keeps stepping each axis until its phase turns negative
    /// in that case and positive otherwise, so the sine used by CalculaVerdaderosParamsMamboleo
    /// ends close to zero.
    /// </summary>
    public void FinalizaMamboleo()
    {
        this.m_EstadoQuieto = TEstadoQuieto.ST_QUIETO_TRANSICION;

        this.m_bDecrementarAlfaTransicion = this.m_aAlfaFuncionMamboleo.EsMenorQue(TAngulo.c_180_Ang) && this.m_aAlfaFuncionMamboleo.EsMayorQue(TAngulo.c_ZeroAng);
        this.m_bDecrementarBetaTransicion = this.m_aBetaFuncionMamboleo.EsMenorQue(TAngulo.c_180_Ang) && this.m_aBetaFuncionMamboleo.EsMayorQue(TAngulo.c_ZeroAng);
        this.m_bDecrementarAlturaTransicion = this.m_aAlturaFuncionMamboleo.EsMenorQue(TAngulo.c_180_Ang) && this.m_aAlturaFuncionMamboleo.EsMayorQue(TAngulo.c_ZeroAng);
    }

    public bool EstaEnModoMamboleo()
    {
        return (this.m_EstadoQuieto == TEstadoQuieto.ST_QUIETO_MAMBOLEO);
    }

    /// <summary>
    /// Called once per frame by both Run paths, after the shot and impact steps and before the
    /// suspension step.
    /// </summary>
    public void Run_Quieto()
    {
        switch (m_EstadoQuieto)
        {
            case TEstadoQuieto.ST_QUIETO_MAMBOLEO:
                Run_Mamboleo();
                break;

            case TEstadoQuieto.ST_QUIETO_TRANSICION:
                Run_MamboleoTransicion();
                break;

            case TEstadoQuieto.ST_QUIETO_SIN_HACER_NADA:
                break;
        }
    }

    /// <summary>
    /// Advances the three phases independently. With the default speeds of 11.05, 8.59 and 11.48
    /// degrees per frame, one full cycle takes about 32.6, 41.9 and 31.4 frames, so the combined
    /// motion rarely repeats.
    /// </summary>
    public void Run_Mamboleo()
    {
        // Alfa
        if (this.m_bIncAlfaFuncionMamboleo)
            this.m_aAlfaFuncionMamboleo.SetSuma(this.m_aAlfaFuncionMamboleo, this.m_aVelAlfaMamboleo);
        else
            this.m_aAlfaFuncionMamboleo.SetResta(this.m_aAlfaFuncionMamboleo, this.m_aVelAlfaMamboleo);

        // Beta
        if (this.m_bIncBetaFuncionMamboleo)
            this.m_aBetaFuncionMamboleo.SetSuma(this.m_aBetaFuncionMamboleo, this.m_aVelBetaMamboleo);
        else
            this.m_aBetaFuncionMamboleo.SetResta(this.m_aBetaFuncionMamboleo, this.m_aVelBetaMamboleo);

        // Altura
        if (this.m_bIncAlturaFuncionMamboleo)
            this.m_aAlturaFuncionMamboleo.SetSuma(this.m_aAlturaFuncionMamboleo, this.m_aVelVerticalMamboleo);
        else
            this.m_aAlturaFuncionMamboleo.SetResta(this.m_aAlturaFuncionMamboleo, this.m_aVelVerticalMamboleo);
    }

    /// <summary>
    /// Keeps stepping each axis until its phase changes sign in the expected direction, then locks
    /// that axis. When all three are locked, the state returns to idle. ComienzaMamboleo clears the
    /// lock flags, so each transition starts with all three axes free.
    /// </summary>
    public void Run_MamboleoTransicion()
    {
        // Alfa
        if (!this.m_bBloqueoAlfaTransicion)
        {
            if (this.m_bIncAlfaFuncionMamboleo)
                this.m_aAlfaFuncionMamboleo.SetSuma(this.m_aAlfaFuncionMamboleo, this.m_aVelAlfaMamboleo);
            else
                this.m_aAlfaFuncionMamboleo.SetResta(this.m_aAlfaFuncionMamboleo, this.m_aVelAlfaMamboleo);

            if (this.m_bDecrementarAlfaTransicion)
            {
                if (this.m_aAlfaFuncionMamboleo.EsNegativo())
                    this.m_bBloqueoAlfaTransicion = true;
            }
            else
            {
                if (this.m_aAlfaFuncionMamboleo.EsPositivo())
                    this.m_bBloqueoAlfaTransicion = true;
            }
        }

        // Beta
        if (!this.m_bBloqueoBetaTransicion)
        {
            if (this.m_bIncBetaFuncionMamboleo)
                this.m_aBetaFuncionMamboleo.SetSuma(this.m_aBetaFuncionMamboleo, this.m_aVelBetaMamboleo);
            else
                this.m_aBetaFuncionMamboleo.SetResta(this.m_aBetaFuncionMamboleo, this.m_aVelBetaMamboleo);

            if (this.m_bDecrementarBetaTransicion)
            {
                if (this.m_aBetaFuncionMamboleo.EsNegativo())
                    this.m_bBloqueoBetaTransicion = true;
            }
            else
            {
                if (this.m_aBetaFuncionMamboleo.EsPositivo())
                    this.m_bBloqueoBetaTransicion = true;
            }
        }

        // Altura
        if (!this.m_bBloqueoAlturaTransicion)
        {
            if (this.m_bIncAlturaFuncionMamboleo)
                this.m_aAlturaFuncionMamboleo.SetSuma(this.m_aAlturaFuncionMamboleo, this.m_aVelVerticalMamboleo);
            else
                this.m_aAlturaFuncionMamboleo.SetResta(this.m_aAlturaFuncionMamboleo, this.m_aVelVerticalMamboleo);

            if (this.m_bDecrementarAlturaTransicion)
            {
                if (this.m_aAlturaFuncionMamboleo.EsNegativo())
                    this.m_bBloqueoAlturaTransicion = true;
            }
            else
            {
                if (this.m_aAlturaFuncionMamboleo.EsPositivo())
                    this.m_bBloqueoAlturaTransicion = true;
            }
        }

        // ¿Terminamos la transición?
        if (this.m_bBloqueoAlfaTransicion && this.m_bBloqueoBetaTransicion && this.m_bBloqueoAlturaTransicion)
            this.m_EstadoQuieto = TEstadoQuieto.ST_QUIETO_SIN_HACER_NADA;
    }

    /// <summary>
    /// Turns the phases into output. Pitch is atan(height * sin(phase) / length), and the same
    /// holds for roll. Heave is the peak height times sin(phase). With the defaults the peaks are
    /// atan(3.05/134), about 0.0228 rad or 1.3 degrees, atan(2.28/45), about 0.0506 rad or 2.9
    /// degrees, and 2.28 units. In the idle state all three are zero.
    /// </summary>
    public void CalculaVerdaderosParamsMamboleo(ref float pfAlfa, ref float pfBeta, ref float pfAltura)
    {
        pfAlfa = 0.0f;
        pfBeta = 0.0f;
        pfAltura = 0.0f;

        if (m_EstadoQuieto != TEstadoQuieto.ST_QUIETO_SIN_HACER_NADA)
        {
            float fPseudoSenoAlfa = m_fAlturaMaximaMamboleoLongitudinal * Unity.Mathematics.math.sin(this.m_aAlfaFuncionMamboleo.GetRadianes());
            pfAlfa = Unity.Mathematics.math.atan(fPseudoSenoAlfa / this.m_fLongMamboleoAlfa);

            float fPseudoSenoBeta = this.m_fAlturaMaximaMamboleoTransversal * Unity.Mathematics.math.sin(this.m_aBetaFuncionMamboleo.GetRadianes());
            pfBeta = Unity.Mathematics.math.atan(fPseudoSenoBeta / this.m_fLongMamboleoBeta);

            pfAltura = this.m_fAlturaMaximaPlataformaMamboleo * Unity.Mathematics.math.sin(this.m_aAlturaFuncionMamboleo.GetRadianes());
        }
    }

    public bool SuspensionActiva()
    {
        // True while either land inertia axis is still stepping toward its target this frame. The
        // water interpolation flags are not included.
        return (this.m_bInterpolacionLongitudinal || this.m_bInterpolacionTransversal);
    }

    /// <summary>
    /// True only when no explosion, land tilt interpolation, shot, impact or bobbing is active and
    /// both angle controllers, if linked, report they are stopped. The bobbing transition state
    /// does not count as busy.
    /// </summary>
    public bool Quieto()
    {
        if ((!m_bExplotando) && (!m_bInterpolacionLongitudinal) && (!m_bInterpolacionTransversal)
            && (!m_bDisparando) && (!m_bRecibiendoImpacto) && (!EstaEnModoMamboleo()))
        {
            if (
                ((this.m_pGestorGirosTorre != null) ? (this.m_pGestorGirosTorre.GetEstado() == CGestorGiros.TState.ST_PARADO) : true)
                &&
                ((this.m_pGestorGirosCanion != null) ? (this.m_pGestorGirosCanion.GetEstado() == CGestorGiros.TState.ST_PARADO) : true)
                )
                return true;
        }
        return false;
    }

    public bool EstaDisparando()
    {
        return this.m_bDisparando;
    }

    public bool EstaRecibiendoImpacto()
    {
        return this.m_bRecibiendoImpacto;
    }

    public bool EstaExplosionando()
    {
        return this.m_bExplotando;
    }

    public TVector3 GetPivoteTorreta()
    {
        return this.m_vec3PivoteGiroTorreta;
    }

    /// <summary>
    /// Starts the vehicle's own destruction once; later calls are ignored while it is exploding.
    /// Lowering the sorting position by one unit changes only its draw ordering. The motor is then
    /// told to die, and the explosion waits in the stopping phase until the motor halts.
    /// </summary>
    public void InformaExplosionado()
    {
        TVector3 newPos = new TVector3();

        if (!m_bExplotando)
        {
            // bajamos esto de ordenación
            newPos = m_pBicho.GetPos();
            newPos.z = newPos.z - 1.0f;
            m_pBicho.GetAnimador().Anim_FuerzaPosOrdenacion(newPos);

            // a morir
            m_pBicho.GetMotor().Muerete();

            // Arrancamos los estados pertinentes
            m_bExplotando = true;
            m_enmEstadoExplotando = TEstadoExplotando.EXPL_ST_PARANDO;
        }
    }

    /// <summary>
    /// On reading, BorraVars clears everything first. The fields are then read in exactly the order
    /// they are written, so any field added must go in the same place for both directions. Fields
    /// are saved only when m_bOk is true, and the angle controllers and the copilot seat record are
    /// never saved. It returns 0.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            // Estados generales
            m_pBicho = _pRW.savPtr(m_pBicho);
            // Enumerations are stored as one byte each, so changing enum values breaks saved data.
            m_enmTipoGestion = (TTipoGestion)_pRW.savType((byte)m_enmTipoGestion);
            m_enmEstadoExplotando = (TEstadoExplotando)_pRW.savType((byte)m_enmEstadoExplotando);
            m_enmTipoTanque = (TTipoTanque)_pRW.savType((byte)m_enmTipoTanque);
            m_EstadoQuieto = (TEstadoQuieto)_pRW.savType((byte)m_EstadoQuieto);
            m_bEsAnfibio = _pRW.savType(m_bEsAnfibio);
            m_bEstaEnModoAnfibio = _pRW.savType(m_bEstaEnModoAnfibio);
            m_bDisparando = _pRW.savType(m_bDisparando);
            m_bRecibiendoImpacto = _pRW.savType(m_bRecibiendoImpacto);
            m_bExplotando = _pRW.savType(m_bExplotando);
            m_TipoVel = (TTipoVelVeh)_pRW.savType((byte)m_TipoVel);

            // Ruedas
            m_fRadioRuedas = _pRW.savType(m_fRadioRuedas);
            m_fFactorLineal = _pRW.savType(m_fFactorLineal);
            m_fFactorAngular = _pRW.savType(m_fFactorAngular);
            m_fAnguloRuedasMaximoAVelMin = _pRW.savType(m_fAnguloRuedasMaximoAVelMin);
            m_fAnguloRuedasMaximoAVelMax = _pRW.savType(m_fAnguloRuedasMaximoAVelMax);
            // The fixed-length wheel arrays go through savStandardSerialise and are assigned back,
            // since on reading the returned array replaces the old one.
            m_aListaRuedasIz = _pRW.savStandardSerialise(m_aListaRuedasIz);
            m_aListaRuedasDer = _pRW.savStandardSerialise(m_aListaRuedasDer);
            m_afZRuedasIz = _pRW.savStandardSerialise(m_afZRuedasIz);
            m_afZRuedasDer = _pRW.savStandardSerialise(m_afZRuedasDer);
            m_afAvanceRuedasDerechas = _pRW.savStandardSerialise(m_afAvanceRuedasDerechas);
            m_afAvanceRuedasIzquierdas = _pRW.savStandardSerialise(m_afAvanceRuedasIzquierdas);
            m_fGiroRuedas = _pRW.savType(m_fGiroRuedas);

            // Volante
            m_fVelAngRefPorcentageGiroVolante = _pRW.savType(m_fVelAngRefPorcentageGiroVolante);
            m_fRangoAnguloAVelMinDelVolante = _pRW.savType(m_fRangoAnguloAVelMinDelVolante);
            m_fRangoAnguloAVelMaxDelVolante = _pRW.savType(m_fRangoAnguloAVelMaxDelVolante);
            m_fAceleracionVolante = _pRW.savType(m_fAceleracionVolante);
            m_bInterpolaAnimVolante = _pRW.savType(m_bInterpolaAnimVolante);
            m_fIncAnimVolante = _pRW.savType(m_fIncAnimVolante);
            m_fDestAnimVolante = _pRW.savType(m_fDestAnimVolante);

            // Suspensión
            m_fAlfaDefecto = _pRW.savType(m_fAlfaDefecto);
            m_fBetaDefecto = _pRW.savType(m_fBetaDefecto);
            m_fAPlano = _pRW.savType(m_fAPlano);
            m_fBPlano = _pRW.savType(m_fBPlano);
            m_fCPlano = _pRW.savType(m_fCPlano);
            m_fMaxAnguloLongitudinal = _pRW.savType(m_fMaxAnguloLongitudinal);
            m_fMaxAnguloTransversal = _pRW.savType(m_fMaxAnguloTransversal);
            m_fAceleracionLongitudinal = _pRW.savType(m_fAceleracionLongitudinal);
            m_fAceleracionTransversal = _pRW.savType(m_fAceleracionTransversal);
            m_fFactorLongitudinal = _pRW.savType(m_fFactorLongitudinal);
            m_fFactorTransversal = _pRW.savType(m_fFactorTransversal);
            m_bInterpolacionLongitudinal = _pRW.savType(m_bInterpolacionLongitudinal);
            m_bInterpolacionTransversal = _pRW.savType(m_bInterpolacionTransversal);
            m_fIncAnimTransmisionLongitudinal = _pRW.savType(m_fIncAnimTransmisionLongitudinal);
            m_fIncAnimTransmisionTransversal = _pRW.savType(m_fIncAnimTransmisionTransversal);
            m_fAnguloFinalLongitudinal = _pRW.savType(m_fAnguloFinalLongitudinal);
            m_fAnguloFinalTransversal = _pRW.savType(m_fAnguloFinalTransversal);
            m_fCurrAnguloLongitudinal = _pRW.savType(m_fCurrAnguloLongitudinal);
            m_fCurrAnguloTransversal = _pRW.savType(m_fCurrAnguloTransversal);
            m_fAlfa = _pRW.savType(m_fAlfa);
            m_fBeta = _pRW.savType(m_fBeta);
            m_fCurrAlturaChasis = _pRW.savType(m_fCurrAlturaChasis);
            m_fTanquePlano0Factor = _pRW.savType(m_fTanquePlano0Factor);
            m_fTanquePlano1Factor = _pRW.savType(m_fTanquePlano1Factor);
            m_fTanquePlano2Factor = _pRW.savType(m_fTanquePlano2Factor);
            m_fDifMaxAltRuedas = _pRW.savType(m_fDifMaxAltRuedas);

            // Suspensión en el agua
            m_fMaxAnguloLongitudinal_Agua = _pRW.savType(m_fMaxAnguloLongitudinal_Agua);
            m_fMaxAnguloTransversal_Agua = _pRW.savType(m_fMaxAnguloTransversal_Agua);
            m_fAceleracionLongitudinal_Agua = _pRW.savType(m_fAceleracionLongitudinal_Agua);
            m_fAceleracionTransversal_Agua = _pRW.savType(m_fAceleracionTransversal_Agua);
            m_fFactorLongitudinal_Agua = _pRW.savType(m_fFactorLongitudinal_Agua);
            m_fFactorTransversal_Agua = _pRW.savType(m_fFactorTransversal_Agua);
            m_bInterpolacionLongitudinal_Agua = _pRW.savType(m_bInterpolacionLongitudinal_Agua);
            m_bInterpolacionTransversal_Agua = _pRW.savType(m_bInterpolacionTransversal_Agua);
            m_fIncAnimTransmisionLongitudinal_Agua = _pRW.savType(m_fIncAnimTransmisionLongitudinal_Agua);
            m_fIncAnimTransmisionTransversal_Agua = _pRW.savType(m_fIncAnimTransmisionTransversal_Agua);
            m_fAnguloFinalLongitudinal_Agua = _pRW.savType(m_fAnguloFinalLongitudinal_Agua);
            m_fAnguloFinalTransversal_Agua = _pRW.savType(m_fAnguloFinalTransversal_Agua);
            m_fCurrAnguloLongitudinal_Agua = _pRW.savType(m_fCurrAnguloLongitudinal_Agua);
            m_fCurrAnguloTransversal_Agua = _pRW.savType(m_fCurrAnguloTransversal_Agua);
            m_fAlfa_Agua = _pRW.savType(m_fAlfa_Agua);
            m_fBeta_Agua = _pRW.savType(m_fBeta_Agua);
            m_fCurrAlturaChasis_Agua = _pRW.savType(m_fCurrAlturaChasis_Agua);
            m_fTanquePlano0Factor_Agua = _pRW.savType(m_fTanquePlano0Factor_Agua);
            m_fTanquePlano1Factor_Agua = _pRW.savType(m_fTanquePlano1Factor_Agua);
            m_fTanquePlano2Factor_Agua = _pRW.savType(m_fTanquePlano2Factor_Agua);

            // Geometría y avance
            m_fAnchuraIz = _pRW.savType(m_fAnchuraIz);
            m_fAnchuraDer = _pRW.savType(m_fAnchuraDer);
            m_fLarguraDetras = _pRW.savType(m_fLarguraDetras);
            m_fLarguraDelante = _pRW.savType(m_fLarguraDelante);
            m_fUltimaPosVolante = _pRW.savType(m_fUltimaPosVolante);
            m_angUltimoAvRuedasDer = _pRW.savStandardSerialise(m_angUltimoAvRuedasDer);
            m_angUltimoAvRuedasIz = _pRW.savStandardSerialise(m_angUltimoAvRuedasIz);
            m_fUltimoAvanceCadenaDerecha = _pRW.savType(m_fUltimoAvanceCadenaDerecha);
            m_fUltimoAvanceCadenaIzquierda = _pRW.savType(m_fUltimoAvanceCadenaIzquierda);

            // Disparo
            m_uTDisparo = _pRW.savType(m_uTDisparo);
            m_uT0 = _pRW.savType(m_uT0);
            m_uT1 = _pRW.savType(m_uT1);
            m_uT2 = _pRW.savType(m_uT2);
            m_fMultiplicadorLongitudinal = _pRW.savType(m_fMultiplicadorLongitudinal);
            m_fMultiplicadorTransversal = _pRW.savType(m_fMultiplicadorTransversal);
            m_fAnguloLongitudinalMaximo = _pRW.savType(m_fAnguloLongitudinalMaximo);
            m_fAnguloTransversalMaximo = _pRW.savType(m_fAnguloTransversalMaximo);
            m_fAnguloLongitudinalDisparo = _pRW.savType(m_fAnguloLongitudinalDisparo);
            m_fAnguloTransversalDisparo = _pRW.savType(m_fAnguloTransversalDisparo);
            m_fAlturaChasisDisparo = _pRW.savType(m_fAlturaChasisDisparo);
            m_fAmplitudInicialLongitudinal = _pRW.savType(m_fAmplitudInicialLongitudinal);
            m_fAmplitudInicialTransversal = _pRW.savType(m_fAmplitudInicialTransversal);
            m_fAmplitudFinalLongitudinal = _pRW.savType(m_fAmplitudFinalLongitudinal);
            m_fAmplitudFinalTransversal = _pRW.savType(m_fAmplitudFinalTransversal);
            m_fBaseFase0Transversal = _pRW.savType(m_fBaseFase0Transversal);
            m_fBaseFase0Longitudinal = _pRW.savType(m_fBaseFase0Longitudinal);
            m_fBaseFase1Transversal = _pRW.savType(m_fBaseFase1Transversal);
            m_fBaseFase1Longitudinal = _pRW.savType(m_fBaseFase1Longitudinal);
            m_fTantoPorUnoLongMax = _pRW.savType(m_fTantoPorUnoLongMax);
            m_fTantoPorUnoTransMax = _pRW.savType(m_fTantoPorUnoTransMax);
            m_fT2Angulo = _pRW.savType(m_fT2Angulo);
            m_fHolguraRuedas = _pRW.savType(m_fHolguraRuedas);

            // Retroceso
            m_uT0Retroceso = _pRW.savType(m_uT0Retroceso);
            m_uT1Retroceso = _pRW.savType(m_uT1Retroceso);
            m_fMaxRetroceso = _pRW.savType(m_fMaxRetroceso);
            m_fTantoPorUnoRetrocesoMax = _pRW.savType(m_fTantoPorUnoRetrocesoMax);
            m_fCurrRetroceso = _pRW.savType(m_fCurrRetroceso);
            m_fBaseRetroceso = _pRW.savType(m_fBaseRetroceso);
            m_fPendiente = _pRW.savType(m_fPendiente);

            // Explosión y bala
            m_uNumBrazosExplosionTanque = _pRW.savType(m_uNumBrazosExplosionTanque);
            m_fBoomVelBala = _pRW.savType(m_fBoomVelBala);
            m_uBoomRetardo = _pRW.savType(m_uBoomRetardo);
            m_bBalaLlegada = _pRW.savType(m_bBalaLlegada);
            m_bHazExplosion = _pRW.savType(m_bHazExplosion);
            m_vec3PosDestinoBala = _pRW.savType(m_vec3PosDestinoBala);

            // Tapas
            m_uT0Tapa = _pRW.savType(m_uT0Tapa);
            m_uT1Tapa = _pRW.savType(m_uT1Tapa);
            m_uT2Tapa = _pRW.savType(m_uT2Tapa);
            m_uT3Tapa = _pRW.savType(m_uT3Tapa);
            m_fMaxTapa = _pRW.savType(m_fMaxTapa);
            m_bAbriendoTapa = _pRW.savType(m_bAbriendoTapa);
            m_bCerrandoTapa = _pRW.savType(m_bCerrandoTapa);
            m_uCounterTapa = _pRW.savType(m_uCounterTapa);
            m_fPosTapa = _pRW.savType(m_fPosTapa);

            // Torreta y movimiento
            m_vec3PivoteGiroTorreta = _pRW.savType(m_vec3PivoteGiroTorreta);
            m_bCopilotoAsomado = _pRW.savType(m_bCopilotoAsomado);
            m_vec3UltimaPos = _pRW.savType(m_vec3UltimaPos);
            m_angUltimoAngulo = _pRW.savType(m_angUltimoAngulo);
            m_vec3GenericVecVel = _pRW.savType(m_vec3GenericVecVel);
            m_fGenericVel = _pRW.savType(m_fGenericVel);
            m_fGenericVelDeseada = _pRW.savType(m_fGenericVelDeseada);
            m_angGenericVelAng = _pRW.savType(m_angGenericVelAng);
            m_vec2UltimoVectorVelocidad = _pRW.savType(m_vec2UltimoVectorVelocidad);
            m_fUltimaVelNormal = _pRW.savType(m_fUltimaVelNormal);
            m_fUltimaVelTangencial = _pRW.savType(m_fUltimaVelTangencial);
            m_fUltimaAceleracionNormal = _pRW.savType(m_fUltimaAceleracionNormal);
            m_fUltimaAceleracionTangencial = _pRW.savType(m_fUltimaAceleracionTangencial);

            // Mamboleo
            m_fLongMamboleoAlfa = _pRW.savType(m_fLongMamboleoAlfa);
            m_fLongMamboleoBeta = _pRW.savType(m_fLongMamboleoBeta);
            m_fAlturaMaximaMamboleoLongitudinal = _pRW.savType(m_fAlturaMaximaMamboleoLongitudinal);
            m_fAlturaMaximaMamboleoTransversal = _pRW.savType(m_fAlturaMaximaMamboleoTransversal);
            m_fAlturaMaximaPlataformaMamboleo = _pRW.savType(m_fAlturaMaximaPlataformaMamboleo);
            m_aVelAlfaMamboleo = _pRW.savType(m_aVelAlfaMamboleo);
            m_aVelBetaMamboleo = _pRW.savType(m_aVelBetaMamboleo);
            m_aVelVerticalMamboleo = _pRW.savType(m_aVelVerticalMamboleo);
            m_bIncAlfaFuncionMamboleo = _pRW.savType(m_bIncAlfaFuncionMamboleo);
            m_bIncBetaFuncionMamboleo = _pRW.savType(m_bIncBetaFuncionMamboleo);
            m_bIncAlturaFuncionMamboleo = _pRW.savType(m_bIncAlturaFuncionMamboleo);
            m_bDecrementarAlfaTransicion = _pRW.savType(m_bDecrementarAlfaTransicion);
            m_bDecrementarBetaTransicion = _pRW.savType(m_bDecrementarBetaTransicion);
            m_bDecrementarAlturaTransicion = _pRW.savType(m_bDecrementarAlturaTransicion);
            m_bBloqueoAlfaTransicion = _pRW.savType(m_bBloqueoAlfaTransicion);
            m_bBloqueoBetaTransicion = _pRW.savType(m_bBloqueoBetaTransicion);
            m_bBloqueoAlturaTransicion = _pRW.savType(m_bBloqueoAlturaTransicion);
            m_aAlfaFuncionMamboleo = _pRW.savType(m_aAlfaFuncionMamboleo);
            m_aBetaFuncionMamboleo = _pRW.savType(m_aBetaFuncionMamboleo);
            m_aAlturaFuncionMamboleo = _pRW.savType(m_aAlturaFuncionMamboleo);
            m_fAlfaMamboleo = _pRW.savType(m_fAlfaMamboleo);
            m_fBetaMamboleo = _pRW.savType(m_fBetaMamboleo);
            m_fAlturaChasisMamboleo = _pRW.savType(m_fAlturaChasisMamboleo);

            // Punteros y animación de explosión
            m_pSectorDestBala = _pRW.savPtr(m_pSectorDestBala);
            m_pCopiloto = _pRW.savPtr(m_pCopiloto);
            m_pszFicheroAniExplosion = _pRW.savStandardSerialise(m_pszFicheroAniExplosion);
            m_bHacerCambioAni = _pRW.savType(m_bHacerCambioAni);
            m_uFrameDePonerAni = _pRW.savType(m_uFrameDePonerAni);
            m_uCntrExplosionLlamas = _pRW.savType(m_uCntrExplosionLlamas);
            m_uSecExplosion = _pRW.savType(m_uSecExplosion);
            m_uCntrExplosionado = _pRW.savType(m_uCntrExplosionado);
        }
        return 0;
    }

    public void AssignGestorGirosTorreta(CGestorGiros pGestor)
    {
        this.m_pGestorGirosTorre = pGestor;
    }

    public void AssignGestorGirosCanion(CGestorGiros pGestor)
    {
        this.m_pGestorGirosCanion = pGestor;
    }

    private TTipoGestion GetTipoGestion()
    {
        return m_enmTipoGestion;
    }

    /// <summary>
    /// Resets state to defaults before Init or a load. Notable values: both wheel-slack limits
    /// start at 100, the plane factors at 1, the steering wheel at the centre (0.5), the explosion
    /// sequence at UInt32.MaxValue, and all bobbing direction flags at true. The vehicle type,
    /// management mode and explosion sub-state are not touched here.
    /// </summary>
    private void BorraVars()
    {
        // Generales
        m_pBicho = null;
        m_pGestorGirosTorre = null;
        m_pGestorGirosCanion = null;
        m_EstadoQuieto = TEstadoQuieto.ST_QUIETO_SIN_HACER_NADA;
        m_bEsAnfibio = false;
        m_bEstaEnModoAnfibio = false;
        m_bDisparando = false;
        m_bRecibiendoImpacto = false;
        m_bExplotando = false;
        m_TipoVel = TTipoVelVeh.VEL_NORMAL;

        // Ruedas
        m_fRadioRuedas = 0f;
        m_fFactorLineal = 0f;
        m_fFactorAngular = 0f;
        m_fAnguloRuedasMaximoAVelMin = 0f;
        m_fAnguloRuedasMaximoAVelMax = 0f;
        m_aListaRuedasIz[0] = TVector3.Zero;
        m_afZRuedasIz[0] = 0f;
        m_afZRuedasDer[0] = 0f;
        m_fGiroRuedas = 0f;

        // Volante
        m_fVelAngRefPorcentageGiroVolante = 0f;
        m_fRangoAnguloAVelMinDelVolante = 0f;
        m_fRangoAnguloAVelMaxDelVolante = 0f;
        m_fAceleracionVolante = 0f;
        m_bInterpolaAnimVolante = false;
        m_fIncAnimVolante = 0f;
        m_fDestAnimVolante = 0f;

        // Suspensión
        m_fAlfaDefecto = 0f;
        m_fBetaDefecto = 0f;
        m_fMaxAnguloLongitudinal = 0f;
        m_fAceleracionLongitudinal = 0f;
        m_fFactorLongitudinal = 0f;
        m_bInterpolacionLongitudinal = false;
        m_fIncAnimTransmisionLongitudinal = 0f;
        m_fAnguloFinalLongitudinal = 0f;
        m_fCurrAnguloLongitudinal = 0f;
        m_fMaxAnguloTransversal = 0f;
        m_fAceleracionTransversal = 0f;
        m_fFactorTransversal = 0f;
        m_bInterpolacionTransversal = false;
        m_fIncAnimTransmisionTransversal = 0f;
        m_fAnguloFinalTransversal = 0f;
        m_fCurrAnguloTransversal = 0f;
        m_fAlfa = 0f;
        m_fBeta = 0f;
        m_fCurrAlturaChasis = 0f;
        m_fTanquePlano0Factor = 1f;
        m_fTanquePlano1Factor = 1f;
        m_fTanquePlano2Factor = 1f;

        // Suspensión en el agua
        m_fMaxAnguloLongitudinal_Agua = 0f;
        m_fAceleracionLongitudinal_Agua = 0f;
        m_fFactorLongitudinal_Agua = 0f;
        m_bInterpolacionLongitudinal_Agua = false;
        m_fIncAnimTransmisionLongitudinal_Agua = 0f;
        m_fAnguloFinalLongitudinal_Agua = 0f;
        m_fCurrAnguloLongitudinal_Agua = 0f;
        m_fMaxAnguloTransversal_Agua = 0f;
        m_fAceleracionTransversal_Agua = 0f;
        m_fFactorTransversal_Agua = 0f;
        m_bInterpolacionTransversal_Agua = false;
        m_fIncAnimTransmisionTransversal_Agua = 0f;
        m_fAnguloFinalTransversal_Agua = 0f;
        m_fCurrAnguloTransversal_Agua = 0f;
        m_fAlfa_Agua = 0f;
        m_fBeta_Agua = 0f;
        m_fCurrAlturaChasis_Agua = 0f;
        m_fTanquePlano0Factor_Agua = 1f;
        m_fTanquePlano1Factor_Agua = 1f;
        m_fTanquePlano2Factor_Agua = 1f;
        m_fDifMaxAltRuedas = 100f;
        m_fAPlano = m_fBPlano = m_fCPlano = 0f;

        // Geometría y avance
        m_fAnchuraIz = 0f;
        m_fAnchuraDer = 0f;
        m_fLarguraDetras = 0f;
        m_fLarguraDelante = 0f;
        m_fUltimaPosVolante = 0.5f;
        m_angUltimoAvRuedasDer[0] = TAngulo.c_ZeroAng;
        m_angUltimoAvRuedasIz[0] = TAngulo.c_ZeroAng;
        m_fUltimoAvanceCadenaDerecha = 0f;
        m_fUltimoAvanceCadenaIzquierda = 0f;

        // Disparo
        m_uTDisparo = 0;
        m_uT0 = 0;
        m_uT1 = 0;
        m_uT2 = 0;
        m_fMultiplicadorLongitudinal = 0f;
        m_fMultiplicadorTransversal = 0f;
        m_fAnguloLongitudinalMaximo = 0f;
        m_fAnguloTransversalMaximo = 0f;
        m_fAnguloLongitudinalDisparo = 0f;
        m_fAnguloTransversalDisparo = 0f;
        m_fAlturaChasisDisparo = 0f;
        m_fAmplitudInicialLongitudinal = 0f;
        m_fAmplitudInicialTransversal = 0f;
        m_fAmplitudFinalLongitudinal = 0f;
        m_fAmplitudFinalTransversal = 0f;
        m_fBaseFase0Transversal = 0f;
        m_fBaseFase0Longitudinal = 0f;
        m_fBaseFase1Transversal = 0f;
        m_fBaseFase1Longitudinal = 0f;
        m_fTantoPorUnoLongMax = 0f;
        m_fTantoPorUnoTransMax = 0f;
        m_fT2Angulo = 0f;
        m_fHolguraRuedas = 100f;

        // Retroceso
        m_uT0Retroceso = 0;
        m_uT1Retroceso = 0;
        m_fMaxRetroceso = 0f;
        m_fTantoPorUnoRetrocesoMax = 0f;
        m_fCurrRetroceso = 0f;
        m_fBaseRetroceso = 0f;
        m_fPendiente = 0f;

        // Explosión y bala
        m_uNumBrazosExplosionTanque = 0;
        m_fBoomVelBala = 0f;
        m_uBoomRetardo = 0;
        m_bBalaLlegada = false;
        m_bHazExplosion = false;
        m_vec3PosDestinoBala = TVector3.Zero;

        // Tapas
        m_uT0Tapa = 0;
        m_uT1Tapa = 0;
        m_uT2Tapa = 0;
        m_uT3Tapa = 0;
        m_fMaxTapa = 0f;
        m_bAbriendoTapa = false;
        m_bCerrandoTapa = false;
        m_uCounterTapa = 0;
        m_fPosTapa = 0f;

        // Torreta y movimiento
        m_vec3PivoteGiroTorreta = TVector3.Zero;
        m_bCopilotoAsomado = false;
        m_vec3GenericVecVel = TVector3.Zero;
        m_fGenericVel = 0f;
        m_fGenericVelDeseada = 0f;
        m_angGenericVelAng = TAngulo.c_ZeroAng;
        m_vec2UltimoVectorVelocidad = TVector2.Zero;
        m_fUltimaVelTangencial = 0f;
        m_fUltimaVelNormal = 0f;
        m_fUltimaAceleracionNormal = 0f;
        m_fUltimaAceleracionTangencial = 0f;

        // Mamboleo
        m_fLongMamboleoAlfa = 0f;
        m_fLongMamboleoBeta = 0f;
        m_fAlturaMaximaMamboleoLongitudinal = 0f;
        m_fAlturaMaximaMamboleoTransversal = 0f;
        m_fAlturaMaximaPlataformaMamboleo = 0f;
        m_aVelAlfaMamboleo.SetGrados(0f);
        m_aVelBetaMamboleo.SetGrados(0f);
        m_aVelVerticalMamboleo.SetGrados(0f);
        m_bIncAlfaFuncionMamboleo = true;
        m_bIncBetaFuncionMamboleo = true;
        m_bIncAlturaFuncionMamboleo = true;
        m_bDecrementarAlfaTransicion = true;
        m_bDecrementarBetaTransicion = true;
        m_bDecrementarAlturaTransicion = true;
        m_bBloqueoAlfaTransicion = false;
        m_bBloqueoBetaTransicion = false;
        m_bBloqueoAlturaTransicion = false;
        m_aAlfaFuncionMamboleo.SetZero();
        m_aBetaFuncionMamboleo.SetZero();
        m_aAlturaFuncionMamboleo.SetZero();
        m_fAlfaMamboleo = 0f;
        m_fBetaMamboleo = 0f;
        m_fAlturaChasisMamboleo = 0f;

        // Punteros y animación de explosión
        m_pSectorDestBala = null;
        m_pCopiloto = null;
        m_pPasajeroCopiloto = null;
        m_pszFicheroAniExplosion = "";
        m_bHacerCambioAni = false;
        m_uFrameDePonerAni = 0;
        m_uCntrExplosionLlamas = 0;
        m_uSecExplosion = UInt32.MaxValue;
        m_uCntrExplosionado = 0;
    }

    private void LiberaVars()
    {
    }

    // Altura del terreno bajo un punto local del vehículo
    private float CalcAlturaDePuntoLocal(TVector2 pPos, ref TVector3 pDestPos)
    {
        // Converts a point given in the vehicle frame to world x and y by rotating it with the
        // vehicle yaw and adding the vehicle position, then reads the ground height of the nearest
        // sector there. If no sector is found the height is 0. Example: yaw 90 degrees and local
        // (10,0) give an offset of (0,10).
        float fX, fY;
        float fAltura = 0f;
        float fSeno, fCoseno;

        m_pBicho.GetAngulo().SinCos(out fSeno, out fCoseno);
        fX = pPos.x * fCoseno - pPos.y * fSeno + m_pBicho.GetPos().x;
        fY = pPos.x * fSeno + pPos.y * fCoseno + m_pBicho.GetPos().y;

        TVector3 vec3Punto = new TVector3(fX, fY, m_pBicho.GetPos().z);
        TSector pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), vec3Punto, m_pBicho.GetSector());
        if (pSector != null)
            fAltura = pSector.GetAltura(fX, fY);

        pDestPos = new TVector3(fX, fY, fAltura);
        return fAltura;
    }

    /// <summary>
    /// Fits the terrain plane under the vehicle from the wheel contact points, using the method for
    /// the current type. An unknown type leaves pA, pB and pC at their incoming values.
    /// </summary>
    private void CalcPlanoAproximado(TVector3[] paRuedasDer, TVector3[] paRuedasIz, ref float pA, ref float pB, ref float pC)
    {
        switch (m_enmTipoTanque)
        {
            case TTipoTanque.PANZER:
                CalcPlanoAproximado_Panzer3(paRuedasDer, paRuedasIz, ref pA, ref pB, ref pC);
                break;

            case TTipoTanque.TIGER:
                CalcPlanoAproximado_Tiger(paRuedasDer, paRuedasIz, ref pA, ref pB, ref pC);
                break;

            case TTipoTanque.ANFIBIO:
                CalcPlanoAproximado_Anfibio(paRuedasDer, paRuedasIz, ref pA, ref pB, ref pC);
                break;

            case TTipoTanque.TANKE97:
                CalcPlanoAproximado_Tanke97(paRuedasDer, paRuedasIz, ref pA, ref pB, ref pC);
                break;

            case TTipoTanque.T18:
                CalcPlanoAproximado_T18(paRuedasDer, paRuedasIz, ref pA, ref pB, ref pC);
                break;

            case TTipoTanque.SDK:
                CalcPlanoAproximado_SDK(paRuedasDer, paRuedasIz, ref pA, ref pB, ref pC);
                break;
        }
    }

    /// <summary>
    /// Builds three partial planes from mirrored wheel pairs (3,2), (4,1) and (5,0). Each partial
    /// plane is the mean of four triangles taken across both sides. The pairwise weighted means are
    /// then averaged, so with all factors at 1 the result is (P0 + 2*P1 + P2)/4. Needs six wheels
    /// per side.
    /// </summary>
    private void CalcPlanoAproximado_Panzer3(TVector3[] paRuedasDer, TVector3[] paRuedasIz, ref float pA, ref float pB, ref float pC)
    {
        float fA0 = 0f, fA1 = 0f, fA2 = 0f, fA3 = 0f;
        float fB0 = 0f, fB1 = 0f, fB2 = 0f, fB3 = 0f;
        float fC0 = 0f, fC1 = 0f, fC2 = 0f, fC3 = 0f;
        float fAPlano0, fBPlano0, fCPlano0;
        float fAPlano1, fBPlano1, fCPlano1;
        float fAPlano2, fBPlano2, fCPlano2;
        float fAMedia01, fBMedia01, fCMedia01;
        float fAMedia12, fBMedia12, fCMedia12;

        // Plano de las ruedas centrales
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[3], paRuedasIz[2], paRuedasDer[3], ref fA0, ref fB0, ref fC0);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[3], paRuedasDer[2], paRuedasIz[3], ref fA1, ref fB1, ref fC1);
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[3], paRuedasIz[2], paRuedasDer[2], ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[3], paRuedasDer[2], paRuedasIz[2], ref fA3, ref fB3, ref fC3);
        fAPlano0 = (fA0 + fA1 + fA2 + fA3) / 4f;
        fBPlano0 = (fB0 + fB1 + fB2 + fB3) / 4f;
        fCPlano0 = (fC0 + fC1 + fC2 + fC3) / 4f;

        // Plano de las ruedas intermedias
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[4], paRuedasIz[1], paRuedasDer[4], ref fA0, ref fB0, ref fC0);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[4], paRuedasDer[1], paRuedasIz[4], ref fA1, ref fB1, ref fC1);
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[4], paRuedasIz[1], paRuedasDer[1], ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[4], paRuedasDer[1], paRuedasIz[1], ref fA3, ref fB3, ref fC3);
        fAPlano1 = (fA0 + fA1 + fA2 + fA3) / 4f;
        fBPlano1 = (fB0 + fB1 + fB2 + fB3) / 4f;
        fCPlano1 = (fC0 + fC1 + fC2 + fC3) / 4f;

        // Plano de las ruedas extremas
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[5], paRuedasIz[0], paRuedasDer[5], ref fA0, ref fB0, ref fC0);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[5], paRuedasDer[0], paRuedasIz[5], ref fA1, ref fB1, ref fC1);
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[5], paRuedasIz[0], paRuedasDer[0], ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[5], paRuedasDer[0], paRuedasIz[0], ref fA3, ref fB3, ref fC3);
        fAPlano2 = (fA0 + fA1 + fA2 + fA3) / 4f;
        fBPlano2 = (fB0 + fB1 + fB2 + fB3) / 4f;
        fCPlano2 = (fC0 + fC1 + fC2 + fC3) / 4f;

        // Medias ponderadas
        fAMedia01 = (fAPlano0 * m_fTanquePlano0Factor + fAPlano1 * m_fTanquePlano1Factor) / 2f;
        fBMedia01 = (fBPlano0 * m_fTanquePlano0Factor + fBPlano1 * m_fTanquePlano1Factor) / 2f;
        fCMedia01 = (fCPlano0 * m_fTanquePlano0Factor + fCPlano1 * m_fTanquePlano1Factor) / 2f;
        fAMedia12 = (fAPlano1 * m_fTanquePlano1Factor + fAPlano2 * m_fTanquePlano2Factor) / 2f;
        fBMedia12 = (fBPlano1 * m_fTanquePlano1Factor + fBPlano2 * m_fTanquePlano2Factor) / 2f;
        fCMedia12 = (fCPlano1 * m_fTanquePlano1Factor + fCPlano2 * m_fTanquePlano2Factor) / 2f;

        pA = (fAMedia01 + fAMedia12) / 2f;
        pB = (fBMedia01 + fBMedia12) / 2f;
        pC = (fCMedia01 + fCMedia12) / 2f;
    }

    /// <summary>
    /// Same three-plane combination as the Panzer fitter, so with factors 1 the middle pair weighs
    /// half and each end pair a quarter.
    /// </summary>
    private void CalcPlanoAproximado_Anfibio(TVector3[] paRuedasDer, TVector3[] paRuedasIz, ref float pA, ref float pB, ref float pC)
    {
        float fA0 = 0f, fA1 = 0f, fA2 = 0f, fA3 = 0f;
        float fB0 = 0f, fB1 = 0f, fB2 = 0f, fB3 = 0f;
        float fC0 = 0f, fC1 = 0f, fC2 = 0f, fC3 = 0f;
        float fAPlano0, fBPlano0, fCPlano0;
        float fAPlano1, fBPlano1, fCPlano1;
        float fAPlano2, fBPlano2, fCPlano2;
        float fAMedia01, fBMedia01, fCMedia01;
        float fAMedia12, fBMedia12, fCMedia12;

        // Plano de las ruedas centrales
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[3], paRuedasIz[2], paRuedasDer[3], ref fA0, ref fB0, ref fC0);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[3], paRuedasDer[2], paRuedasIz[3], ref fA1, ref fB1, ref fC1);
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[3], paRuedasIz[2], paRuedasDer[2], ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[3], paRuedasDer[2], paRuedasIz[2], ref fA3, ref fB3, ref fC3);
        fAPlano0 = (fA0 + fA1 + fA2 + fA3) / 4f;
        fBPlano0 = (fB0 + fB1 + fB2 + fB3) / 4f;
        fCPlano0 = (fC0 + fC1 + fC2 + fC3) / 4f;

        // Plano de las ruedas intermedias
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[4], paRuedasIz[1], paRuedasDer[4], ref fA0, ref fB0, ref fC0);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[4], paRuedasDer[1], paRuedasIz[4], ref fA1, ref fB1, ref fC1);
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[4], paRuedasIz[1], paRuedasDer[1], ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[4], paRuedasDer[1], paRuedasIz[1], ref fA3, ref fB3, ref fC3);
        fAPlano1 = (fA0 + fA1 + fA2 + fA3) / 4f;
        fBPlano1 = (fB0 + fB1 + fB2 + fB3) / 4f;
        fCPlano1 = (fC0 + fC1 + fC2 + fC3) / 4f;

        // Plano de las ruedas extremas
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[5], paRuedasIz[0], paRuedasDer[5], ref fA0, ref fB0, ref fC0);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[5], paRuedasDer[0], paRuedasIz[5], ref fA1, ref fB1, ref fC1);
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[5], paRuedasIz[0], paRuedasDer[0], ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[5], paRuedasDer[0], paRuedasIz[0], ref fA3, ref fB3, ref fC3);
        fAPlano2 = (fA0 + fA1 + fA2 + fA3) / 4f;
        fBPlano2 = (fB0 + fB1 + fB2 + fB3) / 4f;
        fCPlano2 = (fC0 + fC1 + fC2 + fC3) / 4f;

        // Medias ponderadas
        fAMedia01 = (fAPlano0 * m_fTanquePlano0Factor + fAPlano1 * m_fTanquePlano1Factor) / 2f;
        fBMedia01 = (fBPlano0 * m_fTanquePlano0Factor + fBPlano1 * m_fTanquePlano1Factor) / 2f;
        fCMedia01 = (fCPlano0 * m_fTanquePlano0Factor + fCPlano1 * m_fTanquePlano1Factor) / 2f;
        fAMedia12 = (fAPlano1 * m_fTanquePlano1Factor + fAPlano2 * m_fTanquePlano2Factor) / 2f;
        fBMedia12 = (fBPlano1 * m_fTanquePlano1Factor + fBPlano2 * m_fTanquePlano2Factor) / 2f;
        fCMedia12 = (fCPlano1 * m_fTanquePlano1Factor + fCPlano2 * m_fTanquePlano2Factor) / 2f;

        pA = (fAMedia01 + fAMedia12) / 2f;
        pB = (fBMedia01 + fBMedia12) / 2f;
        pC = (fCMedia01 + fCMedia12) / 2f;
    }

    /// <summary>
    /// Same three-plane combination as the Panzer fitter. Wheels 0 to 5 of both sides must hold
    /// valid contact points.
    /// </summary>
    private void CalcPlanoAproximado_T18(TVector3[] paRuedasDer, TVector3[] paRuedasIz, ref float pA, ref float pB, ref float pC)
    {
        float fA0 = 0f, fA1 = 0f, fA2 = 0f, fA3 = 0f;
        float fB0 = 0f, fB1 = 0f, fB2 = 0f, fB3 = 0f;
        float fC0 = 0f, fC1 = 0f, fC2 = 0f, fC3 = 0f;
        float fAPlano0, fBPlano0, fCPlano0;
        float fAPlano1, fBPlano1, fCPlano1;
        float fAPlano2, fBPlano2, fCPlano2;
        float fAMedia01, fBMedia01, fCMedia01;
        float fAMedia12, fBMedia12, fCMedia12;

        // Plano de las ruedas centrales
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[3], paRuedasIz[2], paRuedasDer[3], ref fA0, ref fB0, ref fC0);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[3], paRuedasDer[2], paRuedasIz[3], ref fA1, ref fB1, ref fC1);
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[3], paRuedasIz[2], paRuedasDer[2], ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[3], paRuedasDer[2], paRuedasIz[2], ref fA3, ref fB3, ref fC3);
        fAPlano0 = (fA0 + fA1 + fA2 + fA3) / 4f;
        fBPlano0 = (fB0 + fB1 + fB2 + fB3) / 4f;
        fCPlano0 = (fC0 + fC1 + fC2 + fC3) / 4f;

        // Plano de las ruedas intermedias
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[4], paRuedasIz[1], paRuedasDer[4], ref fA0, ref fB0, ref fC0);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[4], paRuedasDer[1], paRuedasIz[4], ref fA1, ref fB1, ref fC1);
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[4], paRuedasIz[1], paRuedasDer[1], ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[4], paRuedasDer[1], paRuedasIz[1], ref fA3, ref fB3, ref fC3);
        fAPlano1 = (fA0 + fA1 + fA2 + fA3) / 4f;
        fBPlano1 = (fB0 + fB1 + fB2 + fB3) / 4f;
        fCPlano1 = (fC0 + fC1 + fC2 + fC3) / 4f;

        // Plano de las ruedas extremas
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[5], paRuedasIz[0], paRuedasDer[5], ref fA0, ref fB0, ref fC0);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[5], paRuedasDer[0], paRuedasIz[5], ref fA1, ref fB1, ref fC1);
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[5], paRuedasIz[0], paRuedasDer[0], ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[5], paRuedasDer[0], paRuedasIz[0], ref fA3, ref fB3, ref fC3);
        fAPlano2 = (fA0 + fA1 + fA2 + fA3) / 4f;
        fBPlano2 = (fB0 + fB1 + fB2 + fB3) / 4f;
        fCPlano2 = (fC0 + fC1 + fC2 + fC3) / 4f;

        // Medias ponderadas
        fAMedia01 = (fAPlano0 * m_fTanquePlano0Factor + fAPlano1 * m_fTanquePlano1Factor) / 2f;
        fBMedia01 = (fBPlano0 * m_fTanquePlano0Factor + fBPlano1 * m_fTanquePlano1Factor) / 2f;
        fCMedia01 = (fCPlano0 * m_fTanquePlano0Factor + fCPlano1 * m_fTanquePlano1Factor) / 2f;
        fAMedia12 = (fAPlano1 * m_fTanquePlano1Factor + fAPlano2 * m_fTanquePlano2Factor) / 2f;
        fBMedia12 = (fBPlano1 * m_fTanquePlano1Factor + fBPlano2 * m_fTanquePlano2Factor) / 2f;
        fCMedia12 = (fCPlano1 * m_fTanquePlano1Factor + fCPlano2 * m_fTanquePlano2Factor) / 2f;

        pA = (fAMedia01 + fAMedia12) / 2f;
        pB = (fBMedia01 + fBMedia12) / 2f;
        pC = (fCMedia01 + fCMedia12) / 2f;
    }

    /// <summary>
    /// Fits two partial planes, each the mean of four triangles over wheels 0 to 3, and returns
    /// (P0*f0 + P1*f1)/2. With both factors at 1 that is the plain average.
    /// </summary>
    private void CalcPlanoAproximado_SDK(TVector3[] paRuedasDer, TVector3[] paRuedasIz, ref float pA, ref float pB, ref float pC)
    {
        float fA0 = 0f, fA1 = 0f, fA2 = 0f, fA3 = 0f;
        float fB0 = 0f, fB1 = 0f, fB2 = 0f, fB3 = 0f;
        float fC0 = 0f, fC1 = 0f, fC2 = 0f, fC3 = 0f;
        float fAPlano0, fBPlano0, fCPlano0;
        float fAPlano1, fBPlano1, fCPlano1;

        // Plano de las ruedas centrales
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[2], paRuedasIz[1], paRuedasDer[2], ref fA0, ref fB0, ref fC0);
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[2], paRuedasIz[1], paRuedasDer[1], ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[2], paRuedasDer[1], paRuedasIz[2], ref fA1, ref fB1, ref fC1);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[2], paRuedasDer[1], paRuedasIz[1], ref fA3, ref fB3, ref fC3);
        fAPlano0 = (fA0 + fA1 + fA2 + fA3) / 4f;
        fBPlano0 = (fB0 + fB1 + fB2 + fB3) / 4f;
        fCPlano0 = (fC0 + fC1 + fC2 + fC3) / 4f;

        // Plano de las ruedas extremas
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[3], paRuedasIz[1], paRuedasDer[3], ref fA0, ref fB0, ref fC0);
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[3], paRuedasIz[0], paRuedasDer[0], ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[3], paRuedasDer[0], paRuedasIz[3], ref fA1, ref fB1, ref fC1);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[3], paRuedasDer[0], paRuedasIz[0], ref fA3, ref fB3, ref fC3);
        fAPlano1 = (fA0 + fA1 + fA2 + fA3) / 4f;
        fBPlano1 = (fB0 + fB1 + fB2 + fB3) / 4f;
        fCPlano1 = (fC0 + fC1 + fC2 + fC3) / 4f;

        pA = (fAPlano0 * m_fTanquePlano0Factor + fAPlano1 * m_fTanquePlano1Factor) / 2f;
        pB = (fBPlano0 * m_fTanquePlano0Factor + fBPlano1 * m_fTanquePlano1Factor) / 2f;
        pC = (fCPlano0 * m_fTanquePlano0Factor + fCPlano1 * m_fTanquePlano1Factor) / 2f;
    }

    /// <summary>
    /// Same three-plane combination as the Panzer fitter, driven by the six wheels per side that
    /// LeePosRuedas loads for this type.
    /// </summary>
    private void CalcPlanoAproximado_Tanke97(TVector3[] paRuedasDer, TVector3[] paRuedasIz, ref float pA, ref float pB, ref float pC)
    {
        float fA0 = 0f, fA1 = 0f, fA2 = 0f, fA3 = 0f;
        float fB0 = 0f, fB1 = 0f, fB2 = 0f, fB3 = 0f;
        float fC0 = 0f, fC1 = 0f, fC2 = 0f, fC3 = 0f;
        float fAPlano0, fBPlano0, fCPlano0;
        float fAPlano1, fBPlano1, fCPlano1;
        float fAPlano2, fBPlano2, fCPlano2;
        float fAMedia01, fBMedia01, fCMedia01;
        float fAMedia12, fBMedia12, fCMedia12;

        // Plano de las ruedas centrales
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[3], paRuedasIz[2], paRuedasDer[3], ref fA0, ref fB0, ref fC0);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[3], paRuedasDer[2], paRuedasIz[3], ref fA1, ref fB1, ref fC1);
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[3], paRuedasIz[2], paRuedasDer[2], ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[3], paRuedasDer[2], paRuedasIz[2], ref fA3, ref fB3, ref fC3);
        fAPlano0 = (fA0 + fA1 + fA2 + fA3) / 4f;
        fBPlano0 = (fB0 + fB1 + fB2 + fB3) / 4f;
        fCPlano0 = (fC0 + fC1 + fC2 + fC3) / 4f;

        // Plano de las ruedas intermedias
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[4], paRuedasIz[1], paRuedasDer[4], ref fA0, ref fB0, ref fC0);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[4], paRuedasDer[1], paRuedasIz[4], ref fA1, ref fB1, ref fC1);
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[4], paRuedasIz[1], paRuedasDer[1], ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[4], paRuedasDer[1], paRuedasIz[1], ref fA3, ref fB3, ref fC3);
        fAPlano1 = (fA0 + fA1 + fA2 + fA3) / 4f;
        fBPlano1 = (fB0 + fB1 + fB2 + fB3) / 4f;
        fCPlano1 = (fC0 + fC1 + fC2 + fC3) / 4f;

        // Plano de las ruedas extremas
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[5], paRuedasIz[0], paRuedasDer[5], ref fA0, ref fB0, ref fC0);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[5], paRuedasDer[0], paRuedasIz[5], ref fA1, ref fB1, ref fC1);
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[5], paRuedasIz[0], paRuedasDer[0], ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[5], paRuedasDer[0], paRuedasIz[0], ref fA3, ref fB3, ref fC3);
        fAPlano2 = (fA0 + fA1 + fA2 + fA3) / 4f;
        fBPlano2 = (fB0 + fB1 + fB2 + fB3) / 4f;
        fCPlano2 = (fC0 + fC1 + fC2 + fC3) / 4f;

        // Medias ponderadas
        fAMedia01 = (fAPlano0 * m_fTanquePlano0Factor + fAPlano1 * m_fTanquePlano1Factor) / 2f;
        fBMedia01 = (fBPlano0 * m_fTanquePlano0Factor + fBPlano1 * m_fTanquePlano1Factor) / 2f;
        fCMedia01 = (fCPlano0 * m_fTanquePlano0Factor + fCPlano1 * m_fTanquePlano1Factor) / 2f;
        fAMedia12 = (fAPlano1 * m_fTanquePlano1Factor + fAPlano2 * m_fTanquePlano2Factor) / 2f;
        fBMedia12 = (fBPlano1 * m_fTanquePlano1Factor + fBPlano2 * m_fTanquePlano2Factor) / 2f;
        fCMedia12 = (fCPlano1 * m_fTanquePlano1Factor + fCPlano2 * m_fTanquePlano2Factor) / 2f;

        pA = (fAMedia01 + fAMedia12) / 2f;
        pB = (fBMedia01 + fBMedia12) / 2f;
        pC = (fCMedia01 + fCMedia12) / 2f;
    }

    /// <summary>
    /// Two partial planes from pairs (2,1) and (0,3), averaged without the PLANO factors.
    /// </summary>
    private void CalcPlanoAproximado_Tiger(TVector3[] paRuedasDer, TVector3[] paRuedasIz, ref float pA, ref float pB, ref float pC)
    {
        float fA0 = 0f, fA1 = 0f, fA2 = 0f, fA3 = 0f;
        float fB0 = 0f, fB1 = 0f, fB2 = 0f, fB3 = 0f;
        float fC0 = 0f, fC1 = 0f, fC2 = 0f, fC3 = 0f;
        float fAPlano0, fBPlano0, fCPlano0;
        float fAPlano1, fBPlano1, fCPlano1;

        // Plano de las ruedas centrales
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[2], paRuedasIz[1], paRuedasDer[2], ref fA0, ref fB0, ref fC0);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[2], paRuedasDer[1], paRuedasIz[2], ref fA1, ref fB1, ref fC1);
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[2], paRuedasIz[1], paRuedasDer[1], ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[2], paRuedasDer[1], paRuedasIz[1], ref fA3, ref fB3, ref fC3);
        fAPlano0 = (fA0 + fA1 + fA2 + fA3) / 4f;
        fBPlano0 = (fB0 + fB1 + fB2 + fB3) / 4f;
        fCPlano0 = (fC0 + fC1 + fC2 + fC3) / 4f;

        // Plano de las ruedas extremas
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[3], paRuedasIz[0], paRuedasDer[3], ref fA0, ref fB0, ref fC0);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[3], paRuedasDer[0], paRuedasIz[3], ref fA1, ref fB1, ref fC1);
        UtilGeometry.GEOM_CalcPlano(paRuedasIz[3], paRuedasIz[0], paRuedasDer[0], ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(paRuedasDer[3], paRuedasDer[0], paRuedasIz[0], ref fA3, ref fB3, ref fC3);
        fAPlano1 = (fA0 + fA1 + fA2 + fA3) / 4f;
        fBPlano1 = (fB0 + fB1 + fB2 + fB3) / 4f;
        fCPlano1 = (fC0 + fC1 + fC2 + fC3) / 4f;

        pA = (fAPlano0 + fAPlano1) / 2f;
        pB = (fBPlano0 + fBPlano1) / 2f;
        pC = (fCPlano0 + fCPlano1) / 2f;
    }

    /// <summary>
    /// Copies the motor values once per frame so every later step sees the same numbers. The
    /// vertical velocity component is dropped.
    /// </summary>
    private void CalculaParametrosMovimiento()
    {
        m_vec3GenericVecVel = new TVector3(m_pBicho.GetMotor().GetVecVel().x, m_pBicho.GetMotor().GetVecVel().y, 0f);
        m_fGenericVel = m_pBicho.GetMotor().GetVel();
        m_fGenericVelDeseada = m_pBicho.GetMotor().GetVelDeseada();
        m_angGenericVelAng.CopyFrom(m_pBicho.GetMotor().GetVelAng());
        m_vec3UltimaPos = m_pBicho.GetPos();
        m_angUltimoAngulo.Set(m_pBicho.GetAngulo());
    }

    private float CalcTantoPorUnoAnimVolante()
    {
        // An unknown mode gives 0, which puts the steering wheel at full lock to one side.
        float fTantoPorUno = 0f;
        switch (GetTipoGestion())
        {
            case TTipoGestion.GESTION_RAILES:
                fTantoPorUno = CalcTantoPorUnoAnimVolante_GestionRailes();
                break;

            case TTipoGestion.GESTION_LIBRE:
                fTantoPorUno = CalcTantoPorUnoAnimVolante_GestionLibre();
                break;
        }
        return fTantoPorUno;
    }

    private float CalcTantoPorUnoAnimVolante_GestionLibre()
    {
        // Steering from the direction of travel relative to the heading. Below a speed of 0.5 the
        // last position is kept.
        float fRango = EsVelRapida() ? m_fRangoAnguloAVelMinDelVolante : m_fRangoAnguloAVelMaxDelVolante;
        float fRangoOpuesto = 180f - fRango;
        TVector2 vec2Vel = new TVector2(m_vec3GenericVecVel.x, m_vec3GenericVecVel.y);
        TAngulo angBicho = m_pBicho.GetAngulo();
        TAngulo angVel = new TAngulo();
        TAngulo angRel = new TAngulo();
        float fAngulo, fTantoPorUno;

        if (m_fGenericVel < 0.5f)
            fTantoPorUno = m_fUltimaPosVolante;
        else
        {
            angVel.SetFromVector(vec2Vel.x, vec2Vel.y);
            angRel.SetResta(angVel, angBicho);
            fAngulo = angRel.GetGrados();

            // Clamps the relative heading into plus or minus the range, and mirrors the rear
            // quadrants so that reversing steers like driving forward. Example with a range of 30:
            // a heading of 100 degrees in the second quadrant, under 150, gives 30; 170 gives 180
            // - 170 = 10.
            if (Base.PERTENECE_AL_CUADRANTE_1(fAngulo))
                fAngulo = fAngulo > fRango ? fRango : fAngulo;
            else if (Base.PERTENECE_AL_CUADRANTE_4(fAngulo))
                fAngulo = fAngulo < -fRango ? -fRango : fAngulo;
            else if (Base.PERTENECE_AL_CUADRANTE_2(fAngulo))
                fAngulo = fAngulo < fRangoOpuesto ? fRango : 180f - fAngulo;
            else if (Base.PERTENECE_AL_CUADRANTE_3(fAngulo))
                fAngulo = fAngulo > -fRangoOpuesto ? -fRango : -180f - fAngulo;

            // Maps minus the range to 0 and plus the range to 1. Example: range 30 and angle 15
            // give (15 + 30)/60 = 0.75.
            fAngulo += fRango;
            fTantoPorUno = fAngulo / (fRango * 2f);
        }
        return fTantoPorUno;
    }

    private float CalcTantoPorUnoAnimVolante_GestionRailes()
    {
        // Steering from the turning rate, clamped to the reference rate and signed. Moving
        // backwards flips the side. Example: reference 10 and rate +5 while moving forward give
        // 0.5 * (1 - 0.5) = 0.25; backwards it gives 0.75.
        bool bPositivo = m_angGenericVelAng.EsPositivo();
        float fTantoPorUno;
        float fVelAng = Math.Abs(m_angGenericVelAng.GetGrados());
        float fVelAngLimitada = fVelAng < m_fVelAngRefPorcentageGiroVolante ? fVelAng : m_fVelAngRefPorcentageGiroVolante;
        fVelAngLimitada = bPositivo ? fVelAngLimitada : -fVelAngLimitada;

        if (m_fGenericVel >= 0f)
            fTantoPorUno = 0.5f * (1f - fVelAngLimitada / m_fVelAngRefPorcentageGiroVolante);
        else
            fTantoPorUno = 0.5f * (1f + fVelAngLimitada / m_fVelAngRefPorcentageGiroVolante);

        return fTantoPorUno;
    }

    /// <summary>
    /// Order matters. The steering runs before the advance, which reads m_fUltimaPosVolante. The
    /// bobbing output is computed before Run_Quieto steps the phases, so it uses last frame's
    /// phases. The water suspension reads that output. AplicaParametros runs last and sends
    /// everything.
    /// </summary>
    private void Run_GestionLibre()
    {
        RunLibre_Volante();
        RunLibre_Avance();
        RunLibre_Mamboleo();
        if (m_bDisparando)
            RunLibre_Disparando();
        if (m_bRecibiendoImpacto)
            RunLibre_RecibiendoDisparo();
        if (m_bCopilotoAsomado)
            Run_Copiloto();
        RunLibre_Extras();
        Run_Quieto();
        RunLibre_Suspension();
        ActualizaPasajeros();
        AplicaParametros();
    }

    /// <summary>
    /// Same sequence as the free path with the rail variants. The only rail-specific steps are the
    /// steering and wheel-roll formulas.
    /// </summary>
    private void Run_GestionRail()
    {
        RunRailes_Volante();
        RunRailes_Avance();
        RunRailes_Mamboleo();
        if (m_bDisparando)
            RunRailes_Disparando();
        if (m_bRecibiendoImpacto)
            RunRailes_RecibiendoDisparo();
        if (m_bCopilotoAsomado)
            Run_Copiloto();
        RunRailes_Extras();
        Run_Quieto();
        RunRailes_Suspension();
        ActualizaPasajeros();
        AplicaParametros();
    }

    private void RunLibre_Volante()
    {
        // Solo los vehículos con ruedas tienen volante
        switch (m_enmTipoTanque)
        {
            case TTipoTanque.SDK:
                RunLibre_Volante_SDK();
                break;
        }
    }

    private void RunLibre_Volante_SDK()
    {
        RunGenerico_Volante_TanqueConRuedas();
    }

    private void RunRailes_Volante()
    {
        // Solo los vehículos con ruedas tienen volante
        switch (m_enmTipoTanque)
        {
            case TTipoTanque.SDK:
                RunRailes_Volante_SDK();
                break;
        }
    }

    private void RunRailes_Volante_SDK()
    {
        RunGenerico_Volante_TanqueConRuedas();
    }

    /// <summary>
    /// Runs only when the cabin has a driver with a body. While a speed is requested, the wheel
    /// heads for the mode's target; otherwise it returns to the centre. Large gaps move one step
    /// per frame. Example: step 0.05 from 0.5 toward 0.8 takes six frames, and any overshoot clamps
    /// to the target.
    /// </summary>
    private void RunGenerico_Volante_TanqueConRuedas()
    {
        TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();
        if ((pConductor != null ? pConductor.pBicho : null) != null)
        {
            if (m_fGenericVelDeseada != 0f)
            {
                float fTantoPorUno = CalcTantoPorUnoAnimVolante();
                if (Math.Abs(fTantoPorUno - m_fUltimaPosVolante) > m_fAceleracionVolante)
                {
                    m_fIncAnimVolante = fTantoPorUno > m_fUltimaPosVolante ? m_fAceleracionVolante : -m_fAceleracionVolante;
                    m_fDestAnimVolante = fTantoPorUno;
                    m_bInterpolaAnimVolante = true;
                }
                else
                    m_fUltimaPosVolante = fTantoPorUno;
            }
            else if (!m_bInterpolaAnimVolante)
            {
                // volvemos al centro
                m_fDestAnimVolante = 0.5f;
                if (Math.Abs(m_fDestAnimVolante - m_fUltimaPosVolante) > m_fAceleracionVolante)
                {
                    m_fIncAnimVolante = m_fDestAnimVolante > m_fUltimaPosVolante ? m_fAceleracionVolante : -m_fAceleracionVolante;
                    m_bInterpolaAnimVolante = true;
                }
                else
                    m_fUltimaPosVolante = m_fDestAnimVolante;
            }

            if (m_bInterpolaAnimVolante)
            {
                m_fUltimaPosVolante += m_fIncAnimVolante;
                if (m_fIncAnimVolante > 0f && m_fUltimaPosVolante > m_fDestAnimVolante)
                {
                    m_fUltimaPosVolante = m_fDestAnimVolante;
                    m_bInterpolaAnimVolante = false;
                    return;
                }
                if (m_fIncAnimVolante < 0f && m_fUltimaPosVolante < m_fDestAnimVolante)
                {
                    m_fUltimaPosVolante = m_fDestAnimVolante;
                    m_bInterpolaAnimVolante = false;
                }
            }
        }
    }

    /// <summary>
    /// An amphibious vehicle afloat does not advance its tracks.
    /// </summary>
    private void RunLibre_Avance()
    {
        switch (m_enmTipoTanque)
        {
            case TTipoTanque.ANFIBIO:
                if (!m_bEstaEnModoAnfibio)
                    RunGenerico_AvanceOrugas();
                break;

            case TTipoTanque.PANZER:
            case TTipoTanque.T18:
            case TTipoTanque.TANKE97:
            case TTipoTanque.TIGER:
                RunGenerico_AvanceOrugas();
                break;

            case TTipoTanque.SDK:
                RunGenerico_AvanceRuedas();
                break;
        }
    }

    private void RunRailes_Avance()
    {
        switch (m_enmTipoTanque)
        {
            case TTipoTanque.ANFIBIO:
                if (!m_bEstaEnModoAnfibio)
                    RunGenerico_AvanceOrugas();
                break;

            case TTipoTanque.PANZER:
            case TTipoTanque.T18:
            case TTipoTanque.TANKE97:
            case TTipoTanque.TIGER:
                RunGenerico_AvanceOrugas();
                break;

            case TTipoTanque.SDK:
                RunGenerico_AvanceRuedas();
                break;
        }
    }

    /// <summary>
    /// Projects the velocity onto the heading by rotating it by minus the yaw. Both tracks get the
    /// linear part, and turning adds the angular part to the right track and subtracts it from the
    /// left. Example: linear factor 2 and forward speed 3 give 6 each; with an angular factor of
    /// 0.5 and a turn of 10 degrees, right gets 11 and left 1.
    /// </summary>
    private void RunGenerico_AvanceOrugas()
    {
        float fAvanceIzq, fAvanceDer;
        fAvanceIzq = fAvanceDer = 0f;
        float fVelTangencial, fVelAng;
        TVector2 vec2Vel = new TVector2(m_vec3GenericVecVel.x, m_vec3GenericVecVel.y);
        float fSeno, fCoseno;

        Unity.Mathematics.math.sincos(-m_pBicho.GetAngulo().GetRadianes(), out fSeno, out fCoseno);
        fVelTangencial = vec2Vel.x * fCoseno - vec2Vel.y * fSeno;
        fAvanceIzq = m_fFactorLineal * fVelTangencial;
        fAvanceDer = fAvanceIzq;

        // el giro hace que cada cadena avance distinto
        if (!m_angGenericVelAng.EsZero())
        {
            fVelAng = m_angGenericVelAng.GetGrados();
            fAvanceDer += m_fFactorAngular * fVelAng;
            fAvanceIzq += m_fFactorAngular * -fVelAng;
        }

        m_fUltimoAvanceCadenaDerecha += fAvanceDer;
        m_fUltimoAvanceCadenaIzquierda += fAvanceIzq;
    }

    private void RunGenerico_AvanceRuedas()
    {
        TAngulo angAvance = new TAngulo();
        float fGiroVolante, fAnguloRel, fFactorGiro, fTmp;
        int nRueda;
        float fFactorVelAng = GetTipoGestion() == TTipoGestion.GESTION_LIBRE ? FACTOR_VEL_ANG_AVANCE_RUEDAS_LIBRE : FACTOR_VEL_ANG_AVANCE_RUEDAS_RAILES;

        // giro lateral de las ruedas
        fGiroVolante = 2f * (m_fUltimaPosVolante - 0.5f);
        m_fGiroRuedas = fGiroVolante * (EsVelRapida() ? -m_fAnguloRuedasMaximoAVelMax : -m_fAnguloRuedasMaximoAVelMin);

        // ¿vamos hacia delante?
        angAvance.SetFromVector(m_vec3GenericVecVel.x, m_vec3GenericVecVel.y);
        angAvance.SetResta(angAvance, m_pBicho.GetAngulo());
        fAnguloRel = angAvance.GetGrados();
        // Motion within 90 degrees of the heading counts as forward; anything else rolls the
        // wheels backwards.
        bool bHaciaDelante = fAnguloRel >= -90f && fAnguloRel <= 90f;

        // Steering damps the roll: up to 34 percent less at full lock when fast and up to 80
        // percent less when slow.
        fTmp = 2f * Math.Abs(m_fUltimaPosVolante - 0.5f);
        if (EsVelRapida())
            fFactorGiro = 1f - 0.34f * fTmp;
        else
            fFactorGiro = 1f - 0.8f * fTmp;

        // Roll angle in radians is (speed + k * |turn rate|)/radius. Example: radius 20, speed 10
        // and free mode (k = 0) give 0.5 rad; at full lock while slow that drops to 0.1 rad.
        fTmp = (Math.Abs(m_fGenericVel) + fFactorVelAng * Math.Abs(m_angGenericVelAng.GetGrados())) / m_fRadioRuedas;
        angAvance.SetRadianes(fFactorGiro * fTmp);

        if (bHaciaDelante)
        {
            for (nRueda = 0; nRueda < 6; nRueda++)
            {
                m_angUltimoAvRuedasDer[nRueda].SetSuma(m_angUltimoAvRuedasDer[nRueda], angAvance);
                m_angUltimoAvRuedasIz[nRueda].SetSuma(m_angUltimoAvRuedasIz[nRueda], angAvance);
            }
            return;
        }

        for (nRueda = 0; nRueda < 6; nRueda++)
        {
            m_angUltimoAvRuedasDer[nRueda].SetResta(m_angUltimoAvRuedasDer[nRueda], angAvance);
            m_angUltimoAvRuedasIz[nRueda].SetResta(m_angUltimoAvRuedasIz[nRueda], angAvance);
        }
    }

    private void RunLibre_Suspension()
    {
        switch (m_enmTipoTanque)
        {
            // Afloat, the amphibious vehicle takes the water suspension; on land it uses the same
            // terrain fit as the others.
            case TTipoTanque.ANFIBIO:
                if (m_bEstaEnModoAnfibio)
                    RunModoAnfibio_Suspension();
                else
                    RunGenerico_Suspension();
                break;

            case TTipoTanque.PANZER:
            case TTipoTanque.T18:
            case TTipoTanque.SDK:
            case TTipoTanque.TANKE97:
            case TTipoTanque.TIGER:
                RunGenerico_Suspension();
                break;
        }
    }

    private void RunRailes_Suspension()
    {
        switch (m_enmTipoTanque)
        {
            case TTipoTanque.ANFIBIO:
                if (m_bEstaEnModoAnfibio)
                    RunModoAnfibio_Suspension();
                else
                    RunGenerico_Suspension();
                break;

            case TTipoTanque.PANZER:
            case TTipoTanque.T18:
            case TTipoTanque.SDK:
            case TTipoTanque.TANKE97:
            case TTipoTanque.TIGER:
                RunGenerico_Suspension();
                break;
        }
    }

    /// <summary>
    /// Samples the ground under every wheel, fits a plane, and derives the terrain pitch and roll,
    /// the inertia tilt, each wheel's height and the chassis height. Results are stored for
    /// AplicaParametros_Generico.
    /// </summary>
    private void RunGenerico_Suspension()
    {
        TVector2 vec2Aceleracion = new TVector2();
        float fA = 0f;
        float fB = 0f;
        float fC = 0f;
        float fAlfaPlano = 0f;
        float fBetaPlano = 0f;
        float fAlturaChasis, fZBicho, fAnguloLongitudinal, fAnguloTransversal;
        TVector3[] aRuedasDer = new TVector3[6];
        TVector3[] aRuedasIz = new TVector3[6];
        uint uRueda;
        uint uNumRuedas = CalculaRuedasPorLado();
        fAnguloLongitudinal = fAnguloTransversal = 0f;

        // posiciones de las ruedas sobre el terreno
        CalculaPosDefRuedasTanque(aRuedasDer, aRuedasIz);

        // velocidades y aceleraciones en ejes del vehículo
        float fSeno, fCoseno;
        Unity.Mathematics.math.sincos(-m_pBicho.GetAngulo().GetRadianes(), out fSeno, out fCoseno);
        TVector2 vec2Vel = new TVector2(m_vec3GenericVecVel.x, m_vec3GenericVecVel.y);
        // Acceleration is the change in velocity since the last frame. It is then split, with the
        // velocity, into forward and sideways parts in the vehicle frame.
        GlobalMembers.SubVector(ref vec2Aceleracion, vec2Vel, m_vec2UltimoVectorVelocidad);
        m_vec2UltimoVectorVelocidad = vec2Vel;
        m_fUltimaVelTangencial = vec2Vel.x * fCoseno - vec2Vel.y * fSeno;
        m_fUltimaVelNormal = vec2Vel.x * fSeno + vec2Vel.y * fCoseno;
        m_fUltimaAceleracionTangencial = vec2Aceleracion.x * fCoseno - vec2Aceleracion.y * fSeno;
        m_fUltimaAceleracionNormal = vec2Aceleracion.x * fSeno + vec2Aceleracion.y * fCoseno;

        // plano del terreno
        CalcPlanoAproximado(aRuedasDer, aRuedasIz, ref fA, ref fB, ref fC);
        UtilGeometry.GEOM_CalcPlanoAngulos(fA, fB, ref fAlfaPlano, ref fBetaPlano);
        m_fAPlano = fA;
        m_fBPlano = fB;
        m_fCPlano = fC;

        // inclinación por inercia
        fAnguloLongitudinal = m_fUltimaAceleracionTangencial * m_fFactorLongitudinal;
        fAnguloTransversal = m_fUltimaAceleracionNormal * -m_fFactorTransversal;
        if (fAnguloLongitudinal > m_fMaxAnguloLongitudinal)
            fAnguloLongitudinal = m_fMaxAnguloLongitudinal;
        if (fAnguloLongitudinal < -m_fMaxAnguloLongitudinal)
            fAnguloLongitudinal = -m_fMaxAnguloLongitudinal;
        if (fAnguloTransversal > m_fMaxAnguloTransversal)
            fAnguloTransversal = m_fMaxAnguloTransversal;
        if (fAnguloTransversal < -m_fMaxAnguloTransversal)
            fAnguloTransversal = -m_fMaxAnguloTransversal;

        // Targets larger than one step are approached one step per frame; smaller targets are
        // taken at once. Because this is decided again each frame, the shown angle never moves by
        // more than one step per frame. Example: step 0.5 and target 2 from 0 give 0.5, then 1.0;
        // if the target then falls to 0.3 it is taken directly.
        if (Math.Abs(fAnguloLongitudinal) > m_fAceleracionLongitudinal)
        {
            if (fAnguloLongitudinal > 0f)
                m_fIncAnimTransmisionLongitudinal = m_fAceleracionLongitudinal;
            else
                m_fIncAnimTransmisionLongitudinal = -m_fAceleracionLongitudinal;
            m_fAnguloFinalLongitudinal = fAnguloLongitudinal;
            m_bInterpolacionLongitudinal = true;
        }
        else
            m_bInterpolacionLongitudinal = false;

        if (Math.Abs(fAnguloTransversal) > m_fAceleracionTransversal)
        {
            if (fAnguloTransversal > 0f)
                m_fIncAnimTransmisionTransversal = m_fAceleracionTransversal;
            else
                m_fIncAnimTransmisionTransversal = -m_fAceleracionTransversal;
            m_fAnguloFinalTransversal = fAnguloTransversal;
            m_bInterpolacionTransversal = true;
        }
        else
            m_bInterpolacionTransversal = false;

        if (m_bInterpolacionLongitudinal)
        {
            m_fCurrAnguloLongitudinal += m_fIncAnimTransmisionLongitudinal;
            if (m_fIncAnimTransmisionLongitudinal > 0f && m_fCurrAnguloLongitudinal > m_fAnguloFinalLongitudinal)
            {
                m_fCurrAnguloLongitudinal = m_fAnguloFinalLongitudinal;
                m_bInterpolacionLongitudinal = false;
            }
            else if (m_fIncAnimTransmisionLongitudinal < 0f && m_fCurrAnguloLongitudinal < m_fAnguloFinalLongitudinal)
            {
                m_fCurrAnguloLongitudinal = m_fAnguloFinalLongitudinal;
                m_bInterpolacionLongitudinal = false;
            }
        }
        else
            m_fCurrAnguloLongitudinal = fAnguloLongitudinal;

        if (m_bInterpolacionTransversal)
        {
            m_fCurrAnguloTransversal += m_fIncAnimTransmisionTransversal;
            if (m_fIncAnimTransmisionTransversal > 0f && m_fCurrAnguloTransversal > m_fAnguloFinalTransversal)
            {
                m_fCurrAnguloTransversal = m_fAnguloFinalTransversal;
                m_bInterpolacionTransversal = false;
            }
            else if (m_fIncAnimTransmisionTransversal < 0f && m_fCurrAnguloTransversal < m_fAnguloFinalTransversal)
            {
                m_fCurrAnguloTransversal = m_fAnguloFinalTransversal;
                m_bInterpolacionTransversal = false;
            }
        }
        else
            m_fCurrAnguloTransversal = fAnguloTransversal;

        // Plane angles in degrees, with the roll sign flipped to match the suspension joint.
        m_fAlfa = Base.RAD_2_DEG(fAlfaPlano);
        m_fBeta = Base.RAD_2_DEG(-fBetaPlano);

        // alturas de las ruedas respecto al chasis
        fZBicho = m_pBicho.GetPos().z;
        // Each wheel follows the ground but may sit at most m_fDifMaxAltRuedas below the plane.
        // Example: plane z 10, ground 4 and limit 3 give 7. The height is stored relative to the
        // vehicle's z.
        for (uRueda = 0; uRueda < uNumRuedas; uRueda++)
        {
            float fZReal = aRuedasIz[uRueda].z;
            float fZPlano = aRuedasIz[uRueda].x * fA + aRuedasIz[uRueda].y * fB + fC;
            if (fZPlano - fZReal > m_fDifMaxAltRuedas)
                fZReal = fZPlano - m_fDifMaxAltRuedas;
            m_afZRuedasIz[uRueda] = fZReal - fZBicho;
        }
        for (uRueda = 0; uRueda < uNumRuedas; uRueda++)
        {
            float fZReal = aRuedasDer[uRueda].z;
            float fZPlano = aRuedasDer[uRueda].x * fA + aRuedasDer[uRueda].y * fB + fC;
            if (fZPlano - fZReal > m_fDifMaxAltRuedas)
                fZReal = fZPlano - m_fDifMaxAltRuedas;
            m_afZRuedasDer[uRueda] = fZReal - fZBicho;
        }

        // Chassis offset is the plane height at the vehicle position minus the vehicle's z.
        fAlturaChasis = m_pBicho.GetPos().x * fA + m_pBicho.GetPos().y * fB + fC - fZBicho;
        m_fCurrAlturaChasis = fAlturaChasis;
    }

    /// <summary>
    /// Afloat version. The inertia tilt works as on land but with the _Agua settings, there is no
    /// terrain plane, and each wheel's height comes from rotating its rest offset by the hull's
    /// total pitch and roll.
    /// </summary>
    private void RunModoAnfibio_Suspension()
    {
        TVector2 vec2Aceleracion = new TVector2();
        float fAnguloLongitudinal, fAnguloTransversal;
        uint uRueda;
        uint uNumRuedas = CalculaRuedasPorLado();
        TVector3[] aRuedasDer = new TVector3[6];
        TVector3[] aRuedasIz = new TVector3[6];
        fAnguloLongitudinal = fAnguloTransversal = 0f;

        // velocidades y aceleraciones en ejes del vehículo
        float fSeno, fCoseno;
        Unity.Mathematics.math.sincos(-m_pBicho.GetAngulo().GetRadianes(), out fSeno, out fCoseno);
        TVector2 vec2Vel = new TVector2(m_vec3GenericVecVel.x, m_vec3GenericVecVel.y);
        GlobalMembers.SubVector(ref vec2Aceleracion, vec2Vel, m_vec2UltimoVectorVelocidad);
        m_vec2UltimoVectorVelocidad = vec2Vel;
        m_fUltimaVelTangencial = vec2Vel.x * fCoseno - vec2Vel.y * fSeno;
        m_fUltimaVelNormal = vec2Vel.x * fSeno + vec2Vel.y * fCoseno;
        m_fUltimaAceleracionTangencial = vec2Aceleracion.x * fCoseno - vec2Aceleracion.y * fSeno;
        m_fUltimaAceleracionNormal = vec2Aceleracion.x * fSeno + vec2Aceleracion.y * fCoseno;

        // inclinación por inercia en el agua
        fAnguloLongitudinal = m_fUltimaAceleracionTangencial * m_fFactorLongitudinal_Agua;
        fAnguloTransversal = m_fUltimaAceleracionNormal * -m_fFactorTransversal_Agua;
        if (fAnguloLongitudinal > m_fMaxAnguloLongitudinal_Agua)
            fAnguloLongitudinal = m_fMaxAnguloLongitudinal_Agua;
        if (fAnguloLongitudinal < -m_fMaxAnguloLongitudinal_Agua)
            fAnguloLongitudinal = -m_fMaxAnguloLongitudinal_Agua;
        if (fAnguloTransversal > m_fMaxAnguloTransversal_Agua)
            fAnguloTransversal = m_fMaxAnguloTransversal_Agua;
        if (fAnguloTransversal < -m_fMaxAnguloTransversal_Agua)
            fAnguloTransversal = -m_fMaxAnguloTransversal_Agua;

        if (Math.Abs(fAnguloLongitudinal) > m_fAceleracionLongitudinal_Agua)
        {
            if (fAnguloLongitudinal > 0f)
                m_fIncAnimTransmisionLongitudinal_Agua = m_fAceleracionLongitudinal_Agua;
            else
                m_fIncAnimTransmisionLongitudinal_Agua = -m_fAceleracionLongitudinal_Agua;
            m_fAnguloFinalLongitudinal_Agua = fAnguloLongitudinal;
            m_bInterpolacionLongitudinal_Agua = true;
        }
        else
            m_bInterpolacionLongitudinal_Agua = false;

        if (Math.Abs(fAnguloTransversal) > m_fAceleracionTransversal_Agua)
        {
            if (fAnguloTransversal > 0f)
                m_fIncAnimTransmisionTransversal_Agua = m_fAceleracionTransversal_Agua;
            else
                m_fIncAnimTransmisionTransversal_Agua = -m_fAceleracionTransversal_Agua;
            m_fAnguloFinalTransversal_Agua = fAnguloTransversal;
            m_bInterpolacionTransversal_Agua = true;
        }
        else
            m_bInterpolacionTransversal_Agua = false;

        if (m_bInterpolacionLongitudinal_Agua)
        {
            m_fCurrAnguloLongitudinal_Agua += m_fIncAnimTransmisionLongitudinal_Agua;
            if (m_fIncAnimTransmisionLongitudinal_Agua > 0f && m_fCurrAnguloLongitudinal_Agua > m_fAnguloFinalLongitudinal_Agua)
            {
                m_fCurrAnguloLongitudinal_Agua = m_fAnguloFinalLongitudinal_Agua;
                m_bInterpolacionLongitudinal_Agua = false;
            }
            else if (m_fIncAnimTransmisionLongitudinal_Agua < 0f && m_fCurrAnguloLongitudinal_Agua < m_fAnguloFinalLongitudinal_Agua)
            {
                m_fCurrAnguloLongitudinal_Agua = m_fAnguloFinalLongitudinal_Agua;
                m_bInterpolacionLongitudinal_Agua = false;
            }
        }
        else
            m_fCurrAnguloLongitudinal_Agua = fAnguloLongitudinal;

        if (m_bInterpolacionTransversal_Agua)
        {
            m_fCurrAnguloTransversal_Agua += m_fIncAnimTransmisionTransversal_Agua;
            if (m_fIncAnimTransmisionTransversal_Agua > 0f && m_fCurrAnguloTransversal_Agua > m_fAnguloFinalTransversal_Agua)
            {
                m_fCurrAnguloTransversal_Agua = m_fAnguloFinalTransversal_Agua;
                m_bInterpolacionTransversal_Agua = false;
            }
            else if (m_fIncAnimTransmisionTransversal_Agua < 0f && m_fCurrAnguloTransversal_Agua < m_fAnguloFinalTransversal_Agua)
            {
                m_fCurrAnguloTransversal_Agua = m_fAnguloFinalTransversal_Agua;
                m_bInterpolacionTransversal_Agua = false;
            }
        }
        else
            m_fCurrAnguloTransversal_Agua = fAnguloTransversal;

        m_fAlfa_Agua = 0f;
        m_fBeta_Agua = 0f;
        m_fCurrAlturaChasis_Agua = 0f;

        // las ruedas siguen la inclinación del casco
        CalculaPosRuedasRotadas(aRuedasDer, aRuedasIz,
            m_fAlfaMamboleo + Base.DEG_2_RAD(m_fCurrAnguloLongitudinal_Agua + m_fAlfa_Agua + m_fAlfaDefecto),
            m_fBetaMamboleo + Base.DEG_2_RAD(-m_fCurrAnguloTransversal_Agua + m_fBeta_Agua + m_fBetaDefecto));
        for (uRueda = 0; uRueda < uNumRuedas; uRueda++)
            m_afZRuedasIz[uRueda] = aRuedasIz[uRueda].z;
        for (uRueda = 0; uRueda < uNumRuedas; uRueda++)
            m_afZRuedasDer[uRueda] = aRuedasDer[uRueda].z;
    }

    private void RunLibre_Extras()
    {
        RunGenerico_Extras();
    }

    private void RunRailes_Extras()
    {
        RunGenerico_Extras();
    }

    /// <summary>
    /// Needs both angle controllers linked, because they are dereferenced without checks.
    /// </summary>
    private void RunGenerico_Extras()
    {
        m_pBicho.Anim_SetGiroTorreta(m_pGestorGirosTorre.GetAnguloRel().GetRadianes());
        m_pBicho.Anim_SetInclinacionCanon(m_pGestorGirosCanion.GetAnguloRel().GetRadianes());
        m_pBicho.Anim_SetRetrocesoTubo(m_fCurrRetroceso);
    }

    private void Run_AbriendoTapa()
    {
        if (m_bAbriendoTapa)
        {
            // The counter starts from 0 at each notice. T18 sets no joint, but its counter still
            // runs until FinAnimTapa ends it.
            m_fPosTapa = GetPosTapa_Tanque(m_uCounterTapa++);
            switch (m_enmTipoTanque)
            {
                case TTipoTanque.PANZER:
                    m_pBicho.Anim_SetAperturaTapa(m_fPosTapa);
                    break;

                case TTipoTanque.TIGER:
                    m_pBicho.Anim_SetAperturaTapa(m_fPosTapa);
                    break;

                case TTipoTanque.ANFIBIO:
                    m_pBicho.Anim_SetAperturaTapa(m_fPosTapa);
                    break;

                case TTipoTanque.TANKE97:
                    m_pBicho.Anim_SetAperturaTapa(m_fPosTapa);
                    break;

                case TTipoTanque.SDK:
                    m_pBicho.Anim_SetAperturaTapa_Torreta(m_fPosTapa);
                    break;
            }
            // Ends the opening once the counter has passed the last key frame.
            if (FinAnimTapa())
                m_bAbriendoTapa = false;
        }
    }

    private void Run_CerrandoTapa()
    {
        if (m_bCerrandoTapa)
        {
            m_fPosTapa = GetPosTapa_Tanque(m_uCounterTapa++);
            switch (m_enmTipoTanque)
            {
                case TTipoTanque.PANZER:
                    m_pBicho.Anim_SetAperturaTapa(m_fPosTapa);
                    break;

                case TTipoTanque.TIGER:
                    m_pBicho.Anim_SetAperturaTapa(m_fPosTapa);
                    break;

                case TTipoTanque.ANFIBIO:
                    m_pBicho.Anim_SetAperturaTapa(m_fPosTapa);
                    break;

                case TTipoTanque.TANKE97:
                    m_pBicho.Anim_SetAperturaTapa(m_fPosTapa);
                    break;

                case TTipoTanque.SDK:
                    m_pBicho.Anim_SetAperturaTapa_Torreta(m_fPosTapa);
                    break;
            }
            if (FinAnimTapa())
                m_bCerrandoTapa = false;
        }
    }

    private void RunLibre_Disparando()
    {
        RunGenerico_Disparando();
    }

    private void RunRailes_Disparando()
    {
        RunGenerico_Disparando();
    }

    /// <summary>
    /// Evaluates the shot curves at the current frame before the timer advances, so the first frame
    /// uses t = 0.
    /// </summary>
    private void RunGenerico_Disparando()
    {
        m_fAnguloLongitudinalDisparo = GetFuncionLongitudinal(m_uTDisparo, TTipoEfecto.FX_DISPARO);
        m_fAnguloTransversalDisparo = GetFuncionTransversal(m_uTDisparo, TTipoEfecto.FX_DISPARO);
        m_fCurrRetroceso = GetFuncionRetrocesoDisparo(m_uTDisparo);

        // altura del chasis por el cabeceo
        m_fAlturaChasisDisparo = 0f;
        if (m_fAnguloLongitudinalDisparo >= 0f)
            m_fAlturaChasisDisparo += (float)Math.Tan(Base.DEG_2_RAD(m_fAnguloLongitudinalDisparo)) * m_fLarguraDetras;
        else
            m_fAlturaChasisDisparo += (float)Math.Tan(Base.DEG_2_RAD(-m_fAnguloLongitudinalDisparo)) * m_fLarguraDelante;
        if (m_fAnguloTransversalDisparo >= 0f)
            m_fAlturaChasisDisparo += (float)Math.Tan(Base.DEG_2_RAD(m_fAnguloTransversalDisparo)) * m_fAnchuraIz;
        else
            m_fAlturaChasisDisparo += (float)Math.Tan(Base.DEG_2_RAD(-m_fAnguloTransversalDisparo)) * m_fAnchuraDer;

        // ¿ha llegado la bala?
        if (m_uTDisparo >= m_uBoomRetardo && !m_bBalaLlegada)
        {
            m_bBalaLlegada = true;
            if (m_bHazExplosion)
                TRegistroTiposExplosionGrafica.InsertaExplosionGraficaEnMundo(m_vec3PosDestinoBala, m_pSectorDestBala,
                    TTipoExplosionGrafica.EXPLO_GRA_CANION_TANQUE, UtilVehiculos.UTV_PuntoDentroDeAlgunVehiculo(m_vec3PosDestinoBala, m_pSectorDestBala));
            Globals.g_pMundo.InsertaExplosion(m_vec3PosDestinoBala, m_pSectorDestBala, TTipoExplosion.EXPLO_TANQUE, m_pBicho);
            PrimSonidos.PlaySonidoLogico(Base.STR2FLI('E', 'X', 'P', 'L'), m_vec3PosDestinoBala, m_pSectorDestBala, m_pBicho);
            PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('E', 'X', 'B', '2'), m_vec3PosDestinoBala, m_pSectorDestBala.GetIndiceEscenario(), m_pBicho.GetToken(), VOL_SONIDO);
        }

        IncContadorEfecto(TTipoEfecto.FX_DISPARO);
    }

    private void RunLibre_RecibiendoDisparo()
    {
        RunGenerico_RecibiendoDisparo();
    }

    private void RunRailes_RecibiendoDisparo()
    {
        RunGenerico_RecibiendoDisparo();
    }

    /// <summary>
    /// Same tilt and chassis lift as a shot, but with no recoil and no shell arrival. The impact
    /// timer rises twice as fast through the first phase.
    /// </summary>
    private void RunGenerico_RecibiendoDisparo()
    {
        m_fAnguloLongitudinalDisparo = GetFuncionLongitudinal(m_uTDisparo, TTipoEfecto.FX_IMPACTO);
        m_fAnguloTransversalDisparo = GetFuncionTransversal(m_uTDisparo, TTipoEfecto.FX_IMPACTO);

        // altura del chasis por el cabeceo
        m_fAlturaChasisDisparo = 0f;
        if (m_fAnguloLongitudinalDisparo >= 0f)
            m_fAlturaChasisDisparo += (float)Math.Tan(Base.DEG_2_RAD(m_fAnguloLongitudinalDisparo)) * m_fLarguraDetras;
        else
            m_fAlturaChasisDisparo += (float)Math.Tan(Base.DEG_2_RAD(-m_fAnguloLongitudinalDisparo)) * m_fLarguraDelante;
        if (m_fAnguloTransversalDisparo >= 0f)
            m_fAlturaChasisDisparo += (float)Math.Tan(Base.DEG_2_RAD(m_fAnguloTransversalDisparo)) * m_fAnchuraIz;
        else
            m_fAlturaChasisDisparo += (float)Math.Tan(Base.DEG_2_RAD(-m_fAnguloTransversalDisparo)) * m_fAnchuraDer;

        IncContadorEfecto(TTipoEfecto.FX_IMPACTO);
    }

    private void RunLibre_Mamboleo()
    {
        // Solo el anfibio se mambolea
        switch (m_enmTipoTanque)
        {
            case TTipoTanque.ANFIBIO:
                RunGenerico_Mamboleo();
                break;
        }
    }

    private void RunRailes_Mamboleo()
    {
        // Solo el anfibio se mambolea
        switch (m_enmTipoTanque)
        {
            case TTipoTanque.ANFIBIO:
                RunGenerico_Mamboleo();
                break;
        }
    }

    private void RunGenerico_Mamboleo()
    {
        // Writes the bobbing pitch and roll in radians and the heave height, which the water
        // suspension and AplicaParametros_Anfibio read.
        CalculaVerdaderosParamsMamboleo(ref m_fAlfaMamboleo, ref m_fBetaMamboleo, ref m_fAlturaChasisMamboleo);
    }

    private bool FinAnimTapa()
    {
        // True once neither hatch animation is active or the counter has gone past the last key
        // frame.
        return (!m_bAbriendoTapa && !m_bCerrandoTapa) || m_uCounterTapa > m_uT3Tapa;
    }

    private void AplicaParametros()
    {
        // Afloat, the amphibious vehicle uses the water values; all other cases use the land
        // values.
        switch (m_enmTipoTanque)
        {
            case TTipoTanque.ANFIBIO:
                if (!m_bEstaEnModoAnfibio)
                    AplicaParametros_Generico();
                else
                    AplicaParametros_Anfibio();
                break;

            case TTipoTanque.PANZER:
            case TTipoTanque.T18:
            case TTipoTanque.SDK:
            case TTipoTanque.TANKE97:
            case TTipoTanque.TIGER:
                AplicaParametros_Generico();
                break;
        }
    }

    /// <summary>
    /// Sends the state to the vehicle joints. The suspension angles are sums in degrees of inertia,
    /// terrain, shot or impact tilt and the default offsets. Each wheel may also lift with the shot
    /// tilt.
    /// </summary>
    private void AplicaParametros_Generico()
    {
        TAngulo angGiro = new TAngulo();
        TAngulo angTransversal = new TAngulo();
        uint uRueda, uNumRuedas;
        float fElevacion;
        float fTanLongitudinal = (float)Math.Tan(Base.DEG_2_RAD(m_fAnguloLongitudinalDisparo));
        float fTanTransversal = (float)Math.Tan(Base.DEG_2_RAD(m_fAnguloTransversalDisparo));

        // cadenas
        m_pBicho.Anim_SetAvanceCadenaL(m_fUltimoAvanceCadenaIzquierda);
        m_pBicho.Anim_SetAvanceCadenaR(m_fUltimoAvanceCadenaDerecha);

        // suspensión del chasis
        angGiro.SetGrados(m_fCurrAnguloLongitudinal + m_fAlfa + m_fAnguloLongitudinalDisparo + m_fAlfaDefecto);
        angTransversal.SetGrados(m_fCurrAnguloTransversal + m_fBeta + m_fAnguloTransversalDisparo + m_fBetaDefecto);
        m_pBicho.Anim_SetGiraSuspension(angGiro, angTransversal);
        m_pBicho.Anim_SetElevaSuspension(m_fCurrAlturaChasis + m_fAlturaChasisDisparo);

        // suspensión de las ruedas
        uNumRuedas = CalculaRuedasPorLado();
        for (uRueda = 0; uRueda < uNumRuedas; uRueda++)
        {
            // Per-wheel lift from the shot tilt: half of x*tan(pitch) - y*tan(roll). Negative
            // values and shots past m_uT1 give no lift. Otherwise the chassis lift is added and
            // the slack subtracted. Example: x 50 and tan 0.05 give 1.25; plus lift 3 gives 4.25;
            // with a slack of 2 the result is 2.25.
            fElevacion = (m_aListaRuedasIz[uRueda].x * fTanLongitudinal - m_aListaRuedasIz[uRueda].y * fTanTransversal) / 2f;
            if (fElevacion < 0f || (m_bDisparando && m_uTDisparo >= m_uT1))
                fElevacion = 0f;
            else
            {
                fElevacion += m_fAlturaChasisDisparo;
                if (fElevacion < m_fHolguraRuedas)
                    fElevacion = 0f;
                else
                    fElevacion -= m_fHolguraRuedas;
            }
            m_pBicho.Anim_SetSuspensionRuedaL(uRueda, m_afZRuedasIz[uRueda] + fElevacion);
        }
        for (uRueda = 0; uRueda < uNumRuedas; uRueda++)
        {
            fElevacion = (m_aListaRuedasDer[uRueda].x * fTanLongitudinal - m_aListaRuedasDer[uRueda].y * fTanTransversal) / 2f;
            if (fElevacion < 0f || (m_bDisparando && m_uTDisparo >= m_uT1))
                fElevacion = 0f;
            else
            {
                fElevacion += m_fAlturaChasisDisparo;
                if (fElevacion < m_fHolguraRuedas)
                    fElevacion = 0f;
                else
                    fElevacion -= m_fHolguraRuedas;
            }
            m_pBicho.Anim_SetSuspensionRuedaR(uRueda, m_afZRuedasDer[uRueda] + fElevacion);
        }

        // giro de las ruedas de los vehículos con ruedas
        if (m_enmTipoTanque == TTipoTanque.SDK)
        {
            angGiro.SetGrados(m_fGiroRuedas);
            m_pBicho.Anim_SetGiraRuedasLateral(angGiro);
            angGiro.SetNegate();
            m_pBicho.Anim_SetGiraRuedasTraserasLateral(angGiro);
            m_pBicho.Anim_SetGiraRuedasAvance(m_angUltimoAvRuedasDer[0]);
        }
    }

    private void AplicaParametros_Anfibio()
    {
        TAngulo angLongitudinal = new TAngulo();
        TAngulo angTransversal = new TAngulo();

        // All angles are turned into radians before summing with the bobbing output, and the heave
        // adds to the water chassis height.
        angLongitudinal.SetRadianes(m_fAlfaMamboleo + Base.DEG_2_RAD(m_fCurrAnguloLongitudinal_Agua + m_fAlfa_Agua + m_fAlfaDefecto));
        angTransversal.SetRadianes(m_fBetaMamboleo + Base.DEG_2_RAD(-m_fCurrAnguloTransversal_Agua + m_fBeta_Agua + m_fBetaDefecto));
        m_pBicho.Anim_SetGiraSuspension(angLongitudinal, angTransversal);
        m_pBicho.Anim_SetElevaSuspension(m_fCurrAlturaChasis_Agua + m_fAlturaChasisMamboleo);

        uint uRueda;
        uint uNumRuedas = CalculaRuedasPorLado();
        for (uRueda = 0; uRueda < uNumRuedas; uRueda++)
            m_pBicho.Anim_SetSuspensionRuedaL(uRueda, m_afZRuedasIz[uRueda]);
        for (uRueda = 0; uRueda < uNumRuedas; uRueda++)
            m_pBicho.Anim_SetSuspensionRuedaR(uRueda, m_afZRuedasDer[uRueda]);
    }

    private void ReadVars()
    {
    }

    private bool EsVelRapida()
    {
        // Relies on the order of TTipoVelVeh: VEL_TURBO and any later value count as fast.
        return m_TipoVel >= TTipoVelVeh.VEL_TURBO;
    }

    /// <summary>
    /// Returns 0 only when both sides' joints are found, 6 per side for most types and 4 for Tiger
    /// and SDK. The joint order gives the wheel index. Unknown types return 1.
    /// </summary>
    private int LeePosRuedas()
    {
        int nRet = 1;
        switch (m_enmTipoTanque)
        {
            case TTipoTanque.PANZER:
                if (m_pBicho.GetAnimador().FindOffsetJoints(6, RUEDAS_DCH_PANZER3, m_aListaRuedasDer) == 0
                    && m_pBicho.GetAnimador().FindOffsetJoints(6, RUEDAS_IZQ_PANZER3, m_aListaRuedasIz) == 0)
                    nRet = 0;
                break;

            case TTipoTanque.TIGER:
                if (m_pBicho.GetAnimador().FindOffsetJoints(4, RUEDAS_DCH_TIGER, m_aListaRuedasDer) == 0
                    && m_pBicho.GetAnimador().FindOffsetJoints(4, RUEDAS_IZQ_TIGER, m_aListaRuedasIz) == 0)
                    nRet = 0;
                break;

            case TTipoTanque.ANFIBIO:
                if (m_pBicho.GetAnimador().FindOffsetJoints(6, RUEDAS_DCH_ANFIBIO, m_aListaRuedasDer) == 0
                    && m_pBicho.GetAnimador().FindOffsetJoints(6, RUEDAS_IZQ_ANFIBIO, m_aListaRuedasIz) == 0)
                    nRet = 0;
                break;

            case TTipoTanque.TANKE97:
                if (m_pBicho.GetAnimador().FindOffsetJoints(6, RUEDAS_DCH_TANKE97, m_aListaRuedasDer) == 0
                    && m_pBicho.GetAnimador().FindOffsetJoints(6, RUEDAS_IZQ_TANKE97, m_aListaRuedasIz) == 0)
                    nRet = 0;
                break;

            case TTipoTanque.T18:
                if (m_pBicho.GetAnimador().FindOffsetJoints(6, RUEDAS_DCH_T18, m_aListaRuedasDer) == 0
                    && m_pBicho.GetAnimador().FindOffsetJoints(6, RUEDAS_IZQ_T18, m_aListaRuedasIz) == 0)
                    nRet = 0;
                break;

            case TTipoTanque.SDK:
                if (m_pBicho.GetAnimador().FindOffsetJoints(4, RUEDAS_DCH_SDK, m_aListaRuedasDer) == 0
                    && m_pBicho.GetAnimador().FindOffsetJoints(4, RUEDAS_IZQ_SDK, m_aListaRuedasIz) == 0)
                    nRet = 0;
                break;
        }
        return nRet;
    }

    /// <summary>
    /// Pitch curve in three phases. An exponential rise reaches max*p at T0. The fall counts down
    /// from T1, so it starts at the same max*p and reaches 0 at T1. Then comes a damped sine until
    /// T2. Past T2 it clears the effect's flag and returns 0. Example: max 4, p 0.9 and T0 10 give
    /// 4 * (1 - 1/10^0.5), about 2.74 degrees, at t = 5.
    /// </summary>
    private float GetFuncionLongitudinal(uint t, TTipoEfecto efecto)
    {
        float fResultado;
        float fT = (float)t;
        float fTLocal, fAngulo;

        if (t < m_uT0)
        {
            // subida
            fTLocal = fT;
            fAngulo = m_fAnguloLongitudinalMaximo * (1f - 1f / (float)Math.Pow(m_fBaseFase0Longitudinal, fTLocal));
            fResultado = m_fMultiplicadorLongitudinal * fAngulo;
        }
        else if (t < m_uT1)
        {
            // bajada
            fTLocal = (float)m_uT1 - fT;
            fAngulo = m_fAnguloLongitudinalMaximo * (1f - 1f / (float)Math.Pow(m_fBaseFase1Longitudinal, fTLocal));
            fResultado = m_fMultiplicadorLongitudinal * fAngulo;
        }
        else if (t < m_uT2)
        {
            // oscilación amortiguada
            fTLocal = fT - (float)m_uT1;
            fAngulo = -Unity.Mathematics.math.sin(fTLocal * m_fT2Angulo) * (fTLocal * (m_fAmplitudFinalLongitudinal - m_fAmplitudInicialLongitudinal) / (float)(m_uT2 - m_uT1) + m_fAmplitudInicialLongitudinal);
            fResultado = m_fMultiplicadorLongitudinal * fAngulo;
        }
        else
        {
            switch (efecto)
            {
                case TTipoEfecto.FX_DISPARO:
                    m_bDisparando = false;
                    break;

                case TTipoEfecto.FX_IMPACTO:
                    m_bRecibiendoImpacto = false;
                    break;
            }
            fResultado = 0f;
        }
        return fResultado;
    }

    /// <summary>
    /// Roll counterpart of GetFuncionLongitudinal, with the same phases and the same flag clearing
    /// past m_uT2.
    /// </summary>
    private float GetFuncionTransversal(uint t, TTipoEfecto efecto)
    {
        float fResultado;
        float fT = (float)t;
        float fTLocal, fAngulo;

        if (t < m_uT0)
        {
            // subida
            fTLocal = fT;
            fAngulo = m_fAnguloTransversalMaximo * (1f - 1f / (float)Math.Pow(m_fBaseFase0Transversal, fTLocal));
            fResultado = m_fMultiplicadorTransversal * fAngulo;
        }
        else if (t < m_uT1)
        {
            // bajada
            fTLocal = (float)m_uT1 - fT;
            fAngulo = m_fAnguloTransversalMaximo * (1f - 1f / (float)Math.Pow(m_fBaseFase1Transversal, fTLocal));
            fResultado = m_fMultiplicadorTransversal * fAngulo;
        }
        else if (t < m_uT2)
        {
            // oscilación amortiguada
            fTLocal = fT - (float)m_uT1;
            fAngulo = -Unity.Mathematics.math.sin(fTLocal * m_fT2Angulo) * (fTLocal * (m_fAmplitudFinalTransversal - m_fAmplitudInicialTransversal) / (float)(m_uT2 - m_uT1) + m_fAmplitudInicialTransversal);
            fResultado = m_fMultiplicadorTransversal * fAngulo;
        }
        else
        {
            switch (efecto)
            {
                case TTipoEfecto.FX_DISPARO:
                    m_bDisparando = false;
                    break;

                case TTipoEfecto.FX_IMPACTO:
                    m_bRecibiendoImpacto = false;
                    break;
            }
            fResultado = 0f;
        }
        return fResultado;
    }

    /// <summary>
    /// Recoil rises exponentially to max*p at T0Retroceso, falls linearly to zero at T1Retroceso
    /// and then stays at 0. The two phases meet without a jump.
    /// </summary>
    private float GetFuncionRetrocesoDisparo(uint t)
    {
        float fRetroceso;
        if (t < m_uT0Retroceso)
            fRetroceso = m_fMaxRetroceso * (1f - 1f / (float)Math.Pow(m_fBaseRetroceso, (float)t));
        else if (t < m_uT1Retroceso)
            fRetroceso = m_fMaxRetroceso * m_fTantoPorUnoRetrocesoMax + m_fPendiente * (float)(t - m_uT0Retroceso);
        else
            fRetroceso = 0f;
        return fRetroceso;
    }

    private void IncContadorEfecto(TTipoEfecto efecto)
    {
        switch (efecto)
        {
            case TTipoEfecto.FX_DISPARO:
                m_uTDisparo++;
                break;

            case TTipoEfecto.FX_IMPACTO:
                // el impacto sube el doble de rápido
                m_uTDisparo += (uint)(m_uTDisparo < m_uT0 ? 2 : 1);
                break;
        }
    }

    /// <summary>
    /// Each wheel's ground height is the mean of two samples half a radius in front of and behind
    /// its centre. The stored x and y are the joint offset plus the vehicle position, and z is that
    /// mean.
    /// </summary>
    private void CalculaPosDefRuedasTanque(TVector3[] paRuedasDer, TVector3[] paRuedasIz)
    {
        float fAltura, fMedioRadio, fPosX, fPosY;
        TVector2 vec2Punto = new TVector2();
        uint uRueda;
        uint uNumRuedas = CalculaRuedasPorLado();
        fPosX = m_pBicho.GetPos().x;
        fPosY = m_pBicho.GetPos().y;
        fMedioRadio = m_fRadioRuedas / 2f;
        TVector3 vec3Tmp = new TVector3();

        // la altura de cada rueda es la media de su parte dequalenex y trasera
        for (uRueda = 0; uRueda < uNumRuedas; uRueda++)
        {
            vec2Punto = new TVector2(m_aListaRuedasIz[uRueda].x - fMedioRadio, m_aListaRuedasIz[uRueda].y);
            fAltura = CalcAlturaDePuntoLocal(vec2Punto, ref vec3Tmp);
            vec2Punto = new TVector2(m_aListaRuedasIz[uRueda].x + fMedioRadio, m_aListaRuedasIz[uRueda].y);
            fAltura += CalcAlturaDePuntoLocal(vec2Punto, ref vec3Tmp);
            vec2Punto.x = m_aListaRuedasIz[uRueda].x + fPosX;
            vec2Punto.y = m_aListaRuedasIz[uRueda].y + fPosY;
            paRuedasIz[uRueda].x = vec2Punto.x;
            paRuedasIz[uRueda].y = vec2Punto.y;
            paRuedasIz[uRueda].z = fAltura / 2f;
        }
        for (uRueda = 0; uRueda < uNumRuedas; uRueda++)
        {
            vec2Punto = new TVector2(m_aListaRuedasDer[uRueda].x - fMedioRadio, m_aListaRuedasDer[uRueda].y);
            fAltura = CalcAlturaDePuntoLocal(vec2Punto, ref vec3Tmp);
            vec2Punto = new TVector2(m_aListaRuedasDer[uRueda].x + fMedioRadio, m_aListaRuedasDer[uRueda].y);
            fAltura += CalcAlturaDePuntoLocal(vec2Punto, ref vec3Tmp);
            vec2Punto.x = m_aListaRuedasDer[uRueda].x + fPosX;
            vec2Punto.y = m_aListaRuedasDer[uRueda].y + fPosY;
            paRuedasDer[uRueda].x = vec2Punto.x;
            paRuedasDer[uRueda].y = vec2Punto.y;
            paRuedasDer[uRueda].z = fAltura / 2f;
        }
    }

    /// <summary>
    /// Rotates the rest offsets of the wheels by alfa about the y axis and beta about the x axis
    /// (radians), combined as one quaternion. The results stay relative to the vehicle origin.
    /// </summary>
    private void CalculaPosRuedasRotadas(TVector3[] paRuedasDer, TVector3[] paRuedasIz, float fAlfa, float fBeta)
    {
        uint uRueda;
        uint uNumRuedas = CalculaRuedasPorLado();
        TQuaternion quatAlfa = new TQuaternion();
        TQuaternion quatBeta = new TQuaternion();
        TQuaternion quatTotal = new TQuaternion();
        TMatrix3 matRotacion = new TMatrix3();

        GlobalMembers.HazQuaternionDeVectorAngulo(quatAlfa, 0f, 1f, 0f, fAlfa);
        GlobalMembers.HazQuaternionDeVectorAngulo(quatBeta, 1f, 0f, 0f, fBeta);
        GlobalMembers.MultiplicaQuaternion(ref quatTotal, quatAlfa, quatBeta);
        GlobalMembers.HazMatrizDeQuaternion(matRotacion, quatTotal);

        for (uRueda = 0; uRueda < uNumRuedas; uRueda++)
        {
            TVector3 vec3Rueda = m_aListaRuedasIz[uRueda];
            paRuedasIz[uRueda].x = vec3Rueda.x * matRotacion.m[0][0] + vec3Rueda.y * matRotacion.m[0][1] + vec3Rueda.z * matRotacion.m[0][2];
            paRuedasIz[uRueda].y = vec3Rueda.x * matRotacion.m[1][0] + vec3Rueda.y * matRotacion.m[1][1] + vec3Rueda.z * matRotacion.m[1][2];
            paRuedasIz[uRueda].z = vec3Rueda.x * matRotacion.m[2][0] + vec3Rueda.y * matRotacion.m[2][1] + vec3Rueda.z * matRotacion.m[2][2];
        }
        for (uRueda = 0; uRueda < uNumRuedas; uRueda++)
        {
            TVector3 vec3Rueda = m_aListaRuedasDer[uRueda];
            paRuedasDer[uRueda].x = vec3Rueda.x * matRotacion.m[0][0] + vec3Rueda.y * matRotacion.m[0][1] + vec3Rueda.z * matRotacion.m[0][2];
            paRuedasDer[uRueda].y = vec3Rueda.x * matRotacion.m[1][0] + vec3Rueda.y * matRotacion.m[1][1] + vec3Rueda.z * matRotacion.m[1][2];
            paRuedasDer[uRueda].z = vec3Rueda.x * matRotacion.m[2][0] + vec3Rueda.y * matRotacion.m[2][1] + vec3Rueda.z * matRotacion.m[2][2];
        }
    }

    /// <summary>
    /// Muzzle position in world space. The gun tip lies the barrel length along x from the gun
    /// pivot. It is rotated by the turret angle and offset by the turret pivot, then rotated by the
    /// vehicle yaw. Its height adds the pivot z and length * sin(elevation). ANFIBIO matches no
    /// case and uses zero values.
    /// </summary>
    private void GetPosicionPuntaCanion(ref TVector3 pDestPos)
    {
        float fAlturaCanion;
        float fLongitudCanion = 0f;
        TVector3 vec3PivoteTorreta = new TVector3();
        TVector3 vec3PivoteCanion = new TVector3();
        TVector3 vec3Punta = new TVector3();
        TVector3 vec3PuntaEnTorreta = new TVector3();
        TVector3 vec3PuntaEnBicho = new TVector3();

        // Geometría del cañón de cada modelo
        switch (m_enmTipoTanque)
        {
            case TTipoTanque.TIGER:
                vec3PivoteTorreta = new TVector3(-9.724836f, -0.92459303f, 61.626617f);
                vec3PivoteCanion = new TVector3(45.490532f, 0f, 75.53426f);
                fLongitudCanion = 130.38423f;
                break;

            case TTipoTanque.PANZER:
            case TTipoTanque.T18:
                vec3PivoteTorreta = new TVector3(1.4201086f, 0.37094453f, 54.152363f);
                vec3PivoteCanion = new TVector3(51.580666f, 2.9952385f, 62.246704f);
                fLongitudCanion = 61.17816f;
                break;

            case TTipoTanque.SDK:
                vec3PivoteTorreta = new TVector3(18.168531f, 1.2061232f, 64.16981f);
                vec3PivoteCanion = new TVector3(41.520042f, -2.221238f, 70.34991f);
                fLongitudCanion = 56.195328f;
                break;

            case TTipoTanque.TANKE97:
                vec3PivoteTorreta = new TVector3(6.707452f, -0.083047286f, 49.82837f);
                vec3PivoteCanion = new TVector3(28.40217f, 0.1688628f, 58.924812f);
                fLongitudCanion = 25.191008f;
                break;
        }

        GlobalMembers.AddVector(ref vec3Punta, vec3PivoteCanion, TVector3.Zero);
        vec3Punta.x += fLongitudCanion;

        // giro de la torreta
        float fSeno, fCoseno;
        Unity.Mathematics.math.sincos(m_pGestorGirosTorre.GetAnguloRel().GetRadianes(), out fSeno, out fCoseno);
        vec3PuntaEnTorreta = new TVector3(vec3Punta.x * fCoseno - vec3Punta.y * fSeno, vec3Punta.x * fSeno + vec3Punta.y * fCoseno, 0f);
        GlobalMembers.AddVector(ref vec3PuntaEnTorreta, vec3PuntaEnTorreta, vec3PivoteTorreta);

        // giro del vehículo
        Unity.Mathematics.math.sincos(m_pBicho.GetAngulo().GetRadianes(), out fSeno, out fCoseno);
        vec3PuntaEnBicho = new TVector3(vec3PuntaEnTorreta.x * fCoseno - vec3PuntaEnTorreta.y * fSeno, vec3PuntaEnTorreta.x * fSeno + vec3PuntaEnTorreta.y * fCoseno, 0f);

        // elevación del cañón
        Unity.Mathematics.math.sincos(m_pGestorGirosCanion.GetAnguloRel().GetRadianes(), out fSeno, out fCoseno);
        fAlturaCanion = fLongitudCanion * fSeno;

        pDestPos.x = m_pBicho.GetPos().x + vec3PuntaEnBicho.x;
        pDestPos.y = m_pBicho.GetPos().y + vec3PuntaEnBicho.y;
        pDestPos.z = m_pBicho.GetPos().z + vec3PivoteCanion.z + fAlturaCanion;
    }

    /// <summary>
    /// Trapezoid over the key frames: linear opening from 0 to max between T0 and T1, held until
    /// T2, closing to 0 by T3, and 0 outside. The value is negated on return. Example: T0 10, T1 20
    /// and max 60 give 30 at t = 15, returned as -30.
    /// </summary>
    private float GetPosTapa_Tanque(uint uTiempo)
    {
        float fTiempo = (float)uTiempo;
        float fPendiente, fPosicion;

        if (uTiempo >= m_uT0Tapa && uTiempo <= m_uT1Tapa)
        {
            // abriendo
            fPendiente = m_fMaxTapa / (float)(m_uT1Tapa - m_uT0Tapa);
            fPosicion = 0f + fPendiente * (fTiempo - (float)m_uT0Tapa);
        }
        else if (uTiempo >= m_uT1Tapa && uTiempo <= m_uT2Tapa)
        {
            // abierta
            fPosicion = m_fMaxTapa;
        }
        else if (uTiempo >= m_uT2Tapa && uTiempo <= m_uT3Tapa)
        {
            // cerrando
            fPendiente = -m_fMaxTapa / (float)(m_uT3Tapa - m_uT2Tapa);
            fPosicion = m_fMaxTapa + fPendiente * (fTiempo - (float)m_uT2Tapa);
        }
        else
            fPosicion = 0f;

        return -fPosicion;
    }

    /// <summary>
    /// Advances the destruction sequence only while m_bExplotando is set and the manager is
    /// initialised and attached.
    /// </summary>
    private void GestionExplotando()
    {
        if (IsOk())
        {
            if (this.m_pBicho != null)
            {
                if (m_bExplotando)
                {
                    switch (m_enmEstadoExplotando)
                    {
                        case TEstadoExplotando.EXPL_ST_PARANDO:
                            GestionExplotando_Parando();
                            break;

                        case TEstadoExplotando.EXPL_ST_EXPLOTANDO:
                            GestionExplotando_Explotando();
                            break;
                    }
                }
            }
        }
    }

    private void GestionExplotando_Parando()
    {
        TVector3 posTmp = new TVector3();

        // ¿Ha terminado de parar?
        if (this.m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
        {
            // Ya puede comenzar a explotar
            m_enmEstadoExplotando = TEstadoExplotando.EXPL_ST_EXPLOTANDO;

            // Insertamos la explosion grafica
            posTmp = m_pBicho.GetPos();
            posTmp.z = posTmp.z + (m_pBicho.GetVolColision().GetAltura() / 2f);
            TRegistroTiposExplosionGrafica.InsertaExplosionGraficaEnMundo(posTmp, m_pBicho.GetSector(),
                TTipoExplosionGrafica.EXPLO_GRA_EXPLOSION_TANQUE, UtilVehiculos.UTV_PuntoDentroDeAlgunVehiculo(posTmp, m_pBicho.GetSector()));

            // Sonido
            PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('E', 'X', 'B', '2'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, m_pBicho.GetToken(), VOL_SONIDO);
        }
    }

    /// <summary>
    /// Counts frames up to FRAME_INICIO, loading the explosion animation at that frame if enabled
    /// and arming a countdown of its length. Example: FRAME_INICIO 3 gives frames 0 to 3, with the
    /// swap at the fourth. When the countdown ends, or was never armed, the explosion ends and the
    /// vehicle is marked dead.
    /// </summary>
    private void GestionExplotando_Explotando()
    {
        if (m_uCntrExplosionLlamas <= m_uFrameDePonerAni)
        {
            if ((m_uCntrExplosionLlamas == m_uFrameDePonerAni) && m_bHacerCambioAni)
            {
                this.m_pBicho.Anim_CargaFicheroAni(this.m_pszFicheroAniExplosion);
                this.m_pBicho.Anim_SetSecLibre(this.m_uSecExplosion, -1.0f, 1.0f);
                this.m_uCntrExplosionado = (uint)this.m_pBicho.Anim_GetLongitudSecuencia(this.m_uSecExplosion);
            }

            // que siga explotando
            m_uCntrExplosionLlamas++;
        }
        else
        {
            if (m_uCntrExplosionado == 0 || ((--m_uCntrExplosionado) == 0))
            {
                m_bExplotando = false;
                m_pBicho.GetAnimador().Anim_Muerto(true);

                // el tanque anfibio completamente destruido, si esta en el agua, se bajara solo
                if (m_bEstaEnModoAnfibio && (m_pBicho.GetSector() != null) && m_pBicho.GetSector().EsTerrenoAguaProfunda())
                {
                    m_pBicho.SetPintable(false);
                }
            }
        }
    }


    /// <summary>
    /// Re-places the turret passenger every frame. A passenger in another scenario is teleported;
    /// otherwise it is moved in place, and its angle is left alone while its own turn in the
    /// outside seat is running.
    /// </summary>
    private void Run_Copiloto()
    {
        // Locales
        TVector3 pDestPos = new TVector3();
        TAngulo pDestAng = new TAngulo();
        TSector ppSector = null;

        // a calcular parámetros
        CalcPosYAngTorretero(m_pPasajeroCopiloto, ref pDestPos, ref ppSector, ref pDestAng);

        // miramos en que escenario nos colocan
        if (this.m_pCopiloto.m_nEscenario != this.m_pBicho.m_nEscenario)
        {
            // cambiamos su posicion de teletransporte
            this.m_pCopiloto.Teleport(pDestPos, pDestAng, (uint)this.m_pBicho.m_nEscenario, ppSector, true);
        }
        else
        {
            // le ponemos donde tiene que estar
            this.m_pCopiloto.SetPos(pDestPos);
            this.m_pCopiloto.SetSector(ppSector);
            if (false == this.m_pCopiloto.GetMotor().EstaEjecutandoGiroEnExtHab())
                this.m_pCopiloto.SetAngulo(pDestAng);
        }

        // GIRO DINAMICO
        this.m_pCopiloto.Anim_FijarAnguloVisualDinamico_Ref(this.m_pBicho.GetAngulo());

        // POSICIÓN DINAMICA
        this.m_pCopiloto.Anim_FijarVisualDinamico_Ref(this.m_pBicho.GetPos());
    }

    /// <summary>
    /// Places the passenger standing out of the turret. The seat's outside offset is turned about
    /// the turret pivot by the turret angle, then by the vehicle yaw, and added to the vehicle
    /// position, with z not rotated. Example: pivot (10,0,50), seat (10,5,80) and turret 90 degrees
    /// give rel (0,5,30), then (-5,0,30), plus the pivot gives (5,0,80). Inside, the seat is
    /// converted to world space and the sector is null.
    /// </summary>
    private void CalcPosYAngTorretero(TPasajero pPasajero, ref TVector3 pDestPos, ref TSector ppSector, ref TAngulo pDestAng)
    {
        TVector3 vec3Rel = new TVector3();
        TVector3 vec3Rotado = new TVector3();
        TAngulo angEnHab = new TAngulo();
        TAngulo angCorporal = new TAngulo();

        if (IsOk() && m_pCopiloto != null && pPasajero != null)
        {
            if (pPasajero.pAsiento.bEstaFuera)
            {
                // posición relativa al pivote de la torreta, girada con ella
                GlobalMembers.SubVector(ref vec3Rel, pPasajero.pAsiento.vec3PosFuera, m_vec3PivoteGiroTorreta);
                float fSeno, fCoseno;
                m_pGestorGirosTorre.GetAnguloRel().SinCos(out fSeno, out fCoseno);
                vec3Rotado.x = vec3Rel.x * fCoseno - vec3Rel.y * fSeno;
                vec3Rotado.y = vec3Rel.x * fSeno + vec3Rel.y * fCoseno;
                vec3Rotado.z = vec3Rel.z;
                GlobalMembers.AddVector(ref vec3Rel, vec3Rotado, m_vec3PivoteGiroTorreta);

                // y girada con el vehículo
                m_pBicho.GetAngulo().SinCos(out fSeno, out fCoseno);
                vec3Rotado.x = vec3Rel.x * fCoseno - vec3Rel.y * fSeno;
                vec3Rotado.y = vec3Rel.x * fSeno + vec3Rel.y * fCoseno;
                vec3Rotado.z = vec3Rel.z;
                GlobalMembers.AddVector(ref pDestPos, vec3Rotado, m_pBicho.GetPos());

                // el ángulo
                pDestAng.SetSuma(m_pBicho.GetAngulo(), m_pGestorGirosTorre.GetAnguloRel());
                pDestAng.SetSuma(pDestAng, pPasajero.pAsiento.angAnguloFuera);
                pDestAng.SetSuma(pDestAng, pPasajero.pAsiento.pPasajero.pBicho.GetMotor().GetAnguloAcumuladoGiroEnExtHab());

                ppSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), pDestPos, m_pBicho.GetSector());
                return;
            }

            // dentro del habitáculo
            TVector3 vec3PosDentro = pPasajero.pAsiento.vec3PosDentro;
            angEnHab.Set(pPasajero.pAsiento.angAnguloEnHabitaculo);
            angCorporal.CopyFrom(m_pBicho.GetAngulo());
            UtilVehiculos.UTV_Local2Mundo(vec3PosDentro, angEnHab, m_pBicho.GetPos(), m_pBicho.GetSector(), angCorporal, ref pDestPos, ref pDestAng);
            ppSector = null;
        }
    }

    /// <summary>
    /// Keeps every seated passenger except the turret one at its seat's world position and angle
    /// each frame. Passengers still entering are skipped. A passenger in another scenario is
    /// teleported there and its sector is cleared.
    /// </summary>
    private void ActualizaPasajeros()
    {
        CLinkedListIterator<TPasajero> itemPtrIt;
        TPasajero pPasajero;

        //TANKE Y YO
        TVector3 posTmp = new TVector3();
        TAngulo posTmpAngEnHab = new TAngulo();
        TAngulo posTmpAngCorporal = new TAngulo();
        TAngulo posTmpDestAngFinal = new TAngulo();

        // hasta llegar al copiloto
        for (itemPtrIt = new CLinkedListIterator<TPasajero>(m_pBicho.GetHabitaculo().GetListaPasajeros(), true); itemPtrIt.IsAtEnd == false; itemPtrIt++)
        {
            // le cambiamos ángulo y posiciones
            pPasajero = (TPasajero)itemPtrIt;
            if (false == pPasajero.bEntrando)
            {
                if ((object)pPasajero.pBicho != (object)m_pCopiloto)
                {
                    TVector3 vec3PosIniPosEnAsiento = pPasajero.pAsiento.vec3PosDentro;
                    posTmpAngEnHab.Set(pPasajero.pAsiento.angAnguloEnHabitaculo);
                    posTmpAngCorporal.CopyFrom(m_pBicho.GetAngulo());
                    UtilVehiculos.UTV_Local2Mundo(vec3PosIniPosEnAsiento, posTmpAngEnHab, m_pBicho.GetPos(), m_pBicho.GetSector(),
                        posTmpAngCorporal, ref posTmp, ref posTmpDestAngFinal);
                    // miramos si el pasajero esta en un escenario distinto al nuestro
                    if (pPasajero.pBicho.m_nEscenario != this.m_pBicho.m_nEscenario)
                    {
                        pPasajero.pBicho.Teleport(posTmp, posTmpDestAngFinal, (uint)m_pBicho.m_nEscenario, m_pBicho.GetSector(), true);
                        // y que no calcule sector
                        pPasajero.pBicho.SetSector(null);
                    }
                    else
                    {
                        // miramos las posiciones
                        pPasajero.pBicho.SetPos(posTmp);
                        pPasajero.pBicho.SetAngulo(posTmpDestAngFinal);
                    }
                }
            }
        }
    }

    private void GestionEspecialCopiloto()
    {
    }

    /// <summary>
    /// Wheels per side for each type. An unknown type gives 0, so every wheel loop is skipped.
    /// </summary>
    private uint CalculaRuedasPorLado()
    {
        uint uNumRuedas = 0;
        switch (m_enmTipoTanque)
        {
            case TTipoTanque.PANZER:
            case TTipoTanque.T18:
            case TTipoTanque.TANKE97:
            case TTipoTanque.ANFIBIO:
                uNumRuedas = 6;
                break;

            case TTipoTanque.SDK:
            case TTipoTanque.TIGER:
                uNumRuedas = 4;
                break;
        }
        return uNumRuedas;
    }

    /// <summary>
    /// ANFIBIO is the only type without a turret. For it, Attach skips the turret joint search.
    /// </summary>
    private bool TieneTorreta()
    {
        bool bTiene = false;
        switch (m_enmTipoTanque)
        {
            case TTipoTanque.PANZER:
            case TTipoTanque.T18:
            case TTipoTanque.SDK:
            case TTipoTanque.TANKE97:
            case TTipoTanque.TIGER:
                bTiene = true;
                break;

            case TTipoTanque.ANFIBIO:
                bTiene = false;
                break;
        }
        return bTiene;
    }

    // Nombres de los huesos
    private static readonly string[] pNameHuesoTorreta = new string[] { "torreta" };
    /// <summary>
    /// Joint names per side, in wheel index order. The SDK right side uses the dch prefix, while
    /// the other types use drh.
    /// </summary>
    private static readonly string[] RUEDAS_DCH_T18 = new string[] { "rueda_drh01", "rueda_drh02", "rueda_drh03", "rueda_drh04", "rueda_drh05", "rueda_drh06" };
    private static readonly string[] RUEDAS_IZQ_T18 = new string[] { "rueda_izq01", "rueda_izq02", "rueda_izq03", "rueda_izq04", "rueda_izq05", "rueda_izq06" };
    private static readonly string[] RUEDAS_DCH_PANZER3 = new string[] { "rueda_drh01", "rueda_drh02", "rueda_drh03", "rueda_drh04", "rueda_drh05", "rueda_drh06" };
    private static readonly string[] RUEDAS_IZQ_PANZER3 = new string[] { "rueda_izq01", "rueda_izq02", "rueda_izq03", "rueda_izq04", "rueda_izq05", "rueda_izq06" };
    private static readonly string[] RUEDAS_DCH_TIGER = new string[] { "rueda_drh01", "rueda_drh02", "rueda_drh03", "rueda_drh04" };
    private static readonly string[] RUEDAS_IZQ_TIGER = new string[] { "rueda_izq01", "rueda_izq02", "rueda_izq03", "rueda_izq04" };
    private static readonly string[] RUEDAS_DCH_TANKE97 = new string[] { "rueda_drh01", "rueda_drh02", "rueda_drh03", "rueda_drh04", "rueda_drh05", "rueda_drh06" };
    private static readonly string[] RUEDAS_IZQ_TANKE97 = new string[] { "rueda_izq01", "rueda_izq02", "rueda_izq03", "rueda_izq04", "rueda_izq05", "rueda_izq06" };
    private static readonly string[] RUEDAS_DCH_SDK = new string[] { "rueda_dch01", "rueda_dch02", "rueda_dch03", "rueda_dch04" };
    private static readonly string[] RUEDAS_IZQ_SDK = new string[] { "rueda_izq01", "rueda_izq02", "rueda_izq03", "rueda_izq04" };
    private static readonly string[] RUEDAS_DCH_ANFIBIO = new string[] { "rueda_drh01", "rueda_drh02", "rueda_drh03", "rueda_drh04", "rueda_drh05", "rueda_drh06" };
    private static readonly string[] RUEDAS_IZQ_ANFIBIO = new string[] { "rueda_izq01", "rueda_izq02", "rueda_izq03", "rueda_izq04", "rueda_izq05", "rueda_izq06" };

    /// <summary>
    /// These enums are saved as single bytes, so their values must stay stable for saved games.
    /// </summary>
    private enum TEstadoExplotando : int
    {
        EXPL_ST_PARANDO = 0,
        EXPL_ST_EXPLOTANDO = 1,
    }

    private enum TEstadoQuieto : int
    {
        ST_QUIETO_SIN_HACER_NADA = 0,
        ST_QUIETO_MAMBOLEO = 1,
        ST_QUIETO_TRANSICION = 2,
    }

    private enum TTipoEfecto : int
    {
        FX_DISPARO = 0,
        FX_IMPACTO = 1,
    }

    private enum TTipoGestion : int
    {
        GESTION_RAILES = 0,
        GESTION_LIBRE = 1,
    }

    private enum TTipoTanque : int
    {
        PANZER = 0,
        T18 = 1,
        SDK = 2,
        TANKE97 = 3,
        ANFIBIO = 4,
        TIGER = 5,
    }

}
