/// <summary>
/// Drives a viewer's zoom downward over several calls by dividing by m_fFactor, so the factor must
/// not be zero. Counted mode, set by Init, applies m_nVeces divided values and then m_fZoomFinal on
/// the following painted call. Factor-only mode, set by Init_SoloConFactor, divides until the value
/// is no longer above m_fZoomFinal, then applies the final value. A call where the viewer cannot
/// paint changes no state and returns false.
/// </summary>
public class CCamaraZoomOut
{
	//------------------------------------------------------------------------------
	// Publicas
	//------------------------------------------------------------------------------
	public CCamaraZoomOut()
	{
		m_bOk = false;
	}

	//------------------------------------------------------------------------------
	public int Init(CVentanaVisorMundo pVentanaVisorMundo, float fZoomInicio, float fZoomFinal, float fFactor, int nVeces, CVentanaVisorMundo.TTipoZoom Tipo)
	{
		int iRes = 0;
		End();
		BorraVars();

		m_fZoomActual = fZoomInicio;
		m_fZoomFinal = fZoomFinal;
		m_fFactor = fFactor;
		m_nVeces = nVeces;
		m_Tipo = Tipo;
		m_bSoloConFactor = false;
		m_pVentanaVisorMundo = pVentanaVisorMundo;

		// Lo ponemos OK
		if (iRes == 0)
		{
			m_bOk = true;
		}
		else
		{
			LiberaVars();
		}

		if (!IsOk())
		{
			return (1);
		}

		return (0);
	}

	// El zoom que se pasa es en función del zoom actual.
	//------------------------------------------------------------------------------
	public int Init_SoloConFactor(CVentanaVisorMundo pVentanaVisorMundo, float fZoomInicio, float fZoomFinal, float fFactor, CVentanaVisorMundo.TTipoZoom Tipo)
	{
		int iRes = 0;
		End();
		// In factor-only mode m_nVeces stays at the 0 left by BorraVars and is never read.
		BorraVars();

		m_fZoomActual = fZoomInicio;
		m_fZoomFinal = fZoomFinal;
		m_fFactor = fFactor;
		m_Tipo = Tipo;

		m_bSoloConFactor = true;
		m_pVentanaVisorMundo = pVentanaVisorMundo;

		// Lo ponemos OK
		if (iRes == 0)
		{
			m_bOk = true;
		}
		else
		{
			LiberaVars();
		}

		if (!IsOk())
		{
			return (1);
		}

		return (0);
	}

	//------------------------------------------------------------------------------
	public void End()
	{
		if (m_bOk)
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	//------------------------------------------------------------------------------
	public bool IsOk()
	{ return (m_bOk); }

	//------------------------------------------------------------------------------
	public bool Run()
	{
		bool bHemosLLegado = false;
		if (!m_bSoloConFactor)
		{
			m_pVentanaVisorMundo.SetEsperarFondoDisponible(true);
			// Steps happen only on calls where the viewer can paint. Otherwise the counter and
			// current zoom wait unchanged.
			if (m_pVentanaVisorMundo.SePuedePintarElVisorMundo())
			{
				float fMul = 1.0f;
				// For example, start 8, factor 2 and nVeces 3 apply 4, 2, then 1. The fourth
				// painted call applies m_fZoomFinal and reports done.
				if (m_nVeces != 0)
				{
					m_fZoomActual /= m_fFactor;
					fMul = m_fZoomActual;
				}
				else
				{
					bHemosLLegado = true;
					fMul = m_fZoomFinal;
				}
				// The counter drops on both branches.
				m_nVeces--;

				m_pVentanaVisorMundo.UserZoom(fMul);
			}
		}
		else
		{
			m_pVentanaVisorMundo.SetEsperarFondoDisponible(true);
			if (m_pVentanaVisorMundo.SePuedePintarElVisorMundo())
			{
				float fMul = 1.0f;
				// For example, start 4, factor 2 and final 1.5 apply 2. The next value, 1, is not
				// above 1.5, so 1.5 is applied and the call returns true.
				m_fZoomActual /= m_fFactor;
				if (m_fZoomActual > m_fZoomFinal)
				{
					fMul = m_fZoomActual;
				}
				else
				{
					bHemosLLegado = true;
					fMul = m_fZoomFinal;
				}

				m_pVentanaVisorMundo.UserZoom(fMul);
			}
		}

		return (bHemosLLegado);
	}

	// Esta función devuelve cuanto es el zoom que le queda por aplicar.
	//------------------------------------------------------------------------------
	public float GetZoomFinal()
	{
		// This is the target given at Init; Run leaves it untouched.
		return (m_fZoomFinal);
	}

	//------------------------------------------------------------------------------
	// Esta función devuelve el tipo de zoom que se le ha aplicado a este movimiento de cámara.
	public CVentanaVisorMundo.TTipoZoom GetTipoZoom()
	{
		return (m_Tipo);
	}

	//------------------------------------------------------------------------------
	// Privadas
	//------------------------------------------------------------------------------
	private void BorraVars()
	{
		// m_Tipo and the viewer are left as they are here, since each Init sets them.
		m_nVeces = 0;
		m_fZoomActual = 0.0f;
		m_fZoomFinal = 0.0f;
		m_fFactor = 0.0f;
		m_bSoloConFactor = false;
	}

	//------------------------------------------------------------------------------
	private void LiberaVars()
	{

	}

	//------------------------------------------------------------------------------
	// Variables privadas
	//------------------------------------------------------------------------------
	private bool m_bOk;

	private CVentanaVisorMundo.TTipoZoom m_Tipo;

	private int m_nVeces;
	private float m_fZoomActual;
	private float m_fZoomFinal;
	private float m_fFactor;

	private CVentanaVisorMundo m_pVentanaVisorMundo;

	private bool m_bSoloConFactor;
}
