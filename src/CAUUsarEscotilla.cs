/*
 * Runs a user action that walks a character to a hatch object and then asks that object to let it
 * exit. An exit order picks the target and starts the approach. Run, called every tick, advances a
 * small state machine held in m_Estado, with m_pEscotilla as the shared target. When the character
 * arrives, it first stands up if crouched, then sends the hatch a request. It then waits in
 * ST_SALIENDO until MSG_YA_HAS_SALIDO_POR_ESCOTILLA arrives, and that message deactivates the
 * action.
 */
using UnityEngine;

public class CAUUsarEscotilla : CAcUsuario
{
	public CAUUsarEscotilla()
	{
	}

	public override void	End()
	{
		// Variables are released and the base is ended only if IsOk is true.
		if ( IsOk() )
		{
			LiberaVars();
			base.End();
		}
	}

	public override int		Init( CMsb pMsb )
	{
		// The fields are reset before the base init, so the action starts inactive even when
		// base.Init fails. The method returns 1 on success and 0 on failure.
		BorraVars();

		int	iRes = 1;
		if ( base.Init( pMsb ) == 0 )
		{
			iRes = 0;
		}

		return iRes;
	}

	public override void Run()
	{
		base.Run();

		// ST_INACTIVO and ST_SALIENDO fall to default, because the exit state only waits for the
		// hatch's confirmation message.
		switch ( m_Estado )
		{
			case TEstado.ST_YENDO_HASTA_ESCOTILLA:		Run_YendoHastaEscotilla();			break;
			case TEstado.ST_LEVANTANDOSE_PARA_SALIR:	Run_LevantandoseParaSalir();		break;
			case TEstado.ST_FRENANDO:					Run_Frenando();						break;
			default:																		break;
		}
	}

	public override bool	RecibeOrdenUsuario( TOrdenUsuario pOrdenUsuario )
	{
		bool	bAceptada = true;

		switch ( pOrdenUsuario.m_Verbo )
		{
			case TOrdenUsuario.Verbo.Val.V_SAL_POR_ESCOTILLA:
				bool	bCorre = ( pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE );

				CBicho	pIrA = pOrdenUsuario.u.pBicho;

				// The target must exist and be in the same m_nEscenario as the character.
				// Otherwise the action deactivates, but the order is still reported as accepted.
				if (( pIrA != null )
				&&	( pIrA.m_nEscenario == m_pBicho.m_nEscenario ))
				{
					m_pEscotilla = pOrdenUsuario.u.pBicho;
					CGestorEstadosLogicos.TEstadoLogico	eEstadoLogicoParaMoverse = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

					// A result of 0 from VeteABicho means the approach started. Own initiative
					// stays on until IniciaDesactivacion turns it off.
					if ( m_pComporUsuario.VeteABicho( m_pEscotilla, bCorre, eEstadoLogicoParaMoverse, TTipoUso.USO_APROXIMAR ) == 0 )
					{
						m_pComporUsuario.ActivaIniciativaPropia( true );

						m_Estado = TEstado.ST_YENDO_HASTA_ESCOTILLA;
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
				break;

			// Any other verb is rejected and the method returns false.
			default:													bAceptada = false;		break;
		}

		return	bAceptada;
	}

	public override bool	RecibeMensaje( int iMensaje, System.Object objParam )
	{
		bool	bAceptado = false;

		switch ( (TMensaje) iMensaje )
		{
			case TMensaje.MSG_YA_HAS_SALIDO_POR_ESCOTILLA:
				IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );
				break;
		}

		// bAceptado stays false, so every message, the exit confirmation included, also goes to
		// the base, and the result comes from there.
		return	bAceptado || base.RecibeMensaje( iMensaje, objParam );
	}

	public override void	IniciaActivacionPorOrdenUsuario( TOrdenUsuario pOrdenUsuario )
	{
		RecibeOrdenUsuario( pOrdenUsuario );
	}

	public override void	IniciaDesactivacion( TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION )
	{
		// Movement is stopped only while the approach is running.
		switch ( m_Estado )
		{
			case TEstado.ST_YENDO_HASTA_ESCOTILLA:
				m_pComporUsuario.Para();
				break;
		}

		m_Estado = TEstado.ST_INACTIVO;
		m_pEscotilla = null;

		m_pComporUsuario.ActivaIniciativaPropia( false );
	}

	public override bool	CompruebaEstasActiva()
	{
		return	m_Estado != TEstado.ST_INACTIVO;
	}

	public override bool	CompruebaPuedesSerDesactivada()
	{
		// Once the hatch has accepted the exit, the action refuses to be deactivated.
		return	m_Estado != TEstado.ST_SALIENDO;
	}

	public override bool	CompruebaPermitesTeletransporte()
	{
		// Teleporting is blocked both during the approach and during the exit.
		return	( m_Estado != TEstado.ST_SALIENDO )
			&&	( m_Estado != TEstado.ST_YENDO_HASTA_ESCOTILLA );
	}

	public override IdAU.Val	GetId()
	{
		return	IdAU.Val.ID_AU_USAR_ESCOTILLA;
	}

	public override void	RellenaInfoAliado( TInfoAliado pInfoAliado )
	{
		if ( m_Estado != TEstado.ST_SALIENDO )
		{
			pInfoAliado.FlagsPuedeUsar.Set( 32768u );
		}
		else
		{
			pInfoAliado.FlagsPuedeUsar.Clear( 32768u );
		}
	}

	public override int		Serialise( ISavRW _pRW )
	{
		// On load the fields are cleared first. The state and target are saved only when the base
		// reports IsOk, with the state stored as a byte.
		if ( _pRW.IsReading() )
		{
			BorraVars();
		}

		base.Serialise( _pRW );
		if ( IsOk() )
		{
			m_Estado		= (TEstado) _pRW.savType(	(byte)	m_Estado		);
			m_pEscotilla	=			_pRW.savPtr	(			m_pEscotilla	);
		}

		return	0;
	}

	private enum TEstado
	{
		ST_INACTIVO,
		ST_YENDO_HASTA_ESCOTILLA,
		ST_SALIENDO,
		ST_LEVANTANDOSE_PARA_SALIR,
		ST_FRENANDO
	}

	private void	Run_YendoHastaEscotilla()
	{
		CGestorMovimiento.TEstadoEjec	eEstadoMovimiento = m_pComporUsuario.GetEstadoMovimiento();

		if ( m_pEscotilla != null )
		{
			switch( eEstadoMovimiento )
			{
				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
					// A crouched character switches to EL_NORMAL and waits for that change to
					// finish before exiting.
					if ( !m_pBicho.EstaAgachado() )
					{
						SalPorEscotilla( m_pEscotilla );
					}
					else
					{
						m_pComporUsuario.CambiaEstadoLogico( CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null );

						m_Estado = TEstado.ST_LEVANTANDOSE_PARA_SALIR;
					}
					break;

				// Any other movement state keeps the approach running.
				case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
					IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );
					break;
			}
		}
		else
		{
			IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );
		}
	}

	private void	Run_LevantandoseParaSalir()
	{
		CGestorMovimiento.TEstadoEjec	eEstadoMovimiento = m_pComporUsuario.GetEstadoMovimiento();

		if ( eEstadoMovimiento == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO )
		{
			// The hatch is checked again here because it may have died while the character stood
			// up.
			if ( ( m_pEscotilla != null ) && !m_pEscotilla.EstaMuerto() )
			{
				SalPorEscotilla( m_pEscotilla );
			}
			else
			{
				IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );
			}
		}
	}

	private void	Run_Frenando()
	{
		CGestorMovimiento.TEstadoEjec	eEstadoMovimiento = m_pComporUsuario.GetEstadoMovimiento();

		if ( eEstadoMovimiento == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO )
		{
			IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );
		}
	}

	private void	SalPorEscotilla( CBicho pEscotilla )
	{
		TMsgSalirEscotilla	tMsgSalirEscotilla = new TMsgSalirEscotilla();

		tMsgSalirEscotilla.pBicho = m_pBicho;

		// Error 0 means the hatch accepted the request. Any other value ends the action.
		pEscotilla.RecibeMensaje( 107, tMsgSalirEscotilla );
		if ( tMsgSalirEscotilla.Error == 0 )
		{
			m_Estado = TEstado.ST_SALIENDO;
		}
		else
		{
			IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );
		}
	}

	private	void		LiberaVars()
	{
	}

	private void		BorraVars()
	{
		m_Estado		= TEstado.ST_INACTIVO;
		m_pEscotilla	= null;
	}

	private	TEstado					m_Estado;
	private	CBicho					m_pEscotilla;
}
