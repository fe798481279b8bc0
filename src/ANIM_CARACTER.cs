/// <summary>
/// A character's animation in the 3D face sequences (CSecuencia3D's names), in the order its name
/// table lists them.
/// </summary>
public enum ANIM_CARACTER
{
	QUIETO,
	INQUIETO,
	HABLAR,
	AFIRMACION,
	ESFUERZO,
	HERIDO,
	NEGACION,
	SIGILO,
	// Count of the animations above (a face sequence holds one of each).
	TOTAL_ANIMACIONES
}
