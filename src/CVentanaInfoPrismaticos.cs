/*
 * Holds a popup window that shows information about the CBicho passed to SetBichoParaInfo. Init
 * creates its own graphics library from a fixed .grl path, then loads the background and life-bar
 * bitmaps from it. Each step runs only if the previous one returned 0, and the first failure's 1
 * is returned. SetPos sizes the window to the background bitmap, so it has an effect only once the
 * window is OK.
 */
using UnityEngine;

public class CVentanaInfoPrismaticos : V_CVentana
{
	private const string NOMBRE_RECURSO_BITMAP_FONDO = "FondoInfoPrismaticos";

	private const string NOMBRE_RECURSO_BITMAP_BARRA_VIDA = "BarraVidaInfoPrismaticos";

	private CBitmap m_pBitmapFondo;

	private CBitmap m_pBitmapBarraVida;

	private CBicho m_pBichoParaInfo;

	private CGraphicsResourceLibrary m_pResourceLibrary;

	public CVentanaInfoPrismaticos()
	{
	}

	public override int Init(int iPeso)
	{
		int result = 0;
		BorraVars();
		result = base.Init(iPeso, "VENTANA INFO PRISMATICOS");
		if (result == 0)
		{
			m_pResourceLibrary = new CGraphicsResourceLibrary();
			// A library Init result of 1 counts as a failure and stops the bitmap loads.
			if (m_pResourceLibrary == null || m_pResourceLibrary.Init("DATA\\INTERFAZ\\InfoPrismaticos.grl") == 1)
			{
				result = 1;
			}
		}
		if (result == 0)
		{
			result = CargaBitmapFondo();
		}
		if (result == 0)
		{
			result = CargaBitmapBarraVida();
		}
		return result;
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public void BorraVars()
	{
		m_pBitmapFondo = null;
		m_pBitmapBarraVida = null;
		m_pResourceLibrary = null;
		m_pBichoParaInfo = null;
	}

	public void LiberaVars()
	{
		m_pResourceLibrary = null;
	}

	public override void Draw(CRenderContext pRC)
	{
	}

	public void SetBichoParaInfo(CBicho pBicho)
	{
		m_pBichoParaInfo = pBicho;
	}

	public void SetPos(int iX, int iY)
	{
		// Guarded by m_bOk because the background bitmap, which gives the window size, is loaded
		// only by a successful Init.
		if (m_bOk)
		{
			TRect iRect = default(TRect);
			iRect.x = iX;
			iRect.y = iY;
			// The window is always exactly the background bitmap's size; only the position comes
			// from the caller.
			iRect.w = (int)m_pBitmapFondo.GetWidth();
			iRect.h = (int)m_pBitmapFondo.GetHeight();
			V_SetRect(iRect);
		}
	}

	private int CargaBitmapFondo()
	{
		// Returns 1 when there is no library or the named bitmap is not in it.
		if (m_pResourceLibrary != null)
		{
			m_pBitmapFondo = m_pResourceLibrary.GetBitmapByName("FondoInfoPrismaticos");
		}
		if (m_pBitmapFondo == null)
		{
			return 1;
		}
		return 0;
	}

	private int CargaBitmapBarraVida()
	{
		if (m_pResourceLibrary != null)
		{
			m_pBitmapBarraVida = m_pResourceLibrary.GetBitmapByName("BarraVidaInfoPrismaticos");
		}
		if (m_pBitmapBarraVida == null)
		{
			return 1;
		}
		return 0;
	}

	private void DrawRango(CRenderContext pRCLocal, TVectorI2 pv2Offset)
	{
	}

	private void DrawArma(CRenderContext pRCLocal, TVectorI2 pv2Offset)
	{
	}

	private void DrawSale(CRenderContext pRCLocal, TVectorI2 pv2Offset)
	{
	}

	private void DrawVida(CRenderContext pRCLocal, TVectorI2 pv2Offset)
	{
	}
}
