/// <summary>
/// Result codes of the components' Init/Attach as CCompor* name them (Base.RET_OK and Base.RET_FAIL).
/// </summary>
public static class TConstantes
{
	public const int RESULTADO_OK = Base.RET_OK;
	public const int RESULTADO_FAIL = Base.RET_FAIL;
	public const int RESULTADO_TODO_MAL = Base.RET_FAIL;
}
