using System;

using UnityEngine;

public class CHabitaculo : ISavRWSerialise
{
    public const uint	FLG_VOID					= 0x00000000;	// No es maintable ni rotable; es estático
    public const uint	FLG_TRANSLADABLE			= 0x00000001;	// El puede transladarse por el mapa (antes se llamaba FLG_MONTABLE)
    public const uint	FLG_ROTABLE					= 0x00000002;	// El puede rotar por el mapa (antes se llamaba FLG_CONDUCIBLE)
    public const uint	FLG_CONDUCIBLE				= 0x00000004;	// Cuando lo marcamos, es que el pasajero 0 (conductor) debe pilotarlo
    public const uint	FLG_TIERRA					= 0x00000010;	// Valido para desplazarse por tierra
    public const uint	FLG_AGUA					= 0x00000020;	// Valido para desplazarse por el agua (si esta en la superficie) y para bucear (si esta bajo el agua)
    public const uint	FLG_COLGADO					= 0x00000040;	// Valido para desplazarse colgado de los hilos o andar por encima de los hilos
    public const uint	FLG_PUEDE_DISPARAR			= 0x00000080;	// Valido para disparar. Solo sirve para que el bicho sepa si pasarle el comando de disparo por mensaje
    public const uint	FLG_CONTROL_POR_TECLAS		= 0x00000100;	// Si esta flag esta activo el jugador controla por teclado el habitaculo (ej: En modo huida)

    public enum TType
    {
        CAMION = 0 ,				//	Lo pilota el primero. Todos los demás como pasajeros.
        ZODIAC ,					//	"
        PATRULLERA ,				//	"
        BARCAZA ,					//	"
        TANQUE ,					//	"
        TANQUE_ANFIBIO ,			//	"
        WILLIS ,					//	"
        NIDO_AMETRALLADORAS ,		//	El primero esta detras de la ametralladora. Todos los demas de pie.
        CANION_ESTATICO ,			//	Para el cañon estatico y el nido de ametralladoras
        LANCHA_MOTORA ,				//	Lo pilota el primero. Todos los demás como pasajeros.
        AVIONETA ,					//	Lo pilota el primero. Practicamente igual a los vehículos de agua.
        ASCENSOR ,					//	Las plazas 0, 1, etc. ocupan los accesos 0, 1, etc.
        SILLA ,
        SILLA_ALIADA ,
        MESA ,
        CAMA ,
        CARCELBAMBU ,
        GLOBO ,
        ELEFANTE ,					// Permite cabalgar en elefantes
        CABALLO ,					// Permite cabalgar en caballos
        // Kinds the console tables name and no data type (CacheStrings) gives yet.
        ESCUPIDOR ,
        ASIENTO ,
        COCHE1 ,
        COCHE2 ,
        COCHE3 ,

        NUM_TIPOS
    };

    /// <summary>
    /// Indexed by (int)TType, so the rows must stay in enum order. uFlagConducible is the bit a
    /// bicho's "puede conducir" flags must hold to drive this type; for example a TANQUE needs
    /// 0x00000002, which TANQUE_ANFIBIO shares.
    /// </summary>
    private static TParejaTipoFlags[] s_paTipos = new TParejaTipoFlags[]	{
    new TParejaTipoFlags() { tipo = TType.CAMION ,				flags = FLG_TRANSLADABLE	|	FLG_ROTABLE	|	FLG_CONDUCIBLE	|	FLG_TIERRA	|	FLG_CONTROL_POR_TECLAS							,	uFlagConducible = 0x00000008 } ,
    new TParejaTipoFlags() { tipo = TType.ZODIAC ,				flags = FLG_TRANSLADABLE	|	FLG_ROTABLE	|	FLG_CONDUCIBLE	|	FLG_AGUA	|	FLG_CONTROL_POR_TECLAS							,	uFlagConducible = 0x00000004 } ,
    new TParejaTipoFlags() { tipo = TType.PATRULLERA ,			flags = FLG_TRANSLADABLE	|	FLG_ROTABLE	|	FLG_CONDUCIBLE	|	FLG_AGUA	|	FLG_PUEDE_DISPARAR	|	FLG_CONTROL_POR_TECLAS	,	uFlagConducible = 0x00000040 } ,
    new TParejaTipoFlags() { tipo = TType.BARCAZA ,				flags = FLG_TRANSLADABLE	|	FLG_ROTABLE	|	FLG_CONDUCIBLE	|	FLG_AGUA	|	FLG_PUEDE_DISPARAR	|	FLG_CONTROL_POR_TECLAS	,	uFlagConducible = 0x00004000 } ,
    new TParejaTipoFlags() { tipo = TType.TANQUE ,				flags = FLG_TRANSLADABLE	|	FLG_ROTABLE	|	FLG_CONDUCIBLE	|	FLG_TIERRA	|	FLG_PUEDE_DISPARAR	|	FLG_CONTROL_POR_TECLAS	,	uFlagConducible = 0x00000002 } ,
    new TParejaTipoFlags() { tipo = TType.TANQUE_ANFIBIO ,		flags = FLG_TRANSLADABLE	|	FLG_ROTABLE	|	FLG_CONDUCIBLE	|	FLG_TIERRA	|	FLG_CONTROL_POR_TECLAS							,	uFlagConducible = 0x00000002 } ,
    new TParejaTipoFlags() { tipo = TType.WILLIS ,				flags = FLG_TRANSLADABLE	|	FLG_ROTABLE	|	FLG_CONDUCIBLE	|	FLG_TIERRA	|	FLG_CONTROL_POR_TECLAS							,	uFlagConducible = 0x00000001 } ,
    new TParejaTipoFlags() { tipo = TType.NIDO_AMETRALLADORAS ,	flags = FLG_ROTABLE			|	FLG_CONDUCIBLE	|	FLG_TIERRA	|	FLG_PUEDE_DISPARAR									,	uFlagConducible = 0x00000100 } ,
    new TParejaTipoFlags() { tipo = TType.CANION_ESTATICO ,		flags = FLG_ROTABLE			|	FLG_CONDUCIBLE	|	FLG_TIERRA	|	FLG_PUEDE_DISPARAR									,	uFlagConducible = 0x00000010 } ,
    new TParejaTipoFlags() { tipo = TType.LANCHA_MOTORA ,		flags = FLG_TRANSLADABLE	|	FLG_ROTABLE	|	FLG_CONDUCIBLE	|	FLG_AGUA	|	FLG_CONTROL_POR_TECLAS							,	uFlagConducible = 0x00000080 } ,
    new TParejaTipoFlags() { tipo = TType.AVIONETA ,			flags = FLG_TRANSLADABLE	|	FLG_TIERRA																				,	uFlagConducible = 0x00020000 } ,
    new TParejaTipoFlags() { tipo = TType.ASCENSOR ,			flags = FLG_TRANSLADABLE	|	FLG_CONDUCIBLE	|	FLG_TIERRA	|	FLG_COLGADO	|	FLG_CONTROL_POR_TECLAS							,	uFlagConducible = 0x00000020 } ,
    new TParejaTipoFlags() { tipo = TType.SILLA ,				flags = FLG_TIERRA																										,	uFlagConducible = 0x00000200 } ,
    new TParejaTipoFlags() { tipo = TType.SILLA_ALIADA ,		flags = FLG_TIERRA																										,	uFlagConducible = 0x00000400 } ,
    new TParejaTipoFlags() { tipo = TType.MESA ,				flags = FLG_TIERRA																										,	uFlagConducible = 0x00000800 } ,
    new TParejaTipoFlags() { tipo = TType.CAMA ,				flags = FLG_TIERRA																										,	uFlagConducible = 0x00001000 } ,
    new TParejaTipoFlags() { tipo = TType.CARCELBAMBU ,			flags = FLG_COLGADO																										,	uFlagConducible = 0x00000000 } ,
    new TParejaTipoFlags() { tipo = TType.GLOBO ,				flags = FLG_TRANSLADABLE	|	FLG_CONDUCIBLE	|	FLG_TIERRA	|	FLG_COLGADO											,	uFlagConducible = 0x00002000 } ,
    new TParejaTipoFlags() { tipo = TType.ELEFANTE ,			flags = FLG_TRANSLADABLE	|	FLG_ROTABLE	|	FLG_CONDUCIBLE	|	FLG_TIERRA	|	FLG_CONTROL_POR_TECLAS							,	uFlagConducible = 0x00008000 } ,
    new TParejaTipoFlags() { tipo = TType.CABALLO ,				flags = FLG_TRANSLADABLE	|	FLG_ROTABLE	|	FLG_CONDUCIBLE	|	FLG_TIERRA	|	FLG_CONTROL_POR_TECLAS							,	uFlagConducible = 0x00010000 }
    };


//	Datos que describen el tipo y flags
    private bool		m_bOk;
    private CBicho		m_pOwner;
    private TType		m_nTipoDeHabitaculo;
    private uint		m_nFlags;
    private bool		m_bEspiaDescubierto;		//	Marca si algun espia embarcado ha visto algo 'sospechoso' (pisotear tropas o atropellar a gente) para evitar que los alemanes entren en el vehículo (pero sin hacerlos visibles, para que no cambie los bandos).

//	Variables para crear la distribucion de los pasajeros en la lista de pasajeros
    private uint		m_nNumAsientos;				// Num. de pasajeros maximo que se pueden montar SIMULTANEAMENTE
    private TAsientoHabitaculo[]	m_paListaAsientos;			// Descriptor del sistema de plazas finitas/numeradas, que esta en entradas del PSB

//	Datos de Datos relativos a las animacion de salida y entrada de los pasajeros del vehiculo
    private int		m_iConducirHaciaDelante;	//	Animacion que se usa para hacer empujar el habitaculo
    private int		m_iConducirHaciaAtras;		//	Animacion que se usa para hacer tirar el habitaculo
    private int		m_iConducirHaciaDelanteEnAgua;	//	Animacion que se usa para conducir el habitaculo en el agua
    private int		m_iConducirHaciaAtrasEnAgua;	//	Animacion que se usa para conducir el habitaculo en el agua marchando hacia atrás

// Datos del PSb de los que solo usa el habitáculo
    private TVector3	m_vec3PosDefectoEntrada;	//	Para entradas especiales (fuera de los asientos), la posicion es la de estas variables y notiene animación de sincronización
    private TVector3	m_vec3PosDefectoSalida;		//	Para salidas especiales (fuera de los asientos), la posicion es la de estas variables y notiene animación de sincronización
    private TAngulo		m_AngAnguloDefectoEntrada;	//	Para entradas especiales (fuera de los asientos), la orientación es la de estas variables y notiene animación de sincronización  (en relacion a la orientacion propia del habitáculo )
    private TAngulo		m_AngAnguloDefectoSalida;	//	Para salidas especiales (fuera de los asientos), la orientación es la de estas variables y notiene animación de sincronización   (en relacion a la orientacion propia del habitáculo )
    //	Flags especiales (están en la subentrada FLAGS del PSB) (algunos solo tienen sentido en el singleplayer)
    private bool		m_bObviaBandos;
    private bool		m_bUsaSalidaDefecto;		//	Usa la posibilidad de salida manual (con position and angle) y no usa la salida del asiento si salen fuera del habitáculo en vez de sentándose
    private bool		m_bUsaEntradaDefecto;		//	Usa la posibilidad de entrada manual (con position and angle) y no usa la posición en el asiento para entrar
    private bool		m_bUsaSalidaPuntoManejo;
    private bool		m_bUsaSalidaPuntoFueraHab;
    private bool		m_bSiempreContiene;			//	Es la posicion por defecto de este flag y no se lee del PSB. Indica a MANINCLU que el habitáculo contiene a los bichos que están dentro, aunque estos estén seleccionados.
    private bool		m_bEnganchaAvance;			//	Marca el habitaculo para hacer que al entrar los bichos se marquen todos para que el animador de cada uno de ellos enganche su avance a la animación de avance del habitáculo.
    private bool		m_bMontableAunHabiendoAlemanes;

    private bool		m_bMantenFlagHabAliadoDestruido;
    private bool		m_bPuedeEstarSeparadoDelSuelo;

//	Datos para gestion del habitaculo
    private uint		m_uUltimoBando;
    private bool		m_bActivo;
    private bool		m_bEntradaPermitida;		//	Usado para impedir o permitir que los demas les den comandos para que se suban a este habitaculo.
    private CLinkedListIterator<TPasajero>	m_TPasajero_Iter	=	new CLinkedListIterator<TPasajero>();
    private uint		m_uIdOperacionIOPasajeros;	//	Se incrementa en entradas válidas y salidas válidas para permitir optimizar el mensaje MANSAVEE
    private bool		m_bPermiteAliados;
    private bool		m_bPermiteAlemanes;
    private bool		m_bMantenerFlagHabAliado;	//	Para maquinas de guerra que son habitáculo.
    private CRandom		m_Random	=	new CRandom();

// SALVA para acelarara habitáculo
    private TVector3	m_v3UltimaPos;				//	Last position of the vehicle (to simplify the check)
    private TAngulo		m_aUltimoAngulo;			//	Last angle of the vehicle (to simplify the check)

// Optimización de rendimiento para eso de despactivar CONDBICHO cuando un vehículo anda por el aire (como en los vuelos de capitán planeta):
    private uint			m_uFlagsFCONDBicho;			//	Guarda el valor del fcondicho del propietario cuando le quitamos flags de ser conducible
    private bool			m_bFlagsGuardados;

// Datos de los pasajeros
    private	CLinkedList<TPasajero>	m_ListaPasajeros	=	new CLinkedList<TPasajero>();
    private CLinkedListIterator<TPasajero>	m_Iterator	=	new CLinkedListIterator<TPasajero>();

// Datos para animar entradas y responder a mas de un bicho a la vez solicitando entrar
    private CLinkedList<TReserva> m_ListaReservas = new CLinkedList<TReserva>();
    private CLinkedListIterator<TReserva> m_TReserva_Iter = new CLinkedListIterator<TReserva>();

    /// <summary>
    /// Reserva de plaza de un personaje durante un intervalo de tiempo hasta que puedan usarla
    /// </summary>
    public class TReserva : ISavRWSerialise
    {
        public int Serialise(ISavRW _pRW)
        {
            pBicho = _pRW.savPtr(pBicho);
            uAsiento = _pRW.savType(uAsiento);
            bAnim = _pRW.savType(bAnim);
            return 0;
        }
        public CBicho pBicho;
        public uint uAsiento;
        public bool bAnim;
    };

    public CHabitaculo()
    {
        m_bOk = false;
    }
    public void Dispose()
    {
        End();
    }
    /// <summary>
    /// Inicializa el habitáculo a partir de su bicho propietario y de su MSB
    /// </summary>
    public int Init(CBicho pBicho, CMsb pMsb)
    {
        // End and BorraVars run first so Init can be called again on a used object.
        End();
        BorraVars();
        if (m_ListaPasajeros == null)
        {
            m_ListaPasajeros = new CLinkedList<TPasajero>();
        }
        if (m_ListaReservas == null)
        {
            m_ListaReservas = new CLinkedList<TReserva>();
        }

        int iErrorType = 1;
        m_pOwner = pBicho;
        // m_pOwner is dereferenced here before the null check below, so pBicho must not be null.
        m_uUltimoBando = m_pOwner.GetTipoBando();
        if (pBicho != null)
        {
            m_Random.Init(pBicho.GetToken());
        }

        if (m_ListaPasajeros.Init() == 0)
        {
// Inicializamos todas las variables de datos que no están en entradas flags o texto
            Init_Varios(pMsb);

//	Cosas que se leen de una hoja DATOS del PSB
            var pMsbDatos = pMsb.FindKey("DATOS");
            if (pMsbDatos != null)
            {
                iErrorType = Init_Datos(pMsbDatos);
            }

        }

        // Active and Ok both come from the DATOS read alone; a MSB with no DATOS never becomes
        // active.
        m_bActivo = (iErrorType == Base.RET_OK);
        m_bOk = m_bActivo;

        if (!m_bOk)
        {
            End();
        }
        else
        {
            ActualizaFlags();
        }
        return iErrorType;
    }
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
    public void PostInit()
    {
        GuardaUltimoEstadoMovimiento();
    }
    public uint GetnFlags()
    {
        return (m_nFlags);
    }
    public TType GetTipo()
    {
        return m_nTipoDeHabitaculo;
    }
    public bool EsEstatico()
    {
        return !EsDinamico();
    }
    public bool EsDinamico()
    {
        return (((m_nFlags & FLG_TRANSLADABLE) > 0) || ((m_nFlags & FLG_ROTABLE) > 0));
    }
    public bool EsConducible()
    {
        return ((m_nFlags & FLG_CONDUCIBLE) > 0);
    }
    public bool TieneConductor()
    {
        // Seat 0 is the driver seat; this indexes the array with no check, so it needs a seat list
        // that has been read.
        return (m_paListaAsientos[0].bUsadoPorConductor);
    }
    public bool EsMontableAunHabiendoAlemanes()
    {
        return m_bMontableAunHabiendoAlemanes;
    }
    public TPasajero GetpConductor()
    {
        return TieneConductor() ? m_paListaAsientos[0].pPasajero : null;
    }
    public TPasajero GetpRandPasajeroNoConductor()
    {
        uint iNumPasajeros = GetNumPasajeros();
        TPasajero pRet = null;
        if (iNumPasajeros > 0)
        {
            if (iNumPasajeros > 1 || !TieneConductor())
            {
                uint nPaso;
                if (TieneConductor())
                {
                    // With a driver, the pick starts at the 2nd used seat. This assumes the driver
                    // sits in the first used seat, seat 0, so the driver is skipped.
                    nPaso = (iNumPasajeros > 2 ? m_Random.GetRandUnsigned(iNumPasajeros, 2) : 2);
                }
                else
                {
                    // nPaso is a 1-based ordinal among used seats, not a seat index; for example
                    // nPaso 2 with seats 0 and 3 used returns seat 3.
                    nPaso = (iNumPasajeros > 1 ? m_Random.GetRandUnsigned(iNumPasajeros, 1) : 1);
                }
                uint iPaso = 1;
                // Walks seats, not the passenger list, so the ordinal follows seat order.
                for (uint av = 0; pRet == null && av < m_nNumAsientos; av++)
                {
                    if (m_paListaAsientos[av].bUsado)
                    {
                        if (iPaso == nPaso)
                        {
                            pRet = m_paListaAsientos[av].pPasajero;
                        }
                        iPaso++;
                    }
                }
            }
        }
        return pRet;
    }
    public TPasajero GetpRandPasajero()
    {
        uint iNumPasajeros = GetNumPasajeros();
        TPasajero pRet = null;
        if (iNumPasajeros > 0)
        {
            uint nPaso = (iNumPasajeros > 1 ? m_Random.GetRandUnsigned(iNumPasajeros, 1) : 1);
            uint iPaso = 1;
            for (uint av = 0; pRet == null && av < m_nNumAsientos; av++)
            {
                if (m_paListaAsientos[av].bUsado)
                {
                    if (iPaso == nPaso)
                    {
                        pRet = m_paListaAsientos[av].pPasajero;
                    }
                    iPaso++;
                }
            }
        }
        return pRet;
    }
    public TPasajero GetpPasajeroMasSanoNoConductor()
    {
        uint iNumPasajeros = GetNumPasajeros();
        TPasajero pRet = null;
        int nAux = -1;
        int nVida = -1;
        if (iNumPasajeros > 0)
        {
            if (iNumPasajeros > 1 || !TieneConductor())
            {
                for (uint i = 0; i < m_nNumAsientos; i++)
                {
                    if (m_paListaAsientos[i].bUsado && !m_paListaAsientos[i].bUsadoPorConductor && m_paListaAsientos[i].pPasajero != null && m_paListaAsientos[i].pPasajero.pBicho != null)
                    {
                        // Strict > keeps the first seat on equal health; nVida starting at -1 lets
                        // a 0-health passenger still be picked.
                        if (m_paListaAsientos[i].pPasajero.pBicho.GetVidaActual() > nVida)
                        {
                            nVida = m_paListaAsientos[i].pPasajero.pBicho.GetVidaActual();
                            nAux = (int)i;
                        }
                    }
                }
                if (nAux >= 0)
                {
                    pRet = m_paListaAsientos[nAux].pPasajero;
                }
            }
        }
        return pRet;
    }
    public uint GetMaxPasajeros()
    {
        return m_nNumAsientos;
    }
    public uint GetNumPasajeros()
	{
        return m_ListaPasajeros.Cuenta();
	}
    public TPasajero GetPasajero( CBicho pBicho )
    {
        TPasajero pPasChofer = null;
        bool bEncontrado = false;
        if (IsOk() && pBicho != null)
        {
            m_TPasajero_Iter.Set(m_ListaPasajeros, true);
            while (!m_TPasajero_Iter.IsAtEnd && !bEncontrado)
            {
                pPasChofer = (TPasajero)m_TPasajero_Iter;
                bEncontrado = (pPasChofer.pBicho == pBicho);
                m_TPasajero_Iter++;
            }
            m_TPasajero_Iter.End();
        }

        return (!bEncontrado) ? null : pPasChofer;
    }
    public CLinkedList<TPasajero> GetListaPasajeros()
    {
        return m_ListaPasajeros;
    }
    public uint CalcNumAlemanes()
    {
        uint iNumAl = 0;

        if (IsOk())
        {
            m_TPasajero_Iter.Set(m_ListaPasajeros, true);
            while (!m_TPasajero_Iter.IsAtEnd)
            {
                if (((TPasajero)m_TPasajero_Iter).pBicho.GetTipoBandoInicial() == TipoBando.TBA_ALEMAN)
                {
                    iNumAl++;
                }
                m_TPasajero_Iter++;
            }
            m_TPasajero_Iter.End();
        }
        return (iNumAl);
    }
    public uint CalcNumAliados()
    {
        uint iNumAl = 0;

        if (IsOk())
        {
            m_TPasajero_Iter.Set(m_ListaPasajeros, true);
            while (!m_TPasajero_Iter.IsAtEnd)
            {
                if (((TPasajero)m_TPasajero_Iter).pBicho.GetTipoBandoInicial() == TipoBando.TBA_ALIADO)
                {
                    iNumAl++;
                }
                m_TPasajero_Iter++;
            }
            m_TPasajero_Iter.End();
        }
        return (iNumAl);
    }
    public uint CalcNumAliadosVivosVistosComoAliados()
    {
        uint iNumAl = 0;

        if (IsOk())
        {
            m_TPasajero_Iter.Set(m_ListaPasajeros, true);
            while (!m_TPasajero_Iter.IsAtEnd)
            {
                if (((TPasajero)m_TPasajero_Iter).pBicho.GetFlagsVisibilidad().IsSet( (int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO ))
                {
                    iNumAl++;
                }
                m_TPasajero_Iter++;
            }
            m_TPasajero_Iter.End();
        }
        return (iNumAl);
    }
    public uint CalcNumAliadosVivos()
    {
        TPasajero pPasajero;
        uint iNumAl = 0;

        if (IsOk())
        {
            m_TPasajero_Iter.Set(m_ListaPasajeros, true);
            while (!m_TPasajero_Iter.IsAtEnd)
            {
                pPasajero = (TPasajero)m_TPasajero_Iter;
                if (pPasajero.pBicho.GetTipoBandoInicial() == TipoBando.TBA_ALIADO && !pPasajero.pBicho.EstaMuertoOMuriendo())
                {
                    iNumAl++;
                }
                m_TPasajero_Iter++;
            }
            m_TPasajero_Iter.End();
        }
        return (iNumAl);
    }
    public bool PuedeConducirme(CBicho pBicho)
    {
        bool bRet = false;

        if (IsOk() && pBicho != null && EsConducible())
        {
            bRet = pBicho.GetFlagsPuedeConducir().IsSet(s_paTipos[(int)m_nTipoDeHabitaculo].uFlagConducible);
        }
        return bRet;
    }
    public bool PuedeMontar(CBicho pBicho)
    {
        bool bRet = false;

        if (IsOk() && pBicho != null)
        {
            // Comprueba si el bicho es conductor
            bRet = EsConducible() && pBicho.GetFlagsPuedeConducir().IsSet(s_paTipos[(int)m_nTipoDeHabitaculo].uFlagConducible);
            if(!bRet)
            {
                // Comprueba si permite bandos aliados y alemanes
                if (pBicho.GetTipoBandoInicial() == TipoBando.TBA_ALIADO)
                {
                    // 0x80000000 and 0x40000000 are the side bits: the owner must advertise the
                    // bit (set by GestionFlagsConduccion) and the bicho must carry the same one. A
                    // bicho of any other side may always board.
                    bRet = m_pOwner.GetFlagsConducible().IsSet(0x80000000) && pBicho.GetFlagsPuedeConducir().IsSet(0x80000000);
                }
                else if (pBicho.GetTipoBandoInicial() == TipoBando.TBA_ALEMAN)
                {
                    bRet = m_pOwner.GetFlagsConducible().IsSet(0x40000000) && pBicho.GetFlagsPuedeConducir().IsSet(0x40000000);
                }
                else
                {
                    bRet = true;
                }
            }
        }

        return bRet;
    }
    /// <summary>
    /// Usado para impedir o permitir que los demas les den comandos para que se suban a este habitaculo.
    /// </summary>
    public void SetFlagEntradaPermitida(bool bFlag)
    {
        m_bEntradaPermitida = bFlag ;
    }
    public bool EsEntradaPermitida()
    {
        return (m_bEntradaPermitida);
    }
    public uint GetIdOperacionIOPasajeros()
    {
        return m_uIdOperacionIOPasajeros;
    }
    public void Run()
    {
        // Optimización de rendimiento para eso de despactivar CONDBICHO cuando un vehículo anda por el aire (como en los vuelos de capitán planeta):
        if( !SeHaMovido() )
		{
			bool bDespegadoDelSuelo = DespegadoDelSuelo();
		
			// Restore only when stopped and either allowed off the ground or back within reach of
			// it; otherwise park the flags while the vehicle is stopped in the air.
			if( m_bFlagsGuardados && (m_bPuedeEstarSeparadoDelSuelo || !bDespegadoDelSuelo) )
			{
				// Hay que volver a activar
			    m_pOwner.GetFlagsConducible().Set((m_uFlagsFCONDBicho));
				m_uFlagsFCONDBicho = 0;
				m_bFlagsGuardados = false;
			}
			else if( !m_bFlagsGuardados && (!m_bPuedeEstarSeparadoDelSuelo && bDespegadoDelSuelo) )
			{
				// Hay que desactivar (y guardar para reactivar más adelante)
				m_uFlagsFCONDBicho = m_pOwner.GetFlagsConducible().GetVal();
			    m_pOwner.GetFlagsConducible().ClearAll();
				m_bFlagsGuardados = true;
			}
		}
		else 
		{
			// Any movement parks the flags (once, guarded by m_bFlagsGuardados) and records the
			// new pose, so the next call only compares against the last pose.
			if( !m_bFlagsGuardados )
			{
				m_uFlagsFCONDBicho = m_pOwner.GetFlagsConducible().GetVal();
				m_pOwner.GetFlagsConducible().ClearAll();
				m_bFlagsGuardados = true;
			}
            
			// Guardamos el último estado válido
			GuardaUltimoEstadoMovimiento();
		}
        
		GestionFlagsVisibilidad();

        if (m_bActivo)
        {
            m_pOwner.SetTipoBando(CalcTipoBando());
        }

        // The destroyed flag is dropped once nobody targets the owner.
        if( !m_pOwner.GetEncuesta().CompruebaEresTargetDeAlguien() && m_bMantenFlagHabAliadoDestruido )
		{
			m_bMantenFlagHabAliadoDestruido = false;
		    m_pOwner.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_DESTRUIDO);
		}
    }
    /// <summary>
    /// Si el vehículo atropella a un alemán, los espías que van dentro quedan descubiertos
    /// </summary>
    public void TuVehiculoHaAtropelladoAUnPeaton( CBicho pBichoAtropellado )
	{
        bool bCambiaFlags = false;
		if( pBichoAtropellado != null && pBichoAtropellado.GetTipoBando() == TipoBando.TBA_ALEMAN )
		{
		    m_TPasajero_Iter.Set(m_ListaPasajeros, true);
			while( !m_TPasajero_Iter.IsAtEnd )
			{
                TPasajero pPasajeroActual = (TPasajero)m_TPasajero_Iter;
                pPasajeroActual.pBicho.GetFlagsVisibilidad();
				// Spies and passengers hidden from allies are found out when a German is run over.
				if( (pPasajeroActual.pBicho.GetFlags().IsSet(CBicho.TFlags.FL_DISFRAZADO_PARA_VISTA) || !pPasajeroActual.pBicho.GetFlagsVisibilidad().IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO))  )
				{
					pPasajeroActual.pBicho.RecibeMensaje( TMensaje.MSG_HAS_SIDO_DESCUBIERTO_ESPIA , null );
					m_bEspiaDescubierto = true;
					bCambiaFlags = true;
				}
				m_TPasajero_Iter++;
			}
            m_TPasajero_Iter.End();
            if (bCambiaFlags)
            {
                ActualizaFlags();
            }
        }	
    }
    /// <summary>
    /// Al leer tenemos que restablecer las plazas pasadas como punteros con el indice, para cada 
    /// pasajeros, restablecer su asiento con el vector de asientos.
    /// </summary>
    public int MiSav(ISavRW _pRW)
    {
        //  Al leer tenemos que restablecer las plazas pasadas como punteros con el indice
        if (IsOk() && _pRW.IsReading())
        {
            m_TPasajero_Iter.Set(m_ListaPasajeros, true);
            while (!m_TPasajero_Iter.IsAtEnd)
            {
                TPasajero pPas = (TPasajero)m_TPasajero_Iter;
                if (pPas.bTieneAsiento)
                {
                    // On load, seat references are rebuilt from nIndice because the seat array was
                    // loaded on its own and the passenger's link would not point into it.
                    pPas.pAsiento = m_paListaAsientos[pPas.nIndice];
                    pPas.pAsiento.pPasajero = pPas;
                }
                else
                {
                    pPas.pAsiento = null;
                }

                m_TPasajero_Iter++;
            }
            m_TPasajero_Iter.End();
        }
        return 0;
    }
    public int Serialise(ISavRW _pRW )
    {
        if (_pRW.IsReading())
        {
            // Reading starts from the defaults, so fields written only when m_bOk is true keep
            // their default values when it was saved as false.
            BorraVars();
        }

        // Reads and writes share this order; any field added must go in the same place for both,
        // or older saves will read shifted.
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            // Cada habitaculo debe conocer a su bicho
            m_pOwner = _pRW.savPtr(m_pOwner);

            // Salvamos el random
            m_Random.Serialise(_pRW);

            // The type is stored as a byte; this works only while TType stays within 256 values.
            m_nTipoDeHabitaculo = (TType)_pRW.savType((byte)m_nTipoDeHabitaculo);
            m_nFlags = _pRW.savType(m_nFlags);
            m_bEspiaDescubierto = _pRW.savType(m_bEspiaDescubierto);
            m_nNumAsientos = _pRW.savType(m_nNumAsientos);
			m_paListaAsientos = _pRW.savSerialiseArray( m_paListaAsientos );
            // Lista de pasajeros
            _pRW.SavSerialiseList(m_ListaPasajeros);
            // Animacion de carga y descarga
            m_iConducirHaciaDelante = _pRW.savType(m_iConducirHaciaDelante);
            m_iConducirHaciaAtras = _pRW.savType(m_iConducirHaciaAtras);
            m_iConducirHaciaDelanteEnAgua = _pRW.savType(m_iConducirHaciaDelanteEnAgua);
            m_iConducirHaciaAtrasEnAgua = _pRW.savType(m_iConducirHaciaAtrasEnAgua);
            // Posiciones y angulos por defecto en los puntos de entrada o salida
            m_vec3PosDefectoEntrada = _pRW.savType(m_vec3PosDefectoEntrada);
            m_vec3PosDefectoSalida = _pRW.savType(m_vec3PosDefectoSalida);
            m_AngAnguloDefectoEntrada = _pRW.savType(m_AngAnguloDefectoEntrada);
            m_AngAnguloDefectoSalida = _pRW.savType(m_AngAnguloDefectoSalida);
            // Flags
            m_bMontableAunHabiendoAlemanes = _pRW.savType(m_bMontableAunHabiendoAlemanes);
            m_bPuedeEstarSeparadoDelSuelo = _pRW.savType(m_bPuedeEstarSeparadoDelSuelo);
            m_bUsaSalidaDefecto = _pRW.savType(m_bUsaSalidaDefecto);
            m_bUsaEntradaDefecto = _pRW.savType(m_bUsaEntradaDefecto);
            m_bUsaSalidaPuntoManejo = _pRW.savType(m_bUsaSalidaPuntoManejo);
            m_bUsaSalidaPuntoFueraHab = _pRW.savType(m_bUsaSalidaPuntoFueraHab);
            m_bObviaBandos = _pRW.savType(m_bObviaBandos);
            m_bSiempreContiene = _pRW.savType(m_bSiempreContiene);
            m_bEnganchaAvance = _pRW.savType(m_bEnganchaAvance);
            // Bandos y visibilidad
            m_uUltimoBando = _pRW.savType(m_uUltimoBando);
            m_bMantenFlagHabAliadoDestruido = _pRW.savType(m_bMantenFlagHabAliadoDestruido);
            // Estado del habitáculo
            m_bActivo = _pRW.savType(m_bActivo);
            // Peticiones de pasajeros
            _pRW.SavSerialiseList(m_ListaReservas);
            m_bEntradaPermitida = _pRW.savType(m_bEntradaPermitida);
            m_uIdOperacionIOPasajeros = _pRW.savType(m_uIdOperacionIOPasajeros);
            // Datos adicionales que tienen sentido más como flags que como un objeto
            m_bPermiteAliados = _pRW.savType(m_bPermiteAliados);
            m_bPermiteAlemanes = _pRW.savType(m_bPermiteAlemanes);
            // Datos para habitaculo particular de elsa
            m_bMantenerFlagHabAliado = _pRW.savType(m_bMantenerFlagHabAliado);
            // SALVA para acelarara habitáculo
            m_v3UltimaPos = _pRW.savType(m_v3UltimaPos);
            m_aUltimoAngulo = _pRW.savType(m_aUltimoAngulo);
            // Optimización
            m_uFlagsFCONDBicho = _pRW.savType(m_uFlagsFCONDBicho);
            m_bFlagsGuardados = _pRW.savType(m_bFlagsGuardados);

            // Must run after the seats and passengers are read, because it links one to the other.
            MiSav(_pRW);
        }
        return 0;
    }
    private void BorraVars()
    {
        m_pOwner = null;
        m_nFlags = 0;
        m_bEspiaDescubierto = false;
        m_nNumAsientos = 0;
        m_paListaAsientos = null;
        // Animacion de carga y descarga a resetear a -1
        m_iConducirHaciaDelante = -1;
        m_iConducirHaciaAtras = -1;
        m_iConducirHaciaDelanteEnAgua = -1;
        m_iConducirHaciaAtrasEnAgua = -1;
        // Posiciones y angulos por defecto en los puntos de entrada o salida
        m_vec3PosDefectoEntrada = TVector3.Zero;
        m_vec3PosDefectoSalida = TVector3.Zero;
        m_AngAnguloDefectoEntrada = TAngulo.c_ZeroAng;
        m_AngAnguloDefectoSalida = TAngulo.c_ZeroAng;
        // Flags
        m_bMontableAunHabiendoAlemanes = false;
        m_bPuedeEstarSeparadoDelSuelo = false;
        m_bUsaSalidaDefecto = false;
        m_bUsaEntradaDefecto = false;
        m_bUsaSalidaPuntoManejo = false;
        m_bUsaSalidaPuntoFueraHab = false;
        m_bObviaBandos = false;
        m_bSiempreContiene = true;
        m_bEnganchaAvance = false;
        // Bandos y visibilidad de los desplazables
        m_uUltimoBando = TipoBando.TBA_NEUTRAL;
        m_bMantenFlagHabAliadoDestruido = false;
        // Habitáculo activo a false
        m_bActivo = false;
        // Tema reservas y peticiones de asiento
        m_bEntradaPermitida = true;
        m_uIdOperacionIOPasajeros = 0;
        // Datos adicionales que tienen sentido más como flags que como un objeto
        m_bPermiteAliados = true;
        m_bPermiteAlemanes = true;
        // Datos para habitaculo particular de elsa
        m_bMantenerFlagHabAliado = false;
        // SALVA para acelarara habitáculo
        m_v3UltimaPos = TVector3.Zero;
        m_aUltimoAngulo = TAngulo.c_ZeroAng;
        // Optimización
        m_uFlagsFCONDBicho = 0;
        m_bFlagsGuardados = false;
    }
    private void LiberaVars()
    {
        // Nulls the lists; a later Init creates them again and Init_Datos rebuilds the seat
        // array.
        m_paListaAsientos = null;
        //  La lista de pasajeros la eliminamos al terminar
        m_ListaPasajeros = null;
        //  No hay nada más que borrar al terminar aparte de la lista de pasajeros
        m_ListaReservas = null;
    }
    private void Init_Varios(CMsb pMsb)
    {
        ReadType(pMsb);
        ReadFlags(pMsb);
        ReadAnimsDefecto(pMsb);
        ReadPosAngDefecto(pMsb);
        ReadPermisosMonta(pMsb);
    }
    private int Init_Datos(CMsb pMsbDatos)
	{
        uint uNumItems = (uint)pMsbDatos.GetNumIndexed();
        int iErrType = Init_Datos_PlazasFinitas(pMsbDatos, uNumItems);
        return iErrType;
    }
    private int Init_Datos_PlazasFinitas(CMsb pMsbDatos , uint uNumItems)
    {
        // Plazas finitas (si el vehículo es conducible la plaza 0 es la de conductor)
		int iError = 1;
		bool bEncontradoConductor = false;

        // With no DATOS entries iError stays 1, so Init fails and calls End.
        if (pMsbDatos != null && uNumItems != 0)
        {
            m_paListaAsientos = Arrays.NewArray<TAsientoHabitaculo>(uNumItems);
            if (m_paListaAsientos != null)
            {

                iError = Base.RET_OK;
                for (uint i = 0; iError == Base.RET_OK && i < uNumItems; i++)
                {
                    CMsb pMsbAux = pMsbDatos.GetByIndex((int)i);

                    // Secuencias de entrada y salida
                    ReadArraySecuencias(pMsbAux.FindKey("ENTRADA"), m_paListaAsientos[i].arraySecEntrar);
                    ReadArraySecuencias(pMsbAux.FindKey("SALIDA"), m_paListaAsientos[i].arraySecSalir);

                    // Datos sobre el punto de sincronismo
                    pMsbAux.FindKeyedVector3("XYZ_DENTRO", ref m_paListaAsientos[i].vec3PosDentro, TVector3.Zero);
                    float fAnguloDentro = pMsbAux.FindKeyedFloat("ANGULODENTRO", 0);
                    string vcAnimDentro = pMsbAux.FindKeyedStr("ANIM_DENTRO", "");
                    // uint.MaxValue marks "no animation" when the name is empty.
                    m_paListaAsientos[i].uNumSecDentro = (vcAnimDentro.Length == 0) ? uint.MaxValue : CInfoAnim.ENUMSEC_FindByName(vcAnimDentro, false);
                    m_paListaAsientos[i].angAnguloEnHabitaculo.SetGrados(fAnguloDentro);

                    // Datos de offset de zona de selección del sistema torreta
                    pMsbAux.FindKeyedVector3("ZONASELDESPLAZADA", ref m_paListaAsientos[i].v3ZonaSelDesplazada, TVector3.Zero);

                    vcAnimDentro = pMsbAux.FindKeyedStr("ANIM_DENTRO_EN_AGUA", "");
                    m_paListaAsientos[i].uNumSecDentroEnAgua = (vcAnimDentro.Length == 0) ? uint.MaxValue : CInfoAnim.ENUMSEC_FindByName(vcAnimDentro, false);

                    // Resto de flags
                    ReadFlagsAsiento(pMsbAux.FindKey("FLAGS"), m_paListaAsientos[i], ref bEncontradoConductor);

                    // Datos para punto em exterior del habitáculo
                    CMsb pExterior = pMsbAux.FindKey("EXTERIOR");
                    m_paListaAsientos[i].bHayRepresentacionFuera = pExterior != null;
                    if (m_paListaAsientos[i].bHayRepresentacionFuera)
                    {
                        pExterior.FindKeyedVector3("XYZ_FUERA", ref m_paListaAsientos[i].vec3PosFuera, TVector3.Zero);
                        m_paListaAsientos[i].angAnguloFuera.SetGrados(pExterior.FindKeyedFloat("ANGULOFUERA", 0));
                    }

                    // Cual índice soy esta a true, lo hago con el fin de escribir bien los punteros a CPasajero
                    m_paListaAsientos[i].uIndiceAsiento = i;
                }

                // A drivable type is only accepted when some seat has the COND flag; a
                // non-drivable one only needs all seats read. m_nNumAsientos stays 0 otherwise.
                if ((iError == Base.RET_OK && (m_nFlags & FLG_CONDUCIBLE) == 0) || bEncontradoConductor)
                {
                    m_bOk = true;
                    iError = Base.RET_OK;
                    // Aqui esta el numero de plazas maximo en el habitáculo
                    m_nNumAsientos = uNumItems;
                }
            }
        }
        return iError;
    }
    public uint GetNumPasajerosSafe()
    {
        uint uNumPasajeros = 0;
        for (uint i = 0; i < m_nNumAsientos; i++)
        {
            if (m_paListaAsientos[i].bUsado)
            {
                uNumPasajeros++;
            }
        }
        return uNumPasajeros;
    }
#region Strings con nombres de MSBs
    private static int m_CAMION;
    private static int m_ZODIAC;
    private static int m_PATRULLERA;
    private static int m_BARCAZA;
    private static int m_TANQUE;
    private static int m_TANQUE_ANFIBIO;
    private static int m_WILLIS;
    private static int m_NIDO_AMETRALLADORAS;
    private static int m_CANION_ESTATICO;
    private static int m_LANCHA_MOTORA;
    private static int m_AVIONETA;
    private static int m_ASCENSOR;
    private static int m_SILLA;
    private static int m_SILLA_ALIADA;
    private static int m_MESA;
    private static int m_CAMA;
    private static int m_CARCELBAMBU;
    private static int m_GLOBO;
    private static int m_ELEFANTE;
    private static int m_CABALLO;

    private static int m_USA_SALIDA_DEFECTO;
    private static int m_USA_ENTRADA_DEFECTO;
    private static int m_USA_SALIDA_PUNTOMANEJO;
    private static int m_USA_SALIDA_PUNTOFUERAHAB;
    private static int m_OBVIA_BANDOS;
    private static int m_NO_SIEMPRE_CONTIENE;
    private static int m_ENGANCHA_AVANCE;
    private static int m_MONTABLE_AUN_HABIENDO_ALEMANES;
    private static int m_PUEDE_ESTAR_SEPARADO_DEL_SUELO;  

    public static void CacheStrings()
    {
        // TIPOS
        m_CAMION = Globals.StringHash("CAMION");
        m_ZODIAC = Globals.StringHash("ZODIAC");
        m_PATRULLERA = Globals.StringHash("PATRULLERA");
        m_BARCAZA = Globals.StringHash("BARCAZA");
        m_TANQUE = Globals.StringHash("TANQUE");
        m_TANQUE_ANFIBIO = Globals.StringHash("TANQUE_ANFIBIO");
        m_WILLIS = Globals.StringHash("WILLIS");
        m_NIDO_AMETRALLADORAS = Globals.StringHash("NIDO_AMETRALLADORAS");
        m_CANION_ESTATICO = Globals.StringHash("CANION_ESTATICO");
        m_LANCHA_MOTORA = Globals.StringHash("LANCHA_MOTORA");
        m_AVIONETA = Globals.StringHash("AVIONETA");
        m_ASCENSOR = Globals.StringHash("ASCENSOR");
        m_SILLA = Globals.StringHash("SILLA");
        m_SILLA_ALIADA = Globals.StringHash("SILLA_ALIADA");
        m_MESA = Globals.StringHash("MESA");
        m_CAMA = Globals.StringHash("CAMA");
        m_CARCELBAMBU = Globals.StringHash("CARCELBAMBU"); 
        m_GLOBO = Globals.StringHash("GLOBO");
        m_ELEFANTE = Globals.StringHash("ELEFANTE");
        m_CABALLO = Globals.StringHash("CABALLO");

        // Flags
        m_USA_SALIDA_DEFECTO = Globals.StringHash("USA_SALIDA_DEFECTO");
        m_USA_ENTRADA_DEFECTO = Globals.StringHash("USA_ENTRADA_DEFECTO");
        m_USA_SALIDA_PUNTOMANEJO = Globals.StringHash("USA_SALIDA_PUNTOMANEJO");
        m_USA_SALIDA_PUNTOFUERAHAB = Globals.StringHash("USA_SALIDA_PUNTOFUERAHAB");
        m_OBVIA_BANDOS = Globals.StringHash("OBVIA_BANDOS");
        m_NO_SIEMPRE_CONTIENE = Globals.StringHash("NO_SIEMPRE_CONTIENE");
        m_ENGANCHA_AVANCE = Globals.StringHash("ENGANCHA_AVANCE");
        m_MONTABLE_AUN_HABIENDO_ALEMANES = Globals.StringHash("MONTABLE_AUN_HABIENDO_ALEMANES");
        m_PUEDE_ESTAR_SEPARADO_DEL_SUELO = Globals.StringHash("PUEDE_ESTAR_SEPARADO_DEL_SUELO");
    }

    #endregion

    #region READING MSB
    private void ReadType(CMsb pMsb)
    {
        int iCadena = Globals.StringHash( pMsb.FindKeyedStr("TIPO", "DESCONOCIDO"));
        // This if is not chained to the else-if below, so a CAMION string also runs through the
        // ZODIAC chain; any name not listed leaves the type and flags untouched.
        if (iCadena == m_CAMION)
        {
            SetTipo(TType.CAMION);
        }
        if (iCadena == m_ZODIAC)
        {
            SetTipo(TType.ZODIAC);
        }
        else if (iCadena == m_PATRULLERA)
        {
            SetTipo(TType.PATRULLERA);
        }
        else if (iCadena == m_BARCAZA)
        {
            SetTipo(TType.BARCAZA);
        }
        else if (iCadena == m_TANQUE)
        {
            SetTipo(TType.TANQUE);
        }
        else if (iCadena == m_TANQUE_ANFIBIO)
        {
            SetTipo(TType.TANQUE_ANFIBIO);
        }
        else if (iCadena == m_WILLIS)
        {
            SetTipo(TType.WILLIS);
        }
        else if (iCadena == m_NIDO_AMETRALLADORAS)
        {
            SetTipo(TType.NIDO_AMETRALLADORAS);
        }
        else if (iCadena == m_CANION_ESTATICO)
        {
            SetTipo(TType.CANION_ESTATICO);
        }
        else if (iCadena == m_LANCHA_MOTORA)
        {
            SetTipo(TType.LANCHA_MOTORA);
        }
        else if (iCadena == m_AVIONETA)
        {
            SetTipo(TType.AVIONETA);
        }
        else if (iCadena == m_ASCENSOR)
        {
            SetTipo(TType.ASCENSOR);
        }
        else if (iCadena == m_SILLA)
        {
            SetTipo(TType.SILLA);
        }
        else if (iCadena == m_SILLA_ALIADA)
        {
            SetTipo(TType.SILLA_ALIADA);
        }
        else if (iCadena == m_MESA)
        {
            SetTipo(TType.MESA);
        }
        else if (iCadena == m_CAMA)
        {
            SetTipo(TType.CAMA);
        }
        else if (iCadena == m_CARCELBAMBU)
        {
            SetTipo(TType.CARCELBAMBU);
        }
        else if (iCadena == m_GLOBO)
        {
            SetTipo(TType.GLOBO);
        }
        else if (iCadena == m_ELEFANTE)
        {
            SetTipo(TType.ELEFANTE);
        }
        else if (iCadena == m_CABALLO)
        {
            SetTipo(TType.CABALLO);
        }
    }
    private void ReadPosAngDefecto(CMsb pMsb)
    {
        if (pMsb != null)
        {
            pMsb.FindKeyedVector3("POS_DEFECTO_ENTRADA", ref m_vec3PosDefectoEntrada, TVector3.Zero);
            pMsb.FindKeyedVector3("POS_DEFECTO_SALIDA", ref m_vec3PosDefectoSalida, TVector3.Zero);
            m_AngAnguloDefectoEntrada.SetGrados(pMsb.FindKeyedFloat("ANG_DEFECTO_ENTRADA", 0));
            m_AngAnguloDefectoSalida.SetGrados(pMsb.FindKeyedFloat("ANG_DEFECTO_SALIDA", 0));
        }
    }
    private void ReadPermisosMonta(CMsb pMsb)
    {
        if (pMsb != null)
        {
            m_bPermiteAliados = pMsb.FindKeyedBool("PERMITE_ALIADOS", true);
            m_bPermiteAlemanes = pMsb.FindKeyedBool("PERMITE_ALEMANES", true);
        }
    }
    private void ReadAnimsDefecto(CMsb pMsb)
    {
        if (pMsb != null)
        {
            string vcNombre = pMsb.FindKeyedStr("ANIM_CONDUCIR_HACIA_DELANTE", "");
            m_iConducirHaciaDelante = (vcNombre.Length == 0) ? -1 : (int)CInfoAnim.ENUMSEC_FindByName(vcNombre, false);

            vcNombre = pMsb.FindKeyedStr("ANIM_CONDUCIR_HACIA_ATRAS", "");
            m_iConducirHaciaAtras = (vcNombre.Length == 0) ? -1 : (int)CInfoAnim.ENUMSEC_FindByName(vcNombre, false);

            vcNombre = pMsb.FindKeyedStr("ANIM_CONDUCIR_HACIA_DELANTE_EN_AGUA", "");
            m_iConducirHaciaDelanteEnAgua = (vcNombre.Length == 0) ? -1 : (int)CInfoAnim.ENUMSEC_FindByName(vcNombre, false);

            vcNombre = pMsb.FindKeyedStr("ANIM_CONDUCIR_HACIA_ATRAS_EN_AGUA", "");
            m_iConducirHaciaAtrasEnAgua = (vcNombre.Length == 0) ? -1 : (int)CInfoAnim.ENUMSEC_FindByName(vcNombre, false);
        }
    }
    private void ReadFlags(CMsb pMsb)
    {
        if (pMsb != null)
        {
            //	** La carga de flags
            CMsb pMsbAux = pMsb.FindKey("FLAGS");
            if( pMsbAux != null)
            {
                uint uNum = (uint)pMsbAux.GetNumIndexed();
                for (uint i = 0; i < uNum; i++)
                {
                    string sCadena = pMsbAux.GetByIndex((int)i).GetStr();
                    if (sCadena.Length > 0)
                    {
                        int uToken = Globals.StringHash(sCadena);
                        if (uToken == m_OBVIA_BANDOS)
                        {
                            m_bObviaBandos = true;
                        }
                        else if (uToken == m_USA_SALIDA_DEFECTO)
                        {
                            m_bUsaSalidaDefecto = true;
                        }
                        else if (uToken == m_USA_ENTRADA_DEFECTO)
                        {
                            m_bUsaEntradaDefecto = true;
                        }
                        else if (uToken == m_USA_SALIDA_PUNTOMANEJO)
                        {
                            m_bUsaSalidaPuntoManejo = true;
                        }
                        else if (uToken == m_USA_SALIDA_PUNTOFUERAHAB)
                        {
                            m_bUsaSalidaPuntoFueraHab = true;
                        }
                        else if (uToken == m_NO_SIEMPRE_CONTIENE)
                        {
                            m_bSiempreContiene = false;
                        }
                        else if (uToken == m_ENGANCHA_AVANCE)
                        {
                            m_bEnganchaAvance = true;
                        }
                        else if (uToken == m_MONTABLE_AUN_HABIENDO_ALEMANES)
                        {
                            m_bMontableAunHabiendoAlemanes = true;
                        }
                        else if (uToken == m_PUEDE_ESTAR_SEPARADO_DEL_SUELO)
                        {
                            m_bPuedeEstarSeparadoDelSuelo = true;
                        }
                    }
                }
            }
        }
    }
    void ReadFlagsAsiento(CMsb pMsb, TAsientoHabitaculo pAsiento, ref bool pbEncontradoElConductor)
    {
        if (pMsb != null && pAsiento != null)
        {
            // ** La carga de flags
            uint uNum = (uint)pMsb.GetNumIndexed();
            for (uint i = 0; i < uNum; i++)
            {
                string pcCadena = pMsb.GetByIndex((int)i).GetStr();
                if (pcCadena.Length > 0)
                {
                    if (Base.strcmp(pcCadena , "PINT") == 0)
                    {
			            pAsiento.bPintable = true ;
                    }
                    else if (Base.strcmp(pcCadena, "COND") == 0)
                    {
			            // Es el asiento de conductor
			            pAsiento.bAsientoConductor = true ;
			            pbEncontradoElConductor = true ;
                    }
                }
            }
        }
    }
    private void ReadArraySecuencias(CMsb pMsb , TSec[] paListaSec)
    {
	    uint i, uNum ;
	    CBicho.TEstadoFisico eEstadoFisico = CBicho.TEstadoFisico.FST_NINGUNO;

        if (pMsb != null && paListaSec != null)
        {
            uNum = (uint)pMsb.GetNumIndexed();
            for (i = 0; i < uNum; i++)
            {
                CMsb pSec = pMsb.GetByIndex((int)i);
			
                string pcCadena = pSec.FindKeyedStr("ESTADO_FISICO", "--");
                if (Str2EstadoFisico(pcCadena, out eEstadoFisico))
                {
                    // The physical state value is the array index; a name Str2EstadoFisico does
                    // not know leaves that slot unset.
                    paListaSec[(int)eEstadoFisico].bSec = true;
                    pcCadena = pSec.FindKeyedStr("SEC", "");
                    paListaSec[(int)eEstadoFisico].uNumSec = string.IsNullOrEmpty(pcCadena) ? uint.MaxValue : CInfoAnim.ENUMSEC_FindByName(pcCadena, false);
                }
            }
        }
    }
    private static bool Str2EstadoFisico( string pStr , out CBicho.TEstadoFisico pDestEstadoFisico)
    {
        pDestEstadoFisico = CBicho.TEstadoFisico.FST_NINGUNO;
	    bool bRet = false;
	    if (!string.IsNullOrEmpty(pStr))
	    {
		    if (Base.EqualString(pStr,"FST_ANDANDO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_ANDANDO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_ESCALANDO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_ESCALANDO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_PASANDO_CABLE"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_PASANDO_CABLE ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_VOLANDO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_VOLANDO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_NADANDO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_NADANDO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_BUCEANDO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_BUCEANDO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_ENHABITACULO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_ENHABITACULO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_CAYENDO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_CAYENDO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_SALTANDO_VALLA"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_SALTANDO_VALLA ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_ENCARAMANDOSE"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_ENCARAMANDOSE ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_AGACHADO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_AGACHADO ;
                bRet = true;
		    }
		    else if (Base.EqualString( pStr , "FST_ENCORVADO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_ENCORVADO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_PEGADO_PARED"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_PEGADO_PARED ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_COGIENDO_ESCALA"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_COGIENDO_ESCALA ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_SOLTANDO_ESCALA"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_ARRODILLADO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_ARRODILLADO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr,"FST_TUMBADO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_TUMBADO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_VENTANA_ABAJO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_VENTANA_ABAJO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_VENTANA_LATERAL"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_VENTANA_LATERAL ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_TREPANDO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_TREPANDO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_SALTANDO_TRANSFER"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_PASANDO_CANALON"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_PASANDO_CANALON ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_SALTANDO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_SALTANDO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_ANDANDO_DE_LADO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_ANDANDO_DE_LADO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_PARAPETADO_LATERAL"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_PARAPETADO_LATERAL ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_PARAPETADO_ABAJO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_PARAPETADO_ABAJO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_LLEVANDO_ALGO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_LLEVANDO_ALGO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_APOSTADO_ESQUINA"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_APOSTADO_ESQUINA ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_PARAPETADO_ALTO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_PARAPETADO_ALTO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_ESCALANDO_MURO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_ESCALANDO_MURO ;
                bRet = true;
		    }
		    else if (Base.EqualString( pStr , "FST_COGIENDO_MURO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_COGIENDO_MURO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_SOLTANDO_MURO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_SOLTANDO_MURO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_ENTRANDO_HABITACULO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_SALIENDO_HABITACULO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO ;
                bRet = true;
		    }
		    else if (Base.EqualString(pStr, "FST_PEGANDOSE_A_FACHADA"))
		    {
                pDestEstadoFisico = CBicho.TEstadoFisico.FST_PEGANDOSE_A_FACHADA;
                bRet = true;
		    }
		    else if (Base.EqualString( pStr, "FST_CAMBIANDO_DE_FACHADA"))
		    {
                pDestEstadoFisico = CBicho.TEstadoFisico.FST_CAMBIANDO_DE_FACHADA;
                bRet = true;
		    }
		    else if (Base.EqualString( pStr , "FST_ENFACHADA"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_ENFACHADA ;
                bRet = true;
		    }
            else if (Base.EqualString(pStr, "FST_VIGILANDO_VENTANA"))
		    {
                pDestEstadoFisico = CBicho.TEstadoFisico.FST_VIGILANDO_VENTANA;
                bRet = true;
		    }
            else if (Base.EqualString(pStr, "FST_EN_EXTERIOR_HABITACULO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO ;
                bRet = true;
		    }
            else if (Base.EqualString(pStr, "FST_BUSCANDO_EN_VENTANA"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_BUSCANDO_EN_VENTANA ;
                bRet = true;
		    }
            else if (Base.EqualString(pStr, "FST_EN_PARACAIDAS"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_EN_PARACAIDAS ;
                bRet = true;
		    }
            else if (Base.EqualString( pStr , "FST_SUJETANDO_GANCHO"))
		    {
			    pDestEstadoFisico = CBicho.TEstadoFisico.FST_SUJETANDO_GANCHO ;
                bRet = true;
		    }
        }
        return bRet;
    }
    #endregion READING MSB
    #region CONTROL DE PLAZAS
    /// <summary>
    /// Devuelve true si el asiento del conductor está ocupado.
    /// </summary>
    private bool AsientoConductorOcupado()
    {
	    return m_paListaAsientos[0].bUsado;
    }
    private TPasajero MetePrimeroLibre(CBicho pBicho , uint inicio = 0)
    {
	    uint av;
	    TPasajero pRet = null;

	    // Fills the first free seat from 'inicio' on. Seat 0 becomes the driver seat only if this
	    // bicho may drive and no one else holds it.
	    for( av = inicio ; pRet==null && av < GetMaxPasajeros() ; av++ )
	    {
		    if( !m_paListaAsientos[av].bUsado )
		    {
                pRet = new TPasajero();
                if (pRet != null)
			    {
                    pRet.bTieneAsiento = true;
                    pRet.nIndice = av;
                    pRet.pAsiento = m_paListaAsientos[av];
                    pRet.pBicho = pBicho;
                    pRet.pAsiento.bUsado = true;
                    pRet.pAsiento.pPasajero = pRet;
				
				    // Comprobacion de la plaza de conductor mediante flags
				    if( PuedeConducirme(pBicho) && av == 0 && !m_paListaAsientos[av].bUsadoPorConductor )
					    pRet.pAsiento.bUsadoPorConductor = true ;
				
				    // Lo metemos en la lista de pasajeros
				    if( m_ListaPasajeros.Inserta( pRet ) )
				    {    
					    GestionFlagsVisibilidad(true) ;
				    }
				    else
				    {
					    // si no lo anadimos en la lista lo borramos
					    pRet = null;
				    }
			    }
		    }
	    }

	    return pRet;
    }
    private bool BorraPasajero( CBicho pBicho , bool bLiberaAsiento = true)
    {
        TPasajero pActual;
        bool bEncontrado = false;

        if (IsOk() && pBicho != null)
        {
            m_TPasajero_Iter.Set(m_ListaPasajeros, true);
            while (!m_TPasajero_Iter.IsAtEnd && !bEncontrado)
            {
                pActual = (TPasajero)m_TPasajero_Iter;
                bEncontrado = (pActual.pBicho == pBicho);
                if (bEncontrado)
                {
                    // The node is unlinked and iteration ended before the seat is touched; pActual
                    // still holds the passenger.
                    m_TPasajero_Iter.BorraAct();
                    m_TPasajero_Iter.EndAfterBorraAct();
                    // Pasajero con plaza
                    if (pActual.bTieneAsiento)
                    {
                        // Desmarcamos la plaza que antes ocupaba
                        pActual.pAsiento.pPasajero = null;

                        // Sacar passes false, so the seat stays marked used until AvisaFinSaliendo
                        // or AvisaEntradaCancelada resets it after the exit animation.
                        if (bLiberaAsiento)
                        {
                            // Si el pasajero estaba conduciendo quitamos esta marca
                            pActual.pAsiento.Reset();
                        }
                    }
                    pActual = null;
                    bEncontrado = true;
                }
                else
                {
                    bEncontrado = false;
                    m_TPasajero_Iter++;
                }
            }
            m_TPasajero_Iter.End();

            // No quedan espías dentro
            if (m_bEspiaDescubierto && m_ListaPasajeros.Cuenta() == 0)
            {
                m_bEspiaDescubierto = false;
            }
        }
        return bEncontrado;
    }
    #endregion

    private void SetTipo(TType type)
    {
        m_nTipoDeHabitaculo = type;
        // Flags are OR-ed in, never replaced, so calling SetTipo twice on one object keeps the
        // flags of both types.
        m_nFlags |= s_paTipos[(int)type].flags;
    }
    /// * Actualizar habitáculo *
    private void ActualizaFlags()
    {
        if (IsOk())
        {
            GestionFlagsConduccion();
            GestionFlagsVisibilidad();
        }
    }
    /// <summary>
    /// Los habitáculos dinámicos calculan su bandería mirando a sus pasajeros; los botes vacíos recuperan su bandería inicial.
    /// </summary>
    private uint CalcTipoBando()
    {
        uint fleft = m_pOwner.GetTipoBando();

// Tampoco se preocupa si es estático
        if( EsDinamico() )
        {
//  Si esta obviando bandos, que no se preocupe de calcular tonterias
            if( !m_bObviaBandos )
            {
                TPasajero ppaux = GetpConductor();
                // A driver who is hidden from allies makes the vehicle fall back to its initial
                // side, even with visible allies aboard.
                if( ppaux == null || ppaux.pBicho.GetFlagsVisibilidad().IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO) )
                {
                    if( GetNumPasajeros() > 0 )
                    {
                        if( CalcNumAliadosVivosVistosComoAliados() > 0)
                        {
                            // A dynamic vehicle carrying any living ally still seen as ally takes
                            // side 0, and m_uUltimoBando remembers it. With passengers but none of
                            // those, the owner's current side is kept.
                            m_uUltimoBando = fleft = 0;
                        }
                    }
                    else
                    {
                        fleft = m_pOwner.GetTipoBandoInicial();
                    }
                }
                else
                {
                    fleft = m_pOwner.GetTipoBandoInicial();
                }
            }
            else
            {
                fleft = m_pOwner.GetTipoBandoInicial();
            }
        }

        return fleft;
    }
    /// <summary>
    /// Optimización de rendimiento para eso de despactivar CONDBICHO cuando un vehículo anda por el aire (como en los vuelos de capitán planeta):
    /// Return true if it has moved
    /// </summary>
    private bool SeHaMovido()
    {
        return (m_aUltimoAngulo.EsIgual( m_pOwner.GetAngulo() ) == false)
			|| m_v3UltimaPos.x != m_pOwner.m_DescPos.Posicion.x
			|| m_v3UltimaPos.y != m_pOwner.m_DescPos.Posicion.y
			|| m_v3UltimaPos.z != m_pOwner.m_DescPos.Posicion.z ;
    }
    /// <summary>
    /// Optimización de rendimiento para eso de despactivar CONDBICHO cuando un vehículo anda por el aire (como en los vuelos de capitán planeta):
    /// </summary>
    private bool DespegadoDelSuelo()
    {
        bool bRet = true;
        if (m_pOwner.GetSector() != null)
        {
            // More than 0.5 above the sector floor counts as off the ground; with no sector it is
            // always treated as off the ground.
            bRet = (m_pOwner.m_DescPos.Posicion.z - m_pOwner.GetSector().GetAltura(m_pOwner.m_DescPos.Posicion) > 0.5f);
        }
        return bRet;
    }
    /// <summary>
    /// Optimización de rendimiento para eso de despactivar CONDBICHO cuando un vehículo anda por el aire (como en los vuelos de capitán planeta):
    /// </summary>
    private void GuardaUltimoEstadoMovimiento()
    {
        m_aUltimoAngulo = m_pOwner.GetAngulo();
        m_v3UltimaPos = m_pOwner.m_DescPos.Posicion;
    }
    /// <summary>
    /// Determina si los pasajeros son visibles según la tipología de habitáculo y los pasajeros actuales.
    /// </summary>
    private void GestionFlagsVisibilidad(bool bAlEntrarNuevoPasajero = false)
    {
        if (!m_bObviaBandos)
        {
            switch (GetTipo())
            {
                case TType.CAMION:
                    GestionFlagsVisibilidad_Camion(bAlEntrarNuevoPasajero);
                    break;
                case TType.GLOBO:
                    GestionFlagsVisibilidad_Globo(bAlEntrarNuevoPasajero);
                    break;
                case TType.ASCENSOR:
                    GestionFlagsVisibilidad_Ascensor(bAlEntrarNuevoPasajero);
                    break;
                default:
                    GestionFlagsVisibilidad_Default(bAlEntrarNuevoPasajero);
                    break;
            }
        }
    }
    /// <summary>
    /// El camión es visible si hay aliados y se están viendo alemanes o el conductor está siendo visto. (Si lo que ha cambiado es el pasajero, se pone visible de modo transitorio)
    /// </summary>
    private void GestionFlagsVisibilidad_Camion(bool bAlEntrarNuevoPasajero = false)
    {
        if (bAlEntrarNuevoPasajero)
        {
            bool bHayAlemanProxy = false;
            m_TPasajero_Iter.Set(m_ListaPasajeros, true);
            while (!m_TPasajero_Iter.IsAtEnd && !bHayAlemanProxy)
            {
                TPasajero pPasaj = (TPasajero)m_TPasajero_Iter;
                // The truck search stops at the first visible ally being seen by Germans; only
                // then are spies and hidden passengers found out.
                bHayAlemanProxy = pPasaj != null && pPasaj.pBicho != null && pPasaj.pBicho.EstaSiendoVistoPorAlemanes() && pPasaj.pBicho.GetFlagsVisibilidad().IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO) && (pPasaj.pBicho.GetTipoBando() == TipoBando.TBA_ALIADO);
                m_TPasajero_Iter++;
            }
            m_TPasajero_Iter.End();
            if (bHayAlemanProxy)
            {
                m_TPasajero_Iter.Set(m_ListaPasajeros, true);
                while (!m_TPasajero_Iter.IsAtEnd)
                {
                    TPasajero pPasaj = (TPasajero)m_TPasajero_Iter;

                    if (pPasaj.pBicho.GetFlags().IsSet(CBicho.TFlags.FL_DISFRAZADO_PARA_VISTA) || !pPasaj.pBicho.GetFlagsVisibilidad().IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO))
                    {
                        pPasaj.pBicho.RecibeMensaje(TMensaje.MSG_HAS_SIDO_DESCUBIERTO_ESPIA, null);
                    }
                    m_TPasajero_Iter++;
                }
                m_TPasajero_Iter.End();
                if (!m_bMantenFlagHabAliadoDestruido)
                {
                    m_pOwner.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
                }
            } // Si no hay alemanes al entrar un nuevo pasajero mantenemos la visibilidad que tiene
            else
            {
                // Otherwise the body shows only when some living ally is seen as ally and the
                // driver, if any, is not hidden.
                if (CalcNumAliadosVivosVistosComoAliados() == 0 || (GetpConductor() != null && !GetpConductor().pBicho.GetFlagsVisibilidad().IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO)))
                {
                    m_pOwner.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
                }
                else
                {
                    m_pOwner.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
                }
            }
        }
        else
        {
            // With no new passenger, a visible driver shows the body. Otherwise it is hidden only
            // when no visible allies remain; in every other case the flag is left as it was.
            if (GetpConductor() != null && GetpConductor().pBicho.GetFlagsVisibilidad().IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO))
            {
                m_pOwner.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
            }
            else
            {
                if (CalcNumAliadosVivosVistosComoAliados() == 0)
                {
                    m_pOwner.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
                }
            }
        }
    }
    /// <summary>
    /// El vehículo solo estsrá visible si al menos hay un aliado sin destruir
    /// </summary>
    private void GestionFlagsVisibilidad_Default(bool bAlEntrarNuevoPasajero = false)
    {
        if (!m_bObviaBandos)
        {
            TPasajero pPasaj = GetpConductor();

		    if (CalcNumAliadosVivosVistosComoAliados() > 0)
		    {
			    // After destruction the body flag is not set again, so the "destroyed" look stays.
			    if(!m_bMantenFlagHabAliadoDestruido )
				    m_pOwner.GetFlagsVisibilidad().Set( (int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO ) ;
		    }
            else
            {
                m_pOwner.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
            }
        }
    }
    /// <summary>
    /// GLOBO : Si ha cambiado el pasajero se pone visible el vehiculo durante un instante para que los alemanes sepan que alguien se acaba de montar, 
    /// si ya ven el globo se ven los alemanes, si no no se ven los alemanes (porque nadie les ha visto subir). Del mismo modo si la hélice esta sin 
    /// aspas (EST_ASPAS_ROTAS) no se vera el globo pero tendremos que mostrarlo brevemente cuando un personaje entre o salga del mismo.
    /// </summary>
    private void GestionFlagsVisibilidad_Globo(bool bAlEntrarNuevoPasajero = false)
    {
        TInfoGloboAerostatico pBichoInfo = (TInfoGloboAerostatico)m_pOwner.GetInfoEspecial();

        if (!m_bObviaBandos && pBichoInfo != null)
        {
            TPasajero pPasaj = GetpConductor();
            uint uNumAliadosVivistosComoAliados = CalcNumAliadosVivosVistosComoAliados();

            if (uNumAliadosVivistosComoAliados > 0)
            {
                // Si tiene anclajes el globo se verá si ven a un aliado (que es montable)
                TEstadoInternoGloboAerostatico eEstadoInterno = pBichoInfo.GetEstadoInterno();
                switch (eEstadoInterno)
                {
                    case TEstadoInternoGloboAerostatico.E_GA_INACTIVO: case TEstadoInternoGloboAerostatico.E_GA_SUBIENDO: case TEstadoInternoGloboAerostatico.E_GA_BAJANDO: case TEstadoInternoGloboAerostatico.E_GA_FLOTANDO: case TEstadoInternoGloboAerostatico.E_GA_YENDO:
                        {
                            if (uNumAliadosVivistosComoAliados > 0)
                            {
                                m_pOwner.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
                            }
                            else
                            {
                                m_pOwner.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
                            }

                            // Remembers whether Germans see the balloon, so the broken states
                            // below keep it shown only while that holds.
                            m_bMantenerFlagHabAliado = m_pOwner.EstaSiendoVistoPorAlemanes();

                            break;
                        }
                    // Mientras la helice no funcione (ej: EST_ASPAS_ROTAS) el globo será visible 
                    // unos segundos al montarse o bajarse un pasajero pero no se verán los personajes
                    // Aquí lo que se hace básicamente es controlar si se ha montado o bajado un pasajero
                    case TEstadoInternoGloboAerostatico.ASPAS_ROTAS_Y_NO_LE_VEN_BICHO:
                    case TEstadoInternoGloboAerostatico.ASPAS_ROTAS_Y_ME_ACABAN_DE_VER:
                    case TEstadoInternoGloboAerostatico.ATADO_Y_ME_ACABAN_DE_VER:
                    case TEstadoInternoGloboAerostatico.CONTINUO_ME_NECESITA_VISIBLE:
                        {
                            if (m_bMantenerFlagHabAliado)
                            {
                                m_bMantenerFlagHabAliado = m_pOwner.EstaSiendoVistoPorAlemanes();
                                if (m_bMantenerFlagHabAliado)
                                {
                                    m_pOwner.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
                                }
                                else
                                {
                                    m_pOwner.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
                                }
                            }
                            else
                            {
                                m_pOwner.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
                            }
                            break;
                        }
                }
            }
            else
            {
                m_pOwner.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
            }
        }
    }
    /// <summary>
    /// Determine la visibilidad del ascensor
    /// </summary>
    private void GestionFlagsVisibilidad_Ascensor(bool bAlEntrarNuevoPasajero = false)
    {
        if (bAlEntrarNuevoPasajero)
        {
            bool bHayAlemanProxy = false;
            m_TPasajero_Iter.Set(m_ListaPasajeros, true);
            while (!m_TPasajero_Iter.IsAtEnd && !bHayAlemanProxy)
            {
                TPasajero pPasaj = (TPasajero)m_TPasajero_Iter;
                // The lift is found out only by a visible allied spy being seen by Germans.
                bHayAlemanProxy = pPasaj != null && pPasaj.pBicho != null && pPasaj.pBicho.EstaSiendoVistoPorAlemanes() && pPasaj.pBicho.GetFlagsVisibilidad().IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO) && (pPasaj.pBicho.GetTipoBando() == TipoBando.TBA_ALIADO) && pPasaj.pBicho.GetFlags().IsSet(CBicho.TFlags.FL_DISFRAZADO_PARA_VISTA);
                m_TPasajero_Iter++;
            }
            m_TPasajero_Iter.End();
            if (bHayAlemanProxy)
            {
                m_TPasajero_Iter.Set(m_ListaPasajeros, true);
                while (!m_TPasajero_Iter.IsAtEnd)
                {
                    TPasajero pPasaj = (TPasajero)m_TPasajero_Iter;
                    if (pPasaj.pBicho.GetFlags().IsSet(CBicho.TFlags.FL_DISFRAZADO_PARA_VISTA) || !pPasaj.pBicho.GetFlagsVisibilidad().IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO))
                    {
                        pPasaj.pBicho.RecibeMensaje(TMensaje.MSG_HAS_SIDO_DESCUBIERTO_ESPIA, null);
                    }
                    m_TPasajero_Iter++;
                }
                if (!m_bMantenFlagHabAliadoDestruido)
                {
                    m_pOwner.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
                }
                m_TPasajero_Iter.End();
            }
        }
        else if (CalcNumAliadosVivosVistosComoAliados() == 0)
        {
            m_pOwner.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
        }
    }
    /// <summary>
    /// Un habitáculo que hay que conducir es conducible
    /// </summary>
    private void GestionFlagsConduccion()
    {
        bool bAsientoConductorOcupSim = AsientoConductorOcupado();

        if( m_bEntradaPermitida )
        {
            if( EsConducible() )
            {
                // The driver seat is left out of both sides of this test. For example, 4 seats
                // with 2 used including the driver gives 1 < 3, so the side bits stay open; at 3
                // used with the driver, 2 < 3 is false and they close.
                if( GetNumPasajerosSafe() - (bAsientoConductorOcupSim ? 1 : 0) < GetMaxPasajeros() -1 )
                {
                    if( m_bPermiteAliados )
                        m_pOwner.GetFlagsConducible().Set( 0x80000000 );
                    else
                        m_pOwner.GetFlagsConducible().Clear( 0x80000000 );


                    if( m_bPermiteAlemanes )
                        m_pOwner.GetFlagsConducible().Set( 0x40000000 );
                    else
                        m_pOwner.GetFlagsConducible().Clear( 0x40000000 );
                }
                else
                {
                    // Only bits the permissions allow are cleared here, because a forbidden side
                    // already had its bit cleared on the open branch.
                    if( m_bPermiteAliados )
                        m_pOwner.GetFlagsConducible().Clear( 0x80000000 );
                    if( m_bPermiteAlemanes )
                        m_pOwner.GetFlagsConducible().Clear( 0x40000000 );
                }
            
                if(!bAsientoConductorOcupSim)
                {
                    m_pOwner.GetFlagsConducible().Set( s_paTipos[(int)GetTipo()].uFlagConducible );
                }
                else
                {
                    m_pOwner.GetFlagsConducible().Clear( s_paTipos[(int)GetTipo()].uFlagConducible );
                }
            }
            else
            {
                if( GetNumPasajerosSafe() < GetMaxPasajeros() )
                {
                    m_pOwner.GetFlagsConducible().Set( s_paTipos[(int)GetTipo()].uFlagConducible );

                    if( m_bPermiteAliados )
                        m_pOwner.GetFlagsConducible().Set( 0x80000000 );
                    else
                        m_pOwner.GetFlagsConducible().Clear( 0x80000000 );

                    if( m_bPermiteAlemanes )
				        m_pOwner.GetFlagsConducible().Set( 0x40000000 );
                    else
				        m_pOwner.GetFlagsConducible().Clear( 0x40000000 );
                }
                else
                {
                    m_pOwner.GetFlagsConducible().Clear( 0x80000000 );
                    m_pOwner.GetFlagsConducible().Clear( 0x40000000 );
                    m_pOwner.GetFlagsConducible().Clear( s_paTipos[(int)GetTipo()].uFlagConducible );
                }
            }
        }
        else
        {
            m_pOwner.GetFlagsConducible().Clear( 0x80000000 );
            m_pOwner.GetFlagsConducible().Clear( 0x40000000 );
            m_pOwner.GetFlagsConducible().Clear( s_paTipos[(int)GetTipo()].uFlagConducible );
        }

        // Optimización de rendimiento para eso de despactivar CONDBICHO cuando un vehículo anda por el aire (como en los vuelos de capitán planeta):
        if( m_bFlagsGuardados )
        {
            // Los reactualizamos para que cuando reactivemos CONDBICHO esté al día
            m_uFlagsFCONDBicho = m_pOwner.GetFlagsConducible().GetVal();
            m_pOwner.GetFlagsConducible().ClearAll();
        }
    }
    private bool GestionEspecialDeAnimaciones()
    {
        bool bRetorno = false;
        if (IsOk())
        {
            switch (m_nTipoDeHabitaculo)
            {
                case TType.CAMION:
                case TType.ZODIAC:
                case TType.PATRULLERA:
                case TType.BARCAZA:
                case TType.TANQUE:
                case TType.TANQUE_ANFIBIO:
                case TType.WILLIS:
                case TType.CANION_ESTATICO:
                case TType.LANCHA_MOTORA:
                case TType.CAMA:
                case TType.ELEFANTE:
                case TType.CABALLO:
                    bRetorno = true;
                    break;
                default:
                    break;
            }
        }
        return bRetorno;
    }

    /// <summary>
    /// Gestion de salidas
    /// </summary>
    public bool TienePasajeroAnimDeSalida(TPasajero pPasajero, uint EstadoFisico)
    {
        bool bRetorno = false;
        // EstadoFisico must be below FST_NUM_ESTADOS since it indexes the per-state exit array.
        if (pPasajero != null && pPasajero.pBicho != null && EstadoFisico < (uint)CBicho.TEstadoFisico.NUM_ESTADOS_FISICOS)
        {
            int iSec = (int)pPasajero.pAsiento.arraySecSalir[EstadoFisico].uNumSec;
            bRetorno = pPasajero.pAsiento.arraySecSalir[EstadoFisico].bSec
                && pPasajero.pBicho.Anim_TieneSecuencia((uint)iSec);
        }
        return bRetorno;
    }
    public void GetInfoSalida(TPasajero pPasajero, uint EstadoFisico, ref bool pbHayAnimSalida, ref TVector3 pDestPos, ref TAngulo pDestAngulo, ref int piSec)
    {
        int iSec;
        TVectorCyl vVecRelat = new TVectorCyl();
        TAngulo aAngRelat = new TAngulo();
        TVector3 vDestPosMundo = new TVector3();
        TAngulo aDestAngMundo = new TAngulo();

        if (pPasajero != null && EstadoFisico < (uint)CBicho.TEstadoFisico.NUM_ESTADOS_FISICOS)
        {
            // Ajusta los parámetros que se devuelven por defecto
            iSec = (int)pPasajero.pAsiento.arraySecSalir[EstadoFisico].uNumSec;
            pbHayAnimSalida = pPasajero.pAsiento.arraySecSalir[EstadoFisico].bSec && pPasajero.pBicho.Anim_TieneSecuencia((uint)iSec);
            if (pbHayAnimSalida)
            {
                // The exit pose comes from the animation's end offset, turned by the owner's angle
                // and added to its position.
                aAngRelat = pPasajero.pBicho.GetAnimador().GetAngGenSecuencia((uint)iSec);
                pPasajero.pBicho.GetAnimador().GetPosRelGenSecuencia((uint)iSec, ref vVecRelat);
                GlobalMembers.AddVector(ref pDestPos, m_pOwner.m_DescPos.Posicion, m_pOwner.GetAngulo(), vVecRelat);
                pDestAngulo.SetSuma(m_pOwner.GetAngulo(), aAngRelat);
                piSec = iSec;
            }
            else
            {
                vDestPosMundo = m_pOwner.m_DescPos.Posicion;
                aDestAngMundo = m_pOwner.GetAngulo();
                // Without an exit animation, the default exit point is turned from the vehicle's
                // local space into world space.
                UtilVehiculos.UTV_Local2Mundo(m_vec3PosDefectoSalida, m_AngAnguloDefectoSalida, vDestPosMundo, m_pOwner.GetSector(), aDestAngMundo, ref pDestPos, ref pDestAngulo);
            }
        }
    }
    public void GetInfoSalida(TPasajero pPasajero, uint EstadoFisico, ref bool pbHayAnimSalida, ref TVector3 pDestPos, ref TSector ppDestSector)
    {
        int iSec;
        TVectorCyl vVecRelat = new TVectorCyl();

        if (pPasajero != null && EstadoFisico < (uint)CBicho.TEstadoFisico.NUM_ESTADOS_FISICOS)
        {
            // Ajusta los parámetros que se devuelven por defecto
            iSec = (int)pPasajero.pAsiento.arraySecSalir[EstadoFisico].uNumSec;
            pbHayAnimSalida = pPasajero.pAsiento.arraySecSalir[EstadoFisico].bSec && pPasajero.pBicho.Anim_TieneSecuencia((uint)iSec);
            if (pbHayAnimSalida)
            {
                // SOLO POSICIÓN
                TAngulo aAngRelat = pPasajero.pBicho.GetAnimador().GetAngGenSecuencia((uint)iSec);
                pPasajero.pBicho.GetAnimador().GetPosRelGenSecuencia((uint)iSec, ref vVecRelat);
                GlobalMembers.AddVector(ref pDestPos, m_pOwner.m_DescPos.Posicion, m_pOwner.GetAngulo(), vVecRelat);
            }
            // The exit sector is searched from the top of the owner's collision volume down; with
            // none found the exit animation is cancelled.
            float m_fZSup = m_pOwner.m_DescPos.Posicion.z + m_pOwner.GetVolColision().GetAltura();
	        ppDestSector = m_pOwner.GetSector().GetMapa().FindSector3D( pDestPos.x, pDestPos.y, m_fZSup);

 	        if (ppDestSector != null)
	        {
                pDestPos.z = ppDestSector.GetAltura(pDestPos);
	        }
	        else
	        {
                pbHayAnimSalida = false;
	        }
        }
    }
    public void GetInfoSalida(TPasajero pPasajero, uint EstadoFisico, ref bool pbHayAnimSalida, ref TVector3 pDestPos)
    {
        TAngulo aPuaj = new TAngulo();
        int iPuaj = 0;
        GetInfoSalida(pPasajero, EstadoFisico, ref pbHayAnimSalida, ref pDestPos, ref aPuaj, ref iPuaj);
    }
    /// <summary>
    /// Mete a un bicho en este habitáculo
    /// </summary>
    public TPasajero Meter(CBicho pBicho, object EstadoFisico)
    {
        TPasajero pPasPuaj = null;
        bool bUsarAnimacion = false;
        bool bDestino = false;
        bool bPintable;

        // Looks up the reservation before the checks, so CalcReserva runs even when the bicho
        // cannot board.
        TReserva pAux = CalcReserva(pBicho);

        if (IsOk() && pBicho != null && m_bActivo)
        {
            // Boarding is refused while the owner's motor holds the movement initiative.
            if (m_pOwner.GetMotor() == null || !m_pOwner.GetMotor().TengoIniciativaMovimiento())
            {
                if (PuedeMontar(pBicho))
                {
                    if (pAux != null)
                    {
                        bDestino = true;
                        bUsarAnimacion = pAux.bAnim;
                    }

                    pPasPuaj = Meter_PlazasFinitas(pBicho, pAux);

                    // Si la entrada es válida comunico al pasajero que está entrando
                    if (pPasPuaj != null)
                    {
                        // Para soporte de bandos, marca a este habitáculo como el habitaculo del pasajero
                        pBicho.GetUsaHab().AsociaPasajero(pPasPuaj);

                        //	Marca el bicho indicando que es válida la entrada
                        m_uIdOperacionIOPasajeros++;
                        pPasPuaj.bEntrando = false;
                        // The passenger leaves its sector and is tied to the owner from here on.
                        pPasPuaj.pBicho.SetSector(null);

                        pPasPuaj.pBicho.SetBichoHabitaculoEnElQueEsta(m_pOwner);

                        // Gestion de los casos especiales de enganche al entrar al habitaculo
                        if (GestionEspecialDeAnimaciones())
                        {
                            pPasPuaj.pBicho.GetAnimador().Engancha(m_pOwner);
                        }
                        else
                        {
                            // Comprueba si el pasajero debe ser engachado al interior del habitáculo
                            bPintable = pPasPuaj.pAsiento != null ? pPasPuaj.pAsiento.bPintable : false;

                            pPasPuaj.pBicho.SetPintable(bPintable);
                            if (bPintable)
                            {
                                pPasPuaj.pBicho.GetAnimador().Engancha(m_pOwner);
                            }
                        }

                        // Actualiza flags y visibilidades
                        ActualizaFlags();

                        TMsgPasajeroAEntrar TMPasajeroAEntrar = new TMsgPasajeroAEntrar();

                        TMPasajeroAEntrar.pPasajero = pPasPuaj;
                        TMPasajeroAEntrar.EstadoFisicoEntrada = (CBicho.TEstadoFisico)EstadoFisico;
                        // An animated entry is used only when it was reserved with bAnim.
                        TMPasajeroAEntrar.bUsarAnimacion = bDestino ? bUsarAnimacion : false;

                        if (pPasPuaj != null)
                        {
                            m_pOwner.RecibeMensaje(TMensaje.MSG_PASAJERO_RECIENENTRADO, TMPasajeroAEntrar);
                        }
                    }
                }
            }
        }
        return (pPasPuaj);
    }
    /// <summary>
    /// Saca de este habitaculo
    /// </summary>
    public bool Sacar(CBicho pBicho, uint EstadoFisico, bool bUsaAnimSalir)
    {
        bool bRet = false;
        bool bPintable;
        TPasajero pPasPuaj;
        TInfoPasajeroRecienSalido InfoRecienSalido = new TInfoPasajeroRecienSalido();

        //	Prepara la estructura que se enviara en el mensaje
        pPasPuaj = GetPasajero( pBicho );

        if( IsOk() && pPasPuaj != null )
        {

            bool bHayAnimSalida = false;
            TVector3 vec3PosFinSalir = new TVector3();
            TAngulo angAnguloFinSalir = new TAngulo();
            int iSecSalir = 0;
            // Gathered before removal, because the exit pose depends on the seat's exit
            // animations.
            GetInfoSalida( pPasPuaj , EstadoFisico , ref bHayAnimSalida , ref vec3PosFinSalir , ref angAnguloFinSalir , ref iSecSalir );

            InfoRecienSalido.pBicho = pBicho;
            InfoRecienSalido.uAsientoQueOcupaba = pPasPuaj.nIndice;
            InfoRecienSalido.bEstabaEntrando = pPasPuaj.bEntrando;
            InfoRecienSalido.bEstabaConduciendo = (pPasPuaj.pAsiento.bUsadoPorConductor);
            InfoRecienSalido.bTieneSecSalir = bHayAnimSalida;
            InfoRecienSalido.bHacerUsoDeSecSalir = bUsaAnimSalir;
            InfoRecienSalido.vec3PosFinSalir = vec3PosFinSalir;
            InfoRecienSalido.angAnguloFinSalir.Set( angAnguloFinSalir );
            if( InfoRecienSalido.bTieneSecSalir )
                InfoRecienSalido.iSecSalir = iSecSalir;

            if(!GestionEspecialDeAnimaciones())
			{
				// Detach now only when no exit animation will play; otherwise the animator stays
				// hooked until the animation ends.
				if( !InfoRecienSalido.bTieneSecSalir || !InfoRecienSalido.bHacerUsoDeSecSalir )
					pBicho.GetAnimador().Desengancha();

				if( m_bEnganchaAvance )
					pBicho.GetAnimador().DesenganchaAvance();

				pBicho.SetPintable( true );	// Que gane su cuerpo de pintable
			}
			else
			{
				if( pPasPuaj.pAsiento!=null && !pPasPuaj.pAsiento.bPintable )
				{
					// Al bajarse lo marcamos de nuevo pintable
					pPasPuaj.pBicho.SetPintable( true );
					pPasPuaj.pBicho.GetAnimador().Engancha( m_pOwner );
				}
			}

            // Read before Sacar_PlazasFinitas, which clears pAsiento.pPasajero; the seat itself is
            // still reachable.
            bPintable = pPasPuaj.pAsiento != null ? pPasPuaj.pAsiento.bPintable : false;

            bRet = Sacar_PlazasFinitas(pBicho);

            if (bRet == true)
            {
                m_uIdOperacionIOPasajeros++; // Identifica la última salida efectiva

                if (!GestionEspecialDeAnimaciones())
                {
                    if (bPintable)
                    {
                        // El bicho que sale le desenganchamos el animador del habitáculo
                        pBicho.GetAnimador().Desengancha();
                    }
                }

				if( m_bEnganchaAvance )
				{
					pBicho.GetAnimador().DesenganchaAvance();
				}

                // Actualiza flags de conducción y visibilidad del habitáculo
                ActualizaFlags();

                m_pOwner.RecibeMensaje(TMensaje.MSG_PASAJERO_RECIENSALIDO, InfoRecienSalido);
            }
        }

        return (bRet);
    }
    public TReserva CalcReserva( CBicho pBicho )
    {
        TReserva pAux = null;

        if( IsOk() && pBicho != null)
        {
            m_TReserva_Iter.Set(m_ListaReservas, true);
            TReserva pReserva;
            bool bEncontrado = false;
            while (!m_TReserva_Iter.IsAtEnd && !bEncontrado)
            {
                pReserva = (TReserva)m_TReserva_Iter;
                bEncontrado = (pReserva.pBicho == pBicho);
                if (bEncontrado)
                {
                    pAux = pReserva;
                }
                m_TReserva_Iter++;
            }
        }
        m_TReserva_Iter.End();
        return (pAux);
    }
    public bool UsarSalidaDefecto()
    {
        return (m_bUsaSalidaDefecto);
    }
    private bool UsarEntradaDefecto()
    {
        return (m_bUsaEntradaDefecto);
    }
    // Flags especiales
    public bool UsarSalidaPuntoManejo()
    {
        return (m_bUsaSalidaPuntoManejo);
    }
    public bool UsarSalidaPuntoFueraHab()
    {
        return (m_bUsaSalidaPuntoFueraHab);
    }
    public TVector3 GetpSalidaDefectoPos()
    {
        if (!m_bUsaSalidaDefecto) return (TVector3.Zero);
        return (m_vec3PosDefectoSalida);
    }
    public TAngulo GetpSalidaDefectoAng()
    {
        if (!m_bUsaSalidaDefecto) return (TAngulo.c_ZeroAng);
        return (m_AngAnguloDefectoSalida);
    }
    private TVector3 GetpEntradaDefectoPos()
    {
        if (!m_bUsaEntradaDefecto) return (TVector3.Zero);
        return (m_vec3PosDefectoEntrada);
    }
    private TAngulo GetpEntradaDefectoAng()
    {
        if (!m_bUsaEntradaDefecto) return (TAngulo.c_ZeroAng);
        return (m_AngAnguloDefectoEntrada);
    }
	// Indica a MANINCLU que el habitáculo contiene a los bichos que están dentro, aunque estos estén seleccionados
    public bool SiempreContieneASusBichos()
    {
        return (m_bSiempreContiene);
    }
    /// <summary>
    /// Plazas finitas
    /// </summary>
    private TPasajero Meter_PlazasFinitas(CBicho pBicho , TReserva pReserva)
    {
	    TPasajero pPasTemp = null;
        // A reserved seat is used first only for drivable types. A non-drivable type honours it
        // further down, after the drivable check fails.
        TAsientoHabitaculo pAsiento = (pReserva != null)?GetAsiento( pReserva.uAsiento ):null;
	    if( IsOk() && pBicho != null && GetNumPasajeros() < GetMaxPasajeros() )
	    {
		    // Sino tiene plaza que va a conducir le trata en funcion de las plazas vacias (tiene prioridad el conductor)
		    if( pAsiento!=null && !pAsiento.bUsado && EsConducible() )
		    {
			    // Genera la plaza
			    pPasTemp = MetePrimeroLibre( pBicho , pReserva.uAsiento );
		    }

		    if( pPasTemp == null )
		    {
			    // Las plazas de los personajes, para el conductor siempre es la primera (si tiene la misma
			    // categoria de vehículo que el personaje)
			    if( EsConducible() )
			    {
				    if( PuedeConducirme(pBicho) )
				    {
					    // Si el persona puede conducir y no esta ocupada la plaza, la ocupara con prioridad
					    if( TieneConductor() )
						    pPasTemp = MetePrimeroLibre( pBicho , 1 );
					    else
						    pPasTemp = MetePrimeroLibre( pBicho , 0 );
				    }
				    else
				    {
					    // Comprobamos si la primera plaza esta libre siempre y si lo esta la ocupara
					    pPasTemp = MetePrimeroLibre( pBicho , 1 );

					    if(pPasTemp == null)
						    pPasTemp = MetePrimeroLibre( pBicho );
				    }
			    }
			    else
			    {
                    if (pAsiento != null && !pAsiento.bUsado)
                    {
					    // Todas las plazas valen, podemos usar el que queramos
					    pPasTemp = MetePrimeroLibre( pBicho , pReserva.uAsiento );
				    }
				    else
					    pPasTemp = MetePrimeroLibre( pBicho );
			    }
		    }

            if (pPasTemp != null)
            {
                // True when there was no reservation or the bicho got the seat it reserved.
                pPasTemp.bEntraPorElSitioCorrecto = pAsiento == null || pReserva.uAsiento == pPasTemp.nIndice;
            }
		    // Borra el aviso del bicho solicitando entrar
		    if( pAsiento!=null )	DelPeticionAsiento( pBicho );
	    }
	    else if( GetNumPasajeros() >= GetMaxPasajeros() && pAsiento!=null)
	    {
		    // La plaza reservada ya fué ocupada
		    DelPeticionAsiento( pBicho );
	    }
	    return (pPasTemp);
    }
    private bool Sacar_PlazasFinitas(CBicho pBicho)
    {
        if (!IsOk()) return false;
        return (BorraPasajero(pBicho, false));
    }
    /// <summary>
    /// Para recorrer los pasajeros.
    /// </summary>
    public void Begin_RecorridoListaPasajeros()
    {
        m_Iterator.Init(m_ListaPasajeros, true);
    }
    /// <summary>
    /// Devuelve NULL si no hay pasajero actual.
    /// </summary>
    public TPasajero GetPasajeroActual()
    {
        return ((TPasajero)m_Iterator);
    }
    /// <summary>
    /// Borra al pasajero actual de una lista
    /// </summary>
    private void BorraPasajeroActual()
    {
        TPasajero pPas = (TPasajero)m_Iterator;

        if (pPas != null)
        {
            // Desmarcamos la plaza que antes ocupaba
            pPas.pAsiento.Reset();
        }
        // The seat is reset but the list node is removed through the shared walk iterator; call
        // this only inside Begin/End_RecorridoListaPasajeros.
        m_Iterator.BorraAct();
    }
    /// <summary>
    /// Devuelve true si final de la lista.
    /// </summary>
    public bool FinalListaPasajeros()
    {
        return (m_Iterator.IsAtEnd);
    }
    /// <summary>
    /// Avanza un elemento.
    /// </summary>
    public void NextPasajero()
    {
        m_Iterator++;
    }
    public void End_RecorridoListaPasajeros()
    {
        m_Iterator.End();
    }
    public TAsientoHabitaculo GetAsiento(uint i)
    {
        return (m_paListaAsientos[i]);
    }
    /// <summary>
    /// Método que avisa de que el vehículo ha sido destruido. Marca el vehículo como inactivo y cambia visibilidad
    /// </summary>
    public void InformaExplosion()
	{
		m_bActivo = false ;
		m_bMantenFlagHabAliadoDestruido = true;
		// Marks the vehicle inactive, so Meter refuses boarding and Run stops updating its side.
		m_pOwner.GetFlagsVisibilidad().Clear( (int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO );
        m_pOwner.GetFlagsVisibilidad().Set( (int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_DESTRUIDO );
    }
    public void AvisaFinEntrando(	TPasajero	pPasajero )
	{
        // A seat that is not drawn gives the body its animator back at the end of entering.
        if (pPasajero.pAsiento != null && !pPasajero.pAsiento.bPintable)
        {
            // Al entrar en el vehículo el pasajero ya le desenganchamos el animador de su cuerpo (tenemos el renderer de dentro)
            pPasajero.pBicho.GetAnimador().Desengancha();
        }

        if (m_bEnganchaAvance)
        {
            pPasajero.pBicho.GetAnimador().EnganchaAvance(pPasajero.pBicho, m_pOwner);
        }
    }
    /// <summary>
    /// No se habia llegado a entrar
    /// </summary>
    public void AvisaEntradaCancelada(CBicho pBicho, uint uAsientoQueOcupaba)
    {
        AvisaFinSaliendo(pBicho, uAsientoQueOcupaba);
    }
    /// <summary>
    /// Se habia entrado del todo
    /// </summary>
    public void AvisaFinSaliendo(CBicho pBicho, uint uAsientoQueOcupaba)
    {
        // An out-of-range seat index does nothing at all, not even clear the passenger's vehicle
        // link.
        if (uAsientoQueOcupaba < m_nNumAsientos)
        {
            // Al bajarse le desenganchamos el animador del habitáculo
            pBicho.GetAnimador().Desengancha();

            pBicho.SetBichoHabitaculoEnElQueEsta(null);

            // Marca la plaza como disponible
            GetAsiento(uAsientoQueOcupaba).Reset();

            // Refuncionalizacion visibilidad y tipo bando para tratar los pasajeros y no el habitáculo en sí
            ActualizaFlags();
        }
    }
    /// <summary>
    /// Determina el comportamiento del habitáculo si todos los pasajeros mueren.
    /// </summary>
    public void AvisaTodosLosPasajerosMuertos()
    {
        ActualizaFlags();
    }
    public bool EsUsablePorAliados()
    {
        return (m_bPermiteAliados);
    }
    public int GetAnimConducirHaciaAdelante()
    {
        return (m_iConducirHaciaDelante);
    }
    public int GetAnimConducirHaciaAtras()
    {
        return (m_iConducirHaciaAtras);
    }
    private int GetAnimConducirHaciaAdelanteEnAgua()
    {
        return (m_iConducirHaciaDelanteEnAgua);
    }
    private int GetAnimConducirHaciaAtrasEnAgua()
    {
        return (m_iConducirHaciaAtrasEnAgua);
    }
    /// <summary>
    /// Añade un aviso de que un bicho va a subirse a este habitáculo
    /// </summary>
    public int AddPeticionAsiento(CBicho pBicho, uint uAsiento, bool bPeticionConAsiento)
    {
        int iRetorno = 1;
        if (pBicho != null && uAsiento < m_nNumAsientos)
        {
            TReserva pReserva = new TReserva();
            if (pReserva != null)
            {
                pReserva.pBicho = pBicho;
                pReserva.uAsiento = uAsiento;
                pReserva.bAnim = bPeticionConAsiento;
                if (m_ListaReservas.Inserta(pReserva))
                {
                    iRetorno = Base.RET_OK;
                    // Each reservation counts once on its seat; DelPeticionAsiento undoes the
                    // count, so only one reservation per bicho should exist for the counts to
                    // match.
                    m_paListaAsientos[uAsiento].uNumPeticiones++;
                }
            }
        }
        return iRetorno;
    }
    /// <summary>
    /// Elimina un aviso de que un bicho va a subirse a este habitáculo
    /// </summary>
    public void DelPeticionAsiento(CBicho pBicho)
    {
        m_TReserva_Iter.Set(m_ListaReservas, true);

        bool bEncontrado = false;

        while (!m_TReserva_Iter.IsAtEnd && !bEncontrado)
        {
            TReserva pReserva = (TReserva)m_TReserva_Iter;
            bEncontrado = (pReserva.pBicho == pBicho);

            if (bEncontrado)
            {
                // Only the first reservation for the bicho is removed.
                m_paListaAsientos[pReserva.uAsiento].uNumPeticiones--;
                pReserva = null;
                m_TReserva_Iter.BorraAct();
            }
            else
            {
                m_TReserva_Iter++;
            }
        }
        m_TReserva_Iter.End();
    }
    /// <summary>
    /// Indica si hay o no al menos una petición para el asiento pasado en uAsiento
    /// </summary>
    public bool HayPeticionParaAsiento(uint uAsiento)
    {
        bool bHayPeticion = false;

        if (uAsiento < m_nNumAsientos)
        {
            bHayPeticion = (m_paListaAsientos[uAsiento].uNumPeticiones != 0);
        }
        return (bHayPeticion);
    }
}
