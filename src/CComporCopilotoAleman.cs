/*
 * Drives a German co-pilot riding in a vehicle. Each Run updates the senses, and if an
 * EV_VEB_ALIADO sensing event arrives, that sighting replaces the state step with firing at the
 * target; otherwise the current state is stepped, and the watcher, shooter and movement helpers
 * are ticked afterwards. Init reads the script block and creates the helpers, and Attach binds
 * them to the creature. The first Run in ST_INICIO fetches the vehicle and either starts watching
 * or hides as a ghost until its reaction event arrives. Firing loops between facing the target and
 * shooting at it, dropping to looking around and then watching when the target is lost.
 */
using Point3 = UnityEngine.Vector3;
using System;


public class CComporCopilotoAleman : CCompor
{
    /// <summary>
    /// Top-level states. ST_INUTIL is set when base Init fails, and Run's state switch does nothing
    /// for ST_INUTIL, ST_FANTASMA or ST_MUERTO.
    /// </summary>
    private enum TEstado
    {
        ST_NULO,
        ST_VIGILANDO,
        ST_DISPARANDO,
        ST_MIRANDO_ALREDEDOR,
        ST_INICIO,
        ST_INUTIL,
        ST_FANTASMA,
        ST_MUERTO
    }
    /// <summary>
    /// Sub-states used only while in ST_DISPARANDO: face the target first, then shoot at it.
    /// </summary>
    private enum TSubEstado
    {
        SST_NULO,
        SST_DIS_ENCARANDO,
        SST_DIS_DISPARANDO
    }
    private TEstado m_Estado;
    private TSubEstado m_SubEstado;
    /// <summary>
    /// When true, Run_Inicio puts the co-pilot in ST_FANTASMA with sight and hearing off instead of
    /// starting to watch.
    /// </summary>
    private bool m_bEmpiezaFantasma;
    /// <summary>
    /// Event code that wakes a ghost co-pilot; 0 means no event, and Run_Inicio then registers
    /// nothing.
    /// </summary>
    private uint m_uEventoReaccion;
    /// <summary>
    /// Animation name from ANIMACION; Attach uses it to find or create the weapon.
    /// </summary>
    private string m_szAniInicial;

    /// <summary>
    /// Vehicle whose cabin holds the co-pilot, fetched on the first Run in ST_INICIO; the ghost
    /// exit and the death state change its flags.
    /// </summary>
    private CBicho m_pVehiculo;
    private CGestorMovimiento m_pGMov;
    private CVigilador m_pVigilador;
    private CGestorDisparador m_pDisparador;
    private CASSentidos m_pSentidos;
    /// <summary>
    /// Own copy of the target being engaged, filled from the sensing event when firing starts.
    /// </summary>
    private CTargetVisto m_TargetVisto = new CTargetVisto();

    public CComporCopilotoAleman()
    {
        m_bOk = false;
    }

    public override int Init(CMsb pMsb)
    {
        // Clears references before base Init so a re-init starts from empty fields.
        BorraVars();

        int iSts = base.Init(pMsb);
        if (iSts == 0)
        {
            m_bEmpiezaFantasma = pMsb.FindKeyedBool("EMPIEZA_FANTASMA", false);
            m_uEventoReaccion = 0;
            string szNumFli = pMsb.FindKeyedStr("EVENTO_REACCION", "");
            // Only a four-character code is converted; any other length leaves the reaction event
            // at 0.
            if (szNumFli.Length != 0 && (szNumFli.Length == 4))
            {
                m_uEventoReaccion = Base.Str2Fli(szNumFli);
            }
            m_bOk = true;

            m_pVigilador = new CVigilador();
            m_pVigilador.Init(null);
            m_pSentidos = new CASSentidos();
            m_pSentidos.Init();
        }

        // The shooter, movement manager and start animation are set up whatever base Init
        // returned.
        m_pDisparador = new CGestorDisparador();
        CMsb pMsbDis = pMsb.FindKey("DISPARADOR");
        m_pDisparador.Init(pMsbDis);
        CMsb pMsbGMov = pMsb.FindKey("GESTOR_MOVIMIENTO");
        m_pGMov = new CGestorMovimiento();
        m_pGMov.Init(pMsbGMov);
        m_szAniInicial = pMsb.FindKeyedStr("ANIMACION", "");
        // A failed base Init leaves the component in ST_INUTIL, and the status is returned
        // unchanged to the caller.
        if (iSts == 0)
        {
            m_Estado = TEstado.ST_INICIO;
        }
        else
        {
            m_Estado = TEstado.ST_INUTIL;
        }


        return iSts;
    }
    public override void End()
    {
        if (m_bOk == true)
        {
            LiberaVars();
            m_bOk = false;
        }
    }
    public override void Run()
    {
        // Senses are updated first so the check below sees this frame's events.
        m_pSentidos.Run();

        // A sensing event that starts firing takes the place of this frame's state step.
        if (!SucedeAlgoEnVigilancia())
        {
            switch (m_Estado)
            {
                case TEstado.ST_INUTIL: break;
                case TEstado.ST_FANTASMA: break;
                case TEstado.ST_MUERTO: break;
                case TEstado.ST_VIGILANDO: Run_Vigilando(); break;
                case TEstado.ST_DISPARANDO: Run_Disparando(); break;
                case TEstado.ST_MIRANDO_ALREDEDOR: Run_MirandoAlrededor(); break;
                case TEstado.ST_INICIO: Run_Inicio(); break;
            }
        }

        // The helpers are ticked after the state logic on every Run, whatever state it ended in.
        m_pVigilador.Run(1);
        m_pDisparador.Run();
        m_pGMov.Run();
    }
    public override void RecibeMensaje(int iMensaje, System.Object objParam)
    {
        MsgTypeContainer Param = objParam as MsgTypeContainer;
        TMensaje iMsg = (TMensaje)iMensaje;
        switch (iMsg)
        {
            case TMensaje.MSG_ERES_IMPACTADO:
                {
                    // Ghost and dead co-pilots ignore hits.
                    if ((m_Estado != TEstado.ST_FANTASMA) && (m_Estado != TEstado.ST_MUERTO))
                    {
                        TMsgImpacto pMsgImp = (TMsgImpacto)objParam;
                        if (pMsgImp != null)
                        {
                            CImpacto.TTipoDano TipoDano = pMsgImp.pImpacto.GetInfo().TipoDano;
                            switch (TipoDano)
                            {
                                case CImpacto.TTipoDano.TD_ENERGIA:
                                    {
                                        // Energy damage subtracts iDano from life: with 30 life, a
                                        // hit of 40 leaves -10 and the co-pilot dies, while a hit
                                        // of 20 leaves 10 and the state is kept.
                                        m_pBicho.SetVidaActual(m_pBicho.GetVidaActual() - pMsgImp.pImpacto.GetInfo().iDano);
                                        if (m_pBicho.GetVidaActual() <= 0)
                                        {
                                            PonEnEstado_Muerto();
                                        }
                                    }
                                    break;
                                // Single-hit and instant-death damage kill whatever life remains;
                                // other damage types change nothing.
                                case CImpacto.TTipoDano.TD_UN_IMPACTO:
                                case CImpacto.TTipoDano.TD_MUERTE_INSTANTANEA:
                                    PonEnEstado_Muerto();
                                    break;
                            }
                        }
                    }
                }
                break;
            case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA:
                break;
            case TMensaje.MSG_TRIGGER:
                {
                    // Only a ghost wakes, and only for its own reaction event; leaving ST_FANTASMA
                    // restores senses and the vehicle flags.
                    if ((m_Estado == TEstado.ST_FANTASMA) && (Param.m_uint == m_uEventoReaccion))
                    {
                        PonEnEstado_Vigilando();
                    }
                }
                break;
        }
    }
    public override int Attach(CBicho pBicho)
    {
        m_pBicho = pBicho;

        // With the virtual-weapon setting the weapon type is read from the animation; otherwise a
        // weapon is created in the inventory and the shooter gets TPB_NULL.
        if (Globals.g_pParametrosGlobales.GetArmaVirtual())
        {
            TipoBicho TipoArmaEnAni = ArmaInventario.GetTipoBichoArmaDelAni(m_pBicho, m_szAniInicial);
            m_pDisparador.Attach(pBicho, m_szAniInicial, TipoArmaEnAni);
        }
        else
        {
            bool bJ_0 = false;
            ArmaInventario.CreaArmaEnInventarioDelAni(m_pBicho, m_szAniInicial, ref bJ_0);
            m_pDisparador.Attach(pBicho, m_szAniInicial, TipoBicho.TPB_NULL);
        }
        m_pSentidos.Attach(pBicho);
        m_pGMov.Attach(pBicho);
        m_pVigilador.Attach(pBicho);
        // miSav makes this same link again after loading.
        m_pVigilador.LigaGestorMovimiento(m_pGMov);
        return 0;
    }
    public override void Detach()
    {
        m_pSentidos.Detach();
        m_pVigilador.Detach();
        m_pDisparador.Detach();
        m_pBicho = null;
    }

    /// <summary>
    /// Resets references to null and the animation to empty; called by Init and before reading a
    /// save.
    /// </summary>
    public void BorraVars()
    {
        m_pBicho = null;
        m_pVehiculo = null;
        m_pVigilador = null;
        m_pSentidos = null;
        m_pDisparador = null;
        m_szAniInicial = "";
    }
    public void LiberaVars()
    {
        m_pSentidos = null;
        m_pVigilador = null;
        m_pGMov = null;
        m_pDisparador = null;
    }
    /// <summary>
    /// On reading, fields are cleared first and then filled in the same sequence used for writing:
    /// states as bytes, settings, vehicle pointer, target, then helper instances. That sequence is
    /// the save format.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        // Component data is only saved or loaded when the base reports OK.
        if (this.IsOk())
        {
            m_Estado = (TEstado)_pRW.savType((Byte)m_Estado);
            m_SubEstado = (TSubEstado)_pRW.savType((Byte)m_SubEstado);
            m_bEmpiezaFantasma = _pRW.savType(m_bEmpiezaFantasma);
            m_uEventoReaccion = _pRW.savType(m_uEventoReaccion);
            m_szAniInicial = _pRW.savStandardSerialise(m_szAniInicial);
            m_pVehiculo = _pRW.savPtr(m_pVehiculo);
            m_TargetVisto.Serialise(_pRW);
            miSav(_pRW);
        }
        return 0;
    }
    private void Run_Inicio()
    {
        // The vehicle is fetched here, on the first Run, rather than in Attach.
        m_pVehiculo = m_pBicho.GetBichoHabitaculoEnElQueEsta();
        m_pVigilador.Attach(m_pBicho);
        // Adds allies and allied cabins to the set of things the co-pilot can see.
        m_pBicho.GetVista().GetFlagsAQuienVeo().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO);
        m_pBicho.GetVista().GetFlagsAQuienVeo().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);

        // A ghost turns off sight and hearing and registers the creature for its reaction event,
        // which later arrives as MSG_TRIGGER and wakes it.
        if (m_bEmpiezaFantasma)
        {
            m_pBicho.GetVista().PermiteVista(false);
            m_pBicho.GetOido().PermiteOido(false);

            m_Estado = TEstado.ST_FANTASMA;
            if (m_uEventoReaccion != 0)
            {
                CReceptorMensajes pRecep = m_pBicho;
                Globals.g_pMundo.GetIntendencia().Registra(m_uEventoReaccion, pRecep);
            }
        }
        else
        {
            PonEnEstado_Vigilando();
        }
    }

    /// <summary>
    /// Undoes the setup of the state being left; only ST_FANTASMA has any, restoring senses and
    /// marking the vehicle as a shootable German tank with the German notebook dot. Every
    /// PonEnEstado_ method calls this before changing m_Estado.
    /// </summary>
    private void AlSalirDelEstado()
    {
        TEstado iEstadoActual = m_Estado;
        switch (iEstadoActual)
        {
            case TEstado.ST_FANTASMA:
                {
                    m_pVehiculo.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
                    m_pBicho.GetVista().PermiteVista(true);
                    m_pBicho.GetOido().PermiteOido(true);
                    m_pVehiculo.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_DISPARABLE);
                    m_pVehiculo.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_TANKE_ALEMAN);
                }
                break;
        }
    }

    private static int Run_Vigilando_nTimer = 0;
    private void Run_Vigilando()
    {
        Run_Vigilando_nTimer++;
        if (Run_Vigilando_nTimer == 50)
        {
            CBicho pPureba = m_pVehiculo;
            pPureba.RecibeMensaje((int)TMensaje.MSG_ROMPE_VIDRIO_SIN_PUPA, null);
        }
        if (Run_Vigilando_nTimer == 100)
        {
            CBicho pPureba = m_pVehiculo;
            pPureba.RecibeMensaje((int)TMensaje.MSG_RECIBE_PUPA, null);
            Run_Vigilando_nTimer = 0;
        }
    }

    private void PonEnEstado_Vigilando()
    {
        AlSalirDelEstado();

        m_Estado = TEstado.ST_VIGILANDO;
        m_pVigilador.Escanear();
    }
    /// <summary>
    /// Run_MirandoAlrededor returns to watching once the watcher reports done or failed.
    /// </summary>
    private void PonEnEstado_MirandoAlrededor()
    {
        AlSalirDelEstado();

        m_Estado = TEstado.ST_MIRANDO_ALREDEDOR;
        m_pVigilador.MirarAlrededor();
    }
    private void Run_MirandoAlrededor()
    {
        CVigilador.TEstadoPublico iEstado = m_pVigilador.GetEstadoPublico();
        switch (iEstado)
        {
            case CVigilador.TEstadoPublico.STP_EJECUTANDO: break;
            case CVigilador.TEstadoPublico.STP_CUMPLIDO:
            case CVigilador.TEstadoPublico.STP_FALLADO:
                {
                    PonEnEstado_Vigilando();
                }
                break;
        }
    }

    /// <summary>
    /// Copies the target so later sensing results don't change the remembered one, then starts by
    /// facing it.
    /// </summary>
    private void PonEnEstado_Disparando(CTargetVisto TargetVisto)
    {
        AlSalirDelEstado();

        m_Estado = TEstado.ST_DISPARANDO;
        m_TargetVisto.CopyFrom(TargetVisto);
        PonEnSubEstado_Disparando_Encarando();
    }
    /// <summary>
    /// The watcher is only told to focus when the target's position passes PosicionValidaFijaVista;
    /// otherwise it is left as it was.
    /// </summary>
    private void PonEnSubEstado_Disparando_Encarando()
    {
        m_SubEstado = TSubEstado.SST_DIS_ENCARANDO;
        if (PosicionValidaFijaVista(m_TargetVisto.GetDescPos()))
        {
            m_pVigilador.FijaVistaEnTarget(m_TargetVisto, (uint)CVigilador.TOperacionAlFijar.OF_ENF_ENFOCAR);
        }
    }
    private void PonEnSubEstado_Disparando_Disparando()
    {
        m_SubEstado = TSubEstado.SST_DIS_DISPARANDO;
        m_pDisparador.DisparoATarget(m_TargetVisto);
    }
    private void Run_Disparando()
    {
        switch (m_SubEstado)
        {
            case TSubEstado.SST_DIS_ENCARANDO: SubRun_Disparando_Encarando(); break;
            case TSubEstado.SST_DIS_DISPARANDO: SubRun_Disparando_Disparando(); break;
        }
    }


    /// <summary>
    /// Success and failure of facing both lead to a visibility check: a target still seen is
    /// refreshed and fired at, a lost one sends the co-pilot to look around.
    /// </summary>
    private void SubRun_Disparando_Encarando()
    {
        CVigilador.TEstadoPublico iEstado = m_pVigilador.GetEstadoPublico();
        switch (iEstado)
        {
            case CVigilador.TEstadoPublico.STP_EJECUTANDO: break;
            case CVigilador.TEstadoPublico.STP_CUMPLIDO:
            case CVigilador.TEstadoPublico.STP_FALLADO:
                {
                    if (m_pVigilador.VeoTargetAhora(m_TargetVisto))
                    {
                        m_TargetVisto.Actualiza();
                        PonEnSubEstado_Disparando_Disparando();
                    }
                    else
                    {
                        PonEnEstado_MirandoAlrededor();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// After each shot, finished or failed, the co-pilot faces the target again, so face-then-shoot
    /// repeats until the target is lost.
    /// </summary>
    private void SubRun_Disparando_Disparando()
    {
        CGestorDisparador.TEstado iEstado = m_pDisparador.GetEstado();
        switch (iEstado)
        {
            case CGestorDisparador.TEstado.ST_EJECUTANDO: break;
            case CGestorDisparador.TEstado.ST_CUMPLIDO:
            case CGestorDisparador.TEstado.ST_FALLADO:
                {
                    PonEnSubEstado_Disparando_Encarando();
                }
                break;
        }
    }

    /// <summary>
    /// Death sets the creature's dead flag, removes the vehicle's shootable and German-tank flags,
    /// and turns off sight and hearing.
    /// </summary>
    private void PonEnEstado_Muerto()
    {
        AlSalirDelEstado();

        m_Estado = TEstado.ST_MUERTO;
        m_pBicho.PonFlagMuerto();
        m_pVehiculo.GetFlagsCursor().Clear(CBicho.TFlagsCursor.FL_CUR_DISPARABLE);
        m_pVehiculo.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_TANKE_ALEMAN);
        m_pBicho.GetVista().DesactivaVista();
        m_pBicho.GetOido().PermiteOido(false);
    }

    /// <summary>
    /// True when the position has a sector and either the co-pilot is not looking through a window
    /// and shares its scenario, or it is looking through a window and its dummy is in that
    /// scenario. For example, looking through a window with the target in scenario 2 gives true if
    /// the dummy is in scenario 2, and false if there is no dummy.
    /// </summary>
    private bool PosicionValidaFijaVista(TDescriptorPosicion DescPos)
    {
        bool bValido = false;
        if (DescPos.pSector != null)
        {
            bool bMismoEscenario = (m_pBicho.m_nEscenario == DescPos.pSector.GetIndiceEscenario());
            bValido = (!m_pBicho.CompruebaEstaMirandoPorVentana() && bMismoEscenario);
            if (!bValido && (m_pBicho.GetDummy() != null))
            {
                bool bMismoEscenarioDummy = (m_pBicho.GetDummy().GetEscenario() == DescPos.pSector.GetIndiceEscenario());
                bValido = (m_pBicho.CompruebaEstaMirandoPorVentana() && bMismoEscenarioDummy);
            }
        }
        return bValido;
    }

    /// <summary>
    /// Only EV_VEB_ALIADO starts firing; any other event is taken and ignored. The return value
    /// tells Run whether to skip the state step.
    /// </summary>
    private bool SucedeAlgoEnVigilancia()
    {
        bool bSuceso = false;
        if (m_pSentidos.TestHayEventoInteres())
        {
            CASSentidos.TSensacion Sensacion = m_pSentidos.GetEventoInteres(true);
            CASSentidos.TEvento Evento = Sensacion.Evento;
            bool bAlarmarse = false;
            switch (Evento)
            {
                case CASSentidos.TEvento.EV_VEB_ALIADO: bAlarmarse = true; break;
                default:
                    {
                    }
                    break;
            }
            if (bAlarmarse)
            {
                PonEnEstado_Disparando(Sensacion.TargetVisto);
                bSuceso = true;
            }
        }
        return bSuceso;
    }

    /// <summary>
    /// Helper instances are saved in a fixed sequence; after loading, the watcher is linked again
    /// to the restored movement manager.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {
        _pRW.savSerialiseInstance(ref m_pGMov);
        _pRW.savSerialiseInstance(ref m_pDisparador);
        _pRW.savSerialiseInstance(ref m_pVigilador);
        _pRW.savSerialiseInstance(ref m_pSentidos);
        if (_pRW.IsReading())
        {
            m_pVigilador.LigaGestorMovimiento(m_pGMov);
        }
        return 0;
    }
};
