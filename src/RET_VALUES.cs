/// <summary>
/// Result codes of the shot classes' Init/Serialise (CShoot*): no error is Base.RET_OK.
/// </summary>
public static class RET_VALUES
{
	public const int RET_ERR_NONE = Base.RET_OK;
}
