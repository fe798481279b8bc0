internal static partial class DefineConstants
{
	/// <summary>
	/// An int radius of 20 among float thicknesses; the fence zone is 3, the back wall zone 10.
	/// </summary>
	public const int RADIO_POR_DEFECTO = 20;

	public const float GROSOR_ZONAPARED_ATRAS = 10f;

	public const float GROSOR_ZONA_VALLA = 3f;

	public const float ALTURA_ESCALA_ATRAS = 10f;

	/// <summary>
	/// Extra selection height of 100.
	/// </summary>
	public const float EXRA_ALTURA_ZONA_SELECCION = 100f;

	public const float FACTOR_SALVAR_ZONAS_SEL_TRAS_PARED_LINEXTRU = 35f;

	public const float DISTANCIA_SAFE_PROFUNDIDAD_ZONA_SELECCION = 60f;

	public const int TRAMOS_ZONASELECCION_CILINDRO_SILUETA = 10;
}
