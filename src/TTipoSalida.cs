public enum TTipoSalida {
	// PARA EL SENSOR VISUAL:
	TS_AGACHADO,
	TS_DEPIE,
	TS_NADANDO,
	TS_BUCEANDO,
	/// <summary>
	/// A corpse that is seen while not on the ground counts as MURIENDO.
	/// </summary>
	TS_MURIENDO,			// Si un cadaver es visto y no esta en el suelo, esto es MURIENDO.

	/// <summary>
	/// Counts the output types (5); keep it last.
	/// </summary>
	TS_NUM_TIPOS_SALIDA
};
