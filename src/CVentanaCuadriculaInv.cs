/*
 * Shows one character's inventory grid as a window and turns mouse input into grid cells for a
 * CInterfazInventario. Init stores the grid and the interface, picks the grid bitmap and the
 * weapon bitmap from the grid's type, and sizes the window to the grid bitmap at (x, y). Positions
 * pass through four spaces: screen, window, grid-area pixels (window minus a fixed (15, 18)) and
 * 50-pixel cells. EvRaton and GetToolTip go from screen to cell; GetPosPantallaObjeto goes back
 * from cell to screen. Between events, the fields remember which object is being dragged, which is
 * selected from the console and which foreign object hovers over the grid, as the interface
 * reports them.
 */
using I2.Loc;
using UnityEngine;

public class CVentanaCuadriculaInv : V_CVentana
{
	private const int NOMBRE_POSICION_Y = -7;

	private const int NOMBRE_POSICION_X = 0;

	private const string BMP_PISTOLA = "Cuadpistola";

	private const string BMP_FUSIL = "Cuadfusil";

	private const string BMP_BAZOOKA = "Cuadbazooka";

	private const int OFFSET_NUMERITO_X = -4;

	private const int OFFSET_NUMERITO_Y = -7;

	private CCuadriculaInv m_pCuadricula;

	private CInterfazInventario m_pInterfazInv;

	private CBitmap m_pBCuad;

	private CBitmap m_pBArma;

	/// <summary>
	/// Non-null while an object is being dragged. Its position is kept in screen coordinates.
	/// </summary>
	private TInfoObjeto m_pObjetoArrastrandose;

	private TVectorI2 m_PosObjetoArrastrandose;

	private TVectorI2 m_OffsetObjeto;

	/// <summary>
	/// Created in Init and filled by copying. A null pBicho on it marks that no foreign object is
	/// present.
	/// </summary>
	private TInfoObjeto m_pObjetoAjeno;

	private TVectorI2 m_PosObjetoAjeno;

	private TInfoObjeto m_pObjetoSelConsola;

	private TVectorI2 m_PosObjetoSelConsola;

	private CBicho m_pBichoNoDibujar;

	public CVentanaCuadriculaInv()
	{
	}

	/// <summary>
	/// Returns 0 when the window ended up initialised and 1 otherwise; the return value follows IsOk, not
	/// result.
	/// </summary>
	public int Init(int _iPeso, CCuadriculaInv _pCuadricula, CInterfazInventario _pInterfazInv, int x, int y)
	{
		int result = 0;
		BorraVars();
		// The fields below are set only after the base Init succeeds; on failure they stay as
		// BorraVars left them.
		result = base.Init(_iPeso);
		if (result == 0)
		{
			m_pCuadricula = _pCuadricula;
			m_pInterfazInv = _pInterfazInv;
			TInfoCuadricula cuadrInfo = m_pCuadricula.GetInfoCuadricula();
			m_pBCuad = Globals.g_pInventario.GetLibreriaInventario().GetBitmapByName(InfoCuadricula.FindNombreGFXCuadriculaPorId(cuadrInfo.TipoCuadricula));
			// Only these three grid types get a weapon bitmap; any other type leaves m_pBArma
			// null.
			switch (cuadrInfo.TipoCuadricula)
			{
			case TipoCuadricula.Val.CUADRICULA_FUSILERO:
				m_pBArma = Globals.g_pInventario.GetLibreriaInventario().GetBitmapByName("Cuadfusil");
				break;
			case TipoCuadricula.Val.CUADRICULA_PISTOLERO:
				m_pBArma = Globals.g_pInventario.GetLibreriaInventario().GetBitmapByName("Cuadpistola");
				break;
			case TipoCuadricula.Val.CUADRICULA_BAZOKERO:
				m_pBArma = Globals.g_pInventario.GetLibreriaInventario().GetBitmapByName("Cuadbazooka");
				break;
			}
			// If the grid bitmap is not found, the window rect is never set, yet the return value
			// still depends only on IsOk.
			if (m_pBCuad != null)
			{
				TRect rec = default(TRect);
				GlobalMembers.SetRect(ref rec, x, y, (int)m_pBCuad.GetWidth(), (int)m_pBCuad.GetHeight());
				V_SetRect(rec);
			}
			m_pObjetoAjeno = new TInfoObjeto();
		}
		if (result != 0)
		{
			LiberaVars();
			base.End();
		}
		return (!IsOk()) ? 1 : 0;
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public override void EvRaton(ModosAplicacionEventos.Val Modo, TEvInput pEvInput)
	{
		// Click events and non-drag moves convert screen → window → grid area → cell before
		// notifying, so the interface receives cell indices.
		switch (pEvInput.Tipo)
		{
		case TEvInput.TTipo.LEFTCLICK:
		{
			TVectorI2 pos = new TVectorI2(pEvInput.Mouse.x, pEvInput.Mouse.y);
			TVectorI2 pCoordVentana = PantallaAVentana(pos);
			TVectorI2 pCoordCuadricula = VentanaACuadricula(pCoordVentana);
			TVectorI2 pCoordGrid = CuadriculaAGrid(pCoordCuadricula);
			m_pInterfazInv.Cuadricula_NotificaLEFTCLICK(this, pEvInput, pCoordGrid.x, pCoordGrid.y);
			break;
		}
		case TEvInput.TTipo.MOUSEMOVE:
			// While dragging, the object's screen position becomes the mouse position minus the
			// grab offset. For example, mouse (300, 200) with offset (20, 10) gives (280, 190).
			// The interface then gets raw screen coordinates, not a cell.
			if (m_pObjetoArrastrandose != null)
			{
				TVectorI2 pos = new TVectorI2(pEvInput.Mouse.x, pEvInput.Mouse.y);
				GlobalMembers.SubVector(ref m_PosObjetoArrastrandose, pos, m_OffsetObjeto);
				m_pInterfazInv.Cuadricula_NotificaMouseMove(this, pos.x, pos.y);
			}
			else
			{
				TVectorI2 pos = new TVectorI2(pEvInput.Mouse.x, pEvInput.Mouse.y);
				TVectorI2 pCoordVentana = PantallaAVentana(pos);
				TVectorI2 pCoordCuadricula = VentanaACuadricula(pCoordVentana);
				TVectorI2 pCoordGrid = CuadriculaAGrid(pCoordCuadricula);
				m_pInterfazInv.Cuadricula_NotificaMouseMove(this, pCoordGrid.x, pCoordGrid.y);
			}
			break;
		case TEvInput.TTipo.RIGHTCLICK:
		case TEvInput.TTipo.RIGHTDOUBLECLICK:
		{
			TVectorI2 pos = new TVectorI2(pEvInput.Mouse.x, pEvInput.Mouse.y);
			TVectorI2 pCoordVentana = PantallaAVentana(pos);
			TVectorI2 pCoordCuadricula = VentanaACuadricula(pCoordVentana);
			TVectorI2 pCoordGrid = CuadriculaAGrid(pCoordCuadricula);
			m_pInterfazInv.Cuadricula_NotificaRightClick(this, pEvInput, pCoordGrid.x, pCoordGrid.y);
			break;
		}
		}
	}

	public override void EvCapturaRatonPerdida()
	{
	}

	public override void Draw(CRenderContext prc)
	{
	}

	public CCuadriculaInv GetCuadricula()
	{
		return m_pCuadricula;
	}

	public void ObjetoArrastrandose(TInfoObjeto pObjeto, TVectorI2 PosObjeto, TVectorI2 Offset)
	{
		m_pObjetoArrastrandose = pObjeto;
		m_PosObjetoArrastrandose = PosObjeto;
		m_OffsetObjeto = Offset;
	}

	public void RecuperaObjetoArrastrado()
	{
		m_pObjetoArrastrandose = null;
	}

	public void ObjetoSelConsola(TInfoObjeto pObjeto, TVectorI2 PosObjeto)
	{
		m_pObjetoSelConsola = pObjeto;
		m_PosObjetoSelConsola = PosObjeto;
	}

	public void DeseleccionaObjetoSelConsola()
	{
		m_pObjetoSelConsola = null;
		m_PosObjetoSelConsola = TVectorI2.Zero;
	}

	public CBicho GetPropietario()
	{
		return m_pCuadricula.GetPropietario();
	}

	public void ObjetoAjenoSobreCuadricula(TInfoObjeto pObjeto, TVectorI2 PosObj)
	{
		// A null object clears only pBicho, which ActualizaCoordenadasObjetoSelConsola reads as
		// "no foreign object"; the rest of the copied data stays.
		if (pObjeto != null)
		{
			// The data is copied into the instance created in Init instead of keeping the caller's
			// reference.
			m_pObjetoAjeno.CopyFrom(pObjeto);
			m_PosObjetoAjeno = PosObj;
			Debug.Log(("[DEV] ObjetoAjenoSobreCuadricula --> " + PosObj.x + " , " + PosObj.y));
		}
		else
		{
			Debug.Log("[DEV] ObjetoAjenoSobreCuadricula --> NULL");
			m_pObjetoAjeno.pBicho = null;
		}
	}

	public override bool V_GetRectOcultas(ref TRect Rect)
	{
		return false;
	}

	public override string GetToolTip(int x, int y)
	{
		TVectorI2 pCoordVentana = PantallaAVentana(new TVectorI2(x, y));
		TVectorI2 pCoordCuadricula = VentanaACuadricula(pCoordVentana);
		TVectorI2 pCoordGrid = CuadriculaAGrid(pCoordCuadricula);
		TInfoObjeto objetoEnCoordenadasCuadricula = m_pCuadricula.GetObjetoEnCoordenadasCuadricula(pCoordGrid.x, pCoordGrid.y);
		// An empty cell returns the generic string found by its four-character id; an occupied
		// cell returns the occupant's tooltip.
		if (objetoEnCoordenadasCuadricula == null)
		{
			return Globals.g_pGestorStrGlobal.FindString(Base.STR2FLI('V', 'I', 'N', 'V'), false);
		}
		return objetoEnCoordenadasCuadricula.pBicho.GetToolTip(false);
	}

	public void GetPosPantallaObjeto(ref TVectorI2 pPosPant, TInfoObjeto pObjeto)
	{
		// Goes cell → grid pixels → window → screen. For example, cell (2, 1) becomes (100, 50),
		// then (115, 68) in the window, before VentanaAPantalla.
		TVectorI2 v2CoordGrid = default(TVectorI2);
		GlobalMembers.SetVector(ref v2CoordGrid, pObjeto.coordx, pObjeto.coordy);
		TVectorI2 v2CoordCuadricula = GridACuadricula(v2CoordGrid);
		TVectorI2 v2CoordVentana = CuadriculaAVentana(v2CoordCuadricula);
		pPosPant = VentanaAPantalla(v2CoordVentana);
	}

	public TVectorI2 VentanaACuadricula(TVectorI2 v2CoordVentana)
	{
		TVectorI2 result = default(TVectorI2);
		GlobalMembers.SubVector(ref result, v2CoordVentana, GetOffsetCuadricula());
		return result;
	}

	public TVectorI2 CuadriculaAVentana(TVectorI2 v2CoordCuadricula)
	{
		TVectorI2 result = default(TVectorI2);
		GlobalMembers.AddVector(ref result, v2CoordCuadricula, GetOffsetCuadricula());
		return result;
	}

	/// <summary>
	/// Cells are 50 pixels square, so cell (3, 2) starts at grid-area pixel (150, 100).
	/// </summary>
	public TVectorI2 GridACuadricula(TVectorI2 v2CoordGrid)
	{
		return new TVectorI2
		{
			x = v2CoordGrid.x * 50,
			y = v2CoordGrid.y * 50
		};
	}

	/// <summary>
	/// The console selection is stored in window coordinates. A dragged object, or else an existing
	/// foreign object, is moved to the same spot converted to screen coordinates.
	/// </summary>
	public void ActualizaCoordenadasObjetoSelConsola(TVectorI2 CoordsObjetoSelConsola)
	{
		TVectorI2 v2CoordGrid = CoordsObjetoSelConsola;
		TVectorI2 v2CoordCuadricula = GridACuadricula(v2CoordGrid);
		m_PosObjetoSelConsola = CuadriculaAVentana(v2CoordCuadricula);
		if (m_pObjetoArrastrandose != null)
		{
			m_PosObjetoArrastrandose = VentanaAPantalla(m_PosObjetoSelConsola);
		}
		else
		{
			if (m_pObjetoAjeno.pBicho != null)
			{
				m_PosObjetoAjeno = VentanaAPantalla(m_PosObjetoSelConsola);
			}
		}
	}

	public void SetNoDibujar(CBicho pBicho)
	{
		m_pBichoNoDibujar = pBicho;
	}

	public void UnSetNoDibujar()
	{
		SetNoDibujar(null);
	}

	/// <summary>
	/// Fixed inset of the grid area inside the window. Changing it shifts every conversion and
	/// GetRectCuadricula together.
	/// </summary>
	private TVectorI2 GetOffsetCuadricula()
	{
		return new TVectorI2(15, 18);
	}

	private TRect GetRectCuadricula()
	{
		TInfoCuadricula infoCuadricula = m_pCuadricula.GetInfoCuadricula();
		TVectorI2 vOrigen = default(TVectorI2);
		GlobalMembers.AddVector(ref vOrigen, GetOrigenVentana(), GetOffsetCuadricula());
		TRect result = default(TRect);
		// The rect starts at the window origin plus the inset and spans the cell counts times 50;
		// a 4×3 grid gives 200×150.
		GlobalMembers.SetRect(ref result, vOrigen.x, vOrigen.y, infoCuadricula.iAncho * 50, infoCuadricula.iAlto * 50);
		return result;
	}

	/// <summary>
	/// Integer division truncates toward zero, so grid-area point (120, 49) gives cell (2, 0).
	/// Points up to 49 pixels left of or above the grid area also give cell 0, since -5 / 50 = 0.
	/// </summary>
	private TVectorI2 CuadriculaAGrid(TVectorI2 v2CoordCuadricula)
	{
		return new TVectorI2
		{
			x = v2CoordCuadricula.x / 50,
			y = v2CoordCuadricula.y / 50
		};
	}

	/// <summary>
	/// Moves a grid-area point to its cell's corner: (120, 75) becomes cell (2, 1), then (100, 50).
	/// </summary>
	private TVectorI2 SnapToGrid(TVectorI2 v2CoordCuadricula)
	{
		TVectorI2 v2CoordGrid = CuadriculaAGrid(v2CoordCuadricula);
		return GridACuadricula(v2CoordGrid);
	}

	private void BorraVars()
	{
		m_pCuadricula = null;
		m_pBCuad = null;
		m_pBArma = null;
		m_pInterfazInv = null;
		m_pObjetoArrastrandose = null;
		m_pObjetoAjeno = null;
		m_pObjetoSelConsola = null;
		m_PosObjetoSelConsola = TVectorI2.Zero;
		m_pBichoNoDibujar = null;
	}

	/// <summary>
	/// Drops the foreign-object instance that Init created.
	/// </summary>
	private void LiberaVars()
	{
		m_pObjetoAjeno = null;
	}

	public string GetNombre()
	{
		uint id = 0u;
		string result = null;
		CBicho propietario = GetPropietario();
		// A TPB_CHUSMA owner skips the table lookup. It, and any owner whose id stays 0, gets its
		// tooltip as the name.
		if (propietario.GetTipoBicho() != TipoBicho.TPB_CHUSMA)
		{
			id = TablaInfo.FindFLIPorBicho(propietario);
		}
		if (id != 0)
		{
			result = Globals.g_pGestorStrGlobal.FindString(id, true);
			// The string found by id is used as a key under "CharacterNames/" for the localisation
			// lookup.
			result = LocalizationManager.GetTranslation("CharacterNames/" + result);
		}
		else
		{
			result = propietario.GetToolTip(false);
		}
		return result;
	}

	private void DrawFondoArma(CRenderContext prc, TVectorI2 vOffset)
	{
	}

	private void DrawNombreAliado(CRenderContext prc, TVectorI2 vOffset)
	{
	}

	private void DrawCuadriculasObjetoArrastrado(CRenderContext pRC, TVectorI2 v2Offset)
	{
	}

	private void DrawRecuadroObjetoSelConsola(CRenderContext pRC)
	{
	}

	private void DrawObjetosYNumeritos(CRenderContext pRC, TVectorI2 vOffset)
	{
	}

	private void DrawFondosNoMovibles(CRenderContext pRC, TVectorI2 vOffset)
	{
	}

	private void DrawDocsColditz(CRenderContext prc, CBicho pDocsColditz, TVectorI2 Pos)
	{
	}
}
