/// <summary>
/// Condition kinds on uint; TCND_CANT_TIPOS_CONDICION is 2, and TCND_INDEFINIDO is the uint
/// maximum.
/// </summary>
public enum TTipoCondicion : uint
{
	TCND_EVENTO		= 0x0,
	TCND_FLAGS_GRUPO	= 0x1,

	TCND_CANT_TIPOS_CONDICION,
	TCND_INDEFINIDO = 0xffffffff
};
