/// <summary>
/// Lays items out left to right like a text console. Insert places each item at a cursor, advances
/// the cursor by the item's width and lets the tallest item set the line height, and LineFeed moves
/// the cursor down to the next line. An active area, a band of virtual coordinates, scrolls down as
/// lines grow, and ScrollDisplay keeps a display rectangle within it. LineFeed discards items that
/// have fallen above the active top. Init sets up the item list, and SetLayout then fixes the sizes
/// and starts the cursor at the active bottom.
/// </summary>
public class CVentanaConsola : V_CVentana
{
    // Private Members

    uint m_uActiveTop;
    uint m_uActiveHeight;

    uint m_uCurLeft;
    uint m_uCurTop;
    uint m_uCurHeight;

    TRect m_DispRect;

    private CLinkedListPtrIterator<CItemConsola> m_CItemConsola_Iter = new CLinkedListPtrIterator<CItemConsola>();
    private CLinkedListPtr<CItemConsola> m_ListaItemsConsola = new CLinkedListPtr<CItemConsola>();
    TColor m_Color = new TColor();

    // Methods

    public CVentanaConsola()
    {
    }

    // CVentana methods

    public override int Init(int iPeso)
    {
        // End first releases any earlier list, then all positions are zeroed. A nonzero result
        // from the base window skips the list's Init.
        End();
        BorraVars();

        int iRes = 0;

        iRes = base.Init(iPeso);

        if (iRes == 0)
        {
            iRes = m_ListaItemsConsola.Init();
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

    public override void Draw(CRenderContext pRC)
    {
    }

    // New Methods

    public void SetLayout(TRect Rect, uint uActiveHeight, TColor ColorFondo)
    {
        // Graficas
        V_SetRect(Rect);
        // Cursor
        m_uActiveHeight = uActiveHeight;
        m_uActiveTop = 0;
        // Because the active top resets to 0, both the cursor and the display start at the active
        // height.
        m_Color.CopyFrom(ColorFondo);
        // Cursor
        m_uCurTop = GetActiveBottom();
        // Display
        m_DispRect.y = (int)(GetActiveBottom());  // La parte más baja del area activa
        GlobalMembers.SetRect(ref m_DispRect, m_DispRect.x, m_DispRect.y, Rect.w, Rect.h);
    }

    public void LineFeed()
    {
        // Moves down by the tallest item of the finished line. SetCursorHeight(0) then takes its
        // zero branch, which resets the height without scrolling.
        SetCursorTop(GetCursorTop() + GetCursorHeight());
        SetCursorLeft(0);
        SetCursorHeight(0);

        //Borra los items que estan fuera del área activa
        m_CItemConsola_Iter.Set(m_ListaItemsConsola, true);
        // The iterator is advanced explicitly only when the item is kept; removal goes through
        // BorraAct on the current entry.
        while (!m_CItemConsola_Iter.IsAtEnd)
        {
            // An item whose first pixel below lies above the active top is wholly outside the
            // active area.
            if (((CItemConsola)m_CItemConsola_Iter).GetBottom() < GetActiveTop())
            {
                m_CItemConsola_Iter.BorraAct();
            }
            else
            {
                m_CItemConsola_Iter++;
            }
        }
        m_CItemConsola_Iter.End();
    }

    public void ScrollDisplay(int iDif)
    {
        // After the shift by iDif, the display is clamped. A top above the active top snaps to it,
        // and a bottom past the active bottom moves the display's top to the active bottom.
        m_DispRect.y += iDif;

        if (GetDisplayTop() < GetActiveTop())
        {
            m_DispRect.y = (int)(GetActiveTop());
        }

        if (GetDisplayBottom() > GetActiveBottom())
        {
            m_DispRect.y = (int)(GetActiveBottom());
        }
    }

    // Private methods

    void Insert(CItemConsola pItemConsola)
    {
        pItemConsola.SetPos(GetCursorLeft(), GetCursorTop());
        m_ListaItemsConsola.Inserta(pItemConsola);
        // Example: with the cursor at left 40 and height 12, inserting a 30x16 item places it at x
        // 40. The cursor moves to left 70 and the height rises to 16, which scrolls the active
        // area by 4.
        SetCursorLeft(GetCursorLeft() + pItemConsola.GetWidth());
        SetCursorHeight(pItemConsola.GetHeight());
    }

    TRect GetDisplayRect()
    {
        return m_DispRect;
    }

    uint GetDisplayTop()
    {
        return (uint)(GetDisplayRect().y);
    }

    uint GetDisplayLeft()
    {
        return (uint)(GetDisplayRect().x);
    }

    uint GetDisplayHeight()
    {
        return (uint)(GetDisplayRect().h);
    }

    uint GetDisplayBottom()
    {
        return GetDisplayTop() + GetDisplayHeight();
    }

    uint GetActiveTop()
    {
        return m_uActiveTop;
    }

    uint GetActiveHeight()
    {
        return m_uActiveHeight;
    }

    uint GetActiveBottom()
    {
        return GetActiveTop() + GetActiveHeight();
    }

    uint GetCursorLeft()
    {
        return m_uCurLeft;
    }

    uint GetCursorTop()
    {
        return m_uCurTop;
    }

    uint GetCursorHeight()
    {
        return m_uCurHeight;
    }

    uint GetCursorBottom()
    {
        return GetCursorTop() + GetCursorHeight();
    }

    void ScrollActive(uint uDelta)
    {
        m_uActiveTop += uDelta;

        // Si el pixel final del Display ya ha llegado al área activa,
        // se desplaza el Display.
        uint uDifActDispBottom = GetActiveBottom() - GetDisplayBottom();

        // The display follows only when the gap between the active bottom and the display bottom
        // equals this step.
        if (uDifActDispBottom == uDelta)
        {
            ScrollDisplay((int)(uDifActDispBottom));
        }
    }

    void SetCursorLeft(uint uX)
    {
        m_uCurLeft = uX;
    }

    void SetCursorTop(uint uY)
    {
        m_uCurTop = uY;
    }

    void SetCursorHeight(uint uH)
    {
        // Only growth is applied. A smaller nonzero height leaves the line height unchanged,
        // because the difference is not positive.
        int iAltura = (int)(uH - GetCursorHeight());

        // Si la altura del ítem es mayor que la altura anterior
        if (iAltura > 0)
        {
            ScrollActive((uint)(iAltura));
            m_uCurHeight += (uint)(iAltura);
        }
        // Si la altura del ítem es cero, la del nuevo ítem también
        else if (uH == 0)
        {
            m_uCurHeight = 0;
        }
    }

    TVectorI2 Virtual2Display(TVectorI2 v2)
    {
        // Converts virtual console coordinates to display-relative ones by subtracting the
        // display's top-left corner.
        return new TVectorI2((int)(v2.x - GetDisplayLeft()), (int)(v2.y - GetDisplayTop()));
    }

    void BorraVars()
    {
        m_uActiveTop = 0;
        m_uActiveHeight = 0;

        GlobalMembers.SetRect(ref m_DispRect, 0, 0, 0, 0);

        m_uCurLeft = 0;
        m_uCurTop = 0;
        m_uCurHeight = 0;
    }

    void LiberaVars()
    {
        // Ends the item list; the geometry fields are left for BorraVars to reset on the next
        // Init.
        m_ListaItemsConsola.End();
    }
}

/// <summary>
/// Base console item: a rectangle whose position Insert sets and whose width and height move the
/// cursor. Draw is virtual and empty here.
/// </summary>
public class CItemConsola
{
    // Protected Members

    protected TRect m_Rect;


    // Methods

    public CItemConsola()
    {
        GlobalMembers.SetRect(ref m_Rect, 0, 0, 0, 0);
    }

    // New methods

    public void SetPos(uint uX, uint uY)
    {
        m_Rect.x = (int)(uX);
        m_Rect.y = (int)(uY);
    }

    public TVectorI2 GetPos()
    {
        return new TVectorI2(m_Rect.x, m_Rect.y);
    }

    public virtual void Draw(CRenderContext prc, TVectorI2 v2DispCoord)
    {
        /* Abstract */
    }

    public TRect GetRect()
    {
        return m_Rect;
    }

    public uint GetWidth()
    {
        return (uint)(GetRect().w);
    }

    public uint GetHeight()
    {
        return (uint)(GetRect().h);
    }

    public uint GetTop()
    {
        return (uint)(GetRect().y);
    }

    public uint GetBottom()
    {
        // Devuelve el 1º pixel más abajo
        return GetTop() + GetHeight();
    }
}

public class CItemConsolaTexto : CItemConsola
{
    private string m_pszTexto;
    private TColor m_Color = new TColor();

    // Methods

    public CItemConsolaTexto() { }

    public override void Draw(CRenderContext pRC, TVectorI2 v2Pos)
    {
    }
}
