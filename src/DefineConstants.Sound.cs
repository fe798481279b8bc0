internal static partial class DefineConstants
{
	public const float ALEJAMIENTO_PARED_CALCPOINTS = 0.2f;

	public const int GE_FIXSIZE = 16;

	public const float SEPARACION_DE_BASE_DE_PARED_GOLPEABLE = 12f;

	/// <summary>
	/// uint.MaxValue marks a looped sound, while an instantaneous one is the int 1.
	/// </summary>
	public const uint SONIDO_BUCLADO = uint.MaxValue;

	public const int SONIDO_INSTANTANEO = 1;

	/// <summary>
	/// Default volume 0.75, default pan 0.
	/// </summary>
	public const float VOL_DEFECTO = 0.75f;

	public const float PAN_DEFECTO = 0f;

	public const int NUM_ALIADOS = 12;

	public const float BAZOOKA_MISILVELOCIDAD = 30f;

	public const float VELOCIDAD_GRANADA_GRANADERO = 10f;

	/// <summary>
	/// Seven shots per burst, 1 tick apart.
	/// </summary>
	public const int METRALLETA_DISPAROSPORRAFAGA = 7;

	public const float METRALLETA_UMBRAL = 120f;

	public const int METRALLETA_TICKSENTREDISPAROS = 1;
}
