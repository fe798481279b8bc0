/// <summary>
/// Holds fixed per-ally data tables and looks up one row of them for a character (CBicho) or a
/// token string. Every table has twelve rows in the same order, and each lookup turns the character
/// or token into a row index through IdAliado, so a row's position must match the id IdAliado
/// returns. General data such as life, pistol range, oxygen and grid size comes from one table.
/// Speeds and movement sound codes come from one of several tables, chosen by the ally's current
/// TipoTraje. Token lookups use the live character's suit when IdAliado finds one, else the normal
/// tables, and oxygen also depends on the difficulty level reported by Dificultad.
/// </summary>
public class TablaInfo
{
    /// <summary>
    /// Speed rows used with TRAJEPRESO or NINGUNTRAJE, and by the token lookups when no live
    /// character exists. Values are returned to callers exactly as stored, and this class never
    /// tests for the -1.0f entries. Example: index 1, COMANDO, gives walk 3.2, run 8.0 and climb
    /// 1.5, while index 2, FRANCOTIRADOR, has climb -1. Rows must stay in the order of the trailing
    /// ID comments, because the index comes straight from IdAliado.
    /// </summary>
    private static TInfoVelComando[] s_aTablaInfoVelComandosNormal = new TInfoVelComando[]{
        new TInfoVelComando { szTokenComando = "NULO", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_NULO
        new TInfoVelComando { szTokenComando = "COMANDO", fVelocidadAndar = 3.2f, fVelocidadCorrer = 8.0f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 2.0f, fVelocidadBucearRapido = 3.0f, fVelocidadTrepar = 1.5f }, //ID_ALIADO_COMANDO
        new TInfoVelComando { szTokenComando = "FRANCOTIRADOR", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_FRANCOTIRADOR
        new TInfoVelComando { szTokenComando = "CONDUCTOR", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_CONDUCTOR
        new TInfoVelComando { szTokenComando = "ARTIFICIERO", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_ARTIFICIERO
        new TInfoVelComando { szTokenComando = "ESPIA", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_ESPIA
        new TInfoVelComando { szTokenComando = "LANCHERO", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_LANCHERO
        new TInfoVelComando { szTokenComando = "NATACHA", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_NATACHA
        new TInfoVelComando { szTokenComando = "RATERO", fVelocidadAndar = 4f, fVelocidadCorrer = 12f, fVelocidadArrastrarse = 3f, fVelocidadNadar = 2f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = 1.5f }, //ID_ALIADO_RATERO
        new TInfoVelComando { szTokenComando = "WHISKY", fVelocidadAndar = 4f, fVelocidadCorrer = 12f, fVelocidadArrastrarse = 3f, fVelocidadNadar = 2f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_WHISKY
        new TInfoVelComando { szTokenComando = "WILSON", fVelocidadAndar = 4f, fVelocidadCorrer = 12f, fVelocidadArrastrarse = 3f, fVelocidadNadar = 2f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_WILSON
        new TInfoVelComando { szTokenComando = "CHUSMA", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_CHUSMA
    };

    /// <summary>
    /// Speed rows used with TRAJEBUZO. Only the LANCHERO row holds values other than -1.0f. Its
    /// swim 3.0, fast swim 4.5, dive 2.5 and fast dive 3.5 are all higher than its 2.0, 3.5, 1.5
    /// and 1.5 in the normal table.
    /// </summary>
    private static TInfoVelComando[] s_aTablaInfoVelComandosDeBuzo = new TInfoVelComando[]{
        new TInfoVelComando { szTokenComando = "NULO", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_NULO
        new TInfoVelComando { szTokenComando = "COMANDO", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_COMANDO
        new TInfoVelComando { szTokenComando = "FRANCOTIRADOR", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_FRANCOTIRADOR
        new TInfoVelComando { szTokenComando = "CONDUCTOR", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_CONDUCTOR
        new TInfoVelComando { szTokenComando = "ARTIFICIERO", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_ARTIFICIERO
        new TInfoVelComando { szTokenComando = "ESPIA", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_ESPIA
        new TInfoVelComando { szTokenComando = "LANCHERO", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 3.0f, fVelocidadNadarRapido = 4.5f, fVelocidadBucear = 2.5f, fVelocidadBucearRapido = 3.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_LANCHERO
        new TInfoVelComando { szTokenComando = "NATACHA", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1f }, //ID_ALIADO_NATACHA
        new TInfoVelComando { szTokenComando = "RATERO", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1f }, //ID_ALIADO_RATERO
        new TInfoVelComando { szTokenComando = "WHISKY", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1f }, //ID_ALIADO_WHISKY
        new TInfoVelComando { szTokenComando = "WILSON", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1f }, //ID_ALIADO_WILSON
        new TInfoVelComando { szTokenComando = "CHUSMA", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_CHUSMA
    };

    /// <summary>
    /// Speed rows used with UNIFORME. COMANDO through RATERO repeat their normal-table values.
    /// WHISKY, WILSON and CHUSMA are -1.0f in every field, and the NULO row carries swim 2.0 and
    /// fast swim 3.5 where the normal table has -1.
    /// </summary>
    private static TInfoVelComando[] s_aTablaInfoVelComandosConTrajeAleman = new TInfoVelComando[]{
        new TInfoVelComando { szTokenComando = "NULO", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_NULO
        new TInfoVelComando { szTokenComando = "COMANDO", fVelocidadAndar = 3.2f, fVelocidadCorrer = 8.0f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 2.0f, fVelocidadBucearRapido = 3.0f, fVelocidadTrepar = 1.5f }, //ID_ALIADO_COMANDO
        new TInfoVelComando { szTokenComando = "FRANCOTIRADOR", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_FRANCOTIRADOR
        new TInfoVelComando { szTokenComando = "CONDUCTOR", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_CONDUCTOR
        new TInfoVelComando { szTokenComando = "ARTIFICIERO", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_ARTIFICIERO
        new TInfoVelComando { szTokenComando = "ESPIA", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_ESPIA
        new TInfoVelComando { szTokenComando = "LANCHERO", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_LANCHERO
        new TInfoVelComando { szTokenComando = "NATACHA", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_NATACHA
        new TInfoVelComando { szTokenComando = "RATERO", fVelocidadAndar = 4f, fVelocidadCorrer = 12f, fVelocidadArrastrarse = 3f, fVelocidadNadar = 2f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = 1.5f }, //ID_ALIADO_RATERO
        new TInfoVelComando { szTokenComando = "WHISKY", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1f }, //ID_ALIADO_WHISKY
        new TInfoVelComando { szTokenComando = "WILSON", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1f }, //ID_ALIADO_WILSON
        new TInfoVelComando { szTokenComando = "CHUSMA", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_CHUSMA
    };

    /// <summary>
    /// Speed rows shared by TRAJENIEVE and TRAJENIEVEALIADO. They match the normal table except in
    /// four rows. LANCHERO keeps its land speeds but has -1 for swim, fast swim and dive. CHUSMA
    /// has -1 for walk, run, crawl and swim. WHISKY and WILSON are all -1. NULO has a fast dive of
    /// 2.0.
    /// </summary>
    private static TInfoVelComando[] s_aTablaInfoVelComandosConTrajeNieve = new TInfoVelComando[]{
        new TInfoVelComando { szTokenComando = "NULO", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = 2.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_NULO
        new TInfoVelComando { szTokenComando = "COMANDO", fVelocidadAndar = 3.2f, fVelocidadCorrer = 8.0f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 2.0f, fVelocidadBucearRapido = 3.0f, fVelocidadTrepar = 1.5f }, //ID_ALIADO_COMANDO
        new TInfoVelComando { szTokenComando = "FRANCOTIRADOR", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_FRANCOTIRADOR
        new TInfoVelComando { szTokenComando = "CONDUCTOR", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_CONDUCTOR
        new TInfoVelComando { szTokenComando = "ARTIFICIERO", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_ARTIFICIERO
        new TInfoVelComando { szTokenComando = "ESPIA", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_ESPIA
        new TInfoVelComando { szTokenComando = "LANCHERO", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_LANCHERO
        new TInfoVelComando { szTokenComando = "NATACHA", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1f }, //ID_ALIADO_NATACHA
        new TInfoVelComando { szTokenComando = "RATERO", fVelocidadAndar = 4f, fVelocidadCorrer = 12f, fVelocidadArrastrarse = 3f, fVelocidadNadar = 2f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = 1.5f }, //ID_ALIADO_RATERO
        new TInfoVelComando { szTokenComando = "WHISKY", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_WHISKY
        new TInfoVelComando { szTokenComando = "WILSON", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_WILSON
        new TInfoVelComando { szTokenComando = "CHUSMA", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_CHUSMA
    };

    /// <summary>
    /// Speed rows used with VESTIDONATACHA. Only the NATACHA row has values, and they equal its
    /// normal-table row; every other ally gets -1.0f in every field.
    /// </summary>
    private static TInfoVelComando[] s_aTablaInfoVelComandosConTrajeChicaAlegre = new TInfoVelComando[]{
        new TInfoVelComando { szTokenComando = "NULO", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_NULO
        new TInfoVelComando { szTokenComando = "COMANDO", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_COMANDO
        new TInfoVelComando { szTokenComando = "FRANCOTIRADOR", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_FRANCOTIRADOR
        new TInfoVelComando { szTokenComando = "CONDUCTOR", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_CONDUCTOR
        new TInfoVelComando { szTokenComando = "ARTIFICIERO", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_ARTIFICIERO
        new TInfoVelComando { szTokenComando = "ESPIA", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_ESPIA
        new TInfoVelComando { szTokenComando = "LANCHERO", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_LANCHERO
        new TInfoVelComando { szTokenComando = "NATACHA", fVelocidadAndar = 3.2f, fVelocidadCorrer = 6.5f, fVelocidadArrastrarse = 1.5f, fVelocidadNadar = 2.0f, fVelocidadNadarRapido = 3.5f, fVelocidadBucear = 1.5f, fVelocidadBucearRapido = 1.5f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_NATACHA
        new TInfoVelComando { szTokenComando = "RATERO", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_RATERO
        new TInfoVelComando { szTokenComando = "WHISKY", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_WHISKY
        new TInfoVelComando { szTokenComando = "WILSON", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_WILSON
        new TInfoVelComando { szTokenComando = "CHUSMA", fVelocidadAndar = -1.0f, fVelocidadCorrer = -1.0f, fVelocidadArrastrarse = -1.0f, fVelocidadNadar = -1.0f, fVelocidadNadarRapido = -1.0f, fVelocidadBucear = -1.0f, fVelocidadBucearRapido = -1.0f, fVelocidadTrepar = -1.0f }, //ID_ALIADO_CHUSMA
    };

    /// <summary>
    /// Sound rows used with TRAJEPRESO, NINGUNTRAJE and both snow suits, and by the token fallback.
    /// Each code is a uint built by Base.STR2FLI from four characters; 0 is stored where no code is
    /// set. COMANDO, RATERO and WILSON are flagged stealthy. CHUSMA is the only row with a nonzero
    /// crawl code.
    /// </summary>
    private static TInfoSonidosComando[] s_aTablaInfoSonidosComandosNormal = new TInfoSonidosComando[]
    {
    new TInfoSonidosComando { uFliCorrer = 0, uFliAndar = 0, uFliNadar = 0, uFliNadarRapido = 0, uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_NULO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','3','0'), uFliAndar = 0, uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','3','0'), uFliArrastrarse = 0, bEsSigiloso = true }, //ID_ALIADO_COMANDO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','2','0'), uFliAndar = Base.STR2FLI('A','N','1','0'), uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','2','0'), uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_FRANCOTIRADOR
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','2','0'), uFliAndar = Base.STR2FLI('A','N','1','0'), uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','3','0'), uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_CONDUCTOR
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','3','0'), uFliAndar = Base.STR2FLI('A','N','1','0'), uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','3','0'), uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_ARTIFICIERO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','2','0'), uFliAndar = Base.STR2FLI('A','N','1','0'), uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','3','0'), uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_ESPIA
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','3','0'), uFliAndar = 0, uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','3','0'), uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_LANCHERO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','2','0'), uFliAndar = Base.STR2FLI('A','N','1','0'), uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','3','0'), uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_NATACHA
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','2','0'), uFliAndar = 0, uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','2','0'), uFliArrastrarse = 0, bEsSigiloso = true }, //ID_ALIADO_RATERO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('P','A','P','E'), uFliAndar = Base.STR2FLI('P','A','P','E'), uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','1','0'), uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_WHISKY
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','2','0'), uFliAndar = 0, uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','2','0'), uFliArrastrarse = 0, bEsSigiloso = true }, //ID_ALIADO_WILSON
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','2','0'), uFliAndar = Base.STR2FLI('A','N','1','0'), uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','3','0'), uFliArrastrarse = Base.STR2FLI('A','R','1','0'), bEsSigiloso = false }, //ID_ALIADO_CHUSMA
    };

    /// <summary>
    /// Sound rows used with UNIFORME. NULO and ESPIA are all zero. WHISKY turns stealthy here,
    /// although it is not stealthy in the normal table. WILSON and CHUSMA store the four characters
    /// 'E','R','R',' ' in every code field.
    /// </summary>
    private static TInfoSonidosComando[] s_aTablaInfoSonidosComandosConTrajeAleman = new TInfoSonidosComando[]{
    new TInfoSonidosComando { uFliCorrer = 0, uFliAndar = 0, uFliNadar = 0, uFliNadarRapido = 0, uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_NULO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','3','0'), uFliAndar = 0, uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','3','0'), uFliArrastrarse = 0, bEsSigiloso = true }, //ID_ALIADO_COMANDO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','2','0'), uFliAndar = Base.STR2FLI('A','N','1','0'), uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','2','0'), uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_FRANCOTIRADOR
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','2','0'), uFliAndar = Base.STR2FLI('A','N','1','0'), uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','3','0'), uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_CONDUCTOR
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','3','0'), uFliAndar = Base.STR2FLI('A','N','1','0'), uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','3','0'), uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_ARTIFICIERO
    new TInfoSonidosComando { uFliCorrer = 0, uFliAndar = 0, uFliNadar = 0, uFliNadarRapido = 0, uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_ESPIA
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','3','0'), uFliAndar = Base.STR2FLI('A','N','1','0'), uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','3','0'), uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_LANCHERO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','2','0'), uFliAndar = Base.STR2FLI('A','N','1','0'), uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','3','0'), uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_NATACHA
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','2','0'), uFliAndar = 0, uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','3','0'), uFliArrastrarse = 0, bEsSigiloso = true }, //ID_ALIADO_RATERO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','2','0'), uFliAndar = 0, uFliNadar = Base.STR2FLI('N','A','1','0'), uFliNadarRapido = Base.STR2FLI('N','A','3','0'), uFliArrastrarse = 0, bEsSigiloso = true }, //ID_ALIADO_WHISKY
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = true }, //ID_ALIADO_WILSON
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = false }, //ID_ALIADO_CHUSMA
    };

    /// <summary>
    /// Sound rows used with TRAJEBUZO. LANCHERO is the only row with its own run and walk codes,
    /// and it has zero swim codes. Most other rows store 'E','R','R',' ' codes. Five rows are
    /// stealthy: COMANDO, LANCHERO, RATERO, WHISKY and WILSON.
    /// </summary>
    private static TInfoSonidosComando[] s_aTablaInfoSonidosComandosConTrajeBuzo = new TInfoSonidosComando[]{
    new TInfoSonidosComando { uFliCorrer = 0, uFliAndar = 0, uFliNadar = 0, uFliNadarRapido = 0, uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_NULO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = true }, //ID_ALIADO_COMANDO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = false }, //ID_ALIADO_FRANCOTIRADOR
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = false }, //ID_ALIADO_CONDUCTOR
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = false }, //ID_ALIADO_ARTIFICIERO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = false }, //ID_ALIADO_ESPIA
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('A','N','3','0'), uFliAndar = Base.STR2FLI('A','N','1','0'), uFliNadar = 0, uFliNadarRapido = 0, uFliArrastrarse = 0, bEsSigiloso = true }, //ID_ALIADO_LANCHERO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = false }, //ID_ALIADO_NATACHA
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = 0, uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = 0, bEsSigiloso = true }, //ID_ALIADO_RATERO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = 0, uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = 0, bEsSigiloso = true }, //ID_ALIADO_WHISKY
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = true }, //ID_ALIADO_WILSON
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = false }, //ID_ALIADO_CHUSMA
    };

    /// <summary>
    /// Sound rows used with VESTIDONATACHA. NATACHA has zero run and walk codes, and the rest of
    /// its row and most other rows hold 'E','R','R',' ' codes. COMANDO, RATERO, WHISKY and WILSON
    /// are stealthy.
    /// </summary>
    private static TInfoSonidosComando[] s_aTablaInfoSonidosComandosConTrajeChicaAlegre = new TInfoSonidosComando[]{
    new TInfoSonidosComando { uFliCorrer = 0, uFliAndar = 0, uFliNadar = 0, uFliNadarRapido = 0, uFliArrastrarse = 0, bEsSigiloso = false }, //ID_ALIADO_NULO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = true }, //ID_ALIADO_COMANDO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = false }, //ID_ALIADO_FRANCOTIRADOR
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = false }, //ID_ALIADO_CONDUCTOR
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = false }, //ID_ALIADO_ARTIFICIERO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = false }, //ID_ALIADO_ESPIA
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = false }, //ID_ALIADO_LANCHERO
    new TInfoSonidosComando { uFliCorrer = 0, uFliAndar = 0, uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = false }, //ID_ALIADO_NATACHA
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = true }, //ID_ALIADO_RATERO
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = true }, //ID_ALIADO_WHISKY
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = true }, //ID_ALIADO_WILSON
    new TInfoSonidosComando { uFliCorrer = Base.STR2FLI('E','R','R',' '), uFliAndar = Base.STR2FLI('E','R','R',' '), uFliNadar = Base.STR2FLI('E','R','R',' '), uFliNadarRapido = Base.STR2FLI('E','R','R',' '), uFliArrastrarse = Base.STR2FLI('E','R','R',' '), bEsSigiloso = false }, //ID_ALIADO_CHUSMA
    };

    /// <summary>
    /// Suit-independent data for each ally, indexed the same way as the other tables. The nested
    /// InfoCuad = { ... } initializer sets the members of the object already held in InfoCuad
    /// rather than creating a new one. The NULO row uses -1, uint.MaxValue and a 0x0
    /// CUADRICULA_NULA grid. WHISKY has no pistol range or oxygen (-1) and a 4x3 CUADRICULA_PERRO
    /// grid; the other allies use 4x6 CUADRICULA_PERSONA.
    /// </summary>
    private static TInfoGeneralComando[] s_aTablaInfoGralComandos = new TInfoGeneralComando[]{
        new TInfoGeneralComando { szTokenComando = "NULO", uFLI = 0, iRangoDisparoPistola = -1, iVida = -1, fOxigeno_ND = -1f, fOxigeno_NM = -1f, fOxigeno_NF = -1f, fEsfuerzo = -1f, fResistenciaFrio = -1f, fPesoEnGramosAntesDeHundirse = -1f, uNumTicksAtonta = uint.MaxValue, fAlturaMinimaImpacto = -1f, InfoCuad = { iAncho = 0, iAlto = 0, TipoCuadricula = TipoCuadricula.Val.CUADRICULA_NULA } }, //ID_ALIADO_NULO
        new TInfoGeneralComando { szTokenComando = "COMANDO", uFLI = Base.STR2FLI('C','C','O','M'), iRangoDisparoPistola = 300, iVida = 200, fOxigeno_ND = 1000f, fOxigeno_NM = 1300f, fOxigeno_NF = 1600f, fEsfuerzo = 2000f, fResistenciaFrio = 1000f, fPesoEnGramosAntesDeHundirse = 130000f, uNumTicksAtonta = 400, fAlturaMinimaImpacto = 150f, InfoCuad = { iAncho = 4, iAlto = 6, TipoCuadricula = TipoCuadricula.Val.CUADRICULA_PERSONA } }, //ID_ALIADO_COMANDO
        new TInfoGeneralComando { szTokenComando = "FRANCOTIRADOR", uFLI = Base.STR2FLI('C','F','C','T'), iRangoDisparoPistola = 250, iVida = 175, fOxigeno_ND = 200f, fOxigeno_NM = 260f, fOxigeno_NF = 320f, fEsfuerzo = 2000f, fResistenciaFrio = 1000f, fPesoEnGramosAntesDeHundirse = 80000f, uNumTicksAtonta = 400, fAlturaMinimaImpacto = 75f, InfoCuad = { iAncho = 4, iAlto = 6, TipoCuadricula = TipoCuadricula.Val.CUADRICULA_PERSONA } }, //ID_ALIADO_FRANCOTIRADOR
        new TInfoGeneralComando { szTokenComando = "CONDUCTOR", uFLI = Base.STR2FLI('C','C','T','R'), iRangoDisparoPistola = 200, iVida = 150, fOxigeno_ND = 200f, fOxigeno_NM = 260f, fOxigeno_NF = 320f, fEsfuerzo = 2000f, fResistenciaFrio = 1000f, fPesoEnGramosAntesDeHundirse = 80000f, uNumTicksAtonta = 400, fAlturaMinimaImpacto = 75f, InfoCuad = { iAncho = 4, iAlto = 6, TipoCuadricula = TipoCuadricula.Val.CUADRICULA_PERSONA } }, //ID_ALIADO_CONDUCTOR
        new TInfoGeneralComando { szTokenComando = "ARTIFICIERO", uFLI = Base.STR2FLI('C','A','R','T'), iRangoDisparoPistola = 250, iVida = 175, fOxigeno_ND = 200f, fOxigeno_NM = 260f, fOxigeno_NF = 320f, fEsfuerzo = 2000f, fResistenciaFrio = 1000f, fPesoEnGramosAntesDeHundirse = 80000f, uNumTicksAtonta = 400, fAlturaMinimaImpacto = 75f, InfoCuad = { iAncho = 4, iAlto = 6, TipoCuadricula = TipoCuadricula.Val.CUADRICULA_PERSONA } }, //ID_ALIADO_ARTIFICIERO
        new TInfoGeneralComando { szTokenComando = "ESPIA", uFLI = Base.STR2FLI('C','S','P','Y'), iRangoDisparoPistola = 200, iVida = 150, fOxigeno_ND = 200f, fOxigeno_NM = 260f, fOxigeno_NF = 320f, fEsfuerzo = 2000f, fResistenciaFrio = 1000f, fPesoEnGramosAntesDeHundirse = 80000f, uNumTicksAtonta = 400, fAlturaMinimaImpacto = 75f, InfoCuad = { iAncho = 4, iAlto = 6, TipoCuadricula = TipoCuadricula.Val.CUADRICULA_PERSONA } }, //ID_ALIADO_ESPIA
        new TInfoGeneralComando { szTokenComando = "LANCHERO", uFLI = Base.STR2FLI('C','L','C','H'), iRangoDisparoPistola = 200, iVida = 150, fOxigeno_ND = 200f, fOxigeno_NM = 260f, fOxigeno_NF = 320f, fEsfuerzo = 2000f, fResistenciaFrio = 1000f, fPesoEnGramosAntesDeHundirse = 80000f, uNumTicksAtonta = 400, fAlturaMinimaImpacto = 75f, InfoCuad = { iAncho = 4, iAlto = 6, TipoCuadricula = TipoCuadricula.Val.CUADRICULA_PERSONA } }, //ID_ALIADO_LANCHERO
        new TInfoGeneralComando { szTokenComando = "NATACHA", uFLI = Base.STR2FLI('C','N','A','T'), iRangoDisparoPistola = 200, iVida = 150, fOxigeno_ND = 200f, fOxigeno_NM = 260f, fOxigeno_NF = 320f, fEsfuerzo = 2000f, fResistenciaFrio = 1000f, fPesoEnGramosAntesDeHundirse = 80000f, uNumTicksAtonta = 400, fAlturaMinimaImpacto = 75f, InfoCuad = { iAncho = 4, iAlto = 6, TipoCuadricula = TipoCuadricula.Val.CUADRICULA_PERSONA } }, //ID_ALIADO_NATACHA
        new TInfoGeneralComando { szTokenComando = "RATERO", uFLI = Base.STR2FLI('C','R','A','T'), iRangoDisparoPistola = 200, iVida = 150, fOxigeno_ND = 200f, fOxigeno_NM = 260f, fOxigeno_NF = 320f, fEsfuerzo = 2000f, fResistenciaFrio = 1000f, fPesoEnGramosAntesDeHundirse = 80000f, uNumTicksAtonta = 400, fAlturaMinimaImpacto = 75f, InfoCuad = { iAncho = 4, iAlto = 6, TipoCuadricula = TipoCuadricula.Val.CUADRICULA_PERSONA } }, //ID_ALIADO_RATERO
        new TInfoGeneralComando { szTokenComando = "WHISKY", uFLI = Base.STR2FLI('C','W','H','I'), iRangoDisparoPistola = -1, iVida = 75, fOxigeno_ND = -1f, fOxigeno_NM = -1f, fOxigeno_NF = -1f, fEsfuerzo = -1f, fResistenciaFrio = -1f, fPesoEnGramosAntesDeHundirse = 15000f, uNumTicksAtonta = uint.MaxValue, fAlturaMinimaImpacto = 75f, InfoCuad = { iAncho = 4, iAlto = 3, TipoCuadricula = TipoCuadricula.Val.CUADRICULA_PERRO } }, //ID_ALIADO_WHISKY
        new TInfoGeneralComando { szTokenComando = "WILSON", uFLI = Base.STR2FLI('C','W','I','L'), iRangoDisparoPistola = 200, iVida = 150, fOxigeno_ND = 200f, fOxigeno_NM = 260f, fOxigeno_NF = 320f, fEsfuerzo = 2000f, fResistenciaFrio = -1f, fPesoEnGramosAntesDeHundirse = 80000f, uNumTicksAtonta = 400, fAlturaMinimaImpacto = 75f, InfoCuad = { iAncho = 4, iAlto = 6, TipoCuadricula = TipoCuadricula.Val.CUADRICULA_PERSONA } }, //ID_ALIADO_WILSON
        new TInfoGeneralComando { szTokenComando = "CHUSMA", uFLI = Base.STR2FLI('C','C','H','U'), iRangoDisparoPistola = 200, iVida = 150, fOxigeno_ND = 200f, fOxigeno_NM = 260f, fOxigeno_NF = 320f, fEsfuerzo = -1f, fResistenciaFrio = 1000f, fPesoEnGramosAntesDeHundirse = 80000f, uNumTicksAtonta = 400, fAlturaMinimaImpacto = 75f, InfoCuad = { iAncho = 4, iAlto = 6, TipoCuadricula = TipoCuadricula.Val.CUADRICULA_PERSONA } }, //ID_ALIADO_CHUSMA
    };

    // ID coincidira pues esta en el mismo orden de la estructura TInfoGeneralComando
    public static TInfoGeneralComando FindInfoGeneralComandoPorBicho(CBicho pBicho) {
        // The id is cast to uint and then to int so it can index the array. Any id outside 0 to 11
        // makes the index throw IndexOutOfRangeException. Example: a character whose id is 1 gets
        // the COMANDO row, with life 200.
        uint id = (uint)IdAliado.GetIdAliadoPorBicho(pBicho);

        // Every general getter below that takes a CBicho calls this and reads one field from the
        // returned row, so they all depend on the same index rule.
        return(s_aTablaInfoGralComandos[(int)id]); 
    }

    public static int FindRangoDisparoPistolaPorBicho(CBicho pBicho) {
        // COMANDO gives 300, FRANCOTIRADOR and ARTIFICIERO 250, WHISKY and NULO -1, and the other
        // allies 200.
        return FindInfoGeneralComandoPorBicho(pBicho).iRangoDisparoPistola;
    }

    public static int FindVidaPorBicho(CBicho pBicho) {
        // COMANDO gives 200, FRANCOTIRADOR and ARTIFICIERO 175, WHISKY 75, NULO -1, and every
        // other ally 150.
        return FindInfoGeneralComandoPorBicho(pBicho).iVida;
    }  

    // Para obtener segun la dificultad el oxigeno del aliado
    public static float FindCantidadOxigenoPorBicho(CBicho pBicho)
    {
        // The result stays 0.0f when the difficulty level is not 0, 1 or 2, because the switch
        // below has no default case.
        float fCant = 0.0f;

        // The difficulty level picks one of three oxygen fields. Example for COMANDO: level 0
        // gives 1600, level 1 gives 1300 and level 2 gives 1000. For most other allies the same
        // levels give 320, 260 and 200.
        switch (Dificultad.GetNivelDificultadActual())
        {
            // Level 0 reads the _NF field, which holds the largest value in every row where oxygen
            // is set.
            case 0:
                fCant = FindInfoGeneralComandoPorBicho(pBicho).fOxigeno_NF;
                break;

            // Level 1 reads the middle value, _NM: 1300 for COMANDO and 260 for most other allies.
            case 1:
                fCant = FindInfoGeneralComandoPorBicho(pBicho).fOxigeno_NM;
                break;

            // Level 2 reads the _ND field, which holds the smallest value in every row where
            // oxygen is set.
            case 2:
                fCant = FindInfoGeneralComandoPorBicho(pBicho).fOxigeno_ND;
                break;

        }
            

        // WHISKY and NULO return -1 at every level, because all three of their oxygen fields are
        // -1.
        return fCant;
    }

    public static float FindCantidadEsfuerzoPorBicho(CBicho pBicho)
    {
        // Every ally returns 2000 except WHISKY, CHUSMA and NULO, which return -1.
        return FindInfoGeneralComandoPorBicho(pBicho).fEsfuerzo;
    }

    public static float FindCantidadResistenciaFrioPorBicho(CBicho pBicho)
    {
        // Returns 1000 for most allies and -1 for WHISKY, WILSON and NULO.
        return FindInfoGeneralComandoPorBicho(pBicho).fResistenciaFrio;
    }

    public static uint FindFLIPorBicho(CBicho pBicho)
    {
        // Returns the four-character code built by Base.STR2FLI for each ally, or 0 for the NULO
        // row.
        return FindInfoGeneralComandoPorBicho(pBicho).uFLI;
    }

    public static float FindCantidadPesoEnGramosAntesDeHundirsePorBicho(CBicho pBicho)
    {
        // Returns 130000 for COMANDO, 15000 for WHISKY, 80000 for the other allies and -1 for
        // NULO.
        return FindInfoGeneralComandoPorBicho(pBicho).fPesoEnGramosAntesDeHundirse;
    }

    public static TInfoCuadricula FindInfoCuadriculaPorBicho(CBicho pBicho)
    {
        // Returns the grid info set by the nested initializer: 4x6 CUADRICULA_PERSONA for most
        // allies, 4x3 CUADRICULA_PERRO for WHISKY and 0x0 CUADRICULA_NULA for NULO.
        return FindInfoGeneralComandoPorBicho(pBicho).InfoCuad;
    }
    

    public static bool CompruebaEsSigilosoPorBicho(CBicho pBicho)
    {
        // The flag comes from the suit-dependent sound tables, so it can change when the suit
        // changes. WHISKY is not stealthy with no suit, but it is stealthy in UNIFORME.
        return FindInfoSonidosComandoPorBicho(pBicho).bEsSigiloso;
    }

    public static TInfoVelComando FindInfoVelComandoPorBicho(CBicho pBicho)
    {
        // Stays null when the character has no ally info, or when TipoTraje matches none of the
        // cases below.
        TInfoVelComando pInfoTablaVelComandos = null; 
        
        // A null result here skips the switch, so the method returns null.
        TInfoAliado InfoAliado = pBicho.GetInfoAliado();

        if (InfoAliado != null)
        {
            // TRAJEPRESO shares the normal table with NINGUNTRAJE, and both snow suits share one
            // table. Any other TipoTraje leaves the result null.
            switch (InfoAliado.TipoTraje)
            {
                case TTipoTraje.TRAJEPRESO:
                case TTipoTraje.NINGUNTRAJE:
                    // Example: RATERO with no suit gets walk 4 and run 12.
                    pInfoTablaVelComandos = s_aTablaInfoVelComandosNormal[(int)IdAliado.GetIdAliadoPorBicho(pBicho)];
                    break;

                case TTipoTraje.TRAJEBUZO:
                    // Example: LANCHERO in TRAJEBUZO swims at 3.0 instead of the normal 2.0. Any
                    // other ally gets -1 in every field.
                    pInfoTablaVelComandos = s_aTablaInfoVelComandosDeBuzo[(int)IdAliado.GetIdAliadoPorBicho(pBicho)];
                    break;

                case TTipoTraje.TRAJENIEVE:
                case TTipoTraje.TRAJENIEVEALIADO:
                    // Example: CHUSMA in a snow suit gets walk -1, but 3.2 in the normal table.
                    pInfoTablaVelComandos = s_aTablaInfoVelComandosConTrajeNieve[(int)IdAliado.GetIdAliadoPorBicho(pBicho)];
                    break;

                case TTipoTraje.VESTIDONATACHA:
                    // Only NATACHA gets positive speeds from this table.
                    pInfoTablaVelComandos = s_aTablaInfoVelComandosConTrajeChicaAlegre[(int)IdAliado.GetIdAliadoPorBicho(pBicho)];
                    break;

                case TTipoTraje.UNIFORME:
                    // Example: COMANDO keeps run 8.0 in UNIFORME, while WHISKY drops to -1 in
                    // every field.
                    pInfoTablaVelComandos = s_aTablaInfoVelComandosConTrajeAleman[(int)IdAliado.GetIdAliadoPorBicho(pBicho)];
                    break;
            }
        }


        // The type accepts null, so it is a reference type. The object returned is the table's own
        // row, and changing its fields changes every later lookup of that ally and suit.
        return pInfoTablaVelComandos;
    }

    public static float FindVelocidadAndarPorBicho(CBicho pBicho)
    {
        // Like every speed getter below, this reads a field straight from
        // FindInfoVelComandoPorBicho. The character must therefore have ally info and one of the
        // handled suits. Example: COMANDO walks at 3.2 in the normal, snow and UNIFORME tables.
        return FindInfoVelComandoPorBicho(pBicho).fVelocidadAndar;
    }

    public static float FindVelocidadCorrerPorBicho(CBicho pBicho)
    {
        // COMANDO runs at 8.0, RATERO, WHISKY and WILSON at 12 in the normal table, and most
        // others at 6.5.
        return FindInfoVelComandoPorBicho(pBicho).fVelocidadCorrer;
    }

    public static float FindVelocidadArrastrarsePorBicho(CBicho pBicho)
    {
        // RATERO, WHISKY and WILSON crawl at 3 in the normal table; most others crawl at 1.5.
        return FindInfoVelComandoPorBicho(pBicho).fVelocidadArrastrarse;
    }

    public static float FindVelocidadNadarPorBicho(CBicho pBicho)
    {
        // Gives 2.0 for every ally in the normal table. LANCHERO in TRAJEBUZO gives 3.0.
        return FindInfoVelComandoPorBicho(pBicho).fVelocidadNadar;
    }

    public static float FindVelocidadNadarRapidoPorBicho(CBicho pBicho)
    {
        // Gives 3.5 in the normal table. LANCHERO in TRAJEBUZO gives 4.5.
        return FindInfoVelComandoPorBicho(pBicho).fVelocidadNadarRapido;
    }
    public static float FindVelocidadBucearPorBicho(CBicho pBicho)
    {
        // COMANDO dives at 2.0 in the normal table, and most others at 1.5.
        return FindInfoVelComandoPorBicho(pBicho).fVelocidadBucear;
    }

    public static float FindVelocidadBucearRapidoPorBicho(CBicho pBicho)
    {
        // COMANDO gives 3.0 in the normal table and LANCHERO 3.5 in TRAJEBUZO. In the snow table
        // the NULO row holds 2.0.
        return FindInfoVelComandoPorBicho(pBicho).fVelocidadBucearRapido;
    }

    public static float FindVelocidadAndarOrillaPorBicho(CBicho pBicho)
    {
        return 0.0f;
    }

    public static float FindVelocidadCorrerOrillaPorBicho(CBicho pBicho)
    {
        return 0.0f;
    }

    public static float FindVelocidadTreparPorBicho(CBicho pBicho)
    {
        // Only COMANDO and RATERO have a positive climb speed (1.5), and only in the normal, snow
        // and UNIFORME tables. Every other row and suit gives -1.
        return FindInfoVelComandoPorBicho(pBicho).fVelocidadTrepar;
    }

    public static uint FindTiempoAtontarPorBicho(CBicho pBicho)
    {
        // Returns 400 for most allies and uint.MaxValue for NULO and WHISKY.
        return FindInfoGeneralComandoPorBicho(pBicho).uNumTicksAtonta;
    }

    public static float FindMinimaAlturaImpactoPorBicho(CBicho pBicho)
    {
        // Returns 150 for COMANDO, 75 for the other allies and -1 for NULO.
        return FindInfoGeneralComandoPorBicho(pBicho).fAlturaMinimaImpacto;
    }
    

    public static TInfoSonidosComando FindInfoSonidosComandoPorBicho(CBicho pBicho)
    {
        // TipoTraje is read from this result without a null test, so the character must have ally
        // info.
        TInfoAliado InfoAliado = pBicho.GetInfoAliado();

        // Stays null when TipoTraje matches none of the cases.
        TInfoSonidosComando pInfoTablaVelComandos = null;

        // Both snow suits use the normal sound table, because there is no sound table for snow,
        // although snow has its own speed table.
        switch (InfoAliado.TipoTraje)
        {
            case TTipoTraje.TRAJEPRESO:
            case TTipoTraje.NINGUNTRAJE:
            case TTipoTraje.TRAJENIEVE:
            case TTipoTraje.TRAJENIEVEALIADO:
                // Example: COMANDO in a snow suit gets the same codes and stealth flag as with no
                // suit.
                pInfoTablaVelComandos = s_aTablaInfoSonidosComandosNormal[(int)IdAliado.GetIdAliadoPorBicho(pBicho)];
                    break;

            case TTipoTraje.TRAJEBUZO:
                // Example: LANCHERO in TRAJEBUZO is stealthy, but it is not in the normal table.
                pInfoTablaVelComandos = s_aTablaInfoSonidosComandosConTrajeBuzo[(int)IdAliado.GetIdAliadoPorBicho(pBicho)];
                break;

            case TTipoTraje.VESTIDONATACHA:
                // Example: NATACHA in VESTIDONATACHA gets zero run and walk codes.
                pInfoTablaVelComandos = s_aTablaInfoSonidosComandosConTrajeChicaAlegre[(int)IdAliado.GetIdAliadoPorBicho(pBicho)];
                break;

            case TTipoTraje.UNIFORME:
                // Example: ESPIA in UNIFORME gets a row with only zero codes.
                pInfoTablaVelComandos = s_aTablaInfoSonidosComandosConTrajeAleman[(int)IdAliado.GetIdAliadoPorBicho(pBicho)];
                break;
        }


        // As with speeds, the returned object is the static row itself, so editing it changes
        // later lookups.
        return pInfoTablaVelComandos;
    }

    public static TInfoSonidosComando FindInfoSonidosComandoPorToken(string pszToken)
    {
        // Stays null when the live character's TipoTraje matches none of the cases below.
        TInfoSonidosComando pInfoTablaVelComandos = null;

        // The token becomes an id, and the id becomes a live character. A null result means no
        // such character exists yet, which selects the fallback branch.
        CBicho pAliado = IdAliado.GetPunteroAliadoPorId(IdAliado.GetIdAliadoPorToken(pszToken));

        //**Si existe ya el bicho le buscamos su info pues puede tener un traje que modifique su valor
        if (pAliado != null)
        {
            // The row index comes from the live character through GetIdAliadoPorBicho, not from
            // the token. The two agree only while IdAliado maps them to the same id.
            switch (pAliado.GetInfoAliado().TipoTraje)
            {
                case TTipoTraje.TRAJENIEVE:
                case TTipoTraje.TRAJEPRESO:
                case TTipoTraje.TRAJENIEVEALIADO:
                case TTipoTraje.NINGUNTRAJE:
                    // The same four suits that share the normal sound table in
                    // FindInfoSonidosComandoPorBicho share it here, so both paths give the same
                    // row for the same suit.
                    pInfoTablaVelComandos = s_aTablaInfoSonidosComandosNormal[(int)IdAliado.GetIdAliadoPorBicho(pAliado)];
                    break;

                case TTipoTraje.TRAJEBUZO:
                    // Example: LANCHERO wearing TRAJEBUZO gives the LANCHERO diving row.
                    pInfoTablaVelComandos = s_aTablaInfoSonidosComandosConTrajeBuzo[(int)IdAliado.GetIdAliadoPorBicho(pAliado)];
                    break;

                case TTipoTraje.VESTIDONATACHA:
                    // Only NATACHA has any zero codes in this table; the other rows hold
                    // 'E','R','R',' ' or all zeros.
                    pInfoTablaVelComandos = s_aTablaInfoSonidosComandosConTrajeChicaAlegre[(int)IdAliado.GetIdAliadoPorBicho(pAliado)];
                    break;

                case TTipoTraje.UNIFORME:
                    // Example: WHISKY in UNIFORME becomes stealthy.
                    pInfoTablaVelComandos = s_aTablaInfoSonidosComandosConTrajeAleman[(int)IdAliado.GetIdAliadoPorBicho(pAliado)];
                    break;
            }
        }
        //Si no existe aun buscamos lo que viene por defecto, en el escenario se alterara si hubiera un cambio de info
        else
        {
            // Indexed by the token's id alone, so an id outside 0 to 11 throws
            // IndexOutOfRangeException.
            pInfoTablaVelComandos = s_aTablaInfoSonidosComandosNormal[(int)IdAliado.GetIdAliadoPorToken(pszToken)];
        }

        // Returns a shared table row, or null when a live character has a suit that matches none
        // of the cases.
        return pInfoTablaVelComandos;
    }

 
    public static uint FindFliAndarPorBicho(CBicho pBicho)
    {
        // In the normal table the walk code is 0 for NULO, COMANDO, LANCHERO, RATERO and WILSON.
        return FindInfoSonidosComandoPorBicho(pBicho).uFliAndar;
    }

    public static uint FindFliCorrerPorBicho(CBicho pBicho)
    {
        // Every ally except NULO has a nonzero run code in the normal table, and WHISKY uses the
        // same code for walk and run.
        return FindInfoSonidosComandoPorBicho(pBicho).uFliCorrer;
    }

    public static uint FindFliNadarPorBicho(CBicho pBicho)
    {
        // Every ally except NULO shares one swim code in the normal table. LANCHERO in TRAJEBUZO
        // gives 0.
        return FindInfoSonidosComandoPorBicho(pBicho).uFliNadar;
    }

    public static uint FindFliNadarRapidoPorBicho(CBicho pBicho)
    {
        // In the normal table the fast swim code varies among three codes. In UNIFORME, RATERO
        // switches to the code that most allies use.
        return FindInfoSonidosComandoPorBicho(pBicho).uFliNadarRapido;
    }

    public static uint FindFliArrastrarsePorBicho(CBicho pBicho)
    {
        // Nonzero only for CHUSMA in the normal table. In the other suit tables most rows hold
        // 'E','R','R',' '.
        return FindInfoSonidosComandoPorBicho(pBicho).uFliArrastrarse;
    }

    // ID coincidira pues esta en el mismo orden de la estructura TInfoGeneralComando
    public static TInfoGeneralComando FindInfoGeneralComandoPorToken(string pszToken)
    {
        // Uses the token's id directly, with no live-character check, because the general table
        // does not depend on the suit. An id outside 0 to 11 throws IndexOutOfRangeException.
        uint id = (uint)IdAliado.GetIdAliadoPorToken(pszToken);

        // Every general getter below that takes a token reads one field from this row.
        return (s_aTablaInfoGralComandos[(int)id]);
    }

    public static int FindRangoDisparoPistolaPorToken(string pszToken)
    {
        // Gives the same values as FindRangoDisparoPistolaPorBicho, for example 300 for COMANDO.
        return FindInfoGeneralComandoPorToken(pszToken).iRangoDisparoPistola;
    }

    public static int FindVidaPorToken(string pszToken)
    {
        // Gives the same values as FindVidaPorBicho, for example 75 for WHISKY.
        return FindInfoGeneralComandoPorToken(pszToken).iVida;
    }

    // Para obtener segun la dificultad el oxigeno del aliado
    public static float FindCantidadOxigenoPorToken(string pszToken)
    {
        // Uses the same level mapping as FindCantidadOxigenoPorBicho, and any level outside 0 to 2
        // returns 0.0f. Example: FRANCOTIRADOR gives 320 at level 0 and 200 at level 2.
        float fCant = 0.0f;

        // Dificultad is asked on every call, so a change in difficulty changes the next result.
        switch (Dificultad.GetNivelDificultadActual())
        {
            case 0:
                fCant = FindInfoGeneralComandoPorToken(pszToken).fOxigeno_NF;
                break;

            case 1:
                fCant = FindInfoGeneralComandoPorToken(pszToken).fOxigeno_NM;
                break;

            case 2:
                fCant = FindInfoGeneralComandoPorToken(pszToken).fOxigeno_ND;
                break;

        }


        // WHISKY and NULO return -1 at every listed level.
        return fCant;
    }

    public static float FindCantidadEsfuerzoPorToken(string pszToken)
    {
        // Returns 2000, or -1 for WHISKY, CHUSMA and NULO.
        return FindInfoGeneralComandoPorToken(pszToken).fEsfuerzo;
    }

    public static float FindCantidadResistenciaFrioPorToken(string pszToken)
    {
        // Returns 1000, or -1 for WHISKY, WILSON and NULO.
        return FindInfoGeneralComandoPorToken(pszToken).fResistenciaFrio;
    }

    public static uint FindFLIPorToken(string pszToken)
    {
        // Returns the same four-character code as FindFLIPorBicho for the same ally.
        return FindInfoGeneralComandoPorToken(pszToken).uFLI;
    }

    public static float FindCantidadPesoEnGramosAntesDeHundirsePorToken(string pszToken)
    {
        // Example: the COMANDO token gives 130000.
        return FindInfoGeneralComandoPorToken(pszToken).fPesoEnGramosAntesDeHundirse;
    }


    public static TInfoCuadricula FindInfoCuadriculaPorToken(string pszToken)
    {
        // Example: the WHISKY token gives the 4x3 CUADRICULA_PERRO grid.
        return FindInfoGeneralComandoPorToken(pszToken).InfoCuad;
    }

    public static bool CompruebaEsSigilosoPorToken(string pszToken)
    {
        // Depends on the live character's suit when one exists, otherwise on the normal sound
        // table. A result of null from that lookup would fail here.
        return FindInfoSonidosComandoPorToken(pszToken).bEsSigiloso;
    }

    public static TInfoVelComando FindInfoVelComandoPorToken(string pszToken)
    {
        // Stays null when the live character's TipoTraje matches none of the cases below.
        TInfoVelComando pInfoTablaVelComandos = null;

        // Same path as the sound lookup: token to id, then id to a live character, where null
        // means none exists.
        CBicho pAliado = IdAliado.GetPunteroAliadoPorId( IdAliado.GetIdAliadoPorToken(pszToken) );

        //**Si existe ya el bicho le buscamos su info pues puede tener un traje que modifique su valor
        if (pAliado != null)
        {
            // The speed mapping differs from the sound mapping: the snow suits have their own
            // table here.
            switch (pAliado.GetInfoAliado().TipoTraje)
            {
                case TTipoTraje.TRAJEPRESO:
                case TTipoTraje.NINGUNTRAJE:
                    // Example: a live RATERO with no suit gets walk 4.
                    pInfoTablaVelComandos = s_aTablaInfoVelComandosNormal[(int)IdAliado.GetIdAliadoPorBicho(pAliado)];
                    break;

                case TTipoTraje.TRAJEBUZO:
                    // Example: a live LANCHERO in TRAJEBUZO gets dive 2.5.
                    pInfoTablaVelComandos = s_aTablaInfoVelComandosDeBuzo[(int)IdAliado.GetIdAliadoPorBicho(pAliado)];
                    break;

                case TTipoTraje.TRAJENIEVE:
                case TTipoTraje.TRAJENIEVEALIADO:
                    // Example: a live LANCHERO in a snow suit gets swim -1.
                    pInfoTablaVelComandos = s_aTablaInfoVelComandosConTrajeNieve[(int)IdAliado.GetIdAliadoPorBicho(pAliado)];
                    break;

                case TTipoTraje.VESTIDONATACHA:
                    // Example: a live NATACHA in VESTIDONATACHA keeps walk 3.2.
                    pInfoTablaVelComandos = s_aTablaInfoVelComandosConTrajeChicaAlegre[(int)IdAliado.GetIdAliadoPorBicho(pAliado)];
                    break;

                case TTipoTraje.UNIFORME:
                    // Example: a live WILSON in UNIFORME gets -1 in every field.
                    pInfoTablaVelComandos = s_aTablaInfoVelComandosConTrajeAleman[(int)IdAliado.GetIdAliadoPorBicho(pAliado)];
                    break;
            }
        }
        //Si no existe aun buscamos lo que viene por defecto, en el escenario se alterara si hubiera un cambio de info
        else
        {
            // With no live character the normal table is used whatever suit the scenario may later
            // give.
            pInfoTablaVelComandos = s_aTablaInfoVelComandosNormal[(int)IdAliado.GetIdAliadoPorToken(pszToken)];
        }

        // Returns the shared static row, or null for an unhandled suit.
        return pInfoTablaVelComandos;
    }

    public static float FindVelocidadAndarPorToken(string pszToken)
    {
        // Like every speed getter that takes a token, this reads a field directly from
        // FindInfoVelComandoPorToken. Example: COMANDO with no live character gives 3.2.
        return FindInfoVelComandoPorToken(pszToken).fVelocidadAndar;
    }

    public static float FindVelocidadCorrerPorToken(string pszToken)
    {
        // Example: the RATERO token with no live character gives 12.
        return FindInfoVelComandoPorToken(pszToken).fVelocidadCorrer;
    }

    public static float FindVelocidadArrastrarsePorToken(string pszToken)
    {
        // Example: the WILSON token with no live character gives 3.
        return FindInfoVelComandoPorToken(pszToken).fVelocidadArrastrarse;
    }

    public static float FindVelocidadNadarPorToken(string pszToken)
    {
        // Example: a live LANCHERO in TRAJEBUZO gives 3.0, otherwise 2.0.
        return FindInfoVelComandoPorToken(pszToken).fVelocidadNadar;
    }

    public static float FindVelocidadNadarRapidoPorToken(string pszToken)
    {
        // Example: a live LANCHERO in TRAJEBUZO gives 4.5, otherwise 3.5 in the normal table.
        return FindInfoVelComandoPorToken(pszToken).fVelocidadNadarRapido;
    }

    public static float FindVelocidadBucearPorToken(string pszToken)
    {
        // Example: the COMANDO token gives 2.0 in the normal table.
        return FindInfoVelComandoPorToken(pszToken).fVelocidadBucear;
    }

    public static float FindVelocidadBucearRapidoPorToken(string pszToken)
    {
        // Example: the COMANDO token gives 3.0 in the normal table.
        return FindInfoVelComandoPorToken(pszToken).fVelocidadBucearRapido;
    }

    public static float FindVelocidadAndarOrillaPorToken(string pszToken)
    {
        return 0.0f;
    }

    public static float FindVelocidadCorrerOrillaPorToken(string pszToken)
    {
        return 0.0f;
    }

    public static float FindVelocidadTreparPorToken(string pszToken)
    {
        // Positive (1.5) only for COMANDO and RATERO outside TRAJEBUZO and VESTIDONATACHA.
        return FindInfoVelComandoPorToken(pszToken).fVelocidadTrepar;
    }

    private static uint FindTiempoAtontarPorToken(string pszToken)
    {
        return FindInfoGeneralComandoPorToken(pszToken).uNumTicksAtonta;
    }

}
