/// <summary>
/// Base for graphic masks. Each mask has a map region, an active flag that Init sets, and a load
/// index taken in construction order from a shared counter that ResetIndex restarts at 0.
/// InicioRaster clips the region against a raster rectangle.
/// </summary>
public abstract class CMascaraGrafica
{
	public const uint MASK_TRANS = 0u;

	public const uint MASK_ALIAS = 1u;

	public const uint MASK_OPACO = 2u;

	public const uint MASK_TRANS_DW = 0u;

	/// <summary>
	/// Each _DW value repeats its byte code in all four bytes, giving 0x01010101 and 0x02020202.
	/// </summary>
	public const uint MASK_ALIAS_DW = 16843009u;

	public const uint MASK_OPACO_DW = 33686018u;

	protected TRect m_rRegEnMapa;

	protected TRect m_rRegIntersec;

	protected TVectorI2 m_vOffset;

	private bool m_bOk;

	private bool m_bActiva;

	private static int s_loadIndex;

	private int m_loadIndex;

	public CMascaraGrafica()
	{
		m_bOk = false;
		m_loadIndex = s_loadIndex++;
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public bool IsActiva()
	{
		return m_bActiva;
	}

	public void SetActiva(bool bActiva)
	{
		m_bActiva = bActiva;
	}

	public virtual int InicioRaster(uint uId, TRect rRect)
	{
		TRect rect = m_rRegEnMapa;
		// A region at x 100 against a rectangle at x 40 gives 60 before clipping, and the
		// intersection is then shifted by -40 again.
		rect.x -= rRect.x;
		rect.y -= rRect.y;
		GlobalMembers.IntersectClippingRect(ref m_rRegIntersec, ref m_vOffset, rect, rRect);
		m_rRegIntersec.x -= rRect.x;
		m_rRegIntersec.y -= rRect.y;
		return 0;
	}

	public TRect GetRegEnMapa()
	{
		return m_rRegEnMapa;
	}

	public abstract void End();

	public abstract int EscribeMascara(uint uId, int iLinea, int iSkip, int iAncho, byte[] pBuffer);

	public abstract int MezclaMascara(uint uId, int iLinea, int iSkip, int iAncho, byte[] pBuffer);

	protected int Init()
	{
		End();
		m_bOk = true;
		m_bActiva = true;
		return 0;
	}

	public static void ResetIndex()
	{
		s_loadIndex = 0;
	}

	public int GetLoadIndex()
	{
		return m_loadIndex;
	}
}
