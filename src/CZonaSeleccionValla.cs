/*
 * Builds a selection zone around a fence: a CBicho of type TPB_VALLA whose TInfoValla gives its
 * start, end and height. Init centres the zone halfway along the fence and halfway up it. It sizes
 * the base radius as the distance from that centre to the start corner pushed three units along
 * the normal. GetPoly2dContorno projects a box three units to each side of the fence line into a
 * screen outline, and both the hit test and GetTraza use it.
 */
using Unity.Mathematics;
using UnityEngine;

public class CZonaSeleccionValla : CZonaSeleccion
{
    #region Variables Miembro

    private CBicho m_pValla;
    #endregion

    #region Constructor

    public CZonaSeleccionValla()
    {
    }
    #endregion

    #region Metodos Miembro Virtuales

    public virtual int Init(CBicho pValla)
    {
        End();

        BorraVars();

        if (Init(0) == 0)
        {
            // Anything that is not a fence, including null, leaves the radius at 0 and stores no
            // creature.
            if (pValla != null && (pValla.GetTipoBicho() == TipoBicho.TPB_VALLA))
            {
                m_pValla = pValla;
                TInfoValla pInfo = GetInfoValla();

                TVector3 posCentro = new TVector3();
                posCentro.x = ((pInfo.PosIni.x + pInfo.PosFin.x) * 0.5f);
                posCentro.y = ((pInfo.PosIni.y + pInfo.PosFin.y) * 0.5f);
                posCentro.z = ((pInfo.PosIni.z + pInfo.PosFin.z) * 0.5f) + (pInfo.fAltura * 0.5f);

                TVector2 vTInf2MapVector = new TVector2((pInfo.PosFin.x - pInfo.PosIni.x), (pInfo.PosFin.y - pInfo.PosIni.y));
                TVector2 vNormalVector = new TVector2();
                
                MapaDefs.HallaNormal(ref vNormalVector, vTInf2MapVector);
                GlobalMembers.NormalizeVector(ref vNormalVector);

                TVector3 toPosIni = new TVector3();

                // Offset from the centre to the start point pushed 3 units along the unit normal,
                // with z at half the fence height. For a fence from (0,0,0) to (8,0,0), 4 high,
                // with a normal of (0,1), the centre is (4,0,2) and the offset (-4,3,2), so
                // m_iRadio becomes (int)sqrt(29) = 5.
                toPosIni.x = (pInfo.PosIni.x - posCentro.x + (vNormalVector.x * 3.0f));
                toPosIni.y = (pInfo.PosIni.y - posCentro.y + (vNormalVector.y * 3.0f));
                toPosIni.z = (pInfo.fAltura * 0.5f);


                SetPos(posCentro, 0.0f);
                m_iRadio = (int)(GlobalMembers.ModVector(toPosIni));
            }
            else
            {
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
        return (9);
    }

    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 _PosMapaPunto, TVectorI2 PosMapaSel)
    {
        // s_Poly_Temp1 is shared scratch space: filled here, read once, then released with End
        // before returning.
        GetPoly2dContorno(pTrans, s_Poly_Temp1);

        TVector2 PosMapaPunto = new TVector2(_PosMapaPunto.x, _PosMapaPunto.y);

        bool ret = s_Poly_Temp1.IsInside(PosMapaPunto);

        s_Poly_Temp1.End();

        return ret;
    }

    public override bool GetTraza(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        return (GetPoly2dContorno(pTrans, pPoly));
    }
    #endregion

    #region Metodos Miembro Publicos

    public CBicho GetValla()
    {
        return m_pValla;
    }

    /// <summary>
    /// Casts the creature's special info, so m_pValla must already be set by Init or Serialise.
    /// </summary>
    public TInfoValla GetInfoValla()
    {
        return (TInfoValla)(m_pValla.GetInfoEspecial());
    }

    #endregion

    #region Miembros Privados

    private void BorraVars()
    {
        m_pValla = null;
    }

    private void LiberaVars()
    {
    }


    /// <summary>
    /// Scales the normal to length 3 and builds the four footprint corners Ini+n, Ini-n, Fin-n,
    /// Fin+n in ring order, all at PosIni.z, plus the same four at PosIni.z plus the height. Both
    /// sets are projected with PuntoDelanteNearPlane, giving the bottom ring paPoS and the top ring
    /// paPM. The outline walks the bottom ring forward from its smallest-x vertex to its largest-x
    /// vertex, then adds the same number of top-ring vertices walked forward from the largest-x
    /// index.
    /// </summary>
    private bool GetPoly2dContorno(CTransformacionMundo pTrans, CPolygon2_Static pPolyDest)
    {
        TVector2[] paPoS = new TVector2[4];
        TVector3[] paPoM = new TVector3[4];
        TVector2[] paPM = new TVector2[4];
        TVector3[] paPA = new TVector3[4];
        TInfoValla pInfo = GetInfoValla();

        TVector2 vMin;
        vMin = default(TVector2);
        TVector2 vMinMax;
        vMinMax = default(TVector2);
        TVector2 vMax;
        vMax = default(TVector2);
        TVector2 vMaxMin;
        vMaxMin = default(TVector2);
        TVector2 vNormal;
        vNormal = default(TVector2);

        MapaDefs.HallaNormal(ref vNormal, new TVector2(pInfo.PosFin.x - pInfo.PosIni.x, pInfo.PosFin.y - pInfo.PosIni.y));
        float scale = 3.0f / (GlobalMembers.ModVector(vNormal));

        GlobalMembers.ScaleVector(ref vNormal, vNormal, scale);

        vMin.x = pInfo.PosIni.x - vNormal.x;
        vMin.y = pInfo.PosIni.y - vNormal.y;

        vMax.x = pInfo.PosIni.x + vNormal.x;
        vMax.y = pInfo.PosIni.y + vNormal.y;

        vMinMax.x = pInfo.PosFin.x - vNormal.x;
        vMinMax.y = pInfo.PosFin.y - vNormal.y;

        vMaxMin.x = pInfo.PosFin.x + vNormal.x;
        vMaxMin.y = pInfo.PosFin.y + vNormal.y;

        paPoM[0].x = vMax.x;
        paPoM[0].y = vMax.y;
        paPoM[0].z = pInfo.PosIni.z;

        paPoM[1].x = vMin.x;
        paPoM[1].y = vMin.y;
        paPoM[1].z = pInfo.PosIni.z;

        paPoM[2].x = vMinMax.x;
        paPoM[2].y = vMinMax.y;
        paPoM[2].z = pInfo.PosIni.z;

        paPoM[3].x = vMaxMin.x;
        paPoM[3].y = vMaxMin.y;
        paPoM[3].z = pInfo.PosIni.z;

        paPA[0].x = vMax.x;
        paPA[0].y = vMax.y;
        paPA[0].z = pInfo.PosIni.z + pInfo.fAltura;

        paPA[1].x = vMin.x;
        paPA[1].y = vMin.y;
        paPA[1].z = pInfo.PosIni.z + pInfo.fAltura;

        paPA[2].x = vMinMax.x;
        paPA[2].y = vMinMax.y;
        paPA[2].z = pInfo.PosIni.z + pInfo.fAltura;

        paPA[3].x = vMaxMin.x;
        paPA[3].y = vMaxMin.y;
        paPA[3].z = pInfo.PosIni.z + pInfo.fAltura;

        for (int i = 0; i < 4; i++)
        {
            PuntoDelanteNearPlane(pTrans, paPoM[i], ref paPoS[i]);
            PuntoDelanteNearPlane(pTrans, paPA[i], ref paPM[i]);
        }

        float fMinX = paPoS[0].x;
        float fMaxX = fMinX;

        uint uiIndMin = 0;
        uint uiIndMax = 0;

        uint uiIndWork;

        // Strict comparisons keep the first index found when x values tie.
        for (uiIndWork = 1; uiIndWork < 4; uiIndWork++)
        {
            if (paPoS[uiIndWork].x < fMinX)
            {
                fMinX = paPoS[uiIndWork].x;
                uiIndMin = uiIndWork;
            }
            if (paPoS[uiIndWork].x > fMaxX)
            {
                fMaxX = paPoS[uiIndWork].x;
                uiIndMax = uiIndWork;
            }
        }

        uint uiIndWorkCount;
        uint uiCantVerts;
        uint uiIndVert;

        // Counts the vertices from min to max inclusive, wrapping past 3: with min 1 and max 3 the
        // walk is 1, 2, 3, so uiCantVerts is 3 and the polygon is sized for 6.
        uiIndWork = uiIndMin;
        uiCantVerts = 1;

        do
        {
            uiIndWork = (((uiIndWork == 3) ? 0 : uiIndWork + 1));
            uiCantVerts += 1;
        } while (uiIndWork != uiIndMax);

        pPolyDest.Init(uiCantVerts << 1);

        uiIndWorkCount = 0;
        uiIndWork = uiIndMin;

        do
        {
            pPolyDest.SetVertex(uiIndWorkCount++, paPoS[uiIndWork]);
            uiIndWork = (((uiIndWork == 3) ? 0 : uiIndWork + 1));
        } while (uiIndWork != uiIndMax);


        // The loop stops before writing the max vertex, so it is added here.
        pPolyDest.SetVertex(uiIndWorkCount++, paPoS[uiIndWork]);

        uint uiIndWorkNext = (uiIndWork == 3 ? 0 : uiIndWork + 1);

        // If the next bottom vertex has the same screen x as the max one, the top run starts from
        // that next index instead.
        if (paPoS[uiIndWorkNext].x == paPoS[uiIndWork].x)
        {
            uiIndWork = uiIndWorkNext;
        }

        // Writes uiCantVerts top vertices walking forward; in the example, starting at 3 gives 3,
        // 0, 1, ending on the min index.
        for (uiIndVert = 0; uiIndVert < uiCantVerts; uiIndVert++)
        {
            pPolyDest.SetVertex(uiIndWorkCount++, paPM[uiIndWork]);
            uiIndWork = (((uiIndWork == 3) ? 0 : uiIndWork + 1));
        }

        return true;
    }
    #endregion

    #region Miembros Publicos Nuevos

    /// <summary>
    /// The fence is stored as a pointer through savPtr after the base data, only while IsOk holds;
    /// iRet stays 0.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        int iRet = 0;

        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);
        if (IsOk())
        {
            m_pValla = _pRW.savPtr(m_pValla);
        }
        return (iRet);
    }

    public override void GenerateOutline(ZoneOutlineInstance anOutline)
    {
        // Logs an error, then falls back to the base outline.
        UnityEngine.Debug.LogError("OUTLINE NOT IMPLEMENTED");

        base.GenerateOutline(anOutline);
    }

    #endregion
};
