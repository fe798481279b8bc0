/// <summary>
/// Bits of the modifier keys held (TEvInput.ModifKeyState).
/// </summary>
public enum TPSMODKEY
{
	MKS_ALT = 4,
}
