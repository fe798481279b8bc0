/// <summary>
/// Static read-only game version string and build type.
/// </summary>
public static class VersionString
{
	public static readonly string VERSION = "1.13.009";
	public static readonly CommonPersistent.BuildType BUILD_TYPE = CommonPersistent.BuildType.Submission;
}
