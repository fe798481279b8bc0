/// <summary>
/// Groups the delta masks of one scene volume for a camera and tracks the combined map region of
/// those masks. InitDelta must run first. IsOk depends only on a non-null volume, so a null pVol
/// makes InitDelta return 1.
/// </summary>
public class CMascarasVolumenCamara
{
	private CVolumenEscenario m_pVolumen;

	private uint m_nMascaras;

	private CMascaraGrafica[] m_papMascaras;

	private TRect m_rectMapa;

	private int m_camaeraIndex;

	public CMascarasVolumenCamara()
	{
		m_pVolumen = null;
	}

	public void CreateUnityObject()
	{
		// Uses the camera index that InitDelta stored, which is 0 until then.
		CollisionPrimitiveWrapper.Init(this, m_camaeraIndex);
	}

	public void UpdateUnityObject()
	{
	}

	public int InitDelta(CVolumenEscenario pVol, uint nMascaras, int aCameraIndex)
	{
		End();
		m_papMascaras = Arrays.NewArray<CMascaraGraficaDelta>(nMascaras);
		m_camaeraIndex = aCameraIndex;
		if (m_papMascaras != null)
		{
			m_pVolumen = pVol;
			m_nMascaras = nMascaras;
			GlobalMembers.SetRect(ref m_rectMapa, 0, 0, 0, 0);
		}
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	public void End()
	{
		if (IsOk())
		{
			m_papMascaras = null;
			m_pVolumen = null;
		}
	}

	public bool IsOk()
	{
		return m_pVolumen != null;
	}

	public TRect GetRectMapa()
	{
		return m_rectMapa;
	}

	public CVolumenEscenario GetVolumen()
	{
		return m_pVolumen;
	}

	public uint GetNumMascaras()
	{
		return m_nMascaras;
	}

	public CMascaraGrafica[] GetListaMascaras()
	{
		return m_papMascaras;
	}

	public CMascaraGrafica GetMascara(uint nMascara)
	{
		// With exactly one mask, any index returns mask 0.
		if (m_nMascaras != 1)
		{
			return m_papMascaras[nMascara];
		}
		return m_papMascaras[0];
	}

	public void RecalcRectMapa(int aCameraIndex)
	{
		if (IsOk() && m_nMascaras > 0)
		{
			if (m_nMascaras == 1)
			{
				m_rectMapa.CopyFrom(m_papMascaras[0].GetRegEnMapa());
			}
			else
			{
				m_rectMapa.CopyFrom(m_papMascaras[0].GetRegEnMapa());
			}
			// The region starts from mask 0's region and takes in each later region through
			// AddRect, so every element must be non-null.
			for (uint i = 1u; i < m_nMascaras; i++)
			{
				TRect regEnMapa = m_papMascaras[i].GetRegEnMapa();
				GlobalMembers.AddRect(ref m_rectMapa, m_rectMapa, regEnMapa);
			}
		}
	}

	public void EnableMasks()
	{
	}
}
