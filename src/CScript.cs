/// <summary>
/// Loads one script of a script group from a parsed CMsb tree and walks its lines at run time. Init
/// reads the name, flags and variables, then Init_Lineas splits the ORDENES tokens at "!"
/// separators into lines. Each line's keyword is matched against the static descriptor table,
/// generic descriptors are swapped for typed rows from ST_DescSustitutas, and parameters are read
/// either as plain data (simple scripts) or as parameter groups bound to a variable set. While
/// lines are read, IF/ELSE/ENDIF, FOR/NEXT, DO/WHILE and WHILE_DO/END_WHILE_DO are paired through
/// static stacks shared by every instance, their jump targets are filled with line numbers, and
/// named labels are resolved afterwards. At run time AvanzaLinea and AvanzaHastaPrimLineaEjecutable
/// step over inert lines and follow jumps, stopping at the next line meant for another executor or
/// at the closing FIN line.
/// </summary>
public class CScript
{
	// ------------- TIPOS PUBLICOS ------------------
	public enum TTipoLinea : uint// si se cambia TTipoLinea tb hay que cambiar la tabla m_aDescLineas
	{
		/// <summary>
		/// Values count up from zero in declaration order, so once OrdenarTablaDescLineas has run
		/// each value is the index of its row in m_aDescLineas; inserting or reordering values
		/// shifts every later index.
		/// </summary>
		TL_GOTO,
		TL_ETIQUETA,
		TL_REM,
		TL_IF,
		TL_ELSE,
		TL_ENDIF,
		TL_FOR,
		TL_NEXT,
		TL_WHILE_DO,
		TL_END_WHILE_DO,
		TL_DO,
		TL_WHILE,
		TL_FIN,
		TL_SETVAR,
		TL_ADDVAR,
		TL_GLOGVAR,
		TL_GLOG,
		TL_ACTIVA_FLAGS,
		TL_DESACTIVA_FLAGS,
		TL_BREAKPOINT,
		TL_LANZAR_SCRIPT,
		TL_LANZAR_SCRIPT_NOMBRE,
		TL_SET_ETIQ_RECONTINUAR,
		TL_SET_POS_RECONTINUAR,
		TL_QUITA_POS_RECONTINUAR,
		TL_ACTUALIZAR_POS_RECONTINUAR,
		TL_NOTIFICA_APLICACION,
		TL_LANZA_EVENTO,
		TL_LANZA_WAV_STREAM,
		TL_LANZA_WAV,
		TL_LANZA_WAV_POS,
		TL_LANZA_WAV_BICHO,
		TL_SET_NO_CONTROLABLE_CHUSMA,
		TL_SET_EVENTO_INTERRUPCION,
		TL_ACTIVA_FLAGS_GRUPO,
		TL_ESPERAR_TIEMPO,
		TL_ESPERAR_INFINITO,
		TL_IRAPOS,
		TL_IRAPOSPREDEF,
		TL_ENGANCHA_POSICION,
		TL_DISPARA_POS,
		TL_SET_ANGULO,
		TL_PARAPETARSE_ABAJO,
		TL_SET_ESTADO_LOGICO,
		TL_SET_INSTANTANEO_ESTADO_LOGICO,
		TL_USA_RUTA,
		TL_SE_FANTASMA,
		TL_NOSEAS_FANTASMA,
		TL_ASOMA_POR_TRANSFER,
		TL_DEJA_DE_ASOMARTE,
		TL_SET_EL_VENTANA_LATERAL,
		TL_SET_EL_VENTANA_ABAJO,
		TL_PARAPETARSE_LATERAL,
		TL_PON_ANIMSECUENCIA,
		TL_DISPARA_MATA,
		TL_SEGUIR_MAPA_INVASION,
		TL_VIGILA_ZONAPOSACT,
		TL_TELEPORT,
		TL_SET_INVISIBLE,
		TL_PONTE_A_ESCANEAR,
		TL_DEJA_DE_ESCANEAR,
		TL_ESCANEA_POR_DEFECTO,
		TL_PONTE_EN_MODO_ESPECIAL,
		TL_SET_PERCEPCION_INVASION,
		TL_CORTA_ALAMBRADA,
		TL_SET_MODO_HUIDA,
		TL_ENGANCHA_POSTE,
		TL_BAJA_DE_POSTE,
		TL_SUBE_POSTE,
		TL_PONTE_EN_HABITACULO,
		TL_TESTEA_SI_CAJABOTELLAS_ESTA_NARCOTIZADA,
		TL_ENTRA_EN_HABITACULO,
		TL_SAL_DEL_HABITACULO,
		TL_BEBE_LOGICO,
		TL_PON_ANIM_COSTUMBRISTA,
		TL_EMERGER,
		TL_PON_VARIACION_ANDAR,
		TL_QUITA_VARIACION_ANDAR,
		TL_SET_CONTROLABLE,
		TL_SET_NO_CONTROLABLE,
		/// <summary>
		/// Number of real line types; loops over the descriptor table stop here, and
		/// GetLitTipoOrdenScript treats any value below it as a table index.
		/// </summary>
		TL_CANT_TIPOS_LINEA, // encapsula información, mal hecho
		/// <summary>
		/// Sentinel outside the table; Init_Linea rejects a descriptor of this type and
		/// GetLitTipoOrdenScript returns "INDEFINIDA" for it.
		/// </summary>
		TL_INDEFINIDO = 0xFFFFFFFF
	};

	/// <summary>
	/// Tells AvanzaHastaPrimLineaEjecutable what to do with a line: step over it, evaluate it
	/// internally as a jump, or stop and hand it to the caller.
	/// </summary>
	public enum TQuienEjecuta
	{
		/// <summary>
		/// Inert lines such as labels, comments, ENDIF and DO; the walk steps over them with
		/// nLinea++.
		/// </summary>
		QEJE_NADIE,
		/// <summary>
		/// Flow lines (GOTO, IF, ELSE, FOR, NEXT, the loop lines and FIN) evaluated by
		/// EjecutarLineaInternaScript, which returns the next line number to examine.
		/// </summary>
		QEJE_SCRIPT,
		/// <summary>
		/// This value and QEJE_COMPOR both end the walk through its default case, so the number
		/// returned points at one of these lines unless FIN is reached first.
		/// </summary>
		QEJE_SIGUESCRIPT,
		QEJE_COMPOR
	};

	// Definicion de flags
	public const uint FLS_REACTIVO_VER_ENEMIGOS =  1;
	public const uint FLS_REACTIVO_OIR_SONIDOS  =  2;
	public const uint FLS_SALIR_DEL_SITIO       =  4;
	public const uint FLS_ATENDER_CADAVERES     =  8;
	public const uint FLS_ATENDER_DISTRACCIONES = 16;
	/// <summary>
	/// Covers bits 1, 2, 4 and 8 (1 | 2 | 4 | 8 = 15); FLS_ATENDER_DISTRACCIONES (16) lies outside
	/// it.
	/// </summary>
	public const uint FLS_ALL                   = 15;
	/// <summary>
	/// 1 | 2 | 16 = 19; Init uses it when a script has no FLAGS_REACTIVIDAD block or an earlier
	/// step already failed.
	/// </summary>
	public const uint FLS_INICIAL_POR_DEFECTO   = FLS_REACTIVO_VER_ENEMIGOS | FLS_REACTIVO_OIR_SONIDOS | FLS_ATENDER_DISTRACCIONES;

	public const int MAX_CANT_PARAMETROS_LINEA_SCRIPT_BICHO = 5;
	// ------- CLASES PUBLICAS AUXILIARES EN SCRIPTS ---------------
	public class TDescLinea
	{
		/// <summary>
		/// Rows are built in the static tables m_aDescLineas and ST_DescSustitutas, and lines keep
		/// references to those rows, so every line of a given type shares one row object.
		/// </summary>
		public TDescLinea(
			TTipoLinea aType,
			string aLit,
			TQuienEjecuta aQ,
			bool aBs,
			bool aBp,
			bool aBr,
			bool aBe,
			TDescGrupoPar aPar)
		{
			Tipo = aType;
			pszLitMsb = aLit;
			QuienEjecuta = aQ;
			bSustituirPorTipoVar = aBs;
			bPrimParVar = aBp;
			bReEjecutable = aBr;
			bEstructuraControl = aBe;
			DescGrupoPar = aPar;
		}
		//=============================
		public TTipoLinea Tipo;
		/// <summary>
		/// Keyword compared, ignoring case, with the first token of each line in Init_Linea; also
		/// the text returned by GetLitTipoOrdenScript.
		/// </summary>
		public readonly string pszLitMsb;
		public TQuienEjecuta QuienEjecuta;
		/// <summary>
		/// When set, the row is a placeholder: SustitucionDescLineaPorTipoVar replaces it with the
		/// ST_DescSustitutas row whose first parameter kind matches the data type of the line's
		/// first token.
		/// </summary>
		public bool bSustituirPorTipoVar;
		public bool bPrimParVar;
		/// <summary>
		/// Reported to callers through EsLineaReEjecutable.
		/// </summary>
		public bool bReEjecutable;
		/// <summary>
		/// Routes the line through Init_LineaEstructuraControl after its parameters are read; such
		/// lines make a simple script fail to load.
		/// </summary>
		public bool bEstructuraControl;
		/// <summary>
		/// Parameter layout: total and optional counts, parameter kinds and the default tokens used
		/// for omitted optional parameters.
		/// </summary>
		public TDescGrupoPar DescGrupoPar;
	};

	/// <summary>
	/// Line of a non-simple script: its descriptor plus a parameter group whose values can be
	/// variables, resolved through a CCjtoVarScript when read.
	/// </summary>
	public class TLinea
	{
		public TLinea(){ pGrupoPar = null; pDesc = null; }
		/// <summary>
		/// Returns null when the line has no parameter group instead of throwing.
		/// </summary>
		public TParScript GetPar(uint np)
		{
			return pGrupoPar?.GetPar(np);
		}
		/// <summary>
		/// Returns 0 when there is no parameter group, otherwise whatever the group reports.
		/// </summary>
		public int PostCargaBichos()
		{
			int idError = 0;
			if (pGrupoPar != null)
			{
				idError = pGrupoPar.PostCargaBichos();
			}
			return idError;
		}
		public TDescLinea pDesc;
		public TGrupoParScript pGrupoPar;
	};

	/// <summary>
	/// Line of a simple script: parameters are kept as data objects, one per declared parameter,
	/// with no variable lookup.
	/// </summary>
	public class TLineaSimple
	{
		public TLineaSimple(){paDatosScript=null;pDesc=null;}
		/// <summary>
		/// np is not range-checked, so an index past the array throws IndexOutOfRangeException.
		/// </summary>
		public CDatoScript GetDato(uint np){if(paDatosScript!=null){return paDatosScript[np];}return null;}
		public int PostCargaBichos()
		{
			int idError=0;
			if(paDatosScript!=null)
			{
				// Uses the descriptor's declared count, which matches the array allocated in
				// LeerParLineaSimpleDesdeMsb, and stops at the first non-zero result; a line with
				// no parameters has a null array and returns 0.
				for(uint ip=0;ip<pDesc.DescGrupoPar.uCantParametros && 0==idError;ip++)
				{
					idError=paDatosScript[ip].PostCargaBichos();
				}
			}
			return idError;
		}

		public TDescLinea pDesc;
		public CDatoScript[] paDatosScript;
	};

	/// <summary>
	/// Holder for a go-to-position line: target descriptor and resolved position, logical state,
	/// and running and slow flags.
	/// </summary>
	public class TDatosLineaIrAPos
	{
		public TDatosLineaIrAPos(){Reset();}
		public TDescriptorPosicion pDPos;
		/// <summary>
		/// Clears only the resolved position and sets the logical state back to EL_NORMAL; pDPos,
		/// bCorriendo and bSlow keep their values.
		/// </summary>
		public void Reset()
		{
			pPosicion = null;
			EstadoLogico = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
		}
		public CGestorEstadosLogicos.TEstadoLogico EstadoLogico;
		public bool bCorriendo;
		public CPosicion pPosicion;
		public bool bSlow;
	};
	
	/// <summary>
	/// Holder for an animation-sequence line: the sequence name and whether to keep it.
	/// </summary>
	public class TDatosLineaPonAnimSecuencia
	{
		public string pszNombre;
		public bool bMantener;
	};

	/// <summary>
	/// Depth limit per structure kind: each of the five stacks holds at most 10 open entries, so an
	/// eleventh open IF, ELSE, FOR, DO or WHILE_DO fails the load.
	/// </summary>
	private const uint MAX_ANIDAMIENTO=10;

	/// <summary>
	/// True only after Init has finished without error; End frees lines and variables only while it
	/// is set.
	/// </summary>
	private bool m_bOk;
	/// <summary>
	/// Chooses the line array: GetDescLinea, Linea_GetDato and GetDatoParLinea branch on it, and
	/// only one of m_paLineas and m_paLineasSimples is filled.
	/// </summary>
	private bool m_bSimple;
	private string m_szNombre;
	/// <summary>
	/// Includes the trailing FIN line added by Init_Lineas, so it is one more than the number of
	/// "!" separators.
	/// </summary>
	private uint m_uCantLineas;
	private uint m_nNumScriptDentroDelGrupo;
	/// <summary>
	/// Variable count read right after PARAMETROS is added; stays 0 for simple scripts and for
	/// scripts without a PARAMETROS block.
	/// </summary>
	private uint m_uCantParametros;
	private CGrupoScript m_pGrupoScript;
	private TLinea[] m_paLineas;
	private TLineaSimple[] m_paLineasSimples;
	private TCriSelBi m_pCriSelBi;
	/// <summary>
	/// Script's own variable set, created only for non-simple scripts and initialised from the
	/// group's set through InitVacio; parameters are bound to it while lines are read.
	/// </summary>
	private CCjtoVarScript m_pCjtoVarScript;
	/// <summary>
	/// These counters and the m_uLin* stacks are static, so they are shared by every script being
	/// loaded. Init_Lineas resets all the counters and the wait for an immediate ELSE.
	/// </summary>
	private static uint m_uCantIf;
	/// <summary>
	/// Set by an IF in GOTO ... NOELSE form; Init_LineaElse then requires the innermost open IF to
	/// be on the line just before it, and the next ELSE clears it.
	/// </summary>
	private static bool m_bEsperandoElseInmediato;
	/// <summary>
	/// Number of ELSE lines waiting for their ENDIF; their line numbers sit in m_uLinElse.
	/// </summary>
	private static uint m_uCantElse;
	private static uint m_uCantFor;
	private static uint m_uCantDo;
	private static uint m_uCantWhileDo;
	/// <summary>
	/// Reactivity flags, filled by Init from FLAGS_REACTIVIDAD or from FLS_INICIAL_POR_DEFECTO.
	/// </summary>
	private CFlags m_FlagsReactividadInicial=new CFlags();
	/// <summary>
	/// Filled by Init only when FLAGS_GRUPO_CUANDO_MIEMBRO_MUERE is present; otherwise it stays
	/// cleared by BorraVars.
	/// </summary>
	private CFlags m_FlagsGrupoCuandoMiembroMuere=new CFlags();

	/// <summary>
	/// The first instance built sorts the shared descriptor table; the static flag keeps later
	/// instances from sorting it again.
	/// </summary>
	public CScript()
	{
		m_bOk=false;
		if(m_bEstaOrdenadaTablaDescLineas==false)
		{
			OrdenarTablaDescLineas();
		}
	}

	/// <summary>
	/// Loads the script from its CMsb block in a fixed order; each step runs only while idError is
	/// still 0, and any failure leaves m_bOk false. Returns 0 on success, non-zero otherwise;
	/// nNumScript is the script's position inside pGrupoScript.
	/// </summary>
	public int Init(CGrupoScript pGrupoScript, CMsb pMsb, uint nNumScript)
	{
		int idError = 0;
		// End frees what a previous successful load left, then BorraVars clears every field, so an
		// instance can be loaded again.
		End(); BorraVars();
		m_pGrupoScript=pGrupoScript;
		m_nNumScriptDentroDelGrupo=nNumScript;
		if(idError == 0)
		{
			// A missing NOMBRE fails the load and the name becomes a single space.
			CMsb pMsbNombre=pMsb.FindKey("NOMBRE");m_szNombre=pMsbNombre!=null?pMsbNombre.GetStr():" ";
			if(pMsbNombre==null){idError = 1;}
		}
		if(idError == 0)
		{
			CMsb pMsbSimple=pMsb.FindKey("SIMPLE");
			// Without a SIMPLE key the script is simple, so it gets no variable set and cannot use
			// control structures or type substitution.
			if(pMsbSimple!=null){m_bSimple=pMsbSimple.GetBool();}else{m_bSimple=true;}
		}
		// Needs m_pGrupoScript, set just above, for the group name.
		if(idError == 0){idError=TCriSelBi.Init_CriSelBi(pMsb,false,ref m_pCriSelBi,m_szNombre,m_pGrupoScript.GetNombreString());}
		// Cargamos los flags de inicio si existen
		CMsb pMsbFlagsReactividad=pMsb.FindKey("FLAGS_REACTIVIDAD");
		// When the key is present the parsed flags replace the set and distractions are forced on.
		// Example: a block holding only the literal of flag 1 yields 1 | 16 = 17.
		if(idError == 0 && pMsbFlagsReactividad!=null)
		{
			m_FlagsReactividadInicial.CopyFrom(LeerFlagsReactividadDesdeMsb(pMsbFlagsReactividad));
			//  por defecto, scripts con flags activan siempre el atender distracciones
			m_FlagsReactividadInicial.Set(FLS_ATENDER_DISTRACCIONES);
		}else
		{
			// Also taken when an earlier step already failed, so the flags are set even on a
			// failed load.
			m_FlagsReactividadInicial.Establecer(FLS_INICIAL_POR_DEFECTO);
		}
		// PARAMETROS
		if(!EsSimple())
		{
			// Order of additions: parameters, then the implicit variables, then VARIABLES;
			// m_uCantParametros is read before anything after the parameters is appended.
			if(idError == 0){m_pCjtoVarScript = new CCjtoVarScript();m_pCjtoVarScript.InitVacio(m_pGrupoScript.GetCjtoVarScript());}
			if(idError == 0)
			{
				CMsb pMsbPar=pMsb.FindKey("PARAMETROS");
				if(pMsbPar!=null){idError=m_pCjtoVarScript.AnadeVars(pMsbPar);m_uCantParametros=m_pCjtoVarScript.GetCantVars();}
			}
			if(idError == 0)
			{
				// Son variables de sistema que existen implicitamente en cada script
				idError=m_pCjtoVarScript.AnadeVars("( TDS_MIEMBRO Yo TDS_NUMERO EsteScript TDS_NUMERO MiGrupo TDS_POSPREDEF PosRecontinuar TDS_ETIQUETA EtiqRecontinuar )");
			}
			if(idError == 0)
			{
				CMsb pMsbVar=pMsb.FindKey("VARIABLES");
				if(pMsbVar!=null){idError=m_pCjtoVarScript.AnadeVars(pMsbVar);}
			}
		}
		CMsb pMsbFlagsEstGrupoCuandoMiembroMuere=pMsb.FindKey("FLAGS_GRUPO_CUANDO_MIEMBRO_MUERE");
		// Read only when present and nothing failed before; an error here skips the ORDENES step.
		if(pMsbFlagsEstGrupoCuandoMiembroMuere!=null && idError == 0)
		{
			idError=Scripts_IncludeInterno.Init_FlagsEstadoPublicoGrupo(pMsbFlagsEstGrupoCuandoMiembroMuere,m_FlagsGrupoCuandoMiembroMuere,m_szNombre,m_pGrupoScript.GetNombreString(),m_pGrupoScript);
		}
		// FIN PARAMETROS
		// ORDENES
		if(idError == 0)
		{
			CMsb pMsbOrdenes=pMsb.FindKey("ORDENES");
			// Starts as an error, so a missing ORDENES block fails the load; a present block fails
			// it when Init_Lineas returns non-zero.
			int idErrorMsbOrdenes=1;
			if(pMsbOrdenes!=null){idErrorMsbOrdenes=Init_Lineas(pMsbOrdenes);}
			if(pMsbOrdenes!=null && idErrorMsbOrdenes != 0 ){idError=1;}
			if(pMsbOrdenes==null){idError=1;}
		}
		// FIN ORDENES
		if(idError == 0){m_bOk=true;}
		return idError;
	}

	public void End()
	{
		// Does nothing for a script that never loaded successfully; Init still clears the arrays
		// through BorraVars right after.
		if(IsOk()){LiberaVars();m_bOk=false;}
	}

	public bool IsOk(){return m_bOk;}
	public string GetNombre(){return m_szNombre;}
	public uint GetNumeroScript(){return m_nNumScriptDentroDelGrupo;}

	/// <summary>
	/// Reads from whichever line array EsSimple selects; nLinea must be below GetCantLineas.
	/// </summary>
	public TDescLinea GetDescLinea(uint nLinea)
	{
		if(EsSimple()){return m_paLineasSimples[nLinea].pDesc;}
		return m_paLineas[nLinea].pDesc;
	}

	public TLinea GetLinea(uint nLinea){return m_paLineas[nLinea];}
	public uint GetCantLineas(){return m_uCantLineas;}

	public TLineaSimple GetLineaSimple(uint nLinea){return m_paLineasSimples[nLinea];}

	public TCriSelBi GetCriSelBi(){return m_pCriSelBi;}

	public CGrupoScript GetGrupo(){return m_pGrupoScript;}

	public CFlags GetFlagsReactividadInicial(){return m_FlagsReactividadInicial;}
	public CFlags GetFlagsGrupoCuandoMiembroMuere(){return m_FlagsGrupoCuandoMiembroMuere;}
	public uint GetCantParametros(){return m_uCantParametros;}

	/// <summary>
	/// Walks the lines in order and stops at the first non-zero result. m_pCriSelBi is processed
	/// only when every line succeeded, and the returned code comes from the lines.
	/// </summary>
	public int PostCargaBichos()
	{
		int idError=0;
		if(EsSimple())
		{
			for(uint i=0;i<m_uCantLineas && 0==idError;i++){idError=m_paLineasSimples[i].PostCargaBichos();}
		}else
		{
			for(uint i=0;i<m_uCantLineas && 0==idError;i++){idError=m_paLineas[i].PostCargaBichos();}
		}
		if(m_pCriSelBi!=null && 0==idError){m_pCriSelBi.PostCargaBichos();}
		return idError;
	}

	public void SetGrupoScript(CGrupoScript pGrupoScript){m_pGrupoScript=pGrupoScript;}
	// operaciones con lineas
	public uint AvanzaLinea(uint nLinea, CCjtoVarScript pCjtoVar){nLinea=nLinea+1;return AvanzaHastaPrimLineaEjecutable(nLinea,pCjtoVar);}

	public uint AvanzaHastaPrimLineaEjecutable(uint nLinea, CCjtoVarScript pCjtoVar)
	{
		bool bHastaEjecutable=false;
		do
		{
			if(nLinea>=m_uCantLineas){nLinea=0;}
			switch(GetDescLinea(nLinea).QuienEjecuta)
			{
			case TQuienEjecuta.QEJE_NADIE:nLinea++;break;
			// The flow line returns its target and the loop examines that target next, so chains
			// of jumps are followed within one call.
			case TQuienEjecuta.QEJE_SCRIPT:nLinea=EjecutarLineaInternaScript(nLinea,pCjtoVar);break;
			default:bHastaEjecutable=true;break;
			}
		}while(bHastaEjecutable==false && !EsLineaFinal(nLinea));
		return nLinea;
	}

	public TTipoLinea GetTipoLinea(uint nLinea){return GetDescLinea(nLinea).Tipo;}
	/// <summary>
	/// NEXT calls this on its FOR line to get the variable number of the loop counter in parameter
	/// 0; it reads m_paLineas, so it applies to non-simple scripts.
	/// </summary>
	public uint Linea_GetVar(uint nLinea, CCjtoVarScript pCjtoVar){TLinea pLinea=m_paLineas[nLinea];TTipoLinea Tipo=pLinea.pDesc.Tipo;return pLinea.pGrupoPar.GetPar(0).nVar;}
	/// <summary>
	/// Simple scripts return the stored data object; non-simple scripts resolve the parameter
	/// through pCjtoVar, so the result can depend on the variable set passed in.
	/// </summary>
	public CDatoScript Linea_GetDato(uint nLinea, uint nDato, CCjtoVarScript pCjtoVar)
	{
		CDatoScript pDato=null;
		if(EsSimple())
		{
			pDato=m_paLineasSimples[nLinea].GetDato(nDato);
		}else
		{
			pDato=m_paLineas[nLinea].pGrupoPar.GetPar(nDato).GetDato(pCjtoVar);
		}
		return pDato;

	}

	/// <summary>
	/// Returns the parameter object itself rather than its value; FOR uses it to write the loop
	/// counter through SetDato.
	/// </summary>
	public TParScript Linea_GetPar(uint nLinea, uint nPar)
	{
		return m_paLineas[nLinea].pGrupoPar.GetPar(nPar);
	}
	// Operaciones dependientes de la definicion de cada linea
	public bool EsLineaFinal(uint nLinea){return GetDescLinea(nLinea).Tipo==TTipoLinea.TL_FIN;}
	public bool EsLineaReEjecutable(uint nLinea){return GetDescLinea(nLinea).bReEjecutable;}
	/// <summary>
	/// Linear case-insensitive search of label lines; the first match wins and uint.MaxValue means
	/// not found, which CalcNumerosLineaEtiquetas turns into a load error. The number returned is
	/// the label line itself, which the walk steps over as inert.
	/// </summary>
	public uint GetNumLineaEtiqueta(string pszEtiqueta)
	{
		bool bEncontrada=false;
		uint nLineaEtiqueta=uint.MaxValue;
		for(uint i=0;i<m_uCantLineas && !bEncontrada;i++)
		{
			if(GetDescLinea(i).Tipo==TTipoLinea.TL_ETIQUETA)
			{
				if(Base.EqualStringNoCase(DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(i,0)).GetNombre(),pszEtiqueta))
				{
					nLineaEtiqueta=i;
					bEncontrada=true;
				}
			}
		}
		return nLineaEtiqueta;
	}

	/// <summary>
	/// The index lookup relies on the table having been sorted by the CScript constructor.
	/// </summary>
	public static string GetLitTipoOrdenScript(TTipoLinea Tipo )
	{
		const string szLitDesconocida="DESCONOCIDA ";
		const string szLitIndefinida="INDEFINIDA";
		// The enum's underlying type is uint, so TL_INDEFINIDO (0xFFFFFFFF) fails this test and
		// reaches the checks below.
		if(Tipo<TTipoLinea.TL_CANT_TIPOS_LINEA){return m_aDescLineas[(int)Tipo].pszLitMsb;}
		if(Tipo==TTipoLinea.TL_INDEFINIDO){return szLitIndefinida;}
		return szLitDesconocida;
	}

	public CCjtoVarScript GetCjtoVarScript(){return m_pCjtoVarScript;}
	public bool EsSimple(){return m_bSimple;}
	// ------------------- PRIVADO ------------------
	static uint[] m_uLinIf=new uint[MAX_ANIDAMIENTO];
	/// <summary>
	/// Stacks of line numbers of open structures, one per kind, each paired with its counter: the
	/// top entry is at count - 1, and a push writes at count before incrementing it.
	/// </summary>
	static uint[] m_uLinElse=new uint[MAX_ANIDAMIENTO];
	static uint[] m_uLinFor=new uint[MAX_ANIDAMIENTO];
	static uint[] m_uLinDo=new uint[MAX_ANIDAMIENTO];
	static uint[] m_uLinWhileDo=new uint[MAX_ANIDAMIENTO];
	// Métodos de inicializacion
	private int Init_Lineas(CMsb pMsb)
	{
		// Turns the ORDENES token list into lines, then checks and resolves labels. Returns
		// non-zero if the list is empty, any line fails, a label is duplicated, reserved or
		// unknown, or a structure is left open.
		int idError=0;
		m_uCantIf=0;m_uCantElse=0;m_bEsperandoElseInmediato=false;
		m_uCantFor=0;m_uCantDo=0;m_uCantWhileDo=0;
		// An empty ORDENES block fails the load.
		if(pMsb.GetNumIndexed()>0)
		{
			// Para saber cuantas son hay que ver cuantos separadores hay "!"
			uint uCantSep=0;
			// First pass counts "!" tokens; each one starts a line, and tokens before the first
			// "!" belong to no line.
			for(int i=0;i<pMsb.GetNumIndexed();i++)
			{
				if(Base.EqualStringNoCase(pMsb.GetByIndex(i).GetStr(),"!")){uCantSep++;}
			}
			// Los separadores nos indicaran los principios de cada linea
			uint[] paPrimerPar=new uint[uCantSep];
			// Second pass stores, for each separator, the index of the token after it, which is
			// that line's keyword.
			uint ns=0;
			for(int i=0;i<pMsb.GetNumIndexed();i++)
			{
				if(Base.EqualStringNoCase(pMsb.GetByIndex(i).GetStr(),"!"))
				{
					// apuntamos la posicion a partir de la que comienza la linea
					paPrimerPar[ns]=(uint)(i+1);
					ns++;
				}
			}
			// Reservamos memoria
			m_uCantLineas=uCantSep+1;
			if(EsSimple()){m_paLineasSimples=Arrays.NewArray<TLineaSimple>(m_uCantLineas);}
			else{m_paLineas=Arrays.NewArray<TLinea>(m_uCantLineas);}

			// Y ya podemos ir buscando lineas
			for(uint nl=0;nl<m_uCantLineas-1;nl++)
			{
				uint uCantPar;
				if(nl==uCantSep-1){uCantPar=(uint)(pMsb.GetNumIndexed()-paPrimerPar[nl]);}
				else{uCantPar=paPrimerPar[nl+1]-paPrimerPar[nl]-1;}
				int result=Init_Linea(pMsb,nl,paPrimerPar[nl],uCantPar);
				// Every line is parsed even after a failure, but only the first error code is
				// kept.
				if(idError==0){idError=result;}
			}
			// Indexes by TL_FIN, relying on the sorted table; the walk stops when it reaches this
			// line.
			if(EsSimple()){m_paLineasSimples[m_uCantLineas-1].pDesc=m_aDescLineas[(int)TTipoLinea.TL_FIN];}
			else{m_paLineas[m_uCantLineas-1].pDesc=m_aDescLineas[(int)TTipoLinea.TL_FIN];}

			// Label checks run only when every line parsed: duplicates, then the reserved name,
			// then resolution of named targets; resolution comes last, so an explicitly named
			// target replaces a number stored by the structure pairing.
			if(idError==0){idError=ComprobarEtiquetasRepetidas();}
			if(idError==0){idError=ComprobarNombresProhibidosEtiq();}
			if(idError==0){idError=CalcNumerosLineaEtiquetas();}
			paPrimerPar=null;
		}
		else{idError=1;}

		// An IF, ELSE, FOR, DO or WHILE_DO left open at the end of the script fails the load.
		if(m_uCantIf>0){idError=1;}
		if(m_uCantElse>0){idError=1;}
		if(m_uCantFor>0){idError=1;}
		if(m_uCantDo>0){idError=1;}
		if(m_uCantWhileDo>0){idError=1;}
		return idError;
	}

	/// <summary>
	/// Parses one line: picks its descriptor by keyword, swaps in a typed descriptor where
	/// required, reads the parameters and pairs control lines with their opening lines. uPrimPar is
	/// the keyword's token index and uCantPar counts the keyword too.
	/// </summary>
	private int Init_Linea(CMsb pMsb, uint nLinea, uint uPrimPar, uint uCantPar)
	{
		int idError=0;
		// Starts from whatever descriptor the slot holds, so an unknown keyword leaves it
		// unchanged and a null one fails below.
		TDescLinea pDescLinea=GetDescLinea(nLinea);
		// Buscar la linea
		string pszLinea=pMsb.GetByIndex((int)uPrimPar).GetStr();

		// Scans the whole table without stopping, comparing without regard to case; if two rows
		// shared a literal the later row would win.
		for(int il=0;il<(int)TTipoLinea.TL_CANT_TIPOS_LINEA;il++)
		{
			if(Base.EqualStringNoCase(pszLinea,m_aDescLineas[il].pszLitMsb))
			{
				pDescLinea=m_aDescLineas[il];
			}
		}
		// Steps past the keyword so both counters describe the parameters only.
		uPrimPar++;uCantPar--;
		if(EsSimple())
		{
			m_paLineasSimples[nLinea].pDesc=pDescLinea;
		}else{
			m_paLineas[nLinea].pDesc=pDescLinea;
		}
		// The descriptor is stored before this check, so a failed line still has its slot set.
		if(pDescLinea==null || pDescLinea.Tipo==TTipoLinea.TL_INDEFINIDO){idError=1;}
		if(idError==0 && pDescLinea.bSustituirPorTipoVar)
		{
			// Type substitution needs the variable set, which simple scripts do not get.
			if(EsSimple()){idError=1;}
			else
			{
				idError=SustitucionDescLineaPorTipoVar(pMsb,uPrimPar,uCantPar,nLinea);
			}
		}
		// Read again because substitution may have replaced the descriptor with a typed row.
		pDescLinea=GetDescLinea(nLinea);
		// Buscar los parámetros
		if(idError==0)
		{
			if(EsSimple())
			{
				idError=LeerParLineaSimpleDesdeMsb(pMsb,uPrimPar,uCantPar,nLinea);
			}else
			{
				// Non-simple lines read a parameter group that may refer to variables of
				// m_pCjtoVarScript; script name, group name and line number are passed along.
				idError=TGrupoParScript.LeerGrupoParDesdeMsb(pMsb,uPrimPar,uCantPar,ref m_paLineas[nLinea].pGrupoPar,pDescLinea.DescGrupoPar,m_pCjtoVarScript,m_szNombre,m_pGrupoScript.GetNombreString(),nLinea);
			}
		}

		// ver si la linea se trata de una estructura de control
		if(idError==0 && pDescLinea.bEstructuraControl)
		{
			// Control structures cannot be used in simple scripts.
			if(EsSimple()){idError=1;}
			else{idError=Init_LineaEstructuraControl(m_paLineas[nLinea],nLinea);}
		}

		return idError;
	}

	/// <summary>
	/// Dispatches on the line type to its pairing method; any other type returns 0.
	/// </summary>
	private int Init_LineaEstructuraControl(TLinea pLinea, uint nLinea)
	{
		int idError=0;
		switch(pLinea.pDesc.Tipo)
		{
        case TTipoLinea.TL_IF:            idError=Init_LineaIf(pLinea,nLinea);             break;
        case TTipoLinea.TL_ELSE:          idError=Init_LineaElse(pLinea,nLinea);           break;
        case TTipoLinea.TL_ENDIF:         idError=Init_LineaEndif(pLinea,nLinea);          break;
		case TTipoLinea.TL_FOR:           idError=Init_LineaFor(pLinea,nLinea);            break;
        case TTipoLinea.TL_NEXT:          idError=Init_LineaNext(pLinea,nLinea);           break;
        case TTipoLinea.TL_DO:            idError=Init_LineaDo(pLinea,nLinea);             break;
        case TTipoLinea.TL_WHILE:         idError=Init_LineaWhile(pLinea,nLinea);          break;
        case TTipoLinea.TL_WHILE_DO:      idError=Init_LineaWhileDo(pLinea,nLinea);        break;
        case TTipoLinea.TL_END_WHILE_DO:  idError=Init_LineaEndWhileDo(pLinea,nLinea);     break;
        }
		return idError;
	}

	/// <summary>
	/// Set once the shared descriptor table has been reordered; being static, only the first
	/// constructed CScript sorts it.
	/// </summary>
	private static bool m_bEstaOrdenadaTablaDescLineas=false;

	// Métodos para estructuras de control, que rellenan el campo de ejecucion rapida, implementado con numeros de linea en etiquetas.
	private int Init_LineaIf(TLinea pLinea, uint nLinea)
	{
		// IF parameters: 0 condition, 1 GOTO or NOGOTO, 2 target when true, 3 ELSE, NOELSE or
		// ENDIF, 4 target when false; any other keyword fails the line.
		int idError=0;
		if(0!=Base.strcmp(DataSimpleScript.DSConv_Cadena(GetDatoParLinea(nLinea,1)).GetCadenaString(),"GOTO")
		&& 0!=Base.strcmp(DataSimpleScript.DSConv_Cadena(GetDatoParLinea(nLinea,1)).GetCadenaString(),"NOGOTO")){idError=1;} // poner el ultimo parametro a "NOGOTO"
		if(0!=Base.strcmp(DataSimpleScript.DSConv_Cadena(GetDatoParLinea(nLinea,3)).GetCadenaString(),"ELSE")
		&& 0!=Base.strcmp(DataSimpleScript.DSConv_Cadena(GetDatoParLinea(nLinea,3)).GetCadenaString(),"NOELSE")
		&& 0!=Base.strcmp(DataSimpleScript.DSConv_Cadena(GetDatoParLinea(nLinea,3)).GetCadenaString(),"ENDIF")){idError=1;}// poner el ultimo parametro a NOELSE
		// An eleventh open IF fails here even when its keywords are valid.
		if(m_uCantIf>=MAX_ANIDAMIENTO){idError=1;}

		if(idError==0)
		{
			// The line is written at the top of the stack, but the count grows only in the
			// branches that leave the IF open; otherwise the next IF overwrites the slot.
			m_uLinIf[m_uCantIf]=nLinea;
			if(LineaIfSinGoto(nLinea))
			{
				// IF solo
				DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(nLinea,2)).SetNumLinea(nLinea+1);
				m_uCantIf++;
			}
			else if(LineaIfSinElse(nLinea))
			{
				// IF-ENDIF //IF-ELSE-ENDIF
				if(0==Base.strcmp(DataSimpleScript.DSConv_Cadena(GetDatoParLinea(nLinea,3)).GetCadenaString(),"ENDIF"))
				{
					// GOTO ... ENDIF form: a one-line IF whose false target is the next line and
					// whose true target is a named label resolved later, so nothing stays open.
					DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(nLinea,4)).SetNumLinea(nLinea+1);
				}else
				{
					// GOTO ... NOELSE form: stays open, and Init_LineaElse then demands an ELSE on
					// the very next line.
					m_uCantIf++;
					m_bEsperandoElseInmediato=true;
				}
			}
		}
		// An IF in GOTO ... ELSE form takes neither branch above: it is not pushed, and both its
		// targets are named labels resolved by CalcNumerosLineaEtiquetas.
		return idError;
	}

	/// <summary>
	/// Pairs an ELSE with the innermost open IF: the IF's false target becomes the line after the
	/// ELSE, and the ELSE is pushed so the ENDIF can set the ELSE's jump past itself.
	/// </summary>
	private int Init_LineaElse(TLinea pLinea, uint nLinea)
	{
		int idError=0;
		uint uLinIfCorrespendiente=0;
		if(m_uCantIf==0){idError=1;}
		else{uLinIfCorrespendiente=m_uLinIf[m_uCantIf-1];}
		// After an IF in GOTO ... NOELSE form, the ELSE must sit on the line right after that IF.
		if(idError==0 && m_bEsperandoElseInmediato && uLinIfCorrespendiente!=nLinea-1){idError=1;}
		if(m_uCantElse>=MAX_ANIDAMIENTO){idError=1;}
		if(idError==0)
		{
			DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(uLinIfCorrespendiente,4)).SetNumLinea(nLinea+1);
			m_uLinElse[m_uCantElse]=nLinea;
			m_uCantElse++;
		}
		// Cleared even when the ELSE was rejected.
		m_bEsperandoElseInmediato=false;
		return idError;
	}

	/// <summary>
	/// Closes the innermost IF. Line numbers decide whether the top ELSE is its own: an ELSE below
	/// the IF's line belongs to an outer IF.
	/// </summary>
	private int Init_LineaEndif(TLinea pLinea, uint nLinea)
	{
		int idError=0;
		uint uLinIfCorrespendiente=0;uint uLinElseCorrespondiente=0;
		if(m_uCantIf==0){idError=1;}else{uLinIfCorrespendiente=m_uLinIf[m_uCantIf-1];}
		if(m_uCantElse>0){uLinElseCorrespondiente=m_uLinElse[m_uCantElse-1];}
		if(idError==0)
		{
			// Example: IF at 2, ELSE at 5, IF at 6, ENDIF at 8: 5 > 6 is false, so this ENDIF
			// closes the inner IF and sets its false target to 9. With no ELSE open the default 0
			// is never greater than the IF's line.
			if(uLinElseCorrespondiente>uLinIfCorrespendiente)
			{
				// The ELSE's parameter 0 gets the line after ENDIF, so at run time the end of the
				// true branch jumps over the false branch.
				DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(uLinElseCorrespondiente,0)).SetNumLinea(nLinea+1);
				m_uCantElse--;
				m_uCantIf--;
			}else
			{
				// Without an ELSE, a false condition lands just after the ENDIF.
				DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(uLinIfCorrespendiente,4)).SetNumLinea(nLinea+1);
				m_uCantIf--;
			}
		}
		return idError;
	}

	/// <summary>
	/// FOR parameters: 0 loop variable, 1 start value, 2 the word TO, 3 limit, 4 exit target filled
	/// by NEXT.
	/// </summary>
	private int Init_LineaFor(TLinea pLinea, uint nLinea)
	{
		int idError=0;
		if(0!=Base.strcmp(DataSimpleScript.DSConv_Cadena(GetDatoParLinea(nLinea,2)).GetCadenaString(),"TO")){idError=1;}
		if(m_uCantFor>=MAX_ANIDAMIENTO){idError=1;}
		if(idError==0){m_uLinFor[m_uCantFor]=nLinea;m_uCantFor++;}
		return idError;
	}

	/// <summary>
	/// Links NEXT and its FOR both ways: NEXT's parameter 0 points at the FOR line and the FOR's
	/// exit target becomes the line after NEXT. Example: FOR at 2 and NEXT at 6 give NEXT target 2
	/// and FOR exit 7.
	/// </summary>
	private int Init_LineaNext(TLinea pLinea, uint nLinea)
	{
		int idError=0;
		uint uLinForCorrespondiente=0;
		if(m_uCantFor==0){idError=1;}
		else{uLinForCorrespondiente=m_uLinFor[m_uCantFor-1];}
		if(idError==0)
		{
			DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(nLinea,0)).SetNumLinea(uLinForCorrespondiente);
			DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(uLinForCorrespondiente,4)).SetNumLinea(nLinea+1);
			m_uCantFor--;
		}
		return idError;
	}

	/// <summary>
	/// DO is inert at run time; pushing it only records where the loop body starts.
	/// </summary>
	private int Init_LineaDo(TLinea pLinea, uint nLinea)
	{
		int idError=0;
		if(m_uCantDo>=MAX_ANIDAMIENTO){idError=1;}
		if(idError==0){m_uLinDo[m_uCantDo]=nLinea;m_uCantDo++;}
		return idError;
	}

	private int Init_LineaWhile(TLinea pLinea, uint nLinea)
	{
		int idError=0;
		uint uLinDoCorrespondiente=0;
		if(m_uCantDo==0){idError=1;}
		else{uLinDoCorrespondiente=m_uLinDo[m_uCantDo-1];}
		if(idError==0)
		{
			DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(nLinea,1)).SetNumLinea(uLinDoCorrespondiente+1);
			m_uCantDo--;
		}
		return idError;
	}

	/// <summary>
	/// Pushes the loop head; END_WHILE_DO fills its exit target.
	/// </summary>
	private int Init_LineaWhileDo(TLinea pLinea, uint nLinea)
	{
	int idError=0;
	if(m_uCantWhileDo>=MAX_ANIDAMIENTO){idError=1;}
	if(idError==0){m_uLinWhileDo[m_uCantWhileDo]=nLinea;m_uCantWhileDo++;}
	return idError;
	}

	/// <summary>
	/// Links the pair both ways: the WHILE_DO exit target becomes the line after END_WHILE_DO, and
	/// END_WHILE_DO jumps back to the WHILE_DO line so the condition is tested again. Example:
	/// WHILE_DO at 1 and END_WHILE_DO at 5 give exit 6 and back-jump 1.
	/// </summary>
	private int Init_LineaEndWhileDo(TLinea pLinea, uint nLinea)
	{
	int idError=0;
	uint uLinCorrespondiente=0;
	if(m_uCantWhileDo==0){idError=1;}
	else{uLinCorrespondiente=m_uLinWhileDo[m_uCantWhileDo-1];}
	if(idError==0)
	{
		DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(uLinCorrespondiente,1)).SetNumLinea(nLinea+1);
		DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(nLinea,0)).SetNumLinea(uLinCorrespondiente);
		m_uCantWhileDo--;
	}
	return idError;
	}

	/// <summary>
	/// Resets the fields to an empty state whatever m_bOk is; m_pCriSelBi is not touched here and
	/// is handed by ref to TCriSelBi.Init_CriSelBi in Init.
	/// </summary>
	private void BorraVars()
	{
		m_paLineas=null;
		m_paLineasSimples=null;
		m_pGrupoScript=null;
		m_pCjtoVarScript=null;
		m_uCantLineas=0;
		m_nNumScriptDentroDelGrupo=0;
		m_uCantParametros=0;
		m_szNombre="";
		m_bSimple=false;
		// Clears the existing flag objects in place, so references returned by the getters keep
		// referring to the same objects.
		m_FlagsGrupoCuandoMiembroMuere.ClearAll();
		m_FlagsReactividadInicial.ClearAll();
	}
	/// <summary>
	/// Drops the lines, m_pCriSelBi and the variable set; End calls it only for a loaded script.
	/// </summary>
	private void LiberaVars()
	{
		m_paLineas=null;
		m_paLineasSimples=null;
		m_pCriSelBi=null;
		m_pCjtoVarScript=null;
	}

	/// <summary>
	/// Builds a new flag set: each token is compared, ignoring case, with the literal of every
	/// single-bit flag from 1 up to 1 &lt;&lt; 31, and the first match sets that bit. Tokens
	/// matching no literal are skipped without error, and a null or empty block gives an empty set.
	/// </summary>
	private CFlags LeerFlagsReactividadDesdeMsb(CMsb pMsb)
	{
		CFlags pFlag=new CFlags();
		pFlag.ClearAll();
		if(pMsb!=null && pMsb.GetNumIndexed()>0)
		{
			for(int i=0;i<pMsb.GetNumIndexed();i++)
			{
				string pszLit=pMsb.GetByIndex(i).GetStr();
				bool bEncontrado=false;
				for(uint j=0;j<32 && !bEncontrado;j++)
				{
					// Example: j = 4 gives Flag = 16, the bit of FLS_ATENDER_DISTRACCIONES.
					uint Flag=((uint)1)<<(int)j;
					if(Base.EqualStringNoCase(pszLit,Scripts_IncludeInterno.GetLitFlagReactividadScript(Flag)))
					{
						bEncontrado=true;
						pFlag.Set(Flag);
					}
				}
			}
		}
		return pFlag;
	}
	/// <summary>
	/// Reorders m_aDescLineas in place so each row sits at the index of its Tipo. For each slot i
	/// holding another type, later slots are searched for the row of type i and swapped in.
	/// Example: slot 1 holds IF (3) and ETIQUETA (1) sits further down, so they swap and IF waits
	/// for slot 3.
	/// </summary>
	private void OrdenarTablaDescLineas()
	{
		for(int i=0;i<(int)TTipoLinea.TL_CANT_TIPOS_LINEA;i++)
		{// Si hay que mover esta TDescLinea a su offset-ésimo lugar lo hacemos.
			if((int)m_aDescLineas[i].Tipo!=i){
			bool bEncontrada=false;
			for(int j=i+1;j<(int)TTipoLinea.TL_CANT_TIPOS_LINEA && !bEncontrada;j++)
			{
				if((int)m_aDescLineas[j].Tipo==i)
				{
					TDescLinea pDesc=m_aDescLineas[i];
					m_aDescLineas[i]=m_aDescLineas[j];
					m_aDescLineas[j]=pDesc;
					bEncontrada=true;
				}
			}
			}
		}
		// Static, so later constructors skip the sort.
		m_bEstaOrdenadaTablaDescLineas=true;
	}

	// este método hace que los parámetros de tipo etiquetaScript almacenen efectivamente numeros de linea.
	private int CalcNumerosLineaEtiquetas()
	{
		// Converts every named jump target into the line number of its label; runs after every
		// line has been parsed.
		int idError=0;
		// m_bOk is raised for the duration of this pass and lowered at the end; Init sets the
		// final value after Init_Lineas returns.
		m_bOk=true;
		for(uint i=0;i<m_uCantLineas && idError==0;i++)
		{
			// Label lines are skipped because their parameter names the label itself rather than a
			// target.
			if(GetDescLinea(i).Tipo!=TTipoLinea.TL_ETIQUETA)
			{
				TDescGrupoPar pDesc=GetDescLinea(i).DescGrupoPar;
				for(uint j=0;j<pDesc.uCantParametros && idError==0;j++)
				{
					// Uses the descriptor's declared kinds, so for substituted lines the typed row
					// decides which parameters are targets; a SETVAR row typed TPS_ETIQUETA_SALTO
					// resolves both of its parameters.
					if(pDesc.aTiposParametros[j]==TTipoParScript.TPS_ETIQUETA_SALTO)
					{
						TDatoSimpleScript_Etiqueta pD=DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(i,j));
						// _ETIQUETA_NULA_ marks a target filled by the structure pairing or left
						// unused, so its stored number is kept.
						if(!Base.EqualStringNoCase(pD.GetNombre(),"_ETIQUETA_NULA_"))
						{
							uint nl=GetNumLineaEtiqueta(pD.GetNombre());
							// An unknown label name fails the load at its first occurrence.
							if(nl==uint.MaxValue){idError=1;}
							else
							{
								pD.SetNumLinea(nl);
							}
						}
					}
				}
			}
		}
		m_bOk=false;
		return idError;
	}
	/// <summary>
	/// Fails the load when any label is named _ETIQUETA_NULA_, ignoring case, since
	/// CalcNumerosLineaEtiquetas treats that name as needing no lookup.
	/// </summary>
	private int ComprobarNombresProhibidosEtiq()
	{
		int idError=0;
		for(uint i=0;i<m_uCantLineas;i++)
		{
			// la etiqueta no se puede llamar "_ETIQUETA_NULA_"
			if( GetDescLinea(i).Tipo==TTipoLinea.TL_ETIQUETA &&
			    Base.EqualStringNoCase(DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(i,0)).GetNombre(),
			   "_ETIQUETA_NULA_" )
			){idError=1;}

		}
		return idError;
	}
	/// <summary>
	/// Compares every pair of label lines, ignoring case; any match fails the load.
	/// </summary>
	private int ComprobarEtiquetasRepetidas()
	{
		int idError=0;
		for(uint i=0;i<m_uCantLineas;i++)
		{
			if(GetDescLinea(i).Tipo==TTipoLinea.TL_ETIQUETA)
			{
				string pszEtiqueta=DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(i,0)).GetNombre();
				for(uint j=i+1;j<m_uCantLineas;j++)
				{
					if(GetDescLinea(j).Tipo==TTipoLinea.TL_ETIQUETA)
					{
						string pszEtiquetaAComprobar=DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(j,0)).GetNombre();
						if(Base.EqualStringNoCase(pszEtiqueta,pszEtiquetaAComprobar))
						{
							idError=1;
						}
					}
				}
			}
		}
		return idError;
	}

	/// <summary>
	/// Reads m_paLineas, so it applies to non-simple scripts.
	/// </summary>
	private TParScript GetParLinea(uint nLinea, uint nPar)
	{
		return GetLinea(nLinea).GetPar(nPar);
	}

	/// <summary>
	/// At load time pCjtoVar is left null, so the non-simple branch reads the parameter without a
	/// variable set; run-time callers pass one.
	/// </summary>
	private CDatoScript GetDatoParLinea(uint nLinea, uint nPar, CCjtoVarScript pCjtoVar=null)
	{
		if(EsSimple())
		{
			return GetLineaSimple(nLinea).GetDato(nPar);
		}else
		{
			return GetLinea(nLinea).GetPar(nPar).GetDato(pCjtoVar);
		}
	}
	/// <summary>
	/// Evaluates one flow line and returns the next line to examine. FIN, or any type not listed,
	/// returns nLinea unchanged, which ends the walk on FIN.
	/// </summary>
	private uint EjecutarLineaInternaScript(uint nLinea, CCjtoVarScript pCjtoVar)
	{
		TTipoLinea TipoLinea=GetDescLinea(nLinea).Tipo;
		switch(TipoLinea)
		{
		// GOTO and END_WHILE_DO jump unconditionally to the line number stored in parameter 0.
		case TTipoLinea.TL_GOTO:
		case TTipoLinea.TL_END_WHILE_DO:
			nLinea=DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(nLinea,0,pCjtoVar)).GetNumLinea();break;
		case TTipoLinea.TL_ELSE:
			nLinea=DataSimpleScript.DSConv_Etiqueta(GetDatoParLinea(nLinea,0)).GetNumLinea();break;
		// True goes to the target in parameter 2, false to parameter 4. Example from Init_LineaIf:
		// IF at 4 and ENDIF at 7 give 5 and 8.
		case TTipoLinea.TL_IF:
			if(GetDatoParLinea(nLinea,0,pCjtoVar).EsTrue()){nLinea=DataSimpleScript.DSConv_Etiqueta(Linea_GetDato(nLinea,2,pCjtoVar)).GetNumLinea();}
			else{nLinea=DataSimpleScript.DSConv_Etiqueta(Linea_GetDato(nLinea,4,pCjtoVar)).GetNumLinea();}
			break;
		// Closing test of a DO loop: true jumps back to the first body line, false falls through.
		case TTipoLinea.TL_WHILE:
			if(GetDatoParLinea(nLinea,0,pCjtoVar).EsTrue()){nLinea=DataSimpleScript.DSConv_Etiqueta(Linea_GetDato(nLinea,1,pCjtoVar)).GetNumLinea();}
			else{nLinea=nLinea+1;}
			break;
		// Loop head: a false condition jumps past END_WHILE_DO, a true one enters the body.
		case TTipoLinea.TL_WHILE_DO:
			if(!GetDatoParLinea(nLinea,0,pCjtoVar).EsTrue()){nLinea=DataSimpleScript.DSConv_Etiqueta(Linea_GetDato(nLinea,1,pCjtoVar)).GetNumLinea();}
			else{nLinea=nLinea+1;}
			break;
		case TTipoLinea.TL_FOR:
			TParScript pPar;
			// Running the FOR line copies the start value into the loop variable, so reaching it
			// again restarts the count; NEXT jumps to FOR + 1 to avoid that.
			pPar=Linea_GetPar(nLinea,0);CDatoScript pDato=Linea_GetDato(nLinea,1,pCjtoVar);pPar.SetDato(pDato,pCjtoVar);
			int iValorPrimero=DataSimpleScript.DSConv_Numero(Linea_GetDato(nLinea,0,pCjtoVar)).GetNumero();
			int iValorUltimo=DataSimpleScript.DSConv_Numero(Linea_GetDato(nLinea,3,pCjtoVar)).GetNumero();
			// Empty range: the body is skipped by jumping past NEXT. Example: FOR i 5 TO 3 exits
			// at once.
			if(iValorPrimero>iValorUltimo)
			{
				nLinea=DataSimpleScript.DSConv_Etiqueta(Linea_GetDato(nLinea,4,pCjtoVar)).GetNumLinea();
			}else
			{
				nLinea=nLinea+1;
			}
			break;
		// Adds 1 to the loop variable through the run-time variable set and repeats while it is
		// within the limit. Example: FOR i 1 TO 3 runs the body with i = 1, 2, 3; after the third
		// NEXT i is 4 and execution continues after NEXT.
		case TTipoLinea.TL_NEXT:
			uint nLineaFor=DataSimpleScript.DSConv_Etiqueta(Linea_GetDato(nLinea,0,pCjtoVar)).GetNumLinea();
			uint uNumeroVarControlador=Linea_GetVar(nLineaFor,m_pCjtoVarScript);
			pCjtoVar.AddNum(uNumeroVarControlador,1,0);
			int iValorActual=DataSimpleScript.DSConv_Numero(Linea_GetDato(nLineaFor,0,pCjtoVar)).GetNumero();
			int iValorLimite=DataSimpleScript.DSConv_Numero(Linea_GetDato(nLineaFor,3,pCjtoVar)).GetNumero();
			// The limit is read again on every NEXT through pCjtoVar, so a variable limit changed
			// in the body takes effect.
			if(iValorActual>iValorLimite)
			{
				nLinea=nLinea+1;
			}else
			{
				nLinea=nLineaFor+1;
			}
			break;
		case TTipoLinea.TL_FIN:break;
		}
		return nLinea;
	}

	/// <summary>
	/// Replaces a placeholder descriptor with the first ST_DescSustitutas row of the same type
	/// whose first parameter kind matches the first token's data type and whose counts accept
	/// uCantPar. Example: SETVAR with two tokens on a number matches the two-TPS_NUMERO row; IF
	/// rows accept 1 to 5 parameters since 4 are optional.
	/// </summary>
	private int SustitucionDescLineaPorTipoVar(CMsb pMsb, uint uPrimPar, uint uCantPar, uint nLinea)
	{
		TLinea pLinea=m_paLineas[nLinea];
		TTipoDatoScript TipoDatoSubstituto=TTipoDatoScript.TDS_INDEFINIDO;
		// La primera linea debería estar ocupada por la variable
		int idError=0;
		// A line with no parameters records an error here, and a later match does not clear it.
		if(uCantPar<1){idError=1;}
		// The type is worked out with the script's variable set, which by now holds PARAMETROS,
		// the implicit variables and VARIABLES.
		TipoDatoSubstituto=Scripts_IncludeInterno.ObtenerTipoDatoScriptDeUnMsb(pMsb.GetByIndex((int)uPrimPar),m_pCjtoVarScript);

		// Ahora tenemos que recorrer las instancias susitutas de lineas, y ver cual encaja con la que tenemos.
		bool bEncontrado=false;
		// The first matching row wins, so row order decides when two rows could both fit.
		for(uint nll=0;nll<ST_DescSustitutas.Length && !bEncontrado;nll++)
		{
			TDescLinea pDescSustituta=ST_DescSustitutas[nll];
			// Ver si encaja
			if(pDescSustituta.Tipo==pLinea.pDesc.Tipo &&
			   pDescSustituta.DescGrupoPar.aTiposParametros[0]==TipoDatoSubstituto &&
			   pDescSustituta.DescGrupoPar.uCantParametros>=uCantPar &&
			   pDescSustituta.DescGrupoPar.GetCantParNoOpc()<=uCantPar)
			{
				// pLinea is the object held in m_paLineas, so this sets that line's descriptor
				// directly.
				bEncontrado=true;
				pLinea.pDesc=ST_DescSustitutas[nll];
			}
		}
		if(bEncontrado==false)
		{
			idError=1;
		}

		return idError;

	}

	/// <summary>
	/// True when parameter 1 is exactly "NOGOTO".
	/// </summary>
	private bool LineaIfSinGoto(uint nLinea)
	{
		return (0==Base.strcmp(DataSimpleScript.DSConv_Cadena(GetDatoParLinea(nLinea,1)).GetCadenaString(),"NOGOTO"));
	}
	/// <summary>
	/// True for anything but "ELSE" in parameter 3, which after Init_LineaIf's check means NOELSE
	/// or ENDIF.
	/// </summary>
	private bool LineaIfSinElse(uint nLinea)
	{
		return (0!=Base.strcmp(DataSimpleScript.DSConv_Cadena(GetDatoParLinea(nLinea,3)).GetCadenaString(),"ELSE"));
	}

	// METODOS AUXILIARES PARA EJECUCION
	private int LeerParLineaSimpleDesdeMsb(CMsb pMsb, uint uPrimPar, uint _uCantPar, uint nLinea)
	{
		// Reads a simple line's parameters into data objects, filling omitted optional ones from
		// the descriptor's default string. _uCantPar is the count written in the script, uCantPar
		// the count the descriptor declares.
		int idError=0;
		// alias utilizados para evitar la repetición de indirecciones.
		string szNombreScriptAlias=m_szNombre;
		string szNombreGrupoAlias=m_pGrupoScript.GetNombreString();
		TLineaSimple pLilea=m_paLineasSimples[nLinea];
		TDescLinea pDescLilea=pLilea.pDesc;

		if(pMsb!=null && pMsb.GetNumIndexed()>=uPrimPar+_uCantPar)
		{
			// ERRORES
			uint uCantPar=pDescLilea.DescGrupoPar.uCantParametros;
			// Allocated before the count checks, so a line that fails them still gets its array.
			if(uCantPar>0){pLilea.paDatosScript=Arrays.NewArray<CDatoScript>(uCantPar);}

			// Too many parameters, or fewer than the non-optional ones, fails the line. Example:
			// IRAPOS declares 4 with 3 optional, so 1 to 4 are accepted.
			if(_uCantPar>uCantPar){idError=1;}
			if(_uCantPar<uCantPar-pDescLilea.DescGrupoPar.uCantParametrosOpc){idError=1;}

			// Rellenamos CMsb con lo de por defecto, para un par pasado por defecto
			CMsb pMsbValDefecto=null;
			CInfoCMsb pInfoCMsb=null;
			// Defaults are parsed only when something is actually missing and the row has optional
			// parameters.
			if(idError==0 && _uCantPar<uCantPar && pDescLilea.DescGrupoPar.uCantParametrosOpc>0)
			{
				pInfoCMsb=Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(pDescLilea.DescGrupoPar.pszValDefecto),null);
				pMsbValDefecto=pInfoCMsb.GetMsb();

			}

			for(uint ip=0;ip<uCantPar && idError==0;ip++)
			{
				// Index of the first optional parameter; a missing parameter ip takes default
				// number ip minus this. Example: IRAPOS with 2 written parameters starts at 1, so
				// ip 2 takes default 1 (ANDANDO) and ip 3 default 2 (FALSE).
				uint uPosInicSecOpc=(uCantPar-pDescLilea.DescGrupoPar.uCantParametrosOpc);
				CMsb pMsbAOrganizar;
				if(_uCantPar>ip){pMsbAOrganizar=pMsb.GetByIndex((int)(uPrimPar+ip));}
				else{pMsbAOrganizar=pMsbValDefecto.GetByIndex((int)(ip-uPosInicSecOpc));}
				// The data object already in the array is passed to LeerDatoScriptDesdeMsb to be
				// filled.
				CDatoScript pDatoResultado=m_paLineasSimples[nLinea].paDatosScript[ip];

				// METODO AUXILIAR PARA LEER CMSBs y convertilos en DatosScript
				idError=CDatoScript.LeerDatoScriptDesdeMsb(pMsbAOrganizar,pDatoResultado,
														   pDescLilea.DescGrupoPar.aTiposParametros[ip],
														   szNombreScriptAlias,szNombreGrupoAlias,nLinea,
														   pDescLilea.DescGrupoPar.ValSimbolBool[ip]);
			}
			// Releases the temporary default tree once every parameter has been read.
			Globals.g_pGestorCMsb.UnLoadMsb(pInfoCMsb);
		}
		return idError;
	}


	/// <summary>
	/// Parameter kind codes used in the descriptor tables; CalcNumerosLineaEtiquetas resolves
	/// parameters of kind TPS_ETIQUETA_SALTO to line numbers, and SustitucionDescLineaPorTipoVar
	/// compares a row's first kind with the first token's data type.
	/// </summary>
	private static class TTipoParScript
	{
		public const uint TPS_ETIQUETA_SALTO=0;
		public const uint TPS_CADENA=1;
		public const uint TPS_NUMERO=2;
		public const uint TPS_REAL=3;
		public const uint TPS_POSICION=4;
		public const uint TPS_POSPREDEF=5;
		public const uint TPS_ESTADO_LOGICO=6;
		public const uint TPS_BOOL=7;
		public const uint TPS_OBJETO=8;
		public const uint TPS_MIEMBRO=9;
		public const uint TPS_FLAGS=10;
		public const uint TPS_TIPO_11=11;
		public const uint TPS_TIPO_12=12;
		public const uint TPS_TIPO_13=13;
		public const uint TPS_TIPO_14=14;
		public const uint TPS_TIPO_15=15;
		public const uint TPS_TIPO_16=16;
		public const uint TPS_TIPO_17=17;
		public const uint TPS_TIPO_18=18;
		public const uint TPS_TIPO_19=19;
		public const uint TPS_TIPO_20=20;
	}

	/// <summary>
	/// One row per line type: type, keyword, executor, substitution, first-parameter-variable,
	/// re-executable and control-structure flags, and parameter layout. Written order differs from
	/// the enum; OrdenarTablaDescLineas moves rows so index equals Tipo, which lookups by type rely
	/// on. Rows flagged for substitution (IF, WHILE_DO, WHILE, SETVAR, ADDVAR, GLOGVAR) declare no
	/// parameter kinds and are replaced per line from ST_DescSustitutas.
	/// </summary>
	private static TDescLinea[] m_aDescLineas = new TDescLinea[]{
	// si se cambia TTipoLinea/TTipoPar tb hay que cambiar la correspondiente tabla m_aDescLineas
	new TDescLinea(TTipoLinea.TL_GOTO,"GOTO",TQuienEjecuta.QEJE_SCRIPT,false,false,false,false,  new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_ETIQUETA_SALTO},"",null)),
	new TDescLinea(TTipoLinea.TL_IF,"IF",TQuienEjecuta.QEJE_SCRIPT,true,false,false,true,  new TDescGrupoPar(5,2,null,"",null)),
	new TDescLinea(TTipoLinea.TL_ELSE,"ELSE",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,  new TDescGrupoPar(1,1,new uint[]{TTipoParScript.TPS_ETIQUETA_SALTO},"( _ETIQUETA_NULA_ )",null)),
	new TDescLinea(TTipoLinea.TL_ENDIF,"ENDIF",TQuienEjecuta.QEJE_NADIE,false,false,false,true,  new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_FOR,"FOR",TQuienEjecuta.QEJE_SCRIPT,false,true,false,true,
		new TDescGrupoPar(5,1,new uint[]{TTipoParScript.TPS_NUMERO,
		TTipoParScript.TPS_NUMERO,TTipoParScript.TPS_CADENA,TTipoParScript.TPS_NUMERO,TTipoParScript.TPS_ETIQUETA_SALTO},"( _ETIQUETA_NULA_ )",null)),	// el 5 parmto. es etiq_salto=etq del NEXT correspondiente
	new TDescLinea(TTipoLinea.TL_NEXT,"NEXT",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,
		new TDescGrupoPar(1,1,new uint[]{TTipoParScript.TPS_ETIQUETA_SALTO},"( _ETIQUETA_NULA_ )",null)),
									// (0) es etq_salto=etq del FOR correspondiente
	new TDescLinea(TTipoLinea.TL_WHILE_DO,"WHILE_DO",TQuienEjecuta.QEJE_SCRIPT,true,false,false,true,new TDescGrupoPar(2,1,null,"",null)),
	new TDescLinea(TTipoLinea.TL_END_WHILE_DO,"END_WHILE_DO",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,new TDescGrupoPar(1,1,new uint[]{TTipoParScript.TPS_ETIQUETA_SALTO},"( _ETIQUETA_NULA_ )",null)),
	new TDescLinea(TTipoLinea.TL_WHILE,"WHILE",TQuienEjecuta.QEJE_SCRIPT,true,false,false,true,new TDescGrupoPar(2,1,null,"",null)),
	new TDescLinea(TTipoLinea.TL_DO,"DO",TQuienEjecuta.QEJE_NADIE,false,false,false,true,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_ETIQUETA,":",TQuienEjecuta.QEJE_NADIE,false,false,false,false,  new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_ETIQUETA_SALTO},"",null)),
	new TDescLinea(TTipoLinea.TL_FIN,"FIN",TQuienEjecuta.QEJE_SCRIPT,false,false,false,false,  new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_REM,"//",TQuienEjecuta.QEJE_NADIE,false,false,false,false,  new TDescGrupoPar(5,5,new uint[]{TTipoParScript.TPS_CADENA,
						TTipoParScript.TPS_CADENA,TTipoParScript.TPS_CADENA,TTipoParScript.TPS_CADENA,TTipoParScript.TPS_CADENA},"( _ _ _ _ _ )",null)),
	new TDescLinea(TTipoLinea.TL_BREAKPOINT,"BREAKPOINT",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,false,false,  new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,true,true,false,false,  new TDescGrupoPar(2,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_ADDVAR,"ADDVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,true,true,false,false,  new TDescGrupoPar(2,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_GLOGVAR,"GLOGVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,true,true,false,false,  new TDescGrupoPar(2,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_GLOG,"GLOG",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,false,false,  new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_LANZAR_SCRIPT,"LANZAR_SCRIPT",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,false,false,
		new TDescGrupoPar(4,1,new uint[]{TTipoParScript.TPS_NUMERO,
		TTipoParScript.TPS_NUMERO,TTipoParScript.TPS_MIEMBRO,TTipoParScript.TPS_BOOL},"( FALSE )",new string[]{null,null,null,null,null,null,"MANTENER_ANT",null})),
	new TDescLinea(TTipoLinea.TL_LANZAR_SCRIPT_NOMBRE,"LANZAR_SCRIPT_NOMBRE",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,false,false,
		new TDescGrupoPar(4,1,new uint[]{TTipoParScript.TPS_CADENA,
		TTipoParScript.TPS_CADENA,TTipoParScript.TPS_MIEMBRO,TTipoParScript.TPS_BOOL},"( FALSE )",new string[]{null,null,null,null,null,null,"MANTENER_ANT",null})),
	new TDescLinea(TTipoLinea.TL_ACTIVA_FLAGS,"ACTIVA_FLAGS",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,false,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_FLAGS},"",null)),
	new TDescLinea(TTipoLinea.TL_DESACTIVA_FLAGS,"DESACTIVA_FLAGS",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,false,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_FLAGS},"",null)),
	new TDescLinea(TTipoLinea.TL_SET_ETIQ_RECONTINUAR,"SET_ETIQ_RECONTINUAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,false,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_ETIQUETA_SALTO},"",null)),
	new TDescLinea(TTipoLinea.TL_SET_POS_RECONTINUAR,"SET_POS_RECONTINUAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,false,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_POSPREDEF},"",null)),
	new TDescLinea(TTipoLinea.TL_QUITA_POS_RECONTINUAR,"QUITA_POS_RECONTINUAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,false,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_ACTUALIZAR_POS_RECONTINUAR,"ACTUALIZAR_POS_RECONTINUAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,false,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_BOOL},"",null)),
	new TDescLinea(TTipoLinea.TL_NOTIFICA_APLICACION,"NOTIFICA_APLICACION",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,true,false,new TDescGrupoPar(2,1,new uint[]{TTipoParScript.TPS_CADENA,TTipoParScript.TPS_BOOL},"( FALSE )",new string[]{null,null,"CON_GLOG",null})),
	new TDescLinea(TTipoLinea.TL_LANZA_EVENTO,"LANZA_EVENTO",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,true,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_LANZA_WAV_STREAM,"LANZA_WAV_STREAM",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,true,false,new TDescGrupoPar(3,1,new uint[]{TTipoParScript.TPS_CADENA,TTipoParScript.TPS_CADENA,TTipoParScript.TPS_CADENA},"( - )",null)),
	new TDescLinea(TTipoLinea.TL_LANZA_WAV,"LANZA_WAV",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,true,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_LANZA_WAV_POS,"LANZA_WAV_POS",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,true,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_CADENA,TTipoParScript.TPS_POSICION},"",null)),
	new TDescLinea(TTipoLinea.TL_LANZA_WAV_BICHO,"LANZA_WAV_BICHO",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,true,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_CADENA,TTipoParScript.TPS_MIEMBRO},"",null)),
	new TDescLinea(TTipoLinea.TL_SET_NO_CONTROLABLE_CHUSMA,"SET_NO_CONTROLABLE_CHUSMA",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_SET_EVENTO_INTERRUPCION,"SET_EVENTO_INTERRUPCION",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,true,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_ESPERAR_TIEMPO,"ESPERAR_TIEMPO",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(2,1,new uint[]{TTipoParScript.TPS_NUMERO,TTipoParScript.TPS_CADENA},"( * )",null)),
	new TDescLinea(TTipoLinea.TL_ESPERAR_INFINITO,"ESPERAR_INFINITO",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_IRAPOS,"IRAPOS",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,
		new TDescGrupoPar(4,3,new uint[]{TTipoParScript.TPS_POSICION,TTipoParScript.TPS_ESTADO_LOGICO,TTipoParScript.TPS_BOOL,TTipoParScript.TPS_BOOL},
				    "( NORMAL ANDANDO FALSE )",
   	  new string[]{ null, null, null, null, "CORRIENDO", "ANDANDO","SLOW", null })),
	new TDescLinea(TTipoLinea.TL_IRAPOSPREDEF,"IRAPOSP",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,
		new TDescGrupoPar(4,3,new uint[]{TTipoParScript.TPS_POSPREDEF,TTipoParScript.TPS_ESTADO_LOGICO,TTipoParScript.TPS_BOOL,TTipoParScript.TPS_BOOL},
				    "( NORMAL ANDANDO FALSE )",
   		new string[]{ null, null, null, null, "CORRIENDO", "ANDANDO","SLOW", null })),
	new TDescLinea(TTipoLinea.TL_DISPARA_POS,"DISPARA_POS",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_POSICION},"",null)),
	new TDescLinea(TTipoLinea.TL_ENGANCHA_POSICION,"ENGANCHA_POSICION",TQuienEjecuta.QEJE_COMPOR,false,false,false,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_POSPREDEF},"",null)),
	new TDescLinea(TTipoLinea.TL_SET_ANGULO,"SET_ANGULO",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,
		new TDescGrupoPar(2,1,new uint[]{TTipoParScript.TPS_REAL,TTipoParScript.TPS_OBJETO},"(-)",null)),	// 2do par es en qué se mira
	new TDescLinea(TTipoLinea.TL_PARAPETARSE_ABAJO,"PARAPETARSE_ABAJO",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_SET_ESTADO_LOGICO,"SET_ESTADO_LOGICO",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,
		new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_ESTADO_LOGICO},"",null)),
	new TDescLinea(TTipoLinea.TL_SET_INSTANTANEO_ESTADO_LOGICO,"SET_INSTANTANEO_ESTADO_LOGICO",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,
		new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_ESTADO_LOGICO},"",null)),
	new TDescLinea(TTipoLinea.TL_USA_RUTA,"USA_RUTA",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_SE_FANTASMA,"SE_FANTASMA",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_NOSEAS_FANTASMA,"NOSEAS_FANTASMA",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_ASOMA_POR_TRANSFER,"ASOMA_POR_TRANSFER",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_DEJA_DE_ASOMARTE,"DEJA_DE_ASOMARTE",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_PON_ANIMSECUENCIA,"PON_ANIMSECUENCIA",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(2,1,new uint[]{TTipoParScript.TPS_CADENA,TTipoParScript.TPS_BOOL},"( FALSE )",new string[]{null,null,"MANTENER",null})),
	new TDescLinea(TTipoLinea.TL_SET_EL_VENTANA_LATERAL,"SET_EL_VENTANA_LATERAL",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_OBJETO},"",null)),
	new TDescLinea(TTipoLinea.TL_SET_EL_VENTANA_ABAJO,"SET_EL_VENTANA_ABAJO",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_OBJETO},"",null)),
	new TDescLinea(TTipoLinea.TL_PARAPETARSE_LATERAL,"PARAPETARSE_LATERAL",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_SEGUIR_MAPA_INVASION,"SEGUIR_MAPA_INVASION",TQuienEjecuta.QEJE_COMPOR,false,false,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_CADENA,TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_DISPARA_MATA,"DISPARA_MATA",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_MIEMBRO},"",null)),
	new TDescLinea(TTipoLinea.TL_VIGILA_ZONAPOSACT,"VIGILA_ZONAPOSACT",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(1,1,new uint[]{TTipoParScript.TPS_NUMERO},"( -1 )",null)),
	new TDescLinea(TTipoLinea.TL_TELEPORT,"TELEPORT",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_POSICION},"",null)),
	new TDescLinea(TTipoLinea.TL_SET_INVISIBLE,"SET_INVISIBLE",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(1,1,new uint[]{TTipoParScript.TPS_BOOL},"( TRUE )",null)),
	new TDescLinea(TTipoLinea.TL_PONTE_A_ESCANEAR,"PONTE_A_ESCANEAR",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_DEJA_DE_ESCANEAR,"DEJA_DE_ESCANEAR",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_ESCANEA_POR_DEFECTO,"ESCANEA_POR_DEFECTO",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(1,1,new uint[]{TTipoParScript.TPS_BOOL},"( TRUE )",null)),
	new TDescLinea(TTipoLinea.TL_PONTE_EN_MODO_ESPECIAL,"PONTE_EN_MODO_ESPECIAL",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(2,1,new uint[]{TTipoParScript.TPS_CADENA,TTipoParScript.TPS_NUMERO},
		" ( 0 ) ",null)),
	new TDescLinea(TTipoLinea.TL_SET_PERCEPCION_INVASION,"SET_PERCEPCION_INVASION",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_CORTA_ALAMBRADA,"CORTA_ALAMBRADA",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_OBJETO},"",null)),
	new TDescLinea(TTipoLinea.TL_SET_MODO_HUIDA,"SET_MODO_HUIDA",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_ENGANCHA_POSTE,"ENGANCHA_POSTE",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_BAJA_DE_POSTE,"BAJA_DE_POSTE",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_SUBE_POSTE,"SUBE_POSTE",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_PONTE_EN_HABITACULO,"PONTE_EN_HABITACULO",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_OBJETO,TTipoParScript.TPS_NUMERO},"",null)),
	new TDescLinea(TTipoLinea.TL_TESTEA_SI_CAJABOTELLAS_ESTA_NARCOTIZADA,"TESTEA_SI_CAJABOTELLAS_ESTA_NARCOTIZADA",
		TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_OBJETO},"",null)),
	new TDescLinea(TTipoLinea.TL_ENTRA_EN_HABITACULO,"ENTRA_EN_HABITACULO",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_OBJETO},"",null)),
	new TDescLinea(TTipoLinea.TL_SAL_DEL_HABITACULO,"SAL_DEL_HABITACULO",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_BEBE_LOGICO,"BEBE_LOGICO",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_PON_ANIM_COSTUMBRISTA,"PON_ANIM_COSTUMBRISTA",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(9,7,new uint[]{TTipoParScript.TPS_NUMERO,TTipoParScript.TPS_CADENA,
		TTipoParScript.TPS_NUMERO,TTipoParScript.TPS_NUMERO,TTipoParScript.TPS_CADENA,TTipoParScript.TPS_NUMERO,TTipoParScript.TPS_NUMERO,
		TTipoParScript.TPS_CADENA,TTipoParScript.TPS_CADENA},"( 1 1 * 1 1 * * )",null)),
	new TDescLinea(TTipoLinea.TL_EMERGER,"EMERGER",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_PON_VARIACION_ANDAR,"PON_VARIACION_ANDAR",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_QUITA_VARIACION_ANDAR,"QUITA_VARIACION_ANDAR",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_SET_NO_CONTROLABLE,"SET_NO_CONTROLABLE",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_SET_CONTROLABLE,"SET_CONTROLABLE",TQuienEjecuta.QEJE_COMPOR,false,false,true,false,new TDescGrupoPar(0,0,null,"",null)),
	new TDescLinea(TTipoLinea.TL_ACTIVA_FLAGS_GRUPO,"ACTIVA_FLAGS_GRUPO",TQuienEjecuta.QEJE_SIGUESCRIPT,false,false,false,false,new TDescGrupoPar(1,0,new uint[]{TTipoParScript.TPS_CADENA},"",null))
	};
	// TEMPORALES PARA SUSTITUCION POR TIPOVAR

	private static TDescLinea[] ST_DescSustitutas = new TDescLinea[]{
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_ETIQUETA_SALTO,TTipoParScript.TPS_ETIQUETA_SALTO},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_CADENA,TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_NUMERO,TTipoParScript.TPS_NUMERO},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_POSICION,TTipoParScript.TPS_POSICION},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_POSPREDEF,TTipoParScript.TPS_POSPREDEF},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_OBJETO,TTipoParScript.TPS_OBJETO},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_MIEMBRO,TTipoParScript.TPS_MIEMBRO},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_ESTADO_LOGICO,TTipoParScript.TPS_ESTADO_LOGICO},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_FLAGS,TTipoParScript.TPS_FLAGS},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_BOOL,TTipoParScript.TPS_BOOL},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_REAL,TTipoParScript.TPS_REAL},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_TIPO_11,TTipoParScript.TPS_TIPO_11},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_TIPO_12,TTipoParScript.TPS_TIPO_12},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_TIPO_13,TTipoParScript.TPS_TIPO_13},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_TIPO_14,TTipoParScript.TPS_TIPO_14},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_TIPO_15,TTipoParScript.TPS_TIPO_15},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_TIPO_16,TTipoParScript.TPS_TIPO_16},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_TIPO_17,TTipoParScript.TPS_TIPO_17},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_TIPO_18,TTipoParScript.TPS_TIPO_18},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_TIPO_19,TTipoParScript.TPS_TIPO_19},"",null)),
	new TDescLinea(TTipoLinea.TL_SETVAR,"SETVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_TIPO_20,TTipoParScript.TPS_TIPO_20},"",null)),

	new TDescLinea(TTipoLinea.TL_ADDVAR,"ADDVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_CADENA,TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_ADDVAR,"ADDVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_NUMERO,TTipoParScript.TPS_NUMERO},"",null)),
	new TDescLinea(TTipoLinea.TL_ADDVAR,"ADDVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_POSICION,TTipoParScript.TPS_POSICION},"",null)),

	new TDescLinea(TTipoLinea.TL_GLOGVAR,"GLOGVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_ETIQUETA_SALTO,  TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_GLOGVAR,"GLOGVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_CADENA,		  TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_GLOGVAR,"GLOGVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_NUMERO,		  TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_GLOGVAR,"GLOGVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_POSICION,		  TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_GLOGVAR,"GLOGVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_POSPREDEF,	  TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_GLOGVAR,"GLOGVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_OBJETO,		  TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_GLOGVAR,"GLOGVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_MIEMBRO,		  TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_GLOGVAR,"GLOGVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_BOOL,			  TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_GLOGVAR,"GLOGVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_REAL,			  TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_GLOGVAR,"GLOGVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_ESTADO_LOGICO,  TTipoParScript.TPS_ESTADO_LOGICO},"",null)),
	new TDescLinea(TTipoLinea.TL_GLOGVAR,"GLOGVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_TIPO_11,		  TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_GLOGVAR,"GLOGVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_TIPO_12,		  TTipoParScript.TPS_CADENA},"",null)),
	new TDescLinea(TTipoLinea.TL_GLOGVAR,"GLOGVAR",TQuienEjecuta.QEJE_SIGUESCRIPT,false,true,false,false,new TDescGrupoPar(2,0,new uint[]{TTipoParScript.TPS_TIPO_13,		  TTipoParScript.TPS_CADENA},"",null)),

	new TDescLinea(TTipoLinea.TL_IF,"IF",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,new TDescGrupoPar(5,4,new uint[]{TTipoParScript.TPS_BOOL,
		TTipoParScript.TPS_CADENA,TTipoParScript.TPS_ETIQUETA_SALTO,TTipoParScript.TPS_CADENA,TTipoParScript.TPS_ETIQUETA_SALTO},
		"( NOGOTO _ETIQUETA_NULA_ NOELSE _ETIQUETA_NULA_ )",null)),
	new TDescLinea(TTipoLinea.TL_IF,"IF",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,new TDescGrupoPar(5,4,new uint[]{TTipoParScript.TPS_NUMERO,
		TTipoParScript.TPS_CADENA,TTipoParScript.TPS_ETIQUETA_SALTO,TTipoParScript.TPS_CADENA,TTipoParScript.TPS_ETIQUETA_SALTO},
		"( NOGOTO _ETIQUETA_NULA_ NOELSE _ETIQUETA_NULA_ )",null)),
	new TDescLinea(TTipoLinea.TL_IF,"IF",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,new TDescGrupoPar(5,4,new uint[]{TTipoParScript.TPS_POSPREDEF,TTipoParScript.TPS_CADENA,
		TTipoParScript.TPS_ETIQUETA_SALTO,TTipoParScript.TPS_CADENA,TTipoParScript.TPS_ETIQUETA_SALTO},
		"( NOGOTO _ETIQUETA_NULA_ NOELSE _ETIQUETA_NULA_ )",null)),
	new TDescLinea(TTipoLinea.TL_IF,"IF",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,new TDescGrupoPar(5,4,new uint[]{TTipoParScript.TPS_OBJETO,TTipoParScript.TPS_CADENA,
		TTipoParScript.TPS_ETIQUETA_SALTO,TTipoParScript.TPS_CADENA,TTipoParScript.TPS_ETIQUETA_SALTO},
		"( NOGOTO _ETIQUETA_NULA_ NOELSE _ETIQUETA_NULA_ )",null)),
	new TDescLinea(TTipoLinea.TL_IF,"IF",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,new TDescGrupoPar(5,4,new uint[]{TTipoParScript.TPS_MIEMBRO,
		TTipoParScript.TPS_CADENA,TTipoParScript.TPS_ETIQUETA_SALTO,TTipoParScript.TPS_CADENA,TTipoParScript.TPS_ETIQUETA_SALTO},
		"( NOGOTO _ETIQUETA_NULA_ NOELSE _ETIQUETA_NULA_ )",null)),

	new TDescLinea(TTipoLinea.TL_WHILE_DO,"WHILE_DO",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,new TDescGrupoPar(2,1,new uint[]{TTipoParScript.TPS_BOOL,
		TTipoParScript.TPS_ETIQUETA_SALTO},"( _ETIQUETA_NULA_ )",null)),
	new TDescLinea(TTipoLinea.TL_WHILE_DO,"WHILE_DO",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,new TDescGrupoPar(2,1,new uint[]{TTipoParScript.TPS_NUMERO,
		TTipoParScript.TPS_ETIQUETA_SALTO},"( _ETIQUETA_NULA_ )",null)),
	new TDescLinea(TTipoLinea.TL_WHILE_DO,"WHILE_DO",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,new TDescGrupoPar(2,1,new uint[]{TTipoParScript.TPS_POSPREDEF,
		TTipoParScript.TPS_ETIQUETA_SALTO},"( _ETIQUETA_NULA_ )",null)),
	new TDescLinea(TTipoLinea.TL_WHILE_DO,"WHILE_DO",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,new TDescGrupoPar(2,1,new uint[]{TTipoParScript.TPS_OBJETO,
		TTipoParScript.TPS_ETIQUETA_SALTO},"( _ETIQUETA_NULA_ )",null)),
	new TDescLinea(TTipoLinea.TL_WHILE_DO,"WHILE_DO",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,new TDescGrupoPar(2,1,new uint[]{TTipoParScript.TPS_MIEMBRO,
		TTipoParScript.TPS_ETIQUETA_SALTO},"( _ETIQUETA_NULA_ )",null)),
	new TDescLinea(TTipoLinea.TL_WHILE,"WHILE",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,new TDescGrupoPar(2,1,new uint[]{TTipoParScript.TPS_BOOL,
		TTipoParScript.TPS_ETIQUETA_SALTO},"( _ETIQUETA_NULA_ )",null)),
	new TDescLinea(TTipoLinea.TL_WHILE,"WHILE",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,new TDescGrupoPar(2,1,new uint[]{TTipoParScript.TPS_NUMERO,
		TTipoParScript.TPS_ETIQUETA_SALTO},"( _ETIQUETA_NULA_ )",null)),
	new TDescLinea(TTipoLinea.TL_WHILE,"WHILE",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,new TDescGrupoPar(2,1,new uint[]{TTipoParScript.TPS_POSPREDEF,
		TTipoParScript.TPS_ETIQUETA_SALTO},"( _ETIQUETA_NULA_ )",null)),
	new TDescLinea(TTipoLinea.TL_WHILE,"WHILE",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,new TDescGrupoPar(2,1,new uint[]{TTipoParScript.TPS_OBJETO,
		TTipoParScript.TPS_ETIQUETA_SALTO},"( _ETIQUETA_NULA_ )",null)),
	new TDescLinea(TTipoLinea.TL_WHILE,"WHILE",TQuienEjecuta.QEJE_SCRIPT,false,false,false,true,new TDescGrupoPar(2,1,new uint[]{TTipoParScript.TPS_MIEMBRO,
		TTipoParScript.TPS_ETIQUETA_SALTO},"( _ETIQUETA_NULA_ )",null))
	};
	}
