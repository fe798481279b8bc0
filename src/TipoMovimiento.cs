/// <summary>
/// The movement flags a German's walk is asked with (CGestorMovimiento.VeABicho's uFlags).
/// </summary>
public static class TipoMovimiento
{
	public const uint ALEMAN_RUN = 75u;
}
