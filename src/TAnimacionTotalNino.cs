/// <summary>
/// A child's sequences.
/// </summary>
public enum TAnimacionTotalNino
{
	ANIM_NINO_QUITACHUSMAS = 707,
}
