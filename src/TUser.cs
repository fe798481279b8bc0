/// <summary>
/// Usable flags of a character (GetFlagsUsable).
/// </summary>
public static class TUser
{
	public const uint TUSER_ALLOW_CUT = 268435456u;
}
