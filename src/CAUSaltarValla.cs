/// <summary>
/// Drives a character through jumping a fence as a state machine stepped by Run. A V_SALTA_VALLA
/// order picks an access point on the fence's left or right side, or lets EligeCaminoMasCorto
/// choose between both, and walks there. On arrival the character stands up if crouched, stops, and
/// hands the jump to the motor with SaltaValla. Once the motor reports done or failed, the action
/// deactivates. m_uEstado and the fence in m_pValla are the shared state: BorraVars resets them,
/// deactivation clears them and Serialise saves them. A V_DEJA_DE_IR order brakes the walk, while a
/// jump under way ignores it and reports that it cannot be deactivated.
/// </summary>
public class CAUSaltarValla : CAcUsuario
{
	/// <summary>	Instantiates a new CAUSaltarValla. </summary>
	public		CAUSaltarValla					(			    ) {}

	public override void	End					(			    )
	{
		// Nothing is done, base.End included, unless IsOk reports the action valid.
		if( IsOk() )
		{
			LiberaVars		(				    );
			base.End		(                   );
		}
	}

	public override int		Init				( CMsb p_Msb    )
	{
		// State and fence are cleared before base initialisation, so a reused instance starts
		// INACTIVA with no fence.
		BorraVars			(                   );

		return base.Init	( p_Msb         );
	}

	public override int		Attach				( CBicho p_pBicho, CComporUsuario p_pComporUsuario	)
	{
		return base.Attach( p_pBicho, p_pComporUsuario );
	}

	public override void	Run					(				) 
	{
		base.Run();

		// Each tick hands off to the handler for the current state; INACTIVA, CAYENDO and unknown
		// values do nothing here.
		switch( m_uEstado )
		{
		default:
		// Fall through.
		case TEstado.INACTIVA:
		case TEstado.CAYENDO:					break;
		case TEstado.YENDO_A_SALTAR_VALLA:		Run_YendoASaltarValla			(	);break;
		case TEstado.SALTANDO:					Run_SaltandoValla				(	);break;
		case TEstado.LEVANTANDOSE_PARA_SALTAR:	Run_LevantandoseParaSaltar		(	);break;
		case TEstado.FRENANDO:					Run_Frenando					(	);break;
		}
	}

	public override bool	RecibeOrdenUsuario	( TOrdenUsuario p_OrdenUsuario	)
	{
		bool result = true;

		// Returns false only for verbs this action does not handle; a handled verb returns true
		// even when its handler started nothing.
		switch( p_OrdenUsuario.m_Verbo )
		{
		default:
			result = false;
		break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:	GestionaOrdenDejaDeIr				( p_OrdenUsuario );break;
		case TOrdenUsuario.Verbo.Val.V_SALTA_VALLA:	GestionaOrdenSaltarValla			( p_OrdenUsuario );break;
		}

		return					result;
	}

	public override void	IniciaActivacionPorOrdenUsuario	( TOrdenUsuario p_OrdenUsuario )
	{
		// Activation goes through the same verb dispatch, and its bool result is dropped.
		RecibeOrdenUsuario		( p_OrdenUsuario                    );
	}

	public override void	IniciaDesactivacion	( TMotivoDesactivacion p_Motivo = TMotivoDesactivacion.FIN_ACCION	)
	{
		// On deactivation the walk is stopped, except during SALTANDO, so a jump already given to
		// the motor is left to finish.
		if( m_uEstado != TEstado.SALTANDO )
		{
			m_pComporUsuario.Para									(				);
		}
		m_pComporUsuario.ActivaIniciativaPropia						( false			);
		m_uEstado = TEstado.INACTIVA;
		m_pValla = null;
	}

	public override bool	CompruebaEstasActiva( )
	{
		return ( m_uEstado != TEstado.INACTIVA );
	}

	public override bool	CompruebaPuedesSerDesactivada( )
	{
		bool result = false;

		// Only SALTANDO refuses deactivation, matching IniciaDesactivacion, which leaves a running
		// jump alone.
		if( m_uEstado != TEstado.SALTANDO )
		{
			result = true;
		}

		return result;
	}

	public override IdAU.Val	GetId								(					){ return IdAU.Val.ID_AU_SALTAR_VALLA; }

	public override void		RellenaInfoAliado					( TInfoAliado	p_InfoAliado )
	{
		// Sets a single capability bit in FlagsPuedeUsar and fills nothing else.
		p_InfoAliado.FlagsPuedeUsar.Set								( 256u );
	}

	public override int		Serialise							( ISavRW p_RW		)
	{
		// When loading, fields are reset first, so nothing from the previous state survives if
		// IsOk then turns out false.
		if( p_RW.IsReading() )
		{
			BorraVars();
		}

		base.Serialise											( p_RW				);

		if( IsOk() )
		{
			// The state travels as a byte and the fence as an object reference; reading and
			// writing use the same calls in the same order, so that order must be kept.
			m_uEstado											= (TEstado)p_RW.savType( (byte)m_uEstado );
			m_pValla											= p_RW.savPtr( m_pValla );
		}
		return 0;
	}

	// MIS METODOS.
	private void			Run_YendoASaltarValla					(				)
	{
		// Polls the walk started by GestionaOrdenSaltarValla: still running waits, failed ends the
		// action, and arrived starts the jump or the stand-up.
		switch( m_pComporUsuario.GetEstadoMovimiento(				) )
		{
		case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:									break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			IniciaDesactivacion								( TMotivoDesactivacion.FIN_ACCION	);
		break;
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			if( !m_pBicho.EstaAgachado() )
			{
				// Si no esta agachado, salta directamente.
				m_pComporUsuario.Para							(					);
				// From here the motor owns the jump, and Run_SaltandoValla follows its state.
				m_pBicho.GetMotor().SaltaValla					( m_pValla			);
				m_uEstado										= TEstado.SALTANDO;
			}
			else
			{
				// Si esta agachado, ponlo de pie.
				m_pComporUsuario.CambiaEstadoLogico				( CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null	);
				// The jump waits until the movement manager reports the change to EL_NORMAL as
				// complete.
				m_uEstado										= TEstado.LEVANTANDOSE_PARA_SALTAR;
			}
		break;
		}
	}


	private void			Run_SaltandoValla					(				)
	{
		// Done and failed both end the action; only success first plays the logical sound at the
		// character's position and sector.
		switch( m_pBicho.GetMotor().GetEstado() )
		{
		case CMotor.TEstado.ST_EJECUTANDO:															break;
		case CMotor.TEstado.ST_FALLADO:
			IniciaDesactivacion								( TMotivoDesactivacion.FIN_ACCION	);
		break;
		case CMotor.TEstado.ST_CUMPLIDO:
			PrimSonidos.PlaySonidoLogico( Base.STR2FLI( 'S', 'A', 'H', 'I' ),
											m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho );
			IniciaDesactivacion								( TMotivoDesactivacion.FIN_ACCION	);
		break;
		}
	}

	private void			Run_LevantandoseParaSaltar			(				)
	{
		// Once standing completes, the character jumps if the fence is still set and otherwise
		// ends the action.
		if(m_pComporUsuario.GetEstadoMovimiento()==CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)	{
			if(m_pValla!=null)	{
				m_pComporUsuario.Para						(				);
				m_pBicho.GetMotor().SaltaValla				( m_pValla		);
				m_uEstado									= TEstado.SALTANDO;
			} else { // Lo has soltado antes de que te incorporaras!
				IniciaDesactivacion							( TMotivoDesactivacion.FIN_ACCION	);
			}
		}
	}


	private void			Run_Frenando						(				) 
	{
		// Either outcome of the brake ends the action; FRENANDO is set only by
		// GestionaOrdenDejaDeIr.
		if( m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO )
		{
			IniciaDesactivacion									( TMotivoDesactivacion.FIN_ACCION		);
		}
	}

	private void			GestionaOrdenSaltarValla			( TOrdenUsuario p_OrdenUsuario	)
	{
		// With a null fence the order has no effect: no walk starts and the state is unchanged.
		if( p_OrdenUsuario.u.InfoVallaInteresante.pValla != null )
		{
			m_pComporUsuario.ActivaIniciativaPropia				( true							);
			m_pValla											= p_OrdenUsuario.u.InfoVallaInteresante.pValla;

			// CORRE mode makes the walk to the access point a run.
			bool bEsCorriendo									= p_OrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
			// Veo hacia donde tengo "accesible" la valla.
			int				nCaminosEvaluables					= 0;
			// Holds up to two candidate access points, one per side; both slots are nulled first
			// so an unused slot carries no stale position.
			TDescriptorPosicion[]	aPosCaminosPosibles			= Arrays.NewArray<TDescriptorPosicion>( 2 );
			aPosCaminosPosibles[0].DP_NULL						(								);
			aPosCaminosPosibles[1].DP_NULL						(								);

			CGestorEstadosLogicos.TEstadoLogico	EL_MaximoParaMoverse	= m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			// With one accessible side the character walks straight there. For example, left
			// sector set and right null calls VeteAPunto with the left access point, and a 0
			// return gives YENDO_A_SALTAR_VALLA while any other value ends the action. If neither
			// side is set, no walk starts.
			if( p_OrdenUsuario.u.InfoVallaInteresante.pSectorIzquierdo != null )
			{
				if( p_OrdenUsuario.u.InfoVallaInteresante.pSectorDerecho == null )
				{
					// Si solo me puedo mover en un sentido (solo izquierda), lo hago así y termino,
					if( m_pComporUsuario.VeteAPunto					( p_OrdenUsuario.u.InfoVallaInteresante.v3PosAccesoIzquierda,
																		p_OrdenUsuario.u.InfoVallaInteresante.pSectorIzquierdo,
																		bEsCorriendo,
																		EL_MaximoParaMoverse
																	) == 0
						)
					{
						m_uEstado									= TEstado.YENDO_A_SALTAR_VALLA;
					}
					else
					{
						IniciaDesactivacion							( TMotivoDesactivacion.FIN_ACCION	);
					}
				}
				else
				{
					// When both sides are accessible, the left point fills slot 0 and the right
					// fills slot 1, so nCaminosEvaluables reaches 2 and the shortest-path choice
					// below runs.
					aPosCaminosPosibles[nCaminosEvaluables].Posicion= p_OrdenUsuario.u.InfoVallaInteresante.v3PosAccesoIzquierda;
					aPosCaminosPosibles[nCaminosEvaluables].pSector	= p_OrdenUsuario.u.InfoVallaInteresante.pSectorIzquierdo;
					++nCaminosEvaluables;
				}
			}

			if( p_OrdenUsuario.u.InfoVallaInteresante.pSectorDerecho != null )
			{
				if( p_OrdenUsuario.u.InfoVallaInteresante.pSectorIzquierdo == null )
				{
					if(m_pComporUsuario.VeteAPunto				( p_OrdenUsuario.u.InfoVallaInteresante.v3PosAccesoDerecha,
																	p_OrdenUsuario.u.InfoVallaInteresante.pSectorDerecho,
																	bEsCorriendo,
																	EL_MaximoParaMoverse
																) == 0
					  )
					{
						m_uEstado								= TEstado.YENDO_A_SALTAR_VALLA;
					}
					else
					{
						IniciaDesactivacion						( TMotivoDesactivacion.FIN_ACCION	);
					}
				}
				else
				{
					aPosCaminosPosibles[nCaminosEvaluables].Posicion= p_OrdenUsuario.u.InfoVallaInteresante.v3PosAccesoDerecha;
					aPosCaminosPosibles[nCaminosEvaluables].pSector	= p_OrdenUsuario.u.InfoVallaInteresante.pSectorDerecho;
					++nCaminosEvaluables;
				}
			}

			// Si ambas son practicables, elijo la más "fácil".
			if( nCaminosEvaluables > 1 )
			{
				uint	uDistanciaFinalUsada	= 0;
				// EligeCaminoMasCorto returns 0 once a side is chosen and the walk started (the
				// side's index comes back through the ref argument), which leads to
				// YENDO_A_SALTAR_VALLA; a failure ends the action.
				int nIndiceElegido				= m_pComporUsuario.EligeCaminoMasCorto	(
																		aPosCaminosPosibles, nCaminosEvaluables,
																		bEsCorriendo, ref uDistanciaFinalUsada,
																		EL_MaximoParaMoverse
																			);

				if( nIndiceElegido == 0 )
				{
					m_uEstado										= TEstado.YENDO_A_SALTAR_VALLA;
				}
				else
				{
					IniciaDesactivacion								( TMotivoDesactivacion.FIN_ACCION	);
				}
			}
		}
    }

    private void			GestionaOrdenDejaDeIr				( TOrdenUsuario p_OrdenUsuario	)
	{
		switch( m_uEstado )
		{
		default:
		// Fall through.
		case TEstado.INACTIVA:																break;
		case TEstado.YENDO_A_SALTAR_VALLA:
			// Braking is used only while standing in EL_NORMAL; in any other logical state the
			// walk is dropped at once by deactivating.
			if( m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL )
			{
				m_uEstado									= TEstado.FRENANDO;
				m_pComporUsuario.Frena						(				);
			}
			else
			{
				IniciaDesactivacion							( TMotivoDesactivacion.FIN_ACCION	);
			}
		break;
		// A stop order is ignored once the jump is under way or the action is already braking or
		// standing up.
		case TEstado.SALTANDO:
		case TEstado.LEVANTANDOSE_PARA_SALTAR:
		case TEstado.FRENANDO:
		case TEstado.CAYENDO:
		break;
		}
	}


	private void			BorraVars						(				)
	{
		m_uEstado = TEstado.INACTIVA;
		m_pValla = null;
	}

	private void			LiberaVars						(				)
	{}

	// MIS VARS.
	TEstado						m_uEstado;
	CBicho						m_pValla;

	/// <summary>
	/// Values are saved as a byte, so existing numbers must keep their values.
	/// </summary>
	enum TEstado : int
	{
		INACTIVA				=  0,
		YENDO_A_SALTAR_VALLA	=  1,
		SALTANDO				=  2,
		LEVANTANDOSE_PARA_SALTAR=  3,
		CAYENDO					=  4,
		FRENANDO                =  5,
	};
}
