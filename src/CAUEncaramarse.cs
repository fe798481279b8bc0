/// <summary>
/// Walks the creature to a wall that separates two sectors and makes it climb onto it, as a state
/// machine advanced once per Run call. A V_ENCARAMATE order takes the nearer of two given
/// positions, finds the wall where that position's sector borders the other, and enters
/// YENDO_A_ENCARAMARSE. When movement completes, the creature first stands up if it is crouched,
/// then the motor's Encaramate is started and watched until it ends or fails. IniciaDesactivacion
/// drops the wall and returns to INACTIVA, but it does not stop movement while climbing, and
/// CompruebaPuedesSerDesactivada refuses during that state.
/// </summary>
public class CAUEncaramarse : CAcUsuario
{
	private TEstado m_uEstado;
	private TPared m_pParedEncaramable;
	private CFlags m_FlagsPuedeEncaramar = new CFlags();
	public CAUEncaramarse() {}
	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}
	/// <summary>
	/// Clears state before the base init. Returns 0 and sets the 512 flag only when the base init
	/// returns 0; otherwise it returns 1 and leaves the flag unset.
	/// </summary>
	public override int Init( CMsb pMsb )
	{
		BorraVars();
		int iRes = 1;
		if (base.Init( pMsb ) == 0)
		{
			m_FlagsPuedeEncaramar.Set( 512u );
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

		// INACTIVA has no case here, so an inactive action does no per-tick work.
		switch (m_uEstado)
		{
			case TEstado.YENDO_A_ENCARAMARSE:
				Run_YendoAEncaramarse();
				break;
			case TEstado.ENCARAMANDOSE:
				Run_Encaramandose();
				break;
			case TEstado.LEVANTANDOSE_PARA_ENCARAMARSE:
				Run_LevantandoseParaEncaramarse();
				break;
		}
	}
	public override bool RecibeOrdenUsuario( TOrdenUsuario pOrdenUsuario )
	{
		// Returns true for every verb, including those it ignores.
		bool    bRes = true;
		switch ( pOrdenUsuario.m_Verbo )
		{
			case TOrdenUsuario.Verbo.Val.V_ENCARAMATE:
				GestionaOrdenEncaramaAMuro( pOrdenUsuario );
				break;
		}
		return bRes;
	}
	public override void IniciaActivacionPorOrdenUsuario( TOrdenUsuario pOrdenUsuario )
	{
		RecibeOrdenUsuario( pOrdenUsuario );
	}
	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		// No podemos parar la órden de subir viendo porque tiene que ser de forma continuada
		if (m_uEstado != TEstado.ENCARAMANDOSE)
		{
			m_pComporUsuario.Para();
		}

		// The reset happens in every state, so Run does nothing afterwards until a new order
		// arrives.
		m_uEstado = TEstado.INACTIVA;
		m_pParedEncaramable = null;
		m_pComporUsuario.ActivaIniciativaPropia( false );
	}
	public override bool CompruebaEstasActiva()
	{
		return (m_uEstado != TEstado.INACTIVA);
	}
	public override bool CompruebaPuedesSerDesactivada()
	{
		// Only ENCARAMANDOSE blocks deactivation, the same state in which IniciaDesactivacion
		// leaves movement running.
		bool bRes = true;
		switch (m_uEstado)
		{
			case TEstado.ENCARAMANDOSE:
				bRes = false;
				break;
		}
		return bRes;
	}
	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_ENCARAMARSE;
	}

	public override void RellenaInfoAliado( TInfoAliado pInfoAliado)
	{
		pInfoAliado.FlagsPuedeUsar.Set( m_FlagsPuedeEncaramar.GetVal());
	}

	public override int Serialise( ISavRW _pRW )
	{
		// On load, fields are cleared before the base reads. Then the state (stored as a byte),
		// the flags and the wall pointer are read or written in the same order in both directions.
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise( _pRW );
		if (IsOk())
		{
			// Serialisable
			m_uEstado = (TEstado)_pRW.savType( (byte)m_uEstado );
			m_FlagsPuedeEncaramar.Serialise( _pRW );
			// Punteros
			m_pParedEncaramable = _pRW.savPtr( m_pParedEncaramable );
		}
		return 0;
	}
	private void GestionaOrdenEncaramaAMuro(TOrdenUsuario pOrdenUsuario)
	{
		if (pOrdenUsuario != null)
		{
			// An order that arrives while climbing is ignored, so the climb in progress keeps
			// going.
			if (m_uEstado != TEstado.ENCARAMANDOSE)
			{
				m_pComporUsuario.ActivaIniciativaPropia(true);
				bool bCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
				uint uIndicePos = 0;
				CGestorEstadosLogicos.TEstadoLogico pEstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
				// The two positions of the order are passed with count 2. The index of the chosen
				// one is written to uIndicePos, and 0 means a path was found.
				int iResALigar = m_pComporUsuario.EligeCaminoMasCorto(pOrdenUsuario.u.InfoPosiciones.Pos, 2, bCorre, ref uIndicePos, pEstadoLogico);
				if (iResALigar == 0)
				{
					m_pParedEncaramable = null;
					m_uEstado = TEstado.YENDO_A_ENCARAMARSE;
					TSector pSectorDestino = null, pSectorActual = null;
					// The chosen position is the destination and the other one is the creature's
					// side. For example, uIndicePos 1 gives destination Pos[1].pSector and current
					// Pos[0].pSector. Any other index leaves both sectors null.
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
					m_pParedEncaramable = Misc.DameLaParedDelSectorQueLindaConElOtroSector(pSectorDestino, pSectorActual);
					// If the two sectors share no wall, the action ends at once.
					if(m_pParedEncaramable == null)
					{
						IniciaDesactivacion();
					}
				}
				else
				{
					IniciaDesactivacion();
				}
			}
		}
	}

	private void Run_YendoAEncaramarse()
	{
		CGestorMovimiento.TEstadoEjec uEstado = m_pComporUsuario.GetEstadoMovimiento();
		if (m_pParedEncaramable != null)
		{
			// Other movement states, such as still executing, just wait for a later tick.
			switch (uEstado)
			{
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                {
                    // A crouched creature cannot climb straight away. It is switched to EL_NORMAL,
                    // and the climb is started later by Run_LevantandoseParaEncaramarse.
                    if (m_pBicho.EstaAgachado())
                    {
                        m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
                        m_uEstado = TEstado.LEVANTANDOSE_PARA_ENCARAMARSE;
                    }
                    else
                    {
                        m_pBicho.GetMotor().Encaramate(null, TVector3.Zero, TVector3.Zero);
                        m_uEstado = TEstado.ENCARAMANDOSE;
                    }
                }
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
	private void Run_Encaramandose()
	{
		CMotor.TEstado uEstado = m_pBicho.GetMotor().GetEstado();
		switch ( uEstado )
		{
			case CMotor.TEstado.ST_CUMPLIDO:
				// If the motor reports completion while the creature is still in
				// FST_ENCARAMANDOSE, the action keeps waiting. It ends only once that physical
				// state is left.
				if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ENCARAMANDOSE)
				{
					IniciaDesactivacion();
				}
				break;
			case CMotor.TEstado.ST_FALLADO:
				IniciaDesactivacion();
				break;
		}
	}

	private void Run_LevantandoseParaEncaramarse()
	{
		// Waits for the stand-up to complete, then checks the wall again before climbing.
		if(m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
		{
			if(m_pParedEncaramable != null)
			{
				m_pBicho.GetMotor().Encaramate(null, TVector3.Zero, TVector3.Zero);
				m_uEstado = TEstado.ENCARAMANDOSE;
			}
			else
			{
				IniciaDesactivacion();
			}
		}
	}
	
	/// <summary>
	/// Full reset, used by Init and when loading. LiberaVars, called from End, only drops the wall
	/// reference.
	/// </summary>
	private void BorraVars()
	{
		m_pParedEncaramable = null;
		m_uEstado = TEstado.INACTIVA;
	}
	private void LiberaVars()
	{
		m_pParedEncaramable = null;
	}
	/// <summary>
	/// Saved as a byte, so the order of these values must stay stable for saved games to load.
	/// </summary>
	private enum TEstado
	{
		INACTIVA = 0,
		YENDO_A_ENCARAMARSE,
		ENCARAMANDOSE,
		LEVANTANDOSE_PARA_ENCARAMARSE,
	}
}
