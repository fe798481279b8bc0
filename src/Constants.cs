/// <summary>
/// Constants under the name some classes use. OK and TRUE are the success of an Init or Attach
/// (Base.RET_OK, 0), NOT_OK and FALSE its failure (Base.RET_FAIL); UINT32_MAX is uint.MaxValue;
/// CTRL_PULSADO is the Ctrl bit of TEvInput.ModifKeyState (1 shift, 2 ctrl, 4 alt).
/// </summary>
public static class Constants
{
	public const int OK = Base.RET_OK;
	public const int NOT_OK = Base.RET_FAIL;
	public const int TRUE = Base.RET_OK;
	public const int FALSE = Base.RET_FAIL;
	public const uint UINT32_MAX = uint.MaxValue;
	public const int CTRL_PULSADO = 2;
}
