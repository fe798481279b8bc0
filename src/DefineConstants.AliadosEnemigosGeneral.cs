internal static partial class DefineConstants
{
	public const float FACTOR_VELCORRIENTE = 1f;

	public const int FLI_VACIO = 0;

	public const int NUM_INICIAL_MAX_CELDAS_CON_BICHOS = 200;

	public const float RADIO_ALIADOS = 12f;

	/// <summary>
	/// Barrel lengths: heavy 148.93, anti-aircraft 79.73 and 62.29 for its machine-gun form,
	/// machine gun 59.9.
	/// </summary>
	public const float LARGURA_CANION_PESADO = 148.93f;

	public const float LARGURA_CANION_METRALLETA = 59.9f;

	public const float LARGURA_CANION_ANTIAEREO_METRALLETA = 62.29f;

	public const float LARGURA_CANION_ANTIAEREO = 79.73f;

	public const float MIN_DIST_DISPARO_CANION_ESTATICO = 75f;

	public const float MIN_DIST_DISPARO_AMETRALLADORA_HIELO = 25f;

	/// <summary>
	/// Pistol and harpoon impact damage are both 51.
	/// </summary>
	public const int ALEMAN_PISTOLA_DANIO_IMPACTO = 51;

	public const int ALEMAN_ARPON_DANIO_IMPACTO = 51;

	public const float iniF = 0f;

	public const int iniU = 0;

	/// <summary>
	/// Unlike the float and unsigned initial values of 0, the signed one starts at −1.
	/// </summary>
	public const int iniSI = -1;
}
