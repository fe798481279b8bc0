/// <summary>
/// Small values as the cursors, the path and animation managers name them.
/// </summary>
public static class Constants
{
	public const uint UINT32_MAX = uint.MaxValue;
	/// <summary>Control bit of TInfoPulsacion.ModifKeyState (Shift = 1, Control = 2, Alt = 4).</summary>
	public const int CTRL_PULSADO = 2;
}
