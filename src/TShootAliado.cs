/// <summary>
/// Which ally's column of ShootTableWrapper.s_aTablaAlcancesDisparo a shot reads its range from
/// (9 rows per weapon, in the order AlcancesAliados lists them).
/// </summary>
public enum TShootAliado
{
	TA_COMANDO = 0,
	TA_FRANCOTIRADOR = 1,
	TA_CONDUCTOR = 2,
	TA_ARTIFICIERO = 3,
	TA_ESPIA = 4,
	TA_LANCHERO = 5,
	TA_NATACHA = 6,
	TA_RATERO = 7,
	TA_CHUSMA = 8
}
