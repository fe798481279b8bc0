/// <summary>
/// Return codes under the names some classes use: RESULTADO_OK is Base.RET_OK, RESULTADO_FAIL and RESULTADO_TODO_MAL
/// Base.RET_FAIL.
/// </summary>
public static class TConstantes
{
	public const int RESULTADO_OK = Base.RET_OK;
	public const int RESULTADO_FAIL = Base.RET_FAIL;
	public const int RESULTADO_TODO_MAL = Base.RET_FAIL;
}
