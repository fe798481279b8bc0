/*
 * Exposes a fixed set of built-in query functions to a scripting system. Each row of a static
 * table binds a function id, the name scripts use, a parameter description, a return type and a
 * static implementation. Callers turn a name into an id with GetNumFuncionBySz, check arguments
 * and result type through GetDescGrupoPar and GetTipoDevuelto, then run the function through
 * GetDatoFuncionScript. Every implementation reads its arguments from the parameter group,
 * evaluated against the variable set, and writes its answer into one static result slot per data
 * type, which GetDatoFuncionScript resets first and then returns. The constructor reorders the
 * table once so that rows can be reached by id, Init must run before any call so the slots are
 * typed, and End releases them.
 */
using UnityEngine;

public class CGestorFuncionesScript
{
    /// <summary>
    /// One table row: the id it answers to, the name GetNumFuncionBySz matches without regard to
    /// case, the parameter description GetDescGrupoPar hands out, the declared result type and the
    /// delegate that computes the result.
    /// </summary>
    private class TDescFuncion
    {
        public TEnumFuncionScript NumFuncion { get; set; }
        public string pszLitFuncion { get; set; }
        /// <summary>
        /// Implementations return nothing: they read arguments by position from the parameter
        /// group, resolved against the variable set, and write the result into the entry of
        /// m_DatoRetFuncion for their declared return type.
        /// </summary>
        public delegate void pFuncDelegate(TGrupoParScript UnnamedParameter, CCjtoVarScript UnnamedParameter2);
        public TTipoDatoScript TipoDatoDevuelto { get; set; }
        public pFuncDelegate pFunc { get; set; }
        public TDescGrupoPar DescGrupoPar = new TDescGrupoPar();
    }

    /// <summary>
    /// A single iterator shared by every function that walks a script list. Each user calls Set
    /// before the walk and End after it, so no code may start another walk on it while one is in
    /// progress.
    /// </summary>
    private static CLinkedListPtrIterator<CDatoScript> s_CDatoScript_iter = new CLinkedListPtrIterator<CDatoScript>();

    /// <summary>
    /// Set by Init and cleared by End. End releases the result slots only while this is true, so a
    /// second End in a row does nothing.
    /// </summary>
    private bool m_bOk;
    /// <summary>
    /// One result object per data type, indexed by TTipoDatoScript and shared by all instances. A
    /// function that returns TDS_NUMERO writes into slot TDS_NUMERO, so the object a call returns
    /// is reset and overwritten by the next call of any function with the same return type.
    /// </summary>
    private static CDatoScript[] m_DatoRetFuncion = Arrays.NewArray<CDatoScript>((uint)TTipoDatoScript.TDS_CANT_TIPOS);

    /// <summary>
    /// Static, so the table is reordered only once per process, on the first construction, however
    /// many managers are created.
    /// </summary>
    private static bool m_bEstaOrdenadaTablaDescFunciones = false;

    /// <summary>
    /// Rows may be listed in any order, because AsegurarOrdenTablaDescFunciones moves each row to
    /// the index equal to its id. FS_GET_CANT_ELEMENTOS_LISTA and FS_GET_LONG_LISTA both run
    /// GetLongLista. The GetNumPosPredefLibreUOcupada row describes three parameters, two of them
    /// optional, with the default text "( LIBRE 0 )". Its boolean parameter also accepts the
    /// symbols LIBRE and OCUPADA in place of a literal value.
    /// </summary>
    private static TDescFuncion[] m_aTablaDescFunciones = new TDescFuncion[]
    {
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_POS_DISPARO, pszLitFuncion = "GetPosDisparo", DescGrupoPar = new TDescGrupoPar { uCantParametros = 1, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_POSPREDEF } }, TipoDatoDevuelto = TTipoDatoScript.TDS_POSXYZESC, pFunc = GetPosDisparoDePosPredef },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_NUM_POS_PREDEF_LIBRE_U_OCUPADA, pszLitFuncion = "GetNumPosPredefLibreUOcupada", DescGrupoPar = new TDescGrupoPar { uCantParametros = 3, uCantParametrosOpc = 2, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_LISTA_POSPREDEF, TTipoDatoScript.TDS_BOOL, TTipoDatoScript.TDS_NUMERO }, pszValDefecto = "( LIBRE 0 )", ValSimbolBool = new TValSimbolBool[] { new TValSimbolBool(null, null), new TValSimbolBool("LIBRE", "OCUPADA"), new TValSimbolBool(null, null) } }, TipoDatoDevuelto = TTipoDatoScript.TDS_NUMERO, pFunc = GetNumPosPredefLibreUOcupada },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_OCUPANTE_POSPREDEF, pszLitFuncion = "GetOcupantePosPredef", DescGrupoPar = new TDescGrupoPar { uCantParametros = 1, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_POSPREDEF } }, TipoDatoDevuelto = TTipoDatoScript.TDS_MIEMBRO, pFunc = GetOcupantePosPredef },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_NUM_GRUPO, pszLitFuncion = "GetNumGrupo", DescGrupoPar = new TDescGrupoPar { uCantParametros = 1, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_CADENA } }, TipoDatoDevuelto = TTipoDatoScript.TDS_NUMERO, pFunc = GetNumGrupo },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_NUM_SCRIPT, pszLitFuncion = "GetNumScript", DescGrupoPar = new TDescGrupoPar { uCantParametros = 2, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_NUMERO, TTipoDatoScript.TDS_CADENA } }, TipoDatoDevuelto = TTipoDatoScript.TDS_NUMERO, pFunc = GetNumScript },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_GRUPO_DE_MIEMBRO, pszLitFuncion = "GetGrupoDeMiembro", DescGrupoPar = new TDescGrupoPar { uCantParametros = 1, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_MIEMBRO } }, TipoDatoDevuelto = TTipoDatoScript.TDS_NUMERO, pFunc = GetGrupoDeMiembro },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_ANGULO_ENTRE_POS, pszLitFuncion = "GetAnguloEntrePos", DescGrupoPar = new TDescGrupoPar { uCantParametros = 2, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_POSXYZESC, TTipoDatoScript.TDS_POSXYZESC } }, TipoDatoDevuelto = TTipoDatoScript.TDS_ANGULO, pFunc = GetAnguloEntrePos },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_ANGULO_ENTRE_MIEMBROS, pszLitFuncion = "GetAnguloEntreMiembros", DescGrupoPar = new TDescGrupoPar { uCantParametros = 2, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_MIEMBRO, TTipoDatoScript.TDS_MIEMBRO } }, TipoDatoDevuelto = TTipoDatoScript.TDS_ANGULO, pFunc = GetAnguloEntreMiembros },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_POS_BICHO, pszLitFuncion = "GetPosBicho", DescGrupoPar = new TDescGrupoPar { uCantParametros = 1, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_BICHO } }, TipoDatoDevuelto = TTipoDatoScript.TDS_POSXYZESC, pFunc = GetPosBicho },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_POS_MIEMBRO, pszLitFuncion = "GetPosMiembro", DescGrupoPar = new TDescGrupoPar { uCantParametros = 1, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_MIEMBRO } }, TipoDatoDevuelto = TTipoDatoScript.TDS_POSXYZESC, pFunc = GetPosMiembro },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_MIEMBRO_MAS_CERCANO_A_MIEMBRO, pszLitFuncion = "GetMiembroMasCercanoAMiembro", DescGrupoPar = new TDescGrupoPar { uCantParametros = 2, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_NUMERO, TTipoDatoScript.TDS_MIEMBRO } }, TipoDatoDevuelto = TTipoDatoScript.TDS_MIEMBRO, pFunc = GetMiembroMasCercanoAMiembro },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_NPOS_MAS_CERCANA_A_MIEMBRO, pszLitFuncion = "GetNPosMasCercanaAMiembro", DescGrupoPar = new TDescGrupoPar { uCantParametros = 2, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_MIEMBRO, TTipoDatoScript.TDS_LISTA_POSXYZESC } }, TipoDatoDevuelto = TTipoDatoScript.TDS_NUMERO, pFunc = GetNPosMasCercanaAMiembro },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_IS_MIEMBRO_EN_ZONA, pszLitFuncion = "IsMiembroEnZona", DescGrupoPar = new TDescGrupoPar { uCantParametros = 3, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_MIEMBRO, TTipoDatoScript.TDS_NUMERO, TTipoDatoScript.TDS_NUMERO } }, TipoDatoDevuelto = TTipoDatoScript.TDS_BOOL, pFunc = IsMiembroEnZona },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_IS_BICHO_EN_ZONA, pszLitFuncion = "IsBichoEnZona", DescGrupoPar = new TDescGrupoPar { uCantParametros = 3, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_BICHO, TTipoDatoScript.TDS_NUMERO, TTipoDatoScript.TDS_NUMERO } }, TipoDatoDevuelto = TTipoDatoScript.TDS_BOOL, pFunc = IsBichoEnZona },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_IS_BICHO_EN_ZONAINT, pszLitFuncion = "IsBichoEnZonaInt", DescGrupoPar = new TDescGrupoPar { uCantParametros = 2, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_BICHO, TTipoDatoScript.TDS_CADENA } }, TipoDatoDevuelto = TTipoDatoScript.TDS_BOOL, pFunc = IsBichoEnZonaInt },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_NUM_ZONA, pszLitFuncion = "GetNumZona", DescGrupoPar = new TDescGrupoPar { uCantParametros = 2, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_CADENA, TTipoDatoScript.TDS_NUMERO } }, TipoDatoDevuelto = TTipoDatoScript.TDS_NUMERO, pFunc = GetNumZona },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_NUM_ESCENARIO, pszLitFuncion = "GetNumEscenario", DescGrupoPar = new TDescGrupoPar { uCantParametros = 1, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_CADENA } }, TipoDatoDevuelto = TTipoDatoScript.TDS_NUMERO, pFunc = GetNumEscenario },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_NOMBRE_ESCENARIO, pszLitFuncion = "GetNombreEscenario", DescGrupoPar = new TDescGrupoPar { uCantParametros = 1, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_NUMERO } }, TipoDatoDevuelto = TTipoDatoScript.TDS_CADENA, pFunc = GetNombreEscenario },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_NUM_ESCENARIO_POS, pszLitFuncion = "GetNumEscenarioPos", DescGrupoPar = new TDescGrupoPar { uCantParametros = 1, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_POSXYZESC } }, TipoDatoDevuelto = TTipoDatoScript.TDS_NUMERO, pFunc = GetNumEscenarioPos },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_ESTA_DISPONIBLE_PARA_SCRIPT, pszLitFuncion = "EstaDisponibleParaScript", DescGrupoPar = new TDescGrupoPar { uCantParametros = 2, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_MIEMBRO, TTipoDatoScript.TDS_NUMERO } }, TipoDatoDevuelto = TTipoDatoScript.TDS_BOOL, pFunc = EstaDisponibleParaScript },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_ANG_POSPREDEF_MIEMBRO, pszLitFuncion = "GetAngPosPredefMiembro", DescGrupoPar = new TDescGrupoPar { uCantParametros = 1, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_MIEMBRO } }, TipoDatoDevuelto = TTipoDatoScript.TDS_ANGULO, pFunc = GetAngPosPredefMiembro },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_ANG_MIEMBRO, pszLitFuncion = "GetAngMiembro", DescGrupoPar = new TDescGrupoPar { uCantParametros = 1, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_MIEMBRO } }, TipoDatoDevuelto = TTipoDatoScript.TDS_ANGULO, pFunc = GetAngMiembro },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_CANT_ELEMENTOS_LISTA, pszLitFuncion = "GetCantElementosLista", DescGrupoPar = new TDescGrupoPar { uCantParametros = 1, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_OBTENER_TIPO } }, TipoDatoDevuelto = TTipoDatoScript.TDS_NUMERO, pFunc = GetLongLista },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_INDICE_CADENA, pszLitFuncion = "GetIndiceCadena", DescGrupoPar = new TDescGrupoPar { uCantParametros = 2, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_CADENA, TTipoDatoScript.TDS_LISTA_CADENAS } }, TipoDatoDevuelto = TTipoDatoScript.TDS_NUMERO, pFunc = GetIndiceCadena },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_ESTA_MIEMBRO_EN_ZONAINTSZ, pszLitFuncion = "EstaMiembroEnZonaIntSz", DescGrupoPar = new TDescGrupoPar { uCantParametros = 2, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_MIEMBRO, TTipoDatoScript.TDS_CADENA } }, TipoDatoDevuelto = TTipoDatoScript.TDS_BOOL, pFunc = EstaMiembroEnZonaIntSz },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_LONG_LISTA, pszLitFuncion = "GetLongLista", DescGrupoPar = new TDescGrupoPar { uCantParametros = 1, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_OBTENER_TIPO } }, TipoDatoDevuelto = TTipoDatoScript.TDS_NUMERO, pFunc = GetLongLista },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_POSPREDEF_MIEMBRO, pszLitFuncion = "GetPosPredefMiembro", DescGrupoPar = new TDescGrupoPar { uCantParametros = 1, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_MIEMBRO } }, TipoDatoDevuelto = TTipoDatoScript.TDS_POSPREDEF, pFunc = GetPosPredefMiembro },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_TOKEN_NODO_INVASION_MAS_CERCANO, pszLitFuncion = "GetTokenNodoInvasionMasCercano", DescGrupoPar = new TDescGrupoPar { uCantParametros = 1, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_POSXYZESC } }, TipoDatoDevuelto = TTipoDatoScript.TDS_CADENA, pFunc = GetTokenNodoInvasionMasCercano },
        new TDescFuncion { NumFuncion = TEnumFuncionScript.FS_GET_DIFICULTAD, pszLitFuncion = "GetDificultad", DescGrupoPar = new TDescGrupoPar { uCantParametros = 1, uCantParametrosOpc = 0, aTiposParametros = new TTipoDatoScript[]{ TTipoDatoScript.TDS_NUMERO } }, TipoDatoDevuelto = TTipoDatoScript.TDS_NUMERO, pFunc = GetDificultad }
    };

    // CLASE Gestor
    public CGestorFuncionesScript()
    {
        // The manager starts unusable. Init must run before the result slots can be used.
        m_bOk = false;

        // Rows must sit at the index equal to their id before any lookup by id, so the table is
        // ordered here, before any instance method can index it.
        AsegurarOrdenTablaDescFunciones();
    }
    public int Init()
    {
        // Calling End first means that a second Init releases the slots before typing them again.
        End();

        BorraVars();

        // Types each slot with its own index, so slot i always holds a datum of type i.
        // GetDatoFuncionScript relies on this when it returns the slot for a function's declared
        // type.
        for (int i = 0; i < (int)TTipoDatoScript.TDS_CANT_TIPOS; i++)
        {
            m_DatoRetFuncion[i].Init((TTipoDatoScript)i);
        }

        m_bOk = true;

        // Always returns 0, whatever the slots did during Init.
        return 0;
    }
    public void End()
    {
        if (IsOk())
        {
            // The slots are static, so ending one manager releases the results for every instance.
            LiberaVars();

            m_bOk = false;
        }
    }
    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// Runs the function with the given id and returns the shared result slot of its declared type,
    /// or null when the id or the type is out of range. For example, the FS_GET_DIFICULTAD row
    /// declares TDS_NUMERO, so slot TDS_NUMERO is reset, GetDificultad writes the level into it,
    /// and that same object comes back. Callers must read or copy it before the next call that
    /// returns a number.
    /// </summary>
    public CDatoScript GetDatoFuncionScript(TEnumFuncionScript NumFuncion, TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVar)
    {
        CDatoScript pDato = null;

        // The unsigned cast turns any negative id into a very large value, so a single comparison
        // rejects both negative ids and ids that are too large.
        if ((uint)NumFuncion < (uint)TEnumFuncionScript.FS_CANT_FUNCIONES_SCRIPT)
        {
            TTipoDatoScript TipoDatoDevuelto = m_aTablaDescFunciones[(int)NumFuncion].TipoDatoDevuelto;

            if ((uint)TipoDatoDevuelto < (uint)TTipoDatoScript.TDS_CANT_TIPOS)
            {
                // Inicializa el CDatoScript que se devolverá
                m_DatoRetFuncion[(int)TipoDatoDevuelto].Init(TipoDatoDevuelto);

                // Ejecuta la función
                m_aTablaDescFunciones[(int)NumFuncion].pFunc(pGrupoPar, pCjtoVar);
                // The delegate wrote its answer into this slot. It holds a real result only if the
                // implementation writes to the slot of the type its table row declares; otherwise
                // it keeps only the value left by the reset above.
                pDato = m_DatoRetFuncion[(int)TipoDatoDevuelto];
            }
        }

        return pDato;
    }


    /// <summary>
    /// A linear search over the names that ignores case. It works whatever the table order, because
    /// it returns the id stored in the matching row, and it gives FS_INDEFINIDO when no name
    /// matches.
    /// </summary>
    public TEnumFuncionScript GetNumFuncionBySz(string pszLit)
    {
        TEnumFuncionScript NumFuncion = TEnumFuncionScript.FS_INDEFINIDO;

        // The loop condition also stops the search at the first match, because NumFuncion is no
        // longer FS_INDEFINIDO once it is set.
        for (uint i = 0; i < (uint)TEnumFuncionScript.FS_CANT_FUNCIONES_SCRIPT && NumFuncion == TEnumFuncionScript.FS_INDEFINIDO; i++)
        {
            if (Base.EqualStringNoCase(m_aTablaDescFunciones[i].pszLitFuncion, pszLit))
            {
                // Encontrada!
                NumFuncion = m_aTablaDescFunciones[i].NumFuncion;
            }
        }

        return NumFuncion;
    }
    public string GetLitFuncion(TEnumFuncionScript NumFuncion)
    {
        // Returned for any id outside the table range.
        string pszLit = "DESCONOCIDO"; // char*

        if ((uint)NumFuncion < (uint)TEnumFuncionScript.FS_CANT_FUNCIONES_SCRIPT)
        {
            pszLit = m_aTablaDescFunciones[(int)NumFuncion].pszLitFuncion;
        }

        // Checked after the range test, so FS_INDEFINIDO always yields "INDEFINIDO", even if its
        // value fell inside the range.
        if (NumFuncion == TEnumFuncionScript.FS_INDEFINIDO)
        {
            pszLit = "INDEFINIDO";
        }

        return pszLit;
    }
    /// <summary>
    /// Returns the table's own parameter description, not a copy, so a caller that changes it
    /// changes the table. Returns null for an id out of range.
    /// </summary>
    public TDescGrupoPar GetDescGrupoPar(TEnumFuncionScript NumFuncion)
    {
        TDescGrupoPar pDesc = null;

        if ((uint)NumFuncion < (uint)TEnumFuncionScript.FS_CANT_FUNCIONES_SCRIPT)
        {
            pDesc = m_aTablaDescFunciones[(int)NumFuncion].DescGrupoPar;
        }

        return pDesc;
    }
    /// <summary>
    /// Gives TDS_INDEFINIDO for an id out of range, the same test GetDatoFuncionScript applies
    /// before it runs anything.
    /// </summary>
    public TTipoDatoScript GetTipoDevuelto(TEnumFuncionScript NumFuncion)
    {
        TTipoDatoScript TipoRet = TTipoDatoScript.TDS_INDEFINIDO;

        if ((uint)NumFuncion < (uint)TEnumFuncionScript.FS_CANT_FUNCIONES_SCRIPT)
        {
            TipoRet = m_aTablaDescFunciones[(int)NumFuncion].TipoDatoDevuelto;
        }

        return TipoRet;
    }

    // servicios
    public static bool EsUnaFuncion(CMsb pMsb)
    {
        // A block counts as a function call only when it has exactly two indexed items and the
        // text of the first starts with '%', for example a first item "%GetDificultad" with one
        // more item beside it.
        bool bEs = false;

        if (pMsb != null && pMsb.GetNumIndexed() == 2)
        {
            if (pMsb.GetByIndex(0).GetStr()[0] == '%')
            {
                bEs = true;
            }
        }

        return bEs;
    }
    public static void ExtraeNombreFuncion(CMsb pMsb, ref string pszNombre) // static
    {
        // pszNombre stays as it was when the block is null or has no indexed items.
        if (pMsb != null && pMsb.GetNumIndexed() > 0)
        {
            string pszLitEscenario = pMsb.GetByIndex(0).GetStr();

            // Drops the first character, so "%GetLongLista" gives "GetLongLista", the form
            // GetNumFuncionBySz searches for.
            pszNombre = pszLitEscenario.Substring(1);
        }
    }

    // implementación
    private static void LiberaVars()
    {
        // Ends each typed result slot. Only End calls this, and only while the manager is marked
        // as initialised.
        for (uint i = 0; i < (uint)TTipoDatoScript.TDS_CANT_TIPOS; i++)
        {
            m_DatoRetFuncion[i].End();
        }
    }
    private static void BorraVars()
    {
    }

    /// <summary>
    /// Puts each row at the index equal to its id. For each index j it scans forward for the row
    /// whose id is j and swaps it in. For example, if slot 0 holds the row with id 3 and slot 4
    /// holds id 0, those two are swapped and slot 0 is final; the row with id 3 is moved again when
    /// index 3 comes up. If no later row has id j, slot j stays as it is. The loops assume the
    /// table has at least FS_CANT_FUNCIONES_SCRIPT rows.
    /// </summary>
    private void AsegurarOrdenTablaDescFunciones()
    {
        if (!m_bEstaOrdenadaTablaDescFunciones)
        {
            // Ajustar los valores de los elementos de la tabla para que nunca puedan referenciar a un elemento que estará más adelante
            // Se hará todo esto poniendo la c)rdenes de estos elementos de la tabla en el orden en el que se definen los identificadores de los sfs en el enum
            for (int j = 0; j < (int)TEnumFuncionScript.FS_CANT_FUNCIONES_SCRIPT; j++)
            {
                if (m_aTablaDescFunciones[j].NumFuncion != (TEnumFuncionScript)j)
                {
                    bool bYaIntercambiado = false;

                    // The search starts at j + 1 because every slot before j already holds its
                    // final row.
                    for (int k = j + 1; k < (int)TEnumFuncionScript.FS_CANT_FUNCIONES_SCRIPT && !bYaIntercambiado; k++)
                    {
                        if (m_aTablaDescFunciones[k].NumFuncion == (TEnumFuncionScript)j)
                        {
                            TDescFuncion DescFuncionAux = m_aTablaDescFunciones[j];
                            m_aTablaDescFunciones[j] = m_aTablaDescFunciones[k];
                            m_aTablaDescFunciones[k] = DescFuncionAux;

                            bYaIntercambiado = true;
                        }
                    }
                }
            }
        }

        // Set after the first pass, so later constructions skip the reordering.
        m_bEstaOrdenadaTablaDescFunciones = true;
    }

    /// <summary>
    /// Argument 0 is a predefined position. The result goes into the TDS_POSXYZESC slot, which the
    /// table declares as this function's return type.
    /// </summary>
    public static void GetPosDisparoDePosPredef(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_PosPredef pDatoSimp_PosPredef = DataSimpleScript.DSConv_PosPredef(pGrupoPar.GetDato(0, pCjtoVarScript));

        // Convierte el CDatoScript que se devolver
        TDatoSimpleScript_PosXYZEsc pDatoSimp_DescPosDeDevolver = DataSimpleScript.DSConv_PosXYZEsc(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_POSXYZESC]);

        // Solo asigna el descriptor de posición, pero NO el descriptor de estado, ya que en el grupo de parámetros se pasará un descriptor de estado
        //  que es incompatible, ya que no es un estado válido para guardarlo en un pDatoSimp_PosPredef
        pDatoSimp_DescPosDeDevolver.SetDPos(pDatoSimp_PosPredef.GetPosPredef().GetDPos());
    }
    /// <summary>
    /// Looks through a list of predefined positions for one whose occupancy test HayOcupante()
    /// differs from the boolean argument. It starts at the index given in argument 2 and wraps to
    /// the front of the list, and returns the index it finds. When no position matches, it returns
    /// the start index after reduction.
    /// </summary>
    public static void GetNumPosPredefLibreUOcupada(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        CDatoScript pListaPosPredef = pGrupoPar.GetDato(0, pCjtoVarScript);
        CLinkedListPtr<CDatoScript> pLista = pListaPosPredef.GetDatoLista().GetLista();

        bool bBuscarOcupada = DataSimpleScript.DSConv_Bool(pGrupoPar.GetDato(1, pCjtoVarScript)).GetBool();
        // A negative number becomes a large unsigned value before the modulo. For example, -1
        // becomes 4294967295, and 4294967295 % 5 is 0 for a five-element list.
        uint nPosIni = (uint)DataSimpleScript.DSConv_Numero(pGrupoPar.GetDato(2, pCjtoVarScript)).GetNumero();

        nPosIni = nPosIni % pLista.Cuenta(); // para que no haya posibilidad de salirnos de la lista

        // Starts as the reduced start index, which is what is returned when neither pass finds a
        // match.
        uint nRetNumPosAux = nPosIni;

        bool bEncontrada = false;

        uint i = nPosIni;

        s_CDatoScript_iter.Set(pLista, true); // Como el iterador es estático, hay que reiniciarlo siempre que se quiera usar
        // Moves the iterator forward nPosIni steps, so that the counter i and the element the
        // iterator points at stay aligned.
        for (uint lpos = 0; lpos < nPosIni; lpos++)
        {
            ++s_CDatoScript_iter;
        }
        while (!s_CDatoScript_iter.IsAtEnd && !bEncontrada)
        {
            TDatoSimpleScript_PosPredef pDato_Posicion = DataSimpleScript.DSConv_PosPredef((CDatoScript)s_CDatoScript_iter);

            if (pDato_Posicion.GetPosPredef().HayOcupante() != bBuscarOcupada)
            {
                nRetNumPosAux = i;
                bEncontrada = true;
            }

            ++s_CDatoScript_iter;
            ++i;
        }

        s_CDatoScript_iter.End();

        // The second pass starts at index 0 and covers the whole list again. Example: a list of 5
        // with start 7 reduces to 2; the first pass checks 2, 3 and 4; if only index 1 matches,
        // the second pass returns 1.
        if (!bEncontrada)
        {
            s_CDatoScript_iter.Set(pLista, true); // Como el iterador es estático, hay que reiniciarlo siempre que se quiera usar
            i = 0;
            while (!s_CDatoScript_iter.IsAtEnd && !bEncontrada)
            {
                TDatoSimpleScript_PosPredef pDato_Posicion = DataSimpleScript.DSConv_PosPredef((CDatoScript)s_CDatoScript_iter);

                if (pDato_Posicion.GetPosPredef().HayOcupante() != bBuscarOcupada)
                {
                    nRetNumPosAux = i;
                    bEncontrada = true;
                }

                ++s_CDatoScript_iter;
                ++i;
            }

            s_CDatoScript_iter.End();
        }

        // Stores the index found, as a number, in the shared TDS_NUMERO slot.
        TDatoSimpleScript_Numero pDato_Retorno = DataSimpleScript.DSConv_Numero(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_NUMERO]);
        pDato_Retorno.SetNumero((int)nRetNumPosAux);
    }
    /// <summary>
    /// Reads the occupant of the predefined position in argument 0 and stores it in the member
    /// result slot through SetBicho.
    /// </summary>
    public static void GetOcupantePosPredef(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_PosPredef pDatoSimp_PosPredef = DataSimpleScript.DSConv_PosPredef(pGrupoPar.GetDato(0, pCjtoVarScript));

        CBicho pBicho = pDatoSimp_PosPredef.GetPosPredef().GetOcupante();

        TDatoSimpleScript_Miembro pDato_Retorno = DataSimpleScript.DSConv_Miembro(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_MIEMBRO]);
        pDato_Retorno.GetMiembroGS().SetBicho(pBicho);
    }
    public static void GetNumGrupo(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_Cadena pDato_NombreGrupo = DataSimpleScript.DSConv_Cadena(pGrupoPar.GetDato(0, pCjtoVarScript));

        // Starts at uint.MaxValue. If the name lookup leaves it untouched, the unchecked cast
        // below gives the script -1.
        uint nNumGrupo = uint.MaxValue;
        Globals.g_pMundo.GetGestorGruposScript().GetGrupoByName(pDato_NombreGrupo.GetCadenaString(), ref nNumGrupo);

        TDatoSimpleScript_Numero pDato_Retorno = DataSimpleScript.DSConv_Numero(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_NUMERO]);
        pDato_Retorno.SetNumero((int)nNumGrupo);
    }
    public static void GetNumScript(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        // Argument 0 is a group index and argument 1 is a script name looked up inside that group.
        uint nNumGrupo = (uint)DataSimpleScript.DSConv_Numero(pGrupoPar.GetDato(0, pCjtoVarScript)).GetNumero();

        CGrupoScript pGrupoScript = Globals.g_pMundo.GetGestorGruposScript().GetGrupoByIndice(nNumGrupo);

        string pszNombreScript = DataSimpleScript.DSConv_Cadena(pGrupoPar.GetDato(1, pCjtoVarScript)).GetCadenaString();

        // Stays uint.MaxValue when no group has this index, so the script receives -1 after the
        // cast to int.
        uint nNumScript = uint.MaxValue;

        if (pGrupoScript != null)
        {
            nNumScript = pGrupoScript.GetNumScript(pszNombreScript);
        }

        TDatoSimpleScript_Numero pDato_Retorno = DataSimpleScript.DSConv_Numero(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_NUMERO]);
        pDato_Retorno.SetNumero((int)nNumScript);
    }
    public static void GetGrupoDeMiembro(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_Miembro pDatoSimp_Miembro = DataSimpleScript.DSConv_Miembro(pGrupoPar.GetDato(0, pCjtoVarScript));

        // Starts at uint.MaxValue, so a member the lookup does not place in any group reaches the
        // script as -1.
        uint nNumGrupo = uint.MaxValue;
        Globals.g_pMundo.GetGestorGruposScript().GetGrupoConMiembro(pDatoSimp_Miembro.GetMiembroGS(), ref nNumGrupo);

        TDatoSimpleScript_Numero pDato_Retorno = DataSimpleScript.DSConv_Numero(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_NUMERO]);
        pDato_Retorno.SetNumero((int)nNumGrupo);
    }
    /// <summary>
    /// Gives the angle of the vector that points from the first position to the second, using only
    /// its x and y.
    /// </summary>
    public static void GetAnguloEntrePos(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_PosXYZEsc pDatoSimp_Pos1 = DataSimpleScript.DSConv_PosXYZEsc(pGrupoPar.GetDato(0, pCjtoVarScript));
        TDatoSimpleScript_PosXYZEsc pDatoSimp_Pos2 = DataSimpleScript.DSConv_PosXYZEsc(pGrupoPar.GetDato(1, pCjtoVarScript));

        TDescriptorPosicion Pos1 = pDatoSimp_Pos1.GetDPos();
        TDescriptorPosicion Pos2 = pDatoSimp_Pos2.GetDPos();

        TVector3 VecDif = new TVector3();
        // The difference is Pos2 minus Pos1. For example, (1, 1) and (4, 5) give (3, 4), and that
        // (3, 4) becomes the angle; z is never used.
        GlobalMembers.SubVector(ref VecDif, Pos2.Posicion, Pos1.Posicion);
        TAngulo AngRetorno = new TAngulo();
        AngRetorno.SetFromVector(VecDif.x, VecDif.y);

        TDatoSimpleScript_Angulo pDato_Retorno = DataSimpleScript.DSConv_Angulo(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_ANGULO]);
        pDato_Retorno.SetAngulo(AngRetorno);
    }
    /// <summary>
    /// Same computation as GetAnguloEntrePos, but the two points are taken from the members'
    /// current positions.
    /// </summary>
    public static void GetAnguloEntreMiembros(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_Miembro pDatoSimp_Miembro1 = DataSimpleScript.DSConv_Miembro(pGrupoPar.GetDato(0, pCjtoVarScript));
        TDatoSimpleScript_Miembro pDatoSimp_Miembro2 = DataSimpleScript.DSConv_Miembro(pGrupoPar.GetDato(1, pCjtoVarScript));

        TVector3 Pos1 = pDatoSimp_Miembro1.GetMiembroGS().GetPos();
        TVector3 Pos2 = pDatoSimp_Miembro2.GetMiembroGS().GetPos();

        TVector3 VecDif = new TVector3();
        GlobalMembers.SubVector(ref VecDif, Pos2, Pos1);
        TAngulo AngRetorno = new TAngulo();
        AngRetorno.SetFromVector(VecDif.x, VecDif.y);

        TDatoSimpleScript_Angulo pDato_Retorno = DataSimpleScript.DSConv_Angulo(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_ANGULO]);
        pDato_Retorno.SetAngulo(AngRetorno);
    }
    public static void GetPosBicho(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_Bicho pDatoSimp_Bicho = DataSimpleScript.DSConv_Bicho(pGrupoPar.GetDato(0, pCjtoVarScript));

        // The position comes from the creature held by the token, through its position descriptor.
        TDescriptorPosicion Pos = pDatoSimp_Bicho.GetBichoToken().pBicho.GetDescPos_INSTANCE();

        TDatoSimpleScript_PosXYZEsc pDato_Retorno = DataSimpleScript.DSConv_PosXYZEsc(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_POSXYZESC]);
        pDato_Retorno.SetDPos(Pos);
    }
    public static void GetPosMiembro(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_Miembro pDatoSimp_Miembro = DataSimpleScript.DSConv_Miembro(pGrupoPar.GetDato(0, pCjtoVarScript));

        TMiembroGS pMiembroGS = pDatoSimp_Miembro.GetMiembroGS();
        // Builds a position descriptor from the member's coordinates and sector, so the result
        // keeps the sector that GetNumEscenarioPos reads later.
        TDescriptorPosicion Pos = TDescriptorPosicion.MakeDescPos(pMiembroGS.GetPos(), pMiembroGS.GetSector());

        TDatoSimpleScript_PosXYZEsc pDato_Retorno = DataSimpleScript.DSConv_PosXYZEsc(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_POSXYZESC]);
        pDato_Retorno.SetDPos(Pos);
    }
    public static void GetMiembroMasCercanoAMiembro(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        // Argument 0 is the index of the group to search and argument 1 is the member whose
        // nearest fellow member is wanted.
        uint nNumGrupo = (uint)DataSimpleScript.DSConv_Numero(pGrupoPar.GetDato(0, pCjtoVarScript)).GetNumero();
        TDatoSimpleScript_Miembro pDatoSimp_Miembro1 = DataSimpleScript.DSConv_Miembro(pGrupoPar.GetDato(1, pCjtoVarScript));
        TMiembroGS UnMiembro1 = pDatoSimp_Miembro1.GetMiembroGS();

        // Mira de buscar el miembro más cercano a UnMiembro1 en el grupo de índice nNumGrupo
        TMiembroGS MiembroMasCercano = Globals.g_pMundo.GetGestorGruposScript().GetGrupoByIndice(nNumGrupo).GetMiembroMasCercanoA(UnMiembro1);

        // Stores the member returned by the group's own nearest-member search in the TDS_MIEMBRO
        // slot.
        TDatoSimpleScript_Miembro pDato_Retorno = DataSimpleScript.DSConv_Miembro(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_MIEMBRO]);
        pDato_Retorno.SetMiembroGS(MiembroMasCercano);
    }
    /// <summary>
    /// Returns the index, within a list of positions, of the position closest to the member. Only
    /// positions whose sector lies in the member's scenario are compared; the others are skipped
    /// but still counted, so the index refers to the whole list.
    /// </summary>
    public static void GetNPosMasCercanaAMiembro(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_Miembro pDatoSimp_Miembro1 = DataSimpleScript.DSConv_Miembro(pGrupoPar.GetDato(0, pCjtoVarScript));
        TMiembroGS Miembro1 = pDatoSimp_Miembro1.GetMiembroGS();

        CDatoScript pDato_ListaDescPos = pGrupoPar.GetDato(1, pCjtoVarScript);
        CLinkedListPtr<CDatoScript> pLista_DescPos = pDato_ListaDescPos.GetDatoLista().GetLista();

        s_CDatoScript_iter.Set(pLista_DescPos, true); // Como el iterador es estático, hay que reiniciarlo siempre que se quiera usar
        uint nPosBuscada = 0;
        uint i = 0;
        // Starting at float.MaxValue, any measured distance is smaller, so the first same-scenario
        // position always becomes the current best.
        float fDistMin = float.MaxValue;
        while (!s_CDatoScript_iter.IsAtEnd)
        {
            TDatoSimpleScript_PosXYZEsc pDatoSimp_Pos = DataSimpleScript.DSConv_PosXYZEsc((CDatoScript)s_CDatoScript_iter);

            if (pDatoSimp_Pos.GetDPos().pSector.GetIndiceEscenario() == Miembro1.GetEscenario())
            {
                float fDist = GlobalMembers.Dist2Vector(Miembro1.GetPos(), pDatoSimp_Pos.GetDPos().Posicion);

                // Keeps the first of equal distances, since only a strictly smaller value replaces
                // the best. If no position is in the member's scenario, nPosBuscada stays 0.
                if (i == 0 || fDist < fDistMin)
                {
                    fDistMin = fDist;
                    nPosBuscada = i;
                }
            }

            ++s_CDatoScript_iter;
            ++i;
        }

        s_CDatoScript_iter.End();

        TDatoSimpleScript_Numero pDato_Retorno = DataSimpleScript.DSConv_Numero(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_NUMERO]);
        pDato_Retorno.SetNumero((int)nPosBuscada);
    }
    public static void IsMiembroEnZona(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_Miembro pDatoSimp_Miembro = DataSimpleScript.DSConv_Miembro(pGrupoPar.GetDato(0, pCjtoVarScript));
        TMiembroGS pMiembroGS = pDatoSimp_Miembro.GetMiembroGS();

        int nNumZona = DataSimpleScript.DSConv_Numero(pGrupoPar.GetDato(1, pCjtoVarScript)).GetNumero();
        int nNumEscenario = DataSimpleScript.DSConv_Numero(pGrupoPar.GetDato(2, pCjtoVarScript)).GetNumero();

        // The scenario is compared first; because && short-circuits, the sector's zone is tested
        // only when the member is in scenario nNumEscenario.
        bool bEstaEnZona = (pMiembroGS.GetEscenario() == nNumEscenario) && pMiembroGS.GetSector().GetEstaEnZona((uint)nNumZona);

        TDatoSimpleScript_Bool pDato_Retorno = DataSimpleScript.DSConv_Bool(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_BOOL]);
        pDato_Retorno.SetBool(bEstaEnZona);
    }
    public static void IsBichoEnZona(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_Bicho pDatoSimp_Bicho = DataSimpleScript.DSConv_Bicho(pGrupoPar.GetDato(0, pCjtoVarScript));
        CBicho pBicho = pDatoSimp_Bicho.GetBichoToken().pBicho;

        int nNumZona = DataSimpleScript.DSConv_Numero(pGrupoPar.GetDato(1, pCjtoVarScript)).GetNumero();
        int nNumEscenario = DataSimpleScript.DSConv_Numero(pGrupoPar.GetDato(2, pCjtoVarScript)).GetNumero();

        // Same test as IsMiembroEnZona, but it reads the scenario from the creature's m_nEscenario
        // field.
        bool bEstaEnZona = (pBicho.m_nEscenario == nNumEscenario) && pBicho.GetSector().GetEstaEnZona((uint)nNumZona);

        TDatoSimpleScript_Bool pDato_Retorno = DataSimpleScript.DSConv_Bool(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_BOOL]);
        pDato_Retorno.SetBool(bEstaEnZona);
    }
    public static void IsBichoEnZonaInt(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_Bicho pDatoSimp_Bicho = DataSimpleScript.DSConv_Bicho(pGrupoPar.GetDato(0, pCjtoVarScript));
        CBicho pBicho = pDatoSimp_Bicho.GetBichoToken().pBicho;

        string pszNombreZona = DataSimpleScript.DSConv_Cadena(pGrupoPar.GetDato(1, pCjtoVarScript)).GetCadenaString();

        // Turns the zone name into a zone number through the zone registry. The number is then
        // passed as unsigned to the registry's own membership test.
        int nNumZona = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona(pszNombreZona, true);

        bool bEstaEnZona = Globals.g_pMundo.GetIntendencia().GetZonas().EstaBichoEnZona(pBicho, (uint)nNumZona);

        TDatoSimpleScript_Bool pDato_Retorno = DataSimpleScript.DSConv_Bool(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_BOOL]);
        pDato_Retorno.SetBool(bEstaEnZona);
    }
    public static void GetNumZona(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        // The table lists the name first and the scenario second, so argument 1 is read here and
        // argument 0 below. The scenario picks the map in which the zone name is looked up.
        int nNumEscenario = DataSimpleScript.DSConv_Numero(pGrupoPar.GetDato(1, pCjtoVarScript)).GetNumero();
        string pszZona = DataSimpleScript.DSConv_Cadena(pGrupoPar.GetDato(0, pCjtoVarScript)).GetCadenaString();

        int nIndiceZona = Globals.g_pMundo.GetMundoSectores().GetMapa(nNumEscenario).GetIndiceZona(pszZona);

        TDatoSimpleScript_Numero pDato_Retorno = DataSimpleScript.DSConv_Numero(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_NUMERO]);
        pDato_Retorno.SetNumero(nIndiceZona);
    }
    public static void GetNumEscenario(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        string pszEscenario = DataSimpleScript.DSConv_Cadena(pGrupoPar.GetDato(0, pCjtoVarScript)).GetCadenaString();

        // Converts a scenario name into its visual-world scenario index. The value returned by the
        // world is passed to the script without change.
        int nIndiceEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pszEscenario);

        TDatoSimpleScript_Numero pDato_Retorno = DataSimpleScript.DSConv_Numero(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_NUMERO]);
        pDato_Retorno.SetNumero(nIndiceEscenario);
    }
    public static void GetNombreEscenario(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        int nIndiceEscenario = DataSimpleScript.DSConv_Numero(pGrupoPar.GetDato(0, pCjtoVarScript)).GetNumero();

        // The inverse of GetNumEscenario: turns a scenario index back into its name, returned as a
        // string.
        string pszNombreEsc = Globals.g_pMundo.GetNameEscenarioMundoVisual(nIndiceEscenario);

        TDatoSimpleScript_Cadena pDato_Retorno = DataSimpleScript.DSConv_Cadena(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_CADENA]);
        pDato_Retorno.SetCadena(pszNombreEsc);
    }
    public static void GetNumEscenarioPos(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_PosXYZEsc pDatoSimp_Pos = DataSimpleScript.DSConv_PosXYZEsc(pGrupoPar.GetDato(0, pCjtoVarScript));

        TDescriptorPosicion pos = pDatoSimp_Pos.GetDPos();

        // Returned when the position has no sector, so a position without a sector gives -1.
        int nNumEscenario = -1;

        if (pos.pSector != null)
        {
            nNumEscenario = pos.pSector.GetIndiceEscenario();
        }

        TDatoSimpleScript_Numero pDato_Retorno = DataSimpleScript.DSConv_Numero(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_NUMERO]);
        pDato_Retorno.SetNumero(nNumEscenario);
    }
    public static void EstaDisponibleParaScript(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_Miembro pDatoSimp_Miembro = DataSimpleScript.DSConv_Miembro(pGrupoPar.GetDato(0, pCjtoVarScript));
        TMiembroGS pMiembroGS = pDatoSimp_Miembro.GetMiembroGS();

        uint nNumGrupo = (uint)DataSimpleScript.DSConv_Numero(pGrupoPar.GetDato(1, pCjtoVarScript)).GetNumero();

        // Argument 1 is a group index. The answer comes from that group's member list, which tests
        // whether this member is available.
        bool bEstaDispo = Globals.g_pMundo.GetGestorGruposScript().GetGrupoByIndice(nNumGrupo).GetListaMiembros().IsMiembroDisponible(pMiembroGS);

        TDatoSimpleScript_Bool pDato_Retorno = DataSimpleScript.DSConv_Bool(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_BOOL]);
        pDato_Retorno.SetBool(bEstaDispo);
    }
    public static void GetAngPosPredefMiembro(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_Miembro pDatoSimp_Miembro = DataSimpleScript.DSConv_Miembro(pGrupoPar.GetDato(0, pCjtoVarScript));
        TMiembroGS pMiembroGS = pDatoSimp_Miembro.GetMiembroGS();

        // A newly constructed angle is returned when the member is null or is not attached to a
        // position.
        TAngulo AngRetorno = new TAngulo();

        if (pMiembroGS != null)
        {
            CPosicion pPosicion = pMiembroGS.GetPosicionEnganchado();
            if (pPosicion != null)
            {
                AngRetorno.CopyFrom(pPosicion.GetAngulo());
            }
        }

        TDatoSimpleScript_Angulo pDato_Retorno = DataSimpleScript.DSConv_Angulo(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_ANGULO]);
        pDato_Retorno.SetAngulo(AngRetorno);
    }
    public static void GetAngMiembro(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_Miembro pDatoSimp_Miembro = DataSimpleScript.DSConv_Miembro(pGrupoPar.GetDato(0, pCjtoVarScript));
        TMiembroGS pMiembroGS = pDatoSimp_Miembro.GetMiembroGS();

        // A newly constructed angle is returned when the slot holds no member.
        TAngulo AngRetorno = new TAngulo();

        if (pMiembroGS != null)
        {
            AngRetorno.CopyFrom(pMiembroGS.GetAngulo());
        }

        TDatoSimpleScript_Angulo pDato_Retorno = DataSimpleScript.DSConv_Angulo(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_ANGULO]);
        pDato_Retorno.SetAngulo(AngRetorno);
    }
    public static void GetIndiceCadena(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        // Argument 0 is the string to find and argument 1 is the list of strings to search.
        string psz = DataSimpleScript.DSConv_Cadena(pGrupoPar.GetDato(0, pCjtoVarScript)).GetCadenaString();

        CDatoScript pDato_ListaCadenas = pGrupoPar.GetDato(1, pCjtoVarScript);
        CLinkedListPtr<CDatoScript> pLista_Cadenas = pDato_ListaCadenas.GetDatoLista().GetLista();

        // Stays -1 when no element matches.
        int nRetNumPos = -1;
        bool bEncontrada = false;

        int i = 0;

        s_CDatoScript_iter.Set(pLista_Cadenas, true); // Como el iterador es estático, hay que reiniciarlo siempre que se quiera usar
        while (!s_CDatoScript_iter.IsAtEnd && !bEncontrada)
        {
            TDatoSimpleScript_Cadena pDato_Cadena = DataSimpleScript.DSConv_Cadena((CDatoScript)s_CDatoScript_iter);

            // Compares without regard to case and keeps the first match. For example, "b" in ("A",
            // "B", "b") gives 1.
            if (Base.stricmp(psz, pDato_Cadena.GetCadenaString()) == 0)
            {
                nRetNumPos = i;
                bEncontrada = true;
            }

            ++s_CDatoScript_iter;
            ++i;
        }

        s_CDatoScript_iter.End();

        TDatoSimpleScript_Numero pDato_Retorno = DataSimpleScript.DSConv_Numero(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_NUMERO]);
        pDato_Retorno.SetNumero(nRetNumPos);
    }
    public static void EstaMiembroEnZonaIntSz(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_Miembro pDatoSimp_Miembro = DataSimpleScript.DSConv_Miembro(pGrupoPar.GetDato(0, pCjtoVarScript));
        TMiembroGS pMiembroGS = pDatoSimp_Miembro.GetMiembroGS();

        string pszNombreZona = DataSimpleScript.DSConv_Cadena(pGrupoPar.GetDato(1, pCjtoVarScript)).GetCadenaString();

        bool bEstaEnZona = false;

        // The zone name is turned into a number the same way as in IsBichoEnZonaInt, but the
        // member itself answers whether it is in that zone.
        int nNumZona = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona(pszNombreZona, true);

        bEstaEnZona = pMiembroGS.EstaEnZonaInt((uint)nNumZona);

        TDatoSimpleScript_Bool pDato_Retorno = DataSimpleScript.DSConv_Bool(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_BOOL]);
        pDato_Retorno.SetBool(bEstaEnZona);
    }
    public static void GetLongLista(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        CDatoScript pDatoProv = pGrupoPar.GetDato(0, pCjtoVarScript);
        // A value that is not a list counts as one element. For example, a single number gives 1
        // and a list of three gives 3.
        uint uLongLista = 1;

        if (pDatoProv.EsUnaLista())
        {
            uLongLista = pDatoProv.GetDatoLista().GetCantElementos();
        }

        TDatoSimpleScript_Numero pDato_Retorno = DataSimpleScript.DSConv_Numero(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_NUMERO]);
        pDato_Retorno.SetNumero((int)uLongLista);
    }
    public static void GetPosPredefMiembro(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_Miembro pDatoSimp_Miembro = DataSimpleScript.DSConv_Miembro(pGrupoPar.GetDato(0, pCjtoVarScript));
        // Argument 0 is a member. Its attached position is read below and returned as a predefined
        // position.
        TMiembroGS pMiembroGS = pDatoSimp_Miembro.GetMiembroGS();

        // Obtiene la posición predefinida del miembro
        CPosicion pPosMiembro = pMiembroGS.GetPosicionEnganchado();

        // Convierte el CDatoScript que se devolver
        TDatoSimpleScript_PosPredef pDatoSimp_PosPredef = DataSimpleScript.DSConv_PosPredef(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_POSPREDEF]);

        // Stores the member's attached position in the shared TDS_POSPREDEF slot.
        pDatoSimp_PosPredef.SetPosPredef(pPosMiembro);
    }

    public static void GetTokenNodoInvasionMasCercano(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        TDatoSimpleScript_PosXYZEsc pDatoSimp_Pos = DataSimpleScript.DSConv_PosXYZEsc(pGrupoPar.GetDato(0, pCjtoVarScript));
        TDescriptorPosicion PosMsg = pDatoSimp_Pos.GetDPos();

        string pTokenNodoRet = Globals.g_pMundo.GetMapaInvasion().GetTokenNodoMasCercano(PosMsg);

        // A missing node is returned as the literal string "NULL", so scripts test for that text
        // instead of an empty value.
        if (pTokenNodoRet == null)
        {
            pTokenNodoRet = "NULL";
        }

        TDatoSimpleScript_Cadena pDato_Retorno = DataSimpleScript.DSConv_Cadena(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_CADENA]);
        pDato_Retorno.SetCadena(pTokenNodoRet);
    }

    public static void GetDificultad(TGrupoParScript pGrupoPar, CCjtoVarScript pCjtoVarScript) // static
    {
        // Reads the current difficulty level from the game. The unsigned value is then cast to int
        // for the TDS_NUMERO slot.
        uint uDificultad_Actual = Dificultad.GetNivelDificultadActual();

        TDatoSimpleScript_Numero pDato_Retorno = DataSimpleScript.DSConv_Numero(m_DatoRetFuncion[(int)TTipoDatoScript.TDS_NUMERO]);
        pDato_Retorno.SetNumero((int)uDificultad_Actual);
    }
};
