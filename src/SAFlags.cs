/// <summary>
/// Sector flags that a ramp turns on and off (TSector.ActivaFlags/DesactivaFlags; bit 1 is the sector's EsTransitable).
/// </summary>
public static class SAFlags
{
	public const uint SA_SECTOR_BICHOS = 1u;
	public const uint SA_SECTOR_FLOTA_HELIBICHO = 1u;
}
