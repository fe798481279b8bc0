/// <summary>
/// Result codes under the name some callers use: RESCOD_OK is Base.RET_OK.
/// </summary>
public static class EResCod
{
	public const int RESCOD_OK = Base.RET_OK;
}
