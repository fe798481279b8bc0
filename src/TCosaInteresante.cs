/// <summary>
/// Plain data record pairing a CBicho reference with a CArea reference.
/// </summary>
public class TCosaInteresante
{
	public CBicho pBicho;
	public CArea pArea;
};
