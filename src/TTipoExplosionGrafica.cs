/// <summary>
/// Graphic explosion kinds run from 0 to 9, and NUM_TIPOSEXPLOSIONGRAFICA is 10; the numbers differ
/// from TTipoExplosion, where EXPLO_BOMBA is 3 but EXPLO_GRA_BOMBA is 2.
/// </summary>
public enum TTipoExplosionGrafica
{
	EXPLO_GRA_SIMPLE,
	EXPLO_GRA_MINA_ANTIPERSONAL,
	EXPLO_GRA_BOMBA,
	EXPLO_GRA_GRANADA,
	EXPLO_GRA_BAZOOKA,
	EXPLO_GRA_CANION_ESTATICO,
	EXPLO_GRA_CANION_TANQUE,
	EXPLO_GRA_EXPLOSION_TANQUE,
	EXPLO_GRA_EXPLOSION_VENTANA,
	EXPLO_GRA_MOLOTOV,
	NUM_TIPOSEXPLOSIONGRAFICA
};
