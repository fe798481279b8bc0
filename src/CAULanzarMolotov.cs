/// <summary>
/// Drives a character through throwing a molotov at a position given by a user order, using a small
/// state machine that advances once per Run call. An accepted order stores the target, marks the
/// carried molotov as non-transferable and takes the character's own initiative. It then either
/// turns the character toward the target (E_GIRANDO) or starts the throw sequence at once
/// (E_LANZANDO). While throwing, a frame delay counts down; at zero, the molotov in inventory
/// receives a MSG_TE_LANZO message carrying the stored position. IniciaDesactivacion undoes that
/// setup and BorraVars returns the fields to idle.
/// </summary>
public class CAULanzarMolotov : CAcUsuario
{
    /// <summary>
    /// Tolerance in degrees for the facing check in ordenLanzarMolotov: if the character already
    /// faces the target within 2 degrees, no turn is ordered and the throw starts immediately.
    /// </summary>
    private const float ANGULO_MARGEN = 2.0f;
    /// <summary>
    /// Loaded into m_uRetardo by ordenLanzar; because runLanzando tests before decrementing, the
    /// molotov is released on the 61st Run call spent in E_LANZANDO.
    /// </summary>
    private const int RETARDO_LANZAR = 60; // frames

    private enum TEstado
    {
        E_INACTIVO,
        E_GIRANDO,
        E_LANZANDO
    }

    /// <summary>
    /// Holds a TEstado value as an int so it can be serialised directly; E_LANZANDO blocks new
    /// orders and deactivation requests.
    /// </summary>
    private int m_uEstado;
    private uint m_uRetardo;
    private TDescriptorPosicion m_Posicion = new TDescriptorPosicion(); //!< Posicion donde se va a lanzar

    //----------------------------------------------------------------------------------

    public CAULanzarMolotov()
    {
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();

            base.End();
        }
    }

    //----------------------------------------------------------------------------------

    public override int Init(CMsb pMsb)
    {
        BorraVars();

        return (base.Init(pMsb));
    }

    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return (base.Attach(pBicho, pComporUsuario));
    }

    public override void Run()
    {
        base.Run();

        // E_INACTIVO falls to the default branch, so an idle action does nothing beyond the base
        // Run.
        switch ((TEstado)m_uEstado)
        {
            case TEstado.E_GIRANDO:
                runGirando();
                break;
            case TEstado.E_LANZANDO:
                runLanzando();
                break;
            default: break;
        }
    }

    //----------------------------------------------------------------------------------

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Returns true only for the two verbs handled here; any other verb is reported as not
        // consumed.
        bool bResult = true;

        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_LANZA_MOLOTOV: { ordenLanzarMolotov(pOrdenUsuario); break; }
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR: { ordenDejaDeIr(pOrdenUsuario); break; }
            default: { bResult = false; break; }
        }

        return (bResult);
    }

    //----------------------------------------------------------------------------------

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    //----------------------------------------------------------------------------------

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // Only an interrupted deactivation removes the sequence; a normal FIN_ACCION end leaves
        // the current sequence in place.
        if (Motivo != TMotivoDesactivacion.FIN_ACCION)
            m_pComporUsuario.QuitaSecuencia();

        // Devolvemos la iniciativa
        if (!m_pBicho.EstaAgachado())
            m_pComporUsuario.ActivaIniciativaPropia(false);

        // Clears the non-transferable mark set when the order was accepted, then stops the
        // character and resets every field to idle.
        Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_MOLOTOV, false);
        m_pComporUsuario.Para();

        BorraVars();
    }

    public override bool CompruebaEstasActiva()
    {
        return (m_uEstado != (int)TEstado.E_INACTIVO);
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
        // A throw in progress cannot be cancelled, but turning toward the target can.
        return (m_uEstado != (int)TEstado.E_LANZANDO);
    }

    //----------------------------------------------------------------------------------

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_LANZAR_MOLOTOV;
    }

    //----------------------------------------------------------------------------------

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);

        // si lleva un molotov lo indica
        CContenedor pContenedor = m_pBicho.GetContenedor();
        if (pContenedor != null)
        {
            // The carry flag is shown only when a molotov is held and is not in the middle of
            // being thrown.
            if (pContenedor.GetNumBichosDeTipo(TipoBicho.TPB_MOLOTOV) != 0)
                if (m_uEstado != (int)TEstado.E_LANZANDO)
                    pInfoAliado.FlagsLleva.SetFlagNum((TInfoAliado.FL_LLEVA_MOLOTOV));
        }
    }

    //----------------------------------------------------------------------------------

    public override int Serialise(ISavRW _pRW)
    {
        // When loading, fields are cleared first so that nothing stale remains if IsOk fails;
        // estado, retardo and posición must be read in the same order they are written.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_uEstado = _pRW.savType(m_uEstado);
            m_uRetardo = _pRW.savType(m_uRetardo);

            m_Posicion.Serialise(_pRW);
        }

        return (0);
    }

    /////////
    // PRIVATE

    //----------------------------------------------------------------------------------

    #region ESTADOS

    private void runGirando()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            // Once the turn completes the throw starts; a failed turn ends the action with the
            // default FIN_ACCION motive.
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: ordenLanzar(); break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO: IniciaDesactivacion(); break;
            default: break;
        }
    }

    private void runLanzando()
    {
        // Post-decrement: with 60 loaded, the check sees 60, 59 and so on down to 0, so the throw
        // fires once. The action then deactivates, which resets the state and the delay.
        if ((m_uRetardo--) == 0)
        {
            ordenExplotar();
            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
            IniciaDesactivacion();
        }
    }

    #endregion

    //----------------------------------------------------------------------------------

    #region ORDENES

    private void ordenLanzarMolotov(TOrdenUsuario pOrdenUsuario)
    {
        // Orders that arrive mid-throw are ignored silently, without the negation effect.
        if (m_uEstado != (int)TEstado.E_LANZANDO)
        {
            if (PuedoLanzarMolotov())
            {
                // Activamos la iniciativa, para que no se le pueda ordenar nada más, ni por el usuario ni por los colegas de al lado
                m_pComporUsuario.ActivaIniciativaPropia(true);

                // Otras puestas a punto
                m_Posicion.CopyFrom(pOrdenUsuario.u.Pos);
                Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_MOLOTOV, true);

                // Comprobamos si esta encarado hacia la posición y en caso de no estarlo se encara
                TAngulo Angulo = new TAngulo();
                Angulo.SetGrados(ANGULO_MARGEN);

                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);

                // Turning is attempted only when the target lies in the character's own scenario;
                // a target in another scenario, or one already within the margin, goes straight to
                // ordenLanzar.
                if ((m_pBicho.m_nEscenario == pOrdenUsuario.u.Pos.pSector.GetIndiceEscenario()) &&
                    (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pOrdenUsuario.u.Pos, Angulo) != true))
                {
                    m_pComporUsuario.EncaraHaciaPosicion(pOrdenUsuario.u.Pos);

                    // El bicho no esta encarado y se ha lanzado una orden para lanzar el molotov, entonces cambiamos de estado
                    m_uEstado = (int)TEstado.E_GIRANDO;
                }
                else
                {
                    ordenLanzar();
                }
            }
            else // Reproducimos una negación, por que no puede, no tiene nada que lanzar
            {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            }
        }
    }

    //----------------------------------------------------------------------------------

    private void ordenDejaDeIr(TOrdenUsuario pOrdenUsuario)
    {
        if (m_uEstado != (int)TEstado.E_LANZANDO)
        {
            IniciaDesactivacion();
        }
    }

    //----------------------------------------------------------------------------------

    private void ordenLanzar()
    {
        // Inicia anim de lanzar molotov
        m_pComporUsuario.PonSecuencia((uint)Sequence.SEC_LANZA_GRANADA);
        // Starting the countdown here covers both paths into E_LANZANDO: the direct one and the
        // one after turning.
        m_uRetardo = RETARDO_LANZAR;

        // Pasa a estado lanzando
        m_uEstado = (int)TEstado.E_LANZANDO;
    }

    //----------------------------------------------------------------------------------

    private void ordenExplotar()
    {
        // If no molotov is found at release time, no message is sent, but runLanzando still plays
        // the completion sound and deactivates.
        CBicho pMolotov = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_MOLOTOV);

        if (pMolotov != null)
        {
            TMsgTeLanzo TeLanzo = new TMsgTeLanzo();
            TeLanzo.pBichoLanzador = m_pBicho;
            // Sends the target stored when the order was accepted, not a position from any later
            // order.
            TeLanzo.DescPosLanzamiento.CopyFrom(m_Posicion);
            pMolotov.RecibeMensaje((int)TMensaje.MSG_TE_LANZO, TeLanzo);
        }
    }

    #endregion

    //----------------------------------------------------------------------------------

    #region PREDICADOS

    //! Predicado que comprueba si se puede lanzar el molotov
    private bool PuedoLanzarMolotov()
    {
        return m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_MOLOTOV);
    }

    #endregion

    //----------------------------------------------------------------------------------

    void BorraVars()
    {
        m_uEstado = (int)TEstado.E_INACTIVO;
        m_uRetardo = 0;
        m_Posicion.DP_NULL();
    }

    void LiberaVars()
    {
    }
}
