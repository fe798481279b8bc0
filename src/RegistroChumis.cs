using class_string = System.String;
using System;


/// <summary>
/// Registry mapping effect names (upper-case keys) to constructors. The array position is the index
/// used by GetNombreChuminada.
/// </summary>
public class RegistroChumis
{

    public class TipoRegistroCChuminada
    {
        public delegate CChuminada ctorFuncionDelegate();

        public readonly string Nombre;     // Nombre 'string' para identificar desde scripts de consola
        public ctorFuncionDelegate ctorFuncion;    // Puntero a la función constructora
        /// <summary>
        /// Null until InicializaTablaRegistroChuminada or CreaChuminada sets it. Before that,
        /// GetTipoChuminada cannot report this entry's name.
        /// </summary>
        public Type VMT;        // Tabla de funciones virtuales

        public TipoRegistroCChuminada(string aName, ctorFuncionDelegate aDelegate)
        {
            Nombre = aName;
            ctorFuncion = aDelegate;
        }
    }




    // Funciones de la tabla de registro

    // Busca la Chuminada con el nombre dado y devuelve su registro (recorre la TablaRegistroCChuminada)
    public static TipoRegistroCChuminada GetRegistro_CChuminada(string pszNombre)
    {
        // Names are compared by Base.strcmp exactly as stored, for example "HUMO_BOTE". The first
        // match in table order wins.
        for (uint a = 0; a < TablaRegistroCChuminada.Length; ++a)
            if (Base.strcmp(TablaRegistroCChuminada[a].Nombre, pszNombre) == 0)
                return TablaRegistroCChuminada[a];
        // An unregistered name gives null, and CreaChuminada passes that null on to its caller.
        return null;
    }

    // Crea un objeto Chuminada en RAM
    public static CChuminada CreaChuminada(string pszNombre)
    {
        CChuminada pChuminada = null;

        // Busca el constructor en la tabla de datos de chuminadas registradas
        TipoRegistroCChuminada pRegistro = GetRegistro_CChuminada(pszNombre);

        // Si el tipo de chuminada es válido lo crea en memoria
        if (pRegistro != null)
        {
            pChuminada = pRegistro.ctorFuncion();
            // Sets the Type from the instance that was actually built, so an entry is correct even
            // if its constructor returns a subclass.
            pRegistro.VMT = pChuminada.GetType();
        }

        return pChuminada;
    }

    // Procedimientos para uso por los tipos concretos de chuminada (consultar sus tipos)

    public static string GetTipoChuminada(CChuminada pObj)
    {
        // Uses the exact runtime Type. For example, a CChumi_HumoBote object matches "HUMO_BOTE"
        // only, never "HUMO", even if it derives from the HUMO type. A null pObj throws.
        Type vmt = pObj.GetType();
        for (uint a = 0; a < TablaRegistroCChuminada.Length; ++a)
            if (TablaRegistroCChuminada[a].VMT == vmt)
                return TablaRegistroCChuminada[a].Nombre;
        return null;
    }
    public static string GetNombreChuminada(uint iNum)
    {
        // With 12 entries, indices 0 to 11 return a name. An index of 12 or more returns null.
        if (iNum < TablaRegistroCChuminada.Length)
            return TablaRegistroCChuminada[iNum].Nombre;
        return null;
    }

    // Funciones de consola

    // Devuelve el número de chuminadas que hay

    public static uint GetCantChuminada()
    {
        return (uint)TablaRegistroCChuminada.Length;
    }
    /// <summary>
    /// Runs every effect constructor once and discards the result. Constructors with side effects
    /// will trigger them here.
    /// </summary>
    public static void InicializaTablaRegistroChuminada()
    {
        // Por cada elemento en la tabla de registros de Chuminada
        for (uint a = 0; a < TablaRegistroCChuminada.Length; ++a)
        {
            // Crea un objeto temporal y lee su tipo

            // La tabla sólo guarda el constructor (ctorFuncionDelegate); el tipo concreto
            // se obtiene aquí creando una instancia temporal

            CChuminada temp = TablaRegistroCChuminada[a].ctorFuncion();
            TablaRegistroCChuminada[a].VMT = temp.GetType();
        }
    }


    // DEFINICIÓN DE CONSTRUCTORES PROPIAMENTE DICHOS
    private static CChuminada Constructor_CChuminada()
    {
        return new CChuminada();
    }
    private static CChuminada ConstructorCasteado_CChuminada()
    {
        return new CChuminada();
    }
    private static CChumi_Anim2d Constructor_CChumi_Anim2d()
    {
        return new CChumi_Anim2d();
    }
    private static CChuminada ConstructorCasteado_CChumi_Anim2d()
    {
        return new CChumi_Anim2d();
    }
    private static CChumi_AnimSimple Constructor_CChumi_AnimSimple()
    {
        return new CChumi_AnimSimple();
    }
    private static CChuminada ConstructorCasteado_CChumi_AnimSimple()
    {
        return new CChumi_AnimSimple();
    }
    private static CChumi_Humo Constructor_CChumi_Humo()
    {
        return new CChumi_Humo();
    }
    private static CChuminada ConstructorCasteado_CChumi_Humo()
    {
        return new CChumi_Humo();
    }
    private static CChumi_HumoBote Constructor_CChumi_HumoBote()
    {
        return new CChumi_HumoBote();
    }
    private static CChuminada ConstructorCasteado_CChumi_HumoBote()
    {
        return new CChumi_HumoBote();
    }
    private static CChumi_HumoGas Constructor_CChumi_HumoGas()
    {
        return new CChumi_HumoGas();
    }
    private static CChuminada ConstructorCasteado_CChumi_HumoGas()
    {
        return new CChumi_HumoGas();
    }
    private static CChumi_Arpon Constructor_CChumi_Arpon()
    {
        return new CChumi_Arpon();
    }
    private static CChuminada ConstructorCasteado_CChumi_Arpon()
    {
        return new CChumi_Arpon();
    }
    private static CPegableYDesaparecible Constructor_CPegableYDesaparecible()
    {
        return new CPegableYDesaparecible();
    }
    private static CChuminada ConstructorCasteado_CPegableYDesaparecible()
    {
        return new CPegableYDesaparecible();
    }
    private static CChumi_HuidaHidroavion Constructor_CChumi_HuidaHidroavion()
    {
        return new CChumi_HuidaHidroavion();
    }
    private static CChuminada ConstructorCasteado_CChumi_HuidaHidroavion()
    {
        return new CChumi_HuidaHidroavion();
    }
    private static CChumi_Fuego Constructor_CChumi_Fuego()
    {
        return new CChumi_Fuego();
    }
    private static CChuminada ConstructorCasteado_CChumi_Fuego()
    {
        return new CChumi_Fuego();
    }
    private static CChumi_Ducha Constructor_CChumi_Ducha()
    {
        return new CChumi_Ducha();
    }
    private static CChuminada ConstructorCasteado_CChumi_Ducha()
    {
        return new CChumi_Ducha();
    }
    private static CChumi_AvionetaHielo Constructor_CChumi_AvionetaHielo()
    {
        return new CChumi_AvionetaHielo();
    }
    private static CChuminada ConstructorCasteado_CChumi_AvionetaHielo()
    {
        return new CChumi_AvionetaHielo();
    }



    // NOTA: la asignación entre tipo de chuminada y su entero correspondiente es arbitraria.
    public static TipoRegistroCChuminada[] TablaRegistroCChuminada = new TipoRegistroCChuminada[]
    {
		// Identificador, Constructor con su cast al tipo genérico y VMT null por el momento (necesario por la inicialización estática)
		new TipoRegistroCChuminada("CHUMINADA",                   new TipoRegistroCChuminada.ctorFuncionDelegate(ConstructorCasteado_CChuminada)),
        new TipoRegistroCChuminada("ANIM_2D",                     new TipoRegistroCChuminada.ctorFuncionDelegate(ConstructorCasteado_CChumi_Anim2d)),
        new TipoRegistroCChuminada("ANIM_SIMPLE",                 new TipoRegistroCChuminada.ctorFuncionDelegate(ConstructorCasteado_CChumi_AnimSimple)),
        new TipoRegistroCChuminada("HUMO",                        new TipoRegistroCChuminada.ctorFuncionDelegate(ConstructorCasteado_CChumi_Humo)),
        new TipoRegistroCChuminada("HUMO_BOTE",                   new TipoRegistroCChuminada.ctorFuncionDelegate(ConstructorCasteado_CChumi_HumoBote)),
        new TipoRegistroCChuminada("HUMO_GAS",                    new TipoRegistroCChuminada.ctorFuncionDelegate(ConstructorCasteado_CChumi_HumoGas)),
        new TipoRegistroCChuminada("ARPON",                       new TipoRegistroCChuminada.ctorFuncionDelegate(ConstructorCasteado_CChumi_Arpon)),
        new TipoRegistroCChuminada("PEGABLE_Y_DESAPARECIBLE",     new TipoRegistroCChuminada.ctorFuncionDelegate(ConstructorCasteado_CPegableYDesaparecible)),
        new TipoRegistroCChuminada("HUIDA_HIDROAVION",            new TipoRegistroCChuminada.ctorFuncionDelegate(ConstructorCasteado_CChumi_HuidaHidroavion)),
        new TipoRegistroCChuminada("FUEGO",                       new TipoRegistroCChuminada.ctorFuncionDelegate(ConstructorCasteado_CChumi_Fuego)),
        new TipoRegistroCChuminada("DUCHA",                       new TipoRegistroCChuminada.ctorFuncionDelegate(ConstructorCasteado_CChumi_Ducha)),
        new TipoRegistroCChuminada("AVIONETA_HIELO",              new TipoRegistroCChuminada.ctorFuncionDelegate(ConstructorCasteado_CChumi_AvionetaHielo))
    };
}
