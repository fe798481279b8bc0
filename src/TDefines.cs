/// <summary>
/// Result codes under the name some callers use: NO_ERROR is Base.RET_OK.
/// </summary>
public static class TDefines
{
	public const int NO_ERROR = Base.RET_OK;
}
