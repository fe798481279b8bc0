using System.Collections.Generic;

/// <summary>
/// Keeps the last signal each creature has sent (a molotov that is destroyed says it is inactive).
/// </summary>
public class CGestorSenyales
{
	private Dictionary<CBicho, Signal> m_SenyalesPorBicho = new Dictionary<CBicho, Signal>();

	public void RecibeSenyalDeBicho(CBicho pBicho, Signal Senyal)
	{
		m_SenyalesPorBicho[pBicho] = Senyal;
	}
}
