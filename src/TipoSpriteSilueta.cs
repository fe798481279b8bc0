/// <summary>
/// Kind of outline sprite (CVisualGraficoSpriteSilueta): uniform or gradient fill; SILUETA_AMIGO
/// gets the friendly outline colour, any other the enemy one.
/// </summary>
public enum TipoSpriteSilueta
{
	SPRITESILUETA_UNIFORME = 0,
	SPRITESILUETA_GRADIENTE = 1,
	SILUETA_AMIGO = 2
}
