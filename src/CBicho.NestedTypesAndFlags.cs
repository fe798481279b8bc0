/*
 * Gathers the named constants and small records that CBicho and its callers share: single-bit
 * masks grouped in static classes of uint constants, plain numbered enums for states, visibility
 * and collision kinds, and aliases that put other types' values under the names used elsewhere.
 * Masks are combined with | and tested with &, while the numbered sets hold one value at a time.
 * The records that are saved pass each field through an ISavRW, savPtr for object references and
 * savType for values, and assign each result back to the field so a reading pass can replace it.
 * The order of those calls sets the order of the values in the saved data.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Describes one access point to a cable: the cable, a climb flag, a position and sector, an angle,
/// and the centre and radius of a pole, all carried through Serialise.
/// </summary>
public class TInfoAccesoCable
{
    public CCable pCable;
    public bool bEsDeTrepar;
    public TVector3 Posicion;
    public TSector pSector;
    public TAngulo Angulo;
    public TVector3 CentroPoste;
    public int iRadioPoste;

    public int Serialise(ISavRW _pRW)
    {
        // References go through savPtr and plain values through savType. The call order
        // (CentroPoste before pSector) differs from the field order, and the saved data follows
        // the calls, so reordering these lines changes the layout that is written and read.
        pCable = _pRW.savPtr(pCable);
        bEsDeTrepar = _pRW.savType(bEsDeTrepar);
        Posicion = _pRW.savType(Posicion);
        CentroPoste = _pRW.savType(CentroPoste);
        pSector = _pRW.savPtr(pSector);
        Angulo = _pRW.savType(Angulo);
        iRadioPoste = _pRW.savType(iRadioPoste);
        // Returns 0 whatever the calls above did, so this method reports no error of its own.
        return 0;
    }
}

public partial class CBicho : CReceptorMensajes
{
    /// <summary>
    /// Factions (GetTipoBando, a uint) under the names the shooting code and the vehicles use: the
    /// player's side is the allies (TipoBando.TBA_ALIADO); a wreck that must no longer count as an
    /// ally (INFECTED) goes to the neutral faction.
    /// </summary>
    public static class TTipoBando
    {
        /// <summary>
        /// ALIADO, TB_ALIADO and JUGADOR_1 are the same number, as are ALEMAN and TB_ALEMAN, so a
        /// test against one name of a group matches the others; INFECTED compares equal to the
        /// neutral faction, not to a faction of its own.
        /// </summary>
        public const uint ALIADO = TipoBando.TBA_ALIADO;
        public const uint TB_ALIADO = TipoBando.TBA_ALIADO;
        public const uint JUGADOR_1 = TipoBando.TBA_ALIADO;
        public const uint ALEMAN = TipoBando.TBA_ALEMAN;
        public const uint TB_ALEMAN = TipoBando.TBA_ALEMAN;
        public const uint INFECTED = TipoBando.TBA_NEUTRAL;
    }

    // Visibility flag numbers (GetFlagsVisibilidad) under the names CHabitaculo uses: a passenger seen
    // as an ally, and the vehicle's body seen as an allied, or destroyed, vehicle.
    public const int VISIBLE_PARA_ALIADOS = (int)TFlagsVisibilidad.FL_VIS_ALIADO;
    public const int VISIBLE_PARA_ALIADOS_CUERPO = (int)TFlagsVisibilidad.FL_VIS_HAB_ALIADO;
    public const int VISIBLE_PARA_ALIADOS_DESTRUIDO = (int)TFlagsVisibilidad.FL_VIS_HAB_DESTRUIDO;

    // A pedestrian's activity (CMotorPeaton.m_uTipoActividad) under the names CMotorPeaton's mode
    // changes use; ACTIVIDAD_Nadando is what a diver gets, the 3D activity that CGestorCambioModo's
    // table ends diving in.
    public const uint ACTIVIDAD_Normal = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_HORIZONTAL;
    public const uint ACTIVIDAD_Nadando = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_3DFREE;
    public const uint ACTIVIDAD_AndandoDeLado = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_HORIZONTAL_DE_LADO;
    public const uint ACTIVIDAD_Estatico = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_ESTATICA;
    public const uint ACTIVIDAD_Habitaculo = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_HABITACULO;
    public const uint ACTIVIDAD_TransicionEntreModos = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_CAMBIANDO_MODO;

    /// <summary>
    /// Color codes 0 to 8 in sequence, with COLORPUNTOLIBRETA_INDEFINIDO as 0, the value an
    /// unassigned field of this type holds; COLORPUNTOLIBRETA_ULTIMO (9) equals the number of
    /// members before it, so it can size a table indexed by color.
    /// </summary>
    public enum TColorPuntoLibreta
    {
        COLORPUNTOLIBRETA_INDEFINIDO = 0,
        COLORPUNTOLIBRETA_ALIADO = 1,
        COLORPUNTOLIBRETA_ALEMAN = 2,
        COLORPUNTOLIBRETA_ALEMAN_INUTIL = 3,
        COLORPUNTOLIBRETA_ALEMAN_ATONTADO = 4,
        COLORPUNTOLIBRETA_ANIMAL = 5,
        COLORPUNTOLIBRETA_OBJETO = 6,
        COLORPUNTOLIBRETA_OBJETO_INTERESANTE = 7,
        COLORPUNTOLIBRETA_DEPENDEBANDO = 8,
        COLORPUNTOLIBRETA_ULTIMO = 9
    }

    // Notebook bits read from the list word (CEstadoListas) by GetColorPuntoLibreta, above its list
    // bits (0x1FF); nothing sets them yet.
    public enum TEstadoItemLibreta
    {
        LIBRETA_ACTIVO = 0x200
    }

    /// <summary>
    /// 0x400 and 0x800 are bits 10 and 11, directly above LIBRETA_ACTIVO (0x200, bit 9), so none of
    /// the three overlaps another or the list bits 0x1FF: a word with list bits 0x005 and
    /// BICHO_INTERESANTE reads 0x805, and masking it with 0x1FF gives back 0x005.
    /// </summary>
    public enum TFlagsLibreta
    {
        SCRIPT_OBJETO_INTERESANTE = 0x400,
        BICHO_INTERESANTE = 0x800
    }

    /// <summary>
    /// Pairs a notebook color value with a string.
    /// </summary>
    public class TInfoColorPuntoLibreta
    {
        public TColorPuntoLibreta Color;
        public string pszNameColor;
    }

    public enum TEstadoFisico
    {
        /// <summary>
        /// Values run from 0 to 49 with no gaps; FST_NINGUNO is 0, so a field of this type that was
        /// never assigned reads as FST_NINGUNO.
        /// </summary>
        FST_NINGUNO = 0,
        FST_ANDANDO = 1,
        FST_ESCALANDO = 2,
        FST_PASANDO_CABLE = 3,
        FST_VOLANDO = 4,
        FST_NADANDO = 5,
        FST_BUCEANDO = 6,
        FST_ENHABITACULO = 7,
        FST_CAYENDO = 8,
        FST_SALTANDO_VALLA = 9,
        FST_ENCARAMANDOSE = 10,
        FST_AGACHADO = 11,
        FST_ENCORVADO = 12,
        FST_PEGADO_PARED = 13,
        FST_COGIENDO_ESCALA = 14,
        FST_SOLTANDO_ESCALA = 15,
        FST_ARRODILLADO = 16,
        FST_TUMBADO = 17,
        FST_VENTANA_ABAJO = 18,
        FST_VENTANA_LATERAL = 19,
        FST_TREPANDO = 20,
        FST_SALTANDO_TRANSFER = 21,
        FST_PASANDO_CANALON = 22,
        FST_SALTANDO = 23,
        FST_ANDANDO_DE_LADO = 24,
        FST_PARAPETADO_LATERAL = 25,
        FST_PARAPETADO_ABAJO = 26,
        FST_LLEVANDO_ALGO = 27,
        FST_APOSTADO_ESQUINA = 28,
        FST_PARAPETADO_ALTO = 29,
        FST_ESCALANDO_MURO = 30,
        FST_COGIENDO_MURO = 31,
        FST_SOLTANDO_MURO = 32,
        FST_ENTRANDO_HABITACULO = 33,
        FST_SALIENDO_HABITACULO = 34,
        FST_PEGANDOSE_A_FACHADA = 35,
        FST_CAMBIANDO_DE_FACHADA = 36,
        FST_ENFACHADA = 37,
        FST_VIGILANDO_VENTANA = 38,
        FST_EN_EXTERIOR_HABITACULO = 39,
        FST_BUSCANDO_EN_VENTANA = 40,
        FST_ESCALANDO_GANCHO = 41,
        FST_EN_PARACAIDAS = 42,
        FST_SUJETANDO_GANCHO = 43,
        FST_PARAPETADO_BAJO_CARTUCHO = 44,
        FST_LANZANDO = 45,
        FST_LANZANDO_CUCHILLO = 46,
        FST_LANZANDO_BOTELLA = 47,
        FST_CEDIENDO_POSICION_ESCALERA = 48,
        FST_CEDIENDO_POSICION_ESCALERA_POS = 49,
        /// <summary>
        /// Count marker for the physical states (50); new states go before it so its value keeps
        /// matching the count.
        /// </summary>
        NUM_ESTADOS_FISICOS = 50
    }

    /// <summary>
    /// Thirty-two single-bit masks, one per bit from 1u to 2147483648u, so every bit of the uint is
    /// taken and further status bits live in TFlags2. Combine with | and test with &amp;: a word
    /// holding FL_BICHO_MUERTO and FL_BICHO_MURIENDO is 1u | 32u = 33u, and 33u &amp;
    /// FL_BICHO_MURIENDO is nonzero while 33u &amp; FL_BICHO_SIGILOSO is 0.
    /// </summary>
    public static class TFlags
    {
        public const uint FL_BICHO_MUERTO = 1u;

        public const uint FL_BICHO_VISTO_AUX = 2u;

        public const uint FL_BICHO_VISTO_POR_ALEMANES = 4u;

        public const uint FL_BICHO_DEGOLLABLE = 8u;

        public const uint FL_BICHO_A_CUBIERTO = 16u;

        public const uint FL_BICHO_MURIENDO = 32u;

        public const uint FL_BICHO_SIGILOSO = 64u;

        public const uint FL_PREFERENTEMENTE_AGACHADO = 128u;

        public const uint FL_CANIJO_PARA_VISTA = 256u;

        public const uint FL_BICHO_IGNORABLE = 512u;

        public const uint FL_BICHO_CANIJO = 1024u;

        public const uint FL_BICHO_ILUMINADO = 2048u;

        public const uint FL_BICHO_CON_VISTA_INTERNA = 4096u;

        public const uint FL_BICHO_QUE_NO_DEJA_HUELLAS = 8192u;

        public const uint FL_BICHO_MOVIDO = 16384u;

        public const uint FL_PRISIONERO_VA_A_SER_LIBERADO = 32768u;

        public const uint FL_FRANCOTIRADOR_ALEMAN = 65536u;

        public const uint FL_DESNUDO = 131072u;

        public const uint FL_DESARMADO = 262144u;

        public const uint FL_APOSTADO = 524288u;

        public const uint FL_SE_HUNDE = 1048576u;

        public const uint FL_ASOCIADO_A_FOCO = 2097152u;

        public const uint FL_DISFRAZADO_PARA_VISTA = 4194304u;

        public const uint FL_BICHO_INCAPACITADO = 8388608u;

        public const uint FL_GRANADERO_ALEMAN = 16777216u;

        public const uint FL_ESTAN_EXAMINANDOLO = 33554432u;

        public const uint FL_INUTILIZADO = 67108864u;

        public const uint FL_SIENDO_ATENDIDO = 134217728u;

        public const uint FL_VELOCIDADES_PREFIJADAS = 268435456u;

        public const uint FL_BICHO_MUERTO_CHAMUSCADO = 536870912u;

        public const uint FL_NO_RECIBE_IMPACTOS_DE_BALA = 1073741824u;

        /// <summary>
        /// The top bit, 1u &lt;&lt; 31, does not fit in a signed int, so words that hold these
        /// flags must stay uint; a cast to int turns this mask negative.
        /// </summary>
        public const uint FL_BICHO_QUE_NO_SE_AGACHA = 2147483648u;
    }

    /// <summary>
    /// Second status word for bits that no longer fit in TFlags; bits 0 to 7 (1u to 128u) are
    /// taken, so the next free bit is 256u.
    /// </summary>
    public static class TFlags2
    {
        public const uint FL_ALEMAN_SS = 1u;

        public const uint FL_CONTENEDOR_EXAMINADO = 2u;

        public const uint FL_ESTOY_NERVIOSO = 4u;

        public const uint FL_NO_CAMBIA_ZONASEL = 8u;

        public const uint FL_ALEMAN_EN_INVASION = 16u;

        public const uint FL_IGNORAR_PARA_CRC = 32u;

        // A dummy whose senses, motor and animation stay still (CBicho.Run); TFlags is full.
        public const uint BICHO_FLAG_NERVIO_DUMMY = 64u;

        public const uint FL_PISTA_VIRTUAL_HECHA_OBJET_PARA_TRAZA = 128u;
    }

    /// <summary>
    /// Holds a single value, not a mask; TSV_NINGUNA is 0, the default of an unassigned field.
    /// </summary>
    public enum TTipoSiluetaVirtual
    {
        TSV_NINGUNA = 0,
        TSV_BITMAPDUMMY = 1,
        TSV_ZONASELECCION = 2
    }

    /// <summary>
    /// Power-of-two masks for what can be picked up, combinable in one uint; bits 1u through
    /// 2147483648u (1u &lt;&lt; 31) are used.
    /// </summary>
    public static class TFlagsCoger
    {
        /// <summary>
        /// Kinds combine in one mask: weapon plus magazine is FC_ARMA | FC_CARGADOR = 16u | 32u =
        /// 48u, and 48u &amp; FC_BOMBA gives 0.
        /// </summary>
        public const uint FC_CADAVER = 1u;

        public const uint FC_SENUELO = 2u;

        public const uint FC_BOMBA = 4u;

        public const uint FC_ZODIAK = 8u;

        public const uint FC_ARMA = 16u;

        public const uint FC_CARGADOR = 32u;

        public const uint FC_BOTELLA = 64u;

        public const uint FC_TABACO = 128u;

        public const uint FC_BOTIQUIN = 256u;

        public const uint FC_TENAZAS = 512u;

        public const uint FC_SOPLETE = 1024u;

        public const uint FC_LANZALLAMAS = 2048u;

        public const uint FC_MINA = 4096u;

        public const uint FC_BAZOOKA = 8192u;

        public const uint FC_PRISMATICOS = 16384u;

        public const uint FC_DETECTOR = 32768u;

        public const uint FC_TRANSPORTABLE = 65536u;

        public const uint FC_SILBATO = 131072u;

        public const uint FC_GENERICO = 262144u;

        public const uint FC_CAJA_GRANADAS = 524288u;

        public const uint FC_MOCHILA = 1048576u;

        public const uint FC_WHISKY = 2097152u;

        public const uint FC_BREADCRUMB = 4194304u;

        // Set on a molotov while it flies so that no hand picks it up (CComporMolotov); the next free bit.
        public const uint FC_IMPEDIR_COGER_LANZANDOSE = 8388608u;

        // Read by CAUSoltarEscalaEnrollable for the ladder's carrying side; nothing sets it yet.
        public const uint FC_FLANCO_IZQ = 16777216u;

        // Kinds kept out of the first-pick-up explanation (CBicho.SacaExplicacionBichoSiTipoNoExplicado,
        // CMundo's explained-types pass); nothing sets them yet. The word is full after these.
        public const uint TCOGF_INTELIGENCIA = 33554432u;

        public const uint TCOGF_ARMABLE = 67108864u;

        public const uint TCOGF_MISION = 134217728u;

        public const uint BFLAGCG_To_Ramasear = 268435456u;

        public const uint BFLAGCG_ImpedirRamaseoEnCfg = 536870912u;

        public const uint BFLAGCG_EncimaMesa = 1073741824u;

        public const uint BFLAGCG_DisimuladoCon_CanCab_o_Similar = 2147483648u;
    }

    /// <summary>
    /// Bits 0 to 17 (1u to 131072u) plus bits 30 and 31 for the two FCOND_MONTA flags; bits 18 to
    /// 29 are free, so new kinds can go there without moving FCOND_MONTA_ALEMAN or FCOND_MONTA, and
    /// FCOND_MONTA, being 1u &lt;&lt; 31, needs the uint type.
    /// </summary>
    public static class TFlagsConducir
    {
        public const uint FCOND_WILLIS = 1u;

        public const uint FCOND_TANQUE = 2u;

        public const uint FCOND_ZODIAK = 4u;

        public const uint FCOND_CAMION = 8u;

        public const uint FCOND_CANON = 16u;

        public const uint FCOND_ASCENSOR = 32u;

        public const uint FCOND_PATRULLERA = 64u;

        public const uint FCOND_LANCHA_MOTORA = 128u;

        public const uint FCOND_NIDO_AMETRALLADORAS = 256u;

        public const uint FCOND_SILLA = 512u;

        public const uint FCOND_SILLA_ALIADA = 1024u;

        public const uint FCOND_MESA = 2048u;

        public const uint FCOND_CAMA = 4096u;

        public const uint FCOND_GLOBO = 8192u;

        public const uint FCOND_BARCAZA = 16384u;

        public const uint FCOND_ELEFANTE = 32768u;

        public const uint FCOND_CABALLO = 65536u;

        public const uint FCOND_AVIONETA = 131072u;

        public const uint FCOND_MONTA_ALEMAN = 1073741824u;

        public const uint FCOND_MONTA = 2147483648u;
    }

    /// <summary>
    /// Cursor bits 0 to 17 (1u to 131072u), combinable in one mask: FL_CUR_DISPARABLE |
    /// FL_CUR_ACUCHILLABLE is 2u | 4u = 6u.
    /// </summary>
    public static class TFlagsCursor
    {
        public const uint FL_CUR_MANEJABLE = 1u;

        public const uint FL_CUR_DISPARABLE = 2u;

        public const uint FL_CUR_ACUCHILLABLE = 4u;

        public const uint FL_CUR_DISTRAIBLE = 8u;

        public const uint FL_CUR_EXAMINABLE = 16u;

        public const uint FL_CUR_EXAMINABLE_DRAMATICA = 32u;

        public const uint FL_CUR_ALIADO_CHUSMA = 64u;

        public const uint FL_CUR_ALIADO_CHUSMA_SIN_DISTANCIA = 128u;

        public const uint FL_CUR_ALIADO_CHUSMA_PRISIONERO = 256u;

        public const uint FL_CUR_DUMMY_DISPARABLE = 512u;

        public const uint FL_CUR_INTERROGABLE = 1024u;

        public const uint FL_CUR_INTERACTUABLE = 2048u;

        public const uint FL_CUR_NARCOTIZABLE = 4096u;

        public const uint FL_CUR_DESLUMBRABLE = 8192u;

        public const uint FL_CUR_TENAZAS = 16384u;

        public const uint FL_CUR_DESACTIVABLE = 32768u;

        public const uint FL_CUR_IRREPETIBLE = 65536u;

        public const uint FL_CUR_CHUSMA_BUSCA_INVENTARIO = 131072u;
    }

    // Visibility flag numbers (GetFlagsVisibilidad) under the names CMotorPeaton reads: the dead are
    // seen as corpses; being seen as police has no bit of its own, and nor has being seen at a
    // window: they take the next free ones after CFlagsVisibilidad's (53).
    public const int FLAG_VISIBILIDAD_MUERTO = (int)TFlagsVisibilidad.FL_VIS_CADAVER;
    public const int FLAG_VISIBILIDAD_BANDO_POLICIAS = 54;
    public const int FLAG_VISIBILIDAD_EN_VENTANA = 55;
    // Numbers nothing sets yet, read by the medkit cursor, the patrol and the footstep noise: the
    // next free ones, in the order the code lists them.
    public const int FLAG_VISIBILIDAD_TODO_PENTRUDO = 56;
    public const int FLAG_VISIBILIDAD_PAPALARGO = 57;
    public const int FLAG_VISIBILIDAD_CALLADO = 58;
    public const int FLAG_VISIBILIDAD_INVISIBLE = 59;

    // Length of a grid graphic's library name (GetGfxEnCuad), the names' usual limit.
    public const uint CUAD_ID_LIBRERIA = DefineConstants.MAX_LONG_NOMBRE;

    /// <summary>
    /// One mask per power of two from 1u to 1024u with no gaps, so the next free bit is 2048u.
    /// </summary>
    public static class TFlagsEspecialesMision
    {
        public const uint FL_ESP_RYAN = 1u;

        public const uint FL_ESP_MISIONERO = 2u;

        public const uint FL_ESP_TORTURADO = 4u;

        public const uint FL_ESP_HL_COMANDANTE_SUBMARINO = 8u;

        public const uint FL_ESP_ALIADO_CHUSMA_DESARMADO = 16u;

        public const uint FL_ESP_ATADO = 32u;

        // Bits nothing in the data sets, read by callers under their own names: the next free
        // bits, in the order the code lists them.
        public const uint FL_ESP_INVISIBLE = 64u;

        public const uint FL_ESP_EN_HABITACULO = 128u;

        public const uint FL_ESP_CURABLE_CON_EL_TIEMPO = 256u;

        public const uint FL_ESP_FINALIZA_DE_MENTIRIJILLA = 512u;

        public const uint FL_ESP_FAZ_MISION = 1024u;
    }

    /// <summary>
    /// FL_NUNCA_FLASHEABLE is a bit of its own rather than the absence of the others, so one mask
    /// can carry it together with a reason bit such as FL_FLASHEABLE_TARGET (1u | 256u = 257u), and
    /// reading code has to test it separately.
    /// </summary>
    public static class TFlagsFlasheo
    {
        public const uint FL_FLASHEABLE_TARGET = 1u;

        public const uint FL_FLASHEABLE_PRISMATICOS = 2u;

        public const uint FL_FLASHEABLE_FRANCOTIRADOR = 4u;

        public const uint FL_FLASHEABLE_DETECCION = 8u;

        public const uint FL_FLASHEABLE_INUTILIZADO = 16u;

        public const uint FL_FLASHEABLE_PORCLICK = 32u;

        public const uint FL_FLASHEABLE_SELECCION = 64u;

        public const uint FL_FLASHEABLE_CONTENEDOR = 128u;

        public const uint FL_NUNCA_FLASHEABLE = 256u;
    }

    /// <summary>
    /// Bits 0 to 8 (1u to 256u); the next free bit is 512u.
    /// </summary>
    public static class TFlagsTarget
    {
        public const uint FL_TARGET_ALEMAN_OFICIAL = 1u;

        public const uint FL_TARGET_ALEMAN_MOVIENDOSE = 2u;

        public const uint FL_TARGET_ALEMAN_CON_FUSIL = 4u;

        public const uint FL_TARGET_ALEMAN_DISPARANDO = 8u;

        public const uint FL_TARGET_CHUSMA_EN_SCRIPT = 16u;

        public const uint FL_TARGET_CHUSMA_CONTROLADO = 32u;

        public const uint FL_TARGET_ALIADO_ESPECIAL = 64u;

        public const uint FL_TARGET_COMANDO = 128u;

        // A script ally that may be recruited (CAliadoScript): nothing reads it yet; the next free bit.
        public const uint FL_TARGET_RECLUTABLE_SCRIPT = 256u;
    }

    /// <summary>
    /// Plain numbers 0 to 45 in sequence, not masks: FL_VIS_ALIADO (1) | FL_VIS_CADAVER (2) gives
    /// 3, which is FL_VIS_PATRULLERO, so two values cannot be merged with |. FL_VIS_ALL is the last
    /// member, and the CBicho int constants 54 to 59 sit above this range.
    /// </summary>
    public enum TFlagsVisibilidad
    {
        FL_VIS_SOLDADO = 0,
        FL_VIS_ALIADO = 1,
        FL_VIS_CADAVER = 2,
        FL_VIS_PATRULLERO = 3,
        FL_VIS_METRALLERO = 4,
        FL_VIS_DETENIDO = 5,
        FL_VIS_TRANSFER = 6,
        FL_VIS_PISADA = 7,
        FL_VIS_ESPIA = 8,
        FL_VIS_CHICA = 9,
        FL_VIS_ALEMAN_INTERES = 10,
        FL_VIS_HAB_ALIADO = 11,
        FL_VIS_HAB_ALIADO_VACIO = 12,
        FL_VIS_HAB_DESTRUIDO = 13,
        FL_VIS_ALIADO_CHUSMA = 14,
        FL_VIS_NINO = 15,
        FL_VIS_TANKE_ALEMAN = 16,
        FL_VIS_MISIONERO = 17,
        FL_VIS_PISTA = 18,
        FL_VIS_ATONTADO = 19,
        FL_VIS_CADAVER_RECIENTE = 20,
        FL_VIS_CADAVER_VIEJO = 21,
        FL_VIS_PERRO = 22,
        FL_VIS_COMIDA_PERRO = 23,
        FL_VIS_TABACO = 24,
        FL_VIS_RATERO_PEGADO_A_CULO_DE_ALEMAN = 25,
        FL_VIS_TIBURON = 26,
        FL_VIS_ATADO_Y_AMORDAZADO = 27,
        FL_VIS_MORSA = 28,
        FL_VIS_MORSA_AGRESIVA = 29,
        FL_VIS_PINGUINO = 30,
        FL_VIS_ALIADO_CHUSMA_PRISIONERO = 31,
        FL_VIS_ESCONDITE = 32,
        FL_VIS_CAIDO_EN_TRAMPA_CABLE = 33,
        FL_VIS_ELEFANTE = 34,
        FL_VIS_CABALLO = 35,
        FL_VIS_VENTANA_INTERESANTE_GRANADERO = 36,
        FL_VIS_TIO_EN_PELOTAS = 37,
        FL_VIS_BOTELLA = 38,
        FL_VIS_ANIMAL_ATACANDO_ALIADO = 39,
        FL_VIS_MOLOTOV = 40,
        FL_VIS_TRAMPA_FOSO = 41,
        FL_VIS_NO_ATACABLE = 42,
        FL_VIS_ATENDIDO = 43,
        FL_VIS_WILSON = 44,
        FL_VIS_ALL = 45
    }

    /// <summary>
    /// Bits 0 to 4 (1u to 16u); the next free bit is 32u.
    /// </summary>
    public static class TFlagsYippee
    {
        public const uint FL_EXCEPTIONAL_OBJECT = 1u;

        public const uint FL_PT_SPECIAL_CASE_OBJECT = 2u;

        public const uint FL_LADDER_TYPE_OBJECT = 4u;

        public const uint FL_GRAPLING_HOOK = 8u;

        public const uint FL_WINDOW = 16u;
    }

    /// <summary>
    /// As in TFlags, all 32 bits of the uint are taken, FU_BOMBA_RETARDO being 1u &lt;&lt; 31, so a
    /// new use kind cannot be added to this word.
    /// </summary>
    public static class TFlagsUsar
    {
        public const uint FU_COND_ARMA_ESTATICA = 1u;

        public const uint FU_MONTA = 2u;

        public const uint FU_TRANSFER_PASAR = 4u;

        public const uint FU_TRANSFER_MIRAR = 8u;

        public const uint FU_TRANSFER_APUNTAR = 16u;

        public const uint FU_TRANSFER_SALTAR = 32u;

        public const uint FU_ESCALA = 64u;

        public const uint FU_TELEFONO = 128u;

        public const uint FU_VALLA = 256u;

        public const uint FU_MURO_ENCARAMABLE = 512u;

        public const uint FU_ACCESO_CABLE = 1024u;

        public const uint FU_CAJAFUERTE = 2048u;

        public const uint FU_TRAMPOLIN = 4096u;

        public const uint FU_ASIENTO_CONDUCTOR = 8192u;

        public const uint FU_ASIENTO_ARTILLERO = 16384u;

        public const uint FU_ESCOTILLA = 32768u;

        public const uint FU_COND_VEH_COLGADO = 65536u;

        public const uint FU_MINA_SUBMARINA = 131072u;

        public const uint FU_FACHADA = 262144u;

        public const uint FU_ESCONDITE = 524288u;

        public const uint FU_PARED_GOLPEABLE = 1048576u;

        public const uint FU_ACCESO_A_ESCALA = 2097152u;

        public const uint FU_PUERTA_SECTOR = 4194304u;

        public const uint FU_RADIO = 8388608u;

        public const uint FU_POSTE = 16777216u;

        public const uint FU_ESCONDITEFOSA = 33554432u;

        public const uint FU_INTERRUPTOR = 67108864u;

        public const uint FU_CAJA = 134217728u;

        public const uint FU_ALAMBRADA = 268435456u;

        public const uint FU_ALAMBRADA_NO_SENSIBLE = 536870912u;

        public const uint FU_GANCHO = 1073741824u;

        public const uint FU_BOMBA_RETARDO = 2147483648u;
    }

    /// <summary>
    /// Holds one value at a time; UTR_NULO is 0, the value of an unassigned field.
    /// </summary>
    public enum TUsoTransfer
    {
        UTR_NULO = 0,
        UTR_PASAR = 1,
        UTR_SALTAR = 2,
        UTR_DERRIBAR = 3
    }

    /// <summary>
    /// Values are 1, 2 and 4, powers of two with 3 skipped, so they can be OR-ed; the enum has no
    /// [Flags] attribute, so a combined value such as TA_BICHO_AGACHADO | TA_DESDE_VENTANA prints
    /// as "3" from ToString rather than as member names.
    /// </summary>
    public enum TTipoAsesino
    {
        TA_NULO = 0,
        TA_BICHO_AGACHADO = 1,
        TA_DESDE_VENTANA = 2,
        TA_GRUPO_ENEMIGO = 4
    }

    /// <summary>
    /// Sequential kind numbers 0 to 7, not bits: TCOL_CONSTRUCCION is 0, so testing with &amp;
    /// against it always yields 0, and these values must be compared with ==.
    /// </summary>
    public static class TTipoColision
    {
        public const uint TCOL_CONSTRUCCION = 0u;

        public const uint TCOL_EXPLOSION = 1u;

        public const uint TCOL_VEHICULO_PESADO = 2u;

        public const uint TCOL_VEHICULO = 3u;

        public const uint TCOL_PEATON = 4u;

        public const uint TCOL_GENERICO = 5u;

        public const uint TCOL_INDEFINIDO = 6u;

        public const uint TCOL_ATRAVESABLE = 7u;
    }
}

/// <summary>
/// One row pairing a creature type with a string.
/// </summary>
public class TStringDeTPB
{
    public TipoBicho TPB;
    public string pszString;
}

/// <summary>
/// Holds a position, an angle and the int Esc as one record; it has no Serialise of its own.
/// </summary>
public class TInfoGrabaCargaSencillo
{
    public TVector3 Pos;
    public TAngulo Ang;
    public int Esc;
}

/// <summary>
/// Holds a CBicho reference and a TSector reference that are saved together; either may be null.
/// </summary>
public class TElementoTransfer : ISavRWSerialise
{
    public CBicho pVentanaOPuerta;
    public TSector pSectorAutoTransfer;

    /// <summary>
    /// Starts both references as null, the same value the fields would have unassigned, so a fresh
    /// element links to nothing until set.
    /// </summary>
    public TElementoTransfer()
    {
        pVentanaOPuerta = null;
        pSectorAutoTransfer = null;
    }

    public int Serialise(ISavRW _pRW)
    {
        // Both fields are references, so both go through savPtr; the creature comes before the
        // sector, and reading must follow the same order.
        pVentanaOPuerta = _pRW.savPtr(pVentanaOPuerta);
        pSectorAutoTransfer = _pRW.savPtr(pSectorAutoTransfer);
        return 0;
    }
}

/// <summary>
/// Pairs a creature with a float offset; it has no Serialise of its own.
/// </summary>
public class TPosBichoCable
{
    public CBicho Bicho;
    public float fOffset;
}

/// <summary>
/// One point of a cable: its sector, a position, a height, a segment length and
/// fOffComienzoTramo_2, carried through Serialise.
/// </summary>
public class TNodoCable : ISavRWSerialise
{
    public TSector pSector;
    public TVector3 Pos;
    public float fAltura;
    public float fLongTramo;
    public float fOffComienzoTramo_2;

    public int Serialise(ISavRW _pRW)
    {
        // Fields go in declaration order, with only the sector handled as a reference through
        // savPtr; the order of these calls is the order of the saved values.
        pSector = _pRW.savPtr(pSector);
        Pos = _pRW.savType(Pos);
        fAltura = _pRW.savType(fAltura);
        fLongTramo = _pRW.savType(fLongTramo);
        fOffComienzoTramo_2 = _pRW.savType(fOffComienzoTramo_2);
        // Returns 0 whatever the calls above did, as the other Serialise methods here do.
        return 0;
    }
}
