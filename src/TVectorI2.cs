using System;

[Serializable]
public struct TVectorI2
{
    public int x;
    public int y;

    public TVectorI2(int _x, int _y)
    {
        x = _x;
        y = _y;
    }

    // Default values
    public static readonly TVectorI2 Zero = new TVectorI2(0, 0);
    /// <summary>
    /// Sentinel pair chosen to be unlikely as real coordinates; IsValid compares against it.
    /// </summary>
    public static readonly TVectorI2 Invalid = new TVectorI2(195935169, -195935170);


    // Check invalid

    /// <summary>
    /// Checks if the vector has ints at the
    /// default positions as invalid.
    /// </summary>
    /// <returns>
    /// True if x or y are different to
    /// 195935169 = TVectorI2.Invalid.x, -195935170 = TVectorI2.Invalid.y
    /// </returns>
    public bool IsValid()
    {
        // Invalid only when both components equal the sentinel.
        return (x != TVectorI2.Invalid.x
            || y != TVectorI2.Invalid.y);
    }

    public void CopyFrom(TVectorI2 aVec)
    {
        x = aVec.x;
        y = aVec.y;
    }
}
