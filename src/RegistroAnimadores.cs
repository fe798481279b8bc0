using class_DBID = System.UInt32;
using class_H3DID = System.UInt64;
using class_string = System.String;
using ArrayDataKeys = System.UInt32;
using uint32 = System.UInt32;
using System;

/// <summary>
/// Registry mapping animator names to constructors. An entry's position in TablaRegistroCAnimador
/// is its index for GetNombreAnimador, so reordering entries changes what each index means.
/// </summary>
public class RegistroAnimadores
{

    /// <summary>
    /// One registry entry: a name, the constructor that builds the object, and the concrete Type,
    /// which is filled in only once an instance has been created.
    /// </summary>
    public class TipoRegistroCAnimador
    {
        public delegate CAnimador ctorFuncionDelegate();

        public readonly string Nombre;     // Nombre 'string' para identificar desde scripts de consola
        public ctorFuncionDelegate ctorFuncion;    // Puntero a la función constructora
        /// <summary>
        /// Null until InicializaTablaRegistroAnimador or CreaAnimador runs for this entry.
        /// GetTipoAnimador cannot match an entry while this is still null.
        /// </summary>
        public Type VMT;        // Tabla de funciones virtuales

        public TipoRegistroCAnimador(string aName, ctorFuncionDelegate aDelegate)
        {
            Nombre = aName;
            ctorFuncion = aDelegate;
        }
    }




    // Funciones de la tabla de registro

    // Busca el Animador con el nombre dado y devuelve su registro (recorre la TablaRegistroCAnimador)
    public static TipoRegistroCAnimador GetRegistro_CAnimador(string pszNombre)
    {
        // Linear scan in table order. If two entries share a name, the first one wins. Base.strcmp
        // decides what counts as a match.
        for (uint a = 0; a < TablaRegistroCAnimador.Length; ++a)
            if (Base.strcmp(TablaRegistroCAnimador[a].Nombre, pszNombre) == 0)
                return TablaRegistroCAnimador[a];
        // An unknown name gives null rather than an exception, so callers must check the result.
        return null;
    }

    // Crea un objeto Animador en RAM
    public static CAnimador CreaAnimador(string pszNombre)
    {
        CAnimador pAnimador = null;

        // Busca el constructor en la tabla de datos de animadores registrados
        TipoRegistroCAnimador pRegistro = GetRegistro_CAnimador(pszNombre);

        // Si el tipo de animador es válido lo crea en memoria
        if (pRegistro != null)
        {
            // Every call builds a new instance. The registry keeps no reference to the objects it
            // creates.
            pAnimador = pRegistro.ctorFuncion();
            // Records the Type on the entry as a side effect, so GetTipoAnimador works for this
            // entry even if the table was never initialised.
            pRegistro.VMT = pAnimador.GetType();
        }

        // Null when the name is not registered.
        return pAnimador;
    }

    // Procedimientos para uso por los tipos concretos de animador (consultar sus tipos)

    public static string GetTipoAnimador(CAnimador pObj)
    {
        // Matches on the exact runtime Type, not on assignability. A subclass that has no entry of
        // its own returns null instead of its parent's name. A null pObj throws.
        Type vmt = pObj.GetType();
        for (uint a = 0; a < TablaRegistroCAnimador.Length; ++a)
            if (TablaRegistroCAnimador[a].VMT == vmt)
                return TablaRegistroCAnimador[a].Nombre;
        return null;
    }
    public static string GetNombreAnimador(uint iNum)
    {
        // Any index at or past the table length gives null. Because the index is uint, a negative
        // value cannot be passed.
        if (iNum < TablaRegistroCAnimador.Length)
            return TablaRegistroCAnimador[iNum].Nombre;
        return null;
    }

    // Funciones de consola

    // Devuelve el número de animadores que hay

    public static uint GetCantAnimador()
    {
        return (uint)TablaRegistroCAnimador.Length;
    }
    /// <summary>
    /// Must run before any GetTipoAnimador call that relies on entries never passed through
    /// CreaAnimador. It builds and discards one instance of every registered type, so each
    /// constructor must work at that point.
    /// </summary>
    public static void InicializaTablaRegistroAnimador()
    {
        // Por cada elemento en la tabla de registros de Animador
        for (uint a = 0; a < TablaRegistroCAnimador.Length; ++a)
        {
            // Crea un objeto temporal y lee su tipo

            // La tabla sólo guarda el constructor (ctorFuncionDelegate); el tipo concreto
            // se obtiene aquí creando una instancia temporal

            CAnimador temp = TablaRegistroCAnimador[a].ctorFuncion();
            TablaRegistroCAnimador[a].VMT = temp.GetType();
        }
    }


    // DEFINICIÓN DE CONSTRUCTORES PROPIAMENTE DICHOS
    private static CAnimadorSimple Constructor_CAnimadorSimple()
    {
        return new CAnimadorSimple();
    }
    private static CAnimador ConstructorCasteado_CAnimadorSimple()
    {
        return new CAnimadorSimple();
    }
    private static CAnimadorHumano Constructor_CAnimadorHumano()
    {
        return new CAnimadorHumano();
    }
    private static CAnimador ConstructorCasteado_CAnimadorHumano()
    {
        return new CAnimadorHumano();
    }
    private static CAnimadorVehiculo Constructor_CAnimadorVehiculo()
    {
        return new CAnimadorVehiculo();
    }
    private static CAnimador ConstructorCasteado_CAnimadorVehiculo()
    {
        return new CAnimadorVehiculo();
    }
    private static CAnimadorVehiculoWillis Constructor_CAnimadorVehiculoWillis()
    {
        return new CAnimadorVehiculoWillis();
    }
    private static CAnimador ConstructorCasteado_CAnimadorVehiculoWillis()
    {
        return new CAnimadorVehiculoWillis();
    }
    private static CAnimadorVehiculoCamion Constructor_CAnimadorVehiculoCamion()
    {
        return new CAnimadorVehiculoCamion();
    }
    private static CAnimador ConstructorCasteado_CAnimadorVehiculoCamion()
    {
        return new CAnimadorVehiculoCamion();
    }
    private static CAnimadorVehiculoTanque Constructor_CAnimadorVehiculoTanque()
    {
        return new CAnimadorVehiculoTanque();
    }
    private static CAnimador ConstructorCasteado_CAnimadorVehiculoTanque()
    {
        return new CAnimadorVehiculoTanque();
    }
    private static CAnimadorVehiculoAscensor Constructor_CAnimadorVehiculoAscensor()
    {
        return new CAnimadorVehiculoAscensor();
    }
    private static CAnimador ConstructorCasteado_CAnimadorVehiculoAscensor()
    {
        return new CAnimadorVehiculoAscensor();
    }
    private static CAnimadorArmaEstatica Constructor_CAnimadorArmaEstatica()
    {
        return new CAnimadorArmaEstatica();
    }
    private static CAnimador ConstructorCasteado_CAnimadorArmaEstatica()
    {
        return new CAnimadorArmaEstatica();
    }
    private static CAnimadorArmaEstaticaCanion Constructor_CAnimadorArmaEstaticaCanion()
    {
        return new CAnimadorArmaEstaticaCanion();
    }
    private static CAnimador ConstructorCasteado_CAnimadorArmaEstaticaCanion()
    {
        return new CAnimadorArmaEstaticaCanion();
    }
    private static CAnimadorAnimal Constructor_CAnimadorAnimal()
    {
        return new CAnimadorAnimal();
    }
    private static CAnimador ConstructorCasteado_CAnimadorAnimal()
    {
        return new CAnimadorAnimal();
    }
    private static CAnimadorAnimalElefante Constructor_CAnimadorAnimalElefante()
    {
        return new CAnimadorAnimalElefante();
    }
    private static CAnimador ConstructorCasteado_CAnimadorAnimalElefante()
    {
        return new CAnimadorAnimalElefante();
    }
    private static CAnimadorAnimalCaballo Constructor_CAnimadorAnimalCaballo()
    {
        return new CAnimadorAnimalCaballo();
    }
    private static CAnimador ConstructorCasteado_CAnimadorAnimalCaballo()
    {
        return new CAnimadorAnimalCaballo();
    }



    // NOTA: la asignación entre tipo de animador y su entero correspondiente es arbitraria.
    public static TipoRegistroCAnimador[] TablaRegistroCAnimador = new TipoRegistroCAnimador[]
    {
		// Identificador, Constructor con su cast al tipo genérico y VMT null por el momento (necesario por la inicialización estática)
		new TipoRegistroCAnimador("AnimadorSimple",                   new TipoRegistroCAnimador.ctorFuncionDelegate(ConstructorCasteado_CAnimadorSimple)),
        new TipoRegistroCAnimador("AnimadorHumano",                   new TipoRegistroCAnimador.ctorFuncionDelegate(ConstructorCasteado_CAnimadorHumano)),
		new TipoRegistroCAnimador("AnimadorVehiculo",                   new TipoRegistroCAnimador.ctorFuncionDelegate(ConstructorCasteado_CAnimadorVehiculo)),
		new TipoRegistroCAnimador("AnimadorVehiculoWillis",                   new TipoRegistroCAnimador.ctorFuncionDelegate(ConstructorCasteado_CAnimadorVehiculoWillis)),
		new TipoRegistroCAnimador("AnimadorVehiculoCamion",                   new TipoRegistroCAnimador.ctorFuncionDelegate(ConstructorCasteado_CAnimadorVehiculoCamion)),
		new TipoRegistroCAnimador("AnimadorVehiculoTanque",                   new TipoRegistroCAnimador.ctorFuncionDelegate(ConstructorCasteado_CAnimadorVehiculoTanque)),
        new TipoRegistroCAnimador("AnimadorVehiculoAscensor",                   new TipoRegistroCAnimador.ctorFuncionDelegate(ConstructorCasteado_CAnimadorVehiculoAscensor)),
        new TipoRegistroCAnimador("AnimadorArmaEstatica",                   new TipoRegistroCAnimador.ctorFuncionDelegate(ConstructorCasteado_CAnimadorArmaEstatica)),
        new TipoRegistroCAnimador("AnimadorArmaEstaticaCanion",                   new TipoRegistroCAnimador.ctorFuncionDelegate(ConstructorCasteado_CAnimadorArmaEstaticaCanion)),
        new TipoRegistroCAnimador("AnimadorAnimal",                   new TipoRegistroCAnimador.ctorFuncionDelegate(ConstructorCasteado_CAnimadorAnimal)),
        new TipoRegistroCAnimador("AnimadorAnimalElefante",                   new TipoRegistroCAnimador.ctorFuncionDelegate(ConstructorCasteado_CAnimadorAnimalElefante)),
        new TipoRegistroCAnimador("AnimadorAnimalCaballo",                   new TipoRegistroCAnimador.ctorFuncionDelegate(ConstructorCasteado_CAnimadorAnimalCaballo))
    };
}
