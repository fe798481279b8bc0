/*
 * Runs a parachute jump for the character. A V_VE_A_PUNTO_EN_PARACAIDAS order notifies the game
 * interface and starts the parachute on the controller. If that succeeds, it launches the motor
 * toward the order's position, puts sequence 749 and enters CAYENDO. While CAYENDO, Run polls the
 * motor each tick. When the motor reports done or failed, the parachute is finished and the action
 * deactivates, which stops the character and resets to INACTIVO.
 */
#pragma warning disable 219, 162

public class CAUSaltarParacaidas : CAcUsuario
{
    private enum TEstado
    {
        INACTIVO = 0,
        CAYENDO
    }

    /// <summary>
    /// INACTIVO means not running; CAYENDO lasts from a successful launch until the motor ends.
    /// </summary>
    private TEstado m_Estado;


    /// <summary>
    /// Resets in the constructor, so the state is INACTIVO even before Init.
    /// </summary>
    public CAUSaltarParacaidas()
    {
        BorraVars();
    }
    
    /// <summary>
    /// After the base End, the state is reset again so the action reads as inactive.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            //libera las vars
            LiberaVars();
            
            //llama a la base
            base.End();
            
            BorraVars();
        }
    }
    
    public override int Init(CMsb pMsb)
    {
        //inicializa las vars
        BorraVars();
        
        //llama a la base
        return (base.Init(pMsb));
    }
    
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }
    
    /// <summary>
    /// The falling step runs before the base Run; INACTIVO has no case and does nothing.
    /// </summary>
    public override void Run()
    {
        switch (m_Estado)
        {
            case TEstado.CAYENDO:
            {
                Run_Cayendo();
                break;
            }
        }
        //llama a la base
        base.Run();

    }
    
    /// <summary>
    /// Only the parachute verb is handled and returns true; every other verb returns false without
    /// side effects.
    /// </summary>
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bOk = true;

        TOrdenUsuario.Verbo.Val Verbo = pOrdenUsuario.m_Verbo;

        if (Verbo == TOrdenUsuario.Verbo.Val.V_VE_A_PUNTO_EN_PARACAIDAS)
        {
            GestionaOrdenSaltaParacaidas(pOrdenUsuario);
        }
        else
        {
            bOk = false;
        }

        return bOk;
    }
    
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    /// <summary>
    /// The sequence is removed unless it has already ended (FIN_SECUENCIA); the character is then
    /// stopped and the state reset.
    /// </summary>
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        //si el motivo no es por fin de secuencia, le decimos que deseche la secuencia
        if (Motivo != TMotivoDesactivacion.FIN_SECUENCIA)
        {
            m_pComporUsuario.QuitaSecuencia();
        }
        
        //para al personaje
        m_pComporUsuario.Para();
        
        //limpiar vars
        BorraVars();
    }
    
    public override bool CompruebaEstasActiva()
    {
        return m_Estado != TEstado.INACTIVO;
    }
    
    /// <summary>
    /// Always true: this action allows being deactivated from outside.
    /// </summary>
    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }
    
    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_SALTAR_PARACAIDAS;
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
    }
    
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        
        //base
        base.Serialise(_pRW);
        
        //si todo ha ido OK
        if (IsOk())
        {
            // The state is stored as a single byte and cast back to TEstado on load.
            m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
        }
        
        return 0;
    }
    
    private void Run_Cayendo()
    {
        CMotor.TEstado pEstadoMotor = m_pBicho.GetMotor().GetEstado();

        // Both done and failed end the fall the same way: the parachute is finished before the
        // deactivation.
        if(pEstadoMotor == CMotor.TEstado.ST_CUMPLIDO || pEstadoMotor == CMotor.TEstado.ST_FALLADO)
        {
            m_pComporUsuario.FinalizaParacaidas();
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }

    }

    private void GestionaOrdenSaltaParacaidas(TOrdenUsuario pOrdenUsuario)
    {
        // The interface is notified before IniciaParacaidas, so it hears about the jump even when
        // the start fails and the action deactivates.
        Globals.g_pJuego.GetSupraInterfaz().ComienzoSaltoParacaidas();
        if(m_pComporUsuario.IniciaParacaidas())
        {
            m_pComporUsuario.ActivaIniciativaPropia(true);
            m_pBicho.GetMotor().LanzateEnParacaidaEnPosicion(pOrdenUsuario.u.Pos);
            m_pComporUsuario.PonSecuencia(749u);
            m_Estado = TEstado.CAYENDO;
        }
        else
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    
    private void BorraVars()
    {
        m_Estado = TEstado.INACTIVO;
    }
    
    private void LiberaVars()
    {

    }
}
