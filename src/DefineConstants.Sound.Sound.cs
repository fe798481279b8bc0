internal static partial class DefineConstants
{
	public const int NUM_SONIDOS = 17;

	public const int NUM_SONIDOS_ESPECIALES = 1;

	public const int NUM_TIPOS_SONIDOS = 10;

	/// <summary>
	/// Each of the three counts of 2 pairs with two codes, 0 and 1, below: normal and cautious
	/// modes, simple and multiple forms, short and long sounds.
	/// </summary>
	public const int NUM_MODOS_SONIDOS = 2;

	public const int NUM_FORMAS_SONIDOS = 2;

	public const int NUM_LONGITUD_SONIDOS = 2;

	public const int MODO_NORMAL = 0;

	public const int MODO_PRECAVIDO = 1;

	public const int MODO_SIMPLE = 0;

	public const int MODO_MULTIPLE = 1;

	public const int SONIDO_CORTO = 0;

	public const int SONIDO_LARGO = 1;

	public const int MAX_SONIDOS_POR_TIPO_ESPECIAL = 5;

	public const float MAX_VEL_Z_AL_SUMERGIRSE = 35f;

	public const float VEL_MAX_APART = 3f;
}
