/// <summary>
/// Turn speed of a motor order: CMotorPeaton turns 15 degrees a step for TIPO_GIRO_RAPIDO, the usual
/// one, and 4 for TIPO_GIRO_LENTO.
/// </summary>
public enum TipoGiro
{
	TIPO_GIRO_RAPIDO = 0,
	TIPO_GIRO_LENTO = 1
}
