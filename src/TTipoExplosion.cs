/// <summary>
/// Explosion kinds run from 0 to 7, and NUM_TIPOSEXPLOSION equals 8.
/// </summary>
public enum TTipoExplosion
{
	EXPLO_MINA_ANTIPERSONAL,
	EXPLO_MINA_ANTICARRO,
	EXPLO_MINA_SUBMARINA,
	EXPLO_BOMBA,
	EXPLO_GRANADA,
	EXPLO_CANION,
	EXPLO_TANQUE,
	EXPLO_BAZOOKA,
	NUM_TIPOSEXPLOSION
};
