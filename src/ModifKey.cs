/// <summary>
/// Modifier keys held (TEvInput.ModifKeyState): none.
/// </summary>
public static class ModifKey
{
	public const int MK_NONE = 0;
}
