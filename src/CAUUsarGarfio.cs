/*
 * Drives one character's use of a grappling hook as a state machine: hanging it from or unhanging
 * it at a window or wall, stretching it as a cable between two ground points, climbing it, pausing
 * or falling off, and peeking through it into another scene. RecibeOrdenUsuario turns each player
 * order into a target (hook, window, wall or points) and a starting state. Each Run call then
 * polls the movement manager, the motor or the animation manager for that state and advances
 * m_Estado. RecibeMensaje reacts to exhaustion and to the end of a hook operation. Success,
 * failure and cancel paths end in IniciaDesactivacion, which drops any cable, throws a pending
 * hook and resets the fields through BorraVars to INACTIVO.
 */
using System;
using Object = UnityEngine.Object;

public class CAUUsarGarfio : CAcUsuario
{
	/// <summary>
	/// Vertical offset added to both ends of the collision line, so the cable sits 15 units above
	/// the stored ground point and above the character; a point at z=40 gives a line end at z=55.
	/// </summary>
	private const float ALTURA_CABLE_GARFIO=15f;
	/// <summary>
	/// Only states with a Run_ handler advance by polling. INACTIVO, ESPERANDO_POR_SEGUNDO_PUNTO,
	/// SUJETANDO_CABLE_GARFIO, PAUSADO_EN_GARFIO and MIRANDO_POR_GARFIO change only through an
	/// order or a message.
	/// </summary>
	private enum TEstado
	{
		INACTIVO,
		YENDO_A_PRIMER_PUNTO,
		ESPERANDO_POR_SEGUNDO_PUNTO,
		COLOCANDO_GARFIO_ENTRE_2_PUNTOS,
		SUJETANDO_CABLE_GARFIO,
		YENDO_A_COLGAR_GARFIO,
		YENDO_A_DESCOLGAR_GARFIO,
		ENGANCHANDO_GARFIO,
		YENDO_A_USAR_GARFIO,
		AGARRANDOSE_PARA_SUBIR,
		ESCALANDO,
		LEVANTANDOSE_PARA_USAR_GARFIO,
		PAUSADO_EN_GARFIO,
		CAYENDO,
		RECOLOCANDO_EL_GARFIO,
		SUBIENDO_PARA_MIRAR,
		ESPERANDO_ANIMACION,
		MIRANDO_POR_GARFIO,
		LEVANTANDOSE_PARA_DESCOLGAR_GARFIO,
		ESPERANDO_PARA_RETORNAR_CAMARA
	}

	/// <summary>
	/// World collision line that stands for the stretched cable. GestionaOrdenPonGarfio or
	/// Run_RecolocandoElGarfio creates it, and SoltarCableGarfio removes it from the world.
	/// </summary>
	private CLineaColision m_pLineaColision;
	private TEstado m_Estado;
	/// <summary>
	/// Scene the character was in at the last check during a climb. Run_Escalando compares it with
	/// the current scene to detect a crossing.
	/// </summary>
	private int m_iEscenarioInicio;
	/// <summary>
	/// True from the moment a cable line is laid until SoltarCableGarfio removes it;
	/// IniciaDesactivacion reads it to decide whether a cable must still be dropped.
	/// </summary>
	private bool m_bCableTendido;
	/// <summary>
	/// Lets LanzaGancho run its world call once per activation, whether the call comes from the
	/// animation mark or from IniciaDesactivacion.
	/// </summary>
	private bool m_bGanchoLanzado;
	private CBicho m_pGarfio;
	private CBicho m_pVentana;
	private TPared m_pPared;

	/// <summary>
	/// Index returned by the dramatic window manager, kept so the same window can be released
	/// later; meaningful only while m_bConVentanaDramatica is true.
	/// </summary>
	private int m_iVentana;
	private bool m_bConVentanaDramatica;

	/// <summary>
	/// Set by MSG_FIN_OPERACION_GANCHO and polled in ESPERANDO_PARA_RETORNAR_CAMARA.
	/// </summary>
	private bool m_bLlegoMensaje;

	/// <summary>
	/// First cable point. For wall orders it also receives the clicked wall position, which is
	/// passed to the world's hang and unhang calls.
	/// </summary>
	private TDescriptorPosicion m_DescPosPunto1 = new TDescriptorPosicion();
	private TDescriptorPosicion m_DescPosPunto2 = new TDescriptorPosicion();
	/// <summary>
	/// Access point chosen for a wall order; the hook leaves the inventory here.
	/// </summary>
	private TDescriptorPosicion m_DescPosSoltarGarfio = new TDescriptorPosicion();

	/// <summary>
	/// m_bDestinoVentana and m_bColgarGancho together select which of the four hang/unhang routines
	/// LanzaGancho calls. m_bColgarGancho also selects the animation in GetSecuencia.
	/// </summary>
	private bool m_bDestinoVentana;
	private bool m_bColgarGancho;

	public CAUUsarGarfio()
	{
		BorraVars();
	}
	//---------------------------------------------------------------
	public override void End()
	{
		// Teardown is skipped when IsOk is false; otherwise fields are cleared only after
		// base.End.
		if (IsOk())
		{
			LiberaVars();

			base.End();
			BorraVars();
		}
	}
	//---------------------------------------------------------------
	public override int Init(CMsb pMsb)
	{
		// Fields are reset before the base initialises, so a reused instance starts from INACTIVO.
		BorraVars();
		return base.Init(pMsb);
	}
	//---------------------------------------------------------------
	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		return base.Attach(pBicho, pComporUsuario);
	}
	//---------------------------------------------------------------
	public override void Run()
	{
		// Per-frame step. States without a case only reach base.Run.
		switch(m_Estado)
		{
		case TEstado.YENDO_A_PRIMER_PUNTO:
			Run_YendoAPrimerPunto();
			break;
		case TEstado.YENDO_A_COLGAR_GARFIO:
			Run_YendoAColgarGarfio();
			break;
		case TEstado.YENDO_A_DESCOLGAR_GARFIO:
			Run_YendoADescolgarGarfio();
			break;
		case TEstado.YENDO_A_USAR_GARFIO:
			Run_YendoAUsarGarfio();
			break;
		case TEstado.COLOCANDO_GARFIO_ENTRE_2_PUNTOS:
			Run_ColocandoGarfioEntre2Puntos();
			break;
		case TEstado.ENGANCHANDO_GARFIO:
			Run_EnganchandoGarfio();
			break;
		case TEstado.AGARRANDOSE_PARA_SUBIR:
			Run_AgarrandoseParaSubir();
			break;
		case TEstado.ESCALANDO:
			Run_Escalando();
			break;
		case TEstado.LEVANTANDOSE_PARA_USAR_GARFIO:
			Run_LevantandoseParaUsarGarfio();
			break;
		case TEstado.CAYENDO:
			Run_Cayendo();
			break;
		case TEstado.RECOLOCANDO_EL_GARFIO:
			Run_RecolocandoElGarfio();
			break;
		case TEstado.SUBIENDO_PARA_MIRAR:
			Run_SubiendoParaMirar();
			break;
		case TEstado.ESPERANDO_ANIMACION:
			Run_EsperandoAnimacion();
			break;
		case TEstado.LEVANTANDOSE_PARA_DESCOLGAR_GARFIO:
			Run_LevantandoseParaDescolgarGarfio();
			break;
		case TEstado.ESPERANDO_PARA_RETORNAR_CAMARA:
			Run_EsperandoParaRetornarCamaraDespuesDeLaDescolgacion();
			break;
		}

		// base.Run is called every frame after the state step, including frames where that step
		// ended the action.
		base.Run();
	}
	//---------------------------------------------------------------
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool bRet=true;
		// Every listed verb returns true, even when its handler does nothing in the current state;
		// only unlisted verbs return false.
		switch( pOrdenUsuario.m_Verbo )
		{
		case TOrdenUsuario.Verbo.Val.V_PON_GARFIO:
			GestionaOrdenPonGarfio(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_CUELGA_GARFIO_DE_VENTANA:
			GestionaOrdenCuelgaGarfioDeVentana(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESCUELGA_GARFIO_DE_VENTANA:
			GestionaOrdenDescuelgaGarfioDeVentana(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_CUELGA_GARFIO_DE_PARED:
			GestionaOrdenCuelgaGarfioDePared(pOrdenUsuario);
			// The clicked wall position is stored after the handler runs. CuelgaGarfioEnPared and
			// DescuelgaGarfioEnPared pass it to the world.
			m_DescPosPunto1.Posicion=pOrdenUsuario.u.InfoPared.Pos.Posicion;
			break;
		case TOrdenUsuario.Verbo.Val.V_ANULA_TENDER_CABLE_GARFIO:
			GestionaOrdenAnulaTenderCableGarfio(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_GUARDA_PRIMERA_POSICION_CABLE_GARFIO:
			GestionaOrdenIrPrimerPunto(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_MIRAR_POR_VENTANA_DESDE_GARFIO:
			GestionaOrdenMirarPorVentanaDesdeGarfio();
			break;
		case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO:
			GestionaOrdenCuelatePorTransferAsomado();
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE:
			// When the scene being looked into is not shown with the subjective camera, the camera
			// is restored. Otherwise a held dramatic window is released, and its flag is cleared
			// so no later path releases it again.
			if( !Globals.g_pMundo.GetDescEscenario(m_pBicho.GetEscenarioAlQueMiroPorGancho()).MirarConCamaraSubjetiva() )
			{
				Misc.GestionaCamaraAlDejarDeAsomarAGancho(m_pBicho,m_pGarfio);
			}
			else if( m_bConVentanaDramatica)
			{
				Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
				m_bConVentanaDramatica=false;
			}
			m_pBicho.QuitaDelGancho();
			IniciaDesactivacion();
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_GARFIO:
			GestionaOrdenUsarGarfio(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA_GARFIO:
			// Pause applies only while physically climbing the hook. While still walking to the
			// hook or standing up, it cancels the action. When already paused (or idle on the
			// rope), it makes the character let go and fall. Otherwise it stops the motor and
			// pauses. Two pauses in a row therefore first pause the climb and then drop the
			// character.
			if(m_pBicho.GetEstadoFisico()==CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO)
			{
				if( m_Estado==TEstado.YENDO_A_USAR_GARFIO ||
					m_Estado==TEstado.LEVANTANDOSE_PARA_USAR_GARFIO )
				{
					IniciaDesactivacion();
				}
				else if(m_Estado==TEstado.PAUSADO_EN_GARFIO ||
						m_Estado==TEstado.INACTIVO)
				{
					m_pBicho.GetMotor().DejaDeEscalarGancho();
					m_Estado=TEstado.CAYENDO;
					PlaySonidoESA(m_pBicho,TTiposSonidos.TS_ORDEN_CUMPLIDA);
				}
				else
				{
					m_pBicho.GetMotor().Para();
					m_Estado=TEstado.PAUSADO_EN_GARFIO;
					PlaySonidoESA(m_pBicho,TTiposSonidos.TS_ORDEN_CUMPLIDA);
				}
			}
			break;
		case TOrdenUsuario.Verbo.Val.V_SUBE_GARFIO:
			// Only from climbing, paused or idle-on-rope states. The hook is re-read from the
			// motor because an action started by this order may have m_pGarfio null.
			// m_iEscenarioInicio is reset so Run_Escalando reacts only to later scene crossings.
			if(m_pBicho.GetEstadoFisico()==CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO)
			{
				switch(m_Estado)
				{
				case TEstado.ESCALANDO:
				case TEstado.PAUSADO_EN_GARFIO:
				case TEstado.INACTIVO:
					m_iEscenarioInicio=m_pBicho.m_nEscenario;
					m_pBicho.GetMotor().SubePorGancho();
					m_Estado=TEstado.ESCALANDO;
					m_pGarfio=m_pBicho.GetMotor().GetGarfio();
					PonerEfectoAfirmacion(m_pBicho,TTiposSonidos.TS_EMPEZAR);
					break;
				}
			}
			break;
		case TOrdenUsuario.Verbo.Val.V_BAJA_GARFIO:
			// Same preparation as V_SUBE_GARFIO, with the motor climbing down instead.
			if(m_pBicho.GetEstadoFisico()==CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO)
			{
				switch(m_Estado)
				{
				case TEstado.ESCALANDO:
				case TEstado.PAUSADO_EN_GARFIO:
				case TEstado.INACTIVO:
					m_iEscenarioInicio=m_pBicho.m_nEscenario;
					m_pBicho.GetMotor().BajaPorGancho();
					m_Estado=TEstado.ESCALANDO;
					m_pGarfio=m_pBicho.GetMotor().GetGarfio();
					PonerEfectoAfirmacion(m_pBicho,TTiposSonidos.TS_EMPEZAR);
					break;
				}
			}
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
			// While rising to peek, the stop order leaves the character hanging in the paused
			// state; in any other state it ends the action.
			if(m_Estado==TEstado.SUBIENDO_PARA_MIRAR)
			{
				m_pBicho.GetMotor().Para();
				m_Estado=TEstado.PAUSADO_EN_GARFIO;
			}
			else
			{
				IniciaDesactivacion();
			}
			break;
		case TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA:
			// Accepted with no effect, so it still returns true.
			break;
		default:
			bRet=false;
			break;
		}

		return bRet;
	}
	//---------------------------------------------------------------
	public override bool	RecibeMensaje(int iMensaje, object objParam)
	{
		bool bRet=true;

		// MSG_FIN_OPERACION_GANCHO only sets a flag; the waiting state consumes it on its next
		// Run.
		switch((TMensaje)iMensaje)
		{
		case TMensaje.MSG_FIN_OPERACION_GANCHO:
			m_bLlegoMensaje=true;
			bRet=true;
			break;
		// On exhaustion, a character on the rope (climbing, paused or peeking) lets go, and
		// CAYENDO waits for the motor; peeking releases the dramatic window first. A character
		// holding a stretched cable drops it, and the hook goes to the ground at its feet. Other
		// states ignore the message.
		case TMensaje.MSG_ESFUERZO_AGOTADO:
			switch(m_Estado)
			{
			case TEstado.MIRANDO_POR_GARFIO:
				if( m_bConVentanaDramatica )
				{
					Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
					m_bConVentanaDramatica=false;
				}
				m_pBicho.GetMotor().DejaDeEscalarGancho();
				m_Estado=TEstado.CAYENDO;
				break;
			case TEstado.ESCALANDO:
			case TEstado.PAUSADO_EN_GARFIO:
				m_pBicho.GetMotor().DejaDeEscalarGancho();
				m_Estado=TEstado.CAYENDO;
				break;
			case TEstado.SUJETANDO_CABLE_GARFIO:
				SoltarCableGarfio(true);
				IniciaDesactivacion();
				break;
			default:
				break;
			}
			break;
		default:
			bRet=false;
			break;
		}
		// Because of the short-circuit ||, base.RecibeMensaje is asked only when this class did
		// not handle the message.
		return bRet || base.RecibeMensaje(iMensaje, objParam);
	}
	//---------------------------------------------------------------
	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		// Activation by order is the same as receiving the order, since each order handler sets
		// its own starting state.
		RecibeOrdenUsuario(pOrdenUsuario);
	}
	//---------------------------------------------------------------
	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo=TMotivoDesactivacion.FIN_ACCION)
	{
		// Movement and animation are stopped first so no poll continues the action.
		m_pComporUsuario.Para();
		m_pComporUsuario.QuitaSecuencia();

		if( m_bCableTendido )
		{
			SoltarCableGarfio(false);
		}
		// If the throwing animation was cut short before its time mark, the representative frames
		// are shown and the hook is thrown anyway, so an order that reached ENGANCHANDO_GARFIO
		// still takes effect. This must come before BorraVars, which clears the hook, window, wall
		// and positions that LanzaGancho needs.
		if(!m_bGanchoLanzado && m_Estado==TEstado.ENGANCHANDO_GARFIO)
		{
			m_pComporUsuario.ActivaFramesRepresentativos(GetSecuencia());
			LanzaGancho();
		}

		// Whichever path ends here, the hook is no longer held back from transfer.
		if(m_pGarfio != null)
		{
			m_pGarfio.SetNoTransferiblePorUso(false);
		}
		BorraVars();
	}
	//---------------------------------------------------------------
	public override bool CompruebaEstasActiva()
	{
		// Active in every state except INACTIVO, including the waiting states that change only on
		// orders.
		return m_Estado!=TEstado.INACTIVO;
	}
	//---------------------------------------------------------------
	public override bool CompruebaPuedesSerDesactivada()
	{
		return true;
	}
	//---------------------------------------------------------------
	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_USAR_GARFIO;
	}
	//---------------------------------------------------------------
	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		base.RellenaInfoAliado(pInfoAliado);
		// Flags come from the inventory, the stored points and the current state. While peeking,
		// the hook is also exposed as the object being looked through.
		if( m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_GANCHO) != null)
		{
			pInfoAliado.FlagsLleva.SetFlagNum(57u);
		}
		if(m_DescPosPunto1.pSector!=null)
		{
			pInfoAliado.FlagsGenerales2.Set(2048u);
		}
		if(m_DescPosPunto2.pSector!=null)
		{
			pInfoAliado.FlagsGenerales2.Set(4096u);
		}
		switch(m_Estado)
		{
		case TEstado.SUJETANDO_CABLE_GARFIO:
			pInfoAliado.FlagsGenerales2.Set(16384u);
			pInfoAliado.FlagsGenerales2.Set(131072u);
			break;
		case TEstado.COLOCANDO_GARFIO_ENTRE_2_PUNTOS:
			pInfoAliado.FlagsGenerales2.Set(131072u);
			break;
		case TEstado.ESPERANDO_POR_SEGUNDO_PUNTO:
			pInfoAliado.FlagsGenerales2.Set(16384u);
			break;
		case TEstado.MIRANDO_POR_GARFIO:
			pInfoAliado.pTransferPorElQueCotilleo=m_pGarfio;
			break;
		}
		pInfoAliado.FlagsPuedeUsar.Set(1073741824u);
	}
	//---------------------------------------------------------------
	public override int Serialise(ISavRW _pRW)
	{
		// Reading first clears all fields, so anything not stored returns at its reset value.
		// These fields follow the base data in one fixed order, and the state is stored as a byte,
		// so adding or reordering lines changes the save layout.
		if ( _pRW.IsReading() )
		{
			BorraVars();
		}
		base.Serialise(_pRW);
		if (IsOk())
		{
			m_pLineaColision = _pRW.savPtr(m_pLineaColision);
			m_Estado = (TEstado)(_pRW.savType((byte)m_Estado));
			m_iEscenarioInicio = _pRW.savType(m_iEscenarioInicio);
			m_bCableTendido = _pRW.savType(m_bCableTendido);
			m_bGanchoLanzado = _pRW.savType(m_bGanchoLanzado);
			m_pGarfio = _pRW.savPtr(m_pGarfio);
			m_pPared = _pRW.savPtr(m_pPared);
			m_pVentana = _pRW.savPtr(m_pVentana);
			m_DescPosPunto1.Serialise ( _pRW );
			m_DescPosPunto2.Serialise ( _pRW );
			m_DescPosSoltarGarfio.Serialise ( _pRW );
			m_iVentana = _pRW.savType ( m_iVentana );
			m_bConVentanaDramatica = _pRW.savType ( m_bConVentanaDramatica );
			m_bLlegoMensaje = _pRW.savType( m_bLlegoMensaje);
			m_bDestinoVentana = _pRW.savType(m_bDestinoVentana);
			m_bColgarGancho = _pRW.savType(m_bColgarGancho);
		}
		return 0;
	}
	//---------------------------------------------------------------
	private void Run_YendoAPrimerPunto()
	{
		// On arrival at the first point, the action idles until a V_PON_GARFIO order supplies the
		// second point; a failed walk ends the action.
		switch(m_pComporUsuario.GetEstadoMovimiento())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			m_Estado=TEstado.ESPERANDO_POR_SEGUNDO_PUNTO;
			break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			IniciaDesactivacion();
			break;
		}
	}
	//---------------------------------------------------------------
	private void Run_ColocandoGarfioEntre2Puntos()
	{
		// While the motor walks the character out with the cable, the line is stretched each frame
		// from the first point to the character, both ends raised by ALTURA_CABLE_GARFIO. On
		// success the character holds the cable, and SetApartable(false) stays in force until
		// SoltarCableGarfio sets it back. On failure the cable is dropped before deactivating.
		switch(m_pBicho.GetMotor().GetEstado())
		{
		case CMotor.TEstado.ST_CUMPLIDO:
			m_Estado=TEstado.SUJETANDO_CABLE_GARFIO;
			m_pBicho.SetApartable(false);
			break;
		case CMotor.TEstado.ST_EJECUTANDO:
			if(m_pLineaColision!=null)
			{
				// Copies are raised, so the stored first point and the character's own descriptor
				// keep their ground height.
				TDescriptorPosicion DescPos = new TDescriptorPosicion( m_DescPosPunto1 );
				DescPos.Posicion.z += ALTURA_CABLE_GARFIO;
				TDescriptorPosicion DescBicho = new TDescriptorPosicion( m_pBicho.GetDescPos_INSTANCE() );
				DescBicho.Posicion.z += ALTURA_CABLE_GARFIO;
				m_pLineaColision.ModificaPosiciones(DescPos.Posicion,DescBicho.Posicion, m_pBicho.m_nEscenario);
			}
			break;
		case CMotor.TEstado.ST_FALLADO:
			SoltarCableGarfio(false);
			IniciaDesactivacion();
			break;
		}
	}
	//---------------------------------------------------------------
	private void Run_YendoAColgarGarfio()
	{
		// On arrival, a standing character starts the throwing sequence. A crouched one starts
		// none here; if no animation is then running, Run_EnganchandoGarfio takes its default
		// branch, and IniciaDesactivacion throws the hook.
		switch(m_pComporUsuario.GetEstadoMovimiento())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			if(!m_pBicho.EstaAgachado())
			{
				m_pComporUsuario.PonSecuencia(GetSecuencia());
			}
			m_Estado=TEstado.ENGANCHANDO_GARFIO;
			break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			IniciaDesactivacion();
			break;
		}
	}
	//---------------------------------------------------------------
	private void Run_EnganchandoGarfio()
	{
		// While the sequence plays, the hook is thrown once DeboLanzar reports the moment. When
		// the sequence ends or is removed the action deactivates, and IniciaDesactivacion throws
		// the hook if the mark was never reached.
		switch(m_pComporUsuario.GetEstadoAnim())
		{
		case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
			if( DeboLanzar() )
			{
				if( !m_bGanchoLanzado)
				{
					LanzaGancho();
				}
			}
			break;
		case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
		case CGestorAnimPeaton.TEstadoEjecucion.STE_SEC_QUITADA:
		default:
			IniciaDesactivacion();
			break;
		}
	}
	//---------------------------------------------------------------
	private void Run_YendoAUsarGarfio()
	{
		// The hook is re-checked every frame; if it was unhung or became unusable during the walk,
		// the action ends.
		CGestorMovimiento.TEstadoEjec EstadoMov=m_pComporUsuario.GetEstadoMovimiento();
		TInfoGancho pInfoGarfio=(m_pGarfio!=null)?(TInfoGancho)m_pGarfio.GetInfoEspecial():null;
		if( m_pGarfio !=null && pInfoGarfio!=null && pInfoGarfio.EstaColgado() && pInfoGarfio.PuedeSerUsado() )
		{
			switch(EstadoMov)
			{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				// A window hook always starts with the grip step. For a wall hook, the Dist2Vector
				// values from the low and high points decide: with a low-point distance of 10
				// against a high-point distance of 400 the character grips first, otherwise it
				// goes straight to ESCALANDO.
				if(!m_pBicho.EstaAgachado())
				{
					m_iEscenarioInicio = m_pBicho.m_nEscenario;
					m_pBicho.GetMotor().EscalaGancho(m_pGarfio,false);
					if( pInfoGarfio.EstaColgadoAVentana() )
					{
						m_Estado=TEstado.AGARRANDOSE_PARA_SUBIR;
					}
					else
					{
						if(GlobalMembers.Dist2Vector(pInfoGarfio.GetPuntoBajo(),m_pBicho.GetPos()) < GlobalMembers.Dist2Vector(pInfoGarfio.GetPuntoAlto(),m_pBicho.GetPos()))
						{
							m_Estado=TEstado.AGARRANDOSE_PARA_SUBIR;
						}
						else
						{
							m_Estado=TEstado.ESCALANDO;
						}
					}
				}
				else
				{
					// A crouched character stands up through the logical state change, and
					// Run_LevantandoseParaUsarGarfio repeats these checks afterwards.
					m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
					m_Estado=TEstado.LEVANTANDOSE_PARA_USAR_GARFIO;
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
	//---------------------------------------------------------------
	private void Run_AgarrandoseParaSubir()
	{
		// After the grip completes, the hook is checked again before SubePorGancho, since it may
		// have been unhung meanwhile.
		switch(m_pBicho.GetMotor().GetEstado())
		{
		case CMotor.TEstado.ST_CUMPLIDO:
			TInfoGancho pInfoGarfio = (m_pGarfio != null)?(TInfoGancho)m_pGarfio.GetInfoEspecial():null;
			if( m_pGarfio != null && pInfoGarfio!=null && pInfoGarfio.EstaColgado() && pInfoGarfio.PuedeSerUsado() )
			{
				m_pBicho.GetMotor().SubePorGancho();
				m_Estado=TEstado.ESCALANDO;
			}
			else
			{
				IniciaDesactivacion();
			}
			break;
		case CMotor.TEstado.ST_FALLADO:
			IniciaDesactivacion();
			break;
		}
	}
	//---------------------------------------------------------------
	private void Run_Escalando()
	{
		// The motor runs the climb; this step only follows scene crossings and ends the action
		// when the motor finishes or fails.
		CMotor.TEstado EstadoMov=m_pBicho.GetMotor().GetEstado();
		CGestorVentanasVisor pGestVis=Globals.g_pJuego.GetGestorVentanasVisor();
		CVentanaVisorMundo pVisMundo=pGestVis.GetVisorMundoSeleccionado();
		// Crossing into another scene moves the camera along; the new scene is stored so the
		// camera change happens once per crossing.
		if(m_pBicho.m_nEscenario != m_iEscenarioInicio)
		{
			m_iEscenarioInicio = m_pBicho.m_nEscenario;
			Misc.GestionaCamaraAlTransferir(m_pBicho,m_pGarfio,false);
		}

		switch(EstadoMov)
		{
		case CMotor.TEstado.ST_CUMPLIDO:
			IniciaDesactivacion();
			break;
		case CMotor.TEstado.ST_FALLADO:
			IniciaDesactivacion();
			break;
		}
	}
	//---------------------------------------------------------------
	private void Run_LevantandoseParaUsarGarfio()
	{
		// Once standing, the start choice matches Run_YendoAUsarGarfio. If the hook is gone or
		// unusable, it moves to ESCALANDO without starting a climb, and Run_Escalando ends the
		// action at the next completed or failed motor state.
		TInfoGancho pInfoGarfio;
		pInfoGarfio=(m_pGarfio!=null)?(TInfoGancho)m_pGarfio.GetInfoEspecial():null;
		switch(m_pComporUsuario.GetEstadoMovimiento())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			if(m_pGarfio!=null && pInfoGarfio!=null && pInfoGarfio.EstaColgado())
			{
				if( pInfoGarfio.PuedeSerUsado() )
				{
					m_iEscenarioInicio = m_pBicho.m_nEscenario;
					m_pBicho.GetMotor().EscalaGancho(m_pGarfio,false);

					if( pInfoGarfio.EstaColgadoAVentana() )
					{
						m_Estado=TEstado.AGARRANDOSE_PARA_SUBIR;
					}
					else
					{
						if(GlobalMembers.Dist2Vector(pInfoGarfio.GetPuntoBajo(),m_pBicho.GetPos()) < GlobalMembers.Dist2Vector(pInfoGarfio.GetPuntoAlto(),m_pBicho.GetPos()))
						{
							m_Estado=TEstado.AGARRANDOSE_PARA_SUBIR;
						}
						else
						{
							m_Estado=TEstado.ESCALANDO;
						}
					}
				}
				else
				{
					m_Estado=TEstado.ESCALANDO;
				}
			}
			else
			{
				m_Estado=TEstado.ESCALANDO;
			}
			break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			IniciaDesactivacion();
			break;
		}
	}
	//---------------------------------------------------------------
	private void Run_Cayendo()
	{
		// Waits while the motor runs the fall; once it stops, own initiative is switched off and
		// the action ends.
		if(m_pBicho.GetMotor().GetEstado()!=CMotor.TEstado.ST_EJECUTANDO)
		{
			m_pComporUsuario.ActivaIniciativaPropia(false);
			IniciaDesactivacion();
		}
	}
	//---------------------------------------------------------------
	private void Run_RecolocandoElGarfio()
	{
		// Back at the first point, the cable is laid again as in GestionaOrdenPonGarfio. Here the
		// line is created at the unraised first point, and the first
		// COLOCANDO_GARFIO_ENTRE_2_PUNTOS update rewrites both ends with the height offset.
		switch(m_pComporUsuario.GetEstadoMovimiento())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			m_pLineaColision=Globals.g_pMundo.InsertarLineaColisionEnMundoYDevolver();
			if(m_pLineaColision!=null)
			{
				m_pLineaColision.ModificaPosiciones(m_DescPosPunto1.Posicion,m_DescPosPunto1.Posicion, m_pBicho.m_nEscenario);
				m_pLineaColision.SetRepresentacion(1, false);
				m_pLineaColision.SetActiva(true, false);
			}
			// The motor receives the second point first and the first point second, the same order
			// as in GestionaOrdenPonGarfio.
			m_pBicho.GetMotor().MueveteConCableGarfio(m_DescPosPunto2,m_DescPosPunto1);
			m_Estado=TEstado.COLOCANDO_GARFIO_ENTRE_2_PUNTOS;
			m_bCableTendido=true;
			TInfoGancho pInfoGarfio=(TInfoGancho)m_pGarfio.GetInfoEspecial();
			if(pInfoGarfio!=null)
			{
				pInfoGarfio.SetEstaSiendoUsadoComoTrampa(true);
			}
			break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			IniciaDesactivacion();
			break;
		}
	}
	//---------------------------------------------------------------
	private void Run_SubiendoParaMirar()
	{
		// When the character has climbed into position, sequence 221 is played if the character
		// has it, and the peek starts from ESPERANDO_ANIMACION; without it, the peek starts at
		// once.
		switch(m_pBicho.GetMotor().GetEstado())
		{
		case CMotor.TEstado.ST_CUMPLIDO:
			if(m_pBicho.Anim_TieneSecuencia(221))
			{
				m_pComporUsuario.PonSecuencia(221);
				m_Estado=TEstado.ESPERANDO_ANIMACION;
			}
			else
			{
				MiraPorGarfio();
				m_Estado=TEstado.MIRANDO_POR_GARFIO;
			}
			break;
		case CMotor.TEstado.ST_FALLADO:
			IniciaDesactivacion();
			break;
		}
	}
	//---------------------------------------------------------------
	private void Run_EsperandoAnimacion()
	{
		// The peek starts at the sequence's time mark if it has one. An ended or removed sequence
		// also starts it, so this state cannot stay stuck.
		switch(m_pComporUsuario.GetEstadoAnim())
		{
		case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
			if(m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(221))
			{
				if(m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(221,null))
				{
					MiraPorGarfio();
					m_Estado=TEstado.MIRANDO_POR_GARFIO;
				}
			}
			break;
		case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
		case CGestorAnimPeaton.TEstadoEjecucion.STE_SEC_QUITADA:
		default:
			MiraPorGarfio();
			m_Estado=TEstado.MIRANDO_POR_GARFIO;
			break;
		}
	}
	//---------------------------------------------------------------
	private void Run_YendoADescolgarGarfio()
	{
		// Unhanging also goes through ENGANCHANDO_GARFIO. Because m_bColgarGancho is false,
		// GetSecuencia and LanzaGancho pick the unhang variants. A crouched character stands up
		// first.
		switch(m_pComporUsuario.GetEstadoMovimiento())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			if(!m_pBicho.EstaAgachado())
			{
				m_pComporUsuario.PonSecuencia(GetSecuencia());
				m_Estado=TEstado.ENGANCHANDO_GARFIO;
			}
			else
			{
				m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
				m_Estado=TEstado.LEVANTANDOSE_PARA_DESCOLGAR_GARFIO;
			}
			break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			IniciaDesactivacion();
			break;
		}
	}
	//---------------------------------------------------------------
	private void Run_LevantandoseParaDescolgarGarfio()
	{
		// Only the completed case is handled; any other movement state keeps waiting here.
		switch(m_pComporUsuario.GetEstadoMovimiento())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			m_pComporUsuario.PonSecuencia(GetSecuencia());
			m_Estado=TEstado.ENGANCHANDO_GARFIO;
			break;
		}
	}
	//---------------------------------------------------------------
	private void Run_EsperandoParaRetornarCamaraDespuesDeLaDescolgacion()
	{
		// Waits for MSG_FIN_OPERACION_GANCHO. If the character is the active one and the selected
		// viewer shows a scene other than the character's, the window view set up by
		// CambiaDeCamaraParaMostrarLaDescolgacion is undone before ending.
		if(m_bLlegoMensaje)
		{
			if( m_pVentana!=null )
			{
				if(Misc.TestBichoEsElActivo(m_pBicho))
				{
					if(Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario()!=m_pBicho.m_nEscenario)
					{
						m_pBicho.SetMirandoPorVentana(m_pVentana,false);
						Misc.GestionaCamaraAlDejarDeAsomarAVentana(m_pBicho,m_pVentana);
						m_pBicho.QuitaDeLaVentana();
					}
				}
			}
			IniciaDesactivacion();
		}
	}
	//---------------------------------------------------------------
	private void GestionaOrdenPonGarfio( TOrdenUsuario pOrdenUsuario )
	{
		// Needs the hook stored by GestionaOrdenIrPrimerPunto. With the character waiting at the
		// first point, a zero-length line is created at the raised first point, and the motor
		// starts laying the cable between the points. In any other state, such as holding an
		// already stretched cable, the current cable is dropped. The character then walks back to
		// the first point, and Run_RecolocandoElGarfio lays the cable again toward the new second
		// point.
		if(m_pGarfio!=null)
		{
			m_DescPosPunto2.Posicion=pOrdenUsuario.u.Pos.Posicion;
			m_DescPosPunto2.pSector=pOrdenUsuario.u.Pos.pSector;
			PonerEfectoAfirmacion(m_pBicho,TTiposSonidos.TS_EMPEZAR);
			if(m_Estado==TEstado.ESPERANDO_POR_SEGUNDO_PUNTO)
			{
				m_pLineaColision=Globals.g_pMundo.InsertarLineaColisionEnMundoYDevolver();
				if(m_pLineaColision!=null)
				{
					TDescriptorPosicion DescPos = new TDescriptorPosicion(m_DescPosPunto1);
					DescPos.Posicion.z += ALTURA_CABLE_GARFIO;
					m_pLineaColision.ModificaPosiciones(DescPos.Posicion,DescPos.Posicion, m_pBicho.m_nEscenario);
					m_pLineaColision.SetRepresentacion(1, false);
					m_pLineaColision.SetActiva(true, false);
				}
				m_pBicho.GetMotor().MueveteConCableGarfio(m_DescPosPunto2,m_DescPosPunto1);
				m_Estado=TEstado.COLOCANDO_GARFIO_ENTRE_2_PUNTOS;
				m_bCableTendido=true;
				TInfoGancho pInfoGarfio=(TInfoGancho)m_pGarfio.GetInfoEspecial();
				if(pInfoGarfio!=null)
				{
					// The hook is marked as a trap for as long as the cable lasts;
					// SoltarCableGarfio clears the mark.
					pInfoGarfio.SetEstaSiendoUsadoComoTrampa(true);
				}
			}
			else
			{
				SoltarCableGarfio(false);
				CGestorEstadosLogicos.TEstadoLogico EstadoLogicoVeteA=m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
				bool bCorriendoVeteA=(pOrdenUsuario.m_Modo==TOrdenUsuario.Modo.Val.CORRE);
				m_pComporUsuario.VeteAPunto(m_DescPosPunto1.Posicion,m_DescPosPunto1.pSector,bCorriendoVeteA,EstadoLogicoVeteA);
				m_Estado=TEstado.RECOLOCANDO_EL_GARFIO;
			}
		}
		else
		{
			PonerEfectoNegacion(m_pBicho,TTiposSonidos.TS_NEGACION);
			IniciaDesactivacion();
		}
	}
	//---------------------------------------------------------------
	private void GestionaOrdenAnulaTenderCableGarfio( TOrdenUsuario pOrdenUsuario )
	{
		// Stops whichever owner is moving the character: the motor while the cable is being laid,
		// otherwise the behaviour's own movement.
		if(m_Estado==TEstado.COLOCANDO_GARFIO_ENTRE_2_PUNTOS)
		{
			m_pBicho.GetMotor().Para();
		}
		else
		{
			m_pComporUsuario.Para();
		}
		if(m_bCableTendido)
		{
			SoltarCableGarfio(false);
		}
		IniciaDesactivacion();

	}
	//---------------------------------------------------------------
	private void GestionaOrdenCuelgaGarfioDeVentana( TOrdenUsuario pOrdenUsuario )
	{
		// Fails with a negation sound when GetBichoHabitaculoEnElQueEsta returns an object or no
		// hook is in the inventory. A zero return from VeteABicho counts as success, and the hook
		// is then held back from transfer until it is thrown or the action ends.
		m_pGarfio=m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_GANCHO);
		if(m_pBicho.GetBichoHabitaculoEnElQueEsta()==null && m_pGarfio!=null)
		{
			m_pVentana=pOrdenUsuario.u.pBicho;
			bool bPuedeCorrerHaciaDestino=(pOrdenUsuario.m_Modo==TOrdenUsuario.Modo.Val.CORRE);
			CGestorEstadosLogicos.TEstadoLogico EstadoLogicoMoverse=m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

			if(m_pComporUsuario.VeteABicho(m_pVentana,bPuedeCorrerHaciaDestino,EstadoLogicoMoverse,TTipoUso.USO_COLGAR_GANCHO_DE_VENTANA)==0)
			{
				PonerEfectoAfirmacion(m_pBicho,TTiposSonidos.TS_EMPEZAR);
				m_pGarfio.SetNoTransferiblePorUso( true );
				m_Estado=TEstado.YENDO_A_COLGAR_GARFIO;
				m_bDestinoVentana=true;
				m_bColgarGancho=true;
			}
			else
			{
				PonerEfectoNegacion(m_pBicho,TTiposSonidos.TS_NEGACION);
				IniciaDesactivacion();
			}
		}
		else
		{
			PonerEfectoNegacion(m_pBicho,TTiposSonidos.TS_NEGACION);
			IniciaDesactivacion();
		}
	}
	//---------------------------------------------------------------
	private void GestionaOrdenCuelgaGarfioDePared( TOrdenUsuario pOrdenUsuario )
	{
		// Computes both the hang and the unhang access points for the clicked wall spot and walks
		// to the one EligeCaminoMasCortoDeDosRutas picks. That index also decides the operation: 0
		// hangs and 1 unhangs, so an index of 1 makes LanzaGancho call DescuelgaGarfioEnPared even
		// though the order was to hang.
		m_pGarfio=m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_GANCHO);
		if(m_pBicho.GetBichoHabitaculoEnElQueEsta()==null && m_pGarfio!=null)
		{
			uint iIndiceCaminoElegido=0;
			bool bPuedeCorrerHaciaDestino=(pOrdenUsuario.m_Modo==TOrdenUsuario.Modo.Val.CORRE);
			CGestorEstadosLogicos.TEstadoLogico EstadoLogicoMoverse=m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			m_pPared=pOrdenUsuario.u.InfoPared.pPared;
            TDescriptorPosicion[] DescPosArray = Arrays.NewArray<TDescriptorPosicion>(2);
			Globals.g_pMundo.CalculaPuntoAccesoParaColgarGancho(m_pPared, pOrdenUsuario.u.InfoPared.Pos.Posicion, ref DescPosArray[0].Posicion, ref DescPosArray[0].pSector);
			Globals.g_pMundo.CalculaPuntoAccesoParaDescolgarGancho(m_pPared, pOrdenUsuario.u.InfoPared.Pos.Posicion, ref DescPosArray[1].Posicion, ref DescPosArray[1].pSector);
			if( m_pComporUsuario.EligeCaminoMasCortoDeDosRutas(DescPosArray[0],DescPosArray[1],EstadoLogicoMoverse,bPuedeCorrerHaciaDestino,ref iIndiceCaminoElegido)==0)
			{
				m_DescPosSoltarGarfio.Posicion = DescPosArray[iIndiceCaminoElegido].Posicion;
				m_DescPosSoltarGarfio.pSector = DescPosArray[iIndiceCaminoElegido].pSector;
				m_bColgarGancho=iIndiceCaminoElegido==0;
				m_bDestinoVentana=false;

				if(m_pComporUsuario.VeteAPunto(m_DescPosSoltarGarfio,bPuedeCorrerHaciaDestino,EstadoLogicoMoverse)==0)
				{
					PonerEfectoAfirmacion(m_pBicho,TTiposSonidos.TS_EMPEZAR);
					m_Estado=TEstado.YENDO_A_COLGAR_GARFIO;
					m_pGarfio.SetNoTransferiblePorUso( true );
				}
				else
				{
					PonerEfectoNegacion(m_pBicho,TTiposSonidos.TS_NEGACION);
					IniciaDesactivacion();
				}
			}
			else
			{
				PonerEfectoNegacion(m_pBicho,TTiposSonidos.TS_NEGACION);
				IniciaDesactivacion();
			}
		}
		else
		{
			IniciaDesactivacion();
			PonerEfectoNegacion(m_pBicho,TTiposSonidos.TS_NEGACION);
		}
	}
	//---------------------------------------------------------------
	private void GestionaOrdenDescuelgaGarfioDeVentana( TOrdenUsuario pOrdenUsuario )
	{
		// Like the window hang order, but with the unhang use type. m_bColgarGancho false routes
		// the throw to DescuelgaGarfioEnVentana.
		m_pGarfio=m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_GANCHO);
		if(m_pBicho.GetBichoHabitaculoEnElQueEsta()==null && m_pGarfio!=null)
		{
			m_pVentana=pOrdenUsuario.u.pBicho;
			bool bPuedeCorrerHaciaDestino=(pOrdenUsuario.m_Modo==TOrdenUsuario.Modo.Val.CORRE);
			CGestorEstadosLogicos.TEstadoLogico EstadoLogicoMoverse=m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

			if(m_pComporUsuario.VeteABicho(m_pVentana,bPuedeCorrerHaciaDestino,EstadoLogicoMoverse,TTipoUso.USO_DESENROLLAR_ESCALA_POR_VENTANA)==0)
			{
				PonerEfectoAfirmacion(m_pBicho,TTiposSonidos.TS_EMPEZAR);
				m_pGarfio.SetNoTransferiblePorUso( true );
				m_Estado=TEstado.YENDO_A_DESCOLGAR_GARFIO;
				m_bDestinoVentana=true;
				m_bColgarGancho=false;
			}
			else
			{
				PonerEfectoNegacion(m_pBicho,TTiposSonidos.TS_NEGACION);
				IniciaDesactivacion();
			}
		}
		else
		{
			PonerEfectoNegacion(m_pBicho,TTiposSonidos.TS_NEGACION);
			IniciaDesactivacion();
		}
	}
	//---------------------------------------------------------------
	private void GestionaOrdenUsarGarfio( TOrdenUsuario pOrdenUsuario )
	{
		// Ignored without a target hook, and ignored unless idle or already walking to a hook. A
		// new use order can therefore retarget an approach but not interrupt a climb.
		if(pOrdenUsuario.u.pBicho!=null)
		{
			if(m_Estado==TEstado.INACTIVO || m_Estado==TEstado.YENDO_A_USAR_GARFIO)
			{
				m_pComporUsuario.ActivaIniciativaPropia(true);
				bool bPuedeCorrerHaciaDestino=(pOrdenUsuario.m_Modo==TOrdenUsuario.Modo.Val.CORRE);
				m_pGarfio=pOrdenUsuario.u.pBicho;
				TInfoGancho pInfoGarfio=(TInfoGancho)m_pGarfio.GetInfoEspecial();
				TDescriptorPosicion[] DescPosArray = new TDescriptorPosicion[2];
				DescPosArray[0] = new TDescriptorPosicion();
				DescPosArray[1] = new TDescriptorPosicion();
				DescPosArray[0].Posicion = pInfoGarfio.GetPuntoBajo();
				DescPosArray[0].pSector = pInfoGarfio.GetSectorBajo();

				DescPosArray[1].Posicion = pInfoGarfio.GetPuntoAlto();
				DescPosArray[1].pSector = pInfoGarfio.GetSectorAlto();
				CGestorEstadosLogicos.TEstadoLogico EstadoLogicoMoverse=m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
				// A window hook is used from its low point only.
				if(pInfoGarfio.EstaColgadoAVentana())
				{
					if(m_pComporUsuario.VeteAPunto(DescPosArray[0],bPuedeCorrerHaciaDestino,EstadoLogicoMoverse)==0)
					{
						PonerEfectoAfirmacion(m_pBicho,TTiposSonidos.TS_EMPEZAR);
						m_Estado=TEstado.YENDO_A_USAR_GARFIO;
					}
					else
					{
						PonerEfectoNegacion(m_pBicho,TTiposSonidos.TS_NEGACION);
						IniciaDesactivacion();
					}
				}
				else
				{
					// For a wall hook the high point is always a candidate. The low point is added
					// only when the hook's height reaches the vertical span between its points:
					// with points at z=100 and z=300, GetAltura() must be at least 200, or only
					// the top is offered.
					TDescriptorPosicion[] DestinosDosRutas = Arrays.NewArray<TDescriptorPosicion>(2);
					DestinosDosRutas[0]=DescPosArray[1];
					int iNumDestinosEnPosibleUso=1;
					if(pInfoGarfio.GetAltura() >= pInfoGarfio.GetPuntoAlto().z-pInfoGarfio.GetPuntoBajo().z )
					{
						DestinosDosRutas[1]=DescPosArray[0];
						++iNumDestinosEnPosibleUso;
					}
					uint iIndiceCaminoElegido=0;
					if(m_pComporUsuario.EligeCaminoMasCorto(DestinosDosRutas,iNumDestinosEnPosibleUso,bPuedeCorrerHaciaDestino,ref iIndiceCaminoElegido,EstadoLogicoMoverse)==0)
					{
						PonerEfectoAfirmacion(m_pBicho,TTiposSonidos.TS_EMPEZAR);
						m_Estado=TEstado.YENDO_A_USAR_GARFIO;
					}
					else
					{
						IniciaDesactivacion();
						PonerEfectoNegacion(m_pBicho,TTiposSonidos.TS_NEGACION);
					}
				}
			}
		}
	}
	//---------------------------------------------------------------
	private void GestionaOrdenIrPrimerPunto( TOrdenUsuario pOrdenUsuario )
	{
		// Stores the hook and the first point and walks there. The hook stays held back from
		// transfer for the whole cable sequence.
		CBicho pGarfio=m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_GANCHO);
		if(pGarfio!=null)
		{
			m_pGarfio=pGarfio;
			m_DescPosPunto1.Posicion=pOrdenUsuario.u.Pos.Posicion;
			m_DescPosPunto1.pSector=pOrdenUsuario.u.Pos.pSector;
			PonerEfectoAfirmacion(m_pBicho,TTiposSonidos.TS_EMPEZAR);
			CGestorEstadosLogicos.TEstadoLogico EstadoLogicoVeteA=m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			bool bCorriendoVeteA=(pOrdenUsuario.m_Modo==TOrdenUsuario.Modo.Val.CORRE);
			m_pComporUsuario.VeteAPunto(m_DescPosPunto1.Posicion,m_DescPosPunto1.pSector,bCorriendoVeteA,EstadoLogicoVeteA);
			m_Estado=TEstado.YENDO_A_PRIMER_PUNTO;
			m_pGarfio.SetNoTransferiblePorUso(true );
		}
		else
		{
			PonerEfectoNegacion(m_pBicho,TTiposSonidos.TS_NEGACION);
			IniciaDesactivacion();
		}
	}
	//---------------------------------------------------------------
	private void GestionaOrdenCuelatePorTransferAsomado()
	{
		// The camera handling matches V_DEJA_DE_ASOMARTE. The character then climbs on through the
		// hook instead of backing out.
		if(!Globals.g_pMundo.GetDescEscenario(m_pBicho.GetEscenarioAlQueMiroPorGancho()).MirarConCamaraSubjetiva())
		{
			Misc.GestionaCamaraAlDejarDeAsomarAGancho(m_pBicho,m_pGarfio);
		}
		else if( m_bConVentanaDramatica)
		{
			Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iVentana);
			m_bConVentanaDramatica=false;
			m_pBicho.QuitaDelGancho();
		}
		m_pBicho.GetMotor().SubePorGancho();
		m_Estado=TEstado.ESCALANDO;
	}
	//---------------------------------------------------------------
	private void GestionaOrdenMirarPorVentanaDesdeGarfio()
	{
		// The hook comes from the motor, because the character is already on it and this order
		// carries no target.
		m_pGarfio=m_pBicho.GetMotor().GetGarfio();
		m_pBicho.GetMotor().SubeParaAsomarte();
		m_Estado=TEstado.SUBIENDO_PARA_MIRAR;
	}
	//---------------------------------------------------------------
	private void SoltarCableGarfio( bool bSacandoDeInventario )
	{
		// Does nothing without a line. Clearing m_bCableTendido keeps IniciaDesactivacion from
		// dropping the cable again. With bSacandoDeInventario, the hook is placed at the
		// character's position and scene and made transferable again.
		if( m_pLineaColision!=null)
		{
			Globals.g_pMundo.EliminarLineaColisionDeMundo(m_pLineaColision.GetId());
			m_bCableTendido=false;
			m_pBicho.GetMotor().SueltaCableGarfio();
			m_pBicho.SetApartable(true);
			TInfoGancho pInfoGarfio=(TInfoGancho)m_pGarfio.GetInfoEspecial();
			if(pInfoGarfio!=null)
			{
				pInfoGarfio.SetEstaSiendoUsadoComoTrampa(false);
			}
			if( bSacandoDeInventario )
			{
				m_pBicho.SacaDeInventarioEnPos(m_pGarfio,m_pBicho.GetPos(),m_pBicho.GetSector(),m_pBicho.m_nEscenario);
				m_pGarfio.SetNoTransferiblePorUso ( false );
			}
		}
	}
	//---------------------------------------------------------------
	private void CuelgaGarfioEnPared()
	{
		// The hook leaves the inventory at the chosen access point, in that point's scene. The
		// world then hangs it on the wall using the clicked wall position.
		m_pBicho.SacaDeInventarioEnPos(m_pGarfio,m_DescPosSoltarGarfio.Posicion,m_DescPosSoltarGarfio.pSector,m_DescPosSoltarGarfio.pSector.GetIndiceEscenario());
		m_pGarfio.SetNoTransferiblePorUso ( false );
		Globals.g_pMundo.CuelgaGanchoPorPared(m_pPared,m_pBicho,m_pGarfio,m_DescPosPunto1.Posicion);
	}
	//---------------------------------------------------------------
	private void CuelgaGarfioEnVentana()
	{
		m_pBicho.SacaDeInventarioEnPos(m_pGarfio,m_pBicho.GetPos(),m_pBicho.GetSector(),m_pBicho.m_nEscenario);
		m_pGarfio.SetNoTransferiblePorUso ( false );
		Globals.g_pMundo.CuelgaGanchoPorVentana(m_pBicho,m_pVentana,m_pGarfio);
	}
	//---------------------------------------------------------------
	private void DescuelgaGarfioEnVentana()
	{
		// The hook is dropped at the window's sibling. Without a sibling nothing happens here, and
		// the state stays ENGANCHANDO_GARFIO until the animation ends.
		CBicho pOtraVentana=((TInfoVentana)m_pVentana.GetInfoEspecial()).GetHermano();

		if(pOtraVentana!=null)
		{
			// The camera change comes before the world call; ESPERANDO_PARA_RETORNAR_CAMARA later
			// undoes it once MSG_FIN_OPERACION_GANCHO arrives.
			CambiaDeCamaraParaMostrarLaDescolgacion();
			m_pBicho.SacaDeInventarioEnPos(m_pGarfio,pOtraVentana.GetPos(),pOtraVentana.GetSector(),pOtraVentana.m_nEscenario);
			m_pGarfio.SetNoTransferiblePorUso ( false );
			Globals.g_pMundo.DescuelgaGanchoPorVentana(m_pBicho,pOtraVentana,m_pGarfio);
			m_Estado=TEstado.ESPERANDO_PARA_RETORNAR_CAMARA;
		}
	}
	//---------------------------------------------------------------
	private void DescuelgaGarfioEnPared()
	{
		m_pBicho.SacaDeInventarioEnPos(m_pGarfio,m_DescPosSoltarGarfio.Posicion,m_DescPosSoltarGarfio.pSector,m_DescPosSoltarGarfio.pSector.GetIndiceEscenario());
		m_pGarfio.SetNoTransferiblePorUso ( false );
		Globals.g_pMundo.DescuelgaGanchoPorPared(m_pPared,m_pBicho,m_pGarfio,m_DescPosPunto1.Posicion);
	}
	//---------------------------------------------------------------
	private bool DeboLanzar()
	{
		bool bRet=false;

		// A sequence with a time mark allows the throw only while at the mark. Without a mark, the
		// throw is allowed when the character lacks the sequence or the sequence has ended, so a
		// missing animation never blocks the throw.
		if(m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(GetSecuencia()))
		{
			bRet=m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(GetSecuencia(),null);
		}
		else
		{
			bRet=!m_pBicho.Anim_TieneSecuencia(GetSecuencia()) ||
				  m_pComporUsuario.GetEstadoAnim()==CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO;
		}
		return bRet;
	}
	//---------------------------------------------------------------
	private void LanzaGancho()
	{
		// Routes on m_bDestinoVentana and m_bColgarGancho to one of four world operations, then
		// marks the throw done whichever branch ran.
		if(!m_bGanchoLanzado)
		{
			if(m_bDestinoVentana)
			{
				if(m_bColgarGancho)
				{
					CuelgaGarfioEnVentana();
				}
				else
				{
					DescuelgaGarfioEnVentana();
				}
			}
			else
			{
				if(m_bColgarGancho)
				{
					CuelgaGarfioEnPared();
				}
				else
				{
					DescuelgaGarfioEnPared();
				}
			}
			m_bGanchoLanzado=true;
		}
	}
	//---------------------------------------------------------------
	private uint GetSecuencia()
	{
		uint iSecuencia;
		// Picks one of four sequence ids, by hang versus unhang and by crouched versus standing.
		if(m_bColgarGancho)
		{
			if(m_pBicho.EstaAgachado())
			{
				iSecuencia=756;

			}
			else
			{
				iSecuencia=755;

			}
		}
		else
		{
			if(m_pBicho.EstaAgachado())
			{
				iSecuencia=588;

			}
			else
			{
				iSecuencia=587;
			}
		}
		return iSecuencia;
	}
	//---------------------------------------------------------------
	private void MiraPorGarfio()
	{
		// With the subjective camera, the dramatic window index is kept in m_iVentana, and
		// m_bConVentanaDramatica tells the exit paths to release it. The other branch only moves
		// the camera, which the exit paths undo with GestionaCamaraAlDejarDeAsomarAGancho.
		m_pBicho.SetMirandoPorGancho(m_pGarfio,true);
		if(Globals.g_pMundo.GetDescEscenario(m_pBicho. GetEscenarioAlQueMiroPorGancho()).MirarConCamaraSubjetiva())
		{
			m_iVentana=Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica(m_pBicho,CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_COTILLEO,m_pGarfio);
			m_bConVentanaDramatica=true;
		}
		else
		{
			Misc.GestionaCamaraAlAsomarAGancho(m_pBicho,m_pGarfio);
		}
	}
	//---------------------------------------------------------------
	private void CambiaDeCamaraParaMostrarLaDescolgacion()
	{
		// Only for the active character: it is marked as looking through the window so the camera
		// moves there, then taken off the window.
		if(Misc.TestBichoEsElActivo(m_pBicho))
		{
			m_pBicho.SetMirandoPorVentana(m_pVentana,false);
			Misc.GestionaCamaraAlAsomarAVentana(m_pBicho,m_pVentana);
			m_pBicho.QuitaDeLaVentana();
		}
	}
	//---------------------------------------------------------------
	private void	BorraVars()
	{
		// Returns to INACTIVO and drops every target and position; m_bCableTendido, m_iVentana and
		// m_bConVentanaDramatica are not touched here.
		m_Estado=TEstado.INACTIVO;
		m_pLineaColision=null;
		m_iEscenarioInicio=0;
		m_pGarfio=null;
		m_pPared=null;
		m_pVentana=null;
		m_bGanchoLanzado=false;
		m_bLlegoMensaje=false;
		m_DescPosPunto1.DP_NULL();
		m_DescPosPunto2.DP_NULL();
		m_DescPosSoltarGarfio.DP_NULL();

		m_bDestinoVentana=false;
		m_bColgarGancho=false;
	}
	//---------------------------------------------------------------
	private void	LiberaVars()
	{
	}
}
