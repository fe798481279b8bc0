/// <summary>
/// Bits of the animations a pedestrian's model has (CMotorPeaton's m_FlagsAnims).
/// </summary>
public enum TFlagsAnims
{
	FANIM_ES_TREPABALCON = 16,
}
