/// <summary>
/// Makes a character deal with a locked door, as a state machine advanced by Run. An order sends
/// the character to the door's position. If it runs there, a knock-down is registered through the
/// transfer and the motor carries the character through; if it walks, a knock animation plays with
/// a sound. Every step first checks that the door is locked with a key and not already knocked
/// down, and deactivates otherwise. During a knock-down the camera is handed over once the
/// character reaches the door's destination stage. IniciaDesactivacion undoes the transfer
/// registration and resets all four fields.
/// </summary>
public class CAUDerribarPuerta: CAcUsuario {
	enum eEstado {
		E_INACTIVO,
		E_GOLPEAR,
		E_GOLPEANDO,
		E_DERRIBAR,
		E_TRANSFERIRSE,
		E_CUMPLIDO
	};

	/// <summary>
	/// Current step; E_INACTIVO means idle, and E_TRANSFERIRSE is handled by Run as a no-op.
	/// </summary>
	eEstado				m_uEstado;
	CBicho				m_pPuerta;
	/// <summary>
	/// True only after a running approach called UsareTransfer, so deactivation calls
	/// NoUsareTransfer just in that case.
	/// </summary>
	bool				m_bDerribar;
	/// <summary>
	/// Set once the camera has been handed over, so GestionaCamaraAlTransferir runs at most once
	/// per knock-down.
	/// </summary>
	bool				m_bCambiadoDeEscenario;

	public CAUDerribarPuerta() {
	}

	public override void End() {
		if(IsOk()) {
			LiberaVars();
			base.End();
		}
	}

	/// <summary>
	/// Returns the base Init result unchanged, after clearing the fields.
	/// </summary>
	public override int Init(CMsb pMsb) {
		BorraVars();
		
		return(base.Init(pMsb));
	}

	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario) {
		return(base.Attach(pBicho,pComporUsuario));
	}

	public override void Run() {
		base.Run();

		switch(m_uEstado) {
		case eEstado.E_GOLPEAR:           runGolpear(); break;
		case eEstado.E_GOLPEANDO:        runGolpeando(); break;
		case eEstado.E_DERRIBAR:          runDerribar(); break;
		case eEstado.E_CUMPLIDO:          runCumplido(); break;
		case eEstado.E_TRANSFERIRSE:      break;
		}
	}

	/// <summary>
	/// Returns true for a null order and for the two handled verbs, and false for any other verb.
	/// </summary>
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario) {
		bool bOk = true;

		if(pOrdenUsuario!=null) {

			switch(pOrdenUsuario.m_Verbo) {
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
				ordenDejarDeIr(pOrdenUsuario);
				break;
			case TOrdenUsuario.Verbo.Val.V_DERRIBAR_PUERTA:
				ordenIr(pOrdenUsuario);
				break;
			default:
				bOk = false;
				break;
            }
		}
		return(bOk);
	}

	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario) {
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	/// <summary>
	/// A FIN motive keeps the current animation sequence, while other motives remove it; own
	/// initiative is turned off only when the character is not crouching.
	/// </summary>
	public override void IniciaDesactivacion(TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION) {

		if(motivo != TMotivoDesactivacion.FIN) {
			m_pComporUsuario.QuitaSecuencia();
		}

		if(!m_pBicho.EstaAgachado()) {
			m_pComporUsuario.ActivaIniciativaPropia(false);
		}

		if(m_bDerribar){
			m_pBicho.NoUsareTransfer();
		}
		m_bDerribar = false;

		m_pComporUsuario.Para();
		BorraVars();
	}

	public override bool CompruebaEstasActiva() {
		return(m_uEstado != eEstado.E_INACTIVO);
	}

	/// <summary>
	/// Deactivation is refused in E_GOLPEAR and E_DERRIBAR and allowed in all other states.
	/// </summary>
	public override bool CompruebaPuedesSerDesactivada() {
		return(m_uEstado != eEstado.E_GOLPEAR && m_uEstado != eEstado.E_DERRIBAR);
	}

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado) {
		if(pInfoAliado!=null) {
			pInfoAliado.FlagsPuedo.Set(TInfoAliado.FL_PUEDO_DERRIBAR_PUERTAS);
		}
	}

	public override IdAU.Val GetId() {
		return(IdAU.Val.ID_AU_DERRIBAR_PUERTA);
	}

	/// <summary>
	/// On reading, fields are reset first; the state is stored as a byte, and the read order must
	/// match the write order.
	/// </summary>
	public override int Serialise(ISavRW _pRW) {
 		if(_pRW.IsReading())
			BorraVars();

        base.Serialise(_pRW);

        if(IsOk()) {
			m_uEstado=                 (eEstado)   _pRW.savType((byte)m_uEstado);
			m_pPuerta=                             _pRW.savPtr(m_pPuerta);
    		m_bDerribar=                           _pRW.savType(m_bDerribar);
    		m_bCambiadoDeEscenario=                _pRW.savType(m_bCambiadoDeEscenario);
		}

		return(0);
	}

	void runInactivo() {
	}

	/// <summary>
	/// Waits until movement is no longer executing, whether arrived or failed, then starts
	/// knocking; when a ConsoleInteractionHandler instance exists it starts knocking without
	/// waiting.
	/// </summary>
	void runGolpear() {
		if(m_pPuerta!=null) {
			CGestorMovimiento.TEstadoEjec uTemp =  m_pComporUsuario.GetEstadoMovimiento();
            if (ConsoleInteractionHandler.Instance != null)
            {
                ordenGolpeando();
                return;
            }
			if(uTemp != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO) {
				ordenGolpeando();
			}
		} else {
			IniciaDesactivacion();
		}
	}

	/// <summary>
	/// When the knock animation stops, the state moves to E_CUMPLIDO, and the next Run deactivates.
	/// </summary>
	void runGolpeando() {
		if(m_pPuerta!=null) {
			CGestorAnimPeaton.TEstadoEjecucion uEE = m_pComporUsuario.GetEstadoAnim();
			if(uEE != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO) {
				ordenCumplido();
			}
		} else {
			IniciaDesactivacion();
		}
	}

	/// <summary>
	/// While the motor executes, the camera is handed over when the door's destination stage equals
	/// the character's stage; once the motor is done or has failed, the action ends, and other
	/// motor states just wait.
	/// </summary>
	void runDerribar() {
		if(m_pPuerta!=null) {
			CMotor.TEstado uECM = m_pBicho.GetMotor().GetEstado();
			if(uECM == CMotor.TEstado.ST_EJECUTANDO) {
				if(!m_bCambiadoDeEscenario) {
					if(((TInfoPuerta)(m_pPuerta.GetInfoEspecial())).GetEscenarioDestino() == m_pBicho.m_nEscenario) {
                    	Misc.GestionaCamaraAlTransferir(m_pBicho, m_pPuerta,false);
                    	m_bCambiadoDeEscenario=true;
					}
				}
			} else if((uECM == CMotor.TEstado.ST_CUMPLIDO)|| (uECM == CMotor.TEstado.ST_FALLADO)){
				IniciaDesactivacion();
			}
		} else {
			IniciaDesactivacion();
		}
	}

	void runCumplido() {
		IniciaDesactivacion();
	}

	/// <summary>
	/// Only door-type targets start anything. Run mode, or an existing ConsoleInteractionHandler
	/// instance, chooses knock-down: for example, a CORRE order registers UTR_DERRIBAR and enters
	/// E_DERRIBAR, while a walking order enters E_GOLPEAR; VeteAPunto must return 0 or the action
	/// deactivates.
	/// </summary>
	void ordenIr(TOrdenUsuario pOrdenUsuario) {
		m_pPuerta = pOrdenUsuario.u.pBicho;
		if((m_pPuerta != null)&& puedoDerribarGolpearPuerta()) {
			bool bCorriendo = false;
            if (ConsoleInteractionHandler.Instance != null)
            {
                bCorriendo = true;
            }
            if (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE)
                bCorriendo = true;
            CGestorEstadosLogicos.TEstadoLogico uMejorEstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			if(m_pPuerta.GetTipoBicho() == TipoBicho.TPB_PUERTA) {
				TInfoPuerta pInfoPuerta = (TInfoPuerta)(m_pPuerta.GetInfoEspecial());
				if(m_pComporUsuario.VeteAPunto(m_pPuerta.GetPos(), m_pPuerta.GetSector(), bCorriendo,uMejorEstadoLogico)==0) {
					if(bCorriendo) {
						m_bDerribar = true;
						m_pBicho.UsareTransfer(m_pPuerta,CBicho.TUsoTransfer.UTR_DERRIBAR);
                        ordenDerribar();
					} else {
						m_bDerribar = false;
						ordenGolpear();
					}
					m_pComporUsuario.ActivaIniciativaPropia(true);
				} else {
					IniciaDesactivacion();
				}
			}
		}
	}

	void ordenDejarDeIr(TOrdenUsuario pOrdenUsuario) {
		IniciaDesactivacion();
	}

	void ordenDerribar() {
		if(puedoDerribarGolpearPuerta()) {
			m_uEstado = eEstado.E_DERRIBAR;
		} else {
			IniciaDesactivacion();
			return;
		}
	}

	void ordenGolpear() {
		if(puedoDerribarGolpearPuerta()) {
			m_uEstado = eEstado.E_GOLPEAR;
		} else {
			IniciaDesactivacion();
			return;
		}
	}

	/// <summary>
	/// Clears the sequence, own initiative, the transfer registration and movement before starting
	/// the knock sequence and the logical sound at the character's position.
	/// </summary>
	void ordenGolpeando() {
		if(puedoDerribarGolpearPuerta()) {
			m_pComporUsuario.QuitaSecuencia();
            m_pComporUsuario.ActivaIniciativaPropia(false);
            m_pBicho.NoUsareTransfer();
			m_pComporUsuario.Para();
			m_pComporUsuario.PonSecuencia(fgAnimPersonajeSec.SEC_GOLPEA_PUERTA);
            PrimSonidos.PlaySonidoLogico(Base.STR2FLI('D','P','I','N'), m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho);

            m_uEstado = eEstado.E_GOLPEANDO;
		} else {
			IniciaDesactivacion();
			return;
		}
	}

	/// <summary>
	/// The door is checked again so a door knocked down meanwhile ends the action instead of
	/// completing.
	/// </summary>
	void ordenCumplido() {
		if(puedoDerribarGolpearPuerta()) {
			m_uEstado = eEstado.E_CUMPLIDO;
		} else {
			IniciaDesactivacion();
			return;
		}
	}

	/// <summary>
	/// Both a null door and a null door info give false.
	/// </summary>
	bool puedoDerribarGolpearPuerta() {
		bool bOk = false;

		if(m_pPuerta != null) {
			TInfoPuerta pInfoPuerta = (TInfoPuerta)m_pPuerta.GetInfoEspecial();
			if(pInfoPuerta != null) {
                bOk = pInfoPuerta.EstaCerradaConLLave() && !pInfoPuerta.EstaDerribada();
            }
		}

		return(bOk);
	}

    private void     BorraVars() {
        m_uEstado = eEstado.E_INACTIVO;
        m_pPuerta = null;
        m_bDerribar = false;
        m_bCambiadoDeEscenario = false;
    }

    private void     LiberaVars() {
    }
}
