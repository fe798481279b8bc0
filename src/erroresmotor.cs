/// <summary>
/// Result codes under the name some components use: ERR_NINGUNO is Base.RET_OK, ERR_COMPORTAMIENTO Base.RET_FAIL.
/// </summary>
public enum erroresmotor
{
	ERR_NINGUNO = Base.RET_OK,
	ERR_COMPORTAMIENTO = Base.RET_FAIL
}
