/// <summary>
/// Animates a static weapon with two states: a free sequence set by the caller, and a default
/// advance sequence that plays in step with distance moved. The first RunParticular tick launches
/// the advance sequence 5. Free sequences launch at once with no transition info, and control
/// returns to advance when a fire-and-forget one ends or Anim_QuitaSecLibre is called.
/// </summary>
public class CAnimadorArmaEstatica : CAnimador
{
	private enum TEstado
	{
		ANMST_LIBRE = 0,
		ANMST_AVANCE = 1
	}

	private const float PASO_ANIMACION_AVANCE = 50f;

	private TEstado m_Estado;

	private uint m_nSecLibre;

	private float m_fSecLibreFrame;

	private float m_fVelAvanceSecLibre;

	/// <summary>
	/// Saved with the object, so a loaded object does not relaunch the advance sequence on its next
	/// tick.
	/// </summary>
	private bool m_bHechoPrimerRun;

	public override int Init(string pszToken, CMsb pMsb, int iEscenario, bool bConSombra)
	{
		End();
		BorraVars();
		// Returns 0 only when the base init succeeds; otherwise fields are released and the base
		// is ended.
		int result = 1;
		if (base.Init(pszToken, pMsb, iEscenario, bConSombra) == 0)
		{
			result = 0;
		}
		if (result != 0)
		{
			LiberaVars();
			base.End();
		}
		return result;
	}

	public override void End()
	{
		if (IsOk())
		{
			base.End();
			LiberaVars();
		}
	}

	public override void RunParticular()
	{
		if (!m_bHechoPrimerRun)
		{
			AntesPrimerRun();
			m_bHechoPrimerRun = true;
		}
		if (!GetSecuenciaRecienLanzada())
		{
			switch (m_Estado)
			{
			case TEstado.ANMST_LIBRE:
				AvanzaAnimacion(m_fVelAvanceSecLibre);
				if (SecActEsPonerYOlvidar() && SecuenciaIsAtEnd())
				{
					Anim_QuitaSecLibre();
				}
				break;
			case TEstado.ANMST_AVANCE:
				EjecutaAnimAvance();
				break;
			}
		}
	}

	public override void BeforeDrawParticular(TAngulo Angulo, TDescriptorPosicion DescPos, uint uEscenario)
	{
		Update(Angulo, DescPos, uEscenario, false);
	}

	public override void Anim_SetSecLibre(uint nSecLibre, float fSecLibreFrame, float fVelAvance = 1f)
	{
		// uint.MaxValue is ignored rather than treated as a removal.
		if (nSecLibre != uint.MaxValue)
		{
			m_nSecLibre = nSecLibre;
			m_fSecLibreFrame = fSecLibreFrame;
			m_fVelAvanceSecLibre = fVelAvance;
			LanzaNumSecMirarTransicion(nSecLibre, false, false, 0u, false, fSecLibreFrame);
			m_Estado = TEstado.ANMST_LIBRE;
		}
	}

	public override void Anim_SetVelAvanceSecLibre(float fVelAvance)
	{
		m_fVelAvanceSecLibre = fVelAvance;
		// Negative speeds clamp to 0, freezing the free sequence.
		if (m_fVelAvanceSecLibre < 0f)
		{
			m_fVelAvanceSecLibre = 0f;
		}
	}

	public override void Anim_QuitaSecLibre()
	{
		m_nSecLibre = uint.MaxValue;
		m_fSecLibreFrame = -1f;
		LanzaNumSecMirarTransicion(5u);
		m_Estado = TEstado.ANMST_AVANCE;
	}

	public override int Serialise(ISavRW _pRW)
	{
		int result = 0;
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		result = base.Serialise(_pRW);
		if (IsOk() && result == 0)
		{
			// Fields follow the base data in this fixed order, shared by reading and writing.
			m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
			m_nSecLibre = _pRW.savType(m_nSecLibre);
			m_fSecLibreFrame = _pRW.savType(m_fSecLibreFrame);
			m_fVelAvanceSecLibre = _pRW.savType(m_fVelAvanceSecLibre);
			m_bHechoPrimerRun = _pRW.savType(m_bHechoPrimerRun);
			if (result != 0)
			{
				LiberaVars();
				base.End();
			}
		}
		return result;
	}

	private void BorraVars()
	{
		m_bHechoPrimerRun = false;
	}

	private void LiberaVars()
	{
	}

	private void EjecutaAnimAvance()
	{
		// E.g. sequence length 20 and 25 units moved gives 20 × 25 ÷ 50 = 10.
		float fPaso = PASO_ANIMACION_AVANCE;
		float fProporcion = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct) / fPaso;
		float fAvance = m_fLongSecActual * fProporcion;
		AvanzaAnimacion(fAvance);
	}

	private void AntesPrimerRun()
	{
		LanzaNumSecMirarTransicion(5u);
		m_Estado = TEstado.ANMST_AVANCE;
	}
}
