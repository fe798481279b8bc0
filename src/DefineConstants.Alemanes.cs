internal static partial class DefineConstants
{
	public const int MAX_ALEMANES_ATIENDEN_TIO_EN_PELOTAS = 3;

	public const float ALTURA_DUCHA = 50f;

	public const int MAX_NUM_GRUPOS = 9;

	public const int MAXNUMSECS = 20;

	public const int VUELTAAESPERARDESDEUNDOUBLECLICK = 5;

	public const int MAX_NUM_PATHTOOLS = 450;

	public const int MAX_NUM_RAILPATHTOOLS = 20;

	public const int MAX_NUM_FACHADAPATHTOOLS = 10;

	public const float ALTURA_VOLRENDER_HELICE = 125f;

	/// <summary>
	/// At 2 per tenth of a second, one second spans 20 ticks.
	/// </summary>
	public const int TICKS_POR_DECIMA_SEGUNDO = 2;

	public const int HOTSPOT_X = 2;

	public const float MANIOBRABILIDAD_DEFECTO = 0.5f;

	public const float VELOCIDAD_SUBIDA_BAJADA_AGUA = 3f;

	/// <summary>
	/// Negative, so adding it lowers Z; ALTURA_AGUA_NADANDO below is a small positive int instead.
	/// </summary>
	public const float OFFSET_Z_NADANDO_ANFIBIO = -75f;

	public const int ALTURA_AGUA_NADANDO = 4;
}
