/// <summary>
/// Result codes under the name some save helpers use: ERR_NONE is Base.RET_OK.
/// </summary>
public static class SAV
{
	public const int ERR_NONE = Base.RET_OK;
}
