/// <summary>
/// Walks a creature to a point the user picks, and passes follow and wait orders on to another
/// creature. Orders arrive through RecibeOrdenUsuario, which starts a move through the allied
/// movement script and sets ST_YENDO, or switches to ST_FRENANDO when told to stop. Run then polls
/// that script's movement state each tick and deactivates once it reports done or failed.
/// Deactivation stops the movement, turns the creature's own initiative off and returns to ST_NULO,
/// which is the state CompruebaEstasActiva tests.
/// </summary>
public class CASGuia : CAcScript
{
    #region interface
    public CASGuia()
    {
        m_bOk = false;
    }


    public override int Init(CMsb pMsb)
    {

        // Only a zero result from the base counts as success; on success the script ends any
        // earlier run and resets to ST_NULO before m_bOk records the outcome.
        int iRes = base.Init(pMsb);

        if (iRes == 0)
        {
            End();
            BorraVars();
        }

        m_bOk = (iRes == 0);
        return iRes;

    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public override int Attach(CBicho pBicho)
    {
        return base.Attach(pBicho);
    }

    public override void Detach()
    {

        base.Detach();
    }
    public override void Run()
    {

        base.Run();

        // Only the two moving states have per-tick work; in any other state Run does nothing
        // beyond the base call.
        switch (m_Estado)
        {
            case TEstado.ST_YENDO:
                Run_Yendo();
                break;
            case TEstado.ST_FRENANDO:
                Run_Frenando();
                break;
        }

    }

    #endregion

    #region overrides de CAcCompuesto

    //----------
    // Busca el verbo que le corresponde, y si lo encuentra y va todo ok lo
    // realiza, si no devuelve falso, para que el bicho busque un actor
    // aliado que reconozca dicho verbo.
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // False tells the caller this script did not handle the verb; the four known verbs return
        // true even when their handler ignores the order, as a stop order while idle does.
        bool bOaEncargarme = true;
        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO:
                GestionaVeteAPunto(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                GestionaDejaDeIr(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_MANDA_QUE_TE_SIGA:
                GestionaMandaQueTeSiga(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_MANDA_QUE_ESPERE:
                GestionaMandaQueEspere(pOrdenUsuario);
                break;
            default:
                bOaEncargarme = false;
                break;
        }

        return bOaEncargarme;

    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // The movement script is stopped first, so a later tick does not see a running move; the
        // state returns to ST_NULO whatever reason is passed in.
        m_pAliadoScript.Para();

        m_pBicho.ActivaIniciativaPropia(false);

        m_Estado = TEstado.ST_NULO;
    }

    public override bool CompruebaEstasActiva()
    {
        return m_Estado != TEstado.ST_NULO;
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }

    public override bool CompruebaPermitesTeletransporte()
    {
        return true;
    }

    public override IdAS.Val GetId()
    {
        return IdAS.Val.ID_AS_GUIA;
    }

    //----------
    // tema carga y grabacion 
    public override int Serialise(ISavRW _pRW)
    {

        if (_pRW.IsReading() == true)
        {
            BorraVars();
        }

        base.Serialise(_pRW);
        if (IsOk() == true)
        {
            // The state is written and read as one byte, so TEstado values must stay within byte
            // range.
            m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
        }

        return 0;
    }

    #endregion

    #region metodos locales y sobrecargas

    //---------- 
    // run particulares
    void Run_Yendo()
    {
        CGestorMovimiento.TEstadoEjec uEstado = m_pAliadoScript.GetEstadoMovimiento();
        // Both success and failure of the move end the action; while the move is still running the
        // script stays in ST_YENDO.
        if (uEstado == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO ||
            uEstado == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    void Run_Frenando()
    {
        CGestorMovimiento.TEstadoEjec uEstado = m_pAliadoScript.GetEstadoMovimiento();

        if (uEstado == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO ||
            uEstado == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    //----------
    // funciones de control de variables
    void LiberaVars()
    {

    }

    void BorraVars()
    {
        m_Estado = TEstado.ST_NULO;

    }


    // gestiona los distintos verbos
    void GestionaVeteAPunto(TOrdenUsuario pOrdenUsuario)
    {
        // A new point is accepted while idle or while already walking, which retargets the walk;
        // an order during ST_FRENANDO is ignored.
        if (m_Estado == TEstado.ST_YENDO || m_Estado == TEstado.ST_NULO)
        {
            if (m_pAliadoScript.CompruebaCambiandoPostura() == true)
            {
                m_pAliadoScript.Para();
            }

            TDescriptorPosicion pPosicion = new TDescriptorPosicion();

            // CalculaBuenDestino fills pPosicion from the ordered position; false means there is
            // no usable destination, so the action ends before any movement starts.
            if (Misc.CalculaBuenDestino(pPosicion, pOrdenUsuario.u.Pos, m_pBicho) == false)
            {
                // no hay donde ir
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);

                return;
            }

            m_pBicho.ActivaIniciativaPropia(true);

            // The creature runs when the order mode is CORRE and walks otherwise, in the logical
            // state the movement script picks as best for moving.
            m_pAliadoScript.VeteAPunto(pPosicion.Posicion, pPosicion.pSector,
                                      (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE),
                                      m_pAliadoScript.GetEstadoLogicoMasAdecuadoParaMoverse());

            m_Estado = TEstado.ST_YENDO;
        }
    }

    void GestionaDejaDeIr(TOrdenUsuario pOrdenUsuario)
    {
        if (m_Estado == TEstado.ST_YENDO)
        {
            // In EL_NORMAL the creature brakes and ST_FRENANDO waits for the brake to finish; in
            // any other logical state it stops at once and deactivates.
            if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                m_Estado = TEstado.ST_FRENANDO;
                m_pAliadoScript.Frena();
            }
            else
            {
                m_pAliadoScript.Para();
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
    }

    void GestionaMandaQueTeSiga(TOrdenUsuario pOrdenUsuario)
    {
        // Follow and wait orders only send a message with no payload to the target creature; this
        // script's own state does not change.
        pOrdenUsuario.u.pBicho.RecibeMensaje((int)TMensaje.MSG_DAME_TE_SIGO, null);
    }

    void GestionaMandaQueEspere(TOrdenUsuario pOrdenUsuario)
    {
        pOrdenUsuario.u.pBicho.RecibeMensaje((int)TMensaje.MSG_DAME_TE_ESPERO, null);
    }

    //------------------------------------------------------------------
    // Variables de la clase
    //------------------------------------------------------------------
    TEstado m_Estado;

    enum TEstado { ST_NULO, ST_LEVANTANDOSE_PARA_IR, ST_YENDO, ST_FRENANDO };


    #endregion

}
