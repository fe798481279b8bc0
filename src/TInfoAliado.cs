/// <summary>
/// Holds the state of one character: several flag sets, links to other world objects it is
/// currently tied to, and unsigned counters for ammunition and consumables. The constructor runs
/// only the field initialisers, so RellenaValoresPorDefecto must be called to reach the real
/// starting values, some of which are not zero. Serialise passes every persisted field through an
/// ISavRW in one fixed order and assigns each result back, so the same pass can both write and
/// read. A static table maps simple item ids to carried-item flag numbers, and
/// CompruebaEstaActivadoElFlagCorrespondienteAlItem uses it to test those numbers in FlagsLleva.
/// </summary>
public class TInfoAliado
{
    /// <summary>
    /// The single member is 4, the same as PU_TRANSFER in the next enum. Since 4 is also the mask
    /// 0x4, whether it names flag number 4 or bit 0x4 depends on which CFlags call it is passed to.
    /// </summary>
    public enum ACCIONES_PUEDE_USAR
    {
        PUEDE_USAR_TRANSFER = 4,
    }
    public enum TFlagsPuedeUsar
    {
        PU_TRANSFER = 4,
    }
    /// <summary>
    /// These FL_LLEVA values are flag numbers, not bit masks. The lookup below passes them to
    /// FlagsLleva.IsSetFlagNum, so FL_LLEVA_CUCHILLO = 7 tests flag number 7. They run without gaps
    /// from 0 to 63, and a new one would take 64.
    /// </summary>
    public const int FL_NO_LLEVA_NADA = 0;
    public const int FL_LLEVA_BOMBA = 1;
    public const int FL_LLEVA_BOMBA_ACT = 2;
    public const int FL_LLEVA_ACTIVADOR = 3;
    public const int FL_LLEVA_SENUELO = 4;
    public const int FL_LLEVA_MUERTO = 5;
    public const int FL_LLEVA_PISTOLA = 6;
    public const int FL_LLEVA_CUCHILLO = 7;
    public const int FL_LLEVA_RIFLE = 8;
    public const int FL_LLEVA_ZODIAK = 9;
    public const int FL_LLEVA_BALAS = 10;
    public const int FL_LLEVA_INSIGNIA = 11;
    public const int FL_LLEVA_PINTALABIOS = 12;
    public const int FL_LLEVA_BOTELLA = 13;
    public const int FL_LLEVA_BOTELLA_NARCOTIZADA = 14;
    public const int FL_LLEVA_DISFRAZ_SOLDADO = 15;
    public const int FL_LLEVA_DISFRAZ_PATRULLERO = 16;
    public const int FL_LLEVA_DISFRAZ_CABO = 17;
    public const int FL_LLEVA_DISFRAZ_OFICIAL = 18;
    public const int FL_LLEVA_BOTIQUIN = 19;
    public const int FL_LLEVA_TENAZAS = 20;
    public const int FL_LLEVA_SOPLETE = 21;
    public const int FL_LLEVA_LANZALLAMAS = 22;
    public const int FL_LLEVA_GRANADA = 23;
    public const int FL_LLEVA_BAZOOKA = 24;
    public const int FL_LLEVA_PRISMATICOS = 25;
    public const int FL_LLEVA_DETECTOR = 26;
    public const int FL_LLEVA_SILBATO = 27;
    public const int FL_LLEVA_MINA = 28;
    public const int FL_LLEVA_MINACONTRACARRO = 29;
    public const int FL_LLEVA_GANZUA = 30;
    public const int FL_LLEVA_JERINGUILLA = 31;
    public const int FL_LLEVA_EQUIPO_BUCEO = 32;
    public const int FL_LLEVA_MOLOTOV = 33;
    public const int FL_LLEVA_COMIDAPERRO = 34;
    public const int FL_LLEVA_COMIDA_PERRO_NARCOTIZADA = 35;
    public const int FL_LLEVA_COMIDAPECES = 36;
    public const int FL_LLEVA_ARPON = 37;
    public const int FL_LLEVA_TABACO = 38;
    public const int FL_LLEVA_VESTIDONATACHA = 39;
    public const int FL_LLEVA_VESTIDONATACHA_JAPO = 40;
    public const int FL_LLEVA_METRALLETA = 41;
    public const int FL_LLEVA_RIFLECORTO = 42;
    public const int FL_LLEVA_ESCALA_ENROLLABLE = 43;
    public const int FL_LLEVA_CEPO = 44;
    public const int FL_LLEVA_PALA = 45;
    public const int FL_LLEVA_CABLETRAMPA = 46;
    public const int FL_LLEVA_TRAJE_NIEVE = 47;
    public const int FL_LLEVA_LLAVE = 48;
    public const int FL_LLEVA_TRAJE_PRESO = 49;
    public const int FL_LLEVA_MUNECO = 50;
    public const int FL_LLEVA_ACTIVADOR_SENUELO = 51;
    public const int FL_LLEVA_LATA_COMIDA = 52;
    public const int FL_LLEVA_ATONTAR = 53;
    public const int FL_LLEVA_EMPUJAR = 54;
    public const int FL_LLEVA_NARCOTICOS = 55;
    public const int FL_LLEVA_ESPEJO = 56;
    public const int FL_LLEVA_GARFIO = 57;
    public const int FL_LLEVA_BOMBA_HUMO = 58;
    public const int FL_LLEVA_TRAJE_NIEVE_ALIADO = 59;
    public const int FL_LLEVA_A_WHISKY = 60;
    public const int FL_LLEVA_BOMBA_GAS = 61;
    public const int FL_LLEVA_ESCALA_SABANAS = 62;
    public const int FL_LLEVA_DISFRAZ_SOLDADO_JAPONES = 63;

    /// <summary>
    /// One-bit masks for FlagsGenerales; RellenaValoresPorDefecto sets FL_TIENE_ARMA and
    /// FL_QUIERO_INTERFAZ from this group on that set. The 32 constants use every bit from 0x1 up
    /// to 0x80000000, so no further mask fits in a uint here.
    /// </summary>
    public const uint FL_ASOMANDO = 0x1;
    public const uint FL_MIRO_A_ESCENARIO_2D = 0x2;
    public const uint FL_SENUELO_ON = 0x4;
    public const uint FL_SENUELO_OFF = 0x8;
    public const uint FL_HAY_PUNTO_TRAMPA_CABLE = 0x10;
    public const uint FL_TECLADO_ON = 0x20;
    public const uint FL_TECLADO_OFF = 0x40;
    public const uint FL_EN_MOVIMIENTO = 0x80;
    public const uint FL_ASOMADO_A_VENTANA = 0x100;
    public const uint FL_ASOMADO_A_PUERTA = 0x200;
    public const uint FL_ASOMADO_A_ESCALA = 0x400;
    public const uint FL_ASOMADO_A_ACCESO_A_ESCALA = 0x800;
    public const uint FL_APUNTANDO_POR_VENTANA = 0x1000;
    public const uint FL_CAMBIANDO_DE_POSTURA = 0x2000;
    public const uint FL_SALIENDO_ENTRANDO_HABITACULO = 0x4000;
    public const uint FL_ESTA_DESENFUNDANDO = 0x8000;
    public const uint FL_ESTA_ENFUNDANDO = 0x10000;
    public const uint FL_PREPARADO_PARA_DISPARAR = 0x20000;
    public const uint FL_ESCONDIDO = 0x40000;
    public const uint FL_ENTERRADO = 0x80000;
    public const uint FL_TIENE_ARMA = 0x100000;
    public const uint FL_EN_MODO_ATAQUE = 0x200000;
    public const uint FL_QUIERO_INTERFAZ = 0x400000;
    public const uint FL_APUNTANDO_POR_VENTANA_A_TRAVES_DE_VENTANA = 0x800000;
    public const uint FL_PISTOLA_EN_USO = 0x1000000;
    public const uint FL_ARPON_EN_USO = 0x2000000;
    public const uint FL_METRALLETA_EN_USO = 0x4000000;
    public const uint FL_RIFLE_CORTO_EN_USO = 0x8000000;
    public const uint FL_INTERROGANDO = 0x10000000;
    public const uint FL_ESTOY_COMPROMETIENDO_MI_SIGILO = 0x20000000;
    public const uint FL_ESTOY_APOSTADO = 0x40000000;
    /// <summary>
    /// 0x80000000 is the top bit of a uint, so this mask must stay uint; as an int it would not
    /// fit.
    /// </summary>
    public const uint FL_ASOMADO_A_GANCHO = 0x80000000;

    /// <summary>
    /// A second mask group whose values start again at 0x1. A mask only means something against the
    /// set it was made for: FL_SALTO_A_FACHADA and FL_ASOMANDO are both 0x1 and would alias if
    /// tested on the same set.
    /// </summary>
    public const uint FL_SALTO_A_FACHADA = 0x1;
    public const uint FL_SALTO_A_CABLE = 0x2;
    public const uint FL_SALTO_A_CALLE = 0x4;
    public const uint FL_SALTO_A_CANALON = 0x8;
    public const uint FL_SALTO_A_ESCALA = 0x10;
    public const uint FL_SALTO_CON_IMPULSO = 0x20;
    public const uint FL_ESTOY_SIENDO_HERIDO = 0x40;
    public const uint FL_EN_MOVIMIENTO_POR_POSTE = 0x80;
    public const uint FL_ASOMADO_BUCEANDO = 0x100;
    public const uint FL_SENUELO_ON_FUERA_RANGO = 0x200;
    public const uint FL_SENUELO_OFF_FUERA_RANGO = 0x400;
    public const uint FL_HAY_PUNTO_CABLE_GARFIO = 0x800;
    public const uint FL_HAY_PUNTO_CABLE_GARFIO_2 = 0x1000;
    public const uint FL_SALTO_A_GANCHO = 0x2000;
    public const uint FL_PUEDO_GESTIONAR_PUNTO_2_GANCHO = 0x4000;
    public const uint FL_GESTIONANDO_PUNTO_2_TRAMPA_CABLE = 0x8000;
    public const uint FL_RATA_ACTIVA = 0x10000;
    public const uint FL_ESFUERZO_SUJETANDO_GANCHO = 0x20000;
    // Picking something up (read by CAULanzarGranada), using a switch (CAUUsarInterruptor) and
    // hand-to-hand action (CAUDistraerAleman): FlagsGenerales is full, so they live here.
    public const uint FL_COGIENDO_BICHO = 0x40000;
    public const uint FL_ESTA_USANDO_INTERRUPTOR = 0x80000;
    public const uint FL_CCUERPO = 0x100000;
    /// <summary>
    /// The highest bit used in this group is 0x200000, so the next free one is 0x400000.
    /// </summary>
    public const uint FL_CONSIGO_NO_IR_PEGADO_PARED = 0x200000;

    /// <summary>
    /// A third mask group that again starts at 0x1, with the same aliasing rule as the groups
    /// above. Its highest bit is 0x4000000, leaving 0x8000000 as the next free one.
    /// </summary>
    public const uint FL_PUEDO_LIBERAR_CHUSMA = 0x1;
    public const uint FL_PUEDO_EXAMINAR = 0x2;
    public const uint FL_PUEDO_NADAR = 0x4;
    public const uint FL_PUEDO_COGER = 0x8;
    public const uint FL_PUEDO_SER_DETENIDO = 0x10;
    public const uint FL_PUEDO_BUCEAR = 0x20;
    public const uint FL_PUEDO_EMERGER = 0x40;
    public const uint FL_PUEDO_SUMERGIRME = 0x80;
    public const uint FL_PUEDO_COLARME_POR_TRANSFERS = 0x100;
    public const uint FL_PUEDO_DISPARAR_POR_TRANSFERS = 0x200;
    public const uint FL_PUEDO_USAR_CABLES = 0x400;
    public const uint FL_PUEDO_CRAMPEAR_FACHADAS = 0x800;
    public const uint FL_PUEDO_ESCALAR_FACHADAS = 0x1000;
    public const uint FL_PUEDO_INTERROGAR = 0x2000;
    public const uint FL_PUEDO_APOSTARME = 0x4000;
    public const uint FL_PUEDO_GOLPEAR = 0x8000;
    public const uint FL_PUEDO_GOLPEAR_CON_BOTELLA = 0x10000;
    public const uint FL_PUEDO_DERRIBAR_PUERTAS = 0x20000;
    public const uint FL_PUEDO_AMORDAZAR = 0x40000;
    public const uint FL_PUEDO_LADRAR = 0x80000;
    public const uint FL_PUEDO_NARCOTIZAR = 0x100000;
    public const uint FL_PUEDO_AGACHARME = 0x200000;
    public const uint FL_PUEDO_TOCAR = 0x400000;
    public const uint FL_PUEDO_DESACTIVAR_DETONADORES = 0x800000;
    public const uint FL_PUEDO_DISPARAR_VEHICULOS = 0x1000000;
    public const uint FL_PUEDO_ROBAR_INVENTARIO = 0x2000000;
    public const uint FL_NO_PUEDO_ATONTAR = 0x4000000;

    /// <summary>
    /// FlagsLleva is the only CFlagsEx and the only set read by flag number (FL_LLEVA_ values 0 to
    /// 63). The six CFlags sets use the uint masks, and RellenaValoresPorDefecto clears all seven.
    /// </summary>
    public CFlagsEx FlagsLleva = new CFlagsEx();
    public CFlags FlagsPuedeUsar = new CFlags();
    public CFlags FlagsPuedeCoger = new CFlags();
    public CFlags FlagsPuedeConducir = new CFlags();
    public CFlags FlagsGenerales = new CFlags();
    public CFlags FlagsGenerales2 = new CFlags();
    public CFlags FlagsPuedo = new CFlags();

    /// <summary>
    /// RellenaValoresPorDefecto clears each of these links to null, and Serialise writes them first
    /// with savPtr. pBichoDistraido, declared further down, is the one link saved at the very end
    /// instead.
    /// </summary>
    public CBicho pBichoAlQueEstaPegado;
    public CBicho pTransferPorElQueCotilleo;
    public CBicho pTransferPorElQueApunto;
    public CBicho pTransferPorElQueApuntoADistancia;
    public CBicho pTransferPorElQueMiroConPrismaticos;
    public CBicho pDuenoWhisky;
    public TPared pParedALaQueEstoyPegado;
    public CBicho pAlemanAlQueTransporto;
    public CCable pCableDelQueCuelgo;
    public CBicho pBichoEscondite;
    /// <summary>
    /// Reset to ESCALANDO_NADA, which is 0, and saved as a byte.
    /// </summary>
    public TInfoAliado.TEstadoEscalando EstadoEsc;
    /// <summary>
    /// The reset sets these floats to 0, except nPorcentajeAccion, which it sets to -1.
    /// </summary>
    public float nOxigeno;
    public float nEsfuerzo;
    public float nResistenciaFrio;
    /// <summary>
    /// The only value reset to a negative number (-1). A bare constructed object holds 0 here until
    /// RellenaValoresPorDefecto runs.
    /// </summary>
    public float nPorcentajeAccion;
    /// <summary>
    /// Reset to EL_PARAPETADO_DE_PIE. Unlike the other enums in this class, it is saved as a uint
    /// rather than a byte.
    /// </summary>
    public CGestorEstadosLogicos.TEstadoLogico EstadoLogicoApostarse;
    public TEstadoSalud EstadoSalud;
    public uint uTipoInterruptoresUsables;
    /// <summary>
    /// These counters are uint and reset to 0. Subtracting from a counter that is already 0 wraps
    /// to 4294967295 in an unchecked context, so a caller should test for zero before decrementing.
    /// </summary>
    public uint uNumGranadas;
    public uint uNumBombasGas;
    public uint uNumBotesHumo;
    public uint uNumMolotovs;
    public uint uNumBalasRifle;
    public uint uNumBombas,  //cantidad de bombas preparadas, o sea, uniendo activadores
    uNumBombasAct,  //cantidad de bombas que lleva actualmente en su poder
    uNumActivadoresDisponibles;
    public uint uNumMinas;
    public uint uNumMinasContraCarro;
    /// <summary>
    /// Reset to 0xffffffff (uint.MaxValue), not 0 like the counters around it, and saved and
    /// restored unchanged.
    /// </summary>
    public uint uIdGrupoFachada;
    public uint uNumTragosBotella;
    public uint uNumBalasPistola;
    public uint uNumBalasBazooka;
    public uint uNumBalasRifleCorto;
    public uint uNumBalasMetralleta;
    public uint uNumBalasArpon;
    public uint uNumAmpollas;
    public uint uNumDosis;
    public uint uNumCargasSoplete;
    public uint uNumBotellasNormales;
    public uint uNumBotellasNarcotizadas;
    public uint uNumPastillasNarcoticos;
    public uint uNumCuchillos;
    public uint uNumPaquetesTabaco;
    public uint uNumUsosPala;
    /// <summary>
    /// Reset to false and saved as a bool after uNumUsosPala.
    /// </summary>
    public bool bDisparandoLanzallamas;
    /// <summary>
    /// Reset to NINGUNTRAJE with RangoTraje 0. TipoTraje is saved as a byte, so its values must fit
    /// in 0 to 255.
    /// </summary>
    public TTipoTraje TipoTraje;
    public int RangoTraje;
    public int RangoDelDistraido;
    /// <summary>
    /// Allocated once with the object. The reset only zeroes its Posicion and nulls its pSector, so
    /// the same instance lives as long as the object, and it serialises itself.
    /// </summary>
    public TDescriptorPosicion PosPrimerPuntoTrampaCable = new TDescriptorPosicion();
    /// <summary>
    /// Reset to ARMA_NINGUNA and saved as a byte.
    /// </summary>
    public TTipoArma UltimaArmaUsadaGD;
    /// <summary>
    /// Both facial states reset to F_NORMAL and AspectoFacial to F_ASP_NORMAL; all three are saved
    /// as bytes, one after another.
    /// </summary>
    public TEstadoFacial EstadoFacialBase;
    public TEstadoFacial EstadoFacialPuntual;
    public TAspectoFacial AspectoFacial;
    public CBicho pBichoDistraido;
    public TDescriptorPosicion PosDistraido = new TDescriptorPosicion();
    /// <summary>
    /// Both lists are saved with SavSerialisePtrList, between PosPrimerPuntoTrampaCable and
    /// PosDistraido.
    /// </summary>
    public CLinkedListPtr<CBicho> ListaBombasAct = new CLinkedListPtr<CBicho>();  //va guardando los bichos que lleva que son activables
    public CLinkedListPtr<CBicho> ListaBichosActuables = new CLinkedListPtr<CBicho>();  //va guardando los bichos de la ciudad actuables

    /// <summary>
    /// Only the field initialisers run here: the flag sets, the two positions and the two lists get
    /// created, while every scalar keeps its C# default.
    /// </summary>
    public TInfoAliado()
    {
    }

    /// <summary>
    /// Puts the scalars, the seven flag sets, the links and the two positions into their starting
    /// state. Flags are cleared before anything is set, and the links are nulled rather than
    /// released.
    /// </summary>
    public void RellenaValoresPorDefecto()
    {
        EstadoEsc = TInfoAliado.TEstadoEscalando.ESCALANDO_NADA;
        FlagsGenerales.ClearAll();
        FlagsGenerales2.ClearAll();
        FlagsPuedo.ClearAll();
        // This must come after ClearAll, or the clear would wipe it. A fresh object starts with
        // exactly 0x100000 | 0x400000 = 0x500000 in FlagsGenerales.
        FlagsGenerales.Set(TInfoAliado.FL_TIENE_ARMA
            | TInfoAliado.FL_QUIERO_INTERFAZ);
        FlagsPuedeUsar.ClearAll();
        FlagsPuedeCoger.ClearAll();
        FlagsLleva.ClearAll();
        FlagsPuedeConducir.ClearAll();
        pBichoAlQueEstaPegado = null;
        pTransferPorElQueCotilleo = null;
        pTransferPorElQueApunto = null;
        pTransferPorElQueApuntoADistancia = null;
        pTransferPorElQueMiroConPrismaticos = null;
        pParedALaQueEstoyPegado = null;
        pAlemanAlQueTransporto = null;
        pCableDelQueCuelgo = null;
        pBichoEscondite = null;
        TipoTraje = TTipoTraje.NINGUNTRAJE;
        RangoTraje = 0;
        EstadoLogicoApostarse = CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_DE_PIE;
        EstadoSalud = TEstadoSalud.NORMAL;
        nOxigeno = 0;
        nEsfuerzo = 0;
        nResistenciaFrio = 0;
        // -1 here against 0 from the bare constructor: code comparing against -1 only sees the
        // reset value once this method has run.
        nPorcentajeAccion = -1;
        uTipoInterruptoresUsables = 0;
        uNumGranadas = 0;
        uNumBombasGas = 0;
        uNumMolotovs = 0;
        uNumBalasRifle = 0;
        uNumBombas = 0;
        uNumBombasAct = 0;
        uNumActivadoresDisponibles = 0;
        uNumMinas = 0;
        uNumMinasContraCarro = 0;
        // All bits set (0xffffffff) instead of 0.
        uIdGrupoFachada = 0xffffffff;
        uNumTragosBotella = 0;
        uNumBalasPistola = 0;
        uNumBalasRifleCorto = 0;
        uNumBalasMetralleta = 0;
        uNumBalasArpon = 0;
        uNumBalasBazooka = 0;
        uNumAmpollas = 0;
        uNumDosis = 0;
        uNumBotellasNormales = 0;
        uNumBotellasNarcotizadas = 0;
        uNumCargasSoplete = 0;
        uNumPastillasNarcoticos = 0;
        uNumCuchillos = 0;
        uNumPaquetesTabaco = 0;
        bDisparandoLanzallamas = false;
        uNumUsosPala = 0;
        uNumBotesHumo = 0;
        RangoDelDistraido = 0;
        // The positions are reset in place, not replaced, keeping the instances created by the
        // field initialisers.
        PosPrimerPuntoTrampaCable.Posicion = TVector3.Zero;
        PosPrimerPuntoTrampaCable.pSector = null;
        PosDistraido.Posicion = TVector3.Zero;
        PosDistraido.pSector = null;
        UltimaArmaUsadaGD = TTipoArma.ARMA_NINGUNA;
        pDuenoWhisky = null;
        EstadoFacialBase = TEstadoFacial.F_NORMAL;
        EstadoFacialPuntual = TEstadoFacial.F_NORMAL;
        AspectoFacial = TAspectoFacial.F_ASP_NORMAL;
        pBichoDistraido = null;
    }

    /// <summary>
    /// Each savPtr, savType or Serialise call receives the current value and its result is stored
    /// back, so one routine serves both saving and loading. The order of calls, and each cast
    /// width, is the record layout: inserting, removing or reordering a call, or changing a byte
    /// cast to uint, makes older records load into the wrong fields. The method always returns 0.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        //grabo punteros...  
        pBichoAlQueEstaPegado = _pRW.savPtr( pBichoAlQueEstaPegado );
        pTransferPorElQueCotilleo = _pRW.savPtr( pTransferPorElQueCotilleo );
        pTransferPorElQueApunto = _pRW.savPtr( pTransferPorElQueApunto );
        pTransferPorElQueApuntoADistancia = _pRW.savPtr( pTransferPorElQueApuntoADistancia );
        pTransferPorElQueMiroConPrismaticos = _pRW.savPtr( pTransferPorElQueMiroConPrismaticos );
        pParedALaQueEstoyPegado = _pRW.savPtr( pParedALaQueEstoyPegado );
        pAlemanAlQueTransporto = _pRW.savPtr( pAlemanAlQueTransporto );
        pCableDelQueCuelgo = _pRW.savPtr( pCableDelQueCuelgo );
        pBichoEscondite = _pRW.savPtr( pBichoEscondite );
        pDuenoWhisky = _pRW.savPtr( pDuenoWhisky );
        // Cast to byte for storage; the enum's four values (0 to 3) fit.
        EstadoEsc = (TInfoAliado.TEstadoEscalando)_pRW.savType( (byte)EstadoEsc );

        //grabo circulares
        FlagsLleva.Serialise( _pRW );
        // Four flag sets, then the four floats, then FlagsGenerales, FlagsGenerales2 and
        // FlagsPuedo; this interleaving is part of the layout.
        FlagsPuedeUsar.Serialise( _pRW );
        FlagsPuedeCoger.Serialise( _pRW );
        FlagsPuedeConducir.Serialise( _pRW );
        nOxigeno = _pRW.savType( nOxigeno );
        nEsfuerzo = _pRW.savType( nEsfuerzo );
        nResistenciaFrio = _pRW.savType( nResistenciaFrio );
        nPorcentajeAccion = _pRW.savType( nPorcentajeAccion );

        FlagsGenerales.Serialise( _pRW );
        FlagsGenerales2.Serialise( _pRW );
        FlagsPuedo.Serialise( _pRW );

        // Written as a uint, four bytes, unlike the byte-cast enums around it; changing that cast
        // would shift every field after it.
        EstadoLogicoApostarse = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType( (uint)EstadoLogicoApostarse );
        EstadoSalud = (TEstadoSalud)_pRW.savType( (byte)EstadoSalud );
        uTipoInterruptoresUsables = _pRW.savType( uTipoInterruptoresUsables );
        uNumGranadas = _pRW.savType( uNumGranadas );
        uNumBombasGas = _pRW.savType( uNumBombasGas );
        uNumBotesHumo = _pRW.savType( uNumBotesHumo );
        uNumMolotovs = _pRW.savType( uNumMolotovs );
        uNumBalasRifle = _pRW.savType( uNumBalasRifle );
        uNumBombas = _pRW.savType( uNumBombas );
        uNumBombasAct = _pRW.savType( uNumBombasAct );
        uNumActivadoresDisponibles = _pRW.savType( uNumActivadoresDisponibles );
        uNumMinas = _pRW.savType( uNumMinas );
        uNumMinasContraCarro = _pRW.savType( uNumMinasContraCarro );
        // 0xffffffff from the reset survives a save and load, since it goes through as a full
        // uint.
        uIdGrupoFachada = _pRW.savType( uIdGrupoFachada );
        uNumTragosBotella = _pRW.savType( uNumTragosBotella );
        uNumBalasPistola = _pRW.savType( uNumBalasPistola );
        uNumBalasBazooka = _pRW.savType( uNumBalasBazooka );
        uNumBalasRifleCorto = _pRW.savType( uNumBalasRifleCorto );
        uNumBalasMetralleta = _pRW.savType( uNumBalasMetralleta );
        uNumBalasArpon = _pRW.savType( uNumBalasArpon );
        uNumAmpollas = _pRW.savType( uNumAmpollas );
        uNumDosis = _pRW.savType( uNumDosis );
        uNumCargasSoplete = _pRW.savType( uNumCargasSoplete );
        uNumBotellasNormales = _pRW.savType( uNumBotellasNormales );
        uNumBotellasNarcotizadas = _pRW.savType( uNumBotellasNarcotizadas );
        uNumPastillasNarcoticos = _pRW.savType( uNumPastillasNarcoticos );
        uNumCuchillos = _pRW.savType( uNumCuchillos );
        uNumPaquetesTabaco = _pRW.savType( uNumPaquetesTabaco );
        uNumUsosPala = _pRW.savType( uNumUsosPala );
        bDisparandoLanzallamas = _pRW.savType( bDisparandoLanzallamas );
        TipoTraje = (TTipoTraje)_pRW.savType( (byte)TipoTraje );
        RangoTraje = _pRW.savType( RangoTraje );
        RangoDelDistraido = _pRW.savType( RangoDelDistraido );
        PosPrimerPuntoTrampaCable.Serialise( _pRW );
        // Both lists are written with SavSerialisePtrList, placed between the two position
        // records.
        _pRW.SavSerialisePtrList( ListaBombasAct );
        _pRW.SavSerialisePtrList( ListaBichosActuables );
        PosDistraido.Serialise( _pRW );
        UltimaArmaUsadaGD = (TTipoArma)_pRW.savType( (byte)UltimaArmaUsadaGD );
        EstadoFacialBase = (TEstadoFacial)_pRW.savType( (byte)EstadoFacialBase );
        EstadoFacialPuntual = (TEstadoFacial)_pRW.savType( (byte)EstadoFacialPuntual );
        AspectoFacial = (TAspectoFacial)_pRW.savType( (byte)AspectoFacial );
        // Although it is a link like those at the top, pBichoDistraido comes last in the layout.
        // Moving it into the pointer block would break existing records.
        pBichoDistraido = _pRW.savPtr( pBichoDistraido );
        return ( 0 );
    }

    /// <summary>
    /// Does a linear scan of the static table, and the !bEncontrado test stops it at the first
    /// matching row. It returns whether the id was found. pActivado is written only on a match and
    /// is otherwise left as the caller passed it. Example: IT_CUCHILLO_LANZABLE_S matches the
    /// second row, whose Flag is FL_LLEVA_CUCHILLO = 7, so pActivado becomes
    /// FlagsLleva.IsSetFlagNum(7). pInfoAliado is dereferenced only on a match.
    /// </summary>
    public static bool CompruebaEstaActivadoElFlagCorrespondienteAlItem(
        IdItemSimple.Val Id, TInfoAliado pInfoAliado, ref bool pActivado )
    {
        bool bEncontrado = false;
        for ( int i = 0; i < s_aTablaItemsSimplesYFlags.Length && !bEncontrado; i++ ) {
            if ( Id == s_aTablaItemsSimplesYFlags[i].IdItem ) {
                bEncontrado = true;
                // Reads by flag number, so it relies on Flag holding an FL_LLEVA_ number and not a
                // mask.
                pActivado = pInfoAliado.FlagsLleva.IsSetFlagNum( s_aTablaItemsSimplesYFlags[i].Flag );
            }
        }
        return ( bEncontrado );
    }

    /// <summary>
    /// Pairs 28 simple item ids with FL_LLEVA_ flag numbers. Both IT_CUCHILLO_S and
    /// IT_CUCHILLO_LANZABLE_S map to FL_LLEVA_CUCHILLO. FL_LLEVA_ numbers such as FL_LLEVA_PISTOLA
    /// have no row, so no item id reaches them through this table. If an id were listed twice, only
    /// its first row would ever be used.
    /// </summary>
    static TItemSimpleFlag[] s_aTablaItemsSimplesYFlags = new TItemSimpleFlag[]
      {
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_CUCHILLO_S, Flag = TInfoAliado.FL_LLEVA_CUCHILLO },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_CUCHILLO_LANZABLE_S, Flag = TInfoAliado.FL_LLEVA_CUCHILLO },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_BOMBA_TIEMPO_S, Flag = TInfoAliado.FL_LLEVA_BOMBA },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_BOMBA_ACT_S, Flag = TInfoAliado.FL_LLEVA_BOMBA_ACT },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_SENUELO_S, Flag = TInfoAliado.FL_LLEVA_SENUELO },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_ZODIAK_S, Flag = TInfoAliado.FL_LLEVA_ZODIAK },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_INSIGNIA_S, Flag = TInfoAliado.FL_LLEVA_INSIGNIA },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_BOTIQUIN_S, Flag = TInfoAliado.FL_LLEVA_BOTIQUIN },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_TENAZAS_S, Flag = TInfoAliado.FL_LLEVA_TENAZAS },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_SOPLETE_S, Flag = TInfoAliado.FL_LLEVA_SOPLETE },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_LANZALLAMAS_S, Flag = TInfoAliado.FL_LLEVA_LANZALLAMAS },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_GRANADA_S, Flag = TInfoAliado.FL_LLEVA_GRANADA },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_BOMBA_GAS_S, Flag = TInfoAliado.FL_LLEVA_BOMBA_GAS },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_BAZOOKA_S, Flag = TInfoAliado.FL_LLEVA_BAZOOKA },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_PRISMATICOS_S, Flag = TInfoAliado.FL_LLEVA_PRISMATICOS },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_DETECTOR_S, Flag = TInfoAliado.FL_LLEVA_DETECTOR },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_MINA_S, Flag = TInfoAliado.FL_LLEVA_MINA },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_MINACONTRACARRO_S, Flag = TInfoAliado.FL_LLEVA_MINACONTRACARRO },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_GANZUA_S, Flag = TInfoAliado.FL_LLEVA_GANZUA },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_MOLOTOV_S, Flag = TInfoAliado.FL_LLEVA_MOLOTOV },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_COMIDAPERRO_S, Flag = TInfoAliado.FL_LLEVA_COMIDAPERRO },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_COMIDA_PERRO_NARCOTIZADA_S, Flag = TInfoAliado.FL_LLEVA_COMIDA_PERRO_NARCOTIZADA },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_LANZARTABACO_S, Flag = TInfoAliado.FL_LLEVA_TABACO },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_ESCALA_ENROLLABLE_S, Flag = TInfoAliado.FL_LLEVA_ESCALA_ENROLLABLE },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_CEPO_S, Flag = TInfoAliado.FL_LLEVA_CEPO },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_PALA_S, Flag = TInfoAliado.FL_LLEVA_PALA },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_SOLTAR_A_WHISKY_S, Flag = TInfoAliado.FL_LLEVA_A_WHISKY },
      new TItemSimpleFlag { IdItem = IdItemSimple.Val.IT_ESCALA_DE_SABANAS_S, Flag = TInfoAliado.FL_LLEVA_ESCALA_SABANAS }
      };

    /// <summary>
    /// ESCALANDO_NADA is 0, so the C# default and the reset value agree. The enum is saved as a
    /// byte.
    /// </summary>
    public enum TEstadoEscalando { ESCALANDO_NADA,
      ESCALANDO_MURO,
      ESCALANDO_POSTE,
      ESCALANDO_ESCALA }
}
