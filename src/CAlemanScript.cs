/*
 * Declares the fixed tuning values and the per-instance state of a CCompor-derived class: tick
 * counts, angle margins in degrees, plain and squared distances, numeric state codes and bit
 * flags. It also declares the fields that hold current states, timers, targets and positions.
 * Several field groups share a suffix with a group of constants, such as CTC, AYA or IDO. For
 * those groups, the initial state or flag value is one of the matching constants. The constructor
 * only clears m_bOk, and every other field takes its initializer or its language default.
 */
using UnityEngine;


public partial class CAlemanScript : CCompor
{
  /// <summary>
  /// The default angle is an int while the sweep limit beside it is a float, so any arithmetic
  /// mixing the two is done in float.
  /// </summary>
  private const int DEFAULT_VISTA_ESPECIAL_ANG_DEG = 15;
  private const float DEFAULT_VISTA_ESPECIAL_ANG_DEG_MAX_BARRIDO_DEFECTO = 45f;  		// Apunta a la derecha y a la izquierda 45º.
  private const int NUM_TICKS_INMUNE_TRAS_IMPACTO = 10;
  /// <summary>
  /// Squared value: 160000 is 400 × 400, so when compared against a squared distance it stands for
  /// a plain distance of 400 units without needing a square root per check.
  /// </summary>
  private const uint VIGIA_UMBRAL_DIST2_A_TARGET_PISTOLA_CANON = 160000u;

  /// <summary>
  /// Only two FCTC_ values exist: zero for no flag and the single bit 0x0001, and m_uFlagsCTC
  /// starts at FCTC_NULO.
  /// </summary>
  const uint FCTC_NULO = 0x0000;
  const uint FCTC_LEVANTATE_Y_ANDA = 0x0001;

  /// <summary>
  /// FAYA_ values are single bits (1, 2, 4, 8), so several can be held at once in one flag word
  /// with bitwise OR and tested one by one with AND.
  /// </summary>
  const uint FAYA_NULO = 0x0000;
  const uint FAYA_LEVANTATE_Y_ANDA = 0x0001;
  const uint FAYA_LEVANTANDOSE = 0x0002;
  const uint FAYA_MIRANDO_ALREDEDOR =  0x0004;
  const uint FAYA_TOCA_SONIDO = 0x0008;



  /// <summary>
  /// Unlike the flag constants, ECTC_ and EAYA_ are consecutive numbers 0 to 5 and 0 to 4, so each
  /// names one whole state and they cannot be combined: ECTC_CAYENDO_DE_PIE |
  /// ECTC_CAYENDO_ARRODILLADO gives 3, which is ECTC_EN_SUELO.
  /// </summary>
  const uint ECTC_NULO = 0;
  const uint ECTC_CAYENDO_DE_PIE = 1;
  const uint ECTC_CAYENDO_ARRODILLADO = 2;
  const uint ECTC_EN_SUELO = 3;
  const uint ECTC_LEVANTANDOME = 4;
  const uint ECTC_MIRANDO_A_LOS_LADOS = 5;

  const uint EAYA_NULO = 0;
  const uint EAYA_SER_ATADO = 1;
  const uint EAYA_ESTAR_ATADO = 2;
  const uint EAYA_LEVANTANDOME = 3;
  const uint EAYA_MIRANDO_ALREDEDOR = 4;

  /// <summary>
  /// Together these bound a tick range of 1300 to 1700, a spread of 400, and the MIN value must
  /// stay at or below the MAX value for the range to be non-empty.
  /// </summary>
  private const uint MIN_TICKS_COMPROBACION_PENDIENTES = 1300;
  private const uint MAX_TICKS_COMPROBACION_PENDIENTES = 1700;
  /// <summary>
  /// Public constants are readable from other classes as CAlemanScript.TICKS_HASTA_EXPLOSION and so
  /// on, and C# copies a const's value into each compiled use, so code in another assembly keeps
  /// the old value until it is rebuilt.
  /// </summary>
  public const uint TICKS_HASTA_EXPLOSION = 10u;
  public const float RADIO_EXPLOSION_EXTERIOR = 100;
  public const float VOLUMEN_SONIDO = 0.8f;
  public const int NUMTICKSATENTOAAPOSTADOS = 500;
  public const int DEFAULT_VISTA_ESPECIAL_DISTANCIA = 1000;  // Distancia del cono de vista especial por defecto.	
  public const int TIEMPO_ENCARANDO_FALLADOBUSCANDO_DIS = 100;

  /// <summary>
  /// ANG_MARGEN_ENCARADO, ANG_MARGEN_ENCARAR, ANG_MARGEN and
  /// ANGULO_MARGEN_ENCARAR_ARMA_ESTATICA_DEG are four separate constants that all equal 5 degrees,
  /// and changing one leaves the others as they are.
  /// </summary>
  private const float ANG_MARGEN_ENCARADO = 5f;
  private const float MAX_CONTADOR_NERVIOSISMO = 20f;
  private const int TIEMPO_ADMIRACION_DIF = 15;
  const int TIEMPO_DE_ESPERA_PARA_DISPARO_SOY_FRANCOTIRADOR = 125;
  const int TIEMPO_MIRANDO_FIJO = 30;
  const int TIEMPO_MIRANDO_FIJO2 = 125;
  private const int TIEMPO_SORPRESA_ATE = 25;
  private const int TIEMPO_MIRANDO_FIJO_ATE = 150;
  private const int TIEMPO_SORPRESA_ATD = 25;
  private const int TIEMPO_MIRANDO_FIJO_ATD = 150;
  /// <summary>
  /// Squared value: 40000 is 200 × 200, a plain distance of 200 units.
  /// </summary>
  private const float DIST2_MINIMA_PARA_FRANCOTIRADOR_USAR_PISTOLA = 40000f;

  /// <summary>
  /// These codes run 0 to 3 and are not single bits: E_MIRA_A_POS_IDO | E_VE_A_POS_IDO equals 3,
  /// the same as E_TE_DEJO_DE_DISTRAER, so only one can be stored at a time without ambiguity.
  /// </summary>
  const uint E_NULO_IDO = 0;
  const uint E_MIRA_A_POS_IDO = 1;
  const uint E_VE_A_POS_IDO = 2;
  const uint E_TE_DEJO_DE_DISTRAER = 3;

  /// <summary>
  /// Written in hex like flags, but 0, 1 and 2 are consecutive, so ST_IDO_ESPERANDO is its own
  /// state and not a combination, and m_uEstadoIDO starts at ST_IDO_INACTIVO.
  /// </summary>
  const uint ST_IDO_INACTIVO = 0x0000;
  const uint ST_IDO_YENDO = 0x0001;
  const uint ST_IDO_ESPERANDO = 0x0002;

  private const string MARCA_TIEMPO_CORTAR_ALAMBRADA = "CORTA_ALAMBRADA";

  private const float ANG_MARGEN_ENCARAR = 5f;
  private const int TIEMPO_ADMIRACION_DIS = 15;

  private const int TIEMPO_ADMIRACION_DIQ = 15;
  private const int TIEMPO_MIRANDO_ALREDEDOR = 40;

  private const float ALTURA_CABEZA_TARGET = 20.0f;
  private const float DIST_BASE = 400.0f;

  const uint TICKS_MIRANDO_ALREDEDOR = 100;
  const int TIEMPO_ENTRE_ORDENES_DE_DISPARO_VIGIA = 100;

  private const float ANGULO_MARGEN_ENCARAR_ARMA_ESTATICA_DEG = 5f;

  private const int TIEMPO_ESPERANDO_TRAS_DISPARO = 40;
  private const int TIEMPO_BUSCANDO_ENEMIGO = 50;
  private const int TIEMPO_GIRANDO_HACIA_SONIDO = 50;
  private const int TIEMPO_PEGOTE_SORPRESA = 50;

  /// <summary>
  /// 0xffffffff is uint.MaxValue, the largest value a uint timer can hold, so no uint tick count
  /// can exceed it.
  /// </summary>
  const uint TIEMPO_INFINITO_BEBIENDO = 0xffffffff;   // El alemán se queda bebiendo infinitamente
  const uint TICKS_QUIETO_TRAS_PERDER_DE_VISTA = 5;

  private const int TIEMPO_MIRANDO_AL_PERRO = 125;
  private const int TIEMPO_PRORROGA_MIRANDO_AL_PERRO = 50;

  const uint NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS = 3000;

  const int TICKS_TRAZA_NARANJA_DESVANECIENTE = 25;


  // AtentoEnTransicion
  const int TIEMPO_SORPRESA_ATT = 25;     

  const int TIEMPO_ESPERANDO_JUNTO_ALEMAN_ATONTADO = 69;
  const int TIEMPO_FANTASMEANDO = 1;
  const float DIST_CALC_PUNTO = 50.0f;
  /// <summary>
  /// Squared value: 100 is 10 × 10, a plain distance of 10 units, and DIST2_MAX_ROMPE_SENUELO
  /// further down has the same value.
  /// </summary>
  const float DIST2_ERROR_POS_INCIAL = 100.0f;

  const float DIST_PARA_MIRAR_CADAVER = 10.0f;
  /// <summary>
  /// Squared value: 90000 is 300 × 300, a plain distance of 300 units.
  /// </summary>
  const float DIST2_PARA_REGANAR_A_MISIONERO_SIN_SALIR_DEL_SITIO = 90000.0f;

  private const float DIST_MAS_ALLA_CADAVER = 40.0f;
  const int TIEMPO_SORPRESA_ATC2 = 15;


  private const int TICKS_PARPADEO_MUERTOS = 50;


  const int TIEMPO_EN_MODO_CAE_TRAMPA_CABLE = 200;

  const int TIEMPO_SORPRESA_ATC = 20;

  private const float ALTURA_BURRA = 200f;


  // Atento en Movimiento
  const int TIEMPO_MIRANDO_EN_PX = 25;
  const int TIEMPO_SORPRESA_AEA = 50;
  const int TICKS_ESPERA_MIRANDO_AEA = 200;

  const int TIEMPO_SORPRESA_FGP = 50;
  const int TICKS_ESPERA_MIRANDO_FGP = 200;

  const int TICKS_MIRANDO_FIJO = 100;

  private const float RADIO_EXPLOSION_INTERIOR = 200;




  // Atento en Movimiento
  const int TIEMPO_ESPERA_TRAS_LANZAR = 40;
  /// <summary>
  /// This int constant and the public uint TICKS_HASTA_EXPLOSION both hold 10 but are independent
  /// constants of different types.
  /// </summary>
  const int TICKS_HASTA_EXPLOTAR_GRANADA = 10;

  // Atento en Movimiento
  const int TICKS_ESPERA_TRAS_LANZAR = 15;
  /// <summary>
  /// PRIMERA_VEZ, SEGUNDA_VEZ and TERCERA_VEZ are the consecutive numbers 0, 1 and 2 written in
  /// hex, so they count an ordinal rather than mark bits.
  /// </summary>
  const uint PRIMERA_VEZ = 0x0000;
  const uint SEGUNDA_VEZ = 0x0001;
  const uint TERCERA_VEZ = 0x0002;

  private const float ANG_MARGEN = 5f;
  private const int ANI_TIEMPO_ESCUCHANDO_CHIVATAZO_DE_NINO = 15;
  private const int CANT_VERTICES_A_MIRAR = 2;
  /// <summary>
  /// Squared values: 900 is 30 × 30 and the 100 below is 10 × 10, plain distances of 30 and 10
  /// units.
  /// </summary>
  private const float DIST2_EN_RANGO = 900;
  private const float DIST2_MAX_ROMPE_SENUELO = 100;


  /// <summary>
  /// Squared value of 1.0, which is also a plain distance of 1 unit, since 1 × 1 = 1.
  /// </summary>
  private const float DIST2_PARA_CAMBIO_POS = 1.0f;
  private const float DIST_DEL_POLIGONO = 30;
  private const float DIST_DE_PISADA = 10;
  private const float DIST_MAS_ALLA_DE_SENUELO = 20.0f;
  const uint FRAMES_ESPERANDO_JUNTO_BOTELLA = 50;
  const uint FRAMES_PARADO_AL_FINAL = 1000;
  /// <summary>
  /// These MIN_ and MAX_ pairs bound three ranges: 1 to 3 shots, 1 to 5 for the short case and 5 to
  /// 15 for the normal one, and the short maximum and the normal minimum are both 5.
  /// </summary>
  const int MAX_CANT_DISPAROS = 3;
  const int MIN_CANT_DISPAROS = 1;
  const int MIN_RAND_CORTO = 1;
  const int MIN_RAND_NORMAL = 5;
  const int MAX_RAND_CORTO = 5;
  const int MAX_RAND_NORMAL = 15;
  const uint MAX_TICKS_MIRANDO_ALREDEDOR = 150;
  const float MIN_LONGITUD_PERMITIDA = 600f;
  const float MULTIPLICADOR_DIST = 4;
  const int NUMERO_DE_VEZ_EN_LA_QUE_ROMPER_EL_SENUELO = 3;
  const uint TICKS_ANIM_GOLPE = 25;
  const int TICKS_EN_AGACHADO = 375;
  const uint TICKS_HASTA_OTRO_GOLPE = 40;
  const int TICKS_PEGOTE = 50;
  const uint TICK_MIRANDO_ALREDEDOR = 85;
  const uint TIEMPO_BORRACHO = 150;

  const int TIEMPO_ENTRE_GRITOS = 100;
  const int TIEMPO_ESPERANDO_MOLOTOV = 250;
  const uint TIEMPO_ESPERA_JUNTO_TELEFONO = 50;
  const int TIEMPO_MIRANDO_EN_VERTICE = 40;
  const uint TIEMPO_MIRANDO_FIJO_AAA = 100;
  const int TIEMPO_PEGOTE = 50;
  const int TIEMPO_SORPRESA_ASE = 15;
  const int TIEMPO_SORPRESA_ATF = 15;
  const int TIEMPO_SORPRESA_ATG = 15;
  const int TIEMPO_SORPRESA_ATH = 15;
  const int TIEMPO_SORPRESA_ATM = 15;
  const int TIEMPO_SORPRESA_ATP = 15;
  const float VEL_SIGUE_RAPIDO = 5.5f;

  const int TIEMPO_ENCARANDO_AYS = 5;



  const int TICKS_PEGOTE_CUENTA_ATRAS = 50;
  /// <summary>
  /// FAT_ values 0 to 3 are consecutive phases, not bits, and m_uFaseAnimFumar starts at FAT_NULO.
  /// </summary>
  const uint FAT_NULO = 0x0000;
  const uint FAT_PRINCIPIO = 0x0001;
  const uint FAT_MEDIO = 0x0002;
  const uint FAT_FINAL = 0x0003;


  // Estados.
  TEstadoGlobal m_EstadoGl;
  TEstadoIndep m_EstadoIn;
  TEstadoScript m_EstadoSc;
  TEstadoInvasion m_EstadoIv;
  TEstadoPatru m_EstadoPa;
  TSubEstadoIndep m_SubEstadoIn;
  TSubEstadoScript m_SubEstadoSc;
  TSubEstadoInvasion m_SubEstadoIv;

  //Objetos
  CVigilador m_pVigilador = null;
  CGestorDisparador m_pDisparador;
  string m_szAniInicial;
  CMuerte m_pMuerte;
  CGestorMovimiento m_pGMov;
  TNerviosismo m_Nerviosismo;
  uint m_TicksParaRecuperarLaCalma;
  uint m_uParGlobalTicksParaCalma;
  /// <summary>
  /// Set to 0 explicitly, the same value it would get by default.
  /// </summary>
  uint m_uFlags = 0;
  bool m_bEscanearPorOrdenTL_PONTE_A_ESCANEAR;
  uint m_uFlagsListas;

  /// <summary>
  /// Fields initialized with new get a fresh object per instance, created before the constructor
  /// body runs, so at construction no two instances share these lists, descriptors or target
  /// records.
  /// </summary>
  TINFO_ALESCRIPT m_InfoAlescript = new TINFO_ALESCRIPT();
  CLinkedListPtr<CBicho> m_ListaAlemanesEnCaminoATP = new CLinkedListPtr<CBicho>();
  CGestorAnimPeaton m_pGestorAnimPeaton;
  CBicho m_pEnElQueSeAposta = null;
  CBicho m_pBichoAcechandoSigiloso = null;

  bool m_bPrimerTickEnfunda;
  int m_iTimerEnfundar;
  CRandom m_pRandom = null;
  string m_szPosPredefInicial;
  TDescriptorPosicion m_descPosDondeMeQuitaronElUniforme = new TDescriptorPosicion();
  CGestorEstadosLogicos.TEstadoLogico m_EstadoLogicoInicial;
  bool m_bEmpiezaEnInvasion = false;
  uint m_uNumGranadas = 0;
  IdArma.Val m_uIdArmaNormal;
  IdArma.Val m_uArmaAntesDeAtontado;
  TDescriptorPosicion m_DescPosScYAP = new TDescriptorPosicion();
  uint m_uNumAlemanesMeHanVistoATP = 0;
  TDescriptorPosicion m_TDescriptorPosicion_temp = new TDescriptorPosicion();
  uint m_uTimerPendiente = 0;
  uint m_uSecuenciaPuesta = 0;
  bool m_bSoyIgnifugo = false;
  int m_iNumTicksAParpadear;
  int m_iNumTicksParpadeando;
  TDescriptorPosicion m_DescPosInicial = new TDescriptorPosicion();
  TDescriptorPosicion m_DescPosMuerto = new TDescriptorPosicion();
  int m_iTicksSinRunVigilador = 0;
  CBicho m_pBicho_Notificado_TeTomoDeTarget = null;
  CBicho m_pBicho_Notificado_TeEstoyApuntando = null;
  CBicho m_pBicho_Notificado_TeEstoyDisparando = null;
  CSigueScript m_pSigueScript = null;
  TStScript m_pStScript = null;
  bool m_bHeInterrumpidoScript = false;
  CGestorEstadosLogicos.TEstadoLogico m_StLogScYAP;
  float m_fVelYAP = 0;
  CBicho m_pBichoAlambrada;
  TAngulo m_AnguloInicial;
  bool m_bAndandoInPAT;
  bool m_bSoloGiroPaVAO;
  CPosicion m_pPosicionInicial;
  bool m_bStoppedCachePuesta;



  bool m_bLlevadoGlMUE;
  CTargetVisto m_TargetVistoDisparadoInDIS = new CTargetVisto();
  TPosTargetIntuida m_TargetVistoDisparadoInDIS_PosIntuida = new TPosTargetIntuida();
  CBicho m_pBichoQueMeLlevaGlMUE;

  int m_iTimerScESP = 0;
  uint m_uAnimScESP;
  bool m_bEsperaInfinitaScESP = false;

  CBicho m_pBichoTargetScDIP;
  TDescriptorPosicion m_PosTargetScDIP = new TDescriptorPosicion();

  CRuta m_pRutaScSRU = null;
  int m_nCantidadDeEventosRuta;
  uint[] m_pnEventosRuta;


  private uint m_lastTransferTime;
  /// <summary>
  /// 300 / 16 is integer division, so the limit is 18, not 18.75, and 18 ticks of 16 come to 288.
  /// </summary>
  private const uint TRANSFER_TIME_LIMIT = 300 / 16; // 0.300 segundos 


  CBicho m_pBichoPistaInDIS;
  uint m_nPistaID;
  uint m_nPuntoDePistaInDIS;
  int m_nTicksSinVerTargetInDIS = 0;
  int m_iTimerInDIS;
  CBicho m_pBichoTransferInDIS;
  bool m_bArrodillandoseInDIS = false;
  uint m_uParGlobalTicksApuntadoFijoDIS;
  uint m_uTimerApuntandoFijoDIS;

  int m_nZonaPerdidaID;
  int m_nZonaPerdida_PuntoActual;

  bool m_bEnfundandoArma = false;
  bool m_bDesenfundandoArma = false;

  int m_iTimerInDIQ;
  CTargetVisto m_TargetVistoInDIQ = new CTargetVisto();
  bool m_bArrodillandoseInDIQ = false;

  const float HAND_OFFSET = 5.0f;
  bool m_bTengoLinterna = false;
  CFocoLogico m_pLinterna;
  float m_fTimeLinterna;
  CToken m_TokenFoco = new CToken();
  bool m_bFocoAsociado = false;
  CBicho m_pBichoFoco = null;
  CFocoLogico m_pFoco = null;
  /// <summary>
  /// The length comes from FRANCOTIRADOR_DELAY_MIRA_BUFFER_SIZE, declared further down, which C#
  /// allows for constants; with a size of 4 the valid indices are 0 to 3.
  /// </summary>
  TVector3[] m_av3DelayPosTarget = new TVector3[FRANCOTIRADOR_DELAY_MIRA_BUFFER_SIZE];

  TModoEspecial m_ModoEspecialQueSoy;
  bool m_bSoyBuzo;
  bool m_bModoFrancotiradorActivado;

  CTargetVisto m_TargetVistoInDIV = new CTargetVisto();
  int m_nCuentaAtras_Disparo_SoyFrancotirador;
  CVisualDinamico m_pVisualDinMiraFranco = null;
  int m_iEscenarioMiraFranco;

  /// <summary>
  /// GameObject is the UnityEngine type here, and it is the one use of that namespace in these
  /// declarations.
  /// </summary>
  GameObject sniper;

  const int FRANCOTIRADOR_DELAY_MIRA_BUFFER_SIZE = 4;
  int m_nNextPosTargetDelay;

  float m_fTimeMiraFrancotirador;
  bool m_bFrancotiradorSegundoDisparo;

  CVigilador.TParametrosVista m_pParametrosVistaInicial;
  CVigilador.TParametrosVista m_pParametrosVistaEspecial;

  int m_iTimerSc_VigiaMirandoPorPrismaticos;
  bool m_bEsperaInfinitaSc_VigiaMirandoPorPrismaticos;
  uint m_uSecuenciaPrismaticos;
  int m_iTimerSecuenciaPrismaticos;
  string m_szTokenArtilleroDeVigia;
  CBicho m_pBichoArtilleroDeVigia;

  CTargetVisto m_TargetVisto_In_CAE = new CTargetVisto();
  CTargetVisto m_LastTargetVisto_In_CAE = new CTargetVisto();
  TDescriptorPosicion m_DescPos_Orientar_In_CAE = new TDescriptorPosicion();

  int m_nTiempoParaSiguienteOrdenDisparoDIV;
  int m_iTimerMirandoFijoInDIV;
  string m_szZonaDisparoCanon;
  int m_nZonaDisparoCanon;
  CBicho m_pBichoCanonDeArtillero;
  TAngulo m_AnguloInicialCanonDeArtillero;
  CDynamicSet<TDescriptorPosicion> m_ConjuntoDestinosAIP = new CDynamicSet<TDescriptorPosicion>();

  int m_nTimer_In_ConductorArmaEstatica;
  bool m_bConductorArmaEstatica_EstaEncaradaATarget;
  bool m_bConductorArmaEstatica_AtiendeSonidos;
  uint m_uTimerAIP;
  bool m_bMovilidadPuntosInteresantes;
  CBicho m_pBichoCamaADD;
  uint m_uTimerADD;
  TDescriptorPosicion m_descPosSonidoADD = new TDescriptorPosicion();
  bool m_bDormilonConVista;
  CTargetVisto m_TargetVistoAEF = new CTargetVisto();
  uint m_uTimerAEF;
  uint m_uTimerVistaAEF;
  CTargetVisto m_TargetVistoPerro_InATD = new CTargetVisto();
  TTipoTortura m_TipoTortura;
  int m_iTimer;
  CBicho m_pBichoAQuienTortura;
  string m_szTokenBichoTorturado;
  int m_iTimer_InAPD;
  bool m_bNoMirarAlPerro = false;

  int m_nTiempoSenuelo;
  int m_nTiempoTabaco;
  int m_nTiempoCadaver;
  int m_nTiempoEnModoAtontado;
  int m_nTiempoEnModoAtontadoFacil;
  int m_nTiempoEnModoEmpujado;
  CBicho m_pBichoTabaco = null;
  int m_iTimerInATT;
  int m_iTimerInATT_MarcaTiempo;
  uint m_uFaseAnimFumar = FAT_NULO;
  bool m_bSoloFumarATT;
  int m_iTimerInATA;
  bool m_bYendoAAlemanAtontadoInATA;
  bool m_bSiendoAtendidoPorMiATA;
  bool m_bContinuaConScriptInDIM;
  CBicho m_pBichoResInDIM;
  TBichoVisto m_BichoAlemanAtontado_InATA = new TBichoVisto();
  bool m_bSaliendoDeAtontado;
  int m_iTimerGlAtontado;
  TAtontadoStage m_NextAtontadoStage;
  uint m_uTicksAtontado = 0;


  /// <summary>
  /// The CTC and AYA groups each keep a state code, a flag word and a timer, and m_uEstadoCTC
  /// starts at 0, the same number as ECTC_NULO.
  /// </summary>
  uint m_uEstadoCTC = 0;
  uint m_uFlagsCTC = FCTC_NULO;
  uint m_uTimerCTC;

  /// <summary>
  /// m_uEstadoAYA holds exactly one EAYA_ code, while m_uFlagsAYA can hold any OR of the FAYA_
  /// bits, for example FAYA_LEVANTANDOSE | FAYA_TOCA_SONIDO = 0x000A.
  /// </summary>
  uint m_uEstadoAYA = EAYA_NULO;
  uint m_uFlagsAYA = FAYA_NULO;
  uint m_uTimerAYA;

  bool m_bArmaMetidaOSacadaInventario;

  TBichoVisto m_BichoVictimaInATV = new TBichoVisto();
  int m_iTimerGlEmpujado;

  uint m_uTimerIDO;
  uint m_uEventosIDO;
  uint m_uEstadoIDO = ST_IDO_INACTIVO;

  TBichoVisto m_BichoTargetInDIM = new TBichoVisto();
  TBichoVisto m_UltBichoImpacto = new TBichoVisto();
  TDummyVisto m_UltDummyImpacto = new TDummyVisto();
  bool m_bMensajeDistrayendoRecibido = false;
  CTargetVisto m_TargetVistoQueMeDistrae = new CTargetVisto();
  TDescriptorPosicion m_DescPosDestinoIDO = new TDescriptorPosicion();
  TBichoVisto m_BichoTransferScAPO = new TBichoVisto();
  CGestorEstadosLogicos.TEstadoLogico m_StLogScCEL;


  TBichoVisto m_BichoCadaverInATC = new TBichoVisto();
  TBichoVisto m_BichoCadaverInAEA = new TBichoVisto();
  int m_iTimerScFAN;
  TAngulo m_AnguloScENC;
  CGestorEstadosLogicos.TEstadoLogico m_StLogScAPO;
  int m_iTimerLAN = 0;
  TDescriptorPosicion m_descPosDestinoCET = new TDescriptorPosicion();
  bool m_bQuitarAlFinalLAN;
  string m_sAnimScLAN;
  bool m_bHaMiradoCadaverInATC;
  bool m_bEnPxInATC;
  int m_iTimerInATC;
  bool m_bAproxVistaATC;
  bool m_bParaSiLoVeriasATC;
  bool m_bPosAsesinoAtendida;
  uint m_uTimerATC;
  CTargetVisto m_TargetVistoCBT = new CTargetVisto();
  CTargetVisto m_TargetVistoAAL = new CTargetVisto();
  TPosTargetIntuida m_TargetVistoInAAL_PosIntuida = new TPosTargetIntuida();
  CBicho m_pAsesinoAEA = null;
  uint m_uTimerAEA;
  uint m_uTimerFGP;
  TDescriptorPosicion m_descposTargetATG = new TDescriptorPosicion();
  TDobleDescPos m_DDescPosDestinoFGP = new TDobleDescPos();
  TDescriptorPosicion m_DescposMolotovInATM = new TDescriptorPosicion();
  CTargetVisto m_TargetInDarAlarmaTarget = new CTargetVisto();

  CTargetVisto m_BichoVistoGAV = new CTargetVisto();
  TDescriptorPosicion m_PosDestinoGAV = new TDescriptorPosicion();

  int m_iIdZonaPeligrosa;
  int m_iTimerZonaPeligrosa = 0;

  float m_fParGlobalMinDistLanzamientoGAV;
  uint m_uTimerGAV;

  CTargetVisto m_BichoVistoGAG = new CTargetVisto();
  TDescriptorPosicion m_DescPosGrupoGAG = new TDescriptorPosicion();
  float m_fParGlobalMinDistLanzamientoGAG;
  uint m_uTimerGAG;

  TDobleDescPos m_DDescPos_In_GAPDP = new TDobleDescPos();
  uint m_uTimerGAPDP;
  bool m_bEnPuntoExamInATH;
  bool m_bEnfundandoInATH;
  TBichoVisto m_BichoHabInATH = new TBichoVisto();
  TBichoVisto m_BichoHabInAHV = new TBichoVisto();
  int m_iVertActInAHV;
  int m_iCantVertMirarInAHV;
  TAngulo m_AngEnVerticeInAHV;
  CPolygon2 m_PolyInAHV = new CPolygon2();
  TEstadoMAH m_EstadoMAHInAHV;
  int m_iTimerInAHV;
  CASSentidos.TSensaPisada m_SensaPisadaInATP = new CASSentidos.TSensaPisada();
  CBicho m_pBichoPisada;
  int m_iTimerInATP;
  int m_iTimerInAPA;
  TMiTSonLog m_SonLogInAPA = new TMiTSonLog();
  TDescriptorPosicion m_DescPosYendoInAPA = new TDescriptorPosicion();
  bool m_bYaEncaradoInAPA;
  bool m_bArrodillandoseInAPA;
  int m_nTiempoGolpePared;
  TDescriptorPosicion m_DescPosInAES = new TDescriptorPosicion();
  int m_nTimerInAES;
  bool m_bEncaradoInASE;
  int m_iTimerInASE;
  bool m_bHaLLegadoInASE;
  TMiTSonLog m_SonLogInASE = new TMiTSonLog();
  bool m_bNuncaMasAtenderSenuelo;
  TDescriptorPosicion m_DescPosUltimoSenuelo = new TDescriptorPosicion();
  int m_nCuentaRomperSenuelo;
  int m_iTimerInATE;
  TDescriptorPosicion m_DescPosDestinoATE = new TDescriptorPosicion();
  int m_iTimerInATD;
  TDescriptorPosicion m_DescPosInATD = new TDescriptorPosicion();
  CPosicion m_pPosicionScENA;
  bool m_bYendoHastaPosicionScENA;


  CGestorEstadosLogicos.TEstadoLogico m_StLogScENA;
  float m_fVelENA = 0.0f;
  bool m_bAvanzaScriptAlFinalScENA;

  bool m_bInfinitoScVIZ;
  int m_iTimerTotalScVIZ;
  int m_iTimerEsperaScVIZ;
  int m_iDispQuedanScVIZ;

  CBicho m_pBichoMesaSAB;
  uint m_uTimerSAB;
  uint m_uTiempoBebiendoSAB;
  TDescriptorPosicion m_descPosEventoSAB = new TDescriptorPosicion();

  CBicho m_pHabitaculoEEH;
  ANIM_COSTUMBRISTA m_pAnimCostumbristaPAC;
  uint m_iTimerEjecucionPAC;
  uint m_uTimerPAC;
  uint m_uVeces1PAC;
  uint m_uVeces2PAC;
  TBichoVisto m_BichoVistoInANI = new TBichoVisto();
  CBicho m_pNinoInANI;
  int m_iTimerEscuchandoInANI;
  TBichoVisto m_NinoVistoInANV = new TBichoVisto();
  bool m_bLoHaMandadoAConfinamiendoInANV;
  TBichoVisto m_MisioneroInATM = new TBichoVisto();
  bool m_bLoHaMandadoAConfinamiendoInATM = false;
  bool m_bYendoAMisioneroInATM;
  int m_iTicksEnDeslumbrado;

  int m_iTicksEnEmborrachado;

  bool m_bYaHeEntradoEnComportamientoHuida;
  bool m_bYaHeEntradoEnComportamientoInvasion;
  int m_iTimerYendoAgachado;

  bool m_bEjecutaSiguienteOperacion_EnProximoRun;

  CInvasion m_pInvasion = null;
  string m_szNodoIniInvasion;
  CInvasion.TOperacion m_pOpeAtenIvInv;
  TModoInvasion m_ModoInvGlIv;


  bool m_bYendoAAlambrada = false;
  int m_iTimerAnimacionCAL;
  CBicho m_pBichoAlambradaIv;


  int m_nTimer_Iv_EsperandoGMovHaFallado;
  int m_nTimer_Iv_EsperandoGMovHaFallado_ParGlobal;

  CASSentidos m_pSentidos;

  /// <summary>
  /// These four have the same types as m_EstadoGl, m_EstadoIn, m_EstadoSc and m_EstadoPa, and none
  /// is declared here for the invasion state or for any of the three sub-states.
  /// </summary>
  TEstadoGlobal m_EstadoGlRes;
  TEstadoIndep m_EstadoInRes;
  TEstadoScript m_EstadoScRes;
  TEstadoPatru m_EstadoPaRes;

  bool m_bPegotePuesto;
  bool m_bPegoteInfinito;
  int m_iTimerPegote;
  uint m_nTiempoEnFoso;
  uint m_uEstadoEnFoso;
  uint m_uFlagsEnFoso;
  uint m_uFlagsListasTF;
  uint m_uTimerGlTrampaFoso;
  CBicho m_pBichoFoso;
  CBicho m_pBichoTelefonoCET;
  uint m_uTimerCET;
  uint m_uTimerCBT;
  uint m_uTimerMarcaCBT;
  uint m_uFlagsAAL;
  uint m_uTimerAnimAAL;
  uint m_uTimerAAL;
  float m_Dist2Minima;
  uint m_uTicksEntreOstiasJaimito;
  int m_iTimerATM;
  int m_iTimerInDandoAlarma;
  CBicho m_pBicho_Foso_in_ATF;
  uint m_uTimerDDV;

  uint m_uNumVecesEnvenenado = 0;

  CBicho m_pBichoConTrazaNaranja = null;
  int m_iTimerTrazaNaranja;

  bool m_bHayQueOrientarseAlSalirDeHabitaculo;
  TDescriptorPosicion m_DescposOrientarseAlSalirDeHabitaculo = new TDescriptorPosicion();

  int m_iTimerAtentoAApostados;
  /// <summary>
  /// Starts at 0, and NUM_TICKS_INMUNE_TRAS_IMPACTO (10) is also an int, so the two can be assigned
  /// to each other without a cast.
  /// </summary>
  int m_TicksInmune = 0;
  string m_szToolTip;

  IdArma.Val m_ArmaPrincipal;
  IdArma.Val m_ArmaSecundaria;


  /// <summary>
  /// Runs after every field initializer above, so the objects created with new already exist when
  /// the body sets m_bOk to false.
  /// </summary>
  public CAlemanScript()
  {
    m_bOk = false;
  }
}
