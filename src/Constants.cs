/// <summary>
/// Result codes and small values as the cursors, the path and animation managers and
/// CComporZeroMovil name them. TRUE and FALSE are result codes here: CComporZeroMovil returns
/// TRUE when its base Init succeeded (Base.RET_OK) and FALSE when it failed (Base.RET_FAIL).
/// </summary>
public static class Constants
{
	public const int OK = Base.RET_OK;
	public const int NOT_OK = Base.RET_FAIL;
	public const int TRUE = Base.RET_OK;
	public const int FALSE = Base.RET_FAIL;
	public const uint UINT32_MAX = uint.MaxValue;

	/// <summary>Control bit of TInfoPulsacion.ModifKeyState (Shift = 1, Control = 2, Alt = 4).</summary>
	public const int CTRL_PULSADO = 2;
}
