/// <summary>
/// Builds a selectable area from a CBicho through a "Valla" selection zone, whose TInfoValla gives
/// the segment ends, the start sector and the allowed sides. CalcPoints finds where the map
/// position's vertical ray meets that segment. For each allowed side it returns a point
/// fDistanciaHorizontalValla (default 24) away, with its sector. Init must succeed first.
/// </summary>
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
			// A null zone leaves result 0, so the area stays initialised without one.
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

	public void CalcPoints(TVector2 vPosMapa, CTransformacionMundo Transform, ref TVector3 pPosIzquierda, ref TSector ppSectorIzquierda, ref TVector3 pPosDerecha, ref TSector ppSectorDerecha, float fDistanciaHorizontalValla = 24f)
	{
		TInfoValla infoValla = GetInfoValla();
		TVector3 puntoAlto = default(TVector3);
		TVector3 puntoBajo = default(TVector3);
		Transform.MapaAMundo(ref puntoAlto, vPosMapa, 100f);
		Transform.MapaAMundo(ref puntoBajo, vPosMapa, -100f);
		TVector2 dirRayo = default(TVector2);
		dirRayo.x = puntoBajo.x - puntoAlto.x;
		dirRayo.y = puntoBajo.y - puntoAlto.y;
		TVector2 dirValla = default(TVector2);
		dirValla.x = infoValla.PosFin.x - infoValla.PosIni.x;
		dirValla.y = infoValla.PosFin.y - infoValla.PosIni.y;
		TVector3 puntoValla = default(TVector3);
		float denominador = dirRayo.y * dirValla.x - dirRayo.x * dirValla.y;
		float dx = infoValla.PosIni.x - puntoAlto.x;
		float dy = infoValla.PosIni.y - puntoAlto.y;
		float numerador = dirRayo.x * dy - dirRayo.y * dx;
		// t is used only when the ray crosses strictly within the segment, so 0 <= t < 1 for
		// either sign of denominador. Any miss or parallel ray gives 0.5, the segment's midpoint.
		float t = ((((denominador > 0f && numerador >= 0f && numerador < denominador) || (denominador < 0f && numerador <= 0f && numerador > denominador)) ? (numerador / denominador) : 0.5f));
		if (t >= 0f && t <= 1f)
		{
			puntoValla.x = infoValla.PosIni.x + dirValla.x * t;
			puntoValla.y = infoValla.PosIni.y + dirValla.y * t;
		}
		else if (t < 0f)
		{
			puntoValla.x = infoValla.PosIni.x;
			puntoValla.y = infoValla.PosIni.y;
		}
		else
		{
			puntoValla.x = infoValla.PosFin.x;
			puntoValla.y = infoValla.PosFin.y;
		}
		TVector2 normalValla = default(TVector2);
		// (-dy, dx) is the direction turned a quarter turn; for a segment from (0,0) to (10,0) it
		// is (0,1).
		normalValla.x = 0f - dirValla.y;
		normalValla.y = dirValla.x;
		GlobalMembers.NormalizeVector(ref normalValla);
		// The hit point's sector is found by walking from PosIni in pSectorIni, and each side's
		// sector is then walked from that one.
		TSector pSectorInicial = infoValla.pSectorIni.GetMapa().FindSectorDirec(infoValla.PosIni, puntoValla, infoValla.pSectorIni);
		// bHaciaDerecha fills the Izquierda outputs on the +normal side, and bHaciaIzquierda fills
		// the Derecha outputs on the other side. Outputs whose flag is false are left untouched.
		if (infoValla.bHaciaDerecha)
		{
			pPosIzquierda.x = puntoValla.x + normalValla.x * fDistanciaHorizontalValla;
			pPosIzquierda.y = puntoValla.y + normalValla.y * fDistanciaHorizontalValla;
			ppSectorIzquierda = infoValla.pSectorIni.GetMapa().FindSectorDirec(puntoValla, pPosIzquierda, pSectorInicial);
			pPosIzquierda.z = ppSectorIzquierda.GetAltura(pPosIzquierda);
		}
		if (infoValla.bHaciaIzquierda)
		{
			pPosDerecha.x = puntoValla.x - normalValla.x * fDistanciaHorizontalValla;
			pPosDerecha.y = puntoValla.y - normalValla.y * fDistanciaHorizontalValla;
			ppSectorDerecha = infoValla.pSectorIni.GetMapa().FindSectorDirec(puntoValla, pPosDerecha, pSectorInicial);
			pPosDerecha.z = ppSectorDerecha.GetAltura(pPosDerecha);
		}
	}

	public TInfoValla GetInfoValla()
	{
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
