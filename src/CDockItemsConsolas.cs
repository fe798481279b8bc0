/// <summary>
/// Shows a row of item icons on background tiles through two docks under the root window. Item
/// bitmaps live in a table indexed directly by the IdElem value, which InsertaItem fills after
/// Init. Muestra looks up each requested item in that table and sends both rows to the docks with
/// the same centre, count and cursor.
/// </summary>
public class CDockItemsConsolas
{
    //-----------------------------------------------------------------------------
    // Tipos
    //-----------------------------------------------------------------------------
    public class TItem
    {
        public IdElem.Val IdItem;
    }
    //-----------------------------------------------------------------------------
    // Constructores
    //-----------------------------------------------------------------------------
    public CDockItemsConsolas() { BorraVars(); }

    //-----------------------------------------------------------------------------
    // Métodos privados. (Implementación)
    //-----------------------------------------------------------------------------
    private TVectorI2 m_vi2TamIconos;

    private V_CDock m_pDockItems;
    private V_CDock m_pDockFondos;
    private CBitmap m_pBitmapFondo;
    /// <summary>
    /// One slot per IdElem value; an item that was never inserted reads as null.
    /// </summary>
    private CBitmap[] m_aBitmapsItems = Arrays.NewArray<CBitmap>((int)IdElem.Val.NUM_ELEMS);

    public int Init()
    {
        End();
        // BorraVars empties the item table, so items inserted before Init are lost.
        BorraVars();

        int iRes = 0;

        if (iRes == 0) { m_pBitmapFondo = Globals.g_pJuego.GetTerminalResourceLibrary().GetBitmapByName("FONDOITEMS"); }
        // Defaults to 78 by 78 when FONDOITEMS is missing.
        if (iRes == 0) { m_vi2TamIconos = (m_pBitmapFondo != null) ? new TVectorI2((int)m_pBitmapFondo.GetWidth(), (int)m_pBitmapFondo.GetHeight()) : new TVectorI2(78, 78); }
        if (iRes == 0) { m_pDockItems = new V_CDock(); iRes = m_pDockItems != null ? 0 : 1; }
        CBitmap[] pBitmapCursoresRaton = Arrays.NewArray<CBitmap>(2);
        if (iRes == 0) { pBitmapCursoresRaton[0] = Globals.g_pJuego.GetTerminalResourceLibrary().GetBitmapByName("CURSORCARAS1"); }
        if (iRes == 0) { pBitmapCursoresRaton[1] = Globals.g_pJuego.GetTerminalResourceLibrary().GetBitmapByName("CURSORCARAS2"); }
        // The capacity is NUM_ELEMS, and the element ids are the same as those of the face and
        // cursor docks.
        if (iRes == 0) { iRes = m_pDockItems.Init((int)IdElem.Val.DOCK_CARAS, null, m_vi2TamIconos, (uint)IdElem.Val.NUM_ELEMS, pBitmapCursoresRaton, 2); }
        if (iRes == 0) { m_pDockFondos = new V_CDock(); iRes = m_pDockFondos != null ? 0 : 1; }
        if (iRes == 0)
        {
            iRes = m_pDockFondos.Init((int)IdElem.Val.DOCK_FONDOSCARAS, null, m_vi2TamIconos, (uint)IdElem.Val.NUM_ELEMS, null, 0);
        }

        V_CVentana pVSup = null;
        if (iRes == 0)
        {
            pVSup = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
            iRes = pVSup != null ? 0 : 1;
        }
        if (iRes == 0) { pVSup.InsertaHija(m_pDockItems); }
        if (iRes == 0) { pVSup.InsertaHija(m_pDockFondos); }
        // On failure the docks are released and the error code is returned.
        if (iRes != 0) { LiberaVars(); }

        return (iRes);
    }//Init
    public int InsertaItem(IdElem.Val IdItem, CBitmap pBitmap)
    {
        // Overwrites any earlier bitmap for the id and always returns 0; the id's value must be
        // below NUM_ELEMS.
        m_aBitmapsItems[(int)IdItem] = pBitmap;
        return (0);
    }//InsertaItem
    public void End() { LiberaVars(); }
    public void Muestra(TItem[] pItems, uint uItems, uint uCursor, TVectorI2 vi2PosCentro)
    {
        CBitmap[] aBitmapItems = Arrays.NewArray<CBitmap>((int)IdElem.Val.NUM_ELEMS);
        CBitmap[] aBitmapFondos = Arrays.NewArray<CBitmap>((int)IdElem.Val.NUM_ELEMS);
        // uItems must not exceed NUM_ELEMS or the length of pItems.
        TVectorI2 vi2NumIconos = new TVectorI2((int)uItems, 1);
        TVectorI2 vi2Cursor = new TVectorI2((int)uCursor, 0);
        // Fills from index uItems-1 down to 0, so 2 items fill slots 1 and 0.
        while (uItems-- != 0)
        {
            aBitmapItems[uItems] = GetBitmapItem(pItems[uItems].IdItem);
            aBitmapFondos[uItems] = m_pBitmapFondo;
        }
        if (m_pDockItems != null) { m_pDockItems.Muestra(vi2PosCentro, vi2Cursor, vi2NumIconos, aBitmapItems); }
        if (m_pDockFondos != null) { m_pDockFondos.Muestra(vi2PosCentro, vi2Cursor, vi2NumIconos, aBitmapFondos); }
    }//Muestra
     //-----------------------------------------------------------------------------
     // Métodos privados. (Implementación)
     //-----------------------------------------------------------------------------
    private void BorraVars()
    {
        m_pDockItems = null;
        m_pDockFondos = null;
        m_pBitmapFondo = null;
        m_vi2TamIconos = TVectorI2.Zero;

        // Each item slot is cleared in place; the array itself is kept.
        for (int i = 0; i < m_aBitmapsItems.Length; i++)
            m_aBitmapsItems[i] = null;
    }//BorraVars
    private void LiberaVars()
    {
        // A dock that is ok and attached to a gestor is kept; otherwise its reference is cleared.
        if (m_pDockItems != null)
        {
            if ((!m_pDockItems.IsOk()) || (m_pDockItems.GetGestor() == null))
            {
                m_pDockItems = null;
            }
        }
        if (m_pDockFondos != null)
        {
            if ((!m_pDockFondos.IsOk()) || (m_pDockFondos.GetGestor() == null))
            {
                m_pDockFondos = null;
            }
        }
    }//LiberaVars

    private CBitmap GetBitmapItem(IdElem.Val IdItem)
    {
        return (m_aBitmapsItems[(int)IdItem]);
    }//GetBitmapItem
}//class CDockItemsConsolas
