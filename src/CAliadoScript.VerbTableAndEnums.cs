using UnityEngine;



//===========================================================================//
//
//  Se ejecutan en los Bati
//
//===========================================================================//
public partial class CAliadoScript:CCompor
{
    /// <summary>
    /// Indexed by the integer value of a command verb, so every verb value must be below 358 or the
    /// assignments in InicializaTablaVerboAS throw. Slots that are never assigned keep the enum
    /// default, which is whatever IdAS.Val has at zero.
    /// </summary>
    public static IdAS.Val[] TablaVerboAS = new IdAS.Val [358];

    //-----------------------------------------------------------------------//
    // InicializaTablaVerboAS()                                              //
    //-----------------------------------------------------------------------//
    public static void InicializaTablaVerboAS()
    {
        // The trailing numbers record each verb's integer value. Keep them in step with
        // TOrdenUsuario.Verbo when verbs are renumbered, because each one is also the array slot
        // being written.
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_NULO] = IdAS.Val.ID_AS_NULO;                         //  0
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR]     = IdAS.Val.ID_AS_GOTO;                                   // 21
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_AVANZA_SEGUN_PAD]     = IdAS.Val.ID_AS_GOTO;                                   // 22
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO]   = IdAS.Val.ID_AS_GOTO;                             // 20
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_USA_ESCALA]     = IdAS.Val.ID_AS_USAR_ESCALA;                      // 63
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_USA_ACCESO_A_ESCALA]   = IdAS.Val.ID_AS_USAR_ESCALA;                      // 64
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_BAJA_ESCALA]   = IdAS.Val.ID_AS_USAR_ESCALA;              // 67
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA]   = IdAS.Val.ID_AS_USAR_ESCALA;             // 65
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_SUBE_ESCALA]   = IdAS.Val.ID_AS_USAR_ESCALA;           // 66
        // At 352 this is the highest verb mapped here, close to the 358-slot limit of the table.
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_USA_ESCALA_CON_PAD]   = IdAS.Val.ID_AS_USAR_ESCALA;               // 352
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_USA_TRANSFER]   = IdAS.Val.ID_AS_USAR_TRANSFER;                  // 43
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_AGACHATE] = IdAS.Val.ID_AS_CAMBIAR_POSTURA;                        // 23
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_LEVANTATE]     = IdAS.Val.ID_AS_CAMBIAR_POSTURA;                        // 24
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_AGACHA_LEVANTA]    = IdAS.Val.ID_AS_CAMBIAR_POSTURA;                        // 25
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_PONTE_DEPIE]   = IdAS.Val.ID_AS_CAMBIAR_POSTURA;               // 145
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_TUMBATE]   = IdAS.Val.ID_AS_CAMBIAR_POSTURA;        // 146
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_ARRODILLATE]   = IdAS.Val.ID_AS_CAMBIAR_POSTURA;                        // 147
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_PARAPETATE_ABAJO]   = IdAS.Val.ID_AS_CAMBIAR_POSTURA;           // 148
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_PARAPETATE_DE_PIE]   = IdAS.Val.ID_AS_CAMBIAR_POSTURA;           // 149
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_MANDA_QUE_TE_SIGA]   = IdAS.Val.ID_AS_GUIA;                                   // 161
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_MANDA_QUE_ESPERE]  = IdAS.Val.ID_AS_GUIA;                                   // 162
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_USA_RADIO]   = IdAS.Val.ID_AS_USAR_RADIO;                          // 222
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR]   = IdAS.Val.ID_AS_ABRIR_PUERTA_INTERIOR;             // 219
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO]   = IdAS.Val.ID_AS_ENTRAR_EN_VEHICULO;          // 27
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_ACTUAR_SOBRE]   = IdAS.Val.ID_AS_ACTUAR_SOBRE;                      // 342
        // This verb sends the character to the same routine as ABRE_PUERTA, not to a routine of
        // its own.
        TablaVerboAS[(int)TOrdenUsuario.Verbo.Val.V_ABRE_CON_LLAVE]   = IdAS.Val.ID_AS_ABRIR_PUERTA_INTERIOR;              // 191
    }


    //-----------------------------------------------------------------------//
    // BuscaASPorVerbo()                                                     //
    //-----------------------------------------------------------------------//
    static IdAS.Val BuscaASPorVerbo( TOrdenUsuario.Verbo.Val Verbo)
    {
        // An out-of-range verb, negative or at least 358, returns ID_AS_NULO instead of throwing,
        // so callers get the null routine for unknown commands.
        IdAS.Val anIdAS = IdAS.Val.ID_AS_NULO;

        if( (int)Verbo>=0 && ((int)Verbo<TablaVerboAS.Length))
            anIdAS = TablaVerboAS[(int)Verbo];

        return anIdAS;
    }

    //-----------------------------------------------------------------------//
    // FindTokenASPorId()                                                    //
    //-----------------------------------------------------------------------//
    public static string FindTokenASPorId( IdAS.Val _anIdAS)
    {
        string atokASBuscado = null;

        // The bounds check makes an unknown or out-of-range id return null rather than throw. A
        // caller must handle both null and the empty string that slot 0 holds.
        if( (int)_anIdAS>=0 && (int)_anIdAS<s_azTablaASs.Length)
            atokASBuscado = s_azTablaASs[(int)_anIdAS];

        return atokASBuscado;
    }

    /// <summary>
    /// The position of each name must equal the integer value of its IdAS.Val id, because
    /// FindTokenASPorId indexes this array directly. Adding or reordering ids without updating this
    /// list returns the wrong routine name. For example, ID_AS_GOTO must sit at index 1 to resolve
    /// to "ASGoTo".
    /// </summary>
    internal static readonly string[] s_azTablaASs =
    {
        "",
        "ASGoTo",
        "ASUsarEscala",
        "ASUsarTransfer",
        "ASCambiarPostura",
        "ASGuia",
        "ASUsarRadio",
        "ASAbrirPuertaInterior",
        "ASEntrarEnVehiculo",
        "ASActuarSobre",
    };

    //-----------------------------------------------------------------------//
    //  TTipoAtontamiento                                                    //
    //-----------------------------------------------------------------------//
    enum TTipoAtontamiento
    {
        TA_NINGUNO              = 0,
        TA_ATONTADO             = 1,
        TA_EMPUJADO             = 2,
        TA_NARCOTIZADO          = 3
    }

    private enum ETIPO_CHUSMA
    {
        TCH_NULO                        = 0,
        TCH_ALEMAN                      = 1,
        TCH_ALIADO_NORMAL               = 2,
        TCH_ALIADO_BAZOKA               = 3,
        TCH_ALIADO_PRISIONERO           = 4,
        TCH_ALIADO_PRISIONERO_LIBERADO  = 5,
        TCH_RYAN                        = 6,
        TCH_CIVIL                       = 7,
        TCH_CIVIL_ALEMAN                = 8,
        TCH_CIVIL_MANEJABLE             = 9,
        TCH_CIVIL_CON_INVENTARIO        = 10
    }

    /// <summary>
    /// These are bit masks combined into a uint, so each constant must occupy a distinct bit. Bits
    /// 27 to 29 are unused here.
    /// </summary>
    private static class FLAGS_CHUSMA
    {
        public const uint FCH_NULO                  = 0;
        public const uint FCH_PRISIONERO            = 1<<0;                     // Pone la cara de curioso y no dispara
        public const uint FCH_TIENE_ARMA            = 1<<1;                     // Chusma alemana
        public const uint FCH_EXAMINABLE            = 1<<2;                     // Se puede examinarse
        public const uint FCH_ATADO                 = 1<<3;                     // Chusma atada
        public const uint FCH_NO_MANEJABLE_HASTA_INTERACTUAR = 1<<4;            // No se puede chuparse hasta que le hacen algo
        public const uint FCH_LE_HAN_PUESTO_O_QUITADO_DISFRAZ =  1<<5;          // Se le ha puesto o quitado el disfraz -> No debe ser atonta'o!!!
        public const uint FCH_INVISIBLE                       =  1<<6;          // Invisible
        public const uint FCH_NO_MANEJABLE                    =  1<<7;          // No se puede usar
        public const uint FCH_NO_HACE_RUIDO                   =  1<<8;          // No se ponen las flags vDONDE_SUENA, no lo oyen los alemanes
        public const uint FCH_EMPIEZA_SIN_ARMA                =  1<<9;          // Una vez desarmado, no vuelve a recuperar su arma. (Un aliado prisionero, por ejemplo).
        public const uint FCH_HAS_SIDO_LIBERADO               =  1<<10;         // Si el prisionero ha sido liberado.
        public const uint FCH_ARMA_INSERTADA_SACADA_INV       =  1<<11;         // El aliado lleva un arma en las manos que ha sido insertada/sacada desde el inventario.
        public const uint FCH_EN_MODO_ATAQUE                  =  1<<12;         // Indica que está o no en modo de ataque.
        /// <summary>
        /// Set this when the user gave the order, so that the combat orders run without a preamble
        /// of sight checks.
        /// </summary>
        public const uint FCH_ORDEN_DE_INTERFACE              =  1<<13;         // Se pone a 1 cuando una orden 'manda_a_posición' fue realizada por el usuario
                                                                                // porque en esta se ejecutan íntegramente las órdenes del combate y no pueden
                                                                                // tener un prelambel de vean esto, vean aquello.
        public const uint FCH_TEST_DE_DISTANCIA               =  1<<14;         // Distinto de FCH_ORDEN_DE_INTERFACE porque en este caso se comprueba la distancia manual.
        public const uint FCH_ARRANCA_INVISIBLE               =  1<<15;         // El personaje es invisible
        public const uint FCH_PARAMETRICO                     =  1<<16;         // Un personaje paramétrico es como los alemanes de la muestra o los palmeros que no disparan ni nada.
        public const uint FCH_VISTA_GLOBAL                    =  1<<17;         // 'vista_a(TODOS), obliga a generar la variable vGLOBAL_DONDE_MIRA que usarán los prisioneros.
        public const uint FCH_ATONTADO                        =  1<<18;         // Atontao pero no atado y amordazao.
        public const uint FCH_MUERTO                          =  1<<19;         // Personaje (chusma) con la que se ha pegado un traidor.
        public const uint FCH_ATADO_Y_AMORDAZADO              =  1<<20;         // Atado y amordazao.
        public const uint FCH_HUYENDO_ZONA_ATROPELLO          =  1<<21;         // El personaje va huyendo de la zona donde ha dejado un interrutor de atropello.
        public const uint FCH_INMORTAL                        =  1<<22;         // El personaje no puede morir
        public const uint FCH_PUEDE_DISFRAZARSE               =  1<<23;         // El personaje (normalmente un civil) puede disfrazarse.
        public const uint FCH_PON_VISIBLE                     =  1<<24;         // Indica si la chusma debe o no hacerse invisible cuando sea recluída en una zona de celda.
        public const uint FCH_PON_NO_MANEJABLE                =  1<<25;         // Indica si la chusma debe o no hacerse abducible cuando sea recluída en una zona de celda.
        public const uint FCH_MINUSVALIDO                     =  1<<26;         // Personaje minusválido.
        /// <summary>
        /// This needs the 1u suffix because bit 31 does not fit in a signed int; 1&lt;&lt;31 would
        /// give a negative int instead of a uint.
        /// </summary>
        public const uint FCH_HERIDO                          = 1u<<31;                 // Ryan only: Ryan está prácticamente muerto de una bala que le han pegado, no puede moverse, está como atontado. Ojo se usa fRYAN_PONIENDO_ANIM_BAJA para determinar si Ryan ya ha recibido la posición de herido. Cuando Ryan muere de verdad la puñetera flag sigue activada.
        /// <summary>
        /// This uses bit 30 and sits out of order after bit 31, so check both before claiming a new
        /// high bit.
        /// </summary>
        public const uint FCH_IMPACTO_RECIBIDO                = 1<<30;          // Este personaje esta sufriendo un impacto
    }

    enum TEstadoScript
    {
        STS_NULO,
        STS_EJECUTANDO_LINEAS_SCRIPT,
        STS_ESPERANDO,
        STS_YENDO_A_POSICION,
        STS_DISPARANDO,
        STS_SIGUIENDO_RUTA,
        STS_CAMBIANDO_DE_ESTADO_LOGICO,
        STS_ANGULANDOSE,
        STS_APOSTANDOSE,
        STS_YENDO_ENGANCHANDOSE_A_POSICION,
        STS_ENGANCHANDOSE_A_POSICION,
        STS_VIGILANDO_ZONA,
        STS_PON_ANIM_COSTUMBRISTA,
        STS_LANZANDO_SECUENCIA,
        STS_EMERGIENDO,
        /// <summary>
        /// STS_CANT_ESTADOS counts the states, so it must stay last. Any table sized by it depends
        /// on the new states being added before it.
        /// </summary>
        STS_CANT_ESTADOS
    };

    enum TSubEstadoScript
    {
        SSTS_NULO,
        SSTS_YAP_YENDO,
        SSTS_YAP_GIRANDO,
        SSTS_DIS_ASOMANDOSE,
        SSTS_DIS_ENCARANDO,
        SSTS_DIS_DISPARANDO,
        SSTS_DIS_ENFUNDANDO,
        SSTS_APO_YENDO_A_VENTANA,
        SSTS_APO_ENCARANDOSE,
        SSTS_APO_APOSTANDOSE,
        SSTS_VIG_VIGILANDO,
        SSTS_VIG_ESPERANDO,
        SSTS_VIG_DESENFUNDANDO,
        SSTS_VIG_DISPARANDO,
        SSTS_VIG_ENFUNDANDO,
        SSTS_PAC_INIT,
        SSTS_PAC_INIT_ANIMACIONES_CENTRALES,
        SSTS_PAC_PONIENDO_ANIMACION1,
        SSTS_PAC_PONIENDO_ANIMACION2,
        SSTS_PAC_PONIENDO_TRANSICION1,
        SSTS_PAC_PONIENDO_TRANSICION2,
    };


    enum TModoGlobal
    {
        MOD_NULO,
        MOD_INICIO,
        MOD_SCRIPT,
        MOD_INDEPENDIENTE,
        MOD_EJECUTANDO_ORDEN,
        MOD_MUERTO,
        MOD_ATONTADO,
        MOD_ATADO_Y_AMORDAZADO,
        MOD_HUYENDO_ZONA_ATROPELLO,
        /// <summary>
        /// MOD_CANT_MODOS counts the modes, so it must stay last in the enum.
        /// </summary>
        MOD_CANT_MODOS
    };

    enum TEstadoEjecutandoOrden
    {
        STE_NULO,
        STE_EJECUTANDO_ORDEN_AS,					// Estamos ejecutando una orden AS
        STE_CANT_ESTADOS
    };

    enum TSubEstadoEjecutandoOrden
    {
        SSTE_NULO,
        SSTE_CANT_ESTADOS
    };

    // Sub-Estados del modo independientes
    enum TSubEstadoIndep
    {
        SSTI_NULO,
        SSTI_APO_CAMBIA_POSTURA,
        SSTI_APO_ESPERA,
        SSTI_APO_GIRA_POS_INICIAL,
        SSTI_APO_DISPARA_DESENFUNDA,
        SSTI_APO_ESPERA_FIN_DISPARO,
        SSTI_APO_DISPARA_ESPERA_ENFUNDADO,
        SSTI_APO_GIRA_HACIA_POS,
        SSTI_APO_PAUSA_DESPUES_DISPARO_GIRO,
        SSTI_APV_YENDO_A_VENTANA,
        SSTI_APV_GIRANDO_HACIA_VENTANA,

        SSTI_APV_CAMBIANDO_A_VENTANA_ABAJO,
        SSTI_APV_DESENFUNDANDO,
        SSTI_APV_ESPERANDO_A_CUBIERTO,
        SSTI_APV_DE_CUBIERTO_A_DESCUBIERTO,
        SSTI_APV_ESPERANDO_A_DESCUBIERTO,
        SSTI_APV_DE_DESCUBIERTO_A_CUBIERTO,
        SSTI_APV_GIRANDO,
        SSTI_APV_ESPERAR_ANTES_DE_VOLVER_A_VENTANA,

        SSTI_DIS_ENCARANDO,
        SSTI_DIS_DISPARANDO,
        SSTI_DIS_ESPERANDO_DESENFUNDADO,
        SSTI_DIS_ENFUNDANDO,
        SSTI_MAB_ENCARANDO,
        SSTI_MAB_DISPARANDO,
        SSTI_DI2_DESENFUNDANDO,
        SSTI_DI2_DISPARA,
        SSTI_DI2_ESPERA,
        SSTI_DI2_BUSCA,
        SSTI_GHS_ESPERA_FIN_GIRO,
        SSTI_GHS_BUSCA,
        SSTI_GHS_FIN,
        SSTI_PRI_INACTIVO,							// NO usado por Alemanes
        SSTI_PRI_LIBERADO,							// NO usado por Alemanes
        SSTI_PRI_BUSCA_AMIGOS,						    		// NO usado por Alemanes
        SSTI_PRI_VE_A_LIBERAR_PRISIONERO,			// NO usado por Alemanes
        SSTI_PRI_ESPERA_ANTES_DE_LIBERAR,			// NO usado por Alemanes
        /// <summary>
        /// SSTI_CANT_ESTADOS counts the independent sub-states, so new values go before it. The
        /// blank lines separate the groups of sub-states by their prefix.
        /// </summary>
        SSTI_CANT_ESTADOS
    };

    public enum TEstadoMuerte
    {
        MUERTE_INACTIVO,							// NO usadas por Alemanes
        MUERTE_SIENDO_HERIDO,						// NO usadas por Alemanes
        MUERTE_CUMPLIDO								// NO usadas por Alemanes
    };

    /// <summary>
    /// These values are bit flags, so events can be OR-ed together. EV_NULO is bit 0 rather than
    /// zero, so it cannot test for "no event". EV_CAMBIO_A_MODO_NO_AGRESIVO sits far up at bit 28,
    /// leaving room for new events below it.
    /// </summary>
    enum EV_DISPARA_SONIDO
    {
        EV_NULO							= 1<<0, 	// DISPARA
        EV_TARGET_LOST					= 1<<1, 	// DISPARA
        EV_TARGET_VISTO					= 1<<2, 	// DISPARA
        EV_CAMBIO_TARGET				= 1<<3,
        EV_SONIDO_OIDO					= 1<<4, 	// DISPARA
        EV_MAX_ESPERA					= 1<<5,
        EV_HAS_SIDO_LIBERADO			= 1<<6,
        EV_PRISIONERO_VISTO				= 1<<7,
        EV_CAMBIO_A_MODO_NO_AGRESIVO	= 1<<28,
    };

    enum TEstadosAtontado
    {
        ATN_NULO,
        ATN_DE_PIE,
        ATN_ARRODILLADO,
        ATN_TUMBADO,
        ATN_ATONTADO,
        ATN_SALIENDO_ATONTAMIENTO,
        ATN_FIN
    };

    enum TEstadosAtadoYAmordazado
    {
        AYA_NULO,
        AYA_SIENDO_ATADO,
        AYA_ESTANDO_ATADO,
        AYA_SIENDO_DESATADO,
        AYA_FIN
    };

    enum TEstadoIndep
    {
        STI_NULO,									// Ninguno
        STI_HACIENDO_NADA,
        STI_APOSTADO,
        STI_APOSTADO_VENTANA,						// En la ventana
        STI_DISPARANDO,								// Disparando
        STI_RYAN_RETORCIENDOSE_DE_DOLOR,			// NO usado por Alemanes
        STI_RYAN_SIENDO_CURADO,						// NO usado por Alemanes
        STI_MATANDO_A_BICHO,						// NO usado por Alemanes
        STI_DISPARA,								// NO usado por Alemanes
        STI_GIRA_HACIA_SONIDO,						// NO usado por Alemanes
        STI_PRISIONERO,								// NO usado por Alemanes
        STI_HUYENDO_DESPUES_DE_VER_MUERTO,			// NO usado por Alemanes
        STI_ESPERANDO_VOLVER_SCRIPT,				// NO usado por Alemanes
        STI_HUYENDO_DISFRAZADO_DISIMULADAMENTE,		// NO usado por Alemanes
        STI_ESPERANDO_PARA_PONERSE_EL_DISFRAZ,		// NO usado por Alemanes
        STI_CANT_ESTADOS
    };

    /// <summary>
    /// The wait-length selectors take their implicit values starting at 0.
    /// </summary>
    enum TTiempoEspera
    {
        TIEMPO_ESPERA_CORTO,
        TIEMPO_ESPERA_NORMAL,
    };
}
