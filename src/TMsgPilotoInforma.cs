/// <summary>
/// Carries one pilot action; CPatrullajeRail sends it as message 19.
/// </summary>
public class TMsgPilotoInforma
{
	public TEnmAccionPiloto uAccionPiloto;
}
