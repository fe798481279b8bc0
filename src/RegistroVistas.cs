/// <summary>
/// Registry that maps view names to CVista factories, using the same table-driven pattern as the
/// other registries. Each row holds a name, a builder delegate and the runtime type recorded from a
/// built instance. CreaVista builds by name and records the type, and InicializaTablaRegistroVista
/// records the types for all rows up front. GetTipoVista performs the reverse lookup, which only
/// succeeds for rows that have already been filled.
/// </summary>
public class RegistroVistas {
    public class TipoRegistroCVista {
        public delegate CVista ctorFuncionDelegate();
        public readonly string Nombre;
        public ctorFuncionDelegate ctorFuncion;
        public System.Type VMT;

        public TipoRegistroCVista(string aName, ctorFuncionDelegate aDelegate) {
            this.Nombre = aName;
            this.ctorFuncion = aDelegate;
        }
    }

    /// <summary>
    /// Single row, "VistaTriangular", so the valid index range is just 0.
    /// </summary>
    public static TipoRegistroCVista[] TablaRegistroCVista = new TipoRegistroCVista[] {
    new TipoRegistroCVista("VistaTriangular", ConstructorCasteado_CVistaTriangular)
    };

    /// <summary>
    /// Linear search comparing names with Base.strcmp; returns null when nothing matches.
    /// </summary>
    public static TipoRegistroCVista GetRegistro_CVista(string pszNombre) {
        for (int i = 0; (i < TablaRegistroCVista.Length); i++) {
            if (Base.strcmp(TablaRegistroCVista[i].Nombre, pszNombre)==0)
                return TablaRegistroCVista[i];
        }
        return null;
    }

    /// <summary>
    /// Returns null for an unknown name; otherwise returns a new view and stores its runtime type
    /// in the row.
    /// </summary>
    public static CVista CreaVista(string pszNombre) { 
        CVista l_Ret = null;
        TipoRegistroCVista l_Registro = RegistroVistas.GetRegistro_CVista(pszNombre);
        if (l_Registro != null) {
            l_Ret = l_Registro.ctorFuncion();
            l_Registro.VMT = l_Ret.GetType();
        }
        return l_Ret;
    }

    /// <summary>
    /// Matches the exact runtime type against each VMT; returns null while the row has not been
    /// initialised.
    /// </summary>
    public static string GetTipoVista(CVista pObj) {
        System.Type l_Type = pObj.GetType();
        for (uint i = 0; (i < TablaRegistroCVista.Length); i++) {
            if (TablaRegistroCVista[i].VMT == l_Type) 
                return TablaRegistroCVista[i].Nombre;
        }
        return null;
    }
    
    public static string GetNombreVista(uint iNum) {
        if ((iNum < TablaRegistroCVista.Length))
            return TablaRegistroCVista[iNum].Nombre;
        return null;
    }

    public static uint GetCantVista() { 
        return (uint)TablaRegistroCVista.Length;
    }

    /// <summary>
    /// Creates one instance per row only to read its type, so reverse lookups work without
    /// CreaVista having run.
    /// </summary>
    public static void InicializaTablaRegistroVista() {
        for (int i = 0; (i < TablaRegistroCVista.Length); i++) {
            CVista l_Vista = TablaRegistroCVista[i].ctorFuncion();
            TablaRegistroCVista[i].VMT = l_Vista.GetType();
        }
    }

    private static CVistaTriangular Constructor_CVistaTriangular()          { return new CVistaTriangular(); }
    private static CVista ConstructorCasteado_CVistaTriangular()            { return new CVistaTriangular(); }
}
