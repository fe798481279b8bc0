/*
 * Drives a character to a static weapon, mounts it and passes fire orders to it, using a state
 * machine that Run advances once per cycle. A use order stores the weapon and starts a walk
 * towards it. Run then polls the movement state and, on arrival, mounts at once or first stands up
 * if crouched. While mounted, fire orders are checked against the weapon's vehicle type and the
 * ally's range before being sent to the weapon as messages. A flag set by a fire order and cleared
 * by the weapon's finished-shot message keeps the action from being deactivated mid-shot.
 * IniciaDesactivacion is the common exit: it dismounts if mounted, drops own initiative and
 * forgets the weapon.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// class CAUUsarArmaEstatica
//
// Función: acción usuario para usar un arma estática
//-----------------------------------------------------------------------------

public class CAUUsarArmaEstatica : CAcUsuario
{
	/// <summary>
	/// INACTIVA is the only state CompruebaEstasActiva reports as inactive. EN_ARMA has no Run
	/// handler, so while mounted the action only reacts to orders and messages.
	/// </summary>
	private enum TEstado
	{
		INACTIVA,
		YENDO_A_ARMA,
		EN_ARMA,
		LEVANTANDOSE_PARA_USAR_ARMA,
		FRENANDO
	};

   
	//VARIABLES=====================================================================
	private TEstado      m_uEstado;
	/// <summary>
	/// Weapon being approached or used, taken from the use order. Every deactivation sets it back
	/// to null, and the Run handlers deactivate when it is null or dead.
	/// </summary>
	private CBicho       m_pArmaEstatica;
   
	/// <summary>
	/// Set after a fire-at-character order is forwarded and cleared by MSG_DISPARO_TERMINADO. While
	/// it is true and the character is mounted, CompruebaPuedesSerDesactivada returns false and a
	/// stop order goes to the weapon instead of dismounting.
	/// </summary>
	private bool m_bEsperandoFinDisparo;


	//METODOS======================================================================
	//PUBLICOS-----------------------------------------------------------------------
	public              CAUUsarArmaEstatica ()
	{}
	
	public override void End()
	{
		// Release and base cleanup happen only when IsOk reports a valid object.
		if ( IsOk() )
		{
			LiberaVars();
			base.End();
		}
	}

	public override int Init( CMsb pMsb )
	{
		// Fields are reset before base initialisation, so the object is INACTIVA even when Init
		// returns RET_FAIL.
		BorraVars();
		
		int iRes = Base.RET_FAIL;
      
		if ( base.Init( pMsb ) == Base.RET_OK )
			iRes = Base.RET_OK;
		
		return iRes;
	}
	
	//Se intenta atachar a un bicho
	public override int Attach( CBicho pBicho, CComporUsuario pComporUsuario )
	{
		return base.Attach( pBicho, pComporUsuario );
	}

	//Ejecución CICLICA DE LA CLASE.
	public override void Run()
	{
		base.Run();

		// INACTIVA and EN_ARMA have no per-cycle work and fall through the switch.
		switch ( m_uEstado  )
		{
		case TEstado.LEVANTANDOSE_PARA_USAR_ARMA: 
			Run_LevantandoseParaUsarArma();
			break;
		case TEstado.YENDO_A_ARMA:
			Run_YendoAArma();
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
		case TOrdenUsuario.Verbo.Val.V_USA_ARMA_ESTATICA:
			// Ignored while mounted, so repeating the use order does not restart the approach.
			if ( m_uEstado != TEstado.EN_ARMA )
			   GestionaOrdenUsarArmaEstatica( pOrdenUsuario );
			break;

		case TOrdenUsuario.Verbo.Val.V_ARMA_ESTATICA_DISPARA_BICHO:
			GestionaOrdenArmaEstaticaDisparaABicho( pOrdenUsuario );
			break;

		case TOrdenUsuario.Verbo.Val.V_ARMA_ESTATICA_DISPARA_POSICION:
			GestionaOrdenArmaEstaticaDisparaAPosicion( pOrdenUsuario );
			break;

		case TOrdenUsuario.Verbo.Val.V_SAL_DE_VEHICULO:
            IniciaDesactivacion();
			break;

		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
			// A stop order while walking brakes and waits in FRENANDO only if the logical state is
			// EL_NORMAL. In any other logical state the action ends at once.
			if (m_uEstado == TEstado.YENDO_A_ARMA)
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
			else if (m_uEstado == TEstado.EN_ARMA)
			{
				// With a shot pending, the stop order is passed to the weapon as message 26 and
				// the character stays mounted. Otherwise it dismounts through IniciaDesactivacion.
				if (m_bEsperandoFinDisparo)
				{
					m_pArmaEstatica.RecibeMensaje(26, null);
				}
				else
				{
					IniciaDesactivacion();
				}
			}
			break;

		default:
			Resultado = false;
			break;
		}
		
		return Resultado;
	}

	//Ordenes enviados directamente por los bichos
	public override bool RecibeMensaje( int iMensaje , System.Object objParam )
	{
		bool Resultado = false;
		TMensaje uMensaje = (TMensaje)iMensaje;

		switch(uMensaje)
		{
		case TMensaje.MSG_DISPARO_TERMINADO:
			m_bEsperandoFinDisparo = false;
			break;
		}

		// Resultado is never set to true here, so base.RecibeMensaje always receives the message
		// too, including MSG_DISPARO_TERMINADO.
		return Resultado || base.RecibeMensaje( iMensaje, objParam );
	}

	
	public override void IniciaActivacionPorOrdenUsuario( TOrdenUsuario pOrdenUsuario )
	{
		// Activation is just order dispatch, so the first use order does the whole setup.
		RecibeOrdenUsuario( pOrdenUsuario );
	}	
	
	public override void IniciaDesactivacion( TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION )
	{
		// Dismounts only when actually mounted. The exit stance follows the character's crouch
		// preference.
		if (m_uEstado == TEstado.EN_ARMA && m_pArmaEstatica != null)
		{
			TTipoSalida uTipoSalida = m_pBicho.EstaPreferentementeAgachado() ? TTipoSalida.TS_AGACHADO : TTipoSalida.TS_DEPIE;
			m_pBicho.GetUsaHab().Salir( uTipoSalida );
		}

		m_pComporUsuario.ActivaIniciativaPropia( false );
		m_uEstado = TEstado.INACTIVA;
		m_pArmaEstatica=null;
	}
	
	public override bool CompruebaEstasActiva()
	{
		return (m_uEstado != TEstado.INACTIVA);
	}
	
	public override bool CompruebaPuedesSerDesactivada()
	{
		// Blocks deactivation only in the one case where the character is mounted and a shot is
		// still pending.
		return (m_uEstado != TEstado.EN_ARMA || m_bEsperandoFinDisparo == false);
	}
	
	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_USAR_ARMA_ESTATICA;
	}
	
	public override void RellenaInfoAliado( TInfoAliado pInfoAliado )
	{
		base.RellenaInfoAliado( pInfoAliado );
	  
		// While not mounted, the ally info gains the flags for using a static weapon and for
		// driving machine-gun nests and cannons. Once mounted, these flags are not added.
		if (m_uEstado != TEstado.EN_ARMA)
		{
			pInfoAliado.FlagsPuedeUsar.Set(CBicho.TFlagsUsar.FU_COND_ARMA_ESTATICA);
			pInfoAliado.FlagsPuedeConducir.Set(CBicho.TFlagsConducir.FCOND_NIDO_AMETRALLADORAS | CBicho.TFlagsConducir.FCOND_CANON);
		}
	}

	// SAVEGAME
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// On load, fields are cleared first, so they stay at their initial values if IsOk
			// fails after base.Serialise.
			BorraVars();
		}

		base.Serialise(_pRW);

		if (IsOk())
		{
			// Save and load must use this same order: state as a byte, then the weapon reference,
			// then the pending-shot flag.
			m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
			m_pArmaEstatica = _pRW.savPtr(m_pArmaEstatica);
			m_bEsperandoFinDisparo = _pRW.savType(m_bEsperandoFinDisparo);
		}

		return Base.RET_OK;
	}

	//PRIVADOS-----------------------------------------------------------------------
	//Cuando está acabando de levantarse, 
	private void Run_LevantandoseParaUsarArma()
	{
		if ( m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO )
		{
			// Runs once the stand-up movement completes. The weapon is checked again because it
			// may have died meanwhile.
			if (m_pArmaEstatica != null && !m_pArmaEstatica.EstaMuerto())
			{
				Pri_EntraEnArma( m_pArmaEstatica );
			}
			else {
				IniciaDesactivacion();
			}
		}
	}
	
	private void Run_YendoAArma()
	{
		CGestorMovimiento.TEstadoEjec uEstado = m_pComporUsuario.GetEstadoMovimiento();

		// The weapon's death is checked every cycle. Movement states other than done or failed
		// simply wait.
		if (m_pArmaEstatica != null && !m_pArmaEstatica.GetFlags().IsSet(CBicho.TFlags.FL_BICHO_MUERTO))
		{
			switch (uEstado)
			{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				
				// A crouched character first switches to EL_NORMAL and mounts later from
				// Run_LevantandoseParaUsarArma, once that movement completes.
				if (!(m_pBicho.EstaAgachado()))
				{
					Pri_EntraEnArma(m_pArmaEstatica);
				}
				else
				{
					m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
					m_uEstado = TEstado.LEVANTANDOSE_PARA_USAR_ARMA;
				}
				break;

			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				{
					IniciaDesactivacion();
				}
				break;
			}
		}
		else
		{
			IniciaDesactivacion();
		}
	}
	
	
	//Cuando va frenando
	private void Run_Frenando()
	{
		// Braking that completes and braking that fails both end the action.
		if ( m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO )
		{
            IniciaDesactivacion();
        }
	}
	

	// ORDENES USUARIOS------------------------------------------
	private void GestionaOrdenUsarArmaEstatica( TOrdenUsuario pOrdenUsuario )
	{
		// The target taken from the order replaces any earlier weapon. A null target gives
		// negative feedback and deactivates.
		m_pArmaEstatica = pOrdenUsuario.u.pBicho;

		if ( m_pArmaEstatica != null )
		{
			m_pComporUsuario.ActivaIniciativaPropia( true );
		
			bool bCorre = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
			CGestorEstadosLogicos.TEstadoLogico eEstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

			// If VeteABicho refuses the walk, the action gives negative feedback and deactivates.
			// Otherwise the state becomes YENDO_A_ARMA.
			if ( Base.RET_OK == m_pComporUsuario.VeteABicho( m_pArmaEstatica, bCorre, eEstadoLogico, TTipoUso.USO_ARMA_ESTATICA ) )
			{        
				m_uEstado = TEstado.YENDO_A_ARMA;
				PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
			}
			else
			{
				PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
				IniciaDesactivacion();
			}
		}
		else
		{
			PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
			IniciaDesactivacion();
		}
	}

	private void GestionaOrdenArmaEstaticaDisparaABicho(TOrdenUsuario pOrdenUsuario)
	{
		if ( m_pArmaEstatica != null )
		{
			// A null target or a failed range test does nothing at all, and the character stays
			// mounted. Only a missing weapon deactivates.
			if ( pOrdenUsuario.u.pBicho != null && CompruebaPuedoDispararArma( pOrdenUsuario.u.pBicho.GetPos() ) )
			{
				PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
				System.Object posicion = pOrdenUsuario.u.pBicho.GetPos();
				// The target's position goes to the weapon as message 24, then the action waits
				// for MSG_DISPARO_TERMINADO before it can be deactivated.
				m_pArmaEstatica.RecibeMensaje( 24, posicion );
				m_bEsperandoFinDisparo = true;
			}
		}
		else
		{
			PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
			IniciaDesactivacion();
		}
	}
	

	private void GestionaOrdenArmaEstaticaDisparaAPosicion(TOrdenUsuario pOrdenUsuario)
	{
		// Here a failed range test deactivates the action, and m_bEsperandoFinDisparo is not set.
		if ( m_pArmaEstatica != null && CompruebaPuedoDispararArma( pOrdenUsuario.u.Pos.Posicion ) )
		{
			System.Object posicion = pOrdenUsuario.u.Pos.Posicion;
			m_pArmaEstatica.RecibeMensaje( 24, posicion );
		}
		else
		{
			PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
			IniciaDesactivacion();
		}
	}

	// OTRAS FUNCIONES INTERNAS----------------------------------
	
	

	private void Pri_EntraEnArma( CBicho pArmaEstatica)
	{
		if ( pArmaEstatica != null  )
		{
			// If Entrar fails, the action deactivates. On success the walk is stopped and the
			// state becomes EN_ARMA.
			if ( m_pBicho.GetUsaHab().Entrar( pArmaEstatica ) == false )
			{
				IniciaDesactivacion();
			}
			else
			{
				m_pComporUsuario.Para();		   
				m_uEstado = TEstado.EN_ARMA;
			}	  
		}
		else
		{
			IniciaDesactivacion();
		}	
	}


	private bool CompruebaPuedoDispararArma( TVector3 Posicion )
	{
		bool Resultado = false;

		// Returns false with no weapon, no vehicle info or an unlisted vehicle type. Otherwise the
		// SHOOT test for that weapon class decides, using this ally's range. Both anti-aircraft
		// types share one test.
		if ( m_pArmaEstatica != null )
		{
			TInfoVehiculo pInfoVehiculo = (TInfoVehiculo)(m_pArmaEstatica.GetInfoEspecial());
		
			if ( pInfoVehiculo != null )
			{
				switch( pInfoVehiculo.GetTipoVehiculo() )
				{
				case TTipoVehiculo.TV_CANION_ESTATICO:
					Resultado = SHOOT.Aliado_TestDisparaCanionEstaticoPos(m_pBicho, Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBicho)));
					break;
				case TTipoVehiculo.TV_CANION_ESTATICO_LIGERO:
					Resultado = SHOOT.Aliado_TestDisparaCanionEstaticoLigeroPos(m_pBicho, Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBicho)));
					break;
				case TTipoVehiculo.TV_CANION_ESTATICO_ANTIAEREO:
				case TTipoVehiculo.TV_CANION_ESTATICO_ANTIAEREO_SUBMARINO:
					Resultado = SHOOT.Aliado_TestDisparaCanionEstaticoAntiaereoPos(m_pBicho, Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBicho)));
					break;
				case TTipoVehiculo.TV_AMETRALLADORA_ESTATICA:
					Resultado = SHOOT.Aliado_TestDisparaCanionEstaticoMetralletaPos(m_pBicho, Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBicho)));
					break;
				default:
					break;
				}
			}
		}

		return Resultado;
	}
   
   
	private void BorraVars()
	{
		// Initial state, used by Init and by loading.
		m_uEstado           = TEstado.INACTIVA;
		m_pArmaEstatica         = null;
		m_bEsperandoFinDisparo  = false;
	}

	private void LiberaVars()
	{}


};
