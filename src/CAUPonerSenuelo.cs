/// <summary>
/// Walks the unit to the ordered spot, plays the drop sequence and takes the decoy out of its
/// inventory at the drop mark. States run INACTIVA to YENDO to PONIENDO, and YENDO can also go to
/// FRENANDO.
/// </summary>
public class CAUPonerSenuelo : CAcUsuario
{
	// TIPOS
	enum TEstado
	{
		INACTIVA		= 0,
		YENDO			= 1,
		PONIENDO		= 2,
		FRENANDO		= 3
	}

	// VARIABLES DE INSTANCIA	
	TEstado			m_uEstado;
	CBicho 			m_pSenuelo;				// Bicho que se esta llevando
	bool			m_bSoltado;				// Ya se solto?
	TDescriptorPosicion m_PosDondeSoltar = new TDescriptorPosicion();		// Donde lo tiene que soltar

	// FUNCIONES PUBLICAS
	//....................
	public			 		CAUPonerSenuelo()   		{}

	public override void	End()
	{
		if( IsOk() )
		{
			LiberaVars();
			base.End();
		}			
	}
	

	public override int 	Init( CMsb pMsb )
	{
		BorraVars();
		return base.Init( pMsb );	
	}


	public override int 	Attach( CBicho pBicho, CComporUsuario pComporUsuario )
	{
		return base.Attach( pBicho, pComporUsuario );
	}									


	public override void	Run()					
	{		
		base.Run();

		switch( m_uEstado )
		{
			case TEstado.YENDO:
				Run_Yendo();
				break;
			case TEstado.PONIENDO:
				Run_Poniendo();
				break;
			case TEstado.FRENANDO:
				Run_Frenando();
				break;
			default:
				break;
		}
	}


	public override bool	RecibeOrdenUsuario( TOrdenUsuario pOrdenUsuario )
	{
		bool	bHaGestionada = true;

		switch( pOrdenUsuario.m_Verbo )
		{
			case TOrdenUsuario.Verbo.Val.V_PON_SENUELO:
				GestionaOrdenPoner( pOrdenUsuario );
				break;
			case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
				GestionaOrdenDejaDeIr( pOrdenUsuario );
				break;
			default:
				bHaGestionada = false;
				break;
		}
		
		return bHaGestionada;			
	}


	public override void	IniciaActivacionPorOrdenUsuario( TOrdenUsuario pOrdenUsuario )
	{
		RecibeOrdenUsuario( pOrdenUsuario );
	}


	public override void	IniciaDesactivacion( TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION )
	{
		// Logica de abortar
		switch( m_uEstado )
		{
			case TEstado.PONIENDO:
				// Ending while still in PONIENDO places the decoy anyway, so the action never ends
				// with the drop half done.
				if( m_bSoltado == false )
				{
					PonSenuelo();	// Lo pongo
				}					
				break;
			case TEstado.YENDO:			
			case TEstado.FRENANDO:
				break;
		}

		// Paro lo que este haciendo
		m_pComporUsuario.Para();						
		// Quito iniciativa propia
		m_pComporUsuario.ActivaIniciativaPropia( false );	
		// Aborta los efectos de la ultima orden (si hay que abortarlos):		
		bool bSaleDeAU = Motivo!=TMotivoDesactivacion.MOTIVO_INTERNO_ACCION;
		// An internal deactivation keeps the current sequence and any other reason removes it.
		// AbortaUltimaOrden also resets every field through BorraVars.
		AbortaUltimaOrden( bSaleDeAU );
		m_bSoltado = false;
	}


	public override bool	CompruebaEstasActiva()
	{
		return (m_uEstado != TEstado.INACTIVA);
	}


	public override bool	CompruebaPuedesSerDesactivada()
	{
		return true;
	}


	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_PONER_SENUELO;
	}


	public override void	RellenaInfoAliado( TInfoAliado pInfoAliado )
	{
		base.RellenaInfoAliado( pInfoAliado );

		CContenedor pContenedor = m_pBicho.GetContenedor();
		if( pContenedor != null )
		{
			if( pContenedor.CompruebaHayAlgunBichoDeTipo( TipoBicho.TPB_SENUELO ) )
			{
				// Flag 4 is set only when a decoy is in the unit's container.
				pInfoAliado.FlagsLleva.SetFlagNum( 4u );
			}
		}
	}


	public override int		Serialise( ISavRW _pRW )
	{
		// On load the fields are reset first, so a failed base read leaves the action inactive
		// instead of holding stale values.
		if( _pRW.IsReading() ) BorraVars();

		base.Serialise( _pRW );

		if( IsOk() )
		{			
			// The save order is state as a byte, decoy pointer, dropped flag, then drop position.
			// Loading must read in that same order.
			m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
			m_pSenuelo = _pRW.savPtr(m_pSenuelo);
			m_bSoltado = _pRW.savType(m_bSoltado);
			m_PosDondeSoltar.Serialise(_pRW);
		}

		return 0;
	}


	// FUNCIONES PRIVADAS
	//....................

	void	Run_Yendo()	
	{
		switch( m_pComporUsuario.GetEstadoMovimiento() )
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:				
				// The unit is made not apartable before the drop sequence starts.
				m_pBicho.SetApartable(false);
				m_pComporUsuario.PonSecuencia( GetSecSoltar() );
				m_uEstado = TEstado.PONIENDO;				
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );
				break;			
			default:
				break;
		}		
	}


	void	Run_Poniendo()
	{
		// Compruebo si tengo que lanzarlo (si esta en el frame)
		if( SecuenciaEnMarcaDeTiempo( GetSecSoltar() ) == true )
		{
			PonSenuelo();
		}

		// Miro que la secuencia haya terminado
		CGestorAnimPeaton.TEstadoEjecucion uEstadoAnim = m_pComporUsuario.GetEstadoAnim();
		switch ( uEstadoAnim )
		{
			case CGestorAnimPeaton.TEstadoEjecucion.STE_SIN_HACER_NADA:
			case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
				break;
			case CGestorAnimPeaton.TEstadoEjecucion.STE_SEC_QUITADA:
			// A failed animation also counts as finished, and the drop is then forced during
			// deactivation if it has not happened yet.
			case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:		
				PlaySonidoESA( m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA );
				IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );
				break;
			default:
				break;
		}		
	}


	void	Run_Frenando()	
	{
		// Ha llegado ya al destino
		if(  m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO ) 
		{				
			IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );							
		}
	}



	void	GestionaOrdenPoner( TOrdenUsuario pOrdenUsuario )
	{		
		// Abortamos todo lo que pueda estar haciendo
		AbortaUltimaOrden( true );

		//Buscamos el senuelo
		CBicho pSenuelo = m_pBicho.BuscaBichoEnInventarioDeTipo( TipoBicho.TPB_SENUELO );
						
		// Si hay senuelo tengo que:
		if( pSenuelo != null )
		{
			// Busco un punto al que ir a ponernos:
			TDescriptorPosicion PuntoPoner = new TDescriptorPosicion();	
			TAngulo AnguloPoner = TAngulo.c_ZeroAng;
			
			TTipoMovilidad uMovilidad = m_pComporUsuario.GetMovilidad();					
			bool bCorre = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);	

			PuntoPoner.DP_NULL();

			// The decoy is stored before any failure path. Each failure path then calls
			// IniciaDesactivacion, which clears it again.
			m_pSenuelo = pSenuelo;	// Guardo el puntero al senuelo

			// Ponemos la iniciativa propia
			m_pComporUsuario.ActivaIniciativaPropia( true );

			// Calculamos el punto al que tenemos que ir
			bool bDestinoCalculable = Misc.CalculaBuenDestinoConMovilidadYFlags( PuntoPoner, pOrdenUsuario.u.Pos, m_pBicho, uMovilidad, 
																					m_pComporUsuario.GetFlagsMovimiento( bCorre ) );//!< Donde lo ponemos
			if( bDestinoCalculable )
			{
				SoltadorObjetos.CalcPuntoYAnguloParaSoltarBichoEnPos( m_pBicho, m_pSenuelo, uMovilidad, PuntoPoner, 
																	  TiposSuelta.SUELTA_EN_CAMINABLE, 
																	  ref PuntoPoner, ref AnguloPoner, 
																	  ref m_PosDondeSoltar );

				// Si tengo un sitio donde ir a soltarlo
				if( PuntoPoner.pSector != null && m_PosDondeSoltar.pSector != null)
				{
					//  Nos mandan ir a caminar hacia ahi				
					int nRet = m_pComporUsuario.VeteAPuntoYEncara( PuntoPoner, AnguloPoner, bCorre, 
																					m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse() );
					if( nRet == 0 )
					{			
						m_uEstado = TEstado.YENDO;
						PonerEfectoAfirmacion( m_pBicho, TTiposSonidos.TS_EMPEZAR );
					}
					else
					{
						PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION );
						IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );
					}
				}
				else 
				{
					IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );
				}
			}
			else
			{
				IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );
			}
		}
		else
		{			
			// Having no decoy ends the action silently. The trap action plays a refusal sound in
			// this case.
			IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );
		}
	}


	void	GestionaOrdenDejaDeIr( TOrdenUsuario pOrdenUsuario )
	{
		// Abortamos todo lo que pueda estar haciendo
		AbortaUltimaOrden( true );

		// Solo puedo dejar de ir si estoy yendo
		if( m_uEstado == TEstado.YENDO )
		{
			// Paro la ida al destino
			m_pComporUsuario.Frena();						
			// Indico que estamos frenando
			m_uEstado = TEstado.FRENANDO;				
		}
		else
		{
			IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );
		}
	}


	// Se lo pone
	void	PonSenuelo()
	{
		// A decoy that is no longer in any container has already been dropped, and it is skipped.
		if( m_pSenuelo.GetBichoContenedorEnElQueEsta() != null )
		{
			m_pBicho.SacaDeInventarioEnPos( m_pSenuelo, m_PosDondeSoltar.Posicion, m_PosDondeSoltar.pSector, m_pBicho.m_nEscenario );			
			m_bSoltado = true;
		}
	}


	// Aborta la ultima orden para que nos retiremos sin pegotes:
	void	AbortaUltimaOrden( bool bQuitaSecuencia = true )
	{
		// Las acciones fisicas
		switch( m_uEstado )
		{
			case TEstado.PONIENDO:
				PonSenuelo();	// Lo pongo
				break;
			case TEstado.YENDO:			
			case TEstado.FRENANDO:
				break;
			default:
				break;
		}

		// La secuencia
		if( bQuitaSecuencia )
		{
			m_pComporUsuario.QuitaSecuencia();
		}

		BorraVars();
	}


	// Devuelve true si estamos dentro del frame pedido de la secuencia
	bool	SecuenciaEnMarcaDeTiempo( uint uSec )
	{
		// Sequences that carry a time mark drop on that mark. Otherwise the drop happens on frame
		// 0 of the sequence.
		return (m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo( uSec ))? 
				m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo( uSec ) :
				m_pComporUsuario.CompruebaSecuenciaEstaEnFrame( uSec, 0 );				
	}


	// Le da la secuencia a la que debe entrar para soltar el senuelo
	uint	GetSecSoltar()
	{
		// Two sequences are used: one for the normal logical state and the other for every other
		// posture.
		return (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)? 
							587u : 
							588u;
	}


	void			BorraVars()
	{
		m_uEstado 			= 	TEstado.INACTIVA;		// El estado
		m_pSenuelo 			= 	null;				// no estamos realizando nada:
		m_bSoltado			=	false;					// No se ha soltado nada:
		m_PosDondeSoltar.DP_NULL();
	}


	void			LiberaVars()
	{}
};
