/// <summary>
/// Sector flag bits (TSector.m_uFlags) under the names the sliding doors use. The door activates
/// TSEC_NOTRANSITABLE to open its sectors and deactivates it to make them solid, so it is the
/// walkable bit (TRANSITABLE, 0x1); TSEC_OCCLUDER is OCLUSOR (0x2); TSEC_CP_TOHIS marks sectors
/// about to become solid (EsProximamenteIntransitable, 0x20000000); TSEC_CP_RIGHTZONE takes the one
/// bit TSector does not test.
/// </summary>
public static class TSECS
{
	public const uint TSEC_NOTHING = 0;
	public const uint TSEC_NOTRANSITABLE = 0x1u;
	public const uint TSEC_OCCLUDER = 0x2u;
	public const uint TSEC_CP_RIGHTZONE = 0x10000000u;
	public const uint TSEC_CP_TOHIS = 0x20000000u;
}
