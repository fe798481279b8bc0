internal static partial class DefineConstants
{
	public const string BITMAP_PETE = "Pete00";

	/// <summary>
	/// Count of 28, kept apart from the base name above.
	/// </summary>
	public const int NUMERO_BITMAPS_PETE = 28;

	public const string EXPLO_GRA_BITMAP_MANCHA = "GrndDark72";

	public const int EXPLO_GRA_DURACION_HUELLA = 500;

	public const string TROZOS = "CscAsfalto";

	public const int NUMERO_HOGUERAS = 11;

	/// <summary>
	/// Four variations of each of 16 step-sound types give 64 combinations.
	/// </summary>
	public const int VARIACIONES_SONIDO_PASOS = 4;

	public const int TIPOS_SONIDOS_PASOS = 16;
}
