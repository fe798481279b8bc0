internal static partial class DefineConstants
{
	/// <summary>
	/// Model file plus three sequence names: base, fall forward, fall back.
	/// </summary>
	public const string ABI_VALLA = "MORADO.ABI";

	public const string SEC_NORMAL = "BASE";

	public const string SEC_CAER_ADELANTE = "CAER_ADELANTE";

	public const string SEC_CAER_ATRAS = "CAER_ATRAS";

	public const float UMBRAL_CERCANIA_PUNTO = 4f;

	public const float ALEJADO_BORDEO = 1f;

	/// <summary>
	/// Both pick-up selection areas are 25 high.
	/// </summary>
	public const float ALTURA_AREA_SELECCION_COGER_ESCALA_PORTATIL = 25f;

	public const float ALTURA_AREA_SELECCION_COGER_GANCHO = 25f;
}
