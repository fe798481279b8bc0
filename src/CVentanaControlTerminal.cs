/*
 * Builds clickable terminal controls from layout entries and reports left and right clicks on them
 * to their CControlTerminal. The layout-driven Init reads flags, size and position from the entry,
 * or from the terminal's named size and position entries, then passes plain numbers to the second
 * Init, which sets the rect and flags. At run time the mouse handlers turn a press followed by a
 * release inside the control into a click notification. The video mode hooks keep controls
 * anchored to the right or bottom edge in place. The two info classes hold control state and copy
 * it field by field. CVentanaControlTerminalBarrita adds a plate bitmap whose size the control
 * takes when the layout gives none.
 */
using System;
using System.Globalization;


/// <summary>
/// Bitmaps for one sequence of a control. CopyFrom copies the four references, so both objects then
/// share the same bitmaps.
/// </summary>
public class TInfoSecuenciaVentanaControlTerminal
{
    public CBitmap pBNormal;
    public CBitmap pBMascara;
    public CBitmap pBSelec;
    public CBitmap pBBloqueado;

    public void CopyFrom(TInfoSecuenciaVentanaControlTerminal aSrc)
    {
        pBNormal = aSrc.pBNormal;
        pBMascara = aSrc.pBMascara;
        pBSelec = aSrc.pBSelec;
        pBBloqueado = aSrc.pBBloqueado;
    }
}

public class TInfoVentanaControlTerminal
{
    /// <summary>
    /// CopyFrom shares this array with the source rather than duplicating it, so a change to one of
    /// its entries shows through both objects.
    /// </summary>
    public TInfoSecuenciaVentanaControlTerminal[] pTablaSecuencias;
    public int iNumSecuencias;
    public int iSecuenciaActual;
    public int iNumero;
    public bool bNumRojo;
    public bool bBloqueado;
    public bool bIluminado;
    public TJVKey JVKey;
    public IdElem.Val IdElem;

    public void CopyFrom(TInfoVentanaControlTerminal aSrc)
    {
        pTablaSecuencias = aSrc.pTablaSecuencias;
        iNumSecuencias = aSrc.iNumSecuencias;
        iSecuenciaActual = aSrc.iSecuenciaActual;
        iNumero = aSrc.iNumero;
        bNumRojo = aSrc.bNumRojo;
        bBloqueado = aSrc.bBloqueado;
        bIluminado = aSrc.bIluminado;
        JVKey = aSrc.JVKey;
        IdElem = aSrc.IdElem;
    }
}

public class CVentanaControlTerminal : V_CVentana
{
    /// <summary>
    /// With 3D faces enabled and MINICARA set to 1, a control grows 29 pixels taller and, through
    /// the next constant, 6 pixels narrower.
    /// </summary>
    private const int INC_ALTURA_POR_CARA_3D = 29;
    private const int INC_ANCHURA_POR_CARA_3D = -6; // Descontar la anchura de la miniatura cuando salen las caras 3D.

    /// <summary>
    /// Bit values for m_Flags. Each is a distinct power of two, so the flags can be set and tested
    /// independently.
    /// </summary>
    protected const uint FL_PINTAR_CENTRADO = 1u;
    protected const uint FL_AREA_RECTANGULAR = 2u;
    protected const uint FL_X_RELATIVA_A_MARGEN_DERECHO = 4u;
    protected const uint FL_Y_RELATIVA_A_MARGEN_INFERIOR = 8u;
    protected const uint FL_PULSADO = 16u;
    protected const uint FL_CURSOR_ENCIMA = 32u;
    protected const uint FL_DOBLECLICK_COMO_CLICK = 64u;

    protected CControlTerminal m_pControlTerminal;
    protected CursorGrafico.Val m_CursorDeseado;
    /// <summary>
    /// Element id stored by SetIdElem and reset to ELEM_NULO by BorraVars.
    /// </summary>
    protected IdElem.Val my;
    /// <summary>
    /// BorraVars clears this; while it is true, EvRaton ignores every mouse event.
    /// </summary>
    protected bool m_bBloqueado;
    protected CFlags m_Flags = new CFlags();

    // Metodos

    public CVentanaControlTerminal()
    {
    }

    public virtual int Init(CControlTerminal pControlTerminal, CMsb pMsbLayout)
    {
        // Any earlier state is reset before the layout is read. A null layout sets iRes to 1, and
        // the reads guarded by iRes are then skipped.
        End();
        BorraVars();

        int iRes = 0;
        if (iRes == 0) iRes = (pMsbLayout != null) ? (0) : (1);

        int iPeso = 0;
        if (iRes == 0)
        {
            // A missing PESO key gives a weight of 0; the second Init adds 200 to it.
            iPeso = pMsbLayout.FindKeyedInt("PESO", 0);
        }

        bool bPintarCentrado = false;
        if (iRes == 0)
        {
            CMsb pMsbPintarCentrado = pMsbLayout.FindKey("PINTARCENTRADO");
            if (pMsbPintarCentrado != null)
            {
                bPintarCentrado = pMsbPintarCentrado.GetBool();
            }
            else
            {
                bPintarCentrado = false;
            }
        }

        bool bAreaRectangular = false;
        if (iRes == 0)
        {
            CMsb pMsbAreaRectangular = pMsbLayout.FindKey("AREARECTANGULAR");
            if (pMsbAreaRectangular != null)
            {
                bAreaRectangular = pMsbAreaRectangular.GetBool();
            }
            else
            {
                bAreaRectangular = false;
            }
        }

        bool bDobleClickComoClick = false;
        if (iRes == 0)
        {
            CMsb pMsbDobleClickComoClick = pMsbLayout.FindKey("DOBLECLICKCOMOCLICK");

            if (pMsbDobleClickComoClick != null)
            {
                bDobleClickComoClick = pMsbDobleClickComoClick.GetBool();
            }
            else
            {
                bDobleClickComoClick = false;
            }

        }


        String pszTam;
        CMsb.INIT_STR(pMsbLayout, "TAM", out pszTam, "");
        CMsb pMsbTam = null;
        if (iRes == 0)
        {
            // The size comes from the layout's own SIZE key when present, otherwise from the
            // terminal's size entry named by TAM.
            pMsbTam = (pMsbLayout.FindKey("SIZE") != null)
            ? (pMsbLayout)
            : (pControlTerminal.GetTerminal().FindMsbOfTamElem(pszTam));
        }

        int iW = 0, iH = 0;
        if (iRes == 0)
        {
            pMsbTam = pMsbTam != null ? pMsbTam.FindKey("SIZE") : null;
            // Without any SIZE entry, width and height fall back to the virtual GetWidth and
            // GetHeight. These return 0 here and the plate bitmap's size in the Barrita subclass.
            iW = (int)(pMsbTam != null ? (uint)pMsbTam.GetByIndex(0).GetInt() : GetWidth());
            iH = (int)(pMsbTam != null ? (uint)pMsbTam.GetByIndex(1).GetInt() : GetHeight());

            // Example: a 100x40 size with MINICARA 1 and 3D faces on becomes 94x69.
            if (pMsbLayout.FindKeyedInt("MINICARA", 0)==1 && Globals.g_pPreferencias.GetConCaras3D())
            {
                iH += CVentanaControlTerminal.INC_ALTURA_POR_CARA_3D;
                iW += CVentanaControlTerminal.INC_ANCHURA_POR_CARA_3D;
            }    
            
        }

        int iX = 0, iY = 0;
        String pszPos;
        CMsb.INIT_STR(pMsbLayout, "POS", out pszPos, "");
        CMsb pMsbCoords = null;
        if (iRes == 0)
        {
            // Coordinates come from the layout's COORDS key or, failing that, from the terminal's
            // position entry named by POS. With neither, Init fails with 1.
            pMsbCoords = pMsbLayout.FindKey("COORDS");
        }
        if (pMsbCoords == null)
        {
            pMsbCoords = pControlTerminal.GetTerminal().FindMsbOfPosElem(pszPos);
            if (pMsbCoords != null)
            {
                pMsbCoords = pMsbCoords.FindKey("COORDS");
            }
        }

        if (pMsbCoords == null)
        {
            iRes = 1;
        }

        CMsb pMsbX = null;

        if (iRes == 0)
        {
            pMsbX = pMsbCoords.GetByIndex(0);
            iRes = pMsbX != null ? 0 : 1;
        }

        if (pMsbX != null)
        {
            pszPos = pMsbX.GetStr();
            // SIZEX and -SIZEX, compared ignoring case, stand for the control's own width,
            // positive or negative. Any other value is read as an integer. With -SIZEX the control
            // ends up exactly one width in from the right edge once EntraEnModoVideo adds the
            // screen width.
            if (Base.stricmp(pszPos, "SIZEX") == 0)
            {
                iX = iW;
            }
            else if (Base.stricmp(pszPos, "-SIZEX") == 0)
            {
                iX = -iW;
            }
            else
            {
                iX = pMsbX.GetInt();
            }
        }

        CMsb pMsbY = null;

        if (iRes == 0)
        {
            pMsbY = pMsbCoords.GetByIndex(1);
            iRes = pMsbY != null ? 0 : 1;
        }

        if (pMsbY != null)
        {
            pszPos = pMsbY.GetStr();
            if (Base.stricmp(pszPos, "SIZEY") == 0)
            {
                iY = iH;
            }
            else if (Base.stricmp(pszPos, "-SIZEY") == 0)
            {
                iY = -iH;
            }
            else
            {
                iY = pMsbY.GetInt();
            }
        }

        if (iRes == 0)
        {
            // All the gathered values go to the numeric Init. On any failure the window is
            // released through LiberaVars and the base End.
            iRes = Init(pControlTerminal, iPeso, iX, iY, iW, iH, bPintarCentrado, bAreaRectangular,
            bDobleClickComoClick);
        }

        if (iRes != 0)
        {
            LiberaVars();
            base.End();
        }

        return iRes;
    }

    public virtual int Init(CControlTerminal pControlTerminal, int iPeso, int iX, int iY, int iW, int iH,
        bool bPintarCentrado, bool bAreaRectangular, bool bDobleClickComoClick)
    {
        // Layout weights are offset by 200 before they reach the base window.
        int iRes = base.Init(200 + iPeso);

        m_CursorDeseado = CursorGrafico.Val.DEFECTO;
        
        m_pControlTerminal = pControlTerminal;

        
        m_Flags.Actualizar(FL_PINTAR_CENTRADO, bPintarCentrado);
        m_Flags.Actualizar(FL_AREA_RECTANGULAR, bAreaRectangular);
        m_Flags.Actualizar(FL_DOBLECLICK_COMO_CLICK, bDobleClickComoClick);

        // A negative coordinate marks its axis as measured from the right or bottom edge. The rect
        // keeps the negative value until EntraEnModoVideo adds the screen size.
        m_Flags.Actualizar(FL_X_RELATIVA_A_MARGEN_DERECHO, (iX < 0));
        m_Flags.Actualizar(FL_Y_RELATIVA_A_MARGEN_INFERIOR, (iY < 0));

        TRect Rect = default(TRect);
        GlobalMembers.SetRect(ref Rect, iX, iY, iW, iH);
        V_SetRect(Rect);

        return iRes;
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override void EvRaton(ModosAplicacionEventos.Val Modo, TEvInput pEvInput)
    {
        // A blocked control ignores every mouse event.
        if (m_bBloqueado == false)
        {
            switch (pEvInput.Tipo)
            {
                case TEvInput.TTipo.LEFTCLICK:
                    // A press of either button sets the same FL_PULSADO flag. It also captures the
                    // mouse, so the release is delivered here even when the pointer is off the
                    // control.
                    m_Flags.Set(FL_PULSADO);

                    if (m_pGestor != null)
                    {
                        m_pGestor.SetCapturaRaton(this);
                    }

                    break;

                case TEvInput.TTipo.RIGHTCLICK:
                    m_Flags.Set(FL_PULSADO);

                    if (m_pGestor != null)
                    {
                        m_pGestor.SetCapturaRaton(this);
                    }

                    break;

                case TEvInput.TTipo.LEFTUNCLICK:
                    // The click is reported only for a release after this control's own press,
                    // only in MAE_ABSOLUTO mode, and only with the pointer still inside. The flag
                    // is cleared either way. Because both buttons share the flag, a release of
                    // either button ends any press.
                    if (m_Flags.IsSet(FL_PULSADO))
                    {
                        if (m_pGestor != null)
                        {
                            m_pGestor.SueltaCapturaRaton(this);
                        }

                        if (Modo == ModosAplicacionEventos.Val.MAE_ABSOLUTO)
                        {
                            if (Contiene(pEvInput.Mouse.x, pEvInput.Mouse.y))
                            {
                                m_pControlTerminal.NotificaClickLeft();
                            }
                        }

                        m_Flags.Clear(FL_PULSADO);
                    }

                    break;

                case TEvInput.TTipo.RIGHTUNCLICK:
                    if (m_Flags.IsSet(FL_PULSADO))
                    {
                        if (m_pGestor != null)
                        {
                            m_pGestor.SueltaCapturaRaton(this);
                        }

                        if (Modo == ModosAplicacionEventos.Val.MAE_ABSOLUTO)
                        {
                            if (Contiene(pEvInput.Mouse.x, pEvInput.Mouse.y))
                            {
                                m_pControlTerminal.NotificaClickRight();
                            }
                        }

                        m_Flags.Clear(FL_PULSADO);
                    }

                    break;

                case TEvInput.TTipo.LEFTDOUBLECLICK:
                    // Double clicks count as clicks only when FL_DOBLECLICK_COMO_CLICK is set.
                    // They need no prior press and do not touch mouse capture.
                    if (m_Flags.IsSet(FL_DOBLECLICK_COMO_CLICK))
                    {
                        if (Modo == ModosAplicacionEventos.Val.MAE_ABSOLUTO)
                        {
                            if (Contiene(pEvInput.Mouse.x, pEvInput.Mouse.y))
                            {
                                m_pControlTerminal.NotificaClickLeft();
                            }
                        }
                    }

                    break;

                case TEvInput.TTipo.RIGHTDOUBLECLICK:
                    if (m_Flags.IsSet(FL_DOBLECLICK_COMO_CLICK))
                    {
                        if (Modo == ModosAplicacionEventos.Val.MAE_ABSOLUTO)
                        {
                            if (Contiene(pEvInput.Mouse.x, pEvInput.Mouse.y))
                            {
                                m_pControlTerminal.NotificaClickRight();
                            }
                        }
                    }

                    break;
            }
        }
    }

    public override void EvCapturaRatonPerdida()
    {
        // Clearing the press here means that a release arriving after capture was lost reports no
        // click.
        m_Flags.Clear(FL_PULSADO);
    }

    public override void EvPierdeCursor()
    {
        m_Flags.Clear(FL_CURSOR_ENCIMA);
    }

    public override void EvGanaCursor()
    {
        m_Flags.Set(FL_CURSOR_ENCIMA);
    }

    public void SetDobleClickComoClick(bool bDobleClickComoClick)
    {
        m_Flags.Actualizar(CVentanaControlTerminal.FL_DOBLECLICK_COMO_CLICK, bDobleClickComoClick);
    }

    public override CursorGrafico.Val GetCursorDeseado()
    {
        return m_CursorDeseado;
    }

    public void SetCursorDeseado(CursorGrafico.Val CursorDeseado)
    {
        m_CursorDeseado = CursorDeseado;
    }

    public virtual void SetIdElem(IdElem.Val IdElem)
    {
        my = IdElem;
    }

    public virtual bool GetInfoVentanaControlTerminal(TInfoVentanaControlTerminal UnnamedParameter)
    {
        return false;
    }

    public virtual void SetInfoVentanaControlTerminal(TInfoVentanaControlTerminal UnnamedParameter)
    {
    }

    public override string GetToolTip( int x, int y)
    {
        // No tooltip is given outside game mode; in game mode the text comes from the control.
        if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO)
            return null;

        return m_pControlTerminal.GetToolTip();
    }

    public void AbandonaModoVideo(TVideoMode pModo)
    {
        // Turns edge-anchored coordinates back into offsets from the edge by subtracting the size
        // of the mode being left, the reverse of EntraEnModoVideo.
        TRect Rect = V_GetRect();
        if (m_Flags.IsSet(FL_X_RELATIVA_A_MARGEN_DERECHO))
        {
            Rect.x -= (int)pModo.uSizeX;
        }

        if (m_Flags.IsSet(FL_Y_RELATIVA_A_MARGEN_INFERIOR))
        {
            Rect.y -= (int)pModo.uSizeY;
        }

        V_SetRect(Rect);
    }

    public void EntraEnModoVideo(TVideoMode pModo)
    {
        TRect Rect = V_GetRect();
        // Example: an x of -64 with the right-edge flag becomes 736 in an 800-pixel-wide mode.
        if (m_Flags.IsSet(FL_X_RELATIVA_A_MARGEN_DERECHO))
        {
            Rect.x += (int)pModo.uSizeX;
        }

        if (m_Flags.IsSet(FL_Y_RELATIVA_A_MARGEN_INFERIOR))
        {
            Rect.y += (int)pModo.uSizeY;
        }

        V_SetRect(Rect);
    }

    public override void GetTextoAyuda(ref string szCadena)
    {
        szCadena = "";
    }


    public bool CanDraw()
    {
        CTerminal pTerminal = m_pControlTerminal.GetTerminal();
        // The control is drawable only while the terminal is drawn and GetNoDrawTerminalSobreTodo
        // is false.
        return pTerminal.GetDrawTerminal() && !pTerminal.GetNoDrawTerminalSobreTodo();
    }

    public override bool Contiene(int x, int y)
    {
        bool bContiene;

        TRect Rect = V_GetRect();
        // Rectangular controls test the rect. Other controls pass the bitmap test coordinates
        // relative to the control's top-left, so a point at x 130 on a control at x 100 is tested
        // at 30. The base bitmap test returns false, so without an override a non-rectangular
        // control contains no point.
        if (m_Flags.IsSet(FL_AREA_RECTANGULAR))
        {
            bContiene = GlobalMembers.RectContains(Rect, x, y);
        }
        else
        {
            bContiene = BitmapActualContiene(x - Rect.x, y - Rect.y);
        }

        return bContiene;
    }

    public TVectorI2 GetCoords()
    {
        TRect Rect = V_GetRect();
        return GlobalMembers.MakeVectorI2(Rect.x, Rect.y);
    }

    public void SetCoords(TVectorI2 vi2Coords)
    {
        TRect Rect = V_GetRect();
        Rect.x = vi2Coords.x;
        Rect.y = vi2Coords.y;
        V_SetRect(Rect);
    }

    public bool GetTieneCursorEncima()
    {
        return m_Flags.IsSet(FL_CURSOR_ENCIMA);
    }

    // Métodos protegidos

    protected void InsertaGRL(string pszGRL)
    {
        // Library names are relative to DATA\INTERFAZ\, and the invariant culture keeps the
        // formatting independent of locale.
        string pszTmp = string.Format(CultureInfo.InvariantCulture, "{0}{1}", "DATA\\INTERFAZ\\",
        pszGRL);

        Globals.g_pJuego.GetTerminalResourceLibrary().InsertaGraphicsResourceLibrary(pszTmp);
    }

    protected CBitmap FindBitmap(string pszName)
    {
        // A null name returns null without touching the resource library.
        if (pszName == null)
        {
            return null;
        }

        return Globals.g_pJuego.GetTerminalResourceLibrary().GetBitmapByName(pszName);
    }

    protected virtual bool BitmapActualContiene(int iX, int iY)
    {
        return false;
    }

    protected virtual uint GetWidth()
    {
        return 0;
    }

    protected virtual uint GetHeight()
    {
        return 0;
    }

    void BorraVars()
    {
        // Clears all flags, so the press, hover and edge-anchoring state all start off.
        m_Flags.ClearAll();
        my = IdElem.Val.ELEM_NULO;
        m_bBloqueado = false;
    }

    void LiberaVars()
    {
    }
}

public class CVentanaControlTerminalBarrita : CVentanaControlTerminal
{
    /// <summary>
    /// The plate bitmap also supplies the control's default size through GetWidth and GetHeight.
    /// </summary>
    private CBitmap m_pBitmapChapa;
    private CBitmap m_pBitmapBarrita;
    private TVectorI2 m_v2OffsetBarra;
    private int m_iNumBarrita;
    private IdElem.Val m_IdElem;

    public CVentanaControlTerminalBarrita() { }

    public override int Init(CControlTerminal pControlTerminal, CMsb pMsb)
    {
        int iRes = 0;

        // End is virtual, so the base Init below calls this class's End again before it clears the
        // base fields.
        End();
        BorraVars();

        if (iRes == 0)
        {
            CMsb pMsbOffset = pMsb.FindKey("OFFSET");

            if (pMsbOffset != null)
            {
                pMsbOffset.GetVectorI2(ref m_v2OffsetBarra);
            }
            else
            {
                // A missing OFFSET leaves the bar with no offset.
                m_v2OffsetBarra = TVectorI2.Zero;
            }
        }

        string pszTmp;
        CMsb.INIT_STR(pMsb, "LIBRERIA", out pszTmp, "");
        // The library is inserted unconditionally, before the bitmap lookups that rely on it.
        InsertaGRL(pszTmp);

        CMsb.INIT_STR(pMsb, "NOMBRECHAPA", out pszTmp, "");
        if (iRes == 0)
        {
            // The plate must be found before base.Init. When the layout gives no SIZE, base.Init
            // falls back to GetWidth and GetHeight, which read this bitmap.
            m_pBitmapChapa = FindBitmap(pszTmp);
            iRes = m_pBitmapChapa != null ? 0 : 1;
        }

        CMsb.INIT_STR(pMsb, "NOMBREBARRA", out pszTmp, "");
        if (iRes == 0)
        {
            m_pBitmapBarrita = FindBitmap(pszTmp);
            iRes = m_pBitmapBarrita != null ? 0 : 1;
        }

        if (iRes == 0)
        {
            // The base result is returned, so a layout with bad position data fails here too.
            iRes = base.Init(pControlTerminal, pMsb);
        }

        if (iRes != 0)
        {
            LiberaVars();
            base.End();
        }

        return iRes;
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override void Draw(CRenderContext prc)
    {
    }

    public void SetBarrita(int iNumBarrita)
    {
        // The value is clamped to 0..100, so 150 becomes 100 and -5 becomes 0. BorraVars starts it
        // at 100.
        m_iNumBarrita = iNumBarrita;
        if (m_iNumBarrita < 0)
        {
            m_iNumBarrita = 0;
        }

        if (m_iNumBarrita > 100)
        {
            m_iNumBarrita = 100;
        }
    }

    public override void SetIdElem(IdElem.Val IdElem)
    {
        // Stored in this class's own field rather than the base my; GetTextoAyuda reads it.
        m_IdElem = IdElem;
    }

    public override void GetTextoAyuda(ref string szCadena)
    {
        // The help text replaces szCadena only when one exists for the element; otherwise the
        // caller's string stays as it was.
        if (AyudaBichos.ObtenerAyudaElem(m_IdElem) != null)
        {
            szCadena = AyudaBichos.ObtenerAyudaElem(m_IdElem);
        }
    }

    protected override uint GetWidth()
    {
        return m_pBitmapChapa.GetWidth();
    }

    protected override uint GetHeight()
    {
        return m_pBitmapChapa.GetHeight();
    }

    void BorraVars()
    {
        m_pBitmapBarrita = null;
        m_pBitmapChapa = null;
        m_iNumBarrita = 100;
    }

    void LiberaVars()
    {
    }
}
