public class CIntendencia_BU : CIntendenciaLocal
{
	private class TDepuracion
	{
		public bool bActivarInvasionConEVU2;

		public TDepuracion()
		{
			BorraVars();
		}

		public void BorraVars()
		{
			bActivarInvasionConEVU2 = false;
		}

		public int Serialise( ISavRW _pRW )
		{
			bActivarInvasionConEVU2 = _pRW.savType( bActivarInvasionConEVU2 );
			return 0;
		}
	}


	TDepuracion m_Depuracion = new TDepuracion();

	// --- Estado de la mision ---
	private enum TEstadoMision : int
	{
		EM_ESPERANDO_INICIAR_INVASION,
		EM_ESPERANDO_ALIADOS_A_SALVO,
		EM_MISION_CUMPLIDA
	}
	private TEstadoMision m_EstadoMision;

	private bool	m_bEmpezarInvasion;			// (Trigger que empieza la invasion). Si true, quiere decir que el player a hecho un grito que ha disparado el marcador EVU2. Con eso empezamos la invasion en la siguiente iteracion.

	// ---------------------------

	public override int Init( CMsb pMsb )
	{
		int iIdErr = 0;

		End( );		// Por si acaso
		
		BorraVars();

		if( iIdErr == 0 )
		{
			CMsb	pMsbDepuracion = pMsb.FindKey( "DEPURACION" );
			if( pMsbDepuracion != null ) 
				iIdErr = Init_Depuracion( pMsbDepuracion );
		}

		if( iIdErr == 0 )
		{
			Init();
		}

		return iIdErr;
	}

	public override void End( )
	{
		if( IsOk() )
		{
			LiberaVars();
		}
	}

	public override uint GetId()
	{
		return 1;
	}

	public override void Run( )
	{
		switch( m_EstadoMision )
		{
			// Esperando que el jugador de un Grito de "¡Invasion!" y se active el marcador de evento EVU2: Pasamos a invasion bichos sueltos monstruosos. (para esto viene m_bEmpezarInvasion=TRUEcon el marcardor de Evento EVU2).
			case TEstadoMision.EM_ESPERANDO_INICIAR_INVASION:
				if( m_bEmpezarInvasion )
				{					
					// MISION INVASION EN BELEN ==> Invasion bichos sueltos MONSTRUOSOS
					LanzarInvasionBichosSueltos();
					// Each link is checked because Run may execute while the world or score is not
					// set up; the invasion itself is launched before these checks.
					if( Globals.g_pMundo != null ) if( Globals.g_pMundo.GetIntendencia() != null ) if( Globals.g_pMundo.GetIntendencia().GetScore() != null )
					{
						Globals.g_pMundo.GetIntendencia().GetScore().NotificaDejaDeContarMuertosEnemigos();		// A partir de Invasion1, monstruos aparecen para cargar el UCI... solo contaremos muertos de personal de PHI
						Globals.g_pMundo.GetIntendencia().GetScore().CalculaNumEnemigosAmordazados();			// Suma los amordazados previos al momento y los que son amordazamiento procedente de PHI
					}

					// Pasamos a EM_ESPERANDO_ALIADOS_A_SALVO
					m_EstadoMision = TEstadoMision.EM_ESPERANDO_ALIADOS_A_SALVO;
				}
				break;

			// Esperando que aliados lleguen a la furgoneta o que mueran
			case TEstadoMision.EM_ESPERANDO_ALIADOS_A_SALVO:
				break;
		}

		base.Run();
	}

	public override void RecibeEvento( uint Ev )
	{
		switch( m_EstadoMision )
		{
			// Esperando evento EVU 1
			case TEstadoMision.EM_ESPERANDO_INICIAR_INVASION:
				// IINV always starts the invasion; EVU2 does so only when enabled in the
				// DEPURACION section.
				if( Ev == Base.STR2FLI( 'I', 'I', 'N', 'V' ) )	// Invasion EVU1
				{
					// The invasion itself is launched in Run, not here, so it happens on the next
					// iteration in step with the world update.
					m_bEmpezarInvasion = true;
				}
				else
				{
					// Este evento me lo manda el LEVELMANAGER despues de que se despliegue[DESENCAJAR_LLEGA_FURGONETA_AMBULANCIA] la furgoneta, que es de lo que provoca que saltar el globo de Grito.
					if( Ev == Base.STR2FLI( 'E', 'V', 'U', '2' ) )
					{
						if( m_Depuracion.bActivarInvasionConEVU2 )
						{
							m_bEmpezarInvasion = true;
						}						
					}
				}
				break;

			// Esperando que aliados lleguen a la furgoneta o que mueran
			case TEstadoMision.EM_ESPERANDO_ALIADOS_A_SALVO:
				break;
		}
	}

	public override int Serialise( ISavRW _pRW )
	{
		// Reset before loading so fields not read when IsOk is false keep their defaults.
		if( _pRW.IsReading() ) BorraVars();

		base.Serialise( _pRW );

		if( IsOk() ) 
		{
			// Atributos

			m_EstadoMision			= (TEstadoMision) _pRW.savType( (byte) m_EstadoMision );
			m_bEmpezarInvasion		= _pRW.savType( m_bEmpezarInvasion );
			
			m_Depuracion.Serialise( _pRW );
		}

		return 0;
	}

	private void BorraVars()
	{
		m_EstadoMision = TEstadoMision.EM_ESPERANDO_INICIAR_INVASION;
		m_bEmpezarInvasion = false;

		m_Depuracion.BorraVars();
	}

	private void LiberaVars()
	{
	}


	private string GetLitEstadoMision()
	{
		string res = "ESTADO_DESCONOCIDO";

		switch( m_EstadoMision )
		{
			case TEstadoMision.EM_ESPERANDO_INICIAR_INVASION:
				res = "ESPERANDO_INICIAR_INVASION";
				break;
		}

		return res;
	}


	private void LanzarInvasionBichosSueltos()
	{
		// Hacer invasores de todos los soldados no muertos que no estén en un grupo de script
		m_CBicho_Plus_Iter.Set( Globals.g_pMundo.GetListaBichos(), true );
		CGestorGruposScript gestor = Globals.g_pMundo.GetGestorGruposScript();
		while( !m_CBicho_Plus_Iter.IsAtEnd )
		{
			CBicho pBicho = (CBicho) m_CBicho_Plus_Iter;
			// Only living soldiers that no script group owns are moved, so scripted units keep
			// their behaviour.
			if( pBicho.GetTipoBicho() == TipoBicho.TPB_SOLDADO && !pBicho.EstaMuertoOMuriendo() && gestor.GetGrupoConBicho( pBicho ) == null )
			{
				gestor.PasarBichoAlGrupo( pBicho, "INVASION_BICHOS_SUELTOS" );
			}
			m_CBicho_Plus_Iter++;
		}
		m_CBicho_Plus_Iter.End();

		// Avisar de que la Invasion de Bichos Sueltos comenzó
		Globals.g_pMundo.GetIntendencia().LanzarEvento( Base.STR2FLI('I', 'I', 'B', 'S') );
	}

	CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_Plus_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();


	private int Init_Depuracion( CMsb pMsb )
	{
		int iIdErr = 0;

		CMsb pMsbActivarInvasionConEVU2 = pMsb.FindKey( "ACTIVAR_INVASION_CON_EVU2" ); 
		if( pMsbActivarInvasionConEVU2 != null ) 
		{
			// Without the key the debug trigger stays off.
			m_Depuracion.bActivarInvasionConEVU2 = pMsbActivarInvasionConEVU2.GetBool(); return iIdErr;
		}
		{
			m_Depuracion.bActivarInvasionConEVU2 = false; return iIdErr;			// por defecto desactivado.
		}
	}

}
