/*
 * Keeps the world viewer's camera offset and zoom inside the limits of the current scene. The
 * public entry points UserScroll, UserZoom, Goto and Gira check whether the viewer's scene is 2D
 * or 3D, clamp the zoom where the path asks for it, and hand the request to a 2D or 3D variant.
 * Each variant picks a limiter from the cached limit kind (rectangle, polygon, 3D box or none)
 * and, in 3D, from the scene's pivot mode. Every result is applied through GotoLowLevel, which
 * stores it and pushes it to the world viewer. UpdateInfoLimites rebuilds the cached limit from
 * the scene and the boxes that SetEscenario builds, and a pending counter marks when that rebuild
 * is due.
 */
using System;

public class CControladorLimites
{
	/// <summary>
	/// Kind of limit cached by UpdateInfoLimites; it decides which limiter the scroll, zoom, goto
	/// and rotate variants call.
	/// </summary>
	private enum TTipoLimite
	{
		NINGUNO,
		RECT_2D,
		POLY_2D,
		CASA_3D
	}

	/// <summary>
	/// Bit flags for GetCentroRotacion; they are tested with &amp;, so they can be combined.
	/// </summary>
	public enum TFlagCentroRotacion
	{
		FLCROT_NULO = 0,
		/// <summary>
		/// When the picked point lies on a wall, the wall's Z replaces the picked Z (tested only in
		/// GetCentroRotacion_2D).
		/// </summary>
		FLCROT_SI_CENTRO_EN_UNA_PARED_RETORNA_Z_PARED = 1,
		/// <summary>
		/// Makes the polyline and tends-to-rotation-point pivot modes fall back to the plain
		/// screen-centre pick used by the no-pivot mode.
		/// </summary>
		FLCROT_NO_USAR_LIMITACIONES = 2
	}

	/// <summary>
	/// Rotation kind kept in m_LastTipoGiro across Gira3D calls; INDEFINIDO makes Gira3D ask the 3D
	/// box limiter to choose again.
	/// </summary>
	public enum TTipoGiro
	{
		INDEFINIDO,
		PREFIJADO,
		CENTROPANTALLA,
		CENTROPANTALLASINSECTOR
	}

	/// <summary>
	/// Bounds used by Ut_GetZoomMinMax2d and Ut_GetZoomMinMax3d; 2D and 3D share the same range,
	/// 0.001 to 4.
	/// </summary>
	private const float ZOOMLIMITEDMAXIMOVISOR2D = 4f;

	private const float ZOOMLIMITEDMINIMOVISOR2D = 0.001f;

	private const float ZOOMLIMITEDMAXIMOVISOR3D = 4f;

	private const float ZOOMLIMITEDMINIMOVISOR3D = 0.001f;

	/// <summary>
	/// Value BorraVars gives m_iTimerSinModificar; GotoLowLevel sets it back to 0 on every applied
	/// move.
	/// </summary>
	private const int TIMERSINMODIFICAR = 25;

	/// <summary>
	/// Pause passed to UtWin32.Sleep after a rotation reports that it changed the world transform
	/// or camera.
	/// </summary>
	private const int TIEMPOESPERAPOSICIONAMIENTOCAMARA = 50;

	/// <summary>
	/// Threshold on the inclination tangent used in GetCentroRotacion_2D, which writes the same
	/// value as a literal instead of this name.
	/// </summary>
	private const float TANGENTE_MINIMA_VISTA_CURSOR = 1E-05f;

	private float oldZoom = -1f;

	/// <summary>
	/// Remembered between Gira3D calls, so the box limiter chooses the rotation kind only once
	/// until ReseteaGiro or BorraVars clears it.
	/// </summary>
	private CControladorLimites.TTipoGiro m_LastTipoGiro;

	private bool m_bOk;

	/// <summary>
	/// Current map offset; together with m_fZoom it is written only by GotoLowLevel, BorraVars and
	/// Serialise, and every limiter starts from these two values.
	/// </summary>
	private TVector2 m_vOffset;

	private float m_fZoom;

	/// <summary>
	/// Viewer size in pixels, copied from the window rectangle by UpdateSizeVisor; the limiters
	/// read it, and GetCentroRotacion takes half of it as the screen centre.
	/// </summary>
	private TVectorI2 m_vSizeVisorPixel;

	/// <summary>
	/// GotoLowLevel resets this to 0 each time a position is applied; it is saved along with the
	/// rest of the state.
	/// </summary>
	private int m_iTimerSinModificar;

	/// <summary>
	/// Owning viewer window; every scene, transform and lock-state query goes through it, so Init
	/// or SavEx has to set it before any move.
	/// </summary>
	private CVentanaVisorMundo m_pVVM;

	private CControladorLimites.TTipoLimite m_TipoLimite;

	/// <summary>
	/// Width and height of the camera region in the map, used for RECT_2D and taken from
	/// CalcRegCamaraEnMapa.
	/// </summary>
	private TVectorI2 m_LimiteRect;

	/// <summary>
	/// Limit rectangle for CASA_3D, copied from m_pCajaLimite after it is recalculated against the
	/// current world transform.
	/// </summary>
	private TRect m_LimiteCasa3d;

	/// <summary>
	/// Scene contour for POLY_2D; when present it wins over every other limit kind.
	/// </summary>
	private CPolygon2Concavo m_LimitePoly;

	/// <summary>
	/// Countdown of pending limit rebuilds. SetPendienteUpdateInfoLimites sets it to 2 and each
	/// UpdateInfoLimites lowers it by one, so two rebuilds are needed before
	/// IsPendienteUpdateInfoLimites turns false.
	/// </summary>
	private uint m_uPendienteUpdateInfoLimites;

	/// <summary>
	/// 3D box that bounds scrolling; SetEscenario builds it from the scene's own box or, failing
	/// that, from the sector map's extents.
	/// </summary>
	private CControladorCaja3d m_pCajaLimite;

	/// <summary>
	/// 3D box whose rectangle becomes the zoom limit in UserZoom3D; it falls back to a copy of
	/// m_pCajaLimite's vertices.
	/// </summary>
	private CControladorCaja3d m_pCajaMaxZoom;

	/// <summary>
	/// Result holder for UserScroll2D, kept as a field and overwritten on every call.
	/// </summary>
	private TInfoPosVisor m_UserScroll2D_TInfoPosVisor = new TInfoPosVisor();

	/// <summary>
	/// Static scratch points for Gira3D, shared by all instances: the fixed rotation point
	/// projected to the map before and after the transform changes, and the requested centre on the
	/// map.
	/// </summary>
	private static TVector2 Gira3D_vCentroPosFijaAntesCambioTranformacion;

	private static TVector2 Gira3D_vCentroPosFija;

	private static TVector2 Gira3D_vPosCenterDeseada;

	public CControladorLimites()
	{
		m_bOk = false;
	}

	/// <summary>
	/// Resets the state, binds the viewer window and creates fresh 3D boxes, returning 0 when IsOk
	/// holds and 1 otherwise. Calling End and BorraVars first lets Init run again on an instance
	/// that is already live.
	/// </summary>
	public int Init(CVentanaVisorMundo pVVM)
	{
		End();
		BorraVars();
		m_pVVM = pVVM;
		m_pCajaLimite = new CControladorCaja3d();
		m_pCajaMaxZoom = new CControladorCaja3d();
		m_bOk = true;
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Drops both boxes and clears the ok flag. It does nothing when the controller is not
	/// initialised, so a second call has no effect.
	/// </summary>
	public void End()
	{
		if (m_bOk)
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public void Run()
	{
	}

	/// <summary>
	/// Applies a user scroll delta and does nothing when the viewer has no scene description. In 2D
	/// the delta is passed by ref because the polygon limiter may rewrite it; bComprobarLimites
	/// only has an effect on the 3D path.
	/// </summary>
	public void UserScroll(ref TVector2 pvScrollActual, bool bComprobarLimites = true)
	{
		if (m_pVVM.m_pDesEmv != null)
		{
			if (m_pVVM.m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO2D)
			{
				UserScroll2D(ref pvScrollActual);
			}
			else
			{
				UserScroll3D(pvScrollActual, bComprobarLimites);
			}
		}
	}

	/// <summary>
	/// Zooms about a point. The zoom is clamped to 0.001..4 only when the viewer is not free; a
	/// free viewer passes the request through, although UserZoom2D still applies GetClampedZoom.
	/// </summary>
	public void UserZoom(TVector2 vPosCenterDeseada, float fZoomDeseado, bool bNoCogerOtraPosCenter)
	{
		if (!(m_pVVM.m_pDesEmv != null))
		{
			return;
		}
		if (m_pVVM.m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO2D)
		{
			if (m_pVVM.IsFree())
			{
				UserZoom2D(vPosCenterDeseada, fZoomDeseado);
			}
			else
			{
				UserZoom2D(vPosCenterDeseada, Ut_GetZoomMinMax2d(fZoomDeseado));
			}
		}
		else if (m_pVVM.IsFree())
		{
			UserZoom3D(vPosCenterDeseada, fZoomDeseado, bNoCogerOtraPosCenter);
		}
		else
		{
			UserZoom3D(vPosCenterDeseada, Ut_GetZoomMinMax3d(fZoomDeseado), bNoCogerOtraPosCenter);
		}
	}

	/// <summary>
	/// Jumps to a centre and zoom. Unlike UserZoom, the zoom is clamped whether or not the viewer
	/// is free: a request of 10 becomes 4. bPermitidoGotoLibre makes the variants skip the
	/// limiters.
	/// </summary>
	public void Goto(TVector2 vPosCenterDeseada, float fZoomDeseado, bool bPermitidoGotoLibre = false)
	{
		if (m_pVVM.m_pDesEmv != null)
		{
			if (m_pVVM.m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO2D)
			{
				Goto2D(vPosCenterDeseada, Ut_GetZoomMinMax2d(fZoomDeseado), bPermitidoGotoLibre);
			}
			else
			{
				Goto3D(vPosCenterDeseada, Ut_GetZoomMinMax3d(fZoomDeseado), bPermitidoGotoLibre);
			}
		}
	}

	/// <summary>
	/// Rotates and tilts the camera, then recentres on a 3D point, with the zoom clamped as in
	/// Goto.
	/// </summary>
	public void Gira(TAngulo Giro, TAngulo Inclinacion, TVector3 vPosCenterDeseada, float fZoomDeseado)
	{
		if (m_pVVM.m_pDesEmv != null)
		{
			if (m_pVVM.m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO2D)
			{
				Gira2D(Giro, Inclinacion, vPosCenterDeseada, Ut_GetZoomMinMax2d(fZoomDeseado));
			}
			else
			{
				Gira3D(Giro, Inclinacion, vPosCenterDeseada, Ut_GetZoomMinMax3d(fZoomDeseado));
			}
		}
	}

	public void GetOffset(ref TVector2 vOffset)
	{
		vOffset = m_vOffset;
	}

	public float GetZoom()
	{
		return m_fZoom;
	}

	/// <summary>
	/// Tells whether a zoom would be applied unchanged. A 3D scene always answers true, and a
	/// viewer with no scene description answers false.
	/// </summary>
	public bool VasHaPoderPonerEsteZoom(TVector2 vPosCenter, float fZoom)
	{
		bool result = false;
		if (m_pVVM.m_pDesEmv != null)
		{
			if (m_pVVM.m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO2D)
			{
				result = VasHaPoderPonerEsteZoom2D(vPosCenter, fZoom);
			}
			else
			{
				result = true;
			}
		}
		return result;
	}

	public bool IsPendienteUpdateInfoLimites()
	{
		return m_uPendienteUpdateInfoLimites != 0;
	}

	/// <summary>
	/// Uses the middle of the viewer as the screen point. The shift halves the size, so 801x600
	/// gives (400, 300).
	/// </summary>
	public void GetCentroRotacion(ref TVector3 pvCentroRotacion, TFlagCentroRotacion uFlags, CMapa pMapa = null)
	{
		TVector2 vCentroVisor = new TVector2
		{
			x = m_vSizeVisorPixel.x >> 1,
			y = m_vSizeVisorPixel.y >> 1
		};
		GetCentroRotacion(ref pvCentroRotacion, m_pVVM.GetTransformacionMundo(), m_pVVM.GetTransformacionVisor(), m_pVVM.GetDescEscenario(), vCentroVisor, uFlags, pMapa);
	}

	/// <summary>
	/// Dispatches by scene type and, in 3D, by pivot mode. A pivot mode with no case here, such as
	/// the circular limit, leaves pvCentro as it was passed in.
	/// </summary>
	public void GetCentroRotacion(ref TVector3 pvCentro, CTransformacionMundo TransfMundo, CTransformacionVisor TransfVisor, CDescEscenario pDescEsc, TVector2 vCentroVisor, TFlagCentroRotacion uFlags, CMapa pMapa = null)
	{
		switch (pDescEsc.GetTipo())
		{
		case CDescEscenario.TTipo.TIPO2D:
			GetCentroRotacion_2D(ref pvCentro, TransfMundo, TransfVisor, pDescEsc, vCentroVisor, uFlags, pMapa);
			return;
		case CDescEscenario.TTipo.TIPO3D:
			switch (pDescEsc.GetTipoPivotado3d())
			{
			case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_POLILINEA:
				GetCentroRotacion_3D_Polilinea(ref pvCentro, TransfMundo, TransfVisor, pDescEsc, vCentroVisor, uFlags);
				return;
			case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_TIENDE_A_POSGIRO:
				GetCentroRotacion_3D_TiendeAPosGiro(ref pvCentro, TransfMundo, TransfVisor, pDescEsc, vCentroVisor, uFlags);
				return;
			case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_NULO:
				GetCentroRotacion_3D_Ninguno(ref pvCentro, TransfMundo, TransfVisor, pDescEsc, vCentroVisor, uFlags);
				return;
			}
			break;
		}
	}

	public void GetSizeEnPixels(ref TVectorI2 vSize)
	{
		vSize = m_vSizeVisorPixel;
	}

	/// <summary>
	/// Makes the next Gira3D ask the box limiter for the rotation kind again.
	/// </summary>
	public void ReseteaGiro()
	{
		m_LastTipoGiro = CControladorLimites.TTipoGiro.INDEFINIDO;
	}

	/// <summary>
	/// Requests two more UpdateInfoLimites passes.
	/// </summary>
	public void SetPendienteUpdateInfoLimites()
	{
		m_uPendienteUpdateInfoLimites = 2u;
	}

	/// <summary>
	/// Rebuilds the two 3D boxes for scene iEscenario. It returns at once for a negative index,
	/// before Init and for a 2D scene. The limit box prefers the scene's own box and then a box
	/// from the sector map; the zoom box prefers its own box and then a copy of the limit box. A
	/// box that cannot be built is ended.
	/// </summary>
	public void SetEscenario(int iEscenario)
	{
		if (iEscenario < 0 || m_pCajaLimite == null)
		{
			return;
		}
		CDescEscenario descEscenario = Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(iEscenario);
		if (!descEscenario.Is3D())
		{
			return;
		}
		bool cajaLimiteIniciada = false;
		if (descEscenario.GetTieneCajaLimite3dInicializada())
		{
			TVector3[] arrayVertexCajaLimite3d = descEscenario.GetArrayVertexCajaLimite3d();
			m_pCajaLimite.Init(arrayVertexCajaLimite3d, CControladorCaja3d.TTipoInit.TINIT_CAJA_3D);
			cajaLimiteIniciada = true;
		}
		if (!cajaLimiteIniciada)
		{
			CMapa mapaSectoresById = Globals.g_pMundo.GetMapaSectoresById(iEscenario);
			if (mapaSectoresById != null)
			{
				TVector3[] verticesCaja = new TVector3[8];
				Ut_CreaCajaAPartirDeMapa(verticesCaja, mapaSectoresById);
				// A box derived from the sectors uses sector mode under the standard configuration
				// or polyline pivoting, and limit mode otherwise.
				m_pCajaLimite.Init(verticesCaja, (descEscenario.GetUsaCfgControladorLimitesStandard() || m_pVVM.m_pDesEmv.GetTipoPivotado3d() == CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_POLILINEA) ? CControladorCaja3d.TTipoInit.TINIT_CAJA_SECTORES : CControladorCaja3d.TTipoInit.TINIT_CAJA_LIMITE);
				cajaLimiteIniciada = true;
			}
		}
		if (!cajaLimiteIniciada)
		{
			m_pCajaLimite.End();
		}
		bool cajaZoomIniciada = false;
		if (descEscenario.GetTieneCajaZoomMaximo3dInicializada())
		{
			TVector3[] arrayVertexCajaZoomMaximo3d = descEscenario.GetArrayVertexCajaZoomMaximo3d();
			m_pCajaMaxZoom.Init(arrayVertexCajaZoomMaximo3d, CControladorCaja3d.TTipoInit.TINIT_CAJA_3D);
			cajaZoomIniciada = true;
		}
		// The limit box is copied only when it came up ok and the zoom box's Init returns 0.
		if (!cajaZoomIniciada && m_pCajaLimite != null && m_pCajaLimite.IsOk() && m_pCajaMaxZoom.Init(m_pCajaLimite.GetArrayVertices(), CControladorCaja3d.TTipoInit.TINIT_CAJA_3D) == 0)
		{
			cajaZoomIniciada = true;
		}
		if (!cajaZoomIniciada)
		{
			m_pCajaMaxZoom.End();
		}
		else if (m_pCajaMaxZoom != null && m_pCajaMaxZoom.IsOk())
		{
			// The zoom box's maximum comes from the current inclination and the scene's rotation
			// point.
			m_pCajaMaxZoom.CalculaLimiteMaximo(m_pVVM.GetVisorMundo().GetInclinacion(), m_pVVM.GetDescEscenario().GetPosGiro());
		}
	}

	/// <summary>
	/// Recomputes the cached limit from scratch. A contour wins; otherwise a 2D scene gets the
	/// camera region rectangle and a 3D scene gets the box rectangle. Without a scene description
	/// or its Emv the kind stays NINGUNO. The pending counter drops by one whichever branch runs.
	/// </summary>
	public void UpdateInfoLimites()
	{
		m_TipoLimite = TTipoLimite.NINGUNO;
		m_LimiteRect = TVectorI2.Zero;
		m_LimitePoly = null;
		GlobalMembers.SetRect(ref m_LimiteCasa3d, 0, 0, 0, 0);
		if (m_pVVM.m_pDesEmv != null && m_pVVM.m_pDesEmv.GetEmv() != null)
		{
			m_LimitePoly = m_pVVM.m_pDesEmv.GetContorno(m_pVVM.m_uiCamaraEscenarioVisualActual);
			if (m_LimitePoly != null)
			{
				m_TipoLimite = TTipoLimite.POLY_2D;
			}
			else if (m_pVVM.m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO2D)
			{
				TRect rect = default(TRect);
				m_TipoLimite = TTipoLimite.RECT_2D;
				m_pVVM.m_pVisorMundo.CalcRegCamaraEnMapa(ref rect);
				m_LimiteRect.x = rect.w;
				m_LimiteRect.y = rect.h;
			}
			else if (m_pVVM.m_pDesEmv.GetTipo() == CDescEscenario.TTipo.TIPO3D)
			{
				if (m_pCajaMaxZoom != null && m_pCajaMaxZoom.IsOk())
				{
					TVector2 vPosMapa = default(TVector2);
					TVector3 pvCentroRotacion = default(TVector3);
					// The zoom box is recalculated first, from the rotation centre under the
					// viewer centre and the scene's rotation point projected to the map.
					GetCentroRotacion(ref pvCentroRotacion, TFlagCentroRotacion.FLCROT_NULO);
					m_pVVM.GetTransformacionMundo().MundoAMapa(ref vPosMapa, m_pVVM.GetDescEscenario().GetPosGiro());
					m_pCajaMaxZoom.ReCalculaLimiteMaximo(vPosMapa, m_pVVM.GetTransformacionMundo(), pvCentroRotacion);
				}
				if (m_pCajaLimite != null && m_pCajaLimite.IsOk())
				{
					// This rectangle depends on the current world transform, so it is stale after
					// any rotation until the next rebuild.
					m_pCajaLimite.CalculaLimite(m_pVVM.GetVisorMundo().GetTransformacionMundo());
					m_LimiteCasa3d.CopyFrom(m_pCajaLimite.GetRectLimite());
				}
				// CASA_3D is set even when neither box is ok; the rectangle then stays all zero.
				m_TipoLimite = TTipoLimite.CASA_3D;
			}
			else
			{
				m_TipoLimite = TTipoLimite.NINGUNO;
			}
		}
		if (m_uPendienteUpdateInfoLimites > 0)
		{
			m_uPendienteUpdateInfoLimites--;
		}
	}

	/// <summary>
	/// Takes the pixel size from the window rectangle. Only this method, Serialise and BorraVars
	/// change the size that the limiters and the rotation centre read.
	/// </summary>
	public void UpdateSizeVisor()
	{
		if (m_pVVM != null)
		{
			m_vSizeVisorPixel.x = m_pVVM.m_RectVisorMundo.w;
			m_vSizeVisorPixel.y = m_pVVM.m_RectVisorMundo.h;
		}
	}

	public void DrawTraza(CRenderContext pRC)
	{
	}

	/// <summary>
	/// Serialises the two boxes; Serialise calls it only when the ok flag is set.
	/// </summary>
	public int miSav(ISavRW _pRW)
	{
		_pRW.savSerialiseInstance(ref m_pCajaLimite);
		_pRW.savSerialiseInstance(ref m_pCajaMaxZoom);
		return 0;
	}

	/// <summary>
	/// On read, rebinds the viewer window afterwards, because the BorraVars call inside Serialise
	/// clears m_pVVM.
	/// </summary>
	public int SavEx(ISavRW _pRW, CVentanaVisorMundo pVVM)
	{
		Serialise(_pRW);
		if (_pRW.IsReading())
		{
			m_pVVM = pVVM;
		}
		return 0;
	}

	/// <summary>
	/// Restores a position after loading. The limits are rebuilt first so the position is applied
	/// against them, then a redraw is forced and two more rebuilds are requested.
	/// </summary>
	public void ActualizaValoresDepuesMiSav(TVector2 vPos, float fZoom)
	{
		UpdateInfoLimites();
		TInfoPosVisor infoPosVisor = new TInfoPosVisor();
		infoPosVisor.vPos = vPos;
		infoPosVisor.fZoom = fZoom;
		GotoLowLevel(infoPosVisor);
		m_pVVM.m_bForceDraw = true;
		SetPendienteUpdateInfoLimites();
	}

	public void GotoLowLevel_Desde_CargaSencillo(TInfoPosVisor InfoPos)
	{
		GotoLowLevel(InfoPos);
	}

	/// <summary>
	/// Reads or writes the ok flag and, when it is set, offset, zoom, pixel size, timer and boxes
	/// in that order, so reading and writing stay matched. On read everything is cleared first.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			m_vOffset = _pRW.savType(m_vOffset);
			m_fZoom = _pRW.savType(m_fZoom);
			m_vSizeVisorPixel = _pRW.savType(m_vSizeVisorPixel);
			m_iTimerSinModificar = _pRW.savType(m_iTimerSinModificar);
			miSav(_pRW);
		}
		return 0;
	}

	/// <summary>
	/// Default state: zoom 1, no limit, no window, no boxes, the timer at its starting value and
	/// two pending limit rebuilds.
	/// </summary>
	private void BorraVars()
	{
		m_TipoLimite = TTipoLimite.NINGUNO;
		m_LimiteRect = TVectorI2.Zero;
		m_LimitePoly = null;
		m_vOffset = TVector2.Zero;
		m_fZoom = 1f;
		m_pVVM = null;
		m_vSizeVisorPixel = TVectorI2.Zero;
		m_LastTipoGiro = CControladorLimites.TTipoGiro.INDEFINIDO;
		SetPendienteUpdateInfoLimites();
		GlobalMembers.SetRect(ref m_LimiteCasa3d, 0, 0, 0, 0);
		m_pCajaLimite = null;
		m_pCajaMaxZoom = null;
		m_iTimerSinModificar = TIMERSINMODIFICAR;
	}

	private void LiberaVars()
	{
		m_pCajaLimite = null;
		m_pCajaMaxZoom = null;
	}

	private TTipoLimite GetTipoLimite()
	{
		return m_TipoLimite;
	}

	private TVectorI2 GetLimiteRect()
	{
		return m_LimiteRect;
	}

	private CPolygon2Concavo GetLimitePoly()
	{
		return m_LimitePoly;
	}

	private TRect GetLimiteCasa3d()
	{
		return m_LimiteCasa3d;
	}

	/// <summary>
	/// Limited scrolling needs locked margins and a viewer that is not free; otherwise the no-limit
	/// scroll is used. A limit kind with no case here, such as CASA_3D, keeps the current position.
	/// </summary>
	private void UserScroll2D(ref TVector2 pvScrollActual)
	{
		m_UserScroll2D_TInfoPosVisor.vPos = m_vOffset;
		m_UserScroll2D_TInfoPosVisor.fZoom = m_fZoom;
		TVector2 vector = pvScrollActual;
		if (m_pVVM.m_bLockMargenes && !m_pVVM.IsFree())
		{
			switch (GetTipoLimite())
			{
			case TTipoLimite.RECT_2D:
				m_UserScroll2D_TInfoPosVisor = ControladorLimitesRect.ELR_UserScroll(m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimiteRect, vector);
				break;
			case TTipoLimite.POLY_2D:
				// The polygon limiter also receives pvScrollActual by ref and may write back the
				// scroll it applied.
				m_UserScroll2D_TInfoPosVisor = ControladorLimitesPoly.ELP_UserScroll(m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimitePoly, vector, ref pvScrollActual);
				break;
			case TTipoLimite.NINGUNO:
				m_UserScroll2D_TInfoPosVisor = ControladorLimitesNinguno.ELN_UserScroll(m_vOffset, m_fZoom, vector);
				break;
			}
		}
		else
		{
			m_UserScroll2D_TInfoPosVisor = ControladorLimitesNinguno.ELN_UserScroll(m_vOffset, m_fZoom, pvScrollActual);
		}
		GotoLowLevel(m_UserScroll2D_TInfoPosVisor);
	}

	/// <summary>
	/// Runs the same limiter choice as UserZoom2D without applying the result and reports whether
	/// the zoom came back as requested. It answers true when OriginalGame.limitZoomIn is off, when
	/// margins are unlocked or when the viewer is free.
	/// </summary>
	private bool VasHaPoderPonerEsteZoom2D(TVector2 vPosCenterDeseada, float fZoomDeseado)
	{
		bool result = true;
		if (OriginalGame.limitZoomIn)
		{
			TInfoPosVisor infoPosVisor = new TInfoPosVisor();
			infoPosVisor.vPos = m_vOffset;
			infoPosVisor.fZoom = m_fZoom;
			if (m_pVVM.m_bLockMargenes && !m_pVVM.IsFree())
			{
				switch (GetTipoLimite())
				{
				case TTipoLimite.RECT_2D:
					infoPosVisor = ControladorLimitesRect.ELR_UserZoom(m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimiteRect, vPosCenterDeseada, fZoomDeseado);
					break;
				case TTipoLimite.POLY_2D:
					infoPosVisor = ControladorLimitesPoly.ELP_UserZoom(m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimitePoly, vPosCenterDeseada, fZoomDeseado);
					break;
				case TTipoLimite.NINGUNO:
					infoPosVisor = ControladorLimitesNinguno.ELN_UserZoom(m_vOffset, m_fZoom, m_vSizeVisorPixel, vPosCenterDeseada, fZoomDeseado);
					break;
				}
				// Exact float comparison, so any adjustment by the limiter, however small, gives
				// false.
				result = infoPosVisor.fZoom == fZoomDeseado;
			}
			else
			{
				result = true;
			}
		}
		return result;
	}

	private void UserZoom2D(TVector2 vPosCenterDeseada, float fZoomDeseado)
	{
		// This clamp applies even when the viewer is free, unlike the clamp in UserZoom.
		fZoomDeseado = OriginalGame.Instance().GetClampedZoom(fZoomDeseado);
		TInfoPosVisor pVIP = new TInfoPosVisor
		{
			vPos = m_vOffset,
			fZoom = m_fZoom
		};
		if (m_pVVM.m_bLockMargenes && !m_pVVM.IsFree())
		{
			switch (GetTipoLimite())
			{
			case TTipoLimite.RECT_2D:
				pVIP = ControladorLimitesRect.ELR_UserZoom(m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimiteRect, vPosCenterDeseada, fZoomDeseado);
				break;
			case TTipoLimite.POLY_2D:
				pVIP = ControladorLimitesPoly.ELP_UserZoom(m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimitePoly, vPosCenterDeseada, fZoomDeseado);
				break;
			case TTipoLimite.NINGUNO:
				pVIP = ControladorLimitesNinguno.ELN_UserZoom(m_vOffset, m_fZoom, m_vSizeVisorPixel, vPosCenterDeseada, fZoomDeseado);
				break;
			}
		}
		else
		{
			pVIP = ControladorLimitesNinguno.ELN_UserZoom(m_vOffset, m_fZoom, m_vSizeVisorPixel, vPosCenterDeseada, fZoomDeseado);
		}
		GotoLowLevel(pVIP);
	}

	/// <summary>
	/// The rectangle and no-limit gotos work from the target alone; only the polygon goto also
	/// receives the current offset and zoom.
	/// </summary>
	private void Goto2D(TVector2 vPosCenterDeseada, float fZoomDeseado, bool bPermitidoGotoLibre = false)
	{
		TInfoPosVisor infoPosVisor = new TInfoPosVisor();
		infoPosVisor.vPos = m_vOffset;
		infoPosVisor.fZoom = m_fZoom;
		if (!bPermitidoGotoLibre && m_pVVM.m_bLockMargenes && !m_pVVM.IsFree())
		{
			switch (GetTipoLimite())
			{
			case TTipoLimite.RECT_2D:
				infoPosVisor = ControladorLimitesRect.ELR_Goto(m_vSizeVisorPixel, m_LimiteRect, vPosCenterDeseada, fZoomDeseado);
				break;
			case TTipoLimite.POLY_2D:
				infoPosVisor = ControladorLimitesPoly.ELP_Goto(m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimitePoly, vPosCenterDeseada, fZoomDeseado);
				break;
			case TTipoLimite.NINGUNO:
				infoPosVisor = ControladorLimitesNinguno.ELN_Goto(m_vSizeVisorPixel, vPosCenterDeseada, fZoomDeseado);
				break;
			}
		}
		else
		{
			infoPosVisor = ControladorLimitesNinguno.ELN_Goto(m_vSizeVisorPixel, vPosCenterDeseada, fZoomDeseado);
		}
		GotoLowLevel(infoPosVisor);
	}

	/// <summary>
	/// When the scene has a fixed position, its rotation point is projected to the map and passed
	/// to the box limiters. Limiting needs locked margins, a viewer that is not free and
	/// bComprobarLimites.
	/// </summary>
	private void UserScroll3D(TVector2 pvScrollActual, bool bComprobarLimites = true)
	{
		TInfoPosVisor infoPosVisor = new TInfoPosVisor();
		infoPosVisor.vPos = m_vOffset;
		infoPosVisor.fZoom = m_fZoom;
		TVector2 vector = TVector2.Zero;
		bool tienePosicionFija = m_pVVM.m_pDesEmv.TienePosicionFija();
		if (tienePosicionFija)
		{
			m_pVVM.m_pVisorMundo.GetTransformacionMundo().MundoAMapa(ref vector, m_pVVM.m_pDesEmv.GetPosGiro());
		}
		TVector2 vector2 = pvScrollActual;
		if ((m_pVVM.m_bLockMargenes && !m_pVVM.IsFree()) & bComprobarLimites)
		{
			switch (GetTipoLimite())
			{
			case TTipoLimite.NINGUNO:
				infoPosVisor = ControladorLimitesNinguno.ELN_UserScroll(m_vOffset, m_fZoom, vector2);
				break;
			case TTipoLimite.CASA_3D:
				switch (m_pVVM.m_pDesEmv.GetTipoPivotado3d())
				{
				case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_POLILINEA:
				{
					// Polyline pivoting: each pivot point is projected from world to map with the
					// current transform before it is handed to the limiter.
					uint cantPuntosPivotado3D_Polilinea = m_pVVM.GetDescEscenario().GetCantPuntosPivotado3D_Polilinea();
					TVector3[] puntosPivotado3D_Polilinea = m_pVVM.GetDescEscenario().GetPuntosPivotado3D_Polilinea();
					TVector2[] puntosMapa = new TVector2[cantPuntosPivotado3D_Polilinea];
					if (puntosMapa != null && puntosPivotado3D_Polilinea != null)
					{
						for (uint indicePunto = 0u; indicePunto < cantPuntosPivotado3D_Polilinea; indicePunto++)
						{
							m_pVVM.GetTransformacionMundo().MundoAMapa(ref puntosMapa[(int)indicePunto], puntosPivotado3D_Polilinea[indicePunto]);
						}
						infoPosVisor = ControladorLimitesCasa3d.ELCASA3D_UserScroll_Polilinea(m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimiteCasa3d, vector2, puntosMapa, cantPuntosPivotado3D_Polilinea);
						puntosMapa = null;
					}
					break;
				}
				case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_TIENDE_A_POSGIRO:
					// Tends-to-rotation-point mode: at or below the scene's no-scroll zoom the
					// scroll is ignored and the position stays as it was.
					if (m_fZoom > m_pVVM.m_pDesEmv.GetZoomNoScrollPivotado3D_TiendeAPosGiro())
					{
						infoPosVisor = ControladorLimitesCasa3d.ELCASA3D_UserScroll(m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimiteCasa3d, vector2, tienePosicionFija, vector);
					}
					break;
				case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_LIMITE_CIRCULAR:
					infoPosVisor = ControladorLimitesCasa3d.ELCASA3D_UserScroll_LimiteCircular(m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimiteCasa3d, vector2, tienePosicionFija, vector, m_pVVM.m_pDesEmv.GetRadioPivotado3d_LimiteCircular());
					break;
				case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_NULO:
					infoPosVisor = ControladorLimitesCasa3d.ELCASA3D_UserScroll(m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimiteCasa3d, vector2, tienePosicionFija, vector);
					break;
				}
				break;
			}
		}
		else
		{
			infoPosVisor = ControladorLimitesNinguno.ELN_UserScroll(m_vOffset, m_fZoom, vector2);
		}
		GotoLowLevel(infoPosVisor);
	}

	/// <summary>
	/// The zoom box rectangle, or an all-zero one when that box is not ok, is passed to every box
	/// limiter as the zoom limit.
	/// </summary>
	private void UserZoom3D(TVector2 vPosCenterDeseada, float fZoomDeseado, bool bNoCogerOtraPosCenter)
	{
		TInfoPosVisor infoPosVisor = new TInfoPosVisor();
		infoPosVisor.vPos = m_vOffset;
		infoPosVisor.fZoom = m_fZoom;
		TVector2 vector = TVector2.Zero;
		bool tienePosicionFija = m_pVVM.m_pDesEmv.TienePosicionFija();
		if (tienePosicionFija)
		{
			m_pVVM.m_pVisorMundo.GetTransformacionMundo().MundoAMapa(ref vector, m_pVVM.m_pDesEmv.GetPosGiro());
		}
		TRect limiteZoom = default(TRect);
		if (m_pCajaMaxZoom != null && m_pCajaMaxZoom.IsOk())
		{
			limiteZoom.CopyFrom(m_pCajaMaxZoom.GetRectLimite());
		}
		else
		{
			GlobalMembers.SetRect(ref limiteZoom, 0, 0, 0, 0);
		}
		if (m_pVVM.m_bLockMargenes && !m_pVVM.IsFree())
		{
			switch (GetTipoLimite())
			{
			case TTipoLimite.NINGUNO:
				infoPosVisor = ControladorLimitesNinguno.ELN_UserZoom(m_vOffset, m_fZoom, m_vSizeVisorPixel, vPosCenterDeseada, fZoomDeseado);
				break;
			case TTipoLimite.CASA_3D:
				switch (m_pVVM.m_pDesEmv.GetTipoPivotado3d())
				{
				case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_TIENDE_A_POSGIRO:
					infoPosVisor = ControladorLimitesCasa3d.ELCASA3D_UserZoom_TiendeAPosGiro(m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimiteCasa3d, vPosCenterDeseada, fZoomDeseado, tienePosicionFija, vector, m_pVVM.m_pDesEmv.GetZoomNoScrollPivotado3D_TiendeAPosGiro(), limiteZoom);
					break;
				case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_LIMITE_CIRCULAR:
					infoPosVisor = ControladorLimitesCasa3d.ELCASA3D_UserZoom_LimiteCircular(m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimiteCasa3d, vPosCenterDeseada, fZoomDeseado, tienePosicionFija, vector, m_pVVM.m_pDesEmv.GetRadioPivotado3d_LimiteCircular(), limiteZoom);
					break;
				case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_POLILINEA:
					infoPosVisor = ControladorLimitesCasa3d.ELCASA3D_UserZoom_Polilinea(m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimiteCasa3d, vPosCenterDeseada, fZoomDeseado, tienePosicionFija, vector, limiteZoom);
					break;
				case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_NULO:
					infoPosVisor = ControladorLimitesCasa3d.ELCASA3D_UserZoom(m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimiteCasa3d, vPosCenterDeseada, fZoomDeseado, tienePosicionFija, vector, limiteZoom);
					break;
				}
				break;
			}
		}
		else
		{
			infoPosVisor = ControladorLimitesNinguno.ELN_UserZoom(m_vOffset, m_fZoom, m_vSizeVisorPixel, vPosCenterDeseada, fZoomDeseado);
		}
		GotoLowLevel(infoPosVisor);
	}

	/// <summary>
	/// In addition to the Goto2D conditions, a dramatic window skips the limiters here. A
	/// circular-limit scene uses the plain box goto, without its radius.
	/// </summary>
	private void Goto3D(TVector2 vPosCenterDeseada, float fZoomDeseado, bool bPermitidoGotoLibre = false)
	{
		TInfoPosVisor infoPosVisor = new TInfoPosVisor();
		infoPosVisor.vPos = m_vOffset;
		infoPosVisor.fZoom = m_fZoom;
		if (!bPermitidoGotoLibre && m_pVVM.m_bLockMargenes && !m_pVVM.m_bVentanaDramatica && !m_pVVM.IsFree())
		{
			switch (GetTipoLimite())
			{
			case TTipoLimite.NINGUNO:
				infoPosVisor = ControladorLimitesNinguno.ELN_Goto(m_vSizeVisorPixel, vPosCenterDeseada, fZoomDeseado);
				break;
			case TTipoLimite.CASA_3D:
			{
				TVector2 vector = TVector2.Zero;
				bool tienePosicionFija = m_pVVM.m_pDesEmv.TienePosicionFija();
				if (tienePosicionFija)
				{
					m_pVVM.m_pVisorMundo.GetTransformacionMundo().MundoAMapa(ref vector, m_pVVM.m_pDesEmv.GetPosGiro());
				}
				switch (m_pVVM.m_pDesEmv.GetTipoPivotado3d())
				{
				case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_POLILINEA:
				{
					uint cantPuntosPivotado3D_Polilinea = m_pVVM.GetDescEscenario().GetCantPuntosPivotado3D_Polilinea();
					TVector3[] puntosPivotado3D_Polilinea = m_pVVM.GetDescEscenario().GetPuntosPivotado3D_Polilinea();
					TVector2[] puntosMapa = new TVector2[cantPuntosPivotado3D_Polilinea];
					if (puntosMapa != null && puntosPivotado3D_Polilinea != null)
					{
						for (uint indicePunto = 0u; indicePunto < cantPuntosPivotado3D_Polilinea; indicePunto++)
						{
							m_pVVM.GetTransformacionMundo().MundoAMapa(ref puntosMapa[indicePunto], puntosPivotado3D_Polilinea[indicePunto]);
						}
						infoPosVisor = ControladorLimitesCasa3d.ELCASA3D_Goto_Polilinea(m_vSizeVisorPixel, m_LimiteCasa3d, vPosCenterDeseada, fZoomDeseado, puntosMapa, cantPuntosPivotado3D_Polilinea);
						puntosMapa = null;
					}
					break;
				}
				case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_TIENDE_A_POSGIRO:
					infoPosVisor = ControladorLimitesCasa3d.ELCASA3D_Goto_TiendeAPosGiro(m_vSizeVisorPixel, m_LimiteCasa3d, vPosCenterDeseada, fZoomDeseado, tienePosicionFija, vector, m_pVVM.m_pDesEmv.GetZoomNoScrollPivotado3D_TiendeAPosGiro());
					break;
				case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_NULO:
				case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_LIMITE_CIRCULAR:
					infoPosVisor = ControladorLimitesCasa3d.ELCASA3D_Goto(m_vSizeVisorPixel, m_LimiteCasa3d, vPosCenterDeseada, fZoomDeseado, tienePosicionFija, vector);
					break;
				}
				break;
			}
			}
		}
		else
		{
			infoPosVisor = ControladorLimitesNinguno.ELN_Goto(m_vSizeVisorPixel, vPosCenterDeseada, fZoomDeseado);
		}
		GotoLowLevel(infoPosVisor);
	}

	/// <summary>
	/// The transform changes first, and the desired 3D centre is then projected with the new
	/// transform, so the goto lands on the rotated view.
	/// </summary>
	private void Gira2D(TAngulo Giro, TAngulo Inclinacion, TVector3 vPosCenterDeseada3d, float fZoomDeseado)
	{
		TInfoPosVisor infoPosVisor = new TInfoPosVisor();
		infoPosVisor.vPos = m_vOffset;
		infoPosVisor.fZoom = m_fZoom;
		if (m_pVVM.SetTransformacionMundo_O_Camara(Giro, Inclinacion, m_pVVM.GetPivote()))
		{
			UtWin32.Sleep(TIEMPOESPERAPOSICIONAMIENTOCAMARA);
		}
		TVector2 vector = default(TVector2);
		m_pVVM.m_pVisorMundo.GetTransformacionMundo().MundoAMapa(ref vector, vPosCenterDeseada3d);
		if (m_pVVM.m_bLockMargenes && !m_pVVM.IsFree())
		{
			switch (GetTipoLimite())
			{
			case TTipoLimite.RECT_2D:
				infoPosVisor = ControladorLimitesRect.ELR_Goto(m_vSizeVisorPixel, m_LimiteRect, vector, fZoomDeseado);
				break;
			case TTipoLimite.POLY_2D:
				infoPosVisor = ControladorLimitesPoly.ELP_Goto(m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimitePoly, vector, fZoomDeseado);
				break;
			case TTipoLimite.NINGUNO:
				infoPosVisor = ControladorLimitesNinguno.ELN_Goto(m_vSizeVisorPixel, vector, fZoomDeseado);
				break;
			}
		}
		else
		{
			infoPosVisor = ControladorLimitesNinguno.ELN_Goto(m_vSizeVisorPixel, vector, fZoomDeseado);
		}
		GotoLowLevel(infoPosVisor);
	}

	/// <summary>
	/// Order matters here. The fixed point is projected before the transform changes, and that
	/// projection is used to choose the rotation kind. The limits are then refreshed if pending,
	/// and the fixed point and the desired centre are projected again with the new transform. Two
	/// rebuilds are requested at the end because the box rectangle depends on the rotated
	/// transform.
	/// </summary>
	private void Gira3D(TAngulo Giro, TAngulo Inclinacion, TVector3 vPosCenterDeseada3d, float fZoomDeseado)
	{
		TInfoPosVisor infoPosVisor = new TInfoPosVisor();
		infoPosVisor.vPos = m_vOffset;
		infoPosVisor.fZoom = m_fZoom;
		Gira3D_vCentroPosFijaAntesCambioTranformacion = TVector2.Zero;
		bool tienePosicionFija = m_pVVM.m_pDesEmv.TienePosicionFija();
		if (tienePosicionFija)
		{
			m_pVVM.m_pVisorMundo.GetTransformacionMundo().MundoAMapa(ref Gira3D_vCentroPosFijaAntesCambioTranformacion, m_pVVM.m_pDesEmv.GetPosGiro());
		}
		if (m_pVVM.SetTransformacionMundo_O_Camara(Giro, Inclinacion, m_pVVM.GetPivote()))
		{
			UtWin32.Sleep(TIEMPOESPERAPOSICIONAMIENTOCAMARA);
		}
		if (IsPendienteUpdateInfoLimites())
		{
			UpdateInfoLimites();
		}
		Gira3D_vCentroPosFija = TVector2.Zero;
		if (tienePosicionFija)
		{
			m_pVVM.m_pVisorMundo.GetTransformacionMundo().MundoAMapa(ref Gira3D_vCentroPosFija, m_pVVM.m_pDesEmv.GetPosGiro());
		}
		m_pVVM.m_pVisorMundo.GetTransformacionMundo().MundoAMapa(ref Gira3D_vPosCenterDeseada, vPosCenterDeseada3d);
		if (m_pVVM.m_bLockMargenes && !m_pVVM.IsFree() && !m_pVVM.m_bVentanaDramatica)
		{
			switch (GetTipoLimite())
			{
			case TTipoLimite.NINGUNO:
				infoPosVisor = ControladorLimitesNinguno.ELN_Goto(m_vSizeVisorPixel, Gira3D_vPosCenterDeseada, fZoomDeseado);
				break;
			case TTipoLimite.CASA_3D:
				// The kind is chosen only while it is INDEFINIDO and is reused by later calls
				// until ReseteaGiro.
				if (m_LastTipoGiro == CControladorLimites.TTipoGiro.INDEFINIDO)
				{
					m_LastTipoGiro = ControladorLimitesCasa3d.ELCASA3D_GetTipoGiro(m_LastTipoGiro, m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimiteCasa3d, Gira3D_vPosCenterDeseada, fZoomDeseado, tienePosicionFija, Gira3D_vCentroPosFijaAntesCambioTranformacion);
				}
				// distanciaAPosGiro holds the distance from the rotation point to the requested centre. It stays
				// 0 when the scene has no fixed position.
				float distanciaAPosGiro = 0f;
				TVector3 vector;
				if (tienePosicionFija)
				{
					vector = default(TVector3);
					GlobalMembers.SubVector(ref vector, m_pVVM.m_pDesEmv.GetPosGiro(), vPosCenterDeseada3d);
					distanciaAPosGiro = GlobalMembers.ModVector(vector);
				}
				switch (m_pVVM.m_pDesEmv.GetTipoPivotado3d())
				{
				case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_POLILINEA:
				{
					uint cantPuntosPivotado3D_Polilinea = m_pVVM.GetDescEscenario().GetCantPuntosPivotado3D_Polilinea();
					TVector3[] puntosPivotado3D_Polilinea = m_pVVM.GetDescEscenario().GetPuntosPivotado3D_Polilinea();
					TVector2[] puntosMapa = new TVector2[cantPuntosPivotado3D_Polilinea];
					if (puntosMapa != null && puntosPivotado3D_Polilinea != null)
					{
						for (uint indicePunto = 0u; indicePunto < cantPuntosPivotado3D_Polilinea; indicePunto++)
						{
							m_pVVM.GetTransformacionMundo().MundoAMapa(ref puntosMapa[indicePunto], puntosPivotado3D_Polilinea[indicePunto]);
						}
						infoPosVisor = ControladorLimitesCasa3d.ELCASA3D_Gira_Polilinea(Gira3D_vPosCenterDeseada, m_LastTipoGiro, m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimiteCasa3d, fZoomDeseado, puntosMapa, cantPuntosPivotado3D_Polilinea);
						puntosMapa = null;
					}
					break;
				}
				case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_TIENDE_A_POSGIRO:
					// At or below the no-scroll zoom the kind is forced to PREFIJADO, and it stays
					// PREFIJADO for later calls.
					if (m_fZoom <= m_pVVM.m_pDesEmv.GetZoomNoScrollPivotado3D_TiendeAPosGiro())
					{
						m_LastTipoGiro = CControladorLimites.TTipoGiro.PREFIJADO;
					}
					infoPosVisor = ControladorLimitesCasa3d.ELCASA3D_Gira(Gira3D_vPosCenterDeseada, Gira3D_vCentroPosFija, m_LastTipoGiro, m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimiteCasa3d, fZoomDeseado, tienePosicionFija, distanciaAPosGiro);
					break;
				case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_LIMITE_CIRCULAR:
					infoPosVisor = ControladorLimitesCasa3d.ELCASA3D_Gira_LimiteCircular(Gira3D_vPosCenterDeseada, Gira3D_vCentroPosFija, m_LastTipoGiro, m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimiteCasa3d, fZoomDeseado, tienePosicionFija, distanciaAPosGiro, m_pVVM.m_pDesEmv.GetRadioPivotado3d_LimiteCircular());
					break;
				case CDescEscenario.TPivotado3d.TTipoPivotado3d.TPV3D_NULO:
					infoPosVisor = ControladorLimitesCasa3d.ELCASA3D_Gira(Gira3D_vPosCenterDeseada, Gira3D_vCentroPosFija, m_LastTipoGiro, m_vOffset, m_fZoom, m_vSizeVisorPixel, m_LimiteCasa3d, fZoomDeseado, tienePosicionFija, distanciaAPosGiro);
					break;
				}
				break;
			}
		}
		else
		{
			infoPosVisor = ControladorLimitesNinguno.ELN_Goto(m_vSizeVisorPixel, Gira3D_vPosCenterDeseada, fZoomDeseado);
		}
		GotoLowLevel(infoPosVisor);
		SetPendienteUpdateInfoLimites();
	}

	/// <summary>
	/// The single place where a position takes effect: it stores offset and zoom, pushes them to
	/// the world viewer, resets the idle timer and invalidates the cursor description. With no
	/// world viewer it returns before storing anything.
	/// </summary>
	private void GotoLowLevel(TInfoPosVisor InfoPos)
	{
		if (!(m_pVVM.m_pVisorMundo != null))
		{
			return;
		}
		m_vOffset = InfoPos.vPos;
		m_fZoom = InfoPos.fZoom;

		if (oldZoom != m_fZoom)
		{
			oldZoom = m_fZoom;
		}

		TVector2 vOffset = m_vOffset;
		// At zoom 1 the offset sent to the viewer is truncated toward zero, so (12.7, -3.4)
		// becomes (12, -3). This happens when there is no window manager or the manager asks for
		// whole-number scrolling; m_vOffset keeps the fractional value.
		if (m_fZoom == 1f && (m_pVVM.m_pGestorVentanasVisor == null || (m_pVVM.m_pGestorVentanasVisor != null && m_pVVM.m_pGestorVentanasVisor.GetScrollZoom1SoloEnteros())))
		{
			vOffset.x = (int)vOffset.x;
			vOffset.y = (int)vOffset.y;
		}
		m_pVVM.m_pVisorMundo.SetOffset(vOffset);
		m_pVVM.m_pVisorMundo.SetZoom(m_fZoom);
		m_iTimerSinModificar = 0;
		m_pVVM.InvalidaDescripcionPosicionCursor();
	}

	private void DrawTraza_CirculoDeLimiteCircular(CRenderContext pRC)
	{
	}

	private void DrawTraza_LineaDePolilinea(CRenderContext pRC)
	{
	}

	private void DrawTraza_DrawPoly(CRenderContext prc, CTransformacionVisor TransVisor, CPolygon2Concavo poly, uint uiColor)
	{
	}

	/// <summary>
	/// Picks the world point under the screen centre. It uses the given map, or else the scene's
	/// sector map by index; with neither, the centre is left unchanged. An inclination tangent of
	/// magnitude at most 1E-05 gives the origin, and a pick that misses lifts the map point to
	/// world at Z 0.
	/// </summary>
	private void GetCentroRotacion_2D(ref TVector3 pvCentroRotacion, CTransformacionMundo TransfMundo, CTransformacionVisor TransfVisor, CDescEscenario pDescEsc, TVector2 vCentroVisor, TFlagCentroRotacion uFlags, CMapa pMapaSec = null)
	{
		TVector2 vector = default(TVector2);
		TransfVisor.VisorAMapa(ref vector, vCentroVisor);
		CMundoSectores mundoSectores = Globals.g_pMundo.GetMundoSectores();
		uint indiceEscenario = pDescEsc.GetIndiceEscenario();
		CMapa cMapa = pMapaSec;
		if (cMapa == null && mundoSectores != null && indiceEscenario < mundoSectores.GetNumMapas())
		{
			cMapa = mundoSectores.GetMapa(indiceEscenario);
		}
		if (!(cMapa != null))
		{
			return;
		}
		if (!(Math.Abs(TransfMundo.GetTanInclinacion()) > 1E-05f))
		{
			pvCentroRotacion = TVector3.Zero;
			return;
		}
		TSector pSector = null;
		TVector3 worldPoint = default(TVector3);
		TPared pPared = null;
		float pfZ = 0f;
		if (cMapa.CalcPosCursorMundo(vector, TransfMundo, ref pSector, ref worldPoint, ref pPared, ref pfZ))
		{
			pvCentroRotacion = worldPoint;
			if ((uFlags & TFlagCentroRotacion.FLCROT_SI_CENTRO_EN_UNA_PARED_RETORNA_Z_PARED) != 0)
			{
				if (pPared != null)
				{
					pvCentroRotacion.z = pfZ;
				}
			}
		}
		else
		{
			TransfMundo.MapaAMundo(ref pvCentroRotacion, vector, 0f);
		}
	}

	/// <summary>
	/// Snaps the screen-centre map point to the nearest point of the pivot polyline and takes Z
	/// from that segment's ends. Equal ends give their shared Z, otherwise their average, so ends
	/// at 2 and 6 give 4 wherever on the segment the point falls.
	/// </summary>
	private void GetCentroRotacion_3D_Polilinea(ref TVector3 pvCentro, CTransformacionMundo TransfMundo, CTransformacionVisor TransfVisor, CDescEscenario pDescEsc, TVector2 vCentroVisor, TFlagCentroRotacion uFlags)
	{
		if ((uFlags & TFlagCentroRotacion.FLCROT_NO_USAR_LIMITACIONES) == 0)
		{
			uint cantPuntosPivotado3D_Polilinea = pDescEsc.GetCantPuntosPivotado3D_Polilinea();
			TVector3[] puntosPivotado3D_Polilinea = pDescEsc.GetPuntosPivotado3D_Polilinea();
			TVector2[] puntosMapa = new TVector2[cantPuntosPivotado3D_Polilinea];
			if (puntosMapa != null && puntosPivotado3D_Polilinea != null)
			{
				for (uint indicePunto = 0u; indicePunto < cantPuntosPivotado3D_Polilinea; indicePunto++)
				{
					TransfMundo.MundoAMapa(ref puntosMapa[indicePunto], puntosPivotado3D_Polilinea[indicePunto]);
				}
				TVector2 pvResult = default(TVector2);
				TransfVisor.VisorAMapa(ref pvResult, vCentroVisor);
				int indiceSegmento = Ut_GetPos_MasCercana_A_Polilinea(ref pvResult, pvResult, puntosMapa, cantPuntosPivotado3D_Polilinea);
				float z = 0f;
				if (puntosPivotado3D_Polilinea[indiceSegmento].z == puntosPivotado3D_Polilinea[indiceSegmento + 1].z)
				{
					z = puntosPivotado3D_Polilinea[indiceSegmento].z;
				}
				else
				{
					z = (puntosPivotado3D_Polilinea[indiceSegmento].z + puntosPivotado3D_Polilinea[indiceSegmento + 1].z) / 2f;
				}
				TransfMundo.MapaAMundo(ref pvCentro, pvResult, z);
				puntosMapa = null;
			}
		}
		else
		{
			GetCentroRotacion_3D_Ninguno(ref pvCentro, TransfMundo, TransfVisor, pDescEsc, vCentroVisor, uFlags);
		}
	}

	/// <summary>
	/// Lifts the screen-centre map point to the Z of the scene's rotation point.
	/// </summary>
	private void GetCentroRotacion_3D_TiendeAPosGiro(ref TVector3 pvCentroRotacion, CTransformacionMundo TransfMundo, CTransformacionVisor TransfVisor, CDescEscenario pDescEsc, TVector2 vCentroVisor, TFlagCentroRotacion uFlags)
	{
		if ((uFlags & TFlagCentroRotacion.FLCROT_NO_USAR_LIMITACIONES) == 0)
		{
			TVector2 vPosMapa = default(TVector2);
			TransfVisor.VisorAMapa(ref vPosMapa, vCentroVisor);
			TransfMundo.MapaAMundo(ref pvCentroRotacion, vPosMapa, pDescEsc.GetPosGiro().z);
		}
		else
		{
			GetCentroRotacion_3D_Ninguno(ref pvCentroRotacion, TransfMundo, TransfVisor, pDescEsc, vCentroVisor, uFlags);
		}
	}

	private void GetCentroRotacion_3D_Ninguno(ref TVector3 pvCentroRotacion, CTransformacionMundo TransfMundo, CTransformacionVisor TransfVisor, CDescEscenario pDescEsc, TVector2 vCentroVisor, TFlagCentroRotacion uFlags)
	{
		GetCentroRotacion_2D(ref pvCentroRotacion, TransfMundo, TransfVisor, pDescEsc, vCentroVisor, uFlags);
	}

	/// <summary>
	/// Viewer size in map units is pixels divided by zoom: 800 px at zoom 2 gives 400.
	/// </summary>
	public static void Ut_GetSizeVisorCoordMapa(ref TVector2 vSizeVisorResul, float fZoomActual, TVectorI2 vSizeVisorPixel)
	{
		float inversaZoom = 1f / fZoomActual;
		vSizeVisorResul.x = vSizeVisorPixel.x * inversaZoom;
		vSizeVisorResul.y = vSizeVisorPixel.y * inversaZoom;
	}

	/// <summary>
	/// Top-left corner from a centre by subtracting half the visible map size: centre 500, 800 px
	/// at zoom 2 gives 500 - 200 = 300.
	/// </summary>
	public static void Ut_GetPos_From_Center_to_LeftUp(ref TVector2 Result, TVector2 vPosCenter, float fZoom, TVectorI2 vSizeVisorPixel)
	{
		float inversaZoom = 1f / fZoom;
		Result.x = vPosCenter.x - vSizeVisorPixel.x * inversaZoom / 2f;
		Result.y = vPosCenter.y - vSizeVisorPixel.y * inversaZoom / 2f;
	}

	/// <summary>
	/// Reverse of the method above: adds half the visible size to a top-left corner, so 300 with
	/// 800 px at zoom 2 gives back 500.
	/// </summary>
	public static void Ut_GetPos_Inverse_From_Center_to_LeftUp(ref TVector2 Result, TVector2 vPosLeftUp, float fZoom, TVectorI2 vSizeVisorPixel)
	{
		float inversaZoom = 1f / fZoom;
		Result.x = vPosLeftUp.x + vSizeVisorPixel.x * inversaZoom / 2f;
		Result.y = vPosLeftUp.y + vSizeVisorPixel.y * inversaZoom / 2f;
	}

	/// <summary>
	/// Clamps into [0.001, 4]: 10 becomes 4 and 0 becomes 0.001. A NaN fails both comparisons and
	/// is returned as it is.
	/// </summary>
	public static float Ut_GetZoomMinMax2d(float fZoomDeseado)
	{
		float zoom = fZoomDeseado;
		if (zoom > ZOOMLIMITEDMAXIMOVISOR2D)
		{
			zoom = ZOOMLIMITEDMAXIMOVISOR2D;
		}
		if (zoom < ZOOMLIMITEDMINIMOVISOR2D)
		{
			zoom = ZOOMLIMITEDMINIMOVISOR2D;
		}
		return zoom;
	}

	/// <summary>
	/// Same clamp as the 2D version, with the 3D constants.
	/// </summary>
	public static float Ut_GetZoomMinMax3d(float fZoomDeseado)
	{
		float zoom = fZoomDeseado;
		if (zoom > ZOOMLIMITEDMAXIMOVISOR3D)
		{
			zoom = ZOOMLIMITEDMAXIMOVISOR3D;
		}
		if (zoom < ZOOMLIMITEDMINIMOVISOR3D)
		{
			zoom = ZOOMLIMITEDMINIMOVISOR3D;
		}
		return zoom;
	}

	/// <summary>
	/// Fills the eight corners of the map's bounding box: entries 0-3 form the max-Z face and 4-7
	/// the min-Z face, each going minX/minY, minX/maxY, maxX/maxY, maxX/minY. The array has to hold
	/// at least eight entries already.
	/// </summary>
	public static void Ut_CreaCajaAPartirDeMapa(TVector3[] paVertex, CMapa pMapa)
	{
		paVertex[0].x = pMapa.GetMinX();
		paVertex[0].y = pMapa.GetMinY();
		paVertex[0].z = pMapa.GetMaxZ();
		paVertex[1].x = pMapa.GetMinX();
		paVertex[1].y = pMapa.GetMaxY();
		paVertex[1].z = pMapa.GetMaxZ();
		paVertex[2].x = pMapa.GetMaxX();
		paVertex[2].y = pMapa.GetMaxY();
		paVertex[2].z = pMapa.GetMaxZ();
		paVertex[3].x = pMapa.GetMaxX();
		paVertex[3].y = pMapa.GetMinY();
		paVertex[3].z = pMapa.GetMaxZ();
		paVertex[4].x = pMapa.GetMinX();
		paVertex[4].y = pMapa.GetMinY();
		paVertex[4].z = pMapa.GetMinZ();
		paVertex[5].x = pMapa.GetMinX();
		paVertex[5].y = pMapa.GetMaxY();
		paVertex[5].z = pMapa.GetMinZ();
		paVertex[6].x = pMapa.GetMaxX();
		paVertex[6].y = pMapa.GetMaxY();
		paVertex[6].z = pMapa.GetMinZ();
		paVertex[7].x = pMapa.GetMaxX();
		paVertex[7].y = pMapa.GetMinY();
		paVertex[7].z = pMapa.GetMinZ();
	}

	public static void Ut_DrawCruzEnPunto(CRenderContext pRC, TVector2 vPunto, byte ucR, byte ucG, byte ucB)
	{
	}

	public static void Ut_DrawCruzEnPunto(CRenderContext pRC, TVectorI2 vPunto, byte ucR, byte ucG, byte ucB)
	{
	}

	/// <summary>
	/// Finds the point on the polyline nearest to vPuntoCheck and writes it to pvResult. The return
	/// value is the index of the start of the chosen segment, so callers read points [ret] and [ret
	/// + 1]. It needs at least two points: with fewer the loop never runs, indiceMasCercano stays -1 and the
	/// indexing after the loop fails.
	/// </summary>
	public static int Ut_GetPos_MasCercana_A_Polilinea(ref TVector2 pvResult, TVector2 vPuntoCheck, TVector2[] paPuntos, uint uCantPuntos)
	{
		TVector2 direccion = default(TVector2);
		TVector2 direccionMejor = default(TVector2);
		float distancia = 0f;
		float distanciaMinima = float.MaxValue;
		int indiceMasCercano = -1;
		float t = 0f;
		// Segment i runs from point i toward point i-1, with direccion = p[i-1] - p[i]. The
		// smallest absolute distance wins, and on a tie the first segment is kept.
		for (int i = 1; i < uCantPuntos; i++)
		{
			direccion.x = paPuntos[i - 1].x - paPuntos[i].x;
			direccion.y = paPuntos[i - 1].y - paPuntos[i].y;
			distancia = Math.Abs(Geometry.geom2d_signed_dist_point_to_segment(vPuntoCheck.x, vPuntoCheck.y, paPuntos[i].x, paPuntos[i].y, direccion.x, direccion.y));
			if (distancia < distanciaMinima)
			{
				distanciaMinima = distancia;
				indiceMasCercano = i;
				direccionMejor = direccion;
			}
		}
		// t is measured along direccion from point i, so t > 1 lies past p[i-1] and t < 0 before
		// p[i], and the result is clamped to the nearer end.
		Geometry.geom2d_project_point_on_line(vPuntoCheck.x, vPuntoCheck.y, paPuntos[indiceMasCercano].x, paPuntos[indiceMasCercano].y, direccionMejor.x, direccionMejor.y, ref t, ref distancia);
		if (t > 1f)
		{
			pvResult = paPuntos[indiceMasCercano - 1];
		}
		else if (t < 0f)
		{
			pvResult = paPuntos[indiceMasCercano];
		}
		else
		{
			pvResult.x = paPuntos[indiceMasCercano].x + direccionMejor.x * t;
			pvResult.y = paPuntos[indiceMasCercano].y + direccionMejor.y * t;
		}
		return indiceMasCercano - 1;
	}

	/// <summary>
	/// Returns the Z at parameter s of the line vP0 + s·D, where s locates vP1 along D in XY. A
	/// direction with no XY part gives vP0.z. With D.x = 0, s comes from the y equation: vP0 =
	/// (0,0,1), D = (0,2,4) and vP1.y = 1 give s = 0.5 and Z = 3.
	/// </summary>
	public static float Ut_GetZ_PuntoProyectadoEnRecta3d(TVector3 vP0, TVector3 D, TVector3 vP1)
	{
		float result;
		if (D.x == 0f && D.y == 0f)
		{
			result = vP0.z;
		}
		else if (D.x == 0f)
		{
			float s = (vP1.y - vP0.y) / D.y;
			result = vP0.z + s * D.z;
		}
		else
		{
			// paramPerpendicular is the perpendicular parameter and s the parameter along D. s is
			// recovered from the x equation, which is why the D.x = 0 case has its own branch.
			float paramPerpendicular = (D.x * (vP0.y - vP1.y) + D.y * (vP1.x - vP0.x)) / (D.x * D.x + D.y * D.y);
			float s = (vP1.x - vP0.x - paramPerpendicular * D.y) / D.x;
			result = vP0.z + s * D.z;
		}
		return result;
	}
}
