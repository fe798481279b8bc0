using Unity.Mathematics;

public class CUsaHab : ISavRWSerialise
{
    public enum TEstado
    {
        HST_FUERA, //No esta dentro del vehiculo
        HST_DENTRO //Esta dentro del vehiculo
    };

    /// <summary>
    /// Extra clearance added to the exit distance. The cylinder exit sits at host radius plus guest
    /// radius plus this value, and the polygon exit lies this far plus the guest radius beyond the
    /// edge that was hit. For example, host radius 2 and guest radius 0.5 give an exit 3.0 units
    /// from the host's centre.
    /// </summary>
    private const float COEFAJUSTESALIDA = 0.5f;

    /// <summary>
    /// Set by Init and cleared by End. Serialise writes it first and only saves or loads the other
    /// fields when it is true.
    /// </summary>
    bool m_bOk;
    /// <summary>
    /// Seeded in Init from the owner's token and saved by Serialise. It is only used to pick a
    /// random facing when the exit type is TS_MURIENDO.
    /// </summary>
    CRandom m_Random = new CRandom();
    private CBicho m_pOwner;
    /// <summary>
    /// Passenger record shared with the host's cabin. Entrar reads it only after Meter. In this
    /// class it is set by AsociaPasajero, PostCarga and PostInit, and every successful exit nulls
    /// it. Serialise does not save it, so PostCarga fetches it again from the cabin.
    /// </summary>
    private TPasajero m_pPasajero;
    /// <summary>
    /// Lists the owner was taken out of on entry: the owner's masked flags plus the stored
    /// exceptions, built in SetListasDentroBicho. Exit paths put the owner back into exactly these
    /// lists.
    /// </summary>
    private uint m_uFlagListasAntiguo;
    /// <summary>
    /// Bits that SetListasOriginales keeps out of the early re-insertion. They stay set and are
    /// added to m_uFlagListasAntiguo on the next entry.
    /// </summary>
    private uint m_uFlagListasExcepcionFuera;
    /// <summary>
    /// True only when the seat taken is the driver's seat and is marked as used by the driver.
    /// Every exit path clears it.
    /// </summary>
    private bool m_bEsConductor;
    /// <summary>
    /// True while an animated exit started through Sacar is pending. AvisaFinSaliendo finishes the
    /// exit only when it is set.
    /// </summary>
    private bool m_bEsperandoASalirDeVehiculo;
    /// <summary>
    /// Set once SetListasOriginales has put the owner back into its lists while still inside, so
    /// the direct exit paths skip that re-insertion. SetListasDentroBicho clears it on each entry.
    /// </summary>
    private bool m_bListasOriginalesPuestas;
    /// <summary>
    /// Physical state from before entering. Entrar restores it when the entry fails.
    /// </summary>
    private CBicho.TEstadoFisico m_enmEstadoFisicoEntrada;
    /// <summary>
    /// Physical state and mobility (next field) that the exit aims for. The exit paths overwrite
    /// both while trying the standing and crouching alternatives, then restore the requested pair.
    /// AvisaFinSaliendo uses the state left here.
    /// </summary>
    private CBicho.TEstadoFisico m_enmEstadoFisicoSalida;
    private TTipoMovilidad m_enmMovilidadSalida;
    /// <summary>
    /// Facing to apply after the exit, valid only while m_bPonerElAnguloAlSalir is true. The first
    /// exit path that places the owner uses it and clears the flag.
    /// </summary>
    private TAngulo m_aAnguloTrasSalir;
    private bool m_bPonerElAnguloAlSalir;
    /// <summary>
    /// Exit type stored by Salir. It decides whether standing and crouching alternatives are tried
    /// first, and whether AvisaFinSaliendo picks a random facing.
    /// </summary>
    private TTipoSalida m_enmTipoSalida;
    private TEstado m_nState;
    /// <summary>
    /// True when Entrar runs for a creature that starts inside; PostInit passes true. In that case
    /// the entry pose comes from the host's control point rather than the owner's current pose.
    /// </summary>
    private bool m_bInicialmenteDentro;
    private TVector3 m_v3PosAlEntrar;
    private TAngulo m_aAnguloAlEntrar;
    /// <summary>
    /// Host stored by Preentrada. PostInit enters it with bComienzaDentro true and then clears it.
    /// </summary>
    private CBicho m_pMiPadre;

    //-----------------------------------------------------------------
    //                       Metodos publicos
    //-----------------------------------------------------------------

    public CUsaHab()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Prepares the component for an owner. End runs first, then BorraVars resets all bookkeeping
    /// before the owner is stored. That order matters because BorraVars nulls m_pOwner. pMsb is not
    /// used here.
    /// </summary>
    public int Init(CBicho pOwner, CMsb pMsb)
    {
        int error = 0;

        End();

        BorraVars();

        m_bOk      = true;
        m_pOwner   = pOwner;
        m_Random.Init(pOwner.GetToken());

        return (error);
    }

    /// <summary>
    /// Only acts while initialised: it frees resources and clears m_bOk, so a second call does
    /// nothing.
    /// </summary>
    public void End()
    {
        if (IsOk())
        {
            LiberaVars();

            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// Puts the owner inside pBichoAEntrar's cabin. Returns true only when the cabin accepts entry
    /// and a passenger record exists after Meter. Before Meter the owner switches to
    /// FST_ENTRANDO_HABITACULO and leaves its cabin lists; on failure the state saved in
    /// m_enmEstadoFisicoEntrada is restored. On success it fills the passenger's entry pose (used
    /// later by the control-point exit), sets the state to inside and updates the driver flag.
    /// </summary>
    public bool Entrar(CBicho pBichoAEntrar, bool bComienzaDentro = false)
    {
        bool devolver = false;

        CHabitaculo el = pBichoAEntrar.GetHabitaculo();
        bool bCambioEstadoFisico = false;
        CUsoPuntoManejo Uso = new CUsoPuntoManejo();
        TVector3 OrigenPos = new TVector3();
        TSector pOrigenSector = null;
        TAngulo OrigenAng = new TAngulo();

        // A host without a cabin, or one whose cabin refuses entry, gives false with nothing
        // changed.
        if ((el != null) && el.EsEntradaPermitida())
        {
            m_enmEstadoFisicoEntrada = m_pOwner.GetEstadoFisico();
            m_bInicialmenteDentro = bComienzaDentro;
            // The state and list changes happen before Meter, so the owner is already in its
            // entering state and out of those lists when the cabin takes it.
            m_pOwner.GetMotor().SetModoEstadoFisicoInstantaneo(CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO);
            bCambioEstadoFisico = true;
            SetListasDentroBicho();

            // The owner's own pose is only captured when it walks in from outside. For a creature
            // that starts inside, these locals keep their defaults and are not used.
            if (!m_bInicialmenteDentro)
            {
                OrigenPos   = m_pOwner.m_DescPos.Posicion;
                pOrigenSector = m_pOwner.GetSector();
                OrigenAng.CopyFrom(m_pOwner.GetAngulo());
            }

            el.Meter(m_pOwner, m_enmEstadoFisicoEntrada);

            // If m_pPasajero is still null after Meter, the entry is treated as failed.
            if (m_pPasajero != null)
            {
                // When the owner starts inside, or the passenger did not come in through the
                // expected spot, the entry pose is derived from the host's control point.
                // Otherwise the owner's pose from before Meter is used.
                if (m_bInicialmenteDentro || !m_pPasajero.bEntraPorElSitioCorrecto)
                {
                    switch (pBichoAEntrar.GetTipoBicho())
                    {
                        case (TipoBicho.TPB_VEHICULO):
                        {
                            // CUsoPuntoManejo is a temporary helper. If its Init fails, the entry
                            // pose is left as it was, yet the entry still succeeds.
                            if (Uso.Init(m_pOwner) == 0)
                            {
                                Uso.m_pBichoAManejar = pBichoAEntrar;
                                Uso.m_bTienePuntoManejo = (pBichoAEntrar.GetPuntoManejo() != null);
                                // Writes the computed entry position, sector and facing straight
                                // into the passenger record through ref arguments.
                                Uso.CalculaPuntoPorElQueHaEntradoPasajero(m_pPasajero, (uint)m_enmEstadoFisicoEntrada, ref m_pPasajero.DescPosEntrada.Posicion, ref m_pPasajero.DescPosEntrada.pSector, ref m_pPasajero.aAnguloEntrada);

                                // For vehicles the cabin reference pose is the host's pose, as it
                                // is for lifts and seats.
                                m_pPasajero.DescPosEntradaHabitaculo.CopyFrom(pBichoAEntrar.GetDescPos_INSTANCE());
                                m_pPasajero.aAnguloEntradaHabitaculo.CopyFrom(pBichoAEntrar.GetAngulo());

                                //Si no hay punto de manejo (es el caso del submarino que bestioleo, por ejemplo) lo
                                //dejamos como estaba antes del calcula, que pone datos invalidos
                                if (m_pPasajero.DescPosEntrada.pSector == null)
                                {
                                    m_pPasajero.DescPosEntrada.CopyFrom(m_pPasajero.DescPosEntradaHabitaculo);
                                    m_pPasajero.aAnguloEntrada.CopyFrom(m_pPasajero.aAnguloEntradaHabitaculo);
                                }
                            }
                        }
                        break;
                        // Lifts, seats and hiding seats use the same computation as vehicles.
                        case (TipoBicho.TPB_ASCENSOR):
                        case (TipoBicho.TPB_ASIENTO):
                        case (TipoBicho.TPB_ASIENTOESCONDITE):
                        {
                            if (Uso.Init(m_pOwner) == 0)
                            {
                                Uso.m_pBichoAManejar = pBichoAEntrar;
                                Uso.m_bTienePuntoManejo = (pBichoAEntrar.GetPuntoManejo() != null);
                                Uso.CalculaPuntoPorElQueHaEntradoPasajero(m_pPasajero, (uint)m_enmEstadoFisicoEntrada, ref m_pPasajero.DescPosEntrada.Posicion, ref m_pPasajero.DescPosEntrada.pSector, ref m_pPasajero.aAnguloEntrada);

                                m_pPasajero.DescPosEntradaHabitaculo.CopyFrom(pBichoAEntrar.GetDescPos_INSTANCE());
                                m_pPasajero.aAnguloEntradaHabitaculo.CopyFrom(pBichoAEntrar.GetAngulo());

                                //Si no hay punto de manejo (es el caso del submarino que bestioleo, por ejemplo) lo
                                //dejamos como estaba antes del calcula, que pone datos invalidos
                                if(m_pPasajero.DescPosEntrada.pSector == null)
                                {
                                    m_pPasajero.DescPosEntrada.CopyFrom(m_pPasajero.DescPosEntradaHabitaculo);
                                    m_pPasajero.aAnguloEntrada.CopyFrom(m_pPasajero.aAnguloEntradaHabitaculo);
                                }
                            }
                        }
                        break;
                        // Other host types keep whatever entry pose the passenger record already
                        // holds.
                        default:
                        break;
                    }
                }
                else
                {
                    // Entry through the expected spot. The pose captured before Meter becomes the
                    // entry pose and the host's current pose becomes the cabin reference, so the
                    // control-point exit can later replay the same offset from the host.
                    m_pPasajero.DescPosEntrada.Posicion = OrigenPos;
                    m_pPasajero.DescPosEntrada.pSector = pOrigenSector;
                    m_pPasajero.aAnguloEntrada.CopyFrom(OrigenAng);
                    m_pPasajero.DescPosEntradaHabitaculo.CopyFrom(pBichoAEntrar.GetDescPos_INSTANCE());
                    m_pPasajero.aAnguloEntradaHabitaculo.CopyFrom(pBichoAEntrar.GetAngulo());
                }

                devolver = true;

                m_nState = TEstado.HST_DENTRO;

                // Driver only when the passenger has a seat, that seat is the driver's seat, and
                // it is flagged as used by the driver.
                SetSonductorFlag(m_pPasajero.bTieneAsiento && m_pPasajero.pAsiento.bAsientoConductor && m_pPasajero.pAsiento.bUsadoPorConductor);
            }
            else
            {
              // No passenger record: the owner goes back into the lists it was removed from, and
              // the physical state is restored below.
              Globals.g_pMundo.MeteBichoEnListas(m_pOwner, m_uFlagListasAntiguo, true);
            }
        }

        // bCambioEstadoFisico only becomes true after the entry check passes, so a refused entry
        // never touches the physical state.
        if (!devolver)
        {
            if (bCambioEstadoFisico)
            {
                m_pOwner.GetMotor().SetModoEstadoFisicoInstantaneo(m_enmEstadoFisicoEntrada);
            }
        }

        return (devolver);
    }

    /// <summary>
    /// Starts an exit of the given type. The type is an index into
    /// TEntradaTipoSalida.s_aTablaTiposDisparo. It is accepted only if it falls inside the table
    /// and the entry at that index names the same type, which keeps table and enum in step. That
    /// entry supplies the target physical state and mobility.
    /// </summary>
    public bool Salir(TTipoSalida TipoSalida, bool bUsaAnimacionDeSalirSiTiene = true)
    {
        bool devolver = false;

        if ((((int)TipoSalida) < TEntradaTipoSalida.s_aTablaTiposDisparo.Length) && (TEntradaTipoSalida.s_aTablaTiposDisparo[(int)TipoSalida].TipoSalida == TipoSalida))
        {
            m_enmTipoSalida = TipoSalida;
            devolver = Salir_Interna(TEntradaTipoSalida.s_aTablaTiposDisparo[(int)TipoSalida].EstadoFisicoSalida, TEntradaTipoSalida.s_aTablaTiposDisparo[(int)TipoSalida].Movilidad, bUsaAnimacionDeSalirSiTiene);
        }

        return devolver;
    }

    /// <summary>
    /// Stores the facing to use after the exit, then exits as Salir does. The first exit path that
    /// places the owner applies this angle and clears the flag.
    /// </summary>
    public bool SalirConAngulo(TTipoSalida TipoSalida, TAngulo Angulo, bool bUsaAnimacionDeSalirSiTiene = true)
    {
        m_aAnguloTrasSalir.CopyFrom(Angulo);
        m_bPonerElAnguloAlSalir = true;

        return Salir(TipoSalida, bUsaAnimacionDeSalirSiTiene);
    }

    public void Run()
    {
        switch (m_nState)
        {
            case TEstado.HST_FUERA:
            {
            }
            break;
            case TEstado.HST_DENTRO:
            {
            }
            break;
            default:
            break;
        }
    }

    public bool EstaDentro()
    {
        return (m_nState == TEstado.HST_DENTRO);
    }

    public bool EstaConduciendo()
    {
        return m_bEsConductor;
    }

    //Devuelve 0 si ha sacado el punto, otra cosa en caso de error
    public int CalculaPuntoSalida(ref TVector3 pDestPos, ref TSector pDestSector)
    {
        int error = 1;
        TPasajero Alguis;
        CHabitaculo ElQueEstoy;
        CBicho.TEstadoFisico EstFisico = CBicho.TEstadoFisico.FST_NINGUNO;
        CBicho BichoAnfitrion;
        bool estaEnAgua = false;
        TTipoMovilidad Movilidad = TTipoMovilidad.TMOV_ALIADO;
        TAngulo Angulo = new TAngulo();

        // Looks up the host, its cabin and the owner's passenger record. A missing link anywhere
        // leaves the result at 1.
        BichoAnfitrion    = m_pOwner.GetBichoHabitaculoEnElQueEsta();
        ElQueEstoy        = (BichoAnfitrion != null) ? BichoAnfitrion.GetHabitaculo() : null;
        Alguis            = (ElQueEstoy != null) ? ElQueEstoy.GetPasajero(m_pOwner) : null;

        if (Alguis != null)
        {
            // The host's sector picks the target. Aquatic terrain uses the swimming exit entry and
            // dry terrain the standing one. A sector that is neither leaves estaEnAgua false and
            // the result at 1.
            if (BichoAnfitrion.GetSector().EsTerrenoAcuatico())
            {
                EstFisico = TEntradaTipoSalida.s_aTablaTiposDisparo[(int)TTipoSalida.TS_NADANDO].EstadoFisicoSalida;
                Movilidad = TEntradaTipoSalida.s_aTablaTiposDisparo[(int)TTipoSalida.TS_NADANDO].Movilidad;
                estaEnAgua = true;
            }
            else if (BichoAnfitrion.GetSector().EsTerrenoSeco())
            {
                EstFisico = TEntradaTipoSalida.s_aTablaTiposDisparo[(int)TTipoSalida.TS_DEPIE].EstadoFisicoSalida;
                Movilidad = TEntradaTipoSalida.s_aTablaTiposDisparo[(int)TTipoSalida.TS_DEPIE].Movilidad;
                estaEnAgua = true;
            }

            // The exit facing found by BuscaSalida is discarded; only position and sector are
            // returned.
            if (estaEnAgua && (BuscaSalida(ref pDestPos, ref pDestSector, ref Angulo, EstFisico, Movilidad)))
            {
                error = 0;
            }
        }

        return (error);
    }

    /// <summary>
    /// Runs after loading a save. Serialise does not store the passenger record, so it is fetched
    /// again from the host's cabin. The owner is told it starts in a cabin. The host then gets
    /// MSG_PASAJERO_RECIENENTRADO_POST_CARGA with the passenger, no animation and the owner's
    /// current physical state. Nothing happens when the owner is not inside a host with a cabin.
    /// </summary>
    public void PostCarga()
    {
        CBicho BichoAnfitrion;
        TMsgPasajeroAEntrar MensajeAntFi = new TMsgPasajeroAEntrar();

        BichoAnfitrion    = (m_pOwner != null) ? m_pOwner.GetBichoHabitaculoEnElQueEsta() : null;

        if ((BichoAnfitrion != null) && (BichoAnfitrion.GetHabitaculo() != null))
        {
            m_pOwner.RecibeMensaje((int)TMensaje.MSG_EMPIEZO_EN_HABITACULO, BichoAnfitrion);

            m_pPasajero = BichoAnfitrion.GetHabitaculo().GetPasajero(m_pOwner);
            if (m_pPasajero != null)
            {
                MensajeAntFi.pPasajero = m_pPasajero;
                MensajeAntFi.bUsarAnimacion = false;
                MensajeAntFi.EstadoFisicoEntrada = m_pOwner.GetEstadoFisico();
                BichoAnfitrion.RecibeMensaje((int)TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA, MensajeAntFi);
            }
        }
    }

    /// <summary>
    /// Runs after creation. A host recorded by Preentrada is entered first, as a creature that
    /// starts inside. Then, as in PostCarga, the owner and its host are notified, here with
    /// MSG_PASAJERO_RECIENENTRADO_POST_INIT.
    /// </summary>
    public void PostInit()
    {
        CBicho BichoAnfitrion;
        TMsgPasajeroAEntrar MensajeAntFi = new TMsgPasajeroAEntrar();

        // The host is looked up before the Entrar call below. The messages therefore go to the
        // host the owner was in at this moment, not to one entered by that call.
        BichoAnfitrion    = (m_pOwner != null) ? m_pOwner.GetBichoHabitaculoEnElQueEsta() : null;

        if (m_pMiPadre != null)
        {
            Entrar(m_pMiPadre,true);
            m_pMiPadre = null;
        }

        if ((BichoAnfitrion != null) && (BichoAnfitrion.GetHabitaculo() != null))
        {
            m_pOwner.RecibeMensaje((int)TMensaje.MSG_EMPIEZO_EN_HABITACULO, BichoAnfitrion);

            m_pPasajero = BichoAnfitrion.GetHabitaculo().GetPasajero(m_pOwner);
            if (m_pPasajero != null)
            {
                MensajeAntFi.pPasajero = m_pPasajero;
                MensajeAntFi.bUsarAnimacion = false;
                MensajeAntFi.EstadoFisicoEntrada = m_pOwner.GetEstadoFisico();
                BichoAnfitrion.RecibeMensaje((int)TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_INIT, MensajeAntFi);
            }
        }
    }

    /// <summary>
    /// Saves or loads the state in a fixed order that writing and reading must share. When reading,
    /// BorraVars clears everything first, so fields not handled here (passenger record, entry pose,
    /// pending parent) come back as reset values. Always returns 0.
    /// </summary>
    public virtual int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        m_bOk  = _pRW.savType(m_bOk);
        // When m_bOk is false nothing else is stored, and on load the object stays as BorraVars
        // left it.
        if(m_bOk)
        {
            
            m_pOwner = _pRW.savPtr(m_pOwner);
            m_uFlagListasAntiguo = _pRW.savType(m_uFlagListasAntiguo);
            m_uFlagListasExcepcionFuera = _pRW.savType(m_uFlagListasExcepcionFuera);
            m_bEsConductor = _pRW.savType(m_bEsConductor);
            m_bEsperandoASalirDeVehiculo = _pRW.savType(m_bEsperandoASalirDeVehiculo);
            m_bListasOriginalesPuestas = _pRW.savType(m_bListasOriginalesPuestas);
            // Enums are stored as a single byte, so their values must fit in 0 to 255.
            m_enmEstadoFisicoEntrada = (CBicho.TEstadoFisico)_pRW.savType((byte)m_enmEstadoFisicoEntrada);
            m_enmEstadoFisicoSalida = (CBicho.TEstadoFisico)_pRW.savType((byte)m_enmEstadoFisicoSalida);
            m_enmMovilidadSalida = (TTipoMovilidad)_pRW.savType((byte)m_enmMovilidadSalida);
            m_aAnguloTrasSalir = _pRW.savType(m_aAnguloTrasSalir);
            m_bPonerElAnguloAlSalir = _pRW.savType(m_bPonerElAnguloAlSalir);
            m_enmTipoSalida = (TTipoSalida)_pRW.savType((byte)m_enmTipoSalida);
            m_nState = (TEstado)_pRW.savType((byte)m_nState);
            m_Random.Serialise(_pRW);
        }

        return 0;
    }

    //-----------------------------------------------------------------
    //                      Metodos privados
    //-----------------------------------------------------------------

    private bool BuscaSalida(ref TVector3 pDestPos, ref TSector ppDestSector, ref TAngulo pDestAngSalida, CBicho.TEstadoFisico EstadoFisico, TTipoMovilidad Movilidad)
    {
        // Searches for an exit point around the host using the collision volumes. It first tries
        // the seat's own direction, then rotates that direction by growing angles on alternating
        // sides until CalcExitPoint and FillZIfLegal both succeed. On success it returns true,
        // with position, sector and facing written through the refs. Requires the owner to be
        // inside a host that has a cabin.
        bool devolver = false;
        CBicho BichoAnfitrion;
        TPasajero
                Alguis;
        CVolColision Volum;
        TAngulo
            AnguloProvisional = new TAngulo();

        BichoAnfitrion    = m_pOwner.GetBichoHabitaculoEnElQueEsta();
        Alguis            = BichoAnfitrion.GetHabitaculo().GetPasajero(m_pOwner);
        Volum             = m_pOwner.GetVolColision();

        // Without a passenger record nothing is searched and false is returned.
        if (Alguis != null)
        {
            //Primer intento, restulta en ángulo 0, lo que no es preocupante en bichos sin orientación,
            //en bichos con orientación lo resolvera el algoritmo del impulso
            if ((!CalcExitPoint(BichoAnfitrion, m_pOwner, Alguis, ref pDestPos, ref pDestAngSalida, TAngulo.c_ZeroAng)) ||
                (!FillZIfLegal(BichoAnfitrion, m_pOwner, ref pDestPos, ref ppDestSector, EstadoFisico, Movilidad)))
            {
                //A buscar punto correcto para ella
                float Gradete;
                TAngulo giro = new TAngulo();
                TAngulo giroAnt = new TAngulo();
                bool encontrado = false;
                bool ponerSigno = true;

                // giroAnt stays at 0° for the whole loop. Each second try at a given degree
                // therefore uses SetResta of 0° and giro rather than giro itself.
                giroAnt.SetGrados(0);

                // Each degree is tried twice: first with the offset giro, then with
                // SetResta(giroAnt, giro). Trace: giro 1°, SetResta(0°, 1°), giro 2°, SetResta(0°,
                // 2°), and so on up to 180°, for at most 360 attempts.
                for (Gradete = 1; (!encontrado) && (Gradete <= 180); )
                {
                    giro.SetGrados(Gradete);

                    if(!ponerSigno)
                    {
                        AnguloProvisional.SetResta(giroAnt, giro);
                    }
                    else
                    {
                        AnguloProvisional.Set(giro);
                    }

                    encontrado = (CalcExitPoint(BichoAnfitrion, m_pOwner, Alguis, ref pDestPos, ref pDestAngSalida, AnguloProvisional)) &&
                                 (FillZIfLegal(BichoAnfitrion, m_pOwner, ref pDestPos, ref ppDestSector, EstadoFisico, Movilidad));

                    ponerSigno = (ponerSigno) ? false : true;
                    // ponerSigno flips before this line, so Gradete grows by 1 only after the
                    // second try of each degree.
                    Gradete += (!ponerSigno) ? 0.0f : 1.0f;
                }
                // A failed search leaves the refs holding the last attempt's values, so callers
                // must check the result.
                devolver = encontrado;
            }
            else
            {
                devolver = true;
            }
        }

        return devolver;
    }

    //Devuelve TRUE si ha adjudicado correctamente el punto de salida, FALSE en caso contrario
    //Modifica el punto de salida en función del ángulo de desplazamiento
    //*Parámetros de entrada
    //      pBichoAnfitrion -> Vehículo anfitrión
    //      pBichoHuesped   -> bicho que sale
    //      pPasajero,      -> pasajero del que se calcula la posición de salida
    //      pDestPos        -> posición final de salida
    //      pDestAngSalida  -> ángulo final de salida
    //      pOffsetAngle    -> derivación de ángulo a sumar
    //*
    private bool CalcExitPoint(CBicho pBichoAnfitrion,
                               CBicho pBichoHuesped,
                               TPasajero pPasajero,
                               ref TVector3 pDestPos,
                               ref TAngulo pDestAngSalida,
                               TAngulo pOffsetAngle)
    {
        // Returns true whenever the inputs pass TestParamsCalExitPoint, after writing a point for
        // a cylindrical or polygonal host. The result says nothing about whether the point is
        // usable; FillZIfLegal checks that afterwards.
        bool devolver = false;

        if ((pBichoAnfitrion != null) && (pBichoHuesped != null) && (pPasajero != null) &&
            (TestParamsCalExitPoint(pBichoAnfitrion, pBichoHuesped, pPasajero, pDestPos, pDestAngSalida)))
        {
            // TestParamsCalExitPoint already limits the host shape to these two cases, so one of
            // them always runs.
            switch (pBichoAnfitrion.GetVolColision().GetFormaVolumen())
            {
                case (CVolColision.FormaVolumen.FORMAVOL_CILINDRICO)://tanto si el huesped es esférico como poligonal o cilindrico
                {
                    CalcExitPoint_VolCilindrico(pBichoAnfitrion, pBichoHuesped, pPasajero, ref pDestPos, ref pDestAngSalida, pOffsetAngle);                   
                }
                break;
                case (CVolColision.FormaVolumen.FORMAVOL_POLIGONAL)://tanto si el huesped es esférico como poligonal o cilindrico
                {
                    CalcExitPoint_VolPoligonal(pBichoAnfitrion, pBichoHuesped, pPasajero, ref pDestPos, ref pDestAngSalida, pOffsetAngle);
                }
                break;
            }

            devolver = true;
        }

        return devolver;
    }
    /*
    Devuelve si los datos de entrada son correctos o no
    */
    private static bool TestParamsCalExitPoint(CBicho pBichoAnfitrion,
                                        CBicho pBichoHuesped,
                                        TPasajero pPasajero,
                                        TVector3 pDestPos,
                                        TAngulo pDestAngSalida)
    {
        // Accepts only when both creatures have collision volumes, the host has a sector, the host
        // volume is cylindrical or polygonal, and the guest volume is cylindrical. The exit
        // routines cast the guest volume to a cylinder on the strength of this check.
        bool devolver = false;

        if ((pBichoAnfitrion.GetVolColision() != null) && 
            (pBichoHuesped.GetVolColision() != null) && 
            (pBichoAnfitrion.GetSector() != null))
        {
            if ((pBichoAnfitrion.GetVolColision().GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_CILINDRICO) || 
                (pBichoAnfitrion.GetVolColision().GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_POLIGONAL))
            {
                if ((pBichoHuesped.GetVolColision().GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_CILINDRICO))
                {
                   devolver = true;
                }
            }
        }
        return devolver;
    }

    /// <summary>
    /// Places the exit on a circle around a cylindrical host. The seat's inside position gives the
    /// direction, which is rotated by pOffsetAngle, scaled to host radius plus guest radius plus
    /// COEFAJUSTESALIDA, and moved to world space with the host's pose. The facing is the seat
    /// direction's angle plus the offset.
    /// </summary>
    private void CalcExitPoint_VolCilindrico(CBicho pBichoAnfitrion,
                                             CBicho pBichoHuesped,
                                             TPasajero pPasajero,
                                             ref TVector3 pDestPos,
                                             ref TAngulo pDestAngSalida,
                                             TAngulo pOffsetAngle)
    {
        CVolColisionCilindro VolHuesped    = (CVolColisionCilindro)(pBichoHuesped.GetVolColision());
        CVolColisionCilindro VolAnfitrion  = (CVolColisionCilindro)(pBichoAnfitrion.GetVolColision());
        TVector3 VectorResult = new TVector3();
        TVector3 vectorDeSalida = new TVector3();
        TAngulo anguloDeSalida = new TAngulo();

        //Fase 1: parte de datos iniciales que da el motorfísico
        VectorResult = pPasajero.pAsiento.vec3PosDentro;

        // The facing starts as the angle of the seat's x,y offset from the host centre.
        anguloDeSalida.SetFromVector(VectorResult.x, VectorResult.y);

        //Fase 2: rota el punto de salida según el ángulo de desplazamiento
        vectorDeSalida.x = VectorResult.x * pOffsetAngle.Cos() - VectorResult.y * pOffsetAngle.Sin();
        // Together with the line above, this is a 2D rotation. Example: seat at (1, 0) with a 90°
        // offset gives cos 0 and sin 1, so (1·0 − 0·1, 1·1 + 0·0) = (0, 1).
        vectorDeSalida.y = VectorResult.x * pOffsetAngle.Sin() + VectorResult.y * pOffsetAngle.Cos();

        anguloDeSalida.SetSuma(anguloDeSalida, pOffsetAngle);

        //Fase 3: toma el punto de salida y lo escala al valor máximo del radio del habitáculo del anfitrión +
        //el radio del objeto + 0.5
        GlobalMembers.NormalizeVector(ref vectorDeSalida);
        // Only the direction survives normalisation. With host radius 2 and guest radius 0.5, the
        // rotated (0, 1) becomes (0, 3).
        GlobalMembers.ScaleVector(ref vectorDeSalida, vectorDeSalida, VolAnfitrion.GetRadio() + VolHuesped.GetRadio() + COEFAJUSTESALIDA);

        //Fase 4: traslada las variables en la topologia local del controlador al mundo real
        TAngulo angulo = pBichoAnfitrion.GetAngulo();
        // The local point and facing become a world position and facing using the host's position,
        // sector and angle.
        UtilVehiculos.UTV_Local2Mundo(vectorDeSalida, anguloDeSalida, pBichoAnfitrion.m_DescPos.Posicion, pBichoAnfitrion.GetSector(), angulo, ref pDestPos, ref pDestAngSalida);
    }

    /// <summary>
    /// Exit for a polygonal host. A semiline along the rotated seat direction is intersected with
    /// the polygon's edges, and the exit is the first hit pushed outward by guest radius plus
    /// COEFAJUSTESALIDA. The point is then moved to world space. A hot-air balloon host also keeps
    /// the exit at its own height.
    /// </summary>
    private void CalcExitPoint_VolPoligonal(CBicho pBichoAnfitrion,
                                            CBicho pBichoHuesped,
                                            TPasajero pPasajero,
                                            ref TVector3 pDestPos,
                                            ref TAngulo pDestAngSalida,
                                            TAngulo pOffsetAngle)
    {
        CVolColisionCilindro VolHuesped = (CVolColisionCilindro)(pBichoHuesped.GetVolColision());
        CVolColisionPoligonal VolAnfitrion = (CVolColisionPoligonal)(pBichoAnfitrion.GetVolColision());
        TVector3 v3PuntoExterior = new TVector3();
        TVector3 v3PuntoSalDestino= new TVector3();
        TVector3 v3Resultado = new TVector3();
        TAngulo anguloDeSalida = new TAngulo();
        TVector2[] puntos;
        bool bIntersects = false;
        TVector2 v2Interseccion = new TVector2();
        uint n;
        TVector2 v2Origen;
        TVector2 v2Direcc;
        TVector2 v2Intersec = new TVector2();
        TAngulo angulo;

        //Fase 1: parte de datos iniciales que da el motorfísico
        v3PuntoSalDestino = pPasajero.pAsiento.vec3PosDentro;

        // Height is dropped because the search works in the host's x,y plane.
        v3PuntoSalDestino.z = 0.0f; //el motor fisico sorbea un poquito el punto de salida 

        //si es el centro del bicho normalizar daria un error cuando se intenta sacar la salida
        if ((v3PuntoSalDestino.x == 0) && (v3PuntoSalDestino.y == 0))
        {
            // A seat exactly at the centre is treated as (1, 0), so before rotation the exit lies
            // along the host's local x axis.
            v3PuntoSalDestino.x = 1.0f;
        }

        anguloDeSalida.SetFromVector(v3PuntoSalDestino.x, v3PuntoSalDestino.y);

        //Fase 2: rota el punto de salida en función del angulo de desplazamiento
        v3PuntoExterior.x = v3PuntoSalDestino.x * pOffsetAngle.Cos() - v3PuntoSalDestino.y * pOffsetAngle.Sin();
        v3PuntoExterior.y = v3PuntoSalDestino.x * pOffsetAngle.Sin() + v3PuntoSalDestino.y * pOffsetAngle.Cos();

        anguloDeSalida.SetSuma(anguloDeSalida, pOffsetAngle);

        //Fase 3: traza una línea entre el punto de salida y el exterior del poligono donde
        //se producirá la colisión (matemática elemental hallar interseccion recta con segmento)
        TVector2 v2ImpulsoDeSalida = new TVector2(v3PuntoExterior.x, v3PuntoExterior.y); //referencia al imspulso de salida del objeto

        //se amplifica para que la bola completa salga por fuera
        GlobalMembers.NormalizeVector(ref v3PuntoExterior);
        // The outward push has length guest radius + 0.5 in the rotated direction; with guest
        // radius 0.5 it is 1.0 long. The unscaled direction was already copied into
        // v2ImpulsoDeSalida for the intersection.
        GlobalMembers.ScaleVector(ref v3PuntoExterior, v3PuntoExterior, VolHuesped.GetRadio() + COEFAJUSTESALIDA);

        // Polygon points are in the host's local space, the same frame as the seat position.
        puntos = VolAnfitrion.GetPuntos();

        bIntersects = false;
        v2Interseccion = TVector2.Zero;
        // The loop stops at the first edge hit. If no edge is hit, v3PuntoSalDestino keeps the
        // unrotated seat position with z at 0.
        for (n = 0; (!bIntersects) && (n < VolAnfitrion.GetNumPuntos()); n++)
        {
            v2Origen = puntos[n];
            // Edge n runs from point n to point n+1, and the last edge closes the polygon back to
            // point 0.
            v2Direcc = (n == VolAnfitrion.GetNumPuntos() - 1) ? puntos[0] : puntos[n + 1];

            // v2Interseccion is always the zero vector at this call.
            bIntersects = UtilGeometry.GEOM_CalculateSegmentSemilineIntersection(v2Origen, v2Direcc, v2Interseccion, v2ImpulsoDeSalida, ref v2Intersec);

            if (bIntersects)
            {
                // Example: direction (1, 0) hitting an edge at (2, 0) sets the base to (2, 0).
                // Adding the 1.0-long push from above gives a local exit at (3, 0).
                GlobalMembers.SetVector(ref v3PuntoSalDestino, v2Intersec.x, v2Intersec.y, 0.0f);
            }
        }

        //Fase 4: Nos inventamos un punto de salida que no es tan central como el original, el que se halla
        //sumando v3PuntoSalDestino + v3PuntoExterior
        GlobalMembers.AddVector(ref v3Resultado, v3PuntoSalDestino, v3PuntoExterior);

        //Fase 5: Al igual que con lo poligonos convexos se traslada el punto de salida al mundo para obtener los 
        //datos finales
        angulo = pBichoAnfitrion.GetAngulo();
        UtilVehiculos.UTV_Local2Mundo(v3Resultado, anguloDeSalida, pBichoAnfitrion.m_DescPos.Posicion, pBichoAnfitrion.GetSector(), angulo, ref pDestPos, ref pDestAngSalida);

        // For a hot-air balloon host the world height is forced to the host's own z.
        if (pBichoAnfitrion.GetTipoBicho() == TipoBicho.TPB_GLOBOAEROSTATICO)
        {
          pDestPos.z = pBichoAnfitrion.m_DescPos.Posicion.z;
        }
    }

    //Devuelve TRUE si todo fue bien, FALSE en caso contrario
    private bool FillZIfLegal(CBicho pBichoAnfitrion, CBicho pBichoHuesped, ref TVector3 pPos, ref TSector ppDestSector, CBicho.TEstadoFisico EstadoFisico, TTipoMovilidad Movilidad)
    {
        // Sets the exit height and sector for a point already placed in x,y, and says whether the
        // owner may land there. The point is first lifted to the top of the host's volume to find
        // the 3D sector. That sector is written to ppDestSector even when the result is false.
        bool devolver = false;
        float Saltillo;

        pPos.z = pBichoAnfitrion.m_DescPos.Posicion.z + pBichoAnfitrion.GetVolColision().GetAltura();

        ppDestSector = pBichoAnfitrion.GetSector().GetMapa().FindSector3D(pPos);

        // The sector must be legal for the mobility, and the motor must accept the point for the
        // target physical state.
        if ((ppDestSector != null) &&
            (PathTests.TEST_EsLegal(Movilidad, ppDestSector, null, false, false)) &&
            (m_pOwner.GetMotor().PuntoCorrectoParaEstadoFisico(EstadoFisico, pPos, ppDestSector)))
        {
            TDescriptorMovilidad DescMov = TDescriptorMovilidad.GetDescriptorMovilidad(Movilidad);
            float fZPuntoEnMapa = ppDestSector.GetAltura(pPos.x, pPos.y);

            // Jump measured from the host's base to the ground under the point. Example: host z 10
            // and ground 9.2 give −0.8, which passes if fMaxSaltoBajada is at least 0.8.
            Saltillo = fZPuntoEnMapa - pBichoAnfitrion.m_DescPos.Posicion.z;

            //En función del signo del salto se comprueba la altura máxima de salto
            //de bajada o de subida
            if (Saltillo >= 0.0f)
            {                
                devolver = (Saltillo <= DescMov.fMaxSaltoSubida);
            }
            else
            {
                // For a hot-air balloon host the drop limit is the drop itself, so any downward
                // jump passes.
                devolver = ((math.abs(Saltillo) <= ((pBichoAnfitrion.GetTipoBicho() != TipoBicho.TPB_GLOBOAEROSTATICO) ? DescMov.fMaxSaltoBajada : math.abs(Saltillo))));
            }

            //Caso particular de aeronaves y globos, que pueden posarse como cualquier otro bicho en suelo siempre y
            //cuando se les permita saltar como a cualesquiera otros.
            if((devolver && pBichoAnfitrion.GetTipoBicho() != TipoBicho.TPB_GLOBOAEROSTATICO) || (pBichoAnfitrion.GetTipoBicho() == TipoBicho.TPB_ASIENTO))
            {
              // The point snaps to the ground when the jump passed and the host is not a balloon,
              // or whenever the host is a seat; a seat returns true even past the jump limits. A
              // balloon that passed keeps the point at the top of its volume.
              pPos.z = fZPuntoEnMapa;
              devolver = true;
            }
        }

        return (devolver);
    }

    //Devuelve TRUE si esta dentro de los rangos permitidos de salto arriba o abajo, FALSE en caso contrario
    private bool EsVarAlturaLegal(TTipoMovilidad Movilidad, TVector3 pSrcPos, TVector3 pDestPos)
    {
        // Checks the height change from pSrcPos to pDestPos against the mobility's limits. A drop
        // is compared with fMaxSaltoBajada; a rise or no change with fMaxSaltoSubida. Example:
        // going from z 5 to z 6.5 is a rise of 1.5, allowed when fMaxSaltoSubida is at least 1.5.
        bool devolver = false;
  
        float Saltillo = pDestPos.z - pSrcPos.z;
        float Salto;
        TDescriptorMovilidad DescMov;

        Salto = math.abs(Saltillo);

        DescMov = TDescriptorMovilidad.GetDescriptorMovilidad(Movilidad);

        //En función del signo del salto se comprueba la altura máxima de salto
        //de bajada o de subida
          if (Saltillo < 0)
          {
              devolver = (Salto <= DescMov.fMaxSaltoBajada);
          }
          else 
          {
            devolver = (Salto <= DescMov.fMaxSaltoSubida);
          }

        return devolver;
    }

    /// <summary>
    /// Returns the bookkeeping to the outside state, with no owner, passenger or pending parent.
    /// Init and a reading Serialise call it before setting fields again, so it must run before the
    /// owner is stored.
    /// </summary>
    private void BorraVars()
    {
        m_pOwner                           = null;
        m_pPasajero                        = null;
        m_nState                           = TEstado.HST_FUERA;
        m_uFlagListasAntiguo               = 0;
        m_uFlagListasExcepcionFuera        = 0;
        m_bEsConductor                     = false;
        m_bEsperandoASalirDeVehiculo       = false;
        m_bListasOriginalesPuestas         = false;
        m_aAnguloTrasSalir                 = TAngulo.c_ZeroAng;
        m_bPonerElAnguloAlSalir            = false;
        m_bInicialmenteDentro              = false;
        m_v3PosAlEntrar                    = TVector3.Zero;
        m_aAnguloAlEntrar                  = TAngulo.c_ZeroAng;
        m_pMiPadre                         = null;
    }

    private void LiberaVars()
    {
    }

    private void SetSonductorFlag(bool bConduciendo)
    {
        m_bEsConductor = bConduciendo;
    }

    //Si la función devuelve error, es posible que el animus de sacar el punto de control
    //siga en vigor
    //Solo se usa en la salida
    private bool Salir_ConAnimacion(TPasajero pPasajero, bool bUsaAnimacionDeSalirSiTiene = true)
    {
        // Exit for a passenger whose cabin has an exit animation. For types other than standing or
        // crouching, the cabin's exit point is tried for the standing state, then the crouching
        // one; if neither fits, a direct exit limited to those two states is tried. Otherwise, or
        // when that fails, the cabin's point for the requested state is tried, and only for
        // standing or crouching exits does a full direct exit follow. Animated exits call Sacar
        // and leave the rest to AvisaFinSaliendo.
        bool devolver;
        bool bPuntoBuscado = false;
        CHabitaculo pChildEnElQueEstoy;
        TSector pDestSec = null;
        TVector3 Dest = new TVector3();
        CBicho.TEstadoFisico EstFisico;
        TTipoMovilidad Movilidad;
        CBicho.TEstadoFisico[] aTablaEstadosFisicos = new CBicho.TEstadoFisico[2];  //pasados por requisitos
        TTipoMovilidad[] aTablaMovilidad = new TTipoMovilidad[2];                   //pasados por requisitos
        bool bUsarSalidaPrioritaria = false;
        bool bPuntoPrioritarioBuscado = false;
        TSector pSectorEncontrado = null;
        TVector3 v3Position = new TVector3();

        devolver = false;

        // Requires the owner to be inside a host that has a cabin.
        pChildEnElQueEstoy = m_pOwner.GetBichoHabitaculoEnElQueEsta().GetHabitaculo();

        // Standing and crouching exits go straight to the requested state. Any other type also
        // records the standing and crouching table entries as priority alternatives.
        switch (m_enmTipoSalida)
        {
            case TTipoSalida.TS_AGACHADO:
            case TTipoSalida.TS_DEPIE:
            {
                EstFisico = m_enmEstadoFisicoSalida;
                Movilidad = m_enmMovilidadSalida;

                bUsarSalidaPrioritaria = false;
                break;
            }
            default:
            {
                EstFisico = m_enmEstadoFisicoSalida;
                Movilidad = m_enmMovilidadSalida;

                aTablaEstadosFisicos[0] = TEntradaTipoSalida.s_aTablaTiposDisparo[(int)TTipoSalida.TS_DEPIE].EstadoFisicoSalida;
                aTablaMovilidad[0] = TEntradaTipoSalida.s_aTablaTiposDisparo[(int)TTipoSalida.TS_DEPIE].Movilidad;
                aTablaEstadosFisicos[1] = TEntradaTipoSalida.s_aTablaTiposDisparo[(int)TTipoSalida.TS_AGACHADO].EstadoFisicoSalida;
                aTablaMovilidad[1] = TEntradaTipoSalida.s_aTablaTiposDisparo[(int)TTipoSalida.TS_AGACHADO].Movilidad;

                bUsarSalidaPrioritaria = true;
                break;
            }
        }

        if(bUsarSalidaPrioritaria)
        {
        for (uint n = 0; (!devolver) && (n < 2); n++)
        {
            m_enmEstadoFisicoSalida = aTablaEstadosFisicos[n];
            m_enmMovilidadSalida    = aTablaMovilidad[n];
            pChildEnElQueEstoy.GetInfoSalida(pPasajero, (uint)m_enmEstadoFisicoSalida, ref bPuntoPrioritarioBuscado, ref v3Position, ref pSectorEncontrado);

            // A cabin point counts only if the cabin found one, the height change from the owner's
            // position is within the mobility limits, and the motor accepts the point for that
            // state.
            devolver = ((bPuntoPrioritarioBuscado) && 
                      (EsVarAlturaLegal(m_enmMovilidadSalida, m_pOwner.m_DescPos.Posicion, v3Position)) &&
                      (m_pOwner.GetMotor().PuntoCorrectoParaEstadoFisico(m_enmEstadoFisicoSalida, v3Position, pSectorEncontrado)));
         }
      
        // No priority point fitted. The requested state is put back and a direct exit limited to
        // the priority alternatives is tried. bPuntoPrioritarioBuscado is cleared so the animated
        // Sacar below is skipped, since that direct exit already placed the owner if it succeeded.
        if(!devolver)
        {    
            m_enmEstadoFisicoSalida = EstFisico;
            m_enmMovilidadSalida   = Movilidad;
            bPuntoPrioritarioBuscado = false;
            devolver = Salir_SinAnimacion(pPasajero, true, true);
        }

        // bPuntoPrioritarioBuscado is still true here only when the loop found a fitting point.
        // The exit state fields still hold that alternative.
        if(devolver && bPuntoPrioritarioBuscado)
        {
            // The waiting flag holds !bUsaAnimacionDeSalirSiTiene while Sacar runs, then takes
            // Sacar's result. AvisaFinSaliendo therefore finishes the exit only after a successful
            // Sacar.
            m_bEsperandoASalirDeVehiculo = (!bUsaAnimacionDeSalirSiTiene);
            devolver = pChildEnElQueEstoy.Sacar(m_pOwner, (uint)m_enmEstadoFisicoSalida, bUsaAnimacionDeSalirSiTiene);
            m_bEsperandoASalirDeVehiculo = devolver;
        }
      }

      // Reached for standing or crouching exits, or when the priority attempts failed. If a
      // priority point fitted but Sacar refused it, the state fields still hold that alternative
      // here.
      if(!devolver)
      {
         pChildEnElQueEstoy.GetInfoSalida(pPasajero, (uint)m_enmEstadoFisicoSalida, ref bPuntoBuscado, ref Dest, ref pDestSec);
         devolver = ((bPuntoBuscado) && 
                     (EsVarAlturaLegal(m_enmMovilidadSalida, m_pOwner.m_DescPos.Posicion,Dest)) &&
                     (m_pOwner.GetMotor().PuntoCorrectoParaEstadoFisico(m_enmEstadoFisicoSalida, Dest, pDestSec)));

         if(devolver)
         {
               m_bEsperandoASalirDeVehiculo = (!bUsaAnimacionDeSalirSiTiene);
               devolver = pChildEnElQueEstoy.Sacar(m_pOwner, (uint)m_enmEstadoFisicoSalida, bUsaAnimacionDeSalirSiTiene);
               m_bEsperandoASalirDeVehiculo = devolver;
         }
         else
         {
            // A full direct exit is the last resort only for standing or crouching exits; other
            // types already tried their direct exit above.
            if(!bUsarSalidaPrioritaria)
            {               
               devolver = Salir_SinAnimacion(pPasajero, true);
            }
         }
      }

        return devolver;
    }

    //Tratara de sacar primero por el punto manejo, si no siguiendo la salida de habitaculo, a ultima hora por cauculos propios
    //o fuera del habitaculo
    //Solo se usa en la salida
    private bool Salir_SinAnimacion(TPasajero pPasajero, bool bUsaSalidaPrioritaria = true, bool bSoloSalidaPrioritaria = false)
    {
        // Direct exit without animation. The cabin's configured method (default exit, control
        // point, or point outside the cabin) is tried first; if it fails, a point computed from
        // the collision volumes follows. Within each method, with bUsaSalidaPrioritaria set, types
        // other than standing or crouching try the standing state, then the crouching one. The
        // requested state follows unless bSoloSalidaPrioritaria limits the attempt to those
        // alternatives.
        bool devolver;
        CHabitaculo pChildEnElQueEstoy;
        uint i;
        CBicho.TEstadoFisico EstFisico;
        TTipoMovilidad Movilidad;
        CBicho.TEstadoFisico[] aTablaEstadosFisicos = new CBicho.TEstadoFisico[2];  //pasados por requisitos
        TTipoMovilidad[] aTablaMovilidad = new TTipoMovilidad[2];                   //pasados por requisitos
        bool bUsarSalidaPrioritaria = false;

        devolver = false;

        pChildEnElQueEstoy = (m_pOwner != null) && (m_pOwner.GetBichoHabitaculoEnElQueEsta() != null) ? m_pOwner.GetBichoHabitaculoEnElQueEsta().GetHabitaculo() : null;

        // Asking for only the priority alternatives while not allowing them leaves nothing to try,
        // so that combination returns false at once.
        if ((pPasajero != null) && (pChildEnElQueEstoy != null) && ((!bSoloSalidaPrioritaria) || (bUsaSalidaPrioritaria)))
        {
            switch (m_enmTipoSalida)
            {
                case TTipoSalida.TS_AGACHADO:
                case TTipoSalida.TS_DEPIE:
                {
                    EstFisico = m_enmEstadoFisicoSalida;
                    Movilidad = m_enmMovilidadSalida;

                    // Standing and crouching exits never use the alternatives, so with
                    // bSoloSalidaPrioritaria set they try nothing and return false.
                    bUsarSalidaPrioritaria = false;
                    break;
                }
                default:
                {
                    EstFisico = m_enmEstadoFisicoSalida;
                    Movilidad = m_enmMovilidadSalida;

                    aTablaEstadosFisicos[0] = TEntradaTipoSalida.s_aTablaTiposDisparo[(int)TTipoSalida.TS_DEPIE].EstadoFisicoSalida;
                    aTablaMovilidad[0]      = TEntradaTipoSalida.s_aTablaTiposDisparo[(int)TTipoSalida.TS_DEPIE].Movilidad;
                    aTablaEstadosFisicos[1] = TEntradaTipoSalida.s_aTablaTiposDisparo[(int)TTipoSalida.TS_AGACHADO].EstadoFisicoSalida;
                    aTablaMovilidad[1]      = TEntradaTipoSalida.s_aTablaTiposDisparo[(int)TTipoSalida.TS_AGACHADO].Movilidad;

                    bUsarSalidaPrioritaria = bUsaSalidaPrioritaria;
                    break;
                }
            }

            // Only one of the three cabin methods is used, in this order of precedence. A cabin
            // with none of them goes straight to the computed exit.
            if (pChildEnElQueEstoy.UsarSalidaDefecto())
            { 
                if(bUsarSalidaPrioritaria)
                {
                   for (i = 0; (!devolver) && (i < 2); i++)
                    {
                        m_enmEstadoFisicoSalida = aTablaEstadosFisicos[i];
                        m_enmMovilidadSalida   = aTablaMovilidad[i];

                        devolver = Salir_SinAnimacion_SalidaDefecto(pPasajero, m_enmEstadoFisicoSalida, m_enmMovilidadSalida);
                    }
                }

                // The requested state and mobility are put back after the alternatives, so the
                // next attempt and the caller see them again.
                m_enmEstadoFisicoSalida = EstFisico;
                m_enmMovilidadSalida = Movilidad;

                if (!devolver && (!bSoloSalidaPrioritaria))
                {
                    devolver = Salir_SinAnimacion_SalidaDefecto(pPasajero, m_enmEstadoFisicoSalida, m_enmMovilidadSalida);
                }
            }
            else if (pChildEnElQueEstoy.UsarSalidaPuntoManejo())
            {
                if(bUsarSalidaPrioritaria)
                {
                   for (i = 0; (!devolver) && (i < 2); i++)
                    {
                        m_enmEstadoFisicoSalida = aTablaEstadosFisicos[i];
                        m_enmMovilidadSalida = aTablaMovilidad[i];

                        devolver = Salir_SinAnimacion_PuntoManejo(pPasajero, m_enmEstadoFisicoSalida, m_enmMovilidadSalida);
                    }
                }

                m_enmEstadoFisicoSalida = EstFisico;
                m_enmMovilidadSalida = Movilidad;

                if (!devolver && (!bSoloSalidaPrioritaria))
                {
                    devolver = Salir_SinAnimacion_PuntoManejo(pPasajero, m_enmEstadoFisicoSalida, m_enmMovilidadSalida);
                }
            }
            else if (pChildEnElQueEstoy.UsarSalidaPuntoFueraHab())
            {
                if(bUsarSalidaPrioritaria)
                {
                   for (i = 0; (!devolver) && (i < 2); i++)
                    {
                        m_enmEstadoFisicoSalida = aTablaEstadosFisicos[i];
                        m_enmMovilidadSalida = aTablaMovilidad[i];

                        devolver = Salir_SinAnimacion_PuntoFueraHab(pPasajero, m_enmEstadoFisicoSalida, m_enmMovilidadSalida);
                    }
                }

                m_enmEstadoFisicoSalida = EstFisico;
                m_enmMovilidadSalida = Movilidad;

                if (!devolver && (!bSoloSalidaPrioritaria))
                {
                    devolver = Salir_SinAnimacion_PuntoFueraHab(pPasajero, m_enmEstadoFisicoSalida, m_enmMovilidadSalida);
                }
            }

            // The computed exit is the last resort, with the same order: alternatives first, then
            // the requested state.
            if (!devolver)
            {
                if(bUsarSalidaPrioritaria)
                {                
                   for (i = 0; (!devolver) && (i < 2); i++)
                   {
                      m_enmEstadoFisicoSalida = aTablaEstadosFisicos[i];
                      m_enmMovilidadSalida   = aTablaMovilidad[i];

                      devolver = Salir_SinAnimacion_SalidaCalculada(pPasajero, aTablaEstadosFisicos[i], aTablaMovilidad[i]);
                   }
                }

                m_enmEstadoFisicoSalida = EstFisico;
                m_enmMovilidadSalida = Movilidad;

                if (!devolver && (!bSoloSalidaPrioritaria))
                    {
                        devolver = Salir_SinAnimacion_SalidaCalculada(pPasajero, m_enmEstadoFisicoSalida, m_enmMovilidadSalida);
                    }
            }
        }

        return devolver;
    }

    /// <summary>
    /// Exit at the cabin's default exit point, given in the host's local space. The point is moved
    /// to world space, its sector is found from the top of the host's volume, and its height is
    /// snapped to the ground. If the sector, height change or motor check fails, the computed exit
    /// takes over. A refused Sacar gives false with no fallback.
    /// </summary>
    private bool Salir_SinAnimacion_SalidaDefecto(TPasajero pPasajero, CBicho.TEstadoFisico EstFisico, TTipoMovilidad Movilidad)
    {
        bool devolver = false;
        TVector3 DestPos = new TVector3();
        TAngulo DestAng = new TAngulo();
        TSector pDestSector;
        CBicho BichoAnfitrion = m_pOwner.GetBichoHabitaculoEnElQueEsta();
        CHabitaculo ElQueEstoy = (BichoAnfitrion != null) ? BichoAnfitrion.GetHabitaculo() : null;

        // Both enums must be below their counts; out-of-range values give false.
        if ((pPasajero != null) && (BichoAnfitrion != null) && (ElQueEstoy != null) && 
            (((int)EstFisico) < ((int)CBicho.TEstadoFisico.NUM_ESTADOS_FISICOS)) && 
            (((int)Movilidad) < ((int)TTipoMovilidad.TMOV_NUMERO_DE_MOVILIDADES)))
        {
            TAngulo Angletto = BichoAnfitrion.GetAngulo();
            UtilVehiculos.UTV_Local2Mundo(ElQueEstoy.GetpSalidaDefectoPos(),
                                          ElQueEstoy.GetpSalidaDefectoAng(),
                                          BichoAnfitrion.m_DescPos.Posicion,
                                          BichoAnfitrion.GetSector(),
                                          Angletto,
                                          ref DestPos,
                                          ref DestAng);

            //Salida por el punto prioritario CAMBIADO: ant = BichoAnfitrion.GetSector();
            DestPos.z = BichoAnfitrion.m_DescPos.Posicion.z + BichoAnfitrion.GetVolColision().GetAltura();

            // The sector lookup uses a height at the top of the host's volume; the ground height
            // is then taken from that sector.
            pDestSector = BichoAnfitrion.GetSector().GetMapa().FindSector3D(DestPos);
            if (pDestSector != null)
            {
                DestPos.z = pDestSector.GetAltura(DestPos);
            }
            if ((pDestSector != null) && 
                (EsVarAlturaLegal(Movilidad, m_pOwner.m_DescPos.Posicion, DestPos)) && 
                (m_pOwner.GetMotor().PuntoCorrectoParaEstadoFisico(EstFisico, DestPos, pDestSector)))
            {
                // Sacar runs before the owner is moved, and nothing else changes unless it
                // succeeds.
                if (ElQueEstoy.Sacar(m_pOwner, (uint)EstFisico, false))
                {
                    m_pPasajero = null;

                    SetSonductorFlag(false);

                    // Lists are restored unless SetListasOriginales already did so while the owner
                    // was inside.
                    if (!m_bListasOriginalesPuestas)
                    {
                        Globals.g_pMundo.MeteBichoEnListas(m_pOwner, m_uFlagListasAntiguo, true);
                    }

                    // A facing set by SalirConAngulo overrides the computed one and is used only
                    // once.
                    if (m_bPonerElAnguloAlSalir)
                    {
                        DestAng.CopyFrom(m_aAnguloTrasSalir);
                        m_bPonerElAnguloAlSalir = false;
                    }

                    PonEnPosFinal(DestPos, pDestSector, DestAng, EstFisico);
                    devolver = true; 

                    m_nState = TEstado.HST_FUERA;
                }
            }
            else
            {
                devolver = Salir_SinAnimacion_SalidaCalculada(pPasajero, EstFisico, Movilidad);
            }
        }

        return (devolver); 
    }

    /// <summary>
    /// Chooses the control-point exit. A host whose control point is a complex lift uses the lift's
    /// access point. Any other host, including one with no control point, replays the entry pose.
    /// </summary>
    private bool Salir_SinAnimacion_PuntoManejo(TPasajero pPasajero, CBicho.TEstadoFisico EstFisico, TTipoMovilidad Movilidad)
    {
        bool devolver = false;
        CBicho BichoAnfitrion = m_pOwner.GetBichoHabitaculoEnElQueEsta();
        CHabitaculo ElQueEstoy = (BichoAnfitrion != null) ? BichoAnfitrion.GetHabitaculo() : null;
        CPuntoManejo PuntoManejo;

        if ((pPasajero != null) && (BichoAnfitrion != null) && (ElQueEstoy != null) && 
            (((int)EstFisico) < ((int)CBicho.TEstadoFisico.NUM_ESTADOS_FISICOS)) && 
            (((int)Movilidad) < ((int)TTipoMovilidad.TMOV_NUMERO_DE_MOVILIDADES)))
        {
            PuntoManejo = BichoAnfitrion.GetPuntoManejo();

            if ((PuntoManejo != null) && (PuntoManejo.GetPuntoType() == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ASCENSOR))
            {
                devolver = Salir_SinAnimacion_PuntoManejo_Ascensor(pPasajero, EstFisico, Movilidad);
            }
            else
            {
                devolver = Salir_SinAnimacion_PuntoManejo_Entrada(pPasajero, EstFisico, Movilidad);
            }
        }

        return (devolver);
    }

    /// <summary>
    /// Exit at the access point of the lift stop the host is at. Requires the host's motor to be a
    /// points motor and its control point to be a complex lift. The stop index is the motor's point
    /// number rounded to nearest: floor(2.6 + 0.5) = 3, floor(2.4 + 0.5) = 2.
    /// </summary>
    private bool Salir_SinAnimacion_PuntoManejo_Ascensor(TPasajero pPasajero, CBicho.TEstadoFisico EstFisico, TTipoMovilidad Movilidad)
      {
        bool devolver = false;
        bool posible = false;
        TVector3 DestPos = new TVector3();
        TAngulo DestAng = new TAngulo();
        TSector pDestSector = null;
        TEscalaInterescenario pEscala = null;
        CBicho BichoAnfitrion = m_pOwner.GetBichoHabitaculoEnElQueEsta();
        CHabitaculo ElQueEstoy = (BichoAnfitrion != null) ? BichoAnfitrion.GetHabitaculo() : null;
        CMotorPuntos BichoMotorPuntos = (BichoAnfitrion != null)?(CMotorPuntos)BichoAnfitrion.GetMotor():null;

        if ((BichoAnfitrion != null) && (BichoAnfitrion.GetMotor().GetTipoMotor() == CMotor.TIPO_MOTOR_PUNTOS) &&
            (pPasajero != null) && (ElQueEstoy != null) && 
            (((int)EstFisico) < ((int)CBicho.TEstadoFisico.NUM_ESTADOS_FISICOS)) && 
            (((int)Movilidad) < ((int)TTipoMovilidad.TMOV_NUMERO_DE_MOVILIDADES)) &&
            (BichoAnfitrion.GetPuntoManejo() != null) && 
            (BichoAnfitrion.GetPuntoManejo().GetPuntoType() == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ASCENSOR))
        {
            uint indice = (uint)math.floor(BichoMotorPuntos.GetPuntoNum() + 0.5f);
          pEscala = BichoMotorPuntos.GetEscala(indice);
          // A stop flagged bEsDePaso gives no exit. In that case, as when the access point has no
          // sector, false is returned with no fallback.
          if(!pEscala.bEsDePaso)
            {
                DestPos = pEscala.v3PuntoAcceso;
                // The exit facing is the access facing turned by 180°.
                DestAng.SetSuma(pEscala.aAnguloAcceso, TAngulo.c_180_Ang);

                //Salida por el punto prioritario CAMBIADO: ant = BichoAnfitrion.GetSector();
                pDestSector = BichoAnfitrion.GetSector().GetMapa().FindSector3D(DestPos);
                posible = (pDestSector != null);
            }

            if (posible)
            {
                DestPos.z = pDestSector.GetAltura(DestPos);
                if ((EsVarAlturaLegal(Movilidad, m_pOwner.m_DescPos.Posicion, DestPos)) &&
                    (m_pOwner.GetMotor().PuntoCorrectoParaEstadoFisico(EstFisico, DestPos, pDestSector)))
                {
                    if (ElQueEstoy.Sacar(m_pOwner, (uint)EstFisico, false))
                    {
                        m_pPasajero = null;

                        SetSonductorFlag(false);

                        if (!m_bListasOriginalesPuestas)
                        {
                            Globals.g_pMundo.MeteBichoEnListas(m_pOwner, m_uFlagListasAntiguo, true);
                        }

                        if (m_bPonerElAnguloAlSalir)
                        {
                            DestAng.CopyFrom(m_aAnguloTrasSalir);
                            m_bPonerElAnguloAlSalir = false;
                        }

                        PonEnPosFinal(DestPos, pDestSector, DestAng, EstFisico);
                        devolver = true;

                        m_nState = TEstado.HST_FUERA;
                    }
                }
                else
                {
                    // A failed height or motor check hands over to the computed exit; a refused
                    // Sacar gives false.
                    devolver = Salir_SinAnimacion_SalidaCalculada(pPasajero, EstFisico, Movilidad);
                }
            }
        }

        return (devolver);
    }

    /// <summary>
    /// Replays the entry. The pose recorded on entry is expressed relative to the host's pose at
    /// entry, then placed again relative to the host's current pose, so the exit follows the host's
    /// movement since then. For example, if the owner entered 2 units behind a vehicle that later
    /// turned 90°, the exit is 2 units behind its new heading. There is no height or motor check
    /// and no fallback. Requires m_pPasajero and the host to be set.
    /// </summary>
    private bool Salir_SinAnimacion_PuntoManejo_Entrada(TPasajero pPasajero, CBicho.TEstadoFisico EstFisico, TTipoMovilidad Movilidad)
    {
        bool devolver = false;
        CBicho BichoAnfitrion = m_pOwner.GetBichoHabitaculoEnElQueEsta();
        CHabitaculo ElQueEstoy = (BichoAnfitrion != null) ? BichoAnfitrion.GetHabitaculo() : null;
        TVector3 Origen = new TVector3();
        TAngulo OrigenAng = new TAngulo();
        TVector3 DestinoPos = new TVector3();
        TSector pDestSector = null;
        TAngulo DestinoAng = new TAngulo();

        UtilVehiculos.UTV_Mundo2Local(m_pPasajero.DescPosEntrada.Posicion,
                                      m_pPasajero.aAnguloEntrada,
                                      m_pPasajero.DescPosEntradaHabitaculo.Posicion,
                                      m_pPasajero.DescPosEntradaHabitaculo.pSector,
                                      m_pPasajero.aAnguloEntradaHabitaculo,
                                      ref Origen,
                                      ref OrigenAng);

        UtilVehiculos.UTV_Local2Mundo(Origen,
                                      OrigenAng,
                                      BichoAnfitrion.m_DescPos.Posicion,
                                      BichoAnfitrion.GetSector(),
                                      BichoAnfitrion.GetAngulo(),
                                      ref DestinoPos,
                                      ref DestinoAng);

        // The facing is turned 180° from the one recorded on entry.
        DestinoAng.SetSuma(DestinoAng, TAngulo.c_180_Ang);

        // The sector is searched from the host's position towards the destination, starting in the
        // host's sector.
        pDestSector = BichoAnfitrion.GetSector().GetMapa().FindSectorCercano(BichoAnfitrion.m_DescPos.Posicion, DestinoPos, BichoAnfitrion.GetSector());

        // Sacar is the last condition, so it runs only when a sector was found and the inputs are
        // valid.
        if ((pPasajero != null) && (BichoAnfitrion != null) && (ElQueEstoy != null) && 
            (((int)EstFisico) < ((int)CBicho.TEstadoFisico.NUM_ESTADOS_FISICOS)) && 
            (((int)Movilidad) < ((int)TTipoMovilidad.TMOV_NUMERO_DE_MOVILIDADES)) &&
            (pDestSector != null)  && (ElQueEstoy.Sacar(m_pOwner, (uint)EstFisico, false)))
        {
            SetSonductorFlag(false);

            if (!m_bListasOriginalesPuestas)
            {
                Globals.g_pMundo.MeteBichoEnListas(m_pOwner, m_uFlagListasAntiguo, true);
            }

            if (m_bPonerElAnguloAlSalir)
            {
                DestinoAng.CopyFrom(m_aAnguloTrasSalir);
                m_bPonerElAnguloAlSalir = false;
            }
            
            PonEnPosFinal(DestinoPos, pDestSector, DestinoAng, EstFisico);

            m_pPasajero = null;

            devolver = true;

            m_nState = TEstado.HST_FUERA;
        }

        return (devolver); 
    }

    /// <summary>
    /// Exit at the seat's outside position. The seat offset is rotated by the host's angle and
    /// added to the host's position; for example, offset (1, 0) with the host at (10, 5) facing 90°
    /// gives (10, 6). The height is snapped to the ground of the sector found from the top of the
    /// host's volume. The facing is the seat's outside angle plus the host's angle.
    /// </summary>
    private bool Salir_SinAnimacion_PuntoFueraHab(TPasajero pPasajero, CBicho.TEstadoFisico EstFisico, TTipoMovilidad Movilidad)
    {
        bool devolver = false;
        TAngulo Angulo = new TAngulo();
        TAngulo DestAngSalida = new TAngulo();
        TVector3 DestPos = new TVector3();
        TSector pDestSector;
        CBicho BichoAnfitrion = m_pOwner.GetBichoHabitaculoEnElQueEsta();
        CHabitaculo ElQueEstoy = (BichoAnfitrion != null) ? BichoAnfitrion.GetHabitaculo() : null;

        if ((pPasajero != null) && (BichoAnfitrion != null) && (ElQueEstoy != null) && 
            (((int)EstFisico) < ((int)CBicho.TEstadoFisico.NUM_ESTADOS_FISICOS)) && 
            (((int)Movilidad) < ((int)TTipoMovilidad.TMOV_NUMERO_DE_MOVILIDADES)))
        {
            Angulo.Set(BichoAnfitrion.GetAngulo());

            Angulo.SinCos(out float sin2, out float cos2);

            DestPos.x = (pPasajero.pAsiento.vec3PosFuera.x * cos2) -
                        (pPasajero.pAsiento.vec3PosFuera.y * sin2) +
                        BichoAnfitrion.m_DescPos.Posicion.x;

            DestPos.y = (pPasajero.pAsiento.vec3PosFuera.x * sin2) +
                        (pPasajero.pAsiento.vec3PosFuera.y * cos2) +
                        BichoAnfitrion.m_DescPos.Posicion.y;

            DestPos.z = BichoAnfitrion.m_DescPos.Posicion.z + BichoAnfitrion.GetVolColision().GetAltura();

            pDestSector = BichoAnfitrion.GetSector().GetMapa().FindSector3D(DestPos);
            // No sector under the point gives false with no fallback. A failed height or motor
            // check uses the computed exit instead.
            if (pDestSector != null)
            {
                DestPos.z = pDestSector.GetAltura(DestPos);
                DestAngSalida.SetSuma(pPasajero.pAsiento.angAnguloFuera, Angulo);

                if ((EsVarAlturaLegal(Movilidad, m_pOwner.m_DescPos.Posicion, DestPos)) &&
                    (m_pOwner.GetMotor().PuntoCorrectoParaEstadoFisico(EstFisico, DestPos, pDestSector)))
                {
                    if (ElQueEstoy.Sacar(m_pOwner, (uint)EstFisico, false))
                    {
                        m_pPasajero = null;

                        SetSonductorFlag(false);

                        if (!m_bListasOriginalesPuestas)
                        {
                            Globals.g_pMundo.MeteBichoEnListas(m_pOwner, m_uFlagListasAntiguo, true);
                        }

                        if (m_bPonerElAnguloAlSalir)
                        {
                            DestAngSalida.CopyFrom(m_aAnguloTrasSalir);
                            m_bPonerElAnguloAlSalir = false;
                        }

                        PonEnPosFinal(DestPos, pDestSector, DestAngSalida, EstFisico);
                        devolver = true;

                        m_nState = TEstado.HST_FUERA;
                    }
                }
                else
                {
                    devolver = Salir_SinAnimacion_SalidaCalculada(pPasajero, EstFisico, Movilidad);
                }
            }
        }

      return (devolver); 
    }

    /// <summary>
    /// Exit at a point found by BuscaSalida around the host's collision volume. On success it
    /// completes the exit like the other direct paths. If Sacar refuses, it returns false and the
    /// owner stays inside.
    /// </summary>
    private bool Salir_SinAnimacion_SalidaCalculada(TPasajero pPasajero, CBicho.TEstadoFisico EstFisico, TTipoMovilidad Movilidad)
    {
        TVector3 DestPos = new TVector3();
        TAngulo DestAngSalida = new TAngulo();
        TSector pDestSector = null;
        CHabitaculo pChildEnElQueEstoy = m_pOwner.GetBichoHabitaculoEnElQueEsta().GetHabitaculo();
        bool devolver = false;

        if ((pPasajero != null) &&
            (((int)EstFisico) < ((int)CBicho.TEstadoFisico.NUM_ESTADOS_FISICOS)) &&
            (((int)Movilidad) < ((int)TTipoMovilidad.TMOV_NUMERO_DE_MOVILIDADES)) &&
            (BuscaSalida(ref DestPos, ref pDestSector, ref DestAngSalida, EstFisico, Movilidad)))
        {
            if (pChildEnElQueEstoy.Sacar(m_pOwner, (uint)EstFisico, false))
            {
                m_pPasajero = null;

                SetSonductorFlag(false);

                if (!m_bListasOriginalesPuestas)
                {
                    Globals.g_pMundo.MeteBichoEnListas(m_pOwner, m_uFlagListasAntiguo, true);
                }

                if (m_bPonerElAnguloAlSalir)
                {
                    DestAngSalida.CopyFrom(m_aAnguloTrasSalir);
                    m_bPonerElAnguloAlSalir = false;
                }

                PonEnPosFinal(DestPos, pDestSector, DestAngSalida, EstFisico);
                devolver = true;

                m_nState = TEstado.HST_FUERA;
            }
        }

        return (devolver);
    }

    //Preconditions: las de Habitaculo.Sacar
    private void PonEnPosFinal(TVector3 pPos, TSector pSector, TAngulo pAngulo, CBicho.TEstadoFisico EstadoFisico)
    {
        // Places the owner after Sacar. Nothing happens without a sector or with an out-of-range
        // state. Swimming and diving switch the motor into that mode at the point. Any other state
        // sets position, sector and facing directly, then the physical state.
        if ((pSector != null) && (((int)EstadoFisico) < ((int)CBicho.TEstadoFisico.NUM_ESTADOS_FISICOS)))
        {
            if (EstadoFisico == CBicho.TEstadoFisico.FST_NADANDO)
            {
                PonEnPosFinal_Nadando(pPos, pSector, pAngulo);
            }
            else if (EstadoFisico == CBicho.TEstadoFisico.FST_BUCEANDO)
            {
                PonEnPosFinal_Buceando(pPos, pSector, pAngulo);
            }
            else
            {
                m_pOwner.SetPos(pPos);
                m_pOwner.SetSector(pSector);
                m_pOwner.SetAngulo(pAngulo);
                m_pOwner.GetMotor().SetModoEstadoFisicoInstantaneo(EstadoFisico);
            }
        }
    }

    private void PonEnPosFinal_Nadando(TVector3 pPos, TSector pSector, TAngulo pAngulo)
    {
        // SetModoNadar takes the position by ref, so it gets a fresh vector and leaves pPos
        // untouched.
        TVector3 vectordestino = new TVector3 (pPos.x,pPos.y,pPos.z);
        m_pOwner.GetMotor().SetModoNadar(ref vectordestino, pSector.GetIndiceEscenario());
        m_pOwner.SetAngulo(pAngulo);
    }

    private void PonEnPosFinal_Buceando(TVector3 pPos, TSector pSector, TAngulo pAngulo)
    {
        m_pOwner.GetMotor().SetModoBucear(pPos, pSector.GetIndiceEscenario(), 0.0f);
        m_pOwner.SetAngulo(pAngulo);
    }

    public CBicho.TEstadoFisico GetEstadoFisicoEntrada()
    {
        return m_enmEstadoFisicoEntrada;
    }

    /// <summary>
    /// Records a host for PostInit to enter. A null host leaves any earlier one in place.
    /// </summary>
    public void Preentrada(CBicho pPadre)
    {
        if(pPadre != null)
        {
            m_pMiPadre = pPadre;
        }
    }

    /// <summary>
    /// Sets the passenger record that Entrar reads after Meter and that the exit paths use.
    /// </summary>
    public void AsociaPasajero(TPasajero pPasajero)
    {
        m_pPasajero = pPasajero;
    }
    //bPostCarga a true si se llama desde PostCarga
    //En caso de entradas con angulo, solo en estados correspondientes a animacion
    public void AvisaFinEntrando(bool bPostCarga = false)
    {
        // Called when entering finishes. Except after a reload, the physical state becomes the
        // exterior or interior cabin state, depending on whether the seat is outside; after a
        // reload the loaded state is kept. bEntrando is cleared in both cases; Salir_Interna only
        // chooses the animated exit when it is false.
        if(m_pPasajero != null)
        { 
          //Se pone el estado fisico correspondiente, tanto si es el buscado como si no se encontro la anim correspondiente la sexta y la septima
          //solo tienen sentido en posiciones interiores o retardadas

            if(!bPostCarga)
            {
                if (m_pPasajero.pAsiento.bEstaFuera)
                {
                    m_pOwner.GetMotor().SetModoEstadoFisicoInstantaneo(CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO);
                }
                else
                {
                    m_pOwner.GetMotor().SetModoEstadoFisicoInstantaneo(CBicho.TEstadoFisico.FST_ENHABITACULO);
                }
            }

          m_pPasajero.bEntrando = false;
        }
    }

    public void AvisaFinSaliendo()
    {
        TAngulo AngleSalida = new TAngulo();

        // Only finishes an exit that Salir_ConAnimacion started with a successful Sacar.
        if(m_bEsperandoASalirDeVehiculo)
        {
            // Unlike the direct exits, this restores the lists regardless of
            // m_bListasOriginalesPuestas.
            Globals.g_pMundo.MeteBichoEnListas(m_pOwner, m_uFlagListasAntiguo, true);
            m_nState = TEstado.HST_FUERA;
            m_pPasajero	= null;
            m_bEsperandoASalirDeVehiculo = false;

            SetSonductorFlag(false);

            if(m_bPonerElAnguloAlSalir)
            {
                m_bPonerElAnguloAlSalir = false;
                AngleSalida.CopyFrom(m_aAnguloTrasSalir);
            }
            else
            {
                // With no override facing, a dying exit gets a random facing from
                // m_Random.GetRandFloat(359, 0). Other exits keep the owner's current facing.
                AngleSalida.CopyFrom(m_enmTipoSalida == TTipoSalida.TS_MURIENDO ? TAngulo.MakeAnguloGrados(m_Random.GetRandFloat(359, 0)) : m_pOwner.GetAngulo());
            }
            
            // The owner is placed where it already stands, in the exit state chosen by
            // Salir_ConAnimacion.
            PonEnPosFinal(m_pOwner.m_DescPos.Posicion, m_pOwner.GetSector(), AngleSalida, m_enmEstadoFisicoSalida);
        }

        // The animation release runs whether or not an exit was pending.
        m_pOwner.Anim_QuitaSecLibre();
    }

    //Aqui la variable que pondria dentro de un TFlagsListas no merece la pena.
    //Solamente las listas unicas puesto que las globales son de momento solo paticipes.
    public void SetListasOriginales(uint uExcepciones = 0)
    {
        // Puts the owner back into its original lists while it is still inside, minus the
        // exception bits. It works once per entry, since SetListasDentroBicho clears the guard.
        if (!m_bListasOriginalesPuestas)
        {
            uint uDestino;
            m_bListasOriginalesPuestas = true;
            m_uFlagListasExcepcionFuera = uExcepciones;

            // Example: old flags 0x0D and exceptions 0x04 give ~0x04 & 0x0D = 0x09.
            uDestino = ((~m_uFlagListasExcepcionFuera) & m_uFlagListasAntiguo);

            Globals.g_pMundo.MeteBichoEnListas(m_pOwner, uDestino, true);
        }
    }

    /// <summary>
    /// Called on entry. Takes the owner out of the lists recorded in m_uFlagListasAntiguo and
    /// clears the guard for SetListasOriginales.
    /// </summary>
    public void SetListasDentroBicho()
    {
        //Principalmente se asegura que ste puesto a cero, se pone aqui porque no tiene mucho sentido
        m_bListasOriginalesPuestas = false;
        const uint MASCARALISTASHABITAC = 0x0000000D;
        // Only the bits in the mask are kept from the owner's flags; for example, flags 0x0F give
        // 0x0D.
        m_uFlagListasAntiguo = m_pOwner.GetFlagsListas() & MASCARALISTASHABITAC;
        // Exceptions from the previous SetListasOriginales stay in the set, so they are removed
        // again now and restored on exit.
        m_uFlagListasAntiguo |= m_uFlagListasExcepcionFuera;
        Globals.g_pMundo.SacaBichoDeListas(m_pOwner, m_uFlagListasAntiguo, true);
    }


    /// <summary>
    /// Common exit entry. Requires the host to have a cabin and the owner to have a passenger
    /// record in it. The owner switches to FST_SALIENDO_HABITACULO, and the target state and
    /// mobility are stored for the chosen path. On failure the previous physical state comes back
    /// and the passenger's entry sector is cleared.
    /// </summary>
    private bool Salir_Interna(CBicho.TEstadoFisico EstadoFisicoSalida, TTipoMovilidad MovilidadSalida, bool bUsaAnimacionDeSalirSiTiene)
    {
        bool devolver = false;
        // Cleared first; only a successful animated Sacar below sets it again.
        m_bEsperandoASalirDeVehiculo = false;

        if ((m_pOwner != null) && (m_pOwner.GetBichoHabitaculoEnElQueEsta() != null))
        {
            TPasajero Alguis;
            CBicho.TEstadoFisico EstFisico;
            CHabitaculo NasRam = m_pOwner.GetBichoHabitaculoEnElQueEsta().GetHabitaculo();

            Alguis = NasRam.GetPasajero(m_pOwner);
            EstFisico = m_pOwner.GetEstadoFisico();
            devolver = false;

            if (Alguis != null)
            {
                m_pOwner.GetMotor().SetModoEstadoFisicoInstantaneo(CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO);

                m_enmEstadoFisicoSalida = EstadoFisicoSalida;
                m_enmMovilidadSalida = MovilidadSalida;
                //Se aplica codigo distinto de acuerdo a si tiene o no la animación particular de salida
                if ((NasRam.TienePasajeroAnimDeSalida(Alguis, (uint)m_enmEstadoFisicoSalida)) && (!Alguis.bEntrando))//si se saca bestioleando en un ascensor no se animara    
                {
                    devolver = Salir_ConAnimacion(Alguis, bUsaAnimacionDeSalirSiTiene);
                }
                else
                {
                    devolver = Salir_SinAnimacion(Alguis);
                }

                if (!devolver)
                {
                    m_pOwner.GetMotor().SetModoEstadoFisicoInstantaneo(EstFisico);
                    Alguis.DescPosEntrada.pSector = null;
                }
                else
                {
                    m_pOwner.GetMotor().BorraAnguloAcumuladoGiroEnExtHab();
                }
            }
        }

        return (devolver);
    }

    private void GestionaPostProceso()
    {
    }
}
