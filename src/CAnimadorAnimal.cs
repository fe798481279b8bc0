/*
 * Drives an animal's animation with a four-state machine: free sequence, turn, advance and idle.
 * Callers request modes through the Anim_Set methods. A request switches state at once when the
 * current state's enum value is greater than or equal to the target's, or when the current state
 * is undefined and no higher-priority request is pending, so lower values win. Removing a mode
 * only clears its request and marks the state undefined, which stops the animation advancing until
 * another request launches a sequence. RunParticular advances the running sequence each tick: free
 * and idle by a speed or step, advance by distance moved, and turn by angle turned.
 */
using Unity.Mathematics;

public class CAnimadorAnimal : CAnimador
{
	/// <summary>
	/// Order is priority: a state with a lower value can only be replaced directly by a request
	/// whose value is equal or lower.
	/// </summary>
	private enum TEstado
	{
		ANMST_LIBRE = 0,
		ANMST_GIRO = 1,
		ANMST_AVANCE = 2,
		ANMST_QUIETO = 3
	}

	/// <summary>
	/// EjecutaAnimAvance uses the literals 80 and 60 as its fallbacks, matching these values,
	/// rather than the constants themselves.
	/// </summary>
	private const float PASOANIMAVANCE_ANDANDO = 80f;

	private const float PASOANIMAVANCE_ANDANDO_GIRO = 60f;

	private const float PASOANIMAVANCE_NADANDO = 80f;

	private const float PASOANIMAVANCE_NADANDO_GIRO = 60f;

	private const float PASOANIMAVANCE_CORRIENDO = 80f;

	private const float PASOANIMAVANCE_CORRIENDO_GIRO = 60f;

	private TEstado m_Estado;

	/// <summary>
	/// Set when the mode backing the current state is removed; while true, RunParticular does not
	/// advance anything and EstasEnModoIndefinido_Y_No_HayPeticionConMasPrioridadQue lets a waiting
	/// request take over.
	/// </summary>
	private bool m_bEstadoActualIndefinido;

	/// <summary>
	/// uint.MaxValue means no free sequence is requested, and -1 in m_fSecLibreFrame means no start
	/// frame.
	/// </summary>
	private uint m_nSecLibre;

	private float m_fSecLibreFrame;

	private float m_fVelAvanceSecLibre;

	private TModoGiroAnimal m_ModoGiro;

	/// <summary>
	/// The turn the caller wants; EjecutaAnimGiro scales playback by the angle actually turned
	/// relative to it.
	/// </summary>
	private TAngulo m_GiroRealDeseado;

	/// <summary>
	/// Angle the launched turn sequence covers, set to 22 degrees for every handled turn mode and
	/// passed to CompensaGiroVolumen.
	/// </summary>
	private TAngulo m_AnguloSecuenciaGiro;

	private TModoAvanceAnimal m_ModoAvance;

	private TModoQuietoAnimal m_ModoQuieto;

	/// <summary>
	/// The last values actually launched, kept after a request is removed, are the "from" keys for
	/// the transition table lookups.
	/// </summary>
	private uint m_UltimonSecLibreLanzado;

	private TModoGiroAnimal m_UltimoModoGiroLanzado;

	private TModoAvanceAnimal m_UltimoModoAvanceLanzado;

	private TModoQuietoAnimal m_UltimoModoQuietoLanzado;

	/// <summary>
	/// End and BorraVars run first so that re-initialising starts from default state; the result is
	/// 0 when IsOk holds afterwards, otherwise 1, and a null token or CMsb skips the base init.
	/// </summary>
	public override int Init(string pszToken, CMsb pMsb, int iEscenario, bool bConSombra)
	{
		int result = 0;
		End();
		BorraVars();
		if (pszToken != null && pMsb != null && base.Init(pszToken, pMsb, iEscenario, bConSombra) == 0 && result != 0)
		{
			LiberaVars();
			base.End();
		}
		return IsOk() ? 0 : 1;
	}

	public override void End()
	{
		// Does nothing on an object that is not initialised, which is why Init can call it first.
		if (IsOk())
		{
			base.End();
			LiberaVars();
		}
	}

	public override void RunParticular()
	{
		// No advance happens while the state is undefined, or on the tick a sequence was just
		// launched.
		if (!m_bEstadoActualIndefinido && !GetSecuenciaRecienLanzada())
		{
			switch (m_Estado)
			{
			case TEstado.ANMST_LIBRE:
				// Manual-advance sequences get their frame from UpdateFrameNormalizado instead of
				// a speed.
				if (SecActEsAvanceManual())
				{
					UpdateFrameNormalizado();
				}
				else
				{
					AvanzaAnimacion(m_fVelAvanceSecLibre);
				}
				// A fire-and-forget free sequence that reaches its end clears the free request and
				// marks the state undefined, so the next request takes over.
				if (SecActEsPonerYOlvidar() && SecuenciaIsAtEnd())
				{
					GestionaQuitaAnimLibre();
				}
				break;
			case TEstado.ANMST_GIRO:
				EjecutaAnimGiro();
				break;
			case TEstado.ANMST_AVANCE:
				EjecutaAnimAvance();
				break;
			case TEstado.ANMST_QUIETO:
			{
				if (SecActEsAvanceManual())
				{
					UpdateFrameNormalizado();
					break;
				}
				float pasoAnimAvanceSecActual = GetPasoAnimAvanceSecActual();
				// A negative step from the sequence falls back to advancing 1 per tick.
				if (pasoAnimAvanceSecActual < 0f)
				{
					pasoAnimAvanceSecActual = 1f;
				}
				AvanzaAnimacion(pasoAnimAvanceSecActual);
				break;
			}
			}
		}
	}

	public override void BeforeDrawParticular(TAngulo Angulo, TDescriptorPosicion DescPos, uint uEscenario)
	{
		Update(Angulo, DescPos, uEscenario, false);
	}

	public override void Anim_SetSecLibre(uint nSecLibre, float fSecLibreFrame, float fVelAvance = 1f)
	{
		// uint.MaxValue is ignored; clearing is done with Anim_QuitaSecLibre.
		if (nSecLibre != uint.MaxValue)
		{
			m_nSecLibre = nSecLibre;
			m_fSecLibreFrame = fSecLibreFrame;
			m_fVelAvanceSecLibre = fVelAvance;
			// LIBRE has the lowest value, so for any defined state this test passes and a free
			// sequence always takes over at once.
			if (m_Estado >= TEstado.ANMST_LIBRE || EstasEnModoIndefinido_Y_No_HayPeticionConMasPrioridadQue(TEstado.ANMST_LIBRE))
			{
				GestionaPasoAAnimLibre(nSecLibre, fSecLibreFrame);
			}
		}
	}

	public override void Anim_SetVelAvanceSecLibre(float fVelAvance)
	{
		// Negative speeds clamp to 0, e.g. -2 becomes 0 and freezes the free sequence.
		m_fVelAvanceSecLibre = ((fVelAvance >= 0f) ? fVelAvance : 0f);
	}

	public override void Anim_QuitaSecLibre()
	{
		GestionaQuitaAnimLibre();
	}

	public override void Anim_SetModoGiroAnimal(TModoGiroAnimal Modo, TAngulo GiroRealDeseado)
	{
		// The desired angle is stored even when the request does not switch state, so it is ready
		// if the turn starts later.
		m_GiroRealDeseado.CopyFrom(GiroRealDeseado);
		if (Modo != TModoGiroAnimal.MGA_NINGUNO)
		{
			if (m_Estado >= TEstado.ANMST_GIRO || EstasEnModoIndefinido_Y_No_HayPeticionConMasPrioridadQue(TEstado.ANMST_GIRO))
			{
				GestionaPasoAAnimGiro(Modo, GiroRealDeseado);
			}
		}
		else
		{
			GestionaQuitaAnimGiro();
		}
		// Assigned after GestionaPasoAAnimGiro so that its "same mode" check compares against the
		// previous mode.
		m_ModoGiro = Modo;
	}

	public override void Anim_SetModoAvanceAnimal(TModoAvanceAnimal Modo)
	{
		if (Modo != TModoAvanceAnimal.MAA_NINGUNO)
		{
			if (m_Estado >= TEstado.ANMST_AVANCE || EstasEnModoIndefinido_Y_No_HayPeticionConMasPrioridadQue(TEstado.ANMST_AVANCE))
			{
				GestionaPasoAAnimAvance(Modo);
			}
		}
		else
		{
			GestionaQuitaAnimAvance();
		}
		// Assigned after GestionaPasoAAnimAvance for the same reason: its change test reads the
		// previous mode.
		m_ModoAvance = Modo;
	}

	public override void Anim_SetModoQuietoAnimal(TModoQuietoAnimal Modo)
	{
		// Idle has no "none" value and no removal path; it is always a valid request.
		if (m_Estado >= TEstado.ANMST_QUIETO || EstasEnModoIndefinido_Y_No_HayPeticionConMasPrioridadQue(TEstado.ANMST_QUIETO))
		{
			GestionaPasoAAnimQuieto(Modo);
		}
		m_ModoQuieto = Modo;
	}

	public override int Serialise(ISavRW _pRW)
	{
		int result = 0;
		// Reading resets defaults first so the fields hold known values if the base data fails to
		// load.
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		result = base.Serialise(_pRW);
		if (IsOk() && result == 0)
		{
			// Fields follow the base data in this fixed order, each enum as one byte; reading and
			// writing share the order, so changing it breaks existing saves.
			m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
			m_bEstadoActualIndefinido = _pRW.savType(m_bEstadoActualIndefinido);
			m_nSecLibre = _pRW.savType(m_nSecLibre);
			m_fSecLibreFrame = _pRW.savType(m_fSecLibreFrame);
			m_fVelAvanceSecLibre = _pRW.savType(m_fVelAvanceSecLibre);
			m_ModoGiro = (TModoGiroAnimal)_pRW.savType((byte)m_ModoGiro);
			m_GiroRealDeseado = _pRW.savType(m_GiroRealDeseado);
			m_AnguloSecuenciaGiro = _pRW.savType(m_AnguloSecuenciaGiro);
			m_ModoAvance = (TModoAvanceAnimal)_pRW.savType((byte)m_ModoAvance);
			m_ModoQuieto = (TModoQuietoAnimal)_pRW.savType((byte)m_ModoQuieto);
			m_UltimonSecLibreLanzado = _pRW.savType(m_UltimonSecLibreLanzado);
			m_UltimoModoGiroLanzado = (TModoGiroAnimal)_pRW.savType((byte)m_UltimoModoGiroLanzado);
			m_UltimoModoAvanceLanzado = (TModoAvanceAnimal)_pRW.savType((byte)m_UltimoModoAvanceLanzado);
			m_UltimoModoQuietoLanzado = (TModoQuietoAnimal)_pRW.savType((byte)m_UltimoModoQuietoLanzado);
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
		// Defaults: standing idle with no free, turn or advance request pending.
		m_Estado = TEstado.ANMST_QUIETO;
		m_bEstadoActualIndefinido = false;
		m_nSecLibre = uint.MaxValue;
		m_fSecLibreFrame = -1f;
		m_fVelAvanceSecLibre = 1f;
		m_ModoGiro = TModoGiroAnimal.MGA_NINGUNO;
		m_ModoAvance = TModoAvanceAnimal.MAA_NINGUNO;
		m_ModoQuieto = TModoQuietoAnimal.MQA_DE_PIE;
		m_UltimonSecLibreLanzado = uint.MaxValue;
		m_UltimoModoGiroLanzado = TModoGiroAnimal.MGA_NINGUNO;
		m_UltimoModoAvanceLanzado = TModoAvanceAnimal.MAA_NINGUNO;
		m_UltimoModoQuietoLanzado = TModoQuietoAnimal.MQA_DE_PIE;
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// Advance equals sequence length × distance moved ÷ step; e.g. length 30, moved 40, step 80
	/// gives 30 × 0.5 = 15.
	/// </summary>
	private void EjecutaAnimAvance()
	{
		float fDistancia = 1f;
		float fPasoAnim = 1f;
		float fAvance = 1f;
		switch (m_ModoAvance)
		{
		case TModoAvanceAnimal.MAA_AVANZANDO:
		case TModoAvanceAnimal.MAA_CORRIENDO:
		case TModoAvanceAnimal.MAA_RETROCEDIENDO:
		case TModoAvanceAnimal.MAA_AVANZANDO_NADAR:
		case TModoAvanceAnimal.MAA_RETROCEDIENDO_NADAR:
			fPasoAnim = GetPasoAnimAvanceSecActual();
			// -1 from GetPasoAnimAvanceSecActual means the sequence has no step of its own, so
			// straight modes use 80.
			if (fPasoAnim == -1f)
			{
				fPasoAnim = 80f;
			}
			fDistancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvanceAnimal.MAA_AVANZANDO_IZQ:
		case TModoAvanceAnimal.MAA_AVANZANDO_DER:
		case TModoAvanceAnimal.MAA_CORRIENDO_IZQ:
		case TModoAvanceAnimal.MAA_CORRIENDO_DER:
		case TModoAvanceAnimal.MAA_AVANZANDO_IZQ_NADAR:
		case TModoAvanceAnimal.MAA_AVANZANDO_DER_NADAR:
			fPasoAnim = GetPasoAnimAvanceSecActual();
			if (fPasoAnim == -1f)
			{
				// Sideways modes fall back to the shorter step of 60.
				fPasoAnim = 60f;
			}
			fDistancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			break;
		}
		// For unlisted modes distance and step stay 1, so the advance is the full m_fLongSecActual
		// each tick.
		float fProporcion = fDistancia / fPasoAnim;
		fAvance = m_fLongSecActual * fProporcion;
		AvanzaAnimacion(fAvance);
	}

	private void EjecutaAnimGiro()
	{
		TAngulo r = default(TAngulo);
		float fAvance = 0f;
		CompensaGiroVolumen(m_AnguloSecuenciaGiro, m_GiroRealDeseado);
		switch (m_ModoGiro)
		{
		case TModoGiroAnimal.MGA_PARADO_22_IZ:
		{
			// Advance = |length ÷ desired degrees| × degrees turned since last tick; e.g. length
			// 22, desired 44, turned 11 gives 0.5 × 11 = 5.5. All four modes compute it the same
			// way, and any other mode advances 0.
			float fFactor = math.abs(m_fLongSecActual / m_GiroRealDeseado.GetGrados());
			r.SetResta(m_AnguloAct, m_UltAngulo);
			// A negative turn is flipped so the advance never runs backwards.
			if (r.EsNegativo())
			{
				r.SetResta(TAngulo.c_ZeroAng, r);
			}
			float grados = r.GetGrados();
			fAvance = fFactor * grados;
			break;
		}
		case TModoGiroAnimal.MGA_PARADO_22_DER:
		{
			float fFactor = math.abs(m_fLongSecActual / m_GiroRealDeseado.GetGrados());
			r.SetResta(m_AnguloAct, m_UltAngulo);
			if (r.EsNegativo())
			{
				r.SetResta(TAngulo.c_ZeroAng, r);
			}
			float grados = r.GetGrados();
			fAvance = fFactor * grados;
			break;
		}
		case TModoGiroAnimal.MGA_PARADO_22_IZ_NADAR:
		{
			float fFactor = math.abs(m_fLongSecActual / m_GiroRealDeseado.GetGrados());
			r.SetResta(m_AnguloAct, m_UltAngulo);
			if (r.EsNegativo())
			{
				r.SetResta(TAngulo.c_ZeroAng, r);
			}
			float grados = r.GetGrados();
			fAvance = fFactor * grados;
			break;
		}
		case TModoGiroAnimal.MGA_PARADO_22_DER_NADAR:
		{
			float fFactor = math.abs(m_fLongSecActual / m_GiroRealDeseado.GetGrados());
			r.SetResta(m_AnguloAct, m_UltAngulo);
			if (r.EsNegativo())
			{
				r.SetResta(TAngulo.c_ZeroAng, r);
			}
			float grados = r.GetGrados();
			fAvance = fFactor * grados;
			break;
		}
		}
		AvanzaAnimacion(fAvance);
	}

	private void AntesPrimerRun()
	{
		LanzaNumSecMirarTransicion(6u);
		m_Estado = TEstado.ANMST_AVANCE;
	}

	/// <summary>
	/// Clearing a request only marks the state undefined when that state was running on it; the
	/// sequence stays on screen but stops advancing.
	/// </summary>
	private void GestionaQuitaAnimGiro()
	{
		m_ModoGiro = TModoGiroAnimal.MGA_NINGUNO;
		if (m_Estado == TEstado.ANMST_GIRO)
		{
			m_bEstadoActualIndefinido = true;
		}
	}

	private void GestionaQuitaAnimAvance()
	{
		m_ModoAvance = TModoAvanceAnimal.MAA_NINGUNO;
		if (m_Estado == TEstado.ANMST_AVANCE)
		{
			m_bEstadoActualIndefinido = true;
		}
	}

	private void GestionaPasoAAnimAvance(TModoAvanceAnimal Modo)
	{
		// Relaunches only when entering advance or changing mode; otherwise it just records the
		// mode as launched.
		if (m_Estado != TEstado.ANMST_AVANCE || m_ModoAvance != Modo)
		{
			bool bHayInfoTransPorTabla = false;
			bool _bConfigTransicionNormal = false;
			bool _bSinNada = false;
			int _nFlags = 0;
			// Transition info is looked up only when coming from advance or idle, keyed by the
			// last launched mode; from other states none is used.
			switch (m_Estado)
			{
			case TEstado.ANMST_AVANCE:
				bHayInfoTransPorTabla = Infotransiciones.CompruebaTransicion(ref _bConfigTransicionNormal, ref _nFlags, ref _bSinNada, (uint)m_UltimoModoAvanceLanzado, (uint)Modo, TransicionesPorDefecto.TablaAvanceAnimalAvanceAnimal);
				break;
			case TEstado.ANMST_QUIETO:
				bHayInfoTransPorTabla = Infotransiciones.CompruebaTransicion(ref _bConfigTransicionNormal, ref _nFlags, ref _bSinNada, (uint)m_UltimoModoQuietoLanzado, (uint)Modo, TransicionesPorDefecto.TablaQuietoAnimalAvanceAnimal);
				break;
			}
			LanzaAvance(Modo, bHayInfoTransPorTabla, _bConfigTransicionNormal, _nFlags, _bSinNada);
		}
		else
		{
			m_UltimoModoAvanceLanzado = Modo;
		}
	}

	private void GestionaPasoAAnimGiro(TModoGiroAnimal Modo, TAngulo GiroRealDeseado)
	{
		// Same state and mode is a no-op; otherwise the turn launches with no transition info.
		if (m_Estado == TEstado.ANMST_GIRO && m_ModoGiro == Modo)
		{
			return;
		}
		bool bConTransicion = false;
		bool bHayInfoTransPorTabla = false;
		bool bSincronizada = false;
		int nTicks = 0;
		// Keeps the copy returned by LanzaGiro, which replaces a non-positive angle with
		// SetResta(c_ZeroAng, angle).
		m_GiroRealDeseado.CopyFrom(LanzaGiro(Modo, GiroRealDeseado, bSincronizada, bHayInfoTransPorTabla, nTicks, bConTransicion));
	}

	private void GestionaQuitaAnimLibre()
	{
		m_nSecLibre = uint.MaxValue;
		m_fSecLibreFrame = -1f;
		if (m_Estado == TEstado.ANMST_LIBRE)
		{
			m_bEstadoActualIndefinido = true;
		}
	}

	private void GestionaPasoAAnimLibre(uint nSecLibre, float fSecLibreFrame)
	{
		bool bHayInfoTransPorTabla = false;
		bool _bConfigTransicionNormal = false;
		bool _bSinNada = false;
		int _nFlags = 0;
		// Table info applies only between free sequences; the launch always happens, so requesting
		// the current sequence restarts it.
		switch (m_Estado)
		{
		case TEstado.ANMST_LIBRE:
			bHayInfoTransPorTabla = Infotransiciones.CompruebaTransicion(ref _bConfigTransicionNormal, ref _nFlags, ref _bSinNada, m_UltimonSecLibreLanzado, nSecLibre, TransicionesPorDefecto.TablaLibreLibre);
			break;
		}
		LanzaLibre(nSecLibre, fSecLibreFrame, bHayInfoTransPorTabla, _bConfigTransicionNormal, _nFlags, _bSinNada);
	}

	private void GestionaPasoAAnimQuieto(TModoQuietoAnimal Modo)
	{
		// Idle relaunches only on entering idle or changing mode, with every transition option
		// off.
		if (m_Estado != TEstado.ANMST_QUIETO || m_ModoQuieto != Modo)
		{
			bool _bDestinoConIdle = false;
			bool bConTransicion = false;
			bool _bSinNada = false;
			int nTicks = 0;
			LanzaQuieto(Modo, bConTransicion, _bDestinoConIdle, nTicks, _bSinNada);
		}
	}

	private bool EstasEnModoIndefinido_Y_No_HayPeticionConMasPrioridadQue(TEstado DestEstado)
	{
		// Returns false whenever the state is defined. When undefined, the highest pending request
		// sets the limit: a free request allows only LIBRE, a turn allows up to GIRO, an advance
		// up to AVANCE, and none allows all; e.g. undefined with a turn pending rejects AVANCE
		// because 2 > 1.
		bool result = false;
		if (m_bEstadoActualIndefinido)
		{
			result = true;
			if (m_nSecLibre != uint.MaxValue)
			{
				result = DestEstado <= TEstado.ANMST_LIBRE;
			}
			else if (m_ModoGiro != TModoGiroAnimal.MGA_NINGUNO)
			{
				result = DestEstado <= TEstado.ANMST_GIRO;
			}
			else if (m_ModoAvance != TModoAvanceAnimal.MAA_NINGUNO)
			{
				result = DestEstado <= TEstado.ANMST_AVANCE;
			}
		}
		return result;
	}

	private TAngulo LanzaGiro(TModoGiroAnimal Modo, TAngulo GiroRealDeseado, bool bHayInfoTransPorTabla, bool bConTransicion, int nTicks = 0, bool bSincronizada = false)
	{
		TAngulo result = default(TAngulo);
		// State, undefined flag and last mode are updated even when the mode matches no case and
		// no sequence launches.
		m_Estado = TEstado.ANMST_GIRO;
		m_bEstadoActualIndefinido = false;
		m_UltimoModoGiroLanzado = Modo;
		result.CopyFrom(GiroRealDeseado);
		bool bNegativo = !GiroRealDeseado.EsPositivo();
		if (bNegativo)
		{
			result.SetResta(TAngulo.c_ZeroAng, GiroRealDeseado);
		}
		uint nNumSec = uint.MaxValue;
		float fFrame = -1f;
		switch (Modo)
		{
		case TModoGiroAnimal.MGA_PARADO_22_IZ:
			m_AnguloSecuenciaGiro.SetGrados(22f);
			// Both branches choose the same sequence, so the sign of the angle does not change
			// which sequence plays.
			nNumSec = ((!bNegativo) ? 13u : 13u);
			break;
		case TModoGiroAnimal.MGA_PARADO_22_IZ_NADAR:
			m_AnguloSecuenciaGiro.SetGrados(22f);
			nNumSec = ((!bNegativo) ? 557u : 557u);
			break;
		case TModoGiroAnimal.MGA_PARADO_22_DER:
			m_AnguloSecuenciaGiro.SetGrados(22f);
			nNumSec = ((!bNegativo) ? 13u : 13u);
			break;
		case TModoGiroAnimal.MGA_PARADO_22_DER_NADAR:
			m_AnguloSecuenciaGiro.SetGrados(22f);
			nNumSec = ((!bNegativo) ? 557u : 557u);
			break;
		}
		if (nNumSec != uint.MaxValue)
		{
			LanzaNumSecMirarTransicion(nNumSec, bHayInfoTransPorTabla, bConTransicion, (uint)nTicks, bSincronizada, fFrame);
		}
		return result;
	}

	private void LanzaAvance(TModoAvanceAnimal Modo, bool bHayInfoTransPorTabla, bool bConTransicion, int nTicks = 0, bool bSincronizada = false, float _fFrame = -1f)
	{
		m_Estado = TEstado.ANMST_AVANCE;
		m_bEstadoActualIndefinido = false;
		m_UltimoModoAvanceLanzado = Modo;
		uint nNumSec = uint.MaxValue;
		float fFrame = _fFrame;
		// Straight and sideways variants share a sequence within walking, running and swimming.
		switch (Modo)
		{
		case TModoAvanceAnimal.MAA_AVANZANDO:
		case TModoAvanceAnimal.MAA_AVANZANDO_DER:
		case TModoAvanceAnimal.MAA_AVANZANDO_IZQ:
			nNumSec = 13u;
			break;
		case TModoAvanceAnimal.MAA_CORRIENDO:
		case TModoAvanceAnimal.MAA_CORRIENDO_DER:
		case TModoAvanceAnimal.MAA_CORRIENDO_IZQ:
			nNumSec = 29u;
			break;
		case TModoAvanceAnimal.MAA_RETROCEDIENDO:
			nNumSec = 772u;
			break;
		case TModoAvanceAnimal.MAA_AVANZANDO_NADAR:
		case TModoAvanceAnimal.MAA_AVANZANDO_DER_NADAR:
		case TModoAvanceAnimal.MAA_AVANZANDO_IZQ_NADAR:
			nNumSec = 557u;
			break;
		case TModoAvanceAnimal.MAA_RETROCEDIENDO_NADAR:
			nNumSec = 773u;
			break;
		}
		if (nNumSec != uint.MaxValue)
		{
			LanzaNumSecMirarTransicion(nNumSec, bHayInfoTransPorTabla, bConTransicion, (uint)nTicks, bSincronizada, fFrame);
		}
	}

	private void LanzaQuieto(TModoQuietoAnimal Modo, bool bHayInfoTransPorTabla, bool bConTransicion, int nTicks = 0, bool bSincronizada = false)
	{
		m_Estado = TEstado.ANMST_QUIETO;
		m_bEstadoActualIndefinido = false;
		m_UltimoModoQuietoLanzado = Modo;
		float fFrame = -1f;
		uint nNumSec = uint.MaxValue;
		switch (Modo)
		{
		case TModoQuietoAnimal.MQA_DE_PIE:
			nNumSec = 6u;
			break;
		case TModoQuietoAnimal.MQA_EN_AGUA:
			nNumSec = 567u;
			break;
		}
		if (nNumSec != uint.MaxValue)
		{
			LanzaNumSecMirarTransicion(nNumSec, bHayInfoTransPorTabla, bConTransicion, (uint)nTicks, bSincronizada, fFrame);
		}
	}

	private void LanzaLibre(uint nSecLibre, float fSecLibreFrame, bool bHayInfoTransPorTabla, bool bConTransicion, int nTicks = 0, bool bSincronizada = false)
	{
		m_Estado = TEstado.ANMST_LIBRE;
		m_UltimonSecLibreLanzado = nSecLibre;
		m_bEstadoActualIndefinido = false;
		if (nSecLibre != uint.MaxValue)
		{
			LanzaNumSecMirarTransicion(nSecLibre, bHayInfoTransPorTabla, bConTransicion, (uint)nTicks, bSincronizada, fSecLibreFrame);
			// After launching, nodes are updated from the start of the sequence up to the
			// requested frame.
			UpdateNodosDesdeInicioHasta(fSecLibreFrame);
		}
		// Keeps a manual-advance sequence's normalised frame in step right after launch.
		if (SecActEsAvanceManual())
		{
			UpdateFrameNormalizado();
		}
	}

	private string GetStrEstado(TEstado Estado)
	{
		// Labels the state, adding "(Indef)" when it is undefined; values outside the enum yield
		// "DESCONOCIDO".
		if (!m_bEstadoActualIndefinido)
		{
			switch (Estado)
			{
			case TEstado.ANMST_QUIETO:
				return "QUIETO";
			case TEstado.ANMST_AVANCE:
				return "AVANCE";
			case TEstado.ANMST_GIRO:
				return "GIRO";
			case TEstado.ANMST_LIBRE:
				return "LIBRE";
			}
		}
		else
		{
			switch (Estado)
			{
			case TEstado.ANMST_QUIETO:
				return "QUIETO (Indef)";
			case TEstado.ANMST_AVANCE:
				return "AVANCE (Indef)";
			case TEstado.ANMST_GIRO:
				return "GIRO   (Indef)";
			case TEstado.ANMST_LIBRE:
				return "LIBRE  (Indef)";
			}
		}
		return "DESCONOCIDO";
	}
}
