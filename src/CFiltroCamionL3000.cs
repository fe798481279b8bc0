/*
 * Animates a four-wheeled truck in which every wheel has its own roll angle and Z offset, held in
 * TRuedaInfo entries. The two front wheels also share a steer angle, and the body joint tilts,
 * twists and rises. Wheel slots are fixed by constants, and the setters, HayFiltroJoint and
 * GetUnityJointModifier all index m_anJointRuedas and m_aInfoRuedas the same way.
 * GetUnityJointModifier finds the slot for a joint, composes roll and steer for the front pair,
 * and writes each wheel's own Z offset.
 */
using UnityEngine;

//-------------------------------------------------------------------------
// CFiltroCamionL3000::
//-------------------------------------------------------------------------
// INFORMACION ROTACIONAL
// - Gira ruedas dequalenexs para simular que el camion gira.
// - Gira ruedas para hacerlas girar como si se moviera hacia delante
// - Hace que la carroceria se mueva como si una suspension del vehículo
//   le hiciera basculear
//-------------------------------------------------------------------------
public class CFiltroCamionL3000 : CFiltroInfoRotacional
{
	/// <summary>
	/// Slot order for both wheel arrays: rear-left 0, rear-right 1, front-right 2, front-left 3.
	/// Front-right comes before front-left.
	/// </summary>
	private const int R_RL = 0;
	private const int R_RR = 1;
	private const int R_FR = 2;
	private const int R_FL = 3;
	
	/// <summary>
	/// Per-wheel state: fAvance is the roll about Y and fDelta is the vertical offset written to Z.
	/// </summary>
	private class TRuedaInfo
	{
		public float fAvance;
		public float fDelta;
	}
	
	private float m_fGiroRuedas;
	private float m_fSuspInclinacion;
	private float m_fSuspTorcida;
	private float m_fPlataforma;
	private bool m_bGirarSobreEjeZ;
	private TVector3 m_v3EjeZ;
	private float m_fAngulo;
	private uint m_nJointCarroceria;
	/// <summary>
	/// One entry per slot constant, read by index in every wheel method.
	/// </summary>
	private TRuedaInfo[] m_aInfoRuedas = Arrays.NewArray<TRuedaInfo>(4);
	private uint[] m_anJointRuedas;
	
	//***********************************************************************
	public CFiltroCamionL3000()
	{
		this.m_fGiroRuedas = 0f;
		this.m_fSuspInclinacion = 0f;
		this.m_fSuspTorcida = 0f;
		this.m_fPlataforma = 0f;
		this.m_nJointCarroceria = 0;
		
		this.m_anJointRuedas = new uint[4];
		
		// Default joints by slot: rear-left 1, rear-right 2, front-right 3, front-left 4.
		for(uint u = 0; u < 4; u++)
		{
			this.m_anJointRuedas[u] = u + 1;
		}
		
		this.m_bGirarSobreEjeZ = false;
		this.m_fAngulo = 0f;
		this.m_v3EjeZ = TVector3.Zero;
	}
	
	//***********************************************************************
	public void SetJointCarroceria(uint nJoint)
	{
		this.m_nJointCarroceria = nJoint;
	}
	
	//***********************************************************************
	public void SetJointRuedaFL(uint nJoint)
	{
		this.m_anJointRuedas[CFiltroCamionL3000.R_FL] = nJoint;
	}
	
	//***********************************************************************
	public void SetJointRuedaFR(uint nJoint)
	{
		this.m_anJointRuedas[CFiltroCamionL3000.R_FR] = nJoint;
	}
	
	//***********************************************************************
	public void SetJointRuedaRL(uint nJoint)
	{
		this.m_anJointRuedas[CFiltroCamionL3000.R_RL] = nJoint;
	}
	
	//***********************************************************************
	public void SetJointRuedaRR(uint nJoint)
	{
		this.m_anJointRuedas[CFiltroCamionL3000.R_RR] = nJoint;
	}
	
	//***********************************************************************
	public override bool HayFiltroJoint(uint uJoint)
	{
		// The body is tested first, so an id shared with a wheel is treated as the body.
		if(uJoint == this.m_nJointCarroceria)
		{
			return(this.m_fSuspInclinacion != 0f 
				|| this.m_fSuspTorcida != 0f 
				|| this.m_fPlataforma != 0f
				|| this.m_fAngulo != 0f);
		}
		
		// Averiguar a qué rueda le corresponde
		uint uRueda = 1000;
		
		// 1000 marks a joint that is not a wheel.
		for(uint u = 0; u < 4; u++)
		{
			if(this.m_anJointRuedas[u] == uJoint)
			{
				uRueda = u;
				break;
			}
		}
		
		if(uRueda == 1000)
		{
			return(false);
		}
		
		// A wheel is filtered when its own roll or offset is non-zero, or the Z-axis angle is set.
		// A front wheel is also filtered when the steer angle is non-zero.
		return(this.m_aInfoRuedas[uRueda].fAvance != 0f 
			|| this.m_aInfoRuedas[uRueda].fDelta != 0f
			|| this.m_fAngulo != 0f
			|| ((uRueda == CFiltroCamionL3000.R_FR 
				|| uRueda == CFiltroCamionL3000.R_FL) 
				&& this.m_fGiroRuedas != 0f));
	}
	
	//***********************************************************************
	public override bool HayFiltroMaterial(uint uMat)
	{
		// Nunca hay filtro tareador
		return(false);
	}
	
	//***********************************************************************
	public override bool HayAlgunFiltroMaterial()
	{
		// Nunca hay filtro tareador
		return(false);
	}
	
	//***********************************************************************
	public void SetAvanceRuedas(float fAngle)
	{
		// Chained assignment gives all four wheels the same roll. The per-wheel setters below can
		// then make them differ.
		this.m_aInfoRuedas[CFiltroCamionL3000.R_FL].fAvance 
			= this.m_aInfoRuedas[CFiltroCamionL3000.R_FR].fAvance 
			= this.m_aInfoRuedas[CFiltroCamionL3000.R_RL].fAvance 
			= this.m_aInfoRuedas[CFiltroCamionL3000.R_RR].fAvance 
			= fAngle;
	}
	
	//***********************************************************************
	public void SetGiroRuedas(float fAngle)
	{
		// Only slots R_FR and R_FL use this angle.
		this.m_fGiroRuedas = fAngle;
	}
	
	//***********************************************************************
	public void SetAvanceRuedaFL(float fAngle)
	{
		this.m_aInfoRuedas[CFiltroCamionL3000.R_FL].fAvance = fAngle;
	}
	
	//***********************************************************************
	public void SetAvanceRuedaFR(float fAngle)
	{
		this.m_aInfoRuedas[CFiltroCamionL3000.R_FR].fAvance = fAngle;
	}
	
	//***********************************************************************
	public void SetAvanceRuedaRL(float fAngle)
	{
		this.m_aInfoRuedas[CFiltroCamionL3000.R_RL].fAvance = fAngle;
	}
	
	//***********************************************************************
	public void SetAvanceRuedaRR(float fAngle)
	{
		this.m_aInfoRuedas[CFiltroCamionL3000.R_RR].fAvance = fAngle;
	}
	
	//***********************************************************************
	public void SetDeltaRuedaFL(float fDelta)
	{
		// Vertical offset of one wheel, written to its Z translation.
		this.m_aInfoRuedas[CFiltroCamionL3000.R_FL].fDelta = fDelta;
	}
	
	//***********************************************************************
	public void SetDeltaRuedaFR(float fDelta)
	{
		this.m_aInfoRuedas[CFiltroCamionL3000.R_FR].fDelta = fDelta;
	}
	
	//***********************************************************************
	public void SetDeltaRuedaRL(float fDelta)
	{
		this.m_aInfoRuedas[CFiltroCamionL3000.R_RL].fDelta = fDelta;
	}
	
	//***********************************************************************
	public void SetDeltaRuedaRR(float fDelta)
	{
		this.m_aInfoRuedas[CFiltroCamionL3000.R_RR].fDelta = fDelta;
	}
	
	//***********************************************************************
	public void SetSuspension(float inc
	,	float torcida)
	{
		this.m_fSuspInclinacion = inc;
		this.m_fSuspTorcida = torcida;
	}
	
	//***********************************************************************
	public void SetPlataforma(float h)
	{
		this.m_fPlataforma = h;
	}
	
	//***********************************************************************
	public void SetEjeGiroEnZ(TVector3 pRefPos)
	{
		// Stores the pivot and sets the flag. QuitaEjeGiroEnZ clears only the flag.
		this.m_v3EjeZ = pRefPos;
		this.m_bGirarSobreEjeZ = true;
	}
	
	//***********************************************************************
	public void SetAnguloEjeGiroEnZ(TAngulo Ang)
	{
		// Stored in radians via TAngulo.GetRadianes. A non-zero value flags the body and every
		// wheel in HayFiltroJoint.
		this.m_fAngulo = Ang.GetRadianes();
	}
	
	//***********************************************************************
	public void QuitaEjeGiroEnZ()
	{
		this.m_bGirarSobreEjeZ = false;
	}
	
	//***********************************************************************
	public override bool GetUnityJointModifier(int aJoint
	,	ref Quaternion aRotation
	,	ref Vector3  aTranslation)
	{
		if(aJoint == this.m_nJointCarroceria)
		{
			// Unlike the six-wheel truck, this body uses Globals.RAD_TO_DEG and does not negate
			// the twist.
			float factor = Globals.RAD_TO_DEG;
			
			aRotation = Quaternion.Euler(
					this.m_fSuspTorcida * factor,
					this.m_fSuspInclinacion * factor, 
					0f
				);
			// The height replaces the body's incoming Z translation.
			aTranslation.z = m_fPlataforma;
		}
		else
		{
			// Averiguar a qué rueda le corresponde
			uint uRueda = 0;
			
			// Linear search for the slot that owns this joint.
			for(uint u = 0; u < 4; u++)
			{
				if(this.m_anJointRuedas[u] == aJoint)
				{
					uRueda = u;
					break;
				}
			}
			
			if(uRueda == CFiltroCamionL3000.R_FR 
				|| uRueda == CFiltroCamionL3000.R_FL)
			{
				// The roll about Y, on the right of the product, applies first and the steer about
				// Z on top, so a steered wheel still rolls about its own axis. Each front wheel
				// uses its own fAvance.
				aRotation = Quaternion.Euler(
						0f,
						0f, 
						-this.m_fGiroRuedas * Globals.RAD_TO_DEG
					) * Quaternion.Euler(
						0f,
						-this.m_aInfoRuedas[uRueda].fAvance * Globals.RAD_TO_DEG, 
						0f
					);
			}
			else
			{
				// Rear wheels only roll about Y.
				aRotation = Quaternion.Euler(
						0,
						-this.m_aInfoRuedas[uRueda].fAvance * Globals.RAD_TO_DEG, 
						0f
					);
			}
			
			// Each wheel's own offset replaces the incoming Z translation.
			aTranslation.z = this.m_aInfoRuedas[uRueda].fDelta;
		}
		
		// Returns false on every path.
		return(false);
	}
}
