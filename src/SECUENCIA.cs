/// <summary>
/// Sequence numbers of a detained pedestrian.
/// </summary>
public static class SECUENCIA
{
	public const uint MOVIMIENTO_PEATON_DETENIDO_ENTRANDO_EN_CARCEL = 764u;
	public const uint MOVIMIENTO_PEATON_LIBERANDOSE_POR_DISPARO = 766u;
}
