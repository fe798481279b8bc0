/// <summary>
/// Result codes of the shot classes' serialisation (CShoot*, ArmaUtil): no error is Base.RET_OK.
/// </summary>
public static class SAV
{
	public const int ERR_NONE = Base.RET_OK;
}
