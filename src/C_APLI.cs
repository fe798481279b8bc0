/// <summary>
/// Result codes as the supply managers (CIntendencia_*) and some actions and components name them
/// (Base.RET_OK and Base.RET_FAIL),
/// and the plain truth values CAUDetenido's message handler answers with.
/// </summary>
public static class C_APLI
{
	public const int C_OK = Base.RET_OK;
	public const int C_FAIL = Base.RET_FAIL;
	public const int C_ERROR = Base.RET_FAIL;
	public const bool C_TRUE = true;
	public const bool C_FALSE = false;
}
