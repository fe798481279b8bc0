/// <summary>
/// Result of the logical cursors' Init under the name some cursors use: OK is Base.RET_OK, ERROR Base.RET_FAIL.
/// </summary>
public enum LOGRC
{
	OK = Base.RET_OK,
	ERROR = Base.RET_FAIL
}
