/*
 * Drives the procedural pose of an animated entity on each tick: suspension tilt and height, a
 * three-channel wobble, a timed tilt reaction after impacts, a sweeping machine-gun burst from the
 * turret, a staged explosion that ends with the entity hidden, and moving passengers along with
 * it. Init reads tuning from a CMsb. Attach then binds the CBicho and finds the turret joint,
 * PostInit snapshots its pose, and Run is called once per tick after that. The public event
 * methods (HazDisparo, RecibeImpacto, Explosiona, ComienzaMamboleo, FinalizaMamboleo,
 * InformaExplosionado) only set state, and later Run calls play that state out. Serialise writes
 * or reads almost every field in one fixed order; the turret rotation manager is not among them
 * and has to be linked again after loading.
 */
using System;
using Unity.Mathematics;

public class CGestorAnimPatrullera : ISavRWSerialise
{
	/// <summary>
	/// HazDisparo sets PREDISPARO. The next Run moves it to DISPARANDO, and it returns to
	/// SIN_HACER_NADA once both the sweep and the animation counter have finished.
	/// </summary>
	private enum TEstadoDisparo
	{
		ST_DISP_SIN_HACER_NADA = 0,
		ST_DISP_PREDISPARO = 1,
		ST_DISP_DISPARANDO = 2
	}

	/// <summary>
	/// PARANDO waits for the motor to stop running. EXPLOTANDO counts frames up to the animation
	/// swap and then counts down the explosion sequence.
	/// </summary>
	private enum TEstadoExplotando
	{
		EXPL_ST_PARANDO = 0,
		EXPL_ST_EXPLOTANDO = 1
	}

	/// <summary>
	/// MAMBOLEO advances the three phase angles freely. TRANSICION keeps advancing them until every
	/// channel is frozen, then drops back to SIN_HACER_NADA, where the wobble offsets become zero.
	/// </summary>
	private enum TEstadoQuieto
	{
		ST_QUIETO_SIN_HACER_NADA = 0,
		ST_QUIETO_MAMBOLEO = 1,
		ST_QUIETO_TRANSICION = 2
	}

	/// <summary>
	/// Passed to the curve functions to pick which state is ended once the curve runs out, and to
	/// IncContadorEfecto to pick how fast the shared tick counter advances.
	/// </summary>
	private enum TTipoEfecto
	{
		FX_DISPARO = 0,
		FX_IMPACTO = 1
	}

	/// <summary>
	/// Set from the MODO key. It decides whether per-tick velocity is derived from pose differences
	/// (rails) or read from the motor (free).
	/// </summary>
	private enum TTipoGestion
	{
		GESTION_RAILES = 0,
		GESTION_LIBRE = 1
	}

	/// <summary>
	/// BorraVars uses these as defaults. These two are also the explicit fallbacks in Init, and
	/// they are the horizontal lengths that the wobble heights are divided by before atan.
	/// </summary>
	private const float LONG_MAMBOLEO_DEFECTO_ALFA = 134f;

	private const float LONG_MAMBOLEO_DEFECTO_BETA = 45f;

	/// <summary>
	/// A bullet is spawned only when its ground height is within this distance of the target's z.
	/// </summary>
	private const float MAX_SALTO_Z_DE_BALA = 15f;

	private const float ALTURA_MAXIMA_DEFECTO_BAMBOLEO_ALFA = 3.05f;

	private const float ALTURA_MAXIMA_DEFECTO_BAMBOLEO_BETA = 2.28f;

	private const float ALTURA_MAXIMA_DEFECTO_PLATAFORMA = 2.28f;

	private const float VEL_MAMBOLEO_DEFECTO_ALFA = 5.525f;

	private const float VEL_MAMBOLEO_DEFECTO_BETA = 4.295f;

	private const float VEL_MAMBOLEO_DEFECTO_VERTICAL = 5.74f;

	private const int ALTURA_AGUA_DEFECTO = 0;

	/// <summary>
	/// Forced into m_iAlturaAgua at the moment the explosion animation is swapped.
	/// </summary>
	private const int ALTURA_AGUA_AL_EXPLOTAR = -10;

	private const int NUM_EXPL_AGUA = 5;

	private const float VOL_SONIDO = 0.75f;

	/// <summary>
	/// Local offsets relative to the entity, converted to world positions, where one splash
	/// particle each is spawned during the explosion.
	/// </summary>
	private static TVector3[] POS_EXPL = new TVector3[NUM_EXPL_AGUA]
	{
		new TVector3
		{
			x = -109.89923f,
			y = -26.298306f,
			z = 0f
		},
		new TVector3
		{
			x = 28.5129f,
			y = 30.173845f,
			z = 0f
		},
		new TVector3
		{
			x = 120.972206f,
			y = 12.180267f,
			z = 0f
		},
		new TVector3
		{
			x = -3.8755398f,
			y = -15.502159f,
			z = 0f
		},
		new TVector3
		{
			x = 65.33053f,
			y = -44.015057f,
			z = 0f
		}
	};

	/// <summary>
	/// Set only by a completed Init and cleared by End. Serialise stores it first, and a false
	/// value read back leaves every other field at the BorraVars defaults.
	/// </summary>
	private bool m_bOk;

	private CBicho m_pBicho;

	/// <summary>
	/// Supplies the turret's relative angle on every Run. BorraVars nulls it and Serialise does not
	/// store it, so it must be linked after Init and after a load.
	/// </summary>
	private CGestorGiros m_pGestorGirosTorre;

	private TEstadoDisparo m_EstadoDisparo;

	private TEstadoQuieto m_EstadoQuieto;

	private TTipoGestion m_enmTipoGestion;

	private TEstadoExplotando m_enmEstadoExplotando;

	private bool m_bRecibiendoImpacto;

	private bool m_bExplotando;

	private TTipoVelVeh m_TipoVel;

	/// <summary>
	/// Constant tilt offsets in degrees that AplicaParametros adds on every tick.
	/// </summary>
	private float m_fAlfaDefecto;

	private float m_fBetaDefecto;

	private float m_fMaxAnguloLongitudinal;

	private float m_fMaxAnguloTransversal;

	private float m_fAceleracionLongitudinal;

	private float m_fAceleracionTransversal;

	private float m_fFactorLongitudinal;

	private float m_fFactorTransversal;

	private bool m_bInterpolacionLongitudinal;

	private bool m_bInterpolacionTransversal;

	private float m_fIncAnimTransmisionLongitudinal;

	private float m_fIncAnimTransmisionTransversal;

	private float m_fAnguloFinalLongitudinal;

	private float m_fAnguloFinalTransversal;

	private float m_fCurrAnguloLongitudinal;

	private float m_fCurrAnguloTransversal;

	private float m_fAlfa;

	private float m_fBeta;

	private float m_fCurrAlturaChasis;

	private float m_fAlturaChasisDefecto;

	/// <summary>
	/// Lever lengths to each side, front and back. RunGenerico_RecibiendoDisparo multiplies the
	/// tangent of the impact tilt by the side that rises to get extra chassis height.
	/// </summary>
	private float m_fAnchuraIz;

	private float m_fAnchuraDer;

	private float m_fLarguraDetras;

	private float m_fLarguraDelante;

	/// <summary>
	/// Tick counter of the impact curve. Each impact resets it to 0, and IncContadorEfecto advances
	/// it.
	/// </summary>
	private uint m_uTDisparo;

	/// <summary>
	/// Tick bounds of the curve phases: rise until T0, fall back to zero at T1, damped sine until
	/// T2. The phase widths are unsigned differences, so the code assumes T0 &lt;= T1 &lt;= T2.
	/// </summary>
	private uint m_uT0;

	private uint m_uT1;

	private uint m_uT2;

	/// <summary>
	/// Weights for direction and distance of the current impact, each within [-1, 1]. They scale
	/// both curves.
	/// </summary>
	private float m_fMultiplicadorLongitudinal;

	private float m_fMultiplicadorTransversal;

	/// <summary>
	/// Peak tilts in degrees that phases 0 and 1 of the curve are built around.
	/// </summary>
	private float m_fAnguloLongitudinalMaximo;

	private float m_fAnguloTransversalMaximo;

	private float m_fAnguloLongitudinalDisparo;

	private float m_fAnguloTransversalDisparo;

	private float m_fAlturaChasisDisparo;

	/// <summary>
	/// Sine amplitudes at the start and end of phase 2. The amplitude moves linearly between them
	/// over T1..T2.
	/// </summary>
	private float m_fAmplitudInicialLongitudinal;

	private float m_fAmplitudInicialTransversal;

	private float m_fAmplitudFinalLongitudinal;

	private float m_fAmplitudFinalTransversal;

	/// <summary>
	/// Exponential bases recomputed on each impact, so that phases 0 and 1 reach exactly the
	/// TantoPorUno fraction of the peak at their boundaries.
	/// </summary>
	private float m_fBaseFase0Transversal;

	private float m_fBaseFase0Longitudinal;

	private float m_fBaseFase1Transversal;

	private float m_fBaseFase1Longitudinal;

	/// <summary>
	/// Fraction of the peak reached at T0. It must stay below 1, because the code takes 1/(1-x).
	/// </summary>
	private float m_fTantoPorUnoLongMax;

	private float m_fTantoPorUnoTransMax;

	/// <summary>
	/// Per-tick phase step, in radians, of the phase-2 sine.
	/// </summary>
	private float m_fT2Angulo;

	private bool m_bHazExplosion;

	/// <summary>
	/// Target of the burst stored by HazDisparo. SubRun_PreDisparo aims at it, and
	/// SubRun_Disparando compares bullet heights against its z.
	/// </summary>
	private TVector3 m_vec3PosDestinoDisparo;

	private TSector m_pSectorDestDisparo;

	/// <summary>
	/// Offset of the "torreta" joint found in Attach. GetPivoteTorreta returns it.
	/// </summary>
	private TVector3 m_vec3PivoteGiroTorreta;

	/// <summary>
	/// Pose snapshot from the previous tick, used to detect movement and, in rails mode, to derive
	/// velocity.
	/// </summary>
	private TVector3 m_vec3UltimaPos;

	private TAngulo m_angUltimoAngulo;

	/// <summary>
	/// Velocity vector, speed, desired speed and yaw rate of the current tick.
	/// CalculaParametrosMovimiento refills all of them at the start of each Run.
	/// </summary>
	private TVector3 m_vec3GenericVecVel;

	private float m_fGenericVel;

	private float m_fGenericVelDeseada;

	private TAngulo m_angGenericVelAng;

	/// <summary>
	/// True while the pose differs from the snapshot. Run clears it on exit, so it is only
	/// meaningful inside Run.
	/// </summary>
	private bool m_bSeHaMovido;

	private TVector2 m_vec2UltimoVectorVelocidad;

	private float m_fUltimaVelNormal;

	private float m_fUltimaVelTangencial;

	private float m_fUltimaAceleracionNormal;

	private float m_fUltimaAceleracionTangencial;

	private string m_pszFicheroAniExplosion = new string(new char[100]);

	/// <summary>
	/// Explosion animation swap: whether to swap, which file, the explosion frame at which to do
	/// it, and the sequence to play (uint.MaxValue when none is set).
	/// </summary>
	private bool m_bHacerCambioAni;

	private uint m_uFrameDePonerAni;

	/// <summary>
	/// Counts explosion ticks up to m_uFrameDePonerAni, then one more tick.
	/// </summary>
	private uint m_uCntrExplosionLlamas;

	private uint m_uSecExplosion;

	/// <summary>
	/// Ticks left of the explosion sequence after the swap. Reaching zero hides the entity.
	/// </summary>
	private uint m_uCntrExplosionado;

	/// <summary>
	/// Burst tuning: base arc length at the target, angular step per tick, and base ticks between
	/// bullets.
	/// </summary>
	private float m_fLongBaseArcoRafagaMetralleta;

	private TAngulo m_aVelGiroRafaga;

	private uint m_uNumTicksEntreBalaYBala;

	/// <summary>
	/// Per-burst wait between bullets, scaled by target distance in SubRun_PreDisparo.
	/// </summary>
	private uint m_uNumTicksActualAEsperar;

	/// <summary>
	/// Arc the burst must sweep, and the angle swept so far. The sweep ends when the swept angle is
	/// no longer smaller than the arc.
	/// </summary>
	private TAngulo m_aAnguloArcoRafagaAmetralladora;

	private TAngulo m_aAnguloGirado;

	/// <summary>
	/// Ticks since the last bullet. SubRun_PreDisparo sets it to 1000 so the first sweep tick fires
	/// straight away.
	/// </summary>
	private uint m_uTicksTrasLaUltimaBala;

	/// <summary>
	/// Aim vector from the turret to the target, turned by half the arc. Each bullet turns it back
	/// by the swept angle.
	/// </summary>
	private TVector3 m_v3VectorDisparoInicial;

	/// <summary>
	/// Ticks left of the firing animation. Firing ends only once the sweep is done and this has
	/// reached zero or below.
	/// </summary>
	private int m_iContadorAnimDisparo;

	private int m_iAlturaAgua;

	/// <summary>
	/// Peak wobble heights: the two tilt heights, which atan converts into angles, and the plain
	/// vertical offset.
	/// </summary>
	private float m_fAlturaMaximaMamboleoLongitudinal;

	private float m_fAlturaMaximaMamboleoTransversal;

	private float m_fAlturaMaximaPlataformaMamboleo;

	/// <summary>
	/// Per-tick phase speed of each wobble channel.
	/// </summary>
	private TAngulo m_aVelAlfaMamboleo;

	private TAngulo m_aVelBetaMamboleo;

	private TAngulo m_aVelVerticalMamboleo;

	private float m_fLongMamboleoAlfa;

	private float m_fLongMamboleoBeta;

	/// <summary>
	/// Per channel, whether the phase adds or subtracts its speed. ComienzaMamboleo sets alfa and
	/// beta to add.
	/// </summary>
	private bool m_bIncAlfaFuncionMamboleo;

	private bool m_bIncBetaFuncionMamboleo;

	private bool m_bIncAlturaFuncionMamboleo;

	/// <summary>
	/// Chosen by FinalizaMamboleo: true when the phase was strictly between 0 and 180 degrees. It
	/// selects which sign check freezes the channel during the transition.
	/// </summary>
	private bool m_bDecrementarAlfaTransicion;

	private bool m_bDecrementarBetaTransicion;

	private bool m_bDecrementarAlturaTransicion;

	/// <summary>
	/// Per-channel freeze during the transition. Once all three are set, the transition ends.
	/// </summary>
	private bool m_bBloqueoAlfaTransicion;

	private bool m_bBloqueoBetaTransicion;

	private bool m_bBloqueoAlturaTransicion;

	/// <summary>
	/// Wobble phase angles. Their sines become the offsets in CalculaVerdaderosParamsMamboleo.
	/// </summary>
	private TAngulo m_aAlfaFuncionMamboleo;

	private TAngulo m_aBetaFuncionMamboleo;

	private TAngulo m_aAlturaFuncionMamboleo;

	/// <summary>
	/// Only marks the object as not ready. Real values come from BorraVars, through Init or
	/// Serialise.
	/// </summary>
	public CGestorAnimPatrullera()
	{
		m_bOk = false;
	}

	public int Init(CMsb pMsb)
	{
		// End runs before BorraVars so a repeated Init starts from defaults. BorraVars also drops
		// the entity and turret links, so Attach and turret linking must come after Init.
		End();
		BorraVars();
		string pszName = pMsb.FindKeyedStr("TIPO", "DESCONOCIDO");
		// Only MODO decides the mode. Any value other than RAILES or LIBRE keeps the previous
		// mode, which for a new object is the enum's zero value, GESTION_RAILES.
		pszName = pMsb.FindKeyedStr("MODO", "DESCONOCIDO");
		if (Base.strcmp(pszName, "RAILES") == 0)
		{
			m_enmTipoGestion = TTipoGestion.GESTION_RAILES;
		}
		else if (Base.strcmp(pszName, "LIBRE") == 0)
		{
			m_enmTipoGestion = TTipoGestion.GESTION_LIBRE;
		}
		m_bHacerCambioAni = pMsb.FindKeyedBool("CAMBIAR_ANI");
		pszName = pMsb.FindKeyedStr("ANI_EXPLOTANDO", "");
		m_pszFicheroAniExplosion = pszName;
		pszName = pMsb.FindKeyedStr("SEC_EXPLOTANDO", "");
		// An empty name stores uint.MaxValue as "no sequence"; otherwise the name is looked up
		// without showing an error.
		m_uSecExplosion = ((pszName.Length == 0) ? uint.MaxValue : CInfoAnim.ENUMSEC_FindByName(pszName, bShowError: false));
		m_uFrameDePonerAni = (uint)pMsb.FindKeyedInt("FRAME_INICIO");
		m_fMaxAnguloLongitudinal = pMsb.FindKeyedFloat("MAX_ANGULO_LONGITUDINAL");
		m_fAceleracionLongitudinal = pMsb.FindKeyedFloat("ACELERACION_LONGITUDINAL");
		m_fFactorLongitudinal = pMsb.FindKeyedFloat("FACTOR_LONGITUDINAL");
		m_fMaxAnguloTransversal = pMsb.FindKeyedFloat("MAX_ANGULO_TRANSVERSAL");
		m_fAceleracionTransversal = pMsb.FindKeyedFloat("ACELERACION_TRANSVERSAL");
		m_fFactorTransversal = pMsb.FindKeyedFloat("FACTOR_TRANSVERSAL");
		m_fAnchuraIz = pMsb.FindKeyedFloat("VEHICULO_ANCHURA_IZ");
		m_fAnchuraDer = pMsb.FindKeyedFloat("VEHICULO_ANCHURA_DER");
		m_fLarguraDetras = pMsb.FindKeyedFloat("VEHICULO_LARGURA_DETRAS");
		m_fLarguraDelante = pMsb.FindKeyedFloat("VEHICULO_LARGURA_DELANTE");
		m_fAlfaDefecto = pMsb.FindKeyedFloat("ANGULO_LONGITUDINAL_DEFECTO");
		m_fBetaDefecto = pMsb.FindKeyedFloat("ANGULO_TRANSVERSAL_DEFECTO");
		m_uT0 = (uint)pMsb.FindKeyedInt("T_ETAPA0_DISPARO");
		m_uT1 = (uint)pMsb.FindKeyedInt("T_ETAPA1_DISPARO");
		m_uT2 = (uint)pMsb.FindKeyedInt("T_ETAPA2_DISPARO");
		m_fAnguloLongitudinalMaximo = pMsb.FindKeyedFloat("MAX_ANG_LONG_DISPARO");
		m_fAnguloTransversalMaximo = pMsb.FindKeyedFloat("MAX_ANG_TRAN_DISPARO");
		m_fAmplitudInicialLongitudinal = pMsb.FindKeyedFloat("T_ETAPA2_AMP_INI_LONG");
		m_fAmplitudInicialTransversal = pMsb.FindKeyedFloat("T_ETAPA2_AMP_INI_TRAN");
		m_fAmplitudFinalLongitudinal = pMsb.FindKeyedFloat("T_ETAPA2_AMP_FIN_LONG");
		m_fAmplitudFinalTransversal = pMsb.FindKeyedFloat("T_ETAPA2_AMP_FIN_TRAN");
		m_fT2Angulo = pMsb.FindKeyedFloat("T_2_ANG");
		m_fTantoPorUnoLongMax = pMsb.FindKeyedFloat("TANTO_X_UNO_MAX_LONG");
		m_fTantoPorUnoTransMax = pMsb.FindKeyedFloat("TANTO_X_UNO_MAX_TRAN");
		m_bHazExplosion = pMsb.FindKeyedBool("HACER_EXPLOSION");
		m_fLongBaseArcoRafagaMetralleta = pMsb.FindKeyedFloat("RAFAGA_AMETRALLADORA_LONG_ARCO_DISPARO");
		// Config angles are given in degrees and stored as TAngulo.
		m_aVelGiroRafaga.SetGrados(pMsb.FindKeyedFloat("RAFAGA_AMETRALLADORA_VEL_GIRO"));
		m_uNumTicksEntreBalaYBala = (uint)pMsb.FindKeyedInt("RAFAGA_AMETRALLADORA_NUM_TICKS_ENTRE_BALAS");
		m_iAlturaAgua = pMsb.FindKeyedInt("ALTURA_AGUA");
		m_fAlturaMaximaMamboleoLongitudinal = pMsb.FindKeyedFloat("ALTURA_MAXIMA_BAMBOLEO_ALFA");
		m_fAlturaMaximaMamboleoTransversal = pMsb.FindKeyedFloat("ALTURA_MAXIMA_BAMBOLEO_BETA");
		m_fAlturaMaximaPlataformaMamboleo = pMsb.FindKeyedFloat("ALTURA_MAXIMA_PLATAFORMA");
		m_aVelAlfaMamboleo.SetGrados(pMsb.FindKeyedFloat("VEL_MAMBOLEO_ALFA"));
		m_aVelBetaMamboleo.SetGrados(pMsb.FindKeyedFloat("VEL_MAMBOLEO_BETA"));
		m_aVelVerticalMamboleo.SetGrados(pMsb.FindKeyedFloat("VEL_MAMBOLEO_VERTICAL"));
		// Only these two keys pass explicit fallbacks. Every other key relies on the reader's own
		// default.
		m_fLongMamboleoAlfa = pMsb.FindKeyedFloat("LONG_MAMBOLEO_ALFA", LONG_MAMBOLEO_DEFECTO_ALFA);
		m_fLongMamboleoBeta = pMsb.FindKeyedFloat("LONG_MAMBOLEO_BETA", LONG_MAMBOLEO_DEFECTO_BETA);
		m_bOk = true;
		int result = 0;
		// Preloads the four-character sound id that GestionExplotando_Parando later plays. Init
		// always returns 0.
		PrimSonidos.PreloadSonido(Base.STR2FLI('E', 'X', 'B', '2'));
		return result;
	}

	public void End()
	{
		// Does nothing unless Init completed, so calling End twice is harmless.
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

	public int Attach(CBicho pBicho)
	{
		string sNomPiv = "torreta";
		int result = 0;
		// Returns 0 on every path. With a null entity or animator nothing is bound and m_pBicho
		// keeps its old value.
		if (pBicho != null && pBicho.GetAnimador() != null)
		{
			result = 0;
			m_pBicho = pBicho;
			pBicho.GetAnimador().FindOffsetJoints(1, sNomPiv, ref m_vec3PivoteGiroTorreta);
		}
		return result;
	}

	public void Detach()
	{
		m_pBicho = null;
	}

	public void Run()
	{
		// Must run first so the velocity data and the snapshot reflect this tick. Run needs
		// Attach, PostInit and a linked turret manager, because the extras step reads the manager
		// without a null check.
		CalculaParametrosMovimiento();
		switch (GetTipoGestion())
		{
		case TTipoGestion.GESTION_RAILES:
			Run_GestionRail();
			break;
		case TTipoGestion.GESTION_LIBRE:
			Run_GestionLibre();
			break;
		}
		// The pose was already applied above, before the wobble phases advance here, so the wobble
		// shown each tick is the one computed on the previous tick.
		SubRuns_Disparo();
		SubRuns_Quieto();
		GestionExplotando();
		ReadVars();
		m_bSeHaMovido = false;
	}

	/// <summary>
	/// Needs Attach first. Snapshotting the current pose makes the first rails tick see zero
	/// velocity instead of a jump from the origin.
	/// </summary>
	public void PostInit()
	{
		m_vec3UltimaPos = m_pBicho.GetPos();
		m_angUltimoAngulo.Set(m_pBicho.GetAngulo());
		m_fAlturaChasisDefecto = m_pBicho.Anim_GetAlturaChasisDefecto();
	}

	public void PostCarga()
	{
	}

	public int LigaGestorGirosTorreta(CGestorGiros pGestor)
	{
		m_pGestorGirosTorre = pGestor;
		return 0;
	}

	public void DesligaGestorGirosTorreta()
	{
		m_pGestorGirosTorre = null;
	}

	public void SetTipoVelocidad(TTipoVelVeh Vel)
	{
		m_TipoVel = Vel;
	}

	/// <summary>
	/// Starts the firing animation on a fixed sequence code, and the counter takes that sequence's
	/// length. Bullets begin on the next Run, and calling it again restarts the burst toward the
	/// new target.
	/// </summary>
	public void HazDisparo(TVector3 pPos, TSector pSector)
	{
		uint nCodSec = 705u;
		m_pBicho.Anim_SetSecLibre(nCodSec, -1f);
		m_iContadorAnimDisparo = m_pBicho.Anim_GetLongitudSecuencia(nCodSec);
		m_EstadoDisparo = TEstadoDisparo.ST_DISP_PREDISPARO;
		m_vec3PosDestinoDisparo = pPos;
		m_pSectorDestDisparo = pSector;
	}

	/// <summary>
	/// Starts the tilt reaction. The relative angle of the impact scales the longitudinal weight by
	/// minus its cosine and the transversal weight by its sine.
	/// </summary>
	public void RecibeImpacto(TVector3 pPos, TSector pSector)
	{
		TVector3 vec3VectorInpacto = default(TVector3);
		TAngulo aAnguloImpacto = default(TAngulo);
		GlobalMembers.SubVector(ref vec3VectorInpacto, m_pBicho.GetPos(), pPos);
		aAnguloImpacto.SetFromVector(vec3VectorInpacto.x, vec3VectorInpacto.y);
		aAnguloImpacto.SetResta(aAnguloImpacto, m_pBicho.GetAngulo());
		float distancia = GlobalMembers.DistVector(m_pBicho.GetPos(), pPos);
		float factorDistancia;
		// Distance weighting is full up to 100, fades linearly to zero at 300 and is zero beyond.
		// For example, a distance of 250 gives 1 - 150/200 = 0.25.
		if (distancia <= 100f)
		{
			factorDistancia = 1f;
		}
		else if (distancia <= 300f)
		{
			factorDistancia = 1f - (distancia - 100f) / 200f;
		}
		else
		{
			factorDistancia = 0f;
		}
		aAnguloImpacto.SinCos(out var fSenoRes, out var fCosenoRes);
		m_fMultiplicadorLongitudinal = (0f - fCosenoRes) * factorDistancia;
		m_fMultiplicadorTransversal = fSenoRes * factorDistancia;
		m_fAnguloLongitudinalDisparo = 0f;
		m_fAnguloTransversalDisparo = 0f;
		m_bRecibiendoImpacto = true;
		m_uTDisparo = 0u;
		// base = e^(ln(1/(1-p))/T0), so base^T0 = 1/(1-p) and the curve reaches p of the peak at
		// T0. For example, p = 0.9 and T0 = 10 give a base of about 1.259, and at t = 10 the
		// result is 1 - 1/10 = 0.9. A T0 of 0 makes the base infinite, but phase 0 is then never
		// evaluated.
		m_fBaseFase0Longitudinal = (float)Math.Pow(2.7182817459106445, Math.Log(1f / (1f - m_fTantoPorUnoLongMax)) / m_uT0);
		m_fBaseFase0Transversal = (float)Math.Pow(2.7182817459106445, Math.Log(1f / (1f - m_fTantoPorUnoTransMax)) / m_uT0);
		m_fBaseFase1Longitudinal = (float)Math.Pow(2.7182817459106445, Math.Log(1f / (1f - m_fTantoPorUnoLongMax)) / (m_uT1 - m_uT0));
		m_fBaseFase1Transversal = (float)Math.Pow(2.7182817459106445, Math.Log(1f / (1f - m_fTantoPorUnoTransMax)) / (m_uT1 - m_uT0));
	}

	/// <summary>
	/// Does exactly what RecibeImpacto does, starting only the tilt reaction. The explosion
	/// sequence itself starts with InformaExplosionado.
	/// </summary>
	public void Explosiona(TVector3 pPos, TSector pSector)
	{
		TVector3 vec3VectorInpacto = default(TVector3);
		TAngulo aAnguloImpacto = default(TAngulo);
		GlobalMembers.SubVector(ref vec3VectorInpacto, m_pBicho.GetPos(), pPos);
		aAnguloImpacto.SetFromVector(vec3VectorInpacto.x, vec3VectorInpacto.y);
		aAnguloImpacto.SetResta(aAnguloImpacto, m_pBicho.GetAngulo());
		float distancia = GlobalMembers.DistVector(m_pBicho.GetPos(), pPos);
		float factorDistancia;
		if (distancia <= 100f)
		{
			factorDistancia = 1f;
		}
		else if (distancia <= 300f)
		{
			factorDistancia = 1f - (distancia - 100f) / 200f;
		}
		else
		{
			factorDistancia = 0f;
		}
		aAnguloImpacto.SinCos(out var fSenoRes, out var fCosenoRes);
		m_fMultiplicadorLongitudinal = (0f - fCosenoRes) * factorDistancia;
		m_fMultiplicadorTransversal = fSenoRes * factorDistancia;
		m_fAnguloLongitudinalDisparo = 0f;
		m_fAnguloTransversalDisparo = 0f;
		m_bRecibiendoImpacto = true;
		m_uTDisparo = 0u;
		m_fBaseFase0Longitudinal = (float)Math.Pow(2.7182817459106445, Math.Log(1f / (1f - m_fTantoPorUnoLongMax)) / m_uT0);
		m_fBaseFase0Transversal = (float)Math.Pow(2.7182817459106445, Math.Log(1f / (1f - m_fTantoPorUnoTransMax)) / m_uT0);
		m_fBaseFase1Longitudinal = (float)Math.Pow(2.7182817459106445, Math.Log(1f / (1f - m_fTantoPorUnoLongMax)) / (m_uT1 - m_uT0));
		m_fBaseFase1Transversal = (float)Math.Pow(2.7182817459106445, Math.Log(1f / (1f - m_fTantoPorUnoTransMax)) / (m_uT1 - m_uT0));
	}

	public void AvisaPasajeroEntrando(bool bEsConductor, bool bConAnimacion = true)
	{
	}

	public void AvisaFinEntrando(bool bConductor)
	{
	}

	/// <summary>
	/// The phases are not reset, so the wobble resumes from wherever it stopped. The height channel
	/// keeps whatever direction it had.
	/// </summary>
	public void ComienzaMamboleo()
	{
		m_EstadoQuieto = TEstadoQuieto.ST_QUIETO_MAMBOLEO;
		m_bBloqueoAlfaTransicion = (m_bBloqueoBetaTransicion = (m_bBloqueoAlturaTransicion = false));
		m_bIncAlfaFuncionMamboleo = (m_bIncBetaFuncionMamboleo = true);
	}

	public void FinalizaMamboleo()
	{
		m_EstadoQuieto = TEstadoQuieto.ST_QUIETO_TRANSICION;
		// Records, for each channel, whether the phase lies strictly between 0 and 180 degrees.
		// This picks the sign change that will freeze that channel.
		m_bDecrementarAlfaTransicion = m_aAlfaFuncionMamboleo.EsMenorQue(TAngulo.c_180_Ang) && m_aAlfaFuncionMamboleo.EsMayorQue(TAngulo.c_ZeroAng);
		m_bDecrementarBetaTransicion = m_aBetaFuncionMamboleo.EsMenorQue(TAngulo.c_180_Ang) && m_aBetaFuncionMamboleo.EsMayorQue(TAngulo.c_ZeroAng);
		m_bDecrementarAlturaTransicion = m_aAlturaFuncionMamboleo.EsMenorQue(TAngulo.c_180_Ang) && m_aAlturaFuncionMamboleo.EsMayorQue(TAngulo.c_ZeroAng);
	}

	public bool EstaEnModoMamboleo()
	{
		return m_EstadoQuieto == TEstadoQuieto.ST_QUIETO_MAMBOLEO;
	}

	public bool Quieto()
	{
		// True only when no explosion, interpolation, firing, wobble or impact reaction is active
		// and the turret manager, if linked, reports it is stopped.
		if (!m_bExplotando && !m_bInterpolacionLongitudinal && !m_bInterpolacionTransversal && !EstaDisparando() && !EstaEnModoMamboleo() && !m_bRecibiendoImpacto)
		{
			if (m_pGestorGirosTorre == null)
			{
				return true;
			}
			return m_pGestorGirosTorre.GetEstado() == CGestorGiros.TState.ST_PARADO;
		}
		return false;
	}

	public bool EstaDisparando()
	{
		// Pre-firing counts as firing, so the tick between HazDisparo and the first sweep tick is
		// not reported as idle.
		if (m_EstadoDisparo != TEstadoDisparo.ST_DISP_PREDISPARO)
		{
			return m_EstadoDisparo == TEstadoDisparo.ST_DISP_DISPARANDO;
		}
		return true;
	}

	public bool EstaRecibiendoImpacto()
	{
		return m_bRecibiendoImpacto;
	}

	public bool EstaExplosionando()
	{
		return m_bExplotando;
	}

	public TVector3 GetPivoteTorreta()
	{
		return m_vec3PivoteGiroTorreta;
	}

	public void InformaExplosionado()
	{
		// Ignored while already exploding. The sort position is lowered by one unit in z, the
		// motor is told to die, and Run then drives the stages.
		if (!m_bExplotando)
		{
			TVector3 vec3Pos = m_pBicho.GetPos();
			vec3Pos.z--;
			m_pBicho.GetAnimador().Anim_FuerzaPosOrdenacion(vec3Pos);
			m_pBicho.GetMotor().Muerete();
			m_bExplotando = true;
			m_enmEstadoExplotando = TEstadoExplotando.EXPL_ST_PARANDO;
		}
	}

	public int Serialise(ISavRW _pRW)
	{
		// On read, defaults are restored first, so a stream whose stored flag is false leaves
		// everything at BorraVars values.
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			// Every field below must keep the same order for writing and reading. Enums travel as
			// single bytes, so their values must fit in a byte.
			m_pBicho = _pRW.savPtr(m_pBicho);
			m_EstadoDisparo = (TEstadoDisparo)_pRW.savType((byte)m_EstadoDisparo);
			m_EstadoQuieto = (TEstadoQuieto)_pRW.savType((byte)m_EstadoQuieto);
			m_enmTipoGestion = (TTipoGestion)_pRW.savType((byte)m_enmTipoGestion);
			m_enmEstadoExplotando = (TEstadoExplotando)_pRW.savType((byte)m_enmEstadoExplotando);
			m_bRecibiendoImpacto = _pRW.savType(m_bRecibiendoImpacto);
			m_bExplotando = _pRW.savType(m_bExplotando);
			m_TipoVel = (TTipoVelVeh)_pRW.savType((byte)m_TipoVel);
			m_fAlfaDefecto = _pRW.savType(m_fAlfaDefecto);
			m_fBetaDefecto = _pRW.savType(m_fBetaDefecto);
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
			m_fAnchuraIz = _pRW.savType(m_fAnchuraIz);
			m_fAnchuraDer = _pRW.savType(m_fAnchuraDer);
			m_fLarguraDetras = _pRW.savType(m_fLarguraDetras);
			m_fLarguraDelante = _pRW.savType(m_fLarguraDelante);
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
			m_bHazExplosion = _pRW.savType(m_bHazExplosion);
			m_vec3PosDestinoDisparo = _pRW.savType(m_vec3PosDestinoDisparo);
			m_pSectorDestDisparo = _pRW.savPtr(m_pSectorDestDisparo);
			m_vec3PivoteGiroTorreta = _pRW.savType(m_vec3PivoteGiroTorreta);
			m_vec3UltimaPos = _pRW.savType(m_vec3UltimaPos);
			m_angUltimoAngulo = _pRW.savType(m_angUltimoAngulo);
			m_vec3GenericVecVel = _pRW.savType(m_vec3GenericVecVel);
			m_fGenericVel = _pRW.savType(m_fGenericVel);
			m_fGenericVelDeseada = _pRW.savType(m_fGenericVelDeseada);
			m_angGenericVelAng = _pRW.savType(m_angGenericVelAng);
			m_bSeHaMovido = _pRW.savType(m_bSeHaMovido);
			m_vec2UltimoVectorVelocidad = _pRW.savType(m_vec2UltimoVectorVelocidad);
			m_fUltimaVelNormal = _pRW.savType(m_fUltimaVelNormal);
			m_fUltimaVelTangencial = _pRW.savType(m_fUltimaVelTangencial);
			m_fUltimaAceleracionNormal = _pRW.savType(m_fUltimaAceleracionNormal);
			m_fUltimaAceleracionTangencial = _pRW.savType(m_fUltimaAceleracionTangencial);
			m_pszFicheroAniExplosion = _pRW.savStandardSerialise(m_pszFicheroAniExplosion);
			m_bHacerCambioAni = _pRW.savType(m_bHacerCambioAni);
			m_uFrameDePonerAni = _pRW.savType(m_uFrameDePonerAni);
			m_uCntrExplosionLlamas = _pRW.savType(m_uCntrExplosionLlamas);
			m_uSecExplosion = _pRW.savType(m_uSecExplosion);
			m_uCntrExplosionado = _pRW.savType(m_uCntrExplosionado);
			m_fLongBaseArcoRafagaMetralleta = _pRW.savType(m_fLongBaseArcoRafagaMetralleta);
			m_aVelGiroRafaga = _pRW.savType(m_aVelGiroRafaga);
			m_uNumTicksEntreBalaYBala = _pRW.savType(m_uNumTicksEntreBalaYBala);
			m_uNumTicksActualAEsperar = _pRW.savType(m_uNumTicksActualAEsperar);
			m_aAnguloArcoRafagaAmetralladora = _pRW.savType(m_aAnguloArcoRafagaAmetralladora);
			m_aAnguloGirado = _pRW.savType(m_aAnguloGirado);
			m_uTicksTrasLaUltimaBala = _pRW.savType(m_uTicksTrasLaUltimaBala);
			m_v3VectorDisparoInicial = _pRW.savType(m_v3VectorDisparoInicial);
			m_iContadorAnimDisparo = _pRW.savType(m_iContadorAnimDisparo);
			m_iAlturaAgua = _pRW.savType(m_iAlturaAgua);
			m_fAlturaMaximaMamboleoLongitudinal = _pRW.savType(m_fAlturaMaximaMamboleoLongitudinal);
			m_fAlturaMaximaMamboleoTransversal = _pRW.savType(m_fAlturaMaximaMamboleoTransversal);
			m_fAlturaMaximaPlataformaMamboleo = _pRW.savType(m_fAlturaMaximaPlataformaMamboleo);
			m_aVelAlfaMamboleo = _pRW.savType(m_aVelAlfaMamboleo);
			m_aVelBetaMamboleo = _pRW.savType(m_aVelBetaMamboleo);
			m_aVelVerticalMamboleo = _pRW.savType(m_aVelVerticalMamboleo);
			m_fLongMamboleoAlfa = _pRW.savType(m_fLongMamboleoAlfa);
			m_fLongMamboleoBeta = _pRW.savType(m_fLongMamboleoBeta);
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
		}
		return 0;
	}

	public void AssignGestorGirosTorreta(CGestorGiros pGestor)
	{
		m_pGestorGirosTorre = pGestor;
	}

	private TTipoGestion GetTipoGestion()
	{
		return m_enmTipoGestion;
	}

	/// <summary>
	/// Restores defaults for Init and for loading. The management mode is not touched here and
	/// keeps its previous value.
	/// </summary>
	private void BorraVars()
	{
		m_pBicho = null;
		m_pGestorGirosTorre = null;
		m_EstadoDisparo = TEstadoDisparo.ST_DISP_SIN_HACER_NADA;
		m_EstadoQuieto = TEstadoQuieto.ST_QUIETO_SIN_HACER_NADA;
		m_bRecibiendoImpacto = false;
		m_bExplotando = false;
		m_TipoVel = TTipoVelVeh.VEL_NORMAL;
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
		m_fAlturaChasisDefecto = 0f;
		m_fAnchuraIz = 0f;
		m_fAnchuraDer = 0f;
		m_fLarguraDetras = 0f;
		m_fLarguraDelante = 0f;
		m_uTDisparo = 0u;
		m_uT0 = 0u;
		m_uT1 = 0u;
		m_uT2 = 0u;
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
		m_bHazExplosion = false;
		m_vec3PivoteGiroTorreta = TVector3.Zero;
		m_vec3GenericVecVel = TVector3.Zero;
		m_fGenericVel = 0f;
		m_fGenericVelDeseada = 0f;
		m_angGenericVelAng = TAngulo.c_ZeroAng;
		m_vec2UltimoVectorVelocidad = TVector2.Zero;
		m_fUltimaVelTangencial = 0f;
		m_fUltimaVelNormal = 0f;
		m_fUltimaAceleracionNormal = 0f;
		m_fUltimaAceleracionTangencial = 0f;
		m_pszFicheroAniExplosion = "";
		m_bHacerCambioAni = false;
		m_uFrameDePonerAni = 0u;
		m_uCntrExplosionLlamas = 0u;
		// uint.MaxValue marks that no explosion sequence has been chosen.
		m_uSecExplosion = uint.MaxValue;
		m_uCntrExplosionado = 0u;
		m_fLongBaseArcoRafagaMetralleta = 0f;
		m_aVelGiroRafaga = TAngulo.c_ZeroAng;
		// Default wait between bullets. Init overwrites it with the configured value.
		m_uNumTicksEntreBalaYBala = 5u;
		m_uNumTicksActualAEsperar = 0u;
		m_aAnguloArcoRafagaAmetralladora = TAngulo.c_ZeroAng;
		m_aAnguloGirado = TAngulo.c_ZeroAng;
		m_uTicksTrasLaUltimaBala = 0u;
		m_v3VectorDisparoInicial = TVector3.Zero;
		m_iContadorAnimDisparo = 0;
		m_iAlturaAgua = ALTURA_AGUA_DEFECTO;
		m_fAlturaMaximaMamboleoLongitudinal = ALTURA_MAXIMA_DEFECTO_BAMBOLEO_ALFA;
		m_fAlturaMaximaMamboleoTransversal = ALTURA_MAXIMA_DEFECTO_BAMBOLEO_BETA;
		m_fAlturaMaximaPlataformaMamboleo = ALTURA_MAXIMA_DEFECTO_PLATAFORMA;
		m_aVelAlfaMamboleo.SetGrados(VEL_MAMBOLEO_DEFECTO_ALFA);
		m_aVelBetaMamboleo.SetGrados(VEL_MAMBOLEO_DEFECTO_BETA);
		m_aVelVerticalMamboleo.SetGrados(VEL_MAMBOLEO_DEFECTO_VERTICAL);
		m_fLongMamboleoAlfa = LONG_MAMBOLEO_DEFECTO_ALFA;
		m_fLongMamboleoBeta = LONG_MAMBOLEO_DEFECTO_BETA;
		m_bIncAlfaFuncionMamboleo = (m_bIncBetaFuncionMamboleo = (m_bIncAlturaFuncionMamboleo = true));
		m_bDecrementarAlfaTransicion = (m_bDecrementarBetaTransicion = (m_bDecrementarAlturaTransicion = true));
		m_bBloqueoAlfaTransicion = (m_bBloqueoBetaTransicion = (m_bBloqueoAlturaTransicion = false));
		m_aAlfaFuncionMamboleo.SetZero();
		m_aBetaFuncionMamboleo.SetZero();
		m_aAlturaFuncionMamboleo.SetZero();
		m_pSectorDestDisparo = null;
	}

	private void LiberaVars()
	{
	}

	private void CalculaParametrosMovimiento()
	{
		// Exact float comparison of each position component plus angle equality, so any change at
		// all counts as movement.
		m_bSeHaMovido = m_vec3UltimaPos.x != m_pBicho.GetPos().x || m_vec3UltimaPos.y != m_pBicho.GetPos().y || m_vec3UltimaPos.z != m_pBicho.GetPos().z || !m_angUltimoAngulo.EsIgual(m_pBicho.GetAngulo());
		if (m_enmTipoGestion == TTipoGestion.GESTION_RAILES)
		{
			// In rails mode, velocity is the position change since the last tick, desired speed
			// equals actual speed, yaw rate is the angle change, and only this branch refreshes
			// the snapshot.
			GlobalMembers.SubVector(ref m_vec3GenericVecVel, m_pBicho.GetPos(), m_vec3UltimaPos);
			m_fGenericVel = GlobalMembers.ModVector(m_vec3GenericVecVel);
			m_fGenericVelDeseada = m_fGenericVel;
			m_angGenericVelAng.SetResta(m_pBicho.GetAngulo(), m_angUltimoAngulo);
			m_vec3UltimaPos = m_pBicho.GetPos();
			m_angUltimoAngulo.Set(m_pBicho.GetAngulo());
		}
		else
		{
			// In free mode, the motor supplies the values, and vertical velocity is dropped.
			m_vec3GenericVecVel = new TVector3(m_pBicho.GetMotor().GetVecVel().x, m_pBicho.GetMotor().GetVecVel().y, 0f);
			m_fGenericVel = m_pBicho.GetMotor().GetVel();
			m_fGenericVelDeseada = m_pBicho.GetMotor().GetVelDeseada();
			m_angGenericVelAng.CopyFrom(m_pBicho.GetMotor().GetVelAng());
		}
	}

	private void Run_GestionLibre()
	{
		RunLibre_Suspension();
		// The impact reaction runs only while its flag is set. The curve functions clear the flag
		// once the counter passes T2.
		if (m_bRecibiendoImpacto)
		{
			RunLibre_RecibiendoDisparo();
		}
		RunLibre_Extras();
		ActualizaPasajeros();
		AplicaParametros();
	}

	private void Run_GestionRail()
	{
		// Same sequence as the free path: suspension, impact reaction, turret, passengers, then
		// the final pose is pushed to the animator.
		RunRailes_Suspension();
		if (m_bRecibiendoImpacto)
		{
			RunRailes_RecibiendoDisparo();
		}
		RunRailes_Extras();
		ActualizaPasajeros();
		AplicaParametros();
	}

	private void RunLibre_Suspension()
	{
	}

	private void RunRailes_Suspension()
	{
	}

	private void RunGenerico_Suspension()
	{
		TVector2 aAceleracionVectorial = default(TVector2);
		math.sincos(0f - m_pBicho.GetAngulo().GetRadianes(), out var sinRes, out var cosRes);
		TVector2 vec2NuevoVector = new TVector2(m_vec3GenericVecVel.x, m_vec3GenericVecVel.y);
		GlobalMembers.SubVector(ref aAceleracionVectorial, vec2NuevoVector, m_vec2UltimoVectorVelocidad);
		m_vec2UltimoVectorVelocidad = vec2NuevoVector;
		m_fUltimaVelTangencial = vec2NuevoVector.x * cosRes - vec2NuevoVector.y * sinRes;
		m_fUltimaVelNormal = vec2NuevoVector.x * sinRes + vec2NuevoVector.y * cosRes;
		m_fUltimaAceleracionTangencial = aAceleracionVectorial.x * cosRes - aAceleracionVectorial.y * sinRes;
		m_fUltimaAceleracionNormal = aAceleracionVectorial.x * sinRes + aAceleracionVectorial.y * cosRes;
		float pfP = 0f;
		float pfQ = 0f;
		float xD = m_pBicho.GetPos().z;
		float alfaDestino = 0f;
		float betaDestino = 0f;
		UtilGeometry.GEOM_CalcPlanoAngulos(pfP, pfQ, ref alfaDestino, ref betaDestino);
		float anguloLongitudinal = m_fUltimaAceleracionTangencial * m_fFactorLongitudinal;
		float anguloTransversal = m_fUltimaAceleracionNormal * (0f - m_fFactorTransversal);
		if (anguloLongitudinal > m_fMaxAnguloLongitudinal)
		{
			anguloLongitudinal = m_fMaxAnguloLongitudinal;
		}
		if (anguloLongitudinal < 0f - m_fMaxAnguloLongitudinal)
		{
			anguloLongitudinal = 0f - m_fMaxAnguloLongitudinal;
		}
		if (anguloTransversal > m_fMaxAnguloTransversal)
		{
			anguloTransversal = m_fMaxAnguloTransversal;
		}
		if (anguloTransversal < 0f - m_fMaxAnguloTransversal)
		{
			anguloTransversal = 0f - m_fMaxAnguloTransversal;
		}
		if (Math.Abs(anguloLongitudinal) > m_fAceleracionLongitudinal)
		{
			if (anguloLongitudinal > 0f)
			{
				m_fIncAnimTransmisionLongitudinal = m_fAceleracionLongitudinal;
			}
			else
			{
				m_fIncAnimTransmisionLongitudinal = 0f - m_fAceleracionLongitudinal;
			}
			m_fAnguloFinalLongitudinal = anguloLongitudinal;
			m_bInterpolacionLongitudinal = true;
		}
		else
		{
			m_bInterpolacionLongitudinal = false;
		}
		if (Math.Abs(anguloTransversal) > m_fAceleracionTransversal)
		{
			if (anguloTransversal > 0f)
			{
				m_fIncAnimTransmisionTransversal = m_fAceleracionTransversal;
			}
			else
			{
				m_fIncAnimTransmisionTransversal = 0f - m_fAceleracionTransversal;
			}
			m_fAnguloFinalTransversal = anguloTransversal;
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
			m_fCurrAnguloLongitudinal = anguloLongitudinal;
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
			m_fCurrAnguloTransversal = anguloTransversal;
		}
		m_fAlfa = Base.RAD_2_DEG(alfaDestino);
		m_fBeta = Base.RAD_2_DEG(0f - betaDestino);
		float z = m_pBicho.GetPos().z;
		m_fCurrAlturaChasis = m_pBicho.GetPos().x * pfP + m_pBicho.GetPos().y * pfQ + xD - z - m_fAlturaChasisDefecto;
	}

	private void RunLibre_Extras()
	{
		RunGenerico_Extras();
	}

	private void RunRailes_Extras()
	{
		RunGenerico_Extras();
	}

	private void RunGenerico_Extras()
	{
		// Sends the turret's relative angle, in radians, to the animator on every tick.
		m_pBicho.Anim_SetGiroTorreta(m_pGestorGirosTorre.GetAnguloRel().GetRadianes());
	}

	private void RunLibre_Disparando()
	{
		RunGenerico_Disparando();
	}

	private void RunRailes_Disparando()
	{
		RunGenerico_Disparando();
	}

	private void RunGenerico_Disparando()
	{
	}

	private void RunLibre_RecibiendoDisparo()
	{
		RunGenerico_RecibiendoDisparo();
	}

	private void RunRailes_RecibiendoDisparo()
	{
		RunGenerico_RecibiendoDisparo();
	}

	private void RunGenerico_RecibiendoDisparo()
	{
		m_fAnguloLongitudinalDisparo = GetFuncionLongitudinal(m_uTDisparo, TTipoEfecto.FX_IMPACTO);
		m_fAnguloTransversalDisparo = GetFuncionTransversal(m_uTDisparo, TTipoEfecto.FX_IMPACTO);
		m_fAlturaChasisDisparo = 0f;
		// The side that rises depends on the sign. For example, a +10° longitudinal tilt with a
		// rear length of 20 adds tan(10°) × 20 ≈ 3.53 to the chassis height.
		if (m_fAnguloLongitudinalDisparo >= 0f)
		{
			m_fAlturaChasisDisparo += (float)Math.Tan(Base.DEG_2_RAD(m_fAnguloLongitudinalDisparo)) * m_fLarguraDetras;
		}
		else
		{
			m_fAlturaChasisDisparo += (float)Math.Tan(Base.DEG_2_RAD(0f - m_fAnguloLongitudinalDisparo)) * m_fLarguraDelante;
		}
		if (m_fAnguloTransversalDisparo >= 0f)
		{
			m_fAlturaChasisDisparo += (float)Math.Tan(Base.DEG_2_RAD(m_fAnguloTransversalDisparo)) * m_fAnchuraIz;
		}
		else
		{
			m_fAlturaChasisDisparo += (float)Math.Tan(Base.DEG_2_RAD(0f - m_fAnguloTransversalDisparo)) * m_fAnchuraDer;
		}
		// The counter advances after sampling, so the first sample is at t = 0, where phase 0
		// gives 1 - 1/base^0 = 0 tilt.
		IncContadorEfecto(TTipoEfecto.FX_IMPACTO);
	}

	private void SubRuns_Disparo()
	{
		switch (m_EstadoDisparo)
		{
		case TEstadoDisparo.ST_DISP_PREDISPARO:
			SubRun_PreDisparo();
			break;
		case TEstadoDisparo.ST_DISP_DISPARANDO:
			SubRun_Disparando();
			break;
		}
	}

	private void SubRun_Disparando()
	{
		CBala cBala = null;
		TVector3 vec3InicialBala = default(TVector3);
		TInfoVehiculo tInfoVehiculo = (TInfoVehiculo)m_pBicho.GetInfoEspecial();
		// Decremented on every firing tick, including during the sweep, so a short animation can
		// already be finished when the sweep ends.
		m_iContadorAnimDisparo--;
		if (tInfoVehiculo != null && m_aAnguloGirado.EsMenorQue(m_aAnguloArcoRafagaAmetralladora))
		{
			// Strictly greater, so a bullet fires every wait + 2 ticks. With a wait of 2, the
			// ticks after a shot see 0, 1 and 2 without firing, and the fourth tick fires.
			if (m_uTicksTrasLaUltimaBala > m_uNumTicksActualAEsperar)
			{
				// Turret mount offset scaled per axis by the cosine and sine of the heading, then
				// added to the entity position.
				TVector3 offsetTorreta = new TVector3(tInfoVehiculo.GetPosTorreta().x * m_pBicho.GetAngulo().Cos(), tInfoVehiculo.GetPosTorreta().y * m_pBicho.GetAngulo().Sin(), tInfoVehiculo.GetPosTorreta().z);
				TVector3 vec3PosTorreta2 = default(TVector3);
				GlobalMembers.AddVector(ref vec3PosTorreta2, offsetTorreta, m_pBicho.GetPos());
				TAngulo aAnguloRot = default(TAngulo);
				aAnguloRot.CopyFrom(m_aAnguloGirado);
				// Turns the stored vector by minus the swept angle, so the burst goes from +half
				// arc toward -half arc around the target direction.
				aAnguloRot.SetNegate();
				aAnguloRot.SinCos(out var fSenoRes, out var fCosenoRes);
				vec3InicialBala.x = m_v3VectorDisparoInicial.x * fCosenoRes - m_v3VectorDisparoInicial.y * fSenoRes;
				vec3InicialBala.y = m_v3VectorDisparoInicial.x * fSenoRes + m_v3VectorDisparoInicial.y * fCosenoRes;
				vec3InicialBala.z = m_v3VectorDisparoInicial.z;
				GlobalMembers.AddVector(ref vec3InicialBala, vec3InicialBala, vec3PosTorreta2);
				TSector sector = m_pBicho.GetSector();
				// With no sector at the start point, no bullet is made and the tick counter is not
				// reset, so the next tick tries again.
				TSector tSector = sector.GetMapa().FindSector(vec3InicialBala);
				if (tSector != null)
				{
					// The start height snaps to the ground. A jump of 15 or more from the target's
					// z skips this bullet, which is retried next tick.
					vec3InicialBala.z = tSector.GetAltura(vec3InicialBala);
					if (Math.Abs(m_vec3PosDestinoDisparo.z - vec3InicialBala.z) < MAX_SALTO_Z_DE_BALA)
					{
						// The bullet class depends on the side; any other side produces no bullet.
						switch (m_pBicho.GetTipoBando())
						{
						case TipoBando.TBA_ALIADO:
							cBala = new CBalaAliada();
							break;
						case TipoBando.TBA_ALEMAN:
							cBala = new CBalaAlemana();
							break;
						case TipoBando.TBA_NEUTRAL:
							cBala = new CBalaNeutral();
							break;
						}
						// Only a bullet that both initialises and is inserted into the world gets
						// started and resets the counter. Otherwise it is dropped and retried.
						if (cBala != null && cBala.Init(m_pBicho, vec3InicialBala, tSector, CImpacto.TTipoImpacto.METRALLETA, bDisparadoPorVentana: false, bAjustarAlSuelo: false, bFogonazo: true, bDanioEspecifico: false, 0u) == 0 && Globals.g_pMundo.MeteBalaEnMundo(cBala) == 0)
						{
							cBala.Start(false);
							m_uTicksTrasLaUltimaBala = 0u;
						}
						else
						{
							cBala = null;
						}
					}
				}
			}
			else
			{
				m_uTicksTrasLaUltimaBala++;
			}
			// The angle advances on every sweep tick whether or not a bullet fired, so the sweep
			// takes about arc / step ticks.
			m_aAnguloGirado.SetSuma(m_aAnguloGirado, m_aVelGiroRafaga);
		}
		else
		{
			// After the sweep, firing stays active until the animation counter runs out.
			if (m_iContadorAnimDisparo <= 0)
			{
				m_EstadoDisparo = TEstadoDisparo.ST_DISP_SIN_HACER_NADA;
			}
		}
	}

	private void SubRun_PreDisparo()
	{
		TVector3 vec = default(TVector3);
		TVector3 vec3InicioTiro = default(TVector3);
		TVector3 vec3PosTorreta = default(TVector3);
		TInfoVehiculo tInfoVehiculo = (TInfoVehiculo)m_pBicho.GetInfoEspecial();
		TAngulo aAngMitadArco = default(TAngulo);
		// Runs for one tick only: it switches to DISPARANDO straight away and precomputes the
		// whole burst.
		m_EstadoDisparo = TEstadoDisparo.ST_DISP_DISPARANDO;
		m_uTDisparo = 0u;
		vec3PosTorreta = new TVector3(tInfoVehiculo.GetPosTorreta().x * m_pBicho.GetAngulo().Cos(), tInfoVehiculo.GetPosTorreta().y * m_pBicho.GetAngulo().Sin(), tInfoVehiculo.GetPosTorreta().z);
		GlobalMembers.AddVector(ref vec3InicioTiro, vec3PosTorreta, m_pBicho.GetPos());
		GlobalMembers.SubVector(ref vec, m_vec3PosDestinoDisparo, vec3InicioTiro);
		float distancia = GlobalMembers.ModVector(vec);
		// The arc is the angle the base length spans at the target: 2·atan(L/(2d)). For example, L
		// = 100 and d = 200 give 2·atan(0.25) ≈ 28.1°.
		m_aAnguloArcoRafagaAmetralladora.SetRadianes(2f * math.atan(m_fLongBaseArcoRafagaMetralleta / (2f * distancia)));
		// Nearer targets wait longer between bullets, with the factor equal to 1 at distance 266.
		// For example, a base wait of 5 at d = 532 gives 2.5, which truncates to 2.
		float factorCadencia = 266f / distancia;
		aAngMitadArco.Set(m_aAnguloArcoRafagaAmetralladora);
		aAngMitadArco.SetDiv(2u);
		aAngMitadArco.SinCos(out var fSenoRes, out var fCosenoRes);
		// Turns the aim vector by half the arc, keeping z, so the sweep starts at one edge.
		m_v3VectorDisparoInicial.x = vec.x * fCosenoRes - vec.y * fSenoRes;
		m_v3VectorDisparoInicial.y = vec.x * fSenoRes + vec.y * fCosenoRes;
		m_v3VectorDisparoInicial.z = vec.z;
		m_aAnguloGirado.SetZero();
		// Any configured wait below 1000 lets the first sweep tick fire at once.
		m_uTicksTrasLaUltimaBala = 1000u;
		m_uNumTicksActualAEsperar = (uint)(m_uNumTicksEntreBalaYBala * factorCadencia);
	}

	private void SubRuns_Quieto()
	{
		switch (m_EstadoQuieto)
		{
		case TEstadoQuieto.ST_QUIETO_MAMBOLEO:
			SubRun_Mamboleo();
			break;
		case TEstadoQuieto.ST_QUIETO_TRANSICION:
			SubRun_MamboleoTransicion();
			break;
		}
	}

	private void SubRun_Mamboleo()
	{
		// Each channel steps by its own speed every tick, in its current direction, for as long as
		// the wobble lasts.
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

	private void SubRun_MamboleoTransicion()
	{
		// Frozen channels stop advancing, and the others keep stepping until their own sign check
		// freezes them.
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
			// A channel that started strictly between 0 and 180 degrees freezes once its phase
			// reads negative. Any other channel freezes once its phase reads positive.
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
			// The freeze flags are cleared here, so a later transition starts with all channels
			// free.
			m_EstadoQuieto = TEstadoQuieto.ST_QUIETO_SIN_HACER_NADA;
			m_bBloqueoAlfaTransicion = (m_bBloqueoBetaTransicion = (m_bBloqueoAlturaTransicion = false));
		}
	}

	private void AplicaParametros()
	{
		TAngulo aAnguloRot = default(TAngulo);
		TAngulo aAnguloInc = default(TAngulo);
		float pfAlfa = 0f;
		float pfBeta = 0f;
		float pfAltura = 0f;
		// The wobble offsets come back in radians and are zero when the wobble state is idle.
		CalculaVerdaderosParamsMamboleo(out pfAlfa, out pfBeta, out pfAltura);
		// Tilt is the sum, in degrees, of wobble, suspension, ground-plane angle, impact reaction
		// and the default offset. The transversal suspension term is subtracted.
		aAnguloRot.SetGrados(Base.RAD_2_DEG(pfAlfa) + m_fCurrAnguloLongitudinal + m_fAlfa + m_fAnguloLongitudinalDisparo + m_fAlfaDefecto);
		aAnguloInc.SetGrados(Base.RAD_2_DEG(pfBeta) - m_fCurrAnguloTransversal + m_fBeta + m_fAnguloTransversalDisparo + m_fBetaDefecto);
		m_pBicho.Anim_SetGiraSuspension(aAnguloRot, aAnguloInc);
		// Height adds the wobble offset, the suspension height and the extra lift from the impact
		// reaction.
		m_pBicho.Anim_SetElevaSuspension(pfAltura + m_fCurrAlturaChasis + m_fAlturaChasisDisparo);
	}

	private void ReadVars()
	{
	}

	private float GetFuncionLongitudinal(uint t, TTipoEfecto efecto)
	{
		float angulo;
		float tiempo = t;
		// Phase 0 rises toward the peak: the angle at t is peak × (1 - base^-t), scaled by the
		// impact weight.
		if (t < m_uT0)
		{
			float exponente = tiempo;
			float anguloBase = m_fAnguloLongitudinalMaximo * (1f - 1f / (float)Math.Pow(m_fBaseFase0Longitudinal, exponente));
			angulo = m_fMultiplicadorLongitudinal * anguloBase;
		}
		else if (t < m_uT1)
		{
			// Phase 1 mirrors that with the time remaining to T1 as the exponent. It is back at p
			// of the peak at T0 and at 0 when t reaches T1.
			float exponente = m_uT1 - tiempo;
			float anguloBase = m_fAnguloLongitudinalMaximo * (1f - 1f / (float)Math.Pow(m_fBaseFase1Longitudinal, exponente));
			angulo = m_fMultiplicadorLongitudinal * anguloBase;
		}
		else if (t < m_uT2)
		{
			float tiempoFase2 = tiempo - m_uT1;
			// tiempoFase2 counts ticks since T1; m_fT2Angulo is the angle step per tick in radians for
			// math.sin.
			float anguloBase = (float)(0.0 - (double)math.sin(tiempoFase2 * m_fT2Angulo)) * (tiempoFase2 * (m_fAmplitudFinalLongitudinal - m_fAmplitudInicialLongitudinal) / (m_uT2 - m_uT1) + m_fAmplitudInicialLongitudinal);
			angulo = m_fMultiplicadorLongitudinal * anguloBase;
		}
		else
		{
			switch (efecto)
			{
			// Past T2 the curve ends its owning state and returns 0. The impact reaction ends here
			// rather than in the caller.
			case TTipoEfecto.FX_DISPARO:
				m_EstadoDisparo = TEstadoDisparo.ST_DISP_SIN_HACER_NADA;
				break;
			case TTipoEfecto.FX_IMPACTO:
				m_bRecibiendoImpacto = false;
				break;
			}
			angulo = 0f;
		}
		return angulo;
	}

	/// <summary>
	/// Same three-phase curve as the longitudinal one, using the transversal parameters. Both may
	/// end the state on the same tick.
	/// </summary>
	private float GetFuncionTransversal(uint t, TTipoEfecto efecto)
	{
		float angulo;
		float tiempo = t;
		if (t < m_uT0)
		{
			float exponente = tiempo;
			float anguloBase = m_fAnguloTransversalMaximo * (1f - 1f / (float)Math.Pow(m_fBaseFase0Transversal, exponente));
			angulo = m_fMultiplicadorTransversal * anguloBase;
		}
		else if (t < m_uT1)
		{
			float exponente = m_uT1 - tiempo;
			float anguloBase = m_fAnguloTransversalMaximo * (1f - 1f / (float)Math.Pow(m_fBaseFase1Transversal, exponente));
			angulo = m_fMultiplicadorTransversal * anguloBase;
		}
		else if (t < m_uT2)
		{
			float tiempoFase2 = tiempo - m_uT1;
			float anguloBase = (float)(0.0 - (double)math.sin(tiempoFase2 * m_fT2Angulo)) * (tiempoFase2 * (m_fAmplitudFinalTransversal - m_fAmplitudInicialTransversal) / (m_uT2 - m_uT1) + m_fAmplitudInicialTransversal);
			angulo = m_fMultiplicadorTransversal * anguloBase;
		}
		else
		{
			switch (efecto)
			{
			case TTipoEfecto.FX_DISPARO:
				m_EstadoDisparo = TEstadoDisparo.ST_DISP_SIN_HACER_NADA;
				break;
			case TTipoEfecto.FX_IMPACTO:
				m_bRecibiendoImpacto = false;
				break;
			}
			angulo = 0f;
		}
		return angulo;
	}

	private void IncContadorEfecto(TTipoEfecto efecto)
	{
		switch (efecto)
		{
		case TTipoEfecto.FX_DISPARO:
			m_uTDisparo++;
			break;
		case TTipoEfecto.FX_IMPACTO:
			// An impact advances two ticks while in phase 0, so that phase plays in half the time.
			// For example, T0 = 10 samples t = 0, 2, 4, 6 and 8.
			m_uTDisparo += (uint)((m_uTDisparo < m_uT0) ? 2 : 1);
			break;
		}
	}

	private void GestionExplotando()
	{
		// Runs only while ready, attached and exploding.
		if (!IsOk() || m_pBicho == null || !m_bExplotando)
		{
			return;
		}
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

	private void GestionExplotando_Parando()
	{
		TVector3 vec = default(TVector3);
		// Waits for the motor to leave its executing state before showing the blast.
		if (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
		{
			m_enmEstadoExplotando = TEstadoExplotando.EXPL_ST_EXPLOTANDO;
			vec = m_pBicho.GetPos();
			// The graphic explosion is placed at half the collision volume's height, and the sound
			// uses the same id that Init preloaded.
			vec.z += m_pBicho.GetVolColision().GetAltura() / 2f;
			TRegistroTiposExplosionGrafica.InsertaExplosionGraficaEnMundo(vec, m_pBicho.GetSector(), TTipoExplosionGrafica.EXPLO_GRA_EXPLOSION_TANQUE, UtilVehiculos.UTV_PuntoDentroDeAlgunVehiculo(vec, m_pBicho.GetSector()));
			PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('E', 'X', 'B', '2'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, m_pBicho.GetToken(), VOL_SONIDO);
		}
	}

	private void GestionExplotando_Explotando()
	{
		// For example, with frame 3, ticks counting 0 to 3 run this branch and the swap happens on
		// the fourth tick.
		if (m_uCntrExplosionLlamas <= m_uFrameDePonerAni)
		{
			// The swap loads the explosion animation, plays its sequence, starts the countdown
			// from that sequence's length, spawns the splashes and lowers the water height.
			if (m_uCntrExplosionLlamas == m_uFrameDePonerAni && m_bHacerCambioAni)
			{
				m_pBicho.Anim_CargaFicheroAni(m_pszFicheroAniExplosion);
				m_pBicho.Anim_SetSecLibre(m_uSecExplosion, -1f);
				m_uCntrExplosionado = (uint)m_pBicho.Anim_GetLongitudSecuencia(m_uSecExplosion);
				CEscenarioMundoVisual emv = Globals.g_pMundo.GetDescEscenario(m_pBicho.m_nEscenario).GetEmv();
				TVector3 vec3PosMundo = default(TVector3);
				TAngulo angAnguloMundo = default(TAngulo);
				for (uint iExplosion = 0u; iExplosion < NUM_EXPL_AGUA; iExplosion++)
				{
					UtilVehiculos.UTV_Local2Mundo(POS_EXPL[iExplosion], angAnguloMundo, m_pBicho.GetpPos(), m_pBicho.GetSector(), m_pBicho.GetAngulo(), ref vec3PosMundo, ref angAnguloMundo);
					CVPSExplosionTerreno cVPSExplosionTerreno = new CVPSExplosionTerreno();
					// A particle that fails to initialise or cannot be inserted is simply dropped;
					// the other splashes still spawn.
					if (cVPSExplosionTerreno != null && (cVPSExplosionTerreno.Init(emv, vec3PosMundo, "JumpSplash", 30f, 5u) != 0 || Globals.g_pMundo.MeteParticulaEnMundo(cVPSExplosionTerreno) != 0))
					{
						cVPSExplosionTerreno = null;
					}
				}
				m_iAlturaAgua = ALTURA_AGUA_AL_EXPLOTAR;
			}
			m_uCntrExplosionLlamas++;
		}
		else if (m_uCntrExplosionado == 0 || --m_uCntrExplosionado == 0)
		{
			m_bExplotando = false;
			m_pBicho.SetPintable(bPintable: false);
		}
	}

	private void ActualizaPasajeros()
	{
		CLinkedListIterator<TPasajero> cLinkedListIterator = new CLinkedListIterator<TPasajero>(m_pBicho.GetHabitaculo().GetListaPasajeros(), true);
		for (; !cLinkedListIterator.IsAtEnd; cLinkedListIterator++)
		{
			TPasajero tPasajero = (TPasajero)cLinkedListIterator;
			// Passengers who are still entering are skipped. The others are placed at their seat
			// pose turned into world space.
			if (!tPasajero.bEntrando)
			{
				TVector3 vec3PosDentro = tPasajero.pAsiento.vec3PosDentro;
				TAngulo t0_Angulo = default(TAngulo);
				t0_Angulo.Set(tPasajero.pAsiento.angAnguloEnHabitaculo);
				TAngulo t0_Angulo2 = default(TAngulo);
				t0_Angulo2.CopyFrom(m_pBicho.GetAngulo());
				TVector3 vec3Result = default(TVector3);
				TAngulo aResult2 = default(TAngulo);
				UtilVehiculos.UTV_Local2Mundo(vec3PosDentro, t0_Angulo, m_pBicho.GetPos(), m_pBicho.GetSector(), t0_Angulo2, ref vec3Result, ref aResult2);
				// A passenger in another scenario is teleported to the sector nearest the result
				// and then has its sector cleared. Otherwise only its position and angle are set.
				if (tPasajero.pBicho.m_nEscenario != m_pBicho.m_nEscenario)
				{
					TSector sector = m_pBicho.GetSector();
					TSector sector2 = sector.GetMapa().FindSectorCercano(m_pBicho.GetPos(), vec3Result, sector);
					tPasajero.pBicho.Teleport(vec3Result, aResult2, (uint)m_pBicho.m_nEscenario, sector2, bCheckeaFisica: true);
					tPasajero.pBicho.SetSector(null);
				}
				else
				{
					tPasajero.pBicho.SetPos(vec3Result);
					tPasajero.pBicho.SetAngulo(aResult2);
				}
			}
		}
	}

	private void CalculaVerdaderosParamsMamboleo(out float pfAlfa, out float pfBeta, out float pfAltura)
	{
		pfAlfa = 0f;
		pfBeta = 0f;
		pfAltura = 0f;
		// Offsets are nonzero during both the wobble and the transition. Idle returns zeros
		// regardless of the stored phases.
		if (m_EstadoQuieto != TEstadoQuieto.ST_QUIETO_SIN_HACER_NADA)
		{
			float alturaMamboleo = m_fAlturaMaximaMamboleoLongitudinal * math.sin(m_aAlfaFuncionMamboleo.GetRadianes());
			// The tilt is atan(height/length). With the defaults the peak is atan(3.05/134) ≈
			// 1.30° longitudinally and atan(2.28/45) ≈ 2.90° transversally, while height peaks at
			// 2.28.
			pfAlfa = math.atan(alturaMamboleo / m_fLongMamboleoAlfa);
			alturaMamboleo = m_fAlturaMaximaMamboleoTransversal * math.sin(m_aBetaFuncionMamboleo.GetRadianes());
			pfBeta = math.atan(alturaMamboleo / m_fLongMamboleoBeta);
			pfAltura = m_fAlturaMaximaPlataformaMamboleo * math.sin(m_aAlturaFuncionMamboleo.GetRadianes());
		}
	}
}
