using Unity.Mathematics;
using UnityEngine;

/// <summary>
/// Reads a packed bitmap resource library: the file header, then the bitmap chunk headers, then the
/// palette chunk headers, in that order. The pixel data offset is recorded after them.
/// </summary>
public class CGraphicsResourceLoader : CGraphicsResourceFactory
{
    /// <summary>
    /// When set, End closes the file because this loader opened it through Init(string). A file
    /// handed in through Init(CFichero) stays open for the caller to close.
    /// </summary>
    private const uint F_OWNFILE = 0x00000001;      // ¿El fichero lo debo cerrar yo? (si me llegó por un Init(CFichero*) mplícito el cliente es el encargado...)

    private CFichero m_pFichero;
    private uint m_dataOffset;
    private uint m_flags;

    TGFRL_LibHeader_v100 m_Header = new TGFRL_LibHeader_v100();
    private TGFRL_BitmapChunkHeader_v100[] m_paBitmapHeaders;
    private TGFRL_PalChunkHeader_v100[] m_paPalHeaders;

    public CGraphicsResourceLoader()
    {
        m_pFichero = null;
    }
    public int Init(string pszFilename)
    {
        // Releases any earlier file first, so a loader can be initialised again without leaking
        // the old one.
        End();

        CFichero pFichero;
        pFichero = Globals.g_pSistemaFicheros.Open(pszFilename, CSistemaFicheros.TTipoOpen.READ, true);
        int result = Init(pFichero);
        // Ownership is only claimed on success. Init(CFichero) clears m_flags, so the flag has to
        // be set after that call returns.
        if (result == Base.RET_OK)
        {
            m_flags |= F_OWNFILE; // El fichero lo has creado tu, tienes que destruirlo tu
        }
        else
        {
            // On failure this method opened the file and nobody else holds it, so it closes it
            // here.
            Globals.g_pSistemaFicheros.Close(pFichero);
        }
        return result;
    }
    //-----------------------------------------------------------------------------
    //Name: CGraphicsResourceLoader::Init/1
    //Description: Inicializa el loader mirando en un archivo ya abierto. Por lo
    //      tanto, el archivo se debe cerrar por cuenta del usiario
    //Parameters:
    //---  pFile: archivo de abierto de la libreria de recursos
    //Return Value: 0 = _ok
    //-----------------------------------------------------------------------------
    public int Init(CFichero pFile)
    {
        // End only clears state while a file is held. Init is therefore the one place that resets
        // m_flags for a file the caller keeps.
        End();

        // A null file leaves the loader not initialised, and IsOk stays false.
        if (pFile == null)
        {
            return Base.RET_FAIL;
        }

        m_pFichero = pFile;

        //Inicializar a NULL los punteros que indican que no han sido leidas las cabeceras
        m_paBitmapHeaders = null;
        m_paPalHeaders = null;

        m_flags = 0;

        int dataSize;

        dataSize = TGFRL_LibHeader_v100.SizeOf();
        // The buffer is sized for the main header. The chunk reads below ask GetAddr for larger
        // sizes through the same buffer.
        ByteBufferParser buffer = new ByteBufferParser(dataSize);
        m_pFichero.Read(buffer.m_buffer.GetAddr(dataSize), dataSize);
        m_Header.Read(buffer);

        // Zero entries leave the header array null. GetBitmapInfo and GetPaletteInfo then have
        // nothing to index.
        if (m_Header.uNumBitmapEntries > 0)
        {
            // The header count is trusted as is. For example, 10 entries read 10 * SizeOf() bytes
            // straight after the main header.
            dataSize = TGFRL_BitmapChunkHeader_v100.SizeOf() * (int)m_Header.uNumBitmapEntries;
            m_pFichero.Read(buffer.m_buffer.GetAddr(dataSize), dataSize);
            // Parsing restarts at offset 0 because each chunk read reuses the start of the same
            // buffer.
            buffer.SetCursor(0);
            m_paBitmapHeaders = Arrays.NewArray<TGFRL_BitmapChunkHeader_v100>(m_Header.uNumBitmapEntries);
            for (uint curItem = 0; curItem < m_Header.uNumBitmapEntries; curItem++)
            {
                m_paBitmapHeaders[curItem].Read(buffer);
            }
        }

        // Palette headers come after all bitmap headers in the file, so this block has to stay
        // after the bitmap block.
        if (m_Header.uNumPalEntries > 0)
        {
            dataSize = TGFRL_PalChunkHeader_v100.SizeOf() * (int)m_Header.uNumPalEntries;
            m_pFichero.Read(buffer.m_buffer.GetAddr(dataSize), dataSize);
            buffer.SetCursor(0);
            m_paPalHeaders = Arrays.NewArray<TGFRL_PalChunkHeader_v100>(m_Header.uNumPalEntries);
            for (uint curItem = 0; curItem < m_Header.uNumPalEntries; curItem++)
            {
                m_paPalHeaders[curItem].Read(buffer);
            }
        }

        // The file position after all headers marks where the bitmap contents start.
        m_dataOffset = (uint)m_pFichero.Tell();
        return Base.RET_OK;
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicsResourceLoader::End/0
    //Description: Libera los recursos
    //-----------------------------------------------------------------------------
    public void End()
    {
        // Only acts on an initialised loader. A second End, or an End before any Init, does
        // nothing.
        if (IsOk())
        {
            if ((m_flags & F_OWNFILE) != 0)
            {
                Globals.g_pSistemaFicheros.Close(m_pFichero);
            }
            m_pFichero = null;
            m_flags = 0;
            m_paBitmapHeaders = null;
            m_paPalHeaders = null;
        }
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicsResourceLoader::IsOk/0
    //Description: Comprueba si el loader está inicializado
    //-----------------------------------------------------------------------------
    public bool IsOk()
    {
        return (m_pFichero != null);
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicsResourceLoader::GetNumPalettes/0
    //Description: Obtiene el número de paletas
    //-----------------------------------------------------------------------------
    public virtual uint GetNumPalettes()
    {
        return m_Header.uNumPalEntries;
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicsResourceLoader::GetNumBitmaps/0
    //Description: Obtiene el número de bitmaps
    //-----------------------------------------------------------------------------
    public virtual uint GetNumBitmaps()
    {
        return m_Header.uNumBitmapEntries;
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicsResourceLoader::GetPaletteInfo/2
    //Description: Obtiene la información de una paleta
    //Parameters:
    //---  nPalette: número de la paleta
    //---  pInfo: puntero al buffer donde obtener la info
    //-----------------------------------------------------------------------------
    public virtual void GetPaletteInfo(uint nPalette, TPaletteInfo pInfo)
    {
        // nPalette is not range checked. It must be below GetNumPalettes().
        TGFRL_PalChunkHeader_v100 pIPal = m_paPalHeaders[nPalette];

        pInfo.szName = pIPal.sName;
        pInfo.numEntries = pIPal.uNumColors;
        // The base colour is always reported as black, whatever the file holds.
        pInfo.baseColor = TColor.MakeColor(0, 0, 0);
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicsResourceLoader::GetBitmapInfo/2
    //Description: Obtiene la información de un bitmap
    //Parameters:
    //---  nBitmap: número del bitmap
    //---  pInfo: puntero al buffer donde obtener la info
    //-----------------------------------------------------------------------------
    public virtual void GetBitmapInfo(uint nBitmap, TBitmapInfo pInfo)
    {
        // nBitmap must be below GetNumBitmaps().
        TGFRL_BitmapChunkHeader_v100 pIbmp = m_paBitmapHeaders[nBitmap];

        pInfo.szName = pIbmp.sName;
        // A signed palette index is cast to uint, so a negative value becomes a very large index.
        pInfo.nPalette = (uint)(pIbmp.iPal);
        pInfo.flags = pIbmp.uFlags;
        GlobalMembers.SetVector(ref pInfo.size, (int)pIbmp.uSizeX, (int)pIbmp.uSizeY);
        GlobalMembers.SetVector(ref pInfo.hotSpot, pIbmp.iHotX, pIbmp.iHotY);
    }
    //-----------------------------------------------------------------------------
    //Name: CGraphicsResourceLoader::GetBitmapContents/2
    //Description: Obtiene el contenido de un bitmap
    //Parameters:
    //---  nBitmap: número del bitmap
    //---  pBitmap: puntero a la clase CBitmap a rellenar
    //---  pBitmap debe ser derivado (de verdad) de CBitmap!!!!
    //-----------------------------------------------------------------------------
    public virtual int GetBitmapContents(uint nBitmap, CBitmap pBitmap)
    {
        // The header is looked up, but no pixel data is read into pBitmap. This method always
        // reports success.
        TGFRL_BitmapChunkHeader_v100 pIbmp = m_paBitmapHeaders[nBitmap];

        return Base.RET_OK;
    }

}

/// <summary>
/// Palette description filled in by a resource factory.
/// </summary>
public class TPaletteInfo
{
    public uint numEntries;
    public string szName = "";
    public TColor baseColor = new TColor();
}

/// <summary>
/// Per-bitmap description. The low 4 bits of flags hold the bitmap type, and hotSpot is the drawing
/// origin.
/// </summary>
public class TBitmapInfo
{
    public uint nPalette;
    public uint flags;
    public TVectorI2 size;
    public TVectorI2 hotSpot;
    public string szName = "";
}
