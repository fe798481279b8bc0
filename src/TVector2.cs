[System.Serializable]
public struct TVector2
{
    public float x;  // First component.
    public float y;  // Second component.

    public TVector2(float _x, float _y)
    {
        x = _x;
        y = _y;
    }

    // Default values
    public static readonly TVector2 Zero = new TVector2(0, 0);
    /// <summary>
    /// Sentinel pair; a vector is invalid only when both components match it exactly.
    /// </summary>
    public static readonly TVector2 Invalid = new TVector2(1.0e9f, -1.0e9f);

    // Public Methods

    public void CopyFrom(TVector2 aVec)
    {
        x = aVec.x;
        y = aVec.y;
    }

    // Cast from line 
    public static implicit operator TVector2(TLine2 aLine)
    {
        return new TVector2(aLine.x, aLine.y);
    }

    /// <summary>
    /// Checks if the vector has floats at the
    /// default positions as invalid.
    /// </summary>
    /// <returns>
    /// True if x or y are different to
    /// 1.0e9f = TVector2.Invalid.x, -1.0e9f = TVector2.Invalid.y
    /// </returns>
    public bool IsValid()
    {
       return (x != TVector2.Invalid.x
             || y != TVector2.Invalid.y);
    }
}
