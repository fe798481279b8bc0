internal static partial class DefineConstants
{
	/// <summary>
	/// Read-write 3 equals read 1 OR write 2 bitwise; the seek codes 4 to 6 do not overlap those
	/// three.
	/// </summary>
	public const int SYSOPENREAD = 1;

	public const int SYSOPENWRITE = 2;

	public const int SYSOPENREADWRITE = 3;

	public const int SYSSEEK_CUR = 4;

	public const int SYSSEEK_SET = 5;

	public const int SYSSEEK_END = 6;

	/// <summary>
	/// 640 by 480 gives a 4:3 ratio.
	/// </summary>
	public const int ALTURA_PANTALLA_DEFECTO = 480;

	public const int ANCHURA_PANTALLA_DEFECTO = 640;
}
