/// <summary>
/// Walks the creature to a wall between two sectors and has the motor climb it, as a state machine
/// advanced once per Run call. GestionaOrdenEscalaMuro takes the nearer of two order positions,
/// finds the shared wall and plays an affirmative or negative effect. Run then starts Escala when
/// the walk completes and watches the motor through the wall and fall states. A
/// MSG_ESFUERZO_AGOTADO message while on the wall makes the creature let go and enter CAYENDO. The
/// on-wall states refuse deactivation, report ESCALANDO_MURO to allies, and on a forced
/// deactivation they tell the motor to stop climbing.
/// </summary>
public class CAUEscalar : CAcUsuario
{
	private TEstado m_uEstado;                                          
	private TPared m_pParedAEscalar;
	private CFlags m_FlagsPuedeEscalar = new CFlags();
	public CAUEscalar() {}
	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}
	public override int Init( CMsb pMsb )
	{
		BorraVars();
		int iRes = 1;
		// Clears state first. Returns 0 only when the base init returns 0, otherwise 1.
		if (base.Init( pMsb ) == 0)
		{
			iRes = 0;
		}

		return iRes;
	}
	public override int Attach( CBicho pBicho, CComporUsuario pComporUsuario)
	{
		return base.Attach(pBicho, pComporUsuario);
	}
	public override void Run()
	{
		base.Run();

		// INACTIVA and PAUSADO_ESCALANDO have no per-tick work.
		switch (m_uEstado)
		{
			case TEstado.YENDO_A_ESCALAR:
				Run_YendoAEscalar();
				break;
			case TEstado.SUBIENDO_MURO:
				Run_SubiendoMuro();
				break;
			case TEstado.BAJANDO_MURO:
				Run_BajandoMuro();
				break;
			case TEstado.CAYENDO:
				Run_Cayendo();
				break;
		}
	}
	
	public override bool RecibeMensaje( int iMensaje, object objParam )
	{
		bool bRes = true;

		switch( (TMensaje)iMensaje )
		{
			// Exhaustion counts as handled in every state, so the base is not asked. It only
			// changes anything while on the wall.
			case TMensaje.MSG_ESFUERZO_AGOTADO:
			{
				switch (m_uEstado)
				{
					case TEstado.SUBIENDO_MURO:
					case TEstado.BAJANDO_MURO:
					case TEstado.PAUSADO_ESCALANDO:
						m_pBicho.GetMotor().Descuelgate();
						m_uEstado = TEstado.CAYENDO;
						break;
				}
			} break;

			default:
				bRes = false;
				break;
		}

		// Short-circuits: the base sees only messages this class did not handle.
		return bRes || base.RecibeMensaje( iMensaje, objParam );
	}

	public override bool RecibeOrdenUsuario( TOrdenUsuario pOrdenUsuario )
	{
		bool    bRes = true;
		switch ( pOrdenUsuario.m_Verbo )
		{
			case TOrdenUsuario.Verbo.Val.V_ESCALA_MURO:
				GestionaOrdenEscalaMuro( pOrdenUsuario );
				break;
			default:
				bRes = false;
				break;
		}
		return bRes;
	}

	public override void IniciaActivacionPorOrdenUsuario( TOrdenUsuario pOrdenUsuario )
	{
		RecibeOrdenUsuario( pOrdenUsuario );
	}

	public override void IniciaActivacionPorMensaje( int iMensaje, object uParam )
	{
		RecibeMensaje( iMensaje, uParam );
	}

	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
        // The motor is told to stop climbing only when the deactivation is not a normal end and
        // the creature is on the wall. On a normal end the motor is left as it is.
        if (Motivo != TMotivoDesactivacion.FIN_ACCION)
		{
			TEstado uEstado = m_uEstado;
			switch ( uEstado )
			{
				case TEstado.SUBIENDO_MURO:
				case TEstado.BAJANDO_MURO:
				case TEstado.PAUSADO_ESCALANDO:
					m_pBicho.GetMotor().DejaDeEscalar();
					break;
			}
		}
		// Unlike the climbing check above, movement is stopped in every state.
		m_pComporUsuario.Para();

		m_uEstado = TEstado.INACTIVA;
		m_pParedAEscalar = null;
		m_pComporUsuario.ActivaIniciativaPropia( false );
	}
	public override bool CompruebaEstasActiva()
	{
		return (m_uEstado != TEstado.INACTIVA);
	}
	public override bool CompruebaPuedesSerDesactivada()
	{
		bool bRes = true;
		TEstado uEstado = m_uEstado;
		switch ( uEstado )
		{
			case TEstado.SUBIENDO_MURO:
			case TEstado.BAJANDO_MURO:
			case TEstado.PAUSADO_ESCALANDO:
				bRes = false;
				break;
		}
		return bRes;
	}
	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_ESCALAR;
	}

	public override void RellenaInfoAliado( TInfoAliado pInfoAliado)
	{
		base.RellenaInfoAliado(pInfoAliado);
		pInfoAliado.FlagsPuedeUsar.Set( m_FlagsPuedeEscalar.GetVal());
		// EstadoEsc is set only in the on-wall states. Otherwise it keeps whatever the base filled
		// in.
		TEstado uEstado = m_uEstado;
		switch ( uEstado )
		{
			case TEstado.SUBIENDO_MURO:
			case TEstado.BAJANDO_MURO:
			case TEstado.PAUSADO_ESCALANDO:
				pInfoAliado.EstadoEsc = TInfoAliado.TEstadoEscalando.ESCALANDO_MURO;
				break;
		}
	}
	
	public override int Serialise( ISavRW _pRW )
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise( _pRW );
		if (IsOk())
		{
			// Serialisable
			m_uEstado = (TEstado)_pRW.savType( (byte)m_uEstado );
			m_FlagsPuedeEscalar.Serialise( _pRW );
			// Punteros
			m_pParedAEscalar = _pRW.savPtr( m_pParedAEscalar );
		}
		return 0;
	}

	private void GestionaOrdenEscalaMuro(TOrdenUsuario pOrdenUsuario)
	{
		if (pOrdenUsuario != null)
		{
			// Own initiative is enabled before the path check. Each failure path turns it off
			// again through IniciaDesactivacion.
			m_pComporUsuario.ActivaIniciativaPropia(true);
			bool bCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
			uint uIndicePos = 0;
			CGestorEstadosLogicos.TEstadoLogico pEstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			// The two positions are passed with count 2, and the chosen index comes back in
			// uIndicePos. A return of 0 means a path was found.
			int iResLigar = m_pComporUsuario.EligeCaminoMasCorto(pOrdenUsuario.u.InfoPosiciones.Pos, 2, bCorre, ref uIndicePos, pEstadoLogico);
			if (iResLigar == 0)
			{
				m_pParedAEscalar = null;
				m_uEstado = TEstado.YENDO_A_ESCALAR;
				TSector pSectorDestino = null, pSectorActual = null;
				// The chosen position is the destination and the other is the creature's side. For
				// example, index 0 gives destination Pos[0].pSector and current Pos[1].pSector.
				switch (uIndicePos)
				{
					case 0:
						pSectorDestino = pOrdenUsuario.u.InfoPosiciones.Pos[0].pSector;
						pSectorActual = pOrdenUsuario.u.InfoPosiciones.Pos[1].pSector;
						break;
					case 1:
						pSectorDestino = pOrdenUsuario.u.InfoPosiciones.Pos[1].pSector;
						pSectorActual = pOrdenUsuario.u.InfoPosiciones.Pos[0].pSector;
						break;
				}
				m_pParedAEscalar = Misc.DameLaParedDelSectorQueLindaConElOtroSector(pSectorDestino, pSectorActual);
				// If the sectors share no wall, the negative effect plays and the action ends.
				if(m_pParedAEscalar == null)
				{
					PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
					IniciaDesactivacion();
				}
				else
				{
					PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
				}
			}
			else
			{
				PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
				IniciaDesactivacion();
			}
		}
	}

	private void Run_YendoAEscalar()
	{
		CGestorMovimiento.TEstadoEjec uEstado = m_pComporUsuario.GetEstadoMovimiento();
		if (m_pParedAEscalar != null)
		{
			switch (uEstado)
			{
				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
					// The motor climbs the wall stored by the order, and the watch passes to
					// Run_SubiendoMuro.
					m_pBicho.GetMotor().Escala(m_pParedAEscalar);
					m_uEstado = TEstado.SUBIENDO_MURO;
					break;
				case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
					IniciaDesactivacion();
					break;
			}
		}
		else
		{
			IniciaDesactivacion();
		}
	}

	private void Run_SubiendoMuro()
	{
		CMotor.TEstado uEstado = m_pBicho.GetMotor().GetEstado();
		switch (uEstado)
		{
			case CMotor.TEstado.ST_CUMPLIDO:
				// Completion ends the action only once the creature has left FST_ESCALANDO. Until
				// then it keeps waiting.
				if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ESCALANDO)
				{
					IniciaDesactivacion();
				}
				break;
			case CMotor.TEstado.ST_FALLADO:
				IniciaDesactivacion();
				break;
		}
	}
	
	private void Run_BajandoMuro()
	{
		CMotor.TEstado uEstado = m_pBicho.GetMotor().GetEstado();
		switch (uEstado)
		{
			// Only completion is acted on here. Any other motor state keeps the action waiting.
			case CMotor.TEstado.ST_CUMPLIDO:
				IniciaDesactivacion();
				break;
		}
	}
	
	private void Run_Cayendo()
	{
		CMotor.TEstado uEstado = m_pBicho.GetMotor().GetEstado();
		// Any motor state other than executing, completed or failed alike, ends the fall and the
		// action.
		if (uEstado != CMotor.TEstado.ST_EJECUTANDO)
		{
			m_pComporUsuario.ActivaIniciativaPropia(false);
			IniciaDesactivacion();
		}
	}
	
	/// <summary>
	/// Full reset, used by Init and when loading. LiberaVars, called from End, only drops the wall
	/// reference.
	/// </summary>
	private void BorraVars()
	{
		m_pParedAEscalar = null;
		m_uEstado = TEstado.INACTIVA;
	}
	private void LiberaVars()
	{
		m_pParedAEscalar = null;
	}
	/// <summary>
	/// Saved as a byte, so the order of these values must stay stable for saved games to load.
	/// </summary>
	private enum TEstado
	{
		INACTIVA = 0,
		YENDO_A_ESCALAR,
		SUBIENDO_MURO,
		BAJANDO_MURO,
		PAUSADO_ESCALANDO,
		CAYENDO
	}
}
