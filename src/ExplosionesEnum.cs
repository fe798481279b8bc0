/// <summary>
/// Grade of an explosion (TRegistroTiposExplosion.uGradoExplosion). CComporExplotable compares it
/// with the detection grade it reads: EXPLOSION_MENOR 0, EXPLOSION_MEDIANA 1, EXPLOSION_MAYOR 2.
/// </summary>
public enum ExplosionesEnum
{
	EXPLOSION_GRADO_MENOR = 0,
	EXPLOSION_GRADO_INTERMEDIO = 1,
	EXPLOSION_GRADO_MAYOR = 2
}
