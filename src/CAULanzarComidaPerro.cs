/// <summary>
/// Runs a character's order to throw dog food, plain or drugged, at a target position.
/// RecibeOrdenUsuario picks the variant, and ordenLanzarComidaPerro checks the inventory, marks the
/// food item, starts the throw sequence, turns toward the target and enters E_LANZANDO. On each
/// Run, runLanzando waits for DeboLanzar to report the throw moment; LanzaComidaPerro then places
/// the item at the target and sends it MSG_TE_LANZO, and the action deactivates when the sequence
/// ends. IniciaDesactivacion still throws a pending item before BorraVars resets the shared fields,
/// and Serialise saves and restores those fields.
/// </summary>
public class CAULanzarComidaPerro : CAcUsuario
{
    /// <summary>
    /// Values are stored as an int in m_uEstado and cast back in Run; E_INACTIVO is what BorraVars
    /// restores and what CompruebaEstasActiva tests against.
    /// </summary>
    private enum EEstado
    {
        // Estados
        E_INACTIVO,
        E_GIRANDO,
        E_LANZANDO,
    };

    public CAULanzarComidaPerro()
    {
    }

    //----------
    public override int Init(CMsb pMsb)
    {
        // Fields are cleared before the base init, so the action starts inactive with no target
        // whatever the base returns.
        BorraVars();
        return base.Init(pMsb);

    }

    //----------
    public override void End()
    {
        // Nothing is released when base.IsOk() is false.
        if (base.IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    //-----------
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }

    //----------
    public override void Run()
    {
        // Base work runs first on each tick; after it, only E_LANZANDO has per-tick work and every
        // other state does nothing here.
        base.Run();
        switch ((EEstado)m_uEstado)
        {
            case EEstado.E_LANZANDO:
                runLanzando();
                break;
            default: break;
        }
    }

    //-----------
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Both throw verbs share one path and differ only in m_bLanzaNarcotizada. It must be set
        // before ordenLanzarComidaPerro because PuedoLanzarComidaPerro and the inventory lookup
        // read it. Any other verb returns false so the caller knows this action did not take the
        // order.
        bool bAceptada = true;
        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_LANZARCOMIDAPERRO:
                m_bLanzaNarcotizada = false;
                ordenLanzarComidaPerro(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_LANZARCOMIDAPERRO_NARCOTIZADA:
                m_bLanzaNarcotizada = true;
                ordenLanzarComidaPerro(pOrdenUsuario);
                break;
            default:
                bAceptada = false;
                break;
        }

        return bAceptada;
    }

    //------------
    override public void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        // Each food type sets its own carry flag independently, so a character carrying both kinds
        // gets both flags.
        base.RellenaInfoAliado(pInfoAliado);

        if (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_COMIDA_PERRO))
        {
            pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_COMIDAPERRO);
        }

        if (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_COMIDA_PERRO_NARCOTIZADA))
        {
            pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_COMIDA_PERRO_NARCOTIZADA);
        }
    }

    //----------
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        //poner orden
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    //----------
    public override void IniciaDesactivacion(TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // The sequence is removed first. A throw was ordered but not made when the state is
        // E_LANZANDO, a target sector is set and m_bLanzadaComidaPerro is false. In that case the
        // item is still thrown here, with the sequence's representative frames shown as a fallback
        // animation, so an interrupted order still uses up the food.
        m_pComporUsuario.QuitaSecuencia();
        //Miramos si se quiso lanzar y todavia no se hizo.
        if (!m_bLanzadaComidaPerro && m_DescPosTarget.pSector != null && m_uEstado == (int)EEstado.E_LANZANDO)
        {
            if (PuedoLanzarComidaPerro())
            {
                //animacion de respaldo en caso de otro tipo de desactivacion
                m_pComporUsuario.ActivaFramesRepresentativos(GetSecuencia());
                LanzaComidaPerro();
            }
        }

        //Si estoy manteniendo la iniciativa propia la resetea
        if (!m_pBicho.EstaAgachado())
        {
            // A crouched character keeps its own initiative; only a standing one has it switched
            // off here.
            m_pComporUsuario.ActivaIniciativaPropia(false);
        }
        // The reset comes last because the pending-throw check above reads m_uEstado,
        // m_bLanzadaComidaPerro and the target.
        BorraVars();
    }

    //-------------
    override public bool CompruebaEstasActiva()
    {
        return (m_uEstado != (int)EEstado.E_INACTIVO);
    }

    //----------
    override public bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }

    //----------
    override public IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_LANZARCOMIDAPERRO;
    }
    //----------
    public override int Serialise(ISavRW _pRW)
    {
        // When reading, every field is reset before the base reads, so the action is left inactive
        // if IsOk() then fails.
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk())
        {
            // Save and load must use the same field order: state, target, thrown flag, drugged
            // flag, then the reference to the drugged item.
            m_uEstado = _pRW.savType(m_uEstado);
            m_DescPosTarget.Serialise(_pRW);

            m_bLanzadaComidaPerro = _pRW.savType(m_bLanzadaComidaPerro);
            m_bLanzaNarcotizada = _pRW.savType(m_bLanzaNarcotizada);
            m_pComidaNarcotizada = _pRW.savPtr(m_pComidaNarcotizada);
        }
        return 0;
    }

    //rutinas privadas
    //----------
    void ordenLanzarComidaPerro(TOrdenUsuario pOrdenUsuario)
    {
        // An order that arrives while already throwing is ignored, so a throw cannot be restarted
        // mid-animation.
        if (m_uEstado != (int)EEstado.E_LANZANDO)
        {
            if (PuedoLanzarComidaPerro())
            {
                //empieza la iniciativa que hace que te mantengas en pie mientras haces el lanzamiento
                m_pComporUsuario.ActivaIniciativaPropia(true);

                // Stays true unless the drugged item cannot be found, and it gates all the setup
                // below.
                bool exitoPasarComidaInventario = true;
                
                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                if (m_bLanzaNarcotizada)
                {
                    //buscamos la comida narco en el iventario
                    m_pComidaNarcotizada = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_COMIDA_PERRO_NARCOTIZADA);
                    // The exact drugged item is remembered so LanzaComidaPerro throws that one. If
                    // the lookup finds none, the action deactivates and never reaches E_LANZANDO.
                    if (m_pComidaNarcotizada != null)
                    {
                        //Lo ponemos para que se use el que tenemos almacenado
                        Misc.PonBichoConcretoDeInventarioNoTransferiblePorUso(m_pBicho, m_pComidaNarcotizada, true);

                    }
                    else
                    {
                        exitoPasarComidaInventario = false;
                        IniciaDesactivacion();
                    }
                }
                else
                {
                    // Plain food is marked by type, not through a stored reference;
                    // LanzaComidaPerro looks it up again when it throws.
                    Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_COMIDA_PERRO, true);
                }

                if (exitoPasarComidaInventario == true)
                {
                    // The target is copied into the member, so the throw does not depend on the
                    // order object afterwards.
                    m_DescPosTarget.CopyFrom(pOrdenUsuario.u.Pos); //tomamos posicion de destino
                    m_pComporUsuario.PonSecuencia(GetSecuencia());
                    //si nos asomamos a la ventana pillamos la secuencia del dummy tambien
                    if (m_pBicho.GetBichoVentanaAsomado() != null)
                    {
                        // When leaning out of a window, the dummy is given the same sequence as
                        // the character.
                        m_pBicho.GetDummy().Anim_SetSecLibre(GetSecuencia(), -1);
                    }
                    //orientarse hacia la posicion
                    float fAng = 2;
                    // The character turns only when the target is in its own scenario and it is
                    // off by more than 2 degrees. A target in another scenario is thrown at
                    // without turning.
                    TAngulo angMargen;
                    angMargen = new TAngulo();
                    angMargen.SetGrados(fAng);

                    if (m_pBicho.m_nEscenario == pOrdenUsuario.u.Pos.pSector.GetIndiceEscenario()
                        && !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pOrdenUsuario.u.Pos, angMargen))
                    {
                        m_pComporUsuario.EncaraHaciaPosicion(pOrdenUsuario.u.Pos);
                    }
                    // From here on, Run drives the throw through runLanzando.
                    m_uEstado = (int)EEstado.E_LANZANDO;
                }

            }
            else
            {
                //sonido de que no puedo
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                // With no food of the chosen kind, the refusal sound plays and the action
                // deactivates without starting.
                IniciaDesactivacion();
            }
        }
    }

    //----------
    void ordenLanzarComidaPerroPorVentana(TOrdenUsuario pOrdenUsuario)
    {
        bool bPasaLaOrden = false;
        if (m_uEstado != (int)EEstado.E_LANZANDO)
        {
            //empieza la iniciativa que hace que te mantengas en pie mientras haces el lanzamiento
            m_pComporUsuario.ActivaIniciativaPropia(true);
            bPasaLaOrden = true;

            TipoBicho tipo = pOrdenUsuario.u.pBicho.GetTipoBicho();
            switch (tipo)
            {
                case TipoBicho.TPB_VENTANA:
                    {
                        //pillar pos destino de la ventana a la que nos asomamos
                        TInfoVentana pInfo = ((TInfoVentana)(pOrdenUsuario.u.pBicho.GetInfoEspecial()));
                        m_DescPosTarget.Posicion = pInfo.GetPosDestino();
                        m_DescPosTarget.pSector = pInfo.GetSectorDestino();
                        break;
                    }
                case TipoBicho.TPB_PUERTA:
                    {
                        //pillar pos destino de la ventana a la que nos asomamos
                        TInfoPuerta pInfo = ((TInfoPuerta)(pOrdenUsuario.u.pBicho.GetInfoEspecial()));
                        m_DescPosTarget.Posicion = pInfo.GetPosDestino();
                        m_DescPosTarget.pSector = pInfo.GetSectorDestino();
                        break;
                    }
                case TipoBicho.TPB_ESCALA:
                    {
                        //pillar pos destino de la ventana a la que nos asomamos
                        TInfoEscala pInfo = ((TInfoEscala)(pOrdenUsuario.u.pBicho.GetInfoEspecial()));
                        m_DescPosTarget.Posicion = pInfo.GetPuntoSubida();
                        m_DescPosTarget.pSector = pInfo.GetSectorSubidaOtroEscenario();
                        break;
                    }
                case TipoBicho.TPB_ACCESOESCALA:
                    {
                        //pillar pos destino de la ventana a la que nos asomamos
                        TInfoAccesoEscala pInfo = ((TInfoAccesoEscala)(pOrdenUsuario.u.pBicho.GetInfoEspecial()));
                        m_DescPosTarget.Posicion = ((TInfoEscala)(pInfo.GetEscala().GetInfoEspecial())).GetPuntoBajo();
                        m_DescPosTarget.pSector = ((TInfoEscala)(pInfo.GetEscala().GetInfoEspecial())).GetSectorBajo(true);
                        break;
                    }
                default:
                    {
                        bPasaLaOrden = false;
                        break;
                    }
            } //switch

            if (bPasaLaOrden)
            {

                m_pComporUsuario.PonSecuencia(GetSecuencia());
                
                //orientarse hacia la posicion
                float fAng = 2;
                TAngulo angMargen;
                angMargen = new TAngulo();
                angMargen.SetGrados(fAng);

                if (m_pBicho.m_nEscenario == pOrdenUsuario.u.pBicho.GetSector().GetIndiceEscenario()
                    && !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pOrdenUsuario.u.pBicho.GetDescPos_INSTANCE(), angMargen))
                {
                    m_pComporUsuario.EncaraHaciaPosicion(pOrdenUsuario.u.pBicho.GetpDescPos());
                }
                m_uEstado = (int)EEstado.E_LANZANDO;
            }
        } //No estabamos en estado lanzando
    }

    //----------
    void runLanzando()
    {
        // The throw fires once, because m_bLanzadaComidaPerro blocks repeats. The inventory is
        // checked again at the throw moment, and if the food is gone the action deactivates
        // instead.
        if (!m_bLanzadaComidaPerro && DeboLanzar())
        {
            //al entrar en estado me habia tomado la posicion del asomado
            if (PuedoLanzarComidaPerro())
            {
                LanzaComidaPerro();
            }
            else
            {
                IniciaDesactivacion();
            }
        }
        //termino de lanzar?
        else if (!m_pBicho.Anim_TieneSecuencia(GetSecuencia()) ||
            m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
        {
            //Fin del lanzado
            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
            // Once thrown, the action ends with the success sound when the sequence is no longer
            // on the character or the animation reports STE_CUMPLIDO.
            IniciaDesactivacion();
        }
    }

    //----------
    void LanzaComidaPerro()
    {
        // The remembered drugged item is used if there is one; otherwise plain food is searched
        // for by type.
        CBicho pComida = m_pComidaNarcotizada;
        if (pComida == null)
        {
            pComida = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_COMIDA_PERRO);
        }

        // If no item is found, nothing is thrown and m_bLanzadaComidaPerro stays false.
        if (pComida != null)
        {
            //La lanzo.
            // Soltando el item del inventario
            //marzo 2017 - me garantizo quitar del inventario por si acaso no lo saco
            if (m_bLanzaNarcotizada)
            {
                // The mark set by the order is cleared before the item leaves the inventory, using
                // the same form that set it: by item for drugged food, by type for plain food.
                Misc.PonBichoConcretoDeInventarioNoTransferiblePorUso(m_pBicho, m_pComidaNarcotizada, false);
            }
            else
            {
                Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_COMIDA_PERRO, false);
            }

            // Colocando item junto al jugador
            m_pBicho.SacaDeInventarioEnPos(pComida, m_DescPosTarget.Posicion, m_DescPosTarget.pSector,
                                        m_pBicho.m_nEscenario);

            //avisarle de que lo han lanzado
            TMsgTeLanzo pMensajeTeLanzo = new TMsgTeLanzo();
            pMensajeTeLanzo.pBichoLanzador = m_pBicho;
            pMensajeTeLanzo.DescPosLanzamiento.CopyFrom(m_DescPosTarget);
            // The item receives MSG_TE_LANZO with the thrower and a copy of the target descriptor.
            pComida.RecibeMensaje((int)TMensaje.MSG_TE_LANZO, pMensajeTeLanzo);

            // Set only after a real throw; this stops runLanzando and IniciaDesactivacion from
            // throwing a second time.
            m_bLanzadaComidaPerro = true;
        }
    }

    //----------
    bool DeboLanzar()
    {
        bool bDeboLanzar = false;
        //Estamos en una secuencia
        if (m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(GetSecuencia()))
        {
            // If the sequence has a time mark, the throw waits for that mark. Otherwise the throw
            // happens once the sequence is missing or finished, so a sequence without a mark still
            // leads to a throw.
            bDeboLanzar = m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(GetSecuencia(), null);
        }
        else
        {
            bDeboLanzar = (!m_pBicho.Anim_TieneSecuencia(GetSecuencia())) ||
           m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO;
        }
        return bDeboLanzar;
    }

    //------------
    private uint GetSecuencia()
    {
        uint uSec;
        // The variant is chosen on every call, so crouching or standing up mid-throw changes which
        // sequence DeboLanzar and runLanzando check.
        if (m_pBicho.EstaAgachado())
        {
            uSec = TSecuencia.SEC_LANZAR_COMIDA_PERRO_SUELO;
        }
        else
        {
            uSec = TSecuencia.SEC_LANZAR_COMIDA_PERRO;
        }
        return uSec;
    }

    //-----------
    bool PuedoLanzarComidaPerro()
    {
        bool bRetorno = false;
        // The check is by type only, so any item of the selected kind counts, not only the one
        // remembered in m_pComidaNarcotizada.
        if (m_bLanzaNarcotizada)
        {
            bRetorno = m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_COMIDA_PERRO_NARCOTIZADA);
        }
        else
        {
            bRetorno = m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_COMIDA_PERRO);
        }
        return bRetorno;
    }

    //privadas
    //----------
    void BorraVars()
    {
        // Resets every field to its inactive default; this is called on Init, at the end of
        // IniciaDesactivacion and before a load.
        m_uEstado = (int)EEstado.E_INACTIVO;
        m_DescPosTarget.Posicion = TVector3.Zero;
        m_DescPosTarget.pSector = null;
        m_bLanzadaComidaPerro = false;
        m_bLanzaNarcotizada = false;
        m_pComidaNarcotizada = null;
    }

    //----------
    void LiberaVars()
    {
    }

    //-----------privadas
    const float ANG_MARGEN = 2f;

    private int m_uEstado;
    private bool m_bLanzadaComidaPerro; //para flaguear que ya se habia lanzado la comida
    private bool m_bLanzaNarcotizada;

    /// <summary>
    /// Set only for drugged throws; while it is null, LanzaComidaPerro searches for plain food by
    /// type.
    /// </summary>
    private CBicho m_pComidaNarcotizada;

    /// <summary>
    /// Owned target descriptor. BorraVars sets its position to zero and its sector to null, and a
    /// null sector tells IniciaDesactivacion that no throw was ordered.
    /// </summary>
    private TDescriptorPosicion m_DescPosTarget = new TDescriptorPosicion();
}
