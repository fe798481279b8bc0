/*
 * A grappling cursor with three uses: hooking onto a window or unhooking through it, hooking onto
 * a wall, and laying a cable between two points. The cable takes two clicks. The first, on a solid
 * wall, stores the point in m_PosPunto1 and sends V_GUARDA_PRIMERA_POSICION_CABLE_GARFIO. Once
 * FlagsGenerales2 bits 2048 and 16384 are set, a second click within range of that point sends
 * V_PON_GARFIO. GetCursorGrafico and EvVisor_ClickEnMundo test the cases in the same order, so the
 * graphic shows the verb a left click would send.
 */
using Unity.Mathematics;
using UnityEngine;

public class CCursorGarfioSimple : CCursorLogicoSimple
{
    private const float ALTURA_SEPARACION_ACCION_GARFIO = 50f;

    /// <summary>
    /// The first cable point. It is written by the click handler, zeroed by BorraVars, and saved
    /// with the cursor. GetCursorGrafico and the second click measure against it.
    /// </summary>
    private TVector3 m_PosPunto1;

    public CCursorGarfioSimple()
    {
    }

    public override int Init()
    {
        this.BorraVars();
        return base.Init();
    }

    public override void End()
    {
        if (this.IsOk())
        {
            this.LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Only windows react, and only when the hook can be hung on this window or unhooked through
    /// its sibling. A null CBicho or any other type returns false.
    /// </summary>
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
    {
        bool puedeColgar = false;
        bool puedeDescolgar = false;
        if (pBicho != null)
        {
            if (pBicho.GetTipoBicho() == TipoBicho.TPB_VENTANA)
            {
                puedeColgar = this.PuedeColgarGarfioEnVentana(pBicho);
                puedeDescolgar = this.PuedeDescolgarGarfioEnVentana(pBicho);
            }
        }
        return puedeColgar || puedeDescolgar;
    }

    /// <summary>
    /// The first matching case wins. While bit 2048 of FlagsGenerales2 is set, the window, wall and
    /// solid-wall cases are all skipped, and only GARFIO_PUNTO2 is possible, which also needs bit
    /// 16384. With null ally info the result stays NGARFIO.
    /// </summary>
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
        CursorGrafico.Val result = CursorGrafico.Val.NGARFIO;
        TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
        float distZ = 0f;
        if (infoAliado != null)
        {
            if (pDescPosCursor.pPared != null)
            {
                // distZ is the absolute gap between the hit height and the wall's GetZInicial. A
                // hit at 180 on a wall starting at 100 gives 80, which passes the > 50 test; a hit
                // at 140 gives 40, which fails.
                distZ = math.abs(pDescPosCursor.fZChoquePared - pDescPosCursor.pPared.GetZInicial());
            }
            if (pDescPosCursor.pBichoBajoCursor != null && this.EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado) && !infoAliado.FlagsGenerales2.IsSet(2048U))
            {
                result = CursorGrafico.Val.EGARFIO;
            }
            else if (pDescPosCursor.pPared != null && pDescPosCursor.pPared.PuedeColgarGancho(pDescPosCursor.PosMundo, true) && distZ > 50f && !infoAliado.FlagsGenerales2.IsSet(2048U))
            {
                result = CursorGrafico.Val.EGARFIO;
            }
            else if (!infoAliado.FlagsGenerales2.IsSet(2048U))
            {
                if (pDescPosCursor.pPared != null && pDescPosCursor.pSector != null && pDescPosCursor.pPared.EsParedSolida())
                {
                    result = CursorGrafico.Val.GARFIO;
                }
            }
            else if (infoAliado.FlagsGenerales2.IsSet(16384U))
            {
                // The second point must be within a Dist2Vector of 90000 from m_PosPunto1, with
                // the limit included.
                if (pDescPosCursor.pSector != null && GlobalMembers.Dist2Vector(this.m_PosPunto1, pDescPosCursor.PosMundo) <= 90000f)
                {
                    result = CursorGrafico.Val.GARFIO_PUNTO2;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Mirrors GetCursorGrafico, with flag standing for bit 2048 of FlagsGenerales2; flag is false
    /// when there is no ally info. Left clicks that match no case, and input types other than left
    /// clicks and right-unclick, send the default order.
    /// </summary>
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        if (pInfoPulsacion != null && pBichoSeleccionado != null)
        {
            TOrdenUsuario tordenUsuario = new TOrdenUsuario();
            tordenUsuario.RellenaValoresPorDefecto();
            TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
            float distZ = 0f;
            if (pDescPosCursor.pPared != null)
            {
                distZ = math.abs(pDescPosCursor.fZChoquePared - pDescPosCursor.pPared.GetZInicial());
            }
            TEvInput.TTipo tipo = pInfoPulsacion.pEvInput.Tipo;
            bool flag = pBichoSeleccionado.GetInfoAliado() != null && pBichoSeleccionado.GetInfoAliado().FlagsGenerales2.IsSet(2048U);
            if (tipo != TEvInput.TTipo.RIGHTUNCLICK)
            {
                if (tipo == TEvInput.TTipo.LEFTCLICK || tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
                {
                    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
                    {
                        tordenUsuario.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                    }
                    if (pDescPosCursor.pBichoBajoCursor != null && this.EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado) && !flag)
                    {
                        tordenUsuario.u.pBicho = pDescPosCursor.pBichoBajoCursor;
                        // Hanging is preferred when both actions are possible on the window. One
                        // of the two always holds here, because EsSensibleABicho passed.
                        if (this.PuedeColgarGarfioEnVentana(pDescPosCursor.pBichoBajoCursor))
                        {
                            tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_CUELGA_GARFIO_DE_VENTANA;
                        }
                        else if (this.PuedeDescolgarGarfioEnVentana(pDescPosCursor.pBichoBajoCursor))
                        {
                            tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_DESCUELGA_GARFIO_DE_VENTANA;
                        }
                    }
                    else if (pDescPosCursor.pPared != null && pDescPosCursor.pPared.PuedeColgarGancho(pDescPosCursor.PosMundo, true) && distZ > 50f && !flag)
                    {
                        tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_CUELGA_GARFIO_DE_PARED;
                        // InfoPared.Pos is created on demand so the position and sector can be
                        // written into it.
                        if (tordenUsuario.u.InfoPared.Pos == null)
                        {
                            tordenUsuario.u.InfoPared.Pos = new TDescriptorPosicion();
                        }
                        tordenUsuario.u.InfoPared.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
                        tordenUsuario.u.InfoPared.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
                        tordenUsuario.u.InfoPared.pPared = pInfoPulsacion.pDescPosCursor.pPared;
                    }
                    else
                    {
                        TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
                        if (infoAliado != null)
                        {
                            if (!infoAliado.FlagsGenerales2.IsSet(2048U))
                            {
                                if (pDescPosCursor.pPared != null && pDescPosCursor.pSector != null && pDescPosCursor.pPared.EsParedSolida())
                                {
                                    tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_GUARDA_PRIMERA_POSICION_CABLE_GARFIO;
                                    tordenUsuario.u.Pos.Posicion = pDescPosCursor.PosMundo;
                                    tordenUsuario.u.Pos.pSector = pDescPosCursor.pSector;
                                    // m_PosPunto1 is updated while the order is being built,
                                    // before MandaOrden runs, so later graphics and clicks measure
                                    // from this point.
                                    this.m_PosPunto1 = pDescPosCursor.PosMundo;
                                }
                            }
                            else if (infoAliado.FlagsGenerales2.IsSet(16384U))
                            {
                                if (pDescPosCursor.pSector != null && GlobalMembers.Dist2Vector(this.m_PosPunto1, pDescPosCursor.PosMundo) <= 90000f)
                                {
                                    tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_PON_GARFIO;
                                    tordenUsuario.u.Pos.Posicion = pDescPosCursor.PosMundo;
                                    tordenUsuario.u.Pos.pSector = pDescPosCursor.pSector;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Sent for every right-unclick, whatever the flags.
                tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_ANULA_TENDER_CABLE_GARFIO;
            }
            this.MandaOrden(tordenUsuario, false);
        }
    }

    /// <summary>
    /// Returns true unless ally info exists with bit 128 of FlagsGenerales set.
    /// </summary>
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
    {
        bool result = true;
        TInfoAliado infoAliado = pBichoManejable.GetInfoAliado();
        if (infoAliado != null && infoAliado.FlagsGenerales.IsSet(128U))
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// On read, BorraVars zeroes m_PosPunto1 first, so if the base fails the point stays zero.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        int result = 0;
        if (_pRW.IsReading())
        {
            this.BorraVars();
        }
        result = base.Serialise(_pRW);
        if (this.IsOk() && result == 0)
        {
            // The position is saved only when the base serialised successfully. The result check
            // inside can never be true.
            this.m_PosPunto1 = _pRW.savType(this.m_PosPunto1);
            if (result != 0)
            {
                this.LiberaVars();
                base.End();
            }
        }
        return result;
    }

    /// <summary>
    /// Asks the window's own TInfoVentana. Null info gives false.
    /// </summary>
    private bool PuedeColgarGarfioEnVentana(CBicho pVentana)
    {
        bool result = false;
        TInfoVentana tinfoVentana = (TInfoVentana)pVentana.GetInfoEspecial();
        if (tinfoVentana != null && tinfoVentana.PuedeColgarGancho())
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// The answer comes from the sibling returned by GetHermano, not from this window. It is true
    /// only when the sibling exists, has info, and its PuedeDescolgarGancho holds.
    /// </summary>
    private bool PuedeDescolgarGarfioEnVentana(CBicho pVentana)
    {
        bool result = false;
        TInfoVentana tinfoVentana = (TInfoVentana)pVentana.GetInfoEspecial();
        if (tinfoVentana != null)
        {
            CBicho hermano = tinfoVentana.GetHermano();
            TInfoVentana tinfoVentanaHermana = (hermano != null) ? ((TInfoVentana)hermano.GetInfoEspecial()) : null;
            if (tinfoVentanaHermana != null && tinfoVentanaHermana.PuedeDescolgarGancho())
            {
                result = true;
            }
        }
        return result;
    }

    private void BorraVars()
    {
        this.m_PosPunto1 = TVector3.Zero;
    }

    private void LiberaVars()
    {
    }
}
