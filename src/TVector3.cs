using UnityEngine;

[System.Serializable]
public struct TVector3
{
	public float x;		// First component.
	public float y;		// Second component.
	public float z;		// Third component.

	public TVector3(float _x, float _y, float _z)
	{
		x = _x;
		y = _y;
		z = _z;
	}

	// Default values
	public static readonly TVector3 Zero = new TVector3(0, 0, 0);

	/// <summary>
	/// Sentinel for "no value"; valid only while nothing legitimately holds exactly these
	/// coordinates.
	/// </summary>
	public static readonly TVector3 Invalid = new TVector3(1.0e9f, -1.0e9f, 1.0e9f);

	// Public Methods

	public void Set(float _x, float _y, float _z)
	{
		x = _x;
		y = _y;
		z = _z;
	}

	public void CopyFrom(TVector3 aVec)
	{
		x = aVec.x;
		y = aVec.y;
		z = aVec.z;
	}

	// Cast one into another
	public static implicit operator TVector3(TPlane3 aPlane)
	{
		return new TVector3(aPlane.x, aPlane.y, aPlane.z);
	}

	/// <summary>
	/// Checks if the vector has floats at the
	/// default positions as invalid.
	/// </summary>
	/// <returns>
	/// True if x, y or z are different to
	/// 1.0e9f = TVector3.Invalid.x, -1.0e9f = TVector3.Invalid.y, 1.0e9f = TVector3.Invalid.z 
	/// </returns>
	public bool IsValid()
	{
		// One differing component is enough to count as valid.
		return (x != TVector3.Invalid.x 
		     || y != TVector3.Invalid.y 
		     || z != TVector3.Invalid.z);
	}
}
