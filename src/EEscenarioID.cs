/// <summary>
/// Scenario numbers (CBicho.m_nEscenario).
/// </summary>
public static class EEscenarioID
{
	public const int ESC_00_NULO = 0;
}
