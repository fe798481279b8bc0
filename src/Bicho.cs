/// <summary>
/// The keys a character is steered by: BicOrient's bits of the keys held (forward, back, up, down), as CComporElefante reads them.
/// </summary>
public static class Bicho
{
	public static class BicOrient
	{
		public const uint KEY_PULSADA_BIT_ADELANTE = 1u;
		public const uint KEY_PULSADA_BIT_ATRAS = 2u;
		public const uint KEY_PULSADA_BIT_ALT = 4u;
		public const uint KEY_PULSADA_BIT_ART = 8u;
	}
}
