/*
 * Drives a train-like creature that changes place only through Teleport, not through any per-frame
 * movement. Init and PostInit copy the creature's sector, position and angle into the motor's
 * static-dynamic state and then leave it idle. Teleport records the jump as a horizontal velocity,
 * checks the target sector, and either moves the creature or marks the motor as failed. Collision
 * queries block only against creatures of lower collision type that share the map and overlap
 * vertically. Serialise reads and writes the internal state, velocity and both state snapshots in
 * a fixed order.
 */
using UnityEngine;

public class CMotorMaquinaTren : CMotor
{
    /// <summary>
    /// Internal state, kept in m_uEstado as a uint so it can be serialised and compared directly.
    /// </summary>
    public enum TEstadoInterno
    {
        STIN_SIN_HACER_NADA = 0,
        STIN_MUERTO,
        STIN_FALLADO
    };

    private uint m_uEstado;
    /// <summary>
    /// Horizontal displacement of the last accepted or attempted teleport, not a per-tick rate;
    /// BorraVars resets it to zero.
    /// </summary>
    private TVector2 m_vVel;

    /// <summary>
    /// End runs first so a re-init releases any earlier state, and BorraVars zeroes the velocity
    /// before base init; the method returns 1 unless base init succeeds.
    /// </summary>
    public override int Init(CMsb pMsb, CBicho pBicho)
    {
        int iRes = 1;
        End();
        BorraVars();
        if (base.Init(pMsb, pBicho) == Base.RET_OK)
        {
            m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
            // On success the creature is put in FST_ANDANDO and the motor type is set to 12.
            m_uTipoMotor = 12u;
            iRes = Base.RET_OK;
        }
        else
        {
            LiberaVars();
            base.End();
        };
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

    /// <summary>
    /// Needs the creature to already have a sector, position and angle; angular velocity is zeroed
    /// and the snapshot is made equal to the current state.
    /// </summary>
    public override void PostInit()
    {
        if (IsOk())
        {
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
            m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();
            m_EstadoEstaticoDinamico.Ang.CopyFrom(m_pBicho.GetAngulo());
            m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
            m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);
            SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
        }
    }

    public override bool IsOk()
    {
        return base.IsOk();
    }

    //Es un metodo de la parte estatica-dinamica
    public override bool Teleport(TSector pSector, TVector3 Pos, TAngulo Ang, bool bChequeaFisica = true)
    {
        bool bRes = false;
        // A dead motor ignores teleports and returns false.
        if (m_uEstado != (uint)(TEstadoInterno.STIN_MUERTO))
        {

            // Velocity is taken before Posicion is overwritten, e.g. a jump from (10,4) to (13,8)
            // stores (3,4), which GetVelDeseada reports as 5.
            m_vVel.x = Pos.x - m_EstadoEstaticoDinamico.Posicion.x;
            m_vVel.y = Pos.y - m_EstadoEstaticoDinamico.Posicion.y;
            // The new position, sector and angle are written before the check, so on failure they
            // stay in the motor state while the creature itself is not transferred.
            m_EstadoEstaticoDinamico.Posicion = Pos;
            m_EstadoEstaticoDinamico.pSector = pSector;
            m_EstadoEstaticoDinamico.Ang.CopyFrom(Ang);
            // When bChequeaFisica is false the sector check is skipped and the transfer always
            // happens.
            if (!bChequeaFisica || PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) == true)
            {
                m_pBicho.Transfer(Pos, pSector, Ang);
                bRes = true;
            }
            else
            {
                SetEstado(TEstadoInterno.STIN_FALLADO);
                bRes = false;
            }
        };
        return bRes;
    }

    public override TVector2 GetVecVel()
    {
        return m_vVel;
    }
    public override float GetVelDeseada()
    {
        return GlobalMembers.ModVector(m_vVel);
    }


    private int MiSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            m_pFCriterioSectorValido = CondicionesValidezSectoresObjeto;
        }
        return Base.RET_OK;
    }

    //Estado Estatico-dinamico
    private TEstadoEstaticoDinamico m_EstadoEstaticoDinamico = new TEstadoEstaticoDinamico();
    /// <summary>
    /// Snapshot of the previous static-dynamic state, filled by PostInit and saved alongside the
    /// current one.
    /// </summary>
    private TEstadoEstaticoDinamico m_AntiguoEstEstDin = new TEstadoEstaticoDinamico();

    /// <summary>
    /// Every listed state clears flag 1u; only STIN_FALLADO also publishes ST_FALLADO as the public
    /// state.
    /// </summary>
    public void SetEstado(TEstadoInterno Estado)
    {
        m_uEstado = (uint)Estado;
        switch (Estado)
        {
            case TEstadoInterno.STIN_MUERTO:
                {
                    DesactivaFlags(1u);
                }
                break;
            case TEstadoInterno.STIN_SIN_HACER_NADA:
                {
                    DesactivaFlags(1u);
                } break;
            case TEstadoInterno.STIN_FALLADO:
                {
                    DesactivaFlags(1u);
                    SetEstadoPublico(TEstado.ST_FALLADO);
                } break;
            default: break;
        }
    }

    //_________________________________________________________________________________________________
    //																									CMotorMaquinaTren
    //																									Serialise
    //_________________________________________________________________________________________________
    public override int Serialise(ISavRW _pRW)
    {
        // On reading, velocity is cleared before the base reads its part; the field order below
        // must stay identical for reading and writing.
        if (_pRW.IsReading())
            BorraVars();
        base.Serialise(_pRW);
        // Own fields are handled only if the base left the motor in a valid state.
        if (IsOk())
        {
            m_uEstado = _pRW.savType(m_uEstado);
            m_vVel = _pRW.savType(m_vVel);
            m_EstadoEstaticoDinamico.Serialise(_pRW);
            m_AntiguoEstEstDin.Serialise(_pRW);
        }
        return Base.RET_OK;
    }

    //_________________________________________________________________________________________________
    //																									CMotorMaquinaTren
    //																									BorraVars
    //_________________________________________________________________________________________________
    private void BorraVars()
    {
        m_vVel = TVector2.Zero;
    }

    //_________________________________________________________________________________________________
    //																									CMotorMaquinaTren
    //																									LiberaVars
    //_________________________________________________________________________________________________
    private void LiberaVars()
    {
    }

    //_________________________________________________________________________________________________
    //																									CMotorMaquinaTren
    //																									BichoImpideMoverme
    //_________________________________________________________________________________________________
    protected override bool BichoImpideMoverme(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho)
    {
        // Tests against the other creature's current position and angle.
        return (OtroBichoColisionaMiMovimiento(EstEstDin, pOtroBicho, pOtroBicho.GetPos(), pOtroBicho.GetAngulo()));
    }

    //_________________________________________________________________________________________________
    //																									CMotorMaquinaTren
    //																									OtroBichoColisionaMiMovimiento
    //_________________________________________________________________________________________________
    public override bool OtroBichoColisionaMiMovimiento(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho,
                                         TVector3 PosicionOtro, TAngulo AnguloOtro)
    {
        CVolColision pOtroVolumen = pOtroBicho.GetVolColision();
        // Null checks come before GetMapa so the chain short-circuits safely; only creatures of
        // strictly lower collision type can block, and the test is only this motor's position
        // point against the other's volume.
        bool iRes = (pOtroVolumen != null) && (pOtroBicho.GetSector() != null) && (m_pBicho.GetSector() != null)
                            && (pOtroBicho.GetSector().GetMapa() == m_pBicho.GetSector().GetMapa())
                             && (pOtroBicho.GetTipoColision() < m_pBicho.GetTipoColision())
                             && CVolColision.SiIntersecaPuntualConVolumen(EstEstDin.Posicion, pOtroVolumen,
                                                                         PosicionOtro, AnguloOtro);

        if (iRes)
        {
            // Vertical overlap test, e.g. me at z 0 with height 3 and the other at z 2 keeps the
            // collision, while the other at z 4 (above my top of 3) clears it.
            float fTechoMio = EstEstDin.Posicion.z + m_pBicho.GetVolColision().GetAltura();
            float fTechoOtro = PosicionOtro.z + pOtroVolumen.GetAltura();
            iRes = !(EstEstDin.Posicion.z > fTechoOtro) && !(PosicionOtro.z > fTechoMio);
        }

        return iRes;
    }

    //_________________________________________________________________________________________________
    //																									CMotorMaquinaTren
    //																									PosicionEnMapaEsLegal
    //_________________________________________________________________________________________________
    protected override bool PosicionEnMapaEsLegal(TEstadoEstaticoDinamico EstEstDin)
    {
        // Judges the sector held in the motor's own state; in Teleport that is the same state
        // object passed in.
        return ((m_EstadoEstaticoDinamico.pSector != null)
                 && CondicionesValidezSectoresObjeto(m_EstadoEstaticoDinamico.pSector));
    }

    //_________________________________________________________________________________________________
    //																									CMotorMaquinaTren
    //																									OtrosBichosImpidenMoverme
    //_________________________________________________________________________________________________
    public override bool OtrosBichosImpidenMoverme(TEstadoEstaticoDinamico EstEstDin)
    {
        // Movement blocking reuses the base class's teleport blocking test.
        return base.OtrosBichosImpidenTeleportarme(EstEstDin);
    }


    //_________________________________________________________________________________________________
    //																									CMotorMaquinaTren
    //																									GetpEstadoEstaticoDinamico
    //_________________________________________________________________________________________________
    protected TEstadoEstaticoDinamico GetpEstadoEstaticoDinamico()
    {
        return m_EstadoEstaticoDinamico;
    }

    //_________________________________________________________________________________________________
    //																									CMotorMaquinaTren
    //																									CondicionesValidezSectoresObjeto
    //_________________________________________________________________________________________________
    private static bool CondicionesValidezSectoresObjeto(TSector pSector)
    {
        // A sector is valid if it is transitable or has TieneFarola, and is not about to become
        // intransitable; it does not check for null, so callers test the sector first.
        return ((pSector.EsTransitable() || pSector.TieneFarola()) && (!pSector.EsProximamenteIntransitable()));
    }



};
