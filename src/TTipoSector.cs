/// <summary>
/// Bits of a sector's flags that a street lamp turns on and off (transitable, collides with humans).
/// </summary>
public enum TTipoSector
{
	TS_ES_TRANSITABLE = 0x1,
	TS_ES_COLISIONABLE_CON_HUMANO = 0x8000000,
}
