/// <summary>
/// A character's sequences by number: disarming a detonator, beating a door.
/// </summary>
public static class fgAnimPersonajeSec
{
	public const int SEC_DESARMA = 647;
	public const int SEC_GOLPEA_PUERTA = 725;
}
