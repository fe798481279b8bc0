/*
 * Declares the private data types that CAlemanScript works with: sequential enums for its global,
 * independent, script, invasion and patrol states and their sub-states, bit-flag enums for
 * behaviour options and target-tracking conditions, and two small classes that group a view action
 * with cursor bits or with event data. No logic lives here, so what matters is the numbers.
 * Sequential enums count up from 0, and the flag enums hold single bits plus masks built from
 * them. Reordering, inserting or renumbering members changes the integers every user of these
 * types sees.
 */
using UnityEngine;

public partial class CAlemanScript : CCompor
{
    /// <summary>
    /// Pairs a view action with a set of cursor flag bits; a new instance starts as TAV_NULO with
    /// uFlagsCursor 0, since both fields take their zero defaults.
    /// </summary>
    private class TCeldaTblEstados
    {
        public TAccionVista tAccVista;

        public uint uFlagsCursor;
    }

    /// <summary>
    /// Groups a view action, a minimum event and an array of events in one object, built either
    /// empty or from all three values at once.
    /// </summary>
    private class TCeldaTblPrioridadesSubEstadosIn
    {
        public TAccionVista tAccVista;

        public CASSentidos.TEvento evPrioridadMinima;

        public CASSentidos.TEvento[] pArrayEventosNoHaceCaso;

        /// <summary>
        /// Leaves every field at its default: tAccVista is TAV_NULO and pArrayEventosNoHaceCaso is
        /// null, so code reading the array from an instance built this way meets null.
        /// </summary>
        public TCeldaTblPrioridadesSubEstadosIn()
        {
        }

        /// <summary>
        /// Stores the arguments as given; the array is kept by reference, so later changes to the
        /// caller's array show up through this object.
        /// </summary>
        public TCeldaTblPrioridadesSubEstadosIn(TAccionVista _aVista, CASSentidos.TEvento _aMinima, CASSentidos.TEvento[] _anArray)
        {
            this.tAccVista = _aVista;
            this.evPrioridadMinima = _aMinima;
            this.pArrayEventosNoHaceCaso = _anArray;
        }
    }

    /// <summary>
    /// VISTA_INICIAL is 0, so it is the value of any field of this type that was never assigned.
    /// </summary>
    private enum TTipoVistaAlemanScript
    {
        VISTA_INICIAL,
        VISTA_VIGIA_PRISMATICOS,
        VISTA_FRANCOTIRADOR_MIRA,
        VISTA_BUZO,
        VISTA_ATENTO_APOSTADOS
    }

    /// <summary>
    /// TAV_NULO is 0 and is what a TCeldaTblEstados or a default-built
    /// TCeldaTblPrioridadesSubEstadosIn holds until set.
    /// </summary>
    private enum TAccionVista
    {
        TAV_NULO,
        TAV_ESCANEA,
        TAV_VISTA_LIBRE,
        TAV_NO_TOCAR
    }

    private enum TNerviosismo
    {
        NERV_EN_CALMA,
        NERV_NERVIOSO
    }

    private enum TTiempoVIZ
    {
        TIEMPO_VIZ_CORTO,
        TIEMPO_VIZ_NORMAL
    }

    private enum TAlSaRet
    {
        ASR_NORMAL,
        ASR_ENFUNDAR
    }

    /// <summary>
    /// T_NULO (0) is the default; the two failure results keep a target that is too close apart
    /// from one outside the weapon's angular range, and both are distinct from T_OBJETIVO_EN_RANGO.
    /// </summary>
    private enum ETARGET_A_TIRO
    {
        T_NULO,
        T_OBJETIVO_EN_RANGO,
        T_OBJETIVO_MAS_CERCA_DE_LA_DISTANCIA_MINIMA_DE_DISPARO,
        T_OBJETIVO_FUERA_DEL_RANGO_ANGULAR_DEL_ARMA
    }

    /// <summary>
    /// Bit values even without a [Flags] attribute: the low members (1 to 0x80) describe the
    /// current target, and the six bits from 0x1000000 to 0x20000000 record how it was lost; 0x20
    /// and 0x40 name no member.
    /// </summary>
    private enum FAAL
    {
        FAAL_NULO = 0,
        FAAL_HAY_TARGET = 1,
        FAAL_TARGET_EN_RANGO_DE_ATAQUE = 2,
        FAAL_TARGET_FUERA_DE_RANGO = 4,
        FAAL_CAMBIO_POS_TARGET = 8,
        FAAL_TARGET_PERDIDO = 0x10,
        FAAL_BUSCANDO_TARGET_PERDIDO = 0x80,
        FAAL_PERDIDO_NORMAL = 0x1000000,
        FAAL_PERDIDO_AUTOTRANSFER = 0x2000000,
        FAAL_PERDIDO_TRANSFER_PUERTA = 0x4000000,
        FAAL_PERDIDO_TRANSFER_VENTANA = 0x8000000,
        FAAL_PERDIDO_EN_HABITACULO = 0x10000000,
        FAAL_PERDIDO_EN_ESCONDITE = 0x20000000,
        /// <summary>
        /// Mask of the three transfer cases: 0x2000000 | 0x4000000 | 0x8000000 = 0xE000000, so a
        /// value ANDed with it is non-zero when any one of them is set.
        /// </summary>
        FAAL_PERDIDO_EN_TRANSFER = 0xE000000,
        /// <summary>
        /// Mask of all six loss bits: 0x01 + 0x02 + 0x04 + 0x08 + 0x10 + 0x20 = 0x3F in the top
        /// byte, covering FAAL_PERDIDO_NORMAL through FAAL_PERDIDO_EN_ESCONDITE and so also every
        /// bit of FAAL_PERDIDO_EN_TRANSFER.
        /// </summary>
        FAAL_TEST_PERDIDA_CONOCIDA = 0x3F000000
    }

    /// <summary>
    /// As in the other state enums here, the trailing *_CANT_ESTADOS member equals the number of
    /// states before it, because members count up from 0 with no explicit values: STP_CANT_ESTADOS
    /// is 4.
    /// </summary>
    private enum TEstadoPatru
    {
        STP_VOLVIENDO_A_ORIGEN,
        STP_EN_PUNTO_PATRULLA,
        STP_EN_PATRULLAJE,
        STP_QUIETO_EN_SITIO,
        STP_CANT_ESTADOS
    }

    /// <summary>
    /// STV_CANT_ESTADOS is 3; STV_NULO at 0 is the default.
    /// </summary>
    private enum TEstadoInvasion
    {
        STV_NULO,
        STV_ESPERANDO_COMIENZO,
        STV_INVADIENDO,
        STV_CANT_ESTADOS
    }

    /// <summary>
    /// STG_CANT_ESTADOS is 19; a state inserted anywhere above it raises its value and that of
    /// every later member.
    /// </summary>
    private enum TEstadoGlobal
    {
        STG_NULO,
        STG_INICIO,
        STG_INDEPENDIENTE,
        STG_SCRIPT,
        STG_MUERTO,
        STG_INVASION,
        STG_INUTIL,
        STG_ENFUNDAR,
        STG_PATRULLANDO,
        STG_ATONTADO,
        STG_CAE_TRAMPA_CABLE,
        STG_ATADO_Y_AMORDAZADO,
        STG_HUYENDO_SIN_ROPA_O_SIN_ARMA,
        STG_EMPUJADO,
        STG_HUYENDO_DE_ZONA_DE_ATROPELLO,
        STG_CAMBIANDO_ARMA,
        STG_EN_TRAMPA_FOSO,
        STG_DESLUMBRADO,
        STG_EMBORRACHADO,
        STG_CANT_ESTADOS
    }

    /// <summary>
    /// STI_CANT_ESTADOS is 43; STI_NULO is 0.
    /// </summary>
    private enum TEstadoIndep
    {
        STI_NULO,
        STI_DISPARANDO,
        STI_DISPARANDO_MATA,
        STI_DISTRAIDO,
        STI_ATENDIENDO_ALEMAN_ATONTADO,
        STI_ATENDIENDO_VICTIMA,
        STI_ATENDIENDO_CADAVER,
        STI_ATENDIENDO_ENEMIGO_AGACHADO,
        STI_FRANCOTIRADOR_GOTO_POS,
        STI_GRANADERO_ATACA_ENEMIGO_VENTANA,
        STI_GRANADERO_ATACA_GRUPO,
        STI_GRANADERO_ATACA_POS_DESDE_POS,
        STI_DISPARANDO_QUIETO,
        STI_ATENDIENDO_HAB,
        STI_ATENDIENDO_HAB_VACIO,
        STI_ATENDIENDO_PISADAS,
        STI_ATENDIENDO_YENDO_A_SONIDO,
        STI_ATENDIENDO_ENCARANDO_SONIDO,
        STI_ATENDIENDO_SENUELO,
        STI_ATENDIENDO_NINO,
        STI_ATENDIENDO_NINO_VISTO,
        STI_ATENDIENDO_MISIONERO,
        STI_ATENDIENDO_EXPLOSION,
        STI_ATENDIENDO_DISPARO,
        STI_DISPARANDO_VIGIA,
        STI_DISPARANDO_FRANCOTIRADOR,
        STI_ATENDIENDO_PERRO,
        STI_ATENDIENDO_TABACO,
        STI_ARTILLERO_ESTANDO_EN_CANON,
        STI_ARTILLERO_VOLVIENDO_A_CANON,
        STI_CONDUCTOR_ARMA_ESTATICA,
        STI_ALEMAN_IR_PUNTOS,
        STI_ALEMAN_DORMILON_DURMIENDO,
        STI_ATENDIENDO_ENEMIGO_FACIL,
        STI_DOSIS_DE_VENENO,
        STI_CONTESTAR_EL_TELEFONO,
        STI_COGER_BOTELLA_TINTORRO,
        STI_ATACAR_A_LECHES,
        STI_ATENDIENDO_GARFIO,
        STI_ATENDIENDO_MOLOTOV,
        STI_DANDO_ALARMA,
        STI_ATENDIENDO_FOSO,
        STI_ENCOGIENDO_HOMBROS,
        STI_CANT_ESTADOS
    }

    /// <summary>
    /// No count member and no null member here, so STMAH_YENDO_A_DEST (0) is the default.
    /// </summary>
    private enum TEstadoMAH
    {
        STMAH_YENDO_A_DEST,
        STMAH_YENDO_A_TRANSICION,
        STMAH_ENCARANDO,
        STMAH_ESPERANDO
    }

    private enum TTipoTortura
    {
        TTR_BOFETADA_MEJILLA_IZQUIERDA,
        TTR_BOFETADA_MEJILLA_DERECHA
    }

    /// <summary>
    /// STS_CANT_ESTADOS is 22.
    /// </summary>
    private enum TEstadoScript
    {
        STS_NULO,
        STS_YENDO_A_POSICION,
        STS_ESPERANDO,
        STS_VIGIA_MIRANDO_POR_PRISMATICOS,
        STS_DISPARANDO_POS,
        STS_ASOMANDOSE,
        STS_DEJANDO_DE_ASOMARSE,
        STS_SIGUIENDO_RUTA,
        STS_CAMBIANDO_ESTADO_LOGICO,
        STS_FANTASMEANDO,
        STS_ENCARANDO,
        STS_APOSTANDOSE,
        STS_LANZANDO_ANIMACION,
        STS_ENGANCHANDO_A_POSICION,
        STS_VIGILANDO_ZONA,
        STS_TORTURADOR,
        STS_YENDO_A_POS_PARA_RECONTINUAR_CON_SCRIPT,
        STS_CORTANDO_ALAMBRADA,
        STS_ALEMAN_EN_HABITACULO,
        STS_ENTRAR_EN_HABITACULO,
        STS_PON_ANIM_COSTUMBRISTA,
        STS_ESPERANDO_PARA_CONTINUAR_SCRIPT,
        STS_CANT_ESTADOS
    }

    /// <summary>
    /// SSTS_CANT_ESTADOS is 29; members sharing a prefix after SSTS_ sit next to each other, and
    /// the list order fixes their numbers.
    /// </summary>
    private enum TSubEstadoScript
    {
        SSTS_NULO,
        SSTS_DIP_ENCARANDO,
        SSTS_DIP_DISPARADOR,
        SSTS_DIP_ENFUNDANDO,
        SSTS_DIP_ASOMANDOSE,
        SSTS_APO_YENDO_A_VENTANA,
        SSTS_APO_ENCARANDO,
        SSTS_APO_ANIMACION,
        SSTS_VIZ_VIGILANDO,
        SSTS_VIZ_ESPERANDO_ENTRE_DISP,
        SSTS_VIZ_ENFUNDANDO,
        SSTS_VIZ_DISPARANDO,
        SSTS_VIZ_DESENFUNDANDO,
        SSTS_CAL_CORTANDO,
        SSTS_CAL_ENGANCHADO_ESPERANDO,
        SSTS_SAB_IR_A_LA_CAMA,
        SSTS_SAB_SENTANDOSE,
        SSTS_SAB_BEBIENDO,
        SSTS_SAB_NARCOTIZADO,
        SSTS_SAB_LEVANTANDOSE,
        SSTS_SAB_YENDO_ORIGEN_EVENTO,
        SSTS_SAB_MIRANDO_ALREDEDOR,
        SSTS_EEH_IR_AL_HABITACULO,
        SSTS_EEH_DENTRO,
        SSTS_PAC_INIT,
        SSTS_PAC_DECIDE_VECES,
        SSTS_PAC_PONIENDO_ANIMACION1,
        SSTS_PAC_PONIENDO_ANIMACION2,
        SSTS_PAC_FIN,
        SSTS_CANT_ESTADOS
    }

    /// <summary>
    /// MINV_NULO (0) is the default; MINV_INIT, MINV_REANUDA and MINV_EJEC_AHORA are 1, 2 and 3.
    /// </summary>
    private enum TModoInvasion
    {
        MINV_NULO,
        MINV_INIT,
        MINV_REANUDA,
        MINV_EJEC_AHORA
    }

    /// <summary>
    /// SSTV_CANT_ESTADOS is 8.
    /// </summary>
    private enum TSubEstadoInvasion
    {
        SSTV_NULO,
        SSTV_INV_YENDO_A_PUNTO,
        SSTV_INV_YENDO_A_TRANSFER,
        SSTV_INV_CORTANDO_ALAMBRADA,
        SSTV_INV_ENGANCHANDO_A_ALAMBRADA,
        SSTV_INV_ESPERANDO_GMOV_FALLADO,
        SSTV_INV_AGACHANDO,
        SSTV_INV_LEVANTANDO,
        SSTV_CANT_ESTADOS
    }

    /// <summary>
    /// SSTI_CANT_ESTADOS is 146; with this many members, inserting one in the middle renumbers
    /// every entry after it.
    /// </summary>
    private enum TSubEstadoIndep
    {
        SSTI_NULO,
        SSTI_DIS_ENCARANDO,
        SSTI_DIS_BUSCANDO,
        SSTI_DIS_MIRANDO_ALREDEDOR,
        SSTI_DIS_SIGUIENDO_PISTA,
        SSTI_DIS_DISPARANDO,
        SSTI_DIS_YENDO_A_TRANSFER,
        SSTI_DIS_APUNTANDO_FIJO,
        SSTI_DIS_BUSCANDOFALLADO_ENCARANDO,
        SSTI_DIS_BUSCANDO_SIGUIENDO_ZONA_PERDIDA,
        SSTI_DIQ_ENCARANDO,
        SSTI_DIQ_MIRANDO_FIJO,
        SSTI_DIQ_DISPARANDO,
        SSTI_DIQ_SALIENDO_DE_VENTANA,
        SSTI_DIQ_MIRANDO_ALREDEDOR,
        SSTI_DIF_ENCARANDO,
        SSTI_DIF_MIRANDO_FIJO,
        SSTI_DIF_DISPARANDO,
        SSTI_DIF_SALIENDO_DE_VENTANA,
        SSTI_DIF_CAMBIANDO_A_ARMA_PISTOLA,
        SSTI_DIM_ENCARANDO,
        SSTI_DIM_DISPARADOR,
        SSTI_ATA_YENDO_HASTA_ALEMAN_ATONTADO,
        SSTI_ATA_ESPERANDO_JUNTO_ALEMAN_ATONTADO,
        SSTI_ATV_YENDO_HASTA_CADAVER,
        SSTI_ATV_MIRANDO_MUERTO,
        SSTI_ATV_MIRANDO_ALREDEDOR,
        SSTI_ATC_YENDO_HASTA_PX,
        SSTI_ATC_YENDO_HASTA_CADAVER,
        SSTI_ATC_MIRANDO_CADAVER,
        SSTI_ATC_MIRANDO_ALREDEDOR,
        SSTI_ATC_DANDO_ALARMA,
        SSTI_ATC_YENDO_HASTA_ASESINO,
        SSTI_AEA_YENDO,
        SSTI_AEA_MIRANDO_ALREDEDOR,
        SSTI_FGP_YENDO,
        SSTI_FGP_MIRANDO_ALREDEDOR,
        SSTI_GAV_YENDO,
        SSTI_GAV_LANZANDO,
        SSTI_GAV_ESPERA_TRAS_LANZAR,
        SSTI_GAV_MIRANDO_ALREDEDOR,
        SSTI_GAV_REMATA_FAENA,
        SSTI_GAG_YENDO,
        SSTI_GAG_LANZANDO,
        SSTI_GAG_LANZANDO_POS,
        SSTI_GAG_ESPERA_TRAS_LANZAR,
        SSTI_GAG_MIRANDO_ALREDEDOR,
        SSTI_GAPDP_YENDO,
        SSTI_GAPDP_LANZANDO,
        SSTI_GAPDP_ESPERA_TRAS_LANZAR,
        SSTI_ATH_ENCARANDO,
        SSTI_ATH_DISPARANDO,
        SSTI_ATH_BUSCANDO,
        SSTI_ATH_MIRANDO_ALREDEDOR,
        SSTI_AHV_YENDO_HASTA_HAB,
        SSTI_AHV_EXAMINANDO,
        SSTI_AHV_MIRANDO_ALREDEDOR_HAB,
        SSTI_ATP_YENDO_HASTA_PISADA,
        SSTI_ATP_MIRANDO_LADOS,
        SSTI_ATP_ENCARANDO,
        SSTI_ATP_BUSCANDO,
        SSTI_AYS_ENCARANDO,
        SSTI_AYS_YENDO_HASTA_SONIDO,
        SSTI_AYS_MIRANDO_FIJO,
        SSTI_AYS_MIRANDO_LADOS,
        SSTI_AES_ENCARANDO,
        SSTI_AES_MIRANDO_FIJO,
        SSTI_ASE_ENCARANDO,
        SSTI_ASE_YENDO_HASTA_SENUELO,
        SSTI_ASE_MIRANDO_FIJAMENTE,
        SSTI_ASE_BUSCANDO_SENUELO,
        SSTI_ASE_ROMPIENDO_SENUELO,
        SSTI_ANI_ENCARANDO,
        SSTI_ANI_ESCUCHANDO_CHIVATAZO_DE_NINO,
        SSTI_ANV_YENDO_HASTA_NINO,
        SSTI_ANV_ECHANDO_CHARLA,
        SSTI_ATM_YENDO_HASTA_MISIONERO,
        SSTI_ATM_ECHANDO_CHARLA,
        SSTI_ATE_YENDO_HASTA_EXPLOSION,
        SSTI_ATE_MIRANDO_ALREDEDOR,
        SSTI_ATE_MIRANDO_FIJO,
        SSTI_ATD_YENDO_HASTA_SONIDO_DISPARO,
        SSTI_ATD_MIRANDO_ALREDEDOR,
        SSTI_ATD_MIRANDO_FIJO,
        SSTI_DIV_ENCARANDO,
        SSTI_DIV_MIRANDO_FIJO,
        SSTI_DIV_DISPARANDO,
        SSTI_ATD_FIJANDO_VISTA_EN_PERRO,
        SSTI_ATT_YENDO_HASTA_TABACO,
        SSTI_ATT_MIRANDO_FIJO,
        SSTI_ATT_COGIENDO_TABACO,
        SSTI_ATT_FUMA_PITILLO,
        SSTI_AVC_ARTILLERO_YENDO_A_CANON,
        SSTI_AVC_ARTILLERO_GIRANDO_CANON,
        SSTI_AVC_ARTILLERO_ENTRANDO_EN_CANON,
        SSTI_CAE_YENDO_A_ARMA,
        SSTI_CAE_HACIENDO_NADA,
        SSTI_CAE_ENCARANDO_ENEMIGO,
        SSTI_CAE_DISPARANDO,
        SSTI_CAE_ESPERANDO_TRAS_DISPARO,
        SSTI_CAE_BUSCANDO_ENEMIGO,
        SSTI_CAE_GIRANDO_HACIA_ANGULO_INICIAL,
        SSTI_CAE_GIRANDO_HACIA_SONIDO,
        SSTI_AIP_YENDO_A_PUNTO,
        SSTI_AIP_MIRANDO_ALREDEDOR,
        SSTI_ADD_IR_A_LA_CAMA,
        SSTI_ADD_DURMIENDO,
        SSTI_ADD_DESPERTANDO,
        SSTI_ADD_YENDO_ORIGEN_SONIDO,
        SSTI_ADD_MIRANDO_ALREDEDOR,
        SSTI_AEF_FIJA_VISTA,
        SSTI_AEF_MIRANDO_ALREDEDOR,
        SSTI_DDV_ALELADO_CORTO,
        SSTI_DDV_CAE_ATONTADO,
        SSTI_DDV_SE_MUERE,
        SSTI_DDV_MIRANDO_ALREDEDOR,
        SSTI_CET_YENDO,
        SSTI_CET_ENCARANDO,
        SSTI_CET_DESCOLGANDO,
        SSTI_CET_ESPERA_JUNTO_TELEFONO,
        SSTI_CET_COLGANDO,
        SSTI_CET_IR_PUNTO,
        SSTI_CET_ESPERA_FIN,
        SSTI_CBT_YENDO,
        SSTI_CBT_ESPERA_JUNTO_BOTELLA,
        SSTI_CBT_COGIENDO,
        SSTI_CBT_PIMPLANDO,
        SSTI_AAL_MAMONEO_INICIAL,
        SSTI_AAL_ACERCAMIENTO,
        SSTI_AAL_ATACA,
        SSTI_AAL_BUSCA_TARGET,
        SSTI_AAL_MIRANDO_ALREDEDOR,
        SSTI_AAL_MIRANDO_FIJO,
        SSTI_AAL_DANDO_ALARMA,
        SSTI_ATG_YENDO,
        SSTI_ATG_MIRANDO_ALREDEDOR,
        SSTI_ATM_DANDO_ALARMA,
        SSTI_ATM_ESPERANDO,
        SSTI_ATM_YENDO_A_PUNTO,
        SSTI_ATM_MIRANDO_ALREDEDOR,
        SSTI_DANDO_ALARMA_TARGET,
        SSTI_ATF_YENDO,
        SSTI_ATF_MIRANDO_ALREDEDOR,
        SSTI_ATF_AGACHANDOSE,
        SSTI_ATF_DANDO_ALARMA,
        SSTI_ENCOGIENDO_HOMBROS,
        SSTI_CANT_ESTADOS
    }

    /// <summary>
    /// Plain values 0, 1 and 2: FLASM_VA_A_SCRIPT | FLASM_VA_A_HERIDO would be 3, which names no
    /// member.
    /// </summary>
    private enum TFlagAlSaModo
    {
        FLASM_NULO,
        FLASM_VA_A_SCRIPT,
        FLASM_VA_A_HERIDO
    }

    /// <summary>
    /// Bits on an int, so one value can carry several exit options: FL_ALS_NO_ENFUNDA |
    /// FL_ALS_VA_A_ATONTADO = 0x11; values jump from 0x40 to 0x1000.
    /// </summary>
    private enum TFlagAlSalir
    {
        FL_ALS_NULO = 0,
        FL_ALS_NO_ENFUNDA = 1,
        FL_ALS_VA_HA_HERIDO = 2,
        FL_ALS_NO_ENFUNDA_VINIENDO_DE_SCRIPT = 4,
        FL_ALS_VA_A_EMPUJADO = 8,
        FL_ALS_VA_A_ATONTADO = 0x10,
        FL_ALS_VA_A_DESLUMBRADO = 0x20,
        FL_ALS_VA_A_EMBORRACHADO = 0x40,
        FL_ALS_NO_ATONTA = 0x1000,
        FL_ALS_NO_DISTRAIDO = 0x2000
    }

    /// <summary>
    /// Backed by uint because FL_MODO_HERIDO is bit 31 (0x80000000), which does not fit in a signed
    /// int; every member other than FL_NULO and FL_NO_PUEDE_MOVERSE is a single bit.
    /// </summary>
    private enum TFlags : uint
    {
        FL_NULO = 0u,
        FL_DEBE_ESTAR_QUIETO = 1u,
        FL_ES_FANTASMA = 2u,
        FL_PUEDE_SALIR_DEL_SITIO = 4u,
        FL_PUEDE_VOLVER_A_RUTA = 8u,
        FL_NO_ESCANEAR = 0x10u,
        FL_ESTA_INVADIENDO = 0x20u,
        FL_MODO_STANDBY = 0x40u,
        FL_SIGUE_MAPA_INVASION = 0x80u,
        FL_ATADO_Y_AMORDAZADO = 0x100u,
        FL_ATONTADO = 0x200u,
        FL_EMPUJADO = 0x400u,
        FL_ESCALANDO_CUANDO_HERIDO = 0x800u,
        FL_COGIDO_POR_ALIADO = 0x1000u,
        FL_SCRIPT_RECIBIDO = 0x2000u,
        FL_SSTS_SALIENDO = 0x4000u,
        FL_TRAMPA_CABLE = 0x8000u,
        FL_TRAMPA_FOSO = 0x10000u,
        FL_SI_BEBES_TE_NARCOTIZAS = 0x20000u,
        FL_NARCOTIZA_AL_RESTO = 0x40000u,
        FL_APAGA_LA_LINTERNA = 0x80000u,
        FL_LLAMADA_ACTIVA = 0x100000u,
        FL_PUNTO_DESTINO_TELEFONO = 0x200000u,
        FL_NARCOTIZADO = 0x400000u,
        FL_MIRAR_FOSO_CON_MUERTO = 0x800000u,
        FL_BOTELLA_RECIEN_COGIDA = 0x1000000u,
        FL_SSTS_DENTRO_HABITACULO = 0x2000000u,
        FL_NARCOTIZATE = 0x4000000u,
        FL_ATACAR_A_LECHES = 0x8000000u,
        // Read when the plane is seen again (EV_VEB_HAB_ALIADO); nothing sets it yet: the next free bit.
        FL_ALARMA_AL_REENCONTRAR_AVION = 0x10000000u,
        FL_MODO_HERIDO = 0x80000000u,
        /// <summary>
        /// Mask of six states: 0x100 ATADO_Y_AMORDAZADO + 0x200 ATONTADO + 0x400 EMPUJADO + 0x8000
        /// TRAMPA_CABLE + 0x10000 TRAMPA_FOSO + 0x400000 NARCOTIZADO = 0x418700; ANDing with it is
        /// non-zero when any is set, and a flag left out of this sum is not covered.
        /// </summary>
        FL_NO_PUEDE_MOVERSE = 0x418700u
    }

    /// <summary>
    /// Sequential values 0 to 3 with ETF_NULO as the default.
    /// </summary>
    private enum E_TRAMPA_FOSO
    {
        ETF_NULO,
        ETF_CAYENDO,
        ETF_DENTRO,
        ETF_SALIENDO
    }

    /// <summary>
    /// Sequential, not bits: FTF_SET_TRAMPA_MATA is 3, the same number as FTF_TRAMPA_ASESINA |
    /// FTF_PENDIENTE_DE_MORIR.
    /// </summary>
    private enum F_TRAMPA_FOSO
    {
        FTF_NULO,
        FTF_TRAMPA_ASESINA,
        FTF_PENDIENTE_DE_MORIR,
        FTF_SET_TRAMPA_MATA
    }

    /// <summary>
    /// Bits 1, 2, 4 and 8, so several can be set at once; FDV_NULO (0) means none.
    /// </summary>
    private enum F_DDV
    {
        FDV_NULO = 0,
        FDV_CAYENDO = 1,
        FDV_EN_SUELO = 2,
        FDV_LEVANTANDOSE = 4,
        FDV_MIRANDO_ALREDEDOR = 8
    }

    /// <summary>
    /// F_PON_AMBOS is 3, equal to F_PON_ANIM | F_SET_TIMER, so a bit test for either of those also
    /// matches it.
    /// </summary>
    private enum ECTC
    {
        F_NULO,
        F_PON_ANIM,
        F_SET_TIMER,
        F_PON_AMBOS
    }

    /// <summary>
    /// Values 0 to 7 in listed order, ATN_DE_PIE being the default and ATN_FIN the highest.
    /// </summary>
    private enum TAtontadoStage
    {
        ATN_DE_PIE,
        ATN_ARRODILLADO,
        ATN_TUMBADO,
        ATN_ESTAR_ATONTADO,
        ATN_LEVANTANDOSE,
        ATN_PREPARA_SORPRENDIDO,
        ATN_MIRANDO_SORPRENDIDO,
        ATN_FIN
    }
}
