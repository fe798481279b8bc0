/*
 * Turns a CVentanaVisorMundo camera toward target rotation and inclination angles, a bounded step
 * per call. Init picks the target as the nearest preset camera of the viewer's scene, or from four
 * defaults 90 degrees apart at 40 degrees inclination. InitConAngDestino takes explicit targets
 * instead. Each Run adds m_fOffAcel to a shared step size capped at m_fAcclmax and moves each axis
 * by that many degrees in its nearer direction. An axis snaps onto its target once within 3
 * degrees, and Run returns true when both have snapped. Serialise stores targets, flags and
 * speeds, and SavEx reattaches the viewer, which is not saved.
 */
using System;

public class CCamaraGiroVisor
{
	//------------------------------------------------------------------------------
	// Publicas
	//------------------------------------------------------------------------------
	public CCamaraGiroVisor()
	{
		m_bOk = false;
	}

	//------------------------------------------------------------------------------
	public int Init(CVentanaVisorMundo pVentanaVisorMundo, float fOffAcel, float fAcclmax)
	{
		int iRes = 0;
		End();
		// BorraVars sets m_pVentanaVisorMundo to null, so it must run before the viewer is stored
		// on the next lines.
		BorraVars();

		m_fOffAcel = fOffAcel;
		m_fAcclmax = fAcclmax;
		m_pVentanaVisorMundo = pVentanaVisorMundo;

		// Needs m_pVentanaVisorMundo already set, because the search reads the viewer's camera
		// table and current angles.
		BuscaLaCamaraMasCercana(ref m_AnguloDestino, ref m_InclinacionDestino);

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
	public int InitConAngDestino(CVentanaVisorMundo pVentanaVisorMundo, float fOffAcel, float fAcclmax, TAngulo AngGiroDestino, TAngulo AngInclDestino)
	{
		int iRes = 0;

		End();
		BorraVars();

		m_fOffAcel = fOffAcel;
		m_fAcclmax = fAcclmax;
		m_pVentanaVisorMundo = pVentanaVisorMundo;

		// Unlike Init, no preset search is made here; the camera heads straight for the given
		// angles.
		m_AnguloDestino.CopyFrom(AngGiroDestino);
		m_InclinacionDestino.CopyFrom(AngInclDestino);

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
		return (RunTiendeAAngulo());
	}

	//------------------------------------------------------------------------------
	public bool RunTiendeAAngulo()
	{
		// The step grows each call and is shared by both axes. For example, OffAcel 0.5 with a
		// maximum of 2 gives steps of 0.5, 1, 1.5, 2, 2 degrees.
		m_fAcel += m_fOffAcel;
		if (m_fAcel > m_fAcclmax)
		{
			m_fAcel = m_fAcclmax;
		}

		// The current angle is read from the viewer on every call, so any change made to the
		// viewer elsewhere is taken into account.
		TAngulo AngGiroActual = m_pVentanaVisorMundo.GetGiro();
		TAngulo Modulo;

		if (!m_bGiroCompleto)
		{
			// If the absolute distance is 3 degrees or less, the axis snaps to the target and is
			// flagged complete. Later calls then skip this axis.
			float fDistancia = Math.Abs(m_AnguloDestino.GetDistancia(AngGiroActual).GetGrados());
			if (fDistancia > 3.0f)
			{
				// When the remaining distance is below this call's step, the axis lands exactly on
				// the target instead of overshooting. It is flagged complete on the next call,
				// when the distance is 0. For example, distance 5 with step 6 copies the target
				// now and sets the flag next time.
				if (fDistancia < m_fAcel)
				{
					AngGiroActual.CopyFrom(m_AnguloDestino);
				}
				else
				{
					Modulo = new TAngulo();
					Modulo.SetGrados(m_fAcel);

					// The step is added or subtracted according to which direction
					// SentidoPositivoMasCercano reports as nearer to the target.
					if (AngGiroActual.SentidoPositivoMasCercano(m_AnguloDestino))
					{
						AngGiroActual.SetSuma(AngGiroActual, Modulo);
					}
					else
					{
						AngGiroActual.SetResta(AngGiroActual, Modulo);
					}
				}
			}
			else
			{
				AngGiroActual.CopyFrom(m_AnguloDestino);
				m_bGiroCompleto = true;
			}
		}

		// Inclination follows the same rules as rotation, using the same step size.
		TAngulo AngInclinacionActual = m_pVentanaVisorMundo.GetInclinacion();

		if (!m_bInclinacionCompleto)
		{
			float fDistancia = Math.Abs(m_InclinacionDestino.GetDistancia(AngInclinacionActual).GetGrados());
			if (fDistancia > 3.0f)
			{
				if (fDistancia < m_fAcel)
				{
					AngInclinacionActual.CopyFrom(m_InclinacionDestino);
				}
				else
				{
					Modulo = new TAngulo();
					Modulo.SetGrados(m_fAcel);

					if (AngInclinacionActual.SentidoPositivoMasCercano(m_InclinacionDestino))
					{
						AngInclinacionActual.SetSuma(AngInclinacionActual, Modulo);
					}
					else
					{
						AngInclinacionActual.SetResta(AngInclinacionActual, Modulo);
					}
				}
			}
			else
			{
				AngInclinacionActual.CopyFrom(m_InclinacionDestino);
				m_bInclinacionCompleto = true;
			}
		}

		// Both angles are written back in one call, even when one or both axes are already
		// complete.
		m_pVentanaVisorMundo.Gira_Inclina(AngGiroActual, AngInclinacionActual);

		// Returns true only after both axes have been snapped inside the 3-degree window.
		return (m_bGiroCompleto && m_bInclinacionCompleto);
	}

	//------------------------------------------------------------------------------
	public int SavEx(ISavRW _pRW, CVentanaVisorMundo pVentanaVisorMundo)
	{
		// The viewer is not part of the saved data. On reading it is taken from the argument; on
		// writing the argument is not used.
		Serialise(_pRW);

		if (_pRW.IsReading())
		{
			m_pVentanaVisorMundo = pVentanaVisorMundo;
		}

		return (0);
	}

	//------------------------------------------------------------------------------
	public int Serialise(ISavRW _pRW)
	{
		// On reading, BorraVars resets every field first, so an object saved with m_bOk false
		// loads with default targets and zero step.
		if (_pRW.IsReading())
		{
			BorraVars();
		}

		m_bOk = _pRW.savType(m_bOk);

		if (m_bOk)
		{
			// The read and write paths share this field order, so the order defines the saved
			// layout.
			m_AnguloDestino			= _pRW.savType(m_AnguloDestino);
			m_bGiroCompleto			= _pRW.savType(m_bGiroCompleto);
			m_bInclinacionCompleto	= _pRW.savType(m_bInclinacionCompleto);
			m_InclinacionDestino	= _pRW.savType(m_InclinacionDestino);
			m_fOffAcel				= _pRW.savType(m_fOffAcel);
			m_fAcclmax				= _pRW.savType(m_fAcclmax);
			m_fAcel					= _pRW.savType(m_fAcel);
		}

		return (0);
	}

	//------------------------------------------------------------------------------
	// Privadas
	//------------------------------------------------------------------------------
	private void BuscaLaCamaraMasCercana(ref TAngulo pAnguloDestino, ref TAngulo pInclinacionDestino)
	{
		// Establece las camaras predeterminadas, que en el caso de no haber camaras para el
		// escenario, sera esta tabla la que se utilice
		CDescEscenario.TInfoAnguloCamaras[] CamarasPorDefecto =
		{
			new CDescEscenario.TInfoAnguloCamaras() { fAngulo = 0.0f,    fInclinacion = 40.0f },
			new CDescEscenario.TInfoAnguloCamaras() { fAngulo = 90.0f,   fInclinacion = 40.0f },
			new CDescEscenario.TInfoAnguloCamaras() { fAngulo = 180.0f,  fInclinacion = 40.0f },
			new CDescEscenario.TInfoAnguloCamaras() { fAngulo = 270.0f,  fInclinacion = 40.0f }
		};

		// Busca el numero de camaras del escenario actual.Si no hay nungun, entonces utilizara las camaras predeterminadas
		int iNumCamaras = m_pVentanaVisorMundo.GetNumAnguloCamaras();
		CDescEscenario.TInfoAnguloCamaras[] pInfoAnguloCamaras = null;

		// A scene that reports zero cameras uses the four default presets.
		if (iNumCamaras == 0)
		{
			iNumCamaras = 4;
			pInfoAnguloCamaras = CamarasPorDefecto;
		}
		else
		{
			pInfoAnguloCamaras = m_pVentanaVisorMundo.GetTablaAnguloCamaras();
		}

		// Obtiene los angulos del angulo actual
		TAngulo AngGiroActual = m_pVentanaVisorMundo.GetGiro();
		TAngulo AngInclinacionActual = m_pVentanaVisorMundo.GetInclinacion();

		// Comprueba cada posible posicion de camara y busca la mas cercana
		int AnguloDestino = 0;
		bool bCamaraEncontrada = false;
		// 720 is the starting minimum. The first preset whose summed distance falls below it
		// becomes the candidate.
		float AnguloMenor = 720.0f;

		// The loop stops early once the camera is found sitting exactly on a preset.
		for (int a = 0; a < iNumCamaras && !bCamaraEncontrada; a++)
		{
			// Carga los angulos de la posicion de la camara
			TAngulo Angulo = TAngulo.MakeAnguloGrados(pInfoAnguloCamaras[a].fAngulo);
			TAngulo Inclinacion = TAngulo.MakeAnguloGrados(pInfoAnguloCamaras[a].fInclinacion);

			float Distancia1 = Math.Abs(AngGiroActual.GetDistancia(Angulo).GetGrados());
			float Distancia2 = Math.Abs(AngInclinacionActual.GetDistancia(Inclinacion).GetGrados());

			// Exact equality on both axes moves the target to the next preset, wrapping after the
			// last one. With the defaults, a camera at 90/40 targets preset 2 (180/40), and a
			// camera at 270/40 wraps to preset 0.
			if (Distancia1 == 0.0f && Distancia2 == 0.0f)
			{
				// The chosen index always stays in 0..iNumCamaras-1, so the viewer's table must
				// hold at least GetNumAnguloCamaras entries.
				AnguloDestino = (a + 1);
				if (AnguloDestino >= iNumCamaras)
				{
					AnguloDestino = 0;
				}
				bCamaraEncontrada = true;
			}
			else if (Distancia1 + Distancia2 < AnguloMenor)
			{
				// The test is strict, so on equal sums the earlier preset is kept.
				AnguloMenor = Distancia1 + Distancia2;
				AnguloDestino = a;
			}
		}

		// Devuelve el angulo de camara deseado
		pAnguloDestino = TAngulo.MakeAnguloGrados(pInfoAnguloCamaras[AnguloDestino].fAngulo);
		pInclinacionDestino = TAngulo.MakeAnguloGrados(pInfoAnguloCamaras[AnguloDestino].fInclinacion);
	}

	//------------------------------------------------------------------------------
	private void BorraVars()
	{
		// The default targets are 0 degrees rotation and 40 inclination, the same as default
		// preset 0.
		m_AnguloDestino.SetGrados(0.0f);
		m_InclinacionDestino.SetGrados(40.0f);
		m_pVentanaVisorMundo = null;
		m_fAcel = 0.0f;

		// Clearing both flags lets Run move the axes again after a reset or a load.
		m_bGiroCompleto = false;
		m_bInclinacionCompleto = false;
	}

	//------------------------------------------------------------------------------
	private void LiberaVars()
	{

	}

	//------------------------------------------------------------------------------
	// Variables privadas
	//------------------------------------------------------------------------------
	private bool m_bOk;
	private CVentanaVisorMundo m_pVentanaVisorMundo;

	private TAngulo m_AnguloDestino;
	private TAngulo m_InclinacionDestino;

	private bool m_bGiroCompleto;
	private bool m_bInclinacionCompleto;

	/// <summary>
	/// m_fOffAcel is the per-call growth of the step, m_fAcclmax caps the step, and m_fAcel is the
	/// current step in degrees.
	/// </summary>
	private float m_fOffAcel;
	private float m_fAcclmax;
	private float m_fAcel;
}
