/*
 * Registers animator filter types under string keys in a fixed table of factory delegates, so
 * callers can build a filter from a name, list the registered names by index and map a filter back
 * to its name. Each table record holds a name, a delegate that returns a new filter typed as the
 * base class, and VMT, the runtime type seen when that delegate last ran. VMT starts empty and is
 * filled by CreaFiltroAnimador for one entry or by InicializaTablaRegistroFiltroAnimador for all
 * entries. GetTipoFiltroAnimador can only resolve types whose entry was filled in this way.
 */
using System;

public class RegistroFiltrosAnimador
{
    /// <summary>
    /// Scans in table order with an exact comparison through Base.strcmp, so the first entry with a
    /// matching name wins. A name that is not in the table returns null.
    /// </summary>
    public static RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador GetRegistro_CFiltroAnimador(string pszNombre)
    {
        for (uint i = 0U; i < (ulong)((long)RegistroFiltrosAnimador.TablaRegistroCFiltroAnimador.Length); ++i)
        {
            if (Base.strcmp(RegistroFiltrosAnimador.TablaRegistroCFiltroAnimador[(int)i].Nombre, pszNombre) == 0)
                return RegistroFiltrosAnimador.TablaRegistroCFiltroAnimador[(int)i];
        }
        return null;
    }

    /// <summary>
    /// Returns null for an unknown name, so callers must check before use. On success it also
    /// writes the new object's runtime type into the entry, which is what lets
    /// GetTipoFiltroAnimador recognise that type later.
    /// </summary>
    public static CFiltroAnimador CreaFiltroAnimador(string pszNombre)
    {
        CFiltroAnimador cfiltroAnimador = null;
        RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador filtroAnimador = RegistroFiltrosAnimador.GetRegistro_CFiltroAnimador(pszNombre);
        if (filtroAnimador != null)
        {
            cfiltroAnimador = filtroAnimador.ctorFuncion();
            // Runs on each creation, so VMT is overwritten every time with the same type the
            // delegate produces.
            filtroAnimador.VMT = cfiltroAnimador.GetType();
        }
        return cfiltroAnimador;
    }

    /// <summary>
    /// Matches the exact runtime type against each recorded VMT. A subclass of a registered filter
    /// is not matched, and an entry never created or initialised still has a null VMT and matches
    /// nothing. A null argument throws on GetType.
    /// </summary>
    public static string GetTipoFiltroAnimador(CFiltroAnimador pObj)
    {
        Type type = pObj.GetType();
        for (uint index = 0U; index < (ulong)((long)RegistroFiltrosAnimador.TablaRegistroCFiltroAnimador.Length); ++index)
        {
            if (RegistroFiltrosAnimador.TablaRegistroCFiltroAnimador[(int)index].VMT == type)
                return RegistroFiltrosAnimador.TablaRegistroCFiltroAnimador[(int)index].Nombre;
        }
        return null;
    }

    /// <summary>
    /// Positional access for enumerating registered names: 0 gives "SOLDADO", 21 gives
    /// "AVION_CAZA", and 22 or more gives null.
    /// </summary>
    public static string GetNombreFiltroAnimador(uint iNum)
    {
        if (iNum < RegistroFiltrosAnimador.TablaRegistroCFiltroAnimador.Length)
            return RegistroFiltrosAnimador.TablaRegistroCFiltroAnimador[(int)iNum].Nombre;
        return null;
    }

    /// <summary>
    /// Always 22 with this table; use it with GetNombreFiltroAnimador to list every key.
    /// </summary>
    public static uint GetCantFiltroAnimador()
    {
        return (uint)RegistroFiltrosAnimador.TablaRegistroCFiltroAnimador.Length;
    }

    /// <summary>
    /// Creates one instance per entry only to record its runtime type, then lets it go. After this,
    /// GetTipoFiltroAnimador can resolve every registered type without any earlier
    /// CreaFiltroAnimador call.
    /// </summary>
    public static void InicializaTablaRegistroFiltroAnimador()
    {
        for (uint index = 0U; index < (ulong)((long)RegistroFiltrosAnimador.TablaRegistroCFiltroAnimador.Length); ++index)
        {
            CFiltroAnimador cfiltroAnimador = RegistroFiltrosAnimador.TablaRegistroCFiltroAnimador[(int)index].ctorFuncion();
            RegistroFiltrosAnimador.TablaRegistroCFiltroAnimador[(int)index].VMT = cfiltroAnimador.GetType();
        }
    }

    /// <summary>
    /// Keys are the upper-case strings, not class names, and several differ from their class.
    /// "SOLDADO" builds CFiltroAnimadorHumano, and "L3000" builds CFiltroAnimadorCamionL3000. Entry
    /// order fixes the indices returned by GetNombreFiltroAnimador. Every delegate points to a
    /// ConstructorCasteado_ method, whose return type matches ctorFuncionDelegate.
    /// </summary>
    private static RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador[] TablaRegistroCFiltroAnimador = new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador[22]
    {
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("SOLDADO", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorHumano)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("WILLIS", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorWillis)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("L3000", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorCamionL3000)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("CAMION_JAPO", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorCamionJapo)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("PANZER3", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorPanzer3)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("TIGER", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorTiger)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("TANKE97", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorTanke97)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("PATRULLERA", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorPatrullera)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("BARCAZA", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorBarcaza)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("T18", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorT18)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("TIBURON", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorTiburon)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("MORSA", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorMorsa)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("COCODRILO", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorCocodrilo)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("ELEFANTE", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorElefante)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("CABALLO", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorCaballo)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("SDK", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorSDK)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("FOCO", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorFoco)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("LANCHA_MOTORA", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorLanchaMotora)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("ZODIAK", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorZodiak)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("ANFIBIO", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorAnfibio)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("ASCENSOR", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorAscensor)),
        new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador("AVION_CAZA", new RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate(RegistroFiltrosAnimador.ConstructorCasteado_CFiltroAnimadorAvionCaza))
    };

    /// <summary>
    /// Returns the concrete type, so this one cannot be wrapped in ctorFuncionDelegate as it
    /// stands.
    /// </summary>
    private static CFiltroAnimadorHumano Constructor_CFiltroAnimadorHumano()
    {
        return new CFiltroAnimadorHumano();
    }

    /// <summary>
    /// Registered under "SOLDADO". It returns the base type, so it fits the delegate signature.
    /// </summary>
    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorHumano()
    {
        return new CFiltroAnimadorHumano();
    }

    private static CFiltroAnimadorWillis Constructor_CFiltroAnimadorWillis()
    {
        return new CFiltroAnimadorWillis();
    }

    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorWillis()
    {
        return new CFiltroAnimadorWillis();
    }

    private static CFiltroAnimadorCamionL3000 Constructor_CFiltroAnimadorCamionL3000()
    {
        return new CFiltroAnimadorCamionL3000();
    }

    /// <summary>
    /// Registered under "L3000".
    /// </summary>
    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorCamionL3000()
    {
        return new CFiltroAnimadorCamionL3000();
    }

    private static CFiltroAnimadorCamionJapo Constructor_CFiltroAnimadorCamionJapo()
    {
        return new CFiltroAnimadorCamionJapo();
    }

    /// <summary>
    /// Registered under "CAMION_JAPO".
    /// </summary>
    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorCamionJapo()
    {
        return new CFiltroAnimadorCamionJapo();
    }

    private static CFiltroAnimadorPanzer3 Constructor_CFiltroAnimadorPanzer3()
    {
        return new CFiltroAnimadorPanzer3();
    }

    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorPanzer3()
    {
        return new CFiltroAnimadorPanzer3();
    }

    private static CFiltroAnimadorTiger Constructor_CFiltroAnimadorTiger()
    {
        return new CFiltroAnimadorTiger();
    }

    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorTiger()
    {
        return new CFiltroAnimadorTiger();
    }

    private static CFiltroAnimadorTanke97 Constructor_CFiltroAnimadorTanke97()
    {
        return new CFiltroAnimadorTanke97();
    }

    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorTanke97()
    {
        return new CFiltroAnimadorTanke97();
    }

    private static CFiltroAnimadorPatrullera Constructor_CFiltroAnimadorPatrullera()
    {
        return new CFiltroAnimadorPatrullera();
    }

    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorPatrullera()
    {
        return new CFiltroAnimadorPatrullera();
    }

    private static CFiltroAnimadorBarcaza Constructor_CFiltroAnimadorBarcaza()
    {
        return new CFiltroAnimadorBarcaza();
    }

    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorBarcaza()
    {
        return new CFiltroAnimadorBarcaza();
    }

    private static CFiltroAnimadorT18 Constructor_CFiltroAnimadorT18()
    {
        return new CFiltroAnimadorT18();
    }

    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorT18()
    {
        return new CFiltroAnimadorT18();
    }

    private static CFiltroAnimadorTiburon Constructor_CFiltroAnimadorTiburon()
    {
        return new CFiltroAnimadorTiburon();
    }

    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorTiburon()
    {
        return new CFiltroAnimadorTiburon();
    }

    private static CFiltroAnimadorMorsa Constructor_CFiltroAnimadorMorsa()
    {
        return new CFiltroAnimadorMorsa();
    }

    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorMorsa()
    {
        return new CFiltroAnimadorMorsa();
    }

    private static CFiltroAnimadorCocodrilo Constructor_CFiltroAnimadorCocodrilo()
    {
        return new CFiltroAnimadorCocodrilo();
    }

    /// <summary>
    /// Registered under "COCODRILO"; this is one of the animal entries in the table.
    /// </summary>
    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorCocodrilo()
    {
        return new CFiltroAnimadorCocodrilo();
    }

    private static CFiltroAnimadorElefante Constructor_CFiltroAnimadorElefante()
    {
        return new CFiltroAnimadorElefante();
    }

    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorElefante()
    {
        return new CFiltroAnimadorElefante();
    }

    private static CFiltroAnimadorCaballo Constructor_CFiltroAnimadorCaballo()
    {
        return new CFiltroAnimadorCaballo();
    }

    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorCaballo()
    {
        return new CFiltroAnimadorCaballo();
    }

    private static CFiltroAnimadorSDK Constructor_CFiltroAnimadorSDK()
    {
        return new CFiltroAnimadorSDK();
    }

    /// <summary>
    /// Registered under "SDK", with the same key as the class suffix.
    /// </summary>
    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorSDK()
    {
        return new CFiltroAnimadorSDK();
    }

    private static CFiltroAnimadorFoco Constructor_CFiltroAnimadorFoco()
    {
        return new CFiltroAnimadorFoco();
    }

    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorFoco()
    {
        return new CFiltroAnimadorFoco();
    }

    private static CFiltroAnimadorLanchaMotora Constructor_CFiltroAnimadorLanchaMotora()
    {
        return new CFiltroAnimadorLanchaMotora();
    }

    /// <summary>
    /// Registered under "LANCHA_MOTORA", with an underscore not present in the class name.
    /// </summary>
    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorLanchaMotora()
    {
        return new CFiltroAnimadorLanchaMotora();
    }

    private static CFiltroAnimadorZodiak Constructor_CFiltroAnimadorZodiak()
    {
        return new CFiltroAnimadorZodiak();
    }

    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorZodiak()
    {
        return new CFiltroAnimadorZodiak();
    }

    private static CFiltroAnimadorAnfibio Constructor_CFiltroAnimadorAnfibio()
    {
        return new CFiltroAnimadorAnfibio();
    }

    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorAnfibio()
    {
        return new CFiltroAnimadorAnfibio();
    }

    private static CFiltroAnimadorAscensor Constructor_CFiltroAnimadorAscensor()
    {
        return new CFiltroAnimadorAscensor();
    }

    /// <summary>
    /// Registered under "ASCENSOR".
    /// </summary>
    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorAscensor()
    {
        return new CFiltroAnimadorAscensor();
    }

    private static CFiltroAnimadorAvionCaza Constructor_CFiltroAnimadorAvionCaza()
    {
        return new CFiltroAnimadorAvionCaza();
    }

    /// <summary>
    /// Registered under "AVION_CAZA", the last entry, at index 21.
    /// </summary>
    private static CFiltroAnimador ConstructorCasteado_CFiltroAnimadorAvionCaza()
    {
        return new CFiltroAnimadorAvionCaza();
    }

    /// <summary>
    /// One table row. Nombre is fixed at construction, while ctorFuncion and VMT are public and
    /// writable, so other code can replace the factory or the recorded type.
    /// </summary>
    public class TipoRegistroCFiltroAnimador
    {
        public readonly string Nombre;
        public RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate ctorFuncion;
        /// <summary>
        /// Null until the delegate has run once through CreaFiltroAnimador or the initialiser; type
        /// lookups skip the entry until then.
        /// </summary>
        public Type VMT;

        public TipoRegistroCFiltroAnimador(
          string aName,
          RegistroFiltrosAnimador.TipoRegistroCFiltroAnimador.ctorFuncionDelegate aDelegate)
        {
            this.Nombre = aName;
            this.ctorFuncion = aDelegate;
        }

        /// <summary>
        /// Takes no arguments and returns the base filter type, so each registered constructor must
        /// build its filter without parameters.
        /// </summary>
        public delegate CFiltroAnimador ctorFuncionDelegate();
    }

}
