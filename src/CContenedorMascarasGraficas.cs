/// <summary>
/// Abstract source of per-scanline mask rows: subclasses implement raster start, row fetch and
/// sub-container creation. Every instance shares one static 4096-byte scratch buffer and carries a
/// base detail level. Init must run before IsOk reports true.
/// </summary>
public abstract class CContenedorMascarasGraficas
{
	public enum TTipoContenedor
	{
		NINGUNO = 0,
		MASCARAS_GRAFICAS = 1,
		MASCARAS_ZBUFFER = 2
	}

	private const int TAMBUFFER = 4096;

	public const int MAXMASCARASSUBCONJUNTO = 200;

	public static byte[] ms_BufferMascaras = new byte[4096];

	protected int m_iDetalleBase;

	private bool m_bOk;

	public abstract int InicioRaster(TRect rRect);

	public abstract int GetMascara(int iLinea, int iSkip, int iAncho, byte[] pBuffer, int iDetailG = 0);

	public abstract int GetMascaraOversampled(int iLinea, int iSkip, int iAncho, byte[] pBuffer, float fOversamplingZBuffer = 1f);

	public abstract CContenedorMascarasGraficas CrearSubConjuntoMascaras(TRect Rect, uint uZ = 0u);

	public abstract void EliminarSubConjuntoMascaras(CContenedorMascarasGraficas UnnamedParameter);

	/// <summary>
	/// Returns the shared buffer when uSize shifted left by the detail above the base stays under
	/// 4096, else null. For example, 512 at two levels up gives 2048 and the buffer, while three
	/// levels up gives 4096 and null.
	/// </summary>
	public byte[] GetBufferMasacaras(uint uSize, int iDetail)
	{
		iDetail -= m_iDetalleBase;
		if ((uSize << iDetail) < 4096)
		{
			return ms_BufferMascaras;
		}
		return null;
	}

	public CContenedorMascarasGraficas()
	{
		m_bOk = false;
	}

	public void Dispose()
	{
		m_bOk = false;
	}

	public int Init()
	{
		// End is virtual, so a subclass's End runs before the flag is set.
		End();
		m_bOk = true;
		m_iDetalleBase = 0;
		return 0;
	}

	public virtual void End()
	{
		m_bOk = false;
		m_iDetalleBase = 0;
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public virtual bool HayMascaras()
	{
		return true;
	}

	public virtual float GetMaskScale()
	{
		return 1f;
	}

	public virtual TTipoContenedor GetTipoContenedor()
	{
		return TTipoContenedor.NINGUNO;
	}

	public virtual int GetTrazaZBuffer(int iLinea)
	{
		return 0;
	}

	public int GetDetalleBase()
	{
		return m_iDetalleBase;
	}

	public void SetDetalleBase(int iDetalleBase)
	{
		m_iDetalleBase = iDetalleBase;
	}
}
