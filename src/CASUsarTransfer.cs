/// <summary>
/// Runs the action that takes a character through a door-like transfer object, as a small state
/// machine advanced once per Run call. A user order with verb V_USA_TRANSFER stores the target and
/// starts movement in YENDO_A_TRANSFERIRSE. Per-state Run_ methods then poll the ally script's
/// movement status and move to the next state or deactivate. Doors that can only be passed
/// crouching add two steps, AGACHANDOSE_PARA_ENTRAR and LEVANTANDOSE_AL_FINAL, around the logical
/// transfer. Every exit path goes through IniciaDesactivacion, which clears the target and returns
/// to INACTIVA.
/// </summary>
public class CASUsarTransfer : CAcScript
{
	enum TEstado
	{
		INACTIVA = 0,
		YENDO_A_TRANSFERIRSE,
		AGACHANDOSE_PARA_ENTRAR,
		LEVANTANDOSE_AL_FINAL,
		FRENANDO
	};

	// Llamado desde el Destructor. Aquí liberamos TODO lo que se haya creado.
	public override void End()
	{
		if (IsOk())
		{
			// LiberaVars is empty, so teardown here only hands off to the base End, and only when
			// IsOk reports a valid action.
			LiberaVars();
			base.End();
		}
	}

	// Inicializamos la Acción. Cuando esta función retorna, la acción YA FUNCIONA.
	public override int Init(CMsb pMsb)
	{
		int iRes = Base.RET_OK;

		// Clears the target and state before base.Init so an action reused from a previous run
		// starts inactive.
		BorraVars();

		base.Init(pMsb);

		if (!IsOk())
			return Base.RET_OK;

		return iRes;
	}

	// Iniciación una vez añadida al Bicho.
	public override int Attach(CBicho pBicho)
	{
		BorraVars();

		base.Attach(pBicho);

		return Base.RET_OK;
	}

	//---- Run -------------------------------------------------------------
	// 	Ejecucón de la Acción. 
	//--------------------------------------------------------------
	public override void Run()
	{
		base.Run();

		// The door info is re-read every tick, so a door that becomes sealed, locked or key-closed
		// mid-action ends the action through the else branch below.
		TInfoPuerta pInfoPuerta = (TInfoPuerta)m_pBichoTransfer.GetInfoEspecial();

		if (CompruebaPuertaUsablePorChusma(pInfoPuerta))
		{
			switch (m_uEstado)
			{
				case TEstado.YENDO_A_TRANSFERIRSE:
					Run_YendoATransferirme();
					break;
				case TEstado.FRENANDO:
					Run_Frenando();
					break;
				case TEstado.AGACHANDOSE_PARA_ENTRAR:
					Run_AgachandoseParaEntrar();
					break;
				case TEstado.LEVANTANDOSE_AL_FINAL:
					Run_LevantandoseAlFinal();
					break;
				default:
					break;
			}
		}
		else
		{
			// When the game is invulnerable, CompruebaPuertaUsablePorChusma accepts any door, so
			// this branch is never taken.
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	//----- RecibeOrdenUsuario ---------------------------------------------
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool bOrdenAceptada = true;

		switch (pOrdenUsuario.m_Verbo)
		{
			case TOrdenUsuario.Verbo.Val.V_USA_TRANSFER:
				GestionaOrdenUsaTransfer(pOrdenUsuario);
				break;
			case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
				// A stop order only matters while walking to the door; in the crouching or
				// standing-up states it is accepted but ignored.
				if (m_uEstado == TEstado.YENDO_A_TRANSFERIRSE)
				{
					// Only a character in the normal logical state is braked smoothly and then
					// waits in FRENANDO until the brake finishes; any other posture deactivates at
					// once.
					if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
					{
						m_uEstado = TEstado.FRENANDO;
						m_pAliadoScript.Frena();
					}
					else
					{
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					}
				}
				break;
			default:
				bOrdenAceptada = false;
				break;
		}

		// Known verbs return true even when they change nothing, and any other verb returns false.
		return bOrdenAceptada;
	}

	//----- IniciaActivacionPorOrdenUsuario -------------------------------
	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	//----- IniciaDesactivacion -------------------------------------------
	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		m_pAliadoScript.Para();
		// Turns off the own initiative that GestionaOrdenUsaTransfer turned on when movement
		// started.
		m_pBicho.ActivaIniciativaPropia(false);
		m_pBichoTransfer = null;
		// INACTIVA makes CompruebaEstasActiva return false, and Run then dispatches to no state
		// handler.
		m_uEstado = TEstado.INACTIVA;
	}

	//--- Funciones Virtuales ------------------------------------------
	//------------------------------------------------------------------
	// CompruebaEstasActiva
	public override bool CompruebaEstasActiva()
	{
		return m_uEstado != TEstado.INACTIVA;
	}


	// CompruebaPuedesSerDesactivada
	public override bool CompruebaPuedesSerDesactivada()
	{
		return true;
	}


	// GetId
	public override IdAS.Val GetId()
	{
		return IdAS.Val.ID_AS_USAR_TRANSFER;
	}


	// RellenaInfoAliado
	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		pInfoAliado.FlagsPuedeUsar.Set((uint)TInfoAliado.ACCIONES_PUEDE_USAR.PUEDE_USAR_TRANSFER);
	}

	// Serialise
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// Resetting before reading keeps stale values from outliving a failed or partial load.
			BorraVars();
		}

		base.Serialise(_pRW);


		if (IsOk())
		{
			// The state is stored as a byte, so the write and read sides must keep this same order
			// and width.
			m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
			m_pBichoTransfer = _pRW.savPtr(m_pBichoTransfer);
		}

		return Base.RET_OK;
	}

	//-------------------------------------------------------------
	// Run_YendoATransferirme
	//-------------------------------------------------------------
	void
	Run_YendoATransferirme()
	{
		CGestorMovimiento.TEstadoEjec uEstadoMovimiento = m_pAliadoScript.GetEstadoMovimiento();

		if (m_pBichoTransfer != null)
		{
			switch (uEstadoMovimiento)
			{
				// STE_CUMPLIDO means the approach or pass-through movement that
				// GestionaOrdenUsaTransfer started has finished.
				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
					// Hemos llegado a la puerta y nos toca usar la TRANSFER
					TInfoPuerta pInfoPuerta = (TInfoPuerta)m_pBichoTransfer.GetInfoEspecial();
					if (pInfoPuerta != null)
					{
						// Crouch-only doors were only approached, so the character still has to
						// crouch. The actual transfer happens later in Run_AgachandoseParaEntrar,
						// once the posture change completes.
						if (pInfoPuerta.SoloSePasaAgachado())
						{
							// Nos tenemos que agachar antes de usar el transfer
							m_pAliadoScript.Para();

							m_pAliadoScript.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO);
							m_uEstado = TEstado.AGACHANDOSE_PARA_ENTRAR;

							m_pBicho.PonFlagPreferentementeAgachado();
						}
						else
						{
							// Nos pasamos al whisky
							m_pAliadoScript.NotificaAcaboDePasarPorTransfer(m_pBichoTransfer);
							GestionaCambioDeEscenario(m_pBichoTransfer);

							IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
						}
					}
					break;
				// Any other movement status, such as still running, leaves the state unchanged so
				// the next Run polls again.
				case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					break;
			}
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	//-------------------------------------------------------------
	// Run_AgachandoseParaEntrar
	//-------------------------------------------------------------
	void
	Run_AgachandoseParaEntrar()
	{
		CGestorMovimiento.TEstadoEjec uEstadoMovimiento = m_pAliadoScript.GetEstadoMovimiento();

		switch (uEstadoMovimiento)
		{
			// Here STE_CUMPLIDO reports that the change to the crouched state has finished.
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				if (TransferBicho(m_pBichoTransfer))
				{
					GestionaCambioDeEscenario(m_pBichoTransfer);

					// Si estabamos agachados hay que volver a levantarse
					if (m_pBicho.EstaAgachado())
					{
						m_uEstado = TEstado.LEVANTANDOSE_AL_FINAL;
						m_pAliadoScript.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
						m_pBicho.QuitaFlagPreferentementeAgachado();
					}
					else
					{
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					}
				}
				else
				{
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
		}
	}

	//-------------------------------------------------------------
	// Run_LevantandoseAlFinal
	//-------------------------------------------------------------
	void
	Run_LevantandoseAlFinal()
	{
		CGestorMovimiento.TEstadoEjec uEstadoMovimiento = m_pAliadoScript.GetEstadoMovimiento();

		switch (uEstadoMovimiento)
		{
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
		}
	}

	//-------------------------------------------------------------
	// Run_Frenando
	//-------------------------------------------------------------
	void
	Run_Frenando()
	{
		CGestorMovimiento.TEstadoEjec uEstadoMovimiento = m_pAliadoScript.GetEstadoMovimiento();

		// A finished or a failed brake ends the action.
		if (uEstadoMovimiento == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO ||
			uEstadoMovimiento == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}


	//-------------------------------------------------------------
	// GestionaOrdenUsaTransfer
	//-------------------------------------------------------------
	void
	GestionaOrdenUsaTransfer(TOrdenUsuario pOrdenUsuario)
	{
		// Running or walking follows the order's mode and is passed to both movement calls below.
		bool bCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
		m_pBichoTransfer = pOrdenUsuario.u.pBicho;

		if (m_pBichoTransfer != null)
		{
			CGestorEstadosLogicos.TEstadoLogico uEstadoLogico =
				m_pAliadoScript.GetEstadoLogicoMasAdecuadoParaMoverse();

			TInfoPuerta pInfoPuerta = (TInfoPuerta)m_pBichoTransfer.GetInfoEspecial();

			if (CompruebaPuertaUsablePorChusma(pInfoPuerta))
			{
				// Both branches enter YENDO_A_TRANSFERIRSE. Run_YendoATransferirme checks the door
				// again on arrival to decide whether to crouch or to finish.
				if (pInfoPuerta.SoloSePasaAgachado())
				{
					// Hay que ACERCARSE para probar a usar la TRANSFERENCIA
					// Un VeteABicho + Aproxima
					if (m_pAliadoScript.VeteABicho(m_pBichoTransfer, bCorre, uEstadoLogico,
														TTipoUso.USO_APROXIMAR) == Base.RET_OK)
					{
						m_pBicho.ActivaIniciativaPropia(true);
						m_uEstado = TEstado.YENDO_A_TRANSFERIRSE;
					}
					else
					{
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					}
				}
				else
				{
					// Me pasado por la TRANSFERENCIA de pie, es transparente. Pasa y listo
					// Ya estoy alineado
					if (m_pAliadoScript.PasaPorTransfer(m_pBichoTransfer,
														bCorre, uEstadoLogico) == Base.RET_OK)
					{
						m_pBicho.ActivaIniciativaPropia(true);
						m_uEstado = TEstado.YENDO_A_TRANSFERIRSE;
					}
					else
					{
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					}
				}
			}
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	//-------------------------------------------------------------
	// TransferBicho
	//-------------------------------------------------------------
	bool
	TransferBicho(CBicho pBichoTransfer)
	{
		bool bOK = false;

		// Pasamos por la Transfer
		if (pBichoTransfer != null)
		{
			// The ally is notified of the pass even when LogicTransfer fails, and the caller then
			// deactivates on a false result.
			bOK = m_pBicho.LogicTransfer(pBichoTransfer);
			m_pAliadoScript.NotificaAcaboDePasarPorTransfer(pBichoTransfer);
		}

		return bOK;
	}

	//-------------------------------------------------------------
	// GestionaCambioDeEscenario
	//-------------------------------------------------------------
	void GestionaCambioDeEscenario(CBicho pBichoTransfer)
	{
		TInfoPuerta pInfoPuerta = (TInfoPuerta)m_pBichoTransfer.GetInfoEspecial();
		// Updates the camera for the character's move to the other side of the transfer.
		Misc.GestionaCamaraAlTransferir(m_pBicho, pBichoTransfer, false);
	}

	//-------------------------------------------------------------
	// BorraVars
	//-------------------------------------------------------------
	void BorraVars()
	{
		m_pBichoTransfer = null;
		m_uEstado = TEstado.INACTIVA;
	}

	//-------------------------------------------------------------
	// LiberaVars
	//-------------------------------------------------------------
	void LiberaVars()
	{

	}

	//-------------------------------------------------------------
	// CompruebaPuertaUsablePorChusma
	//-------------------------------------------------------------
	bool
	CompruebaPuertaUsablePorChusma(TInfoPuerta pInfoPuerta)
	{
		// A door is usable only when it is not sealed, not blocked, not locked with a key and not
		// restricted to small characters. Invulnerable mode overrides all four checks.
		return (!pInfoPuerta.EstaSellada() &&
				!pInfoPuerta.EstaBloqueado() &&
				!pInfoPuerta.EstaCerradaConLLave() &&
				!pInfoPuerta.SoloPasanCanijos()) ||
				Globals.g_pJuego.IsInvulnerable();

	}

	/// <summary>
	/// The door or transfer object being used. It is null while the action is inactive and is saved
	/// as a pointer by Serialise.
	/// </summary>
	CBicho m_pBichoTransfer = null;
	TEstado m_uEstado;
};
