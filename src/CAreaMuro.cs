using System;

public class CAreaMuro : CArea
{
	public CAreaMuro()
	{
	}

	/// <summary>
	/// Builds a "Pared" selection zone for the wall; a failure ends the base area and returns 1.
	/// </summary>
	public virtual int Init(int iEscenario, TPared pPared)
	{
		int result = 0;
		End();
		BorraVars();
		if (base.Init(iEscenario) == 0)
		{
			CZonaSeleccion cZonaSeleccion = RegistroZonaSeleccion.CreaZonaSeleccion("Pared");
			if (cZonaSeleccion != null)
			{
				result = ((CZonaSeleccionPared)cZonaSeleccion).Init(pPared);
				if (result == 0)
				{
					m_pZonaSeleccion = cZonaSeleccion;
				}
			}
			// A zone that failed to initialise is dropped rather than stored.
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

	public void CalcPoints(TVector2 vPosMapa, CTransformacionMundo Transform, ref TVector3 pPosSuperior, ref TSector ppSectorSuperior, ref TVector3 pPosInferior, ref TSector ppSectorInferior)
	{
		TPared pPared = ((CZonaSeleccionPared)m_pZonaSeleccion).GetPared();
		// A lowered wall is replaced by its twin so the calculation always works from the same
		// face.
		if (pPared.EsParedBajada())
		{
			pPared = pPared.GetGemela();
		}
		TVector3 pNewPos = default(TVector3);
		TVector3 pNewPos2 = default(TVector3);
		Transform.MapaAMundo(ref pNewPos, vPosMapa, 100f);
		Transform.MapaAMundo(ref pNewPos2, vPosMapa, -100f);
		TVector2 tVector = default(TVector2);
		MapaDefs.HallaNormal(ref tVector, pPared.VecPared);
		TVector2 vSrc = default(TVector2);
		Transform.GirarEnMundo(ref vSrc, tVector);
		TVector2 tVector2 = default(TVector2);
		tVector2.x = pNewPos2.x - pNewPos.x;
		tVector2.y = pNewPos2.y - pNewPos.y;
		TVector2 point = default(TVector2);
		TVector3 pDest = default(TVector3);
		// The rotated normal's sign picks the method: a direct 2D ray-segment intersection, or a
		// ray-plane intersection against the sloped wall.
		if (vSrc.y < 0f)
		{
			float denominador = tVector2.y * pPared.VecPared.x - tVector2.x * pPared.VecPared.y;
			float dx = pPared.GetCoordInicial().x - pNewPos.x;
			float dy = pPared.GetCoordInicial().y - pNewPos.y;
			float numerador = tVector2.x * dy - tVector2.y * dx;
			float lambda;
			// Avoids overflow or a divide by zero when the ray is parallel to the wall; the
			// midpoint 0.5 is used instead.
			if (Math.Abs(numerador) < 3.402823E+38 * Math.Abs(denominador))
			{
				lambda = numerador / denominador;
			}
			else
			{
				lambda = 0.5f;
			}
			if (lambda >= 0f && lambda <= 1f)
			{
				GlobalMembers.AddScaledVector(ref point, pPared.GetCoordInicial(), pPared.VecPared, lambda);
			}
			else if (lambda < 0f)
			{
				point = pPared.GetCoordInicial();
			}
			else
			{
				point = pPared.GetCoordFinal();
			}
			pDest.x = point.x;
			pDest.y = point.y;
			pDest.z = pPared.GetSector().GetAltura(point);
		}
		else
		{
			TVector3 pSrc = default(TVector3);
			TVector3 pSrc2 = default(TVector3);
			TVector3 pDest2 = default(TVector3);
			pSrc.x = pPared.GetCoordFinal().x - pPared.GetCoordInicial().x;
			pSrc.y = pPared.GetCoordFinal().y - pPared.GetCoordInicial().y;
			pSrc.z = pPared.GetGemela().Z1 - pPared.GetGemela().Z0;
			pSrc2.x = pPared.GetCoordFinal().x + tVector.x - pPared.GetCoordInicial().x;
			pSrc2.y = pPared.GetCoordFinal().y + tVector.y - pPared.GetCoordInicial().y;
			pSrc2.z = pPared.GetGemela().Z1 - pPared.GetGemela().Z0;
			// The plane normal is the cross product of the wall direction and the same direction
			// shifted by the normal, both with the twin's height change.
			GlobalMembers.CrossProdVector(ref pDest2, pSrc, pSrc2);
			GlobalMembers.NormalizeVector(ref pDest2);
			TVector3 point2 = default(TVector3);
			float x = pDest2.x;
			float y = pDest2.y;
			float dPlano = pDest2.x * pPared.GetCoordInicial().x + pDest2.y * pPared.GetCoordInicial().y + pDest2.z * pPared.GetGemela().Z0;
			float numerador = x * pNewPos.x + y * pNewPos.y + dPlano - pNewPos.z;
			float denominador = pNewPos2.z - pNewPos.z - x * tVector2.x - y * tVector2.y;
			// With a zero denominator point2 stays at the origin before being projected onto the
			// wall.
			if (Math.Abs(denominador) > 0f)
			{
				point2.x = pNewPos.x + tVector2.x * numerador / denominador;
				point2.y = pNewPos.y + tVector2.y * numerador / denominador;
			}
			float distLinea = 0f;
			float lambda = 0f;
			Geometry.geom2d_project_point_on_line(point2.x, point2.y, pPared.GetCoordInicial().x, pPared.GetCoordInicial().y, pPared.VecPared.x, pPared.VecPared.y, ref lambda, ref distLinea);
			// Clamping keeps the projected point on the wall segment.
			if (lambda > 1f)
			{
				lambda = 1f;
			}
			else if (lambda < 0f)
			{
				lambda = 0f;
			}
			GlobalMembers.AddScaledVector(ref point, pPared.GetCoordInicial(), pPared.VecPared, lambda);
			pDest.x = point.x;
			pDest.y = point.y;
			pDest.z = pPared.GetSector().GetAltura(point);
		}
		GlobalMembers.NormalizeVector(ref tVector);
		float lambdaSalida = 0f;
		TPared pParedSalida = null;
		TVector3 pSrc3 = pDest;
		// Search origins are pulled toward the sector centroid so they do not lie exactly on the
		// wall edge.
		pPared.pSector.TiraHaciaCentroide(ref pSrc3);
		// The lower stand point is 12 units out along the normal; the upper one uses 10 units on
		// the opposite side.
		pPosInferior.x = pDest.x + tVector.x * 12f;
		pPosInferior.y = pDest.y + tVector.y * 12f;
		pPosInferior.z = pDest.z;
		ppSectorInferior = pPared.pSector.GetMapa().FindSectorCercano(pSrc3, pPosInferior, pPared.pSector);
		// If the offset point leaves the wall's own sector, it is pulled back to that sector's
		// exit along the normal and kept inside.
		if (ppSectorInferior != pPared.pSector)
		{
			ppSectorInferior = pPared.pSector;
			lambdaSalida = pPared.pSector.GetMapa().GetLambdaSalidaSector(pPared.pSector, pSrc3, tVector, ref pParedSalida);
			pPosInferior.x = pSrc3.x + lambdaSalida * tVector.x;
			pPosInferior.y = pSrc3.y + lambdaSalida * tVector.y;
			pPared.pSector.TiraHaciaCentroide(ref pPosInferior);
		}
		pPosInferior.z = ppSectorInferior.GetAltura(pPosInferior);
		// Reversing the normal and switching to the twin wall gives the other side of the wall.
		tVector.x = 0f - tVector.x;
		tVector.y = 0f - tVector.y;
		pPared = pPared.GetGemela();
		pSrc3 = pDest;
		pPared.pSector.TiraHaciaCentroide(ref pSrc3);
		pPosSuperior.x = pDest.x + tVector.x * 10f;
		pPosSuperior.y = pDest.y + tVector.y * 10f;
		pPosSuperior.z = pDest.z;
		ppSectorSuperior = pPared.pSector.GetMapa().FindSectorCercano(pSrc3, pPosSuperior, pPared.pSector);
		if (ppSectorSuperior != pPared.pSector)
		{
			ppSectorSuperior = pPared.pSector;
			lambdaSalida = pPared.pSector.GetMapa().GetLambdaSalidaSector(pPared.pSector, pSrc3, tVector, ref pParedSalida);
			pPosSuperior.x = pSrc3.x + lambdaSalida * tVector.x;
			pPosSuperior.y = pSrc3.y + lambdaSalida * tVector.y;
			pPared.pSector.TiraHaciaCentroide(ref pPosSuperior);
		}
		pPosSuperior.z = ppSectorSuperior.GetAltura(pPosSuperior);
	}

	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
	}
}
