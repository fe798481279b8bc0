/*
 * Runs a whole patrol as one entity: the director at member index 0 plus soldiers created in a
 * column formation, driven by a per-tick state machine. Init reads the configuration block, scales
 * timers by difficulty, creates the members and helper objects, and picks the starting state; End
 * releases them only when IsOk holds. Each Run tick first updates the nervous countdown, then
 * calls one state handler between the senses' PreRun and PostRun. Member messages such as death,
 * stunning, return and detentions edit the member lists and move the patrol between dead,
 * regrouping and conflict states, while perception messages are filtered and passed to the shared
 * senses object.
 */
using UnityEngine;

public partial class CEntePatrulla : CEnte
{
	private const float RANGO_VIGILADOR_CORTO = 350f;

	private const float RANGO_VIGILADOR_NORMAL = 500f;

	private const float RANGO_VIGILADOR_LARGO = 750f;

	private const float AMPLI_VIGILADOR_CORTO = 80f;

	private const float AMPLI_VIGILADOR_NORMAL = 40f;

	private const float AMPLI_VIGILADOR_LARGO = 40f;

	private const int TIEMPO_EMPARRADOS_CON_SONIDO = 4;

	private const int TIEMPO_EMPARRADOS_CON_MOVIMIENTO = 50;

	private const int TIEMPO_APUNTANDO = 100;

	private const int TIEMPO_MARGEN_MSG_DISTRACCION = 5;

	private const int TIEMPO_ESPERANDO_ATONTADO = 50;

	private const float DISTANCIA_A_GUIA = 50f;

	private const float DISTANCIA_CARCEL = 50f;

	private const float DISTANCIA_MINIMA = 2f;

	private const float SEPARACION_ENTRE_COLUMNAS = 32f;

	private const float SEPARACION_ENTRE_FILAS = 45f;

	private const float VEL_COSTUMBRISTA = 2.5f;

	/// <summary>
	/// Members of the patrol; index 0 is the director, as GetBichoDirector and GetNombreAnim rely
	/// on.
	/// </summary>
	private CBicho[] m_papBichos;

	/// <summary>
	/// Only the first m_uCantBichosFuera entries are searched by GetIndiceBichoFuera.
	/// </summary>
	private CBicho[] m_papBichosFuera;

	private CSentidos m_Sentidos = new CSentidos();

	private CRecPatrulla m_RecPatrulla = new CRecPatrulla();

	private CEscala.TAccion m_pAccion;

	private CInvasion.TOperacion m_Operacion = new CInvasion.TOperacion();

	private uint[] m_pauEventosCambioRuta;

	private CBicho m_pBichoQueMeDistrae;

	private CBicho m_pBichoACoger;

	private TDescriptorPosicion m_DescPosFormarAlSalir = new TDescriptorPosicion();

	private TDescriptorPosicion m_DescPosCercaCarcel = new TDescriptorPosicion();

	private TDescriptorPosicion m_DescPosReposo = new TDescriptorPosicion();

	private TDescriptorPosicion m_DescPosSecundaria = new TDescriptorPosicion();

	private TAngulo m_AnguloCarcel;

	private CInvasion m_pInvasion;

	private CSigueScript m_pSigueScript;

	private TStScript m_pStScript;

	private CBicho m_pOrigenTrazaLaser;

	private CBicho m_pDestinoTrazaLaser;

	private CRecPatrulla.TEstadoRec m_EstadoRec = new CRecPatrulla.TEstadoRec();

	private CEvento m_EventoInteresante = new CEvento();

	private CRandom m_Random = new CRandom();

	private string m_tokenNodoInvasion;

	private string m_szAnimDirector;

	private string m_szAnimSoldado;

	private string m_szTokenZonaLlamada;

	/// <summary>
	/// Current state; it indexes the static flag tables and selects the handler in Run, so every
	/// state value needs a table entry.
	/// </summary>
	private CEntePatrulla.TEstado m_Estado;

	private uint m_EstadoGeneral;

	/// <summary>
	/// Kept apart from m_Estado, which Init always sets to ST_Inicio; Init overwrites it with
	/// ST_Fantasma when there is no PATRULLAJE block and with ST_Muerta on any failure.
	/// </summary>
	private CEntePatrulla.TEstado m_EstadoInicial;

	/// <summary>
	/// The value -1 is checked before re-registering the patrol with the call zones when a member
	/// returns to a dead patrol.
	/// </summary>
	private int m_iZonaDeLlamada;

	private uint m_uTimerEstado;

	/// <summary>
	/// Read from DETIENE; when set, the patrol prefers detaining to shooting in
	/// DeboEmpezarADisparar and m_iIndiceCarcel is looked up.
	/// </summary>
	private bool m_bDetiene;

	private bool m_bScriptInterrumpido;

	private bool m_bConExito;

	private bool m_bNerviosos;

	private uint m_uCantEventosCambioRuta;

	private TAngulo m_AngFormacion;

	private TAngulo m_AngReposo;

	private uint m_uCols;

	private uint m_uCantBichos;

	private uint m_uCantSlots;

	private uint m_uSenuelosAtendidos;

	private static TDescriptorPosicion s_pDescPosDirector;

	private static int s_IndiceEscenarioDirector;

	/// <summary>
	/// Starts from the easy-mode global tick count and is divided by the difficulty level in Init.
	/// </summary>
	private uint m_uTicksParaDisparar;

	private uint m_uTicksViendoTarget;

	private const byte R_FACIL = 0;

	private const byte G_FACIL = 0;

	private const byte B_FACIL = 129;

	private byte m_ucLastR;

	private byte m_ucLastG;

	private byte m_ucLastB;

	/// <summary>
	/// Difficulty-scaled calm time; -1 on the hardest level, a value the countdown in Run never
	/// decrements.
	/// </summary>
	private int m_iParGlobalTiempoNerviosos;

	/// <summary>
	/// Counted down in Run while the patrol is not in a nervous state; reaching 0 clears
	/// nervousness and -1 stops the countdown.
	/// </summary>
	private int m_iTimerNerviosos;

	private const int TICK_PASO_A_ROJO_1 = 30;

	private const int TICK_PASO_A_AZUL_1 = 24;

	private const int TICK_PASO_A_ROJO_2 = 18;

	private const int TICK_PASO_A_AZUL_2 = 12;

	private const int TICK_PASO_A_ROJO_3 = 6;

	private uint m_uCantBichosFuera;

	private uint m_uContadorFormacion;

	/// <summary>
	/// Only assigned in Init when DETIENE is nonzero.
	/// </summary>
	private int m_iIndiceCarcel;

	public CEntePatrulla()
	{
	}

	/// <summary>
	/// Each step runs only while result is still 0, so the first failure skips every later Init call
	/// and its code is returned. BorraVars followed by End resets any previous state before the new
	/// setup is read.
	/// </summary>
	public override int Init(CMsb pMsb)
	{
		// BorraVars and then End reset any state left from an earlier setup before the new
		// configuration is read.
		BorraVars();
		End();
		int result = 0;
		if (result == 0)
		{
			result = base.Init(pMsb);
		}
		if (result == 0)
		{
			result = m_Random.Init(GetToken());
		}
		// Difficulty 1 halves and difficulty 2 quarters the tick count, so 100 easy ticks become
		// 50 or 25; any other level keeps the easy value.
		m_uTicksParaDisparar = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_ESPERA_VISTA_MODO_FACIL;
		switch (Dificultad.GetNivelDificultadActual())
		{
		case 1:
			m_uTicksParaDisparar /= 2;
			break;
		case 2:
			m_uTicksParaDisparar /= 4;
			break;
		}
		// Difficulty 1 doubles the calm time and difficulty 2 sets -1 so that calm is never
		// reached through the Run countdown.
		m_iParGlobalTiempoNerviosos = Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_PARA_LA_CALMA;
		switch (Dificultad.GetNivelDificultadActual())
		{
		case 1:
			m_iParGlobalTiempoNerviosos *= 2;
			break;
		case 2:
			m_iParGlobalTiempoNerviosos = -1;
			break;
		}
		// PATRULLANDO, also the default, starts by regrouping; any unrecognised value falls back
		// to ST_Fantasma like FANTASMA itself.
		string pszEmpieza = pMsb.FindKeyedStr("EMPIEZA", "PATRULLANDO");
		if (Base.strcmp(pszEmpieza, "PATRULLANDO") == 0)
		{
			m_EstadoInicial = CEntePatrulla.TEstado.ST_Reagrupando;
		}
		else if (Base.strcmp(pszEmpieza, "EN_CASA") == 0)
		{
			m_EstadoInicial = CEntePatrulla.TEstado.ST_EnCasa;
		}
		else if (Base.strcmp(pszEmpieza, "FANTASMA") == 0)
		{
			m_EstadoInicial = CEntePatrulla.TEstado.ST_Fantasma;
		}
		else
		{
			m_EstadoInicial = CEntePatrulla.TEstado.ST_Fantasma;
		}
		if (result == 0)
		{
			result = m_Sentidos.Init();
		}
		if (result == 0)
		{
			result = m_Sentidos.LigaEntePatrulla(this);
		}
		if (result == 0)
		{
			result = m_EventoInteresante.Init();
		}
		// The route-change events and the formation sizes are read even after an earlier failure,
		// because only the result-guarded steps are skipped.
		InitEventos(pMsb.FindKey("EVENTOSRUTA"), ref m_pauEventosCambioRuta, ref m_uCantEventosCambioRuta);
		uint uCols = (uint)pMsb.FindKeyedInt("NSOLDADOSCOLUMNA", 1);
		uint uNumColumnas = (uint)pMsb.FindKeyedInt("NCOLUMNAS", 1);
		if (result == 0)
		{
			result = InitMiembros(uCols, uNumColumnas);
		}
		TVector3 pVec = default(TVector3);
		pMsb.FindKeyedVector3("XYZ", ref pVec, TVector3.Zero);
		float fAngulo = pMsb.FindKeyedFloat("ANGULO", 0f);
		string pszEscenario = pMsb.FindKeyedStr("ESC", "EXTERIOR");
		int idEscenarioMundoVisualByName = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pszEscenario);
		string pszToken = pMsb.FindKeyedStr("TOKEN", "");
		m_szAnimDirector = pMsb.FindKeyedStr("ANIMSARGENTO", "ALECABO.ANI");
		// The director's path is the configured TOKEN with "_S" appended; an empty token gives
		// "_S".
		string tPath = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}_S", new object[]
		{
			pszToken
		});
		if (result == 0)
		{
			// A null director turns into the error code 1.
			result = ((CreaPatrullero(tPath, idEscenarioMundoVisualByName, pVec, fAngulo, m_szAnimDirector) != null) ? 0 : 1);
		}
		m_szAnimSoldado = pMsb.FindKeyedStr("ANIMSOLDADO", "ALEMET.ANI");
		if (result == 0)
		{
			// The formation call's return value becomes the result, so any nonzero value stops the
			// remaining guarded steps.
			result = (int)CreaPatrullerosEnFormacionColumna(uCols, uNumColumnas, pszToken, idEscenarioMundoVisualByName, fAngulo, m_szAnimSoldado);
		}
		m_tokenNodoInvasion = pMsb.FindKeyedStr("NODOINVASION", "NO_ESPECIFICADO");
		if (result == 0)
		{
			m_pInvasion = new CInvasion();
			result = ((m_pInvasion != null) ? 0 : 1);
		}
		m_bDetiene = (pMsb.FindKeyedInt("DETIENE", 0) != 0);
		if (m_bDetiene)
		{
			string carcelByToken = pMsb.FindKeyedStr("CARCEL", "");
			// The jail index comes from the jail manager using the CARCEL token, which defaults to
			// an empty string.
			m_iIndiceCarcel = Globals.g_pMundo.GetGestorCarceles().GetIndiceCarcelPorToken(carcelByToken);
		}
		if (result == 0)
		{
			m_pSigueScript = new CSigueScript();
			result = ((m_pSigueScript != null) ? 0 : 1);
		}
		if (result == 0)
		{
			result = m_pSigueScript.Init();
		}
		if (result == 0)
		{
			result = m_pSigueScript.Attach(this);
		}
		if (result == 0)
		{
			m_pStScript = new TStScript();
			result = ((m_pStScript != null) ? 0 : 1);
		}
		if (result == 0)
		{
			m_pStScript.bDisponibleParaScript = true;
			m_bScriptInterrumpido = false;
		}
		// m_Estado always starts at ST_Inicio, whatever m_EstadoInicial says.
		m_Estado = CEntePatrulla.TEstado.ST_Inicio;
		CMsb msbPatrullaje = pMsb.FindKey("PATRULLAJE");
		// Without a PATRULLAJE block the patrol record is still initialised with null, and the
		// start state is forced to ST_Fantasma.
		if (msbPatrullaje != null)
		{
			if (result == 0)
			{
				result = m_RecPatrulla.Init(msbPatrullaje.FindKey("RECPATRULLA"), m_EstadoRec);
			}
		}
		else
		{
			if (result == 0)
			{
				result = m_RecPatrulla.Init(null, m_EstadoRec);
			}
			m_EstadoInicial = CEntePatrulla.TEstado.ST_Fantasma;
		}
		m_szTokenZonaLlamada = pMsb.FindKeyedStr("ZONADELLAMADA", "");
		// Any failure marks the patrol as dead at start, overriding the configured state.
		if (result != 0)
		{
			m_EstadoInicial = CEntePatrulla.TEstado.ST_Muerta;
		}
		return result;
	}

	public override void End()
	{
		// Without IsOk, End does nothing, which lets Init call it safely on a fresh object.
		if (IsOk())
		{
			m_Random.End();
			m_RecPatrulla.End();
			m_Sentidos.End();
			LiberaVars();
			base.End();
		}
	}

	public override void Run()
	{
		// While in a nervous state the flag is refreshed every tick; otherwise the timer counts
		// down and clears the flag on 0.
		if (!EstamosEnEstadoNervioso())
		{
			if (m_iTimerNerviosos != 0 && m_iTimerNerviosos != -1)
			{
				m_iTimerNerviosos--;
			}
			if (m_iTimerNerviosos == 0)
			{
				SetNerviosos(bNerviosos: false);
			}
		}
		else
		{
			SetNerviosos(bNerviosos: true);
		}
		// PreRun and PostRun bracket every tick, including states with no case here, which run no
		// handler.
		m_Sentidos.PreRun();
		switch (m_Estado)
		{
		case CEntePatrulla.TEstado.ST_Inicio:
			RunInicio();
			break;
		case CEntePatrulla.TEstado.ST_EnCasa:
			RunEnCasa();
			break;
		case CEntePatrulla.TEstado.ST_Fantasma:
			RunFantasma();
			break;
		case CEntePatrulla.TEstado.ST_Muerta:
			RunMuerta();
			break;
		case CEntePatrulla.TEstado.ST_ConflictoApuntando:
			RunConflictoApuntando();
			break;
		case CEntePatrulla.TEstado.ST_ConflictoDisparando:
			RunConflictoDisparando();
			break;
		case CEntePatrulla.TEstado.ST_ConflictoDeteniendo:
			RunConflictoDeteniendo();
			break;
		case CEntePatrulla.TEstado.ST_MirandoAliado:
			RunMirandoAliado();
			break;
		case CEntePatrulla.TEstado.ST_Reagrupando:
			RunReagrupando();
			break;
		case CEntePatrulla.TEstado.ST_ReagrupandoEnfundando:
			RunReagrupandoEnfundando();
			break;
		case CEntePatrulla.TEstado.ST_Distraido:
			RunDistraido();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoCadaverYendo:
			RunAtendiendoCadaverYendo();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoCadaverEmparrados:
			RunAtendiendoCadaverEmparrados();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoCadaverAtendiendo:
			RunAtendiendoCadaverAtendiendo();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoPisadas:
			RunAtendiendoPisadas();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoPisadasMirandoAlrededor:
			RunAtendiendoPisadasMirandoAlrededor();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoSonidoEncarando:
			RunAtendiendoSonidoEncarando();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoSonidoEmparrados:
			RunAtendiendoSonidoEmparrados();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoSonidoYendo:
			RunAtendiendoSonidoYendo();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoSonidoMirandoAlrededor:
			RunAtendiendoSonidoMirandoAlrededor();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoGolpeEncarando:
			RunAtendiendoGolpeEncarando();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoGolpeEmparrados:
			RunAtendiendoGolpeEmparrados();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoGolpeYendo:
			RunAtendiendoGolpeYendo();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoGolpeMirandoAlrededor:
			RunAtendiendoGolpeMirandoAlrededor();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoPasosYendo:
			RunAtendiendoPasosYendo();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoPasosMirandoAlrededor:
			RunAtendiendoPasosMirandoAlrededor();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoMovimientoEncarando:
			RunAtendiendoMovimientoEncarando();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoMovimientoEmparrados:
			RunAtendiendoMovimientoEmparrados();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoSenueloYendo:
			RunAtendiendoSenueloYendo();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoSenueloEmparrados:
			RunAtendiendoSenueloEmparrados();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoSenueloBuscando:
			RunAtendiendoSenueloBuscando();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoSenueloPateando:
			RunAtendiendoSenueloPateando();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoCivilYendo:
			RunAtendiendoCivilYendo();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoCivilEchandoBulla:
			RunAtendiendoCivilEchandoBulla();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoAtontadoYendo:
			RunAtendiendoAtontadoYendo();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoAtontadoEsperando:
			RunAtendiendoAtontadoEsperando();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoTabacoYendo:
			RunAtendiendoTabacoYendo();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoTabacoEmparrados:
			RunAtendiendoTabacoEmparrados();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoTabacoCogiendo:
			RunAtendiendoTabacoCogiendo();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoBotellaYendo:
			RunAtendiendoBotellaYendo();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoBotellaEmparrados:
			RunAtendiendoBotellaEmparrados();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoBotellaCogiendo:
			RunAtendiendoBotellaCogiendo();
			break;
		case CEntePatrulla.TEstado.ST_PatrullandoYendoAPunto:
			RunPatrullandoYendoAPunto();
			break;
		case CEntePatrulla.TEstado.ST_PatrullandoEsperando:
			RunPatrullandoEsperando();
			break;
		case CEntePatrulla.TEstado.ST_PatrullandoEncarando:
			RunPatrullandoEncarando();
			break;
		case CEntePatrulla.TEstado.ST_PatrullandoTirandoseAlSuelo:
			RunPatrullandoTirandoseAlSuelo();
			break;
		case CEntePatrulla.TEstado.ST_PatrullandoArrodillandose:
			RunPatrullandoArrodillandose();
			break;
		case CEntePatrulla.TEstado.ST_PatrullandoLevantandose:
			RunPatrullandoLevantandose();
			break;
		case CEntePatrulla.TEstado.ST_PatrullandoPasandoPorTransfer:
			RunPatrullandoPasandoPorTransfer();
			break;
		case CEntePatrulla.TEstado.ST_PatrullandoLanzandoTrigger:
			RunPatrullandoLanzandoTrigger();
			break;
		case CEntePatrulla.TEstado.ST_PatrullandoEnlazandoConRuta:
			RunPatrullandoEnlazandoConRuta();
			break;
		case CEntePatrulla.TEstado.ST_PatrullandoEnlazandoConRutaFinal:
			RunPatrullandoEnlazandoConRutaFinal();
			break;
		case CEntePatrulla.TEstado.ST_EncarcelandoYendo:
			RunEncarcelandoYendo();
			break;
		case CEntePatrulla.TEstado.ST_EncarcelandoEsperando:
			RunEncarcelandoEsperando();
			break;
		case CEntePatrulla.TEstado.ST_InvasionDejandoDeSerFantasma:
			RunInvasionDejandoDeSerFantasma();
			break;
		case CEntePatrulla.TEstado.ST_InvasionYendo:
			RunInvasionYendo();
			break;
		case CEntePatrulla.TEstado.ST_InvasionYendoPorTransfer:
			RunInvasionYendoPorTransfer();
			break;
		case CEntePatrulla.TEstado.ST_InvasionYendoPorTransferResto:
			RunInvasionYendoPorTransferResto();
			break;
		case CEntePatrulla.TEstado.ST_ScriptYendo:
			RunScriptYendo();
			break;
		case CEntePatrulla.TEstado.ST_ScriptEsperando:
			RunScriptEsperando();
			break;
		case CEntePatrulla.TEstado.ST_ScriptEsperandoInfinito:
			RunScriptEsperandoInfinito();
			break;
		case CEntePatrulla.TEstado.ST_ScriptDisparandoPos:
			RunScriptDisparandoPos();
			break;
		case CEntePatrulla.TEstado.ST_ScriptIgnorando:
			RunScriptIgnorando();
			break;
		case CEntePatrulla.TEstado.ST_ScriptFantasma:
			RunScriptFantasma();
			break;
		case CEntePatrulla.TEstado.ST_ScriptDejandoDeSerFantasma:
			RunScriptDejandoDeSerFantasma();
			break;
		case CEntePatrulla.TEstado.ST_ScriptInvasion:
			RunScriptInvasion();
			break;
		case CEntePatrulla.TEstado.ST_ScriptCambiandoVisibilidad:
			RunScriptCambiandoVisibilidad();
			break;
		case CEntePatrulla.TEstado.ST_ScriptRutaYendoAPunto:
			RunScriptRutaYendoAPunto();
			break;
		case CEntePatrulla.TEstado.ST_ScriptRutaEsperando:
			RunScriptRutaEsperando();
			break;
		case CEntePatrulla.TEstado.ST_ScriptRutaEncarando:
			RunScriptRutaEncarando();
			break;
		case CEntePatrulla.TEstado.ST_ScriptRutaTirandoseAlSuelo:
			RunScriptRutaTirandoseAlSuelo();
			break;
		case CEntePatrulla.TEstado.ST_ScriptRutaLevantandose:
			RunScriptRutaLevantandose();
			break;
		case CEntePatrulla.TEstado.ST_ScriptRutaArrodillandose:
			RunScriptRutaArrodillandose();
			break;
		case CEntePatrulla.TEstado.ST_ScriptRutaPasandoPorTransfer:
			RunScriptRutaPasandoPorTransfer();
			break;
		case CEntePatrulla.TEstado.ST_ScriptRutaLanzandoTrigger:
			RunScriptRutaLanzandoTrigger();
			break;
		case CEntePatrulla.TEstado.ST_ScriptRutaEnlazandoConRuta:
			RunScriptRutaEnlazandoConRuta();
			break;
		case CEntePatrulla.TEstado.ST_ScriptRutaYendoPoseCostumbrista:
			RunScriptRutaYendoPoseCostumbrista();
			break;
		case CEntePatrulla.TEstado.ST_ScriptRutaPoseCostumbrista:
			RunScriptRutaPoseCostumbrista();
			break;
		case CEntePatrulla.TEstado.ST_SinPatrullajeYendoAPosReposo:
			RunSinPatrullajeYendoAPosReposo();
			break;
		case CEntePatrulla.TEstado.ST_SinPatrullajeReagrupando:
			RunSinPatrullajeReagrupando();
			break;
		case CEntePatrulla.TEstado.ST_SinPatrullajeEsperandoInfinito:
			RunSinPatrullajeEsperandoInfinito();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoAtadoYAmordazadoYendo:
			RunAtendiendoAtadoYAmordazadoYendo();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoAtadoYAmordazadoEsperando:
			RunAtendiendoAtadoYAmordazadoEsperando();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoTioEnPelotasYendo:
			RunAtendiendoTioEnPelotasYendo();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoCable:
			RunAtendiendoCable();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoFosoYendo:
			RunAtendiendoFosoYendo();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoFosoMirandoAlrededor:
			RunAtendiendoFosoMirandoAlrededor();
			break;
		case CEntePatrulla.TEstado.ST_AtendiendoMolotov:
			RunAtendiendoMolotov();
			break;
		}
		m_Sentidos.PostRun();
	}

	public override void RecibeMensaje(int iMensaje, object objParam)
	{
		TMensaje tMensaje = (TMensaje)iMensaje;
		// This one message is answered directly by writing the script state into the caller's
		// member record; every other message goes to the senses.
		if (tMensaje == TMensaje.MSG_DAME_TU_STRUCT_ESTADO_SCRIPT)
		{
			((CListaMiembrosGrupoScript.TDatMiembro)objParam).pStScript = m_pStScript;
		}
		else
		{
			m_Sentidos.RecibeMensaje(iMensaje, objParam);
		}
	}

	public override void PostCarga()
	{
		m_pSigueScript.PostCargaBichos();
	}

	/// <summary>
	/// Returns the position of whatever the director is inside, if GetBichoHabitaculoEnElQueEsta
	/// finds one; otherwise the director's own position, or null when there is no director.
	/// </summary>
	public TDescriptorPosicion GetpDescPosDirector()
	{
		CBicho cBicho = GetBichoDirector();
		if (cBicho != null)
		{
			cBicho = cBicho.GetBichoHabitaculoEnElQueEsta();
		}
		if (cBicho == null)
		{
			cBicho = GetBichoDirector();
		}
		if (cBicho == null)
		{
			return null;
		}
		return cBicho.GetpDescPos();
	}

	/// <summary>
	/// Gives DescPosNulo instead of null, so callers can read a position without a null check.
	/// </summary>
	public TDescriptorPosicion GetDescPosDirector()
	{
		if (GetpDescPosDirector() == null)
		{
			return DescPosNulo;
		}
		return GetpDescPosDirector();
	}

	/// <summary>
	/// Same lookup order as GetpDescPosDirector, with TAngulo.c_ZeroAng when there is no director.
	/// </summary>
	public TAngulo GetAnguloDirector()
	{
		CBicho cBicho = GetBichoDirector();
		if (cBicho != null)
		{
			cBicho = cBicho.GetBichoHabitaculoEnElQueEsta();
		}
		if (cBicho == null)
		{
			cBicho = GetBichoDirector();
		}
		if (cBicho == null)
		{
			return TAngulo.c_ZeroAng;
		}
		return cBicho.GetAngulo();
	}

	public bool EstanTodosMuertosOMuriendo()
	{
		// True only once the patrol as a whole has entered ST_Muerta, which happens when the last
		// member is removed.
		return m_Estado == CEntePatrulla.TEstado.ST_Muerta;
	}

	/// <summary>
	/// -1 signals that there is no director.
	/// </summary>
	public int GetEscenarioDirector()
	{
		if (GetBichoDirector() == null)
		{
			return -1;
		}
		return GetBichoDirector().m_nEscenario;
	}

	/// <summary>
	/// The killer is wrapped as a seen target so the nearest member to it can be chosen as the
	/// victim.
	/// </summary>
	public CBicho GetVictima(CBicho pAsesino)
	{
		CTargetVisto cTargetVisto = new CTargetVisto();
		cTargetVisto.Asigna(pAsesino);
		return GetBicho(PatrulleroMasCercanoA(cTargetVisto));
	}

	public TDescriptorPosicion GetpDescPosSecundaria()
	{
		return m_DescPosSecundaria;
	}

	public CBicho GetBichoDirector()
	{
		return GetBicho(0u);
	}

	/// <summary>
	/// Requires both the patrol-member bicho type and actual membership; pBicho is dereferenced, so
	/// it must not be null.
	/// </summary>
	public bool EsDeLaPatrulla(CBicho pBicho)
	{
		return pBicho.GetTipoBicho() == TipoBicho.TPB_PATRULLERO && EsMiembro(pBicho);
	}

	public bool PuedesCoger(CBicho pBicho)
	{
		return GetPatruDirector().PuedoCogerBicho(pBicho);
	}

	public void MsgMeHanImpactado(CTargetVisto pTargetQueMeImpacto)
	{
		if (pTargetQueMeImpacto != null)
		{
			m_Sentidos.VeoTarget(pTargetQueMeImpacto);
		}
	}

	/// <summary>
	/// The patrol enters ST_Muerta only when this removal leaves no members; the trace for the
	/// current state is cleared before the state changes.
	/// </summary>
	public void MsgMeHeMuerto(CBicho pBichoMuerto)
	{
		MiembroSaca(pBichoMuerto);
		if (GetCantPatrulleros() == 0)
		{
			QuitaTrazaSegunEstado();
			EntraEnMuerta();
			CambiaAEstado(CEntePatrulla.TEstado.ST_Muerta);
		}
	}

	public void MsgLoQueVeoYLoQueOigo(CDynamicSet<TBichoViendose> pBichosVistos, CDynamicSet<TDummyViendose> pDummiesVistos, CLinkedListPtr<TSonLog> pSonidos)
	{
		// Channels the patrol is not attending are passed as null, so the senses see nothing from
		// them.
		m_Sentidos.VeoYOigo(AtiendoVista() ? pBichosVistos : null, AtiendoVista() ? pDummiesVistos : null, AtiendoOido() ? pSonidos : null);
	}

	public void MsgDetengo(CBicho pBichoDetenido)
	{
		// The detained bicho is told with message 52 and a reference to this patrol before it is
		// added to the detainee list.
		pBichoDetenido.RecibeMensaje(52, this);
		InsertarDetenido(pBichoDetenido);
	}

	public void MsgDetEntroEnCarcel(CBicho pBichoDetenido)
	{
		EliminarDetenido(pBichoDetenido);
	}

	public void MsgDetMeEscapo(CBicho pBichoDetenido)
	{
		EliminarDetenido(pBichoDetenido);
	}

	public void MsgDetMeHeMuerto(CBicho pBichoDetenido)
	{
		EliminarDetenido(pBichoDetenido);
	}

	/// <summary>
	/// Besides removing the stunned member, clears the flag 4u bit that MsgMetemeQueHeVuelto sets
	/// on members rejoining a nervous dead patrol.
	/// </summary>
	public void MsgSacameQueMeHanAtontado(CBicho pBichoPatrullero)
	{
		MiembroSaca(pBichoPatrullero);
		pBichoPatrullero.GetFlags2().Clear(4u);
		if (GetCantPatrulleros() == 0)
		{
			QuitaTrazaSegunEstado();
			EntraEnMuerta();
			CambiaAEstado(CEntePatrulla.TEstado.ST_Muerta);
		}
	}

	public void MsgMetemeQueHeVuelto(CBicho pBichoPatrullero)
	{
		MiembroInsertaSegunRango(pBichoPatrullero);
		// This check must run before CambiaAEstado, since it depends on whether the patrol was
		// dead before this member came back.
		if (m_Estado == CEntePatrulla.TEstado.ST_Muerta)
		{
			if (m_iZonaDeLlamada != -1)
			{
				Globals.g_pMundo.GetIntendencia().GetZonas().InsertaEnte(m_iZonaDeLlamada, this);
			}
			if (EstamosNerviosos())
			{
				pBichoPatrullero.GetFlags2().Set(4u);
			}
		}
		QuitaTrazaSegunEstado();
		EntraEnReagrupando();
		CambiaAEstado(CEntePatrulla.TEstado.ST_Reagrupando);
	}

	/// <summary>
	/// Like MsgMetemeQueHeVuelto, but the patrol goes straight into aiming and the flag 4u bit is
	/// not set.
	/// </summary>
	public void MsgVuelvoConConflicto(CBicho pBichoPatrullero)
	{
		MiembroInsertaSegunRango(pBichoPatrullero);
		if (m_Estado == CEntePatrulla.TEstado.ST_Muerta && m_iZonaDeLlamada != -1)
		{
			Globals.g_pMundo.GetIntendencia().GetZonas().InsertaEnte(m_iZonaDeLlamada, this);
		}
		QuitaTrazaSegunEstado();
		EntraEnConflictoApuntando();
		CambiaAEstado(CEntePatrulla.TEstado.ST_ConflictoApuntando);
	}

	public bool EstamosEnConflicto()
	{
		bool result = false;
		switch (m_Estado)
		{
		case CEntePatrulla.TEstado.ST_ConflictoApuntando:
		case CEntePatrulla.TEstado.ST_ConflictoDeteniendo:
		case CEntePatrulla.TEstado.ST_ConflictoDisparando:
			result = true;
			break;
		}
		return result;
	}

	/// <summary>
	/// Shooting is the default; only a calm, detaining patrol with few, all detainable targets
	/// holds fire, and even then it shoots when some target is a vehicle.
	/// </summary>
	public bool DeboEmpezarADisparar()
	{
		if (Detengo() && !EstamosNerviosos() && !HayDemasiadosTargets() && !AlgunTargetNoPuedeSerDetenido())
		{
			return AlgunTargetEsUnVehiculo();
		}
		return true;
	}

	public bool TerminaConflicto()
	{
		return HanTerminadoTodos();
	}

	public bool EstamosNerviosos()
	{
		return m_bNerviosos;
	}

	/// <summary>
	/// True when pBicho is the last member and its index leaves remainder 1 by the column count,
	/// for example index 4 of 5 members with 3 columns.
	/// </summary>
	public bool VoySoloYUltimoEnLaFormacion(CBicho pBicho)
	{
		uint indiceBicho = GetIndiceBicho(pBicho);
		if (indiceBicho == GetCantBichos() - 1 && indiceBicho % GetCols() == 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Subtracts 50, the value of DISTANCIA_A_GUIA, clamps the rest to at least 2 and divides by
	/// rows plus one; a distance of 150 with 2 rows gives 100 / 3, about 33.3, and a distance of 40
	/// gives 2 / 3.
	/// </summary>
	public float VelocidadFormacion(float fDist)
	{
		fDist -= 50f;
		if (GetRows() + 1f <= 0f)
		{
			return 0f;
		}
		return ((fDist < 2f) ? 2f : fDist) / (GetRows() + 1f);
	}

	public bool Detengo()
	{
		return m_bDetiene;
	}

	/// <summary>
	/// Each of the three flag tables is indexed by the numeric value of the current state.
	/// </summary>
	public uint GetFlagsCursor()
	{
		return s_aFlagsCursor[(int)m_Estado];
	}

	public uint GetFlagsBichoAActivar()
	{
		return s_aFlagsBichoAActivar[(int)m_Estado];
	}

	public uint GetFlagsBichoABorrar()
	{
		return s_aFlagsBichoABorrar[(int)m_Estado];
	}

	public CPatrullero PatrulleroMasCercanoATarget(CTargetVisto pTarget)
	{
		return GetPatru(PatrulleroMasCercanoA(pTarget));
	}

	/// <summary>
	/// Half the formation width plus one; 2 columns with a spacing of 32 would give 33.
	/// </summary>
	public float CalculaSeparacion()
	{
		return 0.5f * (GetCols() * GetSepX()) + 1f;
	}

	/// <summary>
	/// Scans from the last member down to index 0; when pBicho is not found the decrement from 0
	/// wraps, so the result is uint.MaxValue.
	/// </summary>
	public uint GetIndiceBicho(CBicho pBicho)
	{
		uint uIndice = GetCantBichos();
		while (true)
		{
			uint cantBichos = uIndice;
			uIndice = cantBichos - 1;
			if (cantBichos != 0 && GetBicho(uIndice) != pBicho)
			{
				continue;
			}
			break;
		}
		return uIndice;
	}

	/// <summary>
	/// Linear scan of the outside list; returns m_uCantBichosFuera when pBicho is not there.
	/// </summary>
	public int GetIndiceBichoFuera(CBicho pBicho)
	{
		uint uIndice = 0u;
		while (uIndice < m_uCantBichosFuera && m_papBichosFuera[uIndice] != pBicho)
		{
			uIndice++;
		}
		return (int)uIndice;
	}

	/// <summary>
	/// Only index 0 gets the director animation; any other index, including the not-found result,
	/// gets the soldier one.
	/// </summary>
	public string GetNombreAnim(CBicho pBicho)
	{
		if (GetIndiceBicho(pBicho) == 0)
		{
			return m_szAnimDirector;
		}
		return m_szAnimSoldado;
	}

	/// <summary>
	/// Empty member slots are skipped, so every present member's laser trace gets the same colour.
	/// </summary>
	public void SetRGBTrazaLaserPatrulleros(byte R, byte G, byte B)
	{
		uint uCant = GetCantBichos();
		for (uint uBicho = 0u; uBicho < uCant; uBicho++)
		{
			CBicho cBicho = GetBicho(uBicho);
			if (cBicho != null)
			{
				cBicho.GetVista().SetRGBTrazaLaser(R, G, B);
			}
		}
	}
}
