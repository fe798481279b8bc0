internal static partial class DefineConstants
{
	public const int TICKS_SOLTADO_VENTANA_PRIMER_TICK = 3;

	public const float VEL_GIRO = 3f;

	public const float MOD_DECELERACION_MURIENDOSE = 0.4f;

	public const float UMBRAL_PARADA = 0.1f;

	public const float UMBRAL_CERCANIA_CARTESIANO = 13f;

	/// <summary>
	/// Absorption coefficients: walls 0.7, floor 0.8 in XY and 0.65 in Z.
	/// </summary>
	public const float COEFICIENTE_ABSORCION_PAREDES = 0.7f;

	public const float COEFICIENTE_ABSORCION_SUELO_XY = 0.8f;

	public const float COEFICIENTE_ABSORCION_SUELO_Z = 0.65f;

	public const float UMBRAL_ORDEN_CUMPLIDA = 1.2f;

	/// <summary>
	/// Skid limits: 30 degrees in total, 80 lateral, 12 timer steps, friction 0.99.
	/// </summary>
	public const float TOTAL_ANGULO_DE_DERRAPE_GRADOS = 30f;

	public const int TOTAL_DESPLAZAMIENTO_LATERAL = 80;

	public const int MAX_TIMER_DERRAPANDO = 12;

	public const float FRICCION_DURANTE_DERRAPE = 0.99f;

	/// <summary>
	/// The skid entry threshold 7 sits one below the steering inertia cap 8.
	/// </summary>
	public const int MAX_INERCIA_DE_VOLANTE = 8;

	public const int CONTROL_EN_EL_DERRAPE = 3;

	public const float VELOCIDAD_ANGULAR_MAXIMA_SIN_DERRAPAR = 1f;

	public const int MIN_INERCIA_DE_VOLANTE_PARA_DERRAPAR = 7;

	/// <summary>
	/// Turn inertia 0.4, acceleration inertia 0.6.
	/// </summary>
	public const float FACTOR_INERCIA_GIRO = 0.4f;

	public const float FACTOR_INERCIA_ACELERACION = 0.6f;

	public const float VELOCIDAD_ANGULAR_DEFECTO = 4.5f;

	public const float ALTURA_DESPLAZADA_MUERTE = 38f;

	public const float AVANCE_Z_MUERTE = 3f;

	public const string NOMBRE_MISION_CZ = "CZ";

	public const int SANGRIADEFECTO = 20;
}
