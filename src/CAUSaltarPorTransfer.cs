/// <summary>
/// Drives a user-controlled character through jumping out of a window-like object (the "transfer")
/// onto one of several landings. An order reaches RecibeOrdenUsuario, which stores the target,
/// walks the character to it and sets YENDO_A_TRANSFER. From then on, each Run call moves one state
/// forward by polling the movement manager or the motor. The usual path is approach, an optional
/// stand-up, a turn to face the window, and then a jump state that SaltaPorTransfer picks from the
/// landings the window offers and the capabilities read in Init. Finished or failed movements end
/// in IniciaDesactivacion, which returns to INACTIVA and clears the target. The one exception is
/// hanging from a gutter, which waits for a further order or an impact message.
/// </summary>
public class CAUSaltarPorTransfer : CAcUsuario
{
	/// <summary>
	/// Current step of the state machine; INACTIVA means idle. Serialise stores it as a byte, so
	/// every TEstado value must fit in 0–255.
	/// </summary>
	private TEstado m_uEstado;

	/// <summary>
	/// Window being jumped through. It is null while idle, because IniciaDesactivacion and
	/// BorraVars both clear it.
	/// </summary>
	private CBicho m_pTransfer;

	/// <summary>
	/// Scene the character was in when the jump started, or -1 after BorraVars. The jump states
	/// compare it each tick to spot the moment the character enters another scene.
	/// </summary>
	private int m_iEscenarioInicio;

	/// <summary>
	/// Sticky flag: once bit 4 of the character's flags has been seen on any tick, it stays true
	/// until the next jump order resets it. SaltaPorTransfer reads it only on the cable branch.
	/// </summary>
	private bool m_bMeHanVisto;

	/// <summary>
	/// This and the next six capability flags come from Init's keys and default to false. A landing
	/// can be chosen only if its flag is set.
	/// </summary>
	private bool m_bPuedoSaltarAFachada;

	private bool m_bPuedoSaltarACanalon;

	private bool m_bPuedoSaltarACalle;

	private bool m_bPuedoSaltarACable;

	private bool m_bPuedoSaltarAEscala;

	private bool m_bPuedoSaltarAGancho;

	private bool m_bPuedoSaltarConImpulso;

	/// <summary>
	/// Set only by the impulse verb; an impulse jump also needs m_bPuedoSaltarConImpulso.
	/// </summary>
	private bool m_bQuieroSaltarConImpulso;

	public CAUSaltarPorTransfer()
	{
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public override int Init(CMsb pMsb)
	{
		// Clearing before base.Init makes the action start INACTIVA with no target, even when it
		// is reinitialised.
		BorraVars();
		base.Init(pMsb);
		m_bPuedoSaltarAFachada = pMsb.FindKeyedBool("FACHADA", false);
		m_bPuedoSaltarACanalon = pMsb.FindKeyedBool("CANALON", false);
		m_bPuedoSaltarACalle = pMsb.FindKeyedBool("CALLE", false);
		m_bPuedoSaltarACable = pMsb.FindKeyedBool("CABLE", false);
		m_bPuedoSaltarAEscala = pMsb.FindKeyedBool("ESCALA", false);
		m_bPuedoSaltarConImpulso = pMsb.FindKeyedBool("IMPULSO", false);
		m_bPuedoSaltarAGancho = pMsb.FindKeyedBool("GANCHO", false);
		// Returns 1 when the base setup left the action unusable, 0 otherwise.
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		// Resets state before attaching to a new character; returns 0 only if the base attach
		// succeeded.
		BorraVars();
		int R = 1;
		if (base.Attach(pBicho, pComporUsuario) == 0)
		{
			R = 0;
		}
		return R;
	}

	public override void Run()
	{
		base.Run();
		// The OR keeps the flag true once it has been seen, even if the character's flag later
		// clears.
		m_bMeHanVisto = m_bMeHanVisto || m_pBicho.GetFlags().IsSet(4u);
		// INACTIVA and ENGANCHADO_AL_CANALON have no case, so nothing happens per tick in them.
		// Hanging from a gutter ends only through an order or RecibeMensaje.
		switch (m_uEstado)
		{
			case TEstado.YENDO_A_TRANSFER:
			{
				Run_YendoATransfer();
				break;
			}
			case TEstado.LEVANTANDOSE_PARA_SALTAR:
			{
				Run_LevantandoseParaSaltar();
				break;
			}
			case TEstado.GIRANDO_HACIA_TRANSFER:
			{
				Run_GirandoHaciaTransfer();
				break;
			}
			case TEstado.SALTANDO_POR_TRANSFER:
			{
				Run_SaltandoPorTransfer();
				break;
			}
			case TEstado.BAJANDO_DEL_CANALON:
			{
				Run_BajandoDelCanalon();
				break;
			}
			case TEstado.SALTANDO_CON_IMPULSO:
			{
				Run_SaltandoConImpulso();
				break;
			}
			case TEstado.FRENANDO:
			{
				Run_Frenando();
				break;
			}
			case TEstado.VOLVIENDO_A_VENTANA_DESDE_CANALON:
			{
				Run_VolviendoAVentanaDesdeCanalon();
				break;
			}
		}
	}

	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool Gestionada = true;
		if (pOrdenUsuario.m_Verbo == TOrdenUsuario.Verbo.Val.V_SALTA_POR_TRANSFER)
		{
			// The generic verb is replaced by a specific one that Misc picks from the character,
			// the window and whether it runs. If V_SALTA_POR_TRANSFER comes back unchanged, it
			// reaches the same handler and approaches with USO_APROXIMAR.
			pOrdenUsuario.m_Verbo = Misc.SeleccionaVerboSaltoPorVentana(m_pBicho, pOrdenUsuario.u.pBicho, pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
		}
		switch (pOrdenUsuario.m_Verbo)
		{
			case TOrdenUsuario.Verbo.Val.V_SALTA_POR_TRANSFER:
			case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_CON_IMPULSO:
			case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_GANCHO:
			case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_ESCALA:
			case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_FACHADA:
			case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_CANALON:
			case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_CABLE:
			{
				GestionaOrdenSaltaPorTransfer(pOrdenUsuario);
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_DEJA_CANALON:
			{
				GestionaOrdenDejaCanalon();
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
			{
				GestionaOrdenDejaDeIr();
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_DESDE_CANALON:
			{
				GestionaOrdenCuelatePorTransferDesdeCanalon(pOrdenUsuario.u.pBicho);
				break;
			}
			default:
			{
				// Unhandled verbs return false so the caller knows this action did not take them.
				Gestionada = false;
				break;
			}
		}
		return Gestionada;
	}

	public override bool RecibeMensaje(int iMensaje, object objParam)
	{
		TMensaje uMensaje;
		uMensaje = (TMensaje)iMensaje;
		// Being hit while hanging lets go of the gutter, if the motor allows it. The message is
		// still passed to the base class afterwards.
		if (uMensaje == TMensaje.MSG_ERES_IMPACTADO && m_uEstado == TEstado.ENGANCHADO_AL_CANALON)
		{
			GestionaOrdenDejaCanalon();
		}
		return base.RecibeMensaje(iMensaje, objParam);
	}

	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		// Motivo is not used: every deactivation stops movement, goes idle, drops own initiative
		// and forgets the window.
		m_pComporUsuario.Para();
		m_uEstado = TEstado.INACTIVA;
		m_pComporUsuario.ActivaIniciativaPropia(false);
		m_pTransfer = null;
	}

	public override bool CompruebaEstasActiva()
	{
		return m_uEstado != TEstado.INACTIVA;
	}

	public override bool CompruebaPuedesSerDesactivada()
	{
		// Cannot be interrupted while the motor performs the jump, hangs from the gutter or drops
		// from it. GestionaOrdenSaltaPorTransfer also uses this check to refuse a new jump in
		// those states.
		if (m_uEstado != TEstado.SALTANDO_POR_TRANSFER && m_uEstado != TEstado.ENGANCHADO_AL_CANALON)
		{
			return m_uEstado != TEstado.BAJANDO_DEL_CANALON;
		}
		return false;
	}

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		base.RellenaInfoAliado(pInfoAliado);
		if (CompruebaPuedesSerDesactivada())
		{
			// Bit 32 of FlagsPuedeUsar is advertised only while the action could be interrupted.
			pInfoAliado.FlagsPuedeUsar.Set(32u);
		}
		// Each capability maps to its own bit of FlagsGenerales2: facade 1, cable 2, street 4,
		// gutter 8, ladder 16, impulse 32, hook 8192.
		if (m_bPuedoSaltarAFachada)
		{
			pInfoAliado.FlagsGenerales2.Set(1u);
		}
		if (m_bPuedoSaltarACanalon)
		{
			pInfoAliado.FlagsGenerales2.Set(8u);
		}
		if (m_bPuedoSaltarACalle)
		{
			pInfoAliado.FlagsGenerales2.Set(4u);
		}
		if (m_bPuedoSaltarACable)
		{
			pInfoAliado.FlagsGenerales2.Set(2u);
		}
		if (m_bPuedoSaltarAEscala)
		{
			pInfoAliado.FlagsGenerales2.Set(16u);
		}
		if (m_bPuedoSaltarConImpulso)
		{
			pInfoAliado.FlagsGenerales2.Set(32u);
		}
		if (m_bPuedoSaltarAGancho)
		{
			pInfoAliado.FlagsGenerales2.Set(8192u);
		}
	}

	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_SALTAR_POR_TRANSFER;
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// Clearing before reading means fields not restored still hold their reset values.
			BorraVars();
		}
		base.Serialise(_pRW);
		if (IsOk())
		{
			// The read and write order of these fields must match exactly, because the same calls
			// both load and save.
			m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
			m_pTransfer = _pRW.savPtr(m_pTransfer);
			m_iEscenarioInicio = _pRW.savType(m_iEscenarioInicio);
			m_bMeHanVisto = _pRW.savType(m_bMeHanVisto);
			m_bPuedoSaltarAFachada = _pRW.savType(m_bPuedoSaltarAFachada);
			m_bPuedoSaltarACanalon = _pRW.savType(m_bPuedoSaltarACanalon);
			m_bPuedoSaltarACalle = _pRW.savType(m_bPuedoSaltarACalle);
			m_bPuedoSaltarACable = _pRW.savType(m_bPuedoSaltarACable);
			m_bPuedoSaltarAEscala = _pRW.savType(m_bPuedoSaltarAEscala);
			m_bPuedoSaltarAGancho = _pRW.savType(m_bPuedoSaltarAGancho);
			m_bPuedoSaltarConImpulso = _pRW.savType(m_bPuedoSaltarConImpulso);
			m_bQuieroSaltarConImpulso = _pRW.savType(m_bQuieroSaltarConImpulso);
		}
		return 0;
	}

	private void Run_YendoATransfer()
	{
		CGestorMovimiento.TEstadoEjec EstadoGM = m_pComporUsuario.GetEstadoMovimiento();
		switch (EstadoGM)
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			{
				// A logical state other than 0 makes the character first switch to EL_NORMAL. It
				// then turns only after that finishes, in Run_LevantandoseParaSaltar.
				if (m_pBicho.GetGEL().GetEstadoLogico() != 0)
				{
					m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
					m_uEstado = TEstado.LEVANTANDOSE_PARA_SALTAR;
					break;
				}
				// Faces opposite to the window's angle. For example, a window at 90° gives a turn
				// to 270°, with the sum wrapped by TAngulo.
				TAngulo AngGirar = default(TAngulo);
				AngGirar.SetSuma(TAngulo.c_180_Ang, m_pTransfer.GetAngulo());
				m_pComporUsuario.GiraSobreMundo(AngGirar);
				m_uEstado = TEstado.GIRANDO_HACIA_TRANSFER;
				break;
			}
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			{
				// If the character cannot reach the window, the whole action is dropped.
				IniciaDesactivacion();
				break;
			}
		}
	}

	private void Run_GirandoHaciaTransfer()
	{
		// While Misc reports that the jump isn't possible yet, the tick returns early. Even a
		// failed turn goes unnoticed until that check passes.
		if (!Misc.CompruebaPuedeSaltarPorVentana(m_pTransfer, m_pBicho))
		{
			return;
		}
		CGestorMovimiento.TEstadoEjec EstadoGM = m_pComporUsuario.GetEstadoMovimiento();
		switch (EstadoGM)
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			{
				SaltaPorTransfer();
				break;
			}
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			{
				IniciaDesactivacion();
				break;
			}
		}
	}

	private void Run_LevantandoseParaSaltar()
	{
		CGestorMovimiento.TEstadoEjec EstadoGM = m_pComporUsuario.GetEstadoMovimiento();
		switch (EstadoGM)
		{
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
			{
				break;
			}
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			{
				TAngulo AngGirar = default(TAngulo);
				AngGirar.SetSuma(TAngulo.c_180_Ang, m_pTransfer.GetAngulo());
				m_pComporUsuario.GiraSobreMundo(AngGirar);
				m_uEstado = TEstado.GIRANDO_HACIA_TRANSFER;
				break;
			}
			// Any result other than still executing or done, including failure, cancels the
			// action.
			default:
			{
				IniciaDesactivacion();
				break;
			}
		}
	}

	private void Run_SaltandoPorTransfer()
	{
		// When the jump carries the character into another scene, the camera is moved once and the
		// scene-change flag set by SaltaPorTransfer is cleared. Updating m_iEscenarioInicio keeps
		// this from repeating on later ticks.
		if (m_pBicho.m_nEscenario != m_iEscenarioInicio)
		{
			m_iEscenarioInicio = m_pBicho.m_nEscenario;
			Misc.GestionaCamaraAlTransferir(m_pBicho, m_pTransfer, bDesdeAsomado: false);
			m_pBicho.SetEstoyCambiandoDeEscenario(bEstoy: false, 0);
		}
		CMotor.TEstado EstadoMotor = m_pBicho.GetMotor().GetEstado();
		switch (EstadoMotor)
		{
			case CMotor.TEstado.ST_CUMPLIDO:
			{
				// If the window has no info, the state stays SALTANDO_POR_TRANSFER and the check
				// is repeated on the next tick.
				TInfoVentana pInfoTransfer = (m_pTransfer != null) ? (TInfoVentana)m_pTransfer.GetInfoEspecial() : null;
				if (pInfoTransfer == null)
				{
					break;
				}
				// The landing is told apart in the same order and with the same capabilities as
				// SaltaPorTransfer chose it, so exactly one branch below runs.
				CBicho pOtroTransfer = pInfoTransfer.GetHermano();
				TInfoVentana pInfoOtroTransfer = (TInfoVentana)pOtroTransfer?.GetInfoEspecial();
				if (pInfoOtroTransfer != null && pInfoOtroTransfer.TieneGancho() && m_bPuedoSaltarAGancho)
				{
					IniciaDesactivacion();
				}
				else if (pInfoTransfer.TieneEscalaDesenrollable() && m_bPuedoSaltarAEscala)
				{
					IniciaDesactivacion();
				}
				else if (pInfoTransfer.TieneCable() && m_bPuedoSaltarACable)
				{
					IniciaDesactivacion();
				}
				else if (pInfoTransfer.TieneFachada() && m_bPuedoSaltarAFachada)
				{
					IniciaDesactivacion();
				}
				else if (pInfoTransfer.TieneCanalon() && m_bPuedoSaltarACanalon)
				{
					// The gutter is the only landing that doesn't end the action: the character
					// stays hanging until V_DEJA_CANALON, V_CUELATE_POR_TRANSFER_DESDE_CANALON or
					// an impact.
					m_uEstado = TEstado.ENGANCHADO_AL_CANALON;
				}
				else
				{
					IniciaDesactivacion();
				}
				break;
			}
			case CMotor.TEstado.ST_FALLADO:
			{
				IniciaDesactivacion();
				break;
			}
		}
	}

	private void Run_BajandoDelCanalon()
	{
		CMotor.TEstado EstadoMotor = m_pBicho.GetMotor().GetEstado();
		switch (EstadoMotor)
		{
			// Reaching the ground and failing both end the action.
			case CMotor.TEstado.ST_CUMPLIDO:
			case CMotor.TEstado.ST_FALLADO:
			{
				IniciaDesactivacion();
				break;
			}
		}
	}

	private void Run_SaltandoConImpulso()
	{
		CMotor.TEstado EstadoMotor;
		// Same one-time camera and scene-flag handling as Run_SaltandoPorTransfer.
		if (m_pBicho.m_nEscenario != m_iEscenarioInicio)
		{
			m_iEscenarioInicio = m_pBicho.m_nEscenario;
			Misc.GestionaCamaraAlTransferir(m_pBicho, m_pTransfer, bDesdeAsomado: false);
			m_pBicho.SetEstoyCambiandoDeEscenario(bEstoy: false, 0);
		}
		EstadoMotor = m_pBicho.GetMotor().GetEstado();
		switch (EstadoMotor)
		{
			case CMotor.TEstado.ST_CUMPLIDO:
			{
				IniciaDesactivacion();
				break;
			}
			case CMotor.TEstado.ST_FALLADO:
			{
				IniciaDesactivacion();
				break;
			}
		}
	}

	private void Run_Frenando()
	{
		// Both outcomes of braking end the action.
		if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
		{
			IniciaDesactivacion();
		}
	}

	private void Run_VolviendoAVentanaDesdeCanalon()
	{
		CGestorMovimiento.TEstadoEjec EstadoGM = m_pComporUsuario.GetEstadoMovimiento();
		if (EstadoGM == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || EstadoGM == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
		{
			IniciaDesactivacion();
		}
	}

	private void GestionaOrdenSaltaPorTransfer(TOrdenUsuario pOrdenUsuario)
	{
		CBicho pTransfer = pOrdenUsuario.u.pBicho;
		bool bCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
		// Ignored with no target, or while a jump or gutter phase makes the action impossible to
		// interrupt.
		if (!(pTransfer != null) || !CompruebaPuedesSerDesactivada())
		{
			return;
		}
		// The previous run is reset first. Because IniciaDesactivacion clears m_pTransfer, the new
		// target must be stored after it.
		IniciaDesactivacion();
		m_pTransfer = pTransfer;
		// The plain verb keeps USO_APROXIMAR. The facade and impulse verbs share
		// USO_SALTAR_POR_VENTANA and are told apart only by m_bQuieroSaltarConImpulso.
		TTipoUso uTipo = TTipoUso.USO_APROXIMAR;
		m_bQuieroSaltarConImpulso = false;
		switch (pOrdenUsuario.m_Verbo)
		{
			case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_CON_IMPULSO:
			{
				m_bQuieroSaltarConImpulso = true;
				uTipo = TTipoUso.USO_SALTAR_POR_VENTANA;
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_GANCHO:
			{
				uTipo = TTipoUso.USO_SALTAR_POR_VENTANA_A_GANCHO;
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_ESCALA:
			{
				uTipo = TTipoUso.USO_SALTAR_POR_VENTANA_A_ESCALA;
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_CABLE:
			{
				uTipo = TTipoUso.USO_SALTAR_POR_VENTANA_A_CABLE;
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_FACHADA:
			{
				uTipo = TTipoUso.USO_SALTAR_POR_VENTANA;
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_CANALON:
			{
				uTipo = TTipoUso.USO_SALTAR_POR_VENTANA_A_CANALON;
				break;
			}
		}
		PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
		m_pComporUsuario.VeteABicho(m_pTransfer, bCorre, m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse(), uTipo);
		m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
		m_uEstado = TEstado.YENDO_A_TRANSFER;
		// Sightings are counted again from the start of this approach.
		m_bMeHanVisto = false;
	}

	private void GestionaOrdenDejaCanalon()
	{
		// If the motor can't release the gutter, the order has no effect and the character keeps
		// hanging.
		if (m_pBicho.GetMotor().PodriaSoltarCanalon())
		{
			m_pBicho.GetMotor().SueltaCanalon();
			m_uEstado = TEstado.BAJANDO_DEL_CANALON;
		}
	}

	private void GestionaOrdenDejaDeIr()
	{
		// In normal logical state the character brakes and Run_Frenando waits for the result. In
		// any other state the action stops at once.
		if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
		{
			m_uEstado = TEstado.FRENANDO;
			m_pComporUsuario.Frena();
		}
		else
		{
			IniciaDesactivacion();
		}
	}

	private void GestionaOrdenCuelatePorTransferDesdeCanalon(CBicho pVentana)
	{
		// The current state isn't checked before the motor is told to climb back to the given
		// window.
		m_pBicho.GetMotor().VuelveAVentanaDesdeCanalon(pVentana);
		m_uEstado = TEstado.VOLVIENDO_A_VENTANA_DESDE_CANALON;
	}

	private void SaltaPorTransfer()
	{
		TInfoVentana TIVActual;
		// Records the starting scene so the jump states can detect the scene change.
		m_iEscenarioInicio = m_pBicho.m_nEscenario;
		TIVActual = GetInfoVentana();
		CBicho pTransferSecundario = TIVActual?.GetHermano();
		TInfoVentana pTIVSecundaria = (TInfoVentana)pTransferSecundario?.GetInfoEspecial();
		// The destination scene comes from the window's sibling, or 0 when there is no sibling.
		int nEscenarioFinSalto = pTransferSecundario?.m_nEscenario ?? 0;
		// The window gets message 76 before any landing is chosen. It is sent even if no landing
		// matches and the action is cancelled.
		m_pTransfer.RecibeMensaje(76, m_pBicho);
		// Landings are tried in priority order: impulse, hook on the sibling window, ladder,
		// cable, facade, gutter. The first allowed one wins, so a window with both a cable and a
		// gutter, both permitted, gets the cable jump.
		if (m_bPuedoSaltarConImpulso && m_bQuieroSaltarConImpulso)
		{
			m_pBicho.GetMotor().SaltaPorTransferImpulsado(m_pTransfer);
			m_uEstado = TEstado.SALTANDO_CON_IMPULSO;
			m_pBicho.SetEstoyCambiandoDeEscenario(bEstoy: true, nEscenarioFinSalto);
		}
		else if (pTIVSecundaria != null && pTIVSecundaria.TieneGancho() && m_bPuedoSaltarAGancho)
		{
			m_pBicho.GetMotor().SaltaPorTransferHastaGancho(m_pTransfer);
			m_uEstado = TEstado.SALTANDO_POR_TRANSFER;
			m_pBicho.SetEstoyCambiandoDeEscenario(bEstoy: true, nEscenarioFinSalto);
		}
		else if (TIVActual.TieneEscalaDesenrollable() && m_bPuedoSaltarAEscala)
		{
			m_pBicho.GetMotor().SaltaPorTransferHastaEscala(m_pTransfer);
			m_uEstado = TEstado.SALTANDO_POR_TRANSFER;
			m_pBicho.SetEstoyCambiandoDeEscenario(bEstoy: true, nEscenarioFinSalto);
		}
		else if (TIVActual.TieneCable() && m_bPuedoSaltarACable)
		{
			m_pBicho.GetMotor().SaltaPorTransferHastaCable(m_pTransfer);
			m_uEstado = TEstado.SALTANDO_POR_TRANSFER;
			m_pBicho.SetEstoyCambiandoDeEscenario(bEstoy: true, nEscenarioFinSalto);
			// On a cable jump, if the character was not seen during the approach and is in list 4,
			// it is taken out of that list.
			if (!m_bMeHanVisto && (m_pBicho.GetFlagsListas() & 4u) != 0)
			{
				Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 4u, bComunicaErrorSoloEnProcesoDeCarga: true);
			}
		}
		else if (TIVActual.TieneFachada() && m_bPuedoSaltarAFachada)
		{
			m_pBicho.GetMotor().CuelatePorVentanaHastaFachada(m_pTransfer);
			m_uEstado = TEstado.SALTANDO_POR_TRANSFER;
			m_pBicho.SetEstoyCambiandoDeEscenario(bEstoy: true, nEscenarioFinSalto);
		}
		else if (TIVActual.TieneCanalon() && m_bPuedoSaltarACanalon)
		{
			m_pBicho.GetMotor().SaltaPorTransferHastaCanalon(m_pTransfer);
			m_uEstado = TEstado.SALTANDO_POR_TRANSFER;
			m_pBicho.SetEstoyCambiandoDeEscenario(bEstoy: true, nEscenarioFinSalto);
		}
		else
		{
			IniciaDesactivacion();
		}
	}

	private TInfoVentana GetInfoVentana()
	{
		return (TInfoVentana)m_pTransfer.GetInfoEspecial();
	}

	private void BorraVars()
	{
		m_pTransfer = null;
		m_uEstado = TEstado.INACTIVA;
		m_iEscenarioInicio = -1;
		m_bMeHanVisto = false;
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// The numeric values are saved as bytes by Serialise, so renumbering them would change how
	/// existing saves load.
	/// </summary>
	private enum TEstado
	{
		INACTIVA = 0,
		YENDO_A_TRANSFER = 1,
		GIRANDO_HACIA_TRANSFER = 2,
		LEVANTANDOSE_PARA_SALTAR = 3,
		SALTANDO_POR_TRANSFER = 4,
		ENGANCHADO_AL_CANALON = 5,
		BAJANDO_DEL_CANALON = 6,
		SALTANDO_CON_IMPULSO = 7,
		VOLVIENDO_A_VENTANA_DESDE_CANALON = 8,
		FRENANDO = 9
	}
}
