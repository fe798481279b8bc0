/*
 * Quaternion types: a float one with a shared identity (0,0,0,1) and CopyFrom, and a 16-bit
 * integer one.
 */
using System;

public class TQuaternion
{
    public static readonly TQuaternion c_UnitQuat = new TQuaternion() { x = 0, y = 0, z = 0, w = 1 };

    public float x, y, z, w;

    public void CopyFrom(TQuaternion aSrc) { x = aSrc.x; y = aSrc.y; z = aSrc.z; w = aSrc.w; }
};
public class TQuaternionS
{
    public Int16 x, y, z, w;
};
