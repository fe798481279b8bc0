/// <summary>
/// A German's animation: TMarcaDeTiempo_ALE, the time marks in his sequences.
/// </summary>
public class CAlemanAnim
{
	public enum TMarcaDeTiempo_ALE
	{
		MT_ALE_DESTROZA_BOTES = 568,
	}
}
