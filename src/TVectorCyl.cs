using System;

[Serializable]
public struct TVectorCyl
{
	/// <summary>
	/// Ang is copied by assignment; sharing depends on whether TAngulo is a value type.
	/// </summary>
	public TAngulo Ang;       // Angle on base plane.
	public float Dist;      // Distance from origin to projection on base plane.
	public float Altura;    // Distance from origin to third coordinate.

	// Public Methods
	public void CopyFrom(TVectorCyl aSrc)
	{
		Ang = aSrc.Ang;
		Dist = aSrc.Dist;
		Altura = aSrc.Altura;
	}

}// struct TVectorCyl
