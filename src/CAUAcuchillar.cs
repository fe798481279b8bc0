/*
 * Runs a knife-attack user action: on an order it walks the character to a flagged target, then
 * either stabs it or, when it ends up behind a standing target, plays a throat-cut sequence with
 * the target attached. RecibeOrdenUsuario accepts the order and GestionaOrdenAcuchillaBicho starts
 * the approach. Run then advances once per call by dispatching on m_uEstado. The approach states
 * wait on the movement manager, and the strike states wait on the animation manager.
 * IniciaDesactivacion is the single exit: it undoes the locks and flags set on entry and resets
 * the fields. m_bMandadoImpacto makes sure an interrupted strike still sends exactly the impact it
 * has not yet sent.
 */
using System;

public class CAUAcuchillar : CAcUsuario
{
	/// <summary>
	/// Volume passed to every play of the preloaded knife sound in this class.
	/// </summary>
	const float VOL_SONIDOS = 0.75f;

	/// <summary>
	/// In degrees: CompruebaAcuchillaPorLaEspalda allows a back attack only when the bearing to the
	/// target is within this margin of the target's own angle.
	/// </summary>
	private const float ANGULO_MARGEN_ATAQUE_ESPALDA = 23.0f;
	private const float ANGULO_MARGEN = 5.0f;
	/// <summary>
	/// Squared distance (80 * 80 = 6400), so comparisons can skip a square root.
	/// </summary>
	private const float DIST2_COMPROBAR_DEGOLLAR = 80.0f * 80.0f;
	/// <summary>
	/// Height gap limit for a back attack; the check is strict, so a gap of exactly 10 either way
	/// fails.
	/// </summary>
	private const float MAX_DIF_Z = 10.0f;

	/// <summary>
	/// Only INACTIVA counts as inactive for CompruebaEstasActiva; Run has no case for INACTIVA and
	/// does nothing in it.
	/// </summary>
	private enum TEstado
	{
		INACTIVA,
		ACERCANDOSE,
		BUSCANDO_CARA,
		BUSCANDO_ESPALDA,
		ACUCHILLANDO,
		DEGOLLANDO,
		FRENANDO,
	}
	
	private TEstado m_uEstado;
	/// <summary>
	/// Current target; null whenever the action is reset, which makes PuedoAcuchillar fail.
	/// </summary>
	private CBicho  m_pBichoAcuchillable;
	/// <summary>
	/// Run or walk mode taken from the order, reused for the second approach leg.
	/// </summary>
	private bool	m_bCorriendo;
	/// <summary>
	/// Frame of the stab sequence at which Run_Acuchillando plays the sound and sends the impact.
	/// </summary>
	private int		m_iFrameSonidoCuchillo;
	/// <summary>
	/// True once this strike's impact message has gone out; interruption paths check it so they
	/// send the impact only when it is still owed.
	/// </summary>
	private bool    m_bMandadoImpacto;
	/// <summary>
	/// Chosen animation sequence; uint.MaxValue means none.
	/// </summary>
	private uint	m_uNumSecuencia;

	// ----------------------------------
	public CAUAcuchillar()
	{
	}

	// ----------------------------------
	public override void End()
	{
		// Fields are released only when the base reports a valid state, and before the base itself
		// ends.
		if ( IsOk () )
		{
			LiberaVars ();
			base.End ();
		}
	}

	
	// ----------------------------------
	public override int Init(CMsb pMsb)
	{
		int iError = 0;
		// Fields are reset before base initialisation, so they are in a known state even when
		// base.Init returns an error.
		BorraVars ();
		iError = base.Init ( pMsb );
		if ( iError == 0 )
		{
			// The sound is preloaded only after a successful base init; a nonzero code from either
			// step is returned unchanged.
			iError = PrimSonidos.PreloadSonido ( Base.STR2FLI ( 'C', 'U', 'C', 'H' ) );
		}
		return iError;
	}
	
	// ----------------------------------
	public override int Attach (CBicho pBicho, CComporUsuario pComporUsuario)
	{
		return base.Attach (pBicho, pComporUsuario);
	}
	
	// ----------------------------------
	public override void Run()
	{
		// Each tick first checks that a target is set, that it is alive (or a strike is already
		// under way), and that a knife is held; if any check fails, the action ends before the
		// state dispatch.
		base.Run();
		if ( !PuedoAcuchillar () )
		{
			IniciaDesactivacion( TMotivoDesactivacion.FIN_ACCION );
			return;
		}

		switch( m_uEstado )
		{ 
			case TEstado.ACERCANDOSE:
				Run_Acercandose();
				break;
			case TEstado.ACUCHILLANDO:
				Run_Acuchillando ();
				break;
			case TEstado.DEGOLLANDO:
				Run_Degollando ();
				break;
			case TEstado.BUSCANDO_CARA:
				Run_BuscandoCara ();
				break;
			case TEstado.BUSCANDO_ESPALDA:
				Run_BuscandoEspalda ();
				break;
			case TEstado.FRENANDO:
				Run_Frenando();
				break;
		}
	}
	
	// ----------------------------------
	// Quieren empezar
	
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		// Returns false for any verb other than the two handled, which tells the caller the order
		// was not taken.
		bool bResult = true;
		switch ( pOrdenUsuario.m_Verbo )
		{
			case TOrdenUsuario.Verbo.Val.V_ACUCHILLA:
				GestionaOrdenAcuchillaBicho( pOrdenUsuario );
			break;
			case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
				GestionaOrdenDejaDeIr( pOrdenUsuario );
			break;
			default:
				bResult = false;
				break;
		}
			
		return bResult;
	}

	public override void IniciaActivacionPorOrdenUsuario ( TOrdenUsuario pOrdenUsuario )
	{
		// Activation is the same as receiving the order; whether the verb was handled is ignored.
		RecibeOrdenUsuario ( pOrdenUsuario );
	}

	// ----------------------------------
	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo=TMotivoDesactivacion.FIN_ACCION)
	{
		// This must run before m_pBichoAcuchillable is cleared below, so the target still gets the
		// stop message and both characters become apartable again.
		NoAceches ();
		m_pComporUsuario.ArmaEnfundada ();
		m_pComporUsuario.Para ();
		m_pComporUsuario.ActivaIniciativaPropia ( false );
		m_pComporUsuario.DesenganchaBicho ();

		m_pComporUsuario.ArmaEnfundada ();
		
		// Every reason except MUERTE removes the current animation sequence.
		switch ( Motivo )
		{
			case TMotivoDesactivacion.TELETRANSPORTE:
				m_pComporUsuario.QuitaSecuencia ();
			break;
			case TMotivoDesactivacion.FIN_ACCION:
				m_pComporUsuario.QuitaSecuencia ();
			break;
			case TMotivoDesactivacion.ACTIVACION_DE_OTRA_ACCION:
			case TMotivoDesactivacion.DESACTIVACION_URGENTE:
			{
				m_pComporUsuario.QuitaSecuencia ();

				// If the strike is cut off before its impact went out, the impact and sound are
				// delivered here so the hit still lands; the sequence's representative frames are
				// then activated.
				if ( m_uEstado == TEstado.ACUCHILLANDO || m_uEstado == TEstado.DEGOLLANDO )
				{
					if ( m_bMandadoImpacto == false && m_pBichoAcuchillable != null )
					{
						TMsgImpacto msgImpacto = new TMsgImpacto ();

						CImpacto pImpacto = new CImpacto ();
						pImpacto.Set ( CImpacto.TTipoImpacto.CUCHILLO );

						msgImpacto.pImpacto = pImpacto;
						msgImpacto.pBicho = m_pBicho;
						msgImpacto.DescPosOrigen.Posicion = m_pBicho.GetPos ();
						msgImpacto.DescPosOrigen.pSector = m_pBicho.GetSector ();

						m_pBichoAcuchillable.RecibeMensaje ( TMensaje.MSG_ERES_IMPACTADO, msgImpacto );

						PrimSonidos.PlaySonidoFisicoPos ( Base.STR2FLI ( 'C', 'U', 'C', 'H' ), m_pBicho.GetPos (), m_pBicho.m_nEscenario, m_pBicho.GetToken (), VOL_SONIDOS );
					}
					m_pComporUsuario.ActivaFramesRepresentativos ( m_uNumSecuencia );
				}
			}
			break;

			case TMotivoDesactivacion.MUERTE:
				break;
		}

		// This runs for every reason: it clears the knife flag that was set when the order was
		// accepted, then resets the fields (m_bCorriendo and m_iFrameSonidoCuchillo are left as
		// they are).
		Misc.PonBichoDeInventarioNoTransferiblePorUso ( m_pBicho, TipoBicho.TPB_CUCHILLO, false );
		m_pBichoAcuchillable = null;
		m_uEstado = TEstado.INACTIVA;
		m_bMandadoImpacto = false;
		m_uNumSecuencia = uint.MaxValue;
	}

	// ----------------------------------
	public override bool CompruebaEstasActiva()
	{
		return m_uEstado != TEstado.INACTIVA;
	}
	
	// ----------------------------------
	public override bool CompruebaPuedesSerDesactivada()
	{
		return true;
	}
	
	// ----------------------------------
	// ----------------------------------
	public override void RellenaInfoAliado( TInfoAliado pInfoAliado )
	{
		base.RellenaInfoAliado ( pInfoAliado );
		// Adds the knife flag to the ally info whenever the character carries at least one knife.
		if ( m_pBicho.CompruebaHayAlgunBichoDeTipo ( TipoBicho.TPB_CUCHILLO ) )
		{
			pInfoAliado.FlagsLleva.SetFlagNum ( TInfoAliado.FL_LLEVA_CUCHILLO );
		}
	}

	// ----------------------------------
	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_ACUCHILLAR;
	}
	
	// ----------------------------------
	public override int Serialise(ISavRW _pRW)
	{
		// On load, fields are cleared first so anything the base step skips keeps default values.
		if ( _pRW.IsReading () )
		{
			BorraVars ();
		}
		base.Serialise(_pRW);

		if ( IsOk	() )
		{
			// Fields are read and written in this fixed order, so it must match on both sides; the
			// state enum is stored as a byte.
			m_uEstado					= (TEstado)_pRW.savType	( (Byte)m_uEstado );
			m_pBichoAcuchillable		= _pRW.savPtr			( m_pBichoAcuchillable );
			m_bCorriendo				= _pRW.savType			( m_bCorriendo );
			m_iFrameSonidoCuchillo		= _pRW.savType			( m_iFrameSonidoCuchillo );
			m_bMandadoImpacto			= _pRW.savType			( m_bMandadoImpacto );
			m_uNumSecuencia				= _pRW.savType			( m_uNumSecuencia );
		}
		return 0;
	}
	#region  FUNCIONES PRIVADAS

	// ----------------------------------
	private void Run_Acercandose()
	{
		// Arrival chooses the next leg, executing or paused keeps waiting, and failure ends the
		// action.
		switch ( m_pComporUsuario.GetEstadoMovimiento () )
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			{
				// The back test runs on arrival rather than when the order is given, so it uses
				// the target's position and angle at that moment.
				if ( CompruebaAcuchillaPorLaEspalda() )
				{
					PonEnEstado_BuscandoEspalda ();
				}
				else
				{
					PonEnEstado_BuscandoCara ();
				}
			}
			break;
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				IniciaDesactivacion ( TMotivoDesactivacion.FIN_ACCION );
			break;

			
		}
	}

	// ----------------------------------
	private void Run_BuscandoCara()
	{
		switch ( m_pComporUsuario.GetEstadoMovimiento () )
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			{
				PonEnEstado_Acuchillando ();
			}
			break;
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				IniciaDesactivacion ( TMotivoDesactivacion.FIN_ACCION );
			break;
		}
	}

	// ----------------------------------
	private void Run_BuscandoEspalda()
	{
		switch ( m_pComporUsuario.GetEstadoMovimiento () )
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			{
				// After reaching the back position, the throat cut is played only if both stances
				// still allow it; otherwise an ordinary stab is used.
				if ( Pri_CompruebaPuedoDegollar () )
				{
					PonEnEstado_Degollando ();
				}
				else
				{
					PonEnEstado_Acuchillando ();
				}
			}
			break;
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				IniciaDesactivacion ( TMotivoDesactivacion.FIN_ACCION );
				break;
		}
	}


	// ----------------------------------
	private void Run_Acuchillando()
	{
		// While the stab animation runs, the sound and impact fire when the sequence reaches
		// m_iFrameSonidoCuchillo; once the animation stops running, the action ends.
		CGestorAnimPeaton.TEstadoEjecucion uEstadoActualSecuencia = m_pComporUsuario.GetEstadoAnim ();
		if ( uEstadoActualSecuencia == CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO )
		{
			if ( m_pComporUsuario.CompruebaSecuenciaEstaEnFrame ( m_uNumSecuencia, (uint) m_iFrameSonidoCuchillo ) )
			{
				PrimSonidos.PlaySonidoFisicoPos ( Base.STR2FLI ( 'C', 'U', 'C', 'H' ), m_pBicho.GetPos (), m_pBicho.m_nEscenario, m_pBicho.GetToken (), VOL_SONIDOS );
				TMsgImpacto msgImpacto = new TMsgImpacto ();

				CImpacto pImpacto = new CImpacto ();
				pImpacto.Set ( CImpacto.TTipoImpacto.CUCHILLO );

				msgImpacto.pImpacto				= pImpacto;
				msgImpacto.pBicho 				= m_pBicho;
				msgImpacto.DescPosOrigen.Posicion 	= m_pBicho.GetPos ();
				msgImpacto.DescPosOrigen.pSector 	= m_pBicho.GetSector ();

				m_pBichoAcuchillable.RecibeMensaje ( TMensaje.MSG_ERES_IMPACTADO, msgImpacto );
				m_bMandadoImpacto = true;
			}
		}
		else
		{
			IniciaDesactivacion ( TMotivoDesactivacion.FIN_ACCION );
		}
	}

	// ----------------------------------
	private void Run_Degollando()
	{
		// The impact for this sequence was already sent in Pri_DegollaBicho, so this only waits
		// for the animation to stop.
		CGestorAnimPeaton.TEstadoEjecucion uEstadoActualSecuencia = m_pComporUsuario.GetEstadoAnim ();
		if ( uEstadoActualSecuencia != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO )
		{
			IniciaDesactivacion ( TMotivoDesactivacion.FIN_ACCION );
		}
	}

	// ----------------------------------
	private void Run_Frenando()
	{
		// Ends the action once the brake movement is no longer executing, whatever its final
		// status.
		if ( m_pComporUsuario.GetEstadoMovimiento () != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO )
		{
			IniciaDesactivacion ( TMotivoDesactivacion.FIN_ACCION );
		}
	}

	// ----------------------------------
	private void PonEnEstado_Acercandose ( bool bCorriendo )
	{
		// First tries the USO_DEGOLLAR approach, but only when the attacker is not crouched and
		// the target is not inside a habitáculo. If that is skipped or returns nonzero, it falls
		// back to USO_APROXIMAR. A return of 0 means the movement was accepted.
		bool bCorrer;
		CGestorEstadosLogicos.TEstadoLogico uEstadoLogicoMasAdecuado = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse ();
		if ( m_pBicho.EstaAgachado () == false &&
			 m_pBichoAcuchillable.GetBichoHabitaculoEnElQueEsta () == null &&
			 m_pComporUsuario.VeteABicho ( m_pBichoAcuchillable, bCorriendo, uEstadoLogicoMasAdecuado, TTipoUso.USO_DEGOLLAR ) == 0 )
		{
			bCorrer = true;
		}
		else  if ( m_pComporUsuario.VeteABicho ( m_pBichoAcuchillable, bCorriendo, uEstadoLogicoMasAdecuado, TTipoUso.USO_APROXIMAR ) == 0 )
		{
			bCorrer = true;
		}
		else
		{
			bCorrer = false;
		}
		
		if (bCorrer)
		{
			// On success: enter the approach state, keep the run flag for later legs, take
			// initiative, draw the weapon and play the affirmation effect.
			m_uEstado = TEstado.ACERCANDOSE;
			m_bCorriendo = bCorriendo;
			m_pComporUsuario.ActivaIniciativaPropia ( true );
			m_pComporUsuario.ArmaDesenfundada ();
			PonerEfectoAfirmacion ( m_pBicho, TTiposSonidos.TS_EMPEZAR );
		}
		else
		{
			// If neither approach is accepted, the negation effect plays and the action ends.
			PonerEfectoNegacion ( m_pBicho, TTiposSonidos.TS_NEGACION );
			IniciaDesactivacion ( TMotivoDesactivacion.FIN_ACCION );
		}
	}

	// ----------------------------------
	private void PonEnEstado_BuscandoCara ()
	{
		// The state is set regardless of VeteABicho's result; a rejected move shows up later as
		// STE_FALLADO in Run_BuscandoCara.
		m_uEstado = TEstado.BUSCANDO_CARA;
		CGestorEstadosLogicos.TEstadoLogico uEstadoLogicoMasAdecuado = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse ();
		m_pComporUsuario.VeteABicho ( m_pBichoAcuchillable, m_bCorriendo, uEstadoLogicoMasAdecuado, TTipoUso.USO_APROXIMAR );
	}

	// ----------------------------------
	private void PonEnEstado_BuscandoEspalda ()
	{
		CGestorEstadosLogicos.TEstadoLogico uEstadoLogicoMasAdecuado = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse ();
		// If the approach from behind is refused, the action falls back to approaching the front.
		if ( m_pComporUsuario.VeteABicho ( m_pBichoAcuchillable, m_bCorriendo, uEstadoLogicoMasAdecuado, TTipoUso.USO_DEGOLLAR ) == 0 )
		{
			m_uEstado = TEstado.BUSCANDO_ESPALDA;
		}
		else
		{
			PonEnEstado_BuscandoCara ();
		}
	}

	// ----------------------------------
	private void PonEnEstado_Acuchillando()
	{
		m_uEstado = TEstado.ACUCHILLANDO;

		Pri_AcuchillaPorCostado ();
	}

	// ----------------------------------
	private void PonEnEstado_Degollando()
	{
		m_uEstado = TEstado.DEGOLLANDO;
		Pri_DegollaBicho ();
	}

	// ----------------------------------
	private void PonEnEstado_Frenando()
	{
		m_uEstado = TEstado.FRENANDO;
		m_pComporUsuario.Frena ();
	}

	// ----------------------------------
	private void GestionaOrdenAcuchillaBicho(TOrdenUsuario pOrdenUsuario)
	{
		// A new order during a strike first cancels the current one, the same way interruption
		// does: detach a throat-cut target, remove the sequence, and deliver any impact still
		// owed.
		if ( m_uEstado == TEstado.DEGOLLANDO )
		{
			m_pComporUsuario.DesenganchaBicho ();
		}
		if ( m_uEstado == TEstado.ACUCHILLANDO || m_uEstado == TEstado.DEGOLLANDO )
		{
			m_pComporUsuario.QuitaSecuencia ();

			if ( m_bMandadoImpacto == false && m_pBichoAcuchillable != null )
			{
				TMsgImpacto msgImpacto = new TMsgImpacto ();

				CImpacto pImpacto = new CImpacto ();
				pImpacto.Set ( CImpacto.TTipoImpacto.CUCHILLO );

				msgImpacto.pImpacto = pImpacto;
				msgImpacto.pBicho = m_pBicho;
				msgImpacto.DescPosOrigen.Posicion = m_pBicho.GetPos ();
				msgImpacto.DescPosOrigen.pSector = m_pBicho.GetSector ();

				m_pBichoAcuchillable.RecibeMensaje ( TMensaje.MSG_ERES_IMPACTADO, msgImpacto );
				
				PrimSonidos.PlaySonidoFisicoPos ( Base.STR2FLI ( 'C', 'U', 'C', 'H' ), m_pBicho.GetPos (), m_pBicho.m_nEscenario, m_pBicho.GetToken (), VOL_SONIDOS );
			}
			m_pComporUsuario.ActivaFramesRepresentativos ( m_uNumSecuencia );
		}

		// The previous target is released before the new one is checked; a new target is accepted
		// only if it is non-null and has the FL_CUR_ACUCHILLABLE cursor flag.
		NoAceches ();
		if ( pOrdenUsuario.u.pBicho != null && 
			 pOrdenUsuario.u.pBicho.GetFlagsCursor().IsSet (  CBicho.TFlagsCursor.FL_CUR_ACUCHILLABLE ) )
		{
			Acecha ( pOrdenUsuario.u.pBicho );
			Misc.PonBichoDeInventarioNoTransferiblePorUso ( m_pBicho, TipoBicho.TPB_CUCHILLO, true );
			// Run mode is used only when the order's mode is CORRE.
			PonEnEstado_Acercandose ( pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE );
		}
		else
		{
			PonerEfectoNegacion ( m_pBicho, TTiposSonidos.TS_NEGACION );
			IniciaDesactivacion ( TMotivoDesactivacion.FIN_ACCION );
		}
	}

	// ----------------------------------
	private void GestionaOrdenDejaDeIr(TOrdenUsuario pOrdenUsuario)
	{
		// Only the movement states react; during a strike this order is ignored. From EL_NORMAL
		// the character brakes first; from any other stance the action ends at once.
		if ( m_uEstado == TEstado.ACERCANDOSE ||
			 m_uEstado == TEstado.BUSCANDO_CARA ||
			 m_uEstado == TEstado.BUSCANDO_ESPALDA )
		{
			if ( m_pBicho.GetGEL ().GetEstadoLogico () == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL )
			{
				PonEnEstado_Frenando ();
			}
			else
			{
				IniciaDesactivacion ( TMotivoDesactivacion.FIN_ACCION );
			}
		}
		
	}

	// -------------------------
	private uint GetNumSecuenciaAcuchillar ()
	{
		// Picks one of four sequences from two tests and also stores it in m_uNumSecuencia.
		// Example: an attacker in EL_NORMAL and a gagged target give SEC_HNA_APUNALAR_D_A; an
		// attacker in an unlisted stance and a standing target give SEC_HNA_APUNALAR.
		if ( DeboAcuchillarDePie () )
		{
			if ( EnemigoDebeSerAcuchilladoAbajo () )
			{
				m_uNumSecuencia = TSec.SEC_HNA_APUNALAR_D_A;
			}
			else
			{
				m_uNumSecuencia = TSec.SEC_HNA_APUNALAR_D;
			}
		}
		else
		{
			if ( EnemigoDebeSerAcuchilladoAbajo () )
			{
				m_uNumSecuencia = TSec.SEC_HNA_APUNALAR_A;;
			}
			else
			{
				m_uNumSecuencia = TSec.SEC_HNA_APUNALAR;
			}
		}
		return m_uNumSecuencia;
	}

	// -------------------------
	private bool DeboAcuchillarDePie()
	{
		bool bDeboAcuchillarDePie = false;

		// Only the listed stances select the standing sequences; every other stance falls through
		// to false.
		switch ( m_pBicho.GetGEL ().GetEstadoLogico () )
		{
			case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
			case CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO:
			case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO:
			case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_LATERAL:
			case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_ABAJO:
			case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_LATERAL:
			case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_DE_PIE:
			case CGestorEstadosLogicos.TEstadoLogico.EL_MEDIA_ALTURA:
				bDeboAcuchillarDePie = true;
				break;
		}

		return bDeboAcuchillarDePie;
	}

	// -------------------------
	private bool EnemigoDebeSerAcuchilladoAbajo()
	{
		bool bEnemigoDebeSerAcuchilladoAbajo = false;

		// A null target gives false. A gagged or stunned target is always treated as low.
		// Otherwise the target's logic state decides (EL_TUMBADO or EL_AGACHADO), and its physical
		// state is used only when it has no logic-state manager.
		if ( m_pBichoAcuchillable != null )
		{
			if ( m_pBichoAcuchillable.EstaAmordazado () || m_pBichoAcuchillable.EstaAtontado () )
			{
				bEnemigoDebeSerAcuchilladoAbajo = true;
			}
			else if ( m_pBichoAcuchillable.GetGEL () != null )
			{
				CGestorEstadosLogicos.TEstadoLogico uEstadoLogico = m_pBichoAcuchillable.GetGEL ().GetEstadoLogico ();
				if ( uEstadoLogico == CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO || 
					 uEstadoLogico == CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO )
				{
					bEnemigoDebeSerAcuchilladoAbajo = true;
				}
			}
			else
			{
				CBicho.TEstadoFisico uEstadoFisico = m_pBichoAcuchillable.GetEstadoFisico ();
				if ( uEstadoFisico == CBicho.TEstadoFisico.FST_AGACHADO ||
					 uEstadoFisico == CBicho.TEstadoFisico.FST_TUMBADO )
				{
					bEnemigoDebeSerAcuchilladoAbajo = true;
				}
			}
		}
		return bEnemigoDebeSerAcuchilladoAbajo;
	}

	// -------------------------
	private void Pri_AcuchillaPorCostado()
	{
		// Neither character can be pushed aside during the strike; NoAceches restores this.
		m_pBichoAcuchillable.SetApartable ( false );
		m_pBicho.SetApartable ( false );

		// The attacker turns to face the target before the sequence starts.
		m_pComporUsuario.EncaraHaciaPosicion ( m_pBichoAcuchillable.GetpDescPos () );

		uint uNumSecuencia = GetNumSecuenciaAcuchillar();
		m_pComporUsuario.PonSecuencia ( uNumSecuencia );
		int numFrame = 0;
		m_iFrameSonidoCuchillo = 0;
		// With a timing mark, the sound and impact frame is 4 before it; for example, a mark at
		// frame 20 gives frame 16. Without a mark, the frame stays 0 and the sound and impact are
		// sent immediately below instead.
		if ( m_pBicho.Anim_TieneMarcaTiempo ( uNumSecuencia ) )
		{
			numFrame = (int)m_pBicho.Anim_GetFrameMarcaTiempo (uNumSecuencia, null);
			m_iFrameSonidoCuchillo = numFrame - 4;
		}

		// Tells the target to hold still before any impact reaches it.
		m_pBichoAcuchillable.RecibeMensaje ( TMensaje.MSG_NO_TE_MUEVAS_QUE_TE_VOY_A_ACHUCHILLAR, null );

		m_uEstado = TEstado.ACUCHILLANDO;
		
		if ( m_pBicho.Anim_TieneMarcaTiempo ( uNumSecuencia ) == false )
		{
			PrimSonidos.PlaySonidoFisicoPos ( Base.STR2FLI ( 'C', 'U', 'C', 'H' ), m_pBicho.GetPos (), m_pBicho.m_nEscenario, m_pBicho.GetToken (), VOL_SONIDOS );

			TMsgImpacto msgImpacto = new TMsgImpacto ();
			CImpacto pImpacto = new CImpacto ();
			pImpacto.Set ( CImpacto.TTipoImpacto.CUCHILLO );

			msgImpacto.pImpacto = pImpacto;
			msgImpacto.pBicho = m_pBicho;
			msgImpacto.DescPosOrigen.Posicion = m_pBicho.GetPos ();
			msgImpacto.DescPosOrigen.pSector = m_pBicho.GetSector ();

			m_pBichoAcuchillable.RecibeMensaje ( TMensaje.MSG_ERES_IMPACTADO, msgImpacto );
			m_bMandadoImpacto = true;
		}
	}

	// -------------------------
	private void Pri_DegollaBicho()
	{
		m_pBichoAcuchillable.SetApartable ( false );
		m_pBicho.SetApartable ( false );

		// The target is attached so both characters play the sequence together;
		// IniciaDesactivacion and a re-issued order detach it.
		m_pComporUsuario.EnganchaBichoParaAnimacion ( m_pBichoAcuchillable );

		m_uNumSecuencia = TSec.SEC_HNA_DEGOLLAR;
		// The world angle is the sequence's relative angle plus the target's angle, which places
		// the attacker in a fixed pose relative to how the target faces.
		TAngulo anguloRel = m_pComporUsuario.GetAnguloRelativoASecuencia ( m_uNumSecuencia );

		TAngulo angulo = new TAngulo ();
		
		angulo.SetSuma ( anguloRel, m_pBichoAcuchillable.GetAngulo () );
		TAngulo anguloPersonaje = m_pBicho.GetAngulo ();
		m_pComporUsuario.GiraSobreMundo ( angulo ); // Giro = ( Girado contra Mundo ) + ( Contra Personaje )
		m_pComporUsuario.PonSecuencia ( m_uNumSecuencia );

		TMsgImpacto msgImpacto = new TMsgImpacto ();

		CImpacto pImpacto = new CImpacto ();
		pImpacto.Set ( CImpacto.TTipoImpacto.CUCHILLO_CUELLO );

		msgImpacto.pImpacto = pImpacto;
		msgImpacto.pBicho = m_pBicho;
		msgImpacto.DescPosOrigen.Posicion = m_pBicho.GetPos ();
		msgImpacto.DescPosOrigen.pSector = m_pBicho.GetSector ();

		m_iFrameSonidoCuchillo = m_pComporUsuario.GetNumFramesSecuencia ( m_uNumSecuencia );


		// The neck impact is sent at the start of the sequence, and the flag is set so an
		// interruption does not send it again.
		m_pBichoAcuchillable.RecibeMensaje ( TMensaje.MSG_ERES_IMPACTADO, msgImpacto );
		m_bMandadoImpacto = true;

		m_uEstado = TEstado.DEGOLLANDO;
	}

	// -------------------------
	private bool Pri_CompruebaPuedoDegollar () 
	{
		bool bCompruebaPuedoDegollar = false;

		// A throat cut requires a target, an attacker in EL_NORMAL, and a target in one of the
		// four listed stances; any other combination gives false.
		if ( m_pBichoAcuchillable != null &&
			 m_pBicho.GetGEL ().GetEstadoLogico () == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL )
		{
			CGestorEstadosLogicos.TEstadoLogico uEstadoLogicoEnemigo = m_pBichoAcuchillable.GetGEL ().GetEstadoLogico ();
			switch ( uEstadoLogicoEnemigo )
			{
				case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
				case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_LATERAL:
				case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO:
				case CGestorEstadosLogicos.TEstadoLogico.EL_VIGILANDO_VENTANA:
					bCompruebaPuedoDegollar = true;
					break;
			}
		}
		
		return bCompruebaPuedoDegollar;
	}

	// -------------------------
	private bool CompruebaAcuchillaPorLaEspalda ()
	{
		bool bCompruebaAcuchillaPorLaEspalda = false;
		// A back attack is ruled out when the attacker is crouched or the target is inside a
		// habitáculo.
		if ( m_pBicho.EstaAgachado () == false &&
			 m_pBichoAcuchillable.GetBichoHabitaculoEnElQueEsta () == null )
		{
			// Example: target z 108 and attacker z 100 give a gap of 8, which passes; a gap of 12
			// fails.
			float fDifZ = m_pBichoAcuchillable.GetPos().z - m_pBicho.GetPos().z;
			if ( fDifZ < MAX_DIF_Z &&
				 fDifZ > -MAX_DIF_Z )
			{
				TAngulo		dif = new TAngulo ();
				// The bearing is built from the horizontal vector from attacker to target and then
				// compared, through GetDistancia, with the target's own angle against the
				// 23-degree margin.
				dif.SetFromVector ( m_pBichoAcuchillable.GetPos().x - m_pBicho.GetPos ().x, 
									m_pBichoAcuchillable.GetPos().y - m_pBicho.GetPos ().y );

				bCompruebaAcuchillaPorLaEspalda = dif.GetDistancia ( m_pBichoAcuchillable.GetAngulo ()).EsMenorQue ( TAngulo.MakeAnguloGrados ( ANGULO_MARGEN_ATAQUE_ESPALDA ) );
			}
		}

		return bCompruebaAcuchillaPorLaEspalda;
	}

	// -------------------------
	private void Acecha (CBicho pBicho)
	{
		m_pBichoAcuchillable = pBicho;

		// The attacker's motor is told not to push this target, and the target is told it is being
		// stalked.
		m_pBicho.GetMotor ().SetNoEmpujarA ( m_pBichoAcuchillable );
		m_pBichoAcuchillable.RecibeMensaje ( TMensaje.MSG_TE_ACECHO_SIGILOSO, m_pBicho );
	}

	// -------------------------
	private void NoAceches()
	{
		// Does nothing without a target; otherwise it sends the stop message and makes both
		// characters apartable again.
		if ( m_pBichoAcuchillable != null )
		{
			m_pBichoAcuchillable.RecibeMensaje ( TMensaje.MSG_DEJO_DE_ACECHARTE_SIGILOSO, m_pBicho );
			m_pBichoAcuchillable.SetApartable ( true );
			m_pBicho.SetApartable ( true );
		}
	}

	// ----------------------------------
	private bool PuedoAcuchillar ()
	{
		bool bPuedoAcuchillar = false;
		if ( m_pBichoAcuchillable != null )
		{
			// A dead or dying target is still accepted once a strike is under way, so the
			// animation can finish. The knife must be in the attacker's container, and a null
			// container gives false.
			if ( m_pBichoAcuchillable.EstaMuertoOMuriendo () == false ||
				 m_uEstado == TEstado.ACUCHILLANDO ||
				 m_uEstado == TEstado.DEGOLLANDO )
			{
				CContenedor pContenedor = m_pBicho.GetContenedor ();
				if ( pContenedor != null )
				{
					if ( pContenedor.CompruebaHayAlgunBichoDeTipo ( TipoBicho.TPB_CUCHILLO ) )
					{
						bPuedoAcuchillar = true;
					}
				}
			}
		}
		return bPuedoAcuchillar;
	}

	// ----------------------------------
	private bool EstoyCerca ()
	{
		return ( m_pComporUsuario.EstoyCercaDe ( m_pBichoAcuchillable, DIST2_COMPROBAR_DEGOLLAR ) );
	}

	// -------------------------
	private void BorraVars ()
	{
		// Resets everything except m_bCorriendo, which is always set again before it is read.
		m_uEstado					= TEstado.INACTIVA;
		m_pBichoAcuchillable		= null;
		m_iFrameSonidoCuchillo		= 0;
		m_bMandadoImpacto 			= false;
		m_uNumSecuencia				= uint.MaxValue;
	}

	// -------------------------
	private void LiberaVars ()
	{
	}
	#endregion
}
