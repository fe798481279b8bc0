/// <summary>
/// Lets a character walk to an object, take it into its own tow container and then stand, walk,
/// follow pad input or pass through a transfer while carrying it. User orders come in through
/// RecibeOrdenUsuario, which starts a movement request and sets m_uEstado. Each Run tick then
/// checks the movement result for the current state and moves to the next state.
/// IniciaDesactivacion is the common way out: it stops movement, puts the object back into the
/// world if this character still tows it, and resets the state to INACTIVA. Only the state, the
/// object and the transfer target are kept, and Serialise saves all three.
/// </summary>
public class CAUTransportaObjeto : CAcUsuario
{
	/// <summary>
	/// INACTIVA is the only state for which CompruebaEstasActiva reports false. QUIETO_CON_OBJETO
	/// and AVANZANDO_SEGUN_PAD have no Run handler, so they change only through a new order, a
	/// message, a teleport or deactivation.
	/// </summary>
	private enum TEstado
	{
		INACTIVA,
		YENDO_A_COGER_OBJETO,
		QUIETO_CON_OBJETO,
		YENDO_CON_OBJETO,
		LEVANTANDOSE_PARA_COGER_OBJETO,
		YENDO_A_TRANSFERIRSE,
		AVANZANDO_SEGUN_PAD
	}

	private TEstado m_uEstado;

	/// <summary>
	/// Object named by the last carry order. It is set before pickup, kept while carrying, and
	/// cleared by IniciaDesactivacion and BorraVars.
	/// </summary>
	private CBicho m_pObjeto;

	/// <summary>
	/// Transfer being approached. It is meaningful only in YENDO_A_TRANSFERIRSE and is cleared when
	/// that trip ends, stops or is interrupted.
	/// </summary>
	private CBicho m_pTransferAlQueVoy;

	public CAUTransportaObjeto()
	{
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	/// <summary>
	/// Fields are cleared before base init, so a reused instance starts INACTIVA. The sound is
	/// preloaded only if init succeeded. The method returns 1 when the action is left not ok and 0
	/// otherwise.
	/// </summary>
	public override int Init(CMsb pMsb)
	{
		BorraVars();
		base.Init(pMsb);
		if (IsOk())
		{
			PrimSonidos.PreloadSonido(Base.STR2FLI('C', 'A', 'C', 'U'));
		}
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		BorraVars();
		return base.Attach(pBicho, pComporUsuario);
	}

	/// <summary>
	/// Base logic runs first, then the handler for the current state. States without a handler do
	/// nothing per tick.
	/// </summary>
	public override void Run()
	{
		base.Run();
		switch (m_uEstado)
		{
		case TEstado.YENDO_A_COGER_OBJETO:
			Run_YendoACogerObjeto();
			break;
		case TEstado.YENDO_CON_OBJETO:
			Run_YendoConObjeto();
			break;
		case TEstado.LEVANTANDOSE_PARA_COGER_OBJETO:
			Run_LevantandoseParaCogerObjeto();
			break;
		case TEstado.YENDO_A_TRANSFERIRSE:
			Run_YendoATransferirse();
			break;
		}
	}

	/// <summary>
	/// Returns false for any verb not listed, so the caller knows the order was not taken.
	/// </summary>
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool result = true;
		switch (pOrdenUsuario.m_Verbo)
		{
		case TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO:
			GestionaOrdenVeteAPunto(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_AVANZA_SEGUN_PAD:
			GestionaOrdenAvanzaSegunPad(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
			GestionaOrdenDejaDeIr(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_TRANSPORTA_OBJETO:
			GestionaOrdenCogerObjeto(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_TRANSFER:
			GestionaOrdenUsarTransfer(pOrdenUsuario);
			break;
		default:
			result = false;
			break;
		}
		return result;
	}

	/// <summary>
	/// The m_bEstoySiendoHerido check means a second impact while the flag is set does not
	/// deactivate or report again. Only unhandled messages reach the base class.
	/// </summary>
	public override bool RecibeMensaje(int iMensaje, object objParam)
	{
		bool tratado = true;
		switch ((TMensaje)iMensaje)
		{
		case TMensaje.MSG_ERES_IMPACTADO:
			if (!m_bEstoySiendoHerido)
			{
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				m_pComporUsuario.RecibidoImpacto((TMsgImpacto)objParam);
				m_bEstoySiendoHerido = true;
			}
			break;
		default:
			tratado = false;
			break;
		}
		return tratado || base.RecibeMensaje(iMensaje, objParam);
	}

	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	/// <summary>
	/// The object is released only if its flag bit is clear and it sits in this character's own
	/// tow. A drop point on walkable ground is tried first; if none is found, the object is taken
	/// out where it stands. Both paths send message 198, unhook the animator and return the motor
	/// to walking. The fields and the state are cleared in every case.
	/// </summary>
	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		m_pComporUsuario.Para();
		if (m_pObjeto != null && !m_pObjeto.GetFlags().IsSet(33554432u) && m_pObjeto.GetBichoRemolqueEnElQueEsta() == m_pBicho)
		{
			TVector3 pos = TVector3.Zero;
			TSector pSector = null;
			if (SoltadorObjetos.CalcPosicionSoltarObjeto(m_pBicho, m_pObjeto, ref pos, ref pSector, TiposSuelta.SUELTA_EN_CAMINABLE))
			{
				PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('C', 'A', 'C', 'U'), pos, pSector.GetIndiceEscenario(), null, 0.75f);
				m_pBicho.GetRemolque().SacaBichoEnPos(m_pObjeto, pos, pSector, m_pBicho.m_nEscenario);
				m_pObjeto.RecibeMensaje(198, null);
				m_pObjeto.GetAnimador().DesenganchaAvance();
				m_pObjeto.GetAnimador().Desengancha();
			}
			else
			{
				PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('C', 'A', 'C', 'U'), m_pObjeto.GetPos(), m_pObjeto.m_nEscenario, null, 0.75f);
				m_pBicho.GetRemolque().SacaBicho(m_pObjeto);
				m_pObjeto.RecibeMensaje(198, null);
				m_pObjeto.GetAnimador().DesenganchaAvance();
				m_pObjeto.GetAnimador().Desengancha();
			}
			m_pBicho.GetMotor().SetModoAndar();
		}
		m_pObjeto = null;
		m_pTransferAlQueVoy = null;
		m_pComporUsuario.ActivaIniciativaPropia(bActiva: false);
		m_uEstado = TEstado.INACTIVA;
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

	/// <summary>
	/// The object stays referenced after teleport. Movement stops and any pending transfer is
	/// dropped.
	/// </summary>
	public override void HasSidoTeletransportado()
	{
		m_pComporUsuario.Para();
		m_pTransferAlQueVoy = null;
		m_uEstado = TEstado.QUIETO_CON_OBJETO;
	}

	/// <summary>
	/// The pickup flag is offered when there is no object or it is not currently being carried. The
	/// effort face is shown only while the object is in this character's tow.
	/// </summary>
	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		if (m_pObjeto == null || !m_pBicho.GetRemolque().CompruebaEstaSiendoLlevado(m_pObjeto))
		{
			pInfoAliado.FlagsPuedeCoger.Set(65536u);
		}
		if (m_pObjeto != null && m_pObjeto.GetBichoRemolqueEnElQueEsta() == m_pBicho)
		{
			pInfoAliado.EstadoFacialBase = TEstadoFacial.F_ESFORZANDOSE;
			pInfoAliado.EstadoFacialPuntual = TEstadoFacial.F_ESFORZANDOSE;
		}
	}

	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_TRANSPORTAROBJETO;
	}

	/// <summary>
	/// When reading, fields are cleared first so that a failed base read leaves them empty. The
	/// state is stored as a byte. The method returns 0 in every case.
	/// </summary>
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);
		if (IsOk())
		{
			m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
			m_pObjeto = _pRW.savPtr(m_pObjeto);
			m_pTransferAlQueVoy = _pRW.savPtr(m_pTransferAlQueVoy);
		}
		return 0;
	}

	/// <summary>
	/// Running is allowed only in CORRE mode. A null object or a nonzero VeteABicho result ends the
	/// action at once.
	/// </summary>
	private void GestionaOrdenCogerObjeto(TOrdenUsuario pOrdenUsuario)
	{
		m_pObjeto = pOrdenUsuario.u.pBicho;
		if (m_pObjeto != null)
		{
			m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
			bool pbPermiteCorrer = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
			CGestorEstadosLogicos.TEstadoLogico estadoLog = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			if (m_pComporUsuario.VeteABicho(m_pObjeto, pbPermiteCorrer, estadoLog, TTipoUso.USO_APROXIMAR) == 0)
			{
				m_uEstado = TEstado.YENDO_A_COGER_OBJETO;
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

	/// <summary>
	/// Movement is stopped only when entering from another state, so repeated pad orders keep
	/// steering the same advance without a stop each time.
	/// </summary>
	private void GestionaOrdenAvanzaSegunPad(TOrdenUsuario pOrdenUsuario)
	{
		if (m_uEstado != TEstado.AVANZANDO_SEGUN_PAD)
		{
			m_pComporUsuario.Para();
		}
		m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
		bool corriendo = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
		float pfVelocidad = Misc.CompruebaVelocidadBuscadorSegunBicho(m_pBicho, corriendo);
		m_pBicho.GetMotor().AvanzaControlPad(pOrdenUsuario.u.Angulo, pfVelocidad, corriendo);
		m_uEstado = TEstado.AVANZANDO_SEGUN_PAD;
	}

	/// <summary>
	/// Running is never allowed here. Without a sector the order fails and the action ends. If the
	/// sector is not valid for ally movement, the nearest valid point is used instead. Either route
	/// must return 0 from VeteAPunto to set YENDO_CON_OBJETO.
	/// </summary>
	private void GestionaOrdenVeteAPunto(TOrdenUsuario pOrdenUsuario)
	{
		m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
		bool pbPermiteCorrer = false;
		bool caminando = false;
		TSector outoSec = null;
		TVector3 pvPos = pOrdenUsuario.u.Pos.Posicion;
		_ = m_uEstado;
		if (pOrdenUsuario.u.Pos.pSector != null)
		{
			CGestorEstadosLogicos.TEstadoLogico estadoLog = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			if (!CSEC.SectorEsValido(pOrdenUsuario.u.Pos.pSector, m_pBicho, TTipoMovilidad.TMOV_ALIADO))
			{
				if (CSEC.PuntoValidoMasCercano(pOrdenUsuario.u.Pos.Posicion, pOrdenUsuario.u.Pos.pSector, m_pBicho, ref outoSec, ref pvPos, TTipoMovilidad.TMOV_ALIADO) && m_pComporUsuario.VeteAPunto(pvPos, outoSec, pbPermiteCorrer, estadoLog) == 0)
				{
					caminando = true;
				}
			}
			else if (m_pComporUsuario.VeteAPunto(pOrdenUsuario.u.Pos.Posicion, pOrdenUsuario.u.Pos.pSector, pbPermiteCorrer, estadoLog) == 0)
			{
				caminando = true;
			}
		}
		if (caminando)
		{
			m_uEstado = TEstado.YENDO_CON_OBJETO;
		}
		else
		{
			IniciaDesactivacion();
		}
	}

	/// <summary>
	/// Only an active walk with the object becomes a stop in place. In every other state this order
	/// ends the action.
	/// </summary>
	private void GestionaOrdenDejaDeIr(TOrdenUsuario pOrdenUsuario)
	{
		if (m_uEstado == TEstado.YENDO_CON_OBJETO)
		{
			m_pComporUsuario.Para();
			m_pTransferAlQueVoy = null;
			m_uEstado = TEstado.QUIETO_CON_OBJETO;
		}
		else
		{
			IniciaDesactivacion();
		}
	}

	/// <summary>
	/// A null target or a failed PasaPorTransfer does not end the action. The character stops and
	/// keeps holding the object.
	/// </summary>
	private void GestionaOrdenUsarTransfer(TOrdenUsuario pOrdenUsuario)
	{
		m_pTransferAlQueVoy = pOrdenUsuario.u.pBicho;
		if (m_pTransferAlQueVoy != null)
		{
			if (m_pComporUsuario.PasaPorTransfer(m_pTransferAlQueVoy, bCorriendo: false, m_pBicho.GetGEL().GetEstadoLogico()) == 0)
			{
				m_uEstado = TEstado.YENDO_A_TRANSFERIRSE;
				return;
			}
			m_pComporUsuario.Para();
			m_uEstado = TEstado.QUIETO_CON_OBJETO;
		}
		else
		{
			m_pComporUsuario.Para();
			m_uEstado = TEstado.QUIETO_CON_OBJETO;
		}
	}

	/// <summary>
	/// On every tick the object must still have its flag bit clear and be in no tow, since another
	/// carrier may take it first. While movement is running nothing happens. On arrival a crouched
	/// character is first switched to normal; otherwise the pickup happens right away.
	/// </summary>
	private void Run_YendoACogerObjeto()
	{
		CGestorMovimiento.TEstadoEjec estadoMovimiento = m_pComporUsuario.GetEstadoMovimiento();
		if (m_pObjeto != null && !m_pObjeto.GetFlags().IsSet(33554432u) && m_pObjeto.GetBichoRemolqueEnElQueEsta() == null)
		{
			switch (estadoMovimiento)
			{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				if (m_pBicho.EstaAgachado())
				{
					m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
					m_uEstado = TEstado.LEVANTANDOSE_PARA_COGER_OBJETO;
				}
				else
				{
					CogeObjeto();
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

	/// <summary>
	/// Both a finished and a failed movement stop the character in place with the object still
	/// held.
	/// </summary>
	private void Run_YendoConObjeto()
	{
		CGestorMovimiento.TEstadoEjec estadoMovimiento = m_pComporUsuario.GetEstadoMovimiento();
		if (m_pObjeto != null)
		{
			if (estadoMovimiento != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
			{
				m_pComporUsuario.Para();
				m_uEstado = TEstado.QUIETO_CON_OBJETO;
			}
		}
		else
		{
			IniciaDesactivacion();
		}
	}

	/// <summary>
	/// This waits for the stand-up to finish, then repeats the approach checks because the object
	/// may have changed meanwhile.
	/// </summary>
	private void Run_LevantandoseParaCogerObjeto()
	{
		if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
		{
			if (m_pObjeto != null && !m_pObjeto.GetFlags().IsSet(33554432u) && m_pObjeto.GetBichoRemolqueEnElQueEsta() == null)
			{
				CogeObjeto();
			}
			else
			{
				IniciaDesactivacion();
			}
		}
	}

	/// <summary>
	/// Only completion is handled; a failed transfer trip keeps this state until another order or
	/// message arrives.
	/// </summary>
	private void Run_YendoATransferirse()
	{
		if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
		{
			if (m_pTransferAlQueVoy != null)
			{
				Misc.GestionaCamaraAlTransferir(m_pBicho, m_pTransferAlQueVoy);
			}
			m_pTransferAlQueVoy = null;
			m_uEstado = TEstado.QUIETO_CON_OBJETO;
		}
	}

	/// <summary>
	/// InsertaBicho_Ret returning 0 means the object was added to the tow. Message 197 then carries
	/// the carrier as its parameter. A barrel uses the drum carrying variant and any other type
	/// uses the box variant; both hook the animator to the carrier.
	/// </summary>
	private void CogeObjeto()
	{
		if (m_pObjeto != null)
		{
			if (m_pBicho.GetRemolque().InsertaBicho_Ret(m_pObjeto) == 0)
			{
				m_pObjeto.RecibeMensaje(197, m_pBicho);
				TipoBicho tipoBicho = m_pObjeto.GetTipoBicho();
				if (tipoBicho == TipoBicho.TPB_BARRIL)
				{
					m_pBicho.GetMotor().SetModoLlevandoAlgo(VariacionLlevandoAlgo.LLEVANDO_ALGO_CON_BIDON);
					m_pObjeto.GetAnimador().Engancha(m_pBicho);
					m_pObjeto.GetAnimador().EnganchaAvance(m_pObjeto, m_pBicho);
				}
				else
				{
					m_pBicho.GetMotor().SetModoLlevandoAlgo(VariacionLlevandoAlgo.LLEVANDO_ALGO_CON_CAJA);
					m_pObjeto.GetAnimador().Engancha(m_pBicho);
					m_pObjeto.GetAnimador().EnganchaAvance(m_pObjeto, m_pBicho);
				}
				m_uEstado = TEstado.QUIETO_CON_OBJETO;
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

	/// <summary>
	/// Resets all three fields; called before Init, Attach and a serialised read.
	/// </summary>
	private void BorraVars()
	{
		m_uEstado = TEstado.INACTIVA;
		m_pObjeto = null;
		m_pTransferAlQueVoy = null;
	}

	private void LiberaVars()
	{
	}
}
