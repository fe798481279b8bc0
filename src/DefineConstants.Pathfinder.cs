internal static partial class DefineConstants
{
	public const int TICKS_ESPERA_PARA_CAMBIAR_DE_MEDIO = 17;

	public const float UMBRAL_CERCANIA_ANGULO_LENTAMENTE = 10f;

	/// <summary>
	/// Go-to thresholds: 300 for reverse, 200 for slow approach, 150 and 50 for the two click
	/// cases.
	/// </summary>
	public const float UMBRAL_CERCANIA_GOTO_MARCHA_ATRAS = 300f;

	public const float UMBRAL_CERCANIA_GOTO_LENTAMENTE = 200f;

	/// <summary>
	/// Stopping keeps 0.3 of angular inertia; slow facing keeps 0.97.
	/// </summary>
	public const float FACTOR_INERCIA_ANGULAR_DETENIENDO = 0.3f;

	public const float FACTOR_INERCIA_ENCARANDO_LENTAMENTE = 0.97f;

	public const float UMBRAL_VELOCIDAD_MINIMA_KEYGIRO = 0.8f;

	public const float VELOCIDAD_ENCARANDO_LENTAMENTE = 0.3f;

	/// <summary>
	/// Negative acceleration, paired with a slow facing speed of 0.3.
	/// </summary>
	public const float ACELERACION_ENCARANDO_LENTAMENTE = -0.5f;

	public const float UMBRAL_CERCANIA_GOTO_CLICK = 50f;

	public const float UMBRAL_CERCANIA_MUY_CERCA_GOTO_CLICK = 150f;

	/// <summary>
	/// An int 15, while RADIO_ZONA_ENTRADA_AGUA is a float 50.
	/// </summary>
	public const int ALTURA_AGUA = 15;

	public const float RADIO_ZONA_ENTRADA_AGUA = 50f;

	public const float ALTURA_NOPEATON_ESQUIVABLE_COMO_PEATON = 50f;

	public const float RADIO_NOPEATON_ESQUIVABLE_COMO_PEATON = 12f;

	/// <summary>
	/// Declared double, unlike the float constants around it.
	/// </summary>
	public const double MAX_ACEL_Z = 2.0;
}
