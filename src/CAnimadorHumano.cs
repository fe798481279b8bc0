/*
 * Drives a human character's animation as a five-state machine. Requests arrive through the
 * Anim_Set and Anim_Quita overrides, and the per-tick work runs in RunParticular. Each request is
 * stored first and launched only if the current state has equal or lower priority, or if the
 * current state has been released; lower TEstado values win. A launch goes through a
 * GestionaPasoAAnim method, which looks up a transition in a TransicionesPorDefecto table keyed by
 * the last launched mode or sequence, and then through a Lanza method, which maps the mode to a
 * sequence number and starts it. Removing the active request marks the state undefined, and
 * RunParticular then resumes the highest pending request. Advance, turn and wound states step
 * frames from the distance or angle covered since the last tick, not from elapsed time.
 */
using Unity.Mathematics;

/// <summary>
/// Base-class members such as m_nSecuenciaAct, m_bLanzaSecuencias, m_fLongSecActual,
/// m_bPintadoEnTickAnterior and the last/current position and angle pairs are only read here, never
/// assigned.
/// </summary>
public class CAnimadorHumano : CAnimador
{
	/// <summary>
	/// Declaration order is priority order: the Anim_Set methods compare with &gt;=, so a request
	/// for state X launches when the current value is X or any later value. Reordering these
	/// members changes which request interrupts which.
	/// </summary>
	private enum TEstado
	{
		ANMST_HERIDO,
		ANMST_LIBRE,
		ANMST_GIRO,
		ANMST_AVANCE,
		ANMST_QUIETO
	}

	/// <summary>
	/// Current state of the machine. BorraVars starts it at ANMST_QUIETO, and it is changed only by
	/// the Lanza methods.
	/// </summary>
	private TEstado m_Estado;

	/// <summary>
	/// Frame step per tick for the free sequence when it is not manually advanced.
	/// Anim_SetVelAvanceSecLibre keeps it at zero or above.
	/// </summary>
	private float m_fVelAvanceSecLibre;

	/// <summary>
	/// Set when the request that owns the current state is removed. While it is set, RunParticular
	/// skips per-state work and calls GestionaPasoAPorDefinir, and the Anim_Set methods may launch
	/// lower-priority requests.
	/// </summary>
	private bool m_bEstadoActualIndefinido;

	/// <summary>
	/// Wound variant chosen by GestionaPasoAAnimHerido. It decides which sequence LanzaHerido
	/// starts and how EjecutaAnimHerido steps frames.
	/// </summary>
	private TModoHerido m_ModoHerido;

	/// <summary>
	/// Requested wound sequence, with uint.MaxValue meaning none.
	/// </summary>
	private uint m_nSecHerido;

	/// <summary>
	/// Pending free-sequence request, with uint.MaxValue meaning none. It is checked first by
	/// GestionaPasoAPorDefinir and by the priority test.
	/// </summary>
	public uint m_nSecLibre;

	/// <summary>
	/// Start frame for the free sequence, with -1 meaning none set.
	/// </summary>
	private float m_fSecLibreFrame;

	/// <summary>
	/// Pending turn request. Zero means no turn.
	/// </summary>
	private TModoGiro m_ModoGiro;

	/// <summary>
	/// Requested turn angle. After a launch, GestionaPasoAAnimGiro overwrites it with the magnitude
	/// returned by LanzaGiro, so EjecutaAnimGiro sees a non-negative value.
	/// </summary>
	private TAngulo m_GiroRealDeseado;

	/// <summary>
	/// Pending advance mode. Zero means none, and Anim_SetModoAvance assigns it only after the
	/// launch so the launch can compare against the previous value.
	/// </summary>
	private TModoAvance m_ModoAvance;

	/// <summary>
	/// Pending still mode. It is the fallback when no free, turn or advance request exists.
	/// </summary>
	private TModoQuieto m_ModoQuieto;

	/// <summary>
	/// Angle that the launched turn sequence covers, either 90 or 180 degrees. It is passed to
	/// CompensaGiroVolumen together with the requested angle.
	/// </summary>
	private TAngulo m_AnguloSecuenciaGiro;

	/// <summary>
	/// Sequence used by MQ_ESPECIAL. It stays at uint.MaxValue until
	/// Anim_SetSecuenciaQuietoEspecial is called, and at that value nothing is launched.
	/// </summary>
	private uint m_uSecuenciaEspecial;

	/// <summary>
	/// The m_Ultimo fields record what the Lanza methods last started. They are the "from" keys for
	/// the transition tables, so they must be updated on every launch.
	/// </summary>
	private TModoHerido m_UltimoModoHeridoLanzado;

	private uint m_UltimonSecLibreLanzado;

	private TModoGiro m_UltimoModoGiroLanzado;

	private TModoAvance m_UltimoModoAvanceLanzado;

	private TModoQuieto m_UltimoModoQuietoLanzado;

	/// <summary>
	/// EjecutaAnimAvance and EjecutaAnimHerido repeat these step lengths as literals, so a change
	/// here must also be made there.
	/// </summary>
	private const float PASOANIMAVANCE_ANDANDO = 52f;

	private const float PASOANIMAVANCE_CORRIENDO = 120f;

	private const float PASOANIMAVANCE_ANDANDO_BAJAR_ESCALERAS = 20.5f;

	private const float PASOANIMAVANCE_ANDANDO_SUBIR_ESCALERAS = 36.2f;

	private const float PASOANIMAVANCE_CORRIENDO_BAJAR_ESCALERAS = 52f;

	private const float PASOANIMAVANCE_CORRIENDO_SUBIR_ESCALERAS = 52f;

	private const float PASOANIMAVANCE_NADANDO = 65f;

	public CAnimadorHumano()
	{
	}

	/// <summary>
	/// Releases any previous setup and resets the fields before the base class initialises, so a
	/// reused animator starts in the standing still state.
	/// </summary>
	public override int Init(string pszToken, CMsb Par, int iEscenario, bool bConSombra)
	{
		End();
		BorraVars();
		return base.Init(pszToken, Par, iEscenario, bConSombra);
	}

	public override void End()
	{
		// End is safe to call twice: base teardown and LiberaVars run only while IsOk reports an
		// initialised animator.
		if (IsOk())
		{
			base.End();
			LiberaVars();
		}
	}

	/// <summary>
	/// Per-tick update. A state whose request was removed during the switch is still resolved in
	/// the same tick by the final check, because the removal sets m_bEstadoActualIndefinido.
	/// </summary>
	public override void RunParticular()
	{
		// A sequence launched in this same tick is not advanced, so its first frame is shown as
		// launched.
		if (!m_bEstadoActualIndefinido && !GetSecuenciaRecienLanzada())
		{
			switch (m_Estado)
			{
			case TEstado.ANMST_HERIDO:
				// While a static wound plays and the character starts advancing, passing
				// uint.MaxValue re-evaluates the wound mode. It can then switch to the walking or
				// running wound without a new sequence request.
				if (m_ModoHerido == TModoHerido.MH_ESTATICO && m_ModoAvance != 0)
				{
					GestionaPasoAAnimHerido(uint.MaxValue);
				}
				EjecutaAnimHerido();
				// When the wound sequence finishes, the wound state is released. The check at the
				// end of this method then picks the next request.
				if (SecuenciaIsAtEnd())
				{
					GestionaQuitaAnimHerido();
				}
				break;
			case TEstado.ANMST_QUIETO:
				// Frames advance only if the character was drawn in the previous tick. Off-screen
				// characters keep their frame.
				if (m_bPintadoEnTickAnterior)
				{
					if (SecActEsAvanceManual())
					{
						UpdateFrameNormalizado();
					}
					else
					{
						AvanzaAnimacion(1f);
					}
				}
				break;
			case TEstado.ANMST_LIBRE:
				// The playing sequence no longer matches the stored request while sequence
				// launching is off. The aim-with-elevation sound is ended and the state is
				// re-resolved from the stored requests.
				if (m_nSecLibre != m_nSecuenciaAct && !m_bLanzaSecuencias)
				{
					m_pBichoSonidosLogicos.TerminaApuntaDisparaConElevacion();
					GestionaPasoAPorDefinir();
				}
				if (m_bPintadoEnTickAnterior)
				{
					if (SecActEsAvanceManual())
					{
						UpdateFrameNormalizado();
					}
					else
					{
						AvanzaAnimacion(m_fVelAvanceSecLibre);
					}
					// When SecActEsPonerYOlvidar reports true, the free sequence clears its own
					// request when it reaches the end. The state then becomes undefined and is
					// resolved below.
					if (SecActEsPonerYOlvidar() && SecuenciaIsAtEnd())
					{
						GestionaQuitaAnimLibre();
					}
				}
				break;
			case TEstado.ANMST_GIRO:
				EjecutaAnimGiro();
				break;
			case TEstado.ANMST_AVANCE:
				// Advance frames depend on position and angle deltas, so they are computed only
				// when the character was drawn.
				if (m_bPintadoEnTickAnterior)
				{
					EjecutaAnimAvance();
				}
				break;
			}
		}
		if (m_bEstadoActualIndefinido)
		{
			GestionaPasoAPorDefinir();
		}
	}

	public override void BeforeDrawParticular(TAngulo Angulo, TDescriptorPosicion DescPos, uint uEscenario)
	{
		// Every state calls Update with the same arguments. A value outside the five states does
		// nothing.
		switch (m_Estado)
		{
		case TEstado.ANMST_HERIDO:
		case TEstado.ANMST_AVANCE:
		case TEstado.ANMST_QUIETO:
			Update(Angulo, DescPos, uEscenario);
			break;
		case TEstado.ANMST_GIRO:
			Update(Angulo, DescPos, uEscenario);
			break;
		case TEstado.ANMST_LIBRE:
			Update(Angulo, DescPos, uEscenario);
			break;
		}
	}

	/// <summary>
	/// Chooses the wound variant from what the character is doing. In the free and wound states an
	/// advance mode takes precedence over a still mode, and with neither the result is MH_NINGUNO.
	/// A turn or still state gives MH_ESTATICO.
	/// </summary>
	public override TModoHerido QueModoHeridoCorresponde()
	{
		TModoHerido result = TModoHerido.MH_NINGUNO;
		if (m_Estado == TEstado.ANMST_LIBRE)
		{
			if (m_ModoAvance != 0)
			{
				result = GetModoHeridoSuponiendoAvance();
			}
			else if (m_ModoQuieto != 0)
			{
				result = TModoHerido.MH_ESTATICO;
			}
		}
		else
		{
			switch (m_Estado)
			{
			case TEstado.ANMST_GIRO:
			case TEstado.ANMST_QUIETO:
				result = TModoHerido.MH_ESTATICO;
				break;
			case TEstado.ANMST_AVANCE:
				result = GetModoHeridoSuponiendoAvance();
				break;
			case TEstado.ANMST_HERIDO:
				if (m_ModoAvance != 0)
				{
					result = GetModoHeridoSuponiendoAvance();
				}
				else if (m_ModoQuieto != 0)
				{
					result = TModoHerido.MH_ESTATICO;
				}
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Walking and running wounds need their fixed sequences, 42 and 35, which are the ones
	/// LanzaHerido starts. The remaining listed modes need no sequence check, and a value not
	/// listed returns false.
	/// </summary>
	public override bool PodriaPonerSecuenciaAsociadaModoHerido(TModoHerido ModoHerido)
	{
		bool result = false;
		switch (ModoHerido)
		{
		case TModoHerido.MH_NINGUNO:
			result = true;
			break;
		case TModoHerido.MH_ESTATICO:
			result = true;
			break;
		case TModoHerido.MH_ESTANDAR:
			result = true;
			break;
		case TModoHerido.MH_ANDANDO:
			result = TieneSecuencia(42u);
			break;
		case TModoHerido.MH_CORRIENDO:
			result = TieneSecuencia(35u);
			break;
		}
		return result;
	}

	/// <summary>
	/// One method handles both directions. When reading, the fields are reset first and then
	/// overwritten from the stream in the order below. The base class is serialised first, and the
	/// field order here is the save format.
	/// </summary>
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
			// Enums are stored as a single byte and cast back, so each enum value must fit in 0 to
			// 255.
			m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
			m_fVelAvanceSecLibre = _pRW.savType(m_fVelAvanceSecLibre);
			m_bEstadoActualIndefinido = _pRW.savType(m_bEstadoActualIndefinido);
			m_ModoHerido = (TModoHerido)_pRW.savType((byte)m_ModoHerido);
			m_nSecHerido = _pRW.savType(m_nSecHerido);
			m_nSecLibre = _pRW.savType(m_nSecLibre);
			m_fSecLibreFrame = _pRW.savType(m_fSecLibreFrame);
			m_ModoGiro = (TModoGiro)_pRW.savType((byte)m_ModoGiro);
			m_GiroRealDeseado = _pRW.savType(m_GiroRealDeseado);
			m_ModoAvance = (TModoAvance)_pRW.savType((byte)m_ModoAvance);
			m_ModoQuieto = (TModoQuieto)_pRW.savType((byte)m_ModoQuieto);
			m_AnguloSecuenciaGiro = _pRW.savType(m_AnguloSecuenciaGiro);
			m_uSecuenciaEspecial = _pRW.savType(m_uSecuenciaEspecial);
			m_UltimoModoHeridoLanzado = (TModoHerido)_pRW.savType((byte)m_UltimoModoHeridoLanzado);
			m_UltimonSecLibreLanzado = _pRW.savType(m_UltimonSecLibreLanzado);
			m_UltimoModoGiroLanzado = (TModoGiro)_pRW.savType((byte)m_UltimoModoGiroLanzado);
			m_UltimoModoAvanceLanzado = (TModoAvance)_pRW.savType((byte)m_UltimoModoAvanceLanzado);
			m_UltimoModoQuietoLanzado = (TModoQuieto)_pRW.savType((byte)m_UltimoModoQuietoLanzado);
			// miSav returns 0 without touching the stream, and its result is not used.
			miSav(_pRW);
			// result is not updated after base.Serialise, so this branch is never taken.
			if (result != 0)
			{
				LiberaVars();
				base.End();
			}
		}
		return result;
	}

	/// <summary>
	/// The request is always stored. HERIDO is the lowest state value, so the first test holds for
	/// every declared state and the wound is handled from any state.
	/// </summary>
	public override void Anim_SetSecHerido(uint nSecHerido)
	{
		m_nSecHerido = nSecHerido;
		if (m_Estado >= TEstado.ANMST_HERIDO || EstasEnModoIndefinido_Y_No_HayPeticionConMasPrioridadQue(TEstado.ANMST_HERIDO))
		{
			GestionaPasoAAnimHerido(nSecHerido);
		}
	}

	public override void Anim_QuitaSecHerido()
	{
		GestionaQuitaAnimHerido();
	}

	public override void Anim_SetSecLibre(uint nSecLibre, float fSecLibreFrame, float fVelAvance = 1f)
	{
		// uint.MaxValue is ignored completely. It does not clear an existing request;
		// Anim_QuitaSecLibre does that.
		if (nSecLibre != uint.MaxValue)
		{
			m_nSecLibre = nSecLibre;
			m_fSecLibreFrame = fSecLibreFrame;
			m_fVelAvanceSecLibre = fVelAvance;
			// The request is stored even when a higher-priority state blocks it, so
			// GestionaPasoAPorDefinir can launch it after that state is released.
			if (m_Estado >= TEstado.ANMST_LIBRE || EstasEnModoIndefinido_Y_No_HayPeticionConMasPrioridadQue(TEstado.ANMST_LIBRE))
			{
				GestionaPasoAAnimLibre(nSecLibre, fSecLibreFrame);
			}
		}
	}

	/// <summary>
	/// Negative speeds are clamped, so -2 becomes 0 and the free sequence then holds its frame.
	/// </summary>
	public override void Anim_SetVelAvanceSecLibre(float fVelAvance)
	{
		m_fVelAvanceSecLibre = fVelAvance;
		if (m_fVelAvanceSecLibre < 0f)
		{
			m_fVelAvanceSecLibre = 0f;
		}
	}

	public override void Anim_QuitaSecLibre()
	{
		GestionaQuitaAnimLibre();
	}

	public override void Anim_SetModoGiro(TModoGiro mg, TAngulo GiroRealDeseado)
	{
		// A new turn ends a wound first, so the turn is not blocked by the wound state.
		if (m_Estado == TEstado.ANMST_HERIDO && mg != 0)
		{
			GestionaQuitaAnimHerido();
		}
		// The angle is stored before the launch so it is kept even if the turn is blocked. A
		// successful launch replaces it with the magnitude.
		m_GiroRealDeseado.CopyFrom(GiroRealDeseado);
		if (mg != 0)
		{
			if (m_Estado >= TEstado.ANMST_GIRO || EstasEnModoIndefinido_Y_No_HayPeticionConMasPrioridadQue(TEstado.ANMST_GIRO))
			{
				GestionaPasoAAnimGiro(mg, GiroRealDeseado);
			}
		}
		else
		{
			GestionaQuitaAnimGiro();
		}
		// The mode is assigned last, so GestionaPasoAAnimGiro runs while m_ModoGiro still holds
		// the previous mode.
		m_ModoGiro = mg;
	}

	public override void Anim_SetModoAvance(TModoAvance ma)
	{
		// Walking and running wounds stay active while advancing, so EjecutaAnimHerido can animate
		// them. Any other wound is released when an advance starts.
		if (m_Estado == TEstado.ANMST_HERIDO && m_ModoHerido != TModoHerido.MH_ANDANDO && m_ModoHerido != TModoHerido.MH_CORRIENDO && ma != 0)
		{
			GestionaQuitaAnimHerido();
		}
		if (ma != 0)
		{
			if (m_Estado >= TEstado.ANMST_AVANCE || EstasEnModoIndefinido_Y_No_HayPeticionConMasPrioridadQue(TEstado.ANMST_AVANCE))
			{
				GestionaPasoAAnimAvance(ma);
			}
		}
		else
		{
			GestionaQuitaAnimAvance();
		}
		// Assigned after the launch because GestionaPasoAAnimAvance compares m_ModoAvance with ma
		// to skip relaunching the same mode.
		m_ModoAvance = ma;
	}

	public override void Anim_SetModoQuieto(TModoQuieto mq)
	{
		// A non-static wound is released when a still mode arrives. A static wound stays, because
		// it is already the still-pose wound.
		if (m_Estado == TEstado.ANMST_HERIDO && m_ModoHerido != TModoHerido.MH_ESTATICO && mq != 0)
		{
			GestionaQuitaAnimHerido();
		}
		// Unlike the other setters there is no removal path. A zero mode is passed to
		// GestionaPasoAAnimQuieto and launched like any other still mode.
		if (m_Estado >= TEstado.ANMST_QUIETO || EstasEnModoIndefinido_Y_No_HayPeticionConMasPrioridadQue(TEstado.ANMST_QUIETO))
		{
			GestionaPasoAAnimQuieto(mq);
		}
		// Assigned after the launch so GestionaPasoAAnimQuieto can detect that the mode is
		// unchanged and skip the relaunch.
		m_ModoQuieto = mq;
	}

	public override void Anim_SetSecuenciaQuietoEspecial(uint nSecEspecial)
	{
		// Only stores the sequence. It takes effect the next time LanzaQuieto runs with
		// MQ_ESPECIAL.
		m_uSecuenciaEspecial = nSecEspecial;
	}

	public override TModoAvance GetModoAvanceActual()
	{
		return m_ModoAvance;
	}

	/// <summary>
	/// Maps every advance mode to the wound that can play over it. Walking-type modes give
	/// MH_ANDANDO, running-type modes give MH_CORRIENDO, sideways and wall-hugging modes give
	/// MH_ESTATICO, and carrying, climbing, swimming and facade modes give MH_ESTANDAR. Modes not
	/// listed, such as the hook-climbing and diving-with-corpse modes, give MH_NINGUNO.
	/// </summary>
	private TModoHerido GetModoHeridoSuponiendoAvance()
	{
		TModoHerido result = TModoHerido.MH_NINGUNO;
		switch (m_ModoAvance)
		{
		case TModoAvance.MA_ANDANDO:
			result = TModoHerido.MH_ANDANDO;
			break;
		case TModoAvance.MA_ANDANDO_SUBIR_ESCALON:
			result = TModoHerido.MH_ANDANDO;
			break;
		case TModoAvance.MA_ANDANDO_LINTERNA:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_ANDANDO_DETECTOR:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_ANDANDO_AMENAZANTE:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_ANDANDO_IZQ:
			result = TModoHerido.MH_ANDANDO;
			break;
		case TModoAvance.MA_ANDANDO_DER:
			result = TModoHerido.MH_ANDANDO;
			break;
		case TModoAvance.MA_ANDANDO_LADO_IZQ:
			result = TModoHerido.MH_ESTATICO;
			break;
		case TModoAvance.MA_ANDANDO_LADO_DER:
			result = TModoHerido.MH_ESTATICO;
			break;
		case TModoAvance.MA_PEGADO_PARED_IZQ:
			result = TModoHerido.MH_ESTATICO;
			break;
		case TModoAvance.MA_PEGADO_PARED_DRH:
			result = TModoHerido.MH_ESTATICO;
			break;
		case TModoAvance.MA_ANDANDO_BAJAR_ESCALERAS:
			result = TModoHerido.MH_ANDANDO;
			break;
		case TModoAvance.MA_ANDANDO_SUBIR_ESCALERAS:
			result = TModoHerido.MH_ANDANDO;
			break;
		case TModoAvance.MA_ANDANDO_CON_CADAVER:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_ANDANDO_ARRASTRANDO_CADAVER:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_ANDANDO_CON_CAJA:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_ANDANDO_CON_BIDON:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_ANDANDO_AGUA:
			result = TModoHerido.MH_ANDANDO;
			break;
		case TModoAvance.MA_ANDANDO_SIGILOSO:
			result = TModoHerido.MH_ANDANDO;
			break;
		case TModoAvance.MA_CORRIENDO:
			result = TModoHerido.MH_CORRIENDO;
			break;
		case TModoAvance.MA_CORRIENDO_LINTERNA:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_CORRIENDO_DETECTOR:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_CORRIENDO_AMENAZANTE:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_CORRIENDO_IZQ:
			result = TModoHerido.MH_CORRIENDO;
			break;
		case TModoAvance.MA_CORRIENDO_DER:
			result = TModoHerido.MH_CORRIENDO;
			break;
		case TModoAvance.MA_CORRIENDO_AGUA:
			result = TModoHerido.MH_CORRIENDO;
			break;
		case TModoAvance.MA_CORRIENDO_BAJAR_ESCALERAS:
			result = TModoHerido.MH_CORRIENDO;
			break;
		case TModoAvance.MA_CORRIENDO_SUBIR_ESCALERAS:
			result = TModoHerido.MH_CORRIENDO;
			break;
		case TModoAvance.MA_ARRASTRANDO:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_ENCORVADO:
			result = TModoHerido.MH_ANDANDO;
			break;
		case TModoAvance.MA_ENCORVADO_CORRIENDO:
			result = TModoHerido.MH_CORRIENDO;
			break;
		case TModoAvance.MA_ESCALANDO_SUBIR:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_ESCALANDO_BAJAR:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_ESCALANDO_ANTIGUO:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_ESCALANDO_SUBIR_MURO:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_ESCALANDO_BAJAR_MURO:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_PASANDO_CABLE:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_SUBIR_PALO:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_BAJAR_PALO:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_NADANDO:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_NADANDO_RAPIDO:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_BUCEANDO:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_BUCEANDO_TIBURON:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_BUCEANDO_COCODRILO:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_BUCEANDO_MORSA:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_NADANDO_MORSA:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_NADANDO_COCODRILO:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_BUCEANDO_RAPIDO:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_FACHADA_MOV_ARRIBA:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_FACHADA_MOV_ABAJO:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_FACHADA_MOV_DERECHA:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_FACHADA_MOV_IZQUIERDA:
			result = TModoHerido.MH_ESTANDAR;
			break;
		case TModoAvance.MA_DERRIBANDO_PUERTA:
			result = TModoHerido.MH_CORRIENDO;
			break;
		case TModoAvance.MA_AVANZAR_CABLE_GARFIO:
			result = TModoHerido.MH_CORRIENDO;
			break;
		case TModoAvance.MA_RETROCEDER_CABLE_GARFIO:
			result = TModoHerido.MH_CORRIENDO;
			break;
		case TModoAvance.MA_ANDANDO_CON_CAJA_PUERTO:
			result = TModoHerido.MH_ANDANDO;
			break;
		case TModoAvance.MA_AMETRALLADORA_STRAFE_IZ:
			result = TModoHerido.MH_ANDANDO;
			break;
		case TModoAvance.MA_AMETRALLADORA_STRAFE_DER:
			result = TModoHerido.MH_ANDANDO;
			break;
		case TModoAvance.MA_ANDANDO_MARCIAL:
			result = TModoHerido.MH_ANDANDO;
			break;
		case TModoAvance.MA_ANDANDO_PRESO:
			result = TModoHerido.MH_ANDANDO;
			break;
		case TModoAvance.MA_NINGUNO:
			result = TModoHerido.MH_NINGUNO;
			break;
		}
		return result;
	}

	private int miSav(ISavRW _pRW)
	{
		return 0;
	}

	/// <summary>
	/// Resets to the default: standing still with no pending requests. uint.MaxValue marks "no
	/// sequence" and -1 marks "no frame". Init and Serialise both rely on this.
	/// </summary>
	private void BorraVars()
	{
		m_Estado = TEstado.ANMST_QUIETO;
		m_ModoQuieto = TModoQuieto.MQ_DE_PIE;
		m_ModoAvance = TModoAvance.MA_NINGUNO;
		m_ModoGiro = TModoGiro.MG_NINGUNO;
		m_ModoHerido = TModoHerido.MH_NINGUNO;
		m_nSecLibre = uint.MaxValue;
		m_nSecHerido = uint.MaxValue;
		m_fSecLibreFrame = -1f;
		m_bEstadoActualIndefinido = false;
		m_UltimoModoHeridoLanzado = TModoHerido.MH_NINGUNO;
		m_UltimonSecLibreLanzado = uint.MaxValue;
		m_uSecuenciaEspecial = uint.MaxValue;
		m_UltimoModoGiroLanzado = TModoGiro.MG_NINGUNO;
		m_UltimoModoAvanceLanzado = TModoAvance.MA_NINGUNO;
		m_UltimoModoQuietoLanzado = TModoQuieto.MQ_DE_PIE;
		m_fVelAvanceSecLibre = 1f;
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// nSecHerido == uint.MaxValue re-evaluates the wound mode without launching a new static wound
	/// sequence; a switch from the static wound to a walking or running one still launches that one.
	/// </summary>
	private void GestionaPasoAAnimHerido(uint nSecHerido)
	{
		// The previous mode is kept so that a switch from the static wound to an advancing one can
		// be detected below.
		TModoHerido modoHerido = m_ModoHerido;
		m_ModoHerido = QueModoHeridoCorresponde();
		// If the computed wound needs a sequence this character lacks, the static wound is used
		// instead. For example, with no sequence 42 a walking wound becomes static.
		if (!PodriaPonerSecuenciaAsociadaModoHerido(m_ModoHerido))
		{
			m_ModoHerido = TModoHerido.MH_ESTATICO;
		}
		switch (m_Estado)
		{
		case TEstado.ANMST_HERIDO:
			// The standard wound plays no sequence, so the wound state is released and the advance
			// it accompanies resumes through the undefined-state path.
			if (m_ModoHerido == TModoHerido.MH_ESTANDAR)
			{
				GestionaQuitaAnimHerido();
				break;
			}
			// Relaunches only when moving from a static wound while advancing, and only if there
			// is a real sequence or the mode changed. Example: a static wound while the character
			// starts walking, called from RunParticular with uint.MaxValue, becomes MH_ANDANDO and
			// launches sequence 42 with a 10-tick transition.
			if (modoHerido == TModoHerido.MH_ESTATICO && m_ModoAvance != 0 && (nSecHerido != uint.MaxValue || m_ModoHerido != TModoHerido.MH_ESTATICO))
			{
				LanzaHerido(nSecHerido, bHayInfoTransPorTabla: true, bConTransicion: true, 10);
			}
			break;
		case TEstado.ANMST_QUIETO:
			// From still or advance states the wound starts immediately, with no transition.
			// uint.MaxValue launches nothing here.
			if (nSecHerido != uint.MaxValue)
			{
				LanzaHerido(nSecHerido, bHayInfoTransPorTabla: false, bConTransicion: false);
			}
			break;
		case TEstado.ANMST_AVANCE:
			if (nSecHerido != uint.MaxValue)
			{
				LanzaHerido(nSecHerido, bHayInfoTransPorTabla: false, bConTransicion: false);
			}
			break;
		default:
			if (nSecHerido != uint.MaxValue)
			{
				// From the free or turn states the wound blends in over 4 ticks.
				LanzaHerido(nSecHerido, bHayInfoTransPorTabla: false, bConTransicion: true, 4);
			}
			break;
		}
	}

	private void GestionaQuitaAnimHerido()
	{
		// Clears the request. The state becomes undefined only if the wound is what is playing, so
		// removing a wound that never launched does not disturb the current state.
		m_nSecHerido = uint.MaxValue;
		if (m_Estado == TEstado.ANMST_HERIDO)
		{
			m_bEstadoActualIndefinido = true;
		}
	}

	private void GestionaPasoAAnimLibre(uint nSecLibre, float fSecLibreFrame)
	{
		bool bHayQuitarAntesDePoner = false;
		bool bPonerFinalTrasHacerQuitar = false;
		int nTicksQuitarAntesDePoner = 0;
		float longitudSecuencia = 0f;
		bool bHayInfoTransPorTabla = false;
		bool bLanzaLibre = true;
		switch (m_Estado)
		{
		case TEstado.ANMST_HERIDO:
			// When GetPonerFinalTrasHerido reports true for this sequence, it is launched at the
			// frame equal to its length, without a transition, and the normal launch below is
			// skipped. Otherwise it launches without table information.
			if (GetPonerFinalTrasHerido(nSecLibre))
			{
				bLanzaLibre = false;
				longitudSecuencia = GetLongitudSecuencia(nSecLibre);
				LanzaLibre(nSecLibre, longitudSecuencia, bHayInfoTransPorTabla: false, bConTransicion: false);
			}
			break;
		case TEstado.ANMST_LIBRE:
			// Each case looks up the transition from the last launched free sequence or mode to
			// the new sequence. The lookup fills the quit-before-put flag, its tick count and the
			// put-final flag. From the turn state no table is consulted.
			bHayInfoTransPorTabla = Infotransiciones.CompruebaTransicion(ref bHayQuitarAntesDePoner, ref nTicksQuitarAntesDePoner, ref bPonerFinalTrasHacerQuitar, m_UltimonSecLibreLanzado, nSecLibre, TransicionesPorDefecto.TablaLibreLibre);
			break;
		case TEstado.ANMST_AVANCE:
			bHayInfoTransPorTabla = Infotransiciones.CompruebaTransicion(ref bHayQuitarAntesDePoner, ref nTicksQuitarAntesDePoner, ref bPonerFinalTrasHacerQuitar, (uint)m_UltimoModoAvanceLanzado, nSecLibre, TransicionesPorDefecto.TablaAvanceLibre);
			break;
		case TEstado.ANMST_QUIETO:
			bHayInfoTransPorTabla = Infotransiciones.CompruebaTransicion(ref bHayQuitarAntesDePoner, ref nTicksQuitarAntesDePoner, ref bPonerFinalTrasHacerQuitar, (uint)m_UltimoModoQuietoLanzado, nSecLibre, TransicionesPorDefecto.TablaQuietoLibre);
			break;
		}
		if (bLanzaLibre)
		{
			// The table flags map by position: bHayQuitarAntesDePoner becomes bConTransicion,
			// nTicksQuitarAntesDePoner becomes nTicks, and bPonerFinalTrasHacerQuitar becomes
			// bSincronizada.
			LanzaLibre(nSecLibre, fSecLibreFrame, bHayInfoTransPorTabla, bHayQuitarAntesDePoner, nTicksQuitarAntesDePoner, bPonerFinalTrasHacerQuitar);
		}
	}

	private void GestionaQuitaAnimLibre()
	{
		// Clears the request and start frame. The state becomes undefined only when a free
		// sequence is what is playing.
		m_nSecLibre = uint.MaxValue;
		m_fSecLibreFrame = -1f;
		if (m_Estado == TEstado.ANMST_LIBRE)
		{
			m_bEstadoActualIndefinido = true;
		}
	}

	private void GestionaPasoAAnimGiro(TModoGiro mg, TAngulo GiroRealDeseado)
	{
		bool bHayQuitarAntesDePoner = false;
		bool bPonerFinalTrasHacerQuitar = false;
		int nTicksQuitarAntesDePoner = 0;
		if (m_Estado != TEstado.ANMST_GIRO || m_Estado == TEstado.ANMST_GIRO)
		{
			bool bHayInfoTransPorTabla = false;
			switch (m_Estado)
			{
			case TEstado.ANMST_LIBRE:
				// Transition lookups are keyed by the last launched free sequence, advance mode or
				// still mode, with the turn mode as the target. From a wound or an ongoing turn no
				// table is used.
				bHayInfoTransPorTabla = Infotransiciones.CompruebaTransicion(ref bHayQuitarAntesDePoner, ref nTicksQuitarAntesDePoner, ref bPonerFinalTrasHacerQuitar, m_UltimonSecLibreLanzado, (uint)mg, TransicionesPorDefecto.TablaLibreGiro);
				break;
			case TEstado.ANMST_AVANCE:
				bHayInfoTransPorTabla = Infotransiciones.CompruebaTransicion(ref bHayQuitarAntesDePoner, ref nTicksQuitarAntesDePoner, ref bPonerFinalTrasHacerQuitar, (uint)m_UltimoModoAvanceLanzado, (uint)mg, TransicionesPorDefecto.TablaAvanceGiro);
				break;
			case TEstado.ANMST_QUIETO:
				bHayInfoTransPorTabla = Infotransiciones.CompruebaTransicion(ref bHayQuitarAntesDePoner, ref nTicksQuitarAntesDePoner, ref bPonerFinalTrasHacerQuitar, (uint)m_UltimoModoQuietoLanzado, (uint)mg, TransicionesPorDefecto.TablaQuietoGiro);
				break;
			case TEstado.ANMST_HERIDO:
				break;
			}
			// LanzaGiro returns the absolute turn angle, and that replaces the stored request so
			// EjecutaAnimGiro divides by a non-negative angle.
			m_GiroRealDeseado.CopyFrom(LanzaGiro(mg, GiroRealDeseado, bHayInfoTransPorTabla, bHayQuitarAntesDePoner, nTicksQuitarAntesDePoner, bPonerFinalTrasHacerQuitar));
		}
	}

	private void GestionaQuitaAnimGiro()
	{
		// Clears the turn request, and marks the state undefined only when a turn is what is
		// playing.
		m_ModoGiro = TModoGiro.MG_NINGUNO;
		if (m_Estado == TEstado.ANMST_GIRO)
		{
			m_bEstadoActualIndefinido = true;
		}
	}

	private void GestionaPasoAAnimAvance(TModoAvance ma)
	{
		bool bHayQuitarAntesDePoner = false;
		bool bPonerFinalTrasHacerQuitar = false;
		int nTicksQuitarAntesDePoner = 0;
		// Nothing is relaunched when the same advance mode is requested again while advancing.
		if (m_Estado != TEstado.ANMST_AVANCE || (m_Estado == TEstado.ANMST_AVANCE && m_ModoAvance != ma))
		{
			// Diving modes that play the same sequence are switched without a relaunch, so the
			// animation continues. For example, MA_BUCEANDO to MA_BUCEANDO_TIBURON, both sequence
			// 319, only updates m_UltimoModoAvanceLanzado.
			if (m_Estado != TEstado.ANMST_AVANCE || !ModosBuceoConLaMismaSecuencia(m_ModoAvance, ma))
			{
				bool bHayInfoTransPorTabla = false;
				switch (m_Estado)
				{
				case TEstado.ANMST_LIBRE:
					bHayInfoTransPorTabla = Infotransiciones.CompruebaTransicion(ref bHayQuitarAntesDePoner, ref nTicksQuitarAntesDePoner, ref bPonerFinalTrasHacerQuitar, m_UltimonSecLibreLanzado, (uint)ma, TransicionesPorDefecto.TablaLibreAvance);
					break;
				case TEstado.ANMST_AVANCE:
					bHayInfoTransPorTabla = Infotransiciones.CompruebaTransicion(ref bHayQuitarAntesDePoner, ref nTicksQuitarAntesDePoner, ref bPonerFinalTrasHacerQuitar, (uint)m_UltimoModoAvanceLanzado, (uint)ma, TransicionesPorDefecto.TablaAvanceAvance);
					break;
				case TEstado.ANMST_QUIETO:
					bHayInfoTransPorTabla = Infotransiciones.CompruebaTransicion(ref bHayQuitarAntesDePoner, ref nTicksQuitarAntesDePoner, ref bPonerFinalTrasHacerQuitar, (uint)m_UltimoModoQuietoLanzado, (uint)ma, TransicionesPorDefecto.TablaQuietoAvance);
					break;
				case TEstado.ANMST_HERIDO:
					break;
				}
				LanzaAvance(ma, bHayInfoTransPorTabla, bHayQuitarAntesDePoner, nTicksQuitarAntesDePoner, bPonerFinalTrasHacerQuitar);
			}
			else
			{
				m_UltimoModoAvanceLanzado = ma;
			}
		}
	}

	private void GestionaQuitaAnimAvance()
	{
		// Clears the advance request, and marks the state undefined only when an advance is what
		// is playing.
		m_ModoAvance = TModoAvance.MA_NINGUNO;
		if (m_Estado == TEstado.ANMST_AVANCE)
		{
			m_bEstadoActualIndefinido = true;
		}
	}

	private void GestionaPasoAAnimQuieto(TModoQuieto mq)
	{
		bool bHayQuitarAntesDePoner = false;
		bool bPonerFinalTrasHacerQuitar = false;
		int nTicksQuitarAntesDePoner = 0;
		// Nothing is relaunched for the same still mode while already still. Coming from any other
		// state always launches.
		if (m_Estado != TEstado.ANMST_QUIETO || (m_Estado == TEstado.ANMST_QUIETO && m_ModoQuieto != mq))
		{
			bool bHayInfoTransPorTabla = false;
			switch (m_Estado)
			{
			case TEstado.ANMST_HERIDO:
				// Leaving a wound for a still pose uses a fixed 5-tick quit-before-put transition,
				// not a table.
				bHayInfoTransPorTabla = true;
				bHayQuitarAntesDePoner = true;
				nTicksQuitarAntesDePoner = 5;
				break;
			case TEstado.ANMST_LIBRE:
				bHayInfoTransPorTabla = Infotransiciones.CompruebaTransicion(ref bHayQuitarAntesDePoner, ref nTicksQuitarAntesDePoner, ref bPonerFinalTrasHacerQuitar, m_UltimonSecLibreLanzado, (uint)mq, TransicionesPorDefecto.TablaLibreQuieto);
				break;
			case TEstado.ANMST_AVANCE:
				bHayInfoTransPorTabla = Infotransiciones.CompruebaTransicion(ref bHayQuitarAntesDePoner, ref nTicksQuitarAntesDePoner, ref bPonerFinalTrasHacerQuitar, (uint)m_UltimoModoAvanceLanzado, (uint)mq, TransicionesPorDefecto.TablaAvanceQuieto);
				break;
			case TEstado.ANMST_QUIETO:
				bHayInfoTransPorTabla = Infotransiciones.CompruebaTransicion(ref bHayQuitarAntesDePoner, ref nTicksQuitarAntesDePoner, ref bPonerFinalTrasHacerQuitar, (uint)m_UltimoModoQuietoLanzado, (uint)mq, TransicionesPorDefecto.TablaQuietoQuieto);
				break;
			}
			LanzaQuieto(mq, bHayInfoTransPorTabla, bHayQuitarAntesDePoner, nTicksQuitarAntesDePoner, bPonerFinalTrasHacerQuitar);
		}
	}

	/// <summary>
	/// Resumes the highest pending request in TEstado order: free sequence, then turn, then
	/// advance, and otherwise the stored still mode, even if it is MQ_NINGUNO. A wound is never
	/// resumed here.
	/// </summary>
	private void GestionaPasoAPorDefinir()
	{
		if (m_nSecLibre != uint.MaxValue)
		{
			GestionaPasoAAnimLibre(m_nSecLibre, m_fSecLibreFrame);
		}
		else if (m_ModoGiro != 0)
		{
			GestionaPasoAAnimGiro(m_ModoGiro, m_GiroRealDeseado);
		}
		else if (m_ModoAvance != 0)
		{
			GestionaPasoAAnimAvance(m_ModoAvance);
		}
		else
		{
			GestionaPasoAAnimQuieto(m_ModoQuieto);
		}
	}

	private void LanzaHerido(uint nSecHerido, bool bHayInfoTransPorTabla, bool bConTransicion, int nTicks = 0, bool bSincronizada = false)
	{
		// Launching clears the undefined flag. The mode is recorded before the switch so later
		// transitions know what played.
		m_bEstadoActualIndefinido = false;
		m_UltimoModoHeridoLanzado = m_ModoHerido;
		switch (m_ModoHerido)
		{
		case TModoHerido.MH_NINGUNO:
		case TModoHerido.MH_ESTATICO:
			m_Estado = TEstado.ANMST_HERIDO;
			// For the static or empty wound with uint.MaxValue the state becomes HERIDO but no new
			// sequence starts, so the current animation keeps playing under the wound state.
			if (nSecHerido != uint.MaxValue)
			{
				// Every wound launch passes 3 in the frame argument, the same slot that
				// LanzaLibre, LanzaQuieto and LanzaAvance fill with a start frame.
				LanzaNumSecMirarTransicion(nSecHerido, bHayInfoTransPorTabla, bConTransicion, (uint)nTicks, bSincronizada, 3f);
			}
			break;
		case TModoHerido.MH_ANDANDO:
			m_Estado = TEstado.ANMST_HERIDO;
			LanzaNumSecMirarTransicion(42u, bHayInfoTransPorTabla, bConTransicion, (uint)nTicks, bSincronizada, 3f);
			break;
		case TModoHerido.MH_CORRIENDO:
			m_Estado = TEstado.ANMST_HERIDO;
			LanzaNumSecMirarTransicion(35u, bHayInfoTransPorTabla, bConTransicion, (uint)nTicks, bSincronizada, 3f);
			break;
		case TModoHerido.MH_ESTANDAR:
			// The standard wound has no sequence. The state is set to advance and only the blood
			// effect is started, so the advance animation keeps playing.
			m_Estado = TEstado.ANMST_AVANCE;
			Anim_LaunchBlood(0);
			break;
		}
	}

	private void LanzaLibre(uint nSecLibre, float fSecLibreFrame, bool bHayInfoTransPorTabla, bool bConTransicion, int nTicks = 0, bool bSincronizada = false)
	{
		// The state and the recorded sequence are set even for uint.MaxValue, which then plays
		// nothing new.
		m_Estado = TEstado.ANMST_LIBRE;
		m_UltimonSecLibreLanzado = nSecLibre;
		m_bEstadoActualIndefinido = false;
		if (nSecLibre != uint.MaxValue)
		{
			// With sequence launching off, the sequence is not started, but
			// UpdateNodosDesdeInicioHasta is still called with the requested frame.
			if (m_bLanzaSecuencias)
			{
				LanzaNumSecMirarTransicion(nSecLibre, bHayInfoTransPorTabla, bConTransicion, (uint)nTicks, bSincronizada, fSecLibreFrame);
			}
			UpdateNodosDesdeInicioHasta(fSecLibreFrame);
		}
		if (SecActEsAvanceManual())
		{
			UpdateFrameNormalizado();
		}
	}

	private TAngulo LanzaGiro(TModoGiro mg, TAngulo GiroRealDeseado, bool bHayInfoTransPorTabla, bool bConTransicion, int nTicks = 0, bool bSincronizada = false)
	{
		m_Estado = TEstado.ANMST_GIRO;
		m_bEstadoActualIndefinido = false;
		m_UltimoModoGiroLanzado = mg;
		// A turn that is not positive takes the second sequence of each pair. The returned angle
		// is the magnitude: a request of -90 degrees gives bDer true and a result of 90 degrees,
		// which for MG_PARADO_90 selects sequence 11.
		bool bDer = !GiroRealDeseado.EsPositivo();
		TAngulo tAngulo = GiroRealDeseado;
		if (bDer)
		{
			tAngulo.SetResta(TAngulo.c_ZeroAng, GiroRealDeseado);
		}
		uint nSecuencia = uint.MaxValue;
		switch (mg)
		{
		case TModoGiro.MG_PARADO_90:
			// Each case records the angle its sequence covers, 90 or 180 degrees, for
			// CompensaGiroVolumen. A mode not listed leaves it unchanged and launches nothing.
			m_AnguloSecuenciaGiro = TAngulo.c_90_Ang;
			if (!bDer)
			{
				nSecuencia = 12u;
			}
			else
			{
				nSecuencia = 11u;
			}
			break;
		case TModoGiro.MG_PARADO_180:
			m_AnguloSecuenciaGiro = TAngulo.c_180_Ang;
			if (!bDer)
			{
				nSecuencia = 10u;
			}
			else
			{
				nSecuencia = 9u;
			}
			break;
		case TModoGiro.MG_ANDANDO_90:
			m_AnguloSecuenciaGiro = TAngulo.c_90_Ang;
			if (!bDer)
			{
				nSecuencia = 28u;
			}
			else
			{
				nSecuencia = 27u;
			}
			break;
		case TModoGiro.MG_ANDANDO_180:
			m_AnguloSecuenciaGiro = TAngulo.c_180_Ang;
			if (!bDer)
			{
				nSecuencia = 26u;
			}
			else
			{
				nSecuencia = 25u;
			}
			break;
		case TModoGiro.MG_CON_DETECTOR_90:
			m_AnguloSecuenciaGiro = TAngulo.c_90_Ang;
			if (!bDer)
			{
				nSecuencia = 651u;
			}
			else
			{
				nSecuencia = 650u;
			}
			break;
		case TModoGiro.MG_CON_DETECTOR_180:
			m_AnguloSecuenciaGiro = TAngulo.c_180_Ang;
			if (!bDer)
			{
				nSecuencia = 653u;
			}
			else
			{
				nSecuencia = 652u;
			}
			break;
		case TModoGiro.MG_AMENAZANTE_90:
			m_AnguloSecuenciaGiro = TAngulo.c_90_Ang;
			if (!bDer)
			{
				nSecuencia = 41u;
			}
			else
			{
				nSecuencia = 41u;
			}
			break;
		case TModoGiro.MG_AMENAZANTE_180:
			m_AnguloSecuenciaGiro = TAngulo.c_180_Ang;
			if (!bDer)
			{
				nSecuencia = 41u;
			}
			else
			{
				nSecuencia = 41u;
			}
			break;
		case TModoGiro.MG_ARRASTRANDOSE_90:
			m_AnguloSecuenciaGiro = TAngulo.c_90_Ang;
			if (!bDer)
			{
				nSecuencia = 23u;
			}
			else
			{
				nSecuencia = 22u;
			}
			break;
		case TModoGiro.MG_ARRASTRANDOSE_180:
			m_AnguloSecuenciaGiro = TAngulo.c_180_Ang;
			if (!bDer)
			{
				nSecuencia = 21u;
			}
			else
			{
				nSecuencia = 20u;
			}
			break;
		case TModoGiro.MG_BARRA_180:
			m_AnguloSecuenciaGiro = TAngulo.c_180_Ang;
			// This mode has a single sequence for both directions.
			nSecuencia = 257u;
			break;
		case TModoGiro.MG_CON_CADAVER_90:
			m_AnguloSecuenciaGiro = TAngulo.c_90_Ang;
			if (!bDer)
			{
				nSecuencia = 516u;
			}
			else
			{
				nSecuencia = 515u;
			}
			break;
		case TModoGiro.MG_CON_CADAVER_180:
			m_AnguloSecuenciaGiro = TAngulo.c_180_Ang;
			if (!bDer)
			{
				nSecuencia = 518u;
			}
			else
			{
				nSecuencia = 517u;
			}
			break;
		case TModoGiro.MG_ARRASTRANDO_CADAVER_90:
			m_AnguloSecuenciaGiro = TAngulo.c_90_Ang;
			if (!bDer)
			{
				nSecuencia = 523u;
			}
			else
			{
				nSecuencia = 522u;
			}
			break;
		case TModoGiro.MG_ARRASTRANDO_CADAVER_180:
			m_AnguloSecuenciaGiro = TAngulo.c_180_Ang;
			if (!bDer)
			{
				nSecuencia = 525u;
			}
			else
			{
				nSecuencia = 524u;
			}
			break;
		case TModoGiro.MG_CON_CAJA_90:
			m_AnguloSecuenciaGiro = TAngulo.c_90_Ang;
			if (!bDer)
			{
				nSecuencia = 529u;
			}
			else
			{
				nSecuencia = 528u;
			}
			break;
		case TModoGiro.MG_CON_CAJA_180:
			m_AnguloSecuenciaGiro = TAngulo.c_180_Ang;
			if (!bDer)
			{
				nSecuencia = 531u;
			}
			else
			{
				nSecuencia = 530u;
			}
			break;
		case TModoGiro.MG_CON_BIDON_90:
			m_AnguloSecuenciaGiro = TAngulo.c_90_Ang;
			if (!bDer)
			{
				nSecuencia = 535u;
			}
			else
			{
				nSecuencia = 534u;
			}
			break;
		case TModoGiro.MG_CON_BIDON_180:
			m_AnguloSecuenciaGiro = TAngulo.c_180_Ang;
			if (!bDer)
			{
				nSecuencia = 537u;
			}
			else
			{
				nSecuencia = 536u;
			}
			break;
		case TModoGiro.MG_MARCIAL_90:
			m_AnguloSecuenciaGiro = TAngulo.c_90_Ang;
			if (!bDer)
			{
				nSecuencia = 804u;
			}
			else
			{
				nSecuencia = 803u;
			}
			break;
		case TModoGiro.MG_MARCIAL_180:
			m_AnguloSecuenciaGiro = TAngulo.c_180_Ang;
			if (!bDer)
			{
				nSecuencia = 802u;
			}
			else
			{
				nSecuencia = 801u;
			}
			break;
		}
		// The recorded turn mode and state change even when launching is off or the mode has no
		// sequence.
		if (nSecuencia != uint.MaxValue && m_bLanzaSecuencias)
		{
			LanzaNumSecMirarTransicion(nSecuencia, bHayInfoTransPorTabla, bConTransicion, (uint)nTicks, bSincronizada);
		}
		return tAngulo;
	}

	private void LanzaQuieto(TModoQuieto mq, bool bHayInfoTransPorTabla, bool bConTransicion, int nTicks = 0, bool bSincronizada = false)
	{
		m_Estado = TEstado.ANMST_QUIETO;
		m_bEstadoActualIndefinido = false;
		m_UltimoModoQuietoLanzado = mq;
		// -1 is passed as the frame unless a mode sets one.
		float longitudSecuencia = -1f;
		uint nSecuencia = uint.MaxValue;
		switch (mq)
		{
		case TModoQuieto.MQ_DE_PIE:
			nSecuencia = 6u;
			break;
		case TModoQuieto.MQ_PEGADO_PARED:
			nSecuencia = 59u;
			break;
		case TModoQuieto.MQ_DE_PIE_CON_LINTERNA:
			nSecuencia = 663u;
			break;
		case TModoQuieto.MQ_DE_PIE_DETECTOR:
			nSecuencia = 649u;
			break;
		case TModoQuieto.MQ_DE_PIE_AMENAZANTE:
			nSecuencia = 41u;
			break;
		case TModoQuieto.MQ_ENCORVADO:
			nSecuencia = 199u;
			break;
		case TModoQuieto.MQ_SIGILOSO:
			nSecuencia = 6u;
			break;
		case TModoQuieto.MQ_CUERPO_A_TIERRA:
			nSecuencia = 180u;
			break;
		case TModoQuieto.MQ_MEDIA_ALTURA:
			nSecuencia = 199u;
			break;
		case TModoQuieto.MQ_NADANDO:
			nSecuencia = 562u;
			break;
		case TModoQuieto.MQ_BUCEANDO:
			nSecuencia = 322u;
			break;
		case TModoQuieto.MQ_ESCALANDO:
			nSecuencia = 217u;
			break;
		case TModoQuieto.MQ_ESCALANDO_GANCHO:
			nSecuencia = 242u;
			break;
		case TModoQuieto.MQ_ESCALANDO_MURO:
			nSecuencia = 277u;
			break;
		case TModoQuieto.MQ_ARRODILLADO:
			nSecuencia = 175u;
			break;
		case TModoQuieto.MQ_TUMBADO:
			nSecuencia = 181u;
			break;
		case TModoQuieto.MQ_VENTANA_LATERAL:
			nSecuencia = 135u;
			break;
		case TModoQuieto.MQ_VENTANA_ABAJO:
			nSecuencia = 162u;
			break;
		case TModoQuieto.MQ_VIGILANDO_VENTANA:
			nSecuencia = 122u;
			break;
		case TModoQuieto.MQ_PARAPETADO_LATERAL:
			nSecuencia = 135u;
			break;
		case TModoQuieto.MQ_PARAPETADO_ABAJO:
			nSecuencia = 200u;
			break;
		case TModoQuieto.MQ_PARAPETADO_ALTO:
			nSecuencia = 121u;
			break;
		case TModoQuieto.MQ_CON_CADAVER:
			nSecuencia = 512u;
			break;
		case TModoQuieto.MQ_ARRASTRANDO_CADAVER:
			nSecuencia = 521u;
			break;
		case TModoQuieto.MQ_CON_CAJA:
			nSecuencia = 527u;
			break;
		case TModoQuieto.MQ_CON_BIDON:
			nSecuencia = 533u;
			break;
		case TModoQuieto.MQ_PASANDO_CABLE:
			nSecuencia = 260u;
			break;
		case TModoQuieto.MQ_FACHADA:
			nSecuencia = 678u;
			break;
		case TModoQuieto.MQ_POSTE:
			nSecuencia = 253u;
			break;
		case TModoQuieto.MQ_QUIETO_CABLE_GARFIO:
			nSecuencia = 250u;
			break;
		case TModoQuieto.MQ_ESPECIAL:
			// Uses whatever Anim_SetSecuenciaQuietoEspecial stored. The default uint.MaxValue
			// results in no launch.
			nSecuencia = m_uSecuenciaEspecial;
			break;
		case TModoQuieto.MQ_DE_PIE_CON_CAJA_PUERTO:
			nSecuencia = 527u;
			break;
		case TModoQuieto.MQ_PRESO:
			nSecuencia = 799u;
			break;
		case TModoQuieto.MQ_COLGADO_CABLE_ULTIMO_FRAME:
			nSecuencia = 260u;
			// Holds the last frame: a sequence 260 of length 40 is launched at frame 39.
			longitudSecuencia = GetLongitudSecuencia(nSecuencia) - 1f;
			break;
		case TModoQuieto.MQ_NINGUNO:
			break;
		}
		if (nSecuencia != uint.MaxValue && m_bLanzaSecuencias)
		{
			LanzaNumSecMirarTransicion(nSecuencia, bHayInfoTransPorTabla, bConTransicion, (uint)nTicks, bSincronizada, longitudSecuencia);
		}
	}

	private void LanzaAvance(TModoAvance ma, bool bHayInfoTransPorTabla, bool bConTransicion, int nTicks = 0, bool bSincronizada = false, float _fFrame = -1f)
	{
		bool bInterpolaManual = false;
		bool bConservaFrame = false;
		// The state and recorded mode are set before the lookup, so a mode with no sequence, such
		// as MA_BUCEANDO_CON_CADAVER, still enters the advance state without launching.
		m_Estado = TEstado.ANMST_AVANCE;
		m_bEstadoActualIndefinido = false;
		m_UltimoModoAvanceLanzado = ma;
		uint nSecuencia = uint.MaxValue;
		uint nSecRecta = uint.MaxValue;
		float fFrame = _fFrame;
		switch (ma)
		{
		case TModoAvance.MA_ANDANDO:
			nSecuencia = 13u;
			break;
		case TModoAvance.MA_ANDANDO_SUBIR_ESCALON:
			nSecuencia = 17u;
			break;
		case TModoAvance.MA_ANDANDO_LINTERNA:
			nSecuencia = 664u;
			break;
		case TModoAvance.MA_ANDANDO_DETECTOR:
			nSecuencia = 648u;
			break;
		case TModoAvance.MA_ANDANDO_AMENAZANTE:
			nSecuencia = 41u;
			break;
		case TModoAvance.MA_ANDANDO_IZQ:
			nSecuencia = 15u;
			break;
		case TModoAvance.MA_ANDANDO_DER:
			nSecuencia = 14u;
			break;
		case TModoAvance.MA_ANDANDO_LADO_IZQ:
			nSecuencia = 15u;
			break;
		case TModoAvance.MA_ANDANDO_LADO_DER:
			nSecuencia = 14u;
			break;
		case TModoAvance.MA_PEGADO_PARED_DRH:
			nSecuencia = 55u;
			break;
		case TModoAvance.MA_PEGADO_PARED_IZQ:
			nSecuencia = 56u;
			break;
		case TModoAvance.MA_ANDANDO_BAJAR_ESCALERAS:
			nSecuencia = 24u;
			break;
		case TModoAvance.MA_ANDANDO_SUBIR_ESCALERAS:
			nSecuencia = 40u;
			break;
		case TModoAvance.MA_ANDANDO_CON_CADAVER:
			nSecuencia = 510u;
			break;
		case TModoAvance.MA_ANDANDO_ARRASTRANDO_CADAVER:
			nSecuencia = 519u;
			break;
		case TModoAvance.MA_ANDANDO_CON_CAJA:
			nSecuencia = 526u;
			break;
		case TModoAvance.MA_ANDANDO_CON_BIDON:
			nSecuencia = 532u;
			break;
		case TModoAvance.MA_ANDANDO_AGUA:
			nSecuencia = 18u;
			break;
		case TModoAvance.MA_ANDANDO_SIGILOSO:
			nSecuencia = 16u;
			break;
		case TModoAvance.MA_ENCORVADO:
			nSecuencia = 194u;
			break;
		case TModoAvance.MA_ENCORVADO_CORRIENDO:
			nSecuencia = 195u;
			break;
		case TModoAvance.MA_CORRIENDO:
			nSecuencia = 29u;
			break;
		case TModoAvance.MA_CORRIENDO_LINTERNA:
			nSecuencia = 665u;
			break;
		case TModoAvance.MA_CORRIENDO_DETECTOR:
			nSecuencia = 29u;
			break;
		case TModoAvance.MA_CORRIENDO_AMENAZANTE:
			nSecuencia = 41u;
			break;
		case TModoAvance.MA_CORRIENDO_AGUA:
			nSecuencia = 30u;
			break;
		case TModoAvance.MA_CORRIENDO_BAJAR_ESCALERAS:
			nSecuencia = 31u;
			break;
		case TModoAvance.MA_CORRIENDO_SUBIR_ESCALERAS:
			nSecuencia = 36u;
			break;
		case TModoAvance.MA_ARRASTRANDO:
			nSecuencia = 19u;
			break;
		case TModoAvance.MA_ESCALANDO_SUBIR:
			nSecuencia = 220u;
			break;
		case TModoAvance.MA_ESCALANDO_SUBIR_MURO:
			nSecuencia = 281u;
			break;
		case TModoAvance.MA_ESCALANDO_BAJAR:
			nSecuencia = 214u;
			break;
		case TModoAvance.MA_ESCALANDO_BAJAR_MURO:
			nSecuencia = 274u;
			break;
		case TModoAvance.MA_ESCALANDO_GANCHO_SUBIR:
			nSecuencia = 245u;
			break;
		case TModoAvance.MA_ESCALANDO_GANCHO_BAJAR:
			nSecuencia = 239u;
			break;
		case TModoAvance.MA_ESCALANDO_ANTIGUO:
			nSecuencia = 282u;
			break;
		case TModoAvance.MA_PASANDO_CABLE:
			nSecuencia = 258u;
			break;
		case TModoAvance.MA_SUBIR_PALO:
			nSecuencia = 262u;
			break;
		case TModoAvance.MA_BAJAR_PALO:
			nSecuencia = 252u;
			break;
		case TModoAvance.MA_NADANDO:
			nSecuencia = 558u;
			break;
		case TModoAvance.MA_NADANDO_RAPIDO:
			nSecuencia = 557u;
			break;
		case TModoAvance.MA_BUCEANDO:
			nSecuencia = 319u;
			break;
		case TModoAvance.MA_BUCEANDO_RAPIDO:
			nSecuencia = 319u;
			break;
		case TModoAvance.MA_BUCEANDO_TIBURON:
			nSecuencia = 319u;
			break;
		case TModoAvance.MA_BUCEANDO_COCODRILO:
			nSecuencia = 319u;
			break;
		case TModoAvance.MA_BUCEANDO_MORSA:
			nSecuencia = 319u;
			break;
		case TModoAvance.MA_NADANDO_MORSA:
			nSecuencia = 558u;
			break;
		case TModoAvance.MA_NADANDO_COCODRILO:
			nSecuencia = 558u;
			break;
		case TModoAvance.MA_FACHADA_MOV_ARRIBA:
			nSecuencia = 675u;
			break;
		case TModoAvance.MA_FACHADA_MOV_ABAJO:
			nSecuencia = 676u;
			break;
		case TModoAvance.MA_FACHADA_MOV_DERECHA:
			nSecuencia = 673u;
			break;
		case TModoAvance.MA_FACHADA_MOV_IZQUIERDA:
			nSecuencia = 674u;
			break;
		case TModoAvance.MA_DERRIBANDO_PUERTA:
			nSecuencia = 34u;
			break;
		case TModoAvance.MA_AVANZAR_CABLE_GARFIO:
			nSecuencia = 249u;
			break;
		case TModoAvance.MA_RETROCEDER_CABLE_GARFIO:
			nSecuencia = 249u;
			break;
		case TModoAvance.MA_ANDANDO_CON_CAJA_PUERTO:
			nSecuencia = 526u;
			break;
		case TModoAvance.MA_AMETRALLADORA_STRAFE_IZ:
			nSecuencia = 441u;
			break;
		case TModoAvance.MA_AMETRALLADORA_STRAFE_DER:
			nSecuencia = 442u;
			break;
		case TModoAvance.MA_ANDANDO_MARCIAL:
			nSecuencia = 800u;
			break;
		case TModoAvance.MA_ANDANDO_PRESO:
			nSecuencia = 798u;
			break;
		case TModoAvance.MA_CORRIENDO_IZQ:
			nSecRecta = 29u;
			nSecuencia = 34u;
			// Side-running blends the straight run, sequence 29, with a side sequence. The frame
			// is kept when already playing either one, so switching direction does not restart the
			// cycle.
			bConservaFrame = (GetNumSecActual() == nSecuencia || GetNumSecActual() == nSecRecta);
			bInterpolaManual = true;
			break;
		case TModoAvance.MA_CORRIENDO_DER:
			nSecRecta = 29u;
			nSecuencia = 33u;
			bConservaFrame = (GetNumSecActual() == nSecuencia || GetNumSecActual() == nSecRecta);
			bInterpolaManual = true;
			break;
		}
		if (nSecuencia != uint.MaxValue)
		{
			if (bInterpolaManual)
			{
				// The kept frame is reset if it is beyond the straight sequence: at frame 12.5 of
				// a 20-frame sequence it continues, at frame 25 it restarts at 0. This path
				// ignores m_bLanzaSecuencias and the transition flags.
				fFrame = (bConservaFrame ? GetFotogramaActual() : 0f);
				if (fFrame >= GetLongitudSecuencia(nSecRecta))
				{
					fFrame = 0f;
				}
				Anim_SetInterpolacionManual(nSecRecta, nSecuencia, 1f, fFrame);
			}
			else if (m_bLanzaSecuencias)
			{
				LanzaNumSecMirarTransicion(nSecuencia, bHayInfoTransPorTabla, bConTransicion, (uint)nTicks, bSincronizada, fFrame);
			}
		}
	}

	/// <summary>
	/// Steps the advance animation by the share of one cycle covered since the last tick: frames
	/// equal the current sequence length times distance divided by pasoCiclo.
	/// GetPasoAnimAvanceSecActual returns -1 when it has no value, and a per-mode constant is used
	/// then.
	/// </summary>
	private void EjecutaAnimAvance()
	{
		float distancia = 0f;
		float pasoCiclo = 0f;
		bool bCalculaPaso = true;
		float fFrameStep = 1f;
		switch (m_ModoAvance)
		{
		case TModoAvance.MA_ANDANDO:
		case TModoAvance.MA_ANDANDO_SUBIR_ESCALON:
		case TModoAvance.MA_ANDANDO_LINTERNA:
		case TModoAvance.MA_ANDANDO_DETECTOR:
		case TModoAvance.MA_ANDANDO_AMENAZANTE:
		case TModoAvance.MA_ANDANDO_IZQ:
		case TModoAvance.MA_ANDANDO_DER:
		case TModoAvance.MA_ANDANDO_AGUA:
		case TModoAvance.MA_ANDANDO_SIGILOSO:
		case TModoAvance.MA_ENCORVADO:
		case TModoAvance.MA_AVANZAR_CABLE_GARFIO:
		case TModoAvance.MA_RETROCEDER_CABLE_GARFIO:
		case TModoAvance.MA_ANDANDO_CON_CAJA_PUERTO:
		case TModoAvance.MA_ANDANDO_MARCIAL:
		case TModoAvance.MA_ANDANDO_PRESO:
			pasoCiclo = GetPasoAnimAvanceSecActual();
			if (pasoCiclo == -1f)
			{
				pasoCiclo = 52f;
			}
			distancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			// Turning also advances the cycle: a full 180 degrees counts as 25 units. Example:
			// moving 26 units and turning 90 degrees gives 38.5; with pasoCiclo 52 and a 30-frame
			// sequence that is 38.5 / 52 * 30, about 22.2 frames.
			distancia += m_AnguloAct.GetDistancia(m_UltAngulo).GetGrados() * 25f / 180f;
			break;
		case TModoAvance.MA_AMETRALLADORA_STRAFE_IZ:
		case TModoAvance.MA_AMETRALLADORA_STRAFE_DER:
			pasoCiclo = GetPasoAnimAvanceSecActual();
			if (pasoCiclo == -1f)
			{
				pasoCiclo = 52f;
			}
			distancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_NADANDO_MORSA:
			pasoCiclo = 52f;
			distancia = GlobalMembers.DistVector(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_NADANDO_COCODRILO:
			pasoCiclo = 52f;
			distancia = GlobalMembers.DistVector(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_BUCEANDO_COCODRILO:
			pasoCiclo = 52f;
			distancia = GlobalMembers.DistVector(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_BUCEANDO_TIBURON:
			pasoCiclo = 52f;
			distancia = GlobalMembers.DistVector(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_BUCEANDO_MORSA:
			pasoCiclo = 52f;
			distancia = GlobalMembers.DistVector(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_ANDANDO_LADO_IZQ:
		case TModoAvance.MA_ANDANDO_LADO_DER:
			pasoCiclo = GetPasoAnimAvanceSecActual();
			if (pasoCiclo == -1f)
			{
				pasoCiclo = 52f;
			}
			distancia = GlobalMembers.DistVector(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_PEGADO_PARED_DRH:
		case TModoAvance.MA_PEGADO_PARED_IZQ:
			pasoCiclo = GetPasoAnimAvanceSecActual();
			if (pasoCiclo == -1f)
			{
				pasoCiclo = 25f;
			}
			distancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_ANDANDO_BAJAR_ESCALERAS:
			pasoCiclo = GetPasoAnimAvanceSecActual();
			if (pasoCiclo == -1f)
			{
				pasoCiclo = 20.5f;
			}
			distancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_ANDANDO_SUBIR_ESCALERAS:
			pasoCiclo = GetPasoAnimAvanceSecActual();
			if (pasoCiclo == -1f)
			{
				pasoCiclo = 36.2f;
			}
			distancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_CORRIENDO_BAJAR_ESCALERAS:
			pasoCiclo = GetPasoAnimAvanceSecActual();
			if (pasoCiclo == -1f)
			{
				pasoCiclo = 52f;
			}
			distancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_CORRIENDO_SUBIR_ESCALERAS:
			pasoCiclo = GetPasoAnimAvanceSecActual();
			if (pasoCiclo == -1f)
			{
				pasoCiclo = 52f;
			}
			distancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_CORRIENDO:
		case TModoAvance.MA_CORRIENDO_LINTERNA:
		case TModoAvance.MA_CORRIENDO_DETECTOR:
		case TModoAvance.MA_CORRIENDO_AMENAZANTE:
		case TModoAvance.MA_CORRIENDO_IZQ:
		case TModoAvance.MA_CORRIENDO_DER:
		case TModoAvance.MA_CORRIENDO_AGUA:
		case TModoAvance.MA_ENCORVADO_CORRIENDO:
		case TModoAvance.MA_DERRIBANDO_PUERTA:
			pasoCiclo = GetPasoAnimAvanceSecActual();
			if (pasoCiclo == -1f)
			{
				pasoCiclo = 120f;
			}
			distancia = GlobalMembers.DistVector(m_vecUltPos, m_VecPosAct);
			distancia += m_AnguloAct.GetDistancia(m_UltAngulo).GetGrados() * 55f / 180f;
			break;
		case TModoAvance.MA_NADANDO:
		case TModoAvance.MA_NADANDO_RAPIDO:
			pasoCiclo = GetPasoAnimAvanceSecActual();
			if (pasoCiclo == -1f)
			{
				pasoCiclo = 65f;
			}
			distancia = GlobalMembers.DistVector(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_ARRASTRANDO:
			pasoCiclo = 50f;
			distancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_ESCALANDO_SUBIR:
			pasoCiclo = GetPasoAnimAvanceSecActual();
			if (pasoCiclo == -1f)
			{
				pasoCiclo = 52f;
			}
			// Climbing modes measure only the change in z, so horizontal drift does not advance
			// the cycle.
			distancia = math.abs(m_vecUltPos.z - m_VecPosAct.z);
			break;
		case TModoAvance.MA_ESCALANDO_SUBIR_MURO:
			pasoCiclo = 52f;
			distancia = math.abs(m_vecUltPos.z - m_VecPosAct.z);
			break;
		case TModoAvance.MA_ESCALANDO_BAJAR:
			pasoCiclo = GetPasoAnimAvanceSecActual();
			if (pasoCiclo == -1f)
			{
				pasoCiclo = 52f;
			}
			distancia = math.abs(m_vecUltPos.z - m_VecPosAct.z);
			break;
		case TModoAvance.MA_ESCALANDO_BAJAR_MURO:
			pasoCiclo = 52f;
			distancia = math.abs(m_vecUltPos.z - m_VecPosAct.z);
			break;
		case TModoAvance.MA_ESCALANDO_ANTIGUO:
			pasoCiclo = 52f;
			distancia = math.abs(m_vecUltPos.z - m_VecPosAct.z);
			break;
		case TModoAvance.MA_ESCALANDO_GANCHO_SUBIR:
			pasoCiclo = 52f;
			distancia = math.abs(m_vecUltPos.z - m_VecPosAct.z);
			break;
		case TModoAvance.MA_ESCALANDO_GANCHO_BAJAR:
			pasoCiclo = 52f;
			distancia = math.abs(m_vecUltPos.z - m_VecPosAct.z);
			break;
		case TModoAvance.MA_SUBIR_PALO:
			pasoCiclo = 52f;
			distancia = math.abs(m_vecUltPos.z - m_VecPosAct.z);
			break;
		case TModoAvance.MA_BAJAR_PALO:
			pasoCiclo = 52f;
			distancia = math.abs(m_vecUltPos.z - m_VecPosAct.z);
			break;
		case TModoAvance.MA_PASANDO_CABLE:
			pasoCiclo = 52f;
			distancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_BUCEANDO:
			pasoCiclo = 52f;
			distancia = GlobalMembers.DistVector(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_BUCEANDO_RAPIDO:
			pasoCiclo = 80f;
			distancia = GlobalMembers.DistVector(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_ANDANDO_CON_CADAVER:
			pasoCiclo = 52f;
			distancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_ANDANDO_ARRASTRANDO_CADAVER:
			pasoCiclo = 52f;
			distancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_ANDANDO_CON_CAJA:
			pasoCiclo = 52f;
			distancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_ANDANDO_CON_BIDON:
			pasoCiclo = 52f;
			distancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_FACHADA_MOV_ARRIBA:
			pasoCiclo = 28f;
			distancia = math.abs(m_vecUltPos.z - m_VecPosAct.z);
			break;
		case TModoAvance.MA_FACHADA_MOV_ABAJO:
			pasoCiclo = 25.46f;
			distancia = math.abs(m_vecUltPos.z - m_VecPosAct.z);
			break;
		case TModoAvance.MA_FACHADA_MOV_DERECHA:
			pasoCiclo = 16.75f;
			distancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			break;
		case TModoAvance.MA_FACHADA_MOV_IZQUIERDA:
			pasoCiclo = 16.75f;
			distancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			break;
		}
		if (bCalculaPaso)
		{
			float fraccionCiclo = distancia / pasoCiclo;
			// A mode not listed leaves pasoCiclo at 0. The division then produces a value that is
			// discarded, the step is 0, and the frame stays put.
			fFrameStep = (pasoCiclo != 0f) ? m_fLongSecActual * fraccionCiclo : 0f;
		}
		AvanzaAnimacion(fFrameStep);
	}

	/// <summary>
	/// Steps the turn sequence in proportion to the angle turned since the last tick. With a
	/// 30-frame sequence and a stored 90-degree turn, frames per degree is 1/3, so turning 15
	/// degrees in a tick advances 5 frames.
	/// </summary>
	private void EjecutaAnimGiro()
	{
		float fFrameStep = 0f;
		// CompensaGiroVolumen receives the sequence's own angle and the actual requested angle, so
		// a turn that does not match the sequence angle is handled before stepping.
		CompensaGiroVolumen(m_AnguloSecuenciaGiro, m_GiroRealDeseado);
		switch (m_ModoGiro)
		{
		case TModoGiro.MG_PARADO_90:
		case TModoGiro.MG_PARADO_180:
		case TModoGiro.MG_ARRASTRANDOSE_90:
		case TModoGiro.MG_ARRASTRANDOSE_180:
		case TModoGiro.MG_ANDANDO_90:
		case TModoGiro.MG_ANDANDO_180:
		case TModoGiro.MG_CON_DETECTOR_90:
		case TModoGiro.MG_CON_DETECTOR_180:
		case TModoGiro.MG_BARRA_180:
		case TModoGiro.MG_CON_CADAVER_90:
		case TModoGiro.MG_CON_CADAVER_180:
		case TModoGiro.MG_ARRASTRANDO_CADAVER_90:
		case TModoGiro.MG_ARRASTRANDO_CADAVER_180:
		case TModoGiro.MG_CON_CAJA_90:
		case TModoGiro.MG_CON_CAJA_180:
		case TModoGiro.MG_CON_BIDON_90:
		case TModoGiro.MG_CON_BIDON_180:
		case TModoGiro.MG_MARCIAL_90:
		case TModoGiro.MG_MARCIAL_180:
		{
			float framesPorGrado = math.abs(m_fLongSecActual / m_GiroRealDeseado.GetGrados());
			TAngulo defOp = default(TAngulo);
			defOp.SetResta(m_AnguloAct, m_UltAngulo);
			// Only the size of the per-tick rotation matters; a negative change is made positive
			// with 0 minus the change.
			if (defOp.EsNegativo())
			{
				defOp.SetResta(TAngulo.c_ZeroAng, defOp);
			}
			float grados = defOp.GetGrados();
			fFrameStep = framesPorGrado * grados;
			break;
		}
		}
		// Turn modes not listed, such as the MG_AMENAZANTE modes, step 0 frames.
		AvanzaAnimacion(fFrameStep);
	}

	private void EjecutaAnimHerido()
	{
		TModoHerido modoHerido = m_ModoHerido;
		switch (modoHerido)
		{
		default:
			break;
		case TModoHerido.MH_ESTATICO:
			// A static wound with no still mode left is released instead of played.
			if (m_ModoQuieto == TModoQuieto.MQ_NINGUNO)
			{
				GestionaQuitaAnimHerido();
			}
			else
			{
				AvanzaAnimacion(1f);
			}
			break;
		case TModoHerido.MH_NINGUNO:
			AvanzaAnimacion(1f);
			break;
		case TModoHerido.MH_ANDANDO:
		{
			float pasoCiclo = GetPasoAnimAvanceSecActual();
			if (pasoCiclo == -1f)
			{
				pasoCiclo = 52f;
			}
			float distancia = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct);
			float grados2 = m_AnguloAct.GetDistancia(m_UltAngulo).GetGrados();
			// Like walking in EjecutaAnimAvance, 180 degrees of turning counts as 25 units. The
			// running wound below uses 40 units, not the 55 used by advance.
			float fraccionCiclo = (distancia + grados2 * 25f / 180f) / pasoCiclo;
			float fFrameStep2 = m_fLongSecActual * fraccionCiclo;
			// Steps under half a frame become a full frame, so the wound keeps animating while the
			// character stands: no movement gives a step of 1.
			if (fFrameStep2 < 0.5f)
			{
				fFrameStep2 = 1f;
			}
			AvanzaAnimacion(fFrameStep2);
			break;
		}
		case TModoHerido.MH_CORRIENDO:
		{
			float pasoCiclo2 = GetPasoAnimAvanceSecActual();
			if (pasoCiclo2 == -1f)
			{
				pasoCiclo2 = 120f;
			}
			float distancia2 = GlobalMembers.DistVector(m_vecUltPos, m_VecPosAct);
			float grados = m_AnguloAct.GetDistancia(m_UltAngulo).GetGrados();
			float fraccionCiclo2 = (distancia2 + grados * 40f / 180f) / pasoCiclo2;
			float fFrameStep = m_fLongSecActual * fraccionCiclo2;
			if (fFrameStep < 0.5f)
			{
				fFrameStep = 1f;
			}
			AvanzaAnimacion(fFrameStep);
			break;
		}
		}
	}

	/// <summary>
	/// Returns a label for the state and adds "(Indef)" while the undefined flag is set. Any value
	/// outside the five states gives "DESCONOCIDO".
	/// </summary>
	private string GetStrEstado(TEstado Estado)
	{
		if (!m_bEstadoActualIndefinido)
		{
			switch (Estado)
			{
			case TEstado.ANMST_QUIETO:
				return "QUIETO";
			case TEstado.ANMST_HERIDO:
				return "HERIDO";
			default:
				if (Estado != TEstado.ANMST_AVANCE)
				{
					if (Estado != TEstado.ANMST_GIRO)
					{
						if (Estado != TEstado.ANMST_LIBRE)
						{
							return "DESCONOCIDO";
						}
						return "LIBRE";
					}
					return "GIRO";
				}
				return "AVANCE";
			}
		}
		switch (Estado)
		{
		case TEstado.ANMST_QUIETO:
			return "QUIETO (Indef)";
		case TEstado.ANMST_HERIDO:
			return "HERIDO (Indef)";
		default:
			if (Estado != TEstado.ANMST_AVANCE)
			{
				if (Estado != TEstado.ANMST_GIRO)
				{
					if (Estado != TEstado.ANMST_LIBRE)
					{
						return "DESCONOCIDO";
					}
					return "LIBRE  (Indef)";
				}
				return "GIRO   (Indef)";
			}
			return "AVANCE (Indef)";
		}
	}

	/// <summary>
	/// True only while the state is undefined and no pending request outranks the target. Requests
	/// are checked in resume order: with a free sequence pending, a request for the still state, 4
	/// &gt; 1, gets false and a turn request also gets false, while a free request gets true.
	/// </summary>
	private bool EstasEnModoIndefinido_Y_No_HayPeticionConMasPrioridadQue(TEstado EstadoAlQueQuiereIr)
	{
		bool result = false;
		if (m_bEstadoActualIndefinido)
		{
			result = true;
			if (m_nSecLibre != uint.MaxValue)
			{
				if (EstadoAlQueQuiereIr > TEstado.ANMST_LIBRE)
				{
					result = false;
				}
			}
			else if (m_ModoGiro != 0)
			{
				if (EstadoAlQueQuiereIr > TEstado.ANMST_GIRO)
				{
					result = false;
				}
			}
			else if (m_ModoAvance != 0 && EstadoAlQueQuiereIr > TEstado.ANMST_AVANCE)
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// True when both modes are diving modes and both are in the group that plays sequence 319, or
	/// both are outside it. Of the diving modes, only MA_BUCEANDO_CON_CADAVER is outside that
	/// group.
	/// </summary>
	private bool ModosBuceoConLaMismaSecuencia(TModoAvance maA, TModoAvance maB)
	{
		bool result = false;
		if (EsAlgunModoDeBuceo(maA) && EsAlgunModoDeBuceo(maB))
		{
			bool bAComparte = maA == TModoAvance.MA_BUCEANDO || maA == TModoAvance.MA_BUCEANDO_RAPIDO || maA == TModoAvance.MA_BUCEANDO_TIBURON || maA == TModoAvance.MA_BUCEANDO_MORSA || maA == TModoAvance.MA_BUCEANDO_COCODRILO;
			bool bBComparte = maB == TModoAvance.MA_BUCEANDO || maB == TModoAvance.MA_BUCEANDO_RAPIDO || maB == TModoAvance.MA_BUCEANDO_TIBURON || maB == TModoAvance.MA_BUCEANDO_MORSA || maB == TModoAvance.MA_BUCEANDO_COCODRILO;
			result = ((bAComparte && bBComparte) || (!bAComparte && !bBComparte));
		}
		return result;
	}

	private bool EsAlgunModoDeBuceo(TModoAvance ma)
	{
		// Lists the six diving advance modes, including MA_BUCEANDO_CON_CADAVER, which LanzaAvance
		// maps to no sequence.
		return ma == TModoAvance.MA_BUCEANDO || ma == TModoAvance.MA_BUCEANDO_RAPIDO || ma == TModoAvance.MA_BUCEANDO_CON_CADAVER || ma == TModoAvance.MA_BUCEANDO_TIBURON || ma == TModoAvance.MA_BUCEANDO_MORSA || ma == TModoAvance.MA_BUCEANDO_COCODRILO;
	}
}
