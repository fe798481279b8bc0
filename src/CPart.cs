/// <summary>
/// A particle: TMode, the modes a particle is set in.
/// </summary>
public class CPart
{
	public static class TMode
	{
		public const int MD_NORMAL = 0;
	}
}
