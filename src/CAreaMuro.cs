/*
 * Builds a selectable area for a wall (TPared) through a "Pared" selection zone from
 * RegistroZonaSeleccion. CalcPoints turns a map position into a vertical world ray and finds where
 * it touches the wall. It uses a 2D line intersection or an inclined-plane intersection, depending
 * on which way the wall's rotated normal points. It then places one point on each side: the lower
 * one in the wall's own sector, the upper one in its twin's sector. Init must succeed first, since
 * CalcPoints casts the zone back to CZonaSeleccionPared.
 */
using System;

public class CAreaMuro : CArea
{
	public CAreaMuro()
	{
	}

	public virtual int Init(int iEscenario, TPared pPared)
	{
		int result = 0;
		End();
		BorraVars();
		if (base.Init(iEscenario) == 0)
		{
			CZonaSeleccion cZonaSeleccion = RegistroZonaSeleccion.CreaZonaSeleccion("Pared");
			// If the registry returns null, result stays 0 and the area stays initialised without
			// a selection zone.
			if (cZonaSeleccion != null)
			{
				result = ((CZonaSeleccionPared)cZonaSeleccion).Init(pPared);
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
		// A failed zone Init ends the base area, so the IsOk check below makes Init return 1.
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
		// When EsParedBajada holds, the rest of the method works on the twin wall from GetGemela
		// instead.
		if (pPared.EsParedBajada())
		{
			pPared = pPared.GetGemela();
		}
		TVector3 posAlta = default(TVector3);
		TVector3 posBaja = default(TVector3);
		Transform.MapaAMundo(ref posAlta, vPosMapa, 100f);
		Transform.MapaAMundo(ref posBaja, vPosMapa, -100f);
		TVector2 normalPared = default(TVector2);
		MapaDefs.HallaNormal(ref normalPared, pPared.VecPared);
		TVector2 normalGirada = default(TVector2);
		Transform.GirarEnMundo(ref normalGirada, normalPared);
		TVector2 rayo = default(TVector2);
		rayo.x = posBaja.x - posAlta.x;
		rayo.y = posBaja.y - posAlta.y;
		TVector2 point = default(TVector2);
		TVector3 puntoPared = default(TVector3);
		// A rotated normal with negative y uses the same 2D ray intersection as a line. Lambda
		// falls back to 0.5 for a parallel ray and is clamped to the wall's ends outside [0,1].
		// The height comes from the wall's sector.
		if (normalGirada.y < 0f)
		{
			float denominador = rayo.y * pPared.VecPared.x - rayo.x * pPared.VecPared.y;
			float dx = pPared.GetCoordInicial().x - posAlta.x;
			float dy = pPared.GetCoordInicial().y - posAlta.y;
			float numerador = rayo.x * dy - rayo.y * dx;
			float lambda;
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
			puntoPared.x = point.x;
			puntoPared.y = point.y;
			puntoPared.z = pPared.GetSector().GetAltura(point);
		}
		else
		{
			// Otherwise the wall is taken as an inclined plane spanned by its direction and that
			// direction shifted by the normal, both rising by the twin's Z1 - Z0. The cross
			// product gives the plane's normal.
			TVector3 dirPared = default(TVector3);
			TVector3 dirParedDesplazada = default(TVector3);
			TVector3 normalPlano = default(TVector3);
			dirPared.x = pPared.GetCoordFinal().x - pPared.GetCoordInicial().x;
			dirPared.y = pPared.GetCoordFinal().y - pPared.GetCoordInicial().y;
			dirPared.z = pPared.GetGemela().Z1 - pPared.GetGemela().Z0;
			dirParedDesplazada.x = pPared.GetCoordFinal().x + normalPared.x - pPared.GetCoordInicial().x;
			dirParedDesplazada.y = pPared.GetCoordFinal().y + normalPared.y - pPared.GetCoordInicial().y;
			dirParedDesplazada.z = pPared.GetGemela().Z1 - pPared.GetGemela().Z0;
			GlobalMembers.CrossProdVector(ref normalPlano, dirPared, dirParedDesplazada);
			GlobalMembers.NormalizeVector(ref normalPlano);
			TVector3 puntoPlano = default(TVector3);
			float x = normalPlano.x;
			float y = normalPlano.y;
			float dPlano = normalPlano.x * pPared.GetCoordInicial().x + normalPlano.y * pPared.GetCoordInicial().y + normalPlano.z * pPared.GetGemela().Z0;
			// These solve posAlta + t·(posBaja - posAlta) for the t at which the ray's height
			// equals x·X + y·Y + dPlano, with x and y the plane normal's components. The hit is
			// then projected on the wall line and clamped to its ends.
			float numerador = x * posAlta.x + y * posAlta.y + dPlano - posAlta.z;
			float denominador = posBaja.z - posAlta.z - x * rayo.x - y * rayo.y;
			// With a zero denominator puntoPlano stays at the origin before being projected onto the
			// wall.
			if (Math.Abs(denominador) > 0f)
			{
				puntoPlano.x = posAlta.x + rayo.x * numerador / denominador;
				puntoPlano.y = posAlta.y + rayo.y * numerador / denominador;
			}
			float distLinea = 0f;
			float lambda = 0f;
			Geometry.geom2d_project_point_on_line(puntoPlano.x, puntoPlano.y, pPared.GetCoordInicial().x, pPared.GetCoordInicial().y, pPared.VecPared.x, pPared.VecPared.y, ref lambda, ref distLinea);
			if (lambda > 1f)
			{
				lambda = 1f;
			}
			else if (lambda < 0f)
			{
				lambda = 0f;
			}
			GlobalMembers.AddScaledVector(ref point, pPared.GetCoordInicial(), pPared.VecPared, lambda);
			puntoPared.x = point.x;
			puntoPared.y = point.y;
			puntoPared.z = pPared.GetSector().GetAltura(point);
		}
		// The normal is normalised only here, so the 12 and 10 offsets below are world units along
		// it.
		GlobalMembers.NormalizeVector(ref normalPared);
		float lambdaSalida = 0f;
		TPared pParedSalida = null;
		TVector3 origenBusqueda = puntoPared;
		// The search origin is pulled toward the sector centroid first. If FindSectorCercano
		// leaves the wall's sector, the point is moved to where the normal ray exits that sector
		// and pulled back inside it.
		pPared.pSector.TiraHaciaCentroide(ref origenBusqueda);
		pPosInferior.x = puntoPared.x + normalPared.x * 12f;
		pPosInferior.y = puntoPared.y + normalPared.y * 12f;
		pPosInferior.z = puntoPared.z;
		ppSectorInferior = pPared.pSector.GetMapa().FindSectorCercano(origenBusqueda, pPosInferior, pPared.pSector);
		if (ppSectorInferior != pPared.pSector)
		{
			ppSectorInferior = pPared.pSector;
			lambdaSalida = pPared.pSector.GetMapa().GetLambdaSalidaSector(pPared.pSector, origenBusqueda, normalPared, ref pParedSalida);
			pPosInferior.x = origenBusqueda.x + lambdaSalida * normalPared.x;
			pPosInferior.y = origenBusqueda.y + lambdaSalida * normalPared.y;
			pPared.pSector.TiraHaciaCentroide(ref pPosInferior);
		}
		pPosInferior.z = ppSectorInferior.GetAltura(pPosInferior);
		// The upper point mirrors the lower one, using the reversed normal, the twin wall's sector
		// and a 10-unit offset.
		normalPared.x = 0f - normalPared.x;
		normalPared.y = 0f - normalPared.y;
		pPared = pPared.GetGemela();
		origenBusqueda = puntoPared;
		pPared.pSector.TiraHaciaCentroide(ref origenBusqueda);
		pPosSuperior.x = puntoPared.x + normalPared.x * 10f;
		pPosSuperior.y = puntoPared.y + normalPared.y * 10f;
		pPosSuperior.z = puntoPared.z;
		ppSectorSuperior = pPared.pSector.GetMapa().FindSectorCercano(origenBusqueda, pPosSuperior, pPared.pSector);
		if (ppSectorSuperior != pPared.pSector)
		{
			ppSectorSuperior = pPared.pSector;
			lambdaSalida = pPared.pSector.GetMapa().GetLambdaSalidaSector(pPared.pSector, origenBusqueda, normalPared, ref pParedSalida);
			pPosSuperior.x = origenBusqueda.x + lambdaSalida * normalPared.x;
			pPosSuperior.y = origenBusqueda.y + lambdaSalida * normalPared.y;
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
