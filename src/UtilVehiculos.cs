/*
 * Converts positions and angles between the world and a frame attached to a CBicho, and tests
 * whether a world point falls inside a vehicle's collision volume. The frame's x and y are rotated
 * by the reference angle and offset by its position, with heights taken relative to the ground
 * only when going from local to world. The point test picks a method by the volume's shape, and a
 * sector-wide scan runs that test for each vehicle among the sector's avoidable entities.
 */
using UnityEngine;

public static class UtilVehiculos {
    /// <summary>
    /// Rotates the local x,y by the frame angle and adds the frame position; local z is height
    /// above the frame sector's ground at the resulting x,y. For example, local (1,0) with the
    /// frame at (5,5) turned 90 degrees gives (5,6). Nothing is written when the sector is null.
    /// </summary>
    public static void UTV_Local2Mundo(TVector3 pLocalPos, TAngulo pLocalAng, TVector3 pFrameRefPos, TSector pFrameRefSector, TAngulo pFrameRefAng, ref TVector3 pDestPos, ref TAngulo pDestAngulo) {
        if (pFrameRefSector != null) {
            pDestPos.x = pLocalPos.x * pFrameRefAng.Cos() - pLocalPos.y * pFrameRefAng.Sin() + pFrameRefPos.x;
            pDestPos.y = pLocalPos.x * pFrameRefAng.Sin() + pLocalPos.y * pFrameRefAng.Cos() + pFrameRefPos.y;
            pDestPos.z = pLocalPos.z + pFrameRefSector.GetAltura(pDestPos.x, pDestPos.y);
            pDestAngulo.SetSuma(pLocalAng, pFrameRefAng);
        }
    }

    public static void UTV_Local2Mundo(TVector3 pLocalPos, TAngulo pLocalAng, CBicho pBicho, ref TVector3 pDestPos, ref TAngulo pDestAngulo) {
        if (pBicho != null) {
            UTV_Local2Mundo(pLocalPos, pLocalAng, pBicho.GetpPos(), pBicho.GetSector(), pBicho.GetAngulo(), ref pDestPos, ref pDestAngulo);
        }
    }

    /// <summary>
    /// Applies the inverse rotation to the offset from the reference. Here z is the plain world
    /// difference rather than a height above the ground as in UTV_Local2Mundo, so the two functions
    /// treat z differently.
    /// </summary>
    public static void UTV_Mundo2Local(TVector3 pPosMundo, TAngulo pAngMundo, TVector3 pPosRefMundo, TSector pSectRefMundo, TAngulo pAngRefMundo, ref TVector3 pDestPos, ref TAngulo pDestAngulo) {
        TVector3 relativa = default(TVector3);
        if (pSectRefMundo != null) {
            GlobalMembers.SubVector(ref relativa, pPosMundo, pPosRefMundo);
            pDestPos.x = relativa.x * pAngRefMundo.Cos() + relativa.y * pAngRefMundo.Sin();
            pDestPos.y = -relativa.x * pAngRefMundo.Sin() + relativa.y * pAngRefMundo.Cos();
            pDestPos.z = relativa.z;
            pDestAngulo.SetResta(pAngMundo, pAngRefMundo);
        }
    }

    public static void UTV_Mundo2Local(TVector3 pPosMundo, TAngulo pAngMundo, CBicho pBicho, ref TVector3 pDestPos, ref TAngulo pDestAngulo) {
        if (pBicho != null) {
            UTV_Mundo2Local(pPosMundo, pAngMundo, pBicho.GetpPos(), pBicho.GetSector(), pBicho.GetAngulo(), ref pDestPos, ref pDestAngulo);
        }
    }

    /// <summary>
    /// Generic and point volumes count only an exact x,y match with the vehicle's position; any
    /// other shape gives false.
    /// </summary>
    public static bool UTV_PuntoDentroDeVehiculo(TVector3 pPunto, CBicho pVehiculo) {
        bool dentro = false;
        if (pVehiculo != null && pVehiculo.GetVolColision() != null) {
            switch (pVehiculo.GetVolColision().GetFormaVolumen()) {
                case CVolColision.FormaVolumen.FORMAVOL_GENERICO:
                case CVolColision.FormaVolumen.FORMAVOL_PUNTUAL:
                dentro = pVehiculo.GetPos().x == pPunto.x && pVehiculo.GetPos().y == pPunto.y;
                break;
                case CVolColision.FormaVolumen.FORMAVOL_POLIGONAL:
                dentro = PuntoDentroVolColision_Poligonal((CVolColisionPoligonal) pVehiculo.GetVolColision(), pPunto, pVehiculo);
                break;
                case CVolColision.FormaVolumen.FORMAVOL_CILINDRICO:
                    dentro = PuntoDentroVolColision_Cilindrico((CVolColisionCilindro) pVehiculo.GetVolColision(), pPunto, pVehiculo);
                break;
            }
        }

        return dentro;
    }

    /// <summary>
    /// Looks only at entities registered in pSector, tests just those that are vehicles, and stops
    /// at the first hit.
    /// </summary>
    public static bool UTV_PuntoDentroDeAlgunVehiculo(TVector3 pPunto, TSector pSector) {
        bool dentro = false;
        if (pSector != null && pSector.m_pEntesEsquivables != null) {
            TAlgoEsquivable ente;
            TAlgoEsquivable[] elementos = pSector.m_pEntesEsquivables.m_paElementos;
            int cuenta = pSector.m_pEntesEsquivables.Cuenta();
            for (int i = 0; i < cuenta && !dentro; i++) {
                ente = elementos[i];
                if (ente.EsUnBicho() && ente.GetBicho().GetTipoBicho() == TipoBicho.TPB_VEHICULO) {
                    dentro = UTV_PuntoDentroDeVehiculo(pPunto, ente.GetBicho());
                }
            }
        }

        return dentro;
    }

    /// <summary>
    /// Inside when Dist2Vector from the CBicho's position is at most the radius squared; a radius
    /// of 2 accepts squared distances up to 4.
    /// </summary>
    private static bool PuntoDentroVolColision_Cilindrico(CVolColisionCilindro pVolCol, TVector3 pPos, CBicho pBicho) {
        bool dentro = false;
        if (pVolCol != null) {
            float radio2 = pVolCol.GetRadio() * pVolCol.GetRadio();
            dentro = GlobalMembers.Dist2Vector(pPos, pBicho.GetPos()) <= radio2;
        }

        return dentro;
    }

    /// <summary>
    /// Negating the sine rotates the offset by minus the CBicho's angle, the same transform as
    /// UTV_Mundo2Local, so the point can be tested against the polygon in the vehicle's own axes.
    /// </summary>
    private static bool PuntoDentroVolColision_Poligonal(CVolColisionPoligonal pVolCol, TVector3 pPos, CBicho pBicho) {
        bool dentro = false;
        if (pVolCol != null) {
            TVector2 relativa = new TVector2(pPos.x - pBicho.GetPos().x, pPos.y - pBicho.GetPos().y);
            pBicho.GetAngulo().SinCos(out float seno, out float coseno);

            seno = -seno;

            TVector2 local = new TVector2(relativa.x * coseno - relativa.y * seno, relativa.x * seno + relativa.y * coseno);
            dentro = pVolCol.GetPoly().IsInside(local);
        }

        return dentro;
    }
}
