/*
 * Animates a vehicle hull every tick. It tilts and raises the chassis from the vehicle's own
 * acceleration, an idle bobbing wave, a recoil curve after nearby hits, a sweeping machine-gun
 * burst and an explosion sequence, and carries seated passengers along with the tilt. Init reads
 * the settings, Attach binds the creature, PostInit seeds its last position and resting height,
 * and Run is then called once per tick. Run derives velocity, runs suspension, bob, recoil and
 * passenger placement, pushes the summed angles and height to the animator, then steps the firing,
 * bobbing and explosion state machines. The hit, fire, bob and explosion entry points mostly set
 * state for later Run calls to act on, and Serialise moves the same fields in one fixed order for
 * both load and save.
 */
using System;







/// <summary>
/// All state for one vehicle lives here. Init must have succeeded and Attach must have bound a
/// creature with an animator before PostInit, Run or the hit methods are used, since those use the
/// bound creature directly.
/// </summary>
public class CGestorAnimBarcaza : ISavRWSerialise
{

/// <summary>
/// Besides being the default alfa wave length, this is the distance within which RecibeImpacto and
/// Explosiona apply full strength; their falloff reaches zero 200 units beyond it, at 300.
/// </summary>
const float LONG_MAMBOLEO_DEFECTO_ALFA			=100.0f;
const float LONG_MAMBOLEO_DEFECTO_BETA			=33.75f;
/// <summary>
/// Largest height difference between the target point and the floor under a swept bullet point at
/// which SubRun_Disparando still creates a bullet.
/// </summary>
const float MAX_SALTO_Z_DE_BALA					=15.0f;
/// <summary>
/// Default peak rises for CalculaVerdaderosParamsMamboleo: the alfa and beta peaks are divided by
/// the wave lengths to get a tilt, and the platform peak is used directly as a height.
/// </summary>
const float ALTURA_MAXIMA_DEFECTO_BAMBOLEO_ALFA	=3.05f;
const float ALTURA_MAXIMA_DEFECTO_BAMBOLEO_BETA	=2.28f;
const float ALTURA_MAXIMA_DEFECTO_PLATAFORMA	=2.28f;
/// <summary>
/// Default phase steps in degrees per tick; at 8.2875 a full alfa cycle takes about 360/8.2875 ≈
/// 43.4 ticks.
/// </summary>
const float VEL_MAMBOLEO_DEFECTO_ALFA			=8.2875f;
const float VEL_MAMBOLEO_DEFECTO_BETA			=6.44f;
const float VEL_MAMBOLEO_DEFECTO_VERTICAL		=8.48f;
const int 	ALTURA_AGUA_DEFECTO					=0;

const float	VOL_SONIDO							=0.75f;

/// <summary>
/// Set by a completed Init or read back by Serialise; End and GestionExplotando check it.
/// </summary>
bool				m_bOk;
bool   				m_bSeHaMovido;
/// <summary>
/// When true, the explosion loads m_pszFicheroAniExplosion and plays m_uSecExplosion at frame
/// m_uFrameDePonerAni.
/// </summary>
bool				m_bHacerCambioAni;
/// <summary>
/// Set once by InformaExplosionado and cleared when the explosion countdown ends; while set, Quieto
/// returns false.
/// </summary>
bool				m_bExplotando;
bool				m_bHazExplosion;
bool				m_bRecibiendoImpacto;
/// <summary>
/// Direction each bob phase moves: true adds its per-tick speed, false subtracts it.
/// </summary>
bool				m_bIncAlfaFuncionMamboleo;
bool				m_bIncBetaFuncionMamboleo;
bool				m_bIncAlturaFuncionMamboleo;

/// <summary>
/// Chosen by FinalizaMamboleo from whether each phase lies between 0 and 180 degrees; this picks
/// which sign change locks that channel during the transition.
/// </summary>
bool				m_bDecrementarAlfaTransicion;
bool				m_bDecrementarBetaTransicion;
bool				m_bDecrementarAlturaTransicion;

/// <summary>
/// A locked channel stops advancing; once all three lock, the idle state goes back to doing
/// nothing.
/// </summary>
bool				m_bBloqueoAlfaTransicion;
bool				m_bBloqueoBetaTransicion;
bool				m_bBloqueoAlturaTransicion;

/// <summary>
/// True while the suspension tilt is still stepping toward a target larger than one step.
/// </summary>
bool				m_bInterpolacionLongitudinal;
bool				m_bInterpolacionTransversal;

/// <summary>
/// Ticks left of the firing animation; firing can only end after this reaches zero and the sweep is
/// complete.
/// </summary>
int					m_iContadorAnimDisparo;
int					m_iAlturaAgua;

/// <summary>
/// Counts explosion ticks up to m_uFrameDePonerAni; after that, m_uCntrExplosionado counts the
/// explosion sequence down.
/// </summary>
uint 				m_uCntrExplosionLlamas;
/// <summary>
/// uint.MaxValue means no sequence was named.
/// </summary>
uint  				m_uSecExplosion;
uint  				m_uCntrExplosionado;

/// <summary>
/// Tick counter read by both recoil curves. SubRun_PreDisparo also resets it, so starting a burst
/// restarts any running recoil.
/// </summary>
uint				m_uTDisparo;
/// <summary>
/// Tick boundaries of the recoil curve: it rises until T0, falls back to zero at T1, follows a
/// damped sine until T2, then the effect ends. The phases assume T0 &lt; T1 &lt; T2.
/// </summary>
uint				m_uT0;
uint				m_uT1;
uint				m_uT2;

uint				m_uFrameDePonerAni;

/// <summary>
/// Ticks since the last bullet; compared with m_uNumTicksActualAEsperar, the configured gap scaled
/// by the target distance.
/// </summary>
uint				m_uTicksTrasLaUltimaBala;

uint				m_uNumTicksActualAEsperar;
uint				m_uNumTicksEntreBalaYBala; 	// los ticks que hay que esperar 
												// hasta crear la siguiente bala en medio de una rafaga de ametralleta

float					m_fIncAnimTransmisionLongitudinal;
/// <summary>
/// Per-tick steps toward m_fAnguloFinal* while the matching interpolation flag is set; each step's
/// sign follows the sign of its target.
/// </summary>
float					m_fIncAnimTransmisionTransversal;

float					m_fAnguloFinalLongitudinal;
float					m_fAnguloFinalTransversal;

/// <summary>
/// Suspension tilt from the vehicle's own acceleration, in degrees.
/// </summary>
float					m_fCurrAnguloLongitudinal;
float					m_fCurrAnguloTransversal;

/// <summary>
/// Chassis height offset from the suspension pass, added to the elevation and to passenger heights.
/// </summary>
float					m_fCurrAlturaChasis;

/// <summary>
/// Pitch and negated roll of the ground plane, in degrees.
/// </summary>
float					m_fAlfa;
float					m_fBeta;

/// <summary>
/// Direction and distance weights of the last hit, each within [-1, 1].
/// </summary>
float					m_fMultiplicadorLongitudinal;
float					m_fMultiplicadorTransversal;

float					m_fAnguloLongitudinalMaximo;
float					m_fAnguloTransversalMaximo;

/// <summary>
/// Current recoil output: angles in degrees and the chassis lift they cause.
/// </summary>
float				m_fAnguloLongitudinalDisparo; 
float				m_fAnguloTransversalDisparo;
float				m_fAlturaChasisDisparo;

float				m_fAmplitudInicialLongitudinal;
float				m_fAmplitudInicialTransversal;
float				m_fAmplitudFinalLongitudinal;
float				m_fAmplitudFinalTransversal;

/// <summary>
/// Per-tick growth bases for the first two recoil phases, rebuilt on every hit from T0, T1 and the
/// fractions below.
/// </summary>
float				m_fBaseFase0Transversal;
float				m_fBaseFase0Longitudinal; 
float					m_fBaseFase1Transversal; 
float					m_fBaseFase1Longitudinal; 

/// <summary>
/// Fraction of the maximum recoil angle reached at T0. At 0 the base becomes 1 and the first two
/// phases stay at zero.
/// </summary>
float					m_fTantoPorUnoLongMax;
float					m_fTantoPorUnoTransMax; 

/// <summary>
/// Fixed tilt offsets in degrees, added to every computed pitch and roll.
/// </summary>
float					m_fAlfaDefecto;
float					m_fBetaDefecto;

/// <summary>
/// Clamp for the suspension tilt, in degrees each way.
/// </summary>
float					m_fMaxAnguloLongitudinal;
float					m_fMaxAnguloTransversal;

/// <summary>
/// A target tilt whose magnitude exceeds this value is approached by this step per tick; smaller
/// targets are applied at once.
/// </summary>
float					m_fAceleracionLongitudinal;
float					m_fAceleracionTransversal;

/// <summary>
/// Scale from vehicle-frame acceleration to tilt degrees; the transversal one is applied negated.
/// </summary>
float					m_fFactorLongitudinal;
float					m_fFactorTransversal; 

/// <summary>
/// Resting chassis height, read from the creature in PostInit.
/// </summary>
float					m_fAlturaChasisDefecto;

/// <summary>
/// Lever lengths for recoil lift: rear and left are used for positive angles, front and right for
/// negative ones.
/// </summary>
float					m_fAnchuraIz;
float					m_fAnchuraDer;
float					m_fLarguraDetras;
float					m_fLarguraDelante; 

/// <summary>
/// Chord length the burst covers at the target distance; together with that distance it sets the
/// swept arc.
/// </summary>
float				m_fLongBaseArcoRafagaMetralleta;

/// <summary>
/// Wave lengths that divide the peak rise in the bob tilt; these two keep their defaults when Init
/// finds no key.
/// </summary>
float				m_fLongMamboleoAlfa;
float				m_fLongMamboleoBeta;

float				m_fAlturaMaximaMamboleoLongitudinal;
float				m_fAlturaMaximaMamboleoTransversal;
float				m_fAlturaMaximaPlataformaMamboleo;

/// <summary>
/// Bob outputs: alfa and beta in radians, height in world units; all three are zero while idle.
/// </summary>
float				m_fAlfaMamboleo;
float				m_fBetaMamboleo;
float				m_fAlturaChasisMamboleo;

/// <summary>
/// Per-tick velocity, speed and turn, taken from position differences in rail mode or from the
/// motor in free mode.
/// </summary>
float				m_fGenericVel;
float				m_fGenericVelDeseada;

float					m_fT2Angulo;

/// <summary>
/// Last velocity and acceleration in the vehicle's frame: tangential along the heading, normal
/// across it.
/// </summary>
float					m_fUltimaVelNormal;
float					m_fUltimaVelTangencial;
float					m_fUltimaAceleracionNormal;
float					m_fUltimaAceleracionTangencial;



TEstadoDisparo		m_EstadoDisparo;
TEstadoQuieto		m_EstadoQuieto;
TTipoGestion		m_enmTipoGestion;
TEstadoExplotando	m_enmEstadoExplotando;

TTipoVelVeh			m_TipoVel;

TAngulo				m_angGenericVelAng;
TAngulo				m_angUltimoAngulo;
/// <summary>
/// Angle the burst turns per tick.
/// </summary>
TAngulo				m_aVelGiroRafaga;
/// <summary>
/// Full arc the burst sweeps.
/// </summary>
TAngulo				m_aAnguloArcoRafagaAmetralladora;
/// <summary>
/// Turn covered so far; bullets stop being made once it reaches the arc.
/// </summary>
TAngulo				m_aAnguloGirado;

/// <summary>
/// Per-tick steps of the three bob phases.
/// </summary>
TAngulo				m_aVelAlfaMamboleo;
TAngulo				m_aVelBetaMamboleo;
TAngulo				m_aVelVerticalMamboleo;

/// <summary>
/// Bob phases: their sines drive the bob outputs, and their signs drive the transition locks.
/// </summary>
TAngulo				m_aAlfaFuncionMamboleo;
TAngulo				m_aBetaFuncionMamboleo;
TAngulo				m_aAlturaFuncionMamboleo;


TSector							m_pSectorDestDisparo;

TVector3							m_vec3PosDestinoDisparo;
TVector3							m_vec3PivoteGiroTorreta;
/// <summary>
/// Position and heading from the previous rail tick, seeded in PostInit.
/// </summary>
TVector3							m_vec3UltimaPos;
TVector3							m_vec3GenericVecVel;
/// <summary>
/// Target offset from the turret, turned by half the arc; each bullet's direction is this vector
/// turned back by the angle swept so far.
/// </summary>
TVector3							m_v3VectorDisparoInicial;

/// <summary>
/// Previous tick's ground velocity, subtracted from the current one to get acceleration.
/// </summary>
TVector2							m_vec2UltimoVectorVelocidad;


CBicho				m_pBicho;

string				m_pszFicheroAniExplosion = new string(new char[100]);

private 	TTipoGestion 		GetTipoGestion(){return m_enmTipoGestion;}
/// <summary>
/// Only clears the ok flag; Init sets everything else.
/// </summary>
public CGestorAnimBarcaza(){
		m_bOk=false;
		}


/// <summary>
/// End then BorraVars reset everything first, so a second Init starts clean. Every key missing from
/// the file reads as 0 or false, overriding the defaults BorraVars set, except the two wave lengths.
/// </summary>
public int Init(CMsb pMsb){
	// Never changed below, so the sound preload always runs and Init always returns 0.
	int result=0;
	End();
	BorraVars();

	string strTmp=pMsb.FindKeyedStr("TIPO","DESCONOCIDO");

	strTmp=pMsb.FindKeyedStr("MODO","DESCONOCIDO");
	// A value other than RAILES or LIBRE leaves the mode as it was, because BorraVars does not
	// reset it. A fresh instance starts with GESTION_RAILES, the enum's zero value.
	if(Base.strcmp(strTmp,"RAILES")==0) 			m_enmTipoGestion=TTipoGestion.GESTION_RAILES; else 
	if(Base.strcmp(strTmp,"LIBRE")==0) 			m_enmTipoGestion=TTipoGestion.GESTION_LIBRE;

	m_bHacerCambioAni=pMsb.FindKeyedBool("CAMBIAR_ANI",false);
	strTmp=pMsb.FindKeyedStr("ANI_EXPLOTANDO","");
	m_pszFicheroAniExplosion=strTmp;
	strTmp=pMsb.FindKeyedStr("SEC_EXPLOTANDO","");
	// An empty name gives uint.MaxValue, the same value BorraVars uses for no sequence.
	m_uSecExplosion=strTmp.Length==0 ?
			 uint.MaxValue : CInfoAnim.ENUMSEC_FindByName(strTmp,false);
	 m_uFrameDePonerAni=(uint)pMsb.FindKeyedInt("FRAME_INICIO",0);	

	m_fMaxAnguloLongitudinal=pMsb.FindKeyedFloat("MAX_ANGULO_LONGITUDINAL",0.0f);
	m_fAceleracionLongitudinal=pMsb.FindKeyedFloat("ACELERACION_LONGITUDINAL",0.0f);
	m_fFactorLongitudinal=pMsb.FindKeyedFloat("FACTOR_LONGITUDINAL",0.0f);
	m_fMaxAnguloTransversal=pMsb.FindKeyedFloat("MAX_ANGULO_TRANSVERSAL",0.0f);
	m_fAceleracionTransversal=pMsb.FindKeyedFloat("ACELERACION_TRANSVERSAL",0.0f);
	m_fFactorTransversal=pMsb.FindKeyedFloat("FACTOR_TRANSVERSAL",0.0f);
	m_fAnchuraIz=pMsb.FindKeyedFloat("VEHICULO_ANCHURA_IZ",0.0f);
	m_fAnchuraDer=pMsb.FindKeyedFloat("VEHICULO_ANCHURA_DER",0.0f);
	m_fLarguraDetras=pMsb.FindKeyedFloat("VEHICULO_LARGURA_DETRAS",0.0f);
	m_fLarguraDelante=pMsb.FindKeyedFloat("VEHICULO_LARGURA_DELANTE",0.0f);

	m_fAlfaDefecto=pMsb.FindKeyedFloat("ANGULO_LONGITUDINAL_DEFECTO",0.0f);
	m_fBetaDefecto=pMsb.FindKeyedFloat("ANGULO_TRANSVERSAL_DEFECTO",0.0f);

	// Read as int and cast, so T0, T1 and T2 are tick counts for the recoil curve.
	m_uT0=(uint)pMsb.FindKeyedInt("T_ETAPA0_DISPARO",0);
	m_uT1=(uint)pMsb.FindKeyedInt("T_ETAPA1_DISPARO",0);
	m_uT2=(uint)pMsb.FindKeyedInt("T_ETAPA2_DISPARO",0);

	m_fAnguloLongitudinalMaximo=pMsb.FindKeyedFloat("MAX_ANG_LONG_DISPARO",0.0f);
	m_fAnguloTransversalMaximo=pMsb.FindKeyedFloat("MAX_ANG_TRAN_DISPARO",0.0f);
	m_fAmplitudInicialLongitudinal=pMsb.FindKeyedFloat("T_ETAPA2_AMP_INI_LONG",0.0f);
	m_fAmplitudInicialTransversal=pMsb.FindKeyedFloat("T_ETAPA2_AMP_INI_TRAN",0.0f);
	m_fAmplitudFinalLongitudinal=pMsb.FindKeyedFloat("T_ETAPA2_AMP_FIN_LONG",0.0f);
	m_fAmplitudFinalTransversal=pMsb.FindKeyedFloat("T_ETAPA2_AMP_FIN_TRAN",0.0f);
	// Used by the third recoil phase inside math.sin, so it is in radians per tick.
	m_fT2Angulo=pMsb.FindKeyedFloat("T_2_ANG",0.0f);
	m_fTantoPorUnoLongMax=pMsb.FindKeyedFloat("TANTO_X_UNO_MAX_LONG",0.0f);
	m_fTantoPorUnoTransMax=pMsb.FindKeyedFloat("TANTO_X_UNO_MAX_TRAN",0.0f);

 	m_bHazExplosion=pMsb.FindKeyedBool("HACER_EXPLOSION",false);

 	m_fLongBaseArcoRafagaMetralleta=pMsb.FindKeyedFloat("RAFAGA_AMETRALLADORA_LONG_ARCO_DISPARO",0.0f);
 	// Stored as an angle converted from degrees per tick.
 	m_aVelGiroRafaga.SetGrados(pMsb.FindKeyedFloat("RAFAGA_AMETRALLADORA_VEL_GIRO",0.0f));
 	// A missing key gives 0, replacing the 5 that BorraVars set.
 	m_uNumTicksEntreBalaYBala=(uint)pMsb.FindKeyedInt("RAFAGA_AMETRALLADORA_NUM_TICKS_ENTRE_BALAS",0);


	m_iAlturaAgua=pMsb.FindKeyedInt("ALTURA_AGUA",0);

	m_fAlturaMaximaMamboleoLongitudinal=pMsb.FindKeyedFloat("ALTURA_MAXIMA_BAMBOLEO_ALFA",0.0f);
	m_fAlturaMaximaMamboleoTransversal=pMsb.FindKeyedFloat("ALTURA_MAXIMA_BAMBOLEO_BETA",0.0f);
	m_fAlturaMaximaPlataformaMamboleo=pMsb.FindKeyedFloat("ALTURA_MAXIMA_PLATAFORMA",0.0f);
	m_aVelAlfaMamboleo.SetGrados(pMsb.FindKeyedFloat("VEL_MAMBOLEO_ALFA",0.0f));
	m_aVelBetaMamboleo.SetGrados(pMsb.FindKeyedFloat("VEL_MAMBOLEO_BETA",0.0f));
	m_aVelVerticalMamboleo.SetGrados(pMsb.FindKeyedFloat("VEL_MAMBOLEO_VERTICAL",0.0f));
	m_fLongMamboleoAlfa=pMsb.FindKeyedFloat("LONG_MAMBOLEO_ALFA",LONG_MAMBOLEO_DEFECTO_ALFA);
	m_fLongMamboleoBeta=pMsb.FindKeyedFloat("LONG_MAMBOLEO_BETA",LONG_MAMBOLEO_DEFECTO_BETA);

	m_bOk=true;



    // Preloads the same four-character sound that GestionExplotando_Parando later plays.
    if(result==0)                PrimSonidos.PreloadSonido(Base.STR2FLI('E','X','B','2'));  


return result;
}

public void End(){
// Acts only after a successful Init; clearing the flag means a repeated End does nothing.
if(IsOk()){
	LiberaVars();
	m_bOk=false;
	}
}

public bool IsOk(){
return m_bOk;
}

public int Attach(CBicho pBicho){
int result=0;

// The creature is bound only if it has an animator; otherwise the earlier binding stays, and 0 is
// returned either way.
if(pBicho!=null && pBicho.GetAnimador()!=null)
	{
	result=0;
	m_pBicho=pBicho;
	}


return result;
}

public void Detach(){
m_pBicho=null;
}



//////////////////////////////////////////
public void Run()
{
	// Must run first, because both branches and the suspension read the velocity it computes this
	// tick.
	CalculaParametrosMovimiento();


	// Tilt, height and passengers are applied before the firing and bob state machines step, so
	// changes those make show on the next tick.
	switch(GetTipoGestion())
	{
		case TTipoGestion.GESTION_RAILES:	Run_GestionRail();				break;
		case TTipoGestion.GESTION_LIBRE:	Run_GestionLibre();				break;
	}
	SubRuns_Disparo();
	SubRuns_Quieto();
	
	// Runs whatever the mode is; it acts only while the vehicle is exploding.
	GestionExplotando();
	ReadVars();
	// Cleared every tick; CalculaParametrosMovimiento sets it again from changes in position and
	// heading.
	m_bSeHaMovido=false;
}

public void PostInit(){
// Seeding the last position here keeps the first rail-mode tick from measuring a velocity from the
// origin.
m_vec3UltimaPos=m_pBicho.GetPos();
m_angUltimoAngulo.Set(m_pBicho.GetAngulo());
m_fAlturaChasisDefecto=m_pBicho.Anim_GetAlturaChasisDefecto();
}

public void PostCarga(){
}

public void SetTipoVelocidad(TTipoVelVeh Vel){m_TipoVel=Vel;}

public void HazDisparo(TVector3 pPos, TSector pSector){
uint uSec=705;

// Plays a fixed sequence on the creature; its length becomes the firing animation countdown.
m_pBicho.Anim_SetSecLibre(uSec,-1f,1f);
m_iContadorAnimDisparo=m_pBicho.Anim_GetLongitudSecuencia(uSec);

// The burst itself is set up by SubRun_PreDisparo on the next Run.
m_EstadoDisparo=TEstadoDisparo.ST_DISP_PREDISPARO;
m_vec3PosDestinoDisparo=pPos;
m_pSectorDestDisparo=pSector;
}

public void 	RecibeImpacto(TVector3 pPos, TSector pSector){
TVector3 v=default(TVector3);
TAngulo a=default(TAngulo);
float fDist, fMult;
float fSin, fCos;

// v points from the hit to the vehicle; after subtracting the heading, a is that direction in the
// vehicle's frame.
GlobalMembers.SubVector(ref v,m_pBicho.GetPos(),pPos);
a.SetFromVector(v.x,v.y);
a.SetResta(a,m_pBicho.GetAngulo());
fDist=GlobalMembers.DistVector(m_pBicho.GetPos(),pPos);

// Full strength up to 100 units, then a linear falloff to zero at 300; for example, a distance of
// 200 gives 1 - 100/200 = 0.5.
if(fDist<=LONG_MAMBOLEO_DEFECTO_ALFA)		fMult=1.0f;else
if(fDist<= 300f) 				fMult=1.0f - (fDist-LONG_MAMBOLEO_DEFECTO_ALFA)/200.0f;else
									fMult=0.0f;

// An angle of 0 is a hit straight behind the heading: cos is 1, so the longitudinal weight is
// -fMult and the transversal weight 0. A hit from the side gives a transversal weight of ±fMult.
a.SinCos(out fSin, out fCos);
m_fMultiplicadorLongitudinal= (float)(-fCos*fMult);
m_fMultiplicadorTransversal= (float)(fSin*fMult);

// Restarts the curve from zero even if an earlier hit is still running.
m_fAnguloLongitudinalDisparo=0.0f;
m_fAnguloTransversalDisparo=0.0f;
m_bRecibiendoImpacto=true;
m_uTDisparo=0;
// Pow(e, ln(x)/T) equals x^(1/T), so the base raised to T0 is 1/(1 - fraction). For example,
// fraction 0.9 and T0 10 give 10^0.1 ≈ 1.259, and the rise reaches 0.9 of the maximum at T0.
m_fBaseFase0Longitudinal=(float)Math.Pow(2.7182817459106445,Math.Log(1.0f/(1.0f-m_fTantoPorUnoLongMax))/m_uT0);
m_fBaseFase0Transversal=(float)Math.Pow(2.7182817459106445,Math.Log(1.0f/(1.0f-m_fTantoPorUnoTransMax))/m_uT0);
// Same construction over the T1 - T0 ticks of the fall phase, which runs its curve backward from
// T1.
m_fBaseFase1Longitudinal=(float)Math.Pow(2.7182817459106445,Math.Log(1.0f/(1.0f-m_fTantoPorUnoLongMax))/(m_uT1-m_uT0));
m_fBaseFase1Transversal=(float)Math.Pow(2.7182817459106445,Math.Log(1.0f/(1.0f-m_fTantoPorUnoTransMax))/(m_uT1-m_uT0));
}

/// <summary>
/// Sets up exactly the same recoil as RecibeImpacto; the explosion sequence itself starts from
/// InformaExplosionado.
/// </summary>
public void 	Explosiona(TVector3 pPos, TSector pSector){
TVector3 v=default(TVector3);
TAngulo a=default(TAngulo);
float fDist, fMult;
float fSin, fCos;

GlobalMembers.SubVector(ref v,m_pBicho.GetPos(),pPos);
a.SetFromVector(v.x,v.y);
a.SetResta(a,m_pBicho.GetAngulo());
fDist=GlobalMembers.DistVector(m_pBicho.GetPos(),pPos);

if(fDist<=LONG_MAMBOLEO_DEFECTO_ALFA)		fMult=1.0f;else
if(fDist<= 300f) 				fMult=1.0f - (fDist-LONG_MAMBOLEO_DEFECTO_ALFA)/200.0f;else
									fMult=0.0f;

a.SinCos(out fSin, out fCos);
m_fMultiplicadorLongitudinal= (float)(-fCos*fMult);
m_fMultiplicadorTransversal= (float)(fSin*fMult);

m_fAnguloLongitudinalDisparo=0.0f;
m_fAnguloTransversalDisparo=0.0f;
m_bRecibiendoImpacto=true;
m_uTDisparo=0;
m_fBaseFase0Longitudinal=(float)Math.Pow(2.7182817459106445,Math.Log(1.0f/(1.0f-m_fTantoPorUnoLongMax))/m_uT0);
m_fBaseFase0Transversal=(float)Math.Pow(2.7182817459106445,Math.Log(1.0f/(1.0f-m_fTantoPorUnoTransMax))/m_uT0);

m_fBaseFase1Longitudinal=(float)Math.Pow(2.7182817459106445,Math.Log(1.0f/(1.0f-m_fTantoPorUnoLongMax))/(m_uT1-m_uT0));
m_fBaseFase1Transversal=(float)Math.Pow(2.7182817459106445,Math.Log(1.0f/(1.0f-m_fTantoPorUnoTransMax))/(m_uT1-m_uT0));
}


/// <summary>
/// These notices have no effect here; passengers are placed every tick by ActualizaPasajeros.
/// </summary>
public void AvisaPasajeroEntrando(bool bEsConductor, bool bConAnimacion = true){}
public void AvisaFinEntrando(bool bConductor){}

/// <summary>
/// Phases are not reset, so the bob resumes from where it stopped; the height direction flag keeps
/// its current value.
/// </summary>
public void ComienzaMamboleo()
{
	m_EstadoQuieto       = TEstadoQuieto.ST_QUIETO_MAMBOLEO;
	m_bBloqueoAlfaTransicion   = false;
	m_bBloqueoBetaTransicion   = false;
	m_bBloqueoAlturaTransicion = false;
	m_bIncAlfaFuncionMamboleo  = true;
	m_bIncBetaFuncionMamboleo  = true;
}

/// <summary>
/// A channel whose phase lies strictly between 0 and 180 degrees gets the decrement flag. The
/// transition then lets each channel keep moving until its phase changes sign, instead of snapping
/// back.
/// </summary>
public void FinalizaMamboleo()
{

		m_EstadoQuieto       = TEstadoQuieto.ST_QUIETO_TRANSICION;
		m_bDecrementarAlfaTransicion     = (m_aAlfaFuncionMamboleo.EsMenorQue(TAngulo.c_180_Ang))&&(m_aAlfaFuncionMamboleo.EsMayorQue(TAngulo.c_ZeroAng));
		m_bDecrementarBetaTransicion     = (m_aBetaFuncionMamboleo.EsMenorQue(TAngulo.c_180_Ang))&&(m_aBetaFuncionMamboleo.EsMayorQue(TAngulo.c_ZeroAng));
		m_bDecrementarAlturaTransicion   = (m_aAlturaFuncionMamboleo.EsMenorQue(TAngulo.c_180_Ang))&&(m_aAlturaFuncionMamboleo.EsMayorQue(TAngulo.c_ZeroAng));
}

public bool EstaEnModoMamboleo()
{return (m_EstadoQuieto == TEstadoQuieto.ST_QUIETO_MAMBOLEO);}


//////////////////////////////////////////////
public bool Quieto(){
// The transition state does not count as bobbing here, so a vehicle settling after
// FinalizaMamboleo can already report itself still.
return !m_bExplotando && !m_bInterpolacionLongitudinal && !m_bInterpolacionTransversal && 
!EstaDisparando() && !EstaEnModoMamboleo() && !m_bRecibiendoImpacto;
}

public bool EstaDisparando(){
return (m_EstadoDisparo == TEstadoDisparo.ST_DISP_PREDISPARO)|| (m_EstadoDisparo == TEstadoDisparo.ST_DISP_DISPARANDO); 
}

public bool EstaRecibiendoImpacto(){
return m_bRecibiendoImpacto;
}

public bool EstaExplosionando(){
return m_bExplotando;
}

public TVector3 GetPivoteTorreta(){return m_vec3PivoteGiroTorreta;}

/// <summary>
/// Only the first call acts. It moves the drawing-order point one unit down, tells the motor to
/// die, and leaves the explosion waiting in PARANDO until the motor stops.
/// </summary>
public void 	InformaExplosionado()	{
TVector3 vec3Pos;
if (!m_bExplotando)
    {
	vec3Pos=m_pBicho.GetPos();
	vec3Pos.z-=1;
	m_pBicho.GetAnimador().Anim_FuerzaPosOrdenacion(vec3Pos);
	m_pBicho.GetMotor().Muerete();
	m_bExplotando       = true;
	m_enmEstadoExplotando = TEstadoExplotando.EXPL_ST_PARANDO;
    }

}

////////////////////////////////////////////7
public int Serialise(ISavRW _pRW)
{

// On read, BorraVars runs first, so anything absent from the stream keeps its cleared value. If
// the saved ok flag is false, nothing else is read and the bound creature stays null.
if(_pRW.IsReading())
	{
	BorraVars();
	}
// Each savType call both writes and reads, returning the value, so one order serves load and save;
// a new field must go at the same place for both.
m_bOk=					_pRW.savType(m_bOk);

	if(m_bOk)
	{
	m_pBicho=				_pRW.savPtr(m_pBicho);
	// Enums travel as single bytes.
	m_EstadoDisparo=		(TEstadoDisparo)_pRW.savType((byte)m_EstadoDisparo);
	m_EstadoQuieto=			(TEstadoQuieto)_pRW.savType((byte)m_EstadoQuieto);					
	m_enmTipoGestion=		(TTipoGestion)_pRW.savType((byte)m_enmTipoGestion);
	m_enmEstadoExplotando=	(TEstadoExplotando)_pRW.savType((byte)m_enmEstadoExplotando);		
	m_bRecibiendoImpacto=	_pRW.savType(m_bRecibiendoImpacto);
	m_bExplotando=			_pRW.savType(m_bExplotando);
	
	m_TipoVel=				(TTipoVelVeh)_pRW.savType((byte)m_TipoVel);

	m_fAlfaDefecto=			_pRW.savType(m_fAlfaDefecto);
	m_fBetaDefecto=			_pRW.savType(m_fBetaDefecto);
	m_fMaxAnguloLongitudinal=			_pRW.savType(m_fMaxAnguloLongitudinal);
	m_fMaxAnguloTransversal=			_pRW.savType(m_fMaxAnguloTransversal);
	
	m_fAceleracionLongitudinal=			_pRW.savType(m_fAceleracionLongitudinal);
	m_fAceleracionTransversal=			_pRW.savType(m_fAceleracionTransversal);
	
	m_fFactorLongitudinal=				_pRW.savType(m_fFactorLongitudinal);
	m_fFactorTransversal=				_pRW.savType(m_fFactorTransversal);
	
	m_bInterpolacionLongitudinal=		_pRW.savType(m_bInterpolacionLongitudinal); 		
	m_bInterpolacionTransversal=		_pRW.savType(m_bInterpolacionTransversal); 		
	
	m_fIncAnimTransmisionLongitudinal=	_pRW.savType(m_fIncAnimTransmisionLongitudinal);	

	m_fIncAnimTransmisionTransversal=	_pRW.savType(m_fIncAnimTransmisionTransversal);	

	m_fAnguloFinalLongitudinal=			_pRW.savType(m_fAnguloFinalLongitudinal);		  		
	m_fAnguloFinalTransversal=			_pRW.savType(m_fAnguloFinalTransversal);		  			
	
	m_fCurrAnguloLongitudinal=			_pRW.savType(m_fCurrAnguloLongitudinal);	  		
	m_fCurrAnguloTransversal=			_pRW.savType(m_fCurrAnguloTransversal);	

	m_fAlfa=							_pRW.savType(m_fAlfa);	  				
	m_fBeta=							_pRW.savType(m_fBeta);	

	m_fCurrAlturaChasis=				_pRW.savType(m_fCurrAlturaChasis);	
	m_fAlturaChasisDefecto=				_pRW.savType(m_fAlturaChasisDefecto);	

	m_fAnchuraIz=						_pRW.savType(m_fAnchuraIz);	  				
	m_fAnchuraDer=						_pRW.savType(m_fAnchuraDer);
	m_fLarguraDetras=					_pRW.savType(m_fLarguraDetras);	  				
	m_fLarguraDelante=					_pRW.savType(m_fLarguraDelante);	


// VARIABLES PROPIAS
	m_uTDisparo=						_pRW.savType(m_uTDisparo);	  				
	m_uT0=								_pRW.savType(m_uT0);	  							
	m_uT1=								_pRW.savType(m_uT1);	  							
	m_uT2=								_pRW.savType(m_uT2);	  							

	m_fMultiplicadorLongitudinal=		_pRW.savType(m_fMultiplicadorLongitudinal);	  		
	m_fMultiplicadorTransversal=		_pRW.savType(m_fMultiplicadorTransversal);	  		

	m_fAnguloLongitudinalMaximo=		_pRW.savType(m_fAnguloLongitudinalMaximo);	  			
	m_fAnguloTransversalMaximo=			_pRW.savType(m_fAnguloTransversalMaximo);	  		

	m_fAnguloLongitudinalDisparo=		_pRW.savType(m_fAnguloLongitudinalDisparo);	  			
	m_fAnguloTransversalDisparo=		_pRW.savType(m_fAnguloTransversalDisparo);	  			
	m_fAlturaChasisDisparo=				_pRW.savType(m_fAlturaChasisDisparo);	  			

	m_fAmplitudInicialLongitudinal=		_pRW.savType(m_fAmplitudInicialLongitudinal);	  			
	m_fAmplitudInicialTransversal=		_pRW.savType(m_fAmplitudInicialTransversal);	  		

	m_fAmplitudFinalLongitudinal=		_pRW.savType(m_fAmplitudFinalLongitudinal);	  			
	m_fAmplitudFinalTransversal=		_pRW.savType(m_fAmplitudFinalTransversal);	  			

	m_fBaseFase0Transversal=			_pRW.savType(m_fBaseFase0Transversal);	  	
	m_fBaseFase0Longitudinal=			_pRW.savType(m_fBaseFase0Longitudinal);	 	
	m_fBaseFase1Transversal=			_pRW.savType(m_fBaseFase1Transversal);		
	m_fBaseFase1Longitudinal=			_pRW.savType(m_fBaseFase1Longitudinal);		

	m_fTantoPorUnoLongMax=				_pRW.savType(m_fTantoPorUnoLongMax);	  		
	m_fTantoPorUnoTransMax=				_pRW.savType(m_fTantoPorUnoTransMax);	  		

	m_fT2Angulo=						_pRW.savType(m_fT2Angulo);	  	

	m_bHazExplosion=					_pRW.savType(m_bHazExplosion);

	m_vec3PosDestinoDisparo=			_pRW.savType(m_vec3PosDestinoDisparo);
	m_pSectorDestDisparo=				_pRW.savPtr(m_pSectorDestDisparo);
	
	m_vec3PivoteGiroTorreta=			_pRW.savType(m_vec3PivoteGiroTorreta);

	m_vec3UltimaPos=					_pRW.savType(m_vec3UltimaPos);
	m_angUltimoAngulo=					_pRW.savType(m_angUltimoAngulo);

	m_vec3GenericVecVel=				_pRW.savType(m_vec3GenericVecVel);
	m_fGenericVel=						_pRW.savType(m_fGenericVel);
	m_fGenericVelDeseada=				_pRW.savType(m_fGenericVelDeseada);
	
	m_angGenericVelAng=					_pRW.savType(m_angGenericVelAng);
	
	m_bSeHaMovido=						_pRW.savType(m_bSeHaMovido);
	
	m_vec2UltimoVectorVelocidad=		_pRW.savType(m_vec2UltimoVectorVelocidad);

	m_fUltimaVelNormal=					_pRW.savType(m_fUltimaVelNormal);
	m_fUltimaVelTangencial=				_pRW.savType(m_fUltimaVelTangencial);

	m_fUltimaAceleracionNormal=			_pRW.savType(m_fUltimaAceleracionNormal);
	m_fUltimaAceleracionTangencial=		_pRW.savType(m_fUltimaAceleracionTangencial);

// Fichero de ani de explosión
	m_pszFicheroAniExplosion=			_pRW.savStandardSerialise(m_pszFicheroAniExplosion);
	m_bHacerCambioAni=					_pRW.savType(m_bHacerCambioAni);
	m_uFrameDePonerAni=					_pRW.savType(m_uFrameDePonerAni);

	m_uCntrExplosionLlamas=			_pRW.savType(m_uCntrExplosionLlamas);
	m_uSecExplosion=				_pRW.savType(m_uSecExplosion);
	m_uCntrExplosionado=			_pRW.savType(m_uCntrExplosionado);



    m_fLongBaseArcoRafagaMetralleta= _pRW.savType(m_fLongBaseArcoRafagaMetralleta);
    m_aVelGiroRafaga=               _pRW.savType(m_aVelGiroRafaga);
    m_uNumTicksEntreBalaYBala=      _pRW.savType(m_uNumTicksEntreBalaYBala);
    m_uNumTicksActualAEsperar=      _pRW.savType(m_uNumTicksActualAEsperar);
    m_aAnguloArcoRafagaAmetralladora=  _pRW.savType(m_aAnguloArcoRafagaAmetralladora);
    m_aAnguloGirado=				   _pRW.savType(m_aAnguloGirado); 	
    m_uTicksTrasLaUltimaBala=       _pRW.savType(m_uTicksTrasLaUltimaBala);
    m_v3VectorDisparoInicial=		   _pRW.savType(m_v3VectorDisparoInicial); 
    m_iContadorAnimDisparo= 	      _pRW.savType(m_iContadorAnimDisparo);

	  
	m_iAlturaAgua=					_pRW.savType(m_iAlturaAgua);
	
	m_fLongMamboleoAlfa=			_pRW.savType(m_fLongMamboleoAlfa);
	m_fLongMamboleoBeta=			_pRW.savType(m_fLongMamboleoBeta);	

	m_fAlturaMaximaMamboleoLongitudinal=			_pRW.savType(m_fAlturaMaximaMamboleoLongitudinal);
	m_fAlturaMaximaMamboleoTransversal=			_pRW.savType(m_fAlturaMaximaMamboleoTransversal);
	m_fAlturaMaximaPlataformaMamboleo=	_pRW.savType(m_fAlturaMaximaPlataformaMamboleo);	

	m_aVelAlfaMamboleo=				_pRW.savType(m_aVelAlfaMamboleo);
	m_aVelBetaMamboleo=				_pRW.savType(m_aVelBetaMamboleo);
	m_aVelVerticalMamboleo=			_pRW.savType(m_aVelVerticalMamboleo);

	m_bIncAlfaFuncionMamboleo=		_pRW.savType(m_bIncAlfaFuncionMamboleo);
	m_bIncBetaFuncionMamboleo=		_pRW.savType(m_bIncBetaFuncionMamboleo);
	m_bIncAlturaFuncionMamboleo=		_pRW.savType(m_bIncAlturaFuncionMamboleo);

	m_bDecrementarAlfaTransicion=		_pRW.savType(m_bDecrementarAlfaTransicion);
	m_bDecrementarBetaTransicion=		_pRW.savType(m_bDecrementarBetaTransicion);
	m_bDecrementarAlturaTransicion=	_pRW.savType(m_bDecrementarAlturaTransicion);

	m_bBloqueoAlfaTransicion=		_pRW.savType(m_bBloqueoAlfaTransicion);
	m_bBloqueoBetaTransicion=		_pRW.savType(m_bBloqueoBetaTransicion);
	m_bBloqueoAlturaTransicion=		_pRW.savType(m_bBloqueoAlturaTransicion);

	m_aAlfaFuncionMamboleo=			_pRW.savType(m_aAlfaFuncionMamboleo);
	m_aBetaFuncionMamboleo=			_pRW.savType(m_aBetaFuncionMamboleo);
	m_aAlturaFuncionMamboleo=			_pRW.savType(m_aAlturaFuncionMamboleo);

	m_fAlfaMamboleo=			_pRW.savType(m_fAlfaMamboleo);
	m_fBetaMamboleo=			_pRW.savType(m_fBetaMamboleo);
	m_fAlturaChasisMamboleo=			_pRW.savType(m_fAlturaChasisMamboleo);
	}




// Always 0.
return 0;
}


/////////////////////////////
void BorraVars()
{
	// Resets everything except the ok flag, the management mode and the explosion state enum. The
	// explosion flag itself is cleared, so that enum is not consulted until InformaExplosionado
	// sets it again.
	m_pBicho=null;

	m_EstadoDisparo= TEstadoDisparo.ST_DISP_SIN_HACER_NADA;
	m_EstadoQuieto=  TEstadoQuieto.ST_QUIETO_SIN_HACER_NADA;

	m_bRecibiendoImpacto=	false;
	m_bExplotando=false;

	m_TipoVel= TTipoVelVeh.VEL_NORMAL;

	m_fAlfaDefecto=0.0f;
	m_fBetaDefecto=0.0f;
	m_fMaxAnguloLongitudinal=0.0f;
	m_fAceleracionLongitudinal=0.0f;
	m_fFactorLongitudinal=0.0f;

	m_bInterpolacionLongitudinal=false;
  	m_fIncAnimTransmisionLongitudinal=0.0f;
  	m_fAnguloFinalLongitudinal=0.0f;
  	m_fCurrAnguloLongitudinal=0.0f;

	m_fMaxAnguloTransversal=0.0f;
	m_fAceleracionTransversal=0.0f;
	m_fFactorTransversal=0.0f;

	m_bInterpolacionTransversal=false;
  	m_fIncAnimTransmisionTransversal=0.0f;
  	m_fAnguloFinalTransversal=0.0f;
  	m_fCurrAnguloTransversal=0.0f;

  	m_fAlfa=0.0f;
	m_fBeta=0.0f;

	m_fCurrAlturaChasis=0.0f;
	m_fAlturaChasisDefecto=0.0f;

	m_fAnchuraIz=0.0f;
	m_fAnchuraDer=0.0f;
	m_fLarguraDetras=0.0f;
	m_fLarguraDelante=0.0f;

	m_uTDisparo=0;
	m_uT0=0;
	m_uT1=0;
	m_uT2=0;

  	m_fMultiplicadorLongitudinal=0.0f;
  	m_fMultiplicadorTransversal=0.0f;

  	m_fAnguloLongitudinalMaximo=0.0f;
  	m_fAnguloTransversalMaximo=0.0f;

  	m_fAnguloLongitudinalDisparo=0.0f; 
  	m_fAnguloTransversalDisparo=0.0f;
  	m_fAlturaChasisDisparo=0.0f;

  	m_fAmplitudInicialLongitudinal=0.0f;
  	m_fAmplitudInicialTransversal=0.0f;
  	m_fAmplitudFinalLongitudinal=0.0f;
  	m_fAmplitudFinalTransversal=0.0f;

  	m_fBaseFase0Transversal=0.0f;
  	m_fBaseFase0Longitudinal=0.0f; 
  	m_fBaseFase1Transversal=0.0f; 
  	m_fBaseFase1Longitudinal=0.0f; 

  	m_fTantoPorUnoLongMax=0.0f;
  	m_fTantoPorUnoTransMax=0.0f; 
  
  	m_fT2Angulo=0.0f;

 	m_bHazExplosion=false;
  
  	m_vec3PivoteGiroTorreta=TVector3.Zero;

  // gestor de gestion generica
	m_vec3GenericVecVel=TVector3.Zero;
  	m_fGenericVel=0.0f;
  	m_fGenericVelDeseada=0.0f;
  	m_angGenericVelAng=TAngulo.c_ZeroAng;

	m_vec2UltimoVectorVelocidad=TVector2.Zero;

  	m_fUltimaVelTangencial=0.0f;
  	m_fUltimaVelNormal=0.0f;

  	m_fUltimaAceleracionNormal=0.0f;
  	m_fUltimaAceleracionTangencial=0.0f;

	m_pszFicheroAniExplosion="";
	m_bHacerCambioAni=false;
	m_uFrameDePonerAni=0;

	m_uCntrExplosionLlamas=0;
	// uint.MaxValue marks that no explosion sequence is named.
	m_uSecExplosion=uint.MaxValue;
	m_uCntrExplosionado=0;


    m_fLongBaseArcoRafagaMetralleta= 0.0f;
    m_aVelGiroRafaga=                TAngulo.c_ZeroAng;
    // Default gap between bullets; Init replaces it with 0 when the key is missing.
    m_uNumTicksEntreBalaYBala=       5;
    m_uNumTicksActualAEsperar=       0;
    m_aAnguloArcoRafagaAmetralladora=TAngulo.c_ZeroAng;
    m_aAnguloGirado=				   TAngulo.c_ZeroAng; 	
    m_uTicksTrasLaUltimaBala=        0;
    m_v3VectorDisparoInicial=		   TVector3.Zero; 
    m_iContadorAnimDisparo= 	      0;
  
  
  
  
  	// The wave defaults below apply only until Init reads the file, except the two wave lengths,
  	// which Init keeps when their keys are missing.
  	m_iAlturaAgua=ALTURA_AGUA_DEFECTO;

	m_fAlturaMaximaMamboleoLongitudinal=ALTURA_MAXIMA_DEFECTO_BAMBOLEO_ALFA;
	m_fAlturaMaximaMamboleoTransversal=ALTURA_MAXIMA_DEFECTO_BAMBOLEO_BETA;
	m_fAlturaMaximaPlataformaMamboleo=ALTURA_MAXIMA_DEFECTO_PLATAFORMA;
	m_aVelAlfaMamboleo.SetGrados(VEL_MAMBOLEO_DEFECTO_ALFA);
	m_aVelBetaMamboleo.SetGrados(VEL_MAMBOLEO_DEFECTO_BETA);
	m_aVelVerticalMamboleo.SetGrados(VEL_MAMBOLEO_DEFECTO_VERTICAL);
	m_fLongMamboleoAlfa=LONG_MAMBOLEO_DEFECTO_ALFA;
	m_fLongMamboleoBeta=LONG_MAMBOLEO_DEFECTO_BETA;

	m_bIncAlfaFuncionMamboleo=true;
	m_bIncBetaFuncionMamboleo=true;
	m_bIncAlturaFuncionMamboleo=true;

	m_bDecrementarAlfaTransicion=true;
	m_bDecrementarBetaTransicion=true;
	m_bDecrementarAlturaTransicion=true;

	m_bBloqueoAlfaTransicion=false;
	m_bBloqueoBetaTransicion=false;
	m_bBloqueoAlturaTransicion=false;

	m_aAlfaFuncionMamboleo.SetZero();
	m_aBetaFuncionMamboleo.SetZero();
	m_aAlturaFuncionMamboleo.SetZero();

	m_fAlfaMamboleo=0.0f;
	m_fBetaMamboleo=0.0f;
	m_fAlturaChasisMamboleo=0.0f;

	m_pSectorDestDisparo=null;
}

/// <summary>
/// Nothing to release; End still calls it before clearing the ok flag.
/// </summary>
void LiberaVars()
{


}






////////////////////////////////
void CalculaParametrosMovimiento()
{
	// Uses an exact float comparison, so any change of position or heading since the stored values
	// counts as movement.
	m_bSeHaMovido = (m_vec3UltimaPos.x != m_pBicho.GetPos().x)
					|| (m_vec3UltimaPos.y != m_pBicho.GetPos().y)
					|| (m_vec3UltimaPos.z != m_pBicho.GetPos().z)
					|| (!m_angUltimoAngulo.EsIgual(m_pBicho.GetAngulo()));

	if(GetTipoGestion()==TTipoGestion.GESTION_RAILES)
		{
		// The difference since the previous tick is the per-tick velocity; for example, moving
		// from (0,0) to (3,4) gives a speed of 5. Desired speed is set equal to it.
		GlobalMembers.SubVector( ref m_vec3GenericVecVel, m_pBicho.GetPos(), m_vec3UltimaPos);
		m_fGenericVel = GlobalMembers.ModVector(m_vec3GenericVecVel);
		m_fGenericVelDeseada= m_fGenericVel;
		m_angGenericVelAng.SetResta(m_pBicho.GetAngulo(),m_angUltimoAngulo);
		// Stored only in rail mode and after use, so the next tick measures against this one.
		m_vec3UltimaPos = m_pBicho.GetPos();
		m_angUltimoAngulo.Set(m_pBicho.GetAngulo());
		}
	else
		{
		// Free mode reads the motor and drops the vertical component.
		m_vec3GenericVecVel = new TVector3(m_pBicho.GetMotor().GetVecVel().x,m_pBicho.GetMotor().GetVecVel().y,0);
		m_fGenericVel = 		m_pBicho.GetMotor().GetVel();
		m_fGenericVelDeseada =	m_pBicho.GetMotor().GetVelDeseada();
		m_angGenericVelAng.CopyFrom (m_pBicho.GetMotor().GetVelAng());
		}
}


void Run_GestionLibre()
{
	// Both modes run the same shared steps. The recoil curve runs only while a hit is active, and
	// AplicaParametros must come after every contribution has been computed.
	RunLibre_Suspension();
	RunLibre_Mamboleo();
	if(m_bRecibiendoImpacto)	RunLibre_RecibiendoDisparo();
	RunLibre_Extras();
	ActualizaPasajeros();
	AplicaParametros();
}

void Run_GestionRail()
{
	RunRailes_Suspension();
	RunRailes_Mamboleo();
	if(m_bRecibiendoImpacto)	RunRailes_RecibiendoDisparo();
	RunRailes_Extras();
	ActualizaPasajeros();
	AplicaParametros();
}

void RunLibre_Suspension(){
RunGenerico_Suspension();
}

void RunRailes_Suspension(){
RunGenerico_Suspension();
}

void RunGenerico_Suspension(){
TVector2 s = new TVector2();
float pendVert,pendLatIzq,dAlt;
float pitch=0.0f,roll=0.0f; 
float fAlturaChasis,Alt,anguloLong,anguloTrans; 
anguloLong = anguloTrans = 0.0f;
TVector2 vectActual;

 float sin,cos;
// Rotating by minus the heading takes world vectors into the vehicle frame.
Unity.Mathematics.math.sincos(-m_pBicho.GetAngulo().GetRadianes(), out sin, out cos);
vectActual = new TVector2(m_vec3GenericVecVel.x, m_vec3GenericVecVel.y);

// Acceleration is this tick's velocity minus the previous one.
GlobalMembers.SubVector(ref s, vectActual, m_vec2UltimoVectorVelocidad);
m_vec2UltimoVectorVelocidad=vectActual;

// Tangential is the component along the heading, normal the one across it.
m_fUltimaVelTangencial=vectActual.x*cos -vectActual.y*sin;
m_fUltimaVelNormal=vectActual.x*sin + vectActual.y*cos;

m_fUltimaAceleracionTangencial=s.x*cos -s.y*sin;
m_fUltimaAceleracionNormal=s.x*sin + s.y*cos;

// Both slopes are zero, so GEOM_CalcPlanoAngulos receives a flat plane, and dAlt equals the
// current height.
pendVert = pendLatIzq = 0;
dAlt = m_pBicho.GetPos().z;

UtilGeometry.GEOM_CalcPlanoAngulos(pendVert,pendLatIzq,ref pitch,ref roll);

// Target tilt is acceleration times factor, then clamped; for example, acceleration 2 with factor
// 3 gives 6, clamped to a maximum of 5.
anguloLong=m_fUltimaAceleracionTangencial* m_fFactorLongitudinal ;
anguloTrans=m_fUltimaAceleracionNormal*-m_fFactorTransversal;
if(anguloLong>m_fMaxAnguloLongitudinal)		
	{
	anguloLong=m_fMaxAnguloLongitudinal;
	}
if(anguloLong < -m_fMaxAnguloLongitudinal)		
	{
	anguloLong=-m_fMaxAnguloLongitudinal;
	}
if(anguloTrans>m_fMaxAnguloTransversal)		
	{
	anguloTrans=m_fMaxAnguloTransversal;
	}
if(anguloTrans<-m_fMaxAnguloTransversal)		
	{
	anguloTrans=-m_fMaxAnguloTransversal;
	}

// Targets larger than one step are reached by interpolation; smaller ones are applied directly
// further down.
if(Math.Abs(anguloLong) > m_fAceleracionLongitudinal){
	if(anguloLong>0.0f)	m_fIncAnimTransmisionLongitudinal=  m_fAceleracionLongitudinal; else
							m_fIncAnimTransmisionLongitudinal= -m_fAceleracionLongitudinal;
	m_fAnguloFinalLongitudinal=anguloLong;
	m_bInterpolacionLongitudinal=true;
	}
	else	m_bInterpolacionLongitudinal=false;

if(Math.Abs(anguloTrans) > m_fAceleracionTransversal )
	{
	if(anguloTrans>0.0f)	m_fIncAnimTransmisionTransversal=  m_fAceleracionTransversal; else
							m_fIncAnimTransmisionTransversal= -m_fAceleracionTransversal;
	m_fAnguloFinalTransversal=anguloTrans;
	m_bInterpolacionTransversal=true;
	} 
	else 
		m_bInterpolacionTransversal=false;

	////////////////////////////////
	// Interpolador longitudinal
if(m_bInterpolacionLongitudinal)
	{
	// Because the step follows the target's sign, passing the target clamps to it and ends the
	// interpolation; for example, current 1.0, step 0.5, target 1.2 gives 1.5, clamped to 1.2.
	m_fCurrAnguloLongitudinal+=m_fIncAnimTransmisionLongitudinal;
	if(m_fIncAnimTransmisionLongitudinal>0.0f
		&& m_fCurrAnguloLongitudinal>m_fAnguloFinalLongitudinal)
		{
		m_fCurrAnguloLongitudinal=m_fAnguloFinalLongitudinal;
		m_bInterpolacionLongitudinal=false;
		}
	else if(m_fIncAnimTransmisionLongitudinal<0.0f
		&& m_fCurrAnguloLongitudinal<m_fAnguloFinalLongitudinal)
		{
		m_fCurrAnguloLongitudinal=m_fAnguloFinalLongitudinal;
		m_bInterpolacionLongitudinal=false;
		}
	}
else
	{
	// A small target is taken at once.
	m_fCurrAnguloLongitudinal=anguloLong;
	}

	////////////////////////////////
	// Interpolador transversal
if(m_bInterpolacionTransversal)
	{
	m_fCurrAnguloTransversal+=m_fIncAnimTransmisionTransversal;
	if(m_fIncAnimTransmisionTransversal>0.0f
		&& m_fCurrAnguloTransversal>m_fAnguloFinalTransversal)
		{
		m_fCurrAnguloTransversal=m_fAnguloFinalTransversal;
		m_bInterpolacionTransversal=false;
		}
	else if(m_fIncAnimTransmisionTransversal<0.0f
		&& m_fCurrAnguloTransversal<m_fAnguloFinalTransversal)
		{
		m_fCurrAnguloTransversal=m_fAnguloFinalTransversal;
		m_bInterpolacionTransversal=false;
		}
	}
else
	{
	m_fCurrAnguloTransversal=anguloTrans;
	}

m_fAlfa=Base.RAD_2_DEG(pitch);
m_fBeta=Base.RAD_2_DEG(-roll);

Alt = m_pBicho.GetPos ().z; 

// With both slopes zero and dAlt equal to Alt, this reduces to minus the default chassis height.
fAlturaChasis = m_pBicho.GetPos().x * pendVert + m_pBicho.GetPos().y * pendLatIzq + dAlt - Alt - m_fAlturaChasisDefecto;
m_fCurrAlturaChasis = fAlturaChasis;
}

void RunLibre_Mamboleo(){
RunGenerico_Mamboleo();
}
void RunRailes_Mamboleo(){
RunGenerico_Mamboleo();
}
void RunGenerico_Mamboleo() {
	// Turns the bob phases into angles and a height; the outputs stay zero while idle.
	CalculaVerdaderosParamsMamboleo(out m_fAlfaMamboleo, out m_fBetaMamboleo, out m_fAlturaChasisMamboleo);
}
void RunLibre_Extras(){RunGenerico_Extras();}
void RunRailes_Extras(){RunGenerico_Extras();}
void RunGenerico_Extras(){}
void RunLibre_Disparando(){RunGenerico_Disparando();}
void RunRailes_Disparando(){RunGenerico_Disparando();}
void RunGenerico_Disparando(){}

void RunLibre_RecibiendoDisparo()		{RunGenerico_RecibiendoDisparo();}
void RunRailes_RecibiendoDisparo()		{RunGenerico_RecibiendoDisparo();}
void RunGenerico_RecibiendoDisparo()
{

// Samples both recoil curves at the shared tick; past T2 each of these calls clears
// m_bRecibiendoImpacto and returns 0.
m_fAnguloLongitudinalDisparo=GetFuncionLongitudinal(m_uTDisparo,TTipoEfecto.FX_IMPACTO);
m_fAnguloTransversalDisparo=GetFuncionTransversal(m_uTDisparo,TTipoEfecto.FX_IMPACTO);
m_fAlturaChasisDisparo=0.0f;

// Lift is tan(angle) times the lever length; for example, 5 degrees on a rear length of 10 gives
// about 0.87.
if(m_fAnguloLongitudinalDisparo>=0.0f)	m_fAlturaChasisDisparo+=(float)Math.Tan(Base.DEG_2_RAD(m_fAnguloLongitudinalDisparo))*m_fLarguraDetras;
else							m_fAlturaChasisDisparo+=(float)Math.Tan(Base.DEG_2_RAD(-m_fAnguloLongitudinalDisparo))*m_fLarguraDelante;
if(m_fAnguloTransversalDisparo>=0.0f)	m_fAlturaChasisDisparo+=(float)Math.Tan(Base.DEG_2_RAD(m_fAnguloTransversalDisparo))*m_fAnchuraIz;
else							m_fAlturaChasisDisparo+=(float)Math.Tan(Base.DEG_2_RAD(-m_fAnguloTransversalDisparo))*m_fAnchuraDer;

// Advances the counter after sampling, so the curve starts at t = 0, where it returns 0.
IncContadorEfecto(TTipoEfecto.FX_IMPACTO);

}





void SubRuns_Disparo(){
switch(m_EstadoDisparo)
	{
	case TEstadoDisparo.ST_DISP_PREDISPARO:			SubRun_PreDisparo();			break;
	case TEstadoDisparo.ST_DISP_DISPARANDO:			SubRun_Disparando();			break;
	case TEstadoDisparo.ST_DISP_SIN_HACER_NADA:									break;
	}
}



/// <summary>
/// Sweeps bullets across the arc prepared by SubRun_PreDisparo, one every m_uNumTicksActualAEsperar
/// ticks, and ends firing when both the sweep and the animation are done.
/// </summary>
void SubRun_Disparando()
{
CBala pBala=null;
TVector3 vPos=default(TVector3), vVec=default(TVector3), vPosVec=default(TVector3);
TSector pSector;
TAngulo aAnguloActual=default(TAngulo);

TInfoVehiculo pInfoEsp=(TInfoVehiculo)m_pBicho.GetInfoEspecial();

// Counts down every tick, whatever else happens.
m_iContadorAnimDisparo--;

// Without vehicle info, or once the sweep has covered the arc, only the end check below runs.
if((pInfoEsp!=null)&&(m_aAnguloGirado.EsMenorQue(m_aAnguloArcoRafagaAmetralladora)))
    {
    if(m_uTicksTrasLaUltimaBala>m_uNumTicksActualAEsperar)
    {
    // Turret offset with x scaled by the heading's cosine and y by its sine, then added to the
    // vehicle position.
    vPosVec = new TVector3(pInfoEsp.GetPosTorreta().x * m_pBicho.GetAngulo().Cos(), pInfoEsp.GetPosTorreta().y * m_pBicho.GetAngulo().Sin(), pInfoEsp.GetPosTorreta().z);
    GlobalMembers.AddVector(ref vPos, vPosVec, m_pBicho.GetPos());


    // Negating the swept angle moves the direction from +half arc toward -half arc as the sweep
    // grows.
    aAnguloActual.CopyFrom(m_aAnguloGirado);
    aAnguloActual.SetNegate();

    float s,cos;
	aAnguloActual.SinCos(out s, out cos);

    vVec.x = m_v3VectorDisparoInicial.x * (float)cos - m_v3VectorDisparoInicial.y * s;
    vVec.y = m_v3VectorDisparoInicial.x * (float)s   + m_v3VectorDisparoInicial.y * (float)cos;
    vVec.z = m_v3VectorDisparoInicial.z;

    // The point reached lies at the target's range, so the bullet is created at the swept point
    // itself.
    GlobalMembers.AddVector(ref vPosVec, vVec, vPos);
      

    
    pSector = m_pBicho.GetSector().GetMapa().FindSector(vPosVec);
  
    if(pSector!=null)
	{
		// z is snapped to the floor of the sector found there; points with no sector, or a height
		// jump of 15 or more from the target, are skipped.
		vPosVec.z=pSector.GetAltura(vPosVec);
		if(Math.Abs(m_vec3PosDestinoDisparo.z - vPosVec.z) < MAX_SALTO_Z_DE_BALA)
		{
		// The bullet class follows the vehicle's side; any other side makes no bullet.
		switch(m_pBicho.GetTipoBando())
		    {
		    case TipoBando.TBA_ALIADO: pBala= new CBalaAliada(); break;
		    case TipoBando.TBA_ALEMAN: pBala= new CBalaAlemana();break;
		    case TipoBando.TBA_NEUTRAL: pBala= new CBalaNeutral();break;
		    }
		
		// If Init or insertion into the world fails, the bullet is dropped and the tick count is
		// not reset, so the next tick tries again.
		if((pBala != null)&&(pBala.Init(m_pBicho,vPosVec,pSector,CImpacto.TTipoImpacto.METRALLETA,false,false,true,false,0) == 0)
			&&(Globals.g_pMundo.MeteBalaEnMundo(pBala) == 0))
		    {
		        pBala.Start(false);
			m_uTicksTrasLaUltimaBala=0;
		    }
		else pBala = null;
		}
	}
	
	}//if(m_uTicksTrasLaUltimaBala>m_uNumTicksActualAEsperar)
    else m_uTicksTrasLaUltimaBala++;

    // The sweep turns every tick, whether or not a bullet was made.
    m_aAnguloGirado.SetSuma(m_aAnguloGirado,m_aVelGiroRafaga);
	}
else{
    // Firing ends only once the animation countdown has also run out.
    if(m_iContadorAnimDisparo <=0) m_EstadoDisparo= TEstadoDisparo.ST_DISP_SIN_HACER_NADA;
    }
}


void SubRun_PreDisparo()
{
TVector3 vPos=default(TVector3), vVec, vIntermedio=default(TVector3);
TInfoVehiculo pInfoEsp=(TInfoVehiculo)m_pBicho.GetInfoEspecial();
float distancia;
// Switches to DISPARANDO at once, so this runs for exactly one tick per HazDisparo.
m_EstadoDisparo=TEstadoDisparo.ST_DISP_DISPARANDO;

// Shared with the recoil curve, so a running recoil restarts here.
m_uTDisparo=0;

vVec = new TVector3(pInfoEsp.GetPosTorreta().x* m_pBicho.GetAngulo().Cos() , pInfoEsp.GetPosTorreta().y * m_pBicho.GetAngulo().Sin(),pInfoEsp.GetPosTorreta().z);
    
GlobalMembers.AddVector(ref vPos, vVec, m_pBicho.GetPos());
GlobalMembers.SubVector(ref vIntermedio, m_vec3PosDestinoDisparo, vPos);

distancia= GlobalMembers.ModVector(vIntermedio);

// Arc subtended by a chord of the configured length at the target distance; for example, 40 at 200
// gives 2·atan(0.1) ≈ 11.4 degrees.
m_aAnguloArcoRafagaAmetralladora.SetRadianes(2.0f * Unity.Mathematics.math.atan(m_fLongBaseArcoRafagaMetralleta/(2.0f*distancia)));

//FIJO
float factorTime = (266.0f/ distancia);

TAngulo aAngulo=new TAngulo();
aAngulo.Set(m_aAnguloArcoRafagaAmetralladora);
aAngulo.SetDiv(2);
float s,cos;
aAngulo.SinCos(out s, out cos);


// Target offset turned by +half the arc in the horizontal plane, keeping its height, so the sweep
// starts at one edge.
m_v3VectorDisparoInicial.x =  vIntermedio.x * (float)cos - vIntermedio.y * (float)s;
m_v3VectorDisparoInicial.y =  vIntermedio.x * (float)s   + vIntermedio.y * (float)cos;
m_v3VectorDisparoInicial.z =  vIntermedio.z;

m_aAnguloGirado.SetZero();

// A large value, so the first DISPARANDO tick fires at once.
m_uTicksTrasLaUltimaBala=1000;
// The gap is scaled by 266/distance and truncated; for example, 5 ticks at distance 133 gives 10,
// and at 532 gives 2, so nearer targets get longer gaps.
m_uNumTicksActualAEsperar= (uint)(m_uNumTicksEntreBalaYBala * factorTime);
}





void SubRuns_Quieto(){
switch(m_EstadoQuieto){
		case TEstadoQuieto.ST_QUIETO_TRANSICION:	SubRun_MamboleoTransicion();	break;
		case TEstadoQuieto.ST_QUIETO_MAMBOLEO:		SubRun_Mamboleo();				break;
		case TEstadoQuieto.ST_QUIETO_SIN_HACER_NADA:								break;
		}
}




/// <summary>
/// Each phase moves by its own speed per tick, forward or back according to its flag; with the
/// default speeds the three motions drift out of step.
/// </summary>
void SubRun_Mamboleo()
{
if(m_bIncAlfaFuncionMamboleo){	m_aAlfaFuncionMamboleo.SetSuma(m_aAlfaFuncionMamboleo,m_aVelAlfaMamboleo);	}
 else						{	m_aAlfaFuncionMamboleo.SetResta(m_aAlfaFuncionMamboleo,m_aVelAlfaMamboleo);	}

if(m_bIncBetaFuncionMamboleo){	m_aBetaFuncionMamboleo.SetSuma(m_aBetaFuncionMamboleo,m_aVelBetaMamboleo);	}
 else						{	m_aBetaFuncionMamboleo.SetResta(m_aBetaFuncionMamboleo,m_aVelBetaMamboleo);	}

if(m_bIncAlturaFuncionMamboleo)	{	m_aAlturaFuncionMamboleo.SetSuma(m_aAlturaFuncionMamboleo,m_aVelVerticalMamboleo);	}
 else							{	m_aAlturaFuncionMamboleo.SetResta(m_aAlturaFuncionMamboleo,m_aVelVerticalMamboleo);	}
}//SubRun_Mamboleo


/// <summary>
/// Channels keep advancing like the bob until each reaches its locking sign; locked channels freeze
/// their phase.
/// </summary>
void SubRun_MamboleoTransicion()
{

if(!m_bBloqueoAlfaTransicion)
	{
	if(m_bIncAlfaFuncionMamboleo){   	m_aAlfaFuncionMamboleo.SetSuma(m_aAlfaFuncionMamboleo,m_aVelAlfaMamboleo);}
	else                            	m_aAlfaFuncionMamboleo.SetResta(m_aAlfaFuncionMamboleo,m_aVelAlfaMamboleo);
	
	if(m_bDecrementarAlfaTransicion){ if(m_aAlfaFuncionMamboleo.EsNegativo())											m_bBloqueoAlfaTransicion=true;}
	else							{if(m_aAlfaFuncionMamboleo.EsPositivo())											m_bBloqueoAlfaTransicion=true;}
   	}
if(!m_bBloqueoBetaTransicion)
	{
	if(m_bIncBetaFuncionMamboleo)	{m_aBetaFuncionMamboleo.SetSuma(m_aBetaFuncionMamboleo,m_aVelBetaMamboleo);}
	else							{m_aBetaFuncionMamboleo.SetResta(m_aBetaFuncionMamboleo,m_aVelBetaMamboleo);}
	
	if(m_bDecrementarBetaTransicion){if(m_aBetaFuncionMamboleo.EsNegativo())											m_bBloqueoBetaTransicion=true;}
	else							{if(m_aBetaFuncionMamboleo.EsPositivo())											m_bBloqueoBetaTransicion=true;}
	}
if(!m_bBloqueoAlturaTransicion)
	{
	if(m_bIncAlturaFuncionMamboleo)	{m_aAlturaFuncionMamboleo.SetSuma(m_aAlturaFuncionMamboleo,m_aVelVerticalMamboleo);}
	else							{m_aAlturaFuncionMamboleo.SetResta(m_aAlturaFuncionMamboleo,m_aVelVerticalMamboleo);}
	
	if(m_bDecrementarAlturaTransicion){if(m_aAlturaFuncionMamboleo.EsNegativo())										m_bBloqueoAlturaTransicion=true;}
	else							{if(m_aAlturaFuncionMamboleo.EsPositivo())											m_bBloqueoAlturaTransicion=true;}
	}
// Bobbing stops only after all three channels have locked.
if(m_bBloqueoAlfaTransicion && m_bBloqueoBetaTransicion && m_bBloqueoAlturaTransicion) m_EstadoQuieto=TEstadoQuieto.ST_QUIETO_SIN_HACER_NADA;
}



void AplicaParametros()
{
TAngulo angAlfa =new TAngulo(), angBeta=new TAngulo();

// Pitch is the sum, in degrees, of bob (converted from radians), suspension, plane, recoil and the
// fixed offset; roll sums the same terms but subtracts the suspension tilt.
angAlfa.SetGrados(Base.RAD_2_DEG(m_fAlfaMamboleo) + m_fCurrAnguloLongitudinal + m_fAlfa + m_fAnguloLongitudinalDisparo + m_fAlfaDefecto);
angBeta.SetGrados(Base.RAD_2_DEG(m_fBetaMamboleo) - m_fCurrAnguloTransversal + m_fBeta + m_fAnguloTransversalDisparo + m_fBetaDefecto);
	
m_pBicho.Anim_SetGiraSuspension(angAlfa,angBeta);
// Height is the sum of bob, suspension and recoil lift.
m_pBicho.Anim_SetElevaSuspension(m_fAlturaChasisMamboleo + m_fCurrAlturaChasis + m_fAlturaChasisDisparo);
}


void ReadVars()
{
}


/// <summary>
/// Three-phase recoil curve for tick t, scaled by the hit's longitudinal weight. Past T2 it ends
/// the given effect and returns 0.
/// </summary>
float GetFuncionLongitudinal(uint t, TTipoEfecto efecto)
{
    float fRetorno;
    float fTmp=(float)t;
    float ftAux,ftAux2;

		if(t < m_uT0)
		{
			ftAux=fTmp;
			// Rises from 0 at t = 0 toward the configured fraction of the maximum at T0.
			ftAux2=m_fAnguloLongitudinalMaximo * (1-1/(float)Math.Pow(m_fBaseFase0Longitudinal,ftAux));
			fRetorno = m_fMultiplicadorLongitudinal*ftAux2;
		}
		else if(t< m_uT1)
		{
		// Counting down from T1 makes the fall mirror the rise: at t = T0 the value equals the end
		// of the rise, and at T1 it is 0.
		ftAux=(float)m_uT1-fTmp;
			ftAux2=m_fAnguloLongitudinalMaximo * (1-1/(float)Math.Pow(m_fBaseFase1Longitudinal,ftAux));
			fRetorno = m_fMultiplicadorLongitudinal*ftAux2;
		}
		else if(t<m_uT2)
		{
		// Damped sine whose amplitude moves linearly from the initial to the final value over T2 -
		// T1 ticks; for example, 2 to 0 over 20 ticks gives an amplitude of 1 at the tenth tick.
		ftAux=fTmp-(float)m_uT1;
		ftAux2= -Unity.Mathematics.math.sin(ftAux*m_fT2Angulo) * 
				(ftAux*(m_fAmplitudFinalLongitudinal-m_fAmplitudInicialLongitudinal)/(float)(m_uT2-m_uT1) + m_fAmplitudInicialLongitudinal);
		fRetorno = m_fMultiplicadorLongitudinal*ftAux2;
		}
		else {
				// Past T2 the effect ends: either the firing state or the impact flag is cleared,
				// and 0 is returned.
				switch(efecto)
					{
					case TTipoEfecto.FX_DISPARO:	m_EstadoDisparo= TEstadoDisparo.ST_DISP_SIN_HACER_NADA; break;
					case TTipoEfecto.FX_IMPACTO:	m_bRecibiendoImpacto= false; break;
					}
				fRetorno=0.0f;
				}
return fRetorno;
}

/// <summary>
/// Same curve for the transversal channel, using its own maximum, bases, amplitudes and weight.
/// </summary>
float GetFuncionTransversal(uint t, TTipoEfecto efecto)
{
    float fRetorno;
    float fTmp=(float)t;
    float ftAux,ftAux2;
	if(t < m_uT0)
	{
	ftAux=fTmp;
		ftAux2 = m_fAnguloTransversalMaximo * (1-1/(float)Math.Pow(m_fBaseFase0Transversal,ftAux));
		fRetorno = m_fMultiplicadorTransversal* ftAux2;
	}
	else if(t<m_uT1)
	{
	ftAux=(float)m_uT1-fTmp;
		ftAux2 = m_fAnguloTransversalMaximo * (1-1/(float)Math.Pow(m_fBaseFase1Transversal,ftAux));
		fRetorno = m_fMultiplicadorTransversal* ftAux2;
	}
	else if(t<m_uT2)
	{
	ftAux=fTmp-(float)m_uT1;

	ftAux2=-Unity.Mathematics.math.sin(ftAux*m_fT2Angulo)*
		(ftAux*(m_fAmplitudFinalTransversal-m_fAmplitudInicialTransversal)/(float)(m_uT2-m_uT1)+m_fAmplitudInicialTransversal);
	fRetorno = m_fMultiplicadorTransversal* ftAux2;
	}
	else {
			switch(efecto)
				{
				case TTipoEfecto.FX_DISPARO:	m_EstadoDisparo= TEstadoDisparo.ST_DISP_SIN_HACER_NADA; break;
				case TTipoEfecto.FX_IMPACTO:	m_bRecibiendoImpacto= false; break;
				}
			fRetorno=0;
			}


return fRetorno;
}

void IncContadorEfecto(TTipoEfecto efecto)
{
switch(efecto)
	{
	case TTipoEfecto.FX_DISPARO:	m_uTDisparo++; break;
    case TTipoEfecto.FX_IMPACTO:
        // Impacts advance twice as fast during the rise; for example, T0 10 is covered in 5
        // samples (0, 2, 4, 6, 8) before t reaches 10.
        m_uTDisparo += (m_uTDisparo < m_uT0) ? (uint)2 : (uint)1;
        break;
	}
}




////////////////////////////////////
void GestionExplotando()
{
// Acts only while initialised, bound and exploding.
if(IsOk()==true && m_pBicho!=null && m_bExplotando==true){
	switch(m_enmEstadoExplotando)
		{
		case TEstadoExplotando.EXPL_ST_PARANDO:			GestionExplotando_Parando();         break;	
		case TEstadoExplotando.EXPL_ST_EXPLOTANDO:	 	GestionExplotando_Explotando();      break;	
		}
	}
}/////////////////////////////////////



//////////////////////////////////////////
void GestionExplotando_Parando()
{
TVector3 v;
// Waits until the motor stops running, then spawns the effect once and moves on to EXPLOTANDO.
if (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
	{
	m_enmEstadoExplotando = TEstadoExplotando.EXPL_ST_EXPLOTANDO;
	v = m_pBicho.GetPos();
	// The effect is placed at half the collision height above the base.
	v.z += m_pBicho.GetVolColision().GetAltura() / 2;
	TRegistroTiposExplosionGrafica.InsertaExplosionGraficaEnMundo(v, m_pBicho.GetSector(), TTipoExplosionGrafica.EXPLO_GRA_EXPLOSION_TANQUE,
						UtilVehiculos.UTV_PuntoDentroDeAlgunVehiculo(v, m_pBicho.GetSector()));
    PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('E','X','B','2'),		m_pBicho.GetPos(),m_pBicho.m_nEscenario,m_pBicho.GetToken(),VOL_SONIDO);
	}
}//GestionExplotando_Parando
///////////////////////////////////////


/////////////////////////////////
void GestionExplotando_Explotando()
{
// Counts frames 0 to m_uFrameDePonerAni, so a value of 3 takes four ticks; at exactly that frame,
// the optional animation swap starts its sequence and countdown.
if (m_uCntrExplosionLlamas <= m_uFrameDePonerAni)
    {
	if(m_uCntrExplosionLlamas==m_uFrameDePonerAni&&m_bHacerCambioAni==true)
	    {
		m_pBicho.Anim_CargaFicheroAni(m_pszFicheroAniExplosion);
		m_pBicho.Anim_SetSecLibre(m_uSecExplosion,-1f,1f);
		m_uCntrExplosionado=(uint)m_pBicho.Anim_GetLongitudSecuencia(m_uSecExplosion);
	    }
	m_uCntrExplosionLlamas++;
    } 
else   	
	{
	// Testing for zero first keeps the uint from wrapping. Without an animation swap the countdown
	// is zero, so the explosion ends on the first tick after the frame count.
	if(m_uCntrExplosionado==0 || --m_uCntrExplosionado==0)m_bExplotando=false;
	}
}//GestionExplotando_Explotando



										/*************************************
											ZONA CALCULOS-ACCIONES
										***************************************/
/////////////////////////////////////////////
void ActualizaPasajeros()
{
// Seat positions are local to the vehicle; each inside passenger is placed in world space with the
// vehicle's full tilt every tick.
CLinkedListIterator<TPasajero> pIter=new CLinkedListIterator<TPasajero>
			                                (m_pBicho.GetHabitaculo().GetListaPasajeros(),true);

TPasajero p;

TVector3 vPos, vPosResultado=default(TVector3);
TAngulo aAngActual=new TAngulo(), aAngResultado=new TAngulo(),aAngGenerico=new TAngulo();

float alf, beta;

float[][] fMatriz = new float[][] { new float[3], new float[3], new float[3] };




for(/**/;pIter.IsAtEnd==false;pIter++)
	{
	p=(TPasajero)pIter;


	if(p.bEntrando==false)		// Sólo actualizamos la posición de los pasajeros que estén dentro
		{		
		vPos=p.pAsiento.vec3PosDentro;
		
		aAngActual.Set(p.pAsiento.angAnguloEnHabitaculo);
		aAngGenerico.CopyFrom(m_pBicho.GetAngulo());
		
		UtilVehiculos.UTV_Local2Mundo(
			vPos,
			aAngActual,
			m_pBicho.GetPos(),
			m_pBicho.GetSector(),
			aAngGenerico,
			ref vPosResultado,
			ref aAngResultado);
		
		
		// Total pitch and roll in radians: the bob terms are already in radians, and the degree
		// terms are converted.
		alf=m_fAlfaMamboleo+Base.DEG_2_RAD(m_fCurrAnguloLongitudinal + m_fAlfa + m_fAlfaDefecto);
		beta=m_fBetaMamboleo+Base.DEG_2_RAD(m_fCurrAnguloTransversal + m_fBeta + m_fBetaDefecto);
		
		vPos = p.pAsiento.vec3PosDentro;
		// The seat is lifted by the resting chassis height before rotating, so the tilt pivots
		// about the vehicle origin below the seat.
		vPos.z +=  m_fAlturaChasisDefecto;
		
		aAngActual.CopyFrom(p.pAsiento.angAnguloEnHabitaculo);
		
		
		
	 float pan=m_pBicho.GetAngulo().GetRadianes();
	
	float nX,nY,nZ,xA1,	yA1,	zA1;
	float ux,uy,uz;

   float sinA,cosA;
	float xRot,yRot,zRot;

	Unity.Mathematics.math.sincos(alf, out sinA, out cosA);
	ux=cosA;
	uy=0f;
	uz=sinA;

	// Pitch is a rotation by alf in the x-z plane; (cosA, 0, sinA) is where the forward axis lands
	// after it.
	xA1= vPos.x * cosA - vPos.z * sinA;
	yA1 = vPos.y;
	zA1=  vPos.x * sinA + vPos.z * cosA;
	
	 Unity.Mathematics.math.sincos(-beta, out sinA, out cosA);
	 // Roll by -beta about that pitched forward axis.
	 CalcMatrixGiroEjeArb(ref fMatriz,cosA,sinA,ux,uy,uz);
	
	xRot= xA1*fMatriz[0][0]+yA1*fMatriz[0][1]+zA1*fMatriz[0][2];
	yRot= xA1*fMatriz[1][0]+yA1*fMatriz[1][1]+zA1*fMatriz[1][2];
	zRot= xA1*fMatriz[2][0]+yA1*fMatriz[2][1]+zA1*fMatriz[2][2];
	
	// Yaw by the heading, then move to the vehicle's position.
	Unity.Mathematics.math.sincos(pan, out sinA, out cosA);
	
     nX= xRot*cosA-yRot*sinA;
	nY= xRot*sinA+yRot*cosA;
	nZ= zRot;

    vPosResultado.x = nX + m_pBicho.GetPos().x;
    vPosResultado.y = nY + m_pBicho.GetPos().y;
    // The chassis offset is applied after removing the resting height added above.
    vPosResultado.z = nZ + m_pBicho.GetPos().z  + m_fCurrAlturaChasis -  m_fAlturaChasisDefecto;

	aAngResultado.SetSuma(aAngActual,m_pBicho.GetAngulo());

	// A passenger in a different scene is teleported, using a sector found near the result;
	// otherwise position and angle are set directly.
	if(p.pBicho.m_nEscenario!=m_pBicho.m_nEscenario)
		{
	TSector pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(),vPosResultado,m_pBicho.GetSector());
	p.pBicho.Teleport(vPosResultado,aAngResultado,(uint)m_pBicho.m_nEscenario,pSector,true);
	p.pBicho.SetSector(null);
		}
    else
    	{
	    p.pBicho.SetPos(vPosResultado);			// Colocamos el bicho de forma absoluta
		p.pBicho.SetAngulo(aAngResultado);
    	}
		// Passengers get the full tilt for their seat pose, plus the pitch without the bob for
		// their own lean.
		p.pBicho.Anim_SetInclinacionHumanoEnVehiculo(alf,beta);

		p.pBicho.Anim_SetInclinacionHumano(Base.DEG_2_RAD(m_fCurrAnguloLongitudinal+m_fAlfa+m_fAlfaDefecto));

	
		}// if(p.bEntrando==false)
	
	} // for(...)
}//ActualizaPasajeros

///////////////////////////////

void CalculaVerdaderosParamsMamboleo(out float pfAlfa, out float pfBeta, out  float pfAltura)
{
float temp;
pfAlfa=0;	pfBeta=0; pfAltura=0f;

// Also active during the transition. Tilt is atan(rise / length); with the defaults at a peak,
// alfa is atan(3.05/100) ≈ 0.0305 rad, beta is atan(2.28/33.75) ≈ 0.0675 rad, and the height is
// 2.28.
if(m_EstadoQuieto!=TEstadoQuieto.ST_QUIETO_SIN_HACER_NADA)
    {
	temp = m_fAlturaMaximaMamboleoLongitudinal * Unity.Mathematics.math.sin(m_aAlfaFuncionMamboleo.GetRadianes());
	pfAlfa = Unity.Mathematics.math.atan(temp/m_fLongMamboleoAlfa);
	
	temp = m_fAlturaMaximaMamboleoTransversal * Unity.Mathematics.math.sin(m_aBetaFuncionMamboleo.GetRadianes());
	pfBeta = Unity.Mathematics.math.atan(temp/m_fLongMamboleoBeta);
	
	pfAltura = m_fAlturaMaximaPlataformaMamboleo * Unity.Mathematics.math.sin(m_aAlturaFuncionMamboleo.GetRadianes());
    }
}


/// <summary>
/// Axis-angle rotation matrix for a unit axis, with the axis's y component taken as zero: uy is not
/// read, which matches the (cosA, 0, sinA) axis the caller passes.
/// </summary>
void CalcMatrixGiroEjeArb(ref float[][] fMatrix,float cosa,float sina,float ux, float uy, float uz)
{
float aAux=  1.0f - cosa;
	fMatrix[0][0]= (aAux * ux * ux) + cosa;
	fMatrix[0][1]= -uz * sina;
	fMatrix[0][2]= (ux * uz * aAux);

	fMatrix[1][0]= uz * sina;
	fMatrix[1][1]= cosa;
	fMatrix[1][2]= -ux * sina;

	fMatrix[2][0]= uz * ux * aAux;
	fMatrix[2][1]= ux * sina;
	fMatrix[2][2]= (aAux * uz * uz) + cosa;
}


/// <summary>
/// Burst states: HazDisparo enters PREDISPARO, the next tick moves to DISPARANDO, and firing
/// returns to doing nothing after the sweep and animation finish.
/// </summary>
private enum TEstadoDisparo
{
	ST_DISP_SIN_HACER_NADA,
	ST_DISP_PREDISPARO,
	ST_DISP_DISPARANDO
}

/// <summary>
/// Explosion runs PARANDO until the motor stops, then EXPLOTANDO until the countdown ends.
/// </summary>
private enum TEstadoExplotando
{
	EXPL_ST_PARANDO,
	EXPL_ST_EXPLOTANDO
}

/// <summary>
/// Idle bob states: ComienzaMamboleo enters MAMBOLEO, FinalizaMamboleo enters TRANSICION, and full
/// locking returns to doing nothing.
/// </summary>
private enum TEstadoQuieto
{
	ST_QUIETO_SIN_HACER_NADA,
	ST_QUIETO_MAMBOLEO,
	ST_QUIETO_TRANSICION
}

/// <summary>
/// Chooses which state the curve functions clear past T2 and how fast IncContadorEfecto advances.
/// </summary>
private enum TTipoEfecto
{
	FX_DISPARO,
	FX_IMPACTO
}

/// <summary>
/// Picks the velocity source: position differences on rails, or the motor in free mode.
/// </summary>
private enum TTipoGestion
{
	GESTION_RAILES,
	GESTION_LIBRE
}

}//CGestorAnimBarcaza
