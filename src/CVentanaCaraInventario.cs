/// <summary>
/// Shows one character's face in the inventory panel and turns clicks on it into notifications to
/// the owning inventory interface. Init must run first: it stores the owner and interface, builds a
/// face animation from up to five bitmap names, fixes the window at 70 by 100 pixels at the given
/// position, and starts a 3D sequence viewer for qualifying allies. Run advances that viewer each
/// frame before running the base window, and Draw places and paints it. The mouse handlers drive
/// the animation's pressed look and the window's mouse capture.
/// </summary>
public class CVentanaCaraInventario : V_CVentana
{
    /// <summary>
    /// Vertical nudge used when the viewer shows 3D faces: it lifts the viewer's anchor 15 pixels
    /// above the window's bottom edge.
    /// </summary>
    const int INC_POSICION_Y = -15;

    CBicho m_pPropietario;
    CInterfazInventario m_pInterfazInventario;
    CAnimacionObjectoCaras3d m_pAnimacion;
    bool m_bPulsada;
    /// <summary>
    /// Stays null for owners without face sequences, so Run and Draw check it before use.
    /// </summary>
    CVisorSecuencias3D m_pVisorSecuencias;

    // Methods

    public CVentanaCaraInventario()
    {
    }

    public int Init(int _iPeso, CInterfazInventario _pInterfazInventario,
    CBicho pPropietario, int x, int y,
    string _pszBNormal, string _pszBMascara = default, string _pszBSel = default,
    string _szMuerto = default, string _pszAbi = default)
    {
        // Every field is cleared first so nothing from an earlier initialisation survives. The
        // base result is kept and returned at the end, and the steps below do not depend on it.
        BorraVars();

        int iRes = base.Init(_iPeso);

        m_pPropietario = pPropietario;
        m_pInterfazInventario = _pInterfazInventario;

        m_pAnimacion = new CAnimacionObjectoCaras3d();
        m_pAnimacion.Init(_pszBNormal, _pszBMascara, _pszBSel, _szMuerto, _pszAbi);

        TRect Rect = default(TRect);
        // Starts from the current rect so its other fields keep their values, then overrides the
        // position and forces the fixed 70x100 size.
        Rect.CopyFrom(V_GetRect());
        Rect.x = x;
        Rect.y = y;
        Rect.w = 70;
        Rect.h = 100;
        V_SetRect(Rect);

        // Solo hay vídeos de caras para amigos
        if (IdAliado.GetIdAliadoPorBicho(m_pPropietario) != 0 &&
        IdAliado.GetIdAliadoPorBicho(m_pPropietario) != IdAliado.Val.ID_CHUSMA)
        {
            m_pVisorSecuencias = new CVisorSecuencias3D();
            m_pVisorSecuencias.Init(Rect.x, Rect.y);

            // Sequence 11 is requested only when the owner's health is zero or below, the
            // difficulty level is not 0, and the ally is not ID_WHISKY. Otherwise the ally id
            // selects the sequence, and the table supplies its IDSEC_QUIETO animation.
            if ((m_pPropietario.GetVidaActual() <= 0) && ((Dificultad.GetNivelDificultadActual() != 0)) &&
            IdAliado.GetIdAliadoPorBicho(m_pPropietario) != IdAliado.Val.ID_WHISKY)
            {
                m_pVisorSecuencias.PedirSecuencia(11, 0, true, 0);
            }
            else
            {
                m_pVisorSecuencias.PedirSecuencia((int)IdAliado.GetIdAliadoPorBicho(m_pPropietario),
                TablaAnimsCarasInterfaz.GetAnim3DPorId(IdAliado.GetIdAliadoPorBicho(m_pPropietario),
                    IdSecCara3d.Val.IDSEC_QUIETO), true, 0);
            }
        }

        return iRes;
    }

    public override void Run()
    {
        if (m_pVisorSecuencias != null)
        {
            m_pVisorSecuencias.Run();
        }

        base.Run();
    }

    public override void End()
    {

        // Guarded by IsOk, so a repeated End, or End on a window that never initialised, does
        // nothing.
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }

    }

    public override void EvRaton(ModosAplicacionEventos.Val Modo, TEvInput pEvInput)
    {
        switch (pEvInput.Tipo)
        {
            case TEvInput.TTipo.LEFTCLICK:
                // Records the press and captures the mouse, so the matching release reaches this
                // window even after the pointer has moved off it.
                m_bPulsada = true;
                if (m_pAnimacion != null)
                {
                    m_pAnimacion.SetPulsado(true);
                }

                GetGestor().SetCapturaRaton(this);
                break;

            case TEvInput.TTipo.LEFTUNCLICK:
                // Acts only on a release that follows this window's own press. The click is
                // reported only when the pointer is still inside, so dragging off the face cancels
                // it.
                if (m_bPulsada)
                {
                    m_bPulsada = false;

                    if (m_pGestor != null)
                    {
                        m_pGestor.SueltaCapturaRaton(this);
                    }

                    if (Contiene(pEvInput.Mouse.x, pEvInput.Mouse.y))
                    {
                        m_pInterfazInventario.NotificaClickEnCara(GetPropietario());
                    }

                    if (m_pAnimacion != null)
                    {
                        m_pAnimacion.SetPulsado(false);
                    }
                }

                break;

            case TEvInput.TTipo.RIGHTCLICK:
                // Right clicks notify at press time, not on release. Capture is taken so that the
                // later RIGHTUNCLICK comes here and releases it.
                GetGestor().SetCapturaRaton(this);
                m_pInterfazInventario.NotificaRightClick();
                break;

            case TEvInput.TTipo.RIGHTUNCLICK:
                if (m_pGestor != null)
                {
                    m_pGestor.SueltaCapturaRaton(this);
                }

                break;

            default:
                break;
        }
    }

    public override void EvCapturaRatonPerdida()
    {
        // Losing capture resets only the animation's pressed look; m_bPulsada keeps its value.
        if (m_pAnimacion != null) m_pAnimacion.SetPulsado(false);
    }

    public override void Draw(CRenderContext prc)
    {
        CRenderContext rc = new CRenderContext();
        InitLocalRC(rc, prc, default(TVectorI2));

        // Si tiene cara 3D, dibujarla
        if (m_pVisorSecuencias != null)
        {
            TVectorI2 v2Pos;
            v2Pos = default(TVectorI2);

            v2Pos.x = V_GetRect().x;
            v2Pos.y = V_GetRect().y;

            // Example: a rect at (10, 20) of 70x100 gives the point (45, 105) with 3D faces, which
            // is the horizontal centre and 15 pixels above the bottom. Without 3D faces the viewer
            // sits at (10, 20).
            if (m_pVisorSecuencias.Get_ConCaras3D())
            {
                v2Pos.x += V_GetRect().w / 2;
                v2Pos.y += V_GetRect().h + INC_POSICION_Y;
            }

            m_pVisorSecuencias.Set_Posicion(v2Pos);
            m_pVisorSecuencias.Draw(prc);
        }

        base.Draw(prc);
    }

    // Consultas

    public void Activa(bool bActiva)
    {
        if (m_pAnimacion != null)
        {
            m_pAnimacion.SetIluminado(bActiva);
        }
    }

    public CBicho GetPropietario()
    {
        return m_pPropietario;
    }

    /// <summary>
    /// Always reports that there is no hidden area and leaves the ref rect untouched.
    /// </summary>
    public override bool V_GetRectOcultas(ref TRect Rect)
    {
        return false;
    }

    public void AvanzaAnimacion(bool bRegenerarBitMap)
    {
        if (m_pAnimacion != null)
        {
            m_pAnimacion.AvanzaAnimacion(bRegenerarBitMap);
        }
    }

    // Metodos Privados

    void BorraVars()
    {
        m_pInterfazInventario = null;
        m_pVisorSecuencias = null;
        m_pPropietario = null;
        m_pAnimacion = null;
        m_bPulsada = false;
    }

    void LiberaVars()
    {
        m_pAnimacion = null;
        if (m_pVisorSecuencias != null)
        {
            m_pVisorSecuencias = null;
        }
    }

}
