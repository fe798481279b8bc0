/// <summary>
/// Return codes under the names some classes use: OK, ALL_OK and CFINOK are Base.RET_OK (0), KO
/// and ERROR are Base.RET_FAIL (1). UI32_ERROR is the "no value" of a uint id (uint.MaxValue, as
/// TPeticionSecuenciaCaraSeleccionada's uIdAnim2 defaults to).
/// </summary>
public static class Constantes
{
	public const int OK = Base.RET_OK;
	public const int ALL_OK = Base.RET_OK;
	public const int CFINOK = Base.RET_OK;
	public const int KO = Base.RET_FAIL;
	public const int ERROR = Base.RET_FAIL;
	public const uint UI32_ERROR = uint.MaxValue;
}
