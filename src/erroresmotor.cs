/// <summary>
/// Result codes of the components' Init/Attach as CComporPoste and its siblings name them, cast to
/// int: ERR_NINGUNO is success (Base.RET_OK), ERR_COMPORTAMIENTO a failed component.
/// </summary>
public enum erroresmotor
{
	ERR_NINGUNO = Base.RET_OK,
	ERR_COMPORTAMIENTO = Base.RET_FAIL
}
