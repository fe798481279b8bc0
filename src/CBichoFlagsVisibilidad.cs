/// <summary>
/// Bit numbers of a character's visibility flags (CBicho.GetFlagsVisibilidad, a CBitArray): alive, conscious.
/// </summary>
public static class CBichoFlagsVisibilidad
{
	public const int FL_VIVO = 0;
	public const int FL_CONSCIENTE = 3;
}
