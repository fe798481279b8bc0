/// <summary>
/// Path search options (the uFlags a CGestorMovimiento order hands to PathFinder as nFlags).
/// A deep-draft creature may go down into deep water, the 0x400 bit PathFinder tests for it; the
/// others take bits PathFinder does not test, in the order the code lists them.
/// </summary>
public enum AlgoritmoRuta : uint
{
	ALG_NULO = 0,
	ALG_BICHO_CALADO_PROFUNDO = 0x400,
	ALG_NO_CONTEMPLAR_SECTOR = 0x4,
	ALG_TIENE_MOVIMIENTO_PROPIO = 0x4000,
	ALG_USE_PATHFIND_GROUND_BITS = 0x8000
}
