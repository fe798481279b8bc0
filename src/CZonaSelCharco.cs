/*
 * Defines a circular selection zone of integer radius centered on the zone position. The radius
 * comes from a RADIO key in Init or is passed directly to Init_SinMsb. It then drives a 20-vertex
 * projected circle for hit tests and traces, five occlusion sample points, and a 20-vertex
 * outline. Serialise stores the radius after the base state.
 */
using Unity.Mathematics;

public class CZonaSelCharco : CZonaSeleccion
{
	private int m_iRadioSeleccion;
	private const uint NUM_PUNTOS_OCLUIBLES_POR_SECTOR_CHARCO = 5U;
	/// <summary>
	/// End and BorraVars clear any earlier state before reading. A missing RADIO sets the radius to
	/// 0 and result to 1, but the base Init call then overwrites result, so only base Init and
	/// Init_PosFija decide the return value.
	/// </summary>
	public override int Init(CMsb pMsb)
	{
		int result = 0;
		this.End();
		this.BorraVars();
		if (result == 0)
		{
			CMsb msbRadio = pMsb.FindKey("RADIO");
			if (msbRadio != null)
			{
				this.m_iRadioSeleccion = msbRadio.GetInt();
			}
			else
			{
				this.m_iRadioSeleccion = 0;
			}
			if (msbRadio == null)
			{
				result = 1;
			}
		}
		result = this.Init(this.m_iRadioSeleccion);
		if (result == 0)
		{
			result = this.Init_PosFija(pMsb);
		}
		return result;
	}
	public int Init_SinMsb(int iRadio)
	{
		this.End();
		this.BorraVars();
		this.m_iRadioSeleccion = iRadio;
		return this.Init(this.m_iRadioSeleccion);
	}
	/// <summary>
	/// Calls base End only when IsOk holds, so ending a zone that was never initialized does
	/// nothing; both Init paths rely on this to reset.
	/// </summary>
	public override void End()
	{
		if (this.IsOk())
		{
			base.End();
		}
	}
	public override int GetTipoZonaSeleccion()
	{
		return 13;
	}
	protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 _PosMapaPunto, TVectorI2 PosMapaSel)
	{
		CPolygon2_Static cPolygon2_Static = new CPolygon2_Static();
		bool poly2dMapa = this.GetPoly2dMapa(pTrans, cPolygon2_Static);
		TVector2 v = new TVector2(_PosMapaPunto.x, _PosMapaPunto.y);
		return poly2dMapa && cPolygon2_Static.IsInside(v);
	}
	/// <summary>
	/// The return value depends only on whether PosMapaSel lies in RectSeleccion; the shared
	/// s_Poly_Temp1 is filled and then released with End.
	/// </summary>
	protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TRect RectSeleccion, TVectorI2 PosMapaSel)
	{
		this.GetPoly2dMapa(pTrans, CZonaSeleccion.s_Poly_Temp1);
		bool result = GlobalMembers.RectContains(RectSeleccion, PosMapaSel.x, PosMapaSel.y);
		CZonaSeleccion.s_Poly_Temp1.End();
		return result;
	}
	public override bool GetTraza(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
	{
		return this.GetPoly2dMapa(pTrans, pPoly);
	}
	public int GetRadio()
	{
		return this.m_iRadioSeleccion;
	}
	public void SetRadio(int iR)
	{
		this.m_iRadioSeleccion = iR;
	}
	protected uint GetCantPuntosOcluiblesPorSectores()
	{
		return 5U;
	}
	/// <summary>
	/// Fills five entries, matching GetCantPuntosOcluiblesPorSectores: four rim points at 0, 90,
	/// 180 and 270 degrees at ground height, then the center raised by m_fAlturaBicho. With radius
	/// 10 at (100, 50, 0), the rim points are (110, 50), (100, 60), (90, 50) and (100, 40).
	/// </summary>
	protected override void RellenaListaPuntosOcluiblesPorSectores(TVector3[] pTabla, CTransformacionMundo pTrans)
	{
		TAngulo tAngulo = default(TAngulo);
		for (int i = 0; i < 4; i++)
		{
			tAngulo.SetGrados(90f * i);
			float fSin;
			float fCos;
			tAngulo.SinCos(out fSin, out fCos);
			TVector3 tVector = new TVector3(fCos * this.m_iRadioSeleccion, fSin * this.m_iRadioSeleccion, 0f);
			GlobalMembers.AddVector(ref tVector, tVector, this.m_Pos);
			pTabla[i] = tVector;
		}
		pTabla[4].x = this.m_Pos.x;
		pTabla[4].y = this.m_Pos.y;
		pTabla[4].z = this.m_Pos.z + this.m_fAlturaBicho;
	}
	protected float GetDespZPosSel()
	{
		return 0f;
	}
	protected float GetFactorSalvarZonasSelTrasPared()
	{
		return 0f;
	}
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		base.Serialise(_pRW);
		// The radius is read or written only when the base reports IsOk after its own Serialise,
		// so reader and writer must agree on that state to keep the stream aligned.
		if (this.IsOk())
		{
			this.m_iRadioSeleccion = _pRW.savType(this.m_iRadioSeleccion);
		}
		return 0;
	}
	private void BorraVars()
	{
		this.m_iRadioSeleccion = 0;
	}
	private void LiberaVars()
	{
	}
	/// <summary>
	/// Samples the circle every 18 degrees (20 × 18 = 360) and projects each world point to map
	/// coordinates. Init(20) must run before SetVertex so every index exists. This method always
	/// returns true.
	/// </summary>
	private bool GetPoly2dMapa(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
	{
		TVector2 pPuntoMapa = default(TVector2);
		pPoly.Init(20U);
		for (int i = 0; i < 20; i++)
		{
			TAngulo tAngulo = default(TAngulo);
			tAngulo.SetGrados(18f * i);
			TVector3 tVector = default(TVector3);
			float fSin;
			float fCos;
			tAngulo.SinCos(out fSin, out fCos);
			tVector.x = fCos * this.m_iRadioSeleccion;
			tVector.y = fSin * this.m_iRadioSeleccion;
			tVector.z = 0f;
			GlobalMembers.AddVector(ref tVector, tVector, this.m_Pos);
			this.PuntoDelanteNearPlane(pTrans, tVector, ref pPuntoMapa);
			pPoly.SetVertex((uint)i, pPuntoMapa);
		}
		return true;
	}

	public override void GenerateOutline(ZoneOutlineInstance anOutline)
	{
		int numVertices = 20;
		float worldScale = OriginalGame.Instance().m_worldScale;
		float outlineScale = OriginalGame.Instance().m_outlineScale;
		UnityEngine.Vector3[] puntosOutline = new UnityEngine.Vector3[numVertices];
		TVector3 tVector = default(TVector3);
		for (int i = 0; i < numVertices; i++)
		{
			TAngulo tAngulo = default(TAngulo);
			tAngulo.SetGrados(360f / numVertices * i);
			float fSin;
			float fCos;
			tAngulo.SinCos(out fSin, out fCos);
			tVector.x = fCos * this.m_iRadioSeleccion;
			tVector.y = fSin * this.m_iRadioSeleccion;
			tVector.z = 0f;
			// Swaps y and z so the vertical z becomes the engine's y axis. Offsets stay relative
			// to the center, which is scaled by worldScale only and passed separately to
			// anOutline.Init.
			puntosOutline[i].Set(tVector.x, tVector.z, tVector.y);
			puntosOutline[i] *= (worldScale * outlineScale);
		}
		UnityEngine.Vector3 vPos = new UnityEngine.Vector3(this.m_Pos.x, this.m_Pos.z, this.m_Pos.y) * worldScale;
		anOutline.Init(vPos, puntosOutline, 0.75f);
	}
}
