/// <summary>
/// Decides which of several competing requests controls the visor's single secondary view, and
/// keeps that view, the mouse mode and a binoculars info window in step with the choice. Requests
/// enter through QuieroUtilizarLaVentanaDramatica, which gives each one a new id and puts a
/// TInfoCompetidor at the front or back of m_ListaCompetidoresVD; DejoDeUtilizarLaVentanaDramatica
/// removes one by id. Each Run copies the queue head into m_InfoCompActUsandoVD, dropping heads
/// whose creature is dead, then opens, reconfigures or closes the view according to nUsoVD.
/// m_InfoCompAntUsandoVD holds the previous frame's choice, so an update can tell a continuing
/// user, whose view is reconfigured in place, from a new one, whose view is closed and reopened.
/// Init must succeed before End releases anything, and Serialise clears the state on load and then
/// rebuilds the info window through MiSav.
/// </summary>
public class CGestorVentanaDramatica : ISavRWSerialise {
	public CGestorVentanaDramatica () {
		// Stays false until Init succeeds, so calling End before Init does nothing.
		m_bOk = false;
	}

	public int Init () {
		// Re-initialising first releases the previous info window, then empties the queue and
		// restarts ids at 0.
		End();
		BorraVars();

		int iOut = 0;
		if ( iOut == 0 ) { // Si no ha habido fallo
			m_pVentanaInfoPrismaticos = new CVentanaInfoPrismaticos();
			// A result of 1 from the info window's Init counts as failure; iOut 1 then leaves
			// m_bOk false.
			if ( m_pVentanaInfoPrismaticos == null || m_pVentanaInfoPrismaticos.Init(PESO_VENTANA_INFO_PRISMATICOS) == 1 ) {
				iOut = 1;
			}
		}

		m_bOk = iOut == 0;

		return iOut;
	}

	public void End () {
		if ( m_bOk ) {
			LiberaVars();
			m_bOk = false;
		}
	}





	public void Run () {
		// Must run first: it moves last frame's choice into the previous slot and picks this
		// frame's head, which the branches below and the mouse handling read.
		EscogeCompetidorQueLaUsara();

		// -1 means the queue was empty or held only dead creatures' entries.
		if ( m_InfoCompActUsandoVD.iNumCompetidor != -1 ) {
			ActualizaVentanaDramatica();
		}
		else {
			// Closing the view also closes the binoculars info window if it is showing.
			DesactivaVentanaDramatica();
		}

		// Relative-mouse handling applies only outside the console interface.
		if ( !Globals.g_pGestorAplicacion.UsaInterfazConsolas() ) { // No está en Consolas
			ProcesaRatonRelativo();
		}
	}


	public bool IsOk () { return m_bOk; }







	/// <summary>
	/// Returns the new competitor id, which the caller later passes to
	/// DejoDeUtilizarLaVentanaDramatica, or -1 when pBicho's token cannot be controlled. Any
	/// earlier entry for the same creature is removed first, whatever its use, so a creature has at
	/// most one queued entry.
	/// </summary>
	public int QuieroUtilizarLaVentanaDramatica ( CBicho pBicho, CGestorVentanaDramatica.TUsoVD nUsoVD, CBicho pTarget ) {
		int iOut = -1;

		if ( Globals.g_pInfoJuegoParticular.PuedoControlarAli(pBicho.GetToken()) ) {
			CGestorVentanaDramatica.TInfoCompetidor InfoCompVD = new CGestorVentanaDramatica.TInfoCompetidor();
			InfoCompVD.nUsoVD = nUsoVD;
			// Ids rise by one per accepted request and the counter is saved, so ids stay distinct
			// across a reload; only BorraVars resets it to 0.
			InfoCompVD.iNumCompetidor = m_iNumSiguienteInfoCompetidor++;
			InfoCompVD.bEsInfoBicho = true;
			InfoCompVD.u.InfoBicho.pBicho = pBicho;
			// Can be null, for example when the creature is dead; the transfer path then queues
			// nothing.
			InfoCompVD.u.InfoBicho.pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(InfoCompVD.u.InfoBicho.pBicho);
			InfoCompVD.u.InfoBicho.pTarget = null;

			// Removes every entry for this creature; if one of them is the current user, the
			// current slot is cleared and any binoculars window closes.
			EliminaCompetidor(InfoCompVD);

			// Values not listed here, such as UVD_MIRAR_PUNTO, queue nothing, but the id is still
			// used up and returned.
			switch(nUsoVD) {
				case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_PRISMATICOS:
				case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_COTILLEO:
				case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_APUNTO:
				case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_APUNTO_A_DISTANCIA:
					InfoCompVD.u.InfoBicho.pTarget = pTarget;
					ProcesaPeticionMirarPorTransfer(InfoCompVD);
					break;
				case CGestorVentanaDramatica.TUsoVD.UVD_VERME_POR_HERIDO:
					ProcesaPeticionVermePorHerido(InfoCompVD);
					break;

				case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_SOLDADO_CON_PRISMATICOS:
				case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_DUMMY_SOLDADO_CON_PRISMATICOS:
					InfoCompVD.u.InfoBicho.pTarget = pTarget;
					ProcesaPeticionMirarSoldadoConPrismaticos(InfoCompVD);
					break;
			}
			// The id is returned even if the transfer path declined to queue the request, and
			// removing an unknown id later does nothing.
			iOut = InfoCompVD.iNumCompetidor;
		}
		return iOut;
	}


	/// <summary>
	/// Position-based request: only UVD_MIRAR_PUNTO is accepted, and any other use returns -1
	/// without using up an id.
	/// </summary>
	public int QuieroUtilizarLaVentanaDramatica ( CBicho pBichoActivador, TInfoPosDramatica pInfoPosDramatica, CGestorVentanaDramatica.TUsoVD nUsoVD ) {
		int iOut = -1;

		if ( Globals.g_pInfoJuegoParticular.PuedoControlarAli(pBichoActivador.GetToken()) ) {
			CGestorVentanaDramatica.TInfoCompetidor InfoCompVD = new CGestorVentanaDramatica.TInfoCompetidor();

			InfoCompVD.iNumCompetidor = -1;
			if ( nUsoVD == CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_PUNTO ) {
				InfoCompVD.nUsoVD = nUsoVD;
				InfoCompVD.iNumCompetidor = m_iNumSiguienteInfoCompetidor++;
				InfoCompVD.bEsInfoBicho = false;
				InfoCompVD.u.InfoPos.Pos.Posicion = pInfoPosDramatica.Pos.Posicion;
				InfoCompVD.u.InfoPos.Pos.pSector = pInfoPosDramatica.Pos.pSector;
				// The scenario is stored already mapped to its parent, when it has one, and the
				// point update maps it again before looking up the scenario description.
				InfoCompVD.u.InfoPos.uEscenario = (uint) Misc.GestEscenarioPadreDeEscenarioSiLoTiene((int)pInfoPosDramatica.uEscenario);
				InfoCompVD.u.InfoPos.AngGiro.CopyFrom(pInfoPosDramatica.AngGiro);
				InfoCompVD.u.InfoPos.AngIncl.CopyFrom(pInfoPosDramatica.AngIncl);
				InfoCompVD.u.InfoPos.fNivelZoom = pInfoPosDramatica.fNivelZoom;

				ProcesaPeticionMirarAPunto(InfoCompVD);
			}
			iOut = InfoCompVD.iNumCompetidor;
		}

		return iOut;
	}


	// Sólo funciona si ya está en la cola y no soy el que la usa. En caso contrario no hace nada
	public void InsertaComoPrimeroSiExiste ( CBicho pBicho, CGestorVentanaDramatica.TUsoVD nUsoVD ) {

		// m_TInfoCompetidor_Iter is shared by every queue walk, so each walk is bracketed by Set
		// and End.
		m_TInfoCompetidor_Iter.Set(m_ListaCompetidoresVD, true);

		CGestorVentanaDramatica.TInfoCompetidor pInfoComp = null;
		bool bEncontrado = false;

		for ( ; m_TInfoCompetidor_Iter.IsAtEnd == false && !bEncontrado; ) {
			pInfoComp = (CGestorVentanaDramatica.TInfoCompetidor)m_TInfoCompetidor_Iter;
			// Both creature and use must match, so an entry queued for the same creature under
			// another use is not moved.
			if ( pInfoComp.u.InfoBicho.pBicho == pBicho && pInfoComp.nUsoVD == nUsoVD ) {
				m_TInfoCompetidor_Iter.BorraAct();
				bEncontrado = true;
			}
			else {
				m_TInfoCompetidor_Iter++;
			}
		}
		m_TInfoCompetidor_Iter.End();

		// Once at the front, the entry becomes the head that the next Run picks.
		if ( bEncontrado ) {
			pInfoComp.nUsoVD = nUsoVD;
			m_ListaCompetidoresVD.InsPrimero(pInfoComp);
		}
	}


	/// <summary>
	/// Ids are never negative in the queue, so passing the -1 of a refused request removes nothing.
	/// </summary>
	public void DejoDeUtilizarLaVentanaDramatica ( int iNumCompetidor ) {
		EliminaCompetidor(iNumCompetidor);
	}



	public int Serialise ( ISavRW _pRW ) {
		// On load the queue and slots are emptied first, so the saved entries replace the old ones
		// instead of being added to them.
		if ( _pRW.IsReading() ) {
			BorraVars();
		}

		// Fields are written and read in this exact order; when m_bOk is false nothing else is
		// stored and a load leaves the cleared state.
		m_bOk = _pRW.savType(m_bOk);
		if ( m_bOk ) {
			m_InfoCompActUsandoVD.Serialise(_pRW);
			m_InfoCompAntUsandoVD.Serialise(_pRW);
			// Each entry is saved through TInfoCompetidor.Serialise, which stores only the half of
			// u that bEsInfoBicho selects.
			_pRW.SavSerialiseList<CGestorVentanaDramatica.TInfoCompetidor>(m_ListaCompetidoresVD);

			m_bVentanaDramaticaActiva = _pRW.savType(m_bVentanaDramaticaActiva);
			m_AngUltIncl_Prismaticos = _pRW.savType(m_AngUltIncl_Prismaticos);
			m_AngUltGiro_Prismaticos = _pRW.savType(m_AngUltGiro_Prismaticos);
			m_bVentanaInfoPrismaticosActiva = _pRW.savType(m_bVentanaInfoPrismaticosActiva);
			m_iNumSiguienteInfoCompetidor = _pRW.savType(m_iNumSiguienteInfoCompetidor);

			// Runs last because re-showing the binoculars window needs the restored current
			// competitor's target and m_bVentanaDramaticaActiva.
			MiSav(_pRW);
		}

		return 0;
	}


	/// <summary>
	/// Resets only this object's state; it does not tell the visor to close the view or detach the
	/// info window.
	/// </summary>
	void BorraVars () {
		m_InfoCompActUsandoVD.BorraVars();
		m_InfoCompAntUsandoVD.BorraVars();
		m_bVentanaDramaticaActiva = false;

		m_bVentanaInfoPrismaticosActiva = false;
		m_pVentanaInfoPrismaticos = null;

		m_iNumSiguienteInfoCompetidor = 0;

		// Drains the queue by popping the head until Cuenta reaches 0.
		for (; m_ListaCompetidoresVD.Cuenta() > 0; ) {
			CGestorVentanaDramatica.TInfoCompetidor pInfoComp = null;
			m_ListaCompetidoresVD.SacaPrimero(ref pInfoComp);
		}
	}


	/// <summary>
	/// Detaches the info window from the root window, when showing, before the reference is
	/// dropped.
	/// </summary>
	void LiberaVars () {
		if ( m_bVentanaInfoPrismaticosActiva ) {
			DesactivaVentanaInfoPrismaticos();
		}
		m_pVentanaInfoPrismaticos = null;
	}




	/// <summary>
	/// Queues a copy only when the requesting creature has a sub-interface whose token may be
	/// controlled.
	/// </summary>
	void ProcesaPeticionMirarPorTransfer ( CGestorVentanaDramatica.TInfoCompetidor InfoCompVD ) {
		if ( InfoCompVD.u.InfoBicho.pSubInterfaz != null ) { // El SubInterfaz puede ser null si el bicho está muerto
			CSupraInterfaz pSuperInterfaz = Globals.g_pJuego.GetSupraInterfaz();
			if ( Globals.g_pInfoJuegoParticular.PuedoControlarAli(InfoCompVD.u.InfoBicho.pSubInterfaz.GetTokenString()) ) {
				// When the head belongs to the active sub-interface the request waits at the back,
				// so the player's current view is not displaced; with an empty queue or another
				// head it goes to the front and takes over on the next Run.
				if ( m_ListaCompetidoresVD.Cuenta() == 0 || pSuperInterfaz.GetSubInterfazActivo() != m_ListaCompetidoresVD.GetPrimero().u.InfoBicho.pSubInterfaz ) {
					m_ListaCompetidoresVD.InsPrimero(new CGestorVentanaDramatica.TInfoCompetidor(InfoCompVD));
				}
				else {
					m_ListaCompetidoresVD.InsUltimo(new CGestorVentanaDramatica.TInfoCompetidor(InfoCompVD));
				}
			}
		}
	}


	void ProcesaPeticionVermePorHerido ( CGestorVentanaDramatica.TInfoCompetidor InfoCompVD ) {
		// Wound requests always go to the front and take over on the next Run.
		m_ListaCompetidoresVD.InsPrimero(new CGestorVentanaDramatica.TInfoCompetidor(InfoCompVD));
	}


	void ProcesaPeticionMirarSoldadoConPrismaticos ( CGestorVentanaDramatica.TInfoCompetidor InfoCompVD ) {
		// Binoculars requests always go to the front, ahead of any current user.
		m_ListaCompetidoresVD.InsPrimero(new CGestorVentanaDramatica.TInfoCompetidor(InfoCompVD));
	}


	void ProcesaPeticionMirarAPunto ( CGestorVentanaDramatica.TInfoCompetidor InfoCompVD ) {
		// Point requests always go to the front as well.
		m_ListaCompetidoresVD.InsPrimero(new CGestorVentanaDramatica.TInfoCompetidor(InfoCompVD));
	}



	void EscogeCompetidorQueLaUsara () {
		// Saving the previous choice before picking lets the update code compare ids across
		// frames.
		m_InfoCompAntUsandoVD.CopyFrom(m_InfoCompActUsandoVD);
		m_InfoCompActUsandoVD.iNumCompetidor = -1;
		m_InfoCompActUsandoVD.nUsoVD = CGestorVentanaDramatica.TUsoVD.UVD_NULO;
		// The accepted head stays in the queue; only a dead or dying creature's head is popped
		// here, and then the loop tries the next one.
		for (; m_ListaCompetidoresVD.Cuenta() > 0 && m_InfoCompActUsandoVD.iNumCompetidor == -1; ) { // El primero es el que está usando actualmente la VD, siempre que su bicho no muera y siempre que esté en la misma interfaz
			m_InfoCompActUsandoVD.CopyFrom(m_ListaCompetidoresVD.GetPrimero());
			// Wound entries are kept even when their creature is dead. Example: with a queue of a
			// dead creature's transfer entry with id 3 followed by a dead creature's wound entry
			// with id 5, id 3 is popped and id 5 is chosen.
			if ( m_InfoCompActUsandoVD.bEsInfoBicho && m_InfoCompActUsandoVD.u.InfoBicho.pBicho.EstaMuertoOMuriendo() && m_InfoCompActUsandoVD.nUsoVD != CGestorVentanaDramatica.TUsoVD.UVD_VERME_POR_HERIDO ) {
				CGestorVentanaDramatica.TInfoCompetidor pInfoComp = null;
				m_ListaCompetidoresVD.SacaPrimero(ref pInfoComp);
				m_InfoCompActUsandoVD.iNumCompetidor = -1;
			}
		}
	}


	/// <summary>
	/// Creature entries match by creature only, and position entries match on every field of the
	/// position, angles, zoom, scenario and sector.
	/// </summary>
	void EliminaCompetidor ( CGestorVentanaDramatica.TInfoCompetidor pInfoCompetidor ) {
		m_TInfoCompetidor_Iter.Set(m_ListaCompetidoresVD, true);
		bool bEncontrado = false;
		// bEncontrado never becomes true, so the walk covers the whole list and removes every
		// match.
		for ( ; m_TInfoCompetidor_Iter.IsAtEnd == false && !bEncontrado; ) {
			CGestorVentanaDramatica.TInfoCompetidor pInfoCompTmp = (CGestorVentanaDramatica.TInfoCompetidor) m_TInfoCompetidor_Iter;
			bool bEncontradoEnVI = false;
			if ( pInfoCompTmp.bEsInfoBicho ) {
				if ( pInfoCompTmp.u.InfoBicho.pBicho == pInfoCompetidor.u.InfoBicho.pBicho ) {
					bEncontradoEnVI = true;
				}
			}
			else {
				if ( pInfoCompTmp.u.InfoPos.uEscenario == pInfoCompetidor.u.InfoPos.uEscenario && pInfoCompTmp.u.InfoPos.fNivelZoom == pInfoCompetidor.u.InfoPos.fNivelZoom
					&& pInfoCompTmp.u.InfoPos.AngGiro.EsIgual(pInfoCompetidor.u.InfoPos.AngGiro) && pInfoCompTmp.u.InfoPos.AngIncl.EsIgual(pInfoCompetidor.u.InfoPos.AngIncl)
					&& pInfoCompTmp.u.InfoPos.Pos.Posicion.x == pInfoCompetidor.u.InfoPos.Pos.Posicion.x && pInfoCompTmp.u.InfoPos.Pos.Posicion.y == pInfoCompetidor.u.InfoPos.Pos.Posicion.y
					&& pInfoCompTmp.u.InfoPos.Pos.Posicion.z == pInfoCompetidor.u.InfoPos.Pos.Posicion.z && pInfoCompTmp.u.InfoPos.Pos.pSector == pInfoCompetidor.u.InfoPos.Pos.pSector ) {
					bEncontradoEnVI = true;
				}
			}

			if ( bEncontradoEnVI ) {
				m_TInfoCompetidor_Iter.BorraAct();
				// When the current user is removed, its id moves to the previous slot and the
				// current id becomes -1, so the next Run sees the new head as a change and closes
				// and reopens the view.
				if ( m_InfoCompActUsandoVD.iNumCompetidor == pInfoCompTmp.iNumCompetidor ) {
					// Only the binoculars uses own the info window, so only they close it here.
					if ( m_InfoCompActUsandoVD.nUsoVD == CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_SOLDADO_CON_PRISMATICOS || m_InfoCompActUsandoVD.nUsoVD == CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_DUMMY_SOLDADO_CON_PRISMATICOS ) {
						if ( m_bVentanaInfoPrismaticosActiva ) {
							DesactivaVentanaInfoPrismaticos();
						}
					}
					m_InfoCompAntUsandoVD.CopyFrom(m_InfoCompActUsandoVD);
					m_InfoCompActUsandoVD.iNumCompetidor = -1;
					bEncontrado = false;
				}
			}
			else {
				m_TInfoCompetidor_Iter++;
			}
		}
		m_TInfoCompetidor_Iter.End();
	}


	/// <summary>
	/// Same removal and current-slot handling as the creature version, but matched by id.
	/// </summary>
	void EliminaCompetidor ( int iNumCompetidor ) {
		m_TInfoCompetidor_Iter.Set(m_ListaCompetidoresVD, true);
		bool bEncontrado = false;
		for ( ; m_TInfoCompetidor_Iter.IsAtEnd == false && !bEncontrado; ) {
			if ( ((CGestorVentanaDramatica.TInfoCompetidor)m_TInfoCompetidor_Iter).iNumCompetidor == iNumCompetidor ) {
				m_TInfoCompetidor_Iter.BorraAct();
				if ( m_InfoCompActUsandoVD.iNumCompetidor == iNumCompetidor ) {
					if ( m_InfoCompActUsandoVD.nUsoVD == CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_SOLDADO_CON_PRISMATICOS || m_InfoCompActUsandoVD.nUsoVD == CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_DUMMY_SOLDADO_CON_PRISMATICOS ) {
						if ( m_bVentanaInfoPrismaticosActiva ) {
							DesactivaVentanaInfoPrismaticos();
						}
					}
					m_InfoCompAntUsandoVD.CopyFrom(m_InfoCompActUsandoVD);
					m_InfoCompActUsandoVD.iNumCompetidor = -1;
					bEncontrado = false;
				}
			}
			else {
				m_TInfoCompetidor_Iter++;
			}
		}
		m_TInfoCompetidor_Iter.End();
	}



	/// <summary>
	/// True when this frame's chosen id equals last frame's, meaning the same competitor continues
	/// and its view can be reconfigured instead of reopened.
	/// </summary>
	bool ActMismoCompetidorQueAnt () {
		return m_InfoCompActUsandoVD.iNumCompetidor == m_InfoCompAntUsandoVD.iNumCompetidor;
	}



	void ProcesaRatonRelativo() {


		// Each Run marks the mouse pointer as logically present, except in briefing mode; the
		// relative branch below may clear it again.
		if ( Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_BRIEFING ) { // Si está en modo briefing no se cuenta como si estuviera en el escenario
			Globals.g_pJuego.SetHayPunteroRatonLogicamenteHablando(true);
		}

		if ( SeRequiereRatonRelativo() ) {
			// Switching into relative mode, and hiding both cursors, happens only on the frame
			// when the mode changes.
			if ( !Globals.g_pJuego.IsRatonEnModoRelativo() ) {
				Globals.g_pJuego.ActivarModoRelativoDelRaton();
				Globals.g_pJuego.GetGestorVentanasVisor().ShowCursorDeMundo(false);
				Globals.g_pGestorAplicacion.ActivaCursorGrafico(false);
			}
			// For this use the relative mouse stands in for a normal pointer confined to the
			// view's rectangle.
			if ( m_InfoCompActUsandoVD.nUsoVD == CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_APUNTO_A_DISTANCIA ) {
				Globals.g_pJuego.SetSimularRatonNormalConRelativo(Globals.g_pJuego.GetGestorVentanasVisor().GetRectVentanaDramatica());
			}
			else {
				Globals.g_pJuego.SetHayPunteroRatonLogicamenteHablando(false);
				TRect RectVentanaDramatica = Globals.g_pJuego.GetGestorVentanasVisor().GetRectVentanaDramatica();
				// Otherwise clicks land at the view's centre, half of w and h in from the corner;
				// a rectangle at x=100, y=50 with w=200, h=150 gives (200, 125).
				Globals.g_pJuego.SetPosClickCuandoNoSimulaRatonNormalConRelativo(RectVentanaDramatica.x + RectVentanaDramatica.w/2, RectVentanaDramatica.y + RectVentanaDramatica.h/2);
			}
		}
		else {
			// Leaving relative mode brings both cursors back, again only on the frame when the
			// mode changes.
			if ( Globals.g_pJuego.IsRatonEnModoRelativo() ) {
				Globals.g_pJuego.DesactivarModoRelativoDelRaton();
				Globals.g_pJuego.GetGestorVentanasVisor().ShowCursorDeMundo(true);
				Globals.g_pGestorAplicacion.ActivaCursorGrafico(true);
			}
		}
	}



	/// <summary>
	/// Only the transfer uses need relative mouse, and only while their creature exists and their
	/// sub-interface is the active one.
	/// </summary>
	bool SeRequiereRatonRelativo () {
		bool bOut = false;
		switch (m_InfoCompActUsandoVD.nUsoVD) {
			case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_PRISMATICOS:
			case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_COTILLEO:
			case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_APUNTO:
			case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_APUNTO_A_DISTANCIA:
				bOut =	m_InfoCompActUsandoVD.u.InfoBicho.pBicho != null &&
				m_InfoCompActUsandoVD.u.InfoBicho.pSubInterfaz == Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
				break;
			case CGestorVentanaDramatica.TUsoVD.UVD_VERME_POR_HERIDO:
				bOut = false;
				break;

			case CGestorVentanaDramatica.TUsoVD.UVD_NULO:
				bOut = false;
				break;
			default:
				bOut = false;
				break;
		}

		return bOut;
	}



	void ActualizaVentanaDramatica () {
		// UVD_NULO and unlisted values fall to the default and leave the view as it is.
		switch (m_InfoCompActUsandoVD.nUsoVD) {
		case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_PRISMATICOS:
		case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_COTILLEO:
		case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_APUNTO:
		case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_APUNTO_A_DISTANCIA:
			ActualizaVentanaDramatica_MirarPorTransfer();
			break;
		case CGestorVentanaDramatica.TUsoVD.UVD_VERME_POR_HERIDO:
			ActualizaVentanaDramatica_VermePorHerido();
			break;

		case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_SOLDADO_CON_PRISMATICOS:
		case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_DUMMY_SOLDADO_CON_PRISMATICOS:
			ActualizaVentanaDramatica_MirarSoldadoConPrismaticos();
			break;

		case CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_PUNTO:
			ActualizaVentanaDramatica_MirarPunto();
			break;

		default:
			// Nada
			break;
		}
	}



	void ActualizaVentanaDramatica_MirarPorTransfer () {
		TDescriptorPosicion DescPosDramatica = new TDescriptorPosicion();
		TAngulo AngInclinacion = default(TAngulo);
		TAngulo AngGiroSinDeltaRaton = default(TAngulo);
		TAngulo AngGiro;
		TAngulo AngInclDelSubi;
		TipoMascaraVisor TipoMascara = TipoMascaraVisor.NONE;

		// When no parameters can be built, for example with no target or an unsupported target
		// type, the view is left unchanged this frame.
		if ( GetParamParaVDPorTransfer(DescPosDramatica, ref AngInclinacion, ref AngGiroSinDeltaRaton, ref TipoMascara) ) {
			AngGiro = new TAngulo();
			AngInclDelSubi = new TAngulo();

			// pSubInterfaz is non-null here because transfer entries are queued only with a
			// sub-interface.
			AngGiro.CopyFrom(m_InfoCompActUsandoVD.u.InfoBicho.pSubInterfaz.GetDeltaAngGiro());
			AngInclDelSubi.CopyFrom(m_InfoCompActUsandoVD.u.InfoBicho.pSubInterfaz.GetDeltaAngInclinacion());

			// The sub-interface's delta angles are added on top of the base angles from the
			// transfer object.
			AngGiroSinDeltaRaton.SetSuma(AngGiroSinDeltaRaton, AngGiro);
			AngInclinacion.SetSuma(AngInclinacion, AngInclDelSubi);

			// A continuing competitor gets its view reconfigured every frame with camera -1, so
			// the added deltas take effect at once.
			if ( ActMismoCompetidorQueAnt() ) {
                Globals.g_pJuego.GetGestorVentanasVisor().CambiaConfiguracionVentanaDramatica(Misc.GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(DescPosDramatica.pSector), DescPosDramatica.Posicion, false, ZOOM_VENTANA_DRAMATICA, -1, AngInclinacion.GetGrados(), AngGiroSinDeltaRaton.GetGrados());
            }
			else {
                if ( m_bVentanaDramaticaActiva ) {
                    DesactivaVentanaDramatica();
                }
                // A new competitor gets a small view opened from scratch with the mask chosen for
                // its use.
                ActivaVentanaDramatica(Misc.GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(DescPosDramatica.pSector), CGestorVentanasVisor.TSizeVentanaDramatica.SIZEVENTANADRAMATICA_SMALL, DescPosDramatica.Posicion, false, ZOOM_VENTANA_DRAMATICA, -1, AngInclinacion.GetGrados(), AngGiroSinDeltaRaton.GetGrados());
				Globals.g_pJuego.GetGestorVentanasVisor().SetTipoMascaraVisorVentanaDramatica(TipoMascara);
            }
		}
	}


	void ActualizaVentanaDramatica_VermePorHerido () {
		TDescriptorPosicion DescPosDramatica = new TDescriptorPosicion();
		TAngulo AngInclinacion = default(TAngulo);
		TAngulo AngGiroSinDeltaRaton = default(TAngulo);
		TipoMascaraVisor TipoMascara = TipoMascaraVisor.NONE;

		// Only a change of competitor closes an open view; a continuing one keeps it unchanged.
		if ( m_bVentanaDramaticaActiva && !ActMismoCompetidorQueAnt() ) {
			DesactivaVentanaDramatica();
		}

		// The framing is computed only when the view opens, so it does not follow the creature
		// afterwards.
		if ( !m_bVentanaDramaticaActiva && GetParamParaVDEnfocandoABicho(DescPosDramatica, ref AngInclinacion, ref AngGiroSinDeltaRaton, ref TipoMascara) ) {
			ActivaVentanaDramatica(Misc.GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(DescPosDramatica.pSector), CGestorVentanasVisor.TSizeVentanaDramatica.SIZEVENTANADRAMATICA_SMALL, DescPosDramatica.Posicion, false, ZOOM_VENTANA_DRAMATICA, -1, AngInclinacion.GetGrados(), AngGiroSinDeltaRaton.GetGrados());
			Globals.g_pJuego.GetGestorVentanasVisor().SetTipoMascaraVisorVentanaDramatica(TipoMascara);
		}
	}


	void ActualizaVentanaDramatica_MirarSoldadoConPrismaticos () {
		TDescriptorPosicion DescPosDramatica = new TDescriptorPosicion();
		TipoMascaraVisor TipoMascara = TipoMascaraVisor.NONE;

		// A change of competitor forces the view to reopen, which also takes fresh angles from the
		// selected visor.
		if ( m_bVentanaDramaticaActiva && !ActMismoCompetidorQueAnt() ) {
			DesactivaVentanaDramatica();
		}

		// Mientras no se pulse el mouse vuelvo a tomar los valores de ángulos para así arreglar problemas que pueda haber causado por lag (no me ha funciona con el valore por defecto TAngulo.c_59587_Ang ni en 4:3 ni en 16:9)
		// Pero la posición sí la puedo actualizar, en el caso de LF_PRISMATIC_VISION_SOLDADO_CONT_PETABA
		if ( !m_bVentanaDramaticaActiva ) {
			// On opening, the stored angle fields receive the selected visor's angles, the
			// binoculars mask is set and the info window is shown under the view.
			if ( GetParamParaActivarVDMirandoAlemanConPrismaticos(DescPosDramatica, ref m_AngUltIncl_Prismaticos, ref m_AngUltGiro_Prismaticos, ref TipoMascara) ) {
				ActivaVentanaDramatica(Misc.GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(DescPosDramatica.pSector), CGestorVentanasVisor.TSizeVentanaDramatica.SIZEVENTANADRAMATICA_PRISMATICOS, DescPosDramatica.Posicion, false, ZOOM_VENTANA_DRAMATICA, -1, m_AngUltIncl_Prismaticos.GetGrados(), m_AngUltGiro_Prismaticos.GetGrados());
				Globals.g_pJuego.GetGestorVentanasVisor().SetTipoMascaraVisorVentanaDramatica(TipoMascara);
				ActivaVentanaInfoPrismaticos();
			}
		}
		else if ( GetParamParaActualizarVDMirandoAlemanConPrismaticos(DescPosDramatica, ref m_AngUltIncl_Prismaticos, ref m_AngUltGiro_Prismaticos) ) {
			// While open, the position follows the target, the angles stay as stored, and the
			// camera nearest the stored yaw in degrees is chosen.
			int iCamara = Globals.g_pMundo.GetDescEscenario(Misc.GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(DescPosDramatica.pSector)).GetCamaraMasCercana(m_AngUltGiro_Prismaticos.GetGrados());
			Globals.g_pJuego.GetGestorVentanasVisor().CambiaConfiguracionVentanaDramatica(Misc.GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(DescPosDramatica.pSector), DescPosDramatica.Posicion, false, ZOOM_VENTANA_DRAMATICA, iCamara, m_AngUltIncl_Prismaticos.GetGrados(), m_AngUltGiro_Prismaticos.GetGrados());
		}
	}


	void ActualizaVentanaDramatica_MirarPunto () {
		// Point entries without a sector are ignored, and the view stays as it was.
		if ( m_InfoCompActUsandoVD.u.InfoPos.Pos.pSector != null ) {
			Globals.g_pMundo.GetDescEscenario(Misc.GestEscenarioPadreDeEscenarioSiLoTiene((int)m_InfoCompActUsandoVD.u.InfoPos.uEscenario)).GetTablaAnguloCamaras();
			TDescriptorPosicion DescPosDramatica = new TDescriptorPosicion(m_InfoCompActUsandoVD.u.InfoPos.Pos);
			TipoMascaraVisor TipoMascara = TipoMascaraVisor.NONE;
			TAngulo AngGiroSinDeltaRaton = m_InfoCompActUsandoVD.u.InfoPos.AngGiro;
			TAngulo AngInclinacion = m_InfoCompActUsandoVD.u.InfoPos.AngIncl;

			// A change of competitor closes the view so it reopens with the new point's settings.
			if ( m_bVentanaDramaticaActiva && !ActMismoCompetidorQueAnt() ) {
				DesactivaVentanaDramatica();
			}
			if ( !m_bVentanaDramaticaActiva ) {
                // Unlike the other uses, the zoom comes from the request rather than
                // ZOOM_VENTANA_DRAMATICA.
                ActivaVentanaDramatica(Misc.GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(DescPosDramatica.pSector), CGestorVentanasVisor.TSizeVentanaDramatica.SIZEVENTANADRAMATICA_SMALL, DescPosDramatica.Posicion, false, m_InfoCompActUsandoVD.u.InfoPos.fNivelZoom, -1, AngInclinacion.GetGrados(), AngGiroSinDeltaRaton.GetGrados());
                Globals.g_pJuego.GetGestorVentanasVisor().SetTipoMascaraVisorVentanaDramatica(TipoMascara);
			}
		}
	}



	void ActivaVentanaDramatica ( int iEscenario, CGestorVentanasVisor.TSizeVentanaDramatica Size, TVector3 vPos, bool bShowBotones, float fZoom, int iCamara, float fInclinacion, float fAngulo ) {
		// Every opening goes through here, so this flag follows the visor's view state.
		m_bVentanaDramaticaActiva = true;
		Globals.g_pJuego.GetGestorVentanasVisor().ActivaVentanaDramatica(iEscenario, Size, vPos, bShowBotones, fZoom, iCamara, fInclinacion, fAngulo);
		World.Instance().RestoreInternalLightSettings(); // Para que se vean las texturas de los mapas de luz asociados a esta textura
	}


	void DesactivaVentanaDramatica () {
		m_bVentanaDramaticaActiva = false;
		// The info window sits under the view, so it is closed along with it.
		Globals.g_pJuego.GetGestorVentanasVisor().DesActivaVentanaDramatica();

		if ( m_bVentanaInfoPrismaticosActiva ) {
			DesactivaVentanaInfoPrismaticos();
		}
	}



	void ActivaVentanaInfoPrismaticos () {
		// The view must be open, because the info window is placed relative to its rectangle.
		if ( m_bVentanaDramaticaActiva ) {
			TRect RectVentanaDramatica = Globals.g_pJuego.GetGestorVentanasVisor().GetRectVentanaDramatica();
			// Sits one pixel left of the view and two below its bottom edge; a view at x=300,
			// y=200 with h=240 places it at (299, 442).
			m_pVentanaInfoPrismaticos.SetPos(RectVentanaDramatica.x - 1, RectVentanaDramatica.y + RectVentanaDramatica.h + 2);
			m_pVentanaInfoPrismaticos.SetBichoParaInfo(m_InfoCompActUsandoVD.u.InfoBicho.pTarget);
			Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz().InsertaHija(m_pVentanaInfoPrismaticos);
            BinocularsUI.Show(m_InfoCompActUsandoVD.u.InfoBicho.pTarget);
			m_bVentanaInfoPrismaticosActiva = true;
			// The flashed target is remembered separately, so closing later clears the flag on the
			// same creature even after the current competitor has changed.
			m_pTargetFlasheandoPorPrismaticos = m_InfoCompActUsandoVD.u.InfoBicho.pTarget;
			m_InfoCompActUsandoVD.u.InfoBicho.pTarget.PonFlagFlasheandoPorPrismaticos();
		}
	}


	/// <summary>
	/// Callers check m_bVentanaInfoPrismaticosActiva first, which guarantees the flashed target was
	/// set by ActivaVentanaInfoPrismaticos.
	/// </summary>
	void DesactivaVentanaInfoPrismaticos () {
		Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz().SacaHija(m_pVentanaInfoPrismaticos);
		m_bVentanaInfoPrismaticosActiva = false;
        BinocularsUI.Hide();
		m_pTargetFlasheandoPorPrismaticos.QuitaFlagFlasheandoPorPrismaticos();
		m_pTargetFlasheandoPorPrismaticos = null;
	}


	public void ClearBinoculars() {
		// Does not close anything itself; it sends a V_GUARDA_PRISMATICOS order to the active
		// sub-interface, and does nothing when no info window is showing or no sub-interface is
		// active.
		if(m_bVentanaInfoPrismaticosActiva) {
			CSubInterfaz pSubInterfazActivo = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
			if(pSubInterfazActivo != null) {
				TOrdenUsuario OrdenUsuario = new TOrdenUsuario();
				OrdenUsuario.RellenaValoresPorDefecto();
				OrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_GUARDA_PRISMATICOS;
				pSubInterfazActivo.MandaOrden(OrdenUsuario, false);
			}
		}
	}


	/// <summary>
	/// True only with a non-null target of a supported type whose handler leaves a non-null sector
	/// in pDescPos; the mask is set even when false is returned.
	/// </summary>
	public bool GetParamParaVDPorTransfer ( TDescriptorPosicion pDescPos, ref TAngulo pAngInclinacion, ref TAngulo pAngGiro, ref TipoMascaraVisor pTipoMascaraVisor ) {
		bool bOut = m_InfoCompActUsandoVD.u.InfoBicho.pTarget != null;
		bool bPrismaticos = m_InfoCompActUsandoVD.nUsoVD == CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_PRISMATICOS;

		pTipoMascaraVisor = (bPrismaticos ? TipoMascaraVisor.PRISMATICOS : TipoMascaraVisor.NONE);

		if ( bOut ) {
			switch ( m_InfoCompActUsandoVD.u.InfoBicho.pTarget.GetTipoBicho() ) {
				case TipoBicho.TPB_VENTANA:
					GetParametrosVentanaParaVentanaDramatica(m_InfoCompActUsandoVD.u.InfoBicho.pBicho, m_InfoCompActUsandoVD.u.InfoBicho.pTarget, pDescPos, ref pAngInclinacion, ref pAngGiro, bPrismaticos);
					break;
				case TipoBicho.TPB_PUERTA:
					GetParametrosPuertaParaVentanaDramatica(m_InfoCompActUsandoVD.u.InfoBicho.pBicho, m_InfoCompActUsandoVD.u.InfoBicho.pTarget, pDescPos, ref pAngInclinacion, ref pAngGiro);
					break;
				case TipoBicho.TPB_ESCALA:
				case TipoBicho.TPB_ESCALA_ENROLLABLE:
				case TipoBicho.TPB_ESCALA_SABANA:
					GetParametrosEscalaParaVentanaDramatica(m_InfoCompActUsandoVD.u.InfoBicho.pBicho, m_InfoCompActUsandoVD.u.InfoBicho.pTarget, pDescPos, ref pAngInclinacion, ref pAngGiro);
					break;
				case TipoBicho.TPB_ACCESOESCALA:
					GetParametrosAccesoEscalaParaVentanaDramatica(m_InfoCompActUsandoVD.u.InfoBicho.pBicho, m_InfoCompActUsandoVD.u.InfoBicho.pTarget, pDescPos, ref pAngInclinacion, ref pAngGiro);
					break;
				case TipoBicho.TPB_GANCHO:
					GetParametrosGanchoParaVentanaDramatica(m_InfoCompActUsandoVD.u.InfoBicho.pBicho, m_InfoCompActUsandoVD.u.InfoBicho.pTarget, pDescPos, ref pAngInclinacion, ref pAngGiro);
					break;
				default:
					bOut = false;
					break;
			}
		}

		// A handler that sets no sector leaves what the caller passed in, and this check decides
		// on that.
		bOut = bOut && pDescPos.pSector != null;

		return bOut;
	}


	/// <summary>
	/// Fills the position, yaw and inclination for a window transfer from the window's destination
	/// data.
	/// </summary>
	void GetParametrosVentanaParaVentanaDramatica ( CBicho pBicho, CBicho pTransfer, TDescriptorPosicion pDescPos, ref TAngulo pAngInclinacion, ref TAngulo pAngGiro, bool bPrismaticos ) {

		TInfoVentana pInfoVentana = (TInfoVentana) pTransfer.GetInfoEspecial();
		pDescPos.pSector = pInfoVentana.GetSectorDestino();
		pDescPos.Posicion = pInfoVentana.GetPosDestino();
		if ( bPrismaticos ) {
			TAngulo AngTmp;
			AngTmp = new TAngulo();
			// With binoculars the creature keeps its own facing, turned by the window's
			// destination angle minus its own angle: creature 30°, destination 90°, window 80°
			// give a yaw of 40° before conversion.
			AngTmp.SetResta(pInfoVentana.GetAnguloDestino(), pTransfer.GetAngulo());
			pDescPos.Posicion.z += Z_EN_VENTANA;
			pAngGiro.SetSuma(pBicho.GetAngulo(), AngTmp);
			pAngInclinacion.Set(INCL_VENTANA_DRAMATICA_PRISMATICOS);
		}
		else {
			// Without binoculars the view looks back along the destination angle; a destination of
			// 90° gives 270°.
			pAngGiro.SetSuma(TAngulo.c_180_Ang, pInfoVentana.GetAnguloDestino());
			pDescPos.Posicion.z += Z_EN_VENTANA;
			pAngInclinacion.Set(INCL_VENTANA_DRAMATICA);
		}
		// Every handler ends by converting the world angle into the visor's angle convention.
		pAngGiro.Set(Misc.AnguloDeMundoAAnguloDeVisor(pAngGiro));

	}


	/// <summary>
	/// Same scheme as a window without binoculars, but raised by Z_EN_PUERTA.
	/// </summary>
	void GetParametrosPuertaParaVentanaDramatica ( CBicho pBicho, CBicho pTransfer, TDescriptorPosicion pDescPos, ref TAngulo pAngInclinacion, ref TAngulo pAngGiro ) {
		TInfoPuerta pInfoPuerta = (TInfoPuerta) pTransfer.GetInfoEspecial();
		pAngGiro.SetSuma(TAngulo.c_180_Ang, pInfoPuerta.GetAnguloDestino());
		pAngGiro.Set(Misc.AnguloDeMundoAAnguloDeVisor(pAngGiro));
		pDescPos.pSector = pInfoPuerta.GetSectorDestino();
		pDescPos.Posicion = pInfoPuerta.GetPosDestino();
		pAngInclinacion.Set(INCL_VENTANA_DRAMATICA);
		pDescPos.Posicion.z += Z_EN_PUERTA;
	}


	void GetParametrosEscalaParaVentanaDramatica ( CBicho pBicho, CBicho pTransfer, TDescriptorPosicion pDescPos, ref TAngulo pAngInclinacion, ref TAngulo pAngGiro ) {
		TInfoEscala pInfoEscala = (TInfoEscala) pTransfer.GetInfoEspecial();

		// A fixed ladder uses its climb angle and the point and sector on the other scenario; the
		// rollable and sheet ladders use the window they hang from.
		switch ( pTransfer.GetTipoBicho() ) {
			case TipoBicho.TPB_ESCALA:
				pAngGiro.SetSuma(TAngulo.c_180_Ang, pInfoEscala.GetAnguloSubida());
				pAngGiro.Set(Misc.AnguloDeMundoAAnguloDeVisor(pAngGiro));
				pDescPos.pSector = pInfoEscala.GetSectorSubidaOtroEscenario();
				pDescPos.Posicion = pInfoEscala.GetPuntoSubida();
				break;
			case TipoBicho.TPB_ESCALA_ENROLLABLE:
			case TipoBicho.TPB_ESCALA_SABANA:
			// With no such window, sector and position stay as passed in, but the inclination and
			// the height offset below are still applied.
			if ( pInfoEscala.GetVentanaDesdeLaCualEstaDesplegada() != null ) {
					pAngGiro.SetSuma(TAngulo.c_180_Ang, pInfoEscala.GetVentanaDesdeLaCualEstaDesplegada().GetAngulo());
					pAngGiro.Set(Misc.AnguloDeMundoAAnguloDeVisor(pAngGiro));
					pDescPos.pSector = pInfoEscala.GetVentanaDesdeLaCualEstaDesplegada().GetSector();
					pDescPos.Posicion = pInfoEscala.GetVentanaDesdeLaCualEstaDesplegada().GetPos();
				}
				break;
		}
		pAngInclinacion.Set(INCL_VENTANA_DRAMATICA);
		pDescPos.Posicion.z += Z_EN_ESCALA;
	}


	/// <summary>
	/// Fills the view for a ladder access from the ladder it refers to.
	/// </summary>
	void GetParametrosAccesoEscalaParaVentanaDramatica ( CBicho pBicho, CBicho pTransfer, TDescriptorPosicion pDescPos, ref TAngulo pAngInclinacion, ref TAngulo pAngGiro ) {
		TInfoAccesoEscala pInfoAccesoEscala = (TInfoAccesoEscala) pTransfer.GetInfoEspecial();
		TInfoEscala pInfoEscala = (TInfoEscala) pInfoAccesoEscala.GetEscala().GetInfoEspecial();
		// Unlike the other handlers, the yaw is the climb angle itself, without adding 180°.
		pAngGiro.Set(pInfoEscala.GetAnguloSubida());
		pAngGiro.Set(Misc.AnguloDeMundoAAnguloDeVisor(pAngGiro));
		pDescPos.pSector = pInfoEscala.GetSectorBajo(true);
		pDescPos.Posicion = pInfoEscala.GetPuntoBajo();
		pAngInclinacion.SetGrados(90);
		// The high point's z is added to the low point's z: low z 0 and high z 300 put the camera
		// at 300, with the inclination at 90 degrees.
		pDescPos.Posicion.z += pInfoEscala.GetPuntoAlto().z;
	}


	void GetParametrosGanchoParaVentanaDramatica ( CBicho pBicho, CBicho pTransfer, TDescriptorPosicion pDescPos, ref TAngulo pAngInclinacion, ref TAngulo pAngGiro ) {
		TInfoGancho pInfoGancho = (TInfoGancho) pTransfer.GetInfoEspecial();
		// Only a hook hanging from a window whose GetHermano is non-null yields parameters;
		// otherwise nothing is written.
		if ( pInfoGancho.EstaColgadoAVentana() ) {
			CBicho pVentana = ((TInfoVentana)pInfoGancho.GetVentanaALaQueEstaColgado().GetInfoEspecial()).GetHermano();
			if ( pVentana != null ) {
				pAngGiro.SetSuma(TAngulo.c_180_Ang, pVentana.GetAngulo());
				pAngGiro.Set(Misc.AnguloDeMundoAAnguloDeVisor(pAngGiro));
				pDescPos.pSector = pVentana.GetSector();
				pDescPos.Posicion = pVentana.GetPos();
				pAngInclinacion.Set(INCL_VENTANA_DRAMATICA);
				pDescPos.Posicion.z += Z_EN_VENTANA;
			}
		}
	}


	/// <summary>
	/// Always returns true; the position comes from the creature, or from the habitacle containing
	/// it, when there is one.
	/// </summary>
	bool GetParamParaVDEnfocandoABicho ( TDescriptorPosicion pDescPos, ref TAngulo pAngInclinacion, ref TAngulo pAngGiro, ref TipoMascaraVisor pTipoMascaraVisor ) {

		pDescPos.CopyFrom(m_InfoCompActUsandoVD.u.InfoBicho.pBicho.GetpDescPos());

		if ( m_InfoCompActUsandoVD.u.InfoBicho.pBicho.GetBichoHabitaculoEnElQueEsta() != null ) {
			pDescPos.CopyFrom(m_InfoCompActUsandoVD.u.InfoBicho.pBicho.GetBichoHabitaculoEnElQueEsta().GetpDescPos());
		}

		pTipoMascaraVisor = TipoMascaraVisor.NONE;
		pAngInclinacion.CopyFrom(INCL_ENFOCANDO_A_BICHO);
		// The starting yaw is the creature's angle minus ANGULO_RESPECTO_A_BICHO_ENFOCANDO, and
		// the starting inclination is INCL_ENFOCANDO_A_BICHO; the 2D or 3D scenario helper then
		// adjusts both.
		pAngGiro.SetResta(m_InfoCompActUsandoVD.u.InfoBicho.pBicho.GetAngulo(), ANGULO_RESPECTO_A_BICHO_ENFOCANDO);
		pAngGiro.CopyFrom(Misc.AnguloDeMundoAAnguloDeVisor(pAngGiro));

		// Dereferences pSector, so the creature's descriptor must have a sector.
		if ( Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(pDescPos.pSector.GetIndiceEscenario()) != null ) {
			Misc.SeleccionaGiroEInclinacionDesdeDondeSeVeLaPosicionEnEscenario2D(pDescPos, ref pAngGiro, ref pAngInclinacion);
		}
		else {
			Misc.SeleccionaGiroEInclinacionDesdeDondeSeVeLaPosicionEnEscenario3D(pDescPos, pAngGiro, pAngInclinacion, ref pAngGiro, ref pAngInclinacion);
		}

		return true;
	}


	/// <summary>
	/// Always returns true. A real soldier is viewed at its position raised by its collision
	/// height, and a dummy at the dummy's position raised by
	/// OFFSET_Z_MIRANDO_DUMMY_CON_PRISMATICOS.
	/// </summary>
	bool GetParamParaActivarVDMirandoAlemanConPrismaticos ( TDescriptorPosicion pDescPos, ref TAngulo pAngInclinacion, ref TAngulo pAngGiro, ref TipoMascaraVisor pTipoMascaraVisor ) {
		if ( m_InfoCompActUsandoVD.nUsoVD == CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_SOLDADO_CON_PRISMATICOS ) { // Soldado Real
			pDescPos.CopyFrom(m_InfoCompActUsandoVD.u.InfoBicho.pTarget.GetpDescPos());
			pDescPos.Posicion.z += m_InfoCompActUsandoVD.u.InfoBicho.pTarget.GetVolColision().GetAltura();
		}
		else { // Dummy
			pDescPos.CopyFrom(m_InfoCompActUsandoVD.u.InfoBicho.pTarget.GetDummy().GetDescPos());
			pDescPos.Posicion.z += OFFSET_Z_MIRANDO_DUMMY_CON_PRISMATICOS;
		}

		// The caller passes the stored angle fields by ref, so these assignments replace them with
		// the selected visor's current angles.
		pAngGiro = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetGiro();

		/* No toca esta parte para que no se produzca una acumulación por un mismo error de giro
		Para que la cámara no vaya girándose poco a poco cuando se usan los prismáticos cerca de una esquina los ángulos TAngulo se reinician cada vez que se activa la VD */
		pAngInclinacion = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetInclinacion();

		pTipoMascaraVisor = TipoMascaraVisor.PRISMATICOS;

		return true;
	}


	/// <summary>
	/// Same target position as on activation; it runs every frame while the binoculars view is
	/// open.
	/// </summary>
	bool GetParamParaActualizarVDMirandoAlemanConPrismaticos ( TDescriptorPosicion pDescPos, ref TAngulo pAngInclinacion, ref TAngulo pAngGiro ) {
		if ( m_InfoCompActUsandoVD.nUsoVD == CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_SOLDADO_CON_PRISMATICOS ) { // Soldado Real
			pDescPos.CopyFrom(m_InfoCompActUsandoVD.u.InfoBicho.pTarget.GetpDescPos());
			pDescPos.Posicion.z += m_InfoCompActUsandoVD.u.InfoBicho.pTarget.GetVolColision().GetAltura();
		}
		else { // Dummy
			pDescPos.CopyFrom(m_InfoCompActUsandoVD.u.InfoBicho.pTarget.GetDummy().GetDescPos());
			pDescPos.Posicion.z += OFFSET_Z_MIRANDO_DUMMY_CON_PRISMATICOS;
		}

		// As called from the update, pAngGiro and pAngInclinacion are the stored fields
		// themselves, so the angles stay as they were set when the view opened.
		pAngGiro.CopyFrom(m_AngUltGiro_Prismaticos);
		/* No toca esta parte para que no se produzca una acumulación por un mismo error de giro
		Para que la cámara no vaya girándose poco a poco cuando se usan los prismáticos cerca de una esquina los ángulos TAngulo se reinician cada vez que se activa la VD */
		pAngInclinacion.CopyFrom(m_AngUltIncl_Prismaticos);

		return true;
	}


	int MiSav ( ISavRW _pRW ) {
		// On load a fresh info window is created, and it is shown again if it was showing when
		// saved.
		if ( _pRW.IsReading() ) {
			m_pVentanaInfoPrismaticos = new CVentanaInfoPrismaticos();
			m_pVentanaInfoPrismaticos.Init(PESO_VENTANA_INFO_PRISMATICOS);
			if ( m_bVentanaInfoPrismaticosActiva ) {
				ActivaVentanaInfoPrismaticos();
			}
		}
		return 0;
	}




	/// <summary>
	/// A copy of the chosen head rather than the list node, so it stays usable after the entry
	/// leaves the queue; id -1 means no user.
	/// </summary>
	CGestorVentanaDramatica.TInfoCompetidor m_InfoCompActUsandoVD = new CGestorVentanaDramatica.TInfoCompetidor();
	/// <summary>
	/// Last frame's choice, compared by id to detect a change of competitor.
	/// </summary>
	CGestorVentanaDramatica.TInfoCompetidor m_InfoCompAntUsandoVD = new CGestorVentanaDramatica.TInfoCompetidor();
	/// <summary>
	/// Pending requests; the head is the one used, and front insertion preempts the current user.
	/// </summary>
	CLinkedList<CGestorVentanaDramatica.TInfoCompetidor> m_ListaCompetidoresVD = new CLinkedList<CGestorVentanaDramatica.TInfoCompetidor>();
	/// <summary>
	/// Shared by all queue walks; a walk runs from Set to End and must not run inside another.
	/// </summary>
	private CLinkedListIterator<CGestorVentanaDramatica.TInfoCompetidor> m_TInfoCompetidor_Iter = new CLinkedListIterator<CGestorVentanaDramatica.TInfoCompetidor>();
	private bool m_bOk;




	/// <summary>
	/// Mirrors whether the visor's view is open; it is set only in ActivaVentanaDramatica and
	/// cleared only in DesactivaVentanaDramatica and BorraVars.
	/// </summary>
	bool m_bVentanaDramaticaActiva;
	/// <summary>
	/// Created by Init and by MiSav on load, and attached to the root window only while
	/// m_bVentanaInfoPrismaticosActiva is true.
	/// </summary>
	CVentanaInfoPrismaticos m_pVentanaInfoPrismaticos;
	bool m_bVentanaInfoPrismaticosActiva;
	CBicho m_pTargetFlasheandoPorPrismaticos;
	/// <summary>
	/// Next id to hand out; it is saved, so ids keep increasing across a reload.
	/// </summary>
	int m_iNumSiguienteInfoCompetidor;




	/// <summary>
	/// Binoculars angles taken from the selected visor when the view opens and reused on every
	/// later frame.
	/// </summary>
	TAngulo m_AngUltIncl_Prismaticos;
	TAngulo m_AngUltGiro_Prismaticos;


	/// <summary>
	/// Zoom for every use except a point request, which supplies its own.
	/// </summary>
	const float ZOOM_VENTANA_DRAMATICA = 1.0f;
    const float Z_EN_VENTANA_PRISMATICOS = 80.0f;
    const float Z_EN_VENTANA = 60.0f;
    const float Z_EN_PUERTA = 60.0f;
    const float Z_EN_ESCALA = 60.0f;
    /// <summary>
    /// Passed to the info window's Init both in Init and when loading.
    /// </summary>
    const int PESO_VENTANA_INFO_PRISMATICOS = 100;
	const float OFFSET_Z_MIRANDO_DUMMY_CON_PRISMATICOS = 25.0f;

	static readonly TAngulo INCL_VENTANA_DRAMATICA = TAngulo.c_10_Ang;
	static readonly TAngulo INCL_VENTANA_DRAMATICA_PRISMATICOS = TAngulo.MakeAnguloGrados(5.0f);
	static readonly TAngulo INCL_ENFOCANDO_A_BICHO = TAngulo.c_45_Ang;
	static readonly TAngulo ANGULO_RESPECTO_A_BICHO_ENFOCANDO = TAngulo.c_ZeroAng;








	/// <summary>
	/// Saved as a byte and read back by numeric value, so values must stay under 256 and keep their
	/// order for saved data to load correctly.
	/// </summary>
	public enum TUsoVD : int {
		UVD_NULO = 0,
		UVD_MIRAR_POR_TRANSFER_PRISMATICOS,
		UVD_MIRAR_POR_TRANSFER_COTILLEO,
		UVD_MIRAR_POR_TRANSFER_APUNTO,
		UVD_MIRAR_POR_TRANSFER_APUNTO_A_DISTANCIA,
		UVD_VERME_POR_HERIDO,
		UVD_MIRAR_SOLDADO_CON_PRISMATICOS,
		UVD_MIRAR_DUMMY_SOLDADO_CON_PRISMATICOS,
		UVD_MIRAR_PUNTO
	}



	/// <summary>
	/// Creature, sub-interface and target of a request; the target is used only by the transfer and
	/// binoculars uses.
	/// </summary>
	private class TInfoBicho {
		public CBicho pBicho;
		public CSubInterfaz pSubInterfaz;
		public CBicho pTarget;

		public int Serialise ( ISavRW _pRW ) {
			// Creature and target go through savPtr, while the sub-interface is saved by token in
			// MiSav.
			pBicho = _pRW.savPtr(pBicho);
			pTarget = _pRW.savPtr(pTarget);
			MiSav(_pRW);
			return 0;
		}

		public void CopyFrom ( CGestorVentanaDramatica.TInfoBicho aSrc ) {
			pBicho = aSrc.pBicho;
			pSubInterfaz = aSrc.pSubInterfaz;
			pTarget = aSrc.pTarget;
		}

		public void BorraVars() {
			pBicho = null;
			pSubInterfaz = null;
			pTarget = null;
		}

		public int MiSav ( ISavRW _pRW ) {
			// Writes the sub-interface's token, or an empty string when there is none; on load an
			// empty token leaves pSubInterfaz null.
			string sToken = (_pRW.IsWriting() && pSubInterfaz != null ? pSubInterfaz.GetTokenString() : "");
			sToken = _pRW.savStandardSerialise(sToken);
			if ( _pRW.IsReading() ) {
				pSubInterfaz = null;
				if ( sToken.Length > 0 ) {
					pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorToken(sToken);
				}
			}

			return 0;
		}
	}


	/// <summary>
	/// Both halves always exist and are always copied; bEsInfoBicho decides which one is meaningful
	/// and which one is saved.
	/// </summary>
	private class TipoUnion {
		public void CopyFrom ( CGestorVentanaDramatica.TipoUnion aSrc ) {
			InfoBicho.CopyFrom(aSrc.InfoBicho);
			InfoPos.CopyFrom(aSrc.InfoPos);
		}

		public CGestorVentanaDramatica.TInfoBicho InfoBicho = new CGestorVentanaDramatica.TInfoBicho();
		public TInfoPosDramatica InfoPos = new TInfoPosDramatica();
	}


	/// <summary>
	/// One request in the queue, and also the type of the current and previous slots.
	/// </summary>
	private class TInfoCompetidor : ISavRWSerialise {
		public CGestorVentanaDramatica.TUsoVD nUsoVD;
		public int iNumCompetidor;
		public bool bEsInfoBicho;
		public CGestorVentanaDramatica.TipoUnion u = new CGestorVentanaDramatica.TipoUnion();


		public TInfoCompetidor () {}

		/// <summary>
		/// Requests are queued as copies, so the queue never shares an instance with a caller or
		/// with the slots.
		/// </summary>
		public TInfoCompetidor ( CGestorVentanaDramatica.TInfoCompetidor aSrc ) {
			CopyFrom(aSrc);
		}


		public int Serialise ( ISavRW _pRW ) {
			// The use is written as a byte; see the rule on TUsoVD.
			nUsoVD = (CGestorVentanaDramatica.TUsoVD) _pRW.savType((byte)nUsoVD);
			iNumCompetidor = _pRW.savType(iNumCompetidor);
			bEsInfoBicho = _pRW.savType(bEsInfoBicho);
			MiSav(_pRW);
			return 0;
		}

		public void CopyFrom ( CGestorVentanaDramatica.TInfoCompetidor aSrc ) {
			nUsoVD = aSrc.nUsoVD;
			iNumCompetidor = aSrc.iNumCompetidor;
			bEsInfoBicho = aSrc.bEsInfoBicho;
			u.CopyFrom(aSrc.u);
		}

		/// <summary>
		/// Resets to the empty state, with id -1 and UVD_NULO, which EscogeCompetidorQueLaUsara and
		/// the id comparisons read as no user.
		/// </summary>
		public void BorraVars () {
			nUsoVD = CGestorVentanaDramatica.TUsoVD.UVD_NULO;
			iNumCompetidor = -1;
			bEsInfoBicho = false;
			u.InfoBicho.BorraVars();
			u.InfoPos.BorraVars();
		}


		int MiSav ( ISavRW _pRW ) {
			// Only the half chosen by bEsInfoBicho is saved, so on load the other half keeps its
			// default values.
			if ( bEsInfoBicho ) {
				u.InfoBicho.Serialise(_pRW);
			}
			else {
				u.InfoPos.Serialise(_pRW);
			}

			return 0;
		}
	}
}
