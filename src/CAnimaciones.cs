/// <summary>
/// Animations: TSecuencia, the gesture sequences.
/// </summary>
public class CAnimaciones
{
	public enum TSecuencia
	{
		SEC_GESTO_PEEK_THRU_KEYHOLE = 221,
	}
}
