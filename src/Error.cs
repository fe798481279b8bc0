/// <summary>
/// Result codes of the logical cursors' Init/Serialise: CORRECTO is Base.RET_OK, NO_CORRECTO
/// Base.RET_FAIL.
/// </summary>
public static class Error
{
	public const int CORRECTO = Base.RET_OK;
	public const int NO_CORRECTO = Base.RET_FAIL;
}
