/// <summary>
/// A German's handler: TSecuenciaAlemanHandler, the slap sequences.
/// </summary>
public class CHandler
{
	public enum TSecuenciaAlemanHandler
	{
		SSAHA_BOFETADA_IZQUIERDA = 592,
		SSAHA_BOFETADA_DERECHA = 593,
	}
}
