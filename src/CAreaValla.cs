public class CAreaValla : CArea
{
	public CAreaValla()
	{
		m_TipoArea = TipoArea.TIPOAREA_VALLA;
	}

	public int Init(int iEscenario, CBicho pValla)
	{
		int result = 0;
		End();
		BorraVars();
		if (base.Init(iEscenario) == 0)
		{
			CZonaSeleccion cZonaSeleccion = RegistroZonaSeleccion.CreaZonaSeleccion("Valla");
			if (cZonaSeleccion != null)
			{
				result = ((CZonaSeleccionValla)cZonaSeleccion).Init(pValla);
				if (result == 0)
				{
					m_pZonaSeleccion = cZonaSeleccion;
				}
			}
			if (cZonaSeleccion == null || result == 1)
			{
				cZonaSeleccion = null;
			}
		}
		if (result != 0)
		{
			LiberaVars();
			base.End();
		}
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	/// <summary>
	/// Each side position is computed only when the fence allows crossing in that direction; the
	/// other outputs are left unchanged.
	/// </summary>
	public void CalcPoints(TVector2 vPosMapa, CTransformacionMundo Transform, ref TVector3 pPosIzquierda, ref TSector ppSectorIzquierda, ref TVector3 pPosDerecha, ref TSector ppSectorDerecha, float fDistanciaHorizontalValla = 24f)
	{
		TInfoValla infoValla = GetInfoValla();
		TVector3 pNewPos = default(TVector3);
		TVector3 pNewPos2 = default(TVector3);
		Transform.MapaAMundo(ref pNewPos, vPosMapa, 100f);
		Transform.MapaAMundo(ref pNewPos2, vPosMapa, -100f);
		TVector2 tVector = default(TVector2);
		tVector.x = pNewPos2.x - pNewPos.x;
		tVector.y = pNewPos2.y - pNewPos.y;
		TVector2 tVector2 = default(TVector2);
		tVector2.x = infoValla.PosFin.x - infoValla.PosIni.x;
		tVector2.y = infoValla.PosFin.y - infoValla.PosIni.y;
		TVector3 tVector3 = default(TVector3);
		// Standard ray-segment intersection; the parameter is kept only when it falls strictly
		// inside the segment.
		float denominador = tVector.y * tVector2.x - tVector.x * tVector2.y;
		float dx = infoValla.PosIni.x - pNewPos.x;
		float dy = infoValla.PosIni.y - pNewPos.y;
		float numerador = tVector.x * dy - tVector.y * dx;
		// Outside the segment, or when the ray is parallel, the fence midpoint (0.5) is used
		// rather than an endpoint.
		float t = ((((denominador > 0f && numerador >= 0f && numerador < denominador) || (denominador < 0f && numerador <= 0f && numerador > denominador)) ? (numerador / denominador) : 0.5f));
		if (t >= 0f && t <= 1f)
		{
			tVector3.x = infoValla.PosIni.x + tVector2.x * t;
			tVector3.y = infoValla.PosIni.y + tVector2.y * t;
		}
		else if (t < 0f)
		{
			tVector3.x = infoValla.PosIni.x;
			tVector3.y = infoValla.PosIni.y;
		}
		else
		{
			tVector3.x = infoValla.PosFin.x;
			tVector3.y = infoValla.PosFin.y;
		}
		TVector2 tVector4 = default(TVector2);
		// Left-hand perpendicular of the fence direction; for a direction of (1,0) it gives (0,1).
		tVector4.x = 0f - tVector2.y;
		tVector4.y = tVector2.x;
		GlobalMembers.NormalizeVector(ref tVector4);
		// The sector of the snap point is found by walking from the fence start, so later searches
		// start on the correct side.
		TSector pSectorInicial = infoValla.pSectorIni.GetMapa().FindSectorDirec(infoValla.PosIni, tVector3, infoValla.pSectorIni);
		if (infoValla.bHaciaDerecha)
		{
			pPosIzquierda.x = tVector3.x + tVector4.x * fDistanciaHorizontalValla;
			pPosIzquierda.y = tVector3.y + tVector4.y * fDistanciaHorizontalValla;
			ppSectorIzquierda = infoValla.pSectorIni.GetMapa().FindSectorDirec(tVector3, pPosIzquierda, pSectorInicial);
			pPosIzquierda.z = ppSectorIzquierda.GetAltura(pPosIzquierda);
		}
		if (infoValla.bHaciaIzquierda)
		{
			pPosDerecha.x = tVector3.x - tVector4.x * fDistanciaHorizontalValla;
			pPosDerecha.y = tVector3.y - tVector4.y * fDistanciaHorizontalValla;
			ppSectorDerecha = infoValla.pSectorIni.GetMapa().FindSectorDirec(tVector3, pPosDerecha, pSectorInicial);
			pPosDerecha.z = ppSectorDerecha.GetAltura(pPosDerecha);
		}
	}

	public TInfoValla GetInfoValla()
	{
		// Valid only after a successful Init, since it casts the stored zone to
		// CZonaSeleccionValla.
		return ((CZonaSeleccionValla)m_pZonaSeleccion).GetInfoValla();
	}

	public override string GetToolTip()
	{
		return Globals.g_pGestorStrGlobal.FindString("VALL", false);
	}

	private void BorraVars()
	{
		m_FlagsUsable.Set(256u);
	}

	private void LiberaVars()
	{
	}
}
