public enum TTipoReaccion
{
	/// <summary>
	/// REAC_NULA is 0, so a default-initialised value is no reaction.
	/// </summary>
	REAC_NULA,			// cuando no es necesario y no afecta mucho
	REAC_PARA,			// cuando hay que ser rapido y no hay nada mejor
	REAC_RECALCULA,		// cuando si que hay alguna posibilidad (en media distancia)
	/// <summary>
	/// Counts the reaction types (3).
	/// </summary>
	NUM_TIPOS_REAC
};
