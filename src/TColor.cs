/*
 * Stores an RGB colour as three bytes, built through MakeColor or copied field by field with
 * CopyFrom.
 */
using System;

[Serializable]
public class TColor
{
    /// <summary>
    /// Byte count of the three channels.
    /// </summary>
    public const int SIZE = 3;

    //%TAM_DATO(3)
    public Byte r;
    public Byte g;
    public Byte b;

    public static TColor MakeColor(Byte r, Byte g, Byte b)
    {
        TColor pResult = new TColor();
        pResult.r = r;
        pResult.g = g;
        pResult.b = b;
        return pResult;
    }

    public void CopyFrom(TColor aSrc)
    {
        r = aSrc.r;
        g = aSrc.g;
        b = aSrc.b;
    }
};
