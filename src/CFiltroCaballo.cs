//-------------------------------------------------------------------------
// CFiltroCaballo::
//-------------------------------------------------------------------------
// INFORMACION ROTACIONAL
// No hay informacion rotacional en este modelo
//-------------------------------------------------------------------------
public class CFiltroCaballo : CFiltroInfoRotacional
{
	/// <summary>
	/// Root joint id. It is 0 until SetJointRaiz is called.
	/// </summary>
	private uint m_nJointRaiz;
	
	//***********************************************************************
	public CFiltroCaballo()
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
		// returns false without touching the rotation or translation.
		return(false);
	}
	
	//***********************************************************************
	public override bool HayAlgunFiltroMaterial()
	{
		// Agrees with HayFiltroMaterial: this model has no material filter.
		return(false);
	}
}
