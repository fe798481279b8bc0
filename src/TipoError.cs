/// <summary>
/// Result codes under the name TablaItems uses: Err.ERR_OK is Base.RET_OK.
/// </summary>
public static class TipoError
{
	public enum Err
	{
		ERR_OK = Base.RET_OK
	}
}
