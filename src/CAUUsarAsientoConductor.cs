/*
 * Drives a character through taking a vehicle's driver seat and then driving it. A sit order makes
 * it walk to the seat, stand up if crouched and request the seat; it enters ST_CONDUCIENDO when
 * the seat sends MSG_YA_ESTAS_SENTADO. While driving, each order becomes a pilot message to the
 * seat: a target point, a stop, or the current key states. Keyboard control is tracked in
 * m_bControladoPorTeclado and signalled to both the sub-interface and the seat on start and on
 * end. IniciaDesactivacion makes the character get up, releases keyboard control if it is held,
 * clears the seat and ends own initiative.
 */
using UnityEngine;


public class CAUUsarAsientoConductor : CAcUsuario {

	/// <summary>
	/// ST_CONDUCIENDO is the only phase in which driving and keyboard orders are accepted.
	/// </summary>
	private enum TEstado {
		ST_INACTIVO = 0,
		ST_YENDO_HASTA_ASIENTO,
		ST_SENTANDOSE,
		ST_LEVANTANDOSE_PARA_SENTARSE,
		ST_FRENANDO,
		ST_CONDUCIENDO
	}
	private TEstado         m_Estado;
	private CBicho          m_pAsiento;
	private bool            m_bEstaSentado;
	/// <summary>
	/// True after the seat has been told to take keyboard control. Each order that starts it is
	/// paired with one release, either by order or on deactivation.
	/// </summary>
	private bool            m_bControladoPorTeclado;

	//-------- METODOS PUBLICOS -----------//

	public CAUUsarAsientoConductor() {}

	//------------------------------------------
	public override void End() {

		if (IsOk()==true) {
			LiberaVars();
			base.End();
		}
	}

	//------------------------------------------
	public override int Init(CMsb pMsb) {

		// Fields are cleared before base.Init. A base result of 0 is passed on as failure, and any
		// other base result gives 1.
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
		// message.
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

			case TOrdenUsuario.Verbo.Val.V_SIENTATE_EN_CONDUCTOR:
				GestionaOrdenSientateEnConductor(pOrdenUsuario);
				break;

			case TOrdenUsuario.Verbo.Val.V_CONDUCE_A_PUNTO:
				// A point order is sent to the seat as a TMsgPilotoGoto. For example, a CORRE
				// order to (10,0,5) sends that position with bVelRapida set to true.
				if (m_bEstaSentado == true && m_Estado == TEstado.ST_CONDUCIENDO) {
					TMsgPilotoGoto iMensaje = new TMsgPilotoGoto();
					iMensaje.vec3DestPos = pOrdenUsuario.u.Pos.Posicion;
					iMensaje.bVelRapida = ( pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE );
					m_pAsiento.RecibeMensaje( (int)TMensaje.MSG_PILOTO_VE_A_POSICION, iMensaje );
				}
				break;

			case TOrdenUsuario.Verbo.Val.V_DEJA_DE_CONDUCIR:
				// The seat is told to stop first, and deactivation then makes the character get
				// up.
				if (m_bEstaSentado == true && m_Estado == TEstado.ST_CONDUCIENDO) {
					m_pAsiento.RecibeMensaje( (int)TMensaje.MSG_PILOTO_QUE_PARES, null );
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}
				break;

			case TOrdenUsuario.Verbo.Val.V_EMPIEZA_CONTROL_POR_TECLADO:
				// A start order is ignored if keyboard control is already on, so this path never
				// notifies the sub-interface or the seat twice in a row.
				if (m_bEstaSentado == true && m_Estado == TEstado.ST_CONDUCIENDO && m_bControladoPorTeclado==false) {
					CSubInterfaz pSubInterfaz = Misc.GetSubInterfaz( m_pBicho );
					pSubInterfaz.NotificaComienzaControlPorTeclado();
					m_pAsiento.RecibeMensaje( (int)TMensaje.MSG_PILOTO_QUE_COJA_CONTROL_TECLADO, null );
					m_bControladoPorTeclado = true;
				}
				break;

			case TOrdenUsuario.Verbo.Val.V_TERMINA_CONTROL_POR_TECLADO:
				// A release is sent only when keyboard control is on, which keeps it matched with
				// an earlier start.
				if (m_bEstaSentado == true && m_Estado == TEstado.ST_CONDUCIENDO && m_bControladoPorTeclado == true) {
					CSubInterfaz pSubInterfaz = Misc.GetSubInterfaz( m_pBicho );
					pSubInterfaz.NotificaFinControlPorTeclado();
					m_pAsiento.RecibeMensaje( (int)TMensaje.MSG_PILOTO_QUE_SUELTE_CONTROL_TECLADO, null );
					m_bControladoPorTeclado = false;
				}
				break;

			case TOrdenUsuario.Verbo.Val.V_CONDUCE_SEGUN_TECLADO:
				// Copies the six key states into TMsgPilotoInfoControl. The order has an effect
				// only while keyboard control is on.
				if (m_bEstaSentado == true && m_bControladoPorTeclado == true && m_Estado == TEstado.ST_CONDUCIENDO) {
					TMsgPilotoInfoControl iMensaje = new TMsgPilotoInfoControl();
					iMensaje.bLeftKey		= pOrdenUsuario.u.InfoControlTeclado.bIzquierda;
					iMensaje.bRightKey		= pOrdenUsuario.u.InfoControlTeclado.bDerecha;
					iMensaje.bUpKey			= pOrdenUsuario.u.InfoControlTeclado.bArriba;
					iMensaje.bDownKey		= pOrdenUsuario.u.InfoControlTeclado.bAbajo;
					iMensaje.bTurbo			= pOrdenUsuario.u.InfoControlTeclado.bTurbo;
					iMensaje.bSuperTurbo	= pOrdenUsuario.u.InfoControlTeclado.bSuperTurbo;
					m_pAsiento.RecibeMensaje( (int)TMensaje.MSG_PILOTO_INFO_CONTROL, iMensaje );
				}
				break;

			case TOrdenUsuario.Verbo.Val.V_INTERIOR_EXTERIOR_VEHICULO:
				CBicho pCentrado;
				// The camera goes to the character when it shares the selected viewer's scene, and
				// otherwise to the interior vehicle holding it.
				if (Misc.TestBichoEnMismoEscenarioQueVisorSel(m_pBicho)==true) {
					pCentrado = m_pBicho;
				} else {
					pCentrado = m_pBicho.GetVehiculoInteriorEnElQueEsta();
				}
				Misc.CentraCamaraEnBicho(pCentrado);
				break;
			default:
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
			// The confirmation moves straight to driving without checking the current phase or the
			// seat.
			case TMensaje.MSG_YA_ESTAS_SENTADO:	// actualiza
				PonteAConducir();
				break;
		}

		return (bDevolver || base.RecibeMensaje(iMensaje, objParam));
	}

	//------------------------------------------
	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario) {

		RecibeOrdenUsuario(pOrdenUsuario);
	}
	//------------------------------------------
	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo=TMotivoDesactivacion.FIN_ACCION) {

		// Undoes what the current phase started. When driving, the character gets up first and
		// keyboard control is released afterwards.
		switch (m_Estado) {
			case TEstado.ST_YENDO_HASTA_ASIENTO:
				m_pComporUsuario.Para();
				break;
			case TEstado.ST_CONDUCIENDO:
				if (m_bEstaSentado==true) {
					m_pAsiento.RecibeMensaje((int)TMensaje.MSG_LEVANTARTE,null);
					m_bEstaSentado = false;
				}
				// Por si estaba controlado por el teclado
				if (m_bControladoPorTeclado==true) {
					// The flag is cleared even when no sub-interface is returned. The seat then
					// receives no release message, but the next drive starts with keyboard control
					// off.
					m_bControladoPorTeclado = false;
					CSubInterfaz pSubInterfaz = Misc.GetSubInterfazSiEsElActivo( m_pBicho );
					if (pSubInterfaz!=null) {
						pSubInterfaz.NotificaFinControlPorTeclado();
						m_pAsiento.RecibeMensaje( (int)TMensaje.MSG_PILOTO_QUE_SUELTE_CONTROL_TECLADO, null );
					}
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

		// Teleporting is refused while walking to the seat, while sitting down and while driving.
		return (m_Estado!=TEstado.ST_SENTANDOSE && m_Estado!=TEstado.ST_YENDO_HASTA_ASIENTO && m_Estado!=TEstado.ST_CONDUCIENDO);
	}

	//------------------------------------------
	public override IdAU.Val GetId() {
		return IdAU.Val.ID_AU_USAR_ASIENTO_CONDUCTOR;
	}

	//------------------------------------------
	public override void RellenaInfoAliado(TInfoAliado pInfoAliado) {

		// The bit is set while the character is free to take a seat. It is cleared while the
		// character is sitting down or driving.
		if (m_Estado!=TEstado.ST_SENTANDOSE && m_Estado!=TEstado.ST_CONDUCIENDO) {
			pInfoAliado.FlagsPuedeUsar.Set(8192u);
		} else {
			pInfoAliado.FlagsPuedeUsar.Clear(8192u);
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
			// The save layout places the keyboard flag before the seated flag. Reading and writing
			// must keep this order.
			m_Estado                = (TEstado)		_pRW.savType((byte)m_Estado);
			m_pAsiento              = _pRW.savPtr( m_pAsiento );
			m_bControladoPorTeclado	= _pRW.savType( m_bControladoPorTeclado );
			m_bEstaSentado          = _pRW.savType( m_bEstaSentado );
		}

		return 0;
	}


	//-------- METODOS PRIVADOS -----------//

	//------------------------------------------
	private void GestionaOrdenSientateEnConductor(TOrdenUsuario pOrdenUsuario) {

		CBicho pAsiento = pOrdenUsuario.u.pBicho;
		// A sit order needs a seat, no current seat, and the same scene number. A non-zero result
		// from VeteABicho also ends the action.
		if (pAsiento!=null && m_bEstaSentado==false && pAsiento.m_nEscenario==m_pBicho.m_nEscenario) {

			m_pAsiento = pOrdenUsuario.u.pBicho;
			bool bCorriendo = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
			CGestorEstadosLogicos.TEstadoLogico EstadoLogicoMasIdeal = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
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
	private void SientateEnConductor(CBicho pAsiento) {

		TMsgMeQuieroSentar Params = new TMsgMeQuieroSentar();
		Params.pBicho = m_pBicho;
		// The seat reports refusal through Params.Error. A value of 0 waits in ST_SENTANDOSE for
		// the confirmation, and any other value ends the action.
		pAsiento.RecibeMensaje((int)TMensaje.MSG_POR_FAVOR_SIENTATE,Params);
		if (Params.Error==0) {
			m_Estado = TEstado.ST_SENTANDOSE;
		} else {
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	//------------------------------------------
	private void PonteAConducir() {

		// If a sub-interface is returned, keyboard control starts at once and the camera centres
		// on the driver. Otherwise the character is seated with keyboard control off, and a later
		// V_EMPIEZA_CONTROL_POR_TECLADO can start it.
		m_Estado = TEstado.ST_CONDUCIENDO;
		m_bEstaSentado = true;

		// Como estamos en un vehículo, he copiado el comportamiento que todos los vehiculos tienen SUBVEH_CONTINUOUS_CONTROL
		CSubInterfaz pSubInterfaz = Misc.GetSubInterfazSiEsElActivo( m_pBicho );
		if (pSubInterfaz!=null) {
			pSubInterfaz.NotificaComienzaControlPorTeclado();
			m_pAsiento.RecibeMensaje( (int)TMensaje.MSG_PILOTO_QUE_COJA_CONTROL_TECLADO, null );
			m_bControladoPorTeclado = true;

			// Como uso la cámara dinámica que va enfocando al bicho seleccionado, para que se enfoque
			Misc.CentraCamaraEnBicho(m_pBicho);
		}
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
						SientateEnConductor(m_pAsiento);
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

		// The character sits once the stand-up has finished and the seat is still set and alive.
		// Until then this check repeats on every Run.
		if (m_pComporUsuario.GetEstadoMovimiento()==CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO && m_pAsiento!=null && m_pAsiento.EstaMuerto()==false) {
			SientateEnConductor(m_pAsiento);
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

		// All four fields are reset to the inactive defaults used by both Init and loading.
		m_Estado               = TEstado.ST_INACTIVO;
		m_pAsiento             = null;
		m_bEstaSentado         = false;
		m_bControladoPorTeclado = false;
	}
}
