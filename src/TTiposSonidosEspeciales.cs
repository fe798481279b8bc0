/// <summary>
/// Every value is set explicitly from 0 to 11, so moving lines around leaves the numbers unchanged.
/// </summary>
public enum TTiposSonidosEspeciales
{
	TS_TORTURA		= 0,
	TS_SMITH_TOSE	= 1,
	TS_SMITH_AGRADECE_CURA = 2,
	TS_ESPIA_DISTRAE = 3,
	TS_ESPIA_MANDA_IR = 4,
	TS_ESPIA_MANDA_MIRAR = 5,
	TS_NATACHA_DISTRAE = 6,
	TS_LAMA_REZA = 7,
	TS_PRESO_USA_COLDITZ = 8,
	TS_PRESO_FRA_COLDITZ = 9,
	TS_PRESO_ENG_COLDITZ = 10,
	TS_PRESO_HOL_COLDITZ = 11
};
