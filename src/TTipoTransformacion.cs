public enum TTipoTransformacion
{
	TT_NORMAL,					// normal
	TT_SIN_MANIOBRABLES,		// cuando vgs no se sabe definir nada en lista de posiciones
	TT_CON_MANIOBRABLES_DE_UN_LAZO,// para las misiones en que si que se sabe lo que son los que aparecen
	/// <summary>
	/// Counts the transformation types (3).
	/// </summary>
	TT_NUM_TIPOS_TRANSFORMACION
};
