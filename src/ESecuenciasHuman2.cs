/// <summary>
/// A human's sequences by number (Sequence's numbering: LANZA_GRANADA 490, LANZA_GRANADA_EN_TIERRA 491,
/// TIRAR_BOTE_HUMO 492 and 493). The long-coat throws are not in CInfoAnim's table: they are numbered
/// after the sequences that Sequence lists past it (SEC_DESENFUNDAR_Z_Z, 872).
/// </summary>
public enum ESecuenciasHuman2
{
	T_PUNCHING_MIRAR = 336,
	T_LANZAR_GRANADA = 490,
	T_LANZAR_GRANADA_AGA = 491,
	T_LANZAR_BOMBA_HUMO = 492,
	T_LANZAR_BOMBA_HUMO_AGA = 493,
	T_LANZAR_GRANADA_CON_GABARDINA = 873,
	T_LANZAR_GRANADA_AGA_CON_GABARDINA = 874,
}
