/// <summary>
/// Return codes that CBicho's Init steps compare as numbers: those of Base (RET_OK 0, RET_FAIL 1).
/// </summary>
public enum TRetCodes
{
	RET_OK = Base.RET_OK,
	RET_FAIL = Base.RET_FAIL
}
