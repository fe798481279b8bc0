/// <summary>
/// Holds a grid of icon bitmaps and places itself as a rectangle around a requested centre, kept
/// inside a fixed 0,0,640,480 area. Init sets up the base window, stores the icon size and
/// allocates the bitmap arrays, undoing this with LiberaVars and base.End on failure. Muestra then
/// copies the grid's bitmaps and computes the cursor's linear index. It also sizes the dock as icon
/// size times grid size and places the draw origin at the first icon's centre. FittedCoord and
/// FittedRect do the per-axis clamping.
/// </summary>
public class V_CDock : V_CVentana
{
	// Vars
	TVectorI2 m_vi2Centro;
	TVectorI2 m_vi2TamGrid;
	TVectorI2 m_vi2TamIcono;
	TVectorI2 m_vi2DrawPos;
	int m_iIndiceCursor;
	CBitmap[] m_paBitmaps;
	CBitmap[] m_paBitmapsSel;
	uint m_uBitmapSelActual;
	uint m_uNumBitmapsSel;

	// Metodos
	public V_CDock()
	{
	}

	/// <summary>
	/// End and BorraVars run first, so a repeated Init drops earlier arrays and vectors. A nonzero
	/// return means failure and leaves the window ended.
	/// </summary>
	public int Init(int iPeso, string pszTitulo, TVectorI2 vi2TamIcono, uint uMaxBitmaps, CBitmap[] paBitmapsSel, uint uNumBitmapsSel)
	{
		End();

		BorraVars();

		int rval = 0;
		m_uNumBitmapsSel = uNumBitmapsSel;
		if (rval == 0)
		{
			rval = base.Init(iPeso, pszTitulo);
		}
		m_vi2TamIcono = vi2TamIcono;

		if (rval == 0)
		{
			// Muestra replaces this array with one sized to the grid, so uMaxBitmaps only matters
			// until the first Muestra.
			m_paBitmaps = new CBitmap[(int)uMaxBitmaps];
			if (m_paBitmaps == null)
			{
				rval = 1;
			}
			else
			{
				rval = 0;
			}
		}

		// With uNumBitmapsSel equal to zero, the selected-bitmap array stays null.
		if (rval == 0 && uNumBitmapsSel != 0)
		{
			m_paBitmapsSel = new CBitmap[(int)uNumBitmapsSel];

			if (m_paBitmapsSel == null)
			{
				rval = 1;
			}
			else
			{
				rval = 0;
			}
		}

		if (rval != 0)
		{
			LiberaVars();
			base.End();
		}
		return rval;
	}

	public override void End()
	{
		if (IsOk() != false)
		{
			LiberaVars();
			base.End();
		}
	}


	public override void Draw(CRenderContext pRC)
	{

	}

	public void Muestra(TVectorI2 vi2Centro, TVectorI2 vi2PosCursor, TVectorI2 vi2TamGrid, CBitmap[] paBitmaps)
	{
		m_vi2TamGrid = vi2TamGrid;
		// Row-major index: cursor (2,1) in a 4-wide grid gives 1*4+2 = 6.
		m_iIndiceCursor = vi2PosCursor.y * vi2TamGrid.x + vi2PosCursor.x;
		m_paBitmaps = new CBitmap[vi2TamGrid.x * vi2TamGrid.y];

		// paBitmaps must hold at least x*y entries. The references are copied into the dock's own
		// array, while the bitmaps themselves are shared.
		for (int i = 0; i < vi2TamGrid.x * vi2TamGrid.y; i++)
		{
			m_paBitmaps[i] = paBitmaps[i];
		}
		int iWidth = m_vi2TamIcono.x * vi2TamGrid.x;
		int iHeight = m_vi2TamIcono.y * vi2TamGrid.y;
		TRect theRect = new TRect();
		GlobalMembers.SetRect(ref theRect, 0, 0, 640, 480);
		TRect rectDock = FittedRect(vi2Centro, new TVectorI2(iWidth, iHeight), theRect);
		V_SetRect(rectDock);
		// The draw position is the centre of the top-left icon. With 32x32 icons and the rect at
		// (100,40), it is (116,56).
		m_vi2DrawPos.x = rectDock.x + (m_vi2TamIcono.x >> 1);
		m_vi2DrawPos.y = rectDock.y + (m_vi2TamIcono.y >> 1);
	}

	private void BorraVars()
	{
		m_vi2Centro = TVectorI2.Zero;
		m_vi2TamGrid = TVectorI2.Zero;
		m_vi2TamIcono = TVectorI2.Zero;
		m_vi2DrawPos = TVectorI2.Zero;
		m_paBitmaps = null;
		m_paBitmapsSel = null;
		m_iIndiceCursor = 0;
	}


	private void LiberaVars()
	{
		m_paBitmaps = null;
		m_paBitmapsSel = null;
	}

	/// <summary>
	/// Returns the start of a span of iW+1 centred on iCenter. The span is pushed up if it starts
	/// below iLower, then pushed down if it ends past iLower+iLimW, and the second push wins.
	/// Example: centre 630, width 100 and limits 0..640 give a span of 101 that starts at 580 and
	/// ends at 681, which is shifted by -41 to start at 539.
	/// </summary>
	static int FittedCoord(int iCenter, int iW, int iLower, int iLimW)
	{
		++iW;
		int iSta = iCenter - (iW >> 1);
		int iEnd = iSta + iW;
		int iMax = iLower + iLimW;
		int iAux = (iLower) - iSta;

		if (iAux > 0)
		{
			iSta += iAux;
		}

		iAux = iMax - iEnd;

		if (iAux < 0)
		{
			iSta += iAux;
		}
		return iSta;
	}
	static TRect FittedRect(TVectorI2 vi2Centro, TVectorI2 vi2Dims, TRect RectLims)
	{
		TRect rval = new TRect();

		GlobalMembers.SetRect(ref rval,
				  FittedCoord(vi2Centro.x, vi2Dims.x, RectLims.x, RectLims.w),
				  FittedCoord(vi2Centro.y, vi2Dims.y, RectLims.y, RectLims.h),
				  vi2Dims.x,
				  vi2Dims.y);

		return rval;
	}
}
