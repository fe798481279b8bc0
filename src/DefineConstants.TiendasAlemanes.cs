internal static partial class DefineConstants
{
	/// <summary>
	/// Being const, its value is inlined at every use.
	/// </summary>
	public const string NODEF = "";
}
