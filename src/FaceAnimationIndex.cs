/// <summary>
/// Face animation of an ally's HUD head, in the order of IdSecCara3d.Val (IDLE is the base face,
/// then QUIETO, INQUIETO, HABLAR, AFIRMACION, ESFUERZO, HERIDO, NEGACION); callers cast those ids to it.
/// </summary>
public enum FaceAnimationIndex
{
	IDLE = 0,
	STILL = 1,
	RESTLESS = 2,
	TALK = 3,
	AFFIRMATIVE = 4,
	EFFORT = 5,
	INJURED = 6,
	NEGATIVE = 7
}
