/// <summary>
/// Constants under the name CBicho's inventory code uses: _NO_ERROR is Base.RET_OK; BichoALEMAN and
/// BichoOBJETO are factions (GetTipoBando): the Germans, and the neutral faction objects are made
/// with ("NEUTRAL").
/// </summary>
public static class Const
{
	public const int _NO_ERROR = Base.RET_OK;
	public const uint BichoALEMAN = TipoBando.TBA_ALEMAN;
	public const uint BichoOBJETO = TipoBando.TBA_NEUTRAL;
}
