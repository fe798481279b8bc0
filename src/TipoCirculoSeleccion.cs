/// <summary>
/// Selection circle under a character; NONE is 0 (CAnimador tests against 0), TYPE1 and TYPE2 pick
/// the SELECCION1 and SELECCION2 sprites. Saved as a byte.
/// </summary>
public enum TipoCirculoSeleccion
{
	NONE = 0,
	TYPE1 = 1,
	TYPE2 = 2
}
