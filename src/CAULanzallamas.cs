/*
 * Drives a character's flamethrower through drawing, aiming, firing and holstering, using the
 * states in TEstado. User orders arrive through RecibeOrdenUsuario and move the state or set
 * pending flags. Run then advances the state once the animation or movement started through
 * m_pComporUsuario reports it has finished. While firing, Run also moves a separate flame entity
 * onto the holder each call and spends one unit of fuel. The flame entity is built once by
 * CreaBichoLlama from a generated description and is put into or taken out of the world's
 * TL_ACTIVOS_QUE_COMEN list as firing starts and stops.
 */
using System;

public class CAULanzallamas : CAcUsuario {
	/// <summary>
	/// Counted in Run calls, not time units: once the trigger is released, the flame keeps burning
	/// until m_nTiempoConLanzallamasEncendido passes this value.
	/// </summary>
	private const int MINIMO_TIEMPO_CON_LANZALLAMAS_ENCENDIDO = 15;
	private enum TEstado {
		ST_INACTIVO,
		ST_DESENFUNDANDO,
		ST_PREPARADO,
		ST_ENCARANDO,
		ST_ENFUNDANDO,
		ST_TERMINANDO_DE_DISPARAR
	}
	/// <summary>
	/// ST_INACTIVO means the action is off; every other state makes CompruebaEstasActiva return
	/// true.
	/// </summary>
	private TEstado m_Estado;
	/// <summary>
	/// Set by GestionaDesenfundaLanzallamas from the holder's container; Run_Disparo reads its fuel
	/// through it.
	/// </summary>
	private CBicho m_pLanzallamas;
	/// <summary>
	/// Created on the first burst and reused afterwards; between bursts it stays in the world but
	/// is taken out of the TL_ACTIVOS_QUE_COMEN list.
	/// </summary>
	private CBicho m_pBichoLlama;
	/// <summary>
	/// A holster order that arrived while drawing or finishing a burst; it is acted on once that
	/// step completes.
	/// </summary>
	private bool m_bPendienteEnfundar;
	/// <summary>
	/// A fire order that arrived before the weapon was drawn; Run_Desenfundando fires when drawing
	/// completes.
	/// </summary>
	private bool m_bPendienteDisparar;
	private bool m_bDisparando;
	/// <summary>
	/// Handle of the sound started in DisparaLanzallamas, used later to stop it.
	/// </summary>
	private uint m_uIdSonido;
	private CLinkedListPtrIterator<TInfoBichoContenido> m_TInfoBichoContenido_Iter = new CLinkedListPtrIterator<TInfoBichoContenido>();
	/// <summary>
	/// Raised both by Run_Disparo and by Run_TerminandoDeDisparar, and reset only when
	/// Run_TerminandoDeDisparar ends a burst or by BorraVars.
	/// </summary>
	private int m_nTiempoConLanzallamasEncendido;
	public CAULanzallamas() : base() { }
	public override void End() {
		if (IsOk()) {
			LiberaVars();
			base.End();
		}
	}
	/// <summary>
	/// Fields are cleared before the base init, and 1 is returned unless the base returns 0.
	/// </summary>
	public override int Init( CMsb pMsb ) {
		BorraVars();
		int rInit = 1;
		if (base.Init(pMsb) == 0) {
			rInit = 0;
		}
		return rInit;
	}
	/// <summary>
	/// The state step runs first and firing runs after it, so a burst goes on in any state while
	/// m_bDisparando is set.
	/// </summary>
	public override void Run() {
		base.Run();
		switch (m_Estado) {
			case TEstado.ST_DESENFUNDANDO: {
				Run_Desenfundando();
				break;
			}
			case TEstado.ST_ENFUNDANDO: {
				// The FIN_ACCION motive makes IniciaDesactivacion skip QuitaSecuencia, so the
				// holster sequence that just ended is left in place.
				if (m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO) {
					m_pComporUsuario.ArmaEnfundada();
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}
				break;
			}
			case TEstado.ST_ENCARANDO: {
				// Turning is done once the movement manager stops executing; the weapon is then
				// ready again.
				if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO){
					m_Estado = TEstado.ST_PREPARADO;
				}
				break;
			}
			case TEstado.ST_TERMINANDO_DE_DISPARAR:{
				Run_TerminandoDeDisparar();
				break;
			}
		}
		if (m_bDisparando) {
			Run_Disparo();
		}
	}
	/// <summary>
	/// Returns false only for verbs this action does not handle, so the caller knows the order was
	/// not taken.
	/// </summary>
	public override bool RecibeOrdenUsuario( TOrdenUsuario pOrdenUsuario ) {
		bool rAceptada = true;
		switch (pOrdenUsuario.m_Verbo) {
			case TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION:{
				GestionaApuntarADireccion(pOrdenUsuario);
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_DISPARA_A_POSICION_RAW:
			case TOrdenUsuario.Verbo.Val.V_DISPARA_A_BICHO_RAW:
			case TOrdenUsuario.Verbo.Val.V_DISPARA_LANZALLAMAS: {
				GestionaDisparaLanzallamas();
				break;
			}
			// Releasing the trigger goes through the delayed path, so short taps still show the
			// flame for a minimum time.
			case TOrdenUsuario.Verbo.Val.V_DEJA_DISPARAR_LANZALLAMAS: {
				GestionaDejaDispararLanzallamasConRetraso();
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_LANZALLAMAS: {
				GestionaDesenfundaLanzallamas();
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_ENFUNDA_LANZALLAMAS: {
				GestionaEnfundaLanzallamas();
				break;
			}
			default: {
				rAceptada = false;
				break;
			}
		}
		return rAceptada;
	}
	public override void IniciaActivacionPorOrdenUsuario( TOrdenUsuario pOrdenUsuario ) {
		RecibeOrdenUsuario(pOrdenUsuario);
	}
	/// <summary>
	/// A takeover by another action ends the action gently: it holsters or queues a holster, and
	/// finishes at once only when a holster animation is no longer running. Any other motive tears
	/// everything down immediately.
	/// </summary>
	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION) {
		bool lHacerDesactivacionFinal = false;
		if (Motivo == TMotivoDesactivacion.ACTIVACION_DE_OTRA_ACCION) {
			switch (m_Estado) {
				case TEstado.ST_DESENFUNDANDO: {
					m_bPendienteEnfundar = true;
					break;
				}
				case TEstado.ST_ENFUNDANDO: {
					if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO) {
						lHacerDesactivacionFinal = true;
					}
					break;
				}
				default: {
					GestionaEnfundaLanzallamas();
					break;
				}
			}
		} else {
			lHacerDesactivacionFinal = true;
		}
		if (lHacerDesactivacionFinal) {
			Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_LANZALLAMAS, false);
			// Only when another party ends the action is the current sequence removed; on
			// FIN_ACCION it has already played out.
			if (Motivo != TMotivoDesactivacion.FIN_ACCION) {
				m_pComporUsuario.QuitaSecuencia();
			}
			m_Estado = TEstado.ST_INACTIVO;
			m_bPendienteEnfundar = false;
			m_bDisparando = false;
			m_bPendienteDisparar = false;
			m_pComporUsuario.ActivaIniciativaPropia(false);
			PrimSonidos.StopSonidoFisicoBuclado(m_uIdSonido);
			PrimSonidos.PlaySonidoFisicoEscenario(Base.STR2FLI('L', 'L', 'A', '2'), m_pBicho.m_nEscenario, 0.75f);
			// The flame entity is kept in the world, only taken out of the active list, so
			// DisparaLanzallamas can reuse it.
			if (m_pBichoLlama != null) {
				Globals.g_pMundo.SacaBichoDeListas(m_pBichoLlama, CMundo.TTipoListaBicho.TL_ACTIVOS_QUE_COMEN, true);
			}
		}
	}
	public override bool CompruebaEstasActiva() {
		return (m_Estado != TEstado.ST_INACTIVO);
	}
	public override bool CompruebaPuedesSerDesactivada() {
		return true;
	}
	public override bool CompruebaPermitesTeletransporte() {
		return true;
	}
	public override IdAU.Val GetId() {
		return IdAU.Val.ID_AU_LANZALLAMAS;
	}
	/// <summary>
	/// The carries-flamethrower flag is set only when one is found with fuel above zero; an empty
	/// one is not reported.
	/// </summary>
	public override void RellenaInfoAliado( TInfoAliado pInfoAliado ) {
		base.RellenaInfoAliado(pInfoAliado);
		CBicho pLanzallamas = BuscaLanzallamas();
		if (pLanzallamas != null) {
			TInfoLanzallamas pInfoLanzallamas = (TInfoLanzallamas) pLanzallamas.GetInfoEspecial();
			if ((pInfoLanzallamas != null) && (pInfoLanzallamas.iCantDeCombustible > 0)) {
				pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_LANZALLAMAS);
			}
		}
		if (m_Estado != TEstado.ST_INACTIVO) {
			pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_PREPARADO_PARA_DISPARAR);
		}
		if (m_Estado == TEstado.ST_DESENFUNDANDO) {
			pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_ESTA_DESENFUNDANDO);
		}
		if (m_Estado == TEstado.ST_ENFUNDANDO) {
			pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_ESTA_ENFUNDANDO);
		}
		pInfoAliado.bDisparandoLanzallamas = m_bDisparando;
	}
	/// <summary>
	/// Reading clears all fields first. The fields are read and written in this fixed order, so the
	/// order must match between saving and loading. The state is stored as a byte.
	/// </summary>
	public override int Serialise( ISavRW _pRW ) {
		if (_pRW.IsReading()) {
			BorraVars();
		}
		base.Serialise(_pRW);
		if (IsOk()) {
			m_Estado = (TEstado) _pRW.savType((byte)m_Estado);
			m_pLanzallamas = _pRW.savPtr(m_pLanzallamas);
			m_pBichoLlama = _pRW.savPtr(m_pBichoLlama);
			m_bPendienteEnfundar = _pRW.savType(m_bPendienteEnfundar);
			m_bPendienteDisparar = _pRW.savType(m_bPendienteDisparar);
			m_bDisparando = _pRW.savType(m_bDisparando);
			m_uIdSonido = _pRW.savType(m_uIdSonido);
			m_nTiempoConLanzallamasEncendido = _pRW.savType(m_nTiempoConLanzallamasEncendido);
		}
		return 0;
	}
	private void BorraVars() {
		m_Estado = TEstado.ST_INACTIVO;
		m_pLanzallamas = null;
		m_pBichoLlama = null;
		m_bPendienteEnfundar = false;
		m_bDisparando = false;
		// Kept as uint.MaxValue until DisparaLanzallamas stores a real sound handle.
		m_uIdSonido = uint.MaxValue;
		m_nTiempoConLanzallamasEncendido = 0;
		m_bPendienteDisparar = false;
	}
	private void LiberaVars() {
	}
	/// <summary>
	/// Does nothing unless the action is inactive and a flamethrower is found in the holder's
	/// container. The dummy's free sequence is set both before and after PonSecuencia.
	/// </summary>
	private void GestionaDesenfundaLanzallamas() {
		if (m_Estado == TEstado.ST_INACTIVO) {
			m_pLanzallamas = BuscaLanzallamas();
			if (m_pLanzallamas != null) {
				m_pComporUsuario.ActivaIniciativaPropia(true);
				Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_LANZALLAMAS, true);
				if (m_pBicho.GetDummy() != null) {
					m_pBicho.GetDummy().Anim_SetSecLibre(GetSecuenciaDesenfundar(), -1);
				}
				m_pComporUsuario.PonSecuencia(GetSecuenciaDesenfundar());
				if (m_pBicho.GetDummy() != null) {
					m_pBicho.GetDummy().Anim_SetSecLibre(GetSecuenciaDesenfundar(), -1);
				}
				PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
				m_Estado = TEstado.ST_DESENFUNDANDO;
			}
		}
	}
	/// <summary>
	/// Pressing the trigger during ST_TERMINANDO_DE_DISPARAR cancels the pending stop while the
	/// flame, still burning, goes on. Pressing it while inactive starts drawing and leaves the shot
	/// pending.
	/// </summary>
	private void GestionaDisparaLanzallamas() {
		m_pComporUsuario.ActivaIniciativaPropia(true);
		if (m_Estado == TEstado.ST_TERMINANDO_DE_DISPARAR) {
			m_Estado = TEstado.ST_PREPARADO;
		} else if (m_Estado == TEstado.ST_INACTIVO) {
			GestionaDesenfundaLanzallamas();
			m_bPendienteDisparar = true;
		} else if ((m_pLanzallamas != null) && (!m_bDisparando)) {
			DisparaLanzallamas();
		}
	}
	/// <summary>
	/// Stops a burst right away. It is called when fuel runs out and when the minimum burn time has
	/// passed after a release. It plays the end-of-fire sequence and returns to ST_PREPARADO.
	/// </summary>
	private void GestionaDejaDispararLanzallamas() {
		m_pComporUsuario.ActivaIniciativaPropia(true);
		if (m_Estado == TEstado.ST_INACTIVO) {
			GestionaDesenfundaLanzallamas();
		}
		if ((m_pLanzallamas != null) && (m_bDisparando)) {
			if (m_bDisparando) {
				PrimSonidos.StopSonidoFisicoBuclado(m_uIdSonido);
				PrimSonidos.PlaySonidoFisicoEscenario(Base.STR2FLI('L', 'L', 'A', '2'), m_pBicho.m_nEscenario, 0.75f);
				Globals.g_pMundo.SacaBichoDeListas(m_pBichoLlama, CMundo.TTipoListaBicho.TL_ACTIVOS_QUE_COMEN, true);
			}
			if (m_pBicho.GetDummy() != null) {
				m_pBicho.GetDummy().Anim_SetSecLibre(GetSecuenciaDesenfundarFinal(), -1);
			}
			m_pComporUsuario.PonSecuencia(GetSecuenciaDesenfundarFinal());
			if (m_pBicho.GetDummy() != null) {
				m_pBicho.GetDummy().Anim_SetSecLibre(GetSecuenciaDesenfundarFinal(), -1);
			}
			m_bDisparando = false;
			m_Estado = TEstado.ST_PREPARADO;
			// A holster order queued while the burst was finishing is carried out now.
			if (m_bPendienteEnfundar) {
				m_bPendienteEnfundar = false;
				GestionaEnfundaLanzallamas();
			}
		}
	}
	/// <summary>
	/// If the trigger is released before drawing ends, the pending shot is dropped, so no burst
	/// starts when the draw completes.
	/// </summary>
	private void GestionaDejaDispararLanzallamasConRetraso() {
		if (m_bDisparando) {
			m_Estado = TEstado.ST_TERMINANDO_DE_DISPARAR;
		} else {
			if (m_bPendienteDisparar) {
				m_bPendienteDisparar = false;
			}
		}
	}
	/// <summary>
	/// Holstering starts at once only from ST_PREPARADO or ST_ENCARANDO, stopping any flame. While
	/// drawing or finishing a burst, the order is queued. In ST_INACTIVO or ST_ENFUNDANDO it is
	/// ignored.
	/// </summary>
	private void GestionaEnfundaLanzallamas() {
		switch (m_Estado) {
			case TEstado.ST_PREPARADO:
			case TEstado.ST_ENCARANDO: {
				m_pComporUsuario.PonSecuencia(GetSecuenciaEnfundar());
				if (m_pBicho.GetDummy() != null) {
					m_pBicho.GetDummy().Anim_SetSecLibre(GetSecuenciaEnfundar(), -1);
				}
				if (m_bDisparando) {
					PrimSonidos.StopSonidoFisicoBuclado(m_uIdSonido);
					PrimSonidos.PlaySonidoFisicoEscenario(Base.STR2FLI('L', 'L', 'A', '2'), m_pBicho.m_nEscenario, 0.75f);
					Globals.g_pMundo.SacaBichoDeListas(m_pBichoLlama, CMundo.TTipoListaBicho.TL_ACTIVOS_QUE_COMEN, true);
				}
				m_bDisparando = false;
				m_Estado = TEstado.ST_ENFUNDANDO;
				break;
			}
			// A flag queued here is handled by Run_Desenfundando or by
			// GestionaDejaDispararLanzallamas.
			case TEstado.ST_DESENFUNDANDO:
			case TEstado.ST_TERMINANDO_DE_DISPARAR: {
				m_bPendienteEnfundar = true;
				break;
			}
		}
	}
	/// <summary>
	/// Aiming is accepted only once drawing has begun. Drawing keeps its state, while ready or
	/// turning moves to ST_ENCARANDO so Run waits for the turn to end.
	/// </summary>
	private void GestionaApuntarADireccion( TOrdenUsuario pOrdenUsuario ) {
		m_pComporUsuario.ActivaIniciativaPropia(true);
		if (pOrdenUsuario != null) {
			switch (m_Estado) {
				case TEstado.ST_PREPARADO:
				case TEstado.ST_ENCARANDO: {
					// The target must lie in the holder's own scenario, or in that of its dummy
					// when the dummy is active; otherwise the order is ignored.
					if ((pOrdenUsuario.u.Pos.pSector != null) && ((pOrdenUsuario.u.Pos.pSector.GetIndiceEscenario() == m_pBicho.m_nEscenario) || ((m_pBicho.GetDummy() != null) && (m_pBicho.GetDummy().EstaActivo()) && (pOrdenUsuario.u.Pos.pSector.GetIndiceEscenario() == m_pBicho.GetDummy().GetEscenario())))) {
						m_pComporUsuario.EncaraHaciaPosicion(pOrdenUsuario.u.Pos);
						m_Estado = TEstado.ST_ENCARANDO;
					}
					break;
				}
				case TEstado.ST_DESENFUNDANDO: {
					if (pOrdenUsuario.u.Pos.pSector != null) {
						if ((pOrdenUsuario.u.Pos.pSector.GetIndiceEscenario() == m_pBicho.m_nEscenario) || ((m_pBicho.GetDummy() != null) && (m_pBicho.GetDummy().EstaActivo()) && (pOrdenUsuario.u.Pos.pSector.GetIndiceEscenario() == m_pBicho.GetDummy().GetEscenario()))) {
							m_pComporUsuario.EncaraHaciaPosicion(pOrdenUsuario.u.Pos);
						}
					}
					break;
				}
			}
		}
	}
	/// <summary>
	/// Waits for the draw animation to finish, then either holsters right away because of a queued
	/// order or becomes ready.
	/// </summary>
	private void Run_Desenfundando() {
		if (m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO) {
			if (m_bPendienteEnfundar) {
				m_pComporUsuario.PonSecuencia(GetSecuenciaEnfundar());
				if (m_pBicho.GetDummy() != null) {
					m_pBicho.GetDummy().Anim_SetSecLibre(GetSecuenciaEnfundar(), -1);
				}
				m_Estado = TEstado.ST_ENFUNDANDO;
				m_bPendienteEnfundar = false;
			} else {
				m_Estado = TEstado.ST_PREPARADO;
				m_pComporUsuario.ArmaDesenfundada();
				// The pending flag is not cleared here. GestionaDisparaLanzallamas then takes its
				// ST_PREPARADO branch and fires.
				if (m_bPendienteDisparar) {
					GestionaDisparaLanzallamas();
				}
			}
		}
	}
	/// <summary>
	/// Once per Run while firing. The flame entity follows the holder, or follows its dummy when
	/// leaning out of a window. A burst that reaches zero fuel is stopped on the next call.
	/// </summary>
	private void Run_Disparo() {
		TInfoLanzallamas pInfoLanzallamas = (TInfoLanzallamas) m_pLanzallamas.GetInfoEspecial();
		if (pInfoLanzallamas.iCantDeCombustible > 0) {
			if (m_bDisparando) {
				m_nTiempoConLanzallamasEncendido ++;
				if (m_pBicho.GetBichoVentanaAsomado() != null) {
					TAngulo Angulo = m_pBicho.GetDummy().GetAngulo();
					m_pBichoLlama.Teleport(m_pBicho.GetDummy().GetPos(), Angulo, (uint)m_pBicho.GetDummy().GetEscenario(), m_pBicho.GetDummy().GetSector(), true);
				} else {
					TAngulo Angulo = m_pBicho.GetAngulo();
					m_pBichoLlama.Teleport(m_pBicho.GetPos(), Angulo, (uint)m_pBicho.m_nEscenario, m_pBicho.GetSector(), true);
				}
				if (pInfoLanzallamas.iCantDeCombustible < 0) {
					Globals.g_pMundo.SacaBichoDeListas(m_pBichoLlama, CMundo.TTipoListaBicho.TL_ACTIVOS_QUE_COMEN, true);
					PrimSonidos.StopSonidoFisicoBuclado(m_uIdSonido);
				}
				// In invulnerable mode the fuel is refilled to its initial amount instead of being
				// spent, so the burst never runs dry.
				if (!Globals.g_pJuego.IsInvulnerable()) {
					pInfoLanzallamas.iCantDeCombustible --;
				} else {
					pInfoLanzallamas.iCantDeCombustible = pInfoLanzallamas.iCantDeCombustibleInicial;
				}
			}
		} else {
			GestionaDejaDispararLanzallamas();
		}
	}
	/// <summary>
	/// Example: released after 3 firing calls, the counter is at 3. Each later Run adds 1 here and
	/// 1 in Run_Disparo, giving 5, 7, …, 15. On the seventh Run it reaches 16 here, which is above
	/// 15, so the burst stops and the counter resets. A burst that has already lasted more than 15
	/// calls stops on the next Run.
	/// </summary>
	private void Run_TerminandoDeDisparar() {
		m_nTiempoConLanzallamasEncendido ++;
		if (m_nTiempoConLanzallamasEncendido > MINIMO_TIEMPO_CON_LANZALLAMAS_ENCENDIDO) {
			GestionaDejaDispararLanzallamas();
			m_nTiempoConLanzallamasEncendido = 0;
		}
	}
	/// <summary>
	/// Takes the given item out of the inventory of whatever contains it, hides it and hands it to
	/// the world's SentenciaBicho.
	/// </summary>
	private void DestruyeLanzallamas( CBicho pLanzallamas ) {
		pLanzallamas.GetBichoContenedorEnElQueEsta().SacaDeInventario(pLanzallamas);
		pLanzallamas.SetPintable(false);
		Globals.g_pMundo.SentenciaBicho(pLanzallamas);
	}
	/// <summary>
	/// Scans the holder's container list and stops at the first flamethrower-type entry. The match
	/// is still held in pInfoBichoContenido after the iterator has moved past it. Returns null when
	/// there is no container or no match.
	/// </summary>
	private CBicho BuscaLanzallamas() {
		bool lEncontrado = false;
		TInfoBichoContenido pInfoBichoContenido = null;
		CContenedor pContenedor = m_pBicho.GetContenedor();
		if (pContenedor != null) {
			m_TInfoBichoContenido_Iter.Set(pContenedor.GetListaBichosContenidos(), true);
			while ((!m_TInfoBichoContenido_Iter.IsAtEnd) && (!lEncontrado)) {
				pInfoBichoContenido = (TInfoBichoContenido)m_TInfoBichoContenido_Iter;
				lEncontrado = ((pInfoBichoContenido.pBicho.GetTipoBicho() == TipoBicho.TPB_LANZALLAMAS));
				m_TInfoBichoContenido_Iter++;
			}
			m_TInfoBichoContenido_Iter.End();
		}
		if (!lEncontrado) {
			return null;
		} else {
			return pInfoBichoContenido.pBicho;
		}
	}
	/// <summary>
	/// The firing sequence is set even with no fuel. Only when fuel remains does the flame entity
	/// appear and the sound start.
	/// </summary>
	private void DisparaLanzallamas() {
		m_pComporUsuario.PonSecuencia(GetSecuenciaDisparar());
		if (m_pBicho.GetDummy() != null) {
			m_pBicho.GetDummy().Anim_SetSecLibre(GetSecuenciaDisparar(), -1);
		}
		if (((TInfoLanzallamas) m_pLanzallamas.GetInfoEspecial()).iCantDeCombustible > 0) {
			m_bDisparando = true;
			if (m_pBichoLlama == null) {
				CreaBichoLlama();
			}
			// When leaning out of a window, the flame goes to the dummy's position and angle and
			// to the scenario being looked into.
			if (m_pBicho.GetBichoVentanaAsomado() != null) {
				TAngulo Angulo = m_pBicho.GetDummy().GetAngulo();
				m_pBichoLlama.Teleport(m_pBicho.GetDummy().GetPos(), Angulo, (uint)m_pBicho.GetEscenarioAlQueMiroPorVentana(), m_pBicho.GetDummy().GetSector(), true);
				Globals.g_pMundo.MeteBichoEnListas(m_pBichoLlama, CMundo.TTipoListaBicho.TL_ACTIVOS_QUE_COMEN, true);
				m_uIdSonido = PrimSonidos.PlaySonidoFisicoBucladoEscenario(Base.STR2FLI('L', 'L', 'A', '1'), m_pBicho.m_nEscenario, 0.75f);
			} else {
				TAngulo Angulo = m_pBicho.GetAngulo();
				m_pBichoLlama.Teleport(m_pBicho.GetPos(), Angulo, (uint)m_pBicho.m_nEscenario, m_pBicho.GetSector(), true);
				Globals.g_pMundo.MeteBichoEnListas(m_pBichoLlama, CMundo.TTipoListaBicho.TL_ACTIVOS_QUE_COMEN, true);
				m_uIdSonido = PrimSonidos.PlaySonidoFisicoBucladoEscenario(Base.STR2FLI('L', 'L', 'A', '1'), m_pBicho.m_nEscenario, 0.75f);
			}
		}
	}
	/// <summary>
	/// All four GetSecuencia methods follow the same choice: a window variant first, then a
	/// crouched variant for crouching or lying, and otherwise the standing variant. The initial
	/// invalid id is therefore always replaced.
	/// </summary>
	private uint GetSecuenciaEnfundar() {
		uint IdSecuencia = DefineConstants.NUM_INVALIDO_SECUENCIALOG;
		if (m_pBicho.CompruebaEstaMirandoPorVentana()) {
			IdSecuencia = GestorAnimaciones.ID_SECUENCIA_ENFUNDAR_LANZALLAMAS_EN_VENTANA;
		} else {
			if ((m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO) || (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO)) {
				IdSecuencia = GestorAnimaciones.ID_SECUENCIA_ENFUNDAR_LANZALLAMAS_AGACHADO;
			} else {
				IdSecuencia = GestorAnimaciones.ID_SECUENCIA_ENFUNDAR_LANZALLAMAS;
			}
		}
		return IdSecuencia;
	}
	private uint GetSecuenciaDesenfundar() {
		uint IdSecuencia = DefineConstants.NUM_INVALIDO_SECUENCIALOG;
		if (m_pBicho.CompruebaEstaMirandoPorVentana()) {
			IdSecuencia = GestorAnimaciones.ID_SECUENCIA_DESENFUNDAR_LANZALLAMAS_EN_VENTANA;
		} else {
			if ((m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO) || (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO)) {
				IdSecuencia = GestorAnimaciones.ID_SECUENCIA_DESENFUNDAR_LANZALLAMAS_AGACHADO;
			} else {
				IdSecuencia = GestorAnimaciones.ID_SECUENCIA_DESENFUNDAR_LANZALLAMAS;
			}
		}
		return IdSecuencia;
	}
	private uint GetSecuenciaDesenfundarFinal() {
		uint IdSecuencia = DefineConstants.NUM_INVALIDO_SECUENCIALOG;
		if (m_pBicho.CompruebaEstaMirandoPorVentana()) {
			IdSecuencia = GestorAnimaciones.ID_SECUENCIA_DESENFUNDAR_LANZALLAMAS_FIN_EN_VENTANA;
		} else {
			if ((m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO) || (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO)) {
				IdSecuencia = GestorAnimaciones.ID_SECUENCIA_DESENFUNDAR_LANZALLAMAS_FIN_AGACHADO;
			} else {
				IdSecuencia = GestorAnimaciones.ID_SECUENCIA_DESENFUNDAR_LANZALLAMAS_FIN;
			}
		}
		return IdSecuencia;
	}
	private uint GetSecuenciaDisparar() {
		uint IdSecuencia = DefineConstants.NUM_INVALIDO_SECUENCIALOG;
		if (m_pBicho.CompruebaEstaMirandoPorVentana()) {
			IdSecuencia = GestorAnimaciones.ID_SECUENCIA_DISPARAR_LANZALLAMAS_EN_VENTANA;
		} else {
			if ((m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO) || (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO)) {
				IdSecuencia = GestorAnimaciones.ID_SECUENCIA_DISPARAR_LANZALLAMAS_AGACHADO;
			} else {
				IdSecuencia = GestorAnimaciones.ID_SECUENCIA_DISPARAR_LANZALLAMAS;
			}
		}
		return IdSecuencia;
	}
	/// <summary>
	/// Builds a text description of the flame, loads it through g_pGestorCMsb, and initialises and
	/// post-initialises the new entity before adding it to the world. The loaded description is
	/// released only after Init has used it.
	/// </summary>
	private void CreaBichoLlama() {
		TInfoLanzallamas pInfoLanzallamas = (TInfoLanzallamas) m_pLanzallamas.GetInfoEspecial();
		string Cadena = "";
		string Token = "";
		CMsb pMsb;
		float MedioAncho = pInfoLanzallamas.fAncho / 2.0f;
		// Both paths give a token of at most MAX_LONG_TOKEN-1 characters. A short token gains two
		// characters, and a long one is cut to exactly MAX_LONG_TOKEN-1.
		if (Convert.ToString(m_pBicho.GetToken()).Length + 3 <= DefineConstants.MAX_LONG_TOKEN) {
			Token = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}_L", m_pBicho.GetToken());
		} else {
			// A longer token is cut so that "_L" ends it within the maximum length.
			Token = Base.ChangeCharacter(Convert.ToString(m_pBicho.GetToken()), DefineConstants.MAX_LONG_TOKEN-3, '_');
			Token = Base.ChangeCharacter(Token, DefineConstants.MAX_LONG_TOKEN-2, 'L');
			Token = Token.Substring(0, DefineConstants.MAX_LONG_TOKEN-1);
		}
		// The collision volume is a box from 0 to fLargo along one axis and from -fAncho/2 to
		// +fAncho/2 along the other, with height fAlto. For example, fAncho 2 and fLargo 5 give
		// corners (0,-1), (0,1), (5,1) and (5,-1). The invariant culture keeps '.' as the decimal
		// mark, and the holder's token is passed as the flame's owner.
		Cadena = string.Format(System.Globalization.CultureInfo.InvariantCulture, "[  .TOKEN {0}" +
																"  .POS [ .XYZ ( 0 0 0 ) .ESC EXTERIOR ]" +
																"  .VOLCOLISION ( Poligono " +
																	" [ .VERTICES (" +
																		"  (     0.000000   {1:f}        )" +
																		"  (     0.000000   {2:f}        )" +
																		"  (   {3:f}           {4:f}        )" +
																		"  (   {5:f}           {6:f}        )" +
																		" )" +
																		"  .ALTURA {7:f}" +
																	" ] ) .COMPORTAMIENTO ( ComporLlama [ .LANZALLAMAS_DUENO {8} ] )" +
																"  ] ", Token, -MedioAncho, MedioAncho, pInfoLanzallamas.fLargo, MedioAncho, pInfoLanzallamas.fLargo, -MedioAncho, pInfoLanzallamas.fAlto, m_pBicho.GetToken());
		CInfoCMsb pInfoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(Cadena));
		pMsb = pInfoCMsb.GetMsb();
		m_pBichoLlama = new CBicho();
		m_pBichoLlama.Init(pMsb);
		m_pBichoLlama.PostInit();
		Globals.g_pMundo.MeteBichoEnMundo(m_pBichoLlama);
		Globals.g_pGestorCMsb.UnLoadMsb(pInfoCMsb);
	}
}
