/*
 * Static 2D geometry helpers for a Unity program, written in parametric form. A segment or line
 * from P0 to P1 is P0 + lambda·(P1 − P0), and a line through a point is that point + mu·vector.
 * The intersection methods all solve the same 2×2 system with a cross-product ratio. The distance
 * and projection methods build a perpendicular through the query point and reuse
 * GEOM_CalculateLineLineIntersection. Overloads with fewer parameters forward to a fuller one,
 * passing local throwaway variables for the outputs they drop. The plane helpers describe a plane
 * as z = A·x + B·y + C.
 */
using UnityEngine;

/// <summary>
/// Has only static methods and no fields, so calls share no state and can be made in any order.
/// </summary>
public class UtilGeometry
{
    /// <summary>
    /// Intersects the segment pSegP0–pSegP1 with the ray that starts at pPunto and runs along
    /// pVector, counting only its forward side. Returns true and writes the crossing point to
    /// pDestPos only when the crossing lies on both the segment and the ray.
    /// </summary>
    public static bool GEOM_CalculateSegmentSemilineIntersection(
        TVector2 pSegP0,
        TVector2 pSegP1,
        TVector2 pPunto,
        TVector2 pVector,
        ref TVector2 pDestPos)
    {
        bool bResultado = false;
        float a, b, c, t;
        TVector2 interseccion = new TVector2();

        // (a, b) is the segment's direction, so lambda = 0 gives pSegP0 and lambda = 1 gives
        // pSegP1.
        a = pSegP1.x - pSegP0.x;
        b = pSegP1.y - pSegP0.y;

        // Crossing P0 + lambda·(a, b) = pPunto + mu·pVector with pVector removes mu and leaves
        // lambda·c = t. Here c is the 2D cross product of the segment direction with pVector, and
        // t is the cross product of (pPunto − P0) with pVector.
        t = pVector.y * (pPunto.x - pSegP0.x) + pVector.x * (pSegP0.y - pPunto.y);
        c = a * pVector.y - b * pVector.x;
        // c is zero when the segment and the ray are parallel or either direction is zero-length.
        // No single crossing exists then, and the method returns false.
        if (c != 0)
        {
            // Example: segment (0,0)–(2,0), ray from (1,−1) along (0,1). Then a = 2, b = 0, t = 1
            // and c = 2, so lambda = 0.5 and the point is (1,0).
            float lambda = t / c;
            if (lambda >= 0 && lambda <= 1)
            {
                interseccion.x = pSegP0.x + lambda * a;
                interseccion.y = pSegP0.y + lambda * b;

                float signo;
                // The ray parameter is recovered by dividing by pVector's larger component, which
                // keeps the division away from a zero or tiny component. In the example, |0| is
                // not greater than |1|, so signo = (0 − (−1)) / 1 = 1.
                if (Mathf.Abs(pVector.x) > Mathf.Abs(pVector.y))
                {
                    signo = (interseccion.x - pPunto.x) / pVector.x;
                }
                else
                {
                    signo = (interseccion.y - pPunto.y) / pVector.y;
                }
                // A negative signo places the crossing behind pPunto, off the ray.
                if (signo >= 0)
                {
                    bResultado = true;
                }
            }
        }

        // On failure pDestPos keeps whatever value the caller passed in.
        if (bResultado)
        {
            pDestPos = interseccion;
        }

        return bResultado;
    }

    /// <summary>
    /// Same as the full overload, minus the line parameter output.
    /// </summary>
    public static bool GEOM_CalculateSegmentLineIntersection(
        TVector2 pSegP0,
        TVector2 pSegP1,
        TVector2 pPunto,
        TVector2 pVector,
        ref TVector2 pDestPos,
        ref float pfLambdaP)
    {
        float aux = 0;
        return GEOM_CalculateSegmentLineIntersection(pSegP0, pSegP1, pPunto, pVector, ref pDestPos, ref pfLambdaP, ref aux);
    }

    public static bool GEOM_CalculateSegmentLineIntersection(
        TVector2 pSegP0,
        TVector2 pSegP1,
        TVector2 pPunto,
        TVector2 pVector,
        ref TVector2 pDestPos)
    {
        float aux = 0;
        // Both unwanted outputs are written into the one local aux and then discarded.
        return GEOM_CalculateSegmentLineIntersection(pSegP0, pSegP1, pPunto, pVector, ref pDestPos, ref aux, ref aux);
    }

    public static bool GEOM_CalculateSegmentLineIntersection(
        TVector2 pSegP0,
        TVector2 pSegP1,
        TVector2 pPunto,
        TVector2 pVector)
    {
        float aux = 0;
        TVector2 pDestPos = new TVector2();
        return GEOM_CalculateSegmentLineIntersection(pSegP0, pSegP1, pPunto, pVector, ref pDestPos, ref aux, ref aux);
    }

    /// <summary>
    /// Intersects the segment pSegP0–pSegP1 with the infinite line through pPunto along pVector,
    /// using the same t/c solve as the ray version. Returns true only when lambda is within [0, 1].
    /// pfLambdaLinea receives the line parameter of the crossing, which may be negative.
    /// </summary>
    public static bool GEOM_CalculateSegmentLineIntersection(
        TVector2 pSegP0,
        TVector2 pSegP1,
        TVector2 pPunto,
        TVector2 pVector,
        ref TVector2 pDestPos,
        ref float pfLambdaP,
        ref float pfLambdaLinea)
    {
        bool existeCorte = false;
        float a, b, c, t;
        TVector2 interseccion = new TVector2();

        a = pSegP1.x - pSegP0.x;
        b = pSegP1.y - pSegP0.y;

        t = pVector.y * (pPunto.x - pSegP0.x) + pVector.x * (pSegP0.y - pPunto.y);
        c = a * pVector.y - b * pVector.x;
        if (c != 0)
        {
            float lambda = t / c;
            // pfLambdaP is written whenever the lines are not parallel, even if the crossing falls
            // outside the segment. Callers can therefore see how far past an end it lies. When c
            // is zero, pfLambdaP is left as passed.
            pfLambdaP = lambda;
            if (lambda >= 0 && lambda <= 1)
            {
                // pfLambdaLinea is set only for crossings inside the segment, again dividing by
                // pVector's larger component.
                if (Mathf.Abs(pVector.x) > Mathf.Abs(pVector.y))
                {
                    pfLambdaLinea = (pSegP0.x + lambda * a - pPunto.x) / pVector.x;
                }
                else
                {
                    pfLambdaLinea = (pSegP0.y + lambda * b - pPunto.y) / pVector.y;
                }

                interseccion.x = pSegP0.x + lambda * a;
                interseccion.y = pSegP0.y + lambda * b;
                existeCorte = true;
            }
        }

        if (existeCorte)
        {
            pDestPos = interseccion;
        }

        return existeCorte;
    }

    public static bool GEOM_CalculateLineLineIntersection(
        TVector2 pLineP0,
        TVector2 pLineP1,
        TVector2 pLineQ0,
        TVector2 pLineQ1,
        ref TVector2 pDestPos,
        ref float pfLambdaP)
    {
        float aux = 0;
        return GEOM_CalculateLineLineIntersection(pLineP0, pLineP1, pLineQ0, pLineQ1, ref pDestPos, ref pfLambdaP, ref aux);
    }

    public static bool GEOM_CalculateLineLineIntersection(
        TVector2 pLineP0,
        TVector2 pLineP1,
        TVector2 pLineQ0,
        TVector2 pLineQ1,
        ref TVector2 pDestPos)
    {
        float aux = 0;
        return GEOM_CalculateLineLineIntersection(pLineP0, pLineP1, pLineQ0, pLineQ1, ref pDestPos, ref aux, ref aux);
    }

    /// <summary>
    /// Intersects two infinite lines, P through pLineP0 and pLineP1 and Q through pLineQ0 and
    /// pLineQ1, with no range limits. Returns true whenever they are not parallel. pfLambdaP and
    /// pfLambdaQ give the crossing's position along each line, where 0 is the first point and 1 is
    /// the second.
    /// </summary>
    public static bool GEOM_CalculateLineLineIntersection(
        TVector2 pLineP0,
        TVector2 pLineP1,
        TVector2 pLineQ0,
        TVector2 pLineQ1,
        ref TVector2 pDestPos,
        ref float pfLambdaP,
        ref float pfLambdaQ)
    {
        TVector2 dVectorQ;
        bool bResultado = false;
        float a, b, c, t;
        float lambda = 0;
        float lambdaQ = 0;

        dVectorQ = new TVector2();

        // dVectorQ, filled by SubVector from pLineQ1 and pLineQ0, is used as Q's direction in the
        // t and c formulas below.
        GlobalMembers.SubVector(ref dVectorQ, pLineQ1, pLineQ0);

        a = pLineP1.x - pLineP0.x;
        b = pLineP1.y - pLineP0.y;

        t = dVectorQ.y * (pLineQ0.x - pLineP0.x) + dVectorQ.x * (pLineP0.y - pLineQ0.y);
        c = a * dVectorQ.y - b * dVectorQ.x;
        // When c is zero (parallel or zero-length lines), pDestPos is not written and both lambdas
        // come out as 0.
        if (c != 0)
        {
            // Example: P from (0,0) to (1,1), Q from (0,2) with dVectorQ (2,−2). Then a = b = 1, t
            // = −4 and c = −4, so lambda = 1 and the point is (1,1). The components of dVectorQ
            // have equal size, so the y branch gives lambdaQ = (1 − 2)/(−2) = 0.5.
            lambda = t / c;
            pDestPos.x = pLineP0.x + lambda * a;
            pDestPos.y = pLineP0.y + lambda * b;
            if (Mathf.Abs(dVectorQ.x) > Mathf.Abs(dVectorQ.y))
            {
                lambdaQ = (pDestPos.x - pLineQ0.x) / dVectorQ.x;
            }
            else
            {
                lambdaQ = (pDestPos.y - pLineQ0.y) / dVectorQ.y;
            }
            bResultado = true;
        }

        // Unlike pDestPos, both lambda outputs are always assigned, even when the result is false.
        pfLambdaP = lambda;
        pfLambdaQ = lambdaQ;

        return bResultado;
    }

    /// <summary>
    /// Passes haveQ = false. When the crossing misses segment P, pDestPos is not written and
    /// lambdaQ is not computed.
    /// </summary>
    public static bool GEOM_CalculateSegmentSegmentIntersection(
        TVector2 pLineP0,
        TVector2 pLineP1,
        TVector2 pLineQ0,
        TVector2 pLineQ1,
        ref TVector2 pDestPos,
        ref float pfLambdaP)
    {
        float aux = 0;
        return GEOM_CalculateSegmentSegmentIntersection(pLineP0, pLineP1, pLineQ0, pLineQ1, ref pDestPos, ref pfLambdaP, ref aux, false);
    }

    public static bool GEOM_CalculateSegmentSegmentIntersection(
        TVector2 pLineP0,
        TVector2 pLineP1,
        TVector2 pLineQ0,
        TVector2 pLineQ1,
        ref TVector2 pDestPos)
    {
        float aux = 0;
        return GEOM_CalculateSegmentSegmentIntersection(pLineP0, pLineP1, pLineQ0, pLineQ1, ref pDestPos, ref aux, ref aux, false);
    }

    /// <summary>
    /// Same solve as the line-line version, but returns true only when both lambda and lambdaQ are
    /// within [0, 1]. With haveQ true (the default), the crossing point and lambdaQ are computed
    /// even when lambda falls outside P. pDestPos can therefore be written while the method returns
    /// false.
    /// </summary>
    public static bool GEOM_CalculateSegmentSegmentIntersection(
        TVector2 pLineP0,
        TVector2 pLineP1,
        TVector2 pLineQ0,
        TVector2 pLineQ1,
        ref TVector2 pDestPos,
        ref float pfLambdaP,
        ref float pfLambdaQ,
        bool haveQ = true)
    {
        TVector2 dVectorQ;
        bool bResultado = false;
        float a, b, c, t;
        float lambda = 0;
        float lambdaQ = 0;

        dVectorQ = new TVector2();

        GlobalMembers.SubVector(ref dVectorQ, pLineQ1, pLineQ0);

        a = pLineP1.x - pLineP0.x;
        b = pLineP1.y - pLineP0.y;

        t = dVectorQ.y * (pLineQ0.x - pLineP0.x) + dVectorQ.x * (pLineP0.y - pLineQ0.y);
        c = a * dVectorQ.y - b * dVectorQ.x;
        if (c != 0)
        {
            lambda = t / c;
            // With haveQ false, work stops here for lambdas outside [0, 1], leaving pDestPos
            // untouched and pfLambdaQ at 0.
            if (((0 <= lambda && lambda <= 1) || haveQ))
            {
                pDestPos.x = pLineP0.x + lambda * a;
                pDestPos.y = pLineP0.y + lambda * b;
                if (Mathf.Abs(dVectorQ.x) > Mathf.Abs(dVectorQ.y))
                {
                    lambdaQ = (pDestPos.x - pLineQ0.x) / dVectorQ.x;
                }
                else
                {
                    lambdaQ = (pDestPos.y - pLineQ0.y) / dVectorQ.y;
                }

                // lambdaQ is tested only after lambda passes, so a false result may mean either
                // segment was missed.
                if ((0 <= lambda && lambda <= 1))
                {
                    bResultado = (0 <= lambdaQ && lambdaQ <= 1);
                }
            }
        }

        pfLambdaP = lambda;
        pfLambdaQ = lambdaQ;

        return bResultado;
    }

    public static bool GEOM_CalculateSemilineLineIntersection(
        TVector2 pSLineP,
        TVector2 pSLineVector,
        TVector2 pPunto,
        TVector2 pVector,
        ref TVector2 pDestPos,
        ref float pfLambdaP)
    {
        float aux = 0;
        return GEOM_CalculateSemilineLineIntersection(pSLineP, pSLineVector, pPunto, pVector, ref pDestPos, ref pfLambdaP, ref aux);
    }

    public static bool GEOM_CalculateSemilineLineIntersection(
        TVector2 pSLineP,
        TVector2 pSLineVector,
        TVector2 pPunto,
        TVector2 pVector,
        ref TVector2 pDestPos)
    {
        float aux = 0;
        return GEOM_CalculateSemilineLineIntersection(pSLineP, pSLineVector, pPunto, pVector, ref pDestPos, ref aux, ref aux);
    }

    /// <summary>
    /// Intersects the ray from pSLineP along pSLineVector (forward side only) with the infinite
    /// line through pPunto along pVector. Returns true only when the crossing lies at or ahead of
    /// pSLineP.
    /// </summary>
    public static bool GEOM_CalculateSemilineLineIntersection(
        TVector2 pSLineP,
        TVector2 pSLineVector,
        TVector2 pPunto,
        TVector2 pVector,
        ref TVector2 pDestPos,
        ref float pfLambdaP,
        ref float pfLambdaLinea)
    {
        bool existeInterseccion = false;
        float n, t, denom;
        TVector2 interseccion = new TVector2();

        // n and t follow the same cross-product pattern as the segment solvers, but the ray
        // already supplies its direction vector, so the parameter is n / t. That parameter is kept
        // in denom.
        n = pVector.y * (pPunto.x - pSLineP.x) + pVector.x * (pSLineP.y - pPunto.y);
        t = pSLineVector.x * pVector.y - pSLineVector.y * pVector.x;

        if (t != 0)
        {
            denom = n / t;
            // Both parameter outputs are written whenever the lines are not parallel, even for a
            // crossing behind the ray's start. Only pDestPos is held back in that case.
            pfLambdaP = denom;

            if (Mathf.Abs(pVector.x) > Mathf.Abs(pVector.y))
            {
                pfLambdaLinea = (pSLineP.x + denom * pSLineVector.x - pPunto.x) / pVector.x;
            }
            else
            {
                pfLambdaLinea = (pSLineP.y + denom * pSLineVector.y - pPunto.y) / pVector.y;
            }

            if (denom >= 0)
            {
                interseccion.x = pSLineP.x + denom * pSLineVector.x;
                interseccion.y = pSLineP.y + denom * pSLineVector.y;

                existeInterseccion = true;
            }
        }

        if (existeInterseccion)
        {
            pDestPos = interseccion;
        }

        return existeInterseccion;
    }

    /// <summary>
    /// Places a point at distance fRadius + fDistOffset from pCenter, in the direction given by
    /// pDirAngle. A positive fDistOffset pushes the point beyond the circle, and a negative one
    /// pulls it inside.
    /// </summary>
    public static void GEOM_CalculateCircleOutPoint(
        TVector2 pCenter,
        float fRadius,
        TAngulo pDirAngle,
        ref TVector2 pDestPos,
        float fDistOffset = 0)
    {
        TVector3 v3 = new TVector3(1, 0, 0);
        TVector3 v3Res = new TVector3();
        float SeParchea, CoverCuello;

        // The unit x vector (1,0,0) is rotated about Z using the angle's sine and cosine, which
        // gives the direction. It is then scaled to the distance and added to pCenter, and only x
        // and y are kept.
        pDirAngle.SinCos(out SeParchea, out CoverCuello);

        GlobalMembers.RotateVectorZ(ref v3Res, v3, CoverCuello, SeParchea);
        GlobalMembers.ScaleVector(ref v3Res, v3Res, fRadius + fDistOffset);
        GlobalMembers.AddVector(ref pDestPos, pCenter, new TVector2(v3Res.x, v3Res.y));
    }

    public static bool GEOM_IsInsideOffsetSegment(
        TVector2 pP0,
        TVector2 pP1,
        TVector2 pPoint,
        float fTolerancy)
    {
        float aux = 0;
        return GEOM_IsInsideOffsetSegment(pP0, pP1, pPoint, fTolerancy, ref aux);
    }

    /// <summary>
    /// Tests whether pPoint lies within fTolerancy of the segment pP0–pP1, treating the segment as
    /// a capsule. pDistance gets the distance used for the decision. When P0 equals P1, the line
    /// solve fails, res keeps its initial true and pDistance is 0.
    /// </summary>
    public static bool GEOM_IsInsideOffsetSegment(
        TVector2 pP0,
        TVector2 pP1,
        TVector2 pPoint,
        float fTolerancy,
        ref float pDistance)
    {
        TVector2 intersection = new TVector2(), vecLinea = new TVector2(), puntoAux;
        float lambda1 = 0, dist;
        bool res = true;

        // Vector en el Segmento P0-P1
        GlobalMembers.SubVector(ref vecLinea, pP1, pP0);

        // Vector de proyeccion
        puntoAux = new TVector2(-vecLinea.y, vecLinea.x);
        // puntoAux is pPoint moved along the segment direction turned a quarter turn, so
        // pPoint–puntoAux is the perpendicular to the segment through pPoint.
        GlobalMembers.AddVector(ref puntoAux, puntoAux, pPoint);

        // lambda1 is where the perpendicular foot falls along P0–P1: 0 at P0, 1 at P1, and outside
        // [0, 1] past either end.
        if (GEOM_CalculateLineLineIntersection(pP0, pP1, pPoint, puntoAux, ref intersection, ref lambda1))
        {
            dist = GlobalMembers.DistVector(pPoint, intersection);
            // A perpendicular distance above fTolerancy rejects the point at once, and pDistance
            // keeps that perpendicular distance.
            if (dist > fTolerancy) res = false;
            else if (0 <= lambda1 && lambda1 <= 1) res = true;
            else
            {
                // The foot is past an end, so the point passes only if it is strictly within
                // fTolerancy of an endpoint. Example: segment (0,0)–(4,0), point (4.5,0.2),
                // tolerance 1. The perpendicular distance is 0.2 and lambda1 = 1.125, distP1 ≈
                // 0.539, so the result is true with pDistance 0.539.
                float distP0 = GlobalMembers.DistVector(pPoint, pP0);
                float distP1 = GlobalMembers.DistVector(pPoint, pP1);
                if (distP0 < fTolerancy || distP1 < fTolerancy)
                {
                    res = true;
                    dist = distP0 < distP1 ? distP0 : distP1;
                }
                else res = false;
            }
            pDistance = dist;
        }
        else
        {
            pDistance = 0;
        }

        return res;
    }

    public static float GEOM_CalcDistanciaSegmentoPunto(
        TVector2 pP0,
        TVector2 pP1,
        TVector2 pPoint,
        ref TVector2 pProyeccion)
    {
        bool aux = false;
        return GEOM_CalcDistanciaSegmentoPunto(pP0, pP1, pPoint, ref pProyeccion, ref aux);
    }

    public static float GEOM_CalcDistanciaSegmentoPunto(
        TVector2 pP0,
        TVector2 pP1,
        TVector2 pPoint)
    {
        bool aux = false;
        TVector2 pProyeccion = new TVector2();
        return GEOM_CalcDistanciaSegmentoPunto(pP0, pP1, pPoint, ref pProyeccion, ref aux);
    }

    /// <summary>
    /// Returns the distance from pPoint to the segment pP0–pP1. pProyeccion gets the nearest
    /// segment point, and pbLambdaFueraRango reports whether that point was clamped to an end. When
    /// P0 equals P1, the result is 0 and both outputs are left unchanged.
    /// </summary>
    public static float GEOM_CalcDistanciaSegmentoPunto(
        TVector2 pP0,
        TVector2 pP1,
        TVector2 pPoint,
        ref TVector2 pProyeccion,
        ref bool pbLambdaFueraRango)
    {
        TVector2 intersection = new TVector2(), lineVector = new TVector2(), puntoAux;
        float lambda = 0, dist;

        // Vector en el Segmento P0-P1
        GlobalMembers.SubVector(ref lineVector, pP1, pP0);

        // Vector de proyeccion
        puntoAux = new TVector2(-lineVector.y, lineVector.x);
        GlobalMembers.AddVector(ref puntoAux, puntoAux, pPoint);

        // Calculo perpendicular
        if (GEOM_CalculateLineLineIntersection(pP0, pP1, pPoint, puntoAux, ref intersection, ref lambda))
        {
            dist = GlobalMembers.DistVector(pPoint, intersection);
            // Past either end, the perpendicular distance is replaced with the distance to the
            // nearer endpoint.
            if ((lambda < 0) || (lambda > 1))
            {
                // Calcula que punto del segmento está más cerca de pPoint
                float distP0 = GlobalMembers.DistVector(pPoint, pP0);
                float distP1 = GlobalMembers.DistVector(pPoint, pP1);
                dist = distP0 < distP1 ? distP0 : distP1;
            }

            // The projection is clamped by the sign of lambda, giving P0 before the start and P1
            // past the end. It is not chosen by comparing the endpoint distances.
            if (lambda < 0)
            {
                pProyeccion = pP0;
                pbLambdaFueraRango = true;
            }
            else if (lambda > 1)
            {
                pProyeccion = pP1;
                pbLambdaFueraRango = true;
            }
            else
            {
                pProyeccion = intersection;
                pbLambdaFueraRango = false;
            }
        }
        else
        {
            dist = 0;
        }

        return dist;
    }

    public static float GEOM_CalcDistanciaSegmentoPunto(
        TVector2 pP0,
        TVector2 pP1,
        TVector3 pPoint,
        ref TVector2 pProyeccion)
    {
        bool aux = false;
        return GEOM_CalcDistanciaSegmentoPunto(pP0, pP1, pPoint, ref pProyeccion, ref aux);
    }

    public static float GEOM_CalcDistanciaSegmentoPunto(
        TVector2 pP0,
        TVector2 pP1,
        TVector3 pPoint)
    {
        bool aux = false;
        TVector2 pProyeccion = new TVector2();
        return GEOM_CalcDistanciaSegmentoPunto(pP0, pP1, pPoint, ref pProyeccion, ref aux);
    }

    /// <summary>
    /// Same steps as the TVector2 overload, but z of pPoint is dropped, so the distance is measured
    /// in the XY plane only.
    /// </summary>
    public static float GEOM_CalcDistanciaSegmentoPunto(
        TVector2 pP0,
        TVector2 pP1,
        TVector3 pPoint,
        ref TVector2 pProyeccion,
        ref bool pbLambdaFueraRango)
    {
        TVector2 intersection = new TVector2(), lineVector = new TVector2(), puntoAux;
        TVector2 punto = new TVector2(pPoint.x, pPoint.y);
        float lambda = 0, dist;

        // Vector en el Segmento P0-P1
        GlobalMembers.SubVector(ref lineVector, pP1, pP0);

        // Vector de proyeccion
        puntoAux = new TVector2(-lineVector.y, lineVector.x);
        GlobalMembers.AddVector(ref puntoAux, puntoAux, punto);

        // Calculo perpendicular
        if (GEOM_CalculateLineLineIntersection(pP0, pP1, punto, puntoAux, ref intersection, ref lambda))
        {
            dist = GlobalMembers.DistVector(punto, intersection);
            if ((lambda < 0) || (lambda > 1))
            {
                // Calcula que punto del segmento está más cerca de pPoint
                float distP0 = GlobalMembers.DistVector(punto, pP0);
                float distP1 = GlobalMembers.DistVector(punto, pP1);
                dist = distP0 < distP1 ? distP0 : distP1;
            }

            if (lambda < 0)
            {
                pProyeccion = pP0;
                pbLambdaFueraRango = true;
            }
            else if (lambda > 1)
            {
                pProyeccion = pP1;
                pbLambdaFueraRango = true;
            }
            else
            {
                pProyeccion = intersection;
                pbLambdaFueraRango = false;
            }
        }
        else
        {
            dist = 0;
        }

        return dist;
    }

    public static float GEOM_CalcDistancia2SegmentoPunto(
        TVector2 pP0,
        TVector2 pP1,
        TVector2 pPoint,
        ref TVector2 pProyeccion)
    {
        bool aux = false;
        return GEOM_CalcDistancia2SegmentoPunto(pP0, pP1, pPoint, ref pProyeccion, ref aux);
    }

    public static float GEOM_CalcDistancia2SegmentoPunto(
        TVector2 pP0,
        TVector2 pP1,
        TVector2 pPoint)
    {
        bool aux = false;
        TVector2 pProyeccion = new TVector2();
        return GEOM_CalcDistancia2SegmentoPunto(pP0, pP1, pPoint, ref pProyeccion, ref aux);

    }

    /// <summary>
    /// Same flow as GEOM_CalcDistanciaSegmentoPunto, except that every distance comes from
    /// Dist2Vector instead of DistVector.
    /// </summary>
    public static float GEOM_CalcDistancia2SegmentoPunto(
        TVector2 pP0,
        TVector2 pP1,
        TVector2 pPoint,
        ref TVector2 pProyeccion,
        ref bool pbLambdaFueraRango)
    {
        TVector2 intersection = new TVector2(), lineVector = new TVector2(), puntoAux;
        float lambda = 0, dist;

        // Vector en el Segmento P0-P1
        GlobalMembers.SubVector(ref lineVector, pP1, pP0);

        // Vector de proyeccion
        puntoAux = new TVector2(-lineVector.y, lineVector.x);
        GlobalMembers.AddVector(ref puntoAux, puntoAux, pPoint);

        // Calculo perpendicular
        if (GEOM_CalculateLineLineIntersection(pP0, pP1, pPoint, puntoAux, ref intersection, ref lambda))
        {
            // The endpoint comparison below also uses Dist2Vector values, so all quantities in
            // this method come from the same function.
            dist = GlobalMembers.Dist2Vector(pPoint, intersection);
            if ((lambda < 0) || (lambda > 1))
            {
                // Calcula que punto del segmento está más cerca de pPoint
                float distP0 = GlobalMembers.Dist2Vector(pPoint, pP0);
                float distP1 = GlobalMembers.Dist2Vector(pPoint, pP1);
                dist = distP0 < distP1 ? distP0 : distP1;
            }

            if (lambda < 0)
            {
                pProyeccion = pP0;
                pbLambdaFueraRango = true;
            }
            else if (lambda > 1)
            {
                pProyeccion = pP1;
                pbLambdaFueraRango = true;
            }
            else
            {
                pProyeccion = intersection;
                pbLambdaFueraRango = false;
            }
        }
        else
        {
            dist = 0;
        }

        return dist;
    }

    public static float GEOM_CalcDistancia2SegmentoPunto(
        TVector2 pP0,
        TVector2 pP1,
        TVector3 pPoint,
        ref TVector2 pProyeccion)
    {
        bool aux = false;
        return GEOM_CalcDistancia2SegmentoPunto(pP0, pP1, pPoint, ref pProyeccion, ref aux);
    }

    public static float GEOM_CalcDistancia2SegmentoPunto(
        TVector2 pP0,
        TVector2 pP1,
        TVector3 pPoint)
    {
        bool aux = false;
        TVector2 pProyeccion = new TVector2();
        return GEOM_CalcDistancia2SegmentoPunto(pP0, pP1, pPoint, ref pProyeccion, ref aux);
    }

    /// <summary>
    /// Combines the TVector3 projection to XY with the Dist2Vector form of the segment distance.
    /// </summary>
    public static float GEOM_CalcDistancia2SegmentoPunto(
        TVector2 pP0,
        TVector2 pP1,
        TVector3 pPoint,
        ref TVector2 pProyeccion,
        ref bool pbLambdaFueraRango)
    {
        TVector2 intersection = new TVector2(), lineVector = new TVector2(), puntoAux;
        TVector2 punto = new TVector2(pPoint.x, pPoint.y);
        float lambda = 0, dist;

        // Vector en el Segmento P0-P1
        GlobalMembers.SubVector(ref lineVector, pP1, pP0);

        // Vector de proyeccion
        puntoAux = new TVector2(-lineVector.y, lineVector.x);
        GlobalMembers.AddVector(ref puntoAux, puntoAux, punto);

        // Calculo perpendicular
        if (GEOM_CalculateLineLineIntersection(pP0, pP1, punto, puntoAux, ref intersection, ref lambda))
        {
            dist = GlobalMembers.Dist2Vector(punto, intersection);
            if ((lambda < 0) || (lambda > 1))
            {
                // Calcula que punto del segmento está más cerca de pPoint
                float distP0 = GlobalMembers.Dist2Vector(punto, pP0);
                float distP1 = GlobalMembers.Dist2Vector(punto, pP1);
                dist = distP0 < distP1 ? distP0 : distP1;
            }

            if (lambda < 0)
            {
                pProyeccion = pP0;
                pbLambdaFueraRango = true;
            }
            else if (lambda > 1)
            {
                pProyeccion = pP1;
                pbLambdaFueraRango = true;
            }
            else
            {
                pProyeccion = intersection;
                pbLambdaFueraRango = false;
            }
        }
        else
        {
            dist = 0;
        }

        return dist;
    }

    /// <summary>
    /// Distance from pPoint to the infinite line through pP0 and pP1, with no clamping at the ends.
    /// The foot of the perpendicular goes to pProyeccion.
    /// </summary>
    public static float GEOM_CalcDistanciaLineaPunto(
        TVector2 pP0,
        TVector2 pP1,
        TVector2 pPoint,
        ref TVector2 pProyeccion)
    {
        TVector2 intersection = new TVector2(), vecLinea = new TVector2(), puntoAux;

        // Vector en el Segmento P0-P1
        GlobalMembers.SubVector(ref vecLinea, pP1, pP0);

        // Vector de proyeccion
        puntoAux = new TVector2(-vecLinea.y, vecLinea.x);
        GlobalMembers.AddVector(ref puntoAux, puntoAux, pPoint);

        // A failed solve (P0 equal to P1) gives distance 0.
        float resDist = GEOM_CalculateLineLineIntersection(pP0, pP1, pPoint, puntoAux, ref intersection) ?
            GlobalMembers.DistVector(pPoint, intersection) : 0;

        // pProyeccion is always assigned. After a failed solve, it receives the freshly
        // constructed intersection, because the solver does not write to it then.
        pProyeccion = intersection;

        return resDist;
    }

    public static float GEOM_CalcDistanciaLineaPunto(
        TVector2 pP0,
        TVector2 pP1,
        TVector2 pPoint)
    {
        TVector2 intersection = new TVector2();
        return GEOM_CalcDistanciaLineaPunto(pP0, pP1, pPoint, ref intersection);
    }

    /// <summary>
    /// Infinite-line counterpart that uses Dist2Vector for the result.
    /// </summary>
    public static float GEOM_CalcDistancia2LineaPunto(
        TVector2 pP0,
        TVector2 pP1,
        TVector2 pPoint,
        ref TVector2 pProyeccion)
    {
        TVector2 intersection = new TVector2(), vecLinea = new TVector2(), puntoAux;

        // Vector en el Segmento P0-P1
        GlobalMembers.SubVector(ref vecLinea, pP1, pP0);

        // Vector de proyeccion
        puntoAux = new TVector2(-vecLinea.y, vecLinea.x);
        GlobalMembers.AddVector(ref puntoAux, puntoAux, pPoint);

        float resDist = GEOM_CalculateLineLineIntersection(pP0, pP1, pPoint, puntoAux, ref intersection) ?
            GlobalMembers.Dist2Vector(pPoint, intersection) : 0;

        pProyeccion = intersection;

        return resDist;
    }

    public static float GEOM_CalcDistancia2LineaPunto(
        TVector2 pP0,
        TVector2 pP1,
        TVector2 pPoint)
    {
        TVector2 intersection = new TVector2();
        return GEOM_CalcDistancia2LineaPunto(pP0, pP1, pPoint, ref intersection);
    }
    
    /// <summary>
    /// Fits the plane z = A·x + B·y + C through three points and returns A, B and C. Example:
    /// (0,0,1), (1,0,3) and (0,1,2) give A = 2, B = 1 and C = 1.
    /// </summary>
    public static void GEOM_CalcPlano(TVector3 p0, TVector3 p1, TVector3 p2, ref float pDestA, ref float pDestB, ref float pDestC)
    {
        float difXp0p1;
        float difYp0p1;
        float difXp0p2;
        float difYp0p2;
        float intermedio;
        float difZp0p1;
        float difZp0p2;

        difXp0p1 = p1.x - p0.x;
        difYp0p1 = p1.y - p0.y;
        difXp0p2 = p2.x - p0.x;
        difYp0p2 = p2.y - p0.y;
        // intermedio is the XY determinant of p0→p1 and p0→p2. It is zero when the three points
        // are collinear in XY.
        intermedio = (difXp0p1 * difYp0p2 - difYp0p1 * difXp0p2);

        // In the collinear case, A and B become 0 and C becomes p0.z, so the result is a flat
        // plane at p0's height.
        if(intermedio!=0)
            intermedio = 1 / intermedio;
        else
            intermedio = 0;

        difZp0p1 = (p1.z - p0.z) * intermedio;
        difZp0p2 = (p2.z - p0.z) * intermedio;

        // This is Cramer's rule: A = (dz1·dy2 − dz2·dy1)/det and B = (dz2·dx1 − dz1·dx2)/det, with
        // the 1/det already folded into the z differences. C then solves z0 = A·x0 + B·y0 + C.
        pDestA = difZp0p1 * difYp0p2 - difZp0p2 * difYp0p1;
        pDestB = difZp0p2 * difXp0p1 - difZp0p1 * difXp0p2;
        pDestC = p0.z + difZp0p1 * (difXp0p2 * p0.y - difYp0p2 * p0.x) + difZp0p2 * (difYp0p1 * p0.x - difXp0p1 * p0.y);
    }

    /// <summary>
    /// Builds plane coefficients from two angles and a height. C is fAltura, and A and B are the
    /// tangents of Alfa and Beta, weighted by how fGamma splits the quarter turn between them.
    /// </summary>
    public static void GEOM_CalcPlano(float Alfa, float Beta, float fAltura, ref float pDestA, ref float pDestB, ref float pDestC)
    {
        float PI_2 = Mathf.PI / 2.0f;
        // cos(π/2 − x) is sin x, so fGamma is atan(sin Beta / sin Alfa). Example: equal angles of
        // π/4 give fGamma = π/4 up to rounding, so each tangent is halved, giving A = B = 0.5.
        float fGamma = Mathf.Atan(Mathf.Cos(PI_2 - Beta) / Mathf.Cos(PI_2 - Alfa));
        pDestA = Mathf.Tan(Alfa) * (PI_2 - fGamma) / PI_2;
        pDestB = Mathf.Tan(Beta) * fGamma / PI_2;
        pDestC = fAltura;
    }

    /// <summary>
    /// Converts A and B of a plane z = A·x + B·y + C back into two angles. The angles are taken
    /// from the plane normal (A, B, −1).
    /// </summary>
    public static void GEOM_CalcPlanoAngulos(float A, float B, ref float pfDestAlfa, ref float pfDestBeta)
    {
        TVector3 normalAB;
        float fModAB, fPI_2;

        normalAB = new TVector3();
        fPI_2 = Mathf.PI / 2.0f;

        normalAB.x = A;
        normalAB.y = B;
        normalAB.z = -1;

        fModAB = GlobalMembers.ModVector(normalAB);

        // π/2 − acos(r) equals asin(r), where r is a component divided by fModAB. Example: A = 1
        // and B = 0 give fModAB = √2, so Alfa = π/4 and Beta = 0.
        pfDestAlfa = fPI_2 - (float)System.Math.Acos(A / fModAB);
        pfDestBeta = fPI_2 - (float)System.Math.Acos(B / fModAB);
    }

    /// <summary>
    /// Euclidean distance between two 2D points.
    /// </summary>
    public static float GEOM_CalcDistanciaPuntoPunto(TVector2 pA, TVector2 pB)
    {
        float difX = pB.x - pA.x;
        float difY = pB.y - pA.y;
        return Mathf.Sqrt(difX * difX + difY * difY);
    }

    /// <summary>
    /// Squared distance. It skips the square root, and for non-negative values it orders pairs the
    /// same way as the true distance.
    /// </summary>
    public static float GEOM_CalcDistancia2PuntoPunto(TVector2 pA, TVector2 pB)
    {
        float difX = pB.x - pA.x;
        float difY = pB.y - pA.y;
        return difX * difX + difY * difY;
    }

    public static void GEOM_CalcProyeccionPuntoSobreSegmento(TVector2 pPunto, TVector2 p0, TVector2 p1, ref TVector2 pDest, float fDist = 0)
    {
        float aux = 0;
        GEOM_CalcProyeccionPuntoSobreSegmento(pPunto, p0, p1, ref pDest, fDist, ref aux);
    }

    /// <summary>
    /// Projects pPunto onto the segment p0–p1 and clamps the result to the ends. pfLambda receives
    /// the clamped parameter. A positive fDist then moves the result sideways along vn by fDist.
    /// </summary>
    public static void GEOM_CalcProyeccionPuntoSobreSegmento(TVector2 pPunto, TVector2 p0, TVector2 p1, ref TVector2 pDest, float fDist, ref float pfLambda)
    {
        TVector2 Inter = new TVector2(), vn;
        TVector2 vec;
        float lambda = 0;
        TVector2 linea = new TVector2();

        GlobalMembers.SubVector(ref linea, p1, p0);
        vec = new TVector2(-linea.y, linea.x);
        vn = vec;
        GlobalMembers.AddVector(ref vec, vec, pPunto);

        // If p0 equals p1, the solve fails: pDest becomes pPunto and pfLambda is left unchanged.
        if (GEOM_CalculateLineLineIntersection(p0, p1, pPunto, vec, ref Inter, ref lambda))
        {
            // Clamping keeps lambda within [0, 1] and the point on the segment. Example: segment
            // (0,0)–(2,0) and point (3,1) give lambda 1.5, which is clamped to 1 at (2,0). With
            // fDist 0.5, vn normalized is (0,1), so pDest becomes (2,0.5).
            if (lambda < 0)
            {
                lambda = 0;
                Inter = p0;
            }
            else if (lambda > 1)
            {
                lambda = 1;
                Inter = p1;
            }

            pfLambda = lambda;
            // Zero or negative fDist applies no offset, so pDest is just the clamped projection.
            if (fDist > 0)
            {
                GlobalMembers.NormalizeVector(ref vn);
                GlobalMembers.ScaleVector(ref vn, vn, fDist);
                GlobalMembers.AddVector(ref pDest, Inter, vn);
            }
            else
                pDest = Inter;
        }
        else
            pDest = pPunto;
    }

    public static void GEOM_CalcProyeccionPuntoSobreSegmento(TVector3 pPunto, TVector2 p0, TVector2 p1, ref TVector2 pDest, float fDist = 0)
    {
        float aux = 0;
        GEOM_CalcProyeccionPuntoSobreSegmento(pPunto, p0, p1, ref pDest, fDist, ref aux);
    }

    /// <summary>
    /// Drops z from pPunto and projects in the XY plane through the TVector2 overload.
    /// </summary>
    public static void GEOM_CalcProyeccionPuntoSobreSegmento(TVector3 pPunto, TVector2 p0, TVector2 p1, ref TVector2 pDest, float fDist, ref float pfLambda)
    {
        GEOM_CalcProyeccionPuntoSobreSegmento(new TVector2(pPunto.x, pPunto.y), p0, p1, ref pDest, fDist, ref pfLambda);
    }
}
