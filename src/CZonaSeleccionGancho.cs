/*
 * Defines the selection zone for a hook object linked through LigaGancho. While the hook is hung,
 * the zone is an upright quad of half-width m_fSemiAnchura and height m_fAltura facing m_Angulo.
 * That quad is projected from the front, or as a raised, set-back quad when the wall normal points
 * away from the view. When the hook is not hung, the zone is a screen rectangle built from fixed
 * radius and height values. Hit tests, traces and the unhook test fill the shared static polygons
 * and release them within each call.
 */
using Unity.Mathematics;

public class CZonaSeleccionGancho : CZonaSeleccion
{
	private float m_fSemiAnchura;
	private float m_fAltura;
	/// <summary>
	/// When true, the front quad is used even if the wall faces away from the view, and
	/// EstaPorDetras never reports behind.
	/// </summary>
	private bool m_bIgualCuandoInvertida;
	private TAngulo m_Angulo;
	private CBicho m_pGancho;
	/// <summary>
	/// Set to 10 and 12 by LigaGancho; only GetRect reads these two values.
	/// </summary>
	private float m_fAltura_ModoNoColgado;
	private float m_fRadio_ModoNoColgado;
	/// <summary>
	/// SEMI_ANCHURA is required. IGUAL_CUANDO_INVERTIDA is optional and defaults to false without
	/// failing. The radius is computed while m_fAltura is still 0 from BorraVars, so it equals the
	/// truncated half-width until LigaGancho recomputes it.
	/// </summary>
	public override int Init(CMsb pMsb)
	{
		int result = 0;
		this.End();
		this.BorraVars();
		if (result == 0)
		{
			CMsb msbSemiAnchura = pMsb.FindKey("SEMI_ANCHURA");
			if (msbSemiAnchura != null)
			{
				this.m_fSemiAnchura = msbSemiAnchura.GetFloat();
			}
			else
			{
				this.m_fSemiAnchura = 0f;
			}
			if (msbSemiAnchura == null)
			{
				result = 1;
			}
		}
		if (result == 0)
		{
			CMsb msbIgualInvertida = pMsb.FindKey("IGUAL_CUANDO_INVERTIDA");
			if (msbIgualInvertida != null)
			{
				this.m_bIgualCuandoInvertida = msbIgualInvertida.GetBool();
			}
			else
			{
				this.m_bIgualCuandoInvertida = false;
			}
		}
		if (result == 0)
		{
			result = this.Init(this.CalcularRadio());
		}
		return result;
	}
	public override void End()
	{
		if (this.IsOk())
		{
			base.End();
		}
	}
	public override int GetTipoZonaSeleccion()
	{
		return 12;
	}
	/// <summary>
	/// Returns 1 and changes nothing for a null hook or one whose type is not TPB_GANCHO. m_pGancho
	/// is stored before the hung checks, so it stays linked even when the method returns 1.
	/// </summary>
	public int LigaGancho(CBicho pGancho)
	{
		int result = 1;
		TVector2 normal = default(TVector2);
		if (pGancho != null && pGancho.GetTipoBicho() == TipoBicho.TPB_GANCHO)
		{
			this.m_pGancho = pGancho;
			TInfoGancho tInfoGancho = (TInfoGancho)pGancho.GetInfoEspecial();
			this.m_fAltura_ModoNoColgado = 10f;
			this.m_fRadio_ModoNoColgado = 12f;
			if (tInfoGancho.EstaColgado())
			{
				// A hung hook succeeds only when it hangs from a window or its high point is above
				// its low point; only then is m_fAltura taken from the hook info.
				if (tInfoGancho.EstaColgadoAVentana() || tInfoGancho.GetPuntoAlto().z > tInfoGancho.GetPuntoBajo().z)
				{
					this.m_fAltura = tInfoGancho.GetAltura();
					result = 0;
				}
				// The facing comes from the normal of the wall the hook hangs down, or from the
				// hook's own angle when it hangs from a window.
				if (!tInfoGancho.EstaColgadoAVentana())
				{
					tInfoGancho.GetParedBajada().CalcNormal(ref normal);
					this.m_Angulo.SetFromVector(normal.x, normal.y);
				}
				else
				{
					this.m_Angulo.Set(pGancho.GetAngulo());
				}
				// Recomputed with the new height: half-width 8 and height 12 give (int)√(64 + 36)
				// = 10.
				this.m_iRadio = this.CalcularRadio();
			}
			else
			{
				this.m_Angulo.Set(this.m_pGancho.GetAngulo());
				result = 0;
			}
		}
		return result;
	}
	protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 _PosMapaPunto, TVectorI2 PosMapaSel)
	{
		bool result = false;
		TVector2 tVector = default(TVector2);
		// A missing hook or missing info gives false. Otherwise the hung state picks between the
		// projected quad and the GetRect rectangle.
		TInfoGancho tInfoGancho = (this.m_pGancho != null) ? ((TInfoGancho)this.m_pGancho.GetInfoEspecial()) : null;
		if (tInfoGancho != null)
		{
			if (tInfoGancho.EstaColgado())
			{
				bool poly2dMapa = this.GetPoly2dMapa(pTrans, CZonaSeleccion.s_Poly_Temp1);
				tVector.x = _PosMapaPunto.x;
				tVector.y = _PosMapaPunto.y;
				result = (poly2dMapa && CZonaSeleccion.s_Poly_Temp1.IsInside(tVector));
				CZonaSeleccion.s_Poly_Temp1.End();
			}
			else
			{
				result = GlobalMembers.RectContains(this.GetRect(pTrans), _PosMapaPunto.x, _PosMapaPunto.y);
			}
		}
		return result;
	}
	protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TRect RectSeleccion, TVectorI2 PosMapaSel)
	{
		TInfoGancho tInfoGancho = (this.m_pGancho != null) ? ((TInfoGancho)this.m_pGancho.GetInfoEspecial()) : null;
		bool result = false;
		if (tInfoGancho != null)
		{
			if (tInfoGancho.EstaColgado())
			{
				// Hung hooks use rectangle-versus-polygon overlap, and others use
				// rectangle-versus-rectangle overlap, so a partial overlap counts.
				result = (this.GetPoly2dMapa(pTrans, CZonaSeleccion.s_Poly_Temp1) && Intersecciones.IntersecaBoxPoly(RectSeleccion, CZonaSeleccion.s_Poly_Temp1));
				CZonaSeleccion.s_Poly_Temp1.End();
			}
			else
			{
				result = GlobalMembers.Intersect(this.GetRect(pTrans), RectSeleccion);
			}
		}
		return result;
	}
	public override bool EsPuntoParaDescolgarGancho(CTransformacionMundo pTrans, TVectorI2 _PosMapaPunto)
	{
		bool result = false;
		TVector2 tVector = default(TVector2);
		TInfoGancho tInfoGancho = (this.m_pGancho != null) ? ((TInfoGancho)this.m_pGancho.GetInfoEspecial()) : null;
		if (tInfoGancho != null && tInfoGancho.EstaColgado())
		{
			this.GetPoly2dMapa(pTrans, CZonaSeleccion.s_Poly_Temp1);
			tVector.x = _PosMapaPunto.x;
			tVector.y = _PosMapaPunto.y;
			// A point outside the quad, or a quad seen from behind, gives false. s_Poly_Temp1 is
			// released in every hung case.
			if (CZonaSeleccion.s_Poly_Temp1.IsInside(tVector))
			{
				if (this.EstaPorDetras(pTrans, CZonaSeleccion.s_Poly_Temp1))
				{
					result = false;
				}
				else
				{
					// Finds the vertical map extent of the quad so that only a band starting at
					// yMin is accepted.
					float yMin = float.MaxValue;
					float yMax = float.MinValue;
					for (uint uVertice = 0U; uVertice < CZonaSeleccion.s_Poly_Temp1.GetNVertices(); uVertice += 1U)
					{
						TVector2 vertex = CZonaSeleccion.s_Poly_Temp1.GetVertex(uVertice);
						if (vertex.y > yMax)
						{
							yMax = vertex.y;
						}
						if (vertex.y < yMin)
						{
							yMin = vertex.y;
						}
					}
					float yLimite;
					// The band is 25 map units tall, or half the extent when the quad is shorter.
					// yMin 100 and yMax 160 give a limit of 125; yMin 100 and yMax 120 give 110.
					if (yMax - yMin > 25f)
					{
						yLimite = yMin + 25f;
					}
					else
					{
						yLimite = (yMin + yMax) * 0.5f;
					}
					result = (tVector.y <= yLimite);
				}
			}
			CZonaSeleccion.s_Poly_Temp1.End();
		}
		return result;
	}
	public override bool GetTraza(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
	{
		// Returns true and leaves pPoly as passed when there is no hook info.
		TInfoGancho tInfoGancho = (this.m_pGancho != null) ? ((TInfoGancho)this.m_pGancho.GetInfoEspecial()) : null;
		TRect tRect = default(TRect);
		bool result = true;
		if (tInfoGancho != null)
		{
			if (tInfoGancho.EstaColgado())
			{
				result = this.GetPoly2dMapa(pTrans, pPoly);
			}
			else
			{
				// When not hung, the trace is the four corners of the GetRect rectangle in loop
				// order.
				pPoly.Init(4U);
				tRect = this.GetRect(pTrans);
				pPoly.SetVertex(0U, new TVector2(tRect.x, tRect.y));
				pPoly.SetVertex(1U, new TVector2((tRect.x + tRect.w), tRect.y));
				pPoly.SetVertex(2U, new TVector2((tRect.x + tRect.w), (tRect.y + tRect.h)));
				pPoly.SetVertex(3U, new TVector2(tRect.x, (tRect.y + tRect.h)));
			}
		}
		return result;
	}
	protected uint GetCantPuntosOcluiblesPorSectores()
	{
		return 4U;
	}
	protected override void RellenaListaPuntosOcluiblesPorSectores(TVector3[] pTabla, CTransformacionMundo pTrans)
	{
		// Copies the four world vertices of GetPoly3dMundo into pTabla, matching the count of 4
		// from GetCantPuntosOcluiblesPorSectores, then releases the shared polygon.
		this.GetPoly3dMundo(CZonaSeleccion.s_Poly_3_Temp);
		for (int i = 0; i < 4; i++)
		{
			pTabla[i].x = CZonaSeleccion.s_Poly_3_Temp.GetVertex((uint)i).x;
			pTabla[i].y = CZonaSeleccion.s_Poly_3_Temp.GetVertex((uint)i).y;
			pTabla[i].z = CZonaSeleccion.s_Poly_3_Temp.GetVertex((uint)i).z;
		}
		CZonaSeleccion.s_Poly_3_Temp.End();
	}
	/// <summary>
	/// Builds two vertical edges offset by ±m_fRadio_ModoNoColgado along the turn direction of
	/// pTrans. They span from one radius below the position to one radius plus the height above it.
	/// With 12 and 10 from LigaGancho that is 24 units wide and 34 tall. After projection, point 3
	/// gives the floored origin and point 0 the ceiled far corner, so width and height are positive
	/// only when point 0 maps to larger x and y than point 3.
	/// </summary>
	private TRect GetRect(CTransformacionMundo pTrans)
	{
		TRect result = default(TRect);
		TVector2[] puntosMapa = new TVector2[4];
		TVector3[] puntosMundo = new TVector3[4];
		puntosMundo[0].x = this.m_Pos.x + pTrans.GetCosGiro() * this.m_fRadio_ModoNoColgado;
		puntosMundo[0].y = this.m_Pos.y + pTrans.GetSinGiro() * this.m_fRadio_ModoNoColgado;
		puntosMundo[0].z = this.m_Pos.z - this.m_fRadio_ModoNoColgado;
		puntosMundo[1].x = this.m_Pos.x + pTrans.GetCosGiro() * this.m_fRadio_ModoNoColgado;
		puntosMundo[1].y = this.m_Pos.y + pTrans.GetSinGiro() * this.m_fRadio_ModoNoColgado;
		puntosMundo[1].z = this.m_Pos.z + this.m_fRadio_ModoNoColgado + this.m_fAltura_ModoNoColgado;
		puntosMundo[2].x = this.m_Pos.x + -pTrans.GetCosGiro() * this.m_fRadio_ModoNoColgado;
		puntosMundo[2].y = this.m_Pos.y + -pTrans.GetSinGiro() * this.m_fRadio_ModoNoColgado;
		puntosMundo[2].z = this.m_Pos.z - this.m_fRadio_ModoNoColgado;
		puntosMundo[3].x = this.m_Pos.x + -pTrans.GetCosGiro() * this.m_fRadio_ModoNoColgado;
		puntosMundo[3].y = this.m_Pos.y + -pTrans.GetSinGiro() * this.m_fRadio_ModoNoColgado;
		puntosMundo[3].z = this.m_Pos.z + this.m_fRadio_ModoNoColgado + this.m_fAltura_ModoNoColgado;
		for (byte b = 0; b < 4; b += 1)
		{
			pTrans.MundoAMapa(ref puntosMapa[b], puntosMundo[b]);
		}
		result.x = (int)math.floor(puntosMapa[3].x);
		result.y = (int)math.floor(puntosMapa[3].y);
		result.w = (int)math.ceil(puntosMapa[0].x) - result.x;
		result.h = (int)math.ceil(puntosMapa[0].y) - result.y;
		return result;
	}
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		base.Serialise(_pRW);
		// All seven fields follow the base data in this fixed order; the hook goes through savPtr
		// as a reference rather than a value.
		if (this.IsOk())
		{
			this.m_fSemiAnchura = _pRW.savType(this.m_fSemiAnchura);
			this.m_fAltura = _pRW.savType(this.m_fAltura);
			this.m_bIgualCuandoInvertida = _pRW.savType(this.m_bIgualCuandoInvertida);
			this.m_Angulo = _pRW.savType(this.m_Angulo);
			this.m_pGancho = _pRW.savPtr(this.m_pGancho);
			this.m_fAltura_ModoNoColgado = _pRW.savType(this.m_fAltura_ModoNoColgado);
			this.m_fRadio_ModoNoColgado = _pRW.savType(this.m_fRadio_ModoNoColgado);
		}
		return 0;
	}
	private void BorraVars()
	{
		this.m_fAltura = 0f;
		this.m_fSemiAnchura = 0f;
		this.m_pGancho = null;
		this.m_bIgualCuandoInvertida = false;
		this.m_Angulo.SetZero();
		this.m_fAltura_ModoNoColgado = 0f;
		this.m_fRadio_ModoNoColgado = 0f;
	}
	private void LiberaVars()
	{
	}
	/// <summary>
	/// Truncates the length of (half-width, half-height): 5 and 5 give √31.25 ≈ 5.59, so the radius
	/// is 5.
	/// </summary>
	private int CalcularRadio()
	{
		return (int)GlobalMembers.ModVector(new TVector2(this.m_fSemiAnchura, this.m_fAltura * 0.5f));
	}
	/// <summary>
	/// Moves the selection reference to mid-height: m_fAltura 12 gives 6.
	/// </summary>
	protected override float GetDespZPosSel()
	{
		return this.m_fAltura * 0.5f;
	}
	/// <summary>
	/// Dereferences m_pGancho and its info without checks; callers reach it only after confirming
	/// the info exists. For a window hook, the normal is the reverse of the hook's angle. After
	/// rotation into the view frame, a positive y, or the override flag, selects the front quad.
	/// </summary>
	private bool GetPoly2dMapa(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
	{
		TVector2 vNormal = default(TVector2);
		TVector2 vNormalCamara = default(TVector2);
		TInfoGancho tInfoGancho = (TInfoGancho)this.m_pGancho.GetInfoEspecial();
		bool result = true;
		if (!tInfoGancho.EstaColgadoAVentana())
		{
			tInfoGancho.GetParedBajada().CalcNormal(ref vNormal);
		}
		else
		{
			vNormal.x = -this.m_pGancho.GetAngulo().Cos();
			vNormal.y = -this.m_pGancho.GetAngulo().Sin();
		}
		pTrans.GirarEnMundo(ref vNormalCamara, vNormal);
		if (vNormalCamara.y > 0f || this.m_bIgualCuandoInvertida)
		{
			result = this.GetPoly2dMapaDeFrente(pTrans, pPoly);
		}
		else
		{
			result = this.GetPoly2dMapaDetras(pTrans, pPoly);
		}
		return result;
	}
	/// <summary>
	/// Side points lie m_fSemiAnchura from the position at m_Angulo minus and plus 90 degrees.
	/// Vertices 0 and 3 sit at the base and 1 and 2 are raised by m_fAltura, so 0-1-2-3 traces a
	/// loop.
	/// </summary>
	private bool GetPoly2dMapaDeFrente(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
	{
		pPoly.Init(4U);
		TVector3[] puntosMundo = new TVector3[4];
		TVector2 v = default(TVector2);
		TAngulo tAngulo = default(TAngulo);
		tAngulo.SetResta(this.m_Angulo, TAngulo.c_90_Ang);
		float fSin;
		float fCos;
		tAngulo.SinCos(out fSin, out fCos);
		puntosMundo[0].x = fCos * this.m_fSemiAnchura + this.m_Pos.x;
		puntosMundo[0].y = fSin * this.m_fSemiAnchura + this.m_Pos.y;
		puntosMundo[0].z = this.m_Pos.z;
		puntosMundo[1].x = puntosMundo[0].x;
		puntosMundo[1].y = puntosMundo[0].y;
		puntosMundo[1].z = puntosMundo[0].z + this.m_fAltura;
		tAngulo.SetSuma(this.m_Angulo, TAngulo.c_90_Ang);
		tAngulo.SinCos(out fSin, out fCos);
		puntosMundo[3].x = fCos * this.m_fSemiAnchura + this.m_Pos.x;
		puntosMundo[3].y = fSin * this.m_fSemiAnchura + this.m_Pos.y;
		puntosMundo[3].z = puntosMundo[0].z;
		puntosMundo[2].x = puntosMundo[3].x;
		puntosMundo[2].y = puntosMundo[3].y;
		puntosMundo[2].z = puntosMundo[1].z;
		for (uint uVertice = 0U; uVertice < 4U; uVertice += 1U)
		{
			this.PuntoDelanteNearPlane(pTrans, puntosMundo[(int)uVertice], ref v);
			pPoly.SetVertex(uVertice, v);
		}
		return true;
	}
	/// <summary>
	/// Moves the center 10 units (20 × 0.5) opposite m_Angulo's direction and up by m_fAltura,
	/// because subtracting a negative z adds it. The quad then spans from one height to two heights
	/// above the position: with height 12 and base z 0, from 12 to 24.
	/// </summary>
	private bool GetPoly2dMapaDetras(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
	{
		pPoly.Init(4U);
		TVector3[] puntosMundo = new TVector3[4];
		TVector2 v = default(TVector2);
		TAngulo tAngulo = default(TAngulo);
		TVector3 tVector = default(TVector3);
		float fLadoX;
		float fRetrocesoX;
		float fRetrocesoY;
		float fLadoY;
		float fSin;
		float fCos;
		this.m_Angulo.SinCos(out fSin, out fCos);
		fRetrocesoX = fCos * 20f * 0.5f;
		fRetrocesoY = fSin * 20f * 0.5f;
		GlobalMembers.SubVector(ref tVector, this.m_Pos, new TVector3(fRetrocesoX, fRetrocesoY, -this.m_fAltura));
		tAngulo.SetResta(this.m_Angulo, TAngulo.c_90_Ang);
		tAngulo.SinCos(out fSin, out fCos);
		fLadoX = fCos * this.m_fSemiAnchura;
		fLadoY = fSin * this.m_fSemiAnchura;
		puntosMundo[0].x = fLadoX + tVector.x;
		puntosMundo[0].y = fLadoY + tVector.y;
		puntosMundo[0].z = tVector.z;
		puntosMundo[3].x = tVector.x - fLadoX;
		puntosMundo[3].y = tVector.y - fLadoY;
		puntosMundo[3].z = tVector.z;
		GlobalMembers.AddVector(ref tVector, tVector, new TVector3(0f, 0f, this.m_fAltura));
		puntosMundo[1].x = fLadoX + tVector.x;
		puntosMundo[1].y = fLadoY + tVector.y;
		puntosMundo[1].z = tVector.z;
		puntosMundo[2].x = tVector.x - fLadoX;
		puntosMundo[2].y = tVector.y - fLadoY;
		puntosMundo[2].z = tVector.z;
		for (uint uVertice = 0U; uVertice < 4U; uVertice += 1U)
		{
			this.PuntoDelanteNearPlane(pTrans, puntosMundo[(int)uVertice], ref v);
			pPoly.SetVertex(uVertice, v);
		}
		return true;
	}
	/// <summary>
	/// Vertex order is low then high on one side, then low then high on the other, which is not the
	/// loop order of the 2D quads. RellenaLista uses the vertices only as separate points.
	/// </summary>
	private void GetPoly3dMundo(CPolygon3_Static pPoly)
	{
		pPoly.Init(4U);
		float fSin;
		float fCos;
		TAngulo tAngulo = default(TAngulo);
		tAngulo.SetResta(this.m_Angulo, TAngulo.c_90_Ang);
		tAngulo.SinCos(out fSin, out fCos);
		pPoly.SetVertex(0U, new TVector3(this.m_Pos.x + fCos * this.m_fSemiAnchura, this.m_Pos.y + fSin * this.m_fSemiAnchura, this.m_Pos.z));
		pPoly.SetVertex(1U, new TVector3(this.m_Pos.x + fCos * this.m_fSemiAnchura, this.m_Pos.y + fSin * this.m_fSemiAnchura, this.m_Pos.z + this.m_fAltura));
		tAngulo.SetSuma(this.m_Angulo, TAngulo.c_90_Ang);
		tAngulo.SinCos(out fSin, out fCos);
		pPoly.SetVertex(2U, new TVector3(this.m_Pos.x + fCos * this.m_fSemiAnchura, this.m_Pos.y + fSin * this.m_fSemiAnchura, this.m_Pos.z));
		pPoly.SetVertex(3U, new TVector3(this.m_Pos.x + fCos * this.m_fSemiAnchura, this.m_Pos.y + fSin * this.m_fSemiAnchura, this.m_Pos.z + this.m_fAltura));
	}
	/// <summary>
	/// Applies the same normal test as GetPoly2dMapa, inverted, so it is true exactly when
	/// GetPoly2dMapa chooses the behind quad.
	/// </summary>
	private bool EstaPorDetras(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
	{
		TVector2 vNormal = default(TVector2);
		TVector2 vNormalCamara = default(TVector2);
		TInfoGancho tInfoGancho = (TInfoGancho)this.m_pGancho.GetInfoEspecial();
		if (!tInfoGancho.EstaColgadoAVentana())
		{
			tInfoGancho.GetParedBajada().CalcNormal(ref vNormal);
		}
		else
		{
			vNormal.x = -this.m_pGancho.GetAngulo().Cos();
			vNormal.y = -this.m_pGancho.GetAngulo().Sin();
		}
		pTrans.GirarEnMundo(ref vNormalCamara, vNormal);
		return !(vNormalCamara.y > 0f) && !this.m_bIgualCuandoInvertida;
	}

	public override void GenerateOutline(ZoneOutlineInstance anOutline)
	{
		UnityEngine.Debug.LogError("OUTLINE NOT IMPLEMENTED");
		base.GenerateOutline(anOutline);
	}
}
