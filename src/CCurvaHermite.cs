/*
 * Models one cubic Hermite segment in 2D, built from two endpoints and two end tangents, and
 * answers sampling, length, nearest-point and stepping queries on it. DefineCurve turns those
 * inputs into cubic coefficients for x and y, plus a sample count from endpoint distance times
 * density. Every evaluation is those cubics in Horner form at a parameter t that normally lies in
 * [0,1]. CalcLenCurva caches a polyline length keyed by precision, and DefineCurve invalidates
 * that cache. CalcNewParam advances a parameter by a wanted straight-line step, handing over to a
 * neighbouring curve or clamping at the ends through the private CalcPointByParam. Init sets the
 * density that DefineCurve reads, so it comes first.
 */
using System;
using static GlobalMembers;
using UnityEngine;
using Application = UnityEngine.Device.Application;
using Object = System.Object;
using Random = UnityEngine.Random;
using Array = System.Array;
using TextAsset = UnityEngine.TextAsset;

public class CCurvaHermite : ISavRWSerialise
{
    /// <summary>
    /// Set by Init and cleared by End; Serialise writes the remaining fields only while it is true,
    /// and DefineCurve(CCurvaHermite) copies only from a source that has it set.
    /// </summary>
    private bool m_bOk;

    /// <summary>
    /// Set by DefineCurve and cleared by BorraVars; while false, CalcLenCurva returns
    /// float.MaxValue instead of a length.
    /// </summary>
    private bool m_bCurveDefined;

    //- puntos de inicio y fin de la curva.........
    private TVector2 m_vec2P1;
    /// <summary>
    /// P1 is the point at t=0, since it becomes the constant coefficient, and P4 the point at t=1,
    /// since the four coefficients sum to P4.
    /// </summary>
    private TVector2 m_vec2P4;

    //- vectores tangentes hallados a partir de la curva original (Catmull-Rom)
    private TVector2 m_vec2R1;
    /// <summary>
    /// R1 and R4 are the derivatives at t=0 and t=1: R1 becomes the linear coefficient, and 3*C0 +
    /// 2*C1 + C2 works out to R4.
    /// </summary>
    private TVector2 m_vec2R4;

    //- coeficientes de la curva Hermite.......
    private float m_fCx0, m_fCx1, m_fCx2, m_fCx3, m_fCy0, m_fCy1, m_fCy2, m_fCy3;

    /// <summary>
    /// Samples per unit of endpoint distance; DefineCurve reads it to size m_nNumOfPoints.
    /// </summary>
    private float m_fDensidad;

    //- desplazamiento para ir dibujando cada punto de la curva
    private float m_fDeltaT;

    //- Número de puntos que han de dibujarse, teniendo en cuenta la densidad de la misma
    private uint m_nNumOfPoints;

    //- variables para no tener que calcularla siempre
    private float m_fLenPrecalculada;
    /// <summary>
    /// Precision that m_fLenPrecalculada was computed with; a call with any other precision
    /// recomputes and replaces the cache.
    /// </summary>
    private float m_fPrecisionLen;

    public CCurvaHermite()
    {
        m_bOk = false;
    }

    //- fFactorDensidad multiplica el número de puntos de la curva por unidad de distancia
    public int Init(float fFactorDensidad = 1)
    {
        // Ending first lets Init be called again on a live curve; BorraVars then zeroes the
        // geometry and marks the length cache empty.
        End();

        BorraVars();

        m_fDensidad = fFactorDensidad;

        m_bOk = true;

        return 0;
    }

    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    public void DefineCurve(TVector2 pP1, TVector2 pP4, TVector2 pR1, TVector2 pR4)
    {
        // Builds fresh vectors from the components, so later changes to the caller's arguments do
        // not reach the stored endpoints and tangents.
        m_vec2P1 = new TVector2(pP1.x, pP1.y);
        m_vec2P4 = new TVector2(pP4.x, pP4.y);
        m_vec2R1 = new TVector2(pR1.x, pR1.y);
        m_vec2R4 = new TVector2(pR4.x, pR4.y);

        //- calculamos los coeficientes de la curva ------
        float f2P1 = pP1.x * 2;
        float f2P4 = pP4.x * 2;
        // Hermite basis folded into cubic coefficients: C0 = 2P1 - 2P4 + R1 + R4, C1 = 3P4 - 3P1 -
        // 2R1 - R4, C2 = R1, C3 = P1, so x(t) = ((C0 t + C1) t + C2) t + C3. Example: P1.x=0,
        // P4.x=10 and both tangents 0 give C0=-20, C1=30, and x(0.5)=5.
        m_fCx0 = f2P1 - f2P4 + pR1.x + pR4.x;
        m_fCx1 = pP4.x + f2P4 - pP1.x - f2P1 - pR1.x - (pR1.x) - pR4.x;
        m_fCx2 = pR1.x;
        m_fCx3 = pP1.x;

        f2P1 = pP1.y * 2;
        f2P4 = pP4.y * 2;
        m_fCy0 = f2P1 - f2P4 + pR1.y + pR4.y;
        m_fCy1 = pP4.y + f2P4 - pP1.y - f2P1 - pR1.y - (pR1.y) - pR4.y;
        m_fCy2 = pR1.y;
        m_fCy3 = pP1.y;

        //-----------------------------------------------------

        m_nNumOfPoints = (uint)(DistVector(m_vec2P1, m_vec2P4) * m_fDensidad);

        //- recalculamos.....
        m_fDeltaT = (1 / (float)m_nNumOfPoints);
        // By here the point count is the endpoint DistVector times density, truncated: 10.7 with
        // density 1 gives 10 points and a step of 0.1, so index 10 maps to t=1.
        m_bCurveDefined = true;

        m_fLenPrecalculada = -1f; //- para que se vuelva a calcular
    }

    public void DefineCurve(TVector3 pP1, TVector3 pP4, TVector2 pR1, TVector2 pR4)
    {
        // Drops z; only x and y of the 3D endpoints shape the curve.
        TVector2 p1xy = new TVector2(pP1.x, pP1.y);
        TVector2 p4xy = new TVector2(pP4.x, pP4.y);
        DefineCurve(p1xy, p4xy, pR1, pR4);
    }

    public void DefineCurve(CCurvaHermite pSrc)
    {
        // An absent or uninitialised source leaves this curve unchanged; m_bOk itself is not
        // copied, so the target keeps its own state.
        if ((pSrc != null) && pSrc.IsOk())
        {
            m_bCurveDefined = pSrc.m_bCurveDefined;

            m_vec2P1 = pSrc.m_vec2P1;
            m_vec2P4 = pSrc.m_vec2P4;
            m_vec2R1 = pSrc.m_vec2R1;
            m_vec2R4 = pSrc.m_vec2R4;

            m_fCx0 = pSrc.m_fCx0;
            m_fCx1 = pSrc.m_fCx1;
            m_fCx2 = pSrc.m_fCx2;
            m_fCx3 = pSrc.m_fCx3;
            m_fCy0 = pSrc.m_fCy0;
            m_fCy1 = pSrc.m_fCy1;
            m_fCy2 = pSrc.m_fCy2;
            m_fCy3 = pSrc.m_fCy3;

            m_fDensidad = pSrc.m_fDensidad;

            m_fDeltaT = pSrc.m_fDeltaT;
            m_nNumOfPoints = pSrc.m_nNumOfPoints;

            m_fLenPrecalculada = pSrc.m_fLenPrecalculada;
            m_fPrecisionLen = pSrc.m_fPrecisionLen;
        }
    }

    public uint GetnPoints()
    {
        return m_nNumOfPoints;
    }


    /// <summary>
    /// The parameter of sample i is just i times the step, with no clamping; i equal to
    /// m_nNumOfPoints gives t=1.
    /// </summary>
    public float CalcParamByIndx(uint i)
    {
        //- calculamos el punto (i)
        float t = m_fDeltaT * i;
        return t;
    }

    /// <summary>
    /// Bisects indices 0..m_nNumOfPoints-1 for the first sample whose parameter is at least t,
    /// stopping once first and last are adjacent; so t at or below 0 still yields 1, and t beyond
    /// the last sample yields the last index. Example with 10 points, step 0.1, t=0.35: medio 4 has
    /// 0.4, so last=4; medio 2 has 0.2, so first=2; medio 3 has 0.3, so first=3; then 4 is
    /// returned.
    /// </summary>
    public int CalcIndxByParam(float t)
    {
        //- usamos la búsqueda binaria......

        uint distancia;
        uint first = 0; //- '0' es inclusive
        uint last = m_nNumOfPoints - 1; //- 'm_nNumOfPoints-1' también puesto que es exclusive
        uint medio = first + (last - first) / 2;

        distancia = (last - first);
        while (distancia > 1) // también podría ser >=0, pero dejamos de buscar cuando las partes a cada lado estén separadas por un valor
        {
            if (((CalcParamByIndx(medio) - t) >= 0) == true)
            {
                last = medio;
            }
            else
            {
                first = medio;
            }
            medio = first + (last - first) / 2;

            distancia = (last - first);
        }

        //- nos quedamos con 'last', salvo que su parámetro no sea mayor que el de 'medio'
        float fParamLast = CalcParamByIndx(last);
        float fParamMedio = CalcParamByIndx(medio);
        // last and medio have equal parameters only when they are the same index, which needs a
        // single-sample curve; then medio is returned.
        if (!(fParamLast > fParamMedio))
        {
            return (int)medio;
        }
        else
        {
            return (int)last;
        }
    }

    /// <summary>
    /// Evaluates sample i, giving the point and the derivative 3C0 t² + 2C1 t + C2; the derivative
    /// is in parameter units and is not normalised.
    /// </summary>
    public void CalcPoint(uint i, ref TVector2 pDestPoint, ref TVector2 pTangent)
    {
        //- calculamos el punto (i)
        float t = m_fDeltaT * i;

        //- calculamos el punto según la parametrización		--
        pDestPoint.x = ((m_fCx0 * t + m_fCx1) * t + m_fCx2) * t + m_fCx3;
        pDestPoint.y = ((m_fCy0 * t + m_fCy1) * t + m_fCy2) * t + m_fCy3;

        //- calculamos el punto según la parametrización		--
        pTangent.x = (3 * m_fCx0 * t + 2 * m_fCx1) * t + m_fCx2;
        pTangent.y = (3 * m_fCy0 * t + 2 * m_fCy1) * t + m_fCy2;
    }

    public void CalcPointByParam(float t, ref TVector2 pDestPoint, ref TVector2 pTangent)
    {
        //- calculamos el punto según la parametrización		--
        pDestPoint.x = ((m_fCx0 * t + m_fCx1) * t + m_fCx2) * t + m_fCx3;
        pDestPoint.y = ((m_fCy0 * t + m_fCy1) * t + m_fCy2) * t + m_fCy3;

        //- calculamos el punto según la parametrización		--
        pTangent.x = (3 * m_fCx0 * t + 2 * m_fCx1) * t + m_fCx2;
        pTangent.y = (3 * m_fCy0 * t + 2 * m_fCy1) * t + m_fCy2;
    }

    /// <summary>
    /// Point-only variant that skips the derivative.
    /// </summary>
    public void CalcPointByParam(float t, ref TVector2 pDestPoint)
    {
        //- calculamos el punto según la parametrización		--
        pDestPoint.x = ((m_fCx0 * t + m_fCx1) * t + m_fCx2) * t + m_fCx3;
        pDestPoint.y = ((m_fCy0 * t + m_fCy1) * t + m_fCy2) * t + m_fCy3;
    }


    /// <summary>
    /// Approximates arc length by summing chords between samples taken every fPrecision from P1,
    /// then closing with a chord to t=1. With 0.25 the samples are 0.25, 0.5, 0.75 and 1, so the
    /// closing chord has zero length; with 0.3 they are about 0.3, 0.6 and 0.9, and the closing
    /// chord covers the rest. A precision above 1 gives the single chord from P1 to P(1). Precision
    /// must be positive or the loop never ends.
    /// </summary>
    public float CalcLenCurva(float fPrecision = 0.25f)
    {
        float fDistanciaTotal = float.MaxValue;

        if (m_bCurveDefined)
        {
            if ((m_fLenPrecalculada == -1) ||       //- es -1 si no tiene ningún valor
                (m_fPrecisionLen != fPrecision))   //- o si la precisión es distinta de la que tiene ya precalculada
            {
                //- calculamos la distancia entre el primer punto y el último
                TVector2 vec2P1 = m_vec2P1;
                TVector2 vec2ReturnP = new TVector2(0, 0);
                TVector2 vec2Dummy = new TVector2(0, 0);

                fDistanciaTotal = 0;
                for (float fT = fPrecision; fT <= 1; fT += fPrecision)
                {
                    CalcPointByParam(fT, ref vec2ReturnP, ref vec2Dummy);
                    fDistanciaTotal += DistVector(vec2P1, vec2ReturnP);
                    vec2P1 = vec2ReturnP;
                }
                CalcPointByParam(1, ref vec2ReturnP, ref vec2Dummy);
                fDistanciaTotal += DistVector(vec2P1, vec2ReturnP);

                //- guardamos valores para la próxima vez
                m_fLenPrecalculada = fDistanciaTotal;
                m_fPrecisionLen = fPrecision;
            }
            else
            {
                //- usamos los valores precalculados
                fDistanciaTotal = m_fLenPrecalculada;
            }
        }

        return fDistanciaTotal;
    }

    /// <summary>
    /// Returns the DistVector from pPunto to the nearest sampled curve point and reports that point
    /// and its parameter; accuracy is limited by the sampling step.
    /// </summary>
    public float CalcDist(TVector2 pPunto, ref TVector2 pDestPuntoMasCercano, ref float pfDestParam, float fPrecision = 0.25f)
    {
        TVector2 vec2MinDist = new TVector2(0, 0);
        float fMinParam = 0;
        CalcPuntoMasCercano(pPunto, ref vec2MinDist, ref fMinParam, fPrecision);
        float fMinDist = DistVector(pPunto, vec2MinDist);

        pDestPuntoMasCercano = vec2MinDist;
        pfDestParam = fMinParam;

        return fMinDist;
    }

    /// <summary>
    /// Same search, but returns Dist2Vector of the pair, the measure CalcNewParam compares with
    /// fVelDeseada squared.
    /// </summary>
    public float CalcDist2(TVector2 pPunto, ref TVector2 pDestPuntoMasCercano, ref float pfDestParam, float fPrecision = 0.25f)
    {
        TVector2 vec2MinDist = new TVector2(0, 0);
        float fMinParam = 0;
        CalcPuntoMasCercano(pPunto, ref vec2MinDist, ref fMinParam, fPrecision);
        float fMinDist = Dist2Vector(pPunto, vec2MinDist);

        pDestPuntoMasCercano = vec2MinDist;
        pfDestParam = fMinParam;

        return fMinDist;
    }

    /// <summary>
    /// Brute-force sampling at t = 0, p, 2p and on while below 1, keeping the smallest Dist2Vector;
    /// t=1 itself is never sampled, so with 0.25 the candidates are 0, 0.25, 0.5 and 0.75.
    /// </summary>
    public void CalcPuntoMasCercano(TVector2 pPunto, ref TVector2 pDestPunto, ref float pfDestParam,
        float fPrecision = 0.25f)
    {
        float fMinParam = 0;
        TVector2 vec2MinDist = new TVector2(0, 0);
        TVector2 vec2ReturnCurvaPunto = new TVector2(0, 0);
        TVector2 vec2ReturnCurvaTangente = new TVector2(0, 0);
        float fMinDist = float.MaxValue;
        for (float fT = 0; fT < 1; fT += fPrecision)
        {
            CalcPointByParam(fT, ref vec2ReturnCurvaPunto, ref vec2ReturnCurvaTangente);
            float fAux = Dist2Vector(vec2ReturnCurvaPunto, pPunto);
            if (fAux < fMinDist)
            {
                fMinDist = fAux;
                fMinParam = fT;
                vec2MinDist = vec2ReturnCurvaPunto;
            }
        }
        pDestPunto = vec2MinDist;
        pfDestParam = fMinParam;
    }

    /// <summary>
    /// Finds the parameter whose point lies fVelDeseada away from the point at fSrcParam, letting
    /// the search run past either end into pOtraCurva. It returns fSrcParam and leaves the flags
    /// alone when pOtraCurva is null, fSrcParam is outside [0,1] or the speed is negative; it also
    /// returns fSrcParam after 4000 steps without a match. On success pbCambiaDeCurva tells whether
    /// the returned parameter belongs to pOtraCurva.
    /// </summary>
    public float CalcNewParam(float fSrcParam, float fVelDeseada, CCurvaHermite pOtraCurva,
        ref bool pbCambiaDeCurva, ref bool pbFinCurva)
    {
        float fRetVal = fSrcParam;
        float fTDestino = 0;
        TVector2 vec2Actual = new TVector2(0, 0);
        TVector2 vec2ReintroP1 = new TVector2(0, 0);
        TVector2 vec2Tangente = new TVector2(0, 0);
        uint i = 0;
        float fLDest2 = fVelDeseada * fVelDeseada;

        if ((pOtraCurva != null) && (fSrcParam >= 0) && (fSrcParam <= 1) && (fVelDeseada >= 0))
        {
            CalcPointByParam(fSrcParam, ref vec2Actual, ref vec2Tangente); //- calculamos la posición actual del bicho

            // The offset fT starts at 0.1 and is refined by halving steps; fLen and fLDest2 are
            // both squared measures, so no square roots are needed.
            float fDeltaParam = 0.1f;
            float fT = fDeltaParam;
            float fLen;
            pbCambiaDeCurva = false;
            bool bSeguirBucle = true;
            bool bHemosReintroducido = false;
            bool bFinCurva = false;

            do
            {
                float fParam = fSrcParam + fT;
                CalcPointByParam(fParam, pOtraCurva, ref fTDestino, ref pbCambiaDeCurva, ref bFinCurva,
                    ref vec2ReintroP1, ref vec2Tangente);

                fLen = Dist2Vector(vec2Actual, vec2ReintroP1);

                if (Base.DENTRO_ENTORNOi(fLen, fLDest2, 0.010000001f) || //- opción 1: misma distancia
                    (bFinCurva && (fLen < fLDest2)))                    //- opción 2: fin de la curva antes de llegar a la distancia
                {
                    fRetVal = fTDestino;

                    //saldremos de este bucle.......
                    bSeguirBucle = false;

                    //terminó el bicho la curva actual
                    pbFinCurva = bFinCurva;
                }
                else if (fLen > fLDest2)
                {
                    // Overshoot: halve the step and back off. Example from fSrcParam 0.5: a try at
                    // 0.6 that is too far gives step 0.05 and a try at 0.55; if that falls short,
                    // the step halves again to 0.025 and the next try is 0.575.
                    fDeltaParam /= 2;
                    fT -= fDeltaParam;
                    bHemosReintroducido = true;
                }
                else //- fLen<fLDest
                {
                    if (bHemosReintroducido) //- fLen bajó y lo hemos ajustado
                    {
                        fDeltaParam /= 2;
                    }
                    fT += fDeltaParam;
                    bHemosReintroducido = false;
                }
                i++;
            } while (bSeguirBucle && (i < 4000));
        }

        return fRetVal;
    }

    /// <summary>
    /// Single-curve version: past either end the helper clamps to t=1 or t=0 and raises bFinCurva,
    /// so a step longer than the rest of the curve stops at that endpoint through the second
    /// acceptance case and reports pbFinCurva. On failure it returns fSrcParam and leaves
    /// pbFinCurva alone.
    /// </summary>
    public float CalcNewParam(float fSrcParam, float fVelDeseada, ref bool pbFinCurva)
    {
        float fRetVal = fSrcParam;
        float fTDestino = 0;
        bool bCambiaDeCurva = false;
        TVector2 vec2Actual = new TVector2(0, 0);
        TVector2 vec2ReintroP1 = new TVector2(0, 0);
        TVector2 vec2Tangente = new TVector2(0, 0);
        uint i = 0;
        float fLDest2 = fVelDeseada * fVelDeseada;

        if ((fSrcParam >= 0) && (fSrcParam <= 1) && (fVelDeseada >= 0))
        {
            CalcPointByParam(fSrcParam, ref vec2Actual, ref vec2Tangente); //- calculamos la posición actual del bicho

            float fDeltaParam = 0.1f;
            float fT = fDeltaParam;
            float fLen;
            bool bSeguirBucle = true;
            bool bHemosReintroducido = false;
            bool bFinCurva = false;

            do
            {
                float fParam = fSrcParam + fT;
                CalcPointByParam(fParam, null, ref fTDestino, ref bCambiaDeCurva, ref bFinCurva, ref vec2ReintroP1, ref vec2Tangente);

                //- recalculamos su nueva posición y de ella la nueva distancia
                fLen = Dist2Vector(vec2Actual, vec2ReintroP1);

                if (Base.DENTRO_ENTORNOi(fLen, fLDest2, 0.010000001f) || (bFinCurva && (fLen < fLDest2)))
                {
                    fRetVal = fTDestino;
                    pbFinCurva = bFinCurva;
                    bSeguirBucle = false;
                }
                else if (fLen > fLDest2)
                {
                    fDeltaParam /= 2;
                    fT -= fDeltaParam;
                    bHemosReintroducido = true;
                }
                else //- fLen<fLDest
                {
                    if (bHemosReintroducido) //- fLen bajó y lo hemos ajustado
                    {
                        fDeltaParam /= 2;
                    }
                    fT += fDeltaParam;
                    bHemosReintroducido = false;
                }

                i++;
            } while (bSeguirBucle && (i < 4000));
        }

        return fRetVal;
    }

    /// <summary>
    /// Steps the parameter up by fPrecision until the straight-line DistVector from P1, not the arc
    /// length, reaches fDistancia, and clamps to 1 if it runs off the end. The result is a multiple
    /// of the step: distance 0 returns 0, and otherwise the first sample at or beyond the distance
    /// is returned, e.g. 0.3 if the point at 0.2 is short and the one at 0.3 is not.
    /// </summary>
    public float CalcParamByDist(float fDistancia, float fPrecision = 0.1f)
    {
        float fParam = 0f;
        TVector2 vecCurvaPunto = new TVector2(0, 0);
        TVector2 vecCurvaTangente = new TVector2(0, 0);
        float fActualDist = 0;

        while ((fActualDist < fDistancia) && (fParam <= 1))
        {
            fParam += fPrecision;
            CalcPointByParam(fParam, ref vecCurvaPunto, ref vecCurvaTangente);
            fActualDist = DistVector(vecCurvaPunto, m_vec2P1);
        }

        if (fParam > 1)
            return 1;
        else
            return fParam;
    }

    //-----------------------------------------------

    public int Serialise(ISavRW _pRW)
    {
        // Reading clears the fields first, so a stored m_bOk of false leaves a blank curve; the
        // read and write order below must stay identical.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        m_bOk = _pRW.savType(m_bOk);

        if (m_bOk)
        {
            m_bCurveDefined = _pRW.savType(m_bCurveDefined);

            m_vec2P1 = _pRW.savType(m_vec2P1);
            m_vec2P4 = _pRW.savType(m_vec2P4);
            m_vec2R1 = _pRW.savType(m_vec2R1);
            m_vec2R4 = _pRW.savType(m_vec2R4);

            m_fCx0 = _pRW.savType(m_fCx0);
            m_fCx1 = _pRW.savType(m_fCx1);
            m_fCx2 = _pRW.savType(m_fCx2);
            m_fCx3 = _pRW.savType(m_fCx3);
            m_fCy0 = _pRW.savType(m_fCy0);
            m_fCy1 = _pRW.savType(m_fCy1);
            m_fCy2 = _pRW.savType(m_fCy2);
            m_fCy3 = _pRW.savType(m_fCy3);

            m_fDensidad = _pRW.savType(m_fDensidad);
            m_fDeltaT = _pRW.savType(m_fDeltaT);
            m_nNumOfPoints = _pRW.savType(m_nNumOfPoints);

            // The length cache travels with the curve, so a loaded curve can answer CalcLenCurva
            // at the same precision without resampling.
            m_fLenPrecalculada = _pRW.savType(m_fLenPrecalculada);
            m_fPrecisionLen = _pRW.savType(m_fPrecisionLen);
        }

        return 0;
    }

    //-----------------------------------------------------------------

    private void BorraVars()
    {
        m_bCurveDefined = false;

        //- puntos de inicio y fin de la curva.........
        m_vec2P1 = TVector2.Zero;
        m_vec2P4 = TVector2.Zero;

        //- vectores tangentes hallados a partir de la curva original (Catmull-Rom)
        m_vec2R1 = TVector2.Zero;
        m_vec2R4 = TVector2.Zero;

        //- coeficientes de la curva Hermite.......
        m_fCx0 = m_fCx1 = m_fCx2 = m_fCx3 = m_fCy0 = m_fCy1 = m_fCy2 = m_fCy3 = 0;

        m_fDensidad = 0;

        m_fDeltaT = 0;
        m_nNumOfPoints = 0;

        // -1 marks the length cache empty; m_fPrecisionLen can stay as it is, because the sentinel
        // alone forces CalcLenCurva to recompute.
        m_fLenPrecalculada = -1;
    }

    private void LiberaVars()
    {
    }

    private float CalcLenReal()
    {
        return 0f;
    }

    /// <summary>
    /// Evaluates t inside [0,1] directly, with both flags false. Outside it, given a neighbour, the
    /// overflow past the end (t-1) or before the start (-t) becomes a neighbour parameter, scaled
    /// by this curve's length over the neighbour's, and pbSobrepasado is set; with no neighbour, t
    /// is clamped to the nearer endpoint and pbLimiteDeLaArista is set.
    /// </summary>
    private void CalcPointByParam(float t, CCurvaHermite pContiguousCH,
        ref float pTDestino, ref bool pbSobrepasado, ref bool pbLimiteDeLaArista,
        ref TVector2 pDestPoint, ref TVector2 pTangent)
    {
        if ((t >= 0) && (t <= 1))
        {
            pTDestino = t;
            pbSobrepasado = false;
            pbLimiteDeLaArista = false;

            //- calculamos el punto según la parametrización		--
            pDestPoint.x = ((m_fCx0 * t + m_fCx1) * t + m_fCx2) * t + m_fCx3;
            pDestPoint.y = ((m_fCy0 * t + m_fCy1) * t + m_fCy2) * t + m_fCy3;

            //- calculamos el punto según la parametrización		--
            pTangent.x = (3 * m_fCx0 * t + 2 * m_fCx1) * t + m_fCx2;
            pTangent.y = (3 * m_fCy0 * t + 2 * m_fCy1) * t + m_fCy2;
        }
        else
        {
            if (pContiguousCH != null)
            {
                pbSobrepasado = true;
                pbLimiteDeLaArista = false;

                float fFactor = ((t) > 1 ? t - 1 : -t);
                // CalcLenCurva(2) takes no intermediate samples, so this curve's length here is
                // the chord from P1 to P(1), and the call replaces the cached length with one for
                // precision 2. Overflow before the start also maps into the neighbour from its
                // t=0. Example: t=1.2, chord 10 and neighbour length 20 give 10*0.2/20 = 0.1.
                pTDestino = (CalcLenCurva(2) * fFactor) / pContiguousCH.CalcLenCurva(0.25f);
                //- según el caso, calcula el punto de la curva de por donde debe reintroducirse
                pContiguousCH.CalcPointByParam(pTDestino, ref pDestPoint, ref pTangent);
            }
            else
            {
                pbSobrepasado = false;
                pbLimiteDeLaArista = true;

                pTDestino = ((t) > 1 ? 1 : 0);
                CalcPointByParam(pTDestino, ref pDestPoint, ref pTangent);
            }
        }
    }
}
