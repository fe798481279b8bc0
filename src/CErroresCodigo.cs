/// <summary>
/// Result codes under the name some callers use: nERR_SUCCESS is Base.RET_OK.
/// </summary>
public static class CErroresCodigo
{
	public const int nERR_SUCCESS = Base.RET_OK;
}
