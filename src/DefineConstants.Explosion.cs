internal static partial class DefineConstants
{
	public const int TAMANO_MATRIZ_TROZOS = 70;

	/// <summary>
	/// A 64 length bound, also the value of MAX_NOMBRE_NODO.
	/// </summary>
	public const int MAXNOMBRE = 64;
}
