using System;

public class TDefAnim
{	// Definition of a animation sequence.
	// Flags
	public const uint SEQ_PLAY_BACKWARD = (0X0000);
	/// <summary>
	/// Direction flag: 0 plays backward, 1 forward.
	/// </summary>
	public const uint SEQ_PLAY_FORWARD = (0X0001);

}//TDefAnim

public class TFrame3d
{	// Definition of a frame.
	public CModelo_Objetos3d m_pModelo;
	public TPeticionSecuencia_Objetos3d m_pPeticion = new TPeticionSecuencia_Objetos3d();
	public CControladorAnimacion3d m_pAnimator;

	// Public Methods
	public void CopyFrom(TFrame3d aSrc)
	{
		m_pModelo = aSrc.m_pModelo;
		m_pPeticion = aSrc.m_pPeticion;

		m_pAnimator = aSrc.m_pAnimator;
	}

}//TFrame3d
