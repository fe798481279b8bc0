/// <summary>
/// Source of a graphics resource library's bitmaps: CGraphicsResourceLibrary.InitFromFactory asks it
/// for the counts, then for each bitmap's info and contents. CGraphicsResourceLoader reads them from
/// a packed resource file. An interface, so the loader's own public virtual methods serve the
/// library's calls.
/// </summary>
public interface CGraphicsResourceFactory
{
    uint GetNumPalettes();
    uint GetNumBitmaps();
    void GetBitmapInfo(uint nBitmap, TBitmapInfo pInfo);
    int GetBitmapContents(uint nBitmap, CBitmap pBitmap);
}
