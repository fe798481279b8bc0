/// <summary>
/// A pedestrian's activity in or at a vehicle (CMotorPeaton.m_uTipoActividad) under the names
/// CMotorPeaton uses: CMotorPeaton.TipoActividad's ACTIVIDAD_HABITACULO and
/// ACTIVIDAD_EXTERIOR_HABITACULO.
/// </summary>
public static class TPeato_MMT
{
	public const uint MMT_EN_HABITACULO = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_HABITACULO;
	public const uint MMT_EN_EXTERIOR_HABITACULO = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_EXTERIOR_HABITACULO;
}
