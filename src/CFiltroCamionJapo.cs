/*
 * Animates a six-wheeled truck. Every wheel rolls about Y by a shared angle and moves in Z by its
 * own height, and wheels 0 and 3 also steer about Z. The body joint tilts, twists and rises.
 * HayFiltroJoint reports a joint while any value that affects it is non-zero.
 * GetUnityJointModifier builds the rotation and Z offset for the body, or for the wheel found in
 * m_anJointRuedas. SetAnguloEjeGiroEnZ stores an angle that makes HayFiltroJoint report the body
 * and every wheel while it is non-zero.
 */
using UnityEngine;

//-------------------------------------------------------------------------
// CFiltroCamionJapo::
//-------------------------------------------------------------------------
// INFORMACION ROTACIONAL
// - Gira ruedas dequalenexs para simular que el camion gira.
// - Gira ruedas para hacerlas girar como si se moviera hacia delante
// - Hace que la carroceria se mueva como si una suspension del vehículo
//   le hiciera basculear
//-------------------------------------------------------------------------
public class CFiltroCamionJapo : CFiltroInfoRotacional
{
	/// <summary>
	/// Wheel slots that steer. The other four slots only roll and move vertically.
	/// </summary>
	private const int RUEDA_DEQUALENEX_DERECHA = 0;
	private const int RUEDA_DEQUALENEX_IZQUIERDA = 3;
	
	private float m_fAvanceRuedas;
	private float m_fGiroRuedas;
	private float m_fSuspInclinacion;
	private float m_fSuspTorcida;
	private float m_fPlataforma;
	private bool m_bGirarSobreEjeZ;
	private TVector3 m_v3EjeZ;
	private float m_fAngulo;
	private uint m_nJointCarroceria;
	/// <summary>
	/// Z height of each wheel, indexed like m_anJointRuedas.
	/// </summary>
	private float[] fSuspensionRuedas;
	private uint[] m_anJointRuedas;
	
	//***********************************************************************
	public CFiltroCamionJapo()
	{
		this.m_fAvanceRuedas = 0f;
		this.m_fGiroRuedas = 0f;
		this.m_fSuspInclinacion = 0f;
		this.m_fSuspTorcida = 0f;
		this.m_fPlataforma = 0f;
		this.m_nJointCarroceria = 0;
		
		fSuspensionRuedas = new float[6];
		
		this.m_anJointRuedas = new uint[6];
		
		// Default wheel joints are 1 to 6, so slot u uses joint u + 1 until SetJointRueda changes
		// it.
		for(uint u = 0; u < 6; u++)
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
	public void SetJointRueda(uint uRueda, uint nJoint)
	{
		// uRueda must be 0 to 5; larger values throw IndexOutOfRangeException.
		this.m_anJointRuedas[uRueda] = nJoint;
	}
	
	//***********************************************************************
	public override bool HayFiltroJoint(uint uJoint)
	{
		// The body is checked before the wheels, so an id shared by both is treated as the body.
		if(uJoint == this.m_nJointCarroceria)
		{
			return(this.m_fSuspInclinacion != 0f 
				|| this.m_fSuspTorcida != 0f 
				|| this.m_fPlataforma != 0f
				|| this.m_fAngulo != 0f);
		}
		
		// Averiguar a qué rueda le corresponde
		uint uRueda = 1000;
		
		// 1000 is a sentinel outside 0..5 meaning the joint is not a wheel.
		for(uint u = 0; u < 6; u++)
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
		
		// A wheel is filtered when it rolls, has a height, or the Z-axis angle is set. A steering
		// wheel is also filtered when its steer angle is non-zero.
		return(this.m_fAvanceRuedas != 0f 
			|| this.fSuspensionRuedas[uRueda] != 0f
			|| this.m_fAngulo != 0f
			|| ((uRueda == CFiltroCamionJapo.RUEDA_DEQUALENEX_IZQUIERDA 
				|| uRueda == CFiltroCamionJapo.RUEDA_DEQUALENEX_DERECHA) 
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
		this.m_fAvanceRuedas = fAngle;
	}
	
	//***********************************************************************
	public void SetGiroRuedas(float fAngle)
	{
		this.m_fGiroRuedas = fAngle;
	}
	
	//***********************************************************************
	public void SetSuspensionRueda(uint nRueda
	,	float fAltura)
	{
		// nRueda is 0 to 5, in the same slot order as SetJointRueda.
		fSuspensionRuedas[nRueda] = fAltura;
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
		// Keeps the pivot and sets m_bGirarSobreEjeZ. QuitaEjeGiroEnZ clears only the flag and
		// leaves the pivot stored.
		this.m_v3EjeZ = pRefPos;
		this.m_bGirarSobreEjeZ = true;
	}
	
	//***********************************************************************
	public void SetAnguloEjeGiroEnZ(TAngulo Ang)
	{
		// Stored in radians via TAngulo.GetRadianes. A non-zero value makes the body and every
		// wheel report a filter.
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
	,	ref Vector3 aTranslation)
	{
		if(aJoint == this.m_nJointCarroceria)
		{
			// This branch uses a local factor instead of Globals.RAD_TO_DEG. A torsion of 0.1
			// gives -0.5729578 degrees about X, and a tilt of 0.1 gives 0.5729578 degrees about Y.
			float factor = 5.729578f;
			
			aRotation = Quaternion.Euler(
					-this.m_fSuspTorcida * factor,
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
			// Linear search for the wheel slot that owns this joint.
			for(uint u = 0; u < 6; u++)
			{
				if(this.m_anJointRuedas[u] == aJoint)
				{
					uRueda = u;
					break;
				}
			}
			
			// Steering wheels combine two rotations. In Unity's quaternion product the right-hand
			// roll about Y applies first and the steer about Z on top of it, so the roll stays
			// about the wheel's own axis after steering.
			if(uRueda == CFiltroCamionJapo.RUEDA_DEQUALENEX_DERECHA 
				|| uRueda == CFiltroCamionJapo.RUEDA_DEQUALENEX_IZQUIERDA)
			{
				aRotation = Quaternion.Euler(
						0f,
						0f, 
						-this.m_fGiroRuedas * Globals.RAD_TO_DEG
					) * Quaternion.Euler(
						0f,
						-this.m_fAvanceRuedas * Globals.RAD_TO_DEG, 
						0f
					);
			}
			else
			{
				// The other wheels only roll about Y.
				aRotation = Quaternion.Euler(
						0f,
						-this.m_fAvanceRuedas * Globals.RAD_TO_DEG, 
						0f
					);
			}
			
			// The wheel's height replaces the incoming Z translation.
			aTranslation.z = fSuspensionRuedas[uRueda];
		}
		
		// Returns false on every path.
		return(false);
	}
}
