/// <summary>
/// Sends the creature back to its owner's side when it gets a user order or a whistle message, and
/// switches itself off once that movement stops. Orders and messages both lead to
/// GestionaOrdenVuelveDueno, which asks the user behaviour for an approach move and, if that
/// succeeds, sets the state to going. Each Run tick then checks the movement manager and
/// deactivates the action when movement is no longer executing. Deactivation resets the state to
/// inactive, and CompruebaEstasActiva reads that state. Only the state is saved beyond what the
/// base class saves.
/// </summary>
public class CAUVolverDueno:CAcUsuario {        
    public CAUVolverDueno():base()
    {
        BorraVars();    
    }    
    public override void End()
    {
        // Both the cleanup and the state reset run only when IsOk holds, and the reset comes after
        // the base shutdown.
        if (IsOk())
        {
            LiberaVars();
            base.End();
            BorraVars();
        }                      
    }    
    public override int    Init(CMsb pMsb)
    {
        BorraVars();        
        return base.Init(pMsb);
    }    
    public override int    Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }    
    public override void Run()
    {
        // Only the going state has work to do on each tick, and the base Run is called in every
        // state.
        switch (m_Estado)
        {
            case TEstado.YENDO_A_DUENO:
                Run_YendoADueno();
            break;
        }        
        base.Run();
    }    
    public override bool  RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {        
        bool bOk = true;
        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_VUELVE_CON_DUENO:
                GestionaOrdenVuelveDueno(pOrdenUsuario.u.pBicho);
            break;
            default: bOk = false;   break;
        }
        return bOk;
    }    
    public override bool RecibeMensaje(int iMensaje, object objParam)
    {
        bool bProcesado = true;
        switch ((TMensaje)iMensaje)
        {
            case TMensaje.MSG_TE_SILBO:
                {
                    // A whistle message that carries a null owner ends the action instead of
                    // starting a move.
                    CBicho pDueno = (CBicho)objParam;
                    if (pDueno != null)
                        GestionaOrdenVuelveDueno(pDueno);
                    else
                        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
                break;
            default: bProcesado = false; break;
        }
        // A message not handled here is passed to the base class, while a handled whistle returns
        // true without reaching it.
        return bProcesado || base.RecibeMensaje(iMensaje, objParam);
    }    
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);        
    }    
    public override void IniciaActivacionPorMensaje(int iMensaje, object uParam)
    {
        RecibeMensaje(iMensaje, uParam);        
    }    
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // Calls Para on the user behaviour before setting the state back to inactive, so
        // Run_YendoADueno stops being called.
        m_pComporUsuario.Para();        
        BorraVars();        
    }    
    public override bool CompruebaEstasActiva()
    {
        return m_Estado != TEstado.INACTIVO;
    }    
    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }    
    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_VOLVER_DUENO;
    }    
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        pInfoAliado.pDuenoWhisky = m_pComporUsuario.GetDuenoWhisky();
    }    
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        // On read, BorraVars has already set the state to inactive, and the state is read or
        // written as one byte only when IsOk holds after the base class serialises.
        if (IsOk())
        {
            m_Estado = (TEstado)_pRW.savType((byte)m_Estado);            
        }
        return 0;
    }    
    
    void Run_YendoADueno()
    {
        // Any movement state other than executing ends the action.
        if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }    
    void GestionaOrdenVuelveDueno(CBicho pDueno)
    {       
        // Comprueba si puede ir al lado del dueño
        if (pDueno != null && pDueno.GetSector()!=null)
        {
            // A return of zero from VeteABicho counts as success. Any other value, a null owner,
            // or an owner with no sector falls through to deactivation.
            if (m_pComporUsuario.VeteABicho(pDueno, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoUso.USO_APROXIMAR) == 0)
            {
                m_Estado = TEstado.YENDO_A_DUENO;        
                return;
            }
        }
        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);        
    }        
    
    void BorraVars()
    {
        m_Estado = TEstado.INACTIVO;         
    }
        
    void LiberaVars()
    {
    }
    TEstado                 m_Estado;    
    enum TEstado {
        INACTIVO,        
        YENDO_A_DUENO
    }
}
