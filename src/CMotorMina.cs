/*
 * Moves a mine toward a target point through sectors that are both transitable and aquatic.
 * GotoMina sets a destination and speed and switches to the going state, which sets flag 1u. Each
 * Run while active snapshots the state, advances it with an inertia-blended step toward the
 * destination clipped by wall tracing, checks the footprint's sectors, and then either commits the
 * move and detects arrival or fails. SetEstado is where each internal state's side effects live:
 * every stop state zeroes the motor and state velocities and may publish a public state. Once
 * dead, all commands and transfers are ignored; Serialise saves the internal state, motion fields
 * and both state snapshots.
 */
using UnityEngine;


public class CMotorMina : CMotor
{
    /// <summary>
    /// Weight kept from the current speed each step (0.9 current, 0.1 desired); also passed as an
    /// argument to TraceLineMove in ParedAtravesable.
    /// </summary>
    const float FACTOR_INERCIA = 0.900000f;
    /// <summary>
    /// Arrival radius; it is compared squared (4) against Dist2Vector.
    /// </summary>
    const float UMBRAL_CERCANIA_GOTO = 2;

    private enum TEstadoInterno
    {
        STIN_SIN_HACER_NADA = 0,
        STIN_MUERTO,
        STIN_YENDOAPUNTO,
        STIN_PUNTOALCANZADO,
        STIN_FALLADO
    };

    private uint m_uEstado;
    private bool m_bFalloPorChoqueConBicho;
    private TVector3 m_Destino;
    /// <summary>
    /// Horizontal velocity of the last committed step, copied from the state's VecVel.
    /// </summary>
    private TVector2 m_VecVelocidad;
    /// <summary>
    /// Vertical speed component, kept separately and fed back into the next step's speed.
    /// </summary>
    private float m_fVelZ;
    /// <summary>
    /// Target speed that the inertia blend converges toward.
    /// </summary>
    private float m_fVelDeseada;

    /// <summary>
    /// Returns RET_FAIL unless base init succeeds; on success it clears the motion fields, goes
    /// idle, sets type 7 and installs the mine sector criterion used by the base class.
    /// </summary>
    public override int Init(CMsb pMsb, CBicho pBicho)
    {
        int iRes = Base.RET_FAIL;
        End();
        if (base.Init(pMsb, pBicho) == Base.RET_OK)
        {
            BorraVars();
            SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
            m_uTipoMotor = 7u;
            m_pFCriterioSectorValido = CondicionesValidezSectoresMina;
            iRes = Base.RET_OK;
        }
        else
        {
            //El init de CMotor ha fallado
            LiberaVars();
            base.End();
        }
        return iRes;
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override bool IsOk()
    {
        return base.IsOk();
    }

    /// <summary>
    /// Order matters: snapshot, compute, check, then commit or fail, then base.Run. In states other
    /// than going, the state is not advanced, so the legality check applies to the current position
    /// and can still switch to failed.
    /// </summary>
    public override void Run()
    {
        if (EstaActivo())
        {
            m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);
            CalculaNuevoEstadoEstaticoDinamico(m_EstadoEstaticoDinamico);
            if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) == true)
            {
                ConfirmaEstaticoDinamico();
            }
            else
            {
                AnulaEstaticoDinamico();
            }
            base.Run();
        }
    }

    public override void GotoMina(TVector3 _pos, float _fvel)
    {
        if (m_uEstado != (uint)(TEstadoInterno.STIN_MUERTO))
        {
            // Squared distances avoid a square root, e.g. 1.5 units away gives 2.25 < 4, so the
            // goal counts as reached at once; 3 units gives 9 > 4, so the mine starts moving.
            if (GlobalMembers.Dist2Vector(m_pBicho.GetPos(), _pos) > UMBRAL_CERCANIA_GOTO * UMBRAL_CERCANIA_GOTO)
            {
                m_Destino = _pos;
                m_fVelDeseada = _fvel;
                SetEstado(TEstadoInterno.STIN_YENDOAPUNTO);
                SetEstadoPublico(TEstado.ST_EJECUTANDO);
            }
            else
            { //Estamos demasiado cerca, no tiene sentido intentar ir
                SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                SetEstadoPublico(TEstado.ST_CUMPLIDO);
            }
        }
    }

    /// <summary>
    /// Ignored while dead, otherwise only the target speed changes.
    /// </summary>
    public override void SetVel(float _fvel)
    {
        if (m_uEstado != (uint)(TEstadoInterno.STIN_MUERTO))
        {
            m_fVelDeseada = _fvel;
        };
    }

    /// <summary>
    /// Stops motion and goes idle, publishing ST_CUMPLIDO; BorraFisica below does the same but
    /// publishes ST_SIN_HACER_NADA.
    /// </summary>
    public override void Para()
    {
        if (m_uEstado != (uint)(TEstadoInterno.STIN_MUERTO))
        {
            GlobalMembers.SetVector(ref m_VecVelocidad, 0, 0);
            m_fVelZ = 0;
            SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
            SetEstadoPublico(TEstado.ST_CUMPLIDO);
        }
    }
    public override void BorraFisica()
    {
        if (m_uEstado != (uint)(TEstadoInterno.STIN_MUERTO))
        {
            GlobalMembers.SetVector(ref m_VecVelocidad, 0, 0);
            m_fVelZ = 0;
            SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
            SetEstadoPublico(TEstado.ST_SIN_HACER_NADA);
        }
    }
    public override void Muerete()
    {
        if (m_uEstado != (uint)(TEstadoInterno.STIN_MUERTO))
        {
            // Flag 2u is set before entering the dead state; from then on every guarded command
            // returns without effect.
            ActivaFlags(2u);
            SetEstado(TEstadoInterno.STIN_MUERTO);
            SetEstadoPublico(TEstado.ST_CUMPLIDO);
            SetEstadoPublico(TEstado.ST_CUMPLIDO); //Because of possible Autoload's runs
        }
    }

    //Es un metodo de la parte estatica-dinamica del bicho
    public override bool Transfer(TSector pSector, TVector3 Pos,
                        TAngulo Ang, bool bChequeaFisica, CBicho.TEstadoFisico EstFisDest = CBicho.TEstadoFisico.FST_NINGUNO)
    {
        bool bRes = false;
        if (m_uEstado != (uint)(TEstadoInterno.STIN_MUERTO))
        {
            m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);
            m_EstadoEstaticoDinamico.Posicion = Pos;
            m_EstadoEstaticoDinamico.pSector = pSector;
            m_EstadoEstaticoDinamico.Ang.CopyFrom(Ang);
            if (!bChequeaFisica || PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) == true)
            {
                SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                m_pBicho.Transfer(Pos, pSector, Ang);
                bRes = true;
            }
            else
            {
                SetEstado(TEstadoInterno.STIN_FALLADO);
                bRes = false;
            }
        }
        return bRes;
    }

    /// <summary>
    /// Only the horizontal part counts, e.g. velocity (3,4) with any m_fVelZ gives 5.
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
    /// Needs the creature to have a sector; it starts swimming on aquatic terrain and walking
    /// otherwise, with the state's velocity zeroed and the snapshot matching the current state.
    /// </summary>
    public override void PostInit()
    {
        if (IsOk())
        {
            GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0, 0);
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
            m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();
            m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);
            if (m_pBicho.GetSector().EsTerrenoAcuatico())
            {
                m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_NADANDO);
            }
            else
            {
                m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
            };

        }
    }


    private int MiSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            m_pFCriterioSectorValido = CondicionesValidezSectoresMina;
        }
        return Base.RET_OK;
    }


    //_________________________________________________________________________________________________
    //																									CMotorMina
    //																									Serialise
    //_________________________________________________________________________________________________
    public override int Serialise(ISavRW _pRW)
    {
        // Reading clears the motion fields before the base reads; the field order below must be
        // the same for reading and writing.
        if (_pRW.IsReading())
            BorraVars();
        base.Serialise(_pRW);
        if (IsOk())
        {
            m_uEstado = _pRW.savType(m_uEstado);
            m_bFalloPorChoqueConBicho = _pRW.savType(m_bFalloPorChoqueConBicho);
            m_Destino = _pRW.savType(m_Destino);
            m_VecVelocidad = _pRW.savType(m_VecVelocidad);
            m_fVelZ = _pRW.savType(m_fVelZ);
            m_fVelDeseada = _pRW.savType(m_fVelDeseada);
            m_EstadoEstaticoDinamico.Serialise(_pRW);
            m_AntiguoEstEstDin.Serialise(_pRW);
        }
        return Base.RET_OK;
    }


    //_________________________________________________________________________________________________
    //																									CMotorMina
    //																									BichoImpideMoverme
    //_________________________________________________________________________________________________
    protected override bool BichoImpideMoverme(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho)
    {
        CVolColision pOtroVolumen = pOtroBicho.GetVolColision();
        // Delegates using the other creature's current position and angle.
        return (OtroBichoColisionaMiMovimiento(EstEstDin, pOtroBicho, pOtroBicho.GetPos(), pOtroBicho.GetAngulo()));
    }

    //_________________________________________________________________________________________________
    //																									CMotorMina
    //																									OtroBichoColisionaMiMovimiento
    //_________________________________________________________________________________________________
    public override bool OtroBichoColisionaMiMovimiento(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho,
                                         TVector3 PosicionOtro, TAngulo AnguloOtro)
    {
        CVolColision pOtroVolumen = pOtroBicho.GetVolColision();
        // Unlike a point test, this intersects this motor's full volume at the candidate position
        // and angle with the other volume; there is no collision-type filter, and null checks
        // precede the GetMapa calls.
        return (((pOtroBicho.GetSector() != null) && (m_pBicho.GetSector() != null)
                            && (pOtroVolumen != null)
                            && (pOtroBicho.GetSector().GetMapa() == m_pBicho.GetSector().GetMapa())
                             && CVolColision.SiIntersecanVolumenes(m_pBicho.GetVolColision(),
                                          EstEstDin.Posicion,
                                          EstEstDin.Ang,
                                          pOtroVolumen,
                                          PosicionOtro,
                                          AnguloOtro)));
    }

    //_________________________________________________________________________________________________
    //																									CMotorMina
    //																									PosicionEnMapaEsLegal
    //_________________________________________________________________________________________________
    protected override bool PosicionEnMapaEsLegal(TEstadoEstaticoDinamico EstEstDin)
    {
        // No sector means illegal; with a collision volume the whole footprint must lie on valid
        // mine sectors, otherwise only the state's own sector is checked.
        bool bResult = false;
        if (EstEstDin.pSector != null)
        {
            CVolColision pVolumen = m_pBicho.GetVolColision();
            if (pVolumen != null)
            {
                bResult = CVolColision.VolumenEstaSobreSectoresCorrectos(pVolumen,
                                                                           EstEstDin.Posicion,
                                                                           EstEstDin.pSector,
                                                                           EstEstDin.Ang,
                                                                           CondicionesValidezSectoresMina,
                                                                           1e+08f,
                                                                           false);
            }
            else
            {
                bResult = CondicionesValidezSectoresMina(EstEstDin.pSector);
            }
        }
        return bResult;
    }
    /// <summary>
    /// Same footprint test as above, for an arbitrary volume and placement.
    /// </summary>
    protected override bool MotorCorrectoSobreSectores(CVolColision Vol, TVector3 Pos, TSector pSector, TAngulo Ang)
    {
        return CVolColision.VolumenEstaSobreSectoresCorrectos(Vol, Pos, pSector, Ang,
                                                                CondicionesValidezSectoresMina,
                                                                1e+08f,
                                                                false);
    }


    //_________________________________________________________________________________________________
    //																									CMotorMina
    //																									GetpEstadoEstaticoDinamico
    //_________________________________________________________________________________________________
    protected override TEstadoEstaticoDinamico GetpEstadoEstaticoDinamico()
    {
        return m_EstadoEstaticoDinamico;
    }

    //Estado del motor
    private TEstadoEstaticoDinamico m_EstadoEstaticoDinamico = new TEstadoEstaticoDinamico();
    private TEstadoEstaticoDinamico m_AntiguoEstEstDin = new TEstadoEstaticoDinamico();


    /// <summary>
    /// m_uEstado is set before the switch, so the SetVel(0) calls below see a non-dead state and do
    /// zero the desired speed.
    /// </summary>
    private void SetEstado(TEstadoInterno Estado)
    {
        m_uEstado = (uint)Estado;
        switch (Estado)
        {
            // Only the going state sets flag 1u; every other listed state clears it.
            case TEstadoInterno.STIN_YENDOAPUNTO:
                {
                    ActivaFlags(1u);
                } break;
            // Dead only clears the flag and leaves velocities as they are.
            case TEstadoInterno.STIN_MUERTO:
                {
                    DesactivaFlags(1u);
                } break;
            case TEstadoInterno.STIN_PUNTOALCANZADO:
                {
                    SetVel(0);
                    GlobalMembers.SetVector(ref m_VecVelocidad, 0, 0);
                    m_fVelZ = 0;
                    GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0, 0); //Importante para el GetVec-Vel...
                    DesactivaFlags(1u);

                    SetEstadoPublico(TEstado.ST_CUMPLIDO);
                } break;
            case TEstadoInterno.STIN_SIN_HACER_NADA:
                {
                    SetVel(0);
                    GlobalMembers.SetVector(ref m_VecVelocidad, 0, 0);
                    m_fVelZ = 0;
                    GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0, 0);
                    DesactivaFlags(1u);
                } break;
            case TEstadoInterno.STIN_FALLADO:
                {
                    SetVel(0);
                    GlobalMembers.SetVector(ref m_VecVelocidad, 0, 0);
                    m_fVelZ = 0;
                    GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0, 0);
                    DesactivaFlags(1u);
                    SetEstadoPublico(TEstado.ST_FALLADO);
                } break;
            default: break;
        }
    }

    //_________________________________________________________________________________________________
    //																									CMotorMina
    //																									ConfirmaEstaticoDinamico
    //_________________________________________________________________________________________________
    private void ConfirmaEstaticoDinamico()
    {
        // Only the going state commits a step; arrival is tested on the new position, either
        // inside the radius or past the destination relative to the creature's still-unchanged
        // position.
        TEstadoInterno Estado = (TEstadoInterno)(m_uEstado);
        switch (Estado)
        {

            case TEstadoInterno.STIN_YENDOAPUNTO:
                {
                    if ((GlobalMembers.Dist2Vector(m_EstadoEstaticoDinamico.Posicion, m_Destino) < UMBRAL_CERCANIA_GOTO * UMBRAL_CERCANIA_GOTO)
                        || DefsMotores.DestinoRebasado(m_EstadoEstaticoDinamico.Posicion,
                                                             m_Destino, m_pBicho.GetPos()))
                    {
                        SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                    }
                    // Runs even after arrival; because SetEstado has zeroed the state's VecVel,
                    // the committed velocity becomes zero while the final position is still
                    // applied.
                    ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
                }
                break;
            default: break;
        }
    }
    /// <summary>
    /// Commits the state to the creature: copies horizontal velocity and sets its position and
    /// sector.
    /// </summary>
    protected override void ConfirmaEstaticoDinamicoLineal(TEstadoEstaticoDinamico _EstEstDin)
    {
        m_VecVelocidad.x = _EstEstDin.VecVel.x;
        m_VecVelocidad.y = _EstEstDin.VecVel.y;
        m_pBicho.SetPos(_EstEstDin.Posicion);
        m_pBicho.SetSector(_EstEstDin.pSector);
    }
    //_________________________________________________________________________________________________
    //																									CMotorMina
    //																									AnulaEstaticoDinamico
    //_________________________________________________________________________________________________
    private void AnulaEstaticoDinamico()
    {
        // An illegal step puts the motor into STIN_FALLADO; the creature keeps its old position
        // because nothing is committed.
        SetEstado(TEstadoInterno.STIN_FALLADO);
    }



    //_________________________________________________________________________________________________
    //																									CMotorMina
    //																									CalculaDesplazamiento
    //_________________________________________________________________________________________________
    private void CalculaDesplazamiento(TEstadoEstaticoDinamico _EstEstDin)
    {
        // Speed blends inertia and target, e.g. from rest with desired 10 the first step is 1, the
        // next 0.9*1+1 = 1.9, approaching 10; the direction from the creature to the destination
        // is normalised and scaled by that speed, giving one step per Run.
        TVector3 Dir = default(TVector3);
        GlobalMembers.SetVector(ref Dir, m_VecVelocidad.x, m_VecVelocidad.y, m_fVelZ);
        float Vel = FACTOR_INERCIA * GlobalMembers.ModVector(Dir) + (1 - FACTOR_INERCIA) * m_fVelDeseada;
        GlobalMembers.SubVector(ref Dir, m_Destino, m_pBicho.GetPos());
        GlobalMembers.NormalizeVector(ref Dir);
        GlobalMembers.ScaleVector(ref Dir, Dir, Vel);
        // The vertical component is stored here, before the step is checked for legality.
        m_fVelZ = Dir.z;
        GlobalMembers.AddVector(ref _EstEstDin.Posicion, m_pBicho.GetPos(), Dir);

        // Control de colisiones con paredes..
        m_pBicho.GetSector().GetMapa().TraceLineMove3D(m_pBicho.GetPos(),
                                                         _EstEstDin.Posicion,
                                                         m_pBicho.GetSector(),
                                                         ref _EstEstDin.pSector,
                                                         ref _EstEstDin.Posicion);
        // Records the step speed and horizontal components after tracing has possibly shortened
        // the position.
        _EstEstDin.fVel = Vel;
        _EstEstDin.VecVel.x = Dir.x;
        _EstEstDin.VecVel.y = Dir.y;
        // The sector is recomputed from the creature's position to the final position, replacing
        // the one returned by the trace.
        _EstEstDin.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.GetPos(), _EstEstDin.Posicion, m_pBicho.GetSector());
    }

    /// <summary>
    /// Only the going state advances the candidate state; in other states it is left unchanged.
    /// </summary>
    protected virtual void CalculaNuevoEstadoEstaticoDinamico(TEstadoEstaticoDinamico EstEstDin)
    {
        TEstadoInterno Estado = (TEstadoInterno)(m_uEstado);
        switch (Estado)
        {
            case TEstadoInterno.STIN_YENDOAPUNTO:
                {
                    CalculaDesplazamiento(EstEstDin);
                }
                break;
            default: break;
        }
    }

    /// <summary>
    /// A wall can be crossed if the sector on its other side is valid for the mine and a traced
    /// line from the current sector's centroid to that sector's centroid succeeds.
    /// </summary>
    protected override bool ParedAtravesable(TPared pPared)
    {
        TSector SectorDrcha = pPared.GetOtroSector();
        TSector Colision = null;
        return ((CondicionesValidezSectoresMina(SectorDrcha))
                 && ((m_EstadoEstaticoDinamico.pSector.GetMapa()).TraceLineMove(
                                                                m_EstadoEstaticoDinamico.pSector.GetCentroide(),
                                                                SectorDrcha.GetCentroide(),
                                                                m_EstadoEstaticoDinamico.pSector,
                                                                1e+08f,
                                                                FACTOR_INERCIA,
                                                                 ref Colision)));
    }

    /// <summary>
    /// The mine claims movement initiative only while heading to a point.
    /// </summary>
    public override bool TengoIniciativaMovimiento()
    {
        return ((TEstadoInterno)m_uEstado == TEstadoInterno.STIN_YENDOAPUNTO);
    }
    /// <summary>
    /// Returns false whatever state is passed in.
    /// </summary>
    protected override bool ImpulsoAsumible(TEstadoEstaticoDinamico UnnamedParameter)
    {
        return false;
    }

    //_________________________________________________________________________________________________
    //																									CMotorMina
    //																									BorraVars
    //_________________________________________________________________________________________________
    private void BorraVars()
    {
        // Also sets the inherited m_fMaxSubida and m_fMaxBajada limits to the values shown, then
        // zeroes destination and velocities.
        m_fVelDeseada = 0;
        m_fMaxSubida = 1e+08f;
        m_fMaxBajada = 0.9f;

        GlobalMembers.SetVector(ref m_Destino, 0, 0, 0);
        GlobalMembers.SetVector(ref m_VecVelocidad, 0, 0);
        m_fVelZ = 0;
    }
    //_________________________________________________________________________________________________
    //																									CMotorMina
    //																									LiberaVars
    //_________________________________________________________________________________________________
    private void LiberaVars()
    {
    }

    //_________________________________________________________________________________________________
    //																									CMotorMina
    //																									CondicionesValidezSectoresMina
    //_________________________________________________________________________________________________
    private static bool CondicionesValidezSectoresMina(TSector pSector)
    {
        // Null-safe, and it requires both transitable and aquatic terrain, so mines cannot cross
        // dry land.
        return ((pSector != null) && (pSector.EsTransitable()) && (pSector.EsTerrenoAcuatico()));
    }
};
