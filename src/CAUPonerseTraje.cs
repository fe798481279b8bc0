/// <summary>
/// Puts on or takes off a suit that the character carries in its container. Each order verb maps to
/// a suit type and rank, BuscarTrajeTipo looks for a matching suit, and Pri_PonteTraje equips it
/// through m_pComporUsuario. If the character is not in the EL_NORMAL logical state, the order
/// first requests that state and waits in LEVANTANDOSE until the movement reports done.
/// RellenaInfoAliado reports every suit carried as flags, plus the type and rank of the one being
/// worn.
/// </summary>
public class CAUPonerseTraje : CAcUsuario
{
	// TIPOS
	enum TEstado
	{
		INACTIVA			= 0,
		/// <summary>
		/// Used only while waiting for the character to return to EL_NORMAL before dressing.
		/// </summary>
		LEVANTANDOSE		= 1,
	}

	// VARIABLES DE INSTANCIA	
	TEstado			m_uEstado;
	/// <summary>
	/// Set when an order finds a suit, and kept through LEVANTANDOSE so Run_Levantandose or
	/// IniciaDesactivacion can still equip it. It is null whenever the action is inactive.
	/// </summary>
	CBicho 			m_pTrajeAPonerse;				// Traje que se quiere poner
	
	/// <summary>
	/// Shared by RellenaInfoAliado and BuscarTrajeTipo. Each one resets it with Set and releases it
	/// with End, so one loop has to finish before the other starts.
	/// </summary>
	CLinkedListPtrIterator<TInfoBichoContenido> m_TInfoBichoContenido_Iterator = new CLinkedListPtrIterator<TInfoBichoContenido>();

	// FUNCIONES PUBLICAS
	//....................
	public			 		CAUPonerseTraje()   		{}

	public override void	End()
	{
		if( IsOk() )
		{
			LiberaVars();
			base.End();
		}				
	}
	

	/// <summary>
	/// The base result is ignored; the method returns 1 only when the base leaves the object not
	/// ok, and 0 otherwise.
	/// </summary>
	public override int 	Init( CMsb pMsb )
	{
		BorraVars();
		base.Init( pMsb );

		if( IsOk() == false )
		{
			return 1;
		}

		return 0;
	}


	/// <summary>
	/// Any base result other than Base.RET_OK becomes 1.
	/// </summary>
	public override int 	Attach( CBicho pBicho, CComporUsuario pComporUsuario )
	{
		int nRes = 1;

		if( base.Attach( pBicho, pComporUsuario ) == Base.RET_OK )
		{
			nRes = 0;
		}

		return nRes;
	}									


	public override void	Run()					
	{		
		base.Run();

		switch( m_uEstado )
		{
			case TEstado.LEVANTANDOSE:
				Run_Levantandose();
				break;
			default:
				break;
		}
	}


	/// <summary>
	/// Disguise verbs pass a rank: soldier, patrol and Japanese soldier use 1, cabo uses 2 and
	/// oficial uses 3. Other suits use the default rank 0. For example, V_USA_DISFRAZ_CABO searches
	/// for a UNIFORME with rank 2.
	/// </summary>
	public override bool	RecibeOrdenUsuario( TOrdenUsuario pOrdenUsuario )
	{
		bool	bHaGestionada = true;

		switch( pOrdenUsuario.m_Verbo )
		{
			case TOrdenUsuario.Verbo.Val.V_PONTE_TRAJENIEVE:
				GestionaOrdenPonerseTraje( TTipoTraje.TRAJENIEVE );
				break;	
				
			case TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_BUZO:
				GestionaOrdenPonerseTraje( TTipoTraje.TRAJEBUZO );
				break;		

			case TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_PRESO:
				GestionaOrdenPonerseTraje( TTipoTraje.TRAJEPRESO );
				break;	

			case TOrdenUsuario.Verbo.Val.V_PONTE_VESTIDONATACHA:
				GestionaOrdenPonerseTraje( TTipoTraje.VESTIDONATACHA );
				break;

			case TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_NIEVE_ALIADO:
				GestionaOrdenPonerseTraje(TTipoTraje.TRAJENIEVEALIADO);
				break;
			case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_SOLDADO:
				GestionaOrdenPonerseTraje(TTipoTraje.UNIFORME, 1);
				break;
			case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_PATRULLERO:
				GestionaOrdenPonerseTraje(TTipoTraje.UNIFORME, 1);
				break;
			case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_CABO:
				GestionaOrdenPonerseTraje(TTipoTraje.UNIFORME, 2);
				break;
			case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_OFICIAL:
				GestionaOrdenPonerseTraje(TTipoTraje.UNIFORME, 3);
				break;
			case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_SOLDADO_JAPONES:
				GestionaOrdenPonerseTraje(TTipoTraje.UNIFORME, 1);
				break;

			case TOrdenUsuario.Verbo.Val.V_QUITAR_TRAJE:
				GestionaOrdenQuitarseTraje();
				break;

			// Stops the action but still reports the order as not handled.
			case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				bHaGestionada = false;
				break;

			default:
				bHaGestionada = false;
				break;
		}

		return bHaGestionada;			
	}

	/// <summary>
	/// Every message is rejected, so an activation by message does nothing.
	/// </summary>
	public override bool RecibeMensaje(int iMensaje, object objParam)
	{
		return false;
	}

	public override void	IniciaActivacionPorOrdenUsuario( TOrdenUsuario pOrdenUsuario )
	{
		RecibeOrdenUsuario( pOrdenUsuario );
	}


	public override void IniciaActivacionPorMensaje(int iMensaje, object uParam)
	{
		RecibeMensaje(iMensaje, uParam);
	}

	/// <summary>
	/// Only LEVANTANDOSE needs cleanup. If another action's activation interrupts the wait, the
	/// posture is forced to normal and the suit is put on anyway. Any other motive drops the suit.
	/// State and target are always cleared at the end.
	/// </summary>
	public override void	IniciaDesactivacion( TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION )
	{
		// Logica de abortar
		switch( m_uEstado )
		{
			case TEstado.LEVANTANDOSE:
				m_pComporUsuario.Para();						
				m_pComporUsuario.QuitaSecuencia();				
				if( Motivo == TMotivoDesactivacion.ACTIVACION_DE_OTRA_ACCION )
				{
					m_pComporUsuario.CambiaPosturaASaco( CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL );
					Pri_PonteTraje();
				}
				break;
		}

		m_uEstado 			= 	TEstado.INACTIVA;		// El estado
		m_pTrajeAPonerse 			= 	null;				// no estamos realizando nada
	}


	public override bool	CompruebaEstasActiva()
	{
		return (m_uEstado != TEstado.INACTIVA);
	}


	public override bool	CompruebaPuedesSerDesactivada()
	{
		return true;
	}


	public override void	RellenaInfoAliado( TInfoAliado pInfoAliado )
	{
		base.RellenaInfoAliado( pInfoAliado );
		// Without a container, nothing is reported, not even the suit being worn.
		if(m_pBicho.GetContenedor() != null)
		{
			// Comprobamos que bichos lleva y si llevan algun atributo se pone
			CLinkedListPtr<TInfoBichoContenido> pListaBichosContenidos = m_pBicho.GetContenedor().GetListaBichosContenidos();
			for( m_TInfoBichoContenido_Iterator.Set( pListaBichosContenidos ); m_TInfoBichoContenido_Iterator.IsAtEnd == false; ++m_TInfoBichoContenido_Iterator )
			{
				TInfoBichoContenido InfoBicho = (TInfoBichoContenido)m_TInfoBichoContenido_Iterator;
				// Only TPB_TRAJEGENERICO entries count, and their GetInfoEspecial is read as
				// TInfoTraje. Each suit carried sets its own flag, so several flags can be set at
				// once.
				switch(InfoBicho.pBicho.GetTipoBicho())
				{
					case TipoBicho.TPB_TRAJEGENERICO:
						switch(((TInfoTraje)InfoBicho.pBicho.GetInfoEspecial()).TipoTraje)
						{
							case TTipoTraje.TRAJENIEVE:								
								pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_TRAJE_NIEVE);
								break;
							case TTipoTraje.TRAJEBUZO:								
								pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_EQUIPO_BUCEO);
								break;															
							case TTipoTraje.TRAJEPRESO:			
														
								pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_TRAJE_PRESO);
								break;
							case TTipoTraje.VESTIDONATACHA:
								// A VESTIDONATACHA with ASPECTO_CHINA sets the JAPO variant of the
								// flag instead.
								if(((TInfoTraje)InfoBicho.pBicho.GetInfoEspecial()).Aspecto==TipoAspecto.ASPECTO_CHINA)
								{
									pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_VESTIDONATACHA_JAPO);
								}
								else
								{
									pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_VESTIDONATACHA);
								}
								break;
							case TTipoTraje.TRAJENIEVEALIADO:
								pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_TRAJE_NIEVE_ALIADO);
								break;
							case TTipoTraje.UNIFORME:
								// A Japanese uniform sets a flag only at rank 1. Non-Japanese
								// uniforms map ranks 1 to 3, and any other rank sets no flag.
								if(((TInfoTraje)InfoBicho.pBicho.GetInfoEspecial()).bEsJapones)
								{
									if(((TInfoTraje)InfoBicho.pBicho.GetInfoEspecial()).RangoTraje == 1)
									{
										pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_DISFRAZ_SOLDADO_JAPONES);
									}
								}
								else
								{
									switch(((TInfoTraje)InfoBicho.pBicho.GetInfoEspecial()).RangoTraje)
									{
										case 1:
											pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_DISFRAZ_SOLDADO);
											break;
										case 2:
											pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_DISFRAZ_CABO);
											break;
										case 3:
											pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_DISFRAZ_OFICIAL);
											break;
									}
								}							
								break;
						}
						break;
				}
			}
			m_TInfoBichoContenido_Iterator.End();
			// The worn suit is reported apart from the carried ones, as its type and rank.
			if(m_pComporUsuario.GetTrajePuesto() != null)
			{
				TInfoTraje pTraje = (TInfoTraje)m_pComporUsuario.GetTrajePuesto().GetInfoEspecial();
				pInfoAliado.TipoTraje = pTraje.TipoTraje;
				pInfoAliado.RangoTraje = pTraje.RangoTraje;
			}
	
		}	
		
	}

	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_PONERSE_TRAJE;
	}


	public override int		Serialise( ISavRW _pRW )
	{
		// When loading, the fields are cleared first. The state must be written before the suit
		// pointer, in the same order on save and load.
		if( _pRW.IsReading() ) BorraVars();

		base.Serialise( _pRW );

		if( IsOk() )
		{			
			m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
			m_pTrajeAPonerse = _pRW.savPtr(m_pTrajeAPonerse);
		}

		return 0;
	}


	// FUNCIONES PRIVADAS
	//....................


	void	GestionaOrdenPonerseTraje( TTipoTraje TrajeAPonerse, int Rango = 0 )
	{				
		// Both type and rank must match exactly, so a non-uniform suit is found only if its rank
		// is 0.
		m_pTrajeAPonerse = BuscarTrajeTipo(TrajeAPonerse, Rango);
		if( m_pTrajeAPonerse != null)
		{			
			// The order requests EL_NORMAL and defers dressing to Run_Levantandose. In EL_NORMAL
			// the suit is equipped and the action ends in the same call.
			if(m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
			{
				m_pComporUsuario.CambiaEstadoLogico( CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);								
				m_uEstado = TEstado.LEVANTANDOSE;
			}
			else
			{
				PonerEfectoAfirmacion( m_pBicho, TTiposSonidos.TS_EMPEZAR );		
				Pri_PonteTraje();
				IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );						
			}
		}
		else
		{
			PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION );
			IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );		
		}
	}


	void	GestionaOrdenQuitarseTraje()
	{
		// Removes a suit only if one is worn; the action ends either way.
		if( m_pComporUsuario.GetTrajePuesto() != null )
		{
			Pri_QuitaTraje();	
			PlaySonidoESA( m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA );
		}

		IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );		
	}


	/// <summary>
	/// Returns the first matching suit in the container list, or null. The loop condition stops at
	/// the first match.
	/// </summary>
	CBicho	BuscarTrajeTipo( TTipoTraje TipoTraje, int Rango = 0 )
	{
		CBicho TrajeTipo = null;
		CContenedor pContenedor = m_pBicho.GetContenedor();
		if( pContenedor == null )
		{
			return TrajeTipo;
		}
		// The container is fetched again here, after the same null check as RellenaInfoAliado.
		CLinkedListPtr<TInfoBichoContenido> pListaBichosContenidos = m_pBicho.GetContenedor().GetListaBichosContenidos();
		// Recorremos la lista buscando un traje
		for( m_TInfoBichoContenido_Iterator.Set( pListaBichosContenidos ); m_TInfoBichoContenido_Iterator.IsAtEnd == false && TrajeTipo == null; ++m_TInfoBichoContenido_Iterator )
		{
			TInfoBichoContenido InfoBicho = (TInfoBichoContenido)m_TInfoBichoContenido_Iterator;
			if( InfoBicho.pBicho.GetTipoBicho() == TipoBicho.TPB_TRAJEGENERICO && ((TInfoTraje)InfoBicho.pBicho.GetInfoEspecial()).TipoTraje == TipoTraje 
				&& ((TInfoTraje)InfoBicho.pBicho.GetInfoEspecial()).RangoTraje == Rango )
			{
				TrajeTipo = InfoBicho.pBicho;
			}
		}
		m_TInfoBichoContenido_Iterator.End();
		return TrajeTipo;
	}	
		
	
	
	/// <summary>
	/// Any other movement state keeps the action waiting here on later Run calls.
	/// </summary>
	void	Run_Levantandose()	
	{
		// Ha llegado ya al destino
		if( m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO ) 
		{
			Pri_PonteTraje();
			IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );							
		}
	}


	/// <summary>
	/// A worn suit is removed with SetTraje(null) before m_pTrajeAPonerse is set, so at most one
	/// suit is passed to SetTraje as worn.
	/// </summary>
	void	Pri_PonteTraje()
	{
		// Si estaba llevando uno puesto, lo apartamos el anterior.
		if(m_pComporUsuario.GetTrajePuesto() != null)
		{
			Pri_QuitaTraje();
		}
		m_pComporUsuario.SetTraje(m_pTrajeAPonerse);
	}


	void	Pri_QuitaTraje()
	{
		m_pComporUsuario.SetTraje(null);
	}



	/// <summary>
	/// Also called by Serialise before reading, so loaded values start from an inactive state.
	/// </summary>
	void			BorraVars()
	{
		m_uEstado 			= 	TEstado.INACTIVA;		// El estado
		m_pTrajeAPonerse 			= 	null;				// no estamos realizando nada:
	}


	void			LiberaVars()
	{}
};
