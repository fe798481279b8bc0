/// <summary>
/// Kind of a logical sound (TSonLog.uTipoSonido), as SonidosLogicos' table gives each sound code
/// its number: DISP/PIST 1, TANK/CANI/METE 2, steps 4, ALAR 5, DECO 6, VMUE 7, EXPL 8, PING 9,
/// CACU 12, the dog's alarm bark PER2 13. The two that no table entry names come after its
/// highest number, in the order the code lists them.
/// </summary>
public enum TipoSonidoLogico : uint
{
	TSL_NINGUNO = 0,
	TSL_DISPARO_PERSONA = 1,
	TSL_DISPARO = 2,
	TSL_MOVIMIENTO_PERSONA = 4,
	TSL_VOZ_ALARMA = 5,
	TSL_SENUELO = 6,
	TSL_VER_MUERTO = 7,
	TSL_EXPLOSION = 8,
	TSL_GOLPE_PARED = 9,
	TSL_CAER_CUERPO = 12,
	TSL_LADRIDO_ALARMA = 13,
	TSL_MOVIMIENTO_PERRO = 17,
	TSL_CHILLIDO_ALARMA = 18
}
