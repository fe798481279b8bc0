/*
 * Defines a selection zone that covers the outline of a CFachada. Init keeps the facade and picks
 * three consecutive points whose edges differ in direction, for the visibility check. It then uses
 * the average of the points as the position and their largest distance from it as the radius. The
 * hit tests and GetTraza project every facade point onto the map, and accept the polygon only
 * while EsVisiblePoly holds. A point hit is also checked by casting a line through the map point
 * onto the facade base, then asking the facade whether that world point lies in a valid area.
 */
using Unity.Mathematics;
using UnityEngine;

public class CZonaSeleccionFachada : CZonaSeleccion
{
    private CFachada m_pFachada;

    private uint m_i0;

    private uint m_i1;

    private uint m_i2;

    public CZonaSeleccionFachada()
    {
    }

    /// <summary>
    /// Returns 1 when the facade is null or not ready. If the inherited Init(int) fails, the
    /// variables and the base state are released again. On success, the zone is placed at the
    /// facade centre.
    /// </summary>
    public virtual int Init(CFachada pFachada)
    {
        End();
        BorraVars();
        int result = 1;
        TVector3 pCentro = default(TVector3);
        float pRadio = 0f;
        if (pFachada != null && pFachada.IsOk())
        {
            m_pFachada = pFachada;
            CalcPuntosNoAlineados(m_pFachada);
            GetCentroYRadio(m_pFachada, ref pCentro, ref pRadio);
            result = Init((int)pRadio);
            if (result != 0)
            {
                LiberaVars();
                base.End();
            }
            else
            {
                SetPos(pCentro, 0f);
            }
        }

        return result;
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override int GetTipoZonaSeleccion()
    {
        return 14;
    }

    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 _PosMapaPunto,
        TVectorI2 PosMapaSel)
    {
        bool result = false;
        if (pTrans != null)
        {
            bool poly2dMapa = GetPoly2dMapa(pTrans, s_Poly_Temp1);
            if (EsVisiblePoly(s_Poly_Temp1))
            {
                TVector2 pnt = default(TVector2);
                pnt.x = _PosMapaPunto.x;
                pnt.y = _PosMapaPunto.y;
                result = s_Poly_Temp1.IsInside(pnt);
                if (result)
                {
                    TVector3 fst = default(TVector3);
                    TVector3 snd = default(TVector3);
                    // The same map point is turned into two world points, using 100 and -100 as
                    // the last argument. fst gives the ray origin, and the x-y difference between
                    // the two points gives its direction.
                    pTrans.MapaAMundo(ref fst, pnt, 100f);
                    pTrans.MapaAMundo(ref snd, pnt, -100f);
                    TVector2 Dir = default(TVector2);
                    Dir.x = snd.x - fst.x;
                    Dir.y = snd.y - fst.y;
                    TVector2 Org = new TVector2(fst.x, fst.y);
                    TVector2 baseIni = default(TVector2);
                    TVector2 baseFin = default(TVector2);
                    GetFachada().GetBaseFachada(ref baseIni, ref baseFin);
                    TVector2 corte = default(TVector2);
                    TVector3 baseIni3D = default(TVector3);
                    TVector3 baseFin3D = default(TVector3);
                    GetFachada().GetBaseFachada(ref baseIni3D, ref baseFin3D);
                    float tBase = 0f;
                    float tRayo = 0f;
                    UtilGeometry.GEOM_CalculateSegmentLineIntersection(baseIni, baseFin, Org, Dir, ref corte, ref tBase, ref tRayo);
                    TVector3 puntoMundo = default(TVector3);
                    // tBase is the parameter along the base segment, so values outside 0 to 1
                    // clamp to the segment's 3D end points; for example, 1.3 picks baseFin3D.
                    if (tBase < 0f)
                    {
                        puntoMundo = baseIni3D;
                    }
                    else if (tBase > 1f)
                    {
                        puntoMundo = baseFin3D;
                    }
                    else
                    {
                        puntoMundo.x = corte.x;
                        puntoMundo.y = corte.y;
                        // tRayo is the parameter along a ray 200 units tall, so the z drops from
                        // fst.z by tRayo * 200.
                        puntoMundo.z = fst.z - tRayo * 200f;
                    }

                    // GetPoly2dMapa returns true in every case, so the facade's own check decides
                    // the result.
                    result = poly2dMapa && GetFachada().EstaPuntoEnZonaValida(puntoMundo);
                }
            }

            s_Poly_Temp1.End();
        }

        return result;
    }

    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TRect RectSeleccion, TVectorI2 PosMapaSel)
    {
        bool result = false;
        if (pTrans != null)
        {
            bool poly2dMapa = GetPoly2dMapa(pTrans, s_Poly_Temp1);
            if (EsVisiblePoly(s_Poly_Temp1))
            {
                result = poly2dMapa && Intersecciones.IntersecaBoxPoly(RectSeleccion, s_Poly_Temp1);
            }

            s_Poly_Temp1.End();
        }

        return result;
    }

    /// <summary>
    /// Returns true without touching pPoly when either argument is null. A polygon that is not
    /// visible is ended, but the method still returns true.
    /// </summary>
    public override bool GetTraza(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        bool result = true;
        if (pTrans != null && pPoly != null)
        {
            result = GetPoly2dMapa(pTrans, pPoly);
            if (!result || !EsVisiblePoly(pPoly))
            {
                pPoly.End();
            }
        }

        return result;
    }

    /// <summary>
    /// The facade goes through savPtr, followed by the three indices. All of them come after the
    /// base data, in the same order both ways.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        int result = 0;
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        result = base.Serialise(_pRW);
        if (IsOk() && result == 0)
        {
            m_pFachada = _pRW.savPtr(m_pFachada);
            m_i0 = _pRW.savType(m_i0);
            m_i1 = _pRW.savType(m_i1);
            m_i2 = _pRW.savType(m_i2);
        }

        return result;
    }

    protected uint GetCantPuntosOcluiblesPorSectores()
    {
        return 0u;
    }

    public CFachada GetFachada()
    {
        return m_pFachada;
    }

    private void BorraVars()
    {
        m_pFachada = null;
    }

    private void LiberaVars()
    {
    }

    /// <summary>
    /// Builds one map vertex per facade point, in facade order. When AmpliarAlturaZonaSel is true,
    /// points from index 2 on are lifted 100 on z before projecting. Null arguments return true
    /// with nothing built.
    /// </summary>
    private bool GetPoly2dMapa(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        if (pTrans == null || pPoly == null)
        {
            return true;
        }

        TVector2 pntMapa = default(TVector2);
        uint numPuntos = m_pFachada.GetNumPuntos();
        pPoly.Init(numPuntos);
        for (uint i = 0u; i < numPuntos; i++)
        {
            TVector3 vector = m_pFachada.GetPunto(i);
            if (i > 1 && m_pFachada.AmpliarAlturaZonaSel())
            {
                vector.z += 100f;
            }

            PuntoDelanteNearPlane(pTrans, vector, ref pntMapa);
            pPoly.SetVertex(i, pntMapa);
        }

        return true;
    }

    /// <summary>
    /// Compares the projected x of vertex m_i0 with that of m_i2. The polygon counts as visible
    /// only when m_i0 has the smaller x, so a reversed order or an equal x fails.
    /// </summary>
    private bool EsVisiblePoly(CPolygon2_Static pPoly)
    {
        if (pPoly != null)
        {
            return pPoly.GetVertex(m_i0).x < pPoly.GetVertex(m_i2).x;
        }

        return false;
    }

    /// <summary>
    /// Starts from 0, 1, 2, then looks for the first i0 whose edges i0 to i1 and i1 to i2 differ in
    /// direction. Indices past the last point wrap to 0; with four points, i0 3 gives i1 0 and i2
    /// 1. An acos of zero for the two unit edges means they point the same way, while opposite
    /// edges count as not aligned.
    /// </summary>
    private void CalcPuntosNoAlineados(CFachada pFachada)
    {
        if (pFachada != null)
        {
            m_i0 = 0u;
            m_i1 = 1u;
            m_i2 = 2u;
            TVector3 arista1 = default(TVector3);
            TVector3 arista2 = default(TVector3);
            uint numPuntos = pFachada.GetNumPuntos();
            for (uint i0 = 0u; i0 < numPuntos; i0++)
            {
                uint i1 = ((i0 < numPuntos - 1) ? (i0 + 1) : 0u);
                uint i2 = ((i1 < numPuntos - 1) ? (i1 + 1) : 0u);
                GlobalMembers.SubVector(ref arista1, pFachada.GetPunto(i1), pFachada.GetPunto(i0));
                GlobalMembers.NormalizeVector(ref arista1);
                GlobalMembers.SubVector(ref arista2, pFachada.GetPunto(i2), pFachada.GetPunto(i1));
                GlobalMembers.NormalizeVector(ref arista2);
                if (math.acos(arista1.x * arista2.x + arista1.y * arista2.y + arista1.z * arista2.z) != 0f)
                {
                    m_i0 = i0;
                    m_i1 = i1;
                    m_i2 = i2;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The centre is the average of all points, and the radius is the square root of the largest
    /// squared distance to it. A null or empty facade leaves both outputs as passed in. Points
    /// (0,0,0), (4,0,0), (4,0,3) and (0,0,3) give centre (2,0,1.5) and radius 2.5.
    /// </summary>
    private void GetCentroYRadio(CFachada pFachada, ref TVector3 pCentro, ref float pRadio)
    {
        if (pFachada == null || pFachada.GetNumPuntos() == 0)
        {
            return;
        }

        TVector3 v = default(TVector3);
        float maxDist2 = -1f;
        pCentro = TVector3.Zero;
        uint numPuntos = pFachada.GetNumPuntos();
        for (uint i = 0u; i < numPuntos; i++)
        {
            GlobalMembers.AddVector(ref pCentro, pCentro, pFachada.GetPunto(i));
        }

        GlobalMembers.ScaleVector(ref pCentro, pCentro, 1f / numPuntos);
        for (uint i = 0u; i < numPuntos; i++)
        {
            GlobalMembers.SubVector(ref v, pFachada.GetPunto(i), pCentro);
            float dist2 = GlobalMembers.Mod2Vector(v);
            if (dist2 > maxDist2)
            {
                maxDist2 = dist2;
            }
        }

        pRadio = math.sqrt(maxDist2);
    }

    public override void GenerateOutline(ZoneOutlineInstance anOutline)
    {
        Debug.LogError("OUTLINE NOT IMPLEMENTED");
        base.GenerateOutline(anOutline);
    }
}
