/*
 * Runs one world-view window. It owns the CVisorMundo of the current scenario, turns mouse input
 * into clicks, tooltips and box selections for the supra-interface, and moves the view by scroll,
 * zoom and rotation. Offset and zoom live in m_pCtrlLimites, and timed motions are helper camera
 * objects that EjecutaScroll steps between BeforeRun and AfterRun. SetEscenario swaps the visor on
 * a scenario change and remembers the old view per scenario so it can be restored, while
 * TBloqueoVisor limits scroll, zoom and camera changes. Init must run first, since most methods
 * use the controller and visor, and Serialise with miSav saves and rebuilds the state in a fixed
 * order.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;

public class CVentanaVisorMundo : V_CVentana
{
	/// <summary>
	/// Camera bit mask for rotation locks: bit n forbids camera n for the first four cameras.
	/// BLGIRO_TODAS_MENOS_ACTUAL is a separate high bit that BloqueaGiro turns into every one of
	/// the four except the current camera.
	/// </summary>
	public enum TBloqueoGiro : uint
	{
		BLGIRO_NULO = 0u,
		BLGIRO_CAMARA_0 = 1u,
		BLGIRO_CAMARA_1 = 2u,
		BLGIRO_CAMARA_2 = 4u,
		BLGIRO_CAMARA_3 = 8u,
		BLGIRO_TODAS = 0xFu,
		BLGIRO_TODAS_MENOS_ACTUAL = 0x80000000u
	}

	/// <summary>
	/// Identifiers handed to each CVentanaBotonVisor in Init and miSav; the button reports its id
	/// back through NotificaPulsadoBotonVisor.
	/// </summary>
	public enum TIdBotonVisorMundo
	{
		IDCAMARA,
		IDDRAMATICACLOSE,
		IDDRAMATICAPASARACTIVA
	}

	/// <summary>
	/// Speed of table-based zoom steps: SetZoomInPorTabla and SetZoomOutPorTabla map NORMAL to
	/// factor 1.0522 with 6 steps, LENTO to 1.0258 with 13 steps and RAPIDO to 1.1266 with 2 steps.
	/// </summary>
	public enum TTipoZoom
	{
		ZOOMNORMAL,
		ZOOMLENTO,
		ZOOMRAPIDO
	}

	/// <summary>
	/// View remembered for one scenario in m_ListaUltimasPosicionEnEscenario. Camera -1, angle or
	/// inclination float.MaxValue and zoom -1 are the markers that SetEscenario replaces with the
	/// scenario defaults.
	/// </summary>
	public class TUltimaPosicionEnEscenario : ISavRWSerialise
	{
		public int iEscenario;

		public TVector3 Pos;

		public int iCamara;

		public float fAngulo;

		public float fInclinacion;

		public float fZoom;

		/// <summary>
		/// Copies every field, the scenario index included, so GetUltimaPosicionEnEscenario
		/// overwrites the caller's defaults completely when an entry exists.
		/// </summary>
		public void CopyFrom(TUltimaPosicionEnEscenario aSrc)
		{
			iEscenario = aSrc.iEscenario;
			Pos = aSrc.Pos;
			iCamara = aSrc.iCamara;
			fAngulo = aSrc.fAngulo;
			fInclinacion = aSrc.fInclinacion;
			fZoom = aSrc.fZoom;
		}

		/// <summary>
		/// One method serves reading and writing: each savType call writes the value or returns the
		/// stored one, so the field order here is the save format and must not change. Returns 0.
		/// </summary>
		public int Serialise(ISavRW _pRW)
		{
			iEscenario = _pRW.savType(iEscenario);
			Pos = _pRW.savType(Pos);
			iCamara = _pRW.savType(iCamara);
			fAngulo = _pRW.savType(fAngulo);
			fInclinacion = _pRW.savType(fInclinacion);
			fZoom = _pRW.savType(fZoom);
			return 0;
		}
	}

	/// <summary>
	/// Active view locks. TipoBloqueo holds TTipoBloqueoVisor bits; scroll limits are RectScroll
	/// taken relative to vPosMapaBloqueo, the map centre of the view when the lock was set.
	/// </summary>
	public class TBloqueoVisor
	{
		/// <summary>
		/// The code tests these with literal masks: 0xF for the four scroll directions, 0x30 for
		/// zoom and 0xC0 for rotation, matching TBV_SCROLL, TBV_ZOOM and TBV_GIRO.
		/// </summary>
		public enum TTipoBloqueoVisor
		{
			TBV_NULO = 0,
			TBV_SCROLL_IZDA = 1,
			TBV_SCROLL_DCHA = 2,
			TBV_SCROLL_UP = 4,
			TBV_SCROLL_DOWN = 8,
			TBV_ZOOM_IN = 0x10,
			TBV_ZOOM_OUT = 0x20,
			TBV_GIRO_DCHA = 0x40,
			TBV_GIRO_IZDA = 0x80,
			TBV_SCROLL = 0xF,
			TBV_ZOOM = 0x30,
			TBV_GIRO = 0xC0
		}

		public uint TipoBloqueo;

		/// <summary>
		/// Allowed movement of the view centre, in map units relative to vPosMapaBloqueo;
		/// BloqueaScroll zeroes an axis whose size is 10 or less.
		/// </summary>
		public TRect RectScroll;

		public float fZoomMin;

		public float fZoomMax;

		public TVector2 vPosMapaBloqueo;

		/// <summary>
		/// World point matching vPosMapaBloqueo; while scroll is locked, GetCentroRotacion returns
		/// it instead of computing a centre.
		/// </summary>
		public TVector3 vPosMundoBloqueo;

		/// <summary>
		/// Zoom in effect when scroll was locked; UserZoom rejects a smaller zoom while a scroll
		/// bit is set.
		/// </summary>
		public float fZoomMinPorScroll;

		/// <summary>
		/// Bit n set forbids switching to camera n; read by SePuedeGirarACamaraSegunBloqueo.
		/// </summary>
		public byte ucCamaraProhibida;

		/// <summary>
		/// The four limits are absolute map coordinates for the view centre. Example:
		/// vPosMapaBloqueo.x 500 with RectScroll x -100 and w 200 gives a left limit of 400 and a
		/// right limit of 600; the vertical pair works the same way with y and h.
		/// </summary>
		public float GetMaxPosIzda()
		{
			return vPosMapaBloqueo.x + RectScroll.x;
		}

		public float GetMaxPosDcha()
		{
			return vPosMapaBloqueo.x + RectScroll.x + RectScroll.w;
		}

		public float GetMaxPosUp()
		{
			return vPosMapaBloqueo.y + RectScroll.y;
		}

		public float GetMaxPosDown()
		{
			return vPosMapaBloqueo.y + RectScroll.y + RectScroll.h;
		}

		/// <summary>
		/// Same read-or-write scheme as TUltimaPosicionEnEscenario.Serialise; the field order is
		/// the save format.
		/// </summary>
		public int Serialise(ISavRW _pRW)
		{
			TipoBloqueo = _pRW.savType(TipoBloqueo);
			RectScroll = _pRW.savType(RectScroll);
			fZoomMin = _pRW.savType(fZoomMin);
			fZoomMax = _pRW.savType(fZoomMax);
			vPosMapaBloqueo = _pRW.savType(vPosMapaBloqueo);
			vPosMundoBloqueo = _pRW.savType(vPosMundoBloqueo);
			fZoomMinPorScroll = _pRW.savType(fZoomMinPorScroll);
			ucCamaraProhibida = _pRW.savType(ucCamaraProhibida);
			return 0;
		}
	}

	private const float INCREMENTOINCLINACIONESCENARIO = 1f;

	private const float MARGEN_ZOOM_VISOR = 0.001f;

	private const float TANGENTE_MINIMA_VISTA_CURSOR = 1E-05f;

	private const int MARGEN_BLOQUEO_SCROLL_NULO = 10;

	/// <summary>
	/// Holds the view offset and zoom; GetZoom, GetOffset, Goto and the scroll and zoom calls go
	/// through it. It is created in Init and again in miSav when loading, and cleared by BorraVars
	/// and LiberaVars, so most methods need Init first.
	/// </summary>
	public CControladorLimites m_pCtrlLimites;

	public CMascaraVisor m_pMascaraVisor;

	/// <summary>
	/// Timed zoom cameras stepped in EjecutaScroll. HazZoomProgresivo clears both before creating
	/// one, and the table-zoom methods do nothing while either exists.
	/// </summary>
	public CCamaraZoomOut m_pCamaraZoomOut;

	public CCamaraZoomIn m_pCamaraZoomIn;

	/// <summary>
	/// Timed camera that either follows a bicho or travels to a map point. Dropping it through
	/// DestrulleCamaraMovimientoVisor also hides the camera button, clears m_bSiguiendoABicho and
	/// resets the rotation centre.
	/// </summary>
	public CCamaraMovimientoVisor m_pCamaraMovimientoVisor;

	/// <summary>
	/// Timed rotation; while it exists the Scroll methods are ignored. EjecutaScroll steps it and
	/// drops it when its Run returns true.
	/// </summary>
	public CCamaraGiroVisor m_pCamaraGiroVisor;

	/// <summary>
	/// Visor created by the scenario's Emv in SetEscenario or miSav and handed back with
	/// BorrarVisor; many methods use it without a null check, so they assume a scenario has been
	/// set.
	/// </summary>
	public CVisorMundo m_pVisorMundo;

	public CGestorVentanasVisor m_pGestorVentanasVisor;

	/// <summary>
	/// Told about zoom changes, transfers and resets; its DibujarConMotionBlur answer adds the
	/// motion blur bit in PreCalculaOpcionesDePintado, and BeforeRun runs it each frame.
	/// </summary>
	public CGmb m_Gmb = new CGmb();

	public bool m_bSeleccionado;

	/// <summary>
	/// Index of the current camera of the scenario; BorraVars starts it at 1, and SetCamara stores
	/// the requested index even when no camera object exists for it.
	/// </summary>
	public uint m_uiCamaraEscenarioVisualActual;

	/// <summary>
	/// Window rectangle shrunk by m_iMarcoVentana on each side; cursor coordinates are made
	/// relative to it and clamped to its size before mapping.
	/// </summary>
	public TRect m_RectVisorMundo;

	/// <summary>
	/// Speed cap for ScrollRun. BorraVars sets 16, each Scroll call resets it to 1.5 times its
	/// offset, and IsScroleandoRapido compares against three quarters of it.
	/// </summary>
	public float m_fMaxVel;

	/// <summary>
	/// Scroll velocity applied through HazScroll on each ScrollRun; ReposicionadoX and
	/// ReposicionadoY zero one axis.
	/// </summary>
	public TVector2 m_Vel;

	/// <summary>
	/// Acceleration summed by the Scroll calls in non-smooth mode and cleared at the end of every
	/// ScrollRun.
	/// </summary>
	public TVector2 m_Acc;

	/// <summary>
	/// Rotation pivot in world coordinates. float.MaxValue in a component means not computed;
	/// ReseteaCentroDeRotacion sets that state and SiNoTienesCalculaCentroDeRotacion fills it
	/// before rotating.
	/// </summary>
	public TVector3 m_CentroDeRotacion;

	public bool m_bUltimoGetCentroRotacionDeseadoConflictivo;

	/// <summary>
	/// Scenario index; SetEscenario changes it only after the new scenario's Emv is found, keeping
	/// the old value in m_uUltimoEscenarioVisitado.
	/// </summary>
	public int m_nEscenario;

	/// <summary>
	/// Description of the current scenario; it supplies the Emv that makes visors, the defaults,
	/// the camera tables and the additional scenarios.
	/// </summary>
	public CDescEscenario m_pDesEmv;

	/// <summary>
	/// With m_bFree false, enables snapping of zoom to TablaZoomValidos in EjecutaScroll and in
	/// SetCamara.
	/// </summary>
	public bool m_bLockMargenes;

	public bool m_bDrawFondo;

	public bool m_bTrazaRenderVisuals;

	public bool m_bTrazaRenderHuesos;

	public bool m_bTrazaRenderScenary;

	/// <summary>
	/// Free view: turns off the margin-lock zoom snapping, lets Zoom_e_InclinacionPorDefecto reset
	/// inclination in 2D, and makes IsLock false.
	/// </summary>
	public bool m_bFree;

	/// <summary>
	/// Set while the cursor is over the window; ActualizaDescPosicionCursor recomputes the cursor
	/// description only when it is true.
	/// </summary>
	public bool m_bCursorDentro;

	public int m_LastPosCursorX;

	public int m_LastPosCursorY;

	/// <summary>
	/// Box-selection state started by a right click: plain selection without modifiers, or the
	/// bicho-killing box with modifier bits 1 and 4. EvRaton and CompruebaModifKeyState cancel them
	/// when the modifiers change.
	/// </summary>
	public bool m_bSeleccionRecuadroMultiSeleccion;

	public bool m_bSeleccionRecuadroMultiAsesinaBichos;

	/// <summary>
	/// Box corners in map coordinates from VisorAMapa; GetRectSeleccion normalises them into a
	/// rectangle.
	/// </summary>
	public TVector2 m_PosInicioSeleccionRecuadro;

	public TVector2 m_PosFinalSeleccionRecuadro;

	public int m_iNumAntiguedadSeleccionado;

	/// <summary>
	/// Set by the view-changing methods; setting it clears the window's tooltip.
	/// </summary>
	public bool m_bModificadoManualMente;

	/// <summary>
	/// When true, EjecutaScroll ends the current movement camera; setting it true also aborts that
	/// camera at once.
	/// </summary>
	public bool m_bSolicitudScrollDelUsuario;

	public bool m_bBotonCamaraVisorVisible;

	public CVentanaBotonVisor m_pBotonCamaraVisor;

	public CVentanaBotonVisor m_pBotonDramaticaClose;

	public CVentanaBotonVisor m_pBotonDramaticaPasarActiva;

	/// <summary>
	/// Dramatic windows skip box selection and get Close and Go buttons in Init.
	/// </summary>
	public bool m_bVentanaDramatica;

	public bool m_bPonerBotonesVentanaDramatica;

	/// <summary>
	/// Raised for the duration of the rotation and zoom-reset routines.
	/// </summary>
	public bool m_bDentroDeLaRutinaDeGirado;

	/// <summary>
	/// Levels used in the previous PreCalculaOpcionesDePintado; a change forces a redraw.
	/// </summary>
	public int m_iRenderScenaryLevelOld;

	public int m_iRenderVisualLevelOld;

	public bool m_bForceDraw;

	/// <summary>
	/// Set when a change happens outside Run (m_bEstoyEnRun false); BeforeRun clears it.
	/// </summary>
	public bool m_bMantenerForceDrawProximoRun;

	/// <summary>
	/// True between BeforeRun and AfterRun; tells the view-changing methods whether they run inside
	/// the frame step.
	/// </summary>
	public bool m_bEstoyEnRun;

	/// <summary>
	/// Lets PreCalculaOpcionesDePintado drop both render levels to 0; BeforeRun clears it unless
	/// m_bMantenerPuedoPintarEnBajaResolucionProximoRun was set outside the run.
	/// </summary>
	public bool m_bPuedoPintarEnBajaResolucion;

	public bool m_bMantenerPuedoPintarEnBajaResolucionProximoRun;

	/// <summary>
	/// Allows ScrollRun to halve the velocity when there is no acceleration; HazScroll recomputes
	/// it after each move.
	/// </summary>
	public bool m_bSePuedeFrenarScroll;

	/// <summary>
	/// When true, a 2D visor is drawn only once IsDrawAviable reports the background ready; several
	/// view changes and loading set it.
	/// </summary>
	public bool m_bEsperarFondoDisponible;

	/// <summary>
	/// Automatic camera used by MoverConCamaraAutomatica; created in Init and rebuilt when loading.
	/// </summary>
	public CCamaraAutomatica m_pCamaraAutomatica;

	/// <summary>
	/// True after VisorSigueABicho starts a following camera; cleared when the movement camera is
	/// dropped.
	/// </summary>
	public bool m_bSiguiendoABicho;

	/// <summary>
	/// Bicho to follow once the next EjecutaScroll starts, used because SetEscenario drops the
	/// movement camera; it is saved together with its button setting.
	/// </summary>
	public CBicho m_pBichoPendienteASeguir;

	public bool m_bPintarDibujitoCamaraParaBichoPendienteASeguir;

	/// <summary>
	/// Border width in pixels removed from each side of the window rectangle in V_SetRect.
	/// </summary>
	public int m_iMarcoVentana;

	/// <summary>
	/// Visor pixel of the cached cursor description, -1,-1 after BorraVars; with
	/// m_LastDescPosCursor it lets CalculaDescripcionPosicionCursor skip the map and world work
	/// when the cursor has not moved.
	/// </summary>
	public TVectorI2 m_LastPosCalcDescPosCursor;

	/// <summary>
	/// At most one entry per scenario index: ApuntaUltimaPosicionEnEscenario updates a matching
	/// entry in place before it inserts.
	/// </summary>
	public CLinkedListPtr<TUltimaPosicionEnEscenario> m_ListaUltimasPosicionEnEscenario = new CLinkedListPtr<TUltimaPosicionEnEscenario>();

	/// <summary>
	/// While true, the next AfterRun applies the positions read from preferences by
	/// CopiarUltimasPosGrabadas, then clears it.
	/// </summary>
	public bool m_bInicializarUltimoEscenarioVisitado;

	/// <summary>
	/// Scenario the view left last; SetEscenario sets it to the index being left, and
	/// IrAUltimoEscenarioVisitado returns to it.
	/// </summary>
	public uint m_uUltimoEscenarioVisitado;

	/// <summary>
	/// Mission view stored in preferences, copied by CopiarUltimasPosGrabadas and applied by
	/// PonerUltimasPosGrabadas.
	/// </summary>
	public uint m_uUltimoEscenarioGrabado;

	public TVector3 m_v3UltimaPosGrabada;

	public int m_iUltimaCamaraGrabada;

	public float m_fUltimoAnguloGrabado;

	public float m_fUltimoZoomGrabado;

	public CRenderOptionsVisor m_RenderOpts = new CRenderOptionsVisor();

	/// <summary>
	/// Screen mouse position from the input system when a box selection starts, exposed through
	/// GetSelectionStartPos.
	/// </summary>
	private UnityEngine.Vector2 m_selectionStart = UnityEngine.Vector2.zero;

	/// <summary>
	/// Cache of the last full cursor description, compared by visor pixel, scenario and viewer id.
	/// </summary>
	public TDescPosicionCursor m_LastDescPosCursor = new TDescPosicionCursor();

	/// <summary>
	/// Reused buffer for ActualizaDescPosicionCursor, so no description is allocated per frame.
	/// </summary>
	private TDescPosicionCursor m_actualizeDescPos = new TDescPosicionCursor();

	public TBloqueoVisor m_BloqueoVisor = new TBloqueoVisor();

	/// <summary>
	/// Locks to apply when the progressive zoom started by HazZoomProgresivoConBloqueoFinal
	/// finishes; a negative rectangle size or a non-positive zoom bound skips that lock.
	/// </summary>
	public TRect m_RectBloqueoVisorPostZoomProgresivo;

	public bool m_bHayBloqueoVisorPostZoomProgresivo;

	public float m_fZoomMinBloqueoVisorPostZoomProgresivo;

	public float m_fZoomMaxBloqueoVisorPostZoomProgresivo;

	public TBloqueoGiro m_GiroBloqueoVisorPostZoomProgresivo;

	/// <summary>
	/// Together with m_bHayBloqueoVisorPostZoomProgresivo, freezes scroll, camera changes and
	/// CentraEnCoordenadasDeMapa until EjecutaScroll sees the zoom camera finish.
	/// </summary>
	public bool m_bEnZoomProgresivo;

	/// <summary>
	/// Rotation deferred by CentraEnMundoProgresivamenteYRotaAAngulo until the movement camera ends
	/// in EjecutaScroll.
	/// </summary>
	public bool m_bHacerGiroDespuesDeMovimiento;

	public TAngulo m_AngDestGiroDespuesDeMovimiento;

	/// <summary>
	/// Per-instance id taken from the static counter; saved and restored with the state, and
	/// compared in the cursor cache so a description from another viewer is not reused.
	/// </summary>
	public uint m_IdVVM;

	public static uint ms_ProxIdVVM;

	public bool m_bDeshabilitada;

	public bool m_bDeshabilitarSiguienteVuelta;

	/// <summary>
	/// Iterators kept as fields and reused by the multi-selection methods.
	/// </summary>
	private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

	private CLinkedListPtrPlusIterator_ReadOnly<CDummy> m_CDummy_Plus_Itter = new CLinkedListPtrPlusIterator_ReadOnly<CDummy>();

	/// <summary>
	/// Final zoom recorded by SavEx when saving: the target of a running zoom camera, or the
	/// current zoom.
	/// </summary>
	public float m_fZoomAPonerAlCargar;

	/// <summary>
	/// Camera and rotation last used in scenario 0, recorded when leaving it; -1 means unset, and
	/// SetEscenario then takes camera 1 and 90 degrees.
	/// </summary>
	public int m_iUltimaCamaraEnEscenarioExterior;

	public TAngulo m_tUltimoGiroEnEscenario2D;

	/// <summary>
	/// Each new instance takes the next id; the rest of the state is set up by Init.
	/// </summary>
	public CVentanaVisorMundo()
	{
		m_IdVVM = ms_ProxIdVVM;
		ms_ProxIdVVM++;
	}

	/// <summary>
	/// Resets and builds the viewer. End and BorraVars clear old state; after the base window
	/// starts, the limits controller and mask are made before SetEscenario because SetEscenario
	/// goes through them. If no visor could be created, the base window is ended and resources
	/// freed. The automatic camera and saved mission positions are prepared either way, and the
	/// return is 1 when IsOk reports failure, 0 otherwise.
	/// </summary>
	public int Init(CGestorVentanasVisor pGestorVentanasVisor, int iPeso, string pszName, TPosicionInicialVisores pPosInicialVisor, bool bVentanaDramatica = false)
	{
		End();
		BorraVars();
		m_pGestorVentanasVisor = pGestorVentanasVisor;
		if (base.Init(iPeso) == 0)
		{
			m_pCtrlLimites = new CControladorLimites();
			m_pCtrlLimites.Init(this);
			m_pMascaraVisor = new CMascaraVisor();
			m_pMascaraVisor.Init();
			SetTitulo(pszName);
			if (pPosInicialVisor != null)
			{
				SetEscenario(pPosInicialVisor.iEscenario, pPosInicialVisor.Pos, pPosInicialVisor.iCamara, pPosInicialVisor.fInclinacion, pPosInicialVisor.fAngulo);
			}
			else
			{
				// -1 asks for the scenario's default camera, and float.MaxValue for its default
				// inclination and angle.
				SetEscenario(m_nEscenario, TVector3.Zero, -1, float.MaxValue, float.MaxValue);
			}
			m_pBotonCamaraVisor = new CVentanaBotonVisor();
			m_pBotonCamaraVisor.Init(this, TIdBotonVisorMundo.IDCAMARA, iPeso + 1, "CamaraV");
			m_bVentanaDramatica = bVentanaDramatica;
			if (m_bVentanaDramatica)
			{
				m_pBotonDramaticaClose = new CVentanaBotonVisor();
				m_pBotonDramaticaClose.Init(this, TIdBotonVisorMundo.IDDRAMATICACLOSE, iPeso + 1, "CloseV");
				m_pBotonDramaticaPasarActiva = new CVentanaBotonVisor();
				m_pBotonDramaticaPasarActiva.Init(this, TIdBotonVisorMundo.IDDRAMATICAPASARACTIVA, iPeso + 1, "GoV");
			}
			// SetEscenario leaves the visor null when the scenario has no description or Emv; the
			// partial setup is then undone.
			if (m_pVisorMundo == null)
			{
				base.End();
				LiberaVars();
			}
		}
		m_pCamaraAutomatica = new CCamaraAutomatica();
		m_pCamaraAutomatica.Init();
		m_bInicializarUltimoEscenarioVisitado = true;
		// Only reads the preference values; AfterRun applies them on the first frame through
		// m_bInicializarUltimoEscenarioVisitado.
		CopiarUltimasPosGrabadas();
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Releases only an initialised window, so calling it again or before Init does nothing.
	/// </summary>
	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	/// <summary>
	/// Handles mouse events in game mode once the visor manager accepts them. The cursor
	/// description is fetched, wrapped with the event and modifiers, and routed by event type to
	/// the supra-interface; right-button press and release also drive the box selections.
	/// </summary>
	public override void EvRaton(ModosAplicacionEventos.Val Modo, TEvInput pEvInput)
	{
		if (Modo == ModosAplicacionEventos.Val.MAPLICACION_MODO_JUEGO && m_pGestorVentanasVisor != null && m_pGestorVentanasVisor.NotificaEventoInputFromVentanaVisor(this, pEvInput))
		{
			// Remembered so AfterRun can recompute the cursor description without a new event.
			this.m_LastPosCursorX = pEvInput.Mouse.x;
			this.m_LastPosCursorY = pEvInput.Mouse.y;
			TDescPosicionCursor a_pDescPos = new TDescPosicionCursor();
			int ra = 0;
			this.m_pGestorVentanasVisor.GetDescPosicionCursor(a_pDescPos, ref ra);
			TInfoEventoRaton ie = new TInfoEventoRaton();
			ie.pEvInput = pEvInput;
			ie.pDescPosCursor = a_pDescPos;
			ie.ModifKeyState = pEvInput.ModifKeyState;
			CSupraInterfaz supraInterfaz = Globals.g_pJuego.GetSupraInterfaz();
			if (supraInterfaz != null)
			{
				switch (pEvInput.Tipo)
				{
				case TEvInput.TTipo.MOUSEMOVE:
					supraInterfaz.EvVisor_MouseMove(ie);
					if (!m_bVentanaDramatica)
					{
						// Any modifier cancels a plain selection box while dragging.
						if (m_bSeleccionRecuadroMultiSeleccion && pEvInput.ModifKeyState != 0)
						{
							m_bSeleccionRecuadroMultiSeleccion = false;
						}
						// Modifier bit 4 counts as a user scroll request, which drops an automatic
						// movement camera.
						if ((pEvInput.ModifKeyState & 4) != 0)
						{
							SetSolicitudScrollDelUsuario(bSolicitudScrollDelUsuario: true);
						}
						// The killing box lives only while bits 1 and 4 are held and bit 2 is not;
						// CompruebaModifKeyState applies the same rule.
						if (m_bSeleccionRecuadroMultiAsesinaBichos && ((pEvInput.ModifKeyState & 1) == 0 || (pEvInput.ModifKeyState & 4) == 0 || (pEvInput.ModifKeyState & 2) != 0))
						{
							m_bSeleccionRecuadroMultiAsesinaBichos = false;
						}
						if (m_bSeleccionRecuadroMultiSeleccion || m_bSeleccionRecuadroMultiAsesinaBichos)
						{
							CalculaDescripcionPosicionCursorVisor(ref m_PosFinalSeleccionRecuadro, pEvInput.Mouse.x, pEvInput.Mouse.y);
						}
					}
					break;
				case TEvInput.TTipo.RIGHTCLICK:
					// Boxes start only in a normal window and when the mouse is not in relative
					// mode.
					if (!m_bVentanaDramatica && !Globals.g_pJuego.IsRatonEnModoRelativo())
					{
						// No modifier starts a plain selection box. Both corners begin at the
						// click point in map coordinates, and the mouse is captured so the release
						// reaches this window.
						if (pEvInput.ModifKeyState == 0)
						{
							TVector2 v2InicioYFin3 = default(TVector2);
							CalculaDescripcionPosicionCursorVisor(ref v2InicioYFin3, pEvInput.Mouse.x, pEvInput.Mouse.y);
							m_bSeleccionRecuadroMultiSeleccion = true;
							m_PosInicioSeleccionRecuadro = v2InicioYFin3;
							m_PosFinalSeleccionRecuadro = v2InicioYFin3;
							if (m_pGestor != null)
							{
								m_pGestor.SetCapturaRaton(this);
							}
							m_selectionStart = UnityEngine.Input.mousePosition;
						}
						// Bits 1 and 4 together start the killing box the same way.
						if ((pEvInput.ModifKeyState & 1) != 0 && (pEvInput.ModifKeyState & 4) != 0)
						{
							TVector2 v2InicioYFin = default(TVector2);
							CalculaDescripcionPosicionCursorVisor(ref v2InicioYFin, pEvInput.Mouse.x, pEvInput.Mouse.y);
							m_bSeleccionRecuadroMultiAsesinaBichos = true;
							m_PosInicioSeleccionRecuadro = v2InicioYFin;
							m_PosFinalSeleccionRecuadro = v2InicioYFin;
							if (m_pGestor != null)
							{
								m_pGestor.SetCapturaRaton(this);
							}
							m_selectionStart = UnityEngine.Input.mousePosition;
						}
					}
					// The click reaches the supra-interface even when a box starts.
					supraInterfaz.EvVisor_ClickEnMundo(ie);
					break;
				case TEvInput.TTipo.RIGHTUNCLICK:
				{
					// On release, a box counts when its normalised rectangle is at least 4 map
					// units wide or tall. Example: start (100,50) and end (90,53) give x 90, w 10,
					// h 3, which is valid because of the width.
					bool bRecuadroValido = false;
					TRect RectSeleccion = default(TRect);
					if (!m_bVentanaDramatica)
					{
						if (m_bSeleccionRecuadroMultiSeleccion && pEvInput.ModifKeyState == 0)
						{
							CalculaDescripcionPosicionCursorVisor(ref m_PosFinalSeleccionRecuadro, pEvInput.Mouse.x, pEvInput.Mouse.y);
							GetRectSeleccion(ref RectSeleccion, m_PosInicioSeleccionRecuadro, m_PosFinalSeleccionRecuadro);
							if (RectSeleccion.w >= 4 || RectSeleccion.h >= 4)
							{
								bRecuadroValido = true;
							}
						}
						if (m_bSeleccionRecuadroMultiAsesinaBichos && (pEvInput.ModifKeyState & 1) != 0 && (pEvInput.ModifKeyState & 4) != 0)
						{
							CalculaDescripcionPosicionCursorVisor(ref m_PosFinalSeleccionRecuadro, pEvInput.Mouse.x, pEvInput.Mouse.y);
							GetRectSeleccion(ref RectSeleccion, m_PosInicioSeleccionRecuadro, m_PosFinalSeleccionRecuadro);
							if (RectSeleccion.w >= 4 || RectSeleccion.h >= 4)
							{
								bRecuadroValido = true;
							}
						}
					}
					// A valid box replaces the click; a box that is too small is forwarded as an
					// ordinary click.
					if (bRecuadroValido)
					{
						if (m_bSeleccionRecuadroMultiSeleccion)
						{
							CompruebaBichosDentroDeRectanguloDeSeleccion(RectSeleccion);
						}
						if (m_bSeleccionRecuadroMultiAsesinaBichos)
						{
							MultiAsesinaBichos(RectSeleccion);
						}
					}
					else
					{
						supraInterfaz.EvVisor_ClickEnMundo(ie);
					}
					// The plain box ends here and the mouse capture is released.
					m_bSeleccionRecuadroMultiSeleccion = false;
					if (m_pGestor != null)
					{
						m_pGestor.SueltaCapturaRaton(this);
					}
					break;
				}
				// Other buttons go straight to the supra-interface.
				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.MIDDLECLICK:
				case TEvInput.TTipo.LEFTUNCLICK:
				case TEvInput.TTipo.MIDDLEUNCLICK:
				case TEvInput.TTipo.RIGHTDOUBLECLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
				case TEvInput.TTipo.MIDDLEDOUBLECLICK:
					supraInterfaz.EvVisor_ClickEnMundo(ie);
					break;
				}
			}
		}
	}

	public override void EvCapturaRatonPerdida()
	{
		m_bSeleccionRecuadroMultiSeleccion = false;
		m_bSeleccionRecuadroMultiAsesinaBichos = false;
	}

	public override void Draw(CRenderContext prc)
	{
	}

	/// <summary>
	/// Reports only the plain selection box, not the killing box.
	/// </summary>
	public bool IsSelectionEnabled()
	{
		return this.m_bSeleccionRecuadroMultiSeleccion;
	}

	public UnityEngine.Vector2 GetSelectionStartPos()
	{
		return this.m_selectionStart;
	}

	/// <summary>
	/// Clears the inside flag so ActualizaDescPosicionCursor stops updating, then tells the visor
	/// manager.
	/// </summary>
	public override void EvPierdeCursor()
	{
		m_bCursorDentro = false;
		m_pGestorVentanasVisor.NotificaCursorFueraDeVisor();
	}

	/// <summary>
	/// The cursor counts as inside only when the application can report its position.
	/// </summary>
	public override void EvGanaCursor()
	{
		int mousePosX = 0;
		int mousePosY = 0;
		if (Globals.g_pGestorAplicacion.GetMousePos(ref mousePosX, ref mousePosY))
		{
			m_bCursorDentro = true;
			this.m_LastPosCursorX = mousePosX;
			this.m_LastPosCursorY = mousePosY;
		}
	}

	/// <summary>
	/// Resizes while keeping the same world point centred. The rotation centre is read before the
	/// size changes, the inner rectangle is shrunk by the border, the visor and controller take the
	/// new size, and Goto recentres at the old zoom. Example: window (0,0,800,600) with border 2
	/// gives inner (2,2,796,596). Buttons are then placed and the cached rotation centre reset.
	/// </summary>
	public override void V_SetRect(TRect rect)
	{
		TVector3 vCenterMundo = default(TVector3);
		GetCentroRotacion(ref vCenterMundo);
		GlobalMembers.SetRect(ref m_RectVisorMundo, rect.x + m_iMarcoVentana, rect.y + m_iMarcoVentana, rect.w - m_iMarcoVentana * 2, rect.h - m_iMarcoVentana * 2);
		if (m_pVisorMundo != null)
		{
			m_pVisorMundo.SetSize(new TVectorI2(m_RectVisorMundo.w, m_RectVisorMundo.h));
		}
		base.V_SetRect(rect);
		m_pCtrlLimites.UpdateSizeVisor();
		Goto(vCenterMundo, GetZoom());
		ActualizaBotonCamaraVisor(rect);
		UpdateBotonesVisor();
		ReseteaCentroDeRotacion();
	}

	/// <summary>
	/// Returns a tooltip only while the supra-interface's interrogation mode is active, else null.
	/// The cursor is clamped into the visor and mapped to map coordinates, then tested against
	/// bichos of the point's real scenario (priority list first, then the selectable list), then
	/// dummies of the current scenario, then areas.
	/// </summary>
	public override string GetToolTip(int xCursorWindows, int yCursorWindows)
	{
		string somethingInteresantToDisplay = null;
		CSupraInterfaz supraInterfaz = Globals.g_pJuego.GetSupraInterfaz();
		if (supraInterfaz != null && supraInterfaz.IsOk() && supraInterfaz.GetEstaInterrogacionActiva())
		{
			// Example: cursor x 5 with the visor starting at x 20 gives -15, clamped to 0; values
			// past the width clamp to the width.
			int x = xCursorWindows - m_RectVisorMundo.x;
			int y = yCursorWindows - m_RectVisorMundo.y;
			if (x < 0)
			{
				x = 0;
			}
			if (y < 0)
			{
				y = 0;
			}
			if (x > m_RectVisorMundo.w)
			{
				x = m_RectVisorMundo.w;
			}
			if (y > m_RectVisorMundo.h)
			{
				y = m_RectVisorMundo.h;
			}
			TVector2 vMapPos = default(TVector2);
			m_pVisorMundo.VisorAMapa(ref vMapPos, new TVectorI2(x, y));
			TVectorI2 v2Position = default(TVectorI2);
			v2Position.x = (int)vMapPos.x;
			v2Position.y = (int)vMapPos.y;
			// The point can belong to an additional scenario drawn inside this one, so bichos are
			// matched against that scenario's index.
			int escenarioRealDelPunto = GetEscenarioRealDelPunto(vMapPos);
			CBicho pBicho = null;
			for (LinkedListNode<CBicho> nodoPref = Globals.g_pMundo.GetListaBichosSelecPref().realList.First; nodoPref != null && pBicho == null; nodoPref = nodoPref.Next)
			{
				CBicho bichoPref = nodoPref.Value;
				if (bichoPref != null && bichoPref.m_nEscenario == escenarioRealDelPunto && bichoPref.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), v2Position))
				{
					pBicho = bichoPref;
				}
			}
			for (LinkedListNode<CBicho> nodoSel = Globals.g_pMundo.GetListaBichosSeleccionables().realList.First; nodoSel != null && pBicho == null; nodoSel = nodoSel.Next)
			{
				CBicho bichoSel = nodoSel.Value;
				if (bichoSel != null && bichoSel.m_nEscenario == escenarioRealDelPunto && bichoSel.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), v2Position))
				{
					pBicho = bichoSel;
				}
			}
			if (pBicho != null)
			{
				somethingInteresantToDisplay = pBicho.GetToolTip();
			}
			else
			{
				CDummy pDummy = null;
				for (LinkedListNode<CDummy> nodoDummy = Globals.g_pMundo.GetListaDummysSeleccionables().realList.First; nodoDummy != null && pDummy == null; nodoDummy = nodoDummy.Next)
				{
					CDummy dummy = nodoDummy.Value;
					if (dummy != null && dummy.GetBicho() != null && dummy.GetSector() != null && dummy.GetSector().GetIndiceEscenario() == GetEscenario() && dummy.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), v2Position))
					{
						pDummy = dummy;
					}
				}
				if (pDummy != null)
				{
					somethingInteresantToDisplay = pDummy.GetBicho().GetToolTip();
				}
				else
				{
					// The area loop does not stop at a match, so the last containing area in the
					// list gives the tooltip.
					for (LinkedListNode<CArea> nodoArea = Globals.g_pMundo.GetListaAreas().realList.First; nodoArea != null; nodoArea = nodoArea.Next)
					{
						CArea area = nodoArea.Value;
						if (area != null && area.GetEscenario() == GetEscenario() && area.ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), v2Position))
						{
							somethingInteresantToDisplay = area.GetToolTip();
						}
					}
				}
			}
		}
		return somethingInteresantToDisplay;
	}

	/// <summary>
	/// Picks the bicho and the area under the cursor separately, and both may be set. Bichos follow
	/// the same clamp, real-scenario test and list priority as GetToolTip. The area is the first in
	/// the list whose selection zone contains the point in the current scenario. Dummies are not
	/// checked.
	/// </summary>
	public override TCosaInteresante GetCosaInteresanteBajoCursor(int xCursorWindows, int yCursorWindows)
	{
		TCosaInteresante result = new TCosaInteresante();
		result.pBicho = null;
		result.pArea = null;
		int xVisor = xCursorWindows - m_RectVisorMundo.x;
		int yVisor = yCursorWindows - m_RectVisorMundo.y;
		if (xVisor < 0)
		{
			xVisor = 0;
		}
		if (yVisor < 0)
		{
			yVisor = 0;
		}
		if (xVisor > m_RectVisorMundo.w)
		{
			xVisor = m_RectVisorMundo.w;
		}
		if (yVisor > m_RectVisorMundo.h)
		{
			yVisor = m_RectVisorMundo.h;
		}
		TVector2 vMapPos = default(TVector2);
		m_pVisorMundo.VisorAMapa(ref vMapPos, new TVectorI2(xVisor, yVisor));
		TVectorI2 v2Position = default(TVectorI2);
		v2Position.x = (int)vMapPos.x;
		v2Position.y = (int)vMapPos.y;
		int escenarioRealDelPunto = GetEscenarioRealDelPunto(vMapPos);
		CBicho pBicho = null;
		for (LinkedListNode<CBicho> nodoPref = Globals.g_pMundo.GetListaBichosSelecPref().realList.First; nodoPref != null && pBicho == null; nodoPref = nodoPref.Next)
		{
			CBicho bichoPref = nodoPref.Value;
			if (bichoPref != null && bichoPref.m_nEscenario == escenarioRealDelPunto && bichoPref.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), v2Position))
			{
				pBicho = bichoPref;
			}
		}
		for (LinkedListNode<CBicho> nodoSel = Globals.g_pMundo.GetListaBichosSeleccionables().realList.First; nodoSel != null && pBicho == null; nodoSel = nodoSel.Next)
		{
			CBicho bichoSel = nodoSel.Value;
			if (bichoSel != null && bichoSel.m_nEscenario == escenarioRealDelPunto && bichoSel.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), v2Position))
			{
				pBicho = bichoSel;
			}
		}
		if (pBicho != null)
		{
			result.pBicho = pBicho;
		}
		CArea cArea = null;
		for (LinkedListNode<CArea> nodoArea = Globals.g_pMundo.GetListaAreas().realList.First; nodoArea != null && cArea == null; nodoArea = nodoArea.Next)
		{
			CArea area = nodoArea.Value;
			if (area != null && area.GetEscenario() == GetEscenario() && area.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), v2Position))
			{
				cArea = area;
			}
		}
		if (cArea != null)
		{
			result.pArea = cArea;
		}
		return result;
	}

	/// <summary>
	/// Disabled viewers show the default cursor; otherwise the supra-interface decides.
	/// </summary>
	public override CursorGrafico.Val GetCursorDeseado()
	{
		CursorGrafico.Val result = CursorGrafico.Val.DEFECTO;
		if (!GetDeshabilitada())
		{
			CSupraInterfaz supraInterfaz = Globals.g_pJuego.GetSupraInterfaz();
			if (supraInterfaz != null)
			{
				result = supraInterfaz.GetCursorGrafico();
			}
		}
		return result;
	}

	/// <summary>
	/// Reports the inner visor rectangle as the covered area and returns true.
	/// </summary>
	public override bool V_GetRectQueTeOcultan(ref TRect Rect)
	{
		Rect = m_RectVisorMundo;
		return true;
	}

	/// <summary>
	/// Refreshes the cursor position, using the same rule as EvGanaCursor.
	/// </summary>
	public override void ActualizaPosibleCambioPosicionRaton()
	{
		int mousePosX = 0;
		int mousePosY = 0;
		if (Globals.g_pGestorAplicacion.GetMousePos(ref mousePosX, ref mousePosY))
		{
			m_bCursorDentro = true;
			m_LastPosCursorX = mousePosX;
			m_LastPosCursorY = mousePosY;
		}
	}

	/// <summary>
	/// After insertion the window has a manager, which UpdateBotonesVisor needs before it can
	/// insert the buttons.
	/// </summary>
	public override void NotificaInsertadaEnVentana(V_CVentana pVentanaPadre)
	{
		base.NotificaInsertadaEnVentana(pVentanaPadre);
		UpdateBotonesVisor();
	}

	/// <summary>
	/// Fills a TPosVisor with scenario, camera, inclination, rotation, zoom and the controller's
	/// raw offset; CargaSencillo reads the same fields back. Returns 0.
	/// </summary>
	public uint GrabaSencillo(object pBufferData)
	{
		int Ret = 0;
		TPosVisor pPosVisor = (TPosVisor)pBufferData;
		pPosVisor.nEscenario = (uint)m_nEscenario;
		pPosVisor.iCamara = m_uiCamaraEscenarioVisualActual;
		pPosVisor.fInclinacion.CopyFrom(m_pVisorMundo.GetInclinacion());
		pPosVisor.fAngulo.CopyFrom(m_pVisorMundo.GetGiro());
		pPosVisor.fZoom = m_pCtrlLimites.GetZoom();
		m_pCtrlLimites.GetOffset(ref pPosVisor.vPos);
		return (uint)Ret;
	}

	/// <summary>
	/// Restores a TPosVisor. SetEscenario rebuilds scenario, camera, angles and zoom around the
	/// world origin, then the controller is moved straight to the saved offset and zoom, so the
	/// framing comes back without depending on a recomputed centre.
	/// </summary>
	public void CargaSencillo(object pBufferData)
	{
		TPosVisor p = (TPosVisor)pBufferData;
		TVector3 pos = TVector3.Zero;
		SetEscenario((int)p.nEscenario, pos, (int)p.iCamara, p.fInclinacion.GetGrados(), p.fAngulo.GetGrados(), p.fZoom);
		var pPosYZoomCalculado = new TInfoPosVisor();
		pPosYZoomCalculado.vPos = p.vPos;
		pPosYZoomCalculado.fZoom = p.fZoom;
		m_pCtrlLimites.GotoLowLevel_Desde_CargaSencillo(pPosYZoomCalculado);
	}

	public void SetLockMargenes(bool bLockMargenes)
	{
		m_bLockMargenes = bLockMargenes;
	}

	public void SetSeleccinado(bool bSeleccionado)
	{
		m_bSeleccionado = bSeleccionado;
	}

	/// <summary>
	/// Marking the view as moved by hand clears the window's tooltip.
	/// </summary>
	public void SetModificadoManualMente(bool bModificadoManualMente)
	{
		m_bModificadoManualMente = bModificadoManualMente;
		if (m_bModificadoManualMente && GetGestor() != null)
		{
			GetGestor().SetToolTip(null, this);
		}
	}

	/// <summary>
	/// A user scroll request first drops any automatic movement camera.
	/// </summary>
	public void SetSolicitudScrollDelUsuario(bool bSolicitudScrollDelUsuario)
	{
		if (bSolicitudScrollDelUsuario)
		{
			AbotarScrollAutomatico();
		}
		m_bSolicitudScrollDelUsuario = bSolicitudScrollDelUsuario;
	}

	public void SetMarcoVentana(int iMarcoVentana)
	{
		m_iMarcoVentana = iMarcoVentana;
	}

	public void SetDrawFondo(bool bDrawFondo)
	{
		m_bDrawFondo = bDrawFondo;
	}

	public void SetTipoMascaraVisor(TipoMascaraVisor aTipo)
	{
		if (m_pMascaraVisor != null)
		{
			m_pMascaraVisor.SetTipoMascaraVisor(aTipo);
		}
	}

	/// <summary>
	/// Acts only on a real change. Disabling sets bit 0x10000 of the visor render flags, and
	/// enabling clears it with the complement mask 0xFFFEFFFF; the same bit is written by
	/// ActualizarEstadoOnOffVisorMundo and by PreCalculaOpcionesDePintado.
	/// </summary>
	public void SetDeshabilitada(bool bDeshabilitada)
	{
		if (m_bDeshabilitada == false && bDeshabilitada == true)
		{
			m_bDeshabilitada = true;
			if (m_pVisorMundo != null)
			{
				uint nuevoFlag = m_pVisorMundo.GetRenderFlags();
				nuevoFlag |= 0x10000u;
				m_pVisorMundo.SetRenderFlags(nuevoFlag);
			}
		}
		if (m_bDeshabilitada == true && bDeshabilitada == false)
		{
			m_bDeshabilitada = false;
			if (m_pVisorMundo != null)
			{
				uint nuevoFlag2 = m_pVisorMundo.GetRenderFlags();
				nuevoFlag2 &= 0xFFFEFFFFu;
				m_pVisorMundo.SetRenderFlags(nuevoFlag2);
			}
		}
	}

	/// <summary>
	/// Converts the world point to map coordinates with the current world transformation, then
	/// centres the controller there.
	/// </summary>
	public void Goto(TVector3 vCenterMundo, float fZoom)
	{
		TVector2 vCenterMapa = default(TVector2);
		m_pVisorMundo.GetTransformacionMundo().MundoAMapa(ref vCenterMapa, vCenterMundo);
		m_pCtrlLimites.Goto(vCenterMapa, fZoom);
	}

	public void Goto(TVector2 vCenterMapa, float fZoom)
	{
		m_pCtrlLimites.Goto(vCenterMapa, fZoom);
	}

	/// <summary>
	/// Moves the view by a velocity after trimming it with the scroll lock. UserScroll may change
	/// the vector it receives, and comparing that result with the trimmed request decides whether
	/// ScrollRun may brake. In smooth-scroll mode braking is turned off.
	/// </summary>
	public void HazScroll(TVector2 pVel, bool bComprobarLimites = true)
	{
		TVector2 vAntesDeMover = default(TVector2);
		RecortaVelocidadScrollSegunBloqueo(ref vAntesDeMover, pVel);
		TVector2 vOffsetAntesDeMover = default(TVector2);
		GetOffset(ref vOffsetAntesDeMover);
		TVector2 vDespuesDeMover = vAntesDeMover;
		m_pCtrlLimites.UserScroll(ref vAntesDeMover, bComprobarLimites);
		TVector2 vOffsetDespuesDeMover = default(TVector2);
		GetOffset(ref vOffsetDespuesDeMover);
		TVector2 vPosRealMovida = vAntesDeMover;
		if (Globals.g_pJuego.UseSmoothScroll())
		{
			this.m_bSePuedeFrenarScroll = false;
		}
		else
		{
			// Braking is allowed when the controller moved exactly as asked or when either axis of
			// its result is zero.
			if (vPosRealMovida.x == vDespuesDeMover.x && vPosRealMovida.y == vDespuesDeMover.y || vPosRealMovida.y == 0f || vPosRealMovida.x == 0f)
			{
				this.m_bSePuedeFrenarScroll = true;
			}
			else
			{
				this.m_bSePuedeFrenarScroll = false;
			}
			if (vAntesDeMover.x != 0f && vOffsetAntesDeMover.x == vOffsetDespuesDeMover.x)
			{
				vAntesDeMover.x = 0f;
			}
			if (vAntesDeMover.y != 0f && vOffsetAntesDeMover.y == vOffsetDespuesDeMover.y)
			{
				vAntesDeMover.y = 0f;
			}
		}
	}

	/// <summary>
	/// Ignored during a rotation. Below zoom 1 the offset grows as zoom shrinks, and the speed cap
	/// becomes 1.5 times that. Smooth mode sets the velocity directly; otherwise a fifteenth of the
	/// cap is added to the acceleration, so about fifteen calls reach full speed. Example: offset
	/// 10 at zoom 0.5 gives 20, a cap of 30 and an acceleration step of 2.
	/// </summary>
	public void ScrollDown(float fOffset)
	{
		if (m_pCamaraGiroVisor == null)
		{
			float fZoom = GetZoom();
			if (fZoom < 1f)
			{
				fOffset /= fZoom;
			}
			m_fMaxVel = fOffset * 1.5f;
			if (Globals.g_pJuego.UseSmoothScroll())
			{
				m_Vel.y = m_fMaxVel;
			}
			else
			{
				m_Acc.y += m_fMaxVel / 15f;
			}
			SetModificadoManualMente(bModificadoManualMente: true);
			ReseteaCentroDeRotacion();
		}
	}

	/// <summary>
	/// Mirror of ScrollDown with negative y.
	/// </summary>
	public void ScrollUp(float fOffset)
	{
		if (m_pCamaraGiroVisor == null)
		{
			float fZoom = GetZoom();
			if (fZoom < 1f)
			{
				fOffset /= fZoom;
			}
			m_fMaxVel = fOffset * 1.5f;
			if (Globals.g_pJuego.UseSmoothScroll())
			{
				m_Vel.y = 0f - m_fMaxVel;
			}
			else
			{
				m_Acc.y -= m_fMaxVel / 15f;
			}
			SetModificadoManualMente(bModificadoManualMente: true);
			ReseteaCentroDeRotacion();
		}
	}

	/// <summary>
	/// Same scheme as ScrollDown on the x axis, moving left.
	/// </summary>
	public void ScrollLeft(float fOffset)
	{
		if (m_pCamaraGiroVisor == null)
		{
			float fZoom = GetZoom();
			if (fZoom < 1f)
			{
				fOffset /= fZoom;
			}
			m_fMaxVel = fOffset * 1.5f;
			if (Globals.g_pJuego.UseSmoothScroll())
			{
				m_Vel.x = 0f - m_fMaxVel;
			}
			else
			{
				m_Acc.x -= m_fMaxVel / 15f;
			}
			SetModificadoManualMente(bModificadoManualMente: true);
			ReseteaCentroDeRotacion();
		}
	}

	/// <summary>
	/// Same scheme as ScrollDown on the x axis, moving right.
	/// </summary>
	public void ScrollRight(float fOffset)
	{
		if (m_pCamaraGiroVisor == null)
		{
			float fZoom = GetZoom();
			if (fZoom < 1f)
			{
				fOffset /= fZoom;
			}
			m_fMaxVel = fOffset * 1.5f;
			if (Globals.g_pJuego.UseSmoothScroll())
			{
				m_Vel.x = m_fMaxVel;
			}
			else
			{
				m_Acc.x += m_fMaxVel / 15f;
			}
			SetModificadoManualMente(bModificadoManualMente: true);
			ReseteaCentroDeRotacion();
		}
	}

	/// <summary>
	/// Applies a zoom around the rotation centre unless a lock forbids it; a forbidden zoom is
	/// ignored, not clamped. With scroll locked the zoom cannot go below the zoom at lock time, and
	/// with zoom locked it must stay within fZoomMin and fZoomMax. Example: a 0.8 to 1.2 lock and a
	/// request of 1.5 leave the zoom unchanged. The motion-blur helper is told only when the
	/// controller actually changed the zoom.
	/// </summary>
	public void UserZoom(float fZoomParam)
	{
		bool bZoomPermitido = true;
		if ((m_BloqueoVisor.TipoBloqueo & 0xF) != 0 && fZoomParam < m_BloqueoVisor.fZoomMinPorScroll)
		{
			bZoomPermitido = false;
		}
		if ((m_BloqueoVisor.TipoBloqueo & 0x30) != 0 && (fZoomParam < m_BloqueoVisor.fZoomMin || fZoomParam > m_BloqueoVisor.fZoomMax))
		{
			bZoomPermitido = false;
		}
		if (bZoomPermitido)
		{
			float fZoomAct = GetZoom();
			TVector2 v2PivotePantallaYMapa = default(TVector2);
			TVector3 vCenterMundo = default(TVector3);
			GetCentroRotacion_UserZoom(ref vCenterMundo, fZoomParam, GetZoom());
			m_pVisorMundo.GetTransformacionMundo().MundoAMapa(ref v2PivotePantallaYMapa, vCenterMundo);
			m_pCtrlLimites.UserZoom(v2PivotePantallaYMapa, fZoomParam, m_bSiguiendoABicho);
			ReseteaCentroDeRotacion();
			if (fZoomAct != GetZoom())
			{
				m_Gmb.ZoomCambiado();
			}
		}
	}

	/// <summary>
	/// Returns to the scenario's base zoom (1 without a description) when it is off by more than
	/// 0.01, and in 3D or free 2D to the default inclination, keeping the rotation. The rotation
	/// centre is computed first, so both changes pivot on the same world point. After a change the
	/// view is marked manual, redrawn and waits for its background.
	/// </summary>
	public void Zoom_e_InclinacionPorDefecto()
	{
		m_bDentroDeLaRutinaDeGirado = true;
		bool bModificado = false;
		SiNoTienesCalculaCentroDeRotacion();
		TVector2 v2PivotePantallaYMapa = default(TVector2);
		TVector3 vCenterMundo = default(TVector3);
		GetCentroRotacion(ref vCenterMundo);
		m_pVisorMundo.GetTransformacionMundo().MundoAMapa(ref v2PivotePantallaYMapa, vCenterMundo);
		float newZoom = ((m_pDesEmv != null) ? m_pDesEmv.GetZoomBase() : 1f);
		if (Math.Abs(GetZoom() - newZoom) > 0.01f)
		{
			m_pCtrlLimites.UserZoom(v2PivotePantallaYMapa, newZoom, m_bSiguiendoABicho);
			m_Gmb.ZoomCambiado();
			bModificado = true;
		}
		if (Is3D() || (Is2D() && IsFree()))
		{
			TAngulo NuevaInclinacion = default(TAngulo);
			NuevaInclinacion.SetGrados(m_pDesEmv.GetInclinacionDefecto());
			GiraEnCentroDeRotacion(m_pVisorMundo.GetGiro(), NuevaInclinacion);
			bModificado = true;
		}
		if (bModificado)
		{
			SetModificadoManualMente(bModificadoManualMente: true);
			m_bForceDraw = true;
			SetEsperarFondoDisponible(bEsperar: true);
		}
		m_bDentroDeLaRutinaDeGirado = false;
		ReseteaCentroDeRotacion();
	}

	/// <summary>
	/// Starts a timed zoom from fZoomIni to fZoomFin; differences of 0.001 or less do nothing. A
	/// larger start zoom gives a zoom-out camera, otherwise a zoom-in one, and an earlier zoom
	/// camera is dropped first.
	/// </summary>
	public void HazZoomProgresivo(float fZoomIni, float fZoomFin)
	{
		if (Math.Abs(fZoomIni - fZoomFin) > 0.001f)
		{
			m_pCamaraZoomIn = null;
			m_pCamaraZoomOut = null;
			// Same factor as ZOOMNORMAL in the table-zoom methods.
			float fPaso = 1.0522f;
			if (fZoomIni > fZoomFin)
			{
				m_pCamaraZoomOut = new CCamaraZoomOut();
				if (m_pCamaraZoomOut != null)
				{
					m_pCamaraZoomOut.Init_SoloConFactor(this, fZoomIni, fZoomFin, fPaso, TTipoZoom.ZOOMNORMAL);
					m_bEnZoomProgresivo = true;
				}
			}
			else
			{
				m_pCamaraZoomIn = new CCamaraZoomIn();
				if (m_pCamaraZoomIn != null)
				{
					m_pCamaraZoomIn.Init_SoloConFactor(this, fZoomIni, fZoomFin, fPaso, TTipoZoom.ZOOMNORMAL);
					m_bEnZoomProgresivo = true;
				}
			}
		}
	}

	/// <summary>
	/// Records locks to apply when the timed zoom ends, then starts it. While that zoom runs,
	/// RecortaVelocidadScrollSegunBloqueo freezes scroll and SePuedeGirarACamaraSegunBloqueo
	/// refuses camera changes. The default -1 bounds leave zoom unlocked, and BLGIRO_NULO leaves
	/// rotation unlocked.
	/// </summary>
	public void HazZoomProgresivoConBloqueoFinal(float fZoomIni, float fZoomFin, TRect pRectBloqueoScroll, TBloqueoGiro BloqueoGiro = TBloqueoGiro.BLGIRO_NULO, float fZoomMinBloqueo = -1f, float fZoomMaxBloqueo = -1f)
	{
		m_bHayBloqueoVisorPostZoomProgresivo = true;
		if (m_bHayBloqueoVisorPostZoomProgresivo)
		{
			m_RectBloqueoVisorPostZoomProgresivo.CopyFrom(pRectBloqueoScroll);
			m_GiroBloqueoVisorPostZoomProgresivo = BloqueoGiro;
			m_fZoomMinBloqueoVisorPostZoomProgresivo = fZoomMinBloqueo;
			m_fZoomMaxBloqueoVisorPostZoomProgresivo = fZoomMaxBloqueo;
		}
		HazZoomProgresivo(fZoomIni, fZoomFin);
	}

	/// <summary>
	/// Steps to the previous scenario, wrapping from 0 to the last one, and restores the view
	/// remembered for it or the scenario defaults.
	/// </summary>
	public void SetPrevEscenario()
	{
		int numEscenarios = Globals.g_pMundo.GetNumEscenariosMundoVisual();
		int iEscenario = m_nEscenario - 1;
		if (iEscenario < 0)
		{
			iEscenario = numEscenarios - 1;
		}
		TUltimaPosicionEnEscenario infoAPoner = new TUltimaPosicionEnEscenario();
		GetUltimaPosicionEnEscenario(iEscenario, infoAPoner);
		SetEscenario(iEscenario, infoAPoner.Pos, infoAPoner.iCamara, infoAPoner.fInclinacion, infoAPoner.fAngulo, infoAPoner.fZoom);
		SetModificadoManualMente(bModificadoManualMente: true);
		m_bForceDraw = true;
	}

	/// <summary>
	/// Steps to the next scenario, wrapping past the last one to 0, with the same restore as
	/// SetPrevEscenario.
	/// </summary>
	public void SetNextEscenario()
	{
		int iEscenario = m_nEscenario + 1;
		int numEscenarios = Globals.g_pMundo.GetNumEscenariosMundoVisual();
		if (iEscenario >= numEscenarios)
		{
			iEscenario = 0;
		}
		TUltimaPosicionEnEscenario infoAPoner = new TUltimaPosicionEnEscenario();
		GetUltimaPosicionEnEscenario(iEscenario, infoAPoner);
		SetEscenario(iEscenario, infoAPoner.Pos, infoAPoner.iCamara, infoAPoner.fInclinacion, infoAPoner.fAngulo, infoAPoner.fZoom);
		SetModificadoManualMente(bModificadoManualMente: true);
		m_bForceDraw = true;
	}

	/// <summary>
	/// Ignores indices at or past the scenario count; negative ones reach SetEscenario, which skips
	/// its scenario change for them.
	/// </summary>
	public void SetEscenarioExternamente(int iEscenario)
	{
		int numEscenarios = Globals.g_pMundo.GetNumEscenariosMundoVisual();
		if (iEscenario < numEscenarios)
		{
			TUltimaPosicionEnEscenario infoAPoner = new TUltimaPosicionEnEscenario();
			GetUltimaPosicionEnEscenario(iEscenario, infoAPoner);
			SetEscenario(iEscenario, infoAPoner.Pos, infoAPoner.iCamara, infoAPoner.fInclinacion, infoAPoner.fAngulo, infoAPoner.fZoom);
			SetModificadoManualMente(bModificadoManualMente: true);
			m_bForceDraw = true;
		}
	}

	/// <summary>
	/// Returns to the scenario the view left most recently.
	/// </summary>
	public void IrAUltimoEscenarioVisitado()
	{
		SetEscenarioExternamente((int)m_uUltimoEscenarioVisitado);
	}

	/// <summary>
	/// Switches the view to a scenario and places it. Out-of-range indices skip the switch, but the
	/// sound listener update and lock clearing at the end still run. pvPosVisorCentro, when valid,
	/// is a visor pixel used to offset the starting view before a glide to vCenter.
	/// </summary>
	public void SetEscenario(int _nEscenario, TVector3 vCenter, int iCamara, float fInclinacion, float fAngulo, float fZoom, TVectorI2 pvPosVisorCentro, bool bDestruirCamaraMovimientoVisor = true)
	{
		// A disabled viewer comes back when the target scenario has a controllable bicho in it or
		// looking into it, or in briefing or manual mode.
		if (GetDeshabilitada() && _nEscenario >= 0 && _nEscenario < Globals.g_pMundo.GetNumEscenariosMundoVisual() && (Misc.GetHayAlgunBichoControlableEnEscenario(_nEscenario) || Misc.GetHayAlgunBichoControlableAsomadoAlEscenario(_nEscenario) || Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_BRIEFING || Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_MANUAL))
		{
			SetDeshabilitada(bDeshabilitada: false);
		}
		// ReseteaCamaras below drops the movement camera, so a followed bicho is kept and
		// EjecutaScroll follows it again on the next frame.
		if (m_bSiguiendoABicho && m_pCamaraMovimientoVisor != null && !bDestruirCamaraMovimientoVisor)
		{
			m_pBichoPendienteASeguir = m_pCamaraMovimientoVisor.GetBicho();
			m_bPintarDibujitoCamaraParaBichoPendienteASeguir = m_bBotonCamaraVisorVisible;
		}
		if (_nEscenario >= 0 && _nEscenario < Globals.g_pMundo.GetNumEscenariosMundoVisual())
		{
			// Leaving scenario 0 records its camera and rotation; before the first such record,
			// camera 1 and 90 degrees are used.
			if (m_nEscenario == 0 && m_pVisorMundo != null)
			{
				m_iUltimaCamaraEnEscenarioExterior = GetCamara();
				m_tUltimoGiroEnEscenario2D.CopyFrom(GetGiro());
			}
			else if (m_iUltimaCamaraEnEscenarioExterior == -1)
			{
				m_iUltimaCamaraEnEscenarioExterior = 1;
				m_tUltimoGiroEnEscenario2D.SetGrados(90f);
			}
			// The view being left is stored per scenario, so SetPrevEscenario and SetNextEscenario
			// can bring it back.
			if (m_pVisorMundo != null && m_pDesEmv != null && m_pDesEmv.GetEmv() != null)
			{
				int iUltimaCamara = m_pDesEmv.GetEmv().GetCamaraIndex(m_pVisorMundo.GetCamara());
				TVector3 vCentroRotacionActual = default(TVector3);
				GetCentroRotacion(ref vCentroRotacionActual);
				ApuntaUltimaPosicionEnEscenario(m_nEscenario, vCentroRotacionActual, iUltimaCamara, m_pVisorMundo.GetInclinacion().GetGrados(), m_pVisorMundo.GetGiro().GetGrados(), m_pVisorMundo.GetZoom());
			}
			ReseteaCamaras();
			SetModificadoManualMente(bModificadoManualMente: true);
			m_bForceDraw = true;
			// A new visor is made only when the scenario changes or none exists. The old one goes
			// back to its Emv, and loaded 3D graphics are unloaded when the dynamic-loading
			// preferences are on.
			if (m_nEscenario != _nEscenario || m_pDesEmv == null || m_pVisorMundo == null)
			{
				CGestorAplicacion.SetUnTickSinPintar();
				if (m_pDesEmv != null && m_pDesEmv.GetEmv() != null && m_pVisorMundo != null)
				{
					m_pDesEmv.GetEmv().BorrarVisor(m_pVisorMundo);
					if (Globals.g_pPreferencias.GetCargaDinamicaMasksVol() && Globals.g_pPreferencias.GetGestionDinamicaVolsComp() && m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO3D && m_pDesEmv.EstanDatosGraficosEnMemoria())
					{
						m_pDesEmv.DescargaDatosGraficos();
					}
				}
				m_pVisorMundo = null;
				// m_pDesEmv is null here when the index has no description; the later steps then
				// skip the visor setup.
				m_pDesEmv = Globals.g_pMundo.GetDescEscenario(_nEscenario);
				if (m_pDesEmv != null && m_pDesEmv.GetEmv() != null)
				{
					m_pVisorMundo = m_pDesEmv.GetEmv().CrearVisor();
				}
			}
			// 2D scenarios load their map file on the engine side.
			if (m_pDesEmv != null && m_pDesEmv.Is2D())
			{
				GameToUnity.SetMap(Globals.g_pMundo.GetGestorEscenarios().GetY64Filename(_nEscenario));
			}
			if (m_pDesEmv != null && m_pDesEmv.GetEmv() != null)
			{
				// -1 zoom means the scenario's base zoom.
				if (fZoom == -1f)
				{
					fZoom = m_pDesEmv.GetZoomBase();
				}
				SetZoomBase();
				// The previous index is kept before m_nEscenario moves on, and both change only
				// when the new scenario has an Emv.
				m_uUltimoEscenarioVisitado = (uint)m_nEscenario;
				m_nEscenario = _nEscenario;
				if (m_pVisorMundo != null)
				{
					m_pVisorMundo.SetSize(new TVectorI2(m_RectVisorMundo.w, m_RectVisorMundo.h));
					// 2D scenarios choose a camera, -1 meaning the default; 3D ones build a free
					// transformation, float.MaxValue meaning the default angle or inclination.
					if (m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO2D)
					{
						SetCamara((iCamara != -1) ? iCamara : m_pDesEmv.GetCamaraDefecto());
					}
					else
					{
						if (fAngulo == float.MaxValue)
						{
							fAngulo = m_pDesEmv.GetAnguloCamaraDefecto();
						}
						if (fInclinacion == float.MaxValue)
						{
							fInclinacion = m_pDesEmv.GetInclinacionDefecto();
						}
						m_pVisorMundo.SetTransformacionMundo(TAngulo.MakeAnguloGrados(fAngulo), TAngulo.MakeAnguloGrados(fInclinacion), TVector2.Zero);
					}
					SetEsperarFondoDisponible(bEsperar: true);
					// Limits are refreshed now and flagged to refresh again in the next BeforeRun.
					m_pCtrlLimites.SetEscenario(_nEscenario);
					m_pCtrlLimites.UpdateInfoLimites();
					m_pCtrlLimites.SetPendienteUpdateInfoLimites();
					// Without a visor target point, the view jumps straight to vCenter with camera
					// smoothing off.
					if (!pvPosVisorCentro.IsValid())
					{
						OriginalGame.Instance().smoothCamera = false;
						Goto(vCenter, fZoom);
					}
					else
					{
						// With a target point, the view is first placed on vCenter to read the map
						// point at the visor centre. It is then offset by mirroring the target
						// pixel's map point T around vCenter's map point L: target = 2L - T.
						// Example: L (100,100) and T (130,90) give (70,110). A movement camera
						// then travels back to the centre point that was read.
						CTransformacionMundo transformationPrev = GetTransformacionMundo();
						CTransformacionVisor transformationNext = GetTransformacionVisor();
						TVector2 v2OldMapCenter = default(TVector2);
						Goto(vCenter, fZoom);
						// Read after the first Goto: the map point now at the visor centre, which
						// is where the glide ends.
						transformationNext.VisorAMapa(ref v2OldMapCenter, new TVector2(m_RectVisorMundo.w / 2f, m_RectVisorMundo.h / 2f));
						TVector2 v2FinalMapCenter = default(TVector2);
						m_pVisorMundo.GetTransformacionMundo().MundoAMapa(ref v2FinalMapCenter, vCenter);
						// The controller is placed exactly on vCenter before the offset is
						// computed.
						m_pCtrlLimites.Goto(v2FinalMapCenter, fZoom, true);
						TVector2 v2LogicalMapCenter = default(TVector2);
						transformationPrev.MundoAMapa(ref v2LogicalMapCenter, vCenter);
						TVector2 v2TargetMapCenter = default(TVector2);
						transformationNext.VisorAMapa(ref v2TargetMapCenter, pvPosVisorCentro);
						TVector2 v2TargetCenter = default(TVector2);
						v2TargetCenter.x = v2LogicalMapCenter.x - (v2TargetMapCenter.x - v2LogicalMapCenter.x);
						v2TargetCenter.y = v2LogicalMapCenter.y - (v2TargetMapCenter.y - v2LogicalMapCenter.y);
						// The third argument is true for scenarios that are not 2D.
						m_pCtrlLimites.Goto(v2TargetCenter, fZoom, m_pDesEmv.GetTipo() != CDescEscenario.TTipo.TIPO2D);
						// Acceleration 4 and cap 40 match VisorVeAPunto's defaults; the new camera
						// is then told to stay idle for a while, and the motion-blur helper
						// records the transfer.
						VisorVeAPunto(v2OldMapCenter, 4f, 40f);
						if (m_pCamaraMovimientoVisor != null)
						{
							m_pCamaraMovimientoVisor.MantenteInactivaDuranteUnRato();
						}
						m_Gmb.Transfer();
					}
				}
			}
			// Finishes the switch: the rotation centre is reset, the supra-interface is told of
			// the new scenario, and the visor on/off bit is set from whether the window has a
			// parent.
			ReseteaCentroDeRotacion();
			CSupraInterfaz supraInterfaz = Globals.g_pJuego.GetSupraInterfaz();
			if (supraInterfaz != null && supraInterfaz.IsOk())
			{
				supraInterfaz.NotificaCambioDeEscenario(_nEscenario);
			}
			ActualizarEstadoOnOffVisorMundo();
		}
		// These run even for an out-of-range index; scroll, zoom and rotation locks are all
		// cleared.
		Globals.g_pJuego.GetGestorVentanasVisor().ActualizarPosOyenteSonidosFisicos();
		DesbloqueaScroll();
		DesbloqueaZoom();
		DesbloqueaGiro();
		// Called outside the frame step, the redraw request is kept for the next run.
		if (!m_bEstoyEnRun)
		{
			m_bMantenerForceDrawProximoRun = true;
		}
	}

	/// <summary>
	/// Plain switch with no target visor point, so SetEscenario jumps without gliding.
	/// </summary>
	public void SetEscenario(int _nEscenario, TVector3 vCenter, int iCamara = -1, float fInclinacion = float.MaxValue, float fAngulo = float.MaxValue, float fZoom = -1f)
	{
		SetEscenario(_nEscenario, vCenter, iCamara, fInclinacion, fAngulo, fZoom, TVectorI2.Invalid);
	}

	/// <summary>
	/// Switches scenario while keeping a visual link to where vOffsetOrigen appeared. That world
	/// point is turned into a visor pixel with the current transforms and passed to SetEscenario,
	/// which starts the view from it and glides to vOffset. The camera closest to fAngulo in the
	/// target scenario is chosen when a current description exists, else the default. A bicho being
	/// followed is followed again, since SetEscenario drops the movement camera.
	/// </summary>
	public void CentraEnMundoProgresivamente(TVector3 vOffsetOrigen, TVector3 vOffset, int iEscenario, float fAngulo, float fInclinacion = float.MaxValue, float fZoom = 1f)
	{
		int iCamara = -1;
		if (m_pDesEmv != null)
		{
			iCamara = Globals.g_pMundo.GetDescEscenario(iEscenario).GetCamaraMasCercana(fAngulo);
		}
		CTransformacionMundo transformationOld = GetTransformacionMundo();
		CTransformacionVisor transformationNew = GetTransformacionVisor();
		TVector2 v2OldPos = default(TVector2);
		transformationOld.MundoAMapa(ref v2OldPos, vOffsetOrigen);
		TVectorI2 v2DesPos = default(TVectorI2);
		transformationNew.MapaAVisor(ref v2DesPos, v2OldPos);
		bool bVaALosPiesDeUnBicho = m_bSiguiendoABicho;
		CBicho pBichoSeguido = null;
		if (m_bSiguiendoABicho && m_pCamaraMovimientoVisor != null)
		{
			pBichoSeguido = m_pCamaraMovimientoVisor.GetBicho();
		}
		SetEscenario(iEscenario, vOffset, iCamara, fInclinacion, fAngulo, fZoom, v2DesPos);
		if (bVaALosPiesDeUnBicho && pBichoSeguido != null)
		{
			VisorSigueABicho(pBichoSeguido);
		}
	}

	/// <summary>
	/// After centring, a 3D scenario whose target angle differs rotates to fAngDest. The rotation
	/// is deferred to EjecutaScroll while a movement camera runs; otherwise it starts now with
	/// acceleration 0.5 and cap 5.
	/// </summary>
	public void CentraEnMundoProgresivamenteYRotaAAngulo(TVector3 vOffsetOrigen, TVector3 vOffset, int iEscenario, float fAngulo, float fAngDest, float fInclinacion = float.MaxValue, float fZoom = 1f)
	{
		CentraEnMundoProgresivamente(vOffsetOrigen, vOffset, iEscenario, fAngulo, fInclinacion, fZoom);
		if (!m_pDesEmv.Is3D() || fAngulo == fAngDest)
		{
			return;
		}
		if (m_pCamaraMovimientoVisor != null && m_pCamaraMovimientoVisor.IsOk())
		{
			m_bHacerGiroDespuesDeMovimiento = true;
			m_AngDestGiroDespuesDeMovimiento = TAngulo.MakeAnguloGrados(fAngDest);
			return;
		}
		m_bHacerGiroDespuesDeMovimiento = false;
		DestrulleCamaraGiroVisor();
		m_pCamaraGiroVisor = new CCamaraGiroVisor();
		if (m_pCamaraGiroVisor != null)
		{
			m_pCamaraGiroVisor.InitConAngDestino(this, 0.5f, 5f, TAngulo.MakeAnguloGrados(fAngDest), GetInclinacion());
		}
	}

	/// <summary>
	/// Moves the rotation centre toward a map point at the current zoom, trimmed by the scroll
	/// lock; skipped while a timed zoom has pending locks. Example: with the view centre and pivot
	/// at (450,300), a target at (700,300) and a right limit of 600, the step of 250 is cut to 150,
	/// ending at (600,300).
	/// </summary>
	public void CentraEnCoordenadasDeMapa(TVector2 pPosMapa)
	{
		SetModificadoManualMente(bModificadoManualMente: true);
		ReseteaCentroDeRotacion();
		if (!m_bEnZoomProgresivo || !m_bHayBloqueoVisorPostZoomProgresivo)
		{
			TVector2 v2PivotePantallaYMapa = default(TVector2);
			TVector3 vCenterMundo = default(TVector3);
			GetCentroRotacion(ref vCenterMundo);
			GetTransformacionMundo().MundoAMapa(ref v2PivotePantallaYMapa, vCenterMundo);
			TVector2 difMapas = default(TVector2);
			GlobalMembers.SubVector(ref difMapas, pPosMapa, v2PivotePantallaYMapa);
			TVector2 vCentroMapaNuevo = default(TVector2);
			RecortaVelocidadScrollSegunBloqueo(ref vCentroMapaNuevo, difMapas);
			TVector2 v2PivotePantallaYMapaFinal = default(TVector2);
			GlobalMembers.AddVector(ref v2PivotePantallaYMapaFinal, v2PivotePantallaYMapa, vCentroMapaNuevo);
			m_pCtrlLimites.Goto(v2PivotePantallaYMapaFinal, GetZoom());
		}
	}

	/// <summary>
	/// Changes the 2D or 3D camera and re-centres on the same world point; does nothing without a
	/// scenario Emv or while disabled. The rotation centre is computed before the camera changes,
	/// so Goto can bring that point back under the new projection. With dynamic loading on, the old
	/// 2D camera's masks are freed when the index changes.
	/// </summary>
	public void SetCamara(int iCamara)
	{
		if (m_pDesEmv == null || m_pDesEmv.GetEmv() == null || GetDeshabilitada())
		{
			return;
		}
		SiNoTienesCalculaCentroDeRotacion();
		if (m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO2D)
		{
			CCamaraEscenarioVisual camera = m_pDesEmv.GetEmv().GetCamara((uint)iCamara);
			if (camera != null && m_pVisorMundo != null)
			{
				if (Globals.g_pPreferencias.GetCargaDinamicaMasksVol() && Globals.g_pPreferencias.GetGestionDinamicaVolsComp() && (int)m_uiCamaraEscenarioVisualActual != iCamara)
				{
					m_pDesEmv.GetEmv().FuncionChapuzaTemporalLiberadoraMascarasYVolsComp(m_uiCamaraEscenarioVisualActual);
				}
				m_pVisorMundo.SetCamara(camera);
				SetEsperarFondoDisponible(bEsperar: true);
			}
		}
		if (m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO3D)
		{
			CCamaraFondo3d camera3d = m_pDesEmv.GetEmv().GetCamara3d((uint)iCamara);
			if (camera3d != null && m_pVisorMundo != null)
			{
				m_pVisorMundo.SetCamara3d(camera3d);
			}
		}
		m_uiCamaraEscenarioVisualActual = (uint)iCamara;
		m_pCtrlLimites.UpdateInfoLimites();
		m_pCtrlLimites.SetPendienteUpdateInfoLimites();
		Goto(m_CentroDeRotacion, GetZoom());
		// A running zoom-out that would not fit under this camera with margins locked is dropped,
		// and the zoom snaps to the table at once.
		if (m_pCamaraZoomOut != null && Is2D() && m_bLockMargenes && !m_bFree)
		{
			TVector2 v2PivotePantallaYMapa = default(TVector2);
			TVector3 vCenterMundo = default(TVector3);
			GetCentroRotacion(ref vCenterMundo);
			m_pVisorMundo.GetTransformacionMundo().MundoAMapa(ref v2PivotePantallaYMapa, vCenterMundo);
			float fZoomFinal = m_pCamaraZoomOut.GetZoomFinal();
			if (!m_pCtrlLimites.VasHaPoderPonerEsteZoom(v2PivotePantallaYMapa, fZoomFinal))
			{
				m_pCamaraZoomOut = null;
				SetZoomInInstantaneoPorTabla();
			}
		}
		// A scroll lock keeps its limits, now relative to the new view centre.
		if ((m_BloqueoVisor.TipoBloqueo & 0xF) != 0)
		{
			GetOffsetCenter(ref m_BloqueoVisor.vPosMapaBloqueo);
		}
	}

	/// <summary>
	/// Cycles forward through 2D cameras the rotation lock allows. When the Emv includes a zenithal
	/// view, the last camera is left out of the cycle. Example: five cameras with a zenithal view
	/// cycle 0 to 3, so camera 3 goes to 0; without it, camera 4 goes to 0. A movement camera that
	/// is not following a bicho is dropped, and so is a rotation camera.
	/// </summary>
	public void SetNextCamara()
	{
		if (m_pDesEmv != null && m_pDesEmv.GetEmv() != null)
		{
			uint uCamaraSeleccionada = ((!m_pDesEmv.GetEmv().GetIncluyeVistaZenital()) ? ((m_uiCamaraEscenarioVisualActual < m_pDesEmv.GetEmv().GetNumCamaras() - 1) ? (m_uiCamaraEscenarioVisualActual + 1) : 0u) : ((m_uiCamaraEscenarioVisualActual < m_pDesEmv.GetEmv().GetNumCamaras() - 2) ? (m_uiCamaraEscenarioVisualActual + 1) : 0u));
			if (m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO2D && SePuedeGirarACamaraSegunBloqueo(uCamaraSeleccionada))
			{
				SetCamara((int)uCamaraSeleccionada);
				if (m_pCamaraMovimientoVisor != null && !m_pCamaraMovimientoVisor.EsUnaCamaraQueSigueAUnBicho())
				{
					DestrulleCamaraMovimientoVisor();
				}
				DestrulleCamaraGiroVisor();
				SetModificadoManualMente(bModificadoManualMente: true);
				m_bForceDraw = true;
			}
		}
	}

	/// <summary>
	/// Backward version of SetNextCamara: camera 0 wraps to the last camera, or to the one before
	/// it when the last is the zenithal view.
	/// </summary>
	public void SetPrevCamara()
	{
		if (m_pDesEmv != null && m_pDesEmv.GetEmv() != null)
		{
			uint uCamaraSeleccionada = 0u;
			uCamaraSeleccionada = ((!m_pDesEmv.GetEmv().GetIncluyeVistaZenital()) ? ((m_uiCamaraEscenarioVisualActual > 0) ? (m_uiCamaraEscenarioVisualActual - 1) : (m_pDesEmv.GetEmv().GetNumCamaras() - 1)) : ((m_uiCamaraEscenarioVisualActual > 0) ? (m_uiCamaraEscenarioVisualActual - 1) : (m_pDesEmv.GetEmv().GetNumCamaras() - 2)));
			if (m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO2D && SePuedeGirarACamaraSegunBloqueo(uCamaraSeleccionada))
			{
				SetCamara((int)uCamaraSeleccionada);
				if (m_pCamaraMovimientoVisor != null && !m_pCamaraMovimientoVisor.EsUnaCamaraQueSigueAUnBicho())
				{
					DestrulleCamaraMovimientoVisor();
				}
				DestrulleCamaraGiroVisor();
				SetModificadoManualMente(bModificadoManualMente: true);
				m_bForceDraw = true;
			}
		}
	}

	/// <summary>
	/// The zenithal view is the last camera index; this applies to 2D scenarios that have one.
	/// </summary>
	public void SetCenitalCamara()
	{
		if (m_pDesEmv != null && m_pDesEmv.GetEmv() != null && m_pDesEmv.GetEmv().GetIncluyeVistaZenital() && m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO2D)
		{
			SetCamara((int)(m_pDesEmv.GetEmv().GetNumCamaras() - 1));
			if (m_pCamaraMovimientoVisor != null && !m_pCamaraMovimientoVisor.EsUnaCamaraQueSigueAUnBicho())
			{
				DestrulleCamaraMovimientoVisor();
			}
			DestrulleCamaraGiroVisor();
			SetModificadoManualMente(bModificadoManualMente: true);
			m_bForceDraw = true;
		}
	}

	/// <summary>
	/// Replaces any rotation camera with a new one that EjecutaScroll steps until it ends.
	/// </summary>
	public void GiraNextCamara(float fOffAcel = 0.5f, float fAcclmax = 5f)
	{
		DestrulleCamaraGiroVisor();
		CCamaraGiroVisor pCamaraGiro = new CCamaraGiroVisor();
		pCamaraGiro.Init(this, fOffAcel, fAcclmax);
		m_pCamaraGiroVisor = pCamaraGiro;
	}

	public bool VisorEstaGirandoNextCamara()
	{
		if (m_pCamaraGiroVisor == null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Subtracts the angle from the current rotation and turns around the rotation centre at the
	/// current zoom, asking for a low-resolution redraw; outside Run the low-resolution request is
	/// kept for the next run.
	/// </summary>
	public void GiraLeft(TAngulo GiroParam)
	{
		m_bDentroDeLaRutinaDeGirado = true;
		DestrulleCamaraGiroVisor();
		SiNoTienesCalculaCentroDeRotacion();
		TAngulo NuevoGiro = m_pVisorMundo.GetGiro();
		TAngulo GiroAux = default(TAngulo);
		GiroAux.Set(GiroParam);
		NuevoGiro.SetResta(NuevoGiro, GiroAux);
		GiraEnCentroDeRotacion(NuevoGiro, m_pVisorMundo.GetInclinacion());
		SetModificadoManualMente(bModificadoManualMente: true);
		m_bForceDraw = true;
		m_bPuedoPintarEnBajaResolucion = true;
		m_bDentroDeLaRutinaDeGirado = false;
		if (!m_bEstoyEnRun)
		{
			m_bMantenerPuedoPintarEnBajaResolucionProximoRun = true;
		}
	}

	/// <summary>
	/// Adds the angle to the current rotation; a zero angle leaves everything unchanged.
	/// </summary>
	public void GiraRight(TAngulo GiroParam)
	{
		if (!GiroParam.EsZero())
		{
			m_bDentroDeLaRutinaDeGirado = true;
			DestrulleCamaraGiroVisor();
			SiNoTienesCalculaCentroDeRotacion();
			TAngulo NuevoGiro = m_pVisorMundo.GetGiro();
			TAngulo GiroAux = default(TAngulo);
			GiroAux.Set(GiroParam);
			NuevoGiro.SetSuma(NuevoGiro, GiroAux);
			GiraEnCentroDeRotacion(NuevoGiro, m_pVisorMundo.GetInclinacion());
			SetModificadoManualMente(bModificadoManualMente: true);
			m_bForceDraw = true;
			m_bPuedoPintarEnBajaResolucion = true;
			m_bDentroDeLaRutinaDeGirado = false;
			if (!m_bEstoyEnRun)
			{
				m_bMantenerPuedoPintarEnBajaResolucionProximoRun = true;
				m_bMantenerForceDrawProximoRun = true;
			}
		}
	}

	/// <summary>
	/// Sets an absolute rotation around the rotation centre, keeping the inclination.
	/// </summary>
	public void Gira(TAngulo Giro)
	{
		m_bDentroDeLaRutinaDeGirado = true;
		SiNoTienesCalculaCentroDeRotacion();
		GiraEnCentroDeRotacion(Giro, m_pVisorMundo.GetInclinacion());
		SetModificadoManualMente(bModificadoManualMente: true);
		m_bForceDraw = true;
		m_bPuedoPintarEnBajaResolucion = true;
		if (!m_bEstoyEnRun)
		{
			m_bMantenerPuedoPintarEnBajaResolucionProximoRun = true;
		}
		m_bDentroDeLaRutinaDeGirado = false;
	}

	/// <summary>
	/// Sets absolute rotation and inclination together around the rotation centre.
	/// </summary>
	public void Gira_Inclina(TAngulo Giro, TAngulo Inclinacion)
	{
		m_bDentroDeLaRutinaDeGirado = true;
		SiNoTienesCalculaCentroDeRotacion();
		GiraEnCentroDeRotacion(Giro, Inclinacion);
		SetModificadoManualMente(bModificadoManualMente: true);
		m_bForceDraw = true;
		m_bPuedoPintarEnBajaResolucion = true;
		if (!m_bEstoyEnRun)
		{
			m_bMantenerPuedoPintarEnBajaResolucionProximoRun = true;
		}
		m_bDentroDeLaRutinaDeGirado = false;
	}

	/// <summary>
	/// Snaps to the neighbouring camera angle on the left in the scenario's angle table, with its
	/// inclination, and ends an automatic movement.
	/// </summary>
	public void CambiaACamaraIzquierda()
	{
		TAngulo Giro = default(TAngulo);
		TAngulo Inclinacion = default(TAngulo);
		GetGiroEInclinacionCamaraMasCercana(bALaDerecha: false, ref Giro, ref Inclinacion);
		Gira_Inclina(Giro, Inclinacion);
		AbotarScrollAutomatico();
		if (!m_bEstoyEnRun)
		{
			m_bMantenerForceDrawProximoRun = true;
		}
	}

	/// <summary>
	/// Same as CambiaACamaraIzquierda, toward the right-hand neighbour.
	/// </summary>
	public void CambiaACamaraDerecha()
	{
		TAngulo Giro = default(TAngulo);
		TAngulo Inclinacion = default(TAngulo);
		GetGiroEInclinacionCamaraMasCercana(bALaDerecha: true, ref Giro, ref Inclinacion);
		Gira_Inclina(Giro, Inclinacion);
		AbotarScrollAutomatico();
		if (!m_bEstoyEnRun)
		{
			m_bMantenerForceDrawProximoRun = true;
		}
	}

	/// <summary>
	/// Tilts up by one degree. In 2D the new inclination is accepted only when its sine is positive
	/// and its cosine not negative, which is the range above 0 up to 90 degrees; example: 90 would
	/// become 91 with a negative cosine and is refused. 3D accepts any value, and the redraw flags
	/// are set either way.
	/// </summary>
	public void InclinacionUp()
	{
		m_bDentroDeLaRutinaDeGirado = true;
		SiNoTienesCalculaCentroDeRotacion();
		TAngulo NuevaInclinacion = m_pVisorMundo.GetInclinacion();
		TAngulo AnguloAux = default(TAngulo);
		AnguloAux.SetGrados(1f);
		NuevaInclinacion.SetSuma(NuevaInclinacion, AnguloAux);
		NuevaInclinacion.SinCos(out var sRes, out var cRes);
		if ((Is2D() && sRes > 0f && cRes >= 0f) || Is3D())
		{
			GiraEnCentroDeRotacion(m_pVisorMundo.GetGiro(), NuevaInclinacion);
		}
		SetModificadoManualMente(bModificadoManualMente: true);
		m_bForceDraw = true;
		m_bPuedoPintarEnBajaResolucion = true;
		if (!m_bEstoyEnRun)
		{
			m_bMantenerPuedoPintarEnBajaResolucionProximoRun = true;
		}
		m_bDentroDeLaRutinaDeGirado = false;
	}

	/// <summary>
	/// One degree down, with the same 2D range check as InclinacionUp; example: 1 would become 0
	/// with a zero sine and is refused.
	/// </summary>
	public void InclinacionDown()
	{
		m_bDentroDeLaRutinaDeGirado = true;
		SiNoTienesCalculaCentroDeRotacion();
		TAngulo NuevaInclinacion = m_pVisorMundo.GetInclinacion();
		TAngulo AnguloAux = default(TAngulo);
		AnguloAux.SetGrados(1f);
		NuevaInclinacion.SetResta(NuevaInclinacion, AnguloAux);
		NuevaInclinacion.SinCos(out var sRes, out var cRes);
		if ((Is2D() && sRes > 0f && cRes >= 0f) || Is3D())
		{
			GiraEnCentroDeRotacion(m_pVisorMundo.GetGiro(), NuevaInclinacion);
		}
		SetModificadoManualMente(bModificadoManualMente: true);
		m_bForceDraw = true;
		m_bPuedoPintarEnBajaResolucion = true;
		if (!m_bEstoyEnRun)
		{
			m_bMantenerPuedoPintarEnBajaResolucionProximoRun = true;
		}
		m_bDentroDeLaRutinaDeGirado = false;
	}

	/// <summary>
	/// Starts following a bicho, replacing any movement camera; null is ignored. m_bSiguiendoABicho
	/// is set after the replacement because DestrulleCamaraMovimientoVisor clears it.
	/// </summary>
	public void VisorSigueABicho(CBicho pBicho, bool bPintarDibujitoCamara = true, float fOffAcel = 4f, float fAcclmax = 40f)
	{
		if (pBicho != null)
		{
			DestrulleCamaraMovimientoVisor();
			CCamaraMovimientoVisor pCamaraMovimientoNueva = new CCamaraMovimientoVisor();
			pCamaraMovimientoNueva.Init(this, pBicho, fOffAcel, fAcclmax);
			m_pCamaraMovimientoVisor = pCamaraMovimientoNueva;
			if (bPintarDibujitoCamara)
			{
				VisualizaCamaraVisor();
			}
			m_bSiguiendoABicho = true;
		}
	}

	public void VisorCancelaSeguirOIr()
	{
		DestrulleCamaraMovimientoVisor();
	}

	public void VisorCancelaGiraNextCamara()
	{
		DestrulleCamaraGiroVisor();
	}

	public bool VisorEstaSiguiendoABicho()
	{
		return m_bSiguiendoABicho;
	}

	/// <summary>
	/// A point-travelling camera gets a new target; a bicho-following camera is replaced by a
	/// travelling one.
	/// </summary>
	public void VisorVeAPunto(TVector2 PosMapa, float fOffAcel = 4f, float fAcclmax = 40f)
	{
		if (m_pCamaraMovimientoVisor != null && !m_pCamaraMovimientoVisor.EsUnaCamaraQueSigueAUnBicho())
		{
			m_pCamaraMovimientoVisor.UpdatePos(PosMapa);
			return;
		}
		DestrulleCamaraMovimientoVisor();
		CCamaraMovimientoVisor pCamaraMovimientoNueva = new CCamaraMovimientoVisor();
		pCamaraMovimientoNueva.Init(this, PosMapa, fOffAcel, fAcclmax);
		m_pCamaraMovimientoVisor = pCamaraMovimientoNueva;
	}

	/// <summary>
	/// World-point version: converts with the current world transformation first.
	/// </summary>
	public void VisorVeAPunto(TVector3 PosMundo, float fOffAcel = 4f, float fAcclmax = 40f)
	{
		CTransformacionMundo pTrans = m_pVisorMundo.GetTransformacionMundo();
		TVector2 v2Pos = default(TVector2);
		pTrans.MundoAMapa(ref v2Pos, PosMundo);
		VisorVeAPunto(v2Pos, fOffAcel, fAcclmax);
	}

	public bool VisorEstaYendoAPunto()
	{
		if (m_pCamaraMovimientoVisor == null)
		{
			return false;
		}
		return true;
	}

	public CCamaraMovimientoVisor GetCamaraMovimientoVisor()
	{
		return m_pCamaraMovimientoVisor;
	}

	/// <summary>
	/// Sets bit 0x10000 of the visor render flags while the window has no parent, and clears it
	/// once it has one.
	/// </summary>
	public void ActualizarEstadoOnOffVisorMundo()
	{
		if (m_pVisorMundo != null)
		{
			uint nuevoFlags = m_pVisorMundo.GetRenderFlags();
			if (GetPadre() == null)
			{
				nuevoFlags |= 0x10000u;
			}
			else
			{
				nuevoFlags &= 0xFFFEFFFFu;
			}
			m_pVisorMundo.SetRenderFlags(nuevoFlags);
		}
	}

	public bool EscenarioActualTieneCamarasAutomaticas()
	{
		if (m_pDesEmv == null)
		{
			return false;
		}
		return m_pDesEmv.TieneCamarasAutomaticas();
	}

	/// <summary>
	/// Works in 2D only. Records the current view centre in map and world coordinates, sets all
	/// four scroll bits and the allowed rectangle relative to that centre, and uses the present
	/// zoom as the floor UserZoom keeps. A side of 10 or less collapses that axis. Example:
	/// (-50,-20,8,100) becomes (0,-20,0,100), so the centre cannot move in x and can move from 20
	/// less to 80 more in y.
	/// </summary>
	public void BloqueaScroll(TRect RectRangoPermitido)
	{
		if (m_pDesEmv.Is2D())
		{
			TVector2 vTam = default(TVector2);
			m_BloqueoVisor.TipoBloqueo &= 0xFFFFFFF0u;
			GetOffsetCenter(ref m_BloqueoVisor.vPosMapaBloqueo);
			m_pVisorMundo.GetSizeMapa(ref vTam);
			GetPosDeMapaEnMundo(ref m_BloqueoVisor.vPosMundoBloqueo, m_BloqueoVisor.vPosMapaBloqueo, true);
			m_BloqueoVisor.TipoBloqueo = 15u;
			m_BloqueoVisor.RectScroll = RectRangoPermitido;
			if (m_BloqueoVisor.RectScroll.w <= 10)
			{
				m_BloqueoVisor.RectScroll.w = 0;
				m_BloqueoVisor.RectScroll.x = 0;
			}
			if (m_BloqueoVisor.RectScroll.h <= 10)
			{
				m_BloqueoVisor.RectScroll.h = 0;
				m_BloqueoVisor.RectScroll.y = 0;
			}
			m_BloqueoVisor.fZoomMinPorScroll = GetZoom();
		}
	}

	/// <summary>
	/// Works in 2D only, and only when the present zoom already lies inside the range; otherwise
	/// the call is ignored.
	/// </summary>
	public void BloqueaZoom(float fZoomMin, float fZoomMax)
	{
		if (m_pDesEmv.Is2D() && fZoomMin <= GetZoom() && GetZoom() <= fZoomMax)
		{
			m_BloqueoVisor.TipoBloqueo |= 48u;
			m_BloqueoVisor.fZoomMin = fZoomMin;
			m_BloqueoVisor.fZoomMax = fZoomMax;
		}
	}

	/// <summary>
	/// Works in 2D only. BLGIRO_TODAS_MENOS_ACTUAL forbids the four cameras except the current one;
	/// example: current camera 2 leaves low bits 1011, forbidding 0, 1 and 3. Other values are
	/// stored as the bit mask given.
	/// </summary>
	public void BloqueaGiro(TBloqueoGiro CamarasProhibidas)
	{
		if (m_pDesEmv.Is2D())
		{
			m_BloqueoVisor.TipoBloqueo |= 192u;
			if ((CamarasProhibidas & TBloqueoGiro.BLGIRO_TODAS_MENOS_ACTUAL) != 0)
			{
				// Starts from all bits and clears the current camera's bit; then only the four
				// camera bits are kept.
				uint FlagsAllMenosCamaraActual = 4294967295u;
				FlagsAllMenosCamaraActual &= ~(1u << GetCamara());
				m_BloqueoVisor.ucCamaraProhibida = (byte)(15 & (byte)((uint)(byte)(FlagsAllMenosCamaraActual & 0xFF)));
			}
			else
			{
				m_BloqueoVisor.ucCamaraProhibida = (byte)CamarasProhibidas;
			}
		}
	}

	/// <summary>
	/// Clears the scroll bits (mask 0xFFFFFFF0).
	/// </summary>
	public void DesbloqueaScroll()
	{
		m_BloqueoVisor.TipoBloqueo &= 4294967280u;
	}

	/// <summary>
	/// Clears the zoom bits (mask 0xFFFFFFCF).
	/// </summary>
	public void DesbloqueaZoom()
	{
		m_BloqueoVisor.TipoBloqueo &= 4294967247u;
	}

	/// <summary>
	/// Clears the rotation bits (mask 0xFFFFFF3F).
	/// </summary>
	public void DesbloqueaGiro()
	{
		m_BloqueoVisor.TipoBloqueo &= 4294967103u;
	}

	/// <summary>
	/// Locked when the scenario has a fixed position and the view is not free, except while a bicho
	/// is being followed.
	/// </summary>
	public bool IsLock()
	{
		bool bIsLock = false;
		if (m_pDesEmv.TienePosicionFija() && !m_bFree)
		{
			bIsLock = true;
			if (m_pCamaraMovimientoVisor != null && m_pCamaraMovimientoVisor.EsUnaCamaraQueSigueAUnBicho())
			{
				bIsLock = false;
			}
		}
		return bIsLock;
	}

	public float GetZoom()
	{
		return m_pCtrlLimites.GetZoom();
	}

	public void GetOffset(ref TVector2 vOffset)
	{
		m_pCtrlLimites.GetOffset(ref vOffset);
	}

	/// <summary>
	/// Map point at the visor centre: the controller offset plus half the map-space size. Example:
	/// offset (100,40) and size (640,480) give (420,280). Without a visor it is (0,0).
	/// </summary>
	public void GetOffsetCenter(ref TVector2 vOffset)
	{
		if (m_pVisorMundo != null)
		{
			TVector2 vTam = default(TVector2);
			m_pVisorMundo.GetSizeMapa(ref vTam);
			GetOffset(ref vOffset);
			vOffset.x += vTam.x / 2f;
			vOffset.y += vTam.y / 2f;
		}
		else
		{
			vOffset.x = 0f;
			vOffset.y = 0f;
		}
	}

	public TVector2 GetPivote()
	{
		return m_pVisorMundo.GetPivote();
	}

	public bool GetLockMargenes()
	{
		return m_bLockMargenes;
	}

	/// <summary>
	/// Finds the world point seen at a map point by casting it onto the scenario map; the result is
	/// left untouched when no map exists. A view whose inclination tangent is at most 1e-5 cannot
	/// cast and gives the origin. On a miss, the visor centre at height 0 is used; with the flag
	/// set, a wall hit gives the wall's impact height.
	/// </summary>
	public void GetPosDeMapaEnMundo(ref TVector3 pvResult, TVector2 vPosMapa, bool bSiCentroEnUnaParedRetornaZPared)
	{
		CMundoSectores mundoSectores = Globals.g_pMundo.GetMundoSectores();
		if (mundoSectores != null && m_nEscenario < (int)mundoSectores.GetNumMapas())
		{
			CMapa mapaAux = mundoSectores.GetMapa((uint)m_nEscenario);
			if (mapaAux != null)
			{
				CTransformacionMundo pTrans = m_pVisorMundo.GetTransformacionMundo();
				if (Math.Abs(pTrans.GetTanInclinacion()) > 1E-05f)
				{
					TSector pAuxSector = null;
					TVector3 vResultAux = new TVector3();
					TPared pPared = null;
					float fZChoquePared = 0f;
					if (mapaAux.CalcPosCursorMundo(vPosMapa, pTrans, ref pAuxSector, ref vResultAux, ref pPared, ref fZChoquePared))
					{
						pvResult = vResultAux;
						if (bSiCentroEnUnaParedRetornaZPared && pPared != null)
						{
							pvResult.z = fZChoquePared;
						}
					}
					else
					{
						m_pVisorMundo.VisorAMundo(ref pvResult, new TVector2(m_RectVisorMundo.w / 2f, m_RectVisorMundo.h / 2f), 0f);
					}
				}
				else
				{
					pvResult = TVector3.Zero;
				}
			}
		}
	}

	public bool GetModificadoManualMente()
	{
		return m_bModificadoManualMente;
	}

	public bool GetSolicitudScrollDelUsuario()
	{
		return m_bSolicitudScrollDelUsuario;
	}

	public CVisorMundo GetVisorMundo()
	{
		return m_pVisorMundo;
	}

	public CTransformacionMundo GetTransformacionMundo()
	{
		return m_pVisorMundo.GetTransformacionMundo();
	}

	public CTransformacionVisor GetTransformacionVisor()
	{
		return m_pVisorMundo.GetTransformacionVisor();
	}

	public int GetEscenario()
	{
		return m_nEscenario;
	}

	public bool GetDrawFondo()
	{
		return m_bDrawFondo;
	}

	/// <summary>
	/// Normalises two corners into a rectangle with non-negative size, truncating to integers.
	/// </summary>
	public void GetRectSeleccion(ref TRect RectSeleccion, TVector2 PosInicioSeleccionRecuadro, TVector2 PosFinalSeleccionRecuadro)
	{
		if (PosInicioSeleccionRecuadro.x < PosFinalSeleccionRecuadro.x)
		{
			RectSeleccion.x = (int)PosInicioSeleccionRecuadro.x;
			RectSeleccion.w = (int)(PosFinalSeleccionRecuadro.x - PosInicioSeleccionRecuadro.x);
		}
		else
		{
			RectSeleccion.x = (int)PosFinalSeleccionRecuadro.x;
			RectSeleccion.w = (int)(PosInicioSeleccionRecuadro.x - PosFinalSeleccionRecuadro.x);
		}
		if (PosInicioSeleccionRecuadro.y < PosFinalSeleccionRecuadro.y)
		{
			RectSeleccion.y = (int)PosInicioSeleccionRecuadro.y;
			RectSeleccion.h = (int)(PosFinalSeleccionRecuadro.y - PosInicioSeleccionRecuadro.y);
		}
		else
		{
			RectSeleccion.y = (int)PosFinalSeleccionRecuadro.y;
			RectSeleccion.h = (int)(PosInicioSeleccionRecuadro.y - PosFinalSeleccionRecuadro.y);
		}
	}

	public int GetCamara()
	{
		return (int)m_uiCamaraEscenarioVisualActual;
	}

	public int GetUltimaCamaraEnEscenarioExterior()
	{
		return m_iUltimaCamaraEnEscenarioExterior;
	}

	public TAngulo GetUltimoGiroEnEscenarioExterior()
	{
		return m_tUltimoGiroEnEscenario2D;
	}

	public TAngulo GetGiro()
	{
		return m_pVisorMundo.GetGiro();
	}

	public TAngulo GetInclinacion()
	{
		return m_pVisorMundo.GetInclinacion();
	}

	public int GetNumAnguloCamaras()
	{
		if (m_pDesEmv == null)
		{
			return 0;
		}
		return m_pDesEmv.GetNumAnguloCamaras();
	}

	/// <summary>
	/// Fills Info with the view to restore in a scenario: markers for the default camera, angles
	/// and zoom, the scenario's default position (or its rotation position when fixed), and, when a
	/// stored entry exists, that entry in place of all of it.
	/// </summary>
	public void GetUltimaPosicionEnEscenario(int nEscenario, TUltimaPosicionEnEscenario Info)
	{
		GlobalMembers.SetVector(ref Info.Pos, 0f, 0f, 0f);
		Info.iCamara = -1;
		Info.fAngulo = float.MaxValue;
		Info.fInclinacion = float.MaxValue;
		Info.fZoom = -1f;
		CDescEscenario pDescEscenario = Globals.g_pMundo.GetDescEscenario(nEscenario);
		if (pDescEscenario != null)
		{
			Info.Pos = pDescEscenario.GetPosDefecto();
			if (pDescEscenario.TienePosicionFija())
			{
				Info.Pos = pDescEscenario.GetPosGiro();
			}
		}
		bool bEncontrado = false;
		for (LinkedListNode<TUltimaPosicionEnEscenario> nodoPos = m_ListaUltimasPosicionEnEscenario.realList.First; nodoPos != null && !bEncontrado; nodoPos = nodoPos.Next)
		{
			TUltimaPosicionEnEscenario ultimaPos = nodoPos.Value;
			if (ultimaPos.iEscenario == nEscenario)
			{
				Info.CopyFrom(ultimaPos);
				bEncontrado = true;
			}
		}
	}

	/// <summary>
	/// Returns the first bicho under the last cursor position whose selection zone contains the
	/// point in that point's real scenario, priority list first, without asking the supra-interface
	/// whether the cursor is sensitive to it.
	/// </summary>
	public CBicho GetBichoSobreCursorSinTenerEnCuentaTipo()
	{
		CBicho pBicho = null;
		TVector2 vMapaBajoCursor = default(TVector2);
		TVectorI2 v2Position = default(TVectorI2);
		m_pVisorMundo.VisorAMapa(ref vMapaBajoCursor, new TVectorI2(m_LastPosCursorX, m_LastPosCursorY));
		v2Position.x = (int)vMapaBajoCursor.x;
		v2Position.y = (int)vMapaBajoCursor.y;
		int escenarioRealDelPunto = GetEscenarioRealDelPunto(vMapaBajoCursor);
		for (LinkedListNode<CBicho> nodoPref = Globals.g_pMundo.GetListaBichosSelecPref().realList.First; nodoPref != null && pBicho == null; nodoPref = nodoPref.Next)
		{
			CBicho bichoPref = nodoPref.Value;
			if (bichoPref != null && bichoPref.m_nEscenario == escenarioRealDelPunto && bichoPref.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), v2Position))
			{
				pBicho = bichoPref;
			}
		}
		for (LinkedListNode<CBicho> nodoSel = Globals.g_pMundo.GetListaBichosSeleccionables().realList.First; nodoSel != null && pBicho == null; nodoSel = nodoSel.Next)
		{
			CBicho bichoSel = nodoSel.Value;
			if (bichoSel != null && bichoSel.m_nEscenario == escenarioRealDelPunto && bichoSel.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), v2Position))
			{
				pBicho = bichoSel;
			}
		}
		return pBicho;
	}

	public TVector3 GetCentroDeRotacion()
	{
		return m_CentroDeRotacion;
	}

	public CDescEscenario GetDescEscenario()
	{
		return m_pDesEmv;
	}

	public TRect GetRectVisorMundo()
	{
		return m_RectVisorMundo;
	}

	/// <summary>
	/// World point the view turns and zooms around; with scroll locked it is the lock's world
	/// point. Otherwise the screen centre is mapped to the map; if that point belongs to an
	/// additional scenario its map is passed so the controller casts against it, null meaning the
	/// own map. The flag asks for the wall's height when the centre hits a wall.
	/// </summary>
	public void GetCentroRotacion(ref TVector3 pvCentroRotacion, bool bSiCentroEnUnaParedRetornaZPared = false)
	{
		if ((m_BloqueoVisor.TipoBloqueo & 0xF) != 0)
		{
			pvCentroRotacion = m_BloqueoVisor.vPosMundoBloqueo;
			m_bUltimoGetCentroRotacionDeseadoConflictivo = false;
			return;
		}
		CTransformacionMundo pTransMundo = m_pVisorMundo.GetTransformacionMundo();
		CTransformacionVisor pTransVisor = m_pVisorMundo.GetTransformacionVisor();
		TVectorI2 vResolucionPantalla = default(TVectorI2);
		TVector2 v2Pos = default(TVector2);
		m_pCtrlLimites.GetSizeEnPixels(ref vResolucionPantalla);
		// Shifts halve the pixel size to get the screen centre; example: 796x596 gives (398,298).
		pTransVisor.VisorAMapa(ref v2Pos, new TVectorI2(vResolucionPantalla.x >> 1, vResolucionPantalla.y >> 1));
		int iEscenario = GetEscenarioRealDelPunto(v2Pos);
		CMapa pMapa = ((iEscenario != m_nEscenario) ? Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iEscenario) : null);
		m_pCtrlLimites.GetCentroRotacion(ref pvCentroRotacion, (CControladorLimites.TFlagCentroRotacion)(bSiCentroEnUnaParedRetornaZPared ? 1 : 0), pMapa);
		m_bUltimoGetCentroRotacionDeseadoConflictivo = false;
	}

	/// <summary>
	/// Zoom version: same lock rule, and otherwise it asks for the wall height.
	/// </summary>
	public void GetCentroRotacion_UserZoom(ref TVector3 pvCentroRotacion, float fZoomDestino, float fZoomAct)
	{
		if ((m_BloqueoVisor.TipoBloqueo & 0xF) != 0)
		{
			pvCentroRotacion = m_BloqueoVisor.vPosMundoBloqueo;
			m_bUltimoGetCentroRotacionDeseadoConflictivo = false;
		}
		else
		{
			GetCentroRotacion(ref pvCentroRotacion, bSiCentroEnUnaParedRetornaZPared: true);
			m_bUltimoGetCentroRotacionDeseadoConflictivo = false;
		}
	}

	public void ReposicionadoX()
	{
		m_Vel.x = 0f;
	}

	public void ReposicionadoY()
	{
		m_Vel.y = 0f;
	}

	public bool IsUltimoGetCentroRotacionDeseadoConflictivo()
	{
		return m_bUltimoGetCentroRotacionDeseadoConflictivo;
	}

	/// <summary>
	/// Fast means an axis speed of at least three quarters of the cap. Example: a cap of 30 gives
	/// 22.5.
	/// </summary>
	public bool IsScroleandoRapido()
	{
		float m_VelRapido = m_fMaxVel - m_fMaxVel / 4f;
		if (Math.Abs(m_Vel.x) >= m_VelRapido || Math.Abs(m_Vel.y) >= m_VelRapido)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Scenario that actually owns a map point: the own index, unless the point lies in the current
	/// camera's polygon of an additional scenario.
	/// </summary>
	public int GetEscenarioRealDelPunto(TVector2 PosMapa)
	{
		int nEscenarioReal = GetEscenario();
		if (m_pDesEmv != null)
		{
			uint uCantidadEscenariosAdicionales = m_pDesEmv.GetCantEscenariosAdicionales();
			if (uCantidadEscenariosAdicionales != 0)
			{
				// Every additional scenario is checked, and a later containing polygon overrides
				// an earlier one.
				for (int iEscenario = 0; iEscenario < uCantidadEscenariosAdicionales; iEscenario++)
				{
					TInfoEscenarioAdicional pInfoEscenarioAdicional = m_pDesEmv.GetInfoEscenarioAdicional((uint)iEscenario);
					if (pInfoEscenarioAdicional != null)
					{
						CPolygon2 pPolygon2 = pInfoEscenarioAdicional.GetPolygon2((int)m_uiCamaraEscenarioVisualActual);
						if (pPolygon2 != null && pPolygon2.IsInside(PosMapa))
						{
							nEscenarioReal = m_pDesEmv.GetIndEscenarioAdicional((uint)iEscenario);
						}
					}
				}
			}
		}
		return nEscenarioReal;
	}

	public bool GetDeshabilitada()
	{
		return m_bDeshabilitada;
	}

	public uint GetId()
	{
		return m_IdVVM;
	}

	public void InvalidaDescripcionPosicionCursor()
	{
		m_LastDescPosCursor.SetInvalida();
	}

	public void SetEsperarFondoDisponible(bool bEsperar)
	{
		m_bEsperarFondoDisponible = bEsperar;
	}

	/// <summary>
	/// Second half of Serialise. On load it rebuilds the controller, the buttons and the visor from
	/// the scenario index read earlier, then reads the visor state; on save it writes the same
	/// values in the same order. The view offset and zoom are captured from the controller right
	/// after it loads and handed back once the visor exists.
	/// </summary>
	public int miSav(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			m_pCtrlLimites = new CControladorLimites();
		}
		m_pCtrlLimites.SavEx(_pRW, this);
		_pRW.savSerialiseInstance<CMascaraVisor>(ref m_pMascaraVisor);
		TVector2 vCenterMapa = default(TVector2);
		GetOffset(ref vCenterMapa);
		float fZoom = GetZoom();
		// On save this writes whether the button exists; on load it returns the stored flag used
		// to recreate the button.
		bool bHayBoton = _pRW.savType(m_pBotonDramaticaPasarActiva != null);
		bool bHayBoton2 = _pRW.savType(m_pBotonDramaticaClose != null);
		if (_pRW.IsReading())
		{
			if (bHayBoton)
			{
				m_pBotonDramaticaPasarActiva = new CVentanaBotonVisor();
				m_pBotonDramaticaPasarActiva.Init(this, TIdBotonVisorMundo.IDDRAMATICAPASARACTIVA, m_iPeso + 1, "GoV");
			}
			if (bHayBoton2)
			{
				m_pBotonDramaticaClose = new CVentanaBotonVisor();
				m_pBotonDramaticaClose.Init(this, TIdBotonVisorMundo.IDDRAMATICACLOSE, m_iPeso + 1, "CloseV");
			}
			m_pBotonCamaraVisor = new CVentanaBotonVisor();
			m_pBotonCamaraVisor.Init(this, TIdBotonVisorMundo.IDCAMARA, m_iPeso + 1, "CamaraV");
			ActualizaBotonCamaraVisor(V_GetRect());
			m_pDesEmv = Globals.g_pMundo.GetDescEscenario(m_nEscenario);
			if (m_pDesEmv != null && m_pDesEmv.GetEmv() != null)
			{
				m_pVisorMundo = m_pDesEmv.GetEmv().CrearVisor();
				if (m_pVisorMundo != null)
				{
					m_pVisorMundo.SetSize(new TVectorI2(m_RectVisorMundo.w, m_RectVisorMundo.h));
					SetZoomBase();
				}
			}
		}
		bool bHayCamara = false;
		TAngulo vAngulo = default(TAngulo);
		TAngulo vInclinacion = default(TAngulo);
		TVector2 v2Pivote = default(TVector2);
		uint uiFlags = 0u;
		TVector2 v2Offset = default(TVector2);
		// On load these stay at their defaults and are replaced by the values read below.
		if (_pRW.IsWriting() && m_pVisorMundo != null)
		{
			bHayCamara = m_pVisorMundo.GetCamara() != null || m_pVisorMundo.GetCamara3d() != null;
			vAngulo = m_pVisorMundo.GetGiro();
			vInclinacion = m_pVisorMundo.GetInclinacion();
			v2Pivote = m_pVisorMundo.GetPivote();
			uiFlags = m_pVisorMundo.GetRenderFlags();
			m_pVisorMundo.GetOffset(ref v2Offset);
		}
		bHayCamara = _pRW.savType(bHayCamara);
		vAngulo = _pRW.savType(vAngulo);
		vInclinacion = _pRW.savType(vInclinacion);
		v2Pivote = _pRW.savType(v2Pivote);
		uiFlags = _pRW.savType(uiFlags);
		v2Offset = _pRW.savType(v2Offset);
		// Offset and transformation are set before SetCamara, then the controller values and
		// render flags are restored.
		if (_pRW.IsReading() && m_pVisorMundo != null)
		{
			m_pVisorMundo.SetOffset(v2Offset);
			m_pVisorMundo.SetTransformacionMundo(vAngulo, vInclinacion, v2Pivote);
			if (bHayCamara)
			{
				SetCamara((int)m_uiCamaraEscenarioVisualActual);
			}
			m_pCtrlLimites.ActualizaValoresDepuesMiSav(vCenterMapa, fZoom);
			m_pCtrlLimites.UpdateInfoLimites();
			m_pVisorMundo.SetRenderFlags(uiFlags);
		}
		// A movement camera is stored only when present; on load it is created before reading, and
		// the camera button shows again when it was visible.
		if (_pRW.savType(m_pCamaraMovimientoVisor != null))
		{
			if (_pRW.IsReading())
			{
				m_pCamaraMovimientoVisor = new CCamaraMovimientoVisor();
			}
			m_pCamaraMovimientoVisor.SavEx(_pRW, this);
			if (_pRW.IsReading() && m_bBotonCamaraVisorVisible)
			{
				VisualizaCamaraVisor();
			}
		}
		if (_pRW.IsReading())
		{
			m_pCamaraAutomatica = new CCamaraAutomatica();
		}
		m_pCamaraAutomatica.Serialise(_pRW);
		if (_pRW.IsReading())
		{
			SetEsperarFondoDisponible(bEsperar: true);
		}
		return 0;
	}
	
	/// <summary>
	/// Reloads the 2D map file of the current scenario on the engine side.
	/// </summary>
	public void LoadMap()
	{
		if(m_pDesEmv != null && m_pDesEmv.Is2D())
		{
			GameToUnity.SetMap(Globals.g_pMundo.GetGestorEscenarios().GetY64Filename(m_nEscenario));
		}
	}

	/// <summary>
	/// Base window fields; on load the base variables are cleared first.
	/// </summary>
	public int miSavBase(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			base.BorraVars();
		}
		m_sTitulo = _pRW.savStandardSerialise(m_sTitulo);
		m_rect = _pRW.savType(m_rect);
		m_iPeso = _pRW.savType(m_iPeso);
		m_bOk = _pRW.savType(m_bOk);
		return 0;
	}

	/// <summary>
	/// Entry point for saving and loading. On load the viewer is reset and linked to the manager.
	/// On save the zoom to restore is recorded: a running zoom camera's final zoom (zoom-out wins
	/// when both exist), else the current zoom.
	/// </summary>
	public int SavEx(ISavRW _pRW, CGestorVentanasVisor pGestorVentanasVisor)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		if (_pRW.IsReading())
		{
			m_pGestorVentanasVisor = pGestorVentanasVisor;
		}
		if (_pRW.IsWriting())
		{
			if (m_pCamaraZoomIn != null)
			{
				m_fZoomAPonerAlCargar = m_pCamaraZoomIn.GetZoomFinal();
			}
			if (m_pCamaraZoomOut != null)
			{
				m_fZoomAPonerAlCargar = m_pCamaraZoomOut.GetZoomFinal();
			}
			if (m_pCamaraZoomIn == null && m_pCamaraZoomOut == null)
			{
				m_fZoomAPonerAlCargar = GetZoom();
			}
		}
		Serialise(_pRW);
		return 0;
	}

	public void SwitchLockMargenes()
	{
		m_bLockMargenes = !m_bLockMargenes;
	}

	public void SwitchVisorLibre()
	{
		m_bFree = !m_bFree;
	}

	public void SwitchShowFondo()
	{
		m_bDrawFondo = !m_bDrawFondo;
	}

	/// <summary>
	/// Trace switches also force a redraw so the change shows at once.
	/// </summary>
	public void SwitchTrazaRenderVisuals()
	{
		m_bTrazaRenderVisuals = !m_bTrazaRenderVisuals;
		m_bForceDraw = true;
	}

	public void SwitchTrazaRenderHuesos()
	{
		m_bTrazaRenderHuesos = !m_bTrazaRenderHuesos;
		m_bForceDraw = true;
	}

	public void SwitchTrazaRenderScenary()
	{
		m_bTrazaRenderScenary = !m_bTrazaRenderScenary;
		m_bForceDraw = true;
	}

	public void SetTrazaRenderVisuals(bool bTrazaRenderVisuals)
	{
		m_bTrazaRenderVisuals = bTrazaRenderVisuals;
		m_bForceDraw = true;
	}

	public void SetTrazaRenderHuesos(bool bTrazaRenderHuesos)
	{
		m_bTrazaRenderHuesos = bTrazaRenderHuesos;
		m_bForceDraw = true;
	}

	public void SetTrazaRenderScenary(bool bTrazaRenderScenary)
	{
		m_bTrazaRenderScenary = bTrazaRenderScenary;
		m_bForceDraw = true;
	}

	public bool GetTrazaRenderVisuals()
	{
		return m_bTrazaRenderVisuals;
	}

	public bool GetTrazaRenderHuesos()
	{
		return m_bTrazaRenderHuesos;
	}

	public bool GetTrazaRenderScenary()
	{
		return m_bTrazaRenderScenary;
	}

	/// <summary>
	/// False without a description, so Is2D and Is3D can both be false.
	/// </summary>
	public bool Is2D()
	{
		if (m_pDesEmv == null)
		{
			return false;
		}
		return m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO2D;
	}

	public bool Is3D()
	{
		if (m_pDesEmv == null)
		{
			return false;
		}
		return m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO3D;
	}

	public bool IsFree()
	{
		return m_bFree;
	}

	public void SetFree(bool bFree)
	{
		m_bFree = bFree;
	}

	/// <summary>
	/// Collects bichos whose selection zone meets the box in the current scenario, from both bicho
	/// lists and from active dummies, hands them to the supra-interface, then empties the temporary
	/// list through the iterator. Additional scenarios are not considered here.
	/// </summary>
	public void MultiAsesinaBichos(TRect RectSeleccion)
	{
		CSupraInterfaz SupraInter = Globals.g_pJuego.GetSupraInterfaz();
		CLinkedListPtr<CBicho> ListaBichosSeleccionados = new CLinkedListPtr<CBicho>();
		for (LinkedListNode<CBicho> nodoPref = Globals.g_pMundo.GetListaBichosSelecPref().realList.First; nodoPref != null; nodoPref = nodoPref.Next)
		{
			CBicho bichoPref = nodoPref.Value;
			if (bichoPref != null && bichoPref.m_nEscenario == GetEscenario() && bichoPref.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), RectSeleccion))
			{
				ListaBichosSeleccionados.Inserta(bichoPref);
			}
		}
		for (LinkedListNode<CBicho> nodoSel = Globals.g_pMundo.GetListaBichosSeleccionables().realList.First; nodoSel != null; nodoSel = nodoSel.Next)
		{
			CBicho bichoSel = nodoSel.Value;
			if (bichoSel != null && bichoSel.m_nEscenario == GetEscenario() && bichoSel.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), RectSeleccion))
			{
				ListaBichosSeleccionados.Inserta(bichoSel);
			}
		}
		new CLinkedListPtr<CDummy>();
		CLinkedListPtrPlus<CDummy> ListaDummiesActivos = Globals.g_pMundo.GetListaDummysActivos();
		m_CDummy_Plus_Itter.Set(ListaDummiesActivos);
		while (!m_CDummy_Plus_Itter.IsAtEnd)
		{
			CDummy pDummy = (CDummy)m_CDummy_Plus_Itter;
			if (pDummy != null && pDummy.GetBicho() != null && pDummy.GetSector() != null && pDummy.GetSector().GetIndiceEscenario() == GetEscenario() && pDummy.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), RectSeleccion))
			{
				ListaBichosSeleccionados.Inserta(pDummy.GetBicho());
			}
			m_CDummy_Plus_Itter++;
		}
		m_CDummy_Plus_Itter.End();
		if (ListaBichosSeleccionados.Cuenta() != 0)
		{
			if (SupraInter != null)
			{
				SupraInter.MultiAsesinaListaBichos(ListaBichosSeleccionados);
			}
			m_CBicho_Iter.Set(ListaBichosSeleccionados);
			while (!m_CBicho_Iter.IsAtEnd)
			{
				m_CBicho_Iter.BorraAct();
			}
			m_CBicho_Iter.End();
		}
	}

	/// <summary>
	/// Visible map rectangle; zero size without a visor.
	/// </summary>
	public void CalcRectVisor(ref TRect pRectVisor)
	{
		if (m_pVisorMundo != null)
		{
			m_pVisorMundo.CalcRectVisor(ref pRectVisor);
			return;
		}
		GlobalMembers.SetRect(ref pRectVisor, 0, 0, 0, 0);
	}

	/// <summary>
	/// Works in 2D only: world position and size of the visible area. Corners and centre are mapped
	/// to world at height 0. The centre is then cast onto the map of the additional scenario whose
	/// polygon contains it, else onto the own map, replacing pPos on a hit. Size is the corner
	/// difference in x and y with z untouched; on failure both become zero.
	/// </summary>
	public void CalcRectVisorCoordMundo(ref TVector3 pPos, ref TVector3 pSize)
	{
		bool bGood = false;
		if (m_pVisorMundo != null && m_pDesEmv != null && m_pDesEmv.GetEmv() != null && m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO2D)
		{
			TRect RectVisorMundo = default(TRect);
			m_pVisorMundo.CalcRectVisor(ref RectVisorMundo);
			CMundoSectores mundoSectores = Globals.g_pMundo.GetMundoSectores();
			// Needs a map for the current scenario; without one the result falls to zero.
			if (mundoSectores != null && m_nEscenario < (int)mundoSectores.GetNumMapas())
			{
				TVector2 v2Pivote = new TVector2(RectVisorMundo.x + RectVisorMundo.w / 2, RectVisorMundo.y + RectVisorMundo.h / 2);
				TSector pAuxSector = null;
				TVector3 vResultAux = new TVector3();
				TVector3 vResultMundoEsqUL = default(TVector3);
				TVector3 vResultMundoEsqDR = default(TVector3);
				m_pVisorMundo.GetTransformacionMundo().MapaAMundo(ref vResultMundoEsqUL, new TVector2(RectVisorMundo.x, RectVisorMundo.y), 0f);
				m_pVisorMundo.GetTransformacionMundo().MapaAMundo(ref vResultMundoEsqDR, new TVector2(RectVisorMundo.x + RectVisorMundo.w, RectVisorMundo.y + RectVisorMundo.h), 0f);
				m_pVisorMundo.GetTransformacionMundo().MapaAMundo(ref pPos, v2Pivote, 0f);
				CMapa pMapa = null;
				if (m_pDesEmv.HayEscenariosAdicionales())
				{
					for (uint i = 0u; i < m_pDesEmv.GetCantEscenariosAdicionales() && pMapa == null; i++)
					{
						TInfoEscenarioAdicional InfoEscenario = m_pDesEmv.GetInfoEscenarioAdicional(i);
						if (InfoEscenario.Poly2d[GetCamara()] != null && InfoEscenario.Poly2d[GetCamara()].IsInside(v2Pivote))
						{
							pMapa = mundoSectores.GetMapa((uint)m_pDesEmv.GetIndEscenarioAdicional(i));
						}
					}
					if (pMapa == null)
					{
						pMapa = mundoSectores.GetMapa((uint)m_nEscenario);
					}
				}
				else
				{
					pMapa = mundoSectores.GetMapa((uint)m_nEscenario);
				}
				if (pMapa != null)
				{
					if (pMapa.CalcPosCursorMundo(new TVector2(RectVisorMundo.x + RectVisorMundo.w / 2, RectVisorMundo.y + RectVisorMundo.h / 2), m_pVisorMundo.GetTransformacionMundo(), ref pAuxSector, ref vResultAux))
					{
						pPos = vResultAux;
					}
					pSize.x = vResultMundoEsqDR.x - vResultMundoEsqUL.x;
					pSize.y = vResultMundoEsqDR.y - vResultMundoEsqUL.y;
					bGood = true;
				}
			}
		}
		if (!bGood)
		{
			pPos = TVector3.Zero;
			pSize = TVector3.Zero;
		}
	}

	/// <summary>
	/// A disabled viewer contains nothing; otherwise the world point's map position, truncated to
	/// integers, is tested against the visible map rectangle.
	/// </summary>
	public bool Contains(TVector3 vOffset)
	{
		bool bContains = false;
		if (!GetDeshabilitada())
		{
			TVector2 v2Pos = default(TVector2);
			m_pVisorMundo.GetTransformacionMundo().MundoAMapa(ref v2Pos, vOffset);
			TRect RectVisorMundo = default(TRect);
			CalcRectVisor(ref RectVisorMundo);
			bContains = GlobalMembers.RectContains(RectVisorMundo, (int)v2Pos.x, (int)v2Pos.y);
		}
		return bContains;
	}

	public int GetNumAntiguedadSeleccionado()
	{
		return m_iNumAntiguedadSeleccionado;
	}

	public void SetNumAntiguedadSeleccionado(int iNumAntiguedadSeleccionado)
	{
		m_iNumAntiguedadSeleccionado = iNumAntiguedadSeleccionado;
	}

	/// <summary>
	/// Per-frame motion step in a fixed order: a pending follow starts, manual scroll runs, the
	/// rotation camera advances, then the movement camera, the two zoom cameras and the final zoom
	/// snap. The rotation and movement cameras are dropped when their Run reports completion.
	/// </summary>
	public void EjecutaScroll()
	{
		if (m_pBichoPendienteASeguir != null)
		{
			VisorSigueABicho(m_pBichoPendienteASeguir, m_bPintarDibujitoCamaraParaBichoPendienteASeguir);
			m_pBichoPendienteASeguir = null;
			m_bPintarDibujitoCamaraParaBichoPendienteASeguir = false;
		}
		ScrollRun();
		if (m_pCamaraGiroVisor != null && m_pCamaraGiroVisor.Run())
		{
			DestrulleCamaraGiroVisor();
		}
		if (m_pCamaraMovimientoVisor != null)
		{
			bool bConMovimiento = false;
			CBicho pCBicho = MiscConsolas.Pri_GetBichoSeleccionado();
			// The movement camera does not advance while the selected bicho looks through a
			// transfer, nor in scenarios with automatic cameras while a bicho is followed;
			// following then goes through MoverConCamaraAutomatica.
			if (pCBicho == null || !pCBicho.EstoyMirandoPorTransfer())
			{
				if (!EscenarioActualTieneCamarasAutomaticas() || !m_bSiguiendoABicho)
				{
					// The camera ends when its Run reports completion or the user asked to scroll;
					// a deferred rotation then starts.
					bConMovimiento = m_pCamaraMovimientoVisor.Run() || GetSolicitudScrollDelUsuario();
					if (bConMovimiento)
					{
						DestrulleCamaraMovimientoVisor();
						if (m_bHacerGiroDespuesDeMovimiento)
						{
							if (m_pCamaraGiroVisor != null)
							{
								DestrulleCamaraGiroVisor();
							}
							m_pCamaraGiroVisor = new CCamaraGiroVisor();
							if (m_pCamaraGiroVisor != null)
							{
								m_pCamaraGiroVisor.InitConAngDestino(this, 0.5f, 5f, m_AngDestGiroDespuesDeMovimiento, GetInclinacion());
							}
							m_bHacerGiroDespuesDeMovimiento = false;
						}
					}
				}
			}
			if (m_bSiguiendoABicho)
			{
				MoverConCamaraAutomatica();
			}
		}
		if (m_pCamaraZoomOut != null && m_pCamaraZoomOut.Run())
		{
			// With margins locked, the finished camera is dropped; if the table level of its final
			// zoom is not present in the visor, the zoom continues one table step in the same
			// direction.
			if (m_bLockMargenes && !m_bFree)
			{
				TTipoZoom pCamaraZoomOutTipoZoom = m_pCamaraZoomOut.GetTipoZoom();
				float pCamaraZoomOutZoomFinal = m_pCamaraZoomOut.GetZoomFinal();
				m_pCamaraZoomOut = null;
				// The table level of the final zoom decides whether another step is needed.
				int NivelZoomMismoZoomFinalCZOut = TablaZoomValidos.GetNivelZoom(pCamaraZoomOutZoomFinal);
				if (NivelZoomMismoZoomFinalCZOut >= 0 && !m_pVisorMundo.IsZoomPresent((uint)NivelZoomMismoZoomFinalCZOut))
				{
					SetZoomOutPorTabla(pCamaraZoomOutTipoZoom);
				}
			}
			// The locks recorded by HazZoomProgresivoConBloqueoFinal are applied once the zoom
			// ends.
			if (m_bEnZoomProgresivo && m_bHayBloqueoVisorPostZoomProgresivo)
			{
				m_bEnZoomProgresivo = false;
				m_bHayBloqueoVisorPostZoomProgresivo = false;
				ActivaBloqueosSegunParametrosDePostZoomProgresivo();
			}
		}
		if (m_pCamaraZoomIn != null && m_pCamaraZoomIn.Run())
		{
			if (m_bLockMargenes && !m_bFree)
			{
				TTipoZoom pCamaraZoomInTipoZoom = m_pCamaraZoomIn.GetTipoZoom();
				float pCamaraZoomInZoomFinal = m_pCamaraZoomIn.GetZoomFinal();
				m_pCamaraZoomIn = null;
				int NivelZoomMismoZoomFinalCZIn = TablaZoomValidos.GetNivelZoom(pCamaraZoomInZoomFinal);
				if (NivelZoomMismoZoomFinalCZIn >= 0 && !m_pVisorMundo.IsZoomPresent((uint)NivelZoomMismoZoomFinalCZIn))
				{
					SetZoomInPorTabla(pCamaraZoomInTipoZoom);
				}
			}
			if (m_bEnZoomProgresivo && m_bHayBloqueoVisorPostZoomProgresivo)
			{
				m_bEnZoomProgresivo = false;
				m_bHayBloqueoVisorPostZoomProgresivo = false;
				ActivaBloqueosSegunParametrosDePostZoomProgresivo();
			}
		}
		// With no zoom camera, in 2D with margins locked, a zoom outside the table snaps to it at
		// once when the game's limitZoomIn setting is on.
		if (m_pCamaraZoomIn == null && m_pCamaraZoomOut == null && Is2D() && m_bLockMargenes && !m_bFree && TablaZoomValidos.FindIndiceFromTablaZoomValido(GetZoom()) == -1 && OriginalGame.limitZoomIn)
		{
			SetZoomInInstantaneoPorTabla();
		}
	}

	/// <summary>
	/// Frame start: drops low resolution unless it was requested outside the last run, runs the
	/// motion-blur helper, applies a pending limits update, and clears the keep flags after
	/// entering the run.
	/// </summary>
	public void BeforeRun()
	{
		if (!m_bMantenerPuedoPintarEnBajaResolucionProximoRun)
		{
			m_bPuedoPintarEnBajaResolucion = false;
		}
		m_Gmb.Run();
		if (m_pCtrlLimites.IsPendienteUpdateInfoLimites())
		{
			m_pCtrlLimites.UpdateInfoLimites();
		}
		m_bEstoyEnRun = true;
		m_bMantenerForceDrawProximoRun = false;
		m_bMantenerPuedoPintarEnBajaResolucionProximoRun = false;
	}

	/// <summary>
	/// Frame end: leaves the run, refreshes the cursor description, and on the first frame applies
	/// the saved mission positions.
	/// </summary>
	public void AfterRun()
	{
		m_bEstoyEnRun = false;
		ActualizaDescPosicionCursor();
		if (m_bInicializarUltimoEscenarioVisitado)
		{
			PonerUltimasPosGrabadas();
			m_bInicializarUltimoEscenarioVisitado = false;
		}
	}

	/// <summary>
	/// Same modifier rules as in EvRaton's mouse-move case.
	/// </summary>
	public void CompruebaModifKeyState(int iModifKeyState)
	{
		if (m_bSeleccionRecuadroMultiSeleccion && iModifKeyState != 0)
		{
			m_bSeleccionRecuadroMultiSeleccion = false;
		}
		if (m_bSeleccionRecuadroMultiAsesinaBichos && ((iModifKeyState & 1) == 0 || (iModifKeyState & 4) == 0 || (iModifKeyState & 2) != 0))
		{
			m_bSeleccionRecuadroMultiAsesinaBichos = false;
		}
	}

	/// <summary>
	/// Shows the camera button; UpdateBotonesVisor inserts it into the root window.
	/// </summary>
	public void VisualizaCamaraVisor()
	{
		m_bBotonCamaraVisorVisible = true;
		UpdateBotonesVisor();
	}

	public void EscondeCamaraVisor()
	{
		m_bBotonCamaraVisorVisible = false;
		UpdateBotonesVisor();
	}

	/// <summary>
	/// The camera button stops following or travelling and selects this viewer. Close ends the
	/// dramatic window. Pass hands this view's scenario, centre, camera, inclination and rotation
	/// to the selected viewer, then ends the dramatic window.
	/// </summary>
	public void NotificaPulsadoBotonVisor(TIdBotonVisorMundo IdBotonVisor)
	{
		switch (IdBotonVisor)
		{
		case TIdBotonVisorMundo.IDCAMARA:
			VisorCancelaSeguirOIr();
			m_pGestorVentanasVisor.SetVisorSeleccinado(this);
			break;
		case TIdBotonVisorMundo.IDDRAMATICACLOSE:
			m_pGestorVentanasVisor.DesActivaVentanaDramatica();
			break;
		case TIdBotonVisorMundo.IDDRAMATICAPASARACTIVA:
		{
			int iCamara = m_pDesEmv.GetEmv().GetCamaraIndex(m_pVisorMundo.GetCamara());
			TVector3 vCentroRotacionActual = default(TVector3);
			GetCentroRotacion(ref vCentroRotacionActual);
			m_pGestorVentanasVisor.PasaVentanaDramaticaAVisorSeleccionado(m_nEscenario, vCentroRotacionActual, iCamara, m_pVisorMundo.GetInclinacion().GetGrados(), m_pVisorMundo.GetGiro().GetGrados());
			m_pGestorVentanasVisor.DesActivaVentanaDramatica();
			break;
		}
		}
	}

	public void DestrulleCamaraGiroVisor()
	{
		m_pCamaraGiroVisor = null;
	}

	/// <summary>
	/// Computes the rotation centre when it is unset, and also whenever a bicho-following camera
	/// runs; wall height is requested, and the controller's rotation state is reset.
	/// </summary>
	public void SiNoTienesCalculaCentroDeRotacion()
	{
		if (m_pCamaraMovimientoVisor != null && m_pCamaraMovimientoVisor.EsUnaCamaraQueSigueAUnBicho() || m_CentroDeRotacion.x == float.MaxValue || m_CentroDeRotacion.y == float.MaxValue || m_CentroDeRotacion.z == float.MaxValue)
		{
			GetCentroRotacion(ref m_CentroDeRotacion, bSiCentroEnUnaParedRetornaZPared: true);
			if (m_pCtrlLimites != null)
			{
				m_pCtrlLimites.ReseteaGiro();
			}
		}
	}

	public void PosicionaEnCentroDeRotacion()
	{
		Goto(m_CentroDeRotacion, GetZoom());
	}

	/// <summary>
	/// Rotates to absolute angles around the stored centre at the current zoom, so the centre must
	/// be computed first.
	/// </summary>
	public void GiraEnCentroDeRotacion(TAngulo Giro, TAngulo Inclinacion)
	{
		Gira(Giro, Inclinacion, m_CentroDeRotacion, GetZoom());
	}

	/// <summary>
	/// Marks the centre unset with float.MaxValue, so the next rotation computes it anew.
	/// </summary>
	public void ReseteaCentroDeRotacion()
	{
		m_CentroDeRotacion = new TVector3(float.MaxValue, float.MaxValue, float.MaxValue);
		if (m_pCtrlLimites != null)
		{
			m_pCtrlLimites.ReseteaGiro();
		}
		m_bUltimoGetCentroRotacionDeseadoConflictivo = false;
	}

	/// <summary>
	/// Places the dramatic-window buttons at the bottom left of the window, with the pass button to
	/// the right of Close, then syncs which buttons sit in the root window. A button whose
	/// GetGestor is null is not inserted. While this window has a manager, the camera button
	/// follows the preference and visibility flag and the engine-side HUD button mirrors it;
	/// without a manager every button is removed.
	/// </summary>
	public void UpdateBotonesVisor()
	{
		if (m_pBotonDramaticaClose != null)
		{
			TRect rectVisor = V_GetRect();
			TRect rectBoton = m_pBotonDramaticaClose.V_GetRect();
			rectBoton.x = rectVisor.x;
			rectBoton.y = rectVisor.y + rectVisor.h - rectBoton.h;
			m_pBotonDramaticaClose.V_SetRect(rectBoton);
			if (m_pBotonDramaticaPasarActiva != null)
			{
				TRect rectBotonPasar = m_pBotonDramaticaPasarActiva.V_GetRect();
				rectBotonPasar.x = rectBoton.x + rectBoton.w;
				rectBotonPasar.y = rectVisor.y + rectVisor.h - rectBotonPasar.h;
				m_pBotonDramaticaPasarActiva.V_SetRect(rectBotonPasar);
			}
		}
		V_CVentana pVentanaRaizAux = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
		if (GetGestor() != null)
		{
			if (m_pBotonCamaraVisor != null && Globals.g_pPreferencias != null && Globals.g_pPreferencias.GetCamaraVisor() && m_bBotonCamaraVisorVisible && m_pBotonCamaraVisor.GetGestor() == null)
			{
				pVentanaRaizAux.InsertaHija(m_pBotonCamaraVisor);
				if (HUD_GameToUnity.Instance().cameraButton)
				{
					HUD_GameToUnity.Instance().cameraButton.SetActive(true);
				}
			}
			if (m_pBotonCamaraVisor != null && !m_bBotonCamaraVisorVisible && m_pBotonCamaraVisor.GetGestor() != null)
			{
				pVentanaRaizAux.SacaHija(m_pBotonCamaraVisor);
				if (HUD_GameToUnity.Instance().cameraButton)
				{
					HUD_GameToUnity.Instance().cameraButton.SetActive(false);
				}
			}
			if (m_bPonerBotonesVentanaDramatica)
			{
				if (m_pBotonDramaticaClose != null && m_pBotonDramaticaClose.GetGestor() == null)
				{
					pVentanaRaizAux.InsertaHija(m_pBotonDramaticaClose);
				}
				if (m_pBotonDramaticaPasarActiva != null && m_pBotonDramaticaPasarActiva.GetGestor() == null)
				{
					pVentanaRaizAux.InsertaHija(m_pBotonDramaticaPasarActiva);
				}
			}
		}
		else
		{
			if (m_pBotonCamaraVisor != null && m_pBotonCamaraVisor.GetGestor() != null)
			{
				pVentanaRaizAux.SacaHija(m_pBotonCamaraVisor);
			}
			if (m_pBotonDramaticaClose != null && m_pBotonDramaticaClose.GetGestor() != null)
			{
				pVentanaRaizAux.SacaHija(m_pBotonDramaticaClose);
			}
			if (m_pBotonDramaticaPasarActiva != null && m_pBotonDramaticaPasarActiva.GetGestor() != null)
			{
				pVentanaRaizAux.SacaHija(m_pBotonDramaticaPasarActiva);
			}
		}
	}

	public void RecargaTexturasAgua()
	{
	}

	public void CopyClipBoard()
	{
	}

	/// <summary>
	/// Zooms in one table step as a timed camera. The code treats entry 0 as the largest zoom and
	/// the last entry as the smallest. Below the smallest entry it multiplies by the step, capped
	/// at the smallest, and applies at once; at or above entry 0 it does nothing; otherwise it
	/// targets the next larger entry.
	/// </summary>
	public void SetZoomInPorTabla(TTipoZoom Tipo)
	{
		if (m_pCamaraZoomOut != null || m_pCamaraZoomIn != null)
		{
			return;
		}
		float fZoomActual = GetZoom();
		float fPaso = 1f;
		int NumIter = 0;
		float fMinZoomTablaZoom = TablaZoomValidos.GetZoomFromTablaZoomValidoByIndice(TablaZoomValidos.GetNumElemTablaZoomValido() - 1);
		// Step factor and step count for the chosen speed.
		switch (Tipo)
		{
		case TTipoZoom.ZOOMNORMAL:
			fPaso = 1.0522f;
			NumIter = 6;
			break;
		case TTipoZoom.ZOOMLENTO:
			fPaso = 1.0258f;
			NumIter = 13;
			break;
		case TTipoZoom.ZOOMRAPIDO:
			fPaso = 1.1266f;
			NumIter = 2;
			break;
		}
		if (fZoomActual >= fMinZoomTablaZoom)
		{
			// At or above entry 0 there is nothing larger to zoom to.
			if (!(fZoomActual < TablaZoomValidos.GetZoomFromTablaZoomValidoByIndice(0)))
			{
				return;
			}
			// The lower entry is advanced by the step until it passes the current zoom.
			// Hypothetical example: entries 1.5 and 1.0 around 1.2 with ZOOMNORMAL give 1.0522,
			// 1.1071, 1.1649, 1.2257 after 4 of the 6 steps, so the camera gets 1.2257, the target
			// 1.5 and 2 remaining steps. If the steps run out, both values equal the target.
			float fZoomDestino_Aux = 0f;
			float fZoomActual_Aux = 0f;
			int NumIter_Aux = NumIter;
			int iIndiceTablaZoomInActual = TablaZoomValidos.GetIndiceZoomInMayorQue(fZoomActual);
			int iIndiceZoomDestino = iIndiceTablaZoomInActual + 1;
			bool valid_res = false;
			if (iIndiceTablaZoomInActual >= 0)
			{
				fZoomDestino_Aux = TablaZoomValidos.GetZoomFromTablaZoomValidoByIndice(iIndiceZoomDestino);
				fZoomActual_Aux = TablaZoomValidos.GetZoomFromTablaZoomValidoByIndice(iIndiceTablaZoomInActual);
				NumIter_Aux = NumIter;
				while (fZoomActual > fZoomDestino_Aux && NumIter_Aux != 0)
				{
					fZoomDestino_Aux *= fPaso;
					NumIter_Aux--;
				}
				if (NumIter_Aux == 0)
				{
					fZoomDestino_Aux = fZoomActual_Aux;
				}
				valid_res = true;
			}
			if (valid_res)
			{
				m_pCamaraZoomIn = new CCamaraZoomIn();
				m_pCamaraZoomIn.Init(this, fZoomDestino_Aux, fZoomActual_Aux, fPaso, NumIter_Aux, Tipo);
			}
		}
		else
		{
			// Below the table the step applies directly; example: 0.3 times 1.0522 is about 0.316,
			// capped at the smallest entry if that is lower.
			float fZoomFinal = fZoomActual * fPaso;
			if (fZoomFinal > fMinZoomTablaZoom)
			{
				fZoomFinal = fMinZoomTablaZoom;
			}
			UserZoom(fZoomFinal);
		}
	}

	/// <summary>
	/// Zooms out one table step. Above entry 0 it divides by the step, floored at entry 0, and
	/// applies at once. Otherwise it finds the entry below the current zoom and the one before it;
	/// the step goes ahead when HayZoomOutValidoMenorQueEsteYQueQuepa returns less than that
	/// earlier entry, which is divided by the step until it drops to the current zoom.
	/// </summary>
	public void SetZoomOutPorTabla(TTipoZoom Tipo)
	{
		if (m_pCamaraZoomOut != null || m_pCamaraZoomIn != null)
		{
			return;
		}
		float fZoomActual = GetZoom();
		float fPaso = 1f;
		int NumIter = 0;
		float fMaxZoomTablaZoom = TablaZoomValidos.GetZoomFromTablaZoomValidoByIndice(0);
		switch (Tipo)
		{
		case TTipoZoom.ZOOMNORMAL:
			fPaso = 1.0522f;
			NumIter = 6;
			break;
		case TTipoZoom.ZOOMLENTO:
			fPaso = 1.0258f;
			NumIter = 13;
			break;
		case TTipoZoom.ZOOMRAPIDO:
			fPaso = 1.1266f;
			NumIter = 2;
			break;
		}
		if (fZoomActual <= fMaxZoomTablaZoom)
		{
			float fZoomDestino_Aux = 0f;
			float fZoomActual_Aux = 0f;
			int NumIter_Aux = NumIter;
			bool valid_res = false;
			int iIndiceCeTZ = TablaZoomValidos.GetIndiceZoomOutMenorQue(fZoomActual);
			if (iIndiceCeTZ > 0)
			{
				int iIndiceTablaZoomValido = iIndiceCeTZ - 1;
				// Checks whether a smaller zoom that is present fits before stepping.
				float fMaxZ = HayZoomOutValidoMenorQueEsteYQueQuepa(iIndiceTablaZoomValido);
				if (fMaxZ < TablaZoomValidos.GetZoomFromTablaZoomValidoByIndice(iIndiceTablaZoomValido))
				{
					fZoomDestino_Aux = TablaZoomValidos.GetZoomFromTablaZoomValidoByIndice(iIndiceTablaZoomValido);
					fZoomActual_Aux = TablaZoomValidos.GetZoomFromTablaZoomValidoByIndice(iIndiceCeTZ);
					NumIter_Aux = NumIter;
					while (fZoomActual < fZoomDestino_Aux && NumIter_Aux != 0)
					{
						fZoomDestino_Aux /= fPaso;
						NumIter_Aux--;
					}
					if (NumIter_Aux == 0)
					{
						fZoomDestino_Aux = fZoomActual_Aux;
					}
					valid_res = true;
				}
			}
			if (valid_res)
			{
				m_pCamaraZoomOut = new CCamaraZoomOut();
				m_pCamaraZoomOut.Init(this, fZoomDestino_Aux, fZoomActual_Aux, fPaso, NumIter_Aux, Tipo);
			}
		}
		else
		{
			float fZoomFinal = fZoomActual / fPaso;
			if (fZoomFinal < fMaxZoomTablaZoom)
			{
				fZoomFinal = fMaxZoomTablaZoom;
			}
			UserZoom(fZoomFinal);
		}
	}

	/// <summary>
	/// Snaps the zoom to the table without animation. Values above entry 0 or below the last entry
	/// are clamped to them, and others jump to the entry returned by GetIndiceZoomInMayorQue;
	/// UserZoom may still refuse the result under a lock.
	/// </summary>
	public void SetZoomInInstantaneoPorTabla()
	{
		if (m_pCamaraZoomOut != null || m_pCamaraZoomIn != null)
		{
			return;
		}
		float fZoomActual = GetZoom();
		float fZoomFinal = fZoomActual;
		float fMinZoomTablaZoom = TablaZoomValidos.GetZoomFromTablaZoomValidoByIndice(TablaZoomValidos.GetNumElemTablaZoomValido() - 1);
		float fMaxZoomTablaZoom = TablaZoomValidos.GetZoomFromTablaZoomValidoByIndice(0);
		bool bEncontrado = false;
		if (fZoomActual > fMaxZoomTablaZoom)
		{
			fZoomFinal = fMaxZoomTablaZoom;
			bEncontrado = true;
		}
		if (fZoomActual < fMinZoomTablaZoom)
		{
			fZoomFinal = fMinZoomTablaZoom;
			bEncontrado = true;
		}
		if (!bEncontrado)
		{
			int iIndice = TablaZoomValidos.GetIndiceZoomInMayorQue(fZoomActual);
			if (iIndice != -1)
			{
				fZoomFinal = TablaZoomValidos.GetZoomFromTablaZoomValidoByIndice(iIndice);
			}
		}
		UserZoom(fZoomFinal);
	}

	/// <summary>
	/// Builds the whole render-flag word for the visor, replacing earlier flags. Scenery levels 0
	/// to 3 and visual levels 0, 4, 8 and 12 share the low four bits without overlap; the rest are
	/// single bits. Example: both HIGH, a parent window, no motion blur, scenery trace and a forced
	/// draw give 3|12|16|256 = 287.
	/// </summary>
	public void PreCalculaOpcionesDePintado()
	{
		int iScenaryLevel = 3;
		int iVisualLevel = 12;
		int uiFlagRenderMotionBlur = 0;
		int uiFlagNoCentrarSinImportarNada = 0;
		int uiFlagForceDraw = 0;
		int uiFlagRenderActivaRenderTrazaEscenario = 0;
		int uiFlagRenderActivaRenderTrazaVisual = 0;
		int uiFlagRenderActivaRenderTrazaHuesos = 0;
		int uiFlagForceDrawAlways = 0;
		if (m_Gmb.DibujarConMotionBlur())
		{
			uiFlagRenderMotionBlur = 4096;
		}
		if (m_bTrazaRenderScenary)
		{
			uiFlagRenderActivaRenderTrazaEscenario = 16;
		}
		if (m_bTrazaRenderVisuals)
		{
			uiFlagRenderActivaRenderTrazaVisual = 32;
		}
		if (m_bTrazaRenderHuesos)
		{
			uiFlagRenderActivaRenderTrazaHuesos = 64;
		}
		if (GetPadre() == null)
		{
			uiFlagNoCentrarSinImportarNada = 65536;
		}
		CGestorVentanasVisor.TTipoVisualizacion EscenarioTVis = m_pGestorVentanasVisor.GetTipoVisualizacionScenery();
		iScenaryLevel = EscenarioTVis switch
		{
			CGestorVentanasVisor.TTipoVisualizacion.HIGH => 3, 
			CGestorVentanasVisor.TTipoVisualizacion.MED => 2, 
			CGestorVentanasVisor.TTipoVisualizacion.LOW => 1, 
			CGestorVentanasVisor.TTipoVisualizacion.VERYLOW => 0, 
			_ => iScenaryLevel, 
		};
		switch (m_pGestorVentanasVisor.GetTipoVisualizacionVisual())
		{
		case CGestorVentanasVisor.TTipoVisualizacion.HIGH:
			iVisualLevel = 12;
			break;
		case CGestorVentanasVisor.TTipoVisualizacion.MED:
			iVisualLevel = 8;
			break;
		case CGestorVentanasVisor.TTipoVisualizacion.LOW:
			iVisualLevel = 4;
			break;
		case CGestorVentanasVisor.TTipoVisualizacion.VERYLOW:
			iVisualLevel = 0;
			break;
		}
		if (m_bForceDraw || m_pGestorVentanasVisor.GetForceDrawAlways())
		{
			uiFlagForceDraw = 256;
		}
		// Low resolution drops both levels to 0 and adds bit 8192.
		if (m_bPuedoPintarEnBajaResolucion)
		{
			iScenaryLevel = 0;
			iVisualLevel = 0;
			uiFlagForceDrawAlways = 8192;
		}
		// A level change forces a redraw so the new detail shows.
		if (m_iRenderScenaryLevelOld != iScenaryLevel)
		{
			uiFlagForceDraw = 256;
		}
		if (m_iRenderVisualLevelOld != iVisualLevel)
		{
			uiFlagForceDraw = 256;
		}
		m_iRenderScenaryLevelOld = iScenaryLevel;
		m_iRenderVisualLevelOld = iVisualLevel;
		if (m_pVisorMundo != null)
		{
			m_pVisorMundo.SetRenderFlags((uint)(uiFlagRenderMotionBlur | uiFlagRenderActivaRenderTrazaEscenario | uiFlagRenderActivaRenderTrazaVisual | uiFlagRenderActivaRenderTrazaHuesos | uiFlagNoCentrarSinImportarNada | iScenaryLevel | iVisualLevel | uiFlagForceDraw | uiFlagForceDrawAlways));
		}
	}

	/// <summary>
	/// Recomputes the flags, then makes sure the scenario's graphics are loaded.
	/// </summary>
	public void ObligaForceDrawAhora()
	{
		PreCalculaOpcionesDePintado();
		if (m_pVisorMundo != null)
		{
			m_pDesEmv.CargaDatosGraficosSiNoEstan();
		}
	}

	/// <summary>
	/// Drops the timed cameras and reapplies the saved mission position.
	/// </summary>
	public void PrimerRunDespuesDelBriefing()
	{
		if (IsOk())
		{
			ReseteaCamaras();
			PonerUltimasPosGrabadas();
		}
	}

	/// <summary>
	/// Turns the cursor from window into visor pixels, clamped into the visor; a visor not at x 0
	/// also goes through PipManager's adjustment.
	/// </summary>
	public void CalculaDescripcionPosicionCursorVisor(TDescPosicionCursor pDescripcionPosicionCursor, int xCursorWindows, int yCursorWindows)
	{
		// Example: window x 250 with the visor at x 200 and width 400 gives 50; window x 700
		// clamps to 400.
		int xVisor = math.clamp(xCursorWindows - m_RectVisorMundo.x, 0, m_RectVisorMundo.w);
		int yVisor = math.clamp(yCursorWindows - m_RectVisorMundo.y, 0, m_RectVisorMundo.h);
		if (m_RectVisorMundo.x != 0)
		{
			PipManager.GetPipMouseRect(ref m_RectVisorMundo, ref xVisor, ref yVisor);
		}
		CalculaDescripcionPosicionCursor(pDescripcionPosicionCursor, xVisor, yVisor);
	}

	/// <summary>
	/// Map point only: clamp and convert, without the PipManager step.
	/// </summary>
	public void CalculaDescripcionPosicionCursorVisor(ref TVector2 Mapa, int xCursorWindows, int yCursorWindows)
	{
		int xVisor = math.clamp(xCursorWindows - m_RectVisorMundo.x, 0, m_RectVisorMundo.w);
		int yVisor = math.clamp(yCursorWindows - m_RectVisorMundo.y, 0, m_RectVisorMundo.h);
		m_pVisorMundo.VisorAMapa(ref Mapa, new TVectorI2(xVisor, yVisor));
	}

	/// <summary>
	/// Box selection. A bicho counts when it is in this scenario or one drawn in it, is selectable
	/// (cursor flag 1, or flag 64 with Misc approving it as a script ally), and its zone meets the
	/// box. Candidates from an additional scenario must also fall inside its polygon. The result
	/// goes to MultiSeleccionaListaBichos, and the temporary list is emptied.
	/// </summary>
	public void CompruebaBichosDentroDeRectanguloDeSeleccion(TRect RectSeleccion)
	{
		CSupraInterfaz SupraInter = Globals.g_pJuego.GetSupraInterfaz();
		CLinkedListPtr<CBicho> ListaBichosSeleccionados = new CLinkedListPtr<CBicho>();
		for (LinkedListNode<CBicho> nodoPref = Globals.g_pMundo.GetListaBichosSelecPref().realList.First; nodoPref != null; nodoPref = nodoPref.Next)
		{
			CBicho pBichoSinaptico = null;
			CBicho bichoPref = nodoPref.Value;
			// The additional-scenario lookup runs before the null check on bichoPref.
			CPolygon2 pAdicional = PerteneceAAlgunEscenarioAdicional(m_pDesEmv, bichoPref.m_nEscenario, (int)m_uiCamaraEscenarioVisualActual);
			if (bichoPref == null || (bichoPref.m_nEscenario != GetEscenario() && pAdicional == null))
			{
				continue;
			}
			bool bAliadoScriptSeleccionable = false;
			if (bichoPref.GetFlagsCursor().IsSet(64u) && Misc.CompruebaAliadoScriptEsSeleccionable(bichoPref))
			{
				bAliadoScriptSeleccionable = true;
			}
			// A directly selectable bicho needs only its zone in the box.
			if (bAliadoScriptSeleccionable || bichoPref.GetFlagsCursor().IsSet(1u))
			{
				if (bichoPref.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), RectSeleccion))
				{
					pBichoSinaptico = bichoPref;
				}
			}
			else if (bichoPref.GetTipoBicho() == TipoBicho.TPB_VEHICULO && bichoPref.GetHabitaculo() != null && bichoPref.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), RectSeleccion))
			{
				// A vehicle that is not itself selectable passes selection to its driver when
				// controllable with flag 1, or, when it has no driver, to the next passenger from
				// the supra-interface.
				TPasajero tPasajero = bichoPref.GetHabitaculo().GetpConductor();
				if (tPasajero != null)
				{
					CBicho auxiConductor = tPasajero.pBicho;
					if (auxiConductor != null && Globals.g_pInfoJuegoParticular.PuedoControlarAli(auxiConductor.GetToken()) && auxiConductor.GetFlagsCursor().IsSet(1u))
					{
						pBichoSinaptico = auxiConductor;
					}
				}
				else
				{
					CBicho pAux = Globals.g_pJuego.GetSupraInterfaz().GetSiguientePasajeroVehiculo(bichoPref);
					if (pAux != null)
					{
						pBichoSinaptico = pAux;
					}
				}
			}
			// For an additional scenario the candidate must also lie inside that scenario's
			// polygon.
			if (pBichoSinaptico != null)
			{
				if (pAdicional == null)
				{
					ListaBichosSeleccionados.Inserta(pBichoSinaptico);
				}
				else if (pBichoSinaptico.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), RectSeleccion, pAdicional))
				{
					ListaBichosSeleccionados.Inserta(pBichoSinaptico);
				}
			}
		}
		// The selectable list also accepts a bicho from another scenario whose dummy lies in the
		// box, as checked by EsSeleccionableBichoPorDummy.
		for (LinkedListNode<CBicho> nodoSel = Globals.g_pMundo.GetListaBichosSeleccionables().realList.First; nodoSel != null; nodoSel = nodoSel.Next)
		{
			CBicho pBichoSinaptico = null;
			CBicho bichoSel = nodoSel.Value;
			CPolygon2 pAdicional = PerteneceAAlgunEscenarioAdicional(m_pDesEmv, bichoSel.m_nEscenario, (int)m_uiCamaraEscenarioVisualActual);
			if (bichoSel == null)
			{
				continue;
			}
			if (bichoSel.m_nEscenario != GetEscenario() && pAdicional == null)
			{
				if (bichoSel.GetDummy() != null && EsSeleccionableBichoPorDummy(bichoSel, RectSeleccion))
				{
					pBichoSinaptico = bichoSel;
				}
			}
			else
			{
				bool bAliadoScriptSeleccionable = false;
				if (bichoSel.GetFlagsCursor().IsSet(64u) && Misc.CompruebaAliadoScriptEsSeleccionable(bichoSel))
				{
					bAliadoScriptSeleccionable = true;
				}
				if (bAliadoScriptSeleccionable || bichoSel.GetFlagsCursor().IsSet(1u))
				{
					if (bichoSel.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), RectSeleccion))
					{
						pBichoSinaptico = bichoSel;
					}
				}
				else if (bichoSel.GetTipoBicho() == TipoBicho.TPB_VEHICULO && bichoSel.GetHabitaculo() != null && bichoSel.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), RectSeleccion))
				{
					TPasajero tPasajero = bichoSel.GetHabitaculo().GetpConductor();
					if (tPasajero != null)
					{
						CBicho auxiConductor = tPasajero.pBicho;
						if (auxiConductor != null && Globals.g_pInfoJuegoParticular.PuedoControlarAli(auxiConductor.GetToken()) && auxiConductor.GetFlagsCursor().IsSet(1u))
						{
							pBichoSinaptico = auxiConductor;
						}
					}
					else
					{
						CBicho pAux = Globals.g_pJuego.GetSupraInterfaz().GetSiguientePasajeroVehiculo(bichoSel);
						if (pAux != null)
						{
							pBichoSinaptico = pAux;
						}
					}
				}
			}
			if (pBichoSinaptico != null)
			{
				if (pAdicional == null)
				{
					ListaBichosSeleccionados.Inserta(pBichoSinaptico);
				}
				else if (pBichoSinaptico.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), RectSeleccion, pAdicional))
				{
					ListaBichosSeleccionados.Inserta(pBichoSinaptico);
				}
			}
		}
		if (ListaBichosSeleccionados.Cuenta() != 0)
		{
			if (SupraInter != null)
			{
				SupraInter.MultiSeleccionaListaBichos(ListaBichosSeleccionados);
			}
			m_CBicho_Iter.Set(ListaBichosSeleccionados);
			while (!m_CBicho_Iter.IsAtEnd)
			{
				m_CBicho_Iter.BorraAct();
			}
			m_CBicho_Iter.End();
		}
	}

	public CDescEscenario.TInfoAnguloCamaras[] GetTablaAnguloCamaras()
	{
		if (m_pDesEmv == null)
		{
			return null;
		}
		return m_pDesEmv.GetTablaAnguloCamaras();
	}

	public void SetPonerBotonesVentanaDramatica(bool bPoner)
	{
		m_bPonerBotonesVentanaDramatica = bPoner;
	}

	/// <summary>
	/// Re-runs SetEscenario on the current scenario with the remembered position read before the
	/// call, keeping the present camera, angles and zoom, so limits and transformation are rebuilt.
	/// </summary>
	public void EjecutarCambiosQuateno()
	{
		if (m_nEscenario != -1)
		{
			TUltimaPosicionEnEscenario infoAPonerAux = new TUltimaPosicionEnEscenario();
			GetUltimaPosicionEnEscenario(m_nEscenario, infoAPonerAux);
			SetEscenario(m_nEscenario, infoAPonerAux.Pos, (int)m_uiCamaraEscenarioVisualActual, m_pVisorMundo.GetInclinacion().GetGrados(), m_pVisorMundo.GetGiro().GetGrados(), m_pCtrlLimites.GetZoom());
		}
	}

	/// <summary>
	/// Bit 2 of m_RenderOpts; bit 4 is the dynamic-objects option.
	/// </summary>
	public void SetRenderOpts_DrawFondo(bool bDraw)
	{
		if (bDraw)
		{
			m_RenderOpts.AddFlags(2u);
		}
		else
		{
			m_RenderOpts.SubFlags(2u);
		}
	}

	public void SetRenderOpts_DrawDinamicos(bool bDraw)
	{
		if (bDraw)
		{
			m_RenderOpts.AddFlags(4u);
		}
		else
		{
			m_RenderOpts.SubFlags(4u);
		}
	}

	public void SwitchRenderOpts_DrawFondo()
	{
		SetRenderOpts_DrawFondo(!m_RenderOpts.Test(2u));
	}

	public void SwitchRenderOpts_DrawDinamicos()
	{
		SetRenderOpts_DrawDinamicos(!m_RenderOpts.Test(4u));
	}

	public bool GetRenderOpts_DrawFondo()
	{
		return m_RenderOpts.Test(2u);
	}

	public bool GetRenderOpts_DrawDinamicos()
	{
		return m_RenderOpts.Test(4u);
	}

	public void SetRenderOpts_Persp(bool bPersp)
	{
		m_RenderOpts.SetPersp(bPersp);
	}

	public void SetRenderOpts_PosPersp(TVector3 PosPersp)
	{
		m_RenderOpts.SetPosPersp(PosPersp);
	}

	/// <summary>
	/// Drops the timed cameras and resets the motion-blur helper; dropping the movement camera also
	/// hides the camera button and stops following.
	/// </summary>
	public void ReseteaCamaras(bool bDestruirCamaraMovimientoVisor = true)
	{
		DestrulleCamaraGiroVisor();
		DestrulleCamaraMovimientoVisor();
		m_pCamaraZoomOut = null;
		m_pCamaraZoomIn = null;
		m_Gmb.Reset();
	}

	/// <summary>
	/// Ends the plain selection box only and releases any mouse capture.
	/// </summary>
	public void CancelarMultiSeleccionSiActiva()
	{
		m_bSeleccionRecuadroMultiSeleccion = false;
		if (m_pGestor != null)
		{
			m_pGestor.SueltaCapturaRaton();
		}
	}

	/// <summary>
	/// Jumps to a world point at the present zoom, waiting for the background before drawing.
	/// </summary>
	public void CentrarEnMundo(TVector3 vCentro)
	{
		SetEsperarFondoDisponible(bEsperar: true);
		SetModificadoManualMente(bModificadoManualMente: true);
		ReseteaCentroDeRotacion();
		Goto(vCentro, GetZoom());
	}

	public void Gira(TAngulo Giro, TAngulo Inclinacion, TVector3 vCenterMundo, float fZoom)
	{
		m_pCtrlLimites.Gira(Giro, Inclinacion, vCenterMundo, fZoom);
		m_bForceDraw = true;
	}

	/// <summary>
	/// 3D can draw at once; 2D waits for its background only when m_bEsperarFondoDisponible is set;
	/// a view of neither type does not draw.
	/// </summary>
	public bool SePuedePintarElVisorMundo()
	{
		if (!Is3D())
		{
			return Is2D() && (m_pVisorMundo.IsDrawAviable() || !m_bEsperarFondoDisponible);
		}
		return true;
	}

	/// <summary>
	/// Picks the neighbouring camera angle from the scenario's table. Angles are moved into 0 to
	/// 360, and fDif is the current angle minus the camera's, wrapped the same way. An exact match
	/// steps to the next or previous entry with wrap. Example: cameras 0, 90, 180, 270 and current
	/// 100 give differences 100, 10, 280, 190, so left picks 90 and right picks 180.
	/// </summary>
	public void GetGiroEInclinacionCamaraMasCercana(bool bALaDerecha, ref TAngulo pGiro, ref TAngulo pInclinacion)
	{
		CDescEscenario.TInfoAnguloCamaras[] pInfoAngCam = null;
		int iNumCamaras = GetNumAnguloCamaras();
		if (iNumCamaras != 0)
		{
			pInfoAngCam = GetTablaAnguloCamaras();
		}
		TAngulo CurrentGiro = GetGiro();
		if (pInfoAngCam == null)
		{
			pGiro = CurrentGiro;
			pInclinacion = GetInclinacion();
			return;
		}
		float fAngActual = CurrentGiro.GetGrados();
		if (fAngActual < 0f)
		{
			fAngActual += 360f;
		}
		bool bEncontrado = false;
		int iAngulo = 0;
		float fMenorDif = 360f;
		float fMayorDif = -360f;
		// The loop stops at an exact match.
		for (int iCam = 0; iCam < iNumCamaras && !bEncontrado; iCam++)
		{
			float fAngCam = pInfoAngCam[iCam].fAngulo;
			if (fAngCam < 0f)
			{
				fAngCam += 360f;
			}
			float fDif = fAngActual - fAngCam;
			if (fDif < 0f)
			{
				fDif += 360f;
			}
			if (fDif == 0f)
			{
				if (bALaDerecha)
				{
					iAngulo = iCam + 1;
				}
				else
				{
					iAngulo = iCam - 1;
				}
				if (iAngulo >= iNumCamaras)
				{
					iAngulo = 0;
				}
				else if (iAngulo < 0)
				{
					iAngulo = iNumCamaras - 1;
				}
				bEncontrado = true;
				continue;
			}
			// Left keeps the smallest difference, the camera closest below the current angle;
			// right keeps the largest, the one closest above it.
			if (!bALaDerecha)
			{
				if (fDif < fMenorDif)
				{
					fMenorDif = fDif;
					iAngulo = iCam;
				}
			}
			else if (fDif > fMayorDif)
			{
				fMayorDif = fDif;
				iAngulo = iCam;
			}
		}
		// The table is non-null here; the current view was kept above when it was missing.
		pGiro = TAngulo.MakeAnguloGrados(pInfoAngCam[iAngulo].fAngulo);
		pInclinacion = TAngulo.MakeAnguloGrados(pInfoAngCam[iAngulo].fInclinacion);
	}

	/// <summary>
	/// Selection test through the bicho's dummy: the dummy's scenario must be this one or an
	/// additional one, the bicho must pass the cursor-flag rule, and the dummy's zone must meet the
	/// box.
	/// </summary>
	public bool EsSeleccionableBichoPorDummy(CBicho pBicho, TRect RectSeleccion)
	{
		bool bRes = false;
		CPolygon2 pAdicional = PerteneceAAlgunEscenarioAdicional(m_pDesEmv, pBicho.GetDummy().GetEscenario(), (int)m_uiCamaraEscenarioVisualActual);
		if (pBicho.GetDummy().GetEscenario() == GetEscenario() || pAdicional != null)
		{
			bool bAliadoScriptSeleccionable = false;
			if (pBicho.GetFlagsCursor().IsSet(64u) && Misc.CompruebaAliadoScriptEsSeleccionable(pBicho))
			{
				bAliadoScriptSeleccionable = true;
			}
			if ((bAliadoScriptSeleccionable || pBicho.GetFlagsCursor().IsSet(1u)) && pBicho.GetDummy().GetZonaSeleccion() != null && pBicho.GetDummy().GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), RectSeleccion))
			{
				bRes = true;
			}
		}
		return bRes;
	}

	/// <summary>
	/// Updates the entry for a scenario, or appends one when none exists.
	/// </summary>
	public void ApuntaUltimaPosicionEnEscenario(int nEscenario, TVector3 vCenter, int iCamara, float fInclinacion, float fAngulo, float fZoom)
	{
		bool bEncontrado = false;
		for (LinkedListNode<TUltimaPosicionEnEscenario> nodoPos = m_ListaUltimasPosicionEnEscenario.realList.First; nodoPos != null && !bEncontrado; nodoPos = nodoPos.Next)
		{
			TUltimaPosicionEnEscenario ultimaPos = nodoPos.Value;
			if (ultimaPos.iEscenario == nEscenario)
			{
				ultimaPos.Pos = vCenter;
				ultimaPos.iCamara = iCamara;
				ultimaPos.fInclinacion = fInclinacion;
				ultimaPos.fAngulo = fAngulo;
				ultimaPos.fZoom = fZoom;
				bEncontrado = true;
			}
		}
		if (!bEncontrado)
		{
			TUltimaPosicionEnEscenario Info = new TUltimaPosicionEnEscenario();
			Info.iEscenario = nEscenario;
			Info.Pos = vCenter;
			Info.iCamara = iCamara;
			Info.fInclinacion = fInclinacion;
			Info.fAngulo = fAngulo;
			Info.fZoom = fZoom;
			m_ListaUltimasPosicionEnEscenario.Inserta(Info);
		}
	}

	/// <summary>
	/// Also hides the camera button, resets the rotation centre and ends following, so callers that
	/// drop the camera through here get a consistent state.
	/// </summary>
	public void DestrulleCamaraMovimientoVisor()
	{
		m_pCamaraMovimientoVisor = null;
		EscondeCamaraVisor();
		ReseteaCentroDeRotacion();
		m_bSiguiendoABicho = false;
	}

	/// <summary>
	/// Describes what lies under a visor pixel (map and world point, sector, wall, area, bicho and
	/// dummy) and caches the result. Without a logical mouse pointer the description is marked
	/// invalid and nothing else happens.
	/// </summary>
	public void CalculaDescripcionPosicionCursor(TDescPosicionCursor pDescripcionPosicionCursor, int xVisor, int yVisor)
	{
		if (!Globals.g_pJuego.GetHayPunteroRatonLogicamenteHablando())
		{
			pDescripcionPosicionCursor.SetInvalida();
		}
		if (m_pVisorMundo == null || !Globals.g_pJuego.GetHayPunteroRatonLogicamenteHablando())
		{
			return;
		}
		int iEscenarioReal = -1;
		TVectorI2 v2Position = default(TVectorI2);
		CSupraInterfaz SupraInter = Globals.g_pJuego.GetSupraInterfaz();
		CTransformacionMundo TransMundo = m_pVisorMundo.GetTransformacionMundo();
		// The cached copy loses its bicho and dummy so a cache hit starts without them; they are
		// searched again below.
		m_LastDescPosCursor.pBichoBajoCursor = null;
		m_LastDescPosCursor.pDummyBajoCursor = null;
		// Cache hit: the same pixel, scenario and viewer with a valid transformation reuse the
		// map, world and area results.
		if (xVisor == m_LastPosCalcDescPosCursor.x && yVisor == m_LastPosCalcDescPosCursor.y && m_LastDescPosCursor.pTransMundo != null && m_LastDescPosCursor.iEsc == m_nEscenario && m_LastDescPosCursor.IdVVM == m_IdVVM)
		{
			pDescripcionPosicionCursor.CopyFrom(m_LastDescPosCursor);
			iEscenarioReal = GetEscenarioRealDelPunto(pDescripcionPosicionCursor.PosMapa);
			v2Position.x = (int)pDescripcionPosicionCursor.PosMapa.x;
			v2Position.y = (int)pDescripcionPosicionCursor.PosMapa.y;
		}
		else
		{
			m_pVisorMundo.VisorAMapa(ref pDescripcionPosicionCursor.PosMapa, new TVectorI2(xVisor, yVisor));
			pDescripcionPosicionCursor.pTransMundo = m_pVisorMundo.GetTransformacionMundo();
			pDescripcionPosicionCursor.PosMundo = TVector3.Zero;
			pDescripcionPosicionCursor.pSector = null;
			pDescripcionPosicionCursor.pPared = null;
			pDescripcionPosicionCursor.iEsc = m_nEscenario;
			pDescripcionPosicionCursor.IdVVM = m_IdVVM;
			iEscenarioReal = GetEscenarioRealDelPunto(pDescripcionPosicionCursor.PosMapa);
			// For map index 5, points in real scenarios 20 and 21 are remapped with the visor y
			// moved down by 5 and 10 pixels.
			if (MapData.Instance().GetMapIndex() == 5)
			{
				if (iEscenarioReal == 20)
				{
					yVisor += 5;
					m_pVisorMundo.VisorAMapa(ref pDescripcionPosicionCursor.PosMapa, new TVectorI2(xVisor, yVisor));
				}
				else if (iEscenarioReal == 21)
				{
					yVisor += 10;
					m_pVisorMundo.VisorAMapa(ref pDescripcionPosicionCursor.PosMapa, new TVectorI2(xVisor, yVisor));
				}
			}
			CMundoSectores mundoSectores = Globals.g_pMundo.GetMundoSectores();
			if (mundoSectores != null && m_nEscenario < (int)mundoSectores.GetNumMapas())
			{
				CMapa mapaAux = mundoSectores.GetMapa((uint)iEscenarioReal);
				if (mapaAux != null)
				{
					// A nearly flat view (inclination tangent at most 1e-5) cannot cast onto the
					// map, so the world point stays at the origin.
					if (Math.Abs(TransMundo.GetTanInclinacion()) > 1E-05f)
					{
						TSector pAuxSector = null;
						TVector3 vResultAux = new TVector3();
						if (mapaAux.CalcPosCursorMundo(pDescripcionPosicionCursor.PosMapa, TransMundo, ref pAuxSector, ref vResultAux, ref pDescripcionPosicionCursor.pPared, ref pDescripcionPosicionCursor.fZChoquePared))
						{
							pDescripcionPosicionCursor.PosMundo = vResultAux;
							pDescripcionPosicionCursor.pSector = pAuxSector;
						}
						else
						{
							pDescripcionPosicionCursor.PosMundo = TVector3.Zero;
							pDescripcionPosicionCursor.pSector = null;
						}
					}
					else
					{
						pDescripcionPosicionCursor.PosMundo = TVector3.Zero;
						pDescripcionPosicionCursor.pSector = null;
					}
				}
			}
			v2Position.x = (int)pDescripcionPosicionCursor.PosMapa.x;
			v2Position.y = (int)pDescripcionPosicionCursor.PosMapa.y;
			pDescripcionPosicionCursor.pBichoBajoCursor = null;
			pDescripcionPosicionCursor.pAreaBajoCursor = null;
			pDescripcionPosicionCursor.pDummyBajoCursor = null;
			if (SupraInter != null && SupraInter.IsOk())
			{
				TVector3 vMenorZAux = TVector3.Zero;
				// Among sensitive areas containing the point, the one with the smallest projected
				// depth wins; the first one found is taken even if its 3D point failed.
				for (LinkedListNode<CArea> nodoArea = Globals.g_pMundo.GetListaAreas().realList.First; nodoArea != null; nodoArea = nodoArea.Next)
				{
					CArea area = nodoArea.Value;
					if (area != null && area.GetEscenario() == iEscenarioReal && area.ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), v2Position) && SupraInter != null && SupraInter.CompruebaCursorEsSensibleAArea(area))
					{
						TVector3 vPunto3D = default(TVector3);
						bool bGood = area.CalcPoint3D(pDescripcionPosicionCursor.PosMapa, TransMundo, ref vPunto3D);
						TVector3 vAux = default(TVector3);
						TransMundo.MundoAMapa3D(ref vAux, vPunto3D);
						if (pDescripcionPosicionCursor.pAreaBajoCursor != null)
						{
							if (bGood && vMenorZAux.z > vAux.z)
							{
								pDescripcionPosicionCursor.pAreaBajoCursor = area;
								vMenorZAux = vAux;
							}
						}
						else
						{
							pDescripcionPosicionCursor.pAreaBajoCursor = area;
							vMenorZAux = vAux;
						}
					}
				}
			}
		}
		// Bichos: the priority list is searched first and the selectable list only if it found
		// none; the smaller map-space depth wins.
		TVector3 vMenorZ = TVector3.Zero;
		pDescripcionPosicionCursor.pBichoBajoCursor = null;
		if (SupraInter != null)
		{
			for (LinkedListNode<CBicho> nodoPref = Globals.g_pMundo.GetListaBichosSelecPref().realList.First; nodoPref != null; nodoPref = nodoPref.Next)
			{
				CBicho bichoPref = nodoPref.Value;
				if (bichoPref != null && bichoPref.m_nEscenario == iEscenarioReal && bichoPref.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), v2Position) && SupraInter.CompruebaCursorEsSensibleABicho(bichoPref))
				{
					TVector3 vPosMapa = default(TVector3);
					TransMundo.MundoAMapa3D(ref vPosMapa, bichoPref.GetPos());
					if (pDescripcionPosicionCursor.pBichoBajoCursor != null)
					{
						if (vMenorZ.z > vPosMapa.z)
						{
							pDescripcionPosicionCursor.pBichoBajoCursor = bichoPref;
							vMenorZ = vPosMapa;
						}
					}
					else
					{
						pDescripcionPosicionCursor.pBichoBajoCursor = bichoPref;
						vMenorZ = vPosMapa;
					}
				}
			}
			if (pDescripcionPosicionCursor.pBichoBajoCursor == null)
			{
				for (LinkedListNode<CBicho> nodoSel = Globals.g_pMundo.GetListaBichosSeleccionables().realList.First; nodoSel != null; nodoSel = nodoSel.Next)
				{
					CBicho bichoSel = nodoSel.Value;
					if (bichoSel != null && bichoSel.m_nEscenario == iEscenarioReal && bichoSel.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), v2Position) && SupraInter.CompruebaCursorEsSensibleABicho(bichoSel))
					{
						TVector3 vPosMapa = default(TVector3);
						TransMundo.MundoAMapa3D(ref vPosMapa, bichoSel.GetPos());
						if (pDescripcionPosicionCursor.pBichoBajoCursor != null)
						{
							if (vMenorZ.z > vPosMapa.z)
							{
								pDescripcionPosicionCursor.pBichoBajoCursor = bichoSel;
								vMenorZ = vPosMapa;
							}
						}
						else
						{
							pDescripcionPosicionCursor.pBichoBajoCursor = bichoSel;
							vMenorZ = vPosMapa;
						}
					}
				}
			}
			TVector3 vPosAux = TVector3.Zero;
			pDescripcionPosicionCursor.pDummyBajoCursor = null;
			// Dummies of the current scenario: the loop stops at the first sensitive match.
			for (LinkedListNode<CDummy> nodoDummy = Globals.g_pMundo.GetListaDummysSeleccionables().realList.First; nodoDummy != null && pDescripcionPosicionCursor.pDummyBajoCursor == null; nodoDummy = nodoDummy.Next)
			{
				CDummy dummy = nodoDummy.Value;
				if (dummy != null && dummy.GetBicho() != null && dummy.GetSector() != null && dummy.GetSector().GetIndiceEscenario() == m_nEscenario && dummy.GetZonaSeleccion().ContieneAlPunto(m_pVisorMundo.GetTransformacionMundo(), v2Position) && SupraInter.CompruebaCursorEsSensibleABicho(dummy.GetBicho()))
				{
					TVector3 vPosMapa = default(TVector3);
					TransMundo.MundoAMapa3D(ref vPosMapa, dummy.GetPos());
					if (pDescripcionPosicionCursor.pDummyBajoCursor != null)
					{
						if (vPosAux.z > vPosMapa.z)
						{
							pDescripcionPosicionCursor.pDummyBajoCursor = dummy;
							vPosAux = vPosMapa;
						}
					}
					else
					{
						pDescripcionPosicionCursor.pDummyBajoCursor = dummy;
						vPosAux = vPosMapa;
					}
				}
			}
		}
		// The pixel and description become the cache for the next call.
		m_LastPosCalcDescPosCursor.x = xVisor;
		m_LastPosCalcDescPosCursor.y = yVisor;
		m_LastDescPosCursor.CopyFrom(pDescripcionPosicionCursor);
	}

	public void DrawTrazas(CRenderContext prcClient)
	{
	}

	/// <summary>
	/// Integrates manual scroll once per frame. Velocity adds acceleration and is clamped to the
	/// cap; without acceleration and with braking allowed it halves, snapping to 0 under 0.1.
	/// Example: from 30 it falls 15, 7.5, 3.75, 1.875, 0.94, 0.47, 0.23, 0.12, then 0.06, which
	/// snaps to 0. Acceleration is cleared and the controller runs; the return says whether the
	/// view moved.
	/// </summary>
	public bool ScrollRun()
	{
		bool bYaNoEstoyEnElMismoSitio = false;
		// Accelerations under 0.1 count as none, which lets braking start.
		if (Math.Abs(m_Acc.x) < 0.1f)
		{
			m_Acc.x = 0f;
		}
		if (Math.Abs(m_Acc.y) < 0.1f)
		{
			m_Acc.y = 0f;
		}
		if (m_Acc.x != 0f)
		{
			m_Vel.x += m_Acc.x;
			if (m_Vel.x > m_fMaxVel)
			{
				m_Vel.x = m_fMaxVel;
			}
			else if (m_Vel.x < 0f - m_fMaxVel)
			{
				m_Vel.x = 0f - m_fMaxVel;
			}
		}
		if (m_Acc.x == 0f && m_bSePuedeFrenarScroll)
		{
			m_Vel.x *= 0.5f;
			if (m_Vel.x < 0.1f && m_Vel.x > -0.1f)
			{
				m_Vel.x = 0f;
			}
		}
		if (m_Acc.y != 0f)
		{
			m_Vel.y += m_Acc.y;
			if (m_Vel.y > m_fMaxVel)
			{
				m_Vel.y = m_fMaxVel;
			}
			else if (m_Vel.y < 0f - m_fMaxVel)
			{
				m_Vel.y = 0f - m_fMaxVel;
			}
		}
		if (m_Acc.y == 0f && m_bSePuedeFrenarScroll)
		{
			m_Vel.y *= 0.5f;
			if (m_Vel.y < 0.1f && m_Vel.y > -0.1f)
			{
				m_Vel.y = 0f;
			}
		}
		// Remaining velocity moves the view through HazScroll, which applies the scroll lock.
		if (m_Vel.x != 0f || m_Vel.y != 0f)
		{
			HazScroll(m_Vel);
			bYaNoEstoyEnElMismoSitio = true;
			// Manual scroll keeps the movement camera idle for a while.
			if (m_pCamaraMovimientoVisor != null)
			{
				m_pCamaraMovimientoVisor.MantenteInactivaDuranteUnRato();
			}
		}
		m_Acc.x = 0f;
		m_Acc.y = 0f;
		m_pCtrlLimites.Run();
		return bYaNoEstoyEnElMismoSitio;
	}

	public void DrawMarco(CRenderContext prc, uint Color)
	{
	}

	/// <summary>
	/// Resets the viewer to its start values: camera 1, speed cap 16, margins locked, background
	/// drawn, a forced redraw, the cursor cache at -1,-1, a fresh lock object and an unset rotation
	/// centre.
	/// </summary>
	public void BorraVars()
	{
		m_bEstoyEnRun = false;
		m_uUltimoEscenarioVisitado = 0u;
		m_pCtrlLimites = null;
		m_pVisorMundo = null;
		m_pGestorVentanasVisor = null;
		m_bSeleccionado = false;
		m_uiCamaraEscenarioVisualActual = 1u;
		m_iUltimaCamaraEnEscenarioExterior = -1;
		m_tUltimoGiroEnEscenario2D.SetGrados(0f);
		GlobalMembers.SetRect(ref m_RectVisorMundo, 0, 0, 0, 0);
		m_fMaxVel = 16f;
		GlobalMembers.SetVector(ref m_Vel, 0f, 0f);
		GlobalMembers.SetVector(ref m_Acc, 0f, 0f);
		m_nEscenario = 0;
		m_bLockMargenes = true;
		m_bDrawFondo = true;
		m_bTrazaRenderScenary = false;
		m_bTrazaRenderVisuals = false;
		m_bTrazaRenderHuesos = false;
		m_pDesEmv = null;
		m_bFree = false;
		m_bSeleccionRecuadroMultiSeleccion = false;
		m_bSeleccionRecuadroMultiAsesinaBichos = false;
		m_PosInicioSeleccionRecuadro = TVector2.Zero;
		m_PosFinalSeleccionRecuadro = TVector2.Zero;
		m_pCamaraMovimientoVisor = null;
		m_pCamaraGiroVisor = null;
		m_bCursorDentro = false;
		m_LastPosCursorX = 0;
		m_LastPosCursorY = 0;
		m_bModificadoManualMente = false;
		m_pBotonCamaraVisor = null;
		m_pBotonDramaticaClose = null;
		m_pBotonDramaticaPasarActiva = null;
		m_bBotonCamaraVisorVisible = false;
		m_bForceDraw = true;
		m_bMantenerForceDrawProximoRun = false;
		m_iRenderScenaryLevelOld = 0;
		m_iRenderVisualLevelOld = 0;
		m_iMarcoVentana = 0;
		m_bDentroDeLaRutinaDeGirado = false;
		m_pMascaraVisor = null;
		m_bPonerBotonesVentanaDramatica = true;
		m_bUltimoGetCentroRotacionDeseadoConflictivo = false;
		m_pCamaraZoomOut = null;
		m_pCamaraZoomIn = null;
		m_bSePuedeFrenarScroll = true;
		m_bEsperarFondoDisponible = false;
		m_pCamaraAutomatica = null;
		m_bSiguiendoABicho = false;
		m_pBichoPendienteASeguir = null;
		m_bPintarDibujitoCamaraParaBichoPendienteASeguir = false;
		m_bMantenerPuedoPintarEnBajaResolucionProximoRun = false;
		m_bHayBloqueoVisorPostZoomProgresivo = false;
		m_bEnZoomProgresivo = false;
		m_bHacerGiroDespuesDeMovimiento = false;
		m_bDeshabilitada = false;
		m_bDeshabilitarSiguienteVuelta = false;
		m_bInicializarUltimoEscenarioVisitado = true;
		m_LastPosCalcDescPosCursor.x = -1;
		m_LastPosCalcDescPosCursor.y = -1;
		InvalidaDescripcionPosicionCursor();
		// A new lock object clears every lock together with its stored limits.
		m_BloqueoVisor = new TBloqueoVisor();
		ReseteaCentroDeRotacion();
	}

	/// <summary>
	/// Returns the visor to its Emv and drops the cameras, remembered positions, controller and
	/// mask. Buttons still inserted in a window manager stay referenced.
	/// </summary>
	public void LiberaVars()
	{
		if (m_pDesEmv != null && m_pDesEmv.GetEmv() != null && m_pVisorMundo != null)
		{
			m_pDesEmv.GetEmv().BorrarVisor(m_pVisorMundo);
		}
		m_pVisorMundo = null;
		m_pCamaraMovimientoVisor = null;
		m_pCamaraGiroVisor = null;
		EliminaUltimasPosicionesEnEscenarios();
		if (m_pBotonCamaraVisor != null && m_pBotonCamaraVisor.GetGestor() == null)
		{
			m_pBotonCamaraVisor = null;
		}
		if (m_pBotonDramaticaClose != null && m_pBotonDramaticaClose.GetGestor() == null)
		{
			m_pBotonDramaticaClose = null;
		}
		if (m_pBotonDramaticaPasarActiva != null && m_pBotonDramaticaPasarActiva.GetGestor() == null)
		{
			m_pBotonDramaticaPasarActiva = null;
		}
		m_pCtrlLimites = null;
		m_pMascaraVisor = null;
		m_pCamaraAutomatica = null;
	}

	/// <summary>
	/// In 2D, uses a scenario camera whose rotation and inclination match the request in whole
	/// degrees, the last match winning; otherwise sets a free transformation. Example: 45.7 matches
	/// a camera at 45.2, both truncating to 45. Returns whether a camera matched.
	/// </summary>
	public bool SetTransformacionMundo_O_Camara(TAngulo Giro, TAngulo Inclinacion, TVector2 vPivote)
	{
		bool bPintadoComoLasCamarasElRaton = false;
		if (m_pDesEmv != null && m_pDesEmv.GetEmv() != null)
		{
			if (m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO2D)
			{
				float fAng = Giro.GetGrados();
				float fInc = Inclinacion.GetGrados();
				int iNc = (int)m_pDesEmv.GetEmv().GetNumCamaras();
				for (int iCam = 0; iCam < iNc; iCam++)
				{
					CCamaraEscenarioVisual pCamaraActual = m_pDesEmv.GetEmv().GetCamara((uint)iCam);
					if (pCamaraActual != null)
					{
						float fAngCamara = pCamaraActual.GetGiro().GetGrados();
						float fIncCamara = pCamaraActual.GetInclinacion().GetGrados();
						// Truncating to int compares whole degrees only.
						if ((int)fAngCamara == (int)fAng && (int)fIncCamara == (int)fInc)
						{
							if (m_pVisorMundo != null)
							{
								m_pVisorMundo.SetCamara(pCamaraActual);
							}
							bPintadoComoLasCamarasElRaton = true;
						}
					}
				}
			}
			if (!bPintadoComoLasCamarasElRaton && m_pVisorMundo != null)
			{
				m_pVisorMundo.SetTransformacionMundo(Giro, Inclinacion, vPivote);
			}
		}
		return bPintadoComoLasCamarasElRaton;
	}

	/// <summary>
	/// Uses the reusable buffer with its transformation cleared, publishes a valid description to
	/// the visor manager, and updates a box in progress.
	/// </summary>
	public void ActualizaDescPosicionCursor()
	{
		if (m_bCursorDentro)
		{
			m_actualizeDescPos.pTransMundo = null;
			CalculaDescripcionPosicionCursorVisor(m_actualizeDescPos, m_LastPosCursorX, m_LastPosCursorY);
			if (m_actualizeDescPos.EsValida())
			{
				m_pGestorVentanasVisor.SetDescPosicionCursor(m_actualizeDescPos, m_nEscenario);
			}
			if (m_bSeleccionRecuadroMultiSeleccion || m_bSeleccionRecuadroMultiAsesinaBichos)
			{
				CalculaDescripcionPosicionCursorVisor(ref m_PosFinalSeleccionRecuadro, m_LastPosCursorX, m_LastPosCursorY);
			}
		}
	}

	public void DrawCables(CRenderContext prc)
	{
	}

	public void DibujaTramoCable(TVector2 Inicio, TVector2 Final, CRenderContext prc, CTransformacionVisor TransVisor)
	{
	}

	/// <summary>
	/// While a bicho is followed, gives the automatic camera the bicho's position and the current
	/// rotation, inclination, zoom and view centre. If it wants to move, it advances, and its
	/// desired rotation, inclination, zoom and position are applied in that order.
	/// </summary>
	public void MoverConCamaraAutomatica()
	{
		if (m_pCamaraMovimientoVisor != null && m_pCamaraMovimientoVisor.EsUnaCamaraQueSigueAUnBicho())
		{
			CBicho p = m_pCamaraMovimientoVisor.GetBicho();
			float fGiroActual = GetGiro().GetGrados();
			float fIncActual = GetInclinacion().GetGrados();
			float fZoomActual = GetZoom();
			TVector2 v2PivotePantallaYMapa = default(TVector2);
			GetOffsetCenter(ref v2PivotePantallaYMapa);
			m_pCamaraAutomatica.NotificaNuevaPos(p.GetDescPos_INSTANCE(), fGiroActual, fIncActual, fZoomActual, v2PivotePantallaYMapa, GetTransformacionMundo());
			if (m_pCamaraAutomatica.DeseaMover())
			{
				m_pCamaraAutomatica.Avanza(fGiroActual, fIncActual, fZoomActual, v2PivotePantallaYMapa, GetTransformacionMundo());
				Gira(TAngulo.MakeAnguloGrados(m_pCamaraAutomatica.GetGiroDeseado()));
				Gira_Inclina(TAngulo.MakeAnguloGrados(m_pCamaraAutomatica.GetGiroDeseado()), TAngulo.MakeAnguloGrados(m_pCamaraAutomatica.GetIncDeseada()));
				UserZoom(m_pCamaraAutomatica.GetZoomDeseado());
				Goto(m_pCamaraAutomatica.GetPosDeseada(), m_pCamaraAutomatica.GetZoomDeseado());
			}
		}
	}

	/// <summary>
	/// The scenario's base zoom when the preference is on, else 1.
	/// </summary>
	public void SetZoomBase()
	{
		float fZoomBase = 1f;
		if (Globals.g_pPreferencias.GetConZoomGuai())
		{
			fZoomBase = m_pDesEmv.GetZoomBase();
		}
		m_pVisorMundo.SetZoomBase(fZoomBase);
	}

	public void EliminaUltimasPosicionesEnEscenarios()
	{
		m_ListaUltimasPosicionEnEscenario.Vaciar();
	}

	/// <summary>
	/// Scans the entries after the given index for the first zoom level present in the visor,
	/// skipping absent ones. Returns that zoom when the controller says it fits around the rotation
	/// centre, and 1 when it does not fit or none is found.
	/// </summary>
	public float HayZoomOutValidoMenorQueEsteYQueQuepa(int iIndiceTablaZoom)
	{
		float fRes = 1f;
		bool bSalir = false;
		bool bQeueda = true;
		int iNumElem = TablaZoomValidos.GetNumElemTablaZoomValido();
		int iIndiceZRun = iIndiceTablaZoom + 1;
		while (iIndiceZRun < iNumElem && !bSalir && bQeueda)
		{
			int iNivelZRun = TablaZoomValidos.GetNivelZoom(iIndiceZRun);
			if (iNivelZRun >= 0 && m_pVisorMundo.IsZoomPresent((uint)iNivelZRun))
			{
				TVector2 v2PivotePantallaYMapaAux = default(TVector2);
				TVector3 vCenterMundo = default(TVector3);
				GetCentroRotacion(ref vCenterMundo);
				m_pVisorMundo.GetTransformacionMundo().MundoAMapa(ref v2PivotePantallaYMapaAux, vCenterMundo);
				float fZoomtmp = TablaZoomValidos.GetZoomFromTablaZoomValidoByIndice(iIndiceZRun);
				if (m_pCtrlLimites.VasHaPoderPonerEsteZoom(v2PivotePantallaYMapaAux, fZoomtmp))
				{
					bSalir = true;
					fRes = fZoomtmp;
				}
				else
				{
					bQeueda = false;
				}
			}
			iIndiceZRun++;
		}
		return fRes;
	}

	/// <summary>
	/// Applies each recorded lock that is set: a rectangle with non-negative sizes, two positive
	/// zoom bounds, and a rotation mask other than BLGIRO_NULO.
	/// </summary>
	public void ActivaBloqueosSegunParametrosDePostZoomProgresivo()
	{
		if (m_RectBloqueoVisorPostZoomProgresivo.w >= 0 && m_RectBloqueoVisorPostZoomProgresivo.h >= 0)
		{
			BloqueaScroll(m_RectBloqueoVisorPostZoomProgresivo);
		}
		if (m_fZoomMinBloqueoVisorPostZoomProgresivo > 0f && m_fZoomMaxBloqueoVisorPostZoomProgresivo > 0f)
		{
			BloqueaZoom(m_fZoomMinBloqueoVisorPostZoomProgresivo, m_fZoomMaxBloqueoVisorPostZoomProgresivo);
		}
		if (m_GiroBloqueoVisorPostZoomProgresivo != TBloqueoGiro.BLGIRO_NULO)
		{
			BloqueaGiro(m_GiroBloqueoVisorPostZoomProgresivo);
		}
	}

	/// <summary>
	/// Trims a desired move so the view centre stays inside the scroll lock; the move is zero while
	/// a timed zoom has pending locks. Example: centre x 550, right limit 600 and a desired +80
	/// give +50.
	/// </summary>
	public void RecortaVelocidadScrollSegunBloqueo(ref TVector2 pVelNueva, TVector2 pVelDeseada)
	{
		TVector2 v2OffsetActual = default(TVector2);
		GetOffsetCenter(ref v2OffsetActual);
		if (m_bEnZoomProgresivo && m_bHayBloqueoVisorPostZoomProgresivo)
		{
			pVelNueva.x = 0f;
			pVelNueva.y = 0f;
			return;
		}
		pVelNueva = pVelDeseada;
		if (pVelDeseada.x > 0f && (m_BloqueoVisor.TipoBloqueo & 2) != 0 && pVelDeseada.x + v2OffsetActual.x > m_BloqueoVisor.GetMaxPosDcha())
		{
			pVelNueva.x = m_BloqueoVisor.GetMaxPosDcha() - v2OffsetActual.x;
		}
		if (pVelDeseada.x < 0f && (m_BloqueoVisor.TipoBloqueo & 1) != 0 && pVelDeseada.x + v2OffsetActual.x < m_BloqueoVisor.GetMaxPosIzda())
		{
			pVelNueva.x = m_BloqueoVisor.GetMaxPosIzda() - v2OffsetActual.x;
		}
		if (pVelDeseada.y > 0f && (m_BloqueoVisor.TipoBloqueo & 8) != 0 && pVelDeseada.y + v2OffsetActual.y > m_BloqueoVisor.GetMaxPosDown())
		{
			pVelNueva.y = m_BloqueoVisor.GetMaxPosDown() - v2OffsetActual.y;
		}
		if (pVelDeseada.y < 0f && (m_BloqueoVisor.TipoBloqueo & 4) != 0 && pVelDeseada.y + v2OffsetActual.y < m_BloqueoVisor.GetMaxPosUp())
		{
			pVelNueva.y = m_BloqueoVisor.GetMaxPosUp() - v2OffsetActual.y;
		}
	}

	/// <summary>
	/// False while a timed zoom has pending locks; otherwise allowed when rotation is not locked or
	/// the camera's bit is clear.
	/// </summary>
	public bool SePuedeGirarACamaraSegunBloqueo(uint uCamara)
	{
		bool bRes = false;
		if (!m_bEnZoomProgresivo || !m_bHayBloqueoVisorPostZoomProgresivo)
		{
			bRes = (m_BloqueoVisor.TipoBloqueo & 0xC0) == 0 || (m_BloqueoVisor.ucCamaraProhibida & (1 << (int)uCamara)) == 0;
		}
		return bRes;
	}

	/// <summary>
	/// Puts the camera button at the bottom right of the outer window rectangle when the interface
	/// is flipped, else at the bottom left.
	/// </summary>
	public void ActualizaBotonCamaraVisor(TRect rect)
	{
		if (m_pBotonCamaraVisor != null)
		{
			TRect RectBoton = m_pBotonCamaraVisor.V_GetRect();
			if (m_pGestorVentanasVisor.GetInterfazXFlip())
			{
				RectBoton.x = rect.x + rect.w - RectBoton.w;
				RectBoton.y = rect.y + rect.h - RectBoton.h;
			}
			else
			{
				RectBoton.x = rect.x;
				RectBoton.y = rect.y + rect.h - RectBoton.h;
			}
			m_pBotonCamaraVisor.SetInterfazXFlip(m_pGestorVentanasVisor.GetInterfazXFlip());
			m_pBotonCamaraVisor.V_SetRect(RectBoton);
		}
	}

	/// <summary>
	/// Reads the mission's last scenario, position, camera, angle and zoom from preferences keyed
	/// by the game directory; an unknown or missing scenario name gives scenario 0.
	/// </summary>
	public void CopiarUltimasPosGrabadas()
	{
		string szDir = Globals.g_pGlobalInfo.GetDirectorio();
		string szScript = Globals.g_pPreferencias.GetUltimoEscenarioMision(szDir);
		uint iEscen = 0u;
		if (szScript == null || Globals.g_pMundo.GetGestorEscenarios().GetDescEscenarioByName(szScript) == null)
		{
			iEscen = 0u;
		}
		else
		{
			// A known name gives that scenario's index.
			iEscen = Globals.g_pMundo.GetDescEscenarioByName(szScript).GetIndiceEscenario();
		}
		m_uUltimoEscenarioGrabado = iEscen;
		m_v3UltimaPosGrabada = Globals.g_pPreferencias.GetUltimaPosMision(szDir);
		m_iUltimaCamaraGrabada = Globals.g_pPreferencias.GetUltimaCamaraMision(szDir);
		m_fUltimoAnguloGrabado = Globals.g_pPreferencias.GetUltimoAnguloMision(szDir);
		m_fUltimoZoomGrabado = Globals.g_pPreferencias.GetUltimoZoomMision(szDir);
	}

	/// <summary>
	/// Makes the recorded scenario the last visited one and, when preferences hold positions,
	/// stores them as its remembered view with the default inclination.
	/// </summary>
	public void PonerUltimasPosGrabadas()
	{
		string szDir = Globals.g_pGlobalInfo.GetDirectorio();
		m_uUltimoEscenarioVisitado = m_uUltimoEscenarioGrabado;
		if (Globals.g_pPreferencias.HayUltimasPosGrabadasDeMision(szDir))
		{
			ApuntaUltimaPosicionEnEscenario((int)m_uUltimoEscenarioGrabado, m_v3UltimaPosGrabada, m_iUltimaCamaraGrabada, float.MaxValue, m_fUltimoAnguloGrabado, m_fUltimoZoomGrabado);
		}
	}

	/// <summary>
	/// Drops the movement camera, whether following or travelling, when one exists.
	/// </summary>
	public void AbotarScrollAutomatico()
	{
		if (m_pCamaraMovimientoVisor != null)
		{
			DestrulleCamaraMovimientoVisor();
		}
	}

	/// <summary>
	/// Read-or-write of the whole viewer, where the order is the save format. miSav runs last and
	/// relies on m_nEscenario and m_RectVisorMundo read above. The id is restored too, so a loaded
	/// viewer keeps its saved id.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		m_pBichoPendienteASeguir = _pRW.savPtr(m_pBichoPendienteASeguir);
		m_bPintarDibujitoCamaraParaBichoPendienteASeguir = _pRW.savType(m_bPintarDibujitoCamaraParaBichoPendienteASeguir);
		miSavBase(_pRW);
		m_RenderOpts.Serialise(_pRW);
		m_bVentanaDramatica = _pRW.savType(m_bVentanaDramatica);
		m_bPonerBotonesVentanaDramatica = _pRW.savType(m_bPonerBotonesVentanaDramatica);
		m_CentroDeRotacion = _pRW.savType(m_CentroDeRotacion);
		m_uiCamaraEscenarioVisualActual = _pRW.savType(m_uiCamaraEscenarioVisualActual);
		m_RectVisorMundo = _pRW.savType(m_RectVisorMundo);
		m_bBotonCamaraVisorVisible = _pRW.savType(m_bBotonCamaraVisorVisible);
		m_iMarcoVentana = _pRW.savType(m_iMarcoVentana);
		m_bModificadoManualMente = _pRW.savType(m_bModificadoManualMente);
		m_bSolicitudScrollDelUsuario = _pRW.savType(m_bSolicitudScrollDelUsuario);
		m_nEscenario = _pRW.savType(m_nEscenario);
		m_bTrazaRenderHuesos = _pRW.savType(m_bTrazaRenderHuesos);
		m_bMantenerForceDrawProximoRun = _pRW.savType(m_bMantenerForceDrawProximoRun);
		m_bEstoyEnRun = _pRW.savType(m_bEstoyEnRun);
		_pRW.SavSerialiseList<TUltimaPosicionEnEscenario>(m_ListaUltimasPosicionEnEscenario);
		m_bSiguiendoABicho = _pRW.savType(m_bSiguiendoABicho);
		m_uUltimoEscenarioVisitado = _pRW.savType(m_uUltimoEscenarioVisitado);
		m_bInicializarUltimoEscenarioVisitado = _pRW.savType(m_bInicializarUltimoEscenarioVisitado);
		m_uUltimoEscenarioGrabado = _pRW.savType(m_uUltimoEscenarioGrabado);
		m_v3UltimaPosGrabada = _pRW.savType(m_v3UltimaPosGrabada);
		m_iUltimaCamaraGrabada = _pRW.savType(m_iUltimaCamaraGrabada);
		m_fUltimoAnguloGrabado = _pRW.savType(m_fUltimoAnguloGrabado);
		m_fUltimoZoomGrabado = _pRW.savType(m_fUltimoZoomGrabado);
		m_BloqueoVisor.Serialise(_pRW);
		m_RectBloqueoVisorPostZoomProgresivo = _pRW.savType(m_RectBloqueoVisorPostZoomProgresivo);
		m_bHayBloqueoVisorPostZoomProgresivo = _pRW.savType(m_bHayBloqueoVisorPostZoomProgresivo);
		m_fZoomMinBloqueoVisorPostZoomProgresivo = _pRW.savType(m_fZoomMinBloqueoVisorPostZoomProgresivo);
		m_fZoomMaxBloqueoVisorPostZoomProgresivo = _pRW.savType(m_fZoomMaxBloqueoVisorPostZoomProgresivo);
		m_GiroBloqueoVisorPostZoomProgresivo = (TBloqueoGiro)_pRW.savType((uint)m_GiroBloqueoVisorPostZoomProgresivo);
		m_bEnZoomProgresivo = _pRW.savType(m_bEnZoomProgresivo);
		m_bHacerGiroDespuesDeMovimiento = _pRW.savType(m_bHacerGiroDespuesDeMovimiento);
		m_AngDestGiroDespuesDeMovimiento = _pRW.savType(m_AngDestGiroDespuesDeMovimiento);
		m_bDeshabilitada = _pRW.savType(m_bDeshabilitada);
		m_bDeshabilitarSiguienteVuelta = _pRW.savType(m_bDeshabilitarSiguienteVuelta);
		m_IdVVM = _pRW.savType(m_IdVVM);
		m_fZoomAPonerAlCargar = _pRW.savType(m_fZoomAPonerAlCargar);
		m_iUltimaCamaraEnEscenarioExterior = _pRW.savType(m_iUltimaCamaraEnEscenarioExterior);
		m_tUltimoGiroEnEscenario2D = _pRW.savType(m_tUltimoGiroEnEscenario2D);
		miSav(_pRW);
		return 0;
	}

	/// <summary>
	/// Returns the current camera's polygon of the additional scenario whose index is iEscenario,
	/// or null when iEscenario is not an additional scenario of pDesEmv; later matches overwrite
	/// earlier ones.
	/// </summary>
	public static CPolygon2 PerteneceAAlgunEscenarioAdicional(CDescEscenario pDesEmv, int iEscenario, int iCamaraEscanarioActual)
	{
		CPolygon2 pRes = null;
		if (pDesEmv != null)
		{
			uint uCantidadEscenariosAdicionales = pDesEmv.GetCantEscenariosAdicionales();
			if (uCantidadEscenariosAdicionales != 0)
			{
				for (int iEsc = 0; iEsc < uCantidadEscenariosAdicionales; iEsc++)
				{
					TInfoEscenarioAdicional pInfoEscenarioAdicional = pDesEmv.GetInfoEscenarioAdicional((uint)iEsc);
					if (pInfoEscenarioAdicional != null)
					{
						int iIndEsc = pDesEmv.GetIndEscenarioAdicional((uint)iEsc);
						if (iEscenario == iIndEsc)
						{
							pRes = pInfoEscenarioAdicional.GetPolygon2(iCamaraEscanarioActual);
						}
					}
				}
			}
		}
		return pRes;
	}
}
