/*
 * Runs a per-tick state machine that lets the controlled bicho pick up m_pMuerto, carry or drag
 * it, and then walk, pass through transfers, open doors, swim, throw it at a bicho or a point, or
 * bury it. Orders enter through RecibeOrdenUsuario, whose GestionaOrden* handlers start movement
 * through m_pComporUsuario and set m_uEstado. Each tick Run calls the Run_* method for that state,
 * which polls the movement status and moves on when it completes or fails. CogeMuerto, TiraMuerto,
 * SueltaMuerto and EntierraMuerto hook and unhook m_pMuerto in the bearer's remolque.
 * IniciaDesactivacion is the common exit and drops anything still carried.
 */
using UnityEngine;
public class CAULlevarMuerto : CAcUsuario
{
	/// <summary>
	/// States of the machine. Serialise stores the state as a byte, so reordering members changes
	/// what saved games load. QUIETO_CON_MUERTO is the resting state while holding the load; most
	/// Run_* methods return to it, and Run has no case for it, so nothing happens there per tick.
	/// </summary>
	private enum TEstado
	{
		INACTIVA,
		YENDO_A_COGER_MUERTO,
		QUIETO_CON_MUERTO,
		YENDO_CON_MUERTO,
		LEVANTANDOSE_PARA_COGER_MUERTO,
		YENDO_A_TRANSFERIRSE,
		YENDO_A_TIRAR_MUERTO,
		GIRANDO_PARA_TIRAR,
		YENDO_A_TIRAR_MUERTO_A_POS,
		YENDO_A_ENTERRAR_MUERTO,
		GIRANDO_PARA_TIRAR_A_POS,
		AVANZANDO_SEGUN_PAD,
		YENDO_A_ABRIR_PUERTA,
		BUCEANDO_POR_TECLADO
	}

	private const float ANGULO_MARGEN = 5f;

	private CAULlevarMuerto.TEstado m_uEstado;

	/// <summary>
	/// The bicho being approached or carried. GestionaOrdenCogerMuerto sets it and
	/// IniciaDesactivacion clears it. Several paths deactivate when it is null.
	/// </summary>
	private CBicho m_pMuerto;

	/// <summary>
	/// Target of a throw-at-bicho order. It is used for the facing angle, for the drop position
	/// through CalculaDestinoCarga, and by TiraMuerto's window check.
	/// </summary>
	private CBicho m_pBichoDestino;

	/// <summary>
	/// Transfer being walked to. Run_YendoATransferirse and GestionaOrdenDejaDeIr clear it.
	/// </summary>
	private CBicho m_pTransferAlQueVoy;

	/// <summary>
	/// Door to toggle once the bearer reaches it. It is set by GestionaOrdenAbrirPuerta and cleared
	/// by GestionaOrdenDejaDeIr.
	/// </summary>
	private CBicho m_pPuerta;

	/// <summary>
	/// Read from the "ARRASTRAR" key in Init. It selects drag versus carry: the motor mode, and
	/// which message pair is sent to m_pMuerto (201/202 for drag, 197/198 for carry).
	/// </summary>
	private bool m_bArrastrar;

	/// <summary>
	/// Drop point for a throw-to-position order, already moved onto ground by
	/// CSEC.PuntoEnTierraParaTirarMuerto.
	/// </summary>
	private TDescriptorPosicion m_PosTirar = new TDescriptorPosicion();

	/// <summary>
	/// Target for a bury order. Its sector must be EsEnterrable.
	/// </summary>
	private TDescriptorPosicion m_PosEnterrar = new TDescriptorPosicion();

	/// <summary>
	/// World angle the bearer turns to when it is not yet facing the throw target on arrival. It
	/// comes from CalculaAnguloEncarar or from PuntoEnTierraParaTirarMuerto.
	/// </summary>
	private TAngulo m_Angulo;

	/// <summary>
	/// One-tick latch. Every pad order sets it and Run_AvanzandoSegunPad clears it, so a tick with
	/// no new pad order ends the advance.
	/// </summary>
	private bool m_bAvanzandoPorPad;

	/// <summary>
	/// Same latch scheme as m_bAvanzandoPorPad, but for keyboard swimming orders and
	/// Run_BuceandoPorTeclado.
	/// </summary>
	private bool m_bBuceandoPorTeclado;

	/// <summary>
	/// Mode of the last pick-up order. A repeated pick-up with the same target and mode does not
	/// restart the approach.
	/// </summary>
	private TOrdenUsuario.Modo.Val m_ModoAntiguo;

	/// <summary>
	/// When true, TiraMuerto hides m_pMuerto and removes it from the world after the throw. It is
	/// set by throw-to-position orders and by CalculaDestinoCarga, except for windows and ladder
	/// accesses.
	/// </summary>
	private bool m_bEliminar;

	public CAULlevarMuerto()
	{
	}

	public override void End()
	{
		// Cleanup runs only if the base reports a valid state: LiberaVars first, then base.End.
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public override int Init(CMsb pMsb)
	{
		// Fields are reset before base initialisation, so a failed Init still leaves defined
		// defaults. The sound is preloaded only on success, and the result is 1 for failure, 0 for
		// success.
		BorraVars();
		base.Init(pMsb);
		if (IsOk())
		{
			PrimSonidos.PreloadSonido(Base.STR2FLI('C', 'A', 'C', 'U'));
		}
		// This read happens whether or not IsOk succeeded.
		m_bArrastrar = pMsb.FindKeyedBool("ARRASTRAR");
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		return base.Attach(pBicho, pComporUsuario);
	}

	public override void Run()
	{
		// The base runs first. After it, only states with ongoing movement or a per-tick latch are
		// dispatched.
		base.Run();
		switch (m_uEstado)
		{
		case TEstado.YENDO_A_COGER_MUERTO:
			Run_YendoACogerMuerto();
			break;
		case TEstado.YENDO_CON_MUERTO:
			Run_YendoConMuerto();
			break;
		case TEstado.YENDO_A_TIRAR_MUERTO:
			Run_YendoATirarMuerto();
			break;
		case TEstado.YENDO_A_ENTERRAR_MUERTO:
			Run_YendoAEnterrarMuerto();
			break;
		case TEstado.YENDO_A_TIRAR_MUERTO_A_POS:
			Run_YendoATirarMuertoAPos();
			break;
		case TEstado.LEVANTANDOSE_PARA_COGER_MUERTO:
			Run_LevantandoseParaCogerMuerto();
			break;
		case TEstado.YENDO_A_TRANSFERIRSE:
			Run_YendoATransferirse();
			break;
		case TEstado.GIRANDO_PARA_TIRAR:
			Run_GirandoParaTirar();
			break;
		case TEstado.GIRANDO_PARA_TIRAR_A_POS:
			Run_GirandoParaTirarAPos();
			break;
		case TEstado.AVANZANDO_SEGUN_PAD:
			Run_AvanzandoSegunPad();
			break;
		case TEstado.BUCEANDO_POR_TECLADO:
			Run_BuceandoPorTeclado();
			break;
		case TEstado.YENDO_A_ABRIR_PUERTA:
			Run_YendoAAbrirPuerta();
			break;
		}
	}

	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		// Returns true when the verb was handled. Unknown verbs, and orders refused in the current
		// state, return false.
		bool result = true;
		switch (pOrdenUsuario.m_Verbo)
		{
		case TOrdenUsuario.Verbo.Val.V_COGE_CADAVER:
			GestionaOrdenCogerMuerto(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO:
			GestionaOrdenTirarMuerto(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO_A_POS:
			GestionaOrdenTirarMuertoAPos(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_ENTIERRA_MUERTO:
			GestionaOrdenEnterrarMuerto(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO:
		case TOrdenUsuario.Verbo.Val.V_BUCEA_A_PUNTO:
			// Movement orders are refused while nothing is carried yet: inactive, approaching, or
			// standing up to pick up. They are accepted only once the load is held.
			if (m_uEstado == TEstado.INACTIVA || m_uEstado == TEstado.YENDO_A_COGER_MUERTO || m_uEstado == TEstado.LEVANTANDOSE_PARA_COGER_MUERTO)
			{
				result = false;
			}
			else
			{
				GestionaOrdenVeteAPunto(pOrdenUsuario);
			}
			break;
		case TOrdenUsuario.Verbo.Val.V_AVANZA_SEGUN_PAD:
			if (m_uEstado == TEstado.INACTIVA || m_uEstado == TEstado.YENDO_A_COGER_MUERTO || m_uEstado == TEstado.LEVANTANDOSE_PARA_COGER_MUERTO)
			{
				result = false;
			}
			else
			{
				GestionaOrdenAvanzaSegunPad(pOrdenUsuario);
			}
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
		case TOrdenUsuario.Verbo.Val.V_PARA_BUCEAR:
			GestionaOrdenDejaDeIr(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_TRANSFER:
		case TOrdenUsuario.Verbo.Val.V_USA_TRANSFER_SUMERGIDO:
			GestionaOrdenUsarTransfer(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_BUCEA_SEGUN_TECLADO:
			GestionaOrdenBucearSegunTeclado(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR:
			// Door orders are accepted only while m_pMuerto is set. GestionaOrdenAbrirPuerta may
			// still reject the door itself.
			if (m_pMuerto != null)
			{
				GestionaOrdenAbrirPuerta(pOrdenUsuario);
			}
			else
			{
				result = false;
			}
			break;
		default:
			result = false;
			break;
		}
		return result;
	}

	public override bool RecibeMensaje(int iMensaje, object objParam)
	{
		bool result = true;
		TMensaje tMensaje = (TMensaje)iMensaje;
		// An impact is handled once while m_bEstoySiendoHerido stays set. It ends the action,
		// which drops the load, and forwards the impact to the behaviour.
		if (tMensaje == TMensaje.MSG_ERES_IMPACTADO)
		{
			if (m_bEstoySiendoHerido == false)
			{
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				m_pComporUsuario.RecibidoImpacto((TMsgImpacto)objParam);
				m_bEstoySiendoHerido = true;
			}
		}
		else
		{
			result = false;
		}
		// Because `||` short-circuits, the base sees the message only when this class did not
		// handle it.
		return result || base.RecibeMensaje(iMensaje, objParam);
	}

	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		// Activating by order simply processes the order. The handler chosen decides the new
		// state, and it may also leave the action inactive.
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		// Movement is stopped first. The load is dropped only if m_pMuerto is still in this
		// bearer's remolque and its flag bit 33554432 is clear.
		m_pComporUsuario.Para();
		if (m_pMuerto != null && !m_pMuerto.GetFlags().IsSet(33554432u) && m_pMuerto.GetBichoRemolqueEnElQueEsta() == m_pBicho)
		{
			TVector3 Posicion = TVector3.Zero;
			TSector pSectorSuelo = null;
			TDescriptorPosicion pSuelta = new TDescriptorPosicion();
			// Prefers a release point on dry ground. If none is found, the load is placed at the
			// bearer's own position and sector.
			if (SoltadorObjetos.CalcPosicionSoltarObjeto(m_pBicho, m_pMuerto, ref Posicion, ref pSectorSuelo, TiposSuelta.SUELTA_PREFERENTEMENTE_EN_SECO))
			{
				pSuelta.Posicion = Posicion;
				pSuelta.pSector = pSectorSuelo;
			}
			else
			{
				pSuelta.Posicion = m_pBicho.GetPos();
				pSuelta.pSector = m_pBicho.GetSector();
			}
			SueltaMuerto(pSuelta);
			// Returns the bearer's motor to plain walking after the load leaves.
			m_pBicho.GetMotor().SetModoAndar();
		}
		m_pMuerto = null;
		m_pBichoDestino = null;
		m_pTransferAlQueVoy = null;
		// Own initiative is switched off only when standing. A crouched bearer keeps it.
		if (!m_pBicho.EstaAgachado())
		{
			m_pComporUsuario.ActivaIniciativaPropia(false);
		}
		// m_pPuerta, m_bEliminar and m_ModoAntiguo are not reset here, unlike in BorraVars.
		m_uEstado = TEstado.INACTIVA;
		m_Angulo.SetZero();
		m_PosTirar.Posicion = TVector3.Zero;
		m_PosEnterrar.Posicion = TVector3.Zero;
		m_PosTirar.pSector = null;
		m_PosEnterrar.pSector = null;
		m_bAvanzandoPorPad = false;
	}

	public override bool CompruebaEstasActiva()
	{
		return m_uEstado != TEstado.INACTIVA;
	}

	public override bool CompruebaPuedesSerDesactivada()
	{
		return true;
	}

	public override bool CompruebaPermitesTeletransporte()
	{
		return true;
	}

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		// The "can pick up" bit is set whenever nothing is actually in the remolque, including
		// while only approaching m_pMuerto.
		if (m_pMuerto == null || !m_pBicho.GetRemolque().CompruebaEstaSiendoLlevado(m_pMuerto))
		{
			pInfoAliado.FlagsPuedeCoger.Set(1u);
		}
		if (m_pMuerto == null || m_pBicho.GetRemolque().CompruebaEstaSiendoLlevado(m_pMuerto) == false)
		{
			return;
		}
		pInfoAliado.FlagsGenerales.Set(536870912u);
		// The load is reported as pAlemanAlQueTransporto only when its bando is 1 and visibility
		// flags 8 and 9 are both clear.
		if (m_pMuerto.GetTipoBando() == 1u && !m_pMuerto.GetFlagsVisibilidad().IsSet(8) && !m_pMuerto.GetFlagsVisibilidad().IsSet(9))
		{
			pInfoAliado.pAlemanAlQueTransporto = m_pMuerto;
		}
		pInfoAliado.EstadoFacialBase = TEstadoFacial.F_ESFORZANDOSE;
		pInfoAliado.EstadoFacialPuntual = TEstadoFacial.F_ESFORZANDOSE;
	}

	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_LLEVAR_MUERTO;
	}

	public override int Serialise(ISavRW _pRW)
	{
		// On load, fields are reset before the base and the fields below are read. The sav* calls
		// must stay in the same order for reading and writing, and the enums travel as bytes.
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);
		if (IsOk())
		{
			m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
			m_pMuerto = _pRW.savPtr(m_pMuerto);
			m_pBichoDestino = _pRW.savPtr(m_pBichoDestino);
			m_pPuerta = _pRW.savPtr(m_pPuerta);
			m_pTransferAlQueVoy = _pRW.savPtr(m_pTransferAlQueVoy);
			m_bArrastrar = _pRW.savType(m_bArrastrar);
			m_Angulo = _pRW.savType(m_Angulo);
			m_bAvanzandoPorPad = _pRW.savType(m_bAvanzandoPorPad);
			m_bBuceandoPorTeclado = _pRW.savType(m_bBuceandoPorTeclado);
			m_ModoAntiguo = (TOrdenUsuario.Modo.Val)_pRW.savType((byte)m_ModoAntiguo);
			m_PosTirar.Serialise(_pRW);
			m_PosEnterrar.Serialise(_pRW);
			m_bEliminar = _pRW.savType(m_bEliminar);
		}
		return 0;
	}

	private void GestionaOrdenCogerMuerto(TOrdenUsuario pOrdenUsuario)
	{
		bool reiniciarAproximacion = false;
		// The approach restarts only while not yet carrying, and only if the target or the
		// run/walk mode changed. An identical repeat leaves the current approach running. While
		// carrying, the order only updates m_ModoAntiguo.
		if ((m_uEstado == TEstado.YENDO_A_COGER_MUERTO || m_uEstado == TEstado.INACTIVA || m_uEstado == TEstado.LEVANTANDOSE_PARA_COGER_MUERTO) && (m_pMuerto != pOrdenUsuario.u.pBicho || m_ModoAntiguo != pOrdenUsuario.m_Modo))
		{
			reiniciarAproximacion = true;
		}
		m_ModoAntiguo = pOrdenUsuario.m_Modo;
		if (reiniciarAproximacion)
		{
			m_pMuerto = pOrdenUsuario.u.pBicho;
			if (m_pMuerto != null)
			{
				m_pComporUsuario.ActivaIniciativaPropia(true);
				bool bCorriendo = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
				CGestorEstadosLogicos.TEstadoLogico estadoLogicoMasAdecuadoParaMoverse = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
				// A result of 0 means the approach started. Any other value, or a null target,
				// ends the action.
				if (m_pComporUsuario.VeteABicho(m_pMuerto, bCorriendo, estadoLogicoMasAdecuadoParaMoverse, TTipoUso.USO_APROXIMAR) == 0)
				{
					m_uEstado = TEstado.YENDO_A_COGER_MUERTO;
				}
				else
				{
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}
			}
			else
			{
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
	}

	private void GestionaOrdenTirarMuerto(TOrdenUsuario pOrdenUsuario)
	{
		// There is no state check, so this also replaces an earlier throw target.
		m_pBichoDestino = pOrdenUsuario.u.pBicho;
		if (m_pBichoDestino != null)
		{
			m_pComporUsuario.ActivaIniciativaPropia(true);
			bool bCorriendo = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
			CGestorEstadosLogicos.TEstadoLogico estadoLogicoMasAdecuadoParaMoverse = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			if (m_pComporUsuario.VeteABicho(m_pBichoDestino, bCorriendo, estadoLogicoMasAdecuadoParaMoverse, TTipoUso.USO_APROXIMAR) == 0)
			{
				m_uEstado = TEstado.YENDO_A_TIRAR_MUERTO;
				// The facing angle is worked out now, at the start. On arrival it is used only if
				// the bearer is not already within 5 degrees.
				CalculaAnguloEncarar(m_pBichoDestino);
			}
			else
			{
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void GestionaOrdenTirarMuertoAPos(TOrdenUsuario pOrdenUsuario)
	{
		// An order without a sector is ignored completely and the state is left unchanged.
		if (pOrdenUsuario.u.Pos.pSector != null)
		{
			m_bEliminar = true;
			m_pComporUsuario.ActivaIniciativaPropia(true);
			bool bCorriendo = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
			CGestorEstadosLogicos.TEstadoLogico estadoLogicoMasAdecuadoParaMoverse = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			// The ordered position is stored first, then overwritten by the ground point and angle
			// found by CSEC. If no ground point is found, the action ends and the load is dropped.
			m_PosTirar.CopyFrom(pOrdenUsuario.u.Pos);
			TAngulo pAngulo = default(TAngulo);
			TDescriptorPosicion tDescriptorPosicion = new TDescriptorPosicion();
			tDescriptorPosicion.Posicion = TVector3.Zero;
			tDescriptorPosicion.pSector = null;
			if (CSEC.PuntoEnTierraParaTirarMuerto(m_pBicho, pOrdenUsuario.u.Pos.Posicion, pOrdenUsuario.u.Pos.pSector, ref tDescriptorPosicion.pSector, ref tDescriptorPosicion.Posicion, ref pAngulo))
			{
				m_PosTirar.CopyFrom(tDescriptorPosicion);
				m_Angulo.CopyFrom(pAngulo);
				if (m_pComporUsuario.VeteAPunto(m_PosTirar, bCorriendo, estadoLogicoMasAdecuadoParaMoverse) == 0)
				{
					m_uEstado = TEstado.YENDO_A_TIRAR_MUERTO_A_POS;
				}
				else
				{
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}
			}
			else
			{
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
	}

	private void GestionaOrdenVeteAPunto(TOrdenUsuario pOrdenUsuario)
	{
		m_pComporUsuario.ActivaIniciativaPropia(true);
		// The bearer always walks here, whatever the order's mode, because the run flag is never
		// set. The same handler serves V_BUCEA_A_PUNTO.
		bool pCorriendo = false;
		bool caminando = false;
		TSector pNuevoSectorPunto = null;
		TVector3 pPunto = pOrdenUsuario.u.Pos.Posicion;
		if (pOrdenUsuario.u.Pos.pSector != null)
		{
			CGestorEstadosLogicos.TEstadoLogico estadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			// If the ordered sector is not valid for ally movement, the nearest valid point is
			// used instead.
			if (!CSEC.SectorEsValido(pOrdenUsuario.u.Pos.pSector, m_pBicho, TTipoMovilidad.TMOV_ALIADO))
			{
				if (CSEC.PuntoValidoMasCercano(pOrdenUsuario.u.Pos.Posicion, pOrdenUsuario.u.Pos.pSector, m_pBicho, ref pNuevoSectorPunto, ref pPunto) && m_pComporUsuario.VeteAPunto(pPunto, pNuevoSectorPunto, pCorriendo, estadoLogico) == 0)
				{
					caminando = true;
				}
			}
			else if (m_pComporUsuario.VeteAPunto(pOrdenUsuario.u.Pos.Posicion, pOrdenUsuario.u.Pos.pSector, pCorriendo, estadoLogico) == 0)
			{
				caminando = true;
			}
		}
		// With no sector, no valid point, or a failed path, the bearer stops and keeps holding the
		// load instead of ending the action.
		if (caminando)
		{
			m_uEstado = TEstado.YENDO_CON_MUERTO;
		}
		else
		{
			m_pComporUsuario.Para();
			m_uEstado = TEstado.QUIETO_CON_MUERTO;
		}
	}

	private void GestionaOrdenDejaDeIr(TOrdenUsuario pOrdenUsuario)
	{
		// Orders in motion or turning are cancelled to a standstill, and every pending target is
		// cleared. From any other state, including standing still with the load, the action ends
		// and the load is dropped.
		switch (m_uEstado)
		{
		case TEstado.YENDO_CON_MUERTO:
		case TEstado.YENDO_A_TRANSFERIRSE:
		case TEstado.YENDO_A_TIRAR_MUERTO:
		case TEstado.GIRANDO_PARA_TIRAR:
		case TEstado.YENDO_A_TIRAR_MUERTO_A_POS:
		case TEstado.YENDO_A_ENTERRAR_MUERTO:
		case TEstado.GIRANDO_PARA_TIRAR_A_POS:
		case TEstado.YENDO_A_ABRIR_PUERTA:
			m_pComporUsuario.Para();
			m_uEstado = TEstado.QUIETO_CON_MUERTO;
			m_pTransferAlQueVoy = null;
			m_pPuerta = null;
			m_PosTirar.DP_NULL();
			m_PosEnterrar.DP_NULL();
			m_pBichoDestino = null;
			break;
		default:
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			break;
		}
	}

	private void GestionaOrdenUsarTransfer(TOrdenUsuario pOrdenUsuario)
	{
		m_pTransferAlQueVoy = pOrdenUsuario.u.pBicho;
		if (m_pTransferAlQueVoy != null)
		{
			// Uses the bearer's current logical state rather than the most suitable one for
			// moving. On failure, or with a null transfer, it just holds.
			if (m_pComporUsuario.PasaPorTransfer(m_pTransferAlQueVoy, false, m_pBicho.GetGEL().GetEstadoLogico()) == 0)
			{
				m_uEstado = TEstado.YENDO_A_TRANSFERIRSE;
			}
			else
			{
				m_pComporUsuario.Para();
				m_uEstado = TEstado.QUIETO_CON_MUERTO;
			}
		}
		else
		{
			m_pComporUsuario.Para();
			m_uEstado = TEstado.QUIETO_CON_MUERTO;
		}
	}

	private void GestionaOrdenEnterrarMuerto(TOrdenUsuario pOrdenUsuario)
	{
		m_PosEnterrar.CopyFrom(pOrdenUsuario.u.Pos);
		// Only a non-null sector that reports EsEnterrable starts the walk. Anything else leaves
		// the bearer holding the load.
		if (m_PosEnterrar.pSector != null && m_PosEnterrar.pSector.EsEnterrable())
		{
			bool bCorriendo = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
			CGestorEstadosLogicos.TEstadoLogico estadoLogicoMasAdecuadoParaMoverse = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			if (m_pComporUsuario.VeteAPunto(m_PosEnterrar, bCorriendo, estadoLogicoMasAdecuadoParaMoverse) == 0)
			{
				m_uEstado = TEstado.YENDO_A_ENTERRAR_MUERTO;
			}
			else
			{
				m_pComporUsuario.Para();
				m_uEstado = TEstado.QUIETO_CON_MUERTO;
			}
		}
		else
		{
			m_pComporUsuario.Para();
			m_uEstado = TEstado.QUIETO_CON_MUERTO;
		}
	}

	private void GestionaOrdenAvanzaSegunPad(TOrdenUsuario pOrdenUsuario)
	{
		// The motor is stopped only when entering pad mode. Repeated pad orders then keep steering
		// without a stop each tick.
		if (m_uEstado != TEstado.AVANZANDO_SEGUN_PAD)
		{
			m_pComporUsuario.Para();
		}
		m_pComporUsuario.ActivaIniciativaPropia(true);
		bool corriendo = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
		float fVelocidad = Misc.CompruebaVelocidadBuscadorSegunBicho(m_pBicho, corriendo);
		// Each order sends the pad angle and a speed taken from the bearer and the run flag.
		m_pBicho.GetMotor().AvanzaControlPad(pOrdenUsuario.u.Angulo, fVelocidad, corriendo);
		m_bAvanzandoPorPad = true;
		m_uEstado = TEstado.AVANZANDO_SEGUN_PAD;
	}

	private void GestionaOrdenAbrirPuerta(TOrdenUsuario pOrdenUsuario)
	{
		m_pPuerta = pOrdenUsuario.u.pBicho;
		// A null door returns without changing state.
		if (!(m_pPuerta != null))
		{
			return;
		}
		TInfoPuertaSector infoPuertaSector = (TInfoPuertaSector)m_pPuerta.GetInfoEspecial();
		if (puedoAbrirCerrar())
		{
			bool bCorriendo = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
			CGestorEstadosLogicos.TEstadoLogico estadoLogicoMasAdecuadoParaMoverse = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			// The two approach points come from the door's CalcP0 and CalcP1. EligeCaminoMasCorto
			// walks to whichever one has the shorter path.
			TDescriptorPosicion[] aPosPuerta = new TDescriptorPosicion[2]
			{
				new TDescriptorPosicion(infoPuertaSector.CalcP0(m_pBicho)),
				new TDescriptorPosicion(infoPuertaSector.CalcP1(m_pBicho))
			};
			int nPuntos = 2;
			uint pIndicePuntoEscogido = 0u;
			if (m_pComporUsuario.EligeCaminoMasCorto(aPosPuerta, nPuntos, bCorriendo, ref pIndicePuntoEscogido, estadoLogicoMasAdecuadoParaMoverse) == 0)
			{
				m_pComporUsuario.ActivaIniciativaPropia(true);
				m_uEstado = TEstado.YENDO_A_ABRIR_PUERTA;
			}
			else
			{
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void GestionaOrdenBucearSegunTeclado(TOrdenUsuario pOrdenUsuario)
	{
		// Key bits: up 1, down 2, left 4, right 8, emerge 16, submerge 32, turbo 64.
		uint Teclas_Val = 0u;
		if (pOrdenUsuario.u.InfoControlTeclado.bArriba)
		{
			Teclas_Val |= 1u;
		}
		if (pOrdenUsuario.u.InfoControlTeclado.bAbajo)
		{
			Teclas_Val |= 2u;
		}
		if (pOrdenUsuario.u.InfoControlTeclado.bIzquierda)
		{
			Teclas_Val |= 4u;
		}
		if (pOrdenUsuario.u.InfoControlTeclado.bDerecha)
		{
			Teclas_Val |= 8u;
		}
		if (pOrdenUsuario.u.InfoControlTeclado.bEmerge)
		{
			Teclas_Val |= 16u;
		}
		if (pOrdenUsuario.u.InfoControlTeclado.bSumerge)
		{
			Teclas_Val |= 32u;
		}
		if (pOrdenUsuario.u.InfoControlTeclado.bTurbo)
		{
			Teclas_Val |= 64u;
		}
		// Only no keys, or turbo alone, are ignored. For example, up plus turbo gives 1|64 = 65,
		// which is passed to the motor, while 64 alone leaves the state unchanged.
		switch (Teclas_Val)
		{
		case 0u:
		case 64u:
			break;
		default:
			m_pComporUsuario.ActivaIniciativaPropia(true);
			m_pBicho.GetMotor().RecibeEstadoTeclas(Teclas_Val);
			m_uEstado = TEstado.BUCEANDO_POR_TECLADO;
			m_bBuceandoPorTeclado = true;
			break;
		}
	}

	private void GestionaOrdenParaDeBucear(TOrdenUsuario pOrdenUsuario)
	{
		// Only a walk or a throw approach is cancelled to a standstill. Any other state ends the
		// action.
		if (m_uEstado == TEstado.YENDO_CON_MUERTO || m_uEstado == TEstado.YENDO_A_TIRAR_MUERTO)
		{
			m_pComporUsuario.Para();
			m_uEstado = TEstado.QUIETO_CON_MUERTO;
			m_pBichoDestino = null;
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void Run_YendoACogerMuerto()
	{
		CGestorMovimiento.TEstadoEjec estadoMovimiento = m_pComporUsuario.GetEstadoMovimiento();
		// The target is rechecked every tick: it must exist, have flag bit 33554432 clear, and be
		// in no remolque. Otherwise the action ends.
		if (m_pMuerto != null && !m_pMuerto.GetFlags().IsSet(33554432u) && m_pMuerto.GetBichoRemolqueEnElQueEsta() == null)
		{
			switch (estadoMovimiento)
			{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				// On arrival a standing or swimming bearer picks up at once. A crouched one on
				// land first switches to EL_NORMAL and waits in LEVANTANDOSE_PARA_COGER_MUERTO.
				if (!m_pBicho.EstaAgachado() || m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
				{
					CogeMuerto();
				}
				else
				{
					m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
					m_uEstado = TEstado.LEVANTANDOSE_PARA_COGER_MUERTO;
				}
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
			}
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void Run_YendoConMuerto()
	{
		CGestorMovimiento.TEstadoEjec estadoMovimiento = m_pComporUsuario.GetEstadoMovimiento();
		if (m_pMuerto != null)
		{
			// Any status other than executing, whether done or failed, ends the walk.
			if (estadoMovimiento != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
			{
				m_pComporUsuario.Para();
				// Arriving on an auto-transfer sector triggers the transfer while still holding
				// the load.
				if (m_pBicho.GetSector().EsAutoTransferPeatones())
				{
					AutotransferBicho();
				}
				m_uEstado = TEstado.QUIETO_CON_MUERTO;
			}
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void Run_LevantandoseParaCogerMuerto()
	{
		// Waits while the stand-up is still executing, then rechecks that the target is still free
		// before picking up.
		if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			if (m_pMuerto != null && !m_pMuerto.GetFlags().IsSet(33554432u) && m_pMuerto.GetBichoRemolqueEnElQueEsta() == null)
			{
				CogeMuerto();
			}
			else
			{
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
	}

	private void Run_YendoATransferirse()
	{
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			if (m_pTransferAlQueVoy != null)
			{
				// The camera is adjusted only when the transfer completes. Both outcomes clear the
				// target and return to holding.
				Misc.GestionaCamaraAlTransferir(m_pBicho, m_pTransferAlQueVoy);
			}
			m_pTransferAlQueVoy = null;
			m_uEstado = TEstado.QUIETO_CON_MUERTO;
			break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			m_pComporUsuario.Para();
			m_pTransferAlQueVoy = null;
			m_uEstado = TEstado.QUIETO_CON_MUERTO;
			break;
		}
	}

	private void Run_YendoATirarMuerto()
	{
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			m_pComporUsuario.Para();
			// If the bearer is already within 5 degrees of facing the target, it throws and ends
			// at once. Otherwise it turns to m_Angulo and throws when the turn finishes.
			if (Misc.CompruebaEstaEncaradoABicho(m_pBicho, m_pBichoDestino, 5f))
			{
				TiraMuerto(CalculaDestinoCarga(m_pBichoDestino));
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
			else
			{
				m_pComporUsuario.GiraSobreMundo(m_Angulo);
				m_uEstado = TEstado.GIRANDO_PARA_TIRAR;
			}
			break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			m_pComporUsuario.Para();
			m_uEstado = TEstado.QUIETO_CON_MUERTO;
			break;
		}
	}

	private void Run_YendoATirarMuertoAPos()
	{
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			m_pComporUsuario.Para();
			// Same rule as the bicho throw, with the 5-degree margin built as an angle and the
			// stored ground point as the target.
			if (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_PosTirar, TAngulo.MakeAnguloGrados(5f)))
			{
				TiraMuerto(m_PosTirar);
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
			else
			{
				m_pComporUsuario.GiraSobreMundo(m_Angulo);
				m_uEstado = TEstado.GIRANDO_PARA_TIRAR_A_POS;
			}
			break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			m_pComporUsuario.Para();
			m_uEstado = TEstado.QUIETO_CON_MUERTO;
			break;
		}
	}

	private void Run_YendoAEnterrarMuerto()
	{
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
		// Burying needs no facing step. It happens as soon as the walk completes.
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			m_pComporUsuario.Para();
			EntierraMuerto(m_PosEnterrar);
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			m_pComporUsuario.Para();
			m_uEstado = TEstado.QUIETO_CON_MUERTO;
			break;
		}
	}

	private void Run_GirandoParaTirar()
	{
		// Throws once the turn stops, whether it finished or failed. Facing is not checked again.
		if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			TiraMuerto(CalculaDestinoCarga(m_pBichoDestino));
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void Run_GirandoParaTirarAPos()
	{
		if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			TiraMuerto(m_PosTirar);
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void Run_AvanzandoSegunPad()
	{
		// A pad order arrived since the last tick, so advancing continues. If none arrived, the
		// latch is already clear and the advance ends.
		if (m_bAvanzandoPorPad)
		{
			m_bAvanzandoPorPad = false;
			return;
		}
		if (m_pBicho.GetSector().EsAutoTransferPeatones())
		{
			AutotransferBicho();
		}
		m_uEstado = TEstado.QUIETO_CON_MUERTO;
	}

	private void Run_YendoAAbrirPuerta()
	{
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
		{
			// A blocked door, or one without door info, is left alone. Otherwise one message is
			// sent if it is open and another if it is closed. Both outcomes return to holding.
			TInfoPuertaSector tInfoPuertaSector = (TInfoPuertaSector)m_pPuerta.GetInfoEspecial();
			if (tInfoPuertaSector != null && !tInfoPuertaSector.EstaBloqueada())
			{
				if (tInfoPuertaSector.EstaAbierta())
				{
					m_pPuerta.RecibeMensaje(143, null);
				}
				else
				{
					m_pPuerta.RecibeMensaje(142, null);
				}
			}
			m_uEstado = TEstado.QUIETO_CON_MUERTO;
			break;
		}
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			m_pComporUsuario.Para();
			m_uEstado = TEstado.QUIETO_CON_MUERTO;
			break;
		}
	}

	private void Run_BuceandoPorTeclado()
	{
		// While key orders keep arriving, the latch is just cleared. On a tick without one, only
		// the auto-transfer check runs, and the state stays BUCEANDO_POR_TECLADO.
		if (m_bBuceandoPorTeclado)
		{
			m_bBuceandoPorTeclado = false;
		}
		else if (m_pBicho.GetSector().EsAutoTransferPeatones())
		{
			AutotransferBicho();
		}
	}

	private void CogeMuerto()
	{
		if (m_pMuerto != null)
		{
			// A return of 0 means m_pMuerto was inserted into the remolque. Any other value ends
			// the action.
			if (m_pBicho.GetRemolque().InsertaBicho_Ret(m_pMuerto) == 0)
			{
				// On land the message and carry mode depend on m_bArrastrar. When swimming, the
				// diving carry mode is used and no message is sent.
				if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_BUCEANDO)
				{
					if (!m_bArrastrar)
					{
						m_pMuerto.RecibeMensaje(197, m_pBicho);
						m_pBicho.GetMotor().SetModoLlevandoAlgo(VariacionLlevandoAlgo.LLEVANDO_ALGO_CON_CADAVER);
					}
					else
					{
						m_pMuerto.RecibeMensaje(201, m_pBicho);
						m_pBicho.GetMotor().SetModoLlevandoAlgo(VariacionLlevandoAlgo.LLEVANDO_ALGO_ARRASTRANDO_CADAVER);
					}
					// Both branches hook the animator twice: first to the bearer, then for
					// movement.
					m_pMuerto.GetAnimador().Engancha(m_pBicho);
					m_pMuerto.GetAnimador().EnganchaAvance(m_pMuerto, m_pBicho);
					m_uEstado = TEstado.QUIETO_CON_MUERTO;
				}
				else
				{
					m_pBicho.GetMotor().SetModoLlevandoAlgo(VariacionLlevandoAlgo.LLEVANDO_CADAVER_BUCEANDO);
					m_pMuerto.GetAnimador().Engancha(m_pBicho);
					m_pMuerto.GetAnimador().EnganchaAvance(m_pMuerto, m_pBicho);
					m_uEstado = TEstado.QUIETO_CON_MUERTO;
				}
			}
			else
			{
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void SueltaMuerto(TDescriptorPosicion PosSoltar)
	{
		// PosSoltar.pSector must be non-null, since its scene index is read before the load is
		// placed.
		PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('C', 'A', 'C', 'U'), PosSoltar.Posicion, PosSoltar.pSector.GetIndiceEscenario(), null, 0.75f);
		m_pBicho.GetRemolque().SacaBichoEnPos(m_pMuerto, PosSoltar.Posicion, PosSoltar.pSector, m_pBicho.m_nEscenario);
		m_pMuerto.CambiaZonaSeleccionCharco(30);
		if (PosSoltar.pSector.EsTerrenoAcuatico())
		{
			uint iValidezCanales = 2u;
			PrimSonidos.Play_SonidoFisicoPos(Base.STR2FLI('Z', 'A', 'M', 'B'), PosSoltar.Posicion, PosSoltar.pSector.GetIndiceEscenario(), iValidezCanales);
			CEfectoVPSimple cEfectoVPSimple = new CEfectoVPSimple();
			// A particle splash is created only if the visual effect starts. The particle system
			// is activated unless its Init returns 1.
			if (cEfectoVPSimple.Init(m_pMuerto, PosSoltar.Posicion, PosSoltar.pSector, Globals.g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary(), 30f, Globals.g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary().GetBitmapIndex("JumpSplash01"), 20u, 5u, 1f) == 0)
			{
				CPSystemChapoteo cPSystemChapoteo = new CPSystemChapoteo();
				if (cPSystemChapoteo.Init(GameToUnity.ParticleSystem.SplashMedium, GameToUnity.UpdateToBodgedPos(PosSoltar.Posicion), TVector3.Zero, ChapoteoType.CHAPOTEO_SUAVE, m_pBicho.m_nEscenario) != 1)
				{
					cPSystemChapoteo.ActivarSistema(aForcePlayFlag: false);
				}
				cEfectoVPSimple.Start();
				Globals.g_pMundo.MeteEfectoEnMundo(cEfectoVPSimple);
			}
			else if (cEfectoVPSimple != null)
			{
				cEfectoVPSimple = null;
			}
		}
		// Both branches unhook the animator the same way. Only the message differs, and it mirrors
		// the one sent on pickup: 198 after carrying, 202 after dragging.
		if (!m_bArrastrar)
		{
			m_pMuerto.GetAnimador().DesenganchaAvance();
			m_pMuerto.GetAnimador().Desengancha();
			m_pMuerto.RecibeMensaje(198, null);
		}
		else
		{
			m_pMuerto.GetAnimador().DesenganchaAvance();
			m_pMuerto.GetAnimador().Desengancha();
			m_pMuerto.RecibeMensaje(202, null);
		}
	}

	private void TiraMuerto(TDescriptorPosicion PosSoltar)
	{
		if (m_pMuerto == null)
		{
			return;
		}
		bool ventanaFallida = false;
		PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('C', 'A', 'C', 'U'), PosSoltar.Posicion, PosSoltar.pSector.GetIndiceEscenario(), null, 0.75f);
		// A window that allows it hands the throw to m_pMuerto's own motor. If that motor reports
		// ST_FALLADO, nothing is placed and the action ends.
		if (m_pBichoDestino != null && m_pBichoDestino.GetTipoBicho() == TipoBicho.TPB_VENTANA && ((TInfoVentana)m_pBichoDestino.GetInfoEspecial()).PuedoTirarMuerto())
		{
			m_pMuerto.GetMotor().SueltameComoCadaverPorVentana(m_pBichoDestino);
			if (m_pMuerto.GetMotor().GetEstado() != CMotor.TEstado.ST_FALLADO)
			{
				m_pBicho.GetRemolque().SacaBicho(m_pMuerto);
			}
			else
			{
				ventanaFallida = true;
			}
		}
		else
		{
			// Every other target places the load directly at PosSoltar, using the sector's own
			// scene index.
			m_pBicho.GetRemolque().SacaBichoEnPos(m_pMuerto, PosSoltar.Posicion, PosSoltar.pSector, PosSoltar.pSector.GetIndiceEscenario());
		}
		if (!ventanaFallida)
		{
			if (PosSoltar.pSector.EsTerrenoAcuatico())
			{
				uint iCanales = 2u;
				PrimSonidos.Play_SonidoFisicoPos(Base.STR2FLI('Z', 'A', 'M', 'B'), PosSoltar.Posicion, PosSoltar.pSector.GetIndiceEscenario(), iCanales);
				CEfectoVPSimple cEfectoVPSimple = new CEfectoVPSimple();
				if (cEfectoVPSimple.Init(m_pMuerto, PosSoltar.Posicion, PosSoltar.pSector, Globals.g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary(), 30f, Globals.g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary().GetBitmapIndex("JumpSplash01"), 20u, 5u, 1f) == 0)
				{
					CPSystemChapoteo cPSystemChapoteo = new CPSystemChapoteo();
					if (cPSystemChapoteo.Init(GameToUnity.ParticleSystem.SplashMedium, GameToUnity.UpdateToBodgedPos(PosSoltar.Posicion), TVector3.Zero, ChapoteoType.CHAPOTEO_SUAVE, PosSoltar.pSector.GetIndiceEscenario()) != 1)
					{
						cPSystemChapoteo.ActivarSistema(aForcePlayFlag: false);
					}
					cEfectoVPSimple.Start();
					Globals.g_pMundo.MeteEfectoEnMundo(cEfectoVPSimple);
				}
				else if (cEfectoVPSimple != null)
				{
					cEfectoVPSimple = null;
				}
			}
			m_pMuerto.GetAnimador().DesenganchaAvance();
			m_pMuerto.GetAnimador().Desengancha();
			if (!m_bArrastrar)
			{
				m_pMuerto.RecibeMensaje(198, null);
			}
			else
			{
				m_pMuerto.RecibeMensaje(202, null);
			}
			m_pBicho.GetMotor().SetModoAndar();
			// Throws to a point, and to ordinary bicho targets, also hide the load and remove it
			// from the world lists.
			if (m_bEliminar)
			{
				m_pMuerto.SetPintable(bPintable: false);
				Globals.g_pMundo.SacaBichoDeListas(m_pMuerto, 13u, bComunicaErrorSoloEnProcesoDeCarga: true);
				m_pMuerto.RecibeMensaje(270, null);
			}
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void EntierraMuerto(TDescriptorPosicion PosEnterrar)
	{
		// Burying is a drop that always ends with the load hidden and removed from the world
		// lists. It also sends message 270, as a removing throw does.
		PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('C', 'A', 'C', 'U'), PosEnterrar.Posicion, PosEnterrar.pSector.GetIndiceEscenario(), null, 0.75f);
		m_pBicho.GetRemolque().SacaBichoEnPos(m_pMuerto, PosEnterrar.Posicion, PosEnterrar.pSector, m_pBicho.m_nEscenario);
		m_pMuerto.GetAnimador().DesenganchaAvance();
		m_pMuerto.GetAnimador().Desengancha();
		if (!m_bArrastrar)
		{
			m_pMuerto.RecibeMensaje(198, null);
		}
		else
		{
			m_pMuerto.RecibeMensaje(202, null);
		}
		m_pMuerto.RecibeMensaje(270, null);
		m_pBicho.GetMotor().SetModoAndar();
		m_pMuerto.SetPintable(bPintable: false);
		Globals.g_pMundo.SacaBichoDeListas(m_pMuerto, 13u, bComunicaErrorSoloEnProcesoDeCarga: true);
	}

	private void AutotransferBicho()
	{
		// Records the current sector as the last auto-transfer passed, triggers the motor's
		// transfer, and recentres the camera if this bearer is the active one.
		m_pBicho.SetUltimoSectorAutoTransferPasado(m_pBicho.GetSector());
		m_pBicho.GetMotor().Autotransfer();
		Misc.CentraCamaraEnBichoSiEsElActivo(m_pBicho);
	}

	private bool puedoAbrirCerrar()
	{
		// A door can be used only when it has door info and is not blocked.
		bool result = false;
		if (m_pPuerta != null)
		{
			TInfoPuertaSector tInfoPuertaSector = (TInfoPuertaSector)m_pPuerta.GetInfoEspecial();
			if (tInfoPuertaSector != null)
			{
				result = !tInfoPuertaSector.EstaBloqueada();
			}
		}
		return result;
	}

	private TDescriptorPosicion CalculaDestinoCarga(CBicho pBichoDest)
	{
		// Starts from the target's own position and assumes removal after the throw. A window
		// keeps that position but disables removal. A ladder access redirects to the bottom point
		// and sector of its ladder, also without removal.
		TDescriptorPosicion desc_INSTANCE = pBichoDest.GetDescPos_INSTANCE();
		m_bEliminar = true;
		switch (pBichoDest.GetTipoBicho())
		{
		case TipoBicho.TPB_VENTANA:
			m_bEliminar = false;
			break;
		case TipoBicho.TPB_ACCESOESCALA:
		{
			CBicho dependencia = ((TInfoAccesoEscala)pBichoDest.GetInfoEspecial()).GetEscala();
			TInfoEscala tInfoEscala = (TInfoEscala)dependencia.GetInfoEspecial();
			desc_INSTANCE.Posicion = tInfoEscala.GetPuntoBajo();
			desc_INSTANCE.pSector = tInfoEscala.GetSectorBajo();
			m_bEliminar = false;
			break;
		}
		}
		return desc_INSTANCE;
	}

	private void CalculaAnguloEncarar(CBicho pBichoDest)
	{
		TVector3 pVector = default(TVector3);
		switch (pBichoDest.GetTipoBicho())
		{
		case TipoBicho.TPB_VENTANA:
			// Window: the window's own angle plus 180 degrees. Any other target: the angle of the
			// vector from bearer to target in x,y. For example, a target 3 units along +x gives
			// the +x direction.
			m_Angulo.SetSuma(pBichoDest.GetAngulo(), TAngulo.MakeAnguloGrados(180f));
			break;
		case TipoBicho.TPB_ACCESOESCALA:
		default:
			GlobalMembers.SubVector(ref pVector, pBichoDest.GetPos(), m_pBicho.GetPos());
			m_Angulo.SetFromVector(pVector.x, pVector.y);
			break;
		}
	}

	private void BorraVars()
	{
		m_uEstado = TEstado.INACTIVA;
		m_pBichoDestino = null;
		m_pMuerto = null;
		m_bEliminar = false;
		m_pPuerta = null;
		m_pTransferAlQueVoy = null;
		m_bArrastrar = false;
		m_Angulo.SetZero();
		m_PosTirar.Posicion = TVector3.Zero;
		m_PosEnterrar.Posicion = TVector3.Zero;
		m_PosTirar.pSector = null;
		m_PosEnterrar.pSector = null;
		m_bAvanzandoPorPad = false;
		m_bBuceandoPorTeclado = false;
		// CORRE is the default previous mode. So a first pick-up order in run mode counts as a
		// mode change only if its target differs from the null m_pMuerto.
		m_ModoAntiguo = TOrdenUsuario.Modo.Val.CORRE;
	}

	private void LiberaVars()
	{
	}
}
