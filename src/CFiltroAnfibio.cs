/*
 * Drives the joint and material changes of a tracked amphibious model: a free rotation of the
 * root, a body tilt, two lids that swing in opposite directions, two track drive joints per side,
 * twelve wheel heights and the UV scroll of the two track materials. Callers first set joint and
 * material ids with the SetJoint and SetMaterial methods. They then feed values through
 * SetGiroArbitrario, SetAvanceCadena, SetAperturaTapa, SetSuspension and the wheel setters.
 * HayFiltroJoint and HayFiltroMaterial report whether an id has a non-zero value.
 * GetUnityJointModifier and AplicarFiltroMaterial turn the same stored values into a Unity
 * rotation, a Z offset or a V scroll.
 */
using System;
using UnityEngine;

//-------------------------------------------------------------------------
// CFiltroAnfibio::
//-------------------------------------------------------------------------
// INFORMACION ROTACIONAL
// - Gira joint RAIZ de forma arbitraria.
// - Jointp TAPA1 Y TAPA2 rotan simetricamente para simular que se abre y cierra una tapa.
// - Desplaza en Z joints RUEDA segun la altura que haya definido por software.
// - Hace que la carroceria se mueva como si una suspension del vehículo
//   le hiciera basculear.
// - Cambian los coeficientes de desplazamiento de texturas de
//   materiales CADENA-L y CADENA-R
//-------------------------------------------------------------------------
public class CFiltroAnfibio : CFiltroInfoRotacional
{
	private const float ANCHO_MUNDO = 10479.585f;
	private const float ESCALA_IMPORTACION = 1f;
	private const float ESCALA_EXPORTACION_MALLA = 0.27682394f;
	private const float ESCALA_EXPORTACION_ABI = 0.27682394f;
	/// <summary>
	/// Radians of drive-joint turn per unit of track advance. An advance of 10 turns each drive
	/// joint on that side by -0.80275655 radians about Y, converted with Globals.RAD_TO_DEG before
	/// Quaternion.Euler.
	/// </summary>
	private const float FACTOR_AVANCE_TRACTORA = 0.080275655f;
	/// <summary>
	/// UV scroll per unit of track advance, before the 4096 multiplier in AplicarFiltroMaterial. An
	/// advance of 1 gives a V offset of 0.043 * 4096 = 176.128.
	/// </summary>
	private const float FACTOR_AVANCE_TEXTURA_CADENA = 0.043f;
	/// <summary>
	/// Wheel slots are split by side. Left wheels use indices 0 to 5 (base R_L) and right wheels
	/// use 6 to 11 (base R_R), which matches the 6 + nRueda offset in the right-side setters.
	/// </summary>
	private const int N_R_LADO = 6;
	private const int R_L = 0;
	private const int R_R = 6;
	private const int N_RUEDAS = 12;
	/// <summary>
	/// Indices into m_anJointTractoras. The left pair is 0 and 2 and the right pair is 1 and 3, and
	/// the query and modifier methods group them that way.
	/// </summary>
	private const int T_FL = 0;
	private const int T_FR = 1;
	private const int T_RL = 2;
	private const int T_RR = 3;
	private const int N_TRACTORAS = 4;
	
	/// <summary>
	/// Root angles about X, Y and Z. GetUnityJointModifier scales them by Globals.RAD_TO_DEG before
	/// handing them to Quaternion.Euler.
	/// </summary>
	private float m_fArbitrarioX;
	private float m_fArbitrarioY;
	private float m_fArbitrarioZ;
	/// <summary>
	/// Track advance per side. The same value turns that side's drive joints about Y and scrolls
	/// that side's track material, so joint and texture motion stay in step.
	/// </summary>
	private float m_fAvanceCadenaL;
	private float m_fAvanceCadenaR;
	/// <summary>
	/// Lid opening as a fraction of PI radians. A value of 0.5 swings lid 0 by minus half of PI
	/// about X and lid 1 by plus half of PI, so the two open symmetrically.
	/// </summary>
	private float m_fAperturaTapa;
	/// <summary>
	/// Body twist goes about X and tilt about Y. m_fPlataforma also makes HayFiltroJoint report the
	/// body joint when it is non-zero.
	/// </summary>
	private float m_fSuspInclinacion;
	private float m_fSuspTorcida;
	private float m_fPlataforma;
	private uint m_nJointRaiz;
	private uint m_nJointCarroceria;
	/// <summary>
	/// Z offset of each wheel, indexed like m_anJointRuedas.
	/// </summary>
	private float[] m_afSuspensionRuedas;
	private uint[] m_anJointTapa;
	private uint[] m_anJointTractoras;
	private uint[] m_anJointRuedas;
	/// <summary>
	/// Both start at uint.MaxValue, so ordinary material ids do not match until SetMaterialCadenaL
	/// or SetMaterialCadenaR runs.
	/// </summary>
	private uint m_nMatCadenaL;
	private uint m_nMatCadenaR;
	
	//***********************************************************************
	public CFiltroAnfibio()
	{
		// Every motion value starts at zero, so a fresh instance reports no joint as filtered.
		// HayAlgunFiltroMaterial still returns true.
		this.m_fArbitrarioX = 0f;
		this.m_fArbitrarioY = 0f;
		this.m_fArbitrarioZ = 0f;
		this.m_fAvanceCadenaL = 0f;
		this.m_fAvanceCadenaR = 0f;
		this.m_fAperturaTapa = 0f;
		this.m_fSuspInclinacion = 0f;
		this.m_fSuspTorcida = 0f;
		this.m_fPlataforma = 0f;
		this.m_nJointRaiz = 0u;
		// Default joint layout: body 13, drive joints 19 to 22 and lids 17 and 18. Any of these
		// can be overridden by the setters below.
		this.m_nJointCarroceria = 13u;
		this.m_afSuspensionRuedas = new float[12];
		this.m_anJointTractoras = new uint[4];
		this.m_anJointTractoras[0] = 19u;
		this.m_anJointTractoras[1] = 20u;
		this.m_anJointTractoras[2] = 21u;
		this.m_anJointTractoras[3] = 22u;
		this.m_anJointRuedas = new uint[12];
		// Left wheels 0 to 5 default to joints 1, 6, 7, 8, 9 and 10. Right wheels 6 to 11 default
		// to joints 2, 3, 4, 5, 11 and 12.
		this.m_anJointRuedas[0] = 1u;
		this.m_anJointRuedas[1] = 6u;
		this.m_anJointRuedas[2] = 7u;
		this.m_anJointRuedas[3] = 8u;
		this.m_anJointRuedas[4] = 9u;
		this.m_anJointRuedas[5] = 10u;
		this.m_anJointRuedas[6] = 2u;
		this.m_anJointRuedas[7] = 3u;
		this.m_anJointRuedas[8] = 4u;
		this.m_anJointRuedas[9] = 5u;
		this.m_anJointRuedas[10] = 11u;
		this.m_anJointRuedas[11] = 12u;
		this.m_anJointTapa = new uint[2];
		this.m_anJointTapa[0] = 17u;
		this.m_anJointTapa[1] = 18u;
		this.m_nMatCadenaR = uint.MaxValue;
		this.m_nMatCadenaL = uint.MaxValue;
	}
	
	//***********************************************************************
	public void SetJointRaiz(uint nJoint)
	{
		this.m_nJointRaiz = nJoint;
	}
	
	//***********************************************************************
	public void SetJointCarroceria(uint nJoint)
	{
		this.m_nJointCarroceria = nJoint;
	}
	
	//***********************************************************************
	public void SetJointTapa(uint nJ1
	,	uint nJ2)	
	{
		this.m_anJointTapa[0] = nJ1;
		this.m_anJointTapa[1] = nJ2;
	}
	
	//***********************************************************************
	public void SetJointRuedaL(uint nRueda
	,	uint nJoint)	
	{
		// nRueda is the 0-based left wheel. Values above 5 write into right-side slots, and values
		// above 11 throw IndexOutOfRangeException.
		this.m_anJointRuedas[(int)nRueda] = nJoint;
	}
	
	//***********************************************************************
	public void SetJointRuedaR(uint nRueda
	,	uint nJoint)	
	{
		// Right wheels are stored after the six left ones, so right wheel 2 lands in slot 8.
		this.m_anJointRuedas[6 + (int)nRueda] = nJoint;
	}
	
	//***********************************************************************
	public void SetJointTractoraFL(uint nJoint)	
	{
		this.m_anJointTractoras[0] = nJoint;
	}
	
	//***********************************************************************
	public void SetJointTractoraFR(uint nJoint)	
	{
		this.m_anJointTractoras[1] = nJoint;
	}
	
	//***********************************************************************
	public void SetJointTractoraRL(uint nJoint)	
	{
		this.m_anJointTractoras[2] = nJoint;
	}
	
	//***********************************************************************
	public void SetJointTractoraRR(uint nJoint)	
	{
		this.m_anJointTractoras[3] = nJoint;
	}
	
	//***********************************************************************
	public void SetMaterialCadenaL(uint nMatCadenaL)	
	{
		this.m_nMatCadenaL = nMatCadenaL;
	}
	
	//***********************************************************************
	public void SetMaterialCadenaR(uint nMatCadenaR)	
	{
		this.m_nMatCadenaR = nMatCadenaR;
	}
	
	//***********************************************************************
	public override bool HayFiltroJoint(uint uJoint)
	{
		// Checks run in a fixed order, so an id assigned to several roles is decided by the first
		// matching branch. The root wins over the body, lids, drive joints and wheels.
		if(uJoint == this.m_nJointRaiz)
		{
			// Rotacion arbitraria
			return(this.m_fArbitrarioX != 0f 
				|| this.m_fArbitrarioY != 0f 
				|| this.m_fArbitrarioZ != 0f);
		}
		else if(uJoint == this.m_nJointCarroceria)
		{
			// Inclinación por suspensión
			return(this.m_fSuspInclinacion != 0f 
				|| this.m_fSuspTorcida != 0f 
				|| this.m_fPlataforma != 0f);
		}
		else if(uJoint == this.m_anJointTapa[0] || uJoint == this.m_anJointTapa[1])
		{
			// Apertura de las dos tapas
			return(this.m_fAperturaTapa != 0f);
		}
		else if(uJoint == this.m_anJointTractoras[0] || uJoint == this.m_anJointTractoras[2])
		{
			// Tractoras izquierdas
			return(this.m_fAvanceCadenaL != 0f);
		}
		else if(uJoint == this.m_anJointTractoras[1] || uJoint == this.m_anJointTractoras[3])
		{
			// Tractoras derechas
			return(this.m_fAvanceCadenaR != 0f);
		}
		else
		{
			// Averiguar a qué rueda le corresponde
			uint uRueda = 1000;
			
			// Linear search over the twelve wheel slots. 1000 is a sentinel outside 0..11 meaning
			// no wheel uses this joint.
			for(uint u = 0; u < 12; u++)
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
			
			// Suspensión de ruedas
			return(this.m_afSuspensionRuedas[uRueda] != 0f);
		}
	}
	
	//***********************************************************************
	public override bool HayFiltroMaterial(uint uMat)
	{
		// A material is filtered only while it is a track material and that side's advance is
		// non-zero.
		return((uMat == this.m_nMatCadenaL && this.m_fAvanceCadenaL != 0f) 
			|| (uMat == this.m_nMatCadenaR && this.m_fAvanceCadenaR != 0f));
	}
	
	//***********************************************************************
	public override bool HayAlgunFiltroMaterial()
	{
		// Siempre hay posibilidad de que cambien
		return(true);
	}
	
	//***********************************************************************
	public override void AplicarFiltroMaterial(uint uMat
	,	ref float pfDeltaX
	,	ref float pfDeltaY)
	{
		// U never scrolls; only V moves.
		pfDeltaX = 0f;
		
		// Any id other than the left track id takes the right track's value.
		if(uMat == this.m_nMatCadenaL)
		{
			// With an advance of 2 the V offset is 2 * 0.043 * 4096 = 352.256.
			pfDeltaY = this.m_fAvanceCadenaL
				* CFiltroAnfibio.FACTOR_AVANCE_TEXTURA_CADENA
				* 4096f;
		}
		else
		{
			pfDeltaY = this.m_fAvanceCadenaR
				* CFiltroAnfibio.FACTOR_AVANCE_TEXTURA_CADENA
				* 4096f;
		}
	}
	
	//***********************************************************************
	public void SetGiroArbitrario(float fX, float fY, float fZ)
	{
		// All three root angles are replaced together. Any non-zero one makes HayFiltroJoint
		// report the root joint.
		this.m_fArbitrarioX = fX;
		this.m_fArbitrarioY = fY;
		this.m_fArbitrarioZ = fZ;
	}
	
	//***********************************************************************
	public void SetAvanceCadenaL(float fAvance)
	{
		this.m_fAvanceCadenaL = fAvance;
	}
	
	//***********************************************************************
	public void SetAvanceCadenaR(float fAvance)
	{
		this.m_fAvanceCadenaR = fAvance;
	}
	
	//***********************************************************************
	public void SetAperturaTapa(float fAngle)
	{
		this.m_fAperturaTapa = fAngle;
	}
	
	//***********************************************************************
	public void SetSuspensionRuedaL(uint nRueda
	,	float fAltura)
	{
		// Left wheel nRueda maps straight to slot nRueda.
		this.m_afSuspensionRuedas[nRueda] = fAltura;
	}
	
	//***********************************************************************
	public void SetSuspensionRuedaR(uint nRueda
	,	float fAltura)
	{
		// Right wheel nRueda goes to slot 6 + nRueda, matching SetJointRuedaR.
		this.m_afSuspensionRuedas[6 + nRueda] = fAltura;
	}
	
	//***********************************************************************
	public void SetSuspension(float inc
	,	float torcida)
	{
		// Both values are read for the body joint: inc as the rotation about Y and torcida as the
		// rotation about X.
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
		// aJoint is an int compared with uint fields, so both sides widen to long. A negative
		// aJoint therefore never equals any stored id.
		if(aJoint == this.m_nJointRaiz)
		{
			// Quaternion.Euler takes degrees, hence the Globals.RAD_TO_DEG scaling of each stored
			// angle.
			aRotation = Quaternion.Euler(
					this.m_fArbitrarioX * Globals.RAD_TO_DEG,
					this.m_fArbitrarioY * Globals.RAD_TO_DEG, 
					this.m_fArbitrarioZ * Globals.RAD_TO_DEG
				);
		}
		else if (aJoint == this.m_nJointCarroceria)
		{
			// Body branch: twist about X, tilt about Y, and no Z rotation.
			aRotation = Quaternion.Euler(
					this.m_fSuspTorcida * Globals.RAD_TO_DEG,
					this.m_fSuspInclinacion * Globals.RAD_TO_DEG, 
					0f
				);
		}
		else if (aJoint == this.m_anJointTapa[0])
		{
			// Tapa dequalenex
			aRotation = Quaternion.Euler(
					-this.m_fAperturaTapa * (float)Math.PI * Globals.RAD_TO_DEG,
					0f, 
					0f
				);
		}
		else if (aJoint == this.m_anJointTapa[1])
		{
			// Tapa trasera
			aRotation = Quaternion.Euler(
					this.m_fAperturaTapa * (float)Math.PI * Globals.RAD_TO_DEG,
					0f, 
					0f
				);
		}
		else if(aJoint == this.m_anJointTractoras[0] || aJoint == this.m_anJointTractoras[2])
		{
			// Tractoras izquierdas
			aRotation = Quaternion.Euler(
					0f,
					-this.m_fAvanceCadenaL * CFiltroAnfibio.FACTOR_AVANCE_TRACTORA * Globals.RAD_TO_DEG,
					0f
				);
		}
		else if(aJoint == this.m_anJointTractoras[1] || aJoint == this.m_anJointTractoras[3])
		{
			// Tractoras derechas
			aRotation = Quaternion.Euler(
					0f,
					-this.m_fAvanceCadenaR * CFiltroAnfibio.FACTOR_AVANCE_TRACTORA * Globals.RAD_TO_DEG,
					0f
				);
		}
		else
		{
			// Averiguar a qué rueda le corresponde
			uint uRueda = 0;
			
			// Finds the wheel slot for the joint in the same twelve-entry table that
			// HayFiltroJoint searches.
			for(uint u = 0; u < 12; u++)
			{
				if(this.m_anJointRuedas[u] == aJoint)
				{
					uRueda = u;
					break;
				}
			}
			
			// Wheels only move vertically. The stored height replaces the Z of the incoming
			// translation, leaving X, Y and the rotation as passed in.
			aTranslation.z = this.m_afSuspensionRuedas[(int)uRueda];
		}
		
		// Returns false on every path; the results leave only through the ref parameters.
		return(false);
	}
}
