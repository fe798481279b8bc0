using System;

public partial class CMotorPeaton : CMotor {
    /// <summary> The bit of m_FlagsAnims of a model with the preset walk. </summary>
    private const uint FA_PRESET_ANDANDO = 512u;
    public CMotorPeaton() {
    }

    public const float VELOCIDAD_MAX_DEFECTO = 5.0f;
    public const float ACELERACION_MAX_DEFECTO = 0.1f;
    public const float UMBRAL_CERCANIA_GOTO = 2.0f;
    public const float UMBRAL_CERCANIA_GOTO_CORRIENDO = 4.0f;
    private const float MAX_SALTO_PEATON_SUBIDA = 10.0f;
    private const float MAX_SALTO_PEATON_BAJADA = 10.0f;
    private const float UMBRAL_CERCANIA_SUELO = 3.0f;
    private const float ACEL_CAIDA_PEATON = -3.0f;
    private const float ACEL_CAIDA_PEATON_AGUA = -1.0f;
    private const int DURACION_DE_FRENADO_NADANDO = 20;
    private const float UMBRAL_DE_VELOCIDAD_MINIMA_PARA_FRENAR_NADANDO = 3.0f;
    private const float VELOCIDAD_INICIAL_DE_FRENADO_NADANDO = 3.0f;
    private const float INCREMENTO_DE_VELOCIDAD_DURANTE_FRENADO_NADANDO = -0.12f;
    private const int DURACION_DE_FRENADO = 20;
    private const float UMBRAL_DE_VELOCIDAD_MINIMA_PARA_FRENAR = 5.5f;
    private const float VELOCIDAD_INICIAL_DE_FRENADO = 4.27f;
    private const float INCREMENTO_DE_VELOCIDAD_DURANTE_FRENADO = -0.16f;
    private const float UMBRAL_VELOCIDAD_MINIMA_BRACEO_BUCEAR = 1.0f;
    private const float VELOCIDAD_ASCENSO_BUCEO = 2.0f;
    private const float ACELERACION_ASCENSO_BUCEO = 0.2f;
    private const float Z_SOBRE_FONDO = 1.0f;
    private const float VELOCIDAD_ATROPELLADO = 4.5f;
    private const float UMBRAL_VELOCIDAD_MINIMA_ATROPELLADO = 4.0f;
    /// <summary>
    /// Horizontal velocity is multiplied by this while falling. For example, a speed of 10 becomes
    /// 8.
    /// </summary>
    private const float FACTOR_INERCIA = 0.8f;
    private const float FACTOR_INERCIA_GOTOVEL = 0.6f;
    private const float FACTOR_INERCIA_GOTOBUSC = 0.7f;
    private const float FACTOR_INERCIA_GOTOBUSCESQUIV = 0.6f;
    private const float FACTOR_INERCIA_ANGULAR = 0.5f;
    private const float FACTOR_INERCIA_PITCH = 0.9f;
    private const float UMBRAL_ALTURA_GOTOBUSCADOR3D = 2.0f;
    private const float VELOCIDAD_RESBALANDO_HUNDIRSE = 0.5f;
    private const float RADIO_CHOQUE_PEATON_AGACHADO = 15.0f;
    private const float OFFSET_CHOQUE_PEATON_AGACHADO = -2.0f;
    private const float MAX_VEL_Z_AL_SUMERGIRSE = 35.0f;
    private const float DISTANCIA_REBASAR_PARED = 0.2f;
    private const float DISTANCIA_PEGADO_PARED = 7.0f;
    private const float VELOCIDAD_PEGADO_PARED = 1.0f;
    private const float GRADOS_PARA_TUMBARSE = 15.0f;
    private const float ALTURA_MURO_ENCARAMABLE = 45.0f;
    private const float OFFSET_PARA_CALCULO_INCLINACION_DELANTE = 10.0f;
    private const float OFFSET_PARA_CALCULO_INCLINACION_ATRAS = -10.0f;
    private const float RADIO_CHARCO_PEATON_DEFECTO = 30.0f;
    private const float RADIO_CILINDRO_PEATON_DEFECTO = 10.0f;
    private const float VEL_MAX_CAIDA_MUERTO_EN_AGUA = -1.5f;
    private const float ACEL_CAIDA_MUERTO_EN_AGUA = -0.05f;
    private const float FACTOR_RESTRICCION_VELOCIDAD = 0.92f;
    private const float VEL_INCLINACION_CORRIENDO = 0.20f;
    private const float NUM_FRAMES_PREGIRO_TUMBADO_2 = 49.0f;
    private const int TICKS_ESQUIV_PEATONES = 4;
    private const int TICKS_ACCION_RECIENTE = 2;
    private const int TIEMPO_ENTRE_SONIDOS_BUCEO = 75;
    private const float MATH_SQRT_0_1 = 0.31622776f;
    private const int RECALCULA_TIMERANIM = -1;
    private const int IGNORA_TIMERANIM = 0;
    private const float MAX_ACEL_Z = 2.0f;
    private const float MATH_SQRT_2X12X12 = 16.970562f;

    private byte m_ucAccionesRecientes, m_ucTimeAutotransferReciente;
    private TSector m_pSectorAutotransfer;
    private float m_fRadioVolRender;
    private uint m_uEstado, m_uEstadoPausa;
    private bool m_bComienzaAgachado;
    private bool m_bSubidaAutomatica;
    private bool m_bCorrigioConPared;
    private CBicho m_pEscala, m_pGancho, m_pVentana, m_pPoste, m_pBichoQueNoDeboEmpujar,
                  m_pBichoImpideMoverme, m_pBichoQueMeAtropella, m_pPuerta;
    private CCable m_pCable;
    private TPared m_pPared,
                         m_pParedARebasar;               // Para el modo 3D tengo que saber que pared estoy rebasando
    private TSector m_pSectorDondeCaigo;    /// Aqui caigo cuando me echan por una ventana
    private TPared m_pParedSaltoAcantilado;
    private int m_iTramoARebasar;
    private bool m_bAgachado, m_bSubiendo, m_bInercias,
                         m_bApartable, m_bApartableInterno, m_bApartableInternoPrePausa;
    private uint m_uMaxSecExplosion, m_uSecExplosionUsada;
    private uint m_uVariacionAndar;
    private bool m_bTieneSecuenciasSigiloso;
    private bool m_bTieneNuevasSecuenciasNadar, m_bTieneSecuenciaNadarLento;
    private bool m_bTieneSecuenciasInclinarseCorriendo;
    private bool m_bDerribandoPuerta, m_bGirandoConAnim, m_bLanzadaSALTO_BARANDA_T4;
    private bool m_bEnganchateACable, m_bPosteColocado, m_bApostadoEnPoste;
    private TVector3 m_vPosTreparPoste, m_vPosPoste;
    private bool m_bEscalandoHaciaValla;
    private uint m_uTicksSinSerApartado;
    private uint m_uNumColisionesPeatones, m_uNumColisionesMasPrioritarias;

    private uint m_uFuncValidezSectores;

    private uint m_uSecSalirEsquina, m_uSecEsconderseEsquina, m_uSecAsomadoEsquina, m_uSecEscondidoEsquina;

    private float m_fAlturaEnPie, m_fTopEscalada, m_fZAntigua;
    private bool m_bEnHabitaculo, m_bPuedesBucear;
    private bool m_bCorriendo, m_bPrimerNodoDeRuta;
    private bool m_bPegadoParedHaciaIzquierda, m_bEstabaAgachado;
    private bool m_bHaTerminadoDePalmar;
    private bool m_bPalmando;
    private bool m_bOrdenActualFallara;
    private bool m_bImpulsadoForzosamente, m_bImpulsadoForzosamenteAnterior;
    private bool m_bDeLadoDerecho;
    private bool m_bPreGirandoGotoBuscador;
    private bool m_bGotoVelAcercandose;
    private bool m_bAnimFrenando;
    private bool m_bPrimerTickTrasGiroComienzo;
    private bool m_bMovimientoFluido;
    private bool m_bApostadoEsquinaIzquierda;
    private TVector2 m_PasoPrecalculado;
    private TAngulo m_PasoAngularPrecalculado;
    private TVector3 m_PosFijaEsquina;
    private bool m_bRunGiradoTeclas, m_bRunAceleradoTeclas, m_bAnteriorRunAceleradoTeclas, m_bZMovidaTeclas;
    private bool m_bTeclaTurbo;
    private float m_fVelTeclasNormal, m_fVelTeclasTurbo;
    private bool m_bControlableTeclas;
    private bool m_bIniciativaMovimientoTeclasTurbo;
    private bool m_bMuertoBajoAgua;
    private bool m_bMuertoAguaPuedeHundirse;
    private float m_fMuertoVelCorriente;
    private uint m_uTimerAnim;                 // Para no comernos toda la anim en el evadir y el girar, el airbag y demás tonterías.
    private float m_fFrameAct;
    private uint m_uSecLibreGen, m_uSecLibreGen2;
    private uint m_uTickMarcaTiempo, m_uTickMarcaTiempoExtra, m_uNumTicksParabola;
    private uint m_uCntr;
    private CBicho.TEstadoFisico m_EstadoFisicoDestino;
    private VariacionLlevandoAlgo m_uVariacionLlevandoAlgo;
    private bool m_bSaltoVallaDesdeDerecha;
    private float m_fZBaseSalto, m_fAlturaARebasarSalto, m_fAParabola, m_fBParabola;
    private bool m_bPasoPorVentanaACanalon, m_bPasoPorVentanaAEscala, m_bPasoPorVentanaAGancho;
    private bool m_bSaltoVentanaImpulsadoLargo;
    private TVector3 m_vPosSaltandoVentanaImpulsado;
    private float m_fVelSaltandoImpulsadoPrimerTick;
    private bool m_bPasaCableReverse;
    private bool m_bSumergirse, m_bOrdenPreviaSumergirse;
    private TVector3 m_vRetrocesoSaltoAcantilado, m_vPosRefSaltoAcantilado;
    private int m_iEscenarioAntesDeSumergirse;
    private bool m_bCaeDeCabeza;
    private TVector2 m_VecVelTrasImpulsoForzoso;
    private uint m_uTimerAnimTrasImpulsoForzoso;

    private uint m_uTimerFrenando;
    private TTipoAnimalTorsionable m_enmTipoAnimalTorsionable;

    // Fin del goto buscador
    private TFinGotoBusc m_TipoFinGotoBuscador;

    // --------------------------------------------------------------
    // | Variables relacionadas con las inclinaciones del persoanje |
    // --------------------------------------------------------------
    private float m_fInclinacionCorriendo;
    private float m_fInclinacionCorriendoDeseada;

    // -----------------------------------------------------------------------------
    // | Tipo de actividad del motor que nos resultará útil para SubRunsActividad. |
    // -----------------------------------------------------------------------------
    private uint m_uTipoActividad;

    // --------------------------------------------------
    // | FLAGS con los posibles modos de moverse:       |
    // | Por suelo, nadando, por el aire, escalando ... |
    // --------------------------------------------------

    // Modos posibles de movimiento horizontal del motor
    private ModoHorizontalMotor m_ModoHorizontalMotor;

    // Modos posibles de movimiento @3D del motor
    private Modo3DFreeMotor m_Modo3DFreeMotor;

    // Modos posibles de movimiento ininterrumpible (saltos tipo UC)
    private ModoIninterrumpibleMotor m_ModoIninterrumpibleMotor;

    // Modos posibles de movimiento estatico del motor
    private ModoEstaticoMotor m_ModoEstaticoMotor;

    // ------------------------------------------
    // | Variables para los gotos en el plano XY|
    // ------------------------------------------
    private TAngulo m_AngDeseado;
    private TAngulo m_AngDeseadoFinAnim;
    private TAngulo m_VelAngMax;
    private TAngulo m_VelAngDeseada;
    private TAngulo m_VelAngActual;
    private TAngulo m_AcelAngMax;
    private TAngulo m_VelAngOrdenGira;
    private TAngulo m_aIncAngulo;
    private TAngulo m_aAcumuladorAngulo;
    private TVector3 m_v3PosFinal;
    private TVector3 m_Destino;
    private float m_fZFinDesencaramandose;
    private TVector3 m_DestinoOriginal;

    private TVector3 m_DestinoSiguiente;      // Es posible que me pase otro GOTOVEL sin haber alcanzado el primero
    private int m_iContEsquivPeatones;        // Si llego a 4 , espero a que se aparten los peatones
    private bool m_bHayDestinoSiguiente;
    private TVector2 m_VecVelocidad;
    private float m_fVelZ, m_fVelMax, m_fVelDeseada, m_fAcelMax, m_fZInicioCaida;
    private uint m_uNumImpulsos;

    // Tablas para movimiento del 3D libre
    private TDescriptorPosicion m_PosCableGarfio = new TDescriptorPosicion();
    private float m_fInterpol3DZIni, m_fInterpol3DDistMax;
    private TAngulo m_AcelAng3DFree;
    private float m_fPitchInclinacionHumano;

    // Impulso (explosion)
    private TVector2 m_Impulso;

    private bool m_bResbalandoHundirse;
    private bool m_bDestinoDelantePared;
    private TVector3 m_PosPegadoPared;
    private TVector2 m_VecPared, m_VecNormalPared;


    // Para el motor SIN_HACER_NADA
    private CFlags m_FlagsAnims = new CFlags();

    // Array de torsiona para las animaciones de los animales
    private float[] m_afDestTorsionMorsa = new float[7],
                              m_afCurrTorsionMorsa = new float[7],
                              m_afAceleracionTorsionMorsa = new float[7],
                              m_afMaxTorsionMorsa = new float[7],
                              m_afMaxVelAngTorsionMorsa = new float[7];

    private float[] m_afDestTorsionCocodrilo = new float[7],
                              m_afCurrTorsionCocodrilo = new float[7],
                              m_afAceleracionTorsionCocodrilo = new float[7],
                              m_afMaxTorsionCocodrilo = new float[7],
                              m_afMaxVelAngTorsionCocodrilo = new float[7];

    // Refugio para los estados dinamicos
    private TDescriptorPosicion m_DescPosFinalOrden = new TDescriptorPosicion();
    private TEstadoEstaticoDinamico m_EstadoEstaticoDinamico = new TEstadoEstaticoDinamico();

    // Mis animaciones preferidas
    public CUsaAnimadorHumano m_UsaAnim = new CUsaAnimadorHumano();
    private TDescriptorPosicion m_PosCaidaSafe = new TDescriptorPosicion();

    private bool m_bParedRebasada;

    // Para el calculo suavizado de la animación de cambio de fachada:
    private bool m_bActualizarRecienEmergido;   // Esta "pensado" este dato para aguantar
                                                        //   bloqueado m_PosCaidaSafe, y no
                                                        //   Caer. Si hubiera otra manera
                                                        //   es la forma de safear el coste temporal.

    // Sector al que estoy adherido o para el que estoy volando
    private TSector m_pSectorFijoEsquina, m_pSectorCaida;
    private TVector3 m_vPosicionCaida;

    // Algoritmo generico que usa una animacion para salir de un estado dinamico y que comparte con CBicho
    private bool m_bUsandoAnimacion;

    // Algoritmo generico que comparte CMotorPeaton y COrdenAccion
    private bool m_bEncararEscalas;
    private float m_fVelEscalada;
    private TSector m_pSectorFinalEmerger;
    private TVector3 m_v3PosFinalEmerger;
    private bool m_bTransferirAlEmerger;
    // this var prevents the pose of the character to loss the consistency with scape, when a running action loss its track and recalculate which is the next point.
    private float m_fOldRadioVolRender;

    // ----------------------------------------------------------------------------
    // | Sección relacionada con el cPlanCambioFachada y sus posiciones/animación |
    // ----------------------------------------------------------------------------
    private TVector3 m_DestinoParcialFachada, m_DestinoFinalEnLaOtraFachada;
    private TAngulo m_aIncAnguloRefCambioFachada, m_aIncAnguloBichoCambioFachada;
    private TVector3 m_v3EjeGiroCambioFachada;
    private CFachada m_pFachada;
    private TVector3 m_v3VecAvanceHorizontal;
    private CFachada m_pFachadaDestino;
    private TTipoElementoEnTejado m_enmTipoElementoEnTejado;
    private object m_pElementoEnTejado;
    private bool m_bOrdenSobrepasarFachadaPorArriba, m_bOrdenCambioDeFachada, m_bOrdenBajadDeFachada;
    private TAngulo m_aAnguloAcumuladoPosRefCambioFachada, m_aAnguloAcumuladoPosBichoCambioFachada;
    private TVector3 m_v3PosInicialCambioFachada;
    private TAngulo m_aAngInicialCambioFachada;
    private TSector m_pSectorInicialCambioFachada;
    private uint m_uLongSecCambioFachada, m_uNumFaseAnimSaltarDesdeFachada, m_uNumFaseAnimMorirEnFachada;
    private bool m_bLanzadaSecFachadaSaltoT3, m_bLanzadaSecCaerseHeridoDesdeFachadaT3;
    private bool m_bPonerAnimacionCambioFachada;
    private bool m_bPosicionAjustadaSalirFachadaArriba;
    private bool m_bMovimientoRealInvertivo;
    private CBicho m_pBichoAIgnorar, m_pBichoAEsquivar;

    // ------------------------------------------------------------------
    // | Sección relacionada con las colisiones "a perseguir" del Motor |
    // ------------------------------------------------------------------

    // Datos asociados a la supercola de adecuaciones:
    private CDynamicSetIterator<TAlgoEsquivable> m_TAlgoEsquivable_Set_itter = new CDynamicSetIterator<TAlgoEsquivable>();


    // -------------------------------------------------------------------
    // | Sección relacionada con los esquivables de los que huye el Pj |
    // -------------------------------------------------------------------
    private bool m_bUltimoEsquivableClockwise;
    private int m_iUltimoEsquivableEdgeIni, m_iUltimoEsquivableEdgeEnd;
    private TVector3 m_vUltimoEsquivablePosicion;
    private TAlgoEsquivable m_UltimoEsquivableEsquivado = new TAlgoEsquivable();


    // ------------------------------------------
    // | Sección relacionada con la com. aerea |
    // ------------------------------------------
    private CBicho m_pVentanaVolando;

    // ------------------------------------------------------------------------------
    // | Sección relacionada con la perdida de faculades del Pj por muerte inminente|
    // ------------------------------------------------------------------------------
    private bool m_bEstoySiendoEsquivado;
    private bool m_bDeboEsquivarPeatones;
    private float m_fRadioZonaChoque, m_fOffsetZonaChoque;

    private CBicho m_pBichoEnColisionEnZonaChoque;

    // -----------------------------------------------------------
    // | Sección relacionada con las colisiones con vehiculos    |
    // -----------------------------------------------------------
    private CLinkedList<TVector3> m_SubDestinosEsquivarVehiculos = new CLinkedList<TVector3>();
    private CLinkedList<TVector3> m_SubDestinosEsquivarPeatones = new CLinkedList<TVector3>();
    private CLinkedListIterator<TVolColEspecial> m_TVolColEspecial_Iter = new CLinkedListIterator<TVolColEspecial>();
    private CDynamicSetIterator<TVolColEspecial> m_TVolColEspecial_Set_Itter = new CDynamicSetIterator<TVolColEspecial>();
    private TUbicacionVolumenMundo m_TUbicacionVolumenMundo_temp = new TUbicacionVolumenMundo();

    // ---------------------------------
    // | Sección relacionada con sonar |
    // ---------------------------------
    private CLineaPuntos m_pLineaPuntos;

    // -----------------------------------------------
    // | Sección relacionada con el movimiento con |
    // | control pad fachada                       |
    // -----------------------------------------------
    private bool m_bMoviendoConControlPad;
    private bool m_bMoviendoConControlPadFachada_Vertical;
    private bool m_bMoviendoConControlPadFachada_Avance;
    private bool m_bPrimerGiroControlPad;
    private bool m_bPrimerTickEnTransfer;
    private TAngulo m_AnguloControlPad;
    private bool m_bUltimoMovimientoVertical, m_bUltimoMovimientoHorizontal, m_bUltimoMovimientoAvance;

    // -----------------------------------------
    // | Gestion de los sonidos del protagonista
    // -----------------------------------------
    private int m_iTimerSonido;

    private float m_fLambdaConPared;

    private TSonLog m_pRunningSound;
    private float m_fRunningRadius;

    #region IATRACECHECK
    /// <summary>
    /// Returns 0 on success and non-zero on failure. End() and BorraVars() run first, so calling
    /// Init again on a live motor releases the previous state before reading the new settings.
    /// </summary>
    public override int Init(CMsb pMsb, CBicho pBicho) {
        int iOk = 1;

        End();

        BorraVars();

        // Each setting falls back to a default when its key is missing: VELANGULARMAX 15 degrees,
        // ACELANGULAR 5 degrees, VELMAX 5 and ACEL ACELERACION_MAX_DEFECTO (0.1).
        if (base.Init(pMsb, pBicho) == 0) {
            CMsb pMsbResult = pMsb.FindKey("VELANGULARMAX");

            if (pMsbResult != null) {
                m_VelAngMax = TAngulo.MakeAnguloGrados(pMsbResult.GetFloat());
            } else {
                m_VelAngMax = TAngulo.MakeAnguloGrados(15f);
            }

            pMsbResult = pMsb.FindKey("ACELANGULAR");

            if (pMsbResult != null) {
                m_AcelAngMax = TAngulo.MakeAnguloGrados(pMsbResult.GetFloat());
            } else {
                m_AcelAngMax = TAngulo.MakeAnguloGrados(5f);
            }

            pMsbResult = pMsb.FindKey("VELMAX");

            if (pMsbResult != null) {
                m_fVelMax = pMsbResult.GetFloat();
            } else {
                m_fVelMax = 5f;
            }

            pMsbResult = pMsb.FindKey("ACEL");

            if (pMsbResult != null) {
                m_fAcelMax = pMsbResult.GetFloat();
            } else {
                m_fAcelMax = ACELERACION_MAX_DEFECTO;
            }

            pMsbResult = pMsb.FindKey("COMIENZAAGACHADO");
            // Crouched start is enabled only by the exact integer value 1; any other value, or a
            // missing key, leaves it off.
            m_bComienzaAgachado = (pMsbResult != null && pMsbResult.GetInt() == 1);
            m_bEncararEscalas = pMsb.FindKeyedBool("ENCARAESCALAS", true);

            // Comprobamos los bits atraviesa alambradas
            pMsbResult = pMsb.FindKey("ATRAVIESAALAMBRADAS");
            if (pMsbResult != null) {
                // Activamos dicha bit.
                if (pMsbResult.GetInt() == 1) ActivaFlags((uint)FlagsMotor.FL_MOTOR_ALAMBRADA);
            }

            // Comprobamos si tiene esqueleto de animales torsionables
            pMsbResult = pMsb.FindKey("ANIMALES_TORSIONABLES");
            // A missing ANIMALES_TORSIONABLES key counts as success (0), so the animator is still
            // initialised. When the key is present, any non-zero result from the skeleton setup
            // skips m_UsaAnim.Init and marks the motor as not ok.
            if (pMsbResult != null) {
                iOk = InitInfoAnimacionEsqueletosAnimalesTorsionables(pMsbResult);
            } else {
                iOk = 0;
            }

            // iOk follows the 0 = success convention here as well, so m_UsaAnim.Init runs only
            // when the skeleton step did not fail.
            if (iOk == 0) {
                iOk = m_UsaAnim.Init(m_pBicho);
            }

            if (iOk != 0) {
                m_bOk = false;
            } else {
                m_fVelDeseada = 0f;
                SetEstadoSTIN_SIN_HACER_NADA();
                m_uTipoMotor = CMotor.TIPO_MOTOR_PEATON;
            }
        } else {
            // When the base Init fails, iOk is still 1 from its initial value. That skips the
            // sound preloading and makes Init report failure.
            LiberaVars();
            base.End();
        }


        // Sound preloading runs only when everything above succeeded. The else-if chain stops at
        // the first sound that fails, so the sounds after it are never attempted and Init returns
        // 1.
        if (iOk == 0) {
            if (PrimSonidos.PreloadSonido(Base.STR2FLI('Z', 'A', 'M', 'B')) != 0) {
                iOk = 1;
            } else if (PrimSonidos.PreloadSonido(Base.STR2FLI('S', 'A', 'H', 'I')) != 0) {
                iOk = 1;
            } else if (PrimSonidos.PreloadSonido(Base.STR2FLI('N', 'D', 'R', '4')) != 0) {
                iOk = 1;
            } else if (PrimSonidos.PreloadSonido(Base.STR2FLI('B', 'U', 'Z', '1')) != 0) {
                iOk = 1;
            } else if (PrimSonidos.PreloadSonido(Base.STR2FLI('B', 'U', 'Z', '3')) != 0) {
                iOk = 1;
            }
        }

        return iOk;
    }

    public override void End() {
        if (IsOk()) {
            LiberaVars();
            base.End();
        }
    }

    public override bool IsOk() { return base.IsOk(); }

    public override void Run() {
        GestionaFlagsAccionesRecientes();

        GestionIOHabitaculo();

        // Sonidos del peaton
        GestionSonidos();

        // Collision, avoidance and impulse handling runs when the character is outside the cabin,
        // or when the activity is pure AI even inside it.
        if ((m_bEnHabitaculo == false) || (m_uTipoActividad == (uint)TipoActividad.ACTIVIDAD_EXTERIOR_HABITACULO)) {
            RecuentaColisiones();

            // Colisionando con peatones
            // PRE-Cuando el peaton no hace nada
            if ((EstaActivo() == false) && (m_bApartableInterno) && (m_bApartable) && (m_uNumColisionesPeatones > 0) && (GetEstoySiendoEsquivado() == false)) {
                bool bSalir = false;

                CBicho[] aColisionesPeatones = GetColisionesPeatones().m_paElementos;

                for (int i = 0, iTam = GetColisionesPeatones().Cuenta(); !bSalir && (i < iTam); i++) {
                    CBicho pBichoColisionado = aColisionesPeatones[i];

                    // Stepping aside is triggered only by generic people, or by characters whose
                    // initial side matches this one. The first such collision ends the loop, so
                    // the state change happens at most once per tick.
                    if ((pBichoColisionado.GetTipoBandoInicial() == TipoBando.TBA_NEUTRAL) || (pBichoColisionado.GetTipoBandoInicial() == m_pBicho.GetTipoBandoInicial())) {
                        SetEstadoSTIN_APARTANDOSE();
                        SetAnimModoHorizontal();

                        // Recogemos informacion de derrape con iguales
                        m_bCorrigioConPared = false;

                        bSalir = true;
                    }
                }
            }
            // POST-Colision con algun bicho
            else {
                // Wall correction runs only in ticks where the stepping-aside branch above was not
                // entered.
                IntentaNoMetarLosPiesEnParedes();
            }

            // Subgestion particular del motor
            if (EstaActivo()) {
                SubRuns();
                SubRunsActividad();
            }

            // The forced-impulse flag is cleared before AplicaImpulsosForzosos so that it reflects
            // only this tick. The comparison with m_bImpulsadoForzosamenteAnterior below relies on
            // that.
            m_bImpulsadoForzosamente = false;

            if (m_uNumColisionesMasPrioritarias > 0 || m_Explosiones.Cuenta() > 0) AplicaImpulsosForzosos();

            // The death transition fires only after a tick in which a forced impulse was applied.
            // It happens if no impulse arrived this tick, or if the animation timer has run out,
            // which ends the knock-back.
            if (m_uEstado == (uint)EstadosMotorPeaton.STIN_SIN_HACER_NADA && m_bImpulsadoForzosamenteAnterior) {
                // parar la animacion en caso de que no se sobreescribio.
                if (!m_bImpulsadoForzosamente || m_uTimerAnim <= 0) PasaAEstadoMuriendoExplosAtropello();
            } else if (m_uEstado == (uint)EstadosMotorPeaton.STIN_CAYENDO_MUERTO_POR_VENTANA && m_bImpulsadoForzosamenteAnterior) {
                // parar la animacion en caso de que no se sobreescribio y 
                // no se haya establecido un lanzamiento de secuencia por ventana.
                if (!m_bImpulsadoForzosamente || m_uTimerAnim <= 0) PasaAEstadoMuriendoExplosAtropelloPorVentana();
            }
            // Store this tick's flag only after both checks above, since they read last tick's
            // value.
            m_bImpulsadoForzosamenteAnterior = m_bImpulsadoForzosamente;

            GestionaAnimAdicional();
            LimpiaImpulsos();

            // The being-avoided mark lasts for one tick. Other characters must set it again each
            // tick, otherwise the stepping-aside logic above can fire again.
            SetEstoySiendoEsquivado(false);

            m_UsaAnim.Confirma();
            m_UsaAnim.Reset();
        }

        // Explosions and the collision set are cleared every tick, including cabin ticks where
        // they were never processed. Events do not carry over to later ticks.
        m_Explosiones.Vacia();

        VaciaConjuntoColisiones();
    }
    #endregion

    // Hace que el motor se comporte como un ente en movimiento (utilizado en la torreta) movimiento no fluido
    public override void GotoVel(TVector3 pos, float fVel, uint Flags) {
        // While m_bPalmando is set, the order is ignored completely: no state change, and no
        // success or failure is reported.
        if (!m_bPalmando) {
            m_bOrdenActualFallara = false;
            TSector pNuevoSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, pos, m_pBicho.GetSector());

            // Si no estoy en torreta, es un ente normal y tiene un sitio a donde ir
            if ((m_uTipoActividad == 0) && (fVel > 0) && (pNuevoSector == m_pBicho.GetSector())) {
                // Miro si ando o corro
                if (m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_LLEVANDO_ALGO) {
                    m_bCorriendo = false;
                } else {
                    m_bCorriendo = ((Flags & (uint)TFlagsGotoVel.PT_GOTOVEL_CORRIENDO) != 0);
                }

                // Miro si esquiva o no
                m_bDeboEsquivarPeatones = ((Flags & (uint)TFlagsGotoVel.PT_GOTOVEL_NO_ESQUIVAR_PEATONES) == 0);

                // Miramos si estamos en secuencia libre, y si es así nos salimos para poder darle la orden
                if ((RegistroEstados[m_uEstado].SecuenciaLibre()) || ((m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO) && (m_uEstado != GlobalMembers.NADANDO_LENTO))) QuitaSecuenciaLibre();

                SetVel(fVel);
                // The turning speed is 15 degrees when running and 8 degrees when walking.
                SetVelGiro((m_bCorriendo) ? TAngulo.MakeAnguloGrados(15f) : TAngulo.MakeAnguloGrados(8f));

                // Miro si el destino que se quiere llegar está o no cerca:
                if (GlobalMembers.Dist2VectorXY(m_pBicho.m_DescPos.Posicion, pos) > UMBRAL_CERCANIA_GOTO_CORRIENDO) {
                    // Guardamos el destino
                    m_Destino = pos;

                    // Le decimos donde tiene que ir ahora:
                    VaciaSubDestinosEsquivarPeatones();
                    // The sub-destination list is rebuilt with the final target first.
                    // FindBichoEsquivableMasCercano may then add avoidance points, and more than
                    // one entry means there is a detour.
                    m_SubDestinosEsquivarPeatones.InsPrimero(pos);

                    IgnoraBichoFinGotoVel(m_pBicho.GetSector());

                    FindBichoEsquivableMasCercano(m_pBicho.GetSector(), m_pBicho.m_DescPos.Posicion);

                    if (m_SubDestinosEsquivarPeatones.Cuenta() > 1) {
                        TVector3 VectorBicho = m_SubDestinosEsquivarPeatones.GetUltimo();
                        m_TipoFinGotoBuscador = CalculaDireccionSiguienteOrden(VectorBicho);
                    }

                    // Comprobar que las flags de Derribar la puerta son coherentes.
                    if (m_bDerribandoPuerta && m_uEstado != 0) {
                        CBicho pPuerta = null;
                        CBicho.TUsoTransfer enmTransf = CBicho.TUsoTransfer.UTR_NULO;

                        m_pBicho.GetQueTransferUsare(ref pPuerta, ref enmTransf);

                        if (pPuerta == null || enmTransf != CBicho.TUsoTransfer.UTR_DERRIBAR) {
                            m_bDerribandoPuerta = false;
                        }
                    }

                    m_bGirandoConAnim = false;
                    m_bPreGirandoGotoBuscador = false;
                    m_bGotoVelAcercandose = false;
                    m_bAnimFrenando = false;
                    m_bInercias = false;
                    m_bMovimientoFluido = ((Flags & (uint)TFlagsGotoVel.PT_GOTOVEL_FLUIDO) != 0);
                    // Slow swimming never counts as the first route node, so the NADANDO_AL_FRENAR
                    // start below is not retriggered while already swimming slowly.
                    m_bPrimerNodoDeRuta = ((m_uEstado == GlobalMembers.NADANDO_LENTO) ? false : true);

                    // Vemos cual es el angulo sobre el plano XY que hay que dar:
                    m_AngDeseado.SetAtan2(m_Destino.y - m_pBicho.m_DescPos.Posicion.y,
                        m_Destino.x - m_pBicho.m_DescPos.Posicion.x);
                    TAngulo DifAngulo = new TAngulo();

                    DifAngulo.SetResta(m_AngDeseado, m_pBicho.GetAngulo());

                    bool bEncarandoDirecto = false;

                    // Miro si estamos lo suficientemente vueltos como para ir sin el anim del giro
                    // Si estoy mirando al siguiente goto con cierta tolerancia
                    // hago el gotovel con scape,
                    if (DifAngulo.GetDistancia(TAngulo.c_ZeroAng).EsMayorQue(TAngulo.MakeAnguloGrados(1f + 90f))) {
                        if ((((Flags & (uint)TFlagsGotoVel.PT_GOTOVEL_NO_FRENAR_A_GIRAR) != 0) && m_bPrimerNodoDeRuta) || !m_bCorriendo) {
                            SetEstadoSTIN_ENCARANDO_GOTOVEL();
                            // Controlar las animaciones de vuelta y temporizarlas
                            if (m_ModoHorizontalMotor != ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_AGACHADO && m_bCorriendo) {
                                SetVelGiro(TAngulo.MakeAnguloGrados(15f));
                            }
                            SetAnimModoGiro(m_AngDeseado);
                            bEncarandoDirecto = true;
                        }
                    }

                    if (!bEncarandoDirecto) {
                        if (!m_bMovimientoFluido) {
                            // Between 45 and 91 degrees, a non-fluid goto turns with an animation
                            // only when crouched, or when walking with MP_ANIMADO_WALK. Otherwise
                            // it starts moving directly and relies on inertia to take the curve.
                            if (DifAngulo.GetDistancia(TAngulo.c_ZeroAng).EsMayorQue(TAngulo.MakeAnguloGrados(45f))) {
                                if ((((Flags & (uint)TFlagsGotoVel.PT_GOTOVEL_NO_FRENAR_A_GIRAR) != 0) && m_bPrimerNodoDeRuta) || !m_bCorriendo) {
                                    if (m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_AGACHADO) {
                                        SetAnimModoGiro(m_AngDeseado);
                                    } else if (m_FlagsAnims.IsSet((uint)TMotorPeatonFlags.MP_ANIMADO_WALK) && m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO) {
                                        // Añade la animación de giro de 90.
                                        m_bGirandoConAnim = true;
                                        TModoGiro MGiro90 = ClassVariacionesAndar.GetMGiro90VariacionAndar(m_uVariacionAndar);
                                        SetModoGiroSafe(MGiro90, DifAngulo);
                                    }
                                    if (m_bGirandoConAnim) {
                                        // Forward movement is stopped while the 90-degree turn
                                        // animation plays, so the character does not slide during
                                        // the turn.
                                        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                                        SetEstadoSTIN_ENCARANDO_GOTOVEL();
                                    }
                                }
                            }
                        }

                        // Si no tenemos que encarar, no lo hacemos
                        if (!m_bGirandoConAnim) {
                            m_bInercias = true;
                            SetEstadoSTIN_GOTOVEL();
                        }
                    }

                    // Ahora miramos si esta nadando y si es el primer nodo del recorrido,
                    // y ponemos la animación de giro de NADANDO_AL_FRENAR
                    if ((m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO) && (m_bPrimerNodoDeRuta)) {
                        // Si estoy en NADANDO_LENTO, pongo la secuencia de NADANDO_AL_FRENAR
                        if (m_pBicho.GetAnimador().GetNumSecActual() == (ushort)TSecuencias.SEC_MNEO_NADANDO_LENTO) {
                            m_UsaAnim.SetModoAvance(TModoAvance.MA_NADANDO);
                            PonSecuenciaLibre((uint)TSecuencias.SEC_MNEO_NADANDO_AL_FRENAR, 0);
                        } else if (m_pBicho.GetAnimador().GetNumSecActual() == (ushort)TSecuencias.SEC_MNEO_SIN_HACER_NADA) QuitaSecuenciaLibre();
                    }

                    // Hay que confirmar la animación.
                    m_UsaAnim.Confirma();
                    SetEstadoPublico(TEstado.ST_EJECUTANDO);
                } else {      // Si estoy muy cerca, directamente le digo que ya he llegado
                    SetEstadoSTIN_PUNTOALCANZADO();
                    DaOrdenPorCumplida();
                }
            } else {      // O no estoy en el motor adecuado, o la velocidad que quiero alcanzar es 0, me salgo.
                SetEstadoSTIN_FALLADO();
            }
        }
    }
}
