/// <summary>
/// What an ally may use (TInfoAliado.FlagsPuedeUsar).
/// </summary>
public static class TObjFlgs
{
	public const uint PUEDE_USAR_RADIO = 8388608u;
}
