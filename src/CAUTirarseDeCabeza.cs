/// <summary>
/// Runs a character's dive off a springboard as a state machine that is stepped once per Run call.
/// A V_USA_TRAMPOLIN order stores the springboard and starts an approach. When the movement
/// completes, the character stands up if crouched. It then turns if the springboard's dive angle is
/// 5 degrees or more, and the motor performs TirateAlAgua. Once the motor finishes and the
/// character is in FST_BUCEANDO, a ten-tick countdown runs, the camera is recentred and the action
/// ends. IniciaDesactivacion is the shared exit: it stops movement, drops the springboard and
/// returns to INACTIVA.
/// </summary>
public class CAUTirarseDeCabeza : CAcUsuario
{
	/// <summary>
	/// Run has no case for INACTIVA, so an inactive action does nothing each tick.
	/// </summary>
	private enum TEstado
	{
		INACTIVA,
		YENDO_A_TIRARSE_DE_CABEZA,
		LEVANTANDOSE_PARA_TIRARSE_DE_CABEZA,
		GIRANDO_PARA_TIRARSE,
		TIRANDOSE,
		ESPERANDO_CHAPUZON,
		FRENANDO
	}
	
	/// <summary>
	/// This limit is in degrees and is compared with GetGrados of the springboard's
	/// AnguloParaTirarse. For example, 3 degrees dives at once, while 30 degrees turns first.
	/// </summary>
	private const float ANG_MARGEN_ENCARARSE = 5.0f;
	private const float VEL_GIRO = 3.0f;
	/// <summary>
	/// This is the tick count loaded on entering ESPERANDO_CHAPUZON. Run_EsperandoChapuzon counts
	/// it down from 10 to 0 over ten calls and finishes on the eleventh.
	/// </summary>
	private const int TIEMPO_CHAPUZON = 10;
	
	private CAUTirarseDeCabeza.TEstado m_uEstado;
	/// <summary>
	/// This is set from the order in GestionaOrdenUsarTrampolin and set back to null by
	/// IniciaDesactivacion and BorraVars.
	/// </summary>
	private CBicho m_pTrampolin;
	private int m_iTiempoChapuzon;
	
	public CAUTirarseDeCabeza()
	{
	}
	
	public override void End() 
	{ 
		// Variables are released before base.End, and only when IsOk reports the action as valid.
		if (IsOk()) 
		{ 
			LiberaVars(); 
			base.End(); 
		} 
	}

	public override int Init(CMsb pMsb)
	{
		// Fields are reset before base.Init, so a fresh action starts INACTIVA with no
		// springboard.
		BorraVars();

		return base.Init(pMsb);
	}
	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		return (base.Attach(pBicho, pComporUsuario));
	}

	public override void Run()
	{
		base.Run();

		// The base Run step happens first, then the per-state handler for the current tick.
		switch (m_uEstado)
		{
			case TEstado.YENDO_A_TIRARSE_DE_CABEZA:
				Run_YendoATirarseDeCabeza();
			break;
			case TEstado.LEVANTANDOSE_PARA_TIRARSE_DE_CABEZA:
				Run_LevantandoseParaTirarseDeCabeza();
			break;
			case TEstado.GIRANDO_PARA_TIRARSE:
				Run_GirandoParaTirarse();
			break;
			case TEstado.TIRANDOSE:
				Run_Tirandose();
			break;
			case TEstado.ESPERANDO_CHAPUZON:
				Run_EsperandoChapuzon();
			break;
			case TEstado.FRENANDO:
				Run_Frenando();
			break;
		}
	}

	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		// Both handled verbs report the order as taken, even when V_DEJA_DE_IR arrives outside
		// YENDO_A_TIRARSE_DE_CABEZA and changes nothing.
		bool bREcogida = true;
		switch (pOrdenUsuario.m_Verbo)
		{
			case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
				// Solo es frenar si estamos yendo.
				if (m_uEstado == TEstado.YENDO_A_TIRARSE_DE_CABEZA)
				{
					// In the normal logic state the character brakes, and Run_Frenando ends the
					// action once that movement resolves. In any other logic state the action ends
					// immediately.
					if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
					{
						// Pasamos a frenar y al acabar terminamos esta A
						m_uEstado = TEstado.FRENANDO;
						m_pComporUsuario.Frena();
					}
					else
					{
						IniciaDesactivacion();
					}
				}
			break;
			case TOrdenUsuario.Verbo.Val.V_USA_TRAMPOLIN:
				// Pedimos un trampolín.
				GestionaOrdenUsarTrampolin(pOrdenUsuario);
			break;
			default:
				bREcogida = false;
			break;
		}
		
		return (bREcogida);
	}
	
	/// <summary>
	/// Activation just routes the order through RecibeOrdenUsuario, so V_USA_TRAMPOLIN is what
	/// starts the approach.
	/// </summary>
	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		// Nos frenamos
		m_pComporUsuario.Para();
		
		// En algunas circunstancias...
		switch(Motivo)
		{
			// When the reason is BICHO_MUERTO, the current sequence is left in place. Every other
			// reason removes it.
			case TMotivoDesactivacion.BICHO_MUERTO:
			break;
			default:
				// Quitamos la secuencia.
				m_pComporUsuario.QuitaSecuencia();
			break;
		}
		
		// No tenemos trampolín.
		m_pTrampolin = null;
			
		// Nos ponemos a inactivas y con iniciativa a off.
		m_uEstado = TEstado.INACTIVA;
		m_pComporUsuario.ActivaIniciativaPropia(false);
	}
	
	public override bool CompruebaEstasActiva()
	{
		return (m_uEstado != TEstado.INACTIVA);
	}

	public override bool CompruebaPuedesSerDesactivada()
	{
		bool CumpleCondiciones;
		
		// Si estamos inactivas es que obviamente se puede interrumpir.
		// Si estamos yendo al trampolín también.
		if ((m_uEstado == TEstado.INACTIVA)
				|| (m_uEstado == TEstado.YENDO_A_TIRARSE_DE_CABEZA))
		{
			CumpleCondiciones = true;
		}
		else
		{
			CumpleCondiciones = false;
		}
		
		return (CumpleCondiciones);
	}

	public override IdAU.Val GetId()
	{
		return (IdAU.Val.ID_AU_TIRARSE_DE_CABEZA);
	}

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		// Sets bit 12 (value 4096) in FlagsPuedeUsar.
		pInfoAliado.FlagsPuedeUsar.Set((1u << 12));
	}

	public override int Serialise(ISavRW _pRW) 
	{ 
		// On load, fields are cleared first, so anything skipped because IsOk fails stays at its
		// defaults. The state is stored as a byte, and the save and load order of the three fields
		// must stay the same.
		if (_pRW.IsReading()) 
		{
			BorraVars(); 
		}
		
		base.Serialise(_pRW); 

		if (IsOk()) 
		{
			m_uEstado = (CAUTirarseDeCabeza.TEstado)_pRW.savType((byte)m_uEstado); 
			m_pTrampolin = _pRW.savPtr(m_pTrampolin); 
			m_iTiempoChapuzon = _pRW.savType(m_iTiempoChapuzon); 
		} 
		
		return(0); 
	}

	/// <summary>
	/// Only STE_CUMPLIDO and STE_FALLADO change anything; any other movement state keeps waiting.
	/// With no springboard the state also stays as it is.
	/// </summary>
	private void Run_YendoATirarseDeCabeza()
	{
		CGestorMovimiento.TEstadoEjec EstadoMovimiento = m_pComporUsuario.GetEstadoMovimiento();

		// Si existe el trampolín miramos si nos tenemos que girar
		// o no.
		if (m_pTrampolin != null)
		{
			switch(EstadoMovimiento)
			{
				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
					// Si estamos agachados tendremos que
					// levantarnos y luego girarnos
					if (m_pBicho.EstaAgachado())
					{
						m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
						m_uEstado = TEstado.LEVANTANDOSE_PARA_TIRARSE_DE_CABEZA;
					}
					else
					{
						TInfoTrampolin pInfoTrampolin = (TInfoTrampolin)(m_pTrampolin.GetInfoEspecial());
						// Without springboard info, a default TAngulo is passed, and the dive
						// starts with no angle check.
						TAngulo AngulosParaTirarse = (pInfoTrampolin != null) ? pInfoTrampolin.AnguloParaTirarse : new TAngulo();
						
						// Si existe el info del trampolín podemos comprobar
						// que el ángulo de inicio de caída es el que toca.
						if (pInfoTrampolin != null)
						{
							// Estamos de muerte.
							if (AngulosParaTirarse.GetGrados() < ANG_MARGEN_ENCARARSE)
							{
								m_pBicho.GetMotor().TirateAlAgua(m_pTrampolin.GetPos(), m_pTrampolin.GetSector(), AngulosParaTirarse);
								m_uEstado = TEstado.TIRANDOSE;
							}
							// Tenemos que girarnos y luego tirarnos.
							else
							{
								m_pComporUsuario.GiraSobreMundo(AngulosParaTirarse);
								m_uEstado = TEstado.GIRANDO_PARA_TIRARSE;
							}
						}
						// En caso contrario nos tiramos de cualquier manera.
						else
						{
							m_pBicho.GetMotor().TirateAlAgua(m_pTrampolin.GetPos(), m_pTrampolin.GetSector(), AngulosParaTirarse);
							m_uEstado = TEstado.TIRANDOSE;
						}
					}
				break;
				case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
					// Serán tonterías pero hay veces en que esto falla misteriosamente.
					IniciaDesactivacion();
				break;
			}
		}
	}

	/// <summary>
	/// Applies the same angle decision as on arrival, after standing up. If the springboard has no
	/// info, the state keeps waiting; if the springboard is gone, the action ends.
	/// </summary>
	private void Run_LevantandoseParaTirarseDeCabeza()
	{
		if (m_pTrampolin != null)
		{
			switch(m_pComporUsuario.GetEstadoMovimiento())
			{
				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
					TInfoTrampolin pInfoTrampolin = (TInfoTrampolin)(m_pTrampolin.GetInfoEspecial());
					if (pInfoTrampolin != null)
					{
						TAngulo AngulosParaTirarse;
						
						AngulosParaTirarse = pInfoTrampolin.AnguloParaTirarse;
						
						// Estamos de muerte.
						if (AngulosParaTirarse.GetGrados() < ANG_MARGEN_ENCARARSE)
						{
							m_pBicho.GetMotor().TirateAlAgua(m_pTrampolin.GetPos(), m_pTrampolin.GetSector(), AngulosParaTirarse);
							m_uEstado = TEstado.TIRANDOSE;
						}
						else
						{
							m_pComporUsuario.GiraSobreMundo(AngulosParaTirarse);
							m_uEstado = TEstado.GIRANDO_PARA_TIRARSE;
						}
					}
				break;
			}
		}
		else
		{
			IniciaDesactivacion();
		}
	}

	/// <summary>
	/// When the turn completes, the dive starts only if info is available, but the state moves to
	/// TIRANDOSE either way.
	/// </summary>
	private void Run_GirandoParaTirarse()
	{
		switch(m_pComporUsuario.GetEstadoMovimiento())
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				TInfoTrampolin pInfoTrampolin = (TInfoTrampolin)(m_pTrampolin.GetInfoEspecial());
				if (pInfoTrampolin != null)
				{
					TAngulo AngulosParaTirarse;
					
					AngulosParaTirarse = pInfoTrampolin.AnguloParaTirarse;
					
					m_pBicho.GetMotor().TirateAlAgua(m_pTrampolin.GetPos(), m_pTrampolin.GetSector(), AngulosParaTirarse);
				}
				m_uEstado = TEstado.TIRANDOSE;
			break;
		}
	}

	private void Run_Tirandose()
	{
		// The motor must report ST_CUMPLIDO and the character must be in FST_BUCEANDO in the same
		// tick; otherwise the state stays TIRANDOSE.
		if (m_pBicho.GetMotor().GetEstado() == CMotor.TEstado.ST_CUMPLIDO)
		{
			// El salto se ha hecho.
			if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
			{
				m_iTiempoChapuzon = TIEMPO_CHAPUZON;
				m_uEstado = TEstado.ESPERANDO_CHAPUZON;
			}
		}
	}

	private void Run_EsperandoChapuzon()
	{
		if (m_iTiempoChapuzon <= 0)
		{
			// The camera is only lowered if the character is still in FST_BUCEANDO when the
			// countdown ends.
			if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
			{
				SumergeCamara();
			}
			IniciaDesactivacion();
		}
		else
		{
			m_iTiempoChapuzon --;
		}
	}

	private void Run_Frenando()
	{
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
			// A finished or failed brake both end the action.
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				IniciaDesactivacion();
			break;
		}
	}

	private void GestionaOrdenUsarTrampolin(TOrdenUsuario pOrdenUsuario)
	{
		// An order with no target is ignored and leaves the state unchanged.
		if (pOrdenUsuario.u.pBicho != null)
		{
			bool bCorriendo;

			// Own initiative is switched on before the approach. IniciaDesactivacion switches it
			// off again on every exit.
			m_pComporUsuario.ActivaIniciativaPropia(true);
			
			bCorriendo = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
			if (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE)
			{
				bCorriendo = true;
			}

			m_pTrampolin = (pOrdenUsuario.u.pBicho);

			if (m_pTrampolin != null)
			{
				CGestorEstadosLogicos.TEstadoLogico EstadoLogicoMasAdecuadoParaMoverse;

				EstadoLogicoMasAdecuadoParaMoverse = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
				
				// A result of 0 from VeteABicho means the approach started. Any other value ends
				// the action at once.
				if (m_pComporUsuario.VeteABicho(m_pTrampolin, bCorriendo, EstadoLogicoMasAdecuadoParaMoverse, TTipoUso.USO_APROXIMAR) == 0)
				{
					m_uEstado = TEstado.YENDO_A_TIRARSE_DE_CABEZA;
				}
				else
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

	private void SumergeCamara()
	{
		TAngulo AngDifBajarCamara = new TAngulo();
		AngDifBajarCamara.SetGrados(3.0f);

		// Centres the camera on the character if it is the active one, then ends the action.
		Misc.CentraCamaraEnBichoSiEsElActivo(m_pBicho);

		IniciaDesactivacion();
	}

	/// <summary>
	/// Shared by Init and by loading: no springboard, INACTIVA state, zero countdown.
	/// </summary>
	private void BorraVars()
	{
		m_pTrampolin = null;
		m_uEstado = TEstado.INACTIVA;
		m_iTiempoChapuzon = 0;
	}
	private void LiberaVars()
	{
	}
};
