/// <summary>
/// Describes the relational and logical operators that scripts can use, each with its enum value,
/// operand count and literal text, and maps message text to them. Lookup by text scans the table
/// entry by entry. Lookup by enum value indexes the table directly, so the table must first be put
/// in enum order by AsegurarTablaDescOperadoresEsteOrdenada, which does this once and records it in
/// a static flag. LeerOperadorDesdeMsb uses both lookups to check that an operator read from a
/// script has the operand count its caller expects.
/// </summary>
public class TDescOperadorRel
{
    public TOperadorRel NumOperador;
    public uint uCantParametros;
    public string pszLitMsb;
}


public class Operadores
{
    /// <summary>
    /// Entries are listed in source order; AsegurarTablaDescOperadoresEsteOrdenada rearranges them
    /// in place so that each one sits at the index equal to its NumOperador.
    /// </summary>
    private static TDescOperadorRel[] ST_aTablaDescOperadores = {
        new TDescOperadorRel { NumOperador =	TOperadorRel.OPR_AND			, uCantParametros =	2,	pszLitMsb =	"&&"	},
        new TDescOperadorRel { NumOperador =	TOperadorRel.OPR_OR				, uCantParametros =	2,	pszLitMsb =	"||"	},
        new TDescOperadorRel { NumOperador =	TOperadorRel.OPR_NOT			, uCantParametros =	1,	pszLitMsb =	"!"		},
        new TDescOperadorRel { NumOperador =	TOperadorRel.OPR_TRUE			, uCantParametros =	1,	pszLitMsb =	"?"		},
        new TDescOperadorRel { NumOperador =	TOperadorRel.OPR_IGUAL			, uCantParametros =	2,	pszLitMsb =	"=="	},
        new TDescOperadorRel { NumOperador =	TOperadorRel.OPR_MENOR			, uCantParametros =	2,	pszLitMsb =	"<"		},
        new TDescOperadorRel { NumOperador =	TOperadorRel.OPR_MAYOR			, uCantParametros =	2,	pszLitMsb =	">"		},
        new TDescOperadorRel { NumOperador =	TOperadorRel.OPR_DISTINTO		, uCantParametros =	2,	pszLitMsb =	"!="	},
        new TDescOperadorRel { NumOperador =	TOperadorRel.OPR_MAYOR_IGUAL	, uCantParametros =	2,	pszLitMsb =	">="	},
        new TDescOperadorRel { NumOperador =	TOperadorRel.OPR_MENOR_IGUAL	, uCantParametros =	2,	pszLitMsb =	"<="	}
    } ;

    /// <summary>
    /// Set once the table has been rearranged, so later calls skip the pass.
    /// </summary>
    private static bool ST_bTablaDescOperadoresOrdenada = false ;

    public static void	AsegurarTablaDescOperadoresEsteOrdenada( )
    {
        if ( !ST_bTablaDescOperadoresOrdenada )
        {
            for (int i0 = 0 ; i0 < ST_aTablaDescOperadores.Length ; i0++ )
            {
                // Each position that does not already hold the entry for its own enum value is
                // filled by searching the later entries and swapping that entry in. The displaced
                // entry moves further along and is placed when its own position is reached. If no
                // entry has value i0, the position stays as it is.
                if ((int) ST_aTablaDescOperadores[i0].NumOperador != i0)
                {
                    //No esta ordenada
                    bool bEncuentro = false;
                    for ( int i1 = (i0 + 1); (i1 < ST_aTablaDescOperadores.Length) && (!bEncuentro); i1++)
                    {
                        if ((int) ST_aTablaDescOperadores[i1].NumOperador == i0)
                        {
                            // Se encuentra
                            TDescOperadorRel aTmp = ST_aTablaDescOperadores[i0];
                            ST_aTablaDescOperadores[i0] = ST_aTablaDescOperadores[i1];
                            ST_aTablaDescOperadores[i1] = aTmp;
                            bEncuentro = true;
                        }
                    }
                }
            }
            ST_bTablaDescOperadoresOrdenada = true;
        }
    }

    /// <summary>
    /// Returns 0 when the message holds a known operator literal whose operand count equals
    /// uCantParametros, and 1 otherwise. pOper is set even when the counts differ. For example,
    /// reading "!" with uCantParametros 2 finds OPR_NOT with count 1 and returns 1.
    /// </summary>
    public static int LeerOperadorDesdeMsb(CMsb pMsb, ref TOperadorRel pOper, uint uCantParametros, string pszScript, string pszGrupo, uint nLinea)
    {
        int nRes = 1;

        if ((pMsb != null) )
        {
            string pszOperador = pMsb.GetStr();

            pOper = GetOperadorBySz(pszOperador);
            if (pOper != TOperadorRel.OPR_INDEFINIDO)
            {
                nRes = 0;

                // Indexes the table by enum value, which finds the right entry only after
                // AsegurarTablaDescOperadoresEsteOrdenada has run.
                if (uCantParametros != ST_aTablaDescOperadores[(int)pOper].uCantParametros)
                {
                    nRes = 1;
                }
            }
        }

        return nRes;
    }

    public static TOperadorRel GetOperadorBySz(string psz, bool bAvisarDeError = true)
    {
        TOperadorRel Oper = TOperadorRel.OPR_INDEFINIDO;

        // Stops at the first entry whose literal matches; when none does, OPR_INDEFINIDO is
        // returned.
        for (uint u0 = 0 ; (u0 < (uint) ST_aTablaDescOperadores.Length) && (Oper == TOperadorRel.OPR_INDEFINIDO); u0++)
        {
            if (Base.EqualStringNoCase(ST_aTablaDescOperadores[u0].pszLitMsb, psz))
            {
                Oper = ST_aTablaDescOperadores[u0].NumOperador;
            }
        }

        return (Oper);
    }

    public static bool EsUnOperador(CMsb pMsb)
    {
        bool bRes = false ;

        // Only a message with no indexed children can be an operator.
        if ((pMsb != null) && (pMsb.GetNumIndexed() == 0))
        {
            if (GetOperadorBySz(pMsb.GetStr(), false) != TOperadorRel.OPR_INDEFINIDO)
            {
                bRes = true;
            }
        }
        return (bRes);
    }
}
