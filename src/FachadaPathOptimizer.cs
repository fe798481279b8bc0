/*
 * Moves the crossing points of a facade path so the route runs as straight as possible across the
 * facades. CreaListaParedes2D unfolds the path into the 2D frame of the first facade. It converts
 * the start point there, then adds each shared wall's accumulated v2DifSisRef so that every wall
 * segment and the end point share that frame. FOPT_Optimize then walks the connections in order.
 * For each one it intersects the line from the previous crossing to the end point with that wall,
 * falling back to a wall end when the line misses. It maps the crossing back into 3D on both
 * facades and fills the link in one of two ways, chosen by GetParedComun. All working data lives
 * in static fields, so each call overwrites the previous one.
 */
using UnityEngine;
using Unity.Mathematics;
using Newtonsoft.Json;

public static class FachadaPathOptimizer
{
    class TSegmentoParedUnion
    {
        public TVector2 p0;
        public TVector2 p1;
    }

    class TInfoParedComun
    {
        public bool bPonerAnim = false;
        public bool bSepararDeExtremosEnConcavidad = false;
    }

    /// <summary>
    /// Capacity of s_aSegmentosPared. It only grows.
    /// </summary>
    static uint s_uNumSegmentosParedAlocados;
    /// <summary>
    /// Wall segments in use for the current path: the number of facades minus one, or 0.
    /// </summary>
    static uint s_uNumSegmentosParedUsados;
    /// <summary>
    /// One wall segment per connection, in the unfolded frame of the first facade and indexed like
    /// the connections.
    /// </summary>
    static TSegmentoParedUnion[] s_aSegmentosPared;
    /// <summary>
    /// Current line origin in the unfolded frame. It starts at the path's initial point and moves
    /// to each computed crossing.
    /// </summary>
    static TVector2 s_v2O;
    /// <summary>
    /// The path's end point in the unfolded frame.
    /// </summary>
    static TVector2 s_v2D;

    /// <summary>
    /// Discards any buffer and reserves 10 segments. Returns 0 on success.
    /// </summary>
    public static int FOPT_Init()
    {
        FOPT_End();
        int iRes = 1;
        if (RedimensionaListaSegmentos(10u)==0)
        {
            iRes = 0;
        }
        return iRes;
    }

    public static void FOPT_End()
    {
        s_aSegmentosPared = null;
        s_uNumSegmentosParedAlocados = 0;
    }

    /// <summary>
    /// Returns 1 for a null path, when the wall list can't be built, or when a link or its source
    /// facade is null. A connection with no matching wall is skipped and keeps its link data. A
    /// path with zero connections returns 0.
    /// </summary>
    public static int FOPT_Optimize(CFachadaPath pInOutPath)
    {
        int iRes = 1;
        if (pInOutPath != null)
        {
            if (CreaListaParedes2D(pInOutPath)==0)
            {
                uint id;
                CFachada pSrcFach;
                TLinkInterFachadas pDestLink, pSrcLink;
                TParedFachada pParedComun;
                // Offset of the current source facade's frame within the unfolded frame. It is
                // accumulated the same way as in CreaListaParedes2D, so it matches segment id.
                TVector2 v2PosInicial = TVector2.Zero;
                TVector2 v2Interseccion = new TVector2();
                TVector3 vec3ConexionSrc = new TVector3();
                TVector3 vec3ConexionDest = new TVector3();
                bool bConexionDer = false;
                float fTOut, fSOut;
                fTOut = fSOut = 0.0f;
                TInfoParedComun nfo = new TInfoParedComun();

                iRes = 0;
                v2PosInicial = TVector2.Zero;
                for (id=0; iRes == 0 && id < pInOutPath.GetNumConexiones();id++)
                {
                    pSrcLink = (id > 0) ? pInOutPath.GetConexion(id - 1) : null;
                    pDestLink = pInOutPath.GetConexion(id);
                    // The first connection starts from the path's initial facade. Each later
                    // connection starts from the previous link's destination.
                    pSrcFach = (pSrcLink != null) ? pSrcLink.pDestFachada : pInOutPath.GetFachadaInicial();
                    if (pDestLink!=null && pSrcFach!=null)
                    {
                        pParedComun = GetParedComun(pSrcFach, pDestLink.pDestFachada, ref bConexionDer, nfo);
                        if (pParedComun != null)
                        {
                            // When the line misses the wall, a wall end is used instead. With
                            // fTOut at or above 0, a negative fSOut picks p0 and any other value
                            // picks p1.
                            if (!UtilGeometry.GEOM_CalculateSegmentSegmentIntersection(s_v2O, s_v2D, s_aSegmentosPared[(int)id].p0, s_aSegmentosPared[(int)id].p1, ref v2Interseccion, ref fTOut, ref fSOut, true))
                            {
                                if (fTOut >= 0.0f)
                                {
                                    v2Interseccion = (fSOut < 0.0f) ? s_aSegmentosPared[(int)id].p0 : s_aSegmentosPared[(int)id].p1;
                                }
                                else
                                {
                                    // Otherwise y values decide. A wall end whose y BETWEENi
                                    // accepts within the origin–destination y range is taken,
                                    // checking p0 first. If neither qualifies, p1 is taken when it
                                    // lies below that range, else p0. Example: origin y 2 and
                                    // destination y 8, with p0.y 20 and p1.y -3. Neither is in
                                    // range, and 2 > -3, so p1 is chosen.
                                    float fYmin = 0.0f;
                                    float fYmax = 0.0f;
                                    if (s_v2O.y < s_v2D.y)
                                    {
                                        fYmin = s_v2O.y;
                                        fYmax = s_v2D.y;
                                    }
                                    else
                                    {
                                        fYmin = s_v2D.y;
                                        fYmax = s_v2O.y;
                                    }
                                    if (Base.BETWEENi(s_aSegmentosPared[(int)id].p0.y, fYmin, fYmax))
                                    {
                                        v2Interseccion = s_aSegmentosPared[(int)id].p0;
                                    }
                                    else if (Base.BETWEENi(s_aSegmentosPared[(int)id].p1.y, fYmin, fYmax))
                                    {
                                        v2Interseccion = s_aSegmentosPared[(int)id].p1;
                                    }
                                    else if (fYmin > s_aSegmentosPared[(int)id].p1.y)
                                    { 
                                        v2Interseccion = s_aSegmentosPared[(int)id].p1;
                                    }
                                    else
                                    { 
                                        v2Interseccion = s_aSegmentosPared[(int)id].p0;
                                    }
                                }
                            }
                            // The next connection's line starts from this crossing, so the
                            // crossings chain from the start point to the end point.
                            s_v2O = v2Interseccion;

                            // Subtracting the accumulated offset returns the crossing to the
                            // source facade's local 2D. Subtracting the wall's v2DifSisRef after
                            // that gives the same point in the destination facade's local 2D.
                            GlobalMembers.SubVector(ref v2Interseccion, v2Interseccion, v2PosInicial);
                            pSrcFach.GetMapaFachada().Local2D2Mundo3DSinSeparar(v2Interseccion, ref vec3ConexionSrc);
                            GlobalMembers.SubVector(ref v2Interseccion, v2Interseccion, pParedComun.v2DifSisRef);
                            pDestLink.pDestFachada.GetMapaFachada().Local2D2Mundo3DSinSeparar(v2Interseccion, ref vec3ConexionDest);
                            if (nfo.bPonerAnim)
                            {
                                RellenaLink_ConAnimCambio(pSrcFach, pDestLink.pDestFachada, vec3ConexionSrc, vec3ConexionDest, bConexionDer, pDestLink);
                            }
                            else
                            {   
                                RellenaLink_SinAnimCambio(pSrcFach, pDestLink.pDestFachada, vec3ConexionSrc, vec3ConexionDest, bConexionDer, pDestLink, nfo);
                            }
                            // The offset advances only after both conversions, so the next
                            // iteration's source facade, which is this destination, uses the right
                            // frame.
                            GlobalMembers.AddVector(ref v2PosInicial, v2PosInicial, pParedComun.v2DifSisRef);
                        }
                    }
                    else
                    {
                        iRes = 1;
                    }
                }
            }
        }

        return iRes;
    }

    static TParedFachada GetParedComun(CFachada pSrcFachada, CFachada pDestFachada, ref bool pbConexionPorLaDerecha)
    {
        return GetParedComun(pSrcFachada, pDestFachada, ref pbConexionPorLaDerecha, null);
    }

    static TParedFachada GetParedComun(CFachada pSrcFachada, CFachada pDestFachada)
    {
        bool bDummy = false;
        return GetParedComun(pSrcFachada, pDestFachada, ref bDummy, null);
    }

    /// <summary>
    /// Looks for the source's right walls first, then its left walls, for a wall whose destination
    /// id equals pDestFachada's id, and the first match wins. pbConexionPorLaDerecha is written
    /// only on a match. When pNfo is given, the crossing animation is required if the facades are
    /// in different scenarios, or if both are at least 25 wide and 180° minus the wall angle
    /// exceeds 30°. Concave walls also need the wall angle above 45°. Example: both widths 30,
    /// convex, angle 120° gives 60° &gt; 30°, so the animation is used. At 160° it gives 20°, so no
    /// animation.
    /// </summary>
    static TParedFachada GetParedComun(CFachada pSrcFachada, CFachada pDestFachada, ref bool pbConexionPorLaDerecha, TInfoParedComun pNfo)
    {
        TParedFachada pRes = null;
        uint i;
        // Facades narrower than this never get the animation unless they are in different
        // scenarios.
        float MIN_WIDTH_CONEXION_SUAVE = 25.0f;
        bool bSrcFachanGrande, bDestFachanGrande, bDestOrigenEnDiferentesEscenarios;
        TAngulo angle = new TAngulo();

        if (pSrcFachada != null && pDestFachada != null )
        {
            bDestOrigenEnDiferentesEscenarios = !(pSrcFachada.GetEscenario() == pDestFachada.GetEscenario());

            bSrcFachanGrande = pSrcFachada.GetWidth() >= MIN_WIDTH_CONEXION_SUAVE;
            bDestFachanGrande = pDestFachada.GetWidth() >= MIN_WIDTH_CONEXION_SUAVE;
            for (i = 0; pRes == null && i < pSrcFachada.GetNumParedesDerechas(); i++)
            {
                if (pSrcFachada.GetParedDer(i).pDestFachada.GetId() == pDestFachada.GetId())
                {
                    pRes = pSrcFachada.GetParedDer(i);
                    if (pRes != null)
                    {
                        angle.SetResta(TAngulo.c_180_Ang, pRes.aAnguloQueForman);
                        pbConexionPorLaDerecha = true;
                        if (pNfo != null)
                        {
                            pNfo.bPonerAnim = bDestOrigenEnDiferentesEscenarios || ((bSrcFachanGrande && bDestFachanGrande) && (((pRes.bConexionConcava && pRes.aAnguloQueForman.EsMayorQue(TAngulo.c_45_Ang) && angle.EsMayorQue(TAngulo.MakeAnguloGrados(30.0f)))) || !pRes.bConexionConcava && angle.EsMayorQue(TAngulo.MakeAnguloGrados(30.0f))));
                            if (!pNfo.bPonerAnim)
                            {
                                if (pRes.bConexionConcava)
                                {
                                    // Only written for concave walls without the animation, which
                                    // is the only case where RellenaLink_SinAnimCambio reads it.
                                    pNfo.bSepararDeExtremosEnConcavidad = ((bSrcFachanGrande && bDestFachanGrande) && angle.EsMayorQue(TAngulo.MakeAnguloGrados(30.0f)));
                                }
                            }
                        }
                    }
                }
            }

            // Left walls are searched only when no right wall matched.
            for (i = 0; pRes == null && i < pSrcFachada.GetNumParedesIzquierdas(); i++)
            {
                if (pSrcFachada.GetParedIz(i).pDestFachada.GetId() == pDestFachada.GetId())
                {
                    pRes = pSrcFachada.GetParedIz(i);
                    if (pRes != null)
                    {
                        angle.SetResta(TAngulo.c_180_Ang, pRes.aAnguloQueForman);
                        pbConexionPorLaDerecha = false;
                        if (pNfo != null)
                        {
                            pNfo.bPonerAnim = bDestOrigenEnDiferentesEscenarios || ((bSrcFachanGrande && bDestFachanGrande) && (((pRes.bConexionConcava && pRes.aAnguloQueForman.EsMayorQue(TAngulo.c_45_Ang) && angle.EsMayorQue(TAngulo.MakeAnguloGrados(30.0f)))) || (!pRes.bConexionConcava && angle.EsMayorQue(TAngulo.MakeAnguloGrados(30.0f)))));
                            if (!pNfo.bPonerAnim)
                            {
                                if (pRes.bConexionConcava)
                                {
                                    pNfo.bSepararDeExtremosEnConcavidad = ((bSrcFachanGrande && bDestFachanGrande) && angle.EsMayorQue(TAngulo.MakeAnguloGrados(30.0f)));
                                }
                            }
                        }
                    }
                }
            }
        }
        return pRes;
    }

    /// <summary>
    /// Grows only. A larger request replaces the array without copying the old segments, which
    /// CreaListaParedes2D then refills. A size within capacity returns 0 with no change.
    /// </summary>
    static int RedimensionaListaSegmentos(uint uNumElementosNuevo)
    {
        int iRes = 1;
        if (uNumElementosNuevo > s_uNumSegmentosParedAlocados)
        {
            s_aSegmentosPared = null;
            s_aSegmentosPared = Arrays.NewArray<TSegmentoParedUnion>(uNumElementosNuevo);
            if (s_aSegmentosPared!=null)
            {
                s_uNumSegmentosParedAlocados = uNumElementosNuevo;
                iRes = 0;
            }
        }
        else
        {
            iRes = 0;
        }
        return iRes;
    }

    /// <summary>
    /// Marks the link as animated and stores both wall points. Each point is pushed 12 units along
    /// its facade's 2D normal, in x and y only, and 12 units along its facade base. The source uses
    /// PI−PF for right connections and PF−PI for left ones, and the destination uses the reverse.
    /// Example: PI (0,0,0), PF (40,0,0), right connection and normal (0,1) move the source point by
    /// (-12,12,0).
    /// </summary>
    static int RellenaLink_ConAnimCambio(CFachada pSrc, CFachada pDest, TVector3 pPosEnParedSrc, TVector3 pPosEnParedDest, bool bConexionDer, TLinkInterFachadas pDestLink)
    {
        int iRes = 1;
        TVector3 v3PF = new TVector3();
        TVector3 v3PI = new TVector3();
        TVector3 v3AuxDestSrc = new TVector3();
        TVector2 v2Aux = new TVector2();
        if (pSrc!=null && pDest!=null && pDestLink!=null)
        {
            pDestLink.bAnimCambioFachada = true;
            pDestLink.vec3ConexionFachadaFuente = pPosEnParedSrc;
            pDestLink.vec3ConexionFachadaDestino = pPosEnParedDest;

            GlobalMembers.ScaleVector(ref v2Aux, pSrc.GetVectorNormal(), 12.0f);
            pSrc.GetBaseFachada(ref v3PI, ref v3PF);
            if (bConexionDer)
            {
                GlobalMembers.SubVector(ref v3AuxDestSrc, v3PI, v3PF);
            }
            else
            {
                GlobalMembers.SubVector(ref v3AuxDestSrc, v3PF, v3PI);
            }
            GlobalMembers.NormalizeVector(ref v3AuxDestSrc);
            GlobalMembers.ScaleVector(ref v3AuxDestSrc, v3AuxDestSrc, 12.0f);
            pDestLink.vec3ConexionFachadaFuente.x += v3AuxDestSrc.x + v2Aux.x;
            pDestLink.vec3ConexionFachadaFuente.y += v3AuxDestSrc.y + v2Aux.y;
            pDestLink.vec3ConexionFachadaFuente.z += v3AuxDestSrc.z;

            GlobalMembers.ScaleVector(ref v2Aux, pDest.GetVectorNormal(), 12.0f);
            pDest.GetBaseFachada(ref v3PI, ref v3PF);

            if (bConexionDer)
            {
                GlobalMembers.SubVector(ref v3AuxDestSrc, v3PF, v3PI);
            }
            else
            {
                GlobalMembers.SubVector(ref v3AuxDestSrc, v3PI, v3PF);
            }
            GlobalMembers.NormalizeVector(ref v3AuxDestSrc);
            GlobalMembers.ScaleVector(ref v3AuxDestSrc, v3AuxDestSrc, 12.0f);
            pDestLink.vec3ConexionFachadaDestino.x += v3AuxDestSrc.x + v2Aux.x;
            pDestLink.vec3ConexionFachadaDestino.y += v3AuxDestSrc.y + v2Aux.y;
            pDestLink.vec3ConexionFachadaDestino.z += v3AuxDestSrc.z;

            iRes = 0;
        }
        return iRes;
    }

    /// <summary>
    /// Returns 1 when the facades share no wall. Convex walls only get the 12-unit normal push on
    /// each point. Concave walls add 12 units along the base, in the same directions as the
    /// animated case, only when bSepararDeExtremosEnConcavidad is set. pNfo must be non-null for
    /// concave walls.
    /// </summary>
    static int RellenaLink_SinAnimCambio(CFachada pSrc, CFachada pDest, TVector3 pPosEnParedSrc, TVector3 pPosEnParedDest, bool bConexionDer, TLinkInterFachadas pDestLink, TInfoParedComun pNfo)
    {
        int iRes = 1;
        TVector2 v2Aux = new TVector2();
        TVector3 v3Aux = new TVector3();
        TVector3 v3PF = new TVector3();
        TVector3 v3PI = new TVector3();
        TParedFachada pParedComun = GetParedComun(pSrc, pDest);
        if (pSrc != null && pDest != null && pDestLink != null)
        {
            pParedComun = GetParedComun(pSrc, pDest);
            if (pParedComun!=null)
            {
                pDestLink.bAnimCambioFachada = false;
                pDestLink.vec3ConexionFachadaFuente = pPosEnParedSrc;
                pDestLink.vec3ConexionFachadaDestino = pPosEnParedDest;
                
                if (!pParedComun.bConexionConcava)
                {
                    GlobalMembers.ScaleVector(ref v2Aux, pSrc.GetVectorNormal(), 12.0f);
                    pDestLink.vec3ConexionFachadaFuente.x += v2Aux.x;
                    pDestLink.vec3ConexionFachadaFuente.y += v2Aux.y;
                }
                else
                {
                    GlobalMembers.ScaleVector(ref v2Aux, pSrc.GetVectorNormal(), 12.0f);
                    pSrc.GetBaseFachada(ref v3PI, ref v3PF);

                    if (pNfo.bSepararDeExtremosEnConcavidad)
                    {
                        if (bConexionDer)
                        {
                            GlobalMembers.SubVector(ref v3Aux, v3PI, v3PF);
                        }
                        else
                        {
                            GlobalMembers.SubVector(ref v3Aux, v3PF, v3PI);
                        }
                        GlobalMembers.NormalizeVector(ref v3Aux);
                        GlobalMembers.ScaleVector(ref v3Aux, v3Aux, 12.0f);
                    }
                    else
                    {
                        v3Aux = TVector3.Zero;
                    }
                    pDestLink.vec3ConexionFachadaFuente.x += v3Aux.x + v2Aux.x;
                    pDestLink.vec3ConexionFachadaFuente.y += v3Aux.y + v2Aux.y;
                    pDestLink.vec3ConexionFachadaFuente.z += v3Aux.z;
                }

                if (!pParedComun.bConexionConcava)
                {
                    GlobalMembers.ScaleVector(ref v2Aux, pDest.GetVectorNormal(), 12.0f);
                    pDestLink.vec3ConexionFachadaDestino.x += v2Aux.x;
                    pDestLink.vec3ConexionFachadaDestino.y += v2Aux.y;
                }
                else
                {
                    GlobalMembers.ScaleVector(ref v2Aux, pDest.GetVectorNormal(), 12.0f);
                    pDest.GetBaseFachada(ref v3PI, ref v3PF);
                    if (pNfo.bSepararDeExtremosEnConcavidad)
                    {
                        if (bConexionDer)
                        {
                            GlobalMembers.SubVector(ref v3Aux, v3PF, v3PI);
                        }
                        else
                        {
                            GlobalMembers.SubVector(ref v3Aux, v3PI, v3PF);
                        }
                        GlobalMembers.NormalizeVector(ref v3Aux);
                        GlobalMembers.ScaleVector(ref v3Aux, v3Aux, 12.0f);
                    }
                    else
                    {
                        v3Aux = TVector3.Zero;
                    }
                    pDestLink.vec3ConexionFachadaDestino.x += v3Aux.x + v2Aux.x;
                    pDestLink.vec3ConexionFachadaDestino.y += v3Aux.y + v2Aux.y;
                    pDestLink.vec3ConexionFachadaDestino.z += v3Aux.z;
                }

                iRes = 0;
            }
        }
        return iRes;
    }

    /// <summary>
    /// With one facade or none, no segments are used, the origin and end points are left untouched,
    /// and 0 is returned. Otherwise each wall's v2p0 and v2p1 are shifted by the sum of the earlier
    /// walls' v2DifSisRef. Example: wall 0 has v2DifSisRef (50,0), so wall 1's point (10,5) is
    /// stored as (60,5). The end point is converted in the final facade and shifted by the full
    /// sum.
    /// </summary>
    static int CreaListaParedes2D(CFachadaPath pInOutPath)
    {
        int iRes = 1;
        CFachada pAPrev;
        TVector2 v2PosInicial;
        v2PosInicial = default(TVector2);
        if (pInOutPath != null)
        {
            if (pInOutPath.GetNumFachadas() <= 1)
            {
                s_uNumSegmentosParedUsados = 0;
                iRes = 0;
            }
            else
            {
                if (RedimensionaListaSegmentos(pInOutPath.GetNumFachadas() - 1) == 0) 
                {
                    iRes = 0;
                    s_uNumSegmentosParedUsados = pInOutPath.GetNumFachadas() - 1;

                    pAPrev = pInOutPath.GetFachada(0);
                    v2PosInicial = TVector2.Zero;
                    pInOutPath.GetFachadaInicial().GetMapaFachada().Mundo3D2Local2D(pInOutPath.GetInitPoint(), ref s_v2O);
                    GlobalMembers.AddVector(ref s_v2O, s_v2O, v2PosInicial);
                    {
                        TParedFachada pParedComun;
                        TLinkInterFachadas pLink;
                        for (uint uId = 0; uId < pInOutPath.GetNumConexiones(); uId++)
                        {
                            pLink = pInOutPath.GetConexion(uId);
                            // A connection without a link or a shared wall makes the list fail.
                            pParedComun = (pLink != null) ? GetParedComun(pAPrev, pLink.pDestFachada) : null;
                            if (pParedComun == null)
                            {
                                iRes = 1;
                                break;
                            }
                            GlobalMembers.AddVector(ref s_aSegmentosPared[uId].p0, pParedComun.v2p0, v2PosInicial);
                            GlobalMembers.AddVector(ref s_aSegmentosPared[uId].p1, pParedComun.v2p1, v2PosInicial);
                            // pLink is non-null here, because a null link leaves pParedComun null
                            // and breaks out of the loop above.
                            pAPrev = pLink.pDestFachada;
                            GlobalMembers.AddVector(ref v2PosInicial, v2PosInicial, pParedComun.v2DifSisRef);
                        }
                    }
                    pInOutPath.GetFachadaFinal().GetMapaFachada().Mundo3D2Local2D(pInOutPath.GetEndPoint(), ref s_v2D);
                    GlobalMembers.AddVector(ref s_v2D, s_v2D, v2PosInicial);
                }
            }
        }
        return iRes;
    }
}
