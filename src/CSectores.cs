/// <summary>
/// Path search options under the name CPatrullero uses: a German's walk over the sectors he may
/// climb is the ordinary search, with transfers and ladders (CPathTool.TFlags.PF_DEFAULT).
/// </summary>
public static class CSectores
{
	public const uint AL_SECTOR_ALEMAN_ESCALABLE = (uint)CPathTool.TFlags.PF_DEFAULT;
}
