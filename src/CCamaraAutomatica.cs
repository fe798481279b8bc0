/*
 * Eases an automatic camera's turn, tilt, zoom and map position toward targets set per scenario
 * zone, spreading each move over a set number of ticks. The caller reports each new position
 * through NotificaNuevaPos, which looks up the zone's camera info, sets targets on three scalar
 * interpolators and one position interpolator, and steps them once. The caller then calls Avanza
 * each tick with the values the camera actually reached and reads the desired values back. Each
 * interpolator moves by a velocity capped both in size and in change per tick, and it slows down
 * near the target. CRangoGrados tests and centres angle ranges that may wrap past ±180.
 */
using System;
using UnityEngine;

/// <summary>
/// Avanza must be called once per tick with the value actually reached; the first call after
/// SetTarget fixes the speed, acceleration and distance limits for the whole move.
/// </summary>
public class CInterpolador
{
	/// <summary>
	/// When true, differences are wrapped into (-180, 180], so an angle moves the short way round.
	/// </summary>
	private bool m_bGrados;
	private float m_fTarget;
	private float m_fActual;
	private float m_fVel;
	private bool m_bTerminado;
	private int m_nTicks;
	private int m_nTicksTotales;
	private float m_fMaxVel;
	private float m_fMaxAcc;
	/// <summary>
	/// m_fCerca is the distance below which the speed cap shrinks; m_fUmbral is the distance at or
	/// below which the move counts as done.
	/// </summary>
	private float m_fCerca;
	private float m_fUmbral;
	/// <summary>
	/// This floor on m_fMaxVel keeps short or slow moves advancing at a minimum rate.
	/// </summary>
	private float m_fMinMaxVel;

	public void Init(bool bGrados, float fMinMaxVel)
	{
		m_bGrados = bGrados;
		m_fTarget = 0f;
		m_fActual = 0f;
		m_fVel = 0f;
		// Starting finished makes Terminado true until a target is set.
		m_bTerminado = true;
		m_fMinMaxVel = fMinMaxVel;
	}

	/// <summary>
	/// Only the velocity is cleared; the target and the tick count stay as they are.
	/// </summary>
	public void ResetDin()
	{
		m_fVel = 0f;
	}

	public void SetTarget(float fTarget, int nTicksTotales)
	{
		m_fTarget = fTarget;
		m_bTerminado = false;
		// Zeroing the count makes the next Avanza recompute all limits from the new distance.
		m_nTicks = 0;
		m_nTicksTotales = nTicksTotales;
	}

	public float GetTarget()
	{
		return m_fTarget;
	}

	public float GetActual()
	{
		return m_fActual;
	}

	public void Avanza(float fActual)
	{
		m_fActual = fActual;
		float diferencia = m_fTarget - fActual;
		if (m_bGrados)
		{
			CInterpolador.AngNormalize(ref diferencia);
		}
		float distancia = Math.Abs(diferencia);
		float velMaxima = 0f;
		// Example: distance 60 over 20 ticks from rest gives a maximum speed of 3, an acceleration
		// cap of 3/3 = 1, a threshold of 0.6 and a near zone of 10.
		if (m_nTicks == 0)
		{
			m_fMaxVel = distancia / m_nTicksTotales;
			if (m_fMaxVel < m_fMinMaxVel)
			{
				m_fMaxVel = m_fMinMaxVel;
			}
			// The acceleration cap is a third of the largest of the current speed, the cruise
			// speed and their gap, so a move begun while still moving fast can change speed in
			// about three ticks.
			float maxCambioVel = Math.Max(Math.Abs(m_fVel - m_fMaxVel), Math.Abs(m_fVel));
			maxCambioVel = Math.Max(Math.Abs(m_fMaxVel), maxCambioVel);
			m_fMaxAcc = maxCambioVel / 3f;
			m_fUmbral = distancia / 100f;
			m_fCerca = distancia / 6f;
		}
		CInterpolador.CalcParamsInercia(ref velMaxima, distancia, m_fMaxVel, m_fCerca);
		// Finishing only sets the flag; the value is not snapped to the target.
		if (distancia <= m_fUmbral)
		{
			m_bTerminado = true;
		}
		else if (distancia < velMaxima)
		{
			// When the gap is smaller than one step, the value jumps onto the target; the next
			// tick sees distance 0 and marks the move finished.
			m_fActual = m_fTarget;
		}
		else
		{
			// The wanted step is the gap clipped to the cap, and velocity moves toward it by at
			// most m_fMaxAcc, e.g. speed 0 and step 3 with a cap of 1 give a speed of 1.
			diferencia = CInterpolador.Bound(diferencia, -velMaxima, velMaxima);
			if (Math.Abs(diferencia - m_fVel) > m_fMaxAcc)
			{
				float cambioVel = diferencia - m_fVel;
				cambioVel = CInterpolador.Bound(cambioVel, -m_fMaxAcc, m_fMaxAcc);
				m_fVel += cambioVel;
			}
			else
			{
				m_fVel = diferencia;
			}
			m_fActual += m_fVel;
			if (m_bGrados)
			{
				CInterpolador.AngNormalize(ref m_fActual);
			}
		}
		m_nTicks++;
	}

	public bool Terminado()
	{
		return m_bTerminado;
	}

	/// <summary>
	/// Each field goes through savType and takes back its result, so one method both saves and
	/// loads; the field order must stay the same on both sides.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		m_bGrados = _pRW.savType(m_bGrados);
		m_fTarget = _pRW.savType(m_fTarget);
		m_fActual = _pRW.savType(m_fActual);
		m_fVel = _pRW.savType(m_fVel);
		m_bTerminado = _pRW.savType(m_bTerminado);
		m_nTicks = _pRW.savType(m_nTicks);
		m_nTicksTotales = _pRW.savType(m_nTicksTotales);
		m_fMaxVel = _pRW.savType(m_fMaxVel);
		m_fMaxAcc = _pRW.savType(m_fMaxAcc);
		m_fCerca = _pRW.savType(m_fCerca);
		m_fUmbral = _pRW.savType(m_fUmbral);
		m_fMinMaxVel = _pRW.savType(m_fMinMaxVel);
		return 0;
	}

	/// <summary>
	/// Outside fCercano the cap is fMaxVel; inside it falls linearly to 10% at zero distance, e.g.
	/// a distance of 5 with a near zone of 10 gives factor 0.1 + 0.9 × 0.5 = 0.55.
	/// </summary>
	public static void CalcParamsInercia(ref float pfMaxVel, float fDist, float fMaxVel, float fCercano)
	{
		if (fDist > fCercano)
		{
			pfMaxVel = fMaxVel;
			return;
		}
		float factor = 0.1f;
		float t = fDist / fCercano;
		factor += 0.9f * t;
		pfMaxVel = fMaxVel * factor;
	}

	public static float Bound(float fVal, float fDown, float fUp)
	{
		if (fVal < fDown)
		{
			fVal = fDown;
		}
		else if (fVal > fUp)
		{
			fVal = fUp;
		}
		return fVal;
	}

	/// <summary>
	/// Longer vectors are scaled down to length fUp with their direction kept; comparing squared
	/// lengths means the square root is taken only when scaling.
	/// </summary>
	public static TVector2 Bound(TVector2 v2Val, float fUp)
	{
		float mod2 = GlobalMembers.Mod2Vector(v2Val);
		if (mod2 > fUp * fUp)
		{
			float c = (float)Math.Sqrt((double)mod2);
			GlobalMembers.ScaleVector(ref v2Val, v2Val, fUp / c);
		}
		return v2Val;
	}

	/// <summary>
	/// Only one 360 shift is applied, so the input must lie in (-540, 540] to end in (-180, 180].
	/// </summary>
	public static void AngNormalize(ref float pfVal)
	{
		if (pfVal > 180f)
		{
			pfVal -= 360f;
			return;
		}
		if (pfVal <= -180f)
		{
			pfVal += 360f;
		}
	}
}

/// <summary>
/// Eases a 2D map position toward a world point. That point is projected onto the map on every
/// tick, and the limits are recomputed every tick from the ticks left.
/// </summary>
public class CInterpoladorPosCentradoVisor
{
	private TVector3 m_v3Target;
	private TVector2 m_v2Actual;
	private TVector2 m_v2Vel;
	private bool m_bTerminado;
	private int m_nTicks;
	private int m_nTicksTotales;
	private float m_fMaxVel;
	private float m_fMaxAcc;
	private float m_fCerca;
	private float m_fUmbral;
	private float m_fMinMaxVel;

	public void Init()
	{
		m_v3Target = TVector3.Zero;
		m_v2Actual = TVector2.Zero;
		m_v2Vel = TVector2.Zero;
		m_bTerminado = true;
	}

	public void ResetDin()
	{
		m_v2Vel = TVector2.Zero;
	}

	public void SetTarget(TVector3 v3Target, int nTicksTotales)
	{
		m_v3Target = v3Target;
		m_bTerminado = false;
		m_nTicks = 0;
		m_nTicksTotales = nTicksTotales;
	}

	public TVector3 GetTarget()
	{
		return m_v3Target;
	}

	public TVector2 GetActual()
	{
		return m_v2Actual;
	}

	public bool Terminado()
	{
		return m_bTerminado;
	}

	public void Avanza(TVector2 v2Actual, CTransformacionMundo TransformacionMundo)
	{
		m_v2Actual = v2Actual;
		TVector2 tvector = default(TVector2);
		TransformacionMundo.MundoAMapa(ref tvector, m_v3Target);
		TVector2 b = default(TVector2);
		GlobalMembers.SubVector(ref b, tvector, m_v2Actual);
		float distancia = GlobalMembers.ModVector(b);
		float velMaxima = 0f;
		// The ticks left are clamped to 1..1000, e.g. distance 40 at tick 10 of 20 gives a speed
		// of 4, an acceleration cap of 1.33, a threshold of 2 and a near zone of 0.67; past the
		// total, the whole distance is allowed in one tick.
		float inversaTicks = (m_nTicksTotales - m_nTicks);
		inversaTicks = CInterpolador.Bound(inversaTicks, 1f, 1000f);
		inversaTicks = 1f / inversaTicks;
		m_fMaxVel = distancia * inversaTicks;
		m_fMaxAcc = m_fMaxVel / 3f;
		m_fUmbral = 0.5f * m_fMaxVel;
		m_fCerca = distancia * inversaTicks / 6f;
		CInterpolador.CalcParamsInercia(ref velMaxima, distancia, m_fMaxVel, m_fCerca);
		if (distancia < m_fUmbral)
		{
			m_bTerminado = true;
		}
		else if (distancia < velMaxima)
		{
			m_v2Actual = tvector;
		}
		else
		{
			b = CInterpolador.Bound(b, velMaxima);
			TVector2 a = default(TVector2);
			GlobalMembers.SubVector(ref a, b, m_v2Vel);
			// The squared length is compared with the squared cap to avoid a square root.
			if ((float)GlobalMembers.Mod2Vector(a) > m_fMaxAcc * m_fMaxAcc)
			{
				a = CInterpolador.Bound(a, m_fMaxAcc);
				GlobalMembers.AddVector(ref m_v2Vel, m_v2Vel, a);
			}
			else
			{
				m_v2Vel = b;
			}
			GlobalMembers.AddVector(ref m_v2Actual, m_v2Actual, m_v2Vel);
		}
		m_nTicks++;
	}

	public int Serialise(ISavRW _pRW)
	{
		m_v3Target = _pRW.savType(m_v3Target);
		m_v2Actual = _pRW.savType(m_v2Actual);
		m_v2Vel = _pRW.savType(m_v2Vel);
		m_bTerminado = _pRW.savType(m_bTerminado);
		m_nTicks = _pRW.savType(m_nTicks);
		m_nTicksTotales = _pRW.savType(m_nTicksTotales);
		m_fMaxVel = _pRW.savType(m_fMaxVel);
		m_fMaxAcc = _pRW.savType(m_fMaxAcc);
		m_fCerca = _pRW.savType(m_fCerca);
		m_fUmbral = _pRW.savType(m_fUmbral);
		m_fMinMaxVel = _pRW.savType(m_fMinMaxVel);
		return 0;
	}
}

public class CCamaraAutomatica
{
	private bool m_bOk;
	private bool m_bDeseaMover;
	private int m_iUltimoEscenario;
	private int m_iUltimaZona;
	private TSector m_psecUltimo;
	/// <summary>
	/// Turn and tilt work in degrees with a minimum speed of 1; zoom is linear with a minimum of
	/// 0.006.
	/// </summary>
	private CInterpolador m_intGiro = new CInterpolador();
	private CInterpolador m_intInc = new CInterpolador();
	private CInterpolador m_intZoom = new CInterpolador();
	private CInterpoladorPosCentradoVisor m_intPos = new CInterpoladorPosCentradoVisor();

	public CCamaraAutomatica()
	{
		this.m_bOk = false;
		this.m_psecUltimo = null;
	}

	public bool IsOk()
	{
		return this.m_bOk;
	}

	public void Init()
	{
		this.m_bOk = true;
		this.m_bDeseaMover = false;
		this.m_iUltimoEscenario = 0;
		this.m_iUltimaZona = -1;
		this.m_psecUltimo = null;
		this.m_intGiro.Init(true, 1f);
		this.m_intInc.Init(true, 1f);
		this.m_intZoom.Init(false, 0.006f);
		this.m_intPos.Init();
	}

	public void End()
	{
		this.m_bOk = false;
	}

	/// <summary>
	/// A null sector or a failed camera lookup stops movement. The same sector, or the same
	/// scenario and zone with a non-travelling type, leaves the current move running. Anything else
	/// sets new targets.
	/// </summary>
	public void NotificaNuevaPos(TDescriptorPosicion descpos, float fGiroActual, float fIncActual, float fZoomActual, TVector2 posActual, CTransformacionMundo TransformacionMundo)
	{
		if (descpos.pSector == null)
		{
			this.m_bDeseaMover = false;
			return;
		}
		if (descpos.pSector == this.m_psecUltimo)
		{
			return;
		}
		int indiceEscenario = descpos.pSector.GetIndiceEscenario();
		CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(indiceEscenario);
		int zona = 0;
		float zoom = 0f;
		float giro = 0f;
		float inclinacion = 0f;
		float escalaAngulo = 0f;
		CDescEscenario.TInfoCamaraAutomatica.TTipo tTipo = CDescEscenario.TInfoCamaraAutomatica.TTipo.FIJA;
		TVector3 tvector = default(TVector3);
		if (descEscenario == null || !descEscenario.CalcInfoCamaraAutomatica(descpos.pSector, ref zona, ref tTipo, ref giro, ref inclinacion, ref zoom, ref tvector, ref escalaAngulo))
		{
			this.m_bDeseaMover = false;
			return;
		}
		// Travelling zones are retargeted on every notification, because their target follows
		// descpos.Posicion.
		if (indiceEscenario == this.m_iUltimoEscenario && zona == this.m_iUltimaZona && tTipo != CDescEscenario.TInfoCamaraAutomatica.TTipo.TRAVELLING)
		{
			return;
		}
		this.m_iUltimoEscenario = indiceEscenario;
		this.m_iUltimaZona = zona;
		// Velocities are cleared only when the camera was idle, so a move that is redirected
		// mid-flight keeps its momentum.
		if (!this.m_bDeseaMover)
		{
			this.m_intGiro.ResetDin();
			this.m_intInc.ResetDin();
			this.m_intZoom.ResetDin();
			this.m_intPos.ResetDin();
		}
		this.m_bDeseaMover = true;
		// Only the turn difference sets the tick count, and tilt, zoom and position share it.
		float diferenciaGiro = giro - fGiroActual;
		CInterpolador.AngNormalize(ref diferenciaGiro);
		// Ticks scale with the size of the turn, 5 degrees per tick, then clamp to 10..30. A 120 degree
		// turn gives 24 ticks. Any turn under 50 degrees either way gives 10.
		int nTicksTotales = (int)(Math.Abs(diferenciaGiro) / 5f);
		nTicksTotales = Mathf.Clamp(nTicksTotales, 10, 30);
		this.m_intGiro.SetTarget(giro, nTicksTotales);
		this.m_intInc.SetTarget(inclinacion, nTicksTotales);
		this.m_intZoom.SetTarget(zoom, nTicksTotales);
		if (tTipo == CDescEscenario.TInfoCamaraAutomatica.TTipo.TRAVELLING)
		{
			this.m_intPos.SetTarget(descpos.Posicion, nTicksTotales);
		}
		else
		{
			this.m_intPos.SetTarget(tvector, nTicksTotales);
		}
		// One step runs right away, so the desired values reflect the new targets as soon as the
		// call returns.
		this.Avanza(fGiroActual, fIncActual, fZoomActual, posActual, TransformacionMundo);
	}

	public bool DeseaMover()
	{
		return this.m_bDeseaMover;
	}

	public int GetEscenario()
	{
		return this.m_iUltimoEscenario;
	}

	public float GetGiroDeseado()
	{
		return this.m_intGiro.GetActual();
	}

	public float GetIncDeseada()
	{
		return this.m_intInc.GetActual();
	}

	public float GetZoomDeseado()
	{
		return this.m_intZoom.GetActual();
	}

	public TVector2 GetPosDeseada()
	{
		return this.m_intPos.GetActual();
	}

	/// <summary>
	/// Movement ends once turn, tilt and zoom are all finished; the position interpolator's state
	/// is not checked.
	/// </summary>
	public void Avanza(float fGiroActual, float fIncActual, float fZoomActual, TVector2 posActual, CTransformacionMundo TransformacionMundo)
	{
		this.m_intGiro.Avanza(fGiroActual);
		this.m_intInc.Avanza(fIncActual);
		this.m_intZoom.Avanza(fZoomActual);
		this.m_intPos.Avanza(posActual, TransformacionMundo);
		if (this.m_intGiro.Terminado() && this.m_intInc.Terminado() && this.m_intZoom.Terminado())
		{
			this.m_bDeseaMover = false;
		}
	}

	public float GetGiroTarget()
	{
		return this.m_intGiro.GetTarget();
	}

	public float GetIncTarget()
	{
		return this.m_intInc.GetTarget();
	}

	public float GetZoomTarget()
	{
		return this.m_intZoom.GetTarget();
	}

	public TVector3 GetPosTarget()
	{
		return this.m_intPos.GetTarget();
	}

	public void Finaliza()
	{
		this.m_bDeseaMover = false;
	}

	public int Serialise(ISavRW _pRW)
	{
		this.m_bOk = _pRW.savType(this.m_bOk);
		this.m_bDeseaMover = _pRW.savType(this.m_bDeseaMover);
		this.m_iUltimoEscenario = _pRW.savType(this.m_iUltimoEscenario);
		this.m_iUltimaZona = _pRW.savType(this.m_iUltimaZona);
		// The sector reference goes through savPtr, not savType.
		this.m_psecUltimo = _pRW.savPtr(this.m_psecUltimo);
		this.m_intGiro.Serialise(_pRW);
		this.m_intInc.Serialise(_pRW);
		this.m_intZoom.Serialise(_pRW);
		this.m_intPos.Serialise(_pRW);
		return 0;
	}
}

/// <summary>
/// When m_fDesde is not less than m_fHasta, the range wraps through ±180.
/// </summary>
public class CRangoGrados
{
	private float m_fDesde;
	private float m_fHasta;

	public CRangoGrados(float fDesde, float fHasta)
	{
		this.m_fDesde = fDesde;
		this.m_fHasta = fHasta;
	}

	/// <summary>
	/// Bounds are inclusive. 170..-170 contains 175 and -175 but not 0, and equal bounds contain
	/// every angle.
	/// </summary>
	public bool Contiene(float fAng)
	{
		bool result = false;
		if (this.m_fDesde < this.m_fHasta)
		{
			if (this.m_fDesde <= fAng && fAng <= this.m_fHasta)
			{
				result = true;
			}
		}
		else if (fAng >= this.m_fDesde || fAng <= this.m_fHasta)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// A wrapped range adds 360 before halving and then shifts back, e.g. 160..-140 gives 0.5 × 380
	/// = 190, which becomes -170.
	/// </summary>
	public float Medio()
	{
		float result = 0f;
		if (this.m_fDesde < this.m_fHasta)
		{
			result = 0.5f * (this.m_fDesde + this.m_fHasta);
		}
		else
		{
			result = 0.5f * (this.m_fDesde + this.m_fHasta + 360f);
			if (result >= 180f)
			{
				result -= 360f;
			}
		}
		return result;
	}
}
