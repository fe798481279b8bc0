internal static partial class DefineConstants
{
	/// <summary>
	/// Line buffer of 2048, the same as MAX_TAM_ARRRAY_TOKENIZERS.
	/// </summary>
	public const int SIZEOFLINE = 2048;

	public const int ANCHOLIBRETA = 140;

	public const int ALTOLINEAS = 15;

	public const int MAXLINEASPAG_1 = 16;

	public const int MAXLINEASCONGRAFICO = 23;

	public const int MAXLINEASSINGRAFICO = 32;

	public const int OFFSET_BOTONCONSEGUIDOOBJETIVO_X = 3;

	public const int OFFSET_BOTONCONSEGUIDOOBJETIVO_Y = -30;

	public const int OFFSET_BOTONNOCONSEGUIDOOBJETIVO_X = 0;

	public const int OFFSET_BOTONNOCONSEGUIDOOBJETIVO_Y = -19;

	public const int OFFSET_GRAFICOLIBRETA_X = 41;

	public const int OFFSET_GRAFICOLIBRETA_Y = 22;

	public const int SIZEX_APUNTADOR = 0;

	public const int SIZEY_APUNTADOR = 41;

	/// <summary>
	/// Right page base is 180 to the right of the left page base, 224 against 44.
	/// </summary>
	public const int DESP_BASE_PAGINA_IZQUIERDA = 44;

	public const int DESP_BASE_PAGINA_DERECHA = 224;

	public const int DESP_BOTON_PAGINA_ANTERIOR = 28;

	public const int DESP_NULO = 0;

	public const string NOMBRE_FICHERO_TEXTOS_OBJETIVOS = "_Objetivos.txt";

	/// <summary>
	/// −1 for main-menu mode, paired with the "MENUPRIN" name.
	/// </summary>
	public const int MODO_MENU_PRINCIPAL = -1;

	public const string MENU_PRINCIPAL = "MENUPRIN";
}
