/// <summary>
/// Flags of a character's flash.
/// </summary>
public enum EFlagsFlashBicho
{
	FLAG_PERMITEFLASH_NALEMAN = 4,
}
