/*
 * Slides the two doors of a lift model apart. SetAperturaPuertas stores one offset, and
 * GetUnityJointModifier writes it as +Y translation on the right door and -Y on the left, so an
 * offset of 0.3 puts them 0.6 apart. Door joint ids start at uint.MaxValue and must be set before
 * any joint can match.
 */
using UnityEngine;

//-------------------------------------------------------------------------
// CFiltroAscensor::
//-------------------------------------------------------------------------
// INFORMACION ROTACIONAL
// - Las dos puertas se desplazan en sentido opuesto para abrirse
//-------------------------------------------------------------------------
public class CFiltroAscensor : CFiltroInfoRotacional
{
	private float m_fApertura;
	private uint m_nJointAscensor;
	private uint m_nJointPuertaDer;
	private uint m_nJointPuertaIz;
	
	//***********************************************************************
	public CFiltroAscensor()
	{
		this.m_fApertura = 0f;
		// uint.MaxValue never equals an int joint passed to GetUnityJointModifier, because that
		// comparison widens both sides to long.
		this.m_nJointAscensor = uint.MaxValue;
		this.m_nJointPuertaDer = uint.MaxValue;
		this.m_nJointPuertaIz = uint.MaxValue;
	}
	
	//***********************************************************************
	public void SetJointAscensor(uint nJoint)
	{
		this.m_nJointAscensor = nJoint;
	}
	
	//***********************************************************************
	public void SetJointPuertaDer(uint nJoint)
	{
		this.m_nJointPuertaDer = nJoint;
	}
	
	//***********************************************************************
	public void SetJointPuertaIz(uint nJoint)
	{
		this.m_nJointPuertaIz = nJoint;
	}
	
	//***********************************************************************
	public override bool HayFiltroJoint(uint uJoint)
	{
		// Only the two door joints report a filter, and only while the offset is non-zero.
		return((uJoint == this.m_nJointPuertaDer || uJoint == this.m_nJointPuertaIz)
			&& this.m_fApertura != 0f);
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
	public void SetAperturaPuertas(float fOffsetApertura)
	{
		// The sign is kept: a negative offset swaps the direction in which each door moves.
		this.m_fApertura = fOffsetApertura;
	}
	
	//***********************************************************************
	public override bool GetUnityJointModifier(int aJoint
	,	ref Quaternion aRotation
	,	ref Vector3  aTranslation)
	{
		if(aJoint == this.m_nJointPuertaDer)
		{
			// Only Y is overwritten; the rotation and the other translation axes pass through
			// unchanged.
			aTranslation.y = this.m_fApertura;
		}
		else if(aJoint == this.m_nJointPuertaIz)
		{
			aTranslation.y = -this.m_fApertura;
		}
		
		// Returns false on every path; the results go out through the ref parameters.
		return(false);
	}
}
