//-------------------------------------------------------
public enum TTipoTrazaBicho
{
	/// <summary>
	/// Zero and therefore the default value.
	/// </summary>
	TRAZA_TT_NODEFINIDO,
	TRAZA_TT_MUERTO,
	TRAZA_TT_VEHICULO,
	TRAZA_TT_ALEMAN,
	TRAZA_TT_ALIADO,
	TRAZA_TT_ALIADOCHUSMA,
	/// <summary>
	/// Equals 6, a count that includes TRAZA_TT_NODEFINIDO.
	/// </summary>
	TRAZA_NUM_TIPOTRAZASBICHO
};

//-------------------------------------------------------
