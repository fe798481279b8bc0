using class_DBID = System.UInt32;
using class_H3DID = System.UInt64;
using class_string = System.String;
using ArrayDataKeys = System.UInt32;
using uint32 = System.UInt32;
using System;

/// <summary>
/// Registry mapping area names to constructors. The array order defines the index used by
/// GetNombreArea.
/// </summary>
public class RegistroArea
{

    public class TipoRegistroCArea
    {
        public delegate CArea ctorFuncionDelegate();

        public readonly string Nombre;     // Nombre 'string' para identificar desde scripts de consola
        public ctorFuncionDelegate ctorFuncion;    // Puntero a la función constructora
        /// <summary>
        /// Null until InicializaTablaRegistroArea or CreaArea runs for this entry. Until then
        /// GetTipoArea finds nothing for it.
        /// </summary>
        public Type VMT;        // Tabla de funciones virtuales

        public TipoRegistroCArea(string aName, ctorFuncionDelegate aDelegate)
        {
            Nombre = aName;
            ctorFuncion = aDelegate;
        }
    }




    // Funciones de la tabla de registro

    // Busca el Area con el nombre dado y devuelve su registro (recorre la TablaRegistroCArea)
    public static TipoRegistroCArea GetRegistro_CArea(string pszNombre)
    {
        // First match in array order wins, so a duplicate name later in the table is never
        // reached.
        for (uint a = 0; a < TablaRegistroCArea.Length; ++a)
            if (Base.strcmp(TablaRegistroCArea[a].Nombre, pszNombre) == 0)
                return TablaRegistroCArea[a];
        return null;
    }

    // Crea un objeto Area en RAM
    public static CArea CreaArea(string pszNombre)
    {
        CArea pArea = null;

        // Busca el constructor en la tabla de datos de areas registradas
        TipoRegistroCArea pRegistro = GetRegistro_CArea(pszNombre);

        // Si el tipo de area es válido lo crea en memoria
        if (pRegistro != null)
        {
            pArea = pRegistro.ctorFuncion();
            // Storing the Type here lets GetTipoArea resolve objects of this type without the full
            // initialisation pass.
            pRegistro.VMT = pArea.GetType();
        }

        return pArea;
    }

    // Procedimientos para uso por los tipos concretos de area (consultar sus tipos)

    public static string GetTipoArea(CArea pObj)
    {
        // Exact Type comparison. An unregistered subclass of CArea returns null. A null pObj
        // throws.
        Type vmt = pObj.GetType();
        for (uint a = 0; a < TablaRegistroCArea.Length; ++a)
            if (TablaRegistroCArea[a].VMT == vmt)
                return TablaRegistroCArea[a].Nombre;
        return null;
    }
    public static string GetNombreArea(uint iNum)
    {
        // Indices from 0 to Length-1 are valid. Anything larger returns null.
        if (iNum < TablaRegistroCArea.Length)
            return TablaRegistroCArea[iNum].Nombre;
        return null;
    }

    // Funciones de consola

    // Devuelve el número de areas que hay

    public static uint GetCantArea()
    {
        return (uint)TablaRegistroCArea.Length;
    }
    /// <summary>
    /// Creates and throws away one instance per entry just to read its Type, so every constructor
    /// runs once here.
    /// </summary>
    public static void InicializaTablaRegistroArea()
    {
        // Por cada elemento en la tabla de registros de Area
        for (uint a = 0; a < TablaRegistroCArea.Length; ++a)
        {
            // Crea un objeto temporal y lee su tipo

            // La tabla sólo guarda el constructor (ctorFuncionDelegate); el tipo concreto
            // se obtiene aquí creando una instancia temporal

            CArea temp = TablaRegistroCArea[a].ctorFuncion();
            TablaRegistroCArea[a].VMT = temp.GetType();
        }
    }


    // DEFINICIÓN DE CONSTRUCTORES PROPIAMENTE DICHOS
    private static CArea Constructor_CArea()
    {
        return new CArea();
    }
    private static CArea ConstructorCasteado_CArea()
    {
        return new CArea();
    }
    private static CAreaMuro Constructor_CAreaMuro()
    {
        return new CAreaMuro();
    }
    private static CArea ConstructorCasteado_CAreaMuro()
    {
        return new CAreaMuro();
    }
    private static CAreaMuroEncaramable Constructor_CAreaMuroEncaramable()
    {
        return new CAreaMuroEncaramable();
    }
    private static CArea ConstructorCasteado_CAreaMuroEncaramable()
    {
        return new CAreaMuroEncaramable();
    }
    private static CAreaMuroEscalable Constructor_CAreaMuroEscalable()
    {
        return new CAreaMuroEscalable();
    }
    private static CArea ConstructorCasteado_CAreaMuroEscalable()
    {
        return new CAreaMuroEscalable();
    }
    private static CAreaValla Constructor_CAreaValla()
    {
        return new CAreaValla();
    }
    private static CArea ConstructorCasteado_CAreaValla()
    {
        return new CAreaValla();
    }
    private static CAreaFachada Constructor_CAreaFachada()
    {
        return new CAreaFachada();
    }
    private static CArea ConstructorCasteado_CAreaFachada()
    {
        return new CAreaFachada();
    }
    private static CAreaLinea Constructor_CAreaLinea()
    {
        return new CAreaLinea();
    }
    private static CArea ConstructorCasteado_CAreaLinea()
    {
        return new CAreaLinea();
    }
    private static CAreaParedGolpeable Constructor_CAreaParedGolpeable()
    {
        return new CAreaParedGolpeable();
    }
    private static CArea ConstructorCasteado_CAreaParedGolpeable()
    {
        return new CAreaParedGolpeable();
    }



    // NOTA: la asignación entre tipo de area y su entero correspondiente es arbitraria.
    public static TipoRegistroCArea[] TablaRegistroCArea = new TipoRegistroCArea[]
    {
		// Identificador, Constructor con su cast al tipo genérico y VMT null por el momento (necesario por la inicialización estática)
		new TipoRegistroCArea("Area",                   new TipoRegistroCArea.ctorFuncionDelegate(ConstructorCasteado_CArea)),
		new TipoRegistroCArea("Muro",					new TipoRegistroCArea.ctorFuncionDelegate(ConstructorCasteado_CAreaMuro)),
        new TipoRegistroCArea("MuroEncaramable",        new TipoRegistroCArea.ctorFuncionDelegate(ConstructorCasteado_CAreaMuroEncaramable)),
        new TipoRegistroCArea("MuroEscalable",          new TipoRegistroCArea.ctorFuncionDelegate(ConstructorCasteado_CAreaMuroEscalable)),
        new TipoRegistroCArea("Valla",                  new TipoRegistroCArea.ctorFuncionDelegate(ConstructorCasteado_CAreaValla)),
        new TipoRegistroCArea("Fachada",                new TipoRegistroCArea.ctorFuncionDelegate(ConstructorCasteado_CAreaFachada)),
        new TipoRegistroCArea("Linea",                  new TipoRegistroCArea.ctorFuncionDelegate(ConstructorCasteado_CAreaLinea)),
        new TipoRegistroCArea("ParedGolpeable",         new TipoRegistroCArea.ctorFuncionDelegate(ConstructorCasteado_CAreaParedGolpeable))
    };
}
