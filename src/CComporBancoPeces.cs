/*
 * Drives a school of fish as one creature: a shared bank position moves along a route, toward a
 * target or away from threats, and each fish is placed around that position and animated. Run is
 * the per-frame entry point. Each frame it checks the senses, runs the behaviour state, moves the
 * bank, moves the fish, writes the bank position back to the creature and animates the fish only
 * while the scenario is being drawn. Three state machines cooperate through shared fields:
 * behaviour (route, flee, eat, attack), bank movement (route, go-to-position), and fish movement
 * (straight line, swirl). Two fish types behave differently: coloured fish flee from anything seen
 * and come to eat when called, while piranhas attack nearby neutral or aleman creatures.
 */
using Unity.Mathematics;

public class CComporBancoPeces : CCompor
{    
    /// <summary>
    /// Per-fish state. m_v3Pos is the world position and m_v3PosAnterior is the previous frame's
    /// position, used for heading. The _Lin fields form a wandering offset inside the bank, the
    /// _Rem fields a circular swirl offset, and m_fLambdaRemLin blends between the two while
    /// swirling.
    /// </summary>
    private class TMultiPez : ISavRWSerialise
    {
        public CAnimChumis m_pAnm3D;

        public TVector3 m_v3Pos;
        public TVector3 m_v3PosAnterior;
        public TAngulo m_angAngulo;
        public TAngulo m_angAnguloInc;
        public int m_nTiempoParaActualizarAngulo;

        public TVector3 m_v3PosB_Lin;
        public TVector3 m_v3VelB_Lin;
        public int m_nTiempoParaCambiar_VelB_Lin;

        public TVector3 m_v3PosB_Rem;
        public float m_fRadio_Rem;
        public TAngulo m_angVelAngular_Rem;
        public TAngulo m_angPosAngularActual_Rem;

        public float m_fLambdaRemLin;
        public float m_fIncLambdaRemLin;

        /// <summary>
        /// Reads or writes the fields in a fixed order, followed by the animation object. Reading
        /// and writing must use the same order, so saved data breaks if fields are reordered or
        /// added here without the matching change.
        /// </summary>
        public int Serialise(ISavRW _pRW)
        {
            m_v3Pos = _pRW.savType(m_v3Pos);
            m_v3PosAnterior = _pRW.savType(m_v3PosAnterior);
            m_angAngulo = _pRW.savType(m_angAngulo);
            m_angAnguloInc = _pRW.savType(m_angAnguloInc);
            m_nTiempoParaActualizarAngulo = _pRW.savType(m_nTiempoParaActualizarAngulo);
            m_v3PosB_Lin = _pRW.savType(m_v3PosB_Lin);
            m_v3VelB_Lin = _pRW.savType(m_v3VelB_Lin);
            m_nTiempoParaCambiar_VelB_Lin = _pRW.savType(m_nTiempoParaCambiar_VelB_Lin);
            m_v3PosB_Rem = _pRW.savType(m_v3PosB_Rem);
            m_fRadio_Rem = _pRW.savType(m_fRadio_Rem);
            m_angVelAngular_Rem = _pRW.savType(m_angVelAngular_Rem);
            m_angPosAngularActual_Rem = _pRW.savType(m_angPosAngularActual_Rem);
            m_fLambdaRemLin = _pRW.savType(m_fLambdaRemLin);
            m_fIncLambdaRemLin = _pRW.savType(m_fIncLambdaRemLin);
            miSav(_pRW);
            
            return 0;
        }
        /// <summary>
        /// Serialises the owned animation instance by reference so that reading can replace it. It
        /// is kept apart from the plain value fields and is called last by Serialise.
        /// </summary>
        public int miSav(ISavRW _pRW)
        {
            

            _pRW.savSerialiseInstance(ref m_pAnm3D);
            

            return 0;
        }
        
        
    }

    /// <summary>
    /// One segment of the closed route, from point index m_nIndicePuntoInicio to m_nIndicePuntoFin.
    /// m_fVelUnit is the inverse of its length, so that multiplying it by a speed gives the
    /// fraction of the segment covered per frame.
    /// </summary>
    private class TTramoRuta : ISavRWSerialise
    {
        public int m_nIndicePuntoInicio;
        public int m_nIndicePuntoFin;
        public float m_fVelUnit;
        public TAngulo m_angAngulo;

        public int Serialise(ISavRW _pRW)
        {
            m_nIndicePuntoInicio = _pRW.savType(m_nIndicePuntoInicio);
            m_nIndicePuntoFin = _pRW.savType(m_nIndicePuntoFin);
            m_fVelUnit = _pRW.savType(m_fVelUnit);
            m_angAngulo = _pRW.savType(m_angAngulo);
            return 0;
        }
    }

    /// <summary>
    /// Frames during which coloured fish ignore the creatures they see after a flight whose first
    /// direction was blocked, so they do not re-plan the escape every frame.
    /// </summary>
    private const int TIEMPO_IGNORANDO_BICHOS_EN_HUIDA = 100;

    /// <summary>
    /// Squared distances throughout: 900 is 30 units to the feeder, 40000 is 200 units for reacting
    /// to a creature, and 10000 is 100 units for a hurried flight.
    /// </summary>
    private const float DIS2_PARA_CONSIDERAR_QUE_ESTOY_CERCA_DEL_BUZO = 900f;
    private const float INCREMENTO_DE_ALTURA_SOBRE_SECTOR = 20f;
    private const float DISTANCIA_A_RECORRER_AL_HUIR = 150.0f;
    private const float DIST2_MAXIMA_A_BICHO_PARA_HUIR = 40000f;
    private const float DIST2_MAXIMA_A_BICHO_PARA_HUIR_PRECIPITADAMENTE = 10000f;


    /// <summary>
    /// Swirl speed cap for each fish, and the range of speeds in normalised bank units that is used
    /// when picking a new wandering velocity inside the bank.
    /// </summary>
    private const float VEL_NOMINAL_MULTIPEZ_ARREMOLINADO = 3f;
    private const float MIN_VEL_NORM_DENTRO_DE_BANCO = 0.001f;
    private const float MAX_VEL_NORM_DENTRO_DE_BANCO = 0.01f;
    private const float DIS2_PARA_CONSIDERAR_YENDO_A_POSICION_CUMPLIDO = 1f;

    private const int FRECUENCIA_DE_ACTUALIZACION_DEL_ANGULO = 2;
    private const int FRECUENCIA_DE_ACTUALIZACION_DE_PERSEGUIR_BUZO_COMIENDO = 10;

    /// <summary>
    /// m_fLambdaRemLin bounces between 0 and just above 0.8, in steps of 0.01 per frame.
    /// </summary>
    private const float INICIO_INTERVALO_LAMBDA_REM_LIN = 0f;
    private const float FIN_INTERVALO_LAMBDA_REM_LIN = 0.8f;
    private const float INC_LAMBDA_REM_LIN = 0.01f;

    /// <summary>
    /// Size of aRotacion, the alternative flight directions tried when the straight one is blocked.
    /// </summary>
    private const int CANTIDAD_DE_ROTACIONES_A_INTENTAR = 7;

    

    /// <summary>
    /// m_nCantidadMultiPeces is the length of m_pMultiPez. The route points and segments share the
    /// same count, because InitTramosRuta makes one segment per point.
    /// </summary>
    CComporBancoPeces.TMultiPez[] m_pMultiPez;
    int m_nCantidadMultiPeces;
    string m_aszNombreRuta;
    int m_nCantidadDePuntosRuta;
    TVector3[] m_pv3PuntoRuta;
    int m_nCantidadTramosRuta;
    CComporBancoPeces.TTramoRuta[] m_pTramoRuta;
    int m_nIndiceTramoRutaActual;
    /// <summary>
    /// Progress along the current route segment, from 0 at its start point to 1 at its end point.
    /// </summary>
    float m_fLambdaTramoRutaActual;
    /// <summary>
    /// The bank's own position. The movement states update it, and ActualizaPosBicho copies it to
    /// the creature or clamps it back to the reachable point.
    /// </summary>
    TVector3 m_v3PosBanco;
    TVector3 m_v3PosBancoDeseada;
    float m_fVelNomBancoSiguiendoRuta;
    float m_fVelNomBancoHuyendo;
    float m_fVelNomBancoComiendo;
    TVector3 m_v3VelBanco;
    TAngulo m_angBanco;
    CRandom m_Random = new CRandom();
    bool m_bOK;
    /// <summary>
    /// The creature that called the fish to eat, or the piranhas' prey. Eating and attacking read
    /// its position and send it messages.
    /// </summary>
    CBicho m_pBichoQueMeDaDeComer;
    /// <summary>
    /// Number of rotated directions tried by the last flight: 0 if the first direction was clear,
    /// and up to 7 if every one was tested.
    /// </summary>
    int m_nTraza_Indice_Rotacion_Huida;

	/// <summary>
	/// Squared speed (1.5 units per frame) above which a threat counts as moving, for the heading
	/// test in PonEnEstado_ST_HUYENDO.
	/// </summary>
	private const float PonEnEstado_ST_HUYENDO_VELOCIDAD_MINIMA_PARA_DECIDIR_SI_TARGET_SE_MUEVE_EN_DIRECCION_A_MI = 2.25f;

    /// <summary>
    /// ST_PRIMER_RUN defers building the route to the first Run, after Attach has given the
    /// component a creature. ST_NULO is the cleared value set by BorraVars.
    /// </summary>
    private enum TEstadoCompor
    {
        ST_SIGUIENDO_RUTA,
        ST_HUYENDO,
        ST_COMIENDO,
        ST_ATACANDO,

        ST_PRIMER_RUN,
        ST_NULO
    };

    CComporBancoPeces.TEstadoCompor m_eEstadoCompor;
    /// <summary>
    /// Frames left in the swirl. It is shared by the eating and attacking states and drives the
    /// swirl entry and exit factors.
    /// </summary>
    int m_nTiempoArremolinados_ST_COMIENDO;
    bool m_bYendoAPosicion_ST_COMIENDO;
    bool m_bSiguiendoABuzo_ST_COMIENDO;
    int m_nTiempoParaIrABuzo_ST_COMIENDO;
    int m_nTiempoIgnorandoBichosEnHuida;

    /// <summary>
    /// Full swirl duration in frames. The 10% and 90% fractions of it mark the swirl fade-out and
    /// fade-in windows.
    /// </summary>
    int m_nTiempoComiendoInicial;
    private enum TEstadoMovBanco
    {
        STB_INACTIVO,
        STB_SIGUIENDO_RUTA,
        STB_YENDO_A_POSICION,
        STB_SIGUIENDO_A_BUZO,
        STB_NULO
    };
    /// <summary>
    /// Distance at which the "rope" pulling a mover reaches full pull. Below it, speed scales with
    /// distance, so a target 25 units away gives half the nominal speed.
    /// </summary>
    private const float LONGITUD_CUERDA_ENGANCHADA_A_POSICION_DESEADA = 50f;
    
    CComporBancoPeces.TEstadoMovBanco m_eEstadoMovBanco;
    /// <summary>
    /// Go-to-position keeps its own segment: start and end points, progress lambda, lambda per unit
    /// of speed, and the easing flags.
    /// </summary>
    TVector3 m_v3PuntoInicio_YendoAPosicion;
    TVector3 m_v3PuntoFin_YendoAPosicion;
    float m_fLambda_YendoAPosicion;
    float m_fVelLambda_YendoAPosicion;
    float m_fVel_YendoAPosicion;
    bool m_bAceleraSuavementeAlSalir_YendoAPosicion;
    bool m_bDeceleraSuavementeAlLlegar_YendoAPosicion;
    /// <summary>
    /// m_bFrenandoAlLlegar is set once lambda reaches 1. m_bCumplido is set when the bank is within
    /// 1 unit of the end point. Both are cleared whenever a new go-to-position starts.
    /// </summary>
    bool m_bCumplido_STB_YENDO_A_POSICION;
    bool m_bFrenandoAlLlegar_STB_YENDO_A_POSICION;
    /// <summary>
    /// Wall-crossing detour state. While the flag is set, the current leg ends at an intermediate
    /// point, and the real goal and its deceleration choice are kept here until a later leg reaches
    /// it.
    /// </summary>
    bool m_bYendoAPosicion_SuperaParedes;
    TVector3 m_v3PosDestino_SuperaParedes;
    bool m_bDeceleraSuavementeAlLlegar_SuperaParedes;
    

    private enum TEstadoMovMultiPeces 
    {
        STM_INACTIVO,
        STM_LINEA_RECTA,
        STM_REMOLINO,
        STM_NULO
    };
    /// <summary>
    /// Squared displacement per frame (0.5 units) that a fish must exceed before its heading
    /// follows its motion.
    /// </summary>
    private const float MIN_MOD2_VEL_MULTIPEZ_PARA_CAMBIAR_ANGULO = 0.25f;
    
    CComporBancoPeces.TEstadoMovMultiPeces m_eEstadoMovMultiPeces;
    /// <summary>
    /// Swirl blend factors, both in 0..1. They are recomputed every swirl frame and multiply both
    /// the fish's blend toward the swirl and its pull toward its blended target.
    /// </summary>
    float m_fFactorEntradaRemolino;
    float m_fFactorSalidaRemolino;


    private enum TTipoPeces
    {
        P_COLORES,
        P_PIRANYAS
    };
    CComporBancoPeces.TTipoPeces m_TipoPeces;

    private enum TEstadoMovVolumen
    {
        ST_MOVV_NORMAL,
        ST_MOVV_EXPANDIENDO,
        ST_MOVV_CONTRAYENDO,
        ST_MOVV_NULO
    };
    CComporBancoPeces.TEstadoMovVolumen m_eEstadoMovVolumen;
    /// <summary>
    /// Scale from normalised per-fish offsets to world units. Both values start at the
    /// VOLUMEN_OCUPADO setting.
    /// </summary>
    float m_fVolumenOcupadoMaximo;
    float m_fVolumenOcupadoActual;

    

    /// <summary>
    /// On read, the fields are cleared first so that nothing from a previous state survives, and
    /// then the base data is handled. The component's own fields follow only if the base reports it
    /// is OK.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        
        int iResultado = 0;

        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);
        if (IsOk())
        {
            m_nCantidadMultiPeces = _pRW.savType(m_nCantidadMultiPeces);
            // The fish array is read before the route data. Enum fields are stored as single bytes
            // further down.
            m_pMultiPez = _pRW.savSerialiseArray(m_pMultiPez);
            m_aszNombreRuta = _pRW.savStandardSerialise(m_aszNombreRuta);
            m_nCantidadDePuntosRuta = _pRW.savType(m_nCantidadDePuntosRuta);
            m_pv3PuntoRuta = _pRW.savStandardSerialise(m_pv3PuntoRuta);
            m_nCantidadTramosRuta = _pRW.savType(m_nCantidadTramosRuta);
            
            m_pTramoRuta = _pRW.savSerialiseArray(m_pTramoRuta);
            m_nIndiceTramoRutaActual = _pRW.savType(m_nIndiceTramoRutaActual);
            m_fLambdaTramoRutaActual = _pRW.savType(m_fLambdaTramoRutaActual);
            m_v3PosBanco = _pRW.savType(m_v3PosBanco);
            m_v3PosBancoDeseada = _pRW.savType(m_v3PosBancoDeseada);
            m_fVelNomBancoSiguiendoRuta = _pRW.savType(m_fVelNomBancoSiguiendoRuta);
            m_fVelNomBancoHuyendo = _pRW.savType(m_fVelNomBancoHuyendo);
            m_fVelNomBancoComiendo = _pRW.savType(m_fVelNomBancoComiendo);
            m_v3VelBanco = _pRW.savType(m_v3VelBanco);
            m_angBanco = _pRW.savType(m_angBanco);
            // The random generator's state is saved, so that after a load the fish keep drawing
            // the same sequence they would have drawn.
            m_Random.Serialise(_pRW);
            m_bOK = _pRW.savType(m_bOK);
            m_pBichoQueMeDaDeComer = _pRW.savPtr(m_pBichoQueMeDaDeComer);
            m_nTraza_Indice_Rotacion_Huida = _pRW.savType(m_nTraza_Indice_Rotacion_Huida);
            m_eEstadoCompor = (CComporBancoPeces.TEstadoCompor)_pRW.savType((byte)m_eEstadoCompor);
            m_nTiempoArremolinados_ST_COMIENDO = _pRW.savType(m_nTiempoArremolinados_ST_COMIENDO);
            m_bYendoAPosicion_ST_COMIENDO = _pRW.savType(m_bYendoAPosicion_ST_COMIENDO);
            m_bSiguiendoABuzo_ST_COMIENDO = _pRW.savType(m_bSiguiendoABuzo_ST_COMIENDO);
            m_nTiempoParaIrABuzo_ST_COMIENDO = _pRW.savType(m_nTiempoParaIrABuzo_ST_COMIENDO);
            m_nTiempoIgnorandoBichosEnHuida = _pRW.savType(m_nTiempoIgnorandoBichosEnHuida);
            m_nTiempoComiendoInicial = _pRW.savType(m_nTiempoComiendoInicial);
            m_eEstadoMovBanco = (CComporBancoPeces.TEstadoMovBanco)_pRW.savType((byte)m_eEstadoMovBanco);
            m_v3PuntoInicio_YendoAPosicion = _pRW.savType(m_v3PuntoInicio_YendoAPosicion);
            m_v3PuntoFin_YendoAPosicion = _pRW.savType(m_v3PuntoFin_YendoAPosicion);
            m_fLambda_YendoAPosicion = _pRW.savType(m_fLambda_YendoAPosicion);
            m_fVelLambda_YendoAPosicion = _pRW.savType(m_fVelLambda_YendoAPosicion);
            m_fVel_YendoAPosicion = _pRW.savType(m_fVel_YendoAPosicion);
            m_bAceleraSuavementeAlSalir_YendoAPosicion = _pRW.savType(m_bAceleraSuavementeAlSalir_YendoAPosicion);
            m_bDeceleraSuavementeAlLlegar_YendoAPosicion = _pRW.savType(m_bDeceleraSuavementeAlLlegar_YendoAPosicion);
            m_bCumplido_STB_YENDO_A_POSICION = _pRW.savType(m_bCumplido_STB_YENDO_A_POSICION);
            m_bFrenandoAlLlegar_STB_YENDO_A_POSICION = _pRW.savType(m_bFrenandoAlLlegar_STB_YENDO_A_POSICION);
            m_bYendoAPosicion_SuperaParedes = _pRW.savType(m_bYendoAPosicion_SuperaParedes);
            m_v3PosDestino_SuperaParedes = _pRW.savType(m_v3PosDestino_SuperaParedes);
            m_bDeceleraSuavementeAlLlegar_SuperaParedes = _pRW.savType(m_bDeceleraSuavementeAlLlegar_SuperaParedes);
            m_eEstadoMovMultiPeces = (CComporBancoPeces.TEstadoMovMultiPeces)_pRW.savType((byte)m_eEstadoMovMultiPeces);
            m_fFactorEntradaRemolino = _pRW.savType(m_fFactorEntradaRemolino);
            m_fFactorSalidaRemolino = _pRW.savType(m_fFactorSalidaRemolino);
            m_eEstadoMovVolumen = (CComporBancoPeces.TEstadoMovVolumen)_pRW.savType((byte)m_eEstadoMovVolumen);
            m_fVolumenOcupadoMaximo = _pRW.savType(m_fVolumenOcupadoMaximo);
            m_TipoPeces = (CComporBancoPeces.TTipoPeces)_pRW.savType((byte)m_TipoPeces);
            // This field is saved after m_TipoPeces, not next to m_fVolumenOcupadoMaximo. The read
            // and write sides share this order.
            m_fVolumenOcupadoActual = _pRW.savType(m_fVolumenOcupadoActual);
        }

        return iResultado;
    }

    public CComporBancoPeces()
    {
        m_bOK = false;
    }

    /// <summary>
    /// Ends any previous setup and clears all fields, then reads the settings from the
    /// configuration block. The route itself is only built on the first Run. m_bOK becomes true
    /// only when the base Init and the fish array allocation both succeed.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();

        int iResultado = base.Init(pMsb);
        if (iResultado == 0)
        {
            // Every setting has a default: 1 fish, route speed 1, eating speed 4, flight speed 5,
            // volume 100 and an empty route name.
            m_nCantidadMultiPeces = pMsb.FindKeyedInt("CANTIDAD_MULTIPECES", 1);
            m_pMultiPez = Arrays.NewArray<TMultiPez>(m_nCantidadMultiPeces);
            if (m_pMultiPez == null)
            {
                iResultado = 1;
            }
        }
        m_nTiempoComiendoInicial = 30;
        // The eating or swirl duration comes from the global parameters.
        m_nTiempoComiendoInicial = Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_PECES_COMIENDO;
        m_fVelNomBancoSiguiendoRuta = pMsb.FindKeyedFloat("VELOCIDAD_BANCO", 1f);
        m_fVelNomBancoComiendo = pMsb.FindKeyedFloat("VELOCIDAD_BANCO_COMIENDO", 4f);
        m_fVelNomBancoHuyendo = pMsb.FindKeyedFloat("VELOCIDAD_BANCO_HUYENDO", 5f);
        m_fVolumenOcupadoMaximo = pMsb.FindKeyedFloat("VOLUMEN_OCUPADO", 100f);
        m_fVolumenOcupadoActual = m_fVolumenOcupadoMaximo;


        if (iResultado == 0)
        {
            m_aszNombreRuta = pMsb.FindKeyedStr("RUTA", "");
        }

        IniTipoPeces(pMsb);


        // Forces Run to build the route from m_aszNombreRuta on its first call.
        m_eEstadoCompor = TEstadoCompor.ST_PRIMER_RUN;

        m_bOK = (iResultado == 0);
        return iResultado;
    }

    /// <summary>
    /// Releases the fish and route arrays and ends the base only if the component is OK.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();

            base.End();
        }
    }

    /// <summary>
    /// Order matters here. The senses can switch the behaviour before it runs. The bank moves
    /// before the fish, because the fish offsets are added to the new bank position.
    /// ActualizaPosBicho may then clamp the bank for the next frame.
    /// </summary>
    public override void Run()
    {
        if (m_eEstadoCompor == TEstadoCompor.ST_PRIMER_RUN)
        {
            Run_ST_PRIMER_RUN();
        }


        // iResultado is never changed here, so the behaviour switch always runs.
        int iResultado = 0;

        CompruebaSentidos();
        if (iResultado == 0)
        {
            switch (m_eEstadoCompor)
            {
                case TEstadoCompor.ST_SIGUIENDO_RUTA: Run_ST_SIGUIENDO_RUTA(); break;
                case TEstadoCompor.ST_HUYENDO: Run_ST_HUYENDO(); break;
                case TEstadoCompor.ST_COMIENDO: Run_ST_COMIENDO(); break;
                case TEstadoCompor.ST_ATACANDO: Run_ST_ATACANDO(); break;
            }
        }

        Run_MovBanco();
        Run_MovMultipeces();
        ActualizaPosBicho();
        if (Misc.GetDescEscenario(m_pBicho.m_nEscenario).EstaPintandoseActualmente())
        {
            RunAnimador();
        }
    }

    /// <summary>
    /// A feeding call is accepted only when the school is not already eating. The sender becomes
    /// the feeder, and its current position becomes the place to eat.
    /// </summary>
    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        TMensaje eMensaje = (TMensaje)iMensaje;
        switch (eMensaje)
        {
            case TMensaje.MSG_PECES_VENID_A_COMER:
                if (m_eEstadoCompor != TEstadoCompor.ST_COMIENDO)
                {
                    m_pBichoQueMeDaDeComer = (CBicho)objParam;
                    PonEnEstado_ST_COMIENDO(m_pBichoQueMeDaDeComer.GetPos());
                }
                break;

            default:
                break;
        }
    }


    /// <summary>
    /// Places the bank at the creature's position, seeds the random generator with the creature's
    /// token so each school differs, sets view and flag bits, and then creates and initialises one
    /// animation per fish. A failed animation init is stored in iResultado and stops the setup of
    /// the remaining fish.
    /// </summary>
    public override int Attach(CBicho pBicho)
    {
        int iResultado = 0;

        iResultado = base.Attach(pBicho);
        m_v3PosBanco = m_pBicho.GetPos();
        m_Random.Init(m_pBicho.GetToken());
        m_pBicho.GetVista().SetSubtipoTriangular(2u);
        m_pBicho.GetFlags().Set(4096u);

        pBicho.GetVista().GetFlagsAQuienVeo().Set(1);
        pBicho.GetVista().GetFlagsAQuienVeo().Set(0);
        pBicho.GetVista().GetFlagsAQuienVeo().Set(44);

        if (iResultado == 0)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_BANCO_PECES,null);
            for (int i = 0; i < m_nCantidadMultiPeces; i++)
            {
                m_pMultiPez[i].m_pAnm3D = new CAnimChumis();
                if (m_pMultiPez[i].m_pAnm3D == null)
                {
                    iResultado = 1;
                }
                if (iResultado == 0)
                {
                    string aszNombreAnimacion3D = "BancoA.abi";
                    // Piranhas all use one animation. Coloured fish alternate between two by
                    // index: even indices use BancoA and odd ones use BancoB.
                    if (m_TipoPeces == CComporBancoPeces.TTipoPeces.P_PIRANYAS)
                    {
                        aszNombreAnimacion3D = "Piranias.abi";
                    }
                    else if ((i % 2) != 0)
                    {
                        aszNombreAnimacion3D = "BancoB.abi";
                    }
                    iResultado = m_pMultiPez[i].m_pAnm3D.Init(m_pBicho.m_nEscenario,aszNombreAnimacion3D, null,m_pBicho.GetToken(), ETipoVisualDinamico.TVD_NORMAL);
                    // The wandering timer starts at 0, so the first straight-line update picks a
                    // new random velocity at once. The heading counter alternates 0,1,0,1 by
                    // index.
                    m_pMultiPez[i].m_pAnm3D.InitVolCilindro(10f, 10f);
                    m_pMultiPez[i].m_v3PosB_Lin = TVector3.Zero;
                    m_pMultiPez[i].m_nTiempoParaCambiar_VelB_Lin = 0;
                    m_pMultiPez[i].m_nTiempoParaActualizarAngulo = i % FRECUENCIA_DE_ACTUALIZACION_DEL_ANGULO;
                    // The swirl radius is random, and the angular speed in degrees is the radius
                    // times a random factor, so wider circles turn faster in degrees. A random bit
                    // picks the turning direction.
                    m_pMultiPez[i].m_fRadio_Rem = m_Random.GetRandFloat(1f, 0.4f);
                    m_pMultiPez[i].m_angVelAngular_Rem.SetGrados(m_pMultiPez[i].m_fRadio_Rem * m_Random.GetRandFloat(6f, 3f));
                    if (m_Random.GetRandUnsigned(1u, 0u) != 0u)
                    {
                        m_pMultiPez[i].m_angVelAngular_Rem.SetNegate();
                    }
                    m_pMultiPez[i].m_angPosAngularActual_Rem.SetGrados(m_Random.GetRandFloat(360f, 0f));
                    // The swirl blend phase is staggered by index, so the fish do not pulse
                    // together. With 4 fish the phases are 0, 0.25, 0.5 and 0.75.
                    m_pMultiPez[i].m_fLambdaRemLin = (float)i / (float)m_nCantidadMultiPeces;
                    m_pMultiPez[i].m_fIncLambdaRemLin = INC_LAMBDA_REM_LIN;
                }
            }
        }

        return iResultado;        
    }
    
    public override void Detach()
    {
        m_pBicho = null;
    }


    

    /// <summary>
    /// Resets every field to its empty value. It is used by Init and by Serialise before reading,
    /// so that a read starts from a known state.
    /// </summary>
    void BorraVars()
    {
        m_bYendoAPosicion_SuperaParedes = false;
        m_bDeceleraSuavementeAlLlegar_SuperaParedes = false;
        m_v3PosDestino_SuperaParedes.x = m_v3PosDestino_SuperaParedes.y = m_v3PosDestino_SuperaParedes.z;
        m_bYendoAPosicion_ST_COMIENDO = false;
        m_bSiguiendoABuzo_ST_COMIENDO = false;
        m_nTiempoParaIrABuzo_ST_COMIENDO = 0;
        m_nTiempoIgnorandoBichosEnHuida = 0;
        m_nTraza_Indice_Rotacion_Huida = 0;
        m_pMultiPez = null;
        m_nCantidadMultiPeces = 0;
        m_aszNombreRuta = "";
        m_nCantidadDePuntosRuta = 0;
        m_pv3PuntoRuta = null;
        m_nCantidadTramosRuta = 0;
        m_pTramoRuta = null;
        m_nIndiceTramoRutaActual = 0;
        m_fLambdaTramoRutaActual = 0f;
        m_v3PosBanco = TVector3.Zero;
        m_v3PosBancoDeseada = TVector3.Zero;
        m_fVelNomBancoSiguiendoRuta = 0f;
        m_fVelNomBancoComiendo = 0f;
        m_fVelNomBancoHuyendo = 0f;
        m_v3VelBanco = TVector3.Zero;
        m_angBanco.SetZero();
        
        m_pBichoQueMeDaDeComer = null;
        m_bOK = false;


        m_eEstadoCompor = TEstadoCompor.ST_NULO;
        m_nTiempoArremolinados_ST_COMIENDO = 0;

        m_eEstadoMovBanco = TEstadoMovBanco.STB_NULO;
        m_v3PuntoInicio_YendoAPosicion = TVector3.Zero;
        m_v3PuntoFin_YendoAPosicion  = TVector3.Zero;
        m_fLambda_YendoAPosicion = 0f;
        m_fVelLambda_YendoAPosicion = 0f;
        m_fVel_YendoAPosicion = 0f;
        m_bAceleraSuavementeAlSalir_YendoAPosicion = false;
        m_bDeceleraSuavementeAlLlegar_YendoAPosicion  = false;
        m_bCumplido_STB_YENDO_A_POSICION = false;
        m_bFrenandoAlLlegar_STB_YENDO_A_POSICION  = false;
        
        m_eEstadoMovMultiPeces = TEstadoMovMultiPeces.STM_NULO;

        m_eEstadoMovVolumen = TEstadoMovVolumen.ST_MOVV_NULO;
        m_fVolumenOcupadoMaximo = 0f;
        m_fVolumenOcupadoActual = 0.0f;

        m_TipoPeces = TTipoPeces.P_COLORES;
    }

    /// <summary>
    /// Drops the animation references and arrays only when the component was OK. Otherwise nothing
    /// is released.
    /// </summary>
    void LiberaVars()
    {
        if (m_bOK)
        {
            for (int i = 0; i < m_nCantidadMultiPeces; i++)
            {
                m_pMultiPez[i].m_pAnm3D = null;
            }

            m_pMultiPez = null;
            m_pv3PuntoRuta = null;
            m_pTramoRuta = null;
        }
    }

   
    
    
    

    /// <summary>
    /// Builds a closed loop with one segment per route point. Segment i runs from point i to point
    /// i+1, and the last wraps to point 0. With 3 points the segments are 0→1, 1→2 and 2→0. Each
    /// segment stores the inverse of its length and its heading in the XY plane.
    /// </summary>
    int InitTramosRuta()
    {
        int iResultado = 0;

        m_nCantidadTramosRuta = m_nCantidadDePuntosRuta;

        m_pTramoRuta = Arrays.NewArray<CComporBancoPeces.TTramoRuta>(m_nCantidadTramosRuta);
        if (m_pTramoRuta == null)
        {
            iResultado = 1;
        }

        if (iResultado == 0)
        {
            for (int i = 0; i < m_nCantidadTramosRuta; i++)
            {
                m_pTramoRuta[i].m_nIndicePuntoInicio = i;
                int iIndice = i + 1;
                if (iIndice >= m_nCantidadDePuntosRuta)
                {
                    iIndice = 0;
                }
                m_pTramoRuta[i].m_nIndicePuntoFin = iIndice;
                m_pTramoRuta[i].m_fVelUnit = 1f / GlobalMembers.DistVector(m_pv3PuntoRuta[m_pTramoRuta[i].m_nIndicePuntoFin], m_pv3PuntoRuta[m_pTramoRuta[i].m_nIndicePuntoInicio]);
                m_pTramoRuta[i].m_angAngulo.SetFromVector(m_pv3PuntoRuta[m_pTramoRuta[i].m_nIndicePuntoFin].x - m_pv3PuntoRuta[m_pTramoRuta[i].m_nIndicePuntoInicio].x, m_pv3PuntoRuta[m_pTramoRuta[i].m_nIndicePuntoFin].y - m_pv3PuntoRuta[m_pTramoRuta[i].m_nIndicePuntoInicio].y);
            }
        }
        return iResultado;
    }
    
    /// <summary>
    /// Returns to normal behaviour: the bank rejoins the route at its nearest segment start, and
    /// the fish return to straight-line wandering.
    /// </summary>
    void PonEnEstado_ST_SIGUIENDO_RUTA()
    {
        m_eEstadoCompor = TEstadoCompor.ST_SIGUIENDO_RUTA;
        PonEnEstadoMovBanco_STB_SIGUIENDO_RUTA();
        PonEnEstadoMovMultiPeces_STM_LINEA_RECTA();
        PonEnEstadoMovVolumen_ST_MOVV_NORMAL();
    }

    /// <summary>
    /// Picks an escape point 150 units away from what the fish see. If the straight path is
    /// blocked, it tries rotated directions and starts a 100-frame period of ignoring creatures. It
    /// then decides the bank's speed from whether the threat is heading toward the school, and
    /// sends the bank there.
    /// </summary>
    void PonEnEstado_ST_HUYENDO(TVector3 v3PosDeLaQueHuir, TVector2 v2VelDelBichoQueNosHaceHuir, bool bHuidaPrecipitadaSiempre = false)
    {
        m_eEstadoCompor = TEstadoCompor.ST_HUYENDO;
        TVector3 v3NormDirDeHuida = new TVector3();
        CalculaDireccionDeHuida(ref v3NormDirDeHuida);
        TVector3 v3PosALaQueHuir = new TVector3();
        GlobalMembers.AddScaledVector(ref v3PosALaQueHuir, m_pBicho.GetPos(), v3NormDirDeHuida, DISTANCIA_A_RECORRER_AL_HUIR);
        // If the path is blocked, PuntoDeHuidaSinObstaculos moves the candidate back to the
        // reachable point. So even when every rotation fails, the last clamped point is still used
        // as the target.
        bool bHayCamino = PuntoDeHuidaSinObstaculos(ref v3PosALaQueHuir);
        if (bHayCamino == false)
        {
            m_nTiempoIgnorandoBichosEnHuida = TIEMPO_IGNORANDO_BICHOS_EN_HUIDA;
        }
        int i = 0;
        while ((i < CANTIDAD_DE_ROTACIONES_A_INTENTAR) && (bHayCamino == false) )
        {
            TVector3 v3DirDeHuida = new TVector3();
            // Each attempt rotates the original direction about Z by the next entry of aRotacion,
            // and does not build on the previous rotated direction.
            GlobalMembers.RotateVectorZ(ref v3DirDeHuida, v3NormDirDeHuida, aRotacion[i].fCos, aRotacion[i].fSin);
            GlobalMembers.AddScaledVector(ref v3PosALaQueHuir, m_pBicho.GetPos(), v3DirDeHuida, DISTANCIA_A_RECORRER_AL_HUIR);
            bHayCamino = PuntoDeHuidaSinObstaculos(ref v3PosALaQueHuir);
            i++;
        }
        m_nTraza_Indice_Rotacion_Huida = i;
        bool bHuidaPrecipitada = false;
        if (bHuidaPrecipitadaSiempre == true)  
        {
            bHuidaPrecipitada = false;
        }
        else 
        {
                // The vector from the threat to the school is compared with the threat's velocity.
                // They are within 60 degrees and the threat's squared speed exceeds 2.25 exactly
                // when it is moving toward the school.
                TVector3 v3DirBichoLejos = new TVector3();
                GlobalMembers.SubVector(ref v3DirBichoLejos, m_pBicho.GetPos(), v3PosDeLaQueHuir);
                TAngulo angDirBichoLejos = new TAngulo();
                TAngulo angVelBichoQueHuye = new TAngulo();
                angDirBichoLejos.SetFromVector(v3DirBichoLejos.x, v3DirBichoLejos.y);
                angVelBichoQueHuye.SetFromVector(v2VelDelBichoQueNosHaceHuir.x, v2VelDelBichoQueNosHaceHuir.y);
                if ((angDirBichoLejos.GetDistancia(angVelBichoQueHuye).EsMenorQue(TAngulo.c_60_Ang) == true) && (GlobalMembers.Mod2Vector(v2VelDelBichoQueNosHaceHuir) > PonEnEstado_ST_HUYENDO_VELOCIDAD_MINIMA_PARA_DECIDIR_SI_TARGET_SE_MUEVE_EN_DIRECCION_A_MI))
                {
                    bHuidaPrecipitada = false;
                }
                else
                {
                    bHuidaPrecipitada = true;
                }
        }
        // The speed is picked by the hurried flag. The acceleration easing is passed as that flag
        // only if the previous go-to-position had been completed. Deceleration keeps its default,
        // true.
        PonEnEstadoMovBanco_STB_YENDO_A_POSICION(v3PosALaQueHuir, bHuidaPrecipitada ? m_fVelNomBancoSiguiendoRuta : m_fVelNomBancoHuyendo, true, m_bCumplido_STB_YENDO_A_POSICION ? bHuidaPrecipitada : false);
        PonEnEstadoMovMultiPeces_STM_LINEA_RECTA();
        PonEnEstadoMovVolumen_ST_MOVV_EXPANDIENDO();
    }
    /// <summary>
    /// Eating differs by type. Coloured fish travel to the food first, while piranhas start
    /// swirling in place.
    /// </summary>
    void PonEnEstado_ST_COMIENDO(TVector3 v3PosComer)
    {
        m_eEstadoCompor = TEstadoCompor.ST_COMIENDO;
        switch (m_TipoPeces)
        {
            case TTipoPeces.P_COLORES:
                {
                    PonEnEstado_ST_COMIENDO_PecesColores(v3PosComer);
                }
                break;
            case TTipoPeces.P_PIRANYAS:
                {
                    PonEnEstado_ST_COMIENDO_PecesPiranyas(v3PosComer);
                }
                break;
        }
    }
    
    
    

    /// <summary>
    /// Dispatches to the sense check of the fish type. Any unexpected type is treated as coloured.
    /// The returned flag reports a behaviour change but is not used by Run.
    /// </summary>
    bool CompruebaSentidos()
    {
        bool bHeCambiadoDeEstadoCompor = false;
        switch (m_TipoPeces)
        {
            case TTipoPeces.P_COLORES:
                {
                    bHeCambiadoDeEstadoCompor = CompruebaSentidosPecesColores();
                }
                break;
            case TTipoPeces.P_PIRANYAS:
                {
                    bHeCambiadoDeEstadoCompor = CompruebaSentidosPecesPiranyas();
                }
                break;
            default:
                {
                    bHeCambiadoDeEstadoCompor = CompruebaSentidosPecesColores();
                }
                break;
        }
        return bHeCambiadoDeEstadoCompor;
    }
    
    /// <summary>
    /// Copies the route's steps into m_pv3PuntoRuta by walking it forward from step 0. Only
    /// go-to-point steps that advance normally store a position; other slots keep the array's
    /// default value. Without a route, a single point at the creature's position is stored and no
    /// segments are built, so route following leaves the bank still.
    /// </summary>
    void Run_ST_PRIMER_RUN()
    {
        
        CRuta pRuta = Globals.g_pMundo.GetIntendencia().GetRuta(m_aszNombreRuta);
        if (pRuta != null)
        {
            m_nCantidadDePuntosRuta = pRuta.GetCantEscalas();
            m_pv3PuntoRuta = Arrays.NewArray<TVector3>(m_nCantidadDePuntosRuta);
            CRuta.TEstadoRuta EstadoRuta = new CRuta.TEstadoRuta();
            EstadoRuta.iDireccion = 1;
            EstadoRuta.iEscalaActual = 0;
            for (int i = 0; i < m_nCantidadDePuntosRuta; i++)
            {   
                CEscala pEscala = pRuta.GetEscala(EstadoRuta);                
                switch(pRuta.Avanzar(EstadoRuta))
                {
                    case CRuta.TAccionAlAvanzar.TA_STOPPED:
                    case CRuta.TAccionAlAvanzar.TA_JUMP:
                    case CRuta.TAccionAlAvanzar.TA_RUTA_FINAL:
                    case CRuta.TAccionAlAvanzar.TA_EXIT:
                        {

                        }
                        break;
                    case CRuta.TAccionAlAvanzar.TA_SEGUIR:
                        {
                            CEscala.TVerbo verbo = pEscala.m_pAccion.Verbo;
                            if (verbo== CEscala.TVerbo.V_IR_A_PUNTO)
                            {
                                CEscala.TAcc_IrAPunto pAccionIrAPunto = (CEscala.TAcc_IrAPunto)pEscala.m_pAccion; 
                                m_pv3PuntoRuta[i] = pAccionIrAPunto.DescPos.Posicion;
                            }
                        }
                        break;
                    
                
                }                        
            }                    
            InitTramosRuta();        
            
        }
        else
        {            
            m_nCantidadDePuntosRuta = 1;
            m_pv3PuntoRuta = new TVector3[m_nCantidadDePuntosRuta];
            m_pv3PuntoRuta[0] = m_pBicho.GetPos();            
        }

        PonEnEstado_ST_SIGUIENDO_RUTA();        
    }

    
    void Run_ST_SIGUIENDO_RUTA()
    {        
        
    } 

    void Run_ST_YENDO_A_POSICION()
    {
    }

    /// <summary>
    /// Fleeing ends as soon as the bank reaches its escape point, within 1 unit.
    /// </summary>
    void Run_ST_HUYENDO()
    {
        if (m_bCumplido_STB_YENDO_A_POSICION)
        {
            PonEnEstado_ST_SIGUIENDO_RUTA();
        }
    }

    /// <summary>
    /// Coloured fish eating runs in three phases. The bank first travels to the food. When it
    /// starts braking, the feeder is told to begin and the swirl starts. Once it has arrived, the
    /// bank follows the feeder until the swirl runs out.
    /// </summary>
    void Run_ST_COMIENDO()
    {
        if (m_bYendoAPosicion_ST_COMIENDO)
        {
            // Checking that the swirl timer is zero makes the begin message and the swirl start
            // happen only once, even though braking stays true on later frames.
            if ((m_bFrenandoAlLlegar_STB_YENDO_A_POSICION == true) && (m_nTiempoArremolinados_ST_COMIENDO == 0))
            {
                m_pBichoQueMeDaDeComer.RecibeMensaje((int)TMensaje.MSG_PECES_COMENZAD_A_COMER, null);
                m_nTiempoArremolinados_ST_COMIENDO = m_nTiempoComiendoInicial;                
                PonEnEstadoMovMultiPeces_STM_REMOLINO();
                PonEnEstadoMovVolumen_ST_MOVV_NORMAL();
            }
            if (m_bCumplido_STB_YENDO_A_POSICION == true)
            {
                m_bYendoAPosicion_ST_COMIENDO = false;
                m_bSiguiendoABuzo_ST_COMIENDO = true;
            }
        }
        if (m_bSiguiendoABuzo_ST_COMIENDO == true)
        {
            // The timer starts at 0, so the first frame here acts immediately. After that the bank
            // re-aims at the feeder every 10 frames, while more than 10% of the swirl time remains
            // and the feeder is over 30 units away.
            m_nTiempoParaIrABuzo_ST_COMIENDO--;
            if (m_nTiempoParaIrABuzo_ST_COMIENDO <= 0)
            {
                m_nTiempoParaIrABuzo_ST_COMIENDO = FRECUENCIA_DE_ACTUALIZACION_DE_PERSEGUIR_BUZO_COMIENDO;
                if (m_nTiempoArremolinados_ST_COMIENDO > (int)(m_nTiempoComiendoInicial * 0.1f))
                {
                    if (GlobalMembers.Dist2Vector(m_pBichoQueMeDaDeComer.GetPos(), m_v3PosBanco) > DIS2_PARA_CONSIDERAR_QUE_ESTOY_CERCA_DEL_BUZO)
                    {
                        PonEnEstadoMovBanco_STB_YENDO_A_POSICION(m_pBichoQueMeDaDeComer.GetPos(), m_fVelNomBancoComiendo, true, false);        
                    }
                }
            }
        }

        // When the swirl counts down to 0, coloured fish send the final eat message and the school
        // returns to its route.
        if (m_nTiempoArremolinados_ST_COMIENDO != 0)
        {
            m_nTiempoArremolinados_ST_COMIENDO--;
            if (m_nTiempoArremolinados_ST_COMIENDO == 0)
            {
                if (m_TipoPeces == TTipoPeces.P_COLORES)
                {

                    m_pBichoQueMeDaDeComer.RecibeMensaje((int)TMensaje.MSG_PECES_REALMENTE_A_COMER, null);
                }
                PonEnEstado_ST_SIGUIENDO_RUTA();
            }
        }
    }

    void PonEnEstadoMovBanco_STB_INACTIVO()
    {
        m_eEstadoMovBanco = TEstadoMovBanco.STB_INACTIVO;
    }

    /// <summary>
    /// Rejoining picks the segment whose start point is nearest the bank and restarts it at
    /// progress 0. If no start point is within the sentinel squared distance, the previous segment
    /// index is kept.
    /// </summary>
    void PonEnEstadoMovBanco_STB_SIGUIENDO_RUTA()
    {
        // 1. Ponemos máquina de estados en situación STB_SIGUIENDO_RUTA
        m_eEstadoMovBanco = TEstadoMovBanco.STB_SIGUIENDO_RUTA;

        // 2. Se busca el punto de la Ruta más próximo al banco para
        // establecer la posición-ruta del banco. Esto supone algunas
        // limitaciones: Primero, estamos dando por sentado que siempre se usará
        // Itinerario_Directo para incluir al punto próximo dentro del segmento de linea en estudio.
        // Segundo, no se garantiza que sea el punto más próximo, ya que este punto es el origen del tramo tramo, no su final.
        if (m_pTramoRuta != null)
        {
            float fDist2TramoRutaActual;
            fDist2TramoRutaActual = 9.999999e+6f;
            for (int i = 0; i < m_nCantidadTramosRuta; i++)
            {
                float fDist2TramoEnEstudio = GlobalMembers.Dist2Vector(m_pv3PuntoRuta[m_pTramoRuta[i].m_nIndicePuntoInicio], m_v3PosBanco);
                if (fDist2TramoEnEstudio < fDist2TramoRutaActual)
                {
                    fDist2TramoRutaActual = fDist2TramoEnEstudio;
                    m_nIndiceTramoRutaActual = i;
                }
            }
        }
        else
        {
            m_nIndiceTramoRutaActual = 0;
        }
        m_fLambdaTramoRutaActual  = 0f;        
    }

    /// <summary>
    /// Starts a straight, eased move to v3Pos. With wall crossing on, it traces toward the kept
    /// final goal. If the trace fails before arriving, the leg is cut to the reachable point raised
    /// 20 units, and a detour flag is set so that arriving there plans again toward the kept goal.
    /// If the trace succeeds, the flag is toggled and the call repeats without wall crossing.
    /// </summary>
    void PonEnEstadoMovBanco_STB_YENDO_A_POSICION(TVector3 v3Pos, float fVel, bool bSuperaParedes = true, bool bAceleraSuavementeAlSalir = true, bool bDeceleraSuavementeAlLlegar = true)
    {
        bool bSituarEnMovPosicionResuelta = true;
        TVector3 v3PosDestino = v3Pos;
        if (bSuperaParedes == true)
        {
            m_bDeceleraSuavementeAlLlegar_SuperaParedes = bDeceleraSuavementeAlLlegar;
            // The final goal is only replaced when no detour is running. A new call during a
            // detour keeps the older goal and changes only the deceleration choice.
            if (m_bYendoAPosicion_SuperaParedes == false)
            {
                m_v3PosDestino_SuperaParedes = v3PosDestino;
            }
            
            
            TSector pSectorDestino = null;
            TVector3 v3PosAlcanzable = new TVector3();
            bool bHaLlegado = false;
            if (m_pBicho.GetSector().GetMapa().TraceLineSuperaParedes3D(m_pBicho.GetPos(), m_v3PosDestino_SuperaParedes, m_pBicho.GetSector(), ref pSectorDestino, ref v3PosAlcanzable, ref bHaLlegado) == true)
            {
                if (m_bYendoAPosicion_SuperaParedes == true)
                {
                    m_bYendoAPosicion_SuperaParedes = false;
                    bDeceleraSuavementeAlLlegar = m_bDeceleraSuavementeAlLlegar_SuperaParedes;
                }
                else
                {
                    m_bYendoAPosicion_SuperaParedes = true;
                    // A clear trace without a running detour still sets the flag, so arrival plans
                    // once more. That second plan clears it and restores the kept deceleration
                    // choice.
                    bDeceleraSuavementeAlLlegar = false;
                }
                PonEnEstadoMovBanco_STB_YENDO_A_POSICION(v3PosDestino, fVel, false, bAceleraSuavementeAlSalir, bDeceleraSuavementeAlLlegar);
                bSituarEnMovPosicionResuelta = false;                
            }
            else
            {
                if (bHaLlegado == false)
                {
                    v3PosDestino = v3PosAlcanzable;
                    v3PosDestino.z += INCREMENTO_DE_ALTURA_SOBRE_SECTOR;
                    m_bYendoAPosicion_SuperaParedes = true;
                    bDeceleraSuavementeAlLlegar = false;
                }
                else
                {
                    m_bYendoAPosicion_SuperaParedes = false;
                    PonEnEstadoMovBanco_STB_INACTIVO();                    
                }
            }         
        }

        if (bSituarEnMovPosicionResuelta == true)
        {
            m_eEstadoMovBanco = TEstadoMovBanco.STB_YENDO_A_POSICION;
            m_bCumplido_STB_YENDO_A_POSICION = false;
            m_bFrenandoAlLlegar_STB_YENDO_A_POSICION = false;
            m_v3PuntoInicio_YendoAPosicion = m_v3PosBanco;
            m_v3PuntoFin_YendoAPosicion = v3PosDestino;
            m_bAceleraSuavementeAlSalir_YendoAPosicion = bAceleraSuavementeAlSalir;
            m_bDeceleraSuavementeAlLlegar_YendoAPosicion = bDeceleraSuavementeAlLlegar;
            // Lambda grows by 1/length per unit of speed. A path shorter than 0.1 is treated as
            // 0.1 to avoid dividing by zero. For a length of 100 and a speed of 5, lambda grows by
            // 0.05 per frame and reaches 1 in 20 frames, starting one step in.
            float fPathLength = GlobalMembers.DistVector(m_v3PuntoFin_YendoAPosicion, m_v3PuntoInicio_YendoAPosicion);
            if (fPathLength < 0.1f)
            {
                fPathLength = 0.1f;
            }
            m_fVelLambda_YendoAPosicion = 1f / fPathLength;
            m_fVel_YendoAPosicion = fVel;
            m_fLambda_YendoAPosicion = 0f;
            m_fLambda_YendoAPosicion += m_fVelLambda_YendoAPosicion * m_fVel_YendoAPosicion;
        }
    }

    /// <summary>
    /// Only route following and go-to-position move the bank. An inactive or cleared bank keeps its
    /// position.
    /// </summary>
    void Run_MovBanco()
    {
        switch (m_eEstadoMovBanco)
        {
            case TEstadoMovBanco.STB_NULO:
                break;
            case TEstadoMovBanco.STB_SIGUIENDO_RUTA:        Run_STB_SIGUIENDO_RUTA();        break;
            case TEstadoMovBanco.STB_YENDO_A_POSICION:      Run_STB_YENDO_A_POSICION();      break;
        }
    }

    /// <summary>
    /// The bank chases a point that slides along the current segment. The point's progress grows by
    /// the segment's inverse length times the route speed, so a 200-unit segment at speed 1 takes
    /// 200 frames. The bank's velocity points at that sliding point, with a pull scaled by distance
    /// up to the rope length.
    /// </summary>
    void Run_STB_SIGUIENDO_RUTA()
    {
        if (m_pTramoRuta == null)
        {
            return;
        }

        // Vamos a obtener la posición a la que me voy a mover, que tendré
        // que actualizar cada vez que me aproxime a unacierta distancia en perspectiva de la posición actual.
        TVector3 v3PosALaQueVoy = new TVector3();
        GlobalMembers.LerpVector(ref v3PosALaQueVoy, m_pv3PuntoRuta[m_pTramoRuta[m_nIndiceTramoRutaActual].m_nIndicePuntoInicio], m_pv3PuntoRuta[m_pTramoRuta[m_nIndiceTramoRutaActual].m_nIndicePuntoFin], m_fLambdaTramoRutaActual);

        m_fLambdaTramoRutaActual += m_pTramoRuta[m_nIndiceTramoRutaActual].m_fVelUnit * m_fVelNomBancoSiguiendoRuta;
        // On reaching the end of a segment, progress restarts at 0 on the next one, and the last
        // segment wraps to the first.
        if (m_fLambdaTramoRutaActual >= 1f)
        {
            m_fLambdaTramoRutaActual = 0f;
            m_nIndiceTramoRutaActual++;
            if (m_nIndiceTramoRutaActual >= m_nCantidadTramosRuta)
            {
                m_nIndiceTramoRutaActual = 0;
            }
        }

        // Definimos la velocidad del bicho usando el concepto de cuerda enganchada.
        TVector3 v3DirDistBicho = new TVector3();
        GlobalMembers.SubVector(ref v3DirDistBicho, v3PosALaQueVoy, m_v3PosBanco);        
        float fDistBicho = math.sqrt(v3DirDistBicho.x * v3DirDistBicho.x + v3DirDistBicho.y * v3DirDistBicho.y + v3DirDistBicho.z * v3DirDistBicho.z);
        TVector3 v3DirNormDistBicho;
        v3DirNormDistBicho.x = v3DirDistBicho.x / fDistBicho;
        v3DirNormDistBicho.y = v3DirDistBicho.y / fDistBicho;
        v3DirNormDistBicho.z = v3DirDistBicho.z / fDistBicho;
        float fPorcenCuerdaEnganchada = fDistBicho / LONGITUD_CUERDA_ENGANCHADA_A_POSICION_DESEADA;
        if (fPorcenCuerdaEnganchada > 1f)
        {
            fPorcenCuerdaEnganchada = 1f;
        }

        GlobalMembers.ScaleVector(ref m_v3VelBanco, v3DirNormDistBicho, fPorcenCuerdaEnganchada * m_fVelNomBancoSiguiendoRuta);

        GlobalMembers.AddVector(ref m_v3PosBanco, m_v3PosBanco, m_v3VelBanco);

        // The bank's heading follows its velocity in the XY plane.
        m_angBanco.SetFromVector(m_v3VelBanco.x, m_v3VelBanco.y);
    }

    /// <summary>
    /// Moves the bank toward a point sliding from start to end, in the same rope style as route
    /// following. Once lambda reaches 1, the point stops at the end. A detour then re-plans toward
    /// the kept goal; otherwise the move is marked braking, and completed within 1 unit of the end.
    /// </summary>
    void Run_STB_YENDO_A_POSICION()
    {
        bool bRun = true;
        
        TVector3 v3PosALaQueVoy = new TVector3();
        if (m_fLambda_YendoAPosicion >= 1f)
        {
            m_fLambda_YendoAPosicion = 1f;
            if (m_bYendoAPosicion_SuperaParedes == true)
            {
                PonEnEstadoMovBanco_STB_YENDO_A_POSICION(m_v3PosDestino_SuperaParedes, m_fVel_YendoAPosicion, true, false, m_bDeceleraSuavementeAlLlegar_SuperaParedes);
            }
            else
            {
                m_bFrenandoAlLlegar_STB_YENDO_A_POSICION = true;
                if (GlobalMembers.Dist2Vector(m_v3PuntoFin_YendoAPosicion, m_v3PosBanco) < DIS2_PARA_CONSIDERAR_YENDO_A_POSICION_CUMPLIDO)
                {
                    m_bCumplido_STB_YENDO_A_POSICION = true;
                }
            }
        }

        if (bRun == true)
        {
            GlobalMembers.LerpVector(ref v3PosALaQueVoy, m_v3PuntoInicio_YendoAPosicion, m_v3PuntoFin_YendoAPosicion, m_fLambda_YendoAPosicion);
            m_fLambda_YendoAPosicion += m_fVelLambda_YendoAPosicion * m_fVel_YendoAPosicion;

            TVector3 v3DirDistBicho = new TVector3();
            GlobalMembers.SubVector(ref v3DirDistBicho, v3PosALaQueVoy, m_v3PosBanco);
            float fDistBicho = math.sqrt(v3DirDistBicho.x * v3DirDistBicho.x + v3DirDistBicho.y * v3DirDistBicho.y + v3DirDistBicho.z * v3DirDistBicho.z);
            if (fDistBicho > 0f)
            {
                TVector3 v3DirNormDistBicho;
                v3DirNormDistBicho.x = v3DirDistBicho.x / fDistBicho;
                v3DirNormDistBicho.y = v3DirDistBicho.y / fDistBicho;
                v3DirNormDistBicho.z = v3DirDistBicho.z / fDistBicho;
                float fPorcenCuerdaEnganchada = fDistBicho / LONGITUD_CUERDA_ENGANCHADA_A_POSICION_DESEADA;
                if (fPorcenCuerdaEnganchada > 1f)
                {
                    fPorcenCuerdaEnganchada = 1f;
                }

                // Rope easing is used only where requested: on the first half of the path for
                // leaving, and on the second half for arriving. Elsewhere the bank moves at full
                // nominal speed.
                if (m_fLambda_YendoAPosicion < 0.5f)
                {
                    if (m_bAceleraSuavementeAlSalir_YendoAPosicion == false)
                    {
                        fPorcenCuerdaEnganchada = 1f;
                    }
                }
                else
                {
                    if (m_bDeceleraSuavementeAlLlegar_YendoAPosicion == false)
                    {
                        fPorcenCuerdaEnganchada = 1f;
                    }
                }

                GlobalMembers.ScaleVector(ref m_v3VelBanco, v3DirNormDistBicho, fPorcenCuerdaEnganchada * m_fVel_YendoAPosicion);
                GlobalMembers.AddVector(ref m_v3PosBanco, m_v3PosBanco, m_v3VelBanco);
                m_angBanco.SetFromVector(m_v3VelBanco.x, m_v3VelBanco.y);
            }
        }

    }

    void PonEnEstadoMovMultiPeces_STM_INACTIVO()
    {
        m_eEstadoMovMultiPeces = TEstadoMovMultiPeces.STM_INACTIVO;
    }

    void PonEnEstadoMovMultiPeces_STM_LINEA_RECTA()
    {
        m_eEstadoMovMultiPeces = TEstadoMovMultiPeces.STM_LINEA_RECTA;
    }


    void PonEnEstadoMovMultiPeces_STM_REMOLINO()
    {
        m_eEstadoMovMultiPeces = TEstadoMovMultiPeces.STM_REMOLINO;
    }

    /// <summary>
    /// After the movement mode places the fish, each fish's heading is taken from this frame's
    /// displacement. Slow fish keep their old heading, so that a fish almost at rest does not spin.
    /// </summary>
    void Run_MovMultipeces()
    {
        switch (m_eEstadoMovMultiPeces)
        {
            case TEstadoMovMultiPeces.STM_INACTIVO:      Run_STM_INACTIVO();     break;
            case TEstadoMovMultiPeces.STM_LINEA_RECTA:  Run_STM_LINEA_RECTA(); break;
            case TEstadoMovMultiPeces.STM_REMOLINO:    Run_STM_REMOLINO();   break;
        }

        for (int i = 0; i < m_nCantidadMultiPeces; i++)
        {
            TVector3 v3VelPez = new TVector3();
            GlobalMembers.SubVector(ref v3VelPez, m_pMultiPez[i].m_v3Pos, m_pMultiPez[i].m_v3PosAnterior);
            TAngulo angHaciaDondeVoy = new TAngulo();
            if (GlobalMembers.Mod2Vector(v3VelPez) > MIN_MOD2_VEL_MULTIPEZ_PARA_CAMBIAR_ANGULO)
            {
                angHaciaDondeVoy.SetFromVector(v3VelPez.x, v3VelPez.y);
            }
            else
            {
                angHaciaDondeVoy.Set(m_pMultiPez[i].m_angAngulo);
            }
            // The increment is the full difference between the target and current heading, so
            // adding it sets the heading straight to the direction of travel.
            m_pMultiPez[i].m_angAnguloInc.SetResta(angHaciaDondeVoy, m_pMultiPez[i].m_angAngulo);
            m_pMultiPez[i].m_angAngulo.SetSuma(m_pMultiPez[i].m_angAngulo,m_pMultiPez[i].m_angAnguloInc);
        }        
    }

    void Run_STM_INACTIVO()
    {
    }

    /// <summary>
    /// Each fish sits at the bank position plus its wandering offset, scaled by the occupied
    /// volume. With volume 100, an offset of (0.5,0,0) places the fish 50 units along X. The
    /// previous position is saved first for the heading step.
    /// </summary>
    void Run_STM_LINEA_RECTA()
    {
        Pri_CalcPosRelEnBanco_MovLineaRecta();

        for (int i = 0; i < m_nCantidadMultiPeces; i++)
        {            
            m_pMultiPez[i].m_v3PosAnterior = m_pMultiPez[i].m_v3Pos;
            GlobalMembers.AddScaledVector(ref m_pMultiPez[i].m_v3Pos, m_v3PosBanco, m_pMultiPez[i].m_v3PosB_Lin, m_fVolumenOcupadoActual);
        }

    }

    /// <summary>
    /// Each fish blends between its wandering spot and a circle around the bank. The swirl fades in
    /// over the first 10% of the timer and fades out over the last 10%. With a duration of 30, a
    /// timer of 28 gives an entry factor of 1-(28-27)/3 ≈ 0.67, and a timer of 2 gives an exit
    /// factor of 2/3.
    /// </summary>
    void Run_STM_REMOLINO()
    {
        m_fFactorEntradaRemolino = 1f;
        m_fFactorSalidaRemolino = 1f;
        if (m_nTiempoArremolinados_ST_COMIENDO > (int)(m_nTiempoComiendoInicial * 0.9f))
        {
            m_fFactorEntradaRemolino = 1f - (float)(m_nTiempoArremolinados_ST_COMIENDO - (int)(m_nTiempoComiendoInicial * 0.9f)) / (float)(m_nTiempoComiendoInicial - (int)(m_nTiempoComiendoInicial * 0.9f));
        }
        if (((m_nTiempoArremolinados_ST_COMIENDO < (int)(m_nTiempoComiendoInicial * 0.1f))))
        {
            m_fFactorSalidaRemolino = (float)m_nTiempoArremolinados_ST_COMIENDO / (int)(m_nTiempoComiendoInicial * 0.1f);            
        }
        // When exactly 10% of the swirl time remains, the bank goes back to its route, so the
        // school drifts back while the swirl fades out.
        if (m_nTiempoArremolinados_ST_COMIENDO == (int)(m_nTiempoComiendoInicial * 0.1f))
        {
            PonEnEstadoMovBanco_STB_SIGUIENDO_RUTA();
        }


        Pri_CalcPosRelEnBanco_MovLineaRecta();
        Pri_CalcPosRelEnBanco_MovRemolino();

        for (int i = 0; i < m_nCantidadMultiPeces; i++)
        {
            m_pMultiPez[i].m_v3PosAnterior = m_pMultiPez[i].m_v3Pos;
            TVector3 v3Rem = new TVector3();
            GlobalMembers.AddScaledVector(ref v3Rem, m_v3PosBanco, m_pMultiPez[i].m_v3PosB_Rem, m_fVolumenOcupadoActual);
            TVector3 v3Lin = new TVector3();
            GlobalMembers.AddScaledVector(ref v3Lin, m_v3PosBanco, m_pMultiPez[i].m_v3PosB_Lin, m_fVolumenOcupadoActual);
            m_pMultiPez[i].m_fLambdaRemLin += m_pMultiPez[i].m_fIncLambdaRemLin;
            // The phase changes direction above 0.8 and below 0. Each turn overshoots by one step.
            if (m_pMultiPez[i].m_fLambdaRemLin > FIN_INTERVALO_LAMBDA_REM_LIN)
            {
                m_pMultiPez[i].m_fIncLambdaRemLin = -INC_LAMBDA_REM_LIN;
            }
            if (m_pMultiPez[i].m_fLambdaRemLin < 0f)
            {
                m_pMultiPez[i].m_fIncLambdaRemLin = INC_LAMBDA_REM_LIN;
            }
            // Both factors and the phase scale the blend. At the start and end of the swirl, the
            // fish stay at their wandering spots.
            float fLambda = m_fFactorSalidaRemolino * m_fFactorEntradaRemolino * m_pMultiPez[i].m_fLambdaRemLin;
            TVector3 v3A = new TVector3();
            GlobalMembers.LerpVector(ref v3A, v3Lin, v3Rem, fLambda);

            TVector3 v3Linea = new TVector3();
            GlobalMembers.SubVector(ref v3Linea, v3A, m_pMultiPez[i].m_v3Pos);
            float fModuloLinea = math.sqrt(v3Linea.x * v3Linea.x + v3Linea.y * v3Linea.y + v3Linea.z * v3Linea.z);
            TVector3 v3DirNormalizadaLinea;
            v3DirNormalizadaLinea.x = v3Linea.x / fModuloLinea;
            v3DirNormalizadaLinea.y = v3Linea.y / fModuloLinea;
            v3DirNormalizadaLinea.z = v3Linea.z / fModuloLinea;
            float fPorcenCuerdaEnganchada = fModuloLinea / LONGITUD_CUERDA_ENGANCHADA_A_POSICION_DESEADA;
            if (fPorcenCuerdaEnganchada > 1f)
            {
            fPorcenCuerdaEnganchada = 1f;
            }
            TVector3 v3VelActual = new TVector3();
            // The fish is pulled toward its blended target at a speed of up to 3, scaled by the
            // rope fraction. Its final position is interpolated between the target itself and the
            // pulled step, by the same combined factor.
            GlobalMembers.ScaleVector(ref v3VelActual, v3DirNormalizadaLinea, fPorcenCuerdaEnganchada * VEL_NOMINAL_MULTIPEZ_ARREMOLINADO);            
            TVector3 v3Destino = new TVector3();
            GlobalMembers.AddVector(ref v3Destino, m_pMultiPez[i].m_v3Pos, v3VelActual);            
            GlobalMembers.LerpVector(ref m_pMultiPez[i].m_v3Pos, v3A, v3Destino, m_fFactorSalidaRemolino * m_fFactorEntradaRemolino);
                           

        }
    }

    void PonEnEstadoMovVolumen_ST_MOVV_NORMAL()
    {
        m_eEstadoMovVolumen = TEstadoMovVolumen.ST_MOVV_NORMAL;
    }
    void PonEnEstadoMovVolumen_ST_MOVV_EXPANDIENDO()
    {
        m_eEstadoMovVolumen = TEstadoMovVolumen.ST_MOVV_EXPANDIENDO;
    }
    void PonEnEstadoMovVolumen_ST_MOVV_CONTRAYENDO()
    {
        m_eEstadoMovVolumen = TEstadoMovVolumen.ST_MOVV_CONTRAYENDO;
    }


    void Run_MovVolumen()
    {
        switch (m_eEstadoMovVolumen)
        {
            case TEstadoMovVolumen.ST_MOVV_NORMAL:              Run_ST_MOVV_NORMAL();                break;            
            case TEstadoMovVolumen.ST_MOVV_EXPANDIENDO:         Run_ST_MOVV_EXPANDIENDO();              break;
            case TEstadoMovVolumen.ST_MOVV_CONTRAYENDO:         Run_ST_MOVV_CONTRAYENDO();              break;
        }
    }

    void Run_ST_MOVV_NORMAL()
    {        
    }

    void Run_ST_MOVV_EXPANDIENDO()
    {
    }

    void Run_ST_MOVV_CONTRAYENDO()
    {
    }

    /// <summary>
    /// Each fish's normalised offset drifts at a constant velocity toward a random point in the
    /// cube from -1 to 1. The timer is set to the number of frames needed to reach that point, for
    /// example 1.5 units at 0.005 per frame gives 300 frames. During the last 16 frames the
    /// velocity decays by 10% per frame before a new point is picked.
    /// </summary>
    void Pri_CalcPosRelEnBanco_MovLineaRecta()
    {
        for (int i = 0; i < m_nCantidadMultiPeces; i++)
        {
            GlobalMembers.AddVector(ref m_pMultiPez[i].m_v3PosB_Lin, m_pMultiPez[i].m_v3PosB_Lin, m_pMultiPez[i].m_v3VelB_Lin);

            // Cuando llega a 0 se frena y empieza a cambiar su velocidad por una nueva
            m_pMultiPez[i].m_nTiempoParaCambiar_VelB_Lin--;
            if (m_pMultiPez[i].m_nTiempoParaCambiar_VelB_Lin < 16)
            {
                m_pMultiPez[i].m_v3VelB_Lin.x *= 0.9f;
                m_pMultiPez[i].m_v3VelB_Lin.y *= 0.9f;
                m_pMultiPez[i].m_v3VelB_Lin.z *= 0.9f;
            }
            if (m_pMultiPez[i].m_nTiempoParaCambiar_VelB_Lin <= 0)
            {
                TVector3 v3FinRandom;
                v3FinRandom.x = m_Random.GetRandFloat(1f, -1f);
                v3FinRandom.y = m_Random.GetRandFloat(1f, -1f);
                v3FinRandom.z = m_Random.GetRandFloat(1f, -1f);

                TVector3 v3Linea = new TVector3();
                GlobalMembers.SubVector(ref v3Linea, v3FinRandom, m_pMultiPez[i].m_v3PosB_Lin);

                float fModuloLinea = GlobalMembers.ModVector(v3Linea);
                float fVelAplicadaActual = m_Random.GetRandFloat(MAX_VEL_NORM_DENTRO_DE_BANCO, MIN_VEL_NORM_DENTRO_DE_BANCO);

                TVector3 v3Dir;
                v3Dir.x = v3Linea.x / fModuloLinea;
                v3Dir.y = v3Linea.y / fModuloLinea;
                v3Dir.z = v3Linea.z / fModuloLinea;

                GlobalMembers.ScaleVector(ref m_pMultiPez[i].m_v3VelB_Lin, v3Dir, fVelAplicadaActual);

                m_pMultiPez[i].m_nTiempoParaCambiar_VelB_Lin = (int)(fModuloLinea / fVelAplicadaActual);
            }
            
        }
    }
    /// <summary>
    /// Advances each fish's angle by its angular speed and places its swirl offset on a flat circle
    /// of its own radius around the bank.
    /// </summary>
    void Pri_CalcPosRelEnBanco_MovRemolino()
    {
        for (int i = 0; i < m_nCantidadMultiPeces; i++)
        {           
            m_pMultiPez[i].m_angPosAngularActual_Rem.SetSuma(m_pMultiPez[i].m_angPosAngularActual_Rem, m_pMultiPez[i].m_angVelAngular_Rem);
            TVector3 v3XY;
            v3XY.x = m_pMultiPez[i].m_fRadio_Rem * m_pMultiPez[i].m_angPosAngularActual_Rem.Cos();
            v3XY.y = m_pMultiPez[i].m_fRadio_Rem * m_pMultiPez[i].m_angPosAngularActual_Rem.Sin();           
            v3XY.z = 0f;
            m_pMultiPez[i].m_v3PosB_Rem = v3XY;          
        }
    }

    /// <summary>
    /// Moves the creature to the bank position if the path there is clear, and updates its sector.
    /// If the trace stops early, both the creature and the bank are set to the reachable point, so
    /// the bank cannot drift through walls.
    /// </summary>
    void ActualizaPosBicho()
    {
        TVector3 v3PosAlcanzable = new TVector3();
        TSector pSectorDestino = null;
        bool bHaLlegado = false;
        if (m_pBicho.GetSector().GetMapa().TraceLineSuperaParedes3D(m_pBicho.GetPos(), m_v3PosBanco, m_pBicho.GetSector(), ref pSectorDestino, ref v3PosAlcanzable, ref bHaLlegado) == true)
        {
            m_pBicho.SetPos(m_v3PosBanco);
            m_pBicho.SetSector(pSectorDestino);
        }
        else
        {
            if (bHaLlegado == false)
            {
                m_pBicho.SetPos(v3PosAlcanzable);
                m_v3PosBanco = v3PosAlcanzable;
                m_pBicho.SetSector(pSectorDestino);
            }
        }
    }

    /// <summary>
    /// Pushes each fish's position and heading into its animation and steps it. Run calls this only
    /// while the scenario is being drawn.
    /// </summary>
    void RunAnimador()
    {
        CMapa pMapa = m_pBicho.GetSector().GetMapa();
        for (int i = 0; i < m_nCantidadMultiPeces; i++)
        {
            m_pMultiPez[i].m_pAnm3D.SetPosicion(m_pMultiPez[i].m_v3Pos);
            m_pMultiPez[i].m_pAnm3D.SetAngulo(m_pMultiPez[i].m_angAngulo);
            m_pMultiPez[i].m_pAnm3D.Run();
        }
    }


    /// <summary>
    /// Finds the nearest creature in view, of any kind, by squared distance from the bank. It
    /// starts from a sentinel of 1e10 and returns false when nothing non-null is in view.
    /// </summary>
    bool GetDistancia2ABichoMasCercano(ref float pfDist2_A_BichoMasCercano, ref CBicho ppBichoMasCercano)
    {
        pfDist2_A_BichoMasCercano = 1e10f;
        ppBichoMasCercano = null;

        CDynamicSet<TBichoViendose> conjunto = m_pBicho.GetVista().GetConjuntoBichosViendose();
        for (int i = 0; i < conjunto.Cuenta(); i++)
        {
            CBicho pBichoSensado = conjunto.GetpElem(i).pBicho;
            if (pBichoSensado != null)
            {
                    float fDist2_A_Bicho = GlobalMembers.Dist2Vector(pBichoSensado.GetPos(), m_v3PosBanco);
                    if (fDist2_A_Bicho < pfDist2_A_BichoMasCercano)
                    {
                        pfDist2_A_BichoMasCercano = fDist2_A_Bicho;
                        ppBichoMasCercano = pBichoSensado;
                    }
            }
        }
        return ppBichoMasCercano != null;
    }

    
    /// <summary>
    /// Traces a straight movement from the creature to the candidate point. If the trace is
    /// blocked, the candidate is replaced by the reachable point and false is returned.
    /// </summary>
    bool PuntoDeHuidaSinObstaculos(ref TVector3 pv3PosALaQueHuir)
    {
        
        bool bHayCamino = false;
        TVector3 v3PosAlcanzable = new TVector3();
        TSector pSectorDestino = null;
        {
            if (m_pBicho.GetSector().GetMapa().TraceLineMove3D(m_pBicho.GetPos(), pv3PosALaQueHuir, m_pBicho.GetSector(), ref pSectorDestino, ref v3PosAlcanzable) == true)
            {
                bHayCamino = true;
            }
            else
            {
                pv3PosALaQueHuir = v3PosAlcanzable;
                bHayCamino = false;
            }
        }
        return bHayCamino;
    }


    /// <summary>
    /// Adds up, for each creature in view, the vector from it to the bank divided by its squared
    /// length. Each term therefore has length 1/distance, so nearer creatures count more. Vertical
    /// flight is then reduced tenfold before normalising.
    /// </summary>
    void CalculaDireccionDeHuida(ref TVector3 pv3NormDirDeHuida)
    {
        pv3NormDirDeHuida.x = pv3NormDirDeHuida.y = pv3NormDirDeHuida.z = 0f;
        
        CDynamicSet<TBichoViendose> conjunto = m_pBicho.GetVista().GetConjuntoBichosViendose();
        
        for (int i = 0; i < conjunto.Cuenta(); i++)
        {
            CBicho pBichoSensado = conjunto.GetpElem(i).pBicho;
            if (pBichoSensado != null)
            {
                TVector3 v3Dist = new TVector3();
                GlobalMembers.SubVector(ref v3Dist, m_v3PosBanco , pBichoSensado.GetPos());
                float fModulo = GlobalMembers.Mod2Vector(v3Dist);
                if (fModulo < 0.0001f)
                {
                    fModulo = 0.0001f;
                }
                TVector3 v3Normalizado;
                v3Normalizado.x = v3Dist.x / fModulo;
                v3Normalizado.y = v3Dist.y / fModulo;
                v3Normalizado.z = v3Dist.z / fModulo;
                GlobalMembers.AddVector(ref pv3NormDirDeHuida, pv3NormDirDeHuida, v3Normalizado);
            }            
        }
        
        
        pv3NormDirDeHuida.z /= 10f;
        GlobalMembers.NormalizeVector(ref pv3NormDirDeHuida);
    }

    /// <summary>
    /// Alternates sides with growing angles (+45, -45, +90, -90, +135, -135 and 180 degrees), so
    /// the directions closest to the ideal one are tried first.
    /// </summary>
    static readonly TRotacion[] aRotacion = new TRotacion[CANTIDAD_DE_ROTACIONES_A_INTENTAR]{
                            new TRotacion(){fCos = math.cos(math.PI * 0.25f), fSin = math.sin(math.PI * 0.25f)},                            
                            new TRotacion(){fCos = math.cos(-math.PI * 0.25f), fSin = math.sin(-math.PI * 0.25f)},
                            new TRotacion(){fCos = math.cos(math.PI * 0.5f), fSin = math.sin(math.PI * 0.5f)},
                            new TRotacion(){fCos = math.cos(-math.PI * 0.5f), fSin = math.sin(-math.PI * 0.5f)},
                            new TRotacion(){fCos = math.cos(math.PI * 0.75f), fSin = math.sin(math.PI * 0.75f)},
                            new TRotacion(){fCos = math.cos(-math.PI * 0.75f), fSin = math.sin(-math.PI * 0.75f)},
                            new TRotacion(){fCos = math.cos(math.PI), fSin = math.sin(math.PI)}};

    private class TRotacion
    {
        public float fCos;
        public float fSin;
    };
    

    /// <summary>
    /// Only the exact value PIRANYAS selects piranhas. A missing or different value gives coloured
    /// fish.
    /// </summary>
    void IniTipoPeces(CMsb pMsb)
    {
        if (Base.strcmp(pMsb.FindKeyedStr("TIPOPECES", ""), "PIRANYAS") == 0)
        {
            m_TipoPeces = CComporBancoPeces.TTipoPeces.P_PIRANYAS;
        }
        else
        {
            m_TipoPeces = CComporBancoPeces.TTipoPeces.P_COLORES;
        }
    }

    /// <summary>
    /// Coloured fish travel to the food with the default easing and wall crossing. The swirl starts
    /// later, in Run_ST_COMIENDO, once the bank begins braking.
    /// </summary>
    void PonEnEstado_ST_COMIENDO_PecesColores(TVector3 v3PosComer)
    {
        m_bYendoAPosicion_ST_COMIENDO = true;
        m_bSiguiendoABuzo_ST_COMIENDO = false;
        PonEnEstadoMovBanco_STB_YENDO_A_POSICION(v3PosComer, m_fVelNomBancoComiendo);
        PonEnEstadoMovMultiPeces_STM_LINEA_RECTA();
        PonEnEstadoMovVolumen_ST_MOVV_NORMAL();
    }
    /// <summary>
    /// Piranhas do not move the bank; the swirl starts at once for the full duration, in place.
    /// </summary>
    void PonEnEstado_ST_COMIENDO_PecesPiranyas(TVector3 v3PosComer)
    {        
        m_bYendoAPosicion_ST_COMIENDO = false;
        m_bSiguiendoABuzo_ST_COMIENDO = false;
        m_nTiempoArremolinados_ST_COMIENDO = m_nTiempoComiendoInicial;        
        PonEnEstadoMovMultiPeces_STM_REMOLINO();
        PonEnEstadoMovVolumen_ST_MOVV_NORMAL();
        PonEnEstadoMovBanco_STB_INACTIVO();        
    }    


    /// <summary>
    /// Sends a bite impact, with this creature as origin and source, to the current prey.
    /// </summary>
    void MandaMsgImpacto()
    {
        CImpacto aImpacto = new CImpacto();
        TMsgImpacto aMsgImpacto = new TMsgImpacto();
        aImpacto.Set(CImpacto.TTipoImpacto.MORDISCO_MORSA);
        aMsgImpacto.DescPosOrigen = m_pBicho.GetpDescPos();
        aMsgImpacto.pBicho = m_pBicho;
        aMsgImpacto.pDummy = null;
        aMsgImpacto.pImpacto = aImpacto;
        m_pBichoQueMeDaDeComer.RecibeMensaje((int)TMensaje.MSG_CORTO_RUPT_IMPACTO, aMsgImpacto);
    }


    // METODOS PARA LOS PECES PIRAÑAS
    
    bool CompruebaSentidosPecesPiranyas()
    {
        // Piranhas attack the nearest neutral or aleman creature within 200 units, unless they are
        // already attacking or eating. If no such creature is in view at all, they drop the prey
        // and return to the route. A candidate that is in view but farther away changes nothing.
        bool bHaCambiadoElEstadoCompor = false;

        float fDist_A_BichoMasCercano = 0f;
        CBicho pBichoComibleMasCercano = null;        
        if (GetDistancia2ABichoComibleMasCercano(ref fDist_A_BichoMasCercano, ref pBichoComibleMasCercano))
        {
            if (fDist_A_BichoMasCercano < DIST2_MAXIMA_A_BICHO_PARA_HUIR)
            {
                if ((m_eEstadoCompor != TEstadoCompor.ST_ATACANDO) && (m_eEstadoCompor != TEstadoCompor.ST_COMIENDO))
                {
                    m_pBichoQueMeDaDeComer = pBichoComibleMasCercano;
                    PonEnEstado_ST_ATACANDO(pBichoComibleMasCercano.GetPos());
                    bHaCambiadoElEstadoCompor = true;
                }
            }
        }
        else
        {
            if (m_eEstadoCompor != TEstadoCompor.ST_SIGUIENDO_RUTA)
            {
                m_pBichoQueMeDaDeComer = null;
                PonEnEstado_ST_SIGUIENDO_RUTA();
                bHaCambiadoElEstadoCompor = true;
            }
        }

        return bHaCambiadoElEstadoCompor;
    }

    // METODOS PARA LOS PECES DE COLORES

    bool CompruebaSentidosPecesColores()
    {
        // Coloured fish flee from the nearest creature in view within 200 units, unless eating or
        // during the ignore period. The flight is re-planned on every frame the condition holds.
        // The ignore counter then goes down by one per call until it reaches zero.
        bool bHaCambiadoElEstadoCompor = false;

        float fDist_A_BichoMasCercano = 0f;
        CBicho pBichoMasCercano = null;
        if (GetDistancia2ABichoMasCercano(ref fDist_A_BichoMasCercano, ref pBichoMasCercano))
        {
            if (fDist_A_BichoMasCercano < DIST2_MAXIMA_A_BICHO_PARA_HUIR)
            {
                if (m_eEstadoCompor != TEstadoCompor.ST_COMIENDO)
                {
                    bool bHuidaPrecipitada = false;
                    // Within 100 units the hurried flight flag is set, and it is passed on as
                    // PonEnEstado_ST_HUYENDO's last argument.
                    if (fDist_A_BichoMasCercano < DIST2_MAXIMA_A_BICHO_PARA_HUIR_PRECIPITADAMENTE)
                    {
                        bHuidaPrecipitada = true;
                    }
                    if (m_nTiempoIgnorandoBichosEnHuida == 0)
                    {
                        PonEnEstado_ST_HUYENDO(pBichoMasCercano.GetPos(), pBichoMasCercano.GetMotor().GetVecVel(), bHuidaPrecipitada);
                        bHaCambiadoElEstadoCompor = true;
                    }
                }
            }
        }        
        if (m_nTiempoIgnorandoBichosEnHuida != 0)
        {
            m_nTiempoIgnorandoBichosEnHuida--;
        }
        return bHaCambiadoElEstadoCompor;
    }
    
    /// <summary>
    /// Attacking reuses the eating fields. The swirl starts for the full duration and the pursuit
    /// flag is set, so Run_ST_ATACANDO re-aims on its first frame. The bank moves without easing
    /// when it sets off.
    /// </summary>
    void PonEnEstado_ST_ATACANDO(TVector3 v3PosAtacar)
    {
        m_eEstadoCompor = TEstadoCompor.ST_ATACANDO;
        PonEnEstadoMovMultiPeces_STM_REMOLINO();
        PonEnEstadoMovVolumen_ST_MOVV_NORMAL();
        m_nTiempoArremolinados_ST_COMIENDO = m_nTiempoComiendoInicial;        
        m_bYendoAPosicion_ST_COMIENDO = false;
        m_bSiguiendoABuzo_ST_COMIENDO = true;
        PonEnEstadoMovBanco_STB_YENDO_A_POSICION(v3PosAtacar, m_fVelNomBancoComiendo, true, false);
    }

    /// <summary>
    /// Every 10 frames, the bank re-aims at the prey when it is over 30 units away, or bites it
    /// when it is closer. The swirl timer restarts for as long as the prey is alive, so the attack
    /// only ends when the prey dies.
    /// </summary>
    void Run_ST_ATACANDO()
    {     
        if (m_bSiguiendoABuzo_ST_COMIENDO == true)
        {
            m_nTiempoParaIrABuzo_ST_COMIENDO--;
            if (m_nTiempoParaIrABuzo_ST_COMIENDO <= 0)
            {
                m_nTiempoParaIrABuzo_ST_COMIENDO = FRECUENCIA_DE_ACTUALIZACION_DE_PERSEGUIR_BUZO_COMIENDO;                
                if (GlobalMembers.Dist2Vector(m_pBichoQueMeDaDeComer.GetPos(), m_v3PosBanco) > DIS2_PARA_CONSIDERAR_QUE_ESTOY_CERCA_DEL_BUZO)
                {
                    PonEnEstadoMovBanco_STB_YENDO_A_POSICION(m_pBichoQueMeDaDeComer.GetPos(), m_fVelNomBancoComiendo, true, false);                    
                }
                else
                {
                    MandaMsgImpacto();                    
                }
            }
        }

        if (m_nTiempoArremolinados_ST_COMIENDO != 0)
        {            
            m_nTiempoArremolinados_ST_COMIENDO--;
            if (m_nTiempoArremolinados_ST_COMIENDO == 0)
            {
                if (m_pBichoQueMeDaDeComer.EstaMuerto() == false)
                {
                    m_nTiempoArremolinados_ST_COMIENDO = m_nTiempoComiendoInicial;
                }
                else
                {
                    PonEnEstado_ST_SIGUIENDO_RUTA();                
                }
            }
        }
    }

    /// <summary>
    /// Like GetDistancia2ABichoMasCercano, but only neutral or aleman creatures count. The returned
    /// distance is squared.
    /// </summary>
    bool GetDistancia2ABichoComibleMasCercano(ref float pfDist2_A_BichoMasCercano, ref CBicho pBichoComibleMasCercano)
    {
        pfDist2_A_BichoMasCercano = 1e10f;
        pBichoComibleMasCercano = null;

        CDynamicSet<TBichoViendose> conjunto = m_pBicho.GetVista().GetConjuntoBichosViendose();
        for (int i = 0; i < conjunto.Cuenta(); i++)
        {
            CBicho pBichoSensado = conjunto.GetpElem(i).pBicho;
            if ((pBichoSensado != null) && ((pBichoSensado.GetTipoBando() == TipoBando.TBA_NEUTRAL) || (pBichoSensado.GetTipoBando() == TipoBando.TBA_ALEMAN)))
            {
                float fDist_A_Bicho = GlobalMembers.Dist2Vector(pBichoSensado.GetPos(), m_v3PosBanco);
                if (fDist_A_Bicho < pfDist2_A_BichoMasCercano)
                {
                    pfDist2_A_BichoMasCercano = fDist_A_Bicho;
                    pBichoComibleMasCercano = pBichoSensado;
                }
            }
        }
        return pBichoComibleMasCercano != null;
    }
}
