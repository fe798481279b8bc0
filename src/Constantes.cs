/// <summary>
/// Result codes of Init/Serialise-style calls as CDescEscenario, ControlTerminal, CMotorRailes and
/// the cursors name them: the success codes are Base.RET_OK (0), the failures Base.RET_FAIL (1).
/// </summary>
public static class Constantes
{
	public const int OK = Base.RET_OK;
	public const int ALL_OK = Base.RET_OK;
	public const int CFINOK = Base.RET_OK;
	public const int KO = Base.RET_FAIL;
	public const int ERROR = Base.RET_FAIL;

	/// <summary>No animation given (TPeticionSecuenciaCaraSeleccionada.uIdAnim2's default).</summary>
	public const uint UI32_ERROR = uint.MaxValue;
}
