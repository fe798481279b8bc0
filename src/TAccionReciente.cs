/// <summary>
/// Bits of a pedestrian's recent actions (m_ucAccionesRecientes).
/// </summary>
public enum TAccionReciente
{
	TAR_AUTO_TRANSFER = 1,
}
