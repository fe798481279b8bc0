/// <summary>
/// Result codes of the logical cursors' Init, cast to int: OK is Base.RET_OK, ERROR Base.RET_FAIL.
/// </summary>
public enum LOGRC
{
	OK = Base.RET_OK,
	ERROR = Base.RET_FAIL
}
