/// <summary>
/// A pedestrian motor's flags.
/// </summary>
public enum TMotorPeatonFlags
{
	MP_ANIMADO_WALK = 32,
}
