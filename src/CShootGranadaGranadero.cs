/// <summary>
/// Delays one shot at a target CBicho by a distance-based countdown, then fires it through SHOOT.
/// Only the two DisparaBicho overrides arm it: they fill origin and shot info, set the countdown to
/// the origin-target distance divided by 10 and truncated, and raise the firing flag. Each Run
/// decrements the countdown, and the Run that finds it at zero fires and clears the flag, so a
/// distance of 95 gives 9 and fires on the tenth Run. Only TO_BICHO info fires, with the same- or
/// other-scenario call chosen by comparing scenario indices. Serialise also stores the flag and
/// countdown.
/// </summary>
public class CShootGranadaGranadero : CShoot
{
	private bool m_bDisparando;

	private uint m_uTiempoDisparo;

	private TAUT_InfoOrigen m_InfoOrigen = new TAUT_InfoOrigen();

	private TAUT_InfoDisparo m_InfoDisparo = new TAUT_InfoDisparo();

	public CShootGranadaGranadero()
	{
	}

	public override int Init(CBicho pBicho)
	{
		BorraVars();
		return base.Init(pBicho);
	}

	public override void End()
	{
		LiberaVars();
		BorraVars();
		base.End();
	}

	public override void Run()
	{
		if (GetDisparando())
		{
			if (m_uTiempoDisparo == 0)
			{
				EfectuaDisparo();
				SetDisparando(_bDisparando: false);
			}
			else
			{
				m_uTiempoDisparo--;
			}
		}
	}

	public override void DisparaFogueo()
	{
	}

	public override void DisparaPos(TVector3 pDest)
	{
	}

	public override void DisparaPosFogueo(TVector3 pDest)
	{
	}

	public override void DisparaPosDeOtroEscenario(TVector3 pDest, int iEscenario)
	{
	}

	public override void DisparaPosFogueoDeOtroEscenario(TVector3 pDest, int iEscenario)
	{
	}

	public override void DisparaBicho(CBicho pBicho, TDescriptorPosicion pDescriptorPosTarget = null)
	{
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, bAsomado: false);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Bicho(m_InfoDisparo, pBicho);
		ConfiguraTiempoDeDisparo(m_InfoOrigen.DescPosOrigen.Posicion, m_InfoDisparo.DescPosObjetivo.Posicion);
		SetDisparando(_bDisparando: true);
	}

	public override void DisparaBichoDeOtroEscenario(CBicho pBicho, TDescriptorPosicion pDescriptorPosTarget = null)
	{
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, bAsomado: false);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Bicho(m_InfoDisparo, pBicho);
		ConfiguraTiempoDeDisparo(m_InfoOrigen.DescPosOrigen.Posicion, m_InfoDisparo.DescPosObjetivo.Posicion);
		SetDisparando(_bDisparando: true);
	}

	public override void DisparaDummy(CDummy pDummy, TDescriptorPosicion pDescriptorPosTarget = null)
	{
	}

	public override void DisparaDummyDeOtroEscenario(CDummy pDummy, TDescriptorPosicion pDescriptorPosTarget = null)
	{
	}

	public override void DisparoFallado(TDescriptorPosicion pDescriptorPosTarget)
	{
	}

	public override void DisparoFalladoEnOtroEscenario(TDescriptorPosicion pDescriptorPosTarget)
	{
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
			m_InfoOrigen.Serialise(_pRW);
			m_InfoDisparo.Serialise(_pRW);
			m_bDisparando = _pRW.savType(m_bDisparando);
			m_uTiempoDisparo = _pRW.savType(m_uTiempoDisparo);
			if (result != 0)
			{
				LiberaVars();
				base.End();
			}
		}
		return result;
	}

	protected void BorraVars()
	{
		base.BorraVars();
		ArmaUtil.ArmaUtil_SetInfoOrigen_Null(m_InfoOrigen);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Null(m_InfoDisparo);
		m_bDisparando = false;
	}

	protected void LiberaVars()
	{
		base.LiberaVars();
	}

	protected void SetDisparando(bool _bDisparando)
	{
		m_bDisparando = _bDisparando;
	}

	protected bool GetDisparando()
	{
		return m_bDisparando;
	}

	protected void ConfiguraTiempoDeDisparo(TVector3 pvecOrigen, TVector3 pvecDestino)
	{
		m_uTiempoDisparo = (uint)(GlobalMembers.DistVector(pvecOrigen, pvecDestino) / 10f);
	}

	protected void EfectuaDisparo()
	{
		if (m_InfoDisparo.TipoDisparo == TAUT_TipoDisparo.TO_BICHO)
		{
			if (m_InfoDisparo.iEscenarioObjetivo == m_InfoOrigen.iEscenarioOrigen)
			{
				SHOOT.Aliado_DisparaBazookaBicho(m_InfoOrigen.pBichoOrigen, m_InfoDisparo.pBichoObjetivo, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_InfoOrigen.pBichoOrigen)), 1u, 1f);
			}
			else
			{
				SHOOT.Aliado_DisparaBazookaBichoDeOtroEscenario(m_InfoOrigen.pBichoOrigen, m_InfoDisparo.pBichoObjetivo, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_InfoOrigen.pBichoOrigen)), 1u, 1f);
			}
		}
	}
}
