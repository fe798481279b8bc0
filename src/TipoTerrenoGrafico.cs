/// <summary>
/// A sector's graphic terrain (TSector.GetTipoTerrenoGrafico), the number the footstep sounds are
/// indexed by (RregistroSonidosPasos: 13 shore, 14 deep water). Boiling ground and lava, which
/// that table does not list, take the numbers after its 16 kinds.
/// </summary>
public static class TipoTerrenoGrafico
{
	public const uint TERRENOGRAFICO_ORILLA = 13;
	public const uint TERRENOGRAFICO_AGUA_PROFUNDA = 14;
	public const uint TERRENOGRAFICO_HIERVE = 16;
	public const uint TERRENOGRAFICO_LAVA = 17;
}
