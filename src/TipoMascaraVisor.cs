/// <summary>
/// Mask laid over a view (CMascaraVisor): none, binoculars or rifle sight. Saved as a byte.
/// </summary>
public enum TipoMascaraVisor
{
	NONE = 0,
	PRISMATICOS = 1,
	MIRILLA = 2
}
