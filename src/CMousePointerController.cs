/*
 * Keeps a pointer position and a flags word. Only Show and ForgetSavedArea change the flags, and
 * SetPos is the only thing that moves the position. Bitmap, drawing and update calls do nothing,
 * and GetBitmap gives null.
 */
using System;

public class CMousePointerController
{

    /// <summary>
    /// Bits 0, 1 and 8 give the values 1, 2 and 256; Init does not set FLAG_INITIALIZED.
    /// </summary>
    const uint FLAG_INITIALIZED = (1 << 0);
    const uint FLAG_VISIBLE = (1 << 1);
    const uint FLAG_SAVED_SURFACE = (1 << 8);

    protected uint m_flags;
    protected TVectorI2 m_vPos;

    public int Init() { return (0); }
    public void End() { }

    public bool IsOk() => true;
    /// <summary>
    /// IsShown and IsVisible test the same bit and always agree.
    /// </summary>
    public bool IsShown() => (m_flags & FLAG_VISIBLE) != 0;

    public bool IsVisible()
    {
        return ((m_flags & FLAG_VISIBLE) != 0);
    }
    public CBitmap GetBitmap()
    {
        return null;
    }

    /// <summary>
    /// Copies the stored position into the caller's variable; before any SetPos it holds the
    /// default vector.
    /// </summary>
    public void GetPos(ref TVectorI2 vPos)
    {
        vPos = m_vPos;
    }
    public void SetPos(Int32 x, Int32 y)
    {
        GlobalMembers.SetVector(ref m_vPos, x, y);
    }
    public void Show(bool bVisible)
    {
        // Sets or clears only bit 1: with flags at 258, hiding gives 256, and showing again
        // restores 258.
        m_flags = (bVisible) ? (m_flags | FLAG_VISIBLE) : (m_flags & ~(FLAG_VISIBLE));
    }

    public void SetBitmap(CBitmap pBitmap) { }
    public void ForgetSavedArea()
    {
        // Clears bit 8 alone, so visibility is kept.
        m_flags &= ~FLAG_SAVED_SURFACE;
    }

    public void UpdateInBackbuffer(CRenderContext pRC) { }
    public void UpdateInPrimary() { }
    public void SetState(Int32 x, Int32 y, CBitmap pBitmap) { }

    public void Update(object pSurface, TRect rect, bool bToPrimary) { }
    public void RestoreThenDraw(object pSurface, TRect rect, bool bToPrimary, TRect newCursorRect) { }
    public void RestoreAndDrawTogether(object pSurface, TRect rect, TRect newCursorRect) { }


    // public --------------------------------------------------
    public CMousePointerController()
    {
        // Starts with all flags clear, so the pointer is hidden until Show(true).
        m_flags = 0;
    }
}
