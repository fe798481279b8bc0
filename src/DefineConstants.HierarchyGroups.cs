internal static partial class DefineConstants
{
	/// <summary>
	/// A cap of 5, kept as int.
	/// </summary>
	public const int MAX_VAGONES = 5;
}
