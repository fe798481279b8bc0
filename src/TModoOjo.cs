/// <summary>
/// A German's sight modes.
/// </summary>
public enum TModoOjo
{
	MOJ_ALE_AGITANDOSE = 73,
}
