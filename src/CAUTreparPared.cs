/*
 * Runs one character's wall-climbing action as a state machine that advances once per tick, with
 * the current state kept in m_uEstado. User orders arrive through RecibeOrdenUsuario and set the
 * starting state. They pick a route to a facade (walking, swimming, over a fence or from above), a
 * path along it, a window to squeeze through or peek from, or pad-driven movement. Each Run then
 * polls the movement manager, the motor, the animation manager or the facade path tool, and either
 * advances the state or ends the action. Init must come before Attach, because Init creates the
 * path tool that Attach binds to the character. Every exit goes through IniciaDesactivacion, which
 * releases any window still held and returns to E_INACTIVO.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CAUTreparPared : CAcUsuario
{
	/// <summary>
	/// Pad direction sectors in degrees over [0, 360), used by ordenTrepaSegunPad after it adds 360
	/// to negative angles. The right-hand sector wraps across 0 (315 to 45), so it is tested with
	/// OR instead of AND. Shared borders such as 45, 135, 225 and 315 go to whichever sector
	/// ordenTrepaSegunPad checks first.
	/// </summary>
	private const float MIN_ANGULO_SUBIR_PARED = 45.0f;
	private const float MAX_ANGULO_SUBIR_PARED = 135.0f;
	private const float MIN_ANGULO_DERECHA_PARED = 315.0f;
	private const float MAX_ANGULO_DERECHA_PARED = 45.0f;
	private const float MIN_ANGULO_BAJAR_PARED = 225.0f;
	private const float MAX_ANGULO_BAJAR_PARED = 315.0f;
	private const float MIN_ANGULO_IZQUIERDA_PARED = 135.0f;
	private const float MAX_ANGULO_IZQUIERDA_PARED = 225.0f;

	/// <summary>
	/// Animation sequence id that starts the peek; runAsomandosePorVentana also looks for a time
	/// mark in it.
	/// </summary>
	private const uint COMIENZO_ASOM = 692u;

	/// <summary>
	/// Stored as UInt32 in m_uEstado and cast back to eEstado in each switch, so the numeric values
	/// travel through Serialise; reordering members would change what a saved state means.
	/// </summary>
	private enum eEstado
	{
		E_INACTIVO,
		E_YENDO,
		E_YENDO_NADANDO,
		E_YENDO_A_PARED_POR_VALLA,
		E_LEVANTANDO,
		E_PEGANDOSE,
		E_SALTANDO_VALLA_HASTA_FACHADA,
		E_TREPANDO,
		E_FRENANDO,
		E_CAYENDO,
		E_QUIETO_EN_FACHADA,
		E_YENDO_A_COLARSE_POR_VENTANA,
		E_COLANDOSE_POR_VENTANA,
		E_YENDO_A_ASOMARSE_POR_VENTANA,
		E_ASOMANDOSE_POR_VENTANA,
		E_ASOMADO_A_VENTANA,
		E_SALIENDO_DE_FACHADA,
		E_SUBIENDO,
		E_BAJANDO,
		E_TREPANDO_SEGUN_PAD,
		E_YENDO_A_PARED_POR_ARRIBA,
		E_PEGANDOSE_A_PARED_POR_ARRIBA,
		E_ESPERANDO_CHAPUZON
	};


	/// <summary>
	/// Ticks to wait after landing in water before the camera is submerged. runCayendo sets it to
	/// 10, and runEsperandoChapuzon decrements it once per Run and acts when it reaches 0, which
	/// happens on the eleventh Run spent in E_ESPERANDO_CHAPUZON.
	/// </summary>
	private const int TIEMPO_CHAPUZON = 10;
	private UInt32 m_uEstado;
	private CFachada m_pPared;
	private CFachadaPathTool m_pPathToolFachada;
	private CBicho m_pVentana;
	/// <summary>
	/// Scenario index of the target window, stored when a squeeze or peek order starts (-1 after
	/// BorraVars). runColandosePorVentana compares the character's scenario against it to detect
	/// the moment the character crosses into another scenario.
	/// </summary>
	private int m_iEscenarioVentana;
	private CBicho m_pValla;
	/// <summary>
	/// Read from the CRAMPEA key in Init. When true, attaching to a facade ends the action instead
	/// of starting an automatic climb.
	/// </summary>
	private bool m_bPuedeCrampear;
	private bool m_bPuedeEscalar;
	/// <summary>
	/// True from the moment a peek starts blocking the window until that window is released.
	/// IniciaDesactivacion relies on it to release the dramatic window, the block and the dummy, so
	/// it must only be true while m_pVentana is set.
	/// </summary>
	private bool m_bConVentanaDramatica;
	/// <summary>
	/// Set by every pad order and cleared by the next Run; see runTrepandoSegunPad.
	/// </summary>
	private bool m_bTrepandoSegunPad;
	/// <summary>
	/// Handle returned by QuieroUtilizarLaVentanaDramatica and handed back to
	/// DejoDeUtilizarLaVentanaDramatica when the peek ends.
	/// </summary>
	private int m_iVentana;
	private int m_iTiempoChapuzon;


	public CAUTreparPared()
	{
		
	}

	public override void End()
	{
		// Only tears down when the object initialised correctly; LiberaVars destroys the path tool
		// created in Init.
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public override int Init(CMsb pMsb)
	{
		int iResFunc = Base.RET_OK;
		// Resets every field first, so a failed Init leaves the fields at their defaults and the
		// path tool reference null.
		BorraVars();

		if (iResFunc == Base.RET_OK)
		{
			iResFunc = base.Init(pMsb);
			// Both capability flags default to false and are read in the same block as base.Init,
			// so they are set even when base.Init fails.
			m_bPuedeCrampear = pMsb.FindKeyedBool("CRAMPEA", false);
			m_bPuedeEscalar = pMsb.FindKeyedBool("ESCALA", false);
		}

		if (iResFunc == Base.RET_OK)
		{
			// The path tool is created here and destroyed in LiberaVars. Each later step runs only
			// if every earlier one returned RET_OK, and the first failing code is what Init
			// returns.
			iResFunc = FachadaPathManager.FPM_CreateFachadaPathTool(ref m_pPathToolFachada);
		}

		if (iResFunc == Base.RET_OK)
		{
			iResFunc = m_pPathToolFachada.Init();
		}

		return iResFunc;
	}

	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		int iResFunc = Base.RET_OK;

		if (iResFunc == Base.RET_OK)
		{
			iResFunc = base.Attach(pBicho, pComporUsuario);
		}

		if (iResFunc == Base.RET_OK)
		{
			// Binds the path tool to the same character as the action. It needs the tool that Init
			// created, so Attach must not run before Init.
			iResFunc = m_pPathToolFachada.Attach(pBicho);
		}

		return iResFunc;
	}

	public override void Run()
	{
		base.Run();

		// ********************************************************
		// SI EL AGENTE LOGICO SE QUEDA SIN ESFUERZO, SALE DISPARAO
		// ********************************************************
		if ((m_pBicho.GetInfoAliado().nEsfuerzo == 0.0f) &&
			(m_uEstado != (UInt32)eEstado.E_CAYENDO))
		{
			// A character that is peeking holds the dramatic window, the window block and possibly
			// a dummy, so all of these are released before the character detaches.
			if (m_uEstado == (UInt32)eEstado.E_ASOMADO_A_VENTANA)
			{
				Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
				TInfoVentana pInfoVentana = ((TInfoVentana)m_pVentana.GetInfoEspecial());
				pInfoVentana.DejoDeBloquearte();
				m_pBicho.QuitaDeLaVentana();
				CDescEscenario sInferiorSubjMirar = Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(pInfoVentana.GetEscenarioDestino());
				if (sInferiorSubjMirar != null)
				{
					Misc.QuitaDummyDeVentana(m_pBicho);
				}
				m_bConVentanaDramatica = false;
			}
			if (m_pBicho.GetMotor().DespegateDeFachada() == Base.RET_OK)
			{
				m_uEstado = (UInt32)eEstado.E_CAYENDO;
			}
			else
			{
				// If the motor refuses to detach, the action ends instead of falling.
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
		
		// Advances the facade path tool before the states that poll its status read it.
		m_pPathToolFachada.Run();


		// States with no case here, such as E_INACTIVO and E_ASOMADO_A_VENTANA, do nothing each
		// tick and wait for an order or a message.
		switch ((eEstado) m_uEstado)
		{
			case eEstado.E_YENDO:
				runYendo();
				break;

			case eEstado.E_YENDO_NADANDO:
				runYendoNadando();
				break;

			case eEstado.E_YENDO_A_PARED_POR_VALLA:
				runYendoAParedPorValla();
				break;

			case eEstado.E_YENDO_A_PARED_POR_ARRIBA:
				runYendoAParedPorArriba();
				break;

			case eEstado.E_LEVANTANDO:
				runLevantando();
				break;

			case eEstado.E_PEGANDOSE:
				runPegandose();
				break;

			case eEstado.E_SALTANDO_VALLA_HASTA_FACHADA:
				runSaltandoVallaHastaFachada();
				break;

			case eEstado.E_PEGANDOSE_A_PARED_POR_ARRIBA:
				runPegandoseAParedPorArriba();
				break;

			case eEstado.E_FRENANDO:
				runFrenando();
				break;

			case eEstado.E_CAYENDO:
				runCayendo();
				break;

			case eEstado.E_TREPANDO:
				runTrepando();
				break;

			case eEstado.E_YENDO_A_COLARSE_POR_VENTANA:
				runYendoAColarsePorVentana();
				break;

			case eEstado.E_COLANDOSE_POR_VENTANA:
				runColandosePorVentana();
				break;

			case eEstado.E_YENDO_A_ASOMARSE_POR_VENTANA:
				runYendoAAsomarsePorVentana();
				break;

			case eEstado.E_ASOMANDOSE_POR_VENTANA:
				runAsomandosePorVentana();
				break;

			case eEstado.E_SALIENDO_DE_FACHADA:
				runSaliendoDeFachada();
				break;

			case eEstado.E_SUBIENDO:
				runSubiendo();
				break;

			case eEstado.E_BAJANDO:
				runBajando();
				break;

			case eEstado.E_ESPERANDO_CHAPUZON:
				runEsperandoChapuzon();
				break;

			case eEstado.E_TREPANDO_SEGUN_PAD:
			{
				runTrepandoSegunPad();
				break;
			}

			default:
				break;
		}

	}

	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool bHeRecibidoOU = true;


		// While the path tool is carrying the character to a window, any order except the two stop
		// orders cancels the path and ends the action first. The switch below still handles that
		// same order, so a new order such as V_MUEVETE_POR_PARED starts again from E_INACTIVO.
		if (m_uEstado == (UInt32) eEstado.E_YENDO_A_COLARSE_POR_VENTANA || m_uEstado == (UInt32) eEstado.E_YENDO_A_ASOMARSE_POR_VENTANA)
		{
			if ((pOrdenUsuario != null) &&
				(pOrdenUsuario.m_Verbo != TOrdenUsuario.Verbo.Val.V_DEJA_DE_TREPAR) &&
				(pOrdenUsuario.m_Verbo != TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_PARED))
			{
				m_pPathToolFachada.Para();
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}


		// A null order reaches no case and the method returns true; unknown verbs return false.
		if (pOrdenUsuario != null)
		{
			switch (pOrdenUsuario.m_Verbo)
			{
				case TOrdenUsuario.Verbo.Val.V_TREPA_PARED_CON_CABLE:
					ordenIrALaParedConCable(pOrdenUsuario);
					break;

				case TOrdenUsuario.Verbo.Val.V_TREPA_PARED_CON_VALLA:
					ordenIrALaParedConValla(pOrdenUsuario);
					break;

				case TOrdenUsuario.Verbo.Val.V_TREPA_PARED:
					ordenIrALaPared(pOrdenUsuario);
					break;

				case TOrdenUsuario.Verbo.Val.V_TREPA_PARED_DESDE_AGUA:
					ordenIrALaParedDesdeAgua(pOrdenUsuario);
					break;

				case TOrdenUsuario.Verbo.Val.V_MUEVETE_POR_PARED:
					ordenMuevetePorPared(pOrdenUsuario);
					break;

				case TOrdenUsuario.Verbo.Val.V_DEJA_DE_TREPAR:
					ordenDejaDeTrepar();
					break;

				case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_EN_PARED:
					ordenColarsePorTransfer(pOrdenUsuario);
					break;
				case TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER_EN_PARED:
					ordenAsomarsePorTransfer(pOrdenUsuario);
					break;

				case TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_PARED:
					ordenDejarDeAsomarsePorTransfer(pOrdenUsuario);
					break;

				case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO_EN_PARED:
					ordenColarsePorTransferEnPared(pOrdenUsuario);
					break;

				case TOrdenUsuario.Verbo.Val.V_SAL_DE_FACHADA:
				{
					ordenSalDeFachada(pOrdenUsuario);
					break;
				}

				case TOrdenUsuario.Verbo.Val.V_SUBE_POR_PARED:
				{
					ordenSubePorPared(pOrdenUsuario);
					break;
				}

				case TOrdenUsuario.Verbo.Val.V_BAJA_POR_PARED:
				{
					ordenBajaPorPared(pOrdenUsuario);
					break;
				}

				case TOrdenUsuario.Verbo.Val.V_TREPA_SEGUN_PAD:
				{
					ordenTrepaSegunPad(pOrdenUsuario);
					break;
				}

				default:
					bHeRecibidoOU = false;
					break;
			}
		}


		return bHeRecibidoOU;
	}

	public override bool RecibeMensaje(int iMensaje, System.Object objParam)
	{
		bool bHeRecibidoMsg = true;

		switch ((TMensaje)iMensaje)
		{
			// Repeats the zero-effort handling from Run, for when exhaustion arrives as a message
			// rather than being polled.
			case TMensaje.MSG_ESFUERZO_AGOTADO:
				if (m_uEstado != (UInt32) eEstado.E_CAYENDO)
				{
					if (m_uEstado == (UInt32) eEstado.E_ASOMADO_A_VENTANA)
					{
						Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
						TInfoVentana pInfoVentana = ((TInfoVentana)m_pVentana.GetInfoEspecial());
						pInfoVentana.DejoDeBloquearte();
						m_pBicho.QuitaDeLaVentana();
						CDescEscenario sInferiorSubjMirar = Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(pInfoVentana.GetEscenarioDestino());
						if(sInferiorSubjMirar != null)
						{
							Misc.QuitaDummyDeVentana(m_pBicho);
						}
						m_bConVentanaDramatica = false;
					}
					if (m_pBicho.GetMotor().DespegateDeFachada() == Base.RET_OK)
					{
						m_uEstado = (UInt32) eEstado.E_CAYENDO;
					}
					else
					{
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					}
				}

				break;

			default:
				bHeRecibidoMsg = false;
				break;
		}

		// The base handler is consulted only for messages this class did not handle.
		return bHeRecibidoMsg || base.RecibeMensaje(iMensaje, objParam);
	}

	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	public override void IniciaActivacionPorMensaje(int iMensaje, object uParam)
	{
		RecibeMensaje(iMensaje, uParam);
	}

	public override void IniciaDesactivacion(TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		// The window is released only when a peek flag is set. Removing the character from the
		// window, stopping its behaviour and resetting the state happen on every deactivation.
		// m_pVentana and m_pPared keep their values.
		if (m_bConVentanaDramatica)
		{
			Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
			TInfoVentana pInfoV = ((TInfoVentana)m_pVentana.GetInfoEspecial());
			pInfoV.DejoDeBloquearte();
			CDescEscenario sInferiorSubjMirar = Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(pInfoV.GetEscenarioDestino());
			if (sInferiorSubjMirar != null)
			{
				Misc.QuitaDummyDeVentana(m_pBicho);
			}
		}
		m_pBicho.QuitaDeLaVentana();
		m_pComporUsuario.Para();
		m_bConVentanaDramatica = false;
		m_uEstado = (UInt32) eEstado.E_INACTIVO;
		m_pValla = null;
		m_bTrepandoSegunPad = false;


	}

	public override bool CompruebaEstasActiva()
	{
		return m_uEstado != (UInt32) eEstado.E_INACTIVO;
	}

	public override bool CompruebaPuedesSerDesactivada()
	{
		// A character that is following a facade path, is on a facade or is falling cannot be
		// deactivated from outside; states in estoyTrepando and E_CAYENDO block it.
		return !estoyTrepando() && !estoyCayendo();
	}

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		base.RellenaInfoAliado(pInfoAliado);

		pInfoAliado.FlagsPuedeUsar.Set(TFlags.F_PE_SE_PUEDE_VER_EN_LAS_PER);
		if ((m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA) || (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_CAMBIANDO_DE_FACHADA))
		{
			CFachada pFachada = m_pBicho.GetFachadaEnLaQueEsta();
			// The cast is unchecked, so a null facade turns -1 into UInt32.MaxValue, the same
			// value used below for a character that is not on a facade.
			pInfoAliado.uIdGrupoFachada = (UInt32) (pFachada != null ? (int) pFachada.GetIdGrupo() : -1);
		}
		else
		{
			pInfoAliado.uIdGrupoFachada = UInt32.MaxValue;
		}
		// While peeking, the window being peeked through is published instead of the
		// F_PE_COTILLEEN flag.
		if (m_uEstado != (UInt32) eEstado.E_ASOMADO_A_VENTANA)
		{
			pInfoAliado.FlagsPuedeUsar.Set(TFlags.F_PE_COTILLEEN);
		}
		else
		{
			pInfoAliado.pTransferPorElQueCotilleo = m_pVentana;
		}


		if (m_bPuedeCrampear)
		{
			pInfoAliado.FlagsPuedo.Set(TInfoAliado.FL_PUEDO_CRAMPEAR_FACHADAS);
		}
		if (m_bPuedeEscalar)
		{
			pInfoAliado.FlagsPuedo.Set(TInfoAliado.FL_PUEDO_ESCALAR_FACHADAS);
		}
	}



	public int miSav(ISavRW _pRW)
	{
		int iResFunc = Base.RET_OK;

		// ************************
		// FACHADASPATHCOMP
		// ************************

		_pRW.savSerialiseInstance<CFachadaPathTool>(ref m_pPathToolFachada);


		return iResFunc;
	}

	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_TREPAR_PARED;
	}

	public override int Serialise(ISavRW _pRW)
	{
		int iResFunc = Base.RET_OK;

		if (_pRW.IsReading())
		{
			// On load every field is reset first, so values left over from before the load cannot
			// survive.
			BorraVars();
		}

		base.Serialise(_pRW);
		if (IsOk())
		{
			// Reading and writing share this exact field order; adding or moving a field changes
			// the save layout in both directions.
			m_uEstado = _pRW.savType(m_uEstado);
			m_pPared = _pRW.savPtr(m_pPared);
			m_pVentana = _pRW.savPtr(m_pVentana);
			m_iEscenarioVentana = _pRW.savType(m_iEscenarioVentana);
			m_pValla = _pRW.savPtr(m_pValla);

			m_bPuedeCrampear = _pRW.savType(m_bPuedeCrampear);
			m_bPuedeEscalar = _pRW.savType(m_bPuedeEscalar);
			m_bConVentanaDramatica = _pRW.savType(m_bConVentanaDramatica);
			m_bTrepandoSegunPad = _pRW.savType(m_bTrepandoSegunPad);
			m_iVentana = _pRW.savType(m_iVentana);
			m_iTiempoChapuzon = _pRW.savType(m_iTiempoChapuzon);

			miSav(_pRW);
		}

		return iResFunc;
	}

	// ********************************+
	// Los Run
	// ********************************+

	private void runYendo()
	{
		// Any movement status other than failed or completed (for example still executing) leaves
		// the state as it is until a later tick.
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				m_pComporUsuario.ActivaIniciativaPropia(false);
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;

			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				// Reaching the foot of the wall returns the character to the normal logical state
				// before E_LEVANTANDO attaches it to the facade.
				m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
				m_uEstado = (UInt32) eEstado.E_LEVANTANDO;
				break;
		}

	}

	private void runYendoNadando()
	{
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				m_pComporUsuario.ActivaIniciativaPropia(false);
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;

			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				// When puedoTrepar is false the state stays E_YENDO_NADANDO, and the same
				// completed status is checked again on the next tick.
				if (puedoTrepar())
				{
					m_pBicho.GetMotor().PegateAFachadaDesdeAgua(m_pPared);
					m_uEstado = (UInt32) eEstado.E_PEGANDOSE;
				}

				break;
		}
	}

	private void runYendoAParedPorValla()
	{
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				m_pComporUsuario.ActivaIniciativaPropia(false);
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;

			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				// The fence jump starts from the top approach point chosen by
				// ordenIrALaParedConValla, so it uses the fence stored by that order.
				m_pBicho.GetMotor().SaltaVallaHastaFachada(m_pValla);
				m_uEstado = (UInt32) eEstado.E_SALTANDO_VALLA_HASTA_FACHADA;
				break;
		}
	}

	private void runLevantando()
	{
		// Reads the same movement status that runYendo just saw as completed, then attaches only
		// while puedoTrepar holds, meaning a wall is set and no facade path state is active.
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				m_pComporUsuario.ActivaIniciativaPropia(false);
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;

			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				if (puedoTrepar())
				{
					m_pBicho.GetMotor().PegateAFachada(m_pPared);
					m_uEstado = (UInt32) eEstado.E_PEGANDOSE;
				}
				else
				{
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}

				break;
		}
	}

	private void runPegandose()
	{
		switch (m_pBicho.GetMotor().GetEstado())
		{
			case CMotor.TEstado.ST_FALLADO:
				m_pComporUsuario.ActivaIniciativaPropia(false);
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;

			case CMotor.TEstado.ST_CUMPLIDO:
				// A character that cannot crampear climbs automatically once attached. One that
				// can crampear ends the action here while still on the facade.
				if (!m_bPuedeCrampear)
				{
					m_pBicho.GetMotor().EscalaHaciaArriba();
					m_uEstado = (UInt32) eEstado.E_SUBIENDO;
				}
				else
				{
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}

				break;

			case CMotor.TEstado.ST_EJECUTANDO:
				break;
		}
	}

	private void runSaltandoVallaHastaFachada()
	{
		switch (m_pBicho.GetMotor().GetEstado())
		{
			case CMotor.TEstado.ST_FALLADO:
				break;

			case CMotor.TEstado.ST_CUMPLIDO:
				if (!m_bPuedeCrampear)
				{
					m_pBicho.GetMotor().EscalaHaciaAbajo();
					m_uEstado = (UInt32) eEstado.E_SUBIENDO;
				}
				else
				{
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}

				break;

			case CMotor.TEstado.ST_EJECUTANDO:
				break;
		}
	}

	private void runFrenando()
	{
		// Waits until the brake requested by Frena is no longer executing. A character already on
		// a facade is detached and falls; otherwise the action just ends.
		if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA)
			{
				if (m_pBicho.GetMotor().DespegateDeFachada() == Base.RET_OK)
				{
					m_uEstado = (UInt32) eEstado.E_CAYENDO;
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
		}
	}

	private void runTrepando()
	{
		// A completed path and a failed path both end the action, because any status other than
		// executing counts.
		if (m_pPathToolFachada.GetEstado() != TEstadoFachadaPathFollower.FPF_EJECUTANDO)
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void runCayendo()
	{
		if (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
		{
			// Landing in water starts the splash countdown instead of ending at once.
			if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
			{
				m_iTiempoChapuzon = TIEMPO_CHAPUZON;
				m_uEstado = (uint) eEstado.E_ESPERANDO_CHAPUZON;
			}
			else
			{
				m_pComporUsuario.ActivaIniciativaPropia(false);
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
	}

	private void runYendoAColarsePorVentana()
	{
		TEstadoFachadaPathFollower estado = m_pPathToolFachada.GetEstado();
		switch (estado)
		{
			case TEstadoFachadaPathFollower.FPF_FALLADO:
				m_pPathToolFachada.Para();
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;

			case TEstadoFachadaPathFollower.FPF_CUMPLIDO:
				// Permission is checked again on arrival, because it was last checked when the
				// order was given.
				if (puedoColarmePorVentana(m_pVentana))
				{
                    m_pBicho.GetMotor().CuelatePorVentanaDesdeFachada(m_pVentana);
                    m_uEstado = (UInt32) eEstado.E_COLANDOSE_POR_VENTANA;
                    TInfoVentana pInfoVentanaOrigen = m_pVentana != null ? (TInfoVentana)m_pVentana.GetInfoEspecial() : null;
                    // When the window has a sibling, the character is flagged as moving to the
                    // sibling's scenario. runColandosePorVentana clears the flag once the scenario
                    // actually changes.
                    if (pInfoVentanaOrigen != null && pInfoVentanaOrigen.GetHermano() != null)
                    {
                        int iHermanoScenarioIndex = pInfoVentanaOrigen.GetHermano().m_nEscenario;
                        m_pBicho.SetEstoyCambiandoDeEscenario(true, iHermanoScenarioIndex);                        
                    }
                }
				else
				{
					m_pPathToolFachada.Para();
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}

                break;
		}
	}

	private void runColandosePorVentana()
	{
		// Runs once per scenario change: m_iEscenarioVentana is updated to the new scenario, so
		// the camera hand-off and the clearing of the changing flag do not repeat on later ticks.
		int iScenarioTry = m_pBicho.m_nEscenario;
        if (m_iEscenarioVentana != iScenarioTry)
        {   
            m_iEscenarioVentana = iScenarioTry;
            Misc.GestionaCamaraAlTransferir(m_pBicho, m_pVentana, false);
            m_pBicho.SetEstoyCambiandoDeEscenario(false, 0);

        }
        CMotor.TEstado estado = m_pBicho.GetMotor().GetEstado();
		switch (estado)
		{
			// Success and failure both end the action, since the motor has finished either way.
			case CMotor.TEstado.ST_CUMPLIDO:
			case CMotor.TEstado.ST_FALLADO:
				m_pComporUsuario.ActivaIniciativaPropia(false);
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
		}
	}

	private void runYendoAAsomarsePorVentana()
	{
		TEstadoFachadaPathFollower eEstadoAN = m_pPathToolFachada.GetEstado();
		switch (eEstadoAN)
		{
			case TEstadoFachadaPathFollower.FPF_FALLADO:
				m_pPathToolFachada.Para();
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;

			case TEstadoFachadaPathFollower.FPF_CUMPLIDO:
				if (puedoMirarPorVentana(m_pVentana))
				{
					// Starts the peek animation. The window is then marked as looked through and
					// blocked, the character stops being pushable, and m_bConVentanaDramatica is
					// set so that any later exit path releases all of this.
					m_pComporUsuario.PonSecuencia(COMIENZO_ASOM);
					m_uEstado = (UInt32) eEstado.E_ASOMANDOSE_POR_VENTANA;
					m_pBicho.SetMirandoPorVentana(m_pVentana, false);
					TInfoVentana pInfoV = (TInfoVentana)m_pVentana.GetInfoEspecial();
					pInfoV.TeEstoyBloqueando();
					CDescEscenario sInferiorSubjMirar = Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(pInfoV.GetEscenarioDestino());
					if (sInferiorSubjMirar != null)
					{
						Misc.PonDummyEnVentana(m_pBicho, m_pVentana);
					}
                    m_pBicho.SetApartable(false);
                    m_bConVentanaDramatica = true;
                }
				else
				{
					m_pPathToolFachada.Para();
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}

				break;
		}
	}

	private void runAsomandosePorVentana()
	{
		switch (m_pComporUsuario.GetEstadoAnim())
		{
			case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
				// The dramatic window is requested exactly once. A sequence without a time mark
				// requests it here when the animation finishes; a sequence with a mark requests it
				// in the executing case when the mark is reached. Either way the state moves to
				// E_ASOMADO_A_VENTANA, which waits for an order.
				if (!m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(COMIENZO_ASOM))
				{
					m_iVentana = Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica(m_pBicho,
                                                        CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_COTILLEO,
	                                                    m_pVentana);                    
                }
                m_uEstado = (UInt32) eEstado.E_ASOMADO_A_VENTANA;
				break;

			case CGestorAnimPeaton.TEstadoEjecucion.STE_SEC_QUITADA:
			// The animation was removed or never ran, so the peek is abandoned and the path
			// stopped.
			case CGestorAnimPeaton.TEstadoEjecucion.STE_SIN_HACER_NADA:
				m_pPathToolFachada.Para();
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;

			case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
				if (m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(COMIENZO_ASOM) &&
					m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(COMIENZO_ASOM, null))
				{
					m_iVentana = Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica(m_pBicho,
                                                        CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_COTILLEO,
	                                                    m_pVentana);                    
					m_uEstado = (UInt32) eEstado.E_ASOMADO_A_VENTANA;
				}
				break;
		}
	}

	private void runSaliendoDeFachada()
	{
		if (m_pPathToolFachada.GetEstado() != TEstadoFachadaPathFollower.FPF_EJECUTANDO)
		{
			m_pComporUsuario.ActivaIniciativaPropia(false);
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void runSubiendo()
	{
		if (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void runBajando()
	{
		if (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void runTrepandoSegunPad()
	{
		// Each pad order sets the flag and each Run clears it. A Run that finds it already cleared
		// means no pad order came since the previous Run, so the action ends; pad climbing
		// continues only while orders keep arriving between ticks.
		if (m_bTrepandoSegunPad)
		{
			m_bTrepandoSegunPad = false;
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void runYendoAParedPorArriba()
	{
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				m_pComporUsuario.ActivaIniciativaPropia(false);
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;

			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				// Completes the approach that ordenIrALaPared chose as the shorter route from the
				// top point.
				m_pBicho.GetMotor().PegateAFachadaPorArriba(m_pPared);
				m_uEstado = (UInt32) eEstado.E_PEGANDOSE_A_PARED_POR_ARRIBA;
				break;
		}
	}

	private void runPegandoseAParedPorArriba()
	{
		switch (m_pBicho.GetMotor().GetEstado())
		{
			case CMotor.TEstado.ST_FALLADO:
				break;

			case CMotor.TEstado.ST_CUMPLIDO:
				// Same rule as runPegandose: automatic movement only for characters that cannot
				// crampear.
				if (!m_bPuedeCrampear)
				{
					m_pBicho.GetMotor().EscalaHaciaAbajo();
					m_uEstado = (UInt32) eEstado.E_SUBIENDO;
				}
				else
				{
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}

				break;

			case CMotor.TEstado.ST_EJECUTANDO:
				break;
		}
	}

	private void runEsperandoChapuzon()
	{
		// Counts down from TIEMPO_CHAPUZON; with 10 the camera submerges on the eleventh Run after
		// landing.
		if (m_iTiempoChapuzon <= 0)
		{
			// *********************************
			// EL PERSONAJE SE SUMERGE DESDE CAMARA
			// *********************************

			SumergeCamara();

			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
		else
		{
			--m_iTiempoChapuzon;
		}
	}

	// ********************************************
	// Aqui comienzan las ordenes
	// ********************************************

	private void ordenIrALaPared(TOrdenUsuario pOU)
	{
		// A missing facade ends the action before anything else is read from the order.
		if (pOU.u.InfoAccesoAFachada.pFachada != null)
		{
			m_pPared = pOU.u.InfoAccesoAFachada.pFachada;
			TDescriptorPosicion pDescArriba = new TDescriptorPosicion();
			TDescriptorPosicion pDescAbajo = new TDescriptorPosicion();

			pDescArriba.Posicion = pOU.u.InfoAccesoAFachada.PosArriba.Posicion;
			pDescArriba.pSector = pOU.u.InfoAccesoAFachada.PosArriba.pSector;
			
			pDescAbajo.Posicion = pOU.u.InfoAccesoAFachada.PosAbajo.Posicion;
			pDescAbajo.pSector = pOU.u.InfoAccesoAFachada.PosAbajo.pSector;

			// Index 0 is the top approach and index 1 the bottom. EligeCaminoMasCorto reports its
			// choice through uIndiceEscogido, and the branch below maps 0 to
			// E_YENDO_A_PARED_POR_ARRIBA and 1 to E_YENDO.
			TDescriptorPosicion[] pCaminos = new TDescriptorPosicion[2];
			pCaminos[0] = pDescArriba;
			pCaminos[1] = pDescAbajo;
			Int32 iNumCaminos = 2;

			UInt32 uIndiceEscogido = 0;
			CGestorEstadosLogicos.TEstadoLogico eEstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			bool bCorriendo = pOU.m_Modo == TOrdenUsuario.Modo.Val.CORRE;


			// A null sector marks an approach point as unavailable. With only one point usable, it
			// is walked to directly; with both usable, the shorter route decides.
			if (pDescArriba.pSector == null)
			{
				if (m_pComporUsuario.VeteAPunto(pDescAbajo.Posicion, pDescAbajo.pSector, bCorriendo, eEstadoLogico) == Base.RET_OK)
				{
					m_uEstado = (uint) eEstado.E_YENDO;
					m_pComporUsuario.ActivaIniciativaPropia(true);
				}
				else
				{
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}
			}
			else
				if (pDescAbajo.pSector == null)
				{

					if (m_pComporUsuario.VeteAPunto(pDescArriba.Posicion, pDescArriba.pSector, bCorriendo, eEstadoLogico) == Base.RET_OK)
					{
						m_uEstado = (uint) eEstado.E_YENDO_A_PARED_POR_ARRIBA;
						m_pComporUsuario.ActivaIniciativaPropia(true);
					}
					else
					{
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					}
				}
				else
				{
					// If no shorter route is found, neither the state nor the character's
					// initiative changes.
					if (m_pComporUsuario.EligeCaminoMasCorto(pCaminos, iNumCaminos, bCorriendo, ref uIndiceEscogido, eEstadoLogico) == Base.RET_OK)
					{
						if (uIndiceEscogido == 0)
						{
							m_uEstado = (uint) eEstado.E_YENDO_A_PARED_POR_ARRIBA;
						}
						else
						{
							m_uEstado = (uint) eEstado.E_YENDO;
						}

						m_pComporUsuario.ActivaIniciativaPropia(true);
					}
				}

		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void ordenIrALaParedDesdeAgua(TOrdenUsuario pOU)
	{
		TDescriptorPosicion pDescAbajo = new TDescriptorPosicion();
		if (pOU.u.InfoAccesoAFachada.pFachada != null)
		{
			m_pPared = pOU.u.InfoAccesoAFachada.pFachada;
			pDescAbajo.Posicion = pOU.u.InfoAccesoAFachada.PosAbajo.Posicion;
			pDescAbajo.pSector = pOU.u.InfoAccesoAFachada.PosAbajo.pSector;

			// Only the bottom point is used from water; without a sector for it the action ends.
			if (pDescAbajo.pSector != null)
			{
				CGestorEstadosLogicos.TEstadoLogico eEstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
				bool bCorriendo = pOU.m_Modo == TOrdenUsuario.Modo.Val.CORRE;


				if (m_pComporUsuario.VeteAPunto(pDescAbajo.Posicion, pDescAbajo.pSector, bCorriendo, eEstadoLogico) == Base.RET_OK)
				{
					m_uEstado = (uint) eEstado.E_YENDO_NADANDO;
					m_pComporUsuario.ActivaIniciativaPropia(true);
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
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}


	private void ordenIrALaParedConCable(TOrdenUsuario pOU)
	{
	}

	private void ordenIrALaParedConValla(TOrdenUsuario pOU)
	{
		// With no facade the order is ignored and the action is not deactivated.
		if (pOU.u.InfoAccesoAFachadaDesdeValla.pFachada != null)
		{
			m_pPared = pOU.u.InfoAccesoAFachadaDesdeValla.pFachada;
			m_pValla = pOU.u.InfoAccesoAFachadaDesdeValla.pValla;

			TDescriptorPosicion pDescArriba = new TDescriptorPosicion();
			TDescriptorPosicion pDescAbajo = new TDescriptorPosicion();

			pDescArriba.Posicion = pOU.u.InfoAccesoAFachadaDesdeValla.PosArriba.Posicion;
			pDescArriba.pSector = pOU.u.InfoAccesoAFachadaDesdeValla.PosArriba.pSector;
			pDescAbajo.Posicion = pOU.u.InfoAccesoAFachadaDesdeValla.PosAbajo.Posicion;
			pDescAbajo.pSector = pOU.u.InfoAccesoAFachadaDesdeValla.PosAbajo.pSector;

			TDescriptorPosicion[] pCaminos = new TDescriptorPosicion[2];
			pCaminos[0] = pDescArriba;
			pCaminos[1] = pDescAbajo;
			Int32 iNumCaminos = 2;

			UInt32 uIndiceEscogido = 0;
			CGestorEstadosLogicos.TEstadoLogico eEstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			bool bCorriendo = pOU.m_Modo == TOrdenUsuario.Modo.Val.CORRE;

			// Same choice as ordenIrALaPared, except that the top approach goes to
			// E_YENDO_A_PARED_POR_VALLA, whose arrival triggers the fence jump, and each outcome
			// plays an affirmative or a negative sound.
			if (pDescArriba.pSector == null)
			{
				if (m_pComporUsuario.VeteAPunto(pDescAbajo.Posicion, pDescAbajo.pSector, bCorriendo, eEstadoLogico) == Base.RET_OK)
				{
					PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
					m_uEstado = (uint) eEstado.E_YENDO;
					m_pComporUsuario.ActivaIniciativaPropia(true);
				}
				else
				{
					PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}
			}
			else
				if (pDescAbajo.pSector == null)
				{
					if (m_pComporUsuario.VeteAPunto(pDescArriba.Posicion, pDescArriba.pSector, bCorriendo, eEstadoLogico) == Base.RET_OK)
					{
						PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
						m_uEstado = (uint) eEstado.E_YENDO_A_PARED_POR_VALLA;
						m_pComporUsuario.ActivaIniciativaPropia(true);

					}
					else
					{
						PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					}
				}
				else
				{
					if (m_pComporUsuario.EligeCaminoMasCorto(pCaminos, iNumCaminos, bCorriendo, ref uIndiceEscogido, eEstadoLogico) == Base.RET_OK)
					{
						m_pComporUsuario.ActivaIniciativaPropia(true);

						if (uIndiceEscogido == 0)
						{
							PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
							m_uEstado = (uint) eEstado.E_YENDO_A_PARED_POR_VALLA;
							m_pComporUsuario.ActivaIniciativaPropia(true);
						}
						else
						{
							PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
							m_uEstado = (uint) eEstado.E_YENDO;
							m_pComporUsuario.ActivaIniciativaPropia(true);
						}
					}
				}
		}
	}

	private void ordenMuevetePorPared(TOrdenUsuario pOU)
	{
		m_pPared = m_pBicho.GetFachadaEnLaQueEsta();
		m_pPared = pOU.u.InfoMoversePorFachada.pFachada;

		// Speed comes from the character's table entry. On failure only the negative sound plays
		// and the current state is kept.
		if (m_pPathToolFachada.Mueve(pOU.u.InfoMoversePorFachada.Pos.Posicion, m_pPared, TablaInfo.FindVelocidadTreparPorBicho(m_pBicho), 1) == Base.RET_OK)
		{
			PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
			m_pComporUsuario.ActivaIniciativaPropia(true);
			m_uEstado = (uint) eEstado.E_TREPANDO;
		}
		else
		{
			PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
		}
	}

	private void ordenDejaDeTrepar()
	{
		// How a stop is applied depends on what is moving: walking approaches brake through
		// E_FRENANDO, motor climbs stop the motor, path states stop the path tool, and an idle
		// character detaches and falls. Any state not listed ignores the order.
		switch ((eEstado) m_uEstado)
		{
			case eEstado.E_YENDO:
			case eEstado.E_LEVANTANDO:
				m_pComporUsuario.Frena();
				m_uEstado = (uint) eEstado.E_FRENANDO;
				break;

			case eEstado.E_SUBIENDO:
			case eEstado.E_BAJANDO:
				PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
				m_pBicho.GetMotor().Para();
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;

			case eEstado.E_TREPANDO:
			case eEstado.E_YENDO_A_COLARSE_POR_VENTANA:
			case eEstado.E_YENDO_A_ASOMARSE_POR_VENTANA:
			case eEstado.E_SALIENDO_DE_FACHADA:
			{
				PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
				m_pPathToolFachada.Para();
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
			}

			case eEstado.E_INACTIVO:
			case eEstado.E_QUIETO_EN_FACHADA:
				// When detaching fails, nothing changes and no sound plays.
				if (m_pBicho.GetMotor().DespegateDeFachada() == Base.RET_OK)
				{
					PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
					m_uEstado = (uint) eEstado.E_CAYENDO;
				}

				break;
		}
	}

	private void ordenColarsePorTransfer(TOrdenUsuario pOrdenUsuario)
	{
		m_pPared = m_pBicho.GetFachadaEnLaQueEsta();
		// Accepted only while idle, still on the facade or following a path; other states ignore
		// the order.
		switch ((eEstado) m_uEstado)
		{
			case eEstado.E_INACTIVO:
			case eEstado.E_QUIETO_EN_FACHADA:
			case eEstado.E_TREPANDO:
			case eEstado.E_SALIENDO_DE_FACHADA:
			{
				if (pOrdenUsuario.u.pBicho != null)
				{
					m_pVentana = pOrdenUsuario.u.pBicho;
					TInfoVentana pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
					// If the squeeze is not allowed, the order is dropped silently, although
					// m_pVentana already points at the new window.
					if (puedoColarmePorVentana(m_pVentana))
					{
						// Stores the window's scenario so that runColandosePorVentana can detect
						// the crossing. The path then goes to the window's entrance on the facade
						// linked to that window, not necessarily the current one.
						m_iEscenarioVentana = m_pVentana.m_nEscenario;
						if (m_pPathToolFachada.Mueve(pInfoVentana.GetEntradaDesdeFachada(), pInfoVentana.GetFachadaAsociada(),
								TablaInfo.FindVelocidadTreparPorBicho(m_pBicho), 0) == Base.RET_OK)
						{
							PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
							m_uEstado = (uint) eEstado.E_YENDO_A_COLARSE_POR_VENTANA;
							m_pComporUsuario.ActivaIniciativaPropia(true);
						}
						else
						{
							PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
							IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
						}
					}
				}

				break;
			}
		}
	}

	private void ordenAsomarsePorTransfer(TOrdenUsuario pOrdenUsuario)
	{
		m_pPared = m_pBicho.GetFachadaEnLaQueEsta();
		switch ((eEstado) m_uEstado)
		{
			case eEstado.E_INACTIVO:
			case eEstado.E_QUIETO_EN_FACHADA:
			case eEstado.E_TREPANDO:
			case eEstado.E_SALIENDO_DE_FACHADA:
			{
				if (pOrdenUsuario.u.pBicho != null)
				{
					m_pVentana = pOrdenUsuario.u.pBicho;
					TInfoVentana pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
					// Mirrors ordenColarsePorTransfer, but arrival leads to the peek in
					// runYendoAAsomarsePorVentana.
					if (puedoMirarPorVentana(m_pVentana))
					{
						m_iEscenarioVentana = m_pVentana.m_nEscenario;
						if (m_pPathToolFachada.Mueve(pInfoVentana.GetEntradaDesdeFachada(), pInfoVentana.GetFachadaAsociada(),
                                TablaInfo.FindVelocidadTreparPorBicho(m_pBicho), 0) == Base.RET_OK)
                        {
							PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
							m_uEstado = (uint) eEstado.E_YENDO_A_ASOMARSE_POR_VENTANA;
							m_pComporUsuario.ActivaIniciativaPropia(true);
						}
						else
						{
							PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
							IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
						}
					}
				}

				break;
			}
		}
	}

	private void ordenDejarDeAsomarsePorTransfer(TOrdenUsuario pOrdenUsuario)
	{
		switch ((eEstado) m_uEstado)
		{
			case eEstado.E_YENDO:
			case eEstado.E_LEVANTANDO:
				m_pComporUsuario.Frena();
				m_uEstado = (uint) eEstado.E_FRENANDO;
				break;

			// Releases everything the peek acquired, in the reverse of how
			// runYendoAAsomarsePorVentana took it. The block is lifted only if still held, and
			// m_pVentana is cleared, so IniciaDesactivacion finds nothing more to release.
			case eEstado.E_ASOMADO_A_VENTANA:
				Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
				if(m_pVentana != null)
				{
					TInfoVentana pInfoV = (TInfoVentana)m_pVentana.GetInfoEspecial();
					if (pInfoV.EstaBloqueado())
					{
						pInfoV.DejoDeBloquearte();
					}

					m_pVentana = null;
					CDescEscenario sInferiorSubjMirar = Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(pInfoV.GetEscenarioDestino());
					if (sInferiorSubjMirar != null)
					{
						Misc.QuitaDummyDeVentana(m_pBicho);
					}
					m_bConVentanaDramatica = false;
				}
				m_pComporUsuario.QuitaSecuencia();
				m_pBicho.QuitaDeLaVentana();
				PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;

			case eEstado.E_TREPANDO:
			case eEstado.E_YENDO_A_COLARSE_POR_VENTANA:
			case eEstado.E_YENDO_A_ASOMARSE_POR_VENTANA:
			case eEstado.E_SALIENDO_DE_FACHADA:
			{
				m_pPathToolFachada.Para();
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
			}

			// The squeeze or peek animation already under way is not interrupted.
			case eEstado.E_COLANDOSE_POR_VENTANA:
			case eEstado.E_ASOMANDOSE_POR_VENTANA:
				break;
		}
	}

	private void ordenColarsePorTransferEnPared(TOrdenUsuario pOrdenUsuario)
	{
		// Squeezes from a peek straight through the window named in the order. The old window's
		// block is lifted first and the target is switched, so a refusal has to restore both.
		if (m_uEstado == (uint) eEstado.E_ASOMADO_A_VENTANA)
		{
			TInfoVentana pInfoVentanaOrigen = (TInfoVentana)m_pVentana.GetInfoEspecial();
			pInfoVentanaOrigen.DejoDeBloquearte();
			m_bConVentanaDramatica = false;
			CBicho pVentanaOrigen = m_pVentana;
			m_pVentana = pOrdenUsuario.u.pBicho;

			if (puedoColarmePorVentana(m_pVentana))
			{
                // The dummy is decided by the window being left, not by the new target.
                CDescEscenario sInferiorSubjMirar = Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(pInfoVentanaOrigen.GetEscenarioDestino());
                if (sInferiorSubjMirar != null)
                {
                    Misc.QuitaDummyDeVentana(m_pBicho);
                }
                m_pBicho.SetApartable(false);
                m_pBicho.GetMotor().CuelatePorVentanaDesdeFachada(m_pVentana);
				m_uEstado = (UInt32) eEstado.E_COLANDOSE_POR_VENTANA;
                // m_iEscenarioVentana keeps the value stored when the peek order began, and
                // runColandosePorVentana compares against it.
                Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
                m_pBicho.QuitaDeLaVentana();

                if (sInferiorSubjMirar != null)
                {
                    Misc.QuitaDummyDeVentana(m_pBicho);
                }
                m_pComporUsuario.ActivaIniciativaPropia(true);
				PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
                TInfoVentana pInfoVentanaOrigen2 = m_pVentana != null ? (TInfoVentana)m_pVentana.GetInfoEspecial() : null;
                if (pInfoVentanaOrigen2 != null && pInfoVentanaOrigen2.GetHermano() != null)
                {
                    int iHermanoScenarioIndex = pInfoVentanaOrigen2.GetHermano().m_nEscenario;
                    m_pBicho.SetEstoyCambiandoDeEscenario(true, iHermanoScenarioIndex);                        
                }
            }
			else
			{
				PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
				// This restores the block dropped above and the tracking of the old window.
				pInfoVentanaOrigen.TeEstoyBloqueando();
				m_pVentana = pVentanaOrigen;
				m_bConVentanaDramatica = true;
			}
		}
	}

	private void ordenSalDeFachada(TOrdenUsuario pOrdenUsuario)
	{
		m_pPared = m_pBicho.GetFachadaEnLaQueEsta();
		if (m_pPathToolFachada != null)
		{
			// Any path in progress is stopped before the exit path is requested, whatever the
			// outcome.
			m_pPathToolFachada.Para();
			CFachada pSalidaFachada = pOrdenUsuario.u.InfoMoversePorFachada.pFachada;
			if (pSalidaFachada != null)
			{
				if (m_pPathToolFachada.SalDeFachada(pOrdenUsuario.u.InfoMoversePorFachada.Pos.Posicion, pSalidaFachada,
						TablaInfo.FindVelocidadTreparPorBicho(m_pBicho)) == Base.RET_OK)
				{
					m_uEstado = (uint) eEstado.E_SALIENDO_DE_FACHADA;
					m_pComporUsuario.ActivaIniciativaPropia(true);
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
		}
	}

	private void ordenSubePorPared(TOrdenUsuario pOU)
	{
		m_pPared = m_pBicho.GetFachadaEnLaQueEsta();
		// Starts a motor climb without checking the state; runSubiendo ends the action when the
		// motor stops.
		m_pBicho.GetMotor().EscalaHaciaArriba();
		m_uEstado = (uint) eEstado.E_SUBIENDO;
	}

	private void ordenBajaPorPared(TOrdenUsuario pOU)
	{
		m_pPared = m_pBicho.GetFachadaEnLaQueEsta();
		m_pBicho.GetMotor().EscalaHaciaAbajo();
		m_uEstado = (uint) eEstado.E_BAJANDO;
	}

	private void ordenTrepaSegunPad(TOrdenUsuario pOU)
	{
		m_pPared = m_pBicho.GetFachadaEnLaQueEsta();
		if(pOU != null)
		{
			// Worked examples: -90 becomes 270 and falls in the down sector, giving (true, false);
			// 30 gives (false, true) as right; 180 reaches the else branch, giving (false, false);
			// 45 and 135 count as up, and 315 counts as right because that check comes before
			// down.
			float angulo = pOU.u.Angulo.GetGrados();
			if (angulo < 0.0f)
			{
				angulo += 360.0f;
			}
			if(angulo >= MIN_ANGULO_SUBIR_PARED && angulo <= MAX_ANGULO_SUBIR_PARED)
			{
				m_pBicho.GetMotor().AvanzaControlPadFachada(true, true);
			}
			else if(angulo >= MIN_ANGULO_DERECHA_PARED || angulo <= MAX_ANGULO_DERECHA_PARED)
			{
				m_pBicho.GetMotor().AvanzaControlPadFachada(false, true);
			}
			else if(angulo >= MIN_ANGULO_BAJAR_PARED && angulo <= MAX_ANGULO_BAJAR_PARED)
			{
				m_pBicho.GetMotor().AvanzaControlPadFachada(true, false);
			}
			else
			{
				m_pBicho.GetMotor().AvanzaControlPadFachada(false, false);
			}

			m_bTrepandoSegunPad = true;
			m_uEstado = (uint) eEstado.E_TREPANDO_SEGUN_PAD;
		}
	}
	// ********************************************************
	// Funciones de ayuda 
	// *******************************************************+
	private bool puedoTrepar()
	{
		// Refuses while a facade path state is active or no wall has been chosen.
		return (!estoyTrepando() && (m_pPared != null));
	}

	private bool puedoColarmePorVentana(CBicho pVentana)
	{
		return Misc.CompruebaPuedeColarsePorVentana(pVentana, m_pBicho);
	}

	private bool puedoMirarPorVentana(CBicho pVentana)
	{
		return Misc.CompruebaPuedeMirarPorVentana(pVentana, m_pBicho);
	}

	private bool estoyTrepando()
	{
        // These five states count as being on a facade or following a path; E_CAYENDO is tested
        // separately in estoyCayendo.
        return m_uEstado == (UInt32)eEstado.E_TREPANDO ||
               m_uEstado == (UInt32)eEstado.E_QUIETO_EN_FACHADA ||
               m_uEstado == (UInt32)eEstado.E_YENDO_A_COLARSE_POR_VENTANA ||
               m_uEstado == (UInt32)eEstado.E_YENDO_A_ASOMARSE_POR_VENTANA ||
               m_uEstado == (UInt32)eEstado.E_SALIENDO_DE_FACHADA;
	}

	private bool estoyCayendo()
	{
		return m_uEstado == (UInt32) eEstado.E_CAYENDO;
	}

	private void SumergeCamara()
	{
		// Hands the current position and orientation to the camera so that it follows the
		// character under water.
		TAngulo angRadsCam = m_pBicho.GetAngulo();
        TDescriptorPosicion descPos = m_pBicho.GetDescPos_INSTANCE();
        Misc.GestionaCamaraAlSumergir(m_pBicho, descPos, angRadsCam);
    }

	private void BorraVars()
	{
		m_uEstado = (UInt32) eEstado.E_INACTIVO;
		m_pPared = null;
		// Only drops the reference; destroying the path tool is left to LiberaVars.
		m_pPathToolFachada = null;
		m_iEscenarioVentana = -1;
		m_pVentana = null;
		m_pValla = null;
		m_bConVentanaDramatica = false;
		m_bPuedeCrampear = false;
		m_bPuedeEscalar = false;
		m_bTrepandoSegunPad = false;
		m_iTiempoChapuzon = 0;
	}

	private void LiberaVars()
	{
		// Destroys the tool through its manager and passes the field by ref.
		FachadaPathManager.FPM_DestroyFachadaPathTool(ref m_pPathToolFachada);
	}
}
