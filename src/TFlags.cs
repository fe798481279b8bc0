/// <summary>
/// Flags of a character: what an ally may use (TInfoAliado.FlagsPuedeUsar: F_PE_) and what the cursor offers on a character (GetFlagsCursor: TBC_).
/// </summary>
public static class TFlags
{
	public const uint F_PE_COTILLEEN = 8u;
	public const uint F_PE_SE_PUEDE_VER_EN_LAS_PER = 262144u;
	public const uint TBC_MANEJABLE = 1u;
	public const uint TBC_INTERRUPTOR = 32u;
}
