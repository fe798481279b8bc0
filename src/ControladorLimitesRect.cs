/// <summary>
/// Computes a viewer's zoom and top-left position over a rectangular map of size vLimite, keeping
/// the view inside the map. The three public entry points (scroll, zoom around a centre, jump to a
/// centre) clamp the zoom with Ut_GetZoomValido_LR where needed and then clamp the position with
/// Ut_GetOffset_LR. Each writes its result into a static TInfoPosVisor of its own and returns it.
/// The zoom entry point also keeps previousZoom between calls for one map.
/// </summary>
public static class ControladorLimitesRect
{
	private static TInfoPosVisor s_ELR_UserScroll_TInfoPosVisor = new TInfoPosVisor();
	public static TInfoPosVisor ELR_UserScroll(TVector2 vPosActual, float fZoomActual, TVectorI2 vSizeVisorPixel, TVectorI2 vLimite, TVector2 vScroll)
	{
		s_ELR_UserScroll_TInfoPosVisor.fZoom = fZoomActual;
		// The zoom is passed through unchanged; only the moved position is clamped.
		s_ELR_UserScroll_TInfoPosVisor.vPos = Ut_GetOffset_LR(new TVector2(vPosActual.x + vScroll.x, vPosActual.y + vScroll.y), fZoomActual, vSizeVisorPixel, vLimite);
		return s_ELR_UserScroll_TInfoPosVisor;
	}

	/// <summary>
	/// Starts at -1 and is updated only on the TU05 branch, so it holds the last zoom returned
	/// there.
	/// </summary>
	private static float previousZoom = -1;
	private static TInfoPosVisor m_ELR_UserZoom_TInfoPosVisor = new TInfoPosVisor();
	public static TInfoPosVisor ELR_UserZoom(TVector2 vPosActual, float fZoomActual, TVectorI2 vSizeVisorPixel, TVectorI2 vLimite, TVector2 vPosCenterDeseada, float fZoomDeseado)
	{
        if (MapData.Instance().GetMapBaseName() == "TU05")
        {
            float auxActual = Ut_GetZoomValido_LR(fZoomDeseado, vSizeVisorPixel, vLimite);
            // Example: previousZoom is 1, the requested zoom is 0.8 and the minimum valid zoom is
            // 1.2. auxActual is 1.2, which is above 1, so the zoom is held at 1 instead of jumping
            // to 1.2.
            if (previousZoom == 1 && auxActual > 1)
            {
                float auxDeseado = (fZoomDeseado < 1) ? 1 : fZoomDeseado;
                m_ELR_UserZoom_TInfoPosVisor.fZoom = auxDeseado;
            }
            else
            {
                m_ELR_UserZoom_TInfoPosVisor.fZoom = auxActual;
            }
            previousZoom = m_ELR_UserZoom_TInfoPosVisor.fZoom;
        }
        else
        {
            m_ELR_UserZoom_TInfoPosVisor.fZoom = Ut_GetZoomValido_LR(fZoomDeseado, vSizeVisorPixel, vLimite);
        }
        

		// When the zoom comes out unchanged, the current position is returned as is: it is not
		// clamped and the requested centre is ignored.
		if (fZoomActual != m_ELR_UserZoom_TInfoPosVisor.fZoom)
		{
			TVector2 vPosVisible = default(TVector2);

			CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosVisible, vPosCenterDeseada, m_ELR_UserZoom_TInfoPosVisor.fZoom, vSizeVisorPixel);

			m_ELR_UserZoom_TInfoPosVisor.vPos = Ut_GetOffset_LR(vPosVisible, m_ELR_UserZoom_TInfoPosVisor.fZoom, vSizeVisorPixel, vLimite);
		}
		else
		{
			m_ELR_UserZoom_TInfoPosVisor.vPos = vPosActual;
		}

		return m_ELR_UserZoom_TInfoPosVisor;
	}

	private static TInfoPosVisor m_ELR_Goto_TInfoPosVisor = new TInfoPosVisor();
	public static TInfoPosVisor ELR_Goto(TVectorI2 vSizeVisorPixel, TVectorI2 vLimite, TVector2 vPosCenterDeseada, float fZoomDeseado)
	{
		m_ELR_Goto_TInfoPosVisor.fZoom = Ut_GetZoomValido_LR(fZoomDeseado, vSizeVisorPixel, vLimite);

		TVector2 vPosVisible = default(TVector2);

		CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosVisible, vPosCenterDeseada, m_ELR_Goto_TInfoPosVisor.fZoom, vSizeVisorPixel);

		m_ELR_Goto_TInfoPosVisor.vPos = Ut_GetOffset_LR(vPosVisible, m_ELR_Goto_TInfoPosVisor.fZoom, vSizeVisorPixel, vLimite);

		return m_ELR_Goto_TInfoPosVisor;
	}

	/// <summary>
	/// Example: limit x is 100 and the view width is 80 (80.5 after padding). At pos 30 the right
	/// edge is 110.5, so x becomes 19.5. With a width of 120.5 at pos 10, x first drops to -20.5,
	/// and because the view is wider than the map, it becomes -10.25, centring the map.
	/// </summary>
	private static TVector2 Ut_GetOffset_LR(TVector2 vPosActual, float fZoomActual, TVectorI2 vSizeVisorPixel, TVectorI2 vLimite)
	{
		TVector2 vOffsetVisorCoord = vPosActual;

		TVector2 vSizeVisorCoord = default(TVector2);
		CControladorLimites.Ut_GetSizeVisorCoordMapa(ref vSizeVisorCoord, fZoomActual, vSizeVisorPixel);
		vSizeVisorCoord.x += 0.5f;
		vSizeVisorCoord.y += 0.5f;

		TVector2 vBottomZoomed = new TVector2(vOffsetVisorCoord.x + vSizeVisorCoord.x, vOffsetVisorCoord.y + vSizeVisorCoord.y);

		if (vBottomZoomed.x > vLimite.x)
		{
			vOffsetVisorCoord.x -= (vBottomZoomed.x - vLimite.x);
		}
		if (vBottomZoomed.y > vLimite.y)
		{
			vOffsetVisorCoord.y -= (vBottomZoomed.y - vLimite.y);
		}

		if (vOffsetVisorCoord.x < 0)
		{
			if (vSizeVisorCoord.x > vLimite.x)
			{
				vOffsetVisorCoord.x = -((vSizeVisorCoord.x - vLimite.x) * 0.5f); //para ver a la izqda de la posición exacta
			}
			else
			{
				vOffsetVisorCoord.x = 0;
			}
		}
		if (vOffsetVisorCoord.y < 0)
		{
			if (vSizeVisorCoord.y > vLimite.y)
			{
				vOffsetVisorCoord.y = -((vSizeVisorCoord.y - vLimite.y) * 0.5f); //para ver debajo de la posición exacta
			}
			else
			{
				vOffsetVisorCoord.y = 0;
			}
		}

		return vOffsetVisorCoord;
	}

	/// <summary>
	/// Only zooms below 1 are raised. The minimum is the larger of visor/limit on each axis.
	/// Example: a 1024x768 visor over a 2048x1024 map gives 0.5 and 0.75, so a request of 0.6
	/// becomes 0.75.
	/// </summary>
	private static float Ut_GetZoomValido_LR(float fZoomDeseado, TVectorI2 vSizeVisorPixel, TVectorI2 vLimite)
	{
		TVector2 vLimiteZoomed = new TVector2(vLimite.x, vLimite.y);

		float fZoomValido = fZoomDeseado;

		//para que no se vea el fondo
		TVector2 vSizeVisorPixels = new TVector2(vSizeVisorPixel.x, vSizeVisorPixel.y);

		if (fZoomValido < 1f)
		{
			vLimiteZoomed.x = (float)vSizeVisorPixels.x / vLimiteZoomed.x;
			vLimiteZoomed.y = (float)vSizeVisorPixels.y / vLimiteZoomed.y;
			float fMinZoomValido = (vLimiteZoomed.x > vLimiteZoomed.y) ? vLimiteZoomed.x : vLimiteZoomed.y;
			if (fZoomValido < fMinZoomValido)
				fZoomValido = fMinZoomValido;
		}

		return fZoomValido;
	}
}
