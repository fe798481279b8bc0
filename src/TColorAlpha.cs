/*
 * Stores an RGBA colour as four separate bytes.
 */
using System;

public class TColorAlpha
{
    //%TAM_DATO(4)
    public Byte r;
    public Byte g;
    public Byte b;
    public Byte a;
};
