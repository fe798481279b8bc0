/*
 * Drives the procedural animation of one vehicle creature on every tick. It sets the driver's
 * steering-wheel frame, wheel steer and spin, suspension pitch, roll and chassis height from the
 * ground under the wheels, idle bobbing for boats, a four-state skid machine, a delayed swap to an
 * explosion animation, and the placement and lean of every passenger. Init reads tuning values
 * from a CMsb keyed config. LigaConGestorEstados must then bind the creature and read its wheel
 * joints, and PostInit runs after that, all before Run is called each tick. Run refreshes cached
 * motor values, advances the skid, runs the rail or free pipeline chosen by the MODO key, and ends
 * by pushing the computed values into the animator. Serialise writes or reads every field in a
 * fixed order, and that order defines the save layout.
 */
using System;
using System.Runtime.CompilerServices;
using Unity.Mathematics;
using UnityEngine;

/// <summary>
/// All per-tick state lives in fields, not locals, so that Serialise can capture a vehicle
/// mid-skid, mid-bob or mid-explosion and restore it exactly.
/// </summary>
public class CGestorAnimVehiculo : ISavRWSerialise
{
    /// <summary>
    /// The skid state machine that Run_Derrape dispatches on. SIN_DERRAPAR moves to DERRAPANDO
    /// after enough qualifying ticks. DERRAPANDO moves to ESPERANDO_CORREGIR_ANGULO or
    /// INESTABILIDAD once its grace counter runs out. Both of those return to SIN_DERRAPAR when the
    /// angle decays. Serialise stores the values as bytes, so renumbering them changes how saved
    /// games load.
    /// </summary>
    private enum TEstadoDerrape
    {
        STD_SIN_DERRAPAR = 0,
        STD_DERRAPANDO = 1,
        STD_ESPERANDO_CORREGIR_ANGULO = 2,
        STD_INESTABILIDAD = 3
    }

    /// <summary>
    /// Idle bobbing state. ComienzaMamboleo enters MAMBOLEO, where the phases advance freely.
    /// FinalizaMamboleo enters TRANSICION, where each phase runs until it locks. When all three
    /// phases are locked, Run_MamboleoTransicion returns to SIN_HACER_NADA, and
    /// CalculaVerdaderosParamsMamboleo then yields zero offsets.
    /// </summary>
    private enum TEstadoQuieto
    {
        ST_QUIETO_SIN_HACER_NADA = 0,
        ST_QUIETO_MAMBOLEO = 1,
        ST_QUIETO_TRANSICION = 2
    }

    private enum TTipoEfecto
    {
        FX_IMPACTO = 0
    }

    /// <summary>
    /// Selects which of the two Run pipelines runs; Init sets it from the MODO key. Both pipelines
    /// call the same per-type generic routines and differ only in the Zodiac steering hook and in
    /// which steering formula CalcTantoPorUnoAnimVolante uses.
    /// </summary>
    private enum TTipoGestion
    {
        GESTION_RAILES = 0,
        GESTION_LIBRE = 1
    }

    /// <summary>
    /// Joint names read by LeePosRuedas for the Willis, Kubel and Scout types. The index order FL,
    /// RL, FR, RR matches the fields each lookup fills, so reordering this array would swap wheels.
    /// </summary>
    private static readonly string[] paRuedasWillis = new string[4]
    {
        "RuedaFL",
        "RuedaBL",
        "RuedaFR",
        "RuedaBR"
    };

    /// <summary>
    /// Truck joint names in the same FL, RL, FR, RR index order that LeePosRuedas relies on for the
    /// 4-wheel offset fields.
    /// </summary>
    private static readonly string[] paRuedasCamion = new string[4]
    {
        "RUEDA_DEQUALENEX_IZDA",
        "RUEDA_TRASERA_IZDA",
        "RUEDA_DEQUALENEX_DCHA",
        "RUEDA_TRASERA_DCHA"
    };

    /// <summary>
    /// Six joint names whose index order becomes the order of m_vec3RuedasGrupoDe6.
    /// CalcPlanoAproximadoCamionJapo picks specific indices from that array to build its quads, so
    /// the order here also fixes the plane fit.
    /// </summary>
    private static readonly string[] paRuedasCamionJapo = new string[6]
    {
        "CAMION JAP R1",
        "CAMION JAP R2",
        "CAMION JAP R3",
        "CAMION JAP R4",
        "CAMION JAP R5",
        "CAMION JAP R6"
    };

    private const float FACTOR_INC_ANGULO = 0.15f;

    private const float UMBRAL_CERCANIA_ANGULAR_DERRAPE = 0.5f;

    private const float VOL_SONIDO = 0.75f;

    private const uint ALTURA_AGUA_EXPLOSION_LANCHA_MOTORA = 9u;

    /// <summary>
    /// True only after InitEspecifico succeeded, and cleared by End. Run_Derrape and
    /// GetAngulosTransversalYLongitudinal check it. Serialise writes it first and skips every other
    /// field when it is false.
    /// </summary>
    private bool m_bOk;

    /// <summary>
    /// The animated vehicle creature. Only LigaConGestorEstados (which refuses to overwrite a
    /// non-null value) and Serialise set it; Detach and BorraVars clear it. Most per-tick methods
    /// dereference it with no null check, so Run must not be called while it is null.
    /// </summary>
    private CBicho m_pBicho;

    /// <summary>
    /// Turret and cannon rotation managers, read only by Quieto, where a null manager counts as
    /// stopped. BorraVars nulls both.
    /// </summary>
    private CGestorGiros m_pGestorGirosTorre;

    private CGestorGiros m_pGestorGirosCanion;

    private TTipoGestion m_enmTipoGestion;

    private TTipoVehiculo m_enmTipoVehiculo;

    private TEstadoQuieto m_EstadoQuieto;

    /// <summary>
    /// Speed mode set through SetTipoVelocidad. EsVelRapida treats VEL_TURBO and every later enum
    /// value as fast, but the skid start condition requires exactly VEL_TURBO.
    /// </summary>
    private TTipoVelVeh m_TipoVel;

    private bool m_bRecibiendoImpacto;

    private bool m_bExplosionando;

    private TVector3 m_vec3PivoteGiroTorreta;

    /// <summary>
    /// Wheel radius in world units. Wheel spin converts linear speed to radians with speed divided
    /// by this value. Ground sampling probes half a radius in front of and behind each wheel
    /// centre.
    /// </summary>
    private float m_fRadioRuedas;

    /// <summary>
    /// Maximum front-wheel steer in degrees at normal and at fast speed. RunGenerico_Ruedas scales
    /// these by the centred steering position and negates them.
    /// </summary>
    private float m_fAnguloRuedasMaximoAVelMin;

    private float m_fAnguloRuedasMaximoAVelMax;

    private float m_fFactorLineal;

    private float m_fFactorAngular;

    /// <summary>
    /// Wheel joint offsets in the vehicle's local frame, filled by LeePosRuedas when the creature
    /// is bound. They are the base points for ground sampling in CalculaPosDefRuedasWillis.
    /// </summary>
    private TVector3 m_vec3RuedaRL;

    private TVector3 m_vec3RuedaFL;

    private TVector3 m_vec3RuedaFR;

    private TVector3 m_vec3RuedaRR;

    /// <summary>
    /// Ground height under each wheel minus the vehicle's z, recomputed each tick by the 4-wheel
    /// suspension and passed to Anim_SetElevaRuedas.
    /// </summary>
    private float m_fZRL;

    private float m_fZFL;

    private float m_fZFR;

    private float m_fZRR;

    /// <summary>
    /// Six-wheel counterparts of the offset and relative-height fields, indexed in
    /// paRuedasCamionJapo order.
    /// </summary>
    private TVector3[] m_vec3RuedasGrupoDe6 = new TVector3[6];

    private float[] m_fZRuedasGrupoDe6 = new float[6];

    /// <summary>
    /// Lateral steer angle of the front wheels in degrees, derived each tick from the
    /// steering-wheel position and applied by AplicaParametros.
    /// </summary>
    private float m_fGiroRuedas;

    /// <summary>
    /// Angular speed, in degrees, at which rail-mode steering reaches full lock. Slower turns map
    /// linearly toward the centre position 0.5.
    /// </summary>
    private float m_fVelAngRefPorcentageGiroVolante;

    private float m_fRangoAnguloAVelMinDelVolante;

    private float m_fRangoAnguloAVelMaxDelVolante;

    /// <summary>
    /// Largest change of the normalised steering position allowed in one tick. Larger jumps are
    /// spread over several ticks by the interpolation fields that follow.
    /// </summary>
    private float m_fAceleracionVolante;

    private bool m_bInterpolaAnimVolante;

    private float m_fIncAnimVolante;

    private float m_fDestAnimVolante;

    /// <summary>
    /// Constant pitch and roll offsets in degrees, added to every tilt the code applies or reports.
    /// </summary>
    private float m_fAlfaDefecto;

    private float m_fBetaDefecto;

    private uint m_uNumBrazosExplosionVehiculo;

    private string m_pszFicheroAniExplosion = new string(new char[100]);

    /// <summary>
    /// Clamp limits for the acceleration-driven pitch and roll, in degrees. The Aceleracion pair
    /// does two jobs: it is the threshold above which the tilt interpolates, and it is the per-tick
    /// step of that interpolation.
    /// </summary>
    private float m_fMaxAnguloLongitudinal;

    private float m_fMaxAnguloTransversal;

    private float m_fAceleracionLongitudinal;

    private float m_fAceleracionTransversal;

    /// <summary>
    /// Degrees of tilt per unit of per-tick velocity change, along the heading (longitudinal) and
    /// across it (transversal).
    /// </summary>
    private float m_fFactorLongitudinal;

    private float m_fFactorTransversal;

    /// <summary>
    /// Interpolation state for the acceleration tilt. The flags mark an axis still moving, Inc is
    /// the signed per-tick step, Final is the target and Curr is the value applied.
    /// </summary>
    private bool m_bInterpolacionLongitudinal;

    private bool m_bInterpolacionTransversal;

    private float m_fIncAnimTransmisionLongitudinal;

    private float m_fIncAnimTransmisionTransversal;

    private float m_fAnguloFinalLongitudinal;

    private float m_fAnguloFinalTransversal;

    private float m_fCurrAnguloLongitudinal;

    private float m_fCurrAnguloTransversal;

    /// <summary>
    /// Pitch and roll of the ground plane under the wheels in degrees; the roll is stored with its
    /// sign flipped. Water suspension forces both to zero.
    /// </summary>
    private float m_fAlfa;

    private float m_fBeta;

    /// <summary>
    /// Height of the fitted ground plane at the vehicle's xy minus the vehicle's z. It is passed to
    /// Anim_SetElevaSuspension and shifts passenger offsets.
    /// </summary>
    private float m_fCurrAlturaChasis;

    private float m_fAlturaChasisDefecto;

    /// <summary>
    /// Coefficients of the fitted ground plane, where the plane's height at (x, y) is A*x + B*y +
    /// C.
    /// </summary>
    private float m_fAPlano;

    private float m_fBPlano;

    private float m_fCPlano;

    /// <summary>
    /// Normalised steering position from 0 to 1, with 0.5 meaning centred. It is used directly as
    /// the driver's absolute animation frame and to derive the wheel steer angle. BorraVars and
    /// AvisaPasajeroEntrando reset it to 0.5.
    /// </summary>
    private float m_fUltimaPosVolante;

    /// <summary>
    /// Accumulated spin angle of each wheel: four separate angles for 4-wheel types, and one shared
    /// angle for the 6-wheel truck.
    /// </summary>
    private TAngulo m_angUltimoAvRuedasFR;

    private TAngulo m_angUltimoAvRuedasFL;

    private TAngulo m_angUltimoAvRuedasRR;

    private TAngulo m_angUltimoAvRuedasRL;

    private TAngulo m_angUltimoAvRuedas;

    private TVector3 m_vec3UltimaPos;

    private TAngulo m_angUltimoAngulo;

    /// <summary>
    /// Motor values copied at the start of each Run so every sub-step sees the same snapshot. The
    /// velocity vector keeps only x and y.
    /// </summary>
    private TVector3 m_vec3GenericVecVel;

    private float m_fGenericVel;

    private float m_fGenericVelDeseada;

    private TAngulo m_angGenericVelAng;

    /// <summary>
    /// The previous tick's planar velocity. The suspension code subtracts it from the current
    /// velocity to get a per-tick acceleration, then overwrites it.
    /// </summary>
    private TVector2 m_vec2UltimoVectorVelocidad;

    /// <summary>
    /// Velocity and acceleration rotated into the vehicle frame. Tangencial lies along the heading
    /// and Normal lies across it.
    /// </summary>
    private float m_fUltimaVelNormal;

    private float m_fUltimaVelTangencial;

    private float m_fUltimaAceleracionNormal;

    private float m_fUltimaAceleracionTangencial;

    /// <summary>
    /// When set by the CAMBIAR_ANI key, InformaExplosionado swaps in the explosion ANI file and
    /// sequence, either immediately or after m_uRetardoCambioAni ticks.
    /// </summary>
    private bool m_bHacerCambioAni;

    /// <summary>
    /// Index of the explosion sequence, or uint.MaxValue when SEC_EXPLOTANDO is empty. The two
    /// counters track the remaining delay before the swap and the remaining ticks of the explosion
    /// sequence.
    /// </summary>
    private uint m_uSecExplosion;

    private uint m_uCntrExplosionado;

    private uint m_uRetardoCambioAni;

    private uint m_uCntrCambioAni;

    /// <summary>
    /// Frames of the Zodiac driver's forward and backward paddling sequences that carry the
    /// SONIDO_REMAR and CHAPUZON_REMO time marks. They hold uint.MaxValue until AvisaFinEntrando
    /// reads them.
    /// </summary>
    private uint m_uFrameSonidoRemoEnAgua_HaciaAdelante;

    private uint m_uFrameSonidoRemoEnAgua_HaciaAtras;

    private uint m_uFrameChapuzonRemoEnAgua_HaciaAdelante;

    private uint m_uFrameChapuzonRemoEnAgua_HaciaAtras;

    /// <summary>
    /// Cylindrical offsets, relative to the driver, of the splash point for each paddling
    /// direction. They are added to the driver's position to place paddling sounds.
    /// </summary>
    private TVectorCyl m_vecCylPosChapuzon_HaciaAdelante;

    private TVectorCyl m_vecCylPosChapuzon_HaciaAtras;

    /// <summary>
    /// Latches that fire each paddle event once per pass through its frame. The Inicial fields
    /// remember the frame that fired, so the latch clears once the animation leaves that frame.
    /// </summary>
    private bool m_bSonidoRemoLanzado;

    private bool m_bChapuzonRemoLanzado;

    private uint m_uFrameInicialSonidoRemo;

    private uint m_uFrameInicialChapuzonRemo;

    /// <summary>
    /// Ring buffer of the last 10 skid states. m_uActual is the next write slot, the filled count
    /// is capped at 10, and the change count grows without a cap. PonEstadoDerrape is the only
    /// writer in this class apart from the reset and Serialise.
    /// </summary>
    private TEstadoDerrape[] m_aEstados = new TEstadoDerrape[10];

    private uint m_uActual;

    private uint m_uNumEstadosRellenados;

    private uint m_uNumCambiosDeEstado;

    private bool m_bHazDerrape;

    private TEstadoDerrape m_enmEstadoDerrape;

    /// <summary>
    /// Pivot axes for the skid yaw, chosen by turn direction. They are set on the vehicle animator
    /// and on every passenger animator.
    /// </summary>
    private TVector3 m_v3EjeGiroIzquierda;

    private TVector3 m_v3EjeGiroDerecha;

    /// <summary>
    /// Skid tuning. The threshold is the number of qualifying ticks before a skid starts, the wait
    /// is the grace period before a skid ends, the max and speed limit the yaw, and the two factors
    /// scale the recovery step.
    /// </summary>
    private uint m_uUmbralTicksPrederrape;

    private uint m_uNumTicksAEsperarParaPararDerrape;

    private float m_fMaxAnguloGiroDerrape;

    private float m_fVelGiroDerrape;

    private float m_fFactorRelacionAvanceCorrecionAlfaAVelNormal;

    private float m_fFactorRelacionAvanceCorrecionAlfaAVelRapida;

    /// <summary>
    /// Current skid direction, the grace counter and its refill ceiling, and the yaw in degrees.
    /// The yaw is passed negated to Anim_SetAnguloEjeGiroEnZ.
    /// </summary>
    private bool m_bDerrapeALaIzquierda;

    private uint m_uInitCounterDerrape;

    private uint m_uCounterDerrape;

    private float m_fAnguloActualDerrape;

    /// <summary>
    /// Holds the STX_DERRAPANDO extra state. It is set by LigaConGestorEstados or
    /// AssignGestorEstadosVehiculo and dereferenced without a null check whenever the skid state
    /// changes.
    /// </summary>
    private CGestorEstadosVehiculo m_pGestorEstados;

    /// <summary>
    /// Bobbing geometry. A bow or side height amplitude over a lever length gives a pitch or roll
    /// angle, and the platform amplitude moves the chassis up and down.
    /// </summary>
    private float m_fLongMamboleoAlfa;

    private float m_fLongMamboleoBeta;

    private float m_fAlturaMaximaMamboleoLongitudinal;

    private float m_fAlturaMaximaMamboleoTransversal;

    private float m_fAlturaMaximaPlataformaMamboleo;

    /// <summary>
    /// Per-tick phase advance for each bobbing channel, stored as angles so the phases can feed
    /// math.sin directly.
    /// </summary>
    private TAngulo m_aVelAlfaMamboleo;

    private TAngulo m_aVelBetaMamboleo;

    private TAngulo m_aVelVerticalMamboleo;

    /// <summary>
    /// Per-channel bobbing control. Inc picks the direction of advance. Decrementar, set by
    /// FinalizaMamboleo, picks which sign crossing ends the transition. Bloqueo freezes a channel
    /// once its crossing happened.
    /// </summary>
    private bool m_bIncAlfaFuncionMamboleo;

    private bool m_bIncBetaFuncionMamboleo;

    private bool m_bIncAlturaFuncionMamboleo;

    private bool m_bDecrementarAlfaTransicion;

    private bool m_bDecrementarBetaTransicion;

    private bool m_bDecrementarAlturaTransicion;

    private bool m_bBloqueoAlfaTransicion;

    private bool m_bBloqueoBetaTransicion;

    private bool m_bBloqueoAlturaTransicion;

    private TAngulo m_aAlfaFuncionMamboleo;

    private TAngulo m_aBetaFuncionMamboleo;

    private TAngulo m_aAlturaFuncionMamboleo;

    /// <summary>
    /// Bobbing offsets computed each tick: pitch and roll in radians and a chassis height. They are
    /// added on top of the suspension values for boats and for the passengers seated in them.
    /// </summary>
    private float m_fAlfaMamboleo;

    private float m_fBetaMamboleo;

    private float m_fAlturaChasisMamboleo;

    /// <summary>
    /// A single iterator shared by ActualizaPasajeros, QuitaEjeGiroEnZ_Pasajeros and
    /// PonEjeGiroEnZ_Pasajeros. Each call does Set, walks the list and calls End, so these methods
    /// must not be nested.
    /// </summary>
    private CLinkedListIterator<TPasajero> m_TPasajero_Iter = new CLinkedListIterator<TPasajero>();

    /// <summary>
    /// Leaves the manager uninitialised; IsOk stays false until Init succeeds.
    /// </summary>
    public CGestorAnimVehiculo()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Returns 0 on success and 1 on failure. It calls End first, so reinitialising discards the
    /// old state, and BorraVars then resets fields before the config keys are read. Only
    /// InitEspecifico decides success. An unrecognised TIPO leaves m_enmTipoVehiculo with whatever
    /// value it had, because BorraVars does not reset it.
    /// </summary>
    public int Init(CMsb pMsb)
    {
        End();
        int result = 1;
        BorraVars();
        // Exact, case-sensitive string comparison: any text other than the listed names matches no
        // branch.
        string text = pMsb.FindKeyedStr("TIPO", "DESCONOCIDO");
        if (Base.strcmp(text, "WILLIS") == 0)
        {
            m_enmTipoVehiculo = TTipoVehiculo.TV_WILLIS;
        }
        else if (Base.strcmp(text, "KUBEL") == 0)
        {
            m_enmTipoVehiculo = TTipoVehiculo.TV_KUBEL;
        }
        else if (Base.strcmp(text, "SCOUT") == 0)
        {
            m_enmTipoVehiculo = TTipoVehiculo.TV_SCOUT;
        }
        else if (Base.strcmp(text, "CAMION") == 0)
        {
            m_enmTipoVehiculo = TTipoVehiculo.TV_CAMION;
        }
        else if (Base.strcmp(text, "CAMION_JAPO") == 0)
        {
            m_enmTipoVehiculo = TTipoVehiculo.TV_CAMION_JAPO;
        }
        else if (Base.strcmp(text, "CAMION_ROTO") == 0)
        {
            m_enmTipoVehiculo = TTipoVehiculo.TV_CAMION_ROTO;
        }
        else if (Base.strcmp(text, "ZODIAC") == 0)
        {
            m_enmTipoVehiculo = TTipoVehiculo.TV_ZODIAC;
        }
        else if (Base.strcmp(text, "LANCHA_MOTORA") == 0)
        {
            m_enmTipoVehiculo = TTipoVehiculo.TV_LANCHA_MOTORA;
        }
        else
        {
            Base.strcmp(text, "DESCONOCIDO");
        }

        // An unrecognised MODO leaves m_enmTipoGestion unchanged. On a fresh instance that is the
        // zero value, GESTION_RAILES.
        text = pMsb.FindKeyedStr("MODO", "DESCONOCIDO");
        if (Base.strcmp(text, "RAILES") == 0)
        {
            m_enmTipoGestion = TTipoGestion.GESTION_RAILES;
        }
        else if (Base.strcmp(text, "LIBRE") == 0)
        {
            m_enmTipoGestion = TTipoGestion.GESTION_LIBRE;
        }
        else
        {
            Base.strcmp(text, "DESCONOCIDO");
        }

        m_bHacerCambioAni = pMsb.FindKeyedBool("CAMBIAR_ANI");
        // The same text variable is reused. The ANI file name is kept as-is, while the sequence
        // name is resolved to an index right away, with an empty name giving the uint.MaxValue
        // sentinel.
        text = pMsb.FindKeyedStr("ANI_EXPLOTANDO", "");
        m_pszFicheroAniExplosion = text;
        text = pMsb.FindKeyedStr("SEC_EXPLOTANDO", "");
        m_uRetardoCambioAni = (uint)pMsb.FindKeyedInt("RETARDO_CAMBIO_ANI");
        m_uSecExplosion = ((text.Length != 0) ? CInfoAnim.ENUMSEC_FindByName(text) : uint.MaxValue);
        m_fRadioRuedas = pMsb.FindKeyedFloat("RUEDAS_RADIO");
        m_fAnguloRuedasMaximoAVelMin = pMsb.FindKeyedFloat("RUEDAS_MAX_ANGULO_A_VEL_MIN");
        m_fAnguloRuedasMaximoAVelMax = pMsb.FindKeyedFloat("RUEDAS_MAX_ANGULO_A_VEL_MAX");
        m_fFactorLineal = pMsb.FindKeyedFloat("RUEDAS_AVANCE_FACTOR_LINEAL");
        m_fFactorAngular = pMsb.FindKeyedFloat("RUEDAS_AVANCE_FACTOR_ANGULAR");
        m_fRangoAnguloAVelMinDelVolante = pMsb.FindKeyedFloat("VOLANTE_ANGULO_A_VEL_MIN");
        m_fRangoAnguloAVelMaxDelVolante = pMsb.FindKeyedFloat("VOLANTE_ANGULO_A_VEL_MAX");
        m_fAceleracionVolante = pMsb.FindKeyedFloat("VOLANTE_ACELERACION");
        m_fVelAngRefPorcentageGiroVolante = pMsb.FindKeyedFloat("VEL_ANG_REF_PORCENTAGE_GIRO_VOLANTE");
        m_fMaxAnguloLongitudinal = pMsb.FindKeyedFloat("MAX_ANGULO_LONGITUDINAL");
        m_fAceleracionLongitudinal = pMsb.FindKeyedFloat("ACELERACION_LONGITUDINAL");
        m_fFactorLongitudinal = pMsb.FindKeyedFloat("FACTOR_LONGITUDINAL");
        m_fMaxAnguloTransversal = pMsb.FindKeyedFloat("MAX_ANGULO_TRANSVERSAL");
        m_fAceleracionTransversal = pMsb.FindKeyedFloat("ACELERACION_TRANSVERSAL");
        m_fFactorTransversal = pMsb.FindKeyedFloat("FACTOR_TRANSVERSAL");
        m_fAlfaDefecto = pMsb.FindKeyedFloat("ANGULO_LONGITUDINAL_DEFECTO");
        m_fBetaDefecto = pMsb.FindKeyedFloat("ANGULO_TRANSVERSAL_DEFECTO");
        m_uNumBrazosExplosionVehiculo = (uint)pMsb.FindKeyedInt("NUM_BRAZOS_EXPLOSION_VEHICULO");
        m_bHazDerrape = pMsb.FindKeyedBool("DERRAPE");
        // Skid keys are read only when DERRAPE is true; otherwise the skid fields keep the
        // BorraVars values (zero axes and correction factors of 1). Run_Derrape also returns early
        // in that case.
        if (m_bHazDerrape)
        {
            pMsb.FindKeyedVector3("EJE_GIRO_IZQUIERDA", ref m_v3EjeGiroIzquierda);
            pMsb.FindKeyedVector3("EJE_GIRO_DERECHA", ref m_v3EjeGiroDerecha);
            m_uUmbralTicksPrederrape = (uint)pMsb.FindKeyedInt("UMBRAL_TICKS_PREDERRAPE");
            m_fMaxAnguloGiroDerrape = pMsb.FindKeyedFloat("MAX_ANGULO_DERRAPE");
            m_fVelGiroDerrape = pMsb.FindKeyedFloat("VEL_DERRAPE");
            m_uNumTicksAEsperarParaPararDerrape = (uint)pMsb.FindKeyedInt("TICKS_ESPERA_PARO_DERRAPE");
            m_fFactorRelacionAvanceCorrecionAlfaAVelNormal =
                pMsb.FindKeyedFloat("FACTOR_RELACION_AVANCE_CORRECION_ALFA_A_VEL_NORMAL");
            m_fFactorRelacionAvanceCorrecionAlfaAVelRapida =
                pMsb.FindKeyedFloat("FACTOR_RELACION_AVANCE_CORRECION_ALFA_A_VEL_RAPIDA");
        }

        // The per-type initialiser alone decides m_bOk. Types without a case in InitEspecifico
        // return 1, and Init then fails.
        int initResult = InitEspecifico(pMsb);
        if (initResult == 0)
        {
            m_bOk = true;
            result = 0;
        }

        if (result == 0)
        {
            // Preloads the sound that RunLibre_Volante_Zodiac later plays at the paddle splash
            // point, but only after a successful init.
            PrimSonidos.PreloadSonido(Base.STR2FLI('R', 'E', 'M', 'R'));
        }

        return result;
    }

    /// <summary>
    /// Does nothing unless initialised, so calling it twice or before Init is harmless. LiberaVars
    /// has nothing to free.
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
    /// Binds the creature and state manager once: a second call while m_pBicho is set is ignored,
    /// as is a creature without an animator. On binding it returns LeePosRuedas's result (0 when
    /// every wheel joint was found). When the preconditions fail nothing is stored and 0 is
    /// returned.
    /// </summary>
    public int LigaConGestorEstados(CBicho pBicho, CGestorEstadosVehiculo pGestorEstados)
    {
        int result = 0;
        if (pBicho != null && m_pBicho == null && pBicho.GetAnimador() != null && pGestorEstados != null)
        {
            m_pBicho = pBicho;
            m_pGestorEstados = pGestorEstados;
            result = LeePosRuedas();
        }

        return result;
    }

    /// <summary>
    /// Clears only the creature pointer, which lets LigaConGestorEstados bind again. The state
    /// manager and all animation state are kept.
    /// </summary>
    public void Detach()
    {
        m_pBicho = null;
    }

    /// <summary>
    /// Order matters. CalculaParametrosMovimiento must run first because every later step reads its
    /// cached motor snapshot. Run_Derrape runs before the pipeline so that ActualizaPasajeros
    /// applies this tick's skid yaw. ReadVars runs last, and its per-type handlers have empty
    /// bodies.
    /// </summary>
    public void Run()
    {
        CalculaParametrosMovimiento();
        Run_Derrape();
        switch (GetTipoGestion())
        {
            case TTipoGestion.GESTION_RAILES:
                Run_GestionRail();
                break;
            case TTipoGestion.GESTION_LIBRE:
                Run_GestionLibre();
                break;
        }

        ReadVars();
    }

    /// <summary>
    /// Seeds the last position and angle from the bound creature, so it must follow
    /// LigaConGestorEstados.
    /// </summary>
    public void PostInit()
    {
        m_vec3UltimaPos = m_pBicho.GetPos();
        m_angUltimoAngulo.Set(m_pBicho.GetAngulo());
    }

    public void PostCarga()
    {
    }

    public void SetTipoVelocidad(TTipoVelVeh Vel)
    {
        m_TipoVel = Vel;
    }

    /// <summary>
    /// When the driver enters, re-centres the steering position to 0.5 and sets the driver's
    /// animation to that normalised frame, so the wheel starts straight. Passengers other than the
    /// driver are not touched.
    /// </summary>
    public void AvisaPasajeroEntrando(bool bConductor, bool bConAnimacion = true)
    {
        if (bConductor && m_pBicho.GetHabitaculo().GetpConductor() != null &&
            m_pBicho.GetHabitaculo().GetpConductor().pBicho != null)
        {
            m_fUltimaPosVolante = 0.5f;
            m_pBicho.GetHabitaculo().GetpConductor().pBicho.Anim_SetFrameAbsolutoNormalizado(m_fUltimaPosVolante);
        }
    }

    /// <summary>
    /// Only for the Zodiac driver. It caches, from the driver's forward and backward paddling
    /// sequences, the frames tagged SONIDO_REMAR and CHAPUZON_REMO and the relative splash
    /// positions. Until this runs, those frames hold uint.MaxValue from BorraVars.
    /// </summary>
    public void AvisaFinEntrando(bool bConductor)
    {
        CBicho cBicho = null;
        if (bConductor && GetTipoVehiculo() == TTipoVehiculo.TV_ZODIAC)
        {
            if (m_pBicho.GetHabitaculo() != null && m_pBicho.GetHabitaculo().GetpConductor() != null)
            {
                cBicho = m_pBicho.GetHabitaculo().GetpConductor().pBicho;
            }

            if (cBicho != null && cBicho.GetAnimador() != null && m_pBicho.GetHabitaculo() != null)
            {
                int animConducirHaciaAdelante = m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante();
                int animConducirHaciaAtras = m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras();
                m_uFrameSonidoRemoEnAgua_HaciaAdelante =
                    cBicho.GetAnimador().GetFrameMarcaTiempoNumSec((uint)animConducirHaciaAdelante,
                        "SONIDO_REMAR");
                m_uFrameSonidoRemoEnAgua_HaciaAtras =
                    cBicho.GetAnimador().GetFrameMarcaTiempoNumSec((uint)animConducirHaciaAtras,
                        "SONIDO_REMAR");
                m_uFrameChapuzonRemoEnAgua_HaciaAdelante =
                    cBicho.GetAnimador().GetFrameMarcaTiempoNumSec((uint)animConducirHaciaAdelante,
                        "CHAPUZON_REMO");
                m_uFrameChapuzonRemoEnAgua_HaciaAtras =
                    cBicho.GetAnimador().GetFrameMarcaTiempoNumSec((uint)animConducirHaciaAtras,
                        "CHAPUZON_REMO");
                cBicho.GetAnimador()
                    .GetPosRelGenSecuencia((uint)animConducirHaciaAdelante, ref m_vecCylPosChapuzon_HaciaAdelante);
                cBicho.GetAnimador().GetPosRelGenSecuencia((uint)animConducirHaciaAtras, ref m_vecCylPosChapuzon_HaciaAtras);
            }
        }
    }

    /// <summary>
    /// Restarts bobbing from zero phase on all three channels and unlocks them. Only the pitch and
    /// roll advance directions are forced forward; the height direction keeps its current flag.
    /// </summary>
    public void ComienzaMamboleo()
    {
        m_EstadoQuieto = TEstadoQuieto.ST_QUIETO_MAMBOLEO;
        m_bBloqueoAlfaTransicion = false;
        m_bBloqueoBetaTransicion = false;
        m_bBloqueoAlturaTransicion = false;
        m_bIncAlfaFuncionMamboleo = true;
        m_bIncBetaFuncionMamboleo = true;
        m_aAlfaFuncionMamboleo.SetZero();
        m_aBetaFuncionMamboleo.SetZero();
        m_aAlturaFuncionMamboleo.SetZero();
    }

    /// <summary>
    /// Starts the wind-down. A channel whose phase lies strictly between 0 and 180 degrees gets
    /// Decrementar true and locks once its phase reports negative; any other phase locks once it
    /// reports positive. For example, a pitch phase of 90 degrees gives true.
    /// </summary>
    public void FinalizaMamboleo()
    {
        m_EstadoQuieto = TEstadoQuieto.ST_QUIETO_TRANSICION;
        m_bDecrementarAlfaTransicion = m_aAlfaFuncionMamboleo.EsMenorQue(TAngulo.c_180_Ang) &&
                                        m_aAlfaFuncionMamboleo.EsMayorQue(TAngulo.c_ZeroAng);
        m_bDecrementarBetaTransicion = m_aBetaFuncionMamboleo.EsMenorQue(TAngulo.c_180_Ang) &&
                                       m_aBetaFuncionMamboleo.EsMayorQue(TAngulo.c_ZeroAng);
        m_bDecrementarAlturaTransicion = m_aAlturaFuncionMamboleo.EsMenorQue(TAngulo.c_180_Ang) &&
                                          m_aAlturaFuncionMamboleo.EsMayorQue(TAngulo.c_ZeroAng);
    }

    public bool EstaEnModoMamboleo()
    {
        return m_EstadoQuieto == TEstadoQuieto.ST_QUIETO_MAMBOLEO;
    }

    /// <summary>
    /// True while either acceleration-tilt axis is still interpolating toward its target.
    /// </summary>
    public bool SuspensionActiva()
    {
        if (!m_bInterpolacionLongitudinal)
        {
            return m_bInterpolacionTransversal;
        }

        return true;
    }

    /// <summary>
    /// True only when nothing is animating: no tilt interpolation, no impact, no explosion, no
    /// active bobbing, and the turret and cannon are stopped or absent. The TRANSICION bobbing
    /// state still counts as quiet here.
    /// </summary>
    public bool Quieto()
    {
        if (!m_bInterpolacionLongitudinal && !m_bInterpolacionTransversal && !m_bRecibiendoImpacto &&
            !m_bExplosionando && !EstaEnModoMamboleo() &&
            ((m_pGestorGirosTorre == null || m_pGestorGirosTorre.GetEstado() == CGestorGiros.TState.ST_PARADO) &&
             (m_pGestorGirosCanion == null || m_pGestorGirosCanion.GetEstado() == CGestorGiros.TState.ST_PARADO)))
        {
            return true;
        }

        return false;
    }

    public bool EstaRecibiendoImpacto()
    {
        return m_bRecibiendoImpacto;
    }

    public bool EstaExplosionando()
    {
        return m_bExplosionando;
    }

    public TVector3 GetPivoteTorreta()
    {
        return m_vec3PivoteGiroTorreta;
    }

    /// <summary>
    /// Cancels any skid first, removing the yaw axis from the vehicle and its passengers. It then
    /// starts the explosion animation swap if configured, spawns a tank-type graphic explosion and
    /// plays the explosion sound at volume 0.75. The explosion is inserted even when
    /// m_bHacerCambioAni is false.
    /// </summary>
    public void InformaExplosionado()
    {
        TVector3 posExplosion = default(TVector3);
        if (m_enmEstadoDerrape != TEstadoDerrape.STD_SIN_DERRAPAR)
        {
            PonEstadoDerrape(TEstadoDerrape.STD_SIN_DERRAPAR);
            m_fAnguloActualDerrape = 0f;
            m_pBicho.GetAnimador().Anim_QuitaEjeGiroEnZ();
            QuitaEjeGiroEnZ_Pasajeros();
            m_uCounterDerrape = 0u;
        }

        if (m_bHacerCambioAni)
        {
            m_bExplosionando = true;
            // With no delay, the explosion sequence is loaded now and its length becomes the tick
            // count that RunGenerico_CambioDeAni decrements until m_bExplosionando clears.
            if (m_uRetardoCambioAni == 0)
            {
                m_pBicho.Anim_CargaFicheroAni(m_pszFicheroAniExplosion);
                m_pBicho.Anim_SetSecLibre(m_uSecExplosion);
                m_uCntrExplosionado = (uint)m_pBicho.Anim_GetLongitudSecuencia(m_uSecExplosion);
                m_uCntrCambioAni = 0u;
            }
            else
            {
                // With a delay, the swap is postponed: RunGenerico_CambioDeAni counts this down
                // and loads the sequence when it reaches zero.
                m_uCntrCambioAni = m_uRetardoCambioAni;
            }
        }

        posExplosion = m_pBicho.GetPos();
        // The explosion point is raised to half the collision volume's height; for example, a
        // height of 4 places it 2 above the vehicle's position.
        posExplosion.z += m_pBicho.GetVolColision().GetAltura() / 2f;
        TRegistroTiposExplosionGrafica.InsertaExplosionGraficaEnMundo(posExplosion, m_pBicho.GetSector(),
            TTipoExplosionGrafica.EXPLO_GRA_EXPLOSION_TANQUE,
            UtilVehiculos.UTV_PuntoDentroDeAlgunVehiculo(posExplosion, m_pBicho.GetSector()));
        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('E', 'X', 'V', 'E'), m_pBicho.GetPos(), m_pBicho.m_nEscenario,
            m_pBicho.GetToken(), 0.75f);
    }

    /// <summary>
    /// Uses the same savType call for writing and reading, so one ordered list describes both
    /// directions, and any field added must go in the same place for both. Reading first resets
    /// everything through BorraVars. m_pGestorEstados and the rotation managers are not stored, so
    /// after a load the state manager stays null until AssignGestorEstadosVehiculo is called.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            // Stored as a pointer reference through savPtr, so the reader resolves it to the
            // loaded creature.
            m_pBicho = _pRW.savPtr(m_pBicho);
            // Enums are narrowed to a byte, which holds as long as no enum value exceeds 255.
            m_enmTipoGestion = (TTipoGestion)_pRW.savType((byte)m_enmTipoGestion);
            m_enmTipoVehiculo = (TTipoVehiculo)_pRW.savType((byte)m_enmTipoVehiculo);
            m_EstadoQuieto = (TEstadoQuieto)_pRW.savType((byte)m_EstadoQuieto);
            m_TipoVel = (TTipoVelVeh)_pRW.savType((byte)m_TipoVel);
            m_bRecibiendoImpacto = _pRW.savType(m_bRecibiendoImpacto);
            m_bExplosionando = _pRW.savType(m_bExplosionando);
            m_vec3PivoteGiroTorreta = _pRW.savType(m_vec3PivoteGiroTorreta);
            m_fRadioRuedas = _pRW.savType(m_fRadioRuedas);
            m_fAnguloRuedasMaximoAVelMin = _pRW.savType(m_fAnguloRuedasMaximoAVelMin);
            m_fAnguloRuedasMaximoAVelMax = _pRW.savType(m_fAnguloRuedasMaximoAVelMax);
            m_fFactorLineal = _pRW.savType(m_fFactorLineal);
            m_fFactorAngular = _pRW.savType(m_fFactorAngular);
            m_vec3RuedaRL = _pRW.savType(m_vec3RuedaRL);
            m_vec3RuedaFL = _pRW.savType(m_vec3RuedaFL);
            m_vec3RuedaFR = _pRW.savType(m_vec3RuedaFR);
            m_vec3RuedaRR = _pRW.savType(m_vec3RuedaRR);
            m_fZRL = _pRW.savType(m_fZRL);
            m_fZFL = _pRW.savType(m_fZFL);
            m_fZFR = _pRW.savType(m_fZFR);
            m_fZRR = _pRW.savType(m_fZRR);
            m_vec3RuedasGrupoDe6 = _pRW.savStandardSerialise(m_vec3RuedasGrupoDe6);
            m_fZRuedasGrupoDe6 = _pRW.savStandardSerialise(m_fZRuedasGrupoDe6);
            m_fGiroRuedas = _pRW.savType(m_fGiroRuedas);
            m_fVelAngRefPorcentageGiroVolante = _pRW.savType(m_fVelAngRefPorcentageGiroVolante);
            m_fRangoAnguloAVelMinDelVolante = _pRW.savType(m_fRangoAnguloAVelMinDelVolante);
            m_fRangoAnguloAVelMaxDelVolante = _pRW.savType(m_fRangoAnguloAVelMaxDelVolante);
            m_fAceleracionVolante = _pRW.savType(m_fAceleracionVolante);
            m_bInterpolaAnimVolante = _pRW.savType(m_bInterpolaAnimVolante);
            m_fIncAnimVolante = _pRW.savType(m_fIncAnimVolante);
            m_fDestAnimVolante = _pRW.savType(m_fDestAnimVolante);
            m_fAlfaDefecto = _pRW.savType(m_fAlfaDefecto);
            m_fBetaDefecto = _pRW.savType(m_fBetaDefecto);
            m_uNumBrazosExplosionVehiculo = _pRW.savType(m_uNumBrazosExplosionVehiculo);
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
            m_fAlturaChasisDefecto = _pRW.savType(m_fAlturaChasisDefecto);
            m_fAPlano = _pRW.savType(m_fAPlano);
            m_fBPlano = _pRW.savType(m_fBPlano);
            m_fCPlano = _pRW.savType(m_fCPlano);
            m_fUltimaPosVolante = _pRW.savType(m_fUltimaPosVolante);
            m_angUltimoAvRuedasFR = _pRW.savType(m_angUltimoAvRuedasFR);
            m_angUltimoAvRuedasFL = _pRW.savType(m_angUltimoAvRuedasFL);
            m_angUltimoAvRuedasRR = _pRW.savType(m_angUltimoAvRuedasRR);
            m_angUltimoAvRuedasRL = _pRW.savType(m_angUltimoAvRuedasRL);
            m_angUltimoAvRuedas = _pRW.savType(m_angUltimoAvRuedas);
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
            m_pszFicheroAniExplosion = _pRW.savStandardSerialise(m_pszFicheroAniExplosion);
            m_bHacerCambioAni = _pRW.savType(m_bHacerCambioAni);
            m_uSecExplosion = _pRW.savType(m_uSecExplosion);
            m_uCntrExplosionado = _pRW.savType(m_uCntrExplosionado);
            m_uRetardoCambioAni = _pRW.savType(m_uRetardoCambioAni);
            m_uCntrCambioAni = _pRW.savType(m_uCntrCambioAni);
            m_uFrameSonidoRemoEnAgua_HaciaAdelante =
                _pRW.savType(m_uFrameSonidoRemoEnAgua_HaciaAdelante);
            m_uFrameSonidoRemoEnAgua_HaciaAtras = _pRW.savType(m_uFrameSonidoRemoEnAgua_HaciaAtras);
            m_uFrameChapuzonRemoEnAgua_HaciaAdelante =
                _pRW.savType(m_uFrameChapuzonRemoEnAgua_HaciaAdelante);
            m_uFrameChapuzonRemoEnAgua_HaciaAtras =
                _pRW.savType(m_uFrameChapuzonRemoEnAgua_HaciaAtras);
            m_vecCylPosChapuzon_HaciaAdelante = _pRW.savType(m_vecCylPosChapuzon_HaciaAdelante);
            m_vecCylPosChapuzon_HaciaAtras = _pRW.savType(m_vecCylPosChapuzon_HaciaAtras);
            m_bSonidoRemoLanzado = _pRW.savType(m_bSonidoRemoLanzado);
            m_bChapuzonRemoLanzado = _pRW.savType(m_bChapuzonRemoLanzado);
            m_uFrameInicialSonidoRemo = _pRW.savType(m_uFrameInicialSonidoRemo);
            m_uFrameInicialChapuzonRemo = _pRW.savType(m_uFrameInicialChapuzonRemo);
            // All 10 ring-buffer slots are stored as bytes, whatever the filled count.
            for (int i = 0; i < m_aEstados.Length; i++)
            {
                m_aEstados[i] = (TEstadoDerrape)_pRW.savType((byte)m_aEstados[i]);
            }

            m_uActual = _pRW.savType(m_uActual);
            m_uNumEstadosRellenados = _pRW.savType(m_uNumEstadosRellenados);
            m_uNumCambiosDeEstado = _pRW.savType(m_uNumCambiosDeEstado);
            m_bHazDerrape = _pRW.savType(m_bHazDerrape);
            m_enmEstadoDerrape = (TEstadoDerrape)_pRW.savType((byte)m_enmEstadoDerrape);
            m_v3EjeGiroIzquierda = _pRW.savType(m_v3EjeGiroIzquierda);
            m_v3EjeGiroDerecha = _pRW.savType(m_v3EjeGiroDerecha);
            m_uUmbralTicksPrederrape = _pRW.savType(m_uUmbralTicksPrederrape);
            m_uNumTicksAEsperarParaPararDerrape = _pRW.savType(m_uNumTicksAEsperarParaPararDerrape);
            m_fMaxAnguloGiroDerrape = _pRW.savType(m_fMaxAnguloGiroDerrape);
            m_fVelGiroDerrape = _pRW.savType(m_fVelGiroDerrape);
            m_fFactorRelacionAvanceCorrecionAlfaAVelNormal = _pRW.savType(m_fFactorRelacionAvanceCorrecionAlfaAVelNormal);
            m_fFactorRelacionAvanceCorrecionAlfaAVelRapida = _pRW.savType(m_fFactorRelacionAvanceCorrecionAlfaAVelRapida);
            m_bDerrapeALaIzquierda = _pRW.savType(m_bDerrapeALaIzquierda);
            m_uInitCounterDerrape = _pRW.savType(m_uInitCounterDerrape);
            m_uCounterDerrape = _pRW.savType(m_uCounterDerrape);
            m_fAnguloActualDerrape = _pRW.savType(m_fAnguloActualDerrape);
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
        }

        return 0;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private TTipoGestion GetTipoGestion()
    {
        return m_enmTipoGestion;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private TTipoVehiculo GetTipoVehiculo()
    {
        return m_enmTipoVehiculo;
    }

    /// <summary>
    /// Resets almost every field, but not the vehicle type or the management mode. The non-zero
    /// defaults carry meaning: steering centred at 0.5, frame and sequence sentinels at
    /// uint.MaxValue, correction factors at 1, and the skid history seeded with one SIN_DERRAPAR
    /// entry.
    /// </summary>
    private void BorraVars()
    {
        m_pBicho = null;
        m_pGestorGirosTorre = null;
        m_pGestorGirosCanion = null;
        m_EstadoQuieto = TEstadoQuieto.ST_QUIETO_SIN_HACER_NADA;
        m_TipoVel = TTipoVelVeh.VEL_NORMAL;
        m_bRecibiendoImpacto = false;
        m_bExplosionando = false;
        m_vec3PivoteGiroTorreta = TVector3.Zero;
        m_fRadioRuedas = 0f;
        m_fAnguloRuedasMaximoAVelMin = 0f;
        m_fAnguloRuedasMaximoAVelMax = 0f;
        m_fFactorLineal = 0f;
        m_fFactorAngular = 0f;
        m_vec3RuedaRL = TVector3.Zero;
        m_vec3RuedaFL = TVector3.Zero;
        m_vec3RuedaFR = TVector3.Zero;
        m_vec3RuedaRR = TVector3.Zero;
        m_fZRL = 0f;
        m_fZFL = 0f;
        m_fZFR = 0f;
        m_fZRR = 0f;
        m_fGiroRuedas = 0f;
        m_fVelAngRefPorcentageGiroVolante = 0f;
        m_fRangoAnguloAVelMinDelVolante = 0f;
        m_fRangoAnguloAVelMaxDelVolante = 0f;
        m_fAceleracionVolante = 0f;
        m_bInterpolaAnimVolante = false;
        m_fIncAnimVolante = 0f;
        m_fDestAnimVolante = 0f;
        m_fAlfaDefecto = 0f;
        m_fBetaDefecto = 0f;
        m_uNumBrazosExplosionVehiculo = 0u;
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
        m_fAlturaChasisDefecto = 0f;
        m_fAPlano = 0f;
        m_fBPlano = 0f;
        m_fCPlano = 0f;
        m_fUltimaPosVolante = 0.5f;
        m_angUltimoAvRuedasFR.SetZero();
        m_angUltimoAvRuedasFL.SetZero();
        m_angUltimoAvRuedasRR.SetZero();
        m_angUltimoAvRuedasRL.SetZero();
        m_angUltimoAvRuedas.SetZero();
        m_vec3UltimaPos = TVector3.Zero;
        m_angUltimoAngulo.SetZero();
        m_vec3GenericVecVel = TVector3.Zero;
        m_fGenericVel = 0f;
        m_fGenericVelDeseada = 0f;
        m_angGenericVelAng.SetZero();
        m_vec2UltimoVectorVelocidad = TVector2.Zero;
        m_fUltimaVelNormal = 0f;
        m_fUltimaVelTangencial = 0f;
        m_fUltimaAceleracionNormal = 0f;
        m_fUltimaAceleracionTangencial = 0f;
        m_pszFicheroAniExplosion = "";
        m_bHacerCambioAni = false;
        m_uSecExplosion = uint.MaxValue;
        m_uCntrExplosionado = 0u;
        m_uRetardoCambioAni = 0u;
        m_uCntrCambioAni = 0u;
        m_uFrameSonidoRemoEnAgua_HaciaAdelante = uint.MaxValue;
        m_uFrameSonidoRemoEnAgua_HaciaAtras = uint.MaxValue;
        m_uFrameChapuzonRemoEnAgua_HaciaAdelante = uint.MaxValue;
        m_uFrameChapuzonRemoEnAgua_HaciaAtras = uint.MaxValue;
        m_vecCylPosChapuzon_HaciaAdelante.CopyFrom(GlobalMembers.MakeVectorCyl(TAngulo.c_ZeroAng, 0f, 0f));
        m_vecCylPosChapuzon_HaciaAtras.CopyFrom(GlobalMembers.MakeVectorCyl(TAngulo.c_ZeroAng, 0f, 0f));
        m_bSonidoRemoLanzado = false;
        m_bChapuzonRemoLanzado = false;
        m_uFrameInicialSonidoRemo = uint.MaxValue;
        m_uFrameInicialChapuzonRemo = uint.MaxValue;
        // Seeds the skid history: slot 0 holds the initial state, the next write goes to slot 1,
        // and both counters start at 1.
        m_aEstados[0] = TEstadoDerrape.STD_SIN_DERRAPAR;
        m_uActual = 1u;
        m_uNumEstadosRellenados = 1u;
        m_uNumCambiosDeEstado = 1u;
        m_bHazDerrape = false;
        m_enmEstadoDerrape = TEstadoDerrape.STD_SIN_DERRAPAR;
        m_v3EjeGiroIzquierda = TVector3.Zero;
        m_v3EjeGiroDerecha = TVector3.Zero;
        m_uUmbralTicksPrederrape = 0u;
        m_uNumTicksAEsperarParaPararDerrape = 0u;
        m_fMaxAnguloGiroDerrape = 0f;
        m_fVelGiroDerrape = 0f;
        m_fFactorRelacionAvanceCorrecionAlfaAVelNormal = 1f;
        m_fFactorRelacionAvanceCorrecionAlfaAVelRapida = 1f;
        m_bDerrapeALaIzquierda = false;
        m_uCounterDerrape = 0u;
        m_uInitCounterDerrape = 0u;
        m_fAnguloActualDerrape = 0f;
        m_pGestorEstados = null;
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
    }

    private void LiberaVars()
    {
    }

    /// <summary>
    /// Returns 0 for a management mode with no case. Each mode has its own mapping to the 0..1
    /// steering range.
    /// </summary>
    private float CalcTantoPorUnoAnimVolante()
    {
        float result = 0f;
        switch (GetTipoGestion())
        {
            case TTipoGestion.GESTION_LIBRE:
                result = CalcTantoPorUnoAnimVolante_GestionLibre();
                break;
            case TTipoGestion.GESTION_RAILES:
                result = CalcTantoPorUnoAnimVolante_GestionRailes();
                break;
        }

        return result;
    }

    /// <summary>
    /// Free mode measures the angle between the velocity direction and the heading, clamps it to
    /// plus or minus rango, and maps it to 0..1 as (angle + rango) / (2 * rango). Below 0.5 speed
    /// the direction is unreliable, so the last position is kept. Fast mode uses the
    /// VOLANTE_ANGULO_A_VEL_MIN range and normal mode the VEL_MAX range.
    /// </summary>
    private float CalcTantoPorUnoAnimVolante_GestionLibre()
    {
        float rango = (EsVelRapida() ? m_fRangoAnguloAVelMinDelVolante : m_fRangoAnguloAVelMaxDelVolante);
        float limiteMarchaAtras = 180f - rango;
        TVector2 vVelocidad = new TVector2(m_vec3GenericVecVel.x, m_vec3GenericVecVel.y);
        TAngulo angulo = m_pBicho.GetAngulo();
        float result;
        if (Math.Abs(m_fGenericVel) < 0.5f)
        {
            result = m_fUltimaPosVolante;
        }
        else
        {
            TAngulo angDireccion = default(TAngulo);
            angDireccion.SetFromVector(vVelocidad.x, vVelocidad.y);
            TAngulo t_Resta = new TAngulo();
            t_Resta.SetResta(angDireccion, angulo);
            float anguloRelativo = t_Resta.GetGrados();
            // Quadrants 1 and 4 are clamped directly. For example, with rango 30, an angle of 10
            // maps to (10 + 30) / 60, about 0.667.
            if (Base.PERTENECE_AL_CUADRANTE_1(anguloRelativo))
            {
                anguloRelativo = ((!(anguloRelativo > rango)) ? anguloRelativo : rango);
            }
            else if (Base.PERTENECE_AL_CUADRANTE_4(anguloRelativo))
            {
                anguloRelativo = ((!(anguloRelativo < 0f - rango)) ? anguloRelativo : (0f - rango));
            }
            else if (Base.PERTENECE_AL_CUADRANTE_2(anguloRelativo))
            {
                anguloRelativo = ((!(anguloRelativo < limiteMarchaAtras)) ? (180f - anguloRelativo) : rango);
            }
            else if (Base.PERTENECE_AL_CUADRANTE_3(anguloRelativo))
            {
                anguloRelativo = ((!(anguloRelativo > 0f - limiteMarchaAtras)) ? (-180f - anguloRelativo) : (0f - rango));
            }

            anguloRelativo += rango;
            result = anguloRelativo / (rango * 2.0f);
        }

        return result;
    }

    /// <summary>
    /// Rail mode maps angular speed instead: its magnitude is clamped to the reference, positive
    /// turns go below 0.5 and negative turns go above it, and reversing mirrors the result. For
    /// example, with a reference of 20 and +10 degrees, 0.5 - 10/40 = 0.25; reversing gives 0.75.
    /// </summary>
    private float CalcTantoPorUnoAnimVolante_GestionRailes()
    {
        bool esPositiva = m_angGenericVelAng.EsPositivo();
        float value = Math.Abs(m_angGenericVelAng.GetGrados());
        float velAngLimitada = Math.Min(value, m_fVelAngRefPorcentageGiroVolante);
        float result;
        if (esPositiva)
        {
            result = 0.5f - velAngLimitada / (2f * m_fVelAngRefPorcentageGiroVolante);
        }
        else
        {
            result = 0.5f + velAngLimitada / (2f * m_fVelAngRefPorcentageGiroVolante);
        }

        if (m_fGenericVel < 0f)
        {
            result = 1f - result;
        }

        return result;
    }

    /// <summary>
    /// Rotates a vehicle-local xy point by the heading and adds the vehicle position. It then looks
    /// for the sector containing that point starting from the current sector and samples its floor
    /// height. With no sector found, the height is 0. It returns the height and also the world
    /// point, with z set to that height.
    /// </summary>
    private float CalcAlturaDePuntoLocal(TVector2 pPos, out TVector3 pDestPos)
    {
        float posX = 0f;
        float posY = 0f;
        float altura = 0f;
        m_pBicho.GetAngulo().SinCos(out var t_Sin, out var t_Cos);
        posX = pPos.x * t_Cos - pPos.y * t_Sin + m_pBicho.GetPos().x;
        posY = pPos.x * t_Sin + pPos.y * t_Cos + m_pBicho.GetPos().y;
        TVector3 t_Hasta = new TVector3(posX, posY, m_pBicho.GetPos().z);
        TSector tSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), t_Hasta, m_pBicho.GetSector());
        if (tSector != null)
        {
            altura = tSector.GetAltura(posX, posY);
        }

        pDestPos = new TVector3(posX, posY, altura);
        return altura;
    }

    private float CalcAlturaDePuntoLocal(TVector2 pPos)
    {
        return CalcAlturaDePuntoLocal(pPos, out var _);
    }

    /// <summary>
    /// Approximates a plane through four points. It builds the four triangle planes formed by the
    /// points, and averages their A, B and C coefficients one by one. The 4-wheel suspension passes
    /// the wheels as RL, RR, FR, FL.
    /// </summary>
    private void CalcPlanoAproximadoWillis(TVector3 pP0, TVector3 pP1, TVector3 pP2, TVector3 pP3, ref float pA, ref float pB, ref float pC)
    {
        float fA = 0f;
        float fA2 = 0f;
        float fA3 = 0f;
        float fA4 = 0f;
        float fB = 0f;
        float fB2 = 0f;
        float fB3 = 0f;
        float fB4 = 0f;
        float fC = 0f;
        float fC2 = 0f;
        float fC3 = 0f;
        float fC4 = 0f;
        TVector3 p = default(TVector3);
        TVector3 p2 = default(TVector3);
        TVector3 p3 = default(TVector3);
        TVector3 position = new TVector3(pP0.x, pP0.y, pP0.z);
        p = new TVector3(pP1.x, pP1.y, pP1.z);
        p2 = new TVector3(pP2.x, pP2.y, pP2.z);
        p3 = new TVector3(pP3.x, pP3.y, pP3.z);
        UtilGeometry.GEOM_CalcPlano(position, p, p2, ref fA, ref fB, ref fC);
        UtilGeometry.GEOM_CalcPlano(position, p2, p3, ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(position, p, p3, ref fA3, ref fB3, ref fC3);
        UtilGeometry.GEOM_CalcPlano(p, p3, p2, ref fA4, ref fB4, ref fC4);
        pA = (fA + fA2 + fA3 + fA4) / 4f;
        pB = (fB + fB2 + fB3 + fB4) / 4f;
        pC = (fC + fC2 + fC3 + fC4) / 4f;
    }

    /// <summary>
    /// Fits three 4-point quads the same way: wheels 5,2,1,4, then 4,1,0,3, then 5,2,0,3. The first
    /// two are blended 0.9 to 1.1 and then averaged with the third. The net weights are 0.225,
    /// 0.275 and 0.5, which sum to 1.
    /// </summary>
    private void CalcPlanoAproximadoCamionJapo(TVector3[] aPosRuedas, ref float pA, ref float pB, ref float pC)
    {
        float fA = 0f;
        float fA2 = 0f;
        float fA3 = 0f;
        float fB = 0f;
        float fB2 = 0f;
        float fB3 = 0f;
        float fC = 0f;
        float fC2 = 0f;
        float fC3 = 0f;
        float fA4 = 0f;
        float fB4 = 0f;
        float fC4 = 0f;
        float fA5 = 0f;
        float fA6 = 0f;
        float fA7 = 0f;
        float fB5 = 0f;
        float fB6 = 0f;
        float fB7 = 0f;
        float fC5 = 0f;
        float fC6 = 0f;
        float fC7 = 0f;
        float fA8 = 0f;
        float fB8 = 0f;
        float fC8 = 0f;
        TVector3 p = default(TVector3);
        TVector3 p2 = default(TVector3);
        TVector3 p3 = default(TVector3);
        TVector3 position = new TVector3(aPosRuedas[5].x, aPosRuedas[5].y, aPosRuedas[5].z);
        p = new TVector3(aPosRuedas[2].x, aPosRuedas[2].y, aPosRuedas[2].z);
        p2 = new TVector3(aPosRuedas[1].x, aPosRuedas[1].y, aPosRuedas[1].z);
        p3 = new TVector3(aPosRuedas[4].x, aPosRuedas[4].y, aPosRuedas[4].z);
        UtilGeometry.GEOM_CalcPlano(position, p, p2, ref fA, ref fB, ref fC);
        UtilGeometry.GEOM_CalcPlano(position, p2, p3, ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(position, p, p3, ref fA3, ref fB3, ref fC3);
        UtilGeometry.GEOM_CalcPlano(p, p3, p2, ref fA4, ref fB4, ref fC4);
        float fA_Quad1 = (fA + fA2 + fA3 + fA4) / 4f;
        float fB_Quad1 = (fB + fB2 + fB3 + fB4) / 4f;
        float fC_Quad1 = (fC + fC2 + fC3 + fC4) / 4f;
        position = new TVector3(aPosRuedas[4].x, aPosRuedas[4].y, aPosRuedas[4].z);
        p = new TVector3(aPosRuedas[1].x, aPosRuedas[1].y, aPosRuedas[1].z);
        p2 = new TVector3(aPosRuedas[0].x, aPosRuedas[0].y, aPosRuedas[0].z);
        p3 = new TVector3(aPosRuedas[3].x, aPosRuedas[3].y, aPosRuedas[3].z);
        UtilGeometry.GEOM_CalcPlano(position, p, p2, ref fA5, ref fB5, ref fC5);
        UtilGeometry.GEOM_CalcPlano(position, p2, p3, ref fA6, ref fB6, ref fC6);
        UtilGeometry.GEOM_CalcPlano(position, p, p3, ref fA7, ref fB7, ref fC7);
        UtilGeometry.GEOM_CalcPlano(p, p3, p2, ref fA8, ref fB8, ref fC8);
        float fA_Quad2 = (fA5 + fA6 + fA7 + fA8) / 4f;
        float fB_Quad2 = (fB5 + fB6 + fB7 + fB8) / 4f;
        float fC_Quad2 = (fC5 + fC6 + fC7 + fC8) / 4f;
        position = new TVector3(aPosRuedas[5].x, aPosRuedas[5].y, aPosRuedas[5].z);
        p = new TVector3(aPosRuedas[2].x, aPosRuedas[2].y, aPosRuedas[2].z);
        p2 = new TVector3(aPosRuedas[0].x, aPosRuedas[0].y, aPosRuedas[0].z);
        p3 = new TVector3(aPosRuedas[3].x, aPosRuedas[3].y, aPosRuedas[3].z);
        // Reuses the first quad's temporaries, which is safe because that quad's averages were
        // already taken.
        UtilGeometry.GEOM_CalcPlano(position, p, p2, ref fA, ref fB, ref fC);
        UtilGeometry.GEOM_CalcPlano(position, p2, p3, ref fA2, ref fB2, ref fC2);
        UtilGeometry.GEOM_CalcPlano(position, p, p3, ref fA3, ref fB3, ref fC3);
        UtilGeometry.GEOM_CalcPlano(p, p3, p2, ref fA4, ref fB4, ref fC4);
        float fA_Quad3 = (fA + fA2 + fA3 + fA4) / 4f;
        float fB_Quad3 = (fB + fB2 + fB3 + fB4) / 4f;
        float fC_Quad3 = (fC + fC2 + fC3 + fC4) / 4f;
        float fA_Mezcla = (fA_Quad1 * 0.9f + fA_Quad2 * 1.1f) / 2f;
        float fB_Mezcla = (fB_Quad1 * 0.9f + fB_Quad2 * 1.1f) / 2f;
        float fC_Mezcla = (fC_Quad1 * 0.9f + fC_Quad2 * 1.1f) / 2f;
        pA = (fA_Quad3 + fA_Mezcla) / 2f;
        pB = (fB_Quad3 + fB_Mezcla) / 2f;
        pC = (fC_Quad3 + fC_Mezcla) / 2f;
    }

    /// <summary>
    /// Snapshots motor velocity, speed, desired speed and angular speed, plus pose, for the rest of
    /// this tick. The vertical velocity is dropped so the tilt code works in the ground plane.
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

    /// <summary>
    /// True for the two boat types, whose applied roll flips the sign of the acceleration tilt
    /// term.
    /// </summary>
    private bool InvertirAnguloTransversal()
    {
        if (GetTipoVehiculo() != TTipoVehiculo.TV_LANCHA_MOTORA)
        {
            return GetTipoVehiculo() == TTipoVehiculo.TV_ZODIAC;
        }

        return true;
    }

    /// <summary>
    /// CAMION_ROTO succeeds with no setup. A type with no case keeps result 1, which makes Init
    /// fail.
    /// </summary>
    private int InitEspecifico(CMsb pMsb)
    {
        int result = 1;
        switch (GetTipoVehiculo())
        {
            case TTipoVehiculo.TV_WILLIS:
                result = InitEspecifico_Willis(pMsb);
                break;
            case TTipoVehiculo.TV_KUBEL:
                result = InitEspecifico_Kubel(pMsb);
                break;
            case TTipoVehiculo.TV_SCOUT:
                result = InitEspecifico_Scout(pMsb);
                break;
            case TTipoVehiculo.TV_CAMION:
                result = InitEspecifico_Camion(pMsb);
                break;
            case TTipoVehiculo.TV_CAMION_JAPO:
                result = InitEspecifico_CamionJapo(pMsb);
                break;
            case TTipoVehiculo.TV_CAMION_ROTO:
                result = 0;
                break;
            case TTipoVehiculo.TV_ZODIAC:
                result = InitEspecifico_Zodiac(pMsb);
                break;
            case TTipoVehiculo.TV_LANCHA_MOTORA:
                result = InitEspecifico_LanchaPatrullera(pMsb);
                break;
        }

        return result;
    }

    private int InitEspecifico_Camion(CMsb pMsb)
    {
        return 0;
    }

    private int InitEspecifico_CamionJapo(CMsb pMsb)
    {
        return 0;
    }

    private int InitEspecifico_Willis(CMsb pMsb)
    {
        return 0;
    }

    private int InitEspecifico_Kubel(CMsb pMsb)
    {
        return 0;
    }

    private int InitEspecifico_Scout(CMsb pMsb)
    {
        return 0;
    }

    /// <summary>
    /// Reads the bobbing parameters, with the given defaults used when a key is absent. The three
    /// speeds are converted to angles, so each becomes a per-tick phase step.
    /// </summary>
    private int InitEspecifico_Zodiac(CMsb pMsb)
    {
        m_fLongMamboleoAlfa = pMsb.FindKeyedFloat("LONG_MAMBOLEO_ALFA", 134f);
        m_fLongMamboleoBeta = pMsb.FindKeyedFloat("LONG_MAMBOLEO_BETA", 45f);
        m_fAlturaMaximaMamboleoLongitudinal = pMsb.FindKeyedFloat("ALTURA_MAXIMA_MAMBOLEO_ALFA", 3.05f);
        m_fAlturaMaximaMamboleoTransversal = pMsb.FindKeyedFloat("ALTURA_MAXIMA_MAMBOLEO_BETA", 2.28f);
        m_fAlturaMaximaPlataformaMamboleo = pMsb.FindKeyedFloat("ALTURA_MAXIMA_PLATAFORMA_MAMBOLEO", 2.28f);
        m_aVelAlfaMamboleo.SetGrados(pMsb.FindKeyedFloat("VEL_MAMBOLEO_ALFA", 11.05f));
        m_aVelBetaMamboleo.SetGrados(pMsb.FindKeyedFloat("VEL_MAMBOLEO_BETA", 8.59f));
        m_aVelVerticalMamboleo.SetGrados(pMsb.FindKeyedFloat("VEL_MAMBOLEO_VERTICAL", 11.48f));
        return 0;
    }

    private int InitEspecifico_LanchaPatrullera(CMsb pMsb)
    {
        m_fLongMamboleoAlfa = pMsb.FindKeyedFloat("LONG_MAMBOLEO_ALFA", 134f);
        m_fLongMamboleoBeta = pMsb.FindKeyedFloat("LONG_MAMBOLEO_BETA", 45f);
        m_fAlturaMaximaMamboleoLongitudinal = pMsb.FindKeyedFloat("ALTURA_MAXIMA_MAMBOLEO_ALFA", 3.05f);
        m_fAlturaMaximaMamboleoTransversal = pMsb.FindKeyedFloat("ALTURA_MAXIMA_MAMBOLEO_BETA", 2.28f);
        m_fAlturaMaximaPlataformaMamboleo = pMsb.FindKeyedFloat("ALTURA_MAXIMA_PLATAFORMA_MAMBOLEO", 2.28f);
        m_aVelAlfaMamboleo.SetGrados(pMsb.FindKeyedFloat("VEL_MAMBOLEO_ALFA", 11.05f));
        m_aVelBetaMamboleo.SetGrados(pMsb.FindKeyedFloat("VEL_MAMBOLEO_BETA", 8.59f));
        m_aVelVerticalMamboleo.SetGrados(pMsb.FindKeyedFloat("VEL_MAMBOLEO_VERTICAL", 11.48f));
        return 0;
    }

    /// <summary>
    /// Steering runs first because the wheel steer and spin read the updated steering position.
    /// RunLibre_Mamboleo computes the bobbing offsets from the current phases before Run_Quieto
    /// advances them, so the offsets trail the phases by one tick. AplicaParametros comes last and
    /// reads everything computed before it.
    /// </summary>
    private void Run_GestionLibre()
    {
        RunLibre_Volante();
        RunLibre_Ruedas();
        RunLibre_Suspension();
        RunLibre_Mamboleo();
        RunLibre_CambioDeAni();
        RunLibre_Extras();
        Run_Quieto();
        ActualizaPasajeros();
        AplicaParametros();
    }

    /// <summary>
    /// Same order as the free pipeline; only the Zodiac steering hook and the
    /// CalcTantoPorUnoAnimVolante branch differ between the two.
    /// </summary>
    private void Run_GestionRail()
    {
        RunRailes_Volante();
        RunRailes_Ruedas();
        RunRailes_Suspension();
        RunRailes_Mamboleo();
        RunRailes_CambioDeAni();
        RunRailes_Extras();
        Run_Quieto();
        ActualizaPasajeros();
        AplicaParametros();
    }

    /// <summary>
    /// Boats and the broken truck have no case, so their wheel angles are never updated.
    /// </summary>
    private void RunLibre_Ruedas()
    {
        switch (GetTipoVehiculo())
        {
            case TTipoVehiculo.TV_WILLIS:
                RunLibre_Ruedas_Willis();
                break;
            case TTipoVehiculo.TV_KUBEL:
                RunLibre_Ruedas_Kubel();
                break;
            case TTipoVehiculo.TV_SCOUT:
                RunLibre_Ruedas_Scout();
                break;
            case TTipoVehiculo.TV_CAMION:
                RunLibre_Ruedas_Camion();
                break;
            case TTipoVehiculo.TV_CAMION_JAPO:
                RunLibre_Ruedas_CamionJapo();
                break;
        }
    }

    private void RunLibre_Ruedas_Willis()
    {
        RunGenerico_Ruedas_4Ruedas();
    }

    private void RunLibre_Ruedas_Kubel()
    {
        RunGenerico_Ruedas_4Ruedas();
    }

    private void RunLibre_Ruedas_Scout()
    {
        RunGenerico_Ruedas_4Ruedas();
    }

    private void RunLibre_Ruedas_Camion()
    {
        RunGenerico_Ruedas_4Ruedas();
    }

    private void RunLibre_Ruedas_CamionJapo()
    {
        RunGenerico_Ruedas_6Ruedas();
    }

    private void RunRailes_Ruedas()
    {
        switch (GetTipoVehiculo())
        {
            case TTipoVehiculo.TV_WILLIS:
                RunRailes_Ruedas_Willis();
                break;
            case TTipoVehiculo.TV_KUBEL:
                RunRailes_Ruedas_Kubel();
                break;
            case TTipoVehiculo.TV_SCOUT:
                RunRailes_Ruedas_Scout();
                break;
            case TTipoVehiculo.TV_CAMION:
                RunRailes_Ruedas_Camion();
                break;
            case TTipoVehiculo.TV_CAMION_JAPO:
                RunRailes_Ruedas_CamionJapo();
                break;
        }
    }

    private void RunRailes_Ruedas_Willis()
    {
        RunGenerico_Ruedas_4Ruedas();
    }

    private void RunRailes_Ruedas_Kubel()
    {
        RunGenerico_Ruedas_4Ruedas();
    }

    private void RunRailes_Ruedas_Scout()
    {
        RunGenerico_Ruedas_4Ruedas();
    }

    private void RunRailes_Ruedas_Camion()
    {
        RunGenerico_Ruedas_4Ruedas();
    }

    private void RunRailes_Ruedas_CamionJapo()
    {
        RunGenerico_Ruedas_6Ruedas();
    }

    /// <summary>
    /// The steer angle is the centred steering position times the negated maximum steer; for
    /// example, 0.75 with a maximum of 30 gives 0.5 * -30 = -15 degrees. Spin is speed / radius
    /// radians per tick, reduced while steering.
    /// </summary>
    private void RunGenerico_Ruedas_4Ruedas()
    {
        TAngulo angAvanceFR = default(TAngulo);
        TAngulo angAvanceFL = default(TAngulo);
        TAngulo angAvanceRR = default(TAngulo);
        TAngulo angAvanceRL = default(TAngulo);
        float giroVolante = m_fUltimaPosVolante - 0.5f;
        giroVolante *= 2f;
        m_fGiroRuedas = giroVolante * ((!EsVelRapida()) ? (0f - m_fAnguloRuedasMaximoAVelMin) : (0f - m_fAnguloRuedasMaximoAVelMax));
        // Wheels roll forward only when both the actual and the desired speed are non-negative;
        // otherwise the spin is subtracted, so braking toward reverse already turns them backward.
        bool haciaDelante = m_fGenericVel >= 0f && m_fGenericVelDeseada >= 0f;
        float factorFR;
        float factorFL;
        float factorRR;
        float factorRL;
        // The steering deflection f runs from 0 when centred to 1 at full lock. It cuts spin by up
        // to 34% in fast mode and 80% in normal mode. For example, at full lock in normal mode,
        // speed 2 and radius 0.5 give 4 * 0.2 = 0.8 radians per tick.
        float f = 2f * Math.Abs(m_fUltimaPosVolante - 0.5f);
        if (EsVelRapida())
        {
            factorFR = 1f - 0.34f * f;
            factorFL = 1f - 0.34f * f;
            factorRR = 1f - 0.34f * f;
            factorRL = 1f - 0.34f * f;
        }
        else
        {
            factorFR = 1f - 0.8f * f;
            factorFL = 1f - 0.8f * f;
            factorRR = 1f - 0.8f * f;
            factorRL = 1f - 0.8f * f;
        }

        f = Math.Abs(m_fGenericVel) / m_fRadioRuedas;
        angAvanceFR.SetRadianes(factorFR * f);
        angAvanceFL.SetRadianes(factorFL * f);
        angAvanceRR.SetRadianes(factorRR * f);
        angAvanceRL.SetRadianes(factorRL * f);
        if (haciaDelante)
        {
            m_angUltimoAvRuedasFR.SetSuma(m_angUltimoAvRuedasFR, angAvanceFR);
            m_angUltimoAvRuedasFL.SetSuma(m_angUltimoAvRuedasFL, angAvanceFL);
            m_angUltimoAvRuedasRR.SetSuma(m_angUltimoAvRuedasRR, angAvanceRR);
            m_angUltimoAvRuedasRL.SetSuma(m_angUltimoAvRuedasRL, angAvanceRL);
        }
        else
        {
            m_angUltimoAvRuedasFR.SetResta(m_angUltimoAvRuedasFR, angAvanceFR);
            m_angUltimoAvRuedasFL.SetResta(m_angUltimoAvRuedasFL, angAvanceFL);
            m_angUltimoAvRuedasRR.SetResta(m_angUltimoAvRuedasRR, angAvanceRR);
            m_angUltimoAvRuedasRL.SetResta(m_angUltimoAvRuedasRL, angAvanceRL);
        }
    }

    /// <summary>
    /// The same steer and spin rules as the 4-wheel version, but with a single shared spin angle
    /// for all six wheels.
    /// </summary>
    private void RunGenerico_Ruedas_6Ruedas()
    {
        TAngulo angAvance = default(TAngulo);
        float giroVolante = m_fUltimaPosVolante - 0.5f;
        giroVolante *= 2f;
        m_fGiroRuedas = giroVolante * ((!EsVelRapida()) ? (0f - m_fAnguloRuedasMaximoAVelMin) : (0f - m_fAnguloRuedasMaximoAVelMax));
        bool haciaDelante = m_fGenericVel >= 0f && m_fGenericVelDeseada >= 0f;
        float factorGiro;
        float f = 2f * Math.Abs(m_fUltimaPosVolante - 0.5f);
        if (EsVelRapida())
        {
            factorGiro = 1f - 0.34f * f;
        }
        else
        {
            factorGiro = 1f - 0.8f * f;
        }

        f = Math.Abs(m_fGenericVel) / m_fRadioRuedas;
        angAvance.SetRadianes(factorGiro * f);
        if (haciaDelante)
        {
            m_angUltimoAvRuedas.SetSuma(m_angUltimoAvRuedas, angAvance);
        }
        else
        {
            m_angUltimoAvRuedas.SetResta(m_angUltimoAvRuedas, angAvance);
        }
    }

    private void RunLibre_CambioDeAni()
    {
        if (m_bExplosionando)
        {
            RunGenerico_CambioDeAni();
        }
    }

    private void RunRailes_CambioDeAni()
    {
        if (m_bExplosionando)
        {
            RunGenerico_CambioDeAni();
        }
    }

    /// <summary>
    /// Two phases. While the delay counter is non-zero it counts down and loads the explosion
    /// sequence when it hits zero. After that, each tick decrements the sequence counter, and
    /// m_bExplosionando clears when it reaches zero. For example, a delay of 3 loads on the third
    /// tick, then plays for the sequence's length.
    /// </summary>
    private void RunGenerico_CambioDeAni()
    {
        if (m_uCntrCambioAni == 0)
        {
            m_uCntrExplosionado--;
            m_bExplosionando = m_uCntrExplosionado != 0;
        }
        else
        {
            m_uCntrCambioAni--;
            if (m_uCntrCambioAni == 0)
            {
                m_pBicho.Anim_CargaFicheroAni(m_pszFicheroAniExplosion);
                m_pBicho.Anim_SetSecLibre(m_uSecExplosion);
                m_uCntrExplosionado = (uint)m_pBicho.Anim_GetLongitudSecuencia(m_uSecExplosion);
                m_uCntrCambioAni = 0u;
            }
        }
    }

    /// <summary>
    /// The Zodiac and the broken truck have no suspension case, so their terrain tilt and chassis
    /// height keep their last values, which are zero after BorraVars.
    /// </summary>
    private void RunLibre_Suspension()
    {
        switch (GetTipoVehiculo())
        {
            case TTipoVehiculo.TV_CAMION:
                RunLibre_Suspension_Camion();
                break;
            case TTipoVehiculo.TV_CAMION_JAPO:
                RunLibre_Suspension_CamionJapo();
                break;
            case TTipoVehiculo.TV_WILLIS:
                RunLibre_Suspension_Willis();
                break;
            case TTipoVehiculo.TV_KUBEL:
                RunLibre_Suspension_Kubel();
                break;
            case TTipoVehiculo.TV_SCOUT:
                RunLibre_Suspension_Scout();
                break;
            case TTipoVehiculo.TV_LANCHA_MOTORA:
                RunLibre_Suspension_LanchaMotora();
                break;
        }
    }

    private void RunLibre_Suspension_Camion()
    {
        RunGenerico_Suspension_4Ruedas();
    }

    private void RunLibre_Suspension_CamionJapo()
    {
        RunGenerico_Suspension_6Ruedas();
    }

    private void RunLibre_Suspension_Willis()
    {
        RunGenerico_Suspension_4Ruedas();
    }

    private void RunLibre_Suspension_Scout()
    {
        RunGenerico_Suspension_4Ruedas();
    }

    private void RunLibre_Suspension_Kubel()
    {
        RunGenerico_Suspension_4Ruedas();
    }

    private void RunLibre_Suspension_LanchaMotora()
    {
        RunGenerico_Suspension_Agua();
    }

    private void RunRailes_Suspension()
    {
        switch (GetTipoVehiculo())
        {
            case TTipoVehiculo.TV_CAMION:
                RunRailes_Suspension_Camion();
                break;
            case TTipoVehiculo.TV_CAMION_JAPO:
                RunRailes_Suspension_CamionJapo();
                break;
            case TTipoVehiculo.TV_WILLIS:
                RunRailes_Suspension_Willis();
                break;
            case TTipoVehiculo.TV_KUBEL:
                RunRailes_Suspension_Kubel();
                break;
            case TTipoVehiculo.TV_SCOUT:
                RunRailes_Suspension_Scout();
                break;
            case TTipoVehiculo.TV_LANCHA_MOTORA:
                RunRailes_Suspension_LanchaMotora();
                break;
        }
    }

    private void RunRailes_Suspension_Camion()
    {
        RunGenerico_Suspension_4Ruedas();
    }

    private void RunRailes_Suspension_CamionJapo()
    {
        RunGenerico_Suspension_6Ruedas();
    }

    private void RunRailes_Suspension_Willis()
    {
        RunGenerico_Suspension_4Ruedas();
    }

    private void RunRailes_Suspension_Kubel()
    {
        RunGenerico_Suspension_4Ruedas();
    }

    private void RunRailes_Suspension_Scout()
    {
        RunGenerico_Suspension_4Ruedas();
    }

    private void RunRailes_Suspension_LanchaMotora()
    {
        RunGenerico_Suspension_Agua();
    }

    /// <summary>
    /// Samples the ground under each wheel and fits a plane to get the terrain pitch, roll and
    /// chassis height. It also derives the acceleration tilt from the change in planar velocity
    /// since the last tick. The two tilt sources are kept apart and summed only when applied.
    /// </summary>
    private void RunGenerico_Suspension_4Ruedas()
    {
        TVector2 vAceleracion = default(TVector2);
        float fA = 0f;
        float fB = 0f;
        float fC = 0f;
        float fAlfaRad = 0f;
        float fBetaRad = 0f;
        float fAnguloLongitudinal = 0f;
        float fAnguloTransversal = 0f;
        TVector3 t_RLerp = default(TVector3);
        TVector3 t_FLerp = default(TVector3);
        TVector3 t_FRerp = default(TVector3);
        TVector3 t_RRerp = default(TVector3);
        CalculaPosDefRuedasWillis(out t_RLerp, out t_FLerp, out t_FRerp, out t_RRerp);
        // Rotating by the negative heading turns world velocity into the vehicle frame: x along
        // the heading and y across it.
        math.sincos(0f - m_pBicho.GetAngulo().GetRadianes(), out var s, out var c);
        TVector2 t_Velocidad = new TVector2(m_vec3GenericVecVel.x, m_vec3GenericVecVel.y);
        GlobalMembers.SubVector(ref vAceleracion, t_Velocidad, m_vec2UltimoVectorVelocidad);
        m_vec2UltimoVectorVelocidad = t_Velocidad;
        m_fUltimaVelTangencial = t_Velocidad.x * c - t_Velocidad.y * s;
        m_fUltimaVelNormal = t_Velocidad.x * s + t_Velocidad.y * c;
        m_fUltimaAceleracionTangencial = vAceleracion.x * c - vAceleracion.y * s;
        m_fUltimaAceleracionNormal = vAceleracion.x * s + vAceleracion.y * c;
        CalcPlanoAproximadoWillis(t_RLerp, t_RRerp, t_FRerp, t_FLerp, ref fA, ref fB, ref fC);
        UtilGeometry.GEOM_CalcPlanoAngulos(fA, fB, ref fAlfaRad, ref fBetaRad);
        m_fAPlano = fA;
        m_fBPlano = fB;
        m_fCPlano = fC;
        // Target tilt: forward acceleration pitches by FACTOR_LONGITUDINAL, and sideways
        // acceleration rolls by the negated FACTOR_TRANSVERSAL. Both are then clamped to their
        // maximums.
        fAnguloLongitudinal = m_fUltimaAceleracionTangencial * m_fFactorLongitudinal;
        fAnguloTransversal = m_fUltimaAceleracionNormal * (0f - m_fFactorTransversal);
        if (fAnguloLongitudinal > m_fMaxAnguloLongitudinal)
        {
            fAnguloLongitudinal = m_fMaxAnguloLongitudinal;
        }

        if (fAnguloLongitudinal < 0f - m_fMaxAnguloLongitudinal)
        {
            fAnguloLongitudinal = 0f - m_fMaxAnguloLongitudinal;
        }

        if (fAnguloTransversal > m_fMaxAnguloTransversal)
        {
            fAnguloTransversal = m_fMaxAnguloTransversal;
        }

        if (fAnguloTransversal < 0f - m_fMaxAnguloTransversal)
        {
            fAnguloTransversal = 0f - m_fMaxAnguloTransversal;
        }

        // A target larger in magnitude than the step is approached one step per tick; smaller
        // targets are applied directly. The step's sign follows the target's sign, not the gap
        // from the current value. For example, with step 1 and current 5, a target of 3 steps to
        // 6, overshoots, and snaps to 3.
        if (Math.Abs(fAnguloLongitudinal) > m_fAceleracionLongitudinal)
        {
            if (fAnguloLongitudinal > 0f)
            {
                m_fIncAnimTransmisionLongitudinal = m_fAceleracionLongitudinal;
            }
            else
            {
                m_fIncAnimTransmisionLongitudinal = 0f - m_fAceleracionLongitudinal;
            }

            m_fAnguloFinalLongitudinal = fAnguloLongitudinal;
            m_bInterpolacionLongitudinal = true;
        }
        else
        {
            m_bInterpolacionLongitudinal = false;
        }

        if (Math.Abs(fAnguloTransversal) > m_fAceleracionTransversal)
        {
            if (fAnguloTransversal > 0f)
            {
                m_fIncAnimTransmisionTransversal = m_fAceleracionTransversal;
            }
            else
            {
                m_fIncAnimTransmisionTransversal = 0f - m_fAceleracionTransversal;
            }

            m_fAnguloFinalTransversal = fAnguloTransversal;
            m_bInterpolacionTransversal = true;
        }
        else
        {
            m_bInterpolacionTransversal = false;
        }

        // A crossing past the target clamps to the target and ends the interpolation. When no
        // interpolation is active, the target is taken as-is.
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
        {
            m_fCurrAnguloLongitudinal = fAnguloLongitudinal;
        }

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
        {
            m_fCurrAnguloTransversal = fAnguloTransversal;
        }

        // The plane's roll is stored with its sign flipped, and the flipped value is what the
        // animator and the passengers receive.
        m_fAlfa = Base.RAD_2_DEG(fAlfaRad);
        m_fBeta = Base.RAD_2_DEG(0f - fBetaRad);
        float z = m_pBicho.GetPos().z;
        m_fZRL = t_RLerp.z - z;
        m_fZFL = t_FLerp.z - z;
        m_fZFR = t_FRerp.z - z;
        m_fZRR = t_RRerp.z - z;
        // Evaluates the fitted plane at the vehicle's xy; the result relative to the vehicle's z
        // is the chassis lift.
        m_fCurrAlturaChasis = m_pBicho.GetPos().x * fA + m_pBicho.GetPos().y * fB + fC - z;
    }

    /// <summary>
    /// Identical to the 4-wheel version apart from the six-point plane fit and the per-wheel height
    /// array.
    /// </summary>
    private void RunGenerico_Suspension_6Ruedas()
    {
        TVector2 vAceleracion = default(TVector2);
        float fA = 0f;
        float fB = 0f;
        float fC = 0f;
        float fAlfaRad = 0f;
        float fBetaRad = 0f;
        float fAnguloLongitudinal = 0f;
        float fAnguloTransversal = 0f;
        TVector3[] aPosRuedas = new TVector3[6];
        fAnguloLongitudinal = (fAnguloTransversal = 0f);
        CalculaPosDefRuedasCamionJapo(aPosRuedas);
        math.sincos(0f - m_pBicho.GetAngulo().GetRadianes(), out var s, out var c);
        TVector2 t_Velocidad = new TVector2(m_vec3GenericVecVel.x, m_vec3GenericVecVel.y);
        GlobalMembers.SubVector(ref vAceleracion, t_Velocidad, m_vec2UltimoVectorVelocidad);
        m_vec2UltimoVectorVelocidad = t_Velocidad;
        m_fUltimaVelTangencial = t_Velocidad.x * c - t_Velocidad.y * s;
        m_fUltimaVelNormal = t_Velocidad.x * s + t_Velocidad.y * c;
        m_fUltimaAceleracionTangencial = vAceleracion.x * c - vAceleracion.y * s;
        m_fUltimaAceleracionNormal = vAceleracion.x * s + vAceleracion.y * c;
        CalcPlanoAproximadoCamionJapo(aPosRuedas, ref fA, ref fB, ref fC);
        UtilGeometry.GEOM_CalcPlanoAngulos(fA, fB, ref fAlfaRad, ref fBetaRad);
        m_fAPlano = fA;
        m_fBPlano = fB;
        m_fCPlano = fC;
        fAnguloLongitudinal = m_fUltimaAceleracionTangencial * m_fFactorLongitudinal;
        fAnguloTransversal = m_fUltimaAceleracionNormal * (0f - m_fFactorTransversal);
        if (fAnguloLongitudinal > m_fMaxAnguloLongitudinal)
        {
            fAnguloLongitudinal = m_fMaxAnguloLongitudinal;
        }

        if (fAnguloLongitudinal < 0f - m_fMaxAnguloLongitudinal)
        {
            fAnguloLongitudinal = 0f - m_fMaxAnguloLongitudinal;
        }

        if (fAnguloTransversal > m_fMaxAnguloTransversal)
        {
            fAnguloTransversal = m_fMaxAnguloTransversal;
        }

        if (fAnguloTransversal < 0f - m_fMaxAnguloTransversal)
        {
            fAnguloTransversal = 0f - m_fMaxAnguloTransversal;
        }

        if (Math.Abs(fAnguloLongitudinal) > m_fAceleracionLongitudinal)
        {
            if (fAnguloLongitudinal > 0f)
            {
                m_fIncAnimTransmisionLongitudinal = m_fAceleracionLongitudinal;
            }
            else
            {
                m_fIncAnimTransmisionLongitudinal = 0f - m_fAceleracionLongitudinal;
            }

            m_fAnguloFinalLongitudinal = fAnguloLongitudinal;
            m_bInterpolacionLongitudinal = true;
        }
        else
        {
            m_bInterpolacionLongitudinal = false;
        }

        if (Math.Abs(fAnguloTransversal) > m_fAceleracionTransversal)
        {
            if (fAnguloTransversal > 0f)
            {
                m_fIncAnimTransmisionTransversal = m_fAceleracionTransversal;
            }
            else
            {
                m_fIncAnimTransmisionTransversal = 0f - m_fAceleracionTransversal;
            }

            m_fAnguloFinalTransversal = fAnguloTransversal;
            m_bInterpolacionTransversal = true;
        }
        else
        {
            m_bInterpolacionTransversal = false;
        }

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
        {
            m_fCurrAnguloLongitudinal = fAnguloLongitudinal;
        }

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
        {
            m_fCurrAnguloTransversal = fAnguloTransversal;
        }

        m_fAlfa = Base.RAD_2_DEG(fAlfaRad);
        m_fBeta = Base.RAD_2_DEG(0f - fBetaRad);
        float z = m_pBicho.GetPos().z;
        for (uint i = 0u; i < 6; i++)
        {
            m_fZRuedasGrupoDe6[i] = aPosRuedas[i].z - z;
        }

        m_fCurrAlturaChasis = m_pBicho.GetPos().x * fA + m_pBicho.GetPos().y * fB + fC - z;
    }

    /// <summary>
    /// Water has no ground samples: only the acceleration tilt is computed, and terrain pitch, roll
    /// and chassis height are forced to zero, so bobbing and acceleration are the only motion.
    /// </summary>
    private void RunGenerico_Suspension_Agua()
    {
        TVector2 vAceleracion = default(TVector2);
        float fAnguloLongitudinal = 0f;
        float fAnguloTransversal = 0f;
        math.sincos(0f - m_pBicho.GetAngulo().GetRadianes(), out var s, out var c);
        TVector2 t_Velocidad = new TVector2(m_vec3GenericVecVel.x, m_vec3GenericVecVel.y);
        GlobalMembers.SubVector(ref vAceleracion, t_Velocidad, m_vec2UltimoVectorVelocidad);
        m_vec2UltimoVectorVelocidad = t_Velocidad;
        m_fUltimaVelTangencial = t_Velocidad.x * c - t_Velocidad.y * s;
        m_fUltimaVelNormal = t_Velocidad.x * s + t_Velocidad.y * c;
        m_fUltimaAceleracionTangencial = vAceleracion.x * c - vAceleracion.y * s;
        m_fUltimaAceleracionNormal = vAceleracion.x * s + vAceleracion.y * c;
        fAnguloLongitudinal = m_fUltimaAceleracionTangencial * m_fFactorLongitudinal;
        fAnguloTransversal = m_fUltimaAceleracionNormal * (0f - m_fFactorTransversal);
        if (fAnguloLongitudinal > m_fMaxAnguloLongitudinal)
        {
            fAnguloLongitudinal = m_fMaxAnguloLongitudinal;
        }

        if (fAnguloLongitudinal < 0f - m_fMaxAnguloLongitudinal)
        {
            fAnguloLongitudinal = 0f - m_fMaxAnguloLongitudinal;
        }

        if (fAnguloTransversal > m_fMaxAnguloTransversal)
        {
            fAnguloTransversal = m_fMaxAnguloTransversal;
        }

        if (fAnguloTransversal < 0f - m_fMaxAnguloTransversal)
        {
            fAnguloTransversal = 0f - m_fMaxAnguloTransversal;
        }

        if (Math.Abs(fAnguloLongitudinal) > m_fAceleracionLongitudinal)
        {
            if (fAnguloLongitudinal > 0f)
            {
                m_fIncAnimTransmisionLongitudinal = m_fAceleracionLongitudinal;
            }
            else
            {
                m_fIncAnimTransmisionLongitudinal = 0f - m_fAceleracionLongitudinal;
            }

            m_fAnguloFinalLongitudinal = fAnguloLongitudinal;
            m_bInterpolacionLongitudinal = true;
        }
        else
        {
            m_bInterpolacionLongitudinal = false;
        }

        if (Math.Abs(fAnguloTransversal) > m_fAceleracionTransversal)
        {
            if (fAnguloTransversal > 0f)
            {
                m_fIncAnimTransmisionTransversal = m_fAceleracionTransversal;
            }
            else
            {
                m_fIncAnimTransmisionTransversal = 0f - m_fAceleracionTransversal;
            }

            m_fAnguloFinalTransversal = fAnguloTransversal;
            m_bInterpolacionTransversal = true;
        }
        else
        {
            m_bInterpolacionTransversal = false;
        }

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
        {
            m_fCurrAnguloLongitudinal = fAnguloLongitudinal;
        }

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
        {
            m_fCurrAnguloTransversal = fAnguloTransversal;
        }

        m_fAlfa = 0f;
        m_fBeta = 0f;
        m_fCurrAlturaChasis = 0f;
    }

    private void RunLibre_Mamboleo()
    {
        switch (GetTipoVehiculo())
        {
            case TTipoVehiculo.TV_ZODIAC:
                RunLibre_Mamboleo_Zodiak();
                break;
            case TTipoVehiculo.TV_LANCHA_MOTORA:
                RunLibre_Mamboleo_LanchaMotora();
                break;
        }
    }

    private void RunLibre_Mamboleo_LanchaMotora()
    {
        RunGenerico_Mamboleo();
    }

    private void RunLibre_Mamboleo_Zodiak()
    {
        RunGenerico_Mamboleo();
    }

    private void RunRailes_Mamboleo()
    {
        switch (GetTipoVehiculo())
        {
            case TTipoVehiculo.TV_ZODIAC:
                RunRailes_Mamboleo_Zodiak();
                break;
            case TTipoVehiculo.TV_LANCHA_MOTORA:
                RunRailes_Mamboleo_LanchaMotora();
                break;
        }
    }

    private void RunRailes_Mamboleo_LanchaMotora()
    {
        RunGenerico_Mamboleo();
    }

    private void RunRailes_Mamboleo_Zodiak()
    {
        RunGenerico_Mamboleo();
    }

    /// <summary>
    /// Writes the bobbing pitch, roll and height for this tick from the current phases; they are
    /// zero when bobbing is idle.
    /// </summary>
    private void RunGenerico_Mamboleo()
    {
        CalculaVerdaderosParamsMamboleo(out m_fAlfaMamboleo, out m_fBetaMamboleo, out m_fAlturaChasisMamboleo);
    }

    private void RunLibre_Volante()
    {
        switch (GetTipoVehiculo())
        {
            case TTipoVehiculo.TV_CAMION:
                RunLibre_Volante_Camion();
                break;
            case TTipoVehiculo.TV_CAMION_JAPO:
                RunLibre_Volante_CamionJapo();
                break;
            case TTipoVehiculo.TV_WILLIS:
                RunLibre_Volante_Willis();
                break;
            case TTipoVehiculo.TV_KUBEL:
                RunLibre_Volante_Kubel();
                break;
            case TTipoVehiculo.TV_SCOUT:
                RunLibre_Volante_Scout();
                break;
            case TTipoVehiculo.TV_ZODIAC:
                RunLibre_Volante_Zodiac();
                break;
            case TTipoVehiculo.TV_LANCHA_MOTORA:
                RunLibre_Volante_LanchaMotora();
                break;
        }
    }

    private void RunLibre_Volante_Willis()
    {
        RunGenerico_Volante_4Ruedas();
    }

    private void RunLibre_Volante_Kubel()
    {
        RunGenerico_Volante_4Ruedas();
    }

    private void RunLibre_Volante_Scout()
    {
        RunGenerico_Volante_4Ruedas();
    }

    private void RunLibre_Volante_Camion()
    {
        RunGenerico_Volante_4Ruedas();
    }

    private void RunLibre_Volante_CamionJapo()
    {
        RunGenerico_Volante_6Ruedas();
    }

    /// <summary>
    /// The Zodiac has no steering wheel. While a driver is present and a non-zero speed is desired,
    /// it watches the paddling sequence for the current direction. When the driver reaches the
    /// tagged frame and a sector exists at the splash point, the paddle sound fires.
    /// </summary>
    private void RunLibre_Volante_Zodiac()
    {
        CBicho cBicho = null;
        uint uFrame = 0u;
        TVectorCyl pVector;
        TVector3 posChapuzon = default(TVector3);
        CHabitaculo habitaculo = m_pBicho.GetHabitaculo();
        bool hayVelDeseada = !(m_fGenericVelDeseada == 0f);
        bool haciaDelante = m_fGenericVelDeseada > 0f;
        if (habitaculo != null && habitaculo.GetpConductor() != null && hayVelDeseada)
        {
            cBicho = habitaculo.GetpConductor().pBicho;
            uint animPilotaje = (uint)(haciaDelante ? habitaculo.GetAnimConducirHaciaAdelante() : habitaculo.GetAnimConducirHaciaAtras());
            // Each latch fires once when the tagged frame is reached. It re-arms only after the
            // animation's current frame differs from the frame that fired, so a sequence lingering
            // on that frame does not retrigger.
            if (!m_bSonidoRemoLanzado)
            {
                uFrame = (haciaDelante ? m_uFrameSonidoRemoEnAgua_HaciaAdelante : m_uFrameSonidoRemoEnAgua_HaciaAtras);
                pVector = ((!haciaDelante) ? m_vecCylPosChapuzon_HaciaAtras : m_vecCylPosChapuzon_HaciaAdelante);
                // Builds the world splash point from the driver's position and angle plus the
                // cached cylindrical offset, then finds the sector there, since sounds need a
                // sector and scene index.
                GlobalMembers.AddVector(ref posChapuzon, cBicho.GetPos(), cBicho.GetAngulo(), pVector);
                TSector tSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), posChapuzon, m_pBicho.GetSector());
                if (cBicho.GetAnimador() != null && cBicho.GetAnimador().EstaSecEnFrame(animPilotaje, uFrame) && tSector != null)
                {
                    m_bSonidoRemoLanzado = true;
                    m_uFrameInicialSonidoRemo = uFrame;
                    PrimSonidos.PlaySonidoLogico(Base.STR2FLI('C', 'H', 'P', '1'), posChapuzon, tSector, cBicho);
                    PrimSonidos.Play_SonidoFisicoPos(Base.STR2FLI('R', 'E', 'M', 'R'), posChapuzon, tSector.GetIndiceEscenario(), 1u, null, 0.75f);
                }
            }
            else if (cBicho.GetAnimador() != null && m_uFrameInicialSonidoRemo != (uint)cBicho.GetAnimador().GetFotogramaActual())
            {
                m_bSonidoRemoLanzado = false;
            }

            if (!m_bChapuzonRemoLanzado)
            {
                uFrame = (haciaDelante ? m_uFrameChapuzonRemoEnAgua_HaciaAdelante : m_uFrameChapuzonRemoEnAgua_HaciaAtras);
                pVector = ((!haciaDelante) ? m_vecCylPosChapuzon_HaciaAtras : m_vecCylPosChapuzon_HaciaAdelante);
                GlobalMembers.AddVector(ref posChapuzon, cBicho.GetPos(), cBicho.GetAngulo(), pVector);
                TSector tSectorChapuzon = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), posChapuzon, m_pBicho.GetSector());
                if (cBicho.GetAnimador() != null && cBicho.GetAnimador().EstaSecEnFrame(animPilotaje, uFrame) && tSectorChapuzon != null)
                {
                    m_bChapuzonRemoLanzado = true;
                    m_uFrameInicialChapuzonRemo = uFrame;
                }
            }
            else if (cBicho.GetAnimador() != null && m_uFrameInicialChapuzonRemo != (uint)cBicho.GetAnimador().GetFotogramaActual())
            {
                m_bChapuzonRemoLanzado = false;
            }
        }
    }

    private void RunLibre_Volante_LanchaMotora()
    {
        RunGenerico_Volante_4Ruedas();
    }

    private void RunRailes_Volante()
    {
        switch (GetTipoVehiculo())
        {
            case TTipoVehiculo.TV_CAMION:
                RunRailes_Volante_Camion();
                break;
            case TTipoVehiculo.TV_CAMION_JAPO:
                RunRailes_Volante_CamionJapo();
                break;
            case TTipoVehiculo.TV_WILLIS:
                RunRailes_Volante_Willis();
                break;
            case TTipoVehiculo.TV_KUBEL:
                RunRailes_Volante_Kubel();
                break;
            case TTipoVehiculo.TV_SCOUT:
                RunRailes_Volante_Scout();
                break;
            case TTipoVehiculo.TV_ZODIAC:
                RunRailes_Volante_Zodiac();
                break;
            case TTipoVehiculo.TV_LANCHA_MOTORA:
                RunRailes_Volante_LanchaMotora();
                break;
        }
    }

    private void RunRailes_Volante_Willis()
    {
        RunGenerico_Volante_4Ruedas();
    }

    private void RunRailes_Volante_Kubel()
    {
        RunGenerico_Volante_4Ruedas();
    }

    private void RunRailes_Volante_Scout()
    {
        RunGenerico_Volante_4Ruedas();
    }

    private void RunRailes_Volante_Camion()
    {
        RunGenerico_Volante_4Ruedas();
    }

    private void RunRailes_Volante_CamionJapo()
    {
        RunGenerico_Volante_6Ruedas();
    }

    private void RunRailes_Volante_Zodiac()
    {
    }

    private void RunRailes_Volante_LanchaMotora()
    {
        RunGenerico_Volante_4Ruedas();
    }

    /// <summary>
    /// Does nothing without a driver. With a non-zero desired speed it retargets to the computed
    /// steering position each tick; with none it returns to the centre at 0.5 unless already
    /// interpolating. Gaps larger than the step move one step per tick: step 0.1 from 0.5 toward
    /// 0.8 gives 0.6, 0.7, 0.8.
    /// </summary>
    private void RunGenerico_Volante_4Ruedas()
    {
        CBicho cBicho = ((m_pBicho.GetHabitaculo().GetpConductor() != null) ? m_pBicho.GetHabitaculo().GetpConductor().pBicho : null);
        if (cBicho == null)
        {
            return;
        }

        if (m_fGenericVelDeseada != 0f)
        {
            float posVolante = CalcTantoPorUnoAnimVolante();
            if (Math.Abs(posVolante - m_fUltimaPosVolante) > m_fAceleracionVolante)
            {
                m_fIncAnimVolante = ((posVolante > m_fUltimaPosVolante) ? m_fAceleracionVolante : (0f - m_fAceleracionVolante));
                m_fDestAnimVolante = posVolante;
                m_bInterpolaAnimVolante = true;
            }
            else
            {
                m_fUltimaPosVolante = posVolante;
            }
        }
        else if (!m_bInterpolaAnimVolante)
        {
            m_fDestAnimVolante = 0.5f;
            if (Math.Abs(m_fDestAnimVolante - m_fUltimaPosVolante) > m_fAceleracionVolante)
            {
                m_fIncAnimVolante = ((m_fDestAnimVolante > m_fUltimaPosVolante) ? m_fAceleracionVolante : (0f - m_fAceleracionVolante));
                m_bInterpolaAnimVolante = true;
            }
            else
            {
                m_fUltimaPosVolante = m_fDestAnimVolante;
            }
        }

        if (!m_bInterpolaAnimVolante)
        {
            return;
        }

        m_fUltimaPosVolante += m_fIncAnimVolante;
        // Overshooting the destination clamps to it and ends the interpolation, so the final
        // position lands exactly on the target.
        if (m_fIncAnimVolante > 0f && m_fUltimaPosVolante > m_fDestAnimVolante)
        {
            m_fUltimaPosVolante = m_fDestAnimVolante;
            m_bInterpolaAnimVolante = false;
        }
        else if (m_fIncAnimVolante < 0f && m_fUltimaPosVolante < m_fDestAnimVolante)
        {
            m_fUltimaPosVolante = m_fDestAnimVolante;
            m_bInterpolaAnimVolante = false;
        }
    }

    /// <summary>
    /// Identical to the 4-wheel steering logic.
    /// </summary>
    private void RunGenerico_Volante_6Ruedas()
    {
        CBicho cBicho = ((m_pBicho.GetHabitaculo().GetpConductor() != null) ? m_pBicho.GetHabitaculo().GetpConductor().pBicho : null);
        if (cBicho == null)
        {
            return;
        }

        if (m_fGenericVelDeseada != 0f)
        {
            float posVolante = CalcTantoPorUnoAnimVolante();
            if (Math.Abs(posVolante - m_fUltimaPosVolante) > m_fAceleracionVolante)
            {
                m_fIncAnimVolante = ((posVolante > m_fUltimaPosVolante) ? m_fAceleracionVolante : (0f - m_fAceleracionVolante));
                m_fDestAnimVolante = posVolante;
                m_bInterpolaAnimVolante = true;
            }
            else
            {
                m_fUltimaPosVolante = posVolante;
            }
        }
        else if (!m_bInterpolaAnimVolante)
        {
            m_fDestAnimVolante = 0.5f;
            if (Math.Abs(m_fDestAnimVolante - m_fUltimaPosVolante) > m_fAceleracionVolante)
            {
                m_fIncAnimVolante = ((m_fDestAnimVolante > m_fUltimaPosVolante) ? m_fAceleracionVolante : (0f - m_fAceleracionVolante));
                m_bInterpolaAnimVolante = true;
            }
            else
            {
                m_fUltimaPosVolante = m_fDestAnimVolante;
            }
        }

        if (!m_bInterpolaAnimVolante)
        {
            return;
        }

        m_fUltimaPosVolante += m_fIncAnimVolante;
        if (m_fIncAnimVolante > 0f && m_fUltimaPosVolante > m_fDestAnimVolante)
        {
            m_fUltimaPosVolante = m_fDestAnimVolante;
            m_bInterpolaAnimVolante = false;
        }
        else if (m_fIncAnimVolante < 0f && m_fUltimaPosVolante < m_fDestAnimVolante)
        {
            m_fUltimaPosVolante = m_fDestAnimVolante;
            m_bInterpolaAnimVolante = false;
        }
    }

    private void RunRailes_Extras()
    {
        switch (GetTipoVehiculo())
        {
            case TTipoVehiculo.TV_WILLIS:
            case TTipoVehiculo.TV_KUBEL:
            case TTipoVehiculo.TV_SCOUT:
            case TTipoVehiculo.TV_CAMION:
            case TTipoVehiculo.TV_CAMION_JAPO:
                break;
            case TTipoVehiculo.TV_LANCHA_MOTORA:
                RunRailes_Extras_LanchaMotora();
                break;
        }
    }

    private void RunLibre_Extras()
    {
        switch (GetTipoVehiculo())
        {
            case TTipoVehiculo.TV_WILLIS:
            case TTipoVehiculo.TV_KUBEL:
            case TTipoVehiculo.TV_SCOUT:
            case TTipoVehiculo.TV_CAMION:
            case TTipoVehiculo.TV_CAMION_JAPO:
                break;
            case TTipoVehiculo.TV_LANCHA_MOTORA:
                RunLibre_Extras_LanchaMotora();
                break;
        }
    }

    private void RunLibre_Extras_LanchaMotora()
    {
        RunGenerico_Extras_LanchaMotora();
    }

    private void RunRailes_Extras_LanchaMotora()
    {
        RunGenerico_Extras_LanchaMotora();
    }

    private void RunGenerico_Extras_LanchaMotora()
    {
    }

    /// <summary>
    /// For each passenger it applies the skid yaw, then poses the passenger in one of two ways.
    /// Seats with x below 1E+06 in the Willis, Kubel, Scout and Lancha types stay at the vehicle
    /// position and only lean. Every other seat gets a full local offset rotated by pitch, roll and
    /// heading. Passengers still entering are left alone in both ways.
    /// </summary>
    private void ActualizaPasajeros()
    {
        m_TPasajero_Iter.Set(m_pBicho.GetHabitaculo().GetListaPasajeros());
        for (; !m_TPasajero_Iter.IsAtEnd; m_TPasajero_Iter++)
        {
            TPasajero tPasajero = (TPasajero)m_TPasajero_Iter;
            if (m_enmEstadoDerrape != TEstadoDerrape.STD_SIN_DERRAPAR)
            {
                tPasajero.pBicho.GetAnimador().Anim_SetAnguloEjeGiroEnZHumano(TAngulo.MakeAnguloGrados(0f - m_fAnguloActualDerrape));
            }

            TVector3 position = tPasajero.pAsiento.vec3PosDentro;
            // Seat x values of 1E+06 or more skip the lean-only branch and are shifted back by
            // 1E+06 before the offset math, so the value both selects the branch and encodes the
            // real x.
            if (position.x < 1E+06f)
            {
                switch (m_enmTipoVehiculo)
                {
                    case TTipoVehiculo.TV_WILLIS:
                    case TTipoVehiculo.TV_KUBEL:
                    case TTipoVehiculo.TV_SCOUT:
                    case TTipoVehiculo.TV_LANCHA_MOTORA:
                        {
                            if (tPasajero.bEntrando)
                            {
                                break;
                            }

                            float fAlfa = m_fAlfaMamboleo + Base.DEG_2_RAD(m_fCurrAnguloLongitudinal + m_fAlfa + m_fAlfaDefecto);
                            // The lean is the bobbing offset in radians plus the converted tilt.
                            // Boats flip the sign of the acceleration roll term, matching the
                            // value AplicaParametros gives the vehicle.
                            float fBeta = ((!InvertirAnguloTransversal()) ? (m_fBetaMamboleo + Base.DEG_2_RAD(m_fCurrAnguloTransversal + m_fBeta + m_fBetaDefecto)) : (m_fBetaMamboleo + Base.DEG_2_RAD(0f - m_fCurrAnguloTransversal + m_fBeta + m_fBetaDefecto)));
                            tPasajero.pBicho.Anim_SetInclinacionHumanoEnVehiculo(fAlfa, fBeta);
                            // A passenger in another scene is teleported to the vehicle pose with
                            // its sector cleared; otherwise only the position and angle are
                            // copied.
                            if (tPasajero.pBicho.m_nEscenario != m_pBicho.m_nEscenario)
                            {
                                tPasajero.pBicho.Teleport(m_pBicho.GetpPos(), m_pBicho.GetAngulo(), (uint)m_pBicho.m_nEscenario, m_pBicho.GetSector(), bCheckeaFisica: true);
                                tPasajero.pBicho.SetSector(null);
                            }
                            else
                            {
                                tPasajero.pBicho.SetPos(m_pBicho.GetPos());
                                tPasajero.pBicho.SetAngulo(m_pBicho.GetAngulo());
                            }

                            continue;
                        }
                }
            }

            if (tPasajero.bEntrando)
            {
                continue;
            }

            float[][] afMatrix = new float[][] { new float[3], new float[3], new float[3] };
            if (position.x >= 1E+06f)
            {
                position.x -= 1E+06f;
            }

            // The seat position is lifted by the default chassis height before rotating; later,
            // only the chassis lift beyond that default is added.
            position.z += m_fAlturaChasisDefecto;
            TAngulo pPosAnguloEnHabitaculoIn = tPasajero.pAsiento.angAnguloEnHabitaculo;
            float fAnguloBicho = m_pBicho.GetAngulo().GetRadianes();
            float fA = Base.DEG_2_RAD(m_fCurrAnguloTransversal + m_fBeta + m_fBetaDefecto);
            math.sincos(Base.DEG_2_RAD(m_fCurrAnguloLongitudinal + m_fAlfa + m_fAlfaDefecto), out var s, out var c);
            float f = c;
            float f2 = 0f;
            float f3 = s;
            // Pitches the seat about the local y axis: x' = x cos - z sin and z' = x sin + z cos.
            float fX = position.x * c - position.z * s;
            float fY = position.y;
            float fZ = position.x * s + position.z * c;
            // Rolls the pitched point about the pitched longitudinal axis (cos pitch, 0, sin
            // pitch) by the negated roll, using the matrix CalcMatrixGiroEjeArb fills.
            math.sincos(0f - fA, out s, out c);
            CalcMatrixGiroEjeArb(afMatrix, c, s, f, f2, f3);
            float fGiradoX = fX * afMatrix[0][0] + fY * afMatrix[0][1] + fZ * afMatrix[0][2];
            float fGiradoY = fX * afMatrix[1][0] + fY * afMatrix[1][1] + fZ * afMatrix[1][2];
            float fGiradoZ = fX * afMatrix[2][0] + fY * afMatrix[2][1] + fZ * afMatrix[2][2];
            // The final heading rotation in the ground plane turns the tilted seat offset into a
            // world-aligned offset from the vehicle's position.
            math.sincos(fAnguloBicho, out s, out c);
            TVector3 offsetLocal = TVector3.Zero;
            offsetLocal.x = fGiradoX * c - fGiradoY * s;
            offsetLocal.y = fGiradoX * s + fGiradoY * c;
            offsetLocal.z = fGiradoZ + m_fCurrAlturaChasis - m_fAlturaChasisDefecto;
            tPasajero.pBicho.GetAbiInstance().SetLocalOffset(offsetLocal);
            TAngulo pOut = new TAngulo();
            // The passenger's facing is the seat angle plus the vehicle angle. Its mask list is
            // overridden with the vehicle's, so both share visibility masking.
            pOut.SetSuma(pPosAnguloEnHabitaculoIn, m_pBicho.GetAngulo());
            tPasajero.pBicho.SetPos(m_pBicho.GetPos());
            tPasajero.pBicho.SetAngulo(pOut);
            tPasajero.pBicho.Anim_SetInclinacionHumano(Base.DEG_2_RAD(m_fCurrAnguloLongitudinal + m_fAlfa + m_fAlfaDefecto));
            tPasajero.pBicho.GetAbiInstance().SetMaskListOverride(m_pBicho.GetAbiInstance());
        }

        m_TPasajero_Iter.End();
    }

    /// <summary>
    /// The broken truck has no case, so nothing is pushed to its animator.
    /// </summary>
    private void AplicaParametros()
    {
        switch (GetTipoVehiculo())
        {
            case TTipoVehiculo.TV_CAMION:
                AplicaParametros_Camion();
                break;
            case TTipoVehiculo.TV_CAMION_JAPO:
                AplicaParametros_CamionJapo();
                break;
            case TTipoVehiculo.TV_WILLIS:
                AplicaParametros_Willis();
                break;
            case TTipoVehiculo.TV_KUBEL:
                AplicaParametros_Kubel();
                break;
            case TTipoVehiculo.TV_SCOUT:
                AplicaParametros_Scout();
                break;
            case TTipoVehiculo.TV_ZODIAC:
                AplicaParametros_Zodiac();
                break;
            case TTipoVehiculo.TV_LANCHA_MOTORA:
                AplicaParametros_LanchaMotora();
                break;
        }
    }

    private void AplicaParametros_Willis()
    {
        AplicaParametros_Generico_4Ruedas();
    }

    private void AplicaParametros_Kubel()
    {
        AplicaParametros_Generico_4Ruedas();
    }

    private void AplicaParametros_Scout()
    {
        AplicaParametros_Generico_4Ruedas();
    }

    private void AplicaParametros_Zodiac()
    {
        AplicaParametros_Generico_Agua();
    }

    private void AplicaParametros_LanchaMotora()
    {
        AplicaParametros_Generico_Agua();
    }

    private void AplicaParametros_Camion()
    {
        AplicaParametros_Generico_4Ruedas();
    }

    private void AplicaParametros_CamionJapo()
    {
        AplicaParametros_Generico_6Ruedas();
    }

    /// <summary>
    /// Pushes the tick's results: the driver frame from the steering position, the lateral steer,
    /// the per-wheel spin, and the suspension tilt as acceleration plus terrain plus default. It
    /// also sets the chassis lift and each wheel's ground height.
    /// </summary>
    private void AplicaParametros_Generico_4Ruedas()
    {
        TAngulo t_Alfa = default(TAngulo);
        TAngulo t_Beta = default(TAngulo);
        CBicho cBicho = ((m_pBicho.GetHabitaculo().GetpConductor() != null) ? m_pBicho.GetHabitaculo().GetpConductor().pBicho : null);
        if (cBicho != null)
        {
            cBicho.Anim_SetFrameAbsolutoNormalizado(m_fUltimaPosVolante);
        }

        t_Alfa.SetGrados(m_fGiroRuedas);
        m_pBicho.Anim_SetGiraRuedasLateral(t_Alfa);
        m_pBicho.Anim_SetGiraRuedasAvance(m_angUltimoAvRuedasFR, m_angUltimoAvRuedasFL, m_angUltimoAvRuedasRR, m_angUltimoAvRuedasRL);
        t_Alfa.SetGrados(m_fCurrAnguloLongitudinal + m_fAlfa + m_fAlfaDefecto);
        if (!InvertirAnguloTransversal())
        {
            t_Beta.SetGrados(m_fCurrAnguloTransversal + m_fBeta + m_fBetaDefecto);
        }
        else
        {
            t_Beta.SetGrados(0f - m_fCurrAnguloTransversal + m_fBeta + m_fBetaDefecto);
        }

        m_pBicho.Anim_SetGiraSuspension(t_Alfa, t_Beta);
        m_pBicho.Anim_SetElevaSuspension(m_fCurrAlturaChasis);
        m_pBicho.Anim_SetElevaRuedas(bElevaRuedaFR: true, bElevaRuedaFL: true, bElevaRuedaRR: true, bElevaRuedaRL: true, m_fZFR, m_fZFL, m_fZRR, m_fZRL);
    }

    private void AplicaParametros_Generico_6Ruedas()
    {
        TAngulo t_Alfa = default(TAngulo);
        TAngulo t_Beta = default(TAngulo);
        CBicho cBicho = ((m_pBicho.GetHabitaculo().GetpConductor() != null) ? m_pBicho.GetHabitaculo().GetpConductor().pBicho : null);
        if (cBicho != null)
        {
            cBicho.Anim_SetFrameAbsolutoNormalizado(m_fUltimaPosVolante);
        }

        t_Alfa.SetGrados(m_fGiroRuedas);
        m_pBicho.Anim_SetGiraRuedasLateral(t_Alfa);
        m_pBicho.Anim_SetGiraRuedasAvance(m_angUltimoAvRuedas);
        t_Alfa.SetGrados(m_fCurrAnguloLongitudinal + m_fAlfa + m_fAlfaDefecto);
        if (!InvertirAnguloTransversal())
        {
            t_Beta.SetGrados(m_fCurrAnguloTransversal + m_fBeta + m_fBetaDefecto);
        }
        else
        {
            t_Beta.SetGrados(0f - m_fCurrAnguloTransversal + m_fBeta + m_fBetaDefecto);
        }

        m_pBicho.Anim_SetGiraSuspension(t_Alfa, t_Beta);
        m_pBicho.Anim_SetElevaSuspension(m_fCurrAlturaChasis);
        for (uint i = 0u; i < 6; i++)
        {
            m_pBicho.Anim_SetSuspensionRueda(i, m_fZRuedasGrupoDe6[i]);
        }
    }

    /// <summary>
    /// Does nothing while exploding, leaving the animator to the explosion sequence. Otherwise it
    /// adds the bobbing pitch and roll in radians to the converted tilt, and the bobbing height to
    /// the chassis lift.
    /// </summary>
    private void AplicaParametros_Generico_Agua()
    {
        TAngulo t_Alfa = default(TAngulo);
        TAngulo t_Beta = default(TAngulo);
        if (m_bExplosionando)
        {
            return;
        }

        CBicho cBicho = ((m_pBicho.GetHabitaculo().GetpConductor() != null) ? m_pBicho.GetHabitaculo().GetpConductor().pBicho : null);
        if (cBicho != null)
        {
            cBicho.Anim_SetFrameAbsolutoNormalizado(m_fUltimaPosVolante);
        }

        t_Alfa.SetRadianes(m_fAlfaMamboleo + Base.DEG_2_RAD(m_fCurrAnguloLongitudinal + m_fAlfa + m_fAlfaDefecto));
        if (!InvertirAnguloTransversal())
        {
            t_Beta.SetRadianes(m_fBetaMamboleo + Base.DEG_2_RAD(m_fCurrAnguloTransversal + m_fBeta + m_fBetaDefecto));
        }
        else
        {
            t_Beta.SetRadianes(m_fBetaMamboleo + Base.DEG_2_RAD(0f - m_fCurrAnguloTransversal + m_fBeta + m_fBetaDefecto));
        }

        m_pBicho.Anim_SetGiraSuspension(t_Alfa, t_Beta);
        m_pBicho.Anim_SetElevaSuspension(m_fCurrAlturaChasis + m_fAlturaChasisMamboleo);
    }

    private void ReadVars()
    {
        switch (GetTipoVehiculo())
        {
            case TTipoVehiculo.TV_CAMION:
                ReadVars_Camion();
                break;
            case TTipoVehiculo.TV_CAMION_JAPO:
                ReadVars_CamionJapo();
                break;
            case TTipoVehiculo.TV_WILLIS:
                ReadVars_Willis();
                break;
            case TTipoVehiculo.TV_KUBEL:
                ReadVars_Kubel();
                break;
            case TTipoVehiculo.TV_SCOUT:
                ReadVars_Scout();
                break;
            case TTipoVehiculo.TV_ZODIAC:
                ReadVars_Zodiac();
                break;
            case TTipoVehiculo.TV_LANCHA_MOTORA:
                ReadVars_LanchaMotora();
                break;
        }
    }

    private void ReadVars_Camion()
    {
    }

    private void ReadVars_CamionJapo()
    {
    }

    private void ReadVars_Willis()
    {
    }

    private void ReadVars_Kubel()
    {
    }

    private void ReadVars_Scout()
    {
    }

    private void ReadVars_Zodiac()
    {
    }

    private void ReadVars_LanchaMotora()
    {
    }

    /// <summary>
    /// Fills the 3x3 matrix from the cosine and sine of the rotation angle and the axis components.
    /// ActualizaPasajeros passes uy = 0, and no uy term appears in any entry.
    /// </summary>
    private void CalcMatrixGiroEjeArb(float[][] fMatrix, float cosa, float sina, float ux, float uy, float uz)
    {
        float unoMenosCos = 1f - cosa;
        fMatrix[0][0] = unoMenosCos * ux * ux + cosa;
        fMatrix[0][1] = 0f - uz * sina;
        fMatrix[0][2] = uz * uz * unoMenosCos;
        fMatrix[1][0] = uz * sina;
        fMatrix[1][1] = cosa;
        fMatrix[1][2] = (0f - ux) * sina;
        fMatrix[2][0] = uz * ux * unoMenosCos;
        fMatrix[2][1] = ux * sina;
        fMatrix[2][2] = unoMenosCos * uz * uz + cosa;
    }

    /// <summary>
    /// Depends on enum order: VEL_TURBO and every later value count as fast.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private bool EsVelRapida()
    {
        return m_TipoVel >= TTipoVelVeh.VEL_TURBO;
    }

    /// <summary>
    /// Returns 0 only when every joint of the type's set was found. The &amp;&amp; chain stops at
    /// the first failed lookup, leaving later offsets unread. Boats and the broken truck need no
    /// joints and always succeed; a type with no case returns 1.
    /// </summary>
    private int LeePosRuedas()
    {
        int result = 1;
        switch (GetTipoVehiculo())
        {
            case TTipoVehiculo.TV_WILLIS:
            case TTipoVehiculo.TV_KUBEL:
            case TTipoVehiculo.TV_SCOUT:
                if (m_pBicho.GetAnimador().FindOffsetJoints(1, paRuedasWillis[0], ref m_vec3RuedaFL) == 0 && m_pBicho.GetAnimador().FindOffsetJoints(1, paRuedasWillis[1], ref m_vec3RuedaRL) == 0 && m_pBicho.GetAnimador().FindOffsetJoints(1, paRuedasWillis[2], ref m_vec3RuedaFR) == 0 && m_pBicho.GetAnimador().FindOffsetJoints(1, paRuedasWillis[3], ref m_vec3RuedaRR) == 0)
                {
                    result = 0;
                }

                break;
            case TTipoVehiculo.TV_CAMION:
                if (m_pBicho.GetAnimador().FindOffsetJoints(1, paRuedasCamion[0], ref m_vec3RuedaFL) == 0 && m_pBicho.GetAnimador().FindOffsetJoints(1, paRuedasCamion[1], ref m_vec3RuedaRL) == 0 && m_pBicho.GetAnimador().FindOffsetJoints(1, paRuedasCamion[2], ref m_vec3RuedaFR) == 0 && m_pBicho.GetAnimador().FindOffsetJoints(1, paRuedasCamion[3], ref m_vec3RuedaRR) == 0)
                {
                    result = 0;
                }

                break;
            case TTipoVehiculo.TV_CAMION_JAPO:
                if (m_pBicho.GetAnimador().FindOffsetJoints(1, paRuedasCamionJapo[0], ref m_vec3RuedasGrupoDe6[0]) == 0 && m_pBicho.GetAnimador().FindOffsetJoints(1, paRuedasCamionJapo[1], ref m_vec3RuedasGrupoDe6[1]) == 0 && m_pBicho.GetAnimador().FindOffsetJoints(1, paRuedasCamionJapo[2], ref m_vec3RuedasGrupoDe6[2]) == 0 && m_pBicho.GetAnimador().FindOffsetJoints(1, paRuedasCamionJapo[3], ref m_vec3RuedasGrupoDe6[3]) == 0 && m_pBicho.GetAnimador().FindOffsetJoints(1, paRuedasCamionJapo[4], ref m_vec3RuedasGrupoDe6[4]) == 0 && m_pBicho.GetAnimador().FindOffsetJoints(1, paRuedasCamionJapo[5], ref m_vec3RuedasGrupoDe6[5]) == 0)
                {
                    result = 0;
                }

                break;
            case TTipoVehiculo.TV_CAMION_ROTO:
                result = 0;
                break;
            case TTipoVehiculo.TV_ZODIAC:
            case TTipoVehiculo.TV_LANCHA_MOTORA:
                result = 0;
                break;
        }

        return result;
    }

    /// <summary>
    /// For each wheel, samples the ground half a radius in front of and behind the wheel centre
    /// along local x and averages the two. The x and y outputs are the local offset plus the
    /// vehicle's position, without rotation. For example, with radius 0.6 and samples of 1.0 and
    /// 1.4, z is 1.2.
    /// </summary>
    private void CalculaPosDefRuedasWillis(out TVector3 pRL, out TVector3 pFL, out TVector3 pFR, out TVector3 pRR)
    {
        float altura = 0f;
        float pPosX = 0f;
        float pPosY = 0f;
        float medioRadio = 0f;
        TVector2 pPos = default(TVector2);
        pPosX = m_pBicho.GetPos().x;
        pPosY = m_pBicho.GetPos().y;
        medioRadio = m_fRadioRuedas / 2f;
        pPos = new TVector2(m_vec3RuedaRL.x - medioRadio, m_vec3RuedaRL.y);
        altura = CalcAlturaDePuntoLocal(pPos);
        pPos = new TVector2(m_vec3RuedaRL.x + medioRadio, m_vec3RuedaRL.y);
        altura += CalcAlturaDePuntoLocal(pPos);
        pRL = new TVector3(m_vec3RuedaRL.x + pPosX, m_vec3RuedaRL.y + pPosY, altura / 2f);
        pPos = new TVector2(m_vec3RuedaFL.x - medioRadio, m_vec3RuedaFL.y);
        altura = CalcAlturaDePuntoLocal(pPos);
        pPos = new TVector2(m_vec3RuedaFL.x + medioRadio, m_vec3RuedaFL.y);
        altura += CalcAlturaDePuntoLocal(pPos);
        pFL = new TVector3(m_vec3RuedaFL.x + pPosX, m_vec3RuedaFL.y + pPosY, altura / 2f);
        pPos = new TVector2(m_vec3RuedaRR.x - medioRadio, m_vec3RuedaRR.y);
        altura = CalcAlturaDePuntoLocal(pPos);
        pPos = new TVector2(m_vec3RuedaRR.x + medioRadio, m_vec3RuedaRR.y);
        altura += CalcAlturaDePuntoLocal(pPos);
        pRR = new TVector3(m_vec3RuedaRR.x + pPosX, m_vec3RuedaRR.y + pPosY, altura / 2f);
        pPos = new TVector2(m_vec3RuedaFR.x - medioRadio, m_vec3RuedaFR.y);
        altura = CalcAlturaDePuntoLocal(pPos);
        pPos = new TVector2(m_vec3RuedaFR.x + medioRadio, m_vec3RuedaFR.y);
        altura += CalcAlturaDePuntoLocal(pPos);
        pFR = new TVector3(m_vec3RuedaFR.x + pPosX, m_vec3RuedaFR.y + pPosY, altura / 2f);
    }

    /// <summary>
    /// The same two-sample average per wheel for all six truck wheels, written into the caller's
    /// array in joint order.
    /// </summary>
    private void CalculaPosDefRuedasCamionJapo(TVector3[] pARuedas)
    {
        float altura = 0f;
        float pPosX = m_pBicho.GetPos().x;
        float pPosY = m_pBicho.GetPos().y;
        float medioRadio = m_fRadioRuedas / 2f;
        for (uint i = 0u; i < 6; i++)
        {
            TVector2 pPos = new TVector2(m_vec3RuedasGrupoDe6[i].x - medioRadio, m_vec3RuedasGrupoDe6[i].y);
            altura = CalcAlturaDePuntoLocal(pPos);
            pPos = new TVector2(m_vec3RuedasGrupoDe6[i].x + medioRadio, m_vec3RuedasGrupoDe6[i].y);
            altura += CalcAlturaDePuntoLocal(pPos);
            pARuedas[i].x = m_vec3RuedasGrupoDe6[i].x + pPosX;
            pARuedas[i].y = m_vec3RuedasGrupoDe6[i].y + pPosY;
            pARuedas[i].z = altura / 2f;
        }
    }

    /// <summary>
    /// Only the two active bobbing states advance phases; SIN_HACER_NADA does nothing.
    /// </summary>
    private void Run_Quieto()
    {
        switch (m_EstadoQuieto)
        {
            case TEstadoQuieto.ST_QUIETO_MAMBOLEO:
                Run_Mamboleo();
                break;
            case TEstadoQuieto.ST_QUIETO_TRANSICION:
                Run_MamboleoTransicion();
                break;
        }
    }

    /// <summary>
    /// Advances each phase by its per-tick speed in the direction of its Inc flag. The offsets come
    /// from the sine of each phase, so a steady advance produces an oscillation.
    /// </summary>
    private void Run_Mamboleo()
    {
        if (m_bIncAlfaFuncionMamboleo)
        {
            m_aAlfaFuncionMamboleo.SetSuma(m_aAlfaFuncionMamboleo, m_aVelAlfaMamboleo);
        }
        else
        {
            m_aAlfaFuncionMamboleo.SetResta(m_aAlfaFuncionMamboleo, m_aVelAlfaMamboleo);
        }

        if (m_bIncBetaFuncionMamboleo)
        {
            m_aBetaFuncionMamboleo.SetSuma(m_aBetaFuncionMamboleo, m_aVelBetaMamboleo);
        }
        else
        {
            m_aBetaFuncionMamboleo.SetResta(m_aBetaFuncionMamboleo, m_aVelBetaMamboleo);
        }

        if (m_bIncAlturaFuncionMamboleo)
        {
            m_aAlturaFuncionMamboleo.SetSuma(m_aAlturaFuncionMamboleo, m_aVelVerticalMamboleo);
        }
        else
        {
            m_aAlturaFuncionMamboleo.SetResta(m_aAlturaFuncionMamboleo, m_aVelVerticalMamboleo);
        }
    }

    /// <summary>
    /// Each unlocked channel keeps advancing until its phase crosses to the sign chosen by
    /// FinalizaMamboleo, and then it freezes. When all three have frozen, the state returns to
    /// idle, and from the next tick the offsets drop to zero.
    /// </summary>
    private void Run_MamboleoTransicion()
    {
        if (!m_bBloqueoAlfaTransicion)
        {
            if (m_bIncAlfaFuncionMamboleo)
            {
                m_aAlfaFuncionMamboleo.SetSuma(m_aAlfaFuncionMamboleo, m_aVelAlfaMamboleo);
            }
            else
            {
                m_aAlfaFuncionMamboleo.SetResta(m_aAlfaFuncionMamboleo, m_aVelAlfaMamboleo);
            }

            if (m_bDecrementarAlfaTransicion)
            {
                if (m_aAlfaFuncionMamboleo.EsNegativo())
                {
                    m_bBloqueoAlfaTransicion = true;
                }
            }
            else if (m_aAlfaFuncionMamboleo.EsPositivo())
            {
                m_bBloqueoAlfaTransicion = true;
            }
        }

        if (!m_bBloqueoBetaTransicion)
        {
            if (m_bIncBetaFuncionMamboleo)
            {
                m_aBetaFuncionMamboleo.SetSuma(m_aBetaFuncionMamboleo, m_aVelBetaMamboleo);
            }
            else
            {
                m_aBetaFuncionMamboleo.SetResta(m_aBetaFuncionMamboleo, m_aVelBetaMamboleo);
            }

            if (m_bDecrementarBetaTransicion)
            {
                if (m_aBetaFuncionMamboleo.EsNegativo())
                {
                    m_bBloqueoBetaTransicion = true;
                }
            }
            else if (m_aBetaFuncionMamboleo.EsPositivo())
            {
                m_bBloqueoBetaTransicion = true;
            }
        }

        if (!m_bBloqueoAlturaTransicion)
        {
            if (m_bIncAlturaFuncionMamboleo)
            {
                m_aAlturaFuncionMamboleo.SetSuma(m_aAlturaFuncionMamboleo, m_aVelVerticalMamboleo);
            }
            else
            {
                m_aAlturaFuncionMamboleo.SetResta(m_aAlturaFuncionMamboleo, m_aVelVerticalMamboleo);
            }

            if (m_bDecrementarAlturaTransicion)
            {
                if (m_aAlturaFuncionMamboleo.EsNegativo())
                {
                    m_bBloqueoAlturaTransicion = true;
                }
            }
            else if (m_aAlturaFuncionMamboleo.EsPositivo())
            {
                m_bBloqueoAlturaTransicion = true;
            }
        }

        if (m_bBloqueoAlfaTransicion && m_bBloqueoBetaTransicion && m_bBloqueoAlturaTransicion)
        {
            m_EstadoQuieto = TEstadoQuieto.ST_QUIETO_SIN_HACER_NADA;
        }
    }

    /// <summary>
    /// Converts phases into offsets. Pitch is atan(amplitude * sin(phase) / length), and roll is
    /// the same with its own values. With the Zodiac defaults at phase 90 degrees, the pitch is
    /// atan(3.05 / 134), about 0.0228 rad, and the height is 2.28.
    /// </summary>
    private void CalculaVerdaderosParamsMamboleo(out float pfAlfa, out float pfBeta, out float pfAltura)
    {
        pfAlfa = 0f;
        pfBeta = 0f;
        pfAltura = 0f;
        if (m_EstadoQuieto != TEstadoQuieto.ST_QUIETO_SIN_HACER_NADA)
        {
            float y = m_fAlturaMaximaMamboleoLongitudinal * math.sin(m_aAlfaFuncionMamboleo.GetRadianes());
            pfAlfa = math.atan(y / m_fLongMamboleoAlfa);
            y = m_fAlturaMaximaMamboleoTransversal * math.sin(m_aBetaFuncionMamboleo.GetRadianes());
            pfBeta = math.atan(y / m_fLongMamboleoBeta);
            pfAltura = m_fAlturaMaximaPlataformaMamboleo * math.sin(m_aAlturaFuncionMamboleo.GetRadianes());
        }
    }

    /// <summary>
    /// Ignores repeats of the current state. A change goes into the ring slot at m_uActual, which
    /// wraps from 9 back to 0. Leaving DERRAPANDO clears STX_DERRAPANDO on the state manager, so
    /// the manager must be non-null before any state change.
    /// </summary>
    private void PonEstadoDerrape(TEstadoDerrape Estado)
    {
        if (Estado != m_enmEstadoDerrape)
        {
            m_enmEstadoDerrape = Estado;
            m_aEstados[m_uActual] = m_enmEstadoDerrape;
            m_uActual = ((m_uActual >= 9) ? 0u : (m_uActual + 1));
            m_uNumEstadosRellenados++;
            m_uNumCambiosDeEstado++;
            if (m_uNumEstadosRellenados > 10)
            {
                m_uNumEstadosRellenados = 10u;
            }

            if (m_enmEstadoDerrape != TEstadoDerrape.STD_DERRAPANDO && m_pGestorEstados.EstaActivado(TEstadoExtra.STX_DERRAPANDO))
            {
                m_pGestorEstados.ClearEstadoExtra(TEstadoExtra.STX_DERRAPANDO);
            }
        }
    }

    /// <summary>
    /// Does nothing unless initialised and DERRAPE was enabled in the config.
    /// </summary>
    private void Run_Derrape()
    {
        if (!IsOk() || !m_bHazDerrape)
        {
            return;
        }

        switch (m_enmEstadoDerrape)
        {
            case TEstadoDerrape.STD_SIN_DERRAPAR:
                Run_Derrape_STD_SIN_DERRAPAR();
                break;
            case TEstadoDerrape.STD_DERRAPANDO:
                Run_Derrape_STD_DERRAPANDO();
                break;
            case TEstadoDerrape.STD_ESPERANDO_CORREGIR_ANGULO:
                Run_Derrape_STD_ESPERANDO_CORREGIR_ANGULO();
                break;
            case TEstadoDerrape.STD_INESTABILIDAD:
                Run_Derrape_STD_INESTABILIDAD();
                break;
        }
    }

    /// <summary>
    /// A qualifying tick means moving, wanting forward, turning and exactly VEL_TURBO. Each
    /// qualifying tick raises the counter and any other tick lowers it, so brief gaps only slow the
    /// build-up. At the threshold the skid starts in the turn's direction, with a non-positive
    /// angular speed counting as a left turn.
    /// </summary>
    private void Run_Derrape_STD_SIN_DERRAPAR()
    {
        bool girando = false;
        bool giroIzquierda = false;
        bool avanzando = false;
        bool esTurbo = false;
        float pasoAngulo = 0.15f * m_fGenericVel;
        bool enMovimiento = !(m_fGenericVel == 0f);
        girando = !m_angGenericVelAng.EsZero();
        if (enMovimiento)
        {
            avanzando = m_fGenericVelDeseada > 0f;
        }

        if (girando)
        {
            giroIzquierda = !m_angGenericVelAng.EsPositivo();
        }

        esTurbo = m_TipoVel == TTipoVelVeh.VEL_TURBO;
        if (enMovimiento && avanzando && girando && esTurbo)
        {
            if (++m_uCounterDerrape >= m_uUmbralTicksPrederrape)
            {
                PonEstadoDerrape(TEstadoDerrape.STD_DERRAPANDO);
                m_bDerrapeALaIzquierda = giroIzquierda;
                // The counter is reused as the grace counter for DERRAPANDO, filled to
                // TICKS_ESPERA_PARO_DERRAPE, with the Init copy serving as its refill ceiling.
                m_uCounterDerrape = m_uNumTicksAEsperarParaPararDerrape;
                m_uInitCounterDerrape = m_uNumTicksAEsperarParaPararDerrape;
                // The first yaw step is 0.15 * speed * VEL_DERRAPE. For example, speed 10 with
                // VEL_DERRAPE 2 gives 3 degrees, stored as -3 for a left skid, and the animator
                // receives the negation.
                m_fAnguloActualDerrape = (m_bDerrapeALaIzquierda ? (-pasoAngulo * m_fVelGiroDerrape) : (pasoAngulo * m_fVelGiroDerrape));
                if (m_bDerrapeALaIzquierda)
                {
                    m_pBicho.GetAnimador().Anim_SetEjeGiroEnZ(m_v3EjeGiroIzquierda);
                    m_pBicho.GetAnimador().Anim_SetAnguloEjeGiroEnZ(TAngulo.MakeAnguloGrados(0f - m_fAnguloActualDerrape));
                    PonEjeGiroEnZ_Pasajeros(m_v3EjeGiroIzquierda);
                }
                else
                {
                    m_pBicho.GetAnimador().Anim_SetEjeGiroEnZ(m_v3EjeGiroDerecha);
                    m_pBicho.GetAnimador().Anim_SetAnguloEjeGiroEnZ(TAngulo.MakeAnguloGrados(0f - m_fAnguloActualDerrape));
                    PonEjeGiroEnZ_Pasajeros(m_v3EjeGiroDerecha);
                }
            }
        }
        else if (m_uCounterDerrape > 0)
        {
            m_uCounterDerrape--;
        }
    }

    /// <summary>
    /// Grows the yaw by one step each tick, up to MAX_ANGULO_DERRAPE, and sets STX_DERRAPANDO while
    /// the yaw is within 0.5 degrees of that maximum. While the skid conditions hold, the grace
    /// counter refills and the direction follows the turn. When they lapse, the counter drains
    /// before a recovery state is chosen.
    /// </summary>
    private void Run_Derrape_STD_DERRAPANDO()
    {
        bool girando = false;
        bool enMovimiento = false;
        bool giroIzquierda = false;
        bool avanzando = false;
        bool esTurbo = false;
        float pasoAngulo = 0.15f * m_fGenericVel;
        enMovimiento = !(m_fGenericVel == 0f);
        girando = !m_angGenericVelAng.EsZero();
        if (enMovimiento)
        {
            avanzando = m_fGenericVelDeseada > 0f;
        }

        if (girando)
        {
            giroIzquierda = !m_angGenericVelAng.EsPositivo();
        }

        esTurbo = m_TipoVel == TTipoVelVeh.VEL_TURBO;
        m_fAnguloActualDerrape += (m_bDerrapeALaIzquierda ? (-pasoAngulo * m_fVelGiroDerrape) : (pasoAngulo * m_fVelGiroDerrape));
        if (Math.Abs(m_fAnguloActualDerrape) > m_fMaxAnguloGiroDerrape)
        {
            m_fAnguloActualDerrape = (m_bDerrapeALaIzquierda ? (0f - m_fMaxAnguloGiroDerrape) : m_fMaxAnguloGiroDerrape);
        }

        if (m_fMaxAnguloGiroDerrape - Math.Abs(m_fAnguloActualDerrape) <= 0.5f)
        {
            if (!m_pGestorEstados.EstaActivado(TEstadoExtra.STX_DERRAPANDO))
            {
                m_pGestorEstados.SetEstadoExtra(TEstadoExtra.STX_DERRAPANDO);
            }
        }
        else if (m_pGestorEstados.EstaActivado(TEstadoExtra.STX_DERRAPANDO))
        {
            m_pGestorEstados.ClearEstadoExtra(TEstadoExtra.STX_DERRAPANDO);
        }

        m_pBicho.GetAnimador().Anim_SetAnguloEjeGiroEnZ(TAngulo.MakeAnguloGrados(0f - m_fAnguloActualDerrape));
        if (!(enMovimiento && avanzando && girando && esTurbo))
        {
            // Post-decrement: the method returns while the counter was still positive. With a
            // counter of 5 the state changes on the sixth consecutive failing tick. The final
            // check also decrements 0, which wraps the counter to uint.MaxValue; the recovery
            // states set it to 0 again when the skid ends.
            if (m_uCounterDerrape-- > 0)
            {
                return;
            }

            // Only fast forward motion without turning becomes INESTABILIDAD; every other lapse
            // becomes ESPERANDO_CORREGIR_ANGULO.
            if (!enMovimiento || !avanzando)
            {
                PonEstadoDerrape(TEstadoDerrape.STD_ESPERANDO_CORREGIR_ANGULO);
            }
            else if (!girando)
            {
                if (!esTurbo)
                {
                    PonEstadoDerrape(TEstadoDerrape.STD_ESPERANDO_CORREGIR_ANGULO);
                }
                else
                {
                    PonEstadoDerrape(TEstadoDerrape.STD_INESTABILIDAD);
                }
            }
            else
            {
                PonEstadoDerrape(TEstadoDerrape.STD_ESPERANDO_CORREGIR_ANGULO);
            }
        }
        else
        {
            if (m_uCounterDerrape < m_uInitCounterDerrape)
            {
                m_uCounterDerrape++;
            }

            // When the turn reverses mid-skid, the direction flips and one step is added toward
            // the new side, moving the yaw back through zero.
            if (m_bDerrapeALaIzquierda != giroIzquierda)
            {
                m_bDerrapeALaIzquierda = giroIzquierda;
                m_fAnguloActualDerrape += (m_bDerrapeALaIzquierda ? (-pasoAngulo * m_fVelGiroDerrape) : (pasoAngulo * m_fVelGiroDerrape));
            }
        }
    }

    /// <summary>
    /// While moving, it steps the yaw toward zero by 0.15 * speed * FACTOR_..._VEL_NORMAL *
    /// VEL_DERRAPE per tick, and freezes it when stopped. A sign flip, or a magnitude below 0.5,
    /// ends the skid and removes the axes. For example, yaw 3, speed 10, factor 1 and VEL_DERRAPE 2
    /// give a step of 3, reaching 0 and ending. A negative speed reverses the step.
    /// </summary>
    private void Run_Derrape_STD_ESPERANDO_CORREGIR_ANGULO()
    {
        bool anguloPositivo = false;
        bool nuevoAnguloPositivo = false;
        float nuevoAngulo = 0f;
        float pasoAngulo = 0.15f * m_fGenericVel;
        bool enMovimiento = !(m_fGenericVel == 0f);
        if (enMovimiento)
        {
            anguloPositivo = m_fAnguloActualDerrape > 0f;
            nuevoAngulo = m_fAnguloActualDerrape;
            nuevoAngulo = ((!anguloPositivo) ? (nuevoAngulo + pasoAngulo * m_fFactorRelacionAvanceCorrecionAlfaAVelNormal * m_fVelGiroDerrape) : (nuevoAngulo + pasoAngulo * m_fFactorRelacionAvanceCorrecionAlfaAVelNormal * -m_fVelGiroDerrape));
            nuevoAnguloPositivo = nuevoAngulo > 0f;
            if (anguloPositivo != nuevoAnguloPositivo || Math.Abs(nuevoAngulo) < 0.5f)
            {
                PonEstadoDerrape(TEstadoDerrape.STD_SIN_DERRAPAR);
                m_fAnguloActualDerrape = 0f;
                m_pBicho.GetAnimador().Anim_QuitaEjeGiroEnZ();
                QuitaEjeGiroEnZ_Pasajeros();
                m_uCounterDerrape = 0u;
            }
            else
            {
                m_fAnguloActualDerrape = nuevoAngulo;
                m_pBicho.GetAnimador().Anim_SetAnguloEjeGiroEnZ(TAngulo.MakeAnguloGrados(0f - m_fAnguloActualDerrape));
            }
        }
    }

    /// <summary>
    /// Runs the same recovery as ESPERANDO_CORREGIR_ANGULO; in this class the two states differ
    /// only in the value recorded in the skid history.
    /// </summary>
    private void Run_Derrape_STD_INESTABILIDAD()
    {
        bool anguloPositivo = false;
        bool nuevoAnguloPositivo = false;
        float nuevoAngulo = 0f;
        float pasoAngulo = 0.15f * m_fGenericVel;
        bool enMovimiento = !(m_fGenericVel == 0f);
        if (enMovimiento)
        {
            anguloPositivo = m_fAnguloActualDerrape > 0f;
            nuevoAngulo = m_fAnguloActualDerrape;
            nuevoAngulo = ((!anguloPositivo) ? (nuevoAngulo + pasoAngulo * m_fFactorRelacionAvanceCorrecionAlfaAVelNormal * m_fVelGiroDerrape) : (nuevoAngulo + pasoAngulo * m_fFactorRelacionAvanceCorrecionAlfaAVelNormal * -m_fVelGiroDerrape));
            nuevoAnguloPositivo = nuevoAngulo > 0f;
            if (anguloPositivo != nuevoAnguloPositivo || Math.Abs(nuevoAngulo) < 0.5f)
            {
                PonEstadoDerrape(TEstadoDerrape.STD_SIN_DERRAPAR);
                m_fAnguloActualDerrape = 0f;
                m_pBicho.GetAnimador().Anim_QuitaEjeGiroEnZ();
                QuitaEjeGiroEnZ_Pasajeros();
                m_uCounterDerrape = 0u;
            }
            else
            {
                m_fAnguloActualDerrape = nuevoAngulo;
                m_pBicho.GetAnimador().Anim_SetAnguloEjeGiroEnZ(TAngulo.MakeAnguloGrados(0f - m_fAnguloActualDerrape));
            }
        }
    }

    /// <summary>
    /// Removes the skid yaw axis from every passenger animator, skipping entries without a creature
    /// or animator.
    /// </summary>
    private void QuitaEjeGiroEnZ_Pasajeros()
    {
        m_TPasajero_Iter.Set(m_pBicho.GetHabitaculo().GetListaPasajeros());
        while (!m_TPasajero_Iter.IsAtEnd)
        {
            TPasajero tPasajero = (TPasajero)m_TPasajero_Iter;
            if (tPasajero.pBicho != null && tPasajero.pBicho.GetAnimador() != null)
            {
                tPasajero.pBicho.GetAnimador().Anim_QuitaEjeGiroEnZHumano();
            }

            m_TPasajero_Iter++;
        }

        m_TPasajero_Iter.End();
    }

    /// <summary>
    /// Gives every passenger the same skid pivot axis and current yaw as the vehicle, so their
    /// bodies swing with the chassis.
    /// </summary>
    private void PonEjeGiroEnZ_Pasajeros(TVector3 pEje)
    {
        m_TPasajero_Iter.Set(m_pBicho.GetHabitaculo().GetListaPasajeros());
        while (!m_TPasajero_Iter.IsAtEnd)
        {
            TPasajero tPasajero = (TPasajero)m_TPasajero_Iter;
            if (tPasajero.pBicho != null && tPasajero.pBicho.GetAnimador() != null)
            {
                tPasajero.pBicho.GetAnimador().Anim_SetEjeGiroEnZHumano(pEje);
                tPasajero.pBicho.GetAnimador()
                    .Anim_SetAnguloEjeGiroEnZHumano(TAngulo.MakeAnguloGrados(0f - m_fAnguloActualDerrape));
            }

            m_TPasajero_Iter++;
        }

        m_TPasajero_Iter.End();
    }

    /// <summary>
    /// Name of a skid state; unknown values give "DESCONOCIDO" followed by a newline.
    /// </summary>
    private string GetEstadoDerrapeStr(TEstadoDerrape Estado)
    {
        return Estado switch
        {
            TEstadoDerrape.STD_SIN_DERRAPAR => "STD_SIN_DERRAPAR",
            TEstadoDerrape.STD_DERRAPANDO => "STD_DERRAPANDO",
            TEstadoDerrape.STD_ESPERANDO_CORREGIR_ANGULO => "STD_ESPERANDO_CORREGIR_ANGULO",
            TEstadoDerrape.STD_INESTABILIDAD => "STD_INESTABILIDAD",
            _ => "DESCONOCIDO\n",
        };
    }

    /// <summary>
    /// Also restores the state manager after Serialise, which does not store it.
    /// </summary>
    public void AssignGestorEstadosVehiculo(CGestorEstadosVehiculo pGestor)
    {
        m_pGestorEstados = pGestor;
    }

    /// <summary>
    /// Writes the total pitch and roll in radians, the tilt plus terrain plus default. The roll
    /// sign is never flipped here, and bobbing is not included. When the manager is not
    /// initialised, the outputs are left untouched.
    /// </summary>
    public void GetAngulosTransversalYLongitudinal(ref float pDestAlfa, ref float pDestBeta)
    {
        if (IsOk())
        {
            pDestAlfa = Base.DEG_2_RAD(m_fCurrAnguloLongitudinal + m_fAlfa + m_fAlfaDefecto);
            pDestBeta = Base.DEG_2_RAD(m_fCurrAnguloTransversal + m_fBeta + m_fBetaDefecto);
        }
    }
}
