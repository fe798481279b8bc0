internal static partial class DefineConstants
{
	/// <summary>
	/// An int limit of 2.
	/// </summary>
	public const int N_MAX_R_PAJARO = 2;
}
