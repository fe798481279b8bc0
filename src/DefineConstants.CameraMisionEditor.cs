internal static partial class DefineConstants
{
	/// <summary>
	/// Each acceleration step is a tenth of its cap: 4 of 40 for movement, 0.5 of 5 for turning.
	/// </summary>
	public const float CAMARA_MOVIMIENTO_ACCELMAXIMA = 40f;

	public const float CAMARA_MOVIMIENTO_ACCEL = 4f;

	public const float CAMARA_GIRO_ACCELMAXIMA = 5f;

	public const float CAMARA_GIRO_ACCEL = 0.5f;

	public const float CAMARA_ZOOM_IN = 0.015f;

	/// <summary>
	/// Twice the zoom-in step, 0.03 against 0.015.
	/// </summary>
	public const float CAMARA_ZOOM_OUT = 0.03f;

	public const int MAX_CH = 256;

	public const float SEPARACION_HASTA_MURO = 1f;
}
