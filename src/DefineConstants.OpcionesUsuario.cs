internal static partial class DefineConstants
{
	/// <summary>
	/// Option keys are plain strings; several values differ from their constant names, such as
	/// MSBKEY_DEVELOP holding "ESPECIAL" and MSBKEY_INFODEBUGRED_LISTA_BICHOS holding
	/// "BICHOS_ADICIONALES".
	/// </summary>
	public const string MSBKEY_PARTIDAS_RED = "PARTIDAS_RED";

	public const string MSBKEY_MISION_QUICKSAVE_RED = "MISION_QUICKSAVE";

	public const string MSBKEY_ID_QUICKSAVE_RED = "ID_QUICKSAVE";

	/// <summary>
	/// Quicksave default is a single dash; LIT_SIN_NOMBRE below is three dashes, so the two never
	/// compare equal.
	/// </summary>
	public const string VAL_DEFECTO_QS = "-";

	public const int NUM_MISIONES_PREVIEW = 2;

	public const int MAX_LONGITUD = 128;

	public const string LIT_SIN_NOMBRE = "---";

	public const string MSBKEY_CARAS3D = "CARAS3D";

	public const string MSBKEY_EFECTOS_ATMOSFERICOS = "EFECTOS_ATMOSFERICOS";

	public const string MSBKEY_ZOOM_GUAI = "ZOOM_GUAI";

	public const string MSBKEY_FRAMEADO_ADAPTATIVO = "FRAMEADO_ADAPTATIVO";

	public const string MSBKEY_QUATENO = "QUATENO";

	/// <summary>
	/// Holds "NIVEL", a short key next to MSBKEY_QUATENO.
	/// </summary>
	public const string MSBKEY_NIVEL_QUATENO = "NIVEL";

	public const string MSBKEY_INICIAR_EN_FULL_SCREEN = "INICIAR_EN_FULL_SCREEN";

	public const string MSBKEY_EJECUCION_LIMITADA_POR_ESC = "EJECUCION_LIMITADA_POR_ESC";

	/// <summary>
	/// The value adds "ESC_", which the constant name lacks.
	/// </summary>
	public const string MSBKEY_NO_EJECUTAR_SOLO_POR_PINTAR = "NO_EJECUTAR_ESC_SOLO_POR_PINTAR";

	public const string MSBKEY_QUITA_PINTADO_BICHOS_ADAPTATIVO = "QUITA_PINTADO_BICHOS_ADAPTATIVO";

	public const string MSBKEY_DEVELOP = "ESPECIAL";

	public const string MSBKEY_INFORED = "INFORED";

	/// <summary>
	/// Three short sub-keys in this group: "DEBUG", "VOLCADO" and "DEVERDAD".
	/// </summary>
	public const string MSBKEY_INFORED_DEBUG = "DEBUG";

	public const string MSBKEY_INFODEBUGRED_VOLCADO = "VOLCADO";

	public const string MSBKEY_INFORED_DEVERDAD = "DEVERDAD";

	public const string MSBKEY_INFODEBUGRED_BICHOS_DESPIERTOS = "BICHOS_DESPIERTOS";

	public const string MSBKEY_INFODEBUGRED_ALIADOS_CONTROLADOS = "ALIADOS_CONTROLADOS";

	public const string MSBKEY_INFODEBUGRED_LIMITAR_ITEM_DEBUG = "LIMITAR_ITEM_DEBUG";

	public const string MSBKEY_INFODEBUGRED_RESUMEN_BICHOS = "RESUMEN_BICHOS";

	/// <summary>
	/// Distinct from MSBKEY_INFODEBUGRED_LIMITAR_ITEM_DEBUG above despite the similar text.
	/// </summary>
	public const string MSBKEY_INFODEBUGRED_ITEM = "LIMITAR_A_ITEM";

	public const string MSBKEY_INFODEBUGRED_LISTA_BICHOS = "BICHOS_ADICIONALES";

	public const string MSBKEY_INFODEBUGRED_COMPROBAR_CRC = "COMPROBAR_CRC";

	public const string MSBKEY_INFODEBUGRED_TODO_EN_CARGA_PARTIDA = "TODO_EN_CARGA_PARTIDA";

	public const string MSBKEY_PROBANDO_RED_EN_UN_SOLO_ORDENATA = "PROBANDO_RED_EN_UN_SOLO_ORDENATA";

	public const string MSBKEY_INFORED_USAR_COMPROBACION_CRC = "USAR_COMPROBACION_CRC";

	public const string MSBKEY_COMPROBAR_VERSION_DATOS = "COMPROBAR_VERSION_DATOS";

	public const string MSBKEY_MENSAJE_MOMENTANEO = "MENSAJE_MOMENTANEO";

	public const string MSBKEY_TICKS_MEDIAEST_GMT = "TICKS_MEDIAEST_GMT";

	public const string MSBKEY_EXPAND_GMT = "EXPAND_GMT";

	public const string MSBKEY_EXPAND_GMT_INI = "EXPAND_GMT_INI";

	public const int MIN_MSEG_ESPERA_MSG_ORDENES = 500;

	/// <summary>
	/// Overlap precision 0.01 is 150 times smaller than the collapse distance 1.5.
	/// </summary>
	public const float PRECISIONPARASUPERPUESTOS = 0.01f;

	public const float DISTANCIAPARACOLAPSADO = 1.5f;

	/// <summary>
	/// Three difficulty levels.
	/// </summary>
	public const int NUM_NIVELES_DIFICULTAD = 3;

	public const int MAX_LEN_FICHERO_ANI = 100;
}
