/// <summary>
/// State of a route being followed (CPathFollow, CPathTool), mapped from CMotor.TEstado in its order,
/// plus PFOL_RUTA_ALTERADA for a route changed under way. Saved as a byte.
/// </summary>
public enum TPathFollowerEstado
{
	PFOL_PARADO = 0,
	PFOL_EJECUTANDO = 1,
	PFOL_CUMPLIDO = 2,
	PFOL_FALLADO = 3,
	PFOL_RUTA_ALTERADA = 4
}
