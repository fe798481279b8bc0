/// <summary>
/// Constants of the sequence viewers. BAD_INDEX marks "no sequence index" where an index may be
/// left out (CBriefing.PonerCaraAnimada's IndSecuenciaNext).
/// </summary>
public static class EVisor
{
	public const int BAD_INDEX = -1;
}
