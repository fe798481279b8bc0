/*
 * Computes one tentative movement step for a pedestrian motor into m_EstadoEstaticoDinamico, with
 * one routine per way of moving: steering toward m_Destino, stepping aside from colliding
 * pedestrians, precalculated and parabolic steps, sliding along a cable, several kinds of falling,
 * moving along walls, and moving by velocity or impulse alone. Most routines start from
 * m_pBicho.m_DescPos.Posicion, add a horizontal VecVel, and then ask the map to resolve or clip
 * the target through TraceLineMove, FindSectorCercano or FindSector3D. Where a sector results, the
 * floor height from GetAltura usually sets z. Several routines leave pSector null when the map
 * query gives no sector or the trace fails. The falling routines also carry vertical speed in
 * m_fVelZ across calls, lowering it by 3 on each call.
 */
using System;
using Unity.Mathematics;
using UnityEngine;
using c_ushort = System.UInt16;
using c_uint = System.UInt32;
using c_bool = System.Boolean;
using c_byte = System.Byte;
using c_sbyte = System.SByte;

public partial class CMotorPeaton : CMotor
{

    //Métodos:

    private void CalculaGotoVel(bool bTenerEnCuentaEsquivables = false)
    {
        // Raw direction from the current position to m_Destino, using only x and y.
        this.m_EstadoEstaticoDinamico.VecVel.x = this.m_Destino.x - this.m_pBicho.m_DescPos.Posicion.x;
        this.m_EstadoEstaticoDinamico.VecVel.y = this.m_Destino.y - this.m_pBicho.m_DescPos.Posicion.y;
        // Rescales the direction so its length is the desired speed. For example, an offset of
        // (3,4) and a desired speed of 10 give a factor of 10/5 = 2, so VecVel becomes (6,8).
        GlobalMembers.ScaleVector(ref this.m_EstadoEstaticoDinamico.VecVel, this.m_EstadoEstaticoDinamico.VecVel, this.GetVelDeseada() / GlobalMembers.ModVector(this.m_EstadoEstaticoDinamico.VecVel));

        // With inertia on, the new direction is blended with the previous velocity m_VecVelocidad
        // using factor 0.6, which smooths turns. Passing bTenerEnCuentaEsquivables skips the
        // blend.
        if (this.m_bInercias && !bTenerEnCuentaEsquivables)
        {
            GlobalMembers.LerpVector(ref this.m_EstadoEstaticoDinamico.VecVel, this.m_EstadoEstaticoDinamico.VecVel, this.m_VecVelocidad, 0.6f);
        }

        // VecVelMax is the velocity the pedestrian would have if it moved straight ahead along its
        // facing angle at the desired speed.
        TVector2 VecVelMax = default(TVector2);

        {
            float SinAng;
            float CosAng;

            this.m_pBicho.GetAngulo().SinCos(out SinAng, out CosAng);

            GlobalMembers.SetVector(ref VecVelMax, this.GetVelDeseada() * CosAng, this.GetVelDeseada() * SinAng);
        }

        {
            float fLambda = 0f;

            // Projects the facing velocity onto the line along VecVel; fLambda is the parameter
            // along VecVel. For example, VecVel (10,0) and a facing of 60° at speed 10 give
            // VecVelMax (5,8.66), so lambda = 50/100 = 0.5 and VecVel becomes (5,0). Moving toward
            // a target off to one side is therefore slowed until the pedestrian turns to face it.
            Geometry.geom2d_project_point_on_line(VecVelMax.x, VecVelMax.y, 0f, 0f, this.m_EstadoEstaticoDinamico.VecVel.x, this.m_EstadoEstaticoDinamico.VecVel.y, ref fLambda);

            // A non-positive lambda means the destination lies at or beyond 90° from the facing,
            // so the pedestrian does not move instead of stepping sideways or backward.
            if (fLambda > 0f)
                GlobalMembers.ScaleVector(ref this.m_EstadoEstaticoDinamico.VecVel, this.m_EstadoEstaticoDinamico.VecVel, fLambda);
            else
                GlobalMembers.SetVector(ref this.m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
        }

        // On a sloped sector the speed is rescaled to the length returned by LimitaVelRampas,
        // keeping the direction.
        if (!this.m_pBicho.GetSector().EsHorizontal())
        {
            float fModVecVelSquared = GlobalMembers.Mod2Vector(this.m_EstadoEstaticoDinamico.VecVel);

            // Skips the rescale when the projection zeroed the vector, so that the square root in
            // the divisor is never zero.
            if (fModVecVelSquared > 0f)
            {
                float fModMax = this.LimitaVelRampas(this.m_EstadoEstaticoDinamico.VecVel);

                GlobalMembers.ScaleVector(ref this.m_EstadoEstaticoDinamico.VecVel, this.m_EstadoEstaticoDinamico.VecVel, fModMax / math.sqrt(fModVecVelSquared));
            }
        }

        // Runs after the slope rescale and before the position is derived, so any change it makes
        // to VecVel shows up in the target position.
        this.RestringeVelocidad();

        // The target is the current position plus one step of VecVel; z is set later from the
        // floor.
        this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x + this.m_EstadoEstaticoDinamico.VecVel.x;
        this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y + this.m_EstadoEstaticoDinamico.VecVel.y;

        if (this.m_pBicho.GetSector() != null)
        {
            // The map trace starts in the current sector and writes back the sector reached and a
            // possibly clipped target position.
            this.m_pBicho.GetSector().GetMapa().TraceLineMove(this.m_pBicho.m_DescPos.Posicion, this.m_EstadoEstaticoDinamico.Posicion, this.m_pBicho.GetSector(), 10.0f, 10.0f, ref this.m_EstadoEstaticoDinamico.pSector, ref this.m_EstadoEstaticoDinamico.Posicion);
        }

        if (this.m_EstadoEstaticoDinamico.pSector != null)
        {
            // The height of the target is taken from the floor of whatever sector the trace
            // reported.
            this.m_EstadoEstaticoDinamico.Posicion.z = this.m_EstadoEstaticoDinamico.pSector.GetAltura(this.m_EstadoEstaticoDinamico.Posicion);
        }
    }

    private void CalculaGotoBuscador(bool bTenerEnCuentaEsquivables = false)
    {
        // Follows the same steps as CalculaGotoVel. The differences are that the facing velocity
        // here is scaled by the field m_fVelDeseada, and that the trace also watches for the one
        // wall m_pParedARebasar and reports through m_bParedRebasada whether it was crossed.
        this.m_EstadoEstaticoDinamico.VecVel.x = this.m_Destino.x - this.m_pBicho.m_DescPos.Posicion.x;
        this.m_EstadoEstaticoDinamico.VecVel.y = this.m_Destino.y - this.m_pBicho.m_DescPos.Posicion.y;

        GlobalMembers.ScaleVector(ref this.m_EstadoEstaticoDinamico.VecVel, this.m_EstadoEstaticoDinamico.VecVel, this.GetVelDeseada() / GlobalMembers.ModVector(this.m_EstadoEstaticoDinamico.VecVel));

        if (this.m_bInercias && !bTenerEnCuentaEsquivables)
        {
            GlobalMembers.LerpVector(ref this.m_EstadoEstaticoDinamico.VecVel, this.m_EstadoEstaticoDinamico.VecVel, this.m_VecVelocidad, 0.6f);
        }

        float SinFinal;
        float CosFinal;

        this.m_pBicho.GetAngulo().SinCos(out SinFinal, out CosFinal);

        // Turns the unit facing vector into the facing velocity; the projection below uses
        // (CosFinal, SinFinal) as its point.
        SinFinal *= this.m_fVelDeseada;
        CosFinal *= this.m_fVelDeseada;

        {
            float fLambda = 0f;

            Geometry.geom2d_project_point_on_line(CosFinal, SinFinal, 0f, 0f, this.m_EstadoEstaticoDinamico.VecVel.x, this.m_EstadoEstaticoDinamico.VecVel.y, ref fLambda);

            // As in CalculaGotoVel, a positive lambda keeps the part of the facing velocity that
            // lies along the desired direction, and any other value stops the pedestrian.
            if (fLambda > 0f)
                GlobalMembers.ScaleVector(ref this.m_EstadoEstaticoDinamico.VecVel, this.m_EstadoEstaticoDinamico.VecVel, fLambda);
            else
                this.m_EstadoEstaticoDinamico.VecVel = TVector2.Zero;
        }

        if (!this.m_pBicho.GetSector().EsHorizontal())
        {
            float fModVecVelSquared = GlobalMembers.Mod2Vector(this.m_EstadoEstaticoDinamico.VecVel);

            if (fModVecVelSquared > 0f)
            {
                float fModMax = this.LimitaVelRampas(this.m_EstadoEstaticoDinamico.VecVel);

                GlobalMembers.ScaleVector(ref this.m_EstadoEstaticoDinamico.VecVel, this.m_EstadoEstaticoDinamico.VecVel, fModMax / math.sqrt(fModVecVelSquared));
            }
        }

        this.RestringeVelocidad();

        this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x + this.m_EstadoEstaticoDinamico.VecVel.x;
        this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y + this.m_EstadoEstaticoDinamico.VecVel.y;

        // Cleared before the trace, so a true value afterwards can come only from this step's
        // trace.
        this.m_bParedRebasada = false;

        if (this.m_pBicho.GetSector() != null)
        {
            // Besides clipping the move and giving the resulting sector and position, this trace
            // variant receives m_pParedARebasar and may set m_bParedRebasada.
            this.m_pBicho.GetSector().GetMapa().TraceLineMoveBuscaParedConcreta(this.m_pBicho.m_DescPos.Posicion, this.m_EstadoEstaticoDinamico.Posicion, this.m_pBicho.GetSector(), 10.0f, 10.0f, this.m_pParedARebasar, ref this.m_bParedRebasada, ref this.m_EstadoEstaticoDinamico.pSector, ref this.m_EstadoEstaticoDinamico.Posicion);
        }

        this.m_EstadoEstaticoDinamico.Posicion.z = this.m_EstadoEstaticoDinamico.pSector.GetAltura(this.m_EstadoEstaticoDinamico.Posicion);
    }

    /// <summary>
    /// Pushes this pedestrian away from every qualifying pedestrian in its collision list, and
    /// turns it by at most one c_10_Ang step per call toward the average push direction.
    /// </summary>
    private void CalculaDesplazamientoApartandose()
    {
        bool bApartado = false;

        CMotor pMotorARebasar = null;

        if (this.GetColisionesPeatones().Cuenta() > 0)
        {
            // PosActual is a running position. Each qualifying pedestrian pushes it 1.6 units
            // further, so the pushes add up and later relative vectors are measured from the
            // position already pushed.
            TVector3 PosActual = this.m_pBicho.m_DescPos.Posicion;

            // Angle and angular velocity start as the current values, so they stay unchanged
            // unless the turn test below changes Ang.
            this.m_EstadoEstaticoDinamico.Ang.CopyFrom(this.m_pBicho.GetAngulo());

            this.m_EstadoEstaticoDinamico.VelAng.CopyFrom(this.m_VelAngActual);

            float fAnguloTotal = 0.0f;
            c_uint uNumPeatones = 0;

            CBicho[] paElementos = this.GetColisionesPeatones().m_paElementos;

            for (int i = 0, iCount = this.GetColisionesPeatones().Cuenta(); i < iCount; i++)
            {
                CBicho pPeaton = paElementos[i];

                // A pedestrian is only considered when its initial side type equals this
                // pedestrian's or equals 2.
                bool bConsiderarPeaton = (pPeaton.GetTipoBandoInicial() == 2u) || (pPeaton.GetTipoBandoInicial() == this.m_pBicho.GetTipoBandoInicial());

                CMotor pMotorPeaton = pPeaton.GetMotor();

                // Pedestrians with no motor are skipped, and so are those whose motor names this
                // pedestrian through GetNoEmpujarA.
                if ((bConsiderarPeaton) && (pMotorPeaton != null) && (pMotorPeaton.GetNoEmpujarA() != this.m_pBicho))
                {
                    CVolColision VecVolCol = pPeaton.GetVolColision();

                    pMotorARebasar = pMotorPeaton;

                    bApartado = true;

                    TVector2 VecRelPeaton = default(TVector2);

                    VecRelPeaton.x = pPeaton.m_DescPos.Posicion.x - PosActual.x;
                    VecRelPeaton.y = pPeaton.m_DescPos.Posicion.y - PosActual.y;

                    // When the two positions coincide in XY within a squared distance of 1e-6,
                    // there is no direction away from the other, so a pseudo-random angle is used
                    // instead.
                    if (GlobalMembers.Dist2VectorXY(pPeaton.m_DescPos.Posicion, this.m_pBicho.m_DescPos.Posicion) <= 0.000001f)
                    {
                        this.m_AngDeseado.Set(this.GetAnguloPseudoAleatorio());
                    }
                    else
                    {
                        // Negating the relative vector makes the desired angle point away from the
                        // other pedestrian.
                        this.m_AngDeseado.SetAtan2(-VecRelPeaton.y, -VecRelPeaton.x);
                    }

                    // VecRota is the other pedestrian's velocity rotated 90° counterclockwise, as
                    // (-y, x).
                    TVector2 VecRota;
                    VecRota.x = -pMotorARebasar.GetVecVel().y;
                    VecRota.y = pMotorARebasar.GetVecVel().x;

                    // The sign of the dot product tells which side of the other's path this
                    // pedestrian is on, and the push angle is turned c_10_Ang to that side.
                    if (GlobalMembers.DotProdVector(VecRota, VecRelPeaton) > 0.0f)
                    {
                        this.m_AngDeseado.SetSuma(this.m_AngDeseado, TAngulo.c_10_Ang);
                    }
                    else
                    {
                        this.m_AngDeseado.SetResta(this.m_AngDeseado, TAngulo.c_10_Ang);
                    }

                    float SinAng;
                    float CosAng;

                    this.m_AngDeseado.SinCos(out SinAng, out CosAng);

                    // Each push moves the running position 1.6 units along the adjusted push
                    // angle.
                    PosActual.x += CosAng * 1.6f;
                    PosActual.y += SinAng * 1.6f;

                    // Degrees are summed here so that their plain average can be taken after the
                    // loop.
                    fAnguloTotal += this.m_AngDeseado.GetGrados();
                    uNumPeatones++;
                }
            }

            if (bApartado)
            {
                {
                    // Vector from the pushed position back to the starting position.
                    TVector2 VecRelPosNewPos;
                    VecRelPosNewPos.x = this.m_pBicho.m_DescPos.Posicion.x - PosActual.x;
                    VecRelPosNewPos.y = this.m_pBicho.m_DescPos.Posicion.y - PosActual.y;

                    float fModVecRelPosNewPosSq = GlobalMembers.Mod2Vector(VecRelPosNewPos);

                    // When the squared push distance d² exceeds 3, the position is pulled back
                    // toward the start by 3/d² of the vector, which leaves a distance of d − 3/d.
                    // For example, two 1.6 pushes in the same direction give d = 3.2 and a factor
                    // of 3/10.24, leaving a distance of about 2.26. A single push (d² = 2.56) is
                    // left unchanged.
                    if (fModVecRelPosNewPosSq > 3f)
                    {
                        float fFactorMod = 3f / fModVecRelPosNewPosSq;

                        PosActual.x = PosActual.x + VecRelPosNewPos.x * fFactorMod;
                        PosActual.y = PosActual.y + VecRelPosNewPos.y * fFactorMod;
                    }
                }

                TAngulo AngGemelito = default(TAngulo);
                // uNumPeatones is at least 1 here, because bApartado is set only in the same
                // branch that increments it.
                AngGemelito.SetGrados(fAnguloTotal / uNumPeatones);

                TAngulo AngReal = default(TAngulo);
                AngReal.SetResta(AngGemelito, this.m_pBicho.GetAngulo());

                // The facing only changes when the average push angle differs from it by more than
                // c_10_Ang. In that case it turns exactly c_10_Ang toward the average, so large
                // differences take several calls to close.
                if (AngReal.GetDistancia(TAngulo.c_ZeroAng).EsMayorQue(TAngulo.c_10_Ang))
                {
                    if (AngReal.EsPositivo())
                    {
                        this.m_EstadoEstaticoDinamico.Ang.SetSuma(this.m_pBicho.GetAngulo(), TAngulo.c_10_Ang);
                    }
                    else
                    {
                        this.m_EstadoEstaticoDinamico.Ang.SetResta(this.m_pBicho.GetAngulo(), TAngulo.c_10_Ang);
                    }
                }

                this.m_EstadoEstaticoDinamico.Posicion = PosActual;

                {
                    TVector3 Posicion = default(TVector3);

                    // Only the sector and the success flag of this trace are kept, because the
                    // clipped point goes into the local Posicion. The stored position therefore
                    // remains PosActual. With no current sector, or when the trace fails, pSector
                    // is cleared.
                    if ((this.m_pBicho.GetSector() == null) || (!this.m_pBicho.GetSector().GetMapa().TraceLineMove(this.m_pBicho.m_DescPos.Posicion, this.m_EstadoEstaticoDinamico.Posicion, this.m_pBicho.GetSector(), 10.0f, 10.0f, ref this.m_EstadoEstaticoDinamico.pSector, ref Posicion)))
                    {
                        this.m_EstadoEstaticoDinamico.pSector = null;
                    }
                    else
                    {
                        this.m_EstadoEstaticoDinamico.Posicion.z = this.m_EstadoEstaticoDinamico.pSector.GetAltura(this.m_EstadoEstaticoDinamico.Posicion);
                    }
                }

                // Velocity is derived after the fact as the displacement actually stored. VecVel
                // is left untouched in both stay-in-place branches below.
                this.m_EstadoEstaticoDinamico.VecVel.x = this.m_EstadoEstaticoDinamico.Posicion.x - this.m_pBicho.m_DescPos.Posicion.x;
                this.m_EstadoEstaticoDinamico.VecVel.y = this.m_EstadoEstaticoDinamico.Posicion.y - this.m_pBicho.m_DescPos.Posicion.y;

                return;
            }

            // The list was not empty, but every entry was filtered out, so the pedestrian stays
            // where it is in its current sector.
            this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
            this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.m_DescPos.Posicion;
        }
        else
        {
            this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
            this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.m_DescPos.Posicion;
        }
    }

    private void CalculaDesplazamientoParabolico(uint uTicksAnim)
    {
        // The horizontal step comes from m_PasoPrecalculado, and the sector is found from the
        // current position and the target. z follows a parabola over the animation only when a
        // sector is found; otherwise z is not written.
        this.m_EstadoEstaticoDinamico.VecVel.x = this.m_PasoPrecalculado.x;
        this.m_EstadoEstaticoDinamico.VecVel.y = this.m_PasoPrecalculado.y;

        this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x + this.m_EstadoEstaticoDinamico.VecVel.x;
        this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y + this.m_EstadoEstaticoDinamico.VecVel.y;

        if (this.m_pBicho.GetSector() != null)
        {
            this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector().GetMapa().FindSectorCercano(this.m_pBicho.m_DescPos.Posicion, this.m_EstadoEstaticoDinamico.Posicion, this.m_pBicho.GetSector());
        }
        else
        {
            this.m_EstadoEstaticoDinamico.pSector = null;
        }

        if (this.m_EstadoEstaticoDinamico.pSector != null)
        {
            // The animation fraction is counted from the remaining timer. With uTicksAnim 10, a
            // timer of 10 gives 0.1 and a timer of 1 gives 1.0.
            float fFraccAnim = (float)(uTicksAnim - this.m_uTimerAnim + 1) / (float)uTicksAnim;

            // The target height is m_fZBaseSalto + f·(A·f + B), and m_fVelZ is the difference from
            // the current z. For example, with a base of 0, A = −40, B = 40 and f = 0.5, the
            // target is 0.5·(−20 + 40) = 10.
            this.m_fVelZ = this.m_fZBaseSalto - this.m_pBicho.m_DescPos.Posicion.z + fFraccAnim * (this.m_fAParabola * fFraccAnim + this.m_fBParabola);

            this.m_EstadoEstaticoDinamico.Posicion.z = this.m_pBicho.m_DescPos.Posicion.z + this.m_fVelZ;
        }
    }

    /// <summary>
    /// Same as the other overload, except that the fraction is counted from elapsed ticks instead
    /// of the timer.
    /// </summary>
    private void CalculaDesplazamientoParabolico(uint uTicksAnim, uint uTicksPasados)
    {
        this.m_EstadoEstaticoDinamico.VecVel.x = this.m_PasoPrecalculado.x;
        this.m_EstadoEstaticoDinamico.VecVel.y = this.m_PasoPrecalculado.y;

        this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x + this.m_EstadoEstaticoDinamico.VecVel.x;
        this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y + this.m_EstadoEstaticoDinamico.VecVel.y;

        if (this.m_pBicho.GetSector() != null)
        {
            this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector().GetMapa().FindSectorCercano(this.m_pBicho.m_DescPos.Posicion, this.m_EstadoEstaticoDinamico.Posicion, this.m_pBicho.GetSector());
        }
        else
        {
            this.m_EstadoEstaticoDinamico.pSector = null;
        }

        if (this.m_EstadoEstaticoDinamico.pSector != null)
        {
            // Zero elapsed ticks of 10 give 0.1. This matches the other overload whenever
            // m_uTimerAnim equals uTicksAnim minus uTicksPasados.
            float fFraccAnim = (float)(uTicksPasados + 1) / (float)uTicksAnim;

            this.m_fVelZ = this.m_fZBaseSalto - this.m_pBicho.m_DescPos.Posicion.z + fFraccAnim * (this.m_fAParabola * fFraccAnim + this.m_fBParabola);

            this.m_EstadoEstaticoDinamico.Posicion.z = this.m_pBicho.m_DescPos.Posicion.z + this.m_fVelZ;
        }
    }

    private void CalculaDesplazamientoPrecalculado()
    {
        // Takes a precalculated horizontal step with no clipping. The sector is found from the
        // current and target positions, and the height comes from that sector's floor.
        this.m_EstadoEstaticoDinamico.VecVel.x = this.m_PasoPrecalculado.x;
        this.m_EstadoEstaticoDinamico.VecVel.y = this.m_PasoPrecalculado.y;

        this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x + this.m_EstadoEstaticoDinamico.VecVel.x;
        this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y + this.m_EstadoEstaticoDinamico.VecVel.y;

        if (this.m_pBicho.GetSector() != null)
        {
            this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector().GetMapa().FindSectorCercano(this.m_pBicho.m_DescPos.Posicion, this.m_EstadoEstaticoDinamico.Posicion, this.m_pBicho.GetSector());

            this.m_EstadoEstaticoDinamico.Posicion.z = this.m_EstadoEstaticoDinamico.pSector.GetAltura(this.m_EstadoEstaticoDinamico.Posicion);
        }
        else
        {
            this.m_EstadoEstaticoDinamico.pSector = null;
        }
    }

    private void CalculaDesplazamientoPasandoCable()
    {
        // The target end of the cable is its start when reversing and its end otherwise.
        if (this.m_bPasaCableReverse)
        {
            this.m_EstadoEstaticoDinamico.VecVel.x = this.m_pCable.GetPosIni().x - this.m_pBicho.m_DescPos.Posicion.x;
            this.m_EstadoEstaticoDinamico.VecVel.y = this.m_pCable.GetPosIni().y - this.m_pBicho.m_DescPos.Posicion.y;
        }
        else
        {
            this.m_EstadoEstaticoDinamico.VecVel.x = this.m_pCable.GetPosFin().x - this.m_pBicho.m_DescPos.Posicion.x;
            this.m_EstadoEstaticoDinamico.VecVel.y = this.m_pCable.GetPosFin().y - this.m_pBicho.m_DescPos.Posicion.y;
        }

        // A non-zero offset becomes a fixed 2-unit step toward the target end. For example, a
        // target 5 units away along x gives a VecVel of (2,0). The else branch does not rewrite
        // Posicion, so the clamp below works on whatever it already held.
        if (GlobalMembers.Mod2Vector(this.m_EstadoEstaticoDinamico.VecVel) > 0.000001f)
        {
            GlobalMembers.NormalizeVector(ref this.m_EstadoEstaticoDinamico.VecVel);
            GlobalMembers.ScaleVector(ref this.m_EstadoEstaticoDinamico.VecVel, this.m_EstadoEstaticoDinamico.VecVel, 2.0f);

            this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x + this.m_EstadoEstaticoDinamico.VecVel.x;
            this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y + this.m_EstadoEstaticoDinamico.VecVel.y;
        }
        else
        {
            GlobalMembers.SetVector(ref this.m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
        }

        TVector2 VecCable = default(TVector2);

        VecCable.x = this.m_pCable.GetPosFin().x - this.m_pCable.GetPosIni().x;
        VecCable.y = this.m_pCable.GetPosFin().y - this.m_pCable.GetPosIni().y;

        float fLambda = 0.0f;

        // Projects the position onto the cable segment, where 0 is the start and 1 is the end. For
        // a cable from (0,0) to (10,0), a position of (11,0) gives lambda 1.1 and snaps to the
        // end. Positions inside the range are not moved onto the cable.
        Geometry.geom2d_project_point_on_line(this.m_EstadoEstaticoDinamico.Posicion.x, this.m_EstadoEstaticoDinamico.Posicion.y, this.m_pCable.GetPosIni().x, this.m_pCable.GetPosIni().y, VecCable.x, VecCable.y, ref fLambda);

        if (fLambda < 0.0f)
        {
            this.m_EstadoEstaticoDinamico.Posicion = this.m_pCable.GetPosIni();
            GlobalMembers.SetVector(ref this.m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
        }
        else if (fLambda > 1.0f)
        {
            this.m_EstadoEstaticoDinamico.Posicion = this.m_pCable.GetPosFin();
            GlobalMembers.SetVector(ref this.m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
        }

        // The height is set from the cable instead of from a sector floor.
        this.ActualizaZSegunCable(ref this.m_EstadoEstaticoDinamico.Posicion);

        this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector().GetMapa().FindSectorCercano(this.m_pBicho.m_DescPos.Posicion, this.m_EstadoEstaticoDinamico.Posicion, this.m_pBicho.GetSector());
        // The sector is searched in 3D from a point raised 50 above the position.
        this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector().GetMapa().FindSector3D(new TVector3(this.m_EstadoEstaticoDinamico.Posicion.x, this.m_EstadoEstaticoDinamico.Posicion.y, this.m_EstadoEstaticoDinamico.Posicion.z + 50.0f));
    }

    private void CalculaDesplazamientoCayendo()
    {
        // The previous horizontal velocity is scaled by FACTOR_INERCIA on each call while falling.
        this.m_EstadoEstaticoDinamico.VecVel.x = this.m_VecVelocidad.x * CMotorPeaton.FACTOR_INERCIA;
        this.m_EstadoEstaticoDinamico.VecVel.y = this.m_VecVelocidad.y * CMotorPeaton.FACTOR_INERCIA;
        this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x + this.m_EstadoEstaticoDinamico.VecVel.x;
        this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y + this.m_EstadoEstaticoDinamico.VecVel.y;
        // Vertical motion uses the m_fVelZ from before this call's update at the end of the
        // method.
        this.m_EstadoEstaticoDinamico.Posicion.z = this.m_pBicho.m_DescPos.Posicion.z + this.m_fVelZ;

        this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector().GetMapa().FindSector3D(this.m_EstadoEstaticoDinamico.Posicion);

        // The horizontal move is undone when there is no sector, when the sector is not walkable,
        // or when a landing sector is set and this is a different one. z still falls in these
        // cases, and VecVel keeps the damped value.
        if ((this.m_EstadoEstaticoDinamico.pSector == null) || (!this.m_EstadoEstaticoDinamico.pSector.EsTransitable()) || ((this.m_pSectorDondeCaigo != null) && (this.m_pSectorDondeCaigo != this.m_EstadoEstaticoDinamico.pSector)))
        {
            this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x;
            this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y;
            this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
        }
        // Each call lowers m_fVelZ by 3 after using it. Starting from 0, the drops per call are 0,
        // 3, 6, and so on, for cumulative drops of 0, 3 and 9.
        this.m_fVelZ += -3.0f;
    }


    private void CalculaDesplazamientoCayendoAtravesandoIntransitables()
    {
        // Unlike the normal fall, velocity is kept without damping and walkability is not checked.
        this.m_EstadoEstaticoDinamico.VecVel.x = this.m_VecVelocidad.x;
        this.m_EstadoEstaticoDinamico.VecVel.y = this.m_VecVelocidad.y;
        this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x + this.m_EstadoEstaticoDinamico.VecVel.x;
        this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y + this.m_EstadoEstaticoDinamico.VecVel.y;
        this.m_EstadoEstaticoDinamico.Posicion.z = this.m_pBicho.m_DescPos.Posicion.z + this.m_fVelZ;

        this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector().GetMapa().FindSector3D(this.m_EstadoEstaticoDinamico.Posicion);

        // Here the move is undone when there is no sector, or when a landing sector is set and the
        // new sector is that same one.
        if ((this.m_EstadoEstaticoDinamico.pSector == null) || ((this.m_pSectorDondeCaigo != null) && (this.m_pSectorDondeCaigo == this.m_EstadoEstaticoDinamico.pSector)))
        {
            this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x;
            this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y;
            this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
        }
        this.m_fVelZ += -3.0f;
    }

    private void CalculaDesplazamientoCayendoSafe()
    {
        // Reuses the VecVel already stored, and never undoes the move. The sector comes from
        // FindSectorCercano instead of a 3D lookup.
        this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x + this.m_EstadoEstaticoDinamico.VecVel.x;
        this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y + this.m_EstadoEstaticoDinamico.VecVel.y;
        this.m_EstadoEstaticoDinamico.Posicion.z = this.m_pBicho.m_DescPos.Posicion.z + this.m_fVelZ;
        this.m_fVelZ += -3.0f;

        this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector().GetMapa().FindSectorCercano(this.m_pBicho.m_DescPos.Posicion, this.m_EstadoEstaticoDinamico.Posicion, this.m_pBicho.GetSector());
    }

    private void CalculaDesplazamientoCayendo_DeFachada()
    {
        // Only phase 2 of the animation falls, and it falls straight down with no horizontal
        // motion. Every other phase holds the current position and sector, and leaves VecVel and
        // m_fVelZ untouched.
        if (this.m_uNumFaseAnimSaltarDesdeFachada == 2)
        {
            this.m_EstadoEstaticoDinamico.VecVel.x = 0;
            this.m_EstadoEstaticoDinamico.VecVel.y = 0;
            this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x;
            this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y;
            this.m_EstadoEstaticoDinamico.Posicion.z = this.m_pBicho.m_DescPos.Posicion.z + this.m_fVelZ;
            this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
            if ((this.m_EstadoEstaticoDinamico.pSector == null) || (!this.m_EstadoEstaticoDinamico.pSector.EsTransitable()))
            {
                this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x;
                this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y;
                this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
            }
            this.m_fVelZ += -3.0f;
        }
        else
        {
            this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.m_DescPos.Posicion;
            this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
        }
    }

    private void CalculaDesplazamientoMuriendo_EnFachada()
    {
        // Same handling as the facade fall, but keyed on the death animation's phase number.
        if (this.m_uNumFaseAnimMorirEnFachada == 2)
        {
            this.m_EstadoEstaticoDinamico.VecVel.x = 0;
            this.m_EstadoEstaticoDinamico.VecVel.y = 0;
            this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x;
            this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y;
            this.m_EstadoEstaticoDinamico.Posicion.z = this.m_pBicho.m_DescPos.Posicion.z + this.m_fVelZ;
            this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
            if ((this.m_EstadoEstaticoDinamico.pSector == null) || (!this.m_EstadoEstaticoDinamico.pSector.EsTransitable()))
            {
                this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x;
                this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y;
                this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
            }
            this.m_fVelZ += -3.0f;
        }
        else
        {
            this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.m_DescPos.Posicion;
            this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
        }
    }

    private void CalculaDesplazamientoSoloVelocidad()
    {
        // Uses whatever VecVel the caller stored, for example the impulse set by
        // CalculaDesplazamientoSoloImpulsos.
        this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x + this.m_EstadoEstaticoDinamico.VecVel.x;
        this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y + this.m_EstadoEstaticoDinamico.VecVel.y;

        // Cleared before the trace fills it by ref, so a failed trace cannot leave an older sector
        // behind. This trace overload returns no clipped position, so Posicion keeps the unclipped
        // target.
        this.m_EstadoEstaticoDinamico.pSector = null;
        if ((this.m_pBicho.GetSector() == null) || (!this.m_pBicho.GetSector().GetMapa().TraceLineMove(this.m_pBicho.m_DescPos.Posicion, this.m_EstadoEstaticoDinamico.Posicion, this.m_pBicho.GetSector(), 10.0f, 10.0f, ref this.m_EstadoEstaticoDinamico.pSector)))
        {
            this.m_EstadoEstaticoDinamico.pSector = null;
        }
        else
        {
            this.m_EstadoEstaticoDinamico.Posicion.z = this.m_EstadoEstaticoDinamico.pSector.GetAltura(this.m_EstadoEstaticoDinamico.Posicion);
        }
    }

    private void CalculaDesplazamientoSoloVelocidadVolando()
    {
        this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x + this.m_EstadoEstaticoDinamico.VecVel.x;
        this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y + this.m_EstadoEstaticoDinamico.VecVel.y;

        this.m_EstadoEstaticoDinamico.pSector = null;
        // The 3D trace both resolves the sector and clips Posicion.
        if ((this.m_pBicho.GetSector() == null) || (!this.m_pBicho.GetSector().GetMapa().TraceLineMove3D(this.m_pBicho.m_DescPos.Posicion, this.m_EstadoEstaticoDinamico.Posicion, this.m_pBicho.GetSector(), ref this.m_EstadoEstaticoDinamico.pSector, ref this.m_EstadoEstaticoDinamico.Posicion)))
        {
            this.m_EstadoEstaticoDinamico.pSector = null;
        }
        else
        {
            float fAltura = this.m_EstadoEstaticoDinamico.pSector.GetAltura(this.m_EstadoEstaticoDinamico.Posicion);

            // Gravity is applied before z moves, so the first call already drops by 3. Starting
            // from z = 20, a floor at 0 and m_fVelZ = 0, the heights are 17, 11, 2, and then the
            // floor.
            this.m_fVelZ += -3.0f;

            // z is always advanced by m_fVelZ inside the comparison. If the floor is at or above
            // the new z, z is snapped onto the floor.
            if (fAltura >= (this.m_EstadoEstaticoDinamico.Posicion.z += this.m_fVelZ))
            {
                this.m_EstadoEstaticoDinamico.Posicion.z = fAltura;
            }
        }
    }

    private void CalculaDesplazamientoSoloImpulsos()
    {
        // The impulse is stored as the velocity. States 6 and 7 use the 3D flying variant, and
        // every other state uses the floor-bound one.
        this.m_EstadoEstaticoDinamico.VecVel = this.m_Impulso;

        if (this.m_uEstado != 6u && this.m_uEstado != 7u)
        {
            this.CalculaDesplazamientoSoloVelocidad();
        }
        else
        {
            this.CalculaDesplazamientoSoloVelocidadVolando();
        }
    }

    private void CalculaDesplazamientoPegadoPared()
    {
        // Moves the point along walls, starting from the current wall point m_PosPegadoPared and
        // stepping by m_VecPared.
        TVector3 Posicion = this.m_PosPegadoPared;

        TSector pSector = this.m_pPared.pSector;

        TPared pPared = this.m_pPared;

        bool bParedEncontrada = false;
        // Starts true so that a wall point found on the first pass leads to the success branch.
        bool bCambioDeSector = true;

        Posicion.x += this.m_VecPared.x * 1f;
        Posicion.y += this.m_VecPared.y * 1f;

        do
        {
            // Solid walls are followed along their length. Non-solid walls are passed through to
            // the twin wall in the neighbouring sector.
            if (pPared.EsParedSolida())
            {
                float fLambda = 0f;

                // A lambda above 1 means the point ran past this wall's end, so the walk moves to
                // the next wall. A lambda below 0 means it ran before the start, so it moves to
                // the previous wall. A lambda within [0,1] snaps the point onto the wall.
                Geometry.geom2d_project_point_on_line(Posicion.x, Posicion.y, pPared.GetCoordInicial().x, pPared.GetCoordInicial().y, pPared.VecPared.x, pPared.VecPared.y, ref fLambda);
                if (fLambda > 1.0f)
                {
                    pPared = pPared.pSector.GetSiguientePared(pPared);
                    // Reaching the next wall stops the search only when not heading left, and
                    // reaching the previous wall only when heading left.
                    bParedEncontrada = !this.m_bPegadoParedHaciaIzquierda;

                    this.ActualizaVectoresPegadoPared(pPared);
                }
                else if (fLambda < 0.0f)
                {
                    pPared = pPared.pSector.GetAnteriorPared(pPared);
                    bParedEncontrada = this.m_bPegadoParedHaciaIzquierda;

                    this.ActualizaVectoresPegadoPared(pPared);
                }
                else
                {
                    Posicion.x = pPared.GetCoordInicial().x + fLambda * pPared.VecPared.x;
                    Posicion.y = pPared.GetCoordInicial().y + fLambda * pPared.VecPared.y;

                    bParedEncontrada = true;
                }
            }
            else
            {
                // Crosses to the twin wall, then steps to the next or previous wall in that sector
                // according to the left flag.
                pPared = pPared.GetGemela();
                if (this.m_bPegadoParedHaciaIzquierda)
                {
                    pPared = pPared.pSector.GetSiguientePared(pPared);
                }
                else
                {
                    pPared = pPared.pSector.GetAnteriorPared(pPared);
                }

                this.ActualizaVectoresPegadoPared(pPared);
            }

            if (!bParedEncontrada)
            {
                // The walk gives up when the new wall's other sector is the sector it started in.
                bCambioDeSector = !(pSector == pPared.pOtroSector);
            }

        } while (!bParedEncontrada && bCambioDeSector);

        if (bCambioDeSector)
        {
            this.m_pPared = pPared;
            this.ActualizaPosicionPegadoPared(Posicion, this.m_pPared);

            {
                // Once the walk succeeds, the desired facing follows the wall normal.
                this.m_AngDeseado.SetAtan2(this.m_VecNormalPared.y, this.m_VecNormalPared.x);
            }
            {
                TPared pParedDeSalida = null;

                // The lambda measures how far along the normal the point can go before leaving the
                // wall's sector. A value of 0 or less fails. Values below 1 are cut to 95% so the
                // point stays short of the exit, and values above 1 are capped at one
                // m_VecNormalPared. For example, 0.5 becomes 0.475 and 3 becomes 1.
                float fLambda = this.m_pPared.GetSector().GetMapa().GetLambdaSalidaSector(this.m_pPared.GetSector(), this.m_PosPegadoPared, this.m_VecNormalPared, ref pParedDeSalida);
                if (fLambda > 0.0f)
                {
                    if (fLambda < 1.0f)
                    {
                        fLambda *= 0.95f;
                    }
                    else if (fLambda > 1.0f)
                    {
                        fLambda = 1.0f;
                    }

                    this.m_EstadoEstaticoDinamico.Posicion.x = this.m_PosPegadoPared.x + this.m_VecNormalPared.x * fLambda;
                    this.m_EstadoEstaticoDinamico.Posicion.y = this.m_PosPegadoPared.y + this.m_VecNormalPared.y * fLambda;

                    this.m_EstadoEstaticoDinamico.pSector = this.m_pPared.GetSector();
                    // Clips the move from the current position to the offset point, then records
                    // the clipped result as the new wall position.
                    this.m_pBicho.GetSector().GetMapa().TraceLineMove(this.m_pBicho.m_DescPos.Posicion, this.m_EstadoEstaticoDinamico.Posicion, this.m_pBicho.GetSector(), 10.0f, 10.0f, ref this.m_EstadoEstaticoDinamico.pSector, ref this.m_EstadoEstaticoDinamico.Posicion);
                    this.ActualizaPosicionPegadoPared(this.m_EstadoEstaticoDinamico.Posicion, this.m_pPared);
                }
                else
                {
                    this.m_EstadoEstaticoDinamico.pSector = null;
                }
            }
        }
        else
        {
            this.m_EstadoEstaticoDinamico.pSector = null;
        }

        if (this.m_EstadoEstaticoDinamico.pSector != null)
        {
            // The floor height is only applied when the walk and the exit check both left a
            // sector.
            this.m_EstadoEstaticoDinamico.Posicion.z = this.m_EstadoEstaticoDinamico.pSector.GetAltura(this.m_EstadoEstaticoDinamico.Posicion);
        }
    }
}
