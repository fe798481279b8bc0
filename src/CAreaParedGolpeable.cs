/*
 * Builds a selectable area around a CParedGolpeable, using a "Mampara" selection zone made from
 * the wall's base segment and height. Init takes the scenario and name from the wall and stores an
 * angle 90 degrees from the base direction. CalcPoint maps a position to a standing point 12 units
 * off the base, together with its sector. When reading, Serialise finds the wall again by the
 * area's name.
 */
using System;

public class CAreaParedGolpeable : CArea
{
	private CParedGolpeable m_pParedGolpeable;

	private TAngulo m_AnguloNormal;

	public CAreaParedGolpeable()
	{
	}

	public int Init(CParedGolpeable pParedGolpeable)
	{
		End();
		BorraVars();
		// Because result starts at 1, a null or not-OK wall, a failed base Init or a null zone all
		// end the area and return 1.
		int result = 1;
		TVector3 posBaseIni = default(TVector3);
		TVector3 posBaseFin = default(TVector3);
		if (pParedGolpeable != null && pParedGolpeable.IsOk() && base.Init((int)pParedGolpeable.GetEscenario()) == 0)
		{
			CZonaSeleccion cZonaSeleccion = RegistroZonaSeleccion.CreaZonaSeleccion("Mampara");
			if (cZonaSeleccion != null)
			{
				pParedGolpeable.GetBase(ref posBaseIni, ref posBaseFin);
				result = ((CZonaSelMampara)cZonaSeleccion).Init(posBaseIni, posBaseFin, pParedGolpeable.GetAltura(), false);
				if (result == 0)
				{
					SetNombre(pParedGolpeable.GetName());
					m_FlagsUsable.Set(1048576u);
					m_iEscenario = (int)pParedGolpeable.GetEscenario();
					m_TipoArea = TipoArea.TIPOAREA_PAREDGOLPEABLE;
					m_pZonaSeleccion = cZonaSeleccion;
					m_pParedGolpeable = pParedGolpeable;
					TVector3 pDest = default(TVector3);
					GlobalMembers.SubVector(ref pDest, posBaseFin, posBaseIni);
					TAngulo pAngulo = default(TAngulo);
					pAngulo.SetFromVector(pDest.x, pDest.y);
					// The stored angle is the direction of fin minus ini, plus 90 degrees.
					m_AnguloNormal.SetSuma(pAngulo, TAngulo.c_90_Ang);
				}
				else
				{
					cZonaSeleccion = null;
				}
			}
		}
		if (result != 0)
		{
			LiberaVars();
			base.End();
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

	public void CalcPoint(TVector2 vPosMapa, CTransformacionMundo Transform, ref TVector3 pDestPos, ref TSector ppDestSector)
	{
		TVector3 pNewPos = default(TVector3);
		TVector3 pNewPos2 = default(TVector3);
		TVector2 vBaseIni = default(TVector2);
		TVector2 vBaseFin = default(TVector2);
		TVector3 posBaseIni = default(TVector3);
		TVector3 posBaseFin = default(TVector3);
		float lambM = 0f;
		TVector2 pOut = default(TVector2);
		Transform.MapaAMundo(ref pNewPos, vPosMapa, 100f);
		Transform.MapaAMundo(ref pNewPos2, vPosMapa, -100f);
		TSector pSectorInicial;
		TVector2 vRayo = new TVector2(pNewPos2.x - pNewPos.x, pNewPos2.y - pNewPos.y);
		TVector2 vOrigenRayo = new TVector2(pNewPos.x, pNewPos.y);
		// GetBase is called with 2D and 3D outputs: the 2D pair feeds the intersection and the 3D
		// pair supplies the end heights.
		m_pParedGolpeable.GetBase(ref vBaseIni, ref vBaseFin);
		m_pParedGolpeable.GetBase(ref posBaseIni, ref posBaseFin);
		// This is the perpendicular (dy, -dx), scaled to 12: a base from (0,0) to (10,0) gives
		// (0,-10) and then (0,-12).
		TVector2 vDesplazamiento = new TVector2(vBaseFin.y - vBaseIni.y, -(vBaseFin.x - vBaseIni.x));
		GlobalMembers.NormalizeVector(ref vDesplazamiento);
		GlobalMembers.ScaleVector(ref vDesplazamiento, vDesplazamiento, 12f);
		UtilGeometry.GEOM_CalculateSegmentLineIntersection(vBaseIni, vBaseFin, vOrigenRayo, vRayo, ref pOut, ref lambM);
		// Outside the segment the nearer base end is used with its own z; inside, the higher of
		// the two end heights is used.
		if (lambM < 0f)
		{
			pDestPos = posBaseIni;
		}
		else if (lambM > 1f)
		{
			pDestPos = posBaseFin;
		}
		else
		{
			pDestPos.x = pOut.x;
			pDestPos.y = pOut.y;
			pDestPos.z = Math.Max(posBaseIni.z, posBaseFin.z);
		}
		pDestPos.x += vDesplazamiento.x;
		pDestPos.y += vDesplazamiento.y;
		// If no sector holds the offset point, the position keeps its computed z and ppDestSector
		// is left as passed in.
		pSectorInicial = Globals.g_pMundo.GetMapaSectoresById((int)m_pParedGolpeable.GetEscenario()).FindSector3D(pDestPos);
		if (pSectorInicial != null)
		{
			pDestPos.z = pSectorInicial.GetAltura(pDestPos);
			ppDestSector = pSectorInicial;
		}
	}

	public TAngulo GetAngulo()
	{
		return m_AnguloNormal;
	}

	public override string GetToolTip()
	{
		return Globals.g_pGestorStrGlobal.FindString("PAGO", false);
	}

	public CParedGolpeable GetParedGolpeable()
	{
		return m_pParedGolpeable;
	}

	public override int Serialise(ISavRW _pRW)
	{
		int result = 0;
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		result = base.Serialise(_pRW);
		if (IsOk() && result == 0)
		{
			// The wall itself is serialised in place. On reading the area is a new one, so its wall,
			// loaded before with the world's list of walls, is found by the area's name, the wall's.
			if (_pRW.IsReading())
			{
				m_pParedGolpeable = Globals.g_pMundo.FindParedGolpeablePorToken(GetNombre());
			}
			m_pParedGolpeable.Serialise(_pRW);
			m_AnguloNormal = _pRW.savType(m_AnguloNormal);
		}
		return result;
	}

	private void BorraVars()
	{
		m_pParedGolpeable = null;
		m_AnguloNormal.SetZero();
	}

	private void LiberaVars()
	{
	}
}
