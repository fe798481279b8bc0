/// <summary>
/// Player rank, from the initial one to the tenth (Rangos.g_aTablaRangos lists them by medals).
/// </summary>
public enum TRangos
{
	RANGO_INICIAL = 0,
	RANGO_PRIMERO = 1,
	RANGO_SEGUNDO = 2,
	RANGO_TERCERO = 3,
	RANGO_CUARTO = 4,
	RANGO_QUINTO = 5,
	RANGO_SEXTO = 6,
	RANGO_SEPTIMO = 7,
	RANGO_OCTAVO = 8,
	RANGO_NOVENO = 9,
	RANGO_DECIMO = 10
}
