/// <summary>
/// Bits of a sector's flags (TSector.GetFlags; EsSectorValla 0x2000).
/// </summary>
public enum SectorFlag
{
	FLAG_SECTOR_VALLA = 0x2000,
}
