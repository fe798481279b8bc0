/// <summary>
/// Result codes of the logical cursors' Init/Serialise: ERR_NINGUNO is success (Base.RET_OK);
/// ERR_CRITICO is a failure that the cursors' Serialise leaves to the caller.
/// </summary>
public static class ErroresComponentes
{
	public const int ERR_NINGUNO = Base.RET_OK;
	public const int ERR_CRITICO = Base.RET_FAIL;
}
