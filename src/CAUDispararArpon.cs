/// <summary>
/// Runs the harpoon action as a state machine driven by two entry points: user orders and the
/// per-tick Run. Orders go through RecibeOrdenUsuario to handlers that store a single target
/// (creature, dummy or position) and set m_uEstado. Run then advances the stored state each tick.
/// Drawing, aiming, shooting and holstering go through m_pComporUsuario's GDisparo calls.
/// Deactivation takes two steps: first a holster, then a wait of a few ticks, then teardown once
/// the holster finishes. State, pending flag, tick counter and target are written by Serialise so a
/// saved game resumes mid-action.
/// </summary>
public class CAUDispararArpon : CAcUsuario
{
	/// <summary>
	/// Angular tolerance in degrees, rebuilt into a TAngulo by each order handler and by each
	/// facing tick before CompruebaEstaEncaradoAPosicion is called.
	/// </summary>
	const float MARGEN_ANGULO = 5f;

	// objects =========
	enum TEstado
	{
		/// <summary>
		/// Run has no handler for INACTIVA or QUIETO_APUNTANDO, so in those states a tick does
		/// nothing beyond base.Run.
		/// </summary>
		INACTIVA,
		DESENFUNDANDO,
		QUIETO_APUNTANDO,
		/// <summary>
		/// The ENCARANDO states poll each tick until the character faces the stored target, then
		/// fire at it.
		/// </summary>
		ENCARANDO_BICHO,
		ENCARANDO_DUMMY,
		ENCARANDO_POSICION,
		/// <summary>
		/// The DISPARANDO states wait for the shot to end, then fall back to QUIETO_APUNTANDO, or
		/// holster if a holster order arrived meanwhile.
		/// </summary>
		DISPARANDO_BICHO,
		DISPARANDO_DUMMY,
		DISPARANDO_POSICION,
		APUNTANDO_A_POSICION,
		/// <summary>
		/// ESPERANDO_ENFUNDADO waits a fixed number of ticks, then hands over to ENFUNDANDO, which
		/// waits for the holster and then deactivates.
		/// </summary>
		ESPERANDO_ENFUNDADO,
		ENFUNDANDO
	}

	/// <summary>
	/// Any value other than INACTIVA makes CompruebaEstasActiva true and sets the ally's
	/// ready-to-fire flag.
	/// </summary>
	TEstado m_uEstado;
	/// <summary>
	/// Set when a holster order arrives during the draw. It is consumed when the draw or a shot
	/// finishes, so the order is deferred rather than dropped.
	/// </summary>
	bool m_bPendienteDeEnfundar;
	/// <summary>
	/// Counts ticks spent in ESPERANDO_ENFUNDADO; Pri_EnfundaArpon sets it to 0 before entering
	/// that state.
	/// </summary>
	int m_iNumTicksAntesEnfundado;
	/// <summary>
	/// The position target counts as unset when pSector is null. ReseteaValoresDisparo clears all
	/// three targets before each order stores its one.
	/// </summary>
	TDescriptorPosicion m_PosADisparar = new TDescriptorPosicion();
	CBicho m_pBichoADisparar;
	CDummy m_pDummyADisparar;

	//@ metodos ==========
	public CAUDispararArpon() {}

	public override void End()
	{
		// Teardown runs only if the object reports IsOk, so a failed Init is not released a second
		// time.
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public override int Init(CMsb pMsb)
	{
		// Vars are cleared before base.Init, so the state is INACTIVA even when base
		// initialisation fails. The method returns 1 on failure and 0 on success.
		BorraVars();
		base.Init(pMsb);
		if (!IsOk())
		{
			return 1;
		}

		return 0;
	}

	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		return base.Attach(pBicho, pComporUsuario);
	}
	
	public override void Run()
	{
		// The base tick runs before the state handler. Handlers may change m_uEstado, and the new
		// state is acted on from the next tick.
		base.Run();

		switch (m_uEstado)
		{
			case TEstado.ENCARANDO_BICHO:
			{
				Run_EncarandoBicho();
				break;
			}
			case TEstado.ENCARANDO_DUMMY:
			{
				Run_EncarandoDummy();
				break;
			}	
			case TEstado.ENCARANDO_POSICION:
			{
				Run_EncarandoPosicion();
				break;
			}
			case TEstado.DISPARANDO_BICHO:
			{
				Run_DisparandoBicho();
				break;
			}
			case TEstado.DISPARANDO_DUMMY:
			{
				Run_DisparandoDummy();
				break;
			}
			case TEstado.DISPARANDO_POSICION:
			{
				Run_DisparandoPosicion();
				break;
			}
			case TEstado.DESENFUNDANDO:
			{
				Run_Desenfundando();
				break;
			}
			case TEstado.ENFUNDANDO:
			{
				Run_Enfundando();
				break;
			}
			case TEstado.APUNTANDO_A_POSICION:
			{
				Run_ApuntandoAPosicion();
				break;
			}
			case TEstado.ESPERANDO_ENFUNDADO:
			{
				Run_EsperandoEnfundado();
				break;
			}
			default: { break; }
		}
	}

	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		// Only unknown verbs return false. A handled verb returns true even when its handler
		// ignores the order, for example with no harpoon carried. Each RAW verb shares the handler
		// of its plain counterpart.
		bool bExito = true;
		switch (pOrdenUsuario.m_Verbo)
		{
			case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_ARPON:
			{
				GestionaOrdenDesenfundarArpon();
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_DISPARA_ARPON_A_BICHO:
			case TOrdenUsuario.Verbo.Val.V_DISPARA_A_BICHO_RAW:
			{
				GestionaOrdenDispararArponABicho(pOrdenUsuario.u.pBicho);
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_DISPARA_ARPON_A_POSICION:
			case TOrdenUsuario.Verbo.Val.V_DISPARA_A_POSICION_RAW:
			{
				GestionaOrdenDispararArponAPosicion(pOrdenUsuario.u.Pos);
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_DISPARA_ARPON_A_DUMMY:
			{
				GestionaOrdenDispararArponADummy(pOrdenUsuario.u.pDummy);
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION:
			{
				GestionaOrdenApuntarADireccion(pOrdenUsuario.u.Pos);
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_ENFUNDA_ARPON:
			{
				GestionaOrdenEnfundarArpon();
				break;
			}
			default:
				bExito = false;
				break;
		}
		return bExito;
	}

	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		// The weapon is selected and the state forced to INACTIVA with targets cleared before the
		// order is handled. This stops the order's handlers from seeing leftover DESENFUNDANDO or
		// target values from a previous activation.
		m_pComporUsuario.GDisparoSetArma(TTipoArma.ARMA_ARPON);
		m_uEstado = TEstado.INACTIVA;
		ReseteaValoresDisparo();
		RecibeOrdenUsuario(pOrdenUsuario); 
	}

	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		// When the next action to activate is ID_AU_APOSTARSE, the action drops straight to
		// INACTIVA. It removes the sequence and weapon only if it was already holstering, and
		// skips the inventory release and initiative reset done below.
		if (m_pComporUsuario.GetIdAUProximaActivacion() == IdAU.Val.ID_AU_APOSTARSE)
		{
			if (m_uEstado == TEstado.ENFUNDANDO)
			{
				m_pComporUsuario.QuitaSecuencia();
				m_pComporUsuario.GDisparoQuitaArma();
			}
			m_uEstado = TEstado.INACTIVA;
			return;
		}

		// ENFUNDANDO means the holster has finished, so this is the final teardown. Any other
		// state except ESPERANDO_ENFUNDADO starts a holster instead, and Run_Enfundando calls back
		// here once it completes.
		if (m_uEstado == TEstado.ENFUNDANDO)
		{
			// Undoes the non-transferable inventory lock set when the harpoon was drawn or an
			// order to fire arrived.
			Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_ARPON, false);
			m_pComporUsuario.GDisparoQuitaArma();
			// For any reason other than FIN_ACCION the running sequence is cut. If the character
			// is looking through a window, the holstered pose is applied to both the character and
			// its dummy.
			if(Motivo != TMotivoDesactivacion.FIN_ACCION)
			{
				m_pComporUsuario.QuitaSecuencia();
				if(m_pBicho.CompruebaEstaMirandoPorVentana() == true)
				{
					m_pComporUsuario.PonSecuencia(TAniIds.ATB_ARPON_ENFUNDADO);
					m_pComporUsuario.PonSecuenciaDummy(TAniIds.ATB_ARPON_ENFUNDADO);
				}
			}
			m_pComporUsuario.ActivaIniciativaPropia(false);
			m_uEstado = TEstado.INACTIVA;
			m_bPendienteDeEnfundar = false;
			// por si no desenfund√≥ del todo


			m_pComporUsuario.GDisparoQuitaArma();
		}
		else if (m_uEstado != TEstado.ESPERANDO_ENFUNDADO)
		{
			// Pri_EnfundaArpon changes state only when Pri_CompruebaPuedeDisparar holds; otherwise
			// m_uEstado is left as it was.
			Pri_EnfundaArpon();
		}
	}

	public override bool CompruebaEstasActiva()
	{
		return (m_uEstado != TEstado.INACTIVA);
	}

	public override bool CompruebaPuedesSerDesactivada()
	{
		return true;
	}

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		base.RellenaInfoAliado(pInfoAliado);
		// The carry flag depends only on the character holding a harpoon. The other flags reflect
		// m_uEstado, so DESENFUNDANDO sets both ready-to-fire and is-drawing.
		if (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_ARPON)==true)
		{
			pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_ARPON);
		}
		if(m_uEstado != TEstado.INACTIVA)
		{
			pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_PREPARADO_PARA_DISPARAR);
		}
		if(m_uEstado ==  TEstado.DESENFUNDANDO)
		{
			pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_ESTA_DESENFUNDANDO);
		}
		if(m_uEstado ==  TEstado.ENFUNDANDO)
		{
			pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_ESTA_ENFUNDANDO);
		}
	}

	public override bool CompruebaPermitesTeletransporte()
	{
		return true;
	}

	// CMaquinaEstadosSavegame =======================================
	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_DISPARAR_ARPON;
	}
	public override int Serialise(ISavRW _pRW)
	{
		// On read, fields are reset before loading. Fields are read and written in the same order,
		// so that order must stay matched. The state is stored as a byte.
		if(_pRW.IsReading() == true)
		{
			BorraVars();
		}

		base.Serialise(_pRW);

		if (IsOk())
		{
			// The state is only read or written when IsOk holds after the base call.
			m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
			m_bPendienteDeEnfundar = _pRW.savType(m_bPendienteDeEnfundar);
			m_iNumTicksAntesEnfundado = _pRW.savType(m_iNumTicksAntesEnfundado);
			m_pBichoADisparar = _pRW.savPtr(m_pBichoADisparar);
			m_pDummyADisparar = _pRW.savPtr(m_pDummyADisparar);
			m_PosADisparar.Serialise(_pRW);
		}
		return 0;
	}

	//@ privados ==========

	void BorraVars()
	{
		m_uEstado = TEstado.INACTIVA;
		m_bPendienteDeEnfundar = false;
		ReseteaValoresDisparo();
	}

	void LiberaVars()
	{
		// nada
	}

	void GestionaOrdenDesenfundarArpon()
	{
		// Without a harpoon the order is silently ignored. With one, a successful draw (return 0)
		// locks the harpoon in inventory and enters DESENFUNDANDO. A failed draw plays a refusal
		// and deactivates. Sounds are skipped in deep water.
		if (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_ARPON))
		{
			if (m_pComporUsuario.GDisparoDesenfunda() == 0)
			{
				Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_ARPON, true);
				m_uEstado = TEstado.DESENFUNDANDO;
				if(m_pBicho.GetpDescPos().pSector.EsTerrenoAguaProfunda() == false)
				{ 
					PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
				}
				m_pBicho.ActivaIniciativaPropia(true);
				m_pBicho.GetMotor().AnulaInclinacionHumanoSubitamente();
			}
			else
			{
				if(m_pBicho.GetpDescPos().pSector.EsTerrenoAguaProfunda() == false)
				{ 
					PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
				}
				IniciaDesactivacion();
			}
		}
		// sino no hace nada
	}

	void GestionaOrdenDispararArponABicho(CBicho pBicho)
	{
		// If Pri_CompruebaPuedeDisparar fails, nothing changes, including the stored target.
		if(Pri_CompruebaPuedeDisparar())
		{	
			ReseteaValoresDisparo();
			m_pBichoADisparar = pBicho;
			TAngulo AnguloMargen;
			AnguloMargen = new TAngulo();
			AnguloMargen.SetGrados(MARGEN_ANGULO);
			// The weapon is not drawn and not being drawn. The handler locks the harpoon, sets
			// ENCARANDO_BICHO, turns if needed and starts the draw in the same call.
			// Run_EncarandoBicho then fires once facing, and a draw that fails at once
			// deactivates.
			if (m_pComporUsuario.GDisparoArmaDesenfundada() == false && m_uEstado != TEstado.DESENFUNDANDO)
			{
				Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_ARPON, true);
				m_uEstado = TEstado.ENCARANDO_BICHO;
				// Looking through a transfer skips turning; in this branch the turn call is not
				// made.
				if (m_pBicho.GetTransferPorElQueMiro() == null && 
					Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pBicho.GetDescPos_INSTANCE(), AnguloMargen) == false)
				{
					m_pComporUsuario.EncaraHaciaPosicion(pBicho.GetpDescPos());
				}
				if (m_pComporUsuario.GDisparoDesenfunda() != 0)
				{
					IniciaDesactivacion();
				}
			}
			else
			{
				// In the drawn or drawing branch, the handler turns and waits when not facing.
				// When facing, or looking through a transfer, it fires immediately. A rejected
				// shot leaves the character aiming with a refusal sound.
				if (m_pBicho.GetTransferPorElQueMiro() == null && 
					Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pBicho.GetDescPos_INSTANCE(), AnguloMargen) == false)
				{
					m_pComporUsuario.EncaraHaciaPosicion(pBicho.GetpDescPos());
					m_uEstado = TEstado.ENCARANDO_BICHO;
				}
				else if (m_pComporUsuario.GDisparoDisparaABicho(m_pBichoADisparar) == 0)
				{
					// Harpoon particles are spawned only on underwater terrain.
					if (m_pBicho.GetSector().EsTerrenoSubmarino())
					{
						DisparaParticulasArpon(m_pBichoADisparar.GetPos());
					}
					m_uEstado = TEstado.DISPARANDO_BICHO;
					m_pBicho.ActivaIniciativaPropia(true);
				}
				else
				{
					m_uEstado = TEstado.QUIETO_APUNTANDO;
					if(m_pBicho.GetpDescPos().pSector.EsTerrenoAguaProfunda() == false)
					{ 
						PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
					}
				}
			}
		}
	}

	void GestionaOrdenDispararArponAPosicion(TDescriptorPosicion Pos)
	{
		if(Pri_CompruebaPuedeDisparar())
		{	
			ReseteaValoresDisparo();
			// The position is copied into m_PosADisparar, so the caller's object may be reused or
			// cleared afterwards.
			m_PosADisparar.CopyFrom(Pos);
			TAngulo AnguloMargen;
			AnguloMargen = new TAngulo();
			AnguloMargen.SetGrados(MARGEN_ANGULO);
			// Mirrors the creature handler, with ENCARANDO_POSICION and DISPARANDO_POSICION and
			// the stored position as target.
			if (m_pComporUsuario.GDisparoArmaDesenfundada() == false && m_uEstado != TEstado.DESENFUNDANDO)
			{
				Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_ARPON, true);
				m_uEstado = TEstado.ENCARANDO_POSICION;
				if (m_pBicho.GetTransferPorElQueMiro() == null && 
					Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, Pos, AnguloMargen) == false)
				{
					m_pComporUsuario.EncaraHaciaPosicion(Pos);
				}
				if (m_pComporUsuario.GDisparoDesenfunda() != 0)
				{
					IniciaDesactivacion();
				}
			}
			else
			{
				if (m_pBicho.GetTransferPorElQueMiro() == null && 
					Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, Pos, AnguloMargen) == false)
				{
					m_pComporUsuario.EncaraHaciaPosicion(Pos);
					m_uEstado = TEstado.ENCARANDO_POSICION;
				}
				else if (m_pComporUsuario.GDisparoDisparaAPosicion(m_PosADisparar) == 0)
				{
					if (m_pBicho.GetSector().EsTerrenoSubmarino())
					{
						DisparaParticulasArpon(m_PosADisparar.Posicion);
					}
					m_uEstado = TEstado.DISPARANDO_POSICION;
					m_pBicho.ActivaIniciativaPropia(true);
				}
				else
				{
					m_uEstado = TEstado.QUIETO_APUNTANDO;
					if(m_pBicho.GetpDescPos().pSector.EsTerrenoAguaProfunda() == false)
					{
						PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
					}
				}
			}
		}
	}

	void GestionaOrdenDispararArponADummy(CDummy pDummy)
	{
		if (Pri_CompruebaPuedeDisparar())
		{
			ReseteaValoresDisparo();
			m_pDummyADisparar = pDummy;
			TAngulo AnguloMargen;
			AnguloMargen = new TAngulo();
			AnguloMargen.SetGrados(MARGEN_ANGULO);
			// Mirrors the creature handler for a dummy, turning toward pDummy.GetDescPos().
			if(m_pComporUsuario.GDisparoArmaDesenfundada()==false && m_uEstado != TEstado.DESENFUNDANDO)
			{
				Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_ARPON, true);
				m_uEstado = TEstado.ENCARANDO_DUMMY;
				if (m_pBicho.GetTransferPorElQueMiro() == null && 
					Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pDummy.GetDescPos(), AnguloMargen) == false)
				{
					m_pComporUsuario.EncaraHaciaPosicion(pDummy.GetDescPos());
				}
				if (m_pComporUsuario.GDisparoDesenfunda() != 0)
				{
					IniciaDesactivacion();
				}
			}
			else
			{
				if (m_pBicho.GetTransferPorElQueMiro() == null && 
					Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pDummy.GetDescPos(), AnguloMargen) == false)
				{
					m_pComporUsuario.EncaraHaciaPosicion(pDummy.GetDescPos());
					m_uEstado = TEstado.ENCARANDO_DUMMY;
				}
				else if (m_pComporUsuario.GDisparoDisparaADummy(m_pDummyADisparar) == 0)
				{
					if (m_pBicho.GetSector().EsTerrenoSubmarino())
					{
						DisparaParticulasArpon(m_pDummyADisparar.GetPos());
					}
					m_uEstado = TEstado.DISPARANDO_DUMMY;
					m_pBicho.ActivaIniciativaPropia(true);
				}
				else
				{
					m_uEstado = TEstado.QUIETO_APUNTANDO;
					if(m_pBicho.GetpDescPos().pSector.EsTerrenoAguaProfunda() == false)
					{
						PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
					}
				}
			}
		}
	}

	void GestionaOrdenApuntarADireccion(TDescriptorPosicion Pos)
	{
		if (Pri_CompruebaPuedeDisparar())
		{
			// Aiming is accepted only while drawing, standing aimed or already aiming, and only
			// for a position with a sector. In any other state the order is ignored.
			switch(m_uEstado)
			{
				case TEstado.DESENFUNDANDO:
				case TEstado.QUIETO_APUNTANDO:
				case TEstado.APUNTANDO_A_POSICION:
				{
					if (Pos.pSector != null)
					{
						m_pComporUsuario.EncaraHaciaPosicion(Pos);
						m_uEstado = TEstado.APUNTANDO_A_POSICION;
					}
					break;
				}
				default:
				{
					break;
				}
			}
		}
	}

	void GestionaOrdenEnfundarArpon()
	{
		// While drawing, the holster is only flagged, because holstering mid-draw is deferred
		// until Run_Desenfundando sees the draw complete.
		if (Pri_CompruebaPuedeDisparar() && m_uEstado != TEstado.ENFUNDANDO)
		{

			if (m_uEstado != TEstado.DESENFUNDANDO)
			{
				Pri_EnfundaArpon();
			}
			else
			{
				m_bPendienteDeEnfundar = true;
			}
		}
	}

	void Run_EncarandoBicho()
	{
		TAngulo AnguloMargen;
		AnguloMargen = new TAngulo();
		AnguloMargen.SetGrados(MARGEN_ANGULO);
		// Re-checks the facing each tick against the target's current position, so a moving
		// creature is tracked until the character faces it.
		if (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_pBichoADisparar.GetDescPos_INSTANCE(), AnguloMargen) == true)
		{
			DisparaBicho();
		}
	}

	void Run_EncarandoDummy()
	{
		TAngulo AnguloMargen;
		AnguloMargen = new TAngulo();
		AnguloMargen.SetGrados(MARGEN_ANGULO);
		if (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_pDummyADisparar.GetDescPos(), AnguloMargen) == true)
		{
			DisparaDummy();
		}
	}

	void Run_EncarandoPosicion()
	{
		TAngulo AnguloMargen;
		AnguloMargen = new TAngulo();
		AnguloMargen.SetGrados(MARGEN_ANGULO);
		if (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_PosADisparar, AnguloMargen) == true)
		{
			DisparaPosicion();
		}
	}

	void Run_DisparandoBicho()
	{
		// Leaves the DISPARANDO state once GDisparoGetEstado stops returning 1. The target is then
		// cleared so the next order starts fresh.
		if (m_pComporUsuario.GDisparoGetEstado() != 1)
		{
			ReseteaValoresDisparo();
			m_uEstado = TEstado.QUIETO_APUNTANDO;

			if (m_bPendienteDeEnfundar == true)
			{
				Pri_EnfundaArpon();
			}
		}
	}

	void Run_DisparandoDummy()
	{
		if (m_pComporUsuario.GDisparoGetEstado() != 1)
		{
			ReseteaValoresDisparo();
			m_uEstado = TEstado.QUIETO_APUNTANDO;

			if (m_bPendienteDeEnfundar == true)
			{
				Pri_EnfundaArpon();
			}
		}
	}

	void Run_DisparandoPosicion()
	{
		if (m_pComporUsuario.GDisparoGetEstado() != 1)
		{
			ReseteaValoresDisparo();
			m_uEstado = TEstado.QUIETO_APUNTANDO;

			if (m_bPendienteDeEnfundar == true)
			{
				Pri_EnfundaArpon();
			}
		}
	}

	void Run_Desenfundando()
	{
		// Acts only when GDisparoGetEstado returns 3. A pending holster wins; otherwise the order
		// stored during the draw is replayed, with creature first, then dummy, then position.
		if (m_pComporUsuario.GDisparoGetEstado() == 3)
		{
			if (m_bPendienteDeEnfundar == true)
			{
				Pri_EnfundaArpon();
			}
			else
			{
				if (m_pBichoADisparar != null)
				{
					GestionaOrdenDispararArponABicho(m_pBichoADisparar);
				}
				else if (m_pDummyADisparar != null)
				{
					GestionaOrdenDispararArponADummy(m_pDummyADisparar);
				}
				else if (m_PosADisparar.pSector != null)
				{
					// A copy is passed because the position handler calls ReseteaValoresDisparo
					// before copying. Passing m_PosADisparar itself would copy an already-cleared
					// position.
					TDescriptorPosicion PosPendiente = new TDescriptorPosicion();
					PosPendiente.CopyFrom(m_PosADisparar);
					GestionaOrdenDispararArponAPosicion(PosPendiente);
				}
				else
				{
					m_uEstado = TEstado.QUIETO_APUNTANDO;
				}
			}
		}
	}

	void Run_Enfundando()
	{
		// Once the holster stops reporting 1, the completion sound plays outside deep water.
		// IniciaDesactivacion then takes its ENFUNDANDO teardown path.
		if (m_pComporUsuario.GDisparoGetEstado() != 1)
		{
			if(m_pBicho.GetpDescPos().pSector.EsTerrenoAguaProfunda() == false)
			{ 
				PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
			}
			IniciaDesactivacion();
		}
	}

	void Run_ApuntandoAPosicion()
	{
		// Aiming ends as soon as the movement manager is not executing, whether the turn finished
		// or was stopped.
		if(m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			m_uEstado = TEstado.QUIETO_APUNTANDO;
		}
	}

	void Run_EsperandoEnfundado()
	{
		const int NUM_TICKS = 3;
		// Pri_EnfundaArpon sets the counter to 0. The first three ticks raise it to 1, 2 and 3,
		// and the fourth tick sees 3 and switches to ENFUNDANDO.
		if(m_iNumTicksAntesEnfundado == NUM_TICKS)
		{
			m_uEstado = TEstado.ENFUNDANDO;
		}
		else
		{
			m_iNumTicksAntesEnfundado++;
		}
	}

	void DisparaBicho()
	{
		if (Pri_CompruebaPuedeDisparar())
		{
			// On an accepted shot, the underwater path spawns particles and then clears the
			// target. Elsewhere the target stays set until Run_DisparandoBicho clears it.
			if (m_pComporUsuario.GDisparoDisparaABicho(m_pBichoADisparar) == 0)
			{
				m_uEstado = TEstado.DISPARANDO_BICHO;
				m_pBicho.ActivaIniciativaPropia(true);
				if (m_pBicho.GetSector().EsTerrenoSubmarino())
				{
					DisparaParticulasArpon(m_pBichoADisparar.GetPos());
					ReseteaValoresDisparo();
				}
			}
			else
			{
				m_uEstado = TEstado.QUIETO_APUNTANDO;
			}
		}
	}

	void DisparaDummy()
	{
		if (Pri_CompruebaPuedeDisparar())
		{
			// Unlike DisparaBicho, this does not call ActivaIniciativaPropia; otherwise the flow
			// is the same for the dummy target.
			if (m_pComporUsuario.GDisparoDisparaADummy(m_pDummyADisparar) == 0)
			{
				m_uEstado = TEstado.DISPARANDO_DUMMY;
				if (m_pBicho.GetSector().EsTerrenoSubmarino())
				{
					DisparaParticulasArpon(m_pDummyADisparar.GetPos());
					ReseteaValoresDisparo();
				}
			}
			else
			{
				m_uEstado = TEstado.QUIETO_APUNTANDO;
			}
		}
	}	

	void DisparaPosicion()
	{
		if (Pri_CompruebaPuedeDisparar())
		{
			if (m_pComporUsuario.GDisparoDisparaAPosicion(m_PosADisparar) == 0)
			{
				m_uEstado = TEstado.DISPARANDO_POSICION;
				if (m_pBicho.GetSector().EsTerrenoSubmarino())
				{
					DisparaParticulasArpon(m_PosADisparar.Posicion);
					ReseteaValoresDisparo();
				}
			}
			else
			{
				m_uEstado = TEstado.QUIETO_APUNTANDO;
			}
		}
	}	

	bool Pri_CompruebaPuedeDisparar()
	{
		bool bPuede = false;
		// Firing requires four things: GetBichoHabitaculoEnElQueEsta returns null, the physical
		// state is walking, diving or crouching, and the container holds a harpoon. A null
		// container means no.
		if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null)
		{
			bool bEstadoFisicoPermitido = false;
			switch (m_pBicho.GetEstadoFisico())
			{
				case CBicho.TEstadoFisico.FST_ANDANDO:
				case CBicho.TEstadoFisico.FST_BUCEANDO:
				case CBicho.TEstadoFisico.FST_AGACHADO:
				{
					bEstadoFisicoPermitido = true;
					break;
				}
			}
			if (bEstadoFisicoPermitido)
			{
				CContenedor pContenedor = m_pBicho.GetContenedor();
				if(pContenedor != null && pContenedor.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_ARPON)==true)
				{
					bPuede = true;
				}
			}
		}
		return bPuede;
	}

	void Pri_EnfundaArpon()
	{
		// Initiative is turned off even if the holster cannot start. In that case state, pending
		// flag and counter stay unchanged.
		m_pComporUsuario.ActivaIniciativaPropia(false);
		if (Pri_CompruebaPuedeDisparar())
		{
			m_pComporUsuario.GDisparoEnfunda();
			m_bPendienteDeEnfundar = false;
			m_iNumTicksAntesEnfundado = 0;
			m_uEstado = TEstado.ESPERANDO_ENFUNDADO;
		}
	}

	void ReseteaValoresDisparo()
	{
		m_pBichoADisparar = null;
		m_pDummyADisparar = null;
		// Position target is marked unset by the null sector, which Run_Desenfundando checks.
		m_PosADisparar.Posicion = TVector3.Zero;
		m_PosADisparar.pSector = null;
	}

	void DisparaParticulasArpon(TVector3 vPos)
	{
		// Creates the effect by its registry name. It is inserted into the world only if Init
		// returns 0; otherwise the reference is dropped.
		CChuminada pChuminada = RegistroChumis.CreaChuminada("ARPON");
		CChumi_Arpon pArpon = (CChumi_Arpon)pChuminada;
		if (pArpon.Init(m_pBicho, vPos) == 0)
		{
			Globals.g_pMundo.Inserta_Chuminada(pArpon);
		}
		else
		{
			pArpon = null;
		}
	}

}
//EOF
