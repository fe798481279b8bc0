/// <summary>
/// Shows a row of cursor icons over background tiles with two docks under the root window, in the
/// same way as the face docks but without a registration table. Each cursor value is turned into a
/// bitmap by Globals.g_pGestorAplicacion. Init loads the FONDOITEMS tile to size the icons and can
/// hide it. Muestra gives both docks the same centre, count and cursor.
/// </summary>
public class CDockCursoresConsolas
{
    //-----------------------------------------------------------------------------
    // Constructores
    //-----------------------------------------------------------------------------
    public CDockCursoresConsolas() { BorraVars(); }

    //-----------------------------------------------------------------------------
    // Métodos privados. (Implementación)
    //-----------------------------------------------------------------------------
    private const int MAX_CURSORES = ((int)CursorGrafico.Val.NUM_CURSORES) + 32;
    private TVectorI2 m_vi2TamIconos;

    private V_CDock m_pDockCursores;
    private V_CDock m_pDockFondos;
    private CBitmap m_pBitmapFondo;
    /// <summary>
    /// This is what Muestra actually puts in the background row; it is null when Init ran with
    /// bMostrarFondo false.
    /// </summary>
    private CBitmap m_pBitmapFondoAMostrar;

    public int Init(bool bMostrarFondo = true)
    {
        End();
        BorraVars();

        int iRes = 0;

        if (iRes == 0) { m_pBitmapFondo = Globals.g_pJuego.GetTerminalResourceLibrary().GetBitmapByName("FONDOITEMS"); }
        m_pBitmapFondoAMostrar = bMostrarFondo ? m_pBitmapFondo : null; //para prioridades, mantenemos las baldosas de fondo ocultas pero cargadas
        // Without the FONDOITEMS bitmap the icons default to 78 by 78.
        if (iRes == 0) { m_vi2TamIconos = (m_pBitmapFondo != null) ? new TVectorI2((int)m_pBitmapFondo.GetWidth(), (int)m_pBitmapFondo.GetHeight()) : new TVectorI2(78, 78); }
        if (iRes == 0) { m_pDockCursores = new V_CDock(); iRes = m_pDockCursores != null ? 0 : 1; }
        CBitmap[] pBitmapCursoresRaton = Arrays.NewArray<CBitmap>(2);
        if (iRes == 0) { pBitmapCursoresRaton[0] = Globals.g_pJuego.GetTerminalResourceLibrary().GetBitmapByName("CURSORCARAS1"); }
        if (iRes == 0) { pBitmapCursoresRaton[1] = Globals.g_pJuego.GetTerminalResourceLibrary().GetBitmapByName("CURSORCARAS2"); }
        // Uses the same element ids as the face docks; the capacity is every CursorGrafico cursor
        // plus 32.
        if (iRes == 0) { iRes = m_pDockCursores.Init((int)IdElem.Val.DOCK_CARAS, null, m_vi2TamIconos, MAX_CURSORES, pBitmapCursoresRaton, 2); }
        if (iRes == 0) { m_pDockFondos = new V_CDock(); iRes = m_pDockFondos != null ? 0 : 1; }
        if (iRes == 0) { iRes = m_pDockFondos.Init((int)IdElem.Val.DOCK_FONDOSCARAS, null, m_vi2TamIconos, MAX_CURSORES, null, 0); }
        V_CVentana pVSup = null;
        if (iRes == 0)
        {
            pVSup = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
            iRes = pVSup != null ? 0 : 1;
        }
        if (iRes == 0) { pVSup.InsertaHija(m_pDockCursores); }
        if (iRes == 0) { pVSup.InsertaHija(m_pDockFondos); }
        // Any failure releases the docks through LiberaVars and returns the non-zero code.
        if (iRes != 0) { LiberaVars(); }

        return (iRes);
    }//Init
    public void End() { LiberaVars(); }

    public void Muestra(CursorGrafico.Val[] pCursores, uint uCursores, uint uCursor, TVectorI2 vi2PosCentro)
    {
        // uCursores must not exceed MAX_CURSORES or the length of pCursores; the counts are taken
        // before the loop decrements it.
        CBitmap[] aBitmapCursores = Arrays.NewArray<CBitmap>(MAX_CURSORES);
        CBitmap[] aBitmapFondos = Arrays.NewArray<CBitmap>(MAX_CURSORES);
        TVectorI2 vi2NumIconos = new TVectorI2((int)uCursores, 1);
        TVectorI2 vi2Cursor = new TVectorI2((int)uCursor, 0);
        // Fills from the last index down to 0; with the background hidden, every background slot
        // is null.
        while (uCursores-- != 0)
        {
            aBitmapCursores[uCursores] = GetBitmapCursor(pCursores[uCursores]);
            aBitmapFondos[uCursores] = m_pBitmapFondoAMostrar;
        }
        if (m_pDockCursores != null) { m_pDockCursores.Muestra(vi2PosCentro, vi2Cursor, vi2NumIconos, aBitmapCursores); }
        if (m_pDockFondos != null) { m_pDockFondos.Muestra(vi2PosCentro, vi2Cursor, vi2NumIconos, aBitmapFondos); }
    }//Muestra
     //-----------------------------------------------------------------------------
     // Métodos privados. (Implementación)
     //-----------------------------------------------------------------------------
    private void BorraVars()
    {
        m_pDockCursores = null;
        m_pDockFondos = null;
        m_pBitmapFondo = null;
        m_pBitmapFondoAMostrar = null;
        m_vi2TamIconos = TVectorI2.Zero;
    }//BorraVars
    private void LiberaVars()
    {
        // A dock reference is dropped only if the dock is not ok or has no gestor.
        if (m_pDockCursores != null)
        {
            if ((!m_pDockCursores.IsOk()) || (m_pDockCursores.GetGestor() == null))
            {
                m_pDockCursores = null;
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

    /// <summary>
    /// The bitmap is looked up again on every Muestra call; nothing is kept here.
    /// </summary>
    private CBitmap GetBitmapCursor(CursorGrafico.Val CursorGrafico)
    {
        return (Globals.g_pGestorAplicacion.GetBitmapCursor(CursorGrafico));
    }//GetBitmapCursor
}//class CDockCursoresConsolas
