/*
 * Maps condition type names to factory functions, so rules can build conditions from the names in
 * their data, and maps live objects back to those names. Each table entry pairs a name with a
 * constructor delegate and, once that constructor has run, the runtime Type it produced.
 * CreaCondicion looks entries up by name and GetTipoCondicion looks them up by Type.
 * InicializaTablaRegistroCondicion fills in every entry's Type up front, so reverse lookups work
 * before any condition has been created by name.
 */
using System;

public class Int_RegistroCondiciones {
    /// <summary>
    /// One table entry: the name used in rule data, a constructor, and in VMT the Type that
    /// constructor produces. VMT stays null until the constructor has run through CreaCondicion or
    /// InicializaTablaRegistroCondicion.
    /// </summary>
    public class TipoRegistroCCondicion{
        public readonly string Nombre;
        public ctorFuncionDelegate ctorFuncion;
        public System.Type VMT;

        /// <summary>
        /// Returning the base CCondicion lets every entry share one delegate type and one array.
        /// </summary>
        public delegate CCondicion ctorFuncionDelegate();
        public TipoRegistroCCondicion(string aName, ctorFuncionDelegate aFunc) {
            Nombre = aName;
            ctorFuncion = aFunc;
        }
    }

    /// <summary>
    /// Position matters: GetNombreCondicion indexes this array directly, and lookups by name or by
    /// Type return the first match, so a later duplicate name would never be found.
    /// </summary>
    public static TipoRegistroCCondicion[] TablaRegistroCCondicion = {
        new TipoRegistroCCondicion("CondBichoMuerto", ConstructorCasteado_CCondBichoMuerto),
        new TipoRegistroCCondicion("CondBichosMuertos", ConstructorCasteado_CCondBichosMuertos),
        new TipoRegistroCCondicion("CondFlagIntendencia", ConstructorCasteado_CCondFlagIntendencia),
        new TipoRegistroCCondicion("CondZonaConSoldados", ConstructorCasteado_CCondZonaConSoldados),
        new TipoRegistroCCondicion("CondBichoEnZona", ConstructorCasteado_CCondBichoEnZona),
        new TipoRegistroCCondicion("CondBichosEnZona", ConstructorCasteado_CCondBichosEnZona),
        new TipoRegistroCCondicion("CondEvento", ConstructorCasteado_CCondEvento),
        new TipoRegistroCCondicion("CondListaEventos", ConstructorCasteado_CCondListaEventos),
        new TipoRegistroCCondicion("CondInfoJug", ConstructorCasteado_CCondInfoJug),
        new TipoRegistroCCondicion("CondBichosEnBichos", ConstructorCasteado_CCondBichosEnBichos),
        new TipoRegistroCCondicion("CondTipoBichoEnBichos", ConstructorCasteado_CCondTipoBichoEnBichos),
        new TipoRegistroCCondicion("CondMisionNoAbortada", ConstructorCasteado_CCondMisionNoAbortada),
        new TipoRegistroCCondicion("CondBichosVivosGS", ConstructorCasteado_CCondBichosVivosGS),
        new TipoRegistroCCondicion("CondBichoVacio", ConstructorCasteado_CCondBichoVacio),
        new TipoRegistroCCondicion("CondLineaVisibilidad", ConstructorCasteado_CCondLineaVisibilidad),
        };

    public static TipoRegistroCCondicion GetRegistro_CCondicion(string pszNombre) {
        for (UInt32 i = 0; i < TablaRegistroCCondicion.Length; i++) {
            // A linear scan in table order; a name that is not in the table returns null.
            if (Base.strcmp(TablaRegistroCCondicion[i].Nombre, pszNombre) == 0) {
                return TablaRegistroCCondicion[i] ;
            }
        }
        return null;
    }

    public static CCondicion CreaCondicion(string pszNombre) {
        CCondicion retObj = null;
        TipoRegistroCCondicion reg = GetRegistro_CCondicion(pszNombre);
        if (reg != null) {
            // Every call builds a new object. Recording its Type lets GetTipoCondicion name this
            // object later, even without the up-front table initialisation.
            retObj = reg.ctorFuncion();
            reg.VMT = retObj.GetType();
        }
        return retObj;
    }

    /// <summary>
    /// Maps an object back to its registered name by exact runtime Type. It returns null when the
    /// type is not in the table or when its entry has no Type recorded yet.
    /// </summary>
    public static string GetTipoCondicion(CCondicion pObj) {
        System.Type thisVMT = pObj.GetType();

        for (UInt32 i = 0; i < TablaRegistroCCondicion.Length; i++) {
            if (TablaRegistroCCondicion[i].VMT == thisVMT) {
                return TablaRegistroCCondicion[i].Nombre;
            }
        }
        return null;
    }
    public static string GetNombreCondicion(UInt32 iNum)
    {
        // Valid indexes run from 0 to the count minus 1: with the 15 entries here, 14 gives the
        // last name and 15 gives null.
        if (iNum < TablaRegistroCCondicion.Length)
        {
            return TablaRegistroCCondicion[iNum].Nombre;
        }
        return null;
    }
    public static UInt32 GetCantCondicion()
    {
        // Together with GetNombreCondicion, this lets callers list every registered name.
        return (UInt32)TablaRegistroCCondicion.Length;
    }

    public static void InicializaTablaRegistroCondicion() {
        for (UInt32 i = 0; i < TablaRegistroCCondicion.Length; i++) {
            // Builds one throwaway instance per entry only to record its Type, so GetTipoCondicion
            // works for every registered type before any condition has been created by name.
            CCondicion condicion = TablaRegistroCCondicion[i].ctorFuncion();


            TablaRegistroCCondicion[i].VMT = condicion.GetType();         
        }
    }

    //-----------------------------------
    static CCondBichoMuerto Constructor_CCondBichoMuerto() { return new CCondBichoMuerto(); }
     /// <summary>
     /// Each ConstructorCasteado_ method returns its new object typed as CCondicion so that it fits
     /// ctorFuncionDelegate; these are the methods the table references.
     /// </summary>
     static CCondicion ConstructorCasteado_CCondBichoMuerto() { return new CCondBichoMuerto(); }

     static CCondBichosMuertos Constructor_CCondBichosMuertos() { return new CCondBichosMuertos(); }
     static CCondicion ConstructorCasteado_CCondBichosMuertos() { return new CCondBichosMuertos(); }

     static CCondFlagIntendencia Constructor_CCondFlagIntendencia() { return new CCondFlagIntendencia(); }
     static CCondicion ConstructorCasteado_CCondFlagIntendencia() { return new CCondFlagIntendencia(); }

     static CCondZonaConSoldados Constructor_CCondZonaConSoldados() { return new CCondZonaConSoldados(); }
     static CCondicion ConstructorCasteado_CCondZonaConSoldados() { return new CCondZonaConSoldados(); }

     static CCondBichoEnZona Constructor_CCondBichoEnZona() { return new CCondBichoEnZona(); }
     static CCondicion ConstructorCasteado_CCondBichoEnZona() { return new CCondBichoEnZona(); }

     static CCondBichosEnZona Constructor_CCondBichosEnZona() { return new CCondBichosEnZona(); }
     static CCondicion ConstructorCasteado_CCondBichosEnZona() { return new CCondBichosEnZona(); }

     static CCondEvento Constructor_CCondEvento() { return new CCondEvento();}
     static CCondicion ConstructorCasteado_CCondEvento() { return new CCondEvento(); }

     static CCondListaEventos Constructor_CCondListaEventos() { return new CCondListaEventos(); }
     static CCondicion ConstructorCasteado_CCondListaEventos() { return new CCondListaEventos(); }

     static CCondInfoJug Constructor_CCondInfoJug() { return new CCondInfoJug(); }
     static CCondicion ConstructorCasteado_CCondInfoJug() { return new CCondInfoJug(); }

     static CCondBichosEnBichos Constructor_CCondBichosEnBichos() { return new CCondBichosEnBichos(); }
     static CCondicion ConstructorCasteado_CCondBichosEnBichos() { return new CCondBichosEnBichos(); }

     static CCondTipoBichoEnBichos Constructor_CCondTipoBichoEnBichos() { return new CCondTipoBichoEnBichos(); }
     static CCondicion ConstructorCasteado_CCondTipoBichoEnBichos() { return new CCondTipoBichoEnBichos(); }

     static CCondMisionNoAbortada Constructor_CCondMisionNoAbortada() { return new CCondMisionNoAbortada(); }
     static CCondicion ConstructorCasteado_CCondMisionNoAbortada() { return new CCondMisionNoAbortada(); }
     static CCondBichosVivosGS Constructor_CCondBichosVivosGS() { return new CCondBichosVivosGS(); }
     static CCondicion ConstructorCasteado_CCondBichosVivosGS() { return new CCondBichosVivosGS(); }
     static CCondBichoVacio Constructor_CCondBichoVacio() { return new CCondBichoVacio(); }
     static CCondicion ConstructorCasteado_CCondBichoVacio() { return new CCondBichoVacio(); }

     static CCondLineaVisibilidad Constructor_CCondLineaVisibilidad() { return new CCondLineaVisibilidad(); }
     static CCondicion ConstructorCasteado_CCondLineaVisibilidad() { return new CCondLineaVisibilidad(); }
}
