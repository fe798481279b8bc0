/// <summary>
/// Type flags of the usable objects (GetFlagsUsable).
/// </summary>
public static class DEFtipos
{
	public const uint FL_CCOGIBLE_ESTO_LO_COGE_EL_ALEMAN_TRASPORTADO = 33554432u;
}
