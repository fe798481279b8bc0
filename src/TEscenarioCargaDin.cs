/// <summary>
/// Per-scenario record: open file, base offset, references and loaded scenario.
/// </summary>
public class TEscenarioCargaDin
{
	public CFichero fFichero;

	public CVirtualEscenario pEscenario;

	public TReferenciasEscenarios_Y64 RefEscenario = new TReferenciasEscenarios_Y64();

	public int m_baseOffset;

	public uint uEscenario;
}
