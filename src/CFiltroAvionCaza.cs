/*
 * Tilts and raises the root joint of an aircraft model as if it rode on a suspension.
 * SetSuspension stores tilt and twist, and SetPlataforma stores a height. HayFiltroJoint flags the
 * root joint while any of these is non-zero. GetUnityJointModifier turns them into an X/Y rotation
 * plus a Z offset on that joint only.
 */
using UnityEngine;

//-------------------------------------------------------------------------
// CFiltroAvionCaza::
//-------------------------------------------------------------------------
// INFORMACION ROTACIONAL
// - Hace que la carroceria se mueva como si una suspension del vehículo
//   le hiciera basculear
//-------------------------------------------------------------------------
public class CFiltroAvionCaza : CFiltroInfoRotacional
{
	private float m_fSuspInclinacion;
	private float m_fSuspTorcida;
	private float m_fPlataforma;
	private uint m_nJointRaiz;
	
	//***********************************************************************
	public CFiltroAvionCaza()
	{
		this.m_fSuspInclinacion = 0f;
		this.m_fSuspTorcida = 0f;
		this.m_fPlataforma = 0f;
		// The root defaults to joint 0 until SetJointRaiz changes it.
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
		// No joint other than the root is ever filtered. Zero tilt, twist and height mean no
		// change.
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
			// Twist goes about X and tilt about Y, each scaled by Globals.RAD_TO_DEG because
			// Quaternion.Euler takes degrees. The Z rotation stays 0.
			aRotation = Quaternion.Euler(
					this.m_fSuspTorcida * Globals.RAD_TO_DEG,
					this.m_fSuspInclinacion * Globals.RAD_TO_DEG, 
					0f
				);
			// The height replaces the root's incoming Z translation.
			aTranslation.z = this.m_fPlataforma;
		}
		// Returns false on every path.
		return(false);
	}
}
