/*
 * Defines a rectangular selection zone from an integer width, an integer height and a rotation
 * angle around the zone position. Init reads ANCHO, ALTO and ANGULO, or takes them as arguments,
 * and passes the larger side to the base Init as the radius. The same rotated half-extent corners
 * feed both the projected four-vertex polygon used for hit tests and traces and the four occlusion
 * sample points. Serialise stores the three values after the base state.
 */
using Unity.Mathematics;

public class CZonaSelCharcoRectangular : CZonaSeleccion
{
	private int m_iAnchoZona;
	private int m_iAltoZona;
	private TAngulo m_angAnguloZona;
	private const uint NUM_PUNTOS_OCLUIBLES_POR_SECTOR_CHARCO_RECTANGULAR = 4U;
	/// <summary>
	/// Each key is read only if the earlier ones were found, so a missing ANCHO leaves ALTO and the
	/// angle at their cleared value of 0.
	/// </summary>
	public override int Init(CMsb pMsb)
	{
		int result = 0;
		this.End();
		this.BorraVars();
		float fAngulo = 0f;
		if (result == 0)
		{
			CMsb cMsbAncho = pMsb.FindKey("ANCHO");
			if (cMsbAncho != null)
			{
				this.m_iAnchoZona = cMsbAncho.GetInt();
			}
			else
			{
				this.m_iAnchoZona = 0;
			}
			if (cMsbAncho == null)
			{
				result = 1;
			}
		}
		if (result == 0)
		{
			CMsb cMsbAlto = pMsb.FindKey("ALTO");
			if (cMsbAlto != null)
			{
				this.m_iAltoZona = cMsbAlto.GetInt();
			}
			else
			{
				this.m_iAltoZona = 0;
			}
			if (cMsbAlto == null)
			{
				result = 1;
			}
		}
		if (result == 0)
		{
			CMsb cMsbAngulo = pMsb.FindKey("ANGULO");
			if (cMsbAngulo != null)
			{
				fAngulo = cMsbAngulo.GetFloat();
			}
			else
			{
				fAngulo = 0f;
			}
			if (cMsbAngulo == null)
			{
				result = 1;
			}
		}
		this.m_angAnguloZona = TAngulo.MakeAnguloGrados(fAngulo);
		// The larger side bounds the rotated rectangle, because the half-diagonal never exceeds
		// it. ANCHO 40 and ALTO 30 give radius 40 against a half-diagonal of 25.
		int radio = (this.m_iAnchoZona > this.m_iAltoZona) ? this.m_iAnchoZona : this.m_iAltoZona;
		// Always overwrites result, so a missing key does not stop the base Init.
		result = this.Init(radio);
		if (result == 0)
		{
			result = this.Init_PosFija(pMsb);
		}
		return result;
	}
	/// <summary>
	/// Sets the fields directly and skips the Init_PosFija step that the CMsb path runs after the
	/// base Init.
	/// </summary>
	public int Init(int _iAncho, int _iAlto, TAngulo _Angulo)
	{
		this.End();
		this.BorraVars();
		this.m_iAnchoZona = _iAncho;
		this.m_iAltoZona = _iAlto;
		this.m_angAnguloZona = _Angulo;
		int radio;
		if (this.m_iAnchoZona > this.m_iAltoZona)
		{
			radio = this.m_iAnchoZona;
		}
		else
		{
			radio = this.m_iAltoZona;
		}
		return this.Init(radio);
	}
	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}
	public override int GetTipoZonaSeleccion()
	{
		return 15;
	}
	protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 _PosMapaPunto, TVectorI2 PosMapaSel)
	{
		CPolygon2_Static cPolygon2_Static = new CPolygon2_Static();
		bool poly2dMapa = this.GetPoly2dMapa(pTrans, cPolygon2_Static);
		TVector2 v = new TVector2(_PosMapaPunto.x, _PosMapaPunto.y);
		return poly2dMapa && cPolygon2_Static.IsInside(v);
	}
	protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TRect RectSeleccion, TVectorI2 PosMapaSel)
	{
		// GetPoly2dMapa always returns true, so the result reduces to whether PosMapaSel is inside
		// RectSeleccion; the shared polygon is released either way.
		bool result = this.GetPoly2dMapa(pTrans, CZonaSeleccion.s_Poly_Temp1) && GlobalMembers.RectContains(RectSeleccion, PosMapaSel.x, PosMapaSel.y);
		CZonaSeleccion.s_Poly_Temp1.End();
		return result;
	}
	public override bool GetTraza(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
	{
		return this.GetPoly2dMapa(pTrans, pPoly);
	}
	public int GetAncho()
	{
		return this.m_iAnchoZona;
	}
	public void SetAncho(int iAncho)
	{
		this.m_iAnchoZona = iAncho;
	}
	public int GetAlto()
	{
		return this.m_iAltoZona;
	}
	public void SetAlto(int iAlto)
	{
		this.m_iAltoZona = iAlto;
	}
	public TAngulo GetAngulo()
	{
		return this.m_angAnguloZona;
	}
	public void SetAngulo(TAngulo ang)
	{
		this.m_angAnguloZona = ang;
	}
	protected uint GetCantPuntosOcluiblesPorSectores()
	{
		return NUM_PUNTOS_OCLUIBLES_POR_SECTOR_CHARCO_RECTANGULAR;
	}
	/// <summary>
	/// Writes four corners into pTabla, matching GetCantPuntosOcluiblesPorSectores. Each corner is
	/// rotated by the zone angle and moved to the zone position, with a local z of 0.
	/// </summary>
	protected override void RellenaListaPuntosOcluiblesPorSectores(TVector3[] pTabla, CTransformacionMundo pTrans)
	{
		TVector3[] aEsquinas = new TVector3[4];
		float fSin;
		float fCos;
		this.m_angAnguloZona.SinCos(out fSin, out fCos);
		// Half extents use an integer shift, so odd sides round down: ANCHO 41 gives ±20. The
		// corners run (-x, +y), (+x, +y), (+x, -y), (-x, -y), which keeps them in loop order
		// around the rectangle.
		aEsquinas[0].x = -(float)(this.m_iAnchoZona >> 1);
		aEsquinas[0].y = (this.m_iAltoZona >> 1);
		aEsquinas[0].z = 0f;
		aEsquinas[1].x = (this.m_iAnchoZona >> 1);
		aEsquinas[1].y = (this.m_iAltoZona >> 1);
		aEsquinas[1].z = 0f;
		aEsquinas[2].x = (this.m_iAnchoZona >> 1);
		aEsquinas[2].y = -(float)(this.m_iAltoZona >> 1);
		aEsquinas[2].z = 0f;
		aEsquinas[3].x = -(float)(this.m_iAnchoZona >> 1);
		aEsquinas[3].y = -(float)(this.m_iAltoZona >> 1);
		aEsquinas[3].z = 0f;
		for (int i = 0; i < 4; i++)
		{
			// Standard 2D rotation: at 90 degrees the local corner (20, 15) becomes (-15, 20).
			pTabla[i].x = aEsquinas[i].x * fCos - aEsquinas[i].y * fSin;
			pTabla[i].y = aEsquinas[i].x * fSin + aEsquinas[i].y * fCos;
			pTabla[i].z = 0f;
			GlobalMembers.AddVector(ref pTabla[i], pTabla[i], this.m_Pos);
		}
	}
	protected float GetDespZPosSel()
	{
		return 0f;
	}
	protected float GetFactorSalvarZonasSelTrasPared()
	{
		return 0f;
	}
	private void BorraVars()
	{
		this.m_iAnchoZona = 0;
		this.m_iAltoZona = 0;
		this.m_angAnguloZona = TAngulo.c_ZeroAng;
	}
	private void LiberaVars()
	{
	}
	private bool GetPoly2dMapa(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
	{
		float fSin;
		float fCos;
		TVector3[] aEsquinas = new TVector3[4];
		TVector2 pPuntoMapa = default(TVector2);
		this.m_angAnguloZona.SinCos(out fSin, out fCos);
		pPoly.Init(4U);
		aEsquinas[0].x = -(float)(this.m_iAnchoZona >> 1);
		aEsquinas[0].y = (this.m_iAltoZona >> 1);
		aEsquinas[0].z = 0f;
		aEsquinas[1].x = (this.m_iAnchoZona >> 1);
		aEsquinas[1].y = (this.m_iAltoZona >> 1);
		aEsquinas[1].z = 0f;
		aEsquinas[2].x = (this.m_iAnchoZona >> 1);
		aEsquinas[2].y = -(float)(this.m_iAltoZona >> 1);
		aEsquinas[2].z = 0f;
		aEsquinas[3].x = -(float)(this.m_iAnchoZona >> 1);
		aEsquinas[3].y = -(float)(this.m_iAltoZona >> 1);
		aEsquinas[3].z = 0f;
		for (int i = 0; i < 4; i++)
		{
			// x is saved first because the next line overwrites aEsquinas[i].x before the y
			// formula needs the unrotated value.
			float x = aEsquinas[i].x;
			aEsquinas[i].x = x * fCos - aEsquinas[i].y * fSin;
			aEsquinas[i].y = x * fSin + aEsquinas[i].y * fCos;
			aEsquinas[i].z = 0f;
			GlobalMembers.AddVector(ref aEsquinas[i], aEsquinas[i], this.m_Pos);
			this.PuntoDelanteNearPlane(pTrans, aEsquinas[i], ref pPuntoMapa);
			// Every vertex goes through PuntoDelanteNearPlane, as in the circular zone, so the
			// polygon is in map coordinates.
			pPoly.SetVertex((uint)i, pPuntoMapa);
		}
		return true;
	}
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		base.Serialise(_pRW);
		// Width, height and angle are written and read in this fixed order after the base data;
		// both sides must match it.
		if (this.IsOk())
		{
			this.m_iAnchoZona = _pRW.savType(this.m_iAnchoZona);
			this.m_iAltoZona = _pRW.savType(this.m_iAltoZona);
			this.m_angAnguloZona = _pRW.savType(this.m_angAnguloZona);
		}
		return 0;
	}
	public override void GenerateOutline(ZoneOutlineInstance anOutline)
	{
		UnityEngine.Debug.LogError("OUTLINE NOT IMPLEMENTED");
		base.GenerateOutline(anOutline);
	}
}
