/// <summary>
/// Plain data holder pairing an item id with a logical cursor id and flags.
/// </summary>
public class TInfoCursorCONTROL
{
	public IdItemSimple.Val IdItemSimple;
	public CLS.Val CursorLogicoSimple;
	public uint FlagLleva;
}
