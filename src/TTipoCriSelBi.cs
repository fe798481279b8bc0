/// <summary>
/// Eight criteria fixed at 0 to 7 on uint, so TC_CANT_TIPOS_CRITERIO is 8 and TC_INDEFINIDO is
/// 0xffffffff.
/// </summary>
public enum TTipoCriSelBi : uint
{
	TC_CUALQUIERA			= 0,
	TC_BICHO				= 1,
	TC_MIEMBRO				= 2,
	TC_CON_ACTITUD			= 3,
	TC_CON_SCRIPT			= 4,
	TC_MAS_CERCANO_A_MI		= 5,
	TC_MAS_CERCANO_A_POS	= 6,
	TC_OCUPA_POSPREDEF		= 7,

	TC_CANT_TIPOS_CRITERIO,
	TC_INDEFINIDO = 0xffffffff
};
