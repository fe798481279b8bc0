/// <summary>
/// The pick-up task: the flag of what a German picks up (GetFlagsCogible).
/// </summary>
public class CTarea_Recoger
{
	public const uint ID_FLAG_COGIBLE_TIPO_ALEMAN = 1u;
}
