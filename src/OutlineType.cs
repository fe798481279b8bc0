/// <summary>
/// Outline drawn by ModelRender; NONE turns it off.
/// </summary>
public enum OutlineType
{
	NONE = 0,
	GOOD_SILUETA = 1,
	BAD_SILUETA = 2
}
