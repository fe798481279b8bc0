//-------------------------------------------------------
public enum TTipoMovilidad
{
	/// <summary>
	/// Values run from 0 to 12 in order; TMOV_ALIADO is 0 and so the default.
	/// </summary>
	TMOV_ALIADO,
	TMOV_ALIADO_BUCEANDO,
	TMOV_ALIADO_NADANDO,
	TMOV_ALIADO_AGACHADO,
	TMOV_ALIADO_ANFIBIO,
	TMOV_CADAVER,
	TMOV_RATA,
	TMOV_ALEMAN,
	TMOV_ALEMAN_BUCEANDO,
	TMOV_ALEMAN_NADANDO,
	TMOV_ALEMAN_ANFIBIO,
	TMOV_TIBURON,
	TMOV_ALIADO_SIGUIENTE_OBJETIVO,
	/// <summary>
	/// Equals 13, the count of the members before it, so it fits as a table size.
	/// </summary>
	TMOV_NUMERO_DE_MOVILIDADES
};

//-------------------------------------------------------
