/// <summary>
/// Sequence numbers of the harpoon.
/// </summary>
public static class TAniIds
{
	public const uint ATB_ARPON_ENFUNDADO = 336u;
}
