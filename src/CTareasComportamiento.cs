/// <summary>
/// A behaviour's tasks: TPegotes, the signs shown over a character.
/// </summary>
public class CTareasComportamiento
{
	public enum TPegotes
	{
		PEG_BUSCAn = 22,
	}
}
