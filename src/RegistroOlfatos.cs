/// <summary>
/// Registry that maps smell-sense names to COlfato factories, using the same layout as the other
/// registries: each row holds a name, a builder delegate and a recorded runtime type. CreaOlfato
/// builds an instance by name and records its type. InicializaTablaRegistroOlfato records the type
/// for every row, and GetTipoOlfato can map an instance back to its name only after one of those
/// calls has filled the row.
/// </summary>
public class RegistroOlfatos {
    public class TipoRegistroCOlfato {
        public delegate COlfato ctorFuncionDelegate();
        public readonly string Nombre;
        public ctorFuncionDelegate ctorFuncion;
        public System.Type VMT;

        public TipoRegistroCOlfato(string aName, ctorFuncionDelegate aFunc) {
          this.Nombre = aName;
          this.ctorFuncion = aFunc;
        }
    };

    /// <summary>
    /// Holds the single row "Olfato", so GetCantOlfato returns 1 and index 0 is the only valid one.
    /// </summary>
    public static TipoRegistroCOlfato[] TablaRegistroCOlfato = new TipoRegistroCOlfato[] {
      new TipoRegistroCOlfato("Olfato", ConstructorCasteado_COlfato)
    };

    public static TipoRegistroCOlfato GetRegistro_COlfato(string pszNombre) {
        for (uint i=0; (i<TablaRegistroCOlfato.Length); i++) {
           if (Base.strcmp(TablaRegistroCOlfato[i].Nombre, pszNombre) == 0) 
             return TablaRegistroCOlfato[i];
        }
        return null;
    } 

    /// <summary>
    /// Returns null for an unknown name; otherwise returns a new COlfato and refreshes the row's
    /// VMT.
    /// </summary>
    public static COlfato CreaOlfato(string pszNombre) { 
      COlfato l_Ret = null;
      TipoRegistroCOlfato l_Registro = GetRegistro_COlfato(pszNombre);
      if (l_Registro != null) {
        l_Ret = l_Registro.ctorFuncion();
        l_Registro.VMT = l_Ret.GetType();
      }
      return l_Ret;
    }

    /// <summary>
    /// Compares the exact runtime type, so subclasses do not match, and rows not yet initialised
    /// never match.
    /// </summary>
    public static string GetTipoOlfato(COlfato pObj) {
        System.Type l_Type = pObj.GetType();
        for (uint i = 0; (i < TablaRegistroCOlfato.Length); i++) {
          if (TablaRegistroCOlfato[i].VMT == l_Type) 
            return TablaRegistroCOlfato[i].Nombre;
        }
        return null;
    }
    
    public static string GetNombreOlfato(uint iNum) {
        if (iNum < TablaRegistroCOlfato.Length)
            return TablaRegistroCOlfato[iNum].Nombre;
        return null;
    }

    public static uint GetCantOlfato() { 
      return (uint)TablaRegistroCOlfato.Length;
    }
    /// <summary>
    /// Builds one instance per row only to record its type for GetTipoOlfato.
    /// </summary>
    public static void InicializaTablaRegistroOlfato() {
      for (uint i=0; (i<TablaRegistroCOlfato.Length); i++) {
        COlfato Obj = TablaRegistroCOlfato[i].ctorFuncion();
        TablaRegistroCOlfato[i].VMT = Obj.GetType();
      }
    }

    private static COlfato Constructor_COlfato() { return new COlfato(); }
    private static COlfato ConstructorCasteado_COlfato() { return new COlfato(); }
}
