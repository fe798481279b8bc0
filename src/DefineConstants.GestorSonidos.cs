internal static partial class DefineConstants
{
	/// <summary>
	/// Name length bound of 20, below the 64 used for file names elsewhere.
	/// </summary>
	public const int LONG_NOMBRE_SONIDO = 20;

	public const int NUMTICKSIGNORAR = 100;
}
