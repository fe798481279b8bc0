/*
 * Sends a character to a detonator and plays a disarm animation on it, as a state machine that Run
 * advances: approach, a turn to face it when needed, the animation, and a braking step when told
 * to stop. Every step rechecks that the detonator still has the deactivatable cursor flag, so
 * another character disarming it first ends this action. The detonator receives MSG_ACTUASOBRE
 * when the animation ends, or from IniciaDesactivacion if the action is cut off mid-animation, and
 * m_bDesactivado keeps it from being sent twice. SetApartable is set false on arrival and true
 * again on every exit.
 */
using UnityEngine;

public class CAUDesactivarDetonador : CAcUsuario {
	enum TEstado { 
		INACTIVA, 
		YENDO_A_DESACTIVAR_DETONADOR, 
		GIRANDOSE_PARA_DESACTIVAR_DETONADOR,
		DESACTIVANDO_DETONADOR,
		FRENANDO
	};

	/// <summary>
	/// Facing tolerance passed to CompruebaEstaEncaradoABicho; within it, the turn step is skipped.
	/// </summary>
	private const float ANGULO_MARGEN = 5.0f;

	TEstado m_uEstado;
	/// <summary>
	/// Set right after the message is sent from Run_DesactivandoDetonador, so IniciaDesactivacion
	/// does not send it again.
	/// </summary>
	bool m_bDesactivado;
	CBicho m_pDetonador;

	public CAUDesactivarDetonador() {
	}

	public override void End() {
		if(IsOk()) {
			LiberaVars();
			base.End();
		}
	}

	public override int Init(CMsb pMsb) {
		BorraVars();
		return(base.Init(pMsb));
	}

	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario) {
		return(base.Attach(pBicho, pComporUsuario));
	}

	public override void Run() {
		base.Run();
		switch(m_uEstado) {
			case TEstado.YENDO_A_DESACTIVAR_DETONADOR:			Run_YendoADesactivarDetonador();			break;
			case TEstado.GIRANDOSE_PARA_DESACTIVAR_DETONADOR:	Run_GirandoseParaDesactivarDetonador();		break;
			case TEstado.DESACTIVANDO_DETONADOR:				Run_DesactivandoDetonador();				break;
			case TEstado.FRENANDO:								Run_Frenando();								break;
		}
	}

	/// <summary>
	/// Unlike the other actions, orders are accepted in every state; verbs other than the two
	/// handled ones return false.
	/// </summary>
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario) {
		bool bValido = true;
		switch(pOrdenUsuario.m_Verbo) {
		case TOrdenUsuario.Verbo.Val.V_DESACTIVA_DETONADOR:
			GestionaOrdenDesactivarDetonador(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
			GestionaOrdenDejaDeIr(pOrdenUsuario);
			break;
		default:
			bValido = false;
			break;
		}
		return(bValido);
	}
	
	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario) {
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	/// <summary>
	/// If the action is cut off while disarming, with the detonator still deactivatable and no
	/// message sent yet, the disarm frames are activated and the message and completion sound are
	/// sent, so an interruption still counts as done; a FIN motive keeps the sequence.
	/// </summary>
	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION) {
		m_pComporUsuario.Para();
		if(Motivo!=TMotivoDesactivacion.FIN){
			m_pComporUsuario.QuitaSecuencia();
		}
		if((m_bDesactivado == false) &&(m_uEstado == TEstado.DESACTIVANDO_DETONADOR)&&(PuedoDesactivarDetonador())) {
			m_pBicho.Anim_ActivaFramesRepresentativos(fgAnimPersonajeSec.SEC_DESARMA); // Se lo dejo para que los desactive al final.
			m_pDetonador.RecibeMensaje((int)TMensaje.MSG_ACTUASOBRE,null);
			PlaySonidoESA(m_pBicho,TTiposSonidos.TS_ORDEN_CUMPLIDA);
		}
		m_pBicho.SetApartable(true);
		m_pDetonador = null;
		m_uEstado = TEstado.INACTIVA;
		m_bDesactivado=false;
		m_pComporUsuario.ActivaIniciativaPropia(false);
	}

	public override bool CompruebaEstasActiva() {
		return(m_uEstado != TEstado.INACTIVA);
	}
	
	public override bool CompruebaPuedesSerDesactivada() {
		return(true);
	}

	public override IdAU.Val GetId()		{
		return(IdAU.Val.ID_AU_DESACTIVAR_DETONADOR);
	}

	/// <summary>
	/// Adds the detonator flag on top of whatever the base reports.
	/// </summary>
	public override void RellenaInfoAliado(TInfoAliado pInfoAliado) {
		base.RellenaInfoAliado(pInfoAliado);
		pInfoAliado.FlagsPuedo.Set(TInfoAliado.FL_PUEDO_DESACTIVAR_DETONADORES);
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
			m_uEstado=         (TEstado)    _pRW.savType((byte)m_uEstado);
			m_bDesactivado=                 _pRW.savType(m_bDesactivado);
			m_pDetonador=                   _pRW.savPtr(m_pDetonador);
		}

		return(0);
	}

	/// <summary>
	/// On arrival, a character already facing within ANGULO_MARGEN starts the animation directly;
	/// otherwise it turns toward the detonator's position first.
	/// </summary>
	void Run_YendoADesactivarDetonador(){
		switch(m_pComporUsuario.GetEstadoMovimiento()) {
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:            
			if(PuedoDesactivarDetonador()) {
			// Se supone q estoy cerca
				m_pBicho.SetApartable(false);
				if(Misc.CompruebaEstaEncaradoABicho(m_pBicho,m_pDetonador,ANGULO_MARGEN)) {
					m_pComporUsuario.PonSecuencia(fgAnimPersonajeSec.SEC_DESARMA);
					m_uEstado = TEstado.DESACTIVANDO_DETONADOR;
				} else {
					m_pComporUsuario.EncaraHaciaPosicion(m_pDetonador.GetpDescPos());// hay q encararse con las pos del bicho
					m_uEstado = TEstado.GIRANDOSE_PARA_DESACTIVAR_DETONADOR;
				}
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
	/// Only a completed turn advances to the animation; other movement states keep waiting.
	/// </summary>
	void Run_GirandoseParaDesactivarDetonador() {
        if (PuedoDesactivarDetonador()) {
            if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO) {
				m_pComporUsuario.PonSecuencia(fgAnimPersonajeSec.SEC_DESARMA);
				m_uEstado = TEstado.DESACTIVANDO_DETONADOR;
            }
        } else {
        	IniciaDesactivacion(); //El detonador ya ha sido desactivado por otro personaje
        }
    }

	/// <summary>
	/// When the animation stops executing, the flag is set before IniciaDesactivacion so the
	/// message goes out exactly once.
	/// </summary>
	void Run_DesactivandoDetonador() {
        if (PuedoDesactivarDetonador()) {
            if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO) {
                m_pDetonador.RecibeMensaje((int)TMensaje.MSG_ACTUASOBRE,null);
                m_bDesactivado=true;
                PlaySonidoESA(m_pBicho,TTiposSonidos.TS_ORDEN_CUMPLIDA); 
                IniciaDesactivacion(); 
            }
        } else {
            IniciaDesactivacion(); //El detonador ya ha sido desactivado por otro personaje
        }
    }

	void Run_Frenando() {
		if(m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO) {
			IniciaDesactivacion(); 
		}
	}

	/// <summary>
	/// A null target ignores the order. Own initiative is enabled before the checks, and a rejected
	/// order turns it off again through IniciaDesactivacion; the start sound plays only when
	/// VeteABicho returns 0.
	/// </summary>
	void GestionaOrdenDesactivarDetonador(TOrdenUsuario pOrdenUsuario) {
		if(pOrdenUsuario.u.pBicho != null) {
			m_pComporUsuario.ActivaIniciativaPropia(true);
			bool bCorriendo = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
			if(pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE){
                bCorriendo = true;
			}
            m_pDetonador = pOrdenUsuario.u.pBicho;
            if (PuedoDesactivarDetonador()) {
                CGestorEstadosLogicos.TEstadoLogico uMejorEstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
                if (m_pComporUsuario.VeteABicho(m_pDetonador, bCorriendo, uMejorEstadoLogico, TTipoUso.USO_APROXIMAR) == 0) {
                    m_uEstado = TEstado.YENDO_A_DESACTIVAR_DETONADOR;
                    PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR); // Suena al empezar y no al terminar para q vean q son ordenes de cierto tiempo.
                } else {
                    PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                    IniciaDesactivacion(); //No me puedo acercar al detonador
                }
            } else {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                IniciaDesactivacion();
            }
		}
	}

	/// <summary>
	/// Braking is only used while approaching in EL_NORMAL; every other case ends the action at
	/// once.
	/// </summary>
	void GestionaOrdenDejaDeIr(TOrdenUsuario pOrdenUsuario) {
		switch(m_uEstado) {
			case TEstado.YENDO_A_DESACTIVAR_DETONADOR:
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
	/// A null detonator gives false; otherwise the result depends only on FL_CUR_DESACTIVABLE in
	/// its cursor flags.
	/// </summary>
	bool PuedoDesactivarDetonador() {
		return(m_pDetonador != null) && (m_pDetonador.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_DESACTIVABLE));
	}

    private void BorraVars() {
        m_pDetonador = null;
        m_uEstado = TEstado.INACTIVA;
        m_bDesactivado = false;
    }

    private void LiberaVars() {
    }
}
