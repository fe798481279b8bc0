//-------------------------------------------------------
public enum TSubTipoTrazaBicho
{
	/// <summary>
	/// Zero and the default, which makes TRAZA_TT_SUBTIPO_0 equal to 1 and each suffix one below
	/// its value.
	/// </summary>
	TRAZA_TT_SUBTIPO_NODEFINIDO,
	TRAZA_TT_SUBTIPO_0,
	TRAZA_TT_SUBTIPO_1,
	TRAZA_TT_SUBTIPO_2,
	TRAZA_TT_SUBTIPO_3,
	TRAZA_TT_SUBTIPO_4,
	TRAZA_TT_SUBTIPO_5,
	/// <summary>
	/// Equals 7, a count that includes TRAZA_TT_SUBTIPO_NODEFINIDO.
	/// </summary>
	TRAZA_NUM_SUBTIPOTRAZASBICHO
};

//-------------------------------------------------------
