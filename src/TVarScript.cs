////////////////////////////////////////////////////////////////////////////////////////////////////
//
// VARSCRIPT
//
////////////////////////////////////////////////////////////////////////////////////////////////////
public class TVarScript : ISavRWSerialise
{
    // this is ONLY a semantic idicator of variable in script context
    private const char CAR_INDICADOR_VARIABLE_SCRIPT = '$';                        // Indica para parser que el identificador anterior es una variable de script
    private const string LIT_ABRE_CORCHETE_VAR_INDICE = "{";
    private const string LIT_CIERRA_CORCHETE_VAR_INDICE = "}";
    /// <summary>
    /// EsUnaVariableIndice accepts these doubled braces as an alternative to the single ones, and
    /// they are the only braces EsUnaVariableIndiceNoWrap accepts.
    /// </summary>
    private const string LIT_ABRE_CORCHETE_VAR_INDICE_NO_WRAP = "{{";
    private const string LIT_CIERRA_CORCHETE_VAR_INDICE_NO_WRAP = "}}";

    public string sNombre;
    public CDatoScript pDato;

    public TVarScript()
    {
	    sNombre = "";
	    pDato = null;
    }

    /// <summary>
    /// The name is handled before the data, so reading must follow the same order as writing. On
    /// read, any previous data object gets End before savSerialiseInstance replaces it.
    /// </summary>
    public int miSav(ISavRW _pRW)
    {
	    sNombre = _pRW.savStandardSerialise(sNombre);
	    // Si estamos leyendo y hay un pDato previo, debemos darlo de baja
	    if (_pRW.IsReading())
	    {
		    if (pDato != null) { pDato.End(); }
	    }

	    _pRW.savSerialiseInstance(ref pDato);

	    return 0;
    }


    /// <summary>
    /// Forwards to the data object, so pDato must already be set, as it is after a load.
    /// </summary>
    public int PostCargaBichos() { return pDato.PostCargaBichos(); }
    
    public int Serialise(ISavRW _pRW) { miSav(_pRW); return 0; }



    public static bool EsUnaVariableAtomica(CMsb pMsb)
    {
	    bool bResultado = false;
        if (pMsb != null)
        {
	        int uNumIndexed = pMsb.GetNumIndexed();
	        string pszNomNoVar = pMsb.GetStr();

	        // Atomic means a node with no indexed children whose text starts with '$': "$x" gives
	        // true, and any node with children gives false.
	        if (uNumIndexed == 0 && (pszNomNoVar[0]==CAR_INDICADOR_VARIABLE_SCRIPT))
	        {
		        bResultado = true;
	        }
        }
	    return bResultado;
    }


    public static bool EsUnaVariableIndice(CMsb pMsb)
    {
	    bool bResultado = false;

        // Expects exactly four children (name, opening brace, index, closing brace); the index
        // child is not inspected. The result starts true and any failed check turns it false.
        if (pMsb != null && pMsb.GetNumIndexed() == 4)
        {
	        CMsb pNombre = pMsb.GetByIndex(0);
	        CMsb pAbreCorchete = pMsb.GetByIndex(1);
	        CMsb pCierraCorchete = pMsb.GetByIndex(3);

	        bResultado = true;
	        string pszSimboloIndice = pNombre.GetStr();

	        // An empty name leaves the result true; only a first character other than '$' rejects
	        // it.
	        if (pszSimboloIndice.Length>0 && (pszSimboloIndice[0]!=CAR_INDICADOR_VARIABLE_SCRIPT))
	        {
		        bResultado = false;
	        }
	        string pszTextoAbreCorchete = pAbreCorchete.GetStr();
	        // Both braces are compared ignoring case, and each may be single or doubled on its
	        // own, so "{" paired with "}}" passes.
	        if (!Base.EqualStringNoCase(pszTextoAbreCorchete, LIT_ABRE_CORCHETE_VAR_INDICE) && !Base.EqualStringNoCase(pszTextoAbreCorchete, LIT_ABRE_CORCHETE_VAR_INDICE_NO_WRAP))
	        {
		        bResultado = false;
	        }
	        string pszTextoCierraCorchete = pCierraCorchete.GetStr();
	        if (!Base.EqualStringNoCase(pszTextoCierraCorchete, LIT_CIERRA_CORCHETE_VAR_INDICE) && !Base.EqualStringNoCase(pszTextoCierraCorchete, LIT_CIERRA_CORCHETE_VAR_INDICE_NO_WRAP))
	        {
		        bResultado = false;
	        }
        }
	    return bResultado;
    }

    public static bool EsUnaVariableIndiceNoWrap(CMsb pMsb)
    {
	    bool bResultado = false;

        if (pMsb != null && pMsb.GetNumIndexed() == 4)
        {
	        CMsb pNombre = pMsb.GetByIndex(0);
	        CMsb pAbreCorchete = pMsb.GetByIndex(1);
	        CMsb pCierraCorchete = pMsb.GetByIndex(3);

	        bResultado = true;
	        string pszSimboloIndice = pNombre.GetStr();

	        // Same shape test, but only doubled braces pass, so every node accepted here is also
	        // accepted by EsUnaVariableIndice.
	        if ((pszSimboloIndice[0]!=CAR_INDICADOR_VARIABLE_SCRIPT))
	        {
		        bResultado = false;
	        }
	        string pszTextoAbreCorchete = pAbreCorchete.GetStr();
	        if (!Base.EqualStringNoCase(pszTextoAbreCorchete, LIT_ABRE_CORCHETE_VAR_INDICE_NO_WRAP))
	        {
		        bResultado = false;
	        }
	        string pszTextoCierraCorchete = pCierraCorchete.GetStr();
	        if (!Base.EqualStringNoCase(pszTextoCierraCorchete, LIT_CIERRA_CORCHETE_VAR_INDICE_NO_WRAP))
	        {
		        bResultado = false;
	        }
        }
	    return bResultado;
    }


    // NOTA IMPORTANTE FINDING : En caso de duda definitoria, pMsb=="$Family.Parent{x}" y el valor de retorno
    //	sería simplemente "Family.Parent". DEBE SER PURE!
    public static int ExtraeNombreVariable(CMsb pMsb, ref string pszNombre)
    {
	    int nRes = 0;
        if (pMsb != null)
        {
	        CMsb pVarNom = null;
            // A node with no children is itself the name, and a four-child index node takes the
            // name from child 0. Any other count returns 1 and leaves pszNombre unchanged, and a
            // null pMsb returns 0 with pszNombre unchanged.
            if (pMsb.GetNumIndexed() == 0)
            {
		        pVarNom = pMsb;
	        }
	        else if (pMsb.GetNumIndexed() == 4)
	        {
		        pVarNom = pMsb.GetByIndex(0);
	        }
            if (pVarNom == null)
            {
		        nRes = 1;
            }
            else
            {
                string pszNombreVar = pVarNom.GetStr();
                // The first character is stripped even when it is not '$', so callers must check
                // the result: "$count" gives "count" with 0, while "abc" gives "bc" with 1.
                if (pszNombreVar[0] != CAR_INDICADOR_VARIABLE_SCRIPT)
                {
			        nRes = 1;
		        }
		        pszNombre = pszNombreVar.Substring(1);
            }
        }

	    return nRes;
    }

};
