/// <summary>
/// Script operator; Operadores.ST_aTablaDescOperadores is indexed by its value, in this order.
/// OPR_INDEFINIDO marks an unknown literal.
/// </summary>
public enum TOperadorRel
{
	OPR_AND = 0,
	OPR_OR = 1,
	OPR_NOT = 2,
	OPR_TRUE = 3,
	OPR_IGUAL = 4,
	OPR_MENOR = 5,
	OPR_MAYOR = 6,
	OPR_DISTINTO = 7,
	OPR_MAYOR_IGUAL = 8,
	OPR_MENOR_IGUAL = 9,
	OPR_INDEFINIDO = 10
}
