/// <summary>
/// Handles examining another entity. Examining a manageable one opens the inventory exchange for
/// both characters; examining a switch (interruptor) takes a dramatic window that looks at a point.
/// Both examine orders validate the target with PuedoExaminarABicho and start a walk with
/// VeteABicho. Run_YendoAExaminar then polls that walk each tick and, on arrival, enters EXAMINANDO
/// or EXAMINANDO_INTERRUPTOR. During an exchange both characters carry the being-examined flag,
/// which blocks any further examination of either. The stop and cancel orders, and
/// IniciaDesactivacion, release whatever the current state holds and return to INACTIVA.
/// </summary>
public class CAUExaminar : CAcUsuario
{
	/// <summary>
	/// The value 50.0f * 100.0f is the distance bound handed to EstoyCercaDe, and only
	/// Pri_CompruebaEstaCercaDeBichoManejable uses it.
	/// </summary>
	const float MAX_DISTANCIA_INTERCAMBIO2 = (50.0f * 100.0f);			// Distancia máxima a la que me tengo que acercar a un personaje

	private TEstado m_uEstado;
	/// <summary>
	/// The entity currently being walked to or examined. IniciaDesactivacion clears it on every
	/// call.
	/// </summary>
	private CBicho m_pBichoExaminable;
	/// <summary>
	/// Chooses the arrival branch: true opens the dramatic window, false opens the inventory
	/// exchange.
	/// </summary>
	private bool m_bEsUnInterruptor;
	/// <summary>
	/// The handle returned by QuieroUtilizarLaVentanaDramatica. It is -1 after BorraVars and is
	/// handed back when leaving EXAMINANDO_INTERRUPTOR.
	/// </summary>
	private int m_iNumVentanaDramatica;
	/// <summary>
	/// This flag and the next mark which exchange window is open. Each close below shuts at most
	/// one of them, checking the waiting window first.
	/// </summary>
	private bool m_bPuestaVentanaEspera;
	private bool m_bPuestaVentanaPeticion;

	public CAUExaminar()
	{
	}

	public override void End()
	{
		if( IsOk() )
		{
			LiberaVars();
			base.End();
		}
	}

	public override int Init( CMsb pMsb ) 
	{
		// Clears state before the base initialisation, then returns 1 if the object is not usable
		// afterwards and 0 otherwise.
		BorraVars();
		base.Init( pMsb );
		if(  !IsOk() ) return 1;
		return 0;
	}

	public override int Attach( CBicho pBicho, CComporUsuario pComporUsuario )
	{
		// Clears any leftover examination before binding to a new character.
		BorraVars();
		return(base.Attach(pBicho,pComporUsuario));
	}

	public override void Run()
	{
		base.Run();
		// Only the walking state needs per-tick work; both examining states wait for orders.
		switch( m_uEstado )
		{
			case TEstado.INACTIVA:
				break;
			case TEstado.YENDO_A_EXAMINAR:
				Run_YendoAExaminar();
				break;
			case TEstado.EXAMINANDO_INTERRUPTOR:
				break;
			case TEstado.EXAMINANDO:
				break;
			default:
				break;
		}
	}
	
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool bEncargadaOrden = true;
		// The order is used without a null check, unlike the order handler for hiding.
		switch( pOrdenUsuario.m_Verbo )
		{
			case TOrdenUsuario.Verbo.Val.V_EXAMINA_BICHO:
				GestionaOrdenExaminaBicho(pOrdenUsuario);
				break;
			case TOrdenUsuario.Verbo.Val.V_EXAMINA_INTERRUPTOR:
				GestionaOrdenExaminaInterruptor(pOrdenUsuario);
				break;
			case TOrdenUsuario.Verbo.Val.V_CONFIRMA_PETICION_INTERCAMBIO:
				// Confirming closes the open exchange window but keeps the examination active.
				if (m_bPuestaVentanaEspera) 
				{
					Globals.g_pJuego.FinalizaVentanaEsperaRespuestaPeticion();
					m_bPuestaVentanaEspera = false;
				}
				else if (m_bPuestaVentanaPeticion) 
				{
					Globals.g_pJuego.FinalizaVentanaPeticionIntercambio();
					m_bPuestaVentanaPeticion = false;
				}
				break;
			case TOrdenUsuario.Verbo.Val.V_CANCELA_PROPUESTA_INTERCAMBIO:
				// Una vez que hayamos concluido no nos va a interesar más al personaje examinado
				if( m_pBichoExaminable != null )
				{
					m_pBichoExaminable.QuitaFlagEstanExaminandolo();
					if (m_pBichoExaminable.GetTipoBicho() != TipoBicho.TPB_SOLDADO
						&& m_pBichoExaminable.GetTipoBicho() != TipoBicho.TPB_PATRULLERO
						&& !Misc.BichoEsAliado(m_pBichoExaminable))
					{
						m_pBichoExaminable.GetFlags2().Set(CBicho.TFlags2.FL_CONTENEDOR_EXAMINADO);
					}
				}

				if( m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_ESTAN_EXAMINANDOLO) )
				{
					m_pBicho.QuitaFlagEstanExaminandolo();
				}

				PlaySonidoESA( m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA );
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
			case TOrdenUsuario.Verbo.Val.V_CANCELA_PETICION_INTERCAMBIO:
				if( m_pBichoExaminable != null )
				{
					m_pBichoExaminable.QuitaFlagEstanExaminandolo();
					if (m_pBichoExaminable.GetTipoBicho() != TipoBicho.TPB_SOLDADO
						&& m_pBichoExaminable.GetTipoBicho() != TipoBicho.TPB_PATRULLERO
						&& !Misc.BichoEsAliado(m_pBichoExaminable))
					{
						m_pBichoExaminable.GetFlags2().Set(CBicho.TFlags2.FL_CONTENEDOR_EXAMINADO);
					}
				}

				if( m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_ESTAN_EXAMINANDOLO) )
				{
					m_pBicho.QuitaFlagEstanExaminandolo();
				}

				PlaySonidoESA( m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA );
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
			case TOrdenUsuario.Verbo.Val.V_DEJA_DE_EXAMINAR:
				if( m_pBichoExaminable != null )
				{
					m_pBichoExaminable.QuitaFlagEstanExaminandolo();
					if (m_pBichoExaminable.GetTipoBicho() != TipoBicho.TPB_SOLDADO
						&& m_pBichoExaminable.GetTipoBicho() != TipoBicho.TPB_PATRULLERO
						&& !Misc.BichoEsAliado(m_pBichoExaminable))
					{
						m_pBichoExaminable.GetFlags2().Set(CBicho.TFlags2.FL_CONTENEDOR_EXAMINADO);
					}
				}

				if( m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_ESTAN_EXAMINANDOLO) )
				{
					m_pBicho.QuitaFlagEstanExaminandolo();
				}

				PlaySonidoESA( m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA );
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
			case TOrdenUsuario.Verbo.Val.V_ABRE_INVENTARIO:
				// The inventory order is reported as handled without any effect, so it is not
				// passed on.
				break;
			default:
				bEncargadaOrden = false;
				break;
		}
		return bEncargadaOrden;
	}

	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		RecibeOrdenUsuario( pOrdenUsuario );
	}
	
	/// <summary>
	/// Cleanup depends on the state being left. EXAMINANDO_INTERRUPTOR returns the dramatic window,
	/// and EXAMINANDO clears both flags and closes any open exchange window. A walk still in
	/// progress has nothing extra to release. The target and the state are reset in every case.
	/// </summary>
	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION) 
	{
		//Informar de que acaba la acción
		if( Motivo != 0 )
			m_pComporUsuario.Para();

		// Si estoy examinando le digo que ha terminado esto
		if( m_pBichoExaminable != null )
		{
			switch( m_uEstado )
			{
			case TEstado.EXAMINANDO_INTERRUPTOR:
				// Hay que sacar la ventana dramática
				Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica( m_iNumVentanaDramatica );
				break;
			case TEstado.EXAMINANDO:
				m_pBicho.QuitaFlagEstanExaminandolo();
				m_pBichoExaminable.QuitaFlagEstanExaminandolo();
				// Escondo las posibles ventanas abiertas de intercambio
				if (m_bPuestaVentanaEspera) 
				{
					Globals.g_pJuego.FinalizaVentanaEsperaRespuestaPeticion();
					m_bPuestaVentanaEspera = false;
				}
				else if (m_bPuestaVentanaPeticion) 
				{
					Globals.g_pJuego.FinalizaVentanaPeticionIntercambio();
					m_bPuestaVentanaPeticion = false;
				}
				break;
			}
		}
		m_pBichoExaminable	= null;
		m_uEstado			= TEstado.INACTIVA;
			m_pComporUsuario.ActivaIniciativaPropia( false );
	}
	public override bool CompruebaEstasActiva()
	{
		return ( m_uEstado != TEstado.INACTIVA );
	}
	public override bool CompruebaPuedesSerDesactivada() 
	{
		// Unlike the hiding action, this one can always be switched off.
		return true;
	}

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		base.RellenaInfoAliado(pInfoAliado);
		// The examine ability is advertised only when the character has both a contenedor and a
		// cuadricula.
		if( m_pBicho.GetContenedor() != null && m_pBicho.GetCuadricula() != null )
		{
			pInfoAliado.FlagsPuedo.Set( TInfoAliado.FL_PUEDO_EXAMINAR );
		}
	}

	public override IdAU.Val GetId() 
	{ 
		return(IdAU.Val.ID_AU_EXAMINAR); 
	}

	public override int Serialise(ISavRW _pRW)
	{
		if( _pRW.IsReading() )
		{
			BorraVars();
		}
		base.Serialise(_pRW);
		if( IsOk() )
		{
			// The state goes through a byte, so every TEstado value has to fit in one byte.
			m_uEstado				= (TEstado)_pRW.savType( (byte)m_uEstado );
			m_pBichoExaminable		= _pRW.savPtr( m_pBichoExaminable );
			m_bEsUnInterruptor		= _pRW.savType( m_bEsUnInterruptor );
			m_iNumVentanaDramatica	= _pRW.savType( m_iNumVentanaDramatica );
		}		
		return(0);
	}

	/// <summary>
	/// The target is rechecked each tick and the walk is abandoned once the target becomes
	/// unusable. Arrival splits on m_bEsUnInterruptor: a switch takes the dramatic window, while
	/// any other target opens the inventory, provided nobody else is examining it and this
	/// character's player is not already exchanging.
	/// </summary>
	private void Run_YendoAExaminar()
	{
		if( PuedoExaminarABicho( m_pBichoExaminable ) )
		{
			switch( m_pComporUsuario.GetEstadoMovimiento() )
			{
				case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
					break;
				case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
					if( m_pBichoExaminable.EstanExaminandolo() )
					{
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					}
					break;
				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
					if( m_bEsUnInterruptor )
					{
						m_uEstado = TEstado.EXAMINANDO_INTERRUPTOR;
						// The cast requires a switch target's special info to be a
						// TINFOINTERRUPTOR.
						TINFOINTERRUPTOR pInfoInterruptor = (TINFOINTERRUPTOR)(m_pBichoExaminable.GetInfoEspecial());
						TInfoPosDramatica pInfoPosDramatica = new();
						pInfoPosDramatica.BorraVars();
						pInfoInterruptor.GetDatosPosVentanaDramatica( pInfoPosDramatica );
						m_iNumVentanaDramatica = Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica( m_pBicho, pInfoPosDramatica, CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_PUNTO );
					}
					else
					{
						if( !m_pBichoExaminable.EstanExaminandolo() )
						{
							// Si yo estoy intercambiando no podemos jugar con el inventario, así que
							// esta petición la voy a tirar a la basura
							if( m_pBicho.MiJugadorEstaIntercambiando() )
							{
								IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
								return;
							}
							m_uEstado = TEstado.EXAMINANDO;

							// Tenemos que informar a ambos personajes (a él y al inventario de que están siendo examinados)
							bool bCualEsElAliado = Misc.BichoEsAliado( m_pBichoExaminable );

							// Primero hay que indicarle al inventario a quiencs puede controlar el jugador
							Globals.g_pInfoJuegoParticular.PuedoControlarAli( m_pBicho.GetToken() );
							if( bCualEsElAliado )
							{
								Globals.g_pInfoJuegoParticular.PuedoControlarAli( m_pBichoExaminable.GetToken() );
							}
							Globals.g_pJuego.GetSupraInterfaz().PeticionIrAInventario( m_pBicho, m_pBichoExaminable );
							// Both flags are set after the inventory request, which blocks other
							// examinations of either character until cleanup clears them.
							m_pBicho.PonFlagEstanExaminandolo();
							m_pBichoExaminable.PonFlagEstanExaminandolo();
						}
						else
						{
							IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
						}
					}
					break;
				case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					break;
				default:
					break;
			}
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}
	/// <summary>
	/// Accepted only while inactive or walking, so a new target can redirect a walk in progress.
	/// While examining, the order is ignored without deactivating.
	/// </summary>
	private void GestionaOrdenExaminaBicho( TOrdenUsuario pOrdenUsuario )
	{
		bool bPuedo = false;
		switch( m_uEstado )
		{
		case TEstado.INACTIVA:
		case TEstado.YENDO_A_EXAMINAR:
			bPuedo = true;
			break;
		case TEstado.EXAMINANDO_INTERRUPTOR:
		case TEstado.EXAMINANDO:
			// Si estoy examinando pues no me sirve esto para nada
			break;
		}

		if( bPuedo )
		{
			if( PuedoExaminarABicho( pOrdenUsuario.u.pBicho ) )
			{
				// Own initiative is turned on before the walk request; if VeteABicho refuses,
				// IniciaDesactivacion turns it off again.
				m_pComporUsuario.ActivaIniciativaPropia( true );
				m_pBichoExaminable = pOrdenUsuario.u.pBicho;
				bool bCorre = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
				CGestorEstadosLogicos.TEstadoLogico uEstadoLogicoAplicar = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

				if( m_pComporUsuario.VeteABicho( m_pBichoExaminable, bCorre, uEstadoLogicoAplicar, TTipoUso.USO_APROXIMAR ) == 0 )
				{
					PonerEfectoAfirmacion( m_pBicho, TTiposSonidos.TS_EMPEZAR );
					m_bEsUnInterruptor = false;
					m_uEstado = TEstado.YENDO_A_EXAMINAR;
				}
				else
				{
					PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION );

				
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}
			}
			else
			{
				PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION );

				
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
	}

	/// <summary>
	/// Unlike the order to examine a bicho, this one is accepted in any state. It first releases
	/// whatever the current examination holds, then sets the new target and starts the walk.
	/// </summary>
	private void GestionaOrdenExaminaInterruptor( TOrdenUsuario pOrdenUsuario )
	{
		// Es casi exactamente como el de examina bicho. Cambiamos sólo unas cosas y con eso tenemso lo otro
		if( PuedoExaminarABicho( pOrdenUsuario.u.pBicho ) )
		{
			m_pComporUsuario.ActivaIniciativaPropia( true );

			// Otra cosa más distinta es que esta activándolo de nuevo tenemos que recupear
			// de este interruptor aquí que era antiguo porque estamos iniciándolo otra vez
			if( m_pBichoExaminable != null && m_uEstado == TEstado.EXAMINANDO_INTERRUPTOR )
			{
				// Hay que sacar la ventana dramática
				Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica( m_iNumVentanaDramatica );
				m_uEstado = TEstado.INACTIVA;
			}
			else if( m_pBichoExaminable != null && m_uEstado == TEstado.EXAMINANDO )
			{
				m_pBicho.QuitaFlagEstanExaminandolo();
				m_pBichoExaminable.QuitaFlagEstanExaminandolo();
				if (m_bPuestaVentanaEspera) 
				{
					Globals.g_pJuego.FinalizaVentanaEsperaRespuestaPeticion();
					m_bPuestaVentanaEspera = false;
				}
				else if (m_bPuestaVentanaPeticion) 
				{
					Globals.g_pJuego.FinalizaVentanaPeticionIntercambio();
					m_bPuestaVentanaPeticion = false;
				}
				m_uEstado = TEstado.INACTIVA;
			}

			m_pBichoExaminable = pOrdenUsuario.u.pBicho;
			bool bCorre = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
			CGestorEstadosLogicos.TEstadoLogico uEstadoLogicoAplicar = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

			if( m_pComporUsuario.VeteABicho( m_pBichoExaminable, bCorre, uEstadoLogicoAplicar, TTipoUso.USO_APROXIMAR ) == 0 )
			{
				PonerEfectoAfirmacion( m_pBicho, TTiposSonidos.TS_EMPEZAR );
				m_uEstado = TEstado.YENDO_A_EXAMINAR;
				m_bEsUnInterruptor = true;
			}
			else
			{
				PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION );

				
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
		else
		{
			PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION );

				
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	// AL COMPROBAR SI PUEDO EXAMINAR UN BICHO PRIMERO TENGO QUE REALIZAR UNA PRECOMPROBACIÓN QUE SE TIENE QUE OCUPAR DE
	// COMPROBAR SI ESTAMOS CERCA DEL BICHO
	private bool Pri_CompruebaEstaCercaDeBichoManejable( CBicho pBichoExaminable )
	{
		bool bEstaCerca;
		// Returns whatever EstoyCercaDe gives for this target with MAX_DISTANCIA_INTERCAMBIO2 as
		// the bound.
		bEstaCerca = m_pComporUsuario.EstoyCercaDe( pBichoExaminable, MAX_DISTANCIA_INTERCAMBIO2 );
		return bEstaCerca;
	}

	/// <summary>
	/// A target qualifies only when all of these hold: it is non-null, its cursor flags mark it
	/// manageable or a switch, neither it nor this character carries the being-examined flag, and
	/// GetBichoRemolqueEnElQueEsta returns null for it.
	/// </summary>
	private bool PuedoExaminarABicho( CBicho pBicho )
	{
		bool bPuedo = false;
		if( pBicho != null )
		{
			if( pBicho.GetFlagsCursor().IsSet( TFlags.TBC_MANEJABLE ) || pBicho.GetFlagsCursor().IsSet( TFlags.TBC_INTERRUPTOR ) )
			{
				if( !pBicho.GetFlags().IsSet( CBicho.TFlags.FL_ESTAN_EXAMINANDOLO ) && !m_pBicho.GetFlags().IsSet( CBicho.TFlags.FL_ESTAN_EXAMINANDOLO ) )
				{
					bPuedo = ( pBicho.GetBichoRemolqueEnElQueEsta() == null );
				}
			}
		}
		return bPuedo;
	}

	/// <summary>
	/// Resets every field, including the window handle to -1 and both exchange window flags to
	/// false.
	/// </summary>
	private void BorraVars()
	{
		m_uEstado			= TEstado.INACTIVA;
		m_pBichoExaminable	= null;
		m_bEsUnInterruptor	= false;
		m_iNumVentanaDramatica = -1;
		m_bPuestaVentanaEspera  = false;
		m_bPuestaVentanaPeticion = false;
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// Saved as a byte by Serialise, so reordering these values changes what old saves load as.
	/// </summary>
	private enum TEstado : int
	{
		INACTIVA = 0,
		YENDO_A_EXAMINAR = 1,
		EXAMINANDO_INTERRUPTOR = 2,
		EXAMINANDO = 3,
	}
}
