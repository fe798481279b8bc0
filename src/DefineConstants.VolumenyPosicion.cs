internal static partial class DefineConstants
{
	public const int TRAMOS_CIRCULO_CAJA_SEL = 20;

	public const float LONG_LINEA_NOMBRE_POSICIONES = 40f;

	public const float LONG_LINEA_NOMBRE_ZONAS_POSICIONES = 50f;

	public const float RADIO_POSICIONES = 10f;

	/// <summary>
	/// Four distances 150, 175, 200, 225; each text distance is 25 beyond its coordinate or degree
	/// counterpart.
	/// </summary>
	public const int DISTANCIACOORDENADAS = 150;

	public const int DISTANCIACOORDENADASTEXTO = 175;

	public const int DISTANCIAGRADOS = 200;

	public const int DISTANCIAGRADOSTEXTO = 225;

	public const float SEPARACION_EXTRA_VOLUMEN = 0.3f;

	public const float UMBRAL_VAR_Z_SEPARACION_DE_SUELO = 0.5f;
}
