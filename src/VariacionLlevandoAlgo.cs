/// <summary>
/// What a character carries; indexes TVariacionLlevandoAlgo's table row by row (row 3 has no name
/// among the callers). Saved as a byte.
/// </summary>
public enum VariacionLlevandoAlgo : byte
{
	LLEVANDO_ALGO_CON_CADAVER = 0,
	LLEVANDO_ALGO_ARRASTRANDO_CADAVER = 1,
	LLEVANDO_ALGO_CON_CAJA = 2,
	LLEVANDO_ALGO_CON_BIDON = 4,
	LLEVANDO_CADAVER_BUCEANDO = 5
}
