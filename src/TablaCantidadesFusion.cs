/// <summary>
/// Caches per-item-type limits read from the global parameters: a maximum count for each weapon,
/// explosive, consumable, uniform and related item, an ammunition cap for each of six firearm
/// types, and min/max retales for a uniform. InicializaValoresFusiones copies every limit from
/// Globals.g_pParametrosGlobales into private static fields. The getters only read those fields, so
/// any call made before initialization returns 0. GetMaxNumBalasCargador builds on the ammunition
/// getter by turning a magazine's weapon type into the matching firearm item type. In every switch
/// here, a type without a case gets 0.
/// </summary>
public static class TablaCantidadesFusion
{

    /// <summary>
    /// Maximum counts per item type, returned by GetMaxNumFusionesTipoBicho; all stay 0 until
    /// InicializaValoresFusiones runs.
    /// </summary>
    private static uint uMaxPistola;
    private static uint uMaxRifleFranco;
    private static uint uMaxRifle;
    private static uint uMaxMetralleta;
    private static uint uMaxArpon;
    private static uint uMaxBazooka;
    private static uint uMaxMina;
    private static uint uMaxMinaContraCarro;
    private static uint uMaxGranada;
    private static uint uMaxBombaGas;
    private static uint uMaxBombaHumo;
    private static uint uMaxMolotov;
    private static uint uMaxTabaco;
    private static uint uMaxUniformes;
    /// <summary>
    /// Ammunition caps for the six firearm types; GetMaxNumMunicionTipoBicho reads these and
    /// GetMaxNumBalasCargador reaches them through it.
    /// </summary>
    private static uint uMaxMunicionPistola;
    private static uint uMaxMunicionRifleFranco;
    private static uint uMaxMunicionRifle;
    private static uint uMaxMunicionMetralleta;
    private static uint uMaxMunicionArpon;
    private static uint uMaxMunicionBazooka;
    /// <summary>
    /// Despite the i prefix these are uint like the rest; GetMinRetales and GetMaxRetales cast them
    /// back to int.
    /// </summary>
    private static uint iMinRetales;
    private static uint iMaxRetales;
    private static uint uMaxSabanas;
    private static uint uMaxAmpollas;
    private static uint uMaxJeringuillas;
    private static uint uMaxLatasComida;
    private static uint uMaxBotiquines;

    /// <summary>
    /// Must run before any getter in this class. The fields are copies taken at call time, so later
    /// changes to the global parameters are not seen until this runs again. Each int parameter is
    /// cast to uint, so a negative setting does not stay negative: in an unchecked context -1
    /// becomes 4294967295.
    /// </summary>
    public static void InicializaValoresFusiones()
    {
        uMaxPistola = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXPISTOLASFUSIONABLES;
        uMaxRifleFranco = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXRIFLEFSRANCOFUSIONABLES;
        uMaxRifle = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXRIFLESFUSIONABLES;
        uMaxMetralleta = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXMETRALLETASFUSIONABLES;
        uMaxArpon = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXARPONESFUSIONABLES;
        uMaxBazooka = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXBAZOOKASFUSIONABLES;
        uMaxMina = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXMINASFUSIONABLES;
        uMaxMinaContraCarro = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXMINASCONTRACARROFUSIONABLES;
        uMaxGranada = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXGRANADASFUSIONABLES;
        uMaxBombaGas = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXBOMBASGASFUSIONABLES;
        uMaxBombaHumo = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXBOMBASHUMOFUSIONABLES;
        uMaxMolotov = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXMOLOTOVSFUSIONABLES;
        uMaxTabaco = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXTABACOSFUSIONABLES;
        uMaxUniformes = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXUNIFORMES;
        uMaxLatasComida = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXLATASCOMIDAFUSIONABLES;
        uMaxBotiquines = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXBOTIQUINESFUSIONABLES;
        uMaxMunicionPistola = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXMUNICIONPISTOLA;
        uMaxMunicionRifleFranco = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXMUNICIONRIFLEFRANCO;
        uMaxMunicionRifle = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXMUNICIONRIFLE;
        uMaxMunicionMetralleta = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXMUNICIONMETRALLETA;
        uMaxMunicionArpon = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXMUNICIONARPON;
        uMaxMunicionBazooka = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXMUNICIONBAZOOKA;
        iMinRetales = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MINRETALESUNIFORME;
        iMaxRetales = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXRETALESUNIFORME;
        uMaxSabanas = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXSABANASESCALA;
        uMaxAmpollas = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXAMPOLLAS;
        uMaxJeringuillas = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXJERINGUILLAS;
    }

    /// <summary>
    /// Picks the cap for the given item type with a plain switch. Types without a case, such as
    /// TPB_CARGADOR, return 0, so 0 means either an unlisted type or a cap configured as 0.
    /// </summary>
    public static uint GetMaxNumFusionesTipoBicho( TipoBicho TpBicho )
    {
        uint uMaximo = 0;
        switch(TpBicho)
        {
            case TipoBicho.TPB_PISTOLA:
            uMaximo = uMaxPistola;
            break;
            case TipoBicho.TPB_RIFLEFRANCO:
            uMaximo = uMaxRifleFranco;
            break;
            case TipoBicho.TPB_RIFLE:
            uMaximo = uMaxRifle;
            break;
            case TipoBicho.TPB_METRALLETA:
            uMaximo = uMaxMetralleta;
            break;
            case TipoBicho.TPB_ARPON:
            uMaximo = uMaxArpon;
            break;
            case TipoBicho.TPB_BAZOOKA:
            uMaximo = uMaxBazooka;
            break;
            case TipoBicho.TPB_MINA:
            uMaximo = uMaxMina;
            break;
            case TipoBicho.TPB_MINACONTRACARRO:
            uMaximo = uMaxMinaContraCarro;
            break;
            case TipoBicho.TPB_GRANADA:
            uMaximo = uMaxGranada;
            break;
            case TipoBicho.TPB_BOMBA_GAS:
            uMaximo = uMaxBombaGas;
            break;
            case TipoBicho.TPB_MOLOTOV:
            uMaximo = uMaxMolotov;
            break;
            case TipoBicho.TPB_BOMBA_HUMO:
            uMaximo = uMaxBombaHumo;
            break;
            case TipoBicho.TPB_TABACO:
            uMaximo = uMaxTabaco;
            break;
            case TipoBicho.TPB_TRAJEGENERICO:
            uMaximo = uMaxUniformes;
            break;
            case TipoBicho.TPB_ESCALA_SABANA:
            uMaximo = uMaxSabanas;
            break;
            case TipoBicho.TPB_AMPOLLA:
            uMaximo = uMaxAmpollas;
            break;
            case TipoBicho.TPB_JERINGUILLA:
            uMaximo = uMaxJeringuillas;
            break;
            case TipoBicho.TPB_LATA_COMIDA:
            uMaximo = uMaxLatasComida;
            break;
            case TipoBicho.TPB_BOTIQUIN:
            uMaximo = uMaxBotiquines;
            break;
        }
        return uMaximo;
    }

    /// <summary>
    /// Only the six firearm types have ammunition caps; every other type, including explosives such
    /// as TPB_GRANADA, returns 0.
    /// </summary>
    public static uint GetMaxNumMunicionTipoBicho( TipoBicho TpBicho )
    {
        uint uMaximo = 0;
        switch(TpBicho)
        {
            case TipoBicho.TPB_PISTOLA:
            uMaximo = uMaxMunicionPistola;
            break;
            case TipoBicho.TPB_RIFLEFRANCO:
            uMaximo = uMaxMunicionRifleFranco;
            break;
            case TipoBicho.TPB_RIFLE:
            uMaximo = uMaxMunicionRifle;
            break;
            case TipoBicho.TPB_METRALLETA:
            uMaximo = uMaxMunicionMetralleta;
            break;
            case TipoBicho.TPB_ARPON:
            uMaximo = uMaxMunicionArpon;
            break;
            case TipoBicho.TPB_BAZOOKA:
            uMaximo = uMaxMunicionBazooka;
            break;
        }
        return uMaximo;
    }

    /// <summary>
    /// Gives the round capacity of a magazine item. A null item or any item that is not
    /// TPB_CARGADOR gives 0; otherwise the magazine's weapon type selects a firearm item type whose
    /// ammunition cap is returned.
    /// </summary>
    public static uint GetMaxNumBalasCargador( CBicho pBicho )
    {
        uint maxNumBalasCargador = 0;
        if ( pBicho != null && pBicho.GetTipoBicho() == TipoBicho.TPB_CARGADOR ) {
            // For a TPB_CARGADOR item, GetInfoEspecial must hold a TInfoCargador; holding another
            // type makes this cast throw InvalidCastException.
            switch ( ((TInfoCargador)pBicho.GetInfoEspecial()).TipoCargador ) {
                case TTipoArma.ARMA_PISTOLA: maxNumBalasCargador = TablaCantidadesFusion.GetMaxNumMunicionTipoBicho( TipoBicho.TPB_PISTOLA ); break;
                // Weapon and item names do not pair by spelling: ARMA_RIFLE reads the
                // TPB_RIFLEFRANCO cap and ARMA_RIFLECORTO reads the TPB_RIFLE cap, so keep this
                // pairing when editing either enum.
                case TTipoArma.ARMA_RIFLE: maxNumBalasCargador = TablaCantidadesFusion.GetMaxNumMunicionTipoBicho( TipoBicho.TPB_RIFLEFRANCO ); break;
                case TTipoArma.ARMA_RIFLECORTO: maxNumBalasCargador = TablaCantidadesFusion.GetMaxNumMunicionTipoBicho( TipoBicho.TPB_RIFLE ); break;
                case TTipoArma.ARMA_METRALLETA: maxNumBalasCargador = TablaCantidadesFusion.GetMaxNumMunicionTipoBicho( TipoBicho.TPB_METRALLETA ); break;
                case TTipoArma.ARMA_ARPON: maxNumBalasCargador = TablaCantidadesFusion.GetMaxNumMunicionTipoBicho( TipoBicho.TPB_ARPON ); break;
                case TTipoArma.ARMA_BAZOOKA: maxNumBalasCargador = TablaCantidadesFusion.GetMaxNumMunicionTipoBicho( TipoBicho.TPB_BAZOOKA ); break;
            }
        }
        // Stays 0 for a magazine whose weapon type has no case above.
        return maxNumBalasCargador;
    }

    /// <summary>
    /// Casts the stored uint back to int; in an unchecked context a value above int.MaxValue comes
    /// back negative.
    /// </summary>
    public static int GetMinRetales()
    {
        return (int)iMinRetales;
    }

    /// <summary>
    /// Same cast as GetMinRetales, applied to the upper bound.
    /// </summary>
    public static int GetMaxRetales()
    {
        return (int)iMaxRetales;
    }

}
