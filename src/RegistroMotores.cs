/// <summary>
/// Maps motor names to factory delegates, so other code can create a CMotor from a string and later
/// get that string back from an instance. Each table row pairs a name with a delegate that builds a
/// new object. Its VMT field holds the runtime type of an object that delegate produced, filled
/// either by InicializaTablaRegistroMotor for the whole table or by CreaMotor for one row.
/// GetTipoMotor relies on those recorded types, so it only finds rows one of those two calls has
/// already filled. GetNombreMotor and GetCantMotor expose the table by index for enumeration.
/// </summary>
public class RegistroMotores {
    /// <summary>
    /// One table row: Nombre is fixed at construction, while ctorFuncion and VMT stay writable
    /// after it.
    /// </summary>
    public class TipoRegistroCMotor {
        public delegate CMotor ctorFuncionDelegate();
        public readonly string Nombre;
        public ctorFuncionDelegate ctorFuncion;
        /// <summary>
        /// Runtime type of an object built through this row; it stays null until CreaMotor or
        /// InicializaTablaRegistroMotor fills it.
        /// </summary>
        public System.Type VMT;

        public TipoRegistroCMotor(string aName, ctorFuncionDelegate aDelegate) {
            this.Nombre = aName;
            this.ctorFuncion = aDelegate;
        }
    }

    /// <summary>
    /// Row order defines the index GetNombreMotor uses, so "MotorPeaton" is index 0 and
    /// "MotorGlobo" is index 13. Name lookups return the first match, so a repeated name would hide
    /// any later row with that name.
    /// </summary>
    public static TipoRegistroCMotor[] TablaRegistroCMotor = new TipoRegistroCMotor[] {
    new TipoRegistroCMotor("MotorPeaton", ConstructorCasteado_CMotorPeaton),
    new TipoRegistroCMotor("MotorOrugas", ConstructorCasteado_CMotorOrugas),
    new TipoRegistroCMotor("MotorRuedas", ConstructorCasteado_CMotorRuedas),
    new TipoRegistroCMotor("MotorZodiac", ConstructorCasteado_CMotorZodiac),
    new TipoRegistroCMotor("MotorObjeto", ConstructorCasteado_CMotorObjeto),
    new TipoRegistroCMotor("MotorRailes", ConstructorCasteado_CMotorRailes),
    new TipoRegistroCMotor("MotorPuntos", ConstructorCasteado_CMotorPuntos),
    new TipoRegistroCMotor("MotorMina", ConstructorCasteado_CMotorMina),
    new TipoRegistroCMotor("MotorTiburon", ConstructorCasteado_CMotorTiburon),
    new TipoRegistroCMotor("MotorRebote", ConstructorCasteado_CMotorRebote),
    new TipoRegistroCMotor("MotorAnimal", ConstructorCasteado_CMotorAnimal),
    new TipoRegistroCMotor("MotorLanchaMotora", ConstructorCasteado_CMotorLanchaMotora),
    new TipoRegistroCMotor("MotorMaquinaTren", ConstructorCasteado_CMotorMaquinaTren),
    new TipoRegistroCMotor("MotorGlobo", ConstructorCasteado_CMotorGlobo)
    };

    /// <summary>
    /// Linear search by name through Base.strcmp, returning the first row whose comparison gives 0,
    /// or null when no row matches.
    /// </summary>
    public static TipoRegistroCMotor GetRegistro_CMotor(string pszNombre) {
        for (uint i = 0; (i < TablaRegistroCMotor.Length); i++) {
            if (Base.strcmp(TablaRegistroCMotor[i].Nombre, pszNombre) == 0)
                return TablaRegistroCMotor[i];
        }
        return null;
    }

    /// <summary>
    /// Builds a new motor for the name and, as a side effect, stores its runtime type in the row so
    /// GetTipoMotor can later map instances back to the name. Returns null for an unknown name.
    /// </summary>
    public static CMotor CreaMotor(string pszNombre) { 
        CMotor l_Ret = null;
        TipoRegistroCMotor l_Registro = RegistroMotores.GetRegistro_CMotor(pszNombre);
        if (l_Registro != null) {
            l_Ret = l_Registro.ctorFuncion();
            l_Registro.VMT = l_Ret.GetType();
        }
        return l_Ret;
    }

    /// <summary>
    /// Reverse lookup that compares the exact runtime type with each row's VMT, so a subclass of a
    /// registered type does not match. Rows whose VMT is still null never match, and the result is
    /// null if nothing does.
    /// </summary>
    public static string GetTipoMotor(CMotor pObj) {
        System.Type l_Type = pObj.GetType();
        for (uint i = 0; (i < TablaRegistroCMotor.Length); i++) {
            if (TablaRegistroCMotor[i].VMT == l_Type)
                return TablaRegistroCMotor[i].Nombre;
        }
        return null;
    }

    /// <summary>
    /// Returns null when iNum is at or past the table length, for example 14.
    /// </summary>
    public static string GetNombreMotor(uint iNum) {
        if (iNum < TablaRegistroCMotor.Length)
            return TablaRegistroCMotor[iNum].Nombre;
        return null;
    }

    public static uint GetCantMotor() { 
      return (uint)TablaRegistroCMotor.Length;
    }

    /// <summary>
    /// Creates one instance per row only to read its type, so after this call GetTipoMotor works
    /// for every registered type even if CreaMotor never ran.
    /// </summary>
    public static void InicializaTablaRegistroMotor() {
      for (uint i=0; (i<TablaRegistroCMotor.Length); i++) {
        CMotor l_Obj = TablaRegistroCMotor[i].ctorFuncion();
        TablaRegistroCMotor[i].VMT = l_Obj.GetType();
      }
    }

    /// <summary>
    /// Each type has a pair of builders; the table uses the ConstructorCasteado_ form, whose CMotor
    /// return type matches ctorFuncionDelegate.
    /// </summary>
    private static CMotorPeaton Constructor_CMotorPeaton() { return new CMotorPeaton(); }
    private static CMotor ConstructorCasteado_CMotorPeaton() { return new CMotorPeaton(); }

    private static CMotorOrugas Constructor_CMotorOrugas()  { return new CMotorOrugas(); }
    private static CMotor ConstructorCasteado_CMotorOrugas()  { return new CMotorOrugas(); }

    private static CMotorRuedas Constructor_CMotorRuedas()  { return new CMotorRuedas(); }
    private static CMotor ConstructorCasteado_CMotorRuedas()  { return new CMotorRuedas(); }

    private static CMotorZodiac Constructor_CMotorZodiac()  { return new CMotorZodiac(); }
    private static CMotor ConstructorCasteado_CMotorZodiac()  { return new CMotorZodiac(); }

    private static CMotorObjeto Constructor_CMotorObjeto()  { return new CMotorObjeto(); }
    private static CMotor ConstructorCasteado_CMotorObjeto()  { return new CMotorObjeto(); }

    private static CMotorRailes Constructor_CMotorRailes()  { return new CMotorRailes(); }
    private static CMotor ConstructorCasteado_CMotorRailes()  { return new CMotorRailes(); }

    private static CMotorPuntos Constructor_CMotorPuntos()  { return new CMotorPuntos(); }
    private static CMotor ConstructorCasteado_CMotorPuntos()  { return new CMotorPuntos(); }

    private static CMotorMina Constructor_CMotorMina()  { return new CMotorMina(); }
    private static CMotor ConstructorCasteado_CMotorMina()  { return new CMotorMina(); }

    private static CMotorTiburon Constructor_CMotorTiburon()  { return new CMotorTiburon(); }
    private static CMotor ConstructorCasteado_CMotorTiburon()  { return new CMotorTiburon(); }

    private static CMotorRebote Constructor_CMotorRebote()  { return new CMotorRebote(); }
    private static CMotor ConstructorCasteado_CMotorRebote()  { return new CMotorRebote(); }

    private static CMotorAnimal Constructor_CMotorAnimal()  { return new CMotorAnimal(); }
    private static CMotor ConstructorCasteado_CMotorAnimal()  { return new CMotorAnimal(); }

    private static CMotorLanchaMotora Constructor_CMotorLanchaMotora()  { return new CMotorLanchaMotora(); }
    private static CMotor ConstructorCasteado_CMotorLanchaMotora()  { return new CMotorLanchaMotora(); }

    private static CMotorMaquinaTren Constructor_CMotorMaquinaTren()  { return new CMotorMaquinaTren(); }
    private static CMotor ConstructorCasteado_CMotorMaquinaTren()  { return new CMotorMaquinaTren(); }

    private static CMotorGlobo Constructor_CMotorGlobo()  { return new CMotorGlobo(); }
    private static CMotor ConstructorCasteado_CMotorGlobo()  { return new CMotorGlobo(); }
}
