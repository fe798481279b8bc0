/// <summary>
/// A creature's faction (CBicho.GetTipoBando, a uint) under the names CMuerte uses: the factions of
/// TipoBando, and TB_NULO for no faction (TipoBando.TBA_INDEFINIDO).
/// </summary>
public static class CBichoEnums
{
	public static class TTipoBando
	{
		public const uint TB_ALIADO = TipoBando.TBA_ALIADO;
		public const uint TB_ALEMAN = TipoBando.TBA_ALEMAN;
		public const uint TB_CHUSMA = TipoBando.TBA_NEUTRAL;
		public const uint TB_NULO = TipoBando.TBA_INDEFINIDO;
	}
}
