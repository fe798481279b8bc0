/// <summary>
/// Result codes under the name some callers use: ERR_OK is Base.RET_OK, ERR_ERROR Base.RET_FAIL.
/// </summary>
public static class CCodigosError
{
	public const int ERR_OK = Base.RET_OK;
	public const int ERR_ERROR = Base.RET_FAIL;
}
