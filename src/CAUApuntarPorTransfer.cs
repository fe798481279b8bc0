/*
 * Runs a user action as a state machine in which a character aims a rifle through a transfer, may
 * also look through a remote dramatic window, fires at a position, character or dummy, and then
 * holsters. Orders come in through RecibeOrdenUsuario, which sends each verb to a handler that
 * starts an animation sequence and sets m_uEstado. Run then moves the state on each frame by
 * counting down timers or waiting for the animation to stop. A non-normal deactivation is deferred
 * by m_bPendienteDesactivacion and the holster sequence, and Run_EnfundandoFuera finishes it by
 * calling IniciaDesactivacion again. Serialise saves and restores every field.
 */
using UnityEngine;

public class CAUApuntarPorTransfer : CAcUsuario
{
	private enum TEstado : int
	{
		INACTIVA = 0,
		APUNTANDO_POR_TRANSFER = 1,
		EN_ANIMACION_APUNTANDO_DENTRO = 2,
		EN_ANIMACION_APUNTANDO_FUERA = 3,
		APUNTANDO_POR_OTRA_VENTANA = 4,
		ENFUNDANDO_FUERA = 5,
		ENFUNDANDO_DENTRO = 6,
		DISPARANDO = 7
	}

	private CBicho m_pVentanaPorLaQueApunto;

	private CBicho m_pVentanaPorLaQueApuntoADistancia;

	private TEstado m_uEstado;

	/// <summary>
	/// Frame countdown read by Run_EnAnimacionApuntandoFuera; within this class it is only ever set
	/// to 0, so that state ends on its first Run.
	/// </summary>
	private int m_iTimerSecDesenfundar;

	private int m_iTimerSecEnfundar;

	/// <summary>
	/// Frames left in the firing sequence (355); it is reloaded from the sequence length each time
	/// a shot starts.
	/// </summary>
	private int m_iTiempoDisparando;

	/// <summary>
	/// Index returned by the dramatic window manager, used later to release the window; -1 when
	/// none is held.
	/// </summary>
	private int m_iNumVentanaDramatica;

	private bool m_bVentanaDramatica;

	/// <summary>
	/// Set when a deactivation arrives mid-action, so the holster sequence plays before
	/// IniciaDesactivacion runs the cleanup.
	/// </summary>
	private bool m_bPendienteDesactivacion;

	public CAUApuntarPorTransfer()
	{
	}

	public override void End()
	{
		// Teardown is skipped when the base reports not OK.
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public override int Init(CMsb pMsb)
	{
		// Fields are reset before base initialisation so the action starts in INACTIVA with no
		// dramatic window.
		BorraVars();
		return base.Init(pMsb);
	}

	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		int result = base.Attach(pBicho, pComporUsuario);
		// The firing sequence length is cached only when the attach succeeds (0), because it needs
		// m_pComporUsuario.
		if (result == 0)
		{
			m_iTiempoDisparando = m_pComporUsuario.GetNumFramesSecuencia(355u);
		}
		return result;
	}

	public override void Run()
	{
		// Only the transient states have per-frame work; the steady aiming states and INACTIVA
		// just return.
		base.Run();
		switch (m_uEstado)
		{
		default:
			return;
		case TEstado.EN_ANIMACION_APUNTANDO_DENTRO:
			Run_EnAnimacionApuntandoDentro();
			return;
		case TEstado.EN_ANIMACION_APUNTANDO_FUERA:
			Run_EnAnimacionApuntandoFuera();
			return;
		case TEstado.DISPARANDO:
			Run_Disparando();
			return;
		case TEstado.ENFUNDANDO_FUERA:
			Run_EnfundandoFuera();
			return;
		case TEstado.ENFUNDANDO_DENTRO:
			Run_EnfundandoDentro();
			return;
		case TEstado.APUNTANDO_POR_OTRA_VENTANA:
			return;
		}
	}

	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool result = true;
		TOrdenUsuario.Verbo.Val verboRex = pOrdenUsuario.m_Verbo;
		switch (verboRex)
		{
			case TOrdenUsuario.Verbo.Val.V_DISPVENTANA_A_POSICION:
			{
				GestionaOrdenDisparaAPosicion(pOrdenUsuario);
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_DISPVENTANA_A_BICHO:
			{
				GestionaOrdenDisparaABicho(pOrdenUsuario);
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_DISPVENTANA_A_DUMMY:
			{
				GestionaOrdenDisparaADummy(pOrdenUsuario);
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_APUNTA_RIFLE_POR_VENTANA:
			{
				GestionaOrdenApuntarConRifle(pOrdenUsuario);
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_METE_MIRA_EN_VENTANA:
			{
				GestionaOrdenMeteMiraEnVentana(pOrdenUsuario);
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_SACA_MIRA_DE_VENTANA:
			{
				GestionaOrdenSacarMirillaDeVentana(pOrdenUsuario);
				break;
			}
			case TOrdenUsuario.Verbo.Val.V_DEJA_DE_APUNTAR_POR_TRANSFER:
			{
				GestionaOrdenDejarDeApuntar(pOrdenUsuario);
				break;
			}
			default:
			{
				result = false;
				break;
			}
		}
		// Returns false for verbs this action does not handle, so the caller knows the order was
		// not taken.
		return result;
	}

	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		bool bDesactivaYa = false;
		switch (m_uEstado)
		{
		// With a normal end the cleanup runs at once; any other reason first plays the holster
		// animation and marks the deactivation pending, and Run_EnfundandoFuera then calls back
		// here with FIN_ACCION.
		case TEstado.APUNTANDO_POR_TRANSFER:
			if (Motivo == TMotivoDesactivacion.FIN_ACCION)
			{
				bDesactivaYa = true;
			}
			else
			{
				m_bPendienteDesactivacion = true;
				Pri_Enfunda();
			}
			break;
		// These states are cut at once. ENFUNDANDO_FUERA lands here when the holster animation
		// ends. In INACTIVA no case matches and nothing happens.
		case TEstado.EN_ANIMACION_APUNTANDO_DENTRO:
		case TEstado.ENFUNDANDO_FUERA:
		case TEstado.ENFUNDANDO_DENTRO:
			bDesactivaYa = true;
			break;
		case TEstado.EN_ANIMACION_APUNTANDO_FUERA:
		case TEstado.APUNTANDO_POR_OTRA_VENTANA:
		case TEstado.DISPARANDO:
			if (Motivo == TMotivoDesactivacion.FIN_ACCION)
			{
				bDesactivaYa = true;
			}
			else
			{
				m_bPendienteDesactivacion = true;
				Pri_Enfunda();
			}
			break;
		}
		// The cleanup undoes activation: it stops the character, holsters the weapon, frees the
		// rifle for transfer, makes the character movable again, releases any held dramatic window
		// and returns to INACTIVA.
		if (bDesactivaYa)
		{
			m_pComporUsuario.Para();
			m_pComporUsuario.ActivaIniciativaPropia(false);
			m_pComporUsuario.ArmaEnfundada();
			// The running sequence is removed only for an abnormal end, so a normal end lets the
			// current animation finish.
			if (Motivo != TMotivoDesactivacion.FIN_ACCION)
			{
				m_pComporUsuario.QuitaSecuencia();
			}
			m_pComporUsuario.GetFlagsUsuario().Clear(16u);
			Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_RIFLEFRANCO, false);
			m_pBicho.SetApartable(true);
			if (m_bVentanaDramatica)
			{
				Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iNumVentanaDramatica);
				m_bVentanaDramatica = false;
			}
			m_pVentanaPorLaQueApunto = null;
			m_pVentanaPorLaQueApuntoADistancia = null;
			m_bPendienteDesactivacion = false;
			m_uEstado = TEstado.INACTIVA;
		}
	}

	public override bool CompruebaEstasActiva()
	{
		return m_uEstado != TEstado.INACTIVA;
	}

	public override bool CompruebaPuedesSerDesactivada()
	{
		// Deactivation is refused while an aim-in or aim-out animation is playing.
		return m_uEstado != TEstado.EN_ANIMACION_APUNTANDO_DENTRO && m_uEstado != TEstado.EN_ANIMACION_APUNTANDO_FUERA;
	}

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		base.RellenaInfoAliado(pInfoAliado);
		// Reports rifle capability when the character carries one, even if the action is inactive.
		if (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_RIFLEFRANCO))
		{
			pInfoAliado.FlagsPuedeUsar.Set(16u);
			pInfoAliado.FlagsPuedo.Set(512u);
		}
		if (m_uEstado == TEstado.APUNTANDO_POR_OTRA_VENTANA)
		{
			pInfoAliado.FlagsGenerales.Set(8388608u);
		}
		switch (m_uEstado)
		{
		case TEstado.APUNTANDO_POR_TRANSFER:
		case TEstado.DISPARANDO:
			if (m_bVentanaDramatica)
			{
				pInfoAliado.FlagsGenerales.Set(8388608u);
			}
			pInfoAliado.FlagsGenerales.Set(4096u);
			break;
		case TEstado.EN_ANIMACION_APUNTANDO_DENTRO:
		case TEstado.EN_ANIMACION_APUNTANDO_FUERA:
		case TEstado.APUNTANDO_POR_OTRA_VENTANA:
			pInfoAliado.FlagsGenerales.Set(32768u);
			if (m_bVentanaDramatica)
			{
				pInfoAliado.FlagsGenerales.Set(8388608u);
			}
			pInfoAliado.FlagsGenerales.Set(4096u);
			break;
		}
		// The transfer is filled in only if something else has not already set it, while the
		// remote transfer is always overwritten, with null when none is held.
		if (pInfoAliado.pTransferPorElQueApunto == null)
		{
			pInfoAliado.pTransferPorElQueApunto = m_pVentanaPorLaQueApunto;
		}
		pInfoAliado.pTransferPorElQueApuntoADistancia = m_pVentanaPorLaQueApuntoADistancia;
	}

	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_APUNTAR_POR_TRANSFER;
	}

	public override int SavEx(ISavRW _pRW, CComporUsuario pComporUsuario)
	{
		base.SavEx(_pRW, pComporUsuario);
		return 0;
	}

	public override int Serialise(ISavRW _pRW)
	{
		// When loading, the fields are cleared first, so they keep their defaults if the base
		// fails and IsOk skips the reads below.
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);
		if (IsOk())
		{
			// Reads and writes must stay in this exact order to match saved data; the state is
			// stored as a single byte.
			m_pVentanaPorLaQueApunto = _pRW.savPtr(m_pVentanaPorLaQueApunto);
			m_pVentanaPorLaQueApuntoADistancia = _pRW.savPtr(m_pVentanaPorLaQueApuntoADistancia);
			m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
			m_iTimerSecDesenfundar = _pRW.savType(m_iTimerSecDesenfundar);
			m_iTimerSecEnfundar = _pRW.savType(m_iTimerSecEnfundar);
			m_iTiempoDisparando = _pRW.savType(m_iTiempoDisparando);
			m_iNumVentanaDramatica = _pRW.savType(m_iNumVentanaDramatica);
			m_bVentanaDramatica = _pRW.savType(m_bVentanaDramatica);
			m_bPendienteDesactivacion = _pRW.savType(m_bPendienteDesactivacion);
		}
		return 0;
	}

	private void Run_EnAnimacionApuntandoDentro()
	{
		// Waits for the aim-in sequence started by GestionaOrdenApuntarConRifle to stop before
		// aiming becomes steady.
		if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
		{
			m_uEstado = TEstado.APUNTANDO_POR_TRANSFER;
		}
	}

	private void Run_EnAnimacionApuntandoFuera()
	{
		if (m_iTimerSecDesenfundar <= 0)
		{
			m_uEstado = TEstado.APUNTANDO_POR_TRANSFER;
			if (m_bPendienteDesactivacion)
			{
				Pri_Enfunda();
			}
		}
		else
		{
			m_iTimerSecDesenfundar--;
		}
	}

	private void Run_Disparando()
	{
		// The post-decrement makes this last one frame more than the count: with 3 it checks 3, 2,
		// 1 and then 0, so the state changes on the fourth Run and the counter ends at -1.
		if (m_iTiempoDisparando-- == 0)
		{
			// After the shot, control returns to whichever aim mode is active, local or through
			// the remote window.
			TEstado uEstado = (!m_bVentanaDramatica) ? TEstado.APUNTANDO_POR_TRANSFER : TEstado.APUNTANDO_POR_OTRA_VENTANA;
			m_uEstado = uEstado;
		}
		// Holstering starts here once the shot is over, or at once if the deactivation is already
		// pending.
		if (m_bPendienteDesactivacion)
		{
			Pri_Enfunda();
		}
	}

	private void Run_EnfundandoFuera()
	{
		if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
		{
			IniciaDesactivacion();
		}
	}

	private void Run_EnfundandoDentro()
	{
		// With a timer of 2 it counts to 1 and then 0, and deactivates on the third Run.
		if (m_iTimerSecEnfundar <= 0)
		{
			IniciaDesactivacion();
		}
		else
		{
			m_iTimerSecEnfundar--;
		}
	}

	private void GestionaOrdenApuntarConRifle(TOrdenUsuario pOrdenUsuario)
	{
		// Aiming can only start from INACTIVA; later orders of this kind are ignored. The aim-in
		// sequence is set on both the behaviour and its dummy.
		if (m_uEstado == TEstado.INACTIVA)
		{
			m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
			m_pComporUsuario.PonSecuencia(353u);
			m_pComporUsuario.PonSecuenciaDummy(353u);
			m_uEstado = TEstado.EN_ANIMACION_APUNTANDO_DENTRO;
		}
	}

	private void GestionaOrdenDisparaAPosicion(TOrdenUsuario pOrdenUsuario)
	{
		// The fire handlers share one pattern. A null target is ignored. A shot is taken only
		// while aiming, locally or remotely. During a shot the order is refused with a negation
		// sound, and in all other states it is dropped silently.
		if (pOrdenUsuario.u.Pos.pSector != null)
		{
			if (m_uEstado == TEstado.APUNTANDO_POR_TRANSFER || m_uEstado == TEstado.APUNTANDO_POR_OTRA_VENTANA)
			{
				m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
				m_pComporUsuario.ArmaDesenfundada();
				TVector3 Posicion = pOrdenUsuario.u.Pos.Posicion;
				DisparaPosicion(Posicion);
			}
			else if (m_uEstado == TEstado.DISPARANDO)
			{
				PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
			}
		}
	}

	private void GestionaOrdenDisparaABicho(TOrdenUsuario pOrdenUsuario)
	{
		if (pOrdenUsuario.u.pBicho != null)
		{
			if (m_uEstado == TEstado.APUNTANDO_POR_TRANSFER || m_uEstado == TEstado.APUNTANDO_POR_OTRA_VENTANA)
			{
				m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
				m_pComporUsuario.ArmaDesenfundada();
				CBicho pBichoADisparar = pOrdenUsuario.u.pBicho;
				DisparaABicho(pBichoADisparar);
			}
			else if (m_uEstado == TEstado.DISPARANDO)
			{
				PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
			}
		}
	}

	private void GestionaOrdenDisparaADummy(TOrdenUsuario pOrdenUsuario)
	{
		if (pOrdenUsuario.u.pDummy != null)
		{
			if (m_uEstado == TEstado.APUNTANDO_POR_TRANSFER || m_uEstado == TEstado.APUNTANDO_POR_OTRA_VENTANA)
			{
				m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
				m_pComporUsuario.ArmaDesenfundada();
				CDummy pDummyADisparar = pOrdenUsuario.u.pDummy;
				DisparaADummy(pDummyADisparar);
			}
			else if (m_uEstado == TEstado.DISPARANDO)
			{
				PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
			}
		}
	}

	private void GestionaOrdenMeteMiraEnVentana(TOrdenUsuario pOrdenUsuario)
	{
		// The mire is inserted only if the check allows this character to aim through the given
		// transfer.
		if (Misc.CompruebaPuedeApuntarMirillaPorVentana(pOrdenUsuario.u.pBicho, m_pBicho, true))
		{
			m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
			Pri_MeteMirillaEnTransfer(pOrdenUsuario.u.pBicho);
		}
	}

	private void GestionaOrdenSacarMirillaDeVentana(TOrdenUsuario pOrdenUsuario)
	{
		// Releases the remote window and returns to local aiming whatever the current state, even
		// mid-shot. It does nothing if no window is held.
		if (m_bVentanaDramatica)
		{
			m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
			m_pVentanaPorLaQueApuntoADistancia = null;
			Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iNumVentanaDramatica);
			m_bVentanaDramatica = false;
			m_uEstado = TEstado.APUNTANDO_POR_TRANSFER;
		}
	}

	private void GestionaOrdenDejarDeApuntar(TOrdenUsuario pOrdenUsuario)
	{
		// Two-stage stop: if a remote window is held, only that window is released. Otherwise the
		// character holsters, unless holstering is already in progress.
		if (m_bVentanaDramatica)
		{
			m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
			m_pVentanaPorLaQueApuntoADistancia = null;
			Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iNumVentanaDramatica);
			m_bVentanaDramatica = false;
			if (m_uEstado == TEstado.APUNTANDO_POR_OTRA_VENTANA)
			{
				m_uEstado = TEstado.APUNTANDO_POR_TRANSFER;
			}
		}
		else if (m_uEstado != TEstado.ENFUNDANDO_FUERA)
		{
			Pri_Enfunda();
		}
	}

	private void DisparaPosicion(TVector3 Posicion)
	{
		// A held dramatic window selects the at-distance shot variant. In both cases the shot uses
		// the scene seen through the window and this ally's range.
		if (m_bVentanaDramatica)
		{
			SHOOT.Aliado_DisparaRifleMirillaPosDeOtroEscenarioADistancia(m_pBicho, Posicion, m_pBicho.GetEscenarioAlQueMiroPorVentana(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBicho)), 1u, 1f);
		}
		else
		{
			SHOOT.Aliado_DisparaRifleMirillaPosDeOtroEscenario(m_pBicho, Posicion, m_pBicho.GetEscenarioAlQueMiroPorVentana(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBicho)), 1u, 1f);
		}
		// Each shot spends a bullet, plays the firing sequence on the behaviour and the dummy, and
		// reloads the shot timer that Run_Disparando counts down.
		Misc.GastaBalaRifle(m_pBicho);
		m_pComporUsuario.PonSecuencia(355u);
		m_pBicho.GetDummy().Anim_SetSecLibre(355u, -1f);
		m_iTiempoDisparando = m_pComporUsuario.GetNumFramesSecuencia(355u);
		m_uEstado = TEstado.DISPARANDO;
	}

	private void DisparaABicho(CBicho pBichoADisparar)
	{
		if (pBichoADisparar != null)
		{
			if (m_bVentanaDramatica)
			{
				SHOOT.Aliado_DisparaRifleMirillaBichoDeOtroEscenarioADistancia(m_pBicho, pBichoADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBicho)), 1u, 1f);
			}
			else
			{
				SHOOT.Aliado_DisparaRifleMirillaBichoDeOtroEscenario(m_pBicho, pBichoADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBicho)), 1u, 1f);
			}
			Misc.GastaBalaRifle(m_pBicho);
			m_pComporUsuario.PonSecuencia(355u);
			m_pBicho.GetDummy().Anim_SetSecLibre(355u, -1f);
			m_iTiempoDisparando = m_pComporUsuario.GetNumFramesSecuencia(355u);
			m_uEstado = TEstado.DISPARANDO;
		}
		else
		{
			IniciaDesactivacion();
		}
	}

	private void DisparaADummy(CDummy pDummyADisparar)
	{
		if (pDummyADisparar != null)
		{
			if (m_bVentanaDramatica)
			{
				SHOOT.Aliado_DisparaRifleMirillaDummyDeOtroEscenarioADistancia(m_pBicho, pDummyADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBicho)), 1u, 1f);
			}
			else
			{
				SHOOT.Aliado_DisparaRifleMirillaDummyDeOtroEscenario(m_pBicho, pDummyADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBicho)), 1u, 1f);
			}
			Misc.GastaBalaRifle(m_pBicho);
			m_pComporUsuario.PonSecuencia(355u);
			m_pBicho.GetDummy().Anim_SetSecLibre(355u, -1f);
			m_iTiempoDisparando = m_pComporUsuario.GetNumFramesSecuencia(355u);
			m_uEstado = TEstado.DISPARANDO;
		}
		else
		{
			IniciaDesactivacion();
		}
	}

	private void Pri_MeteMirillaEnTransfer(CBicho pTransfer)
	{
		m_pVentanaPorLaQueApuntoADistancia = pTransfer;
		// The returned index is kept because every release path, including the cleanup in
		// IniciaDesactivacion, needs it to free the window.
		m_iNumVentanaDramatica = Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica(m_pBicho, CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_APUNTO_A_DISTANCIA, pTransfer);
		m_bVentanaDramatica = true;
		m_uEstado = TEstado.APUNTANDO_POR_OTRA_VENTANA;
	}

	private void Pri_Enfunda()
	{
		// The timer is loaded, but the ENFUNDANDO_FUERA state set here ends on the animation
		// state, not on this timer.
		m_iTimerSecEnfundar = m_pComporUsuario.GetNumFramesSecuencia(359u);
		m_pComporUsuario.PonSecuencia(359u);
		m_pBicho.GetDummy().Anim_SetSecLibre(359u, -1f);
		m_uEstado = TEstado.ENFUNDANDO_FUERA;
	}

	private bool CompruebaTieneRifle()
	{
		bool result = false;
		CContenedor contenedor = m_pBicho.GetContenedor();
		// Looks in the character's container; with no container the result is false.
		if (contenedor != null && contenedor.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_RIFLEFRANCO))
		{
			result = true;
		}
		return result;
	}

	private void BorraVars()
	{
		m_uEstado = TEstado.INACTIVA;
		m_iTimerSecDesenfundar = 0;
		m_iTimerSecEnfundar = 0;
		m_iTiempoDisparando = 0;
		m_bVentanaDramatica = false;
		m_pVentanaPorLaQueApunto = null;
		m_pVentanaPorLaQueApuntoADistancia = null;
		m_bPendienteDesactivacion = false;
		// -1 marks that no dramatic window index is held.
		m_iNumVentanaDramatica = -1;
	}

	private void LiberaVars()
	{
	}
}
