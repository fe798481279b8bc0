/**
  \addtogroup TObjetosGraficoMotor
  \ingroup TAssemblyRoboforge
  @{
*/
public class TEstadoEstaticoRailes
{
	/// <summary>
	/// Edge the position lies on; CopyFrom copies the reference, so the live and saved states can
	/// point to the same edge object.
	/// </summary>
	public TRailArista  pArista;
	/// <summary>
	/// Position along pArista as a parameter; the public setters only accept values from 0 to 1.
	/// </summary>
	public float        lambda;
	/// <summary>
	/// Which way along the edge counts as forward; the movement routines check it to sign the
	/// speed, and it is recombined when crossing to another edge.
	/// </summary>
	public bool         bSentidoDefecto;

	/// <summary>
	/// Reads or writes the three fields through the same calls, so loading depends on this exact
	/// field order; always returns 0.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		pArista       = _pRW.savPtr(pArista);
		lambda        = _pRW.savType(lambda);
		bSentidoDefecto = _pRW.savType(bSentidoDefecto);
		return 0;
	}

	/// <summary>
	/// Field-by-field copy used to snapshot the live state before a move and to restore it when the
	/// move is rejected.
	/// </summary>
	public void CopyFrom(TEstadoEstaticoRailes aSrc)
	{
		pArista         = aSrc.pArista;
		lambda          = aSrc.lambda;
		bSentidoDefecto = aSrc.bSentidoDefecto;
	}

    /// <summary>
    /// Starts with no edge; lambda and the direction flag keep the language defaults 0 and false.
    /// </summary>
    public TEstadoEstaticoRailes()
    {
        pArista = null;
    }
};

/*
==============================================================

  CMotorRailes

==============================================================
*/
public partial class CMotorRailes : CMotor
{
    // Constantes.
    const float MOD_DECELERACION_MURIENDOSE   = 0.4f;          // Procentaje de decremento en la deceleración al morirse.
    /// <summary>
    /// Speed threshold per tick: while dying, a speed at or below it ends in STIN_MUERTO; BorraVars
    /// also uses it as the starting m_fLastVarT.
    /// </summary>
    const float UMBRAL_PARADA                 = 0.1f;          // Para cuando la velocidad está por debajo.
    /// <summary>
    /// Distance in the x-y plane within which GotoRailes treats the target as already reached and
    /// starts no movement.
    /// </summary>
    const float UMBRAL_CERCANIA_CARTESIANO    = 13;            // Para cuando esta por debajo de este umbral de distancia se considera que está "cerca".
    /// <summary>
    /// Read as degrees by MakeAnguloGrados; used when the definition has no VELANGULARMAX key and
    /// on every BorraVars.
    /// </summary>
    const float VELOCIDAD_ANGULAR_MAX_DEFECTO = 1.0f;          // Velocidad angular máxima.
    
    // Estados internos del MotorRailes.
    enum TEstadoInterno
    {
        /// <summary>
        /// Serialise saves these values as one byte each, so their numeric order is part of the
        /// save format; reordering or inserting values changes how existing saves load.
        /// </summary>
        STIN_SIN_HACER_NADA,                    ///< Sin acción actual.
        STIN_MUERTO,                            ///< Muerto.
        STIN_GOTO_RAILES_BUSCADOR,              ///< Va a un nodo alcanzando las aristas salientes del mismo.
        STIN_GOTO_RAILES,                       ///< Busca un punto en particular.
        STIN_PUNTOALCANZADO,                    ///< Punto Alcanzado.
        /// <summary>
        /// SetEstado has no case for this value, so entering it leaves the public state, flags and
        /// velocities untouched; Despausa restores m_uEstadoPausa directly.
        /// </summary>
        STIN_PAUSADO,                           ///< Pausado.
        STIN_FALLADO,                           ///< Fallado.
        /// <summary>
        /// The character leaves the rails and slides in world coordinates, losing speed each tick
        /// until it reaches STIN_MUERTO.
        /// </summary>
        STIN_MURIENDOSE                         ///< Estado transitorio que hace que el bicho se esté muriendo. 
    };
    
    // Estado interno.
    TEstadoInterno       m_uEstado;             // Estado enterno.
    /// <summary>
    /// Target of a deferred transition: it is set during the movement calculation and applied by
    /// ConfirmaEstaticoDinamico only if that tick's move is accepted.
    /// </summary>
    TEstadoInterno       m_uEstadoEnCola;       // Estado siguiente.
    /// <summary>
    /// State that Despausa returns to; it is written only when pausing from a state that is neither
    /// paused nor dead.
    /// </summary>
    TEstadoInterno       m_uEstadoPausa;        // Estado Pausado.
    
    // Estado del Motor.
    TEstadoEstaticoRailes m_EstadoRailes     = new TEstadoEstaticoRailes();
    /// <summary>
    /// Filled each tick from the bicho's confirmed rail position before the new one is computed, so
    /// a blocked move can be undone.
    /// </summary>
    TEstadoEstaticoRailes m_AntiguoEstadoRailes = new TEstadoEstaticoRailes(); // Guarda estado anterior por si no es asumible el impulso.

    // Estado Cartesiano;
    TEstadoEstaticoDinamico m_EstadoEstaticoDinamico = new TEstadoEstaticoDinamico();
    /// <summary>
    /// Filled each tick from the bicho's confirmed world pose, for the same rollback.
    /// </summary>
    TEstadoEstaticoDinamico m_AntiguoEstEstDin       = new TEstadoEstaticoDinamico(); // Guarda estado anterior por si no es asumible el impulso.
    
    // Parámetros del movimiento.
    TVector2     m_Acel;                     // Aceleración a la que está.
    /// <summary>
    /// Signed amount added to the speeds each tick while dying; Muerete sets it to minus
    /// MOD_DECELERACION_MURIENDOSE.
    /// </summary>
    float        m_fAcel;                    // Aceleración módulo.
    /// <summary>
    /// Used only while dying: it starts at the speed the motor has when Muerete runs and drops by
    /// m_fAcel each tick; a negative next value ends in death.
    /// </summary>
    float        m_fVelConSigno;             // Velocidad módulo con signo.
    /// <summary>
    /// Speed requested by the last Goto call; the stopped, reached and failed states set it to
    /// zero, and it drops each tick while dying.
    /// </summary>
    float        m_fVelDeseada;              // Velocidad deseada.
    /// <summary>
    /// True when the rail parameter must grow to reach the goal; GotoRailesBuscador sets it when
    /// the crossing node is node 1 of the current edge.
    /// </summary>
    bool         m_bTInc;                    // Flag de incrementación del parámetro.
    TAngulo      m_VelAngMax;                // Velocidad angular máxima.
    /// <summary>
    /// Target parameter on the current edge; once lambda reaches or passes it, lambda is set to it
    /// exactly.
    /// </summary>
    float        m_fDestLambda;              // Parámetro de destino.      (Para GotoRailes).
    /// <summary>
    /// -1 means no destination edge; the id is saved so that m_pDestArista can be found again after
    /// loading.
    /// </summary>
    int          m_iDestArista;              // Id de arista de destino.
    bool         m_bDestAristaSentidoDefecto;// Sentido defecto de la arista de destino (Para GotoRailesBuscador);
    bool         m_bConexionANextAristaPorNodo0NextArista; // Conexión a la siguiente arista es por el nodo 0 de la arista siguiente.
    TRailArista  m_pDestArista;              // Arista de destino.        (Para GotoRailesBuscador);
    uint         m_uNodoAAtravesar;          // Nodo a atravesar,         (Para GotoRailesBuscador);
    /// <summary>
    /// Cleared at the start of each active Run and set only by SetEstadoAlConfirmar.
    /// </summary>
    bool         m_bCambiarEstadoAlConfirmar;// Cambia al estado en cola al confirmar.
    float        m_fLastVarT;
    /// <summary>
    /// Updated each moving tick as the plain mean of its old value and m_fLastVarT; for example, 0
    /// and 0.1 give 0.05.
    /// </summary>
    float        m_fVarTAverage;             // Media moviel exponencial del Var T.

    // API pública:

    public CMotorRailes()
    {
    }

    /// <summary>
    /// Resets through End and BorraVars before anything else, so a motor that is initialised again
    /// starts from default values.
    /// </summary>
    public override int Init(CMsb pMsb, CBicho pBicho)
    {
        End();
        BorraVars();
    
        // Stays 1 unless both arguments are present and the base initialisation succeeds.
        int uResult = 1;
        if((pMsb != null) && (pBicho != null))
        {
            if(base.Init(pMsb, pBicho) == Base.RET_OK)
            {
                // Obtiene los atributos del motor.
                CMsb pMsbVelAngMax = pMsb.FindKey("VELANGULARMAX");
                if(pMsbVelAngMax != null)
                {
                    m_VelAngMax = TAngulo.MakeAnguloGrados(pMsbVelAngMax.GetFloat());
                }
                else
                {
                    m_VelAngMax = TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_MAX_DEFECTO);
                }

                // Atropella siempre.
                CMsb pMsbPuente = pMsb.FindKey("ATROPELLA_SIEMPRE");
                // Only the value 1 turns this on; if the key is missing or holds any other value,
                // the setting is left as it was.
                if((pMsbPuente != null) && (pMsbPuente.GetInt() == 1))
                {
                    SetAtropellaSiempre(true);
                }

                // Entering this state also sets the desired speed and the velocity to zero.
                SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
                m_uTipoMotor = 5;
                uResult = Base.RET_OK;
            }
            else
            {
                // If the base initialisation fails, the partial setup is undone and 1 is returned.
                LiberaVars();
                base.End();
            }
        }
        return uResult; 
    }

    public override void End()
    {
        // Tears down only a motor that reports IsOk, so Init can call End first on a fresh motor
        // and nothing happens.
        if(IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override void Run()
    {
        // While paused nothing runs, including base.Run.
        if(m_uEstado == TEstadoInterno.STIN_PAUSADO)
        {
            // No hace nada.
        }
        else
        {
            if(EstaActivo())
            {
                // Run del Bicho.
                m_bCambiarEstadoAlConfirmar = false;

                // The old states must be captured from the bicho before the new state is computed
                // into the live fields, because a rollback copies them back.
                AlmacenaEstadoActual(m_AntiguoEstEstDin, m_AntiguoEstadoRailes); 
                CalculaNuevoEstadoEstaticoDinamico(m_EstadoEstaticoDinamico, m_EstadoRailes);
                CMotor.ResetVisitaMotores();
                // The new pose reaches the bicho only if no other bicho blocks it; otherwise both
                // states are rolled back and the order fails.
                if(OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
                {
                    AnulaEstaticoDinamico();
                }
                else 
                {
                    ConfirmaEstaticoDinamico();
                }
            }
            else
            {
                // An inactive motor reports zero velocities but keeps its position.
                EliminaVelocidades(m_EstadoEstaticoDinamico);
            }
            
            base.Run();
        }
    }

    public override void SetPosRailes(TRailArista pArista, float fParam, bool bSentidoDefecto)
    {
        // A dead motor ignores the call and changes no state.
        if(m_uEstado != TEstadoInterno.STIN_MUERTO)
        {
            // Rejects edges with a missing node and parameters outside 0..1; for example, 1.2 ends
            // in STIN_FALLADO.
            if((pArista != null) && (pArista.pNodo0 != null) && (pArista.pNodo1 != null) && (0 <= fParam) && (fParam <= 1))
            {
                m_AntiguoEstadoRailes.CopyFrom(m_EstadoRailes);
                m_EstadoRailes.pArista  = pArista;
                m_EstadoRailes.lambda   = fParam;
                m_EstadoRailes.bSentidoDefecto       = bSentidoDefecto;

                m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);
                TraduceCoordenadas(m_EstadoEstaticoDinamico, m_EstadoRailes);
                // Velocities are set to zero after translation because TraduceCoordenadas derives
                // them from the position jump, and a placement should not count as movement.
                EliminaVelocidades(m_EstadoEstaticoDinamico);

                // A placement uses the same collision test as movement; if the spot is blocked,
                // both saved states are restored and the order fails.
                if(OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
                {
                    m_EstadoEstaticoDinamico.CopyFrom(m_AntiguoEstEstDin);
                    m_EstadoRailes.CopyFrom(m_AntiguoEstadoRailes);
                    SetEstado(TEstadoInterno.STIN_FALLADO);
                }
                else 
                {
                    // Pushes the position, sector, angle and rail state to the bicho.
                    ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
                    ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
                    ConfirmaEstadoRailes(m_EstadoRailes);
                    SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                }
            }
            else
            {
                SetEstado(TEstadoInterno.STIN_FALLADO);
            }
        }
    }

    public override void SetPosRailesAsociada(TVector3 pPos, TSector pSector, TAngulo Angulo)
    {
        if(m_uEstado != TEstadoInterno.STIN_MUERTO)
        {
            // The rail system is chosen by the sector's scenario index; a null sector or a missing
            // system fails the order.
            CSistemaRailes pSistemaRailes = (pSector != null) ? Globals.g_pMundo.GetMundoRailes().GetSistemaRailesByEscenario(pSector.GetIndiceEscenario()) : null;
            if((pSector != null) && (pSistemaRailes != null))
            {
                m_AntiguoEstadoRailes.CopyFrom(m_EstadoRailes);
                // The world pose is converted through ref arguments straight into the live rail
                // state fields.
                UtilRailes.RAILUT_MundoARailes(pPos, pSector, Angulo, pSistemaRailes, 
                                               ref m_EstadoRailes.pArista, ref m_EstadoRailes.lambda, ref m_EstadoRailes.bSentidoDefecto,
                                               TTipoTransformacion.TT_SIN_MANIOBRABLES, uint.MaxValue);
                                               
                m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);
                TraduceCoordenadas(m_EstadoEstaticoDinamico, m_EstadoRailes);
                EliminaVelocidades(m_EstadoEstaticoDinamico);

                if(OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
                {
                    m_EstadoEstaticoDinamico.CopyFrom(m_AntiguoEstEstDin);
                    m_EstadoRailes.CopyFrom(m_AntiguoEstadoRailes);
                    SetEstado(TEstadoInterno.STIN_FALLADO);
                }
                else 
                {
                    ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
                    ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
                    ConfirmaEstadoRailes(m_EstadoRailes);
                    SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                }
            }
            else
            {
                SetEstado(TEstadoInterno.STIN_FALLADO);
            }
        }
    }

    public override void GotoRailes(float fDestParam, float fVel)
    {
        if(m_uEstado != TEstadoInterno.STIN_MUERTO)
        {
            if((0 <= fDestParam) && (fDestParam <= 1))
            {
                // A target within UMBRAL_CERCANIA_CARTESIANO counts as reached at once, so no
                // movement starts.
                if(CercaDeDestino(fDestParam))
                {
                    SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                }
                else
                {
                    m_fDestLambda = fDestParam;
                    // Direction of travel: going from lambda 0.3 to a target of 0.8 the parameter
                    // increases, so m_bTInc is true.
                    m_bTInc = (m_fDestLambda > m_EstadoRailes.lambda);
                    m_fVelDeseada = fVel;

                    float sinusoide, cosenoide;
		            m_EstadoEstaticoDinamico.Ang.SinCos(out sinusoide,out cosenoide);
                    // The initial velocity vector is the unit heading scaled by fVel, so GetVecVel
                    // reports motion before the first step.
                    m_EstadoEstaticoDinamico.VecVel = new TVector2(cosenoide, sinusoide);
                    GlobalMembers.ScaleVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, fVel);
                    
                    SetEstado(TEstadoInterno.STIN_GOTO_RAILES); 
                }
            }
            else
            {
                SetEstado(TEstadoInterno.STIN_FALLADO);
            }
        }
    }

    public override void GotoRailesBuscador(TRailNodo pNodo, TRailArista pDestArista, float fVel)
    {
        if(m_uEstado != TEstadoInterno.STIN_MUERTO)
        {
            if(pNodo != null)
            {
                // The node must be an endpoint of the current edge, and the destination must
                // differ from the current edge and be one of the node's outgoing edges; otherwise
                // the order fails.
                if( (pNodo.uId == m_EstadoRailes.pArista.pNodo0.uId) || 
                    (pNodo.uId == m_EstadoRailes.pArista.pNodo1.uId) )
                {
                    if( (m_EstadoRailes.pArista != pDestArista) && 
                        (ConectaConArista(pNodo,  pDestArista)) )
                    {
                        m_iDestArista = (int) pDestArista.uId; 
                        m_pDestArista = pDestArista;
                        m_uNodoAAtravesar = pNodo.uId;
                        m_bConexionANextAristaPorNodo0NextArista = (pNodo.uId == pDestArista.pNodo0.uId);
                        
                        // Direction on the destination edge: when crossing through node 0 of the
                        // current edge, it is the XOR of entering at the destination's node 0 and
                        // the current flag; through node 1 it is the opposite. For example, with
                        // the current flag true and entry at the destination's node 0, crossing
                        // via node 0 gives false and via node 1 gives true.
                        if(m_EstadoRailes.pArista.uNodo0Id == m_uNodoAAtravesar)
                        {
                            m_bDestAristaSentidoDefecto = (pNodo.uId == pDestArista.pNodo0.uId) ^ m_EstadoRailes.bSentidoDefecto;
                        }
                        else
                        {
                            m_bDestAristaSentidoDefecto = ((pNodo.uId == pDestArista.pNodo0.uId) ? m_EstadoRailes.bSentidoDefecto : !m_EstadoRailes.bSentidoDefecto);
                        }
                        
                        m_bTInc       = (pNodo.uId == m_EstadoRailes.pArista.pNodo1.uId);
                        m_fVelDeseada = fVel;

                        float sinusoide, cosenoide;
                    	m_EstadoEstaticoDinamico.Ang.SinCos(out sinusoide,out cosenoide);
                        m_EstadoEstaticoDinamico.VecVel = new TVector2(cosenoide, sinusoide);
                        GlobalMembers.ScaleVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, fVel);
                        
                        SetEstado(TEstadoInterno.STIN_GOTO_RAILES_BUSCADOR);
                    }
                    else
                    {
                        SetEstado(TEstadoInterno.STIN_FALLADO);
                    }
                }
                else
                {
                    SetEstado(TEstadoInterno.STIN_FALLADO);
                }
            }
            else
            {
                SetEstado(TEstadoInterno.STIN_FALLADO);
            }
        }
    }

    public override void Para()
    {
        if(m_uEstado != TEstadoInterno.STIN_MUERTO)
        {
            SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
            // SetEstado has already reported ST_SIN_HACER_NADA; this later call replaces it, so a
            // stop reads as fulfilled.
            SetEstadoPublico(TEstado.ST_CUMPLIDO);
        }
    }

    public override void Pausa()
    {
        // Not run again while paused, so m_uEstadoPausa keeps the real state instead of
        // STIN_PAUSADO.
        if((m_uEstado != TEstadoInterno.STIN_MUERTO) && (m_uEstado != TEstadoInterno.STIN_PAUSADO))
        {
            m_uEstadoPausa = m_uEstado;
            SetEstado(TEstadoInterno.STIN_PAUSADO);
        }
    }

    public override void Despausa()
    {
        if((m_uEstado != TEstadoInterno.STIN_MUERTO) && (m_uEstado == TEstadoInterno.STIN_PAUSADO))
        {
            // Assigned directly instead of through SetEstado, so none of its side effects run;
            // pausing changed none of them either, so the motor resumes with its flags, public
            // state and velocities intact.
            m_uEstado = m_uEstadoPausa;
        }
    }

    public override void Muerete()
    {
        if(m_uEstado != TEstadoInterno.STIN_MUERTO)
        {
            ActivaFlags(2);
            SetEstado(TEstadoInterno.STIN_MURIENDOSE);

            // The deceleration vector opposes the current velocity: for VecVel (3,4) it becomes
            // (-0.24,-0.32), which is 0.4 units per tick against the motion.
            m_fVelConSigno    = m_EstadoEstaticoDinamico.fVel;
            m_Acel     = m_EstadoEstaticoDinamico.VecVel;
            m_fAcel    = -MOD_DECELERACION_MURIENDOSE;
            GlobalMembers.NormalizeVector(ref m_Acel);
            GlobalMembers.ScaleVector(ref m_Acel, m_Acel, m_fAcel);
        }
    }

    public override float GetVel()
    {
        return m_EstadoEstaticoDinamico.fVel;
    }

    public override TVector2 GetVecVel()
    {
        return m_EstadoEstaticoDinamico.VecVel;
    }

    public override TAngulo GetVelAng()
    {
        return m_EstadoEstaticoDinamico.VelAng;
    }

    public override float GetVelDeseada()
    {
        return m_fVelDeseada;
    }

    public override bool TengoIniciativaMovimiento()
    {
        return (GetVelDeseada() > 0.0f); //If speed != 0 then I am moving on my own
    }

    /// <summary>
    /// No impulse is accepted, and RecibeImpulso discards every impulse, so external impulses do
    /// not move this motor.
    /// </summary>
    protected override bool ImpulsoAsumible(TEstadoEstaticoDinamico EstEstDin)
    {
        return false;
    }

    protected override void LimpiaImpulsos()
    {
    }

    public override void RecibeImpulso(TImpulso Impulso)
    {
    }
}
