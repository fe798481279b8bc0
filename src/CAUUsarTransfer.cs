/*
 * Drives a character through a transfer object whose TInfoPuerta data picks the route, as a small
 * state machine. A V_USA_TRANSFER order sets the target and enters YENDO_A_TRANSFERIRSE. Each Run
 * tick then polls the movement state of m_pComporUsuario to move on: it may crouch, change scene
 * and stand up again. The scene-change step runs at most once per activation, guarded by
 * m_bYaHeCambiadoDeEscenario. IniciaDesactivacion clears the target and flags and returns to
 * INACTIVA, which CompruebaEstasActiva reports as inactive.
 */
using UnityEngine;


public class CAUUsarTransfer : CAcUsuario
{
	public override void End()
	{
		// Only a successfully initialised action releases its vars and calls the base End;
		// otherwise End does nothing.
		if(IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public override int Init(CMsb pMsb)
	{
		int nRes = 0;

		// Fields are reset before base.Init, so the action starts INACTIVA even when init fails
		// and 0 is returned.
		BorraVars();

		base.Init(pMsb);
		if(IsOk()==false)
			return 0;

		return nRes;
	}

	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		BorraVars();

		base.Attach(pBicho, pComporUsuario);

		return 0;
	}

	public override void Run()
	{
		base.Run();

        // INACTIVA has no case, so an idle action only runs the base logic.
        switch (m_uEstado)
        {
			case TEstado.YENDO_A_TRANSFERIRSE:				Run_YendoATransferirme(); break;
			case TEstado.FRENANDO:							Run_Frenando(); break;
			case TEstado.AGACHANDOSE_PARA_ENTRAR:			Run_AgachandoseParaEntrar(); break;
			case TEstado.LEVANTANDOSE_AL_FINAL:				Run_LevantandoseAlFinal(); break;
		}

	}

	/// <summary>
	/// Returns true for V_USA_TRANSFER and V_DEJA_DE_IR even when the stop order is ignored because
	/// the action is not approaching. Every other verb returns false.
	/// </summary>
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool bAceptada = true;

		switch (pOrdenUsuario.m_Verbo)
        {
			case TOrdenUsuario.Verbo.Val.V_USA_TRANSFER: GestionaOrdenUsaTransfer(pOrdenUsuario); break;
			case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
				if(m_uEstado==TEstado.YENDO_A_TRANSFERIRSE)
				{
					// Only in EL_NORMAL does it brake and wait in FRENANDO for the movement to
					// finish. In any other logical state the action ends at once.
					if(m_pBicho.GetGEL().GetEstadoLogico()==CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
					{
						m_uEstado = TEstado.FRENANDO;
						m_pComporUsuario.Frena();
					}
					else
					{
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					}
				}
			break;
			default: bAceptada = false; break;
        }

		return bAceptada;
	}

	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
		// Activation reuses the order dispatcher; whether the order was accepted is discarded.
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		m_pComporUsuario.Para();
		m_pBichoTransfer = null;
        m_uEstado = TEstado.INACTIVA;

        // Undoes the ActivaIniciativaPropia(true) set when a transfer order starts.
        m_pComporUsuario.ActivaIniciativaPropia(false);

        m_bLevantarseAlFinal = false;
        m_bYaHeCambiadoDeEscenario = false;
	}

	public override bool CompruebaEstasActiva()
    {
		return (m_uEstado!=TEstado.INACTIVA);
	}

	/// <summary>
	/// Always true: this action never refuses deactivation.
	/// </summary>
	public override bool CompruebaPuedesSerDesactivada()
	{
        bool bPuede = true;

        return bPuede;
	}

	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_USAR_TRANSFER;
	}

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
		base.RellenaInfoAliado(pInfoAliado);

		pInfoAliado.FlagsPuedeUsar.Set((uint)TInfoAliado.TFlagsPuedeUsar.PU_TRANSFER);
    }

	public override int Serialise(ISavRW _pRW)
	{
		if(_pRW.IsReading())
		{
			// Clearing first leaves defaults in place if IsOk fails after base.Serialise and
			// nothing is read.
			BorraVars();
		}

		base.Serialise(_pRW);
		if(IsOk())
		{
			// Read and write must keep this order: state as a byte, the two flags, then the target
			// pointer.
			m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
			m_bLevantarseAlFinal = _pRW.savType(m_bLevantarseAlFinal);
			m_bYaHeCambiadoDeEscenario = _pRW.savType(m_bYaHeCambiadoDeEscenario);
			m_pBichoTransfer = _pRW.savPtr(m_pBichoTransfer);
		}

		return 0;
	}

	void Run_YendoATransferirme()
    {
		CGestorMovimiento.TEstadoEjec  eEstado = m_pComporUsuario.GetEstadoMovimiento();

		if(m_pBichoTransfer!=null)
        {
			// Como es un transfer, aunque no hayamos llegado a donde queriamos, es posible que al atravesarlo nos demos por cumplidos.
			TInfoPuerta pInfoPuerta = (TInfoPuerta)m_pBichoTransfer.GetInfoEspecial();
			// If the door's destination scene already equals the character's scene, the character
			// has crossed. Scene handling then runs before the movement reports STE_CUMPLIDO, and
			// the once-only flag stops it from repeating each tick.
			if(pInfoPuerta!=null && pInfoPuerta.GetEscenarioDestino()==m_pBicho.m_nEscenario)
			{
				GestionaCambioDeEscenario(m_pBichoTransfer);
			}

			switch(eEstado)
			{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				pInfoPuerta = (TInfoPuerta)m_pBichoTransfer.GetInfoEspecial();
				if(pInfoPuerta!=null)
				{
					int nModoEntrada = pInfoPuerta.GetModoAlEntrar();

					// Modes 2 and 4 finish here on arrival: scene handling, then deactivation.
					if(nModoEntrada==2 || nModoEntrada==4)
					{
						GestionaCambioDeEscenario(m_pBichoTransfer);
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					}
					else if(pInfoPuerta.SoloPasanCanijos() && m_pBicho.EstaAgachado()==false)
					{
						// A SoloPasanCanijos door reached while standing: stop, switch to
						// EL_AGACHADO and remember to stand up after the scene change.
						m_pComporUsuario.Para();
						m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO);
						m_bLevantarseAlFinal = true;
						m_uEstado = TEstado.AGACHANDOSE_PARA_ENTRAR;

						// Normalmente no nos agachamos para nada, pero para acceder a esta puerta nos tenemos que poner en cuclillas.
						// Como no es lo normal, le ponemos una flag para que la animación se vea mejor.
						m_pBicho.PonFlagPreferentementeAgachado();
					}
					else
					{
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					}
				}
				
	            break;
	        // Any movement state other than STE_CUMPLIDO or STE_FALLADO just waits for a later
	        // tick.
	        case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
	        	IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION); 
				break;
			}
		}
		else
        {
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}

		return;
	}

	void Run_Frenando()
    {	
		// Braking ends whether the movement completed or failed.
		if(m_pComporUsuario.GetEstadoMovimiento()==CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento()==CGestorMovimiento.TEstadoEjec.STE_FALLADO)
        {
        	IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
	}

	void Run_LevantandoseAlFinal()
    {
		CGestorMovimiento.TEstadoEjec  eEstado = m_pComporUsuario.GetEstadoMovimiento();

		if(eEstado==CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || eEstado==CGestorMovimiento.TEstadoEjec.STE_FALLADO)
        {
			// The completion sound plays only once the character has stood up after a crouched
			// entry.
			PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	void Run_AgachandoseParaEntrar()
    {
		CGestorMovimiento.TEstadoEjec  eEstado = m_pComporUsuario.GetEstadoMovimiento();

		switch(eEstado)
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			// After crouching, LogicTransfer does the move. Because m_bLevantarseAlFinal is set,
			// scene handling then enters LEVANTANDOSE_AL_FINAL if the character is still crouched.
			if(TransferBicho(m_pBichoTransfer))
	        {
				GestionaCambioDeEscenario(m_pBichoTransfer);
			}
			else
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO: IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION); break;
		}
	}

	void GestionaOrdenUsaTransfer(TOrdenUsuario pOrdenUsuario)
    {
		bool bDebeCorrer = false;
		// Only the CORRE mode makes the character run; every other mode walks.
		if(pOrdenUsuario.m_Modo==TOrdenUsuario.Modo.Val.CORRE)
			bDebeCorrer = true;

		m_pBichoTransfer = pOrdenUsuario.u.pBicho;

		if(m_pBichoTransfer!=null)
        {
			m_pComporUsuario.ActivaIniciativaPropia(true);
			CGestorEstadosLogicos.TEstadoLogico nEstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			
			TInfoPuerta pInfoPuerta = (TInfoPuerta)m_pBichoTransfer.GetInfoEspecial();

			bool bPasaCanijos = false;

			// Outside both invulnerability modes the door must be neither sealed nor blocked. In
			// either mode any door with TInfoPuerta data passes.
			if(!Globals.g_pJuego.IsInvulnerable() && !Globals.g_pJuego.IsInvulnerableProtas())
			{
				if(pInfoPuerta!=null)
				{
					if(	!pInfoPuerta.EstaSellada() && !pInfoPuerta.EstaBloqueado())
						bPasaCanijos = true;
				}
			}
			else if(pInfoPuerta!=null)
				bPasaCanijos = true;

			if(bPasaCanijos)
			{
				// pInfoPuerta is checked for null on both paths before bPasaCanijos is set.
				int nModoAlEntrar = pInfoPuerta.GetModoAlEntrar();
				// Modes 2 and 4 and crouch-only doors approach with VeteABicho and USO_APROXIMAR;
				// all other doors go through PasaPorTransfer. A return of 0 is treated as success,
				// and anything else ends the action. Modes 2 and 4 play no TS_EMPEZAR effect.
				if(nModoAlEntrar==2 || nModoAlEntrar==4)
				{
					if(m_pComporUsuario.VeteABicho(m_pBichoTransfer,
						bDebeCorrer,
						nEstadoLogico,
						TTipoUso.USO_APROXIMAR
						)==0)
					{
						m_uEstado = TEstado.YENDO_A_TRANSFERIRSE;
					}
					else
					{
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					}
				}
				else if(pInfoPuerta.SoloSePasaAgachado() && m_pBicho.EstaAgachado()==false)
				{
					if(m_pComporUsuario.VeteABicho(m_pBichoTransfer,
							bDebeCorrer,
							nEstadoLogico,
							TTipoUso.USO_APROXIMAR
							)==0)
					{
						m_uEstado = TEstado.YENDO_A_TRANSFERIRSE;
						PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
					}
					else
					{
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					}
				}
				else
				{
					if(m_pComporUsuario.PasaPorTransfer(m_pBichoTransfer,
							bDebeCorrer,
							nEstadoLogico)==0)
					{
						m_uEstado = TEstado.YENDO_A_TRANSFERIRSE;
						PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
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

	void GestionaCambioDeEscenario(CBicho pBichoTransfer)
    {
		if(pBichoTransfer!=null)
        {
			// The flag makes the scene change run at most once per activation. IniciaDesactivacion
			// and BorraVars clear it.
			if(m_bYaHeCambiadoDeEscenario==false)
			{
				TInfoPuerta pInfoPuerta = (TInfoPuerta)pBichoTransfer.GetInfoEspecial();
				TVector3 vPosDestinoPropio = new TVector3(pInfoPuerta.GetPosDestino().x,pInfoPuerta.GetPosDestino().y,pInfoPuerta.GetPosDestino().z);

				if(pInfoPuerta!=null)
				{

					switch(pInfoPuerta.GetModoAlEntrar())
					{
					case 2:
							// Mode 2 transfers only when ModoBucearValido returns non-null. It
							// fixes the character at the destination in FST_BUCEANDO and starts
							// diving.
							if(m_pBicho.GetMotor().ModoBucearValido(pInfoPuerta.GetPosDestino(), pInfoPuerta.GetEscenarioDestino())!=null)
							{
								m_pBicho.GetMotor().Transfer(pInfoPuerta.GetSectorDestino(), pInfoPuerta.GetPosDestino(), pInfoPuerta.GetAnguloDestino(), true /*Fijar*/, CBicho.TEstadoFisico.FST_BUCEANDO);

								m_pComporUsuario.EmpiezaABucear();

								TAngulo rAngulo = new TAngulo();
								rAngulo.SetGrados(3.0f);
							}
							break;

					case 4:
						// Mode 4 passes a fresh TVector3 built from the destination by ref, so the
						// door's own position is not handed over. It transfers in FST_NADANDO.
						if(m_pBicho.GetMotor().ModoNadarValido(ref vPosDestinoPropio, pInfoPuerta.GetEscenarioDestino())!=null)
						{
							m_pBicho.GetMotor().Transfer(pInfoPuerta.GetSectorDestino(), pInfoPuerta.GetPosDestino(), pInfoPuerta.GetAnguloDestino(), true /*Fijar*/, CBicho.TEstadoFisico.FST_NADANDO);
						}
						break;

					default:
						// Other modes put the character back in the visible list, and stand it up
						// if it crouched for this door.
						Pri_HazVisible(true);

						if(m_bLevantarseAlFinal && m_pBicho.EstaAgachado())
						{
							m_uEstado = TEstado.LEVANTANDOSE_AL_FINAL;
							m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
							m_pBicho.QuitaFlagPreferentementeAgachado();
							// No salimos aun. Seguimos hasta que nos levantemos.
						}

						break;
					}

					// Camera handling and the once-only flag apply whenever door info exists, even
					// if the mode 2 or 4 validity check failed.
					Misc.GestionaCamaraAlTransferir(m_pBicho, pBichoTransfer, false);


					m_bYaHeCambiadoDeEscenario = true;
				}
				else
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
		else
        {
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	/// <summary>
	/// Returns false for a null target or when LogicTransfer refuses.
	/// </summary>
	bool TransferBicho(CBicho pBichoTransfer)
    {
		bool bTransferido = false;

		if(pBichoTransfer!=null)
        {
			bTransferido = m_pBicho.LogicTransfer(pBichoTransfer);
		}

		return bTransferido;
	}

	/// <summary>
	/// Serialise stores this as a byte, so reordering the values changes what saved data means.
	/// </summary>
	enum TEstado
    {
		INACTIVA,
        YENDO_A_TRANSFERIRSE,
        AGACHANDOSE_PARA_ENTRAR,
        LEVANTANDOSE_AL_FINAL,
        FRENANDO,
    }

	TEstado m_uEstado;

	bool m_bLevantarseAlFinal;
	bool m_bYaHeCambiadoDeEscenario;
	CBicho m_pBichoTransfer;

    private void Pri_HazVisible(bool bHacerVisible)
    {
		if(bHacerVisible)
        {
			// Checks the FL_LISTA_VISI bit first, so the world list is only touched when
			// membership actually changes.
			if((m_pBicho.GetFlagsListas() & (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_VISI)==0)
			{
				Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_VISI, true);
			}
		}
		else
        {
			if((m_pBicho.GetFlagsListas() & (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_VISI)!=0)
			{
				Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_VISI, true);
			}
		}
    }

	void BorraVars()
    {
		// Used by Init, Attach and Serialise when reading, so each starts from INACTIVA with no
		// target.
		m_pBichoTransfer = null;
        m_uEstado = TEstado.INACTIVA;
        m_bLevantarseAlFinal = false;
        m_bYaHeCambiadoDeEscenario = false;
	}
	
	void LiberaVars()
    {
		
	}
}
