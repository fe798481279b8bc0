internal static partial class DefineConstants
{
	/// <summary>
	/// −100000 marks an unset vector entry, far outside the small values nearby.
	/// </summary>
	public const float VALOR_SIN_ASIGNAR_EN_VECTOR = -100000f;

	public const int NINGUNA_SECUENCIA_ASOCIADA = -1;

	public const int MAX_TRAJES_FUSIONABLES = 10;

	/// <summary>
	/// Suit indices 0 to 2, within MAX_TRAJES_FUSIONABLES (10).
	/// </summary>
	public const int TRAJE_NATACHA = 0;

	public const int TRAJE_NIEVE_ALIADO = 1;

	public const int TRAJE_BUZO = 2;

	/// <summary>
	/// German, allied and neutral bullets share radius 10 and height 15.
	/// </summary>
	public const float BALA_ALEMANA_RADIO = 10f;

	public const float BALA_ALEMANA_ALTURA = 15f;

	public const int TIEMPO_VIDA_BALA = 7;

	public const float BALA_ALIADA_RADIO = 10f;

	public const float BALA_ALIADA_ALTURA = 15f;

	public const float BALA_NEUTRAL_RADIO = 10f;

	public const float BALA_NEUTRAL_ALTURA = 15f;
}
