using System;
using System.Collections.Generic;

/// <summary>
/// Behaviour of a character the player controls. It owns the managers the user actions (CAcUsuario)
/// drive: movement, pedestrian animation, death and the ally shooter, plus the script runner used
/// when a script takes the character over. Orders reach it as MSG_ORDEN_USUARIO messages and are
/// handed to the first action of its list that accepts them; that action becomes the active one
/// once the previous active action lets itself be switched off.
/// </summary>
public class CComporUsuario : CCompor
{
	public enum TEstadoMuerte
	{
		ST_MUERTE_INACTIVO,
		ST_MUERTE_SIENDO_HERIDO,
		ST_MUERTE_CUMPLIDO
	}

	public enum TTipoVentanaDramatica
	{
		TVD_INTERRUPTOR,
		TVD_GRANADA
	}

	// Flags del usuario. 352 (0x160) = cualquier traje puesto.
	public class TFlagsUsuario
	{
		public class Val
		{
			public const uint FU_MIRANDO_POR_TRANSFER	= 0x00000010;
			public const uint FU_TRAJE_NIEVE_PUESTO		= 0x00000020;
			public const uint FU_BUZO_EQUIPADO			= 0x00000040;
			public const uint FU_TRAJE_PUESTO			= 0x00000100;
			// Nothing sets these two; they take the free low bits, in the order CAUDistraerAleman reads them.
			public const uint FU_ESCONDIDO				= 0x00000001;
			public const uint FU_EN_ACCION_CUERPO_A_CUERPO = 0x00000002;
		}
	}

	// Ticks que la ventana dramatica se queda abierta
	private const int TIEMPO_VENTANA_DRAMATICA = 75;
	private const int TIEMPO_VENTANA_DRAMATICA_LARGO = 200;

	// vars
	private CGestorMovimiento m_pGMov;
	private CGestorAnimPeaton m_pGestorAnim;
	public CMuerte m_pMuerte;
	private CGestorDisparadorAliado m_pGDisparo;
	private CUsuarioScript m_pUsuarioScript;

	private CLinkedListPtr<CAcUsuario> m_ListaAcUsuario = new CLinkedListPtr<CAcUsuario>();
	private CAcUsuario m_pAUActiva;
	private CAcUsuario m_pAUProximaActivacion;
	private TOrdenUsuario m_pOrdenProximaActivacion;

	private TInfoAliado m_InfoAliado = new TInfoAliado();
	private CFlags m_FlagsUsuario = new CFlags();

	private CBicho m_pBichoDistraido;
	private CBicho m_pBichoInterrogado;
	private CBicho m_pTrajePuesto;
	private CBicho m_pDuenoWhisky;
	private string m_szTokenDuenoWhisky;

	private bool m_bEstoySiendoHerido;
	private bool m_bParacaidasAbierto;

	private int m_iNumVentanaDramatica;
	private int m_iTimerVentanaDramatica;

	private TDescriptorPosicion VeteAPunto_DescPos = new TDescriptorPosicion();

	public CComporUsuario()
	{
		m_bOk = false;
	}

	//---------------------------------------------------------------------------
	// Infraestructura
	//---------------------------------------------------------------------------
	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
		}
		BorraVars();
		base.End();
	}

	/// <summary>
	/// Builds the managers and the user actions listed under ACCIONES (each entry holds the action
	/// name at index 0 and its parameters at index 1). The first failure stops the rest.
	/// </summary>
	public override int Init(CMsb pMsb)
	{
		End();
		BorraVars();
		int i = base.Init(pMsb);

		if (i == 0)
		{
			CMsb pMsbAcciones = pMsb.FindKey("ACCIONES");
			if (pMsbAcciones != null)
			{
				int iNum = pMsbAcciones.GetNumIndexed();
				for (int j = 0; j < iNum && i == 0; j++)
				{
					CMsb pMsbAccion = pMsbAcciones.GetByIndex(j);
					CAcUsuario pAcUsuario = CAcUsuario.RegistroCreate(pMsbAccion.GetByIndex(0).GetStr());
					if (pAcUsuario != null && pAcUsuario.Init(pMsbAccion.GetByIndex(1)) == 0)
						i = InsertaAcUsuario(pAcUsuario);
					else
						i = 1;
				}
			}
		}
		if (i == 0)
		{
			m_pMuerte = new CMuerte();
			i = m_pMuerte.Init(pMsb);
		}
		if (i == 0)
		{
			m_pGestorAnim = new CGestorAnimPeaton();
			i = m_pGestorAnim.Init();
		}
		if (i == 0)
		{
			m_pGMov = new CGestorMovimiento();
			i = m_pGMov.Init(pMsb.FindKey("GESTOR_MOVIMIENTO"));
		}
		if (i == 0)
		{
			m_pGDisparo = new CGestorDisparadorAliado();
			i = m_pGDisparo.Init(pMsb);
		}
		if (i == 0)
		{
			m_pUsuarioScript = new CUsuarioScript();
			i = m_pUsuarioScript.Init(pMsb);
		}
		if (i == 0)
		{
			m_szTokenDuenoWhisky = pMsb.FindKeyedStr("DUENO_WHISKY", "");
		}
		return i;
	}

	/// <summary>
	/// Attaches every manager and action to the character; the first nonzero error is returned.
	/// </summary>
	public override int Attach(CBicho pBicho)
	{
		int iRet = base.Attach(pBicho);
		if (iRet != 0)
			return iRet;

		m_pBicho.SetInfoAliado(m_InfoAliado);
		m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_MANEJABLE);
		m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO);

		iRet = m_pMuerte.Attach(pBicho);
		if (iRet == 0)
		{
			m_pMuerte.LigaGestorMovimiento(m_pGMov);
			iRet = m_pGestorAnim.Attach(pBicho);
		}
		if (iRet == 0)
			iRet = m_pGMov.Attach(pBicho);
		if (iRet == 0)
			iRet = m_pGDisparo.Attach(pBicho, this);
		if (iRet == 0)
			iRet = m_pUsuarioScript.Attach(pBicho, this);

		for (LinkedListNode<CAcUsuario> pNode = m_ListaAcUsuario.realList.First; pNode != null && iRet == 0; pNode = pNode.Next)
		{
			iRet = pNode.Value.Attach(pBicho, this);
		}
		return iRet;
	}

	public override void Detach()
	{
		for (LinkedListNode<CAcUsuario> pNode = m_ListaAcUsuario.realList.First; pNode != null; pNode = pNode.Next)
		{
			pNode.Value.Detach();
		}
		m_pUsuarioScript.Detach();
		m_pMuerte.DesligaGestorMovimiento();
		m_pMuerte.Detach();
		m_pGestorAnim.Detach();
		m_pGMov.Detach();
		base.Detach();
	}

	public override void PostInit()
	{
		if (m_szTokenDuenoWhisky != null && m_szTokenDuenoWhisky.Length != 0)
			m_pDuenoWhisky = Globals.g_pMundo.GetBichoPorToken(m_szTokenDuenoWhisky);
		for (LinkedListNode<CAcUsuario> pNode = m_ListaAcUsuario.realList.First; pNode != null; pNode = pNode.Next)
		{
			pNode.Value.PostInit();
		}
	}

	public override void PostCarga()
	{
		for (LinkedListNode<CAcUsuario> pNode = m_ListaAcUsuario.realList.First; pNode != null; pNode = pNode.Next)
		{
			pNode.Value.PostCarga();
		}
	}

	public override void HasSidoTeletransportado()
	{
		QuitaSecuencia();
		for (LinkedListNode<CAcUsuario> pNode = m_ListaAcUsuario.realList.First; pNode != null; pNode = pNode.Next)
		{
			pNode.Value.HasSidoTeletransportado();
		}
	}

	/// <summary>
	/// One tick: death first, then (while alive) the script or the active action, the managers, the
	/// pending activation and the meters; then the dramatic window timer, and the ally info is rebuilt
	/// last.
	/// </summary>
	public override void Run()
	{
		m_pMuerte.Run();
		if (m_pMuerte.GetSalud() != CMuerte.TEstadoSalud.STS_MUERTO)
		{
			if (m_pUsuarioScript.EstamosEnScript())
				m_pUsuarioScript.Run();
			else if (m_pAUActiva != null)
			{
				m_pAUActiva.Run();
				if (!m_pAUActiva.CompruebaEstasActiva())
					m_pAUActiva = null;
			}
			m_pGDisparo.Run();
			m_pGestorAnim.Run();
			m_pGMov.Run();
			RunActivacionPendiente();
			RunMedidores();
		}
		if (m_bEstoySiendoHerido && GetEstadoMuerte() == TEstadoMuerte.ST_MUERTE_CUMPLIDO)
			m_bEstoySiendoHerido = false;
		RunVentanaDramatica();
		ActualizaInfoAliado();
	}

	/// <summary>
	/// Orders go to the action list; an impact to the active action (with none, straight to death);
	/// the rest to death and the active action, and one the active action does not answer may start
	/// an inactive one.
	/// </summary>
	public override void RecibeMensaje(int iMensaje, System.Object objParam)
	{
		switch ((TMensaje)iMensaje)
		{
			case TMensaje.MSG_ORDEN_USUARIO:
				if (m_pMuerte.GetSalud() != CMuerte.TEstadoSalud.STS_MUERTO)
					RecibeOrdenUsuario((TOrdenUsuario)objParam);
				break;
			case TMensaje.MSG_EJECUTA_SCRIPT:
				if (m_pMuerte.GetSalud() != CMuerte.TEstadoSalud.STS_MUERTO)
					m_pUsuarioScript.SetNuevoScript((TMsgEjecutaScript)objParam);
				break;
			case TMensaje.MSG_DAME_TU_STRUCT_ESTADO_SCRIPT:
				((CListaMiembrosGrupoScript.TDatMiembro)objParam).pStScript = m_pUsuarioScript.GetEstadoScript();
				break;
			case TMensaje.MSG_ERES_IMPACTADO:
				m_bEstoySiendoHerido = true;
				if (CompruebaHayAUActiva())
					m_pAUActiva.RecibeMensaje(iMensaje, objParam);
				else
					RecibidoImpacto((TMsgImpacto)objParam);
				break;
			default:
				m_pMuerte.RecibeMensaje(iMensaje, objParam);
				if (!(m_pAUActiva != null && m_pAUActiva.RecibeMensaje(iMensaje, objParam)) && m_pMuerte.GetSalud() != CMuerte.TEstadoSalud.STS_MUERTO)
					IniciaActivacionPorMensaje(iMensaje, objParam);
				break;
		}
	}

	public void RecibidoImpacto(TMsgImpacto pImpacto)
	{
		m_pMuerte.RecibeImpacto(pImpacto);
	}

	//---------------------------------------------------------------------------
	// Acciones de usuario
	//---------------------------------------------------------------------------
	public int InsertaAcUsuario(CAcUsuario pAcUsuario)
	{
		return (pAcUsuario != null && !m_ListaAcUsuario.Inserta(pAcUsuario)) ? 1 : 0;
	}

	/// <summary>
	/// An object moved inside its owner's inventory (V_COLOCA_OBJETO, no action's verb) is placed at
	/// once, one handed to another's inventory (V_PASA_OBJETO) goes to his grid at the order's cell;
	/// each time the inventory, locked while the order was on its way, is unlocked. Otherwise the
	/// active action gets the order first, then the action the verb names (TablaVerbo) is
	/// kept for activation; the active one is asked to stop first unless it is the same action,
	/// and only if it may be switched off (a go-to order by the narrower go-to rule).
	/// </summary>
	private void RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		if (pOrdenUsuario.m_Verbo == TOrdenUsuario.Verbo.Val.V_COLOCA_OBJETO)
		{
			TOrdenUsuario._InfoColocar info = pOrdenUsuario.u.InfoColocar;
			info.pBichoDueno.RecolocaEnCoordenadasInv(info.pObjeto, info.x, info.y, info.bRotado);
			Globals.g_pInventario.GetInterfazInventario().DesbloqueaInterfaz();
			return;
		}
		if (pOrdenUsuario.m_Verbo == TOrdenUsuario.Verbo.Val.V_PASA_OBJETO)
		{
			TOrdenUsuario._InfoIntercambiar info = pOrdenUsuario.u.InfoIntercambiar;
			info.pBichoDueno.TransfiereAOtroInventario(info.pObjeto, info.pBichoQueRecibe, info.x, info.y, info.bRotado);
			Globals.g_pInventario.GetInterfazInventario().DesbloqueaInterfaz();
			return;
		}
		if (m_pAUActiva != null && m_pAUActiva.CompruebaEstasActiva() && m_pAUActiva.RecibeOrdenUsuario(pOrdenUsuario))
			return;
		IdAU.Val IdAUOrden = TablaVerbo.BuscaAUPorVerbo(pOrdenUsuario.m_Verbo);
		for (LinkedListNode<CAcUsuario> pNode = m_ListaAcUsuario.realList.First; pNode != null && IdAUOrden != IdAU.Val.ID_AU_NULO; pNode = pNode.Next)
		{
			CAcUsuario pAcUsuario = pNode.Value;
			if (pAcUsuario.GetId() == IdAUOrden)
			{
				if (m_pAUActiva != null && m_pAUActiva != pAcUsuario && m_pAUActiva.CompruebaEstasActiva())
				{
					if (!m_pAUActiva.CompruebaPuedesSerDesactivada() && !(pOrdenUsuario.m_Verbo == TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO && m_pAUActiva.CompruebaPuedesSerDesactivadaPorGoto()))
						return;
					// The next action is known before the active one stops (it asks GetIdAUProximaActivacion)
					m_pAUProximaActivacion = pAcUsuario;
					m_pAUActiva.IniciaDesactivacion(TMotivoDesactivacion.ACTIVACION_DE_OTRA_ACCION);
				}
				if (m_pUsuarioScript.EstamosEnScript())
					m_pUsuarioScript.InterrumpeScripting();
				m_pAUProximaActivacion = pAcUsuario;
				m_pOrdenProximaActivacion = pOrdenUsuario;
				RunActivacionPendiente();
				return;
			}
		}
	}

	private void RunActivacionPendiente()
	{
		if (m_pAUProximaActivacion == null)
			return;
		if (m_pAUActiva != null && m_pAUActiva != m_pAUProximaActivacion && m_pAUActiva.CompruebaEstasActiva())
		{
			if (!m_pAUActiva.CompruebaPuedesSerDesactivada())
				return;
		}
		m_pAUActiva = m_pAUProximaActivacion;
		TOrdenUsuario pOrden = m_pOrdenProximaActivacion;
		m_pAUProximaActivacion = null;
		m_pOrdenProximaActivacion = null;
		m_pAUActiva.IniciaActivacionPorOrdenUsuario(pOrden);
	}

	/// <summary>
	/// Offers the message to each inactive action (arrest, diving, hiding, suit, climbing, vehicles,
	/// ladders start this way); the first that becomes active takes over, and the active one, if it
	/// may be switched off, is asked to stop.
	/// </summary>
	private void IniciaActivacionPorMensaje(int iMensaje, System.Object objParam)
	{
		if (CompruebaHayAUActiva() && !m_pAUActiva.CompruebaPuedesSerDesactivada())
			return;
		for (LinkedListNode<CAcUsuario> pNode = m_ListaAcUsuario.realList.First; pNode != null; pNode = pNode.Next)
		{
			CAcUsuario pAcUsuario = pNode.Value;
			if (pAcUsuario.CompruebaEstasActiva())
				continue;
			pAcUsuario.IniciaActivacionPorMensaje(iMensaje, objParam);
			if (pAcUsuario.CompruebaEstasActiva())
			{
				if (CompruebaHayAUActiva())
				{
					m_pAUProximaActivacion = pAcUsuario;
					m_pAUActiva.IniciaDesactivacion(TMotivoDesactivacion.ACTIVACION_DE_OTRA_ACCION);
					m_pAUProximaActivacion = null;
				}
				m_pAUActiva = pAcUsuario;
				return;
			}
		}
	}

	public IdAU.Val GetIdAUProximaActivacion()
	{
		return (m_pAUProximaActivacion != null) ? m_pAUProximaActivacion.GetId() : IdAU.Val.ID_AU_NULO;
	}

	public bool CompruebaHayAUActiva()
	{
		return m_pAUActiva != null && m_pAUActiva.CompruebaEstasActiva();
	}

	public CAcUsuario GetActiveAUScript()
	{
		return CompruebaHayAUActiva() ? m_pAUActiva : null;
	}

	public bool EstaSiendoHerido()
	{
		return m_bEstoySiendoHerido;
	}

	//---------------------------------------------------------------------------
	// Info aliado
	//---------------------------------------------------------------------------
	/// <summary>
	/// Rebuilt each tick but for the meters, which run on (RunMedidores); moving, looking through a
	/// window and being hit are set from the managers as the allies set them.
	/// </summary>
	private void ActualizaInfoAliado()
	{
		float nOxigeno = m_InfoAliado.nOxigeno;
		float nEsfuerzo = m_InfoAliado.nEsfuerzo;
		float nResistenciaFrio = m_InfoAliado.nResistenciaFrio;
		m_InfoAliado.RellenaValoresPorDefecto();
		m_InfoAliado.nOxigeno = nOxigeno;
		m_InfoAliado.nEsfuerzo = nEsfuerzo;
		m_InfoAliado.nResistenciaFrio = nResistenciaFrio;
		if (m_pGMov.GetEstadoAunqueHayaSidoParado() == CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
			m_InfoAliado.FlagsGenerales.Set(TInfoAliado.FL_EN_MOVIMIENTO);
		if (m_pBicho.CompruebaEstaMirandoPorVentana())
			m_InfoAliado.FlagsGenerales.Set(TInfoAliado.FL_ASOMADO_A_VENTANA);
		if (m_bEstoySiendoHerido)
			m_InfoAliado.FlagsGenerales2.Set(TInfoAliado.FL_ESTOY_SIENDO_HERIDO);
		m_InfoAliado.pDuenoWhisky = m_pDuenoWhisky;
		m_InfoAliado.uNumBombasAct = m_InfoAliado.ListaBombasAct.Cuenta();
		if (m_pTrajePuesto != null)
		{
			TInfoTraje pTraje = (TInfoTraje)m_pTrajePuesto.GetInfoEspecial();
			m_InfoAliado.TipoTraje = pTraje.TipoTraje;
			m_InfoAliado.RangoTraje = pTraje.RangoTraje;
		}
		m_InfoAliado.EstadoSalud = EstadoSaludPorVida(m_pBicho);
		m_pGDisparo.RellenaInfoAliado(m_InfoAliado);
		for (LinkedListNode<CAcUsuario> pNode = m_ListaAcUsuario.realList.First; pNode != null; pNode = pNode.Next)
		{
			pNode.Value.RellenaInfoAliado(m_InfoAliado);
		}
	}

	private static TEstadoSalud EstadoSaludPorVida(CBicho pBicho)
	{
		if (pBicho.GetVidaActual() <= 0)
			return TEstadoSalud.INERTE;
		return (pBicho.GetPorcentajeVida() < 50.0f) ? TEstadoSalud.DEBIL : TEstadoSalud.NORMAL;
	}

	/// <summary>
	/// Oxygen runs out while diving, effort while hanging or climbing, cold resistance in a cold
	/// scenario without the snow suit: each over the commando's capacity in ticks (TablaInfo) on the
	/// MAX_* scale, and is full again at rest; a capacity under 0 never runs out. Out of oxygen or
	/// cold, a drowning or freezing hit lands each time the last hit is over; running out of effort
	/// is told to the active action.
	/// </summary>
	private void RunMedidores()
	{
		m_InfoAliado.nOxigeno = RunMedidor(m_InfoAliado.nOxigeno, DefineConstants.MAX_OXIGENO, TablaInfo.FindCantidadOxigenoPorBicho(m_pBicho), m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO);
		bool bFrio = Globals.g_pMundo.GetDescEscenario(m_pBicho.m_nEscenario).EsFrio() && !m_FlagsUsuario.IsSet(TFlagsUsuario.Val.FU_TRAJE_NIEVE_PUESTO);
		m_InfoAliado.nResistenciaFrio = RunMedidor(m_InfoAliado.nResistenciaFrio, DefineConstants.MAX_RESISTENCIAFRIO, TablaInfo.FindCantidadResistenciaFrioPorBicho(m_pBicho), bFrio);
		bool bTeniaEsfuerzo = m_InfoAliado.nEsfuerzo > 0;
		m_InfoAliado.nEsfuerzo = RunMedidor(m_InfoAliado.nEsfuerzo, DefineConstants.MAX_ESFUERZO, TablaInfo.FindCantidadEsfuerzoPorBicho(m_pBicho), EstadoFisicoGastaEsfuerzo());
		if (bTeniaEsfuerzo && m_InfoAliado.nEsfuerzo == 0 && CompruebaHayAUActiva())
			m_pAUActiva.RecibeMensaje((int)TMensaje.MSG_ESFUERZO_AGOTADO, null);
		if (!m_bEstoySiendoHerido && m_InfoAliado.nOxigeno == 0)
			ImpactoPropio(CImpacto.TTipoImpacto.AHOGO);
		else if (!m_bEstoySiendoHerido && m_InfoAliado.nResistenciaFrio == 0)
			ImpactoPropio(CImpacto.TTipoImpacto.CONGELACION);
	}

	private static float RunMedidor(float fValor, float fMax, float fCapacidad, bool bGasta)
	{
		if (!bGasta || fCapacidad < 0)
			return fMax;
		return Math.Max(0.0f, fValor - fMax / fCapacidad);
	}

	// Hanging or climbing: the states the exhausted actions drop from
	private bool EstadoFisicoGastaEsfuerzo()
	{
		switch (m_pBicho.GetEstadoFisico())
		{
			case CBicho.TEstadoFisico.FST_ESCALANDO:
			case CBicho.TEstadoFisico.FST_ESCALANDO_MURO:
			case CBicho.TEstadoFisico.FST_TREPANDO:
			case CBicho.TEstadoFisico.FST_PASANDO_CABLE:
			case CBicho.TEstadoFisico.FST_ENFACHADA:
			case CBicho.TEstadoFisico.FST_CAMBIANDO_DE_FACHADA:
			case CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO:
			case CBicho.TEstadoFisico.FST_SUJETANDO_GANCHO:
				return true;
		}
		return false;
	}

	private void ImpactoPropio(CImpacto.TTipoImpacto TipoImpacto)
	{
		CImpacto pImpacto = new CImpacto();
		pImpacto.Set(TipoImpacto);
		TMsgImpacto Msg = new TMsgImpacto();
		Msg.pBicho = m_pBicho;
		Msg.DescPosOrigen.CopyFrom(m_pBicho.m_DescPos);
		Msg.pImpacto = pImpacto;
		m_pBicho.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, Msg);
	}

	/// <summary>
	/// After a dose of a first-aid kit (bBotiquin) or a can of food the cured character gets back
	/// the life each gives (VIDA_CURA_DOSIS_BOTIQUIN, VIDA_CURA_LATA_COMIDA), up to its initial
	/// life, and its health state follows its new life; cured by a kit it also stops being handled
	/// as wounded.
	/// </summary>
	public void ActualizaVidaTrasRecuperacionPorBotiquinOComida(CBicho pBichoCurado, bool bBotiquin)
	{
		int iCura = bBotiquin ? Globals.g_pParametrosGlobales.GetPorIndice_Int_VIDA_CURA_DOSIS_BOTIQUIN : Globals.g_pParametrosGlobales.GetPorIndice_Int_VIDA_CURA_LATA_COMIDA;
		pBichoCurado.SetVidaActual(Math.Min(pBichoCurado.GetVidaActual() + iCura, pBichoCurado.GetVidaInicial()));
		TInfoAliado pInfo = pBichoCurado.GetInfoAliado();
		if (pInfo != null)
			pInfo.EstadoSalud = EstadoSaludPorVida(pBichoCurado);
		CComporUsuario pCompor = pBichoCurado.GetCompor() as CComporUsuario;
		if (pCompor != null && (bBotiquin || pCompor == this))
			pCompor.m_bEstoySiendoHerido = false;
	}

	public CFlags GetFlagsUsuario()
	{
		return m_FlagsUsuario;
	}

	public CLinkedListPtr<CBicho> GetListaBombasAct()
	{
		return m_InfoAliado.ListaBombasAct;
	}

	// Antes de meter un objeto en el inventario: deja de contar como bomba activable suelta
	public void ActualizaAntesDeInsertar(CBicho pBicho)
	{
		if (m_InfoAliado.ListaBombasAct.EstaInsertado(pBicho))
			m_InfoAliado.ListaBombasAct.Saca(pBicho);
	}

	// Tras meterlo: las bombas activables pasan a la lista
	public void ActualizaTrasInsertar(CBicho pBicho)
	{
		if (pBicho.GetTipoBicho() == TipoBicho.TPB_BOMBA_ACT && !m_InfoAliado.ListaBombasAct.EstaInsertado(pBicho))
			m_InfoAliado.ListaBombasAct.Inserta(pBicho);
		m_InfoAliado.uNumBombasAct = m_InfoAliado.ListaBombasAct.Cuenta();
	}

	// Una bomba recogida pasa al final de la lista, detras de las que ya llevaba
	public void ReorganizaListaBombasActPorRecogida(CBicho pBomba)
	{
		m_InfoAliado.ListaBombasAct.Saca(pBomba);
		m_InfoAliado.ListaBombasAct.InsUltimo(pBomba);
		m_InfoAliado.uNumBombasAct = m_InfoAliado.ListaBombasAct.Cuenta();
	}

	public CBicho GetDuenoWhisky()
	{
		return m_pDuenoWhisky;
	}

	public void SetBichoDistraido(CBicho pBicho) { m_pBichoDistraido = pBicho; }
	public CBicho GetBichoDistraido() { return m_pBichoDistraido; }
	public void SetBichoInterrogado(CBicho pBicho) { m_pBichoInterrogado = pBicho; }
	public CBicho GetBichoInterrogado() { return m_pBichoInterrogado; }

	/// <summary>
	/// Puts on (or, with null, takes off) a suit; the suit flags follow the suit type.
	/// </summary>
	public void SetTraje(CBicho pTraje)
	{
		m_pTrajePuesto = pTraje;
		m_FlagsUsuario.Clear(TFlagsUsuario.Val.FU_TRAJE_NIEVE_PUESTO | TFlagsUsuario.Val.FU_BUZO_EQUIPADO | TFlagsUsuario.Val.FU_TRAJE_PUESTO);
		if (pTraje == null)
			return;
		TInfoTraje pInfoTraje = (TInfoTraje)pTraje.GetInfoEspecial();
		if (pInfoTraje.TipoTraje == TTipoTraje.TRAJEBUZO)
			m_FlagsUsuario.Set(TFlagsUsuario.Val.FU_BUZO_EQUIPADO);
		else if (pInfoTraje.bEsDeNieve)
			m_FlagsUsuario.Set(TFlagsUsuario.Val.FU_TRAJE_NIEVE_PUESTO);
		else
			m_FlagsUsuario.Set(TFlagsUsuario.Val.FU_TRAJE_PUESTO);
	}

	public CBicho GetTrajePuesto()
	{
		return m_pTrajePuesto;
	}

	//---------------------------------------------------------------------------
	// Muerte
	//---------------------------------------------------------------------------
	public CMuerte GetMuerte()
	{
		return m_pMuerte;
	}

	public TEstadoMuerte GetEstadoMuerte()
	{
		switch (m_pMuerte.GetEstado())
		{
			case CMuerte.TEstado.ST_EJECUTANDO:
				return TEstadoMuerte.ST_MUERTE_SIENDO_HERIDO;
			case CMuerte.TEstado.ST_CUMPLIDO:
			case CMuerte.TEstado.ST_SIN_HACER_NADA:
				return TEstadoMuerte.ST_MUERTE_CUMPLIDO;
			default:
				return TEstadoMuerte.ST_MUERTE_INACTIVO;
		}
	}

	//---------------------------------------------------------------------------
	// Movimiento
	//---------------------------------------------------------------------------
	public CGestorMovimiento GetGestorMovimiento()
	{
		return m_pGMov;
	}

	public CGestorMovimiento.TEstadoEjec GetEstadoMovimiento()
	{
		return m_pGMov.GetEstado();
	}

	public bool isMoving()
	{
		return m_pGMov.GetEstado() == CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO;
	}

	public void ActivaIniciativaPropia(bool bActiva)
	{
		m_pBicho.ActivaIniciativaPropia(bActiva);
	}

	/// <summary>
	/// Standing, kneeling, window and cover postures move standing; lying or crouched move crouched.
	/// </summary>
	public CGestorEstadosLogicos.TEstadoLogico GetEstadoLogicoMasAdecuadoParaMoverse()
	{
		CGestorEstadosLogicos.TEstadoLogico enm = m_pBicho.GetGEL().GetEstadoLogico();
		switch (enm)
		{
			case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
			case CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO:
			case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO:
			case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_LATERAL:
			case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_ABAJO:
			case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_LATERAL:
			case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_DE_PIE:
				return CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
			case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
			case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
				return CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO;
		}
		return enm;
	}

	private float GetVel(bool bCorriendo)
	{
		return bCorriendo ? TablaInfo.FindVelocidadCorrerPorBicho(m_pBicho) : TablaInfo.FindVelocidadAndarPorBicho(m_pBicho);
	}

	public TTipoMovilidad GetMovilidad()
	{
		switch (m_pBicho.GetEstadoFisico())
		{
			case CBicho.TEstadoFisico.FST_AGACHADO:
			case CBicho.TEstadoFisico.FST_TUMBADO:
				return TTipoMovilidad.TMOV_ALIADO_AGACHADO;
			case CBicho.TEstadoFisico.FST_NADANDO:
				return TTipoMovilidad.TMOV_ALIADO_ANFIBIO;
			case CBicho.TEstadoFisico.FST_BUCEANDO:
				return TTipoMovilidad.TMOV_ALIADO_BUCEANDO;
			default:
				return TTipoMovilidad.TMOV_ALIADO;
		}
	}

	/// <summary>
	/// Path tool flags: 1 always, 8 when walking (avoid being seen), 8192 while diving.
	/// </summary>
	public uint GetFlagsMovimiento(bool bCorriendo)
	{
		uint uFlags = 1u;
		if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
			uFlags |= 8192u;
		else if (!bCorriendo)
			uFlags |= 8u;
		return uFlags;
	}

	// Only the normal posture lets the character run
	private bool PuedeCorrer(bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico)
	{
		return bCorriendo && EstadoLogico == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
	}

	public int VeteAPunto(TVector3 PosDestino, TSector pSector, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico, bool bFluido = false)
	{
		VeteAPunto_DescPos.Posicion = PosDestino;
		VeteAPunto_DescPos.pSector = pSector;
		return VeteAPunto(VeteAPunto_DescPos, bCorriendo, EstadoLogico, bFluido);
	}

	public int VeteAPunto(TDescriptorPosicion DescPos, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico, bool bFluido = false)
	{
		bCorriendo = PuedeCorrer(bCorriendo, EstadoLogico);
		return m_pGMov.VeAPunto(DescPos, GetVel(bCorriendo), bCorriendo, EstadoLogico, bFluido, GetMovilidad(), GetFlagsMovimiento(bCorriendo));
	}

	public int VeteAPuntoYEncara(TDescriptorPosicion DescPos, TAngulo Ang, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico)
	{
		bCorriendo = PuedeCorrer(bCorriendo, EstadoLogico);
		return m_pGMov.VeAPuntoYEncara(DescPos, Ang, GetVel(bCorriendo), bCorriendo, EstadoLogico, false, GetMovilidad(), GetFlagsMovimiento(bCorriendo));
	}

	public int VeteAPuntoYEncara(TVector3 PosDestino, TSector pSector, TAngulo Ang, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico)
	{
		VeteAPunto_DescPos.Posicion = PosDestino;
		VeteAPunto_DescPos.pSector = pSector;
		return VeteAPuntoYEncara(VeteAPunto_DescPos, Ang, bCorriendo, EstadoLogico);
	}

	// Andando al paso que marca la patrulla que lo lleva detenido
	public int VeteAPuntoSiguiendoPatrulla(TVector3 PosDestino, TSector pSector, float fVelocidad)
	{
		VeteAPunto_DescPos.Posicion = PosDestino;
		VeteAPunto_DescPos.pSector = pSector;
		return m_pGMov.VeAPunto(VeteAPunto_DescPos, fVelocidad, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, GetMovilidad(), GetFlagsMovimiento(false));
	}

	public float CalculaDistanciaAPunto(TDescriptorPosicion pDescPos)
	{
		return m_pGMov.GetDistancia(pDescPos, GetMovilidad(), GetFlagsMovimiento(false));
	}

	public int VeteABicho(CBicho pBicho, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico, TTipoUso TipoUsoPuntoManejo = TTipoUso.USO_APROXIMAR)
	{
		bCorriendo = PuedeCorrer(bCorriendo, EstadoLogico);
		return m_pGMov.VeABicho(pBicho, GetVel(bCorriendo), bCorriendo, EstadoLogico, TipoUsoPuntoManejo, GetMovilidad(), GetFlagsMovimiento(bCorriendo));
	}

	public int PegateAlCuloDe(CBicho pBicho)
	{
		return m_pGMov.PegateAlCuloDe(pBicho, GetMovilidad(), GetFlagsMovimiento(false));
	}

	public int VeYEnganchaAPosicion(CPosicion pPosicion, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico)
	{
		bCorriendo = PuedeCorrer(bCorriendo, EstadoLogico);
		return m_pGMov.VeYEnganchaAPosicion(pPosicion, GetVel(bCorriendo), bCorriendo, EstadoLogico, GetMovilidad(), GetFlagsMovimiento(bCorriendo));
	}

	public int EligeCaminoMasCorto(TDescriptorPosicion[] pPosiciones, int iNumPosiciones, bool bCorriendo, ref uint pIndicePosicionElegida, CGestorEstadosLogicos.TEstadoLogico EstadoLogico = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
	{
		bCorriendo = PuedeCorrer(bCorriendo, EstadoLogico);
		return m_pGMov.EligeCaminoMasCorto(pPosiciones, iNumPosiciones, ref pIndicePosicionElegida, GetVel(bCorriendo), bCorriendo, EstadoLogico, GetMovilidad(), GetFlagsMovimiento(bCorriendo));
	}

	public int EligeCaminoMasCortoDeDosRutas(TDescriptorPosicion pPosicion01, TDescriptorPosicion pPosicion02, CGestorEstadosLogicos.TEstadoLogico EstadoLogico, bool bCorriendo, ref uint puRutaElegida)
	{
		bCorriendo = PuedeCorrer(bCorriendo, EstadoLogico);
		return m_pGMov.EligeCaminoMasCortoDeDosRutas(pPosicion01, pPosicion02, GetVel(bCorriendo), bCorriendo, EstadoLogico, ref puRutaElegida, GetMovilidad(), GetFlagsMovimiento(bCorriendo));
	}

	public int PasaPorTransfer(CBicho pBichoTransfer, bool bCorriendo = false, CGestorEstadosLogicos.TEstadoLogico EstadoLogico = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, bool pbPermitirSalto = false)
	{
		bCorriendo = PuedeCorrer(bCorriendo, EstadoLogico);
		return m_pGMov.PasaPorTransfer(pBichoTransfer, GetVel(bCorriendo), bCorriendo, EstadoLogico, GetMovilidad(), GetFlagsMovimiento(bCorriendo), pbPermitirSalto);
	}

	public int SigueRutaConcreta(CRuta pRuta)
	{
		return m_pGMov.SigueRutaConcreta(pRuta);
	}

	public void EncaraHaciaPosicion(TDescriptorPosicion DescPosDest)
	{
		m_pGMov.GiraHaciaPos(DescPosDest, TipoGiro.TIPO_GIRO_RAPIDO);
	}

	public void GiraSobreMundo(TAngulo AngEnMundo)
	{
		m_pGMov.GiraSobreMundo(AngEnMundo, TipoGiro.TIPO_GIRO_RAPIDO);
	}

	public void Para()
	{
		m_pGMov.Para();
	}

	public void Frena()
	{
		m_pGMov.Frena();
	}

	public void CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico EstadoNuevo, CBicho pTransfer = null)
	{
		m_pGMov.CambiaPostura(EstadoNuevo, pTransfer);
	}

	public void CambiaPosturaASaco(CGestorEstadosLogicos.TEstadoLogico EstadoNuevo, CBicho pTransfer = null)
	{
		m_pGMov.CambiaPosturaASaco(EstadoNuevo, pTransfer);
	}

	public bool EstoyCercaDe(CBicho pBicho, float fDist2)
	{
		return Misc.EstaCercaDe(m_pBicho, pBicho, GetMovilidad(), fDist2);
	}

	// Al meterse bajo el agua
	public void EmpiezaABucear()
	{
		m_pGMov.Sumerge();
	}

	public bool IniciaParacaidas()
	{
		if (m_bParacaidasAbierto)
			return false;
		m_bParacaidasAbierto = true;
		ActivaIniciativaPropia(true);
		return true;
	}

	public void FinalizaParacaidas()
	{
		m_bParacaidasAbierto = false;
		ActivaIniciativaPropia(false);
	}

	//---------------------------------------------------------------------------
	// Animacion
	//---------------------------------------------------------------------------
	public CGestorAnimPeaton.TEstadoEjecucion GetEstadoAnim()
	{
		return m_pGestorAnim.GetEstado();
	}

	public void PonSecuencia(uint NumSec)
	{
		m_pGestorAnim.PonSecuencia(NumSec);
	}

	public void QuitaSecuencia()
	{
		m_pGestorAnim.QuitaSecuencia();
	}

	// Secuencia en el dummy del bicho (arma, ventana...) sin pasar por el gestor de animacion
	public void PonSecuenciaDummy(uint NumSec)
	{
		CDummy pDummy = m_pBicho.GetDummy();
		if (pDummy != null)
			pDummy.Anim_SetSecLibre(NumSec);
	}

	public void QuitaSecuenciaDummy()
	{
		CDummy pDummy = m_pBicho.GetDummy();
		if (pDummy != null)
			pDummy.Anim_QuitaSecLibre();
	}

	public int GetNumFramesSecuencia(uint NumSec)
	{
		return m_pGestorAnim.GetNumFramesSecuencia(NumSec);
	}

	public bool CompruebaSecuenciaEstaEnMarcaDeTiempo(uint NumSec, string pszNombreMarca = null)
	{
		return m_pGestorAnim.CompruebaSecuenciaEstaEnMarcaDeTiempo(NumSec, pszNombreMarca);
	}

	public bool CompruebaSecuenciaEstaEnFrame(uint NumSec, uint nFrame)
	{
		return m_pGestorAnim.CompruebaSecuenciaEstaEnFrame(NumSec, nFrame);
	}

	public bool CompruebaSecuenciaTieneMarcaDeTiempo(uint NumSec)
	{
		return m_pGestorAnim.TestTieneMarcaDeTiempo(NumSec);
	}

	public bool CompruebaSecuenciaTieneEstaMarcaDeTiempoEnConcreto(uint NumSec, string pszNombreMarca)
	{
		return m_pGestorAnim.TestTieneEstaMarcaDeTiempoEnConcreto(NumSec, pszNombreMarca);
	}

	public TAngulo GetAnguloRelativoASecuencia(uint NumSec)
	{
		return m_pGestorAnim.GetAnguloRelativoASecuencia(NumSec);
	}

	public void ActivaFramesRepresentativos(uint NumSec)
	{
		m_pGestorAnim.ActivaFramesRepresentativos(NumSec);
	}

	public void EnganchaBichoParaAnimacion(CBicho pBichoAEnganchar)
	{
		m_pGestorAnim.EnganchaBichoParaAnimacion(pBichoAEnganchar);
	}

	public void DesenganchaBicho()
	{
		m_pGestorAnim.DesenganchaBicho();
	}

	//---------------------------------------------------------------------------
	// Disparo (gestor disparador aliado)
	//---------------------------------------------------------------------------
	public int GDisparoSetArma(TTipoArma TipoArma) { return m_pGDisparo.SetArma(TipoArma); }
	public TTipoArma GDisparoGetArma() { return m_pGDisparo.GetArma(); }
	public int GDisparoDesenfunda() { return m_pGDisparo.Desenfunda(); }
	public int GDisparoEnfunda() { return m_pGDisparo.Enfunda(); }
	public int GDisparoDisparaABicho(CBicho pBicho) { return m_pGDisparo.DisparaABicho(pBicho); }
	public int GDisparoDisparaADummy(CDummy pDummy) { return m_pGDisparo.DisparaADummy(pDummy); }
	public int GDisparoDisparaAPosicion(TDescriptorPosicion Pos) { return m_pGDisparo.DisparaAPosicion(Pos); }
	public int GDisparoQuitaArma() { return m_pGDisparo.QuitaArma(); }
	public int GDisparoCambiaArma() { return m_pGDisparo.CambiaArma(); }
	public int GDisparoPonUltimaArma() { return m_pGDisparo.PonUltimaArma(); }
	public int GDisparoAposta() { return m_pGDisparo.Aposta(); }
	public uint GDisparoGetEstado() { return m_pGDisparo.GetEstado(); }
	public bool GDisparoArmaDesenfundada() { return m_pGDisparo.ArmaDesenfundada(); }
	public bool GDisparoQuedanBalas() { return m_pGDisparo.QuedanBalas(); }

	public bool ArmaDesenfundada()
	{
		return m_pGDisparo.ArmaDesenfundada();
	}

	public bool ArmaEnfundada()
	{
		return !m_pGDisparo.ArmaDesenfundada();
	}

	//---------------------------------------------------------------------------
	// Ventana dramatica
	//---------------------------------------------------------------------------
	/// <summary>
	/// Asks the dramatic window to look at the given point; it is released after a short (or, with
	/// bTiempoLargo, a long) time.
	/// </summary>
	public void InitVentanaDramatica(TInfoPosDramatica pInfoPosDramatica, TTipoVentanaDramatica TipoVentana, bool bTiempoLargo)
	{
		CGestorVentanaDramatica pGestorVD = Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica();
		if (m_iNumVentanaDramatica >= 0)
			pGestorVD.DejoDeUtilizarLaVentanaDramatica(m_iNumVentanaDramatica);
		m_iNumVentanaDramatica = pGestorVD.QuieroUtilizarLaVentanaDramatica(m_pBicho, pInfoPosDramatica, CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_PUNTO);
		m_iTimerVentanaDramatica = bTiempoLargo ? TIEMPO_VENTANA_DRAMATICA_LARGO : TIEMPO_VENTANA_DRAMATICA;
	}

	private void RunVentanaDramatica()
	{
		if (m_iNumVentanaDramatica < 0)
			return;
		if (--m_iTimerVentanaDramatica <= 0)
		{
			Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iNumVentanaDramatica);
			m_iNumVentanaDramatica = -1;
		}
	}

	//---------------------------------------------------------------------------
	// Grabar / cargar
	//---------------------------------------------------------------------------
	/// <summary>
	/// Read and write order must match. A load builds this behaviour without Init (CCompor.sav_registro),
	/// so the managers are created as they are read, the actions are saved as a count and then each
	/// registry name with its own data and rebuilt from the name, and the links Attach made are made
	/// again.
	/// </summary>
	public override int Serialise(ISavRW _pRW)
	{
		base.Serialise(_pRW);
		if (!m_bOk)
			return 0;
		_pRW.savSerialiseInstance<CMuerte>(ref m_pMuerte);
		_pRW.savSerialiseInstance<CGestorAnimPeaton>(ref m_pGestorAnim);
		_pRW.savSerialiseInstance<CGestorMovimiento>(ref m_pGMov);
		_pRW.savSerialiseInstance<CGestorDisparadorAliado>(ref m_pGDisparo);
		m_pGDisparo.SavEx(_pRW, this);
		_pRW.savSerialiseInstance<CUsuarioScript>(ref m_pUsuarioScript);
		m_InfoAliado.Serialise(_pRW);
		uint uNumAcUsuario = _pRW.savType(m_ListaAcUsuario.Cuenta());
		if (_pRW.IsWriting())
		{
			for (LinkedListNode<CAcUsuario> pNode = m_ListaAcUsuario.realList.First; pNode != null; pNode = pNode.Next)
			{
				_pRW.savType(CAcUsuario.RegistroName(pNode.Value));
				pNode.Value.SavEx(_pRW, this);
			}
		}
		else
		{
			for (uint i = 0; i < uNumAcUsuario; i++)
			{
				CAcUsuario pAcUsuario = CAcUsuario.RegistroCreate(_pRW.savType(""));
				pAcUsuario.SavEx(_pRW, this);
				InsertaAcUsuario(pAcUsuario);
			}
			m_pMuerte.LigaGestorMovimiento(m_pGMov);
			m_pUsuarioScript.Attach(m_pBicho, this);
			m_pBicho.SetInfoAliado(m_InfoAliado);
		}
		uint uActiva = IndiceAcUsuario(m_pAUActiva);
		uActiva = _pRW.savType(uActiva);
		m_pAUActiva = AcUsuarioPorIndice(uActiva);
		m_FlagsUsuario.m_uFlags = _pRW.savType(m_FlagsUsuario.m_uFlags);
		m_pBichoDistraido = _pRW.savPtr(m_pBichoDistraido);
		m_pBichoInterrogado = _pRW.savPtr(m_pBichoInterrogado);
		m_pTrajePuesto = _pRW.savPtr(m_pTrajePuesto);
		m_pDuenoWhisky = _pRW.savPtr(m_pDuenoWhisky);
		m_bEstoySiendoHerido = _pRW.savType(m_bEstoySiendoHerido);
		m_bParacaidasAbierto = _pRW.savType(m_bParacaidasAbierto);
		m_iNumVentanaDramatica = _pRW.savType(m_iNumVentanaDramatica);
		m_iTimerVentanaDramatica = _pRW.savType(m_iTimerVentanaDramatica);
		return 0;
	}

	// 0xFFFFFFFF = ninguna
	private uint IndiceAcUsuario(CAcUsuario pAcUsuario)
	{
		uint i = 0;
		for (LinkedListNode<CAcUsuario> pNode = m_ListaAcUsuario.realList.First; pNode != null; pNode = pNode.Next, i++)
		{
			if (pNode.Value == pAcUsuario)
				return i;
		}
		return 0xFFFFFFFF;
	}

	private CAcUsuario AcUsuarioPorIndice(uint uIndice)
	{
		uint i = 0;
		for (LinkedListNode<CAcUsuario> pNode = m_ListaAcUsuario.realList.First; pNode != null; pNode = pNode.Next, i++)
		{
			if (i == uIndice)
				return pNode.Value;
		}
		return null;
	}

	//---------------------------------------------------------------------------
	private void BorraVars()
	{
		m_pGMov = null;
		m_pGestorAnim = null;
		m_pMuerte = null;
		m_pGDisparo = null;
		m_pUsuarioScript = null;
		m_ListaAcUsuario = new CLinkedListPtr<CAcUsuario>();
		m_pAUActiva = null;
		m_pAUProximaActivacion = null;
		m_pOrdenProximaActivacion = null;
		m_InfoAliado.RellenaValoresPorDefecto();
		m_InfoAliado.nOxigeno = DefineConstants.MAX_OXIGENO;
		m_InfoAliado.nEsfuerzo = DefineConstants.MAX_ESFUERZO;
		m_InfoAliado.nResistenciaFrio = DefineConstants.MAX_RESISTENCIAFRIO;
		m_FlagsUsuario.ClearAll();
		m_pBichoDistraido = null;
		m_pBichoInterrogado = null;
		m_pTrajePuesto = null;
		m_pDuenoWhisky = null;
		m_szTokenDuenoWhisky = "";
		m_bEstoySiendoHerido = false;
		m_bParacaidasAbierto = false;
		m_iNumVentanaDramatica = -1;
		m_iTimerVentanaDramatica = 0;
	}

	private void LiberaVars()
	{
		for (LinkedListNode<CAcUsuario> pNode = m_ListaAcUsuario.realList.First; pNode != null; pNode = pNode.Next)
		{
			pNode.Value.End();
		}
		if (m_pUsuarioScript != null) m_pUsuarioScript.End();
		if (m_pGDisparo != null) m_pGDisparo.End();
		if (m_pGMov != null) m_pGMov.End();
		if (m_pGestorAnim != null) m_pGestorAnim.End();
		if (m_pMuerte != null) m_pMuerte.End();
	}
}
