/*
 * Terminal controls read their setup from a CMsb block and may own a CVentanaControlTerminal
 * window. They forward clicks and state changes to a CTerminal and to an optional parent control.
 * The base class parses ELEM, GRUPO, EMPIEZADISPONIBLE, HTIP and JVKEY, and tracks availability,
 * shown state and visibility. The bar, button, face, selected-face, counter and notebook controls
 * call base.Init first, then create and initialise their own window type, and override SetParam to
 * push a TEstadoControl into it. CControlTerminalGestorCaras has no window: it is the parent of
 * face controls and two scroll controls, keeps the list of available faces and lays at most six of
 * them out in a row, deciding through PermitesQueMeVisualize which children UpdateVisible may
 * show.
 */
using System;
using UnityEngine;

#region SEGMENTED

/// <summary>
/// Base for every control here. Derived classes must assign m_pVentanaControl only after base.Init,
/// because base.Init resets it to null through BorraVars.
/// </summary>
public class CControlTerminal
{
    /// <summary>
    /// True between a successful Init and End; End and the derived End overrides only release
    /// anything while it is set.
    /// </summary>
    protected bool m_bOk;
    /// <summary>
    /// Element id resolved from the ELEM key; SetParam ignores any TEstadoControl whose IdElem
    /// differs from it.
    /// </summary>
    protected IdElem.Val m_IdElem;
    protected CTerminal m_pTerminal;
    protected CVentanaControlTerminal m_pVentanaControl;
    /// <summary>
    /// Owner index passed unchanged to the terminal on clicks and tooltip requests.
    /// </summary>
    protected int m_iDueno;
    protected IdGrupo.Val m_iGrupo;
    /// <summary>
    /// Availability flag; UpdateVisible shows the window only when this and m_bMuestra are true and
    /// the parent, if any, allows it.
    /// </summary>
    protected bool m_bDisponible;
    protected bool m_bMuestra;
    /// <summary>
    /// Blocked flag, written in this document only by the button control's SetParam.
    /// </summary>
    protected bool m_bBloqueado;
    /// <summary>
    /// Parent told about availability, shown-state and click changes; when null the control reports
    /// only to the terminal.
    /// </summary>
    protected CControlTerminal m_pControlNotificar;
    protected TJVKey m_JVKey;
    /// <summary>
    /// String id of the tooltip text; Globals.UI32_ERROR, set by BorraVars, means no HTIP was
    /// configured.
    /// </summary>
    protected uint m_uiHTip;

    public CControlTerminal()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Resets through End and BorraVars, then reads the configuration. ELEM must resolve to an
    /// element other than ELEM_NULO or m_bOk stays false and RET_FAIL is returned. On success the
    /// control starts available only if EMPIEZADISPONIBLE is present and true.
    /// </summary>
    public virtual int Init(CTerminal pTerminal, int iDueno, CMsb pMsb, CControlTerminal pControlNotificar)
    {
        int iRes = Base.RET_OK;
        // End dispatches to the derived override, so re-initialising a live control also releases
        // its derived state.
        End();
        BorraVars();

        bool bEmpiezaDisponible = false;

        m_pControlNotificar = pControlNotificar;
        m_pTerminal = pTerminal;
        m_iDueno = iDueno;

        string strElem;
        CMsb.INIT_STR_OBLIGATORIO_FMT(pMsb, "ELEM", out strElem, "Desconocido", "ERR: No he encontrado el tipo del elemento\n");
        if (iRes == Base.RET_OK)
        {
            m_IdElem = ElemsInterfaz.BuscaIdElemPorCadena(strElem);
            iRes = (m_IdElem != IdElem.Val.ELEM_NULO ? Base.RET_OK : Base.RET_FAIL);
        }

        CMsb.INIT_STR(pMsb, "GRUPO", out strElem, "");
        if (iRes == Base.RET_OK)
        {
            m_iGrupo = ElemsInterfaz.BuscaIdGrupoPorCadena(strElem);
        }

        if (iRes == Base.RET_OK)
        {
            CMsb pMsg = pMsb.FindKey("EMPIEZADISPONIBLE");
            // A missing EMPIEZADISPONIBLE key counts as false.
            bEmpiezaDisponible = pMsg != null ? pMsg.GetBool() : false;
        }

        CMsb.INIT_STR(pMsb, "HTIP", out strElem, "");
        if (strElem.Length > 0)
        {
            m_uiHTip = Base.Str2Fli(strElem);
        }

        CMsb.INIT_STR(pMsb, "JVKEY", out strElem, "");
        if (strElem.Length > 0)
        {
            // An unknown key name can set iRes to a failure value through the ref parameter, which
            // then keeps the control from becoming ok.
            m_JVKey = CGestorJVKeys.GetEnumJVKey_Err(strElem, "ControlTerminal.cpp", ref iRes);
        }

        if (iRes == Base.RET_OK)
        {
            // BorraVars left m_bDisponible false, so only a true value here is a change and
            // notifies the parent passed to Init.
            HazDisponible(bEmpiezaDisponible);
        }

        if (iRes == Base.RET_OK)
        {
            m_bOk = true;
        }
        else
        {
            LiberaVars();
        }

        return IsOk() ? Base.RET_OK : Base.RET_FAIL;
    }

    public virtual void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// Stores the shown flag and notifies the parent only when it actually changes, so repeated
    /// calls with the same value are silent.
    /// </summary>
    public void MuestraOculta(bool bMuestra)
    {
        bool bCambio = (m_bMuestra != bMuestra);

        m_bMuestra = bMuestra;
        if (bCambio && m_pControlNotificar != null)
        {
            m_pControlNotificar.NotificaCambioEnMuestraOculta(this);
        }
    }

    /// <summary>
    /// Same change-only notification as MuestraOculta; CControlTerminalGestorCaras relies on it to
    /// add a face to, or remove it from, its available list once per transition.
    /// </summary>
    public void HazDisponible(bool bDisponible)
    {
        bool bCambio = (m_bDisponible != bDisponible);

        m_bDisponible = bDisponible;
        if (bCambio && m_pControlNotificar != null)
        {
            m_pControlNotificar.NotificaCambioEnDisponible(this);
        }
    }

    /// <summary>
    /// The parent check comes last, so the parent is only asked when the control itself is
    /// available and shown.
    /// </summary>
    public void UpdateVisible()
    {
        if (m_bDisponible && m_bMuestra && SiDependoDeOtroPermitesQueMeVisualize())
        {
            SetVisible();
        }
        else
        {
            SetInvisible();
        }
    }

    /// <summary>
    /// Visibility means the window is attached as a child of the root window; inserting only when
    /// it has no parent keeps repeated calls from adding it twice.
    /// </summary>
    public virtual void SetVisible()
    {
        V_CVentana pHerma = null;
        if (m_pVentanaControl != null && m_pVentanaControl.GetPadre() == null)
        {
            pHerma = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
            if (pHerma != null)
            {
                pHerma.InsertaHija(m_pVentanaControl);
            }
        }
    }

    /// <summary>
    /// Counterpart of SetVisible: detaches the window from the root only while it has a parent.
    /// </summary>
    public virtual void SetInvisible()
    {
        V_CVentana pHerma = null;
        if (m_pVentanaControl != null && m_pVentanaControl.GetPadre() != null)
        {
            pHerma = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
            if (pHerma != null)
            {
                pHerma.SacaHija(m_pVentanaControl);
            }
        }
    }

    public IdElem.Val GetIdElem()
    {
        return m_IdElem;
    }

    public int GetDueno()
    {
        return m_iDueno;
    }

    public int GetGrupo()
    {
        return (int)m_iGrupo;
    }

    public bool GetDisponible()
    {
        return m_bDisponible;
    }

    public CVentanaControlTerminal GetVentanaControlTerminal()
    {
        return m_pVentanaControl;
    }

    public virtual bool GetSeleccionable()
    {
        return true;
    }

    public TJVKey GetJVKey()
    {
        return m_JVKey;
    }

    /// <summary>
    /// Reads the rectangle straight from the window, so it needs a control whose Init created one.
    /// </summary>
    public TRect GetRect()
    {
        return m_pVentanaControl.V_GetRect();
    }

    /// <summary>
    /// Buffer reused by GetToolTip to build the returned text.
    /// </summary>
    string GetToolTip_szToolTip = "";
    /// <summary>
    /// Returns null in GRUPO_MOCHILA and when no HTIP is set. Otherwise the terminal may supply the
    /// text; if it declines, the text is the resolved HTIP string, a space, and the literal of the
    /// JVKEY combination.
    /// </summary>
    public virtual string GetToolTip()
    {
        if (m_iGrupo == IdGrupo.Val.GRUPO_MOCHILA)
        {
            return null; //En la mochila, no desvelar los tooltip porque el jugador no conoce el que lleva. Mejor no dar pistas.
        }
        else if (m_uiHTip != Globals.UI32_ERROR)
        {
            GetToolTip_szToolTip = "";
            if (m_pTerminal.GetToolTip(m_iDueno, m_IdElem, Globals.g_pGestorStrGlobal.FindString(m_uiHTip, false), m_JVKey, ref GetToolTip_szToolTip, 2))
            {
                return GetToolTip_szToolTip;
            }
            else
            {
                GetToolTip_szToolTip = Globals.g_pGestorStrGlobal.FindString(m_uiHTip, false);
                GetToolTip_szToolTip += " ";

                string szCombinacion = "";
                Globals.g_pGestorAplicacion.GetMapeadorInput().GetLitCombJVKey(m_JVKey, ref szCombinacion, 2u, true);
                GetToolTip_szToolTip += szCombinacion;

                return GetToolTip_szToolTip;
            }
        }
        return null;
    }

    //Devuelve el UINT sin resolver a string...por si lo queremos decorar de alg@na forma
    public uint GetHTip()
    {
        return m_uiHTip;
    }

    public CTerminal GetTerminal()
    {
        return m_pTerminal;
    }

    public bool GetBloqueado()
    {
        return m_bBloqueado;
    }

    //Algunos controles deberan notificar sus cambios a otros
    public void SetControlANotificar(CControlTerminal pControlNotificar)
    {
        m_pControlNotificar = pControlNotificar;
    }

    //Para los control cuyo objetivo es cosas que estan prestablecidas en la terminal (ahora mismo todos, por cableado...y que nadie se entere)
    public virtual void SetParam(TEstadoControl pEstadoControl)
    {
        // The base only applies availability; derived overrides also push the state parameters
        // into their window.
        if (m_IdElem == pEstadoControl.IdElem)
        {
            HazDisponible(pEstadoControl.bDisponible);
        }
    }

    //Para los control cuya informacion detallada necesita saber quien hay en otro control (controles de caras multiples: lista de iconos de persoanje, de secuencia, puntos de pais, etc
    public virtual void InsertaControlANotificar(CControlTerminal pControlNotificar)
    {
        //no hace nada
    }

    public virtual bool Autogestiona()
    {
        return false;
    }

    /// <summary>
    /// Terminal first, then the parent; for the face scroll controls the parent is the face
    /// manager, which scrolls the row.
    /// </summary>
    public virtual void NotificaClickLeft()
    {
        //Notificamos al terminal del click del control
        if (m_pTerminal != null)
        {
            m_pTerminal.NotificaLeftClick(m_iDueno, m_IdElem);
        }

        //Por si estamops dentro de otro control
        if (m_pControlNotificar != null)
        {
            m_pControlNotificar.NotificaClickLeftFromControl(this);
        }
    }

    public virtual void NotificaClickRight()
    {
        //Notificamos al terminal del click del control
        if (m_pTerminal != null)
        {
            m_pTerminal.NotificaRightClick(m_iDueno, m_IdElem);
        }

        //Por si estamops dentro de otro control
        if (m_pControlNotificar != null)
        {
            m_pControlNotificar.NotificaClickRightFromControl(this);
        }
    }

    //Para los control cuya informacion detallada necesita saber quien hay en otro control (controles de caras multiples: lista de iconos de persoanje, de secuencia, puntos de pais, etc
    public virtual void NotificaClickLeftFromControl(CControlTerminal UnnamedParameter_pControl)
    {
        //nada
    }

    //Para los control cuya informacion detallada necesita saber quien hay en otro control (controles de caras multiples: lista de iconos de persoanje, de secuencia, puntos de pais, etc
    public virtual void NotificaClickRightFromControl(CControlTerminal UnnamedParameter_pControl)
    {
        //nada
    }

    public void AbandonaModoVideo(TVideoMode pVideoMode)
    {
        if (m_pVentanaControl != null)
        {
            m_pVentanaControl.AbandonaModoVideo(pVideoMode);
        }
    }

    public void EntraEnModoVideo(TVideoMode pVideoMode)
    {
        if (m_pVentanaControl != null)
        {
            m_pVentanaControl.EntraEnModoVideo(pVideoMode);
        }
    }

    //Mensajes para los controles que interaccionen entre si
    public virtual void RecibeMensaje(uint uiMensaje, System.Object objParam)
    {
        //No se hace nada. Redefinir para los hijos que lo quieran
    }

    //De quien cuelga sabe que alguien le ha cambiado su estatus...no tenemos a quien darle la actualizacion
    public virtual void NotificaCambioEnMuestraOculta(CControlTerminal UnnamedParameter_pControl)
    {

    }

    //De quien cuelga sabe que alguien le ha cambiado su estatus...no tenemos a quien darle la actualizacion
    public virtual void NotificaCambioEnDisponible(CControlTerminal UnnamedParameter_pControl)
    {

    }

    //Una zona de interaccion es sensible a las posiciones de tareas de clicks y de dibujarfondos en el modo GameMode
    //Su representacion es un rectangulo de coordenadas (en resolucion base)
    //Devuelve la coordenada x,y de la zona de interaccion
    public virtual TVectorI2 GetCoords()
    {
        CVentanaControlTerminal pVentanaControl = GetVentanaControlTerminal();
        if (pVentanaControl == null)
        {
            // Controls without a window report (-1, -1).
            return new TVectorI2(-1, -1);
        }
        return pVentanaControl.GetCoords();
    }

    //Semejante al GetCoords
    public virtual void SetCoords(TVectorI2 v2Coords)
    {
        CVentanaControlTerminal pVentanaControl = GetVentanaControlTerminal();
        if (pVentanaControl != null)
        {
            pVentanaControl.SetCoords(v2Coords);
        }
    }

    protected bool SiDependoDeOtroPermitesQueMeVisualize()
    {
        // With no parent the control may always be shown; otherwise the parent decides.
        return m_pControlNotificar == null || m_pControlNotificar.PermitesQueMeVisualize(this);
    }

    protected virtual bool PermitesQueMeVisualize(CControlTerminal pControl)
    {
        return true; //Por defecto cualquiera...ya se tratara de afinar mas
    }

    /// <summary>
    /// Looks up the layout named by the LAYOUT key in the terminal and falls back to the control's
    /// own CMsb when the terminal returns none.
    /// </summary>
    protected CMsb FindLayoutMsb(CMsb pMsb)
    {
        CMsb pMsbLayout;
        string szLayout = pMsb.FindKeyedStr("LAYOUT", "");

        //Si nos han especificado un layout..miramos antes en la terminal
        pMsbLayout = m_pTerminal.FindMsbOfLayout(szLayout);

        //Sino ha sido posible encontrar ningun layout enlazado, hago que el layout de este objeto sea el de su creador
        if (pMsbLayout == null)
        {
            pMsbLayout = pMsb;
        }

        return pMsbLayout;
    }

    /// <summary>
    /// Returns null here, so the button and face windows receive no bitmap info from this class.
    /// </summary>
    protected TInfoBmpsBotones FindInfoBmps(CMsb pMsb)
    {
        return null;
    }

    /// <summary>
    /// Puts every base field back to its empty value; fields declared in derived classes are left
    /// as they are.
    /// </summary>
    private void BorraVars()
    {
        m_IdElem = IdElem.Val.ELEM_NULO;
        m_pTerminal = null;
        m_iDueno = 0;
        m_pVentanaControl = null;
        m_bDisponible = false;
        m_bMuestra = false;
        m_bBloqueado = false;
        m_iGrupo = IdGrupo.Val.GRUPO_NULO;
        m_pControlNotificar = null;
        m_JVKey = TJVKey.JVK_NINGUNA;
        m_uiHTip = Globals.UI32_ERROR;
    }

    /// <summary>
    /// Does not destroy the window, whose parent owns it; the reference is dropped only when the
    /// window is no longer ok or has lost its manager, and kept otherwise.
    /// </summary>
    private void LiberaVars()
    {
        //El padre se encargara del delete
        if (m_pVentanaControl != null)
        {
            bool bSiAunExisteVentana = (m_pVentanaControl.IsOk() && m_pVentanaControl.GetGestor() != null);

            if (!bSiAunExisteVentana) //La ventana depende de padre y quizas ya lo han liberado
            {
                m_pVentanaControl = null; //Puede que liberen, generen una nueva y reuulitlicen la ventana. El hermano que esta inservible en lugar de apuntar a NULL? suicidio
            }
        }
    }

}
#endregion

#region ControlTerminalBarra
/// <summary>
/// Control that shows a percentage bar through a CVentanaControlTerminalBarrita.
/// </summary>
public class CControlTerminalBarra : CControlTerminal
{
    public CControlTerminalBarra()
    {
    }

    /// <summary>
    /// The BorraVars and LiberaVars called in this class are its own empty private methods; base
    /// fields are reset inside base.Init. The window is made only after base.Init, which clears
    /// m_pVentanaControl, and on any failure base.End undoes the base part.
    /// </summary>
    public override int Init(CTerminal pTerminal, int iDueno, CMsb pMsb, CControlTerminal pControlNotificar)
    {
        int iRes = Base.RET_OK;
        End();
        BorraVars();

        if (base.Init(pTerminal, iDueno, pMsb, pControlNotificar) != Base.RET_OK)
        { iRes = Base.RET_FAIL; }

        CVentanaControlTerminalBarrita pVenBarra = null;
        if (iRes == Base.RET_OK)
        {
            pVenBarra = new CVentanaControlTerminalBarrita();
            iRes = (pVenBarra != null ? Base.RET_OK : Base.RET_FAIL);
        }

        // Assigned before the window's Init, which receives this control; if base.Init failed the
        // reference is null.
        m_pVentanaControl = pVenBarra;

        if (iRes == Base.RET_OK)
        {
            iRes = pVenBarra.Init(this, pMsb);
        }

        if (iRes != Base.RET_OK)
        {
            LiberaVars();
            base.End();
        }

        // Returns the window's Init result directly rather than IsOk.
        return iRes;
    }

    public override void End()
    {
        // Acts only on an initialised control; base.End then clears m_bOk.
        if (m_bOk)
        {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Ignores states for another element; otherwise pushes the percentage and element id into the
    /// bar, then updates availability, which may notify the parent.
    /// </summary>
    public override void SetParam(TEstadoControl pEstadoControl)
    {
        if (m_pVentanaControl != null && pEstadoControl.IdElem == m_IdElem)
        {
            CVentanaControlTerminalBarrita pVenBarra = (CVentanaControlTerminalBarrita)m_pVentanaControl;

            pVenBarra.SetBarrita(pEstadoControl.Parametros.Barra.iPorcentaje);
            pVenBarra.SetIdElem(pEstadoControl.IdElem);
            HazDisponible(pEstadoControl.bDisponible);
        }
    }

    private void BorraVars()
    {
    }

    private void LiberaVars()
    {
    }
}
#endregion

#region ControlTerminalBoton
public class CControlTerminalBoton : CControlTerminal
{
    public CControlTerminalBoton()
    {
    }

    /// <summary>
    /// Same sequence as the bar control, except the window also receives the layout from
    /// FindLayoutMsb and the bitmap info from FindInfoBmps.
    /// </summary>
    public override int Init(CTerminal pTerminal, int iDueno, CMsb pMsb, CControlTerminal pControlNotificar)
    {
        int iRes = Base.RET_OK;
        End();
        BorraVars();

        if (base.Init(pTerminal, iDueno, pMsb, pControlNotificar) != Base.RET_OK)
        { iRes = Base.RET_FAIL; }

        CVentanaControlTerminalBoton pVenBoton = null;
        if (iRes == Base.RET_OK)
        {
            pVenBoton = new CVentanaControlTerminalBoton();
            iRes = (pVenBoton != null ? Base.RET_OK : Base.RET_FAIL);
        }

        m_pVentanaControl = pVenBoton;

        if (iRes == Base.RET_OK)
        {
            iRes = pVenBoton.Init(this, FindLayoutMsb(pMsb), FindInfoBmps(pMsb));
        }

        if (iRes != Base.RET_OK)
        {
            LiberaVars();
            base.End();
        }

        return iRes;
    }

    public override void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Copies the item parameters into the button window and mirrors bBloqueado into m_bBloqueado
    /// so GetBloqueado reports it.
    /// </summary>
    public override void SetParam(TEstadoControl pEstadoControl)
    {
        if (m_pVentanaControl != null && pEstadoControl.IdElem == m_IdElem)
        {
            CVentanaControlTerminalBoton pVenBoton = (CVentanaControlTerminalBoton)m_pVentanaControl;

            pVenBoton.SetIluminado(pEstadoControl.Parametros.Item.bIluminado);
            pVenBoton.SetSecuencia(pEstadoControl.Parametros.Item.iSec);
            pVenBoton.SetNumero(pEstadoControl.Parametros.Item.iNum);
            pVenBoton.SetRojo(pEstadoControl.Parametros.Item.bNumRojo);
            pVenBoton.SetIdElem(pEstadoControl.IdElem);
            pVenBoton.SetBloqueado(pEstadoControl.Parametros.Item.bBloqueado);

            m_bBloqueado = pEstadoControl.Parametros.Item.bBloqueado;

            //Si es botón de fight o botón de brainwash,
            //podemos poner la tecla que lo activaría
            if ((GetGrupo() == (int)IdGrupo.Val.GRUPO_FIGHT2 || GetGrupo() == (int)IdGrupo.Val.GRUPO_BRAINWASH))
            {
                pVenBoton.SetTecla(GetJVKey());
            }
            else
            {
                pVenBoton.SetTecla(TJVKey.JVK_NINGUNA);
            }

            HazDisponible(pEstadoControl.bDisponible);
        }
    }

    private void BorraVars()
    {
    }

    private void LiberaVars()
    {
    }
}
#endregion

#region ControlTerminalCara
public class CControlTerminalCara : CControlTerminal
{
    public CControlTerminalCara()
    {
    }

    /// <summary>
    /// Initialises the base, then a CVentanaControlTerminalCara with layout and bitmap info. The
    /// result is IsOk, so a window failure after a successful base reports failure, since base.End
    /// cleared m_bOk.
    /// </summary>
    public override int Init(CTerminal pTerminal, int iDueno, CMsb pMsb, CControlTerminal pControlNotificar)
    {
        int iRes = Base.RET_OK;
        End();
        BorraVars();

        if (iRes == Base.RET_OK)
        {
            iRes = base.Init(pTerminal, iDueno, pMsb, pControlNotificar);
        }

        CVentanaControlTerminalCara pVenCara = null;
        if (iRes == Base.RET_OK)
        {
            pVenCara = new CVentanaControlTerminalCara();
            iRes = (pVenCara != null ? Base.RET_OK : Base.RET_FAIL);
        }

        m_pVentanaControl = pVenCara;

        if (iRes == Base.RET_OK)
        {
            iRes = pVenCara.Init(this, FindLayoutMsb(pMsb), FindInfoBmps(pMsb));
        }

        if (iRes != Base.RET_OK)
        {
            LiberaVars();
            base.End();
        }

        return IsOk() ? Base.RET_OK : Base.RET_FAIL;
    }

    public override void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Pushes highlight, life percentage, alive flag, ally id and facial aspect into the face
    /// window, then availability, which reaches CControlTerminalGestorCaras when it is the parent.
    /// </summary>
    public override void SetParam(TEstadoControl pEstadoControl)
    {
        if (m_pVentanaControl != null && pEstadoControl.IdElem == m_IdElem)
        {
            CVentanaControlTerminalCara pVenCara = (CVentanaControlTerminalCara)m_pVentanaControl;

            pVenCara.SetIluminado(pEstadoControl.Parametros.Cara.bIluminado);
            pVenCara.SetVida(pEstadoControl.Parametros.Cara.iPorcentajeVida);
            pVenCara.SetVivo(pEstadoControl.Parametros.Cara.bVivo);
            pVenCara.SetIdAliado(pEstadoControl.Parametros.Cara.iIdAliado);
            pVenCara.SetAspectoFacial(pEstadoControl.Parametros.Cara.iAspectoFacial);

            HazDisponible(pEstadoControl.bDisponible);
        }
    }

    private void BorraVars()
    {
    }

    private void LiberaVars()
    {
    }
}
#endregion

#region ControlTerminalCaraSeleccionada
public class CControlTerminalCaraSeleccionada : CControlTerminal
{
    public CControlTerminalCaraSeleccionada()
    {
        m_bOk = false;
    }

    /// <summary>
    /// The window is created and initialised only after base.Init succeeds, and m_bOk is set true
    /// once it is attached.
    /// </summary>
    public override int Init(CTerminal pTerminal, int iDueno, CMsb pMsb, CControlTerminal pControlNotificar)
    {
        End();
        BorraVars();

        int iRes = base.Init(pTerminal, iDueno, pMsb, pControlNotificar);
        if (iRes == Base.RET_OK)
        {
            CVentanaControlTerminalCaraSeleccionada pVenCaraSel = new CVentanaControlTerminalCaraSeleccionada();

            pVenCaraSel.Init(this, pMsb);

            m_pVentanaControl = pVenCaraSel;

            m_bOk = true;
        }

        if (iRes != Base.RET_OK)
        {
            LiberaVars();
            base.End();
        }

        return IsOk() ? Base.RET_OK : Base.RET_FAIL;
    }

    public override void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Only availability comes from the state; the window content changes through RecibeMensaje.
    /// </summary>
    public override void SetParam(TEstadoControl pEstadoControl)
    {
        if (m_pVentanaControl != null && pEstadoControl.IdElem == m_IdElem)
        {
            HazDisponible(pEstadoControl.bDisponible);
        }
    }

    /// <summary>
    /// Handles MSG_ESTABLECER_SECUENCIA_CARA_SELECCIONADA by asking the window's viewer for the
    /// requested sequences. objParam must be a TPeticionSecuenciaCaraSeleccionada, or the cast
    /// throws. Every message then goes to the base no-op.
    /// </summary>
    public override void RecibeMensaje(uint uiMensaje, System.Object objParam)
    {
        TMensaje Mensaje = (TMensaje)uiMensaje;
        if (Mensaje == TMensaje.MSG_ESTABLECER_SECUENCIA_CARA_SELECCIONADA)
        {
            CVentanaControlTerminalCaraSeleccionada pVenCaraSel = (CVentanaControlTerminalCaraSeleccionada)m_pVentanaControl;
            TPeticionSecuenciaCaraSeleccionada pPeticion = (TPeticionSecuenciaCaraSeleccionada)objParam;

            // uIdAnim2 equal to UINT32_MAX means there is no second animation, so a single
            // sequence is requested.
            if (pPeticion.uIdAnim2 != Constants.UINT32_MAX)
            {
                pVenCaraSel.Get_Visor().PedirSecuencias((int)pPeticion.IdSecV, (int)pPeticion.uIdAnim, pPeticion.bCacheable, (uint)pPeticion.iIncRojos, pPeticion.bForzar, (int)pPeticion.uIdAnim2, pPeticion.bCacheable2, (uint)pPeticion.iIncRojos2);
            }
            else
            {
                pVenCaraSel.Get_Visor().PedirSecuencia((int)pPeticion.IdSecV, (int)pPeticion.uIdAnim, pPeticion.bCacheable, (uint)pPeticion.iIncRojos, pPeticion.bForzar, false);
            }
            // A sequence request makes the control available, notifying the parent if it was not.
            HazDisponible(true);
        }

        base.RecibeMensaje(uiMensaje, objParam);
    }

    private void BorraVars()
    {
    }

    private void LiberaVars()
    {
    }
}
#endregion

#region ControlTerminalContador
public class CControlTerminalContador : CControlTerminal
{
    public CControlTerminalContador()
    {
    }

    /// <summary>
    /// Same order as the other controls; m_pVentanaControl is assigned only once the window exists,
    /// and the window then reads pMsb.
    /// </summary>
    public override int Init(CTerminal pTerminal, int iDueno, CMsb pMsb, CControlTerminal pControlNotificar)
    {
        int iRes = Base.RET_OK;
        End();
        BorraVars();

        if (iRes == Base.RET_OK)
        {
            iRes = base.Init(pTerminal, iDueno, pMsb, pControlNotificar);
        }

        CVentanaControlTerminalContador pVentanaFin = null;
        if (iRes == Base.RET_OK)
        {
            pVentanaFin = new CVentanaControlTerminalContador();
            iRes = (pVentanaFin != null ? Base.RET_OK : Base.RET_FAIL);
        }

        if (iRes == Base.RET_OK)
        {
            m_pVentanaControl = pVentanaFin;
        }

        if (iRes == Base.RET_OK)
        {
            iRes = pVentanaFin.Init(this, pMsb);
        }

        if (iRes != Base.RET_OK)
        {
            LiberaVars();
            base.End();
        }

        return iRes;
    }

    public override void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            base.End();
        }

    }

    /// <summary>
    /// Passes minutes, seconds, tenths and the show-minutes flag to the window in one call.
    /// </summary>
    public override void SetParam(TEstadoControl pEstadoControl)
    {
        if (m_pVentanaControl != null && pEstadoControl.IdElem == m_IdElem)
        {
            CVentanaControlTerminalContador pVenFin = (CVentanaControlTerminalContador)m_pVentanaControl;
            pVenFin.SetData(pEstadoControl.Parametros.Contador.iMinutos, pEstadoControl.Parametros.Contador.iSegundos, pEstadoControl.Parametros.Contador.iDecimas, pEstadoControl.Parametros.Contador.bMuestraMins);
            HazDisponible(pEstadoControl.bDisponible);
        }
    }

    /// <summary>
    /// Counters cannot be selected, unlike the base default.
    /// </summary>
    public override bool GetSeleccionable()
    {
        return false;
    }

    private void BorraVars()
    {
    }

    private void LiberaVars()
    {
    }

}
#endregion

#region ControlTerminalGestorCaras
/// <summary>
/// Parent of the face controls and of the two face scroll controls; it has no window and keeps its
/// own coordinates.
/// </summary>
public class CControlTerminalGestorCaras : CControlTerminal
{
    /// <summary>
    /// Row width: at most this many faces are placed and allowed to be visible at once.
    /// </summary>
    private const int MAXCARASVISIBLES = 6;
    /// <summary>
    /// Position in the available list of the first face shown; SiguienteCara caps it at count minus
    /// MAXCARASVISIBLES and AnteriorCara keeps it at zero or above.
    /// </summary>
    int m_iPrimerVisible;

    /// <summary>
    /// Scroll controls, recognised by ELEM_SCROLLCARASIZDA and ELEM_SCROLLCARASDCHA in
    /// InsertaControlANotificar.
    /// </summary>
    private CControlTerminal m_pControlIzda;
    private CControlTerminal m_pControlDcha;

    /// <summary>
    /// Row origin read from COORDS; GetCoords and SetCoords use it in place of a window.
    /// </summary>
    TVectorI2 m_vi2Coords;
    /// <summary>
    /// Set whenever the list or the scroll position changes; Autogestiona rebuilds the row only
    /// while it is set.
    /// </summary>
    bool m_bRecalcularPosicionesDeLasCaras;

    CLinkedListPtrIterator<CControlTerminal> m_CControlTerminal_Iter = new CLinkedListPtrIterator<CControlTerminal>();
    /// <summary>
    /// Face controls currently available, in the order the iterator walks them during layout.
    /// </summary>
    CLinkedListPtr<CControlTerminal> m_ListaControlesCarasDisponible = new CLinkedListPtr<CControlTerminal>();
    /// <summary>
    /// Faces placed by the last layout; PermitesQueMeVisualize answers from this array, so it
    /// reflects the last Autogestiona run.
    /// </summary>
    CControlTerminal[] m_paControlesCarasVisibles = new CControlTerminal[MAXCARASVISIBLES];
    
    

    public CControlTerminalGestorCaras()
    {
    }

    /// <summary>
    /// COORDS is read before base.Init, whose reset leaves m_vi2Coords alone, so the value
    /// survives. A missing COORDS sets the origin to (0, 0) and, if base.Init succeeded, tears the
    /// base down again so IsOk reports failure.
    /// </summary>
    public override int Init(CTerminal pTerminal, int iDueno, CMsb pMsb, CControlTerminal pControlNotificar)
    {
        int iRes = Base.RET_OK;
        End();
        BorraVars();

        if (iRes == Base.RET_OK)
        {
            CMsb pCoords = pMsb.FindKey("COORDS");
            if (pCoords != null)
            {
                pCoords.GetVectorI2(ref m_vi2Coords);
            }
            else
            {
                m_vi2Coords = new TVectorI2(0, 0);
            }

            iRes = (pCoords != null ? Base.RET_OK : Base.RET_FAIL);
        }

        if (base.Init(pTerminal, iDueno, pMsb, pControlNotificar) == Base.RET_OK && iRes != Base.RET_OK)
        {
            LiberaVars();
            base.End();
        }

        return IsOk() ? Base.RET_OK : Base.RET_FAIL;
    }

    public override void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            base.End();
        }
    }

    //Cuanto un control organizador de otros controles (este por ejemplo organiza los que para caras) cambia de 
    //disponibilidad..debe avisar a su responsable padre
    public override void NotificaCambioEnDisponible(CControlTerminal pControlCara)
    {
        // Scroll controls are ignored. For a face, the list gains or loses it, the row scrolls
        // back to the first face and a relayout is requested.
        if (pControlCara.GetIdElem() != IdElem.Val.ELEM_SCROLLCARASIZDA && pControlCara.GetIdElem() != IdElem.Val.ELEM_SCROLLCARASDCHA)
        {
            m_bRecalcularPosicionesDeLasCaras = true;
            m_iPrimerVisible = 0;
            if (pControlCara.GetDisponible())
            {
                //Se le instala el control a la lista solo si este está disponible
                m_ListaControlesCarasDisponible.Inserta(pControlCara);
            }
            else
            {
                m_ListaControlesCarasDisponible.Saca(pControlCara);
            }
        }
    }

    /// <summary>
    /// When a relayout is pending, fills the visible array with up to MAXCARASVISIBLES faces
    /// starting at m_iPrimerVisible. It then places the left scroll, the faces and the right scroll
    /// from left to right, each advancing x by its width. It returns true in every case.
    /// </summary>
    public override bool Autogestiona()
    {
        if (m_bRecalcularPosicionesDeLasCaras)
        {
            HUD_CharacterSelect.Instance().GetCurrentValidHeads();
            int i, j;
            TVectorI2 v2Coords;

            for (i = 0; i < MAXCARASVISIBLES; i++)
            {
                m_paControlesCarasVisibles[i] = null;
            }

            i = 0;
            j = 0;

            m_CControlTerminal_Iter.Set(m_ListaControlesCarasDisponible, true);
            // j counts every list entry and i only those taken, so the first m_iPrimerVisible
            // entries are skipped; with 8 faces and m_iPrimerVisible 2, entries 2 to 7 fill slots
            // 0 to 5.
            while (!m_CControlTerminal_Iter.IsAtEnd && i < MAXCARASVISIBLES)
            {
                if (j >= m_iPrimerVisible)
                {
                    CControlTerminal pControlCara = (CControlTerminal)m_CControlTerminal_Iter;
                    m_paControlesCarasVisibles[i] = pControlCara;
                    ++i;
                }
                ++m_CControlTerminal_Iter;
                ++j;
            }
            m_CControlTerminal_Iter.End();

            v2Coords = GetCoords();

            if (m_pControlIzda != null)
            {
                // With 3D faces the left scroll sits 12 right of the origin, otherwise 10 above
                // it; either way x advances by the scroll's own width, not by the offset.
                if (Globals.g_pPreferencias.GetConCaras3D())
                {
                    m_pControlIzda.SetCoords(new TVectorI2(v2Coords.x + 12, v2Coords.y));
                }
                else
                {
                    m_pControlIzda.SetCoords(new TVectorI2(v2Coords.x, v2Coords.y - 10));
                }
                v2Coords.x += m_pControlIzda.GetRect().w;
            }

            // Example: origin x 100, a left scroll 20 wide and three faces 40 wide put the faces
            // at x 120, 160 and 200 and the right scroll at 240.
            for (i = 0; i < MAXCARASVISIBLES; ++i)
            {
                if (m_paControlesCarasVisibles[i] != null)
                {
                    m_paControlesCarasVisibles[i].SetCoords(v2Coords);
                    v2Coords.x += m_paControlesCarasVisibles[i].GetRect().w;
                }
            }

            // The right scroll goes just after the last placed face, 10 higher when faces are not
            // 3D.
            if (m_pControlDcha != null)
            {
                if (Globals.g_pPreferencias.GetConCaras3D())
                {
                    m_pControlDcha.SetCoords(new TVectorI2(v2Coords.x, v2Coords.y));
                }
                else
                {
                    m_pControlDcha.SetCoords(new TVectorI2(v2Coords.x, v2Coords.y - 10));
                }
            }

            m_bRecalcularPosicionesDeLasCaras = false;
        }

        return true;
    }

    /// <summary>
    /// Scroll controls are remembered by element id; a face joins the list only if already
    /// available, and one that becomes available later arrives through NotificaCambioEnDisponible.
    /// </summary>
    public override void InsertaControlANotificar(CControlTerminal pControlCara)
    {
        if (pControlCara.GetIdElem() == IdElem.Val.ELEM_SCROLLCARASIZDA)
        {
            m_pControlIzda = pControlCara;
        }
        else if (pControlCara.GetIdElem() == IdElem.Val.ELEM_SCROLLCARASDCHA)
        {
            m_pControlDcha = pControlCara;
        }
        else
        {
            //Se le instala el control a la lista solo si este está disponible
            if (pControlCara.GetDisponible())
            {
                m_ListaControlesCarasDisponible.Inserta(pControlCara);
            }
        }
    }

    //protected: Decime si a este bicho considerado un control en si mismo en la lista que gestiono...debo mostrarlo/visiualizarlo
    protected override bool PermitesQueMeVisualize(CControlTerminal pControl)
    {
        bool bRes = false;
        if (pControl.GetIdElem() == IdElem.Val.ELEM_SCROLLCARASIZDA)
        {
            //El scroll de la izquierda de cara solo lo puedes visualizar si estas en rango de mostrar apuntes a la izquierda
            bRes = (m_iPrimerVisible > 0);
        }
        else if (pControl.GetIdElem() == IdElem.Val.ELEM_SCROLLCARASDCHA)
        {
            //El scroll de la derecha de cara solo lo puedes visualizar si estas en rango de mostrar apuntes a la derecha
            bRes = ((uint)(m_iPrimerVisible + MAXCARASVISIBLES) < m_ListaControlesCarasDisponible.Cuenta());
        }
        else
        {
            //Pues si estas en el grupo de caras disponibles en este momento...visual
            int i;
            for (i = 0; i < MAXCARASVISIBLES && !bRes; i++)
            {
                bRes = (m_paControlesCarasVisibles[i] == pControl);
            }
        }

        return bRes;
    }

    //De quien cuelga un control notifica que un huevo suyo ha sido clickado
    public override void NotificaClickLeftFromControl(CControlTerminal pControl)
    {
        // Scroll clicks move the row by one face; clicks from faces are ignored here.
        if (pControl.GetIdElem() == IdElem.Val.ELEM_SCROLLCARASIZDA)
        {
            AnteriorCara();
        }
        else if (pControl.GetIdElem() == IdElem.Val.ELEM_SCROLLCARASDCHA)
        {
            SiguienteCara();
        }
    }

    //Una zona de interaccion es sensible a las posiciones de tareas de clicks y de dibujarfondos en el modo GameMode
    //Su representacion es un rectangulo de coordenadas (en resolucion base)
    //Devuelve la coordenada x,y de la zona de interaccion
    public override TVectorI2 GetCoords()
    {
        return m_vi2Coords; //separado de la ventana
    }

    //Semejante al GetCoords
    public override void SetCoords(TVectorI2 vi2Coords)
    {
        m_vi2Coords = vi2Coords;
    }

    private void BorraVars()
    {
        m_iPrimerVisible = 0;

        m_pControlIzda = null;
        m_pControlDcha = null;
        m_bRecalcularPosicionesDeLasCaras = true;

        for (int i = 0; i < MAXCARASVISIBLES; ++i)
        {
            m_paControlesCarasVisibles[i] = null;
        }
    }

    private void LiberaVars()
    {
        //Controles
        //Liberadoss en padre

        //Lista de controles caras disponilbes
        m_CControlTerminal_Iter.Set(m_ListaControlesCarasDisponible, true);
        while (!m_CControlTerminal_Iter.IsAtEnd) 
        {
            m_CControlTerminal_Iter.BorraAct();
        }
        m_CControlTerminal_Iter.End();
    }

    /// <summary>
    /// Advances one face but never past iCuenta minus MAXCARASVISIBLES: with 8 faces it goes 0, 1,
    /// 2 and stays at 2; with 6 or fewer faces it stays at 0.
    /// </summary>
    private void SiguienteCara()
    {
        int iCuenta = (int)m_ListaControlesCarasDisponible.Cuenta();
        if (iCuenta > MAXCARASVISIBLES)
        {
            if (m_iPrimerVisible >= iCuenta - MAXCARASVISIBLES)
            {
                m_iPrimerVisible = iCuenta - MAXCARASVISIBLES;
            }
            else
            {
                m_iPrimerVisible++;
            }
        }
        else
        {
            //Todos son visibles
            m_iPrimerVisible = 0;
        }

        m_bRecalcularPosicionesDeLasCaras = true;
    }

    private void AnteriorCara()
    {
        // Post-decrement: from 0 the value briefly becomes -1 and is reset to 0; otherwise it
        // steps back by one, such as 2 to 1.
        if (m_iPrimerVisible-- == 0)
        {
            m_iPrimerVisible = 0;
        }

        m_bRecalcularPosicionesDeLasCaras = true;
    }

    /// <summary>
    /// Returns the available-face list that Autogestiona lays out.
    /// </summary>
    public CLinkedListPtr<CControlTerminal> GetCurrentValidHeads()
    {
        return m_ListaControlesCarasDisponible;
    }
}
#endregion

#region ControlTerminalLibreta
/// <summary>
/// Notebook control whose window takes a bitmap name and a set of coordinates supplied by the
/// caller.
/// </summary>
public class CControlTerminalLibreta : CControlTerminal
{
    public CControlTerminalLibreta()
    {
    }

    /// <summary>
    /// An extra Init overload rather than an override, so only calls with these arguments create
    /// the notebook window. The window is made after base.Init succeeds, and a window failure
    /// undoes the base part.
    /// </summary>
    public int Init(CTerminal pTerminal, int iDueno, CMsb pMsb, CControlTerminal pControlNotificar, string pacBmp, int Xm1, int Xl0, int Yl0, int Xl1, int Yl1, int OffsetX, int OffsetY)
    {
        int iRes = Base.RET_OK;
        End();
        BorraVars();

        if (base.Init(pTerminal, iDueno, pMsb, pControlNotificar) == Base.RET_OK)
        {
            //Creamos la ventana asociada
            if (iRes == Base.RET_OK)
            {
                CVentanaControlTerminalLibreta pVenNotebook = new CVentanaControlTerminalLibreta();

                m_pVentanaControl = pVenNotebook;
                if (pVenNotebook.Init(this, pMsb, pacBmp, Xm1, Xl0, Yl0, Xl1, Yl1, OffsetX, OffsetY) != Base.RET_OK)
                {
                    iRes = Base.RET_FAIL;
                }
            }

            if (iRes != Base.RET_OK)
            {
                LiberaVars();
                base.End();
            }
        }

        return IsOk() ? Base.RET_OK : Base.RET_FAIL;
    }

    public override void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            base.End();
        }
    }

    private void BorraVars()
    {
    }

    private void LiberaVars()
    {
    }
}
#endregion
