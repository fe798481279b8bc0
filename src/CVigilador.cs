/// <summary>
/// Points a creature's head and body and sets up its vision cone, as a per-tick state machine.
/// Public commands such as FijaVistaEnTarget, FijaVistaEnPunto, Escanear, MirarLados and
/// MirarAlrededor choose a TEstadoEjec. Run then calls the matching Run* step, and
/// GestionarGiroCabeza pushes m_AngCabeza into the animation and the CVista. Body turns go to the
/// linked CGestorMovimiento through GiraCuerpo, and the preparing states poll its state to move on.
/// Init clears the creature and the movement manager, so Attach and LigaGestorMovimiento must
/// follow it before Run, which uses both.
/// </summary>
public class CVigilador : ISavRWSerialise
{
	private const float RANGO_CORTO_DEFECTO = 300f;
	private const float RANGO_NORMAL_DEFECTO = 600f;
	private const float RANGO_LARGO_DEFECTO = 601f;
	private const uint TIEMPO_MIRANDO_EN_LADO = 8;
	/// <summary>
	/// Length of each probe ray cast by LanzaRayo.
	/// </summary>
	private const float DIST_CHOQUE = 15f;

	/// <summary>
	/// States are grouped by where they sit between the underscore sentinels. Ejecutando, Cumplido
	/// and Fallado test strict ranges, so a new state must go between the right pair, and the
	/// sentinels themselves belong to no group. The FIJANDO and ENCARANDO states sit in the
	/// completed range even though Run keeps servicing them, so callers see Cumplido while a target
	/// is still being tracked.
	/// </summary>
	public enum TEstadoEjec
	{
		_INICIO_EJECUTANDO_,
		STE_PREPARANDO_FIJANDO_EN_TARGET,
		STE_PREPARANDO_FIJANDO_EN_BICHO,
		STE_PREPARANDO_FIJANDO_EN_PUNTO,
		STE_PREPARANDO_ENCARANDO,
		STE_MIRANDO_LADOS,
		STE_MIRANDO_ALREDEDOR,
		STE_ESCANEANDO,
		STE_APROX_A_PUNTO_SIEMPRE,
		_FIN_EJECUTANDO_,

		_INICIO_CUMPLIDO_,
		STE_FIJANDO_EN_TARGET,
		STE_FIJANDO_EN_BICHO,
		STE_FIJANDO_EN_PUNTO,
		STE_ENCARANDO,
		STE_CUMPLIDO_MIRAR_ALREDEDOR,
		STE_CUMPLIDO_MIRAR_LADOS,
		STE_HACIENDO_NADA,
		_FIN_CUMPLIDO_,

		_INICIO_FALLADO_,
		STE_FALLADO_FIJANDO_EN_TARGET,
		STE_FALLADO_FIJANDO_EN_PUNTO,
		STE_FALLADO_FIJANDO_EN_BICHO,
		STE_FALLADO_ENCARANDO,
		_FIN_FALLADO_
	}

	public enum TEstadoPublico
	{
		STP_EJECUTANDO,
		STP_CUMPLIDO,
		STP_FALLADO,
		STP_PAUSADO
	}

	/// <summary>
	/// Bit flags in three groups (focus, range, width), combined into m_uOperacionAlFijar.
	/// GestionarOperacionAlFijar only tests the ENFOCAR/DESENFOCAR, ALARGAR/ACORTAR and
	/// AMPLIAR/REDUCIR bits, so the NORMAL bits only make the value non-zero. The default 73 used
	/// by the point commands is 1 + 8 + 64, which is all three NORMAL flags.
	/// </summary>
	public enum TOperacionAlFijar
	{
		OF_NINGUNA = 0,
		OF_ENF_NORMAL = 1,
		OF_ENF_ENFOCAR = 2,
		OF_ENF_DESENFOCAR = 4,
		OF_RAN_NORMAL = 8,
		OF_RAN_ALARGAR = 16,
		OF_RAN_ACORTAR = 32,
		OF_ANG_NORMAL = 64,
		OF_ANG_AMPLIAR = 128,
		OF_ANG_REDUCIR = 256
	}

	/// <summary>
	/// Three subtypes, three cone widths and three ranges that the view can be switched between,
	/// plus the sweep limit and step. Init fills it, and GestionarOperacionAlFijar picks one of
	/// each group from it.
	/// </summary>
	public class TParametrosVista : ISavRWSerialise
	{
		public uint uSubTipoNormal;
		public uint uSubTipoEnfocada;
		public uint uSubTipoDesenfocada;
		public TAngulo AngAmplReducida;
		public TAngulo AngAmplNormal;
		public TAngulo AngAmplAmpliada;
		public TAngulo AngMaxBarrido;
		public TAngulo AngDeltaEscanear;
		public float fRangoCorto;
		public float fRangoNormal;
		public float fRangoLargo;

		/// <summary>
		/// The same call both reads and writes, so the field order here is the save format;
		/// reordering or inserting fields misaligns reading of existing saves.
		/// </summary>
		public int Serialise(ISavRW _pRW)
		{
			uSubTipoNormal = _pRW.savType(uSubTipoNormal);
			uSubTipoEnfocada = _pRW.savType(uSubTipoEnfocada);
			uSubTipoDesenfocada = _pRW.savType(uSubTipoDesenfocada);
			AngAmplReducida = _pRW.savType(AngAmplReducida);
			AngAmplNormal = _pRW.savType(AngAmplNormal);
			AngAmplAmpliada = _pRW.savType(AngAmplAmpliada);
			AngMaxBarrido = _pRW.savType(AngMaxBarrido);
			AngDeltaEscanear = _pRW.savType(AngDeltaEscanear);
			fRangoCorto = _pRW.savType(fRangoCorto);
			fRangoNormal = _pRW.savType(fRangoNormal);
			fRangoLargo = _pRW.savType(fRangoLargo);
			return 0;
		}

		public void CopyFrom(CVigilador.TParametrosVista aSrc)
		{
			uSubTipoNormal = aSrc.uSubTipoNormal;
			uSubTipoEnfocada = aSrc.uSubTipoEnfocada;
			uSubTipoDesenfocada = aSrc.uSubTipoDesenfocada;
			AngAmplReducida = aSrc.AngAmplReducida;
			AngAmplNormal = aSrc.AngAmplNormal;
			AngAmplAmpliada = aSrc.AngAmplAmpliada;
			AngMaxBarrido = aSrc.AngMaxBarrido;
			AngDeltaEscanear = aSrc.AngDeltaEscanear;
			fRangoCorto = aSrc.fRangoCorto;
			fRangoNormal = aSrc.fRangoNormal;
			fRangoLargo = aSrc.fRangoLargo;
		}

		public TParametrosVista()
		{
			uSubTipoNormal = 0;
			uSubTipoEnfocada = 0;
			uSubTipoDesenfocada = 0;
			fRangoCorto = 0f;
			fRangoNormal = 0f;
			fRangoLargo = 0f;
			AngAmplReducida.SetZero();
			AngAmplNormal.SetZero();
			AngAmplAmpliada.SetZero();
			AngMaxBarrido.SetZero();
			AngDeltaEscanear.SetZero();
		}
	}

	/// <summary>
	/// Operation codes stored as the first value of each pair in RunMirandoAlrededor_s_Operaciones.
	/// RUMA_CUMPLE is 0, so the zero-filled padding pairs end a sequence.
	/// </summary>
	private enum TOperacionRuma
	{
		RUMA_CUMPLE = 0,
		RUMA_GIRA = 1,
		RUMA_LADOS = 2,
		RUMA_ESPERA = 3
	}

	private bool m_bOk;

	private CBicho m_pBicho;

	private CGestorMovimiento m_pGMov;

	/// <summary>
	/// Holds a TEstadoEjec as uint. It changes through PonEnEstado, except in BorraVars and
	/// Serialise.
	/// </summary>
	private uint m_uEstado;

	/// <summary>
	/// Countdown shared by the pause at each side in PasoMiraLados and by the RUMA_ESPERA step.
	/// Both use post-decrement, so a value of 8 lasts nine polls.
	/// </summary>
	private uint m_uTimer;

	/// <summary>
	/// Side glances left for PasoMiraLados. Reaching zero recentres the head, and one more
	/// decrement wraps to uint.MaxValue, which is the completion signal.
	/// </summary>
	private uint m_uVecesEnLado;

	/// <summary>
	/// Head angle relative to the body; GestionarGiroCabeza sends it out each tick.
	/// </summary>
	private TAngulo m_AngCabeza;

	/// <summary>
	/// Body-relative turn for GiraCuerpo in the fixing and looking-around states, and head target
	/// for PasoCabeza in the scanning, side-looking and approach states.
	/// </summary>
	private TAngulo m_AngDeseado;

	/// <summary>
	/// Signed per-tick head step for PasoCabeza; its sign gives the direction of travel.
	/// </summary>
	private TAngulo m_AngDelta;

	private TAngulo m_TopeBarridoIzdo;

	private TAngulo m_TopeBarridoDcho;

	/// <summary>
	/// Low 31 bits hold the step index within the current looking-around row. The top bit marks
	/// that the step's start action has run and its end condition is now being polled.
	/// </summary>
	private uint m_uFaseAlrededor;

	/// <summary>
	/// Four-bit result of the probe rays, 0 to 15, used as the row of
	/// RunMirandoAlrededor_s_Operaciones.
	/// </summary>
	private uint m_uComposicionDeLugar;

	// Focused (2), long range (0x10) and widened (0x80): the operation FijaVistaEnTarget takes by default.
	public const uint AQUIEN_VEO_TODO = 146u;

	/// <summary>
	/// TOperacionAlFijar flags waiting for GestionarOperacionAlFijar, which applies them once and
	/// then clears them to zero.
	/// </summary>
	private uint m_uOperacionAlFijar;

	private bool m_bPausado;

	/// <summary>
	/// SetAngDeseado sets this when the target lies in the creature's own scenario while it is in
	/// the window-down logical state. GiraCuerpo reads it to pick the turn that leaves the window,
	/// then clears it.
	/// </summary>
	private bool m_bDeboSalirDeVentana;

	private CTargetVisto m_Target = new CTargetVisto();

	private TDescriptorPosicion m_DescPos = new TDescriptorPosicion();

	private CVigilador.TParametrosVista m_PV = new CVigilador.TParametrosVista();

	/// <summary>
	/// Together with m_pDCH, lets VeoTargetAhora count a target as seen when the shared data's TV
	/// refers to the same creature.
	/// </summary>
	private bool m_bVistaCompartida;

	private DATOS_CH m_pDCH = null;

	/// <summary>
	/// One row per m_uComposicionDeLugar value, 16 rows for the four probe bits. Each row holds
	/// five {operation, parameter} pairs, read in order by RunMirandoAlrededor. The parameter is
	/// degrees for RUMA_GIRA, the timer count for RUMA_ESPERA and the glance count for RUMA_LADOS.
	/// An all-zero pair is RUMA_CUMPLE and ends the sequence, so a row can hold at most four real
	/// steps.
	/// </summary>
	private static readonly short[][][] RunMirandoAlrededor_s_Operaciones = new short[][][]
	{
		new short[][] { new short[] { 3, 8 }, new short[2], new short[2], new short[2], new short[2] },
		new short[][] { new short[] { 1, -45 }, new short[] { 3, 8 }, new short[2], new short[2], new short[2] },
		new short[][] { new short[] { 1, 45 }, new short[] { 3, 8 }, new short[2], new short[2], new short[2] },
		new short[][] { new short[] { 2, 2 }, new short[2], new short[2], new short[2], new short[2] },
		new short[][] { new short[] { 1, 135 }, new short[] { 3, 8 }, new short[2], new short[2], new short[2] },
		new short[][] { new short[] { 1, -45 }, new short[] { 1, 180 }, new short[2], new short[2], new short[2] },
		new short[][] { new short[] { 1, 90 }, new short[] { 2, 2 }, new short[2], new short[2], new short[2] },
		new short[][] { new short[] { 2, 2 }, new short[] { 1, 135 }, new short[] { 3, 8 }, new short[2], new short[2] },
		new short[][] { new short[] { 1, -135 }, new short[] { 3, 8 }, new short[2], new short[2], new short[2] },
		new short[][] { new short[] { 1, -90 }, new short[] { 2, 2 }, new short[2], new short[2], new short[2] },
		new short[][] { new short[] { 1, 45 }, new short[] { 3, 8 }, new short[] { 1, 180 }, new short[] { 3, 8 }, new short[2] },
		new short[][] { new short[] { 2, 2 }, new short[] { 1, -135 }, new short[] { 3, 8 }, new short[2], new short[2] },
		new short[][] { new short[] { 1, 180 }, new short[] { 3, 8 }, new short[] { 2, 2 }, new short[2], new short[2] },
		new short[][] { new short[] { 1, -90 }, new short[] { 2, 2 }, new short[] { 1, -135 }, new short[] { 3, 8 }, new short[2] },
		new short[][] { new short[] { 1, 90 }, new short[] { 2, 2 }, new short[] { 1, 135 }, new short[] { 3, 8 }, new short[2] },
		new short[][] { new short[] { 1, 90 }, new short[] { 2, 2 }, new short[] { 1, 180 }, new short[] { 2, 2 }, new short[2] }
	};

	public CVigilador()
	{
		m_bOk = false;
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	/// <summary>
	/// Calls End first, so Init can run again on a live instance. BorraVars then drops the creature
	/// and the movement manager, so they must be linked again afterwards. Hard-coded defaults are
	/// set first, and each keyed float in pMsb may replace one, with the current value passed as
	/// the fallback argument. The scan step is never read from pMsb.
	/// </summary>
	public int Init(CMsb pMsb)
	{
		End();
		BorraVars();
		m_bOk = true;
		SetTipoVistaNormal(1u);
		SetTipoVistaEnfocada(0u);
		SetTipoVistaDesenfocada(1u);
		SetRangoCorto(RANGO_CORTO_DEFECTO);
		SetRangoNormal(RANGO_NORMAL_DEFECTO);
		SetRangoLargo(RANGO_LARGO_DEFECTO);
		SetAmplitudReducida(TAngulo.MakeAnguloGrados(40f));
		SetAmplitudNormal(TAngulo.MakeAnguloGrados(40f));
		SetAmplitudAmpliada(TAngulo.MakeAnguloGrados(40f));
		m_PV.AngMaxBarrido.Set(TAngulo.c_45_Ang);
		m_PV.AngDeltaEscanear.Set(TAngulo.MakeAnguloGrados(3f));
		if (pMsb != null)
		{
			SetRangoCorto(pMsb.FindKeyedFloat("LONG_CORTA", m_PV.fRangoCorto));
			SetRangoNormal(pMsb.FindKeyedFloat("LONG_NORMAL", m_PV.fRangoNormal));
			SetRangoLargo(pMsb.FindKeyedFloat("LONG_LARGA", m_PV.fRangoLargo));
			SetAmplitudReducida(TAngulo.MakeAnguloGrados(pMsb.FindKeyedFloat("AMPL_CORTA", m_PV.AngAmplReducida.GetGrados())));
			SetAmplitudNormal(TAngulo.MakeAnguloGrados(pMsb.FindKeyedFloat("AMPL_NORMAL", m_PV.AngAmplNormal.GetGrados())));
			SetAmplitudAmpliada(TAngulo.MakeAnguloGrados(pMsb.FindKeyedFloat("AMPL_LARGA", m_PV.AngAmplAmpliada.GetGrados())));
			m_PV.AngMaxBarrido = TAngulo.MakeAnguloGrados(pMsb.FindKeyedFloat("MAX_ANG_BARRIDO", m_PV.AngMaxBarrido.GetGrados()));
		}
		return 0;
	}

	public void End()
	{
		if (IsOk())
		{
			LiberaVars();
		}
		m_bOk = false;
	}

	/// <summary>
	/// Death comes first: a dying creature is set to doing nothing with its view off. While paused,
	/// the state step is skipped but GestionarGiroCabeza still runs, so the head that
	/// PausaPorHerido centred is applied. An iTicks above 1 only changes scanning; every other step
	/// acts once. STE_HACIENDO_NADA and the failed states have no case and simply hold while the
	/// head is refreshed.
	/// </summary>
	public void Run(int iTicks = 1)
	{
		if (m_pBicho.EstaMuertoOMuriendo())
		{
			PonEnEstadoMuerto();
			return;
		}
		if (!m_bPausado)
		{
			switch ((TEstadoEjec)m_uEstado)
			{
			case TEstadoEjec.STE_ESCANEANDO:
				RunEscaneando(iTicks);
				break;
			case TEstadoEjec.STE_PREPARANDO_FIJANDO_EN_TARGET:
				RunPreparandoFijandoEnTarget();
				break;
			case TEstadoEjec.STE_PREPARANDO_FIJANDO_EN_PUNTO:
				RunPreparandoFijandoEnPunto();
				break;
			case TEstadoEjec.STE_PREPARANDO_ENCARANDO:
				RunPreparandoEncarando();
				break;
			case TEstadoEjec.STE_FIJANDO_EN_TARGET:
				RunFijandoEnTarget();
				break;
			case TEstadoEjec.STE_FIJANDO_EN_PUNTO:
				RunFijandoEnPunto();
				break;
			case TEstadoEjec.STE_ENCARANDO:
				RunEncarando();
				break;
			case TEstadoEjec.STE_MIRANDO_LADOS:
				RunMirandoLados();
				break;
			case TEstadoEjec.STE_MIRANDO_ALREDEDOR:
				RunMirandoAlrededor();
				break;
			case TEstadoEjec.STE_APROX_A_PUNTO_SIEMPRE:
				RunAproxAPuntoSiempre();
				break;
			}
		}
		GestionarGiroCabeza();
	}

	/// <summary>
	/// Turns the creature's view on and applies the normal profile. GetVista goes through m_pBicho,
	/// so every member that touches the view needs Attach first.
	/// </summary>
	public int Attach(CBicho pBicho)
	{
		m_pBicho = pBicho;
		GetVista().ActivaVista();
		PonVista(m_PV.uSubTipoNormal, m_PV.AngAmplNormal, m_PV.fRangoNormal);
		return 0;
	}

	public int LigaGestorMovimiento(CGestorMovimiento pGestorMovimiento)
	{
		m_pGMov = pGestorMovimiento;
		return 0;
	}

	public void Detach()
	{
		m_pBicho = null;
	}

	public void DesligaGestorMovimiento()
	{
		m_pGMov = null;
	}

	/// <summary>
	/// Centres the head at once. Run keeps applying the head angle but does not advance the state
	/// until DespausaPorHerido.
	/// </summary>
	public void PausaPorHerido()
	{
		m_bPausado = true;
		m_AngCabeza.SetZero();
	}

	public void DespausaPorHerido()
	{
		m_bPausado = false;
	}

	public CVigilador.TEstadoEjec GetEstado()
	{
		return (CVigilador.TEstadoEjec)m_uEstado;
	}

	/// <summary>
	/// A value outside all three ranges, such as a sentinel, falls back to STP_FALLADO.
	/// </summary>
	public CVigilador.TEstadoPublico GetEstadoPublico()
	{
		CVigilador.TEstadoPublico result = CVigilador.TEstadoPublico.STP_FALLADO;
		if (Ejecutando())
		{
			result = CVigilador.TEstadoPublico.STP_EJECUTANDO;
		}
		else if (Cumplido())
		{
			result = CVigilador.TEstadoPublico.STP_CUMPLIDO;
		}
		else if (Fallado())
		{
			result = CVigilador.TEstadoPublico.STP_FALLADO;
		}
		return result;
	}

	public bool Cumplido()
	{
		return m_uEstado > (uint)TEstadoEjec._INICIO_CUMPLIDO_ && m_uEstado < (uint)TEstadoEjec._FIN_CUMPLIDO_;
	}

	public bool Fallado()
	{
		return m_uEstado > (uint)TEstadoEjec._INICIO_FALLADO_ && m_uEstado < (uint)TEstadoEjec._FIN_FALLADO_;
	}

	public bool Ejecutando()
	{
		return m_uEstado > (uint)TEstadoEjec._INICIO_EJECUTANDO_ && m_uEstado < (uint)TEstadoEjec._FIN_EJECUTANDO_;
	}

	public bool Terminado()
	{
		return !Ejecutando();
	}

	public void Para()
	{
		PonEnEstado((uint)TEstadoEjec.STE_HACIENDO_NADA);
	}

	/// <summary>
	/// Probes the surroundings before entering the state, because RunMirandoAlrededor uses the
	/// probe result as its row.
	/// </summary>
	public void MirarAlrededor()
	{
		m_uFaseAlrededor = 0u;
		HazComposicionDeLugar();
		PonEnEstado((uint)TEstadoEjec.STE_MIRANDO_ALREDEDOR);
	}

	/// <summary>
	/// Needs both a linked movement manager, which it stops, and an attached creature, whose view
	/// it switches off.
	/// </summary>
	public void Desactivar()
	{
		SetCabezaLibre();
		PonEnEstado((uint)TEstadoEjec.STE_HACIENDO_NADA);
		m_pGMov.Para();
		GetVista().DesactivaVista();
	}

	/// <summary>
	/// Stores the position and flags even when the position is rejected. A valid position gets the
	/// head aimed straight away and a body turn requested, then waits in the preparing state for
	/// that turn to end. An invalid one fails at once.
	/// </summary>
	public void FijaVistaEnPunto(TDescriptorPosicion DescPos, uint uOperacionAlFijar = 73u)
	{
		m_uOperacionAlFijar = uOperacionAlFijar;
		m_DescPos.CopyFrom(DescPos);
		if (PosicionValida(DescPos))
		{
			SetAngDeseado(DescPos);
			FijaCabeza(DescPos);
			GiraCuerpo();
			PonEnEstado((uint)TEstadoEjec.STE_PREPARANDO_FIJANDO_EN_PUNTO);
		}
		else
		{
			PonEnEstado((uint)TEstadoEjec.STE_FALLADO_FIJANDO_EN_PUNTO);
		}
	}

	/// <summary>
	/// A position outside both the creature's scenario and the window dummy's frees the head
	/// instead of leaving a failed state.
	/// </summary>
	public void FijaVistaEnPuntoSiEstaEnMiEscenario(TDescriptorPosicion DescPos, uint uOperacionAlFijar = 73u)
	{
		if (PosicionValida(DescPos, false))
		{
			FijaVistaEnPunto(DescPos, uOperacionAlFijar);
		}
		else
		{
			SetCabezaLibre();
		}
	}

	/// <summary>
	/// Restarts only when not already fixing on a target or when pTarget differs from the stored
	/// one by memcmp. Calling it every tick with the same target therefore neither resets tracking
	/// nor reapplies the flags.
	/// </summary>
	public void FijaVistaEnTarget(CTargetVisto pTarget, uint uOperacionAlFijar = 146u)
	{
		if (pTarget == null || !PosicionValida(pTarget.GetDescPos()))
		{
			PonEnEstado((uint)TEstadoEjec.STE_FALLADO_FIJANDO_EN_TARGET);
		}
		else if ((m_uEstado != (uint)TEstadoEjec.STE_PREPARANDO_FIJANDO_EN_TARGET && m_uEstado != (uint)TEstadoEjec.STE_FIJANDO_EN_TARGET) || m_Target.memcmp(pTarget) != 0)
		{
			m_Target.CopyFrom(pTarget);
			m_uOperacionAlFijar = uOperacionAlFijar;
			PonEnEstado((uint)TEstadoEjec.STE_PREPARANDO_FIJANDO_EN_TARGET);
		}
	}

	public void FijaVistaEnTargetSiEstaEnMiEscenario(CTargetVisto pTarget, uint uOperacionAlFijar = 146u)
	{
		if (PosicionValida(pTarget.GetDescPos(), false))
		{
			FijaVistaEnTarget(pTarget, uOperacionAlFijar);
		}
		else
		{
			SetCabezaLibre();
		}
	}

	public void Activar()
	{
		GetVista().ActivaVista();
	}

	/// <summary>
	/// Sweeps between +AngMaxBarrido and its negation in 3-degree steps; with the Init default of
	/// 45 degrees that is +45 to -45.
	/// </summary>
	public void Escanear()
	{
		TAngulo pAng = default(TAngulo);
		pAng.SetResta(TAngulo.c_ZeroAng, m_PV.AngMaxBarrido);
		Escanear(m_PV.AngMaxBarrido, pAng, TAngulo.MakeAnguloGrados(3f));
	}

	/// <summary>
	/// Reconfigures only when something changed, so repeated calls keep the sweep going. Depending
	/// on SentidoPositivoMasCercano of the current head angle, it starts toward the left limit with
	/// the step as given, or toward the right limit with the step negated.
	/// </summary>
	public void Escanear(TAngulo AngBarridoIzdo, TAngulo AngBarridoDcho, TAngulo AngDelta)
	{
		if (m_uEstado != (uint)TEstadoEjec.STE_ESCANEANDO || !m_TopeBarridoIzdo.EsIgual(AngBarridoIzdo) || !m_TopeBarridoDcho.EsIgual(AngBarridoDcho) || !m_AngDelta.EsIgual(AngDelta))
		{
			m_TopeBarridoIzdo.Set(AngBarridoIzdo);
			m_TopeBarridoDcho.Set(AngBarridoDcho);
			m_AngDelta.Set(AngDelta);
			if (m_AngCabeza.SentidoPositivoMasCercano(TAngulo.c_ZeroAng))
			{
				m_AngDeseado.Set(m_TopeBarridoIzdo);
			}
			else
			{
				m_AngDeseado.Set(m_TopeBarridoDcho);
				m_AngDelta.SetResta(TAngulo.c_ZeroAng, m_AngDelta);
			}
			PonEnEstado((uint)TEstadoEjec.STE_ESCANEANDO);
		}
	}

	public void EncararDeFrente()
	{
		SetCabezaLibre();
	}

	public void MirarLados(int iNumVeces = -1)
	{
		MiraLadosInterno(iNumVeces);
		PonEnEstado((uint)TEstadoEjec.STE_MIRANDO_LADOS);
	}

	public void SetCabezaLibre()
	{
		m_AngCabeza.SetZero();
		PonEnEstado((uint)TEstadoEjec.STE_HACIENDO_NADA);
	}

	/// <summary>
	/// Unlike FijaVistaEnPunto, no body turn is requested and an invalid position frees the head
	/// instead of failing. The state it enters never ends on its own.
	/// </summary>
	public void AproxVistaAPuntoSiempre(TDescriptorPosicion DescPos, uint uOperacionAlFijar = 73u)
	{
		m_DescPos.CopyFrom(DescPos);
		m_uOperacionAlFijar = uOperacionAlFijar;
		if (PosicionValida(DescPos))
		{
			PonEnEstado((uint)TEstadoEjec.STE_APROX_A_PUNTO_SIEMPRE);
		}
		else
		{
			SetCabezaLibre();
		}
	}

	public void AproxVistaAPuntoSiEstaEnMiEscenario(TDescriptorPosicion DescPos, uint uOperacionAlFijar = 73u)
	{
		if (PosicionValida(DescPos, false))
		{
			AproxVistaAPuntoSiempre(DescPos, uOperacionAlFijar);
		}
		else
		{
			SetCabezaLibre();
		}
	}

	/// <summary>
	/// These change only width and range. The next PonEnEstado, or applied fixing flags, overwrite
	/// them with a full profile.
	/// </summary>
	public void SetVistaNormal()
	{
		SetVista(m_PV.AngAmplNormal, m_PV.fRangoNormal);
	}

	public void SetVistaLarga()
	{
		SetVista(m_PV.AngAmplAmpliada, m_PV.fRangoLargo);
	}

	public void SetVistaCorta()
	{
		SetVista(m_PV.AngAmplReducida, m_PV.fRangoCorto);
	}

	public void SetTipoVistaNormal(uint uSubTipo)
	{
		m_PV.uSubTipoNormal = uSubTipo;
	}

	public void SetTipoVistaEnfocada(uint uSubTipo)
	{
		m_PV.uSubTipoEnfocada = uSubTipo;
	}

	public void SetTipoVistaDesenfocada(uint uSubTipo)
	{
		m_PV.uSubTipoDesenfocada = uSubTipo;
	}

	public void SetRangoNormal(float fRango)
	{
		m_PV.fRangoNormal = fRango;
	}

	public void SetRangoLargo(float fRango)
	{
		m_PV.fRangoLargo = fRango;
	}

	public void SetRangoCorto(float fRango)
	{
		m_PV.fRangoCorto = fRango;
	}

	public void SetAmplitudAmpliada(TAngulo Ampl)
	{
		m_PV.AngAmplAmpliada.CopyFrom(Ampl);
	}

	public void SetAmplitudNormal(TAngulo Ampl)
	{
		m_PV.AngAmplNormal.CopyFrom(Ampl);
	}

	public void SetAmplitudReducida(TAngulo Ampl)
	{
		m_PV.AngAmplReducida.CopyFrom(Ampl);
	}

	public void ActualizaVista()
	{
		PonVista(m_PV.uSubTipoNormal, m_PV.AngAmplNormal, m_PV.fRangoNormal);
	}

	public void GetParametrosVista(CVigilador.TParametrosVista pPV)
	{
		pPV.CopyFrom(m_PV);
	}

	/// <summary>
	/// A running scan is restarted through the default Escanear, which resets only if the new
	/// limits differ from the current ones.
	/// </summary>
	public void SetParametrosVista(CVigilador.TParametrosVista pPV)
	{
		m_PV.CopyFrom(pPV);
		if (GetEstado() == CVigilador.TEstadoEjec.STE_ESCANEANDO)
		{
			Escanear();
		}
	}

	public CDynamicSet<TBichoViendose> GetConjuntoBichosViendose()
	{
		return m_pBicho.GetVista().GetConjuntoBichosViendose();
	}

	public CDynamicSet<TDummyViendose> GetConjuntoDummysViendose()
	{
		return m_pBicho.GetVista().GetConjuntoDummysViendose();
	}

	public CBitArray GetFlagsAQuienVeo()
	{
		return GetVista().GetFlagsAQuienVeo();
	}

	/// <summary>
	/// Direct sight is asked of the creature according to the target's kind. Failing that, shared
	/// vision counts the target as seen when the shared TV is assigned and resolves, through
	/// GetBichoAunqueSeaDummy, to the same creature. A null target gives false.
	/// </summary>
	public bool VeoTargetAhora(CTargetVisto pTarget)
	{
		bool result = false;
		if (pTarget != null)
		{
			if (pTarget.EsBicho())
			{
				result = m_pBicho.TestVeoBicho(pTarget.GetBicho());
			}
			else if (pTarget.EsDummy())
			{
				result = m_pBicho.TestVeoDummy(pTarget.GetDummy());
			}
		}
		if (!result && pTarget != null && m_bVistaCompartida && m_pDCH != null && m_pDCH.TV.Asignado() && m_pDCH.TV.GetBichoAunqueSeaDummy() == pTarget.GetBichoAunqueSeaDummy())
		{
			result = true;
		}
		return result;
	}

	public TAngulo GetAmplitud()
	{
		return GetVista().GetAmplitud();
	}

	public float GetRangoMaximo()
	{
		return GetVista().GetRangoMaximo();
	}

	public void SetVistaCompartida(bool _bVC, DATOS_CH _pDCH)
	{
		m_bVistaCompartida = _bVC;
		m_pDCH = _pDCH;
	}

	/// <summary>
	/// Reading starts from BorraVars. The movement manager and shared-vision link are not saved, so
	/// they come back null and must be linked again after loading. The rest is present only when
	/// m_bOk was true.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			m_pBicho = _pRW.savPtr(m_pBicho);
			m_DescPos.Serialise(_pRW);
			m_Target.Serialise(_pRW);
			m_PV.Serialise(_pRW);
			m_uEstado = _pRW.savType(m_uEstado);
			m_uTimer = _pRW.savType(m_uTimer);
			m_uVecesEnLado = _pRW.savType(m_uVecesEnLado);
			m_AngCabeza = _pRW.savType(m_AngCabeza);
			m_AngDeseado = _pRW.savType(m_AngDeseado);
			m_AngDelta = _pRW.savType(m_AngDelta);
			m_TopeBarridoIzdo = _pRW.savType(m_TopeBarridoIzdo);
			m_TopeBarridoDcho = _pRW.savType(m_TopeBarridoDcho);
			m_uFaseAlrededor = _pRW.savType(m_uFaseAlrededor);
			m_uComposicionDeLugar = _pRW.savType(m_uComposicionDeLugar);
			m_uOperacionAlFijar = _pRW.savType(m_uOperacionAlFijar);
			m_bPausado = _pRW.savType(m_bPausado);
			m_bDeboSalirDeVentana = _pRW.savType(m_bDeboSalirDeVentana);
		}
		return 0;
	}

	private void BorraVars()
	{
		m_pBicho = null;
		m_pGMov = null;
		m_DescPos.DP_NULL();
		m_Target.Clear();
		m_uTimer = 0u;
		m_uVecesEnLado = 0u;
		m_AngDeseado.SetZero();
		m_AngDelta.SetZero();
		m_AngCabeza.SetZero();
		m_TopeBarridoIzdo.SetZero();
		m_TopeBarridoDcho.SetZero();
		m_uFaseAlrededor = 0u;
		m_uOperacionAlFijar = 0u;
		m_uEstado = (uint)TEstadoEjec.STE_HACIENDO_NADA;
		m_uComposicionDeLugar = 0u;
		m_bDeboSalirDeVentana = false;
		m_bPausado = false;
		m_bVistaCompartida = false;
		m_pDCH = null;
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// One tick: step the head, and on reaching a limit aim at the opposite limit and reverse the
	/// step, so the head bounces between the two.
	/// </summary>
	private void RunEscaneando(int iTicks)
	{
		if (iTicks == 1)
		{
			if (PasoCabeza())
			{
				m_AngDeseado.Set(m_AngDeseado.EsIgual(m_TopeBarridoIzdo) ? m_TopeBarridoDcho : m_TopeBarridoIzdo);
				m_AngDelta.SetResta(TAngulo.c_ZeroAng, m_AngDelta);
			}
		}
		else
		{
			RunEscaneandoMuchosTicks(iTicks);
		}
	}

	/// <summary>
	/// Advances the sweep by step times iTicks in closed form, reflecting at each limit. The
	/// advance is reduced modulo a full back-and-forth cycle (twice the width) using integer casts,
	/// so the limits must be at least half a degree apart to keep the divisor non-zero. Example:
	/// limits 45 and -45, step 3, 10 ticks, head at 40 heading for 45. The advance is 30; the first
	/// 5 reach 45 and flip toward -45, leaving 25. The head ends at 20 with the step negated to -3.
	/// </summary>
	private void RunEscaneandoMuchosTicks(int iTicks)
	{
		float fGradosDcho = m_TopeBarridoDcho.GetGrados();
		float fGradosIzdo = m_TopeBarridoIzdo.GetGrados();
		float fAmplitud = fGradosIzdo - fGradosDcho;
		if (fGradosIzdo < fGradosDcho)
		{
			fAmplitud = fGradosDcho - fGradosIzdo;
		}
		float fAvance = (int)(m_AngDelta.GetGrados() * iTicks) % (int)(fAmplitud * 2f);
		float fDeseado = m_AngDeseado.GetGrados();
		float fCabeza = m_AngCabeza.GetGrados();
		bool bPositivo = true;
		if (m_AngDelta.EsNegativo())
		{
			bPositivo = false;
		}
		if (fAvance < 0f)
		{
			fAvance = 0f - fAvance;
		}
		bool bRebote;
		// Each pass that covers the distance to the current limit flips direction and targets the
		// other limit. The loop stops once the remainder is shorter than the distance left.
		do
		{
			float fDist = fDeseado - fCabeza;
			if (fDist < 0f)
			{
				fDist = 0f - fDist;
			}
			if (fDist <= fAvance)
			{
				fAvance -= fDist;
				bPositivo = !bPositivo;
				fCabeza = fDeseado;
				fDeseado = ((fDeseado == fGradosDcho) ? fGradosIzdo : fGradosDcho);
				bRebote = true;
			}
			else
			{
				bRebote = false;
			}
		}
		while (bRebote);
		if (!bPositivo)
		{
			fAvance = 0f - fAvance;
		}
		fCabeza += fAvance;
		if (bPositivo != m_AngDelta.EsPositivo())
		{
			m_AngDelta.SetResta(TAngulo.c_ZeroAng, m_AngDelta);
		}
		m_AngCabeza.SetGrados(fCabeza);
		m_AngDeseado.SetGrados(fDeseado);
	}

	private void RunMirandoLados()
	{
		if (PasoMiraLados())
		{
			PonEnEstado((uint)TEstadoEjec.STE_CUMPLIDO_MIRAR_LADOS);
		}
	}

	/// <summary>
	/// Each step runs in two phases. On the first poll (top bit clear) its start action runs and
	/// the bit is set. On later polls its end condition is checked; when met, the bit is cleared
	/// and the index advances, so the next step starts on the following tick. RUMA_ESPERA waits for
	/// the timer to pass zero, RUMA_GIRA waits for the movement manager to finish or fail, and
	/// RUMA_LADOS waits for the glances to end.
	/// </summary>
	private void RunMirandoAlrededor()
	{
		uint uFase = m_uFaseAlrededor & 2147483647u;
		TOperacionRuma eOperacion = (TOperacionRuma)RunMirandoAlrededor_s_Operaciones[m_uComposicionDeLugar][uFase][0];
		bool bAvanzar = false;
		if ((m_uFaseAlrededor & 0x80000000u) != 0)
		{
			switch (eOperacion)
			{
			case TOperacionRuma.RUMA_ESPERA:
				bAvanzar = (m_uTimer-- == 0);
				break;
			case TOperacionRuma.RUMA_GIRA:
				bAvanzar = MovimientoFinalizado();
				break;
			case TOperacionRuma.RUMA_LADOS:
				bAvanzar = PasoMiraLados();
				break;
			}
		}
		else
		{
			short nParametro = RunMirandoAlrededor_s_Operaciones[m_uComposicionDeLugar][uFase][1];
			switch (eOperacion)
			{
			case TOperacionRuma.RUMA_CUMPLE:
				// A zero pair completes the state. The top bit is still set afterwards, but Run no
				// longer calls this method.
				PonEnEstado((uint)TEstadoEjec.STE_CUMPLIDO_MIRAR_ALREDEDOR);
				break;
			case TOperacionRuma.RUMA_ESPERA:
				m_uTimer = (uint)nParametro;
				break;
			case TOperacionRuma.RUMA_GIRA:
				SetAngDeseado(nParametro);
				GiraCuerpo();
				break;
			case TOperacionRuma.RUMA_LADOS:
				MiraLadosInterno(nParametro);
				break;
			}
		}
		if (bAvanzar)
		{
			m_uFaseAlrededor &= 2147483647u;
			m_uFaseAlrededor++;
		}
		else
		{
			m_uFaseAlrededor |= 2147483648u;
		}
	}

	/// <summary>
	/// The target is checked again after Actualiza, because refreshing it can leave it without a
	/// sector. The body turns while the wanted angle has changed since the last tick and is more
	/// than 5 degrees from straight ahead. Once it is stable or within 5 degrees, the state becomes
	/// fixing if the target is seen, and failed otherwise.
	/// </summary>
	private void RunPreparandoFijandoEnTarget()
	{
		if (TestEnHabitaculo(m_Target))
		{
			PonEnEstado((uint)TEstadoEjec.STE_FALLADO_FIJANDO_EN_TARGET);
			return;
		}
		bool bVeo = VeoTargetAhora(m_Target);
		if (bVeo)
		{
			m_Target.Actualiza();
		}
		if (TestEnHabitaculo(m_Target))
		{
			PonEnEstado((uint)TEstadoEjec.STE_FALLADO_FIJANDO_EN_TARGET);
			return;
		}
		// aAng keeps the previous wanted angle, so the difference shows whether the target moved
		// relative to the body.
		TAngulo aAng = m_AngDeseado;
		SetAngDeseado(m_Target.GetDescPos());
		aAng.SetResta(aAng, m_AngDeseado);
		FijaCabeza(m_Target.GetDescPos());
		if (!aAng.EsZero() && m_AngDeseado.GetDistancia(TAngulo.c_ZeroAng).EsMayorQue(TAngulo.MakeAnguloGrados(5f)))
		{
			GiraCuerpo();
		}
		else if (bVeo)
		{
			PonEnEstado((uint)TEstadoEjec.STE_FIJANDO_EN_TARGET);
		}
		else
		{
			PonEnEstado((uint)TEstadoEjec.STE_FALLADO_FIJANDO_EN_TARGET);
		}
	}

	/// <summary>
	/// Losing sight fails the state immediately. Otherwise head and body follow the refreshed
	/// target every tick, and pending view flags are applied once.
	/// </summary>
	private void RunFijandoEnTarget()
	{
		if (!VeoTargetAhora(m_Target))
		{
			PonEnEstado((uint)TEstadoEjec.STE_FALLADO_FIJANDO_EN_TARGET);
		}
		else
		{
			m_Target.Actualiza();
			if (TestEnHabitaculo(m_Target))
			{
				PonEnEstado((uint)TEstadoEjec.STE_FALLADO_FIJANDO_EN_TARGET);
				return;
			}
			FijaCabeza(m_Target.GetDescPos());
			SetAngDeseado(m_Target.GetDescPos());
			GiraCuerpo();
			GestionarOperacionAlFijar();
		}
	}

	/// <summary>
	/// Waits on the turn requested by FijaVistaEnPunto, re-aiming the head each tick because the
	/// body is rotating under it.
	/// </summary>
	private void RunPreparandoFijandoEnPunto()
	{
		FijaCabeza(m_DescPos);
		if (MovimientoCumplido())
		{
			PonEnEstado((uint)TEstadoEjec.STE_FIJANDO_EN_PUNTO);
		}
		else if (MovimientoFallado())
		{
			PonEnEstado((uint)TEstadoEjec.STE_FALLADO_FIJANDO_EN_PUNTO);
		}
	}

	private void RunFijandoEnPunto()
	{
		GestionarOperacionAlFijar();
	}

	private void RunPreparandoEncarando()
	{
		FijaCabeza(m_DescPos);
		if (MovimientoCumplido())
		{
			PonEnEstado((uint)TEstadoEjec.STE_ENCARANDO);
		}
	}

	private void RunEncarando()
	{
	}

	/// <summary>
	/// Here m_AngDeseado is a head target. It is recomputed each tick, and the view flags are
	/// applied once the view's head is within 5 degrees of it. The head moves 10 degrees per tick
	/// toward it, in the direction chosen by SentidoPositivoMasCercano.
	/// </summary>
	private void RunAproxAPuntoSiempre()
	{
		SetAngDeseado(m_DescPos, false);
		if (m_AngDeseado.GetDistancia(GetAngCabeza()).EsMenorQue(TAngulo.MakeAnguloGrados(5f)))
		{
			GestionarOperacionAlFijar();
		}
		m_AngDelta.Set(TAngulo.MakeAnguloGrados(10f));
		if (m_AngDeseado.SentidoPositivoMasCercano(m_AngCabeza))
		{
			m_AngDelta.SetResta(TAngulo.c_ZeroAng, m_AngDelta);
		}
		PasoCabeza();
	}

	/// <summary>
	/// Runs exit actions for the old state, then entry actions for the new one, then resets the
	/// view to the normal profile, even when the state is unchanged. Looking around calls
	/// SetApartable(false) on entry and SetApartable(true) on exit. Leaving any failed state
	/// recentres the head.
	/// </summary>
	private void PonEnEstado(uint uEstado)
	{
		switch ((TEstadoEjec)m_uEstado)
		{
		case TEstadoEjec.STE_MIRANDO_ALREDEDOR:
			m_pBicho.SetApartable(true);
			break;
		case TEstadoEjec.STE_FALLADO_FIJANDO_EN_TARGET:
		case TEstadoEjec.STE_FALLADO_FIJANDO_EN_PUNTO:
		case TEstadoEjec.STE_FALLADO_FIJANDO_EN_BICHO:
		case TEstadoEjec.STE_FALLADO_ENCARANDO:
			m_AngCabeza.SetZero();
			break;
		}
		switch ((TEstadoEjec)uEstado)
		{
		case TEstadoEjec.STE_MIRANDO_ALREDEDOR:
			m_pBicho.SetApartable(false);
			break;
		}
		PonVista(m_PV.uSubTipoNormal, m_PV.AngAmplNormal, m_PV.fRangoNormal);
		m_uEstado = uEstado;
	}

	/// <summary>
	/// Releases the head-to-point animation, switches the view off and ends in doing nothing.
	/// </summary>
	private void PonEnEstadoMuerto()
	{
		m_pBicho.Anim_SetAngulaCabezaHaciaPunto(false, TVector3.Zero);
		GetVista().DesactivaVista();
		PonEnEstado((uint)TEstadoEjec.STE_HACIENDO_NADA);
	}

	/// <summary>
	/// bActualizarVista is true during a posture change, in the window-down state, at an ally post,
	/// when the view's head angle differs from m_AngCabeza, or when the head is not centred. The
	/// angle sent is zero during a posture change. In the window-down state without looking out, it
	/// is offset by 270 degrees. Otherwise it is clipped to plus or minus 90, and halved when
	/// looking out from a window or ally post. Example: head at 120 while looking out gives 90,
	/// then 45. Animation is off during a posture change, and in the window-down state while
	/// looking out.
	/// </summary>
	private void GestionarGiroCabeza()
	{
		bool bCambiandoPostura = m_pGMov.TestEstaCambiandoDePostura();
		bool bVentanaAbajo = EstaVentanaAbajo();
		bool bMirandoPorVentana = m_pBicho.CompruebaEstaMirandoPorVentana();
		bool bAliadoEnVentana = EsAliadoApostadoEnVentana();
		bool bActualizarVista = !(!(bCambiandoPostura || bVentanaAbajo || bAliadoEnVentana) && GetAngCabeza().EsIgual(m_AngCabeza)) || !m_AngCabeza.EsZero();
		bool bAngular = bActualizarVista && !(bCambiandoPostura || (bVentanaAbajo && bMirandoPorVentana));
		CDummy dummySiVisible = GetDummySiVisible();
		TAngulo pAng = default(TAngulo);
		if (bVentanaAbajo && !bMirandoPorVentana)
		{
			pAng.SetSuma(m_AngCabeza, TAngulo.c_270_Ang);
		}
		else if (bCambiandoPostura)
		{
			pAng.SetZero();
		}
		else if ((bVentanaAbajo || bAliadoEnVentana) && bMirandoPorVentana)
		{
			pAng.Set(ClipAng(m_AngCabeza, TAngulo.c_90_Ang));
			pAng.SetDivConSigno(2u);
		}
		else
		{
			pAng.Set(ClipAng(m_AngCabeza, TAngulo.c_90_Ang));
		}
		m_pBicho.Anim_SetAngulaCabeza(bAngular, pAng);
		if (dummySiVisible != null)
		{
			dummySiVisible.Anim_SetAngulaCabeza(bAngular, pAng);
		}
		// Only the view, not the animations, gets the dummy's relative angle added.
		if (bMirandoPorVentana && dummySiVisible != null)
		{
			pAng.SetSuma(pAng, dummySiVisible.GetAnguloRel());
		}
		if (bActualizarVista)
		{
			GetVista().SetAngCabeza(pAng);
		}
	}

	/// <summary>
	/// Within each group the first bit tested wins: focus beats defocus, extend beats shorten,
	/// widen beats narrow, and no bit means the normal value. Example: 146 gives the focused
	/// subtype, long range and wide cone. Clearing afterwards makes the flags one-shot across
	/// ticks; zero leaves the view as PonEnEstado set it.
	/// </summary>
	private void GestionarOperacionAlFijar()
	{
		uint subType = ((m_uOperacionAlFijar & 2) != 0) ? m_PV.uSubTipoEnfocada : (((m_uOperacionAlFijar & 4) != 0) ? m_PV.uSubTipoDesenfocada : m_PV.uSubTipoNormal);
		float rango = ((m_uOperacionAlFijar & 0x10) != 0) ? m_PV.fRangoLargo : (((m_uOperacionAlFijar & 0x20) != 0) ? m_PV.fRangoCorto : m_PV.fRangoNormal);
		TAngulo pAmpl = ((m_uOperacionAlFijar & 0x80) != 0) ? m_PV.AngAmplAmpliada : (((m_uOperacionAlFijar & 0x100) != 0) ? m_PV.AngAmplReducida : m_PV.AngAmplNormal);
		if (m_uOperacionAlFijar != 0)
		{
			PonVista(subType, pAmpl, rango);
			m_uOperacionAlFijar = 0u;
		}
	}

	/// <summary>
	/// Computes a body-relative turn toward DescPos. When looking out toward a point in the dummy's
	/// scenario, the bearing is taken from the dummy and mapped back: subtract the window-looking
	/// angle, add 180 degrees, then add the window creature's angle. A point in the creature's own
	/// scenario uses the creature's position. The creature's facing is subtracted last. It also
	/// decides m_bDeboSalirDeVentana.
	/// </summary>
	private void SetAngDeseado(TDescriptorPosicion DescPos, bool bAssertAlCanto = true)
	{
		bool bAsomado = EstaAsomado();
		bool bEnEscenarioBicho = PosicionEnEscenarioDeBicho(DescPos);
		bool bEnEscenarioDummy = PosicionEnEscenarioDeDummy(DescPos);
		m_bDeboSalirDeVentana = (bEnEscenarioBicho && EstaVentanaAbajo());
		if (bAsomado && bEnEscenarioDummy)
		{
			TVector3 pos = m_pBicho.GetDummy().GetPos();
			m_AngDeseado.SetFromVector(DescPos.Posicion.x - pos.x, DescPos.Posicion.y - pos.y);
			if (m_pBicho.CompruebaEstaMirandoPorVentana())
			{
				m_AngDeseado.SetResta(m_AngDeseado, m_pBicho.GetAnguloMirandoPorVentana());
				m_AngDeseado.SetSuma(TAngulo.c_180_Ang, m_AngDeseado);
				m_AngDeseado.SetSuma(m_AngDeseado, m_pBicho.GetBichoVentanaAsomado().GetAngulo());
			}
		}
		else if (bEnEscenarioBicho)
		{
			TVector3 pos2 = m_pBicho.GetPos();
			m_AngDeseado.SetFromVector(DescPos.Posicion.x - pos2.x, DescPos.Posicion.y - pos2.y);
		}
		else if (!bAssertAlCanto)
		{
			m_AngDeseado.SetZero();
		}
		m_AngDeseado.SetResta(m_AngDeseado, m_pBicho.GetAngulo());
	}

	/// <summary>
	/// A turn given directly as an angle never requests leaving the window.
	/// </summary>
	private void SetAngDeseado(TAngulo Ang)
	{
		m_AngDeseado.Set(Ang);
		m_bDeboSalirDeVentana = false;
	}

	private void SetAngDeseado(float fGrados)
	{
		m_AngDeseado.SetGrados(fGrados);
		m_bDeboSalirDeVentana = false;
	}

	/// <summary>
	/// Turns the body toward a valid point and waits in STE_PREPARANDO_ENCARANDO for the movement
	/// manager to finish. STE_ENCARANDO then holds with nothing to do.
	/// </summary>
	private void EncaraHacia(TDescriptorPosicion DescPos)
	{
		if (PosicionValida(DescPos))
		{
			m_DescPos.CopyFrom(DescPos);
			SetAngDeseado(DescPos);
			GiraCuerpo();
			PonEnEstado((uint)TEstadoEjec.STE_PREPARANDO_ENCARANDO);
		}
		else
		{
			PonEnEstado((uint)TEstadoEjec.STE_FALLADO_ENCARANDO);
		}
	}

	/// <summary>
	/// Picks the turn variant in priority order: leaving the window, turning from inside a
	/// habitaculo creature, or a plain turn. All three are fast, and the window flag is consumed
	/// either way.
	/// </summary>
	private void GiraCuerpo()
	{
		if (m_bDeboSalirDeVentana)
		{
			m_pGMov.GiraDesdeVentanaSobreBicho(m_AngDeseado, TipoGiro.TIPO_GIRO_RAPIDO);
		}
		else if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
		{
			m_pGMov.GiraDesdeHabitaculoSobreBicho(m_AngDeseado, TipoGiro.TIPO_GIRO_RAPIDO);
		}
		else
		{
			m_pGMov.GiraSobreBicho(m_AngDeseado, TipoGiro.TIPO_GIRO_RAPIDO);
		}
		m_bDeboSalirDeVentana = false;
	}

	/// <summary>
	/// Targets 60 degrees in 12-degree steps. From centre the head arrives on the fourth step,
	/// because being within one step snaps it to the target; the 8 timer then holds it there.
	/// </summary>
	private void MiraLadosInterno(int iVecesEnLado)
	{
		m_uTimer = 8u;
		m_uVecesEnLado = (uint)iVecesEnLado;
		SetAngDeseado(TAngulo.c_60_Ang);
		m_AngDelta.Set(TAngulo.MakeAnguloGrados(12f));
	}

	/// <summary>
	/// Adds the step, then snaps to the target when it is within one step's magnitude. Example:
	/// head 50, step 12, target 60 gives 62, which is 2 away, so it snaps to 60 and returns true.
	/// </summary>
	private bool PasoCabeza()
	{
		m_AngCabeza.SetSuma(m_AngCabeza, m_AngDelta);
		TAngulo pAng = default(TAngulo);
		pAng.Set(m_AngDelta);
		pAng.SetAbs();
		bool bLlegado = !m_AngCabeza.GetDistancia(m_AngDeseado).EsMayorQue(pAng);
		if (bLlegado)
		{
			m_AngCabeza.Set(m_AngDeseado);
		}
		return bLlegado;
	}

	/// <summary>
	/// Once the head is at a side and the timer passes zero, it resets the timer, counts one glance
	/// and mirrors both target and step. Example with a count of 2: 60, then -60, then centre with
	/// the timer left at 0. Arriving at centre decrements the count from 0 to uint.MaxValue, and
	/// that returns true.
	/// </summary>
	private bool PasoMiraLados()
	{
		if (PasoCabeza() && m_uTimer-- == 0)
		{
			m_uTimer = 8u;
			m_uVecesEnLado--;
			m_AngDeseado.SetResta(TAngulo.c_ZeroAng, m_AngDeseado);
			m_AngDelta.SetResta(TAngulo.c_ZeroAng, m_AngDelta);
			if (m_uVecesEnLado == 0)
			{
				m_AngDeseado.SetZero();
				m_uTimer = 0u;
			}
		}
		return m_uVecesEnLado == uint.MaxValue;
	}

	private CVista GetVista()
	{
		return m_pBicho.GetVista();
	}

	private CDummy GetDummySiVisible()
	{
		if (m_pBicho.GetDummy() == null || !m_pBicho.GetDummy().GetVisibleParaVista())
		{
			return null;
		}
		return m_pBicho.GetDummy();
	}

	private TAngulo GetAngCabeza()
	{
		return GetVista().GetAngCabeza();
	}

	private bool MovimientoCumplido()
	{
		return m_pGMov.GetEstado() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO;
	}

	private bool MovimientoFallado()
	{
		return m_pGMov.GetEstado() == CGestorMovimiento.TEstadoEjec.STE_FALLADO;
	}

	private bool MovimientoFinalizado()
	{
		if (!MovimientoCumplido())
		{
			return MovimientoFallado();
		}
		return true;
	}

	private bool PosicionEnEscenarioDeBicho(TDescriptorPosicion DescPos)
	{
		bool bResult = DescPos.pSector != null;
		if (bResult)
		{
			bResult = (m_pBicho.m_nEscenario == DescPos.pSector.GetIndiceEscenario());
		}
		return bResult;
	}

	/// <summary>
	/// Applies only while looking out of a window. It compares against the visible dummy's
	/// scenario, or the scenario looked into through the window when there is no visible dummy.
	/// </summary>
	private bool PosicionEnEscenarioDeDummy(TDescriptorPosicion DescPos)
	{
		bool bResult = DescPos.pSector != null;
		if (bResult)
		{
			bResult = EstaAsomado();
		}
		if (bResult)
		{
			bResult = ((GetDummySiVisible() == null) ? (m_pBicho.GetEscenarioAlQueMiroPorVentana() == DescPos.pSector.GetIndiceEscenario()) : (GetDummySiVisible().GetEscenario() == DescPos.pSector.GetIndiceEscenario()));
		}
		return bResult;
	}

	/// <summary>
	/// Valid when the sector is set and the point lies in the creature's scenario or, while looking
	/// out, in the dummy's.
	/// </summary>
	private bool PosicionValida(TDescriptorPosicion DescPos, bool bAvisarSiInvalida = true)
	{
		bool bResult = DescPos.pSector != null;
		if (bResult)
		{
			bResult = (PosicionEnEscenarioDeBicho(DescPos) || (EstaAsomado() && PosicionEnEscenarioDeDummy(DescPos)));
		}
		return bResult;
	}

	private bool DummyActivo()
	{
		if (!m_pBicho.CompruebaEstaMirandoPorVentana())
		{
			if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
			{
				return GetDummySiVisible() != null;
			}
			return false;
		}
		return true;
	}

	private bool EstaVentanaAbajo()
	{
		return m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO;
	}

	/// <summary>
	/// The unsigned subtraction rejects ids 9 through 12 in one test, since lower ids wrap to large
	/// values. Other non-zero ids count only with an info record whose pTransferPorElQueCotilleo is
	/// set.
	/// </summary>
	private bool EsAliadoApostadoEnVentana()
	{
		bool result = false;
		IdAliado.Val idAliadoPorBicho = IdAliado.GetIdAliadoPorBicho(m_pBicho);
		if (idAliadoPorBicho != 0 && (uint)(idAliadoPorBicho - 9) > 3u)
		{
			TInfoAliado infoAliado = m_pBicho.GetInfoAliado();
			if (infoAliado != null && infoAliado.pTransferPorElQueCotilleo != null)
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Rotates a 15-unit vector along +x by Ang about z and adds it to the position. It returns 1
	/// when the visibility test to that point passes, so the result can be shifted into a bit.
	/// </summary>
	private uint LanzaRayo(TDescriptorPosicion DescPos, TAngulo Ang)
	{
		TVector3 pVOrig = new TVector3
		{
			x = DIST_CHOQUE,
			y = 0f,
			z = 0f
		};
		TVector3 pVRes = default(TVector3);
		GlobalMembers.AddRotatedVectorZ(ref pVRes, DescPos.Posicion, pVOrig, Ang.Cos(), Ang.Sin());
		return TestVisibilidad.TestVisibilidadPosicion(DescPos, pVRes, null, null) ? 1u : 0u;
	}

	/// <summary>
	/// Casts four diagonal probes at head height around the body's facing: bit 0 at 315 degrees,
	/// bit 1 at 45, bit 2 at 135, bit 3 at 225. Example: only the 45 and 135 probes passing gives 2
	/// | 4 = 6, which selects row 6 of the table.
	/// </summary>
	private void HazComposicionDeLugar()
	{
		TDescriptorPosicion descPos = GetDescPos();
		descPos.Posicion.z += m_pBicho.GetVolColision().GetAltura();
		TAngulo angulo = m_pBicho.GetAngulo();
		TAngulo pAng = default(TAngulo);
		pAng.SetSuma(angulo, TAngulo.c_315_Ang);
		m_uComposicionDeLugar = LanzaRayo(descPos, pAng);
		pAng.SetSuma(angulo, TAngulo.c_45_Ang);
		m_uComposicionDeLugar |= LanzaRayo(descPos, pAng) << 1;
		pAng.SetSuma(angulo, TAngulo.c_135_Ang);
		m_uComposicionDeLugar |= LanzaRayo(descPos, pAng) << 2;
		pAng.SetSuma(angulo, TAngulo.c_225_Ang);
		m_uComposicionDeLugar |= LanzaRayo(descPos, pAng) << 3;
	}

	private void PonVista(uint uSubTipo, TAngulo Amplitud, float fRango)
	{
		GetVista().SetSubtipoTriangular(uSubTipo);
		GetVista().SetAmplitud(Amplitud);
		GetVista().SetRangoMaximo(fRango);
	}

	private void SetVista(TAngulo Ang, float fRango)
	{
		GetVista().SetAmplitud(Ang);
		GetVista().SetRangoMaximo(fRango);
	}

	/// <summary>
	/// Inside a habitaculo creature, the sector is replaced by the map's nearest sector, found from
	/// the habitaculo creature's position.
	/// </summary>
	private TDescriptorPosicion GetDescPos()
	{
		TDescriptorPosicion tDescriptorPosicion = new TDescriptorPosicion(m_pBicho.GetDescPos_INSTANCE());
		CBicho bichoHabitaculoEnElQueEsta = m_pBicho.GetBichoHabitaculoEnElQueEsta();
		if (bichoHabitaculoEnElQueEsta != null)
		{
			TSector sector = m_pBicho.GetBichoHabitaculoEnElQueEsta().GetSector();
			tDescriptorPosicion.pSector = sector.GetMapa().FindSectorCercano(bichoHabitaculoEnElQueEsta.GetPos(), tDescriptorPosicion.Posicion, sector);
		}
		return tDescriptorPosicion;
	}

	/// <summary>
	/// Returns true for an unusable target: null, unassigned, or without a sector.
	/// </summary>
	private bool TestEnHabitaculo(CTargetVisto _pTarget)
	{
		bool result = true;
		if (_pTarget != null && _pTarget.Asignado() && _pTarget.GetDescPos().pSector != null)
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// The head angle is the bearing from the creature, or from its dummy when looking out in the
	/// window-down state or from an ally post, minus that same origin's facing. Example: a bearing
	/// of 30 from a body facing 10 gives a head angle of 20, which GestionarGiroCabeza later clips
	/// to plus or minus 90.
	/// </summary>
	private void FijaCabeza(TDescriptorPosicion _descPos)
	{
		bool bVentanaAbajo = EstaVentanaAbajo();
		bool bAliadoEnVentana = EsAliadoApostadoEnVentana();
		bool bMirandoPorVentana = m_pBicho.CompruebaEstaMirandoPorVentana();
		TVector3 vPos = (bVentanaAbajo || bAliadoEnVentana) && bMirandoPorVentana ? m_pBicho.GetDummy().GetPos() : m_pBicho.GetPos();
		TAngulo angBase = (bVentanaAbajo || bAliadoEnVentana) && bMirandoPorVentana ? m_pBicho.GetDummy().GetAngulo() : m_pBicho.GetAngulo();
		TAngulo rAng = TAngulo.c_ZeroAng;
		TAngulo rAng2 = TAngulo.c_ZeroAng;
		rAng.SetFromVector(_descPos.Posicion.x - vPos.x, _descPos.Posicion.y - vPos.y);
		rAng2.SetResta(rAng, angBase);
		m_AngCabeza.CopyFrom(rAng2);
	}

	private bool EstaAsomado()
	{
		return m_pBicho.CompruebaEstaMirandoPorVentana();
	}

	/// <summary>
	/// Clamps the magnitude, then restores the sign: -120 with a 90 limit gives -90.
	/// </summary>
	private static TAngulo ClipAng(TAngulo AngAClipear, TAngulo AngMax)
	{
		TAngulo result = default(TAngulo);
		result.Set(AngAClipear);
		result.SetAbs();
		if (result.EsMayorQue(AngMax))
		{
			result.Set(AngMax);
		}
		if (AngAClipear.EsNegativo())
		{
			result.SetResta(TAngulo.c_ZeroAng, result);
		}
		return result;
	}
}
