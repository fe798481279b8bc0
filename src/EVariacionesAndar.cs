/// <summary>
/// Walking variations of a human: each value is its row of ClassVariacionesAndar's tables, in their
/// order; NUM_VARIACIONES_ANDAR counts them.
/// </summary>
public enum EVariacionesAndar : uint
{
	VARIACION_ANDAR_NORMAL,
	VARIACION_ANDAR_LINTERNA,
	VARIACION_ANDAR_DETECTOR,
	VARIACION_ANDAR_AMENAZANTE,
	VARIACION_ANDAR_CON_CAJA_PUERTO,
	VARIACION_ANDAR_MARCIAL,
	VARIACION_ANDAR_PRESO,
	NUM_VARIACIONES_ANDAR
}
