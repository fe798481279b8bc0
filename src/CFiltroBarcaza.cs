/*
 * Rocks the root joint of a barge model. SetSuspension stores tilt and twist, and
 * GetUnityJointModifier turns them into rotations about Y and X on that joint, leaving every other
 * joint alone. HayFiltroJoint flags the root while the tilt, the twist or the SetPlataforma height
 * is non-zero.
 */
using UnityEngine;

//-------------------------------------------------------------------------
// CFiltroBarcaza::
//-------------------------------------------------------------------------
// INFORMACION ROTACIONAL
// - Hace que la carroceria se mueva como si una suspension del vehículo
//   le hiciera basculear
//-------------------------------------------------------------------------
public class CFiltroBarcaza : CFiltroInfoRotacional
{
	private float m_fSuspInclinacion;
	private float m_fSuspTorcida;
	private float m_fPlataforma;
	private uint m_nJointRaiz;
	
	//***********************************************************************
	public CFiltroBarcaza()
	{
		this.m_fSuspInclinacion = 0f;
		this.m_fSuspTorcida = 0f;
		this.m_fPlataforma = 0f;
		// The root defaults to joint 0 until SetJointRaiz runs.
		this.m_nJointRaiz = 0u;
	}
	
	//***********************************************************************
	public void SetJointRaiz(uint nJoint)
	{
		this.m_nJointRaiz = nJoint;
	}
	
	//***********************************************************************
	public override bool HayFiltroJoint(uint uJoint)
	{
		// Only the root joint can be filtered.
		return(uJoint == this.m_nJointRaiz 
			&& (this.m_fSuspInclinacion != 0f 
			|| this.m_fSuspTorcida != 0f 
			|| this.m_fPlataforma != 0f));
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
	public void SetSuspension(float inc, float torcida)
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
	public override bool GetUnityJointModifier(int aJoint
	,	ref Quaternion aRotation
	,	ref Vector3  aTranslation)
	{
		if(aJoint == this.m_nJointRaiz)
		{
			// Twist goes about X and tilt about Y, converted with Globals.RAD_TO_DEG for
			// Quaternion.Euler. The translation is left as passed in.
			aRotation = Quaternion.Euler(
					this.m_fSuspTorcida * Globals.RAD_TO_DEG,
					this.m_fSuspInclinacion * Globals.RAD_TO_DEG, 
					0f
				);
		}
		// Returns false on every path; the output goes through aRotation.
		return(false);
	}
}
