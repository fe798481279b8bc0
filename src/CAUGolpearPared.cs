// ################################################ CLASE CAUGolpearPared ######################################

public class CAUGolpearPared : CAcUsuario
{
    // CONSTANTS
    const string MARCA_TIEMPO_GOLPE = "GOLPE";
    
    // TIPOS
    enum eEstado { E_INACTIVO, E_YENDO, E_YENDO_PEGADO_PARED, E_GIRANDO, E_GOLPEANDO, E_FRENANDO }
    
    /// <summary>
    /// Current state as an eEstado value held in an int, cast on each comparison and saved as an
    /// int.
    /// </summary>
    int m_uEstado;
    /// <summary>
    /// Wall targeted by the last accepted order; puedoGolpear dereferences it, so it must be set by
    /// veAPared or veAParedDesdePared, or restored by loading, before the turn and strike steps
    /// run.
    /// </summary>
    TPared m_pPared;
    /// <summary>
    /// Facing for the strike, set from the wall vector in veAPared; the from-wall path neither sets
    /// it nor turns.
    /// </summary>
    TAngulo m_Angulo;
    /// <summary>
    /// True once the strike sound has played for the current sequence; it limits the sound to one
    /// per strike across Run, the animation end and deactivation.
    /// </summary>
    bool m_bGolpeado;
    /// <summary>
    /// Set by RecibeOrdenUsuario before the order handlers run; m_bGolpeFuerte picks the sound in
    /// GolpeaPared and m_bPegadoPared picks the sequence in GetNumSec.
    /// </summary>
    bool m_bGolpeFuerte;
    bool m_bPegadoPared;
    /// <summary>
    /// Target position and sector, allocated once and then overwritten in place by CopyFrom,
    /// BorraVars and Serialise.
    /// </summary>
    TDescriptorPosicion m_Pos = new TDescriptorPosicion();

    // CONSTRUIR/DESTRUIR

    public CAUGolpearPared() { }
    public override void End()
    {
        if (IsOk()) { LiberaVars();  base.End(); }
    }

    // INICIALIZACION
    public override int Init(CMsb pMsb)
    {
        BorraVars();
        // Res starts at 0, so base.Init always runs and its result is what Init returns.
        int Res = 0;
        if (Res == 0)
            Res = base.Init(pMsb);
        return Res;
    }
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }

    // RUN
    public override void Run()
    {
        base.Run();

        // E_YENDO walks to the wall spot, E_GIRANDO turns to face the wall and E_GOLPEANDO plays
        // the strike; the from-wall path goes from E_YENDO_PEGADO_PARED straight to E_GOLPEANDO,
        // and E_FRENANDO only waits for a brake to end.
        switch ((eEstado)m_uEstado)
        {
            case eEstado.E_YENDO: runYendo(); break;
            case eEstado.E_YENDO_PEGADO_PARED: runYendoPegadoPared(); break;
            case eEstado.E_GIRANDO: runGirando(); break;
            case eEstado.E_GOLPEANDO: runGolpeando(); break;
            case eEstado.E_FRENANDO: runFrenando(); break;
        }
    }

    // ORDENES
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bRes = true;

        if (pOrdenUsuario != null)
        {
            switch (pOrdenUsuario.m_Verbo)
            {
                // The flags are set before each handler because later steps read them; a rejected
                // order clears them again through IniciaDesactivacion.
                case TOrdenUsuario.Verbo.Val.V_GOLPEA_PARED:
                    m_bGolpeFuerte = false;
                    m_bPegadoPared = false;
                    ordenIrAGolpearPared(pOrdenUsuario); 
                    break;
                case TOrdenUsuario.Verbo.Val.V_GOLPEA_FUERTE_PARED: 
                    m_bGolpeFuerte = true;
                    m_bPegadoPared = false;
                    ordenIrAGolpearFuertePared(pOrdenUsuario);
                    break;
                case TOrdenUsuario.Verbo.Val.V_GOLPEA_PARED_DESDE_PARED:
                    m_bGolpeFuerte = false;
                    m_bPegadoPared = true;
                    ordenIrAGolpearParedDesdePared(pOrdenUsuario);
                    break;
                case TOrdenUsuario.Verbo.Val.V_GOLPEA_FUERTE_PARED_DESDE_PARED:
                    m_bGolpeFuerte = true;
                    m_bPegadoPared = true;
                    ordenIrAGolpearFuerteParedDesdePared(pOrdenUsuario);
                    break;
                case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:   
                    ordenDejarDeIr(pOrdenUsuario); 
                    break;
                default: bRes = false; break;
            }
        }

        return bRes;
    }
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }
    public override void IniciaDesactivacion(TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        /** Añadimos este por si se desactiva durante este estado donde no llega el mensjaje de MT */
        if (!m_bGolpeado && m_uEstado == (int)eEstado.E_GOLPEANDO)
            GolpeaPared();

        // Any reason other than a normal finish also removes the animation sequence.
        if (motivo != TMotivoDesactivacion.FIN_ACCION)
        {
            m_pComporUsuario.QuitaSecuencia();
        }
        // A crouched character keeps own initiative after the action ends.
        if (!m_pBicho.EstaAgachado())
        {
            m_pComporUsuario.ActivaIniciativaPropia(false);
        }
        m_pComporUsuario.Para();
        // Reset comes last because the strike check above reads the state before it is cleared.
        BorraVars();
    }

    // GUERY
    public override bool CompruebaEstasActiva()
    {
        return m_uEstado != (int)eEstado.E_INACTIVO;
    }
    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado); 
    }
    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_GOLPEAR_PARED;
    }
    
    // SAVE/LOAD
    public override int Serialise(ISavRW _pRW)
    {
	    if( _pRW.IsReading() )
		    BorraVars();
	    base.Serialise(_pRW);

	    // Recuperamos el estado
	    if( IsOk() )
	    {
            // The same calls write and read, so this order is the save layout; m_pPared is stored
            // with savPtr, unlike the plain values around it.
            m_uEstado = _pRW.savType(m_uEstado);

            m_Pos.Serialise(_pRW);
            m_pPared = _pRW.savPtr(m_pPared);
            m_Angulo = _pRW.savType(m_Angulo);
            m_bGolpeado = _pRW.savType(m_bGolpeado);
            m_bGolpeFuerte = _pRW.savType(m_bGolpeFuerte);
            m_bPegadoPared = _pRW.savType(m_bPegadoPared);
	    }
	    return 0;
    }

    void runYendo()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            // Arriving at the wall spot starts the turn; a move still running leaves the state as
            // it is.
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: ordenGirar(); break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO: IniciaDesactivacion(); break;
        }
    }

    void runYendoPegadoPared()
    {
        // This path polls the motor directly because veAParedDesdePared handed the movement to the
        // motor, not to the movement manager.
        switch (m_pBicho.GetMotor().GetEstado())
        {
            case CMotor.TEstado.ST_CUMPLIDO: ordenGolpearDesdePared(); break;
            case CMotor.TEstado.ST_FALLADO: IniciaDesactivacion(); break;
        }
    }
    
    void runGirando()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: ordenGolpear(); break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO: IniciaDesactivacion(); break;
        }
    }
    void runGolpeando()
    {
        switch (m_pComporUsuario.GetEstadoAnim())
        {
            case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
                // When the sequence defines the strike time mark, the sound waits for that mark;
                // when it has none, the sound plays on the first Run that sees the animation
                // executing.
                if (m_pComporUsuario.CompruebaSecuenciaTieneEstaMarcaDeTiempoEnConcreto(GetNumSec(), MARCA_TIEMPO_GOLPE))
                {
                    if (!m_bGolpeado && m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(GetNumSec(), MARCA_TIEMPO_GOLPE))
                    {
                        // m_bGolpeado keeps this from firing again on later frames while the
                        // mark is current.
                        GolpeaPared();
                        m_bGolpeado = true;
                    }
                }
                else if (!m_bGolpeado)
                {
                    GolpeaPared();
                    m_bGolpeado = true;
                }
                break;
            // Finished or removed animation: a strike whose sound never played gets it now, then
            // the action ends.
            case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
            case CGestorAnimPeaton.TEstadoEjecucion.STE_SEC_QUITADA:
                if (!m_bGolpeado)
                {
                    GolpeaPared();
                    m_bGolpeado = true;
                }
                IniciaDesactivacion();
                break;
        }
    }
    void runFrenando()
    {
        // Any status other than still executing ends the action, completed and failed alike.
        if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
            IniciaDesactivacion();
    }
    
    // ----------------------------------------------------------------
    void ordenIrAGolpearPared(TOrdenUsuario pOrdenUsuario)
    {
        if (veAPared(pOrdenUsuario))
        {
            // A new strike order during a strike removes the running sequence before the walk
            // starts again.
            if (m_uEstado == (int)eEstado.E_GOLPEANDO)
                m_pComporUsuario.QuitaSecuencia(); 
            PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
            m_pComporUsuario.ActivaIniciativaPropia(true);
            m_uEstado = (int)eEstado.E_YENDO;
        }
        else
        {
            // Rejection plays the negation sound and resets all fields, including the flags just
            // set by RecibeOrdenUsuario.
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            IniciaDesactivacion();
        }
    }
    void ordenIrAGolpearFuertePared(TOrdenUsuario pOrdenUsuario)
    {
        if (veAPared(pOrdenUsuario))
        {
            if (m_uEstado == (int)eEstado.E_GOLPEANDO)
                m_pComporUsuario.QuitaSecuencia(); 
            m_pComporUsuario.ActivaIniciativaPropia(true);
            m_uEstado = (int)eEstado.E_YENDO;
            PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
        }
        else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            IniciaDesactivacion();
        }
    }
    void ordenIrAGolpearParedDesdePared(TOrdenUsuario pOrdenUsuario)
    {
        if (veAParedDesdePared(pOrdenUsuario))
        {
            if (m_uEstado == (int)eEstado.E_GOLPEANDO)
                m_pComporUsuario.QuitaSecuencia();
            m_pComporUsuario.ActivaIniciativaPropia(true);
            // The from-wall variant skips walking and turning and waits on the motor instead.
            m_uEstado = (int)eEstado.E_YENDO_PEGADO_PARED;
            PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
        }
        else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            IniciaDesactivacion();
        }
    }
    void ordenIrAGolpearFuerteParedDesdePared(TOrdenUsuario pOrdenUsuario)
    {
        if (veAParedDesdePared(pOrdenUsuario))
        {
            if (m_uEstado == (int)eEstado.E_GOLPEANDO)
                m_pComporUsuario.QuitaSecuencia();
            m_pComporUsuario.ActivaIniciativaPropia(true);
            m_uEstado = (int)eEstado.E_YENDO_PEGADO_PARED;
            PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
        }
        else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            IniciaDesactivacion();
        }
    }
    
    void ordenDejarDeIr(TOrdenUsuario pOrdenUsuario)
    {
        if (m_uEstado == (int)eEstado.E_YENDO)
        {
            if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                m_pComporUsuario.Frena();
                m_uEstado = (int)eEstado.E_FRENANDO;
            }
            else
            {
                IniciaDesactivacion();
            }
        }
        else if (m_uEstado == (int)eEstado.E_YENDO_PEGADO_PARED)
        {
            // The from-wall movement belongs to the motor, so the motor is stopped directly before
            // the action ends.
            m_pBicho.GetMotor().Para();
            IniciaDesactivacion();
        }
        else
        {
            // A stop in any other state, including mid-strike, ends the action at once;
            // IniciaDesactivacion still plays a pending strike sound.
            IniciaDesactivacion();
        }
    }
    void ordenGirar()
    {
        // The wall is checked here and again before the strike, so a wall that stops being
        // hittable during the approach or the turn ends the action.
        if (puedoGolpear())
        {
            m_pComporUsuario.GiraSobreMundo(m_Angulo);
            m_uEstado = (int)eEstado.E_GIRANDO;
        }
        else
        {
            IniciaDesactivacion();
        }
    }
    void ordenGolpear()
    {
        if (puedoGolpear())
        {
            if (m_pBicho.EstaAgachado())
                m_pComporUsuario.PonSecuencia(GetNumSec());
            else
                m_pComporUsuario.PonSecuencia(GetNumSec());
            // Clearing m_bGolpeado allows exactly one sound for this new sequence.
            m_bGolpeado = false;
            m_uEstado = (int)eEstado.E_GOLPEANDO;
        }
        else
        {
            IniciaDesactivacion();
        }
    }
    void ordenGolpearDesdePared()
    {
        if (puedoGolpear())
        {
            m_pComporUsuario.PonSecuencia(GetNumSec());
            m_bGolpeado = false;
            m_uEstado = (int)eEstado.E_GOLPEANDO;
        }
        else
        {
            IniciaDesactivacion();
        }
    }
    
    // ----------------------------------------------------------------
    bool puedoGolpear()
    {
        return m_pPared.EsParedGolpeable();
    }

    // ----------------------------------------------------------------
    bool veAPared(TOrdenUsuario pOU)
    {
        bool bRes = false;

        if (pOU.u.InfoPared.pPared != null)
        {
            m_pPared = pOU.u.InfoPared.pPared;
            m_Pos.CopyFrom(pOU.u.InfoPared.Pos);
            // The facing is the wall vector turned a quarter turn: a wall vector (1, 0) gives (0,
            // -1), and (0, 1) gives (1, 0).
            m_Angulo.SetFromVector(m_pPared.VecPared.y, -m_pPared.VecPared.x);

            bool bCorriendo = (pOU.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
            CGestorEstadosLogicos.TEstadoLogico ELidoneo = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

            // Wall and position are stored before the route is tried; VeteAPunto returning 0 means
            // the route was accepted.
            if (m_pComporUsuario.VeteAPunto(m_Pos, bCorriendo, ELidoneo) == 0)
                bRes = true;
        }

        return bRes;
    }
    bool veAParedDesdePared(TOrdenUsuario pOU)
    {
        bool bRes = false;

        if (pOU.u.InfoPared.pPared != null)
        {
            m_pPared = pOU.u.InfoPared.pPared;
            m_Pos.CopyFrom(pOU.u.InfoPared.Pos);
            // The motor is sent straight to the spot along the wall; with a wall given, this path
            // reports success without waiting for the motor.
            m_pBicho.GetMotor().GotoPegadoPared(m_Pos.Posicion);

            bRes = true;
        }

        return bRes;
    }
    
    // ----------------------------------------------------------------
    uint GetNumSec()
    {
        // The sequence depends on the wall-attached flag and otherwise on the logical state read
        // at call time, so each call recomputes it; a logical state other than normal or crouched
        // leaves uint.MaxValue.
        uint uRes = uint.MaxValue;
        
        if (!m_bPegadoPared)
        {
            switch (m_pBicho.GetGEL().GetEstadoLogico())
            {
                case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL: uRes = 643; break;
                case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO: uRes = 644; break;
            }
        }
        else
        {
            uRes = 645;    
        }
        
        return uRes;
    }
    
    // ----------------------------------------------------------------
    void GolpeaPared()
    {
        // No sound plays without a sector; the strength flag selects between two logical sound
        // ids, played at the stored wall position and credited to this character.
        if (m_Pos.pSector != null)
        {
            if (m_bGolpeFuerte)
            {
                PrimSonidos.PlaySonidoLogico(Base.STR2FLI('P', 'U', 'F', 'U'), m_Pos.Posicion, m_Pos.pSector, m_pBicho);
            }
            else
            {
                PrimSonidos.PlaySonidoLogico(Base.STR2FLI('P', 'U', 'N', 'E'), m_Pos.Posicion, m_Pos.pSector, m_pBicho);
            }
        }
    }

    // ----------------------------------------------------------------
    void BorraVars()       
    {
        // The position fields are cleared in place instead of replacing m_Pos.
        m_uEstado = (int) eEstado.E_INACTIVO;
        m_pPared = null;
        m_Angulo.SetZero();
        m_Pos.Posicion = TVector3.Zero;
        m_Pos.pSector = null;
        m_bGolpeado = false;
        m_bGolpeFuerte = false;
        m_bPegadoPared = false;
    }
    void LiberaVars()
    {
    }
}
