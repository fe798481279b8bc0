/// <summary>
/// Conditions of a path: TMODIF_NO_AGUA, the path tool's flag of a move that keeps out of water (CPathTool.Mueve).
/// </summary>
public static class CCond
{
	public const uint TMODIF_NO_AGUA = 0x2000u;
}
