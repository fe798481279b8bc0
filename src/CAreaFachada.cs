/*
 * An area bound to a facade: Init builds a facade selection zone, and the methods turn a map click
 * into a 3D destination on that facade. Each projection casts the click as a ray between the
 * map-to-world points 100 above and 100 below, intersects it in XY with the facade base or with
 * its roof edges, and clamps or snaps the result to a valid point. It then looks up the sector in
 * the facade's scenario. A point counts only if that lookup succeeds, and CalcPointSobreBase also
 * requires bit 0 of the facade flags to be clear.
 */
using UnityEngine;

public class CAreaFachada : CArea
{
    public int Init(CFachada pFachada)
    {
        End();
        // iRes stays 1 unless the zone is created and its Init succeeds, so a null facade, a
        // failed base Init or a null result from the Fachada registry lookup all count as failure.
        int iRes = 1;
        if (pFachada != null && base.Init((int)pFachada.GetEscenario()) == 0)
        {
            CZonaSeleccion cZonaSeleccion = RegistroZonaSeleccion.CreaZonaSeleccion("Fachada");
            if (cZonaSeleccion != null)
            {
                iRes = ((CZonaSeleccionFachada)cZonaSeleccion).Init(pFachada);
                if (iRes == 0)
                {
                    m_FlagsUsable.Set(CBicho.TFlagsUsar.FU_FACHADA);
                    m_iEscenario = (int)pFachada.GetEscenario();
                    m_TipoArea = TipoArea.TIPOAREA_FACHADA;
                    m_pZonaSeleccion = cZonaSeleccion;
                }
                else
                {
                    cZonaSeleccion = null;
                }
            }
        }
        if (iRes != 0)
        {
            // On failure the base is ended, which clears the ok flag that base.Init may have set.
            base.End();
        }
        return iRes;
    }
    public override void End()
    {
        if (IsOk())
        {
            base.End();
        }
    }

    public override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 PosMapaPunto)
    {
        // A facade that is not transitable rejects every point before the zone geometry is tested.
        return this.GetFachada().EsTransitable() && base.ContieneAlPunto(pTrans, PosMapaPunto);
    }

    public override bool CalcPoint3D(TVector2 vPosMapa, CTransformacionMundo Transform, ref TVector3 pDestPos, ref TSector ppDestSector)
    {
        bool result = false;
        TVector3 vPuntoAlto = default(TVector3);
        TVector3 vPuntoBajo = default(TVector3);
        TVector3 vCorregido = default(TVector3);
        TVector2 vBaseIni = default(TVector2);
        TVector2 vBaseFin = default(TVector2);
        TVector3 vBaseIni3D = default(TVector3);
        TVector3 vBaseFin3D = default(TVector3);
        TVector2 vOrigenRayo = default(TVector2);
        TVector2 vDirRayo = default(TVector2);
        TVector2 vNormal = default(TVector2);
        float fParamSegmento = 0f;
        float fParamRayo = 0f;
        TVector2 vInterseccion = default(TVector2);
        Transform.MapaAMundo(ref vPuntoAlto, vPosMapa, 100f);
        Transform.MapaAMundo(ref vPuntoBajo, vPosMapa, -100f);
        vDirRayo.x = vPuntoBajo.x - vPuntoAlto.x;
        vDirRayo.y = vPuntoBajo.y - vPuntoAlto.y;
        vOrigenRayo.x = vPuntoAlto.x;
        vOrigenRayo.y = vPuntoAlto.y;
        ((CZonaSeleccionFachada)this.m_pZonaSeleccion).GetFachada().GetBaseFachada(ref vBaseIni, ref vBaseFin);
        ((CZonaSeleccionFachada)this.m_pZonaSeleccion).GetFachada().GetBaseFachada(ref vBaseIni3D, ref vBaseFin3D);
        // This vector is perpendicular to the base segment as (dy, -dx), then set to length 12 and
        // added to the result to push it off the facade line. For example, a base from (0,0) to
        // (10,0) gives (0,-10), normalised to (0,-1) and scaled to (0,-12).
        vNormal.x = vBaseFin.y - vBaseIni.y;
        vNormal.y = -(vBaseFin.x - vBaseIni.x);
        GlobalMembers.NormalizeVector(ref vNormal);
        GlobalMembers.ScaleVector(ref vNormal, vNormal, 12f);
        UtilGeometry.GEOM_CalculateSegmentLineIntersection(vBaseIni, vBaseFin, vOrigenRayo, vDirRayo, ref vInterseccion, ref fParamSegmento, ref fParamRayo);
        // A segment parameter outside 0..1 means the ray passes beyond the base, so the result
        // snaps to the 3D endpoint on that side instead of an extrapolated point.
        if (fParamSegmento < 0f)
        {
            pDestPos = vBaseIni3D;
        }
        else
        {
            if (fParamSegmento > 1f)
            {
                pDestPos = vBaseFin3D;
            }
            else
            {
                pDestPos.x = vInterseccion.x;
                pDestPos.y = vInterseccion.y;
                // Height is interpolated along the ray, where 200 matches the gap between the 100
                // and -100 passed to MapaAMundo. For example, fParamRayo 0.25 gives a height 50
                // below the upper point.
                pDestPos.z = vPuntoAlto.z - fParamRayo * 200f;
            }
        }
        pDestPos.x += vNormal.x;
        pDestPos.y += vNormal.y;
        // The offset point is corrected against the facade's map and accepted only if the
        // corrected point lies in a sector; otherwise pDestPos keeps the uncorrected value and
        // false is returned.
        this.GetFachada().GetMapaFachada().CorrigePunto3D(pDestPos, ref vCorregido);
        TSector pSector = Globals.g_pMundo.GetMapaSectoresById((int)((CZonaSeleccionFachada)this.m_pZonaSeleccion).GetFachada().GetEscenario()).FindSector3D(vCorregido);
        if (pSector != null)
        {
            pDestPos = vCorregido;
            ppDestSector = pSector;
            result = true;
        }
        return result;
    }

    public bool CalcPointSobreBase(TVector2 vPosMapa, CTransformacionMundo Transform, ref TVector3 pDestPos, ref TSector ppDestSector)
    {
        bool result = false;
        TVector3 vPuntoAlto = default(TVector3);
        TVector3 vPuntoBajo = default(TVector3);
        TVector3 vPuntoBase = default(TVector3);
        TVector2 vBaseIni = default(TVector2);
        TVector2 vBaseFin = default(TVector2);
        TVector3 vBaseIni3D = default(TVector3);
        TVector3 vBaseFin3D = default(TVector3);
        TVector2 vOrigenRayo = default(TVector2);
        TVector2 vDirRayo = default(TVector2);
        float aDist = 0f;
        TVector2 vInterseccion = default(TVector2);
        CFachada fachada = ((CZonaSeleccionFachada)this.m_pZonaSeleccion).GetFachada();
        if (fachada != null)
        {
            Transform.MapaAMundo(ref vPuntoAlto, vPosMapa, 100f);
            Transform.MapaAMundo(ref vPuntoBajo, vPosMapa, -100f);
            vDirRayo.x = vPuntoBajo.x - vPuntoAlto.x;
            vDirRayo.y = vPuntoBajo.y - vPuntoAlto.y;
            vOrigenRayo.x = vPuntoAlto.x;
            vOrigenRayo.y = vPuntoAlto.y;
            fachada.GetBaseFachada(ref vBaseIni, ref vBaseFin);
            fachada.GetBaseFachada(ref vBaseIni3D, ref vBaseFin3D);
            // This overload yields only the segment parameter aDist, which is used below both to
            // clamp to the base ends and to interpolate height.
            UtilGeometry.GEOM_CalculateSegmentLineIntersection(vBaseIni, vBaseFin, vOrigenRayo, vDirRayo, ref vInterseccion, ref aDist);
            if (aDist < 0f)
            {
                vPuntoBase = vBaseIni3D;
            }
            else
            {
                if (aDist > 1f)
                {
                    vPuntoBase = vBaseFin3D;
                }
                else
                {
                    vPuntoBase.x = vInterseccion.x;
                    vPuntoBase.y = vInterseccion.y;
                    // Height is interpolated between the base endpoints; for example, ends at z 0
                    // and 10 with aDist 0.3 give z 3.
                    vPuntoBase.z = vBaseIni3D.z + aDist * (vBaseFin3D.z - vBaseIni3D.z);
                }
            }
            fachada.CorrigePosBase(vPuntoBase, ref pDestPos, true);
            CMapa mapaSectoresById = Globals.g_pMundo.GetMapaSectoresById((int)((CZonaSeleccionFachada)this.m_pZonaSeleccion).GetFachada().GetEscenario());
            // The point is raised 9 units before the sector search, and the final height then
            // comes from the sector found, not from this offset.
            pDestPos.z += 9f;
            TSector pSector = mapaSectoresById.FindSector3D(pDestPos);
            if (pSector != null)
            {
                pDestPos.z = pSector.GetAltura(pDestPos);
                ppDestSector = pSector;
                // When a sector is found, ppDestSector is filled even if bit 0 of the facade flags
                // makes the result false.
                result = ((fachada.GetFlags() & 1u) == 0);
            }
        }
        return result;
    }
    public bool CalcPointSobreTejado(TVector2 vPosMapa, CTransformacionMundo Transform, ref TVector3 pDestPos, ref object ppElementoSobreTejado, ref TTipoElementoEnTejado pTipoElemento, ref TSector ppDestSector)
    {
        bool result = false;
        TVector3 vPuntoA = default(TVector3);
        TVector3 vPuntoB = default(TVector3);
        TVector3 vAux = default(TVector3);
        TVector3 vPuntoCorte = default(TVector3);
        TVector2 vIni2D = default(TVector2);
        TVector2 vFin2D = default(TVector2);
        float aDist = 0f;
        TVector2 vInterseccion = default(TVector2);
        CFachada fachada = ((CZonaSeleccionFachada)this.m_pZonaSeleccion).GetFachada();
        CFachada.TElementoTejado pElemento = null;
        // Nothing is computed for a facade without roof elements, so all out parameters keep the
        // caller's values and false is returned.
        if (fachada != null && fachada.HayElementosEnElTejado())
        {
            Transform.MapaAMundo(ref vPuntoA, vPosMapa, 100f);
            Transform.MapaAMundo(ref vPuntoB, vPosMapa, -100f);
            TVector2 vDirRayo = new TVector2(vPuntoB.x - vPuntoA.x, vPuntoB.y - vPuntoA.y);
            TVector2 vOrigenRayo = new TVector2(vPuntoA.x, vPuntoA.y);
            bool bEncontrado = false;
            // Roof edges join consecutive facade points from index 2 up to the last point, and
            // edge (i, i+1) maps to roof element i-2. For example, with 6 points the edges 2-3,
            // 3-4 and 4-5 map to elements 0, 1 and 2. The first edge crossed in index order wins.
            // The ray was already built, so vPuntoA and vPuntoB can be reused for the edge ends.
            for (uint uArista = 2u; !bEncontrado && uArista < fachada.GetNumPuntos() - 1u; uArista += 1u)
            {
                vPuntoA = fachada.GetPunto(uArista);
                vPuntoB = fachada.GetPunto(uArista + 1u);
                vIni2D.x = vPuntoA.x;
                vIni2D.y = vPuntoA.y;
                vFin2D.x = vPuntoB.x;
                vFin2D.y = vPuntoB.y;
                if (UtilGeometry.GEOM_CalculateSegmentLineIntersection(vIni2D, vFin2D, vOrigenRayo, vDirRayo, ref vInterseccion, ref aDist))
                {
                    bEncontrado = true;
                    pElemento = fachada.CalcElementoSobreFachadaByArista(uArista - 2u);
                    // The cut point is found in 3D by interpolating along the edge by aDist, so it
                    // also carries the edge's height.
                    GlobalMembers.SubVector(ref vAux, vPuntoB, vPuntoA);
                    GlobalMembers.ScaleVector(ref vAux, vAux, aDist);
                    GlobalMembers.AddVector(ref vPuntoCorte, vPuntoA, vAux);
                }
            }
            // If the crossed edge has no element, the cut point is snapped to the closest
            // endpoint, by squared distance, among the edges that have one.
            if (bEncontrado && pElemento == null)
            {
                bEncontrado = false;
                float fDistMin = 3.40282347E+38f;
                for (uint uPunto = 2u; uPunto < fachada.GetNumPuntos() - 1u; uPunto += 1u)
                {
                    CFachada.TElementoTejado pElementoArista = fachada.CalcElementoSobreFachadaByArista(uPunto - 2u);
                    if (pElementoArista != null)
                    {
                        vPuntoA = fachada.GetPunto(uPunto);
                        vPuntoB = fachada.GetPunto(uPunto + 1u);
                        float fDist2Ini = GlobalMembers.Dist2Vector(vPuntoA, vPuntoCorte);
                        float fDist2Fin = GlobalMembers.Dist2Vector(vPuntoB, vPuntoCorte);
                        if (fDist2Ini < fDistMin && pElementoArista.pElementoDelTejado != null)
                        {
                            fDistMin = fDist2Ini;
                            vAux = vPuntoA;
                            bEncontrado = true;
                            pElemento = pElementoArista;
                        }
                        if (fDist2Fin < fDistMin)
                        {
                            fDistMin = fDist2Fin;
                            vAux = vPuntoB;
                            bEncontrado = true;
                            pElemento = pElementoArista;
                        }
                    }
                }
                vPuntoCorte = vAux;
            }
            if (bEncontrado && pElemento != null)
            {
                ppElementoSobreTejado = pElemento.pElementoDelTejado;
                pTipoElemento = pElemento.enmTipoElementoEnTejado;
                float fDesplazamiento = 0f;
                // Only fences and exits get an offset; any other element type stays on the edge
                // with an offset of 0.
                switch (pElemento.enmTipoElementoEnTejado)
                {
                    case TTipoElementoEnTejado.ELEMENTO_VALLA:
                        fDesplazamiento = 22.15f;
                        break;
                    case TTipoElementoEnTejado.ELEMENTO_SALIDA:
                        fDesplazamiento = 4.71f;
                        break;
                }
                // The offset is applied in XY only, along the facade's anti-normal angle; for
                // example, an exit at angle 0 moves 4.71 along x.
                fachada.GetAntiNormal().SinCos(out float sinT, out float cosT);
                vAux.x = fDesplazamiento * cosT;
                vAux.y = fDesplazamiento * sinT;
                vAux.z = 0f;
                GlobalMembers.AddVector(ref pDestPos, vPuntoCorte, vAux);
                CMapa mapaSectoresById = Globals.g_pMundo.GetMapaSectoresById((int)fachada.GetEscenario());
                // As in CalcPointSobreBase, a 9-unit lift comes before the sector lookup and the
                // sector supplies the final height; the element and its type are already written
                // even if no sector is found.
                pDestPos.z += 9f;
                TSector pSector = mapaSectoresById.FindSector3D(pDestPos);
                if (pSector != null)
                {
                    pDestPos.z = pSector.GetAltura(pDestPos);
                    ppDestSector = pSector;
                    result = true;
                }
            }
        }
        return result;
    }
    public override string GetToolTip()
    {
        return Globals.g_pGestorStrGlobal.FindString("FACH", false);
    }
    public CFachada GetFachada()
    {
        // Returns null when Init has not installed a zone; otherwise returns the facade held by
        // the facade selection zone.
        if (m_pZonaSeleccion == null)
        {
            return null;
        }
        return ((CZonaSeleccionFachada)m_pZonaSeleccion).GetFachada();
    }
}
