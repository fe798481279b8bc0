/*
 * Tracks one creature's health, death and the animations, sounds and world updates that go with
 * them. Init resets every field and so must come before Attach, which scales the creature's life,
 * and before LigaGestorMovimiento. A hit through RecibeImpacto works out a pending life and a
 * TModoMuerte and arms a delay. Each Run call counts that delay down, writes the pending life to
 * the creature and moves the internal state through PonEnEstado to hurt or dying. The per-state
 * Run handlers then advance dying to dead. The Entra* methods and SalDeMuerto apply the side
 * effects, and Serialise saves and restores the shared fields.
 */
using System;

public class CMuerte : ISavRWSerialise
{
	/// <summary>
	/// When false, dead bodies get one of the ANI_SACO files loaded in place of their usual look
	/// (see LanzaSecuencia and MeCarga); Init and BorraVars set it to true, no method here sets it
	/// to false, and it is saved by Serialise.
	/// </summary>
	private bool m_bMostrarCadaveres; // FFS cutre: Por defecto está a true

	/// <summary>
	/// It is written only when a hit brings the pending life to zero, and
	/// AsignaValorTrajeDespuesDeMuerte later looks it up in m_aRelacionMuerteTraje.
	/// </summary>
	private CImpacto.TTipoImpacto m_TipoUltimoImpacto; // Este campo sirve para buscar en la tabla de valores para los distintos tipos de impactos el daño que el cuerpo sufre con ese impacto.

	/// <summary>
	/// GetDatosImpacto picks one of these per hit; RunMuriendo uses it to choose how dying ends,
	/// and the SetSecuenciaActual* methods use it to choose sequence numbers. GetDatosImpacto never
	/// yields the three ARDIENDO_* variants, because the burning sub-case is kept apart in
	/// m_ModoMArdiendo.
	/// </summary>
	public enum TModoMuerte
	{
		M_NORMAL,
		M_DEGOLLADO,
		M_ESCALANDO,
		M_EN_POSTE,
		M_EN_ESCALA,
		M_EN_CABLE,
		M_EN_CANALON,
		M_CAYENDO,
		M_SALTANDO,
		M_EN_HABITACULO,
		M_NADANDO,
		M_BUCEANDO,
		M_GESTIONADA_POR_MOTOR,
		M_ARDIENDO,
		M_ARDIENDO_CON_MOVIMIENTO,
		M_ARDIENDO_ATADO,
		M_ARDIENDO_ATONTADO,
		M_DEGLUTIDO,
		M_ATONTADO,
		M_AMORDAZADO,
		M_CONGELADO,
		M_EN_PARACAIDAS,
		M_ELECTROCUTADO,
		M_AHOGADO
	}

	/// <summary>
	/// Keys into s_aRelacionMuerteSonido; each value selects a short list of sound identifiers that
	/// GetFliMuertoTabla hands out in turn.
	/// </summary>
	public enum TMiniMuerte
	{
		MM_SUBMARINA,
		MM_ARDIENDO_ALE,
		MM_ARDIENDO_JAPO,
		MM_NORMAL_ALE,
		MM_NORMAL_JAPO
	}

	/// <summary>
	/// Order status reported through GetEstado: EJECUTANDO while a hit, hurt or dying plays out,
	/// and CUMPLIDO on entering normal or dead.
	/// </summary>
	public enum TEstado
	{
		ST_INICIO,
		ST_SIN_HACER_NADA,
		ST_EJECUTANDO,
		ST_CUMPLIDO
	}

	/// <summary>
	/// GetSalud derives this from the creature's current and initial life, not from the internal
	/// state machine.
	/// </summary>
	public enum TEstadoSalud
	{
		STS_OK,
		STS_HERIDO,
		STS_MUERTO
	}

	/// <summary>
	/// Picked when a flamethrower hit starts the burning sequence, from whether the victim is
	/// stunned, gagged or free to move.
	/// </summary>
	private enum TModoMuerteArdiendo
	{
		MA_CON_MOVIMIENTO,
		MA_ATADO,
		MA_ATONTADO
	}

	/// <summary>
	/// Run dispatches on this value. It changes through PonEnEstado, except in MeCarga and
	/// InitVida, which write it directly without running the Entra* hooks.
	/// </summary>
	private enum TEstadoInterno
	{
		ST_NORMAL,
		ST_HERIDO,
		ST_MURIENDO,
		ST_MUERTO
	}

	/// <summary>
	/// Speed passed to VeAPunto when a burning victim runs off.
	/// </summary>
	public const float VEL_ARDIENDO = 5.5f;
	/// <summary>
	/// Length of the escape vector built in GetPosDestinoArdiendo.
	/// </summary>
	public const float DIST_CORRER_ARDIENDO = 150.0f;
	/// <summary>
	/// Fallback life when no other value is found, and also the divisor that turns a suit table
	/// value into a fraction in AsignaValorTrajeDespuesDeMuerte.
	/// </summary>
	public const int VIDA_POR_DEFECTO = 100;
	public const float ALTURA_COLISION_MUERTO = 10.0f;
	/// <summary>
	/// Run ticks a burning body keeps its flames after entering the dead state; with 30,
	/// RunMuerto's burn branch fires on the 31st call.
	/// </summary>
	public const int TIEMPO_ARDIENDO_EN_SUELO = 30;
	/// <summary>
	/// Run ticks after death before RunMuerto rewrites the visibility flags and moves the creature
	/// between world lists.
	/// </summary>
	public const int TIEMPO_CADAVER_RECIENTE = 50;

	/// <summary>
	/// QUEMADO is loaded when burning starts; the three SACO files replace the body when
	/// m_bMostrarCadaveres is false, picked by burned, undressed or plain.
	/// </summary>
	public const String ANI_QUEMADO = "QUEMADO.ANI";
	public const String ANI_SACO = "SACO.ANI";
	public const String ANI_SACO_QUEMADO = "SACOQUEMADO.ANI";
	public const String ANI_SACO_DESNUDO = "SACODESNUDO.ANI";

	/// <summary>
	/// True between Init and End; Serialise saves or loads the other fields only while it is set.
	/// </summary>
	private bool m_bOk;
	private CBicho m_pBicho;
	/// <summary>
	/// Optional movement manager; while it is null, pausing and stopping go to the creature's motor
	/// instead. The burning-with-movement path calls it without a null check.
	/// </summary>
	private CGestorMovimiento m_pGMov;

	private TEstadoInterno m_Estado;
	private TEstado m_EstadoOrden;
	private TModoMuerte m_ModoMuerte;
	private TModoMuerteArdiendo m_ModoMArdiendo;
	/// <summary>
	/// The m_iTimer* fields count Run ticks down through Expired or NotExpired; -1 means idle, and
	/// a timer fires once, on the tick it reads 0.
	/// </summary>
	private int m_iTimerGiro;
	private int m_iTimerAnim;
	private int m_iTimerImpacto;
	private int m_iTimerQuemandose;
	/// <summary>
	/// Life the creature will have once the pending hit is applied by RunImpacto. A value of 0
	/// marks a lethal hit, and the three-argument RecibeImpacto then ignores later hits.
	/// </summary>
	private int m_iVidaTrasImpacto;
	private int m_iTimerFlags;
	/// <summary>
	/// Starts true from BorraVars; the first RunMuerto pass that gets past the burn check places
	/// the body and clears it, so the placement happens once per reset.
	/// </summary>
	private bool m_bPonMuertoQuieto;
	/// <summary>
	/// Set when a body sinks or dies on a cable; RunMuerto uses it once to move the camera when the
	/// body is in an underwater sector.
	/// </summary>
	private bool m_bTransferirCamaraAlMorir;
	/// <summary>
	/// Sequence chosen by the last SetSecuenciaActual* call, or UInt32.MaxValue for none. After
	/// death it still holds the dying sequence until RunMuerto relaunches.
	/// </summary>
	private UInt32 m_uSecActual;
	/// <summary>
	/// Turn added to the creature's heading on each tick while m_iTimerGiro runs; set by
	/// InitCambiaAngulo.
	/// </summary>
	private TAngulo m_IncrAngGiroMientrasCae;
	/// <summary>
	/// Copy of the visibility flags taken in EntraEnMuriendo on easy difficulty or for ID_WHISKY,
	/// and written back by SalDeMuerto on revival.
	/// </summary>
	private CBitArray m_FlagsVistaPreMortem = new CBitArray();
	/// <summary>
	/// When set, a hurt creature only bleeds and keeps its current animation instead of playing a
	/// hurt sequence.
	/// </summary>
	private bool m_bSoloSangre;
	/// <summary>
	/// When false, flamethrower hits skip the burning run, flames and scream, and take the ordinary
	/// delayed-impact path.
	/// </summary>
	private bool m_bSecuenciaArdiendo;
	private bool m_bIgnifugo;
	/// <summary>
	/// True during the first phase of a parachute death, while the motor drives the fall before the
	/// dying sequence plays.
	/// </summary>
	private bool m_bFaseMotorMuriendoEnParacaidas;
	/// <summary>
	/// Call counter used only by SetDeadOrInjured.
	/// </summary>
	private int m_deadOrInjured;

	/// <summary>
	/// Leaves m_bOk false, so End and Serialise do nothing with the other fields until Init has
	/// run.
	/// </summary>
	public CMuerte()
	{
		m_bOk = false;
	}

	/// <summary>
	/// BorraVars clears m_pBicho and m_pGMov as well, so Attach and LigaGestorMovimiento must be
	/// called after this. The preloaded identifiers are the same ones that GetFliHerido,
	/// GetFliFisicoMuerto and the normal-death rows of s_aRelacionMuerteSonido return. Returns 0.
	/// </summary>
	public int Init(CMsb pMsb, bool bSecuenciaArdiendo = true)
	{
		BorraVars();

		PrimSonidos.PreloadSonido(Base.STR2FLI('H', 'E', 'R', 'I'));
		PrimSonidos.PreloadSonido(Base.STR2FLI('M', 'U', 'E', '1'));

		PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'L', '1', '1'));
		PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'L', '1', '4'));

		PrimSonidos.PreloadSonido(Base.STR2FLI('J', 'P', '1', '1'));
		PrimSonidos.PreloadSonido(Base.STR2FLI('J', 'P', '1', '4'));

		m_bOk = true;
		m_Estado = TEstadoInterno.ST_NORMAL;
		// This is stored after BorraVars so that the argument overrides the reset value of true.
		m_bSecuenciaArdiendo = bSecuenciaArdiendo;

		m_bMostrarCadaveres = true; // FFS cutre: Por defecto está a true.

		return 0;
	}

	/// <summary>
	/// LiberaVars has no body, so this only clears m_bOk; the creature and movement pointers stay
	/// set.
	/// </summary>
	public void End()
	{
		if (m_bOk)
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	/// <summary>
	/// The order is needed. The turn is applied first, and RunImpacto may switch state before the
	/// switch below runs, so a newly entered state gets its first handler call in the same tick.
	/// For example, an impact timer firing into ST_MURIENDO makes RunMuriendo count m_iTimerAnim
	/// down at once. ST_NORMAL has no per-tick handler.
	/// </summary>
	public void Run()
	{
		RunCambiaAngulo();
		RunImpacto();
		switch (m_Estado)
		{
			case TEstadoInterno.ST_HERIDO: RunHerido(); break;
			case TEstadoInterno.ST_MURIENDO: RunMuriendo(); break;
			case TEstadoInterno.ST_MUERTO: RunMuerto(); break;
		}
	}

	/// <summary>
	/// Carrying and dragging both go through MeCarga and differ only in the sequence number passed;
	/// both release messages go through MeSuelta.
	/// </summary>
	public void RecibeMensaje(int iMensaje, object objParam)
	{
		switch ((TMensaje)iMensaje)
		{
			case TMensaje.MSG_TE_COJO_PARA_LLEVARTE:
				MeCarga((CBicho)objParam, 494u);
				break;
			case TMensaje.MSG_TE_COJO_PARA_ARRASTRARTE:
				MeCarga((CBicho)objParam, 501u);
				break;
			case TMensaje.MSG_DEJO_DE_LLEVARTE:
				MeSuelta();
				break;
			case TMensaje.MSG_DEJO_DE_ARRASTRARTE:
				MeSuelta();
				break;
			case TMensaje.MSG_YA_TE_HE_CURADO:
				// Healing revives only a creature whose initial side is allied, and only on easy
				// difficulty or for ID_WHISKY; PonEnEstado then runs SalDeMuerto because the
				// creature leaves dying or dead. In every other case the message is ignored.
				if (m_Estado == TEstadoInterno.ST_MUERTO || m_Estado == TEstadoInterno.ST_MURIENDO)
				{
					if (m_pBicho.GetTipoBandoInicial() == CBichoEnums.TTipoBando.TB_ALIADO)
					{
						if (Dificultad.GetNivelDificultadActual() == Dificultad.ND_FACIL || IdAliado.GetIdAliadoPorBicho(m_pBicho) == IdAliado.Val.ID_WHISKY)
						{
							PonEnEstado(TEstadoInterno.ST_NORMAL);
						}
					}
				}
				break;
			// These messages are accepted and need no action here.
			case TMensaje.MSG_ME_PARO_LLEVANDOTE:
			case TMensaje.MSG_ME_MUEVO_LLEVANDOTE:
				break;
		}
	}

	/// <summary>
	/// pBicho must not be null, because InitVida reads it at once. InitVida also resets m_Estado to
	/// ST_NORMAL and the pending life to the scaled life. Returns 0.
	/// </summary>
	public int Attach(CBicho pBicho)
	{
		m_pBicho = pBicho;
		InitVida();
		return 0;
	}

	/// <summary>
	/// Only the pointer is cleared; the state, timers and pending life are left as they were.
	/// </summary>
	public void Detach()
	{
		m_pBicho = null;
	}

	/// <summary>
	/// Returns 0. Passing null is allowed, and it routes pausing and stopping to the creature's
	/// motor.
	/// </summary>
	public int LigaGestorMovimiento(CGestorMovimiento pGMov)
	{
		m_pGMov = pGMov;
		return 0;
	}

	public void DesligaGestorMovimiento()
	{
		m_pGMov = null;
	}

	/// <summary>
	/// The entry point for hits. It builds the pending life and death mode from the hit and hands
	/// them to the overload, which decides whether the hit counts.
	/// </summary>
	public void RecibeImpacto(TMsgImpacto pMsgImpacto)
	{
		int iVidaTrasImpacto = 0;
		TModoMuerte ModoMuerte = TModoMuerte.M_NORMAL;

		// When no earlier hit is still pending, the pending value is reset to current life before
		// the damage is computed, because GetDatosImpacto subtracts from it.
		if (m_iTimerImpacto < 0 && !(m_ModoMuerte == TModoMuerte.M_ARDIENDO && m_ModoMArdiendo == TModoMuerteArdiendo.MA_CON_MOVIMIENTO && m_iVidaTrasImpacto == 0))
		{
			m_iVidaTrasImpacto = m_pBicho.GetVidaActual();
		}
		// Pending hits add up. With life 100 and no pending hit, TD_ENERGIA damage 30 gives 70; a
		// second hit of 30 before the timer fires starts from that 70 and gives 40.
		GetDatosImpacto(pMsgImpacto, ref iVidaTrasImpacto, ref ModoMuerte);
		RecibeImpacto(pMsgImpacto, iVidaTrasImpacto, ModoMuerte);
	}

	/// <summary>
	/// Public so that callers can supply their own life and mode. It stores the values and arms
	/// either the impact timer or the burning run that RunImpacto later resolves.
	/// </summary>
	public void RecibeImpacto(TMsgImpacto pMsgImpacto, int iVidaTrasImpacto, TModoMuerte ModoMuerte)
	{
		CImpacto.TInfoImpacto InfoImpacto = pMsgImpacto.pImpacto.GetInfo();

		// A fireproof creature drops flamethrower hits before any state is touched: no timer, no
		// status change and no report to the intendencia.
		if (InfoImpacto.TipoImpacto == CImpacto.TTipoImpacto.LANZALLAMAS)
		{
			if (m_bIgnifugo == true)
			{
				return;
			}
		}

		// A pending value of 0 means a lethal hit is already queued or was applied, so every later
		// hit is dropped here.
		if (m_iVidaTrasImpacto != 0)
		{
			m_iVidaTrasImpacto = iVidaTrasImpacto;

			// On a lethal hit the killer's position, the kill type and the impact type are
			// recorded now, before the death plays, because GetPosDestinoArdiendo and the suit
			// logic read them later.
			if (m_iVidaTrasImpacto == 0)
			{
				RellenaPosDesdeLaQueMeMataron(pMsgImpacto.pBicho, pMsgImpacto.pDummy, pMsgImpacto.DescPosOrigen);
				m_TipoUltimoImpacto = InfoImpacto.TipoImpacto;
				m_pBicho.PonFlagMuriendo();
			}

			m_ModoMuerte = ModoMuerte;
			// A stunned or gagged victim gets timer 0, so RunImpacto fires on the next Run. A free
			// victim leaves the timer as it was and is resolved when MovimientoTerminado reports
			// that the run has ended.
			if ((m_ModoMuerte == TModoMuerte.M_ARDIENDO) && (m_bSecuenciaArdiendo))
			{
				if (m_pBicho.EstaAtontado())
				{
					m_ModoMArdiendo = TModoMuerteArdiendo.MA_ATONTADO;
					m_iTimerImpacto = 0;
				}
				else if (m_pBicho.EstaAmordazado())
				{
					m_ModoMArdiendo = TModoMuerteArdiendo.MA_ATADO;
					m_iTimerImpacto = 0;
				}
				else
				{
					m_ModoMArdiendo = TModoMuerteArdiendo.MA_CON_MOVIMIENTO;
				}

				if (m_ModoMArdiendo == TModoMuerteArdiendo.MA_CON_MOVIMIENTO)
				{
					// The free sequence is removed first so that the movement manager can drive
					// the run to the point GetPosDestinoArdiendo picks, using the creature's own
					// side mobility.
					QuitaSecuencia();
					m_pGMov.VeAPunto(GetPosDestinoArdiendo(), VEL_ARDIENDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, false, GetTipoMovilidadTioArdiendo());
				}

				// Burning visuals are only shown while bodies are displayed.
				if (m_bMostrarCadaveres)
				{
					// Empezamos a quemar el cuerpo
					m_pBicho.Anim_CargaFicheroAni(ANI_QUEMADO);
					HombreEnLlamas(true);
				}


				// hablamos como cieguitos que algo ha pasado...
				if (m_pBicho.GetHabloEnJapones())
				{
					PrimSonidos.PlaySonidoFisicoPos(GetFliMuertoTabla(TMiniMuerte.MM_ARDIENDO_JAPO), m_pBicho.GetPos(), m_pBicho.m_nEscenario, null, 0.75f);
				}
				else
				{
					PrimSonidos.PlaySonidoFisicoPos(GetFliMuertoTabla(TMiniMuerte.MM_ARDIENDO_ALE), m_pBicho.GetPos(), m_pBicho.m_nEscenario, null, 0.75f);
				}
			}
			else
			{
				// The state change is delayed by the impact moment. With iMomentoImpacto 3,
				// Expired sees 3, 2 and 1, and fires on the fourth Run call; with 0 it fires on
				// the first.
				m_iTimerImpacto = pMsgImpacto.iMomentoImpacto;
			}

			m_EstadoOrden = TEstado.ST_EJECUTANDO;

			// A dummy's owner counts as the attacker. The hit is reported even when it is not
			// lethal, but not when neither a creature nor a dummy is given.
			CBicho pAtacante = pMsgImpacto.pDummy != null ? pMsgImpacto.pDummy.GetBicho() : pMsgImpacto.pBicho;
			if (pAtacante != null)
			{
				Globals.g_pMundo.GetIntendencia().EVI_Impacto(pAtacante, m_pBicho, pMsgImpacto.pImpacto);
			}
		}
	}

	/// <summary>
	/// Works out the life after the hit and the death mode without changing any field; the caller
	/// decides whether to apply them.
	/// </summary>
	public void GetDatosImpacto(TMsgImpacto pMsgImpacto, ref int piVidaTrasImpacto, ref TModoMuerte pModoMuerte)
	{
		CImpacto.TInfoImpacto InfoImpacto = pMsgImpacto.pImpacto.GetInfo();

		// The damage builds on m_iVidaTrasImpacto, which the public overload has just set to
		// current life unless a hit is still pending. Direct callers must make sure it holds a
		// meaningful base value.
		piVidaTrasImpacto = m_iVidaTrasImpacto;

		// Damage types not listed leave the base life unchanged. For half initial life, an initial
		// life of 150 gives 150 >> 1 = 75 subtracted, so a pending 100 becomes 25.
		switch (InfoImpacto.TipoDano)
		{
			case CImpacto.TTipoDano.TD_ENERGIA: piVidaTrasImpacto -= InfoImpacto.iDano; break;
			case CImpacto.TTipoDano.TD_MUERTE_INSTANTANEA:
			case CImpacto.TTipoDano.TD_UN_IMPACTO: piVidaTrasImpacto = 0; break;
			case CImpacto.TTipoDano.TD_MITAD_VIDA_INICIAL: piVidaTrasImpacto -= (m_pBicho.GetVidaInicial() >> 1); break;
		}

		// Negative results are clamped so that 0 is the single value marking a lethal hit.
		if (piVidaTrasImpacto <= 0)
		{
			piVidaTrasImpacto = 0;
		}

		// Impact types with their own death look are handled first; every other type falls to the
		// default, which picks the mode from what the creature was doing.
		switch (InfoImpacto.TipoImpacto)
		{
			case CImpacto.TTipoImpacto.EXPLOSION:
			case CImpacto.TTipoImpacto.ATROPELLO:
				pModoMuerte = TModoMuerte.M_GESTIONADA_POR_MOTOR;
				break;
			case CImpacto.TTipoImpacto.CUCHILLO_CUELLO: pModoMuerte = TModoMuerte.M_DEGOLLADO; break;
			case CImpacto.TTipoImpacto.LANZALLAMAS: pModoMuerte = TModoMuerte.M_ARDIENDO; break;
			case CImpacto.TTipoImpacto.MORDISCO_TIBURON: pModoMuerte = TModoMuerte.M_DEGLUTIDO; break;
			// Freezing picks its mode by setting: an underwater sector gives drowned, swimming
			// gives swimming, being inside a habitaculo gives that mode, and anything else gives
			// frozen.
			case CImpacto.TTipoImpacto.CONGELACION:
				{
					if (m_pBicho.GetSector() != null && m_pBicho.GetSector().EsTerrenoSubmarino())
					{
						pModoMuerte = TModoMuerte.M_AHOGADO;
					}
					else if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO)
					{
						pModoMuerte = TModoMuerte.M_NADANDO;
					}
					else if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
					{
						pModoMuerte = TModoMuerte.M_EN_HABITACULO;
					}
					else
					{
						pModoMuerte = TModoMuerte.M_CONGELADO;
					}

					break;
				}
			case CImpacto.TTipoImpacto.AHOGO: pModoMuerte = TModoMuerte.M_AHOGADO; break;
			case CImpacto.TTipoImpacto.ELECTRICO: pModoMuerte = TModoMuerte.M_ELECTROCUTADO; break;
			default:
				{
					switch (m_pBicho.GetEstadoFisico())
					{
						case CBicho.TEstadoFisico.FST_PASANDO_CANALON: pModoMuerte = TModoMuerte.M_EN_CANALON; break;
						// On a cable every hit of the default kind is lethal, whatever its damage.
						case CBicho.TEstadoFisico.FST_PASANDO_CABLE: pModoMuerte = TModoMuerte.M_EN_CABLE; piVidaTrasImpacto = 0; break;
						case CBicho.TEstadoFisico.FST_ESCALANDO: pModoMuerte = TModoMuerte.M_EN_ESCALA; break;
						case CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO: pModoMuerte = TModoMuerte.M_EN_ESCALA; break;
						case CBicho.TEstadoFisico.FST_TREPANDO: pModoMuerte = TModoMuerte.M_EN_POSTE; break;
						case CBicho.TEstadoFisico.FST_ESCALANDO_MURO:
						case CBicho.TEstadoFisico.FST_CAMBIANDO_DE_FACHADA:
						case CBicho.TEstadoFisico.FST_ENFACHADA: pModoMuerte = TModoMuerte.M_ESCALANDO; break;
						case CBicho.TEstadoFisico.FST_NADANDO: pModoMuerte = TModoMuerte.M_NADANDO; break;
						case CBicho.TEstadoFisico.FST_BUCEANDO: pModoMuerte = TModoMuerte.M_BUCEANDO; break;
						case CBicho.TEstadoFisico.FST_CAYENDO: pModoMuerte = TModoMuerte.M_CAYENDO; break;
						case CBicho.TEstadoFisico.FST_ENHABITACULO:
						case CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO:
						case CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO: pModoMuerte = TModoMuerte.M_EN_HABITACULO; break;
						case CBicho.TEstadoFisico.FST_SALTANDO_VALLA: pModoMuerte = TModoMuerte.M_SALTANDO; break;
						case CBicho.TEstadoFisico.FST_EN_PARACAIDAS: pModoMuerte = TModoMuerte.M_EN_PARACAIDAS; break;
						// Only a creature in none of the listed physical states gets the stunned,
						// gagged or plain mode.
						default:
							{
								if (m_pBicho.EstaAtontado())
								{
									pModoMuerte = TModoMuerte.M_ATONTADO;
								}
								else if (m_pBicho.EstaAmordazado())
								{
									pModoMuerte = TModoMuerte.M_AMORDAZADO;
								}
								else
								{
									pModoMuerte = TModoMuerte.M_NORMAL;
								}
								break;
							}
					}
				}
				break;
		}
	}

	/// <summary>
	/// Reading has a side effect: a CUMPLIDO status is returned once and then becomes
	/// SIN_HACER_NADA, while EJECUTANDO is reported on every call until a state change sets it
	/// again.
	/// </summary>
	public TEstado GetEstado()
	{
		TEstado Estado = m_EstadoOrden;

		if (m_EstadoOrden != TEstado.ST_EJECUTANDO)
		{
			m_EstadoOrden = TEstado.ST_SIN_HACER_NADA;
		}

		return Estado;
	}

	/// <summary>
	/// The equality test comes first. Life 100 of 100 gives OK, 40 of 100 gives hurt and 0 gives
	/// dead, and a life above the initial one also counts as hurt.
	/// </summary>
	public TEstadoSalud GetSalud()
	{
		TEstadoSalud Salud;

		if (m_pBicho.GetVidaActual() == m_pBicho.GetVidaInicial())
		{
			Salud = TEstadoSalud.STS_OK;
		}
		else if (m_pBicho.GetVidaActual() <= 0)
		{
			Salud = TEstadoSalud.STS_MUERTO;
		}
		else
		{
			Salud = TEstadoSalud.STS_HERIDO;
		}

		return Salud;
	}

	/// <summary>
	/// Read in EntraEnHerido; while set, hurts only bleed and do not interrupt the current
	/// animation.
	/// </summary>
	public void SetSoloSangre(bool bSoloSangre)
	{
		m_bSoloSangre = bSoloSangre;
	}

	/// <summary>
	/// While set, the overload of RecibeImpacto discards flamethrower hits.
	/// </summary>
	public void SetIgnifugo(bool _bIgnifugo)
	{
		m_bIgnifugo = _bIgnifugo;
	}

	public bool GetIgnifugo()
	{
		return m_bIgnifugo;
	}

	public bool GetMostrarCadaveres()
	{
		return m_bMostrarCadaveres;
	}

	/// <summary>
	/// Setting the burn timer to 0 makes the Expired test in RunMuerto pass at once, so the body
	/// placement and flame removal run now. This happens whatever the internal state is, and the
	/// call also counts the corpse flags timer down by one tick.
	/// </summary>
	public void DetenFuegoSiHaceFalta()
	{
		if (m_ModoMuerte == TModoMuerte.M_ARDIENDO)
		{
			m_iTimerQuemandose = 0;
			RunMuerto();
		}
	}

	/// <summary>
	/// One method both writes and reads, so the field order below is the save format. Any change
	/// must keep the order the same in both directions, and it changes which saved data can be
	/// read. Enums are stored as bytes. m_pGMov is not saved and stays null after a load until
	/// LigaGestorMovimiento is called again.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// When loading, every field is reset first, so anything skipped below comes back with
			// its BorraVars value.
			BorraVars();
		}

		// The ready flag goes first, and when it is false nothing else is read or written.
		m_bOk = _pRW.savType(m_bOk);

		if (m_bOk)
		{
			m_pBicho = _pRW.savPtr(m_pBicho);
			m_Estado = (TEstadoInterno)_pRW.savType((byte)m_Estado);
			m_EstadoOrden = (TEstado)_pRW.savType((byte)m_EstadoOrden);
			m_ModoMuerte = (TModoMuerte)_pRW.savType((byte)m_ModoMuerte);
			m_ModoMArdiendo = (TModoMuerteArdiendo)_pRW.savType((byte)m_ModoMArdiendo);
			m_iTimerGiro = _pRW.savType(m_iTimerGiro);
			m_iTimerAnim = _pRW.savType(m_iTimerAnim);
			m_iTimerImpacto = _pRW.savType(m_iTimerImpacto);
			m_iTimerQuemandose = _pRW.savType(m_iTimerQuemandose);
			m_iVidaTrasImpacto = _pRW.savType(m_iVidaTrasImpacto);
			m_iTimerFlags = _pRW.savType(m_iTimerFlags);
			m_bPonMuertoQuieto = _pRW.savType(m_bPonMuertoQuieto);
			m_bTransferirCamaraAlMorir = _pRW.savType(m_bTransferirCamaraAlMorir);
			m_uSecActual = _pRW.savType(m_uSecActual);
			m_IncrAngGiroMientrasCae = _pRW.savType(m_IncrAngGiroMientrasCae);
			m_FlagsVistaPreMortem.Serialise(_pRW);
			m_ModoMArdiendo = (TModoMuerteArdiendo)_pRW.savType((byte)m_ModoMArdiendo);
			m_bSoloSangre = _pRW.savType(m_bSoloSangre);
			m_bSecuenciaArdiendo = _pRW.savType(m_bSecuenciaArdiendo);
			m_bIgnifugo = _pRW.savType(m_bIgnifugo);
			m_bFaseMotorMuriendoEnParacaidas = _pRW.savType(m_bFaseMotorMuriendoEnParacaidas);
			m_bMostrarCadaveres = _pRW.savType(m_bMostrarCadaveres);
			m_TipoUltimoImpacto = (CImpacto.TTipoImpacto)_pRW.savType((byte)m_TipoUltimoImpacto);
		}

		return 0;
	}

	/// <summary>
	/// Returns to normal when the hurt animation ends. Blood-only hurts set the timer to 0, so they
	/// end on the next tick.
	/// </summary>
	private void RunHerido()
	{
		if (Expired(ref m_iTimerAnim))
			PonEnEstado(TEstadoInterno.ST_NORMAL);
	}

	/// <summary>
	/// Each death mode ends in one of four ways: by animation length, by the motor finishing a
	/// movement, at once (habitaculo), or by the motor's own death routine; parachutes use two
	/// phases. The ARDIENDO_* variants have no handler, so they never leave this state here.
	/// </summary>
	private void RunMuriendo()
	{
		switch (m_ModoMuerte)
		{
			case TModoMuerte.M_NORMAL:
			case TModoMuerte.M_DEGOLLADO:
			case TModoMuerte.M_NADANDO:
			case TModoMuerte.M_BUCEANDO:
			case TModoMuerte.M_ARDIENDO:
			case TModoMuerte.M_DEGLUTIDO:
			case TModoMuerte.M_ATONTADO:
			case TModoMuerte.M_AMORDAZADO:
			case TModoMuerte.M_CONGELADO:
			case TModoMuerte.M_ELECTROCUTADO:
			case TModoMuerte.M_AHOGADO:
				RunMuriendoPorAnim();
				break;
			case TModoMuerte.M_ESCALANDO:
			case TModoMuerte.M_EN_POSTE:
			case TModoMuerte.M_EN_ESCALA:
			case TModoMuerte.M_EN_CABLE:
			case TModoMuerte.M_EN_CANALON:
			case TModoMuerte.M_CAYENDO:
			case TModoMuerte.M_SALTANDO:
				RunMuriendoPorMovimiento();
				break;
			case TModoMuerte.M_EN_HABITACULO:
				RunMuriendoASaco();
				break;
			case TModoMuerte.M_GESTIONADA_POR_MOTOR:
				RunMuriendoGestionadaPorMotor();
				break;
			case TModoMuerte.M_EN_PARACAIDAS:
				RunMuriendoEnParacaidas();
				break;
			case TModoMuerte.M_ARDIENDO_CON_MOVIMIENTO:
			case TModoMuerte.M_ARDIENDO_ATADO:
			case TModoMuerte.M_ARDIENDO_ATONTADO:
				break;
		}
	}

	/// <summary>
	/// Finishes a death once any fire is out, then, after TIEMPO_CADAVER_RECIENTE ticks, moves the
	/// body into the corpse visibility and list setup.
	/// </summary>
	private void RunMuerto()
	{
		// Bodies that are not burning enter this branch on every tick, but after the first pass
		// only the flame shutdown repeats. Burning bodies wait for m_iTimerQuemandose, which is
		// then set to -1 so that the branch never runs again.
		if (m_ModoMuerte != TModoMuerte.M_ARDIENDO || Expired(ref m_iTimerQuemandose))
		{
			if (m_pBicho.GetSector() != null && m_pBicho.GetSector().EsTerrenoSubmarino() && m_bTransferirCamaraAlMorir == true)
			{
				Misc.GestionaCamaraAlSumergir(m_pBicho, m_pBicho.GetDescPos_INSTANCE(), m_pBicho.GetAngulo());
				m_bTransferirCamaraAlMorir = false;
			}

			if (m_bPonMuertoQuieto)
			{
				if (m_pBicho.GetBichoRemolqueEnElQueEsta() == null)
				{
					// m_uSecActual still holds the dying sequence here. Its relative end position
					// is added to the body's position so that the corpse is moved to where that
					// animation left it.
					if (m_uSecActual != UInt32.MaxValue)
					{
						TVector3 vDestino = new TVector3();

						TAngulo CurAng = m_pBicho.GetAngulo();
						TVectorCyl vecArriba = new TVectorCyl();

						m_pBicho.Anim_GetPosRelGenSecuencia(m_uSecActual, ref vecArriba);

						GlobalMembers.AddVector(ref vDestino, m_pBicho.GetPos(), CurAng, vecArriba);

						TSector pSector = m_pBicho.GetSector();
						TSector pLastSector = null;

						if (pSector != null)
						{
							// The body is teleported only if a corpse-mobility trace reaches the
							// destination and the last sector is valid for allied mobility;
							// otherwise m_uSecActual is set to UInt32.MaxValue.
							if (pSector.GetMapa().TraceLineMoveConMovilidadYEsquivables(m_pBicho.GetPos(), vDestino, pSector, TTipoMovilidad.TMOV_CADAVER, ref pLastSector) && pLastSector != null && CSEC.SectorEsValido(pLastSector, m_pBicho, TTipoMovilidad.TMOV_ALIADO, 0u))
							{
								m_pBicho.Teleport(vDestino, CurAng, (UInt32)m_pBicho.m_nEscenario, pLastSector, true);
							}
							else
							{
								// No existe sector válido!.
								// No le ponemos secuencia de muerto.
								m_uSecActual = UInt32.MaxValue;
							}
						}
					}

					// The dead sequence is launched even when no teleport happened; only a body
					// that GetBichoRemolqueEnElQueEsta reports inside a bicho skips it.
					LanzaSecuencia();
				}

				m_bPonMuertoQuieto = false;
			}

			HombreEnLlamas(false);
			m_iTimerQuemandose = -1;
		}

		// Fires once, TIEMPO_CADAVER_RECIENTE ticks after death (on the 51st call with 50),
		// because the timer is set to -1 afterwards.
		if (Expired(ref m_iTimerFlags))
		{
			// Allied, German or chusma-type bodies get their visibility flags replaced by a fixed
			// pair of bits.
			if (m_pBicho.GetTipoBando() == CBichoEnums.TTipoBando.TB_ALIADO || m_pBicho.GetTipoBando() == CBichoEnums.TTipoBando.TB_ALEMAN || m_pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
			{
				m_pBicho.GetFlagsVisibilidad().ClearAll();
				m_pBicho.GetFlagsVisibilidad().Set(2);
				m_pBicho.GetFlagsVisibilidad().Set(21);
			}

			// A body in the list selected by mask 256 is moved to the list selected by mask 128; a
			// body in neither is left alone.
			if ((m_pBicho.GetEstadoListas().GetFlags() & 256u) != 0)
			{
				Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 256u, true);
				Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 128u, true);
			}

			m_iTimerFlags = -1;
		}
	}

	/// <summary>
	/// m_iTimerAnim holds the dying sequence length in ticks, or 0 when there was no sequence,
	/// which makes death take effect on the next tick.
	/// </summary>
	private void RunMuriendoPorAnim()
	{
		if (Expired(ref m_iTimerAnim))
		{
			PonEnEstado(TEstadoInterno.ST_MUERTO);
		}
	}

	/// <summary>
	/// A failed motor movement also ends dying, so a death cannot stall on a blocked climb or fall.
	/// </summary>
	private void RunMuriendoPorMovimiento()
	{
		CMotor.TEstado Estado = m_pBicho.GetMotor().GetEstado();

		if (Estado == CMotor.TEstado.ST_CUMPLIDO || Estado == CMotor.TEstado.ST_FALLADO)
		{
			PonEnEstado(TEstadoInterno.ST_MUERTO);
		}
	}

	/// <summary>
	/// Leaving the habitaculo already happened in EntraEnMuriendo, so death takes effect on the
	/// next dispatch.
	/// </summary>
	private void RunMuriendoASaco()
	{
		PonEnEstado(TEstadoInterno.ST_MUERTO);
	}

	/// <summary>
	/// When the motor is done, its death sequence is swapped for the matching static one (451
	/// becomes 455, for example). Setting i to the table size ends the loop at the first match, and
	/// an unmatched sequence is left as it was.
	/// </summary>
	private void RunMuriendoGestionadaPorMotor()
	{
		if (m_pBicho.GetMotor().HaTerminadoDeMorir())
		{
			UInt32 uSecMotor = m_pBicho.GetMotor().GetSecuenciaMuerte();

			for (int i = 0; i < m_iTamanoTablaRelacionMuerteMotorSecuenciaEstatica; ++i)
			{
				if (uSecMotor == m_aRelacionMuerteMotorSecuenciaEstatica[i].SecOriginal)
				{
					SetSecLibre(m_aRelacionMuerteMotorSecuenciaEstatica[i].SecEstatica);
					i = m_iTamanoTablaRelacionMuerteMotorSecuenciaEstatica;
				}
			}

			PonEnEstado(TEstadoInterno.ST_MUERTO);
		}
	}

	/// <summary>
	/// Phase one waits for the motor set going by EntraEnMuriendo. Phase two launches the parachute
	/// dying sequence, whose length becomes the timer, and death follows when that timer expires.
	/// </summary>
	private void RunMuriendoEnParacaidas()
	{
		if (m_bFaseMotorMuriendoEnParacaidas == true)
		{
			CMotor.TEstado Estado = m_pBicho.GetMotor().GetEstado();

			if (Estado == CMotor.TEstado.ST_CUMPLIDO || Estado == CMotor.TEstado.ST_FALLADO)
			{
				SetSecuenciaActual();
				LanzaSecuencia();
				m_bFaseMotorMuriendoEnParacaidas = false;
			}
		}
		else if (Expired(ref m_iTimerAnim))
		{
			PonEnEstado(TEstadoInterno.ST_MUERTO);
		}
	}

	/// <summary>
	/// Requests for the current state are ignored, except ST_HERIDO, so that each new hurt restarts
	/// its handling. SalDeMuerto runs before m_Estado changes, while the death mode is still as it
	/// was. m_Estado is set before the Entra* call so that LanzaSecuencia inside picks the new
	/// state's sequence.
	/// </summary>
	private void PonEnEstado(TEstadoInterno NuevoEstado)
	{
		if (NuevoEstado != m_Estado || NuevoEstado == TEstadoInterno.ST_HERIDO)
		{
			if (NuevoEstado == TEstadoInterno.ST_NORMAL)
			{
				if (m_Estado == TEstadoInterno.ST_MUERTO || m_Estado == TEstadoInterno.ST_MURIENDO)
				{
					SalDeMuerto();
				}
			}

			m_Estado = NuevoEstado;

			switch (NuevoEstado)
			{
				case TEstadoInterno.ST_NORMAL:
					EntraEnNormal();
					break;
				case TEstadoInterno.ST_HERIDO:
					EntraEnHerido();
					break;
				case TEstadoInterno.ST_MURIENDO:
					EntraEnMuriendo();
					break;
				case TEstadoInterno.ST_MUERTO:
					EntraEnMuerto();
					break;
			}
		}
	}

	/// <summary>
	/// Clears any hurt-sequence request on the creature and its visible dummy, and resumes whatever
	/// PausarMotorOGestorMovimientoSiToca paused.
	/// </summary>
	private void EntraEnNormal()
	{
		m_EstadoOrden = TEstado.ST_CUMPLIDO;

		SetQuiereSecHerido(false, UInt32.MaxValue);
		ContinuarMotorOGestorMovimientoSiToca();
	}

	/// <summary>
	/// Cable and gutter hurts make the motor let go. The listed modes keep moving, and all other
	/// modes pause, though only for creatures that did not start on the allied side.
	/// </summary>
	private void EntraEnHerido()
	{
		m_EstadoOrden = TEstado.ST_EJECUTANDO;

		switch (m_ModoMuerte)
		{
			case TModoMuerte.M_EN_CABLE: m_pBicho.GetMotor().SueltaCable(true); break;
			case TModoMuerte.M_EN_CANALON: m_pBicho.GetMotor().SueltaCanalon(); break;
			case TModoMuerte.M_CAYENDO:
			case TModoMuerte.M_SALTANDO:
			case TModoMuerte.M_EN_HABITACULO:
			case TModoMuerte.M_NADANDO:
			case TModoMuerte.M_BUCEANDO:
			case TModoMuerte.M_CONGELADO:
			case TModoMuerte.M_EN_PARACAIDAS:
			case TModoMuerte.M_AHOGADO:
				break;
			default:
				PausarMotorOGestorMovimientoSiToca();
				break;
		}

		LanzaSonido(false);
		// Without a movement manager the current animation counts as cuttable.
		Boolean bPuedoCortar = true;
		if (m_pGMov != null)
		{
			bPuedoCortar = m_pGMov.PuedoCortarLaAnimacionActual();
		}

		// Bleeding in place with timer 0 is used when only blood is wanted, when the current
		// animation may not be cut, or during a parachute fall; every other case plays a hurt
		// sequence through LanzaSecuencia.
		if (m_bSoloSangre || !bPuedoCortar || m_ModoMuerte == TModoMuerte.M_EN_PARACAIDAS)
		{
			// Vamos a que el pobre sólo sangre, pero no a que se vaya por patas...
			if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
			{
				m_pBicho.Anim_LanzaSangre(1);
			}
			else
			{
				m_pBicho.Anim_LanzaSangre(0);
			}

			m_iTimerAnim = 0;
		}
		else
		{
			LanzaSecuencia();
		}
	}

	/// <summary>
	/// Sets up dying: cursor and visibility flags for the two sides, list removal, stopping
	/// movement, mode-specific release, sound, sequence and death turn.
	/// </summary>
	private void EntraEnMuriendo()
	{
		m_EstadoOrden = TEstado.ST_EJECUTANDO;

		if (m_pBicho.GetTipoBando() == CBichoEnums.TTipoBando.TB_ALIADO || m_pBicho.GetTipoBando() == CBichoEnums.TTipoBando.TB_ALEMAN)
		{
			// The cursor flags are replaced by 16, and bit 2048 is put back when it was set
			// before.
			if (m_pBicho.GetFlagsCursor().IsSet(2048u))
			{
				m_pBicho.GetFlagsCursor().Establecer(16u);
				m_pBicho.GetFlagsCursor().Set(2048u);
			}
			else
			{
				m_pBicho.GetFlagsCursor().Establecer(16u);
			}

			// Only on easy difficulty or for ID_WHISKY are the visibility flags saved for
			// SalDeMuerto, the same condition under which RecibeMensaje allows healing.
			if (Dificultad.GetNivelDificultadActual() == Dificultad.ND_FACIL || IdAliado.GetIdAliadoPorBicho(m_pBicho) == IdAliado.Val.ID_WHISKY)
			{
				m_FlagsVistaPreMortem.Establecer(m_pBicho.GetFlagsVisibilidad());
				if (m_pBicho.EsAliado() == true)
				{
					if (!m_pBicho.GetFlagsCursor().IsSet(2048u))
					{
						m_pBicho.GetFlagsCursor().Set(1u);
					}
					m_pBicho.PonFlagIncapacitado();
				}
			}

			m_pBicho.GetFlagsVisibilidad().ClearAll();
			m_pBicho.GetFlagsVisibilidad().Set(2);
			m_pBicho.GetFlagsVisibilidad().Set(20);
		}

		// Habitaculo deaths leave the list here and are removed in EntraEnMuerto instead.
		if (m_ModoMuerte != TModoMuerte.M_EN_HABITACULO)
		{
			Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 8u, true);
		}

		// A parachute death keeps the motor running, because phase one of RunMuriendoEnParacaidas
		// waits for it.
		if (m_ModoMuerte != TModoMuerte.M_EN_PARACAIDAS)
		{
			PararMotorOGestorMovimiento();
		}

		switch (m_ModoMuerte)
		{
			case TModoMuerte.M_EN_CABLE:
				m_pBicho.GetMotor().SueltaCable(true);
				break;
			case TModoMuerte.M_EN_CANALON:
				m_pBicho.GetMotor().SueltaCanalon();
				break;
			case TModoMuerte.M_EN_HABITACULO:
				if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
				{
					m_pBicho.GetUsaHab().Salir(TTipoSalida.TS_MURIENDO, false);
				}
				break;
			case TModoMuerte.M_DEGOLLADO:
			case TModoMuerte.M_CAYENDO:
			case TModoMuerte.M_ESCALANDO:
			case TModoMuerte.M_EN_POSTE:
			case TModoMuerte.M_SALTANDO:
			case TModoMuerte.M_EN_ESCALA:
			case TModoMuerte.M_NORMAL:
			case TModoMuerte.M_ELECTROCUTADO:
			case TModoMuerte.M_AHOGADO:
				break;
			case TModoMuerte.M_EN_PARACAIDAS:
				m_bFaseMotorMuriendoEnParacaidas = true;
				break;
		}

		LanzaSonido(true);

		// Parachute deaths launch their sequence later, from RunMuriendoEnParacaidas.
		if (m_ModoMuerte != TModoMuerte.M_EN_PARACAIDAS)
		{
			LanzaSecuencia();
		}

		// This must follow LanzaSecuencia, because it reads the end-of-turn marker from the
		// sequence just chosen in m_uSecActual.
		InitCambiaAngulo();

		// Esto puede ser cutre, pero al que le clavan el traje y el bicho mata es al AMIGO...
		if (m_pBicho.GetTipoBando() == CBichoEnums.TTipoBando.TB_ALEMAN && IdAliado.GetIdAliadoPorBicho(m_pBicho) != IdAliado.Val.ID_ESPIA)
		{
			AsignaValorTrajeDespuesDeMuerte();
		}
	}

	/// <summary>
	/// Marks the creature dead in the world: it is released from positions, the motor and AI are
	/// told, its trace type, flags, selection zone and collision height change, and per-mode
	/// follow-ups and the corpse timer are set.
	/// </summary>
	private void EntraEnMuerto()
	{
		m_EstadoOrden = TEstado.ST_CUMPLIDO;

		if (m_pBicho.TestEstaEnganchadoAPosicion())
		{
			m_pBicho.DesenganchaDePosicion();
		}

		m_pBicho.QuitaFlagMuriendo();

		// Motor-managed and parachute deaths already went through the motor, so Muerete is not
		// called for them.
		if (m_pBicho.GetMotor() != null && m_ModoMuerte != TModoMuerte.M_GESTIONADA_POR_MOTOR && m_ModoMuerte != TModoMuerte.M_EN_PARACAIDAS)
		{
			m_pBicho.GetMotor().Muerete();
		}

		// Comunicamos a la IA que alguien ha muerto
		switch (IdAliado.GetIdAliadoPorBicho(m_pBicho))
		{
			case IdAliado.Val.ID_WHISKY: break;
			case IdAliado.Val.ID_NULO:
			case IdAliado.Val.ID_CURIE:
			case IdAliado.Val.ID_COMONDANTE_MERCENARIOS:
				Globals.g_pMundo.GetIntendencia().EVI_BichoDestruido(m_pBicho);
				break;
			default:
				if (Dificultad.GetNivelDificultadActual() != Dificultad.ND_FACIL)
				{
					Globals.g_pMundo.GetIntendencia().EVI_BichoDestruido(m_pBicho);
				}
				break;
		}

		if (m_pBicho.GetTipoBando() == CBichoEnums.TTipoBando.TB_ALIADO)
		{
			Globals.g_pJuego.GetSupraInterfaz().GetGestorGruposAliados().SacaMiembroDeGrupos(m_pBicho);
		}

		m_pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_MUERTO);
		m_pBicho.PonFlagMuerto();
		m_pBicho.GetGEL().SetZonaSelec_Muerto();
		m_pBicho.GetVolColision().SetAltura(ALTURA_COLISION_MUERTO);
		// The dead state has no animation countdown of its own, so the timer is left at 0.
		m_iTimerAnim = 0;

		// Al Whisky no se le puede arrastrar ahora mismo.
		if (IdAliado.GetIdAliadoPorBicho(m_pBicho) == IdAliado.Val.ID_WHISKY)
		{
			m_pBicho.GetFlagsCogible().Clear(2097152u);
		}

		switch (m_ModoMuerte)
		{
			case TModoMuerte.M_NORMAL:
				break;
			case TModoMuerte.M_ARDIENDO:
				// The body burns for TIEMPO_ARDIENDO_EN_SUELO ticks before RunMuerto places it and
				// removes the flames.
				m_iTimerQuemandose = TIEMPO_ARDIENDO_EN_SUELO;
				if (m_pBicho.GetTipoBando() == CBichoEnums.TTipoBando.TB_ALEMAN)
				{
					m_pBicho.GetFlags().Set(536870912u);
				}
				break;
			case TModoMuerte.M_DEGOLLADO:
			case TModoMuerte.M_ELECTROCUTADO:
				break;
			case TModoMuerte.M_BUCEANDO:
			case TModoMuerte.M_AHOGADO:
				m_pBicho.GetMotor().HundeteMuerto();
				break;
			// A swimming body sinks and hands over the camera only off easy difficulty.
			case TModoMuerte.M_NADANDO:
				if (Dificultad.GetNivelDificultadActual() != Dificultad.ND_FACIL)
				{
					m_pBicho.GetMotor().HundeteMuerto();
					m_bTransferirCamaraAlMorir = true;
				}
				break;
			case TModoMuerte.M_EN_CABLE:
				m_bTransferirCamaraAlMorir = true;
				break;
			case TModoMuerte.M_EN_HABITACULO:
				Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 8u, true);
				break;
			case TModoMuerte.M_EN_CANALON:
			case TModoMuerte.M_CAYENDO:
			case TModoMuerte.M_SALTANDO:
			case TModoMuerte.M_GESTIONADA_POR_MOTOR:
				break;
		}

		m_iTimerFlags = TIEMPO_CADAVER_RECIENTE;
	}

	/// <summary>
	/// Undoes death effects for bodies whose initial side is allied; for any other body only the
	/// order status changes. Death modes that involve burning are reset to M_NORMAL, so a later hit
	/// does not reuse them.
	/// </summary>
	private void SalDeMuerto()
	{
		m_EstadoOrden = TEstado.ST_EJECUTANDO;

		if (m_pBicho.GetTipoBandoInicial() == CBichoEnums.TTipoBando.TB_ALIADO)
		{
			m_pBicho.QuitaFlagIncapacitado();
			m_pBicho.GetFlagsCogible().Clear(1u);

			m_pBicho.Anim_Muerto(false);

			if (IdAliado.GetIdAliadoPorBicho(m_pBicho) != IdAliado.Val.ID_NULO)
			{
				m_pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_ALIADO);
			}
			else
			{
				m_pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_ALIADOCHUSMA);
			}
			m_pBicho.QuitaFlagMuerto();

			if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_CAYENDO)
			{
				m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
			}

			m_pBicho.GetMotor().RestauraVolColisionYZonaSel();
			// Restores the snapshot from EntraEnMuriendo. Healing is only allowed under the same
			// condition that takes it, so the snapshot is normally current.
			m_pBicho.GetFlagsVisibilidad().Establecer(m_FlagsVistaPreMortem);
			m_pBicho.GetMotor().Resucita();

			if (!m_pBicho.GetFlagsCursor().IsSet(2048u))
			{
				m_pBicho.GetFlagsCursor().Set(1u);
			}

			// The inverse of EntraEnMuriendo's list removal, with the same habitaculo exception.
			if (m_ModoMuerte != TModoMuerte.M_EN_HABITACULO)
			{
				Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 8u, true);
			}

			if (IdAliado.GetIdAliadoPorBicho(m_pBicho) == IdAliado.Val.ID_WHISKY)
			{
				m_pBicho.GetFlagsCogible().Set(2097152u);
			}

			m_pBicho.GetFlags().Clear(33u);

			switch (m_ModoMuerte)
			{
				case TModoMuerte.M_ARDIENDO:
				case TModoMuerte.M_ARDIENDO_CON_MOVIMIENTO:
				case TModoMuerte.M_ARDIENDO_ATADO:
				case TModoMuerte.M_ARDIENDO_ATONTADO:
					m_ModoMuerte = TModoMuerte.M_NORMAL;
					break;
			}
		}
	}

	/// <summary>
	/// No sound while swimming. Inside a habitaculo the sound comes from the vehicle's position and
	/// sector, and the sector must not be null. Underwater only deaths make a sound.
	/// </summary>
	private void LanzaSonido(Boolean bMuerto)
	{
		bool bHayQueSacaSonido = false;

		switch (m_ModoMuerte)
		{
			case TModoMuerte.M_NADANDO:
				break;
			default:
				bHayQueSacaSonido = true;
				break;
		}

		if (bHayQueSacaSonido == true)
		{
			CBicho pBichoHab = m_pBicho.GetBichoHabitaculoEnElQueEsta();

			TVector3 vPos = pBichoHab != null ? pBichoHab.GetPos() : m_pBicho.GetPos();
			TSector pSector = pBichoHab != null ? pBichoHab.GetSector() : m_pBicho.GetSector();

			UInt32 uFli;
			// Above water a death first plays the shared logical sound, then a side-specific one:
			// the interface voice for allies, a scream for Germans that complain, and the German
			// normal table for chusma-type creatures.
			if (!pSector.EsTerrenoSubmarino())
			{
				// --- GESTIONAMOS SONIDOS DE USO COMÚN
				if (bMuerto == true)
				{
					uFli = GetFliLogicoMuerto(m_pBicho);
					if (uFli != 0)
					{
						PrimSonidos.PlaySonidoLogico(uFli, vPos, pSector, m_pBicho);
					}
				}

				// --- GESTIONAMOS SONIDOS DE USO COMÚN QUE DEPENDEN DE SI SOY ALIADO O SI SOY ALEMÁN
				switch (m_pBicho.GetTipoBando())
				{
					case CBichoEnums.TTipoBando.TB_NULO: break;
					case CBichoEnums.TTipoBando.TB_ALIADO:
						{
							if (bMuerto == true)
							{
								Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_MUERTO);
							}
							else
							{
								Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_HERIDO);
							}
						}
						break;
					case CBichoEnums.TTipoBando.TB_ALEMAN:
						{
							if (bMuerto == true)
							{
								uFli = GetFliFisicoMuerto(m_pBicho);
								if (uFli != 0 && EsTipoBichoQueSeQueja(m_pBicho.GetTipoBicho()) == true)
								{
									PrimSonidos.PlaySonidoFisicoPos(uFli, vPos, m_pBicho.m_nEscenario, null, 0.75f);
								}
							}
							else
							{
								uFli = GetFliHerido(m_pBicho);
								if (uFli != 0 && EsTipoBichoQueSeQueja(m_pBicho.GetTipoBicho()) == true)
								{
									PrimSonidos.PlaySonidoFisicoPos(uFli, vPos, m_pBicho.m_nEscenario, null, 0.75f);
								}
							}
						}
						break;
					case CBichoEnums.TTipoBando.TB_CHUSMA:
						{
							if (m_pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
							{
								uFli = GetFliMuertoTabla(TMiniMuerte.MM_NORMAL_ALE);
								if (uFli != 0)
								{
									PrimSonidos.PlaySonidoFisicoPos(uFli, vPos, m_pBicho.m_nEscenario, null, 0.75f);
								}
							}
						}
						break;
				}
			}
			else
			{
				// --- GESTIONAMOS SONIDOS DE USO COMÚN QUE DEPENDEN DE SI SOY ALIADO O SI SOY ALEMÁN
				if (bMuerto == true)
				{
					switch (m_pBicho.GetTipoBando())
					{
						case CBichoEnums.TTipoBando.TB_NULO: break;
						case CBichoEnums.TTipoBando.TB_ALIADO:
							{
								Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_MUERTO_BUCEANDO);
							}
							break;
						case CBichoEnums.TTipoBando.TB_ALEMAN:
							{
								uFli = GetFliFisicoMuerto(m_pBicho);
								if (uFli != 0 && EsTipoBichoQueSeQueja(m_pBicho.GetTipoBicho()) == true)
								{
									PrimSonidos.PlaySonidoFisicoPos(uFli, vPos, m_pBicho.m_nEscenario, null, 0.75f);
								}
							}
							break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Picks the sequence for the current internal state and uses its length as the animation
	/// timer; when there is none, the timer is set to 0 so the state ends on the next tick.
	/// </summary>
	private void LanzaSecuencia()
	{
		SetSecuenciaActual();

		if (m_uSecActual != UInt32.MaxValue)
		{
			m_iTimerAnim = m_pBicho.Anim_GetLongitudSecuencia(m_uSecActual);

			switch (m_Estado)
			{
				case TEstadoInterno.ST_HERIDO:
					{
						// Hurt sequences are only requested when the motor allows one.
						if (m_pBicho.GetMotor() != null && m_pBicho.GetMotor().DeboPonerSecuenciaHerido() == true)
						{
							SetQuiereSecHerido(true, m_uSecActual);
						}
					}
					break;
				case TEstadoInterno.ST_MURIENDO:
					{
						SetQuiereSecHerido(false, UInt32.MaxValue);

						// Climbing deaths keep their sequence off the free slot; every other dying
						// sequence is set as the free sequence on the creature and its visible
						// dummy.
						switch (m_ModoMuerte)
						{
							case TModoMuerte.M_ESCALANDO:
							case TModoMuerte.M_EN_POSTE:
							case TModoMuerte.M_EN_ESCALA:
								break;
							default:
								SetSecLibre(m_uSecActual);
								break;
						}
					}
					break;
				case TEstadoInterno.ST_MUERTO:
					{
						SetSecLibre(m_uSecActual);
					}
					break;
			}
		}
		else
		{
			m_iTimerAnim = 0;
		}

		// With bodies hidden, only ID_NULO, ID_CURIE and ID_COMONDANTE_MERCENARIOS bodies get a
		// sack file here, burned first, then undressed, then plain.
		if (m_Estado == TEstadoInterno.ST_MUERTO)
		{
			if (!m_bMostrarCadaveres)
			{
				switch (IdAliado.GetIdAliadoPorBicho(m_pBicho))
				{
					case IdAliado.Val.ID_NULO:
					case IdAliado.Val.ID_CURIE:
					case IdAliado.Val.ID_COMONDANTE_MERCENARIOS:
						{
							if (m_ModoMuerte == TModoMuerte.M_ARDIENDO)
							{
								m_pBicho.Anim_CargaFicheroAni(ANI_SACO_QUEMADO);
							}
							else
							{
								if (m_pBicho.EstaDesnudo())
								{
									m_pBicho.Anim_CargaFicheroAni(ANI_SACO_DESNUDO);
								}
								else
								{
									m_pBicho.Anim_CargaFicheroAni(ANI_SACO);
								}
							}
						}
						break;
					default:
						break;
				}
			}

			m_pBicho.Anim_Muerto(true);
		}
	}

	/// <summary>
	/// ST_NORMAL has no sequence, so m_uSecActual keeps its previous value.
	/// </summary>
	private void SetSecuenciaActual()
	{
		switch (m_Estado)
		{
			case TEstadoInterno.ST_HERIDO: SetSecuenciaActualHerido(); break;
			case TEstadoInterno.ST_MURIENDO: SetSecuenciaActualMuriendo(); break;
			case TEstadoInterno.ST_MUERTO: SetSecuenciaActualMuerto(); break;
		}
	}

	/// <summary>
	/// Modes without a hurt sequence leave UInt32.MaxValue. The plain mode asks the creature's GEL,
	/// so the hurt animation can differ per creature.
	/// </summary>
	private void SetSecuenciaActualHerido()
	{
		m_uSecActual = UInt32.MaxValue;

		switch (m_ModoMuerte)
		{
			case TModoMuerte.M_NADANDO: m_uSecActual = 564u; break;
			case TModoMuerte.M_NORMAL: m_uSecActual = m_pBicho.GetGEL().GetNumSecuenciaHerido(); break;
			case TModoMuerte.M_DEGLUTIDO: m_uSecActual = 321u; break;
			case TModoMuerte.M_BUCEANDO: m_uSecActual = 321u; break;
			case TModoMuerte.M_ESCALANDO: m_uSecActual = 679u; break;
			case TModoMuerte.M_EN_ESCALA: m_uSecActual = 227u; break;
			case TModoMuerte.M_EN_POSTE: m_uSecActual = 264u; break;
			case TModoMuerte.M_EN_CABLE:
			case TModoMuerte.M_EN_CANALON:
			case TModoMuerte.M_CAYENDO:
			case TModoMuerte.M_SALTANDO: m_uSecActual = 43u; break;
			case TModoMuerte.M_ATONTADO: m_uSecActual = 635u; break;
			case TModoMuerte.M_AMORDAZADO: m_uSecActual = 711u; break;
			case TModoMuerte.M_ELECTROCUTADO: m_uSecActual = 767u; break;

			case TModoMuerte.M_DEGOLLADO:

			case TModoMuerte.M_EN_HABITACULO:
			case TModoMuerte.M_GESTIONADA_POR_MOTOR:
			case TModoMuerte.M_ARDIENDO:
			case TModoMuerte.M_ARDIENDO_CON_MOVIMIENTO:
			case TModoMuerte.M_ARDIENDO_ATADO:
			case TModoMuerte.M_ARDIENDO_ATONTADO:
			case TModoMuerte.M_CONGELADO:
			case TModoMuerte.M_EN_PARACAIDAS:
			case TModoMuerte.M_AHOGADO:
				break;
		}
	}

	/// <summary>
	/// The cable, gutter, falling and jumping modes share the burning inner switch, so they take
	/// their sequence from m_ModoMArdiendo, which is MA_CON_MOVIMIENTO unless a burning hit changed
	/// it.
	/// </summary>
	private void SetSecuenciaActualMuriendo()
	{
		m_uSecActual = UInt32.MaxValue;

		switch (m_ModoMuerte)
		{
			case TModoMuerte.M_NADANDO: m_uSecActual = 565u; break;
			case TModoMuerte.M_NORMAL: m_uSecActual = m_pBicho.GetGEL().GetNumSecuenciaMorir(); break;
			case TModoMuerte.M_DEGOLLADO: m_uSecActual = 349u; break;
			case TModoMuerte.M_EN_CABLE:
			case TModoMuerte.M_EN_CANALON:
			case TModoMuerte.M_CAYENDO:
			case TModoMuerte.M_SALTANDO:
			case TModoMuerte.M_ARDIENDO:
				switch (m_ModoMArdiendo)
				{
					case TModoMuerteArdiendo.MA_CON_MOVIMIENTO: m_uSecActual = 44u; break;
					case TModoMuerteArdiendo.MA_ATONTADO: m_uSecActual = 636u; break;
					case TModoMuerteArdiendo.MA_ATADO: m_uSecActual = 712u; break;
				}
				break;
			case TModoMuerte.M_DEGLUTIDO: m_uSecActual = 320u; break;
			case TModoMuerte.M_BUCEANDO:
			case TModoMuerte.M_AHOGADO:
				m_uSecActual = 320u; break;
			case TModoMuerte.M_ESCALANDO: m_uSecActual = 682u; break;
			case TModoMuerte.M_EN_ESCALA: m_uSecActual = 230u; break;
			case TModoMuerte.M_EN_POSTE: m_uSecActual = 268u; break;
			case TModoMuerte.M_ATONTADO: m_uSecActual = 636u; break;
			case TModoMuerte.M_AMORDAZADO: m_uSecActual = 712u; break;
			case TModoMuerte.M_CONGELADO: m_uSecActual = 715u; break;
			case TModoMuerte.M_ELECTROCUTADO: m_uSecActual = m_pBicho.GetGEL().GetNumSecuenciaMorir(); break;
			case TModoMuerte.M_EN_PARACAIDAS: m_uSecActual = 750u; break;

			case TModoMuerte.M_EN_HABITACULO:
			case TModoMuerte.M_GESTIONADA_POR_MOTOR:
			case TModoMuerte.M_ARDIENDO_CON_MOVIMIENTO:
			case TModoMuerte.M_ARDIENDO_ATADO:
			case TModoMuerte.M_ARDIENDO_ATONTADO:
				break;
		}
	}

	/// <summary>
	/// Unlike the other two, this does not reset m_uSecActual first, so modes with no case keep the
	/// dying sequence, and the plain mode passes that dying sequence to GetNumSecuenciaMuerto.
	/// </summary>
	private void SetSecuenciaActualMuerto()
	{
		switch (m_ModoMuerte)
		{
			case TModoMuerte.M_BUCEANDO:
			case TModoMuerte.M_AHOGADO:
				m_uSecActual = 323u; break;
			case TModoMuerte.M_DEGLUTIDO: m_uSecActual = 323u; break;
			case TModoMuerte.M_NORMAL: m_uSecActual = m_pBicho.GetGEL().GetNumSecuenciaMuerto(m_uSecActual); break;
			case TModoMuerte.M_NADANDO: m_uSecActual = 566u; break;
			case TModoMuerte.M_DEGOLLADO: m_uSecActual = 350u; break;
			case TModoMuerte.M_ESCALANDO: m_uSecActual = 54u; break;
			case TModoMuerte.M_EN_ESCALA: m_uSecActual = 231u; break;
			case TModoMuerte.M_EN_POSTE: m_uSecActual = 269u; break;
			case TModoMuerte.M_EN_CABLE:
			case TModoMuerte.M_EN_CANALON:
			case TModoMuerte.M_CAYENDO:
			case TModoMuerte.M_SALTANDO: m_uSecActual = 50u; break;
			// The sector of the habitaculo is used when the creature has none; deep water picks
			// the swimming corpse sequence, and anything else picks the ground one.
			case TModoMuerte.M_EN_HABITACULO:
				{
					TSector pSec = m_pBicho.GetSector();
					if (pSec == null)
					{
						CBicho pBichoHabitaculo = m_pBicho.GetBichoHabitaculoEnElQueEsta();
						if (pBichoHabitaculo != null)
						{
							pSec = pBichoHabitaculo.GetSector();
						}
					}

					if (pSec != null && pSec.EsTerrenoAguaProfunda())
					{
						m_uSecActual = 566u;
					}
					else
					{
						m_uSecActual = 50u;
					}
				}
				break;
			case TModoMuerte.M_ATONTADO: m_uSecActual = 637u; break;
			case TModoMuerte.M_AMORDAZADO: m_uSecActual = 713u; break;
			case TModoMuerte.M_CONGELADO: m_uSecActual = 716u; break;
			case TModoMuerte.M_ARDIENDO:
				switch (m_ModoMArdiendo)
				{
					case TModoMuerteArdiendo.MA_CON_MOVIMIENTO: m_uSecActual = m_pBicho.GetGEL().GetNumSecuenciaMuerto(m_uSecActual); break;
					case TModoMuerteArdiendo.MA_ATONTADO: m_uSecActual = 637u; break;
					case TModoMuerteArdiendo.MA_ATADO: m_uSecActual = 713u; break;
				}
				break;
			case TModoMuerte.M_ELECTROCUTADO: m_uSecActual = m_pBicho.GetGEL().GetNumSecuenciaMuerto(m_uSecActual); break;
			case TModoMuerte.M_EN_PARACAIDAS: m_uSecActual = 751u; break;
			case TModoMuerte.M_GESTIONADA_POR_MOTOR:
			case TModoMuerte.M_ARDIENDO_CON_MOVIMIENTO:
			case TModoMuerte.M_ARDIENDO_ATADO:
			case TModoMuerte.M_ARDIENDO_ATONTADO:
				break;
		}
	}

	/// <summary>
	/// Only creatures that started on the allied side move with allied mobility; every other
	/// initial side moves as German.
	/// </summary>
	private TTipoMovilidad GetTipoMovilidadTioArdiendo()
	{
		TTipoMovilidad uTipoMovilidad;

		switch (m_pBicho.GetTipoBandoInicial())
		{
			case CBichoEnums.TTipoBando.TB_NULO:
				{
					uTipoMovilidad = TTipoMovilidad.TMOV_ALEMAN;
				}
				break;
			case CBichoEnums.TTipoBando.TB_ALIADO:
				uTipoMovilidad = TTipoMovilidad.TMOV_ALIADO;
				break;
			case CBichoEnums.TTipoBando.TB_ALEMAN:
				uTipoMovilidad = TTipoMovilidad.TMOV_ALEMAN;
				break;
			default:
				uTipoMovilidad = TTipoMovilidad.TMOV_ALEMAN;
				break;
		}

		return uTipoMovilidad;
	}

	/// <summary>
	/// Chooses where a burning victim runs. A vector of DIST_CORRER_ARDIENDO points from the victim
	/// toward where the killer stood and is rotated by each table angle in turn; 180 degrees turns
	/// (150,0,0) into (-150,0,0), straight away from the killer. The first unobstructed trace ends
	/// the search. When every trace is blocked, the result is the closest reachable point of an
	/// attempt whose test distance beat the stored one.
	/// </summary>
	private TDescriptorPosicion GetPosDestinoArdiendo()
	{
		TAngulo[] aDeriveAngles = new TAngulo[]
		{
			TAngulo.MakeAnguloGrados(180), TAngulo.MakeAnguloGrados(DIST_CORRER_ARDIENDO), TAngulo.MakeAnguloGrados(210), TAngulo.MakeAnguloGrados(120), TAngulo.MakeAnguloGrados(210), TAngulo.c_90_Ang,
			TAngulo.MakeAnguloGrados(270), TAngulo.c_60_Ang, TAngulo.MakeAnguloGrados(300), TAngulo.MakeAnguloGrados(30), TAngulo.MakeAnguloGrados(330)
		};

		TDescriptorPosicion posBicho = m_pBicho.GetpDescPos();

		CMapa pMapa = posBicho.pSector.GetMapa();

		TVector3 vector = new TVector3();
		float fDist = -1.0f;

		bool bFound = false;

		TDescriptorPosicion posBestTry = new TDescriptorPosicion();
		posBestTry.DP_NULL();


		// The killer's position is read from the creature, as recorded by
		// RellenaPosDesdeLaQueMeMataron.
		GlobalMembers.SubVector(ref vector, m_pBicho.GetPosDesdeLaQueMeMataron().Posicion, posBicho.Posicion);
		GlobalMembers.NormalizeVector(ref vector);
		GlobalMembers.ScaleVector(ref vector, vector, DIST_CORRER_ARDIENDO);

		//Recorremos los ángulos y nos quedamos con la mejor opción
		for (int i = 0; i < aDeriveAngles.Length && !bFound; ++i)
		{
			TVector3 vClosestPoint = new TVector3();
			TSector pSectorDest = null;

			// Creamos un vector en la dirección opuesta a la posición del enemigo en base a los ángulos
			TVector3 testPos = new TVector3();

			float fSinA, fCosA;
			aDeriveAngles[i].SinCos(out fSinA, out fCosA);
			GlobalMembers.RotateVectorZ(ref testPos, vector, fCosA, fSinA);
			GlobalMembers.AddVector(ref testPos, testPos, posBicho.Posicion);

			// Chequeamos si el vector que hemos creado pilla algún obstáculo
			bFound = pMapa.TraceLineMoveConMovilidadYEsquivables(posBicho.Posicion, testPos, posBicho.pSector, GetTipoMovilidadTioArdiendo(), ref pSectorDest, ref vClosestPoint, null, null);

			// Si no ha pillado el obstáculo, nos lo apuntamos como destino, si esque no hay nada mejor
			if (bFound)
			{
				posBestTry.pSector = pSectorDest;
				posBestTry.Posicion = testPos;
			}
			else
			{
				float fNewDist = GlobalMembers.Dist2Vector(testPos, posBicho.Posicion);
				if (fNewDist > fDist)
				{
					posBestTry.pSector = pSectorDest;
					posBestTry.Posicion = vClosestPoint;
					fDist = fNewDist;
				}
			}
		}

		return posBestTry;
	}

	/// <summary>
	/// Only the plain death turns while falling. The total turn is taken from the table by game
	/// round modulo 7 and spread over the frames up to the FIN_GIRO_MUERTE marker. For example,
	/// round 9 picks entry 2 (30 degrees); as 9 is odd the turn is negated, and over 15 frames it
	/// is -2 degrees per tick.
	/// </summary>
	private void InitCambiaAngulo()
	{
		TAngulo[] aAngles = new TAngulo[]
		{
			TAngulo.MakeAnguloGrados(0), TAngulo.MakeAnguloGrados(15.0f), TAngulo.MakeAnguloGrados(30.0f), TAngulo.c_45_Ang, TAngulo.c_60_Ang, TAngulo.MakeAnguloGrados(75.0f), TAngulo.c_90_Ang
		};

		if (m_ModoMuerte == TModoMuerte.M_NORMAL)
		{
			m_iTimerGiro = (int)m_pBicho.Anim_GetFrameMarcaTiempo(m_uSecActual, "FIN_GIRO_MUERTE");

			if (m_iTimerGiro > 0)
			{
				UInt32 uVuelta = (UInt32)Globals.g_pJuego.GetVueltaPartida();

				m_IncrAngGiroMientrasCae.Set(aAngles[uVuelta % aAngles.Length]);
				m_IncrAngGiroMientrasCae.SetDiv((UInt32)m_iTimerGiro);

				if ((uVuelta & 1) != 0)
				{
					m_IncrAngGiroMientrasCae.SetResta(TAngulo.c_ZeroAng, m_IncrAngGiroMientrasCae);
				}
			}
		}
		else
		{
			m_iTimerGiro = -1;
		}
	}

	/// <summary>
	/// NotExpired holds true while the timer is above 0, so a timer of 15 applies the turn on
	/// exactly 15 ticks, and a timer of -1 applies none.
	/// </summary>
	private void RunCambiaAngulo()
	{
		if (NotExpired(ref m_iTimerGiro))
		{
			TAngulo angActual = m_pBicho.GetAngulo();

			TAngulo angFinal = new TAngulo();
			angFinal.SetSuma(angActual, m_IncrAngGiroMientrasCae);

			m_pBicho.SetAngulo(angFinal);
		}
	}

	/// <summary>
	/// Applies the pending life when the impact timer fires, or when a burning run ends, and moves
	/// to hurt or dying. Nothing fires while the creature's current life is 0.
	/// </summary>
	private void RunImpacto()
	{
		Boolean bFin = false;

		if (m_pBicho.GetVidaActual() != 0)
		{
			if (Expired(ref m_iTimerImpacto))
			{
				bFin = true;
			}
			else if (m_ModoMuerte == TModoMuerte.M_ARDIENDO && m_ModoMArdiendo == TModoMuerteArdiendo.MA_CON_MOVIMIENTO)
			{
				bFin = MovimientoTerminado();
			}
		}

		if (bFin)
		{
			m_pBicho.SetVidaActual(m_iVidaTrasImpacto);
			PonEnEstado((m_iVidaTrasImpacto != 0) ? TEstadoInterno.ST_HERIDO : TEstadoInterno.ST_MURIENDO);
		}
	}

	/// <summary>
	/// Records the killer and where the hit came from. A direct attacker's position goes in the
	/// first slot; a dummy's position goes in the second, with the dummy's owner as killer. The
	/// kill type depends on the killer's posture or situation.
	/// </summary>
	private void RellenaPosDesdeLaQueMeMataron(CBicho pBicho, CDummy pDummy, TDescriptorPosicion pDescPos)
	{
		TDescriptorPosicion DescPos = new TDescriptorPosicion();
		TDescriptorPosicion DescPosDummy = new TDescriptorPosicion();
		CBicho pBichoEnemigo = null;

		DescPos.DP_NULL();
		DescPosDummy.DP_NULL();

		if (pBicho != null)
		{
			pBichoEnemigo = pBicho;
			DescPos.CopyFrom(pDescPos);
		}
		else if (pDummy != null)
		{
			pBichoEnemigo = pDummy.GetBicho();
			DescPosDummy.CopyFrom(pDummy.GetDescPos());
		}

		if (pBichoEnemigo != null)
		{
			// A killer without a GEL is treated as logical state 0.
			CGestorEstadosLogicos.TEstadoLogico uEstadoLogico = (pBichoEnemigo.GetGEL() != null ? pBichoEnemigo.GetGEL().GetEstadoLogico() : 0u);

			if (uEstadoLogico == CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO || uEstadoLogico == CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO)
			{
				m_pBicho.SetTipoAsesinato(1u);
			}
			else if (pBichoEnemigo.CompruebaEstaMirandoPorVentana())
			{
				m_pBicho.SetTipoAsesinato(2u);
				m_pBicho.SetVentanaDesdeLaQueMeMataron(pBichoEnemigo.GetBichoVentanaAsomado());
			}
			else if (pBichoEnemigo.FormoParteDeUnGrupoDeEnemigos())
			{
				m_pBicho.SetTipoAsesinato(4u);
				m_pBicho.SetVentanaDesdeLaQueMeMataron(pBichoEnemigo.GetBichoVentanaAsomado());
			}
		}

		m_pBicho.SetPosicionDesdeLaQueMeMataron(DescPos, DescPosDummy, -1);
		m_pBicho.SetBichoQueMeMato(pBichoEnemigo);
		m_pBicho.SetPorQuienHasSidoAtendido(null);

	}

	/// <summary>
	/// Creatures that started on the allied side are never paused. The movement manager is paused
	/// when present, not already paused and the motor allows pausing on hurt; otherwise the motor
	/// itself is paused.
	/// </summary>
	private void PausarMotorOGestorMovimientoSiToca()
	{
		if (m_pBicho.GetTipoBandoInicial() != CBichoEnums.TTipoBando.TB_ALIADO)
		{
			if (m_pGMov != null && m_pGMov.GetEstadoAunqueHayaSidoParado() != CGestorMovimiento.TEstadoEjec.STE_PAUSADO && m_pBicho.GetMotor().PausarPorHerido() == true)
			{
				m_pGMov.Pausa();
			}
			else if (m_pBicho.GetMotor().PausarPorHerido() == true && !m_pBicho.GetMotor().EstaPausado())
			{
				m_pBicho.GetMotor().Pausa();
			}
		}
	}

	/// <summary>
	/// Resumes the movement manager if it is paused, or else the motor if that is paused, whatever
	/// the creature's side.
	/// </summary>
	private void ContinuarMotorOGestorMovimientoSiToca()
	{
		if (m_pGMov != null && m_pGMov.GetEstadoAunqueHayaSidoParado() == CGestorMovimiento.TEstadoEjec.STE_PAUSADO)
		{
			m_pGMov.Despausa();
		}
		else if (m_pBicho.GetMotor().EstaPausado())
		{
			m_pBicho.GetMotor().Despausa();
		}
	}

	private void PararMotorOGestorMovimiento()
	{
		if (m_pGMov != null)
		{
			m_pGMov.Para();
		}
		else
		{
			m_pBicho.GetMotor().Para();
		}
	}

	/// <summary>
	/// Returns the dummy only while it is visible, so that the four animation helpers below copy
	/// changes to it only in that case.
	/// </summary>
	private CDummy GetDummySiVisible()
	{
		CDummy pDummy = m_pBicho.GetDummy();
		if (pDummy == null || !pDummy.GetVisible())
		{
			return null;
		}

		return pDummy;
	}

	private void HombreEnLlamas(Boolean bQuiere)
	{
		CDummy pDummy = GetDummySiVisible();

		m_pBicho.Anim_HombreEnLlamas(bQuiere);
		
		if (pDummy != null)
		{
			pDummy.Anim_HombreEnLlamas(bQuiere);
		}
	}

	private void SetQuiereSecHerido(bool bQuiere, UInt32 uSec)
	{
		CDummy pDummy = GetDummySiVisible();

		m_pBicho.Anim_SetQuiereSecHerido(bQuiere, uSec);

		if (pDummy != null)
		{
			pDummy.Anim_SetQuiereSecHerido(bQuiere, uSec);
		}
	}

	private void SetSecLibre(UInt32 uSec)
	{
		CDummy pDummy = GetDummySiVisible();

		m_pBicho.Anim_SetSecLibre(uSec);

		if (pDummy != null)
		{
			pDummy.Anim_SetSecLibre(uSec);
		}
	}

	private void QuitaSecuencia()
	{
		CDummy pDummy = GetDummySiVisible();

		m_pBicho.Anim_QuitaSecLibre();

		if (pDummy != null)
		{
			pDummy.Anim_QuitaSecLibre();
		}
	}

	/// <summary>
	/// A failed movement counts as finished, as a completed one does, so a blocked burning run
	/// still resolves its hit.
	/// </summary>
	private Boolean MovimientoTerminado()
	{
		Boolean bTerminado = false;

		switch (m_pGMov.GetEstado())
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				bTerminado = true;
				break;
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO: break;
		}

		return bTerminado;
	}

	/// <summary>
	/// Worked example: an allied chusma with initial life 0 takes the CHUSMA table value; if that
	/// is also not positive it gets 100, and a difficulty multiplier of 2 then gives 200. Creatures
	/// that started on neither the allied nor the German side keep multiplier 1. The result is
	/// written back as the initial life, so a second Attach scales it again.
	/// </summary>
	private void InitVida()
	{
		int iVida = m_pBicho.GetVidaInicial();

		if (iVida <= 0)
		{
			if (m_pBicho.GetTipoBandoInicial() == CBichoEnums.TTipoBando.TB_ALIADO)
			{
				iVida = m_pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA ? TablaInfo.FindVidaPorToken("CHUSMA") : TablaInfo.FindVidaPorToken(m_pBicho.GetToken());
			}
		}

		if (iVida <= 0)
		{
			iVida = VIDA_POR_DEFECTO;
		}

		int iMultiplicador = 1;

		if (m_pBicho.GetTipoBandoInicial() == CBichoEnums.TTipoBando.TB_ALIADO)
		{
			switch (Dificultad.GetNivelDificultadActual())
			{
				case Dificultad.ND_FACIL: iMultiplicador = Globals.g_pParametrosGlobales.GetPorIndice_Int_MULTIPLO_VIDA_ALIADOS_FACIL; break;
				case Dificultad.ND_NORMAL: iMultiplicador = Globals.g_pParametrosGlobales.GetPorIndice_Int_MULTIPLO_VIDA_ALIADOS_NORMAL; break;
				case Dificultad.ND_DIFICIL: iMultiplicador = Globals.g_pParametrosGlobales.GetPorIndice_Int_MULTIPLO_VIDA_ALIADOS_DIFICIL; break;
			}
		}
		else if (m_pBicho.GetTipoBandoInicial() == CBichoEnums.TTipoBando.TB_ALEMAN)
		{
			switch (Dificultad.GetNivelDificultadActual())
			{
				case Dificultad.ND_FACIL: iMultiplicador = Globals.g_pParametrosGlobales.GetPorIndice_Int_MULTIPLO_VIDA_ALEMANES_FACIL; break;
				case Dificultad.ND_NORMAL: iMultiplicador = Globals.g_pParametrosGlobales.GetPorIndice_Int_MULTIPLO_VIDA_ALEMANES_NORMAL; break;
				case Dificultad.ND_DIFICIL: iMultiplicador = Globals.g_pParametrosGlobales.GetPorIndice_Int_MULTIPLO_VIDA_ALEMANES_DIFICIL; break;
			}
		}

		iVida *= iMultiplicador;

		m_pBicho.SetVidaInicial(iVida);
		m_pBicho.SetVidaActual(iVida);
		m_iVidaTrasImpacto = iVida;
		m_Estado = TEstadoInterno.ST_NORMAL;
	}

	/// <summary>
	/// Being picked up while still dying forces death at once. This repeats the steps of
	/// EntraEnMuerto inline, but sets the burn timer to 0 rather than TIEMPO_ARDIENDO_EN_SUELO,
	/// loads the sack files for every ID and does not launch the dead sequence. The body is then
	/// attached to the carrier, and its kill information is cleared.
	/// </summary>
	private void MeCarga(CBicho pBicho, UInt32 uSec)
	{
		TDescriptorPosicion DescPos;

		if (m_Estado == TEstadoInterno.ST_MURIENDO)
		{
			m_Estado = TEstadoInterno.ST_MUERTO;
			m_EstadoOrden = TEstado.ST_CUMPLIDO;

			if (m_pBicho.TestEstaEnganchadoAPosicion())
			{
				m_pBicho.DesenganchaDePosicion();
			}

			m_pBicho.QuitaFlagMuriendo();

			if (m_pBicho.GetMotor() != null && m_ModoMuerte != TModoMuerte.M_GESTIONADA_POR_MOTOR && m_ModoMuerte != TModoMuerte.M_EN_PARACAIDAS)
			{
				m_pBicho.GetMotor().Muerete();
			}

			// Comunicamos a la IA que alguien ha muerto
			switch (IdAliado.GetIdAliadoPorBicho(m_pBicho))
			{
				case IdAliado.Val.ID_WHISKY: break;
				case IdAliado.Val.ID_NULO:
				case IdAliado.Val.ID_CURIE:
				case IdAliado.Val.ID_COMONDANTE_MERCENARIOS:
					Globals.g_pMundo.GetIntendencia().EVI_BichoDestruido(m_pBicho);
					break;
				default:
					if (Dificultad.GetNivelDificultadActual() != Dificultad.ND_FACIL)
					{
						Globals.g_pMundo.GetIntendencia().EVI_BichoDestruido(m_pBicho);
					}
					break;
			}

			if (m_pBicho.GetTipoBando() == CBichoEnums.TTipoBando.TB_ALIADO)
			{
				Globals.g_pJuego.GetSupraInterfaz().GetGestorGruposAliados().SacaMiembroDeGrupos(m_pBicho);
			}

			m_pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_MUERTO);
			m_pBicho.PonFlagMuerto();
			m_pBicho.GetGEL().SetZonaSelec_Muerto();
			m_pBicho.GetVolColision().SetAltura(ALTURA_COLISION_MUERTO);
			m_iTimerAnim = 0;

			// Al Whisky no se le puede arrastrar ahora mismo.
			if (IdAliado.GetIdAliadoPorBicho(m_pBicho) == IdAliado.Val.ID_WHISKY)
			{
				m_pBicho.GetFlagsCogible().Clear(2097152u);
			}

			switch (m_ModoMuerte)
			{
				case TModoMuerte.M_NORMAL:
					break;
				case TModoMuerte.M_ARDIENDO:
					m_iTimerQuemandose = 0;
					if (m_pBicho.GetTipoBando() == CBichoEnums.TTipoBando.TB_ALEMAN)
					{
						m_pBicho.GetFlags().Set(536870912u);
					}
					break;
				case TModoMuerte.M_DEGOLLADO:
				case TModoMuerte.M_ELECTROCUTADO:
					break;
				case TModoMuerte.M_BUCEANDO:
				case TModoMuerte.M_AHOGADO:
					m_pBicho.GetMotor().HundeteMuerto();
					break;
				case TModoMuerte.M_NADANDO:
					if (Dificultad.GetNivelDificultadActual() != Dificultad.ND_FACIL)
					{
						m_pBicho.GetMotor().HundeteMuerto();
						m_bTransferirCamaraAlMorir = true;
					}
					break;
				case TModoMuerte.M_EN_CABLE:
					m_bTransferirCamaraAlMorir = true;
					break;
				case TModoMuerte.M_EN_HABITACULO:
					Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 8u, true);
					break;
				case TModoMuerte.M_EN_CANALON:
				case TModoMuerte.M_CAYENDO:
				case TModoMuerte.M_SALTANDO:
				case TModoMuerte.M_GESTIONADA_POR_MOTOR:
					break;
			}

			m_iTimerFlags = TIEMPO_CADAVER_RECIENTE;

			// FFS cutre: empieza aquí
			if (m_bMostrarCadaveres == false)
			{
				if (m_ModoMuerte == TModoMuerte.M_ARDIENDO)
				{
					m_pBicho.Anim_CargaFicheroAni(ANI_SACO_QUEMADO);
				}
				else
				{
					if (m_pBicho.EstaDesnudo())
					{
						m_pBicho.Anim_CargaFicheroAni(ANI_SACO_DESNUDO);
					}
					else
					{
						m_pBicho.Anim_CargaFicheroAni(ANI_SACO);
					}
				}
			}
			// FFS cutre: termina aquí.

		}

		m_pBicho.Anim_Muerto(false);
		m_pBicho.Anim_Engancha(pBicho);
		DescPos = new TDescriptorPosicion();
		DescPos.DP_NULL();
		m_pBicho.SetPosicionDesdeLaQueMeMataron(DescPos, DescPos, -1);
		m_pBicho.SetTipoAsesinato(0u);
		m_pBicho.SetPorQuienHasSidoAtendido(null);
	}

	/// <summary>
	/// Releasing puts the body back on a free ground corpse sequence, marks the animation dead and
	/// tells the motor, if there is one.
	/// </summary>
	private void MeSuelta()
	{
		m_pBicho.Anim_Desengancha();
		m_pBicho.Anim_SetSecLibre(50u);

		m_pBicho.Anim_Muerto(true);

		if (m_pBicho.GetMotor() != null)
		{
			m_pBicho.GetMotor().EresFiambreYTeHanSoltado();
		}
	}

	/// <summary>
	/// Returns a hurt sound identifier, or 0 for none. Some creature types have their own sound,
	/// soldiers pick one by language, and other types depend on two visibility bits, which are read
	/// from the attached creature and not from the argument.
	/// </summary>
	private UInt32 GetFliHerido(CBicho _pBicho)
	{
		UInt32 uFli = Base.STR2FLI('H', 'E', 'R', 'I');

		if (_pBicho != null)
		{
			switch (_pBicho.GetTipoBicho())
			{
				case TipoBicho.TPB_MORSA: uFli = Base.STR2FLI('M', 'O', 'R', 'S'); break;
				case TipoBicho.TPB_PINGUINO: uFli = Base.STR2FLI('P', 'N', 'G', 'N'); break;
				case TipoBicho.TPB_PATRULLERO:
				case TipoBicho.TPB_SOLDADO:
					{
						if (_pBicho.GetHabloEnAleman())
						{
							uFli = Base.STR2FLI('A', 'L', '1', '4');
						}
						else if (_pBicho.GetHabloEnJapones())
						{
							uFli = Base.STR2FLI('J', 'P', '1', '4');
						}
					}
					break;
				default:
					{
						if (m_pBicho.GetFlagsVisibilidad().IsSet(22))
						{
							uFli = Base.STR2FLI('P', 'E', 'R', '1');
						}
						else if (m_pBicho.GetFlagsVisibilidad().IsSet(26))
						{
							uFli = 0;
						}
					}
					break;
			}
		}

		return uFli;
	}

	/// <summary>
	/// A result of 0 means no sound, and LanzaSonido checks for that. The two animal types and
	/// creatures with either visibility bit set stay silent.
	/// </summary>
	private UInt32 GetFliLogicoMuerto(CBicho _pBicho)
	{
		UInt32 uFli = Base.STR2FLI('C', 'A', 'C', 'U');

		if (_pBicho != null)
		{
			switch (_pBicho.GetTipoBicho())
			{
				case TipoBicho.TPB_MORSA: uFli = 0; break;
				case TipoBicho.TPB_PINGUINO: uFli = 0; break;
				default:
					{
						if (m_pBicho.GetFlagsVisibilidad().IsSet(22))
						{
							uFli = 0;
						}
						else if (m_pBicho.GetFlagsVisibilidad().IsSet(26))
						{
							uFli = 0;
						}
					}
					break;
			}
		}

		return uFli;
	}

	/// <summary>
	/// The creature type picks a first sound identifier, and the death mode then overrides it:
	/// throat cuts and burning deaths are silent (the burning scream already played on the hit),
	/// and diving or drowned deaths use the underwater table.
	/// </summary>
	private UInt32 GetFliFisicoMuerto(CBicho _pBicho)
	{
		UInt32 uFli = Base.STR2FLI('M', 'U', 'E', '1');

		if (_pBicho != null)
		{
			switch (_pBicho.GetTipoBicho())
			{
				case TipoBicho.TPB_MORSA: uFli = 0; break;
				case TipoBicho.TPB_PINGUINO: uFli = 0; break;
				case TipoBicho.TPB_PATRULLERO:
				case TipoBicho.TPB_SOLDADO:
					{
						if (_pBicho.GetHabloEnAleman())
						{
							uFli = GetFliMuertoTabla(TMiniMuerte.MM_NORMAL_ALE);
						}
						else if (_pBicho.GetHabloEnJapones())
						{
							uFli = GetFliMuertoTabla(TMiniMuerte.MM_NORMAL_JAPO);
						}
					}
					break;
				default:
					{
						if (m_pBicho.GetFlagsVisibilidad().IsSet(22))
						{
							uFli = 0;
						}
						else if (m_pBicho.GetFlagsVisibilidad().IsSet(26))
						{
							uFli = 0;
						}
					}
					break;
			}
		}

		switch (m_ModoMuerte)
		{
			case TModoMuerte.M_DEGOLLADO: uFli = 0; break;
			case TModoMuerte.M_BUCEANDO:
			case TModoMuerte.M_AHOGADO:
				uFli = GetFliMuertoTabla(TMiniMuerte.MM_SUBMARINA); break;
			case TModoMuerte.M_ARDIENDO:
			case TModoMuerte.M_ARDIENDO_CON_MOVIMIENTO:
			case TModoMuerte.M_ARDIENDO_ATADO:
			case TModoMuerte.M_ARDIENDO_ATONTADO:
				uFli = 0; break;
		}

		return uFli;
	}

	/// <summary>
	/// Hands out the table's sounds in turn and returns 0 for an unknown key. SonidoATocar lives in
	/// a static table, so every instance shares the rotation: for MM_NORMAL_ALE, calls return its
	/// first sound, then its second, then its first again.
	/// </summary>
	private UInt32 GetFliMuertoTabla(TMiniMuerte MM)

	{
		int iTamTabla = s_aRelacionMuerteSonido.Length;
		UInt32 res = 0;
		int i;
		for (i = 0; i < iTamTabla; ++i)
		{
			if (MM == s_aRelacionMuerteSonido[i].ModoMuerte)
			{
				res = s_aRelacionMuerteSonido[i].Sonidos[s_aRelacionMuerteSonido[i].SonidoATocar];
				s_aRelacionMuerteSonido[i].SonidoATocar++;
				if (s_aRelacionMuerteSonido[i].SonidoATocar >= s_aRelacionMuerteSonido[i].NumSonidos)
				{
					s_aRelacionMuerteSonido[i].SonidoATocar = 0;
				}
				i = iTamTabla;
			}
		}

		return res;
	}

	/// <summary>
	/// Scales the suit's iNumRetales by the last impact's table value out of VIDA_POR_DEFECTO, with
	/// integer division. A pistol kill (75) turns 20 into 15, and 7 into 5. An impact type not in
	/// the table leaves iVidaTraje at 0, which sets the count to 0.
	/// </summary>
	private void AsignaValorTrajeDespuesDeMuerte()
	{
		int i, iVidaTraje = 0;

		// Comprobamos si tenemos traje
		CBicho pTraje = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_TRAJEGENERICO);
		if ((!m_pBicho.EstaDesnudo()) && (pTraje != null))
		{
			for (i = 0; i < m_iTamanoTablaRelacionMuerteTraje; ++i)
			{
				if (m_TipoUltimoImpacto == m_aRelacionMuerteTraje[i].TipoImpacto)
				{
					iVidaTraje = m_aRelacionMuerteTraje[i].VidaTraje;
					i = m_iTamanoTablaRelacionMuerteTraje;
				}
			}

			// Lo añadimos estropeao
			TInfoTraje pInfoTraje = (TInfoTraje)pTraje.GetInfoEspecial();

			if (pInfoTraje != null)
			{
				pInfoTraje.iNumRetales = (pInfoTraje.iNumRetales * iVidaTraje) / VIDA_POR_DEFECTO;
			}
		}
	}

	/// <summary>
	/// Resets every field but m_deadOrInjured. The pending life of -1 is not 0, so the first hit is
	/// accepted; the -1 timers are idle; and m_bPonMuertoQuieto true lets the first dead pass place
	/// the body.
	/// </summary>
	private void BorraVars()
	{
		m_pBicho = null;
		m_Estado = TEstadoInterno.ST_NORMAL;
		m_EstadoOrden = TEstado.ST_SIN_HACER_NADA;
		m_iVidaTrasImpacto = -1;
		m_ModoMuerte = TModoMuerte.M_NORMAL;
		m_uSecActual = UInt32.MaxValue;
		m_pGMov = null;
		m_iTimerImpacto = -1;
		m_iTimerAnim = -1;
		m_iTimerGiro = -1;
		m_iTimerFlags = -1;
		m_iTimerQuemandose = -1;
		m_IncrAngGiroMientrasCae.SetZero();
		m_FlagsVistaPreMortem.ClearAll();
		m_bPonMuertoQuieto = true;
		m_bTransferirCamaraAlMorir = false;
		m_ModoMArdiendo = TModoMuerteArdiendo.MA_CON_MOVIMIENTO;
		m_bSoloSangre = false;
		m_bSecuenciaArdiendo = true;
		m_bIgnifugo = false;
		m_bFaseMotorMuriendoEnParacaidas = false;

		m_bMostrarCadaveres = true;
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// Only patrol and soldier types play the German death and hurt screams in LanzaSonido.
	/// </summary>
	private Boolean EsTipoBichoQueSeQueja(TipoBicho uTipoBicho)
	{
		Boolean bRes = false;

		switch (uTipoBicho)
		{
			case TipoBicho.TPB_PATRULLERO:
			case TipoBicho.TPB_SOLDADO:
				bRes = true;
				break;
		}

		return bRes;
	}

	/// <summary>
	/// Returns true exactly once, on the call where the counter reads 0, and counts down to -1
	/// after it. A counter at -1 stays there and never fires.
	/// </summary>
	static private Boolean Expired(ref int piCounter)
	{
		Boolean bRes = piCounter == 0;
		if (piCounter >= 0)
		{
			--piCounter;
		}
		return bRes;
	}

	/// <summary>
	/// Returns true while the counter is above 0 and counts it down; it returns false on the call
	/// that takes it from 0 to -1.
	/// </summary>
	static private Boolean NotExpired(ref int piCounter)
	{
		Boolean bRes = piCounter > 0;
		if (piCounter >= 0)
		{
			--piCounter;
		}
		return bRes;
	}

	/// <summary>
	/// Works only in ST_NORMAL. Each call there increments the counter, and only when its low five
	/// bits are zero (every 32nd call) does it switch state, to dying when isInjured is true or
	/// straight to dead otherwise, skipping EntraEnMuriendo. It returns true only on a switch.
	/// </summary>
	public bool SetDeadOrInjured(bool isInjured)
	{
		if (m_Estado == TEstadoInterno.ST_NORMAL)
		{
			m_deadOrInjured++;

			if ((m_deadOrInjured & 31) == 0)
			{
				if (isInjured)
				{
					PonEnEstado(TEstadoInterno.ST_MURIENDO);
				}
				else
				{
					PonEnEstado(TEstadoInterno.ST_MUERTO);
				}

				return true;
			}
		}

		return false;
	}


	/// <summary>
	/// For each impact type, the share of the suit's iNumRetales, out of VIDA_POR_DEFECTO, that
	/// survives the death; the two entries that use TIEMPO_CADAVER_RECIENTE get its value of 50.
	/// </summary>
	static private TRelacionMuerteTraje[] m_aRelacionMuerteTraje = new TRelacionMuerteTraje[]
    {
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.ARPON, VidaTraje = 90 },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.PISTOLA, VidaTraje = 75 },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.CUCHILLO, VidaTraje = 75 },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.CUCHILLO_CUELLO, VidaTraje = VIDA_POR_DEFECTO },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.RIFLE, VidaTraje = 80 },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.RIFLECORTO, VidaTraje = TIEMPO_CADAVER_RECIENTE },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.METRALLETA, VidaTraje = TIEMPO_CADAVER_RECIENTE },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.CANION, VidaTraje = 5 },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.EXPLOSION, VidaTraje = 5 },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.ATROPELLO, VidaTraje = VIDA_POR_DEFECTO },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.IMPACTO_SALVAJE, VidaTraje = VIDA_POR_DEFECTO },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.CONGELACION, VidaTraje = VIDA_POR_DEFECTO },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.VENENO, VidaTraje = VIDA_POR_DEFECTO },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.LANZALLAMAS, VidaTraje = 5 },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.MORDISCO_TIBURON, VidaTraje = 25 },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.MORDISCO_CUELLO, VidaTraje = VIDA_POR_DEFECTO },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.MORDISCO_PIERNA, VidaTraje = 75 },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.VAPOR, VidaTraje = VIDA_POR_DEFECTO },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.MORDISCO_MORSA, VidaTraje = 25 },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.MORDISCO_COCODRILO, VidaTraje = 25 },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.GENERICO, VidaTraje = VIDA_POR_DEFECTO },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.GOLPE_JAIMITO, VidaTraje = VIDA_POR_DEFECTO },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.ELECTRICO, VidaTraje = 75 },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.CAIDA, VidaTraje = 75 },
		new TRelacionMuerteTraje { TipoImpacto = CImpacto.TTipoImpacto.AHOGO, VidaTraje = VIDA_POR_DEFECTO }
	};

	/// <summary>
	/// Static field initializers run in textual order, so this count is only correct while the
	/// array above stays declared before it.
	/// </summary>
	static private int m_iTamanoTablaRelacionMuerteTraje = m_aRelacionMuerteTraje.Length;

	public class TRelacionMuerteTraje
    {
		public CImpacto.TTipoImpacto TipoImpacto;
		public int VidaTraje;
	}

	/// <summary>
	/// Maps each death sequence the motor reports to the static sequence that
	/// RunMuriendoGestionadaPorMotor sets as free.
	/// </summary>
	static private TRelacionMuerteMotorSecuenciaEstatica[] m_aRelacionMuerteMotorSecuenciaEstatica = new TRelacionMuerteMotorSecuenciaEstatica[]
	{
		new TRelacionMuerteMotorSecuenciaEstatica() { SecOriginal = 450u, SecEstatica = 454u },
		new TRelacionMuerteMotorSecuenciaEstatica() { SecOriginal = 451u, SecEstatica = 455u },
		new TRelacionMuerteMotorSecuenciaEstatica() { SecOriginal = 452u, SecEstatica = 456u },
		new TRelacionMuerteMotorSecuenciaEstatica() { SecOriginal = 453u, SecEstatica = 457u }
	};

	/// <summary>
	/// Relies on the same textual order as the suit table count: the array must stay above this
	/// line.
	/// </summary>
	static private int m_iTamanoTablaRelacionMuerteMotorSecuenciaEstatica = m_aRelacionMuerteMotorSecuenciaEstatica.Length;

	public class TRelacionMuerteMotorSecuenciaEstatica
    {
		public uint SecOriginal;
        public uint SecEstatica;
	}

	/// <summary>
	/// Static and mutable: SonidoATocar advances on every GetFliMuertoTabla call, so the rotation
	/// position is shared by all instances and survives across deaths.
	/// </summary>
	static private TRelacionMuerteSonido[] s_aRelacionMuerteSonido = new TRelacionMuerteSonido[]
        {
            new TRelacionMuerteSonido
            {
                ModoMuerte = TMiniMuerte.MM_SUBMARINA,
                NumSonidos = 6,
                SonidoATocar = 0,
                Sonidos = new uint[]
                {
                    Base.STR2FLI('B', 'U', 'J', '1'), Base.STR2FLI('B', 'U', 'J', '2'), Base.STR2FLI('B', 'U', 'J', '3'), Base.STR2FLI('B', 'U', 'J', '4'), Base.STR2FLI('B', 'U', 'J', '5'), Base.STR2FLI('B', 'U', 'J', '6')
                }
            },
            new TRelacionMuerteSonido
            {
                ModoMuerte = TMiniMuerte.MM_ARDIENDO_ALE,
                NumSonidos = 4,
                SonidoATocar = 0,
                Sonidos = new UInt32[]
                {
                    Base.STR2FLI('M', 'P', 'L', '1'), Base.STR2FLI('M', 'P', 'L', '2'), Base.STR2FLI('M', 'P', 'L', '3'), Base.STR2FLI('M', 'P', 'L', '4'), 0, 0
                }
            },
            new TRelacionMuerteSonido
            {
                ModoMuerte = TMiniMuerte.MM_ARDIENDO_JAPO,
                NumSonidos = 3,
                SonidoATocar = 0,
                Sonidos = new UInt32[]
                {
                    Base.STR2FLI('M', 'P', 'J', '1'), Base.STR2FLI('M', 'P', 'J', '2'), Base.STR2FLI('M', 'P', 'J', '3'), 0, 0, 0
                }
            },
            new TRelacionMuerteSonido
            {
                ModoMuerte = TMiniMuerte.MM_NORMAL_ALE,
                NumSonidos = 2,
                SonidoATocar = 0,
                Sonidos = new UInt32[]
                {
                    Base.STR2FLI('A', 'L', '1', '1'), Base.STR2FLI('A', 'L', '1', '4'), 0, 0, 0, 0
                }
            },
            new TRelacionMuerteSonido
            {
                ModoMuerte = TMiniMuerte.MM_NORMAL_JAPO,
                NumSonidos = 2,
                SonidoATocar = 0,
                Sonidos = new UInt32[]
                {
                    Base.STR2FLI('J', 'P', '1', '1'), Base.STR2FLI('J', 'P', '1', '4'), 0, 0, 0, 0
                }
            }
         };

	public class TRelacionMuerteSonido
    {
		public TMiniMuerte ModoMuerte;
		/// <summary>
		/// Must not exceed the length of Sonidos, or the rotation in GetFliMuertoTabla indexes past
		/// the array; the zero padding after it is never reached.
		/// </summary>
		public int NumSonidos;
		public int SonidoATocar;
		public UInt32[] Sonidos = new UInt32[6];
	 };
}
