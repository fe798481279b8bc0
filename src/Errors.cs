/// <summary>
/// Result codes under the name some callers use: SUCCESS is Base.RET_OK.
/// </summary>
public static class Errors
{
	public const int SUCCESS = Base.RET_OK;
}
