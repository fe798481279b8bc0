/// <summary>
/// Frames: Val, the representative frames of the actions.
/// </summary>
public class TFrames
{
	public enum Val
	{
		F_REPRE_AMORDAZAR_1 = 706,
	}
}
