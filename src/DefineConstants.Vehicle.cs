internal static partial class DefineConstants
{
	/// <summary>
	/// Ten history states, and six each for wheels per side and death sounds.
	/// </summary>
	public const int NUM_ESTADOS_HISTORIAL = 10;

	public const int MAX_RUEDAS_POR_LADO = 6;

	public const int NUM_SONIDOS_MUERTE = 6;
}
