/// <summary>
/// Result codes under the name CGestorEstadosLogicos uses: ERR_NO_ERROR is Base.RET_OK.
/// </summary>
public enum TError
{
	ERR_NO_ERROR = Base.RET_OK
}
