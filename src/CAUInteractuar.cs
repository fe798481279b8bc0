/*
 * Walks the controlled character to another character, turns it to face that one, then sends the
 * target a PING message and ends the action. GestionaOrdenInteractuoContigo validates the target,
 * picks where to walk and enters YENDO_A_BICHO; each Run then moves to ENCARANDOSE_A_BICHO when
 * the walk completes, and sends the message when the turn completes. Every Run step first rechecks
 * that the target is still present and not ignorable, and any failed movement or failed check goes
 * through IniciaDesactivacion, which stops movement, drops own initiative and clears the state.
 */
using System;

// ################################################ CLASE CAUInteractuar ######################################

public class CAUInteractuar : CAcUsuario
{
    // TIPOS
    enum TEstado { INACTIVO, YENDO_A_BICHO, ENCARANDOSE_A_BICHO}

    CBicho m_pBichoAInteractuar;
    TEstado m_Estado;

    // CONSTRUCTORAS
    public CAUInteractuar() { BorraVars();  }
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
            // Fields are cleared after base teardown so no target reference is kept.
            BorraVars();
        }
    }

    // INICIALIZACION
    public override int Init(CMsb pMsb) 
    {
        BorraVars();
        return base.Init(pMsb);
    }
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }

    // RUN
    public override void Run()
    {
        // The state step runs before base.Run; INACTIVO has no case.
        switch (m_Estado)
        {
            case TEstado.YENDO_A_BICHO: Run_YendoABicho(); break;
            case TEstado.ENCARANDOSE_A_BICHO: Run_EncarandoseABicho(); break;
        }

        base.Run();
    }

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bRes = true;

        // Only the interact verb is handled; any other verb returns false.
        TOrdenUsuario.Verbo.Val v = pOrdenUsuario.m_Verbo;
        if (v == TOrdenUsuario.Verbo.Val.V_INTERACTUO_CONTIGO)
            GestionaOrdenInteractuoContigo(pOrdenUsuario);
        else
            bRes = false;

        return bRes;
    }
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        m_pComporUsuario.Para();
        m_pComporUsuario.ActivaIniciativaPropia(false);
        BorraVars();
    }

    // GUERY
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
        return IdAU.Val.ID_AU_INTERACTUAR;
    }
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);
    }

    // SAVE/LOAD
    public override int Serialise(ISavRW _pRW)
    {
	    if (_pRW.IsReading())
		    BorraVars();
	    base.Serialise(_pRW);

	    // Recuperamos el estado
	    if (IsOk())
	    {
            // The same calls write and read, so this order is the save layout; the state goes as a
            // byte and the target through savPtr.
            m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
            m_pBichoAInteractuar = _pRW.savPtr(m_pBichoAInteractuar);
	    }
	    return 0;
    }

    void Run_YendoABicho()
    {
        if (PuedoInteractuar(m_pBichoAInteractuar))
        {
            switch (m_pComporUsuario.GetEstadoMovimiento())
            {
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    // The character faces the target's own position, even when the walk went to
                    // the habitáculo character instead.
                    m_pComporUsuario.EncaraHaciaPosicion(m_pBichoAInteractuar.GetpDescPos());
                    m_Estado = TEstado.ENCARANDOSE_A_BICHO;
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO: IniciaDesactivacion(); break;
            }
        }
        else
            IniciaDesactivacion();
    }
    void Run_EncarandoseABicho()
    {
        if (PuedoInteractuar(m_pBichoAInteractuar))
        {
            switch (m_pComporUsuario.GetEstadoMovimiento())
            {
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    // The PING goes to the target itself, with this character as sender, and the
                    // action ends straight after.
                    m_pBichoAInteractuar.RecibeMensaje(TMensaje.PING, m_pBicho);
                    IniciaDesactivacion();
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO: IniciaDesactivacion(); break;
            }
        }
        else
            IniciaDesactivacion();
    }

    void GestionaOrdenInteractuoContigo(TOrdenUsuario pOrdenUsuario)
    {
        CBicho pBichoAInteractuar = pOrdenUsuario.u.pBicho;
        CBicho pBichoDestino = pBichoAInteractuar;
        
        if (PuedoInteractuar(pBichoAInteractuar))
        {
            // Activamos nuestro estado
            m_pComporUsuario.ActivaIniciativaPropia(true);

            bool bCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;

            CGestorEstadosLogicos.TEstadoLogico ELidoneo;
            ELidoneo = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

            // Si el bicho tiene especial misión de estar en el habitáculo, vamos al habitáculo
            if (pBichoAInteractuar.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_EN_HABITACULO) &&
                pBichoAInteractuar.GetBichoHabitaculoEnElQueEsta() != null)
            {
                pBichoDestino = pBichoAInteractuar.GetBichoHabitaculoEnElQueEsta();
            }

            // Example: a target flagged FL_ESP_EN_HABITACULO and inside a habitáculo sends the
            // walk to that habitáculo, while m_pBichoAInteractuar keeps the original target for
            // facing and the PING. The target is stored only after VeteABicho returns 0.
            if (m_pComporUsuario.VeteABicho(pBichoDestino,bCorre,ELidoneo, TTipoUso.USO_APROXIMAR)==0)
            {
                m_pBichoAInteractuar = pBichoAInteractuar;

                // Sonido Empezar
                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);

                m_Estado = TEstado.YENDO_A_BICHO;
            }
            else
            {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                IniciaDesactivacion();
            }
        }
        else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            IniciaDesactivacion();
        }
    }

    void BorraVars()
    {
        m_Estado = TEstado.INACTIVO;
        m_pBichoAInteractuar = null;
    }
    void LiberaVars()
    {
    }

   bool PuedoInteractuar(CBicho pBichoAInteractuar)
    {
        // Null targets and targets flagged FL_BICHO_IGNORABLE are refused, both when the order
        // arrives and on every Run step.
        return ((pBichoAInteractuar != null) && (!pBichoAInteractuar.GetFlags().IsSet(CBicho.TFlags.FL_BICHO_IGNORABLE)));
    }

}
