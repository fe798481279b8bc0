internal static partial class DefineConstants
{
	/// <summary>
	/// Both vertex counts are 20, matching TRAMOS_CIRCULO_ZONASELECCION.
	/// </summary>
	public const int CANT_VERTICES_CHARCO = 20;

	public const int CANT_VERTICES_CIRCULO_VERTICAL = 20;
}
