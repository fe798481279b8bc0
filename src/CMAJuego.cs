/*
 * Application mode for active gameplay, wrapping the global game object. Each update step copies
 * the event manager's keyboard and mouse-button state into the input mapper, runs the game, and
 * then drives relative-mouse handling. Input events pass through the mapper before they reach the
 * game. Two flags carry state across mode switches: whether sounds were paused on leaving, and
 * whether the next entry follows a new mission load.
 */
using UnityEngine;

public class CMAJuego : CModoAplicacion
{
	/// <summary>
	/// Set when leaving the mode pauses physical sounds. The next entry unpauses them and clears
	/// the flag, while loading a mission or saved game clears it so that no resume happens.
	/// </summary>
	private bool m_bSoundPushed;
	/// <summary>
	/// Set by a new mission load and consumed by the next entry, which then calls the game's
	/// first-run-after-briefing step once.
	/// </summary>
	private bool m_bPrimerRunDespuesDelBriefing;
	/// <summary>
	/// Reused target for mapped events. The same instance is passed to the game on every mapped
	/// event, so its contents are replaced by the next one.
	/// </summary>
	private TEvInput m_NotificaEventoInput_TEvInput = new TEvInput();
	
	public CMAJuego()
	{
		// Nothing needed
	}
	
	/// <summary>
	/// Same setup pattern as the other modes; failure is judged by IsOk and reported with the value
	/// from Base.RET_FAIL_TRAP.
	/// </summary>
	public override int Init()
	{
		End();
		BorraVars();
		if (base.Init() != 0)
		{
			LiberaVars();
			base.End();
		}
		if (!IsOk())
		{
			return Base.RET_FAIL_TRAP();
		}
		return 0;
	}
	
	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}
	
	public override void Run()
	{
		CAppWindow.GetAppWindow();
		if (Globals.g_pJuego != null)
		{
			CStatusKeyboard pTeclado = Globals.g_pGestorEventos.GetStatusKeyBoard();
			CStatusKeyboard pTecladoMusica = Globals.g_pGestorAplicacion.GetMapeadorInput().GetStatusKeyBoard();
			// Copying keeps the mapper's view of held keys identical to the event manager's before
			// the game runs this step.
			if (pTeclado != null && pTecladoMusica != null)
			{
				pTecladoMusica.Copia(pTeclado);
			}
			CStatusMouseBotones pBotones = Globals.g_pGestorEventos.GetStatusMouseBotones();
			CStatusMouseBotones pBotonesMusica = Globals.g_pGestorAplicacion.GetMapeadorInput().GetStatusMouseBotones();
			if (pBotones != null && pBotonesMusica != null)
			{
				pBotonesMusica.Copia(pBotones);
			}
		}
		
		if (Globals.g_pJuego != null)
		{
			Globals.g_pJuego.Run();
		
			// When this hook returns false, the relative-mouse pass is skipped for this frame.
			if(OriginalGame.OnGamestepPostUpdate() == false)
			{
				return;
			}
			
			RunRatonRelativo();
		}
	}
	
	public override void Run_Update1()
	{
		CAppWindow.GetAppWindow();
		if (Globals.g_pJuego != null)
		{
			CStatusKeyboard pTeclado = Globals.g_pGestorEventos.GetStatusKeyBoard();
			CStatusKeyboard pTecladoMusica = Globals.g_pGestorAplicacion.GetMapeadorInput().GetStatusKeyBoard();
			if (pTeclado != null && pTecladoMusica != null)
			{
				pTecladoMusica.Copia(pTeclado);
			}
			CStatusMouseBotones pBotones = Globals.g_pGestorEventos.GetStatusMouseBotones();
			CStatusMouseBotones pBotonesMusica = Globals.g_pGestorAplicacion.GetMapeadorInput().GetStatusMouseBotones();
			if (pBotones != null && pBotonesMusica != null)
			{
				pBotonesMusica.Copia(pBotones);
			}
		}
		
		if (Globals.g_pJuego != null)
		{
			Globals.g_pJuego.Run_Update1();
		}
	}
	
	/// <summary>
	/// In the split update path, relative-mouse handling runs only after the second update and not
	/// after the first.
	/// </summary>
	public override void Run_Update2()
	{
		if (Globals.g_pJuego != null)
		{
			Globals.g_pJuego.Run_Update2();
			
			RunRatonRelativo();
		}
	}
	
	public override void Draw(CRenderContext prc)
	{
		if (Globals.g_pJuego != null)
		{
			Globals.g_pJuego.Draw(prc);
		}
	}
	
	public override void NotificaEventoInput(TEvInput pEvInput)
	{
		// Mapear fills the reused event and reports whether a mapping applied. A mapped left
		// double-click is kept from the raw handler, so nothing captures it and the game gets the
		// mapped copy. A mapped event that the raw handler captures is passed on unchanged as the
		// raw event, and so is any unmapped event.
		bool bMapeado = Globals.g_pGestorAplicacion.GetMapeadorInput().Mapear(pEvInput, m_NotificaEventoInput_TEvInput);
		
		bool bPuedeLlegar;
		
		// Ignoramos los eventos de click doble del raton originales por los generados nosotros.
		if (bMapeado && pEvInput.IsMouse() && pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
		{
			bPuedeLlegar = false;
		}
		else
		{
			bPuedeLlegar = true;
		}
		
		if (Globals.g_pJuego != null)
		{
			bool bCaptured = false;
			if (bPuedeLlegar)
			{
				bCaptured = Globals.g_pJuego.NotificaEventoInputCrudo(pEvInput);
			}
			if (bMapeado && !bCaptured)
			{
				Globals.g_pJuego.NotificaEventoInput(m_NotificaEventoInput_TEvInput);
			}
			else
			{
				Globals.g_pJuego.NotificaEventoInput(pEvInput);
			}
		}
	}
	
	public override void NotificaEventoMouseOut()
	{
		if (Globals.g_pJuego != null)
		{
			Globals.g_pJuego.NotificaEventoMouseOut();
		}
	}
	
	public override void NotificaEventoCaptureChanged()
	{
		if (Globals.g_pJuego != null)
		{
			Globals.g_pJuego.NotificaEventoCaptureChanged();
		}
	}
	
	public void BorraVars()
	{
		m_bSoundPushed = false;
		m_bPrimerRunDespuesDelBriefing = false;
	}
	
	public void LiberaVars()
	{
		// Nothing needed for now
	}
	
	/// <summary>
	/// Forces the video size from preferences, applies the music on/off preference, and activates
	/// the music manager last.
	/// </summary>
	public override void NotificaEntrandoEnEsteModo()
	{
		ObligaModoVideo(Globals.g_pPreferencias.GetSizeXModoVideoJuego(), Globals.g_pPreferencias.GetSizeYModoVideoJuego());
		if (Globals.g_pJuego != null)
		{
			if (m_bPrimerRunDespuesDelBriefing)
			{
				Globals.g_pJuego.PrimerRunDespuesDelBriefing();
				m_bPrimerRunDespuesDelBriefing = false;
			}
			Globals.g_pJuego.ActualizaPosibleCambioVentanaActiva();
			
			Globals.g_pJuego.GetGestorMusicaJuego().SetOpcionMusicaJuegoOnOff(Globals.g_pPreferencias.GetMusicaOnOff());
			
			if (m_bSoundPushed)
			{
				CGestorSonidosFisicos pSonidosFisicos;
				pSonidosFisicos = Globals.g_pMundo.GetpSonidosFisicos();
				if (pSonidosFisicos != null && pSonidosFisicos.IsPaused())
				{
					pSonidosFisicos.Unpause();
				}
				m_bSoundPushed = false;
			}
			
			// With the mouse in relative mode, the graphic cursor is hidden here and shown again
			// when the mode is left.
			if (Globals.g_pJuego.IsRatonEnModoRelativo())
			{
				Globals.g_pGestorAplicacion.ActivaCursorGrafico(false);
			}
			
			Globals.g_pJuego.GetGestorMusicaJuego().Activar();
		}
	}
	
	/// <summary>
	/// Undoes gameplay-only state before another mode takes over: it stops special mouse readings,
	/// resets the mapper's keyboard status, pauses physical sounds, shows the cursor again for
	/// relative mode, and releases mouse capture.
	/// </summary>
	public override void NotificaSaliendoDeEsteModo()
	{
		if (Globals.g_pJuego != null)
		{
			if (Globals.g_pGestionEspecialMouse.ActivadasLecturasMouse())
			{
				Globals.g_pGestionEspecialMouse.DesactivarLecturasMouse();
			}
			CStatusKeyboard pStatusKeyboard;
			pStatusKeyboard = Globals.g_pGestorAplicacion.GetMapeadorInput().GetStatusKeyBoard();
			if (pStatusKeyboard != null)
			{
				pStatusKeyboard.ResetInfo();
			}
			CGestorSonidosFisicos pSonidosFisicos;
			pSonidosFisicos = Globals.g_pMundo.GetpSonidosFisicos();
			if (pSonidosFisicos != null)
			{
				pSonidosFisicos.Pause();
			}
			m_bSoundPushed = true;
			
			if (Globals.g_pJuego.IsRatonEnModoRelativo())
			{
				Globals.g_pGestorAplicacion.ActivaCursorGrafico(true);
			}
			
			Globals.g_pJuego.GetGestorVentanas().SueltaCapturaRaton();
		}
	}
	
	public override void NotificaSeHaCargadoUnaNuevaMision()
	{
		m_bSoundPushed = false;
		m_bPrimerRunDespuesDelBriefing = true;
	}
	
	public override void NotificaSeHaCargadoUnaNuevaPartida()
	{
		m_bSoundPushed = false;
	}
	
	public override CursorGrafico.Val GetCursorDeseado()
	{
		if (Globals.g_pJuego != null)
		{
			return Globals.g_pJuego.GetCursorDeseado();
		}
		// Without a game object, the default cursor is requested.
		return CursorGrafico.Val.DEFECTO;
	}
	
	private void RunRatonRelativo()
	{
		if (Globals.g_pJuego.IsRatonEnModoRelativo())
		{
			// Readings started under the other simulation setting are stopped here, so the next
			// block restarts them with the current one.
			if (Globals.g_pGestionEspecialMouse.ActivadasLecturasMouse() &&
				Globals.g_pGestionEspecialMouse.HayQueSimularRatonNormal() != Globals.g_pJuego.HayQueSimularRatonNormalConRelativo())
			{
				Globals.g_pGestionEspecialMouse.DesactivarLecturasMouse();
			}
			
			if (!Globals.g_pGestionEspecialMouse.ActivadasLecturasMouse())
			{
				int iX = 0;
				int iY = 0;
				Globals.g_pGestorAplicacion.GetMousePos(ref iX, ref iY);
				Globals.g_pGestionEspecialMouse.ActivarLecturasMouse(iX, iY);
				
				if (Globals.g_pJuego.HayQueSimularRatonNormalConRelativo())
				{
					Globals.g_pGestionEspecialMouse.SetSimularRatonNormal(Globals.g_pJuego.GetRectLimitesSimularRatonNormalConRelativo());
					
					TEvInput pEvento = new TEvInput();
					pEvento.Tipo = TEvInput.TTipo.MOUSEMOVE;
					pEvento.ModifKeyState = 0;
					Globals.g_pGestionEspecialMouse.LeerUltCoordenadasSimulaRatonNormal(ref pEvento.Mouse.x, ref pEvento.Mouse.y);
					
					Globals.g_pJuego.GetCursorDeseado();
					
					// A synthetic move at the last simulated coordinates is sent through the
					// application manager so that the game sees the simulated pointer at once.
					Globals.g_pGestorAplicacion.NotificaEventoInput(pEvento);
				}
				else
				{
					int iPosClickCuandoNoSimulaRatonNormalX = 0;
					int iPosClickCuandoNoSimulaRatonNormalY = 0;
					Globals.g_pJuego.GetPosClickCuandoNoSimulaRatonNormalConRelativo(ref iPosClickCuandoNoSimulaRatonNormalX, ref iPosClickCuandoNoSimulaRatonNormalY);
					Globals.g_pGestionEspecialMouse.SetPosClickCuandoNoSimulaRatonNormal(iPosClickCuandoNoSimulaRatonNormalX, iPosClickCuandoNoSimulaRatonNormalY);
				}
			}
			
			if (!Globals.g_pJuego.HayQueSimularRatonNormalConRelativo())
			{
				// Without simulation, the mouse data is read each frame and handed to the game as
				// relative movement.
				CGestionEspecialMouse.TDatosMouse pDatos = new CGestionEspecialMouse.TDatosMouse();
				Globals.g_pGestionEspecialMouse.LeerDatosMouse(pDatos);
				Globals.g_pJuego.SetDatosRelativosRaton(pDatos.iX, pDatos.iY);
			}
		}
		else
		{
			// On leaving relative mode, if simulation was on, a final move at the coordinates from
			// LeerCoordenadasRet is posted before the readings stop.
			if (Globals.g_pGestionEspecialMouse.ActivadasLecturasMouse())
			{
				if (Globals.g_pJuego.HayQueSimularRatonNormalConRelativo())
				{
					TEvInput pEvento = new TEvInput();
					pEvento.Tipo = TEvInput.TTipo.MOUSEMOVE;
					Globals.g_pGestionEspecialMouse.LeerCoordenadasRet(ref pEvento.Mouse.x, ref pEvento.Mouse.y);
					pEvento.ModifKeyState = 0;
					Globals.g_pGestorAplicacion.NotificaEventoInput(pEvento);
				}
				
				Globals.g_pGestionEspecialMouse.DesactivarLecturasMouse();
			}
		}
	}
}
