/*
 * Extends the mission world with grapple placement, ladder accesses, a grid walk that gathers
 * creatures near a line, scenario and map lookups, explosion detectors, lamps and light foci,
 * lighting queries, door zones, sector doors and bombs. The grapple methods first find a standing
 * point: they project a position onto the wall segment, move it away from the wall's ends, and let
 * the wall or a helper turn it into a position and sector. They then check preconditions and send
 * the grapple a repositioning message followed by a message carrying the acting character. Most
 * other methods guard on IsOk, null arguments or a missing manager and then forward to a manager
 * field, returning a neutral value (null, false, 0, -1 or 1) on failure. The loops over detectors,
 * lamps, foci and sector doors share iterator fields that are Set at the start and ended before
 * returning, so each such loop must finish before another loop on the same field begins.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static GlobalMembers;

/// <summary>
/// Class <c>CMundo</c> models the world of the mission
/// </summary>
public partial class CMundo
{
    /// <summary>
    /// Method <c>CalculaPuntoAccesoParaColgarGancho</c> Computes the access
    /// position, sector and angle for hanging the grapple on a wall
    /// </summary>
    /// <param name="pPared"> wall where the grapple is hung</param>
    /// <param name="pPosPared"> position on the wall</param>
    /// <param name="pDestPos"> resulting access position</param>
    /// <param name="ppDestSector"> resulting access sector</param>
    /// <param name="pDestAngulo"> resulting facing angle</param>
    /// <returns> 0 if the method has been called successfully, 1 otherwise. </returns>

    public int CalculaPuntoAccesoParaColgarGancho(TPared pPared, TVector3 pPosPared, ref TVector3 pDestPos,
                                                  ref TSector ppDestSector, ref TAngulo pDestAngulo)
    {
        // Starts as failure (1) and becomes 0 only once a non-null sector has been obtained
        // further down.
        int errCalcPuntoAccesoParaColgarGancho = 1;
        TVector2 v2PuntoAux = default(TVector2);
        TVector2 v2DirPared = default(TVector2);
        // A null wall yields a null twin, so the guard below fails before pPared is dereferenced.
        TPared pParedGemela = ((pPared == null) ? null : pPared.GetGemela());
        float fdisplcmentvertex;
        bool lessThan2InitialVertex = false;
        bool lessThan2FinalVertex = false;
        TVector2 VecParedNormalizada = default(TVector2);
        TVector2 auxVec2 = default(TVector2);
        // The wall must report that the grapple can hang at this position; if not, the method
        // returns 1 and leaves every output untouched.
        if (IsOk() && pParedGemela != null && pPared.PuedeColgarGancho(pPosPared, true))
        {
            TVector2 Pos = new TVector2(pPosPared.x, pPosPared.y);
            TVector2 VecPerpPared = new TVector2(-pPared.VecPared.y, pPared.VecPared.x);
            // Projects the 2D part of the position onto the wall segment and writes the foot of
            // the projection into v2PuntoAux; the height is ignored.
            UtilGeometry.GEOM_CalcProyeccionPuntoSobreSegmento(Pos, pPared.GetCoordInicial(), pPared.GetCoordFinal(), ref v2PuntoAux, 0f);
            // Compares squared distances with 36, which means "closer than 6 units" to each end
            // without taking a square root.
            lessThan2InitialVertex = Dist2Vector(v2PuntoAux, pPared.GetCoordInicial()) < 6f * 6f;
            lessThan2FinalVertex = Dist2Vector(v2PuntoAux, pPared.GetCoordFinal()) < 6f * 6f;
            // Near both ends means the wall is short, so the midpoint is used. For ends (0,0) and
            // (10,0) with a projection at (5,0), both squared distances are 25 < 36 and the point
            // stays at (5,0).
            if (lessThan2InitialVertex & lessThan2FinalVertex)
            {
                AddVector(ref v2PuntoAux, pPared.GetCoordInicial(), pPared.GetCoordFinal());
                ScaleVector(ref v2PuntoAux, v2PuntoAux, 0.5f);
            }
            else if (lessThan2InitialVertex || lessThan2FinalVertex)
            {
                // Only one end is near: the point is moved to 6 units inside the wall from that
                // end. For a wall (0,0)-(20,0) and a projection at (2,0), the unit direction is
                // (1,0), the start is near, and the point becomes (0,0)+(6,0)=(6,0).
                SubVector(ref v2DirPared, pPared.GetCoordFinal(), pPared.GetCoordInicial());
                NormalizeVector(ref v2DirPared);
                if (lessThan2InitialVertex)
                {
                    v2PuntoAux = pPared.GetCoordInicial();
                    fdisplcmentvertex = 6f;
                }
                else
                {
                    v2PuntoAux = pPared.GetCoordFinal();
                    // A negative displacement moves from the final end back toward the start: on
                    // the same wall a projection at (19,0) becomes (20,0)-(6,0)=(14,0).
                    fdisplcmentvertex = -6f;
                }

                ScaleVector(ref v2DirPared, v2DirPared, fdisplcmentvertex);
                AddVector(ref v2PuntoAux, v2PuntoAux, v2DirPared);
            }

            // Hands the chosen wall point and a distance of 12 to the helper, which writes the
            // resulting 3D standing position into pDestPos.
            DefsMotores.SeparaParedSinSalirseDelSector(pPared, v2PuntoAux, 12f, ref pDestPos);
            // The access sector is the wall's own sector; it decides success, so a wall with no
            // sector returns 1 even though pDestPos has already been written.
            ppDestSector = pPared.GetSector();
            if (ppDestSector != null)
            {
                errCalcPuntoAccesoParaColgarGancho = 0;
            }

            if (errCalcPuntoAccesoParaColgarGancho == 0)
            {
                // The facing is the wall vector rotated by (dy, -dx). For a wall from (0,0) to
                // (10,0) that gives (0,-10); the unhooking variant uses the opposite
                // perpendicular, (0,10).
                SubVector(ref VecParedNormalizada, pPared.GetCoordFinal(), pPared.GetCoordInicial());
                auxVec2.x = VecParedNormalizada.y;
                auxVec2.y = 0f - VecParedNormalizada.x;
                pDestAngulo.SetFromVector(auxVec2.x, auxVec2.y);
            }
        }

        return errCalcPuntoAccesoParaColgarGancho;
    }


    /// <summary>
    /// Same as the full overload, but the computed facing angle goes into a local and is discarded.
    /// </summary>
    public int CalculaPuntoAccesoParaColgarGancho(TPared pPared, TVector3 pPosPared, ref TVector3 pDestPos,
                                                  ref TSector ppDestSector)
    {
        TAngulo pDestAngulo = default(TAngulo);
        return CalculaPuntoAccesoParaColgarGancho(pPared, pPosPared, ref pDestPos, ref ppDestSector, ref pDestAngulo);
    }
    /// <summary>
    /// Method <c>CalculaPuntoAccesoParaDescolgarGancho</c> Computes the access
    /// position, sector and angle for unrolling the grapple from a wall
    /// </summary>
    /// <param name="pPared"> wall where the grapple is hung</param>
    /// <param name="pPosPared"> position on the wall</param>
    /// <param name="pDestPos"> resulting access position</param>
    /// <param name="ppDestSector"> resulting access sector</param>
    /// <param name="pDestAngulo"> resulting facing angle</param>
    /// <returns> 0 if the method has been called successfully, 1 otherwise. </returns>

    public int CalculaPuntoAccesoParaDescolgarGancho(TPared pPared, TVector3 pPosPared, ref TVector3 pDestPos,
                                                     ref TSector ppDestSector, ref TAngulo pDestAngulo)
    {
        // Success is reported only when the wall gives back a non-null sector.
        int errCalcPuntoAccesoParaDescolgarGancho = 1;
        TVector2 v2PuntoAux = default(TVector2);
        TVector2 v2Aux = default(TVector2);
        TPared pParedGemela = ((pPared == null) ? null : pPared.GetGemela());
        float fdisplcmentvertex;
        bool lessThan2InitialVertex = false;
        bool lessThan2FinalVertex = false;
        TVector2 VecParedNormalizada = default(TVector2);
        TVector2 auxVec2 = default(TVector2);
        // Unlike the hanging variant, there is no PuedeColgarGancho check, so any wall with a twin
        // qualifies.
        if (IsOk() && pParedGemela != null)
        {
            // Same projection and 6-unit end test as the hanging variant, but a point near an end
            // is moved only 0.1 units inside the wall, not 6.
            UtilGeometry.GEOM_CalcProyeccionPuntoSobreSegmento(new TVector2(pPosPared.x, pPosPared.y), pPared.GetCoordInicial(), pPared.GetCoordFinal(), ref v2PuntoAux, 0f);
            lessThan2InitialVertex = Dist2Vector(v2PuntoAux, pPared.GetCoordInicial()) < 6f * 6f;
            lessThan2FinalVertex = Dist2Vector(v2PuntoAux, pPared.GetCoordFinal()) < 6f * 6f;
            if (lessThan2InitialVertex & lessThan2FinalVertex)
            {
                // Both ends within 6 units: use the wall's midpoint.
                AddVector(ref v2PuntoAux, pPared.GetCoordInicial(), pPared.GetCoordFinal());
                ScaleVector(ref v2PuntoAux, v2PuntoAux, 0.5f);
            }
            else if (lessThan2InitialVertex || lessThan2FinalVertex)
            {
                SubVector(ref v2Aux, pPared.GetCoordFinal(), pPared.GetCoordInicial());
                NormalizeVector(ref v2Aux);
                if (lessThan2InitialVertex)
                {
                    // Near the start end: step 0.1 units toward the final end, e.g. on
                    // (0,0)-(20,0) the point becomes (0.1,0).
                    v2PuntoAux = pPared.GetCoordInicial();
                    fdisplcmentvertex = 0.1F;
                }
                else
                {
                    v2PuntoAux = pPared.GetCoordFinal();
                    fdisplcmentvertex = -0.1F;
                }

                ScaleVector(ref v2Aux, v2Aux, fdisplcmentvertex);
                AddVector(ref v2PuntoAux, v2PuntoAux, v2Aux);
            }
            else
            {
                SubVector(ref v2Aux, pPared.GetCoordFinal(), pPared.GetCoordInicial());
                MapaDefs.HallaNormal(ref v2Aux, v2Aux);
                NormalizeVector(ref v2Aux);
            }
     
            // The wall turns the adjusted point, placed at height 0, into the unrolling position
            // and sector; those two outputs are written by the wall itself.
            pPared.CalcPuntoParaDesenrollarGancho(new TVector3(v2PuntoAux.x, v2PuntoAux.y, 0f), ref pDestPos,
                                                  ref ppDestSector);
            if (ppDestSector != null)
            {
                errCalcPuntoAccesoParaDescolgarGancho = 0;
            }

            if (errCalcPuntoAccesoParaDescolgarGancho == 0)
            {
                SubVector(ref VecParedNormalizada, pPared.GetCoordFinal(), pPared.GetCoordInicial());
                // The perpendicular (-dy, dx) points to the opposite side from the one used when
                // hanging, so the character faces the other way.
                auxVec2.x = 0f - VecParedNormalizada.y;
                auxVec2.y = VecParedNormalizada.x;
                pDestAngulo.SetFromVector(auxVec2.x, auxVec2.y);
            }
        }

        return errCalcPuntoAccesoParaDescolgarGancho;
    }


    /// <summary>
    /// Convenience overload that drops the facing angle.
    /// </summary>
    public int CalculaPuntoAccesoParaDescolgarGancho(TPared pPared, TVector3 pPosPared, ref TVector3 pDestPos,
                                                     ref TSector ppDestSector)
    {
        TAngulo pDestAngulo = default(TAngulo);
        return CalculaPuntoAccesoParaDescolgarGancho(pPared, pPosPared, ref pDestPos, ref ppDestSector, ref pDestAngulo);
    }
    /// <summary>
    /// Method <c>CalculaPuntoAccesoParaRecogerGancho</c> Computes the 
    /// position for picking up a hung grapple
    /// </summary>
    /// <param name="pGancho"> the grapple to be picked up</param>
    /// <param name="pDestPos"> resulting access position</param>
    /// <param name="ppDestSector"> resulting access sector</param>
    /// <param name="pDestAngulo"> resulting facing angle</param>
    /// <returns> 0 if the method has been called successfully, 1 otherwise. </returns>

    public int CalculaPuntoAccesoParaRecogerGancho(CBicho pGancho, ref TVector3 pDestPos, ref TSector ppDestSector,
                                                   ref TAngulo pDestAngulo)
    {
        // Picking up succeeds only for a grapple that is hung on a wall, a fence or a window and
        // that nobody is currently using.
        int errCalcPuntoAccesoParaRecogerGancho = 1;
        if (pGancho != null)
        {
            // The explicit cast throws if the special info is some other type; a null info stays
            // null and is rejected below.
            TInfoGancho pInfoEspecial = (TInfoGancho)pGancho.GetInfoEspecial();
            if (pInfoEspecial != null && (pInfoEspecial.EstaColgado() || pInfoEspecial.EstaColgadoAValla() ||
                                          pInfoEspecial.EstaColgadoAVentana()) && !pInfoEspecial.HayAlguienEnElGancho())
            {
                // Position and sector come from the grapple's stored upper point, and the facing
                // is copied from the grapple's own angle.
                pDestPos = pInfoEspecial.GetPuntoAlto();
                ppDestSector = pInfoEspecial.GetSectorAlto();
                pDestAngulo.Set(pGancho.GetAngulo());
                errCalcPuntoAccesoParaRecogerGancho = 0;
            }
        }

        return errCalcPuntoAccesoParaRecogerGancho;
    }
    /// <summary>
    /// Method <c>CuelgaGanchoPorPared</c> Hangs the grapple on a wall
    /// </summary>
    /// <param name="pPared"> wall where the grapple is hung</param>
    /// <param name="pBicho"> character hanging the grapple</param>
    /// <param name="pGancho"> the grapple to be hanged</param>
    /// <param name="PosDescolgar"> position on the wall</param>
    /// <returns> 0 if the method has been called successfully, 1 otherwise. </returns>

    public int CuelgaGanchoPorPared(TPared pPared, CBicho pBicho, CBicho pGancho, TVector3 PosDescolgar)
    {
        // Filled only after every check passes; the grapple receives the twin wall, not the wall
        // passed in.
        TReposicionadoGancho repGancho = new TReposicionadoGancho();
        int error = 1;
        TPared pParedGemela = ((pPared == null) ? null : pPared.GetGemela());
        // Requires all three objects, a twin wall, a position the wall accepts and an object that
        // really is a grapple; any failure returns 1 and sends nothing.
        if (pPared != null && pBicho != null && pGancho != null && pParedGemela != null &&
            pPared.PuedeColgarGancho(PosDescolgar, true) && pGancho.GetTipoBicho() == TipoBicho.TPB_GANCHO)
        {
            repGancho.pPared = pParedGemela;
            repGancho.v3PosEnPared = PosDescolgar;
            // The repositioning message is sent before the action message, so the grapple is
            // placed on the wall before it acts on the character.
            pGancho.RecibeMensaje(68, repGancho);
            pGancho.RecibeMensaje(71, pBicho);
            error = 0;
        }

        return error;
    }
    /// <summary>
    /// Method <c>DescuelgaGanchoPorPared</c> Is the inverse 
    /// function of CuelgaGanchoPorPared
    /// </summary>
    /// <param name="pPared"> wall where the grapple is hung</param>
    /// <param name="pBicho"> character using the grapple</param>
    /// <param name="pGancho"> the grapple to be used</param>
    /// <param name="PosDescolgar"> position on the wall</param>
    /// <returns> 0 if the method has been called successfully, 1 otherwise. </returns>

    public int DescuelgaGanchoPorPared(TPared pPared, CBicho pBicho, CBicho pGancho, TVector3 PosDescolgar)
    {
        // Same checks and repositioning as CuelgaGanchoPorPared; only the second message id
        // differs (72 instead of 71).
        TReposicionadoGancho repGancho = new TReposicionadoGancho();
        int error = 1;
        TPared pParedGemela = ((pPared == null) ? null : pPared.GetGemela());
        if (pPared != null && pBicho != null && pGancho != null && pParedGemela != null && pPared.PuedeColgarGancho(PosDescolgar, true) && pGancho.GetTipoBicho() == TipoBicho.TPB_GANCHO)
        {
            repGancho.pPared = pParedGemela;
            repGancho.v3PosEnPared = PosDescolgar;
            pGancho.RecibeMensaje(68, repGancho);
            pGancho.RecibeMensaje(72, pBicho);
            error = 0;
        }

        return error;
    }
    /// <summary>
    /// Method <c>DescualgaGanchoDePared</c> Unhooks a grapple hung on a wall
    /// </summary>
    /// <param name="pGancho"> the grapple to be unhooked</param>
    /// <param name="pBicho"> character unhooking the grapple</param>

    public int DescualgaGanchoDePared(CBicho pGancho, CBicho pBicho)
    {
        // Only a wall-hung grapple (EstaColgado) with nobody on it can be unhooked here; a null
        // grapple leaves TInf null and fails the guard.
        int error = 1;
        TInfoGancho TInf = pGancho != null ? (TInfoGancho)pGancho.GetInfoEspecial() : null;
        if (pGancho != null && pBicho != null && pGancho.GetTipoBicho() == TipoBicho.TPB_GANCHO && TInf != null &&
            TInf.EstaColgado() && !TInf.HayAlguienEnElGancho())
        {
            // A single message carries the character; no repositioning is needed because the
            // grapple is already placed.
            pGancho.RecibeMensaje(70, pBicho);
            error = 0;
        }

        return error;
    }
    /// <summary>
    /// Method <c>CuelgaGanchoPorVentana</c> Hangs the grapple on a window
    /// </summary>
    /// <param name="pBicho"> character hanging the grapple</param>
    /// <param name="pVentana"> the window where the grapple is hung</param>
    /// <param name="pGancho"> the grapple to be hanged</param>
    /// <returns> 0 if the method has been called successfully, 1 otherwise. </returns>

    public int CuelgaGanchoPorVentana(CBicho pBicho, CBicho pVentana, CBicho pGancho)
    {
        // The window is handed to the grapple through the repositioning struct, and the window's
        // own info must allow hanging.
        TReposicionadoGanchoEnVentana repGancho = new TReposicionadoGanchoEnVentana();
        TInfoVentana TInfVent = pVentana != null ? (TInfoVentana)pVentana.GetInfoEspecial() : null;
        int error = 1;
        // A non-window object with special info of another type makes the cast above throw; a null
        // window gives a null info and returns 1.
        if (pBicho != null && TInfVent != null && TInfVent.PuedeColgarGancho() && pGancho != null &&
            pGancho.GetTipoBicho() == TipoBicho.TPB_GANCHO)
        {
            repGancho.pVentana = pVentana;
            pGancho.RecibeMensaje(69, repGancho);
            pGancho.RecibeMensaje(71, pBicho);
            error = 0;
        }

        return error;
    }
    /// <summary>
    /// Method <c>DescuelgaGanchoPorVentana</c> Is the inverse 
    /// function of CuelgaGanchoPorVentana
    /// </summary>
    /// <param name="pBicho"> character using the grapple</param>
    /// <param name="pVentana"> the window where the grapple is hung</param>
    /// <param name="pGancho"> the grapple to be used</param>
    /// <returns> 0 if the method has been called successfully, 1 otherwise. </returns>

    public int DescuelgaGanchoPorVentana(CBicho pBicho, CBicho pVentana, CBicho pGancho)
    {
        // Mirrors CuelgaGanchoPorVentana, but checks PuedeDescolgarGancho on the window and sends
        // message 72 as the action.
        TReposicionadoGanchoEnVentana repGancho = new TReposicionadoGanchoEnVentana();
        TInfoVentana TInfVent = pVentana != null ? (TInfoVentana)pVentana.GetInfoEspecial() : null;
        int error = 1;
        if (pBicho != null && TInfVent != null && TInfVent.PuedeDescolgarGancho() && pGancho != null &&
            pGancho.GetTipoBicho() == TipoBicho.TPB_GANCHO)
        {
            repGancho.pVentana = pVentana;
            pGancho.RecibeMensaje(69, repGancho);
            pGancho.RecibeMensaje(72, pBicho);
            error = 0;
        }

        return error;
    }
    /// <summary>
    /// Method <c>DescuelgaGanchoDeVentana</c> Unhooks a grapple hung on a window
    /// </summary>
    /// <param name="pBicho"> character unhooking the grapple</param>
    /// <param name="pVentana"> the window where the grapple is hung</param>
    /// <param name="pGancho"> the grapple to be unhooked</param>
    /// <returns> 0 if the method has been called successfully, 1 otherwise. </returns>

    public int DescuelgaGanchoDeVentana(CBicho pBicho, CBicho pVentana, CBicho pGancho)
    {
        // Same acceptance rule as DescualgaGanchoDePared: the grapple must be hung and unused.
        TInfoGancho TInf = pGancho != null ? (TInfoGancho)pGancho.GetInfoEspecial() : null;
        int error = 1;
        if (pGancho != null && pBicho != null && pGancho.GetTipoBicho() == TipoBicho.TPB_GANCHO && TInf != null &&
            TInf.EstaColgado() && !TInf.HayAlguienEnElGancho())
        {
            pGancho.RecibeMensaje(70, pBicho);
            error = 0;
        }

        return error;
    }
    /// <summary>
    /// Method <c>ActivaGancho</c> Activates a grapple
    /// </summary>
    /// <param name="pGancho"> the grapple to be activated</param>
    /// <returns> true if the grapple was associated with both walls, false otherwise. </returns>

    public bool ActivaGancho(CBicho pGancho)
    {
        // The result is true only if both the upper and the lower wall accept the association.
        TInfoGancho TInf = pGancho != null ? (TInfoGancho)pGancho.GetInfoEspecial() : null;
        bool error = false;
        if (TInf != null && TInf.GetParedSubida() != null && TInf.GetParedBajada() != null)
        {
            // The && short-circuits: if the upper wall refuses, the lower wall is never asked,
            // while any association the upper wall made remains in place.
            error = TInf.GetParedSubida().AsociaGancho(pGancho) && TInf.GetParedBajada().AsociaGancho(pGancho);
        }

        return error;
    }
    /// <summary>
    /// Method <c>DesactivaGancho</c> Desactivates a grapple
    /// </summary>
    /// <param name="pGancho"> the grapple to be deactivated</param>
    /// <returns> true if the grapple was released from both walls, false otherwise. </returns>

    public bool DesactivaGancho(CBicho pGancho)
    {
        // Reverse of ActivaGancho; the same short-circuit applies, so the lower wall is released
        // only when the upper release succeeds.
        TInfoGancho TInf = pGancho != null ? (TInfoGancho)pGancho.GetInfoEspecial() : null;
        bool error = false;
        if (TInf != null && TInf.GetParedSubida() != null && TInf.GetParedBajada() != null)
        {
            error = TInf.GetParedSubida().DesAsociaGancho() && TInf.GetParedBajada().DesAsociaGancho();
        }

        return error;
    }

    public bool ActivaGanchoEnMedioSector(CBicho pGancho)
    {
        return false;
    }

    public bool DesactivaGanchoEnMedioSector(CBicho pGancho)
    {
        return false;
    }


    /// <summary>
    /// Returns false without touching the ladder-access manager when the world is not ready or
    /// either argument is null; otherwise reports the manager's result.
    /// </summary>
    public bool ActivaAccesoEscala(TSector pSec, CBicho pAccesoEscala)
    {
        bool bActivado = false;
        if (IsOk() && pSec != null && pAccesoEscala != null)
        {
            bActivado = m_pGestorAccesosEscalas.Activa(pSec, pAccesoEscala);
        }

        return bActivado;
    }

    /// <summary>
    /// Symmetric to ActivaAccesoEscala and guarded in the same way.
    /// </summary>
    public bool DesactivaAccesoEscala(TSector pSec, CBicho pAccesoEscala)
    {
        bool bDesactivado = false;
        if (IsOk() && pSec != null && pAccesoEscala != null)
        {
            bDesactivado = m_pGestorAccesosEscalas.Desactiva(pSec, pAccesoEscala);
        }

        return bDesactivado;
    }

    /// <summary>
    /// Returns null when the world is not ready or the sector is null, so callers must check before
    /// iterating.
    /// </summary>
    public CLinkedListPtr<CBicho> GetListaAccesosEscalaSector(TSector pSec)
    {
        CLinkedListPtr<CBicho> pLista = null;
        if (IsOk() && pSec != null)
        {
            pLista = m_pGestorAccesosEscalas.GetListaAccesosEscala(pSec);
        }

        return pLista;
    }

    /// <summary>
    /// Walks the grid cells of the map's creature hash from the cell holding Pos0 toward the cell
    /// holding Pos1, using only x and y, and appends each creature found. The visited flag is set
    /// here and not cleared, so a creature already flagged before the call is skipped and none is
    /// added twice.
    /// </summary>
    public void GetListaBichosCercaDeLinea(TVector3 Pos0, TVector3 Pos1, uint m_uIdEscenario,
                                           CLinkedListPtr<CBicho> pLista)
    {
        CHashBicho pHash = GetMundoSectores().GetMapa(m_uIdEscenario).GetHashBichos();
        TVector3 vDir = default(TVector3);
        SubVector(ref vDir, Pos1, Pos0);
        TVector2 vDir2d = new TVector2(vDir.x, vDir.y);
        TVectorI2 Celda ;
        TVectorI2 CeldaDestino ;
        // Cell indices of both ends; the destination cell is used only to decide when the walk has
        // gone past it.
        Celda = pHash.GetIJCelda(Pos0.x, Pos0.y);
        CeldaDestino = pHash.GetIJCelda(Pos1.x, Pos1.y);
        // When the start lies outside the grid, the start cell is moved to where the line crosses
        // a grid edge. If no crossing is found, the method returns without adding anything.
        if (!pHash.CeldaValida(Celda))
        {
            TVector2 minCoord;
            minCoord = default(TVector2);
            TVector2 maxCoord;
            maxCoord = default(TVector2);
            minCoord.x = pHash.GetXCelda(0);
            minCoord.y = pHash.GetYCelda(0);
            // Using the dimension as the index gives the far edge of the grid rather than the
            // origin of the last cell.
            maxCoord.x = pHash.GetXCelda(pHash.GetDimX());
            maxCoord.y = pHash.GetYCelda(pHash.GetDimY());
            bool Recolocado = false;
            // Horizontal edges are tried only when the line has a y component, which also avoids
            // dividing by zero.
            if (vDir.y != 0.0F)
            {
                if (Pos0.y > maxCoord.y)
                {
                    // Intersects the line with the top edge. For Pos0=(5,120), Pos1=(5,20) and a
                    // grid spanning y from 0 to 100: vDir=(0,-100), X = 5 + (100-120)*0/(-100) =
                    // 5, so the walk starts in the cell at (5,99).
                    float X = Pos0.x + (maxCoord.y - Pos0.y) * vDir.x / vDir.y;
                    if (X >= minCoord.x && X < maxCoord.x)
                    {
                        // Stepping 1 unit inside the edge makes the lookup land in a cell that
                        // belongs to the grid.
                        Celda = pHash.GetIJCelda(X, maxCoord.y - 1.0F);
                        Recolocado = true;
                    }
                }
                else if (Pos0.y < minCoord.y)
                {
                    float X = Pos0.x + (minCoord.y - Pos0.y) * vDir.x / vDir.y;
                    if (X >= minCoord.x && X < maxCoord.x)
                    {
                        Celda = pHash.GetIJCelda(X, minCoord.y + 1.0F);
                        Recolocado = true;
                    }
                }

            }

            // Vertical edges are tested after the horizontal ones, so when both give a crossing,
            // the one on a left or right edge is the one kept.
            if (vDir.x != 0.0F)
            {
                if (Pos0.x > maxCoord.x)
                {
                    float Y = Pos0.y + (maxCoord.x - Pos0.x) * vDir.y / vDir.x;
                    if (Y >= minCoord.y && Y < maxCoord.y)
                    {
                        Celda = pHash.GetIJCelda(maxCoord.x - 1.0F, Y);
                        Recolocado = true;
                    }
                }
                else if (Pos0.x < minCoord.x)
                {
                    float Y = Pos0.y + (minCoord.x - Pos0.x) * vDir.y / vDir.x;
                    if (Y >= minCoord.y && Y < maxCoord.y)
                    {
                        Celda = pHash.GetIJCelda(minCoord.x + 1.0F, Y);
                        Recolocado = true;
                    }
                }

            }

            // The line never reaches the grid, so there is nothing to collect.
            if (!Recolocado)
            {
                return;
            }
        }
        bool finished = false;
        do
        {
            // Reads the backing array directly and limits the loop with Cuenta, so only the first
            // NumBichos slots are used.
            CDynamicSet<CBicho> bichosCelda = pHash.GetBichosCelda(Celda);
            CBicho[] pBicho = bichosCelda.m_paElementos;
            int NumBichos = bichosCelda.Cuenta();
            for (int iBicho = 0; iBicho < NumBichos; iBicho++)
            {
                CBicho Bicho = pBicho[iBicho];
                if (!Bicho.GetVisitado())
                {
                    Bicho.SetVisitado();
                    pLista.Inserta(Bicho);
                }
            }
            // Bounds of the current cell: its origin plus one grid size on each axis.
            TVector2 Coord = default(TVector2);
            Coord.x = pHash.GetXCelda(Celda.x);
            Coord.y = pHash.GetYCelda(Celda.y);
            TVector2 CoordFin = default(TVector2);
            CoordFin.x = Coord.x + pHash.GetTamanoRejilla();
            CoordFin.y = Coord.y + pHash.GetTamanoRejilla();
            TVector2 Pos0_2d = new TVector2(Pos0.x, Pos0.y);
            // Finds the side where the ray from Pos0 along vDir leaves the current cell and steps
            // to the neighbour on that side. The walk stops once the index on that axis moves past
            // the destination cell's index.
            switch (Intersecciones.GetLadoSalidaBox(Coord, CoordFin, Pos0_2d, vDir2d))
            {
                case TLadosBox.LADO_ARRIBA:
                    Celda.y--;
                    finished = Celda.y < CeldaDestino.y;
                    break;
                case TLadosBox.LADO_ABAJO:
                    Celda.y++;
                    finished = Celda.y > CeldaDestino.y;
                    break;
                case TLadosBox.LADO_IZQUIERDO:
                    Celda.x--;
                    finished = Celda.x < CeldaDestino.x;
                    break;
                case TLadosBox.LADO_DERECHO:
                    Celda.x++;
                    finished = Celda.x > CeldaDestino.x;
                    break;
                case TLadosBox.LADO_NINGUNO:
                    // No exit side: the cell is made invalid and the walk ends.
                    Celda.x = -1;
                    finished = true;
                    break;
            }
        } while (!finished && pHash.CeldaValida(Celda));
    }
    
    
    ////// Transfers
    public bool ActivaTransfer(CBicho pTransfer)
    {
        // Forwards straight to the transfer manager, which must exist.
        return m_pGestorTransfers.ActivaTransfer(pTransfer);
    }

    public bool DesactivaTransfer(CBicho pTransfer)
    {
        return m_pGestorTransfers.DesactivaTransfer(pTransfer);
    }

    /// <summary>
    /// Returns null instead of failing when the scenario manager has not been created.
    /// </summary>
    public CDescEscenario GetDescEscenario(int iEscenario)
    {
        if (m_pGestorEscenarios == null)
        {
            return null;
        }

        return m_pGestorEscenarios.GetDescEscenario(iEscenario);
    }

    /// <summary>
    /// Returns an empty string when the manager or the scenario description is missing.
    /// </summary>
    public string GetNameEscenarioMundoVisual(int iEscenario)
    {
        if (m_pGestorEscenarios != null)
        {
            CDescEscenario pDescEscenario = m_pGestorEscenarios.GetDescEscenario(iEscenario);
            if (pDescEscenario != null)
            {
                return pDescEscenario.GetNombre();
            }
        }

        return "";
    }

    /// <summary>
    /// Zero when the scenario manager is missing.
    /// </summary>
    public int GetNumEscenariosMundoVisual()
    {
        if (m_pGestorEscenarios == null)
        {
            return 0;
        }

        return m_pGestorEscenarios.GetNumEscenariosMundoVisual();
    }

    public CDescEscenario GetDescEscenarioByName(string pszName)
    {
        if (m_pGestorEscenarios == null)
        {
            return null;
        }

        return m_pGestorEscenarios.GetDescEscenarioByName(pszName);
    }

    /// <summary>
    /// -1 signals either a missing manager or, from the manager, an unknown name.
    /// </summary>
    public int GetIdEscenarioMundoVisualByName(string pszName)
    {
        if (m_pGestorEscenarios == null)
        {
            return -1;
        }

        return m_pGestorEscenarios.GetIdEscenarioMundoVisualByName(pszName);
    }

    /// <summary>
    /// -1 when there is no scenario manager to ask.
    /// </summary>
    public int GetDestinoBuceo(int iEscenarioActual)
    {
        if (m_pGestorEscenarios == null)
        {
            return -1;
        }

        return m_pGestorEscenarios.GetDestinoBuceo(iEscenarioActual);
    }

    public int GetDestinoSalidaBuceo(int iEscenarioActual)
    {
        if (m_pGestorEscenarios == null)
        {
            return -1;
        }

        return m_pGestorEscenarios.GetDestinoSalidaBuceo(iEscenarioActual);
    }

    /// <summary>
    /// Picks the dive destination for a sector. Each dive zone of the sector's scenario is tested,
    /// and because the loop never breaks, the last matching zone wins. If no zone matches, the
    /// scenario's default dive destination is used; the result stays -1 for a null sector or a
    /// missing manager.
    /// </summary>
    public int CalcEscenarioDestinoBuceo(TSector pSec)
    {
        int escenarioDestino = -1;
        if (pSec != null && m_pGestorEscenarios != null)
        {
            int iEscenarioActual = pSec.GetIndiceEscenario();
            int iNumZonasBuceo = m_pGestorEscenarios.ZB_GetNum(iEscenarioActual);
            for (int i = 0; i < iNumZonasBuceo; i++)
            {
                if (pSec.GetEstaEnZona((uint)m_pGestorEscenarios.ZB_GetZonaOrigen(iEscenarioActual, i)))
                {
                    escenarioDestino = m_pGestorEscenarios.ZB_GetEscenarioDestino(iEscenarioActual, i);
                }
            }

            if (escenarioDestino == -1)
            {
                escenarioDestino = GetDestinoBuceo(iEscenarioActual);
            }
        }

        return escenarioDestino;
    }

    public CMundoSectores GetMundoSectores()
    {
        return m_pMundoSectores;
    }

    /// <summary>
    /// The name is resolved to a scenario id first; an unknown name gives -1, which the cast turns
    /// into 4294967295 before it is passed to GetMapa.
    /// </summary>
    public CMapa GetMapaSectoresByName(string pszName)
    {
        CMapa res = null;
        if (m_pMundoSectores != null)
        {
            int id = GetIdEscenarioMundoVisualByName(pszName);
            res = m_pMundoSectores.GetMapa((uint)id);
        }

        return res;
    }

    public CMapa GetMapaSectoresById(int iId)
    {
        CMapa res = null;
        // The unsigned cast rejects negative ids along with ids that are too large: -1 becomes
        // 4294967295, which is never below the map count, so the result is null.
        if ((uint)iId < m_pMundoSectores.GetNumMapas())
        {
            res = m_pMundoSectores.GetMapa((uint)iId);
        }

        return res;
    }

    public CGestorEscenarios GetGestorEscenarios()
    {
        return m_pGestorEscenarios;
    }

    /// <summary>
    /// Sends each creature in the sector an impact message of the savage type. When
    /// bHacerDesaparecerCadaveres is set, it also stops the creature being drawn, clears its
    /// cursor, pick-up, visibility and use flags, and removes it from the world's lists.
    /// </summary>
    public void MataBichosEnSector(TSector pSec, bool bHacerDesaparecerCadaveres = false)
    {
        for (LinkedListNode<CBicho> node = m_Bichos.realList.First; node != null; node = node.Next)
        {
            CBicho bicho = node.Value;

            if (bicho.GetSector() == pSec)
            {
                CImpacto salvaje = new CImpacto();
                salvaje.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);

                TMsgImpacto data = new TMsgImpacto();
                data.pImpacto = salvaje;
                bicho.RecibeMensaje(5, data);//BMSG_IMPACTO
                if (bHacerDesaparecerCadaveres)
                {
                    bicho.GetAnimador().SetPintable(false);
                    bicho.GetFlagsCursor().ClearAll();
                    bicho.GetFlagsCogible().ClearAll();
                    bicho.GetFlagsVisibilidad().ClearAll();
                    bicho.GetFlagsUsable().ClearAll();
                    Globals.g_pMundo.SacaBichoDeListas(bicho, 511u, false);
                }
            }
        }
    }

    public void ConsideraSectorConAliados(TSector pSector)
    {
        // ORs the sector's four zone-mask blocks into the map's mask of zones with allies; the
        // mask only grows here and is never cleared.
        TMapaZonas pLista = pSector.GetMapa().GetpZonasConAliados();
        TMapaZonas pZonasSector = pSector.GetpZonas();
        pLista.Bloque[0] |= pZonasSector.Bloque[0];
        pLista.Bloque[1] |= pZonasSector.Bloque[1];
        pLista.Bloque[2] |= pZonasSector.Bloque[2];
        pLista.Bloque[3] |= pZonasSector.Bloque[3];
    }

    public void ConsideraSectorConAlemanes(TSector pSector)
    {
        // Same accumulation as ConsideraSectorConAliados, but into the map's mask of zones with
        // Germans.
        TMapaZonas pLista = pSector.GetMapa().GetpZonasConAlemanes();
        TMapaZonas pZonasSector = pSector.GetpZonas();
        pLista.Bloque[0] |= pZonasSector.Bloque[0];
        pLista.Bloque[1] |= pZonasSector.Bloque[1];
        pLista.Bloque[2] |= pZonasSector.Bloque[2];
        pLista.Bloque[3] |= pZonasSector.Bloque[3];
    }

    public CGestorReaccionAlemanes GetGestorReaccionAlemanes()
    {
        return m_pGestorReaccionAlemanes;
    }

    public CGestorGruposScript GetGestorGruposScript()
    {
        return m_pGestorGruposScript;
    }

    public CGestorDatosAnimacion GetGestorDatosAnimacion()
    {
        return m_pGestorDatosAnimacion;
    }

    /// <summary>
    /// The paintable scenarios must be computed first, because each creature and dummy below is
    /// updated only if its scenario is drawn this tick. After the creatures with an animator and
    /// the active dummies, the broken-wall manager (if there is one) and then the scenario manager
    /// run.
    /// </summary>
    public void BeforeDraw()
    {
        m_pGestorEscenarios.CalculaEscenariosPintablesEsteTick();
        for (LinkedListNode<CBicho> node = m_BichosConAnimador.realList.First; node != null; node = node.Next)
        {
            CBicho bicho = node.Value;
            if (bicho != null && m_pGestorEscenarios.GetDescEscenario(bicho.m_nEscenario).IsPintadoDuranteEsteTick())
            {
                bicho.BeforeDraw();
            }
        }

        for (LinkedListNode<CDummy> node = m_ListaDummysActivos.realList.First; node != null; node = node.Next)
        {
            CDummy dummy = node.Value;
            if (dummy != null && m_pGestorEscenarios.GetDescEscenario(dummy.GetEscenario()).IsPintadoDuranteEsteTick())
            {
                dummy.BeforeDraw();
            }
        }

        if (m_pGestorParedesRotas != null)
        {
            m_pGestorParedesRotas.BeforeDraw();
        }

        m_pGestorEscenarios.BeforeDraw();
    }

    public void AfterDraw()
    {
        // Only the scenario manager has work after drawing.
        m_pGestorEscenarios.AfterDraw();
    }
    /// <summary>
    /// Method <c>GetCreadorNombresAutomatico</c> Gets the automatic
    /// name creator of the world
    /// </summary>

    public CCreadorNombresAutomatico GetCreadorNombresAutomatico()
    {
        return m_pCreadorNombresAutomatico;
    }
    /// <summary>
    /// Method <c>GetZonasPerdidas</c> Get the lost zones of the world
    /// </summary>

    public CZonasPerdidas GetZonasPerdidas()
    {
        return m_pZonasPerdidasAlemanes;
    }


    /// <summary>
    /// Linear search by exact, case-sensitive token (strcmp equal to 0); it stops at the first
    /// match and returns null if none matches.
    /// </summary>
    public CDetectorExpl GetDetectorExplosionPorToken(string _pszToken)
    {
        CDetectorExpl pRes = null;
        m_DetectoresExplosion_Iter.Set(m_DetectoresExplosion, true);
        while (pRes == null && !m_DetectoresExplosion_Iter.IsAtEnd)
        {
            CDetectorExpl pDetector = (CDetectorExpl)m_DetectoresExplosion_Iter;
            if (Base.strcmp(_pszToken, pDetector.GetToken()) == 0)
            {
                pRes = pDetector;
            }

            m_DetectoresExplosion_Iter++;
        }

        m_DetectoresExplosion_Iter.End();
        return pRes;
    }

    /// <summary>
    /// Every registered detector is notified, in list order, with the same explosion data.
    /// </summary>
    public void NotificaExplosionADetectores(TDatosExplosion _pDatosExplosion)
    {
        m_DetectoresExplosion_Iter.Set(m_DetectoresExplosion, true);
        while (!m_DetectoresExplosion_Iter.IsAtEnd)
        {
            CDetectorExpl pDetector = (CDetectorExpl)m_DetectoresExplosion_Iter;
            pDetector.NotificaExplosion(_pDatosExplosion);
            m_DetectoresExplosion_Iter++;
        }

        m_DetectoresExplosion_Iter.End();
    }

    public int GetTonoHuellas()
    {
        return m_iTonoHuellas;
    }

    public bool GetPintarAliasPiesBichosEnOrilla()
    {
        return m_bPintarAliasPiesBichosEnOrilla;
    }

    public bool GetEsMisionInfiltracion()
    {
        return m_bEsMisionInfiltracion;
    }


    /// <summary>
    /// Same first-match token search as for explosion detectors, applied to the lamps.
    /// </summary>
    public CFarola GetFarolaPorToken(string _pszToken)
    {
        CFarola pRes = null;
        m_Farolas_Iter.Set(m_Farolas, true);
        while (pRes == null && !m_Farolas_Iter.IsAtEnd)
        {
            CFarola pFarola = (CFarola)m_Farolas_Iter;
            if (Base.strcmp(_pszToken, pFarola.GetToken()) == 0)
            {
                pRes = pFarola;
            }

            m_Farolas_Iter++;
        }

        m_Farolas_Iter.End();
        return pRes;
    }

    public CLinkedListPtr<CFarola> GetListaFarolas()
    {
        return m_Farolas;
    }

    /// <summary>
    /// The focus is initialized before it is added to the list, and the list then keeps the
    /// reference used by the lighting queries.
    /// </summary>
    public CFocoLogico CrearFoco(string pszNombre, bool bConFocoGrafico = true)
    {
        CFocoLogico pFoco = new CFocoLogico();
        pFoco.Init(pszNombre, bConFocoGrafico);
        m_Focos.Inserta(pFoco);
        return pFoco;
    }

    public CLinkedListPtr<CFocoLogico> GetListaFocos()
    {
        return m_Focos;
    }

    public void DestruirFoco(CFocoLogico pFoco)
    {
        // Takes the focus out of the list, so later lighting queries no longer consider it.
        m_Focos.Saca(pFoco);
        pFoco = null;
    }

    /// <summary>
    /// Unlike the detector and lamp lookups, this compares names without regard to case and walks
    /// the list nodes directly, without the shared iterator.
    /// </summary>
    public CFocoLogico GetFocoPorToken(string pszToken)
    {
        for (LinkedListNode<CFocoLogico> node = m_Focos.realList.First; node != null; node = node.Next)
        {
            CFocoLogico foco = node.Value;

            if (Base.EqualStringNoCase(pszToken, foco.GetNombre()))
            {
                return foco;
            }
        }

        return null;
    }

    /// <summary>
    /// Lighting depends on the ambient mode. In mode 1 a daytime scenario is lit, while a night
    /// scenario is lit only if some focus of the same scenario lights the point, and that first
    /// focus is returned. Modes 2 and 3 are always dark; any other mode, 0 included, is lit. ppFoco
    /// is reset to null so callers never see a stale focus.
    /// </summary>
    public bool EstaIluminadoElPunto(TVector3 vPos, int iEscenario, ref CFocoLogico ppFoco)
    {
        bool bIluminado = true;
        ppFoco = null;
        switch (m_DatosLuzAmbiente.iLuzAmbiente)
        {
            case 1:
                if (m_pGestorEscenarios.GetDescEscenario(iEscenario).EsNocturno())
                {
                    bIluminado = false;
                    m_Focos_Iter.Set(m_Focos, true);
                    // Stops at the first focus that lights the point, so ppFoco holds the earliest
                    // one in list order.
                    while (!m_Focos_Iter.IsAtEnd && !bIluminado)
                    {
                        CFocoLogico pFoco = (CFocoLogico)m_Focos_Iter;
                        if (iEscenario == pFoco.GetNumEscenario())
                        {
                            bIluminado = pFoco.EstaIluminandoElPunto(vPos);
                            if (bIluminado)
                            {
                                ppFoco = pFoco;
                            }
                        }

                        m_Focos_Iter++;
                    }

                    m_Focos_Iter.End();
                }

                break;
            case 2:
                bIluminado = false;
                break;
            case 3:
                bIluminado = false;
                break;
        }

        return bIluminado;
    }
    /// <summary>
    /// Method <c>EstaIluminadoElPunto</c> Checks whether a point in space
    /// is illuminated
    /// </summary>
    /// <param name="vPos"> the point in space to be studied</param>
    /// <param name="iEscenario"> the index of the scenario</param>
    /// <returns> true if the point is illuminated, false otherwise. </returns>

    public bool EstaIluminadoElPunto(TVector3 vPos, int iEscenario)
    {
        // Overload for callers that don't need to know which focus gives the light.
        CFocoLogico ppFoco = null;
        return EstaIluminadoElPunto(vPos, iEscenario, ref ppFoco);
    }
    /// <summary>
    /// Method <c>GetStatusIluminacion</c> Gets the value of the light
    /// and provide it to the parameter pStatusIlu
    /// </summary>
    /// <param name="vPos"> the point in space to be studied</param>
    /// <param name="iEscenario"> the index of the scenario</param>
    /// <param name="pStatusIlu"> the status of the light in the space</param>

    public void GetStatusIluminacion(TVector3 vPos, int iEscenario, TStatusIluminacion pStatusIlu)
    {
        // Shadow defaults come from the scenario; at night a focus may override them below.
        pStatusIlu.fAngSombra = m_pGestorEscenarios.GetDescEscenario(iEscenario).GetSombraAngulo();
        pStatusIlu.fElongSombra = m_pGestorEscenarios.GetDescEscenario(iEscenario).GetSombraElong();
        // In daytime scenarios the ambient mode alone decides: modes 0 and 1 are lit and
        // everything else is dark.
        if (!m_pGestorEscenarios.GetDescEscenario(iEscenario).EsNocturno())
        {
            switch (m_DatosLuzAmbiente.iLuzAmbiente)
            {
                case 0:
                case 1:
                    pStatusIlu.bIluminado = true;
                    break;
                case 2:
                case 3:
                default:
                    pStatusIlu.bIluminado = false;
                    break;
            }

            pStatusIlu.pFoco = null;
        }

        // At night the ambient mode is ignored and the point starts dark. The first focus of the
        // scenario that affects the shadow becomes pStatusIlu.pFoco; from then on each focus of
        // the scenario is tested for lighting until one lights the point. Foci before that first
        // shadow-affecting focus are never tested for light.
        if (m_pGestorEscenarios.GetDescEscenario(iEscenario).EsNocturno())
        {
            pStatusIlu.bIluminado = false;
            pStatusIlu.pFoco = null;
            m_Focos_Iter.Set(m_Focos, true);
            CFocoLogico pFocoAux = null;
            bool bFocoAuxAsignado = false;
            while (!m_Focos_Iter.IsAtEnd && !pStatusIlu.bIluminado)
            {
                pFocoAux = (CFocoLogico)m_Focos_Iter;
                if (iEscenario == pFocoAux.GetNumEscenario())
                {
                    if (!bFocoAuxAsignado && pFocoAux.EstaAfectandoSombra(vPos))
                    {
                        bFocoAuxAsignado = true;
                        pStatusIlu.pFoco = pFocoAux;
                    }

                    if (bFocoAuxAsignado)
                    {
                        // Example: with foci A (affects the shadow, doesn't light) and B (lights
                        // the point), A is stored as the focus, A tests dark, B tests lit and the
                        // loop stops with pFocoAux = B.
                        pStatusIlu.bIluminado = pFocoAux.EstaIluminandoElPunto(vPos);
                    }
                }

                m_Focos_Iter++;
            }

            m_Focos_Iter.End();
            if (pStatusIlu.bIluminado)
            {
                // When lit, the stored focus is replaced by the one that actually gives the light,
                // which is the last one examined.
                pStatusIlu.pFoco = pFocoAux;
            }

            if (pStatusIlu.pFoco != null)
            {
                // The chosen focus reshapes the shadow angle and elongation; bReducirZona is
                // passed true when the point ended up dark.
                bool bReducirZona = !pStatusIlu.bIluminado;
                pStatusIlu.pFoco.CalcAspectoSombra(vPos, ref pStatusIlu.fAngSombra, ref pStatusIlu.fElongSombra,
                                                   bReducirZona);
            }
        }
    }

    public int GetLuzAmbiente()
    {
        return m_DatosLuzAmbiente.iLuzAmbiente;
    }

    public TColor GetLuzAmbienteColorize()
    {
        return m_DatosLuzAmbiente.Color;
    }

    /// <summary>
    /// A night mission is exactly ambient mode 1; the other modes, 2 and 3 included, are not
    /// counted as night.
    /// </summary>
    public bool EsMisionNocturna()
    {
        return m_DatosLuzAmbiente.iLuzAmbiente == 1;
    }

    public CZonaPuerta CreaZonaPuerta(int _iEscenario, TVector3 _tPos, float _fRadio, float _fAltura)
    {
        CZonaPuerta res = new CZonaPuerta();
        // The new zone's id is the number of zones before insertion, so the first zone gets 0 and
        // the next 1.
        int iId = (int)m_ZonasPuerta.Cuenta();
        // Init returning 1 means failure; such a zone is not added and null is returned.
        if (res.Init(_iEscenario, _tPos, _fRadio, _fAltura, iId) != 1)
        {
            m_ZonasPuerta.InsUltimo(res);
        }
        else
        {
            res = null;
        }

        return res;
    }

    /// <summary>
    /// Linear search by id; returns null when no zone has that id.
    /// </summary>
    public CZonaPuerta GetZonaPuertaPorId(int _id)
    {
        for (LinkedListNode<CZonaPuerta> node = m_ZonasPuerta.realList.First; node != null; node = node.Next)
        {
            CZonaPuerta zona = node.Value;
            if (zona.GetId() == _id)
            {
                return zona;
            }
        }

        return null;
    }

    public CLinkedListPtr<CZonaPuerta> GetListaZonasPuerta()
    {
        return m_ZonasPuerta;
    }

    /// <summary>
    /// Empties each door zone's creature list.
    /// </summary>
    public void Run_ZonasPuerta()
    {
        for (LinkedListNode<CZonaPuerta> node = m_ZonasPuerta.realList.First; node != null; node = node.Next)
        {
            CZonaPuerta zona = node.Value;
            zona.BorraListaBichos();
        }
    }

    public int AddPuertaSector(CBicho pPuertaSector)
    {
        int err = 1;
        if (IsOk() && pPuertaSector != null)
        {
            uint iEscenario = (uint)pPuertaSector.m_nEscenario;
            // The creature's scenario number indexes the per-scenario door lists, so it must be a
            // valid index into m_paListasDePuertasSector.
            if (m_paListasDePuertasSector[(int)iEscenario].Inserta(pPuertaSector)) err = 0;
        }

        return err;
    }

    public int DelPuertaSector(CBicho pPuertaSector)
    {
        int err = 1;
        if (IsOk() && pPuertaSector != null)
        {
            uint iEscenario = (uint)pPuertaSector.m_nEscenario;
            bool encontrado = false;

            // Searches the creature's scenario list and deletes the first node holding this exact
            // object; the iterator moves on only while nothing has been found.
            m_bicho_Iter.Set(m_paListasDePuertasSector[(int)iEscenario], true);
            while (!encontrado && !m_bicho_Iter.IsAtEnd)
            {

                encontrado = ((CBicho)m_bicho_Iter) == pPuertaSector;
                if (encontrado) m_bicho_Iter.BorraAct();
                else m_bicho_Iter++;
            }

            m_bicho_Iter.End();
            // Returns 1 when the door was not in its scenario's list.
            if (encontrado) err = 0;
        }

        return err;
    }

    public CBicho GetPuertaSector(TSector pSector)
    {
        CBicho pRes = null;
        if (IsOk() && pSector != null)
        {
            // Only the list of the sector's scenario is searched, and the first door whose sector
            // matches is returned.
            m_bicho_Iter.Set(m_paListasDePuertasSector[pSector.GetIndiceEscenario()], true);
            while (pRes == null && !m_bicho_Iter.IsAtEnd)
            {
                CBicho pBichoAux = (CBicho)m_bicho_Iter;
                if (pBichoAux.GetSector() == pSector)
                {
                    pRes = pBichoAux;
                }

                m_bicho_Iter++;
            }

            m_bicho_Iter.End();
        }

        return pRes;
    }

    public CAutoTransfers.TATInfo GetAutoTransferInfo(TSector _psec)
    {
        // Forwards to the auto-transfer table for this sector.
        CAutoTransfers.TATInfo res = m_AutoTransfers.GetATInfo(_psec);
        return res;
    }

    public CLinkedListPtr<CAutoTransfers.TATInfo> GetListaAutoTransfers()
    {
        CLinkedListPtr<CAutoTransfers.TATInfo> lista = m_AutoTransfers.GetListaAutoTransfers();
        return lista;
    }

    public int MeteBombaEnLista(CBicho pBomba)
    {
        int err = 1;
        // A null bomb or one already in the list returns 1, and in that case MeteMinaEnMapa is not
        // called.
        if (pBomba != null && !m_ListaBombas.EstaInsertado(pBomba))
        {
            if (m_ListaBombas.Inserta(pBomba)) err = 0;

            // Called whenever the bomb was not already listed, even if the insertion just above
            // failed.
            MeteMinaEnMapa(pBomba);
        }

        return err;
    }
}
