/*
 * Drives the on-screen interface for one controllable character. It keeps that character's list of
 * item buttons, chooses the logical and graphic cursor from the character's state and held keys,
 * and fills the HUD control table on each display pass. Init reads a setup block and creates the
 * controls, Run is then called once per frame, and Serialise rebuilds the same state from a save.
 * User orders pass through MandaOrden, which either sends them to the game or hands them to a
 * linked batch recorder, depending on the batch state. It also opens timed dramatic-window views
 * of bombs and decoys, locks the world viewer while peeking into 2D scenes, and moves the camera
 * when the character changes scenario.
 */
using UnityEngine;

/// <summary>
/// m_pItemSubInterfazActivo, m_nCursorLogicoId and m_pCursorLogico describe the current selection
/// and are kept together. Whenever the active item changes, the cursor id and cursor object are
/// derived again, either from the item or from SeleccionaCursorLogicoSinItemActivo.
/// </summary>
public class CSubInterfazMochila : CSubInterfaz
{
	/// <summary>
	/// In INACTIVO, MandaOrden sends orders to the game. In GRABANDO it passes them only to the
	/// batch, and in EJECUTANDO it drops them while a batch is linked. Serialise stores the value
	/// as a single byte.
	/// </summary>
	public enum TEstadoBatch
	{
		INACTIVO = 0,
		GRABANDO = 1,
		EJECUTANDO = 2
	}

	private const float MAX_DIF_ANGULO_GIRO = 45f;

	private const float MAX_DIF_ANGULO_INCLINACION_INF = -16f;

	private const float MAX_DIF_ANGULO_INCLINACION_SUP = 8f;

	/// <summary>
	/// GetDeltaAngGiro and GetDeltaAngInclinacion apply this same 0.2 factor as a literal, negated
	/// on the X axis. With the mouse clamps of 225, -80 and 40 it yields at most 45, -16 and 8
	/// degrees.
	/// </summary>
	private const float MUL_DESPLAZAMIENTO_RATON_X = 0.2f;

	private const float MUL_DESPLAZAMIENTO_RATON_Y = 0.2f;

	/// <summary>
	/// InitVentanaDramaticaInfoBomba loads the timer with this value as the literal 75u, so one
	/// bomb or decoy view lasts 75 calls of RunVentanaDramaticaInfoBomba.
	/// </summary>
	private const int TIEMPO_VENTANA_DRAMATICA_ABIERTA_POR_INFO_BOMBA = 75;

	/// <summary>
	/// BloqueaVisor passes these two zoom levels, 4 then 1, as literals to HazZoomProgresivo.
	/// </summary>
	private const float ZOOM_BLOQUEO_INICIO = 4f;

	private const float ZOOM_BLOQUEO_FINAL = 1f;

	/// <summary>
	/// The two batch buttons. CreaControlesBatch creates their controls in this order, and each
	/// RellenaVisualizacionBatch variant writes exactly two entries for them, REC first and PLAY
	/// second.
	/// </summary>
	private static IdElem.Val[] m_saElemsBatch = new IdElem.Val[2]
	{
		IdElem.Val.ELEM_RECBATCH,
		IdElem.Val.ELEM_PLAYBATCH
	};

	private static int m_siNumControlesBatch = m_saElemsBatch.Length;

	/// <summary>
	/// Weapons whose cursor can be brought up by holding CONTROL. Each row pairs an item with its
	/// cursor and with the FlagLleva flag number that shows the character carries it. IT_CUCHILLO_S
	/// appears at index 0 and again at index 11. Init's search for IT_PISTOLA_S stops at index 1,
	/// while CompruebaCursorCONTROL scans all 14 rows, so the last matching row, 11, is stored for
	/// the knife.
	/// </summary>
	private static TInfoCursorCONTROL[] m_saItemsQueDejanCursorCONTROL = new TInfoCursorCONTROL[14]
	{
		new TInfoCursorCONTROL
		{
			IdItemSimple = IdItemSimple.Val.IT_CUCHILLO_S,
			CursorLogicoSimple = CLS.Val.CUR_CUCHILLO_S,
			FlagLleva = 7u
		},
		new TInfoCursorCONTROL
		{
			IdItemSimple = IdItemSimple.Val.IT_PISTOLA_S,
			CursorLogicoSimple = CLS.Val.CUR_PISTOLA_S,
			FlagLleva = 6u
		},
		new TInfoCursorCONTROL
		{
			IdItemSimple = IdItemSimple.Val.IT_LANZALLAMAS_S,
			CursorLogicoSimple = CLS.Val.CUR_LANZALLAMAS_S,
			FlagLleva = 22u
		},
		new TInfoCursorCONTROL
		{
			IdItemSimple = IdItemSimple.Val.IT_BAZOOKA_S,
			CursorLogicoSimple = CLS.Val.CUR_BAZOOKA_S,
			FlagLleva = 24u
		},
		new TInfoCursorCONTROL
		{
			IdItemSimple = IdItemSimple.Val.IT_RIFLE_S,
			CursorLogicoSimple = CLS.Val.CUR_MIRILLA_S,
			FlagLleva = 8u
		},
		new TInfoCursorCONTROL
		{
			IdItemSimple = IdItemSimple.Val.IT_RIFLECORTO_S,
			CursorLogicoSimple = CLS.Val.CUR_RIFLECORTO_S,
			FlagLleva = 42u
		},
		new TInfoCursorCONTROL
		{
			IdItemSimple = IdItemSimple.Val.IT_JERINGUILLA_S,
			CursorLogicoSimple = CLS.Val.CUR_JERINGUILLA_S,
			FlagLleva = 31u
		},
		new TInfoCursorCONTROL
		{
			IdItemSimple = IdItemSimple.Val.IT_DISPARAR_ARPON_S,
			CursorLogicoSimple = CLS.Val.CUR_DISPARAR_ARPON_S,
			FlagLleva = 37u
		},
		new TInfoCursorCONTROL
		{
			IdItemSimple = IdItemSimple.Val.IT_METRALLETA_S,
			CursorLogicoSimple = CLS.Val.CUR_METRALLETA_S,
			FlagLleva = 41u
		},
		new TInfoCursorCONTROL
		{
			IdItemSimple = IdItemSimple.Val.IT_MOLOTOV_S,
			CursorLogicoSimple = CLS.Val.CUR_MOLOTOV_S,
			FlagLleva = 33u
		},
		new TInfoCursorCONTROL
		{
			IdItemSimple = IdItemSimple.Val.IT_GRANADA_S,
			CursorLogicoSimple = CLS.Val.CUR_GRANADA_S,
			FlagLleva = 23u
		},
		new TInfoCursorCONTROL
		{
			IdItemSimple = IdItemSimple.Val.IT_CUCHILLO_S,
			CursorLogicoSimple = CLS.Val.CUR_CUCHILLO_S,
			FlagLleva = 7u
		},
		new TInfoCursorCONTROL
		{
			IdItemSimple = IdItemSimple.Val.IT_CUCHILLO_LANZABLE_S,
			CursorLogicoSimple = CLS.Val.CUR_LANZAR_CUCHILLO_S,
			FlagLleva = 7u
		},
		new TInfoCursorCONTROL
		{
			IdItemSimple = IdItemSimple.Val.IT_BOMBA_GAS_S,
			CursorLogicoSimple = CLS.Val.CUR_BOMBA_GAS_S,
			FlagLleva = 61u
		}
	};

	/// <summary>
	/// Equals 14 for the table above; every loop over the table is bounded by this count.
	/// </summary>
	private static int m_siNumItemsQueDejanCursorCONTROL = m_saItemsQueDejanCursorCONTROL.Length;

	/// <summary>
	/// Changed only by the batch button handlers, CompruebaEstadoBatch and Serialise; BorraVars
	/// resets it to INACTIVO.
	/// </summary>
	private CSubInterfazMochila.TEstadoBatch m_EstadoBatch;

	/// <summary>
	/// Null when no item is selected. Run drops it once the item reports it is no longer active,
	/// and the table fillers drop it when the current situation shows it unavailable.
	/// </summary>
	private CItemSimple m_pItemSubInterfazActivo;

	/// <summary>
	/// Looked up from m_Id in Init and restored as a pointer by Serialise. Many methods dereference
	/// it without a check, so it must be set before Run or any fill call.
	/// </summary>
	private CBicho m_pBichoManejable;

	/// <summary>
	/// Null until LigaBatch is called, and BorraVars (and therefore loading) clears it. It must be
	/// linked before the batch entries are filled or playback starts.
	/// </summary>
	private CBatchUsuario m_pBatch;

	/// <summary>
	/// Row in m_saItemsQueDejanCursorCONTROL of the last active item that appears there, or -1.
	/// Init starts it at the pistol row, and CompruebaCursorCONTROL updates it each time an item is
	/// activated. Holding CONTROL later brings back that weapon's cursor.
	/// </summary>
	private int m_iIndiceItemQueDejaCursorCONTROL;

	/// <summary>
	/// Pistol row, used as the fallback when the remembered weapon cannot be selected. It is -1
	/// until CompruebaCursorCONTROL first runs and 1 afterwards.
	/// </summary>
	private int m_iIndiceItemCONTROLPistola;

	private IdAliado.Val m_Id;

	/// <summary>
	/// Graphic cursor last computed from m_pCursorLogico. Run, mouse moves and the SHIFT/CONTROL
	/// setters refresh it, and GetCursorGrafico returns an arrow instead while the character is
	/// dead.
	/// </summary>
	private CursorGrafico.Val m_nCursorGrafico;

	/// <summary>
	/// Cursor object matching m_nCursorLogicoId, looked up in CTablaCLS. Only the id is saved;
	/// MiSav looks the object up again after loading.
	/// </summary>
	private CCursorLogicoSimple m_pCursorLogico;

	private CLS.Val m_nCursorLogicoId;

	/// <summary>
	/// Accumulated relative mouse motion. RunRatonVentanaDramatica clamps it to -225..225 on X and
	/// -80..40 on Y and resets it to 0 whenever relative mouse mode is off. GetDeltaAngGiro and
	/// GetDeltaAngInclinacion turn it into angles.
	/// </summary>
	private int m_iDespRatonX;

	private int m_iDespRatonY;

	/// <summary>
	/// Frames left in the bomb or decoy dramatic view; it is loaded with 75 and counted down by
	/// RunVentanaDramaticaInfoBomba.
	/// </summary>
	private uint m_iTimerVentanaDramaticaInfoBomba;

	/// <summary>
	/// Number returned by QuieroUtilizarLaVentanaDramatica for the open view, passed back when the
	/// view is released; uint.MaxValue when none is held.
	/// </summary>
	private uint m_iNumVentanaDramaticaInfoBomba;

	/// <summary>
	/// True while a bomb or decoy view is open. InitVentanaDramaticaInfoBomba closes any open view
	/// before opening the next, so at most one is held.
	/// </summary>
	private bool m_bVentanaDramaticaInfoBomba;

	private bool m_bDeboActivarVentanaDramatica;

	private bool m_bDeboDesactivarVentanaDramatica;

	private bool m_bVentanaDramaticaActiva;

	/// <summary>
	/// One descriptor reused by every Run call; GetDescPosicionCursor refills it each frame before
	/// the cursor graphic is computed.
	/// </summary>
	private TDescPosicionCursor m_Run_DescPosicionCursor = new TDescPosicionCursor();

	/// <summary>
	/// Items created from the setup block or from the save. This object owns them, and LiberaVars
	/// removes every one.
	/// </summary>
	private CLinkedListPtr<CItemSimple> m_ListaItemsSubInterfaz = new CLinkedListPtr<CItemSimple>();

	/// <summary>
	/// Camera angles in degrees linked to this character. They are -1 after BorraVars, the scenario
	/// defaults after Init, and then the selected viewer's angles whenever ActualizaCamaraAsociada
	/// runs.
	/// </summary>
	private TInfoCamaraAsociada m_InfoCamaraAsociada = new TInfoCamaraAsociada();

	/// <summary>
	/// Scenario seen on the previous Run. GestionaCambioDeCamara compares it with the current
	/// scenario to detect a move, then stores either the raw scenario or the parent scenario,
	/// depending on the path taken.
	/// </summary>
	private int m_iEscenarioAnterior;

	/// <summary>
	/// While false, scenario changes do not move the camera. GestionaCambioDeCamara sets it back to
	/// true once the selected viewer already shows the character's new scenario.
	/// </summary>
	private bool m_bGestionarCambioDeCamara;

	/// <summary>
	/// Set by BloqueaVisor and cleared by DesbloqueaVisor only when the remembered viewer still
	/// exists; Reactiva locks again while it is set.
	/// </summary>
	private bool m_bVisorBloqueado;

	/// <summary>
	/// Id of the viewer that BloqueaVisor locked, so DesbloqueaVisor unlocks that viewer even if
	/// another one is selected by then; uint.MaxValue when none.
	/// </summary>
	private uint m_IdVVM;

	/// <summary>
	/// One iterator shared by every walk of m_ListaItemsSubInterfaz. Each walk calls Set first and
	/// End last, so a walk must not call anything that walks the same list, or the position would
	/// be reset.
	/// </summary>
	private CLinkedListPtrIterator<CItemSimple> M_CItemSimple_Iterator = new CLinkedListPtrIterator<CItemSimple>();

	private CLinkedListPtrIterator<CBicho> M_CBicho_Iterator = new CLinkedListPtrIterator<CBicho>();

	private CLinkedListPtrIterator<TInfoBichoLlevado> M_TInfoBichoLlevado_Iterator = new CLinkedListPtrIterator<TInfoBichoLlevado>();

	/// <summary>
	/// Set when the character has just submerged while the viewer still shows the old scenario. Run
	/// then waits m_iTimerEsperandoParaSumergirCamara frames before moving the camera underwater.
	/// </summary>
	private bool m_bEsperandoParaSumergirCamara;

	private uint m_iTimerEsperandoParaSumergirCamara = 0u;

	/// <summary>
	/// Scenario the character submerged into; the wait is cancelled if the character is no longer
	/// in it.
	/// </summary>
	private int m_iEscenarioSumergirse = 0;

	/// <summary>
	/// GestionaCambioDeCamara loads this value as the literal 27u into
	/// m_iTimerEsperandoParaSumergirCamara.
	/// </summary>
	private const uint TIEMPO_ESPERA_SUMERGIR_CAMARA = 27u;

	public CSubInterfazMochila()
	{
	}

	/// <summary>
	/// Reads the setup block: the TOKEN key, then ITEMS_BASICOS and ITEMS. Returns 0 on success and
	/// nonzero on failure. Each step after the base Init runs only while result is still 0, so the
	/// first failure skips the rest and the partly built items are freed.
	/// </summary>
	public int Init(int iDueno, CMsb pMsb)
	{
		// Every field returns to its default first, so an object whose earlier Init failed, or
		// that was ended, can be initialised again.
		BorraVars();
		m_Estado = CSubInterfaz.TEstado.NEUTRO;
		int result = 0;
		// The token names the character. It yields m_Id and the character pointer, and through
		// TablaInfo it decides whether oxygen and life bars are created.
		string str = pMsb.FindKey("TOKEN").GetStr();
		if (Init(iDueno, str) == 0)
		{
			// m_Id also selects the face animation table in GetSecuenciaCara and the whisky cursor
			// in SeleccionaCursorLogicoSinItemActivo.
			m_Id = IdAliado.GetIdAliadoPorToken(str);
			m_pItemSubInterfazActivo = null;
			m_nCursorGrafico = CursorGrafico.Val.FLECHA;
			m_nCursorLogicoId = CLS.Val.CUR_NULO_S;
			// Must be set before SeleccionaCursorLogicoSinItemActivo runs, because that method
			// reads the character's state and info.
			m_pBichoManejable = IdAliado.GetPunteroAliadoPorId(m_Id);
			SeleccionaCursorLogicoSinItemActivo();
			// The tables return -1 for tokens with no oxygen or life entry, and such characters
			// get no tri-bar or life-bar control.
			if (TablaInfo.FindCantidadOxigenoPorToken(str) != -1f)
			{
				Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_SUBI, IdElem.Val.ELEM_TRIBARRAS);
			}
			if (TablaInfo.FindVidaPorToken(str) != -1)
			{
				Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_SUBI, IdElem.Val.ELEM_BARRA_VIDA);
			}
			CreaControlesBatch();
			if (result == 0)
			{
				// Basic items are read before the ITEMS list, so their controls are created first.
				// Either key may be missing, which leaves result at 0.
				CMsb cMsbItemsBasicos = pMsb.FindKey("ITEMS_BASICOS");
				if (cMsbItemsBasicos != null)
				{
					result = CreaItemsPorMsb(cMsbItemsBasicos);
				}
			}
			if (result == 0)
			{
				CMsb cMsbItems = pMsb.FindKey("ITEMS");
				if (cMsbItems != null)
				{
					result = CreaItemsPorMsb(cMsbItems);
				}
			}
			if (result == 0)
			{
				// Starts the remembered CONTROL weapon at the pistol row, index 1. A character
				// that has activated nothing yet therefore still gets the pistol cursor when
				// CONTROL is held and the pistol has bullets.
				m_iIndiceItemQueDejaCursorCONTROL = -1;
				for (int i = 0; i < m_siNumItemsQueDejanCursorCONTROL && m_iIndiceItemQueDejaCursorCONTROL == -1; i++)
				{
					if (m_saItemsQueDejanCursorCONTROL[i].IdItemSimple == IdItemSimple.Val.IT_PISTOLA_S)
					{
						m_iIndiceItemQueDejaCursorCONTROL = i;
					}
				}
			}
			if (result == 0)
			{
				// The default angles of the character's scenario stand in for a camera until
				// ActualizaCamaraAsociada copies real viewer angles.
				CDescEscenario descEscenario = Misc.GetDescEscenario(GetBicho().m_nEscenario);
				m_InfoCamaraAsociada.fGiro = descEscenario.GetAnguloCamaraDefecto();
				m_InfoCamaraAsociada.fInclinacion = descEscenario.GetInclinacionDefecto();
			}
			if (result == 0)
			{
				// Matching the current scenario keeps the first Run from treating the starting
				// position as a scenario change.
				m_iEscenarioAnterior = m_pBichoManejable.m_nEscenario;
			}
			// Any failure while creating items frees the items already added and ends the base
			// part, leaving the object uninitialised.
			if (result != 0)
			{
				LiberaVars();
				base.End();
			}
		}
		// A base Init that failed returns 1 even though result is still 0.
		if (!IsOk())
		{
			return 1;
		}
		return result;
	}

	public override void End()
	{
		// Only an initialised object frees its items, so calling End twice, or after a failed
		// Init, does nothing the second time.
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public override void Run()
	{
		// Order per frame: mouse accumulation, keyboard driving or diving orders, the bomb-view
		// timer, batch-end detection, the active-item check, the cursor graphic, the delayed
		// submerge camera, and finally scenario-change handling.
		RunRatonVentanaDramatica();
		if (m_bControladoPorTeclado || m_bModoBuzo)
		{
			CompruebaGestionaEstadoTeclas();
		}
		RunVentanaDramaticaInfoBomba();
		CompruebaEstadoBatch();
		if (m_pItemSubInterfazActivo != null)
		{
			// An item can finish on its own. Once it reports that it is not active, it is dropped
			// and the cursor and state return to the no-item choice.
			if (!m_pItemSubInterfazActivo.CompruebaEstasActivo())
			{
				m_pItemSubInterfazActivo = null;
				SeleccionaCursorLogicoSinItemActivo();
				m_Estado = CSubInterfaz.TEstado.NEUTRO;
			}
		}
		else
		{
			// Without an item, the cursor depends on the character's physical state and held keys,
			// so it is chosen again every frame.
			SeleccionaCursorLogicoSinItemActivo();
		}
		if (m_pCursorLogico != null)
		{
			int outDist = 0;
			Globals.g_pJuego.GetGestorVentanasVisor().GetDescPosicionCursor(m_Run_DescPosicionCursor, ref outDist);
			m_nCursorGrafico = m_pCursorLogico.GetCursorGrafico(m_Run_DescPosicionCursor, m_pBichoManejable);
		}
		if (m_bEsperandoParaSumergirCamara)
		{
			TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
			// The wait is cancelled when the character has left the submerge scenario or when bit
			// 256 of FlagsGenerales2 is set.
			if (m_iEscenarioSumergirse != m_pBichoManejable.m_nEscenario || (infoAliado != null && infoAliado.FlagsGenerales2.IsSet(256u)))
			{
				m_bEsperandoParaSumergirCamara = false;
				m_iTimerEsperandoParaSumergirCamara = 0u;
			}
			else if (m_iTimerEsperandoParaSumergirCamara != 0)
			{
				m_iTimerEsperandoParaSumergirCamara--;
			}
			else
			{
				// The character flashes only when the move crossed into a different parent
				// scenario, not when it moves between sub-scenarios of one parent.
				if (Misc.GestEscenarioPadreDeEscenarioSiLoTiene(m_iEscenarioAnterior) != Misc.GestEscenarioPadreDeEscenarioSiLoTiene(m_pBichoManejable.m_nEscenario))
				{
					Flashea();
				}
				Misc.GestionaCamaraAlSumergir(m_pBichoManejable, m_pBichoManejable.GetDescPos_INSTANCE(), m_pBichoManejable.GetAngulo());
				Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(m_pBichoManejable.m_nEscenario);
				m_bEsperandoParaSumergirCamara = false;
				m_iTimerEsperandoParaSumergirCamara = 0u;
			}
		}
		GestionaCambioDeCamara();
	}

	public override void LigaBatch(CBatchUsuario pBatch)
	{
		m_pBatch = pBatch;
	}

	public override void EvTeclado_KeyDown(int nVirtualKeyCode)
	{
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion)
	{
		// A plain right-button release is handled specially. Other clicks, and right releases with
		// modifier keys held, go straight to the cursor.
		if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.RIGHTUNCLICK && pInfoPulsacion.ModifKeyState == 0)
		{
			// Right-clicks are ignored while the character is in one of the throwing states.
			if (!CompruebaHayQueIgnorarBotonDerecho())
			{
				// The cursor is asked before the click is forwarded, so the answer reflects the
				// state in which the click was made. The item is deactivated only after the cursor
				// has handled the click.
				bool desactiva = m_pCursorLogico.CompruebaBotonDerechoDesactiva(m_pBichoManejable);
				m_pCursorLogico.EvVisor_ClickEnMundo(pInfoPulsacion, m_pBichoManejable);
				if (desactiva)
				{
					DesactivaItemSubInterfaz();
				}
			}
		}
		else
		{
			m_pCursorLogico.EvVisor_ClickEnMundo(pInfoPulsacion, m_pBichoManejable);
		}
	}

	public override void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton)
	{
		// Movement is forwarded to the current cursor. The graphic is then recomputed from the
		// position carried by the event, not from the one Run fetches.
		if (m_pCursorLogico != null)
		{
			m_pCursorLogico.EvVisor_MouseMove(pInfoRaton, m_pBichoManejable);
			m_nCursorGrafico = m_pCursorLogico.GetCursorGrafico(pInfoRaton.pDescPosCursor, m_pBichoManejable);
		}
	}

	public override void NotificaElementoPulsado(IdElem.Val idElem)
	{
		// Batch buttons are checked first. They are not items, so the item search below finds
		// nothing for them.
		CompruebaPulsadoElementoBatch(idElem);
		bool encontrado = false;
		CItemSimple cItemPulsado = null;
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		// Finds the first item whose element id matches the pressed button; the search stops at
		// that match.
		while (!M_CItemSimple_Iterator.IsAtEnd && !encontrado)
		{
			CItemSimple cItemActual = M_CItemSimple_Iterator;
			if (cItemActual.GetIdElem() == idElem)
			{
				cItemPulsado = cItemActual;
				encontrado = true;
			}
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
		// Pressing the item that is already active does nothing, so a second press does not turn
		// it off. A different item replaces the current one only if it agrees to activate.
		if (encontrado && cItemPulsado != null && cItemPulsado != m_pItemSubInterfazActivo)
		{
			if (m_pItemSubInterfazActivo != null)
			{
				DesactivaItemSubInterfaz();
				m_Estado = CSubInterfaz.TEstado.NEUTRO;
			}
			ActivaItemSubInterfaz(cItemPulsado);
		}
		uint numActivador = 0u;
		bool esSenuelo = false;
		// Activator buttons 1 to 5 map to bomb positions 1 to 5; for example, ELEM_ACTIVADOR_3
		// opens a view of the unexploded bomb at position 3. The two decoy buttons open a view of
		// the decoy.
		switch (idElem)
		{
		case IdElem.Val.ELEM_SENUELOON:
		case IdElem.Val.ELEM_SENUELOOFF:
			esSenuelo = true;
			break;
		case IdElem.Val.ELEM_ACTIVADOR_1:
			numActivador = 1u;
			break;
		case IdElem.Val.ELEM_ACTIVADOR_2:
			numActivador = 2u;
			break;
		case IdElem.Val.ELEM_ACTIVADOR_3:
			numActivador = 3u;
			break;
		case IdElem.Val.ELEM_ACTIVADOR_4:
			numActivador = 4u;
			break;
		case IdElem.Val.ELEM_ACTIVADOR_5:
			numActivador = 5u;
			break;
		}
		if (numActivador > 0)
		{
			ActivaVentanaDramaticaBombaAct((int)numActivador, idElem);
		}
		else if (esSenuelo)
		{
			ActivaVentanaDramaticaSenuelo();
		}
	}

	public override void NotificaElementoPulsadoRight(int iDueno, IdElem.Val idElem)
	{
		// Same mapping as a left press, but with bSinComprobacionDeVisor set the view opens even
		// when the target already lies inside the active viewer.
		uint numActivador = 0u;
		bool esSenuelo = false;
		switch (idElem)
		{
		case IdElem.Val.ELEM_SENUELOON:
		case IdElem.Val.ELEM_SENUELOOFF:
			esSenuelo = true;
			break;
		case IdElem.Val.ELEM_ACTIVADOR_1:
			numActivador = 1u;
			break;
		case IdElem.Val.ELEM_ACTIVADOR_2:
			numActivador = 2u;
			break;
		case IdElem.Val.ELEM_ACTIVADOR_3:
			numActivador = 3u;
			break;
		case IdElem.Val.ELEM_ACTIVADOR_4:
			numActivador = 4u;
			break;
		case IdElem.Val.ELEM_ACTIVADOR_5:
			numActivador = 5u;
			break;
		}
		if (numActivador > 0)
		{
			ActivaVentanaDramaticaBombaAct((int)numActivador, idElem, bSinComprobacionDeVisor: true);
		}
		else if (esSenuelo)
		{
			ActivaVentanaDramaticaSenuelo(bSinComprobacionDeVisor: true);
		}
	}

	public override CursorGrafico.Val GetCursorGrafico()
	{
		CursorGrafico.Val nCursorGrafico = CursorGrafico.Val.FLECHA;
		// A dead character always shows the plain arrow, whatever cursor was computed.
		if (!m_pBichoManejable.EstaMuerto())
		{
			nCursorGrafico = m_nCursorGrafico;
		}
		return nCursorGrafico;
	}

	public override bool CompruebaCursorEsSensibleABicho(CBicho pBichoBajoCursor)
	{
		return m_pCursorLogico.EsSensibleABicho(pBichoBajoCursor, m_pBichoManejable);
	}

	public override bool CompruebaCursorEsSensibleAArea(CArea pAreaBajoCursor)
	{
		return m_pCursorLogico.EsSensibleAArea(pAreaBajoCursor, m_pBichoManejable);
	}

	public override bool CompruebaCursorActuaSobreManejable()
	{
		return m_pCursorLogico.CompruebaActuaSobreManejable();
	}

	public override bool CompruebaCursorActuaSobreSiMismo()
	{
		return m_pCursorLogico.CompruebaActuaSobreSiMismo();
	}

	public override void RellenaTablaVisualizacionSubInterfaz(ref uint puIndex, TEstadoControl[] aControles)
	{
		// The situation decides which filler writes the item entries, and each filler writes one
		// entry per listed item in list order. The tri-bar, the life bar and the two batch entries
		// follow, so aControles needs room for the item count plus four from puIndex on.
		TFlagsCombinacionesDisponible tFlagsCombinacionesDisponible = Misc.SeleccionaCombinacionDeItemsDisponibles(m_pBichoManejable);
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		switch (tFlagsCombinacionesDisponible)
		{
		case TFlagsCombinacionesDisponible.FL_DISP_EN_HABITACULO:
			RellenaTablaVisualizacionConItemsDisponiblesEnHabitaculo(aControles, ref puIndex);
			break;
		case TFlagsCombinacionesDisponible.FL_DISP_NADANDO:
			RellenaTablaVisualizacionConItemsDisponiblesNadando(aControles, ref puIndex);
			break;
		case TFlagsCombinacionesDisponible.FL_DISP_BUCEANDO:
			RellenaTablaVisualizacionConItemsDisponiblesBuceando(aControles, ref puIndex);
			break;
		case TFlagsCombinacionesDisponible.FL_DISP_ASOMADO_A_VENTANA_INTERIOR:
			RellenaTablaVisualizacionConItemsDisponiblesAsomadoAVentanaInterior(aControles, ref puIndex);
			break;
		case TFlagsCombinacionesDisponible.FL_DISP_EN_POSTE:
			RellenaTablaVisualizacionConItemsDisponiblesEnPoste(aControles, ref puIndex);
			break;
		case TFlagsCombinacionesDisponible.FL_DISP_EN_FACHADA:
			RellenaTablaVisualizacionConItemsDisponiblesEnFachada(aControles, ref puIndex);
			break;
		case TFlagsCombinacionesDisponible.FL_DISP_PASANDO_CABLE:
			RellenaTablaVisualizacionConItemsDisponiblesPasandoCable(aControles, ref puIndex);
			break;
		case TFlagsCombinacionesDisponible.FL_DISP_ESCALANDO:
			RellenaTablaVisualizacionConItemsDisponiblesEscalando(aControles, ref puIndex);
			break;
		case TFlagsCombinacionesDisponible.FL_DISP_FUERA_DE_RANGO:
			RellenaTablaVisualizacionConItemsDisponiblesFueraRangoControl(aControles, ref puIndex);
			break;
		case TFlagsCombinacionesDisponible.FL_DISP_ASOMADO_A_VENTANA_EXTERIOR:
		// Looking out of an outer window, aiming through a window and the deactivating-none case
		// all show every item as unavailable and drop the active item.
		case TFlagsCombinacionesDisponible.FL_DISP_APUNTANDO_POR_VENTANA:
		case TFlagsCombinacionesDisponible.FL_NINGUNO_DISP_DESACTIVANDO:
		default:
			RellenaTablaVisualizacionConNingunItemDisponible(aControles, ref puIndex);
			break;
		case TFlagsCombinacionesDisponible.FL_TODOS_DISP:
			RellenaTablaVisualizacionConTodosLosItemsDisponibles(aControles, ref puIndex);
			break;
		case TFlagsCombinacionesDisponible.FL_DISP_DISTRAYENDO:
			RellenaTablaVisualizacionConItemsDisponiblesDistrayendo(aControles, ref puIndex);
			break;
		case TFlagsCombinacionesDisponible.FL_DISP_ESCONDIDO:
			RellenaTablaVisualizacionConItemsDisponiblesEscondido(aControles, ref puIndex);
			break;
		case TFlagsCombinacionesDisponible.FL_NINGUNO_DISP_SINDESACTIVAR:
			RellenaTablaVisualizacionConNingunItemDisponibleSinDesactivar(aControles, ref puIndex);
			break;
		}
		// Ranks the three meters by pairwise comparison: each meter gets a point for every other
		// meter it is below, and a tie goes to the second of the pair. Example: oxygen 30, effort
		// 50 and cold 80 give ranks 2, 1 and 0, so the lowest meter ranks highest.
		int rangoOxigeno = 0;
		int rangoEsfuerzo = 0;
		int rangoFrio = 0;
		if (infoAliado.nOxigeno < infoAliado.nEsfuerzo)
		{
			rangoOxigeno++;
		}
		else
		{
			rangoEsfuerzo++;
		}
		if (infoAliado.nOxigeno < infoAliado.nResistenciaFrio)
		{
			rangoOxigeno++;
		}
		else
		{
			rangoFrio++;
		}
		if (infoAliado.nEsfuerzo < infoAliado.nResistenciaFrio)
		{
			rangoEsfuerzo++;
		}
		else
		{
			rangoFrio++;
		}
		bool bOxigenoDebeVerse = CompruebaDebeVerseElOxigeno();
		bool bEsfuerzoDebeVerse = CompruebaDebeVerseElEsfuerzo();
		bool bResistenciaFrioDebeVerse = CompruebaDebeVerseLaResistenciaFrio();
		aControles[puIndex++].SetTriBarras(IdElem.Val.ELEM_TRIBARRAS, _bDisponible: true, Globals.g_pJuego.GetSupraInterfaz().GrupoPrincipalInterfazMostrado(), bOxigenoDebeVerse, bEsfuerzoDebeVerse, bResistenciaFrioDebeVerse, (int)infoAliado.nOxigeno, (int)infoAliado.nEsfuerzo, (int)infoAliado.nResistenciaFrio, rangoOxigeno, rangoEsfuerzo, rangoFrio);
		// Life as an integer percentage of the starting life; for example, 37 of 50 gives 74.
		// GetVidaInicial must not be 0.
		aControles[puIndex++].SetBarra(IdElem.Val.ELEM_BARRA_VIDA, _bDisponible: true, m_pBichoManejable.GetVidaActual() * 100 / m_pBichoManejable.GetVidaInicial());
		RellenaVisualizacionBatch(ref puIndex, aControles);
	}

	public override CBicho GetBicho()
	{
		return m_pBichoManejable;
	}

	public override IdAliado.Val GetId()
	{
		return m_Id;
	}

	public virtual CItemSimple GetItemActivo()
	{
		return m_pItemSubInterfazActivo;
	}

	public override CLinkedListPtr<CItemSimple> GetListaItemsSubInterfaz()
	{
		return m_ListaItemsSubInterfaz;
	}

	public override void MandaOrden(TOrdenUsuario pOrden, bool bDesactivarItem = false)
	{
		// The sending machine is stamped on every order, including orders that are only recorded.
		pOrden.IdMaquina = Globals.g_pInfoJuegoParticular.GetMiIdParticular();
		if (m_pBatch != null)
		{
			// With a batch linked, INACTIVO sends the order, GRABANDO records it without sending
			// and without deactivating the item even when asked, and EJECUTANDO (the default
			// branch) drops it. Without a batch, the order is always sent.
			switch (m_EstadoBatch)
			{
			default:
				return;
			case CSubInterfazMochila.TEstadoBatch.INACTIVO:
				if (bDesactivarItem)
				{
					DesactivaItemSubInterfaz();
				}
				Globals.g_pJuego.SendOrdenUsuario(m_pBichoManejable, pOrden);
				return;
			case CSubInterfazMochila.TEstadoBatch.GRABANDO:
				m_pBatch.RecibeOrdenUsuario(pOrden);
				return;
			}
		}
		if (bDesactivarItem)
		{
			DesactivaItemSubInterfaz();
		}
		Globals.g_pJuego.SendOrdenUsuario(m_pBichoManejable, pOrden);
	}

	public override void Activa()
	{
		base.Activa();
		// Selection shows the circle under the character and flashes the character, or its
		// vehicle.
		ActivaCirculoDeSeleccion();
		Flashea();
		CBicho bichoHabitaculoEnElQueEsta = m_pBichoManejable.GetBichoHabitaculoEnElQueEsta();
		CHabitaculo cHabitaculo = null;
		// Inside a vehicle other than an elevator, keyboard control starts when both habitaculo
		// flag bits tested here are set, the character is driving and not leaving, and keyboard
		// control is not already on.
		if (bichoHabitaculoEnElQueEsta != null && bichoHabitaculoEnElQueEsta.GetTipoBicho() != TipoBicho.TPB_ASCENSOR)
		{
			cHabitaculo = bichoHabitaculoEnElQueEsta.GetHabitaculo();
			cHabitaculo.GetTipo();
			if ((cHabitaculo.GetnFlags() & 1) != 0 && (cHabitaculo.GetnFlags() & 0x100) != 0 && !m_bControladoPorTeclado && m_pBichoManejable.GetUsaHab().EstaConduciendo() && m_pBichoManejable.GetEstadoFisico() != CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO)
			{
				TOrdenUsuario pOrden = new TOrdenUsuario();
				pOrden.RellenaValoresPorDefecto();
				pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_EMPIEZA_CONTROL_POR_TECLADO;
				pOrden.u.pBicho = bichoHabitaculoEnElQueEsta;
				MandaOrden(pOrden);
				m_bControladoPorTeclado = true;
			}
		}
		else if (m_pBichoManejable.GetAsientoConductorEnElQueEsta() != null && !m_bControladoPorTeclado && m_pBichoManejable.GetEstadoFisico() != CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO)
		{
			// A driver seat outside a habitaculo also starts keyboard control; the order targets
			// bichoHabitaculoEnElQueEsta as found above.
			TOrdenUsuario pOrden2 = new TOrdenUsuario();
			pOrden2.RellenaValoresPorDefecto();
			pOrden2.m_Verbo = TOrdenUsuario.Verbo.Val.V_EMPIEZA_CONTROL_POR_TECLADO;
			pOrden2.u.pBicho = bichoHabitaculoEnElQueEsta;
			MandaOrden(pOrden2);
			m_bControladoPorTeclado = true;
		}
		// The stored camera angles are refreshed only when the selected viewer shows this
		// character's scenario and contains its position.
		if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() == m_pBichoManejable.m_nEscenario && Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().Contains(m_pBichoManejable.GetPos()))
		{
			ActualizaCamaraAsociada();
		}
	}

	public override void Desactiva()
	{
		base.Desactiva();
		DesactivaCirculoDeSeleccion();
		// Ends keyboard control started by Activa. The stop order goes through MandaOrden, so it
		// follows the batch state like any other order.
		if (m_bControladoPorTeclado)
		{
			CBicho bichoHabitaculoEnElQueEsta = m_pBichoManejable.GetBichoHabitaculoEnElQueEsta();
			TOrdenUsuario pOrden = new TOrdenUsuario();
			pOrden.RellenaValoresPorDefecto();
			pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TERMINA_CONTROL_POR_TECLADO;
			pOrden.u.pBicho = bichoHabitaculoEnElQueEsta;
			MandaOrden(pOrden);
			m_bControladoPorTeclado = false;
		}
		if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() == m_pBichoManejable.m_nEscenario && Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().Contains(m_pBichoManejable.GetPos()))
		{
			ActualizaCamaraAsociada();
		}
		TInfoAliado tInfoAliado = (m_pBichoManejable != null) ? m_pBichoManejable.GetInfoAliado() : null;
		// A character still firing the flamethrower when deselected is told to stop.
		if (tInfoAliado != null && tInfoAliado.bDisparandoLanzallamas)
		{
			TOrdenUsuario pOrden2 = new TOrdenUsuario();
			pOrden2.RellenaValoresPorDefecto();
			pOrden2.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DISPARAR_LANZALLAMAS;
			MandaOrden(pOrden2);
		}
	}

	public override void Reactiva()
	{
		// Applies the zoom lock again if the character was peeking into a 2D scene when control
		// last left it.
		if (m_bVisorBloqueado)
		{
			BloqueaVisor();
		}
	}

	public override void ActivaCirculoDeSeleccion()
	{
		if (m_pBichoManejable != null)
		{
			m_pBichoManejable.Anim_SetCirculoSeleccion(TipoCirculoSeleccion.TYPE1);
		}
	}

	public override void DesactivaCirculoDeSeleccion()
	{
		if (m_pBichoManejable != null)
		{
			m_pBichoManejable.Anim_SetCirculoSeleccion(TipoCirculoSeleccion.NONE);
		}
	}

	public override void Flashea()
	{
		if (m_pBichoManejable != null)
		{
			// Inside a vehicle, the vehicle flashes instead of the character.
			if (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null)
			{
				m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().FlasheaPorSeleccion();
			}
			else
			{
				m_pBichoManejable.FlasheaPorSeleccion();
			}
		}
	}

	public override void SetCONTROLPulsado(bool bPulsado, bool bCursorEnVisor, TDescPosicionCursor pDescPosCursor)
	{
		// Acts only when the key state changes. The cursor is chosen again only when no item is
		// active and the pointer is in the viewer; with an active item, the item's cursor stays.
		if (bPulsado != m_bCONTROLPulsado)
		{
			m_bCONTROLPulsado = bPulsado;
			if (m_pItemSubInterfazActivo == null && bCursorEnVisor)
			{
				SeleccionaCursorLogicoSinItemActivo();
				m_nCursorGrafico = m_pCursorLogico.GetCursorGrafico(pDescPosCursor, m_pBichoManejable);
			}
		}
	}

	public override void SetENTERPulsado(bool bPulsado, bool bCursorEnVisor, TDescPosicionCursor pDescPosCursor)
	{
		if (bPulsado != m_bENTERPulsado)
		{
			m_bENTERPulsado = bPulsado;
		}
	}

	public override void SetSHIFTPulsado(bool bPulsado, bool bCursorEnVisor, TDescPosicionCursor pDescPosCursor)
	{
		if (bPulsado != m_bSHIFTPulsado)
		{
			m_bSHIFTPulsado = bPulsado;
			// With no item, or when SHIFT goes down over the viewer, the no-item cursor is chosen,
			// and SHIFT picks the sensitive variants. Otherwise, for example when SHIFT is
			// released with an item active, the item's own cursor is restored.
			if (m_pItemSubInterfazActivo == null || (m_bSHIFTPulsado && bCursorEnVisor))
			{
				SeleccionaCursorLogicoSinItemActivo();
				m_nCursorGrafico = m_pCursorLogico.GetCursorGrafico(pDescPosCursor, m_pBichoManejable);
			}
			else
			{
				m_nCursorLogicoId = m_pItemSubInterfazActivo.GetCursorLogico();
				m_pCursorLogico = CTablaCLS.FindCursorLogicoSimple(m_nCursorLogicoId);
			}
		}
	}

	public override void NotificaCambioDeEscenario(int iNuevoEscenario)
	{
	}

	public override void SetGestionarCambioDeCamara(bool bGestionar)
	{
		m_bGestionarCambioDeCamara = bGestionar;
	}

	public override void ActualizaCamaraAsociada()
	{
		CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
		if (gestorVentanasVisor != null)
		{
			CVentanaVisorMundo visorMundoSeleccionado = gestorVentanasVisor.GetVisorMundoSeleccionado();
			if (visorMundoSeleccionado != null)
			{
				// Both angles are read in degrees from the selected viewer.
				m_InfoCamaraAsociada.fGiro = visorMundoSeleccionado.GetGiro().GetGrados();
				m_InfoCamaraAsociada.fInclinacion = visorMundoSeleccionado.GetInclinacion().GetGrados();
			}
		}
	}

	public override TInfoCamaraAsociada GetInfoCamaraAsociada()
	{
		return m_InfoCamaraAsociada;
	}

	public override TAngulo GetDeltaAngGiro()
	{
		// Example: 100 units to the right gives -20 degrees of turn, and the ±225 clamp limits the
		// turn to ±45 degrees.
		return TAngulo.MakeAnguloGrados(m_iDespRatonX * -0.2f);
	}

	public override TAngulo GetDeltaAngInclinacion()
	{
		// Example: the Y clamp of -80..40 limits the tilt to -16..8 degrees.
		return TAngulo.MakeAnguloGrados(m_iDespRatonY * 0.2f);
	}

	public override void NotificaMeAsomoAEscenario2D()
	{
		// Locks only when this interface is the active one; the unlock below runs regardless.
		if (m_bActivo)
		{
			BloqueaVisor();
		}
	}

	public override void NotificaDejoDeAsomarmeAEscenario2D()
	{
		DesbloqueaVisor();
	}

	public override void Run_VentanaDramatica()
	{
		RunVentanaDramaticaInfoBomba();
	}

	public override bool CompruebaVisorBloqueado()
	{
		return m_bVisorBloqueado;
	}

	public CSubInterfazMochila.TEstadoBatch GetEstadoBatch()
	{
		return m_EstadoBatch;
	}

	public override void GetSecuenciaCara(TValoresAnimacionCara tCaraSolicitada)
	{
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		TEstadoFacial estadoFacialBase = infoAliado.EstadoFacialBase;
		TEstadoFacial estadoFacialPuntual = infoAliado.EstadoFacialPuntual;
		// The base and momentary expressions are mapped separately. If this character has no
		// animation for a mapped sequence (-1), it falls back to IDSEC_QUIETO or IDSEC_INQUIETO.
		IdSecCara3d.Val idSec = BuscarIDSECPorEstFacialBase(estadoFacialBase);
		IdSecCara3d.Val iDSECPorEstFacialPuntual = BuscarIDSECPorEstFacialPuntual(estadoFacialPuntual);
		if (TablaAnimsCarasInterfaz.GetAnim3DPorId(m_Id, idSec) == -1)
		{
			idSec = IdSecCara3d.Val.IDSEC_QUIETO;
		}
		if (TablaAnimsCarasInterfaz.GetAnim3DPorId(m_Id, iDSECPorEstFacialPuntual) == -1)
		{
			iDSECPorEstFacialPuntual = IdSecCara3d.Val.IDSEC_INQUIETO;
		}
		tCaraSolicitada.Ids = TablaAnimsCarasInterfaz.GetSecuenciaPorIDSEC(m_Id, idSec);
		tCaraSolicitada.IdAniPuntual = TablaAnimsCarasInterfaz.GetAnim3DPorId(m_Id, iDSECPorEstFacialPuntual);
		// Speaking, agreeing and denying force the momentary animation; still, effort, stealth and
		// skull force the base animation.
		tCaraSolicitada.ForzarPuntual = CalcularSiForzarAnimacionCaraPuntual(iDSECPorEstFacialPuntual);
		tCaraSolicitada.iNumFramesPuntual = TablaAnimsCarasInterfaz.GetNumFramesPorIDSEC(m_Id, iDSECPorEstFacialPuntual);
		tCaraSolicitada.IdAniBase = TablaAnimsCarasInterfaz.GetAnim3DPorId(m_Id, idSec);
		tCaraSolicitada.ForzarBase = CalcularSiForzarAnimacionCaraBase(idSec);
		tCaraSolicitada.iNumFramesBase = TablaAnimsCarasInterfaz.GetNumFramesPorIDSEC(m_Id, idSec);
		tCaraSolicitada.Aspecto = (int)infoAliado.AspectoFacial;
	}

	public override int Serialise(ISavRW _pRW)
	{
		int result = 0;
		if (_pRW.IsReading())
		{
			// Loading starts from defaults, which also clears m_pBatch; after loading, m_pBatch
			// stays null until LigaBatch is called.
			BorraVars();
		}
		result = base.Serialise(_pRW);
		// Fields are read and written in one fixed order by the same calls, so adding or moving a
		// field changes the save layout. Enum values are stored as single bytes and must fit
		// 0..255.
		if (IsOk() && result == 0)
		{
			m_EstadoBatch = (CSubInterfazMochila.TEstadoBatch)_pRW.savType((byte)m_EstadoBatch);
			// The character pointer is restored before MiSav, which reads the character's token
			// when loading.
			m_pBichoManejable = _pRW.savPtr(m_pBichoManejable);
			m_iIndiceItemQueDejaCursorCONTROL = _pRW.savType(m_iIndiceItemQueDejaCursorCONTROL);
			m_iIndiceItemCONTROLPistola = _pRW.savType(m_iIndiceItemCONTROLPistola);
			m_Id = (IdAliado.Val)_pRW.savType((byte)m_Id);
			m_nCursorGrafico = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorGrafico);
			m_nCursorLogicoId = (CLS.Val)_pRW.savType((byte)m_nCursorLogicoId);
			m_iDespRatonX = _pRW.savType(m_iDespRatonX);
			m_iDespRatonY = _pRW.savType(m_iDespRatonY);
			m_iTimerVentanaDramaticaInfoBomba = _pRW.savType(m_iTimerVentanaDramaticaInfoBomba);
			m_iNumVentanaDramaticaInfoBomba = _pRW.savType(m_iNumVentanaDramaticaInfoBomba);
			m_bVentanaDramaticaInfoBomba = _pRW.savType(m_bVentanaDramaticaInfoBomba);
			m_bDeboActivarVentanaDramatica = _pRW.savType(m_bDeboActivarVentanaDramatica);
			m_bDeboDesactivarVentanaDramatica = _pRW.savType(m_bDeboDesactivarVentanaDramatica);
			m_bVentanaDramaticaActiva = _pRW.savType(m_bVentanaDramaticaActiva);
			// Items and the active item are saved between the dramatic-window flags and the camera
			// info.
			MiSav(_pRW);
			m_InfoCamaraAsociada.Serialise(_pRW);
			m_bGestionarCambioDeCamara = _pRW.savType(m_bGestionarCambioDeCamara);
			m_bVisorBloqueado = _pRW.savType(m_bVisorBloqueado);
			m_IdVVM = _pRW.savType(m_IdVVM);
			m_iEscenarioAnterior = _pRW.savType(m_iEscenarioAnterior);
			m_bEsperandoParaSumergirCamara = _pRW.savType(m_bEsperandoParaSumergirCamara);
			m_iTimerEsperandoParaSumergirCamara = _pRW.savType(m_iTimerEsperandoParaSumergirCamara);
			m_iEscenarioSumergirse = _pRW.savType(m_iEscenarioSumergirse);
		}
		return result;
	}

	private void CompruebaGestionaEstadoTeclas()
	{
		TOrdenUsuario pOrden = new TOrdenUsuario();
		pOrden.RellenaValoresPorDefecto();
		bool hayTecla = false;
		// Key states are sampled every frame. Only held keys produce an order, so releasing every
		// key sends nothing.
		pOrden.u.InfoControlTeclado.bIzquierda = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_VEHICULO_LEFT);
		pOrden.u.InfoControlTeclado.bDerecha = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_VEHICULO_RIGHT);
		pOrden.u.InfoControlTeclado.bArriba = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_VEHICULO_UP);
		pOrden.u.InfoControlTeclado.bAbajo = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_VEHICULO_DOWN);
		pOrden.u.InfoControlTeclado.bTurbo = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_VEHICULO_TURBO);
		pOrden.u.InfoControlTeclado.bEmerge = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_EMERGER);
		pOrden.u.InfoControlTeclado.bSumerge = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_SUMERGIR);
		pOrden.u.InfoControlTeclado.bSuperTurbo = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_VEHICULO_SUPERTURBO);
		// For vehicles only the four directions count, so turbo or super-turbo alone send no
		// order.
		if (pOrden.u.InfoControlTeclado.bAbajo || pOrden.u.InfoControlTeclado.bArriba || pOrden.u.InfoControlTeclado.bDerecha || pOrden.u.InfoControlTeclado.bIzquierda)
		{
			hayTecla = true;
		}
		// Diving also counts the emerge and sink keys, and any counted key drops the active item
		// before the dive order is sent.
		if (m_bModoBuzo)
		{
			pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_BUCEA_SEGUN_TECLADO;
			if (pOrden.u.InfoControlTeclado.bEmerge || pOrden.u.InfoControlTeclado.bSumerge)
			{
				hayTecla = true;
			}
			if (hayTecla)
			{
				DesactivaItemSubInterfaz();
			}
		}
		else if (hayTecla)
		{
			m_pBichoManejable.GetBichoHabitaculoEnElQueEsta();
			pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_CONDUCE_SEGUN_TECLADO;
		}
		if (hayTecla)
		{
			MandaOrden(pOrden);
		}
	}

	/// <summary>
	/// Returns 1 when the list refuses the item and 0 otherwise; callers treat any nonzero value as
	/// failure.
	/// </summary>
	private int AddItemSubInterfaz(CItemSimple pItemSubInterfaz)
	{
		int result = 0;
		if (!m_ListaItemsSubInterfaz.Inserta(pItemSubInterfaz))
		{
			result = 1;
		}
		return result;
	}

	private int BorraItemSubInterfaz(CItemSimple pItemSubInterfaz)
	{
		int result = 0;
		if (!m_ListaItemsSubInterfaz.Saca(pItemSubInterfaz))
		{
			result = 1;
		}
		return result;
	}

	private void ActivaItemSubInterfaz(CItemSimple pItemSubInterfaz)
	{
		// The item may refuse to activate, so it is adopted only if it then reports itself active.
		pItemSubInterfaz.IniciaActivacion(m_pBichoManejable);
		if (pItemSubInterfaz.CompruebaEstasActivo())
		{
			m_pItemSubInterfazActivo = pItemSubInterfaz;
			m_Estado = CSubInterfaz.TEstado.ITEM_ACTIVO;
			m_nCursorLogicoId = m_pItemSubInterfazActivo.GetCursorLogico();
			m_pCursorLogico = CTablaCLS.FindCursorLogicoSimple(m_nCursorLogicoId);
			// Remembers this item's CONTROL-cursor row, if it has one.
			CompruebaCursorCONTROL();
		}
	}

	private void DesactivaItemSubInterfaz()
	{
		if (m_pItemSubInterfazActivo != null)
		{
			// The item's own Desactiva is called only while the item still reports active; the
			// reference and the cursor are reset either way.
			if (m_pItemSubInterfazActivo.CompruebaEstasActivo())
			{
				m_pItemSubInterfazActivo.Desactiva(m_pBichoManejable);
			}
			m_pItemSubInterfazActivo = null;
			SeleccionaCursorLogicoSinItemActivo();
		}
	}

	private void SeleccionaCursorLogicoSinItemActivo()
	{
		// Starts from the arrow (the whisky arrow for that character), and held SHIFT replaces it
		// with the sensitive cursor. The chain below picks the first matching situation, and
		// branches that assign nothing keep this default.
		CLS.Val cursorLogicoId = BuscaCursorLogicoFlechaPorBicho(m_pBichoManejable);
		if (m_bSHIFTPulsado)
		{
			cursorLogicoId = CLS.Val.CUR_SENSIBLE_S;
		}
		CBicho bichoHabitaculoEnElQueEsta = m_pBichoManejable.GetBichoHabitaculoEnElQueEsta();
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		// For ID_WHISKY the chain stops here, so neither SHIFT nor the physical state changes this
		// character's cursor.
		if (m_Id == IdAliado.Val.ID_WHISKY)
		{
			cursorLogicoId = CLS.Val.CUR_FLECHA_WHISKY_S;
		}
		else if (bichoHabitaculoEnElQueEsta != null)
		{
			CHabitaculo cHabitaculo = bichoHabitaculoEnElQueEsta.GetHabitaculo();
			CHabitaculo.TType tType = cHabitaculo.GetTipo();
			switch (tType)
			{
			case CHabitaculo.TType.ASCENSOR:
				cursorLogicoId = CLS.Val.CUR_ESCALAR_S;
				break;
			case CHabitaculo.TType.NIDO_AMETRALLADORAS:
			case CHabitaculo.TType.CANION_ESTATICO:
				cursorLogicoId = CLS.Val.CUR_ARMA_ESTATICA_S;
				break;
			case CHabitaculo.TType.TANQUE:
			case CHabitaculo.TType.CAMION:
			case CHabitaculo.TType.ZODIAC:
			case CHabitaculo.TType.TANQUE_ANFIBIO:
			case CHabitaculo.TType.WILLIS:
			case CHabitaculo.TType.LANCHA_MOTORA:
				// In a vehicle, CONTROL gives the vehicle firing cursor only when the habitaculo
				// flag bit tested here is set and someone aboard can fire. Otherwise a driver gets
				// the driving cursor and a passenger keeps the default.
				if (m_bCONTROLPulsado && (cHabitaculo.GetnFlags() & 0x80) != 0 && Misc.CompruebaElVehiculoTieneAlguienDentroQuePuedaDisparar(cHabitaculo))
				{
					cursorLogicoId = CLS.Val.CUR_VEHICULO_DISPARA_S;
				}
				else if (m_pBichoManejable.GetUsaHab().EstaConduciendo())
				{
					cursorLogicoId = CLS.Val.CUR_CONDUCIR_S;
				}
				break;
			case CHabitaculo.TType.GLOBO:
			{
				TInfoGloboAerostatico tInfoGloboAerostatico = (TInfoGloboAerostatico)bichoHabitaculoEnElQueEsta.GetInfoEspecial();
				if (tInfoGloboAerostatico != null)
				{
					TEstadoInternoGloboAerostatico estadoInterno = tInfoGloboAerostatico.GetEstadoInterno();
					// A balloon shows the driving cursor only while it rises or descends.
					if (estadoInterno == TEstadoInternoGloboAerostatico.E_GA_SUBIENDO || estadoInterno == TEstadoInternoGloboAerostatico.E_GA_BAJANDO)
					{
						cursorLogicoId = CLS.Val.CUR_CONDUCIR_S;
					}
				}
				break;
			}
			}
		}
		else if (m_pBichoManejable.CompruebaEstaMirandoPorVentana())
		{
			// Looking through a window, one flag gives the rifle-transfer cursor. Under the other
			// flags the cursor depends on the keys, with SHIFT checked before CONTROL; with
			// neither held, the peek cursor is used.
			if (infoAliado.FlagsGenerales.IsSet(4096u))
			{
				cursorLogicoId = CLS.Val.CUR_RIFLE_TRANSFER_S;
			}
			else if (infoAliado.FlagsGenerales.IsAnySet(2147487488u))
			{
				if (m_bSHIFTPulsado)
				{
					cursorLogicoId = CLS.Val.CUR_SENSIBLE_VENTANA_S;
				}
				else if (!m_bCONTROLPulsado)
				{
					cursorLogicoId = CLS.Val.CUR_ASOMADO_S;
				}
				else
				{
					cursorLogicoId = SeleccionaCursorLogicoConCONTROLPulsado();
				}
			}
		}
		else if (infoAliado.pTransferPorElQueCotilleo != null || infoAliado.FlagsGenerales.IsAnySet(2147487488u))
		{
			// Snooping through a transfer, or the same window flags set without looking through a
			// window, shows the peek cursor with no key variants.
			cursorLogicoId = CLS.Val.CUR_ASOMADO_S;
		}
		else if (m_pBichoManejable.GetAsientoArtilleroEnElQueEsta() != null)
		{
			cursorLogicoId = CLS.Val.CUR_VEHICULO_DISPARA_S;
		}
		else if (m_pBichoManejable.GetAsientoConductorEnElQueEsta() != null)
		{
			cursorLogicoId = CLS.Val.CUR_CONDUCIR_S;
		}
		else if (m_pBichoManejable.GetFlagsVisibilidad().IsSet(8) && infoAliado.pBichoDistraido != null)
		{
			cursorLogicoId = CLS.Val.CUR_GORRA_S;
		}
		else if (infoAliado.FlagsGenerales.IsAnySet(786432u))
		{
			cursorLogicoId = CLS.Val.CUR_FLECHA_S;
		}
		else
		{
			// States not listed here, and listed states whose conditions fail, keep the default
			// set at the start of the method.
			switch (m_pBichoManejable.GetEstadoFisico())
			{
			case CBicho.TEstadoFisico.FST_ANDANDO:
			case CBicho.TEstadoFisico.FST_AGACHADO:
			case CBicho.TEstadoFisico.FST_PEGADO_PARED:
				if (m_bCONTROLPulsado)
				{
					cursorLogicoId = SeleccionaCursorLogicoConCONTROLPulsado();
				}
				break;
			case CBicho.TEstadoFisico.FST_CAMBIANDO_DE_FACHADA:
			case CBicho.TEstadoFisico.FST_ENFACHADA:
				if (infoAliado.FlagsPuedo.IsSet(2048u))
				{
					cursorLogicoId = CLS.Val.CUR_CRAMPEAR_FACHADA_S;
				}
				else if (infoAliado.FlagsPuedo.IsSet(4096u))
				{
					cursorLogicoId = CLS.Val.CUR_TREPAR_FACHADA_S;
				}
				break;
			case CBicho.TEstadoFisico.FST_ESCALANDO:
			case CBicho.TEstadoFisico.FST_COGIENDO_ESCALA:
			case CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA:
			case CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO:
				cursorLogicoId = CLS.Val.CUR_ESCALAR_S;
				break;
			case CBicho.TEstadoFisico.FST_TREPANDO:
				if (m_bCONTROLPulsado)
				{
					cursorLogicoId = SeleccionaCursorLogicoConCONTROLPulsado();
					// While climbing, a CONTROL result of the plain arrow is replaced by the
					// climbing cursor, so the arrow never shows there.
					if (cursorLogicoId == CLS.Val.CUR_FLECHA_S)
					{
						cursorLogicoId = CLS.Val.CUR_ESCALAR_S;
					}
				}
				else
				{
					cursorLogicoId = CLS.Val.CUR_ESCALAR_S;
				}
				break;
			case CBicho.TEstadoFisico.FST_NADANDO:
				if (m_bSHIFTPulsado)
				{
					cursorLogicoId = CLS.Val.CUR_SENSIBLE_NADANDO_S;
				}
				else
				{
					cursorLogicoId = CLS.Val.CUR_NADAR_S;
				}
				break;
			case CBicho.TEstadoFisico.FST_BUCEANDO:
				if (m_bCONTROLPulsado)
				{
					cursorLogicoId = SeleccionaCursorLogicoConCONTROLPulsado();
				}
				else if (m_bSHIFTPulsado)
				{
					cursorLogicoId = CLS.Val.CUR_SENSIBLE_BUCEANDO_S;
				}
				else
				{
					cursorLogicoId = CLS.Val.CUR_BUCEAR_S;
				}
				break;
			case CBicho.TEstadoFisico.FST_PASANDO_CABLE:
				cursorLogicoId = CLS.Val.CUR_CABLE_S;
				break;
			case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
				// Holding SHIFT while carrying a dead body, or one with visibility flag 27, gives
				// the load-body cursor.
				if (TransportoBichoArrojablePorTransfer(m_pBichoManejable) && m_bSHIFTPulsado)
				{
					cursorLogicoId = CLS.Val.CUR_SENSIBLE_CARGAR_CUERPO;
				}
				break;
			}
		}
		// Cursor objects are swapped only when the id changes, and the old cursor is deactivated
		// first. Calling this every frame therefore leaves an unchanged cursor alone.
		if (cursorLogicoId != m_nCursorLogicoId)
		{
			if (m_pCursorLogico != null)
			{
				m_pCursorLogico.DesactivaCursor();
			}
			m_nCursorLogicoId = cursorLogicoId;
			m_pCursorLogico = CTablaCLS.FindCursorLogicoSimple(m_nCursorLogicoId);
		}
	}

	private void CompruebaPulsadoElementoBatch(IdElem.Val idElem)
	{
		// Each button starts its action from INACTIVO; a press in any other state calls the
		// matching end method, which returns the state to INACTIVO.
		switch (idElem)
		{
		case IdElem.Val.ELEM_RECBATCH:
			if (m_EstadoBatch == CSubInterfazMochila.TEstadoBatch.INACTIVO)
			{
				IniciaGrabacionBatch();
			}
			else
			{
				FinalizaGrabacionBatch();
			}
			break;
		case IdElem.Val.ELEM_PLAYBATCH:
			if (m_EstadoBatch == CSubInterfazMochila.TEstadoBatch.INACTIVO)
			{
				IniciaBatch();
			}
			else
			{
				FinalizaBatch();
			}
			break;
		}
	}

	private bool PuedeApostarse(TInfoAliado pInfoAliado)
	{
		bool result = false;
		// Needs the FlagsPuedo permission bit tested here, and then the last weapon used must be
		// carried and loaded. When it is not, SetUpNewGun is called but the result of this call
		// stays false. With no weapon yet, the result is whatever SetUpNewGun found, and other
		// weapon types give false.
		if (pInfoAliado.FlagsPuedo.IsSet(16384u))
		{
			switch (pInfoAliado.UltimaArmaUsadaGD)
			{
			case TTipoArma.ARMA_PISTOLA:
				// Each weapon uses the same test as SetUpNewGun: its carried flag number plus
				// nonzero ammo.
				result = pInfoAliado.FlagsLleva.IsSetFlagNum(6u) && pInfoAliado.uNumBalasPistola != 0;
				if (!result)
				{
					SetUpNewGun(pInfoAliado);
				}
				break;
			case TTipoArma.ARMA_RIFLECORTO:
				result = (pInfoAliado.FlagsLleva.IsSetFlagNum(42u) && pInfoAliado.uNumBalasRifleCorto != 0);
				if (!result)
				{
					SetUpNewGun(pInfoAliado);
				}
				break;
			case TTipoArma.ARMA_METRALLETA:
				result = (pInfoAliado.FlagsLleva.IsSetFlagNum(41u) && pInfoAliado.uNumBalasMetralleta != 0);
				if (!result)
				{
					SetUpNewGun(pInfoAliado);
				}
				break;
			case TTipoArma.ARMA_BAZOOKA:
				result = (pInfoAliado.FlagsLleva.IsSetFlagNum(24u) && pInfoAliado.uNumBalasBazooka != 0);
				if (!result)
				{
					SetUpNewGun(pInfoAliado);
				}
				break;
			case TTipoArma.ARMA_NINGUNA:
				result = SetUpNewGun(pInfoAliado);
				break;
			}
		}
		return result;
	}

	private bool SetUpNewGun(TInfoAliado pInfoAliado)
	{
		// Works on the selected character's behaviour object, cast to CComporUsuario. It calls
		// GDisparoSetArma once for each loaded weapon, in the order pistol, short rifle, machine
		// gun, bazooka, and returns true if any weapon was loaded.
		CComporUsuario cComporUsuario = (CComporUsuario)MiscConsolas.Pri_GetBichoSeleccionado().GetCompor();
		bool tienePistola = pInfoAliado.FlagsLleva.IsSetFlagNum(6u) && pInfoAliado.uNumBalasPistola != 0;
		bool tieneRifleCorto = pInfoAliado.FlagsLleva.IsSetFlagNum(42u) && pInfoAliado.uNumBalasRifleCorto != 0;
		bool tieneMetralleta = pInfoAliado.FlagsLleva.IsSetFlagNum(41u) && pInfoAliado.uNumBalasMetralleta != 0;
		bool tieneBazooka = pInfoAliado.FlagsLleva.IsSetFlagNum(24u) && pInfoAliado.uNumBalasBazooka != 0;
		if (tienePistola)
		{
			cComporUsuario.GDisparoSetArma(TTipoArma.ARMA_PISTOLA);
		}
		if (tieneRifleCorto)
		{
			cComporUsuario.GDisparoSetArma(TTipoArma.ARMA_RIFLECORTO);
		}
		if (tieneMetralleta)
		{
			cComporUsuario.GDisparoSetArma(TTipoArma.ARMA_METRALLETA);
		}
		if (tieneBazooka)
		{
			cComporUsuario.GDisparoSetArma(TTipoArma.ARMA_BAZOOKA);
		}
		return tienePistola || tieneRifleCorto || tieneMetralleta || tieneBazooka;
	}

	/// <summary>
	/// Every filler below has the same shape: walk the items with the shared iterator, write
	/// exactly one entry for each through SetCurrentItem, and drop the active item when it is shown
	/// unavailable. Here every item is unavailable, and the active one is dropped unless bit 65536
	/// of FlagsGenerales is set.
	/// </summary>
	private void RellenaTablaVisualizacionConNingunItemDisponible(TEstadoControl[] aControles, ref uint puIndex)
	{
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			SetCurrentItem(ref puIndex, aControles, cItemSimple.GetIdElem(), bDisponible: false, bIluminado: false);
			if (cItemSimple == m_pItemSubInterfazActivo && !infoAliado.FlagsGenerales.IsSet(65536u))
			{
				DesactivaItemSubInterfaz();
			}
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
	}

	/// <summary>
	/// Same as above, but the active item is kept.
	/// </summary>
	private void RellenaTablaVisualizacionConNingunItemDisponibleSinDesactivar(TEstadoControl[] aControles, ref uint puIndex)
	{
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		m_pBichoManejable.GetInfoAliado();
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			SetCurrentItem(ref puIndex, aControles, cItemSimple.GetIdElem(), bDisponible: false, bIluminado: false);
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
	}

	/// <summary>
	/// Items usable inside a habitaculo. Disguise and dress changes are shown but locked while the
	/// character's flag 4 is set or its vehicle is being watched (EstaSiendoVistoPorAlemanes), and
	/// food is locked at full life.
	/// </summary>
	private void RellenaTablaVisualizacionConItemsDisponiblesEnHabitaculo(TEstadoControl[] aControles, ref uint puIndex)
	{
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		TTipoTraje tipoTraje = infoAliado.TipoTraje;
		int rangoTraje = infoAliado.RangoTraje;
		CBicho bichoHabitaculoEnElQueEsta = m_pBichoManejable.GetBichoHabitaculoEnElQueEsta();
		CHabitaculo cHabitaculo = null;
		if (bichoHabitaculoEnElQueEsta != null)
		{
			cHabitaculo = bichoHabitaculoEnElQueEsta.GetHabitaculo();
		}
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			bool _anIdElem = false;
			bool bBloqueado = false;
			bool bIluminado = cItemSimple == m_pItemSubInterfazActivo;
			IdElem.Val idElem = cItemSimple.GetIdElem();
			switch (cItemSimple.GetIdItem())
			{
			case IdItemSimple.Val.IT_SALIR_S:
				// Exit shows whenever the character is inside a habitaculo. It is locked while an
				// elevator moves, while a balloon is in any state other than 0, and while a
				// vehicle moves unless this character is the driver.
				if (cHabitaculo != null)
				{
					_anIdElem = true;
					TipoBicho tipoBicho = bichoHabitaculoEnElQueEsta.GetTipoBicho();
					switch (tipoBicho)
					{
					case TipoBicho.TPB_ASCENSOR:
					case TipoBicho.TPB_ASCENSOR_INTERESCENARIOS:
						{
							TInfoAscensor tInfoAscensor = (TInfoAscensor)bichoHabitaculoEnElQueEsta.GetInfoEspecial();
							if (tInfoAscensor != null && tInfoAscensor.bSeEstaMoviendo)
							{
								bBloqueado = true;
							}
							break;
						}
					case TipoBicho.TPB_GLOBOAEROSTATICO:
						{
							TInfoGloboAerostatico tInfoGloboAerostatico = (TInfoGloboAerostatico)bichoHabitaculoEnElQueEsta.GetInfoEspecial();
							if (tInfoGloboAerostatico != null && tInfoGloboAerostatico.GetEstadoInterno() != 0)
							{
								bBloqueado = true;
							}
							break;
						}
					case TipoBicho.TPB_VEHICULO:
						{
							TInfoVehiculo tInfoVehiculo = (TInfoVehiculo)bichoHabitaculoEnElQueEsta.GetInfoEspecial();
							if (tInfoVehiculo != null && tInfoVehiculo.EstaEnMovimiento() && !m_pBichoManejable.GetUsaHab().EstaConduciendo())
							{
								bBloqueado = true;
							}
							break;
						}
					}
				}
				break;
			case IdItemSimple.Val.IT_TECLADOON_S:
				_anIdElem = infoAliado.FlagsGenerales.IsSet(32u);
				break;
			case IdItemSimple.Val.IT_TECLADOOFF_S:
				_anIdElem = infoAliado.FlagsGenerales.IsSet(64u);
				break;
			case IdItemSimple.Val.IT_PONER_TRAJE_BUZO_S:
				_anIdElem = (infoAliado.FlagsLleva.IsSetFlagNum(32u) && tipoTraje != TTipoTraje.TRAJEBUZO);
				break;
			case IdItemSimple.Val.IT_QUITAR_TRAJE_BUZO_S:
				_anIdElem = tipoTraje == TTipoTraje.TRAJEBUZO;
				break;
			case IdItemSimple.Val.IT_PONER_VESTIDONATACHA_JAPO_S:
				if (tipoTraje != TTipoTraje.VESTIDONATACHA && infoAliado.FlagsLleva.IsSetFlagNum(40u))
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
					{
						bBloqueado = true;
					}
				}
				break;
			case IdItemSimple.Val.IT_PONER_VESTIDONATACHA_S:
				if (tipoTraje != TTipoTraje.VESTIDONATACHA && infoAliado.FlagsLleva.IsSetFlagNum(39u))
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
					{
						bBloqueado = true;
					}
				}
				break;
			case IdItemSimple.Val.IT_QUITAR_VESTIDONATACHA_S:
				if (tipoTraje == TTipoTraje.VESTIDONATACHA)
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
					{
						bBloqueado = true;
					}
				}
				break;
			case IdItemSimple.Val.IT_LATA_COMIDA_S:
				if (infoAliado.FlagsLleva.IsSetFlagNum(52u))
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetVidaActual() == m_pBichoManejable.GetVidaInicial())
					{
						bBloqueado = true;
					}
				}
				break;
			case IdItemSimple.Val.IT_DISFRAZSOLDADO_S:
				// Each disguise is hidden when RangoTraje already equals the value checked in its
				// condition.
				if (infoAliado.FlagsLleva.IsSetFlagNum(15u) && rangoTraje != 1)
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
					{
						bBloqueado = true;
					}
				}
				break;
			case IdItemSimple.Val.IT_DISFRAZPATRULLERO_S:
				if (infoAliado.FlagsLleva.IsSetFlagNum(16u) && rangoTraje != 1)
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
					{
						bBloqueado = true;
					}
				}
				break;
			case IdItemSimple.Val.IT_DISFRAZCABO_S:
				if (infoAliado.FlagsLleva.IsSetFlagNum(17u) && rangoTraje != 2)
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
					{
						bBloqueado = true;
					}
				}
				break;
			case IdItemSimple.Val.IT_DISFRAZOFICIAL_S:
				if (infoAliado.FlagsLleva.IsSetFlagNum(18u) && rangoTraje != 3)
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
					{
						bBloqueado = true;
					}
				}
				break;
			case IdItemSimple.Val.IT_DISFRAZCIVIL_S:
				// The civilian option shows only when TipoTraje is none of the values listed here.
				if (tipoTraje != TTipoTraje.NINGUNTRAJE && tipoTraje != TTipoTraje.VESTIDONATACHA && tipoTraje != TTipoTraje.TRAJEBUZO && tipoTraje != TTipoTraje.TRAJEPRESO && tipoTraje != 0 && tipoTraje != TTipoTraje.TRAJENIEVEALIADO)
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
					{
						bBloqueado = true;
					}
				}
				break;
			case IdItemSimple.Val.IT_DISFRAZSOLDADOJAPONES_S:
				if (infoAliado.FlagsLleva.IsSetFlagNum(63u) && rangoTraje != 1)
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
					{
						bBloqueado = true;
					}
				}
				break;
			case IdItemSimple.Val.IT_DESPEGAR_S:
			{
				CBicho bichoHabitaculo = m_pBichoManejable.GetBichoHabitaculoEnElQueEsta();
				if (bichoHabitaculo != null && bichoHabitaculo.GetTipoBicho() == TipoBicho.TPB_GLOBOAEROSTATICO)
				{
					TInfoGloboAerostatico tInfoGlobo = (TInfoGloboAerostatico)bichoHabitaculo.GetInfoEspecial();
					// Take-off shows only for a balloon at rest. Landing shows only while the
					// balloon rises or descends, and it is locked where the balloon's behaviour
					// says it cannot descend.
					if (tInfoGlobo != null && tInfoGlobo.GetEstadoInterno() == TEstadoInternoGloboAerostatico.E_GA_INACTIVO)
					{
						_anIdElem = true;
					}
				}
				break;
			}
			case IdItemSimple.Val.IT_ATERRIZAR_S:
			{
				CBicho bichoHabitaculo = m_pBichoManejable.GetBichoHabitaculoEnElQueEsta();
				if (bichoHabitaculo != null && bichoHabitaculo.GetTipoBicho() == TipoBicho.TPB_GLOBOAEROSTATICO)
				{
					TInfoGloboAerostatico tInfoGlobo = (TInfoGloboAerostatico)bichoHabitaculo.GetInfoEspecial();
					if (tInfoGlobo != null)
					{
						TEstadoInternoGloboAerostatico estadoInterno = tInfoGlobo.GetEstadoInterno();
						if (estadoInterno == TEstadoInternoGloboAerostatico.E_GA_SUBIENDO || estadoInterno == TEstadoInternoGloboAerostatico.E_GA_BAJANDO)
						{
							_anIdElem = true;
						}
					}
					CComporGloboAerostatico cComporGloboAerostatico = (CComporGloboAerostatico)bichoHabitaculo.GetCompor();
					if (cComporGloboAerostatico != null && !cComporGloboAerostatico.EsPosibleBajar(bichoHabitaculo.GetPos(), bichoHabitaculo.GetSector()))
					{
						bBloqueado = true;
					}
				}
				break;
			}
			default:
				_anIdElem = false;
				break;
			}
			SetCurrentItem(ref puIndex, aControles, idElem, _anIdElem, bIluminado, bBloqueado);
			// An item shown unavailable here cannot stay active.
			if (!_anIdElem && cItemSimple == m_pItemSubInterfazActivo)
			{
				DesactivaItemSubInterfaz();
			}
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
	}

	/// <summary>
	/// While swimming only sinking and food exist. bIluminado2 carries availability and is passed
	/// as bDisponible.
	/// </summary>
	private void RellenaTablaVisualizacionConItemsDisponiblesNadando(TEstadoControl[] aControles, ref uint puIndex)
	{
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			bool bIluminado2 = false;
			bool bBloqueado = false;
			bool bIluminado = cItemSimple == m_pItemSubInterfazActivo;
			IdElem.Val idElem = cItemSimple.GetIdElem();
			switch (cItemSimple.GetIdItem())
			{
			case IdItemSimple.Val.IT_SUMERGIR_S:
				// Sinking needs FlagsPuedo bit 128.
				bIluminado2 = infoAliado.FlagsPuedo.IsSet(128u);
				break;
			case IdItemSimple.Val.IT_LATA_COMIDA_S:
				if (infoAliado.FlagsLleva.IsSetFlagNum(52u))
				{
					bIluminado2 = true;
					if (m_pBichoManejable.GetVidaActual() == m_pBichoManejable.GetVidaInicial())
					{
						bBloqueado = true;
					}
				}
				break;
			default:
				bIluminado2 = false;
				break;
			}
			SetCurrentItem(ref puIndex, aControles, idElem, bIluminado2, bIluminado, bBloqueado);
			if (!bIluminado2 && cItemSimple == m_pItemSubInterfazActivo)
			{
				DesactivaItemSubInterfaz();
			}
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
	}

	private void RellenaTablaVisualizacionConItemsDisponiblesBuceando(TEstadoControl[] aControles, ref uint puIndex)
	{
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			IdElem.Val idElem = cItemSimple.GetIdElem();
			bool _anIdElem = false;
			bool bBloqueado = false;
			bool bIluminado = cItemSimple == m_pItemSubInterfazActivo;
			switch (cItemSimple.GetIdItem())
			{
			case IdItemSimple.Val.IT_MANO_S:
				// Bit 256 of FlagsGenerales2 switches between two sets. While it is clear, hand,
				// fish food, harpoon and IT_ASOMAR_BUCEANDO_S show, the last one locked without
				// the emerge permission. While it is set, IT_DESASOMAR_BUCEANDO_S shows instead.
				// Emerging and food do not depend on the bit.
				_anIdElem = (infoAliado.FlagsPuedo.IsSet(8u) && !infoAliado.FlagsGenerales2.IsSet(256u));
				break;
			case IdItemSimple.Val.IT_EMERGER_S:
				_anIdElem = infoAliado.FlagsPuedo.IsSet(64u);
				break;
			case IdItemSimple.Val.IT_USARCOMIDAPECES_S:
				_anIdElem = (infoAliado.FlagsLleva.IsSetFlagNum(36u) && !infoAliado.FlagsGenerales2.IsSet(256u));
				break;
			case IdItemSimple.Val.IT_DISPARAR_ARPON_S:
				_anIdElem = (infoAliado.FlagsLleva.IsSetFlagNum(37u) && !infoAliado.FlagsGenerales2.IsSet(256u));
				break;
			case IdItemSimple.Val.IT_ASOMAR_BUCEANDO_S:
				_anIdElem = !infoAliado.FlagsGenerales2.IsSet(256u);
				if (_anIdElem && !infoAliado.FlagsPuedo.IsSet(64u))
				{
					bBloqueado = true;
				}
				break;
			case IdItemSimple.Val.IT_DESASOMAR_BUCEANDO_S:
				_anIdElem = infoAliado.FlagsGenerales2.IsSet(256u);
				break;
			case IdItemSimple.Val.IT_LATA_COMIDA_S:
				if (infoAliado.FlagsLleva.IsSetFlagNum(52u))
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetVidaActual() == m_pBichoManejable.GetVidaInicial())
					{
						bBloqueado = true;
					}
				}
				break;
			default:
				_anIdElem = false;
				break;
			}
			SetCurrentItem(ref puIndex, aControles, idElem, _anIdElem, bIluminado, bBloqueado);
			if (!_anIdElem && cItemSimple == m_pItemSubInterfazActivo)
			{
				DesactivaItemSubInterfaz();
			}
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
	}

	/// <summary>
	/// Only food can be available here, and the active item is dropped whatever its availability.
	/// </summary>
	private void RellenaTablaVisualizacionConItemsDisponiblesApuntandoPorVentana(TEstadoControl[] aControles, ref uint puIndex)
	{
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			IdElem.Val idElem = cItemSimple.GetIdElem();
			bool _anIdElem = false;
			bool bBloqueado = false;
			if (cItemSimple.GetIdItem() == IdItemSimple.Val.IT_LATA_COMIDA_S && infoAliado.FlagsLleva.IsSetFlagNum(52u))
			{
				_anIdElem = true;
				if (m_pBichoManejable.GetVidaActual() == m_pBichoManejable.GetVidaInicial())
				{
					bBloqueado = true;
				}
			}
			SetCurrentItem(ref puIndex, aControles, idElem, _anIdElem, cItemSimple == m_pItemSubInterfazActivo, bBloqueado);
			if (cItemSimple == m_pItemSubInterfazActivo)
			{
				DesactivaItemSubInterfaz();
			}
			M_CItemSimple_Iterator++;
		}
	}

	private void RellenaTablaVisualizacionConTodosLosItemsDisponibles(TEstadoControl[] aControles, ref uint puIndex)
	{
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		TTipoTraje tipoTraje = infoAliado.TipoTraje;
		int rangoTraje = infoAliado.RangoTraje;
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			IdElem.Val idElem = cItemSimple.GetIdElem();
			bool _anIdElem = false;
			bool bBloqueado = false;
			bool bIluminado = cItemSimple == m_pItemSubInterfazActivo;
			// The info class may decide the item from its own flag table. When it returns true,
			// _anIdElem is already set and the switch below is skipped.
			if (!TInfoAliado.CompruebaEstaActivadoElFlagCorrespondienteAlItem(cItemSimple.GetIdItem(), infoAliado, ref _anIdElem))
			{
				IdItemSimple.Val idItem = cItemSimple.GetIdItem();
				switch (idItem)
				{
				case IdItemSimple.Val.IT_CABLETRAMPA_S:
					_anIdElem = (infoAliado.FlagsLleva.IsSetFlagNum(46u) || infoAliado.FlagsGenerales2.IsSet(32768u));
					break;
				case IdItemSimple.Val.IT_SILBATO_S:
					_anIdElem = (infoAliado.FlagsLleva.IsSetFlagNum(27u) && !infoAliado.FlagsLleva.IsSetFlagNum(60u));
					break;
				case IdItemSimple.Val.IT_MANO_S:
					_anIdElem = infoAliado.FlagsPuedo.IsSet(8u);
					break;
				case IdItemSimple.Val.IT_EXAMINAR_S:
				case IdItemSimple.Val.IT_ROMPER_CUELLO_S:
				case IdItemSimple.Val.IT_ENTERRARSE_S:
					_anIdElem = true;
					break;
				case IdItemSimple.Val.IT_PEGARSE_A_BICHO_S:
					_anIdElem = !m_pBichoManejable.EstaSiendoVistoPorAlemanes();
					break;
				case IdItemSimple.Val.IT_GOLPEAR_S:
					_anIdElem = infoAliado.FlagsPuedo.IsSet(32768u);
					break;
				case IdItemSimple.Val.IT_GOLPEAR_CON_BOTELLA_S:
					_anIdElem = (infoAliado.FlagsPuedo.IsSet(65536u) && infoAliado.uNumBotellasNormales + infoAliado.uNumBotellasNarcotizadas != 0);
					break;
				case IdItemSimple.Val.IT_JERINGUILLA_S:
					_anIdElem = (infoAliado.FlagsLleva.IsSetFlagNum(31u) && (infoAliado.uNumAmpollas != 0 || infoAliado.uNumDosis != 0));
					break;
				case IdItemSimple.Val.IT_INTERROGAR_S:
					_anIdElem = infoAliado.FlagsPuedo.IsSet(8192u);
					break;
				case IdItemSimple.Val.IT_AGACHARSE_LEVANTARSE_S:
					_anIdElem = true;
					break;
				case IdItemSimple.Val.IT_AGACHARSE_S:
					_anIdElem = (infoAliado.FlagsPuedo.IsSet(2097152u) && !m_pBichoManejable.EstaPreferentementeAgachado());
					break;
				case IdItemSimple.Val.IT_LEVANTARSE_NORMAL_S:
					_anIdElem = m_pBichoManejable.EstaPreferentementeAgachado();
					break;
				case IdItemSimple.Val.IT_SENUELOON_S:
				{
					// The decoy buttons drive their HUD buttons directly: slots 5 and 6 are shown
					// or hidden with the item and locked as ActivadorSenueloActivo reports.
					_anIdElem = ActivadorSenueloActivo(idElem, out bool bBloqueado2);
					HUD_GameToUnity.Instance().m_bottomRightPanel.m_activators[5].LockButton(bBloqueado2);
					HUD_GameToUnity.Instance().m_bottomRightPanel.m_activators[5].gameObject.SetActive(_anIdElem);
					break;
				}
				case IdItemSimple.Val.IT_SENUELOOFF_S:
				{
					_anIdElem = ActivadorSenueloActivo(idElem, out bool bBloqueado2);
					HUD_GameToUnity.Instance().m_bottomRightPanel.m_activators[6].LockButton(bBloqueado2);
					HUD_GameToUnity.Instance().m_bottomRightPanel.m_activators[6].gameObject.SetActive(_anIdElem);
					break;
				}
				case IdItemSimple.Val.IT_DISFRAZSOLDADO_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(15u) && rangoTraje != 1)
					{
						_anIdElem = true;
						if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_DISFRAZPATRULLERO_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(16u) && rangoTraje != 1)
					{
						_anIdElem = true;
						if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.EstaSiendoVistoPorAlemanes()))
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_DISFRAZCABO_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(17u) && rangoTraje != 2)
					{
						_anIdElem = true;
						if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_DISFRAZOFICIAL_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(18u) && rangoTraje != 3)
					{
						_anIdElem = true;
						if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_DISFRAZSOLDADOJAPONES_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(63u) && rangoTraje != 1)
					{
						_anIdElem = true;
						if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_REPARAR_S:
					_anIdElem = true;
					break;
				case IdItemSimple.Val.IT_PINTALABIOS_S:
					_anIdElem = (infoAliado.FlagsLleva.IsSetFlagNum(12u) && tipoTraje == TTipoTraje.VESTIDONATACHA);
					break;
				case IdItemSimple.Val.IT_PONER_TRAJE_BUZO_S:
					_anIdElem = (infoAliado.FlagsLleva.IsSetFlagNum(32u) && tipoTraje != TTipoTraje.TRAJEBUZO);
					break;
				case IdItemSimple.Val.IT_QUITAR_TRAJE_BUZO_S:
					_anIdElem = tipoTraje == TTipoTraje.TRAJEBUZO;
					break;
				case IdItemSimple.Val.IT_QUITAR_VESTIDONATACHA_S:
					if (tipoTraje == TTipoTraje.VESTIDONATACHA)
					{
						_anIdElem = true;
						if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_PONER_VESTIDONATACHA_JAPO_S:
					if (tipoTraje != TTipoTraje.VESTIDONATACHA && infoAliado.FlagsLleva.IsSetFlagNum(40u))
					{
						_anIdElem = true;
						if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_PONER_VESTIDONATACHA_S:
					if (tipoTraje != TTipoTraje.VESTIDONATACHA && infoAliado.FlagsLleva.IsSetFlagNum(39u))
					{
						_anIdElem = true;
						if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_PONER_TRAJEPRESO_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(49u) && tipoTraje != TTipoTraje.TRAJEPRESO)
					{
						_anIdElem = true;
						if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_QUITAR_TRAJEPRESO_S:
					if (tipoTraje == TTipoTraje.TRAJEPRESO)
					{
						_anIdElem = true;
						if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_DISFRAZCIVIL_S:
					if (tipoTraje != TTipoTraje.NINGUNTRAJE && tipoTraje != TTipoTraje.VESTIDONATACHA && tipoTraje != TTipoTraje.TRAJEBUZO && tipoTraje != TTipoTraje.TRAJEPRESO && tipoTraje != 0 && tipoTraje != TTipoTraje.TRAJENIEVEALIADO)
					{
						_anIdElem = true;
						if (m_pBichoManejable.GetFlags().IsSet(4u) || (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().EstaSiendoVistoPorAlemanes()))
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_RIFLE_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(8u))
					{
						_anIdElem = true;
						// Firearms show when carried and lock when out of ammo; the rifle also
						// locks while the dress suit is worn.
						if (infoAliado.uNumBalasRifle <= 0 || tipoTraje == TTipoTraje.VESTIDONATACHA)
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_PISTOLA_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(6u))
					{
						_anIdElem = true;
						if (infoAliado.uNumBalasPistola <= 0)
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_METRALLETA_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(41u))
					{
						_anIdElem = true;
						if (infoAliado.uNumBalasMetralleta <= 0)
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_RIFLECORTO_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(42u))
					{
						_anIdElem = true;
						if (infoAliado.uNumBalasRifleCorto <= 0)
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_CUCHILLO_LANZABLE_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(7u);
					break;
				case IdItemSimple.Val.IT_BAZOOKA_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(24u))
					{
						_anIdElem = true;
						if (infoAliado.uNumBalasBazooka <= 0)
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_MUNECO_S:
					// The doll shows with a FlagsGenerales2 bit and is locked unless flag 50 is
					// carried.
					_anIdElem = infoAliado.FlagsGenerales2.IsSet(65536u);
					if (_anIdElem && !infoAliado.FlagsLleva.IsSetFlagNum(50u))
					{
						bBloqueado = true;
					}
					break;
				case IdItemSimple.Val.IT_SOPLETE_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(21u);
					break;
				case IdItemSimple.Val.IT_APOSTAR_NOMAS_S:
					// For staking out, the highlight follows the FlagsGenerales bit tested here
					// rather than the active item.
					bIluminado = infoAliado.FlagsGenerales.IsSet(1073741824u);
					_anIdElem = PuedeApostarse(infoAliado);
					break;
				case IdItemSimple.Val.IT_LATA_COMIDA_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(52u))
					{
						_anIdElem = true;
						if (m_pBichoManejable.GetVidaActual() == m_pBichoManejable.GetVidaInicial())
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_TENAZAS_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(20u);
					break;
				case IdItemSimple.Val.IT_LADRAR_DISTRAER_S:
					_anIdElem = true;
					// Barking and the flute always show, but each is locked without its FlagsPuedo
					// bit.
					if (!infoAliado.FlagsPuedo.IsSet(524288u))
					{
						bBloqueado = true;
					}
					break;
				case IdItemSimple.Val.IT_FLAUTA_S:
					_anIdElem = true;
					if (!infoAliado.FlagsPuedo.IsSet(4194304u))
					{
						bBloqueado = true;
					}
					break;
				case IdItemSimple.Val.IT_NARCOTICOS_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(55u);
					break;
				case IdItemSimple.Val.IT_BOTELLA_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(13u);
					break;
				case IdItemSimple.Val.IT_BOTELLA_NARCOTIZADA_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(14u);
					break;
				case IdItemSimple.Val.IT_COGER_ZODIAK_S:
					_anIdElem = !infoAliado.FlagsLleva.IsSetFlagNum(9u);
					break;
				case IdItemSimple.Val.IT_ACTIVADOR_1_S:
					// Slot 1 needs one activator and no active decoy. Slot k shows with at least k
					// activators, or with k-1 while ActivadorSenueloActivo is true; HUD buttons 0
					// to 4 follow the slots. Example with 3 activators: no decoy shows slots 1 to
					// 3, and an active decoy shows slots 2 to 4.
					_anIdElem = (infoAliado.uNumActivadoresDisponibles > 0 && !ActivadorSenueloActivo(idElem));
					HUD_GameToUnity.Instance().m_bottomRightPanel.m_activators[0].gameObject.SetActive(_anIdElem);
					break;
				case IdItemSimple.Val.IT_ACTIVADOR_2_S:
				{
					int numActivadores = (int)infoAliado.uNumActivadoresDisponibles;
					_anIdElem = (numActivadores > 1 || (numActivadores > 0 && ActivadorSenueloActivo(idElem)));
					HUD_GameToUnity.Instance().m_bottomRightPanel.m_activators[1].gameObject.SetActive(_anIdElem);
					break;
				}
				case IdItemSimple.Val.IT_ACTIVADOR_3_S:
				{
					int numActivadores = (int)infoAliado.uNumActivadoresDisponibles;
					_anIdElem = (numActivadores > 2 || (numActivadores > 1 && ActivadorSenueloActivo(idElem)));
					HUD_GameToUnity.Instance().m_bottomRightPanel.m_activators[2].gameObject.SetActive(_anIdElem);
					break;
				}
				case IdItemSimple.Val.IT_ACTIVADOR_4_S:
				{
					int numActivadores = (int)infoAliado.uNumActivadoresDisponibles;
					_anIdElem = (numActivadores > 3 || (numActivadores > 2 && ActivadorSenueloActivo(idElem)));
					HUD_GameToUnity.Instance().m_bottomRightPanel.m_activators[3].gameObject.SetActive(_anIdElem);
					break;
				}
				case IdItemSimple.Val.IT_ACTIVADOR_5_S:
				{
					int numActivadores = (int)infoAliado.uNumActivadoresDisponibles;
					_anIdElem = (numActivadores > 4 || (numActivadores > 3 && ActivadorSenueloActivo(idElem)));
					HUD_GameToUnity.Instance().m_bottomRightPanel.m_activators[4].gameObject.SetActive(_anIdElem);
					break;
				}
				case IdItemSimple.Val.IT_GARFIO_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(57u);
					break;
				case IdItemSimple.Val.IT_BOMBA_HUMO_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(58u);
					break;
				case IdItemSimple.Val.IT_BOMBA_GAS_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(61u);
					break;
				case IdItemSimple.Val.IT_ESCALA_DE_SABANAS_S:
					_anIdElem = true;
					break;
				default:
					_anIdElem = false;
					break;
				}
			}
			SetCurrentItem(ref puIndex, aControles, idElem, _anIdElem, bIluminado, bBloqueado);
			if (!_anIdElem && cItemSimple == m_pItemSubInterfazActivo)
			{
				DesactivaItemSubInterfaz();
			}
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
	}

	private void RellenaTablaVisualizacionConItemsDisponiblesInterrogando(TEstadoControl aControles, ref uint puIndex)
	{
	}

	private void RellenaTablaVisualizacionConItemsDisponiblesDistrayendo(TEstadoControl[] aControles, ref uint puIndex)
	{
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			IdElem.Val idElem = cItemSimple.GetIdElem();
			bool disponible = false;
			bool bBloqueado = false;
			bool bIluminado = cItemSimple == m_pItemSubInterfazActivo;
			switch (cItemSimple.GetIdItem())
			{
			case IdItemSimple.Val.IT_ESPIAMIRAR_S:
				// Spying needs item flag 11 and a distracted target that is not a patrol, and then
				// depends on ranks. Rank 3 can use it on ranks 0 to 2, rank 2 on ranks 0 and 1,
				// and other ranks never can; for example, rank 2 on a rank 2 target gives false.
				if ((disponible = infoAliado.FlagsLleva.IsSetFlagNum(11u)))
				{
					disponible = false;
					if (infoAliado.pBichoDistraido != null && infoAliado.pBichoDistraido.GetTipoBicho() != TipoBicho.TPB_PATRULLERO)
					{
						int rango = m_pBichoManejable.GetRango();
						int rangoDelDistraido = infoAliado.RangoDelDistraido;
						if (rango == 3)
						{
							disponible = (rangoDelDistraido == 2 || rangoDelDistraido == 1 || rangoDelDistraido == 0);
						}
						else if (rango == 2)
						{
							disponible = (rangoDelDistraido == 1 || rangoDelDistraido == 0);
						}
					}
				}
				break;
			case IdItemSimple.Val.IT_ESPIAIRA_S:
				// Only rank 3 can use this one, and only on ranks 0 and 1.
				if ((disponible = infoAliado.FlagsLleva.IsSetFlagNum(11u)))
				{
					disponible = false;
					if (infoAliado.pBichoDistraido != null && infoAliado.pBichoDistraido.GetTipoBicho() != TipoBicho.TPB_PATRULLERO)
					{
						int rango2 = m_pBichoManejable.GetRango();
						int rangoDelDistraido2 = infoAliado.RangoDelDistraido;
						if (rango2 == 3)
						{
							disponible = (rangoDelDistraido2 == 1 || rangoDelDistraido2 == 0);
						}
					}
				}
				break;
			case IdItemSimple.Val.IT_PINTALABIOS_S:
				// Lipstick depends on visibility flag 9 of the character.
				disponible = m_pBichoManejable.GetFlagsVisibilidad().IsSet(9);
				break;
			default:
				disponible = false;
				break;
			}
			SetCurrentItem(ref puIndex, aControles, idElem, disponible, bIluminado, bBloqueado);
			if (!disponible && cItemSimple == m_pItemSubInterfazActivo)
			{
				DesactivaItemSubInterfaz();
			}
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
	}

	/// <summary>
	/// Only IT_INT_EXT_VEHICULO_S shows, never highlighted or locked, and the active item is kept.
	/// </summary>
	private void RellenaTablaVisualizacionConItemsDisponiblesEnAsiento(TEstadoControl[] aControles, ref uint puIndex)
	{
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			bool disponible = cItemSimple.GetIdItem() == IdItemSimple.Val.IT_INT_EXT_VEHICULO_S;
			bool bIluminado = false;
			bool bBloqueado = false;
			SetCurrentItem(ref puIndex, aControles, cItemSimple.GetIdElem(), disponible, bIluminado, bBloqueado);
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
	}

	private void RellenaTablaVisualizacionConItemsDisponiblesEscondido(TEstadoControl[] aControles, ref uint puIndex)
	{
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			IdElem.Val idElem = cItemSimple.GetIdElem();
			bool _anIdElem = false;
			bool bBloqueado = false;
			bool bIluminado = cItemSimple == m_pItemSubInterfazActivo;
			switch (cItemSimple.GetIdItem())
			{
			// A hidden character can only leave or eat.
			case IdItemSimple.Val.IT_SALIR_S:
				_anIdElem = true;
				break;
			case IdItemSimple.Val.IT_LATA_COMIDA_S:
				if (infoAliado.FlagsLleva.IsSetFlagNum(52u))
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetVidaActual() == m_pBichoManejable.GetVidaInicial())
					{
						bBloqueado = true;
					}
				}
				break;
			default:
				_anIdElem = false;
				break;
			}
			SetCurrentItem(ref puIndex, aControles, idElem, _anIdElem, bIluminado, bBloqueado);
			if (!_anIdElem && cItemSimple == m_pItemSubInterfazActivo)
			{
				DesactivaItemSubInterfaz();
			}
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
	}

	private void RellenaTablaVisualizacionConItemsDisponiblesEnPoste(TEstadoControl[] aControles, ref uint puIndex)
	{
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		TTipoTraje tipoTraje = infoAliado.TipoTraje;
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			IdElem.Val idElem = cItemSimple.GetIdElem();
			bool _anIdElem = false;
			bool bBloqueado = false;
			bool bIluminado = cItemSimple == m_pItemSubInterfazActivo;
			switch (cItemSimple.GetIdItem())
			{
			case IdItemSimple.Val.IT_RIFLE_S:
				// The rifle shows unless bit 128 of FlagsGenerales2 is set.
				if (infoAliado.FlagsLleva.IsSetFlagNum(8u) && !infoAliado.FlagsGenerales2.IsSet(128u))
				{
					_anIdElem = true;
					if (infoAliado.uNumBalasRifle <= 0 || tipoTraje == TTipoTraje.VESTIDONATACHA)
					{
						bBloqueado = true;
					}
				}
				break;
			case IdItemSimple.Val.IT_PRISMATICOS_S:
				_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(25u);
				break;
			case IdItemSimple.Val.IT_LATA_COMIDA_S:
				if (infoAliado.FlagsLleva.IsSetFlagNum(52u))
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetVidaActual() == m_pBichoManejable.GetVidaInicial())
					{
						bBloqueado = true;
					}
				}
				break;
			default:
				_anIdElem = false;
				break;
			}
			SetCurrentItem(ref puIndex, aControles, idElem, _anIdElem, bIluminado, bBloqueado);
			if (!_anIdElem && cItemSimple == m_pItemSubInterfazActivo)
			{
				DesactivaItemSubInterfaz();
			}
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
		// Adds no entry; puIndex is left unchanged by this call.
		RellenaBalasFrancotirador(ref puIndex, aControles);
	}

	private void RellenaTablaVisualizacionConItemsDisponiblesEnFachada(TEstadoControl[] aControles, ref uint puIndex)
	{
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			IdElem.Val idElem = cItemSimple.GetIdElem();
			bool _anIdElem = false;
			bool bBloqueado = false;
			bool bIluminado = cItemSimple == m_pItemSubInterfazActivo;
			switch (cItemSimple.GetIdItem())
			{
			// Examining is available but never highlighted, even while it is the active item.
			case IdItemSimple.Val.IT_EXAMINAR_S:
				bIluminado = false;
				_anIdElem = true;
				break;
			case IdItemSimple.Val.IT_AGACHARSE_LEVANTARSE_S:
				_anIdElem = true;
				break;
			case IdItemSimple.Val.IT_AGACHARSE_S:
				_anIdElem = (infoAliado.FlagsPuedo.IsSet(2097152u) && !m_pBichoManejable.EstaPreferentementeAgachado());
				break;
			case IdItemSimple.Val.IT_LEVANTARSE_NORMAL_S:
				_anIdElem = m_pBichoManejable.EstaPreferentementeAgachado();
				break;
			case IdItemSimple.Val.IT_LATA_COMIDA_S:
				if (infoAliado.FlagsLleva.IsSetFlagNum(52u))
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetVidaActual() == m_pBichoManejable.GetVidaInicial())
					{
						bBloqueado = true;
					}
				}
				break;
			default:
				_anIdElem = false;
				break;
			}
			SetCurrentItem(ref puIndex, aControles, idElem, _anIdElem, bIluminado, bBloqueado);
			if (!_anIdElem && cItemSimple == m_pItemSubInterfazActivo)
			{
				DesactivaItemSubInterfaz();
			}
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
	}

	private void RellenaTablaVisualizacionConItemsDisponiblesAsomadoAVentanaInterior(TEstadoControl[] aControles, ref uint puIndex)
	{
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			IdElem.Val idElem = cItemSimple.GetIdElem();
			bool _anIdElem = false;
			bool bBloqueado = false;
			bool bIluminado = cItemSimple == m_pItemSubInterfazActivo;
			// Everything depends on the window being looked through: when TieneQuePonerDummy is
			// false, every item is unavailable. This requires pTransferPorElQueCotilleo to be set
			// and to carry TInfoVentana info.
			if (((TInfoVentana)infoAliado.pTransferPorElQueCotilleo.GetInfoEspecial()).TieneQuePonerDummy())
			{
				switch (cItemSimple.GetIdItem())
				{
				case IdItemSimple.Val.IT_PISTOLA_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(6u))
					{
						_anIdElem = true;
						if (infoAliado.uNumBalasPistola <= 0)
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_METRALLETA_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(41u))
					{
						_anIdElem = true;
						if (infoAliado.uNumBalasMetralleta <= 0)
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_RIFLECORTO_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(42u))
					{
						_anIdElem = true;
						if (infoAliado.uNumBalasRifleCorto <= 0)
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_BAZOOKA_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(24u))
					{
						_anIdElem = true;
						if (infoAliado.uNumBalasBazooka <= 0)
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_RIFLE_ASOMADO_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(8u) && infoAliado.FlagsPuedo.IsSet(512u))
					{
						_anIdElem = true;
						if (infoAliado.uNumBalasRifle <= 0)
						{
							bBloqueado = true;
						}
					}
					break;
				case IdItemSimple.Val.IT_LANZALLAMAS_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(22u);
					break;
				case IdItemSimple.Val.IT_GRANADA_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(23u);
					break;
				case IdItemSimple.Val.IT_BOMBA_GAS_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(61u);
					break;
				case IdItemSimple.Val.IT_BOMBA_HUMO_S:
					// Smoke bombs also need floor on the sibling of the window being looked out
					// of.
					_anIdElem = DisponibleBombaHumoPorVentana(m_pBichoManejable);
					break;
				case IdItemSimple.Val.IT_MOLOTOV_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(33u);
					break;
				case IdItemSimple.Val.IT_LANZARTABACO_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(38u);
					break;
				case IdItemSimple.Val.IT_BOTELLA_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(13u);
					break;
				case IdItemSimple.Val.IT_BOTELLA_NARCOTIZADA_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(14u);
					break;
				case IdItemSimple.Val.IT_APOSTAR_NOMAS_S:
					_anIdElem = PuedeApostarse(infoAliado);
					break;
				case IdItemSimple.Val.IT_CUCHILLO_LANZABLE_S:
					_anIdElem = infoAliado.FlagsLleva.IsSetFlagNum(7u);
					break;
				case IdItemSimple.Val.IT_LATA_COMIDA_S:
					if (infoAliado.FlagsLleva.IsSetFlagNum(52u))
					{
						_anIdElem = true;
						if (m_pBichoManejable.GetVidaActual() == m_pBichoManejable.GetVidaInicial())
						{
							bBloqueado = true;
						}
					}
					break;
				default:
					_anIdElem = false;
					break;
				}
			}
			SetCurrentItem(ref puIndex, aControles, idElem, _anIdElem, bIluminado, bBloqueado);
			if (!_anIdElem && cItemSimple == m_pItemSubInterfazActivo)
			{
				DesactivaItemSubInterfaz();
			}
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
	}

	/// <summary>
	/// Only food can be available.
	/// </summary>
	private void RellenaTablaVisualizacionConItemsDisponiblesAsomadoAVentanaExterior(TEstadoControl[] aControles, ref uint puIndex)
	{
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			IdElem.Val idElem = cItemSimple.GetIdElem();
			bool _anIdElem = false;
			bool bBloqueado = false;
			switch (cItemSimple.GetIdItem())
			{
			case IdItemSimple.Val.IT_LATA_COMIDA_S:
				if (infoAliado.FlagsLleva.IsSetFlagNum(52u))
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetVidaActual() == m_pBichoManejable.GetVidaInicial())
					{
						bBloqueado = true;
					}
				}
				break;
			default:
				_anIdElem = false;
				break;
			}
			bool bIluminado = cItemSimple == m_pItemSubInterfazActivo;
			SetCurrentItem(ref puIndex, aControles, idElem, _anIdElem, bIluminado, bBloqueado);
			if (!_anIdElem && cItemSimple == m_pItemSubInterfazActivo)
			{
				DesactivaItemSubInterfaz();
			}
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
	}

	/// <summary>
	/// While passing a cable, only examining and food are available.
	/// </summary>
	private void RellenaTablaVisualizacionConItemsDisponiblesPasandoCable(TEstadoControl[] aControles, ref uint puIndex)
	{
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			IdElem.Val idElem = cItemSimple.GetIdElem();
			bool _anIdElem = false;
			bool bBloqueado = false;
			bool bIluminado = cItemSimple == m_pItemSubInterfazActivo;
			switch (cItemSimple.GetIdItem())
			{
			case IdItemSimple.Val.IT_EXAMINAR_S:
				bIluminado = false;
				_anIdElem = true;
				break;
			case IdItemSimple.Val.IT_LATA_COMIDA_S:
				if (infoAliado.FlagsLleva.IsSetFlagNum(52u))
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetVidaActual() == m_pBichoManejable.GetVidaInicial())
					{
						bBloqueado = true;
					}
				}
				break;
			default:
				_anIdElem = false;
				break;
			}
			SetCurrentItem(ref puIndex, aControles, idElem, _anIdElem, bIluminado, bBloqueado);
			if (!_anIdElem && cItemSimple == m_pItemSubInterfazActivo)
			{
				DesactivaItemSubInterfaz();
			}
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
	}

	/// <summary>
	/// While climbing, the choice is the same as for a cable: examining and food.
	/// </summary>
	private void RellenaTablaVisualizacionConItemsDisponiblesEscalando(TEstadoControl[] aControles, ref uint puIndex)
	{
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			IdElem.Val idElem = cItemSimple.GetIdElem();
			bool _anIdElem = false;
			bool bBloqueado = false;
			bool bIluminado = cItemSimple == m_pItemSubInterfazActivo;
			switch (cItemSimple.GetIdItem())
			{
			case IdItemSimple.Val.IT_EXAMINAR_S:
				bIluminado = false;
				_anIdElem = true;
				break;
			case IdItemSimple.Val.IT_LATA_COMIDA_S:
				if (infoAliado.FlagsLleva.IsSetFlagNum(52u))
				{
					_anIdElem = true;
					if (m_pBichoManejable.GetVidaActual() == m_pBichoManejable.GetVidaInicial())
					{
						bBloqueado = true;
					}
				}
				break;
			default:
				_anIdElem = false;
				break;
			}
			SetCurrentItem(ref puIndex, aControles, idElem, _anIdElem, bIluminado, bBloqueado);
			if (!_anIdElem && cItemSimple == m_pItemSubInterfazActivo)
			{
				DesactivaItemSubInterfaz();
			}
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
	}

	/// <summary>
	/// Out of control range, only food can be used.
	/// </summary>
	private void RellenaTablaVisualizacionConItemsDisponiblesFueraRangoControl(TEstadoControl[] aControles, ref uint puIndex)
	{
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			IdElem.Val idElem = cItemSimple.GetIdElem();
			bool _anIdElem = false;
			bool bBloqueado = false;
			bool bIluminado = cItemSimple == m_pItemSubInterfazActivo;
			IdItemSimple.Val idItem = cItemSimple.GetIdItem();
			if (idItem == IdItemSimple.Val.IT_LATA_COMIDA_S && infoAliado.FlagsLleva.IsSetFlagNum(52u))
			{
				_anIdElem = true;
				if (m_pBichoManejable.GetVidaActual() == m_pBichoManejable.GetVidaInicial())
				{
					bBloqueado = true;
				}
			}
			SetCurrentItem(ref puIndex, aControles, idElem, _anIdElem, bIluminado, bBloqueado);
			if (!_anIdElem && cItemSimple == m_pItemSubInterfazActivo)
			{
				DesactivaItemSubInterfaz();
			}
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
	}

	private void RellenaVisualizacionBatch(ref uint puIndex, TEstadoControl[] aControles)
	{
		// Writes the two batch entries. TEstadoBatch values outside the three known ones write
		// nothing.
		switch (m_EstadoBatch)
		{
		default:
			return;
		case CSubInterfazMochila.TEstadoBatch.INACTIVO:
			RellenaVisualizacionBatchInactivo(ref puIndex, aControles);
			break;
		case CSubInterfazMochila.TEstadoBatch.EJECUTANDO:
			RellenaVisualizacionBatchEjecutando(ref puIndex, aControles);
			break;
		case CSubInterfazMochila.TEstadoBatch.GRABANDO:
			RellenaVisualizacionBatchGrabando(ref puIndex, aControles);
			break;
		}
	}

	private void RellenaVisualizacionBatchInactivo(ref uint puIndex, TEstadoControl[] aControles)
	{
		SetCurrentItem(ref puIndex, aControles, IdElem.Val.ELEM_RECBATCH, bDisponible: true, bIluminado: false);
		// Play is available only when the batch holds recorded orders.
		SetCurrentItem(ref puIndex, aControles, IdElem.Val.ELEM_PLAYBATCH, m_pBatch.CompruebaTieneOrdenes(), bIluminado: false);
	}

	private void RellenaVisualizacionBatchGrabando(ref uint puIndex, TEstadoControl[] aControles)
	{
		SetCurrentItem(ref puIndex, aControles, IdElem.Val.ELEM_RECBATCH, bDisponible: true, bIluminado: true);
		SetCurrentItem(ref puIndex, aControles, IdElem.Val.ELEM_PLAYBATCH, bDisponible: false, bIluminado: false);
	}

	private void RellenaVisualizacionBatchEjecutando(ref uint puIndex, TEstadoControl[] aControles)
	{
		SetCurrentItem(ref puIndex, aControles, IdElem.Val.ELEM_RECBATCH, bDisponible: false, bIluminado: false);
		SetCurrentItem(ref puIndex, aControles, IdElem.Val.ELEM_PLAYBATCH, bDisponible: true, bIluminado: true);
	}

	private void IniciaGrabacionBatch()
	{
		m_EstadoBatch = CSubInterfazMochila.TEstadoBatch.GRABANDO;
	}

	private void FinalizaGrabacionBatch()
	{
		m_EstadoBatch = CSubInterfazMochila.TEstadoBatch.INACTIVO;
	}

	private void IniciaBatch()
	{
		// Playback starts before the state changes. CompruebaEstadoBatch returns the state to
		// INACTIVO when the batch stops on its own.
		m_pBatch.Play();
		m_EstadoBatch = CSubInterfazMochila.TEstadoBatch.EJECUTANDO;
	}

	private void FinalizaBatch()
	{
		m_pBatch.Stop();
		m_EstadoBatch = CSubInterfazMochila.TEstadoBatch.INACTIVO;
	}

	private void CompruebaCursorCONTROL()
	{
		// Without an active item nothing changes.
		if (m_pItemSubInterfazActivo == null)
		{
			return;
		}
		m_iIndiceItemCONTROLPistola = -1;
		bool encontrado = false;
		// Scans every row: the active item's row, if it has one, becomes the remembered CONTROL
		// weapon, and the pistol row is recorded as the fallback. An item not in the table leaves
		// the remembered row unchanged.
		for (int i = 0; i < m_siNumItemsQueDejanCursorCONTROL && !encontrado; i++)
		{
			if (m_saItemsQueDejanCursorCONTROL[i].IdItemSimple == m_pItemSubInterfazActivo.GetIdItem())
			{
				m_iIndiceItemQueDejaCursorCONTROL = i;
			}
			if (m_saItemsQueDejanCursorCONTROL[i].IdItemSimple == IdItemSimple.Val.IT_PISTOLA_S)
			{
				m_iIndiceItemCONTROLPistola = i;
			}
		}
	}

	private CLS.Val SeleccionaCursorLogicoConCONTROLPulsado()
	{
		// The default is the arrow, or the diving cursor while diving.
		CLS.Val cursorLogicoId = CLS.Val.CUR_FLECHA_S;
		if (m_pBichoManejable.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
		{
			cursorLogicoId = CLS.Val.CUR_BUCEAR_S;
		}
		if (m_iIndiceItemQueDejaCursorCONTROL != -1 || m_iIndiceItemCONTROLPistola != -1)
		{
			TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
			// Example with the rifle remembered (row 4): if the rifle is not carried, the default
			// stays. If it is carried but has no bullets, the pistol cursor is used when the
			// pistol has bullets; otherwise the default stays.
			if (infoAliado.FlagsLleva.IsSetFlagNum(m_saItemsQueDejanCursorCONTROL[m_iIndiceItemQueDejaCursorCONTROL].FlagLleva))
			{
				bool itemSeleccionable = false;
				if (TesteaItemCONTROLEsSeleccionable(m_iIndiceItemQueDejaCursorCONTROL))
				{
					cursorLogicoId = m_saItemsQueDejanCursorCONTROL[m_iIndiceItemQueDejaCursorCONTROL].CursorLogicoSimple;
					itemSeleccionable = true;
				}
				else if (TesteaItemCONTROLEsSeleccionable(m_iIndiceItemCONTROLPistola))
				{
					cursorLogicoId = m_saItemsQueDejanCursorCONTROL[m_iIndiceItemCONTROLPistola].CursorLogicoSimple;
					itemSeleccionable = true;
				}
				// This check uses the remembered weapon, even when the pistol fallback was chosen.
				// Diving keeps the cursor only for the harpoon, and climbing keeps it only for the
				// rifle with bit 128 of FlagsGenerales2 clear.
				if (itemSeleccionable)
				{
					switch (m_pBichoManejable.GetEstadoFisico())
					{
					case CBicho.TEstadoFisico.FST_BUCEANDO:
						if (m_saItemsQueDejanCursorCONTROL[m_iIndiceItemQueDejaCursorCONTROL].IdItemSimple != IdItemSimple.Val.IT_DISPARAR_ARPON_S)
						{
							cursorLogicoId = CLS.Val.CUR_BUCEAR_S;
						}
						break;
					case CBicho.TEstadoFisico.FST_TREPANDO:
						if (infoAliado.FlagsGenerales2.IsSet(128u) || m_saItemsQueDejanCursorCONTROL[m_iIndiceItemQueDejaCursorCONTROL].IdItemSimple != IdItemSimple.Val.IT_RIFLE_S)
						{
							cursorLogicoId = CLS.Val.CUR_ESCALAR_S;
						}
						break;
					}
				}
			}
		}
		return cursorLogicoId;
	}

	private int BuscaSecuenciaDeItemEmborrachar()
	{
		// Maps the drinks left to a sequence index: 3 gives 0, 2 gives 1 and 1 gives 2, while 0 or
		// more than 3 give -1.
		int result = -1;
		switch (m_pBichoManejable.GetInfoAliado().uNumTragosBotella)
		{
		case 3u:
			result = 0;
			break;
		case 2u:
			result = 1;
			break;
		case 1u:
			result = 2;
			break;
		case 0u:
			break;
		}
		return result;
	}

	private void RellenaBalasFrancotirador(ref uint puIndex, TEstadoControl[] aControles)
	{
		m_pBichoManejable.GetInfoAliado();
	}

	private void CompruebaEstadoBatch()
	{
		// A batch that stopped on its own returns the state to INACTIVO, which makes the record
		// button available again.
		if (m_EstadoBatch == CSubInterfazMochila.TEstadoBatch.EJECUTANDO && !m_pBatch.CompruebaEstaEjecutando())
		{
			m_EstadoBatch = CSubInterfazMochila.TEstadoBatch.INACTIVO;
		}
	}

	private bool CompruebaHayQueIgnorarBotonDerecho()
	{
		// Right-clicks are ignored only in the three throwing states, and only for characters with
		// ally info.
		bool result = false;
		if (m_pBichoManejable.GetInfoAliado() != null)
		{
			switch (m_pBichoManejable.GetEstadoFisico())
			{
			case CBicho.TEstadoFisico.FST_LANZANDO:
			case CBicho.TEstadoFisico.FST_LANZANDO_CUCHILLO:
			case CBicho.TEstadoFisico.FST_LANZANDO_BOTELLA:
				result = true;
				break;
			}
		}
		return result;
	}

	private void RunRatonVentanaDramatica()
	{
		// Motion accumulates only in relative mouse mode without normal-mouse simulation, and only
		// for characters with ally info; on every other frame both values reset to 0.
		if (Globals.g_pJuego.IsRatonEnModoRelativo() && !Globals.g_pJuego.HayQueSimularRatonNormalConRelativo())
		{
			TInfoAliado infoAliado;
			if ((infoAliado = GetBicho().GetInfoAliado()) != null)
			{
				int relativeX = 0;
				int relativeY = 0;
				Globals.g_pJuego.LeerDatosRelativosRaton(ref relativeX, ref relativeY);
				// Example: X at 200 plus a move of 40 clamps to 225. While looking through
				// binoculars the limits are 0..0, so both values stay 0.
				m_iDespRatonX = GlobalMembers.Clamp(m_iDespRatonX + relativeX, GetLimiteInferiorXRatonVD(infoAliado), GetLimiteSuperiorXRatonVD(infoAliado));
				m_iDespRatonY = GlobalMembers.Clamp(m_iDespRatonY + relativeY, GetLimiteInferiorYRatonVD(infoAliado), GetLimiteSuperiorYRatonVD(infoAliado));
				return;
			}
		}
		m_iDespRatonX = (m_iDespRatonY = 0);
	}

	/// <summary>
	/// Binocular viewing (pTransferPorElQueMiroConPrismaticos set) fixes the range to zero;
	/// otherwise X runs from -225 to 225 and Y from -80 to 40.
	/// </summary>
	private static int GetLimiteInferiorXRatonVD(TInfoAliado pInfoAliado)
	{
		if (pInfoAliado.pTransferPorElQueMiroConPrismaticos == null)
		{
			return -225;
		}
		return 0;
	}

	private static int GetLimiteSuperiorXRatonVD(TInfoAliado pInfoAliado)
	{
		if (pInfoAliado.pTransferPorElQueMiroConPrismaticos == null)
		{
			return 225;
		}
		return 0;
	}

	private static int GetLimiteInferiorYRatonVD(TInfoAliado pInfoAliado)
	{
		if (pInfoAliado.pTransferPorElQueMiroConPrismaticos == null)
		{
			return -80;
		}
		return 0;
	}

	private static int GetLimiteSuperiorYRatonVD(TInfoAliado pInfoAliado)
	{
		if (pInfoAliado.pTransferPorElQueMiroConPrismaticos == null)
		{
			return 40;
		}
		return 0;
	}

	private int CreaItemsPorMsb(CMsb pMsb)
	{
		int result = 0;
		if (pMsb != null)
		{
			// Each indexed entry is an item token; an unknown token returns 1 and stops the loop.
			uint numIndexed = (uint)pMsb.GetNumIndexed();
			uint i = 0u;
			while (i < numIndexed && result == 0)
			{
				string @str = pMsb.GetByIndex((int)i).GetStr();
				CItemSimple cItemSimple = TablaItems.CreaeInicializaItemSimplePorToken(@str);
				if (cItemSimple != null)
				{
					// The item is listed before its control is created. If the control fails, the
					// item stays in the list and Init's failure path frees it.
					result = AddItemSubInterfaz(cItemSimple);
					if (result == 0)
					{
						result = Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_SUBI, cItemSimple.GetIdElem());
					}
				}
				else
				{
					result = 1;
					cItemSimple = null;
				}
				i++;
			}
		}
		return result;
	}

	private int CreaControlesBatch()
	{
		int result = 0;
		// Stops at the first control that fails and returns its code.
		for (int i = 0; i < m_siNumControlesBatch && result == 0; i++)
		{
			result = Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_SUBI, m_saElemsBatch[i]);
		}
		return result;
	}

	private void SetCurrentItem(ref uint puIndex, TEstadoControl[] aControles, IdElem.Val _anIdElem, bool bDisponible, bool bIluminado = false, bool bBloqueado = false)
	{
		// A count of -1 means no number is shown. Counts are filled only for available items with
		// ally info, and nMasDe is always -1.
		int cantidad = -1;
		int nMasDe = -1;
		bool bEstaEnFuncionamiento = false;
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		if (bDisponible && infoAliado != null)
		{
			switch (_anIdElem)
			{
			case IdElem.Val.ELEM_GRANADA:
				cantidad = (int)infoAliado.uNumGranadas;
				break;
			case IdElem.Val.ELEM_BOMBA_GAS:
				cantidad = (int)infoAliado.uNumBombasGas;
				break;
			case IdElem.Val.ELEM_BOMBA_HUMO:
				cantidad = (int)infoAliado.uNumBotesHumo;
				break;
			case IdElem.Val.ELEM_MOLOTOV:
				cantidad = (int)infoAliado.uNumMolotovs;
				break;
			case IdElem.Val.ELEM_BOTELLA:
				cantidad = (int)infoAliado.uNumBotellasNormales;
				break;
			case IdElem.Val.ELEM_BOTELLA_NARCOTIZADA:
				cantidad = (int)infoAliado.uNumBotellasNarcotizadas;
				break;
			case IdElem.Val.ELEM_RIFLE:
			case IdElem.Val.ELEM_RIFLE_ASOMADO:
				cantidad = (int)infoAliado.uNumBalasRifle;
				break;
			case IdElem.Val.ELEM_BOMBA:
				cantidad = (int)infoAliado.uNumBombas;
				break;
			case IdElem.Val.ELEM_BOMBA_ACT:
				cantidad = (int)infoAliado.uNumBombasAct;
				break;
			case IdElem.Val.ELEM_MINA:
				cantidad = (int)infoAliado.uNumMinas;
				break;
			case IdElem.Val.ELEM_MINACONTRACARRO:
				cantidad = (int)infoAliado.uNumMinasContraCarro;
				break;
			case IdElem.Val.ELEM_METRALLETA:
				cantidad = (int)infoAliado.uNumBalasMetralleta;
				// A stored count of exactly 32000 is also shown as -1.
				if (cantidad == 32000)
				{
					cantidad = -1;
				}
				break;
			case IdElem.Val.ELEM_RIFLECORTO:
				cantidad = (int)infoAliado.uNumBalasRifleCorto;
				if (cantidad == 32000)
				{
					cantidad = -1;
				}
				break;
			case IdElem.Val.ELEM_DISPARAR_ARPON:
				cantidad = (int)infoAliado.uNumBalasArpon;
				if (cantidad == 32000)
				{
					cantidad = -1;
				}
				break;
			case IdElem.Val.ELEM_PISTOLA:
				cantidad = (int)infoAliado.uNumBalasPistola;
				if (cantidad == 32000)
				{
					cantidad = -1;
				}
				break;
			case IdElem.Val.ELEM_BAZOOKA:
				cantidad = (int)infoAliado.uNumBalasBazooka;
				break;
			case IdElem.Val.ELEM_JERINGUILLA:
				cantidad = (int)infoAliado.uNumDosis;
				break;
			case IdElem.Val.ELEM_SOPLETE:
				cantidad = (int)infoAliado.uNumCargasSoplete;
				// The torch is marked as running at one charge or fewer, and narcotics at exactly
				// one pill.
				if (cantidad <= 1)
				{
					bEstaEnFuncionamiento = true;
				}
				break;
			case IdElem.Val.ELEM_GOLPEAR_CON_BOTELLA:
				cantidad = (int)(infoAliado.uNumBotellasNormales + infoAliado.uNumBotellasNarcotizadas);
				break;
			case IdElem.Val.ELEM_NARCOTICOS:
				cantidad = (int)infoAliado.uNumPastillasNarcoticos;
				if (cantidad == 1)
				{
					bEstaEnFuncionamiento = true;
				}
				break;
			case IdElem.Val.ELEM_BOTIQUIN:
			{
				// The first-aid and shovel counts come from the matching object in the inventory;
				// without that object the count stays -1.
				CBicho cBicho = m_pBichoManejable.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_BOTIQUIN);
				if (cBicho != null)
				{
					TInfoBotiquin tInfoBotiquin = (TInfoBotiquin)cBicho.GetInfoEspecial();
					if (tInfoBotiquin != null)
					{
						cantidad = (int)tInfoBotiquin.iCantDeDosis;
					}
				}
				break;
			}
			case IdElem.Val.ELEM_CUCHILLO_LANZABLE:
				cantidad = (int)infoAliado.uNumCuchillos;
				break;
			case IdElem.Val.ELEM_LANZARTABACO:
				cantidad = (int)infoAliado.uNumPaquetesTabaco;
				break;
			case IdElem.Val.ELEM_PALA:
				if (infoAliado.FlagsLleva.IsSetFlagNum(45u))
				{
					CBicho cPala = m_pBichoManejable.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_PALA);
					if (cPala != null)
					{
						TInfoPala tInfoPala = (TInfoPala)cPala.GetInfoEspecial();
						if (tInfoPala != null)
						{
							cantidad = tInfoPala.iNumUsos;
						}
					}
				}
				break;
			}
		}
		// Writes one entry and advances puIndex by one; bIluminado and bBloqueado default to
		// false.
		aControles[puIndex++].SetItem(_anIdElem, bDisponible, bIluminado, bBloqueado, nMasDe, cantidad, bEstaEnFuncionamiento);
	}

	private void InitVentanaDramaticaInfoBomba(CBicho pBombaAct, bool bSinComprobacionDeVisor)
	{
		TInfoPosDramatica tInfoPosDramatica = new TInfoPosDramatica();
		bool noVisible = true;
		tInfoPosDramatica.BorraVars();
		// Opens only when the target is outside the active viewer, or when the caller skips that
		// check.
		if (!BichoEsVisibleEnVisorActivo(pBombaAct) || bSinComprobacionDeVisor)
		{
			tInfoPosDramatica.uEscenario = (uint)pBombaAct.m_nEscenario;
			tInfoPosDramatica.Pos.Posicion = pBombaAct.GetPos();
			tInfoPosDramatica.Pos.pSector = pBombaAct.GetSector();
			tInfoPosDramatica.AngGiro.CopyFrom(Misc.GetGiroVisorActual());
			tInfoPosDramatica.AngIncl.CopyFrom(Misc.GetInclinacionVisorActual());
			tInfoPosDramatica.fNivelZoom = 1f;
			// The current viewer angles are kept when the target is in the character's scenario
			// and visible from them. Otherwise preset angles from which it can be seen are chosen,
			// using a 2D or a 3D rule.
			if (m_pBichoManejable.m_nEscenario == pBombaAct.m_nEscenario && Misc.PosicionVisibleDesdeObservador(tInfoPosDramatica.Pos, tInfoPosDramatica.AngGiro, tInfoPosDramatica.AngIncl))
			{
				noVisible = false;
			}
			if (noVisible)
			{
				if (Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(pBombaAct.m_nEscenario).Is2D())
				{
					Misc.SeleccionaGiroEInclinacionDesdeDondeSeVeLaPosicionEnEscenario2D(tInfoPosDramatica.Pos, ref tInfoPosDramatica.AngGiro, ref tInfoPosDramatica.AngIncl);
				}
				else
				{
					Misc.SeleccionaGiroEInclinacionPredefinidosDesdeDondeSeVeLaPosicionEnEscenario3D(tInfoPosDramatica.Pos, ref tInfoPosDramatica.AngGiro, ref tInfoPosDramatica.AngIncl);
				}
			}
			// Any view already open is released first; the new one then runs for 75 frames.
			EndVentanaDramaticaInfoBomba();
			m_bVentanaDramaticaInfoBomba = true;
			m_iTimerVentanaDramaticaInfoBomba = 75u;
			m_iNumVentanaDramaticaInfoBomba = (uint)Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica(m_pBichoManejable, tInfoPosDramatica, CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_PUNTO);
		}
	}

	private void EndVentanaDramaticaInfoBomba()
	{
		// Does nothing when no view is open; otherwise it releases the view number and resets it
		// to uint.MaxValue.
		if (m_bVentanaDramaticaInfoBomba)
		{
			m_bVentanaDramaticaInfoBomba = false;
			m_iTimerVentanaDramaticaInfoBomba = 0u;
			Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica((int)m_iNumVentanaDramaticaInfoBomba);
			m_iNumVentanaDramaticaInfoBomba = uint.MaxValue;
		}
	}

	private void RunVentanaDramaticaInfoBomba()
	{
		if (m_bVentanaDramaticaInfoBomba)
		{
			// Example: loaded with 75, the view closes on the 75th call. Both Run and
			// Run_VentanaDramatica call this.
			m_iTimerVentanaDramaticaInfoBomba--;
			if (m_iTimerVentanaDramaticaInfoBomba <= 0)
			{
				EndVentanaDramaticaInfoBomba();
			}
		}
	}

	public bool isDecoyValid()
	{
		// True if the first activator or either decoy button reports active; all three are
		// checked.
		IdElem.Val[] aElems = new IdElem.Val[3]
		{
			IdElem.Val.ELEM_ACTIVADOR_1,
			IdElem.Val.ELEM_SENUELOON,
			IdElem.Val.ELEM_SENUELOOFF
		};
		bool result = false;
		m_pBichoManejable.GetInfoAliado();
		for (int i = 0; i < aElems.Length; i++)
		{
			if (ActivadorSenueloActivo(aElems[i]))
			{
				result = true;
			}
		}
		return result;
	}

	private bool ActivadorSenueloActivo(IdElem.Val Item)
	{
		bool bBloqueado = false;
		return ActivadorSenueloActivo(Item, out bBloqueado);
	}

	/// <summary>
	/// Every case needs an activator in the inventory and carried flag 51, and looks at the decoy
	/// linked to that activator.
	/// </summary>
	private bool ActivadorSenueloActivo(IdElem.Val Item, out bool bBloqueado)
	{
		bool result = false;
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		bBloqueado = false;
		if (infoAliado != null)
		{
			switch (Item)
			{
			// Decoy on: FlagsGenerales bit 4 with an intact decoy reports it usable; otherwise
			// FlagsGenerales2 bit 512 reports it locked.
			case IdElem.Val.ELEM_SENUELOON:
			{
				CBicho cActivador = m_pBichoManejable.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_ACTIVADOR);
				TInfoActivador tInfoActivador = null;
				TDecoyInfo tDecoyInfo = null;
				if (cActivador != null)
				{
					tInfoActivador = (TInfoActivador)m_pBichoManejable.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_ACTIVADOR).GetInfoEspecial();
					if (tInfoActivador != null && tInfoActivador.pSenuelo != null)
					{
						// With no pSenuelo, tDecoyInfo stays null.
						tDecoyInfo = (TDecoyInfo)tInfoActivador.pSenuelo.GetInfoEspecial();
					}
					if (infoAliado.FlagsLleva.IsSetFlagNum(51u))
					{
						if (infoAliado.FlagsGenerales.IsSet(4u) && tDecoyInfo != null && !tDecoyInfo.bRoto)
						{
							result = true;
						}
						else if (infoAliado.FlagsGenerales2.IsSet(512u))
						{
							result = true;
							bBloqueado = true;
						}
					}
				}
				break;
			}
			// Decoy off: FlagsGenerales bit 8 or a broken decoy reports it usable; otherwise
			// FlagsGenerales2 bit 1024 reports it locked.
			case IdElem.Val.ELEM_SENUELOOFF:
			{
				CBicho cActivador = m_pBichoManejable.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_ACTIVADOR);
				TInfoActivador tInfoActivador = null;
				TDecoyInfo tDecoyInfo = null;
				if (cActivador != null)
				{
					tInfoActivador = (TInfoActivador)m_pBichoManejable.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_ACTIVADOR).GetInfoEspecial();
					if (tInfoActivador != null && tInfoActivador.pSenuelo != null)
					{
						tDecoyInfo = (TDecoyInfo)tInfoActivador.pSenuelo.GetInfoEspecial();
					}
					if (infoAliado.FlagsLleva.IsSetFlagNum(51u))
					{
						if (infoAliado.FlagsGenerales.IsSet(8u) || (tDecoyInfo != null && tDecoyInfo.bRoto))
						{
							result = true;
						}
						else if (infoAliado.FlagsGenerales2.IsSet(1024u))
						{
							result = true;
							bBloqueado = true;
						}
					}
				}
				break;
			}
			// Activators report true when either the on or the off condition holds, and they are
			// never locked.
			case IdElem.Val.ELEM_ACTIVADOR_1:
			case IdElem.Val.ELEM_ACTIVADOR_2:
			case IdElem.Val.ELEM_ACTIVADOR_3:
			case IdElem.Val.ELEM_ACTIVADOR_4:
			case IdElem.Val.ELEM_ACTIVADOR_5:
			{
				CBicho cActivador = m_pBichoManejable.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_ACTIVADOR);
				TInfoActivador tInfoActivador = null;
				TDecoyInfo tDecoyInfo = null;
				if (cActivador != null)
				{
					tInfoActivador = (TInfoActivador)m_pBichoManejable.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_ACTIVADOR).GetInfoEspecial();
					if (tInfoActivador != null && tInfoActivador.pSenuelo != null)
					{
						tDecoyInfo = (TDecoyInfo)tInfoActivador.pSenuelo.GetInfoEspecial();
					}
					if (infoAliado.FlagsLleva.IsSetFlagNum(51u))
					{
						if (infoAliado.FlagsGenerales.IsSet(4u) && tDecoyInfo != null && !tDecoyInfo.bRoto)
						{
							result = true;
						}
						else if (infoAliado.FlagsGenerales.IsSet(8u) || (tDecoyInfo != null && tDecoyInfo.bRoto))
						{
							result = true;
						}
					}
				}
				break;
			}
			}
		}
		return result;
	}

	private void BorraVars()
	{
		// Returns every field to its default without touching the item list, which LiberaVars
		// empties.
		m_pItemSubInterfazActivo = null;
		m_pBichoManejable = null;
		m_nCursorGrafico = CursorGrafico.Val.DEFECTO;
		m_pCursorLogico = null;
		m_nCursorLogicoId = CLS.Val.CUR_NULO_S;
		m_Id = IdAliado.Val.ID_NULO;
		m_pBatch = null;
		m_iIndiceItemQueDejaCursorCONTROL = -1;
		m_iIndiceItemCONTROLPistola = -1;
		m_EstadoBatch = CSubInterfazMochila.TEstadoBatch.INACTIVO;
		// -1 marks camera angles that are not yet set.
		m_InfoCamaraAsociada.fGiro = -1f;
		m_InfoCamaraAsociada.fInclinacion = -1f;
		m_iDespRatonX = (m_iDespRatonY = 0);
		// Camera management starts enabled.
		m_bGestionarCambioDeCamara = true;
		m_iTimerVentanaDramaticaInfoBomba = 0u;
		m_iNumVentanaDramaticaInfoBomba = uint.MaxValue;
		m_bVentanaDramaticaInfoBomba = false;
		m_bVisorBloqueado = false;
		m_IdVVM = uint.MaxValue;
		m_iTimerEsperandoParaSumergirCamara = 0u;
		m_bEsperandoParaSumergirCamara = false;
		m_iEscenarioSumergirse = 0;
	}

	private void LiberaVars()
	{
		// The loop relies on BorraAct removing the current item and moving on, since nothing else
		// advances it.
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			M_CItemSimple_Iterator.BorraAct();
		}
		M_CItemSimple_Iterator.End();
	}

	private bool CompruebaDebeVerseElEsfuerzo()
	{
		// The effort and cold bars show while the meter is not exactly 100 and the character is
		// alive.
		if (m_pBichoManejable.GetInfoAliado().nEsfuerzo != 100f && !m_pBichoManejable.EstaMuerto())
		{
			return true;
		}
		return false;
	}

	private bool CompruebaDebeVerseLaResistenciaFrio()
	{
		if (m_pBichoManejable.GetInfoAliado().nResistenciaFrio != 100f && !m_pBichoManejable.EstaMuerto())
		{
			return true;
		}
		return false;
	}

	private bool CompruebaDebeVerseElOxigeno()
	{
		// Oxygen also shows whenever the character dives, even at 100.
		if ((m_pBichoManejable.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO || m_pBichoManejable.GetInfoAliado().nOxigeno != 100f) && !m_pBichoManejable.EstaMuerto())
		{
			return true;
		}
		return false;
	}

	private bool TesteaItemCONTROLEsSeleccionable(int iIndiceItem)
	{
		bool result = false;
		// Row -1 is never selectable. Firearms need ammo and the syringe needs a dose, while
		// knives, Molotovs, grenades and striking always qualify. Other rows, such as the gas bomb
		// at row 13, never do, so with one of them remembered CONTROL falls back to the pistol
		// row.
		if (iIndiceItem != -1)
		{
			TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
			switch (m_saItemsQueDejanCursorCONTROL[iIndiceItem].IdItemSimple)
			{
			case IdItemSimple.Val.IT_PISTOLA_S:
				result = (infoAliado.uNumBalasPistola != 0);
				break;
			case IdItemSimple.Val.IT_DISPARAR_ARPON_S:
				result = (infoAliado.uNumBalasArpon != 0);
				break;
			case IdItemSimple.Val.IT_METRALLETA_S:
				result = (infoAliado.uNumBalasMetralleta != 0);
				break;
			case IdItemSimple.Val.IT_RIFLECORTO_S:
				result = (infoAliado.uNumBalasRifleCorto != 0);
				break;
			case IdItemSimple.Val.IT_BAZOOKA_S:
				result = (infoAliado.uNumBalasBazooka != 0);
				break;
			case IdItemSimple.Val.IT_RIFLE_S:
				result = (infoAliado.uNumBalasRifle != 0);
				break;
			case IdItemSimple.Val.IT_LANZALLAMAS_S:
				result = infoAliado.FlagsLleva.IsSetFlagNum(22u);
				break;
			case IdItemSimple.Val.IT_CUCHILLO_S:
			case IdItemSimple.Val.IT_CUCHILLO_LANZABLE_S:
				result = true;
				break;
			case IdItemSimple.Val.IT_JERINGUILLA_S:
				result = (infoAliado.uNumDosis != 0);
				break;
			case IdItemSimple.Val.IT_MOLOTOV_S:
			case IdItemSimple.Val.IT_GRANADA_S:
				result = true;
				break;
			case IdItemSimple.Val.IT_GOLPEAR_S:
				result = true;
				break;
			default:
				result = false;
				break;
			}
		}
		return result;
	}

	private int GrabaItems(ISavRW _pRW)
	{
		int result = 0;
		// Layout: the item count, then for each item its id as one byte followed by the item's own
		// data. CargaItems reads the same layout.
		int numItems = (int)m_ListaItemsSubInterfaz.Cuenta();
		_pRW.savType(numItems);
		M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
		while (!M_CItemSimple_Iterator.IsAtEnd)
		{
			CItemSimple cItemSimple = M_CItemSimple_Iterator;
			IdItemSimple.Val idItem = cItemSimple.GetIdItem();
			// Ids are cast to a byte, so item ids must fit 0..255.
			_pRW.savType((byte)idItem);
			cItemSimple.Serialise(_pRW);
			M_CItemSimple_Iterator++;
		}
		M_CItemSimple_Iterator.End();
		return result;
	}

	private int CargaItems(ISavRW _pRW)
	{
		int result = 0;
		int numItems = 0;
		numItems = _pRW.savType(numItems);
		// Stops at the first item that cannot be created, read, listed or given a control, and
		// returns that code.
		for (int i = 0; i < numItems && result == 0; i++)
		{
			IdItemSimple.Val idItem = IdItemSimple.Val.IT_NULO_S;
			idItem = (IdItemSimple.Val)_pRW.savType((byte)idItem);
			CItemSimple cItemSimple = null;
			if (result == 0)
			{
				cItemSimple = TablaItems.CreaItemSimplePorId(idItem);
				result = ((cItemSimple != null) ? 0 : 1);
			}
			if (result == 0)
			{
				// The item reads its own data right after its id, mirroring GrabaItems.
				result = cItemSimple.Serialise(_pRW);
			}
			if (result == 0)
			{
				result = AddItemSubInterfaz(cItemSimple);
			}
			if (result == 0)
			{
				result = Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_SUBI, cItemSimple.GetIdElem());
			}
		}
		return result;
	}

	private int MiSav(ISavRW _pRW)
	{
		int result = 0;
		if (_pRW.IsWriting())
		{
			// Writing stores the items, a flag for an active item, and that item's id when
			// present.
			GrabaItems(_pRW);
			bool hayItemActivo = m_pItemSubInterfazActivo != null;
			_pRW.savType(hayItemActivo);
			if (hayItemActivo)
			{
				IdItemSimple.Val idItem = m_pItemSubInterfazActivo.GetIdItem();
				_pRW.savType((byte)idItem);
			}
		}
		else
		{
			// Reading creates the tri-bar and life-bar controls again, as Init does, from the
			// restored character's token.
			if (TablaInfo.FindCantidadOxigenoPorToken(m_pBichoManejable.GetToken()) != -1f)
			{
				Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_SUBI, IdElem.Val.ELEM_TRIBARRAS);
			}
			if (TablaInfo.FindVidaPorToken(m_pBichoManejable.GetToken()) != -1)
			{
				Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_SUBI, IdElem.Val.ELEM_BARRA_VIDA);
			}
			result = CargaItems(_pRW);
			// When reading, savType(false) returns the stored flag, and the active item becomes
			// the first listed item with the saved id.
			if (_pRW.savType(false))
			{
				IdItemSimple.Val idItem = IdItemSimple.Val.IT_NULO_S;
				idItem = (IdItemSimple.Val)_pRW.savType((byte)idItem);
				M_CItemSimple_Iterator.Set(m_ListaItemsSubInterfaz);
				bool encontrado = false;
				while (!M_CItemSimple_Iterator.IsAtEnd && !encontrado)
				{
					CItemSimple cItemSimple = M_CItemSimple_Iterator;
					if (cItemSimple.GetIdItem() == idItem)
					{
						m_pItemSubInterfazActivo = cItemSimple;
						encontrado = true;
					}
					M_CItemSimple_Iterator++;
				}
				M_CItemSimple_Iterator.End();
			}
			CreaControlesBatch();
			// Only the cursor id was saved, so the object is looked up again from it.
			m_pCursorLogico = CTablaCLS.FindCursorLogicoSimple(m_nCursorLogicoId);
		}
		return result;
	}

	private void GestionaCambioDeCamara()
	{
		TElementoTransfer ultimoElementoTransferPasado = m_pBichoManejable.GetUltimoElementoTransferPasado();
		bool sumergiendose = m_pBichoManejable.RecienSumergido();
		bool emergiendose = m_pBichoManejable.RecienEmergido();
		// Does nothing unless the character's scenario differs from the one seen on the last Run.
		if (m_iEscenarioAnterior != m_pBichoManejable.m_nEscenario)
		{
			// When submerging or emerging, the camera follows only if management is on and the
			// selected viewer still shows the old scenario. Submerging only starts the 27-frame
			// wait handled in Run, while emerging moves the camera at once.
			if (sumergiendose || emergiendose)
			{
				int escenarioSeleccionado = Globals.g_pJuego.GetGestorVentanasVisor().GetEscenarioSeleccionado();
				int nIndiceEscenario = m_pBichoManejable.m_nEscenario;
				int nIndiceEscenarioAnterior = m_iEscenarioAnterior;
				if (m_bGestionarCambioDeCamara && nIndiceEscenario != -1 && nIndiceEscenarioAnterior != -1)
				{
					if (nIndiceEscenario == m_pBichoManejable.m_nEscenario && escenarioSeleccionado != m_pBichoManejable.m_nEscenario && escenarioSeleccionado == nIndiceEscenarioAnterior)
					{
						if (sumergiendose)
						{
							m_bEsperandoParaSumergirCamara = true;
							m_iTimerEsperandoParaSumergirCamara = 27u;
							m_iEscenarioSumergirse = m_pBichoManejable.m_nEscenario;
							m_pBichoManejable.SetRecienSumergido(bSum: false);
						}
						else
						{
							Misc.GestionaCamaraAlEmerger(m_pBichoManejable, m_pBichoManejable.GetDescPos_INSTANCE(), m_pBichoManejable.GetAngulo());
							Flashea();
							Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(nIndiceEscenario);
							m_pBichoManejable.SetRecienEmergido(bSum: false);
						}
					}
				}
				else if (escenarioSeleccionado == m_pBichoManejable.m_nEscenario)
				{
					// When management is off and the viewer already shows the new scenario,
					// management is switched back on.
					m_bGestionarCambioDeCamara = true;
				}
				// This path stores the raw scenario and returns.
				m_iEscenarioAnterior = m_pBichoManejable.m_nEscenario;
				return;
			}
			int escenarioSeleccionado2 = Globals.g_pJuego.GetGestorVentanasVisor().GetEscenarioSeleccionado();
			int nIndiceEscenario2 = -1;
			int nIndiceEscenarioAnterior2 = -1;
			CAutoTransfers.TATInfo tATInfo = null;
			// Origin and destination come from an inter-scenario elevator, the last door or window
			// crossed, or the last auto-transfer sector. If none applies, both stay -1 and the
			// camera is not moved.
			if (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().GetTipoBicho() == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS)
			{
				nIndiceEscenarioAnterior2 = m_iEscenarioAnterior;
				nIndiceEscenario2 = m_pBichoManejable.m_nEscenario;
			}
			else if (ultimoElementoTransferPasado != null)
			{
				if (ultimoElementoTransferPasado.pVentanaOPuerta != null)
				{
					nIndiceEscenarioAnterior2 = ultimoElementoTransferPasado.pVentanaOPuerta.m_nEscenario;
					nIndiceEscenario2 = Misc.GetEscenarioDestinoTransfer(ultimoElementoTransferPasado.pVentanaOPuerta);
				}
				else if (ultimoElementoTransferPasado.pSectorAutoTransfer != null)
				{
					tATInfo = Globals.g_pMundo.GetAutoTransferInfo(ultimoElementoTransferPasado.pSectorAutoTransfer);
					nIndiceEscenarioAnterior2 = ultimoElementoTransferPasado.pSectorAutoTransfer.GetIndiceEscenario();
					nIndiceEscenario2 = tATInfo.GetEscenarioDestino();
				}
			}
			if (Misc.GestEscenarioPadreDeEscenarioSiLoTiene(m_iEscenarioAnterior) != Misc.GestEscenarioPadreDeEscenarioSiLoTiene(m_pBichoManejable.m_nEscenario))
			{
				Flashea();
			}
			if (m_bGestionarCambioDeCamara && nIndiceEscenario2 != -1 && nIndiceEscenarioAnterior2 != -1)
			{
				// The camera moves only if the destination is the current scenario and the
				// selected viewer still shows the origin. Example: walking through a door from
				// scenario 3 to 5 while viewing 3 transfers the camera to 5.
				if (nIndiceEscenario2 == m_pBichoManejable.m_nEscenario && escenarioSeleccionado2 != m_pBichoManejable.m_nEscenario && escenarioSeleccionado2 == nIndiceEscenarioAnterior2)
				{
					if (m_pBichoManejable.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().GetTipoBicho() == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS)
					{
						Misc.TransicionCamara(m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().GetDescPos_INSTANCE(), m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().GetDescPos_INSTANCE(), Misc.GetGiroVisorActual(), m_pBichoManejable.GetBichoHabitaculoEnElQueEsta().GetAngulo(), null, false, false, false);
						Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(nIndiceEscenario2);
					}
					else if (ultimoElementoTransferPasado != null)
					{
						if (ultimoElementoTransferPasado.pVentanaOPuerta != null)
						{
							Misc.GestionaCamaraAlTransferir(m_pBichoManejable, ultimoElementoTransferPasado.pVentanaOPuerta);
							// Enemies flash only when the viewer has actually left the old
							// scenario.
							if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() != m_iEscenarioAnterior)
							{
								Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(nIndiceEscenario2);
							}
						}
						else if (tATInfo != null)
						{
							TAngulo giroVisorActual = Misc.GetGiroVisorActual();
							Misc.GestionaCamaraAlAutotransferir(m_pBichoManejable, m_pBichoManejable.GetpDescPos(), giroVisorActual);
							Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(nIndiceEscenario2);
						}
					}
				}
			}
			else if (escenarioSeleccionado2 == m_pBichoManejable.m_nEscenario)
			{
				m_bGestionarCambioDeCamara = true;
			}
			// This path stores the parent scenario where one exists.
			m_iEscenarioAnterior = Misc.GestEscenarioPadreDeEscenarioSiLoTiene(m_pBichoManejable.m_nEscenario);
		}
	}

	private void ActivaVentanaDramaticaSenuelo(bool bSinComprobacionDeVisor = false)
	{
		CBicho cBicho = m_pBichoManejable.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_ACTIVADOR);
		if (cBicho != null)
		{
			TInfoActivador tInfoActivador = (TInfoActivador)cBicho.GetInfoEspecial();
			if (tInfoActivador != null)
			{
				CBicho pSenuelo = tInfoActivador.pSenuelo;
				// A decoy inside a container gets no view.
				if (pSenuelo != null && pSenuelo.GetBichoContenedorEnElQueEsta() == null)
				{
					InitVentanaDramaticaInfoBomba(pSenuelo, bSinComprobacionDeVisor);
				}
			}
		}
	}

	private void ActivaVentanaDramaticaBombaAct(int PosBomba, IdElem.Val idElem, bool bSinComprobacionDeVisor = false)
	{
		TInfoAliado infoAliado = m_pBichoManejable.GetInfoAliado();
		bool encontrado = false;
		uint desplazamiento = 0u;
		if (infoAliado != null)
		{
			M_CBicho_Iterator.Set(infoAliado.ListaBombasAct);
			while (!M_CBicho_Iterator.IsAtEnd && !encontrado)
			{
				CBicho cBicho = M_CBicho_Iterator;
				TBombaInfo tBombaInfo = (TBombaInfo)cBicho.GetInfoEspecial();
				// desplazamiento is always 0, so this matches the bomb whose position equals PosBomba.
				// Exploded bombs are skipped, and the first match stops the search.
				if (cBicho != null && tBombaInfo != null && !tBombaInfo.GetExplosionada() && tBombaInfo.GetPosicion() == PosBomba + desplazamiento)
				{
					InitVentanaDramaticaInfoBomba(cBicho, bSinComprobacionDeVisor);
					encontrado = true;
				}
				M_CBicho_Iterator++;
			}
			M_CBicho_Iterator.End();
		}
	}

	private bool DisponibleBombaHumoPorVentana(CBicho pAliado)
	{
		bool result = false;
		// Needs smoke bombs (flag 58), a window the character is looking out of, and floor on that
		// window's sibling.
		if (pAliado.GetInfoAliado().FlagsLleva.IsSetFlagNum(58u) && pAliado.GetBichoVentanaAsomado() != null)
		{
			CBicho hermano = ((TInfoVentana)pAliado.GetBichoVentanaAsomado().GetInfoEspecial()).GetHermano();
			if (hermano != null && ((TInfoVentana)hermano.GetInfoEspecial()).TieneSuelo())
			{
				result = true;
			}
		}
		return result;
	}

	private CLS.Val BuscaCursorLogicoFlechaPorBicho(CBicho pBicho)
	{
		CLS.Val result = CLS.Val.CUR_FLECHA_S;
		// Only ID_WHISKY gets its own arrow.
		if (IdAliado.GetIdAliadoPorBicho(pBicho) == IdAliado.Val.ID_WHISKY)
		{
			result = CLS.Val.CUR_FLECHA_WHISKY_S;
		}
		return result;
	}

	private void BloqueaVisor()
	{
		CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
		if (gestorVentanasVisor != null)
		{
			CVentanaVisorMundo visorMundoSeleccionado = gestorVentanasVisor.GetVisorMundoSeleccionado();
			if (visorMundoSeleccionado != null)
			{
				// Zooms from 4 to 1 and remembers the viewer's id.
				visorMundoSeleccionado.HazZoomProgresivo(4f, 1f);
				m_IdVVM = visorMundoSeleccionado.GetId();
				m_bVisorBloqueado = true;
			}
		}
	}

	private void DesbloqueaVisor()
	{
		CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
		if (gestorVentanasVisor != null)
		{
			// The unlock targets the viewer remembered at lock time; if that viewer no longer
			// exists, the lock flag stays set.
			CVentanaVisorMundo ventanaVisorMundoPorIdVVM = gestorVentanasVisor.GetVentanaVisorMundoPorIdVVM(m_IdVVM);
			if (ventanaVisorMundoPorIdVVM != null)
			{
				ventanaVisorMundoPorIdVVM.DesbloqueaScroll();
				ventanaVisorMundoPorIdVVM.DesbloqueaZoom();
				m_bVisorBloqueado = false;
			}
		}
	}

	private bool TransportoBichoArrojablePorTransfer(CBicho pBicho)
	{
		CLinkedListPtr<TInfoBichoLlevado> listaBichosLlevados = pBicho.GetRemolque().GetListaBichosLlevados();
		M_TInfoBichoLlevado_Iterator.Set(listaBichosLlevados);
		bool result = false;
		while (!M_TInfoBichoLlevado_Iterator.IsAtEnd && !result)
		{
			TInfoBichoLlevado tInfoBichoLlevado = (TInfoBichoLlevado)M_TInfoBichoLlevado_Iterator;
			// Returns true as soon as one carried body is dead or has visibility flag 27.
			if (tInfoBichoLlevado.pBicho.EstaMuerto() || tInfoBichoLlevado.pBicho.GetFlagsVisibilidad().IsSet(27))
			{
				result = true;
			}
			M_TInfoBichoLlevado_Iterator++;
		}
		M_TInfoBichoLlevado_Iterator.End();
		return result;
	}

	public IdSecCara3d.Val BuscarIDSECPorEstFacialBase(TEstadoFacial EstCara)
	{
		// Expressions not listed here map to IDSEC_QUIETO.
		IdSecCara3d.Val result = IdSecCara3d.Val.IDSEC_QUIETO;
		switch (EstCara)
		{
		case TEstadoFacial.F_NORMAL:
			result = IdSecCara3d.Val.IDSEC_QUIETO;
			break;
		case TEstadoFacial.F_HABLANDO:
			result = IdSecCara3d.Val.IDSEC_HABLAR;
			break;
		case TEstadoFacial.F_ESFORZANDOSE:
			result = IdSecCara3d.Val.IDSEC_ESFUERZO;
			break;
		case TEstadoFacial.F_SIGILOSO:
			result = IdSecCara3d.Val.IDSEC_SIGILO;
			break;
		case TEstadoFacial.F_CADAVER:
			result = IdSecCara3d.Val.IDSEC_CALAVERA_QUIETO;
			break;
		}
		return result;
	}

	public IdSecCara3d.Val BuscarIDSECPorEstFacialPuntual(TEstadoFacial EstCara)
	{
		IdSecCara3d.Val result = IdSecCara3d.Val.IDSEC_INQUIETO;
		switch (EstCara)
		{
		case TEstadoFacial.F_NORMAL:
			result = IdSecCara3d.Val.IDSEC_INQUIETO;
			break;
		case TEstadoFacial.F_AFIRMANDO:
			result = IdSecCara3d.Val.IDSEC_AFIRMACION;
			break;
		case TEstadoFacial.F_HERIDO:
			result = IdSecCara3d.Val.IDSEC_HERIDO;
			break;
		case TEstadoFacial.F_NEGANDO:
			result = IdSecCara3d.Val.IDSEC_NEGACION;
			break;
		case TEstadoFacial.F_CADAVER:
			result = IdSecCara3d.Val.IDSEC_CALAVERA_INQUIETO;
			break;
		// Other expressions use the base mapping; for example, F_HABLANDO gives IDSEC_HABLAR,
		// which then forces the momentary animation.
		default:
			result = BuscarIDSECPorEstFacialBase(EstCara);
			break;
		}
		return result;
	}

	private bool CalcularSiForzarAnimacionCaraPuntual(IdSecCara3d.Val IdPuntual)
	{
		bool result;
		if (IdPuntual == IdSecCara3d.Val.IDSEC_AFIRMACION || IdPuntual == IdSecCara3d.Val.IDSEC_NEGACION || IdPuntual == IdSecCara3d.Val.IDSEC_HABLAR)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	private bool CalcularSiForzarAnimacionCaraBase(IdSecCara3d.Val IdBase)
	{
		switch (IdBase)
		{
		case IdSecCara3d.Val.IDSEC_QUIETO:
		case IdSecCara3d.Val.IDSEC_ESFUERZO:
		case IdSecCara3d.Val.IDSEC_SIGILO:
		case IdSecCara3d.Val.IDSEC_CALAVERA_QUIETO:
			return true;
		default:
			return false;
		}
	}

	private bool SeleccionaCursorUltimaArmaConSHIFTPulsado(ref CLS.Val CursorSel)
	{
		// Reuses the CONTROL choice. It succeeds only when that choice is not the arrow and the
		// pointer is over a live soldier or patrol, and only then does it write CursorSel.
		CLS.Val cursorLogicoId = SeleccionaCursorLogicoConCONTROLPulsado();
		bool result = false;
		if (cursorLogicoId != CLS.Val.CUR_FLECHA_S)
		{
			TDescPosicionCursor tDescPosicionCursor = new TDescPosicionCursor();
			int outDist = 0;
			Globals.g_pJuego.GetGestorVentanasVisor().GetDescPosicionCursor(tDescPosicionCursor, ref outDist);
			if (tDescPosicionCursor.EsValida())
			{
				CBicho pBichoBajoCursor = tDescPosicionCursor.pBichoBajoCursor;
				if (pBichoBajoCursor != null && (pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_SOLDADO || pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_PATRULLERO) && !pBichoBajoCursor.EstaMuertoOMuriendo())
				{
					CursorSel = cursorLogicoId;
					result = true;
				}
			}
		}
		return result;
	}

	private bool BichoEsVisibleEnVisorActivo(CBicho pBicho)
	{
		bool result = false;
		if (pBicho != null)
		{
			CVentanaVisorMundo visorMundoSeleccionado = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
			CTransformacionMundo transformacionMundo = visorMundoSeleccionado.GetTransformacionMundo();
			TVectorI2 outPosMapa = default(TVectorI2);
			TRect outRect = default(TRect);
			transformacionMundo.MundoAMapaInt(ref outPosMapa, pBicho.GetPos());
			visorMundoSeleccionado.CalcRectVisor(ref outRect);
			// The strict comparisons leave the edges outside: with x=100 and w=200, map x 100 and
			// 300 are not visible, while 101 to 299 are.
			if (outPosMapa.x > outRect.x && outPosMapa.x < outRect.x + outRect.w && outPosMapa.y > outRect.y && outPosMapa.y < outRect.y + outRect.h)
			{
				result = true;
			}
		}
		return result;
	}
}
