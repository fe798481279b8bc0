/// <summary>
/// Shot kinds run from TW_ARPON=0 up to 16, and TW_NUM_TIPOS_ARMA is 17, the count of every member
/// before it, so it fits as a table size.
/// </summary>
public enum TTipoArmaShoot
{
	TW_ARPON=0,
	TW_PISTOLA,
	TW_METRALLETA,
	TW_BAZOOKA,
	TW_RIFLE_MIRILLA,
	TW_RIFLE_CORTO,
	TW_GRANADA,
	TW_TABACO,
	TW_CANION_TANQUE,
	TW_CANION_ESTATICO,
	TW_CANION_ESTATICO_LIGERO,
	TW_CANION_ESTATICO_ANTIAEREO,
	TW_AMETRALLADORA_ESTATICA,
	TW_AMETRALLADORA_PATRULLERA,
	TW_AMETRALLADORA_ESTATICA_ANTIAEREO,
	TW_LANZA_CUCHILLO,
	TW_LANZA_OBJETO,
	TW_NUM_TIPOS_ARMA
}
