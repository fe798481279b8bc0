using System;

/// <summary>
/// Pans the world viewer toward a map point or keeps it following a creature, accelerating up to a
/// cap.
/// </summary>
public class CCamaraMovimientoVisor
{
	//------------------------------------------------------------------------------
	// Publicas
	//------------------------------------------------------------------------------
	public CCamaraMovimientoVisor()
	{
		m_bOk = false;
	}

	//------------------------------------------------------------------------------
	public int Init(CVentanaVisorMundo pVentanaVisorMundo, TVector2 PosMapa, float fOffAcel, float fAcclmax)
	{
		int iRes = 0;
		End();
		BorraVars();

		m_PosMapa = PosMapa;
		m_pVentanaVisorMundo = pVentanaVisorMundo;
		m_fOffAcel = fOffAcel;
		m_fAcclmax = fAcclmax;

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
	public int Init(CVentanaVisorMundo pVentanaVisorMundo, CBicho pBicho, float fOffAcel, float fAcclmax)
	{
		int iRes = 0;
		End();
		BorraVars();

		CTransformacionMundo pTransformacion = pVentanaVisorMundo.GetTransformacionMundo();

		TVector2 PosMapa = new TVector2();
		// The creature's world position is converted to map coordinates once here; Run
		// recalculates it while following.
		pTransformacion.MundoAMapa(ref PosMapa, pBicho.GetPos());

		m_pBicho = pBicho;
		m_PosMapa = PosMapa;
		m_pVentanaVisorMundo = pVentanaVisorMundo;
		m_fOffAcel = fOffAcel;
		m_fAcclmax = fAcclmax;

		if (iRes != 0)
		{
			LiberaVars();
		}
		else
		{
			m_bOk = true;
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

		// While the inactivity timer counts down, the camera does not move at all.
		if (m_iTimerInactiva > 0)
			m_iTimerInactiva--;

		// A followed creature in another scenario is handled even while the timer is still
		// running.
		if (m_iTimerInactiva == 0 || (m_pBicho != null && m_pVentanaVisorMundo.GetEscenario() != m_pBicho.m_nEscenario))
		{
			if (m_pBicho != null)
			{
				TVector3 Pos = m_pBicho.GetPos();
				if (m_pBicho.GetVolColision() != null)
				{       // Miramos el robot un poquito mas arriba.
					// Creatures with a collision volume are aimed 25 units higher so the view
					// centres on the body, not the feet.
					Pos.z += 25.0f;
				}

				// El cora los visores mundo 3d con los escenarios que son hijos de
				// un escenario que tiene informacion de camaras hace que estos
				// escenarios tb apunten al padre.A la hora de ver el rejilla es porque
				// miran a sus camaras, con lo cual esto no ocurria cuando el escenario
				// no tenia padre, asique poner el escenario a la fuerza es como si le
				// indicaramos la camara del padre.

				if (m_pVentanaVisorMundo.GetEscenario() == m_pBicho.m_nEscenario)
				{
					CTransformacionMundo TranformacionMundo = m_pVentanaVisorMundo.GetTransformacionMundo();

					TVector2 PosMapa = new TVector2();
					TranformacionMundo.MundoAMapa(ref PosMapa, Pos);
					this.m_PosMapa = PosMapa;

					RunTiendeAPunto();
				}
				else
				{
					int nIndEscenario = m_pBicho.m_nEscenario;

					CDescEscenario pDescEscenario = Misc.GetDescEscenario(nIndEscenario);
					if (pDescEscenario != null && pDescEscenario.GetTieneEscenarioPadre())
					{
						if (pDescEscenario.GetIndiceEscenarioPadre() != m_pVentanaVisorMundo.GetEscenario())
						{
							// When the creature's parent scenario differs from the viewer's, the
							// viewer switches to the parent so its cameras are used.
							m_pVentanaVisorMundo.SetEscenario((int)pDescEscenario.GetIndiceEscenarioPadre(), Pos, -1, float.MaxValue, float.MaxValue, 1, TVectorI2.Invalid, false);
						}
						else
						{
							CTransformacionMundo TranformacionMundo = m_pVentanaVisorMundo.GetTransformacionMundo();

							TVector2 PosMapa = new TVector2();
							TranformacionMundo.MundoAMapa(ref PosMapa, Pos);
							this.m_PosMapa = PosMapa;

							RunTiendeAPunto();
						}
					}
					else
					{
						// A creature in a scenario without a parent makes the viewer switch
						// straight to that scenario.
						m_pVentanaVisorMundo.SetEscenario(nIndEscenario, Pos, -1, float.MaxValue, float.MaxValue, 1, TVectorI2.Invalid, false);
					}
				}

				// Following never reports arrival, so the caller keeps this camera running.
				bHemosLLegado = false;
			}
			else
			{
				bHemosLLegado = RunTiendeAPunto();
			}
		}

		return (bHemosLLegado);
	}

	//------------------------------------------------------------------------------
	public bool RunTiendeAPunto()
	{
		bool bHaLlegado = false;

		float Zoom = m_pVentanaVisorMundo.GetZoom();
		TVector2 NuevaPos = new TVector2();
		TVector2 PosCamara = new TVector2();

		m_pVentanaVisorMundo.GetOffsetCenter(ref PosCamara);

		TVector2 Dif = new TVector2();
		GlobalMembers.SubVector(ref Dif, m_PosMapa, PosCamara);
		float fModulo = GlobalMembers.ModVector(Dif);

		if (fModulo > 3.0f)
		{
			// Acelera y frena, pero siempre positivo.
			m_fAcel += m_fOffAcel;
			if (m_fAcel > m_fAcclmax)
			{
				m_fAcel = m_fAcclmax;
			}

			// When the remaining distance is less than one step the camera jumps to the point and
			// reports arrival.
			if (fModulo < m_fAcel)
			{
				NuevaPos = m_PosMapa;
				YaHemosLlegadoCompruebaAceleracion();
				bHaLlegado = true;
			}
			else
			{
				// Moves m_fAcel units along the direction to the target, e.g. 20 units away at
				// speed 4 moves one fifth of the way.
				GlobalMembers.AddScaledVector(ref NuevaPos, PosCamara, Dif, m_fAcel / fModulo);
			}
		}
		else
		{
			NuevaPos = m_PosMapa;
			YaHemosLlegadoCompruebaAceleracion();
			bHaLlegado = true;
		}

		// Hace el movimiento en la ventana
		TVector2 VectorMovimiento = new TVector2();
		GlobalMembers.SubVector(ref VectorMovimiento, NuevaPos, PosCamara);

		// Calcular si se esta saliendo de los limites, y en este caso igualarlo
		bool bCalcularMovimientoUnicamenteSiExisteEscenarioConListaCaja;
		if (EsUnaCamaraQueSigueAUnBicho())
		{
			bCalcularMovimientoUnicamenteSiExisteEscenarioConListaCaja = m_pVentanaVisorMundo.EscenarioActualTieneCamarasAutomaticas();
		}
		else
		{
			bCalcularMovimientoUnicamenteSiExisteEscenarioConListaCaja = true;
		}

		// Movements under 0.001 on an axis are dropped so tiny float noise does not count as
		// moving.
		if (Math.Abs(VectorMovimiento.x) < 0.001f)
		{
			VectorMovimiento.x = 0.0f;
		}

		if (Math.Abs(VectorMovimiento.y) < 0.001f)
		{
			VectorMovimiento.y = 0.0f;
		}

		if (VectorMovimiento.x != 0.0f || VectorMovimiento.y != 0.0f)
		{
			TVector2 OffsetActual = new TVector2();
			m_pVentanaVisorMundo.GetOffset(ref OffsetActual);
			m_pVentanaVisorMundo.HazScroll(VectorMovimiento, true);

			TVector2 OffsetDespuesDeScroll = new TVector2();
			m_pVentanaVisorMundo.GetOffset(ref OffsetDespuesDeScroll);

			// If scrolling changed nothing, the view hit a limit and the move counts as arrival,
			// so the camera does not push forever.
			if (OffsetActual.x == OffsetDespuesDeScroll.x && OffsetActual.y == OffsetDespuesDeScroll.y)
			{
				VectorMovimiento = TVector2.Zero;
			}
		}

		if (VectorMovimiento.x == 0.0f && VectorMovimiento.y == 0.0f)
		{
			YaHemosLlegadoCompruebaAceleracion();
			bHaLlegado = true;
		}

		return (bHaLlegado);
	}

	//------------------------------------------------------------------------------
	public int SavEx(ISavRW _pRW, CVentanaVisorMundo pVentanaVisorMundo)
	{
		int iRet = Serialise(_pRW);

		if (_pRW.IsReading())
		{
			m_pVentanaVisorMundo = pVentanaVisorMundo;
		}

		return (iRet);
	}

	//------------------------------------------------------------------------------
	public bool EsUnaCamaraQueSigueAUnBicho()
	{
		if (m_pBicho == null)
		{
			return (false);
		}
		return (true);
	}

	//------------------------------------------------------------------------------
	public TVector3 GetPosBichoDondeCentra()
	{
		// Requires a followed creature; m_pBicho is null for point cameras.
		TVector3 Pos = m_pBicho.GetPos();
		if (m_pBicho.GetVolColision() != null)
		{       // Miramos el robot un poquito mas arriba.
			Pos.z += 25.0f;
		}

		return (Pos);
	}

	/// <summary>
	/// Esta función devuelve el bicho al que está mirando la cámara.
	/// </summary>
	/// <returns>El bicho al que está mirando la cámara. O null si no está mirando a una bicho.</returns>
	public CBicho GetBicho() { return m_pBicho; }

	/// <summary>
	/// Esta función cambia la posicion actual en la que mira la cámara.
	/// </summary>
	/// <param name="PosMapa">La nueva posición a la que debe mirar la cámara.</param>
	public void UpdatePos(TVector2 PosMapa) { m_PosMapa = PosMapa; }

	/// <summary>
	/// Esta función Detiene la actualización de la pos durante un rato.
	/// </summary>
	public void MantenteInactivaDuranteUnRato()
	{
		// Pauses tracking for 10 calls to Run and restarts speed from zero afterwards.
		m_iTimerInactiva = 10;
		m_fAcel = 0.0f;
	}

	//------------------------------------------------------------------------------
	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}

		m_bOk = _pRW.savType(m_bOk);

		if (m_bOk)
		{
			// The creature is saved as a reference and not as a copy.
			m_pBicho = _pRW.savPtr(m_pBicho);
			m_PosMapa = _pRW.savType(m_PosMapa);
			m_iTimerInactiva = _pRW.savType(m_iTimerInactiva);
			m_fOffAcel = _pRW.savType(m_fOffAcel);
			m_fAcclmax = _pRW.savType(m_fAcclmax);
			m_fAcel = _pRW.savType(m_fAcel);
		}

		return (0);
	}

	//------------------------------------------------------------------------------
	// PRIVATE FUNCTIONS
	//------------------------------------------------------------------------------
	private void YaHemosLlegadoCompruebaAceleracion()
	{
		if (m_pBicho == null)
		{
			// Only a point camera resets its speed on arrival; a following camera keeps its speed
			// so it does not restart slow each frame.
			m_fAcel = 0.0f;
		}
	}

	//------------------------------------------------------------------------------
	private void BorraVars()
	{
		m_PosMapa = TVector2.Zero;
		m_pVentanaVisorMundo = null;
		m_fAcel = 0.0f;
		m_pBicho = null;

		m_iTimerInactiva = 0;
	}

	//------------------------------------------------------------------------------
	private void LiberaVars()
	{
	}

	//------------------------------------------------------------------------------
	// Variables privadas
	//------------------------------------------------------------------------------
	private bool m_bOk;
	private CBicho m_pBicho;
	private TVector2 m_PosMapa;
	private CVentanaVisorMundo m_pVentanaVisorMundo;
	private int m_iTimerInactiva;

	private float m_fOffAcel;
	private float m_fAcclmax;
	private float m_fAcel;
}
