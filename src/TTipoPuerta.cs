/// <summary>
/// A door's kind (TInfoPuerta.iTipoPuerta), from its TIPO_PUERTA key; CComporPuertaSector reads
/// the same keys to these numbers.
/// </summary>
public enum TTipoPuerta
{
	TIPOPTA_PUERTA = 0,
	TIPOPTA_TRAMPILLA_SUBMARINA = 1,
	TIPOPTA_PASO_ENTRE_INTERIORES = 2,
	TIPOPTA_AGUJERO = 3,
	TIPOPTA_AVION = 4,
	TIPOPTA_PUERTA_SUBMARINA_AGACHADO = 5,
	TIPOPTA_PUERTA_ACUATICA = 6,
	TIPOPTA_PUERTA_ESCALA = 7
}
