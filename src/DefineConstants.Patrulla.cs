internal static partial class DefineConstants
{
	/// <summary>
	/// Four message codes 0, −1, −2 and −3, all distinct.
	/// </summary>
	public const int MSG_CON_BICHO = 0;

	public const int MSG_CON_PARAM = -1;

	public const int MSG_CON_COLISION = -2;

	public const int MSG_CON_CHIVATAZO = -3;

	public const float MIEMBRO_PATRULLA_VELOCIDAD_ANDAR = 3.5f;

	public const float MIEMBRO_PATRULLA_VELOCIDAD_CORRER = 6.5f;

	public const float MIEMBRO_PATRULLA_VELOCIDAD_MINIMA_CORRER = 2f;

	/// <summary>
	/// Hurrying scales speed by 1.18: running 6.5 × 1.18 = 7.67, walking 3.5 × 1.18 = 4.13.
	/// </summary>
	public const float MIEMBRO_PATRULLA_MULTIPLICADOR_APRESURARSE = 1.18f;

	public const float MIEMBRO_PATRULLA_VELOCIDAD_MINIMA_ANDAR = 0.5f;

	public const int TAMANO_HISTORIAL_ENTEPATRULLA = 15;

	public const int TAM_LINEA_HISTORIAL_ENTEPATRULLA = 200;
}
