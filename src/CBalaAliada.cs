/*
 * Shot fired by the allied side. Init can snap the target height to the sector ground, chooses one
 * of three explosion effects at random and, when a flash is requested and a scenario is known,
 * builds an animation at the target. Start arms a seven-tick countdown, and Run ends the shot only
 * when the countdown reaches zero and any animation has finished. Hits count only against German
 * or neutral creatures that did not start out allied, and each shot delivers one impact message at
 * most.
 */
using UnityEngine;

public class CBalaAliada : CBala
{
	/// <summary>
	/// Flash animation; stays null without a flash or a scenario, and is not restored by Serialise.
	/// </summary>
	private CVisualSimpleAnimation m_pVSG;
	private CImpacto.TTipoImpacto m_TipoImpacto;
	/// <summary>
	/// Remaining ticks of the minimum lifetime; Start sets it to 7.
	/// </summary>
	private uint m_uContadorTiempo;

	// FX a usar
	private static readonly string[] apszFXInfos = //[3]
	{
		"BalaExpl_1_1", "BalaExpl_2_1", "BalaExpl_3_1"
	};

	// privadas
	private void BorraVars()
	{
		m_pVSG = null;
		m_uContadorTiempo = 0;
	}
	private void LiberaVars()
	{
		m_pVSG = null;
	}
	//publicas
	public CBalaAliada()
	{ }

	public override int Init(CBicho pBichoQueDispara, TVector3 pDestPos, TSector pSector, CImpacto.TTipoImpacto impacto,
				bool bDisparadoPorVentana = false, bool bAjustarAlSuelo = true, bool bFogonazo = true,
				bool bDanioEspecifico = false, uint uCantidadDanio = 0)
	{
		End();
		BorraVars();


		int iRetVal = 1;

		// Comprobamos que los datos básicos sean ciertos
		if (pBichoQueDispara != null && pSector != null)
		{
			// Fijamos la posición destino, y si se nos pide, le ajustamos la altura al suelo
			CEscenarioMundoVisual pEscenarioMundoVisual;

			 TVector3 pPosDestinoCorregida= new TVector3();
			pPosDestinoCorregida = pDestPos;

			if (bAjustarAlSuelo)
			{
				// La altura correcta es la que indique la malla del sector
				pPosDestinoCorregida.z = pSector.GetAltura(pPosDestinoCorregida.x, pPosDestinoCorregida.y);
			}

			// The corrected position goes to the base, so GetPosDestino returns the
			// ground-adjusted point.
			if (base.Init(pBichoQueDispara, pPosDestinoCorregida, pSector, impacto, bDisparadoPorVentana, bAjustarAlSuelo, bFogonazo, bDanioEspecifico, uCantidadDanio) == 0)
			{
				iRetVal = 1;

				// Picks index 0, 1 or 2 of the effect names before checking whether a flash is
				// wanted.
				uint uNumBitmap = (uint)(RandomNumbers.NextNumber() % apszFXInfos.Length);

				if (bFogonazo)
				{
					m_pVSG = new CVisualSimpleAnimation();

					// With scenario index -1 no animation is made and the result stays 1.
					if (m_pVSG != null && m_iEscenario != -1)
					{
						pEscenarioMundoVisual = Globals.g_pMundo.GetDescEscenario(m_iEscenario).GetEmv();
						// Success of this Init depends on the animation's Init returning 0.
						iRetVal = m_pVSG.Init(pEscenarioMundoVisual, pPosDestinoCorregida, 10.0f, Globals.g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary(),
							Globals.g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary().GetBitmapIndex(apszFXInfos[uNumBitmap]), 7, 5, 1.0f/2.0f);
					}
					else
					{
						m_pVSG = null;
					}
				}
				else
				{	// El resto del proceso da Ok
					iRetVal = 0;
				}

				// Grabamos el impacto
				if (iRetVal == 0)
				{
					// Only a successful Init records the impact type.
					m_TipoImpacto = impacto;
				}

			}
		}

		return iRetVal;

	}


	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();

			base.End();
		}
	}

	public override void Start(bool bInofensivas =false)
	{
		base.Start(bInofensivas);

		// With no animation, the seventh Run after Start brings this to 0 and finishes the shot.
		m_uContadorTiempo = 7;

		m_bFinished = false;
		m_bStarted = true;
	}


	public override void Run()
	{
		bool bListoFX = true;
		base.Run();

		if (m_bStarted)
		{
			if (m_uContadorTiempo > 0)
			{
				m_uContadorTiempo--;
			}

			if (m_pVSG != null)
			{
				m_pVSG.Run();
				// While the animation runs, the shot cannot finish even if the countdown is
				// already at zero.
				bListoFX = m_pVSG.IsFinished();
			}

			if (bListoFX && m_uContadorTiempo == 0)
			{
				m_bStarted = false;
				m_bFinished = true;
				m_pVSG = null;
			}
		}
	}

	public override bool EsSensible(CBicho pBicho)
	{
		// Es sensible a los alemanes y a las criaturas, salvo si el bicho empezó siendo personaje
		return ((pBicho.GetTipoBando() == TipoBando.TBA_ALEMAN || pBicho.GetTipoBando() == TipoBando.TBA_NEUTRAL) && pBicho.GetTipoBandoInicial() != TipoBando.TBA_ALIADO);
	}
	public override void NotificaChocaCon(CBicho pBicho)
	{
		// Null targets and targets with the excluded flag get no message.
		if (pBicho != null && !pBicho.GetFlags().IsSet(FLG_EXCLUIDO_DISPAROS))
		{
			// El bicho es sensible, informamos
			TMsgImpacto mimpacto = new TMsgImpacto();
			CImpacto impacto = new CImpacto();
			// A hideout, of either kind, is spared when its helper returns false for the shooter's
			// side; the check reads the shooter, so m_pBichoDisparador must be set.
			bool bEsconditeIntocable = pBicho.GetTipoBicho() == TipoBicho.TPB_ESCONDITE && !CComporEscondite.GetEsconditeContieneAlgunoVivoQueNoSeDeBando(pBicho, m_pBichoDisparador.GetTipoBando()) ||
									pBicho.GetTipoBicho() == TipoBicho.TPB_ESCONDITEFOSA && !CComporEsconditeFosa.GetEsconditeFosaContieneAlgunoVivoQueNoSeDeBando(pBicho, m_pBichoDisparador.GetTipoBando());

			if (!m_bYaHaImpactado && !bEsconditeIntocable)
			{
				impacto.Set(m_TipoImpacto);

				if (m_bDanioEspecifico)
				{
					impacto.SetDano((int)m_uCantidadDanio);
				}

				mimpacto.DescPosOrigen.Posicion = m_pBichoDisparador.GetPos();
				mimpacto.DescPosOrigen.pSector = m_pBichoDisparador.GetSector();
				// A window shot names the shooter's dummy as source instead of the shooter.
				mimpacto.pBicho = m_bDisparaUnDummy ? null : m_pBichoDisparador;
				mimpacto.pDummy = m_bDisparaUnDummy ? m_pBichoDisparador.GetDummy() : null;
				mimpacto.pImpacto = impacto;
				pBicho.RecibeMensaje(MSG_IMPACTO, mimpacto);
				// Marks the shot as spent, so EsActiva turns false and repeat collisions send
				// nothing.
				m_bYaHaImpactado = true;
			}
		}
	}
	public override float GetRadio()
	{ return 10.0f; }
	public override float GetAltura()
	{ return 15.0f; }
	public override TipoBandoBala GetBandoBala()
	{ return TipoBandoBala.BALA_ALIADA; }

	public override int Serialise(ISavRW _pRW)
	{
		int iRetVal= 0;

		if ( _pRW.IsReading() ) 
		{
			BorraVars();
		}

		iRetVal = base.Serialise(_pRW);

		if (IsOk() && iRetVal == 0)
		{
			// Fields follow the base fields and are handled only for a shot stored as ok, in the
			// same order on write and read.
			m_TipoImpacto = (CImpacto.TTipoImpacto)_pRW.savType((byte)(m_TipoImpacto));
			m_uContadorTiempo = _pRW.savType(m_uContadorTiempo);
		}

		return iRetVal;
	}
}
