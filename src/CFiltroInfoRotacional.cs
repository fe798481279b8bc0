using UnityEngine;

//-------------------------------------------------------------------------
// Clase base para transformar la posición de los objetos que se cargan de
// disco.
//-------------------------------------------------------------------------
public abstract class CFiltroInfoRotacional
{
	/// <summary>
	/// Defaults to true; subclasses may clear it through SetFlagTratarJointRaiz.
	/// </summary>
	private bool m_bTratarJointRaiz;
	
	//***********************************************************************
	// Devuelve si a un joint dado hay que transformarle la posición o no.
	public abstract bool HayFiltroJoint(uint uJoint);
	
	//***********************************************************************
	// Devuelve si a un material dado hay que transformarle los parámetros UV o no.
	public abstract bool HayFiltroMaterial(uint uMat);
	
	//***********************************************************************
	// Devuelve si hay algún material con filtro o no.
	public abstract bool HayAlgunFiltroMaterial();
	
	//***********************************************************************
	// COnstructor
	public CFiltroInfoRotacional()
	{
		// Por defecto se trata el joint raíz.
		this.m_bTratarJointRaiz = true;
	}
	
	//***********************************************************************
	// Devuelve el desplazamiento que hay que aplicarle a un material dado en las coordenadas UV.
	// pfDeltaX : Desplazamiento en U
	// pfDeltaY : Desplazamiento en V
	public virtual void AplicarFiltroMaterial(uint uMat
	,	ref float pfDeltaX
	,	ref float pfDeltaY)
	{
	}
	
	//***********************************************************************
	// Establece si se trata o no la posicion del joint raíz.
	protected virtual void SetFlagTratarJointRaiz(bool bValor)
	{
		// No shown code reads this flag.
		this.m_bTratarJointRaiz = bValor;
	}
	
	//***********************************************************************
	// Devuelve la rotación y desplazamiento asociado a un joint dado.
	// aJoint : Numero de joint
	// aRotation : Rotación asociada.
	// aTranslation : Desplazamiento asociado.
	public virtual bool GetUnityJointModifier(int aJoint
	,	ref Quaternion aRotation
	,	ref Vector3  aTranslation)
	{
		// The default leaves the rotation and translation untouched; it always returns false.
		return(false);
	}
}
