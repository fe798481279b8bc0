/*
 * Walks a character to an elevator, turns it to face the elevator, boards it and passes up and
 * down orders while inside. A use order stores the elevator and starts the walk. On arrival, Run
 * boards if the character is facing the elevator within ANG_MARGEN_ENCARARSE, or else turns first
 * and boards once the turn completes. While inside and stopped, up and down orders send a message
 * to the elevator and wait until its motor loses movement initiative. For inter-scenario
 * elevators, keyboard-control notifications are sent when boarding and when leaving.
 * IniciaDesactivacion stops movement, clears state and drops the queued sequence unless the user
 * asked for the deactivation.
 */
using UnityEngine;

public class CAUUsarAscensor : CAcUsuario
{
/// <summary>
/// DENTRO_ASCENSOR_QUIETO is the only state that accepts up, down and exit orders. Both inside
/// states block deactivation.
/// </summary>
private enum TEstado
	{
		INACTIVA,
		YENDO_A_ASCENSOR,
		DENTRO_ASCENSOR_QUIETO,
		DENTRO_ASCENSOR_MOVIENDOSE,
		GIRANDO_HACIA_ASCENSOR,
		FRENANDO,
	};

	/// <summary>
	/// Angular tolerance passed to Misc.CompruebaEstaEncaradoABicho when deciding whether to turn
	/// before boarding.
	/// </summary>
	private const float ANG_MARGEN_ENCARARSE = 2f;

	//VARIABLES=====================================================================
	
	private TEstado      m_uEstado;
	/// <summary>
	/// Elevator taken from the use order. It is set to null on every deactivation.
	/// </summary>
	private CBicho       m_pAscensor;
	
	//METODOS======================================================================
	//PUBLICOS-----------------------------------------------------------------------
	public              CAUUsarAscensor ()
	{}
	
	public override void End()
	{
		if ( IsOk() )
		{
			LiberaVars();
			base.End();
		}
	}

	public override int Init( CMsb pMsb )
	{
		// Fields are cleared before base initialisation, so a failed Init still leaves the action
		// INACTIVA.
		BorraVars();
		int iRes = Base.RET_FAIL;
		if ( base.Init( pMsb ) == Base.RET_OK )
			iRes = Base.RET_OK;
		return iRes;
	}
	
	//Se intenta atachar a un bicho
	public override int Attach( CBicho pBicho, CComporUsuario pComporUsuario )
	{
		return base.Attach( pBicho, pComporUsuario);
	}

	//Ejecución CICLICA DE LA CLASE.
	public override void Run()
	{
		base.Run();
		switch( m_uEstado  )
		{
		case TEstado.YENDO_A_ASCENSOR:
			Run_YendoAAscensor();
			break;

		case TEstado.DENTRO_ASCENSOR_QUIETO:
			Run_DentroAscensorQuieto();
			break;

		case TEstado.DENTRO_ASCENSOR_MOVIENDOSE:
			Run_DentroAscensorMoviendose();
			break;

		case TEstado.GIRANDO_HACIA_ASCENSOR:
			Run_GirandoHaciaAscensor();
			break;

		case TEstado.FRENANDO:
			Run_Frenando();
			break;
		}
	}
	
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool Resultado = true;
		switch( pOrdenUsuario.m_Verbo )
		{
		case TOrdenUsuario.Verbo.Val.V_USA_ASCENSOR:
			GestionaVerboUsaAscensor( pOrdenUsuario );
			break;

		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
			// A stop order only matters while walking. It brakes in EL_NORMAL and ends the action
			// at once otherwise.
			if (m_uEstado == TEstado.YENDO_A_ASCENSOR)
			{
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
			break;

		case TOrdenUsuario.Verbo.Val.V_SUBE_ASCENSOR:
			GestionaOrdenSubeAscensor(pOrdenUsuario); 
			break;

		case TOrdenUsuario.Verbo.Val.V_BAJA_ASCENSOR:
			GestionaOrdenBajaAscensor( pOrdenUsuario );
			break;
		case TOrdenUsuario.Verbo.Val.V_SAL_DE_VEHICULO:
			GestionaOrdenSalirDeAscensor( pOrdenUsuario );
			break;

		default:
			Resultado = false;
			break;
		}
		return Resultado;
	}
	
	public override void IniciaActivacionPorOrdenUsuario( TOrdenUsuario pOrdenUsuario )
	{
		RecibeOrdenUsuario( pOrdenUsuario );
	}
	

   
	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		// The end-of-keyboard-control notification is sent before the state is reset, and only
		// when the character is stopped inside an inter-scenario elevator.
		m_pComporUsuario.Para();
		if (m_uEstado == TEstado.DENTRO_ASCENSOR_QUIETO && m_pBicho.GetBichoHabitaculoEnElQueEsta() != null && m_pBicho.GetBichoHabitaculoEnElQueEsta().GetTipoBicho()== TipoBicho.TPB_ASCENSOR_INTERESCENARIOS)
        {
			Globals.g_pJuego.GetSupraInterfaz().NotificaFinControlPorTeclado(m_pBicho);
        }
		m_uEstado = TEstado.INACTIVA;
		m_pAscensor = null;
		m_pComporUsuario.ActivaIniciativaPropia( false );

		// The queued sequence is kept when the user asked for the deactivation and dropped for any
		// other reason.
		if (Motivo != TMotivoDesactivacion.USUARIO_LO_PIDE)
		{
			m_pComporUsuario.QuitaSecuencia();
		}
	}
	
	public override bool CompruebaEstasActiva()
	{
		return (m_uEstado != TEstado.INACTIVA);
	}
	
	public override bool CompruebaPuedesSerDesactivada()
	{
		// Blocks deactivation while inside the elevator, whether it is moving or stopped.
		return m_uEstado != TEstado.DENTRO_ASCENSOR_QUIETO && m_uEstado != TEstado.DENTRO_ASCENSOR_MOVIENDOSE;
	}
	
	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_USAR_ASCENSOR;
	}
	
	public override void RellenaInfoAliado( TInfoAliado pInfoAliado )
	{
		base.RellenaInfoAliado( pInfoAliado );  
	}

	// SAVEGAME
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// On load, fields are cleared first, so they stay at their initial values if IsOk
			// fails.
			BorraVars();
		}

		base.Serialise(_pRW);

		if (IsOk())
		{
			// Save and load must use this same order: state as a byte, then the elevator
			// reference.
			m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
			m_pAscensor = _pRW.savPtr(m_pAscensor);

		}
		return Base.RET_OK;
	}

	//PRIVADOS-----------------------------------------------------------------------
	//Función para comprobar si se puede usar un ascensor... 
	private bool PuedoUsarAscensor()
	{
		bool bOk = false;

		// Returns true only outside the elevator, with an elevator chosen that is not moving by
		// its own initiative. A null elevator or either inside state gives false.
		switch(m_uEstado)
		{

		case TEstado.INACTIVA:
		case TEstado.YENDO_A_ASCENSOR:
		case TEstado.FRENANDO:
		case TEstado.GIRANDO_HACIA_ASCENSOR:
			{
				if (m_pAscensor != null)
				{
					if (!m_pAscensor.GetMotor().TengoIniciativaMovimiento())
						bOk = true;
				}
				break;
			}
		}

		return bOk;
	}

	//Comportamiento
	private void Run_YendoAAscensor()
	{
		// This is checked every cycle, so an elevator that starts moving aborts the approach.
		if ( PuedoUsarAscensor() == false )
		{
			IniciaDesactivacion();
			return;
		}

		CGestorMovimiento.TEstadoEjec uEstado = m_pComporUsuario.GetEstadoMovimiento();
		switch( uEstado)
		{
		  case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			  // On arrival, the character boards directly when already facing the elevator.
			  // Otherwise it turns towards the elevator's position and boards from
			  // Run_GirandoHaciaAscensor.
			  if (Misc.CompruebaEstaEncaradoABicho( m_pBicho, m_pAscensor, ANG_MARGEN_ENCARARSE ) )
			  {
				  Pri_EntraEnAscensor();
			  }
			  else
			  {
				  m_pComporUsuario.EncaraHaciaPosicion( m_pAscensor.GetpDescPos() );
				  m_uEstado = TEstado.GIRANDO_HACIA_ASCENSOR;
			  }
			  break;
		  case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			  IniciaDesactivacion();
			  break;
        }
	}
	

	//Comportamiento
	private void Run_DentroAscensorQuieto()
	{
	}

	//Cuando va frenando
	private void Run_Frenando()
	{
		if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
		{
            IniciaDesactivacion();
        }
	}
	
	//En ascensor esperando
	private void Run_DentroAscensorMoviendose()
	{
		// Polls the elevator the character is currently inside, not m_pAscensor, and returns to
		// the stopped state once its motor gives up movement initiative.
		if (!m_pBicho.GetBichoHabitaculoEnElQueEsta().GetMotor().TengoIniciativaMovimiento())
		{
			m_uEstado = TEstado.DENTRO_ASCENSOR_QUIETO;
		}
	}
	
	//Comportamiento
	private void Run_GirandoHaciaAscensor()
	{
		// After the turn, usability is checked again before boarding. A turn that never completes
		// leaves the action waiting in this state.
		if ( m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO )
		{
			if ( PuedoUsarAscensor() )
			{
				Pri_EntraEnAscensor();
			}
			else
			{
				IniciaDesactivacion();
			}
		}
	}


	// ORDENES USUARIOS------------------------------------------
	private void GestionaVerboUsaAscensor( TOrdenUsuario pOrdenUsuario )
	{
		// Null targets and orders given while inside are ignored. A new order while walking
		// replaces the target and restarts the walk.
		if (pOrdenUsuario.u.pBicho == null)
			return;

		if ( m_uEstado == TEstado.DENTRO_ASCENSOR_QUIETO )
			return;
		if ( m_uEstado == TEstado.DENTRO_ASCENSOR_MOVIENDOSE ) 
			return;

		m_pComporUsuario.ActivaIniciativaPropia( true );
		
		bool bCorre = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
		m_pAscensor = pOrdenUsuario.u.pBicho;

		CGestorEstadosLogicos.TEstadoLogico eEstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
		// A refused walk gives negative feedback but does not deactivate, so the earlier state and
		// the new m_pAscensor are kept.
		if (m_pComporUsuario.VeteABicho(m_pAscensor, bCorre, eEstadoLogico, TTipoUso.USO_VEHICULO) == Base.RET_OK)
		{
			PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
			m_uEstado = TEstado.YENDO_A_ASCENSOR;
		}
		else
		{
			PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
		}
	}

	void GestionaOrdenSalirDeAscensor( TOrdenUsuario pOrdenUsuario)
	{
		// Exit works only while stopped inside. The keyboard-control notification comes before
		// Salir, and if Salir fails the character stays inside with negative feedback.
		if ( m_uEstado == TEstado.DENTRO_ASCENSOR_QUIETO )
		{
			TTipoSalida uTipoSalida = m_pBicho.EstaPreferentementeAgachado() ? TTipoSalida.TS_AGACHADO : TTipoSalida.TS_DEPIE;
			if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null && m_pBicho.GetBichoHabitaculoEnElQueEsta().GetTipoBicho() == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS)
			{
				Globals.g_pJuego.GetSupraInterfaz().NotificaFinControlPorTeclado(m_pBicho);
			}
			if ( m_pBicho.GetUsaHab().Salir( uTipoSalida ) )
			{
				PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA );
				IniciaDesactivacion();
			}
			else
			{
				PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
			}
		}
	}

	private void GestionaOrdenSubeAscensor(TOrdenUsuario pOrdenUsuario)
	{
		if ( m_uEstado == TEstado.DENTRO_ASCENSOR_QUIETO )
		{
			PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
			// Message 27 goes to the elevator, and the state becomes moving until
			// Run_DentroAscensorMoviendose sees the motor stop.
			m_pAscensor.RecibeMensaje( 27, null );
			m_uEstado = TEstado.DENTRO_ASCENSOR_MOVIENDOSE;
		}
	}

	private void GestionaOrdenBajaAscensor(TOrdenUsuario pOrdenUsuario)
	{
		if ( m_uEstado == TEstado.DENTRO_ASCENSOR_QUIETO )
		{
			PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
			// Message 28 goes to the elevator. It follows the same moving-state handling as the up
			// order.
			m_pAscensor.RecibeMensaje( 28, null );
			m_uEstado = TEstado.DENTRO_ASCENSOR_MOVIENDOSE;
		}
	}

	// OTRAS FUNCIONES INTERNAS----------------------------------

	private void Pri_EntraEnAscensor()
	{
		// Boarding an inter-scenario elevator starts keyboard control for this character. Failing
		// to board deactivates the action.
		if ( m_pBicho.GetUsaHab().Entrar( m_pAscensor ) == true )
		{
			if (m_pAscensor.GetTipoBicho() == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS)
			{
				Globals.g_pJuego.GetSupraInterfaz().NotificaComienzaControlPorTeclado(m_pBicho);
			}
			m_uEstado = TEstado.DENTRO_ASCENSOR_QUIETO;
		}
		else
		{
			IniciaDesactivacion();
		}
	}

	private void BorraVars()
	{
		// Initial state, used by Init and by loading.
		m_uEstado       = TEstado.INACTIVA;
		m_pAscensor     = null;
	}

	private void LiberaVars()
	{}
};
