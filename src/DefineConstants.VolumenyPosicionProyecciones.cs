internal static partial class DefineConstants
{
	/// <summary>
	/// A finite 10000, not float.PositiveInfinity.
	/// </summary>
	public const float SIN_LIMITE = 10000f;

	public const string STR_ANIM_NULO = "ANIM_NULO";

	public const float RADIO_STANDAR_ZONAS_ALARMA = 400f;

	public const int NUM_POSICIONES = 8;

	public const int LONGITUDMAXIMATOKENBICHOSYENTES = 25;

	/// <summary>
	/// Allied groups start at 15 and grow by 4: 15, 19, 23.
	/// </summary>
	public const int TAMANO_GRUPO_ALIADO = 15;

	public const int INC_TAMANO_TRUPO_ALIADO = 4;

	public const float EXTRA_Z_TEST_PERMITE_EXPLOSION = 0.5f;

	public const string AN2_SOMBRA = "SOMBRAS.AN2";

	/// <summary>
	/// Parachute: radius 100 and height 255 in the air, 50 and 0 on the ground, shadow radius 80.
	/// </summary>
	public const float RADIO_PARACAIDAS = 100f;

	public const float ALTURA_PARACAIDAS = 255f;

	public const float RADIO_PARACAIDAS_SUELO = 50f;

	public const float ALTURA_PARACAIDAS_SUELO = 0f;

	public const float RADIO_SOMBRA_PARACAIDAS = 80f;

	public const float LEN_PARED_REF = 125f;

	/// <summary>
	/// Penalties: climbing and cliffs 5, entering water 10.
	/// </summary>
	public const float PENALIZACION_ENCARAMARSE = 5f;

	public const float PENALIZACION_ACANTILADO = 5f;

	public const float PENALIZACION_METERSE_A_AGUA = 10f;

	public const float MIN_LONG_TRAMO_USABLE = 0.3f;

	public const float MIN_SALTO_ACANTILADO_A_AGUA = 0f;

	/// <summary>
	/// Jumping a fence counts as 169, falling from one as 130.
	/// </summary>
	public const float EQUIVALENTE_SALTO_VALLA = 169f;

	public const float EQUIVALENTE_CAIDA_VALLA = 130f;

	/// <summary>
	/// BITS_PER_BYTE and BITES_POR_BYTE below are both 8.
	/// </summary>
	public const int BITS_PER_BYTE = 8;

	public const float Z_SEPARACION_SUELO = 0.3f;

	/// <summary>
	/// Water speeds 2 and 3.5; land speeds below are 3 crouched and 3.6 standing.
	/// </summary>
	public const float VEL_NORMAL_EN_AGUA = 2f;

	public const float VEL_RAPIDA_EN_AGUA = 3.5f;

	public const float VEL_AGACHADO = 3f;

	public const float VEL_DE_PIE = 3.6f;

	public const float SEPARACION_DE_VOL_PUERTA_AL_APARECER_POR_DEBAJO_AL_OTRO_LADO = 0.1f;

	public const float SEPARACION_EXTRA_PRUDENCIAL = 0.01f;

	public const int MAX_NUM_OF_CONTIGUOUS_SECTORS = 1000;

	public const float SEPARACION_DEFECTO_PUNTO_CAMBIO_MODO = 12f;

	public const float SEPARACION_RATA_DE_PUERTA = 3f;

	public const int BITES_POR_BYTE = 8;

	public const float MAX_VAR_Z_PERMITIDA_SOBRE_SUELO = 50f;

	public const float SEPARACION_DEL_VOLUMEN_AL_SACAR_POS_DE_DENTRO_DE_ESQUIVABLE = 0.1f;
}
