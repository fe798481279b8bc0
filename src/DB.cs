/// <summary>
/// Who executes a user order (TOrdenUsuario.GetFlagsOrdenPorVerbo): OBJ_USER the controlled
/// character, OBJ_SECT the game sector. Single bits of a CFlags.
/// </summary>
public static class DB
{
	public const uint OBJ_USER = 1;
	public const uint OBJ_SECT = 2;
}
