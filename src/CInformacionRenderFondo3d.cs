/*
 * Maps a background's depth range onto a 0–65500 integer scale and stores its scaled map region,
 * matrix, pivot, and color and depth bitmaps. Init sets up the conversion factor that ConvertZ and
 * ConvertZFondo use, and End drops the bitmaps.
 */
using Unity.Mathematics;

public class CInformacionRenderFondo3d
{
	private const int MAX_Z_ADMITIDO = 65500;

	private bool m_bOk;
	private TRect m_rRegEnMapa;
	private float m_fDeltaZenY;
	private float m_fDeltaZenX;
	private float m_fFactorConversionZ;
	private float m_fMinZ;
	private float m_fMaxZ;
	private float m_fScalaBitmap;
	private TVector2 m_vPivote;
	private TMatrix3 m_mMatrix = new TMatrix3();
	private CBitmapRAW m_pBitmapFondo;
	private CBitmapRAW m_pBitmapFondoAdicional;
	private CBitmapRAW m_pBitmapZBuffer;

	public CInformacionRenderFondo3d()
	{
		m_bOk = false;
	}

	public void Dispose()
	{
		End();
	}

	public int Init(TMatrix3 mMatrix, TRect rRegEnMapa, bool bAdicional, float fMinZ, float fMaxZ, float fDeltaZenY, float fDeltaZenX, float fScalaBitmap)
	{
		End();
		// Scaling truncates: x 101 at scale 0.5 becomes 50.
		m_rRegEnMapa.x = (int)(rRegEnMapa.x * fScalaBitmap);
		m_rRegEnMapa.y = (int)(rRegEnMapa.y * fScalaBitmap);
		m_rRegEnMapa.w = (int)(rRegEnMapa.w * fScalaBitmap);
		m_rRegEnMapa.h = (int)(rRegEnMapa.h * fScalaBitmap);
		m_fMinZ = fMinZ;
		m_fMaxZ = fMaxZ;
		m_fScalaBitmap = fScalaBitmap;
		// Rounding the bounds outward keeps converted depths within 0..65499: min 0.5 and max 10.2
		// give 65499/11 ≈ 5954.5. Equal whole-number bounds divide by zero and give infinity.
		m_fFactorConversionZ = 65499f / (math.ceil(m_fMaxZ) - math.floor(m_fMinZ));
		m_mMatrix = mMatrix;
		m_fDeltaZenY = fDeltaZenY * m_fFactorConversionZ;
		m_fDeltaZenX = fDeltaZenX * m_fFactorConversionZ;
		m_pBitmapZBuffer = new CBitmapRAW();
		m_pBitmapFondo = new CBitmapRAW();
		if (bAdicional)
		{
			m_pBitmapFondoAdicional = new CBitmapRAW();
		}
		else
		{
			m_pBitmapFondoAdicional = null;
		}
		// Slopes are kept as magnitudes, and one larger than the whole scale becomes 0.
		m_fDeltaZenY = math.abs(m_fDeltaZenY);
		m_fDeltaZenX = math.abs(m_fDeltaZenX);
		if (m_fDeltaZenY > 65499f)
		{
			m_fDeltaZenY = 0f;
		}
		if (m_fDeltaZenX > 65499f)
		{
			m_fDeltaZenX = 0f;
		}
		m_bOk = true;
		if (!IsOk())
		{
			m_pBitmapFondo = null;
			m_pBitmapFondoAdicional = null;
			m_pBitmapZBuffer = null;
		}
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	public void End()
	{
		// m_bOk is never cleared, so after End IsOk still reports true while the bitmap getters
		// return null.
		if (IsOk())
		{
			m_pBitmapFondo = null;
			m_pBitmapFondoAdicional = null;
			m_pBitmapZBuffer = null;
		}
	}

	public CContenedorMascarasGraficas GetContenedorMascaras(TRect rRegEnMapa, int iYHotSpot, uint uZ)
	{
		return null;
	}

	public void SetPivote(ref TVector2 vPivote)
	{
		m_vPivote = vPivote;
	}

	public TVector2 GetPivote()
	{
		return m_vPivote;
	}

	public TMatrix3 GetMatrix()
	{
		return m_mMatrix;
	}

	public TRect GetRegEnMapa()
	{
		return m_rRegEnMapa;
	}

	public float GetScalaBitmap()
	{
		return m_fScalaBitmap;
	}

	public float ConvertZFondo(float fZ)
	{
		// This conversion does not clamp, so depths outside min..max fall below 0 or above 65499.
		return (fZ - m_fMinZ) * m_fFactorConversionZ;
	}

	public float ConvertZ(float fZ)
	{
		// Depths at or past the maximum give 65500, just above the converted range. With min 0 and
		// max 10 the factor is 6549.9, so 5 maps to 32749.5 and 10 to 65500.
		if (fZ < m_fMaxZ)
		{
			return (fZ - m_fMinZ) * m_fFactorConversionZ;
		}
		return 65500f;
	}

	public CBitmapRAW GetBitmapFondo()
	{
		return m_pBitmapFondo;
	}

	public CBitmapRAW GetBitmapFondoAdicional()
	{
		return m_pBitmapFondoAdicional;
	}

	public CBitmapRAW GetBitmapZBuffer()
	{
		return m_pBitmapZBuffer;
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	private CBitmapRAW BitmapFondo()
	{
		return m_pBitmapFondo;
	}

	private CBitmapRAW BitmapFondoAdicional()
	{
		return m_pBitmapFondoAdicional;
	}

	private CBitmapRAW BitmapZBuffer()
	{
		return m_pBitmapZBuffer;
	}
}
