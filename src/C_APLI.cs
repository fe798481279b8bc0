/// <summary>
/// Return codes under the names some classes use: C_OK is Base.RET_OK, C_ERROR Base.RET_FAIL.
/// </summary>
public static class C_APLI
{
	public const int C_OK = Base.RET_OK;
	public const int C_ERROR = Base.RET_FAIL;
}
