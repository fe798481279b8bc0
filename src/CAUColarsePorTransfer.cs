/*
 * Drives a character through a window-like transfer as a small state machine: an order sets the
 * target and starts the approach, and each Run call moves to the next step once the movement
 * manager reports the current one done or failed. After arriving, the character switches to the
 * normal logical state, turns to face opposite the transfer's angle, and the motor is told to slip
 * through. While slipping through, the action cannot be deactivated, and it tells the camera code
 * when the character's stage changes. IniciaDesactivacion is the common exit; it stops the
 * character and releases the transfer's block if one was taken.
 */
using UnityEngine;

public class CAUColarsePorTransfer: CAcUsuario {
	enum TEstado { 
		INACTIVA,
		YENDO_A_TRANSFER, 
		GIRANDO_HACIA_TRANSFER,
		LEVANTANDOSE_PARA_COLARSE,
		COLANDOSE_POR_TRANSFER,
		FRENANDO
	};

	/// <summary>
	/// Current step; INACTIVA means not running, and CompruebaEstasActiva reads only this field.
	/// </summary>
	TEstado m_uEstado;
	/// <summary>
	/// Stage index last seen for the crossing: -1 after BorraVars, the transfer's stage when an
	/// order is accepted, then updated whenever the character's stage differs, so the camera is
	/// handled once per change.
	/// </summary>
	int m_iEscenarioTransfer;
	/// <summary>
	/// True only after CuelatePorTransfer told the window it is being blocked, so
	/// IniciaDesactivacion calls DejoDeBloquearte only for a block this action took.
	/// </summary>
	bool m_bBloqueado;
	CBicho m_pTransfer;

	public CAUColarsePorTransfer() {
	}

	public override void End() {
		if(IsOk()) {
			LiberaVars();
			base.End();
		}
	}

	/// <summary>
	/// Fields are cleared before the base init so the action starts INACTIVA; returns 1 if the base
	/// is not OK afterwards, else 0.
	/// </summary>
	public override int Init(CMsb pMsb) {
		BorraVars();
		base.Init(pMsb);

		if(IsOk()==false)
			return (1);

		return(0);
	}

	/// <summary>
	/// Returns 0 only when the base attach returns 0, otherwise 1.
	/// </summary>
	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario) {
		BorraVars();
		int iRes = 1;

		if(base.Attach(pBicho, pComporUsuario)==0)
			iRes=0;

		return(iRes);
	}

	public override void Run() {
		base.Run();

		switch(m_uEstado) {
			case TEstado.YENDO_A_TRANSFER:				Run_YendoATransfer();				break;
			case TEstado.GIRANDO_HACIA_TRANSFER:		Run_GirandoHaciaTransfer();			break;
			case TEstado.LEVANTANDOSE_PARA_COLARSE:  	Run_LevantandoseParaColarse();      break;
			case TEstado.COLANDOSE_POR_TRANSFER:		Run_ColandosePorTransfer();			break;
			case TEstado.FRENANDO:						Run_Frenando();						break;
		}
	}

	/// <summary>
	/// Orders are ignored while slipping through, because CompruebaPuedesSerDesactivada is false
	/// only in COLANDOSE_POR_TRANSFER.
	/// </summary>
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario) {
		bool bOk = false;

		if(CompruebaPuedesSerDesactivada()) {
			switch(pOrdenUsuario.m_Verbo) {
				case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
					GestionaOrdenDejaDeIr(pOrdenUsuario);
					bOk=false;
					break;
				case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER:
					GestionaOrdenColarsePorTransfer(pOrdenUsuario);
					bOk=false;
					break;
			}
		}
		return(bOk);
	}

	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario) {
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	/// <summary>
	/// The transfer's special info is cast to TInfoVentana, so the target must carry window info;
	/// an approach that never reached CuelatePorTransfer leaves m_bBloqueado false and releases
	/// nothing.
	/// </summary>
	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION) {
		m_pComporUsuario.Para();
		m_uEstado = TEstado.INACTIVA;
		m_pComporUsuario.ActivaIniciativaPropia(false);
		if(m_pTransfer!= null){
			TInfoVentana pInfoVentana = (TInfoVentana)m_pTransfer.GetInfoEspecial();
			if(m_bBloqueado) {
				pInfoVentana.DejoDeBloquearte();
			}
		}
		m_bBloqueado = false;
		m_pTransfer = null;
	}

	public override bool       CompruebaEstasActiva() {
		return(m_uEstado != TEstado.INACTIVA);
	}

	public override bool CompruebaPuedesSerDesactivada() {
		return(m_uEstado != TEstado.COLANDOSE_POR_TRANSFER);
	}

	/// <summary>
	/// The ability is advertised in every state except mid-crossing.
	/// </summary>
	public override void RellenaInfoAliado(TInfoAliado pInfoAliado) {
		if(m_uEstado != CAUColarsePorTransfer.TEstado.COLANDOSE_POR_TRANSFER) {
			pInfoAliado.FlagsPuedo.Set(TInfoAliado.FL_PUEDO_COLARME_POR_TRANSFERS);
		}
	}
	public override IdAU.Val GetId() {
		return(IdAU.Val.ID_AU_COLARSE_POR_TRANSFER);
	}


	/// <summary>
	/// On reading, fields are reset first so they keep defaults if the base leaves IsOk false; the
	/// four fields must be read in the same order they are written, with the state stored as a
	/// byte.
	/// </summary>
	public override int Serialise(ISavRW _pRW) {
		if(_pRW.IsReading())
			BorraVars();

		base.Serialise(_pRW);

		if(IsOk()) {
			m_uEstado          = (TEstado)     _pRW.savType((byte)m_uEstado);
			m_iEscenarioTransfer=              _pRW.savType(m_iEscenarioTransfer);
			m_bBloqueado=                      _pRW.savType(m_bBloqueado);
			m_pTransfer=                       _pRW.savPtr(m_pTransfer);
		}

		return(0);
	}

	/// <summary>
	/// Only a finished or failed approach changes anything; on arrival the crossing check is
	/// repeated, because the window may no longer allow it.
	/// </summary>
	void Run_YendoATransfer() {
		switch(m_pComporUsuario.GetEstadoMovimiento()) {
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
					if(m_pTransfer != null && Misc.CompruebaPuedeColarsePorVentana(m_pTransfer,m_pBicho)) {
						m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
		               	m_uEstado = TEstado.LEVANTANDOSE_PARA_COLARSE;
					} else {
						IniciaDesactivacion();
					}
				break; 
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				IniciaDesactivacion(); 
				break;
		}
	}

	/// <summary>
	/// While the crossing check fails, nothing happens and the state stays as it is until it passes
	/// again.
	/// </summary>
	void Run_GirandoHaciaTransfer() {
		if(Misc.CompruebaPuedeColarsePorVentana(m_pTransfer,m_pBicho)) {
			switch(m_pComporUsuario.GetEstadoMovimiento()) {
				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
						if(m_pTransfer != null && Misc.CompruebaPuedeColarsePorVentana(m_pTransfer,m_pBicho)) {
							CuelatePorTransfer();
							m_uEstado = TEstado.COLANDOSE_POR_TRANSFER;
						} else {
							IniciaDesactivacion();
						}
					break; 
				case CGestorMovimiento.TEstadoEjec.STE_FALLADO:	
					IniciaDesactivacion(); 
					break;
			}
		}
	}


	/// <summary>
	/// Once standing up is done, the character turns to the transfer's angle plus 180 degrees; for
	/// a transfer at 30 degrees it faces 210.
	/// </summary>
	void Run_LevantandoseParaColarse() {
		CGestorMovimiento.TEstadoEjec uTE = m_pComporUsuario.GetEstadoMovimiento();
		switch(uTE) {
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
					TAngulo A;
					A = new TAngulo();
					A.SetSuma(TAngulo.c_180_Ang, m_pTransfer.GetAngulo());										
					m_pComporUsuario.GiraSobreMundo(A);
					m_uEstado = TEstado.GIRANDO_HACIA_TRANSFER;
					break; 
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
					IniciaDesactivacion(); 
					break;
		}
    }

	/// <summary>
	/// The crossing moves the character into another stage; the first Run that sees the new stage
	/// index hands the camera over, and the action ends when the motor reports done or failed.
	/// </summary>
	void Run_ColandosePorTransfer() {
		int iEscenario = m_pBicho.m_nEscenario;
		if(m_iEscenarioTransfer!=iEscenario) {
			m_iEscenarioTransfer=iEscenario;
			Misc.GestionaCamaraAlTransferir(m_pBicho, m_pTransfer, false);
		}
		CMotor.TEstado uEM = m_pBicho.GetMotor().GetEstado();
		if((uEM == CMotor.TEstado.ST_CUMPLIDO)|| (uEM == CMotor.TEstado.ST_FALLADO)) {
		IniciaDesactivacion();
		}
    }


	/// <summary>
	/// Waits for the braking started by GestionaOrdenDejaDeIr to finish or fail.
	/// </summary>
	void Run_Frenando() {
		if(m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO) {
			IniciaDesactivacion();
		}
	}

	/// <summary>
	/// A new order mid-crossing is ignored; otherwise it replaces the target and approaches running
	/// when the order mode is CORRE, or deactivates if the window check fails.
	/// </summary>
	void GestionaOrdenColarsePorTransfer(TOrdenUsuario pOrdenUsuario) {
		if(m_uEstado != TEstado.COLANDOSE_POR_TRANSFER) {

			m_pTransfer = pOrdenUsuario.u.pBicho;
			if(Misc.CompruebaPuedeColarsePorVentana(m_pTransfer,m_pBicho)) {

				m_iEscenarioTransfer = m_pTransfer.m_nEscenario;
				m_pComporUsuario.VeteABicho(m_pTransfer, pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE,m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse(),TTipoUso.USO_APROXIMAR);
				m_pComporUsuario.ActivaIniciativaPropia(true);
				m_uEstado = TEstado.YENDO_A_TRANSFER;
			} else {
				IniciaDesactivacion();
			}
		}
    }

	/// <summary>
	/// Braking is only used while approaching in EL_NORMAL; every other case ends the action at
	/// once.
	/// </summary>
	void GestionaOrdenDejaDeIr(TOrdenUsuario pOrdenUsuario) {
		TEstado uEstado = m_uEstado;
		switch(uEstado) {
			case TEstado.YENDO_A_TRANSFER:
			
				if(m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL) {
					m_uEstado = TEstado.FRENANDO;
					m_pComporUsuario.Frena();
				} else {
                	IniciaDesactivacion(); //Como no puedo frenar en este estado logico, aborto todo
				}
				break;
			default:
				IniciaDesactivacion(); 
				break;
		}
    }

	/// <summary>
	/// The motor starts the crossing first, then the window is marked as blocked and sent message
	/// 76 with the character, and the flag is set last so that deactivation releases the block.
	/// </summary>
	void CuelatePorTransfer() {
		m_pBicho.GetMotor().CuelatePorVentana(m_pTransfer);
		TInfoVentana pInfoVentana = (TInfoVentana) m_pTransfer.GetInfoEspecial();
        pInfoVentana.TeEstoyBloqueando();
		m_pTransfer.RecibeMensaje(76, m_pBicho);
        m_bBloqueado=true;
    }

    /// <summary>
    /// Resets to the idle values, with -1 meaning no stage recorded.
    /// </summary>
    private void     BorraVars() {
        m_pTransfer = null;
        m_iEscenarioTransfer = -1;
        m_uEstado=TEstado.INACTIVA;
        m_bBloqueado = false;
    }

    private void     LiberaVars() {
    }
}
