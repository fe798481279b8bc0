internal static partial class DefineConstants
{
	/// <summary>
	/// Four zero markers: three int and one float.
	/// </summary>
	public const int NO_FLI = 0;

	public const int NO_ALCANCE = 0;

	public const int ALCANCE_MINIMO = 0;

	public const float UNKNOWN = 0f;

	/// <summary>
	/// Height difference 25, wall jump 10.
	/// </summary>
	public const float MAXIMA_DIFERENCIA_ALTURAS = 25f;

	public const float MAXIMO_SALTO_PARED = 10f;

	public const float RADIO_EXTRA_SOLTAR = 0.5f;

	public const float OFFSET_ANGULO = 10f;
}
