/// <summary>
/// Cursor flags of a character (GetFlagsCursor).
/// </summary>
public static class TCursor
{
	public const uint TCURSOR_ALLOW_SEL_BICHO = 16384u;
}
