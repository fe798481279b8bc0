/// <summary>
/// Maps difficulty levels 0 to 2 to names and FLI keys through a static table indexed by level. The
/// current level is read or changed through the global profile manager. The name lookup and the
/// literal and FLI getters share the table and fall back to a default value when the level is out
/// of range.
/// </summary>
public class Dificultad
{
    /// <summary>
    /// Constantes de niveles de dficultad
    /// </summary>
    public const uint ND_FACIL         = 0;
    public const uint ND_NORMAL        = 1;
    public const uint ND_DIFICIL       = 2;
    public const uint CANT_NIVELES_DIFICULTAD = 3;
    public const uint ND_DEFECTO = ND_FACIL;

    /// <summary>
    /// An entry's position in the array equals its ND_ constant, so the entries must stay in
    /// ND_FACIL, ND_NORMAL, ND_DIFICIL order.
    /// </summary>
    static TDificultad[] st_aDificultad = new TDificultad[] { new TDificultad("FACIL",Base.STR2FLI('D','I','F','F')),
                                                        new TDificultad("NORMAL",Base.STR2FLI('D','I','F','N')),
                                                        new TDificultad("DIFICIL",Base.STR2FLI('D','I','F','D')) };

    private sealed class TDificultad
    {
        public readonly string pszNombre;
        public uint uFli;

        public TDificultad(string aName, uint aFli)
        {
            this.pszNombre = aName;
            this.uFli = aFli;
        }

    };//private sealed class TDificultad

    public static uint GetNivelDificultadActual()
    {
        return Globals.g_pPerfiles.GetDificultad();
    }

    public static uint GetNivelDificultadPorNombre(string pszLit)
    {
        uint uNivel = ND_DEFECTO;
        bool bEncontrado = false;

        // The case-insensitive search stops at the first match. For example, "normal" returns 1,
        // and an unknown name returns ND_DEFECTO, which is 0.
        for (uint uIndice = 0; uIndice < CANT_NIVELES_DIFICULTAD && !bEncontrado; ++uIndice)
        {
            if (Base.EqualStringNoCase(st_aDificultad[uIndice].pszNombre, pszLit))
            {
                bEncontrado = true;
                uNivel = uIndice;
            }
        }

        return uNivel;
    }

    public static string GetLitNivelDificultad(uint uNivel)
    {
        return ((uNivel < CANT_NIVELES_DIFICULTAD) ? st_aDificultad[uNivel].pszNombre : "DESCONOCIDO");
    }

    public static string GetLitLocNivelDificultad(uint uNivel)
    {
        string Msg = null;

        // An out-of-range level returns null here, whereas GetMsgNivelDificultad returns
        // "DESCONOCIDO" for the same case.
        if (uNivel < CANT_NIVELES_DIFICULTAD)
        {
            Msg = Globals.g_pGestorStrGlobal.FindString(st_aDificultad[uNivel].uFli, false);
        }
        return Msg;
    }

    public static uint GetFLINivelDificultad(uint uNivel)
    {
        // Returns 0 for an out-of-range level.
        return ((uNivel  < CANT_NIVELES_DIFICULTAD) ? st_aDificultad[uNivel].uFli : 0) ;
    }

    public static void SetNivelDificultadActual(uint uNivelDif)
    {
        Globals.g_pPerfiles.ChangeDificultad(uNivelDif);
    }

    public static void SetNivelDificultadActualComoLaDelUserActual()
    {
        // Does nothing when the global info or the user profile is missing.
        if (Globals.g_pGlobalInfo != null && Globals.g_pGlobalInfo.GetUserPerfil() != null)
            SetNivelDificultadActual(Globals.g_pGlobalInfo.GetUserPerfil().GetDificultad());
    }

    static public string GetMsgNivelDificultad(uint uNivel)
    {
        return ((uNivel < CANT_NIVELES_DIFICULTAD) ? Globals.g_pGestorStrGlobal.FindString(st_aDificultad[uNivel].uFli, false) : "DESCONOCIDO");
    }
};
