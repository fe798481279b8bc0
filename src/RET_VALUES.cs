/// <summary>
/// Result codes under the name the shooting helpers use: RET_ERR_NONE is Base.RET_OK.
/// </summary>
public static class RET_VALUES
{
	public const int RET_ERR_NONE = Base.RET_OK;
}
