/// <summary>
/// Adapts the generic animator interface to a human soldier: Init creates a CFiltroSoldado, and
/// head-look, lean, hunch and Z-axis turn requests are forwarded to it. Each setter drives the
/// soldier filter at once and also records its values plus a bit in m_FlagsModificadoresFiltro,
/// because the filter itself is not saved. Serialise writes or reads that recorded state, and on
/// load miSav builds a fresh filter and replays only the settings whose flag is set. Init must run
/// before any setter, since the setters use m_pFiltroSoldado without a null check; only the model
/// hook-up methods tolerate a missing filter.
/// </summary>
public class CFiltroAnimadorHumano : CFiltroAnimador
{
	CFiltroSoldado		m_pFiltroSoldado;
	/// <summary>
	/// Bit set of TFlagsModificadoresFiltro values that tells miSav which recorded settings to
	/// reapply after loading; BorraVars does not clear it.
	/// </summary>
	CFlags				m_FlagsModificadoresFiltro =  new CFlags();
	bool				m_bInhibeAngulaCabeza;
	TVector3			m_VecTargetAngulaCabezaHaciaPunto;
	TAngulo				m_AngAngulaCabeza;
	float				m_fAngleInclinacionHumano;
	float				m_fAngleInclinacionHumanoEnVehiculo_Alfa;
	float				m_fAngleInclinacionHumanoEnVehiculo_Beta;
	float				m_fAngleEncorvamientoPiernas;
	float				m_fAngleEncorvamientoBrazos;
	float				m_fInclinacionMultiplePiernas;
	float				m_fInclinacionMultipleTronco;
	/// <summary>
	/// True while IniciaMirar has been called without a matching TerminaMirar; both head setters
	/// check it so the filter is started and stopped only once per capture.
	/// </summary>
	bool				m_bCabezaCapturada;
	TVector3								m_v3EjeZ;
	TAngulo									m_AnguloGiroEjeZ;

	/// <summary>
	/// Power-of-two values so several can be held at once in the CFlags bit set; the three lean
	/// setters keep their lean flags mutually exclusive.
	/// </summary>
	private enum TFlagsModificadoresFiltro
	{
		FMF_CABEZAHACIAPUNTO			= 1,
		FMF_CABEZAHACIAANGULO			= 2,
		FMF_INCLINACION					= 4,
		FMF_INCLINACIONENVEHICULO		= 8,
		FMF_INCLINACIONMULTIPLE			= 16,
		FMF_ENCORVAMIENTO				= 32,
		FMF_SETEJEGIROZ					= 64,
	};

	public CFiltroAnimadorHumano():base()
	{
	}

	/// <summary>
	/// End runs first so a repeated Init drops the previous filter, and BorraVars resets the
	/// recorded values before base.Init, where a zero return means success. Returns 0 when IsOk
	/// holds afterwards and 1 otherwise.
	/// </summary>
	public override int Init(CInfoAnim	pInfoAnim)
	{

		int iRes=0;
		End();
		BorraVars();
		if (base.Init(pInfoAnim)==0)
		{

			m_pFiltroSoldado = new CFiltroSoldado();
			m_pFiltroSoldado.Init();
			
			if (iRes!=0)
			{
				LiberaVars();
				base.End();
			}
		}

		if (IsOk()==false)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// The filter is released only when IsOk reports an initialised animator; afterwards GetFiltro
	/// returns null.
	/// </summary>
	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public override CFiltroInfoRotacional GetFiltro()
	{
		return m_pFiltroSoldado;
	}


	/// <summary>
	/// Turning inhibition on releases any captured head through the point setter, which clears both
	/// head flags; turning it off does not recapture the head.
	/// </summary>
	public override void SetInhibeAngulaCabeza(bool bInhibeAngulaCabeza)
	{
		m_bInhibeAngulaCabeza = bInhibeAngulaCabeza;
		
		if (m_bInhibeAngulaCabeza)
		{
			SetAngulaCabezaHaciaPunto(false, TVector3.Zero);
		}
	}

////////////////////////////////////////
//									  //
//	    SETTERS FILTROS			      //
//									  //
////////////////////////////////////////
	public override void SetAngulaCabezaHaciaPunto(bool bQuiere, TVector3 pvecTarget)
	{
		// This branch needs inhibition off and bQuiere true. The target point is only stored and
		// flagged here; the soldier filter receives just IniciaMirar.
		if ((!m_bInhibeAngulaCabeza)&(bQuiere))
		{
			if (!m_bCabezaCapturada)
			{
				m_pFiltroSoldado.IniciaMirar();
				m_bCabezaCapturada = true;
			}
			m_VecTargetAngulaCabezaHaciaPunto = pvecTarget;
			m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_CABEZAHACIAPUNTO);
		}
		else
		{
			// Releasing clears both head flags, so it also cancels an angle set through
			// SetAngulaCabeza; when nothing is captured the call changes nothing.
			if (m_bCabezaCapturada)
			{
				m_pFiltroSoldado.TerminaMirar();
				m_bCabezaCapturada = false;
				
				m_VecTargetAngulaCabezaHaciaPunto = TVector3.Zero;
				m_FlagsModificadoresFiltro.Clear((uint)TFlagsModificadoresFiltro.FMF_CABEZAHACIAPUNTO);
				m_FlagsModificadoresFiltro.Clear((uint)TFlagsModificadoresFiltro.FMF_CABEZAHACIAANGULO);
			}
		}
	}

	public override void SetAngulaCabeza(bool bQuiere, TAngulo Ang)
	{
		if ((!m_bInhibeAngulaCabeza)&(bQuiere))
		{
			if (!m_bCabezaCapturada)
			{
				m_pFiltroSoldado.IniciaMirar();
				m_bCabezaCapturada = true;
			}
			// The angle goes to the filter immediately, and a copy is kept for miSav to replay.
			m_pFiltroSoldado.MiraAAngulo(Ang);
			m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_CABEZAHACIAANGULO);
			m_AngAngulaCabeza.CopyFrom(Ang);
		}
		else
		{
			// Releasing here clears only the angle flag, leaving the point flag as it was.
			if (m_bCabezaCapturada)
			{
				m_pFiltroSoldado.TerminaMirar();
				m_bCabezaCapturada = false;
				m_FlagsModificadoresFiltro.Clear((uint)TFlagsModificadoresFiltro.FMF_CABEZAHACIAANGULO);
				m_AngAngulaCabeza.SetZero();
			}
		}
	}

	public override void SetInclinacionHumano(float fAngle)
	{
		// Clearing the vehicle and multiple lean flags keeps at most one lean mode flagged, so
		// miSav replays only the one chosen last.
		m_FlagsModificadoresFiltro.Clear((uint)TFlagsModificadoresFiltro.FMF_INCLINACIONENVEHICULO);
		m_FlagsModificadoresFiltro.Clear((uint)TFlagsModificadoresFiltro.FMF_INCLINACIONMULTIPLE);

		// A zero angle clears the flag but is still passed to the filter: SetInclinacionHumano(0)
		// sends 0, and nothing is replayed on load.
		if (fAngle!=0)
		{
			m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_INCLINACION);
		}
		else
		{
			m_FlagsModificadoresFiltro.Clear((uint)TFlagsModificadoresFiltro.FMF_INCLINACION);
		}

		m_pFiltroSoldado.SetInclinacion(fAngle);
		m_fAngleInclinacionHumano = fAngle;
	}

	public override void SetEncorvamientoHumano(float fPiernas, float fBrazos)
	{
		// The flag is only set here, never cleared: after (0.3, 0) then (0, 0) it stays set and
		// miSav replays the stored zeros.
		if ((fPiernas!=0)||(fBrazos!=0))
		{
			m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_ENCORVAMIENTO);
		}

		m_pFiltroSoldado.SetEncorvamiento(fPiernas, fBrazos);
		m_fAngleEncorvamientoPiernas = fPiernas;
		m_fAngleEncorvamientoBrazos = fBrazos;
	}

	public override void SetInclinacionHumanoEnVehiculo(float fAlfa, float fBeta)
	{
		// Same exclusion as the other lean setters; the flag is set when either angle is non-zero.
		m_FlagsModificadoresFiltro.Clear((uint)TFlagsModificadoresFiltro.FMF_INCLINACION);
		m_FlagsModificadoresFiltro.Clear((uint)TFlagsModificadoresFiltro.FMF_INCLINACIONMULTIPLE);
		
		if ((fAlfa!=0)||(fBeta!=0))
		{
			m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_INCLINACIONENVEHICULO);
		}
		else
		{
			m_FlagsModificadoresFiltro.Clear((uint)TFlagsModificadoresFiltro.FMF_INCLINACIONENVEHICULO);
		}
		m_pFiltroSoldado.SetInclinacionEnVehiculo(fAlfa, fBeta);
		
		m_fAngleInclinacionHumanoEnVehiculo_Alfa = fAlfa;
		m_fAngleInclinacionHumanoEnVehiculo_Beta = fBeta;
	}

	public override void SetInclinacionMultipleHumano(float fInclinacionPiernas, float fInclinacionTronco)
	{
		// Same exclusion as the other lean setters; the flag is set when either value is non-zero.
		m_FlagsModificadoresFiltro.Clear((uint)TFlagsModificadoresFiltro.FMF_INCLINACION);
		m_FlagsModificadoresFiltro.Clear((uint)TFlagsModificadoresFiltro.FMF_INCLINACIONENVEHICULO);

		if ((fInclinacionPiernas!=0)||(fInclinacionTronco!=0))
		{
			m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_INCLINACIONMULTIPLE);
		}
		else
		{
			m_FlagsModificadoresFiltro.Clear((uint)TFlagsModificadoresFiltro.FMF_INCLINACIONMULTIPLE);
		}
		
		m_pFiltroSoldado.SetInclinacionMultiple(fInclinacionPiernas, fInclinacionTronco);
		m_fInclinacionMultiplePiernas = fInclinacionPiernas;
		m_fInclinacionMultipleTronco = fInclinacionTronco;
		
		// The single lean angle is reset here. The leg and trunk values are kept for miSav.
		m_fAngleInclinacionHumano = 0;
	}

	/// <summary>
	/// The axis point is kept for miSav and flagged; QuitaEjeGiroEnZHumano clears the flag.
	/// </summary>
	public override void SetEjeGiroEnZHumano(TVector3 pPosRefGiroEnZ)
	{
		m_v3EjeZ = pPosRefGiroEnZ;
		m_pFiltroSoldado.FijaEjeZ(pPosRefGiroEnZ);	
		m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_SETEJEGIROZ);
	}

	/// <summary>
	/// Sets no flag of its own: on load the angle is replayed only while FMF_SETEJEGIROZ is set,
	/// together with the stored axis.
	/// </summary>
	public override void SetAnguloEjeGiroEnZHumano(TAngulo Ang)
	{
		m_AnguloGiroEjeZ.CopyFrom(Ang);
		m_pFiltroSoldado.SetGiroEjeZFijo(Ang);	
	}

	public override void QuitaEjeGiroEnZHumano()
	{
		m_pFiltroSoldado.QuitaEjeZ();
		m_FlagsModificadoresFiltro.Clear((uint)TFlagsModificadoresFiltro.FMF_SETEJEGIROZ);
	}

	public override void FijaPosicionDisparo(TVector3 pDestPos)
	{
	}

	public override	void QuitaFijarPosicionDisparo()
	{
	}

	public override void EnganchaModeloObjeto3D(CModelo_Objetos3d pModelo3D)
	{
		// The null check lets this be called before Init or after End without effect.
		if (m_pFiltroSoldado!=null)
		{
			m_pFiltroSoldado.EnganchaModeloObjeto3D(pModelo3D);
		}
	}

	public override void DesenganchaModeloObjeto3D()
	{
		if (m_pFiltroSoldado!=null)
		{
			m_pFiltroSoldado.DesenganchaModeloObjeto3D();
		}
	}

	public override bool EnganchadoModeloObjeto3D()
	{
		bool bRes = false;
		// Reports false when no soldier filter exists.
		if (m_pFiltroSoldado!=null)
		{
			bRes = m_pFiltroSoldado.EnganchadoModeloObjeto3D();
		}
		return bRes;
	}

	/// <summary>
	/// Drops the filter and returns the recorded values to neutral; the flag set and the Z-axis
	/// fields are not touched here.
	/// </summary>
	void BorraVars()
	{
		m_pFiltroSoldado = null;
		m_bCabezaCapturada = false;
		m_VecTargetAngulaCabezaHaciaPunto=TVector3.Zero;
		m_AngAngulaCabeza=TAngulo.c_ZeroAng;
		m_fAngleInclinacionHumano = 0;
		m_bInhibeAngulaCabeza = false;
		
		m_fAngleInclinacionHumanoEnVehiculo_Alfa = 0;
		m_fAngleInclinacionHumanoEnVehiculo_Beta = 0;
		
		m_fAngleEncorvamientoPiernas = 0;
		m_fAngleEncorvamientoBrazos = 0;

		m_fInclinacionMultiplePiernas = 0;
		m_fInclinacionMultipleTronco = 0;
	}

	void LiberaVars()
	{
		m_pFiltroSoldado = null;
	}

	public override int Serialise(ISavRW _pRW)
	{
		int iRes;
		// When reading, the recorded state is reset first, so the filter stays null until miSav
		// rebuilds it.
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);

		if (IsOk())	
		{
			// Each savType call serves both writing and reading and returns the value to keep, so
			// this field order is the saved layout and must stay the same in both directions.
			m_FlagsModificadoresFiltro.Serialise(_pRW);
			m_bInhibeAngulaCabeza = _pRW.savType(m_bInhibeAngulaCabeza);
			m_VecTargetAngulaCabezaHaciaPunto = _pRW.savType(m_VecTargetAngulaCabezaHaciaPunto);
			m_AngAngulaCabeza = _pRW.savType(m_AngAngulaCabeza);
			m_fAngleInclinacionHumano = _pRW.savType(m_fAngleInclinacionHumano);
			m_fAngleInclinacionHumanoEnVehiculo_Alfa = _pRW.savType(m_fAngleInclinacionHumanoEnVehiculo_Alfa);
			m_fAngleInclinacionHumanoEnVehiculo_Beta = _pRW.savType(m_fAngleInclinacionHumanoEnVehiculo_Beta);
			m_fAngleEncorvamientoPiernas = _pRW.savType(m_fAngleEncorvamientoPiernas);
			m_fAngleEncorvamientoBrazos = _pRW.savType(m_fAngleEncorvamientoBrazos);
			m_bCabezaCapturada = _pRW.savType(m_bCabezaCapturada);
			m_v3EjeZ = _pRW.savType(m_v3EjeZ);
			m_AnguloGiroEjeZ = _pRW.savType(m_AnguloGiroEjeZ);
			m_fInclinacionMultiplePiernas = _pRW.savType(m_fInclinacionMultiplePiernas);
			m_fInclinacionMultipleTronco = _pRW.savType(m_fInclinacionMultipleTronco);

			// miSav runs last, after every recorded value has been read.
			iRes = miSav(_pRW);
			}

		return 0;
		}

	/// <summary>
	/// On writing this does nothing. On reading it builds a new soldier filter and replays the
	/// flagged settings; IniciaMirar comes before MiraAAngulo, the same order the head setter uses.
	/// </summary>
	int miSav(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			m_pFiltroSoldado = new CFiltroSoldado();
			m_pFiltroSoldado.Init();
			if (m_bCabezaCapturada)
			{
				m_pFiltroSoldado.IniciaMirar();
			}
			if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_CABEZAHACIAANGULO))
			{
				m_pFiltroSoldado.MiraAAngulo(m_AngAngulaCabeza);
			}
			if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_INCLINACION))
			{
				m_pFiltroSoldado.SetInclinacion(m_fAngleInclinacionHumano);
			}
			if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_INCLINACIONENVEHICULO))
			{
				m_pFiltroSoldado.SetInclinacionEnVehiculo(m_fAngleInclinacionHumanoEnVehiculo_Alfa, m_fAngleInclinacionHumanoEnVehiculo_Beta);
			}
			if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_INCLINACIONMULTIPLE))
			{
				m_pFiltroSoldado.SetInclinacionMultiple(m_fInclinacionMultiplePiernas, m_fInclinacionMultipleTronco);
			}
			if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_ENCORVAMIENTO))
			{
				m_pFiltroSoldado.SetEncorvamiento(m_fAngleEncorvamientoPiernas, m_fAngleEncorvamientoBrazos);
			}
			if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_SETEJEGIROZ))
			{
				// The axis point and its angle are reapplied together.
				m_pFiltroSoldado.FijaEjeZ(m_v3EjeZ);
				m_pFiltroSoldado.SetGiroEjeZFijo(m_AnguloGiroEjeZ);
			}
		}
		return 0;
	}
}
