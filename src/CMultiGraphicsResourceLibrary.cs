/*
 * Keeps a list of graphics resource libraries, each paired with the file it came from, and looks
 * up bitmaps across all of them. InsertaGraphicsResourceLibrary loads each file at most once, and
 * GetBitmapByName returns the first match found in list order. Every method walks the list through
 * the one shared iterator field, starting with Set and finishing with End, so these walks cannot
 * be nested. Init first releases any earlier contents through End.
 */
using UnityEngine;

public class TGraphLibData
{
    public CGraphicsResourceLibrary m_pGraph;
    public string m_pacFile;
}

public class CMultiGraphicsResourceLibrary
{
    /// <summary>
    /// True between a successful Init and the next End, and End frees the list only while it is
    /// set.
    /// </summary>
    bool m_bOk;

    CLinkedListPtr<TGraphLibData> m_ListaGraphicsResourceLibrary = new CLinkedListPtr<TGraphLibData>();
    CLinkedListPtrIterator<TGraphLibData> m_TGraphLibData_Iter = new CLinkedListPtrIterator<TGraphLibData>();

    public CMultiGraphicsResourceLibrary()
    {	
	    m_bOk = false;
    }

    public int Init()
    {
        int lRes = 0;

        // Releasing first lets Init be called again on a used object without keeping old
        // libraries.
        End();

        BorraVars();

        lRes = 0;

        if (lRes == 0)
        {
            m_bOk = true;
        }
        else
        {
            LiberaVars();
        }

        if (!IsOk())
        {
            return 1;
        }
        return 0;
    }

    public void	End()
    {
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool	IsOk()
    {
        return m_bOk;
    }

    public CBitmap GetBitmapByName(string pszName)
    {
        bool bFind = false;
        CBitmap pBitmapReturn = null;

        m_TGraphLibData_Iter.Set(m_ListaGraphicsResourceLibrary, true);
        // The walk stops at the first library that returns a non-null bitmap, so a library earlier
        // in the list wins when names collide.
        for (; !m_TGraphLibData_Iter.IsAtEnd && !bFind; ++m_TGraphLibData_Iter)
        {
            pBitmapReturn = ((TGraphLibData)m_TGraphLibData_Iter).m_pGraph.GetBitmapByName(pszName);
            if (pBitmapReturn != null)
            {
                bFind = true;
            }
        }
        m_TGraphLibData_Iter.End();

        for (; !m_TGraphLibData_Iter.IsAtEnd && !bFind; ++m_TGraphLibData_Iter)
        {
            pBitmapReturn = ((TGraphLibData)m_TGraphLibData_Iter).m_pGraph.GetBitmapByName(pszName);
            if (pBitmapReturn != null)
            {
                bFind = true;
            }
        }
        return pBitmapReturn;
    }

    public CGraphicsResourceLibrary InsertaGraphicsResourceLibrary(string pFile)
    {
        TGraphLibData pDataReturn = null;

        // Si no existe lo creamos
        m_TGraphLibData_Iter.Set(m_ListaGraphicsResourceLibrary, true);
        while (!m_TGraphLibData_Iter.IsAtEnd && (pDataReturn == null))
        {
            TGraphLibData pData = (TGraphLibData)m_TGraphLibData_Iter;
            // A result of 0 counts as a match, so a file already in the list returns its existing
            // library instead of being loaded again.
            if (Base.stricmp(pFile, pData.m_pacFile) == 0)
            {
                pDataReturn = pData;
            }
            ++m_TGraphLibData_Iter;
        }
        m_TGraphLibData_Iter.End();

        if (pDataReturn == null)
        {
            pDataReturn = new TGraphLibData();
            pDataReturn.m_pGraph = new CGraphicsResourceLibrary();
            pDataReturn.m_pacFile = pFile;
            // A library is added only when its Init returns 0; on failure nothing is stored and
            // the caller gets null.
            if (pDataReturn.m_pGraph.Init(pFile) == 0)
            {
                m_ListaGraphicsResourceLibrary.Inserta(pDataReturn);
            }
            else
            {
                pDataReturn.m_pGraph = null;
                pDataReturn = null;
            }
        }

        if (pDataReturn == null)
        {
            return null;
        }

        return pDataReturn.m_pGraph;
    }

    void BorraVars()
    {

    }

    void LiberaVars()
    {
        m_TGraphLibData_Iter.Set(m_ListaGraphicsResourceLibrary, true);
        // The loop has no explicit advance, so it reaches the end only through BorraAct removing
        // the current entry.
        while (!m_TGraphLibData_Iter.IsAtEnd)
        {
            // Liberamos el objeto TGraphLibData
            TGraphLibData pGraphLibData = (TGraphLibData)m_TGraphLibData_Iter;
            pGraphLibData.m_pGraph = null;
            pGraphLibData.m_pacFile = null;
            m_TGraphLibData_Iter.BorraAct();
        }
        m_TGraphLibData_Iter.End();
    }
}
