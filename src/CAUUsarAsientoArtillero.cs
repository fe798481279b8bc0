/*
 * Drives a character through the action of taking a gunner seat. A sit order makes it walk to the
 * seat, stand up if crouched, ask the seat to let it sit, and then wait for the seat to confirm
 * before any fire order is forwarded. Run advances the walking and standing phases each tick from
 * the movement state of m_pComporUsuario, while RecibeOrdenUsuario and RecibeMensaje react to
 * orders and to seat messages. Every failure path in the class ends in IniciaDesactivacion, which
 * undoes the current phase and then clears the state and the seat. Serialise saves and restores
 * the phase, the seat reference and the seated flag.
 */
using UnityEngine;

public class CAUUsarAsientoArtillero : CAcUsuario {

	/// <summary>
	/// Phases of the action. ST_INACTIVO is 0, which is the cleared state set by BorraVars.
	/// Serialise writes the phase as a byte.
	/// </summary>
	private enum TEstado {
		ST_INACTIVO = 0,
		ST_YENDO_HASTA_ASIENTO,
		ST_SENTANDOSE,
		ST_LEVANTANDOSE_PARA_SENTARSE,
		ST_FRENANDO,
		ST_PREPARADO
	}
	private TEstado         m_Estado;
	/// <summary>
	/// Seat in use. It is set when a sit order is accepted and set back to null by
	/// IniciaDesactivacion.
	/// </summary>
	private CBicho          m_pAsiento;
	/// <summary>
	/// Becomes true only after the seat confirms with MSG_YA_ESTAS_SENTADO. While it is true, new
	/// sit orders are refused, and deactivation sends MSG_LEVANTARTE.
	/// </summary>
	private bool            m_bEstaSentado;

	//-------- METODOS PUBLICOS -----------//

	public CAUUsarAsientoArtillero() {}

	//------------------------------------------
	public override void End() {

		if (IsOk()==true) {
			LiberaVars();
			base.End();
		}
	}

	//------------------------------------------
	public override int Init(CMsb pMsb) {

		// Fields are cleared before base.Init, so the action starts inactive. A base result of 0
		// is passed on as failure, and any other base result gives 1.
		BorraVars();
		int iDevolver = 1;

		if (base.Init(pMsb)==0) {
			iDevolver = 0;
		}

		return iDevolver;
	}

	//------------------------------------------
	public override void Run() {

		base.Run();

		// Only the phases that wait on movement are polled. ST_SENTANDOSE waits for the seat's
		// message, and ST_PREPARADO waits for orders.
		switch (m_Estado) {
			case TEstado.ST_YENDO_HASTA_ASIENTO:
				Run_YendoHastaAsiento();
				break;
			case TEstado.ST_LEVANTANDOSE_PARA_SENTARSE:
				Run_LevantandoseParaSentarse();
				break;
			case TEstado.ST_FRENANDO:
				Run_Frenando();
				break;
			default:			// TODOS LOS OTROS CASOS NO HACEMOS NADA
				break;
		}
	}

	//------------------------------------------
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario) {

		bool Encontrada = true;
		switch (pOrdenUsuario.m_Verbo) {

			case TOrdenUsuario.Verbo.Val.V_SIENTATE_EN_ARTILLERO:
				GestionaOrdenSientateEnArtillero(pOrdenUsuario);
				break;

			case TOrdenUsuario.Verbo.Val.V_VEHICULO_DISPARA_POSICION:
				// Fire orders are dropped unless the character is seated and ready. The target
				// position or creature is passed to the seat unchanged.
				if (m_Estado == TEstado.ST_PREPARADO) {
					m_pAsiento.RecibeMensaje((int)TMensaje.MSG_DISPARA_POSICION, pOrdenUsuario.u.Pos.Posicion);
				}
				break;

			case TOrdenUsuario.Verbo.Val.V_VEHICULO_DISPARA_BICHO:
				if (m_Estado == TEstado.ST_PREPARADO) {
					m_pAsiento.RecibeMensaje((int)TMensaje.MSG_DISPARA_BICHO, pOrdenUsuario.u.pBicho);
				}
				break;

			case TOrdenUsuario.Verbo.Val.V_SAL_DE_ASIENTO_ARTILLERO:
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;

			// Centres the camera on the character when the character is in the same scene as the
			// selected viewer. Otherwise it centres on the interior vehicle the character is
			// inside.
			case TOrdenUsuario.Verbo.Val.V_INTERIOR_EXTERIOR_VEHICULO:
				CBicho pCentrado;
				if (Misc.TestBichoEnMismoEscenarioQueVisorSel(m_pBicho)==true) {
					pCentrado = m_pBicho;
				} else {
					pCentrado = m_pBicho.GetVehiculoInteriorEnElQueEsta();
				}
				Misc.CentraCamaraEnBicho(pCentrado);
				break;
			default:
				// Returning false reports that this action does not handle the verb.
				Encontrada = false;
				break;
		}
		return Encontrada;
	}

	//---------------------------
	public override bool RecibeMensaje(int iMensaje, object objParam) {

		bool bDevolver = false;

		TMensaje Mensaje = (TMensaje)iMensaje;

		switch (Mensaje) {
			case TMensaje.MSG_YA_ESTAS_SENTADO:	// actualiza
				// The confirmation counts only while a sit request is pending and a seat is still
				// set. If it arrives after deactivation, it changes nothing.
				if (m_Estado == TEstado.ST_SENTANDOSE && m_pAsiento != null) {
					PontePreparadoParaDisparar();
				}
				break;
		}
		// bDevolver stays false, so the base handler decides the result for every message.
		return (bDevolver || base.RecibeMensaje(iMensaje, objParam));
	}

	//------------------------------------------
	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario) {

		// Activation sends the order through the normal order handler, so a sit order starts the
		// walk from here.
		RecibeOrdenUsuario(pOrdenUsuario);
	}
	//------------------------------------------
	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION) {

		// Undoes whatever the current phase started: walking is stopped, and a seated character is
		// made to get up. Other phases need nothing undone before the reset below.
		switch (m_Estado) {
			case TEstado.ST_YENDO_HASTA_ASIENTO:
				m_pComporUsuario.Para();
				break;
			case TEstado.ST_PREPARADO:
				if (m_bEstaSentado==true) {
					m_pAsiento.RecibeMensaje((int)TMensaje.MSG_LEVANTARTE, null);
					m_bEstaSentado = false;
				}
				break;
		}
		m_Estado = TEstado.ST_INACTIVO;
		m_pAsiento = null;

		// Turns off the own-initiative mode that was switched on when the walk to the seat began.
		m_pComporUsuario.ActivaIniciativaPropia(false);
	}

	//-------------------------------------
	public override bool CompruebaEstasActiva() {

		return (m_Estado != TEstado.ST_INACTIVO);
	}

	//-------------------------------------
	public override bool CompruebaPuedesSerDesactivada() {

		// The action cannot be deactivated while the seat is handling the sit request.
		return (m_Estado != TEstado.ST_SENTANDOSE);
	}

	//-------------------------------------
	public override bool CompruebaPermitesTeletransporte() {

		// Teleporting is refused while walking to the seat, while sitting down and while seated.
		// Standing up and braking still allow it.
		return (m_Estado!=TEstado.ST_SENTANDOSE && m_Estado!=TEstado.ST_YENDO_HASTA_ASIENTO && m_Estado!=TEstado.ST_PREPARADO);
	}

	//------------------------------------------
	public override IdAU.Val GetId() {
		return IdAU.Val.ID_AU_USAR_ASIENTO_ARTILLERO;
	}

	//------------------------------------------
	public override void RellenaInfoAliado(TInfoAliado pInfoAliado) {

		// The bit is set while the character is free to take a seat. It is cleared while the
		// character is sitting down or seated.
		if (m_Estado!=TEstado.ST_SENTANDOSE && m_Estado!=TEstado.ST_PREPARADO) {
			pInfoAliado.FlagsPuedeUsar.Set(16384u);
		} else {
			pInfoAliado.FlagsPuedeUsar.Clear(16384u);
		}
	}

	//-----------------------------------------
	public override int Serialise(ISavRW _pRW) {

		if (_pRW.IsReading()==true) {
			// When loading, the fields are reset first, so nothing stale remains if IsOk is false
			// after the base has loaded.
			BorraVars();
		}
		base.Serialise( _pRW );

		if (IsOk()==true) {
			// The order of these three fields is the save layout and must match on read and write.
			// For example, ST_PREPARADO is written as the byte 5 and cast back on load.
			m_Estado                = (TEstado)		_pRW.savType((byte)m_Estado);
			m_pAsiento              = _pRW.savPtr( m_pAsiento );
			m_bEstaSentado          = _pRW.savType( m_bEstaSentado );
		}

		return 0;
	}


	//-------- METODOS PRIVADOS -----------//

	//------------------------------------------
	private void GestionaOrdenSientateEnArtillero(TOrdenUsuario pOrdenUsuario) {

		CBicho pAsiento = pOrdenUsuario.u.pBicho;
		// A sit order needs a seat, no current seat, and the same scene number. If any check
		// fails, the action ends at once.
		if (pAsiento!=null && m_bEstaSentado==false && pAsiento.m_nEscenario==m_pBicho.m_nEscenario) {

			m_pAsiento = pOrdenUsuario.u.pBicho;
			bool bCorriendo = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
			CGestorEstadosLogicos.TEstadoLogico EstadoLogicoMasIdeal = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			// A non-zero result from VeteABicho counts as failure. In CORRE mode the character
			// runs to the seat.
			int iCogePosFail = m_pComporUsuario.VeteABicho( m_pAsiento, bCorriendo, EstadoLogicoMasIdeal);
			if (iCogePosFail==0) {
				m_pComporUsuario.ActivaIniciativaPropia(true);
				m_Estado = TEstado.ST_YENDO_HASTA_ASIENTO;
			} else {
				// no hemos podido llegar hasta ese asiento
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		} else {
			// no nos han pasado el asiento
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	//------------------------------------------
	private void SientateEnArtillero(CBicho pAsiento) {

		TMsgMeQuieroSentar Params = new TMsgMeQuieroSentar();
		Params.pBicho = m_pBicho;
		// The seat reports refusal through Params.Error. A value of 0 moves to ST_SENTANDOSE to
		// wait for MSG_YA_ESTAS_SENTADO, and any other value ends the action.
		pAsiento.RecibeMensaje((int)TMensaje.MSG_POR_FAVOR_SIENTATE,Params);
		if (Params.Error==0) {
			m_Estado = TEstado.ST_SENTANDOSE;
		} else {
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

    //------------------------------------------
    private void PontePreparadoParaDisparar() {

		m_Estado = TEstado.ST_PREPARADO;
		m_bEstaSentado = true;
    
		Misc.CentraCamaraEnBichoSiEsElActivo(m_pBicho);
	}

	//------------------------------------------
	private void Run_YendoHastaAsiento() {

		// Comprueba si hemos llegado hasta el asiento
		CGestorMovimiento.TEstadoEjec EstadoComporUsuario = m_pComporUsuario.GetEstadoMovimiento();
		if (m_pAsiento!=null) {
			switch (EstadoComporUsuario) {

				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
					// A crouching character first switches to EL_NORMAL. It sits only once that
					// change has completed, in Run_LevantandoseParaSentarse.
					if (m_pBicho.EstaAgachado() == false) {
						SientateEnArtillero(m_pAsiento);
					} else {
						m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
						m_Estado = TEstado.ST_LEVANTANDOSE_PARA_SENTARSE;
					}
					break;

				case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					break;

				default:
					// seguimos esperando
					break;
			}
		} else {
			// paramos y salimos
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	//------------------------------------------
	private void Run_LevantandoseParaSentarse() {

		// The seat may have died while the character stood up, so it is checked again before
		// sitting down.
		if (m_pComporUsuario.GetEstadoMovimiento()==CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO) {
			if (m_pAsiento!=null && m_pAsiento.EstaMuerto()==false) {
				SientateEnArtillero(m_pAsiento);
			} else {
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
	}

	//------------------------------------------
	private void Run_Frenando() {

		// The braking phase ends the action once movement has either finished or failed.
		if (m_pComporUsuario.GetEstadoMovimiento()==CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento()==CGestorMovimiento.TEstadoEjec.STE_FALLADO) {
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	//------------------------------------------
	private void LiberaVars() {
	}

	//------------------------------------------
	private void BorraVars() {

		// These are the inactive defaults used by both Init and loading.
		m_Estado               = TEstado.ST_INACTIVO;
		m_pAsiento             = null;
		m_bEstaSentado         = false;
	}
}
