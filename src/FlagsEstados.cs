/// <summary>
/// Bits of a CMotorPeaton state (TRegistroEstados.uFlags). TRegistroEstados reads 1 (deferred
/// interruption), 2, 4, 8, 16, 64 (interruption ends horizontal) and 128 (ends on a facade); the rest
/// are given the next free bits in the order the state table lists them.
/// </summary>
[System.Flags]
public enum FlagsEstados : uint
{
	FL_ST_SECUENCIA_LIBRE = 2,
	FL_ST_PAUSAR_HERIDO = 4,
	FL_ST_DESPEGADO_SUELO = 8,
	FL_ST_RESTRINGIR_VELOCIDAD = 16,
	FL_ST_SIN_INIC_MOV = 32,
	FL_NO_CTRL_FUNERARIA = 256,
	FL_ES_FUNERARIO = 512,
	FL_NO_CONTROLABLE_SOBRE_EST = 1024,
	FL_ST_3D = 2048,
	FL_NO_CONTROL_EXTERIOR_HAB = 4096,
	FL_NO_CONTROL_ASOMADO = 8192,
	FL_NO_CONTROL_INCOMODO = 16384,
	FL_NO_SECUENCIAS_PROHIBIDAS = 32768,
	FL_NO_CONTROL_FUND = 65536,
	FL_NO_CONTROL_FUND_FUNERARIO = 131072,
	FL_NO_ACCEDE_A_CABLE = 262144,
	FL_NO_CONTROL_CABLE = 524288,
	FL_ST_CONTROLABLE_SOBRE_EST = 1048576,
	FL_NO_SEC_HERIDO = 2097152
}
