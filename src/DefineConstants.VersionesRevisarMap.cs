internal static partial class DefineConstants
{
	/// <summary>
	/// Both markers are single-character strings, "!" and "-".
	/// </summary>
	public const string LIT_INICIO_LINEA = "!";

	public const string TOKEN_BICHO_NULO = "-";
}
