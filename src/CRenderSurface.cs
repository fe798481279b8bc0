/*
 * Surface that reports the game resolution and fixed format values. IsOk reads false from
 * construction on, because Init does not set the flag and End, which Dispose also calls, clears
 * it. Lock, Unlock and Clear do nothing.
 */
using System;

public class CRenderSurface
{
    private bool m_bOk;
    private GE_TColorSpaceInfo m_colorSpace = new GE_TColorSpaceInfo();

    public CRenderSurface() { m_bOk = false; }

    public virtual void Dispose() { End(); }

    public void End() { m_bOk = false; }

    public bool IsOk() => m_bOk;

    public UInt32 GetWidth() => (uint)Globals.GAME_RESOLUTION_X;
    public UInt32 GetHeight() => (uint)Globals.GAME_RESOLUTION_Y;
    /// <summary>
    /// Returns 16.
    /// </summary>
    public UInt32 GetBytesPerPixel() => 2 * 8;
    public UInt32 GetNumLocks() => 0;
    public bool IsLocked() => false;
    public GE_TColorSpaceInfo GetColorSpace() => m_colorSpace;

    /// <summary>
    /// Returns 0 for any channels, so CRenderContext.MakeColor yields 0 too.
    /// </summary>
    public uint MakeColor(byte r, byte g, byte b) => 0;

    public bool IsCompatible(CRenderSurface pOther) => true;

    public int Lock(GE_TSurfaceAccessInfo pAcceso) => 0;
    public void Unlock(GE_TSurfaceAccessInfo pAcceso) { }
    public void Clear(uint r, uint g, uint b) { }

    /// <summary>
    /// Returns 0 but leaves m_bOk false.
    /// </summary>
    public int Init() => 0;
}
