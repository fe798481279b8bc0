/// <summary>
/// The advanced motor: TFlagsBaseAnimacion, bits of a pedestrian's animations (CMotorPeaton's m_FlagsAnims).
/// </summary>
public class CMotorAvanzada
{
	public enum TFlagsBaseAnimacion
	{
		TFBA_SUBIENDO = 16,
	}
}
