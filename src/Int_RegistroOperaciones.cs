/*
 * Turns operation type names from rule data into new operation objects and maps existing objects
 * back to their names, through one table of name, constructor and recorded Type. CreaOperacion
 * finds the entry by name and records the Type it builds. GetTipoOperacion finds the entry by that
 * Type, and InicializaTablaRegistroOperacion records every Type up front so reverse lookups do not
 * depend on what has already been created.
 */
using System;

public class Int_RegistroOperaciones {
    /// <summary>
    /// Entry of the table: the data name, the constructor delegate, and VMT, which holds the built
    /// Type once the constructor has run and is null before that.
    /// </summary>
    public class TipoRegistroCOperacion{
        public readonly string Nombre;
        public ctorFuncionDelegate ctorFuncion;
        public System.Type VMT;

        /// <summary>
        /// The delegate returns the base COperacion so every entry fits the same array.
        /// </summary>
        public delegate COperacion ctorFuncionDelegate();
        public TipoRegistroCOperacion(string aName, ctorFuncionDelegate aFunc) {
            Nombre = aName;
            ctorFuncion = aFunc;
        }
    }

    /// <summary>
    /// Twelve entries; the name OperTeletransporta, for example, builds a COperTeletransporta.
    /// GetNombreOperacion indexes this array directly, and name or Type lookups take the first
    /// match.
    /// </summary>
    public static TipoRegistroCOperacion[] TablaRegistroCOperacion = {
        new TipoRegistroCOperacion("OperCambiaFlagIntendencia", ConstructorCasteado_COperCambiaFlagIntendencia),
        new TipoRegistroCOperacion("OperMataBicho", ConstructorCasteado_COperMataBicho),
        new TipoRegistroCOperacion("OperLanzaEvento", ConstructorCasteado_COperLanzaEvento),
        new TipoRegistroCOperacion("OperActivaAlarma", ConstructorCasteado_COperActivaAlarma),
        new TipoRegistroCOperacion("OperInfoJug", ConstructorCasteado_COperInfoJug),
        new TipoRegistroCOperacion("OperScriptDestrucciones", ConstructorCasteado_COperScriptDestrucciones),
        new TipoRegistroCOperacion("OperNotificaBriefing", ConstructorCasteado_COperNotificaBriefing),
        new TipoRegistroCOperacion("OperInsEnInventario", ConstructorCasteado_COperInsEnInventario),
        new TipoRegistroCOperacion("OperSustituyeBicho", ConstructorCasteado_COperSustituyeBicho),
        new TipoRegistroCOperacion("OperLanzaSonido", ConstructorCasteado_COperLanzaSonido),
        new TipoRegistroCOperacion("OperHazNoPintablesBichosEnZona", ConstructorCasteado_COperHazNoPintablesBichosEnZona),
        new TipoRegistroCOperacion("OperTeletransporta", ConstructorCasteado_COperTeletransporta)
        };

    public static TipoRegistroCOperacion GetRegistro_COperacion(string pszNombre) {
        for (UInt32 i = 0; i < TablaRegistroCOperacion.Length; i++) {
            // Scans in table order; an unknown name returns null.
            if (Base.strcmp(TablaRegistroCOperacion[i].Nombre, pszNombre) == 0) {
                return TablaRegistroCOperacion[i] ;
            }
        }
        return null;
    }

    public static COperacion CreaOperacion(string pszNombre) {
        COperacion retObj = null;
        TipoRegistroCOperacion reg = GetRegistro_COperacion(pszNombre);
        if (reg != null) {
            // A new object is built on each call, and its Type is stored so GetTipoOperacion can
            // later name it.
            retObj = reg.ctorFuncion();
            reg.VMT = retObj.GetType();
        }
        return retObj;
    }

    /// <summary>
    /// Looks up by exact runtime Type; it returns null for unregistered types or for entries whose
    /// Type has not been recorded yet.
    /// </summary>
    public static string GetTipoOperacion(COperacion pObj) {
        System.Type thisVMT = pObj.GetType();

        for (UInt32 i = 0; i < TablaRegistroCOperacion.Length; i++) {
            if (TablaRegistroCOperacion[i].VMT == thisVMT) {
                return TablaRegistroCOperacion[i].Nombre;
            }
        }
        return null;
    }
    public static string GetNombreOperacion(UInt32 iNum) {
        // With 12 entries, index 11 gives OperTeletransporta, and 12 or more gives null.
        if (iNum < TablaRegistroCOperacion.Length) {
            return TablaRegistroCOperacion[iNum].Nombre;
        }
        return null;
    }
    public static UInt32 GetCantOperacion() {
        return (UInt32)TablaRegistroCOperacion.Length;
    }

    public static void InicializaTablaRegistroOperacion() {
        for (UInt32 i = 0; i < TablaRegistroCOperacion.Length; i++) {
            // One instance per entry is built and discarded only to record its Type, so reverse
            // lookups work for every entry after this runs.
            COperacion operacion = TablaRegistroCOperacion[i].ctorFuncion();


            TablaRegistroCOperacion[i].VMT = operacion.GetType();         
        }
    }

    //-----------------------------------
    static COperCambiaFlagIntendencia Constructor_COperCambiaFlagIntendencia()     { return new COperCambiaFlagIntendencia(); }
    /// <summary>
    /// The ConstructorCasteado_ methods return COperacion to fit ctorFuncionDelegate, and they are
    /// what the table references.
    /// </summary>
    static COperacion ConstructorCasteado_COperCambiaFlagIntendencia()  { return new COperCambiaFlagIntendencia();    }

    static COperMataBicho Constructor_COperMataBicho() { return new COperMataBicho(); }
    static COperacion ConstructorCasteado_COperMataBicho() { return new COperMataBicho(); }

    static COperLanzaEvento Constructor_COperLanzaEvento() { return new COperLanzaEvento(); }
    static COperacion ConstructorCasteado_COperLanzaEvento() { return new COperLanzaEvento(); }

    static COperActivaAlarma Constructor_COperActivaAlarma() { return new COperActivaAlarma(); }
    static COperacion ConstructorCasteado_COperActivaAlarma() { return new COperActivaAlarma(); }

    static COperInfoJug Constructor_COperInfoJug() { return new COperInfoJug(); }
    static COperacion ConstructorCasteado_COperInfoJug() { return new COperInfoJug(); }

    static COperScriptDestrucciones Constructor_COperScriptDestrucciones() { return new COperScriptDestrucciones(); }
    static COperacion ConstructorCasteado_COperScriptDestrucciones() { return new COperScriptDestrucciones(); }

    static COperNotificaBriefing Constructor_COperNotificaBriefing() { return new COperNotificaBriefing(); }
    static COperacion ConstructorCasteado_COperNotificaBriefing() { return new COperNotificaBriefing(); }

    static COperInsEnInventario Constructor_COperInsEnInventario() { return new COperInsEnInventario(); }
    static COperacion ConstructorCasteado_COperInsEnInventario() { return new COperInsEnInventario(); }

    static COperSustituyeBicho Constructor_COperSustituyeBicho() { return new COperSustituyeBicho(); }
    static COperacion ConstructorCasteado_COperSustituyeBicho() { return new COperSustituyeBicho(); }

    static COperLanzaSonido Constructor_COperLanzaSonido() { return new COperLanzaSonido(); }
    static COperacion ConstructorCasteado_COperLanzaSonido() { return new COperLanzaSonido(); }

    static COperHazNoPintablesBichosEnZona Constructor_COperHazNoPintablesBichosEnZona() { return new COperHazNoPintablesBichosEnZona(); }
    static COperacion ConstructorCasteado_COperHazNoPintablesBichosEnZona() { return new COperHazNoPintablesBichosEnZona(); }

    static COperTeletransporta Constructor_COperTeletransporta() { return new COperTeletransporta(); }
    static COperacion ConstructorCasteado_COperTeletransporta() { return new COperTeletransporta(); }
}
