/// <summary>
/// Result of the MSB readers under the name some callers use: MSB_OK is Base.RET_OK.
/// </summary>
public static class MsbError
{
	public const int MSB_OK = Base.RET_OK;
}
