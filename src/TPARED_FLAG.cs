/// <summary>
/// Bits of a wall's flags (TPared.uFlags) that the sector loader works out from the map's geometry,
/// in the order it lists them, on bits that no wall test in the code uses as a number (8 and 0x40
/// are tested, 262144, 1048576, 2097152 and 16777216 are EntornoAPI.enum_FlagsPared's).
/// </summary>
public enum TPARED_FLAG : uint
{
	FLAG_ES_NOTRANSITABLE = 1,
	FLAG_PARED_ESCALA_DESPLEGABLE_CUELGA = 2,
	FLAG_GANCHO_EVASION_HORIZONTAL = 4,
	FLAG_PARED_GANCHO_POSIBLE = 16,
	FLAG_PARED_ES_ESCALABLE = 32,
	FLAG_PARED_ENCARAMABLE_ENTRE_PLANOS = 128,
	FLAG_ES_ESTALACTITA = 256,
	FLAG_PARED_ES_POSIBLE_CAIDA_HERIDO = 512
}
