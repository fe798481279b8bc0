

/// <summary>
/// Implements a hidden pit trap. A soldier or patroller whose GetBichoHabitaculoEnElQueEsta,
/// GetBichoRemolqueEnElQueEsta and GetBichoContenedorEnElQueEsta all return null is sent message
/// 180 when it walks onto the pit. The pit is then shown, nearby pits in the same scenario are sent
/// 182, and the pit disarms and plays a dust particle. Visibility follows a cycle: PriHazVisible
/// shows the pit and starts a countdown, Run blinks the sprite and counts down, and PriHazInvisible
/// hides it again; MSG_YA_NO_DESAPAREZCAS makes the pit permanently visible. TInfoTrampaFoso holds
/// this state, is registered as the entity's type data and is saved field by field.
/// </summary>
public class TInfoTrampaFoso
{
	/// <summary>
	/// Armed until the first qualifying entity falls in; only BorraVars sets it true again.
	/// </summary>
	public bool bActivado;
	public bool bEnvenenado;
	public bool bAlemanDentro;
	public bool bVisible;
	public bool bNoDesaparece;
	/// <summary>
	/// Once this is true, PriHazVisible does nothing, so a discovered pit cannot restart its
	/// countdown.
	/// </summary>
	public bool bYaHaSidoDescubierta;
	/// <summary>
	/// Ticks left before the pit hides; -1 means no countdown.
	/// </summary>
	public int iNumTicksParaDesaparecer;

	/// <summary>
	/// Fields are written and read in this fixed order.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		bActivado = _pRW.savType(bActivado);
		bEnvenenado = _pRW.savType(bEnvenenado);
		bAlemanDentro = _pRW.savType(bAlemanDentro);
		bVisible = _pRW.savType(bVisible);
		bNoDesaparece = _pRW.savType(bNoDesaparece);
		bYaHaSidoDescubierta = _pRW.savType(bYaHaSidoDescubierta);
		iNumTicksParaDesaparecer = _pRW.savType(iNumTicksParaDesaparecer);
		return 0;
	}
};

public class CComporTrampaFoso : CCompor
{
	const string EFECTO_POLVO = "POLVO.AN2";

	const float RADIO_EFECTO_POLVO = 20.0f;
	const float ALTURA_EFECTO_POLVO = 20.0f;
	/// <summary>
	/// The countdown set when the pit becomes visible: 25 Runs bring it down to 0, and the next Run
	/// hides the pit.
	/// </summary>
	const int TICKS_VISIBLE = 25;

	const string SEC_BASE = "BASE";
	const string SEC_TAPADO = "TAPADO";
	const string SEC_SEMITAPADO = "SEMITAPADO";
	
	CChumi_Anim2d m_pEfectoPolvo;

	/// <summary>
	/// Blink phase 0 to 3: phases 0 and 1 show SEMITAPADO, 2 and 3 show BASE, then it wraps back to
	/// 0.
	/// </summary>
	uint m_uTimerParpadeo;

	TInfoTrampaFoso m_InfoTrampaFoso = new TInfoTrampaFoso();
	/// <summary>
	/// Iterator reused on every pass over the collidable entities; Set and End bracket each pass.
	/// </summary>
	CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_plus_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();

	//--------------------------------------------------------------------------------
	public CComporTrampaFoso() : base()
	{
	}

	//--------------------------------------------------------------------------------
	public override int Init(CMsb pMsb)
	{
		End();

		return base.Init(pMsb);
	}

	//--------------------------------------------------------------------------------
	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();

			base.End();
		}
		// Always resets, so the End call inside Init leaves the defaults even on a fresh
		// component.
		BorraVars();
	}

	//--------------------------------------------------------------------------------
	public override void Run()
	{
		// While the dust animation plays, blinking and the countdown wait; when it finishes, the
		// covered sequence is set.
		if (m_pEfectoPolvo != null)	//---- Estoy tapándome
		{
			m_pEfectoPolvo.Run();
			if (m_pEfectoPolvo.HaTerminado())	//---- He terminado de taparme
			{
				DestruyeEfectoPolvo();
				m_pBicho.GetAnimador2d().SetSecuencia(SEC_TAPADO, 0);

			}
		}
		else
		{
			if (!m_InfoTrampaFoso.bNoDesaparece && m_InfoTrampaFoso.bVisible && !m_InfoTrampaFoso.bAlemanDentro)	//---- Si no estoy tapada y soy visible, es que la acaban de destapar, con lo cual, ¡me tapo otra vez bajo tierra!
			{
				switch (m_uTimerParpadeo)
				{
				case 0:
				case 1:
					m_pBicho.GetAnimador2d().SetSecuencia(SEC_SEMITAPADO, 0);
					break;
				case 2:
				case 3:
					m_pBicho.GetAnimador2d().SetSecuencia(SEC_BASE, 0);
					break;
				default:
					break;
				}
				m_uTimerParpadeo++;

				if (m_uTimerParpadeo > 3)
				{
					m_uTimerParpadeo = 0;
				}
			}


			if (!m_InfoTrampaFoso.bNoDesaparece && m_InfoTrampaFoso.iNumTicksParaDesaparecer != -1) //---- Programado para volver a ser invisible pasado un tiempo
			{
				// At 0 the pit hides, and PriHazInvisible also sets the countdown to -1, which
				// stops this branch.
				if (m_InfoTrampaFoso.iNumTicksParaDesaparecer == 0)
				{
					PriHazInvisible();
				}
				else
				{
					m_InfoTrampaFoso.iNumTicksParaDesaparecer--;
				}
			}
		}
	}

    //--------------------------------------------------------------------------------
    public override int Attach(CBicho pBicho)
	{
		int iRes = base.Attach(pBicho);

		if (iRes == 0)
		{
			m_pBicho.SetTipoBicho(TipoBicho.TPB_TRAMPA_FOSO, m_InfoTrampaFoso);		

			m_pBicho.GetFlagsVisibilidad().Set(41);
		}

		// The sequence starts semi-covered whatever base.Attach returned.
		m_pBicho.GetAnimador2d().SetSecuencia(SEC_SEMITAPADO, 0);
        return iRes;
	}

	//--------------------------------------------------------------------------------
	public override void Detach()
	{
		m_pBicho = null;
	}

	//--------------------------------------------------------------------------------
	public void BorraVars()
	{
		// Starts armed, hidden and undiscovered, with no countdown.
		m_InfoTrampaFoso.bActivado = true;
		m_InfoTrampaFoso.bEnvenenado = false;
		m_InfoTrampaFoso.bAlemanDentro = false;
		m_InfoTrampaFoso.bVisible = false;
		m_InfoTrampaFoso.iNumTicksParaDesaparecer = -1;
		m_InfoTrampaFoso.bNoDesaparece = false;
		m_InfoTrampaFoso.bYaHaSidoDescubierta = false;
		m_uTimerParpadeo = 0;

		m_pEfectoPolvo = null;
	}

	//--------------------------------------------------------------------------------
	public void LiberaVars()
	{
		DestruyeEfectoPolvo();
	}

	//--------------------------------------------------------------------------------
	public override void RecibeMensaje(int iMensaje, object objParam)
	{
		TMensaje iMsg = (TMensaje)iMensaje;

		switch (iMsg)
		{
		case TMensaje.MSG_COLISION_DINAMICA:
			// Only the first qualifying entity triggers the pit, because bActivado is cleared
			// below.
			if (m_InfoTrampaFoso.bActivado)
			{
				CBicho pMolaPisar = (CBicho)objParam;
				// Only soldiers and patrollers trigger it, and only when all three lookups return
				// null.
				if ((pMolaPisar.GetTipoBicho() == TipoBicho.TPB_SOLDADO || pMolaPisar.GetTipoBicho() == TipoBicho.TPB_PATRULLERO) &&
					(pMolaPisar.GetBichoHabitaculoEnElQueEsta() == null && pMolaPisar.GetBichoRemolqueEnElQueEsta() == null && pMolaPisar.GetBichoContenedorEnElQueEsta() == null))
				{
					pMolaPisar.RecibeMensaje(180, m_pBicho);
						
					// Shown before bYaHaSidoDescubierta is set, because PriHazVisible refuses a
					// discovered pit.
					PriHazVisible();
						
					// Es por si hay algún foso colocado alrededor del que acabo de descubrir. Siempre que caiga uno, descubrirá a los que están alrededor. Así se ven montoncitos de fosos.
					DescubreTrampasCercanas();

					// bAlemanDentro stops the blinking in Run.
					m_InfoTrampaFoso.bAlemanDentro = true;
					m_InfoTrampaFoso.bActivado = false;
					m_InfoTrampaFoso.bYaHaSidoDescubierta = true;
					
					// Sets the covered sequence and spawns a one-shot dust particle that plays and
					// then destroys itself after 2 seconds.
					PonEfectoPolvo();
				}
			}
			break;

		case TMensaje.MSG_HAZTE_VISIBLE:
			PriHazVisible();
			break;

		case TMensaje.MSG_TE_TAPO:
			PriTapa();
			break;

		case TMensaje.MSG_YA_NO_DESAPAREZCAS:
			PriHazNoDesaparece();
			break;

		default:
			break;
		}
	}

	//--------------------------------------------------------------------------------
	public int MiSav(ISavRW _pRW)
	{
		// Saved after the info and the blink timer from Serialise; a load must keep that order.
		_pRW.savSerialiseInstance<CChumi_Anim2d>(ref m_pEfectoPolvo);

		if (_pRW.IsReading())
		{
			m_pBicho.SetTipoBicho(TipoBicho.TPB_TRAMPA_FOSO, m_InfoTrampaFoso);
		}
		return 0;
	}

	//--------------------------------------------------------------------------------
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}

		base.Serialise(_pRW);

		if (IsOk())
		{
			m_InfoTrampaFoso.Serialise(_pRW);
			m_uTimerParpadeo = _pRW.savType(m_uTimerParpadeo);
			MiSav(_pRW);
		}

		return 0;
	}

	//--------------------------------------------------------------------------------
	private void PonEfectoPolvo()
	{
		DestruyeEfectoPolvo();

		m_pBicho.GetAnimador2d().SetSecuencia(SEC_TAPADO, 0);
		// Tapadito
		ParticleOnce pParticle = GameToUnity.InstantiateParticleSystem(GameToUnity.ParticleSystem.BuryBodyDust, m_pBicho.GetPos(), TVector3.Zero, m_pBicho.m_nEscenario) as ParticleOnce;
		// The as cast gives null when the result is not a ParticleOnce, and that case is skipped.
		if (pParticle != null)
		{
			pParticle.Play(1f);
			pParticle.DelayedSelfDestruct(2f);
		}
	}

	//--------------------------------------------------------------------------------
	private void DestruyeEfectoPolvo()
	{
		if (m_pEfectoPolvo != null)
		{
			m_pEfectoPolvo.End();
			m_pEfectoPolvo = null;
		}
	}

	//--------------------------------------------------------------------------------
	private void PriTapa()
	{
		// Covering acts only on a visible pit: it sets the covered sequence and removes the entity
		// from the lists with value 511.
		if (m_InfoTrampaFoso.bVisible)
		{
			m_InfoTrampaFoso.bVisible = false;
			m_pBicho.GetAnimador2d().SetSecuencia(SEC_TAPADO, 0);
			Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 511u, true);
		}
	}

	//--------------------------------------------------------------------------------
	private void PriHazInvisible()
	{
		// Hides only a visible pit and cancels the countdown; the removal uses 4, the same value
		// PriHazVisible inserts with.
		if (m_InfoTrampaFoso.bVisible)
		{
			m_InfoTrampaFoso.bVisible = false;
			m_InfoTrampaFoso.iNumTicksParaDesaparecer = -1;
			Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 4u, true);
		}
	}

	//--------------------------------------------------------------------------------
	private void PriHazVisible()
	{
		// Showing restarts blinking at phase 0; a pit already discovered is never shown again by
		// this method.
		if (!m_InfoTrampaFoso.bVisible && !m_InfoTrampaFoso.bYaHaSidoDescubierta)
		{
			m_InfoTrampaFoso.bVisible = true;
			m_pBicho.GetAnimador2d().SetSecuencia(SEC_BASE, 0);
			m_InfoTrampaFoso.iNumTicksParaDesaparecer = TICKS_VISIBLE;
			Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 4u, true);
			m_uTimerParpadeo = 0;
		}
	}	

	//--------------------------------------------------------------------------------
	private void PriHazNoDesaparece()
	{
		if (!m_InfoTrampaFoso.bNoDesaparece)
		{
			// PriHazVisible may skip a discovered pit, so BASE is set here in every case.
			PriHazVisible();
			m_pBicho.GetAnimador2d().SetSecuencia(SEC_BASE, 0);
			m_InfoTrampaFoso.bNoDesaparece = true;
			m_InfoTrampaFoso.bYaHaSidoDescubierta = true;
			m_InfoTrampaFoso.iNumTicksParaDesaparecer = -1;
			Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 8u, true);
		}
	}

	//--------------------------------------------------------------------------------
	private void DescubreTrampasCercanas()
	{
		// Walks every collidable entity and sends 182 to each other pit in the same scenario whose
		// Dist2Vector to this one is below 250000.
		m_CBicho_plus_Iter.Set(Globals.g_pMundo.GetListaBichosChocables(), true);
		while (!m_CBicho_plus_Iter.IsAtEnd)
		{
			CBicho pBicho = (CBicho)m_CBicho_plus_Iter;

			if (pBicho.GetTipoBicho() == TipoBicho.TPB_TRAMPA_FOSO && m_pBicho != pBicho)
			{
				if (m_pBicho.m_nEscenario == pBicho.m_nEscenario)
				{
					if (GlobalMembers.Dist2Vector(m_pBicho.GetPos(), pBicho.GetPos()) < 250000f)
					{
						pBicho.RecibeMensaje(182, null);
					}
				}
			}

			m_CBicho_plus_Iter++;
		}

		// Releases the iterator once the pass is over.
		m_CBicho_plus_Iter.End();
	}
}
