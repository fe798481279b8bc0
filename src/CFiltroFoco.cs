/*
 * Aims a light by turning one joint about Y. SetInclinacionFoco stores the angle, HayFiltroJoint
 * flags that joint while the angle is non-zero, and GetUnityJointModifier writes the rotation,
 * leaving every other joint unchanged.
 */
using UnityEngine;

//-------------------------------------------------------------------------
// CFiltroFoco::
//-------------------------------------------------------------------------
// INFORMACION ROTACIONAL
// - Gira sobre sí mismo para mirar en la dirección dada.
//-------------------------------------------------------------------------
public class CFiltroFoco : CFiltroInfoRotacional
{
	private float m_fInclinacion;
	/// <summary>
	/// Not set in the constructor, so it is 0 until SetJointFoco runs.
	/// </summary>
	private uint m_nJointFoco;
	
	//***********************************************************************
	public CFiltroFoco()
	{
		this.m_fInclinacion = 0f;
	}
	
	//***********************************************************************
	public void SetJointFoco(uint nJoint)
	{
		this.m_nJointFoco = nJoint;
	}
	
	//***********************************************************************
	public override bool HayFiltroJoint(uint uJoint)
	{
		bool bHayFiltro = false;
		
		if(uJoint == this.m_nJointFoco)
		{
			// A zero angle means no change, so the joint is not reported.
			bHayFiltro = (this.m_fInclinacion != 0f);
		}
		
		return bHayFiltro;
	}
	
	//***********************************************************************
	public override bool HayFiltroMaterial(uint uMat)
	{
		return(false);
	}
	
	//***********************************************************************
	public override bool HayAlgunFiltroMaterial()
	{
		return(false);
	}
	
	//***********************************************************************
	public void SetInclinacionFoco(float fAngle)
	{
		this.m_fInclinacion = fAngle;
	}
	
	//***********************************************************************
	public override bool GetUnityJointModifier(int aJoint
	,	ref Quaternion aRotation
	,	ref Vector3  aTranslation)
	{
		if(aJoint == this.m_nJointFoco)
		{
			// The angle is converted with Globals.RAD_TO_DEG for Quaternion.Euler. The translation
			// is left untouched.
			aRotation = Quaternion.Euler(
					0,
					this.m_fInclinacion * Globals.RAD_TO_DEG, 
					0f
				);
		}
		
		// Returns false on every path.
		return(false);
	}
}
