internal static partial class DefineConstants
{
	public const int VISTA_ACTUAL = 2;

	public const float ALTURA_SEL_AUTOMATICA = 55f;

	/// <summary>
	/// Both behind-selection depths are 20.
	/// </summary>
	public const float PROFUNDIDAD_SEL_DETRAS = 20f;

	public const float PROFUNDIDAD_SEL_DETRAS_GANCHO = 20f;
}
