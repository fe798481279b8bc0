/// <summary>
/// Result of the components' and cursors' Init: ERR_NINGUNO is Base.RET_OK, ERR_CRITICO Base.RET_FAIL.
/// </summary>
public static class ErroresComponentes
{
	public const int ERR_NINGUNO = Base.RET_OK;
	public const int ERR_CRITICO = Base.RET_FAIL;
}
