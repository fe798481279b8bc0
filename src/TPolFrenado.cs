/// <summary>
/// How CPathFollow.Start begins a route: at once (POLF_NINGUNA), braking the motor first, or only
/// waiting. Saved as a byte.
/// </summary>
public enum TPolFrenado
{
	POLF_NINGUNA = 0,
	POLF_FRENA = 1,
	POLF_ESPERA = 2
}
