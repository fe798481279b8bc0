/// <summary>
/// Holds an OK flag that Init sets and End clears. Bitmap lookups return one shared bitmap for any
/// name or index, and the index lookups return 0.
/// </summary>
public class CRecursosEfectosEspeciales
{
    public int Init(string pszGrl)
    {
        m_bOk = true;
        return 0;
    }
    public void End()
    {
        m_bOk = false;
    }

    public bool IsOk() => m_bOk;

    /// <summary>
    /// Every name and index give the same instance, so a change made through one lookup shows
    /// through all the others.
    /// </summary>
    public CBitmap GetBitmapByName(string pszName) => m_bitmap;

    public CBitmap GetBitmap(uint n) => m_bitmap;

    public uint GetPaletteIndex(string pszName) => 0;
    public uint GetBitmapIndex(string pszName) => 0;

    public CGraphicsResourceLibrary GetGraphicsResourceLibrary() => m_grl;

    private bool m_bOk;
    private CBitmap m_bitmap = new CBitmap();
    private CGraphicsResourceLibrary m_grl = new CGraphicsResourceLibrary();

    public CRecursosEfectosEspeciales() { m_bOk = false; }
};
