/// <summary>	Conjunto de tareas relacionadas con soltar bichos en el juego. </summary>
public class CAUSoltarBicho : CAcUsuario
{
	/// <summary>	Instantiates a new CAUSoltarBicho. </summary>
	public				CAUSoltarBicho					(								    	) {}

	public override void		End						(								    	)
	{
		if( IsOk() )
		{
			LiberaVars				(								    );
			base.End				(								    );
		}
	}

	public override int			Init					(CMsb						pMsb		)
	{
		BorraVars			(								    );

		// The return value of base.Init is not used; success is judged by IsOk, giving 1 on
		// failure and 0 otherwise.
		base.Init			( pMsb							);

		if( IsOk()	== false )	{	return 1;	}
		return						0;
	}

	public override int			Attach					(
															CBicho						p_pBicho,
															CComporUsuario              p_pComporUsuario
														)
	{
		int						result							= 1;
		// Any previous release target is cleared first; Attach returns 0 only when base.Attach
		// does.
		BorraVars				(								);
		if( base.Attach			(p_pBicho,p_pComporUsuario		) == 0	)
		{
			result = 0;
		}

		return result;
	}

	public override void		Run						(				) 
	{
		base.Run();

		// Each tick hands off to the handler for the current state; INACTIVA and unknown values do
		// nothing.
		switch( m_uEstado )
		{
		default:
		// Fall through.
		case TEstado.INACTIVA:								break;
		case TEstado.YENDO_A_SOLTAR_BICHO:						Run_YendoASoltarBicho			(	);break;
		case TEstado.GIRANDO_PARA_SOLTAR_BICHO:					Run_GirandoParaSoltarBicho		(	);break;
		case TEstado.SOLTANDO_BICHO:							Run_SoltandoBicho				(	);break;
		case TEstado.FRENANDO:									Run_Frenando					(	);break;
		}
	}

	public override bool		RecibeOrdenUsuario		( TOrdenUsuario				p_OrdenUsuario		)
	{
		bool result = true;

		switch( p_OrdenUsuario.m_Verbo )
		{
		default:
			result = false;
		break;

		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
			GestionaOrdenDejaDeIr				( p_OrdenUsuario );
		break;
		case TOrdenUsuario.Verbo.Val.V_SUELTA_BICHO_DESDE_INVENTARIO:
			GestionaOrdenSueltaDesdeInventario	( p_OrdenUsuario );
		break;
		case TOrdenUsuario.Verbo.Val.V_SUELTA_BICHO_DESDE_JUEGO:
			// Repeating the release order for the object already being released is ignored but
			// still reported as handled.
			if( p_OrdenUsuario.u.InfoSoltar.pObjeto != m_pBichoASoltar )
			{
				GestionaOrdenSueltaDesdeJuego		( p_OrdenUsuario );
			}
		break;
		}

		return result;
	}

	public override void		IniciaActivacionPorOrdenUsuario			( TOrdenUsuario		p_OrdenUsuario )
	{
		RecibeOrdenUsuario				( p_OrdenUsuario		);
	}

	public override void		IniciaDesactivacion	( TMotivoDesactivacion p_Motivo = TMotivoDesactivacion.FIN_ACCION	)
	{
		if( p_Motivo != TMotivoDesactivacion.TRANSICION )
		{
			m_pComporUsuario.QuitaSecuencia					(									);
		}

		// An interrupted release still drops the object. If the sequence was under way and nothing
		// has been dropped yet, the sequence's representative frames are shown and Suelta tries
		// the stored position. GetNumSec reads m_pBichoASoltar, so the null check must stay before
		// it.
		if( ( m_bSoltado == false ) && ( m_uEstado == TEstado.SOLTANDO_BICHO ) && ( m_pBichoASoltar != null ) )
		{
			m_pComporUsuario.ActivaFramesRepresentativos	( GetNumSec(								) );
			Suelta											(									);
		}

		// Undoes SetApartable(false) from Run_GirandoParaSoltarBicho and clears the object's
		// non-transferable mark before the reference is dropped.
		m_pBicho.SetApartable							( true								);
		if( m_pBichoASoltar != null )
		{
			m_pBichoASoltar.SetNoTransferiblePorUso		( false								);
		}

		m_pComporUsuario.Para							(									);
		m_pBichoASoltar = null;
		m_uEstado = TEstado.INACTIVA;
		m_pComporUsuario.ActivaIniciativaPropia			( false								);
		m_DescPosSoltar.DP_NULL							(									);
		m_bSoltado = false;
	}

	public override bool		CompruebaEstasActiva	( )								{ return ( m_uEstado != TEstado.INACTIVA );}

	public override IdAU.Val	GetId					(					)			{ return IdAU.Val.ID_AU_SOLTAR_BICHO; }

	public override int			Serialise				( ISavRW _pRW	)
	{
		if( _pRW.IsReading( ) == true )
		{
			BorraVars( );
		}

		base.Serialise( _pRW );

		if( IsOk() == true )
		{
			// Reading and writing follow the same order: state byte, object reference, drop
			// position, then released flag.
			m_uEstado					= (TEstado)_pRW.savType	( (byte)m_uEstado		);
			m_pBichoASoltar				= _pRW.savPtr			( m_pBichoASoltar		);
			m_DescPosSoltar.Serialise	( _pRW );
			m_bSoltado					= _pRW.savType			( m_bSoltado			);
		}

		return 0;
	}
    // MIS METODOS.
    private void				Run_YendoASoltarBicho			(			)
	{
		// Polls the walk to the drop point. Arrival computes the drop position and starts turning,
		// and a failure of the walk or of that step ends the action.
		switch( m_pComporUsuario.GetEstadoMovimiento(			) )
		{
		default:
		// Fall through.
		case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:					break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );
		break;
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			if( GiraYSueltaBicho		(				) == false )	{ IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION ); }
		break;
		}
	}

	private void				Run_GirandoParaSoltarBicho			( )
	{
		if( m_pBichoASoltar == null )
		{
			// Si no tengo bicho, la secuencia es inútil.
			IniciaDesactivacion					( TMotivoDesactivacion.FIN_ACCION	);
			return;
		}
		switch( m_pComporUsuario.GetEstadoMovimiento() )
		{
		default:
		// Fall through.
		case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:								break;
		// Once the turn is finished, the character is made non-apartable and the release sequence
		// starts; m_bSoltado is reset so the drop happens once.
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			m_pComporUsuario.ActivaIniciativaPropia			( true									);
			m_pBicho.SetApartable							( false );
			m_pComporUsuario.PonSecuencia					( GetNumSec(											));
			m_bSoltado = false;
			m_uEstado										= TEstado.SOLTANDO_BICHO;
		break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			IniciaDesactivacion					( TMotivoDesactivacion.FIN_ACCION	);
		break;
		}
	}

	private void				Run_SoltandoBicho						( )
	{
		// Every tick re-checks that GetBichoHabitaculoEnElQueEsta is null and that the object is
		// still transferable; the action ends otherwise.
		if( PuedoSoltar() == false )
		{
			IniciaDesactivacion						( TMotivoDesactivacion.FIN_ACCION	);
			return;
		}
		switch( m_pComporUsuario.GetEstadoAnim() )
		{
		default:
		break;
		case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
			// Drops the object at the time mark. Only a successful Suelta sets m_bSoltado, so a
			// refused position is tried again on later ticks while the mark holds.
			if( m_bSoltado == false && m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo( GetNumSec()	,	null)	== true )
			{
				// En el punto clave, suelto el bicho.
				if( Suelta						(										) == true )
				{
					m_bSoltado = true; // Ya he soltado el bicho, no lo suelto en DEJAR ACT.
					PlaySonidoESA				( m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA );
				}
			}
		break;
		case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
		case CGestorAnimPeaton.TEstadoEjecucion.STE_SEC_QUITADA:
			// No hay marca de tiempo, lo suelto al final de todo.
			if(m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo( GetNumSec())== false )
			{
				// A sequence without a mark drops the object at its end. m_bSoltado is set before
				// IniciaDesactivacion so deactivation does not drop it a second time.
				Suelta				(													);
				m_bSoltado = true; // Ya he soltado el bicho, no lo suelto en DEJAR ACT.
			}
			// Si ya había utilizado la secuencia de soltado, no intento soltarlo, directamente fuera.
			IniciaDesactivacion							(								);
		break;
		}
		// Fuera.
	}

	private void				Run_Frenando						( )
	{
		// Voy detenido. Ya tengo dirección y estado logico corrrecto.
		if( m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO )
		{
			// Either outcome of the brake ends the action.
			IniciaDesactivacion					( TMotivoDesactivacion.FIN_ACCION		);
		}
	}

	private void				BorraVars							(	)
	{
		m_uEstado				= TEstado.INACTIVA;
		m_pBichoASoltar			= null;
		m_DescPosSoltar.DP_NULL	();
		m_bSoltado = false;
	}

	private void				LiberaVars							(	)
	{
	}

	private void				GestionaOrdenSueltaDesdeInventario	( TOrdenUsuario p_OrdenUsuario )
	{
		// A release from the inventory is immediate: there is no walk or turn, the object is
		// placed at the computed position at once, and m_uEstado is not changed.
		m_pComporUsuario.Para					(								);
		m_pBichoASoltar									= p_OrdenUsuario.u.InfoSoltar.pObjeto;
		if(	PuedoSoltar									(								) == true &&
			SoltadorObjetos.CalcPosicionSoltarObjeto(
													m_pBicho,
													m_pBichoASoltar,
													ref m_DescPosSoltar.Posicion,
													ref m_DescPosSoltar.pSector,
													GetTipoSuelta(),
													null, // Sin volumen colision.
													true // Permitir buscar otra superficie menos arriba/menos abajo
													)	)
		{
			PlaySonidoESA						( m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA );
			Suelta								(									);
		}

		// Fijo desde el uso del inventario como cualquier otro objeto desde menús.
		Globals.g_pInventario.GetInterfazInventario().DesbloqueaInterfaz();
		// The reference is cleared so later orders and deactivation do not touch this object.
		m_pBichoASoltar = null;
	}

	private void				GestionaOrdenSueltaDesdeJuego		( TOrdenUsuario p_OrdenUsuario )
	{
		m_pComporUsuario.Para					(								);
		m_pBichoASoltar						= p_OrdenUsuario.u.InfoSoltar.pObjeto;
		// A release from the game turns toward the drop point through GiraYSueltaBicho; a failure
		// of either check ends the action.
		if(	PuedoSoltar							(								) == false )
		{
			IniciaDesactivacion					( TMotivoDesactivacion.FIN_ACCION		);
			return;
		}
		if( GiraYSueltaBicho( ) == false )
		{
			// Fallo al soltarme.
			IniciaDesactivacion					( TMotivoDesactivacion.FIN_ACCION		);
			return;
		}
	}

	private void				GestionaOrdenSueltaBombaEnPosicion		( TOrdenUsuario p_OrdenUsuario )
	{
		m_pComporUsuario.Para					(								);
		m_pBichoASoltar									= m_pBicho.BuscaBichoEnInventarioDeTipo( TipoBicho.TPB_BOMBA_ACT );
		if( m_pBichoASoltar != null )
		{
			m_pBichoASoltar.SetNoTransferiblePorUso (true);
		}
		if(	PuedoSoltar									(									) == false )
		{
			IniciaDesactivacion							( TMotivoDesactivacion.FIN_ACCION	);
			return;
		}
		m_pComporUsuario.ActivaIniciativaPropia			( true								);
		m_pComporUsuario.VeteAPunto						(	p_OrdenUsuario.u.Pos.Posicion,
															p_OrdenUsuario.u.Pos.pSector,
															p_OrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE,
															m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse() );
		m_uEstado										= TEstado.YENDO_A_SOLTAR_BICHO;
	}

	private void				GestionaOrdenDejaDeIr				( TOrdenUsuario p_OrdenUsuario	)
	{
		switch( m_uEstado )
		{
		case TEstado.YENDO_A_SOLTAR_BICHO:
			// Braking is used only while standing in EL_NORMAL; in any other logical state the
			// walk is dropped at once.
			if( m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL )
			{
				m_uEstado								= TEstado.FRENANDO;
				m_pComporUsuario.Frena					(				);
			}
			else
			{
				IniciaDesactivacion						( TMotivoDesactivacion.FIN_ACCION	);
			}
		break;
		case TEstado.GIRANDO_PARA_SOLTAR_BICHO:
			// A turn in progress is abandoned outright; other states ignore the order.
			IniciaDesactivacion							( TMotivoDesactivacion.FIN_ACCION	);
		break;
		}
	}

	private bool			Suelta											(			)
	{
		bool result = false;

		// The stored drop position is checked again against the character's current angle before
		// the object leaves the inventory; if the check fails, false is returned and nothing
		// changes.
		if(SoltadorObjetos.PosicionSoltarBichoValida(m_pBicho, m_pBichoASoltar, m_DescPosSoltar.Posicion, m_DescPosSoltar.pSector,
					m_pBicho.GetAngulo(),GetTipoSuelta(), null,true) == true )
		{
			m_pComporUsuario.ActivaIniciativaPropia		( true			);

			m_pBichoASoltar.SetEnInventarioDeViaje(false);
			m_pBicho.SacaDeInventarioEnPos				(	m_pBichoASoltar,
															m_DescPosSoltar.Posicion,
															m_DescPosSoltar.pSector,
															m_pBicho.m_nEscenario
														);
			result = true;
		}

		return result;
	}

	private bool				GiraYSueltaBicho(					)
	{
		bool result = false;

		// Fills m_DescPosSoltar through the ref arguments and then only turns; the drop itself
		// waits for Run_GirandoParaSoltarBicho and Run_SoltandoBicho.
		if(		PuedoSoltar	(							) == true &&
				SoltadorObjetos.CalcPosicionSoltarObjeto(
											m_pBicho, m_pBichoASoltar,
											ref m_DescPosSoltar.Posicion,
											ref m_DescPosSoltar.pSector,
											GetTipoSuelta(),
											null, // Sin volumen colision.
											true // Permitir buscar otra superficie menos arriba/menos abajo
										) == true
		)
		{
			m_pComporUsuario.EncaraHaciaPosicion			( m_DescPosSoltar	);
			m_uEstado										= TEstado.GIRANDO_PARA_SOLTAR_BICHO;
			result = true;
		}

		return result;
	}

	private uint				GetNumSec									(									)
	{
		// For example, in EL_NORMAL an object whose cogible bit 8u is set gives 589, and without
		// the bit 587. Crouched gives 588, or uint.MaxValue when the bit is set. Any other logical
		// state also gives uint.MaxValue.
		bool bEsAgachableObjeto = m_pBichoASoltar.GetFlagsCogible().IsSet( 8u );
		uint uNumSec = uint.MaxValue;

		// Si estoy andando, la secuencia es para soltar, sino para dejar.
		switch( m_pBicho.GetGEL().GetEstadoLogico() )
		{
		case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
			if( bEsAgachableObjeto )
			{
				uNumSec = 589;
			}
			else
			{
				uNumSec = 587;
			}
		break;
		case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
			if( bEsAgachableObjeto )
			{
				uNumSec = uint.MaxValue;
			}
			else
			{
				uNumSec = 588;
			}
		break;
		}

		return uNumSec;
	}

	private TiposSuelta			GetTipoSuelta( )
	{
		TiposSuelta result;
		// A vehicle whose habitaculo has bit 32u set prefers a nearby shore. Otherwise a diving
		// character is limited to SUELTA_SOLO_EN_ACUATICO, and every other case uses
		// SUELTA_EN_CAMINABLE.
		CHabitaculo	habitaculo = m_pBichoASoltar.GetHabitaculo();
		// Si es un vehículo , suéltalo prefereentemente en orilla cercana.
		if(   habitaculo != null &&
			( habitaculo.GetnFlags() & 32u ) != 0 &&
			m_pBichoASoltar.GetTipoBicho() == TipoBicho.TPB_VEHICULO
		)
		{
			result = TiposSuelta.SUELTA_PREFERENTEMENTE_EN_ORILLA_CERCANA;
		}
		else if( m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO )
		{
			result = TiposSuelta.SUELTA_SOLO_EN_ACUATICO;
		}
		else
		{
			result = TiposSuelta.SUELTA_EN_CAMINABLE;
		}

		return result;
	}

	private bool				PuedoSoltar			(				)
	{
		bool result = false;

		// Release needs GetBichoHabitaculoEnElQueEsta to return null, an object to be set, and
		// that object to report itself transferable.
		if( m_pBicho.GetBichoHabitaculoEnElQueEsta() == null &&
			m_pBichoASoltar != null &&
			m_pBichoASoltar.EsTransferiblePorUso( )
		)
		{
			result = true;
		}

		return result;
	}

	// MIS VARS.
	private TEstado				m_uEstado;
	private CBicho				m_pBichoASoltar;
	private bool				m_bSoltado; // Para saber si tengo que soltar el bicho antes de salir xk me han cortado en plena secuencia.
	/// <summary>
	/// The drop position and sector filled by CalcPosicionSoltarObjeto and reused by Suelta;
	/// DP_NULL resets it.
	/// </summary>
	private TDescriptorPosicion	m_DescPosSoltar = new TDescriptorPosicion();

	/// <summary>
	/// Saved as a byte, so the values must stay as they are.
	/// </summary>
	enum TEstado : int
	{
		INACTIVA						=  0,
		GIRANDO_PARA_SOLTAR_BICHO		=  1,
		YENDO_A_SOLTAR_BICHO			=  2,
		SOLTANDO_BICHO					=  3,
		FRENANDO						=  4
	};

}
