/*
 * Runs a briefing as an application mode. Each frame it forwards to the briefing, and to the game
 * when the briefing asks for it, until the briefing finishes or the player breaks out; then it
 * requests a switch to the stored return mode. Entering the mode saves the selected world window's
 * scenario, camera, angles and zoom and switches the game to briefing presentation. Leaving ends
 * the briefing, restores that presentation and view, and re-enables the graphic cursor. SetFile
 * must be called after Init to load the briefing into the object Init creates.
 */
using System;
using static Base;

public class CMABriefing : CModoAplicacion
{
	// Este modo de aplicacion rueo un briefing.

	private CGestorAplicacion.TModo m_ModoRetorno;

	private CBriefing m_pBriefing;					// Mini briefing o m_pBriefing1
	private bool m_bPausado;
	int m_iEscenarioDondeEstaba;
	TVector3 m_v3PosDondeEstaba;
	int m_iCamaraDondeEstaba;
	TAngulo m_angAnguloDondeEstaba;
	TAngulo m_angInclinacionDondeEstaba;
	float m_fZoomDondeEstaba;
    bool m_bSoloPreview;

    public CMABriefing()
	{				
	}

	/// <summary>
	/// Clears state, initialises the base mode, then creates an empty briefing object; if the base
	/// init fails, the partial state is released and RET_FAIL_TRAP is returned.
	/// </summary>
	public override int Init()
	{
	    int		uRetVal = 0;
		End();
		BorraVars();
		uRetVal = base.Init();

		if (0 == uRetVal)
		{			
			m_pBriefing = new CBriefing();
		}
        
        if (0 != uRetVal) { LiberaVars(); base.End(); }
        if (!IsOk()) return Base.RET_FAIL_TRAP();
        return (0);		
	}

	public override void End()
	{
		if (IsOk())  // Padre e hijos OK
		{
			LiberaVars();
			base.End();
		}
	}

	public override void Run()
	{
		bool bRetornarDeModo = false;
       

        // While paused, neither the briefing nor the game advances, and the mode is not left.
        if (!m_bPausado)
		{
			if (m_pBriefing.IsOk())
			{
				// Keeps the idle counter at zero, so a long briefing does not count as player
				// inactivity.
				if (Globals.g_pGestorEventos != null) Globals.g_pGestorEventos.ResetTicksSinActividad();
	
                if (m_pBriefing.Run()) { bRetornarDeModo = true;}
				if (!bRetornarDeModo && m_pBriefing.GetRunJuego())
				{
					if (Globals.g_pJuego != null) Globals.g_pJuego.Run();
				}
			}
			else bRetornarDeModo = true;
		}

		// Lo ultimo es el retorno de modo, para que si un juego o briefing necesita el
		// 100% de sus datos antes de poder apocalipsar, pueda usar los datos del
		// terminate, que aqui si son correctos

		if (bRetornarDeModo)  RetornaDeModo(true);
		return;
	}
	public override void Run_Update1()
	{
		bool bRetornarDeModo = false;
        

        if (!m_bPausado)
		{
			if (m_pBriefing.IsOk())
			{
				if (Globals.g_pGestorEventos != null) Globals.g_pGestorEventos.ResetTicksSinActividad();
	
                if (m_pBriefing.Run()) { bRetornarDeModo = true;}
				if (!bRetornarDeModo && m_pBriefing.GetRunJuego())
				{
					if (Globals.g_pJuego != null) Globals.g_pJuego.Run_Update1();
				}
			}
			else bRetornarDeModo = true;
		}

		// Lo ultimo es el retorno de modo, para que si un juego o briefing necesita el
		// 100% de sus datos antes de poder apocalipsar, pueda usar los datos del
		// terminate, que aqui si son correctos
		if (bRetornarDeModo)  RetornaDeModo(true);
		return;
	}
	/// <summary>
	/// Only forwards the second update to the game; finishing and leaving the mode are handled in
	/// Run and Run_Update1.
	/// </summary>
	public override void Run_Update2()
	{
        if (!m_bPausado)
        {
            if (m_pBriefing.IsOk())
            {
                if (m_pBriefing.GetRunJuego())
                {
                    if (Globals.g_pJuego != null) Globals.g_pJuego.Run_Update2();
                }
            }
        }
        return;
	}

	public override void Draw(CRenderContext prc)
	{
		if (m_pBriefing.IsOk())
		{
			// The game is drawn first and the briefing after it.
			if (m_pBriefing.GetDrawJuego() && Globals.g_pJuego != null) Globals.g_pJuego.Draw(prc);
			m_pBriefing.Draw(prc);
		}
	}

	public override void NotificaEventoInput(TEvInput pEvInput)
	{
		if (TEvInput.TTipo.KEYDOWN == pEvInput.Tipo)
		{
			switch (pEvInput.Keyboard.nKeyCode)
			{
				case KEY.KEY_PAUSE:
					m_bPausado = !m_bPausado;
					m_pBriefing.SetPausa(m_bPausado);
					break;
				case KEY.KEY_ESC:
			        {
                        bool b_LanzarEventoFinal = false;
                        bool b_RetornarDeModo = false;
                        bool b_Usado = false;


                        if (Globals.g_pGestorAplicacion.IsDeveloper())
                        {						
                            // ModifKeyState 1 means Shift alone. With Control or Alt also held, or
                            // outside developer builds, Escape goes through the normal break
                            // handling without forcing a return.
                            if (1 == pEvInput.ModifKeyState)
                            {
                                b_RetornarDeModo = true;
                                b_LanzarEventoFinal = false;
                            }
                        }
					    GestionaSalirBriefing(b_LanzarEventoFinal, b_RetornarDeModo, b_Usado);
					}
					break;
			}
		}
		else if (TEvInput.TTipo.RIGHTCLICK == pEvInput.Tipo)
		{
			// Right click asks for a break with no forced return, so the briefing's own answer
			// decides whether the mode ends.
			GestionaSalirBriefing(false, false, false);
		}
	}
	public override void RecibeEventoJuego(uint uEv)
	{
		m_pBriefing.NotificaEvento(uEv);
	}

	public override void NotificaEventoMouseOut()
	{
	}
	public override void NotificaEventoCaptureChanged()
	{
	}

	// CPropiedades: codigo comun
	public void BorraVars()
	{
		m_pBriefing			= null;
		m_ModoRetorno		= CGestorAplicacion.TModo.MODO_MENUPRINCIPAL;
		m_bPausado			= false;
        m_bSoloPreview      = false;

		m_iEscenarioDondeEstaba = 0;
		m_v3PosDondeEstaba = TVector3.Zero;
		// -1 and Single.MaxValue mark the view as not yet captured; NotificaEntrandoEnEsteModo
		// overwrites them only when a game exists.
		m_iCamaraDondeEstaba = -1;
		m_fZoomDondeEstaba = -1.0f;
		m_angAnguloDondeEstaba.SetGrados(Single.MaxValue);
		m_angInclinacionDondeEstaba.SetGrados(Single.MaxValue);
	}
	public void LiberaVars()
	{
		// Los objetos se liberan en CMABriefing:End
		m_pBriefing = null;
	}

	public override void NotificaEntrandoEnEsteModo()
	{
        ObligaModoVideo(Globals.g_pPreferencias.GetSizeXModoVideoMenus(), Globals.g_pPreferencias.GetSizeYModoVideoMenus());
        Globals.g_pGestorAplicacion.ActivaCursorGrafico(false);
		m_bPausado = false;
        
        if (Globals.g_pJuego != null)
		{
			Globals.g_pJuego.GetSupraInterfaz().StopSonidoESA();
			//Los breifings deberían trabajar _siempre_ en modo normal
			CStatusKeyboard pStatusKeyboard = Globals.g_pGestorAplicacion.GetMapeadorInput().GetStatusKeyBoard();
			if (pStatusKeyboard != null) pStatusKeyboard.ResetInfo();
			
			Globals.g_pJuego.ShowCursorDeMundo(false);
			Globals.g_pJuego.SetDrawTerminal(false);
			Globals.g_pJuego.SetIsPlayBriefing(true);
			Globals.g_pJuego.GetGestorMusicaJuego().Desactivar();
			Globals.g_pJuego.SetHayPunteroRatonLogicamenteHablando(false);
            
            GameToUnity.EnableCinemascope(true);

			CVentanaVisorMundo pVentanaSeleccionada = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
			// Saves the selected world window's view, to be restored by
			// NotificaSaliendoDeEsteModo.
			pVentanaSeleccionada.GetVisorMundo().GetCentroEnMundo(ref m_v3PosDondeEstaba);
			m_iEscenarioDondeEstaba = pVentanaSeleccionada.GetEscenario();
			m_iCamaraDondeEstaba = pVentanaSeleccionada.GetCamara();
			m_angAnguloDondeEstaba.CopyFrom(pVentanaSeleccionada.GetGiro());
			m_angInclinacionDondeEstaba.CopyFrom(pVentanaSeleccionada.GetInclinacion());
			m_fZoomDondeEstaba = pVentanaSeleccionada.GetZoom();

            if (Globals.g_pMundo != null)
            {
                CGestorSonidosFisicos pGSF = Globals.g_pMundo.GetpSonidosFisicos();
                if (pGSF != null && pGSF.IsPaused())
                    pGSF.Unpause(); //Refuerzo del unpause también entrando en modo briefing para los tests
            }
        }
    }
	public override void NotificaSaliendoDeEsteModo()
	{
		m_pBriefing.End();
		//Si había el juego en marcha hay que reactivar los eventos de mundo
		if (Globals.g_pJuego != null)
		{
			//Los breifings deberían trabajar _siempre_ en modo normal
			CStatusKeyboard pStatusKeyboard = Globals.g_pGestorAplicacion.GetMapeadorInput().GetStatusKeyBoard();
			// Clears held-key state, so keys pressed during the briefing are not read as still
			// held by the game.
			if (pStatusKeyboard!=null) pStatusKeyboard.ResetInfo();

			Globals.g_pJuego.ShowCursorDeMundo(true);
			Globals.g_pJuego.SetDrawTerminal(true);
			Globals.g_pJuego.SetIsPlayBriefing(false);
			Globals.g_pJuego.SetHayPunteroRatonLogicamenteHablando(true);

			GameToUnity.EnableCinemascope(false);

			if (Globals.g_pMundo != null)
			{
				CGestorSonidosAmbiente pGSamb = Globals.g_pMundo.GetGestorSonidosAmbiente();
				if (pGSamb != null) pGSamb.ActivaSonidos();
			}
			// The desktop layout is reset before the saved view is applied to the selected world
			// window.
			Globals.g_pJuego.GetGestorVentanasVisor().SetFormatoEscritorio(0, true);
			Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().SetEscenario(m_iEscenarioDondeEstaba,
																								m_v3PosDondeEstaba,
																								m_iCamaraDondeEstaba,
																								m_angInclinacionDondeEstaba.GetGrados(),
																								m_angAnguloDondeEstaba.GetGrados(),
																								m_fZoomDondeEstaba);
		}

        Globals.g_pGestorAplicacion.ActivaCursorGrafico(true);
    }
	public override void NotificaMensajeTexto(string pszMensaje)
	{
		m_pBriefing.NotificaMensajeTexto(pszMensaje);
	}

	public void SetFile(string pszFile)
	{
		m_pBriefing.Init(pszFile);
	}

	public override CursorGrafico.Val GetCursorDeseado()
	{
        return CursorGrafico.Val.DEFECTO;
    }

	public void RetornaDeModo(bool bLanzarEventoFinal = true)
	{
		// The briefing's final event is sent only when a world and a briefing exist and the flag
		// is set. The mode switch below happens in every case, by default to the main menu.
		if (Globals.g_pMundo != null && m_pBriefing != null && bLanzarEventoFinal)
		{
			if (m_pBriefing.HayEventoAlFinalizar()) Globals.g_pMundo.GetIntendencia().LanzarEvento(m_pBriefing.GetEventoFinalizar());
		}

        // Without the final event, game drawing is switched back on here.
        if(!bLanzarEventoFinal && Globals.g_pJuego != null)
            Globals.g_pJuego.SetDrawActivado(true);

        Globals.g_pGestorAplicacion.PeticionIrAModo(m_ModoRetorno);
	}
	public void SetModoRetorno(CGestorAplicacion.TModo Modo)
	{
		m_ModoRetorno = Modo;
	}

    public void SetSoloPreview(bool bSoloPreview)
    {
        this.m_bSoloPreview = bSoloPreview;
    }

    private void GestionaSalirBriefing(bool bLanzarEventoFinal, bool bRetornarDeModo, bool bYaUsado)
    {
        // With a game past round 3 and a break that ends the briefing, the briefing's answer
        // decides whether to return, and the final event is sent; for example, an answer of true
        // leads to RetornaDeModo(true).
        if (!bYaUsado)
            if (m_pBriefing.BreakProduciraFin())
                if (Globals.g_pJuego != null && Globals.g_pJuego.GetVueltaPartida() > 3) // Detector de FauxBriefing, que nos lleva a lugares donde no nos interesa reintentar
                {
                    bRetornarDeModo = m_pBriefing.NotificaBreakSolicitado();
                    bLanzarEventoFinal = true;
                    bYaUsado = true;
                }

        // A break that does not end the briefing is passed on only. When it would end the briefing
        // but the round is 3 or less, neither block runs, and only a return already requested by
        // the caller takes effect.
        if (!bYaUsado)
                if (!m_pBriefing.BreakProduciraFin())
                {
                    m_pBriefing.NotificaBreakSolicitado();
                    bYaUsado = true;
                }

        if (bRetornarDeModo) RetornaDeModo(bLanzarEventoFinal);
    }
}
