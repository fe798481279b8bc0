/// <summary>
/// Represents one parameter of a script instruction: a constant, a variable, an element of a list
/// variable, a function call, a condition or a list of parameters, with ClasePar selecting which
/// fields hold it. LeerParScriptDesdeMsb builds a parameter from a parsed message by trying the
/// variable, indexed-variable, function, condition and list forms in that order and falling back to
/// a constant. At each step it checks that the parameter yields the requested data type. At run
/// time, GetDato evaluates the parameter against a variable set and SetDato writes through
/// variables and list elements. PostCargaBichos passes the post-load step down to the constant, the
/// function arguments, the condition or the list members.
/// </summary>
public class TParScript
{
    /// <summary>
    /// Equal to uint.MaxValue. It marks nVar and nIndice as not set, and a failed variable lookup
    /// is compared against it.
    /// </summary>
    public const uint INDICE_INVALIDO = 4294967295u;

    /// <summary>
    /// Decides which fields are meaningful: pDato for a constant, nVar for a variable, and nVar
    /// with pPar and bWrap for a list element. A function uses NumFuncion with pGrupoPar, a
    /// condition uses pCondicion, and a parameter list uses uCantPars with papPars.
    /// </summary>
    public TClaseParScript ClasePar;
    public CDatoScript pDato;
    public uint nVar;
    public uint nIndice;
    public TParScript pPar;
    /// <summary>
    /// Passed to the list lookup together with the index. The parser sets it to true unless the
    /// message uses the no-wrap index form.
    /// </summary>
    public bool bWrap;
    public TGrupoParScript pGrupoPar;
    public TEnumFuncionScript NumFuncion;
    public CCondicionScript pCondicion;
    public uint uCantPars;
    /// <summary>
    /// PostCargaBichos visits the first uCantPars entries of this array.
    /// </summary>
    public TParScript[] papPars;
    public bool bListaConstante;

    public TParScript()
    {
        pDato = null;
        pGrupoPar = null;
        pCondicion = null;
        pPar = null;
        ClasePar = TClaseParScript.CPS_INDEFINIDO;
        nVar = INDICE_INVALIDO;
        NumFuncion = TEnumFuncionScript.FS_INDEFINIDO;
        nIndice = INDICE_INVALIDO;
        uCantPars = 0;
        papPars = null;
		bListaConstante = false;
		bWrap = false;
    }

	public CDatoScript GetDato(CCjtoVarScript pCjtoVar = null)
    {
        // Los parámetro de entrada son opcionales por si no hacen falta, pero para variables CPS_VARIABLE y CPS_VARIABLE_INDICE son mandatorios (si pCjtoVar == null devuelve null).

	    CDatoScript cRes = null;
	    switch (ClasePar)
	    {
		    case TClaseParScript.CPS_CONSTANTE:
			    cRes = pDato;
			    break;
		    case TClaseParScript.CPS_VARIABLE:
			    if (pCjtoVar != null)
			    {
				    cRes = pCjtoVar.GetDatoVar(nVar);
			    }
			    break;
            case TClaseParScript.CPS_VARIABLE_INDICE:
                if (pCjtoVar != null)
                {
                    // The index is computed on every call by evaluating pPar, converting the
                    // result to a number and casting it to uint. For example, an index expression
                    // that evaluates to 3 reads element 3 of the list in nVar, with bWrap passed
                    // along.
                    cRes = pCjtoVar.GetDatoVarIndice(nVar, (uint) DataSimpleScript.DSConv_Numero(pPar.GetDato(pCjtoVar)).GetNumero(), bWrap) ;
                }
                break ;
		    case TClaseParScript.CPS_FUNCION:
			    // Function calls go through the world's script function manager with the argument
			    // group; pCjtoVar is passed on even when it is null.
			    cRes = Globals.g_pMundo.GetGestorGruposScript().GetGestorFuncionesScript().GetDatoFuncionScript(NumFuncion, pGrupoPar, pCjtoVar) ;
                break;
		    case TClaseParScript.CPS_CONDICION:
			    cRes = pCondicion.GetDato(pCjtoVar);
			    break;
	    }
	    return cRes;
    }

    /// <summary>
    /// Returns the first nonzero result among the parts. For a list, every member is still visited,
    /// so member results 0, 2 and 3 give 2. Variables and list elements return 0.
    /// </summary>
    public int PostCargaBichos()
    {
        int nRes = 0;

        switch (ClasePar)
        {
            case TClaseParScript.CPS_CONSTANTE:
                nRes = pDato.PostCargaBichos();
                break;
            case TClaseParScript.CPS_FUNCION:
                nRes = pGrupoPar.PostCargaBichos();
                break;
            case TClaseParScript.CPS_CONDICION:
                nRes = pCondicion.PostCargaBichos();
                break;
            case TClaseParScript.CPS_LISTA_PAR:
                for (uint uPar = 0; (uPar < uCantPars); uPar++)
                {
                    int nParVal = papPars[uPar].PostCargaBichos();

                    if (nRes == 0)
                    {
                        nRes = nParVal;
                    }
                }
                break;
        }

        return nRes;
    }

	/// <summary>
	/// Only variables and list elements can be written; other classes are ignored. For list
	/// elements the index is evaluated from pPar, as in GetDato.
	/// </summary>
	public void SetDato(CDatoScript pDato, CCjtoVarScript pCjtoVar = null)
    {
        // Los parámetro de entrada son opcionales por si no hacen falta, pero para variables CPS_VARIABLE son mandatorios.

	    switch (ClasePar)
	    {
		    case TClaseParScript.CPS_VARIABLE:
			    if (pCjtoVar != null)
			    {
				    pCjtoVar.SetDatoAVar(nVar, pDato);
			    }
			    break;
            case TClaseParScript.CPS_VARIABLE_INDICE:
			    if (pCjtoVar != null)
			    {
				    pCjtoVar.SetDatoAElementoLista(nVar, pDato, (uint) DataSimpleScript.DSConv_Numero(pPar.GetDato(pCjtoVar)).GetNumero());
			    }
			    break;
	    }
    }

    public uint GetNVar()
    {
        return nVar;
    }

    /// <summary>
    /// Returns 0 on success, with ppParScript set to the new parameter; on failure it returns
    /// nonzero and leaves ppParScript as it was. TDS_OBTENER_TIPO asks for the type to be derived
    /// from the message first, and a type that stays TDS_INDEFINIDO fails with 1. With a null pMsb
    /// and a known type, the result is 0 and ppParScript becomes null.
    /// </summary>
    public static int LeerParScriptDesdeMsb(CMsb pMsb, ref TParScript ppParScript, TTipoDatoScript Tipo, CCjtoVarScript pCjtoVar,
                                            string pszScript, string pszGrupo, uint nLinea, TValSimbolBool pValSimbolBool = null)
    {
        // Retorna nRes.
        // Si retorna 0, ppParScript es el TParScript creado.

        TParScript pParScript = null;
        int nRes = 0;

        if (Tipo == TTipoDatoScript.TDS_OBTENER_TIPO)
        {
            Tipo = Scripts_IncludeInterno.ObtenerTipoDatoScriptDeUnMsb(pMsb, pCjtoVar);
        }

        if (Tipo == TTipoDatoScript.TDS_INDEFINIDO)
        {
            nRes = 1;
        }

        if ((pMsb != null) && (nRes == 0))
        {
            pParScript = new TParScript();
            pParScript.ClasePar = TClaseParScript.CPS_INDEFINIDO;

            // Each helper leaves ClasePar as CPS_INDEFINIDO when the message is not of its form,
            // so the next helper is tried. Once a helper recognises the form it sets ClasePar, and
            // any failure sets nRes, which stops the chain.
            if ((nRes == 0) && (pParScript.ClasePar == TClaseParScript.CPS_INDEFINIDO) )
            {
                nRes = LeerParScriptDesdeMsb_SiEsUnaVariable(pMsb, ref pParScript, Tipo, pCjtoVar, pszScript, pszGrupo, nLinea);
            }

            if ((nRes == 0) && (pParScript.ClasePar == TClaseParScript.CPS_INDEFINIDO) )
            {
                nRes = LeerParScriptDesdeMsb_SiEsUnaVariableIndice(pMsb, ref pParScript, Tipo, pCjtoVar, pszScript, pszGrupo, nLinea);
            }

            if ((nRes == 0) && (pParScript.ClasePar == TClaseParScript.CPS_INDEFINIDO) )
            {
                nRes = LeerParScriptDesdeMsb_SiEsUnaFuncion(pMsb, ref pParScript, Tipo, pCjtoVar, pszScript, pszGrupo, nLinea);
            }

            if ((nRes == 0) && (pParScript.ClasePar == TClaseParScript.CPS_INDEFINIDO) )
            {
                nRes = LeerParScriptDesdeMsb_SiEsUnaCondicion(pMsb, ref pParScript, Tipo, pCjtoVar, pszScript, pszGrupo, nLinea);
            }

            if ((nRes == 0) && (pParScript.ClasePar == TClaseParScript.CPS_INDEFINIDO) )
            {
                nRes = LeerParScriptDesdeMsb_SiEsUnaListaDeParametros(pMsb, ref pParScript, Tipo, pCjtoVar, pszScript, pszGrupo, nLinea);
            }

            // Anything no helper recognised is read as a constant of the requested type;
            // pValSimbolBool is passed on only here.
            if ((pParScript.ClasePar == TClaseParScript.CPS_INDEFINIDO) && (nRes == 0))
            {
                // Se trata de una constante.

                pParScript.ClasePar = TClaseParScript.CPS_CONSTANTE;
				nRes = CDatoScript.LeerDatoScriptDesdeMsb(pMsb, ref pParScript.pDato, Tipo, pszScript, pszGrupo, nLinea, pValSimbolBool);
            }
        }

        if (nRes == 0)
        {
            ppParScript = pParScript;
        }

        return nRes;
    }

    //
    // Funciones auxiliares del método anterior.
    //
    private static int LeerParScriptDesdeMsb_SiEsUnaVariable(CMsb pMsb, ref TParScript ppParScript, TTipoDatoScript Tipo, CCjtoVarScript pCjtoVar,
                                                             string pszScript, string pszGrupo, uint nLinea)
    {
        int nRes = 0 ;

        // Fails with 1 when the name is not a declared variable or its declared type differs from
        // Tipo. pParScript is the same object as ppParScript, so ClasePar is already set when a
        // check fails.
        if (TVarScript.EsUnaVariableAtomica(pMsb))
        {
            string pszNVar = "";

            nRes = TVarScript.ExtraeNombreVariable(pMsb, ref pszNVar);

            TParScript pParScript = ppParScript;
            pParScript.ClasePar = TClaseParScript.CPS_VARIABLE;
            pParScript.nVar = pCjtoVar.FindVar(pszNVar);

            if ((nRes == 0) && (pParScript.nVar == INDICE_INVALIDO))
            {
                nRes = 1;
            }
            if ((nRes == 0) && (Tipo != pCjtoVar.GetTipoVar(pParScript.nVar)))
            {
                nRes = 1;
            }

            if (nRes == 0)
            {
                ppParScript = pParScript;
            }
        }

        return nRes;
    }

    private static int LeerParScriptDesdeMsb_SiEsUnaVariableIndice(CMsb pMsb, ref TParScript ppParScript, TTipoDatoScript Tipo, CCjtoVarScript pCjtoVar,
                                                                   string pszScript, string pszGrupo, uint nLinea)
    {
        int nRes = 0 ;

        if (TVarScript.EsUnaVariableIndice(pMsb))
        {
            string pszNVar = "";
            uint uIndice = 0;
            nRes = TVarScript.ExtraeNombreVariable(pMsb, ref pszNVar);
            TParScript pParScript = ppParScript;
            pParScript.ClasePar = TClaseParScript.CPS_VARIABLE_INDICE;

            // Se trata de una referencia a un índice de una lista.

            uIndice = (uint)pMsb.GetByIndex(1).GetInt();
            pParScript.nIndice = uIndice;
            pParScript.nVar = pCjtoVar.FindVar(pszNVar);
            pParScript.bWrap = ! TVarScript.EsUnaVariableIndiceNoWrap(pMsb) ;

            if ((nRes == 0) && (pParScript.nVar == INDICE_INVALIDO))
            {
                nRes = 1;
            }
            // The variable must be a list whose element type, as given by
            // CDatoListaScript.GetTipoSimple, equals Tipo.
            if ((nRes == 0) && (Tipo != CDatoListaScript.GetTipoSimple(pCjtoVar.GetTipoVar(pParScript.nVar))) )
            {
                nRes = 1;
            }

            if (nRes == 0)
            {
                // The parse is recursive: the index expression may itself be a variable, function,
                // condition or constant, but it must yield a number.
                nRes = LeerParScriptDesdeMsb(pMsb.GetByIndex(2), ref pParScript.pPar, TTipoDatoScript.TDS_NUMERO, pCjtoVar,
                                                                pszScript, pszGrupo, nLinea);
            }

            if (nRes == 0)
            {
                ppParScript = pParScript;
            }
        }

        return nRes;
    }

    private static int LeerParScriptDesdeMsb_SiEsUnaFuncion(CMsb pMsb, ref TParScript ppParScript, TTipoDatoScript Tipo, CCjtoVarScript pCjtoVar,
                                                            string pszScript, string pszGrupo, uint nLinea)
    {
        int nRes = 0 ;

        if (CGestorFuncionesScript.EsUnaFuncion(pMsb))
        {
            string pszNFuncion = "";
            CGestorFuncionesScript.ExtraeNombreFuncion(pMsb, ref pszNFuncion);
            TParScript pParScript = ppParScript;
            TEnumFuncionScript NumFuncion = TEnumFuncionScript.FS_INDEFINIDO;

            pParScript.ClasePar = TClaseParScript.CPS_FUNCION;

            // The function name must be known and its return type must equal Tipo; otherwise the
            // result is 1.
            NumFuncion = Globals.g_pMundo.GetGestorGruposScript().GetGestorFuncionesScript().GetNumFuncionBySz(pszNFuncion);
            pParScript.NumFuncion = NumFuncion;
            if (NumFuncion == TEnumFuncionScript.FS_INDEFINIDO)
            {
                nRes = 1;
            }
            if ((nRes == 0) && (Tipo != Globals.g_pMundo.GetGestorGruposScript().GetGestorFuncionesScript().GetTipoDevuelto(NumFuncion)))
            {
                nRes = 1;
            }

            if (nRes == 0)
            {
                if ((Globals.g_pMundo.GetGestorGruposScript().GetGestorFuncionesScript().GetDescGrupoPar(NumFuncion).uCantParametros > 0) &&
                    (pMsb.GetNumIndexed() < 2) && (pMsb.GetByIndex(1).GetNumIndexed() > 0))
                {
                    nRes = 1;
                }
                if (nRes == 0)
                {
                    // The arguments are read from every indexed child of element 1 and matched
                    // against the function's parameter descriptor into pGrupoPar.
                    nRes = TGrupoParScript.LeerGrupoParDesdeMsb(pMsb.GetByIndex(1), 0, (uint)pMsb.GetByIndex(1).GetNumIndexed(), ref pParScript.pGrupoPar,
                                                                Globals.g_pMundo.GetGestorGruposScript().GetGestorFuncionesScript().GetDescGrupoPar(NumFuncion),
                                                                pCjtoVar, pszScript, pszGrupo, nLinea);
                }
            }

            if (nRes == 0)
            {
                ppParScript = pParScript;
            }
        }

        return nRes;
    }

    private static int LeerParScriptDesdeMsb_SiEsUnaCondicion(CMsb pMsb, ref TParScript ppParScript, TTipoDatoScript Tipo, CCjtoVarScript pCjtoVar,
                                                                        string pszScript, string pszGrupo, uint nLinea)
    {
        int nRes = 0 ;

        if (CCondicionScript.EsUnaCondicion(pMsb))
        {
            TParScript pParScript = ppParScript;

            pParScript.ClasePar = TClaseParScript.CPS_CONDICION;

            // The condition must be able to yield Tipo before it is built; Init then reads it from
            // the whole message.
            if (!CCondicionScript.PuedeDevolverTipo(Tipo))
            {
                nRes = 1;
            }

            if (nRes == 0)
            {
                pParScript.pCondicion = new CCondicionScript();
                nRes = pParScript.pCondicion.Init(Tipo, pMsb, pCjtoVar, pszScript, pszGrupo, nLinea);
            }

            if (nRes == 0)
            {
                ppParScript = pParScript;
            }
        }
        return nRes;
    }

    private static int LeerParScriptDesdeMsb_SiEsUnaListaDeParametros(CMsb pMsb, ref TParScript ppParScript, TTipoDatoScript Tipo, CCjtoVarScript pCjtoVar,
                                                                      string pszScript, string pszGrupo, uint nLinea)
    {
        return 0;
    }
}
