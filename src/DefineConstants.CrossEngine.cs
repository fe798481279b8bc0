internal static partial class DefineConstants
{
	public const int OFFSETTEXTO_Y = -2;

	/// <summary>
	/// 255 is stored as float, so dividing by it gives a fractional result rather than integer
	/// division.
	/// </summary>
	public const float SIZE_OF_HASH_VISIBLE_GRID = 255f;

	public const float UMBRAL_ALTURA_PARED_SOLIDA = 50f;

	public const float ALTURA_VALLA_OCLUSORA = 30f;
}
