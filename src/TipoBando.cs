//-------------------------------------------------------
public static class TipoBando
{
	/// <summary>
	/// Plain uint constants rather than an enum, so any uint is accepted where a side is expected;
	/// the sides are 0 to 2.
	/// </summary>
	public const uint TBA_ALIADO = 0;
	public const uint TBA_ALEMAN = 1;
	public const uint TBA_NEUTRAL = 2;
	/// <summary>
	/// The number of sides, 3; TBA_INDEFINIDO below is the uint maximum.
	/// </summary>
	public const uint TBA_NUM_BANDOS = 3;
	public const uint TBA_INDEFINIDO = 0xffffffff;
};

//-------------------------------------------------------
