/// <summary>
/// Makes the character blow a whistle aimed at one creature that is looked up by token in the
/// world. A V_USA_SILBATO order needs a whistle object in the character's container and that
/// creature; it then starts the whistle sequence and waits in E_SILBANDO. Silba plays the sound and
/// messages the creature, and m_bHeSilbado limits it to once per activation. The whistle fires at
/// the sequence's time mark, at once when the sequence has no mark, or on the way out if the
/// animation ends or the action is deactivated first.
/// </summary>
public class CAUSilbato : CAcUsuario
{
	private const float			VOL_SONIDOS			= 0.75f;

	/// <summary>	Instantiates a new CAUSilbato. </summary>
	public				CAUSilbato					(			){}

	public override void		End			(			    )
	{
		if( IsOk() )
		{
			LiberaVars		(				    );
			base.End		(                   );
		}
	}

	public override int			Init		( CMsb p_Msb    )
	{
		BorraVars		(                   );

		int result = base.Init	( p_Msb         );
		// The whistle sound is preloaded only if base initialisation returned 0; Init returns the
		// first non-zero result.
		if( result == 0 )
		{
			result = PrimSonidos.PreloadSonido		( Base.STR2FLI('S', 'I', 'L', 'B') );
		}

		return result;
	}

	public override int			Attach		( CBicho p_pBicho, CComporUsuario p_pComporUsuario	)
	{
		return base.Attach						( p_pBicho,
												  p_pComporUsuario );
	}

	public override void		Run				(				) 
	{
		base.Run();

		switch( m_uEstado )
		{
		default:
		// Fall through.
		case eEstado.E_INACTIVO:				break;
		case eEstado.E_SILBANDO:				Run_Silbando					(	);break;
		}
	}

	public override bool		RecibeOrdenUsuario	( TOrdenUsuario p_OrdenUsuario	)
	{
		bool result = true;

		switch( p_OrdenUsuario.m_Verbo )
		{
		default:
			result = false;
		break;

		case TOrdenUsuario.Verbo.Val.V_USA_SILBATO:
			GestionaOrdenUsarSilbato	( p_OrdenUsuario );
		break;
		}

		return result;
	}

	public override void		IniciaActivacionPorOrdenUsuario	( TOrdenUsuario p_OrdenUsuario )
	{
		RecibeOrdenUsuario		( p_OrdenUsuario                    );
	}

	public override void		IniciaDesactivacion	( TMotivoDesactivacion p_Motivo = TMotivoDesactivacion.FIN_ACCION	)
	{
		// If the action is cut before whistling, the character still whistles and shows
		// representative frames: 619 when the logical state is EL_NORMAL, otherwise 620.
		if( ( m_bHeSilbado == false ) && ( m_uEstado == eEstado.E_SILBANDO ) )
		{
			uint uNumFrameRepresentativo;

			if( m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL )
				uNumFrameRepresentativo = 619;
			else
				uNumFrameRepresentativo = 620;

			m_pComporUsuario.ActivaFramesRepresentativos( uNumFrameRepresentativo );
			Silba				(			);
		}

		// TRANSICION keeps the current sequence playing; any other reason removes it.
		if( p_Motivo != TMotivoDesactivacion.TRANSICION )
		{
			m_pComporUsuario.QuitaSecuencia			(			    );
		}
		m_pComporUsuario.ActivaIniciativaPropia		( true          );
		BorraVars					(			    );
	}

	public override bool		CompruebaEstasActiva( )
	{
		return ( m_uEstado != eEstado.E_INACTIVO );
	}

	public override bool		CompruebaPuedesSerDesactivada( )
	{
		// The action can be cut at any time, because IniciaDesactivacion still whistles if that
		// has not happened yet.
		return true;
	}

	public override IdAU.Val	GetId		(					){ return IdAU.Val.ID_AU_SILBATO; }

	public override void					RellenaInfoAliado	( TInfoAliado	p_InfoAliado )
	{
		base.RellenaInfoAliado				( p_InfoAliado					);

		CContenedor							pInventario = m_pBicho.GetContenedor();
		if( pInventario != null )
		{
			// Hay algún silbato?
			if( pInventario.CompruebaHayAlgunBichoDeTipo( TipoBicho.TPB_SILBATO ) != false )
			{
				// Marks the character as carrying a whistle by setting flag number 27 of
				// FlagsLleva.
				p_InfoAliado.FlagsLleva.SetFlagNum			( 27	);
			}
		}
	}


	public override int			Serialise			( ISavRW p_RW		)
	{
		if( p_RW.IsReading() )
		{
			BorraVars();
		}

		base.Serialise									( p_RW				);

		if( IsOk() )
		{
			// Reading and writing follow the same field order: state byte, target reference, then
			// whistled flag.
			m_uEstado									= (eEstado)p_RW.savType( (byte)m_uEstado );
			m_pPerro									= p_RW.savPtr( m_pPerro );
			m_bHeSilbado								= p_RW.savType( m_bHeSilbado );
		}
		return 0;
	}

	// MIS METODOS

	private void				Run_Silbando					( 		)
	{
		CGestorAnimPeaton.TEstadoEjecucion						iEstadoEjecucion = m_pComporUsuario.GetEstadoAnim();
		// As soon as the animation is no longer running, the action ends, whistling first if the
		// time mark was never reached.
		if( iEstadoEjecucion != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO )
		{
			if( ( m_bHeSilbado == false ) )
			{
				Silba									(			);
			}
			IniciaDesactivacion						( TMotivoDesactivacion.FIN_ACCION );
		}
		else
		{
			// Whistles at the sequence's time mark; m_bHeSilbado makes Silba run only once
			// while the check returns true.
			bool				bDentroDeMarcaDeTiempo = m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo( GetNumSecuencia(), null );
			if( bDentroDeMarcaDeTiempo && ( m_bHeSilbado == false ) )
			{
				Silba									(				);
			}
		}
	}

	private void				GestionaOrdenUsarSilbato			( TOrdenUsuario p_OrdenUsuario	)
	{
		bool					bActivado = false;

		// Both a whistle object and the target creature must be found; otherwise the negation
		// effect plays and the action ends.
		CBicho				pSilbato = m_pBicho.GetContenedor().GetBichoDeTipo( TipoBicho.TPB_SILBATO );
		if( pSilbato != null )
		{
			m_pComporUsuario.ActivaIniciativaPropia				( true							);
			m_pPerro											= Globals.g_pMundo.GetBichoPorToken("WHISKY",false);
			if(m_pPerro!=null){
					PonerEfectoAfirmacion							( m_pBicho, TTiposSonidos.TS_EMPEZAR		);
					m_pComporUsuario.PonSecuencia					( GetNumSecuencia()						);
					m_bHeSilbado = false;
					// A sequence without a time mark would never trigger the whistle in
					// Run_Silbando, so it whistles at once.
					if( m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo( GetNumSecuencia() ) == false )
					{
						Silba();
					}
					m_uEstado										= eEstado.E_SILBANDO;
					bActivado = true;
			}
		}

		if( bActivado == false )
		{
			PonerEfectoNegacion									( m_pBicho, TTiposSonidos.TS_NEGACION	);
			IniciaDesactivacion									( TMotivoDesactivacion.FIN_ACCION	);
		}
    }

	private void				Silba(								)
	{
		PrimSonidos.PlaySonidoFisicoPos				( Base.STR2FLI('S', 'I', 'L', 'B'),
													  m_pBicho.GetPos(),
													  m_pBicho.m_nEscenario,
													  m_pBicho.GetToken(),
													  VOL_SONIDOS  );
		// Sends message 130 to the target with the character as sender; setting m_bHeSilbado
		// afterwards stops the other call sites from repeating it.
		m_pPerro.RecibeMensaje						( 130, m_pBicho );
		m_bHeSilbado = true;
	}

	private uint					GetNumSecuencia(							)
	{
		uint uNumSecuencia = uint.MaxValue;

		// A crouched character uses sequence 620 and any other uses 619; Run_Silbando queries the
		// time mark for the same number.
		if( m_pBicho.EstaAgachado() )
		{
			uNumSecuencia = 620;
		}
		else
		{
			uNumSecuencia = 619;
		}
		return uNumSecuencia;
	}

	private void					BorraVars					(		)
	{
		m_uEstado = eEstado.E_INACTIVO;
		m_pPerro = null;
		m_bHeSilbado = false;
	}

	private void					LiberaVars					(		)
	{}

	// Mis vars.
	
	private eEstado						m_uEstado;
	private CBicho						m_pPerro;
	private bool						m_bHeSilbado;		// Para saber si tengo que silbar antes de salir xk se ha desactivado.

	/// <summary>
	/// Saved as a byte, so the values must stay as they are.
	/// </summary>
	enum eEstado : int
	{
		E_INACTIVO								= 0,
		E_SILBANDO								= 1
	};
}
