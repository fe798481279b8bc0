/*
 * Turns a collision line (CLineaColision), held by reference, into a selectable area. A map
 * position becomes a vertical world ray by converting it at heights 100 and -100. CalcPoint3D
 * meets that ray's xy projection with the line to get one 3D point and the sectors that hold it.
 * ContieneAlPunto hit-tests against the band that GetTraza builds around the line. Serialise
 * stores the selectable flag and the line after the base area's data.
 */
using System;

public class CAreaLinea : CArea
{
	private bool m_bSeleccionable;

	private CLineaColision m_pLineaColision;

	public CAreaLinea()
	{
	}

	/// <summary>
	/// Returns 0 when the base area initialised, otherwise 1; result is never set, so the cleanup
	/// branch below does not run.
	/// </summary>
	public int Init(int iEscenario, CLineaColision pLinea)
	{
		int result = 0;
		End();
		BorraVars();
		if (base.Init(iEscenario) == 0)
		{
			// The line is stored only when the base area initialised; the area type is set either
			// way.
			m_pLineaColision = pLinea;
		}
		m_TipoArea = TipoArea.TIPOAREA_LINEACOLISION;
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

	public void CalcPoint3D(TVector2 vPosMapa, CTransformacionMundo Transform, ref TVector3 pPosSuperior, ref TSector ppSectorSuperior, ref TVector3 pPosInferior, ref TSector ppSectorInferior)
	{
		TVector3 pNewPos = default(TVector3);
		TVector3 pNewPos2 = default(TVector3);
		Transform.MapaAMundo(ref pNewPos, vPosMapa, 100f);
		Transform.MapaAMundo(ref pNewPos2, vPosMapa, -100f);
		TVector2 vLinea = new TVector2(m_pLineaColision.GetPosF().x - m_pLineaColision.GetPosI().x, m_pLineaColision.GetPosF().y - m_pLineaColision.GetPosI().y);
		TVector3 pSrc = default(TVector3);
		pSrc.x = m_pLineaColision.GetPosF().x - m_pLineaColision.GetPosI().x;
		pSrc.y = m_pLineaColision.GetPosF().y - m_pLineaColision.GetPosI().y;
		pSrc.z = m_pLineaColision.GetPosF().z - m_pLineaColision.GetPosI().z;
		TVector2 vNormal = default(TVector2);
		MapaDefs.HallaNormal(ref vNormal, vLinea);
		TVector2 vSrc = default(TVector2);
		Transform.GirarEnMundo(ref vSrc, vNormal);
		TVector2 vRayo = default(TVector2);
		vRayo.x = pNewPos2.x - pNewPos.x;
		vRayo.y = pNewPos2.y - pNewPos.y;
		TVector3 posPunto = default(TVector3);
		// Solves I + lambda·L = O + mu·R for lambda, with L the line direction, O the ray start
		// and R the ray direction. Example: line (0,0)-(10,0) and ray from (5,5) with R=(0,-10)
		// give denominador -100, numerador -50, lambda 0.5 and the point (5,0).
		float denominador = vRayo.y * vLinea.x - vRayo.x * vLinea.y;
		float distX = m_pLineaColision.GetPosI().x - pNewPos.x;
		float distY = m_pLineaColision.GetPosI().y - pNewPos.y;
		float numerador = vRayo.x * distY - vRayo.y * distX;
		// A parallel ray (denominador 0) or a quotient too large for a float fails the test and
		// gives lambda 0.5, the middle of the line.
		float lambda = ((Math.Abs(numerador) < 3.402823E+38 * Math.Abs(denominador)) ? (numerador / denominador) : 0.5f);
		TVector3 pDest = default(TVector3);
		// Inside [0,1] the point is interpolated along the 3D line; outside, the nearer endpoint
		// is taken.
		if (lambda >= 0f && lambda <= 1f)
		{
			GlobalMembers.AddScaledVector(ref pDest, m_pLineaColision.GetPosI(), pSrc, lambda);
		}
		else if (lambda < 0f)
		{
			pDest = m_pLineaColision.GetPosI();
		}
		else
		{
			pDest = m_pLineaColision.GetPosF();
		}
		posPunto.x = pDest.x;
		posPunto.y = pDest.y;
		posPunto.z = m_pLineaColision.GetPosI().z + (m_pLineaColision.GetPosF().z - m_pLineaColision.GetPosI().z) * lambda;
		// Both outputs get the same point, and both sectors are looked up in the map of this
		// area's scenario.
		pPosSuperior = posPunto;
		pPosInferior = posPunto;
		ppSectorSuperior = Globals.g_pMundo.GetMundoSectores().GetMapa(m_iEscenario).FindSector3D(pPosSuperior);
		ppSectorInferior = Globals.g_pMundo.GetMundoSectores().GetMapa(m_iEscenario).FindSector3D(pPosInferior);
	}

	public override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 PosMapaPunto)
	{
		bool result = false;
		// An area marked not selectable never reports a hit.
		if (m_bSeleccionable)
		{
			TVector2 point = new TVector2(PosMapaPunto.x, PosMapaPunto.y);
			TVector3 pNewPos = default(TVector3);
			TVector3 pNewPos2 = default(TVector3);
			TVector3 pNewPos3 = default(TVector3);
			pTrans.MapaAMundo(ref pNewPos, point, 100f);
			pTrans.MapaAMundo(ref pNewPos2, point, -100f);
			pTrans.MapaAMundo(ref pNewPos3, point, 0f);
			TVector2 tVector = new TVector2(m_pLineaColision.GetPosF().x - m_pLineaColision.GetPosI().x, m_pLineaColision.GetPosF().y - m_pLineaColision.GetPosI().y);
			TVector2 tVector2 = default(TVector2);
			MapaDefs.HallaNormal(ref tVector2, tVector);
			TVector2 vSrc = default(TVector2);
			pTrans.GirarEnMundo(ref vSrc, tVector2);
			TVector2 tVector3 = default(TVector2);
			tVector3.x = pNewPos2.x - pNewPos.x;
			tVector3.y = pNewPos2.y - pNewPos.y;
			CPolygon2 cPolygon = new CPolygon2();
			// The hit comes only from this polygon, whose vertices GetTraza has already put in map
			// coordinates, so it is compared with the map point directly.
			GetTraza(pTrans, cPolygon);
			result = cPolygon.IsInside(new TVector2(PosMapaPunto.x, PosMapaPunto.y));
		}
		return result;
	}

	public void GetTraza(CTransformacionMundo pTrans, CPolygon2 poly)
	{
		// Builds a band 16 world units wide, 8 on each side of the line, from the unit normal of
		// its xy direction. Vertices go I+n, I-n, F-n, F+n, so they run around the rectangle
		// rather than crossing it.
		TVector2 pOut = default(TVector2);
		MapaDefs.HallaNormal(ref pOut, new TVector2(m_pLineaColision.GetPosF().x - m_pLineaColision.GetPosI().x, m_pLineaColision.GetPosF().y - m_pLineaColision.GetPosI().y));
		GlobalMembers.NormalizeVector(ref pOut);
		poly.Init(4u);
		TVector3 newPos = default(TVector3);
		newPos = m_pLineaColision.GetPosI();
		newPos.x += pOut.x * 8f;
		newPos.y += pOut.y * 8f;
		poly.SetVertex(0u, new TVector2(newPos.x, newPos.y));
		newPos = m_pLineaColision.GetPosI();
		newPos.x -= pOut.x * 8f;
		newPos.y -= pOut.y * 8f;
		poly.SetVertex(1u, new TVector2(newPos.x, newPos.y));
		newPos = m_pLineaColision.GetPosF();
		newPos.x -= pOut.x * 8f;
		newPos.y -= pOut.y * 8f;
		poly.SetVertex(2u, new TVector2(newPos.x, newPos.y));
		newPos = m_pLineaColision.GetPosF();
		newPos.x += pOut.x * 8f;
		newPos.y += pOut.y * 8f;
		poly.SetVertex(3u, new TVector2(newPos.x, newPos.y));
		// Vertices 0 and 1 take the start's z and vertices 2 and 3 the end's z before projection,
		// so a sloped line gives a band that follows its height in map coordinates.
		for (uint i = 0u; i < poly.GetNVertices(); i++)
		{
			TVector2 destPointPos = default(TVector2);
			if (i < 2)
			{
				newPos.x = poly.GetVertex(i).x;
				newPos.y = poly.GetVertex(i).y;
				newPos.z = m_pLineaColision.GetPosI().z;
			}
			else
			{
				newPos.x = poly.GetVertex(i).x;
				newPos.y = poly.GetVertex(i).y;
				newPos.z = m_pLineaColision.GetPosF().z;
			}
			pTrans.MundoAMapa(ref destPointPos, newPos);
			poly.SetVertex(i, destPointPos);
		}
	}

	public CLineaColision GetLineaColision()
	{
		return m_pLineaColision;
	}

	public void SetSeleccionable(bool bSel)
	{
		m_bSeleccionable = bSel;
	}

	public bool GetSeleccionable()
	{
		return m_bSeleccionable;
	}

	/// <summary>
	/// Defaults are no zone, no line and selectable true, so a newly initialised area accepts hits.
	/// </summary>
	private void BorraVars()
	{
		m_pZonaSeleccion = null;
		m_pLineaColision = null;
		m_bSeleccionable = true;
	}

	private void LiberaVars()
	{
	}

	public override int Serialise(ISavRW _pRW)
	{
		int result = 0;
		// On reading, fields are reset first; this class's own fields are only read or written
		// when the base area is OK and its serialisation returned 0.
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		result = base.Serialise(_pRW);
		if (IsOk() && result == 0)
		{
			m_bSeleccionable = _pRW.savType(m_bSeleccionable);
			m_pLineaColision = _pRW.savPtr(m_pLineaColision);
		}
		return result;
	}
}
