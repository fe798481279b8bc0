/*
 * Poses a crocodile model. The root joint turns about Y to face a direction, and the chest, neck
 * and four tail joints each twist about Z by their own angle. The SetJoint methods assign the
 * joint id for each role, and SetInclinacion and SetTorsion store the angles.
 * GetUnityJointModifier picks the first role whose id equals the joint and writes that one
 * rotation. HayFiltroJoint returns false for every joint, even when angles are set.
 */
using UnityEngine;

//-------------------------------------------------------------------------
// CFiltroCocodrilo::
//-------------------------------------------------------------------------
// INFORMACION ROTACIONAL
// Gira sobre sí mismo para mirar en la dirección fijada y tuerce pecho,
// cuello y cola sobre su propio eje.
//-------------------------------------------------------------------------
public class CFiltroCocodrilo : CFiltroInfoRotacional
{
	private float m_fInclinacion;
	private float m_fTorsionPecho;
	private float m_fTorsionCuello;
	private float m_fTorsionCola1;
	private float m_fTorsionCola2;
	private float m_fTorsionCola3;
	private float m_fTorsionCola4;
	/// <summary>
	/// Joint ids are not set in the constructor, so all start at 0. Until the setters give distinct
	/// ids, the root branch, tested first, claims joint 0.
	/// </summary>
	private uint m_nJointRaiz;
	private uint m_nJointCola1;
	private uint m_nJointCola2;
	private uint m_nJointCola3;
	private uint m_nJointCola4;
	private uint m_nJointPecho;
	private uint m_nJointCuello;
	
	//***********************************************************************
	public CFiltroCocodrilo()
	{
		// Angles start at zero, so every role gets the identity rotation.
		this.m_fInclinacion = 0f;
		this.m_fTorsionPecho = 0f;
		this.m_fTorsionCuello = 0f;
		this.m_fTorsionCola1 = 0f;
		this.m_fTorsionCola2 = 0f;
		this.m_fTorsionCola3 = 0f;
		this.m_fTorsionCola4 = 0f;
	}
	
	//***********************************************************************
	public void SetJointRaiz(uint nJoint)
	{
		this.m_nJointRaiz = nJoint;
	}
	
	//***********************************************************************
	public void SetJointCola1(uint nJoint)
	{
		this.m_nJointCola1 = nJoint;
	}
	
	//***********************************************************************
	public void SetJointCola2(uint nJoint)
	{
		this.m_nJointCola2 = nJoint;
	}
	
	//***********************************************************************
	public void SetJointCola3(uint nJoint)
	{
		this.m_nJointCola3 = nJoint;
	}
	
	//***********************************************************************
	public void SetJointCola4(uint nJoint)
	{
		this.m_nJointCola4 = nJoint;
	}
	
	//***********************************************************************
	public void SetJointPecho(uint nJoint)
	{
		this.m_nJointPecho = nJoint;
	}
	
	//***********************************************************************
	public void SetJointCuello(uint nJoint)
	{
		this.m_nJointCuello = nJoint;
	}
	
	//***********************************************************************
	public override bool HayFiltroJoint(uint uJoint)
	{
		// Reports no joint as filtered, whatever angles are stored.
		return(false);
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
	public void SetInclinacion(float fAngle)
	{
		this.m_fInclinacion = fAngle;
	}
	
	//***********************************************************************
	public void SetTorsion(float fPecho
		, float fCuello
		, float fCola1
		, float fCola2
		, float fCola3
		, float fCola4
		)
	{
		// All six twist angles are replaced together, so passing 0 for a part clears its twist.
		this.m_fTorsionPecho = fPecho;
		this.m_fTorsionCuello = fCuello;
		this.m_fTorsionCola1 = fCola1;
		this.m_fTorsionCola2 = fCola2;
		this.m_fTorsionCola3 = fCola3;
		this.m_fTorsionCola4 = fCola4;
	}
	
	//***********************************************************************
	public override bool GetUnityJointModifier(int aJoint
		, ref Quaternion aRotation
		, ref Vector3  aTranslation)
	{
		// Shared conversion factor, because Quaternion.Euler takes degrees.
		float factor = Globals.RAD_TO_DEG;
		
		// Order matters: root, neck, chest, then tails 1 to 4. The first role whose id matches
		// wins.
		if(aJoint == this.m_nJointRaiz)
		{
			// The root only yaws, about Y.
			aRotation = Quaternion.Euler(
					0,
					this.m_fInclinacion * factor, 
					0f
				);
		}
		else if(aJoint == this.m_nJointCuello)
		{
			// Twists go about Z, the joint's own axis.
			aRotation = Quaternion.Euler(
					0f,
					0f, 
					this.m_fTorsionCuello*factor
				);
		}
		else if(aJoint == this.m_nJointPecho)
		{
			aRotation = Quaternion.Euler(
					0f,
					0f, 
					this.m_fTorsionPecho * factor
				);
		}
		else if(aJoint == this.m_nJointCola1)
		{			
			// Each tail segment twists by its own angle, so a bending tail needs four separate
			// values.
			aRotation = Quaternion.Euler(
					0,
					0, 
					this.m_fTorsionCola1 * factor
				);
		}
		else if(aJoint == this.m_nJointCola2)
		{
			aRotation = Quaternion.Euler(
					0,
					0, 
					this.m_fTorsionCola2 * factor
				);
		}
		else if(aJoint == this.m_nJointCola3)
		{
			aRotation = Quaternion.Euler(
					0,
					0, 
					this.m_fTorsionCola3 * factor
				);
		}
		else if(aJoint == this.m_nJointCola4)
		{
			aRotation = Quaternion.Euler(
					0,
					0, 
					this.m_fTorsionCola4 * factor
				);
		}
		
		// Returns false on every path. A joint that matches no role keeps the rotation passed in.
		return(false);
	}
}
