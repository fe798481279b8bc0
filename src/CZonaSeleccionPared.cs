/*
 * Builds a selection zone around a wall that separates two sectors. Init checks that the height
 * step between the wall's own sector and its other sector keeps the same sign at both ends. It
 * then centres the zone on the wall's middle and sizes the base radius to reach a strip ten units
 * to each side of the wall. GetPoly projects the wall to four map corners: either the upright face
 * between the two sector heights, or a flat strip at one sector's height. ContieneAlPunto and
 * GetTraza both build their quad from those corners.
 */
using Unity.Mathematics;
using UnityEngine;

public class CZonaSeleccionPared : CZonaSeleccion
{
    #region Variables Miembro

    private TPared m_pPared;

    #endregion

    #region Constructor

    public CZonaSeleccionPared()
    {
    }

    #endregion

    #region Metodos Miembro Virtuales

    public virtual int Init(TPared pPared)
    {
        End();

        BorraVars();

        // The zone starts with radius 0; position and radius are set below only for a wall with an
        // other sector that passes the step check.
        if (Init(0) == 0)
        {
            m_pPared = pPared;

            if (m_pPared.GetOtroSector() != null)
            {
                float fSuelo0, fSuelo1, fTecho0, fTecho1;

                TVector2 v0 = m_pPared.GetCoordInicial();
                TVector2 v1 = m_pPared.GetCoordFinal();

                // fSuelo0 and fTecho1 hold the own sector's heights at v0 and v1; fTecho0 and
                // fSuelo1 hold the other sector's heights at v0 and v1.
                fSuelo0 = m_pPared.GetSector().GetAlturaUnsafe(v0.x, v0.y);
                fTecho1 = m_pPared.GetSector().GetAlturaUnsafe(v1.x, v1.y);

                fTecho0 = m_pPared.GetOtroSector().GetAlturaUnsafe(v0.x, v0.y);
                fSuelo1 = m_pPared.GetOtroSector().GetAlturaUnsafe(v1.x, v1.y);

                // Passes when the own sector is at or above the other at both ends, or at or below
                // at both ends; a step that changes side along the wall marks the zone not OK, and
                // Init returns 1.
                if (((fSuelo0 >= fTecho0) && (fTecho1 >= fSuelo1))
                    || ((fSuelo0 <= fTecho0) && (fTecho1 <= fSuelo1)))
                {
                    // The centre's height is the mean of all four heights.
                    TVector3 mPos = new TVector3((v0.x + v1.x) * 0.5f, (v0.y + v1.y) * 0.5f, (fSuelo0 + fTecho1 + fTecho0 + fSuelo1) * 0.25f);

                    TVector2 vNormal;
                    vNormal = default(TVector2);
                    m_pPared.CalcNormal(ref vNormal);
                    GlobalMembers.NormalizeVector(ref vNormal);
                    // The normal is made 10 units long, the same inflation GetPoly uses.
                    GlobalMembers.ScaleVector(ref vNormal, vNormal, 10.0f);

                    float R, R2;

                    // Keeps the largest squared distance from the centre to eight corners: each
                    // wall end moved ±10 along the normal, at both of its heights. For a wall from
                    // (0,0) to (40,0) with the own sector at 0 and the other at 20, the centre is
                    // (20,0,10), every corner is 400+100+100=600 away squared, and m_iRadio
                    // becomes (int)sqrt(600) = 24.
                    R2 = GlobalMembers.Dist2Vector(new TVector3(v0.x + vNormal.x, v0.y + vNormal.y, fSuelo0), mPos);
                    R = R2;
                    R2 = GlobalMembers.Dist2Vector(new TVector3(v0.x - vNormal.x, v0.y - vNormal.y, fSuelo0), mPos);

                    if (R2 > R)
                        R = R2;

                    R2 = GlobalMembers.Dist2Vector(new TVector3(v0.x + vNormal.x, v0.y + vNormal.y, fTecho0), mPos);
                    if (R2 > R)
                        R = R2;

                    R2 = GlobalMembers.Dist2Vector(new TVector3(v0.x - vNormal.x, v0.y - vNormal.y, fTecho0), mPos);
                    if (R2 > R)
                        R = R2;

                    R2 = GlobalMembers.Dist2Vector(new TVector3(v1.x + vNormal.x, v1.y + vNormal.y, fSuelo1), mPos);
                    if (R2 > R)
                        R = R2;

                    R2 = GlobalMembers.Dist2Vector(new TVector3(v1.x - vNormal.x, v1.y - vNormal.y, fSuelo1), mPos);
                    if (R2 > R)
                        R = R2;

                    R2 = GlobalMembers.Dist2Vector(new TVector3(v1.x + vNormal.x, v1.y + vNormal.y, fTecho1), mPos);
                    if (R2 > R)
                        R = R2;

                    R2 = GlobalMembers.Dist2Vector(new TVector3(v1.x - vNormal.x, v1.y - vNormal.y, fTecho1), mPos);
                    if (R2 > R)
                        R = R2;


                    SetPos(mPos, 0);
                    m_iRadio = (int)math.sqrt(R);
                }
                else
                {
                    m_bOk = false;
                }
            }
            else
            {
                // With no other sector the radius stays 0 and no position is set.
                m_iRadio = 0;
            }
        }

        return ((IsOk()) ? 0 : 1);
    }

    public override void End()
    {
        if (IsOk())
        {
            base.End();
        }
    }

    public override int GetTipoZonaSeleccion()
    {
        return 8;
    }

    /// <summary>
    /// PosMapaSel plays no part; the point is tested against the quad from GetPoly, in corner order
    /// BE0, TE0, BE1, TE1.
    /// </summary>
    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 _PosMapaPunto, TVectorI2 PosMapaSel)
    {
        TVector2 one;
        one = default(TVector2);
        TVector2 two;
        two = default(TVector2);
        TVector2 three;
        three = default(TVector2);
        TVector2 four;
        four = default(TVector2);

        GetPoly(pTrans, ref one, ref two, ref three, ref four);

        TVector2 PosMapaPunto = new TVector2(_PosMapaPunto.x, _PosMapaPunto.y);

        CPolygon2 crap = new CPolygon2();

        crap.Init(4);
        crap.SetVertex(0, one);
        crap.SetVertex(1, two);
        crap.SetVertex(2, three);
        crap.SetVertex(3, four);

        return crap.IsInside(PosMapaPunto);
    }

    public override bool GetTraza(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        TVector2 v0;
        v0 = default(TVector2);
        TVector2 v1;
        v1 = default(TVector2);
        TVector2 v2;
        v2 = default(TVector2);
        TVector2 v3;
        v3 = default(TVector2);

        bool bOk = true;

        GetPoly(pTrans, ref v0, ref v1, ref v2, ref v3);

        pPoly.Init(4u);

        pPoly.SetVertex(0u, v0);
        pPoly.SetVertex(1u, v1);
        pPoly.SetVertex(2u, v2);
        pPoly.SetVertex(3u, v3);

        return bOk;
    }

    #endregion

    #region Metodos Miembro Nuevos

    /// <summary>
    /// Reads both sectors' heights, so it relies on the wall having an other sector. The case is
    /// chosen from the wall normal turned into the camera frame. If its y part is below -0.1 with
    /// the own sector lower at P0, or above 0.1 with the own sector higher at P0, the face is
    /// projected as it is. In every other case, including |y| up to 0.1, the result is a strip 10
    /// units to each side of the wall, at the heights of the sector that is higher at P0 (the own
    /// sector on a tie). paAlturas, when given, needs four slots.
    /// </summary>
    public void GetPoly(CTransformacionMundo pTrans, ref TVector2 objBE0, ref TVector2 objTE0, ref TVector2 objBE1, ref TVector2 objTE1, float[] paAlturas = null)
    {
        TVector2 v2Normal;

        v2Normal = default(TVector2);

        m_pPared.CalcNormal(ref v2Normal);

        GlobalMembers.NormalizeVector(ref v2Normal);

        TVector2 vND;
        vND = default(TVector2);

        pTrans.GirarEnMundo(ref vND, v2Normal); //Alineamos la normal con la cámara

        TVector2 P0 = m_pPared.GetCoordInicial();
        TVector2 P1 = m_pPared.GetCoordFinal();
        float fALS0 = m_pPared.GetSector().GetAlturaUnsafe(P0.x, P0.y);
        float fALI0 = m_pPared.GetOtroSector().GetAlturaUnsafe(P0.x, P0.y);
        float fALS1 = m_pPared.GetSector().GetAlturaUnsafe(P1.x, P1.y);
        float fALI1 = m_pPared.GetOtroSector().GetAlturaUnsafe(P1.x, P1.y);

        if (((vND.y < -0.1f) && (fALS0 < fALI0))
            || ((vND.y > 0.1f) && (fALS0 > fALI0)))
        {
            //Pared alineada con la camara-no la inflamos
            pTrans.MundoAMapa(ref objBE0, new TVector3(P0.x, P0.y, fALS0));
            // Taken in the order BE0, TE0, BE1, TE1, these corners run up at P0, across, and down
            // at P1, so the quad does not cross itself.
            pTrans.MundoAMapa(ref objTE0, new TVector3(P0.x, P0.y, fALI0));
            pTrans.MundoAMapa(ref objTE1, new TVector3(P1.x, P1.y, fALS1));
            pTrans.MundoAMapa(ref objBE1, new TVector3(P1.x, P1.y, fALI1));
            // paAlturas[2] and [3] are the heights of objTE1 and objBE1, the reverse of the
            // parameter order.
            if (paAlturas != null)
            {
                paAlturas[0] = fALS0;
                paAlturas[1] = fALI0;
                paAlturas[2] = fALS1;
                paAlturas[3] = fALI1;
            }
        }
        else
        {//Pared no alineada con la camara-inflamos
            GlobalMembers.ScaleVector(ref v2Normal, v2Normal, 10.0f);

            // The signs flip between the two branches, but in both, BE0, TE0, BE1 and TE1 run P0
            // on one side, P0 on the other, P1 on that other side, then P1 on the first side, so
            // the strip is traced round its edge.
            if (fALS0 < fALI0)
            {
                pTrans.MundoAMapa(ref objBE0, new TVector3(P0.x + v2Normal.x, P0.y + v2Normal.y, fALI0));//BE0 infla
                pTrans.MundoAMapa(ref objTE0, new TVector3(P0.x - v2Normal.x, P0.y - v2Normal.y, fALI0));//TE0 infla
                pTrans.MundoAMapa(ref objBE1, new TVector3(P1.x - v2Normal.x, P1.y - v2Normal.y, fALI1));//BE1 infla
                pTrans.MundoAMapa(ref objTE1, new TVector3(P1.x + v2Normal.x, P1.y + v2Normal.y, fALI1));//TE1 infla
                if (paAlturas != null)
                {
                    paAlturas[0] = fALI0; paAlturas[1] = fALI0;
                    paAlturas[2] = fALI1; paAlturas[3] = fALI1;
                }
            }
            else
            {
                pTrans.MundoAMapa(ref objBE0, new TVector3(P0.x - v2Normal.x, P0.y - v2Normal.y, fALS0));//BE0 infla
                pTrans.MundoAMapa(ref objTE0, new TVector3(P0.x + v2Normal.x, P0.y + v2Normal.y, fALS0));//TE0 infla
                pTrans.MundoAMapa(ref objBE1, new TVector3(P1.x + v2Normal.x, P1.y + v2Normal.y, fALS1));//BE1 infla
                pTrans.MundoAMapa(ref objTE1, new TVector3(P1.x - v2Normal.x, P1.y - v2Normal.y, fALS1)); //TE1 infla
                if (paAlturas != null)
                {
                    paAlturas[0] = fALS0; paAlturas[1] = fALS0;
                    paAlturas[2] = fALS1; paAlturas[3] = fALS1;
                }
            }
        }
    }


    public TPared GetPared()
    {
        return (m_pPared);
    }

    #endregion

    #region Miembros Protegidos

    //Se llaman a virtuales puras para saber cuantos y que puntos hay que generar
    protected uint GetCantPuntosOcluiblesPorSectores()
    {
        // No occlusion points, matching RellenaListaPuntosOcluiblesPorSectores below, which writes
        // nothing.
        return 0;
    }

    protected override void RellenaListaPuntosOcluiblesPorSectores(TVector3[] pTabla, CTransformacionMundo pTrans)
    {
        //no hacer nada
        return;
    }
    #endregion

    #region Miembro Privado
    private void BorraVars()
    {
        m_pPared = null;
    }

    private void LiberaVars()
    {
    }
    #endregion

    #region Miembro Publico nuevo

    /// <summary>
    /// The wall is stored as a pointer through savPtr after the base data, only while IsOk holds;
    /// the method returns 0 in every case.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_pPared = _pRW.savPtr(m_pPared);
        }
        return (0);
    }

    public override void GenerateOutline(ZoneOutlineInstance anOutline)
    {
        UnityEngine.Debug.LogError("OUTLINE NOT IMPLEMENTED");

        base.GenerateOutline(anOutline);
    }

    #endregion
};
