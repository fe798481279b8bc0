internal static partial class DefineConstants
{
	/// <summary>
	/// An int, unlike the float extra margin of 9 below.
	/// </summary>
	public const int DIST_PROYECCION = 20;

	public const float EXTRA_SEGURIDAD = 9f;
}
