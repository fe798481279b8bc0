internal static partial class DefineConstants
{
	/// <summary>
	/// As shifts, 1 &lt;&lt; 8 gives 256 and 1 &lt;&lt; 6 gives 64, so the first is four times the
	/// second.
	/// </summary>
	public const int LOG2_MAPAMUNDO_CELL_SIZE = 8;

	public const int LOG2_SECTOR_CELL_SIZE = 6;

	public const int MAX_CHARS = 256;

	/// <summary>
	/// Default of −1, unlike the positive sizes around it.
	/// </summary>
	public const float DEF_FACTOR_CORPULENCIA = -1f;

	public const string LIT_KEY_MSB_SECUENCIAS = "SECUENCIAS";

	public const string LIT_KEY_MSB_LISTADELISTASDESECUENCIAS = "LISTADELISTASDESECUENCIAS";

	public const string LIT_KEY_MSB_SECUENCIAS_MACRO = "SECUENCIAS_MACRO";

	public const string LIT_KEY_MSB_NOMBRE_MACRO = "NOMBRE_MACRO";
}
