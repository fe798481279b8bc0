/// <summary>
/// Holds two lookup tables, one of explosion parameters and one of graphic-effect settings, each
/// indexed directly by its enum's integer value. InsertaExplosionGraficaEnMundo reads the graphic
/// record, then chooses particle effects from the sector's graphic terrain type. Afterwards it adds
/// a ground mark, smoke and a ring of fire items according to the record's flags and counts.
/// Results go into the shared world object held in Globals.
/// </summary>
public class TRegistroTiposExplosion
{
    public TTipoExplosion TipoExplosion;
    public float fRadioIni;
    public float fRadioFin;
    public float fAltura;
    public float fVelExpans;
    public uint uDuracion;
    public uint uGradoExplosion;


    public TRegistroTiposExplosion(TTipoExplosion anExp, float aIni, float aFin, float aAlt, float aVel, uint aDur, ExplosionesEnum aGra)
        {
        this.TipoExplosion = anExp;
        this.fRadioIni = aIni;
        this.fRadioFin = aFin;
        this.fAltura = aAlt;
        this.fVelExpans = aVel;
        this.uDuracion = aDur;
        // Stored as the enum's integer value, so the grade is kept as a plain number.
        this.uGradoExplosion = (uint)aGra;
    }

    /// <summary>
    /// No search is done, so entry n of the table must be the record for enum value n; a value
    /// outside 0 to 8 throws IndexOutOfRangeException.
    /// </summary>
    public static TRegistroTiposExplosion
        GetRegistroTiposExplosion(TTipoExplosion TipoExplosion)
    {
        return pTablaRegistrosTiposExplosion[(int)TipoExplosion];


    }
    /// <summary>
    /// Order must follow TTipoExplosion exactly, because the getter indexes by position. The final
    /// NUM_TIPOSEXPLOSION row is all zero, so asking for the count value returns an empty record
    /// instead of throwing.
    /// </summary>
    static TRegistroTiposExplosion[]
        pTablaRegistrosTiposExplosion = new TRegistroTiposExplosion[9]{
        new TRegistroTiposExplosion(TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,0.0f,20f,20f,10f,11,ExplosionesEnum.EXPLOSION_GRADO_MENOR),
        new TRegistroTiposExplosion(TTipoExplosion.EXPLO_MINA_ANTICARRO,0.0f,20f,20f,10f,11,ExplosionesEnum.EXPLOSION_GRADO_INTERMEDIO),
        new TRegistroTiposExplosion(TTipoExplosion.EXPLO_MINA_SUBMARINA,20f,20f,0f,10f,11,ExplosionesEnum.EXPLOSION_GRADO_INTERMEDIO),
        new TRegistroTiposExplosion(TTipoExplosion.EXPLO_BOMBA,0f,200f,50f,20f,11,ExplosionesEnum.EXPLOSION_GRADO_MAYOR),
        new TRegistroTiposExplosion(TTipoExplosion.EXPLO_GRANADA,0f,95f,60f,20f,6,ExplosionesEnum.EXPLOSION_GRADO_INTERMEDIO),
        new TRegistroTiposExplosion(TTipoExplosion.EXPLO_CANION,0f,95f,60f,20f,6,ExplosionesEnum.EXPLOSION_GRADO_MAYOR),
        new TRegistroTiposExplosion(TTipoExplosion.EXPLO_TANQUE,0f,95f,60f,20f,6,ExplosionesEnum.EXPLOSION_GRADO_MAYOR),
        new TRegistroTiposExplosion(TTipoExplosion.EXPLO_BAZOOKA,0f,95f,60f,20f,6,ExplosionesEnum.EXPLOSION_GRADO_INTERMEDIO),
        new TRegistroTiposExplosion(TTipoExplosion.NUM_TIPOSEXPLOSION,0,0,0,0,0,ExplosionesEnum.EXPLOSION_GRADO_MENOR)
    };



}

public class TRegistroTiposExplosionGrafica
{
    public TTipoExplosionGrafica TipoExplosion;
    public uint nBrazos;
    public uint nDebris;
    public uint nParticulasHumo;
    public bool bHuella;
    public bool bFuego;
    public bool bSolida;


    /// <summary>
    /// Only copies its arguments; the three flags mean ground mark, fire and solid, in that order.
    /// </summary>
    public TRegistroTiposExplosionGrafica(TTipoExplosionGrafica anExp, uint aB, uint aD, uint aP, bool aH, bool aF, bool aS)
        {
        this.TipoExplosion = anExp;
        this.nBrazos = aB;
        this.nDebris = aD;
        this.nParticulasHumo = aP;
        this.bHuella = aH;
        this.bFuego = aF;
        this.bSolida = aS;
    }

    /// <summary>
    /// Like the other getter, this relies on the table position equalling the enum value; values
    /// past 10 throw.
    /// </summary>
    public static TRegistroTiposExplosionGrafica
        GetRegistroTiposExplosionGrafica(TTipoExplosionGrafica TipoExplosionGrafica)
    {
        return pTablaRegistrosTiposExplosionGrafica[(int)TipoExplosionGrafica];


    }


    /// <summary>
    /// Row order must match TTipoExplosionGrafica. Example: EXPLO_GRA_MOLOTOV is the only row with
    /// bFuego set, so only it spawns fire, plus 4 smoke particles and a ground mark.
    /// </summary>
    static readonly TRegistroTiposExplosionGrafica    []
        pTablaRegistrosTiposExplosionGrafica= new TRegistroTiposExplosionGrafica[11]{
        new TRegistroTiposExplosionGrafica(TTipoExplosionGrafica.EXPLO_GRA_SIMPLE                    ,0,0,0,false,false,false),
        new TRegistroTiposExplosionGrafica(TTipoExplosionGrafica.EXPLO_GRA_MINA_ANTIPERSONAL             ,4,1,0,true,false,false),
        new TRegistroTiposExplosionGrafica(TTipoExplosionGrafica.EXPLO_GRA_BOMBA                          ,5,3,0,true,false,false),
        new TRegistroTiposExplosionGrafica(TTipoExplosionGrafica.EXPLO_GRA_GRANADA                        ,8,0,0,false,false,false),
        new TRegistroTiposExplosionGrafica(TTipoExplosionGrafica.EXPLO_GRA_BAZOOKA                        ,8,0,0,false,false,false),
        new TRegistroTiposExplosionGrafica(TTipoExplosionGrafica.EXPLO_GRA_CANION_ESTATICO            ,8,8,0,true,false,false),
        new TRegistroTiposExplosionGrafica(TTipoExplosionGrafica.EXPLO_GRA_CANION_TANQUE             	,8,8,0,true,false,false),
        new TRegistroTiposExplosionGrafica(TTipoExplosionGrafica.EXPLO_GRA_EXPLOSION_TANQUE        	,8,8,30,true,false,false),
        new TRegistroTiposExplosionGrafica(TTipoExplosionGrafica.EXPLO_GRA_EXPLOSION_VENTANA      	,0,4,8,false,false,false),
        new TRegistroTiposExplosionGrafica(TTipoExplosionGrafica.EXPLO_GRA_MOLOTOV                   ,0,0,4,true,true,false),
        new TRegistroTiposExplosionGrafica(TTipoExplosionGrafica.NUM_TIPOSEXPLOSIONGRAFICA          ,0,0,0,false,false,false)
    };

    /// <summary>
    /// The terrain switch decides which particle effects appear, while the ground mark, smoke and
    /// fire that follow depend on the record. Example: EXPLO_GRA_EXPLOSION_TANQUE on ordinary
    /// ground gives a smoke arm, a scorch mark and 30 smoke particles.
    /// </summary>
    public static void InsertaExplosionGraficaEnMundo(
        TVector3 Pos,
        TSector pSector,
        TTipoExplosionGrafica TipoExplosionGrafica,
        bool bCompruebaTerreno = false)
    {


        TRegistroTiposExplosionGrafica tiposExplosionGrafica = TRegistroTiposExplosionGrafica.GetRegistroTiposExplosionGrafica(TipoExplosionGrafica);

        uint indiceEscenario = (uint)pSector.GetIndiceEscenario();

        uint nParticulasHumo = tiposExplosionGrafica.nParticulasHumo;
        // No ground mark is left on deep-water or underwater sectors, even if the record asks for
        // one.
        bool ponerHuella = !pSector.EsTerrenoAguaProfunda() && !pSector.EsTerrenoSubmarino() && tiposExplosionGrafica.bHuella;
        bool ponerFuego = tiposExplosionGrafica.bFuego;

        // The visual scenario is fetched once here and passed to the Init calls in the liquid
        // terrain branches.
        CEscenarioMundoVisual escenarioVisual = Globals.g_pMundo.GetDescEscenario((int)indiceEscenario).GetEmv();


        CVPSBrazoHumoExplosion pcBrazo = null;

        CVPSExplosionTerreno pcExpTerreno = null;

        switch (pSector.GetTipoTerrenoGrafico())
        {
            // Boiling and lava terrain share one branch: a smoke arm plus a terrain burst.
            case TipoTerrenoGrafico.TERRENOGRAFICO_HIERVE:
            case TipoTerrenoGrafico.TERRENOGRAFICO_LAVA:

                pcBrazo = new CVPSBrazoHumoExplosion();

                if (pcBrazo != null)
                {
                    // A nonzero status from Init or from insertion into the world counts as
                    // failure, and the local reference is cleared; the next effect is still tried.
                    if (pcBrazo.Init(escenarioVisual, Pos, 0, null, 0, "ExplAdd00", 25, true) != 0 ||
                       Globals.g_pMundo.MeteParticulaEnMundo(pcBrazo) != 0)
                    {
                        pcBrazo = null;
                    }
                }

                pcExpTerreno = new CVPSExplosionTerreno();

                if (pcExpTerreno != null)
                {
                    if (pcExpTerreno.Init(escenarioVisual, Pos, "exp_hl", 50, 1) != 0 ||
                       Globals.g_pMundo.MeteParticulaEnMundo(pcExpTerreno) != 0)
                    {
                        pcExpTerreno = null;
                    }
                }

                break;

            // Shoreline gets two effects at different heights: "exp_pl" one unit above the impact,
            // then a splash at the original height.
            case TipoTerrenoGrafico.TERRENOGRAFICO_ORILLA:


                TVector3 vPos;
                vPos = (default);

                GlobalMembers.SetVector(ref vPos, Pos.x, Pos.y, (Pos.z + 1.0f));
                pcExpTerreno = new CVPSExplosionTerreno();

                if (pcExpTerreno != null)
                {
                    if (pcExpTerreno.Init(escenarioVisual, vPos, "exp_pl", 50, 1) != 0 ||
                       Globals.g_pMundo.MeteParticulaEnMundo(pcExpTerreno) != 0)
                    {
                        pcExpTerreno = null;
                    }
                }


                // Moves back down to Pos.z, because vPos was raised by one for the first effect.
                vPos.z -= 1.0f;
                pcExpTerreno = new CVPSExplosionTerreno();
                
                if (pcExpTerreno != null)
                {
                    if (pcExpTerreno.Init(escenarioVisual, vPos, "JumpSplash", 30, 5) != 0 ||
                       Globals.g_pMundo.MeteParticulaEnMundo(pcExpTerreno) != 0)
                    {
                        pcExpTerreno = null;
                    }
                }

                break;

            // Deep water gets only the splash; ponerHuella was already false for this terrain.
            case TipoTerrenoGrafico.TERRENOGRAFICO_AGUA_PROFUNDA:


                pcExpTerreno = new CVPSExplosionTerreno();

                if (pcExpTerreno != null)
                {
                    if (pcExpTerreno.Init(escenarioVisual, Pos, "JumpSplash", 30, 5) != 0 ||
                       Globals.g_pMundo.MeteParticulaEnMundo(pcExpTerreno) != 0)
                    {
                        pcExpTerreno = null;
                    }
                }
                break;

            // Any other terrain uses the Init overload that takes the graphic type itself; its
            // return values are not checked here.
            default:

                pcBrazo = new CVPSBrazoHumoExplosion();
                pcBrazo.Init(TipoExplosionGrafica, Pos, (int)indiceEscenario);
                Globals.g_pMundo.MeteParticulaEnMundo(pcBrazo);

                break;
        }


        // The mark bitmap and the value 500 are the same for every explosion type.
        if (ponerHuella)
        {
            CGestorHuellas gestorHuellas = Globals.g_pMundo.GetDescEscenario((int)indiceEscenario).GetEmv().GetGestorHuellas();
            gestorHuellas.CrearHuellaBitmap(Pos, Globals.g_RecursosEfectosEspeciales.GetBitmapByName("GrndDark72"), 500);
        }


        // Smoke is created only when the record asks for at least one particle, for example 30 for
        // the tank explosion.
        if (nParticulasHumo > 0)
        {
            Globals.g_pMundo.Chumi_CreaHumo((int)indiceEscenario, Pos, nParticulasHumo, 0, true, 60);
        }


        CChumi_Fuego fuego;
        if (ponerFuego)
        {

            // The offsets are added to the impact point, with z always 0, so the fire items sit
            // around it at the same height.
            TVector3[] desfasevectorFuego = new TVector3[]
            {
                     new TVector3 { x = 15, y = 19,  z = 0 }
                    ,new TVector3 { x = 6,  y = 7,   z = 0 }
                    ,new TVector3 { x = 13, y = 0,   z = 0 }
                    ,new TVector3 { x = 0,  y = -10,  z = 0 }
                    ,new TVector3 { x = 4,  y = 6,   z = 0 }
                    ,new TVector3 { x = 2,  y = 22,  z = 0 }
                    ,new TVector3 { x = -16, y = 9,   z = 0 }
                    ,new TVector3 { x = -10, y = -20,  z = 0 }
                    ,new TVector3 { x = 1,  y = -21,  z = 0 }
                    ,new TVector3 { x = -5, y = -6,   z = 0 }
                    ,new TVector3 { x = -12, y = 2,   z = 0 }
            };

            // The duration and speed arrays run parallel to the offsets, so index i of all three
            // describes one fire item.
            uint[] durChumismo = new uint[]
            {
                    67,101,91,114,127,94,73,76,113,99,118
            };

            uint[] velChumismo = new uint[]
            {
                   35,30,70,40,60,30,55,45,45,35,55
            };

            // The count 11 is fixed and must match the length of all three arrays. Example: i = 0
            // places fire at Pos + (15, 19, 0) with duration 67 and speed 35.
            for (int i = 0; i < 11; i++)
            {
                // The chuminada registry builds the item by name, and the cast assumes "FUEGO"
                // produces a CChumi_Fuego.
                fuego = (CChumi_Fuego)RegistroChumis.CreaChuminada("FUEGO");
                TVector3 vClav;

                vClav = (default);



                GlobalMembers.AddVector(ref vClav, Pos, desfasevectorFuego[i]);
                fuego.Init((int)indiceEscenario, vClav, durChumismo[i], 5, velChumismo[i],
                      GlobalMembers.MakeVector3(0, 0, 0));
                // Each fire item goes into the world one at a time, right after its Init.
                Globals.g_pMundo.Inserta_Chuminada(fuego);
            }
        }


    }
}
