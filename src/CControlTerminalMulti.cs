/// <summary>
/// Groups several member controls behind one button window and stands in for whichever member is
/// selected. Members join through InsertaControlANotificar. On each Autogestiona tick the group
/// picks a member, copies that member's window info into its own window, and records the member's
/// id, tip and key. A right click asks the terminal to show the members, presses the button and
/// starts an 8-tick countdown; when the countdown reaches zero, the group is released. A left click
/// passes the recorded element to the terminal and to the notify target. Every list walk shares one
/// iterator field, so each walk must Set it and End it before another walk begins.
/// </summary>
public class CControlTerminalMulti : CControlTerminal
{
    private IdElem.Val m_IdElemSeleccionado;

    private uint m_HTipSeleccionado;

    private TJVKey m_JVKeySeleccionado;

    /// <summary>
    /// Counts Autogestiona ticks left before the shown group is released;
    /// VisualizaLosQueMePertenecen resets it to 8 while the cursor is over this window or a
    /// member's window.
    /// </summary>
    private int m_iTimerSinCursor;

    private CVentanaControlTerminalBoton m_pVentanaBoton;

    private CLinkedListPtrIterator<CControlTerminal> m_CControlTerminal_Iter = new CLinkedListPtrIterator<CControlTerminal>();

    /// <summary>
    /// Reused buffer that receives the chosen member's window info each tick; GetAutoGestiona
    /// exposes it.
    /// </summary>
    private TInfoVentanaControlTerminal m_Autogestiona_TInfoVentanaControlTerminal = new TInfoVentanaControlTerminal();

    private CLinkedListPtr<CControlTerminal> m_ListaControles = new CLinkedListPtr<CControlTerminal>();

    public override int Init(CTerminal pTerminal, int iDueno, CMsb pMsb, CControlTerminal pControlNotificar)
    {
        int iError = 0;
        // Calling End first clears any earlier initialisation, so Init can be called again on a
        // live object.
        End();
        BorraVars();
        iError = base.Init(pTerminal, iDueno, pMsb, pControlNotificar);
        CVentanaControlTerminalBoton pVentana = null;
        if (iError == 0)
        {
            pVentana = new CVentanaControlTerminalBoton();
            iError = ((pVentana != null) ? 0 : 1);
        }
        m_pVentanaControl = pVentana;
        m_pVentanaBoton = pVentana;
        if (iError == 0)
        {
            // The window is built from the layout that FindLayoutMsb picks from pMsb, with bMulti
            // set, so it behaves as a group button.
            iError = pVentana.Init(this, FindLayoutMsb(pMsb), null, bMulti: true);
        }
        if (iError != 0)
        {
            LiberaVars();
            base.End();
        }
        // The group registers with the terminal only once base Init has set m_bOk; LiberaVars
        // later undoes this with DesRegistraMulti.
        if (m_bOk)
        {
            m_pTerminal.RegistraMulti(this);
        }
        return iError;
    }

    public override void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            base.End();
        }
    }

    protected override bool PermitesQueMeVisualize(CControlTerminal pControl)
    {
        // While the group is shown, every member except the selected one may be drawn; otherwise
        // no member is. The check itself calls ReleaseMulti and AttemptMulti on the terminal.
        if (VisualizaLosQueMePertenecen())
        {
            return pControl.GetIdElem() != m_IdElemSeleccionado;
        }
        return false;
    }

    public override void InsertaControlANotificar(CControlTerminal pControlNotificar)
    {
        m_ListaControles.Inserta(pControlNotificar);
    }

    public override bool Autogestiona()
    {
        // When the countdown is already zero, the group is released and the button raised on every
        // tick, not only once.
        if (m_iTimerSinCursor > 0)
        {
            m_iTimerSinCursor--;
        }
        else
        {
            m_pTerminal.ReleaseMulti(this);
            m_pVentanaBoton.SetBotonHundido(bHundido: false);
        }
        CControlTerminal pControlElegido = null;
        m_CControlTerminal_Iter.Set(m_ListaControles);
        // The loop keeps the first available, selectable member and switches to the one matching
        // the recorded id, then stops. With A (id 3) and B (id 5) available and 5 recorded, A is
        // taken first, B replaces it, and the loop ends. If no member matches, A stays.
        while (!m_CControlTerminal_Iter.IsAtEnd && (pControlElegido == null || pControlElegido.GetIdElem() != m_IdElemSeleccionado))
        {
            CControlTerminal pControl = m_CControlTerminal_Iter;
            if (pControl.GetDisponible() && pControl.GetSeleccionable() && (pControlElegido == null || pControl.GetIdElem() == m_IdElemSeleccionado))
            {
                pControlElegido = pControl;
            }
            m_CControlTerminal_Iter++;
        }
        m_CControlTerminal_Iter.End();
        if (pControlElegido != null && pControlElegido.GetVentanaControlTerminal().GetInfoVentanaControlTerminal(m_Autogestiona_TInfoVentanaControlTerminal))
        {
            GetVentanaControlTerminal().SetInfoVentanaControlTerminal(m_Autogestiona_TInfoVentanaControlTerminal);
        }
        if (pControlElegido != null)
        {
            Restaura(pControlElegido);
        }
        // The group counts as available only while some member qualifies.
        HazDisponible(pControlElegido != null);
        return true;
    }

    public TInfoVentanaControlTerminal GetAutoGestiona()
    {
        return m_Autogestiona_TInfoVentanaControlTerminal;
    }

    public override void NotificaClickRight()
    {
        if (VisualizaLosQueMePertenecen())
        {
            m_pTerminal.ReleaseMulti(this);
            m_pVentanaBoton.SetBotonHundido(bHundido: false);
            return;
        }
        // Other shown groups of the same owner are released first. The group opens only with at
        // least two selectable members, because one member alone needs no choice.
        m_pTerminal.ReleaseMultiTodos(GetDueno());
        if (MasDeUnoDisponible())
        {
            m_pTerminal.AttemptMulti(this);
            m_pVentanaBoton.SetBotonHundido(bHundido: true);
            m_iTimerSinCursor = 8;
        }
    }

    public override void NotificaClickLeft()
    {
        m_CControlTerminal_Iter.Set(m_ListaControles);
        bool bEncontrado = false;
        while (!m_CControlTerminal_Iter.IsAtEnd && !bEncontrado)
        {
            CControlTerminal pControl = m_CControlTerminal_Iter;
            // Only the first member with the recorded id is used. A blocked member ends the search
            // without any notification.
            if (pControl.GetIdElem() == m_IdElemSeleccionado)
            {
                bEncontrado = true;
                if (!pControl.GetBloqueado())
                {
                    m_pTerminal.ReleaseMulti(this);
                    m_pVentanaBoton.SetBotonHundido(bHundido: false);
                    if (m_pTerminal != null)
                    {
                        m_pTerminal.NotificaLeftClick(m_iDueno, m_IdElemSeleccionado);
                    }
                    if (m_pControlNotificar != null)
                    {
                        m_pControlNotificar.NotificaClickLeftFromControl(this);
                    }
                }
            }
            m_CControlTerminal_Iter++;
        }
        m_CControlTerminal_Iter.End();
    }

    public override void NotificaClickLeftFromControl(CControlTerminal pControl)
    {
        m_pTerminal.ReleaseMulti(this);
        m_pVentanaBoton.SetBotonHundido(bHundido: false);
        // The clicked member becomes the selection, and the terminal is told which element is now
        // current.
        Restaura(pControl);
        m_pTerminal.SetCurrentMulti(this, m_IdElemSeleccionado);
    }

    public override string GetToolTip()
    {
        string strPalabra = "";
        // uint.MaxValue marks that no tip is recorded, which gives an empty result. When the
        // terminal does not supply the text, the tip is built from the string-table text, a space
        // and the key combination literal.
        if (m_HTipSeleccionado != uint.MaxValue && !m_pTerminal.GetToolTip(m_iDueno, m_IdElemSeleccionado, Globals.g_pGestorStrGlobal.FindString(m_HTipSeleccionado), m_JVKeySeleccionado, ref strPalabra, 2))
        {
            strPalabra = Globals.g_pGestorStrGlobal.FindString(m_HTipSeleccionado);
            strPalabra += " ";
            string strFinal = "";
            Globals.g_pGestorAplicacion.GetMapeadorInput().GetLitCombJVKey(m_JVKeySeleccionado, ref strFinal, 2048u);
            strPalabra += strFinal;
        }
        return strPalabra;
    }

    public void Restaura(CControlTerminal pControlSeleccionado)
    {
        m_IdElemSeleccionado = pControlSeleccionado.GetIdElem();
        m_HTipSeleccionado = pControlSeleccionado.GetHTip();
        m_JVKeySeleccionado = pControlSeleccionado.GetJVKey();
    }

    public override void SetInvisible()
    {
        base.SetInvisible();
        // Zeroing the countdown makes the following Autogestiona ticks keep the group released.
        m_iTimerSinCursor = 0;
        m_pTerminal.ReleaseMulti(this);
        m_pVentanaBoton.SetBotonHundido(bHundido: false);
    }

    public bool GetTePerteneceElControlTerminal(CControlTerminal pControl)
    {
        return m_ListaControles.EstaInsertado(pControl);
    }

    private void BorraVars()
    {
        m_IdElemSeleccionado = IdElem.Val.ELEM_NULO;
        m_HTipSeleccionado = uint.MaxValue;
        m_JVKeySeleccionado = TJVKey.JVK_NINGUNA;
        m_pVentanaBoton = null;
    }

    private void LiberaVars()
    {
        m_CControlTerminal_Iter.Set(m_ListaControles);
        while (!m_CControlTerminal_Iter.IsAtEnd)
        {
            // BorraAct removes the current node, and the loop relies on it moving to the next one,
            // which empties the list. The members themselves are not ended here.
            m_CControlTerminal_Iter.BorraAct();
        }
        m_CControlTerminal_Iter.End();
        m_pTerminal.DesRegistraMulti(this);
    }

    private bool MasDeUnoDisponible()
    {
        uint uNumDisponibles = 0u;
        m_CControlTerminal_Iter.Set(m_ListaControles);
        while (!m_CControlTerminal_Iter.IsAtEnd)
        {
            CControlTerminal pControl = m_CControlTerminal_Iter;
            if (pControl.GetDisponible() && pControl.GetSeleccionable())
            {
                uNumDisponibles++;
            }
            m_CControlTerminal_Iter++;
        }
        m_CControlTerminal_Iter.End();
        // Returns false for zero or one selectable member.
        return uNumDisponibles > 1;
    }

    private bool VisualizaLosQueMePertenecen()
    {
        bool bResultado = false;
        // Both terminal calls run in order, and the second runs only if the first succeeds. The
        // result is true only when both succeed and the countdown is still above zero after the
        // cursor check.
        if (m_pTerminal.ReleaseMulti(this) && m_pTerminal.AttemptMulti(this))
        {
            m_CControlTerminal_Iter.Set(m_ListaControles);
            bool bCursorEncima = GetVentanaControlTerminal().GetTieneCursorEncima();
            while (!m_CControlTerminal_Iter.IsAtEnd && !bCursorEncima)
            {
                bCursorEncima = ((CControlTerminal)m_CControlTerminal_Iter).GetVentanaControlTerminal().GetTieneCursorEncima();
                m_CControlTerminal_Iter++;
            }
            m_CControlTerminal_Iter.End();
            if (bCursorEncima)
            {
                m_iTimerSinCursor = 8;
            }
            if (m_iTimerSinCursor > 0)
            {
                bResultado = true;
            }
        }
        return bResultado;
    }
}
