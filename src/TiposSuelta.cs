/// <summary>
/// Where a dropped object may land (SoltadorObjetos picks the sector rule from it).
/// </summary>
public enum TiposSuelta
{
	SUELTA_SOLO_EN_ACUATICO = 0,
	SUELTA_SOLO_EN_SECO = 1,
	SUELTA_PREFERENTEMENTE_EN_ACUATICO = 2,
	SUELTA_PREFERENTEMENTE_EN_ORILLA_CERCANA = 3,
	SUELTA_EN_CAMINABLE = 4,
	SUELTA_PREFERENTEMENTE_EN_SECO = 5
}
