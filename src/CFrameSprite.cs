/*
 * Holds a fixed-size array of bitmap references, one per slot; Init discards any previous array
 * and allocates uBitmaps empty slots. GetAngulos and GetNumBitmaps report the same count.
 */
using UnityEngine;

public class CFrameSprite
{
    uint m_uBitmaps;
    CBitmap[] m_papBitmapsSprites;

    public void Init(uint uBitmaps)
    {
        End();
        m_papBitmapsSprites = new CBitmap[uBitmaps];
        m_uBitmaps = uBitmaps;
    }

    public void End()
    {
        if (IsOk())
        {
            m_papBitmapsSprites = null;
            m_uBitmaps = 0;
        }
    }

    public bool IsOk()
    {
        return (m_papBitmapsSprites != null);
    }

    public void SetBitmap(uint uF, CBitmap pBitmap)
    {
        m_papBitmapsSprites[uF] = pBitmap;
    }

    public uint GetNumBitmaps()
    {
        return m_uBitmaps;
    }
    
    public void ResetBitmaps()
    {
        for (uint i = 0; i < m_uBitmaps; ++i)
        {
            m_papBitmapsSprites[i] = null;
        }
    }

    public uint GetAngulos()
    {
        return m_uBitmaps;
    }

    /// <summary>
    /// Null before Init; an index past the count throws.
    /// </summary>
    public CBitmap GetBitmapSprite(uint uF)
    {
        if (m_papBitmapsSprites == null)
            return null;

        return m_papBitmapsSprites[uF];
    }
}
