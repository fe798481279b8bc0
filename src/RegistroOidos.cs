/// <summary>
/// Registry that maps ear names to COido factories, built the same way as the motor registry: a
/// table of name, builder delegate and recorded runtime type. CreaOido builds an instance by name
/// and records its type, and InicializaTablaRegistroOido records the type for every row.
/// GetTipoOido maps an instance back to its name only after one of those two calls has filled the
/// row.
/// </summary>
public class RegistroOidos {
    public class TipoRegistroCOido {
        public delegate COido ctorFuncionDelegate();
        public readonly string Nombre;
        public ctorFuncionDelegate ctorFuncion;
        public System.Type VMT;

        public TipoRegistroCOido(string aName, ctorFuncionDelegate aFunc) {
          this.Nombre = aName;
          this.ctorFuncion = aFunc;
        }
    }

    /// <summary>
    /// Holds a single row, so GetCantOido returns 1 and GetNombreOido answers only for index 0.
    /// </summary>
    public static TipoRegistroCOido[] TablaRegistroCOido = new TipoRegistroCOido[] {
      new TipoRegistroCOido("Oido", ConstructorCasteado_COido)
    };

    public static TipoRegistroCOido GetRegistro_COido(string pszNombre) {
      for (uint i=0; (i<TablaRegistroCOido.Length); i++) {
        if (Base.strcmp(TablaRegistroCOido[i].Nombre, pszNombre) == 0) 
            return TablaRegistroCOido[i];
      }
      return null;
    }

    /// <summary>
    /// Returns null for an unknown name; otherwise returns a new COido and refreshes the row's VMT.
    /// </summary>
    public static COido CreaOido(string pszNombre) { 
      COido l_Ret = null;
      TipoRegistroCOido l_Registro = GetRegistro_COido(pszNombre);
      if (l_Registro != null) {
        l_Ret = l_Registro.ctorFuncion();
        l_Registro.VMT = l_Ret.GetType();
      }
      return l_Ret;
    }

    /// <summary>
    /// Exact type match against VMT; returns null while VMT is still unset.
    /// </summary>
    public static string GetTipoOido(COido pObj) {
        System.Type l_Type = pObj.GetType();
        for (uint i = 0; (i < TablaRegistroCOido.Length); i++) {
            if (TablaRegistroCOido[i].VMT == l_Type) 
                return TablaRegistroCOido[i].Nombre;
        }
        return null;
    }
    
    public static string GetNombreOido(uint iNum) {
        if (iNum < TablaRegistroCOido.Length)
            return TablaRegistroCOido[iNum].Nombre;
        return null;
    }

    public static uint GetCantOido() { 
      return (uint)TablaRegistroCOido.Length;
    }

    /// <summary>
    /// Each instance is built only to read its type; clearing Obj drops the local reference
    /// straight away.
    /// </summary>
    public static void InicializaTablaRegistroOido() {
      for (uint i=0; i<TablaRegistroCOido.Length; i++) {
        COido Obj = TablaRegistroCOido[i].ctorFuncion();
        TablaRegistroCOido[i].VMT = Obj.GetType();
        Obj = null;
      }
    }

    private static COido Constructor_COido() { return new COido(); }
    private static COido ConstructorCasteado_COido() { return new COido(); }
}
