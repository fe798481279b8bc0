
/// <summary>
/// Keeps two name-keyed factory tables, one for CVolColision and one for CZonaSeleccion. Each entry
/// pairs a name with a delegate that builds a fresh instance and with the runtime type that
/// instance has. Creating by name does a linear lookup with Base.strcmp and then calls the
/// delegate. The reverse lookup, from an object back to its name, compares the object's exact
/// runtime type with each entry's VMT. VMT is filled only when an entry's delegate runs, through
/// the Crea methods or the Inicializa methods, so a table's Inicializa call has to run before
/// reverse lookups can match types that have not been created yet.
/// </summary>
public class RegistroVolColision
{
    /// <summary>
    /// One row of the collision-volume table: Nombre is the lookup key, ctorFuncion builds a new
    /// instance, and VMT caches the System.Type of that instance.
    /// </summary>
    public class TipoRegistroCVolColision
    {
        public delegate CVolColision ctorFuncionDelegate();

        public ctorFuncionDelegate ctorFuncion;
        public readonly string Nombre;
        /// <summary>
        /// Null until the entry's delegate has run once through CreaVolColision or
        /// InicializaTablaRegistroVolColision; GetTipoVolColision cannot match the entry before
        /// that.
        /// </summary>
        public System.Type     VMT;

        //----------
        public TipoRegistroCVolColision(string aName, ctorFuncionDelegate aDelegate)
        {
            Nombre     = aName;
            ctorFuncion = aDelegate;
        }
        //----------
    };
    /// <summary>
    /// Entry order fixes the indexes used by GetNombreVolColision: 0 is "Cilindro", 1 is "Punto"
    /// and 2 is "Poligono".
    /// </summary>
    public static TipoRegistroCVolColision[] TablaRegistroCVolColision =
    {
        new TipoRegistroCVolColision("Cilindro",      ConstructorCasteado_CVolColisionCilindro),

        new TipoRegistroCVolColision("Punto",         ConstructorCasteado_CVolColisionPuntual),
        new TipoRegistroCVolColision("Poligono",      ConstructorCasteado_CVolColisionPoligonal)
    };

    /// <summary>
    /// Scans the table in order and returns the first entry whose Nombre Base.strcmp reports as
    /// equal (0), or null when no name matches.
    /// </summary>
    public static TipoRegistroCVolColision GetRegistro_CVolColision(string pszNombre)
    {
        TipoRegistroCVolColision res = null;

        for (uint i = 0; i < TablaRegistroCVolColision.Length; ++i)
        {
            if (Base.strcmp(TablaRegistroCVolColision[i].Nombre, pszNombre) == 0)
            {
                return TablaRegistroCVolColision[i];
            }
        }
        return res;
    }
    /// <summary>
    /// Returns null for an unknown name. Otherwise it builds a new instance through the entry's
    /// delegate and records the instance's type in VMT, so each successful call also enables the
    /// reverse lookup for that entry.
    /// </summary>
    public static CVolColision CreaVolColision(string pszNombre)
    {
        CVolColision res = null;
        TipoRegistroCVolColision pRegistro = GetRegistro_CVolColision(pszNombre);

        if (pRegistro != null)
        {
            res = pRegistro.ctorFuncion();
            pRegistro.VMT = res.GetType();
        }

        return res;
    }

    /// <summary>
    /// pObj must not be null, since GetType is called on it before any check. Matching is by exact
    /// type, so a type whose entry has no VMT yet, or a type not in the table, yields null.
    /// </summary>
    public static string GetTipoVolColision(CVolColision pObj)
    {
        System.Type objVMT = pObj.GetType();

        for (uint i = 0; i < TablaRegistroCVolColision.Length; ++i)
        {
            if (TablaRegistroCVolColision[i].VMT == objVMT)
            {
                return TablaRegistroCVolColision[i].Nombre;
            }
        }

        return null;
    }

    /// <summary>
    /// Indexes at or beyond the table length give null; with the three entries present, 2 returns
    /// "Poligono" and 3 returns null.
    /// </summary>
    public static string GetNombreVolColision(uint iNum)
    {
        if (iNum < TablaRegistroCVolColision.Length)
        {
            return TablaRegistroCVolColision[iNum].Nombre;
        }
        else
        {
            return null;
        }
    }

    public static uint GetCantVolColision()
    {
        return (uint)TablaRegistroCVolColision.Length;
    }


    /// <summary>
    /// Builds one throwaway instance per entry only to learn its runtime type, so afterwards every
    /// entry has VMT set and GetTipoVolColision can name all three kinds.
    /// </summary>
    public static void InicializaTablaRegistroVolColision()
    {
        for (uint i = 0; i < TablaRegistroCVolColision.Length; ++i)
        {
            CVolColision pObj = TablaRegistroCVolColision[i].ctorFuncion();
            TablaRegistroCVolColision[i].VMT = pObj.GetType();
        }
    }

    private static CVolColisionCilindro Constructor_CVolColisionCilindro()
    {
        return new CVolColisionCilindro();
    }
    private static CVolColisionPuntual Constructor_CVolColisionPuntual()
    {
        return new CVolColisionPuntual();
    }
    private static CVolColisionPoligonal Constructor_CVolColisionPoligonal()
    {
        return new CVolColisionPoligonal();
    }

    /// <summary>
    /// These wrappers return the base CVolColision so they fit ctorFuncionDelegate; each forwards
    /// to the typed constructor with the same suffix.
    /// </summary>
    private static CVolColision ConstructorCasteado_CVolColisionCilindro()
    {
        return Constructor_CVolColisionCilindro();
    }
    private static CVolColision ConstructorCasteado_CVolColisionPuntual()
    {
        return Constructor_CVolColisionPuntual();
    }
    private static CVolColision ConstructorCasteado_CVolColisionPoligonal()
    {
        return Constructor_CVolColisionPoligonal();
    }
};



public class RegistroZonaSeleccion
{
    /// <summary>
    /// Same row layout as TipoRegistroCVolColision, used for selection zones.
    /// </summary>
    public class TipoRegistroCZonaSeleccion
    {
        public delegate CZonaSeleccion ctorFuncionDelegate();

        public readonly string Nombre;
        public ctorFuncionDelegate ctorFuncion;
        public System.Type     VMT;

        //----------
        public TipoRegistroCZonaSeleccion(string aName, ctorFuncionDelegate aFunc)
        {
            Nombre      = aName;
            ctorFuncion = aFunc;
        }
        //----------
    };
    /// <summary>
    /// Sixteen entries. The "Esfera" entry builds the base CZonaSeleccion itself, so
    /// GetTipoZonaSeleccion maps an object of exactly that base type to "Esfera". Order fixes the
    /// GetNombreZonaSeleccion indexes, from 0 for "Esfera" to 15 for "Linea".
    /// </summary>
    public static TipoRegistroCZonaSeleccion[] TablaRegistroCZonaSeleccion =
    {
        new TipoRegistroCZonaSeleccion("Esfera",       ConstructorCasteado_CZonaSeleccion),

        new TipoRegistroCZonaSeleccion("Poly3d",       ConstructorCasteado_CZonaSelPoly3d),
        new TipoRegistroCZonaSeleccion("PolySapelo",   ConstructorCasteado_CZonaSelPolysAPelo),
        new TipoRegistroCZonaSeleccion("Bitmap",       ConstructorCasteado_CZonaSelBitmap),
        new TipoRegistroCZonaSeleccion("Poliedro",     ConstructorCasteado_CZonaSelPoliedro),
        new TipoRegistroCZonaSeleccion("Cilindro",     ConstructorCasteado_CZonaSelCilindro),

        new TipoRegistroCZonaSeleccion("Escala",       ConstructorCasteado_CZonaSeleccionEscala),
        new TipoRegistroCZonaSeleccion("Gancho",       ConstructorCasteado_CZonaSeleccionGancho),
        new TipoRegistroCZonaSeleccion("Valla",        ConstructorCasteado_CZonaSeleccionValla),
        new TipoRegistroCZonaSeleccion("Pared",        ConstructorCasteado_CZonaSeleccionPared),
        new TipoRegistroCZonaSeleccion("LinExtru",     ConstructorCasteado_CZonaSelLinExtru),
        new TipoRegistroCZonaSeleccion("Mampara",      ConstructorCasteado_CZonaSelMampara),
        new TipoRegistroCZonaSeleccion("Charco",       ConstructorCasteado_CZonaSelCharco),
        new TipoRegistroCZonaSeleccion("Fachada",      ConstructorCasteado_CZonaSeleccionFachada),
        new TipoRegistroCZonaSeleccion("Puertas",      ConstructorCasteado_CZonaSelPuertas),
        new TipoRegistroCZonaSeleccion("Linea",        ConstructorCasteado_CZonaSeleccionLinea)
    };

    public static TipoRegistroCZonaSeleccion GetRegistro_CZonaSeleccion(string pszNombre)
    {
        TipoRegistroCZonaSeleccion res = null;

        for (uint i = 0; i < TablaRegistroCZonaSeleccion.Length; ++i)
        {
            if (Base.strcmp(TablaRegistroCZonaSeleccion[i].Nombre, pszNombre) == 0)
            {
                return TablaRegistroCZonaSeleccion[i];
            }
        }
        return res;
    }

    /// <summary>
    /// Returns null for an unknown name; otherwise returns a new zone and stores its type in the
    /// entry's VMT.
    /// </summary>
    public static CZonaSeleccion CreaZonaSeleccion(string pszNombre)
    {
        CZonaSeleccion res = null;
        TipoRegistroCZonaSeleccion pRegistro = GetRegistro_CZonaSeleccion(pszNombre);

        if (pRegistro != null)
        {
            res = pRegistro.ctorFuncion();
            pRegistro.VMT = res.GetType();
        }

        return res;
    }

    public static string GetNombreZonaSeleccion(uint iNum)
    {
        if (iNum < TablaRegistroCZonaSeleccion.Length)
        {
            return TablaRegistroCZonaSeleccion[iNum].Nombre;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Unlike GetTipoVolColision, a null pObj returns null instead of reaching GetType. Because
    /// types are compared exactly, a zone type is named only after its entry's VMT has been set.
    /// </summary>
    public static string GetTipoZonaSeleccion(CZonaSeleccion pObj)
    {
        if (pObj != null)
        {
            System.Type objVMT = pObj.GetType();

            for (uint i = 0; i < TablaRegistroCZonaSeleccion.Length; ++i)
            {
                if (TablaRegistroCZonaSeleccion[i].VMT == objVMT)
                {
                    return TablaRegistroCZonaSeleccion[i].Nombre;
                }
            }
        }

        return null;
    }

    public static uint GetCantZonaSeleccion()
    {
        return (uint)TablaRegistroCZonaSeleccion.Length;
    }


    /// <summary>
    /// Creates and discards one zone per entry so that all sixteen VMT fields are filled before any
    /// reverse lookup.
    /// </summary>
    public static void InicializaTablaRegistroZonaSeleccion()
    {
        for (uint i = 0; i < TablaRegistroCZonaSeleccion.Length; ++i)
        {
            CZonaSeleccion pObj = TablaRegistroCZonaSeleccion[i].ctorFuncion();
            TablaRegistroCZonaSeleccion[i].VMT = pObj.GetType();
        }
    }

    private static CZonaSeleccion Constructor_CZonaSeleccion()
    {
        return new CZonaSeleccion();
    }
    private static CZonaSelPoly3d Constructor_CZonaSelPoly3d()
    {
        return new CZonaSelPoly3d();
    }
    private static CZonaSelPolysAPelo Constructor_CZonaSelPolysAPelo()
    {
        return new CZonaSelPolysAPelo();
    }
    private static CZonaSelBitmap Constructor_CZonaSelBitmap()
    {
        return new CZonaSelBitmap();
    }
    private static CZonaSelPoliedro Constructor_CZonaSelPoliedro()
    {
        return new CZonaSelPoliedro();
    }
    private static CZonaSelCilindro Constructor_CZonaSelCilindro()
    {
        return new CZonaSelCilindro();
    }

    private static CZonaSeleccionEscala Constructor_CZonaSeleccionEscala()
    {
        return new CZonaSeleccionEscala();
    }
    private static CZonaSeleccionGancho Constructor_CZonaSeleccionGancho()
    {
        return new CZonaSeleccionGancho();
    }
    private static CZonaSeleccionValla Constructor_CZonaSeleccionValla()
    {
        return new CZonaSeleccionValla();
    }
    private static CZonaSeleccionPared Constructor_CZonaSeleccionPared()
    {
        return new CZonaSeleccionPared();
    }
    private static CZonaSelLinExtru Constructor_CZonaSelLinExtru()
    {
        return new CZonaSelLinExtru();
    }
    private static CZonaSelMampara Constructor_CZonaSelMampara()
    {
        return new CZonaSelMampara();
    }
    private static CZonaSelCharco Constructor_CZonaSelCharco()
    {
        return new CZonaSelCharco();
    }
    private static CZonaSeleccionFachada Constructor_CZonaSeleccionFachada()
    {
        return new CZonaSeleccionFachada();
    }
    private static CZonaSelPuertas Constructor_CZonaSelPuertas()
    {
        return new CZonaSelPuertas();
    }
    private static CZonaSeleccionLinea Constructor_CZonaSeleccionLinea()
    {
        return new CZonaSeleccionLinea();
    }

    /// <summary>
    /// Base-typed wrappers matching ctorFuncionDelegate; each forwards to the typed constructor
    /// with the same suffix.
    /// </summary>
    private static CZonaSeleccion ConstructorCasteado_CZonaSeleccion()
    {
        return Constructor_CZonaSeleccion();
    }
    private static CZonaSeleccion ConstructorCasteado_CZonaSelPoly3d()
    {
        return Constructor_CZonaSelPoly3d();
    }
    private static CZonaSeleccion ConstructorCasteado_CZonaSelPolysAPelo()
    {
        return Constructor_CZonaSelPolysAPelo();
    }
    private static CZonaSeleccion ConstructorCasteado_CZonaSelBitmap()
    {
        return Constructor_CZonaSelBitmap();
    }
    private static CZonaSeleccion ConstructorCasteado_CZonaSelPoliedro()
    {
        return Constructor_CZonaSelPoliedro();
    }
    private static CZonaSeleccion ConstructorCasteado_CZonaSelCilindro()
    {
        return Constructor_CZonaSelCilindro();
    }

    private static CZonaSeleccion ConstructorCasteado_CZonaSeleccionEscala()
    {
        return Constructor_CZonaSeleccionEscala();
    }
    private static CZonaSeleccion ConstructorCasteado_CZonaSeleccionGancho()
    {
        return Constructor_CZonaSeleccionGancho();
    }
    private static CZonaSeleccion ConstructorCasteado_CZonaSeleccionValla()
    {
        return Constructor_CZonaSeleccionValla();
    }
    private static CZonaSeleccion ConstructorCasteado_CZonaSeleccionPared()
    {
        return Constructor_CZonaSeleccionPared();
    }
    private static CZonaSeleccion ConstructorCasteado_CZonaSelLinExtru()
    {
        return Constructor_CZonaSelLinExtru();
    }
    private static CZonaSeleccion ConstructorCasteado_CZonaSelMampara()
    {
        return Constructor_CZonaSelMampara();
    }
    private static CZonaSeleccion ConstructorCasteado_CZonaSelCharco()
    {
        return Constructor_CZonaSelCharco();
    }
    private static CZonaSeleccion ConstructorCasteado_CZonaSeleccionFachada()
    {
        return Constructor_CZonaSeleccionFachada();
    }
    private static CZonaSeleccion ConstructorCasteado_CZonaSelPuertas()
    {
        return Constructor_CZonaSelPuertas();
    }
    private static CZonaSeleccion ConstructorCasteado_CZonaSeleccionLinea()
    {
        return Constructor_CZonaSeleccionLinea();
    }
};
