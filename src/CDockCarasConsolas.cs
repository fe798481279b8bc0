/// <summary>
/// Shows a row of face icons with a matching row of background tiles, using two docks placed under
/// the root window. Faces are registered with InsertaCara as id and bitmap pairs after Init.
/// Muestra maps a caller's list of face ids to those bitmaps and gives both rows the same centre,
/// count and cursor, so the rows line up. The background bitmap also sets the icon size for both
/// docks.
/// </summary>
public class CDockCarasConsolas
{
    //-----------------------------------------------------------------------------
    // Tipos
    //-----------------------------------------------------------------------------
    public class TCara
    {
        /// <summary>
        /// Only the id is read; Muestra turns it into a bitmap through the registered faces.
        /// </summary>
        public IdElem.Val IdCara;
    }
    //-----------------------------------------------------------------------------
    // Constructores
    //-----------------------------------------------------------------------------
    public CDockCarasConsolas()
    {
        BorraVars();
    }

    //-----------------------------------------------------------------------------
    // Métodos privados. (Implementación)
    //-----------------------------------------------------------------------------
    private class TConfigCara
    {
        public IdElem.Val IdCara;
        public CBitmap pBitmap;
    }
    /// <summary>
    /// This is the size of the registration table, the capacity of each dock, and the length of the
    /// arrays Muestra builds.
    /// </summary>
    private const int MAX_CARAS = 32;

    private TVectorI2 m_vi2TamIconos;

    private V_CDock m_pDockCaras;
    private V_CDock m_pDockFondos;
    private CBitmap m_pBitmapFondo;

    private TConfigCara[] m_aConfigCaras = Arrays.NewArray<TConfigCara>(MAX_CARAS);
    private uint m_uNumCaras;

    public int Init()
    {
        // End and BorraVars reset the docks and the registered face count, so faces must be
        // inserted again after every Init.
        End();
        BorraVars();

        int iRes = 0;

        m_uNumCaras = 0;
        if (iRes == 0) { m_pBitmapFondo = Globals.g_pJuego.GetTerminalResourceLibrary().GetBitmapByName("FONDOCARA"); }
        // Without the FONDOCARA bitmap the icons default to 78 by 74.
        if (iRes == 0) { m_vi2TamIconos = (m_pBitmapFondo != null) ? new TVectorI2((int)m_pBitmapFondo.GetWidth(), (int)m_pBitmapFondo.GetHeight()) : new TVectorI2(78, 74); }
        // Each step runs only while iRes is 0, so the first failure skips the rest; a dock's own
        // Init result becomes the return value.
        if (iRes == 0) { m_pDockCaras = new V_CDock(); iRes = m_pDockCaras != null ? 0 : 1; }
        CBitmap[] pBitmapCursoresRaton = Arrays.NewArray<CBitmap>(2);
        if (iRes == 0) { pBitmapCursoresRaton[0] = Globals.g_pJuego.GetTerminalResourceLibrary().GetBitmapByName("CURSORCARAS1"); }
        if (iRes == 0) { pBitmapCursoresRaton[1] = Globals.g_pJuego.GetTerminalResourceLibrary().GetBitmapByName("CURSORCARAS2"); }
        // Only the faces dock receives the two mouse cursor bitmaps; the backgrounds dock gets the
        // same size and capacity but none.
        if (iRes == 0) { iRes = m_pDockCaras.Init((int)IdElem.Val.DOCK_CARAS, null, m_vi2TamIconos, MAX_CARAS, pBitmapCursoresRaton, 2); }
        if (iRes == 0) { m_pDockFondos = new V_CDock(); iRes = m_pDockFondos != null ? 0 : 1; }
        if (iRes == 0)
        {
            iRes = m_pDockFondos.Init((int)IdElem.Val.DOCK_FONDOSCARAS, null, m_vi2TamIconos, MAX_CARAS, null, 0);
        }

        V_CVentana pVSup = null;
        if (iRes == 0)
        {
            pVSup = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
            iRes = pVSup != null ? 0 : 1;
        }
        if (iRes == 0) { pVSup.InsertaHija(m_pDockCaras); }
        if (iRes == 0) { pVSup.InsertaHija(m_pDockFondos); }
        // On any failure LiberaVars runs and the non-zero code is returned.
        if (iRes != 0) { LiberaVars(); }

        return (iRes);
    }//Init
    public int InsertaCara(IdElem.Val IdCara, CBitmap pBitmap)
    {
        // Stores at the current count and then increments it; the call that fills slot 31 already
        // returns 1, and callers must stop there because the table holds only MAX_CARAS entries.
        m_aConfigCaras[m_uNumCaras].IdCara = IdCara;
        m_aConfigCaras[m_uNumCaras].pBitmap = pBitmap;
        m_uNumCaras++;
        if (m_uNumCaras >= MAX_CARAS) return (1);
        return (0);
    }//InsertaCara
    public void End() { LiberaVars(); }
    public void Muestra(TCara[] pCaras, uint uCaras, uint uCursor, TVectorI2 vi2PosCentro)
    {
        CBitmap[] aBitmapCaras = Arrays.NewArray<CBitmap>(MAX_CARAS);
        CBitmap[] aBitmapFondos = Arrays.NewArray<CBitmap>(MAX_CARAS);
        // The counts are taken before the loop uses up uCaras; uCaras must not exceed MAX_CARAS or
        // the length of pCaras.
        TVectorI2 vi2NumIconos = new TVectorI2((int)uCaras, 1);
        TVectorI2 vi2Cursor = new TVectorI2((int)uCursor, 0);
        // Fills entries from uCaras-1 down to 0, so uCaras 3 fills slots 2, 1 and 0 and leaves the
        // rest null; an id with no registered face leaves a null bitmap in its slot.
        while (uCaras-- != 0)
        {
            aBitmapCaras[uCaras] = GetBitmapCara(pCaras[uCaras].IdCara);
            aBitmapFondos[uCaras] = m_pBitmapFondo;
        }
        // Both docks get the same position, cursor and count, which keeps each background aligned
        // with its face.
        if (m_pDockCaras != null) { m_pDockCaras.Muestra(vi2PosCentro, vi2Cursor, vi2NumIconos, aBitmapCaras); }
        if (m_pDockFondos != null) { m_pDockFondos.Muestra(vi2PosCentro, vi2Cursor, vi2NumIconos, aBitmapFondos); }
    }//Muestra
    //-----------------------------------------------------------------------------
    // Métodos privados. (Implementación)
    //-----------------------------------------------------------------------------
    private void BorraVars()
    {
        m_pDockCaras = null;
        m_pDockFondos = null;
        m_pBitmapFondo = null;
        m_uNumCaras = 0;
    }//BorraVars
    private void LiberaVars()
    {
        // A dock reference is dropped only when the dock reports not ok or has no gestor; a dock
        // that is ok and attached stays referenced.
        if (m_pDockCaras != null)
        {
            if ((!m_pDockCaras.IsOk()) || (m_pDockCaras.GetGestor() == null))
            {
                m_pDockCaras = null;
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

    private CBitmap GetBitmapCara(IdElem.Val IdCara)
    {
        //Buscamos con iteradores
        CBitmap pRes = null;
        uint uNum = m_uNumCaras;
        // Scans from the newest registration backwards, so with duplicate ids the last inserted
        // bitmap wins; returns null when nothing matches.
        while ((uNum-- != 0) && (pRes == null))
        {
            if (m_aConfigCaras[uNum].IdCara == IdCara)
            {
                pRes = m_aConfigCaras[uNum].pBitmap;
            }
        }
        return (pRes);
    }//GetBitmapCara
}//class CDockCarasConsolas
