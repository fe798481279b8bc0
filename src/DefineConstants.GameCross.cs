internal static partial class DefineConstants
{
	public const int PESO_MAX = 1024;

	public const int MAX_LEN_TOKEN = 100;

	/// <summary>
	/// 25 is 5²; DIST2_SEGURIDAD below is 10².
	/// </summary>
	public const float ERROR_POSICIONES_IGUALES_2 = 25f;

	/// <summary>
	/// 50000 is about 223.6².
	/// </summary>
	public const float MAX_DISTANCIA_SELECCION_ALISCRIPT_2 = 50000f;

	public const float MARGEN_ERROR_JUNTOS = 7f;

	public const float MAX_DIF_ANGULO_GIRO = 45f;

	/// <summary>
	/// Inclination window from −16 to +8, 24 degrees wide, unlike the single 45 for turning.
	/// </summary>
	public const float MAX_DIF_ANGULO_INCLINACION_INF = -16f;

	public const float MAX_DIF_ANGULO_INCLINACION_SUP = 8f;

	public const float Z_EN_VENTANA = 60f;

	public const float DIST2_SEGURIDAD = 100f;

	public const float TOLERANCIA_SOBRE_CABLE = 3.5f;

	public const int MAX_TAM_ARRRAY_TOKENIZERS = 2048;

	public const int NUM_DOSIS_AMPOLLA = 3;

	public const int RETORNO_CARRO = 10;

	public const string MSBKEY_PUERTAS = "PUERTAS";

	public const string MSBKEY_TOKEN_PUERTA = "TOKEN";

	public const string MSBKEY_FLAGS_PUERTA = "FLAGS";

	public const string MSBKEY_VALLAS_ELECTRIFICADAS = "VALLAS_ELECTRIFICADAS";

	public const int TICKS_ESPERA_CAMBIO_POLITICA_GIRO = 2;

	public const int INFOVISTAS_PUERTAGARAJE = 2;
}
