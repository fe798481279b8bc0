/*
 * Keeps a rectangular viewport inside a limit polygon, which may be concave, for scroll, zoom,
 * goto and view changes. Each public entry turns the request into a corner-0 position and builds
 * the four-corner box with box_from_pos. It then branches on how many corners
 * get_num_puntos_dentro finds inside the limit. Scroll pushes outside corners back across the edge
 * they crossed, while zoom and goto slide in a box centred on the limit's bounding box; when all
 * corners are inside, punto_valido_4_dentro nudges the box off any limit vertex that pokes in. A
 * result that still fails es_posicion_visor_correcta either reverts to the current position or,
 * for zoom and goto, goes to zoom_ajustar_2, which changes the zoom around the box centre.
 */
using System;

public static class ControladorLimitesPoly
{
    // Indice de los ejes del verctor de 4 elementos "containertoquinas"

    private const int VB_TOP = 0;
    /// <summary>
    /// These edge indices follow the vertex order box_from_pos writes: edge k runs from vertex k to
    /// vertex k+1, and edge 3 wraps to vertex 0. VB_TOP is the edge that leaves the position corner
    /// along +x, and VB_RIGHT, VB_BOTTOM and VB_LEFT follow it round the box; punto_valido_4_dentro
    /// switches on these to pick the axis of its push.
    /// </summary>
    private const int VB_RIGHT = 1;
    private const int VB_BOTTOM = 2;
    private const int VB_LEFT = 3;

    private const int VB_LEFTUP = 0;
    private const int VB_RIGHTUP = 1;
    private const int VB_RIGHTDOWN = 2;
    private const int VB_LEFTDOWN = 3;

    /// <summary>
    /// Margin in map units added to, or taken off, the corrections so the box ends slightly past a
    /// limit edge or vertex instead of exactly on it; a vertex 3 units into the box gives a push of
    /// 3.1.
    /// </summary>
    private const float TOLERANCIA_EJES = 0.1f;

    //--------------------------------------------------------------------------------------------------------------------------
    public static TInfoPosVisor ELP_UserScroll(TVector2 vPosActual, float fZoomActual, TVectorI2 vSizeVisorPixel, CPolygon2Concavo pLimitePoly, TVector2 vScroll, ref TVector2 _pRetScroll)
    {
        // Convenience overload: the full overload computes the collision flag and it is discarded
        // here, while _pRetScroll is still filled when the caller passes a valid vector.
        bool bHaChocado = false;

        return ELP_UserScroll(vPosActual, fZoomActual, vSizeVisorPixel, pLimitePoly, vScroll, ref _pRetScroll, ref bHaChocado);
    } // ELP_UserScroll()

    public static TInfoPosVisor ELP_UserScroll(TVector2 vPosActual, float fZoomActual, TVectorI2 vSizeVisorPixel, CPolygon2Concavo pLimitePoly, TVector2 vScroll)
    {
        bool bHaChocado = false;
        // TVector2.Invalid makes the full overload skip its IsValid branch, so no clipped scroll
        // is computed for a caller that has nowhere to receive it.
        var vAuxiliar = TVector2.Invalid;

        return ELP_UserScroll(vPosActual, fZoomActual, vSizeVisorPixel, pLimitePoly, vScroll, ref vAuxiliar, ref bHaChocado);
    } // ELP_UserScroll()

    public static TInfoPosVisor ELP_UserScroll(TVector2 vPosActual, float fZoomActual, TVectorI2 vSizeVisorPixel, CPolygon2Concavo pLimitePoly, TVector2 vScroll, ref TVector2 _pRetScroll, ref bool _pbHaChocado)
    {
        // The box is moved by vScroll and corrected according to how many of its corners stay
        // inside the limit; if the corrections do not end in a valid box it reverts to vPosActual.
        // _pRetScroll receives the scroll actually applied, rescaled to the requested length, and
        // _pbHaChocado reports whether a correction ran.
        _pbHaChocado = false;
        // Length of the requested scroll, kept so a clipped scroll can be returned with the same
        // magnitude.
        float fModVectorScroll = GlobalMembers.ModVector(vScroll);

        TInfoPosVisor retorno = new TInfoPosVisor();
        retorno.fZoom = fZoomActual;

        // añadir posición actual y posición final
        GlobalMembers.AddVector(ref retorno.vPos, vPosActual, vScroll);

        CPolygon2 Pbox = new CPolygon2();
        // Candidate box at the scrolled position; its corners follow the order box_from_pos
        // writes, which the per-corner helpers depend on.
        box_from_pos(retorno.vPos, fZoomActual, vSizeVisorPixel, Pbox);

        bool StatusPosicionValida = false;
        TVector2 PosDelta;
        PosDelta = default(TVector2);
        // The number of corners inside the limit picks the strategy; box_from_pos always makes
        // four corners, so the count is 0 to 4.
        switch (get_num_puntos_dentro(Pbox, pLimitePoly))
        {
            case 0:
                // No corner inside: the move is refused, the collision flag stays false and, if
                // requested, the returned scroll equals the request.
                retorno.vPos = vPosActual;
                break;
            case 1:
                // One to three corners inside: each helper writes into PosDelta a displacement
                // that moves the outside corners back over the edges they crossed, and each one
                // returns true.
                StatusPosicionValida = punto_valido_1_dentro(ref PosDelta, Pbox, pLimitePoly, vScroll, fZoomActual, vSizeVisorPixel);
                break;
            case 2:
                StatusPosicionValida = punto_valido_2_dentro(ref PosDelta, Pbox, pLimitePoly, vScroll, fZoomActual, vSizeVisorPixel);
                break;
            case 3:
                StatusPosicionValida = punto_valido_3_dentro(ref PosDelta, Pbox, pLimitePoly, vScroll, fZoomActual, vSizeVisorPixel);
                break;
            case 4:
                // All corners inside: true only when a limit edge cuts into the box and a nonzero
                // push was computed; a box with no such edge is accepted unchanged.
                StatusPosicionValida = punto_valido_4_dentro(ref PosDelta, Pbox, pLimitePoly);
                break;
        }

        // Set whenever a correction ran, even if the corrected box later fails and the position
        // reverts.
        bool bHaChocadoScroll = false;
        if (StatusPosicionValida)
        {
            bHaChocadoScroll = true;
            // Apply the push and rebuild the box at the pushed position before testing it again.
            GlobalMembers.AddVector(ref retorno.vPos, retorno.vPos, PosDelta);
            box_from_pos(retorno.vPos, fZoomActual, vSizeVisorPixel, Pbox);
            // Second pass only when the pushed box is fully inside, because a concave limit can
            // still have vertices inside it; punto_valido_4_dentro pushes those out once more.
            if (get_num_puntos_dentro(Pbox, pLimitePoly) == 4u)
            {
                punto_valido_4_dentro(ref PosDelta, Pbox, pLimitePoly);
                GlobalMembers.AddVector(ref retorno.vPos, retorno.vPos, PosDelta);
                box_from_pos(retorno.vPos, fZoomActual, vSizeVisorPixel, Pbox);
                // From here StatusPosicionValida is true when the box is still not acceptable. If
                // the box was not fully inside after the first push, the flag keeps its true value
                // and the position reverts below.
                StatusPosicionValida = !es_posicion_visor_correcta(Pbox, pLimitePoly);
            }
        }

        // A correction that did not end in a valid box is discarded and the view stays where it
        // was.
        if (StatusPosicionValida)
        {
            retorno.vPos = vPosActual;
        }

        // Only filled when the caller passed a valid vector; the overload without outputs passes
        // Invalid to skip this.
        if (_pRetScroll.IsValid())
        {
            if (bHaChocadoScroll)
            {
                // hemos chocado, calculamos el scroll recortado
                GlobalMembers.SubVector(ref _pRetScroll, retorno.vPos, vPosActual);

                // The actual movement is kept only as a direction and rescaled to the requested
                // length: a request of (10,0) that ended as a movement of (3,4), length 5, comes
                // back as (6,8).
                float fModVectorPosActual = GlobalMembers.ModVector(_pRetScroll);

                if (fModVectorPosActual > 1.0f)
                {
                    GlobalMembers.NormalizeVector(ref _pRetScroll);
                    GlobalMembers.ScaleVector(ref _pRetScroll, _pRetScroll, fModVectorScroll);
                }
                else
                {
                    // A movement of one unit or less is reported as no scroll at all; this
                    // includes a full revert, which has length 0.
                    _pRetScroll = TVector2.Zero;
                }
            }
            else
            {
                // No collision: the whole requested scroll was applied, or it was refused in the
                // case where no corner was inside.
                _pRetScroll = vScroll;
            }
        }

        _pbHaChocado = bHaChocadoScroll;
        return retorno;
    } // ELP_UserScroll()

    //-----------------------------------------------------------------------------
    public static TInfoPosVisor ELP_UserZoom(TVector2 vPosActual, float fZoomActual, TVectorI2 vSizeVisorPixel, CPolygon2Concavo pLimitePoly, TVector2 vPosCenterDeseada, float fZoomDeseado)
    {
        // Places the box for fZoomDeseado so that its centre is vPosCenterDeseada, then corrects
        // it as ELP_Goto does. When the correction cannot give a valid box, zoom_ajustar_2 picks a
        // new zoom and position, so the returned zoom can differ from the one asked for.
        TInfoPosVisor retorno = new TInfoPosVisor();
        retorno.fZoom = fZoomDeseado;

        // Convert the requested centre into the corner-0 position at the new zoom, which is what
        // box_from_pos expects.
        CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref retorno.vPos, vPosCenterDeseada, retorno.fZoom, vSizeVisorPixel);

        bool bCorreccionValida = false;
        bool bMeterPuntoCentroide = false;
        var vCorreccion = TVector2.Zero;

        var Pnew = new CPolygon2();
        var Pant = new CPolygon2();
        var Pnew_corr = new CPolygon2();

        box_from_pos(retorno.vPos, fZoomDeseado, vSizeVisorPixel, Pnew);
        box_from_pos(vPosActual, fZoomActual, vSizeVisorPixel, Pant);

        // If any corner is outside, the box is rebuilt from the limit's centre instead of nudged;
        // with all four inside, only an edge cutting into the box needs handling.
        switch (get_num_puntos_dentro(Pnew, pLimitePoly))
        {
            case 0:
            case 1:
            case 2:
            case 3:
                bMeterPuntoCentroide = true;
                break;
            case 4:
                // A limit edge cuts into the box: push it off, then bCorreccionValida records
                // whether the result is still invalid. With no such edge the flag stays false, and
                // the requested zoom and centre are returned unchanged.
                if (punto_valido_4_dentro(ref vCorreccion, Pnew, pLimitePoly))
                {
                    GlobalMembers.AddVector(ref retorno.vPos, retorno.vPos, vCorreccion);
                    box_from_pos(retorno.vPos, fZoomDeseado, vSizeVisorPixel, Pnew);
                    bCorreccionValida = !es_posicion_visor_correcta(Pnew, pLimitePoly);
                }
                break;
            default:
                break;
        }

        if (bMeterPuntoCentroide)
        {
            var factorCorreccionZoom = TVector2.Zero;
            // Start by assuming failure, so that a box meter_hacia_centroide cannot place, or one
            // that does not end fully inside, goes to zoom_ajustar_2.
            bCorreccionValida = true;
            // On success retorno.vPos is the centred box slid toward the requested one; on a false
            // return it is left at the centred position.
            if (meter_hacia_centroide(pLimitePoly, Pnew, ref retorno.vPos, fZoomDeseado, vSizeVisorPixel, ref factorCorreccionZoom))
            {
                box_from_pos(retorno.vPos, fZoomDeseado, vSizeVisorPixel, Pnew);
                // Same final check as the scroll path: remove any limit vertex still poking into
                // the box, then test the whole box.
                if (get_num_puntos_dentro(Pnew, pLimitePoly) == 4u)
                {
                    punto_valido_4_dentro(ref vCorreccion, Pnew, pLimitePoly);
                    GlobalMembers.AddVector(ref retorno.vPos, retorno.vPos, vCorreccion);
                    box_from_pos(retorno.vPos, fZoomDeseado, vSizeVisorPixel, Pnew);
                    bCorreccionValida = !es_posicion_visor_correcta(Pnew, pLimitePoly);
                }
            }
        }

        if (bCorreccionValida)
        {
            // Trades zoom for position. zoom_ajustar_2 rewrites retorno.vPos from the first corner
            // of Pnew, so it works from the last box built here.
            retorno.fZoom = zoom_ajustar_2(pLimitePoly, vSizeVisorPixel, fZoomDeseado, Pnew, ref retorno.vPos);
        }

        return retorno;
    } // ELP_UserZoom()

    //-----------------------------------------------------------------------------
    public static TInfoPosVisor ELP_Goto(TVector2 putisima_mierda, float fZoomActual, TVectorI2 vSizeVisorPixel, CPolygon2Concavo pLimitePoly, TVector2 vPosCenterDeseada, float fZoomDeseado)
    {
        // Jumps to a centre and zoom with the same correction as ELP_UserZoom; the two differ only
        // in the all-inside case, where here the fallback runs unless the push produced a valid
        // box.
        var vDelta = TVector2.Zero;

        bool bCorreccionValida = false;
        bool bMeterPuntoCentroide = false;

        TInfoPosVisor retorno = new TInfoPosVisor();
        retorno.fZoom = fZoomDeseado;

        CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref retorno.vPos, vPosCenterDeseada, retorno.fZoom, vSizeVisorPixel);

        var Pnew = new CPolygon2();
        var Pant = new CPolygon2();
        var Pnew_corr = new CPolygon2();

        box_from_pos(retorno.vPos, fZoomDeseado, vSizeVisorPixel, Pnew);

        switch (get_num_puntos_dentro(Pnew, pLimitePoly))
        {
            case 0:
            case 1:
            case 2:
            case 3:
                bMeterPuntoCentroide = true;
                break;
            case 4:
                // Unlike ELP_UserZoom, the flag starts out true. A box with no limit edge cutting
                // into it still passes through zoom_ajustar_2, which leaves zoom and position
                // unchanged when no limit vertex is inside the box and no corner is outside.
                bCorreccionValida = true;
                if (punto_valido_4_dentro(ref vDelta, Pnew, pLimitePoly))
                {
                    GlobalMembers.AddVector(ref retorno.vPos, retorno.vPos, vDelta);
                    box_from_pos(retorno.vPos, fZoomDeseado, vSizeVisorPixel, Pnew);
                    bCorreccionValida = !es_posicion_visor_correcta(Pnew, pLimitePoly);
                }
                break;
        }

        if (bMeterPuntoCentroide)
        {
            var factorCorreccionZoom = TVector2.Zero;
            bCorreccionValida = true;
            if (meter_hacia_centroide(pLimitePoly, Pnew, ref retorno.vPos, fZoomDeseado, vSizeVisorPixel, ref factorCorreccionZoom))
            {
                box_from_pos(retorno.vPos, fZoomDeseado, vSizeVisorPixel, Pnew);
                if (get_num_puntos_dentro(Pnew, pLimitePoly) == 4u)
                {
                    punto_valido_4_dentro(ref vDelta, Pnew, pLimitePoly);
                    GlobalMembers.AddVector(ref retorno.vPos, retorno.vPos, vDelta);
                    box_from_pos(retorno.vPos, fZoomDeseado, vSizeVisorPixel, Pnew);
                    bCorreccionValida = !es_posicion_visor_correcta(Pnew, pLimitePoly);
                }
            }
        }

        if (bCorreccionValida)
        {
            retorno.fZoom = zoom_ajustar_2(pLimitePoly, vSizeVisorPixel, fZoomDeseado, Pnew, ref retorno.vPos);
        }

        return retorno;
    } // ELP_Goto()

    // Se asume que el zoom de la posActual y la posByCenter son los mismos
    public static TInfoPosVisor ELP_Goto_NoZoom(TVector2 vPosActual, float fZoomActual, TVectorI2 vSizeVisorPixel, CPolygon2Concavo pLimitePoly, TVector2 vPosCenterDeseada)
    {
        // Moves the view to a new centre at the current zoom, using the goto correction but never
        // changing the zoom; a box that cannot be made valid leaves the view at vPosActual.
        var vDelta = TVector2.Zero;

        // Kept for the revert at the end, because the corrections overwrite retorno.vPos.
        TVector2 vPosBackup = vPosActual;
        bool bCorreccionValida = false;
        bool bMeterPuntoCentroide = false;

        TInfoPosVisor retorno = new TInfoPosVisor();
        retorno.fZoom = fZoomActual;

        CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref retorno.vPos, vPosCenterDeseada, fZoomActual, vSizeVisorPixel);

        var Pnew = new CPolygon2();
        var Pant = new CPolygon2();
        var Pnew_corr = new CPolygon2();

        box_from_pos(retorno.vPos, fZoomActual, vSizeVisorPixel, Pnew);

        switch (get_num_puntos_dentro(Pnew, pLimitePoly))
        {
            case 0:
            case 1:
            case 2:
            case 3:
                bMeterPuntoCentroide = true;
                break;
            case 4:
                if (punto_valido_4_dentro(ref vDelta, Pnew, pLimitePoly))
                {
                    GlobalMembers.AddVector(ref retorno.vPos, retorno.vPos, vDelta);
                    box_from_pos(retorno.vPos, fZoomActual, vSizeVisorPixel, Pnew);
                    bCorreccionValida = !es_posicion_visor_correcta(Pnew, pLimitePoly);
                }
                break;
        }

        if (bMeterPuntoCentroide)
        {
            var factorCorreccionZoom = TVector2.Zero;
            bCorreccionValida = true;
            if (meter_hacia_centroide(pLimitePoly, Pnew, ref retorno.vPos, fZoomActual, vSizeVisorPixel, ref factorCorreccionZoom))
            {
                box_from_pos(retorno.vPos, fZoomActual, vSizeVisorPixel, Pnew);
                if (get_num_puntos_dentro(Pnew, pLimitePoly) == 4u)
                {
                    punto_valido_4_dentro(ref vDelta, Pnew, pLimitePoly);
                    GlobalMembers.AddVector(ref retorno.vPos, retorno.vPos, vDelta);
                    box_from_pos(retorno.vPos, fZoomActual, vSizeVisorPixel, Pnew);
                    bCorreccionValida = !es_posicion_visor_correcta(Pnew, pLimitePoly);
                }
            }
        }

        // bCorreccionValida true means the corrected box is still invalid, so the move is
        // abandoned.
        if (bCorreccionValida)
        {
            retorno.vPos = vPosBackup;
        }

        return retorno;
    } // ELP_Goto_NoZoom()

    /// <summary>
    /// Calcula la posición de la cámara a partir de su centro y zoom
    /// el _plimpoly       = litero
    /// el _poscenter      = posición del centro de la cámara nueva
    /// el _fzoom          = zoom nuevo
    /// </summary>
    public static TInfoPosVisor ELP_CambiaVista(float _fzoom, TVectorI2 _vsizevisor, CPolygon2Concavo _plimpoly, TVector2 _poscenter)
    {
        // Converts centre and zoom into a position with no limit correction at all, so the result
        // can lie partly outside _plimpoly.
        TInfoPosVisor retorno = new TInfoPosVisor();
        retorno.fZoom = _fzoom;
        CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref retorno.vPos, _poscenter, retorno.fZoom, _vsizevisor);

        var pNewPoly = new CPolygon2();
        box_from_pos(retorno.vPos, _fzoom, _vsizevisor, pNewPoly);

        return retorno;
    }  //-----------------------------------------------------------------------------
    /// <summary>
    /// Computes the push for a scrolled box that has one corner inside and three outside. Each
    /// outside corner is tried in turn with mete_punto, and the first push that leaves all four
    /// corners inside is kept. If none does, the box moves back along the scroll to just before the
    /// earliest limit crossing. _dest is a displacement to add to the box position, not a position.
    /// </summary>
    private static bool punto_valido_1_dentro( ref TVector2 _dest,
                                               CPolygon2 _pbox,
                                               CPolygon2Concavo _plimite,
                                               TVector2 _acc,
                                               float _fZoom,
                                               TVectorI2 _vSizeVisorPixel)
    {
        // posicion que no cumple limites
        var vP0 = TVector2.Zero;
        var vP1 = TVector2.Zero;
        var vP2 = TVector2.Zero;
        var vR0 = TVector2.Zero;
        var vR1 = TVector2.Zero;
        var vR2 = TVector2.Zero;

        bool bP0NOK = false, bP1NOK = false, bP2NOK = false;
        // Scans the four corners in vertex order and fills vP0, vP1 and vP2 with outside corners
        // as they are met.
        for (int ofs = 0; (!bP0NOK || !bP1NOK || !bP2NOK) && ofs < 4; ofs++)
        {
            var vP = _pbox.GetVertex((uint)ofs);

            if (!bP0NOK && !_plimite.IsInside(vP))
            {
                vP0 = vP;
                bP0NOK = true;
            }
            else if (!bP1NOK && !_plimite.IsInside(vP))
            {
                vP1 = vP;
                bP1NOK = true;
            }
            else if (!bP2NOK && !_plimite.IsInside(vP))
            {
                vP2 = vP;
                bP1NOK = true;
            }
        }

        // Each vR is the corner's position before this scroll step, so the segment from vR to vP
        // is the path on which the corner left the limit.
        GlobalMembers.SubVector(ref vR0, vP0, _acc);    // quitar del vector etecto dl scroll
        GlobalMembers.SubVector(ref vR1, vP1, _acc);
        GlobalMembers.SubVector(ref vR2, vP2, _acc);

        TVector2 vPretoque = new TVector2();

        var pTemp = new CPolygon2();
        // First try: push only from vP0's crossing; vPretoque is the box position after that push
        // and pTemp is the box built there.
        mete_punto(vP0, vR0, _plimite, _pbox, ref _dest);
        GlobalMembers.AddVector(ref vPretoque, _dest, _pbox.GetVertex(0));
        box_from_pos(vPretoque, _fZoom, _vSizeVisorPixel, pTemp);
        // The push is accepted only if every corner of the moved box is inside; otherwise the next
        // outside corner is tried, which overwrites _dest.
        if (get_num_puntos_dentro(pTemp, _plimite) != 4)
        {
            mete_punto(vP1, vR1, _plimite, _pbox, ref _dest);
            GlobalMembers.AddVector(ref vPretoque, _dest, _pbox.GetVertex(0));
            box_from_pos(vPretoque, _fZoom, _vSizeVisorPixel, pTemp);
            if (get_num_puntos_dentro(pTemp, _plimite) != 4)
            {
                mete_punto(vP2, vR2, _plimite, _pbox, ref _dest);
                GlobalMembers.AddVector(ref vPretoque, _dest, _pbox.GetVertex(0));
                box_from_pos(vPretoque, _fZoom, _vSizeVisorPixel, pTemp);
                if (get_num_puntos_dentro(pTemp, _plimite) != 4)
                {
                    var vI0 = TVector2.Zero;
                    var vI1 = TVector2.Zero;
                    var vI2 = TVector2.Zero;
                    var vIp0 = TVector2.Zero;
                    var vIp1 = TVector2.Zero;
                    var vIp2 = TVector2.Zero;

                    // Fallback: find where each corner's path from vR crossed a limit edge.
                    intersectan_arista_poligono(vR0, vP0, _plimite, ref vI0, ref vI1, ref vIp0);
                    intersectan_arista_poligono(vR1, vP1, _plimite, ref vI0, ref vI1, ref vIp1);
                    intersectan_arista_poligono(vR2, vP2, _plimite, ref vI0, ref vI1, ref vIp2);

                    var vIp0R0 = TVector2.Zero;
                    var vIp1R1 = TVector2.Zero;
                    var vIp2R2 = TVector2.Zero;

                    GlobalMembers.SubVector(ref vIp0R0, vIp0, vR0);
                    GlobalMembers.SubVector(ref vIp1R1, vIp1, vR1);
                    GlobalMembers.SubVector(ref vIp2R2, vIp2, vR2);

                    float fmodp0 = GlobalMembers.ModVector(vIp0R0);
                    float fmodp1 = GlobalMembers.ModVector(vIp1R1);
                    float fmodp2 = GlobalMembers.ModVector(vIp2R2);

                    var vDelta = TVector2.Zero;

                    // Pick the corner whose crossing is nearest its previous position. All corners
                    // moved by the same scroll, so this is the first corner to reach the limit.
                    // Ties fall through to vP2.
                    if (fmodp0 < fmodp1 && fmodp0 < fmodp2)
                    {
                        GlobalMembers.SubVector(ref vDelta, vP0, vIp0);
                    }
                    else if (fmodp1 < fmodp0 && fmodp1 < fmodp2)
                    {
                        GlobalMembers.SubVector(ref vDelta, vP1, vIp1);
                    }
                    else
                    {
                        GlobalMembers.SubVector(ref vDelta, vP2, vIp2);
                    }

                    // Move the box back along that corner's path by how far it went past the
                    // crossing, plus the tolerance. Example: a corner now at (10,0) came from
                    // (4,0) and crossed at (7,0), so vDelta is (3,0) and _dest is (-3.1,0).
                    float fmoddelta = GlobalMembers.ModVector(vDelta) + TOLERANCIA_EJES;

                    GlobalMembers.NormalizeVector(ref vDelta);
                    GlobalMembers.ScaleVector(ref _dest, vDelta, -fmoddelta);
                }
            }
        }
        // Always true, so ELP_UserScroll treats every case with one to three corners inside as a
        // collision.
        return true;
    }  //-----------------------------------------------------------------------------
    /// <summary>
    /// Two-corner version of punto_valido_1_dentro: tries mete_punto for each outside corner, then
    /// falls back to backing off along the scroll to the earliest crossing. It then runs
    /// punto_valido_4_dentro on the resulting box and adds its push. Always returns true.
    /// </summary>
    private static bool punto_valido_2_dentro( ref TVector2 _dest,
                                               CPolygon2 _pbox,
                                               CPolygon2Concavo _plimite,
                                               TVector2 _acc,
                                               float _fZoom,
                                               TVectorI2 _vSizeVisorPixel)
    {
        // POLY -------------------------------------------------------------------
        var vP0 = TVector2.Zero;
        var vP1 = TVector2.Zero;
        var vR0 = TVector2.Zero;
        var vR1 = TVector2.Zero;

        bool bP0NOK = false, bP1NOK = false;
        // Records the first two outside corners in vertex order.
        for (int ofs = 0; (!bP0NOK || !bP1NOK) && ofs < 4; ofs++)
        {
            var vP = _pbox.GetVertex((uint)ofs);

            if (!bP0NOK && !_plimite.IsInside(vP))
            {
                vP0 = vP;
                bP0NOK = true;
            }
            else if (!bP1NOK && !_plimite.IsInside(vP))
            {
                vP1 = vP;
                bP1NOK = true;
            }
        }

        GlobalMembers.SubVector(ref vR0, vP0, _acc);    // quitar del vector etecto dl scroll
        GlobalMembers.SubVector(ref vR1, vP1, _acc);

        var vPretoque = TVector2.Zero;

        var pTemp = new CPolygon2();
        mete_punto(vP0, vR0, _plimite, _pbox, ref _dest);
        GlobalMembers.AddVector(ref vPretoque, _dest, _pbox.GetVertex(0));
        box_from_pos(vPretoque, _fZoom, _vSizeVisorPixel, pTemp);

        // The second corner is tried only when the first push did not bring all four corners
        // inside.
        if (get_num_puntos_dentro(pTemp, _plimite) != 4)
        {
            mete_punto(vP1, vR1, _plimite, _pbox, ref _dest);
            GlobalMembers.AddVector(ref vPretoque, _dest, _pbox.GetVertex(0));
            box_from_pos(vPretoque, _fZoom, _vSizeVisorPixel, pTemp);

            if (get_num_puntos_dentro(pTemp, _plimite) != 4)
            {
                var vI0 = TVector2.Zero;
                var vI1 = TVector2.Zero;
                var vIp0 = TVector2.Zero;
                var vIp1 = TVector2.Zero;

                intersectan_arista_poligono(vR0, vP0, _plimite, ref vI0, ref vI1, ref vIp0);
                intersectan_arista_poligono(vR1, vP1, _plimite, ref vI0, ref vI1, ref vIp1);

                var vIp0R0 = TVector2.Zero;
                var vIp1R1 = TVector2.Zero;

                GlobalMembers.SubVector(ref vIp0R0, vIp0, vR0);
                GlobalMembers.SubVector(ref vIp1R1, vIp1, vR1);

                float fmodp0 = GlobalMembers.ModVector(vIp0R0);
                float fmodp1 = GlobalMembers.ModVector(vIp1R1);

                var vDelta = TVector2.Zero;

                // Nearest crossing to the previous position wins; on a tie the second corner is
                // used.
                if (fmodp0 < fmodp1)
                {
                    GlobalMembers.SubVector(ref vDelta, vP0, vIp0);
                }
                else
                {
                    GlobalMembers.SubVector(ref vDelta, vP1, vIp1);
                }

                float fmoddelta = GlobalMembers.ModVector(vDelta) + TOLERANCIA_EJES;
                GlobalMembers.NormalizeVector(ref vDelta);
                // The negative scale turns the corner's overshoot into a backward move along its
                // path, tolerance included.
                GlobalMembers.ScaleVector(ref _dest, vDelta, -fmoddelta);

                // Rebuild pTemp at the final position so that the whole-box check below sees the
                // box that will actually be used.
                GlobalMembers.AddVector(ref vPretoque, _dest, _pbox.GetVertex(0));
                box_from_pos(vPretoque, _fZoom, _vSizeVisorPixel, pTemp);
            }
        }

        // volvemos a ver el cuadro entrero, no unicamente un punto y sus vecinos
        // esto sirve para el caso de scroll en el que los dos puntos externos cumplen las condiciones
        // pero al sumar el otro no
        var vPretoqueAux = TVector2.Zero;
        // The extra push is added only when punto_valido_4_dentro finds an edge cutting into
        // pTemp; a zero result leaves _dest as it is.
        if (punto_valido_4_dentro(ref vPretoqueAux, pTemp, _plimite))
        {
            GlobalMembers.AddVector(ref _dest, _dest, vPretoqueAux);
        }

        return true;
    }  //-----------------------------------------------------------------------------
    /// <summary>
    /// Single outside corner: mete_punto pushes it back from its scroll path, then
    /// punto_valido_4_dentro removes any limit vertex the pushed box still covers. There is no
    /// fallback here, because ELP_UserScroll tests the result itself. Always returns true.
    /// </summary>
    private static bool punto_valido_3_dentro(ref TVector2 _dest,
                                              CPolygon2 _pbox,
                                              CPolygon2Concavo _plimpoly,
                                              TVector2 _acc,
                                              float _fZoom,
                                              TVectorI2 _vSizeVisorPixel)
    {
        // POLY -------------------------------------------------------------------
        var P0 = TVector2.Zero;
        var U0 = TVector2.Zero;

        bool bP0NOK = false;
        // Finds the one outside corner; ELP_UserScroll calls this only when exactly three corners
        // are inside.
        for (int ofs = 0; !bP0NOK && ofs < 4; ofs++)
        {
            var vP = _pbox.GetVertex((uint)ofs);

            if (!_plimpoly.IsInside(vP))
            {
                P0 = vP;
                bP0NOK = true;
            }
        }

        GlobalMembers.SubVector(ref U0, P0, _acc);    // quitar del vector etecto dl scroll

        var vPretoque = TVector2.Zero;

        var pTemp = new CPolygon2();

        mete_punto(P0, U0, _plimpoly, _pbox, ref _dest);
        // Box position after the push, used only to build the box checked below.
        GlobalMembers.AddVector(ref vPretoque, _dest, _pbox.GetVertex(0));
        box_from_pos(vPretoque, _fZoom, _vSizeVisorPixel, pTemp);

        // volvemos a ver el cuadro entrero, no unicamente un punto y sus vecinos
        // esto sirve para el caso de scroll en el que los dos puntos externos cumplen las condiciones
        // pero al sumar el otro no
        var vPretoqueAux = TVector2.Zero;
        if (punto_valido_4_dentro(ref vPretoqueAux, pTemp, _plimpoly))
        {
            GlobalMembers.AddVector(ref _dest, _dest, vPretoqueAux);
        }

        return true;
    }  //-----------------------------------------------------------------------------
    /// <summary>
    /// With all corners inside a concave limit, limit edges can still cut into the box. For each
    /// limit edge that crosses a box edge, the limit vertices inside the box after that crossing
    /// are walked, and the largest overshoot past that box edge, plus tolerance, becomes a push
    /// across that edge's axis. _dest holds the combined x and y push, and the method returns true
    /// only when that push is nonzero.
    /// </summary>
    private static bool punto_valido_4_dentro(ref TVector2 _dest, CPolygon2 _pbox, CPolygon2Concavo _plimpoly)
    {
        bool bCorreccionValida = false;
        // _dest is reset here, so a false return always comes with a zero vector.
        _dest = TVector2.Zero;
        // Running extremes per axis. Top and left edges can only raise their value and bottom and
        // right edges can only lower it.
        float fxmas = 0;
        float fymas = 0;

        // Outer loop over limit edges nv0 to nv0+1, wrapping at the end. Here bCorreccionValida
        // only marks that the vertex walk has wrapped past the last vertex, which ends the scan.
        for (uint maxv = _plimpoly.GetNVertices(), nv0 = 0;
             !bCorreccionValida && nv0 < maxv;
             ++nv0)
        {
            var v0 = _plimpoly.GetVertex(nv0);

            var v1 = new TVector2();
            if (nv0 == maxv - 1)
                v1 = _plimpoly.GetVertex(0);
            else
                v1 = _plimpoly.GetVertex(nv0 + 1);

            bool bSegmento = false;

            // Find the first box edge, in VB_ order, that this limit edge crosses; l0 then names
            // the side the push is measured from.
            for (uint l0 = 0; !bSegmento && l0 < 4; ++l0)
            {
                var l0v0 = _pbox.GetVertex(l0);

                var l0v1 = new TVector2();
                if (l0 == 3)
                    l0v1 = _pbox.GetVertex(0);
                else
                    l0v1 = _pbox.GetVertex(l0 + 1);

                bSegmento = intersectan_seg_seg(v0, v1, l0v0, l0v1);

                if (bSegmento)
                {
                    // Start the walk at the first endpoint inside the box: if v0 lies outside the
                    // box, the limit enters through v0 to v1, and v1 is the first candidate.
                    if (!_pbox.IsInside(v0))
                        ++nv0;

                    bool bPuntoDelPoligonoFuera = true;
                    // Walk forward over consecutive limit vertices while they are inside the box.
                    // The walk ends at the first vertex outside, and the outer loop continues from
                    // the edge that starts after it.
                    while (bPuntoDelPoligonoFuera)
                    {
                        var vFuera = TVector2.Zero;
                        // Wrap to vertex 0 and mark the scan as finished after this walk.
                        if (nv0 == _plimpoly.GetNVertices())
                        {
                            nv0 = 0;
                            bCorreccionValida = true;
                        }
                        vFuera = _plimpoly.GetVertex(nv0);

                        bPuntoDelPoligonoFuera = _pbox.IsInside(vFuera);

                        if (bPuntoDelPoligonoFuera)
                        {
                            switch (l0)
                            {
                                case VB_TOP:
                                    // Top edge: a vertex 3 units past the top edge's corner in y
                                    // gives fymas 3.1, moving the top edge 3.1 beyond that vertex;
                                    // only a deeper vertex replaces this value.
                                    if (vFuera.y - l0v0.y > fymas)
                                        fymas = vFuera.y - l0v0.y + TOLERANCIA_EJES;
                                    break;
                                case VB_BOTTOM:
                                    // Bottom and right edges measure from their own start corner,
                                    // which lies on that edge, so the offsets are negative and the
                                    // box is pushed the other way.
                                    if (vFuera.y - l0v0.y < fymas)
                                        fymas = vFuera.y - l0v0.y - TOLERANCIA_EJES;
                                    break;
                                case VB_RIGHT:
                                    if (vFuera.x - l0v0.x < fxmas)
                                        fxmas = vFuera.x - l0v0.x - TOLERANCIA_EJES;
                                    break;
                                case VB_LEFT:
                                    if (vFuera.x - l0v0.x > fxmas)
                                        fxmas = vFuera.x - l0v0.x + TOLERANCIA_EJES;
                                    break;
                            }
                            ++nv0;
                        }
                    }
                    // Written after each crossing, so _dest always holds the extremes found so
                    // far.
                    _dest.x = fxmas;
                    _dest.y = fymas;
                }
            }
        }
        // True only for a nonzero push; a box that needs no push yields (0,0) and false.
        return (_dest.x != 0.0f || _dest.y != 0.0f);
    } //-----------------------------------------------------------------------------

    private static bool zoom_punto_valido_2_dentro(ref TVector2 _dest,
                                                   CPolygon2 _pbox,
                                                   CPolygon2Concavo _plimite,
                                                   TVector2 _acc,
                                                   float _fZoom,
                                                   TVectorI2 _vSizeVisorPixel)
    {
        bool bArribaAbajoSwap = false;

        var v0 = TVector2.Zero;
        var v1 = TVector2.Zero;
        float fMayorDist = 0.0f;

        for (int i = 0, max = (int)_pbox.GetNVertices(); i < max; ++i)
        {
            var vV0 = _pbox.GetVertex((uint)i);
            var vV1 = new TVector2();
            if (i == max - 1)
                vV1 = _pbox.GetVertex(0);
            else
                vV1 = _pbox.GetVertex((uint)(i + 1));

            // comenzamos los parametricos.
            bool bCorrecto = true;
            bool bSwapArribaAbajo = false;

            var vP = TVector2.Zero;
            if (_plimite.IsInside(vV0) && !_plimite.IsInside(vV1))
            {
                vP = vV1;
                bSwapArribaAbajo = true;
            }
            else if (_plimite.IsInside(vV1) && !_plimite.IsInside(vV0))
            {
                vP = vV0;
                bSwapArribaAbajo = false;
            }
            else
            {
                bCorrecto = false;
            }

            if (bCorrecto)
            {
                var vPI = TVector2.Zero;
                var vARes0 = TVector2.Zero;
                var vARes1 = TVector2.Zero;
                if (intersectan_arista_poligono(vV0, vV1, _plimite, ref vARes0, ref vARes1, ref vPI))
                {
                    float fDist = GlobalMembers.DistVector(vP, vPI);
                    if (fDist > fMayorDist)
                    {
                        fMayorDist = fDist;
                        v0 = vV0;
                        v1 = vV1;
                        bArribaAbajoSwap = bSwapArribaAbajo;
                    }
                }
            }
        }
        GlobalMembers.SubVector(ref _dest, v1, v0);
        GlobalMembers.NormalizeVector(ref _dest);
        GlobalMembers.ScaleVector(ref _dest, _dest, fMayorDist + TOLERANCIA_EJES);
        if (bArribaAbajoSwap)
            GlobalMembers.ScaleVector(ref _dest, _dest, -1.0f);

        return true;
    } //-----------------------------------------------------------------------------

    private static bool zoom_mete_caja_en_poly(CPolygon2 _pbox_in, CPolygon2 _pbox_out, CPolygon2Concavo _plim, TVector2 _dest)
    {
        bool bRes = false;

        int nCount = 0;
        int[] aPuntos = { 0, 0, 0, 0 };
        get_puntos_fuera(_pbox_out, _plim, ref nCount, aPuntos);

        for (int i = 0; i < nCount; ++i)
        {
            var vOri = _pbox_out.GetVertex((uint)aPuntos[i]);
            var vOriAnt = _pbox_in.GetVertex((uint)aPuntos[i]);

            var vOriDelta = TVector2.Zero;
            GlobalMembers.SubVector(ref vOriDelta, vOri, vOriAnt);

            float fDistAMeter = 0.0f;

            for (int j = 0; j < nCount; ++j)
            {
                if (j != i)
                {
                    var vInters0 = TVector2.Zero;
                    var vInters1 = TVector2.Zero;
                    var vInterIn = TVector2.Zero;
                    var vOriNew = TVector2.Zero;

                    var vOriOtro = _pbox_out.GetVertex((uint)aPuntos[j]);
                    GlobalMembers.AddVector(ref vOriNew, vOriOtro, vOriDelta);

                    float fLambda = 0.0f;
                    if (intersectan_seg_poly_concacavo(vOriOtro, vOriNew, _plim, ref vInters0, ref vInters1, vInterIn, ref fLambda))
                    {
                        if (fLambda >= 0.0f)
                        {
                            float fDistInter = GlobalMembers.DistVector(vOriOtro, vInterIn);
                            if (fDistInter > fDistAMeter)
                                fDistAMeter = fDistInter;
                        }
                    }
                }
            }
        }
        return bRes;
    } //-----------------------------------------------------------------------------

    private static float zoom_ajustar(float _fzoomact,
                                      float _fzoomdeseado,
                                      CPolygon2 _poldbox,
                                      CPolygon2 _pnewbox,
                                      CPolygon2Concavo _plim,
                                      TVectorI2 _vSizeVisorPixel,
                                      ref TVector2 _dest)
    {
        int nPunto;
        int nCount = 0;

        TVector2 vInterseccion = TVector2.Zero, vInterseccionMenor = TVector2.Zero;

        var aPuntos = new int[] { 0, 0, 0, 0 };
        get_puntos_fuera(_pnewbox, _plim, ref nCount, aPuntos);

        float fDistPuntosFuera = 0.0f;
        float fMenorDist = 0.0f;


        if (nCount != 0)
        {
            fMenorDist = float.MaxValue;
            for (nPunto = 0; nPunto < nCount; ++nPunto)
            {
                var vVertexNew = _pnewbox.GetVertex((uint)aPuntos[nPunto]);
                var vVertexOld = _poldbox.GetVertex((uint)aPuntos[nPunto]);

                var vInterNull = TVector2.Zero;

                intersectan_arista_poligono(vVertexOld, vVertexNew, _plim, ref vInterNull, ref vInterNull, ref vInterseccion);

                float fDistAux = GlobalMembers.DistVector(vVertexOld, vInterseccion);
                if (fDistAux < fMenorDist)
                {
                    fDistPuntosFuera = GlobalMembers.DistVector(vVertexOld, vVertexNew);
                    fMenorDist = fDistAux;
                    vInterseccionMenor = vInterseccion;
                }
            }
        }

        float fZoom = _fzoomact;
        _dest = TVector2.Zero;

        if (fMenorDist > 0.5f)
        {
            GlobalMembers.SubVector(ref _dest, _pnewbox.GetVertex(0), _poldbox.GetVertex(0));
            GlobalMembers.NormalizeVector(ref _dest);
            GlobalMembers.ScaleVector(ref _dest, _dest, fMenorDist - TOLERANCIA_EJES);
            fDistPuntosFuera += TOLERANCIA_EJES;

            var vBoxCenter = get_box_center(_poldbox.GetVertex(0), _fzoomact, _vSizeVisorPixel);
            fZoom = _vSizeVisorPixel.x / (Math.Abs(vInterseccionMenor.x - vBoxCenter.x) * 2.0f);
        }
        return fZoom;
    } // zoom_ajustar()

    /// <summary>
    /// Chooses a new zoom about the current box centre, keeping that centre fixed. If limit
    /// vertices lie inside _box, the box is first resized so that it reaches just short of the
    /// vertex nearest the centre on that vertex's dominant axis. If any corner is then outside the
    /// limit, the zoom is raised again so that the corner stops just short of the nearest boundary
    /// crossing. _vnuevapos and _box are updated to match the returned zoom.
    /// </summary>
    private static float zoom_ajustar_2(CPolygon2Concavo _lim,
                                        TVectorI2 _vsizevisorpixel,
                                        float _factzoom,
                                        CPolygon2 _box,
                                        ref TVector2 _vnuevapos)
    {
        float fzoom = _factzoom;
        // The caller's position is replaced by the box's own corner 0, so when no change is needed
        // the returned position is exactly the box's.
        _vnuevapos = _box.GetVertex(0);

        var vInter = TVector2.Zero;
        float fMenorDist = 0.0f;
        int nNumPuntosCount = 0;

        // The centre is computed once, at the incoming zoom, and kept for both stages, so the view
        // zooms about it.
        var vBoxCenter = get_box_center(_box.GetVertex(0), _factzoom, _vsizevisorpixel);
        fMenorDist = float.MaxValue;
        nNumPuntosCount = (int)_lim.GetNVertices();

        for (int nCount = 0; nCount < nNumPuntosCount; ++nCount)
        {
            var vP = _lim.GetVertex((uint)nCount);
            // Only limit vertices inside the box count; the one nearest the centre is the one that
            // forces the smallest box.
            if (_box.IsInside(vP))
            {
                float fDist = GlobalMembers.DistVector(vBoxCenter, vP);
                if (fDist < fMenorDist)
                {
                    fMenorDist = fDist;
                    vInter = vP;
                }
            }
        }

        if (fMenorDist != float.MaxValue)
        {
            float fDistX = Math.Abs(vInter.x - vBoxCenter.x) * 2.0f;
            float fDistY = Math.Abs(vInter.y - vBoxCenter.y) * 2.0f;


            // Pick the axis on which the vertex lies further out and size the box to twice that
            // offset, plus 0.01. Example: an 800x600 viewport, centre (50,50) and vertex (60,55)
            // give fDistX 20, which beats fDistY 10, so the zoom becomes 800/20 + 0.01 = 40.01.
            fzoom = ((fDistX > fDistY) ? _vsizevisorpixel.x / fDistX : _vsizevisorpixel.y / fDistY) + 0.01f;
            // Re-derive the corner from the unchanged centre at the new zoom and rebuild _box,
            // which the next stage tests.
            CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref _vnuevapos, vBoxCenter, fzoom, _vsizevisorpixel);
            box_from_pos(_vnuevapos, fzoom, _vsizevisorpixel, _box);
        }

        // ajuste de zoom en caso de exceder los limites de tama?o del mapa
        var nPuntosFuera = new int[] { 0, 0, 0, 0 };
        // From here nNumPuntosCount holds the number of box corners outside the limit.
        get_puntos_fuera(_box, _lim, ref nNumPuntosCount, nPuntosFuera);
        if (nNumPuntosCount != 0)
        {
            fMenorDist = float.MaxValue;
            for (int nCount = 0; nCount < nNumPuntosCount; ++nCount)
            {
                var vP = _box.GetVertex((uint)nPuntosFuera[nCount]);
                var vA0 = TVector2.Zero;
                var vA1 = TVector2.Zero;
                var vITemp = TVector2.Zero;
                // Segment from the centre to each outside corner: the first limit edge found on
                // it, in vertex order, gives the crossing, and the crossing nearest the centre
                // over all corners wins.
                if (intersectan_arista_poligono(vBoxCenter, vP, _lim, ref vA0, ref vA1, ref vITemp))
                {
                    float fDist = GlobalMembers.DistVector(vITemp, vBoxCenter);
                    if (fDist < fMenorDist)
                    {
                        fMenorDist = fDist;
                        vInter = vITemp;
                    }
                }
            }

            if (fMenorDist != float.MaxValue)
            {
                // Step back by the tolerance so the corner lands just inside.
                fMenorDist -= TOLERANCIA_EJES;
                var vDist = TVector2.Zero;

                GlobalMembers.SubVector(ref vDist, vInter, vBoxCenter);
                GlobalMembers.NormalizeVector(ref vDist);
                GlobalMembers.ScaleVector(ref vDist, vDist, fMenorDist);
                GlobalMembers.AddVector(ref vInter, vBoxCenter, vDist);

                // The new zoom comes from the x offset of the shortened crossing: centre (50,50)
                // and crossing (58,56) give a half width of 8, so the zoom is 800/16 = 50 for an
                // 800-pixel-wide viewport.
                fzoom = _vsizevisorpixel.x / (Math.Abs(vInter.x - vBoxCenter.x) * 2.0f);

                var vNuevoPos = new TVector2();
                CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vNuevoPos, vBoxCenter, fzoom, _vsizevisorpixel);

                // Corner 0 is placed fMenorDist from the centre, in the direction of corner 0 of
                // the box at the new zoom; that is the same distance the shortened crossing lies
                // from the centre.
                GlobalMembers.SubVector(ref vDist, vNuevoPos, vBoxCenter);
                GlobalMembers.NormalizeVector(ref vDist);
                GlobalMembers.ScaleVector(ref vDist, vDist, fMenorDist);
                GlobalMembers.AddVector(ref _vnuevapos, vBoxCenter, vDist);
                box_from_pos(_vnuevapos, fzoom, _vsizevisorpixel, _box);
            }
        }

        return fzoom;
    } //-----------------------------------------------------------------------------




    /** ESTO SE USABA PARA EL GO TO Y EL ZOOM by center **/

    //-----------------------------------------------------------------------------
    private static bool goto_1_dentro(CPolygon2 box_poly,
                                      CPolygon2Concavo limite,
                                      TVector2 _vposcenter,
                                      ref TVector2 vCorreccion,
                                      TVectorI2 _vsizevisorpixel,
                                      float _fzoomact,
                                      TVector2 _posorig)
    {
        int ncount = 0;
        var aDentro = new int[1];
        var aFuera = new int[3];

        get_puntos_dentro(box_poly, limite, ref ncount, aDentro);
        get_puntos_fuera(box_poly, limite, ref ncount, aFuera);

        var pDentro = box_poly.GetVertex((uint)aDentro[0]);
        int nIndiceMasLejano = get_punto_mas_distante_de(pDentro, ncount, aFuera, box_poly);

        var vp0p1 = TVector2.Zero;
        GlobalMembers.SubVector(ref vp0p1, box_poly.GetVertex((uint)aFuera[nIndiceMasLejano]), pDentro);

        return punto_valido_1_dentro(ref vCorreccion, box_poly, limite, vp0p1, _fzoomact, _vsizevisorpixel);
    } // goto_1_dentro()

    //-----------------------------------------------------------------------------

    private static bool goto_2_dentro(CPolygon2 box_poly,
                                      CPolygon2Concavo limite,
                                      TVector2 _vposcenter,
                                      ref TVector2 vCorreccion,
                                      TVectorI2 _vsizevisorpixel,
                                      float _fzoomact)
    {
        int ncount = 0;
        var aFuera = new int[2];

        get_puntos_fuera(box_poly, limite, ref ncount, aFuera);

        //Sobreescribimos los dos vertices de fuera
        var vFuera0 = TVector2.Zero;
        var vFuera1 = TVector2.Zero;
        GlobalMembers.SubVector(ref vFuera0, box_poly.GetVertex((uint)aFuera[0]), _vposcenter);
        GlobalMembers.SubVector(ref vFuera1, box_poly.GetVertex((uint)aFuera[1]), _vposcenter);

        var vFuera0Fuera1 = TVector2.Zero;
        GlobalMembers.AddVector(ref vFuera0Fuera1, vFuera0, vFuera1);

        return (punto_valido_2_dentro(ref vCorreccion, box_poly, limite, vFuera0Fuera1, _fzoomact, _vsizevisorpixel));
    } // goto_2_dentro()

    //-----------------------------------------------------------------------------
    private static bool goto_3_dentro(CPolygon2 box_poly,
                                      CPolygon2Concavo limite,
                                      TVector2 _vposcenter,
                                      ref TVector2 vCorreccion,
                                      TVectorI2 _vsizevisorpixel,
                                      float _fzoomact)
    {
        int ncount = 0;
        var aFuera = new int[1];

        get_puntos_fuera(box_poly, limite, ref ncount, aFuera);

        var pFuera = TVector2.Zero;
        GlobalMembers.SubVector(ref pFuera, box_poly.GetVertex((uint)aFuera[0]), _vposcenter);

        return punto_valido_3_dentro(ref vCorreccion, box_poly, limite, pFuera, _fzoomact, _vsizevisorpixel);
    } // goto_3_dentro()

    //-----------------------------------------------------------------------------
    private static bool intersectan_seg_seg(TVector2 P0A, TVector2 P1A, TVector2 P0B, TVector2 P1B)
    {
        // Segment-against-segment test: both segments go to Geometry as a start point plus a
        // direction (end minus start), and any nonzero result counts as a hit.
        float fDirAX = P1A.x - P0A.x;
        float fDirAY = P1A.y - P0A.y;

        float fDirBX = P1B.x - P0B.x;
        float fDirBY = P1B.y - P0B.y;

        if (Geometry.geom2d_if_intersect_segment_segment(P0A.x, P0A.y, fDirAX, fDirAY, P0B.x, P0B.y, fDirBX, fDirBY) == 0)
            return false;

        return true;
    } // intersectan_seg_seg()

    //-----------------------------------------------------------------------------
    private static bool intersectan_line_line(TVector2 P0A, TVector2 P1A, TVector2 P0B, TVector2 P1B)
    {
        float fDirAX = P1A.x - P0A.x;
        float fDirAY = P1A.y - P0A.y;
        float fDirBX = P1B.x - P0B.x;
        float fDirBY = P1B.y - P0B.y;

        if (Geometry.geom2d_if_intersect_line_line(P0A.x, P0A.y, fDirAX, fDirAY, P0B.x, P0B.y, fDirBX, fDirBY) == 0)
            return false;

        return true;
    } // intersectan_line_line()

    //-----------------------------------------------------------------------------
    private static bool intersectan_seg_seg_point(TVector2 P0A,
                                                  TVector2 P1A,
                                                  TVector2 P0B,
                                                  TVector2 P1B,
                                                  ref TVector2 _intersecc,
                                                  ref float _flambda)
    {
        // Also returns where the segments meet. _flambda is the position along the first segment,
        // 0 at P0A and 1 at P1A, and the point is rebuilt from it: lambda 0.3 on (0,0)-(10,0)
        // gives (3,0). _intersecc is left untouched when there is no hit.
        bool bRes = false;
        float fP0P1X = P1A.x - P0A.x;
        float fP0P1Y = P1A.y - P0A.y;

        float fVecX = P1B.x - P0B.x;
        float fVecY = P1B.y - P0B.y;

        if (Geometry.geom2d_point_intersect_segment_segment_only_lambda(P0A.x, P0A.y, fP0P1X, fP0P1Y, P0B.x, P0B.y, fVecX, fVecY, ref _flambda) != 0)
        {
            _intersecc.x = P0A.x + _flambda * fP0P1X;
            _intersecc.y = P0A.y + _flambda * fP0P1Y;
            bRes = true;
        }
        return bRes;
    } // intersectan_seg_seg_point()

    //-----------------------------------------------------------------------------
    // Calcula en segmento donde se intersecta el segmento entre esos dos puntos, con la línea P0L y P1L
    // si solo hubiera igualdad P1S pasa a ser igual que P1L
    private static bool intersectan_seg_line_point(TVector2 P0S,
                                                   TVector2 P1S,
                                                   TVector2 P0L,
                                                   TVector2 P1L,
                                                   TVector2 _intersecc,
                                                   ref float _fmu)
    {
        bool bRes = false;
        float fP0P1X = P1S.x - P0S.x;
        float fP0P1Y = P1S.y - P0S.y;

        float fVecX = P1L.x - P0L.x;
        float fVecY = P1L.y - P0L.y;

        if (Geometry.geom2d_point_intersect_segment_line_only_line_mu(P0S.x, P0S.y, fP0P1X, fP0P1Y, P0L.x, P0L.y, fVecX, fVecY, ref _fmu) != 0)
        {
            _intersecc.x = P0L.x + _fmu * fVecX;
            _intersecc.y = P0L.y + _fmu * fVecY;
            bRes = true;
        }
        return bRes;
    } // intersectan_seg_line_point()

    //-----------------------------------------------------------------------------
    private static void mete_punto(TVector2 POut,
                                   TVector2 tPosAntOut,
                                   CPolygon2Concavo _plimite,
                                   CPolygon2 _pbox,
                                   ref TVector2 _dest)
    {
        // Computes the push that brings the outside corner POut back across the limit edge crossed
        // by its path from tPosAntOut. If POut projects within that edge, the push is
        // perpendicular to the edge. If it projects beyond an end, neighbouring edges are tried,
        // and when two neighbours disagree the push runs from POut straight to their shared
        // vertex. With no crossing at all, the push runs to the limit vertex nearest the line of
        // motion through POut.
        int i;
        bool bIntersec = false;
        bool bVertice1Correcto = false;
        float fMod = 0;
        var pArista0 = TVector2.Zero;
        var pArista1 = TVector2.Zero;
        int ncount = (int)_plimite.GetNVertices();
        for (i = 0; !bIntersec && i < ncount; ++i)
        {
            pArista0 = _plimite.GetVertex((uint)i);
            if (i == ncount - 1)
                pArista1 = _plimite.GetVertex(0);
            else
                pArista1 = _plimite.GetVertex((uint)(i + 1));


            // The first edge crossed by the corner's path, in vertex order, becomes the starting
            // edge.
            bool bIntersecExacto = intersectan_seg_seg(tPosAntOut, POut, pArista0, pArista1);
            if (bIntersecExacto)
            {
                // Caps the walk over neighbouring edges at one pass round the polygon.
                int nIntentos = ncount;
                int nSegmento = i;
                bool bLoopArriba = false;
                bool bLoopAbajo = false;
                while (!bIntersec && nIntentos-- != 0)
                {
                    float fLambdaA0B0 = 0;
                    float u = pArista1.x - pArista0.x;
                    float v = pArista1.y - pArista0.y;
                    // lambda is compared against 0 and 1 to tell whether POut's projection falls
                    // before, within or after the edge; fMod from the same call becomes the push
                    // length in the perpendicular case.
                    Geometry.geom2d_project_point_on_line(POut.x, POut.y, pArista0.x, pArista0.y, u, v, ref fLambdaA0B0, ref fMod);

                    if (fLambdaA0B0 < 0) // Se ha salido del lado 0
                    {
                        // The walk already went forward, so POut lies past the vertex shared by
                        // two edges: the push runs from POut to that vertex, which is the start of
                        // the current edge.
                        if (bLoopAbajo)
                        {
                            pArista1 = pArista0;
                            pArista0 = POut;
                            bIntersec = true;
                        }
                        else
                        {
                            // Step back to the previous edge, wrapping from edge 0 to the last
                            // one.
                            int index_old;
                            if (nSegmento == 0)
                            {
                                nSegmento = ncount - 1;
                                index_old = 0;
                            }
                            else
                            {
                                index_old = nSegmento;
                                nSegmento--;
                            }
                            pArista0 = _plimite.GetVertex((uint)nSegmento);
                            pArista1 = _plimite.GetVertex((uint)index_old);
                            bLoopArriba = true;
                        }
                    }
                    else if (fLambdaA0B0 > 1) // Se ha salido del lado 1
                    {
                        // The walk already went backward, so POut lies beyond the shared vertex:
                        // pArista1 is that vertex and the push runs from POut to it.
                        if (bLoopArriba)
                        {
                            pArista0 = POut;
                            bIntersec = true;
                        }
                        else
                        {
                            // Step forward to the next edge, wrapping both indices at the vertex
                            // count.
                            nSegmento++;
                            int index_new = nSegmento + 1;
                            if (nSegmento == ncount)
                            {
                                nSegmento = 0;
                                index_new = 1;
                            }
                            if (index_new == ncount)
                                index_new = 0;

                            pArista0 = _plimite.GetVertex((uint)nSegmento);
                            pArista1 = _plimite.GetVertex((uint)index_new);
                            bLoopAbajo = true;
                        }
                    }
                    else
                    {
                        // The projection falls within the edge, so the push is perpendicular to
                        // it.
                        bVertice1Correcto = true;
                        bIntersec = true;
                    }

                } // while
            } // intersectan_seg_seg
        } // for


        // No edge gave a result: use the limit vertex closest to the line of motion through POut.
        if (!bIntersec)
        {
            var vAxOutAux = TVector2.Zero;
            var p0 = TVector2.Zero;
            GlobalMembers.SubVector(ref vAxOutAux, POut, tPosAntOut);
            float fModMin = float.MaxValue;

            for (int index = 0; index < ncount; ++index)
            {
                pArista0 = _plimite.GetVertex((uint)index);
                float fDist = Math.Abs(Geometry.geom2d_signed_dist_point_to_segment(pArista0.x, pArista0.y, POut.x, POut.y, vAxOutAux.x, vAxOutAux.y));
                if (fDist < fModMin)
                {
                    fModMin = fDist;
                    p0 = pArista0;
                }
            }
            pArista0 = POut;
            pArista1 = p0;
        }

        var vDistBA = TVector2.Zero;
        GlobalMembers.SubVector(ref vDistBA, pArista1, pArista0);

        var vCorreccion = TVector2.Zero;

        if (bVertice1Correcto)
        {
            // The edge direction rotated a quarter turn; which side it points to depends on the
            // winding of the limit polygon.
            vCorreccion.x = -vDistBA.y;
            vCorreccion.y = vDistBA.x;
        }
        else
        {
            // Vertex case: the push runs from POut to the vertex, with that distance as its
            // length. POut (12,-3) and vertex (10,0) give a push of about 3.606 + 0.1 toward the
            // vertex.
            vCorreccion = vDistBA;
            fMod = GlobalMembers.ModVector(vDistBA);
        }

        GlobalMembers.NormalizeVector(ref vCorreccion);
        GlobalMembers.ScaleVector(ref _dest, vCorreccion, Math.Abs(fMod) + TOLERANCIA_EJES);
    } // mete_punto()

    //-----------------------------------------------------------------------------
    private static uint get_num_puntos_dentro(CPolygon2 box, CPolygon2Concavo limite)
    {
        // Counts the box corners inside the limit; the public entries switch on this value, which
        // is 0 to 4.
        uint nPuntos = 0;
        for (uint i = 0; i < box.GetNVertices(); ++i)
        {
            if (limite.IsInside(box.GetVertex(i)))
                ++nPuntos;
        }
        return nPuntos;
    } // get_num_puntos_dentro()

    //-----------------------------------------------------------------------------
    private static void box_from_pos(TVector2 pos, float _fZoom, TVectorI2 vSizeVisorPixel, CPolygon2 box_poly)
    {
        // Box corners in a fixed order: 0 at pos, 1 at pos plus the width, 2 at pos plus width and
        // height, 3 at pos plus the height. The VB_ edge indices and every per-corner helper
        // depend on this order. The box is reinitialised, so passing an existing polygon
        // overwrites it.
        var vSizeBox = TVector2.Zero;
        CControladorLimites.Ut_GetSizeVisorCoordMapa(ref vSizeBox, _fZoom, vSizeVisorPixel);

        box_poly.Init(4);
        var vPos2 = pos;

        box_poly.SetVertex(0, vPos2); vPos2.x += vSizeBox.x;
        box_poly.SetVertex(1, vPos2); vPos2.y += vSizeBox.y;
        box_poly.SetVertex(2, vPos2); vPos2.x -= vSizeBox.x;
        box_poly.SetVertex(3, vPos2);
    } // box_from_pos()

    //-----------------------------------------------------------------------------
    private static bool intersectan_arista_poligono(TVector2 _P0,
                                                    TVector2 _P1,
                                                    CPolygon2Concavo _ppoly,
                                                    ref TVector2 _poly_p0,
                                                    ref TVector2 _poly_p1,
                                                    ref TVector2 _intersecc)
    {
        // Stops at the first limit edge the segment crosses, scanning in vertex order, which need
        // not be the crossing nearest _P0; interseccion_mas_cercana_a returns the nearest hit
        // instead.
        bool bRes = false;
        for (int i = 0, icount = (int)_ppoly.GetNVertices(); !bRes && i < icount; ++i)
        {
            _poly_p0 = _ppoly.GetVertex((uint)i);
            if (i == icount - 1)
                _poly_p0 = _ppoly.GetVertex(0);
            else
                _poly_p1 = _ppoly.GetVertex((uint)(i + 1));

            float f = 0.0f;
            bRes = intersectan_seg_seg_point(_P0, _P1, _poly_p0, _poly_p1, ref _intersecc, ref f);
        }
        return bRes;
    } // intersectan_arista_poligono()

    //-----------------------------------------------------------------------------
    private static bool interseccion_mas_cercana_a(TVector2 _punto,
                                                   TVector2 _P0, TVector2 _P1,
                                                   CPolygon2Concavo _ppoly,
                                                   ref TVector2 _poly_p0,
                                                   ref TVector2 _poly_p1,
                                                   ref TVector2 _intersecc)
    {
        // Tests every limit edge and keeps the hit nearest _punto, so a segment that crosses a
        // concave limit several times reports the crossing closest to that point; _intersecc is
        // untouched when nothing is hit.
        bool bRes = false;

        float fMenorDist = float.MaxValue;
        for (int i = 0, icount = (int)_ppoly.GetNVertices(); i < icount; ++i)
        {
            _poly_p0 = _ppoly.GetVertex((uint)i);
            if (i == icount - 1)
                _poly_p0 = _ppoly.GetVertex(0);
            else
                _poly_p1 = _ppoly.GetVertex((uint)(i + 1));

            float fI = 0;

            var v = new TVector2();

            if (intersectan_seg_seg_point(_P0, _P1, _poly_p0, _poly_p1, ref v, ref fI))
            {
                bRes = true;
                float fDist = GlobalMembers.DistVector(_punto, v);
                if (fDist < fMenorDist)
                {
                    fMenorDist = fDist;
                    _intersecc = v;
                }
            }
        }
        return bRes;
    } // interseccion_mas_cercana_a()

    //-----------------------------------------------------------------------------
    private static bool intersectan_seg_poly_concacavo(TVector2 _P0,
                                                       TVector2 _P1,
                                                       CPolygon2Concavo _ppoly,
                                                       ref TVector2 _poly_p0,
                                                       ref TVector2 _poly_p1,
                                                       TVector2 _intersecc,
                                                       ref float _flambda)
    {
        bool bRes = false;
        for (int i = 0, icount = (int)_ppoly.GetNVertices(); !bRes && i < icount; bRes = intersectan_seg_seg_point(_P0, _P1, _poly_p0, _poly_p1, ref _intersecc, ref _flambda), ++i)
        {
            _poly_p0 = _ppoly.GetVertex((uint)i);
            if (i == icount - 1)
                _poly_p0 = _ppoly.GetVertex(0);
            else
                _poly_p1 = _ppoly.GetVertex((uint)(i + 1));
        }
        return bRes;
    } // intersectan_seg_poly_concacavo()

    //-----------------------------------------------------------------------------
    private static bool get_puntos_fuera(CPolygon2 box, CPolygon2Concavo limite, ref int _icount, int[] _apuntos)
    {
        // Writes the indices of box corners outside the limit into _apuntos, in vertex order, and
        // their count into _icount; the array must have room for every possible outside corner,
        // which is four for a box.
        _icount = 0;
        for (uint ofs = 0; ofs < box.GetNVertices(); ++ofs)
        {
            if (!limite.IsInside(box.GetVertex(ofs)))
                _apuntos[_icount++] = (int)ofs;
        }
        return (_icount != 0);
    } // get_puntos_fuera()

    //-----------------------------------------------------------------------------
    private static bool get_puntos_dentro(CPolygon2 box, CPolygon2Concavo limite, ref int _icount, int[] _apuntos)
    {
        _icount = 0;
        for (uint ofs = 0; ofs < box.GetNVertices(); ++ofs)
        {
            if (limite.IsInside(box.GetVertex(ofs)))
                _apuntos[_icount++] = (int)ofs;
        }
        return (_icount != 0);
    } // get_puntos_dentro()

    //-----------------------------------------------------------------------------
    private static int get_punto_mas_distante_de(TVector2 _orig, int _icount, int[] _apuntos, CPolygon2 _box_poly)
    {
        int nRes = -1;

        if (_icount != 0)
        {
            float fdist0 = 0;
            for (int i = 0; i < _icount; ++i)
            {
                var v0 = _box_poly.GetVertex((uint)_apuntos[i]);
                float fdist = GlobalMembers.DistVector(_orig, v0);
                if (fdist > fdist0)
                {
                    fdist0 = fdist;
                    nRes = i;
                }
            }
        }
        return nRes;
    } // get_punto_mas_distante_de()

    //-----------------------------------------------------------------------------
    // centro caja de mira en coordenadas mapa Pos left up + (sizescreen/2)
    private static TVector2 get_box_center(TVector2 _vactualpos, float _factzoom, TVectorI2 _vsizevisorpixel)
    {
        // Example: position (100,200) with a map-space box of 40 by 30 gives the centre (120,215).
        var vSizeBox = TVector2.Zero;
        CControladorLimites.Ut_GetSizeVisorCoordMapa(ref vSizeBox, _factzoom, _vsizevisorpixel);
        return new TVector2 { x = _vactualpos.x + vSizeBox.x / 2, y = _vactualpos.y + vSizeBox.y / 2 };
    } // get_box_center()

    //-----------------------------------------------------------------------------
    private static TVector2 get_centro_geometrico(CPolygon2Concavo _plimite)
    {
        // Centre of the limit's axis-aligned bounding box, not its area centroid, so for a concave
        // limit it can fall outside the polygon. Vertices spanning x 0 to 100 and y 0 to 50 give
        // (50,25); with no vertices, MaxValue plus MinValue gives (0,0).
        float fMinX = float.MaxValue, fMinY = float.MaxValue;
        float fMaxX = float.MinValue, fMaxY = float.MinValue;

        for (uint max = _plimite.GetNVertices(), nCount = 0; nCount < max; ++nCount)
        {
            var p = _plimite.GetVertex(nCount);
            if (p.x < fMinX) fMinX = p.x;
            if (p.x > fMaxX) fMaxX = p.x;
            if (p.y < fMinY) fMinY = p.y;
            if (p.y > fMaxY) fMaxY = p.y;
        }
        return new TVector2 { x = (fMaxX + fMinX) / 2, y = (fMaxY + fMinY) / 2 };
    } // get_centro_geometrico()

    //-----------------------------------------------------------------------------
    private static bool meter_hacia_centroide(CPolygon2Concavo _plimite,
                                              CPolygon2 _pboxout,
                                              ref TVector2 _vposfinal,
                                              float _fzoomact,
                                              TVectorI2 _vsizevisorpixel,
                                              ref TVector2 _vcentroide)
    {
        // Places a box of the given zoom centred on the limit's bounding-box centre, then slides
        // it toward the desired box _pboxout. Both boxes have the same size, so each outside
        // corner's segment from the desired corner back to the centred one runs along the same
        // offset. The shortest such distance to a limit crossing sets how far the box slides,
        // stopping the tolerance short. Returns false, with _vposfinal left at the centred
        // position, when any outside corner has no crossing.
        bool bRes = false;
        int i;

        var vCentroide = get_centro_geometrico(_plimite);
        _vcentroide = vCentroide;

        // The centre is converted in place into the corner-0 position of a box centred there.
        CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vCentroide, vCentroide, _fzoomact, _vsizevisorpixel);

        _vposfinal = vCentroide;

        var pBoxCentro = new CPolygon2();
        box_from_pos(vCentroide, _fzoomact, _vsizevisorpixel, pBoxCentro);

        var nCount = 0;
        var aFuera = new int[4];
        get_puntos_fuera(_pboxout, _plimite, ref nCount, aFuera);

        var nIntersecciones = 0;
        var vMejoresIntersecciones = new TVector2[4];
        for (i = 0; i < nCount; ++i) // buscamos el centroide, en el punto mas cercano a cada vertice
        {
            TVector2 vP0 = TVector2.Zero, vP1 = TVector2.Zero;
            var vIntersec = TVector2.Zero;
            var v1 = _pboxout.GetVertex((uint)aFuera[i]);
            var v0 = pBoxCentro.GetVertex((uint)aFuera[i]);
            // Crossing nearest the desired corner v1 along its path back to the centred corner v0.
            if (interseccion_mas_cercana_a(v1, v1, v0, _plimite, ref vP0, ref vP1, ref vIntersec))
                vMejoresIntersecciones[nIntersecciones++] = vIntersec;
        }

        // Slide only when every outside corner found a crossing; otherwise the centred position
        // stands and false is returned.
        if (nCount == nIntersecciones)
        {
            var vDelta = TVector2.Zero;
            float fMejorDist = float.MaxValue;
            for (i = 0; i < nIntersecciones; ++i)
            {
                var vTemp = TVector2.Zero;
                // Distance from the centred corner to its crossing: a centred corner at (40,20)
                // with crossing (70,20) gives 30, and the slide then uses 29.9.
                GlobalMembers.SubVector(ref vTemp, vMejoresIntersecciones[i], pBoxCentro.GetVertex((uint)aFuera[i]));
                float fDist = GlobalMembers.ModVector(vTemp);
                if (fDist < fMejorDist)
                {
                    fMejorDist = fDist;
                    vDelta = vTemp;
                }
            }

            GlobalMembers.NormalizeVector(ref vDelta);
            GlobalMembers.ScaleVector(ref vDelta, vDelta, fMejorDist - TOLERANCIA_EJES);

            GlobalMembers.AddVector(ref _vposfinal, _vposfinal, vDelta);

            bRes = true;
        }

        return bRes;
    } // meter_hacia_centroide()

    //-----------------------------------------------------------------------------
    private static bool es_posicion_visor_correcta(CPolygon2 _pbox, CPolygon2Concavo _plimites)
    {
        // A box is accepted only when all four corners are inside and no limit vertex lies inside
        // it; the second test catches a concave limit folding into a box whose corners are all
        // inside.
        return (get_num_puntos_dentro(_pbox, _plimites) == 4 && !hay_vertices_dentro_del_visor(_pbox, _plimites));
    } // es_posicion_visor_correcta()

    //-----------------------------------------------------------------------------
    private static bool hay_vertices_dentro_del_visor(CPolygon2 _pbox, CPolygon2Concavo _plimites)
    {
        // Stops at the first limit vertex found inside the box.
        bool bRes = false;
        for (uint max = _plimites.GetNVertices(),
             ofs = 0;
             !bRes && ofs < max;
             ++ofs)
        {
            var v = _plimites.GetVertex(ofs);
            bRes = _pbox.IsInside(v);
        }
        return bRes;
    } // hay_vertices_dentro_del_visor()
}
//-----------------------------------------------------------------------------
