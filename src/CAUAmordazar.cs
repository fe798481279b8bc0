/// <summary>
/// User action that walks the character to a visible enemy, turns it to face the enemy and plays
/// the gag sequence, reporting compromised stealth from the accepted order until deactivation.
/// </summary>
public class CAUAmordazar : CAcUsuario
{
	enum eEstado
	{
		E_INACTIVO,
		E_YENDO,
		E_GIRANDO,
		E_AMORDAZANDO,
	}
	/// <summary>
	/// Stored as int rather than eEstado so Serialise can save it with savType; always cast through
	/// eEstado when comparing.
	/// </summary>
	private int m_uEstado;
	private CBicho m_pEnemigo;
	private bool m_bComprometoMiSigilo;
	public CAUAmordazar()
	{
	}
	public override void End()
	{
		if (IsOk())
		{
			// The action must have been deactivated, which resets the state through BorraVars,
			// before End is reached.
			System.Diagnostics.Debug.Assert(m_uEstado == (int)eEstado.E_INACTIVO);
			LiberaVars();
			base.End();
		}
	}
	public override int Init(CMsb pMsb)
	{
		BorraVars();
		return base.Init(pMsb);
	}
	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		return base.Attach(pBicho, pComporUsuario);
	}
	public override void Run()
	{
		base.Run();
		switch ((eEstado)m_uEstado)
		{
			case eEstado.E_INACTIVO:
				break;
			case eEstado.E_YENDO:
				runYendo();
				break;
			case eEstado.E_GIRANDO:
				runGirando();
				break;
			case eEstado.E_AMORDAZANDO:
				runAmordazando();
				break;
		}
	}
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		var bResultado = true;
		if (pOrdenUsuario != null)
		{
			switch (pOrdenUsuario.m_Verbo)
			{
				case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
					ordenDejarDeIr(pOrdenUsuario);
					break;
				case TOrdenUsuario.Verbo.Val.V_AMORDAZA:
					ordenIrAAmordazar(pOrdenUsuario);
					break;
				default:
					bResultado = false;
					break;
			}
		}
		return bResultado;
	}
	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		RecibeOrdenUsuario(pOrdenUsuario);
	}
	public override void IniciaDesactivacion(TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		// When the motive is ACABA_DE_PARAR the sequence is left in place; any other motive
		// removes it before stopping.
		if (TMotivoDesactivacion.ACABA_DE_PARAR != motivo)
		{
			m_pComporUsuario.QuitaSecuencia();
		}
		m_pComporUsuario.ActivaIniciativaPropia(false);
		m_pComporUsuario.Para();
		// Cleared here as well as in BorraVars so the ally info stops reporting compromised
		// stealth as soon as the action ends.
		m_bComprometoMiSigilo = false;
		BorraVars();
	}
	public override bool CompruebaEstasActiva()
	{
		return m_uEstado != (int)eEstado.E_INACTIVO;
	}
	public override bool CompruebaPuedesSerDesactivada()
	{
		bool resultado = true;
		return resultado;
	}
	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		base.RellenaInfoAliado(pInfoAliado);
		pInfoAliado.FlagsPuedo.Set(TInfoAliado.FL_PUEDO_AMORDAZAR);
		if (m_bComprometoMiSigilo)
		{
			pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_ESTOY_COMPROMETIENDO_MI_SIGILO);
		}
	}
	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_AMORDAZAR;
	}
	public override int Serialise(ISavRW _pRW)
	{
		// Reset before reading so fields the loaded data does not set keep their inactive
		// defaults.
		if (_pRW.IsReading()) BorraVars();
		base.Serialise(_pRW);
		if (IsOk())
		{
			// Field order must match between writing and reading; changing it breaks existing
			// saves.
			m_uEstado = _pRW.savType(m_uEstado);
			m_bComprometoMiSigilo = _pRW.savType(m_bComprometoMiSigilo);

			m_pEnemigo = _pRW.savPtr(m_pEnemigo);
		}
		return 0;
	}
	#region Epsilons de estado
	private void runYendo()
	{
		// Procedemos en función del estado del movimiento
		// Cuando nos digan que hemos llegado, giraremos
		// Si no llegamos, fallamos y nos acabaremos.
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				ordenGirar();
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				IniciaDesactivacion();
				break;
		}
	}
	private void runGirando()
	{
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				ordenAmordazar();
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				IniciaDesactivacion();
				break;
		}
	}
	private void runAmordazando()
	{
		// Any animation state other than STE_EJECUTANDO counts as finished, so an interrupted
		// sequence also plays the order-completed sound.
		if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
		{
			PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
			IniciaDesactivacion();
		}
	}
	#endregion
	#region Handling de ordenes
	void ordenIrAAmordazar(TOrdenUsuario pOrdenUsuario)
	{
		// Si estamos amordazando deshacemos la secuencia y la marcamos
		// como liberada para destruirla
		if (m_uEstado == (int)eEstado.E_AMORDAZANDO)
		{
			m_pComporUsuario.QuitaSecuencia();
			m_pComporUsuario.ActivaFramesRepresentativos((uint)TFrames.Val.F_REPRE_AMORDAZAR_1);
			m_uEstado = (int)eEstado.E_INACTIVO;
		}
		// Si lo que nos han pedido no es un bicho o no está visible vamos a ignorar la orden
		m_pEnemigo = pOrdenUsuario.u.pBicho;

		// The target is checked again before turning and before gagging, because it may stop being
		// visible while the character walks.
		if (puedoAmordazar())
		{
			// El valor Cuando del motivo varía dependiendo de si quiere correr o no
			// Averiguamos cuál debe ser el estado lógico de movimiento para conseguirlo.
			bool cuando = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;

			// Queried before asking to move so the approach uses whatever logical state suits
			// moving right now.
			var estadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			// Si no tenemos mecanismos buenos para movernos rindete ahora mismo.
			if (m_pComporUsuario.VeteABicho(m_pEnemigo, cuando, estadoLogico, TTipoUso.USO_APROXIMAR) == Base.RET_OK)
			{
				// COMPROMETER MI SIGILO
				// Me acerco y amordazo, por lo que me convierto en alguien que no va a estar
				// silencioso: voy a estar hablando yo con este.
				m_pComporUsuario.ActivaIniciativaPropia(true);

				// Stealth is marked compromised only once the move is accepted; a refused move
				// ends with a denial and never sets it.
				m_uEstado = (int)eEstado.E_YENDO;
				m_bComprometoMiSigilo = true;
			}
			else
			{
				PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
				IniciaDesactivacion();
			}
		}
		else
		{			
			PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
			IniciaDesactivacion();
		}
	}
	void ordenDejarDeIr(TOrdenUsuario pOrdenUsuario)
	{
		// De momento sólo tenemos esto porque no sabemos qué nos puede pedir: Por
		// si las moscas, cuando nos dice "detente" (y en el futuro nos diga cosas
		// como "fuego, "rueda sobre bicho X", etc, lo que nos hace es detenernos.
		IniciaDesactivacion();
	}
	void ordenGirar()
	{
		if (puedoAmordazar())
		{
			TVector3 vDir = new TVector3();
			// Direction from the character to the enemy; only x and y feed the angle, so the turn
			// ignores height.
			GlobalMembers.SubVector(ref vDir, m_pEnemigo.GetPos(), m_pBicho.GetPos());
			TAngulo ang = new TAngulo();
			ang.SetFromVector(vDir.x, vDir.y);
			m_pComporUsuario.GiraSobreMundo(ang);
			m_uEstado = (int)eEstado.E_GIRANDO;
		}
		else
		{			
			IniciaDesactivacion();
		}
	}
	void ordenAmordazar()
	{
		if (puedoAmordazar())
		{
			// The enemy is told to stay still before the gag sequence starts so it does not move
			// away during the animation.
			m_pEnemigo.RecibeMensaje(TMensaje.MSG_ERES_ATADO_Y_AMORDAZADO, null);
			m_pComporUsuario.PonSecuencia((uint)TFrames.Val.F_REPRE_AMORDAZAR_1);
			m_uEstado = (int)eEstado.E_AMORDAZANDO;
		}
		else
		{
			PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
			IniciaDesactivacion();
		}
	}
	#endregion
	#region Funciones privadas
	private bool puedoAmordazar()
	{
		// Only a stunned target (or one caught in a cable trap) can be gagged, as the cursor offers
		// the order and the soldiers accept it; a null target fails.
		return (null != m_pEnemigo) && m_pEnemigo.EstaAtontado();
	}
	private void BorraVars()
	{
		m_uEstado = (int)eEstado.E_INACTIVO;
		m_pEnemigo = null;
		m_bComprometoMiSigilo = false;
	}

	private void LiberaVars()
	{
	}
	#endregion
}
