/*
 * Holds a fixed segment in one scenario with copies precomputed for 2D tests: its direction, its
 * xy projections and its axis-aligned bounds, plus the m_iGiroPermitido value stored as given.
 * Init derives all of these from the two ends. The Min and Max getters expose the bounds, and
 * Serialise saves or restores the fields.
 */
using Unity.Mathematics;
using UnityEngine;

public class CLineaRoce : ISavRWSerialise
{
	public bool m_bOk;
	public int m_iGiroPermitido;
	public TVector3 m_v3P0;
	public TVector3 m_v3P1;
	public TVector3 m_v3Normal;
	public TVector3 m_v3Direccion;
	public TVector2 m_v2P0;
	public TVector2 m_v2P1;
	public TVector2 m_v2Normal;
	public TVector2 m_v2Direccion;
	public float f_MinX;
	public float f_MinY;
	public float f_MaxX;
	public float f_MaxY;
	public int m_iEscenario;

	public CLineaRoce()
	{
		this.m_bOk = false;
	}

	public int Init(TVector3 p0, TVector3 p1, uint iEsc, int iGiro)
	{
		this.End();
		this.BorraVars();
		this.m_iGiroPermitido = iGiro;
		this.m_iEscenario = (int)iEsc;
		this.m_v3P0 = p0;
		this.m_v3P1 = p1;
		// Direction is P1 minus P0 and is not normalised, so its length equals the segment's; for
		// example, (2,8) minus (10,5) gives (-8,3).
		GlobalMembers.SubVector(ref this.m_v3Direccion, this.m_v3P1, this.m_v3P0);
		this.m_v2P0.x = this.m_v3P0.x;
		this.m_v2P0.y = this.m_v3P0.y;
		this.m_v2P1.x = this.m_v3P1.x;
		this.m_v2P1.y = this.m_v3P1.y;
		this.m_v2Direccion.x = this.m_v3Direccion.x;
		this.m_v2Direccion.y = this.m_v3Direccion.y;
		// Init never computes the normal, so both normals keep the zero that BorraVars set.
		this.m_v2Normal.x = this.m_v3Normal.x;
		this.m_v2Normal.y = this.m_v3Normal.y;
		// Bounds come from both ends: P0 (10,5) and P1 (2,8) give X from 2 to 10 and Y from 5 to
		// 8.
		this.f_MinX = ((this.m_v3P0.x < this.m_v3P1.x) ? this.m_v3P0.x : this.m_v3P1.x);
		this.f_MaxX = ((this.m_v3P0.x > this.m_v3P1.x) ? this.m_v3P0.x : this.m_v3P1.x);
		this.f_MinY = ((this.m_v3P0.y < this.m_v3P1.y) ? this.m_v3P0.y : this.m_v3P1.y);
		this.f_MaxY = ((this.m_v3P0.y > this.m_v3P1.y) ? this.m_v3P0.y : this.m_v3P1.y);
		this.m_bOk = true;
		return 0;
	}

	public void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			this.m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return this.m_bOk;
	}

	/// <summary>
	/// Leaves m_bOk alone; Init and Serialise set it themselves.
	/// </summary>
	public void BorraVars()
	{
		this.m_iEscenario = -1;
		this.m_iGiroPermitido = 0;
		this.m_v3P0 = TVector3.Zero;
		this.m_v3P1 = TVector3.Zero;
		this.m_v3Direccion = TVector3.Zero;
		this.m_v3Normal = TVector3.Zero;
		this.m_v2P0 = TVector2.Zero;
		this.m_v2P1 = TVector2.Zero;
		this.m_v2Direccion = TVector2.Zero;
		this.m_v2Normal = TVector2.Zero;
		this.f_MinX = 0f;
		this.f_MaxX = 0f;
		this.f_MinY = 0f;
		this.f_MaxY = 0f;
	}

	public void LiberaVars()
	{
	}

	public float GetMinX()
	{
		return this.f_MinX;
	}

	public float GetMaxX()
	{
		return this.f_MaxX;
	}

	public float GetMinY()
	{
		return this.f_MinY;
	}

	public float GetMaxY()
	{
		return this.f_MaxY;
	}

	/// <summary>
	/// When reading, BorraVars runs first, so a saved line with m_bOk false loads with zeroed
	/// geometry. The remaining fields are present only when m_bOk is true, and write and read must
	/// keep this order.
	/// </summary>
	public virtual int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		this.m_bOk = _pRW.savType(this.m_bOk);
		if (this.m_bOk)
		{
			this.m_iGiroPermitido = _pRW.savType(this.m_iGiroPermitido);
			this.m_v3P0 = _pRW.savType(this.m_v3P0);
			this.m_v3P1 = _pRW.savType(this.m_v3P1);
			this.m_v3Normal = _pRW.savType(this.m_v3Normal);
			this.m_v3Direccion = _pRW.savType(this.m_v3Direccion);
			this.m_v2P0 = _pRW.savType(this.m_v2P0);
			this.m_v2P1 = _pRW.savType(this.m_v2P1);
			this.m_v2Normal = _pRW.savType(this.m_v2Normal);
			this.m_v2Direccion = _pRW.savType(this.m_v2Direccion);
			this.f_MinX = _pRW.savType(this.f_MinX);
			this.f_MinY = _pRW.savType(this.f_MinY);
			this.f_MaxX = _pRW.savType(this.f_MaxX);
			this.f_MaxY = _pRW.savType(this.f_MaxY);
			this.m_iEscenario = _pRW.savType(this.m_iEscenario);
		}
		return 0;
	}
}
