using System;

public static class ControladorLimitesCasa3d
{
   	/// <summary>
   	/// Minimum overlap, in map units, that Ut_GetOffsetParaGiro_LCASA3D keeps between the rotated
   	/// view and Limite on each axis.
   	/// </summary>
   	private const int MARGEN = 50;
   	/// <summary>
   	/// Copies of the two centers passed to ELCASA3D_Gira. They are assigned on entry and read only
   	/// later in the same call, so values left by an earlier call never affect a result.
   	/// </summary>
   	private static TVector2 ELCASA3D_Gira_vPosCenterPrefijadoAux = new TVector2();
   	private static TVector2 ELCASA3D_Gira_vPosCenterDeseadaAux = new TVector2();
   	/// <summary>
   	/// Same role as the pair above, but filled and read only by ELCASA3D_Gira_LimiteCircular.
   	/// </summary>
   	private static TVector2 ELCASA3D_Gira_LimiteCircular_vPosCenterPrefijadoAux = new TVector2();
   	private static TVector2 ELCASA3D_Gira_LimiteCircular_vPosCenterDeseadaAux = new TVector2();

	/// <summary>
	/// Keeps the zoom and moves the top-left by vScroll. Ut_GetOffset_LCASA3D may cut or cancel
	/// that move on each axis; Limite, bCentroPrefijado and vPosCenterPrefijado only shape that
	/// clamp.
	/// </summary>
	public static TInfoPosVisor ELCASA3D_UserScroll(
												TVector2 vPosActual,
												float fZoomActual,
												TVectorI2 vSizeVisorPixel,
												TRect Limite,
												TVector2 vScroll,
												bool bCentroPrefijado,
												TVector2 vPosCenterPrefijado)
	{
		TInfoPosVisor Res = new TInfoPosVisor();
		Res.fZoom = fZoomActual;
		Res.vPos = Ut_GetOffset_LCASA3D(vPosActual,
									 vScroll,
									 fZoomActual,
									 vSizeVisorPixel,
									 Limite,
									 bCentroPrefijado,
									 vPosCenterPrefijado);
		return Res;
	}

	/// <summary>
	/// Scrolls exactly as ELCASA3D_UserScroll does, then keeps the result within a circle around
	/// the top-left that would center vPosCenterPrefijado at the current zoom.
	/// </summary>
	public static TInfoPosVisor ELCASA3D_UserScroll_LimiteCircular(
															TVector2 vPosActual,
															float fZoomActual,
															TVectorI2 vSizeVisorPixel,
															TRect Limite,
															TVector2 vScroll,
															bool bCentroPrefijado,
															TVector2 vPosCenterPrefijado,
															float fRadioCirculo)
	{  // El radio en cuadrado se calcula rapidamente y es muy parecido. El fRadioCirculo = 260 se acerca a perimetro = 1000, ideal para tamaño de tile
		TVector2 vDistCentros = new TVector2();
		TVector2 vPosCenterActual = new TVector2();
		TInfoPosVisor Res = new TInfoPosVisor();
		Res.fZoom = fZoomActual;
		TVector2 vNewPos = Ut_GetOffset_LCASA3D(vPosActual, vScroll, fZoomActual, vSizeVisorPixel, Limite, bCentroPrefijado, vPosCenterPrefijado);

		// The circle is measured around this top-left rather than around the preset center itself,
		// and it is computed even when bCentroPrefijado is false.
		CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosCenterActual, vPosCenterPrefijado, fZoomActual, vSizeVisorPixel);
		GlobalMembers.SubVector(ref vDistCentros, vNewPos, vPosCenterActual);
		// The allowed radius scales with the current zoom. For example, fRadioCirculo 260 at zoom
		// 0.5 allows a displacement of 130 map units.
		if (GlobalMembers.ModVector(vDistCentros) > (fRadioCirculo * fZoomActual))
		{
			// Calculamos siguiendo el camino de la recta hacia donde queda fuera, y escogemos el punto de corte con la circunferencia
			GlobalMembers.NormalizeVector(ref vDistCentros);
			// Outside the circle, the displacement keeps its direction but is rescaled to the
			// radius, so the returned position lies on the circle rather than staying at the
			// previous position.
			GlobalMembers.ScaleVector(ref vDistCentros, vDistCentros, fRadioCirculo * fZoomActual);
			GlobalMembers.AddVector(ref vNewPos, vPosCenterActual, vDistCentros);
		}
		Res.vPos = vNewPos;

		return Res;
	}


	/// <summary>
	/// Keeps the view on a polyline. The scrolled top-left is turned back into a center, replaced
	/// by what Ut_GetPos_MasCercana_A_Polilinea returns for paPuntosMapa and uCantPuntos, and
	/// turned into a top-left again. Limite plays no part here.
	/// </summary>
	public static TInfoPosVisor ELCASA3D_UserScroll_Polilinea(TVector2 vPosActual,
														float fZoomActual,  // En coordPixel/coordMapa
														TVectorI2 vSizeVisorPixel, // En pixeles
														TRect Limite,
														TVector2 vScroll,
														TVector2[] paPuntosMapa,
														uint uCantPuntos)
	{
		TInfoPosVisor Res = new TInfoPosVisor();
		Res.fZoom = fZoomActual;
		TVector2 vPosDeseada = new TVector2();
		GlobalMembers.AddVector(ref vPosDeseada, vPosActual, vScroll);
		// The inverse conversion runs on vPosDeseada in place, so from here on vPosDeseada holds a
		// center, not a top-left.
		CControladorLimites.Ut_GetPos_Inverse_From_Center_to_LeftUp(ref vPosDeseada, vPosDeseada, Res.fZoom, vSizeVisorPixel);
		CControladorLimites.Ut_GetPos_MasCercana_A_Polilinea(ref Res.vPos, vPosDeseada, paPuntosMapa, uCantPuntos);
		// Converting back with the same zoom and viewer size keeps the returned position
		// consistent with the returned zoom.
		CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref Res.vPos, Res.vPos, Res.fZoom, vSizeVisorPixel);
		return Res;
	}

	/// <summary>
	/// Zooms about vPosCenterDeseada. The zoom-in check against LimiteMaxZoom uses the preset
	/// center when bCentroPrefijado is set, and the desired center otherwise.
	/// </summary>
	public static TInfoPosVisor ELCASA3D_UserZoom(TVector2 vPosActual, 
												float fZoomActual,
												TVectorI2 vSizeVisorPixel,
												TRect Limite,
												TVector2 vPosCenterDeseada,
												float fZoomDeseado,
												bool bCentroPrefijado,
												TVector2 vPosCenterPrefijado,
												TRect LimiteMaxZoom)
	{
		TInfoPosVisor Res = new TInfoPosVisor();
		Res.fZoom = Ut_GetZoomValido_LCASA3D(fZoomDeseado, fZoomActual, vSizeVisorPixel, Limite, LimiteMaxZoom, true, bCentroPrefijado ? vPosCenterPrefijado : vPosCenterDeseada);

		// If validation left the zoom unchanged, for example a zoom-in refused by LimiteMaxZoom,
		// the view does not move at all.
		if (fZoomActual != Res.fZoom)
		{
			TVector2 vPos = new TVector2();
			CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPos, vPosCenterDeseada, Res.fZoom, vSizeVisorPixel);
			// With TVector2.Zero as the offset, both axis blocks in Ut_GetOffset_LCASA3D are
			// skipped. The result is therefore vPos, the top-left for the desired center at the
			// new zoom.
			Res.vPos = Ut_GetOffset_LCASA3D(vPos, TVector2.Zero, Res.fZoom, vSizeVisorPixel, Limite, bCentroPrefijado, vPosCenterPrefijado);
		}
		else
		{
			Res.vPos = vPosActual;
		}

		return Res;
	}

	/// <summary>
	/// Zoom variant in which zooming out pulls the view toward vPosCenterPrefijado. The view
	/// reaches that center fully once the zoom drops to fZoomNoScroll or below.
	/// </summary>
	public static TInfoPosVisor ELCASA3D_UserZoom_TiendeAPosGiro(TVector2 vPosActual,
														float fZoomActual,
														TVectorI2 vSizeVisorPixel,
														TRect Limite,
														TVector2 vPosCenterDeseada,
														float fZoomDeseado,
														bool bCentroPrefijado,
														TVector2 vPosCenterPrefijado,
														float fZoomNoScroll,
														TRect LimiteMaxZoom)
	{
		TInfoPosVisor Res = new TInfoPosVisor();
		Res.fZoom = Ut_GetZoomValido_LCASA3D(fZoomDeseado, fZoomActual, vSizeVisorPixel, Limite, LimiteMaxZoom, true, bCentroPrefijado ? vPosCenterPrefijado : vPosCenterDeseada);

		if (fZoomActual != Res.fZoom)
		{
			TVector2 vPos = new TVector2();
			CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPos, vPosCenterDeseada, Res.fZoom, vSizeVisorPixel);

			if (Res.fZoom < fZoomActual)
			{// Queremos que la posPreecalculada se mueva en la dirección del centro del mapa, pero que más o menos se mantenga el offset
			 // en func de la posición de zoom actual y la posición de zoomNoScroll
			 // Es decir, si estoy en el zoom actual y el enfoque preacalculado, y me voy a un zoomPorDebajo de zoomNoScroll, ya debería estar
			 // casi en la posición de zoomNoScroll, puesto que es hacia donde se mueve todo con el zoomOut (en estos niveles)
				if (fZoomActual > fZoomNoScroll && fZoomActual != fZoomNoScroll && Res.fZoom > fZoomNoScroll)
				{
					TVector2 vNewPos = new TVector2();
					GlobalMembers.SubVector(ref vNewPos, vPosCenterPrefijado, vPosCenterDeseada);
					// Worked example: fZoomActual 2, fZoomNoScroll 1 and a new zoom of 1.5 give a
					// factor of 0.5, so the view is shifted by half the vector from the desired
					// center to the preset center. The factor would reach 1 exactly at
					// fZoomNoScroll.
					GlobalMembers.ScaleVector(ref vNewPos, vNewPos, (fZoomActual - Res.fZoom) / (fZoomActual - fZoomNoScroll));
					// The shift is applied as a relative move, so Ut_GetOffset_LCASA3D can still
					// cut it at the limits.
					Res.vPos = Ut_GetOffset_LCASA3D(vPos, vNewPos, Res.fZoom, vSizeVisorPixel, Limite, bCentroPrefijado, vPosCenterPrefijado);
				}
				else
				{
					// A zoom-out that ends at or below fZoomNoScroll, or that starts from a zoom
					// not above it, snaps straight to the preset center.
					CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref Res.vPos, vPosCenterPrefijado, Res.fZoom, vSizeVisorPixel);
				}
			}
			else if (Res.fZoom <= fZoomNoScroll)
			{
				// When zooming in to a level still at or below fZoomNoScroll, vPos is replaced by
				// the top-left for the preset center, so the desired center is ignored.
				CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPos, vPosCenterPrefijado, Res.fZoom, vSizeVisorPixel);
				Res.vPos = Ut_GetOffset_LCASA3D(vPos, TVector2.Zero, Res.fZoom, vSizeVisorPixel, Limite, bCentroPrefijado, vPosCenterPrefijado);
			}
			else
			{
				// A zoom-in above fZoomNoScroll keeps the desired center, as ELCASA3D_UserZoom
				// does.
				Res.vPos = Ut_GetOffset_LCASA3D(vPos, TVector2.Zero, Res.fZoom, vSizeVisorPixel, Limite, bCentroPrefijado, vPosCenterPrefijado);
			}
		}
		else
		{
			Res.vPos = vPosActual;
		}

		return Res;
	}


	/// <summary>
	/// Zoom variant that, after the usual zoom validation, keeps the view within a circle around
	/// the top-left for the preset center.
	/// </summary>
	public static TInfoPosVisor ELCASA3D_UserZoom_LimiteCircular(TVector2 vPosActual,
														   float fZoomActual,
														   TVectorI2 vSizeVisorPixel,
														   TRect Limite,
														   TVector2 vPosCenterDeseada,
														   float fZoomDeseado,
														   bool bCentroPrefijado,
														   TVector2 vPosCenterPrefijado,
														   float fRadioCirculo,
														   TRect LimiteMaxZoom)
	{
		TInfoPosVisor Res = new TInfoPosVisor();
		Res.fZoom = Ut_GetZoomValido_LCASA3D(fZoomDeseado, fZoomActual, vSizeVisorPixel, Limite, LimiteMaxZoom, true, bCentroPrefijado ? vPosCenterPrefijado : vPosCenterDeseada);

		if (fZoomActual != Res.fZoom)
		{
			TVector2 vPosCenterNew = new TVector2();
			TVector2 vPosCenterActual = new TVector2();
			TVector2 vDistCentros = new TVector2();

			// Both top-lefts are computed at the new zoom, but the radius check below uses
			// fZoomActual, the zoom from before the change.
			CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosCenterActual, vPosCenterDeseada, Res.fZoom, vSizeVisorPixel);
			TVector2 vPos = Ut_GetOffset_LCASA3D(vPosCenterActual, TVector2.Zero, Res.fZoom, vSizeVisorPixel, Limite, bCentroPrefijado, vPosCenterPrefijado);
			CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosCenterNew, vPosCenterPrefijado, Res.fZoom, vSizeVisorPixel);
			GlobalMembers.SubVector(ref vDistCentros, vPos, vPosCenterNew);
			// El radio en cuadrado se calcula rapidamente y es muy parecido. El fRadioCirculo = 260 se acerca a perimetro = 1000, ideal para tamaño de tile
			if (GlobalMembers.ModVector(vDistCentros) > fRadioCirculo * fZoomActual)
			{
				// Calculamos siguiendo el camino de la recta hacia donde queda fuera, y escogemos el punto de corte con la circunferencia
				GlobalMembers.NormalizeVector(ref vDistCentros);
				// Example: fRadioCirculo 260 at fZoomActual 0.5 caps the displacement at 130 map
				// units, in its original direction from vPosCenterNew.
				GlobalMembers.ScaleVector(ref vDistCentros, vDistCentros, fRadioCirculo * fZoomActual);
				GlobalMembers.AddVector(ref vPos, vPosCenterNew, vDistCentros);
			}
			Res.vPos = vPos;
		}
		else
		{
			Res.vPos = vPosActual;
		}

		return Res;
	}

	/// <summary>
	/// Polyline zoom. It validates only against Limite, because fZoomActual is passed as -1 and
	/// bUsaLimiteCaja is false, so LimiteMaxZoom is never consulted. It then places the view on
	/// vPosCenterDeseada without snapping it to any polyline.
	/// </summary>
	public static TInfoPosVisor ELCASA3D_UserZoom_Polilinea(TVector2 vPosActual,
														float fZoomActual,
														TVectorI2 vSizeVisorPixel,
														TRect Limite,
														TVector2 vPosCenterDeseada,
														float fZoomDeseado,
														bool bCentroPrefijado,
														TVector2 vPosCenterPrefijado,
														TRect LimiteMaxZoom)
	{
		TInfoPosVisor Res = new TInfoPosVisor();

		Res.fZoom = Ut_GetZoomValido_LCASA3D(fZoomDeseado, -1.0f, vSizeVisorPixel, Limite, TRect.Zero, false);
		// An unchanged zoom keeps the current position, even if vPosCenterDeseada differs from the
		// current center.
		if (fZoomActual != Res.fZoom)
		{
			TVector2 vPos = new TVector2();
			CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPos, vPosCenterDeseada, Res.fZoom, vSizeVisorPixel);
			Res.vPos = Ut_GetOffset_LCASA3D(vPos, TVector2.Zero, Res.fZoom, vSizeVisorPixel, Limite, false, TVector2.Zero);
		}
		else
		{
			Res.vPos = vPosActual;
		}

		return Res;
	}

	/// <summary>
	/// Absolute jump to vPosCenterDeseada at a validated zoom, with no LimiteMaxZoom check. The
	/// position is clamped by Ut_GetOffset_LCASA3D_Goto, which ignores where the view currently is.
	/// </summary>
	public static TInfoPosVisor ELCASA3D_Goto(TVectorI2 vSizeVisorPixel,
										TRect Limite,
										TVector2 vPosCenterDeseada,
										float fZoomDeseado,
										bool bCentroPrefijado,
										TVector2 vPosCenterPrefijado)
	{
		TInfoPosVisor Res = new TInfoPosVisor();

		Res.fZoom = Ut_GetZoomValido_LCASA3D(fZoomDeseado, -1.0f, vSizeVisorPixel, Limite, TRect.Zero, false);
		// Position is computed with the validated Res.fZoom, so it belongs to the returned zoom.
		Res.vPos = Ut_GetOffset_LCASA3D_Goto(Res.fZoom, vSizeVisorPixel, Limite, vPosCenterDeseada, bCentroPrefijado, vPosCenterPrefijado);
		return Res;
	}

	public static TInfoPosVisor ELCASA3D_Goto_TiendeAPosGiro(TVectorI2 vSizeVisorPixel,
													   TRect Limite,
													   TVector2 pPosCenterDeseada,
													   float fZoomDeseado,
													   bool bCentroPrefijado,
													   TVector2 pPosCenterPrefijado,
													   float fZommNoScroll)
	{
		TInfoPosVisor Res = new TInfoPosVisor();

		Res.fZoom = Ut_GetZoomValido_LCASA3D(fZoomDeseado, -1.0f, vSizeVisorPixel, Limite, TRect.Zero, false);
		// At or below fZommNoScroll the preset center replaces the desired one, so low zoom levels
		// always land on the preset point.
		if (Res.fZoom <= fZommNoScroll)
		{
			Res.vPos = Ut_GetOffset_LCASA3D_Goto(Res.fZoom, vSizeVisorPixel, Limite, pPosCenterPrefijado, bCentroPrefijado, pPosCenterPrefijado);
		}// else == ELCASA3D_UserZoom
		else
		{
			// Only the x and y components of pPosCenterDeseada are moved into a new vector before
			// the clamp.
			TVector2 vPos = new TVector2();
			vPos.x = pPosCenterDeseada.x;
			vPos.y = pPosCenterDeseada.y;
			Res.vPos = Ut_GetOffset_LCASA3D_Goto(Res.fZoom, vSizeVisorPixel, Limite, vPos, bCentroPrefijado, pPosCenterPrefijado);
		}
		return Res;
	}
	/// <summary>
	/// The zoom is taken as given, without validation. The desired center goes through
	/// Ut_GetPos_MasCercana_A_Polilinea and is then converted to a top-left at fZoomDeseado; Limite
	/// is not read.
	/// </summary>
	public static TInfoPosVisor ELCASA3D_Goto_Polilinea(TVectorI2 vSizeVisorPixel,
												  TRect Limite,
												  TVector2 vPosCenterDeseada,
												  float fZoomDeseado,
												  TVector2[] paPuntosMapa,
												  uint uCantPuntos)
	{
		TInfoPosVisor Res = new TInfoPosVisor();

		Res.fZoom = fZoomDeseado;
		CControladorLimites.Ut_GetPos_MasCercana_A_Polilinea(ref Res.vPos, vPosCenterDeseada, paPuntosMapa, uCantPuntos);
		CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref Res.vPos, Res.vPos, fZoomDeseado, vSizeVisorPixel);
		return Res;
	}
	/// <summary>
	/// View for a rotation at fZoomDeseado, which is not validated. TipoGiro picks the target
	/// center: PREFIJADO and CENTROPANTALLA convert a center directly, and only
	/// CENTROPANTALLASINSECTOR steps toward the preset center and clamps with a margin.
	/// </summary>
	public static TInfoPosVisor ELCASA3D_Gira(TVector2 vPosCenterDeseada,
											TVector2 vPosCenterPrefijado,
											CControladorLimites.TTipoGiro TipoGiro,
											TVector2 vPosActual,
											float fZoomActual,
											TVectorI2 vSizeVisorPixel,
											TRect Limite,
											float fZoomDeseado,
											bool bCentroPrefijado,
											float fDistEntreCentroPrefijadoYDeseado)
	{
		ELCASA3D_Gira_vPosCenterPrefijadoAux = vPosCenterPrefijado;
		ELCASA3D_Gira_vPosCenterDeseadaAux = vPosCenterDeseada;

		// fCircleArea is a step length in map units that grows with
		// fDistEntreCentroPrefijadoYDeseado. The factors multiply, giving 1.5 up to 250, 3 above
		// 250, 9 above 350 and 36 above 450.
		float fCircleArea = 1.5f; // Perimetro 10, que es como el lado de 2,5 puesto que 4*2.5 ~= 10
		if (fDistEntreCentroPrefijadoYDeseado > 250.0f)
		{
			fCircleArea *= 2.0f; // Perimetro 20 40
		}
		if (fDistEntreCentroPrefijadoYDeseado > 350.0f)
		{
			fCircleArea *= 3.0f; // Perimetro 60
		}
		if (fDistEntreCentroPrefijadoYDeseado > 450.0f)
		{
			fCircleArea *= 4.0f; // Perimetro 80
		}

		TInfoPosVisor Res = new TInfoPosVisor();
		Res.fZoom = fZoomDeseado;
		TVector2 vPosNew = new TVector2();
		// For INDEFINIDO, or any value without a case, nothing runs and vPosNew stays as freshly
		// constructed.
		switch (TipoGiro)
		{
			case CControladorLimites.TTipoGiro.PREFIJADO:
				CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosNew, vPosCenterPrefijado, Res.fZoom, vSizeVisorPixel);
				break;
			case CControladorLimites.TTipoGiro.CENTROPANTALLA:
				CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosNew, vPosCenterDeseada, Res.fZoom, vSizeVisorPixel);
				break;
			case CControladorLimites.TTipoGiro.CENTROPANTALLASINSECTOR:
				TVector2 vPosCenterNewAux = new TVector2();
				TVector2 vDistCentros = new TVector2();
				// This is the vector from the desired center toward the preset center; its
				// ModVector is compared with the step length.
				GlobalMembers.SubVector(ref vDistCentros, ELCASA3D_Gira_vPosCenterPrefijadoAux, ELCASA3D_Gira_vPosCenterDeseadaAux);
				// El radio en cuadrado se calcula rapidamente y es muy parecido
				if (GlobalMembers.ModVector(vDistCentros) < fCircleArea) // 2.5 * 2.5 es el área del circulo, y si la dist es menor, alcanzamos directamente vPosCenterPrefijado
				{
					vPosCenterNewAux = ELCASA3D_Gira_vPosCenterPrefijadoAux;
				}
				else
				{
					TVector2 vDistCentrosNormalizado = vDistCentros;
					GlobalMembers.NormalizeVector(ref vDistCentrosNormalizado);
					TVector2 vAux = new TVector2();
					GlobalMembers.ScaleVector(ref vAux, vDistCentrosNormalizado, (float)(fCircleArea));
					// Otherwise the new center advances fCircleArea units from the desired center
					// toward the preset one, so repeated calls walk the view there in steps. For
					// example, with a distance argument of 300, each call moves 3 units.
					GlobalMembers.AddVector(ref vPosCenterNewAux, ELCASA3D_Gira_vPosCenterDeseadaAux, vAux);
				}
				CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosNew, vPosCenterNewAux, Res.fZoom, vSizeVisorPixel);
				// The clamp sizes the viewer with fZoomActual, although vPosNew was built at
				// fZoomDeseado.
				vPosNew = Ut_GetOffsetParaGiro_LCASA3D(vPosNew, fZoomActual, vSizeVisorPixel, Limite);
				break;
		}
		Res.vPos = vPosNew;

		return Res;
	}
	/// <summary>
	/// Rotation variant that behaves like ELCASA3D_Gira, but also bounds CENTROPANTALLA and finally
	/// every case by a circle of fRadioCirculo times fZoomActual.
	/// </summary>
	public static TInfoPosVisor ELCASA3D_Gira_LimiteCircular(TVector2 vPosCenterDeseada,
														TVector2 vPosCenterPrefijado,
														CControladorLimites.TTipoGiro TipoGiro,
														TVector2 vPosActual,
														float fZoomActual,
														TVectorI2 vSizeVisorPixel,
														TRect Limite,
														float fZoomDeseado,
														bool bCentroPrefijado,
														float fDistEntreCentroPrefijadoYDeseado,
														float fRadioCirculo)
	{
		ELCASA3D_Gira_LimiteCircular_vPosCenterPrefijadoAux = vPosCenterPrefijado;
		ELCASA3D_Gira_LimiteCircular_vPosCenterDeseadaAux = vPosCenterDeseada;

		float fCircleArea = 1.5f; // Perimetro 10, que es como el lado de 2,5 puesto que 4*2.5 ~= 10
		if (fDistEntreCentroPrefijadoYDeseado > 250.0f)
		{
			fCircleArea *= 2.0f; // Perimetro 20 40
		}
		if (fDistEntreCentroPrefijadoYDeseado > 350.0f)
		{
			fCircleArea *= 3.0f; // Perimetro 60
		}
		if (fDistEntreCentroPrefijadoYDeseado > 450.0f)
		{
			fCircleArea *= 4.0f; // Perimetro 80
		}

		TInfoPosVisor Res = new TInfoPosVisor();
		Res.fZoom = fZoomDeseado;
		TVector2 vPosNew = new TVector2();
		switch (TipoGiro)
		{
			case CControladorLimites.TTipoGiro.PREFIJADO:
				CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosNew, vPosCenterPrefijado, Res.fZoom, vSizeVisorPixel);
				break;
			case CControladorLimites.TTipoGiro.CENTROPANTALLA:
			{
				TVector2 vDistCentros = new TVector2();
				// Unlike ELCASA3D_Gira, the desired center is first pulled onto the circle around
				// the preset center. The distance here is measured between centers, not between
				// top-lefts.
				GlobalMembers.SubVector(ref vDistCentros, vPosCenterDeseada, vPosCenterPrefijado);
				// El radio en cuadrado se calcula rapidamente y es muy parecido. El fRadioCirculo = 260 se acerca a perimetro = 1000, ideal para tamaño de tile
				if (GlobalMembers.ModVector(vDistCentros) > fRadioCirculo * fZoomActual)
				{
					// Calculamos siguiendo el camino de la recta hacia donde queda fuera, y escogemos el punto de corte con la circunferencia
					GlobalMembers.NormalizeVector(ref vDistCentros);
					GlobalMembers.ScaleVector(ref vDistCentros, vDistCentros, fRadioCirculo * fZoomActual);
					// Adding the preset center turns the rescaled direction into the point on the
					// circle. Only then is that point converted to a top-left.
					GlobalMembers.AddVector(ref vDistCentros, vDistCentros, vPosCenterPrefijado);
					CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosNew, vDistCentros, Res.fZoom, vSizeVisorPixel);
				}
				else
				{
					CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosNew, vPosCenterDeseada, Res.fZoom, vSizeVisorPixel);
				}
				break;
			}
			case CControladorLimites.TTipoGiro.CENTROPANTALLASINSECTOR:
			{
				TVector2 vPosCenterNewAux = new TVector2();
				TVector2 vDistCentros = new TVector2();
				// Same stepping as in ELCASA3D_Gira, but it reads this method's own copies of the
				// centers.
				GlobalMembers.SubVector(ref vDistCentros, ELCASA3D_Gira_LimiteCircular_vPosCenterPrefijadoAux, ELCASA3D_Gira_LimiteCircular_vPosCenterDeseadaAux);
				// El radio en cuadrado se calcula rapidamente y es muy parecido
				if (GlobalMembers.ModVector(vDistCentros) < fCircleArea) // 2.5 * 2.5 es el área del circulo, y si la dist es menor, alcanzamos directamente vPosCenterPrefijado
				{
					vPosCenterNewAux = ELCASA3D_Gira_LimiteCircular_vPosCenterPrefijadoAux;
				}
				else
				{
					TVector2 vDistCentrosNormalizado = vDistCentros;
					GlobalMembers.NormalizeVector(ref vDistCentrosNormalizado);
					TVector2 vAux = new TVector2();
					GlobalMembers.ScaleVector(ref vAux, vDistCentrosNormalizado, fCircleArea);
					GlobalMembers.AddVector(ref vPosCenterNewAux, ELCASA3D_Gira_LimiteCircular_vPosCenterDeseadaAux, vAux);
				}
				CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosNew, vPosCenterNewAux, Res.fZoom, vSizeVisorPixel);
				vPosNew = Ut_GetOffsetParaGiro_LCASA3D(vPosNew, fZoomActual, vSizeVisorPixel, Limite);
				break;
			}
		}

		// Se calcula la posición final. Se limita la distancia máxima
		TVector2 vDistCentrosAux = new TVector2();
		TVector2 vPosActualAux = new TVector2();
		// Final cap for every TipoGiro. The distance from the top-left of the preset center at
		// fZoomActual is limited to the radius, even though vPosNew was built at fZoomDeseado.
		CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosActualAux, vPosCenterPrefijado, fZoomActual, vSizeVisorPixel);
		GlobalMembers.SubVector(ref vDistCentrosAux, vPosNew, vPosActualAux);
		if (GlobalMembers.ModVector(vDistCentrosAux) > fRadioCirculo * fZoomActual)
		{
			// Calculamos siguiendo el camino de la recta hacia donde queda fuera, y escogemos el punto de corte con la circunferencia
			GlobalMembers.NormalizeVector(ref vDistCentrosAux);
			GlobalMembers.ScaleVector(ref vDistCentrosAux, vDistCentrosAux, fRadioCirculo * fZoomActual);
			GlobalMembers.AddVector(ref vPosNew, vPosActualAux, vDistCentrosAux);
		}

		Res.vPos = vPosNew;

		return Res;
	}
	/// <summary>
	/// In polyline mode a rotation only centers on pPosCenterDeseada at fZoomDeseado. No polyline
	/// snapping and no limit are applied.
	/// </summary>
	public static TInfoPosVisor ELCASA3D_Gira_Polilinea(TVector2 pPosCenterDeseada,
												CControladorLimites.TTipoGiro TipoGiro,
												TVector2 vPosActual,
												float fZoomActual,
												TVectorI2 vSizeVisorPixel,
												TRect Limite,
												float fZoomDeseado,
												TVector2[] paPuntosMapa,
												uint uCantPuntos)
	{
		TInfoPosVisor Res = new TInfoPosVisor();

		Res.fZoom = fZoomDeseado;
		CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref Res.vPos, pPosCenterDeseada, Res.fZoom, vSizeVisorPixel);
		return Res;
	}
	/// <summary>
	/// Returns PREFIJADO only when bCentroPrefijado is set and the view already sits within half a
	/// map unit of the preset-center top-left on both axes. In every other case it returns
	/// CENTROPANTALLA, so INDEFINIDO and CENTROPANTALLASINSECTOR never come out of it.
	/// </summary>
	public static CControladorLimites.TTipoGiro ELCASA3D_GetTipoGiro(CControladorLimites.TTipoGiro TipoGiro,
															TVector2 vPosActual,
															float fZoomActual,
															TVectorI2 vSizeVisorPixel,
															TRect Limite,
															TVector2 vPosCenterDeseada,
															float fZoomDeseado,
															bool bCentroPrefijado,
															TVector2 vPosCenterPrefijado)
	{
		CControladorLimites.TTipoGiro Res = CControladorLimites.TTipoGiro.INDEFINIDO;

		if (bCentroPrefijado) // CASITOS
		{
			if (SiEstaYaEnCentro_LCASA3D(vPosActual, fZoomActual, vSizeVisorPixel, Limite, bCentroPrefijado, vPosCenterPrefijado))
			{
				Res = CControladorLimites.TTipoGiro.PREFIJADO;
			}
		}

		//Si no ha pasado nada y es el primer CENTROPANTALLAS ***********
		if (Res == CControladorLimites.TTipoGiro.INDEFINIDO)
		{
			Res = CControladorLimites.TTipoGiro.CENTROPANTALLA;
		}

		return Res;
	}

	public static bool ELCASA3D_PuedePuntoEstarEnCentroVisor(TVector2 vPos,
													   TVector2 vPosActual,
													   float fZoom,
													   TVectorI2 vSizeVisorPixel,
													   TRect LimitesEscenario)
	{
		return true;
	}

	/// <summary>
	/// Clamps an absolute target. vPosNew is the top-left for vPosCenterDeseada, and each axis is
	/// then corrected against Limite and against vPosCenterLimiteAux, the centered or preset
	/// top-left, regardless of the current view.
	/// </summary>
	private static TVector2 Ut_GetOffset_LCASA3D_Goto(float fZoomDeseado,
													TVectorI2 vSizeVisorPixel,
													TRect Limite,
													TVector2 vPosCenterDeseada,
													bool bCentroPrefijado,
													TVector2 vPosCenterPrefijado)
	{
		TVector2 vPosNew = new TVector2();
		CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosNew, vPosCenterDeseada, fZoomDeseado, vSizeVisorPixel);
		TVector2 vPosFixed = vPosNew;
		TVector2 vSizeVisorCM = new TVector2();
		CControladorLimites.Ut_GetSizeVisorCoordMapa(ref vSizeVisorCM, fZoomDeseado, vSizeVisorPixel);
		TRect LimiteAux = Limite;
		TVectorI2 A;
		TVectorI2 B;
		// B is Limite's top-left corner and A its bottom-right corner.
		B.x = LimiteAux.x;
		B.y = LimiteAux.y;
		A.x = LimiteAux.x + LimiteAux.w;
		A.y = LimiteAux.y + LimiteAux.h;
		TVector2 vPosCenterLimiteAux = new TVector2();
		if (!bCentroPrefijado)
		{
			// Top-left that centers the viewer on Limite. Example: Limite x 0, w 100 and a viewer
			// 200 map units wide give 0 - 100 + 50 = -50.
			vPosCenterLimiteAux.x = LimiteAux.x - vSizeVisorCM.x / 2.0f + LimiteAux.w / 2;
			vPosCenterLimiteAux.y = LimiteAux.y - vSizeVisorCM.y / 2.0f + LimiteAux.h / 2;
		}
		else
		{
			CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosCenterLimiteAux, vPosCenterPrefijado, fZoomDeseado, vSizeVisorPixel);
		}
		//calculamos esquina derecha inferior del área de visión
		TVector2 vPosCenterLimiteAux2 = new TVector2();
		vPosCenterLimiteAux2.x = vPosCenterLimiteAux.x + vSizeVisorCM.x;
		vPosCenterLimiteAux2.y = vPosCenterLimiteAux.y + vSizeVisorCM.y;

		float f1 = vPosFixed.x + vSizeVisorCM.x;
		float f2 = vPosFixed.y + vSizeVisorCM.y;

		// Case where Limite is no wider than the viewer: b1 and b2 test whether Limite's left and
		// right edges fall inside a view placed at vPosCenterLimiteAux.
		if (LimiteAux.w <= vSizeVisorCM.x)
		{
			/// Si no cabe en visor  /
			float fR = vPosCenterLimiteAux.x + vSizeVisorCM.x;
			bool b1 = ((B.x >= vPosCenterLimiteAux.x) && (B.x <= fR));
			bool b2 = ((A.x >= vPosCenterLimiteAux.x) && (A.x <= fR));

			if (b1 && b2)
			{
				// When both edges are visible there, the target is simply replaced by the centered
				// or preset position.
				vPosFixed.x = vPosCenterLimiteAux.x;
			}
			else
			{
				// When only one edge is visible, the target is bounded between
				// vPosCenterLimiteAux.x and B.x, with the checks chosen by which edge it is. When
				// neither edge is visible, the target is kept.
				if (b1)
				{ //Limitemos B.x */
					if (vPosNew.x < vPosCenterLimiteAux.x)
					{
						vPosFixed.x = vPosCenterLimiteAux.x;
					}
					else if (vPosNew.x > B.x)
					{
						vPosFixed.x = B.x;
					}
				}
				if (b2)
				{
					if (vPosNew.x > vPosCenterLimiteAux.x)
					{ //Limitemos B.x */
						vPosFixed.x = vPosCenterLimiteAux.x;
					}
					else if (vPosNew.x < B.x)
					{
						vPosFixed.x = B.x;
					}
				}
			}
		}
		else
		{
			// Case where Limite is wider than the viewer. The allowed range runs from the smaller
			// of Limite's left edge and the centered position to the larger of Limite's right edge
			// and the centered view's right edge.
			float fLimiteGeneralX = B.x;

			if (vPosCenterLimiteAux.x < fLimiteGeneralX)
			{
				fLimiteGeneralX = vPosCenterLimiteAux.x;
			}
			float fLimite2GeneralX = A.x;

			if (vPosCenterLimiteAux2.x > fLimite2GeneralX)
			{
				fLimite2GeneralX = vPosCenterLimiteAux2.x;
			}

			if (vPosFixed.x < fLimiteGeneralX)
			{
				vPosFixed.x = fLimiteGeneralX;
			}
			// f1 is the right edge of the unclamped target, so this check can overrule the left
			// clamp above. Example: Limite 0..1000, viewer 200 and target x 900 give f1 1100 and a
			// result of 800.
			if (f1 > fLimite2GeneralX)
			{
				vPosFixed.x = fLimite2GeneralX - vSizeVisorCM.x;
			}
		}
		// The y axis repeats the x rules with h, B.y, A.y and the bottom edges.
		if (LimiteAux.h <= vSizeVisorCM.y)
		{
			// Si no cabe en visor  /
			float fR = vPosCenterLimiteAux.y + vSizeVisorCM.y;
			bool b1 = ((B.y >= vPosCenterLimiteAux.y) && (B.y <= fR));
			bool b2 = ((A.y >= vPosCenterLimiteAux.y) && (A.y <= fR));

			if (b1 && b2)
			{
				vPosFixed.y = vPosCenterLimiteAux.y;
			}
			else
			{
				if (b1)
				{ //Limitemos A.y */
					if (vPosNew.y < vPosCenterLimiteAux.y)
					{
						vPosFixed.y = vPosCenterLimiteAux.y;
					}
					else if (vPosNew.y > B.y)
					{
						vPosFixed.y = B.y;
					}
				}
				if (b2)
				{
					if (vPosNew.y > vPosCenterLimiteAux.y)
					{ //Limitemos A.y */
						vPosFixed.y = vPosCenterLimiteAux.y;
					}
					else if (vPosNew.y < B.y)
					{
						vPosFixed.y = B.y;
					}
				}
			}
		}
		else
		{  /// Si si cabe en visor  /
			float fLimiteGeneralY = B.y;
			if (vPosCenterLimiteAux.y < fLimiteGeneralY)
			{
				fLimiteGeneralY = vPosCenterLimiteAux.y;
			}

			float fLimite2GeneralY = A.y;
			if (vPosCenterLimiteAux2.y > fLimite2GeneralY)
			{
				fLimite2GeneralY = vPosCenterLimiteAux2.y;
			}

			if (vPosFixed.y < fLimiteGeneralY)
			{
				vPosFixed.y = fLimiteGeneralY;
			}
			if (f2 > fLimite2GeneralY)
			{
				vPosFixed.y = fLimite2GeneralY - vSizeVisorCM.y;
			}
		}
		return vPosFixed;
	}
	/// <summary>
	/// Clamps a relative move. Each axis is examined only when its offset is nonzero, and the move
	/// is then let through, cut at a bound, or cancelled by keeping vPosActual's coordinate.
	/// </summary>
	private static TVector2 Ut_GetOffset_LCASA3D(TVector2 vPosActual,
											  TVector2 vOffset,
											  float fZoomActual,
											  TVectorI2 vSizeVisorPixel,
											  TRect Limite,
											  bool bCentroPrefijado,
											  TVector2 vPosCenterPrefijado)
	{
		// Unclamped target; it stays as is on any axis where none of the rules below fires.
		TVector2 vNewPos = new TVector2(vPosActual.x + vOffset.x, vPosActual.y + vOffset.y);

		TVector2 vVisorSizeCoordMapa = new TVector2();
		CControladorLimites.Ut_GetSizeVisorCoordMapa(ref vVisorSizeCoordMapa, fZoomActual, vSizeVisorPixel);
		TRect LimiteAux = Limite;
		TVectorI2 B, A;
		TVector2 vPosActual2 = vPosActual;
		TVector2 vLuCamera1 = new TVector2();
		// vLuCamera1 holds the right and bottom edges of the current view, before the move.
		vLuCamera1.x = vPosActual.x + vVisorSizeCoordMapa.x;
		vLuCamera1.y = vPosActual.y + vVisorSizeCoordMapa.y;
		B.x = LimiteAux.x;
		B.y = LimiteAux.y;
		A.x = LimiteAux.x + LimiteAux.w;
		A.y = LimiteAux.y + LimiteAux.h;
		TVector2 vPosCenterLimiteAux = new TVector2();
		if (!bCentroPrefijado)
		{
			vPosCenterLimiteAux.x = LimiteAux.x - vVisorSizeCoordMapa.x / 2.0f + LimiteAux.w / 2;
			vPosCenterLimiteAux.y = LimiteAux.y - vVisorSizeCoordMapa.y / 2.0f + LimiteAux.h / 2;
		}
		else
		{
			CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosCenterLimiteAux, vPosCenterPrefijado, fZoomActual, vSizeVisorPixel);
		}

		// calculamos esquina derecha inferior del área de visión
		TVector2 vLuLimite = new TVector2();
		// vLuLimite holds the right and bottom edges of the view placed at vPosCenterLimiteAux.
		vLuLimite.x = vPosCenterLimiteAux.x + vVisorSizeCoordMapa.x;
		vLuLimite.y = vPosCenterLimiteAux.y + vVisorSizeCoordMapa.y;

		if (vOffset.x != 0)
		{
			// Case where Limite is no wider than the viewer: b1 and b2 say whether Limite's left
			// and right edges are currently inside the view.
			if (LimiteAux.w <= vVisorSizeCoordMapa.x)
			{
				/// Si no cabe en visor  /
				bool b1 = ((B.x >= vPosActual2.x) && (B.x <= vLuCamera1.x));
				bool b2 = ((A.x >= vPosActual2.x) && (A.x <= vLuCamera1.x));

				// With both edges visible, moves toward vPosCenterLimiteAux are allowed but stop
				// on it, and moves away from it are cancelled. Example: Limite 0..100, viewer 200,
				// centered x -50 and current x -80: an offset of +40 stops at -50, while -10 keeps
				// -80.
				if (b1 && b2)
				{ // ambas estan dentro //Se soluciona el problema si ambas estan fuera irian los dos if y se quedaria en el segundo if */
					if (vPosCenterLimiteAux.x < vPosActual2.x)
					{
						if (vOffset.x < 0)
						{
							if (vPosActual2.x + vOffset.x < vPosCenterLimiteAux.x)
							{
								vNewPos.x = vPosCenterLimiteAux.x;
							}
						}
						else
						{
							vNewPos.x = vPosActual2.x;
						}
					}
					if (vPosCenterLimiteAux.x > vPosActual2.x)
					{
						if (vOffset.x > 0)
						{
							if (vPosActual2.x + vOffset.x > vPosCenterLimiteAux.x)
							{
								vNewPos.x = vPosCenterLimiteAux.x;
							}
						}
						else // ALGUNO HABRA FUERA   */
						{
							vNewPos.x = vPosActual2.x;
						}
					}

					if (vPosCenterLimiteAux.x == vPosActual2.x)
					{
						vNewPos.x = vPosActual2.x;
					}
				}
				else
				{
					// With one edge visible, a move toward that edge is cancelled if the centered
					// position lies the other way, or stopped on it if it would cross. Any other
					// move, including any move when neither edge is visible, passes unchanged.
					if (b1 && vOffset.x < 0)
					{
						if (vPosCenterLimiteAux.x > vPosActual2.x)
						{
							vNewPos.x = vPosActual2.x;
						}
						else if (vPosActual2.x + vOffset.x < vPosCenterLimiteAux.x)
						{
							vNewPos.x = vPosCenterLimiteAux.x;
						}
					}
					if (b2 && vOffset.x > 0)
					{
						if (vPosCenterLimiteAux.x < vPosActual2.x)
						{
							vNewPos.x = vPosActual2.x;
						}
						else if (vPosActual2.x + vOffset.x > vPosCenterLimiteAux.x)
						{
							vNewPos.x = vPosCenterLimiteAux.x;
						}
					}
				}
			}
			else
			{ /// Si si cabe en visor  /
				// Case where Limite is wider than the viewer: leftward moves are bounded by the
				// smaller of Limite's left edge and the centered position. A view already beyond
				// that bound is not moved further.
				if (vOffset.x < 0)
				{
					float fLimiteGeneral = B.x;
					if (vPosCenterLimiteAux.x < fLimiteGeneral)
					{
						fLimiteGeneral = vPosCenterLimiteAux.x;
					}
					if (vPosActual2.x < fLimiteGeneral)
					{
						vNewPos.x = vPosActual2.x;
					}
					else if (vPosActual2.x + vOffset.x < fLimiteGeneral)
					{
						vNewPos.x = fLimiteGeneral;
					}
				}
				// Rightward moves are bounded by the larger of Limite's right edge and the
				// centered view's right edge, applied to the view's right side. Example: Limite
				// 0..1000, viewer 200 and x 750 plus 80 would put the right edge at 1030, so x
				// becomes 800.
				if (vOffset.x > 0)
				{
					float fLimiteGeneral = A.x;
					if (vLuLimite.x > fLimiteGeneral)
					{
						fLimiteGeneral = vLuLimite.x;
					}
					if (vLuCamera1.x > fLimiteGeneral)
					{
						vNewPos.x = vPosActual2.x;
					}
					else if (vLuCamera1.x + vOffset.x > fLimiteGeneral)
					{
						vNewPos.x = fLimiteGeneral - vVisorSizeCoordMapa.x;
					}
				}
			}
		}

		// The y axis repeats the x rules with h, B.y, A.y and the bottom edges.
		if (vOffset.y != 0)
		{
			if (LimiteAux.h <= vVisorSizeCoordMapa.y)
			{
				/// Si no cabe en visor  /
				bool b1 = ((B.y >= vPosActual.y) && (B.y <= vLuCamera1.y));
				bool b2 = ((A.y >= vPosActual.y) && (A.y <= vLuCamera1.y));

				if (b1 && b2)
				{ // ambas estan dentro //Se soluciona el problema si ambas estan fuera irian los dos if y se quedaria en el segundo if */
					if (vPosCenterLimiteAux.y < vPosActual.y)
					{
						if (vOffset.y < 0)
						{
							if (vPosActual.y + vOffset.y < vPosCenterLimiteAux.y)
							{
								vNewPos.y = vPosCenterLimiteAux.y;
							}
						}
						else
						{
							vNewPos.y = vPosActual.y;
						}
					}
					if (vPosCenterLimiteAux.y > vPosActual.y)
					{
						if (vOffset.y > 0)
						{
							if (vPosActual.y + vOffset.y > vPosCenterLimiteAux.y)
							{
								vNewPos.y = vPosCenterLimiteAux.y;
							}
						}
						else // ALGUNO HABRA FUERA   */
						{
							vNewPos.y = vPosActual.y;
						}
					}

					if (vPosCenterLimiteAux.y == vPosActual.y)
					{
						vNewPos.y = vPosActual.y;
					}
				}
				else
				{
					if (b1 && vOffset.y < 0)
					{
						if (vPosCenterLimiteAux.y > vPosActual.y)
						{
							vNewPos.y = vPosActual.y;
						}
						else if (vPosActual.y + vOffset.y < vPosCenterLimiteAux.y)
						{
							vNewPos.y = vPosCenterLimiteAux.y;
						}
					}
					if (b2 && vOffset.y > 0)
					{
						if (vPosCenterLimiteAux.y < vPosActual.y)
						{
							vNewPos.y = vPosActual.y;
						}
						else if (vPosActual.y + vOffset.y > vPosCenterLimiteAux.y)
						{
							vNewPos.y = vPosCenterLimiteAux.y;
						}
					}
				}
			}
			else
			{ /// Si si cabe en visor  /
				if (vOffset.y < 0)
				{
					float fLimiteGeneral = B.y;
					if (vPosCenterLimiteAux.y < fLimiteGeneral)
					{
						fLimiteGeneral = vPosCenterLimiteAux.y;
					}
					if (vPosActual.y < fLimiteGeneral)
					{
						vNewPos.y = vPosActual.y;
					}
					else if (vPosActual.y + vOffset.y < fLimiteGeneral)
					{
						vNewPos.y = fLimiteGeneral;
					}
				}
				if (vOffset.y > 0)
				{
					float fLimiteGeneral = A.y;
					if (vLuLimite.y > fLimiteGeneral)
					{
						fLimiteGeneral = vLuLimite.y;
					}
					if (vLuCamera1.y > fLimiteGeneral)
					{
						vNewPos.y = vPosActual.y;
					}
					else if (vLuCamera1.y + vOffset.y > fLimiteGeneral)
					{
						vNewPos.y = fLimiteGeneral - vVisorSizeCoordMapa.y;
					}
				}
			}
		}

		return vNewPos;

	}

	/// <summary>
	/// Clamps an absolute position so that at least MARGEN map units of the view overlap Limite on
	/// each axis. Example: Limite x 0, w 1000 with a viewer 200 wide allows x from -150 to 950.
	/// </summary>
	private static TVector2 Ut_GetOffsetParaGiro_LCASA3D(TVector2 vPosNew,
													  float fZoomActual,
													  TVectorI2 vSizeVisorPixel,
													  TRect Limite)
	{
		TVector2 vVisorSizeCoordMapa = new TVector2();
		CControladorLimites.Ut_GetSizeVisorCoordMapa(ref vVisorSizeCoordMapa, fZoomActual, vSizeVisorPixel);
		TVector2 vPosNewFixed = new TVector2(vPosNew.x, vPosNew.y);

		if (vPosNewFixed.x < (Limite.x - vVisorSizeCoordMapa.x + MARGEN))
		{
			vPosNewFixed.x = Limite.x - vVisorSizeCoordMapa.x + MARGEN;
		}
		if (vPosNewFixed.y < (Limite.y - vVisorSizeCoordMapa.y + MARGEN))
		{
			vPosNewFixed.y = Limite.y - vVisorSizeCoordMapa.y + MARGEN;
		}
		// The upper bounds are applied after the lower ones, so if the two bounds ever cross, the
		// upper bound decides.
		if (vPosNewFixed.x > (Limite.x + Limite.w - MARGEN))
		{
			vPosNewFixed.x = Limite.x + Limite.w - MARGEN;
		}
		if (vPosNewFixed.y > (Limite.y + Limite.h - MARGEN))
		{
			vPosNewFixed.y = Limite.y + Limite.h - MARGEN;
		}
		return vPosNewFixed;
	}

	/// <summary>
	/// Returns true when vPosActual lies within half a map unit, on both axes, of the centered
	/// top-left, or of the preset-center top-left when bCentroPrefijado is set.
	/// </summary>
	private static bool SiEstaYaEnCentro_LCASA3D(TVector2 vPosActual,
											  float fZoomActual,
											  TVectorI2 vSizeVisorPixel,
											  TRect Limite,
											  bool bCentroPrefijado,
											  TVector2 vPosCenterPrefijado)
	{
		bool Eaux = false, Eaux2 = false;
		TVector2 vVisorSizeCoordMapa = new TVector2();
		CControladorLimites.Ut_GetSizeVisorCoordMapa(ref vVisorSizeCoordMapa, fZoomActual, vSizeVisorPixel);
		TVector2 vPosCenterLimiteAux = new TVector2();
		if (!bCentroPrefijado)
		{
			vPosCenterLimiteAux.x = Limite.x - vVisorSizeCoordMapa.x / 2.0f + Limite.w / 2;
			vPosCenterLimiteAux.y = Limite.y - vVisorSizeCoordMapa.y / 2.0f + Limite.h / 2;
		}
		else
		{
			CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosCenterLimiteAux, vPosCenterPrefijado, fZoomActual, vSizeVisorPixel);
		}
		if (Math.Abs(vPosCenterLimiteAux.x - vPosActual.x) < 0.5f)
		{
			Eaux = true;
		}
		if (Math.Abs(vPosCenterLimiteAux.y - vPosActual.y) < 0.5f)
		{
			Eaux2 = true;
		}
		return (Eaux && Eaux2);
	}

	private static bool SiCabeTodoEnVisor_LCASA3D(float fZoomActual,
											   TVectorI2 vSizeVisorPixel,
											   TRect Limite)
	{
		bool resultado = true;
		TVector2 vVisorSizeCoordMapa = new TVector2();
		CControladorLimites.Ut_GetSizeVisorCoordMapa(ref vVisorSizeCoordMapa, fZoomActual, vSizeVisorPixel);
		if (Limite.w > (vVisorSizeCoordMapa.x * 1.25f))
		{
			resultado = false;
		}
		if (Limite.h > (vVisorSizeCoordMapa.y * 1.25f))
		{
			resultado = false;
		}
		return resultado;
	}

	/// <summary>
	/// Refuses a zoom-in above 1: if at the desired zoom any side of LimiteMaxZoom lies farther
	/// from vPosCenter than half the viewer, measured in pixels, the current zoom is returned
	/// instead.
	/// </summary>
	private static float Ut_GetZoomValidoPorLimiteMaxZoom_LCASA3D(float fZoomDeseado, float fZoomActual, TVectorI2 vSizeVisorPixel, TRect LimiteMaxZoom, TVector2 vPosCenter)
	{
		float resultado = fZoomDeseado;

		// Zoom-outs, and zoom targets up to 1, pass through unchanged.
		if ((fZoomDeseado > fZoomActual) && (fZoomDeseado > 1.0f))
		{
			//necesario convertirlo a visor en pixel con el zoom deseado
			float fLeftEntre = (vPosCenter.x - LimiteMaxZoom.x) * fZoomDeseado;
			float fUpEntre = (vPosCenter.y - LimiteMaxZoom.y) * fZoomDeseado;
			float fRightEntre = (LimiteMaxZoom.x + LimiteMaxZoom.w - vPosCenter.x) * fZoomDeseado;
			float fDownEntre = (LimiteMaxZoom.y + LimiteMaxZoom.h - vPosCenter.y) * fZoomDeseado;

			float fVisorCenterX = vSizeVisorPixel.x * 0.5f;
			float fVisorCenterY = vSizeVisorPixel.y * 0.5f;

			if ((fLeftEntre > fVisorCenterX) || (fRightEntre > fVisorCenterX) || (fUpEntre > fVisorCenterY) || (fDownEntre > fVisorCenterY))
			{
				resultado = fZoomActual;
			}

		}

		return resultado;
	}

	/// <summary>
	/// Validates a zoom. Values below 1 are raised to the zoom at which all of Limite fits in the
	/// viewer, but never above 1. The LimiteMaxZoom zoom-in check follows when bUsaLimiteCaja is
	/// set, fZoomActual is positive and LimiteMaxZoom has positive width and height.
	/// </summary>
	private static float Ut_GetZoomValido_LCASA3D(float fZoomDeseado,
											   float fZoomActual,
											   TVectorI2 vSizeVisorPixel,
											   TRect Limite,
											   TRect LimiteMaxZoom,
											   bool bUsaLimiteCaja,
											   TVector2 vPosCenter)
	{
		float fZoomFinal = fZoomDeseado;
		if (fZoomDeseado < 1.0f)
		{
			TVector2 vLimiteSize = new TVector2(Limite.w, Limite.h);
			float fLimiteZoom = fZoomDeseado;
			TVector2 vVisorSize = new TVector2(vSizeVisorPixel.x, vSizeVisorPixel.y);
			if (fLimiteZoom < 1.0f)
			{
				float fZoomX = (float)(vVisorSize.x) / vLimiteSize.x;
				float fZoomY = (float)(vVisorSize.y) / vLimiteSize.y;
				// The smaller ratio belongs to the tighter axis. Example: a viewer of 800x600 and
				// Limite 1600x2400 give 0.5 and 0.25, so a desired 0.1 becomes 0.25, while 0.3 is
				// kept.
				float fLimiteZoomAux = ((fZoomX < fZoomY) ? fZoomX : fZoomY);
				if (fLimiteZoom < fLimiteZoomAux)
				{
					fLimiteZoom = fLimiteZoomAux;
				}
			}
			// If Limite is smaller than the viewer the ratio exceeds 1, and this cap turns any
			// desired zoom below 1 into exactly 1.
			if (fLimiteZoom > 1.0f)
			{
				fLimiteZoom = 1.0f;
			}
			fZoomFinal = fLimiteZoom;
		}

		// Callers that pass -1 as fZoomActual, or bUsaLimiteCaja false, skip this step entirely.
		if (bUsaLimiteCaja && (fZoomActual > 0.0f) && (LimiteMaxZoom.w > 0) && (LimiteMaxZoom.h > 0))
		{
			fZoomFinal = Ut_GetZoomValidoPorLimiteMaxZoom_LCASA3D(fZoomFinal, fZoomActual, vSizeVisorPixel, LimiteMaxZoom, vPosCenter);
		}

		return fZoomFinal;
	}

	/// <summary>
	/// Overload with vPosCenter fixed to TVector2.Zero. Its callers pass bUsaLimiteCaja false, so
	/// that center is never read.
	/// </summary>
	private static float Ut_GetZoomValido_LCASA3D(float fZoomDeseado,
												float fZoomActual,
												TVectorI2 vSizeVisorPixel,
												TRect Limite,
												TRect LimiteMaxZoom,
												bool bUsaLimiteCaja = true)
	{
		return Ut_GetZoomValido_LCASA3D(fZoomDeseado, fZoomActual, vSizeVisorPixel, Limite, LimiteMaxZoom, bUsaLimiteCaja, TVector2.Zero);
	}
}
