//-------------------------------------------------------------------------
// CFiltroElefante::
//-------------------------------------------------------------------------
// INFORMACION ROTACIONAL
// No hay informcion rotacional en este modelo.
//-------------------------------------------------------------------------
public class CFiltroElefante : CFiltroInfoRotacional
{
	/// <summary>
	/// Root joint id. It is 0 until SetJointRaiz is called.
	/// </summary>
	private uint m_nJointRaiz;
	
	//***********************************************************************
	public CFiltroElefante()
	{
		this.m_nJointRaiz = 0;
	}
	
	//***********************************************************************
	public void SetJointRaiz(uint nJoint)
	{
		this.m_nJointRaiz = nJoint;
	}
	
	//***********************************************************************
	public override bool HayFiltroJoint(uint uJoint)
	{
		// No joint is ever filtered, whatever id is passed.
		return(false);
	}
	
	//***********************************************************************
	public override bool HayFiltroMaterial(uint uMat)
	{
		// No material is filtered. GetUnityJointModifier is not overridden, so the base version
		// returns false and leaves the rotation and translation as passed.
		return(false);
	}
	
	//***********************************************************************
	public override bool HayAlgunFiltroMaterial()
	{
		// Agrees with HayFiltroMaterial: this model has no material filter.
		return(false);
	}
}
