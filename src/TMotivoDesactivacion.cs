/// <summary>
/// Why an action is being switched off (IniciaDesactivacion). FIN_ACCION, the ordinary end, is 0:
/// CAUExaminar stops movement for any other motive.
/// </summary>
public enum TMotivoDesactivacion
{
	FIN_ACCION = 0,
	TELETRANSPORTE = 1,
	ACTIVACION_DE_OTRA_ACCION = 2,
	DESACTIVACION_URGENTE = 3,
	MUERTE = 4,
	ACABA_DE_PARAR = 5,
	FIN = 6,
	AUTO_ACTIV = 7,
	FORZADA = 8,
	POR_SUSTITUCION = 9,
	MOTIVO_INTERNO_ACCION = 10,
	FIN_SECUENCIA = 11,
	TRANSICION = 12,
	BICHO_MUERTO = 13,
	NUEVA_ACCION_USER = 14,
	OPCION_IR = 15,
	USUARIO_LO_PIDE = 16,
	NORMALIZANDO = 17,
	PROXY_NOMBRARA = 18,
	INTERNA = 19,
	FIN_PROCESO_GOTO = 20,
	// A new user order takes over from the active action: a new user action.
	NUEVA_ORDEN = NUEVA_ACCION_USER
}
