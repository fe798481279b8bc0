/// <summary>
/// Result codes under the name some actions use: OK is Base.RET_OK, FAIL Base.RET_FAIL.
/// </summary>
public static class CTE
{
	public const int OK = Base.RET_OK;
	public const int FAIL = Base.RET_FAIL;
}
