internal static partial class DefineConstants
{
	public const int MAX_SECTORES_ABARCADOS_VOLUMEN = 25;

	public const float UMBRAL_CERCANIA_Z = 0.2f;

	public const int NUM_MAX_ZONAS = 128;

	public const float INCLINACIONPORDEFECTOENLOSESCENARIOS = 40f;

	public const int NUM_ZONAS_SOMBRA_ESPECIAL = 2;

	public const int MAX_SUSTITUCIONES_YUV = 8;

	/// <summary>
	/// The sector hash and the rubbing-line hash each start at the size they grow by: 4 and 4, 1
	/// and 1.
	/// </summary>
	public const int SECTOR_HASH_ELEMS_EXPANSION = 4;

	public const int SECTOR_HASH_ELEMS_INICIAL = 4;

	public const int LINEA_ROCE_HASH_ELEMS_EXPANSION = 1;

	public const int LINEA_ROCE_HASH_ELEMS_INICIAL = 1;

	/// <summary>
	/// This set starts at 0 with a growth step of 1, while TAMANO_INICIAL_CJTO_DINAMICO starts at 8
	/// and grows by 4.
	/// </summary>
	public const int TAMANO_INICIAL_CJTO_DINAMICOCRECEUNOUNO = 0;

	public const int TAMANO_CRECIMIENTO_CJTO_DINAMICOCRECEUNOUNO = 1;

	public const float FACTOR_SALVAR_ZONAS_SEL_TRAS_PARED_DEFECTO = 20f;
}
