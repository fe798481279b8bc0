internal static partial class DefineConstants
{
	public const int MAX_CANT_PARAMETROS_GRUPO_PAR = 9;

	/// <summary>
	/// 3, equal to MAX_ALEMANES_ATIENDEN_TIO_EN_PELOTAS.
	/// </summary>
	public const int CANTIDAD_ALEMANES_QUE_ATIENDEN_EVENTO = 3;
}
