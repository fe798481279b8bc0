using System;
public class CComporPajaro : CCompor
{
    // Constantes del precompilador
    private const uint PAJARO_ES_MORTAL = 0;
    private const uint E_NULO = 0;			// Estado inicial, se lanzan las secuencias en el primer frame
    private const uint E_PARADO = 1;			// Parado y rumiando
    private const uint E_EN_RUTA = 2;			// Yendo por su ruta
    private const uint E_MURIENDO = 3;			// Pajarito al suelo
    private const uint E_HUNDIENDOSE = 4;			// Pajarito al agua profunda
    private const uint E_SEC_MUERTO = 5;			// Animacion del pajarito muerto
    private const uint E_SEC_PARADO = 6;			// Secuencia de comer, principalmente
    private const uint E_MUERTO = 7;			// Animacion de muerto, final

    private const uint DESTINO_EN = 0;			// Distancia a  destino menor que la velocidad (en o muy cerca)
    private const uint DESTINO_CERCA = 1;			// Distancia a  destino menor que alfa * velocidad
    private const uint DESTINO_LEJOS = 2;			// Distancia a destino mayor que alpha * velocidad


    private const int TP_LORO_VERDE		   = 0;
    private const int TP_LORO_PLATANO 		   = 1;
    private const int TP_BUITRE		      = 2;
    private const int TP_GORRION  		      = 3;

    private const int TIEMPO_PIANDO			   = 15 / 5;	// 15 frames / objetivo grafico
    private const int TIEMPO_SIN_PIAR_NORMAL	   = 15;	// Tiempo sin piar en el normal
    private const int TIEMPO_SIN_PIAR_ASUSTADO      = 5;		// Tiempo sin piar al estar asustado
    private const int TIEMPO_SIN_PIAR_MURIENDO       = 3;		// Tiempo sin piar en el fin de su vida
    private const int TIEMPO_TARDA_HUNDIRSE        = 20;		// Tiempo que tarda en desaparecer el pajaro hundiendose

    private const int ESCALA_CAMBIO_RUTA	          = 0;		// Escala donde se cambia de ruta
    private const int TIEMPO_ESPERA_INVERSION_MOV   = 100;		// Frames que puede estar la inversión de movimiento 

    private const int GIROS_SEGUIDOS_PARA_MISMO_LADO	= 3;	// Girar siempre el mismo lado o se descojona
    private const int SECUENCIA_1_GIRO_PARADO               = 5;	// Primer giro
    private const int INC_TIEMPO_GIRO_PARADO               = 35;	// Tiempo que tarda, a partir del 5º tick, y con el incremento en cada giro

    private const float VOL_SONIDO_NORMAL				= 0.75f;
    private const float VOL_SONIDO_ASUSTADO				= 0.98f;
    private const float VOL_SONIDO_MAXIMO				= 1.0f;

    // Coeficientes HUYENDO de los pajaros
    private const float COEF_SEG_DIST					=	3.0f;			// Metros de seguridad
    private const float COEF_PANICO					=	1.5f;			// Cambio de velocidad cuando estamos huyendo

    private const float VELOCIDAD_MINIMA				=	0.2f;			// Velocidad minima
    private const float FACTOR_ALETEO_EN_CURVAS			=	20.0f;			// Menos velocidad en las curvas que en rectas
    
    // Las velocidades maximas de un pajarito
    private const float VELOCIDAD_LENTA				                = 5.0f;			// Lenta, por defecto  
    private const float VELOCIDAD_RAPIDA				               = 10.0f;			// Velocidad del perro  

    private const float VELOCIDAD_PAJARO_CAYENDO			               = 32.0f;			// Velocidad en la que cae el pajarito cuando muere
    private const float PENDIENTE_MAXIMA_PAJARO			                = 0.3f;
    // Parámetros auxiliares

    private const float DISTANCIA_VISTA_PAJARO			              = 800.0f;			// Distancia 800 metros o menos entre un pajaro y el bicho
    private const float DISTANCIA_VISTA_PAJARO_SEG			      = 400.0f;			// Distancia asegurada donde el pajaro te debe ver

    private const float ALTURA_SALTITO			                = 1.0f;			// Altura del saltito que dan al picar 
    private const float ANGULO_SALTITO			                = 8.0f;			// Elevacion del saltito que dan al picar 
    private const float COSENO0			                = 1.0f;			// Coseno de angulo de cero grados
    private const float SENO0				            = 0.0f;			// Seno de angulo de cero grados

    // Nombres de las rutas de los parajos
    private string m_aszNombreRuta1;
    private string m_aszNombreRuta2;

    // Estados del pajaritoctus normalitus
    private uint m_uEstado;
    private uint m_uEstadoOld;

    // Guarda los descriptores de escalas de dos rutas a lo sumo.
    // Los descriptores de esclanas se guardan por separado.
    private TRutaPajaro[] m_TRutaPajaro = Arrays.NewArray<TRutaPajaro>(2);		// Una ruta normal y otra ruta de huida 

    // Velocidad del pajarito
    private float m_fVelocidadPajaroNormal;
    private float m_fVelocidadPajaroHuyendo;

    // Cuidado con el sonido de los piajaros
    private TTipoSonidoPajaro m_TTipoSonidoPajaro = new TTipoSonidoPajaro();

    // Ticker
    private int m_iTickerEspera;
    // En esto este el bicho el ultimo frame
    private float m_fDistBichoOidoOld;

    private TEscalasPajaro m_EscalaActual = new TEscalasPajaro();			// Escala actual de la ruta, tres posiciones de 3D
    private TEscalasPajaro m_EscalaActualOld = new TEscalasPajaro();			// Guarda el último valor de Escala actual	
    private TEscalasPajaro m_EscalaDestino = new TEscalasPajaro();			// Escala destino de pajaro, se pasa en el segundo frame de ruta
    private TEscalasPajaro m_EscalaTecnica = new TEscalasPajaro();			// Donde estaría la escala destino si no hubiera pajaro cerca

    private int m_iTickerBorraPajaroHundido;					// Ticker que espera que se acabe la secuencia de muerto para desaparecer

    // Propiedades dinámicas de rutas de pajaritos.
    private int m_iNumeroDeRutas;
    private bool m_bDebesCambiarDeRuta;					// Cuando el pajarito va a cambiar de ruta
    private bool m_bEstoyCambiandoDeRuta;				// El pajarito está yendo a la ruta destino
    private int m_uRutaActual;						// Cuidado con los dos sentidos de ida/vuelta
    private int m_iTickFramesAni;					// Ticker de frames de animacion para saber si ha terminado la secuencia de escapar

    // Huida y rutas
    private int m_Num_Intentos_Busqueda;				// Número de maniobras evasivas, puede cambiar con el número de pajaritos, cosas así....
    private uint m_uRangoDistanciaDestino;				// Distancia al destino para cambiar de secuencia

    private float m_fDistanciaDestinoOld;				// Distancia al destino el último frame

    // Desde aqui las variables del perro
    private bool m_bMovimientoPendiente;				// Movimiento extra del gorrion, que se mueve: Arriba-Abajo-Arriba

    private int m_iTickerInvierteMov;				// Ticker para que no se pase de listo e intente volver atrás

    private int m_iTiempoGiroMientrasParado;			// Variable para variar la frecuencia de giro de un pajaro mientras se queda en un sitio

    private int m_iCuantosGirosMientrasParado;			// Ticker para no girar siempre al mismo sitio
    private bool m_bPrimerCambioSecuencia;			// Secuencia a lanzar para salir de la de parado
    
    private TVector3 m_DireccionNormal;				// Vectores para calcular el angulo hacia donde mira
    private TVector3 m_DireccionNormalOld;			// Vectores para calcular el angulo hacia donde mira
    private TVector3 m_v3VelocidadAvance;				// La velocidad final que lleva el pajarito ya calculada

    private TAngulo m_AnguloVueloPajaro;				// Angulo hacia donde mira el pajarito
    private TAngulo m_AnguloVueloPajaroOld;			// Angulo hacia donde mira el pajarito el iteracion anterior
    private TAngulo m_AnguloVueloPajaroActual;			// A veces se mira a los pies, se guarda el angulo real aquí
    private TAngulo m_AnguloVueloPajaroProxim;			// Angulo hacia donde va a mirar el pajarito

    private CBicho m_pBichoOido;				// Quien causa la reacción del pajarito
    private CBicho m_pBichoOidoOld;				// Para comparar con el anterior bicho que causó pájaro raro, se lleva un bicho sonando durante X frames

    private uint m_uEventoDestruccion;

    // Maniobras de búsqueda de escape
    public static TManiobraPajaro[] m_tMatrizBusquedaEscape = {
                                                         new TManiobraPajaro
                                                         {
                                                             Pendiente		= PENDIENTE_MAXIMA_PAJARO,
                                                             CosenoGiro		= COSENO0,
                                                             SenoGiro		= SENO0
                                                         }
                                                    };


    public class TManiobraPajaro
    {
        public float Pendiente;
        public float CosenoGiro;
        public float SenoGiro;
    }

    public CComporPajaro()
    {
        
    }

    public override int Init(CMsb pMsb)
    {
        // Releases any earlier state first, so Init can be called again on the same object.
        End();

        int error = 0;

        BorraVars();
        error |= base.Init(pMsb);

        if (error == 0)
        {
            m_aszNombreRuta1 = pMsb.FindKeyedStr("RUTA", "");
            m_aszNombreRuta2 = pMsb.FindKeyedStr("RUTA2", "");

            // Both route names must differ, so two empty names also make Init fail.
            if (Base.strcmp(m_aszNombreRuta1, m_aszNombreRuta2) == 0)
                error = 1;

            m_fVelocidadPajaroNormal = pMsb.FindKeyedFloat("VELOCIDAD_PAJARO"			, 4.0f);
            m_fVelocidadPajaroHuyendo = pMsb.FindKeyedFloat("VELOCIDAD_PAJARO_HUYENDO"	, 12.0f);

            // Hay que revisar la velocidad de todos los pajaritos	[17/12/2004]
            if (m_fVelocidadPajaroNormal < VELOCIDAD_MINIMA || m_fVelocidadPajaroHuyendo < VELOCIDAD_MINIMA)
            {
                m_fVelocidadPajaroNormal = VELOCIDAD_LENTA;
                m_fVelocidadPajaroHuyendo = VELOCIDAD_RAPIDA;
            }

            if (m_fVelocidadPajaroNormal > m_fVelocidadPajaroHuyendo)
            {
                float	temp = m_fVelocidadPajaroNormal;
                m_fVelocidadPajaroNormal = m_fVelocidadPajaroHuyendo;
                m_fVelocidadPajaroHuyendo = temp;
            }

            string aszTipoPajaro;
            aszTipoPajaro = pMsb.FindKeyedStr("TIPO_PAJARO", "");

            if (Base.strcmp(aszTipoPajaro, "LORO_VERDE") == 0)
                m_TTipoSonidoPajaro.TipoPajaro = TP_LORO_VERDE;
            else if (Base.strcmp(aszTipoPajaro, "LORO_PLATANO") == 0)
                m_TTipoSonidoPajaro.TipoPajaro = TP_LORO_PLATANO;
            else if (Base.strcmp(aszTipoPajaro, "GORRION") == 0)
                m_TTipoSonidoPajaro.TipoPajaro = TP_GORRION;
            else if (Base.strcmp(aszTipoPajaro, "BUITRE") == 0)
                m_TTipoSonidoPajaro.TipoPajaro = TP_BUITRE;
            else
                error = 1;

            m_TTipoSonidoPajaro.VolumenSonidoNormal = pMsb.FindKeyedFloat("VOLUMEN_SONIDO_NORMAL", VOL_SONIDO_NORMAL);

            // Volumes above 1 are replaced by their defaults. Values below 0 are not checked.
            if (m_TTipoSonidoPajaro.VolumenSonidoNormal > VOL_SONIDO_MAXIMO)
                m_TTipoSonidoPajaro.VolumenSonidoNormal = VOL_SONIDO_NORMAL;

            m_TTipoSonidoPajaro.VolumenSonidoAsustado = pMsb.FindKeyedFloat("VOLUMEN_SONIDO_ASUSUTADO", VOL_SONIDO_ASUSTADO);

            if (m_TTipoSonidoPajaro.VolumenSonidoAsustado > VOL_SONIDO_MAXIMO)
                m_TTipoSonidoPajaro.VolumenSonidoAsustado = VOL_SONIDO_ASUSTADO;

            string aszSonido;
            aszSonido =pMsb.FindKeyedStr("FLI_NORMAL","");
            m_TTipoSonidoPajaro.FLISonidoNormal = Base.Str2Fli(aszSonido);
            aszSonido=pMsb.FindKeyedStr("FLI_ASUSTADO","");
            m_TTipoSonidoPajaro.FLISonidoAsustado = Base.Str2Fli(aszSonido);
            aszSonido=pMsb.FindKeyedStr("FLI_MURIENDO","");
            m_TTipoSonidoPajaro.FLISonidoMuriendo = Base.Str2Fli(aszSonido);
            PrimSonidos.PreloadSonido(m_TTipoSonidoPajaro.FLISonidoNormal);
            PrimSonidos.PreloadSonido(m_TTipoSonidoPajaro.FLISonidoAsustado);
            PrimSonidos.PreloadSonido(m_TTipoSonidoPajaro.FLISonidoMuriendo);


            m_TTipoSonidoPajaro.TickerTiempoPiando = TIEMPO_PIANDO;
            m_TTipoSonidoPajaro.TickerTiempoSinPiar = TIEMPO_SIN_PIAR_NORMAL;

            // Búsqueda de escapes
            m_Num_Intentos_Busqueda = m_tMatrizBusquedaEscape.Length;

            string aszEvento = pMsb.FindKeyedStr("EVENTO_DESTRUCCION", "");
            // An empty event name leaves the destruction event at 0, which disables both
            // registration in PostInit and the trigger check.
            if (aszEvento.Length != 0)
                m_uEventoDestruccion = Base.Str2Fli(aszEvento);
        }

        return error;
    }

    // Desinicializar la clase
    public override void End()
    {
        if (IsOk() == true)
        {
            LiberaVars();
            base.End();
        }
    }

    
    //Función que recibe los mensajes.
    
    public override void RecibeMensaje(int iMensaje, System.Object objParam)
    {
        MsgTypeContainer msgType = objParam as MsgTypeContainer;

        switch ((TMensaje)iMensaje)
        {
            case TMensaje.MSG_ERES_IMPACTADO:
       
                break;
            case TMensaje.MSG_TRIGGER:
                // A trigger matching the configured destruction event removes this bird from the
                // world.
                if (m_uEventoDestruccion != 0 && m_uEventoDestruccion == msgType.m_uint)
                {
                    Globals.g_pMundo.SentenciaBicho(m_pBicho);
                }
                break;
        }
    }

    public override int Attach(CBicho pBicho)
    {
        int iRetVal = base.Attach(pBicho);
        //Marcar el bicho como target posible.
        m_pBicho.GetFlagsCursor().Set(2u);
        return iRetVal;
    }
    public override void Detach()
    {
        m_pBicho = null;
    }

    public override void Run()
    {
        RunTickerAnimacion();
        RunTickerEsperaInversionMov();

        switch (m_uEstado)
        {
            case E_NULO:
                EntraEnRuta();
                break;
            case E_EN_RUTA:
                RunEnRuta();
                break;
            case E_PARADO:
                RunParado();
                break;
            case E_MURIENDO:
                RunPajaritoCayendoMuerto();
                break;
            case E_HUNDIENDOSE:
                RunPajaroHundiendose();
                break;
            case E_SEC_MUERTO:
                RunSecuenciaMuerto();
                break;
            case E_SEC_PARADO:
                RunSecuenciaParado();
                break;
            case E_MUERTO:
                break;
        }

        SeleccionaSecuenciaPajaro(m_uEstado, m_uEstadoOld);
    }


    // Inicializar las variables a un valor por defecto
    public void BorraVars()
    {
        m_pBicho = null;
        m_uEstado = E_NULO;							// Estado inicial, se lanzan las secuencias en el primer frame
        m_uEstadoOld = E_NULO;							// Para saber el anterior

        // Variables de sonido
        m_pBichoOido = null;						// Guarda el puntero al último bicho que ha sonampichiado en la zona
        m_pBichoOidoOld = null;					// Para compara con el bicho anterior
        m_fDistBichoOidoOld = 0.0f;					// Distancia al último bicho que confundió al pajarito
        m_fVelocidadPajaroNormal = 1.0f;
        m_fVelocidadPajaroHuyendo = 1.0f;
        m_iTickerEspera = 0;						// Esperar X frames una vez llegas a un sitio

        m_aszNombreRuta1 = "";						// Cadena malloqueada con el nombre de ruta a seguir
        m_aszNombreRuta2 = "";						// Cadena malloqueada con el nombre de ruta a seguir

        InicializaBorraRutas();

        m_TTipoSonidoPajaro.TipoPajaro = TP_LORO_VERDE;
        m_TTipoSonidoPajaro.VolumenSonidoNormal = VOL_SONIDO_NORMAL;
        m_TTipoSonidoPajaro.VolumenSonidoAsustado = VOL_SONIDO_ASUSTADO;
        m_TTipoSonidoPajaro.TickerTiempoPiando = 0;
        m_TTipoSonidoPajaro.TickerTiempoSinPiar = 0;
        m_TTipoSonidoPajaro.bPajaroAsustado = false;
        m_TTipoSonidoPajaro.bPajaroAsustadoOld = false;

        m_EscalaActual.DescPosicion.Posicion = TVector3.Zero;
        m_EscalaActual.DescPosicion.pSector = null;
        m_EscalaActual.Espera = 0;

        m_EscalaActualOld.DescPosicion.Posicion = TVector3.Zero;
        m_EscalaActualOld.DescPosicion.pSector = null;
        m_EscalaActualOld.Espera = 0;

        m_EscalaDestino.DescPosicion.Posicion = TVector3.Zero;
        m_EscalaDestino.DescPosicion.pSector = null;
        m_EscalaDestino.Espera = 0;

        m_EscalaTecnica.DescPosicion.Posicion = TVector3.Zero;
        m_EscalaTecnica.DescPosicion.pSector = null;
        m_EscalaTecnica.Espera = 0;

        m_DireccionNormal = TVector3.Zero;
        m_DireccionNormalOld = TVector3.Zero;
        // A non-zero start step gives EstamosMuyCercaDestino a non-zero arrival radius on the very
        // first frame.
        m_v3VelocidadAvance = new TVector3(0.5f, 0.5f, 0.5f);

        m_Num_Intentos_Busqueda = 0;					// Número de maniobras a intentar para buscar escapes

        m_fDistanciaDestinoOld = 0.0f;

        m_uRangoDistanciaDestino = DESTINO_LEJOS;

        // Del Perro
        m_bMovimientoPendiente = false;

        m_iCuantosGirosMientrasParado = 0;

        // The first turn is due at tick 5 and the next at 40.
        m_iTiempoGiroMientrasParado = SECUENCIA_1_GIRO_PARADO + INC_TIEMPO_GIRO_PARADO;

        m_iTickerInvierteMov = 0;

        m_bPrimerCambioSecuencia = true;

        m_iTickerBorraPajaroHundido = 0;

        m_iNumeroDeRutas = 0;
        m_bDebesCambiarDeRuta = false;					// Cuando el pajarito va a cambiar de ruta
        m_bEstoyCambiandoDeRuta = false;					// El pajarito está yendo a la ruta destino
        m_uRutaActual	= 0;						// cuidado con los dos sentidos de ida/vuelta
        m_iTickFramesAni = 0;						// Ticker de frames de animacion para saber si ha terminado la secuencia de escapar

        m_uEventoDestruccion = 0;

        m_AnguloVueloPajaro.SetZero();					// Inicializar el angulo al centro pues
        m_AnguloVueloPajaroActual.SetZero();				// Inicializar el angulo al centro pues
        m_AnguloVueloPajaroProxim.SetZero();				// Inicializar el angulo al centro pues
        m_AnguloVueloPajaroOld.SetZero();				// Inicializar el angulo al centro pues
    }

    public void LiberaVars()
    {
        for (int i = 0; i < 2; i++)
            m_TRutaPajaro[i].DatosEscalasRuta = null;
    }

    // Se llama en cuanto se añade el Bicho al Mundo, luego se puede habilitar
    public override void PostInit()
    {
        if (m_uEventoDestruccion != 0)
        {
            Globals.g_pMundo.GetIntendencia().Registra(m_uEventoDestruccion, m_pBicho);
        }
    }

    // Para guardar las rutas, y ahí se quedan guardadas
    public int MiSav(ISavRW _pRW)
    {
        m_TRutaPajaro = _pRW.savSerialiseArray(m_TRutaPajaro);
        return 0;
    }

    // Guardar el estado del pajarito
    public override int Serialise(ISavRW _pRW)
    {
        // Antes de cargar cargamos valores por defecto.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            // Variables
            m_aszNombreRuta1 = _pRW.savStandardSerialise(m_aszNombreRuta1);			// Ruta 1
            m_aszNombreRuta2 = _pRW.savStandardSerialise(m_aszNombreRuta2);			// Ruta 2

            m_uEstado = _pRW.savType(m_uEstado);				// Para saber el estado
            m_uEstadoOld = _pRW.savType(m_uEstadoOld);				// Para saber la estado anterior

            m_fVelocidadPajaroNormal = _pRW.savType(m_fVelocidadPajaroNormal);	// Velocidad del pajarito
            m_fVelocidadPajaroHuyendo = _pRW.savType(m_fVelocidadPajaroHuyendo);	// Velocidad del pajarito en secuencia de alerta

            m_iTickerEspera = _pRW.savType(m_iTickerEspera);

            // Para los sonidos de alerta
            m_fDistBichoOidoOld = _pRW.savType(m_fDistBichoOidoOld);				// Distancia anterior al bicho confundidor

            // Para borrar pajaritos hundidos
            m_iTickerBorraPajaroHundido = _pRW.savType(m_iTickerBorraPajaroHundido);		// Ticker para borrar pajaros hundidos pero no darán guerra

            // Propiedades dinámicas del algoritmo de desplazamiento.
            m_iNumeroDeRutas = _pRW.savType(m_iNumeroDeRutas);					// Número de rutas que me quedan
            m_bDebesCambiarDeRuta = _pRW.savType(m_bDebesCambiarDeRuta);				// Cuando el pajarito va a cambiar de ruta
            m_bEstoyCambiandoDeRuta = _pRW.savType(m_bEstoyCambiandoDeRuta);				// El pajarito está yendo a la ruta destino
            m_uRutaActual = _pRW.savType(m_uRutaActual);						// cuidado con los dos sentidos de ida/vuelta
            m_iTickFramesAni = _pRW.savType(m_iTickFramesAni);					// Ticker de frames de animacion para saber si ha terminado la secuencia de escapar

            m_Num_Intentos_Busqueda = _pRW.savType(m_Num_Intentos_Busqueda);			// Búsqueda de escapes

            m_uRangoDistanciaDestino = _pRW.savType(m_uRangoDistanciaDestino);			// Rango de distancia respecto al destino

            m_fDistanciaDestinoOld = _pRW.savType(m_fDistanciaDestinoOld);			// Distancia al destino pasado

            m_bMovimientoPendiente = _pRW.savType(m_bMovimientoPendiente);			// Define si aún se está moviendo a la posición anterior de seguridad

            m_iTickerInvierteMov = _pRW.savType(m_iTickerInvierteMov);			// Si lo binvierte hasta 100 frames no le deja volver a invertir

            m_iTiempoGiroMientrasParado = _pRW.savType(m_iTiempoGiroMientrasParado);		// Tiempo que tarda en girar mientras está parado

            m_iCuantosGirosMientrasParado = _pRW.savType(m_iCuantosGirosMientrasParado);		// Tiempo que tarda en girar mientras está parado

            m_bPrimerCambioSecuencia = _pRW.savType(m_bPrimerCambioSecuencia);			// Secuencia a lanzar para salir de la de parado

            m_uEventoDestruccion = _pRW.savType(m_uEventoDestruccion);			// Evento que borra el pajarito

            // Estructuras
            m_TTipoSonidoPajaro.Serialise(_pRW);

            m_EscalaActual.Serialise(_pRW);
            m_EscalaActualOld.Serialise(_pRW);
            m_EscalaDestino.Serialise(_pRW);
            m_EscalaTecnica.Serialise(_pRW);

            // Vectores, direcciones y benditos ángulos
            m_DireccionNormalOld = _pRW.savType(m_DireccionNormalOld);					// Vector normal de la direccion del pajarito	

            m_DireccionNormal = _pRW.savType(m_DireccionNormal);						// Vector normal de la direccion del pajarito	

            m_v3VelocidadAvance = _pRW.savType(m_v3VelocidadAvance);					// La velocidad final que lleva el pajarito ya calculada

            m_AnguloVueloPajaro = _pRW.savType(m_AnguloVueloPajaro);					// El angulo que mira el pajarito

            m_AnguloVueloPajaroOld = _pRW.savType(m_AnguloVueloPajaroOld);				// El angulo que mira el pajarito el frame anterior

            m_AnguloVueloPajaroActual = _pRW.savType(m_AnguloVueloPajaroActual);				// A veces se mira a los pies, se guarda el angulo real aquí

            m_AnguloVueloPajaroProxim = _pRW.savType(m_AnguloVueloPajaroProxim);				// Angulo hacia donde va a mirar el pajarito

            // Punteros
            m_pBichoOido = _pRW.savPtr(m_pBichoOido);
            m_pBichoOidoOld = _pRW.savPtr(m_pBichoOidoOld);
            // Route arrays are saved last, after the pointers.
            MiSav(_pRW);
        }

        return 0;
    }

    #region Helpers

    private CLinkedListPtrIterator<TSonLog> m_TSonLog_Iter = new CLinkedListPtrIterator<TSonLog>();
    CBicho BuscaTargetOidoMasCercano()
    {
        CBicho pBicho_Target = null;

        CLinkedListPtr<TSonLog> pListaSonidosOidos = m_pBicho.GetOido().GetListaSonidosOidos();

        // Iterador por los sonidos guardados por el oido
        // Si alguno es de miedo y para nosotros, asustar al pajarito
        m_TSonLog_Iter.Set(pListaSonidosOidos, true);

        while (m_TSonLog_Iter.IsAtEnd == false)
        {
            TSonLog pSonLog = (TSonLog)m_TSonLog_Iter;

            // The bird's own sounds are ignored.
            if (pSonLog.pBicho != null && pSonLog.pBicho != m_pBicho)		// El sonido no es mío
            {
                TMiTSonLog pMiLog = (TMiTSonLog)pSonLog;				// Sé que es un TMiTSonLog

                // Only these sound types from other creatures frighten the bird. When several are
                // logged, the last one in the list wins, not the nearest.
                if (pMiLog.uTipoSonido == 1u ||
                    pMiLog.uTipoSonido == 2u ||
                    pMiLog.uTipoSonido == 3u ||
                    pMiLog.uTipoSonido == 8u ||
                    pMiLog.uTipoSonido == 5u ||
                    pMiLog.uTipoSonido == 13u) 		// Un sonido de peligro para el pajarito, le has impactado o has mordisqueado a alguien que no era el pajarito, o has ladrado por
                {
                    if (pMiLog.pBicho != null)					// Que es nulo teóricamente no puede pasar
                        pBicho_Target = pMiLog.pBicho;
                }
            }

            m_TSonLog_Iter++;
        }

        m_TSonLog_Iter.End();

        return pBicho_Target;
    }




    // Comportamiento del pajarito en ruta y parado y jugando.
    void EntraEnRuta()
    {
        CRuta pMiRuta1 = null;
        CRuta pMiRuta2 = null;

        // Se consulta a la inteligencia la ruta que tiene que seguir el pajarito
        pMiRuta1 = Globals.g_pMundo.GetIntendencia().GetRuta(m_aszNombreRuta1);
        pMiRuta2 = Globals.g_pMundo.GetIntendencia().GetRuta(m_aszNombreRuta2);

        m_iNumeroDeRutas = 0;
        m_pBicho.Anim_SetModoQuieto(TModoQuieto.MQ_DE_PIE);

        // Apunto los datos de las rutas
        // Ruta intercambiable o normal.
        if (pMiRuta1 != null)
        {
            ExtraeLaRuta(m_iNumeroDeRutas, pMiRuta1);
            m_iNumeroDeRutas++;

            // Guardar los datos de las escalas de la primera ruta encontrada.
            // A partir de aquí es el pajarito el que tiene control de sus escalas (Escala,Destino)
            m_EscalaActual.DescPosicion.pSector = m_pBicho.GetSector();
            m_EscalaActual.DescPosicion.Posicion = m_TRutaPajaro[0].DatosEscalasRuta[m_TRutaPajaro[0].Indice].DescPosicion.Posicion;
            m_EscalaActual.Espera = m_TRutaPajaro[0].DatosEscalasRuta[m_TRutaPajaro[0].Indice].Espera;
            m_EscalaActual.uFliEvento = m_TRutaPajaro[0].DatosEscalasRuta[m_TRutaPajaro[0].Indice].uFliEvento;
            m_EscalaActualOld.CopyFrom(m_EscalaActual);
            // Las escalas de destino saldrán de la propia ruta.
            m_EscalaDestino.CopyFrom(m_EscalaActual);
            m_EscalaTecnica.CopyFrom(m_EscalaActual);

            // Guarda en el pajarito el ángulo de giro, hacia donde mira.
            AjustaAnguloVueloPajaro();

            // Mover pajarico a la primera escala
            MuevePajaro(m_EscalaActual.DescPosicion, m_EscalaDestino.DescPosicion.Posicion);

            // Preparo a este bicho para el estado de bicho en desplazamiento
            CambiaAEstado((int)E_EN_RUTA);
        }

        // Ruta de huida
        if (pMiRuta2 != null)
        {
            ExtraeLaRuta(m_iNumeroDeRutas, pMiRuta2);
            m_iNumeroDeRutas++;
        }
    }


    void RunEnRuta()
    {
        
        bool bSonidoCercano = EscuchaBichosCerca();		// Detecta si un perro ha ladrado o ha mordido a un amigo. Tambien detecta sonido de mirar [27/12/2004]

        // Si llegas lo suficientemente cerca del destino entonces puedes cambiar de ruta o de secuencia;
        if (EstamosMuyCercaDestino(m_EscalaActual.DescPosicion.Posicion, m_EscalaDestino.DescPosicion.Posicion, m_v3VelocidadAvance, bSonidoCercano))
        {
            m_EscalaActual.DescPosicion.Posicion = m_EscalaDestino.DescPosicion.Posicion;
            m_EscalaActual.Espera = m_EscalaDestino.Espera;
            m_EscalaActual.uFliEvento = m_EscalaDestino.uFliEvento;

            // Comprueba eventos en escalas se supone que siempre a futuro
            if( m_EscalaActual.uFliEvento != 0 )
                Globals.g_pMundo.GetIntendencia().LanzarEvento( m_EscalaActual.uFliEvento );

            // A stop with a wait plays the stop sequence, but never while switching routes or
            // frightened. A point with Espera 0 is passed without stopping.
            if ( !EnCambioDeRuta() && !m_TTipoSonidoPajaro.bPajaroAsustado && m_EscalaActual.Espera != 0 )
            {
                CambiaAEstado((int)E_SEC_PARADO);

                //Si la escala de espera es nula => mantener animacion de carrera.
            }

            // Reaching point 0 of the current route ends any switch in progress. Point 0 is also
            // the only place a new switch may start, so the two routes join at their first point.
            if (m_TRutaPajaro[m_uRutaActual].Indice == ESCALA_CAMBIO_RUTA)		// Hemos terminado con el cambio de ruta
            {
                TerminadoElCambioDeRuta();
            }

            // Guarda si debes o no cambiar de ruta
            if (m_bDebesCambiarDeRuta && m_TRutaPajaro[m_uRutaActual].Indice == ESCALA_CAMBIO_RUTA && m_iNumeroDeRutas > 1)
            {
                IniciarElCambioDeRuta();
                m_uRutaActual++;		// Cambia entre la ruta 0 o la ruta 1

                if (m_uRutaActual >= m_iNumeroDeRutas)
                    m_uRutaActual = 0;		// Vuelta atrás

                m_EscalaDestino.DescPosicion.Posicion = m_TRutaPajaro[m_uRutaActual].DatosEscalasRuta[ESCALA_CAMBIO_RUTA].DescPosicion.Posicion;
                m_EscalaDestino.Espera = m_TRutaPajaro[m_uRutaActual].DatosEscalasRuta[ESCALA_CAMBIO_RUTA].Espera;
                m_EscalaDestino.uFliEvento = m_TRutaPajaro[m_uRutaActual].DatosEscalasRuta[ESCALA_CAMBIO_RUTA].uFliEvento;
            }
            else
            {
                SiguienteEscala(m_uRutaActual, m_EscalaDestino);	// Guarda la nueva escala destino, para compararla en cada ciclo
            }

            AjustaAnguloVueloPajaro();

            PajaroEsquivaSector();	// El pajarito no debería pasar por encima de los sectores

            CalculaVelocidadAvance(m_EscalaActual.DescPosicion.Posicion, m_EscalaDestino.DescPosicion.Posicion,
            FactorVelocidadPanico() * m_fVelocidadPajaroNormal);

            if (m_TTipoSonidoPajaro.bPajaroAsustado)
                m_TTipoSonidoPajaro.bPajaroAsustado = false;
        }

        // On leaving a stop, restores the heading of travel, since head turns while stopped
        // changed the facing angle.
        if (m_uEstadoOld == E_PARADO)
        {
            m_AnguloVueloPajaro.Set(m_AnguloVueloPajaroActual);
        }


        MuevePajaro(m_EscalaActual.DescPosicion, m_EscalaDestino.DescPosicion.Posicion);

        // Pjarito sonicoso
        PonSonidoPajaro(false);

        // The step is applied after drawing, so the drawn position lags the logical one by one
        // frame.
        GlobalMembers.AddVector(ref m_EscalaActual.DescPosicion.Posicion, m_EscalaActual.DescPosicion.Posicion,
        m_v3VelocidadAvance);
    }

    void RunParado()
    {
        TAngulo Temp1 = new TAngulo(), Temp2 = new TAngulo();

        // El Gorrion3 se mueve de 'arriba-abajo-arriba'
        if (m_bMovimientoPendiente)
        {
            m_EscalaActual.DescPosicion.Posicion.z -= 1.0f;
            GoTo(m_EscalaActual.DescPosicion);
            UpdatePosSombra();
            m_bMovimientoPendiente = false;
        }

        if (EscuchaBichosCerca())
        {
            m_iTickerEspera = 0;
            m_iTiempoGiroMientrasParado = SECUENCIA_1_GIRO_PARADO +
                                          INC_TIEMPO_GIRO_PARADO;		// Vuelve a girar la cabeza sólo al 5 Tick

            // Bicho relevante, dejar de estar parado	[15/12/2004]
            CambiaAEstado((int)E_EN_RUTA);
        }
        else
        {
            if (m_iTickerEspera < m_EscalaActual.Espera)
            {
                m_iTickerEspera++;

                Temp1.SetGrados(ANGULO_SALTITO);
                Temp2.SetResta(m_AnguloVueloPajaroActual, m_AnguloVueloPajaro);		// ¿Me estoy moviendo?
                Temp2.SetAbs();

                // Head turns only happen at stops with more than 5 frames of wait and when the
                // facing differs from the travel heading by more than 8 degrees. They fall on tick
                // 5 and then every 35 ticks (40, 75, and so on).
                if (m_EscalaActual.Espera > SECUENCIA_1_GIRO_PARADO && Temp2.EsMayorQue(Temp1) &&
                    (m_iTickerEspera == SECUENCIA_1_GIRO_PARADO ||
                     m_iTickerEspera == m_iTiempoGiroMientrasParado))
                {
                    m_iTiempoGiroMientrasParado += INC_TIEMPO_GIRO_PARADO;							// el siguiente acabará en 35 frames

                    // Daba angulos raros girando a un lado y luego la cabeza muy cerca de su cuerpo y girando rápido al otro lado [31/12/2004]
                    if (m_AnguloVueloPajaro.SentidoPositivoMasCercano(m_AnguloVueloPajaroActual))
                        m_iCuantosGirosMientrasParado++;
                    else
                        m_iCuantosGirosMientrasParado--;

                    // Giro a izquierda
                    if (m_iCuantosGirosMientrasParado > GIROS_SEGUIDOS_PARA_MISMO_LADO)
                    {
                        m_iCuantosGirosMientrasParado = 0;				// Resetear y volver a empezar
                        Temp1.SetResta(m_AnguloVueloPajaro, Temp1);
                    }

                    // Giro a derecha
                    else if (m_iCuantosGirosMientrasParado < -GIROS_SEGUIDOS_PARA_MISMO_LADO)
                    {
                        m_iCuantosGirosMientrasParado = 0;				// Resetear y volver a empezar
                        Temp1.SetSuma(Temp1, m_AnguloVueloPajaro);
                    }

                    // Siga hacia la izquierda
                    else if (m_iCuantosGirosMientrasParado > 0)
                    {
                        Temp1.SetSuma(Temp1, m_AnguloVueloPajaro);
                    }
                    // Siga hacia la derecha
                    else
                    {
                        Temp1.SetResta(m_AnguloVueloPajaro, Temp1);
                    }

                    // Reajustar angulos
                    m_AnguloVueloPajaro.Set(Temp1);


                    // Efecto gorriona 
                    if (m_TTipoSonidoPajaro.TipoPajaro == TP_GORRION)
                    {
                        // Hacer el efecto de 'arriba-abajo-arriba'
                        m_EscalaActual.DescPosicion.Posicion.z += 1.0f;
                        GoTo(m_EscalaActual.DescPosicion);
                        UpdatePosSombra();
                        m_bMovimientoPendiente = true;
                    }
                    else
                    {
                        m_pBicho.SetAngulo(m_AnguloVueloPajaro);
                        UpdatePosSombra();
                    }
                }
            }
            else
            {
                m_iTickerEspera = 0;
                m_iTiempoGiroMientrasParado = SECUENCIA_1_GIRO_PARADO +
                                              INC_TIEMPO_GIRO_PARADO;	// Vuelve a girar la cabeza sólo al 5 Tick
                // Acabado el tiempo de espera, en ruta otra vez
                CambiaAEstado((int)E_EN_RUTA);
            }
        }
    }

    void RunPajaroHundiendose()
    {
        // Espera hasta que vuelvas a reproducir la batalla de Waterloo
        if (m_iTickerBorraPajaroHundido != 0)
        {
            m_iTickerBorraPajaroHundido--;
        }
        else
        {
            SetTickerAnimacion(44u);

            // en la próxima pasada sólo tenemos que actualizar la cadena y terminar
            // En SECUENCIA MUERTO es donde desaparece el pollo
            CambiaAEstado((int)E_SEC_MUERTO);
        }
    }

    // Lógica de caida del pajarito al suelo o al agua.
    // Ahora el pajarito ha llegado al suelo o al agua, antes muerto, pues ahora (ASP).
    void RunPajaritoCayendoMuerto()
    {
        if (EstamosMuyCercaDestino(m_EscalaActual.DescPosicion.Posicion, m_EscalaDestino.DescPosicion.Posicion, m_v3VelocidadAvance, false))
        {
            m_EscalaActual.DescPosicion.Posicion = m_EscalaDestino.DescPosicion.Posicion;
            // On deep water the bird sinks for TIEMPO_TARDA_HUNDIRSE frames first; on other ground
            // it goes straight to the death sequence.
            if (m_pBicho.GetSector().EsTerrenoAguaProfunda())
            {
                // Si es agua el pajarito se hunde feamente....
                // El tiempo que tarda en hundirse.
                m_iTickerBorraPajaroHundido = TIEMPO_TARDA_HUNDIRSE;
                CambiaAEstado((int)E_HUNDIENDOSE);
            }
            else
            {
                SetTickerAnimacion(44u);

                // En SECUENCIA MUERTO es donde desaparece el pollo
                CambiaAEstado((int)E_SEC_MUERTO);
            }
        }

        // Pajarito muriéndose
        PonSonidoPajaroMuriendo(false);
        MuevePajaro(m_EscalaActual.DescPosicion, m_EscalaDestino.DescPosicion.Posicion);

        GlobalMembers.AddVector(ref m_EscalaActual.DescPosicion.Posicion, m_EscalaActual.DescPosicion.Posicion,
        m_v3VelocidadAvance);
    }


    private void MuevePajaro(TDescriptorPosicion DescPosAPintar, TVector3 SiguientePunto)
    {
        TVector3 DirAuxiliar = default(TVector3);

        // Cuidado que se puede pasar en un ciclo
        GlobalMembers.SubVector(ref DirAuxiliar, SiguientePunto, DescPosAPintar.Posicion);				// Calcula la dirección
        GlobalMembers.NormalizeVector(ref DirAuxiliar);

        // Direction is taken before moving, from the drawn position towards the next point. If the
        // two coincide, the vector is normalised from zero.
        GoTo(DescPosAPintar);

        m_EscalaActualOld.DescPosicion.Posicion = DescPosAPintar.Posicion;
        m_DireccionNormalOld = m_DireccionNormal;
        m_DireccionNormal = DirAuxiliar;

        UpdatePosSombra();			// Lo primero que hago cada ciclo
    }

    bool GoTo(TDescriptorPosicion DescPosDestino)
    {
        // Only a position that already has a sector is moved. The sector is looked up again from
        // the 3D position, falling back to a sector above, and the bird may be given a null sector
        // if both lookups fail.
        if (DescPosDestino.pSector != null)
        {
            DescPosDestino.pSector = m_pBicho.GetSector().GetMapa().FindSector3D(DescPosDestino.Posicion);

            if (DescPosDestino.pSector == null)
                DescPosDestino.pSector = m_pBicho.GetSector().GetMapa().FindSector3DPorEncima(DescPosDestino.Posicion);

            m_pBicho.SetPos(DescPosDestino.Posicion);
            m_pBicho.SetAngulo(m_AnguloVueloPajaro);
            m_pBicho.SetSector(DescPosDestino.pSector);
        }

        return DescPosDestino.pSector != null;
    }

    // El pajarito oye a los bichos del entorno
    bool EscuchaBichosCerca()
    {
        bool bSonidoCercano = false;

        m_pBichoOido = BuscaTargetOidoMasCercano();

        if (m_pBichoOido != null)
        {
            bSonidoCercano = true;
            // Los pajaros huyen al oir bicharracos	
            m_TTipoSonidoPajaro.bPajaroAsustado = true;

            // Guarda la distancia al último bicho detectado
            float ffDistBichoOido = GlobalMembers.Dist2Vector(m_pBichoOido.GetPos(), m_EscalaDestino.DescPosicion.Posicion);

            // Si estás ahora más cerca que el último frame, huir o correr más rápido
            if (GlobalMembers.Dist2Vector(m_pBichoOido.GetPos(), m_pBicho.GetPos()) >= ffDistBichoOido)
            {
                m_fDistBichoOidoOld = 0.0f;
                // Si estamos huyendo, incrementar la velocidad hasta llegar a la velocidad máxima
                // Lo mismo que FactorVelocidadPanico
                if (!EnCambioDeRuta() && ListoTickerEsperaInversionMov())
                {
                    InvierteMovimientoPajaroEnRuta();

                    // Esperar 100 frames tras inverstir el movimiento
                    SetTickerEsperaInversionMov(TIEMPO_ESPERA_INVERSION_MOV);
                }
            }
            // El perro acaba de ladrar más cerca que el último frame
            // Salir por patas
            else if (ffDistBichoOido <= m_fDistBichoOidoOld && !EnCambioDeRuta())
            {
                // Si la ruta es más larga volver por la ruta más corta [30/12/2004]
                if (!VamosPorCaminoMasCorto())
                {
                    InvierteMovimientoPajaroEnRuta();
                }

                // Si hay otra ruta de cambio... cambiar de ruta
                if (m_iNumeroDeRutas > 1)
                    m_bDebesCambiarDeRuta = true;
            }

            // Stored after the comparisons above so that the next frame compares against this
            // frame's distance.
            m_fDistBichoOidoOld = ffDistBichoOido;
            m_pBichoOidoOld = m_pBichoOido;
        }

        return bSonidoCercano;
    }


    void ExtraeLaRuta(int numRuta, CRuta pRuta)
    {
        // Apunto los datos de las rutas
        if (pRuta != null)
        {
            // Lo primero contar el número de rutas que tiene y crear
            // el array con los iniciales y finales y sus escalas.
            // Sacar el recorrido path del listado de escalas
            int Cantidad = pRuta.GetCantEscalas();

            // The array is sized from the total number of entries, waits and triggers included,
            // and is reused when it already exists.
            if (m_TRutaPajaro[numRuta].DatosEscalasRuta == null)
                m_TRutaPajaro[numRuta].DatosEscalasRuta = Arrays.NewArray<TEscalasPajaro>(Cantidad);

            // Para ello siempre hay que empezar desde el principio,
            // pero las rutas en sí son ida-vuelta                       
            // Iterador vuelta lo primero de todo, puede interesar que la ruta sea al revés
            CRuta.TEstadoRuta EstadoRuta=new CRuta.TEstadoRuta();
            EstadoRuta.iDireccion = 1;
            EstadoRuta.iEscalaActual = 0;

            // Cuenta las escalas y guardar los datos en sus respectivos lugares
            m_TRutaPajaro[numRuta].Cantidad = 0;

            int i = 0;
            bool bRutaAcabada = false;
            // The counter i advances only on move points. Wait and trigger entries attach to the
            // preceding point, so a wait or trigger before the first point is dropped.
            while (i < Cantidad && !bRutaAcabada)
            {
                // Descriptor de posición de pajarito
                CEscala pEscalapajaro = pRuta.GetEscala(EstadoRuta);
                CRuta.TAccionAlAvanzar Resultado = pRuta.Avanzar(EstadoRuta);

                switch (Resultado)
                {
                    case CRuta.TAccionAlAvanzar.TA_SEGUIR:
                        {
                            switch (pEscalapajaro.m_pAccion.Verbo)
                            {
                                case CEscala.TVerbo.V_IR_A_PUNTO:
                                    {
                                        CEscala.TAcc_IrAPunto ptAcc=(CEscala.TAcc_IrAPunto)pEscalapajaro.m_pAccion;

                                        m_TRutaPajaro[numRuta].DatosEscalasRuta[i].DescPosicion.CopyFrom(ptAcc.DescPos);
                                        m_TRutaPajaro[numRuta].DatosEscalasRuta[i].Espera = 0;
                                        m_TRutaPajaro[numRuta].DatosEscalasRuta[i].uFliEvento = 0;

                                        m_TRutaPajaro[numRuta].Cantidad++;
                                        i++;
                                    }
                                    break;
                                case CEscala.TVerbo.V_ESPERAR:
                                    {
                                        // Solo pueden tener espera los puntos, y si no funciona el algoritmo. 
                                        // Apuntar el numero de frames que tiene que esperar

                                        CEscala.TAcc_Esperar ptAcc=(CEscala.TAcc_Esperar)pEscalapajaro.m_pAccion;

                                        if (i > 0)
                                        {
                                            // Ir a la escala anterior
                                            m_TRutaPajaro[numRuta].DatosEscalasRuta[i - 1].Espera = ptAcc.iTiempo;
                                        }
                                        // A wait is no point: it lowers the number of points
                                        // left to read, so the read ends at the route's last
                                        // point instead of reading round its wrap.
                                        Cantidad--;		// esperar no cuenta como escala de ruta
                                    }
                                    break;
                                case CEscala.TVerbo.V_LANZAR_TRIGGER:
                                    {
                                        if (i > 0)
                                        {
                                            CEscala.TAcc_LanzarTrigger ptAcc = (CEscala.TAcc_LanzarTrigger)pEscalapajaro.m_pAccion;
                                            m_TRutaPajaro[numRuta].DatosEscalasRuta[i - 1].uFliEvento = ptAcc.uTrigger;
                                        }
                                        // Nor is a trigger a point of the route.
                                        Cantidad--;
                                    }
                                    break;
                            }
                        }
                        break;
                    case CRuta.TAccionAlAvanzar.TA_RUTA_FINAL:
                        continue;
                    // A route that stops or exits has no step after this one: the step just read
                    // is stored as any other, and the read ends there.
                    case CRuta.TAccionAlAvanzar.TA_EXIT:
                    case CRuta.TAccionAlAvanzar.TA_STOPPED:
                        bRutaAcabada = true;
                        goto case CRuta.TAccionAlAvanzar.TA_SEGUIR;
                }
            }
            // The count is the number of points written, for a route that stops or exits as for
            // any other.
            if (bRutaAcabada)
                m_TRutaPajaro[numRuta].Cantidad = i;
        }
        else
        {
            // Es un perro normal sin rutas, guardar su propia posición y nada más	[17/12/2004]
            m_TRutaPajaro[numRuta].Cantidad = 1;
            // With no route, the bird's current position becomes a single point with no wait.
            m_TRutaPajaro[numRuta].DatosEscalasRuta = Arrays.NewArray<TEscalasPajaro>(m_TRutaPajaro[numRuta].Cantidad);

            m_TRutaPajaro[numRuta].DatosEscalasRuta[0].DescPosicion.CopyFrom(m_pBicho.GetpDescPos());
            m_TRutaPajaro[numRuta].DatosEscalasRuta[0].Espera = 0;
            m_TRutaPajaro[numRuta].DatosEscalasRuta[0].uFliEvento = 0;
        }
    }

    void InicializaBorraRutas()
    {
        for (int i = 0; i < 2; i++)
        {
            m_TRutaPajaro[i].Cantidad = 0;
            m_TRutaPajaro[i].Indice = 0;
            m_TRutaPajaro[i].IndiceAnterior = 0;
            m_TRutaPajaro[i].IndiceProximo = 0;
            m_TRutaPajaro[i].bGiroDirecto = true;
            m_TRutaPajaro[i].DatosEscalasRuta = null;
        }
    }


    // Calcula la velocidad total
    void CalculaVelocidadAvance(TVector3 PosInicio, TVector3 PosDestino, float Velocidad)
    {
        // Compruebo si la distancia al punto de destino es menor a un ciclo, en ese caso, reducir velocidad
        // para que pare en cada punto.
        TVector3 Dir = default(TVector3);
        // Distancia auxiliar entre el origen y destino
        float Desp1 = GlobalMembers.DistVector(PosDestino, PosInicio);

        // Comprobar si necesitamos reducir el desplazamiento para no pasarse
        if (Desp1 >= (float)Velocidad)
        {
            // Siempre por debajo de la posible velocidad de desplazamiento
            Velocidad = Desp1 / (int)(Desp1 / Velocidad);

            // Calcula el vector de desplazamiento con la nueva velocidad
            GlobalMembers.SubVector(ref Dir, PosDestino, PosInicio);		// Calcula la dirección
            GlobalMembers.NormalizeVector(ref Dir);
            GlobalMembers.ScaleVector(ref m_v3VelocidadAvance, Dir, Velocidad);
        }
        // En caso de que haya que reducir velocidad lo hacemos y nos venimos arriba con la velocidad	[21/12/2004]
        else
        {
            // Siempre por debajo de la posible velocidad de desplazamiento
            // Calcula el vector de desplazamiento con la nueva velocidad
            GlobalMembers.SubVector(ref Dir, PosDestino, PosInicio);		// Calcula la dirección
            GlobalMembers.NormalizeVector(ref Dir);
            GlobalMembers.ScaleVector(ref m_v3VelocidadAvance, Dir, Desp1);
        }
    }

    // Se establece una regla con comportamiento estándar.
    bool EstamosMuyCercaDestino(TVector3 PosActual, TVector3 PosDestino, TVector3 Distancia, bool Huyendo)
    {
        bool retVal = false;
        // Mínima distancia posible, tanto en estado normal como en estado huyendo
        float DistanciaSeguridad = GlobalMembers.ModVector(Distancia);

        // Distancia entre el punto de partida actual y el destino
        float DistanciaDestino = GlobalMembers.DistVector(PosDestino, PosActual);

        // Si es menor a la velocidad básica, estaremos en destino en el próximo cliclo
        if (DistanciaDestino <= DistanciaSeguridad ||
            (!Huyendo && DistanciaDestino > m_fDistanciaDestinoOld
            )
            )
        {
            m_uRangoDistanciaDestino = DESTINO_EN;
            retVal = true;
        }
        else if (DistanciaDestino <= FACTOR_ALETEO_EN_CURVAS * DistanciaSeguridad)
        {
            m_uRangoDistanciaDestino = DESTINO_CERCA;
        }
        else
        {
            m_uRangoDistanciaDestino = DESTINO_LEJOS;
        }

        // Reset del destino para que no se pase
        if (retVal == true)
        {
            m_fDistanciaDestinoOld = float.MaxValue;
        }
        else // Si no guarda la distancia a destino.
        {
            m_fDistanciaDestinoOld = DistanciaDestino;
        }
        return retVal;
    }

    // Se da cuenta de si estamos lo suficientemente cerca como para parar o no.
    bool EstamosMuyCercaDestino(TVector3 PosActual, TVector3 PosDestino, float Distancia, bool Huyendo)
    {
        bool retVal = false;
        // Distancia entre el punto de partida actual y el destino
        float DistanciaDestino = GlobalMembers.DistVector(PosDestino, PosActual);

        // Si es menor a la velocidad básica, estaremos en destino en el próximo cliclo
        if (DistanciaDestino <= Distancia ||
            (!Huyendo && DistanciaDestino > m_fDistanciaDestinoOld
            )
            )
        {
            m_uRangoDistanciaDestino = DESTINO_EN;
            retVal = true;
        }
        else if (DistanciaDestino <= FACTOR_ALETEO_EN_CURVAS * Distancia)
        {
            m_uRangoDistanciaDestino = DESTINO_CERCA;
        }
        else
        {
            m_uRangoDistanciaDestino = DESTINO_LEJOS;
        }

        // Reset del destino para que no se pase
        if (retVal == true)
        {
            m_fDistanciaDestinoOld = float.MaxValue;
        }
        else // Si no guarda la distancia a destino.
        {
            m_fDistanciaDestinoOld = DistanciaDestino;
        }
        return retVal;
    }

    // A la velocidad del pajaro
    bool PajaroEsquivaSector()
    {
        TSector pSecMax = null;
        TVector3 posMax = new TVector3();
        bool bPajaroEscapa = false;

        // Buscar un escape al sector
        for (int i = 0; i < m_Num_Intentos_Busqueda && bPajaroEscapa == false; i++)
        {
            if (PajaroEsquivaSector(m_tMatrizBusquedaEscape[i], ref pSecMax, ref posMax))
                bPajaroEscapa = true;
        }

        bPajaroEscapa = true;

        return bPajaroEscapa;
    }

    bool PajaroEsquivaSector(TManiobraPajaro QueHago, ref TSector pSecMax, ref TVector3 posMax)
    {
        TVector3 DestinoAlturado = new TVector3();
        TVector3 DestinoFinal = new TVector3();
        float Altura;
        bool bResultado = true;

        // If the straight line to the target is already clear, the target is left unchanged.
        if (m_pBicho.GetSector().GetMapa().TraceLineMove3D(m_pBicho.GetPos(), m_EscalaDestino.DescPosicion.Posicion, m_pBicho.GetSector(), ref pSecMax, ref posMax) == true)
            return true;

        // Aplicar pendiente a vector de llegada
        if (QueHago.Pendiente != 0.0f)
        {
            // The height rises from the bird's own by the slope times the target's horizontal
            // distance from the bird. The rotation below turns about the map origin.
            Altura = m_pBicho.GetPos().z + QueHago.Pendiente * GlobalMembers.DistVectorXY(m_EscalaDestino.DescPosicion.Posicion, m_pBicho.GetPos());
            DestinoAlturado=new TVector3(m_EscalaDestino.DescPosicion.Posicion.x,
                                         m_EscalaDestino.DescPosicion.Posicion.y,
                                         Altura);
        }
        else
        {
            DestinoAlturado = m_EscalaDestino.DescPosicion.Posicion;
        }

        // Aplicar giro en 0,0 a vector destino y llegada
        GlobalMembers.RotateVectorZ(ref DestinoFinal, DestinoAlturado, QueHago.CosenoGiro, QueHago.SenoGiro);

        // traceLine para comprobar si el sector nos deja pasar por aquí
        if (m_pBicho.GetSector().GetMapa().TraceLineMove3D(m_pBicho.GetPos(), DestinoFinal, m_pBicho.GetSector(), ref pSecMax, ref posMax))
        {
            m_EscalaDestino.DescPosicion.Posicion = DestinoFinal;
        }
        else
        {
            bResultado = false;
        }

        return bResultado;
    }

    void PonSonidoPajaro(bool piar)
    {
        // El pajarito ha sonado
        if (piar == true)
        {
            // La primera vez que se asusta lanzar el sonido ! Guarra
            if (m_TTipoSonidoPajaro.bPajaroAsustado == true && m_TTipoSonidoPajaro.bPajaroAsustadoOld == false)
            {
                // Guardar la posición de la escala actual del pajarito
                PrimSonidos.PlaySonidoFisicoPos(m_TTipoSonidoPajaro.FLISonidoAsustado,
                                                            m_pBicho.GetpPos(),
                                                            m_pBicho.m_nEscenario,
                                                            m_pBicho.GetToken(),
                                                            m_TTipoSonidoPajaro.VolumenSonidoAsustado
                                                            );

                m_TTipoSonidoPajaro.TickerTiempoPiando = TIEMPO_PIANDO;
                m_TTipoSonidoPajaro.TickerTiempoSinPiar = 0;
            }
            // Asustado y normal
            else
            {
                m_TTipoSonidoPajaro.TickerTiempoPiando--;

                // Timeout un único sonido cada X ciclos, ajustando también el volumen y la posición
                if (m_TTipoSonidoPajaro.TickerTiempoPiando <= 0)
                {
                    m_TTipoSonidoPajaro.TickerTiempoPiando = 0;

                    m_TTipoSonidoPajaro.TickerTiempoSinPiar--;

                    if (m_TTipoSonidoPajaro.TickerTiempoSinPiar <= 0)
                    {
                        // Guardar la posición de la escala actual del pajarito
                        PrimSonidos.PlaySonidoFisicoPos(m_TTipoSonidoPajaro.FLISonidoNormal,
                                                                       m_pBicho.GetpPos(),
                                                                       m_pBicho.m_nEscenario,
                                                                       m_pBicho.GetToken(),
                                                                       m_TTipoSonidoPajaro.VolumenSonidoNormal
                                                                       );

                        m_TTipoSonidoPajaro.TickerTiempoPiando = TIEMPO_PIANDO;

                        // After a call, silence lasts 5 while frightened and 15 otherwise.
                        if (m_TTipoSonidoPajaro.bPajaroAsustado == true)
                            m_TTipoSonidoPajaro.TickerTiempoSinPiar = TIEMPO_SIN_PIAR_ASUSTADO;
                        else
                            m_TTipoSonidoPajaro.TickerTiempoSinPiar = TIEMPO_SIN_PIAR_NORMAL;
                    }
                }
            }
        }

        m_TTipoSonidoPajaro.bPajaroAsustadoOld = m_TTipoSonidoPajaro.bPajaroAsustado;
    }

    // Caminar por las escalas
    void IncrementaIndicesDeEscalas(int numRuta)
    {
        m_TRutaPajaro[numRuta].IndiceAnterior = m_TRutaPajaro[numRuta].Indice;

        // Giro pa la derecha
        if (m_TRutaPajaro[numRuta].bGiroDirecto)
        {
            m_TRutaPajaro[numRuta].Indice++;

            if (m_TRutaPajaro[numRuta].Indice >= m_TRutaPajaro[numRuta].Cantidad)
                m_TRutaPajaro[numRuta].Indice = 0;

            if (m_TRutaPajaro[numRuta].Indice != (m_TRutaPajaro[numRuta].Cantidad - 1))
                m_TRutaPajaro[numRuta].IndiceProximo = m_TRutaPajaro[numRuta].Indice + 1;
            else
                m_TRutaPajaro[numRuta].IndiceProximo = 0;
        } // pa la izqui
        else
        {
            m_TRutaPajaro[numRuta].Indice--;

            if (m_TRutaPajaro[numRuta].Indice < 0)
                m_TRutaPajaro[numRuta].Indice = m_TRutaPajaro[numRuta].Cantidad - 1;

            if (m_TRutaPajaro[numRuta].Indice != 0)
                m_TRutaPajaro[numRuta].IndiceProximo = m_TRutaPajaro[numRuta].Indice - 1;
            else
                m_TRutaPajaro[numRuta].IndiceProximo = m_TRutaPajaro[numRuta].Cantidad - 1;
        }
    }

    /// <summary>
    /// Mirror of IncrementaIndicesDeEscalas: steps one point against the current direction, with
    /// the same wraparound.
    /// </summary>
    void DecrementaIndicesDeEscalas(int numRuta)
    {
        m_TRutaPajaro[numRuta].IndiceAnterior = m_TRutaPajaro[numRuta].Indice;

        if (m_TRutaPajaro[numRuta].bGiroDirecto)
        {
            m_TRutaPajaro[numRuta].Indice--;

            if (m_TRutaPajaro[numRuta].Indice < 0)
                m_TRutaPajaro[numRuta].Indice = m_TRutaPajaro[numRuta].Cantidad - 1;

            if (m_TRutaPajaro[numRuta].Indice != (m_TRutaPajaro[numRuta].Cantidad - 1))
                m_TRutaPajaro[numRuta].IndiceProximo = m_TRutaPajaro[numRuta].Indice + 1;
            else
                m_TRutaPajaro[numRuta].IndiceProximo = 0;
        }
        else
        {
            m_TRutaPajaro[numRuta].Indice++;

            if (m_TRutaPajaro[numRuta].Indice >= m_TRutaPajaro[numRuta].Cantidad)
                m_TRutaPajaro[numRuta].Indice = 0;

            if (m_TRutaPajaro[numRuta].Indice != 0)
                m_TRutaPajaro[numRuta].IndiceProximo = m_TRutaPajaro[numRuta].Indice - 1;
            else
                m_TRutaPajaro[numRuta].IndiceProximo = m_TRutaPajaro[numRuta].Cantidad - 1;
        }
    }

    void InvierteIndicesDeEscalas(int numRuta)
    {
        // Invierto el tipo de ruta
        m_TRutaPajaro[numRuta].bGiroDirecto = !m_TRutaPajaro[numRuta].bGiroDirecto;
    }


    void UpdatePosSombra()
    {
        TVector3 Temp = new TVector3();

        Temp.x = m_pBicho.GetPos().x;
        Temp.y = m_pBicho.GetPos().y;
        if (m_pBicho.GetSector() != null)
            Temp.z = m_pBicho.GetSector().GetAltura(Temp);
        else
            Temp.z = m_pBicho.GetPos().z;
    }

    // Comprobar la distancia entre dos puntos de ruta no interesa tenerlos demasiado juntos.
    bool CompruebaDistanciasEntrePuntosRuta(int indice)
    {
        bool retval = true;
        TRutaPajaro ruta = m_TRutaPajaro[indice];

        // Builds the closing distance of each route segment, including the wrap from the last
        // point back to point 0, then flags the route as false if any segment is shorter than 4.5
        // times the fleeing speed. With a fleeing speed of 12, every gap must be at least 54
        // units.
        float[] aDistanciaEntreRutas = new float[ruta.Cantidad];
        int sigPos;

        for (int i = 0; i < ruta.Cantidad; i++)
        {
            if ((i + 1) >= ruta.Cantidad) sigPos = 0;
            else sigPos = i + 1;

            aDistanciaEntreRutas[i] = GlobalMembers.DistVector(ruta.DatosEscalasRuta[i].DescPosicion.Posicion, ruta.DatosEscalasRuta[sigPos].DescPosicion.Posicion);
        }


        for (int i = 0; i < ruta.Cantidad; i++)
        {
            if (aDistanciaEntreRutas[i] < (4.5f * m_fVelocidadPajaroHuyendo)) retval = false;
        }

        return retval;
    }

    void HanMataoAlPajarito()
    {
        // El pajarito está cayendo al suelo y huyendo de cualquier movimiento signficativo 
        CambiaAEstado((int)E_MURIENDO);
        // Se indica que los pajaritos ya no deben ser targets de perro
        m_pBicho.GetFlagsCursor().Clear(2u);

        // Aumenta la velocidad de caída del pajarito
        TVector3 PosicionPajaroHundido = new TVector3();
        PosicionPajaroHundido.x = m_pBicho.GetPos().x;
        PosicionPajaroHundido.y = m_pBicho.GetPos().y;
        // The fall target is the ground height straight below the bird, reached in steps of
        // VELOCIDAD_PAJARO_CAYENDO.
        PosicionPajaroHundido.z = m_pBicho.GetSector().GetAltura(PosicionPajaroHundido);

        m_EscalaDestino.DescPosicion.Posicion = PosicionPajaroHundido;
        m_EscalaActual.DescPosicion.Posicion = m_pBicho.GetPos();
        CalculaVelocidadAvance(m_EscalaActual.DescPosicion.Posicion, m_EscalaDestino.DescPosicion.Posicion, VELOCIDAD_PAJARO_CAYENDO);

        // Resetea todos los valores del ticker
        ResetTickersPiando();
    }

    void PonSonidoPajaroMuriendo(bool piar)
    {
        // El pajarito ha sonado
        if (piar)
        {
            m_TTipoSonidoPajaro.TickerTiempoPiando--;

            // Timeout un único sonido cada X ciclos, ajustando también el volumen y la posición
            if (m_TTipoSonidoPajaro.TickerTiempoPiando <= 0)
            {
                m_TTipoSonidoPajaro.TickerTiempoPiando = 0;
                m_TTipoSonidoPajaro.TickerTiempoSinPiar--;

                // While dying, a call plays every TIEMPO_PIANDO plus 3 countdown steps, at the
                // frightened volume.
                if (m_TTipoSonidoPajaro.TickerTiempoSinPiar <= 0)
                {
                    PrimSonidos.PlaySonidoFisicoPos(m_TTipoSonidoPajaro.FLISonidoMuriendo,
                        m_pBicho.GetpPos(), m_pBicho.m_nEscenario, m_pBicho.GetToken(), m_TTipoSonidoPajaro.VolumenSonidoAsustado);

                    m_TTipoSonidoPajaro.TickerTiempoPiando = TIEMPO_PIANDO;
                    m_TTipoSonidoPajaro.TickerTiempoSinPiar = TIEMPO_SIN_PIAR_MURIENDO;
                }
            }
        }
    }

    // Resetea todos los tickers de piando
    void ResetTickersPiando()
    {
        m_TTipoSonidoPajaro.TickerTiempoPiando = 0;
        m_TTipoSonidoPajaro.TickerTiempoSinPiar = 0;
    }


    // Calcula la nueva escala destino con la usada como parámetro.
    // Cuidado con esto sobretodo al borde de sector	[17/12/2004]
    void SiguienteEscala(int QueRuta, TEscalasPajaro Escala)
    {
        IncrementaIndicesDeEscalas(QueRuta);

        Escala.DescPosicion.Posicion = m_TRutaPajaro[QueRuta].DatosEscalasRuta[m_TRutaPajaro[QueRuta].Indice].DescPosicion.Posicion;
        Escala.Espera = m_TRutaPajaro[QueRuta].DatosEscalasRuta[m_TRutaPajaro[QueRuta].Indice].Espera;
        Escala.uFliEvento = m_TRutaPajaro[QueRuta].DatosEscalasRuta[m_TRutaPajaro[QueRuta].Indice].uFliEvento;
    }

    void RunSecuenciaMuerto()
    {
        // Protección de última hora de animaciones de cuando está durmiendo
        if (ListoTickerAnimacion())
        {
            // Ultimo ciclo del pájaro.
            if (m_uEstadoOld == E_HUNDIENDOSE)			// Terminar con el pollo
                m_pBicho.SetPintable(false);

            m_pBicho.Anim_SetVisualComoPreferente();
            m_pBicho.Anim_Muerto(true);

            // Aunque no podamos matar al pajarito, le podemos sacar de las listas
            Globals.g_pMundo.SacaBichoDeListas(m_pBicho,
                m_pBicho.GetFlagsListas(), true);

            CambiaAEstado((int)E_MUERTO);		// Antes en E_NULO
        }
    }

    void RunSecuenciaParado()
    {
        if (ListoTickerAnimacion())
        {
            CambiaAEstado((int)E_PARADO);
        }
    }


    void RunTickerAnimacion()
    {
        if (m_iTickFramesAni > 0)
            m_iTickFramesAni--;
    }

    void RunTickerEsperaInversionMov()
    {
        if (m_iTickerInvierteMov > 0)
            m_iTickerInvierteMov--;
    }


    void SeleccionaSecuenciaPajaro(uint estado, uint estadoOld)
    {
        // Quitar secuencia de parado para irse
        if (estado == E_EN_RUTA && estadoOld == E_PARADO && m_bPrimerCambioSecuencia == true)
        {
            m_bPrimerCambioSecuencia = false;
            m_pBicho.Anim_QuitaSecLibre();
            m_pBicho.Anim_SetModoAvance(TModoAvance.MA_CORRIENDO);
        }
        else if (estado == E_PARADO)
        {
            m_bPrimerCambioSecuencia = true;
        }

        // Si estás cambiando de ruta, decidido por el algoritmo de huida, correr 
        // Si crees que el pajarito ha escuchado al perro.
        if (EnCambioDeRuta() || m_TTipoSonidoPajaro.bPajaroAsustado || m_TTipoSonidoPajaro.bPajaroAsustadoOld)
        {
            m_pBicho.Anim_QuitaSecLibre();
            m_pBicho.Anim_SetModoAvance(TModoAvance.MA_CORRIENDO);
        }


        // Si el pajarito está próximo a su escala destino
        else if (m_EscalaDestino.Espera != 0)
        {
            if (!ListoTickerAnimacion()) { }
            else
            {
                // A stop sequence starts only once the bird is in the near range of a point that
                // has a wait, and only if no other sequence is still playing.
                if (m_uRangoDistanciaDestino == DESTINO_CERCA)  // Si está muy cerca del destino
                {
                    SetTickerAnimacion(796u);
                }
            }
        }
        else
        {
            // Correr
            if (m_uRangoDistanciaDestino < DESTINO_LEJOS)
            {
                m_pBicho.Anim_SetModoAvance(TModoAvance.MA_CORRIENDO);
            }
            // Caminar/Volar
            else
            {
                // Si la dirección es hacia abajo se para, pues se está picando
                if (m_EscalaDestino.DescPosicion.Posicion.z < m_EscalaActual.DescPosicion.Posicion.z)
                {
                    // Un rato parado y luego despegue...
                    // Parar o caminar
                    if (m_TTipoSonidoPajaro.TipoPajaro != TP_GORRION)
                    {
                        m_pBicho.Anim_SetModoAvance(TModoAvance.MA_ANDANDO);
                    }
                    else
                        { m_pBicho.Anim_SetModoAvance(TModoAvance.MA_CORRIENDO); }
                }
                else
                {
                    m_pBicho.Anim_SetModoAvance(TModoAvance.MA_CORRIENDO);
                }
            }
        }
    }

    // Angulo del pajarito utilizado para los sonidos (es algo artificial pues el pajarito vuela en 3D)
    void AjustaAnguloVueloPajaro()
    {
        TVector3 v3DirVuelo = default(TVector3);

        GlobalMembers.SubVector(ref v3DirVuelo, m_EscalaDestino.DescPosicion.Posicion, m_EscalaActual.DescPosicion.Posicion);

        // Pongo el ángulo al que tiene que mirar
        m_AnguloVueloPajaroActual.SetFromVector(v3DirVuelo.x, v3DirVuelo.y);

        // Guardo el antiguo, lo pongo a cero y le sigo asignando mientras se mueve....
        m_AnguloVueloPajaroOld.Set(m_AnguloVueloPajaro);
        m_AnguloVueloPajaro.Set(m_AnguloVueloPajaroActual);


        // Para que se mantenga paradillo
        if (m_uEstado == E_SEC_PARADO)
        {
            m_AnguloVueloPajaro.Set(m_AnguloVueloPajaroOld);
        }
    }

    void SetTickerAnimacion(uint anim)
    {
        // The ticker takes the sequence length, and the animation-driven states wait until it
        // counts down to 0.
        m_iTickFramesAni = m_pBicho.Anim_GetLongitudSecuencia(anim);
        m_pBicho.Anim_SetSecLibre(anim, -1.0f, 1.0f);
    }

    // Animación acabada o el ticker sigue funcionando
    bool ListoTickerAnimacion()
    {
        if (m_iTickFramesAni != 0)
            return false;

        return true;
    }


    void SetTickerEsperaInversionMov(uint tiempo)
    {
        m_iTickerInvierteMov = (int)tiempo;
    }

    bool ListoTickerEsperaInversionMov()
    {
        if (m_iTickerInvierteMov != 0)
            return false;

        return true;
    }

    void CambiaAEstado(int estado)
    {
        m_uEstadoOld = m_uEstado;
        m_uEstado = (uint)estado;

        // The bird is never drawn while in E_PARADO.
        m_pBicho.SetPintable(m_uEstado != E_PARADO);
    }

    bool VamosPorCaminoMasCorto()
    {
        bool retVal = false;
        int indice;
        int contador;
        bool menorCamino;

        indice = m_TRutaPajaro[m_uRutaActual].Indice;
        contador = 0;

        // Counts the forward steps from the current index to index 0, wrapping at Cantidad. With
        // Cantidad 10 and Indice 7, the counter ends at 3. If Indice is already 0 the loop never
        // runs and the counter stays 0.
        while (indice != 0)
        {
            if ((++indice) == m_TRutaPajaro[m_uRutaActual].Cantidad) indice = 0;

            contador++;
        }

        // The shorter way home is taken to be forward when the forward count is under half the
        // route. Integer division means Cantidad 10 gives a threshold of 5, and Cantidad 7 gives
        // 3.
        menorCamino = (contador < (m_TRutaPajaro[m_uRutaActual].Cantidad / 2)) ? true : false;

        // Returns true when the current travel direction already matches the shorter way: forward
        // with a short count, or reverse with a long one.
        if (m_TRutaPajaro[m_uRutaActual].bGiroDirecto && menorCamino ||
            !m_TRutaPajaro[m_uRutaActual].bGiroDirecto && !menorCamino)
        {
            retVal = true;
        }

        return retVal;
    }

    void TerminadoElCambioDeRuta()
    {
        if (m_bEstoyCambiandoDeRuta)
            m_bEstoyCambiandoDeRuta = false;
    }

    void IniciarElCambioDeRuta()
    {
        m_bDebesCambiarDeRuta = false;
        m_bEstoyCambiandoDeRuta = true;
    }

    float FactorVelocidadPanico()
    {
        float retVal = 1.0f;

        if (EnCambioDeRuta())
            retVal = COEF_PANICO;

        return retVal;
    }

    bool EnCambioDeRuta()
    {
        if (m_bDebesCambiarDeRuta || m_bEstoyCambiandoDeRuta)
            return true;

        return false;
    }

    void InvierteMovimientoPajaroEnRuta()
    {
        // Invertir la ruta del pajarito
        InvierteIndicesDeEscalas(m_uRutaActual);
        SiguienteEscala(m_uRutaActual, m_EscalaDestino);

        // Guarda el angulo al que mira
        AjustaAnguloVueloPajaro();

        // Aumentar la velocidad con factores de panico	[21/12/2004]
        CalculaVelocidadAvance(m_EscalaActual.DescPosicion.Posicion, m_EscalaDestino.DescPosicion.Posicion,
        FactorVelocidadPanico() * m_fVelocidadPajaroHuyendo);
    }

    #endregion Helpers
    
    #region TEscalasPajaro

    private class TEscalasPajaro : ISavRWSerialise
    {
        public TDescriptorPosicion DescPosicion = new TDescriptorPosicion();						// Posicion x,y,z,angulo,Sector
        public int Espera;				// Espera en la escala y después su siguiente
        public uint uFliEvento;				// En caso de la escala tener un evento que lanzar.

        public int Serialise(ISavRW _pRW)
        {
            DescPosicion.Serialise(_pRW);
            Espera = _pRW.savType(Espera);
            uFliEvento = _pRW.savType(uFliEvento);

            return 0;
        }

        public void CopyFrom(TEscalasPajaro aSrc)
        {
            DescPosicion.CopyFrom(aSrc.DescPosicion);
            Espera = aSrc.Espera;
            uFliEvento = aSrc.uFliEvento;
        }
    };

    #endregion TEscalasPajaro

    #region TRutaPajaro

    private class TRutaPajaro : ISavRWSerialise
    {
        // Las variables dinámicas
        public int Cantidad;
        public int Indice;				// Donde estás ahora mismo en las escalas						
        public int IndiceAnterior;			// Guarda el último indice de escala visitado para comprobar si lanzar sonido o no
        public int IndiceProximo;			// Guarda el próximo indice para hacer cálulos más rápidamente
        public bool bGiroDirecto;			// Es un giro derecho o izquierdo, y la última ruta no tiene por qué ser tan heroica
        // Typedef´s
        public TEscalasPajaro[] DatosEscalasRuta;			// Un guacho memoryleaking para cada escala, bastantes pelo sólo en las rutas del pajarito

        public int Serialise(ISavRW _pRW)
        {
            Cantidad = _pRW.savType(Cantidad);
            Indice = _pRW.savType(Indice);
            IndiceAnterior = _pRW.savType(IndiceAnterior);
            IndiceProximo = _pRW.savType(IndiceProximo);
            bGiroDirecto = _pRW.savType(bGiroDirecto);

            DatosEscalasRuta = _pRW.savSerialiseArray(DatosEscalasRuta);

            return 0;
        }
    };

    #endregion TRutaPajaro

    #region TTipoSonidoPajaro

    private class TTipoSonidoPajaro
    {
        public int TipoPajaro;							// El tipo de pajarito
	public float  VolumenSonidoNormal;					// El volumen del am-piador normal y corriente
	public float  VolumenSonidoAsustado;	
	public uint   FLISonidoNormal;						// Del sonido normalito de cada tipo de pajarito
	public uint   FLISonidoAsustado;					// Sonido a reproducir en el momento asustado
	public uint   FLISonidoMuriendo;					// Sonido a reproducir en el momento de muerte
	public int   TickerTiempoPiando;					// Ticker del sonido piar
	public int   TickerTiempoSinPiar;					// Tiempo al relente
	public bool  bPajaroAsustado;						// Asustado
	public bool  bPajaroAsustadoOld;					// Para detectar el primer frame de asustarse

        public int Serialise(ISavRW _pRW)
        {
            TipoPajaro = _pRW.savType(TipoPajaro);
            VolumenSonidoNormal = _pRW.savType(VolumenSonidoNormal);
            VolumenSonidoAsustado = _pRW.savType(VolumenSonidoAsustado);
            FLISonidoNormal = _pRW.savType(FLISonidoNormal);
            FLISonidoAsustado = _pRW.savType(FLISonidoAsustado);
            FLISonidoMuriendo = _pRW.savType(FLISonidoMuriendo);
            TickerTiempoPiando = _pRW.savType(TickerTiempoPiando);
            TickerTiempoSinPiar = _pRW.savType(TickerTiempoSinPiar);
            bPajaroAsustado = _pRW.savType(bPajaroAsustado);
            bPajaroAsustadoOld = _pRW.savType(bPajaroAsustadoOld);

            return 0;
        }
    };

    #endregion TTipoSonidoPajaro
};
