/// <summary>
/// Plays a trompetilla animation and looping sound on a character, as a state machine stepped by
/// Run. A V_TOCAR_FLAUTA order starts the take-out sequence. When that animation stops executing,
/// the play sequence and looped sound start, and a counter loaded from m_iNumTicksTocando begins.
/// At zero the put-away sequence plays, and its end calls IniciaDesactivacion. Each of the three
/// sequences has a BROCHETA variant, used whenever the logic state is not EL_NORMAL.
/// IniciaDesactivacion stops the sound and, depending on the reason, ends at once or first plays
/// the put-away sequence.
/// </summary>
public class CAUTocarFlauta : CAcUsuario
{
	private enum TEstado
	{
		INACTIVA,
		TOCANDO,
		SACANDO_TROMPETILLA,
		GUARDANDO_TROMPETILLA
	}
	
	// Id Wilson tocando la flauta
	private const uint ID_SECUENCIA_PEATON_SACAR_TROMPETILLA	= 788;
	/// <summary>
	/// Each plain id pairs with a BROCHETA id, and the GetNumSecuencia methods choose between them
	/// from the logic state.
	/// </summary>
	private const uint ID_SECUENCIA_PEATON_SACAR_TROMPETILLA_BROCHETA = 789;
	
	private const uint ID_SECUENCIA_PEATON_TOCAR_TROMPETILLA	= 790;
	private const uint ID_SECUENCIA_PEATON_TOCAR_TROMPETILLA_BROCHETA = 791;
	
	private const uint ID_SECUENCIA_PEATON_GUARDAR_TROMPETILLA	= 792;
	private const uint ID_SECUENCIA_PEATON_GUARDAR_TROMPETILLA_BROCHETA = 793;

	/// <summary>
	/// This volume factor is passed to PlaySonidoFisicoYLogicoBuclado when the looped sound starts.
	/// </summary>
	private const float VOL_R_TOCANDO_FLAUTA = 0.75f;

	// Datos.
	private	CAUTocarFlauta.TEstado	m_uEstado;
	/// <summary>
	/// m_uiDest and m_pSonLog are filled by reference when the loop starts. They are passed
	/// together to stop it again.
	/// </summary>
	private uint m_uiDest;
	private TSonLog m_pSonLog;
	/// <summary>
	/// This counts down once per tick while TOCANDO and is reloaded from m_iNumTicksTocando.
	/// </summary>
	private int m_iContadorTocando;
	private int m_iNumTicksTocando;

	public CAUTocarFlauta()
	{
		BorraVars();
	}
	
	// Fin de la acción de usuario
	public override void End() 
	{ 
		// BorraVars after base.End puts every field back to zero and the state to INACTIVA.
		if (IsOk()) 
		{ 
			LiberaVars(); 
			base.End(); 
			BorraVars();
		} 
	}

	// Inicialización de la acción de usuario
	public override int Init(CMsb pMsb)
	{
		BorraVars();
		
		int iRes = base.Init(pMsb);
		
		if (iRes == 0)
		{
			// The tick count comes from global parameters only when base.Init succeeds; otherwise
			// it stays 0.
			m_iNumTicksTocando = Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_TOCANDO_WILSON;
		}

		// The sound is preloaded whatever base.Init returned.
		PrimSonidos.PreloadSonido(Base.STR2FLI('W', 'I', 'L', 'S'));
		
		return (iRes);
	}

	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		return (base.Attach(pBicho, pComporUsuario));
	}
	
	// Ciclo de vida.
	public override void Run()
	{
		// The per-state step runs before base.Run.
		switch (m_uEstado)
		{
			case TEstado.TOCANDO:
				Run_Tocando();
			break;
			case TEstado.SACANDO_TROMPETILLA:
				// Esperando a que saque la trompetilla.
				Run_SacandoTrompetilla();
			break;
			case TEstado.GUARDANDO_TROMPETILLA:
				// Esperando a que guarde la trompetilla.
				Run_GuardandoTrompetilla();
			break;
		}

		base.Run();
	}

	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool bREcogida = false;
		switch (pOrdenUsuario.m_Verbo)
		{
			case TOrdenUsuario.Verbo.Val.V_TOCAR_FLAUTA:
				// A repeated order while playing only refills the counter, which extends play
				// without restarting the animation.
				if (m_uEstado == TEstado.TOCANDO)
				{
					m_iContadorTocando = m_iNumTicksTocando;
				}
				else
				{
					// From any other state, including GUARDANDO_TROMPETILLA, the take-out sequence
					// starts over.
					m_pComporUsuario.PonSecuencia(GetNumSecuenciaSacarTrompetilla());
					m_uEstado = TEstado.SACANDO_TROMPETILLA;
				}
			break;
		}
		
		return (bREcogida);
	}
	
	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		// The looped sound is stopped first, whatever the reason for deactivating.
		if (m_pSonLog != null)
		{
			PrimSonidos.StopSonidoFisicoYLogicoBuclado(m_pSonLog, m_uiDest);
		}

		// En algunas circunstancias...
		switch(Motivo)
		{
			case TMotivoDesactivacion.BICHO_MUERTO:
				// En ciertos casos se desactiva de forma más contundente.
				// Nos ponemos a inactivas y con iniciativa a off.
				m_uEstado = TEstado.INACTIVA;
				m_pComporUsuario.ActivaIniciativaPropia(false);

				// Descartamos la secuencia.
				m_pComporUsuario.QuitaSecuencia();

				// Nos ponemos a inactivas y con iniciativa a off.
				m_uEstado = TEstado.INACTIVA;
				m_pComporUsuario.ActivaIniciativaPropia(false);
			break;
			// A new user action or OPCION_IR ends immediately, with no put-away animation.
			case TMotivoDesactivacion.NUEVA_ACCION_USER:
			case TMotivoDesactivacion.OPCION_IR:
				// Descartamos la secuencia.
				m_pComporUsuario.QuitaSecuencia();

				// Nos ponemos a inactivas y con iniciativa a off.
				m_uEstado = TEstado.INACTIVA;
				m_pComporUsuario.ActivaIniciativaPropia(false);
			break;
			default:
				// Guardamos la trompetilla.
				if (m_uEstado == TEstado.TOCANDO)
				{
					m_uEstado = TEstado.GUARDANDO_TROMPETILLA;
					m_pComporUsuario.PonSecuencia(GetNumSecuenciaGuardarTrompetilla());
				}
				else
				{
					// Fuera.
					m_pComporUsuario.QuitaSecuencia();

					// Nos ponemos a inactivas y con iniciativa a off.
					m_uEstado = TEstado.INACTIVA;
					m_pComporUsuario.ActivaIniciativaPropia(false);
				}
			break;
		}

		// The play counter is zeroed on every path.
		m_iContadorTocando = 0;
	}
	
	public override bool CompruebaEstasActiva()
	{
		return (m_uEstado != TEstado.INACTIVA);
	}

	public override bool CompruebaPuedesSerDesactivada()
	{
		bool CumpleCondiciones;
		// This action can always be interrupted, in any state.
		CumpleCondiciones = true;
		
		return (CumpleCondiciones);
	}

	public override bool CompruebaPermitesTeletransporte()
	{
		return (true);
	}

	public override IdAU.Val GetId()
	{
		return (IdAU.Val.ID_AU_TOCAR_FLAUTA);
	}

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		// Sets bit 22 (value 4194304) in FlagsPuedo.
		pInfoAliado.FlagsPuedo.Set((1u << 22));
	}

	public override int Serialise(ISavRW _pRW) 
	{ 
		// On load, fields are cleared before reading. The five fields must keep the same order in
		// saving and loading, and the state is stored as a byte.
		if (_pRW.IsReading()) 
		{
			BorraVars(); 
		}
		
		base.Serialise(_pRW); 

		if (IsOk()) 
		{
			m_uEstado = (CAUTocarFlauta.TEstado)_pRW.savType((byte)m_uEstado); 
			m_uiDest = _pRW.savType(m_uiDest); 
			m_pSonLog = _pRW.savPtr(m_pSonLog); 
			m_iContadorTocando = _pRW.savType(m_iContadorTocando); 
			m_iNumTicksTocando = _pRW.savType(m_iNumTicksTocando); 
		} 
		
		return(0); 
	}

	/// <summary>
	/// For example, a counter of 3 goes to 2, 1 and 0 on three calls, and the fourth call starts
	/// putting the trompetilla away.
	/// </summary>
	private void Run_Tocando()
	{
		if (m_iContadorTocando > 0)
		{
			m_iContadorTocando --;
		}
		else
		{
			m_pComporUsuario.PonSecuencia(GetNumSecuenciaGuardarTrompetilla());
			m_uEstado = TEstado.GUARDANDO_TROMPETILLA;
		}
	}

	private void Run_SacandoTrompetilla()
	{
		// Cuando acaba de sacar la trompetilla pasamos a tocar.
		if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
		{
			// Pasamos a idle tocando flauta.
			m_pComporUsuario.PonSecuencia(GetNumSecuenciaTocarTrompetilla());
			
			// Pasamos a tocar el sonido de la flauta.
			if (m_pSonLog != null)
			{
				// Any previous loop is stopped before starting a new one, so only one loop is
				// tracked in m_pSonLog and m_uiDest.
				PrimSonidos.StopSonidoFisicoYLogicoBuclado(m_pSonLog, m_uiDest);
			}
			PrimSonidos.PlaySonidoFisicoYLogicoBuclado(Base.STR2FLI('W', 'I', 'L', 'S'),
															ref m_pSonLog, 
															ref m_uiDest,
															m_pBicho.GetPos(),
															m_pBicho.GetSector(),
															m_pBicho,
															VOL_R_TOCANDO_FLAUTA);

			m_uEstado = TEstado.TOCANDO;
			m_iContadorTocando = m_iNumTicksTocando;
		}
	}

	private void Run_GuardandoTrompetilla()
	{
		// Vámonos a desactivar.
		if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
		{
			IniciaDesactivacion();
		}
	}

	/// <summary>
	/// Returns the take-out id, switching to the BROCHETA variant outside EL_NORMAL. The two
	/// methods below follow the same rule for playing and putting away.
	/// </summary>
	private uint GetNumSecuenciaSacarTrompetilla()
	{
		uint uiNumSecuencia = ID_SECUENCIA_PEATON_SACAR_TROMPETILLA;

		// ¿Fuera del estado normal?
		if (m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
		{
			uiNumSecuencia = ID_SECUENCIA_PEATON_SACAR_TROMPETILLA_BROCHETA;
		}

		return (uiNumSecuencia);
	}
	private uint GetNumSecuenciaTocarTrompetilla()
	{
		uint uiNumSecuencia = ID_SECUENCIA_PEATON_TOCAR_TROMPETILLA;

		// ¿Fuera del estado normal?
		if (m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
		{
			uiNumSecuencia = ID_SECUENCIA_PEATON_TOCAR_TROMPETILLA_BROCHETA;
		}

		return (uiNumSecuencia);
	}
	private uint GetNumSecuenciaGuardarTrompetilla()
	{
		uint uiNumSecuencia = ID_SECUENCIA_PEATON_GUARDAR_TROMPETILLA;

		// ¿Fuera del estado normal?
		if (m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
		{
			uiNumSecuencia = ID_SECUENCIA_PEATON_GUARDAR_TROMPETILLA_BROCHETA;
		}

		return (uiNumSecuencia);
	}

	/// <summary>
	/// Shared by the constructor, Init, End and loading, so the action starts INACTIVA with no
	/// sound handle and zero counters.
	/// </summary>
	private void BorraVars()
	{
		m_uEstado = CAUTocarFlauta.TEstado.INACTIVA;
		m_pSonLog = null;
		m_uiDest = 0;
		m_iContadorTocando = 0;
		m_iNumTicksTocando = 0;
	}
	private void LiberaVars()
	{
	}
};
