/// <summary>
/// Maps a weapon identifier or weapon creature type to the macro name and type used to spawn that
/// weapon, and creates the weapon in an owner's inventory. pBicho_2_Tipo turns the owner's creature
/// type, its side and the Japanese and parametric options into a bit key. BuscaPorID_Arma and
/// BuscaPorTPB_Arma then scan the fixed table TC for the first row with that key and the requested
/// weapon. The public converters return that row's macro name, type or identifier.
/// CreaArmaEnInventario uses the first two to build and load a macro text, then inserts the created
/// object into the owner's inventory. The variants taking an animation name first resolve the
/// weapon identifier through IdentificacionAni.
/// </summary>
public static class ArmaInventario
{
    // Flags
    private const uint F_NULO = 0x0;
    /// <summary>
    /// Bit values combined into table keys: one bit for the owner kind (F_NORMAL or F_CHUSMA), one
    /// for the side (F_ALIADO, F_ALEMAN or F_JAPONES), plus F_PARAMETRICO when the caller asks for
    /// it.
    /// </summary>
    private const uint F_NORMAL = 0x1;
    private const uint F_CHUSMA = 0x2;
    private const uint F_ALIADO = 0x4;
    private const uint F_ALEMAN = 0x8;
    private const uint F_JAPONES = 0x10;
    /// <summary>
    /// Only chusma keys carrying this bit have rows in TC, so a normal owner looked up with the
    /// parametric option finds nothing.
    /// </summary>
    private const uint F_PARAMETRICO = 0x20;
    /// <summary>
    /// Only used in the key built for a null owner; no row contains this bit, so a lookup with such
    /// a key always fails.
    /// </summary>
    private const uint F_TPB_DESCONOCIDO = 0x10000000;
    /// <summary>
    /// Added when the owner's side is neither 0 nor 1; no row carries it either, so any lookup for
    /// such an owner fails.
    /// </summary>
    private const uint F_BANDO_DESCONOCIDO = 0x20000000;
    // Combinaciones
    private const uint F_NORMAL_ALIADO = (F_NORMAL | F_ALIADO);
    /// <summary>
    /// These combinations are the exact keys stored in TC; lookups compare with ==, so a key built
    /// by pBicho_2_Tipo must equal one of them bit for bit.
    /// </summary>
    private const uint F_NORMAL_ALEMAN = (F_NORMAL | F_ALEMAN);
    private const uint F_NORMAL_JAPONES = (F_NORMAL | F_JAPONES);
    private const uint F_CHUSMA_ALIADO = (F_CHUSMA | F_ALIADO);
    private const uint F_CHUSMA_ALEMAN = (F_CHUSMA | F_ALEMAN);
    private const uint F_CHUSMA_JAPONES = (F_CHUSMA | F_JAPONES);
    private const uint F_CHUSMA_PARAMETRICO_ALIADO = (F_CHUSMA_ALIADO | F_PARAMETRICO);
    /// <summary>
    /// Example: 0x2 | 0x8 | 0x20 = 0x2A, the key of a parametric chusma owner on side 1 that is not
    /// Japanese.
    /// </summary>
    private const uint F_CHUSMA_PARAMETRICO_ALEMAN = (F_CHUSMA_ALEMAN | F_PARAMETRICO);
    private const uint F_CHUSMA_PARAMETRICO_JAPONES = (F_CHUSMA_JAPONES | F_PARAMETRICO);
    // Estructuras
    private class TABLA_CORRESPONDENCIA
    {
        /// <summary>
        /// Full flag key of the owner this row applies to, compared for equality with the result of
        /// pBicho_2_Tipo.
        /// </summary>
        public uint uTipoBicho;
        /// <summary>
        /// Creature type of the weapon object; returned by ARMINV_IdArmaToIdBicho and used as the
        /// search field in BuscaPorTPB_Arma.
        /// </summary>
        public TipoBicho TPB_Arma;
        /// <summary>
        /// Search field for BuscaPorID_Arma and the value returned by ARMINV_TPBArma_2_IdArma;
        /// several keys share an identifier, e.g. all six non-parametric bazooka rows use
        /// ARMA_ALIADO_BAZOOKA.
        /// </summary>
        public IdArma.Val IDA;
        /// <summary>
        /// Written as the macro name right after MACRO in the text that CreaArmaEnInventario loads.
        /// </summary>
        public string pszMacro;
    };
    /// <summary>
    /// Rows are grouped by weapon, with one row per key within each group; the searches stop at the
    /// first match, so a repeated key and weapon pair would never reach the later row. The result
    /// depends on the key: ARMA_ALEMAN_PISTOLA with key F_NORMAL_JAPONES gives
    /// STR_PISTOLAMACRO_JAPONESA, but with F_CHUSMA_ALEMAN it matches no row, because that key's
    /// pistol row holds ARMA_ALIADOSCRIPT_PISTOLA.
    /// </summary>
    private static TABLA_CORRESPONDENCIA[] TC = new TABLA_CORRESPONDENCIA[]
    {
        // PISTOLA
        //		uTipoBicho                    TPB_Arma                 IDA                                    pszMacro

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_ALIADO,    TPB_Arma = TipoBicho.TPB_PISTOLA,    IDA = IdArma.Val.ARMA_ALIADO_PISTOLA,           pszMacro = STR_PISTOLAMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_ALEMAN,    TPB_Arma = TipoBicho.TPB_PISTOLA,    IDA = IdArma.Val.ARMA_ALEMAN_PISTOLA,           pszMacro = STR_PISTOLAMACRO_ALEMANA},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_JAPONES,   TPB_Arma = TipoBicho.TPB_PISTOLA,    IDA = IdArma.Val.ARMA_ALEMAN_PISTOLA,           pszMacro = STR_PISTOLAMACRO_JAPONESA},

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_ALIADO,    TPB_Arma = TipoBicho.TPB_PISTOLA,    IDA = IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA,     pszMacro = STR_PISTOLAMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_ALEMAN,    TPB_Arma = TipoBicho.TPB_PISTOLA,    IDA = IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA,     pszMacro = STR_PISTOLAMACRO_ALEMANA},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_JAPONES,   TPB_Arma = TipoBicho.TPB_PISTOLA,    IDA = IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA,     pszMacro = STR_PISTOLAMACRO_JAPONESA},

        // RIFLE
        //		uTipoBicho                    TPB_Arma                       IDA                                    pszMacro

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_ALIADO,    TPB_Arma = TipoBicho.TPB_RIFLE,      IDA = IdArma.Val.ARMA_ALIADO_FUSIL,             pszMacro = STR_RIFLEMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_ALEMAN,    TPB_Arma = TipoBicho.TPB_RIFLE,      IDA = IdArma.Val.ARMA_ALEMAN_FUSIL,             pszMacro = STR_RIFLEMACRO_ALEMANA},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_JAPONES,   TPB_Arma = TipoBicho.TPB_RIFLE,      IDA = IdArma.Val.ARMA_ALEMAN_FUSIL,             pszMacro = STR_RIFLEMACRO_JAPONESA},

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_ALIADO,    TPB_Arma = TipoBicho.TPB_RIFLE,      IDA = IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL,       pszMacro = STR_RIFLEMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_ALEMAN,    TPB_Arma = TipoBicho.TPB_RIFLE,      IDA = IdArma.Val.ARMA_ALEMAN_FUSIL,             pszMacro = STR_RIFLEMACRO_ALEMANA},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_JAPONES,   TPB_Arma = TipoBicho.TPB_RIFLE,      IDA = IdArma.Val.ARMA_ALEMAN_FUSIL,             pszMacro = STR_RIFLEMACRO_JAPONESA},

        // METRALLETA
        //		uTipoBicho                    TPB_Arma                       IDA                                    pszMacro

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_ALIADO,    TPB_Arma = TipoBicho.TPB_METRALLETA, IDA = IdArma.Val.ARMA_ALEMAN_Z,                 pszMacro = STR_ZMACRO_ALEMANA},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_ALEMAN,    TPB_Arma = TipoBicho.TPB_METRALLETA, IDA = IdArma.Val.ARMA_ALEMAN_Z,                 pszMacro = STR_ZMACRO_ALEMANA},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_JAPONES,   TPB_Arma = TipoBicho.TPB_METRALLETA, IDA = IdArma.Val.ARMA_ALEMAN_Z,                 pszMacro = STR_ZMACRO_ALEMANA},

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_ALIADO,    TPB_Arma = TipoBicho.TPB_METRALLETA, IDA = IdArma.Val.ARMA_ALEMAN_Z,                 pszMacro = STR_ZMACRO_ALEMANA},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_ALEMAN,    TPB_Arma = TipoBicho.TPB_METRALLETA, IDA = IdArma.Val.ARMA_ALEMAN_Z,                 pszMacro = STR_ZMACRO_ALEMANA},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_JAPONES,   TPB_Arma = TipoBicho.TPB_METRALLETA, IDA = IdArma.Val.ARMA_ALEMAN_Z,                 pszMacro = STR_ZMACRO_ALEMANA},

        // RIFLE FRANCES
        //		uTipoBicho                    TPB_Arma                       IDA                                    pszMacro

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_ALIADO,    TPB_Arma = TipoBicho.TPB_RIFLEFRANCO,IDA = IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO,       pszMacro = STR_RIFLEFRANCOMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_ALEMAN,    TPB_Arma = TipoBicho.TPB_RIFLEFRANCO,IDA = IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO,       pszMacro = STR_RIFLEFRANCOMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_JAPONES,   TPB_Arma = TipoBicho.TPB_RIFLEFRANCO,IDA = IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO,       pszMacro = STR_RIFLEFRANCOJAPOMACRO},

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_ALIADO,    TPB_Arma = TipoBicho.TPB_RIFLEFRANCO,IDA = IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO,       pszMacro = STR_RIFLEFRANCOMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_ALEMAN,    TPB_Arma = TipoBicho.TPB_RIFLEFRANCO,IDA = IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO,       pszMacro = STR_RIFLEFRANCOMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_JAPONES,   TPB_Arma = TipoBicho.TPB_RIFLEFRANCO,IDA = IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO,       pszMacro = STR_RIFLEFRANCOJAPOMACRO},

        // ARPON
        //		uTipoBicho                    TPB_Arma                       IDA                                    pszMacro

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_ALIADO,    TPB_Arma = TipoBicho.TPB_ARPON,      IDA = IdArma.Val.ARMA_ALIADO_ARPON,             pszMacro = STR_ARPONMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_ALEMAN,    TPB_Arma = TipoBicho.TPB_ARPON,      IDA = IdArma.Val.ARMA_ALEMAN_ARPON,             pszMacro = STR_ARPONMACRO_ALEMANA},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_JAPONES,   TPB_Arma = TipoBicho.TPB_ARPON,      IDA = IdArma.Val.ARMA_ALEMAN_ARPON,             pszMacro = STR_ARPONMACRO_ALEMANA},

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_ALIADO,    TPB_Arma = TipoBicho.TPB_ARPON,      IDA = IdArma.Val.ARMA_ALIADO_ARPON,             pszMacro = STR_ARPONMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_ALEMAN,    TPB_Arma = TipoBicho.TPB_ARPON,      IDA = IdArma.Val.ARMA_ALEMAN_ARPON,             pszMacro = STR_ARPONMACRO_ALEMANA},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_JAPONES,   TPB_Arma = TipoBicho.TPB_ARPON,      IDA = IdArma.Val.ARMA_ALEMAN_ARPON,             pszMacro = STR_ARPONMACRO_ALEMANA},

        // BAZOOKA
        //		uTipoBicho                    TPB_Arma                       IDA                                    pszMacro

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_ALIADO,    TPB_Arma = TipoBicho.TPB_BAZOOKA,    IDA = IdArma.Val.ARMA_ALIADO_BAZOOKA,           pszMacro = STR_BAZOOKAMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_ALEMAN,    TPB_Arma = TipoBicho.TPB_BAZOOKA,    IDA = IdArma.Val.ARMA_ALIADO_BAZOOKA,           pszMacro = STR_BAZOOKAMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_JAPONES,   TPB_Arma = TipoBicho.TPB_BAZOOKA,    IDA = IdArma.Val.ARMA_ALIADO_BAZOOKA,           pszMacro = STR_BAZOOKAMACRO},

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_ALIADO,    TPB_Arma = TipoBicho.TPB_BAZOOKA,    IDA = IdArma.Val.ARMA_ALIADO_BAZOOKA,           pszMacro = STR_BAZOOKAMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_ALEMAN,    TPB_Arma = TipoBicho.TPB_BAZOOKA,    IDA = IdArma.Val.ARMA_ALIADO_BAZOOKA,           pszMacro = STR_BAZOOKAMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_JAPONES,   TPB_Arma = TipoBicho.TPB_BAZOOKA,    IDA = IdArma.Val.ARMA_ALIADO_BAZOOKA,           pszMacro = STR_BAZOOKAMACRO},

        // GRANADAS DE GRANADERO
        //      uTipoBicho                    TPB_Arma                              IDA                                    pszMacro

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_ALIADO,    TPB_Arma = TipoBicho.TPB_GRANADA_GRANADERO, IDA = IdArma.Val.ARMA_ALIADO_GRANADA_GRANADERO,  pszMacro = STR_GRANADA_GRANADERO_MACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_ALEMAN,    TPB_Arma = TipoBicho.TPB_GRANADA_GRANADERO, IDA = IdArma.Val.ARMA_ALEMAN_GRANADA_GRANADERO,  pszMacro = STR_GRANADA_GRANADERO_MACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_NORMAL_JAPONES,   TPB_Arma = TipoBicho.TPB_GRANADA_GRANADERO, IDA = IdArma.Val.ARMA_ALEMAN_GRANADA_GRANADERO,  pszMacro = STR_GRANADA_GRANADERO_MACRO},

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_ALIADO,    TPB_Arma = TipoBicho.TPB_GRANADA_GRANADERO, IDA = IdArma.Val.ARMA_ALIADO_GRANADA_GRANADERO,  pszMacro = STR_GRANADA_GRANADERO_MACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_ALEMAN,    TPB_Arma = TipoBicho.TPB_GRANADA_GRANADERO, IDA = IdArma.Val.ARMA_ALEMAN_GRANADA_GRANADERO,  pszMacro = STR_GRANADA_GRANADERO_MACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_JAPONES,   TPB_Arma = TipoBicho.TPB_GRANADA_GRANADERO, IDA = IdArma.Val.ARMA_ALEMAN_GRANADA_GRANADERO,  pszMacro = STR_GRANADA_GRANADERO_MACRO},

        // PARAMETRICO PISTOLA CHUSMA
        //		uTipoBicho                    TPB_Arma                       IDA                                    pszMacro

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_ALIADO,  TPB_Arma = TipoBicho.TPB_PISTOLA,   IDA = IdArma.Val.ARMA_CHUSMA_PISTOLA,            pszMacro = STR_PISTOLAMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_ALEMAN,  TPB_Arma = TipoBicho.TPB_PISTOLA,   IDA = IdArma.Val.ARMA_CHUSMA_PISTOLA,            pszMacro = STR_PISTOLAMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_JAPONES, TPB_Arma = TipoBicho.TPB_PISTOLA,   IDA = IdArma.Val.ARMA_CHUSMA_PISTOLA,            pszMacro = STR_PISTOLAMACRO},

        // PARAMETRICO RIFLE CHUSMA
        //		uTipoBicho                    TPB_Arma                       IDA                                    pszMacro

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_ALIADO,  TPB_Arma = TipoBicho.TPB_RIFLE,     IDA = IdArma.Val.ARMA_CHUSMA_FUSIL,             pszMacro = STR_RIFLEMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_ALEMAN,  TPB_Arma = TipoBicho.TPB_RIFLE,     IDA = IdArma.Val.ARMA_CHUSMA_FUSIL,             pszMacro = STR_RIFLEMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_JAPONES, TPB_Arma = TipoBicho.TPB_RIFLE,     IDA = IdArma.Val.ARMA_CHUSMA_FUSIL,             pszMacro = STR_RIFLEMACRO},

        // PARAMETRICO METRALLETA CHUSMA
        //		uTipoBicho                    TPB_Arma                       IDA                                    pszMacro

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_ALIADO,  TPB_Arma = TipoBicho.TPB_METRALLETA,IDA = IdArma.Val.ARMA_CHUSMA_METRALLETA,         pszMacro = STR_ZMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_ALEMAN,  TPB_Arma = TipoBicho.TPB_METRALLETA,IDA = IdArma.Val.ARMA_CHUSMA_METRALLETA,         pszMacro = STR_ZMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_JAPONES, TPB_Arma = TipoBicho.TPB_METRALLETA,IDA = IdArma.Val.ARMA_CHUSMA_METRALLETA,         pszMacro = STR_ZMACRO},

        // PARAMETRICO RIFLE FRANCES CHUSMA
        //		uTipoBicho                    TPB_Arma                       IDA                                    pszMacro

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_ALIADO,  TPB_Arma = TipoBicho.TPB_RIFLEFRANCO,IDA = IdArma.Val.ARMA_CHUSMA_RIFLEFRANCO,        pszMacro = STR_RIFLEFRANCOMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_ALEMAN,  TPB_Arma = TipoBicho.TPB_RIFLEFRANCO,IDA = IdArma.Val.ARMA_CHUSMA_RIFLEFRANCO,        pszMacro = STR_RIFLEFRANCOMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_JAPONES, TPB_Arma = TipoBicho.TPB_RIFLEFRANCO,IDA = IdArma.Val.ARMA_CHUSMA_RIFLEFRANCO,        pszMacro = STR_RIFLEFRANCOMACRO},

        // PARAMETRICO ARPON CHUSMA
        //		uTipoBicho                    TPB_Arma                       IDA                                    pszMacro

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_ALIADO,  TPB_Arma = TipoBicho.TPB_ARPON,     IDA = IdArma.Val.ARMA_CHUSMA_ARPON,             pszMacro = STR_ARPONMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_ALEMAN,  TPB_Arma = TipoBicho.TPB_ARPON,     IDA = IdArma.Val.ARMA_CHUSMA_ARPON,             pszMacro = STR_ARPONMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_JAPONES, TPB_Arma = TipoBicho.TPB_ARPON,     IDA = IdArma.Val.ARMA_CHUSMA_ARPON,             pszMacro = STR_ARPONMACRO},

        // PARAMETRICO BAZOOKA CHUSMA
        //		uTipoBicho                    TPB_Arma                       IDA                                    pszMacro

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_ALIADO,  TPB_Arma = TipoBicho.TPB_BAZOOKA,   IDA = IdArma.Val.ARMA_CHUSMA_BAZOOKA,            pszMacro = STR_BAZOOKAMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_ALEMAN,  TPB_Arma = TipoBicho.TPB_BAZOOKA,   IDA = IdArma.Val.ARMA_CHUSMA_BAZOOKA,            pszMacro = STR_BAZOOKAMACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_JAPONES, TPB_Arma = TipoBicho.TPB_BAZOOKA,   IDA = IdArma.Val.ARMA_CHUSMA_BAZOOKA,            pszMacro = STR_BAZOOKAMACRO},

        // PARAMETRICO GRANADA_GRANADERO CHUSMA
		//		uTipoBicho                            TPB_Arma                             	IDA                                 pszMacro

        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_ALIADO,  TPB_Arma = TipoBicho.TPB_GRANADA_GRANADERO,IDA = IdArma.Val.ARMA_CHUSMA_GRANADA_GRANADERO, pszMacro = STR_GRANADA_GRANADERO_MACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_ALEMAN,  TPB_Arma = TipoBicho.TPB_GRANADA_GRANADERO,IDA = IdArma.Val.ARMA_CHUSMA_GRANADA_GRANADERO, pszMacro = STR_GRANADA_GRANADERO_MACRO},
        new TABLA_CORRESPONDENCIA(){ uTipoBicho = F_CHUSMA_PARAMETRICO_JAPONES, TPB_Arma = TipoBicho.TPB_GRANADA_GRANADERO,IDA = IdArma.Val.ARMA_CHUSMA_GRANADA_GRANADERO, pszMacro = STR_GRANADA_GRANADERO_MACRO},
    };
    // Macros
    private const string STR_NULA = "ERROR_ARMAINVENTARIO_MACRO";
    /// <summary>
    /// Copied verbatim from TC into the macro text passed to LoadMsbDesdeCadena, so editing one of
    /// these strings changes which macro that text names.
    /// </summary>
    private const string STR_PISTOLAMACRO = "PISTOLA";
    private const string STR_RIFLEMACRO = "RIFLE";
    private const string STR_RIFLEFRANCOMACRO = "RIFLEFRANCOAL";
    /// <summary>
    /// Used only by the F_NORMAL_JAPONES and F_CHUSMA_JAPONES French-rifle rows; the parametric
    /// Japanese row uses STR_RIFLEFRANCOMACRO instead.
    /// </summary>
    private const string STR_RIFLEFRANCOJAPOMACRO = "RIFLEFRANCOJA";
    /// <summary>
    /// Used only by the parametric chusma TPB_METRALLETA rows; every non-parametric TPB_METRALLETA
    /// row uses STR_ZMACRO_ALEMANA.
    /// </summary>
    private const string STR_ZMACRO = "METRALLETA";
    private const string STR_BAZOOKAMACRO = "BAZOOKA";
    private const string STR_ARPONMACRO = "ARPON";
    private const string STR_PISTOLAMACRO_ALEMANA = "PISTOLAALEMANA";
    private const string STR_PISTOLAMACRO_JAPONESA = "PISTOLAJAPO";
    private const string STR_RIFLEMACRO_ALEMANA = "RIFLEALEMAN";
    private const string STR_RIFLEMACRO_JAPONESA = "RIFLEJAPO";
    private const string STR_ZMACRO_ALEMANA = "METRALLETAALEMANA";
    private const string STR_ARPONMACRO_ALEMANA = "ARPONALEMAN";
    private const string STR_GRANADA_GRANADERO_MACRO = "GRANADAGRANADERO";

    /// <summary>
    /// Dado un IDArma te lo convierte a macroarma segun sea japo o parametrico
    /// </summary>
    /// <returns>true si error</returns>
    public static bool ARMINV_IdArmaToArmaMacroName(CBicho _pBicho, IdArma.Val _IdArma, ref string _ppszMacroCorrespondiente, bool _bEsJapo = false, bool _bParametrico = false)
    {
        // Starts as an error and is cleared only when a row is found; with a null owner the output
        // string is left exactly as the caller passed it.
        bool bError = true;
        if (_pBicho != null)
        {
            // Cleared before the lookup so that a failed lookup leaves an empty name, which
            // CreaArmaEnInventario treats as failure.
            _ppszMacroCorrespondiente = "";
            // Example: a normal owner on side 1 with _bEsJapo set gives key 0x1 | 0x10 =
            // F_NORMAL_JAPONES; with ARMA_ALEMAN_PISTOLA this finds the pistol row and yields
            // STR_PISTOLAMACRO_JAPONESA.
            TABLA_CORRESPONDENCIA pTC = BuscaPorID_Arma(pBicho_2_Tipo(_pBicho, _bEsJapo, _bParametrico), _IdArma);
            if (pTC != null)
            {                
                _ppszMacroCorrespondiente = pTC.pszMacro;
                bError = false;
            }
        }
        return bError;
    }

    /// <summary>
    /// Dado un IDArma te lo convierte a tipo bicho segun sea japo o parametrico.
    /// </summary>
    /// <returns>true si error</returns>
    public static bool ARMINV_IdArmaToIdBicho(CBicho _pBicho, IdArma.Val _IdArma, ref TipoBicho _puTipoBichoCorrespondiente, bool _bEsJapo = false, bool _bParametrico = false)
    {
        // Same contract as ARMINV_IdArmaToArmaMacroName: true when the owner is null or no row
        // matches; with a null owner the output is not written.
        bool bError = true;
        if (_pBicho != null)
        {
            // Reset first so that a caller comparing the output with TPB_NULL sees the failure
            // even if it ignores the returned flag, as GetTipoBichoArmaDelAni does.
            _puTipoBichoCorrespondiente = TipoBicho.TPB_NULL; 
            TABLA_CORRESPONDENCIA pTC = BuscaPorID_Arma(pBicho_2_Tipo(_pBicho, _bEsJapo, _bParametrico), _IdArma);
            if (pTC != null)
            {                
                _puTipoBichoCorrespondiente = pTC.TPB_Arma;
                bError = false;
            }
		}
        return bError;
    }

    /// <summary>
    /// Dado un tipo bicho TPB_* te lo pasa a IDArma
    /// </summary>
    /// <returns>IdArma.Val.ARMA_NULO si error.</returns>
    public static IdArma.Val ARMINV_TPBArma_2_IdArma(CBicho _pBicho, TipoBicho _TPBArma, bool _bEsJapo = false, bool _bParametrico = false)
    {
        // ARMA_NULO doubles as the failure value, returned for a null owner or when no row with
        // the owner's key has this weapon type.
        IdArma.Val IDA = IdArma.Val.ARMA_NULO;
        if (_pBicho != null)
        {            
            // Reverse direction of the table: key plus weapon type gives the identifier; e.g. a
            // normal side-0 owner asking for TPB_METRALLETA gets ARMA_ALEMAN_Z, because that key's
            // row holds it.
            TABLA_CORRESPONDENCIA pTC = BuscaPorTPB_Arma(pBicho_2_Tipo(_pBicho, _bEsJapo, _bParametrico), _TPBArma);
            if (pTC != null)
            {
                IDA = pTC.IDA;
            }
        }
        return IDA;
    }
    /// <summary>
    /// Dado un AniName devuelve el IDArma equivalente.
    /// </summary>
    public static IdArma.Val GetIdArmaDelAni(CBicho pBicho, string pAniName)
    {
        // Stays ARMA_NULO when the animation name is not recognised.
        IdArma.Val pMeteIdArma = IdArma.Val.ARMA_NULO;
        TDescApariencia pLNL_Apariencia = new TDescApariencia();
        // AniIdentif_GetDesc fills the description from the name and returns true on success; only
        // in that case is its weapon identifier read.
        if (IdentificacionAni.AniIdentif_GetDesc(pLNL_Apariencia, pAniName) == true)
        {
            pMeteIdArma = pLNL_Apariencia.IdArma;
        }
        return pMeteIdArma;
    }
    /// <summary>
    /// Devuelve el TipoBicho del arma descrito en el aniname.
    /// </summary>
    public static TipoBicho GetTipoBichoArmaDelAni(CBicho pBicho, string pAniName)
    {
        // Resolved with the default options (not Japanese, not parametric), so a side-1 owner is
        // looked up under the German key.
        IdArma.Val pMeteIdArma = GetIdArmaDelAni(pBicho, pAniName);
        TipoBicho TypeArma = TipoBicho.TPB_NULL;
        // The error flag is ignored; TypeArma stays TPB_NULL when no row matches.
        ARMINV_IdArmaToIdBicho(pBicho, pMeteIdArma, ref TypeArma);
        return (TypeArma);
    }
    /// <summary>
    /// Crea arma en pBicho dado un AniName describiendo la apariencia.
    /// </summary>
    public static bool CreaArmaEnInventarioDelAni(CBicho pBicho, string pAniName)
    {
        // Holds the has-weapon output, which callers of this overload do not receive.
        bool bTieneArma = false;
        return (ArmaInventario.CreaArmaEnInventarioDelAni(pBicho, pAniName, ref bTieneArma));
    }
    /// <summary>
    /// Crea arma en pBicho dado un AniName describiendo la apariencia.
    /// </summary>
    public static bool CreaArmaEnInventarioDelAni(CBicho pBicho, string pAniName, ref bool pbTieneArma)
    {
        // Starts as no error; it becomes true when the name is not recognised or when
        // CreaArmaEnInventario reports an error.
        bool bError = false;
        TDescApariencia pLNL_Apariencia = new TDescApariencia();
        if (IdentificacionAni.AniIdentif_GetDesc(pLNL_Apariencia, pAniName) == true)
        {
            // Passes the description's Japanese flag so a side-1 owner is looked up under the
            // Japanese key; the parametric option keeps its default here.
            if (ArmaInventario.CreaArmaEnInventario(pBicho, pLNL_Apariencia.IdArma, pLNL_Apariencia.bEsJapo) == true)
            {
                bError = true;
            }
        }
        else
        {
            bError = true;
        }
        // Taken from the description whether or not creation succeeded, so callers can tell an
        // appearance without a weapon apart from a creation that failed.
        pbTieneArma = pLNL_Apariencia.IdArma != IdArma.Val.ARMA_NULO;
        return bError;
    }
    /// <summary>
    /// Crea el bicho y te lo mete en el inventario de pBicho. Devuelve el chong en _pBicho!
    /// </summary>
    /// <returns>true si error</returns>
    public static bool CreaArmaEnInventario(CBicho pBicho, IdArma.Val _IdArma, bool bEsJapo, ref CBicho _pBicho, bool _bParametrico = false)
    {
        bool bError = false;
        string pszMacroArma = "";
        TipoBicho uIdArma = new TipoBicho();
        // Both lookups use the same key and identifier, so the macro name and the weapon type come
        // from the same table row.
        bError |= ARMINV_IdArmaToArmaMacroName(pBicho, _IdArma, ref pszMacroArma, bEsJapo, _bParametrico);
        bError |= ARMINV_IdArmaToIdBicho(pBicho, _IdArma, ref uIdArma, bEsJapo, _bParametrico);
		// The flags gathered above are replaced here; from this point the method returns true
		// unless the object below is created and inserted.
		bError = true;
        // Continues only if both lookups filled their outputs; with a null owner the macro name
        // stays empty, so the owner is not dereferenced below.
        if (pszMacroArma != "" && uIdArma != TipoBicho.TPB_NULL)
		{
			// A name generated from the owner's token becomes the new object's token, written with
			// an A_ prefix.
			CCreadorNombresAutomatico pCNA = Globals.g_pMundo.GetCreadorNombresAutomatico();
			CToken TokenAux = new CToken();
			pCNA.GetName(TokenAux, pBicho.GetToken());
			string sCmsb_MachacaBicho = "";
			TVector3 posCert = pBicho.GetPos();
			int INDESC = pBicho.m_nEscenario;
			// Builds a single-macro text giving the macro name, the token, the owner's world
			// position and its scenario name. InvariantCulture keeps '.' as the decimal separator
			// and {2:f} writes two decimals, so x = 12.5 is written as 12.50.
			sCmsb_MachacaBicho = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                " MACRO {0}  Token A_{1}  PosMundo [ .XYZ ( {2:f} {3:f} {4:f} ) .ESC {5} ]  ENDMACRO ",
                pszMacroArma, 
                TokenAux.GetString(), 
                posCert.x,
                posCert.y,
                posCert.z, 
                Globals.g_pMundo.GetNameEscenarioMundoVisual(INDESC));
			CMsb pMsb = null;
			CBicho pBichoCreado = null;
			// The text is loaded from a byte buffer; the mission macro manager is passed only
			// while a game object exists, otherwise null is passed.
			CInfoCMsb pInfoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(sCmsb_MachacaBicho), Globals.g_pJuego != null ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
			if (pInfoCMsb != null)
			{
				pMsb = pInfoCMsb.GetMsb();
				pBichoCreado = new CBicho();
				if (pBichoCreado != null)
				{
                    // The new object is initialised from the loaded macro, then added to the
                    // world, to the lists and to the owner's inventory, in that order.
                    pBichoCreado.Init(pMsb, null);
                    Globals.g_pMundo.MeteBichoEnMundo(pBichoCreado);
					// Lo metemos en la lista porque algunos chongs no ejecutan el CrearIndividuos().

					Globals.g_pMundo.MeteBichoEnListas(pBichoCreado, 69u, true);
					// The owner now holds the new object, and it is also returned through _pBicho,
					// which is left untouched on any failure.
					pBicho.InsertaEnInventario(pBichoCreado, false, -1, -1);
					bError = false;
                    _pBicho = pBichoCreado;
				}
				// Unloads the macro once Init has read it, and also when no object was created
				// from it.
				Globals.g_pGestorCMsb.UnLoadMsb(pInfoCMsb);
			}
		}
        return bError;
    }

    /// <summary>
    /// Convenience overload: creates the weapon with the non-parametric key and discards the
    /// created object; returns true on error.
    /// </summary>
    public static bool CreaArmaEnInventario(CBicho pBicho, IdArma.Val _IdArmam, bool bEsJapo = false)
    {
        CBicho pBichoCreado = null;
        return CreaArmaEnInventario(pBicho, _IdArmam, bEsJapo, ref pBichoCreado);
    }
    // Metodos Privados ---
    private static uint pBicho_2_Tipo(CBicho _pBicho, bool _bEsJapo, bool _bParametrico)
    {    
        // Default key for a null owner: both unknown bits set, a key that no row has.
        uint uIndex = ArmaInventario.F_TPB_DESCONOCIDO | ArmaInventario.F_BANDO_DESCONOCIDO;
        if (_pBicho != null)
        {
            // The owner kind picks the base bit; any type other than TPB_CHUSMA counts as normal.
            uIndex = (_pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA) ? ArmaInventario.F_CHUSMA : ArmaInventario.F_NORMAL;
            // Side 1 becomes German or Japanese depending only on _bEsJapo.
            if (_pBicho.GetTipoBando() == 1u)
            {
                if (_bEsJapo == true)
                {
                    uIndex |= ArmaInventario.F_JAPONES;
                }
                else
                {
                    uIndex |= ArmaInventario.F_ALEMAN;
                }                        
            }
            else
            {
                // Side 0 gives the allied key; any other value adds F_BANDO_DESCONOCIDO, which
                // matches no row. _bEsJapo has no effect outside side 1.
                uIndex |= (_pBicho.GetTipoBando() == 0u) ? ArmaInventario.F_ALIADO : ArmaInventario.F_BANDO_DESCONOCIDO;
            }

            // Example: a chusma owner on side 1, not Japanese, with the parametric option gives
            // 0x2 | 0x8 | 0x20 = 0x2A, the key of the ARMA_CHUSMA_* rows.
            if (_bParametrico == true)
            {
                uIndex |= ArmaInventario.F_PARAMETRICO;
            }
        }
        return uIndex;
    }

    /// <summary>
    /// Linear scan of TC on key and weapon type; the loop stops at the first hit and returns null
    /// when nothing matches.
    /// </summary>
    private static TABLA_CORRESPONDENCIA BuscaPorTPB_Arma(uint _uTipoBicho, TipoBicho _TPBArma)
    {
        TABLA_CORRESPONDENCIA pTC = null;
        int iNumTc = TC.Length;
		for (int i=0; i < iNumTc && pTC == null; i++)
		{
            if (TC[i].uTipoBicho == _uTipoBicho && TC[i].TPB_Arma == _TPBArma)
            {
                pTC = TC[i];
            }
		}
        return pTC;
    }    

    /// <summary>
    /// Same scan as BuscaPorTPB_Arma, but matching on the weapon identifier instead of the weapon
    /// type.
    /// </summary>
    private static TABLA_CORRESPONDENCIA BuscaPorID_Arma(uint _uTipoBicho, IdArma.Val _IDArma)
    {
        TABLA_CORRESPONDENCIA pTC = null;
        int iNumTc = TC.Length;
        for (int i = 0; i < iNumTc && pTC == null; i++)
        {
            if (TC[i].uTipoBicho == _uTipoBicho && TC[i].IDA == _IDArma)
            {
                pTC = TC[i];
            }
        }
        return pTC;
    }
}
