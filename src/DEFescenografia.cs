/// <summary>
/// Options under the name the dog-food cursors use: throwing into another scenario through a
/// window takes no extra shot flags, the 0 that the bottle and tobacco cursors pass.
/// </summary>
public static class DEFescenografia
{
	public const uint ALCANCE_ALIADO_FUERA_DE_ESCENARIO = 0;
}
