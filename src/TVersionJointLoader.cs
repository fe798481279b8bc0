/// <summary>
/// A version number and three boolean switches, with no behavior.
/// </summary>
public class TVersionJointLoader
{
	public uint uVersion;

	public bool bLoadBase;

	public bool bLoadName;

	public bool bLoadFlags;
}
