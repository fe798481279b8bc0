using System;

// Line in 2d space
/// <summary>
/// Contains a 2-dimensional line,
/// defined by the equation
///	x*pointX + y*pointY + dist = 0
/// x and y are the line normal, which allways must be normalized
///	</summary>
[Serializable]
public struct TLine2
{
	/// <summary>
	/// Normal must be unit length for dist to be a true distance; nothing here normalizes it.
	/// </summary>
	public float x, y;	// normal to the line.
	public float dist;  // dist from world origin to line.

	// Public Methods
	public void CopyFrom(TLine2 aSrc)
	{
		x = aSrc.x;
		y = aSrc.y;
		dist = aSrc.dist;
	}
}
