///////////////////////////////////////////////////////
// NOTAS: 
//  - Todas las posiciones son 3D en mundo
//  - Las posiciones en la fachada se pasan siempre a coordenadas locales de esta para poder hacer los calculos
//    considerando ya la rotacion de la misma
//  - Los poligonos 2D de la fachada estan asociados con la precision del mundo, ej: 1 metro en la fachada sera 1 unidad en el polygon
///////////////////////////////////////////////////////

using Unity.Mathematics;
using static Unity.Mathematics.math;

/// <summary>
/// Holds a facade outline as 2D local points (x along the base, y as height above the first base
/// point) plus rectangular obstacles placed on it, and answers where a point or path may lie on
/// that facade. Obstacles are first collected in linked lists by the Crea* calls, then frozen into
/// arrays by CreaEstructuraEstatica; the path, correction and zone queries read only those arrays.
/// </summary>
public class CFachadaMap : ISavRWSerialise {
	public CFachadaMap() {
		// A new instance reports not ready until Init succeeds, so the queries guarded by IsOk do
		// nothing before then.
		m_bOk = false;
	}

	//
	// INTERFAZ
	//
	public int Init(CFachada pFachada) {
		// End releases any previous facade and BorraVars resets counts, temporary lists and the id
		// counter, so calling Init twice starts from an empty map with ids counting again from 0.
		End();
		BorraVars();

		int iRes = 1;
		// Returns 1 and leaves the map not ready when pFachada is null; otherwise the map is
		// marked ready and the auxiliary polygon exists before the points are converted into it.
		if ((pFachada != null) && ((m_pPolyAux = new CPolygon2()) != null)) {
			m_bOk = true;
			iRes = 0;

			m_pFachada = pFachada;

			// Must run after m_pFachada is set, because the conversion projects every point
			// against this facade's base.
			TranslatePuntosFachada2PuntosLocales2D();
		}

		return iRes;
	}

	/// <summary>
	/// Only a ready map frees its arrays and temporary lists; calling End again, or before Init,
	/// does nothing.
	/// </summary>
	public void End() {
		if (IsOk()) {
			LiberaVars();

			m_bOk = false;
		}
	}

	public bool IsOk() {
		return m_bOk;
    }

	//
	// ACCESO LISTADO TEMPORAL OBJETOS Y TRAMOS BASE
	//
	public int CreaRectangulo(TVector3 pLeftUp, TVector3 pRightDown) {
		// Adds a free rectangle given by its top-left and bottom-right world corners, converted to
		// local coordinates; it takes no span on the base. Returns the new sequential id (0 for
		// the first one after Init) or -1 when the list insert fails.
		int iRes = -1;

		// Caso normal
		TObstaculo pObstaculo = new TObstaculo();
		if (pObstaculo != null) {
			pObstaculo.uId = m_uNextIdLocal++;
			pObstaculo.Tipo = TTipoObstaculo.TO_RECTANGULO;
			Mundo3D2Local2D(pLeftUp, ref pObstaculo.LeftUp);
			Mundo3D2Local2D(pRightDown, ref pObstaculo.RightDown);

			if (m_ListaTempObstaculos.Inserta(pObstaculo))
				iRes = (int) pObstaculo.uId;
			else pObstaculo = null;
        }

        return iRes;
    }


	/// <summary>
	/// Same as CreaRectangulo, but the obstacle is also registered as a span on the base; -1 comes
	/// back when the insert fails or when its x range [LeftUp.x, RightDown.x] touches or overlaps
	/// an existing span.
	/// </summary>
	public int CreaRectanguloBajo(TVector3 pLeftUp, TVector3 pRightDown) {
		int iRes = -1;

		// Caso normal
		TObstaculo pObstaculo = new TObstaculo();
		if (pObstaculo != null) {
			pObstaculo.uId = m_uNextIdLocal++;
			pObstaculo.Tipo = TTipoObstaculo.TO_RECTANGULO_BAJO;
			Mundo3D2Local2D(pLeftUp, ref pObstaculo.LeftUp);
			Mundo3D2Local2D(pRightDown, ref pObstaculo.RightDown);

			if ((m_ListaTempObstaculos.Inserta(pObstaculo)) 
				&& (InsertaEnLosTramosDeBase(pObstaculo) == 0)) {
				// RESULTADO
				iRes = (int)pObstaculo.uId;
			} else pObstaculo = null;
		}

		return iRes;
    }

	//
	public int CreaRectanguloHastaSuelo(TVector3 pLeftUp, TVector3 pRightDown) {
		// Same flow as CreaRectanguloBajo with the ground-reaching type; both kinds are later
		// treated as having no bottom edge by the containment, intersection and tangent code.
		int iRes = -1;

		// Caso normal
		TObstaculo pObstaculo = new TObstaculo();
		if (pObstaculo != null) {
			pObstaculo.uId = m_uNextIdLocal++;
			pObstaculo.Tipo = TTipoObstaculo.TO_RECTANGULO_HASTA_SUELO;
			Mundo3D2Local2D(pLeftUp, ref pObstaculo.LeftUp);
			Mundo3D2Local2D(pRightDown, ref pObstaculo.RightDown);

			if ((m_ListaTempObstaculos.Inserta(pObstaculo))
				&& (InsertaEnLosTramosDeBase(pObstaculo) == 0)) {
				// RESULTADO
				iRes = (int)pObstaculo.uId;
			} else pObstaculo = null;
		}

		return iRes;
    }


	/// <summary>
	/// Attaches a creature to an obstacle found by id in the temporary list; refused once the
	/// static structure exists, since the obstacles then live in the arrays and the temporary list
	/// has been ended.
	/// </summary>
	public bool AddBicho(uint uIdRec, CBicho pBicho) {
		bool bRes = false;

		if ((pBicho != null) && (!m_bEstructuraEstaticaCreada)) {
			TObstaculo pObstaculo = GetObstaculoById(uIdRec);
			if (pObstaculo != null) {
				bRes = pObstaculo.ListaBichosQuePoseo.Inserta(pBicho);
			}
		}

		return bRes;
	}


	public bool AddListaBichos(uint uIdRec, CLinkedListPtr<CBicho> pListaBichos) {
		bool bRes = false;

		if ((pListaBichos != null) && (pListaBichos.IsOk()) && (!m_bEstructuraEstaticaCreada)) {
			TObstaculo pObstaculo = GetObstaculoById(uIdRec);
			if (pObstaculo != null) {
				bRes = true;
				// Uses the shared member iterator, so this must not run while another walk over
				// creatures is in progress on this instance.
				m_CBicho_Iter.Init(pListaBichos, true);
				while (bRes && (!m_CBicho_Iter.IsAtEnd)) {
					bRes = pObstaculo.ListaBichosQuePoseo.Inserta((CBicho)m_CBicho_Iter);
					m_CBicho_Iter++;
				}
				m_CBicho_Iter.End();

				// A failed insert ends the obstacle's whole creature list, dropping creatures
				// added by earlier calls as well.
				if (!bRes) pObstaculo.ListaBichosQuePoseo.End();
            }
		}

		return bRes;
	}


	/// <summary>
	/// Returns the size of the bounding box of the local outline points; for example points (0,0),
	/// (10,0), (10,6), (0,6) give width 10 and height 6.
	/// </summary>
	public void CalcWidthAndHeight(ref float pfWidth, ref float pfHeight) {
		uint i;

		float fMinX = float.MaxValue;
		float fMaxX = float.MinValue;
		float fMinY = float.MaxValue;
		float fMaxY = float.MinValue;

		for (i = 0; i < m_uNumPuntos; i++) {
			// x
			if (m_paPuntos[i].x < fMinX) fMinX = m_paPuntos[i].x;
			if (m_paPuntos[i].x > fMaxX) fMaxX = m_paPuntos[i].x;
			// y
			if (m_paPuntos[i].y < fMinY) fMinY = m_paPuntos[i].y;
			if (m_paPuntos[i].y > fMaxY) fMaxY = m_paPuntos[i].y;
		}

		pfWidth = abs(fMaxX - fMinX);
		pfHeight = abs(fMaxY - fMinY);
	}


	// SAV
	public int MiSav(ISavRW _pRW) {
		// Runs after the fields are read and rebuilds the auxiliary polygon from the loaded
		// points, since the polygon itself is not part of the saved data; on write it does
		// nothing.
		if ((IsOk()) && (_pRW.IsReading())) { 
			m_pPolyAux = new CPolygon2();
			if (
				(m_pPolyAux != null)
				&& (m_pPolyAux.Init(m_uNumPuntos) == 0)) {

				for (uint i = 0; i < m_uNumPuntos; i++)
					m_pPolyAux.SetVertex(i, m_paPuntos[i]);

			}
		}
		return 0;
	}

	public int Serialise(ISavRW _pRW) {
		// Reading starts from reset state so values left from a previous facade do not mix with
		// the loaded ones.
		if (_pRW.IsReading())
			BorraVars();

		m_bOk = _pRW.savType(m_bOk);
		// Fields are read and written in this fixed order, so any change must keep the order
		// identical on both sides. The facade reference and the temporary lists are not saved;
		// after loading, AttachFachada is what sets the facade again.
		if (m_bOk) {
			m_fMinX = _pRW.savType(m_fMinX);
			m_fMinY = _pRW.savType(m_fMinY);
			m_fMaxX = _pRW.savType(m_fMaxX);
			m_fMaxY = _pRW.savType(m_fMaxY);
			m_fPendienteBase = _pRW.savType(m_fPendienteBase);
			m_uNumPuntos = _pRW.savType(m_uNumPuntos);
			m_paPuntos = _pRW.savStandardSerialise(m_paPuntos);
			m_uNumTramosBase = _pRW.savType(m_uNumTramosBase);
			m_paListaTramosBase = _pRW.savSerialiseArray<TTramoBase>(m_paListaTramosBase);
			m_uNumObstaculos = _pRW.savType(m_uNumObstaculos);
			m_papListaObstaculos = _pRW.savSerialiseArray<TObstaculo>(m_papListaObstaculos);
			m_bEstructuraEstaticaCreada = _pRW.savType(m_bEstructuraEstaticaCreada);
			m_uNextIdLocal = _pRW.savType(m_uNextIdLocal);

			MiSav(_pRW);
		}

		return 0;
	}

	//
	// METODOS AUXILIARES
	//
	public void Local2D2Mundo3DSinSeparar(TVector2 pSrc, ref TVector3 pDest) {
		// Inverse of Mundo3D2Local2D with no outward offset: walks pSrc.x along the horizontal
		// base direction from base point 0 and sets the height to base z plus pSrc.y. With base
		// (0,0,5) to (10,0,5), local (4,3) becomes (4,0,8).
		TVector3 v1 = default(TVector3);
		TVector3 vBase0 = default(TVector3), vBase1 = default(TVector3);
		TVector2 vBase0_2D = default(TVector2), vBase1_2D = default(TVector2);

		m_pFachada.GetBaseFachada(ref vBase0, ref vBase1);
		m_pFachada.GetBaseFachada(ref vBase0_2D, ref vBase1_2D);

		// Zeroing z before normalising keeps the walk horizontal even when the base ends differ in
		// height.
		GlobalMembers.SubVector(ref v1, vBase1, vBase0); v1.z = 0.0f;
		GlobalMembers.NormalizeVector(ref v1);
		GlobalMembers.ScaleVector(ref pDest, v1, pSrc.x);
		GlobalMembers.AddVector(ref pDest, pDest, vBase0);
		pDest.z = vBase0.z + pSrc.y;
	}

	/// <summary>
	/// Projects the point's XY onto the facade base, then takes local x as the distance from base
	/// point 0 to that projection and local y as the height above base point 0. With base (0,0,5)
	/// to (10,0,5), world (4,3,8) maps to (4,3); the offset across the facade is dropped.
	/// </summary>
	public void Mundo3D2Local2D(TVector3 pSrc, ref TVector2 pDest) {
		TVector2 pProyeccion0 = default(TVector2);
		TVector2 pBase0 = default(TVector2), pBase1 = default(TVector2);
		TVector3 pBase0_3D = default(TVector3), pBase1_3D = default(TVector3);

		m_pFachada.GetBaseFachada(ref pBase0, ref pBase1);
		m_pFachada.GetBaseFachada(ref pBase0_3D, ref pBase1_3D);
		UtilGeometry.GEOM_CalcProyeccionPuntoSobreSegmento(
			new TVector2(pSrc.x, pSrc.y), pBase0, pBase1, ref pProyeccion0, 0.0f);

		pDest.x = GlobalMembers.DistVector(pProyeccion0, pBase0);
		pDest.y = pSrc.z - pBase0_3D.z;
	}

	//
	// INTERNAS
	//
	private void BorraVars() {
		// Resets every field to its empty value; used before Init and before reading saved data.
		m_pFachada = null;
		m_uNumPuntos = 0;
		m_paPuntos = null;
		m_uNumTramosBase = 0;
		m_paListaTramosBase = null;
		m_uNumObstaculos = 0;
		m_papListaObstaculos = null;
		m_ListaTempObstaculos.End();
		m_ListaTempTramosBase.End();
		m_bEstructuraEstaticaCreada = false;
		m_uNextIdLocal = 0;
		m_pPolyAux = null;
	}

	/// <summary>
	/// Drops the arrays and empties both temporary lists; counts and flags are reset separately by
	/// BorraVars.
	/// </summary>
	private void LiberaVars() {
		m_paPuntos = null;
		m_papListaObstaculos = null;
		m_paListaTramosBase = null;
		LiberaListaTemporalObstaculos();
		LiberaListaTemporalTramosBase();
	}

	private void LiberaListaTemporalObstaculos() {
		// The loop never advances the iterator itself; it relies on BorraAct removing the current
		// element until the list is at its end.
		m_TObstaculo_Iter.Set(m_ListaTempObstaculos, true);
		while (!m_TObstaculo_Iter.IsAtEnd) {
			TObstaculo pObstaculo = (TObstaculo)m_TObstaculo_Iter;
			m_TObstaculo_Iter.BorraAct();
		}
		m_TObstaculo_Iter.End();
	}

	private void LiberaListaTemporalTramosBase() {
		m_TTramoBase_Iter.Set(m_ListaTempTramosBase, true);
		while (!m_TTramoBase_Iter.IsAtEnd) {
			TTramoBase pTramo = (TTramoBase)m_TTramoBase_Iter;
			m_TTramoBase_Iter.BorraAct();
		}
		m_TTramoBase_Iter.End();
	}

	//
	// FUNCIONES INTERNAS
	//

	// Funciones auxiliares
	public void Local2D2Mundo3D(TVector2 pSrc, ref TVector3 pDest) {
		// Like Local2D2Mundo3DSinSeparar, then pushes the point 12 units horizontally along the
		// base perpendicular (dy, -dx). With base (0,0) to (10,0) that perpendicular is (0,-1), so
		// local (4,3) ends at world (4,-12,z0+3). CorrigePunto3D returns its corrected points
		// through this method.
		TVector3 v1 = default(TVector3), vBase0 = default(TVector3), vBase1 = default(TVector3);
		TVector2 vBase0_2D = default(TVector2), vBase1_2D = default(TVector2), v1_2p;

		m_pFachada.GetBaseFachada(ref vBase0, ref vBase1);
		m_pFachada.GetBaseFachada(ref vBase0_2D, ref vBase1_2D);

		GlobalMembers.SubVector(ref v1, vBase1, vBase0); v1.z = 0.0f;
		GlobalMembers.NormalizeVector(ref v1);
		GlobalMembers.ScaleVector(ref pDest, v1, pSrc.x);
		GlobalMembers.AddVector(ref pDest, pDest, vBase0);
		
		// Con esto retorno el punto 12m mas lejos para que no quede medio metido en la fachada
		v1_2p = new TVector2(vBase1_2D.y - vBase0_2D.y, -(vBase1_2D.x - vBase0_2D.x));
		GlobalMembers.NormalizeVector(ref v1_2p);
		GlobalMembers.ScaleVector(ref v1_2p, v1_2p, 12.0f);
		pDest.x += v1_2p.x; pDest.y += v1_2p.y;
		pDest.z = vBase0.z + pSrc.y;		
	}

	/// <summary>
	/// Converts every facade point to local coordinates, fills the auxiliary polygon and bounding
	/// box, and stores the slope between the first two points as the base slope. Returns 1 with
	/// nothing stored when the facade has no points.
	/// </summary>
	private int TranslatePuntosFachada2PuntosLocales2D() {
		int iRes = 1;

		if (m_pFachada != null) {
			uint uNumPuntos = m_pFachada.GetNumPuntos();

			m_fMinX = float.MaxValue;
			m_fMinY = float.MaxValue;
			m_fMaxX = float.MinValue;
			m_fMaxY = float.MinValue;

			// The min and max sentinels start inverted so the first point sets both.
			m_paPuntos = (uNumPuntos > 0) ? new TVector2[uNumPuntos] : null;
			if (
				(m_paPuntos != null)
				&& (m_pPolyAux.Init(uNumPuntos) == 0)) {
				for (uint i = 0; i < uNumPuntos; i++) {
					// Conversion punto
					Mundo3D2Local2D(m_pFachada.GetPunto(i), ref m_paPuntos[i]);
					m_pPolyAux.SetVertex(i, m_paPuntos[i]);

					// Calculo min y max
					if (m_paPuntos[i].x > m_fMaxX)
						m_fMaxX = m_paPuntos[i].x;
					if (m_paPuntos[i].x < m_fMinX)
						m_fMinX = m_paPuntos[i].x;

					if (m_paPuntos[i].y > m_fMaxY)
						m_fMaxY = m_paPuntos[i].y;
					if (m_paPuntos[i].y < m_fMinY)
						m_fMinY = m_paPuntos[i].y;
				}

				// Points 0 and 1 are the base ends; for example (0,0) and (10,2) give a slope of
				// 0.2, which CorrigePunto3D_FueraFachada uses to find the base height at any x. At
				// least two points are needed here.
				m_fPendienteBase = (m_paPuntos[1].y - m_paPuntos[0].y) / (m_paPuntos[1].x - m_paPuntos[0].x);

				// The count is stored only on success, so a failed conversion leaves m_uNumPuntos
				// at its previous value (0 after BorraVars).
				m_uNumPuntos = uNumPuntos;
				iRes = 0;
            }
		}

		return iRes;
	}

	/// <summary>
	/// Records the obstacle's x range as a base span; returns 0 when stored and 1 when the object
	/// is null, its range collides with a span, or the insert fails.
	/// </summary>
	private int InsertaEnLosTramosDeBase(TObstaculo pObjeto) {
		int iRes = 1;

		if ((pObjeto != null) && (!HayTramosDeBaseEnColision(pObjeto))) {
			TTramoBase pTramo = new TTramoBase();
			if (pTramo != null) {
				pTramo.x0 = pObjeto.LeftUp.x;
				pTramo.x1 = pObjeto.RightDown.x;

				if (m_ListaTempTramosBase.Inserta(pTramo)) {
					iRes = 0;
				} else pTramo = null;
			}
        }

		return iRes;
	}

	/// <summary>
	/// Returns true, treated as colliding, for a null object or a range with x0 &gt;= x1, and false
	/// when no spans exist yet. Against an existing span [2,5], a new range [5,8] collides because
	/// the ends touch, while [6,8] does not.
	/// </summary>
	private bool HayTramosDeBaseEnColision(TObstaculo pObjeto) {
		bool bRes = true;

		if (pObjeto != null) {
			// The iterator is set before the range check so the End at the bottom always pairs
			// with it.
			m_TTramoBase_Iter.Set(m_ListaTempTramosBase, true);

			float x0 = pObjeto.LeftUp.x;
			float x1 = pObjeto.RightDown.x;

			if (x0 < x1) {
				if (m_ListaTempTramosBase.Cuenta() > 0) {
					TTramoBase t;
					bool bFound = false;

					while (!bFound && !m_TTramoBase_Iter.IsAtEnd) {
						t = (TTramoBase)m_TTramoBase_Iter;

						// Spans collide when either end of the new object lies inside an existing
						// span, ends included, or when the new object encloses that span.
						bFound =
							((x0 >= t.x0) && (x0 <= t.x1)) ||
							((x1 >= t.x0) && (x1 <= t.x1)) ||
							((x0 <= t.x0) && (x1 >= t.x1));

						m_TTramoBase_Iter++;
					}

					bRes = bFound;
				} else bRes = false;
			}

			m_TTramoBase_Iter.End();
		}

		return bRes;
	}

	/// <summary>
	/// Finds the first static span whose closed range holds x and returns its ends; negative x or
	/// an empty span array returns false without touching the outputs.
	/// </summary>
	private bool CalcTramoBaseAlQuePertenece(float x, ref float pDestX0, ref float pDestX1) {
		bool bRes = false;

		if ((x >= 0) && (m_uNumTramosBase > 0)) {
			uint i = 0;
			while (!bRes && i < m_uNumTramosBase) {
				bRes = (x >= m_paListaTramosBase[i].x0 && x <= m_paListaTramosBase[i].x1);
				i++;
			}

			if (bRes) {
				// i was already incremented past the matching span, hence i - 1.
				pDestX0 = m_paListaTramosBase[i - 1].x0;
				pDestX1 = m_paListaTramosBase[i - 1].x1;
			}
		}

		return bRes;
	}


	/// <summary>
	/// If x lies within a static span widened by 0.1 on each side, moves it to the nearer widened
	/// end: for span [2,5] and x = 3 the ends are 1.9 and 5.1, at distances 1.1 and 2.1, so x
	/// becomes 1.9. Only the first matching span applies and y never changes.
	/// </summary>
	public bool CorrigePuntoSobreBase(ref TVector2 pPunto) {
		bool bRes = false;

		if ((pPunto.x >= 0) && (m_uNumTramosBase > 0)) {
			uint i = 0;
			while (!bRes && i < m_uNumTramosBase) {
				bool bX0 = pPunto.x >= m_paListaTramosBase[i].x0 - 0.1f;
				bool bX1 = pPunto.x <= m_paListaTramosBase[i].x1 + 0.1f;

				if (bX0 && bX1) {
					float fDist0 = abs(pPunto.x - (m_paListaTramosBase[i].x0 - 0.1f));
					float fDist1 = abs(pPunto.x - (m_paListaTramosBase[i].x1 + 0.1f));
					if (fDist0 < fDist1)
						pPunto.x = m_paListaTramosBase[i].x0 - 0.1f;
					else pPunto.x = m_paListaTramosBase[i].x1 + 0.1f;

					bRes = true;
				}

				i++;
			}
		}

		return bRes;
	}

	/// <summary>
	/// Convenience overload that discards the intersection point.
	/// </summary>
	private TObstaculo CalcFirstObjectInLine(TVector2 pSrc, TVector2 pDest, float fSeparacion = 0.01f) {
		TVector2 pInters = default(TVector2);

		return CalcFirstObjectInLine(pSrc, pDest, ref pInters, 0.0f);
	}

	/// <summary>
	/// Returns the obstacle whose boundary crossing lies nearest to pSrc along the segment and
	/// writes that crossing, moved fSeparacion outward, to pIntersection; the output is left
	/// untouched when nothing is hit.
	/// </summary>
	private TObstaculo CalcFirstObjectInLine(TVector2 pSrc, TVector2 pDest, ref TVector2 pIntersection, float fSeparacion = 0.01f) {
		TObstaculo pRes;
		TVector2 inters = default(TVector2);
		float fDist2;
		TVector2 interseccionMin = new TVector2();
		float fDist2Min = float.MaxValue;
		TObstaculo obstaculoPortador = null;

		// si la posicion src y dest estan sobre un obstaculo, no procesa ninguna interseccion
		if (CalcObstaculoAlQuePertenece(pSrc) == null && CalcObstaculoAlQuePertenece(pDest) == null)
		{ 
			// The search runs only when neither endpoint lies inside any obstacle; if either does,
			// null comes back as if the path were clear.
			for (uint i = 0; i < m_uNumObstaculos; i++) {
				pRes = m_papListaObstaculos[i];
                
				if (CalcIntersectionObjSegment(pRes, pSrc, pDest, ref inters, fSeparacion)) {
					fDist2 = GlobalMembers.Dist2Vector(pSrc, inters);
					if (fDist2 < fDist2Min) {
						fDist2Min = fDist2;
						obstaculoPortador = pRes;
						interseccionMin = inters;
					}
				}
			}

			if (obstaculoPortador != null)
				pIntersection = interseccionMin;
		}		

		return obstaculoPortador;
	}

	/// <summary>
	/// Returns the first obstacle in array order whose closed rectangle contains the point, with
	/// LeftUp as the top-left (smaller x, larger y) and RightDown as the bottom-right. The bottom
	/// is tested here even for low and ground types.
	/// </summary>
	private TObstaculo CalcObstaculoAlQuePertenece(TVector2 pPos) {
		TObstaculo pRes = null;

		for (uint i = 0; (pRes == null) && (i < m_uNumObstaculos); i++) {
			if ((m_papListaObstaculos[i].LeftUp.x <= pPos.x && pPos.x <= m_papListaObstaculos[i].RightDown.x) && (m_papListaObstaculos[i].LeftUp.y >= pPos.y && pPos.y >= m_papListaObstaculos[i].RightDown.y)) {
				pRes = m_papListaObstaculos[i];
			}
		}

		return pRes;
    }

	/// <summary>
	/// Picks a detour point beside the obstacle for a path from pSrc toward pDest. A plain
	/// rectangle whose bottom is at or above y = 0 can be passed on either side; otherwise, like
	/// the low and ground types, it is passed only over its top.
	/// </summary>
	private void CalcTgToObject(TObstaculo pObj, TVector2 pSrc, TVector2 pDest, ref TVector2 pTg) {
		switch (pObj.Tipo) {
		case TTipoObstaculo.TO_RECTANGULO:
			if (pObj.RightDown.y >= 0) {
				// Pto. tangente
				CalcTgToObject_RectanguloSobreSuelo(pObj, pSrc, pDest, ref pTg);
			} else {
				// Pto. tangente
				CalcTgToObject_RectanguloHastaSuelo(pObj, pSrc, pDest, ref pTg);
			}
			break;

		case TTipoObstaculo.TO_RECTANGULO_HASTA_SUELO:
			// Pto. tangente
			CalcTgToObject_RectanguloHastaSuelo(pObj, pSrc, pDest, ref pTg);
			break;
		case TTipoObstaculo.TO_RECTANGULO_BAJO:
			// Pto. tangente
			CalcTgToObject_RectanguloHastaSuelo(pObj, pSrc, pDest, ref pTg);
			break;
		}
	}

	/// <summary>
	/// Builds the four corners, splits them by the sign of the cross product with the path
	/// direction, and keeps on each side the corner farthest from the line (a squared distance, as
	/// the later sqrt shows) together with its foot on the line.
	/// </summary>
	private void CalcTgToObject_RectanguloSobreSuelo(TObstaculo pObj, TVector2 pSrc, TVector2 pDest, ref TVector2 pTg) {
		// Los 4 puntos del objeto
		TVector2[] aPuntos = new TVector2[4];
		TVector2 desp = default(TVector2), mod = default(TVector2), npi = default(TVector2);
		float fDist;
		TVector2 desp0 = default(TVector2);
		TVector2 derValue = default(TVector2), izqValue = default(TVector2);
		float derDist = -1; float izqDist = -1;
		uint derId = 0, izqId = 0;

		if ((pObj.Tipo == TTipoObstaculo.TO_RECTANGULO) || (pObj.Tipo == TTipoObstaculo.TO_RECTANGULO_BAJO)) {
			GlobalMembers.SubVector(ref desp, pDest, pSrc);

			// Los 4 puntos se meten en el siguiente orden 0-1-2-3 partiendo del vertice izquierda-arriba siendo el punto 0 las coordenadas leftUp
			// y el punto 3 las coordenadas rightUp
			aPuntos[0].x = pObj.LeftUp.x; aPuntos[0].y = pObj.LeftUp.y;
			aPuntos[1].x = pObj.LeftUp.x; aPuntos[1].y = pObj.RightDown.y;
			aPuntos[2].x = pObj.RightDown.x; aPuntos[2].y = pObj.RightDown.y;
			aPuntos[3].x = pObj.RightDown.x; aPuntos[3].y = pObj.LeftUp.y;

			// Ahora comparo los valores con la finalidad de ver que punto es el mas a la derecha o a la izquierda de la linea
			bool bFound = false;
			for(uint i = 0; i < 4; i++) {
				GlobalMembers.SubVector(ref desp0, aPuntos[i], pSrc);
				fDist = UtilGeometry.GEOM_CalcDistancia2LineaPunto(pSrc, pDest, aPuntos[i], ref npi);

				if (desp.x * desp0.y - desp.y * desp0.x >= 0) {
					if (fDist > derDist) {
						derDist = fDist;
						derId = i; derValue = npi;
						bFound = true;
					}
				} else {
					if (fDist > izqDist) {
						izqDist = fDist;
						izqId = i; izqValue = npi;
						bFound = true;
					}
				}
			}

			// Taking the side whose farthest corner is nearer gives the shorter detour around the
			// rectangle.
			if (bFound) {
				// Caso derecha
				if (derDist < izqDist) {
					pTg = derValue;

					// y retorno el punto 1m mas lejos para que no quede medio metido en el objeto
					GlobalMembers.SubVector(ref mod, aPuntos[derId], derValue);
					fDist = sqrt(derDist);

				// Caso izquierda
				} else {
					pTg = izqValue;

					// y retorno el punto 1m mas lejos para que no quede medio metido en el objeto
					GlobalMembers.SubVector(ref mod, aPuntos[izqId], izqValue);
					fDist = sqrt(izqDist);
				}

				// The offset runs from the foot on the line toward the corner with length distance
				// + 1, landing 1 unit past the corner: foot (5,0) with corner (5,3) gives squared
				// distance 9, length 4 and result (5,4).
				GlobalMembers.NormalizeVector(ref mod);
				GlobalMembers.ScaleVector(ref mod, mod, fDist + 1.0f);
				GlobalMembers.AddVector(ref pTg, pTg, mod);
			}
		}
	}

	/// <summary>
	/// Same idea for obstacles standing on the ground: only the two top corners are candidates,
	/// since the path cannot pass under them.
	/// </summary>
	private void CalcTgToObject_RectanguloHastaSuelo(TObstaculo pObj, TVector2 pSrc, TVector2 pDest, ref TVector2 pTg) {
		// Los 2 puntos del objeto
		TVector2[] aPuntos = new TVector2[2];
		TVector2 desp = default(TVector2), derVectorPP = default(TVector2), npi = default(TVector2);
		TVector2 mod = default(TVector2), pInters = default(TVector2);
		float fDist;
		float maxDist = -1; uint id = 0;
		TVector2 vPF = default(TVector2);
		bool bIn;

		if ((pObj.Tipo == TTipoObstaculo.TO_RECTANGULO_HASTA_SUELO) || (pObj.Tipo == TTipoObstaculo.TO_RECTANGULO_BAJO) || (pObj.RightDown.y < 0)) {
			uint i;

			// direccion linea
			GlobalMembers.SubVector(ref desp, pDest, pSrc);

			// punto de fuga del vector direccion linea
			TVector2 puntoFuga = new TVector2(pObj.RightDown.x, -1);

			// Comprobamos esto para saber si el punto de fuga esta a derecha o izquierda
			GlobalMembers.SubVector(ref derVectorPP, puntoFuga, pSrc);

			// A point just below ground under the right edge stands for the obstacle's body; its
			// side of the path tells on which side the obstacle lies.
			bool bDerecha = ((desp.x * derVectorPP.y - desp.y * derVectorPP.x) < 0);

			// Los 2 puntos se meten en el siguiente orden 0-1
			aPuntos[0].x = pObj.LeftUp.x; aPuntos[0].y = pObj.LeftUp.y;
			aPuntos[1].x = pObj.RightDown.x; aPuntos[1].y = pObj.LeftUp.y;

			// Ahora comparo los valores con la finalidad de ver que punto es el mas a la derecha o a la izquierda de la linea
			i = 0;
			bool bFound = false;
			while (i < 2) {
				GlobalMembers.SubVector(ref vPF, aPuntos[i], pSrc);
				bIn = ((desp.x * vPF.y - desp.y * vPF.x) >= 0);
				// True when the corner and that reference point are on opposite sides of the path
				// (bIn uses >= 0 while bDerecha uses < 0), so only corners the path must climb
				// over are compared.
				bool bComparar = (!(bDerecha ^ bIn));

				if (bComparar) {
					fDist = UtilGeometry.GEOM_CalcDistancia2LineaPunto(pSrc, pDest, aPuntos[i], ref npi);
					if (fDist > maxDist) {
						maxDist = fDist;
						id = i; pInters = npi;
						bFound = true;
					}
				}

				i++;
			}

			if (bFound) {
				// y retorno el punto 1m mas lejos para que no quede medio metido en el objeto
				GlobalMembers.SubVector(ref mod, aPuntos[id], pInters);
				// As in the free-rectangle case, the result lies 1 unit beyond the chosen corner
				// along the perpendicular from the path.
				GlobalMembers.NormalizeVector(ref mod);
				GlobalMembers.ScaleVector(ref mod, mod, sqrt(maxDist) + 1.0f);
				GlobalMembers.AddVector(ref pTg, pInters, mod);
			}
		}
    }

	/// <summary>
	/// Tests the segment against the rectangle edges 0-1, 1-2, 2-3 and 3-0 and keeps the crossing
	/// nearest pSrc; maxDist2 holds the smallest squared distance found so far.
	/// </summary>
	private bool CalcIntersectionObjSegment(TObstaculo pObj, TVector2 pSrc, TVector2 pDest, ref TVector2 pInters, float fSeparacion) {
		TVector2[] aPuntos = new TVector2[4];
		TVector2 vInters = default(TVector2);
		TVector2 vSeparacion = default(TVector2);
		float fDist2; float maxDist2 = float.MaxValue; uint indice = 0;
		bool bRes = false;

		if (pObj != null) {
			// Los 4 puntos se meten en el siguiente orden 0-1-2-3 ya que cada objeto contiene 2 puntos y desde ellos componemos
			// 4 puntos que forman un cuadrado incluyendo a los iniciales
			aPuntos[0].x = pObj.LeftUp.x; aPuntos[0].y = pObj.LeftUp.y;
			aPuntos[1].x = pObj.LeftUp.x; aPuntos[1].y = pObj.RightDown.y;
			aPuntos[2].x = pObj.RightDown.x; aPuntos[2].y = pObj.RightDown.y;
			aPuntos[3].x = pObj.RightDown.x; aPuntos[3].y = pObj.LeftUp.y;

			// Quitamos el lado de abajo que no nos interesa
			if ((pObj.Tipo == TTipoObstaculo.TO_RECTANGULO_HASTA_SUELO) || (pObj.Tipo == TTipoObstaculo.TO_RECTANGULO_BAJO)) {
				// For low and ground types the bottom corners drop to y = -5, so the sides reach
				// below ground and a path cannot slip under the obstacle.
				aPuntos[1].y = -5.0f;
				aPuntos[2].y = -5.0f;
			}

			bRes = false;
			// Ahora cogemos aquel con distancia minima, ya que de todos los candidatos sera el mas proximo
			for (uint i = 0; i < 4; i++) {
				if (UtilGeometry.GEOM_CalculateSegmentSegmentIntersection(pSrc, pDest, aPuntos[i], aPuntos[(i < 3) ? (i + 1) : 0], ref vInters)) {
					fDist2 = GlobalMembers.Dist2Vector(vInters, pSrc);
					if (fDist2 < maxDist2) {
						indice = i;
						maxDist2 = fDist2;
						pInters = vInters;
						bRes = true;
					}
				}
			}

			if (bRes) {
				// Perpendicular mediante cambio de x, y, luego negando x para invertir el vector y aplicarlo en direccion contraria
				// a la que recorre el segmento
				vSeparacion.x = aPuntos[(indice < 3) ? (indice + 1) : 0].y - aPuntos[indice].y;
				vSeparacion.y = -(aPuntos[(indice < 3) ? (indice + 1) : 0].x - aPuntos[indice].x);
				GlobalMembers.NormalizeVector(ref vSeparacion);
				GlobalMembers.ScaleVector(ref vSeparacion, vSeparacion, fSeparacion);
				GlobalMembers.AddVector(ref pInters, pInters, vSeparacion);
			}
		}

		return bRes;
	}

	//
	// INTERFAZ
	//
	public void CorrigePunto3D(TVector3 pSrc, ref TVector3 pDest) {
		// Shortcut with no roof edge output and no chest adjustment.
		int piAristaTejado = 0;

		CorrigePunto3D(pSrc, ref pDest, ref piAristaTejado, false);
	}


	/// <summary>
	/// Converts pSrc to local space, decides whether it lies outside the facade outline or inside
	/// an obstacle, and writes a corrected world point. piAristaTejado ends as -1 unless the point
	/// was snapped to a roof edge, in which case it holds that edge's number counted from 0. When
	/// the map is not ready neither output is written.
	/// </summary>
	public void CorrigePunto3D(TVector3 pSrc, ref TVector3 pDest, ref int piAristaTejado, bool bCorrigePosHaciaPecho = false) {
		if (IsOk()) {
			piAristaTejado = -1;

			TVector2 pv2LocalSrc = default(TVector2), pv2LocalDest = default(TVector2);
			Mundo3D2Local2D(pSrc, ref pv2LocalSrc);

			// The lowered point is what the outline and obstacle tests then see.
			if(bCorrigePosHaciaPecho) {
				CorrigePunto3D_CorreccionPecho(ref pv2LocalSrc);
			}			

			bool bCorreccion = false;
			if (!m_pPolyAux.IsInside(pv2LocalSrc)) {
				CorrigePunto3D_FueraFachada(ref piAristaTejado, pv2LocalSrc, ref pv2LocalDest, ref bCorreccion);
			} else {
				CorrigePunto3D_DentroFachada(pv2LocalSrc, ref pv2LocalDest, ref bCorreccion);
			}

			// A point needing no correction is returned unchanged in world space; any corrected or
			// lowered point comes back through Local2D2Mundo3D and so carries its 12-unit outward
			// offset.
			if (bCorreccion || bCorrigePosHaciaPecho) {
				if (bCorrigePosHaciaPecho && !bCorreccion)
					Local2D2Mundo3D(pv2LocalSrc, ref pDest);
				else Local2D2Mundo3D(pv2LocalDest, ref pDest);
			} else {
				pDest = pSrc;
			}
		}
	}

	/// <summary>
	/// Snaps a point outside the outline back onto it: points beyond the base ends are clamped to a
	/// side wall, points below the base line are raised onto it, and the rest are dropped
	/// vertically onto the roof edge above their x.
	/// </summary>
	private void CorrigePunto3D_FueraFachada(ref int piAristaTejado, TVector2 pv2LocalSrc, ref TVector2 pv2LocalDest, ref bool pbHacerCorreccion) {
		uint uNumPuntos;

		uint uIndiceTgRes = 0;

		if(IsOk()) {
			pbHacerCorreccion = false;

			uNumPuntos = m_uNumPuntos;

			// Caso origen a derecha o izquierda de fachada
			if ((pv2LocalSrc.x < m_paPuntos[0].x) || (pv2LocalSrc.x > m_paPuntos[1].x)) {
				// Relies on the outline layout used throughout: points 0 and 1 are the base ends,
				// point 2 tops the right wall, the last point tops the left wall, and the points
				// between them form the roof.
				if (pv2LocalSrc.x < m_paPuntos[0].x) {
					// Left of the facade x becomes 0 and y is clamped between 0 and the left wall
					// top; on the right x becomes point 1's x and y is clamped to the right wall
					// top.
					if (pv2LocalSrc.y < 0.0f)
						pv2LocalDest = new TVector2(0.0f, 0.0f);
					else if (pv2LocalSrc.y > m_paPuntos[uNumPuntos - 1].y)
						pv2LocalDest = new TVector2(0.0f, m_paPuntos[uNumPuntos - 1].y);
					else pv2LocalDest = new TVector2(0.0f, pv2LocalSrc.y);
				} else {
					if (pv2LocalSrc.y < 0.0f)
						pv2LocalDest = new TVector2(m_paPuntos[1].x, 0.0f);
					else if (pv2LocalSrc.y > m_paPuntos[2].y)
						pv2LocalDest = new TVector2(m_paPuntos[1].x, m_paPuntos[2].y);
					else pv2LocalDest = new TVector2(m_paPuntos[1].x, pv2LocalSrc.y);
				}

				pbHacerCorreccion = true;
			} else {
				float fPendiente; uint j; TVector2 pt0, pt1; bool bOk;

				// Base height at this x from the stored slope; with base (0,0)-(10,2), x = 5 gives
				// 1, so a point at (5,0.5) is raised to (5,1).
				float ppY = m_paPuntos[0].y + m_fPendienteBase * (pv2LocalSrc.x - m_paPuntos[0].x);
				if (pv2LocalSrc.y < ppY) {
					pv2LocalDest = new TVector2(pv2LocalSrc.x, ppY);

					pbHacerCorreccion = true;
				} else {
					// en x debemos empezar despues de la base (2o punto) y 
					//   no consideramos el ultimo parche
					bOk = false;
					// The edges from point j to j+1, for j = 2 up to the second-to-last point, are
					// the roof; the last point's edge back to 0 is the left wall and is skipped.
					for (j = 2; !bOk && j < uNumPuntos - 1; j++) {
						pt0 = m_paPuntos[j];
						pt1 = m_paPuntos[(j < uNumPuntos - 1) ? (j + 1) : (0)];

						if (Base.BETWEENi(pv2LocalSrc.x, pt0.x, pt1.x)) {
							bOk = true;
							// Roof edges are numbered from 0 starting at the edge leaving point 2;
							// this is the number handed back through piAristaTejado.
							uIndiceTgRes = j - 2;

							// For roof edge (10,6)-(5,9) the slope is -0.6, and x = 7 maps to y =
							// 6 + (-0.6)(7 - 10) = 7.8.
							fPendiente = (pt1.y - pt0.y) / (pt1.x - pt0.x);
							pv2LocalDest = new TVector2(pv2LocalSrc.x, pt0.y + fPendiente * (pv2LocalSrc.x - pt0.x));
						}
					}

					pbHacerCorreccion = true;
					piAristaTejado = (int)uIndiceTgRes;
				}
			}
		}
	}

	/// <summary>
	/// Looks for the first obstacle containing the point and, when one is found, moves the point
	/// just outside it; points in free space inside the outline stay uncorrected.
	/// </summary>
	private void CorrigePunto3D_DentroFachada(TVector2 pv2LocalSrc, ref TVector2 pv2LocalDest, ref bool pbHacerCorreccion) {
		TObstaculo pObstaculo;

		if(IsOk()) {
			pbHacerCorreccion = false;

			// Procesado de cada objeto
			bool bHit = false; uint i = 0; pbHacerCorreccion = bHit;
			while (!bHit && i < m_uNumObstaculos) {
				pObstaculo = m_papListaObstaculos[i];
				bool bEsObjetoBajo = ((pObstaculo.Tipo == TTipoObstaculo.TO_RECTANGULO_BAJO) || (pObstaculo.Tipo == TTipoObstaculo.TO_RECTANGULO_HASTA_SUELO));

				// Low and ground types skip the bottom bound, so any point below their top within
				// their x range counts as inside.
				if (pv2LocalSrc.x >= pObstaculo.LeftUp.x && pv2LocalSrc.x <= pObstaculo.RightDown.x &&
					pv2LocalSrc.y <= pObstaculo.LeftUp.y && (bEsObjetoBajo || pv2LocalSrc.y >= pObstaculo.RightDown.y)) {

					bHit = true; pbHacerCorreccion = bHit;
					if (bEsObjetoBajo) {
						CorrigePunto3D_DentroFachada_ObjetoBajo(pv2LocalSrc, ref pv2LocalDest, pObstaculo);
					} else {
						CorrigePunto3D_DentroFachada_NoObjetoBajo(pv2LocalSrc, ref pv2LocalDest, pObstaculo);
					}
				}

				i++;
			}
		}

	}

	/// <summary>
	/// Compares the distances to the top, left and right edges and leaves through the nearest,
	/// ending 0.1 past that edge while the other coordinate also moves by 0.1. Obstacle (2,5)-(6,0)
	/// with point (3,4) gives top 1, left 1, right 3; the tie goes left, giving (1.9, 4.1).
	/// </summary>
	private void CorrigePunto3D_DentroFachada_ObjetoBajo(TVector2 pv2LocalSrc, ref TVector2 pv2LocalDest, TObstaculo pObstaculo) {
		// Correccion si punto dentro de un obstaculo
		float fSepUp = pObstaculo.LeftUp.y - pv2LocalSrc.y;
		float fSepIzq = pv2LocalSrc.x - pObstaculo.LeftUp.x;
		float fSepDer = pObstaculo.RightDown.x - pv2LocalSrc.x;

		// Mejor corrijo a la izquierda o a la derecha
		if (fSepIzq < fSepDer) {
			// Mejor corrijo a la izquierda o arriba
			if (fSepUp < fSepIzq) {
				pv2LocalDest = new TVector2(
					pv2LocalSrc.x - 0.1f, pObstaculo.LeftUp.y + 0.1f
				);
			} else {
				pv2LocalDest = new TVector2(
					pObstaculo.LeftUp.x - 0.1f, pv2LocalSrc.y + 0.1f
				);
			}
		} else {
			// Mejor corrijo a la derecha o arriba
			if (fSepUp < fSepDer) {
				pv2LocalDest = new TVector2(
					pv2LocalSrc.x + 0.1f, pObstaculo.LeftUp.y + 0.1f
				);
			} else {
				pv2LocalDest = new TVector2(
					pObstaculo.RightDown.x + 0.1f, pv2LocalSrc.y + 0.1f
				);
			}
		}
	}

	/// <summary>
	/// Same as the low case, but the bottom edge is also an exit. Each branch first picks left or
	/// right, then top or bottom, then the nearer of those two; a tie between a top or bottom edge
	/// and a side edge goes to the side.
	/// </summary>
	private void CorrigePunto3D_DentroFachada_NoObjetoBajo(TVector2 pv2LocalSrc, ref TVector2 pv2LocalDest, TObstaculo pObstaculo) {
		// Correccion si punto dentro de un obstaculo
		float fSepUp = pObstaculo.LeftUp.y - pv2LocalSrc.y;
		float fSepDown = pv2LocalSrc.y - pObstaculo.RightDown.y;
		float fSepIzq = pv2LocalSrc.x - pObstaculo.LeftUp.x;
		float fSepDer = pObstaculo.RightDown.x - pv2LocalSrc.x;

		// Mejor corrijo a la izquierda o a la derecha
		if (fSepIzq < fSepDer) {
			// Mejor corrijo a la izquierda o arriba
			if (fSepUp < fSepDown) {
				if (fSepUp < fSepIzq) {
					pv2LocalDest = new TVector2(
						pv2LocalSrc.x - 0.1f, pObstaculo.LeftUp.y + 0.1f
					);
				} else {
					pv2LocalDest = new TVector2(
						pObstaculo.LeftUp.x - 0.1f, pv2LocalSrc.y + 0.1f
					);
				}
			} else {
				// Mejor corrijo a la izquierda o abajo
				if (fSepDown < fSepIzq) {
					pv2LocalDest = new TVector2(
						pv2LocalSrc.x - 0.1f, pObstaculo.RightDown.y - 0.1f
					);
				} else {
					pv2LocalDest = new TVector2(
						pObstaculo.LeftUp.x - 0.1f, pv2LocalSrc.y - 0.1f
					);
				}
			}
		} else {
			// Mejor corrijo a la derecha o arriba
			if (fSepUp < fSepDown) {
				if (fSepUp < fSepDer) {
					pv2LocalDest = new TVector2(
						pv2LocalSrc.x + 0.1f, pObstaculo.LeftUp.y + 0.1f
					);
				} else {
					pv2LocalDest = new TVector2(
						pObstaculo.RightDown.x + 0.1f, pv2LocalSrc.y + 0.1f
					);
				}
			} else {
				// Mejor corrijo a la derecha o abajo
				if (fSepDown < fSepDer) {
					pv2LocalDest = new TVector2(
						pv2LocalSrc.x + 0.1f, pObstaculo.RightDown.y - 0.1f
					);
				} else {
					pv2LocalDest = new TVector2(
						pObstaculo.RightDown.x + 0.1f, pv2LocalSrc.y - 0.1f
					);
				}
			}
		}
	}

	/// <summary>
	/// Lowers the local point by a fixed 26.58 units before any test sees it.
	/// </summary>
	private void CorrigePunto3D_CorreccionPecho(ref TVector2 pInOutPosACorregir) {
		pInOutPosACorregir.y -= 26.58f;
	}

	/// <summary>
	/// Linear search of the temporary list by id; once CreaEstructuraEstatica has ended that list,
	/// nothing is found.
	/// </summary>
	private TObstaculo GetObstaculoById(uint uId) {
		m_TObstaculo_Iter.Set(m_ListaTempObstaculos, true);

		TObstaculo pRes = null;
		while ((pRes == null) && (!m_TObstaculo_Iter.IsAtEnd)) {
			TObstaculo logObst = (TObstaculo)m_TObstaculo_Iter;
			if (logObst.uId == uId) pRes = logObst;
			m_TObstaculo_Iter++;
		}
		m_TObstaculo_Iter.End();

		return pRes;
	}

	//
	// INTERFAZ
	//
	public int CreaEstructuraEstatica() {
		// Copies the temporary spans and obstacles, in list order, into the arrays the queries
		// read, then marks the structure as built; later calls return 0 and change nothing.
		// Returns 1 if copying a creature list fails.
		int iRes = 1;

		// Solo se realizara una vez
		m_TObstaculo_Iter.Set(m_ListaTempObstaculos, true);
		// Both iterators are set before the built check so the End calls at the bottom always pair
		// with them.
		m_TTramoBase_Iter.Set(m_ListaTempTramosBase, true);
		TTramoBase logTramoBase = new TTramoBase();
		if (!m_bEstructuraEstaticaCreada) {
			m_paListaTramosBase = null;
			if (m_ListaTempTramosBase.Cuenta() != 0) {
				m_paListaTramosBase = Arrays.NewArray<TTramoBase>(m_ListaTempTramosBase.Cuenta());
				uint i = 0;
				while (!m_TTramoBase_Iter.IsAtEnd) {
					logTramoBase = (TTramoBase)m_TTramoBase_Iter;
					m_paListaTramosBase[i++].CopyFrom(logTramoBase);

					m_TTramoBase_Iter++;
				}
				// A map with no spans still counts as success and moves on to the obstacles.
				m_uNumTramosBase = m_ListaTempTramosBase.Cuenta(); iRes = 0;
			} else {
				m_uNumTramosBase = 0; iRes = 0;
			}

			if (iRes == 0) {
				iRes = 1;
				m_papListaObstaculos = null;
            
				if (m_ListaTempObstaculos.Cuenta() != 0) {
					m_papListaObstaculos = Arrays.NewArray<TObstaculo>(m_ListaTempObstaculos.Cuenta());

					uint i = 0; iRes = 0;
					while ((iRes == 0) && (!m_TObstaculo_Iter.IsAtEnd)) {
						TObstaculo logObstaculo = (TObstaculo)m_TObstaculo_Iter;
						// Each array element gets its own creature list, filled from the temporary
						// obstacle's list by CopiaListaBichos.
						m_papListaObstaculos[i].LeftUp = logObstaculo.LeftUp;
						m_papListaObstaculos[i].RightDown = logObstaculo.RightDown;
						m_papListaObstaculos[i].Tipo = logObstaculo.Tipo;
						m_papListaObstaculos[i].uId = logObstaculo.uId;

						// Copia lista bichos
						if (!CopiaListaBichos(m_papListaObstaculos[i].ListaBichosQuePoseo, logObstaculo.ListaBichosQuePoseo)) {
							iRes = 1;
						} else {
							logObstaculo = null;

							// Siguiente
							i++;
							m_TObstaculo_Iter++;
						}
					}

					if (iRes == 0) {
						m_uNumObstaculos = m_ListaTempObstaculos.Cuenta();
						m_bEstructuraEstaticaCreada = true;

						// Only the obstacle list is ended; the temporary span list is kept, and
						// the collision test for new spans still reads it.
						m_ListaTempObstaculos.End();
					}
				} else {
					iRes = 0; m_uNumObstaculos = 0;
					m_bEstructuraEstaticaCreada = true;
				}
			}
		} else iRes = 0;

		m_TTramoBase_Iter.End();
		m_TObstaculo_Iter.End();

		return iRes;
	}

	/// <summary>
	/// Steers a path from pSrc toward pDest around obstacles: while the segment to the current
	/// target hits one, the target becomes a detour point beside that obstacle and the segment is
	/// tested again. Returns 0 with the final waypoint, or 1 with pDest after more than 100
	/// detours.
	/// </summary>
	public int CalcPuntoParcial(TVector2 pSrc, TVector2 pDest, ref TVector2 pParcial) {
		// Valor return
		int iRes = 1;

		// Obtengo objeto mas cercano desde el origen
		TObstaculo pObstaculo = CalcFirstObjectInLine(pSrc, pDest);
		TVector2 pTg = default(TVector2);

		// Determino punto parcial
		pParcial = pDest;
		uint uDebugContWhile = 0;
		while (pObstaculo != null) {
			CalcTgToObject(pObstaculo, pSrc, pParcial, ref pTg);
			pParcial = pTg;
			pObstaculo = CalcFirstObjectInLine(pSrc, pParcial);

			// Si se han realizado muchas intersecciones no pasa nada, pero no interesa que repita continuamente el proceso
			uDebugContWhile++;
			// The cap stops the loop when detour points keep running into new obstacles; the
			// caller then gets the unchanged destination and the failure code.
			if (uDebugContWhile > 100) {
				pObstaculo = null; pParcial = pDest;
			}
		}

		if (uDebugContWhile <= 100) iRes = 0;
		return iRes;
	}

	/// <summary>
	/// Overload that discards whether the outline was reached.
	/// </summary>
	public int CalcUltimaPosValidaVertical(TVector2 pSrc, bool bAscendente, ref TVector2 pDest, ref int piAristaTejado) {
		bool pbHitBase = false;
		return CalcUltimaPosValidaVertical(pSrc, bAscendente, ref pDest, ref piAristaTejado, ref pbHitBase);
	}

	public int CalcUltimaPosValidaVertical(TVector2 pSrc, bool bAscendente, ref TVector2 pDest) {
		bool pbHitBase = false;
		int piAristaTejado = 0;
		return CalcUltimaPosValidaVertical(pSrc, bAscendente, ref pDest, ref piAristaTejado, ref pbHitBase);
	}

	/// <summary>
	/// Casts a 20000-unit vertical ray; if it hits an obstacle, pDest receives the crossing pushed
	/// 0.1 outward. Otherwise the point is dropped onto the outline by CalcPuntoSalidaVertical and
	/// pbHitBase becomes true. piAristaTejado is reset to -1 only when going up.
	/// </summary>
	public int CalcUltimaPosValidaVertical(TVector2 pSrc, bool bAscendente, ref TVector2 pDest, ref int piAristaTejado, ref bool pbHitBase) {
		int iRes = 1;

		// Only a failed fall back onto the outline can make the result non-zero.
		iRes = 0;

		if (bAscendente) piAristaTejado = -1;
		pbHitBase = false;

		TVector2 pDestAct = new TVector2(pSrc.x, pSrc.y + 2.0f * (bAscendente ? 10000.0f : -10000.0f));
		if (CalcFirstObjectInLine(pSrc, pDestAct, ref pDest, 0.1f) == null ) {
			iRes = CalcPuntoSalidaVertical(pSrc, bAscendente, ref pDest, ref piAristaTejado);
			pbHitBase = true;
		}

		return iRes;
	}

	/// <summary>
	/// Same idea sideways with a 20000-unit ray. When no obstacle is in the way, pDest is the first
	/// crossing with an outline edge, pbAlcanzadoLimite is set, and pbLimitePared tells whether
	/// that edge is a side wall. Always returns 0.
	/// </summary>
	public int CalcUltimaPosValidaHorizontal(TVector2 pSrc, bool bHaciaLaDerecha, ref TVector2 pDest, ref bool pbAlcanzadoLimite, ref bool pbLimitePared) {
		// Valor return
		int iRes = 0;

		iRes = 0;

		pbAlcanzadoLimite = false;

		// Determino punto parcial
		TVector2 pDestAct = default(TVector2);
		TVector2 pDir = new TVector2(bHaciaLaDerecha ? (20000.0f) : (-20000.0f), 0.0f);
		GlobalMembers.AddVector(ref pDestAct, pSrc, pDir);
		if (CalcFirstObjectInLine(pSrc, pDestAct, ref pDest, 0.1f) == null) {
			pbAlcanzadoLimite = true;
			bool b = false;
			// Edges are tested starting from the one leaving point 1, so the base edge 0-1 is
			// never hit; i == 1 is the right wall and the last point's edge back to 0 is the left
			// wall.
			for (uint i = 1; !b && i < m_uNumPuntos; i++) {
				if (UtilGeometry.GEOM_CalculateSegmentSemilineIntersection(m_paPuntos[i],
					m_paPuntos[(i < m_uNumPuntos - 1) ? (i + 1) : 0], pSrc, pDir, ref pDest)) {
					b = true;
					pbLimitePared = (i == 1) || (i == m_uNumPuntos - 1);
				}
			}
		}

		return iRes;
    }

	public int CalcPuntoSalidaVertical(TVector2 pSrc, bool bAscendente, ref TVector2 pDest) {
		int piAristaTejado = 0;
		return CalcPuntoSalidaVertical(pSrc, bAscendente, ref pDest, ref piAristaTejado);
	}

	/// <summary>
	/// Projects pSrc vertically onto the outline. Going up it scans the roof edges as
	/// CorrigePunto3D_FueraFachada does and reports the edge number; going down it uses only the
	/// base edge 0-1. Returns 0 when an edge spans x, else 1 with pDest untouched.
	/// </summary>
	public int CalcPuntoSalidaVertical(TVector2 pSrc, bool bAscendente, ref TVector2 pDest, ref int piAristaTejado) {
		int iRes = 1;

		// Exploro desde uno hasta el penultimo, asumiendo el punto 0, y el ultimo fijo
		bool bFound = false;

		uint i = ((bAscendente) ? (2u) : (0u)); uint uMax;
		{
			uMax = ((bAscendente) ? (m_uNumPuntos - 1) : (1u));
			while (!bFound && i < uMax) {
				TVector2 pt0 = m_paPuntos[i];
				TVector2 pt1 = m_paPuntos[(i < m_uNumPuntos - 1) ? (i + 1) : (0)];

				if (Base.BETWEENi(pSrc.x, pt0.x, pt1.x)) {
					bFound = true;

					// Ptos. de salida
					float fPendiente = (pt1.y - pt0.y) / (pt1.x - pt0.x);
					pDest = new TVector2(pSrc.x, pt0.y + fPendiente * (pSrc.x - pt0.x));
					iRes = 0;

					// Aristas del tejado
					if (bAscendente)
						piAristaTejado = (int)i - 2;
                }
				i++;
			}
		}

		if (bFound && !bAscendente) {
			// The base point found going down is lifted by a fixed 21.32 units.
			pDest.y += 21.32f;
		}

		return iRes;
	}

	// Transferencias de fachadas hacia las ventanas
	public void AvisaVentanasDeLaFachadaEnLaQueEstan() {
		// For every window creature held by a static obstacle, links this facade to its window
		// info and to its sibling's; only the arrays are walked, so this must follow
		// CreaEstructuraEstatica.
		for (uint i = 0; i < m_uNumObstaculos; i++) {
			m_CBicho_Iter.Init(m_papListaObstaculos[i].ListaBichosQuePoseo, true);
			while (!m_CBicho_Iter.IsAtEnd) {
				CBicho pBicho = (CBicho)m_CBicho_Iter;
				if (pBicho.GetTipoBicho() == TipoBicho.TPB_VENTANA) {
					TInfoVentana pInfo = (TInfoVentana)pBicho.GetInfoEspecial();
					if (pInfo != null) {
						// Asocio fachada al bicho
						pInfo.AsociaFachada(m_pFachada);

						// Forzamos la asociacion de su hermano
						TInfoVentana pInfoHermano = (TInfoVentana)pInfo.GetHermano().GetInfoEspecial();
						if (pInfoHermano != null) {
							pInfoHermano.AsociaFachada(m_pFachada);
						}
					}
				}

				m_CBicho_Iter++;
			}
			m_CBicho_Iter.End();
		}
	}

	/// <summary>
	/// True when the point lies inside the outline and inside none of the obstacles, with the same
	/// no-bottom rule for low and ground types as the correction code.
	/// </summary>
	public bool EstaPuntoEnZonaCorrecta(TVector3 pPos) {
		bool bRes = false;

		if (IsOk()) {
			TVector2 pv2LocalScr = default(TVector2);
			Mundo3D2Local2D(pPos, ref pv2LocalScr);

			bRes = m_pPolyAux.IsInside(pv2LocalScr);

			for (uint i = 0; bRes && (i < m_uNumObstaculos); i++) {
				bool esObjetoBajo = (m_papListaObstaculos[i].Tipo == TTipoObstaculo.TO_RECTANGULO_BAJO || m_papListaObstaculos[i].Tipo == TTipoObstaculo.TO_RECTANGULO_HASTA_SUELO);
				if ((!esObjetoBajo) && (pv2LocalScr.y <= m_papListaObstaculos[i].LeftUp.y) && (pv2LocalScr.y >= m_papListaObstaculos[i].RightDown.y)) {
					if ((pv2LocalScr.x >= m_papListaObstaculos[i].LeftUp.x) && (pv2LocalScr.x <= m_papListaObstaculos[i].RightDown.x)) {
						bRes = false;
					}
				} else if ((esObjetoBajo) && (pv2LocalScr.y <= m_papListaObstaculos[i].LeftUp.y)) {
					if ((pv2LocalScr.x >= m_papListaObstaculos[i].LeftUp.x) && (pv2LocalScr.x <= m_papListaObstaculos[i].RightDown.x)) {
						bRes = false;
					}
				}
			}
		}

		return bRes;
	}

	/// <summary>
	/// True for a point on the positive side of the base direction, outside the outline, whose x
	/// falls on a roof edge and whose height lies within 100 units of that edge.
	/// </summary>
	public bool PuntoPorEncimaDeFachada(TVector3 pPos) {
		bool bRes = false;

		TVector2 pv2LocalScr = default(TVector2);
		Mundo3D2Local2D(pPos, ref pv2LocalScr);

		// Comprobamos que el punto sea por delante de la fachada
		TVector2 v1 = default(TVector2);
		TVector2 v2 = default(TVector2);
		TVector2 dir = default(TVector2);
		float a, b;

		GlobalMembers.SubVector(ref v1, m_paPuntos[1], m_paPuntos[0]);
		GlobalMembers.SubVector(ref v2, pv2LocalScr, m_paPuntos[0]);

		// Cross product of the base vector and the point's offset from point 0; with base
		// (0,0)-(10,0) it is positive for any y > 0.
		if (v1.x * v2.y - v2.x * v1.y > 0.0f ) {
			// Punto fuera del poligono de la fachada
			if (!m_pPolyAux.IsInside(pv2LocalScr)) {
				// Buscar pendiente del apartado correspondiente
				bool bFound = false;
				for (uint i = 2; !bFound && i < m_uNumPuntos - 1; i++) {
					// Accepts only edges whose start lies at or right of x and whose end lies at
					// or left of it, so it matches roof points that run from right to left.
					if (m_paPuntos[i].x >= pv2LocalScr.x && m_paPuntos[i + 1].x <= pv2LocalScr.x) {
						bFound = true;
						a = ((m_paPuntos[i + 1].y - m_paPuntos[i].y) / (m_paPuntos[i + 1].x - m_paPuntos[i].x));
						GlobalMembers.SubVector(ref dir, m_paPuntos[1], m_paPuntos[0]);
						b = m_paPuntos[i].y + a * (pv2LocalScr.x - m_paPuntos[i].x);
						bRes = (abs(pv2LocalScr.y - b) < 100);
					}
				}
			}
		}

		return bRes;
	}

	/// <summary>
	/// Only the outline test; obstacles are ignored.
	/// </summary>
	public bool PerteneceALaFachada(TVector3 pPos) {
		TVector2 pv2LocalScr = default(TVector2);
		Mundo3D2Local2D(pPos, ref pv2LocalScr);

		return m_pPolyAux.IsInside(pv2LocalScr);
	}

	//
	// INTERFAZ
	//
	private uint GetNumPuntos() {
		return m_uNumPuntos;
    }

	private TVector2 GetPunto(uint i) {
		return m_paPuntos[i];
	}

	private uint GetNumTramosBase() {
		return m_uNumTramosBase;
	}

	private TTramoBase GetTramoBase(uint i) {
		return m_paListaTramosBase[i];
	}

	private uint GetNumObstaculos() {
		return m_uNumObstaculos;
	}

	private TObstaculo GetObstaculo(uint i) {
		return m_papListaObstaculos[i];
	}

	// Cambios de referencias
	public void AttachFachada(CFachada pFachada) {
		// Replaces the facade without reconverting the points; after loading this sets the facade
		// that saving leaves out.
		m_pFachada = pFachada;
	}

	// Copia de listas de bichos
	private static bool CopiaListaBichos(CLinkedListPtr<CBicho> pDestLista, CLinkedListPtr<CBicho> pSrcLista) {
		// Initialises pDestLista and inserts each creature of pSrcLista in order; a null list on
		// either side gives false.
		bool bRes = false;

		if ((pDestLista != null) && (pSrcLista != null)) {
			s_CBicho_Iter.Init(pSrcLista, true);
			pDestLista.Init();
			bRes = true;
			while (bRes && (!s_CBicho_Iter.IsAtEnd)) {
				bRes = pDestLista.Inserta((CBicho)s_CBicho_Iter);
				s_CBicho_Iter++;
			}
			s_CBicho_Iter.End();
			bRes = true;
		}

		return bRes;
	}

	/// <summary>
	/// Static, so shared by every instance; walks with it must not overlap, even across instances.
	/// </summary>
	private static CLinkedListPtrIterator<CBicho> s_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

    /// <summary>
    /// LeftUp holds the smaller x and larger y, RightDown the larger x and smaller y, in local
    /// facade units.
    /// </summary>
    private class TObstaculo : ISavRWSerialise {

        public uint uId;

        public TTipoObstaculo Tipo;

        public TVector2 LeftUp;

        public TVector2 RightDown;

        public CLinkedListPtr<CBicho> ListaBichosQuePoseo = new CLinkedListPtr<CBicho>();

        public int Serialise(ISavRW _pRW) {
            uId = _pRW.savType(uId);
            // The type is saved as a byte, so the enum order must stay fixed for saved data to
            // load.
            Tipo = (TTipoObstaculo)_pRW.savType((byte)Tipo);
            LeftUp = _pRW.savType(LeftUp);
            RightDown = _pRW.savType(RightDown);
            _pRW.SavSerialisePtrList(ListaBichosQuePoseo);

            return 0;
        }

    }

    /// <summary>
    /// Closed x range [x0, x1] along the base taken by a low or ground obstacle; CreaRectanguloBajo
    /// and CreaRectanguloHastaSuelo refuse ranges that overlap or touch one already stored.
    /// </summary>
    private class TTramoBase : ISavRWSerialise {
        public int Serialise(ISavRW _pRW) {
            x0 = _pRW.savType(x0);
            x1 = _pRW.savType(x1);

            return 0;
        }

        public void CopyFrom(TTramoBase aSrc) { x0 = aSrc.x0; x1 = aSrc.x1; }

        public float x0;
        public float x1;
    }

	/// <summary>
	/// Saved as a byte value, so reordering the members would change the meaning of saved
	/// obstacles.
	/// </summary>
	private enum TTipoObstaculo {
		TO_RECTANGULO_HASTA_SUELO,
		TO_RECTANGULO,
		TO_RECTANGULO_BAJO
	};

	// Formas de la fachada
	private bool m_bOk;
	/// <summary>
	/// Not saved; set by Init or AttachFachada.
	/// </summary>
	private CFachada m_pFachada;
	
	// Puntos de la fachada
	private float m_fMinX; private float m_fMinY;
	private float m_fMaxX; private float m_fMaxY;
	/// <summary>
	/// Slope of the base edge between points 0 and 1.
	/// </summary>
	private float m_fPendienteBase;
	private uint m_uNumPuntos;
	private TVector2[] m_paPuntos;
	/// <summary>
	/// Polygon built from the same local points, used for every inside/outside test.
	/// </summary>
	private CPolygon2 m_pPolyAux;

	// Aristas del tejado en las que esta apoyada la fachada
	private uint m_uNumTramosBase;
	/// <summary>
	/// Filled from the temporary span list by CreaEstructuraEstatica.
	/// </summary>
	private TTramoBase[] m_paListaTramosBase;

	// Arreglos para obstaculos y restricciones
	private uint m_uNumObstaculos;
	private TObstaculo[] m_papListaObstaculos;

	// Arreglos para proceso de datos rapido especifico
	private bool m_bEstructuraEstaticaCreada;
	/// <summary>
	/// Next id handed out by the Crea* calls; reset to 0 by BorraVars and saved with the map.
	/// </summary>
	private uint m_uNextIdLocal;

	// Iteradores
	private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

	// Listas de datos controlados y todavia procesables
	private CLinkedListPtr<TObstaculo> m_ListaTempObstaculos = new CLinkedListPtr<TObstaculo>();
	/// <summary>
	/// Both temporary lists collect Crea* results until CreaEstructuraEstatica copies them into the
	/// arrays.
	/// </summary>
	private CLinkedListPtr<TTramoBase> m_ListaTempTramosBase = new CLinkedListPtr<TTramoBase>();

	// Iteradores auxiliares
	private CLinkedListPtrIterator<TObstaculo> m_TObstaculo_Iter = new CLinkedListPtrIterator<TObstaculo>();
	/// <summary>
	/// These member iterators are reused by several methods, each of which sets and ends them, so
	/// those methods must not be nested.
	/// </summary>
	private CLinkedListPtrIterator<TTramoBase> m_TTramoBase_Iter = new CLinkedListPtrIterator<TTramoBase>();
}
