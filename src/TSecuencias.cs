/// <summary>
/// A swimming pedestrian's free sequences.
/// </summary>
public enum TSecuencias
{
	SEC_MNEO_SIN_HACER_NADA = 561,
	SEC_MNEO_NADANDO_LENTO = 562,
	SEC_MNEO_NADANDO_AL_FRENAR = 563,
}
