/// <summary>
/// Runs a rail vehicle's patrol as a per-tick state machine over the steps of the current route
/// held by CRecPatrullaRail. EjecutaEscalaActual starts a step according to its verb and sets
/// m_Estado. Run then polls the matching Run_ method until the path tool, the turret watcher, the
/// vehicle or a trigger message reports that the step is done, and EjecutaSiguienteEscala moves on.
/// The expected order is Init, then Attach, then LigaRailPathTool and LigaVigiladorTorreta, and
/// then DesPausa, which starts the engine from the paused ST_PARADO state. Pausa stops whatever
/// subtask is active, and DesPausa starts the current step again or moves to the next one.
/// </summary>
public class CPatrullajeRail : ISavRWSerialise
{
	/// <summary>
	/// Bit values kept in m_StSigArista while an edge step runs: bit 1 is set while the path tool
	/// moves and bit 2 while the turret turns.
	/// </summary>
	private enum TStSigArista
	{
		FL_NULO = 0,
		FL_MOVIENDOSE = 1,
		FL_GIRANDO_TORRETA = 2
	}

	private enum TEstado
	{
		ST_SIN_HACER_NADA,
		ST_INVALIDO,
		ST_FINAL,
		ST_SIGUIENDO_ARISTA,
		ST_ESPERANDO,
		ST_GIRANDO_TORRETA,
		ST_DISPARANDO,
		ST_PARADO,
		ST_ESPERANDO_EVENTO
	}

	public enum TEstadoEjec
	{
		STE_SIN_HACER_NADA,
		STE_EJECUTANDO,
		STE_FALLADO,
		STE_CUMPLIDO,
		STE_PAUSADO
	}

	private bool m_bOk;

	private TEstado m_Estado;

	/// <summary>
	/// Combination of TStSigArista bits; the edge step is done once this reaches 0.
	/// </summary>
	private uint m_StSigArista;

	private CBicho m_pBicho;

	private CRailPathTool m_pPathToolRail;

	private CRecPatrullaRail m_pRecPatrulla;

	private bool m_bPausado;

	private int m_iTiempoEspera;

	private CVigiladorTorreta m_pVigTorreta;

	private bool m_bEncarandoParaDisp;

	private TVector3 m_vPosDest;

	private bool m_bEventoLlegado;

	/// <summary>
	/// Flags passed to CRailPathTool.Mueve; bit 0 is set by Init unless NO_MARCHA_ATRAS is true.
	/// </summary>
	private uint m_uFlagsRailPathTool;

	/// <summary>
	/// Event id awaited in ST_ESPERANDO_EVENTO; RecibeMensaje compares trigger payloads against it.
	/// </summary>
	private uint m_uEventoEsperado;

	public CPatrullajeRail()
	{
		m_bOk = false;
	}

	public void Init(CMsb pMsb)
	{
		BorraVars();
		if (pMsb != null)
		{
			CMsb msbRecPatrullaRail = pMsb.FindKey("RECPATRULLA_RAIL");
			m_uFlagsRailPathTool = 1u;
			// 4294967294u is ~1u, so only bit 0 is cleared.
			if (msbRecPatrullaRail.FindKeyedBool("NO_MARCHA_ATRAS", false))
			{
				m_uFlagsRailPathTool &= 4294967294u;
			}
			m_pRecPatrulla = new CRecPatrullaRail();
			// A successful load (0) leaves the patrol stopped and paused, so nothing runs until
			// DesPausa reaches ArrancaMotor.
			if (m_pRecPatrulla != null && m_pRecPatrulla.Init(msbRecPatrullaRail) == 0)
			{
				m_Estado = TEstado.ST_PARADO;
				m_bPausado = true;
			}
			else
			{
				m_Estado = TEstado.ST_INVALIDO;
			}
		}
		m_bOk = true;
	}

	public void End()
	{
		if (IsOk())
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public void BorraVars()
	{
		m_pBicho = null;
		m_pPathToolRail = null;
		m_pRecPatrulla = null;
		m_StSigArista = 0u;
		m_bPausado = false;
		m_iTiempoEspera = 0;
		m_pVigTorreta = null;
		m_bEventoLlegado = false;
		m_uEventoEsperado = 0u;
		m_uFlagsRailPathTool = 0u;
	}

	public void LiberaVars()
	{
		m_pRecPatrulla = null;
	}

	public void Attach(CBicho pBicho)
	{
		m_pBicho = pBicho;
		BuscaRegistraEventos();
	}

	public void Detach()
	{
		m_pBicho = null;
	}

	public void LigaRailPathTool(CRailPathTool pRailPathTool)
	{
		m_pPathToolRail = pRailPathTool;
	}

	public void DesligaRailPathTool()
	{
		m_pPathToolRail = null;
	}

	public void LigaVigiladorTorreta(CVigiladorTorreta pVigTorreta)
	{
		m_pVigTorreta = pVigTorreta;
	}

	public void DesligaVigiladorTorreta()
	{
		m_pVigTorreta = null;
	}

	public void Run()
	{
		// While paused, no state advances, timers included.
		if (m_bPausado)
		{
			return;
		}
		switch (m_Estado)
		{
		case TEstado.ST_SIN_HACER_NADA:
		case TEstado.ST_INVALIDO:
		case TEstado.ST_FINAL:
		case TEstado.ST_PARADO:
			break;
		case TEstado.ST_SIGUIENDO_ARISTA:
			Run_SiguiendoArista();
			break;
		case TEstado.ST_ESPERANDO:
			Run_Esperando();
			break;
		case TEstado.ST_GIRANDO_TORRETA:
			Run_GirandoTorreta();
			break;
		case TEstado.ST_DISPARANDO:
			Run_Disparando();
			break;
		case TEstado.ST_ESPERANDO_EVENTO:
			Run_EsperandoEvento();
			break;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	/// <summary>
	/// Only a MSG_TRIGGER whose uint payload equals the awaited id sets the flag;
	/// Run_EsperandoEvento consumes it on a later tick.
	/// </summary>
	public void RecibeMensaje(int iMensaje, object objParam)
	{
		MsgTypeContainer msgTypeContainer = objParam as MsgTypeContainer;
		TMensaje tMensaje = (TMensaje)iMensaje;
		if (tMensaje == TMensaje.MSG_TRIGGER && msgTypeContainer.m_uint == m_uEventoEsperado)
		{
			m_bEventoLlegado = true;
		}
	}

	public void Pausa()
	{
		if (m_bPausado)
		{
			return;
		}
		switch (m_Estado)
		{
		case TEstado.ST_SIGUIENDO_ARISTA:
			// Stops only the subtasks whose bits are still set, then clears all bits so that
			// DesPausa can start the step from scratch.
			if ((m_StSigArista & 1u) != 0)
			{
				m_pPathToolRail.Para();
			}
			if ((m_StSigArista & 2u) != 0 && m_pVigTorreta != null)
			{
				m_pVigTorreta.Para();
			}
			m_StSigArista = 0u;
			break;
		case TEstado.ST_ESPERANDO:
			// The remaining wait is dropped, because DesPausa from ST_ESPERANDO advances to the
			// next step instead of resuming the wait.
			m_iTiempoEspera = 0;
			break;
		case TEstado.ST_GIRANDO_TORRETA:
			m_pVigTorreta.Para();
			break;
		case TEstado.ST_DISPARANDO:
			// Before the fire order, only the turret is turning; after it, the vehicle is told
			// with message 12 if it is still carrying out the fire order.
			if (m_bEncarandoParaDisp)
			{
				m_pVigTorreta.Para();
			}
			else if (((TInfoVehiculo)m_pBicho.GetInfoEspecial()).EjecutandoOrdenDeDisparo())
			{
				m_pBicho.RecibeMensaje(12, null);
			}
			break;
		}
		m_bPausado = true;
	}

	public void DesPausa()
	{
		if (!m_bPausado)
		{
			return;
		}
		switch (m_Estado)
		{
		// States not listed here (invalid, final, waiting for an event) just clear the pause flag.
		case TEstado.ST_SIN_HACER_NADA:
			EjecutaSiguienteEscala();
			break;
		case TEstado.ST_SIGUIENDO_ARISTA:
			EjecutaEscalaActual();
			break;
		case TEstado.ST_ESPERANDO:
			EjecutaSiguienteEscala();
			break;
		case TEstado.ST_GIRANDO_TORRETA:
			EjecutaEscalaActual();
			break;
		case TEstado.ST_DISPARANDO:
			EjecutaEscalaActual();
			break;
		case TEstado.ST_PARADO:
			ArrancaMotor();
			break;
		}
		m_bPausado = false;
	}

	public void SeleccionaRuta(string _pszRuta)
	{
		m_pRecPatrulla.SeleccionaRutaPorNombre(_pszRuta);
		// Starts the current step of the newly selected route at once, without checking
		// m_bPausado.
		EjecutaEscalaActual();
	}

	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// Clearing first on load leaves the path tool and turret watcher null; they are not
			// saved and must be linked again after loading.
			BorraVars();
		}
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			// Reads and writes must keep this exact field order to stay compatible with saved
			// data.
			m_Estado = (TEstado)_pRW.savType((int)m_Estado);
			m_StSigArista = _pRW.savType(m_StSigArista);
			m_pBicho = _pRW.savPtr(m_pBicho);
			_pRW.savSerialiseInstance(ref m_pRecPatrulla);
			m_bPausado = _pRW.savType(m_bPausado);
			m_iTiempoEspera = _pRW.savType(m_iTiempoEspera);
			m_bEncarandoParaDisp = _pRW.savType(m_bEncarandoParaDisp);
			m_vPosDest = _pRW.savType(m_vPosDest);
			m_bEventoLlegado = _pRW.savType(m_bEventoLlegado);
			m_uFlagsRailPathTool = _pRW.savType(m_uFlagsRailPathTool);
			m_uEventoEsperado = _pRW.savType(m_uEventoEsperado);
		}
		return 0;
	}

	private void EjecutaSiguienteEscala()
	{
		m_pRecPatrulla.Avanza();
		EjecutaEscalaActual();
	}

	private void EjecutaEscalaActual()
	{
		// At the end of the route the vehicle is told to stop (message 19, AP_PARADA) and the
		// patrol stays in ST_FINAL.
		if (m_pRecPatrulla.EstaAlFinal())
		{
			TMsgPilotoInforma tMsgPilotoInforma = new TMsgPilotoInforma();
			tMsgPilotoInforma.uAccionPiloto = TEnmAccionPiloto.AP_PARADA;
			m_pBicho.RecibeMensaje(19, tMsgPilotoInforma);
			m_Estado = TEstado.ST_FINAL;
			return;
		}
		CEscalaRail cEscalaRail = m_pRecPatrulla.GetEscalaActual();
		switch (cEscalaRail.m_Verbo)
		{
		case CEscalaRail.TVerbo.V_SIGUE_ARISTA:
			Ejecuta_SigueArista(cEscalaRail);
			break;
		case CEscalaRail.TVerbo.V_ESPERA:
			Ejecuta_Espera(cEscalaRail.m_iTiempoEspera);
			break;
		case CEscalaRail.TVerbo.V_ENCARA_TORRETA:
			// Without a linked turret watcher this step starts nothing and m_Estado is left
			// unchanged.
			if (m_pVigTorreta != null)
			{
				Ejecuta_EncaraTorreta(cEscalaRail.m_AngTorretaDest, cEscalaRail.m_VecTorretaDest, cEscalaRail.m_TipoEncTorreta);
			}
			break;
		case CEscalaRail.TVerbo.V_DISPARA:
			Ejecuta_Dispara(cEscalaRail.m_VecTorretaDest);
			break;
		case CEscalaRail.TVerbo.V_LANZA_EVENTO:
			// Launching an event finishes at once, so the next step runs in the same call; several
			// launch steps in a row all run on one tick.
			Globals.g_pMundo.GetIntendencia().LanzarEvento(cEscalaRail.m_uFliEvento);
			EjecutaSiguienteEscala();
			break;
		case CEscalaRail.TVerbo.V_ESPERA_EVENTO:
		{
			CBicho pBicho = m_pBicho.GetHabitaculo().GetpConductor().pBicho;
			m_Estado = TEstado.ST_ESPERANDO_EVENTO;
			m_uEventoEsperado = cEscalaRail.m_uFliEvento;
			break;
		}
		}
	}

	private void Ejecuta_SigueArista(CEscalaRail pEscala)
	{
		// A nonzero result from SigueArista skips this step and goes straight to the next one. On
		// 0, the movement bit and the optional turret bit are set together, so Run_SiguiendoArista
		// waits for both.
		if (SigueArista(pEscala.m_pAristaDest, pEscala.m_fLambda, pEscala.m_TipoVel, m_pRecPatrulla.GetVelRutaAct(pEscala.m_TipoVel)) == 0)
		{
			if (pEscala.m_bEncararTorreta && m_pVigTorreta != null)
			{
				EncaraTorreta(pEscala.m_AngTorretaDest, pEscala.m_VecTorretaDest, pEscala.m_TipoEncTorreta);
				m_StSigArista |= 2u;
			}
			m_Estado = TEstado.ST_SIGUIENDO_ARISTA;
			m_StSigArista |= 1u;
		}
		else
		{
			EjecutaSiguienteEscala();
		}
	}

	private void Ejecuta_Espera(int iTiempo)
	{
		// The vehicle is stopped first, and the wait is then counted in Run calls.
		TMsgPilotoInforma tMsgPilotoInforma = new TMsgPilotoInforma();
		tMsgPilotoInforma.uAccionPiloto = TEnmAccionPiloto.AP_PARADA;
		m_pBicho.RecibeMensaje(19, tMsgPilotoInforma);
		m_iTiempoEspera = iTiempo;
		m_Estado = TEstado.ST_ESPERANDO;
	}

	private void Ejecuta_EncaraTorreta(TAngulo AngDest, TVector3 VectDest, CEscalaRail.TTipoEncTorreta TipoEncTorreta)
	{
		EncaraTorreta(AngDest, VectDest, TipoEncTorreta);
		m_Estado = TEstado.ST_GIRANDO_TORRETA;
	}

	private void Ejecuta_Dispara(TVector3 vPos)
	{
		m_Estado = TEstado.ST_DISPARANDO;
		m_vPosDest = vPos;
		// Firing has two phases: face the target, then issue the fire order in Run_Disparando.
		m_bEncarandoParaDisp = true;
		m_pVigTorreta.EncaraAPos(vPos, _bGiraVista: true);
	}

	private void Run_SiguiendoArista()
	{
		if ((m_StSigArista & 1u) != 0)
		{
			// Success and failure both end the movement part; 4294967294u is ~1u. Example: with
			// m_StSigArista at 3, a finished path gives 2, and a finished turret then gives 0,
			// which advances.
			switch (m_pPathToolRail.GetEstado())
			{
			case CRailPathFollower.TEstado.CUMPLIDO:
			case CRailPathFollower.TEstado.FALLADO:
				m_StSigArista &= 4294967294u;
				break;
			}
		}
		if ((m_StSigArista & 2u) != 0)
		{
			switch (m_pVigTorreta.GetEstado())
			{
			case CVigiladorTorreta.TEstadoEjec.STE_SIN_HACER_NADA:
			case CVigiladorTorreta.TEstadoEjec.STE_CUMPLIDO:
				// 4294967293u is ~2u, so it clears the turret bit.
				m_StSigArista &= 4294967293u;
				break;
			}
		}
		if (m_StSigArista == 0)
		{
			EjecutaSiguienteEscala();
		}
	}

	private void Run_Esperando()
	{
		// Example: a wait of 2 goes 2 to 1, then 1 to 0, and advances on the third Run call.
		if (m_iTiempoEspera <= 0)
		{
			EjecutaSiguienteEscala();
		}
		m_iTiempoEspera--;
	}

	private void Run_GirandoTorreta()
	{
		switch (m_pVigTorreta.GetEstado())
		{
		case CVigiladorTorreta.TEstadoEjec.STE_SIN_HACER_NADA:
		case CVigiladorTorreta.TEstadoEjec.STE_CUMPLIDO:
			EjecutaSiguienteEscala();
			break;
		}
	}

	private void Run_Disparando()
	{
		if (m_bEncarandoParaDisp)
		{
			switch (m_pVigTorreta.GetEstado())
			{
			case CVigiladorTorreta.TEstadoEjec.STE_SIN_HACER_NADA:
			case CVigiladorTorreta.TEstadoEjec.STE_CUMPLIDO:
				m_bEncarandoParaDisp = false;
				// Once the turret faces the target, message 11 carries the stored destination; the
				// step ends when the vehicle reports it is no longer carrying out a fire order.
				m_pBicho.RecibeMensaje(11, m_vPosDest);
				break;
			}
		}
		else if (!((TInfoVehiculo)m_pBicho.GetInfoEspecial()).EjecutandoOrdenDeDisparo())
		{
			EjecutaSiguienteEscala();
		}
	}

	private void Run_EsperandoEvento()
	{
		if (m_bEventoLlegado)
		{
			// The flag and awaited event are cleared before advancing, so a next event-wait step
			// keeps the event id it sets.
			m_bEventoLlegado = false;
			m_uEventoEsperado = 0u;
			EjecutaSiguienteEscala();
		}
	}

	private int SigueArista(TRailArista pRailArista, float fLambda, CTipoVel.TTipo TipoVel, float fVel)
	{
		// For any result other than 1, the vehicle gets message 19 with a movement action matched
		// to the speed type: VEL_TURBO gives AP_MOVIMIENTO_SUPERTURBO, VEL_RAPIDA gives
		// AP_MOVIMIENTO_TURBO, and any other type gives AP_MOVIMIENTO.
		int result = m_pPathToolRail.Mueve(pRailArista, fLambda, fVel, m_uFlagsRailPathTool);
		if (result != 1)
		{
			TMsgPilotoInforma tMsgPilotoInforma = new TMsgPilotoInforma();
			tMsgPilotoInforma.uAccionPiloto = TipoVel switch
			{
				CTipoVel.TTipo.VEL_TURBO => TEnmAccionPiloto.AP_MOVIMIENTO_SUPERTURBO, 
				CTipoVel.TTipo.VEL_RAPIDA => TEnmAccionPiloto.AP_MOVIMIENTO_TURBO, 
				CTipoVel.TTipo.VEL_NORMAL => TEnmAccionPiloto.AP_MOVIMIENTO, 
				_ => TEnmAccionPiloto.AP_MOVIMIENTO, 
			};
			m_pBicho.RecibeMensaje(19, tMsgPilotoInforma);
		}
		return result;
	}

	private void EncaraTorreta(TAngulo AngDest, TVector3 VectDest, CEscalaRail.TTipoEncTorreta TipoEncTorreta)
	{
		// Unlisted facing types leave the turret untouched.
		switch (TipoEncTorreta)
		{
		case CEscalaRail.TTipoEncTorreta.TET_ANG_LOCAL:
			m_pVigTorreta.EncaraAnguloLocal(AngDest, _bGiraVista: true);
			break;
		case CEscalaRail.TTipoEncTorreta.TET_ANG_MUNDO:
			m_pVigTorreta.EncaraAnguloMundo(AngDest, _bGiraVista: true);
			break;
		case CEscalaRail.TTipoEncTorreta.TET_POS_MUNDO:
			m_pVigTorreta.EncaraAPos(VectDest, _bGiraVista: true);
			break;
		}
	}

	private void ArrancaMotor()
	{
		// A ghost vehicle gets no message 20 (which carries the first passenger's bicho), but the
		// patrol still advances.
		if (!m_pBicho.EsFantasma())
		{
			m_pBicho.RecibeMensaje(20, m_pBicho.GetHabitaculo().GetListaPasajeros().GetPrimero().pBicho);
		}
		EjecutaSiguienteEscala();
	}

	/// <summary>
	/// Walks every step of every route and registers each event-wait id with the world's
	/// intendencia, using the driver's bicho. It needs m_pRecPatrulla, so it runs only after Init
	/// has loaded a patrol.
	/// </summary>
	private void BuscaRegistraEventos()
	{
		uint cantRutas = (uint)m_pRecPatrulla.GetCantRutas();
		for (uint uRuta = 0u; uRuta < cantRutas; uRuta++)
		{
			uint cantEscalas = (uint)m_pRecPatrulla.GetRuta(uRuta).GetCantEscalas();
			for (uint uEscala = 0u; uEscala < cantEscalas; uEscala++)
			{
				CEscalaRail escala = m_pRecPatrulla.GetRuta(uRuta).GetEscala((int)uEscala);
				var verbo = escala.m_Verbo;
				if (verbo == CEscalaRail.TVerbo.V_ESPERA_EVENTO)
				{
					CBicho pBicho = m_pBicho.GetHabitaculo().GetpConductor().pBicho;
					Globals.g_pMundo.GetIntendencia().Registra(escala.m_uFliEvento, pBicho);
				}
			}
		}
	}
}
