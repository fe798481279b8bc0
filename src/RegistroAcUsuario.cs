/*
 * Keeps a fixed table that maps each user-action name to a function that builds that action, and
 * uses it to create actions by name and to map a live action back to its name. Each entry starts
 * with only its name and its constructor delegate. Its VMT field, the runtime Type of what the
 * constructor builds, is filled in for every entry by InicializaTablaRegistroAcUsuario, or for one
 * entry when CreaAcUsuario creates it. Lookup by name and by number works from the start. The
 * reverse lookup by Type in GetTipoAcUsuario only finds entries whose VMT has been set, so
 * initialization must run before that lookup is relied on. The order of entries in the table fixes
 * the numbers used by GetNombreAcUsuario and counted by GetCantAcUsuario.
 */
using System;
using SectionZero;

/// <summary>
/// A purely static registry: all its state lives in the public static array
/// TablaRegistroCAcUsuario, built by its field initializer before the class is first used. Every
/// caller shares and can change the same entries and their VMT values.
/// </summary>
public class RegistroAcUsuario
    {
    //==================================================================================
    // Devuelve un registro de la tabla para el nombre pasado.
    // Si no encuentra ninguna, devuelve null.
    // Técnicamente sólo debería llamarse al registrar el arquetipo, para guardar el VMT.
    //----------------------------------------------------------------------------------
    public static TipoRegistroCAcUsuario GetRegistro_CAcUsuario( string pszNombre )
        {
        // Linear scan in table order. The uint counter and the int Length are both widened to long
        // for the comparison, so it cannot wrap. With the 96 entries now listed, an unknown name
        // costs 96 calls to Base.strcmp.
        for ( uint i=0; i<TablaRegistroCAcUsuario.Length; i++ )
            {
            // A zero result from Base.strcmp counts as a match, and the first matching entry is
            // returned, so of two entries sharing a name only the earlier could be reached. The
            // key is the table string, which is not always the class name without its C:
            // CAUCambioPostura is registered as "AUCambiarPostura".
            if ( Base.strcmp( TablaRegistroCAcUsuario[ i ].Nombre, pszNombre ) == 0 )
                return TablaRegistroCAcUsuario[ i ];
            }//for

        // Reached for any name not in the table; CreaAcUsuario passes this null on as its own
        // result.
        return null;
        }
    //==================================================================================
    // Crea una instancia del AcUsuario con dicho nombre.
    // Devuelve null si ese nombre de acción de usuario no existe.
    //----------------------------------------------------------------------------------
    public static CAcUsuario CreaAcUsuario( string pszNombre )
        {
        // Stays null when the name is unknown, and that null is what the method then returns.
        CAcUsuario pAcu = null;

        // The lookup comes first so that an unknown name builds nothing and leaves every VMT
        // untouched.
        TipoRegistroCAcUsuario pReg = GetRegistro_CAcUsuario( pszNombre );
        // Only a found entry is used. Its delegate builds a new instance on every call, and the
        // instance's runtime Type is written to that entry's VMT, overwriting any earlier value
        // with the same Type. So after one successful CreaAcUsuario("AUGoTo"), GetTipoAcUsuario
        // can map a CAUGoTo back to "AUGoTo" even if InicializaTablaRegistroAcUsuario never ran.
        if ( pReg != null )
            {
            // Crea la acción de usuario
            pAcu = pReg.ctorFuncion(  );
            // Pone el VMT por arquetipo, para ahorrar memoria.
            pReg.VMT = pAcu.GetType(  );
            }//if
        // The caller gets the only reference to the new object; the registry keeps just its Type.
        return pAcu;
        }
    //==================================================================================
    // Devuelve el nombre de un acusuario.
    // NOTA: Por la forma en la que funciona la RTTI, tiene que ser estática.
    //----------------------------------------------------------------------------------
    public static string GetTipoAcUsuario( CAcUsuario pObj )
        {
        // Obtiene el RTTI del tipo de la acción.
        Type pMiRTTI = pObj.GetType(  );

        // Busca en la lista de Acciones de usuario, la que coincide con el mismo RTTI.
        for ( uint i=0; i<TablaRegistroCAcUsuario.Length; i++ )
            {
            // Matches by exact Type equality against stored VMT values. An entry is found only if
            // its VMT was set earlier by InicializaTablaRegistroAcUsuario or CreaAcUsuario;
            // entries still holding null never match, because GetType never returns null. A class
            // derived from a registered one, but not registered itself, gets no match. Example:
            // after initialization a CAUDispararBazooka yields "AUBazooka", the name at index 39.
            // pObj must not be null, since GetType is called on it before the loop.
            if ( TablaRegistroCAcUsuario[ i ].VMT == pMiRTTI )
                return TablaRegistroCAcUsuario[ i ].Nombre;
            }//for
        // Null means either that the type is not in the table or that its entry has no VMT yet;
        // the caller cannot tell which.
        return null;
        }
    //==================================================================================
    // Devuelve el nombre del tipo situado en la lista espeficicada por el número.
    // devuelve NULL si el número es erroneo.
    //----------------------------------------------------------------------------------
    public static string GetNombreAcUsuario( uint iNum )
        {
        // iNum is unsigned, so this single upper-bound check rejects every invalid value. With 96
        // entries, 0 gives "AUAcuchillar", 95 gives "AUDesactivarDetonador", and 96 falls through
        // to null.
        if ( iNum < TablaRegistroCAcUsuario.Length ) 
            return TablaRegistroCAcUsuario[ iNum ].Nombre;
        // An out-of-range number returns null here instead of throwing as direct indexing of the
        // array would.
        return null;
        }
    //==================================================================================
    // Devuelve la cantidad de tipos en la lista.
    // Casteada a uint para evitar falsos positivos en los bucles... (compara uint con uint)
    //----------------------------------------------------------------------------------
    public static uint GetCantAcUsuario(  )
        {
        // Gives 96 for the table as listed, so valid numbers for GetNombreAcUsuario run from 0 to
        // 95. Inserting or removing an entry changes this count and shifts the number of every
        // entry after it.
        return ( uint ) TablaRegistroCAcUsuario.Length;
        }
    //==================================================================================
    // Inicializa la tabla REGISTRADORA, creando las instancias y "cuajando" las VMTs.
    //----------------------------------------------------------------------------------
    public static void InicializaTablaRegistroAcUsuario(  )
        {
        // Calls every constructor delegate once, in table order, only to learn the runtime Type
        // each one produces. The instance is dropped right after GetType, so any side effects of
        // those constructors happen here for all 96 actions. Running it again writes the same
        // Types back. If a constructor throws, the loop stops and the later entries keep a null
        // VMT. It must run before GetTipoAcUsuario is relied on for actions never created through
        // CreaAcUsuario.
        for ( uint i=0; i<TablaRegistroCAcUsuario.Length; i++ )
            {
            // Crea la acción de usuario
            CAcUsuario pAcu = TablaRegistroCAcUsuario[ i ].ctorFuncion(  );
            // Pone el VMT por arquetipo, para ahorrar memoria.
            TablaRegistroCAcUsuario[ i ].VMT = pAcu.GetType(  );
            }//for
        }
    //==================================================================================
    // Funciones reales que crean las instancias de cada acción de usuario
    //----------------------------------------------------------------------------------
    private static CAUAcuchillar Constructor_CAUAcuchillar()
        {
        // Returns the concrete CAUAcuchillar type, so code holding the result needs no cast; each
        // call builds a new object.
        return new CAUAcuchillar();
        }
    /// <summary>
    /// Returns the base type CAcUsuario, exactly the return type of ctorFuncionDelegate. This is
    /// the method the table binds to "AUAcuchillar" at index 0, so both
    /// CreaAcUsuario("AUAcuchillar") and the initialization loop go through it.
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUAcuchillar()
        {
        return new CAUAcuchillar();
        }

    /// <summary>
    /// Every action below follows the same pattern as CAUAcuchillar: one method returning its own
    /// class and a ConstructorCasteado_ twin returning CAcUsuario, which is the one the table
    /// stores. Neither caches anything, and each call makes a fresh object.
    /// </summary>
    private static CAUGoTo Constructor_CAUGoTo()
        {
        return new CAUGoTo();
        }
    /// <summary>
    /// Bound to "AUGoTo" at index 1; the Type of the CAUGoTo built here is what lands in that
    /// entry's VMT.
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUGoTo()
        {
        return new CAUGoTo();
        }
    private static CAUDispararArma Constructor_CAUDispararArma()
        {
        return new CAUDispararArma();
        }
    /// <summary>
    /// Table entry 2, "AUDispararArma"; GetNombreAcUsuario(2) returns that string.
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUDispararArma()
        {
        return new CAUDispararArma();
        }
    private static CAUUsarVehiculo Constructor_CAUUsarVehiculo()
        {
        return new CAUUsarVehiculo();
        }
    /// <summary>
    /// Entry 3, "AUUsarVehiculo"; the name used to create it and the name returned for a
    /// CAUUsarVehiculo are the same string.
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUUsarVehiculo()
        {
        return new CAUUsarVehiculo();
        }
    private static CAUUsarTransfer Constructor_CAUUsarTransfer()
        {
        return new CAUUsarTransfer();
        }
    private static CAcUsuario ConstructorCasteado_CAUUsarTransfer()
        {
        return new CAUUsarTransfer();
        }
    private static CAUCoger Constructor_CAUCoger()
        {
        return new CAUCoger();
        }
    /// <summary>
    /// Entry 5, "AUCoger".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUCoger()
        {
        return new CAUCoger();
        }
    private static CAUManejarSenuelo Constructor_CAUManejarSenuelo()
        {
        return new CAUManejarSenuelo();
        }
    private static CAcUsuario ConstructorCasteado_CAUManejarSenuelo()
        {
        return new CAUManejarSenuelo();
        }
    private static CAUPonerSenuelo Constructor_CAUPonerSenuelo()
        {
        return new CAUPonerSenuelo();
        }
    /// <summary>
    /// Entry 7, "AUPonerSenuelo"; it sits directly after "AUManejarSenuelo", and each has its own
    /// builder and its own VMT.
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUPonerSenuelo()
        {
        return new CAUPonerSenuelo();
        }
    private static CAUEscalar Constructor_CAUEscalar()
        {
        return new CAUEscalar();
        }
    private static CAcUsuario ConstructorCasteado_CAUEscalar()
        {
        return new CAUEscalar();
        }
    private static CAUSoltarBicho Constructor_CAUSoltarBicho()
        {
        return new CAUSoltarBicho();
        }
    /// <summary>
    /// Entry 9, "AUSoltarBicho".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUSoltarBicho()
        {
        return new CAUSoltarBicho();
        }
    private static CAUDetenido Constructor_CAUDetenido()
        {
        return new CAUDetenido();
        }
    /// <summary>
    /// Entry 10, "AUDetenido"; CreaAcUsuario("AUDetenido") reaches this method after ten failed
    /// name comparisons.
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUDetenido()
        {
        return new CAUDetenido();
        }
    private static CAUUsarEscala Constructor_CAUUsarEscala()
        {
        return new CAUUsarEscala();
        }
    private static CAcUsuario ConstructorCasteado_CAUUsarEscala()
        {
        return new CAUUsarEscala();
        }
    private static CAULlevarMuerto Constructor_CAULlevarMuerto()
        {
        return new CAULlevarMuerto();
        }
    private static CAcUsuario ConstructorCasteado_CAULlevarMuerto()
        {
        return new CAULlevarMuerto();
        }
    private static CAUNadar Constructor_CAUNadar()
        {
        return new CAUNadar();
        }
    /// <summary>
    /// Entry 13, "AUNadar".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUNadar()
        {
        return new CAUNadar();
        }
    private static CAUDistraerAleman Constructor_CAUDistraerAleman()
        {
        return new CAUDistraerAleman();
        }
    private static CAcUsuario ConstructorCasteado_CAUDistraerAleman()
        {
        return new CAUDistraerAleman();
        }
    private static CAUSaltarValla Constructor_CAUSaltarValla()
        {
        return new CAUSaltarValla();
        }
    /// <summary>
    /// Entry 15, "AUSaltarValla".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUSaltarValla()
        {
        return new CAUSaltarValla();
        }
    private static CAUBucear Constructor_CAUBucear()
        {
        return new CAUBucear();
        }
    private static CAcUsuario ConstructorCasteado_CAUBucear()
        {
        return new CAUBucear();
        }
    private static CAUEncaramarse Constructor_CAUEncaramarse()
        {
        return new CAUEncaramarse();
        }
    /// <summary>
    /// Entry 17, "AUEncaramarse".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUEncaramarse()
        {
        return new CAUEncaramarse();
        }
    private static CAUUsarArmaEstatica Constructor_CAUUsarArmaEstatica()
        {
        return new CAUUsarArmaEstatica();
        }
    private static CAcUsuario ConstructorCasteado_CAUUsarArmaEstatica()
        {
        return new CAUUsarArmaEstatica();
        }
    private static CAUExaminar Constructor_CAUExaminar()
        {
        return new CAUExaminar();
        }
    private static CAcUsuario ConstructorCasteado_CAUExaminar()
        {
        return new CAUExaminar();
        }
    private static CAUIrPegaoAPared Constructor_CAUIrPegaoAPared()
        {
        return new CAUIrPegaoAPared();
        }
    /// <summary>
    /// Entry 20, "AUIrPegaoAPared"; the registered string keeps the class's own spelling.
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUIrPegaoAPared()
        {
        return new CAUIrPegaoAPared();
        }
    private static CAUReparar Constructor_CAUReparar()
        {
        return new CAUReparar();
        }
    private static CAcUsuario ConstructorCasteado_CAUReparar()
        {
        return new CAUReparar();
        }
    private static CAULanzarGranada Constructor_CAULanzarGranada()
        {
        return new CAULanzarGranada();
        }
    private static CAcUsuario ConstructorCasteado_CAULanzarGranada()
        {
        return new CAULanzarGranada();
        }
    private static CAUDetectarExplosivos Constructor_CAUDetectarExplosivos()
        {
        return new CAUDetectarExplosivos();
        }
    /// <summary>
    /// Entry 23, "AUDetectarExplosivos".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUDetectarExplosivos()
        {
        return new CAUDetectarExplosivos();
        }
    private static CAUMirarPorTransfer Constructor_CAUMirarPorTransfer()
        {
        return new CAUMirarPorTransfer();
        }
    private static CAcUsuario ConstructorCasteado_CAUMirarPorTransfer()
        {
        return new CAUMirarPorTransfer();
        }
    private static CAUApuntarPorTransfer Constructor_CAUApuntarPorTransfer()
        {
        return new CAUApuntarPorTransfer();
        }
    private static CAcUsuario ConstructorCasteado_CAUApuntarPorTransfer()
        {
        return new CAUApuntarPorTransfer();
        }
    private static CAUSaltarPorTransfer Constructor_CAUSaltarPorTransfer()
        {
        return new CAUSaltarPorTransfer();
        }
    /// <summary>
    /// Entry 26, "AUSaltarPorTransfer", one of several transfer actions registered next to each
    /// other at 24 to 26.
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUSaltarPorTransfer()
        {
        return new CAUSaltarPorTransfer();
        }
    private static CAUAbrirCajaFuerte Constructor_CAUAbrirCajaFuerte()
        {
        return new CAUAbrirCajaFuerte();
        }
    private static CAcUsuario ConstructorCasteado_CAUAbrirCajaFuerte()
        {
        return new CAUAbrirCajaFuerte();
        }
    private static CAUTirarseDeCabeza Constructor_CAUTirarseDeCabeza()
        {
        return new CAUTirarseDeCabeza();
        }
    /// <summary>
    /// Entry 28, "AUTirarseDeCabeza".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUTirarseDeCabeza()
        {
        return new CAUTirarseDeCabeza();
        }
    /// <summary>
    /// The class is CAUCambioPostura, but its table entry is named "AUCambiarPostura". A lookup
    /// built from the class name, "AUCambioPostura", finds nothing and CreaAcUsuario returns null.
    /// </summary>
    private static CAUCambioPostura Constructor_CAUCambioPostura()
        {
        return new CAUCambioPostura();
        }
    /// <summary>
    /// Entry 29, so GetNombreAcUsuario(29) and GetTipoAcUsuario on a CAUCambioPostura both return
    /// "AUCambiarPostura".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUCambioPostura()
        {
        return new CAUCambioPostura();
        }
    private static CAUUsarInteriorVehiculo Constructor_CAUUsarInteriorVehiculo()
        {
        return new CAUUsarInteriorVehiculo();
        }
    private static CAcUsuario ConstructorCasteado_CAUUsarInteriorVehiculo()
        {
        return new CAUUsarInteriorVehiculo();
        }
    private static CAUUsarAsientoConductor Constructor_CAUUsarAsientoConductor()
        {
        return new CAUUsarAsientoConductor();
        }
    private static CAcUsuario ConstructorCasteado_CAUUsarAsientoConductor()
        {
        return new CAUUsarAsientoConductor();
        }
    private static CAUUsarAsientoArtillero Constructor_CAUUsarAsientoArtillero()
        {
        return new CAUUsarAsientoArtillero();
        }
    /// <summary>
    /// Entry 32, "AUUsarAsientoArtillero".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUUsarAsientoArtillero()
        {
        return new CAUUsarAsientoArtillero();
        }
    private static CAUUsarEscotilla Constructor_CAUUsarEscotilla()
        {
        return new CAUUsarEscotilla();
        }
    private static CAcUsuario ConstructorCasteado_CAUUsarEscotilla()
        {
        return new CAUUsarEscotilla();
        }
    private static CAUUsarBotiquin Constructor_CAUUsarBotiquin()
        {
        return new CAUUsarBotiquin();
        }
    private static CAcUsuario ConstructorCasteado_CAUUsarBotiquin()
        {
        return new CAUUsarBotiquin();
        }
    private static CAUUsarTenazas Constructor_CAUUsarTenazas()
        {
        return new CAUUsarTenazas();
        }
    private static CAcUsuario ConstructorCasteado_CAUUsarTenazas()
        {
        return new CAUUsarTenazas();
        }
    private static CAUUsarSoplete Constructor_CAUUsarSoplete()
        {
        return new CAUUsarSoplete();
        }
    /// <summary>
    /// Entry 36, "AUUsarSoplete".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUUsarSoplete()
        {
        return new CAUUsarSoplete();
        }
    private static CAULanzallamas Constructor_CAULanzallamas()
        {
        return new CAULanzallamas();
        }
    private static CAcUsuario ConstructorCasteado_CAULanzallamas()
        {
        return new CAULanzallamas();
        }
    private static CAUDispararRifle Constructor_CAUDispararRifle()
        {
        return new CAUDispararRifle();
        }
    private static CAcUsuario ConstructorCasteado_CAUDispararRifle()
        {
        return new CAUDispararRifle();
        }
    /// <summary>
    /// The class is CAUDispararBazooka, but the table registers it under the shorter "AUBazooka",
    /// so "AUDispararBazooka" is not a valid name for CreaAcUsuario.
    /// </summary>
    private static CAUDispararBazooka Constructor_CAUDispararBazooka()
        {
        return new CAUDispararBazooka();
        }
    /// <summary>
    /// Entry 39; GetTipoAcUsuario maps a CAUDispararBazooka back to "AUBazooka" once this entry's
    /// VMT is set.
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUDispararBazooka()
        {
        return new CAUDispararBazooka();
        }
    private static CAUColarsePorTransfer Constructor_CAUColarsePorTransfer()
        {
        return new CAUColarsePorTransfer();
        }
    private static CAcUsuario ConstructorCasteado_CAUColarsePorTransfer()
        {
        return new CAUColarsePorTransfer();
        }
    private static CAUPrismaticos Constructor_CAUPrismaticos()
        {
        return new CAUPrismaticos();
        }
    private static CAcUsuario ConstructorCasteado_CAUPrismaticos()
        {
        return new CAUPrismaticos();
        }
    private static CAUSilbato Constructor_CAUSilbato()
        {
        return new CAUSilbato();
        }
    private static CAcUsuario ConstructorCasteado_CAUSilbato()
        {
        return new CAUSilbato();
        }
    private static CAUUsarAscensor Constructor_CAUUsarAscensor()
        {
        return new CAUUsarAscensor();
        }
    /// <summary>
    /// Entry 43, "AUUsarAscensor".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUUsarAscensor()
        {
        return new CAUUsarAscensor();
        }
    private static CAUManejarExplosivos Constructor_CAUManejarExplosivos()
        {
        return new CAUManejarExplosivos();
        }
    private static CAcUsuario ConstructorCasteado_CAUManejarExplosivos()
        {
        return new CAUManejarExplosivos();
        }
    private static CAUForzarCerradura Constructor_CAUForzarCerradura()
        {
        return new CAUForzarCerradura();
        }
    private static CAcUsuario ConstructorCasteado_CAUForzarCerradura()
        {
        return new CAUForzarCerradura();
        }
    private static CAURomperCuello Constructor_CAURomperCuello()
        {
        return new CAURomperCuello();
        }
    private static CAcUsuario ConstructorCasteado_CAURomperCuello()
        {
        return new CAURomperCuello();
        }
    private static CAUUsarJeringuilla Constructor_CAUUsarJeringuilla()
        {
        return new CAUUsarJeringuilla();
        }
    /// <summary>
    /// Entry 47, "AUUsarJeringuilla".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUUsarJeringuilla()
        {
        return new CAUUsarJeringuilla();
        }
    private static CAUDesactivarMinaMarina Constructor_CAUDesactivarMinaMarina()
        {
        return new CAUDesactivarMinaMarina();
        }
    private static CAcUsuario ConstructorCasteado_CAUDesactivarMinaMarina()
        {
        return new CAUDesactivarMinaMarina();
        }
    private static CAUEsconderse Constructor_CAUEsconderse()
        {
        return new CAUEsconderse();
        }
    private static CAcUsuario ConstructorCasteado_CAUEsconderse()
        {
        return new CAUEsconderse();
        }
    private static CAUEnterrarse Constructor_CAUEnterrarse()
        {
        return new CAUEnterrarse();
        }
    private static CAcUsuario ConstructorCasteado_CAUEnterrarse()
        {
        return new CAUEnterrarse();
        }
    private static CAUTreparPared Constructor_CAUTreparPared()
        {
        return new CAUTreparPared();
        }
    /// <summary>
    /// Entry 51, "AUTreparPared".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUTreparPared()
        {
        return new CAUTreparPared();
        }
    private static CAUAtontar Constructor_CAUAtontar()
        {
        return new CAUAtontar();
        }
    private static CAcUsuario ConstructorCasteado_CAUAtontar()
        {
        return new CAUAtontar();
        }
    private static CAUGolpearPared Constructor_CAUGolpearPared()
        {
        return new CAUGolpearPared();
        }
    private static CAcUsuario ConstructorCasteado_CAUGolpearPared()
        {
        return new CAUGolpearPared();
        }
    private static CAUAbrirPuertaInterior Constructor_CAUAbrirPuertaInterior()
        {
        return new CAUAbrirPuertaInterior();
        }
    private static CAcUsuario ConstructorCasteado_CAUAbrirPuertaInterior()
        {
        return new CAUAbrirPuertaInterior();
        }
    private static CAULanzarMolotov Constructor_CAULanzarMolotov()
        {
        return new CAULanzarMolotov();
        }
    /// <summary>
    /// Entry 55, "AULanzarMolotov".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAULanzarMolotov()
        {
        return new CAULanzarMolotov();
        }
    private static CAUUsarRadio Constructor_CAUUsarRadio()
        {
        return new CAUUsarRadio();
        }
    private static CAcUsuario ConstructorCasteado_CAUUsarRadio()
        {
        return new CAUUsarRadio();
        }
    private static CAUTreparCable Constructor_CAUTreparCable()
        {
        return new CAUTreparCable();
        }
    private static CAcUsuario ConstructorCasteado_CAUTreparCable()
        {
        return new CAUTreparCable();
        }
    private static CAUPegarseABicho Constructor_CAUPegarseABicho()
        {
        return new CAUPegarseABicho();
        }
    private static CAcUsuario ConstructorCasteado_CAUPegarseABicho()
        {
        return new CAUPegarseABicho();
        }
    private static CAUEmpujar Constructor_CAUEmpujar()
        {
        return new CAUEmpujar();
        }
    private static CAcUsuario ConstructorCasteado_CAUEmpujar()
        {
        return new CAUEmpujar();
        }
    /// <summary>
    /// The class is CAULanzarComidaPerro, registered as "AUComidaPerro", without the verb the class
    /// name carries.
    /// </summary>
    private static CAULanzarComidaPerro Constructor_CAULanzarComidaPerro()
        {
        return new CAULanzarComidaPerro();
        }
    /// <summary>
    /// Entry 60; "AUComidaPerro" is the only string that creates this action by name.
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAULanzarComidaPerro()
        {
        return new CAULanzarComidaPerro();
        }
    private static CAUUsarComidaPeces Constructor_CAUUsarComidaPeces()
        {
        return new CAUUsarComidaPeces();
        }
    private static CAcUsuario ConstructorCasteado_CAUUsarComidaPeces()
        {
        return new CAUUsarComidaPeces();
        }
    private static CAUDispararArpon Constructor_CAUDispararArpon()
        {
        return new CAUDispararArpon();
        }
    private static CAcUsuario ConstructorCasteado_CAUDispararArpon()
        {
        return new CAUDispararArpon();
        }
    private static CAULanzarTabaco Constructor_CAULanzarTabaco()
        {
        return new CAULanzarTabaco();
        }
    /// <summary>
    /// Entry 63, "AULanzarTabaco".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAULanzarTabaco()
        {
        return new CAULanzarTabaco();
        }
    private static CAUTransportaObjeto Constructor_CAUTransportaObjeto()
        {
        return new CAUTransportaObjeto();
        }
    private static CAcUsuario ConstructorCasteado_CAUTransportaObjeto()
        {
        return new CAUTransportaObjeto();
        }
    private static CAUUsarInterruptor Constructor_CAUUsarInterruptor()
        {
        return new CAUUsarInterruptor();
        }
    private static CAcUsuario ConstructorCasteado_CAUUsarInterruptor()
        {
        return new CAUUsarInterruptor();
        }
    private static CAUDispararMetralleta Constructor_CAUDispararMetralleta()
        {
        return new CAUDispararMetralleta();
        }
    private static CAcUsuario ConstructorCasteado_CAUDispararMetralleta()
        {
        return new CAUDispararMetralleta();
        }
    private static CAUSoltarEscalaEnrollable Constructor_CAUSoltarEscalaEnrollable()
        {
        return new CAUSoltarEscalaEnrollable();
        }
    /// <summary>
    /// Entry 67, "AUSoltarEscalaEnrollable".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUSoltarEscalaEnrollable()
        {
        return new CAUSoltarEscalaEnrollable();
        }
    private static CAUAmordazar Constructor_CAUAmordazar()
        {
        return new CAUAmordazar();
        }
    private static CAcUsuario ConstructorCasteado_CAUAmordazar()
        {
        return new CAUAmordazar();
        }
    private static CAUDispararRifleCorto Constructor_CAUDispararRifleCorto()
        {
        return new CAUDispararRifleCorto();
        }
    private static CAcUsuario ConstructorCasteado_CAUDispararRifleCorto()
        {
        return new CAUDispararRifleCorto();
        }
    private static CAUPonerCepo Constructor_CAUPonerCepo()
        {
        return new CAUPonerCepo();
        }
    private static CAcUsuario ConstructorCasteado_CAUPonerCepo()
        {
        return new CAUPonerCepo();
        }
    private static CAUExcavarTrampaFoso Constructor_CAUExcavarTrampaFoso()
        {
        return new CAUExcavarTrampaFoso();
        }
    /// <summary>
    /// Entry 71, "AUExcavarTrampaFoso", in the block of trap actions at 70 to 73.
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUExcavarTrampaFoso()
        {
        return new CAUExcavarTrampaFoso();
        }
    private static CAUTenderTrampaCable Constructor_CAUTenderTrampaCable()
        {
        return new CAUTenderTrampaCable();
        }
    private static CAcUsuario ConstructorCasteado_CAUTenderTrampaCable()
        {
        return new CAUTenderTrampaCable();
        }
    private static CAUAsociarBombaATrampa Constructor_CAUAsociarBombaATrampa()
        {
        return new CAUAsociarBombaATrampa();
        }
    private static CAcUsuario ConstructorCasteado_CAUAsociarBombaATrampa()
        {
        return new CAUAsociarBombaATrampa();
        }
    private static CAUPonerseTraje Constructor_CAUPonerseTraje()
        {
        return new CAUPonerseTraje();
        }
    private static CAcUsuario ConstructorCasteado_CAUPonerseTraje()
        {
        return new CAUPonerseTraje();
        }
    /// <summary>
    /// The class name ends in a plural, CAULiberarChusmas, while its table name is the singular
    /// "AULiberarChusma".
    /// </summary>
    private static CAULiberarChusmas Constructor_CAULiberarChusmas()
        {
        return new CAULiberarChusmas();
        }
    /// <summary>
    /// Entry 75; only "AULiberarChusma" reaches it, and "AULiberarChusmas" makes CreaAcUsuario
    /// return null.
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAULiberarChusmas()
        {
        return new CAULiberarChusmas();
        }
    private static CAUInterrogar Constructor_CAUInterrogar()
        {
        return new CAUInterrogar();
        }
    private static CAcUsuario ConstructorCasteado_CAUInterrogar()
        {
        return new CAUInterrogar();
        }
    private static CAUDispararTirachinas Constructor_CAUDispararTirachinas()
        {
        return new CAUDispararTirachinas();
        }
    private static CAcUsuario ConstructorCasteado_CAUDispararTirachinas()
        {
        return new CAUDispararTirachinas();
        }
    private static CAUUsarMuneco Constructor_CAUUsarMuneco()
        {
        return new CAUUsarMuneco();
        }
    private static CAcUsuario ConstructorCasteado_CAUUsarMuneco()
        {
        return new CAUUsarMuneco();
        }
    private static CAUApostarse Constructor_CAUApostarse()
        {
        return new CAUApostarse();
        }
    /// <summary>
    /// Entry 79, "AUApostarse".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUApostarse()
        {
        return new CAUApostarse();
        }
    private static CAUDerribarPuerta Constructor_CAUDerribarPuerta()
        {
        return new CAUDerribarPuerta();
        }
    private static CAcUsuario ConstructorCasteado_CAUDerribarPuerta()
        {
        return new CAUDerribarPuerta();
        }
    private static CAULadrarDistraer Constructor_CAULadrarDistraer()
        {
        return new CAULadrarDistraer();
        }
    private static CAcUsuario ConstructorCasteado_CAULadrarDistraer()
        {
        return new CAULadrarDistraer();
        }
    private static CAUInteractuar Constructor_CAUInteractuar()
        {
        return new CAUInteractuar();
        }
    private static CAcUsuario ConstructorCasteado_CAUInteractuar()
        {
        return new CAUInteractuar();
        }
    private static CAUNarcotizar Constructor_CAUNarcotizar()
        {
        return new CAUNarcotizar();
        }
    /// <summary>
    /// Entry 83, "AUNarcotizar".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUNarcotizar()
        {
        return new CAUNarcotizar();
        }
    private static CAUUsarBotella Constructor_CAUUsarBotella()
        {
        return new CAUUsarBotella();
        }
    private static CAcUsuario ConstructorCasteado_CAUUsarBotella()
        {
        return new CAUUsarBotella();
        }
    private static CAUUsarTelefono Constructor_CAUUsarTelefono()
        {
        return new CAUUsarTelefono();
        }
    private static CAcUsuario ConstructorCasteado_CAUUsarTelefono()
        {
        return new CAUUsarTelefono();
        }
    private static CAUSaltarParacaidas Constructor_CAUSaltarParacaidas()
        {
        return new CAUSaltarParacaidas();
        }
    private static CAcUsuario ConstructorCasteado_CAUSaltarParacaidas()
        {
        return new CAUSaltarParacaidas();
        }
    private static CAULanzarCuchillo Constructor_CAULanzarCuchillo()
        {
        return new CAULanzarCuchillo();
        }
    /// <summary>
    /// Entry 87, "AULanzarCuchillo".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAULanzarCuchillo()
        {
        return new CAULanzarCuchillo();
        }
    private static CAUDeslumbrar Constructor_CAUDeslumbrar()
        {
        return new CAUDeslumbrar();
        }
    private static CAcUsuario ConstructorCasteado_CAUDeslumbrar()
        {
        return new CAUDeslumbrar();
        }
    private static CAUUsarGarfio Constructor_CAUUsarGarfio()
        {
        return new CAUUsarGarfio();
        }
    private static CAcUsuario ConstructorCasteado_CAUUsarGarfio()
        {
        return new CAUUsarGarfio();
        }
    private static CAUVolverDueno Constructor_CAUVolverDueno()
        {
        return new CAUVolverDueno();
        }
    private static CAcUsuario ConstructorCasteado_CAUVolverDueno()
        {
        return new CAUVolverDueno();
        }
    private static CAULlevarWhisky Constructor_CAULlevarWhisky()
        {
        return new CAULlevarWhisky();
        }
    /// <summary>
    /// Entry 91, "AULlevarWhisky".
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAULlevarWhisky()
        {
        return new CAULlevarWhisky();
        }
    private static CAUTocarFlauta Constructor_CAUTocarFlauta()
        {
        return new CAUTocarFlauta();
        }
    private static CAcUsuario ConstructorCasteado_CAUTocarFlauta()
        {
        return new CAUTocarFlauta();
        }
    private static CAUActuarSobre Constructor_CAUActuarSobre()
        {
        return new CAUActuarSobre();
        }
    private static CAcUsuario ConstructorCasteado_CAUActuarSobre()
        {
        return new CAUActuarSobre();
        }
    private static CAUAbrirPuertaConLlave Constructor_CAUAbrirPuertaConLlave()
        {
        return new CAUAbrirPuertaConLlave();
        }
    private static CAcUsuario ConstructorCasteado_CAUAbrirPuertaConLlave()
        {
        return new CAUAbrirPuertaConLlave();
        }
    /// <summary>
    /// Last builder pair; a new action needs a pair like this and a table entry, and where that
    /// entry is placed decides its number.
    /// </summary>
    private static CAUDesactivarDetonador Constructor_CAUDesactivarDetonador()
        {
        return new CAUDesactivarDetonador();
        }
    /// <summary>
    /// Fills the final slot, index 95, which is GetCantAcUsuario() minus one. It is the last
    /// constructor InicializaTablaRegistroAcUsuario calls and the last name GetRegistro_CAcUsuario
    /// compares.
    /// </summary>
    private static CAcUsuario ConstructorCasteado_CAUDesactivarDetonador()
        {
        return new CAUDesactivarDetonador();
        }
    //==================================================================================
    //==================================================================================
    //==================================================================================
    //==================================================================================
    //==================================================================================
    // Tabla de constructores de las AcUsuario
    //----------------------------------------------------------------------------------
    public static TipoRegistroCAcUsuario[] TablaRegistroCAcUsuario =
        {
        new TipoRegistroCAcUsuario( "AUAcuchillar", ConstructorCasteado_CAUAcuchillar ),
        new TipoRegistroCAcUsuario( "AUGoTo", ConstructorCasteado_CAUGoTo ),
        new TipoRegistroCAcUsuario( "AUDispararArma", ConstructorCasteado_CAUDispararArma ),
        new TipoRegistroCAcUsuario( "AUUsarVehiculo", ConstructorCasteado_CAUUsarVehiculo ),
        new TipoRegistroCAcUsuario( "AUUsarTransfer", ConstructorCasteado_CAUUsarTransfer ),
        new TipoRegistroCAcUsuario( "AUCoger", ConstructorCasteado_CAUCoger ),
        new TipoRegistroCAcUsuario( "AUManejarSenuelo", ConstructorCasteado_CAUManejarSenuelo ),
        new TipoRegistroCAcUsuario( "AUPonerSenuelo", ConstructorCasteado_CAUPonerSenuelo ),
        new TipoRegistroCAcUsuario( "AUEscalar", ConstructorCasteado_CAUEscalar ),
        new TipoRegistroCAcUsuario( "AUSoltarBicho", ConstructorCasteado_CAUSoltarBicho ),
        new TipoRegistroCAcUsuario( "AUDetenido", ConstructorCasteado_CAUDetenido ),
        new TipoRegistroCAcUsuario( "AUUsarEscala", ConstructorCasteado_CAUUsarEscala ),
        new TipoRegistroCAcUsuario( "AULlevarMuerto", ConstructorCasteado_CAULlevarMuerto ),
        new TipoRegistroCAcUsuario( "AUNadar", ConstructorCasteado_CAUNadar ),
        new TipoRegistroCAcUsuario( "AUDistraerAleman", ConstructorCasteado_CAUDistraerAleman ),
        new TipoRegistroCAcUsuario( "AUSaltarValla", ConstructorCasteado_CAUSaltarValla ),
        new TipoRegistroCAcUsuario( "AUBucear", ConstructorCasteado_CAUBucear ),
		new TipoRegistroCAcUsuario( "AUEncaramarse", ConstructorCasteado_CAUEncaramarse ),
        new TipoRegistroCAcUsuario( "AUUsarArmaEstatica", ConstructorCasteado_CAUUsarArmaEstatica ),
        new TipoRegistroCAcUsuario( "AUExaminar", ConstructorCasteado_CAUExaminar ),
		new TipoRegistroCAcUsuario( "AUIrPegaoAPared", ConstructorCasteado_CAUIrPegaoAPared ),
		new TipoRegistroCAcUsuario( "AUReparar", ConstructorCasteado_CAUReparar ),
        new TipoRegistroCAcUsuario( "AULanzarGranada", ConstructorCasteado_CAULanzarGranada ),
        new TipoRegistroCAcUsuario( "AUDetectarExplosivos", ConstructorCasteado_CAUDetectarExplosivos ),
        new TipoRegistroCAcUsuario( "AUMirarPorTransfer", ConstructorCasteado_CAUMirarPorTransfer ),
        new TipoRegistroCAcUsuario( "AUApuntarPorTransfer", ConstructorCasteado_CAUApuntarPorTransfer ),
        new TipoRegistroCAcUsuario( "AUSaltarPorTransfer", ConstructorCasteado_CAUSaltarPorTransfer ),
        new TipoRegistroCAcUsuario( "AUAbrirCajaFuerte", ConstructorCasteado_CAUAbrirCajaFuerte ),
        new TipoRegistroCAcUsuario( "AUTirarseDeCabeza", ConstructorCasteado_CAUTirarseDeCabeza ),
		new TipoRegistroCAcUsuario( "AUCambiarPostura", ConstructorCasteado_CAUCambioPostura ),
        new TipoRegistroCAcUsuario( "AUUsarInteriorVehiculo", ConstructorCasteado_CAUUsarInteriorVehiculo ),
        new TipoRegistroCAcUsuario( "AUUsarAsientoConductor", ConstructorCasteado_CAUUsarAsientoConductor ),
        new TipoRegistroCAcUsuario( "AUUsarAsientoArtillero", ConstructorCasteado_CAUUsarAsientoArtillero ),
        new TipoRegistroCAcUsuario( "AUUsarEscotilla", ConstructorCasteado_CAUUsarEscotilla ),
        new TipoRegistroCAcUsuario( "AUUsarBotiquin", ConstructorCasteado_CAUUsarBotiquin ),
        new TipoRegistroCAcUsuario( "AUUsarTenazas", ConstructorCasteado_CAUUsarTenazas ),
        new TipoRegistroCAcUsuario( "AUUsarSoplete", ConstructorCasteado_CAUUsarSoplete ),
        new TipoRegistroCAcUsuario( "AULanzallamas", ConstructorCasteado_CAULanzallamas ),
        new TipoRegistroCAcUsuario( "AUDispararRifle", ConstructorCasteado_CAUDispararRifle ),
        new TipoRegistroCAcUsuario( "AUBazooka", ConstructorCasteado_CAUDispararBazooka ),
        new TipoRegistroCAcUsuario( "AUColarsePorTransfer", ConstructorCasteado_CAUColarsePorTransfer ),
        new TipoRegistroCAcUsuario( "AUPrismaticos", ConstructorCasteado_CAUPrismaticos ),
        new TipoRegistroCAcUsuario( "AUSilbato", ConstructorCasteado_CAUSilbato ),
        new TipoRegistroCAcUsuario( "AUUsarAscensor", ConstructorCasteado_CAUUsarAscensor ),
        new TipoRegistroCAcUsuario( "AUManejarExplosivos", ConstructorCasteado_CAUManejarExplosivos ),
        new TipoRegistroCAcUsuario( "AUForzarCerradura", ConstructorCasteado_CAUForzarCerradura ),
        new TipoRegistroCAcUsuario( "AURomperCuello", ConstructorCasteado_CAURomperCuello ),
        new TipoRegistroCAcUsuario( "AUUsarJeringuilla", ConstructorCasteado_CAUUsarJeringuilla ),
		new TipoRegistroCAcUsuario( "AUDesactivarMinaMarina", ConstructorCasteado_CAUDesactivarMinaMarina ),
        new TipoRegistroCAcUsuario( "AUEsconderse", ConstructorCasteado_CAUEsconderse ),
        new TipoRegistroCAcUsuario( "AUEnterrarse", ConstructorCasteado_CAUEnterrarse ),
        new TipoRegistroCAcUsuario( "AUTreparPared", ConstructorCasteado_CAUTreparPared ),
		new TipoRegistroCAcUsuario( "AUAtontar", ConstructorCasteado_CAUAtontar ),
        new TipoRegistroCAcUsuario( "AUGolpearPared", ConstructorCasteado_CAUGolpearPared ),
        new TipoRegistroCAcUsuario( "AUAbrirPuertaInterior", ConstructorCasteado_CAUAbrirPuertaInterior ),
        new TipoRegistroCAcUsuario( "AULanzarMolotov", ConstructorCasteado_CAULanzarMolotov ),
        new TipoRegistroCAcUsuario( "AUUsarRadio", ConstructorCasteado_CAUUsarRadio ),
        new TipoRegistroCAcUsuario( "AUTreparCable", ConstructorCasteado_CAUTreparCable ),
		new TipoRegistroCAcUsuario( "AUPegarseABicho", ConstructorCasteado_CAUPegarseABicho ),
        new TipoRegistroCAcUsuario( "AUEmpujar", ConstructorCasteado_CAUEmpujar ),
        new TipoRegistroCAcUsuario( "AUComidaPerro", ConstructorCasteado_CAULanzarComidaPerro ),
        new TipoRegistroCAcUsuario( "AUUsarComidaPeces", ConstructorCasteado_CAUUsarComidaPeces ),
        new TipoRegistroCAcUsuario( "AUDispararArpon", ConstructorCasteado_CAUDispararArpon ),
        new TipoRegistroCAcUsuario( "AULanzarTabaco", ConstructorCasteado_CAULanzarTabaco ),
        new TipoRegistroCAcUsuario( "AUTransportaObjeto", ConstructorCasteado_CAUTransportaObjeto ),
        new TipoRegistroCAcUsuario( "AUUsarInterruptor", ConstructorCasteado_CAUUsarInterruptor ),
        new TipoRegistroCAcUsuario( "AUDispararMetralleta", ConstructorCasteado_CAUDispararMetralleta ),
		new TipoRegistroCAcUsuario( "AUSoltarEscalaEnrollable", ConstructorCasteado_CAUSoltarEscalaEnrollable ),
        new TipoRegistroCAcUsuario( "AUAmordazar", ConstructorCasteado_CAUAmordazar ),
        new TipoRegistroCAcUsuario( "AUDispararRifleCorto", ConstructorCasteado_CAUDispararRifleCorto ),
		new TipoRegistroCAcUsuario( "AUPonerCepo", ConstructorCasteado_CAUPonerCepo ),
		new TipoRegistroCAcUsuario( "AUExcavarTrampaFoso", ConstructorCasteado_CAUExcavarTrampaFoso ),
		new TipoRegistroCAcUsuario( "AUTenderTrampaCable", ConstructorCasteado_CAUTenderTrampaCable ),
		new TipoRegistroCAcUsuario( "AUAsociarBombaATrampa", ConstructorCasteado_CAUAsociarBombaATrampa ),
		new TipoRegistroCAcUsuario( "AUPonerseTraje", ConstructorCasteado_CAUPonerseTraje ),
		new TipoRegistroCAcUsuario( "AULiberarChusma", ConstructorCasteado_CAULiberarChusmas ),
		new TipoRegistroCAcUsuario( "AUInterrogar", ConstructorCasteado_CAUInterrogar ),
		new TipoRegistroCAcUsuario( "AUDispararTirachinas", ConstructorCasteado_CAUDispararTirachinas ),
		new TipoRegistroCAcUsuario( "AUUsarMuneco", ConstructorCasteado_CAUUsarMuneco ),
        new TipoRegistroCAcUsuario( "AUApostarse", ConstructorCasteado_CAUApostarse ),
		new TipoRegistroCAcUsuario( "AUDerribarPuerta", ConstructorCasteado_CAUDerribarPuerta ),
		new TipoRegistroCAcUsuario( "AULadrarDistraer", ConstructorCasteado_CAULadrarDistraer ),
		new TipoRegistroCAcUsuario( "AUInteractuar", ConstructorCasteado_CAUInteractuar ),
		new TipoRegistroCAcUsuario( "AUNarcotizar", ConstructorCasteado_CAUNarcotizar ),
		new TipoRegistroCAcUsuario( "AUUsarBotella", ConstructorCasteado_CAUUsarBotella ),
        new TipoRegistroCAcUsuario( "AUUsarTelefono", ConstructorCasteado_CAUUsarTelefono ),
		new TipoRegistroCAcUsuario( "AUSaltarParacaidas", ConstructorCasteado_CAUSaltarParacaidas ),
		new TipoRegistroCAcUsuario( "AULanzarCuchillo", ConstructorCasteado_CAULanzarCuchillo ),
		new TipoRegistroCAcUsuario( "AUDeslumbrar", ConstructorCasteado_CAUDeslumbrar ),
		new TipoRegistroCAcUsuario( "AUUsarGarfio", ConstructorCasteado_CAUUsarGarfio ),
		new TipoRegistroCAcUsuario( "AUVolverDueno", ConstructorCasteado_CAUVolverDueno ),
		new TipoRegistroCAcUsuario( "AULlevarWhisky", ConstructorCasteado_CAULlevarWhisky ),
		new TipoRegistroCAcUsuario( "AUTocarFlauta", ConstructorCasteado_CAUTocarFlauta ),
		new TipoRegistroCAcUsuario( "AUActuarSobre", ConstructorCasteado_CAUActuarSobre ),
		new TipoRegistroCAcUsuario( "AUAbrirPuertaConLlave", ConstructorCasteado_CAUAbrirPuertaConLlave ),
		new TipoRegistroCAcUsuario( "AUDesactivarDetonador", ConstructorCasteado_CAUDesactivarDetonador ),
	    };
    //==================================================================================
	#region Docummentacion XML
	/// <summary> Contiene la información de una acción de usuario en la tabla registradora </summary>
	#endregion
    public class TipoRegistroCAcUsuario
        {
        //----------------------------------------------------------------------------------
        public readonly string Nombre;  // Nombre de la acción de usuario.
        
        /// <summary>
        /// Public and writable after construction, unlike Nombre, so code holding an entry can swap
        /// its builder. CreaAcUsuario and InicializaTablaRegistroAcUsuario both invoke it directly,
        /// so it must hold a non-null delegate whenever they reach this entry.
        /// </summary>
        public ctorFuncionDelegate ctorFuncion; // Funcion constructora de la acción de usuario.
        /// <summary>
        /// Holds the runtime Type of the object ctorFuncion builds, not an address. It is null from
        /// construction until CreaAcUsuario or InicializaTablaRegistroAcUsuario sets it, and
        /// GetTipoAcUsuario compares against it by equality.
        /// </summary>
        public System.Type VMT;                // Dirección de su VMT
        //----------------------------------------------------------------------------------
        public delegate CAcUsuario ctorFuncionDelegate(  );
        //----------------------------------------------------------------------------------
        public TipoRegistroCAcUsuario( string aName, ctorFuncionDelegate aDelegate )
            {
            // Nombre is readonly, so this is the only place it is set. It is the key
            // GetRegistro_CAcUsuario compares and the value GetNombreAcUsuario and
            // GetTipoAcUsuario return.
            Nombre = aName;
            // Only the builder is stored, so creating an entry never builds an action, and VMT
            // keeps its default null until an action is built.
            ctorFuncion = aDelegate;
            }
        }
    }
