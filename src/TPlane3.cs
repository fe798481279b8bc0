using System;
using UnityEngine;

// Plane in 3d space
/// <summary>
/// Contains a 3-dimensional plane,
/// defined by the equation
///	x*pointX + y*pointY + z*pointZ + dist = 0
/// x, y, and z are the plane normal, which allways must be normalized
///	</summary>
[Serializable]
public struct TPlane3
{
	/// <summary>
	/// Normal must be unit length; dist then gives the signed offset of the plane from the origin.
	/// </summary>
	public float x, y, z;	// normal to the plane.
	public float dist;  // dist from world origin to plane.

	/// <summary>
	/// Copies all four terms so the equation stays consistent.
	/// </summary>
	public void CopyFrom(TPlane3 aSrc)
	{
		x = aSrc.x;
		y = aSrc.y;
		z = aSrc.z;
		dist = aSrc.dist;
	}
}
