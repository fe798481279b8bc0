/*
 * Moves a swimming creature held in m_pBicho through a small internal state machine, and drives
 * the creature's procedural bone animation. Public commands such as Gira, Goto3D, GotoBuscador3D,
 * Para, Muerete, Transfer and Autotransfer store a target and choose a TEstadoInterno. Each Run
 * then advances one step of the current state on the scratch m_EstadoEstaticoDinamico. CalculaGiro
 * and CalculaDesplazamiento propose a new angle and position, PosicionEnMapaEsLegal checks the
 * proposed sector, and only then do the Confirma methods write the result to the creature.
 * SetEstado maps internal states to flag 1 and the public status, and Run_TorsionAnimal bends five
 * bones from the confirmed angular velocity. Init must run before PostInit, which seeds the
 * scratch state from the creature.
 */
using System;
using UnityEngine;

public class CMotorTiburon : CMotor
{
    /// <summary>
    /// Stored as a uint in m_uEstado. Run steps only the six active states. STIN_PUNTOALCANZADO and
    /// STIN_FALLADO are end results that Run leaves alone, and STIN_MUERTO makes every movement
    /// command return without effect.
    /// </summary>
    private enum TEstadoInterno
    {
        STIN_SIN_HACER_NADA,
        STIN_MURIENDO,
        STIN_MUERTO,
        STIN_GIRANDO,
        STIN_ENCARANDO_GOTOVEL,
        STIN_ENCARANDO_GOTOBUSCADOR,
        STIN_GOTOVEL,
        STIN_GOTOBUSCADOR,
        STIN_PUNTOALCANZADO,
        STIN_FALLADO
    }
    
    /// <summary>
    /// Indices into the five per-bone torsion arrays, with NUM_HUESOS as their size. HUESO_RAIZ
    /// gets its target from the pitch set by the goto commands; every other bone gets its target
    /// from angular velocity in Run_TorsionAnimal.
    /// </summary>
    private enum THueso
    {
        HUESO_RAIZ = 0,
        HUESO_CABEZA,
        HUESO_DORSAL,
        HUESO_ANTECOLA,
        HUESO_COLA,
        NUM_HUESOS        
    }
    
    /// <summary>
    /// Weight handed to LerpVector in CalculaDesplazamiento when turn inertia is on, blending the
    /// new step with the previous velocity.
    /// </summary>
    private const float FACTOR_INERCIA_GIRO = 0.4f;
    private const float VELOCIDAD_MAX_DEFECTO = 5.0f;
    /// <summary>
    /// The literal 4.0 proximity checks in Goto3D, GotoBuscador3D and Run_GotoBuscador equal this
    /// value squared.
    /// </summary>
    private const float UMBRAL_CERCANIA_GOTO = 2.0f;
    private const float UMBRAL_ALTURA_GOTOBUSCADOR3D = UMBRAL_CERCANIA_GOTO;
    /// <summary>
    /// Used as the default turn rate in degrees, as the angle tolerance for "already facing", and
    /// as the Z tolerance in Run_Muriendo.
    /// </summary>
    private const float VELOCIDAD_ANGULAR_DEFECTO = 4.5f;
    private const float ACELERACION_ANGULAR_MAX_DEFECTO = 2.0f;
    /// <summary>
    /// Height above the sector floor at which a dying creature settles.
    /// </summary>
    private const float ALTURA_DESPLAZADA_MUERTE = 38.0f;
    /// <summary>
    /// Applied once per Run call by Run_Muriendo.
    /// </summary>
    private const float AVANCE_Z_MUERTE = 3.0f; // Metros por segundo
    
    /// <summary>
    /// Returns 1 when the base Init fails. Otherwise it returns whatever the animation helper's
    /// Init returns. End runs first so that a second Init releases the earlier state.
    /// </summary>
    public override int Init(CMsb pMsb, CBicho pBicho)
    {
        int iResult = 1;
        
        End();
        if (base.Init(pMsb, pBicho) == 0)
        {
            BorraVars();
            // Motor type identifier reported to the base class.
            m_uTipoMotor = 8u;
            iResult = m_UsaAnim.Init(m_pBicho);
            
            // Torsion limits are read in degrees and stored in radians, with missing keys read as
            // 0. A bone whose ACEL_TORSION is 0 never moves in Run_TorsionAnimal, because its step
            // is 0 while any gap remains. A bone whose MAX_VEL_ANG_TORSION is 0 jumps to full
            // torsion at any nonzero turn rate.
            m_afAceleracionTorsion[(int) THueso.HUESO_CABEZA] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_CABEZA", 0.0f));
            m_afMaxTorsion[(int) THueso.HUESO_CABEZA] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_CABEZA", 0.0f));
            m_afMaxVelAngTorsion[(int) THueso.HUESO_CABEZA] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_CABEZA", 0.0f));

            m_afAceleracionTorsion[(int) THueso.HUESO_RAIZ] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_RAIZ", 0.0f));
            m_afMaxTorsion[(int) THueso.HUESO_RAIZ] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_RAIZ", 0.0f));
            m_afMaxVelAngTorsion[(int) THueso.HUESO_RAIZ] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_RAIZ", 0.0f));

            m_afAceleracionTorsion[(int) THueso.HUESO_DORSAL] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_DORSAL", 0.0f));
            m_afMaxTorsion[(int) THueso.HUESO_DORSAL] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_DORSAL", 0.0f));
            m_afMaxVelAngTorsion[(int) THueso.HUESO_DORSAL] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_DORSAL", 0.0f));

            m_afAceleracionTorsion[(int) THueso.HUESO_ANTECOLA] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_ANTECOLA", 0.0f));
            m_afMaxTorsion[(int) THueso.HUESO_ANTECOLA] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_ANTECOLA", 0.0f));
            m_afMaxVelAngTorsion[(int) THueso.HUESO_ANTECOLA] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_ANTECOLA", 0.0f));

            m_afAceleracionTorsion[(int) THueso.HUESO_COLA] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_COLA", 0.0f));
            m_afMaxTorsion[(int) THueso.HUESO_COLA] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_COLA", 0.0f));
            m_afMaxVelAngTorsion[(int) THueso.HUESO_COLA] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_COLA", 0.0f));
        }
        else
        {
            // iResult is still 1 here, so the caller sees failure.
            LiberaVars();
            base.End();
        }
        
        return iResult;
    }
    
    /// <summary>
    /// Acts only while IsOk holds. The unconditional End at the start of Init therefore has no
    /// effect on a motor that was never initialised.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    
    /// <summary>
    /// Seeds the scratch state with the creature's real angle, sector and position and with zero
    /// velocities, so the first Run steps start from where the creature stands. The animation is
    /// set to idle diving, confirmed, and reset so that no request stays pending.
    /// </summary>
    public override void PostInit()
    {
        if (IsOk())
        {
            m_EstadoEstaticoDinamico.Ang.CopyFrom(m_pBicho.GetAngulo());
            m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
            m_VelAngActual = TAngulo.c_ZeroAng;
            GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
            m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();
            m_UsaAnim.Reset();
            m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
            m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_BUCEANDO);
            m_UsaAnim.Confirma();
            m_UsaAnim.Reset();
            m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_BUCEANDO);
        }
    }
    
    /// <summary>
    /// The state step runs before Run_TorsionAnimal so the bones read the m_VelAngActual just
    /// confirmed. The animation Confirma/Reset pair runs on every call, active or not, which
    /// flushes modes set by commands such as Para.
    /// </summary>
    public override void Run()
    {
        if (EstaActivo())
        {
            switch ((TEstadoInterno)m_uEstado)
            {
                case TEstadoInterno.STIN_GIRANDO:
                    Run_Girando();
                    break;
                case TEstadoInterno.STIN_MURIENDO:
                    Run_Muriendo();
                    break;
                case TEstadoInterno.STIN_ENCARANDO_GOTOVEL:
                    Run_EncarandoGotoVel();
                    break;
                case TEstadoInterno.STIN_ENCARANDO_GOTOBUSCADOR:
                    Run_EncarandoGotoBuscador();
                    break;
                case TEstadoInterno.STIN_GOTOVEL:
                    Run_GotoVel();
                    break;
                case TEstadoInterno.STIN_GOTOBUSCADOR:
                    Run_GotoBuscador();
                    break;
                default:
                    break;
            }
            
            Run_TorsionAnimal();
            base.Run();
        }
        
        m_UsaAnim.Confirma();
        m_UsaAnim.Reset();
    }
    
    /// <summary>
    /// Only stores the value. CalculaDesplazamiento uses it as the length of one Run step, so it is
    /// distance per call.
    /// </summary>
    public override void SetVel(float fVel)
    {
        m_fVelDeseada = fVel;
    }
    
    /// <summary>
    /// Target turn magnitude per Run step, read by CalculaGiro.
    /// </summary>
    public override void SetVelGiro(TAngulo VelAng)
    {
        m_VelAngDeseada.CopyFrom(VelAng);
    }
    
    /// <summary>
    /// Completes at once when the creature is already within 4.5° of Ang. For example, 10° against
    /// 13° differ by 3°, which gives STIN_PUNTOALCANZADO with no turn. Otherwise the scratch sector
    /// and position are reset to the creature's own, because Run_Girando tests legality on them
    /// while only the angle changes.
    /// </summary>
    public override void Gira(TAngulo Ang)
    {
        if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
        {
            TAngulo Dif = m_pBicho.GetAngulo();
            Dif = Dif.GetDistancia(Ang);
            
            if (Dif.EsMenorQue(TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_DEFECTO)))
            {
                SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                return;
            }
            
            SetVelGiro(TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_DEFECTO));
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
            m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();
            m_AngDestino.CopyFrom(Ang);
            SetEstado(TEstadoInterno.STIN_GIRANDO);
        }
    }
    
    /// <summary>
    /// 4.0 is the square of UMBRAL_CERCANIA_GOTO, so nearby targets finish immediately.
    /// m_bInerciaGiro set to true gives one chance to face the target in place if a step later
    /// fails. The 0.1 floor keeps m_fInterpol3DDistMax positive for a target straight above or
    /// below.
    /// </summary>
    public override void Goto3D(TVector3 vPos, float fVel, uint Flags)
    {
        if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
        {
            if (GlobalMembers.Dist2Vector(m_pBicho.GetPos(), vPos) < 4.0f)
            {
                SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                return;
            }

            SetVel(fVel);
            SetVelGiro(TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_DEFECTO));
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
            m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();
            m_PosDestino = vPos;
            m_bInerciaGiro = true;
            m_fInterpol3DZIni = m_pBicho.GetPos().z;
            m_fInterpol3DDistMax = GlobalMembers.DistVectorXY(m_PosDestino, m_pBicho.GetPos());
            if (m_fInterpol3DDistMax < 0.1f)
            {
                m_fInterpol3DDistMax = 0.1f;
            }
            
            // Heading is the XY bearing to the target. Run_GotoVel recomputes it on every step
            // because the creature drifts.
            m_AngDestino.SetAtan2(m_PosDestino.y - m_pBicho.GetPos().y, m_PosDestino.x - m_pBicho.GetPos().x);
            m_UsaAnim.SetModoAvance(TModoAvance.MA_BUCEANDO_TIBURON);
            SetEstado(TEstadoInterno.STIN_GOTOVEL);
            // Root-bone pitch is atan of height gain over horizontal distance. A target 10 units
            // away in XY and 10 units higher gives atan(1) ≈ 0.785 rad.
            m_afDestTorsion[(int) THueso.HUESO_RAIZ] = Mathf.Atan((vPos.z - m_pBicho.GetPos().z) / GlobalMembers.DistVectorXY(m_pBicho.GetPos(), vPos));
        }
    }
    
    /// <summary>
    /// The wall must belong to the creature's current sector, or the command fails at once. The
    /// wall's other sector is where the creature should end up.
    /// </summary>
    public override void GotoBuscador3D(TVector3 vPos, TPared pPared, float fVel, uint Flags)
    {
        if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
        {
            if (pPared != null && pPared.pSector == m_pBicho.GetSector())
            {
                m_pParedARebasar = pPared;
                m_PosDestino = vPos;
                
                // Si estamos muy cerca, nos vamos derechitos al sitio
                if (GlobalMembers.Dist2Vector(m_pBicho.GetPos(), m_PosDestino) < 4.0f)
                {
                    // Short-range case: jump directly to the target, placed in the wall's other
                    // sector and pulled toward its centroid. The move is confirmed only if that
                    // spot is legal, otherwise the command fails.
                    m_EstadoEstaticoDinamico.Posicion = m_PosDestino;
                    m_EstadoEstaticoDinamico.pSector = m_pParedARebasar.GetOtroSector();
                    DefsMotores.TiraHaciaCentroide(ref m_EstadoEstaticoDinamico.Posicion, m_pParedARebasar.GetOtroSector());

                    if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
                    {
                        ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
                        SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                    }
                    else
                    {
                        SetEstado(TEstadoInterno.STIN_FALLADO);
                    }    
                    return;
                }
                
                // Si no, vamos al sitio buscador
                SetVel(fVel);
                // Long-range case: set up like Goto3D, but the steps go through Run_GotoBuscador,
                // which knows about m_pParedARebasar.
                SetVelGiro(TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_DEFECTO));
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
                m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();
                m_PosDestino = vPos;
                m_bInerciaGiro = true;
                m_fInterpol3DZIni = m_pBicho.GetPos().z;
                m_fInterpol3DDistMax = GlobalMembers.DistVectorXY(m_PosDestino, m_pBicho.GetPos());
                if (m_fInterpol3DDistMax < 0.1f)
                {
                    m_fInterpol3DDistMax = 0.1f;
                }
                
                m_AngDestino.SetAtan2(m_PosDestino.y - m_pBicho.GetPos().y, m_PosDestino.x - m_pBicho.GetPos().x);
                m_UsaAnim.SetModoAvance(TModoAvance.MA_BUCEANDO_TIBURON);
                SetEstado(TEstadoInterno.STIN_GOTOBUSCADOR);
                
                m_afDestTorsion[(int) THueso.HUESO_RAIZ] = Mathf.Atan((vPos.z - m_pBicho.GetPos().z) / GlobalMembers.DistVectorXY(m_pBicho.GetPos(), vPos));
            }
            else
            {
                SetEstado(TEstadoInterno.STIN_FALLADO);
            }
        }
    }
    
    /// <summary>
    /// Clears the confirmed velocities and finishes the command. m_EstadoEstaticoDinamico.VecVel is
    /// left as it was.
    /// </summary>
    public override void Para()
    {
        if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
        {
            m_VelAngActual = TAngulo.c_ZeroAng;
            GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
            SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
            m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
            m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_BUCEANDO);
            m_UsaAnim.Confirma();
        }
    }
    
    /// <summary>
    /// Only marks the state. The vertical drift is done step by step in Run_Muriendo, and SetEstado
    /// changes neither flags nor public status for this state.
    /// </summary>
    public override void Muerete()
    {
        if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
        {
            SetEstado(TEstadoInterno.STIN_MURIENDO);
        }
    }
    
    /// <summary>
    /// The legality test runs only when bChequeaFisica is true, and it checks the requested sector
    /// directly. Returns false with no side effects when the creature is dead.
    /// </summary>
    public override bool Transfer(TSector pSector, TVector3 Pos, TAngulo Ang, bool bChequeaFisica, CBicho.TEstadoFisico EstFisDest = CBicho.TEstadoFisico.FST_NINGUNO)
    {
        bool bOkOrFalse = false;
        if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
        {
            m_EstadoEstaticoDinamico.Posicion = Pos;
            m_EstadoEstaticoDinamico.pSector = pSector;
            m_EstadoEstaticoDinamico.Ang.CopyFrom(Ang);
            
            if (bChequeaFisica == false || PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
            {
                bOkOrFalse = true;
                m_pBicho.Transfer(Pos, pSector, Ang);
                SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
            }
            else
            {
                bOkOrFalse = false;
                SetEstado(TEstadoInterno.STIN_FALLADO);
            }
        }
        return bOkOrFalse;
    }
    
    /// <summary>
    /// BorraVars writes m_uEstado directly without SetEstado, so flags and public status keep their
    /// previous values. It also zeroes the torsion limits that Init read.
    /// </summary>
    public override void BorraFisica()
    {
        if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
        {
            BorraVars();
        }
    }
    
    public override void SetApartable(bool bApart)
    {
    }
    
    /// <summary>
    /// Moves the creature only when its sector is flagged for auto-transfer and has a destination
    /// sector. In that case it leaves the creature stopped in idle diving and reports
    /// STIN_PUNTOALCANZADO; any other sector ends in STIN_FALLADO.
    /// </summary>
    public override void Autotransfer()
    {
        if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
        {
            if (SectorMeAutoTransfiere(m_pBicho.GetSector()))
            {
                CAutoTransfers.TATInfo pAutotransfer = Globals.g_pMundo.GetAutoTransferInfo(m_pBicho.GetSector());
                m_EstadoEstaticoDinamico.pSector = pAutotransfer.GetSectorDestino();
                m_EstadoEstaticoDinamico.Posicion = pAutotransfer.GetPosicionDestino();
                m_EstadoEstaticoDinamico.Ang.Set(pAutotransfer.GetAnguloDestino());
                
                m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
                Para();
                m_VelAngActual = TAngulo.c_ZeroAng;
                GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
                m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_BUCEANDO);
                m_UsaAnim.Confirma();
            
                SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                return;
            }
            
            SetEstado(TEstadoInterno.STIN_FALLADO);
        }
    }
    
    /// <summary>
    /// Horizontal speed only. The vertical component kept in m_fVelZ is not included.
    /// </summary>
    public override float GetVel()
    {
        return GlobalMembers.ModVector(m_VecVelocidad);
    }
    
    public override TVector2 GetVecVel()
    {
        return m_VecVelocidad;
    }
    
    /// <summary>
    /// True only in the turning, facing and moving states, the ones Run actually steps.
    /// </summary>
    public override bool TengoIniciativaMovimiento()
    {
        bool bTengo = true;
        
        switch ((TEstadoInterno)m_uEstado)
        {
            case TEstadoInterno.STIN_SIN_HACER_NADA:
            case TEstadoInterno.STIN_MURIENDO:
            case TEstadoInterno.STIN_MUERTO:
            case TEstadoInterno.STIN_PUNTOALCANZADO:
            case TEstadoInterno.STIN_FALLADO:
                bTengo = false;
                break;
            default:
                break;
        }
        
        return bTengo;
    }

    /// <summary>
    /// Tests against the other creature's current position and angle.
    /// </summary>
    protected override bool BichoImpideMoverme(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho)
    {
        return OtroBichoColisionaMiMovimiento(EstEstDin, pOtroBicho, pOtroBicho.GetPos(), pOtroBicho.GetAngulo());
    }

    /*! @brief Determina si el bicho "Otro" impide que me mueva hasta la posición y ángulo de estado estático/dinámico indicado por parámetros
     */
    public override bool OtroBichoColisionaMiMovimiento(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho, TVector3 PosicionOtro, TAngulo AnguloOtro)
    {
        // Fetched before the null checks, but the short-circuit chain below reads it only after
        // those checks have passed.
        CVolColision VolColisionOtro = pOtroBicho.GetVolColision();

        // Chequeo de integridad mínima: deberíamos estar sobre un sector
        return pOtroBicho.GetSector() != null && m_pBicho.GetSector() != null &&
               // El otro debería tener asociado un volumen de colisión no nulo
               VolColisionOtro != null &&
               // Sólo colisiona conmigo si su tipo de colisión es menor que el mío
               pOtroBicho.GetTipoColision() < m_pBicho.GetTipoColision() &&
               // Chequear que ambos están en el mismo mapa
               pOtroBicho.GetSector().GetMapa() == m_pBicho.GetSector().GetMapa() &&
               // Finalmente chequea si los volúmenes se intersecan
               CVolColision.SiIntersecanVolumenes(m_pBicho.GetVolColision(), EstEstDin.Posicion, EstEstDin.Ang,
                                                  VolColisionOtro, PosicionOtro, AnguloOtro);
    }

    /// <summary>
    /// Scans every collidable creature except this one and stops at the first one that blocks,
    /// which it keeps in m_pBichoImpideMoverme. Returns false without scanning when this creature
    /// has no collision volume or no sector. An empty list also returns false.
    /// </summary>
    public override bool OtrosBichosImpidenMoverme(TEstadoEstaticoDinamico EstEstDin)
    {
        m_pBichoImpideMoverme = null;
        
        if (m_pBicho.GetVolColision() != null && m_pBicho.GetSector() != null)
        {
            CLinkedListPtrPlus<CBicho> ListaBichosChocables = Globals.g_pMundo.GetListaBichosChocables();
            // The iterator is a member reused between calls. It is Set here and released with End
            // after each scan.
            m_CBicho_Plus_Iter.Set(ListaBichosChocables, true);

            // En nuestra iteración por otros bichos, interesa muy poco el bicho concreto que nos impida el avance. Basta con saber si nos
            //  impiden el movimiento. Aprovechamos para cortar en cuanto sepamos que al menos un bicho lo impide
            while (!m_CBicho_Plus_Iter.IsAtEnd && m_pBichoImpideMoverme == null)
            {
                CBicho pOtroBicho = (CBicho)m_CBicho_Plus_Iter;

                if (m_pBicho != pOtroBicho && BichoImpideMoverme(EstEstDin, pOtroBicho))
                {
                    m_pBichoImpideMoverme = pOtroBicho;
                }

                m_CBicho_Plus_Iter++;
            }
            
            m_CBicho_Plus_Iter.End();
        }

        return m_pBichoImpideMoverme != null;
    }

    /// <summary>
    /// Teleporting uses the same blocking test as ordinary movement.
    /// </summary>
    public override bool OtrosBichosImpidenTeleportarme(TEstadoEstaticoDinamico EstEstDin)
    {
        return OtrosBichosImpidenMoverme(EstEstDin);
    }

    protected override TEstadoEstaticoDinamico GetpEstadoEstaticoDinamico()
    {
        return m_EstadoEstaticoDinamico;
    }
        
    /// <summary>
    /// CalculaGiro leaves the scratch position and sector alone, so this legality test re-checks
    /// the sector that Gira or SetEstado stored. Dif uses the creature's angle from before this
    /// step's confirm, so arrival is detected on the step after CalculaGiro has snapped to the
    /// target.
    /// </summary>
    private void Run_Girando()
    {
        CalculaGiro(m_EstadoEstaticoDinamico);
        
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
        {
            TAngulo Dif = m_pBicho.GetAngulo();
            Dif = Dif.GetDistancia(m_AngDestino);

            // Within 4.5°, the angle is set exactly to the target before the final confirm.
            if (Dif.EsMenorQue(TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_DEFECTO)))
            {
                m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDestino);
                m_bInerciaGiro = true;
                SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
            }
            
            ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
        }
        else
        {
            SetEstado(TEstadoInterno.STIN_FALLADO);
        }
    }
    
    /// <summary>
    /// Same turning step as Run_Girando, but on arrival it resumes STIN_GOTOVEL instead of
    /// finishing. This is the in-place turn taken after a failed move.
    /// </summary>
    private void Run_EncarandoGotoVel()
    {
        CalculaGiro(m_EstadoEstaticoDinamico);
        
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
        {
            TAngulo Dif = m_pBicho.GetAngulo();
            Dif = Dif.GetDistancia(m_AngDestino);

            if (Dif.EsMenorQue(TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_DEFECTO)))
            {
                m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDestino);
                m_bInerciaGiro = true;
                SetEstado(TEstadoInterno.STIN_GOTOVEL);
            }
            
            ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
        }
        else
        {
            SetEstado(TEstadoInterno.STIN_FALLADO);
        }
    }
    
    /// <summary>
    /// Same as Run_EncarandoGotoVel, but it returns to STIN_GOTOBUSCADOR so the wall crossing can
    /// go on.
    /// </summary>
    private void Run_EncarandoGotoBuscador()
    {
        CalculaGiro(m_EstadoEstaticoDinamico);
        
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
        {
            TAngulo Dif = m_pBicho.GetAngulo();
            Dif = Dif.GetDistancia(m_AngDestino);

            if (Dif.EsMenorQue(TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_DEFECTO)))
            {
                m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDestino);
                m_bInerciaGiro = true;
                SetEstado(TEstadoInterno.STIN_GOTOBUSCADOR);
            }
            
            ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
        }
        else
        {
            SetEstado(TEstadoInterno.STIN_FALLADO);
        }
    }
    
    private void Run_GotoVel()
    {
        // Primero el giro, luego el desplazamiento. El ángulo del desplazamiento debe actualizarse a gusto del calculador de giro
        // Además, es NECESARIO el m_AngDestino actualizado por si se produce fallo en el mapa al desplazarme
        //  -> Nótese que si se produce fallo, tendremos que darnos la vuelta antes de salir de esta situación
        m_AngDestino.SetAtan2(m_PosDestino.y - m_pBicho.GetPos().y, m_PosDestino.x - m_pBicho.GetPos().x);

        CalculaGiro(m_EstadoEstaticoDinamico);
        ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
        
        CalculaDesplazamiento(m_EstadoEstaticoDinamico);
        
        // Plain goto fails on any sector change, even into a legal one.
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) &&
// ... y además seguimos en el mismo sector. Si no, falla
            m_EstadoEstaticoDinamico.pSector == m_pBicho.GetSector())
        {
            // Arrives when the remaining distance measure is below the XY step's magnitude
            // measure, meaning the next step would overshoot, or when DestinoRebasado3D reports
            // the target passed. A 3-unit XY step gives Mod2 of 9, so Dist2 below 9 ends the move.
            if (GlobalMembers.Dist2Vector(m_EstadoEstaticoDinamico.Posicion, m_PosDestino) < GlobalMembers.Mod2Vector(m_EstadoEstaticoDinamico.VecVel) ||
                DefsMotores.DestinoRebasado3D(m_EstadoEstaticoDinamico.Posicion, m_PosDestino, m_pBicho.GetPos()))
            {
                SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
            }
            
            ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
        }
        else
        {
            // Si aún conservamos la inercia de giro, nos encaramos al destino antes de dar por fallado el movimiento
            if (m_bInerciaGiro)
            {
                TAngulo Dif = m_pBicho.GetAngulo();
                Dif = Dif.GetDistancia(m_AngDestino);
                
                if (Dif.EsMayorQue(TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_DEFECTO)))
                {
                    SetEstado(TEstadoInterno.STIN_ENCARANDO_GOTOVEL);
                }
                else
                {
                    m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDestino);
                    ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
                }
                m_bInerciaGiro = false;
            }
            else
            {
                SetEstado(TEstadoInterno.STIN_FALLADO);
            }
        }
    }
    
    private void Run_GotoBuscador()
    {
        // Primero el giro, luego el desplazamiento. El ángulo del desplazamiento debe actualizarse a gusto del calculador de giro
        // Además, es NECESARIO el m_AngDestino actualizado por si se produce fallo en el mapa al desplazarme
        //  -> Nótese que si se produce fallo, tendremos que darnos la vuelta antes de salir de esta situación
        m_AngDestino.SetAtan2(m_PosDestino.y - m_pBicho.GetPos().y, m_PosDestino.x - m_pBicho.GetPos().x);

        CalculaGiro(m_EstadoEstaticoDinamico);
        ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
        
        CalculaDesplazamiento(m_EstadoEstaticoDinamico);
        
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
        {
            // The step left the creature's sector, which here counts as crossing rather than
            // failing.
            if (m_EstadoEstaticoDinamico.pSector != m_pBicho.GetSector())
            {
// Paso por la pared: si ya la he rebasado hacia el sector vecino, he llegado
                if (m_EstadoEstaticoDinamico.pSector == m_pParedARebasar.GetOtroSector() && m_bParedRebasada)
                {
                    ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
                    SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                    return;
                }

// Si aún conservo la inercia de giro, primero me encaro al destino
                if (m_bInerciaGiro)
                {
                    TAngulo Dif = m_pBicho.GetAngulo();
                    Dif = Dif.GetDistancia(m_AngDestino);
                
                    if (Dif.EsMayorQue(TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_DEFECTO)))
                    {
                        SetEstado(TEstadoInterno.STIN_ENCARANDO_GOTOBUSCADOR);
                    }
                    else
                    {
                        m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDestino);
                        ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
                    }
                    m_bInerciaGiro = false;
                }
// Si no: paso por la pared
                else
                {
// Fuerzo que el sector de destino sea el sector vecino por la pared rebasada, proyectando
//  la posición hacia el centroide de ese sector
                    m_EstadoEstaticoDinamico.Posicion = m_PosDestino;
                    m_EstadoEstaticoDinamico.pSector = m_pParedARebasar.GetOtroSector();
                    m_EstadoEstaticoDinamico.pSector.TiraHaciaCentroide(ref m_EstadoEstaticoDinamico.Posicion);
// No se chequea la legalidad de la posición: se confirma siempre
                    ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
                    SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                }
            }
            else
            {
// Suficientemente cerca del destino: paso al otro sector
                if (GlobalMembers.Dist2Vector(m_PosDestino, m_EstadoEstaticoDinamico.Posicion) < 4.0f)
                {
                    m_EstadoEstaticoDinamico.Posicion = m_PosDestino;
                    m_EstadoEstaticoDinamico.pSector = m_pParedARebasar.GetOtroSector();
                    m_EstadoEstaticoDinamico.pSector.TiraHaciaCentroide(ref m_EstadoEstaticoDinamico.Posicion);
                    SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                }
                
                ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
            }
        }
        else
        {
            // Si aún conservamos la inercia de giro, nos encaramos al destino antes de dar por fallado el movimiento
            if (m_bInerciaGiro)
            {
               TAngulo Dif = m_pBicho.GetAngulo();
               Dif = Dif.GetDistancia(m_AngDestino);
               
               if (Dif.EsMayorQue(TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_DEFECTO)))
               {
                   SetEstado(TEstadoInterno.STIN_ENCARANDO_GOTOBUSCADOR);
               }
               else
               {
                   m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDestino);
                   ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
               }
               m_bInerciaGiro = false;
            }
            else
            {
               SetEstado(TEstadoInterno.STIN_FALLADO);
            }
        }
    }
    
    private void Run_Muriendo()
    {
        // Starts each step from the creature's real position, so the scratch state carries nothing
        // over from a move.
        m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();

// ¿Es legal mi posición en el mapa?
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
        {
            // Target height is the floor plus 38. The creature moves 3 units per Run call until it
            // is within 4.5 units, then snaps. With floor 0 and z 20, it goes through 23, 26, 29,
            // 32 and 35; there the gap is 3, so z becomes 38 and the state becomes STIN_MUERTO.
            float fZ_Real = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion) + ALTURA_DESPLAZADA_MUERTE;
            float fDif = Math.Abs(fZ_Real - m_EstadoEstaticoDinamico.Posicion.z);
            
            if (fDif <= VELOCIDAD_ANGULAR_DEFECTO)
            {
                m_EstadoEstaticoDinamico.Posicion.z = fZ_Real;
                SetEstado(TEstadoInterno.STIN_MUERTO);
            }
            else if (fZ_Real > m_EstadoEstaticoDinamico.Posicion.z)
            {
                m_EstadoEstaticoDinamico.Posicion.z += AVANCE_Z_MUERTE;
            }
            else
            {
                m_EstadoEstaticoDinamico.Posicion.z -= AVANCE_Z_MUERTE;
            }
            
            // Both confirms run, so the adjusted Z in m_EstadoEstaticoDinamico is passed to the
            // creature through SetPos.
            ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
            ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
        }
        else
        {
            SetEstado(TEstadoInterno.STIN_FALLADO);
        }
    }
    
    /// <summary>
    /// m_VecVelocidad feeds GetVel and the next step's inertia blend.
    /// </summary>
    protected override void ConfirmaEstaticoDinamicoLineal(TEstadoEstaticoDinamico EstEstDin)
    {
        m_VecVelocidad.x = EstEstDin.VecVel.x;
        m_VecVelocidad.y = EstEstDin.VecVel.y;
        
        m_pBicho.SetPos(EstEstDin.Posicion);
        m_pBicho.SetSector(EstEstDin.pSector);
        UpdatePosSombra ();
    }
    
    /// <summary>
    /// m_VelAngActual is read by the next CalculaGiro and by Run_TorsionAnimal.
    /// </summary>
    protected override void ConfirmaEstaticoDinamicoAngular(TEstadoEstaticoDinamico EstEstDin)
    {
        m_VelAngActual.CopyFrom(EstEstDin.VelAng);
        m_pBicho.SetAngulo(EstEstDin.Ang);
        UpdatePosSombra ();
    }
    
    // El método CalculaDesplazamiento() asume que el ángulo de desplazamiento está calculado, y no modifica para nada el ángulo del personaje
    private void CalculaDesplazamiento(TEstadoEstaticoDinamico EstEstDin)
    {
        // vAdire is the full 3D offset to the target and vAdire1 becomes the step. A creature
        // already on the target gets a zero step.
        TVector3 vAdire = new TVector3();
        TVector3 vAdire1 = new TVector3();

        // Dirección en XYZ deseada, apuntando al destino
        GlobalMembers.SubVector(ref vAdire, m_PosDestino, m_pBicho.GetPos());
        float fDist = GlobalMembers.ModVector(vAdire);
        if (fDist > 0.0f)
        {
            GlobalMembers.ScaleVector(ref vAdire1, vAdire, 1.0f / fDist);
        }
        else
        {
            GlobalMembers.SetVector(ref vAdire1, 0.0f, 0.0f, 0.0f);
        }
        
        // Si la dirección tiene bastante componente en XY, la escalamos según su proyección sobre el ángulo del bicho
        // Si no, mantenemos su módulo completo
        if (GlobalMembers.Mod2VectorXY(vAdire1) > 1.0f / 2.0f)
        {
            float fIncremento = 0.0f;
            // COSENO del ángulo director XY del bicho
            float fCosAngBicho;
            // SENO del ángulo director XY del bicho
            float fSenAngBicho;
            m_pBicho.GetAngulo().SinCos(out fSenAngBicho, out fCosAngBicho);
            // Proyección del vector del destino vAdire sobre la dirección del ángulo XY del bicho
            Geometry.geom2d_project_point_on_line(fCosAngBicho, fSenAngBicho, 0.0f, 0.0f, vAdire1.x, vAdire1.y, ref fIncremento);
            
            // A projection of 0.1 or less means the target is to the side or behind, so the
            // creature does not advance until it turns. With heading 0° and direction (0.8, 0.6),
            // the projection is 0.8 and the step is 0.8 × m_fVelDeseada along that direction.
            if (fIncremento > 0.1f)
            {
                GlobalMembers.ScaleVector(ref vAdire1, vAdire1, fIncremento * m_fVelDeseada);
            }
            else
            {
                GlobalMembers.SetVector(ref vAdire1, 0.0f, 0.0f, 0.0f);
            }
        }
        else
        {
            GlobalMembers.ScaleVector(ref vAdire1, vAdire1, m_fVelDeseada);
        }
        
        // Inercia de giro: mezcla con la velocidad anterior
        if (m_bInerciaGiro)
        {
            // The previous velocity is rebuilt as 3D from the stored XY velocity and m_fVelZ.
            TVector3 vAux = new TVector3();
            GlobalMembers.SetVector(ref vAux, m_VecVelocidad.x, m_VecVelocidad.y, m_fVelZ);
            GlobalMembers.LerpVector(ref vAdire1, vAdire1, vAux, FACTOR_INERCIA_GIRO);
        }

        // Una vez que tenemos el vector de desplazamiento, calculamos nueva posición
        GlobalMembers.AddVector(ref EstEstDin.Posicion, m_pBicho.GetPos(), vAdire1);
        
        m_bParedRebasada = false;
        
        // The trace follows the step from the current position. It may change the proposed sector
        // and position, and it sets m_bParedRebasada when it crosses m_pParedARebasar. A failed
        // trace that crossed no wall, or a creature with no sector, nulls the sector so the move
        // counts as illegal.
        if (m_pBicho.GetSector() == null || !m_pBicho.GetSector().GetMapa().TraceLineMoveBuscaParedConcreta(m_pBicho.GetPos(), EstEstDin.Posicion, 
                m_pBicho.GetSector(), 1e+08f, 1e+08f, 
                m_pParedARebasar, ref m_bParedRebasada, ref EstEstDin.pSector, ref EstEstDin.Posicion))
        {
            if (!m_bParedRebasada)
            {
                EstEstDin.pSector = null;
// Así PosicionEnMapaEsLegal() resultará falso
            }
        }
        
        // After crossing the wall with the target more than 2 units higher, the creature stays in
        // place in its sector and rises by m_fVelDeseada.
        if (m_bParedRebasada && (m_PosDestino.z - EstEstDin.Posicion.z) > 2.0f)
        {
// Si tras rebasar la pared el destino queda muy por encima, me quedo en el sitio y asciendo
            EstEstDin.Posicion = m_pBicho.GetPos();
            EstEstDin.Posicion.z += m_fVelDeseada;
            EstEstDin.pSector = m_pBicho.GetSector();
        }
        else
        {
            // Otherwise z is kept at least at the floor height that the creature's current sector
            // gives for the proposed point.
            float fAlturaAqui = m_pBicho.GetSector().GetAltura(EstEstDin.Posicion);
            if (fAlturaAqui > EstEstDin.Posicion.z)
            {
                EstEstDin.Posicion.z = fAlturaAqui;
            }
        }

// Vector velocidad es un vector 2D en XY, la Z se guarda aparte
        GlobalMembers.SetVector(ref EstEstDin.VecVel, vAdire1.x, vAdire1.y);
        m_fVelZ = EstEstDin.Posicion.z - m_pBicho.GetPos().z;
    }
    
    // El método CalculaGiro() sólo modifica el ángulo y la velocidad angular
    private void CalculaGiro(TEstadoEstaticoDinamico EstEstDin)
    {
        // Proyección momentum -> angular deseada
        if (m_VelAngActual.GetDistancia(m_VelAngDeseada).EsMenorQue(TAngulo.MakeAnguloGrados(4.0f)))
        {
            EstEstDin.VelAng.CopyFrom(m_VelAngDeseada);
        }
        else
        {
            EstEstDin.VelAng.SetSuma(m_VelAngActual, m_AcelAngMax);
        }

       // Si hay diferencias entre ángulos actual y deseado, calcula el siguiente ángulo
       if (m_pBicho.GetAngulo().EsIgual(m_AngDestino) == false)
       {
            // Elige el sentido de giro más corto
            if (m_pBicho.GetAngulo().SentidoPositivoMasCercano(m_AngDestino))
            {
                // Each turning step uses the full m_VelAngDeseada in the shorter direction, chosen
                // by SentidoPositivoMasCercano.
                EstEstDin.VelAng.CopyFrom(m_VelAngDeseada);
            }
            else
            {
                EstEstDin.VelAng.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
            }
            
            // Proyecta el ángulo
            EstEstDin.Ang.SetSuma(m_pBicho.GetAngulo(), EstEstDin.VelAng);
      
// Estábamos girando y hemos llegado
           if (m_AngDestino.GetDistancia(EstEstDin.Ang).EsMenorQue(TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_DEFECTO)))
            {
                EstEstDin.Ang.CopyFrom(m_AngDestino);
                EstEstDin.VelAng.SetResta(EstEstDin.Ang, m_pBicho.GetAngulo());
            }
        }
// Ya estamos encarando
        else
        {
            // Already facing the target: the angle is pinned to it and VelAng becomes the
            // remaining difference.
            EstEstDin.Ang.CopyFrom(m_AngDestino);
            EstEstDin.VelAng.SetResta(EstEstDin.Ang, m_pBicho.GetAngulo());
        }
    }

    /// <summary>
    /// Samples the floor height under the creature's XY position. It reads GetSector() directly, so
    /// the creature needs a sector when either Confirma method runs.
    /// </summary>
    private void UpdatePosSombra()
    {
        TVector3 Pos = new TVector3();
        Pos.x = m_pBicho.GetPos().x;
        Pos.y = m_pBicho.GetPos().y;
        Pos.z = m_pBicho.GetSector().GetAltura(Pos);
    }

    /// <summary>
    /// Legal means there is a sector and it is both transitable and aquatic. CalculaDesplazamiento
    /// nulls the sector to force a false result.
    /// </summary>
    protected override bool PosicionEnMapaEsLegal(TEstadoEstaticoDinamico EstEstDin)
    {
        return EstEstDin.pSector != null && EstEstDin.pSector.EsTransitable() && EstEstDin.pSector.EsTerrenoAcuatico();
    }

    /// <summary>
    /// Flag 1 is set for every active state and cleared for finished ones. The facing states
    /// re-seed the scratch position and sector so their legality test sees the creature's current
    /// sector. STIN_SIN_HACER_NADA and STIN_FALLADO also restore the default speed 5.0 and turn
    /// rate 4.5° and zero the velocities.
    /// </summary>
    private void SetEstado(TEstadoInterno Estado)
    {
        m_uEstado = (uint)Estado;
        switch (Estado)
        {
            case TEstadoInterno.STIN_GIRANDO:
                ActivaFlags(1u);
                SetEstadoPublico(TEstado.ST_EJECUTANDO);
                break;
            case TEstadoInterno.STIN_GOTOVEL:
                ActivaFlags(1u);
                SetEstadoPublico(TEstado.ST_EJECUTANDO);
                break;
            case TEstadoInterno.STIN_GOTOBUSCADOR:
                ActivaFlags(1u);
                SetEstadoPublico(TEstado.ST_EJECUTANDO);
                break;
            case TEstadoInterno.STIN_ENCARANDO_GOTOVEL:
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
                m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();
                ActivaFlags(1u);
                SetEstadoPublico(TEstado.ST_EJECUTANDO);
                break;
            case TEstadoInterno.STIN_ENCARANDO_GOTOBUSCADOR:
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
                m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();
                ActivaFlags(1u);
                SetEstadoPublico(TEstado.ST_EJECUTANDO);
                break;
            case TEstadoInterno.STIN_MUERTO:
                DesactivaFlags(1u);
                SetEstadoPublico(TEstado.ST_CUMPLIDO);
                break;
            case TEstadoInterno.STIN_PUNTOALCANZADO:
                DesactivaFlags(1u);
                SetEstadoPublico(TEstado.ST_CUMPLIDO);
                break;
            case TEstadoInterno.STIN_SIN_HACER_NADA:
                GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
                SetVelGiro(TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_DEFECTO));
                SetVel(VELOCIDAD_MAX_DEFECTO);
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
                DesactivaFlags(1u);
                SetEstadoPublico(TEstado.ST_CUMPLIDO);
                break;
            case TEstadoInterno.STIN_FALLADO:
                GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
                SetVelGiro(TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_DEFECTO));
                SetVel(VELOCIDAD_MAX_DEFECTO);
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
                DesactivaFlags(1u);
                SetEstadoPublico(TEstado.ST_FALLADO);
                break;
            case TEstadoInterno.STIN_MURIENDO:
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// Resets every field to the values a fresh motor starts with. Turn inertia starts on and the
    /// angular acceleration limit at 2°. The state is written directly, so flags and public status
    /// are not touched.
    /// </summary>
    private void BorraVars()
    {
        m_uEstado = (uint)TEstadoInterno.STIN_SIN_HACER_NADA;
        m_bInerciaGiro = true;
        m_VecVelocidad = TVector2.Zero;
        m_PosDestino = TVector3.Zero;
        m_fVelZ = 0.0f;
        m_fVelDeseada = 0.0f;
        m_fInterpol3DZIni = 0.0f;
        m_fInterpol3DDistMax = 0.0f;
        m_AngDestino = TAngulo.c_ZeroAng;
        m_VelAngMax = TAngulo.c_ZeroAng;
        m_VelAngDeseada = TAngulo.c_ZeroAng;
        m_VelAngActual = TAngulo.c_ZeroAng;
        m_AcelAngMax = TAngulo.MakeAnguloGrados(ACELERACION_ANGULAR_MAX_DEFECTO);
        m_pParedARebasar = null;
        m_pBichoImpideMoverme = null;
        m_bParedRebasada = false;

        m_EstadoEstaticoDinamico.fVel = 0.0f;
        m_EstadoEstaticoDinamico.pSector = null;
        m_EstadoEstaticoDinamico.Ang.SetZero();
        m_EstadoEstaticoDinamico.VelAng.SetZero();
        GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.Posicion, 0.0f, 0.0f, 0.0f);
        GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
        ClearFloats(m_afDestTorsion);
        ClearFloats(m_afCurrTorsion);
        ClearFloats(m_afAceleracionTorsion);
        ClearFloats(m_afMaxTorsion);
        ClearFloats(m_afMaxVelAngTorsion);
    }
    
    /// <summary>
    /// Zeroes the array in place without reallocating it, so array sizes stay at NUM_HUESOS.
    /// </summary>
    private static void ClearFloats(float[] anArray)
    {
        for (int i = 0; i < anArray.Length; i++)
        {
            anArray[i] = 0.0f;
        }
    }
    
    /// <summary>
    /// Has no body. End and the failed branch of Init call it.
    /// </summary>
    private void LiberaVars()
    {
    }

// Animación procedural del tiburón
    private void Run_TorsionAnimal()
    {
        uint uCurrVertebrae;
        float fDif;
        
        // Obten la velocidad angular con la que estamos girando
        float fVelAng = m_VelAngActual.GetRadianes();
        
        // Calcula los destinos
        for (uCurrVertebrae = (uint)THueso.HUESO_RAIZ; uCurrVertebrae < (uint)THueso.NUM_HUESOS; uCurrVertebrae++)
        {
            // The root bone keeps the pitch target set by Goto3D or GotoBuscador3D.
            if (uCurrVertebrae != (uint)THueso.HUESO_RAIZ)
            {
                if (Math.Abs(fVelAng) > m_afMaxVelAngTorsion[uCurrVertebrae])
                {
                    m_afDestTorsion[uCurrVertebrae] = fVelAng > 0.0f ? m_afMaxTorsion[uCurrVertebrae] : -m_afMaxTorsion[uCurrVertebrae];
                }
                else
                {
                    m_afDestTorsion[uCurrVertebrae] = m_afMaxVelAngTorsion[uCurrVertebrae] > 0.0f ? m_afMaxTorsion[uCurrVertebrae] * fVelAng / m_afMaxVelAngTorsion[uCurrVertebrae] : 0.0f;
                }
                
                if (uCurrVertebrae == (uint)THueso.HUESO_CABEZA)
                {
                    m_afDestTorsion[uCurrVertebrae] = -m_afDestTorsion[uCurrVertebrae];
                }
            }
            
            fDif = m_afDestTorsion[uCurrVertebrae] - m_afCurrTorsion[uCurrVertebrae];
            
            if (Math.Abs(fDif) > m_afAceleracionTorsion[uCurrVertebrae])
            {
                if (fDif > 0.0f)
                {
                    m_afCurrTorsion[uCurrVertebrae] += m_afAceleracionTorsion[uCurrVertebrae];
                }
                else
                {
                    m_afCurrTorsion[uCurrVertebrae] -= m_afAceleracionTorsion[uCurrVertebrae];
                }
            }
            else if (Math.Abs(fDif) > Base.DEG_2_RAD(1.0f))
            {
                if (fDif > 0.0f)
                {
                    m_afCurrTorsion[uCurrVertebrae] += Base.DEG_2_RAD(1.0f);
                }
                else
                {
                    m_afCurrTorsion[uCurrVertebrae] -= Base.DEG_2_RAD(1.0f);
                }
            }
            else
            {
                m_afCurrTorsion[uCurrVertebrae] = m_afDestTorsion[uCurrVertebrae];
            }
        }
        
        // The root torsion drives the body's inclination. The other four bones go to the torsion
        // call in head-to-tail order.
        m_pBicho.Anim_SetInclinacionAnimal(m_afCurrTorsion[(uint)THueso.HUESO_RAIZ]);
        m_pBicho.Anim_SetTorsionTiburon(m_afCurrTorsion[(uint)THueso.HUESO_CABEZA],
                                        m_afCurrTorsion[(uint)THueso.HUESO_DORSAL],
                                        m_afCurrTorsion[(uint)THueso.HUESO_ANTECOLA],
                                        m_afCurrTorsion[(uint)THueso.HUESO_COLA]);
    }
    
    /// <summary>
    /// True only for a non-null sector flagged for auto-transfer whose info exists and names a
    /// destination sector.
    /// </summary>
    private bool SectorMeAutoTransfiere(TSector pSector)
    {
        bool bOut = false;
        if (pSector != null && pSector.EsAutoTransferPeatones())
        {
            CAutoTransfers.TATInfo pAutotransfer = Globals.g_pMundo.GetAutoTransferInfo(pSector);
            bOut = pAutotransfer != null && pAutotransfer.GetSectorDestino() != null;
        }
        return bOut;
    }

    /// <summary>
    /// When reading, fields start from BorraVars defaults. The base class is serialised first, then
    /// the fields in a fixed order, and reading and writing must keep that same order. The torsion
    /// limits are stored too, so a loaded motor does not depend on Init's values. Always returns 0.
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
            m_uEstado = _pRW.savType(m_uEstado);
            m_bInerciaGiro = _pRW.savType(m_bInerciaGiro);

            m_VecVelocidad = _pRW.savType(m_VecVelocidad);
            m_PosDestino = _pRW.savType(m_PosDestino);
            m_fVelZ = _pRW.savType(m_fVelZ);
            m_fVelDeseada = _pRW.savType(m_fVelDeseada);
            m_fInterpol3DZIni = _pRW.savType(m_fInterpol3DZIni);
            m_fInterpol3DDistMax = _pRW.savType(m_fInterpol3DDistMax);
            
            m_AngDestino = _pRW.savType(m_AngDestino);
            m_VelAngMax = _pRW.savType(m_VelAngMax);
            m_VelAngDeseada = _pRW.savType(m_VelAngDeseada);
            m_VelAngActual = _pRW.savType(m_VelAngActual);
            m_AcelAngMax = _pRW.savType(m_AcelAngMax);
            
            m_pParedARebasar = _pRW.savPtr(m_pParedARebasar);
            m_pBichoImpideMoverme = _pRW.savPtr(m_pBichoImpideMoverme);
            m_bParedRebasada = _pRW.savType(m_bParedRebasada);
            
            m_EstadoEstaticoDinamico.Serialise(_pRW);
            m_UsaAnim.Serialise(_pRW);
            
            m_afDestTorsion = _pRW.savStandardSerialise(m_afDestTorsion);
            m_afCurrTorsion = _pRW.savStandardSerialise(m_afCurrTorsion);
            m_afAceleracionTorsion = _pRW.savStandardSerialise(m_afAceleracionTorsion);
            m_afMaxTorsion = _pRW.savStandardSerialise(m_afMaxTorsion);
            m_afMaxVelAngTorsion = _pRW.savStandardSerialise(m_afMaxVelAngTorsion);
        }

        return 0;
    }
    
    /// <summary>
    /// Holds a TEstadoInterno value as a uint, so it can be saved and compared directly.
    /// </summary>
    uint m_uEstado;
    /// <summary>
    /// One-shot permission to turn in place after a failed step. When set it also turns on the
    /// velocity blend in CalculaDesplazamiento.
    /// </summary>
    bool m_bInerciaGiro;
    /// <summary>
    /// Last confirmed XY velocity, per Run step.
    /// </summary>
    TVector2 m_VecVelocidad;
    TVector3 m_PosDestino;
    /// <summary>
    /// Vertical change of the last computed step, blended in by inertia.
    /// </summary>
    float m_fVelZ;
    /// <summary>
    /// Step length per Run call, set by SetVel.
    /// </summary>
    float m_fVelDeseada;
    float m_fInterpol3DZIni;
    float m_fInterpol3DDistMax;
    TAngulo m_AngDestino;
    TAngulo m_VelAngMax;
    TAngulo m_VelAngDeseada;
    TAngulo m_VelAngActual;
    TAngulo m_AcelAngMax;
    /// <summary>
    /// Wall that GotoBuscador3D must cross into its other sector.
    /// </summary>
    TPared m_pParedARebasar;
    CBicho m_pBichoImpideMoverme;
    /// <summary>
    /// Set by the trace in CalculaDesplazamiento when m_pParedARebasar is crossed, and cleared at
    /// the start of each step.
    /// </summary>
    bool m_bParedRebasada;
    
    CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_Plus_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();
    /// <summary>
    /// Scratch state where each step is computed before PosicionEnMapaEsLegal and the Confirma
    /// methods decide whether it reaches the creature.
    /// </summary>
    TEstadoEstaticoDinamico m_EstadoEstaticoDinamico = new TEstadoEstaticoDinamico();
    CUsaAnimadorHumano m_UsaAnim = new CUsaAnimadorHumano();
    
    /// <summary>
    /// Per-bone torsion data indexed by THueso, all in radians: target, current, per-step change,
    /// limit, and the turn rate at which the limit is reached.
    /// </summary>
    float[] m_afDestTorsion = new float[(int) THueso.NUM_HUESOS];
    float[] m_afCurrTorsion = new float[(int) THueso.NUM_HUESOS];
    float[] m_afAceleracionTorsion = new float[(int) THueso.NUM_HUESOS];
    float[] m_afMaxTorsion = new float[(int) THueso.NUM_HUESOS];
    float[] m_afMaxVelAngTorsion = new float[(int) THueso.NUM_HUESOS];
}
