/*
 * Runs the per-tick movement for a character on rails and stores that movement in save games. On
 * each active tick, CalculaNuevoEstadoEstaticoDinamico picks a routine by state: it either
 * advances the rail parameter through RAILUT_CalcNuevoParametro or slides a dying character in
 * world space, and TraduceCoordenadas turns rail positions into a world pose and a per-tick
 * velocity. ConfirmaEstaticoDinamico then pushes the result to the bicho and applies any state
 * queued with SetEstadoAlConfirmar; AnulaEstaticoDinamico instead restores the snapshots and fails
 * the order. SetEstado maps each internal state to the public state, flags and speeds, and
 * Serialise saves the fields in a fixed order, after which MiSav finds the destination edge again
 * from its id.
 */
using System;

/**
  \addtogroup TObjetosGraficoMotor
  \ingroup TAssemblyRoboforge
  @{
*/

/*
==============================================================

  CMotorRailes

==============================================================
*/
public partial class CMotorRailes
{
    //----------------------------------------------------------------------------------------------

    int MiSav(ISavRW _pRW) // Handler universal para ISavRW
    {
        if(_pRW.IsReading())
        {
            // After loading, the destination edge is looked up by its saved id in the rail system
            // of the loaded sector's scenario; -1 leaves it null, as BorraVars set it.
            if(m_iDestArista != -1)
            {
                CSistemaRailes pSistemaRailes = Globals.g_pMundo.GetMundoRailes().GetSistemaRailesByEscenario(m_EstadoEstaticoDinamico.pSector.GetIndiceEscenario());
                m_pDestArista = pSistemaRailes.GetAristaById((uint)m_iDestArista);
            }
        }

        return Base.RET_OK;
    }

    //----------------------------------------------------------------------------------------------
  public override int Serialise(ISavRW _pRW)
    {
	// Reading starts from cleared values, so m_pDestArista is null until MiSav resolves it.
	if( _pRW.IsReading() ) BorraVars();
	base.Serialise(_pRW);
	// Motor fields are handled only when the base state is valid; one code path serves both
	// reading and writing, so the field order here defines the save layout.
	if( IsOk() )
	{
	    // Each state travels as one byte.
	    m_uEstado                   = (TEstadoInterno)_pRW.savType ((Byte) m_uEstado                );
	    m_uEstadoEnCola             = (TEstadoInterno)_pRW.savType ((Byte) m_uEstadoEnCola          );
	    m_uEstadoPausa              = (TEstadoInterno)_pRW.savType ((Byte) m_uEstadoPausa           );
	    m_EstadoRailes.Serialise(_pRW);
	    m_AntiguoEstadoRailes.Serialise(_pRW);
	    m_EstadoEstaticoDinamico.Serialise(_pRW);
	    m_AntiguoEstEstDin.Serialise(_pRW);

	    m_Acel                      = _pRW.savType (m_Acel                     );
	    m_fAcel                     = _pRW.savType (m_fAcel                    );
	    m_fVelConSigno              = _pRW.savType (m_fVelConSigno             );	
	    m_fVelDeseada               = _pRW.savType (m_fVelDeseada              );
	    m_bTInc                     = _pRW.savType (m_bTInc                    );
	    m_VelAngMax                 = _pRW.savType (m_VelAngMax                );
	    m_fDestLambda               = _pRW.savType (m_fDestLambda              );
	    m_iDestArista               = _pRW.savType (m_iDestArista               );
	    m_bDestAristaSentidoDefecto = _pRW.savType (m_bDestAristaSentidoDefecto);
	    m_bConexionANextAristaPorNodo0NextArista = _pRW.savType (m_bConexionANextAristaPorNodo0NextArista);
	    m_uNodoAAtravesar           = _pRW.savType (m_uNodoAAtravesar          );
	    m_bCambiarEstadoAlConfirmar = _pRW.savType (m_bCambiarEstadoAlConfirmar);
	    m_fLastVarT                 = _pRW.savType (m_fLastVarT                );
	    m_fVarTAverage              = _pRW.savType (m_fVarTAverage             );

	    // Runs last because it needs both the loaded sector and m_iDestArista.
	    MiSav(_pRW);
	}
	return Base.RET_OK;
    }

  //----------------------------------------------------------------------------------------------

    // Método de confirmación del estado estático - dinámico, updatea el bicho con este nuevo estado.
    void ConfirmaEstaticoDinamico()
    {
         // Only the three moving states push a new pose to the bicho; every other state leaves the
         // bicho as it is.
         switch(m_uEstado)
        {
            case TEstadoInterno.STIN_GOTO_RAILES_BUSCADOR:
                ConfirmaEstaticoDinamico_GotoRailesBuscador();
                break;

            case TEstadoInterno.STIN_GOTO_RAILES:
                ConfirmaEstaticoDinamico_GotoRailes();
                break;
            
            case TEstadoInterno.STIN_MURIENDOSE:
                ConfirmaEstaticoDinamico_Muriendose();
                break;

            default:
                break;  
        }

        // A transition queued during this tick's calculation, such as reaching the goal, takes
        // effect only here, after the final pose has been pushed.
        if(m_bCambiarEstadoAlConfirmar)
        {
            SetEstado(m_uEstadoEnCola);
        }
    }  
    
    //----------------------------------------------------------------------------------------------

    protected override void ConfirmaEstaticoDinamicoAngular(TEstadoEstaticoDinamico EstEstDin)
    {
        m_pBicho.SetAngulo(EstEstDin.Ang);
    }

    protected override void ConfirmaEstaticoDinamicoLineal(TEstadoEstaticoDinamico EstEstDin)
    {
        m_pBicho.SetPos(EstEstDin.Posicion);
        m_pBicho.SetSector(EstEstDin.pSector);
    }

    /// <summary>
    /// Stores the edge, parameter and direction on the bicho, where AlmacenaEstadoActual reads them
    /// back at the start of the next tick.
    /// </summary>
    void ConfirmaEstadoRailes(TEstadoEstaticoRailes EstRailes)
    {
        m_pBicho.SetAristaRailes(EstRailes.pArista);
        m_pBicho.SetAristaParam(EstRailes.lambda);
        m_pBicho.SetSentidoAristaDefecto(EstRailes.bSentidoDefecto);
    }

    void ConfirmaEstaticoDinamico_GotoRailesBuscador()
    {
        ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
        ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
        ConfirmaEstadoRailes(m_EstadoRailes);
    }

    void ConfirmaEstaticoDinamico_GotoRailes()
    {
       ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
       ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
       ConfirmaEstadoRailes(m_EstadoRailes);
    }

    void ConfirmaEstaticoDinamico_Muriendose()
    {
        // The dying character is off the rails, so only the position, sector and angle are pushed.
        ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
        ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);

        // The death check looks one step ahead: with a straight-line start speed of 1.0, the
        // signed speed is 0.6 after the first tick (0.6-0.4 is not negative, so it continues) and
        // 0.2 after the second (0.2-0.4 is negative), so the second tick ends in STIN_MUERTO; an
        // actual speed at or below UMBRAL_PARADA ends it earlier.
        float fVel = m_fVelConSigno + m_fAcel;
        if ((fVel < 0) || (m_EstadoEstaticoDinamico.fVel <= UMBRAL_PARADA))
        {
            SetEstado(TEstadoInterno.STIN_MUERTO);
        }
    
    }
    
    // Reinicializa el nuevo estado con el estado antiguo guardado
    void AnulaEstaticoDinamico()
    {
        // The rail and dynamic states are rolled back here; the character itself was never updated
        // this tick, so it stays where it was.
        m_EstadoRailes.CopyFrom(m_AntiguoEstadoRailes);
        m_EstadoEstaticoDinamico.CopyFrom(m_AntiguoEstEstDin);
        // Every branch ends in STIN_FALLADO, which also sets the desired speed and the velocity to
        // zero.
        switch(m_uEstado)
        {
            case TEstadoInterno.STIN_GOTO_RAILES_BUSCADOR:
                SetEstado(TEstadoInterno.STIN_FALLADO);
                break;
            
            case TEstadoInterno.STIN_GOTO_RAILES:
                SetEstado(TEstadoInterno.STIN_FALLADO);
                break;

            case TEstadoInterno.STIN_MURIENDOSE:
                SetEstado(TEstadoInterno.STIN_FALLADO);
                break;

            default:
                SetEstado(TEstadoInterno.STIN_FALLADO);
                break;
        }
    }

    void CalculaNuevoEstadoEstaticoDinamico(TEstadoEstaticoDinamico EstEstDin, TEstadoEstaticoRailes EstRailes)
    {
        // Other states leave the live state unchanged, and Run still tests it for collisions.
        switch(m_uEstado)
        {
            case TEstadoInterno.STIN_GOTO_RAILES_BUSCADOR:
                CalculaDesplazamientoGotoRailesBuscador(EstEstDin, EstRailes);
                break;

            case TEstadoInterno.STIN_GOTO_RAILES:
                CalculaDesplazamientoGotoRailes(EstEstDin, EstRailes);
                break;

            case TEstadoInterno.STIN_MURIENDOSE:
                CalculaDesplazamientoMuriendose(EstEstDin, EstRailes);
                break;

            default:
                break;  
        }
    }


    void CalculaDesplazamientoGotoRailesBuscador(TEstadoEstaticoDinamico EstEstDin, TEstadoEstaticoRailes EstRailes)
    {
        bool bEsFinIncremento = false;

        // The helper updates lambda, the end flag and m_fLastVarT through its ref arguments.
        UtilRailes.RAILUT_CalcNuevoParametro(EstRailes.pArista, m_pDestArista, m_bConexionANextAristaPorNodo0NextArista, m_bTInc,
                                m_fVelDeseada, (m_VelAngMax.GetGrados()),
                                ref EstRailes.lambda, ref bEsFinIncremento, ref m_fLastVarT);
       
        m_fVarTAverage = (m_fVarTAverage + m_fLastVarT)/2;

        // On completion the live rail state switches to the destination edge and direction;
        // reaching the point is only queued, so a blocked move can still cancel it.
        if(bEsFinIncremento)
        {
            ActualizaFinGotoRailesBuscador(EstRailes);
            SetEstadoAlConfirmar(TEstadoInterno.STIN_PUNTOALCANZADO);
        }

        // Converted after any edge switch, so the world pose matches the edge now in use.
        TraduceCoordenadas(EstEstDin, EstRailes);

        // TraduceCoordenadas gives an unsigned speed, which is made negative when lambda moved
        // against the forward direction compared with the bicho's confirmed parameter; for
        // example, with the forward flag true, a confirmed 0.5 and a new 0.45 give a negative
        // speed.
        if(EstRailes.bSentidoDefecto)
        {
            if(EstRailes.lambda < m_pBicho.GetAristaParam())
            {
                EstEstDin.fVel = -EstEstDin.fVel;
            }
        }
        else
        {
            if(EstRailes.lambda > m_pBicho.GetAristaParam())
            {
                EstEstDin.fVel = -EstEstDin.fVel;
            }
        }
    }

    void CalculaDesplazamientoMuriendose(TEstadoEstaticoDinamico EstEstDin, TEstadoEstaticoRailes EstRailes)
    {
        // Calcula el vector velocidad:
        //  --> V = V0 + at;
        TVector2 Vel;
        Vel = default(TVector2);
        
        // The desired and signed speeds both drop by the deceleration each tick, even when the
        // position below cannot change.
        m_fVelDeseada += m_fAcel;
        m_fVelConSigno   += m_fAcel;

        // Moves only while the next speed stays positive; the new velocity is the old vector plus
        // the opposing deceleration vector.
        if(EstEstDin.fVel + m_fAcel > 0)
        {
            GlobalMembers.AddVector(ref Vel, EstEstDin.VecVel, m_Acel);

            // Transforma coordenadas cartesianas
            TSector pSector;
            TVector2 NuevaPos = new TVector2(EstEstDin.Posicion.x + Vel.x, EstEstDin.Posicion.y + Vel.y);
            pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), NuevaPos, m_pBicho.GetSector());
            // If no sector is found for the new point, the position and velocity stay as they were
            // for this tick.
            if(pSector != null)
            {
                SetVecVel(Vel);
                EstEstDin.Posicion.x = NuevaPos.x;
                EstEstDin.Posicion.y = NuevaPos.y;
               	// The height comes from the new sector at the new x-y point.
               	EstEstDin.Posicion.z = pSector.GetAltura(NuevaPos);
                EstEstDin.pSector = pSector;
            }
        }
               
    }

    void CalculaDesplazamientoGotoRailes(TEstadoEstaticoDinamico EstEstDin, TEstadoEstaticoRailes EstRailes)
    {
        bool bEsFinIncremento = false;

        // No destination edge is passed, so the movement stays on the current edge.
        UtilRailes.RAILUT_CalcNuevoParametro(EstRailes.pArista, null, false, m_bTInc, m_fVelDeseada, m_VelAngMax.GetGrados(),
                                ref EstRailes.lambda, ref bEsFinIncremento, ref m_fLastVarT);
        m_fVarTAverage = (m_fVarTAverage + m_fLastVarT)/2;
        // Arrival is detected when lambda reaches or passes the target in the direction of travel;
        // for example, increasing towards 0.8 and landing on 0.83 sets lambda back to 0.8 and
        // queues STIN_PUNTOALCANZADO.
        if((m_bTInc && ( EstRailes.lambda >= m_fDestLambda) ) || (!m_bTInc && (EstRailes.lambda <= m_fDestLambda)))
        {
            ActualizaFinGotoRailes(EstRailes);
            SetEstadoAlConfirmar(TEstadoInterno.STIN_PUNTOALCANZADO);
        }

        TraduceCoordenadas(EstEstDin, EstRailes);

        if(EstRailes.bSentidoDefecto)
        {
            if(EstRailes.lambda < m_pBicho.GetAristaParam())
            {
                EstEstDin.fVel = -EstEstDin.fVel;
            }
        }
        else
        {
            if(EstRailes.lambda > m_pBicho.GetAristaParam())
            {
              EstEstDin.fVel = -EstEstDin.fVel;
            }
        }
    }

    public override void PostInit()
    {
        // Este Motor no necesita PostInit.
    }

    /// <summary>
    /// Resets the existing state objects field by field instead of replacing them, so every
    /// reference to them still points to the live objects.
    /// </summary>
    void BorraVars()
    {
        m_uEstado                   = TEstadoInterno.STIN_SIN_HACER_NADA;
        m_uEstadoEnCola             = TEstadoInterno.STIN_SIN_HACER_NADA;
        m_uEstadoPausa              = TEstadoInterno.STIN_SIN_HACER_NADA;

        m_EstadoRailes.pArista     = null;
        m_EstadoRailes.bSentidoDefecto  = false;
        m_EstadoRailes.lambda      = 0;

        m_AntiguoEstadoRailes.pArista     = null;
        m_AntiguoEstadoRailes.bSentidoDefecto  = false;
        m_AntiguoEstadoRailes.lambda      = 0;

        BorraEstadoEstaticoDinamico(m_EstadoEstaticoDinamico);
        BorraEstadoEstaticoDinamico(m_AntiguoEstEstDin);
        
        m_Acel                      = TVector2.Zero;
        m_fAcel                     = 0;
        m_fVelConSigno              = 0;
        m_fVelDeseada               = 0;
        m_bTInc                     = false;
        m_VelAngMax                 = TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_MAX_DEFECTO);
        m_fDestLambda               = 0;
        // -1 tells MiSav there is no destination edge to look up.
        m_iDestArista               = -1;
        m_bDestAristaSentidoDefecto = false;
        m_bConexionANextAristaPorNodo0NextArista = false;
        m_pDestArista               = null;
        m_uNodoAAtravesar           = 0;
        m_bCambiarEstadoAlConfirmar = false;
        m_fLastVarT                 = UMBRAL_PARADA;
        m_fVarTAverage              = 0;

        m_fMaxSubida = 15.0f;
        m_fMaxBajada = 20.0f;
    }

    void LiberaVars()
    {
    }

    void SetVelDeseada(float fVel)
    {
        m_fVelDeseada = fVel;
    }

    /// <summary>
    /// Keeps fVel equal to the length of VecVel; for example, (3,4) gives 5.
    /// </summary>
    void SetVecVel(TVector2 pVecVel)
    {
        m_EstadoEstaticoDinamico.VecVel = pVecVel;
        m_EstadoEstaticoDinamico.fVel   = GlobalMembers.ModVector(m_EstadoEstaticoDinamico.VecVel);
    }

    /// <summary>
    /// The internal state is stored before the switch; STIN_PAUSADO has no case, so it changes
    /// nothing else.
    /// </summary>
    void SetEstado(TEstadoInterno Estado)
    {
        m_uEstado = Estado;
        switch(Estado)
        {
            case TEstadoInterno.STIN_SIN_HACER_NADA:
            {
                SetVelDeseada(0);
                SetVecVel(TVector2.Zero);
                DesactivaFlags(1);
                SetEstadoPublico(TEstado.ST_SIN_HACER_NADA);
                break;
            }
            
            case TEstadoInterno.STIN_GOTO_RAILES_BUSCADOR:
            {
                SetEstadoPublico(TEstado.ST_EJECUTANDO);
                ActivaFlags(1);
                break;
            }

            case TEstadoInterno.STIN_GOTO_RAILES:
            {
                SetEstadoPublico(TEstado.ST_EJECUTANDO);
                ActivaFlags(1);
                break;
            }

            // Reaching a point stops the motor: the desired speed and the velocity go to zero and
            // the order reports fulfilled.
            case TEstadoInterno.STIN_PUNTOALCANZADO:
            {
                SetVelDeseada(0);
                SetVecVel(TVector2.Zero);
                SetEstadoPublico(TEstado.ST_CUMPLIDO);
                DesactivaFlags(1);
                break;
            }

            // Death keeps the last velocity values; only the public state and flag 1 change.
            case TEstadoInterno.STIN_MUERTO:
            {
                SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
                DesactivaFlags(1);
                break;
            }

            case TEstadoInterno.STIN_MURIENDOSE:
            {
                SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                ActivaFlags(1);
                break;
            }

            case TEstadoInterno.STIN_FALLADO:
            {
                SetVelDeseada(0);
                SetVecVel(TVector2.Zero);
                DesactivaFlags(1);
                SetEstadoPublico(TEstado.ST_FALLADO);
                break;
            }

            default:
                break;
        }
    }
    
    /// <summary>
    /// Only queues the change: ConfirmaEstaticoDinamico applies it after a successful move, and Run
    /// clears it at the start of the next tick. A second call in the same tick replaces the queued
    /// state.
    /// </summary>
    void SetEstadoAlConfirmar(TEstadoInterno Estado)
    {
       m_bCambiarEstadoAlConfirmar = true;
       m_uEstadoEnCola = Estado;
    }
    
    /// <summary>
    /// Searches the node's outgoing edges by id and stops at the first match; a null node or edge
    /// gives false.
    /// </summary>
    bool ConectaConArista(TRailNodo pNodo, TRailArista pArista)
    {
        bool bEnc = false;

        if((pNodo != null) && (pArista != null))
        {
            for(uint i = 0; (!bEnc) && (i < pNodo.uNumAristasSalientes); i++)
            {
                bEnc = (pNodo.ppAristasSalientes[i].uId == pArista.uId); 
            }
        }

        return bEnc;
    }

    /// <summary>
    /// Every map position is accepted here.
    /// </summary>
    protected override bool PosicionEnMapaEsLegal(TEstadoEstaticoDinamico EstEstDin)
    {
        return true;
    }

    /// <summary>
    /// Tests against the other bicho's current position and angle.
    /// </summary>
    protected override bool BichoImpideMoverme(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho)
    {
        bool bImpide = false;
        CVolColision pVolBicho = pOtroBicho.GetVolColision();

        bImpide = OtroBichoColisionaMiMovimiento(EstEstDin, pOtroBicho, pOtroBicho.GetPos(), pOtroBicho.GetAngulo());

        return bImpide;
    }

    /// <summary>
    /// A collision needs the other bicho to have a collision volume and a sector on the same map as
    /// this bicho, which must itself have a sector; then this bicho's volume at the proposed pose
    /// is tested against the other's volume at the given pose.
    /// </summary>
    public override bool OtroBichoColisionaMiMovimiento(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho, TVector3 PosicionOtro, TAngulo AnguloOtro)
    {
        bool bColision = false;

        CVolColision pOtroBicho_VolColision = pOtroBicho.GetVolColision();

        if
        (
        	(pOtroBicho.GetSector() != null) &&
        	(pOtroBicho_VolColision != null) &&
        	(pOtroBicho.GetSector().GetMapa() == m_pBicho.GetSector().GetMapa()) &&
        	(CVolColision.SiIntersecanVolumenes(m_pBicho.GetVolColision(), EstEstDin.Posicion, EstEstDin.Ang, 
        		pOtroBicho_VolColision, PosicionOtro, AnguloOtro))
        )
        {
        	bColision	= true;
        }

        return bColision;
    }
    
    /// <summary>
    /// lambda is left as the parameter calculation produced it.
    /// </summary>
    void ActualizaFinGotoRailesBuscador(TEstadoEstaticoRailes EstRailes)
    {
        EstRailes.bSentidoDefecto  = m_bDestAristaSentidoDefecto;
        EstRailes.pArista          = m_pDestArista;
    }

    void ActualizaFinGotoRailes(TEstadoEstaticoRailes EstRailes)
    {
        EstRailes.lambda = m_fDestLambda;
    }

    void TraduceCoordenadas(TEstadoEstaticoDinamico EstEstDin, TEstadoEstaticoRailes EstRailes)
    {
        // The pose before conversion is copied because the conversion overwrites it in place.
        TEstadoEstaticoDinamico EstadoAntes = new TEstadoEstaticoDinamico();
        EstadoAntes.CopyFrom(EstEstDin);
        // Needs an edge with node 0 set, since the rail system is taken from that node.
        UtilRailes.RAILUT_RailesAMundo(EstRailes.pArista, EstRailes.lambda, EstRailes.bSentidoDefecto, EstRailes.pArista.pNodo0.pSistemaRailes,
                                       ref EstEstDin.Posicion, ref EstEstDin.pSector, ref EstEstDin.Ang);
        // Velocities are the per-tick change from the previous pose: moving from (10,0) to (13,4)
        // gives VecVel (3,4) and fVel 5; height is ignored.
        CalculaVelocidades(EstadoAntes, EstEstDin);
    }
    
    void EliminaVelocidades(TEstadoEstaticoDinamico EstEstDin)
    {
        EstEstDin.VelAng = TAngulo.c_ZeroAng;
        EstEstDin.fVel   = 0;
        EstEstDin.VecVel = TVector2.Zero;
    }

    void CalculaVelocidades(TEstadoEstaticoDinamico EstadoAntes, TEstadoEstaticoDinamico EstEstDin)
    {
        TVector2 VecVel = new TVector2(EstEstDin.Posicion.x-EstadoAntes.Posicion.x, EstEstDin.Posicion.y-EstadoAntes.Posicion.y);
        
        // Calcula la velocidad.
        EstEstDin.fVel   = GlobalMembers.ModVector(VecVel);
        EstEstDin.VecVel = VecVel;
        EstEstDin.VelAng.SetResta(EstEstDin.Ang, EstadoAntes.Ang);
    }

    /// <summary>
    /// Reads the bicho's confirmed pose and rail state into the given states; the velocity fields
    /// are left untouched.
    /// </summary>
    void AlmacenaEstadoActual(TEstadoEstaticoDinamico EstEstDin, TEstadoEstaticoRailes EstRailes)
    {
        // Guarda el estado cartesiano.
        EstEstDin.Ang.CopyFrom(m_pBicho.GetAngulo());
        EstEstDin.Posicion   = m_pBicho.GetPos();
        EstEstDin.pSector    = m_pBicho.GetSector();

        // Guarda el estado railes.
        EstRailes.bSentidoDefecto  = m_pBicho.IsSentidoAristaDefecto();
        EstRailes.lambda           = m_pBicho.GetAristaParam();
        EstRailes.pArista          = m_pBicho.GetAristaRailes();
    }
    
    /// <summary>
    /// Compares with UMBRAL_CERCANIA_CARTESIANO the x-y distance between the current world position
    /// and the point at fDestParam on the curve of the current edge.
    /// </summary>
    bool CercaDeDestino(float fDestParam)
    {
        CCurvaHermite pCurva = new CCurvaHermite();
        TVector2 PtoDest;
        PtoDest = default(TVector2);
        
        UtilRailes.RAILUT_DefineCurva(m_EstadoRailes.pArista, pCurva, 1f);
        pCurva.CalcPointByParam(fDestParam, ref PtoDest);

        return (GlobalMembers.DistVector(new TVector2(m_EstadoEstaticoDinamico.Posicion.x, 
                                  m_EstadoEstaticoDinamico.Posicion.y), PtoDest) <= UMBRAL_CERCANIA_CARTESIANO);
    }

    protected override TEstadoEstaticoDinamico GetpEstadoEstaticoDinamico()
    {
        return m_EstadoEstaticoDinamico;
    }
}
/**
  @}
*/
