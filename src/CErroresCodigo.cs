/// <summary>
/// Result codes of some components' Init/Attach (bombs, lamp, route focus): success is Base.RET_OK.
/// </summary>
public static class CErroresCodigo
{
	public const int nERR_SUCCESS = Base.RET_OK;
}
