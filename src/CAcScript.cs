/*
 * Defines a base script bound to one creature, and a derived script that walks that creature to a
 * door, faces it, and then opens or closes it. The base tracks whether it has been initialised
 * through m_bOk. Attach fetches the creature's ally script. An impact message pauses the ally
 * script and raises a hurt flag, which Run lowers once the ally script reports its death state as
 * complete. The derived class keeps a state value that Run dispatches on each tick. User orders
 * pick the door and start the walk, and each state handler either advances or deactivates. Both
 * classes stream their fields through Serialise, base first.
 */
using Newtonsoft.Json;

public class CAcScript
{
    /// <summary>
    /// Only clears m_bOk, so the object stays unusable until Init runs.
    /// </summary>
    public CAcScript()
    {
        m_bOk = false;
    }

    // constructor y destructor
    //
    // el constructor siempre se llamará por el pool de memoria para crear un objeto de la clase, siempre y cuando
    // no se use el parámetro flagInit en el constructor. Sea como fuere, el objeto no debería usarse a no ser que
    // se haya llamado a su función Init correctamente (normalmente esta función es llamada automáticamente por el
    // Init del bicho... asi que...
    //
    // el Init a sin embargo puede ser llamado externamente... y debe contemplar la posibilidad de que se le llame en
    // cuantas veces sea necesario para recargar datos de nuevo... (por eso primero Aborta automáticamente si ha
    // sido llamada anteriormente sin terminar (llamando a End).
    //
    // el bicho llama al método End() de todos los scripts cada vez que se le hace un End. De este modo, todos los
    // scripts quedan "seguros" para llamar de nuevo al Init().
    //
    // Normalmente NO es necesario implementar destructor en un script. Para eso (cuando se hace necesaria lógica de
    // destrucción) puede usarse el método End().

    public virtual void Dispose()
    {
        // Goes through End, which does nothing unless Init has run, so a second Dispose does no
        // work.
        End();
    }

    public virtual int Init(CMsb _pMsb)
    {
        End();  // abortamos el posible Init  anterior
        // BorraVars drops the creature and ally references, so Attach has to be called again after
        // every Init.
        BorraVars();
        m_bOk = true;
        return 0;
    }

    public virtual void End()
    {
        // The IsOk guard makes End a no-op when it is called twice or before Init.
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public virtual bool IsOk()
    {
        return m_bOk;
    }

    public virtual int Attach(CBicho _pBicho)
    {
        m_pBicho = _pBicho;
        // Attach needs a non-null creature whose GetCompor result is a CAliadoScript, because this
        // cast through object throws for any other type.
        m_pAliadoScript = (CAliadoScript)(object)m_pBicho.GetCompor();
        return 0;
    }

    public virtual void Detach()
    {
        // Clears both references. Run while the hurt flag is set and RecibeMensaje on an impact
        // both dereference the ally script, so they need Attach first.
        m_pAliadoScript = null;
        m_pBicho = null;
    }

    public virtual void Run()
    {
        // The base tick only maintains the hurt flag. The derived Run calls this before its own
        // state handling, so the flag is updated first.
        Run_Herido();
    }

    public virtual void PostInit()
    {
    }

    //-------------------------------------------------------
    public virtual bool RecibeMensaje(int iMensaje, System.Object Param)    // Atendemos un mensaje (normalmente del bicho) y lo procesamos
    {
        // Returns true for an impact even when it was ignored because the creature was already
        // hurt, dying or dead. Every other message returns false, so the caller can route it
        // elsewhere.
        bool bAtendido = true;

        TMensaje tMsg = (TMensaje)iMensaje;

        if (tMsg == TMensaje.MSG_ERES_IMPACTADO)
        {
            // While the hurt flag is set, further impacts do nothing, so the ally script is paused
            // and notified once per hurt episode until Run_Herido clears the flag.
            if (m_bEstoySiendoHerido == false && m_pBicho.EstaMuertoOMuriendo() == false)
            {
                m_pAliadoScript.Pausa();
                // Param is cast to TMsgImpacto, so senders of this message must pass that type.
                m_pAliadoScript.RecibidoImpacto((TMsgImpacto)Param);
                m_bEstoySiendoHerido = true;
            }
        }
        else
        {
            bAtendido = false;
        }

        return bAtendido;
    }

    //-------------------------------------------------------
    public virtual bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)  // Atendemos una orden de usuario
    {
        return false;  // devuelve true si la ha podido atender
    }

    //-------------------------------------------------------
    public virtual void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
    }

    //-------------------------------------------------------
    public virtual void IniciaActivacionPorMensaje(int iMensaje, uint uParam)
    {
    }

    //-------------------------------------------------------
    public virtual void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
    }

    //-------------------------------------------------------
    public virtual bool CompruebaEstasActiva()
    {
        return false;
    }

    //-------------------------------------------------------
    public virtual bool CompruebaPuedesSerDesactivada()
    {
        // The base reports false for all three checks, and derived scripts override them per
        // state, as CASAbrirPuertaInterior does with its opening and closing states.
        return false;
    }

    //-------------------------------------------------------
    public virtual bool CompruebaPuedesSerDesactivadaPorGoto()
    {
        return false;  // define si la secuencial cerrada en concreto solo puede ser desactivada por GOTO (lo definiran en las que sean necesarias)
    }

    //-------------------------------------------------------
    public virtual void PlaySonidoESA(CBicho _pBicho, TTiposSonidos _TipoSonido)
    {
        // Sounds are dropped when no creature is given or while the hurt flag is set. Otherwise
        // the call is forwarded to the game's global interface.
        if (_pBicho != null && !m_bEstoySiendoHerido)
        {
            Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(_pBicho, _TipoSonido);
        }
    }

    //-------------------------------------------------------
    public virtual bool CompruebaPermitesTeletransporte()
    {
        return false;
    }

    //-------------------------------------------------------
    public virtual IdAS.Val GetId()
    {
        // Base scripts return ID_AS_NULO, and each subclass returns its own identifier.
        return IdAS.Val.ID_AS_NULO;
    }

    //-------------------------------------------------------
    public virtual void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
    }

    #region SerializationMethods

    //-------------------------------------------------------
    public virtual int Serialise(ISavRW _pRW)
    {
        // On load, the references and hurt flag are reset first, so anything the stream does not
        // restore ends up cleared rather than keeping values from before the load.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        // m_bOk comes first and gates the rest: an uninitialised script stores only this flag, and
        // on load its other fields stay cleared.
        m_bOk = _pRW.savType(m_bOk);

        if (m_bOk == true)
        {
            // The creature goes through savPtr, but the ally script is not stored, so after a load
            // it stays null until SavEx sets it.
            m_pBicho = _pRW.savPtr(m_pBicho);
            m_bEstoySiendoHerido = _pRW.savType(m_bEstoySiendoHerido);
        }

        return 0;
    }

    //-------------------------------------------------------
    public virtual int SavEx(ISavRW _pRW, CAliadoScript pAliadoScript)
    {
        // Serialise is virtual, so a derived script streams its own fields here too. On load, the
        // ally script then comes from the argument, because Serialise left it null.
        Serialise(_pRW);
        if (_pRW.IsReading())
            m_pAliadoScript = pAliadoScript;

        return 0;
    }

    #endregion

    private void Run_Herido()
    {
        if (m_bEstoySiendoHerido == true)
        {
            // The hurt episode ends only when the ally script reports MUERTE_CUMPLIDO. Any other
            // state keeps the flag set and keeps impacts ignored.
            if (m_pAliadoScript.GetEstadoMuerte() == CAliadoScript.TEstadoMuerte.MUERTE_CUMPLIDO)
            {
                m_bEstoySiendoHerido = false;
            }
        }
    }

    // Inicialización:
    //
    // El método Init se llama una sola vez (sólo si el script se inicializó correctamente)
    // procedente del Init del bicho.
    //
    // El método PostInit se llama cada vez que se hace un Init en el bicho que tiene el script, después
    // que la sección de comportamiento ha sido inicializada.
    //
    protected bool m_bOk;
    protected CBicho m_pBicho;                // puntero al bicho asociado
    protected CAliadoScript m_pAliadoScript;  // puntero al script del bicho aliado
    /// <summary>
    /// Set by an accepted impact, and cleared by Run_Herido, BorraVars or a load. While it is set,
    /// impacts and PlaySonidoESA calls are ignored.
    /// </summary>
    protected bool m_bEstoySiendoHerido;

    /// <summary>
    /// Private to the base, so a subclass's own BorraVars does not replace it; each level clears
    /// only its own fields when its own class calls it.
    /// </summary>
    void BorraVars()
    {
        m_pBicho = null;
        m_bEstoySiendoHerido = false;
        m_pAliadoScript = null;
    }

    void LiberaVars()
    {
    }

    public static string RegistroName(CAcScript pObj)
    {
        // Both statics delegate to RegistroAcScript: one maps an instance to its registered type
        // name, and the other maps a name back to a new instance.
        return RegistroAcScript.GetTipoAcScript(pObj);
    }

    public static CAcScript RegistroCreate(string pszNombre)
    {
        return RegistroAcScript.CreaAcScript(pszNombre);
    }
}

/// <summary>
/// Drives its creature through walking to a door, turning to face it, and sending the open or close
/// message, with m_uEstado as the state of a small machine advanced by Run.
/// </summary>
public class CASAbrirPuertaInterior : CAcScript
{
    private enum eEstado
    {
        E_INACTIVO,
        E_YENDO,
        E_GIRANDO,
        E_ABRIENDO,
        E_CERRANDO
    }

    /// <summary>
    /// Holds an eEstado value as an int so that savType can stream it. E_INACTIVO means no order is
    /// in progress.
    /// </summary>
    private int m_uEstado;
    private CBicho m_pPuerta;
    /// <summary>
    /// True when the target was closed and is to be opened, false when it was open and is to be
    /// closed.
    /// </summary>
    private bool m_bAbrir;
    /// <summary>
    /// Records that the target was locked, so that deactivation repeats the key inventory call made
    /// when the locked walk began.
    /// </summary>
    private bool m_bCandada;
    private bool m_bAbierto;

    public CASAbrirPuertaInterior()
    {
    }

    public override void End()
    {
        if (IsOk())
        {
            // Releases this level and then lets the base End run its own check and release. With
            // the IsOk guard, End does nothing before Init.
            LiberaVars();
            base.End();
        }
    }

    public override int Init(CMsb _pMsb)
    {
        // Clears the state machine before base.Init, which calls End and then the base BorraVars,
        // so both levels start from cleared fields.
        BorraVars();
        return base.Init(_pMsb);
    }

    //-------------------------------------------------------
    public override int Attach(CBicho _pBicho)
    {
        return base.Attach(_pBicho);
    }

    //-------------------------------------------------------
    public override void Run()
    {
        base.Run();
        // Each handler polls the ally script and either moves to the next state or deactivates.
        // Deactivation returns the state to E_INACTIVO, so later ticks do nothing.
        switch ((eEstado)m_uEstado)
        {
            case eEstado.E_INACTIVO:
                break;
            case eEstado.E_YENDO:
                runYendo();
                break;
            case eEstado.E_GIRANDO:
                runGirando();
                break;
            case eEstado.E_ABRIENDO:
                runAbriendo();
                break;
            case eEstado.E_CERRANDO:
                runCerrando();
                break;
        }
    }

    //-------------------------------------------------------
    public override bool RecibeOrdenUsuario(TOrdenUsuario _pOrdenUsuario)
    {
        // Starts true, so a null order also reports as handled. The three door verbs report true
        // even when the order then fails and deactivates.
        bool bEscuchada = true;

        if (_pOrdenUsuario != null)
        {
            switch (_pOrdenUsuario.m_Verbo)
            {
                case TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR:
                    {
                        ordenIrAAbrirCerrarPuertaInterior(_pOrdenUsuario);
                        break;
                    }

                case TOrdenUsuario.Verbo.Val.V_ABRE_CON_LLAVE:
                    {
                        ordenAbrirConLlave(_pOrdenUsuario);
                        break;
                    }
                case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                    {
                        ordenDejarDeIr(_pOrdenUsuario);
                        break;
                    }
                default:
                    {
                        bEscuchada = false;
                        break;
                    }
            }
        }
        return bEscuchada;
    }

    //-------------------------------------------------------
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Activation by user order uses the same dispatch as a later order, so both start the same
        // walk.
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    //-------------------------------------------------------
    public override void IniciaDesactivacion(TMotivoDesactivacion _Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // _Motivo = Motivo por el cual se ha decidido desactivar esta 
        // secuencial. Normalmente no es importante a no ser que sea
        // OBLIGATORIO desactivar la secuencial aunque se esté en medio
        // de la ejecución de algo no desactivable, en cuyo
        //  caso lo único que hay que hacer es interrumpir todo
        // como sea y luego borrar y desactivar todo.

        if (m_bCandada == true)
        {
            // If the target was locked, repeats the key call with false that began the locked
            // walk, skipping it under either invulnerability flag just as the start did.
            if (!Globals.g_pJuego.IsInvulnerable()
                && !Globals.g_pJuego.IsInvulnerableProtas())
            {
                Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_LLAVE, false);
            }
        }
        // A GOTO-driven end keeps the ally script's sequence, and every other reason removes it.
        // The ally script is stopped in all cases, and BorraVars returns to E_INACTIVO, so
        // CompruebaEstasActiva then reports false.
        if (_Motivo != TMotivoDesactivacion.FIN_PROCESO_GOTO)
        {
            m_pAliadoScript.QuitaSecuencia();
        }
        m_pAliadoScript.Para();
        BorraVars();
    }

    //-------------------------------------------------------
    public override bool CompruebaEstasActiva()
    {
        return m_uEstado != (int)eEstado.E_INACTIVO;
    }

    //-------------------------------------------------------
    public override bool CompruebaPuedesSerDesactivada()
    {
        // Refused only while opening or closing, so an order can be cancelled during the walk or
        // the turn.
        return m_uEstado != (int)eEstado.E_ABRIENDO && m_uEstado != (int)eEstado.E_CERRANDO;
    }

    //-------------------------------------------------------
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        pInfoAliado.FlagsPuedeUsar.Set(4194304u);

        // The key flag is set or cleared on every call rather than accumulated, so dropping the
        // key shows up in the next fill.
        if (m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_LLAVE) != null)
        {
            pInfoAliado.FlagsLleva.SetFlagNum(48u);
        }
        else
        {
            pInfoAliado.FlagsLleva.ClearFlagNum(48u);
        }
        return;
    }

    //-------------------------------------------------------
    public override IdAS.Val GetId()
    {
        return IdAS.Val.ID_AS_ABRIR_PUERTA_INTERIOR;
    }

    //-------------------------------------------------------
    public override int Serialise(ISavRW _pRW)
    {
        // This level is cleared before the base reads m_bOk, so when the stream holds an
        // uninitialised script, the state stays E_INACTIVO with no door.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            // These reads must stay in the same order as the writes, because the stream is
            // positional.
            m_uEstado = _pRW.savType(m_uEstado);
            m_pPuerta = _pRW.savPtr(m_pPuerta);
            m_bAbrir = _pRW.savType(m_bAbrir);
            m_bCandada = _pRW.savType(m_bCandada);
            m_bAbierto = _pRW.savType(m_bAbierto);
        }
        return 0;
    }

    // métodos de run del fsm
    private void runYendo()                                                                 // procesa el estado E_YENDO
    {
        // Any other movement state leaves the state unchanged, so it is polled again on the next
        // tick.
        switch (m_pAliadoScript.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                ordenGirar();
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;
        }
    }

    //-------------------------------------------------------
    private void runGirando()                                                               // procesa el estado E_GIRANDO
    {
        switch (m_pAliadoScript.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                {
                    // The direction chosen when the order was given decides the action once the
                    // creature faces the door.
                    if (m_bAbrir)
                    {
                        ordenAbrir();
                    }
                    else
                    {
                        ordenCerrar();
                    }
                    break;
                }
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;
        }
    }

    //-------------------------------------------------------
    private void runAbriendo()                                                              // procesa el estado E_ABRIENDO
    {
        // Any animation state other than executing, whether finished or failed, ends the script.
        if (m_pAliadoScript.GetEstadoAnimacion() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
            IniciaDesactivacion();
    }

    //-------------------------------------------------------
    private void runCerrando()                                                              // procesa el estado E_CERRANDO
    {
        if (m_pAliadoScript.GetEstadoAnimacion() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
            IniciaDesactivacion();

    }

    //-------------------------------------------------------
    void ordenIrAAbrirCerrarPuertaInterior(TOrdenUsuario pOrdenUsuario)
    {
        // The target comes from the order. If it has no door info, it is dropped, puedoAbrirCerrar
        // then fails, and the script deactivates.
        m_pPuerta = pOrdenUsuario.u.pBicho;
        if (m_pPuerta != null)
        {
            // The target's special info is cast to TInfoPuertaSector, so it must be that type or
            // null.
            TInfoPuertaSector pInfoPuerta = (TInfoPuertaSector)m_pPuerta.GetInfoEspecial();
            if (pInfoPuerta != null)
            {
                m_bCandada = pInfoPuerta.EstaCandada();
                // The action is the opposite of the door's current state: a closed door is opened,
                // and an open one is closed.
                m_bAbrir = !pInfoPuerta.EstaAbierta();
            }
            else
            {
                m_pPuerta = null;
            }

            if (puedoAbrirCerrar())
            {
                bool bCorriendo = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);

                CGestorEstadosLogicos.TEstadoLogico eEstadoLogico = m_pAliadoScript.GetEstadoLogicoMasAdecuadoParaMoverse();
                // Two candidate standing points come from the door's CalcP0 and CalcP1 for this
                // creature, and EligeCaminoMasCorto sets up the shorter route.
                TDescriptorPosicion[] d = new TDescriptorPosicion[2];
                d[0] = new TDescriptorPosicion(pInfoPuerta.CalcP0(m_pBicho));
                d[1] = new TDescriptorPosicion(pInfoPuerta.CalcP1(m_pBicho));
                int n = 2;
                uint o = 0;

                // Zero means the route was set up and the walk begins. Any other result
                // deactivates at once.
                if (m_pAliadoScript.EligeCaminoMasCorto(d, n, bCorriendo, ref o, eEstadoLogico) == 0)
                {
                    // The key call is made only for a locked door that is about to be opened, and
                    // is skipped under either invulnerability flag; IniciaDesactivacion repeats it
                    // under the same conditions.
                    if (m_bCandada && m_bAbrir)
                    {
                        if (!Globals.g_pJuego.IsInvulnerable()
                            && !Globals.g_pJuego.IsInvulnerableProtas())
                        {
                            Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_LLAVE, false);
                        }
                    }
                    m_uEstado = (int)eEstado.E_YENDO;
                }
                else
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
            else
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    //-------------------------------------------------------
    void ordenAbrirConLlave(TOrdenUsuario pOrdenUsuario)
    {
        // Needs both a key carried by the creature and a target that reports itself locked;
        // otherwise the order is ignored without deactivating.
        if (puedoAbrir(pOrdenUsuario.u.pBicho))
        {
            if (m_uEstado == (int)eEstado.E_ABRIENDO)
            {
                if (m_bAbierto == false)
                {
                    if (m_pPuerta != null)
                    {
                        m_pAliadoScript.QuitaSecuencia();
                        if (puedoAbrir(m_pPuerta))
                        {
                            m_pPuerta.RecibeMensaje((int)TMensaje.MSG_PASA_QUIETO, null);
                            Pri_Entra();
                            Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_LLAVE, false);
                        }
                        m_bAbierto = true;
                        m_uEstado = (int)eEstado.E_INACTIVO;
                    }
                }
            }
            // The target is then treated as a locked door to open, and the key call is made with
            // true and without the invulnerability checks used by the other order.
            m_pPuerta = pOrdenUsuario.u.pBicho;
            m_bAbrir = true;
            m_bCandada = true;
            Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_LLAVE, true);

            bool bCorriendo = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);

            CGestorEstadosLogicos.TEstadoLogico eEstadoLogico = m_pAliadoScript.GetEstadoLogicoMasAdecuadoParaMoverse();
            // VeteABicho returning 0 starts the walk in E_YENDO, which continues through runYendo
            // and ordenGirar as for the plain door order. Any other result deactivates.
            if (m_pAliadoScript.VeteABicho(m_pPuerta, bCorriendo, eEstadoLogico, TTipoUso.USO_FORZAR_PUERTA) == 0)
            {
                m_bAbierto = false;
                m_uEstado = (int)eEstado.E_YENDO;
            }
            else
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    //-------------------------------------------------------
    void ordenDejarDeIr(TOrdenUsuario pOrdenUsuario)
    {
        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }

    //-------------------------------------------------------
    void ordenGirar()
    {
        // Checked again because the door may have changed while the creature walked. On success,
        // the creature faces the door's position and waits in E_GIRANDO.
        if (puedoAbrirCerrar())
        {
            m_pAliadoScript.EncaraHaciaPosicion(m_pPuerta.GetpDescPos());
            m_uEstado = (int)eEstado.E_GIRANDO;
        }
        else
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }

    //-------------------------------------------------------
    void ordenAbrir()
    {
        if (puedoAbrirCerrar())
        {
            // A locked TPB_PUERTA is passed through, moving the creature to its destination. A
            // locked TPB_PUERTASECTOR and any unlocked door get the open-from-inside message, and
            // a locked door of any other type gets nothing.
            if (m_bCandada)
            {
                switch (m_pPuerta.GetTipoBicho())
                {
                    case TipoBicho.TPB_PUERTA:
                        m_pPuerta.RecibeMensaje((int)TMensaje.MSG_PASA_QUIETO, null);
                        Pri_Entra();
                        break;
                    case TipoBicho.TPB_PUERTASECTOR:
                        m_pPuerta.RecibeMensaje((int)TMensaje.MSG_ABRIRSE_DESDE_INTERIOR, m_pBicho);
                        break;
                }
            }
            else
                m_pPuerta.RecibeMensaje((int)TMensaje.MSG_ABRIRSE_DESDE_INTERIOR, m_pBicho);
            // The order ends as soon as the message is sent, without waiting for the door to move.
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
        else
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }

    //-------------------------------------------------------
    void ordenCerrar()
    {
        if (puedoAbrirCerrar())
        {
            m_pPuerta.RecibeMensaje((int)TMensaje.MSG_CIERRATE_DESDE_INTERIOR, m_pBicho);
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
        else
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }

    //-------------------------------------------------------
    bool puedoAbrirCerrar()
    {
        bool bPuedoAbrirCerrar = false;
        if (m_pPuerta != null)
        {
            TInfoPuertaSector pInfoPuerta = (TInfoPuertaSector)m_pPuerta.GetInfoEspecial();

            if (pInfoPuerta != null)
            {
                // Opening a locked door needs a key in the inventory unless either invulnerability
                // flag is on. Opening an unlocked door needs it closed, and closing needs it open.
                // For example, a door that became open during the walk makes an open order fail
                // here.
                if (m_bAbrir == true)
                {
                    if (pInfoPuerta.EstaCandada())
                    {
                        if (Globals.g_pJuego.IsInvulnerable()
                            || Globals.g_pJuego.IsInvulnerableProtas()
                            || (m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_LLAVE) != null))
                        {
                            bPuedoAbrirCerrar = true;
                        }
                    }
                    else
                    {
                        // Clearing the lock flag here means ordenAbrir sends the plain open
                        // message and deactivation skips the key call.
                        m_bCandada = false;
                        bPuedoAbrirCerrar = ! pInfoPuerta.EstaAbierta();
                    }
                }
                else
                {
                    bPuedoAbrirCerrar = pInfoPuerta.EstaAbierta();
                }
            }
        }

        return bPuedoAbrirCerrar;
    }

    //-------------------------------------------------------
    bool puedoAbrir(CBicho pBichoAAbrir)
    {
        bool bPuedoAbrirCerrar = false;
        // Checks for a key with CompruebaHayAlgunBichoDeTipo rather than the inventory lookup used
        // in puedoAbrirCerrar, and reads the target's info as TInfoPuerta.
        if ((pBichoAAbrir != null) && (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_LLAVE) == true))
        {
            TInfoPuerta pInfoPuerta = (TInfoPuerta)pBichoAAbrir.GetInfoEspecial();
            if (pInfoPuerta != null)
            {
                if (pInfoPuerta.EstaCandada() == true)
                {
                    bPuedoAbrirCerrar = true;
                }
            }
        }
        return bPuedoAbrirCerrar;
    }

    //-------------------------------------------------------
    void Pri_Entra()
    {
        // Only TPB_PUERTA targets move the creature, to the sector, position and angle stored in
        // the door info, then adjust the camera. Missing info deactivates instead.
        if (m_pPuerta.GetTipoBicho() == TipoBicho.TPB_PUERTA)
        {
            TInfoPuerta pInfPuerta = (TInfoPuerta)m_pPuerta.GetInfoEspecial();
            if (pInfPuerta != null)
            {
                m_pBicho.GetMotor().Transfer(pInfPuerta.GetSectorDestino(),
                                             pInfPuerta.GetPosDestino(),
                                             pInfPuerta.GetAnguloDestino(), true,
                                             m_pBicho.GetEstadoFisico());

                Misc.GestionaCamaraAlTransferir(m_pBicho, m_pPuerta, false);
            }
            else
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    #region privado
    void BorraVars()                           // inicializa las variables miembro
    {
        // Back to idle with no target. This runs on Init, on load and at every deactivation, so
        // each order starts from here.
        m_uEstado = (int)eEstado.E_INACTIVO;
        m_pPuerta = null;
        m_bAbrir = false;
        m_bCandada = false;
        m_bAbierto = false;
    }

    void LiberaVars()                          // libera vars miembro
    {
    }
    #endregion
}
