/*
 * Runs the per-tick movement states of a pedestrian motor: walking toward m_Destino in two
 * variants, the braking states that end a walk, and the turn-in-place states that come before an
 * evasive walk. Most SubRun methods build a candidate pose in m_EstadoEstaticoDinamico from
 * m_pBicho's current pose. They test it against the map and other creatures, then commit it with
 * ConfirmaEstaticoDinamicoLineal/Angular, switch state or fail. Each SetEstado method records a
 * numeric state id through ActualizaEstado and primes the fields its SubRun reads, such as
 * m_PasoPrecalculado, the velocity and m_uTimerFrenando. m_Destino and
 * m_SubDestinosEsquivarPeatones are shared by all of them; a count above 1 in the latter means
 * more waypoints follow the current one.
 */
using Unity.Mathematics;

public partial class CMotorPeaton : CMotor
{
    /// <summary>
    /// One tick of the GOTOVEL walk. It refreshes the waypoint, turns toward m_Destino and lets
    /// CalculaGotoVel fill the candidate step. If the step is legal and unblocked, it then starts
    /// braking, knocks a door down, moves on to the next waypoint or completes the order. A step
    /// blocked only by the map either re-faces or snaps to the destination and completes, while a
    /// step blocked by a creature fails the state.
    /// </summary>
    private void SubRunSTIN_GOTOVEL()
    {
        this.IgnoraBichoFinGotoVel(this.m_pBicho.GetSector());
        this.SiguienteSubDestinoEsquivarPeatones(this.m_pBicho.GetSector(), this.m_pBicho.m_DescPos.Posicion);
        // With more waypoints queued, the last one decides m_TipoFinGotoBuscador. On the final leg
        // the pre-turn flag is cleared instead.
        if (this.m_SubDestinosEsquivarPeatones.Cuenta() > 1U)
        {
            TVector3 ultimo = this.m_SubDestinosEsquivarPeatones.GetUltimo();
            this.m_TipoFinGotoBuscador = this.CalculaDireccionSiguienteOrden(ultimo);
        }
        else
            this.m_bPreGirandoGotoBuscador = false;
        // SetAtan2 takes (dy, dx), so a destination straight along +x gives angle 0 and one
        // straight along +y gives 90 degrees.
        this.m_AngDeseado.SetAtan2(this.m_Destino.y - this.m_pBicho.m_DescPos.Posicion.y, this.m_Destino.x - this.m_pBicho.m_DescPos.Posicion.x);
        // The turn speed is 15 degrees while running and 8 while walking, and CalculaGiro uses it
        // to move toward m_AngDeseado.
        this.SetVelGiro(this.m_bCorriendo ? TAngulo.MakeAnguloGrados(15.0f) : TAngulo.MakeAnguloGrados(8f));
        this.CalculaGiro();
        // The heading is committed here, before CalculaGotoVel fills the candidate position. The
        // position itself is committed only at the end of the legal branch, after all the checks.
        this.ConfirmaEstaticoDinamicoAngular();
        this.CalculaGotoVel(false);

        // The candidate must be legal on the map and free of other creatures. If it fails, the
        // else branches below decide between re-facing, snapping and failing.
        if (this.PosicionEnMapaEsLegal(this.m_EstadoEstaticoDinamico) && !this.OtrosBichosImpidenMoverme(this.m_EstadoEstaticoDinamico))
        {
            this.AjustaPosicionDentroSectorAnterior();
            float dist2Siguiente = GlobalMembers.Dist2VectorXY(this.m_Destino, this.m_EstadoEstaticoDinamico.Posicion);
            // Both values are squared XY distances to m_Destino: dist2Siguiente from the candidate
            // position and dist2Actual from the current one.
            float dist2Actual = GlobalMembers.Dist2VectorXY(this.m_Destino, this.m_pBicho.m_DescPos.Posicion);
            // Overshoot is tested only when this tick changes the squared distance to the
            // destination by more than 0.1. When the step barely moves relative to the target,
            // DestinoRebasado is skipped and destinoRebasado stays false.
            bool destinoRebasado = (double)math.abs(dist2Actual - dist2Siguiente) > 0.100000001490116 ? DefsMotores.DestinoRebasado(this.m_EstadoEstaticoDinamico.Posicion, this.m_Destino, this.m_pBicho.m_DescPos.Posicion) : false;
            // The brake decision is taken only on the final leg (exactly one waypoint), when no
            // door is being knocked down and PuedoFrenar allows it. Otherwise m_bAnimFrenando
            // keeps its value from earlier ticks.
            if (!this.m_bDerribandoPuerta && this.PuedoFrenar(this.m_EstadoEstaticoDinamico) && this.m_SubDestinosEsquivarPeatones.Cuenta() == 1U)
            {
                float distFrenada = this.CalcDistanciaFrenada();
                double distFrenadaDoble = (double)distFrenada;
                // distFrenada * distFrenada: CalcDistanciaFrenada is squared so it can be compared with dist2Siguiente,
                // which is a squared XY distance like every Dist2VectorXY value here. A braking
                // distance of 3 gives 9, so braking starts once the next position is within 3
                // units of the destination.
                float dist2Frenada = distFrenada * (float)distFrenadaDoble;
                this.m_bAnimFrenando = (double)dist2Siguiente < (double)dist2Frenada;
            }
            CBicho pBicho = null;
            CBicho.TUsoTransfer uUsoTransfer = CBicho.TUsoTransfer.UTR_NULO;
            this.m_pBicho.GetQueTransferUsare(ref pBicho, ref uUsoTransfer);
            // This reduces to: braking, and the transfer about to be used is not UTR_DERRIBAR.
            // With no transfer object, braking always applies.
            if (this.m_bAnimFrenando && (pBicho == null || pBicho != null && uUsoTransfer != CBicho.TUsoTransfer.UTR_DERRIBAR))
            {
                // If the step would move away from the destination or overshoot it, braking starts
                // from the current position instead of the candidate.
                if ((double)dist2Siguiente > (double)dist2Actual | destinoRebasado)
                    this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.m_DescPos.Posicion;
                this.m_DescPosFinalOrden.Posicion = this.m_EstadoEstaticoDinamico.Posicion;
                this.m_DescPosFinalOrden.pSector = this.m_EstadoEstaticoDinamico.pSector;
                // CalcPosFinalFrenado works on m_DescPosFinalOrden, which was just seeded with the
                // pose where braking begins.
                this.CalcPosFinalFrenado(this.m_DescPosFinalOrden);
                this.SetEstadoFrenando_FINGOTOVEL();
            }
            else
            {
                // The transfer locals are reset and queried again before the door test, so this
                // branch reads fresh values from GetQueTransferUsare.
                pBicho = null;
                uUsoTransfer = CBicho.TUsoTransfer.UTR_NULO;
                this.m_pBicho.GetQueTransferUsare(ref pBicho, ref uUsoTransfer);
                // && binds tighter than |, so this reads (knocking down a door, with transfer
                // UTR_DERRIBAR and the next position within 2 units, because 4 is a squared
                // distance) or destinoRebasado.
                if (this.m_bDerribandoPuerta && pBicho != null && uUsoTransfer == CBicho.TUsoTransfer.UTR_DERRIBAR && (double)dist2Siguiente < 4.0 | destinoRebasado)
                {
                    // The door sequence plays the logical sound and sends MSG_TE_DERRIBO to the
                    // door object. It then moves the pedestrian straight to the door's destination
                    // pose through Transfer.
                    TInfoPuerta infoEspecial = (TInfoPuerta)pBicho.GetInfoEspecial();
                    PrimSonidos.PlaySonidoLogico(Base.STR2FLI('D', 'P', 'D', 'E'), this.m_pBicho.m_DescPos.Posicion, this.m_pBicho.GetSector(), this.m_pBicho);
                    pBicho.RecibeMensaje((int)TMensaje.MSG_TE_DERRIBO, null);
                    this.m_EstadoEstaticoDinamico.Ang = infoEspecial.GetAnguloDestino();
                    this.m_EstadoEstaticoDinamico.Posicion = infoEspecial.GetPosDestino();
                    this.m_EstadoEstaticoDinamico.pSector = infoEspecial.GetSectorDestino();
                    this.m_pBicho.Transfer(this.m_EstadoEstaticoDinamico.Posicion, this.m_EstadoEstaticoDinamico.pSector, this.m_EstadoEstaticoDinamico.Ang);
                    this.ConfirmaEstaticoDinamicoLineal();
                    this.m_DescPosFinalOrden.Posicion = this.m_EstadoEstaticoDinamico.Posicion;
                    this.m_DescPosFinalOrden.pSector = this.m_EstadoEstaticoDinamico.pSector;
                    // The exit velocity is 9 units along the door's destination angle. For
                    // example, angle 0 gives (9, 0) and angle 90 gives (0, 9).
                    infoEspecial.GetAnguloDestino().SinCos(out float pSin, out float pCos);
                    this.m_VecVelocidad.x = pCos * 9f;
                    this.m_VecVelocidad.y = pSin * 9f;
                    TSector hitSector = null;
                    TVector3 hitpos = new TVector3()
                    {
                        x = this.m_EstadoEstaticoDinamico.Posicion.x + this.m_VecVelocidad.x,
                        y = this.m_EstadoEstaticoDinamico.Posicion.y + this.m_VecVelocidad.y
                    };
                    // The trace runs from the new position toward position plus velocity, and
                    // hitpos/hitSector receive where the move stops. Its z is then taken from that
                    // sector's floor, and the result becomes both the final order pose and the new
                    // m_Destino for the post-door braking state.
                    this.m_pBicho.GetSector().GetMapa().TraceLineMove(this.m_EstadoEstaticoDinamico.Posicion, hitpos, this.m_DescPosFinalOrden.pSector, 10f, 10f, ref hitSector, ref hitpos);
                    hitpos.z = hitSector.GetAltura(hitpos);
                    this.m_DescPosFinalOrden.CopyFrom(TDescriptorPosicion.MakeDescPos(hitpos, hitSector));
                    this.m_Destino = this.m_DescPosFinalOrden.Posicion;
                    this.m_EstadoEstaticoDinamico.VecVel = this.m_VecVelocidad;
                    this.SetEstadoSTIN_FRENANDO_TRAS_DERRIBAR_PUERTA();
                }
                else if ((double)dist2Siguiente < 4.0 | destinoRebasado)
                {
                    // With more waypoints left, the pedestrian advances to the next one and keeps
                    // inertia. It stops to face the new target only when the heading is off by
                    // more than c_60_Ang.
                    if (this.m_SubDestinosEsquivarPeatones.Cuenta() > 1U)
                    {
                        this.SiguienteSubDestinoEsquivarPeatones(this.m_EstadoEstaticoDinamico.pSector, this.m_EstadoEstaticoDinamico.Posicion);
                        this.m_bInercias = true;
                        this.m_AngDeseado.SetAtan2(this.m_Destino.y - this.m_pBicho.m_DescPos.Posicion.y, this.m_Destino.x - this.m_pBicho.m_DescPos.Posicion.x);
                        TAngulo angulo = this.m_pBicho.GetAngulo();
                        TAngulo distanciaAngular = angulo.GetDistancia(this.m_AngDeseado);
                        if (distanciaAngular.EsMayorQue(TAngulo.c_60_Ang))
                            this.SetEstadoSTIN_ENCARANDO_GOTOVEL();
                    }
                    else
                    {
                        // On the final waypoint, an overshoot is resolved by
                        // PonEnPosicionProyectadaTrasRebasar. Otherwise XY snaps exactly to
                        // m_Destino and z comes from the current sector's height. Either way the
                        // order completes.
                        if (destinoRebasado)
                            this.PonEnPosicionProyectadaTrasRebasar();
                        else
                        {
                            this.m_EstadoEstaticoDinamico.Posicion.x = this.m_Destino.x;
                            this.m_EstadoEstaticoDinamico.Posicion.y = this.m_Destino.y;
                            this.m_EstadoEstaticoDinamico.Posicion.z = this.m_pBicho.GetSector().GetAltura(this.m_EstadoEstaticoDinamico.Posicion);
                        }
                        this.QuitaSecuenciaLibre();
                        this.CumpleOrdenDesplazamientoHorizontal();
                    }
                }
            }
            // The candidate is committed on every path through the legal branch, including paths
            // that just switched state.
            this.ConfirmaEstaticoDinamicoLineal();
        }
        else if (this.m_pBichoImpideMoverme == null)
        {
            // After advancing to a waypoint with inertia, the first blocked step only clears the
            // flag and may re-face. A second blocked step snaps to the destination.
            if (this.m_bInercias)
            {
                this.m_bInercias = false;
                TAngulo angulo = this.m_pBicho.GetAngulo();
                TAngulo distanciaAngular = angulo.GetDistancia(this.m_AngDeseado);
                if (distanciaAngular.EsMayorQue(TAngulo.c_60_Ang))
                    this.SetEstadoSTIN_ENCARANDO_GOTOVEL();
            }
            else
            {
                // Snapping puts the pedestrian on m_Destino in the current sector, with z read
                // from that sector, then completes the order.
                this.m_EstadoEstaticoDinamico.Posicion.x = this.m_Destino.x;
                this.m_EstadoEstaticoDinamico.Posicion.y = this.m_Destino.y;
                this.m_EstadoEstaticoDinamico.Posicion.z = this.m_pBicho.GetSector().GetAltura(this.m_EstadoEstaticoDinamico.Posicion);
                this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
                this.ConfirmaEstaticoDinamicoLineal();
                this.QuitaSecuenciaLibre();
                this.CumpleOrdenDesplazamientoHorizontal();
            }
        }
        else
            this.SetEstadoSTIN_FALLADO();
        // The torsion update runs every tick, whatever branch was taken.
        this.Run_TorsionAnimal();
    }

    /// <summary>
    /// State 37. Free sequence 563 is started only when swimming, on the first route node and in
    /// the normal advance mode.
    /// </summary>
    private void SetEstadoSTIN_GOTOVEL()
    {
        this.ActualizaEstado(37U);
        this.SetAnimModoHorizontal();
        this.GestionaCambioDeModoDeAvance_AnimalTorsionable();
        // For any mode other than swimming, nothing follows the animation setup.
        if (this.m_ModoHorizontalMotor != CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO)
            return;
        if (this.m_bPrimerNodoDeRuta && this.m_pBicho.GetAnimador().GetModoAvanceActual() == TModoAvance.MA_NORMAL)
            this.PonSecuenciaLibre(563, -1);
    }

    /// <summary>
    /// One tick of the GOTOBUSCADOR walk. It differs from GOTOVEL in several ways: the end
    /// destination is recalculated every tick, CalculaGotoBuscador makes the step, and a creature
    /// block is ignored when the step enters another sector. The final leg completes only through
    /// the wall-overshoot test. A map block never snaps to the destination; it only may re-face.
    /// </summary>
    private void SubRunSTIN_GOTOBUSCADOR()
    {
        this.RecalculaDestinoFinGotoBuscador(this.m_pBicho.GetSector());
        this.SiguienteSubDestinoEsquivarPeatones(this.m_pBicho.GetSector(), this.m_pBicho.m_DescPos.Posicion);
        // Unlike GOTOVEL, m_bPreGirandoGotoBuscador is left unchanged when only one waypoint
        // remains.
        if (this.m_SubDestinosEsquivarPeatones.Cuenta() > 1U)
        {
            TVector3 ultimo = this.m_SubDestinosEsquivarPeatones.GetUltimo();
            this.m_TipoFinGotoBuscador = this.CalculaDireccionSiguienteOrden(ultimo);
        }
        this.m_AngDeseado.SetAtan2(this.m_Destino.y - this.m_pBicho.m_DescPos.Posicion.y, this.m_Destino.x - this.m_pBicho.m_DescPos.Posicion.x);
        this.SetVelGiro(this.m_bCorriendo ? TAngulo.MakeAnguloGrados(15.0f) : TAngulo.MakeAnguloGrados(8f));
        this.CalculaGiro();
        this.ConfirmaEstaticoDinamicoAngular();
        this.CalculaGotoBuscador(false);
        bool bichosImpiden = this.OtrosBichosImpidenMoverme(this.m_EstadoEstaticoDinamico);
        // The step is accepted if it is legal and either no creature blocks it, or it crosses into
        // a different sector; in that second case the blocking is ignored.
        if (this.PosicionEnMapaEsLegal(this.m_EstadoEstaticoDinamico) && (!bichosImpiden || bichosImpiden && this.m_EstadoEstaticoDinamico.pSector != this.m_pBicho.GetSector()))
        {
            if (this.m_EstadoEstaticoDinamico.pSector != this.m_pBicho.GetSector())
            {
                // With m_bParedRebasada set, the step onto a new sector is adjusted onto the wall
                // being passed, committed, and the order completes.
                if (this.m_bParedRebasada)
                {
                    this.AjustaPosicionEnParedARebasar();
                    this.ConfirmaEstaticoDinamicoLineal();
                    this.CumpleOrdenDesplazamientoHorizontal();
                }
                else
                {
                    float dist2Destino = GlobalMembers.Dist2VectorXY(this.m_EstadoEstaticoDinamico.Posicion, this.m_Destino);
                    // On a sector change, the next waypoint is taken only if one remains and the
                    // candidate is within 2 units (squared 4).
                    if (this.m_SubDestinosEsquivarPeatones.Cuenta() > 1U && (double)dist2Destino < 4.0)
                        this.SiguienteSubDestinoEsquivarPeatones(this.m_EstadoEstaticoDinamico.pSector, this.m_EstadoEstaticoDinamico.Posicion);
                    this.m_bInercias = false;
                    this.m_AngDeseado.SetAtan2(this.m_Destino.y - this.m_pBicho.m_DescPos.Posicion.y, this.m_Destino.x - this.m_pBicho.m_DescPos.Posicion.x);
                    TAngulo angulo = this.m_pBicho.GetAngulo();
                    TAngulo distanciaAngular = angulo.GetDistancia(this.m_AngDeseado);
                    // Across sectors the re-face threshold is 15 degrees, compared with 60 in the
                    // same-sector waypoint case.
                    if (distanciaAngular.EsMayorQue(TAngulo.MakeAnguloGrados(15.0f)))
                    {
                        this.m_bPreGirandoGotoBuscador = false;
                        this.SetEstadoSTIN_ENCARANDO_GOTOBUSCADOR();
                    }
                }
            }
            else
            {
                float dist2Siguiente = GlobalMembers.Dist2VectorXY(this.m_Destino, this.m_EstadoEstaticoDinamico.Posicion);
                // This overshoot test matches GOTOVEL: DestinoRebasado is consulted only when the
                // squared distance changes by more than 0.1 this tick.
                bool destinoRebasado = (double)math.abs(GlobalMembers.Dist2VectorXY(this.m_Destino, this.m_pBicho.m_DescPos.Posicion) - dist2Siguiente) > 0.100000001490116 ? DefsMotores.DestinoRebasado(this.m_EstadoEstaticoDinamico.Posicion, this.m_Destino, this.m_pBicho.m_DescPos.Posicion) : false;
                if (this.m_SubDestinosEsquivarPeatones.Cuenta() > 1U)
                {
                    // Within 2 units or on overshoot, the next waypoint is taken with inertia, and
                    // the pedestrian re-faces if the heading is off by more than c_60_Ang.
                    if ((double)dist2Siguiente < 4.0 | destinoRebasado)
                    {
                        this.SiguienteSubDestinoEsquivarPeatones(this.m_EstadoEstaticoDinamico.pSector, this.m_EstadoEstaticoDinamico.Posicion);
                        this.m_bInercias = true;
                        this.m_AngDeseado.SetAtan2(this.m_Destino.y - this.m_pBicho.m_DescPos.Posicion.y, this.m_Destino.x - this.m_pBicho.m_DescPos.Posicion.x);
                        TAngulo angulo = this.m_pBicho.GetAngulo();
                        TAngulo distanciaAngular = angulo.GetDistancia(this.m_AngDeseado);
                        if (distanciaAngular.EsMayorQue(TAngulo.c_60_Ang))
                        {
                            this.m_bPreGirandoGotoBuscador = false;
                            this.SetEstadoSTIN_ENCARANDO_GOTOBUSCADOR();
                        }
                    }
                }
                else
                {
                    // On the final leg the pedestrian keeps walking until
                    // EstamosMuyCercaDeRebasarParedPorLambda reports a wall about to be passed.
                    // The lambda it fills is handed to RebasaPared.
                    float lambda = 0.0f;
                    if (this.EstamosMuyCercaDeRebasarParedPorLambda(ref lambda))
                    {
                        this.RebasaPared(lambda);
                        // RebasaPared moves the candidate, so legality is checked again. If legal,
                        // the current velocity is kept, the pose is committed and the point counts
                        // as reached; if not, the state fails.
                        if (this.PosicionEnMapaEsLegal(this.m_EstadoEstaticoDinamico))
                        {
                            this.m_EstadoEstaticoDinamico.VecVel = this.m_VecVelocidad;
                            this.ConfirmaEstaticoDinamicoLineal();
                            this.SetEstadoSTIN_PUNTOALCANZADO();
                            this.DaOrdenPorCumplida();
                        }
                        else
                            this.SetEstadoSTIN_FALLADO();
                    }
                }
                this.ConfirmaEstaticoDinamicoLineal();
            }
        }
        else if (this.m_pBichoImpideMoverme == null)
        {
            this.m_bInercias = false;
            TAngulo angulo = this.m_pBicho.GetAngulo();
            TAngulo distanciaAngular = angulo.GetDistancia(this.m_AngDeseado);
            if (distanciaAngular.EsMayorQue(TAngulo.MakeAnguloGrados(15.0f)))
                this.SetEstadoSTIN_ENCARANDO_GOTOBUSCADOR();
        }
        else
            this.SetEstadoSTIN_FALLADO();
        this.Run_TorsionAnimal();
    }
    /// <summary>
    /// State 38. This uses the same swimming, first-node and normal-mode condition as
    /// SetEstadoSTIN_GOTOVEL, written as a single early return.
    /// </summary>
    private void SetEstadoSTIN_GOTOBUSCADOR()
    {
        this.ActualizaEstado(38U);
        this.SetAnimModoHorizontal();
        this.GestionaCambioDeModoDeAvance_AnimalTorsionable();
        if (this.m_ModoHorizontalMotor != CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO || !this.m_bPrimerNodoDeRuta || this.m_pBicho.GetAnimador().GetModoAvanceActual() != TModoAvance.MA_NORMAL)
            return;
        this.PonSecuenciaLibre(563, -1);
    }

    /// <summary>
    /// Braking driven by m_uTimerFrenando, which SetEstadoSTIN_FRENANDO sets to 20. Each tick moves
    /// the candidate by m_VecVelocidad from the current position and stores a velocity reduced by
    /// 0.16 along the unit direction. For example, a speed of 4.27 along x gives VecVel.x = 4.27 -
    /// 0.16 = 4.11.
    /// </summary>
    private void SubRunSTIN_FRENANDO()
    {
        if (this.m_uTimerFrenando != 0U)
        {
            --this.m_uTimerFrenando;
            this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x + this.m_VecVelocidad.x;
            this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y + this.m_VecVelocidad.y;
            this.m_EstadoEstaticoDinamico.VecVel.x = this.m_VecVelocidad.x + this.m_PasoPrecalculado.x * -0.16f;
            this.m_EstadoEstaticoDinamico.VecVel.y = this.m_VecVelocidad.y + this.m_PasoPrecalculado.y * -0.16f;
            this.m_EstadoEstaticoDinamico.pSector = null;
            // The sector is cleared first, so a failed lookup leaves null, not a stale sector.
            // Null then skips the height lookup and the trace.
            this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector().GetMapa().FindSectorCercano(this.m_pBicho.m_DescPos.Posicion, this.m_EstadoEstaticoDinamico.Posicion, this.m_pBicho.GetSector());
            if (this.m_EstadoEstaticoDinamico.pSector != null)
                this.m_EstadoEstaticoDinamico.Posicion.z = this.m_EstadoEstaticoDinamico.pSector.GetAltura(this.m_EstadoEstaticoDinamico.Posicion);
            // If the trace to the candidate passes through sectors accepted by
            // Criteria_SectorTransitable, the step is committed and braking continues next tick.
            if (this.m_EstadoEstaticoDinamico.pSector != null && this.m_pBicho.GetSector().GetMapa().TraceLineMoveConEsquivablesCriteria(this.m_pBicho.m_DescPos.Posicion, this.m_EstadoEstaticoDinamico.Posicion, this.m_pBicho.GetSector(), 10f, 10f, new FN_SECTOR_CRITERIA(Criteria_SectorTransitable), ref this.m_EstadoEstaticoDinamico.pSector, ref this.m_EstadoEstaticoDinamico.Posicion))
            {
                this.ConfirmaEstaticoDinamicoLineal();
            }
            else
            {
                // A blocked trace ends braking. The partial result is committed if a sector was
                // found; otherwise the pedestrian stays at its current pose. In both cases
                // velocity is zeroed, the order completes and the pedestrian stands idle.
                if (this.m_EstadoEstaticoDinamico.pSector != null)
                {
                    this.ConfirmaEstaticoDinamicoLineal();
                }
                else
                {
                    this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
                    this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.m_DescPos.Posicion;
                }
                GlobalMembers.SetVector(ref this.m_VecVelocidad, 0.0f, 0.0f);
                this.SetEstadoSTIN_SIN_HACER_NADA();
                this.DaOrdenPorCumplida();
                this.QuitaSecuenciaLibre();
                this.PonModoQuietoDePie();
            }
        }
        else
        {
            // When the timer runs out, the pedestrian is placed at m_DescPosFinalOrden with z from
            // that sector. This needs m_DescPosFinalOrden.pSector to be set.
            this.m_EstadoEstaticoDinamico.pSector = this.m_DescPosFinalOrden.pSector;
            this.m_EstadoEstaticoDinamico.Posicion = this.m_DescPosFinalOrden.Posicion;
            this.m_EstadoEstaticoDinamico.Posicion.z = this.m_EstadoEstaticoDinamico.pSector.GetAltura(this.m_EstadoEstaticoDinamico.Posicion);
            this.ConfirmaEstaticoDinamicoLineal();
            GlobalMembers.SetVector(ref this.m_VecVelocidad, 0.0f, 0.0f);
            this.SetEstadoSTIN_SIN_HACER_NADA();
            this.DaOrdenPorCumplida();
            this.QuitaSecuenciaLibre();
            this.PonModoQuietoDePie();
        }
    }

    /// <summary>
    /// State 39. The current velocity keeps its direction but is rescaled to length 4.27; for
    /// example (3, 4) becomes unit (0.6, 0.8), then (2.562, 3.416). m_PasoPrecalculado keeps the
    /// unit vector for the per-tick decay.
    /// </summary>
    private void SetEstadoSTIN_FRENANDO()
    {
        this.ActualizaEstado(39U);
        this.m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        this.PonModoQuietoDePie();
        this.m_PasoPrecalculado = this.m_VecVelocidad;
        GlobalMembers.NormalizeVector(ref this.m_PasoPrecalculado);
        GlobalMembers.ScaleVector(ref this.m_VecVelocidad, this.m_PasoPrecalculado, 4.27f);
        this.PonSecuenciaLibre(32, 0);
        this.m_uTimerFrenando = 20U;
    }
    /// <summary>
    /// Braking at the end of a GOTOVEL walk. The heading follows the decaying velocity. A trace
    /// that fails, or that ends in a sector other than the current one, keeps the pedestrian where
    /// it is this tick.
    /// </summary>
    private void SubRunSTIN_FRENANDO_FINGOTOVEL()
    {
        this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x + this.m_VecVelocidad.x;
        this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y + this.m_VecVelocidad.y;
        this.m_EstadoEstaticoDinamico.VecVel.x = this.m_VecVelocidad.x + this.m_PasoPrecalculado.x * -0.16f;
        this.m_EstadoEstaticoDinamico.VecVel.y = this.m_VecVelocidad.y + this.m_PasoPrecalculado.y * -0.16f;
        this.m_AngDeseado.SetAtan2(this.m_EstadoEstaticoDinamico.VecVel.y, this.m_EstadoEstaticoDinamico.VecVel.x);
        this.CalculaGiro();
        this.ConfirmaEstaticoDinamicoAngular();
        this.m_EstadoEstaticoDinamico.pSector = null;
        if (this.m_pBicho.GetSector().GetMapa().TraceLineMoveConEsquivablesCriteria(this.m_pBicho.m_DescPos.Posicion, this.m_EstadoEstaticoDinamico.Posicion, this.m_pBicho.GetSector(), 10f, 10f, new FN_SECTOR_CRITERIA(Criteria_SectorTransitable), ref this.m_EstadoEstaticoDinamico.pSector, ref this.m_EstadoEstaticoDinamico.Posicion))
        {
            if (this.m_EstadoEstaticoDinamico.pSector != this.m_pBicho.GetSector())
            {
                this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.m_DescPos.Posicion;
                this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
            }
            else
                this.m_EstadoEstaticoDinamico.Posicion.z = this.m_EstadoEstaticoDinamico.pSector.GetAltura(this.m_EstadoEstaticoDinamico.Posicion);
        }
        else
        {
            this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.m_DescPos.Posicion;
            this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
        }
        if (this.PosicionEnMapaEsLegal(this.m_EstadoEstaticoDinamico) && !this.OtrosBichosImpidenMoverme(this.m_EstadoEstaticoDinamico))
        {
            float dist2Destino = GlobalMembers.Dist2VectorXY(this.m_EstadoEstaticoDinamico.Posicion, this.m_Destino);
            // m_bGotoVelAcercandose latches: it is only ever set to true here, once a step brings
            // the pedestrian closer to m_Destino.
            if (!this.m_bGotoVelAcercandose)
                this.m_bGotoVelAcercandose = (double)dist2Destino < (double)GlobalMembers.Dist2VectorXY(this.m_pBicho.m_DescPos.Posicion, this.m_Destino);
            this.m_pBicho.GetAngulo().SinCos(out float pSin, out float pCos);
            // The dot product of the facing unit vector with the vector from candidate to
            // destination is negative when the destination lies behind. For example, facing +x
            // with destination x = 10 and candidate x = 11 gives 1 * (10 - 11) = -1, so rebasado
            // is true.
            bool rebasado = pCos * (this.m_Destino.x - this.m_EstadoEstaticoDinamico.Posicion.x) + pSin * (this.m_Destino.y - this.m_EstadoEstaticoDinamico.Posicion.y) < 0f;
            // Each axis needs a strictly matching sign between m_VecVelocidad and the decayed
            // VecVel. A zero component on either side counts as a mismatch, so motion purely along
            // x ends braking through the y test.
            bool mismoSentidoX = this.m_VecVelocidad.x > 0f && this.m_EstadoEstaticoDinamico.VecVel.x > 0f || this.m_VecVelocidad.x < 0f && this.m_EstadoEstaticoDinamico.VecVel.x < 0f;
            bool mismoSentidoY = this.m_VecVelocidad.y > 0f && this.m_EstadoEstaticoDinamico.VecVel.y > 0f || this.m_VecVelocidad.y < 0f && this.m_EstadoEstaticoDinamico.VecVel.y < 0f;
            // Braking ends on any of these: timer at 0, within 2 units (squared 4), moving away
            // after having approached, destination behind, or a velocity component changing sign.
            bool terminaFrenada = this.m_uTimerFrenando == 0U || dist2Destino < 4f || this.m_bGotoVelAcercandose && dist2Destino > GlobalMembers.Dist2VectorXY(this.m_pBicho.m_DescPos.Posicion, this.m_Destino) || rebasado || !mismoSentidoX || !mismoSentidoY;
            if (terminaFrenada)
            {
                // On overshoot, the current position replaces the candidate so the pedestrian does
                // not stop past the destination.
                if (rebasado)
                    this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.m_DescPos.Posicion;
                this.SetEstadoSTIN_SIN_HACER_NADA();
                this.DaOrdenPorCumplida();
                this.QuitaSecuenciaLibre();
            }
            else
                --this.m_uTimerFrenando;
            // The pose is committed whether braking ended this tick or continues.
            this.ConfirmaEstaticoDinamicoLineal();
            this.ConfirmaEstaticoDinamicoAngular();
        }
        else
            this.SetEstadoSTIN_FALLADO();
    }

    /// <summary>
    /// State 40. The candidate velocity in m_EstadoEstaticoDinamico is rescaled to length 4.27
    /// along its own direction, the unit vector is kept for the decay, and the timer is set to 20.
    /// </summary>
    private void SetEstadoSTIN_FRENANDO_FINGOTOVEL()
    {
        this.ActualizaEstado(40U);
        this.m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        this.PonModoQuietoDePie();
        this.m_PasoPrecalculado = this.m_EstadoEstaticoDinamico.VecVel;
        GlobalMembers.NormalizeVector(ref this.m_PasoPrecalculado);
        GlobalMembers.ScaleVector(ref this.m_EstadoEstaticoDinamico.VecVel, this.m_PasoPrecalculado, 4.27f);
        this.PonSecuenciaLibre(32, 0);
        this.m_uTimerFrenando = 20U;
    }
    /// <summary>
    /// The swimming variant of the GOTOVEL braking. Its decay is 0.12 per tick instead of 0.16. A
    /// failed trace jumps to the final order pose when that pose lies in the current sector. Ending
    /// calls SubRunSTIN_PUNTOALCANZADO directly.
    /// </summary>
    private void SubRunSTIN_FRENANDO_FINGOTOVEL_NADANDO()
    {
        this.m_EstadoEstaticoDinamico.Posicion.x = this.m_pBicho.m_DescPos.Posicion.x + this.m_VecVelocidad.x;
        this.m_EstadoEstaticoDinamico.Posicion.y = this.m_pBicho.m_DescPos.Posicion.y + this.m_VecVelocidad.y;
        this.m_EstadoEstaticoDinamico.VecVel.x = this.m_VecVelocidad.x + this.m_PasoPrecalculado.x * -0.12f;
        this.m_EstadoEstaticoDinamico.VecVel.y = this.m_VecVelocidad.y + this.m_PasoPrecalculado.y * -0.12f;
        this.m_AngDeseado.SetAtan2(this.m_EstadoEstaticoDinamico.VecVel.y, this.m_EstadoEstaticoDinamico.VecVel.x);
        this.CalculaGiro();
        this.ConfirmaEstaticoDinamicoAngular();
        this.m_EstadoEstaticoDinamico.pSector = null;
        if (this.m_pBicho.GetSector().GetMapa().TraceLineMoveConEsquivablesCriteria(this.m_pBicho.m_DescPos.Posicion, this.m_EstadoEstaticoDinamico.Posicion, this.m_pBicho.GetSector(), 10f, 10f, new FN_SECTOR_CRITERIA(Criteria_SectorTransitable), ref this.m_EstadoEstaticoDinamico.pSector, ref this.m_EstadoEstaticoDinamico.Posicion))
        {
            if (this.m_EstadoEstaticoDinamico.pSector != this.m_pBicho.GetSector())
            {
                this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.m_DescPos.Posicion;
                this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
            }
            else
                this.m_EstadoEstaticoDinamico.Posicion.z = this.m_EstadoEstaticoDinamico.pSector.GetAltura(this.m_EstadoEstaticoDinamico.Posicion);
        }
        else if (this.m_DescPosFinalOrden.pSector == this.m_pBicho.GetSector())
        {
            this.m_EstadoEstaticoDinamico.pSector = this.m_DescPosFinalOrden.pSector;
            this.m_EstadoEstaticoDinamico.Posicion = this.m_DescPosFinalOrden.Posicion;
            // The z comes from the final order pose's own sector, which equals the current sector
            // here.
            this.m_EstadoEstaticoDinamico.Posicion.z = this.m_EstadoEstaticoDinamico.pSector.GetAltura(this.m_EstadoEstaticoDinamico.Posicion);
        }
        else
        {
            this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.m_DescPos.Posicion;
            this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
        }
        if (this.PosicionEnMapaEsLegal(this.m_EstadoEstaticoDinamico) && !this.OtrosBichosImpidenMoverme(this.m_EstadoEstaticoDinamico))
        {
            float dist2Destino = GlobalMembers.Dist2VectorXY(this.m_EstadoEstaticoDinamico.Posicion, this.m_Destino);
            if (!this.m_bGotoVelAcercandose)
                this.m_bGotoVelAcercandose = (double)dist2Destino < (double)GlobalMembers.Dist2VectorXY(this.m_pBicho.m_DescPos.Posicion, this.m_Destino);
            this.m_pBicho.GetAngulo().SinCos(out float pSin, out float pCos);
            bool rebasado = pCos * (this.m_Destino.x - this.m_EstadoEstaticoDinamico.Posicion.x) + pSin * (this.m_Destino.y - this.m_EstadoEstaticoDinamico.Posicion.y) < 0f;
            bool mismoSentidoX = this.m_VecVelocidad.x > 0f && this.m_EstadoEstaticoDinamico.VecVel.x > 0f || this.m_VecVelocidad.x < 0f && this.m_EstadoEstaticoDinamico.VecVel.x < 0f;
            bool mismoSentidoY = this.m_VecVelocidad.y > 0f && this.m_EstadoEstaticoDinamico.VecVel.y > 0f || this.m_VecVelocidad.y < 0f && this.m_EstadoEstaticoDinamico.VecVel.y < 0f;
            bool terminaFrenada = this.m_uTimerFrenando == 0U || dist2Destino < 4f || this.m_bGotoVelAcercandose && dist2Destino > GlobalMembers.Dist2VectorXY(this.m_pBicho.m_DescPos.Posicion, this.m_Destino) || rebasado || !mismoSentidoX || !mismoSentidoY;
            if (terminaFrenada)
            {
                this.SubRunSTIN_PUNTOALCANZADO();
                this.DaOrdenPorCumplida();
            }
            else
                --this.m_uTimerFrenando;
            this.ConfirmaEstaticoDinamicoLineal();
            this.ConfirmaEstaticoDinamicoAngular();
        }
        else
            this.SetEstadoSTIN_FALLADO();
    }

    /// <summary>
    /// State 41. The speed is rescaled to 3 instead of 4.27, and unlike the walking variant no
    /// animation mode or free sequence is set.
    /// </summary>
    private void SetEstadoSTIN_FRENANDO_FINGOTOVEL_NADANDO()
    {
        this.ActualizaEstado(41U);
        this.m_PasoPrecalculado = this.m_EstadoEstaticoDinamico.VecVel;
        GlobalMembers.NormalizeVector(ref this.m_PasoPrecalculado);
        GlobalMembers.ScaleVector(ref this.m_EstadoEstaticoDinamico.VecVel, this.m_PasoPrecalculado, 3f);
        this.m_uTimerFrenando = 20U;
    }

    /// <summary>
    /// The pedestrian turns in place until within 1 degree of m_AngDeseado, then switches to
    /// GOTOVEL_ESQUIV. m_bPrimerTickTrasGiroComienzo is set after the switch, so it is true on
    /// entering the new state.
    /// </summary>
    private void SubRunSTIN_ENCARANDO_GOTOVEL_ESQUIV()
    {
        this.CalculaGiro();
        if (this.PosicionEnMapaEsLegal(this.m_EstadoEstaticoDinamico) && !this.OtrosBichosImpidenMoverme(this.m_EstadoEstaticoDinamico))
        {
            if (this.m_EstadoEstaticoDinamico.Ang.GetDistancia(this.m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1f)))
            {
                this.SetEstadoSTIN_GOTOVEL_ESQUIV();
                this.m_bPrimerTickTrasGiroComienzo = true;
            }
            this.ConfirmaEstaticoDinamicoAngular();
        }
        else
            this.SetEstadoSTIN_FALLADO();
        this.Run_TorsionAnimal();
    }

    /// <summary>
    /// State 42. The candidate is pinned to the current pose, so only the angle changes while
    /// facing m_Destino.
    /// </summary>
    private void SetEstadoSTIN_ENCARANDO_GOTOVEL_ESQUIV()
    {
        this.ActualizaEstado(42U);
        this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.m_DescPos.Posicion;
        this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
        this.m_AngDeseado.SetAtan2(this.m_Destino.y - this.m_pBicho.m_DescPos.Posicion.y, this.m_Destino.x - this.m_pBicho.m_DescPos.Posicion.x);
        this.SetVelGiro(this.m_bCorriendo ? TAngulo.MakeAnguloGrados(15.0f) : TAngulo.MakeAnguloGrados(8f));
        this.GestionaCambioDeModoDeAvance_AnimalTorsionable();
    }

    /// <summary>
    /// This matches the GOTOVEL turn, but completion leads to GOTOBUSC_ESQUIV.
    /// </summary>
    private void SubRunSTIN_ENCARANDO_GOTOBUSC_ESQUIV()
    {
        this.CalculaGiro();
        if (this.PosicionEnMapaEsLegal(this.m_EstadoEstaticoDinamico) && !this.OtrosBichosImpidenMoverme(this.m_EstadoEstaticoDinamico))
        {
            if (this.m_EstadoEstaticoDinamico.Ang.GetDistancia(this.m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1f)))
            {
                this.SetEstadoSTIN_GOTOBUSC_ESQUIV();
                this.m_bPrimerTickTrasGiroComienzo = true;
            }
            this.ConfirmaEstaticoDinamicoAngular();
        }
        else
            this.SetEstadoSTIN_FALLADO();
        this.Run_TorsionAnimal();
    }

    /// <summary>
    /// State 43. The candidate is pinned to the current pose and the target heading points at
    /// m_Destino, with turn speed 15 degrees when running and 8 when walking.
    /// </summary>
    private void SetEstadoSTIN_ENCARANDO_GOTOBUSC_ESQUIV()
    {
        this.ActualizaEstado(43U);
        this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.m_DescPos.Posicion;
        this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
        this.m_AngDeseado.SetAtan2(this.m_Destino.y - this.m_pBicho.m_DescPos.Posicion.y, this.m_Destino.x - this.m_pBicho.m_DescPos.Posicion.x);
        this.SetVelGiro(this.m_bCorriendo ? TAngulo.MakeAnguloGrados(15.0f) : TAngulo.MakeAnguloGrados(8f));
        this.GestionaCambioDeModoDeAvance_AnimalTorsionable();
    }
}
