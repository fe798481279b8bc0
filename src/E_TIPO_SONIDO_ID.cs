/// <summary>
/// Logical sound kinds (TSonLog.uTipoSonido) that the reaction zones tell apart, numbered as
/// SonidosLogicos' table gives them: FOGU (firing) 3, steps and human noise 4, EXPL 8, the blows
/// PUNE/PUFU 14.
/// </summary>
public enum E_TIPO_SONIDO_ID : uint
{
	SON_DISPARO_FUEGO = 3,
	SON_RUIDO_HUMANO = TipoSonidoLogico.TSL_MOVIMIENTO_PERSONA,
	SON_EXPLOSION = TipoSonidoLogico.TSL_EXPLOSION,
	SON_IMPACTO_BICHO = 14
}
