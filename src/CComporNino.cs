/*
 * Runs a child character as a frame-driven state machine: playing around a chosen centre,
 * following a designated creature on request, dropping down on hearing a particular sound, keeping
 * out of bomb radii, fleeing dead bodies it sees and running to the nearest bando-1 creature to
 * report a bando-0 one it has seen. Init builds the CVigilador and CGestorMovimiento that Attach
 * then binds, so Init must come first. Each Run advances both, runs four priority checks and, only
 * if none changed state, the current state's handler. All transitions go through PonEnEstado,
 * which issues movement orders; RecibeMensaje imposes states from outside and Serialise saves
 * everything.
 */
using UnityEngine;

public class CComporNino : CCompor {
	/// <summary>
	/// Per-axis offset range, in world units, for the random point chosen around the followed
	/// creature when running back to it in ST_CORRIENDO_HACIA_CERCA_DE_MISIONERO.
	/// </summary>
	private const int MIN_DISTANCIA_CERCA_DE_MISIONERO = 10;
	private const int MAX_DISTANCIA_CERCA_DE_MISIONERO = 100;
	/// <summary>
	/// Tighter offset range used after dropping down for a sound; the MIN value 20 is also the base
	/// frame period of CompruebaSi_LejosDeMisionero.
	/// </summary>
	private const int MIN_DISTANCIA_CERCA_DE_MISIONERO_DESPUES_DE_EXPLOSION = 20;
	private const int MAX_DISTANCIA_CERCA_DE_MISIONERO_DESPUES_DE_EXPLOSION = 60;
	private const int MAX_TIEMPO_ESPERANDO_A_QUE_ME_REGANEN = 250;
	/// <summary>
	/// Loaded into the reporting-state counter on entry to ST_DELATANDO_POSICION_DE_ALIADO.
	/// </summary>
	private const int TIEMPO_DELATANDO_POSICION_DE_ALIADO = 50;
	/// <summary>
	/// Squared distance limit: candidates are compared with Dist2VectorXY, so 1000000 means 1000
	/// units in the XY plane.
	/// </summary>
	private const int MAX_DISTANCIA_A_JAPONES_PARA_CHIVARME_2 = 1000000;
	/// <summary>
	/// Frames between sight checks in CompruebaSi_VeoAliadoOMuerto; the same value is passed as the
	/// attempt count to VeABicho_OffsetAleatorioEnLineaRecta, giving 5 tries.
	/// </summary>
	private const int PERIODO_COMPRUEBA_SI_VEO_ALIADO_O_MUERTO = 5;
	/// <summary>
	/// Frames between bomb checks; it also widens each bomb's warning ring by the distance run in
	/// that time, 5.5 × 5 = 27.5 units at the default run speed.
	/// </summary>
	private const int PERIODO_COMPROBACION_ZONA_BOMBAS = 5;
	/// <summary>
	/// Upper bound, in frames, on the panic run started on seeing a dead body; the run can also end
	/// earlier when the mover stops.
	/// </summary>
	private const int MAX_TIEMPO_CORRIENDO_DESPAVORIDO = 150;
	/// <summary>
	/// Frames spent standing before PonEnEstado_JugandoAJuegoAleatorio picks another game.
	/// </summary>
	private const int TIEMPO_ST_JUGANDO_PARADO = 75;
	private const int TIEMPO_ST_HUYENDO_DE_ZONA_PELIGROSA = 250;
	/// <summary>
	/// Frames spent frozen after refusing to move towards a bomb.
	/// </summary>
	private const int TIEMPO_ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA = 50;
	/// <summary>
	/// Cap on candidates collected by CorreAJaponesMasProximo; once reached, the rest of the list
	/// is not scanned.
	/// </summary>
	private const int MAX_BICHOS_CERCANOS = 50;
	/// <summary>
	/// How many of the nearest candidates are handed to the path comparison in
	/// CalculaCaminoMasCorto.
	/// </summary>
	private const int MAX_BICHOS_MASCERCANOS = 5;
	/// <summary>
	/// Fallbacks used by Init when VELCORRER or VELANDAR is missing or 0.
	/// </summary>
	private const float VEL_CORRIENDO_POR_DEFECTO = 5.5f;
	private const float VEL_ANDANDO_POR_DEFECTO = 2f;
	/// <summary>
	/// Range for the circle radius drawn in SeleccionaPosicionCentroDeJuego.
	/// </summary>
	private const float MIN_RADIO_JUGANDO_VUELTAS = 40;
	private const float MAX_RADIO_JUGANDO_VUELTAS = 80;
	/// <summary>
	/// Range for how far HuyeDeZonaPeligrosa places its target from the child.
	/// </summary>
	private const float MIN_DISTANCIA_DE_HUIDA_DE_ZONA_PELIGROSA = 50;
	private const float MAX_DISTANCIA_DE_HUIDA_DE_ZONA_PELIGROSA = 1000;
	/// <summary>
	/// Range for how far CorreDespavorido places its target away from the dead body.
	/// </summary>
	private const float MIN_DISTANCIA_DE_HUIDA_CORRE_DESPAVORIDO_POR_VER_MUERTO = 600;
	private const float MAX_DISTANCIA_DE_HUIDA_CORRE_DESPAVORIDO_POR_VER_MUERTO = 2000;
	private const float MARGEN_DE_SEGURIDAD = 100; //distancia a mas para saber que una zona no es mortal sino que se puede intentar correr por ella, si un bicho con ella esquivando puede correr a la velocidad maxima

	/// <summary>
	/// Which creature the play centre tracks; CENTRO_JUEGO_NULO is only the loop sentinel in
	/// SeleccionaPosicionCentroDeJuego. Serialise stores this as a byte.
	/// </summary>
	private enum TTipoCentroJuego {
		CENTRO_JUEGO_NINO = 0,
		CENTRO_JUEGO_MISIONERO,
		CENTRO_JUEGO_COMPANERO_DE_JUEGO,
		CENTRO_JUEGO_NULO = -1,
	};
	/// <summary>
	/// States of the machine. Serialise stores the numeric value as a byte, so inserting or
	/// reordering members changes the meaning of saved data.
	/// </summary>
	private enum TEstado {
		ST_JUGANDO_PARADO = 0,
		ST_JUGANDO_CORRIENDO_ALEAT_CERCA_DE_PUNTO_DE_JUEGO,
		ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO,
		ST_CORRIENDO_HACIA_CERCA_DE_MISIONERO,
		ST_YENDO_A_PUNTO_DE_CONFINAMIENTO,
		ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA,
		ST_HUYENDO_DE_ZONA_PELIGROSA,
		ST_TIRANDOME_AL_SUELO,
		ST_ESPERANDO_TIRADO_AL_SUELO,
		ST_LEVANTANDOME_DEL_SUELO,
		ST_YENDO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION,
		ST_JUGANDO_JUNTO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION,
		ST_CORRIENDO_DESPAVORIDO,
		ST_CORRIENDO_A_JAPONES_MAS_PROXIMO,
		ST_DELATANDO_POSICION_DE_ALIADO,
		ST_PARADO_ESPERANDO_A_QUE_ME_REGANEN,
		ST_SIENDO_REGANADO,
		ST_PASANDO_POR_TRANSFER
	};

	/// <summary>
	/// Seeded from the creature token in Attach and saved by Serialise, so draws continue from the
	/// same sequence after loading.
	/// </summary>
	private CRandom m_Random = new CRandom();

	/// <summary>
	/// Created in Init and bound in Attach; supplies the set of creatures currently seen.
	/// </summary>
	private CVigilador m_pVigilador;
	/// <summary>
	/// Executes all movement orders; handlers poll GetEstado to learn whether the last order is
	/// still running, done or failed.
	/// </summary>
	private CGestorMovimiento m_pGMov;

	/// <summary>
	/// Centre for the play states; refreshed from the tracked creature by
	/// ActualizaPosicionCentroDeJuego, fixed when the child itself was chosen.
	/// </summary>
	private TVector3 m_v3PosicionCentroDeJuego;
	/// <summary>
	/// Current angle on the play circle; advanced by m_angIncAnguloJugandoVueltas each time a new
	/// circle point is issued.
	/// </summary>
	private TAngulo m_angAnguloJugandoVueltas;
	private TAngulo m_angIncAnguloJugandoVueltas;
	/// <summary>
	/// Report filled by ActualizaVeoAliadoOMuerto and sent to the chosen creature by
	/// Run_ST_DELATANDO_POSICION_DE_ALIADO; cleared whenever the report is sent or abandoned.
	/// </summary>
	private TMsgDelata m_MsgDelata = new TMsgDelata();
	/// <summary>
	/// Required fallback destination; Init fails if it is not configured or its position lies in no
	/// sector.
	/// </summary>
	private TDescriptorPosicion m_DescPos_PuntoDeConfinamiento = new TDescriptorPosicion();
	private TDescriptorPosicion m_DescPos_PuntoDondeViAlAliado = new TDescriptorPosicion();
	/// <summary>
	/// Bomb position that HuyeDeZonaPeligrosa runs away from.
	/// </summary>
	private TDescriptorPosicion m_DescPos_UltimaZonaPeligrosa = new TDescriptorPosicion();
	/// <summary>
	/// Last accepted movement target, re-requested by CompruebaSi_ZonaBombas to test whether the
	/// current route is still possible near a bomb.
	/// </summary>
	private TDescriptorPosicion m_DescPos_Destino = new TDescriptorPosicion();
	/// <summary>
	/// Null until the first Run resolves the token, and that null is what Run uses to detect its
	/// first call.
	/// </summary>
	private CBicho m_pBichoMisionero;
	private CBicho m_pBichoJaponesAlQueVoyAChivarme;
	private CBicho m_pBichoMuertoQueHeVisto;
	private CBicho m_pBichoCompaneroDeJuego;
	/// <summary>
	/// Queue of transfer creatures to pass through in turn, fed by MSG_ME_HE_METIDO_POR_UN_TRANSFER
	/// and consumed one entry per entry into ST_PASANDO_POR_TRANSFER.
	/// </summary>
	private CLinkedListPtr<CBicho> m_ListaTransfersPorLosQuePasoElMisionero = new CLinkedListPtr<CBicho>();
	/// <summary>
	/// Shared with the creature through SetTipoBicho; its m_bEstoyConMisionero flag says whether
	/// the child currently follows the designated creature.
	/// </summary>
	private TInfoNino m_InfoNino = new TInfoNino();
	/// <summary>
	/// Iterators reused by the list scans below; each scan calls End before it returns.
	/// </summary>
	private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();
	private CLinkedListPtrIterator<TSonLog> m_TSonLog_Iter = new CLinkedListPtrIterator<TSonLog>();
	private CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_plus_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();

	private string m_szTokenMisionero;
	private string m_szTokenCompaneroDeJuego;
	private string m_szZonaHuida;
	private string m_szZonaDeLaQueNoPuedoSalir;

	/// <summary>
	/// Current state; written only inside PonEnEstado and by Serialise.
	/// </summary>
	private TEstado m_uEstado;
	private TTipoCentroJuego m_nTipoPuntoDeCentroDeJuego;
	/// <summary>
	/// Set by MSG_QUEDATE_DONDE_ESTAS; while true, random play always resolves to standing and no
	/// run back to the followed creature is started.
	/// </summary>
	private bool m_bMeHanDichoQueMeQuedeDondeEstoy;
	/// <summary>
	/// Zone index, -1 when none; m_bEstoyEnZonaDeHuida is refreshed from it every Run.
	/// </summary>
	private int m_iZonaHuida;
	private bool m_bEstoyEnZonaDeHuida;
	/// <summary>
	/// While m_bEstoyEnZonaDeLaQueNoPuedoSalir is true, path traces for play are limited to this
	/// zone.
	/// </summary>
	private int m_iZonaDeLaQueNoPuedoSalir;
	private bool m_bEstoyEnZonaDeLaQueNoPuedoSalir;
	private bool m_bVeoMuerto;
	private bool m_bVeoAliado;
	/// <summary>
	/// Selects m_fVelCorrer or m_fVelAndar, and the running flag, in every movement order.
	/// </summary>
	private bool m_bCorre;
	private bool m_bJugarVueltasSentidoHorario;
	/// <summary>
	/// Forces the circling handler to issue a target on its next Run even if the mover is still
	/// executing an earlier order.
	/// </summary>
	private bool m_bRecienEntradoEn_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO;
	private int m_iEscenarioHuida;
	private int m_iEscenarioConfinamiento;
	private int m_nTiempo_ST_JUGANDO_PARADO;
	private int m_nTiempo_ST_JUGANDO_CORRIENDO_ALEAT_CERCA_DE_PUNTO_DE_JUEGO;
	private int m_nTiempo_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO;
	private int m_nTiempo_ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA;
	private int m_nTiempo_ST_ESPERANDO_TIRADO_AL_SUELO;
	private int m_nTiempo_ST_JUGANDO_JUNTO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION;
	private int m_nTiempo_ST_CORRIENDO_DESPAVORIDO;
	private int m_nTiempo_ST_DELATANDO_POSICION_DE_ALIADO;
	/// <summary>
	/// Countdown counters, decremented per Run; an action fires when one reaches 0 and the counter
	/// is reloaded.
	/// </summary>
	private int m_nHazCadaNFrames_Si_EstoyLejosDelMisionero_SalgoASuEncuentro;
	private int m_nHazCadaNFrames_ActualizaVeoAliadoOMuerto;
	private int m_nHazCadaNFrames_HazSonidoDelatando;
	private int m_nHazCadaNFrames_CompruebaSi_ZonaBombas;
	private float m_fRadioJugandoVueltas;
	private float m_fVelAndar;
	private float m_fVelCorrer;

	public CComporNino() { }

	//Inicializacion

	public override int Init(CMsb pMsb) {
		// End first releases whatever a previous Init built, so Init can be called again;
		// BorraVars then puts every field in its default before the base reads pMsb.
		End();
		int nError = 0;

		BorraVars();

		nError = base.Init(pMsb);

		// Each block below runs only while nError is still RET_OK, so the first failure skips the
		// rest and is returned.
		if (nError == Base.RET_OK) {
			m_szTokenMisionero = pMsb.FindKeyedStr("MISIONERO", "");
			m_szTokenCompaneroDeJuego = pMsb.FindKeyedStr("COMPANEROJUEGO", "");
			m_InfoNino.m_bEstoyConMisionero = pMsb.FindKeyedBool("EMPIEZOCONMISIONERO", false);

			m_fVelAndar = pMsb.FindKeyedFloat("VELANDAR", 0);
			m_fVelCorrer = pMsb.FindKeyedFloat("VELCORRER", 0);
			// A value of 0, including a missing key, falls back to the defaults: 2 to walk and 5.5
			// to run.
			if (m_fVelAndar == 0) m_fVelAndar = VEL_ANDANDO_POR_DEFECTO;
			if (m_fVelCorrer == 0) m_fVelCorrer = VEL_CORRIENDO_POR_DEFECTO;
		}

		if (nError == Base.RET_OK) {
			CMsb pMsbPuntoConfinamiento = pMsb.FindKey("POS_CONFINAMIENTO");
			if (pMsbPuntoConfinamiento != null) {
				// The point's sector is looked up in the map of the named scenario; if the key is
				// absent or no sector contains the position, the check below makes Init fail with
				// 1.
				pMsbPuntoConfinamiento.FindKeyedVector3("XYZ", ref m_DescPos_PuntoDeConfinamiento.Posicion);
				string szEscenario = pMsbPuntoConfinamiento.FindKeyedStr("ESC", "");
				m_iEscenarioConfinamiento = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szEscenario);
				m_DescPos_PuntoDeConfinamiento.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)m_iEscenarioConfinamiento).FindSector3D(m_DescPos_PuntoDeConfinamiento.Posicion);
			}
			if (m_DescPos_PuntoDeConfinamiento.pSector == null) nError = 1;
		}

		if (nError == Base.RET_OK) {
			m_szZonaHuida = pMsb.FindKeyedStr("ZONA_HUIDA", "");
		}

		if (nError == Base.RET_OK) {
			m_szZonaDeLaQueNoPuedoSalir = pMsb.FindKeyedStr("ZONA_DE_LA_QUE_NO_PUEDO_SALIR", "");
		}

		if (nError == Base.RET_OK) {
			// Preloads the two sounds with these four-character ids; a non-OK return ends Init
			// with that code.
			nError = Globals.g_pMundo.GetpSonidosFisicos().PreloadSound(Base.STR2FLI('P', 'E', 'R', '1'));
		}

		if (nError == Base.RET_OK) {
			nError = Globals.g_pMundo.GetpSonidosFisicos().PreloadSound(Base.STR2FLI('P', 'E', 'R', '2'));
		}

		if (nError == Base.RET_OK) {
			m_pVigilador = new CVigilador();

			if (m_pVigilador == null) {
				nError = 1;
			}
			else {
				// The watcher is configured from the VIGILADOR sub-key and its Init result becomes
				// the return value.
				CMsb pMsbVigilador = pMsb.FindKey("VIGILADOR");
				nError = m_pVigilador.Init(pMsbVigilador);
			}
		}

		if (nError == Base.RET_OK) {
			m_pGMov = new CGestorMovimiento();

			if (m_pGMov != null) {
				// The mover is configured from the GESTOR_MOVIMIENTO sub-key.
				CMsb pMsbGestorMovimiento = pMsb.FindKey("GESTOR_MOVIMIENTO");
				m_pGMov.Init(pMsbGestorMovimiento);
			}
			else {
				nError = 1;
			}
		}

		return nError;
	}

	public override void End() {
		// Releases the helper references and the base only when IsOk reports an initialised
		// component.
		if (IsOk()) {
			LiberaVars();

			base.End();
		}
	}

	public override void Run() {
		// Advances the mover and the watcher before any decision, so the states read this frame's
		// movement status and sightings.
		m_pGMov.Run();
		m_pVigilador.Run(1);

		//miro si es el primer Run desde mi inicializacion
		if (m_pBichoMisionero == null) {

			// First Run: zone names and creature tokens are resolved here rather than in Init, and
			// this Run returns without checks or states. If the followed creature's token resolves
			// to null, this block repeats on every Run.
			m_iZonaHuida = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona(m_szZonaHuida, true);
			if (m_szZonaDeLaQueNoPuedoSalir.Length > 0) m_iZonaDeLaQueNoPuedoSalir = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona(m_szZonaDeLaQueNoPuedoSalir, true);
			m_pBichoMisionero = Globals.g_pMundo.GetBichoPorToken(m_szTokenMisionero, true);
			if (m_pBichoMisionero != null) {
				// Tells the motor not to push the followed creature.
				m_pBicho.GetMotor().SetNoEmpujarA(m_pBichoMisionero);
			}
			m_pBichoCompaneroDeJuego = Globals.g_pMundo.GetBichoPorToken(m_szTokenCompaneroDeJuego, true);
			m_bEstoyEnZonaDeLaQueNoPuedoSalir = Globals.g_pMundo.GetIntendencia().GetZonas().EstaBichoEnZona(m_pBicho, (uint)m_iZonaDeLaQueNoPuedoSalir);
			return;
		}

		// Refreshed each frame; being in this zone freezes random play at standing and blocks
		// following, sighting and SIGUEME.
		if (m_iZonaHuida != -1) m_bEstoyEnZonaDeHuida = Globals.g_pMundo.GetIntendencia().GetZonas().EstaBichoEnZona(m_pBicho, (uint)m_iZonaHuida);

		bool bHaIndirigidoElNinoAOtroEstado = false;

		// Priority order: bombs, the sound, distance from the followed creature, sightings. The
		// first check that changes state sets the flag, which skips the later checks and the state
		// handler until the next Run.
		if (!bHaIndirigidoElNinoAOtroEstado) bHaIndirigidoElNinoAOtroEstado = CompruebaSi_ZonaBombas();
		if (!bHaIndirigidoElNinoAOtroEstado) bHaIndirigidoElNinoAOtroEstado = CompruebaSi_OigoExplosion();
		if (!bHaIndirigidoElNinoAOtroEstado) bHaIndirigidoElNinoAOtroEstado = CompruebaSi_LejosDeMisionero();
		if (!bHaIndirigidoElNinoAOtroEstado) bHaIndirigidoElNinoAOtroEstado = CompruebaSi_VeoAliadoOMuerto();

		if (!bHaIndirigidoElNinoAOtroEstado) { //en este if es por si he entrado en un estado nuevo no ejecuto la maquina hasta el siguiente Run
			switch (m_uEstado) {
				default:
					break;

				case TEstado.ST_JUGANDO_PARADO:
					Run_ST_JUGANDO_PARADO();
					break;

				case TEstado.ST_JUGANDO_CORRIENDO_ALEAT_CERCA_DE_PUNTO_DE_JUEGO:
					Run_ST_JUGANDO_CORRIENDO_ALEAT_CERCA_DE_PUNTO_DE_JUEGO();
					break;

				case TEstado.ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO:
					Run_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO();
					break;

				case TEstado.ST_CORRIENDO_HACIA_CERCA_DE_MISIONERO:
					Run_ST_CORRIENDO_HACIA_CERCA_DE_MISIONERO();
					break;

				case TEstado.ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA:
					Run_ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA();
					break;

				case TEstado.ST_HUYENDO_DE_ZONA_PELIGROSA:
					Run_ST_HUYENDO_DE_ZONA_PELIGROSA();
					break;

				case TEstado.ST_TIRANDOME_AL_SUELO:
					Run_ST_TIRANDOME_AL_SUELO();
					break;

				case TEstado.ST_ESPERANDO_TIRADO_AL_SUELO:
					Run_ST_ESPERANDO_TIRADO_AL_SUELO();
					break;

				case TEstado.ST_LEVANTANDOME_DEL_SUELO:
					Run_ST_LEVANTANDOME_DEL_SUELO();
					break;

				case TEstado.ST_YENDO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION:
					Run_ST_YENDO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION();
					break;

				case TEstado.ST_JUGANDO_JUNTO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION:
					Run_ST_JUGANDO_JUNTO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION();
					break;

				case TEstado.ST_CORRIENDO_DESPAVORIDO:
					Run_ST_CORRIENDO_DESPAVORIDO();
					break;

				case TEstado.ST_CORRIENDO_A_JAPONES_MAS_PROXIMO:
					Run_ST_CORRIENDO_A_JAPONES_MAS_PROXIMO();
					break;

				case TEstado.ST_DELATANDO_POSICION_DE_ALIADO:
					Run_ST_DELATANDO_POSICION_DE_ALIADO();
					break;

				case TEstado.ST_PARADO_ESPERANDO_A_QUE_ME_REGANEN:
					Run_ST_PARADO_ESPERANDO_A_QUE_ME_REGANEN();
					break;

				case TEstado.ST_SIENDO_REGANADO:
					Run_ST_SIENDO_REGANADO();
					break;

				case TEstado.ST_YENDO_A_PUNTO_DE_CONFINAMIENTO:
					Run_ST_YENDO_A_PUNTO_DE_CONFINAMIENTO();
					break;

				case TEstado.ST_PASANDO_POR_TRANSFER:
					Run_ST_PASANDO_POR_TRANSFER();
					break;
			}
		}
	}

	//MENSAJES
	public override void RecibeMensaje(int iMensaje, System.Object objParam) {
		// Messages from other creatures; most clear m_bMeHanDichoQueMeQuedeDondeEstoy and force a
		// state directly, bypassing the checks in Run.
		TMensaje msg = ((TMensaje)iMensaje);
		switch (msg) {
			case TMensaje.MSG_ESTATE_QUIETO: m_bMeHanDichoQueMeQuedeDondeEstoy = false; PonEnEstado(TEstado.ST_PARADO_ESPERANDO_A_QUE_ME_REGANEN); break;
			case TMensaje.MSG_TE_ESTOY_REGANANDO: m_bMeHanDichoQueMeQuedeDondeEstoy = false; PonEnEstado(TEstado.ST_SIENDO_REGANADO); break;
			// Confinement order: stops following, drops the zone restriction and sets flag bit
			// 512u before the move starts.
			case TMensaje.MSG_VE_A_PUNTO_DE_CONFINAMIENTO: {
				m_bEstoyEnZonaDeLaQueNoPuedoSalir = false;
				m_InfoNino.m_bEstoyConMisionero = false;
				m_pBicho.GetFlags().Set(512u);
				m_bMeHanDichoQueMeQuedeDondeEstoy = false;
				m_pBicho.SetApartable(true);
				PonEnEstado(TEstado.ST_YENDO_A_PUNTO_DE_CONFINAMIENTO);
			} break;
			case TMensaje.MSG_ME_HE_METIDO_POR_UN_TRANSFER: {
				// Transfers are tracked only while following. Outside ST_PASANDO_POR_TRANSFER the
				// queue is emptied first, so a stale entry is never taken; while already passing,
				// the new transfer waits in the queue until the current pass ends.
				if (m_InfoNino.m_bEstoyConMisionero) {
					CBicho pBichoTranfer = (CBicho)objParam;
					if (m_uEstado != TEstado.ST_PASANDO_POR_TRANSFER) {
						while (m_ListaTransfersPorLosQuePasoElMisionero.Cuenta() != 0) {
							CBicho pBichoTransfDummy = null;
							m_ListaTransfersPorLosQuePasoElMisionero.SacaPrimero(ref pBichoTransfDummy);
						}
					}
					m_ListaTransfersPorLosQuePasoElMisionero.Inserta(pBichoTranfer);
					if (m_uEstado != TEstado.ST_PASANDO_POR_TRANSFER) {
						PonEnEstado(TEstado.ST_PASANDO_POR_TRANSFER);
					}
				}
			} break;
			case TMensaje.MSG_SIGUEME: {
				// Ignored while inside the flee zone; otherwise the child starts following and
				// runs towards the followed creature.
				if (!m_bEstoyEnZonaDeHuida) {
					m_bEstoyEnZonaDeLaQueNoPuedoSalir = false;
					m_bMeHanDichoQueMeQuedeDondeEstoy = false;
					m_InfoNino.m_bEstoyConMisionero = true;
					m_pBicho.SetApartable(true);
					PonEnEstado(TEstado.ST_CORRIENDO_HACIA_CERCA_DE_MISIONERO);
				}
			} break;
			case TMensaje.MSG_VETE: {
				m_InfoNino.m_bEstoyConMisionero = false;
				m_bMeHanDichoQueMeQuedeDondeEstoy = false;
				m_pBicho.SetApartable(true);
				m_bEstoyEnZonaDeLaQueNoPuedoSalir = Globals.g_pMundo.GetIntendencia().GetZonas().EstaBichoEnZona(m_pBicho, (uint)m_iZonaDeLaQueNoPuedoSalir);
				// Passing true turns a draw of 0 into circling, so unless the child is in the flee
				// zone, being sent away never starts with standing still.
				PonEnEstado_JugandoAJuegoAleatorio(true);
			} break;
			case TMensaje.MSG_QUEDATE_DONDE_ESTAS: {
				m_bMeHanDichoQueMeQuedeDondeEstoy = true;
				// Recomputes the zone restriction from the current position, then stands; with the
				// stay flag set, later random play keeps choosing standing.
				m_bEstoyEnZonaDeLaQueNoPuedoSalir = Globals.g_pMundo.GetIntendencia().GetZonas().EstaBichoEnZona(m_pBicho, (uint)m_iZonaDeLaQueNoPuedoSalir);
				PonEnEstado(TEstado.ST_JUGANDO_PARADO);
			} break;
			// These messages are accepted and ignored.
			case TMensaje.MSG_ESTATE_QUIETO_Y_MIRAME: break;
			case TMensaje.MSG_TE_ESTOY_DICIENDO_LA_POSICION_DE_UN_ALIADO: break;
			case TMensaje.MSG_TE_ESTOY_DICIENDO_QUIEN_PUEDE_AYUDARTE: break;
		}
	}

	//Enganches

	public override int Attach(CBicho pBicho) {
		int nError = Base.RET_OK;

		nError = base.Attach(pBicho);

		// The type registration runs whatever base.Attach returned.
		m_pBicho.SetTipoBicho(TipoBicho.TPB_NINO, m_InfoNino);

		if (nError == Base.RET_OK) {
			// The random generator is seeded from the creature's token.
			nError = m_Random.Init(m_pBicho.GetToken());
		}

		if (nError == Base.RET_OK) {
			// Needs the watcher and mover created by Init. LigaGestorMovimiento links the mover to
			// the watcher; MiSav repeats this link after loading because the link is not in the
			// stream.
			nError = m_pVigilador.Attach(m_pBicho);
			m_pVigilador.LigaGestorMovimiento(m_pGMov);
			m_pVigilador.SetCabezaLibre();
			CBitArray FlagsAQuienVeo = m_pVigilador.GetFlagsAQuienVeo();
			FlagsAQuienVeo.Set(21);
			FlagsAQuienVeo.Set(20);
			FlagsAQuienVeo.Set(1);
		}

		m_pGMov.Attach(m_pBicho);

		m_pBicho.GetFlagsVisibilidad().Set(15);

		// Registers the child in the world's no-bomb-nearby list and switches off dying on its own
		// initiative.
		Globals.g_pMundo.MeteEnListaNoPermiteBombaCerca(m_pBicho);

		m_pBicho.GetMotor().MuerePorIniciativaPropia(false);

		m_pBicho.GetFlags().Set(256u);

		// Bit 512u starts out mirroring m_InfoNino.m_bEstoyConMisionero, the same rule
		// AlSalirDelEstado reapplies on every transition.
		if (m_InfoNino.m_bEstoyConMisionero) {
			m_pBicho.GetFlags().Set(512u);
		}
		else {
			m_pBicho.GetFlags().Clear(512u);
		}

		return nError;
	}

	public override void Detach() {
		// Unbinds the watcher and its mover link, then drops the creature reference.
		m_pVigilador.Detach();
		m_pVigilador.DesligaGestorMovimiento();
		m_pBicho = null;
	}

	/// <summary>
	/// Resets all state to defaults; called by Init and by Serialise before reading. Clearing
	/// m_pBichoMisionero makes the next Run redo the first-run lookups, and -1 marks both zone
	/// indices as unset.
	/// </summary>
	public void BorraVars() {
		m_szTokenMisionero = "";
		m_szTokenCompaneroDeJuego = "";

		m_pVigilador = null;
		m_pGMov = null;

		m_v3PosicionCentroDeJuego.x = m_v3PosicionCentroDeJuego.y = m_v3PosicionCentroDeJuego.z = 0;

		m_angAnguloJugandoVueltas.SetZero();
		m_angIncAnguloJugandoVueltas.SetZero();

		m_uEstado = TEstado.ST_JUGANDO_PARADO;
		m_nTipoPuntoDeCentroDeJuego = TTipoCentroJuego.CENTRO_JUEGO_NINO;
		m_pBichoMisionero = null;
		m_pBichoJaponesAlQueVoyAChivarme = null;
		m_pBichoMuertoQueHeVisto = null;
		m_pBichoCompaneroDeJuego = null;
		m_DescPos_PuntoDeConfinamiento.pSector = null;
		m_iZonaHuida = -1;
		m_DescPos_PuntoDondeViAlAliado.pSector = null;
		m_DescPos_UltimaZonaPeligrosa.pSector = null;
		m_DescPos_Destino.pSector = null;
		m_fVelAndar = 0;
		m_fVelCorrer = 0;
		m_fRadioJugandoVueltas = 0;
		m_InfoNino.m_bEstoyConMisionero = false;
		m_bMeHanDichoQueMeQuedeDondeEstoy = false;
		m_bEstoyEnZonaDeHuida = false;
		m_bEstoyEnZonaDeLaQueNoPuedoSalir = false;
		m_iZonaDeLaQueNoPuedoSalir = -1;
		m_bVeoMuerto = false;
		m_bVeoAliado = false;
		m_bCorre = false;
		m_bJugarVueltasSentidoHorario = false;
		m_nTiempo_ST_JUGANDO_PARADO = 0;
		m_nTiempo_ST_JUGANDO_CORRIENDO_ALEAT_CERCA_DE_PUNTO_DE_JUEGO = 0;
		m_nTiempo_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO = 0;
		m_nTiempo_ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA = 0;
		m_nTiempo_ST_ESPERANDO_TIRADO_AL_SUELO = 0;
		m_nTiempo_ST_JUGANDO_JUNTO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION = 0;
		m_nTiempo_ST_CORRIENDO_DESPAVORIDO = 0;
		m_nTiempo_ST_DELATANDO_POSICION_DE_ALIADO = 0;
		m_nHazCadaNFrames_Si_EstoyLejosDelMisionero_SalgoASuEncuentro = 0;
		m_nHazCadaNFrames_ActualizaVeoAliadoOMuerto = 0;
		m_nHazCadaNFrames_HazSonidoDelatando = 0;
		m_nHazCadaNFrames_CompruebaSi_ZonaBombas = 0;
		m_bVeoMuerto = false;
		m_bVeoAliado = false;
	}

	public void LiberaVars() {
		// Drops the watcher and mover references; End calls this before base.End.
		m_pVigilador = null;
		m_pGMov = null;
	}

	//persistencia

	public int MiSav(ISavRW _pRW) {
		// Second pass for the two owned helper objects. After reading, the watcher-to-mover link
		// and the creature type registration are rebuilt, since neither is part of the stream.
		_pRW.savSerialiseInstance(ref m_pVigilador);
		_pRW.savSerialiseInstance(ref m_pGMov);
		if (_pRW.IsReading()) {
			m_pVigilador.LigaGestorMovimiento(m_pGMov);
			m_pBicho.SetTipoBicho(TipoBicho.TPB_NINO, m_InfoNino);
		}
		return Base.RET_OK;
	}

	public override int Serialise(ISavRW _pRW) {
		if (_pRW.IsReading()) {
			// When loading, defaults are set first so fields not in the stream keep known values.
			BorraVars();
		}

		base.Serialise(_pRW);

		if (IsOk()) {
			// The same calls write when saving and read when loading, so the sequence of fields
			// below defines the save format and must stay identical in both directions.
			m_Random.Serialise(_pRW);

			m_v3PosicionCentroDeJuego = _pRW.savType(m_v3PosicionCentroDeJuego);
			m_angAnguloJugandoVueltas = _pRW.savType(m_angAnguloJugandoVueltas);
			m_angIncAnguloJugandoVueltas = _pRW.savType(m_angIncAnguloJugandoVueltas);
			m_MsgDelata.Serialise(_pRW);
			m_DescPos_PuntoDeConfinamiento.Serialise(_pRW);
			m_DescPos_PuntoDondeViAlAliado.Serialise(_pRW);
			m_DescPos_UltimaZonaPeligrosa.Serialise(_pRW);
			m_DescPos_Destino.Serialise(_pRW);
			m_pBichoMisionero = _pRW.savPtr(m_pBichoMisionero);
			m_pBichoJaponesAlQueVoyAChivarme = _pRW.savPtr(m_pBichoJaponesAlQueVoyAChivarme);
			m_pBichoMuertoQueHeVisto = _pRW.savPtr(m_pBichoMuertoQueHeVisto);
			m_pBichoCompaneroDeJuego = _pRW.savPtr(m_pBichoCompaneroDeJuego);
			_pRW.SavSerialisePtrList(m_ListaTransfersPorLosQuePasoElMisionero);
			m_InfoNino.Serialise(_pRW);
			m_szTokenMisionero = _pRW.savStandardSerialise(m_szTokenMisionero);
			m_szTokenCompaneroDeJuego = _pRW.savStandardSerialise(m_szTokenCompaneroDeJuego);
			m_szZonaHuida = _pRW.savStandardSerialise(m_szZonaHuida);
			m_szZonaDeLaQueNoPuedoSalir = _pRW.savStandardSerialise(m_szZonaDeLaQueNoPuedoSalir);
			// Enums pass through a byte in the stream.
			m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
			m_nTipoPuntoDeCentroDeJuego = (TTipoCentroJuego)_pRW.savType((byte)m_nTipoPuntoDeCentroDeJuego);
			m_bMeHanDichoQueMeQuedeDondeEstoy = _pRW.savType(m_bMeHanDichoQueMeQuedeDondeEstoy);
			m_iZonaHuida = _pRW.savType(m_iZonaHuida);
			m_bEstoyEnZonaDeHuida = _pRW.savType(m_bEstoyEnZonaDeHuida);
			m_iZonaDeLaQueNoPuedoSalir = _pRW.savType(m_iZonaDeLaQueNoPuedoSalir);
			m_bEstoyEnZonaDeLaQueNoPuedoSalir = _pRW.savType(m_bEstoyEnZonaDeLaQueNoPuedoSalir);
			m_bVeoMuerto = _pRW.savType(m_bVeoMuerto);
			m_bVeoAliado = _pRW.savType(m_bVeoAliado);
			m_bCorre = _pRW.savType(m_bCorre);
			m_bJugarVueltasSentidoHorario = _pRW.savType(m_bJugarVueltasSentidoHorario);
			m_bRecienEntradoEn_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO = _pRW.savType(m_bRecienEntradoEn_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO);
			m_iEscenarioHuida = _pRW.savType(m_iEscenarioHuida);
			m_iEscenarioConfinamiento = _pRW.savType(m_iEscenarioConfinamiento);
			m_nTiempo_ST_JUGANDO_PARADO = _pRW.savType(m_nTiempo_ST_JUGANDO_PARADO);
			m_nTiempo_ST_JUGANDO_CORRIENDO_ALEAT_CERCA_DE_PUNTO_DE_JUEGO = _pRW.savType(m_nTiempo_ST_JUGANDO_CORRIENDO_ALEAT_CERCA_DE_PUNTO_DE_JUEGO);
			m_nTiempo_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO = _pRW.savType(m_nTiempo_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO);
			m_nTiempo_ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA = _pRW.savType(m_nTiempo_ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA);
			m_nTiempo_ST_ESPERANDO_TIRADO_AL_SUELO = _pRW.savType(m_nTiempo_ST_ESPERANDO_TIRADO_AL_SUELO);
			m_nTiempo_ST_JUGANDO_JUNTO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION = _pRW.savType(m_nTiempo_ST_JUGANDO_JUNTO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION);
			m_nTiempo_ST_CORRIENDO_DESPAVORIDO = _pRW.savType(m_nTiempo_ST_CORRIENDO_DESPAVORIDO);
			m_nTiempo_ST_DELATANDO_POSICION_DE_ALIADO = _pRW.savType(m_nTiempo_ST_DELATANDO_POSICION_DE_ALIADO);
			m_nHazCadaNFrames_Si_EstoyLejosDelMisionero_SalgoASuEncuentro = _pRW.savType(m_nHazCadaNFrames_Si_EstoyLejosDelMisionero_SalgoASuEncuentro);
			m_nHazCadaNFrames_ActualizaVeoAliadoOMuerto = _pRW.savType(m_nHazCadaNFrames_ActualizaVeoAliadoOMuerto);
			m_nHazCadaNFrames_HazSonidoDelatando = _pRW.savType(m_nHazCadaNFrames_HazSonidoDelatando);
			m_nHazCadaNFrames_CompruebaSi_ZonaBombas = _pRW.savType(m_nHazCadaNFrames_CompruebaSi_ZonaBombas);
			m_fRadioJugandoVueltas = _pRW.savType(m_fRadioJugandoVueltas);
			m_fVelAndar = _pRW.savType(m_fVelAndar);
			m_fVelCorrer = _pRW.savType(m_fVelCorrer);

			// The helper objects are handled last, after every plain field.
			MiSav(_pRW);
		}

		return Base.RET_OK;
	}

	//Privados

	//comportamiento Run para los distintos estados

	private void Run_ST_JUGANDO_PARADO() {
		// Counts down the 75 frames loaded on entry, then lets PonEnEstado_JugandoAJuegoAleatorio
		// choose the next game.
		if (m_nTiempo_ST_JUGANDO_PARADO <= 0) {
			PonEnEstado_JugandoAJuegoAleatorio();
		}
		else {
			m_nTiempo_ST_JUGANDO_PARADO--;
		}

		CompruebaSi_HacerSonidoJugando();
	}

	/// <summary>
	/// This state issues no move of its own: every Run refreshes the centre and draws the next game
	/// straight away, re-entering this state when the draw picks it again.
	/// </summary>
	private void Run_ST_JUGANDO_CORRIENDO_ALEAT_CERCA_DE_PUNTO_DE_JUEGO() {
		ActualizaPosicionCentroDeJuego();
		PonEnEstado_JugandoAJuegoAleatorio();
	}

	private void Run_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO() {
		// A new circle point is issued only on the first Run after entry or once the mover has
		// stopped; the state's countdown below runs every frame regardless.
		if (m_bRecienEntradoEn_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO || m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO) {
			ActualizaPosicionCentroDeJuego();

			TDescriptorPosicion DescPosVueltas = new TDescriptorPosicion();
			TVector3 OffsetDesdeCentroVueltas = new TVector3();
			// Point on the circle at the current angle, e.g. radius 50 at angle 0 gives offset
			// (50, 0); the angle then advances by the 10–20 degree step so the next point lies
			// further round.
			OffsetDesdeCentroVueltas.x = m_fRadioJugandoVueltas * m_angAnguloJugandoVueltas.Cos();
			OffsetDesdeCentroVueltas.y = m_fRadioJugandoVueltas * m_angAnguloJugandoVueltas.Sin();
			OffsetDesdeCentroVueltas.z = 0;
			m_angAnguloJugandoVueltas.SetSuma(m_angAnguloJugandoVueltas, m_angIncAnguloJugandoVueltas);

			// With the clockwise flag the offset is subtracted from the centre instead of added.
			if (m_bJugarVueltasSentidoHorario) {
				GlobalMembers.SubVector(ref DescPosVueltas.Posicion, m_v3PosicionCentroDeJuego, OffsetDesdeCentroVueltas);
			}
			else {
				GlobalMembers.AddVector(ref DescPosVueltas.Posicion, m_v3PosicionCentroDeJuego, OffsetDesdeCentroVueltas);
			}

			bool bCorreccionOK = false;

			DescPosVueltas.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)m_pBicho.m_nEscenario).FindSector(DescPosVueltas.Posicion);
			if (DescPosVueltas.pSector != null) {

				TSector pSectorUltimoRecalculado = null;
				TVector3 v3UltimoPuntoVisto = new TVector3();

				// The straight-line reachability test is limited to the restricted zone while the
				// child must stay in it.
				if (m_bEstoyEnZonaDeLaQueNoPuedoSalir == false) {
					bCorreccionOK = DescPosVueltas.pSector.GetMapa().TraceLineMoveConMovilidadYEsquivables(m_pBicho.GetPos(), DescPosVueltas.Posicion, m_pBicho.GetSector(), TTipoMovilidad.TMOV_ALIADO, ref pSectorUltimoRecalculado, ref v3UltimoPuntoVisto, null, null);
				}
				else {
					bCorreccionOK = DescPosVueltas.pSector.GetMapa().TraceLineMoveConMovilidadYEsquivablesEnZonaInt(m_pBicho.GetPos(), DescPosVueltas.Posicion, m_pBicho.GetSector(), (uint)m_iZonaDeLaQueNoPuedoSalir, TTipoMovilidad.TMOV_ALIADO, ref pSectorUltimoRecalculado, ref v3UltimoPuntoVisto, null, null);
				}

				// With a clear line the child goes to the circle point; otherwise it goes to the
				// last reachable point the trace returned, and the angle is redrawn anywhere in
				// 0–360 degrees so the next point is tried elsewhere on the circle.
				if (bCorreccionOK) {
					m_pGMov.VeAPunto(DescPosVueltas, (m_bCorre) ? m_fVelCorrer : m_fVelAndar, m_bCorre, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TipoMovilidad: TTipoMovilidad.TMOV_ALEMAN);
					m_bRecienEntradoEn_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO = false;
				}
				else {
					TDescriptorPosicion DescPosCorreccion = new TDescriptorPosicion();
					DescPosCorreccion.Posicion = v3UltimoPuntoVisto;
					DescPosCorreccion.pSector = pSectorUltimoRecalculado;
					m_pGMov.VeAPunto(DescPosCorreccion, (m_bCorre) ? m_fVelCorrer : m_fVelAndar, m_bCorre, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TipoMovilidad: TTipoMovilidad.TMOV_ALEMAN);
					m_bRecienEntradoEn_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO = false;
					m_angAnguloJugandoVueltas.SetGrados(m_Random.GetRandFloat(360, 0));
				}
			}
		}

		// Counter loaded on entry with GetRandUnsigned(8, 6) × 25 frames, e.g. a draw of 7 gives
		// 175.
		if (m_nTiempo_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO <= 0) {
			PonEnEstado_JugandoAJuegoAleatorio();
		}
		else {
			m_nTiempo_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO--;
		}
	}

	private void Run_ST_CORRIENDO_HACIA_CERCA_DE_MISIONERO() {
		// Waits until the mover is no longer executing, whether it arrived or failed, then picks a
		// game.
		if (m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO) PonEnEstado_JugandoAJuegoAleatorio();
	}

	private void Run_ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA() {
		// Stays frozen for the 50 frames loaded on entry, then stands.
		if (m_nTiempo_ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA <= 0) {
			PonEnEstado(TEstado.ST_JUGANDO_PARADO);
		}
		else {
			m_nTiempo_ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA--;
		}
	}

	private void Run_ST_HUYENDO_DE_ZONA_PELIGROSA() {
		// Any end of movement, arrival or failure, leads to random play.
		if (m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO) PonEnEstado_JugandoAJuegoAleatorio();

	}

	private void Run_ST_TIRANDOME_AL_SUELO() {
		// Waits for the crouch requested on entry to finish.
		if (!m_pGMov.TestEstaCambiandoDePostura()) {
			PonEnEstado(TEstado.ST_ESPERANDO_TIRADO_AL_SUELO);
		}
	}

	private void Run_ST_ESPERANDO_TIRADO_AL_SUELO() {
		// Counter of about 125 frames, reloaded whenever the sound is heard again, so repeated
		// sounds keep the child down longer.
		if (m_nTiempo_ST_ESPERANDO_TIRADO_AL_SUELO <= 0) {
			PonEnEstado(TEstado.ST_LEVANTANDOME_DEL_SUELO);
		}
		else {
			m_nTiempo_ST_ESPERANDO_TIRADO_AL_SUELO--;
		}
	}

	private void Run_ST_LEVANTANDOME_DEL_SUELO() {
		// Once upright, a following child free to move runs back to the followed creature;
		// otherwise vision, switched off when dropping, is reactivated and the child stands.
		if (!m_pGMov.TestEstaCambiandoDePostura()) {
			if (m_InfoNino.m_bEstoyConMisionero && !m_bEstoyEnZonaDeHuida && !m_bMeHanDichoQueMeQuedeDondeEstoy) {
				PonEnEstado(TEstado.ST_YENDO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION);
			}
			else {
				m_pBicho.GetVista().ActivaVista();
				PonEnEstado(TEstado.ST_JUGANDO_PARADO);
			}
		}
	}

	private void Run_ST_YENDO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION() {
		// When the run ends, a stay order received meanwhile wins over playing beside the followed
		// creature.
		if (m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO) {
			if (m_bMeHanDichoQueMeQuedeDondeEstoy) {
				PonEnEstado(TEstado.ST_JUGANDO_PARADO);
			}
			else {
				PonEnEstado(TEstado.ST_JUGANDO_JUNTO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION);
			}
		}
	}

	private void Run_ST_JUGANDO_JUNTO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION() {
		// Counts its frame counter down, then stands.
		if (m_nTiempo_ST_JUGANDO_JUNTO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION <= 0) {
			PonEnEstado(TEstado.ST_JUGANDO_PARADO);
		}
		else {
			m_nTiempo_ST_JUGANDO_JUNTO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION--;
		}

		CompruebaSi_HacerSonidoJugando();
	}

	private void Run_ST_CORRIENDO_DESPAVORIDO() {
		// Leaves after at most 150 frames or as soon as the mover stops; the counter decreases
		// every Run, including the one that leaves.
		if (m_nTiempo_ST_CORRIENDO_DESPAVORIDO <= 0 || m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO) {
			PonEnEstado(TEstado.ST_JUGANDO_PARADO);
		}

		m_nTiempo_ST_CORRIENDO_DESPAVORIDO--;
	}

	private void Run_ST_CORRIENDO_A_JAPONES_MAS_PROXIMO() {
		// On arrival the report is delivered only if the target is still alive; a dead target or a
		// failed move clears the target and the report, restores vision and stands.
		switch (m_pGMov.GetEstado()) {
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				if (!m_pBichoJaponesAlQueVoyAChivarme.EstaMuertoOMuriendo()) {
					PonEnEstado(TEstado.ST_DELATANDO_POSICION_DE_ALIADO);
				}
				else {
					m_pBichoJaponesAlQueVoyAChivarme = null;
					m_MsgDelata.pBichoDelator = null;
					m_MsgDelata.BichoVistoADelatar.pBicho = null;
					m_pBicho.GetVista().ActivaVista();
					PonEnEstado(TEstado.ST_JUGANDO_PARADO);
				}
				break;

			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				m_pBichoJaponesAlQueVoyAChivarme = null;
				m_MsgDelata.pBichoDelator = null;
				m_MsgDelata.BichoVistoADelatar.pBicho = null;
				m_pBicho.GetVista().ActivaVista();
				PonEnEstado(TEstado.ST_JUGANDO_PARADO);
				break;

			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
				break;
		}

		// Sound period of 15 plus GetRandSigned(10, 0) frames, counted while running to the
		// target.
		m_nHazCadaNFrames_HazSonidoDelatando--;
		if (m_nHazCadaNFrames_HazSonidoDelatando <= 0) {
			m_nHazCadaNFrames_HazSonidoDelatando = 15 + m_Random.GetRandSigned(10, 0);
			HazSonidoDelatando();
		}
	}

	private void Run_ST_DELATANDO_POSICION_DE_ALIADO() {
		// Delivers the stored report to the target in a single Run, then clears the target and
		// report, restores vision and stands.
		m_pBichoJaponesAlQueVoyAChivarme.RecibeMensaje((int)TMensaje.MSG_TE_ESTOY_DICIENDO_LA_POSICION_DE_UN_ALIADO, m_MsgDelata);
		m_nTiempo_ST_DELATANDO_POSICION_DE_ALIADO--;
		m_pBichoJaponesAlQueVoyAChivarme = null;
		m_MsgDelata.pBichoDelator = null;
		m_MsgDelata.BichoVistoADelatar.pBicho = null;
		m_pBicho.GetVista().ActivaVista();
		PonEnEstado(TEstado.ST_JUGANDO_PARADO);
	}

	/// <summary>
	/// Does nothing each frame; the state ends only through a message or a check in Run that does
	/// not exclude it, such as the bomb and sound checks.
	/// </summary>
	private void Run_ST_PARADO_ESPERANDO_A_QUE_ME_REGANEN() { }

	/// <summary>
	/// Likewise idle; leaving it makes the child pushable aside again through AlSalirDelEstado.
	/// </summary>
	private void Run_ST_SIENDO_REGANADO() { }

	private void Run_ST_YENDO_A_PUNTO_DE_CONFINAMIENTO() {
		// Any end of movement, success or failure, leads to standing wherever the child stopped.
		if (m_pGMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO) {
			PonEnEstado(TEstado.ST_JUGANDO_PARADO);
		}
	}

	private void Run_ST_PASANDO_POR_TRANSFER() {
		// Each completed or failed pass takes the next queued transfer by re-entering this state;
		// with the queue empty, success leads to random play and failure to standing. A paused
		// mover is waited out.
		switch (m_pGMov.GetEstado()) {
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				if (m_ListaTransfersPorLosQuePasoElMisionero.Cuenta() != 0) {
					PonEnEstado(TEstado.ST_PASANDO_POR_TRANSFER);
				}
				else {
					PonEnEstado_JugandoAJuegoAleatorio();
				}
				break;

			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				if (m_ListaTransfersPorLosQuePasoElMisionero.Cuenta() != 0) {
					PonEnEstado(TEstado.ST_PASANDO_POR_TRANSFER);
				}
				else {
					PonEnEstado(TEstado.ST_JUGANDO_PARADO);
				}
				break;

			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO: break;
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO: break;
		}
	}

	//Comprobaciones

	private bool CompruebaSi_OigoExplosion() { //puede entrar en el estado ST_TIRANDOME_AL_SUELO
		// Every time the sound is heard the lying time is reset to 125 plus GetRandSigned(5, -5)
		// frames; the drop itself starts only when not already dropping or lying. Returns true
		// only when the drop started.
		bool bOK = false;
		if (OigoExplosion()) {
			m_nTiempo_ST_ESPERANDO_TIRADO_AL_SUELO = 125 + m_Random.GetRandSigned(5, -5);
			if (m_uEstado != TEstado.ST_TIRANDOME_AL_SUELO && m_uEstado != TEstado.ST_ESPERANDO_TIRADO_AL_SUELO) {
				bOK = PonEnEstado(TEstado.ST_TIRANDOME_AL_SUELO);
			}
		}
		return bOK;
	}

	private bool CompruebaSi_ZonaBombas() { //puede entrar en el estado ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA y en el estado ST_HUYENDO_DE_ZONA_PELIGROSA
		// Runs every 5 frames. Each bomb has an inner radius, compared through GetRadio2, and an
		// outer ring of its radius plus the run distance per check period plus
		// MARGEN_DE_SEGURIDAD; inside the inner radius the child flees, inside the ring it may
		// freeze.
		bool bOK = false;

		m_nHazCadaNFrames_CompruebaSi_ZonaBombas--;

		if (m_nHazCadaNFrames_CompruebaSi_ZonaBombas <= 0) {
			m_nHazCadaNFrames_CompruebaSi_ZonaBombas = PERIODO_COMPROBACION_ZONA_BOMBAS;

			//no me vuelvo locos recalculando el punto de huida el estado ST_HUYENDO_DE_ZONA_PELIGROSA

			if (m_uEstado != TEstado.ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA && m_uEstado != TEstado.ST_HUYENDO_DE_ZONA_PELIGROSA) {
				CLinkedListPtr<CBicho> ListaBombas = Globals.g_pMundo.GetListaBombas();

				m_CBicho_Iter.Set(ListaBombas, true);
				CBicho pBicho;
				TBombaInfo BombaInfo;
				TVector3 v3VectorDist = new TVector3();
				TVector3 v3PosRef;
				v3PosRef = m_pBicho.GetPos();
				// The scan stops at the first bomb that changes state.
				while (!m_CBicho_Iter.IsAtEnd && !bOK) {
					pBicho = ((CBicho)m_CBicho_Iter);
					// Bombs held inside another creature are skipped.
					if (pBicho.GetBichoContenedorEnElQueEsta() == null) {
						BombaInfo = (TBombaInfo)pBicho.GetInfoEspecial();

						TVector3 v3PosR = pBicho.GetPos();
						GlobalMembers.SubVector(ref v3VectorDist, v3PosR, v3PosRef);

						// Outer ring, squared to match Mod2Vector: a radius of 50 at the default
						// run speed gives 50 + 27.5 + 100 = 177.5, i.e. 31506.25.
						float fRadioAIntentarMasCerca = (BombaInfo.GetRadio() + (m_fVelCorrer * PERIODO_COMPROBACION_ZONA_BOMBAS)) + MARGEN_DE_SEGURIDAD;
						fRadioAIntentarMasCerca *= fRadioAIntentarMasCerca;

						float fMod2 = GlobalMembers.Mod2Vector(v3VectorDist);

						if (fMod2 <= BombaInfo.GetRadio2()) { //bomba en radio de huida sin tener opcion de intentar acercarme a ella
							PonEnEstado(TEstado.ST_HUYENDO_DE_ZONA_PELIGROSA);
							bOK = true;
						}
						else if (fMod2 < fRadioAIntentarMasCerca) { //estoy en zona de la bomba pero no suficientemente cerca

							// While heading somewhere, the stored destination is re-requested and
							// the child freezes only if the mover rejects it; in any other state
							// it freezes at once. The bomb's position is kept for a later flight.
							if (m_uEstado == TEstado.ST_CORRIENDO_HACIA_CERCA_DE_MISIONERO || m_uEstado == TEstado.ST_YENDO_A_PUNTO_DE_CONFINAMIENTO || m_uEstado == TEstado.ST_HUYENDO_DE_ZONA_PELIGROSA || m_uEstado == TEstado.ST_YENDO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION) {
								if (m_pGMov.VeAPunto(m_DescPos_Destino, (m_bCorre) ? m_fVelCorrer : m_fVelAndar, m_bCorre, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TipoMovilidad: TTipoMovilidad.TMOV_ALEMAN) != Base.RET_OK) {
									m_DescPos_UltimaZonaPeligrosa.CopyFrom(pBicho.GetpDescPos());
									PonEnEstado(TEstado.ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA);
									bOK = true;
								}
							}
							else {
								m_DescPos_UltimaZonaPeligrosa.CopyFrom(pBicho.GetpDescPos());
								PonEnEstado(TEstado.ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA);
								bOK = true;
							}
						}
					}
					m_CBicho_Iter++;
				}
				m_CBicho_Iter.End();
			}
		}
		return bOK;
	}

	private bool CompruebaSi_LejosDeMisionero() {
		bool bEstadoCambiadoPorSeguimientoAMisionero = false;

		// Only while following, outside the flee zone, not told to stay and not passing a
		// transfer. The check repeats every 20 plus GetRandSigned(2, -2) frames.
		if (m_InfoNino.m_bEstoyConMisionero && !m_bEstoyEnZonaDeHuida && !m_bMeHanDichoQueMeQuedeDondeEstoy && m_uEstado != TEstado.ST_PASANDO_POR_TRANSFER) {

			m_nHazCadaNFrames_Si_EstoyLejosDelMisionero_SalgoASuEncuentro--;

			if (m_nHazCadaNFrames_Si_EstoyLejosDelMisionero_SalgoASuEncuentro <= 0) {
				m_nHazCadaNFrames_Si_EstoyLejosDelMisionero_SalgoASuEncuentro = ((MIN_DISTANCIA_CERCA_DE_MISIONERO_DESPUES_DE_EXPLOSION + m_Random.GetRandSigned(2, -2)));
				if (DistanciaAlMisionero_2() > (400 * 400)) { //400^2 me he alejado mucho y busco corriendo al misionero!
					PonEnEstado(TEstado.ST_CORRIENDO_HACIA_CERCA_DE_MISIONERO);
					bEstadoCambiadoPorSeguimientoAMisionero = true;
				}
			}
		}
		return bEstadoCambiadoPorSeguimientoAMisionero;
	}

	private bool CompruebaSi_VeoAliadoOMuerto() {
		bool bCambioDeEstado = false;

		// Applies only to a child that is not following, not in the flee zone and not in one of
		// the listed busy states. Every 5 frames it refreshes the sightings; a dead body takes
		// precedence over a bando-0 creature.
		if (m_uEstado != TEstado.ST_CORRIENDO_A_JAPONES_MAS_PROXIMO && m_uEstado != TEstado.ST_CORRIENDO_HACIA_CERCA_DE_MISIONERO && m_uEstado != TEstado.ST_TIRANDOME_AL_SUELO && m_uEstado != TEstado.ST_ESPERANDO_TIRADO_AL_SUELO && m_uEstado != TEstado.ST_LEVANTANDOME_DEL_SUELO && m_uEstado != TEstado.ST_CORRIENDO_DESPAVORIDO && m_uEstado != TEstado.ST_CORRIENDO_A_JAPONES_MAS_PROXIMO && m_uEstado != TEstado.ST_PARADO_ESPERANDO_A_QUE_ME_REGANEN && m_uEstado != TEstado.ST_SIENDO_REGANADO && m_uEstado != TEstado.ST_PASANDO_POR_TRANSFER && !m_bEstoyEnZonaDeHuida && !m_InfoNino.m_bEstoyConMisionero) {

			m_nHazCadaNFrames_ActualizaVeoAliadoOMuerto--;
			if (m_nHazCadaNFrames_ActualizaVeoAliadoOMuerto <= 0) {
				m_nHazCadaNFrames_ActualizaVeoAliadoOMuerto = PERIODO_COMPRUEBA_SI_VEO_ALIADO_O_MUERTO;
				ActualizaVeoAliadoOMuerto();

				if (m_bVeoMuerto) {
					PonEnEstado(TEstado.ST_CORRIENDO_DESPAVORIDO);
					bCambioDeEstado = true;
				}
				else if (m_bVeoAliado) {
					// If no target is reachable, PonEnEstado has already sent the child to the
					// confinement point; this call issues that order again.
					if (!PonEnEstado(TEstado.ST_CORRIENDO_A_JAPONES_MAS_PROXIMO)) {
						PonEnEstado(TEstado.ST_YENDO_A_PUNTO_DE_CONFINAMIENTO);
					}
					bCambioDeEstado = true;
				}
			}
		}
		return bCambioDeEstado;
	}

	//metodos privados de acciones

	private void AlSalirDelEstado(TEstado EstadoProximo) {
		// Runs before the new state is applied, so m_uEstado is still the outgoing state. Bit 512u
		// is re-synced with m_InfoNino.m_bEstoyConMisionero on every transition, so states that
		// set it on entry keep it only until the next change.
		if (m_InfoNino.m_bEstoyConMisionero)
		{
			m_pBicho.GetFlags().Set(512u);
		}
		else {
			m_pBicho.GetFlags().Clear(512u);
		}

		switch (m_uEstado) {
			// Leaving the scolding state makes the child pushable aside again.
			case TEstado.ST_SIENDO_REGANADO:
				m_pBicho.SetApartable(true);
				break;
		}
	}

	/// <summary>
	/// Single entry point for transitions: each case issues its orders, then records the state.
	/// Returns false only for ST_CORRIENDO_A_JAPONES_MAS_PROXIMO when no target is found, in which
	/// case the state becomes ST_YENDO_A_PUNTO_DE_CONFINAMIENTO instead.
	/// </summary>
	private bool PonEnEstado(TEstado EstadoNuevo) {
		bool bCambioOK = true;

		AlSalirDelEstado(EstadoNuevo);

		switch (EstadoNuevo) {
			case TEstado.ST_JUGANDO_PARADO:
				m_bCorre = false;
				m_nTiempo_ST_JUGANDO_PARADO = TIEMPO_ST_JUGANDO_PARADO;
				Para();
				m_bRecienEntradoEn_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO = true;
				m_uEstado = TEstado.ST_JUGANDO_PARADO;
				break;

			case TEstado.ST_JUGANDO_CORRIENDO_ALEAT_CERCA_DE_PUNTO_DE_JUEGO:
				m_bCorre = true;
				SeleccionaPosicionCentroDeJuego();
				m_nTiempo_ST_JUGANDO_CORRIENDO_ALEAT_CERCA_DE_PUNTO_DE_JUEGO = (int)((m_Random.GetRandUnsigned(8, 6)) * 25);
				m_uEstado = TEstado.ST_JUGANDO_CORRIENDO_ALEAT_CERCA_DE_PUNTO_DE_JUEGO;
				break;

			case TEstado.ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO:
				m_bCorre = true;
				SeleccionaPosicionCentroDeJuego();
				m_bRecienEntradoEn_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO = true;
				m_nTiempo_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO = (int)((m_Random.GetRandUnsigned(8, 6)) * 25);
				m_uEstado = TEstado.ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO;
				break;

			case TEstado.ST_CORRIENDO_HACIA_CERCA_DE_MISIONERO:
				m_bCorre = true;
				// Up to 5 random points 10–100 units from the followed creature, first with one
				// mobility type and then the other.
				VeABicho_OffsetAleatorioEnLineaRecta(m_pBichoMisionero, MIN_DISTANCIA_CERCA_DE_MISIONERO, MAX_DISTANCIA_CERCA_DE_MISIONERO, PERIODO_COMPRUEBA_SI_VEO_ALIADO_O_MUERTO, true);
				m_uEstado = TEstado.ST_CORRIENDO_HACIA_CERCA_DE_MISIONERO;
				break;

			case TEstado.ST_YENDO_A_PUNTO_DE_CONFINAMIENTO:
				m_pBicho.GetFlags().Set(512u);
				VeAPuntoDeConfinamiento();
				m_uEstado = TEstado.ST_YENDO_A_PUNTO_DE_CONFINAMIENTO;
				break;

			case TEstado.ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA:
				Para();
				m_bRecienEntradoEn_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO = true;
				m_nTiempo_ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA = TIEMPO_ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA;
				m_uEstado = TEstado.ST_NEGANDOME_A_AVANZAR_A_ZONA_PELIGROSA;
				break;

			case TEstado.ST_HUYENDO_DE_ZONA_PELIGROSA:
				HuyeDeZonaPeligrosa();
				m_uEstado = TEstado.ST_HUYENDO_DE_ZONA_PELIGROSA;
				break;

			case TEstado.ST_TIRANDOME_AL_SUELO:
				m_pBicho.GetFlags().Set(512u);
				// Stops, switches vision off and crouches; Run_ST_TIRANDOME_AL_SUELO waits for the
				// posture change to end.
				m_pBicho.GetVista().DesactivaVista();
				m_pGMov.Para();
				m_bRecienEntradoEn_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO = true;
				m_pGMov.CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO, null);
				m_uEstado = TEstado.ST_TIRANDOME_AL_SUELO;
				break;

			case TEstado.ST_ESPERANDO_TIRADO_AL_SUELO:
				m_pBicho.GetFlags().Set(512u);
				m_nTiempo_ST_ESPERANDO_TIRADO_AL_SUELO = 125 + m_Random.GetRandSigned(5, -5); //lo inicializo aqui para que este un poquito en el suelo.
				m_uEstado = TEstado.ST_ESPERANDO_TIRADO_AL_SUELO;
				break;

			case TEstado.ST_LEVANTANDOME_DEL_SUELO:
				m_pBicho.GetFlags().Set(512u);
				m_pGMov.CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
				m_uEstado = TEstado.ST_LEVANTANDOME_DEL_SUELO;
				break;

			case TEstado.ST_YENDO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION:
				m_bCorre = true;
				VeABicho_OffsetAleatorioEnLineaRecta(m_pBichoMisionero, MIN_DISTANCIA_CERCA_DE_MISIONERO_DESPUES_DE_EXPLOSION, MAX_DISTANCIA_CERCA_DE_MISIONERO_DESPUES_DE_EXPLOSION, PERIODO_COMPRUEBA_SI_VEO_ALIADO_O_MUERTO, true);
				m_uEstado = TEstado.ST_YENDO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION;
				break;

			case TEstado.ST_JUGANDO_JUNTO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION:
				m_uEstado = TEstado.ST_JUGANDO_JUNTO_A_MISIONERO_DESPUES_DE_OIR_DISPARO_O_EXPLOSION;
				break;

			case TEstado.ST_CORRIENDO_DESPAVORIDO:
				m_nTiempo_ST_CORRIENDO_DESPAVORIDO = MAX_TIEMPO_CORRIENDO_DESPAVORIDO;
				CorreDespavorido();
				m_uEstado = TEstado.ST_CORRIENDO_DESPAVORIDO;
				break;

			case TEstado.ST_CORRIENDO_A_JAPONES_MAS_PROXIMO:
				// Movement towards the target is ordered inside CorreAJaponesMasProximo; vision
				// stays off for the run and is restored when the report is sent or abandoned.
				bCambioOK = CorreAJaponesMasProximo();
				if (bCambioOK) {
					m_pBicho.GetFlags().Set(512u);
					m_pBicho.GetVista().DesactivaVista();
					m_uEstado = TEstado.ST_CORRIENDO_A_JAPONES_MAS_PROXIMO;
				}
				else {
					VeAPuntoDeConfinamiento();
					m_uEstado = TEstado.ST_YENDO_A_PUNTO_DE_CONFINAMIENTO;
				}
				break;

			case TEstado.ST_DELATANDO_POSICION_DE_ALIADO:
				m_pBicho.GetFlags().Set(512u);
				m_nTiempo_ST_DELATANDO_POSICION_DE_ALIADO = TIEMPO_DELATANDO_POSICION_DE_ALIADO;
				m_uEstado = TEstado.ST_DELATANDO_POSICION_DE_ALIADO;
				break;

			case TEstado.ST_PARADO_ESPERANDO_A_QUE_ME_REGANEN:
				// Not pushable aside while waiting; AlSalirDelEstado restores this only when
				// leaving ST_SIENDO_REGANADO.
				m_pBicho.SetApartable(false);
				m_pBicho.GetFlags().Set(512u);
				Para();
				m_bRecienEntradoEn_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO = true;
				m_uEstado = TEstado.ST_PARADO_ESPERANDO_A_QUE_ME_REGANEN;
				break;

			case TEstado.ST_SIENDO_REGANADO:
				m_pBicho.GetFlags().Set(512u);
				m_uEstado = TEstado.ST_SIENDO_REGANADO;
				break;

			case TEstado.ST_PASANDO_POR_TRANSFER:
				m_bCorre = true;
				m_pBicho.SetApartable(true);
				m_pGMov.Para();
				m_bRecienEntradoEn_ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO = true;
				// Takes the head of the transfer queue and removes it; the dummy only receives the
				// removed item.
				CBicho pBichoTranferPorElQuePasar = m_ListaTransfersPorLosQuePasoElMisionero.GetPrimero();
				CBicho pBichoTransfDummy = null;
				m_ListaTransfersPorLosQuePasoElMisionero.SacaPrimero(ref pBichoTransfDummy);
				m_pGMov.PasaPorTransfer(pBichoTranferPorElQuePasar, (m_bCorre) ? m_fVelCorrer : m_fVelAndar, m_bCorre, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoMovilidad.TMOV_ALEMAN, 0, false);
				m_uEstado = TEstado.ST_PASANDO_POR_TRANSFER;
				break;
		}

		return bCambioOK;
	}

	private void PonEnEstado_JugandoAJuegoAleatorio(bool bForzarJuegoNoParado = false) {
		// Stands only when told to stay or inside the flee zone. Otherwise the draw maps 0 to
		// standing (or circling when bForzarJuegoNoParado), 1–2 to
		// ST_JUGANDO_CORRIENDO_ALEAT_CERCA_DE_PUNTO_DE_JUEGO and 3–4 to circling.
		if (m_bMeHanDichoQueMeQuedeDondeEstoy || m_bEstoyEnZonaDeHuida) {
			PonEnEstado(TEstado.ST_JUGANDO_PARADO); //no me voy a mover mas
		}
		else {
			uint un = m_Random.GetRandUnsigned(4, 0);
			switch (un) {
				case 0:
					if (bForzarJuegoNoParado) {
						PonEnEstado(TEstado.ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO);
					}
					else {
						PonEnEstado(TEstado.ST_JUGANDO_PARADO);
					}
					break;

				case 1:
				case 2:
					PonEnEstado(TEstado.ST_JUGANDO_CORRIENDO_ALEAT_CERCA_DE_PUNTO_DE_JUEGO);
					break;

				case 3:
				case 4:
					PonEnEstado(TEstado.ST_JUGANDO_VUELTAS_ALREDEDOR_DE_PUNTO_DE_JUEGO);
					break;
			}
		}
	}

	private float DistanciaAlMisionero_2() {
		// Squared distance between the two position descriptors; its caller compares it with a
		// squared limit.
		return Misc.Dist2DescPos(m_pBicho.GetpDescPos(), m_pBichoMisionero.GetpDescPos());
	}

	private void ActualizaVeoAliadoOMuerto() {
		// Clears both flags, then scans the watcher's set and stops at the first non-null creature
		// that is dead or of bando 0, so the set's order decides which is taken. A dead one is
		// remembered for CorreDespavorido; a bando-0 one becomes the report with its current
		// position.
		m_bVeoMuerto = false;
		m_bVeoAliado = false;
		CDynamicSet<TBichoViendose> ConjuntoBichosViendose = m_pVigilador.GetConjuntoBichosViendose();
		for (int i = 0; i < ConjuntoBichosViendose.Cuenta(); i++) {
			CBicho pBicho = (ConjuntoBichosViendose.GetpElem(i)).pBicho; //hay bichos que son null en dinamic set y me cargo sin el control de !=null;
			if (pBicho != null) {
				if (pBicho.EstaMuerto()) {
					m_bVeoMuerto = true;
					m_pBichoMuertoQueHeVisto = pBicho;
					return;
				}
				else if (pBicho.GetTipoBando() == 0u) {
					m_bVeoAliado = true;
					m_MsgDelata.pBichoDelator = m_pBicho;
					m_MsgDelata.BichoVistoADelatar.pBicho = pBicho;
					m_MsgDelata.BichoVistoADelatar.DescPosVisto.CopyFrom(pBicho.GetpDescPos());
					return;
				}
			}
		}
	}

	private bool OigoExplosion() {
		// True when any entry in the heard-sounds list has this id; the scan stops at the first
		// match.
		bool bOigoExplosion = false;

		CLinkedListPtr<TSonLog> Lista = m_pBicho.GetOido().GetListaSonidosOidos();

		m_TSonLog_Iter.Set(Lista, true);
		while (!m_TSonLog_Iter.IsAtEnd) {
			if (((TSonLog)m_TSonLog_Iter).uFli == Base.STR2FLI('D', 'I', 'S', 'P')) {
				bOigoExplosion = true;
				break;
			}

			m_TSonLog_Iter++;
		}

		m_TSonLog_Iter.End();

		return bOigoExplosion;
	}

	private bool EsZonaPeligrosa(TSector pSector) {
		return false;
	}

	private void SeleccionaPosicionCentroDeJuego() {
		// Draws the circling parameters (direction flag, 10–20 degree step, 40–80 radius), then
		// keeps drawing until a centre is valid: 0 takes the child's position, 1–2 the followed
		// creature while following, 3–4 the play companion when a straight path to it traces
		// clear. Case 0 always succeeds, so the loop ends once it is drawn.
		m_bJugarVueltasSentidoHorario = (m_Random.GetRandUnsigned(1, 0) != 0);
		m_angIncAnguloJugandoVueltas.SetGrados(m_Random.GetRandUnsigned(20, 10));
		m_fRadioJugandoVueltas = m_Random.GetRandFloat(MAX_RADIO_JUGANDO_VUELTAS, MIN_RADIO_JUGANDO_VUELTAS);
		m_nTipoPuntoDeCentroDeJuego = TTipoCentroJuego.CENTRO_JUEGO_NULO;
		while (m_nTipoPuntoDeCentroDeJuego == TTipoCentroJuego.CENTRO_JUEGO_NULO) {
			switch (m_Random.GetRandUnsigned(4, 0)) {
				case 0:
					m_v3PosicionCentroDeJuego = m_pBicho.GetPos();
					m_nTipoPuntoDeCentroDeJuego = TTipoCentroJuego.CENTRO_JUEGO_NINO;
					break;

				case 1:
				case 2:
					if (m_InfoNino.m_bEstoyConMisionero) { //si no estoy con el misionero no me sale la opcion
						m_v3PosicionCentroDeJuego = m_pBichoMisionero.GetPos();
						m_nTipoPuntoDeCentroDeJuego = TTipoCentroJuego.CENTRO_JUEGO_MISIONERO;
					}
					break;

				case 3:
				case 4:
					if (m_pBichoCompaneroDeJuego != null) {

						bool bPuedoJugarConCompanero = false;

						TDescriptorPosicion DescPosDestino = new TDescriptorPosicion();

						DescPosDestino.CopyFrom(m_pBichoCompaneroDeJuego.GetpDescPos());
						DescPosDestino.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)m_pBicho.m_nEscenario).FindSector(DescPosDestino.Posicion);
						if (DescPosDestino.pSector != null) {

							TSector pSectorUltimoRecalculado = null;
							TVector3 v3UltimoPuntoVisto = new TVector3();

							if (m_bEstoyEnZonaDeLaQueNoPuedoSalir == false) {
								bPuedoJugarConCompanero = DescPosDestino.pSector.GetMapa().TraceLineMoveConMovilidadYEsquivables(m_pBicho.GetPos(), DescPosDestino.Posicion, m_pBicho.GetSector(), TTipoMovilidad.TMOV_ALIADO, ref pSectorUltimoRecalculado, ref v3UltimoPuntoVisto, null, null);
							}
							else {
								bPuedoJugarConCompanero = DescPosDestino.pSector.GetMapa().TraceLineMoveConMovilidadYEsquivablesEnZonaInt(m_pBicho.GetPos(), DescPosDestino.Posicion, m_pBicho.GetSector(), (uint)m_iZonaDeLaQueNoPuedoSalir, TTipoMovilidad.TMOV_ALIADO, ref pSectorUltimoRecalculado, ref v3UltimoPuntoVisto, null, null);
							}
						}

						if (bPuedoJugarConCompanero) {
							m_v3PosicionCentroDeJuego = m_pBichoCompaneroDeJuego.GetPos();
							m_nTipoPuntoDeCentroDeJuego = TTipoCentroJuego.CENTRO_JUEGO_COMPANERO_DE_JUEGO;
						}
					}
					break;
			}
		}
	}

	private void VeAPuntoDeConfinamiento() {
		// Runs to the confinement point, retrying with TMOV_ALIADO if the first order is rejected,
		// and records it as the current destination whether or not either order succeeded.
		m_bCorre = true;
		if (m_pGMov.VeAPunto(m_DescPos_PuntoDeConfinamiento, (m_bCorre) ? m_fVelCorrer : m_fVelAndar, m_bCorre, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TipoMovilidad: TTipoMovilidad.TMOV_ALEMAN) != Base.RET_OK) {
			m_pGMov.VeAPunto(m_DescPos_PuntoDeConfinamiento, (m_bCorre) ? m_fVelCorrer : m_fVelAndar, m_bCorre, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TipoMovilidad: TTipoMovilidad.TMOV_ALIADO); //puedo intentarlo igual con movilidad aliado si no lo he conseguido
		}
		m_DescPos_Destino.CopyFrom(m_DescPos_PuntoDeConfinamiento);
	}

	private void PonSecuencia(uint secuencia) { }

	private void Para() {
		// Stops the mover and clears the run flag so later orders walk.
		m_pGMov.Para();
		m_bCorre = false;
	}

	private void HuyeDeZonaPeligrosa() {
		bool bOk = false;
		int nIntentos = 5;
		TVector3 v3OrigenAHuida = new TVector3();
		TDescriptorPosicion DescPosHuida = new TDescriptorPosicion();
		DescPosHuida.Posicion = m_pBicho.GetPos();

		m_bCorre = true;
		// The flee direction points away from the last dangerous spot; the target is the child's
		// position plus the scaled direction. If no sector is found after 5 tries, the child heads
		// for the holding point.
		GlobalMembers.SubVector(ref v3OrigenAHuida, m_pBicho.GetPos(), m_DescPos_UltimaZonaPeligrosa.Posicion);
		GlobalMembers.NormalizeVector(ref v3OrigenAHuida);
		// Each try scales the same direction by a fresh 50–1000 units: e.g. child at (0, 0), bomb
		// at (-10, 0) and a draw of 300 give (300, 0). A try counts only if the point is in a
		// sector and the mover accepts it.
		while (!bOk && nIntentos != 0) {
			nIntentos--;
			GlobalMembers.ScaleVector(ref DescPosHuida.Posicion, v3OrigenAHuida, m_Random.GetRandFloat(MAX_DISTANCIA_DE_HUIDA_DE_ZONA_PELIGROSA, MIN_DISTANCIA_DE_HUIDA_DE_ZONA_PELIGROSA));
			GlobalMembers.AddVector(ref DescPosHuida.Posicion, DescPosHuida.Posicion, m_pBicho.GetPos());

			DescPosHuida.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)m_pBicho.m_nEscenario).FindSector(DescPosHuida.Posicion);
			if (DescPosHuida.pSector != null) {
				if (m_pGMov.VeAPunto(DescPosHuida, (m_bCorre) ? m_fVelCorrer : m_fVelAndar, m_bCorre, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TipoMovilidad: TTipoMovilidad.TMOV_ALEMAN) == Base.RET_OK) {
					bOk = true;
				}
			}
		}

		if (!bOk) {
			VeAPuntoDeConfinamiento();
		}
	}

	private void CorreDespavorido() {
		// Same scheme as HuyeDeZonaPeligrosa but away from the dead body, 600–2000 units;
		// m_DescPos_Destino is updated for each try that lands in a sector, even when the mover
		// rejects it.
		bool bOk = false;
		int nIntentos = 5;
		TVector3 v3OrigenAHuida = new TVector3();
		TDescriptorPosicion DescPosHuida = new TDescriptorPosicion();
		DescPosHuida.Posicion = m_pBicho.GetPos();

		m_bCorre = true;
		GlobalMembers.SubVector(ref v3OrigenAHuida, m_pBicho.GetPos(), m_pBichoMuertoQueHeVisto.GetPos());
		GlobalMembers.NormalizeVector(ref v3OrigenAHuida);
		while (!bOk && nIntentos != 0) {
			nIntentos--;
			GlobalMembers.ScaleVector(ref DescPosHuida.Posicion, v3OrigenAHuida, m_Random.GetRandFloat(MAX_DISTANCIA_DE_HUIDA_CORRE_DESPAVORIDO_POR_VER_MUERTO, MIN_DISTANCIA_DE_HUIDA_CORRE_DESPAVORIDO_POR_VER_MUERTO));
			GlobalMembers.AddVector(ref DescPosHuida.Posicion, DescPosHuida.Posicion, m_pBicho.GetPos());

			DescPosHuida.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)m_pBicho.m_nEscenario).FindSector(DescPosHuida.Posicion);
			if (DescPosHuida.pSector != null) {
				if (m_pGMov.VeAPunto(DescPosHuida, (m_bCorre) ? m_fVelCorrer : m_fVelAndar, m_bCorre, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TipoMovilidad: TTipoMovilidad.TMOV_ALEMAN) == Base.RET_OK) {
					bOk = true;
				}
				m_DescPos_Destino.CopyFrom(DescPosHuida);
			}
		}

		if (!bOk) {
			VeAPuntoDeConfinamiento();
		}
	}

	/// <summary>
	/// Candidate creature with its squared XY distance.
	/// </summary>
	private class TBichoDist {
		public CBicho pBicho;
		public float fDist2;
	};

	private bool CorreAJaponesMasProximo() {
		// Collects up to 50 visible bando-1 creatures in the same scenario within 1000 units,
		// keeps the 5 nearest by straight distance, lets the mover pick the one with the shortest
		// path and starts following it. Returns false when no candidate exists or no path is
		// found.
		bool bCambioOK = false;

		TBichoDist[] Ciudadanos1000MasLejanos = new TBichoDist[MAX_BICHOS_CERCANOS];

		CLinkedListPtrPlus<CBicho> ListaCiudadanos = Globals.g_pMundo.GetListaBichosChocables();
		m_CBicho_plus_Iter.Set(ListaCiudadanos, true);
		int nElem = 0;

		while (!m_CBicho_plus_Iter.IsAtEnd && nElem < MAX_BICHOS_CERCANOS) {
			CBicho pBicho = (CBicho)m_CBicho_plus_Iter;
			// Bit 0 of the visibility flags must be set for a creature to count.
			if (pBicho.GetTipoBando() == 1u && pBicho.m_nEscenario == m_pBicho.m_nEscenario && pBicho.GetFlagsVisibilidad().IsSet(0)) {
				float fDist2 = GlobalMembers.Dist2VectorXY(pBicho.GetPos(), m_pBicho.GetPos());
				if (fDist2 < MAX_DISTANCIA_A_JAPONES_PARA_CHIVARME_2) {
					Ciudadanos1000MasLejanos[nElem] = new TBichoDist();
					Ciudadanos1000MasLejanos[nElem].pBicho = pBicho;
					Ciudadanos1000MasLejanos[nElem].fDist2 = fDist2;
					nElem++;
				}
			}

			m_CBicho_plus_Iter++;
		}

		m_CBicho_plus_Iter.End();


		TBichoDist[] Resultados = new TBichoDist[MAX_BICHOS_MASCERCANOS];

		int i;
		for (i = 0; i < MAX_BICHOS_MASCERCANOS; i++) {
			Resultados[i] = new TBichoDist();
			Resultados[i].pBicho = null;
			// Empty slots hold 1e10, larger than any accepted distance, which is below 1000000.
			Resultados[i].fDist2 = 10000000000.0f;
		}

		int nRecambio = 0;
		// Each closer candidate overwrites the current farthest slot, then the farthest is
		// searched again; empty slots are found lowest index first, so slots fill 0, 1, 2… and
		// empty ones only trail. With 10, 20, 30, 40, 50, 5 the first five fill slots 0–4, then 5
		// replaces 50 in slot 4 and 40 in slot 3 becomes the farthest.
		float fUltDist = Resultados[0].fDist2;

		for (i = 0; i < nElem; i++)
			if (Ciudadanos1000MasLejanos[i].fDist2 < fUltDist) {
				Resultados[nRecambio] = Ciudadanos1000MasLejanos[i];

				fUltDist = 0;

				for (int j = 0; j < MAX_BICHOS_MASCERCANOS; j++) {
					if (Resultados[j].fDist2 > fUltDist) {
						nRecambio = j;
						fUltDist = Resultados[j].fDist2;
					}
				}
			}

		if (nElem != 0) {
			TDescriptorPosicion[] aDescPos = new TDescriptorPosicion[MAX_BICHOS_MASCERCANOS];
			// Stops at the first empty slot, which by the fill order above marks the end of the
			// results.
			for (i = 0; i < MAX_BICHOS_MASCERCANOS && Resultados[i].pBicho != null; i++) {
				aDescPos[i].CopyFrom(Resultados[i].pBicho.GetpDescPos());
			}
			uint nNumDescPosHayEnLaLista = (uint)i;
			uint iElCercano = 0;
			// iElCercano comes back as an index into aDescPos, which lines up with Resultados.
			if (m_pGMov.CalculaCaminoMasCorto(aDescPos, (int)nNumDescPosHayEnLaLista, ref iElCercano, m_fVelCorrer, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoMovilidad.TMOV_ALEMAN) == Base.RET_OK) {
				m_pBichoJaponesAlQueVoyAChivarme = Resultados[iElCercano].pBicho;
				// Records the chosen creature's position and follows it at running speed;
				// Run_ST_CORRIENDO_A_JAPONES_MAS_PROXIMO watches the outcome.
				m_DescPos_PuntoDondeViAlAliado.CopyFrom(m_pBichoJaponesAlQueVoyAChivarme.GetpDescPos());
				m_pGMov.SigueABicho(m_pBichoJaponesAlQueVoyAChivarme, m_fVelCorrer, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoMovilidad.TMOV_ALEMAN, 1u, TTipoUso.USO_APROXIMAR);
				bCambioOK = true;
			}
		}

		return bCambioOK;
	}

	private void HazSonidoJugando() { }

	private void HazSonidoDelatando() { }

	private bool VeABicho_OffsetAleatorioEnLineaRecta(CBicho pBichoDestino, int nMinDistancia, int nMaxDistancia, int nMaxNumeroDeIntentos, bool bIntentaMovilidadAlemanYAliado) {
		// Tries TMOV_ALEMAN first and, if allowed, TMOV_ALIADO with the same settings.
		bool bVeABichoOk = VeABicho_OffsetAleatorioEnLineaRecta(pBichoDestino, nMinDistancia, nMaxDistancia, nMaxNumeroDeIntentos, TTipoMovilidad.TMOV_ALEMAN);
		if (!bVeABichoOk) {
			if (bIntentaMovilidadAlemanYAliado) {
				bVeABichoOk = VeABicho_OffsetAleatorioEnLineaRecta(pBichoDestino, nMinDistancia, nMaxDistancia, nMaxNumeroDeIntentos, TTipoMovilidad.TMOV_ALIADO);
			}
		}
		return bVeABichoOk;
	}

	private bool VeABicho_OffsetAleatorioEnLineaRecta(CBicho pBichoDestino, int nMinDistancia, int nMaxDistancia, int nMaxNumeroDeIntentos, TTipoMovilidad eTipoMovilidad) {
		// Each try draws |x| and |y| in the min–max range with random signs around the target,
		// e.g. 40 and 75 with x flipped give (-40, 75); z is 0. A count of 0 makes no try and
		// returns false.
		bool bOk = false;

		TDescriptorPosicion DescPos = new TDescriptorPosicion();
		TVector3 v3Dif = new TVector3();

		int nIntentos = nMaxNumeroDeIntentos;

		while (!bOk && nIntentos != 0) {
			nIntentos--;

			v3Dif.x = m_Random.GetRandFloat(nMaxDistancia, nMinDistancia);
			v3Dif.y = m_Random.GetRandFloat(nMaxDistancia, nMinDistancia);
			v3Dif.z = 0;

			if ((m_Random.GetRandUnsigned(1, 0)) != 0) {
				v3Dif.x = -v3Dif.x;
			}

			if ((m_Random.GetRandUnsigned(1, 0)) != 0) {
				v3Dif.y = -v3Dif.y;
			}

			GlobalMembers.AddVector(ref DescPos.Posicion, v3Dif, pBichoDestino.GetPos());

			DescPos.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)pBichoDestino.m_nEscenario).FindSector(DescPos.Posicion);
			if (DescPos.pSector != null) {
				TSector pSector = null;
				TVector3 v3 = new TVector3();
				// The trace starts from m_pBichoMisionero's position. A clear trace ends the loop
				// with true even if the mover then rejects the point; only an accepted point is
				// stored in m_DescPos_Destino.
				if (DescPos.pSector.GetMapa().TraceLineMoveConMovilidadYEsquivables(m_pBichoMisionero.GetPos(), DescPos.Posicion, m_pBichoMisionero.GetSector(), eTipoMovilidad, ref pSector, ref v3, null, null)) {

					if (m_pGMov.VeAPunto(DescPos, (m_bCorre) ? m_fVelCorrer : m_fVelAndar, m_bCorre, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TipoMovilidad: eTipoMovilidad) == Base.RET_OK) {
						m_DescPos_Destino.CopyFrom(DescPos);
					}

					bOk = true;
				}
			}
		}

		return bOk;
	}

	private void ActualizaPosicionCentroDeJuego() {
		// Moves the centre with the tracked creature; when the child itself was chosen, the centre
		// stays where it was picked.
		switch (m_nTipoPuntoDeCentroDeJuego) {
			case TTipoCentroJuego.CENTRO_JUEGO_MISIONERO:
				m_v3PosicionCentroDeJuego = m_pBichoMisionero.GetPos();
				break;

			case TTipoCentroJuego.CENTRO_JUEGO_COMPANERO_DE_JUEGO:
				m_v3PosicionCentroDeJuego = m_pBichoCompaneroDeJuego.GetPos();
				break;
		}
	}

	private void CompruebaSi_HacerSonidoJugando() { }
}
