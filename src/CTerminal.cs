/*
 * Builds and runs the game's on-screen terminal controls, grouped under 13 owners, each with its
 * own list of plain controls and of multi controls. Init loads the interface description file and
 * builds owner 0's resident controls from its tables. It also loads the button bitmap data and
 * then activates owner 0. Input, messages, availability changes and state tables are routed to one
 * owner's controls, and visible updates are pushed only while that owner is active. Per-owner
 * multi-control locks and selections live here so they can be saved, then restored by
 * NotificaFinCarga after it unloads the description. With the console interface, creation and
 * display go through a separate path of dock objects.
 */
using System.Collections.Generic;
using System.Globalization;

public class CTerminal {
	/// <summary>
	/// Set only when Init finishes with every resident control created. End uses it to decide
	/// whether there is anything to release.
	/// </summary>
	private bool			m_bOk							;
	private bool			m_bTrazasContornosPoligonalesControlesTerminal;
	/// <summary>
	/// Library loaded from FONDOITEMS.GRL during Init. It stays null if loading fails, which does
	/// not make Init fail; GetGRL hands it out as is.
	/// </summary>
	private CGraphicsResourceLibrary m_pGRLFondosItems				;
	private CSupraInterfaz	m_pSupraInterfaz				;
	/// <summary>
	/// Last mode passed to EntraEnModoVideo. AbandonaModoVideoActual hands it to every control
	/// before a new mode replaces it.
	/// </summary>
	private TVideoMode		m_VideoModeActual				;
	private bool			m_bDrawTerminal					;
	private bool			m_bNoDrawTerminalSobreTodo		;
	private CMsb			m_pmsbInterfaz					;
	private CInfoCMsb		        m_pInfoMsb					;
	/// <summary>
	/// One entry per BOTONES block that has an INFOBOTON key and a sequence list, filled by
	/// CargaInfoBmpsBotones.
	/// </summary>
	private CDynamicSet<TInfoBmpsBotones>  m_ListaBmpsBotones		= new CDynamicSet<TInfoBmpsBotones>();
	/// <summary>
	/// Indexed by owner, 0 to 12. Init allocates each list and LiberaVars sets them back to null.
	/// </summary>
	private CDynamicSet<CControlTerminal>[]        m_ListaControles		= new CDynamicSet<CControlTerminal>[13];
	private CDynamicSet<CControlTerminalMulti>[]   m_ListaControlesMulti	= new CDynamicSet<CControlTerminalMulti>[13];
	/// <summary>
	/// Whether each owner is active. Controls of an inactive owner keep their state changes but are
	/// not redrawn until ActivaDesactivaDueno activates the owner again.
	/// </summary>
	private bool[]		m_ListaDuenosActivos			= new bool[13 ];
	/// <summary>
	/// Per-owner lock holding the id of the control that currently owns multi interaction, or
	/// ELEM_NULO when free.
	/// </summary>
	private IdElem.Val[]                      m_aIdElemMultiLock				= new IdElem.Val[13 ];
	/// <summary>
	/// Selection table indexed [owner][id of the multi control], holding the id of the selected
	/// control. Multi control ids must therefore stay below 166 to fit the second dimension.
	/// </summary>
	private IdElem.Val[][]                      m_aIdSelecMulti					= Arrays.NewArray<IdElem.Val>(13, 166);

							// Dock Consola
	private CDockCarasConsolas			m_pDockCarasConsolas;
	private CDockCursoresConsolas   m_pDockCursoresConsolas;
	private CDockItemsConsolas		m_pDockItemsConsolas;
	private CDockCursoresConsolas   m_pDockCursorConsolas;
	private CDockItemsConsolas		m_pDockItemSeleccionadoConsolas;
    /// <summary>
    /// Collects the ids of the first four slots of the multi-control list for the owner of the
    /// currently active sub-interface. Empty slots are skipped, so the result can hold fewer than
    /// four ids.
    /// </summary>
    public List<IdElem.Val> GetCurrentSelectedItems() {
        List<IdElem.Val> items = new List<IdElem.Val>();
        for (int i = 0; i < 4; i++) {
            // The slot index reads the set's raw element array directly, not up to its count, so
            // any null slot is caught by the check below.
            CControlTerminalMulti control = m_ListaControlesMulti[Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetDueno()].m_paElementos[i];
            if (control == null) continue;
            items.Add(control.GetAutoGestiona().IdElem);
        }
        return items;
    }

	public CTerminal() {
		m_bOk = false;
	}

    /// <summary>
    /// Returns 0 on success and 1 on failure. It resets the object first, so calling it again
    /// rebuilds everything from scratch.
    /// </summary>
    public int Init(CSupraInterfaz pSupraInterfaz) {
        // End releases the lists only if the previous Init succeeded. BorraVars then resets the
        // flags, locks and selection table to their defaults.
        End();
        BorraVars();

        m_pSupraInterfaz = pSupraInterfaz;

        for ( int iDueno = 0; iDueno < 13; iDueno++ ) {
			m_ListaControles[ iDueno ] = new CDynamicSet<CControlTerminal>();
			m_ListaControlesMulti[ iDueno ] = new CDynamicSet<CControlTerminalMulti>();
		}

        // BorraVars has just cleared this reference, so the description file is reloaded on every
        // Init.
        if ( m_pmsbInterfaz == null )
        {
            string cPath = string.Format(CultureInfo.InvariantCulture, "{0}{1}", "DATA\\INTERFAZ\\", "INTERFAZ.MSB");
            m_pInfoMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(cPath, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE, null);

            if ( m_pInfoMsb != null ) {
				m_pmsbInterfaz = m_pInfoMsb.GetMsb();
			}
		}
		CargaInfoBmpsBotones();

		// Se inician los controles "residentes"
		int iReturn;

		// The resident controls are created for owner 0 in this fixed order, and the chain stops
		// at the first nonzero result. The public CreaControl returns 1 only when the description
		// is not loaded; when an element is not found or its control fails to build, it still
		// returns 0.
		iReturn = CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_LIBRETA);
		if (iReturn == 0) {
			iReturn = CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_OJO);
		}
		if (iReturn == 0) {
			iReturn = CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_CAMARA);
		}
        if ( iReturn == 0 ) {
			iReturn = CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_MAPA);
		}
		if (iReturn == 0) {
			iReturn = CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_SCROLLCARASIZDA);
		}
		if (iReturn == 0) {
			iReturn = CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_SCROLLCARASDCHA);
		}
		if (iReturn == 0) {
			iReturn = CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_CARASELECCIONADA);
		}
		if (iReturn == 0) {
			iReturn = CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_FONDO_CARAS);
		}
		if (iReturn == 0) {
			iReturn = CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_FONDO_OJO);
		}
		if (iReturn == 0) {
			iReturn = CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_FONDO_BARRA);
		}
		if (iReturn == 0) {
			iReturn = CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_CUADERNO);
		}
		if (iReturn == 0) {
			iReturn = CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_INTERROGACION);
		}
		if (iReturn == 0) {
			iReturn = CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_CAMINO);
		}
		if (iReturn == 0) {
			iReturn = CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_COLECCIONARIO);
		}
		if (iReturn == 0) {
			iReturn = CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_FONDO_CAMINO);
		}
		if (iReturn == 0) {
			iReturn = CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_FONDO_COLECCIONARIO);
		}

		// The background library is tried only when every resident control was requested without
		// error.
		if (iReturn == 0) {
			m_pGRLFondosItems = new CGraphicsResourceLibrary();
			if ( m_pGRLFondosItems == null || m_pGRLFondosItems.Init("DATA\\INTERFAZ\\FONDOITEMS.GRL") != 0 ) {
				m_pGRLFondosItems = null;
			}
		}

		// Se inician los estados de los controles conocidos
		ProcesaTablaEstadoControles(0, null, 0);

        {
			// Los activo para recibir las primeras notificaciones
			ActivaDesactivaDueno(0, true);

			// On failure the control lists are set to null, and IsOk then makes Init return 1.
			if ( iReturn == 0 ) {
				m_bOk = true;
			} else {
				LiberaVars();
			}
		}

		if (!IsOk()) {
			return 1;
		}
		return 0;
    }

    /// <summary>
    /// When reading, Init runs first, so the object is rebuilt before the saved values overwrite
    /// its defaults. It always returns 0.
    /// </summary>
    public int SavEx(ISavRW _pRW, CSupraInterfaz pSupraInterfaz) {
        if (_pRW.IsReading()) {                   // Si estoy cargando, hay que limpiar las variables ...
            Init(pSupraInterfaz);                    // Para que no se use una CTerminal no inicializada
        }

        // Reading and writing go through the same fixed order: the 13 owner locks, then 13 × 166 =
        // 2158 selection entries, each cast through byte. Every id value must therefore fit in a
        // byte to round-trip.
        for (int i = 0; i < m_aIdElemMultiLock.Length; i++) {
            m_aIdElemMultiLock[i] = (IdElem.Val) _pRW.savType((byte) m_aIdElemMultiLock[i]);
        }

        for (int iDueno = 0; iDueno < 13; iDueno++) {
            for (int i = 0; i < 166; i++) {
                m_aIdSelecMulti[iDueno][i] = (IdElem.Val) _pRW.savType((byte)m_aIdSelecMulti[iDueno][i]);
            }        
        }
        return 0;
    }

    /// <summary>
    /// Idempotent, because the release happens only while m_bOk is set.
    /// </summary>
    public void End() {
		if (m_bOk) {
			LiberaVars();
			m_bOk = false;
		}
	}

	public bool IsOk() {
		return m_bOk;
	}

    /// <summary>
    /// Builds every control listed in the DUENOS entry at position idTabla for owner iDueno. It
    /// returns 1 when the description or that entry is missing; otherwise it returns
    /// CreaListaControles' result.
    /// </summary>
    public int CreaControles(int iDueno, int idTabla) {
        int iReturn = 0;

        CMsb pmsbDuenos = null; if (m_pmsbInterfaz != null) pmsbDuenos = m_pmsbInterfaz.FindKey("DUENOS");
        CMsb pmsbDueno = null; if (pmsbDuenos != null) pmsbDueno = pmsbDuenos.GetByIndex(idTabla);

        if ((pmsbDuenos != null) && (pmsbDueno != null)) {
            iReturn = CreaListaControles(iDueno, idTabla, pmsbDueno);
        } else {
            iReturn = 1;
        }
        return iReturn;
    }

    /// <summary>
    /// Finds the description entry for IdElem in table idTabla and creates it on the console path
    /// or the normal path. A missing entry is silently skipped with a result of 0.
    /// </summary>
    public int CreaControl(int iDueno, ElementTable idTabla, IdElem.Val IdElem) {
        int iReturn = 0;
        if ( m_pmsbInterfaz != null ) {
			CMsb pmsbElem = FindMsbOfControl(iDueno, idTabla, IdElem);
			if ( pmsbElem != null ) {
				// On the console path no CControlTerminal is built or inserted, so FindControl
				// will not see this element afterwards.
				if ( Globals.g_pGestorAplicacion.UsaInterfazConsolas() ) {
					CreaControlConsolas(pmsbElem);
				} else {
					CreaControl(iDueno,idTabla,pmsbElem);
				}
			}
		} else {
			iReturn = 1;
		}
        return iReturn;
    }

    /// <summary>
    /// The old mode is left before the new one is entered, so controls receive the previous sizes
    /// in AbandonaModoVideo. Only the X and Y sizes are copied from the new mode.
    /// </summary>
    public void NotificaCambioModoVideo(GE_TVideoMode pModoVideo) {
        AbandonaModoVideoActual();
        TVideoMode vidmode = default(TVideoMode);
        vidmode.uSizeX = pModoVideo.uSizeX;
        vidmode.uSizeY = pModoVideo.uSizeY;
        EntraEnModoVideo(vidmode);
    }

    /// <summary>
    /// Records the owner's active flag. It then either recomputes each control's visibility from
    /// its own state or forces every control invisible without changing that state. Owners of 13 or
    /// more are ignored.
    /// </summary>
    public void ActivaDesactivaDueno(int iDueno, bool bActiva) {
        if ( iDueno >= 13 ) {
			return;
		}
		m_ListaDuenosActivos[ iDueno ] = bActiva;

		CControlTerminal[] paElementos = m_ListaControles[ iDueno ].m_paElementos;
		int iNumElementos = m_ListaControles[ iDueno ].Cuenta();
		for ( int i = 0; i < iNumElementos; i++ ) {
			CControlTerminal pElemento = paElementos[ i ];

			if ( bActiva ) {
				pElemento.UpdateVisible();
			} else {
				pElemento.SetInvisible();
			}
		}
    }

    /// <summary>
    /// Applies each entry of paEstadoControl, in array order, to every control of the owner that
    /// does not manage itself. Controls are redrawn only if the owner is active. With iLen 0, as in
    /// Init, no parameters are set.
    /// </summary>
    public void ProcesaTablaEstadoControles(int iDueno, TEstadoControl[] paEstadoControl, int iLen) {
        if ( iDueno >= 13 ) {
            return;
        }
        
        CControlTerminal[] paElementos = m_ListaControles[ iDueno ].m_paElementos;
        int iNumElementos = m_ListaControles[ iDueno ].Cuenta();
        for ( int i = 0; i < iNumElementos; i++ ) {
            CControlTerminal pElemento = paElementos[ i ];
            // Self-managing controls skip the table but are still refreshed below.
            if ( !pElemento.Autogestiona() ) {
                for ( int j = 0; j < iLen; j++ ) {
                    pElemento.SetParam(paEstadoControl[j]);
                }
            }
            
            // Si está activo el dueño los actualizo directamente

            if ( m_ListaDuenosActivos[ iDueno ] ) {
                pElemento.UpdateVisible();
            }
        }
    }

    /// <summary>
    /// Shows or hides every control in group iGrupo across all 13 owners. Only controls of active
    /// owners are redrawn now; the rest pick up the change when their owner is activated.
    /// </summary>
    public void MuestraOculta(int iGrupo, bool bMuestra) {
        for ( int iDueno = 0; iDueno < 13; iDueno++ ) {
			CControlTerminal[] paElementos = m_ListaControles[ iDueno ].m_paElementos;
			int iNumElementos = m_ListaControles[ iDueno ].Cuenta();
			for ( int i=0; i < iNumElementos; i++) {
				CControlTerminal pElemento = paElementos[ i ];
				if ( pElemento.GetGrupo() == iGrupo ) {
					pElemento.MuestraOculta(bMuestra);
					if ( m_ListaDuenosActivos[ iDueno ] ) {
						pElemento.UpdateVisible();
					}
				}
			}
		}
    }

    /// <summary>
    /// For each active owner, every available and unblocked control whose key matches the event is
    /// handled. Several controls can respond to one event.
    /// </summary>
    public void EvJVKey_Input(TEvInput pEvInput) {
        for ( int iDueno = 0; iDueno < 13; iDueno++ ) {
			if ( m_ListaDuenosActivos[ iDueno ] ) {
				// Los controles
				CControlTerminal[] paElementos = m_ListaControles[ iDueno ].m_paElementos;
				int iNumElementos = m_ListaControles[ iDueno ].Cuenta();
				for ( int i = 0; i < iNumElementos; i++ ) {
					// The supra interface is notified first; then every multi control of the same
					// owner that contains this control is told about the click.
					CControlTerminal pElemento = paElementos[ i ];
					// El control está activo?
					if ( pElemento.GetDisponible() && !pElemento.GetBloqueado() ) {
						// Hay un click
						if ( CMapeadorInput.EvInputEsJVKey( pEvInput, pElemento.GetJVKey() ) ) {
							// hay que informar a supra de la acción sobre ceste control
							NotificaLeftClick(iDueno, pElemento.GetIdElem());

							// Le pregunto a los MultiControles si el pElemento forma parte de ellos...
							CControlTerminalMulti[] paMultiElementos = m_ListaControlesMulti[ iDueno ].m_paElementos;
							int iNumMultiElementos = m_ListaControlesMulti[ iDueno ].Cuenta();
							for ( int j = 0; j < iNumMultiElementos; j++ ) {
								CControlTerminalMulti pMultiElemento = paMultiElementos[ j ];
								if ( pMultiElemento.GetTePerteneceElControlTerminal( pElemento ) ) {
									pMultiElemento.NotificaClickLeftFromControl( pElemento );
								}
							}
						}
					}
				}
			}
		}
    }

    /// <summary>
    /// Delivers the message to every control of the owner whose id matches, not only the first one.
    /// The message number is passed on as uint.
    /// </summary>
    public void MandaMensaje(int iDueno, IdElem.Val IdElem, int iMensaje, object objParam) {
        if ( iDueno >= 13 ) {
			return;
		}
		CControlTerminal[] paElementos = m_ListaControles[ iDueno ].m_paElementos;
		int iNumElementos = m_ListaControles[ iDueno ].Cuenta();
		for ( int i = 0; i < iNumElementos; i++ ) {
			CControlTerminal pElemento = paElementos[ i ];
			if ( pElemento.GetIdElem() == IdElem ) {
                pElemento.RecibeMensaje((uint)iMensaje,objParam);
			}
		}
    }

    /// <summary>
    /// Call once loading has finished. It enters the video mode from the preferences, then unloads
    /// the description, after which the FindMsbOf methods return null and CreaControl returns 1.
    /// </summary>
    public void NotificaFinCarga() {
        TVideoMode pVideoMode = Globals.g_pPreferencias.GetVideoMode();
        EntraEnModoVideo(pVideoMode);

		Globals.g_pGestorCMsb.UnLoadMsb(m_pInfoMsb);
		m_pInfoMsb = null;
		m_pmsbInterfaz = null;


		// Restores saved multi selections, walking owners 12 down to 0 and ids 165 down to 0. For
		// an entry [d][M] = S, the control with id M under owner d is treated as a multi control
		// and restored to the control with id S.
		for ( int iDueno = 12; iDueno >= 0; iDueno-- ) {
			for (int i = 165; i >= 0; i--) {
				if ( m_aIdSelecMulti[ iDueno ][ i ] != 0 ) {
					((CControlTerminalMulti)FindControl(iDueno, (IdElem.Val)i )).Restaura(FindControl(iDueno, m_aIdSelecMulti[ iDueno ][ i ]));
				}
			}
		}

    }
    /// <summary>
    /// Stops at the first element whose control cannot be built and returns 1; an empty list
    /// returns 0.
    /// </summary>
    public int CreaListaControles(int iDueno, int idTabla, CMsb pmsbListaControles) {
        int iReturn = 0;
        int iNumElems = pmsbListaControles.GetNumIndexed();
        for ( int i = 0; i < iNumElems && iReturn == 0; i++ ) {
            CMsb pmsbElem = pmsbListaControles.GetByIndex(i);
            // The cast to ElementTable together with a CMsb argument selects the private overload,
            // which returns the control or null.
            if (CreaControl( iDueno, (ElementTable) idTabla, pmsbElem) == null)
                iReturn = 1;
        }
        return iReturn;
    }
    /// <summary>
    /// Forwards to the supra interface and does nothing when none is set.
    /// </summary>
    public void NotificaLeftClick(int iDueno, IdElem.Val IdElem) {
        if ( m_pSupraInterfaz != null ) {
			m_pSupraInterfaz.NotificaElementoPulsadoLeft(iDueno, IdElem);
		}
    }
    public void NotificaRightClick(int iDueno, IdElem.Val IdElem) {
        if ( m_pSupraInterfaz != null ) {
			m_pSupraInterfaz.NotificaElementoPulsadoRight(iDueno, IdElem);
		}
    }
    /// <summary>
    /// Changes availability on every control of the owner with a matching id and redraws it only if
    /// the owner is active. Owners of 13 or more are ignored.
    /// </summary>
    public void HazDisponible(int iDueno, IdElem.Val IdElem, bool bDisponible) {
        if ( iDueno >= 13 ) {
			return;
		}
		CControlTerminal[] paElementos = m_ListaControles[ iDueno ].m_paElementos;
		int iNumElementos = m_ListaControles[ iDueno ].Cuenta();
		for ( int i = 0; i < iNumElementos; i++ ) {
			CControlTerminal pElemento = paElementos[ i ];
			if ( pElemento.GetIdElem() == IdElem ) {
				pElemento.HazDisponible(bDisponible);
				if ( m_ListaDuenosActivos[ iDueno ] ) {
					pElemento.UpdateVisible();
				}
			}
		}
    }

    /// <summary>
    /// Prefixes the interface data folder to the library name and registers the result with the
    /// game's terminal resource library. Null or empty names are ignored.
    /// </summary>
    public void InsertaGraphicsResourceLibrary(string pszLibreria) {
        if ((string.IsNullOrEmpty(pszLibreria)) == false)
        {
            string pszCadAux = new string(new char[260]);
            pszCadAux = string.Format("{0}{1}", "DATA\\INTERFAZ\\", pszLibreria);
            Globals.g_pJuego.GetTerminalResourceLibrary().InsertaGraphicsResourceLibrary(pszCadAux);
        }
    }

    public bool GetTrazasContornosPoligonalesControlesTerminal() {
        return m_bTrazasContornosPoligonalesControlesTerminal;
    }
    public void SetTrazasContornosPoligonalesControlesTerminal(bool b) {
        m_bTrazasContornosPoligonalesControlesTerminal = b;
    }

    public bool GetToolTip(int iDueno, IdElem.Val IdElem, string pszTextoHTip, TJVKey JVKey,
                           ref string pszToolTip, int iSizeToolTip) {
        return m_pSupraInterfaz.GetToolTip(iDueno, IdElem, pszTextoHTip, JVKey, ref pszToolTip, iSizeToolTip);
    }

    public bool GetDrawTerminal() {
        return m_bDrawTerminal;
    }
    public void SetDrawTerminal(bool bDrawTerminal) {
        m_bDrawTerminal = bDrawTerminal;
    }
    public void SetNoDrawTerminalSobreTodo(bool bNoDrawTerminalSobreTodo) {
        m_bNoDrawTerminalSobreTodo = bNoDrawTerminalSobreTodo;
    }
    public bool GetNoDrawTerminalSobreTodo() {
        return m_bNoDrawTerminalSobreTodo;
    }
    /// <summary>
    /// Records that multi control pMulti now has IdElem selected. Both indices come from the multi
    /// control itself, and SavEx saves this entry.
    /// </summary>
    public void SetCurrentMulti(CControlTerminalMulti pMulti, IdElem.Val IdElem) {
        m_aIdSelecMulti[pMulti.GetDueno()][(int)pMulti.GetIdElem()] = IdElem;
    }

    /// <summary>
    /// Grants the owner's multi lock only if it is free. For example, if A and then B ask while the
    /// lock is free, A gets true and the lock holds A's id, while B gets false.
    /// </summary>
    public bool AttemptMulti(CControlTerminal pControlTerminal) {
        int iDueno = pControlTerminal.GetDueno();
        bool bRes = (m_aIdElemMultiLock[iDueno] == IdElem.Val.ELEM_NULO);
        if (bRes) {
            m_aIdElemMultiLock[iDueno] = pControlTerminal.GetIdElem();
        }
        return bRes;
    }
    /// <summary>
    /// Frees the owner's lock whoever holds it, unlike ReleaseMulti.
    /// </summary>
    public void ReleaseMultiTodos(int iDueno) {
        m_aIdElemMultiLock[iDueno] = IdElem.Val.ELEM_NULO;
    }

    /// <summary>
    /// Frees the lock only if this control holds it. In the example above, B's release returns
    /// false and leaves A's lock in place, while A's release returns true.
    /// </summary>
    public bool ReleaseMulti(CControlTerminal pControlTerminal) {
        int iDueno = pControlTerminal.GetDueno();
        bool bRes = (m_aIdElemMultiLock[iDueno] == pControlTerminal.GetIdElem());
        if (bRes) {
            m_aIdElemMultiLock[iDueno] = IdElem.Val.ELEM_NULO;
        }
        return bRes;
    }

    /// <summary>
    /// Adds the multi control to the list of its own owner, the list that EvJVKey_Input and
    /// GetCurrentSelectedItems read.
    /// </summary>
    public void RegistraMulti(CControlTerminalMulti pControlTerminal) {
        m_ListaControlesMulti[pControlTerminal.GetDueno()].Inserta(pControlTerminal);
    }
    public void DesRegistraMulti(CControlTerminalMulti pControlTerminal) {
        m_ListaControlesMulti[pControlTerminal.GetDueno()].Saca(pControlTerminal);
    }

    /// <summary>
    /// These four lookups read a named entry under a top-level key of the interface description.
    /// They all return null once NotificaFinCarga has unloaded it.
    /// </summary>
    public CMsb FindMsbOfLayout(string pszNombre) {
        return FindMsbOfElem("LAYOUT", pszNombre);
    }
    public CMsb FindMsbOfPosElem(string pszNombre) {
        return FindMsbOfElem("POSELEM", pszNombre);
    }
    public CMsb FindMsbOfTamElem(string pszNombre) {
        return FindMsbOfElem("TAMELEM", pszNombre);
    }
    
    public CMsb FindMsbOfPosLetra(string pszNombre)
    {
        return FindMsbOfElem("POSLETRA", pszNombre);
    }
    public CGraphicsResourceLibrary GetGRL() { return m_pGRLFondosItems; }

    //private
    private void BorraVars() {
        m_pSupraInterfaz = null;

        for (int i = 0; i < 13; i++) {
			m_aIdElemMultiLock[ i ] = IdElem.Val.ELEM_NULO;
			m_ListaDuenosActivos[ i ] = false;
		}
		m_pmsbInterfaz = null;
		m_pInfoMsb = null;
		m_bTrazasContornosPoligonalesControlesTerminal = false;
		// Drawing of the terminal is on by default after a reset.
		m_bDrawTerminal = true;
		m_bNoDrawTerminalSobreTodo = false;

		for (int i = 0; i < m_aIdSelecMulti.Length; i++) {
            for (int j = 0; j < m_aIdSelecMulti[i].Length; j++) {
                m_aIdSelecMulti[i][j] = IdElem.Val.ELEM_NULO;
            }
        }
        
		m_VideoModeActual.uSizeX = 0;
		m_VideoModeActual.uSizeY = 0;
		m_pGRLFondosItems = null;
    }
    /// <summary>
    /// Drops the control lists. Until Init runs again, any method that walks m_ListaControles will
    /// dereference a null list.
    /// </summary>
    private void LiberaVars() {
        for (int i = 0; i < 13; i++) {
			m_ListaControles[ i ] = null;
			m_ListaControlesMulti[ i ] = null;
		}
		m_ListaBmpsBotones.Reset();
		m_pGRLFondosItems = null;
    }


    /// <summary>
    /// Returns a copy of the first matching control's rectangle, or an empty rectangle at the
    /// origin when no control matches.
    /// </summary>
    private TRect GetRect(int iDueno, IdElem.Val IdElem) {
        TRect Rect = new TRect(0, 0, 0, 0);
        CControlTerminal[] paElementos = m_ListaControles[ iDueno ].m_paElementos;
        int iNumElementos = m_ListaControles[ iDueno ].Cuenta();
        for ( int i = 0; i < iNumElementos; i++ ) {
            CControlTerminal pElemento = paElementos[ i ];
            if ( pElemento != null ) {
                if ( pElemento.GetIdElem() == IdElem ) {
                    Rect.CopyFrom(pElemento.GetRect());
                    break;
                }
            }
        }
        return Rect;
    }
    /// <summary>
    /// Fills m_ListaBmpsBotones from the BOTONES block and returns 0. Buttons without INFOBOTON, or
    /// without a sequence list at its index 1, are left out.
    /// </summary>
    private int CargaInfoBmpsBotones() {
        // Cargo la información de los bitmaps que puedan tener los botones
        int iReturn = 0;
        if ( m_pmsbInterfaz != null ) {
            CMsb pmsbBotones = m_pmsbInterfaz.FindKey("BOTONES");
            if ( pmsbBotones != null ) {
                for ( int i = 0; i < pmsbBotones.GetNumIndexed(); i++ ) {
                    CMsb pmsbBoton = pmsbBotones.GetByIndex(i);
                    CMsb pmsbInfoBoton = pmsbBoton.FindKey("INFOBOTON");
                    if ( pmsbInfoBoton != null ) {
                        string pszNombre;
                        // The name is taken before any swap below, so a swapped entry keeps its
                        // own name but uses the first button's data.
                        CMsb.INIT_INDEX_STR_OBLIGATORIO(pmsbInfoBoton, 0, out pszNombre, "");

                        // Los botones MORADOS son iguales a los VIOLETA a nivel de código.
                        // Si además el preference es "modeNoVioletas", se cargan los bitmaps del primer botón.
                        if ( Globals.g_pPreferencias.GetNoVioletas() && pmsbBoton.FindKeyedBool("MORADO",false) ) {
                            // After the swap, the sequences, LIBRERIA and USARLIBRERIA are all
                            // read from button 0.
                            pmsbBoton = pmsbBotones.GetByIndex(0);
                            pmsbInfoBoton = pmsbBoton.FindKey("INFOBOTON");
                        }

                        // Each sequence lists four bitmap names: normal (required), mask, selected
                        // and blocked.
                        CMsb pmsbSecuencias = pmsbInfoBoton.GetByIndex(1);

                        if ( pmsbSecuencias != null ) {
                            string pszLibreria= pmsbBoton.FindKeyedStr("LIBRERIA","");
                            bool bUsarLibreria = pmsbBoton.FindKeyedBool("USARLIBRERIA",false);
                            TInfoBmpsBotones InfoBmpsBotones = new TInfoBmpsBotones();
                            InfoBmpsBotones.pszNombre = pszNombre;
                            InfoBmpsBotones.pszLibreria = pszLibreria;
                            InfoBmpsBotones.iNumSecuencias = pmsbSecuencias.GetNumIndexed();
                            InfoBmpsBotones.pTablaSecuencias = Arrays.NewArray<TInfoSecuenciaBoton>(InfoBmpsBotones.iNumSecuencias);
                            InfoBmpsBotones.bUsarLibreria = bUsarLibreria;
                            for ( int j = 0; j < InfoBmpsBotones.iNumSecuencias; j++ ) {
                                CMsb pmsbSecuencia = pmsbSecuencias.GetByIndex(j);
                                string pszBmpNormal;
                                CMsb.INIT_INDEX_STR_OBLIGATORIO(pmsbSecuencia, 0, out pszBmpNormal, "");
                                string pszBmpMascara;
                                CMsb.INIT_INDEX_STR(pmsbSecuencia, 1, out pszBmpMascara, "");
                                string pszBmpSeleccionado;
                                CMsb.INIT_INDEX_STR(pmsbSecuencia, 2, out pszBmpSeleccionado, "");
                                string pszBmpBloqueado;
                                CMsb.INIT_INDEX_STR(pmsbSecuencia, 3, out pszBmpBloqueado, "");
                                // Empty names are stored as null so later code can test for a
                                // missing bitmap without checking length.
                                InfoBmpsBotones.pTablaSecuencias[j].pszBmpNormal = (pszBmpNormal.Length > 0) ? pszBmpNormal : null;
                                InfoBmpsBotones.pTablaSecuencias[j].pszBmpMascara = (pszBmpMascara.Length > 0) ? pszBmpMascara : null;
                                InfoBmpsBotones.pTablaSecuencias[j].pszBmpSeleccionado = (pszBmpSeleccionado.Length > 0) ? pszBmpSeleccionado : null;
                                InfoBmpsBotones.pTablaSecuencias[j].pszBmpBloqueado = (pszBmpBloqueado.Length > 0) ? pszBmpBloqueado : null;
                            }
                            m_ListaBmpsBotones.Inserta(InfoBmpsBotones);
                        }
                    }
                }
            }
        }
        
        return iReturn;
    }
    /// <summary>
    /// Scans the DUENOS entry at position idTabla and returns the first element whose ELEM string,
    /// at index 1, maps to the requested id. It returns null when nothing matches.
    /// </summary>
    private CMsb FindMsbOfControl(int iDueno, ElementTable idTabla, IdElem.Val _anIdElem) {
        CMsb pmsbReturn = null;
        CMsb pmsbDuenos = null; if (m_pmsbInterfaz != null) pmsbDuenos = m_pmsbInterfaz.FindKey("DUENOS");
        if (pmsbDuenos != null) {
            CMsb pmsbDueno = pmsbDuenos.GetByIndex((int) idTabla);
            if (pmsbDueno != null) {
                int iNumElems = pmsbDueno.GetNumIndexed();
                for ( int i = 0; i < iNumElems && pmsbReturn == null; i++ ) {
                    CMsb pmsbElem = pmsbDueno.GetByIndex(i);
                    if ( pmsbElem != null) {
                        IdElem.Val _IdElemNuevo=ElemsInterfaz.BuscaIdElemPorCadena(pmsbElem.GetByIndex(1).FindKeyedStr("ELEM",""));
                        if (_IdElemNuevo == _anIdElem) {
                            pmsbReturn = pmsbElem;
                        }
                    }
                }
            }
        }
        return pmsbReturn;
    }
    /// <summary>
    /// Builds one control from its description: index 0 gives the type name and index 1 gives the
    /// position, size and keys. An existing control with the same id is returned instead of a new
    /// one. It returns null on any failure.
    /// </summary>
    private CControlTerminal CreaControl(int iDueno, ElementTable idTabla, CMsb pmsbElem) {
        int iReturn = 0;
        CControlTerminal pControlTerminal = null;
        CControlTerminal pControlTerminalContenedor = null;
        if ( pmsbElem != null ) {
            CMsb pmsbPosTam = pmsbElem.GetByIndex(1);

            // A named container is looked up first and created through the public CreaControl when
            // missing. This makes nested controls work regardless of their order in the table.
            string aux = pmsbPosTam.FindKeyedStr("CONTENIDOEN", "");
            if (!string.IsNullOrEmpty(aux)) {
                IdElem.Val _IdElemNuevo = ElemsInterfaz.BuscaIdElemPorCadena(aux);
                pControlTerminalContenedor = FindControl(iDueno, _IdElemNuevo);
                if (pControlTerminalContenedor == null) {
                    CreaControl(iDueno, idTabla, _IdElemNuevo);
                    pControlTerminalContenedor = FindControl(iDueno, _IdElemNuevo);
                }
            }

            IdElem.Val _IdElem=ElemsInterfaz.BuscaIdElemPorCadena(pmsbPosTam.FindKeyedStr("ELEM", ""));
            // This check against existing controls prevents duplicates when a control was already
            // built as another control's container.
            pControlTerminal = FindControl(iDueno, _IdElem);
            if (pControlTerminal == null) {
                string pszTipoElem;
                // Type names are compared with stricmp, so case does not matter. Each type builds
                // its own control class with the same Init arguments, except LIBRETA, which also
                // takes the game's notebook data.
                CMsb.INIT_INDEX_STR_OBLIGATORIO_FMT(pmsbElem, 0, out pszTipoElem, "");
                if (Base.stricmp(pszTipoElem, "MULTI") == 0) {
                    CControlTerminalMulti pControlTerminalMulti = new CControlTerminalMulti();
                    iReturn = pControlTerminalMulti.Init(this, iDueno, pmsbPosTam, pControlTerminalContenedor);
                    pControlTerminal = pControlTerminalMulti;
                } else if (Base.stricmp(pszTipoElem, "BOTON") == 0) {
                    CControlTerminalBoton pControlTerminalBoton = new CControlTerminalBoton();
                    iReturn = pControlTerminalBoton.Init(this, iDueno, pmsbPosTam, pControlTerminalContenedor);
                    pControlTerminal = pControlTerminalBoton;
                } else if (Base.stricmp(pszTipoElem,"STATIC") == 0) {
                    CControlTerminalStatic pControlTerminalStatic = new CControlTerminalStatic();
                    iReturn = pControlTerminalStatic.Init(this, iDueno, pmsbPosTam, pControlTerminalContenedor);
                    pControlTerminal = pControlTerminalStatic;
                } else if (Base.stricmp(pszTipoElem,"CARA") == 0) {
                    CControlTerminalCara pControlTerminalCara = new CControlTerminalCara();
                    iReturn = pControlTerminalCara.Init(this, iDueno, pmsbPosTam, pControlTerminalContenedor);
                    pControlTerminal = pControlTerminalCara;
                } else if (Base.stricmp(pszTipoElem, "GESTORCARAS") == 0) {
                    CControlTerminalGestorCaras pControlTerminalGestorCaras = new CControlTerminalGestorCaras();
                    iReturn = pControlTerminalGestorCaras.Init(this, iDueno, pmsbPosTam, pControlTerminalContenedor);
                    pControlTerminal = pControlTerminalGestorCaras;
                } else if (Base.stricmp(pszTipoElem, "LIBRETA") == 0) {
                    TInfoLibreta InfoLibreta = Globals.g_pJuego.GetInfoLibreta();
                    CControlTerminalLibreta pControlTerminalLibreta = new CControlTerminalLibreta();
                    iReturn = pControlTerminalLibreta.Init(this, iDueno, pmsbPosTam, pControlTerminalContenedor,
                                                            InfoLibreta.m_acBmp2, InfoLibreta.m_Xm1, InfoLibreta.m_Xl0,
                                                            InfoLibreta.m_Yl0, InfoLibreta.m_Xl1, InfoLibreta.m_Yl1,
                                                            InfoLibreta.m_xOffsetMapa, InfoLibreta.m_yOffsetMapa);
                    pControlTerminal = pControlTerminalLibreta;
                } else if (Base.stricmp(pszTipoElem, "TECLA") == 0) {
                    CControlTerminal pControlTerminalTecla = new CControlTerminal();
                    iReturn = pControlTerminalTecla.Init(this, iDueno, pmsbPosTam, pControlTerminalContenedor);
                    pControlTerminal = pControlTerminalTecla;
                } else if (Base.stricmp(pszTipoElem, "BARRA") == 0) {
                    CControlTerminalBarra pControlTerminalBarra = new CControlTerminalBarra();
                    iReturn = pControlTerminalBarra.Init(this, iDueno, pmsbPosTam, pControlTerminalContenedor);
                    pControlTerminal = pControlTerminalBarra;
                } else if (Base.stricmp(pszTipoElem, "TRIBARRA") == 0) {
                    CControlTerminalTriBarras pControlTerminalTriBarra = new CControlTerminalTriBarras();
                    iReturn = pControlTerminalTriBarra.Init(this, iDueno, pmsbPosTam, pControlTerminalContenedor);
                    pControlTerminal = pControlTerminalTriBarra;
                } else if (Base.stricmp(pszTipoElem, "CARASELECCIONADA") == 0) {
                    CControlTerminalCaraSeleccionada pControlTerminalCaraSeleccionada = new CControlTerminalCaraSeleccionada();
                    iReturn = pControlTerminalCaraSeleccionada.Init(this, iDueno, pmsbPosTam, pControlTerminalContenedor);
                    pControlTerminal = pControlTerminalCaraSeleccionada;
                } else if (Base.stricmp(pszTipoElem, "CONTADOR") == 0) {
                    CControlTerminalContador pControlTerminalContador = new CControlTerminalContador();
                    iReturn = pControlTerminalContador.Init(this, iDueno, pmsbPosTam, pControlTerminalContenedor);
                    pControlTerminal = pControlTerminalContador;
                } else {
                    // With an unknown type no control exists, so the null check below returns
                    // null.
                    iReturn = 1;
                }

                // The new control is shown and linked both ways with its container, so each can
                // notify the other.
                if (iReturn == 0) {
                    pControlTerminal.MuestraOculta(true);
                    pControlTerminal.SetControlANotificar(pControlTerminalContenedor);
                    if (pControlTerminalContenedor != null) {
                        pControlTerminalContenedor.InsertaControlANotificar(pControlTerminal);
                    }
                }

                // A control is added to the owner's list only when it is not null and reports
                // IsOk.
                if (pControlTerminal == null || !pControlTerminal.IsOk()) {
                    iReturn = 1;
                } else {
                    m_ListaControles[ iDueno ].Inserta(pControlTerminal);
                    CVentanaControlTerminalLibreta.Instance();
                }

                if (iReturn != 0) {
                    pControlTerminal = null;
                }
            }
        }
        return pControlTerminal;
    }

    /// <summary>
    /// Returns the first control of the owner with a matching id, or null. Owners of 13 or more
    /// give null.
    /// </summary>
    public CControlTerminal FindControl(int iDueno, IdElem.Val IdElem) {
        if ( iDueno < 13 ) {
			CControlTerminal[] paElementos = m_ListaControles[ iDueno ].m_paElementos;
			int iNumElementos = m_ListaControles[ iDueno ].Cuenta();
			for ( int i = 0; i < iNumElementos; i++ ) {
				CControlTerminal pElemento = paElementos[ i ];
				if ( pElemento.GetIdElem() == IdElem ) {
					return pElemento;
				}
			}
		}
		return null;
    }

    /// <summary>
    /// Two-level lookup under the given top-level key. It returns null if the description is
    /// unloaded or the key is absent.
    /// </summary>
    private CMsb FindMsbOfElem(string pszKey, string pszNombre) {
        CMsb pmsbKey = m_pmsbInterfaz != null ? m_pmsbInterfaz.FindKey(pszKey) : null;
        if (pmsbKey == null)
        {
            return null;
        }
        return pmsbKey.FindKey(pszNombre);
    }

    /// <summary>
    /// Passes m_VideoModeActual, the mode being left, to every control of all owners.
    /// </summary>
    private void AbandonaModoVideoActual() {
        for ( int iDueno = 0; iDueno < 13; iDueno++ ) {
			CControlTerminal[] paElementos = m_ListaControles[ iDueno ].m_paElementos;
			int iNumElementos = m_ListaControles[ iDueno ].Cuenta();
			for ( int i = 0; i < iNumElementos; i++ ) {
				CControlTerminal pElemento = paElementos[ i ];
				pElemento.AbandonaModoVideo(m_VideoModeActual);
			}
		}
    }
    /// <summary>
    /// The stored mode is updated only after every control has entered the new one.
    /// </summary>
    private void EntraEnModoVideo(TVideoMode pVideoMode) {
        for ( int iDueno = 0; iDueno < 13; iDueno++ ) {
			CControlTerminal[] paElementos = m_ListaControles[ iDueno ].m_paElementos;
			int iNumElementos = m_ListaControles[ iDueno ].Cuenta();
			for ( int i = 0; i < iNumElementos; i++ ) {
				CControlTerminal pElemento = paElementos[ i ];
				pElemento.EntraEnModoVideo(pVideoMode);
			}
		}
		m_VideoModeActual.CopyFrom(pVideoMode);
    }

    // Consolas
    private int InitCaraConsolas(CMsb pMsb) {
        int iReturn = 0;
        return iReturn;
    }

    private int InitItemConsolas(CMsb pMsb) {
        int iReturn = 0;
        return iReturn;
    }

    /// <summary>
    /// Routes CARA and BOTON types to their console initializers, which both return 0, and returns
    /// 1 for any other type.
    /// </summary>
    private int CreaControlConsolas(CMsb pmsbElem) {
        int iReturn = 0;
        if ( iReturn == 0 ) {
        	CMsb pmsbPosTam = pmsbElem.GetByIndex(1);
        
        	string pszTipoElem;
        	CMsb.INIT_INDEX_STR_OBLIGATORIO_FMT( pmsbElem, 0, out pszTipoElem, "" );
        	if ( Base.stricmp(pszTipoElem,"CARA") == 0 ) {
        		iReturn = InitCaraConsolas(pmsbPosTam);
        	}
        	else if ( Base.stricmp(pszTipoElem,"BOTON") == 0 ) {
                iReturn = InitItemConsolas(pmsbPosTam);
            } else {
                iReturn = 1;
            }
        }
        return iReturn;
    }

    /// <summary>
    /// The faces dock is always shown at a fixed screen position of (320, 0).
    /// </summary>
    public void MuestraCarasConsolas(CDockCarasConsolas.TCara[] paCaras, uint uNumCaras, uint uCursor) {
        if (m_pDockCarasConsolas != null){
            m_pDockCarasConsolas.Muestra(paCaras, uNumCaras, uCursor, new TVectorI2(320,0));
        }
    }
    public void MuestraCursoresConsolas(CursorGrafico.Val[] paCursores, uint uNumCursores, uint uCursor, TVectorI2 vi2PosPantalla) {
        if (m_pDockCursoresConsolas != null){
            m_pDockCursoresConsolas.Muestra(paCursores, uNumCursores, uCursor, vi2PosPantalla);
        }
    }
    public void MuestraItemsConsolas(CDockItemsConsolas.TItem[] paItems, uint uNumItems, uint uCursor, TVectorI2 vi2PosPantalla) {
        if (m_pDockItemsConsolas != null){
            m_pDockItemsConsolas.Muestra(paItems, uNumItems, uCursor, vi2PosPantalla);
        }
    }
    /// <summary>
    /// Wraps the single cursor in a one-element array and passes uint.MaxValue as the cursor
    /// argument, not an index into that array.
    /// </summary>
    public void MuestraCursorConsolas(CursorGrafico.Val aCursorGrafico, TVectorI2 vi2PosPantalla) {
        if (m_pDockCursorConsolas != null){
            CursorGrafico.Val[] aux = new CursorGrafico.Val[1] {
                aCursorGrafico
            };
            m_pDockCursorConsolas.Muestra(aux, 1, uint.MaxValue, vi2PosPantalla);
        }
    }
    public void OcultaCursorConsolas() {
        if (m_pDockCursorConsolas != null){
            // Hiding passes no items and a count of 0 at the zero position.
            m_pDockCursorConsolas.Muestra(null, 0, uint.MaxValue, TVectorI2.Zero);
       }
    }
    public void MuestraItemSeleccionadoConsolas(CDockItemsConsolas.TItem Item) {
        if (m_pDockItemSeleccionadoConsolas != null){
            CDockItemsConsolas.TItem[] aux = new CDockItemsConsolas.TItem[1] {
                Item
            };
            // Shows the one selected item at the fixed position (10000, -10000), with
            // uint.MaxValue as the cursor argument.
            m_pDockItemSeleccionadoConsolas.Muestra(aux, 1, uint.MaxValue, new TVectorI2(10000,-10000));
        }
    }

    public void OcultaItemSeleccionadoConsolas() {
        if (m_pDockItemSeleccionadoConsolas != null){
            m_pDockItemSeleccionadoConsolas.Muestra(null, 0, uint.MaxValue,TVectorI2.Zero);
       }
    }
}
