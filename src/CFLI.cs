/// <summary>
/// Events of the lists (a patrol's start event).
/// </summary>
public static class CFLI
{
	public const uint FLI_NULL = 0u;
}
