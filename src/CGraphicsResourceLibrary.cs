using UnityEngine;

/// <summary>
/// Holds the bitmaps of one library, built either from a Unity prefab or from a packed file through
/// a resource factory.
/// </summary>
public class CGraphicsResourceLibrary
{
    /// <summary>
    /// Names are compared on at most this many characters, the length of the name fields in the
    /// bitmaps.
    /// </summary>
    public const int RESOURCE_NAME_SIZE = 32;

    // GrlPrefab version of this library. It is NULL if it's using the
    // old psg type.
    GrlPrefab m_prefab;

    uint m_nPalettes;
    uint m_nTotalBitmaps;
    /// <summary>
    /// Only the RLE count is ever filled in. The RAW and RLC counts and arrays stay zero or null
    /// after InitFromFactory.
    /// </summary>
    uint m_nRAWBitmaps;
    uint m_nRLEBitmaps;
    uint m_nRLCBitmaps;
    TBitmapInfo[] m_paBitmapInfos;
    CBitmap[] m_papBitmaps;
    CBitmapRAW[] m_paRAWBitmaps;
    CBitmapRLE[] m_paRLEBitmaps;
    CBitmapRLC[] m_paRLCBitmaps;

    ////-----------------------------------------------------------------------------
    //// Name: CGraphicsResourceLibrary::CGraphicsResourceLibrary
    //// Description: Constructor de la librería, inicializa todo a 0s
    ////-----------------------------------------------------------------------------
    public CGraphicsResourceLibrary()
    {
        m_nPalettes = 0;
        m_nTotalBitmaps = 0;
    }

    public void Dispose()
    {
        End();
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicsResourceLibrary::Init/1
    //Description: Inicializa la librería mirando en un fichero
    //Parameters:
    //---  pszFilename: nombre del fichero
    //-----------------------------------------------------------------------------
    public int Init(string pszFilename)
    {
        // A matching prefab is tried first. If it is missing or fails, loading falls back to the
        // packed file of the same name.
        Logging.GrlFile(pszFilename);

        m_prefab = GameToUnity.GetGrlPrefab(pszFilename);

        if (m_prefab != null)
        {
            // InitFromPrefab clears m_prefab when a texture is missing. A library that falls back
            // therefore behaves as a file-based one, and name lookups do not strip extensions.
            if (InitFromPrefab() == Base.RET_OK)
            {
                return Base.RET_OK;
            }

            // fallback.
        }

        // The loader is a local here. Because Init(string) opened the file, the loader owns it.
        CGraphicsResourceLoader loader = new CGraphicsResourceLoader();
        if (loader.Init(pszFilename) != Base.RET_OK) 
        {
            return Base.RET_FAIL;
        }

        return InitFromFactory(loader, pszFilename);
    }
    //-----------------------------------------------------------------------------
    //Name: CGraphicsResourceLibrary::Init/1
    //Description: Inicializa la librería mirando en un fichero YA ABIERTO
    //Parameters:
    //- CFichero* pFile: fichero donde buscar la librería
    //-----------------------------------------------------------------------------
    public int Init(CFichero pFile)
    {
        // Create a loader, use it, and delete it
        CGraphicsResourceLoader loader = new CGraphicsResourceLoader();

        if (loader.Init(pFile) != Base.RET_OK)
        {
            return Base.RET_FAIL;
        }

        // Placeholder resource name, used only for logs because the file name is not known here.
        return InitFromFactory(loader, "Libreria Grafica (DESCONOCIDA");
    }
    //-----------------------------------------------------------------------------
    //Name: CGraphicsResourceLibrary::InitFromFactory/2
    //Description: Inicializa la librería con los datos que una factoría proporciona
    //Parameters:
    //- CGraphicsResourceFactory* pFactory: factoría que genera la gráfica
    //- char* pszFilename: nombre de los recursos (útil para logs de error)
    //-----------------------------------------------------------------------------
    public int InitFromFactory(CGraphicsResourceFactory pFactory, string pszFilename)
    {
        // i walks every bitmap, and j walks only the RLE slots.
        uint i, j;

        // Free the resources (if any)
        End();

        // Empezar la inicialización...
        m_paBitmapInfos = null;
        m_papBitmaps = null;
        m_paRAWBitmaps = null;
        m_paRLEBitmaps = null;
        m_paRLCBitmaps = null;

        m_nTotalBitmaps = pFactory.GetNumBitmaps();
        m_nPalettes = pFactory.GetNumPalettes();

        if (m_nTotalBitmaps > 0)
        {
            m_paBitmapInfos = Arrays.NewArray<TBitmapInfo>(m_nTotalBitmaps);
            m_papBitmaps = Arrays.NewArray<CBitmap>(m_nTotalBitmaps);
            if (m_paBitmapInfos == null || m_papBitmaps == null)
            {
                End();
                return Base.RET_FAIL;
            }
        }
        //Primero, obtener información y contar los bitmaps RLE
        m_nRAWBitmaps = 0;
        m_nRLCBitmaps = 0;
        m_nRLEBitmaps = 0;
        // First pass: gather every info record and count the RLE bitmaps, so the RLE array can be
        // sized before any contents are read.
        for (i = 0; i < m_nTotalBitmaps; i++)
        {
            //Obtener la información del bitmap
            pFactory.GetBitmapInfo(i, m_paBitmapInfos[i]);
            //Observar qué tipo de bitmap es
            uint loTipo = (m_paBitmapInfos[i].flags & 0x0f /* BMP_TYPEMASK*/);
            if (loTipo == CBitmap.FLAG_TYPE_RLE)
            {
                m_nRLEBitmaps++;
            }
        }
        //Crear los contenidos RLE
        if (m_nRLEBitmaps > 0)
        {
            m_paRLEBitmaps = Arrays.NewArray<CBitmapRLE>((int)m_nRLEBitmaps);
            if (m_paRLEBitmaps == null)
            {
                End();
                return Base.RET_FAIL;
            }
        }
        //Asignar cada uno a su lugar en la matriz general y leerlo de la factoría
        j = 0;
        // Second pass: each RLE bitmap takes the next free RLE slot, in file order. Bitmaps of any
        // other type keep the default entry created by NewArray.
        for (i = 0; i < m_nTotalBitmaps; i++)
        {
            uint loTipo = (m_paBitmapInfos[i].flags & 0x0f /* BMP_TYPEMASK*/);
            if (loTipo == CBitmap.FLAG_TYPE_RLE)
            {
                m_papBitmaps[i] = m_paRLEBitmaps[j++];
            }
            // Any content failure undoes the whole library, so there is never a half-loaded
            // result.
            if (pFactory.GetBitmapContents(i, m_papBitmaps[i]) != Base.RET_OK)
            {
                End();
                return Base.RET_FAIL;
            }
        }
        //listo!

        return Base.RET_OK;
    }

    /// <summary>
    /// JPG loading always fails.
    /// </summary>
    public int InitFromJPG(string pszFilename, string pszNameRecurso, string pszPaleta)
    {
        return Base.RET_FAIL;
    }

    ////-----------------------------------------------------------------------------
    //// Name: GraphicsResource_Init_from_prefab()
    //// Description: Uses the prefab as a source for the graphic resources to be used
    ////     with this library.
    ////     Use this to override the library's pointers to bitmaps with asset bundle
    ////     loaded ones.
    //// Parameters:
    //// Return Value: int,
    ////     RET_FAIL_TRAP if the prefab is missing a texture.
    ////-----------------------------------------------------------------------------
    private int InitFromPrefab()
    {
        TBitmapInfo info;

        // End does not touch m_prefab, so the prefab stays the source for the rebuild.
        End();

        // Palettes stay at 0, so IsOk depends only on the number of entries.
        m_nTotalBitmaps = (uint)m_prefab.m_entries.Length;

        if (m_nTotalBitmaps > 0)
        {
            // We'll use the same m_papBitmaps thing, but the values will no longer be a CBitmap,
            // but will be a CBitmapUnityTexture.
            m_paBitmapInfos = new TBitmapInfo[m_nTotalBitmaps];
            m_papBitmaps = new CBitmap[m_nTotalBitmaps];
            for (int i = 0; i < m_prefab.m_entries.Length; ++i)
            {
                CBitmapUnityTexture texture = new CBitmapUnityTexture();
                texture.Init(m_prefab, m_prefab.m_entries[i]);
                m_papBitmaps[i] = texture;

                // Fill out info the same way a CBitmap does it.
                info = new TBitmapInfo();
                // A missing texture stops the load and clears m_prefab, so the caller falls back
                // to the packed file. Entries already built are left in place until that reload.
                if (m_prefab.m_entries[i].m_texture == null)
                {
                    Debug.LogWarning("ERROR: missing texture in " + m_prefab.name);
                    m_prefab = null;
                    return Base.RET_FAIL_TRAP();
                }
                info.szName = m_prefab.m_entries[i].m_texture.name;
                // Prefab bitmaps carry no type flags.
                info.flags = 0;
                GlobalMembers.SetVector(ref info.size, m_prefab.m_entries[i].m_width, m_prefab.m_entries[i].m_height);
                GlobalMembers.SetVector(ref info.hotSpot, m_prefab.m_entries[i].m_originX, m_prefab.m_entries[i].m_originY);

                m_paBitmapInfos[i] = info;
            }
        }
        return Base.RET_OK;
    }

    ////-----------------------------------------------------------------------------
    //// Name: CGraphicsResourceLibrary::End/0
    //// Description: Libera los recursos que contiene
    ////-----------------------------------------------------------------------------
    public void End()
    {
        // m_prefab, the RLC array and the per-type counts are not reset here.
        m_nTotalBitmaps = 0;
        m_nPalettes = 0;
        m_paBitmapInfos = null;
        m_papBitmaps = null;
        m_paRLEBitmaps = null;
        m_paRAWBitmaps = null;
    }
    ////-----------------------------------------------------------------------------
    //// Name: CGraphicsResourceLibrary::FreeInfo/0
    //// Description: Libera la información de los bitmaps
    ////-----------------------------------------------------------------------------
    public void FreeInfo()
    {
        // After this, name lookups and GetBitmapName would dereference null, so it should only be
        // called once name access is finished.
        m_paBitmapInfos = null;
    }
    ////-----------------------------------------------------------------------------
    //// Name: CGraphicsResourceLibrary::IsOk/0
    //// Description: Comprueba si la librería esta inicializada
    ////-----------------------------------------------------------------------------
    public bool IsOk()
    {
        // A library with no bitmaps and no palettes counts as not initialised.
        return ((m_nPalettes | m_nTotalBitmaps) != 0);
    }

    ////-----------------------------------------------------------------------------
    //// Name: CGraphicsResourceLibrary::GetNumBitmaps/0
    //// Description: Devuelve el número de bitmaps contenidos en la librería
    ////-----------------------------------------------------------------------------
    public uint GetNumBitmaps()
    {
        return m_nTotalBitmaps;
    }

    ////-----------------------------------------------------------------------------
    //// Name: CGraphicsResourceLibrary::GetBitmap/1
    //// Description: Obtiene el bitmap con un índice dado
    //// Parameters:
    //// - uint nBitmap: índice del bitmap
    ////-----------------------------------------------------------------------------
    public CBitmap GetBitmap(uint nBitmap)
    {
        // nBitmap must be below GetNumBitmaps().
        return m_papBitmaps[nBitmap];
    }
    ////-----------------------------------------------------------------------------
    //// Name: CGraphicsResourceLibrary::GetBitmapName/1
    //// Description: Obtiene el nombre de un bitmap dado su índice
    //// Parameters:
    //// - uint nBitmap: índice del bitmap
    ////-----------------------------------------------------------------------------
    public string GetBitmapName(uint nBitmap)
    {
        return m_paBitmapInfos[nBitmap].szName;
    }

    ////-----------------------------------------------------------------------------
    //// Name: CGraphicsResourceLibrary::GetBitmapByName/1
    //// Description: Busca algún bitmap con un nombre dado
    //// Parameters:
    //// - string pszName: nombre del bitmap
    ////-----------------------------------------------------------------------------
    public CBitmap GetBitmapByName(string pszName)
    {
        if (m_prefab != null)
        {
            // Unity's asset bundle names come with the file format appended to the name.
            // We need to remove it before trying to compare names.
            int len = pszName.IndexOf('.');
            if (len > 0)
            {
                pszName = pszName.Substring(0, len);
            }
        }
        //Búsqueda lineal
        for (uint i = 0; i < m_nTotalBitmaps; i++)
        {
            //CUIDAOOOO, dependencia con el tamaño de los arrays de nombre en los bitmaps (el 32)
            if (Base.strnicmp(pszName, m_paBitmapInfos[i].szName, RESOURCE_NAME_SIZE) == 0)
            {
                return m_papBitmaps[i];
            }
        }
        // Returns null when nothing matches, including when the library is empty.
        return null;
    }
    ////-----------------------------------------------------------------------------
    //// Name: CGraphicsResourceLibrary::GetPaletteIndex/1
    //// Description: Busca el índice de una paleta dado su nombre
    //// Parameters:
    //// - string pszName: nombre de la paleta
    ////-----------------------------------------------------------------------------
    public uint GetPaletteIndex(string pszName)
    {
        // Always returns uint.MaxValue, the same value GetBitmapIndex uses for "not found".
        return uint.MaxValue;
    }
    ////-----------------------------------------------------------------------------
    //// Name: CGraphicsResourceLibrary::GetBitmapIndex/1
    //// Description: Busca el índice de un bitmap dado su nombre
    //// Parameters:
    //// - string pszName: nombre del bitmap
    ////-----------------------------------------------------------------------------
    public uint GetBitmapIndex(string pszName)
    {
        //Búsqueda lineal
        for (uint i = 0; i < m_nTotalBitmaps; i++)
        {
            //CUIDAOOOO, dependencia con el tamaño de los arrays de nombre en los bitmaps (el 32)
            if (Base.strnicmp(pszName, m_paBitmapInfos[i].szName, RESOURCE_NAME_SIZE) == 0)
            {
                return i;
            }
        }
        // uint.MaxValue means not found.
        return uint.MaxValue;
    }

    ////-----------------------------------------------------------------------------
    //// Name: CGraphicsResourceLibrary::GetNumRAW/0
    //// Description: Obtiene el número de bitmaps RAW
    ////-----------------------------------------------------------------------------
    public uint GetNumRAW()
    {
        return m_nRAWBitmaps;
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicsResourceLibrary::GetNumRLE/0
    //Description: Obtiene el número de bitmaps RLE
    //-----------------------------------------------------------------------------
    public uint GetNumRLE()
    {
        return m_nRLEBitmaps;
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicsResourceLibrary::GetNumRLC/0
    //Description: Obtiene el número de bitmaps RLC
    //-----------------------------------------------------------------------------
    public uint GetNumRLC()
    {
        return m_nRLCBitmaps;
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicsResourceLibrary::GetRAWArray/0
    //Description: Obtiene el puntero de la array de bitmaps RAW
    //-----------------------------------------------------------------------------
    public CBitmapRAW[] GetRAWArray()
    {
        return m_paRAWBitmaps;
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicsResourceLibrary::GetRLEArray/0
    //Description: Obtiene el puntero de la array de bitmaps RLE
    //-----------------------------------------------------------------------------
    public CBitmapRLE[] GetRLEArray()
    {
        return m_paRLEBitmaps;
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicsResourceLibrary::GetRLCArray/0
    //Description: Obtiene el puntero de la array de bitmaps RLC
    //-----------------------------------------------------------------------------
    public CBitmapRLC[] GetRLCArray()
    {
        return m_paRLCBitmaps;
    }
}
