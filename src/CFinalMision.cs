
/// <summary>
/// Tracks how a mission ends and decides which end-of-mission or informative message the game
/// shows. Init clears all state and reads the configuration: escape vehicle, special-objective
/// flags, escape zone, target tokens and VIP list. AntesPrimerRun then turns those tokens into live
/// units, and any failed lookup switches the tracker off. Each Run recomputes the situation flags,
/// picks at most one message through a priority cascade, and passes it through SetMsg, which
/// applies the once-only, priority and delay rules before VisualizarMsg hands it to the game.
/// Serialise saves and loads all of this state, and PostCargaBichos restores the unit pointers
/// after a load.
/// </summary>
public class CFinalMision : ISavRWSerialise
{
    private const int MIN_INTERVALO_PARA_VIS_PREMATURO = 25;
    /// <summary>
    /// Matches the 13 entries of TMensaje.st_aMensajes and the size of m_aMensajes and
    /// m_paMsgAcumulados.
    /// </summary>
    private const uint CANT_MENSAJES = 13;

    /// <summary>
    /// Set by Init and cleared by End, and End only releases the arrays while it is true, so a
    /// second End is a no-op.
    /// </summary>
    private bool m_bOk;
    private bool m_bHayVehiculoHuida;
    private bool m_bObjetivosCumplidos;
    /// <summary>
    /// The pending-message slot holds at most one message, with its priority, its remaining
    /// countdown in Run ticks, and its index into m_aMensajes rather than its EMsgFM value.
    /// </summary>
    private bool m_bHayMsgRetardado;
    private int m_iPrioridadMsgRetardado;
    private int m_iTiempoMsgRetardado;
    private int m_nZonaHuida;
    private uint m_uMsgRetardado;
    private uint m_uFlagObjetivosParciales;
    private uint m_uCantBichosVip;
    private uint m_uCantTargets;
    private uint m_uCantTargetsDestruidos;
    /// <summary>
    /// m_paMsgAcumulados holds table indices of required messages that lost out to another message;
    /// the count goes back to 0 whenever VisualizarMsg runs, and the capacity is set to 13 in
    /// BorraVars.
    /// </summary>
    private uint m_uCantMsgAcumulados;
    private uint m_uTamArrayMsgAcumulados;
    /// <summary>
    /// uint.MaxValue means no FLAG_CONSEGUIDO was configured, and the special objectives then never
    /// block success.
    /// </summary>
    private uint m_uIdFlagOBES_Conseguidos;
    /// <summary>
    /// Number of (flag, message) pairs read from FLAGS_ABORTADOS, which is half the indexed
    /// entries.
    /// </summary>
    private uint m_uCantFlagsOBES_Abortados;
    private uint m_uIdFlagObjetivosParciales;

    /// <summary>
    /// Used only while m_bHayVehiculoHuida is true; its unit pointer is resolved from the token in
    /// AntesPrimerRun and PostCargaBichos.
    /// </summary>
    private TBichoMasToken m_VehiculoHuida;
    private CFinalMision.TBichoVip[] m_paBichosVip;
    private uint[] m_paMsgAcumulados;
    private TBichoMasToken[] m_paTargets;
    /// <summary>
    /// Only EST_NORMAL runs the end-of-mission checks; EST_NO_FUNCIONA makes Run do nothing.
    /// </summary>
    private CFinalMision.TEstado m_EstadoGeneral;
    /// <summary>
    /// Index into m_aMensajes that Run resends on every tick while the state is
    /// EST_ESPERANDO_PERMISO_FINALMISION.
    /// </summary>
    private uint m_nMsgFinalMisionEnEspera;
    private bool m_bHeAvisadoYaDeVehiculoHuidaDestruido;
    /// <summary>
    /// Set when the one-VIP-dead message is chosen, and from then on it blocks the
    /// vehicle-destroyed message in ComprobarFinMisionSinModoDemo.
    /// </summary>
    private bool m_bHeAvisadoYaDeVipMuerto;
    /// <summary>
    /// Re-armed on every tick in which the VIPs are not all at the escape place, and cleared after
    /// the objectives-forgotten warning, so that warning fires once per arrival.
    /// </summary>
    private bool m_bPuedoAvisarDeObjetivosOlvidados;
    /// <summary>
    /// This flag and the situation flags below are recomputed from scratch on every Run by
    /// EstablecerFlagsDeSituacion, so their saved values only matter until the next tick.
    /// </summary>
    private bool m_bTodosVipsMuertosOCapturados;
    private bool m_bAlgunVipMuerto;
    private bool m_bVehiculoHuidaDestruido;
    private bool m_bAlgunVipEnLugarHuida;
    private bool m_bTodosVipsEnLugarHuida;
    private bool m_bAlgunVipEnVehiculoHuida;
    private bool m_bTodosVipsEnVehiculoHuida;
    private bool m_bVehiculoHuidaEnLugarHuida;
    private bool m_bTodosVipsEnZonaHuida;
    /// <summary>
    /// True when the special objectives are done or when no success flag exists, meaning they do
    /// not hold back success.
    /// </summary>
    private bool m_bDespreocupadoDeOBES;
    private bool m_bOBES_Abortados;
    private bool m_bOBES_Conseguidos;
    private bool m_bMisionAbortada;
    /// <summary>
    /// Parallel arrays with a fixed capacity of 10: for each aborted-objective pair, the flag id
    /// and the message code shown if that flag is raised.
    /// </summary>
    private uint[] m_auIdFlagOBES_Abortados = new uint[10];
    private uint[] m_auMsgOBES_Abortados = new uint[10];
    /// <summary>
    /// Mutable per-mission copy of the static message table; ResetMensajes refills it from
    /// TMensaje.st_aMensajes.
    /// </summary>
    private CFinalMision.TMensaje[] m_aMensajes = Arrays.NewArray<CFinalMision.TMensaje>(13);

    /// <summary>
    /// m_bOk starts false, so the End call at the start of the first Init releases nothing.
    /// </summary>
    public CFinalMision()
    {
        this.m_bOk = false;
        this.m_VehiculoHuida = new TBichoMasToken();
    }

    public void Dispose() => this.End();

    /// <summary>
    /// Init always calls BorraVars first, so with Par null the state stays EST_NO_FUNCIONA and Run
    /// never does anything; it returns 0 in every case.
    /// </summary>
    public int Init(CMsb Par)
    {
        this.End();
        this.BorraVars();
        int result = 0;
        this.m_bOk = true;
        if (Par != null)
        {
            // Only the presence of the DESACTIVAR_FINMISION key matters, not its value.
            this.m_EstadoGeneral = Par.FindKey("DESACTIVAR_FINMISION") == null ? CFinalMision.TEstado.EST_NORMAL : CFinalMision.TEstado.EST_NO_FUNCIONA;
            CMsb cMsbVehiculoHuida = Par.FindKey("VEHICULOHUIDA");
            if (cMsbVehiculoHuida != null)
            {
                this.m_VehiculoHuida.szToken = cMsbVehiculoHuida.GetStr();
                this.m_bHayVehiculoHuida = true;
            }
            CMsb cMsbObjetivosEspeciales = Par.FindKey("OBJETIVOS_ESPECIALES");
            if (cMsbObjetivosEspeciales != null)
            {
                CMsb cMsbFlagsAbortados = cMsbObjetivosEspeciales.FindKey("FLAGS_ABORTADOS");
                // FLAGS_ABORTADOS is a flat list of pairs, with a flag name at each even index and
                // a message code at the next odd index; for example, 5 entries give 5 / 2 = 2
                // pairs, and the fifth entry is never read.
                if (cMsbFlagsAbortados != null && cMsbFlagsAbortados.GetNumIndexed() > 0)
                {
                    this.m_uCantFlagsOBES_Abortados = (uint)cMsbFlagsAbortados.GetNumIndexed();
                    this.m_uCantFlagsOBES_Abortados /= 2U;
                    for (uint index = 0; index < this.m_uCantFlagsOBES_Abortados; ++index)
                    {
                        string str1 = cMsbFlagsAbortados.GetByIndex((int)(index * 2U)).GetStr();
                        // The flag name becomes an id through the flag registry;
                        // EstablecerFlagsDeSituacion skips any id equal to uint.MaxValue.
                        this.m_auIdFlagOBES_Abortados[(int)index] = Globals.g_pMundo.GetIntendencia().GetFlags().GetIdByNombre(str1);
                        string str2 = cMsbFlagsAbortados.GetByIndex((int)(index * 2U + 1U)).GetStr();
                        // The code string is converted with Str2Fli and later copied into the
                        // aborted-objectives message entry by SetFliMsg.
                        uint uFli = Base.Str2Fli(str2);
                        this.m_auMsgOBES_Abortados[(int)index] = uFli;
                    }
                }
                CMsb cMsbFlagConseguido = cMsbObjetivosEspeciales.FindKey("FLAG_CONSEGUIDO");
                if (cMsbFlagConseguido != null)
                {
                    string str = cMsbFlagConseguido.GetStr();
                    this.m_uIdFlagOBES_Conseguidos = Globals.g_pMundo.GetIntendencia().GetFlags().GetIdByNombre(str);
                }
            }
            CMsb cMsbZonaHuida = Par.FindKey("ZONA_HUIDA");
            if (cMsbZonaHuida != null)
            {
                string str = cMsbZonaHuida.GetStr();
                // If ZONA_HUIDA is absent, m_nZonaHuida keeps the -1 set by BorraVars and
                // HayZonaHuida reports that no zone exists.
                this.m_nZonaHuida = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona(str, true);
            }
            CMsb cMsbObjetivos = Par.FindKey("OBJETIVOS");
            if (cMsbObjetivos != null && cMsbObjetivos.GetNumIndexed() > 0)
            {
                // Only tokens are stored here; the unit pointers stay unset until AntesPrimerRun
                // resolves them.
                this.m_uCantTargets = (uint)cMsbObjetivos.GetNumIndexed();
                this.m_paTargets = Arrays.NewArray<TBichoMasToken>(this.m_uCantTargets);
                for (uint index = 0; index < this.m_uCantTargets; ++index)
                    this.m_paTargets[(int)index].szToken = cMsbObjetivos.GetByIndex((int)index).GetStr();
            }
            CMsb cMsbBichosVip = Par.FindKey("BICHOSVIP");
            // The VIP count is 0 when BICHOSVIP is absent; the array then stays null, and every
            // loop over VIPs runs zero times.
            this.m_uCantBichosVip = cMsbBichosVip == null ? 0U : (uint)cMsbBichosVip.GetNumIndexed();
            if (this.m_uCantBichosVip > 0U)
                this.m_paBichosVip = Arrays.NewArray<CFinalMision.TBichoVip>(this.m_uCantBichosVip);
            for (uint index = 0; index < this.m_uCantBichosVip; ++index)
            {
                // TBichoVip is a class, so writes through this local change the element inside the
                // array.
                CFinalMision.TBichoVip paBichosVip = this.m_paBichosVip[(int)index];
                CMsb cMsbVip = cMsbBichosVip.GetByIndex((int)index);
                paBichosVip.Bmt.szToken = cMsbVip.FindKeyedStr("BICHO", "");
                // TIENEQUEHUIR must be exactly 1; any other value, or no value, means this VIP
                // does not count for the escape checks.
                paBichosVip.bTieneQueHuir = cMsbVip.FindKeyedInt("TIENEQUEHUIR", 0) == 1;
            }
        }
        if (result != 0)
            this.m_EstadoGeneral = CFinalMision.TEstado.EST_NO_FUNCIONA;
        this.m_bOk = true;
        return 0;
    }

    /// <summary>
    /// Drops the unit arrays and marks the object as not initialised; Init calls it before
    /// resetting.
    /// </summary>
    public void End()
    {
        if (!this.m_bOk)
            return;
        this.m_paBichosVip = null;
        this.m_paMsgAcumulados = null;
        this.m_paTargets = null;
        this.m_bOk = false;
    }

    public bool IsOk() => this.m_bOk;

    public bool EsSectorHuidaAhora(TSector pSector) => false;

    /// <summary>
    /// Counts destroyed targets by matching the unit pointer. Once the count reaches the number of
    /// targets, or while the tracker is not EST_NORMAL, further calls return at once; for example,
    /// with 3 targets, the fourth and later calls change nothing.
    /// </summary>
    public void NotificaBichoDestruido(CBicho pBicho)
    {
        if (this.m_uCantTargetsDestruidos >= this.m_uCantTargets || this.m_EstadoGeneral != CFinalMision.TEstado.EST_NORMAL)
            return;
        for (uint index = 0; index < this.m_uCantTargets; ++index)
        {
            if (pBicho == this.m_paTargets[(int)index].pb)
                ++this.m_uCantTargetsDestruidos;
        }
    }

    /// <summary>
    /// Called once per tick; the countdown below relies on that, because delays are measured in Run
    /// calls.
    /// </summary>
    public void Run()
    {
        switch (this.m_EstadoGeneral)
        {
            case CFinalMision.TEstado.EST_NORMAL:
                // The flags must be computed first, because both checks and SetMsg read them on
                // this same tick.
                this.EstablecerFlagsDeSituacion();
                if (Globals.g_pMundo.GetIntendencia().GetModoDemo().EstaCorriendoDemo())
                    this.ComprobarFinMisionEnModoDemo();
                else
                    this.ComprobarFinMisionSinModoDemo();
                // The countdown also decrements on the tick that set it. With iRetardo 100 set
                // during Run N, the value reaches 0 and the message shows in Run N+99, the 100th
                // call counting Run N.
                if (this.m_bHayMsgRetardado && --this.m_iTiempoMsgRetardado <= 0)
                {
                    this.VisualizarMsg(this.m_uMsgRetardado);
                    this.m_bHayMsgRetardado = false;
                    break;
                }
                break;
            case CFinalMision.TEstado.EST_ESPERANDO_PERMISO_FINALMISION:
                // Resends the waiting message on every tick for as long as this state lasts.
                this.VisualizarMsg(this.m_nMsgFinalMisionEnEspera);
                break;
        }
    }

    /// <summary>
    /// Resolves the vehicle, then the VIPs, then the targets, stopping at the first nonzero result,
    /// which switches the tracker to EST_NO_FUNCIONA. It must run after Init and once the units
    /// exist.
    /// </summary>
    public void AntesPrimerRun()
    {
        int resultBusqueda = 0;
        if (this.m_bHayVehiculoHuida)
            resultBusqueda = this.m_VehiculoHuida.BuscarPBicho();
        if (resultBusqueda == 0)
        {
            for (uint index = 0; index < this.m_uCantBichosVip && resultBusqueda == 0; ++index)
                resultBusqueda = this.m_paBichosVip[(int)index].Bmt.BuscarPBicho();
        }
        if (resultBusqueda == 0)
        {
            for (uint index = 0; index < this.m_uCantTargets && resultBusqueda == 0; ++index)
                resultBusqueda = this.m_paTargets[(int)index].BuscarPBicho();
        }
        if (resultBusqueda == 0)
            return;
        this.m_EstadoGeneral = CFinalMision.TEstado.EST_NO_FUNCIONA;
    }

    /// <summary>
    /// Messages requested from outside go through the same once-only, priority and delay rules as
    /// internal ones.
    /// </summary>
    public void SetMensajeDesdeFuera(EMsgFM eMsg) => this.SetMsg(eMsg);

    public bool EstaMisionAbortada() => this.m_bMisionAbortada;

    /// <summary>
    /// After units are loaded from a save, target and VIP pointers have to be looked up again from
    /// their tokens. The escape vehicle is looked up again too, when there is one.
    /// </summary>
    public void PostCargaBichos()
    {
        // Lookup results are ignored here, so a failed lookup does not change the state as it does
        // in AntesPrimerRun.
        uint index1 = 0;
        for (; index1 < this.m_uCantTargets; ++index1)
            this.m_paTargets[(int)index1].BuscarPBicho();
        uint index2 = 0;
        for (; index2 < this.m_uCantBichosVip; ++index2)
            this.m_paBichosVip[(int)index2].Bmt.BuscarPBicho();
        if (this.m_bHayVehiculoHuida)
            this.m_VehiculoHuida.BuscarPBicho();
    }

    /// <summary>
    /// One method both writes and reads: each savType call returns the value to keep. The call
    /// order is the save format, so inserting or reordering fields breaks existing saves. Unit
    /// pointers are restored afterwards by PostCargaBichos.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        this.m_bOk = _pRW.savType(this.m_bOk);
        this.m_bHayVehiculoHuida = _pRW.savType(this.m_bHayVehiculoHuida);
        this.m_bObjetivosCumplidos = _pRW.savType(this.m_bObjetivosCumplidos);
        this.m_bHayMsgRetardado = _pRW.savType(this.m_bHayMsgRetardado);
        this.m_iPrioridadMsgRetardado = _pRW.savType(this.m_iPrioridadMsgRetardado);
        this.m_iTiempoMsgRetardado = _pRW.savType(this.m_iTiempoMsgRetardado);
        this.m_nZonaHuida = _pRW.savType(this.m_nZonaHuida);
        this.m_uMsgRetardado = _pRW.savType(this.m_uMsgRetardado);
        this.m_uFlagObjetivosParciales = _pRW.savType(this.m_uFlagObjetivosParciales);
        this.m_uCantBichosVip = _pRW.savType(this.m_uCantBichosVip);
        this.m_uCantTargets = _pRW.savType(this.m_uCantTargets);
        this.m_uCantTargetsDestruidos = _pRW.savType(this.m_uCantTargetsDestruidos);
        this.m_uCantMsgAcumulados = _pRW.savType(this.m_uCantMsgAcumulados);
        this.m_uTamArrayMsgAcumulados = _pRW.savType(this.m_uTamArrayMsgAcumulados);
        this.m_uIdFlagOBES_Conseguidos = _pRW.savType(this.m_uIdFlagOBES_Conseguidos);
        // Both 10-entry arrays are stored whole, and the count of pairs actually used follows
        // them.
        this.m_auIdFlagOBES_Abortados = _pRW.savStandardSerialise(this.m_auIdFlagOBES_Abortados);
        this.m_auMsgOBES_Abortados = _pRW.savStandardSerialise(this.m_auMsgOBES_Abortados);
        this.m_uCantFlagsOBES_Abortados = _pRW.savType(this.m_uCantFlagsOBES_Abortados);
        this.m_uIdFlagObjetivosParciales = _pRW.savType(this.m_uIdFlagObjetivosParciales);
        // The state is stored as one byte.
        this.m_EstadoGeneral = (CFinalMision.TEstado)_pRW.savType((byte)this.m_EstadoGeneral);
        this.m_nMsgFinalMisionEnEspera = _pRW.savType(this.m_nMsgFinalMisionEnEspera);
        this.m_bHeAvisadoYaDeVehiculoHuidaDestruido = _pRW.savType(this.m_bHeAvisadoYaDeVehiculoHuidaDestruido);
        this.m_bHeAvisadoYaDeVipMuerto = _pRW.savType(this.m_bHeAvisadoYaDeVipMuerto);
        this.m_bPuedoAvisarDeObjetivosOlvidados = _pRW.savType(this.m_bPuedoAvisarDeObjetivosOlvidados);
        this.m_bTodosVipsMuertosOCapturados = _pRW.savType(this.m_bTodosVipsMuertosOCapturados);
        this.m_bAlgunVipMuerto = _pRW.savType(this.m_bAlgunVipMuerto);
        this.m_bVehiculoHuidaDestruido = _pRW.savType(this.m_bVehiculoHuidaDestruido);
        this.m_bAlgunVipEnLugarHuida = _pRW.savType(this.m_bAlgunVipEnLugarHuida);
        this.m_bTodosVipsEnLugarHuida = _pRW.savType(this.m_bTodosVipsEnLugarHuida);
        this.m_bAlgunVipEnVehiculoHuida = _pRW.savType(this.m_bAlgunVipEnVehiculoHuida);
        this.m_bTodosVipsEnVehiculoHuida = _pRW.savType(this.m_bTodosVipsEnVehiculoHuida);
        this.m_bVehiculoHuidaEnLugarHuida = _pRW.savType(this.m_bVehiculoHuidaEnLugarHuida);
        this.m_bTodosVipsEnZonaHuida = _pRW.savType(this.m_bTodosVipsEnZonaHuida);
        this.m_bDespreocupadoDeOBES = _pRW.savType(this.m_bDespreocupadoDeOBES);
        this.m_bOBES_Abortados = _pRW.savType(this.m_bOBES_Abortados);
        this.m_bOBES_Conseguidos = _pRW.savType(this.m_bOBES_Conseguidos);
        this.m_bMisionAbortada = _pRW.savType(this.m_bMisionAbortada);
        this.m_paTargets = _pRW.savSerialiseArray<TBichoMasToken>(this.m_paTargets);
        this.m_paBichosVip = _pRW.savSerialiseArray<CFinalMision.TBichoVip>(this.m_paBichosVip);
        this.m_paMsgAcumulados = _pRW.savStandardSerialise(this.m_paMsgAcumulados);
        // The message table is saved with bYaVisualizado, so once-only messages stay suppressed
        // after loading.
        this.m_aMensajes = _pRW.savSerialiseArray<CFinalMision.TMensaje>(this.m_aMensajes);
        this.m_VehiculoHuida.Serialise(_pRW);
        return 0;
    }

    /// <summary>
    /// In demo mode, success is declared only once the demo reports it has finished.
    /// </summary>
    private void ComprobarFinMisionEnModoDemo()
    {
        if (!Globals.g_pMundo.GetIntendencia().GetModoDemo().EstaDemoTerminada())
            return;
        this.SetMsg(EMsgFM.MFM_MISION_CONSEGUIDA);
    }

    /// <summary>
    /// A cascade in which the first matching branch wins, because msgElegido blocks every later
    /// branch. The aborted-objectives message is always sent when its flag holds. With no VIPs,
    /// msgElegido is forced true, so no VIP-based branch, including mission success, can be chosen
    /// here.
    /// </summary>
    private void ComprobarFinMisionSinModoDemo()
    {
        bool msgElegido = false;
        if (this.m_bOBES_Abortados)
        {
            this.SetMsg(EMsgFM.MFM_OBJETIVOS_ESPECIALES_ABORTADOS);
            msgElegido = true;
        }
        if (this.m_uCantBichosVip == 0U)
            msgElegido = true;
        // All VIPs dead or captured is checked before a single dead VIP, so the broader failure
        // takes precedence.
        if (!msgElegido && this.m_bTodosVipsMuertosOCapturados)
        {
            this.SetMsg(EMsgFM.MFM_TODOS_VIPS_MUERTOS);
            msgElegido = true;
        }
        if (!msgElegido && this.m_bAlgunVipMuerto)
        {
            this.SetMsg(EMsgFM.MFM_UN_VIP_MUERTO);
            msgElegido = true;
            this.m_bHeAvisadoYaDeVipMuerto = true;
        }
        // The vehicle-destroyed warning is skipped once the one-VIP-dead message has been chosen.
        if (!msgElegido && this.m_bVehiculoHuidaDestruido && (!this.m_bHeAvisadoYaDeVehiculoHuidaDestruido && !this.m_bHeAvisadoYaDeVipMuerto))
        {
            this.SetMsg(EMsgFM.MFM_VEHICULO_HUIDA_DESTRUIDO_CONTINUA);
            msgElegido = true;
        }
        // Success requires every fleeing VIP at the escape place, every target destroyed and the
        // special objectives done or absent. When a demo is configured, the demo starts instead,
        // and its end is caught later by ComprobarFinMisionEnModoDemo.
        if (!msgElegido && this.m_bTodosVipsEnLugarHuida && this.m_bObjetivosCumplidos && this.m_bDespreocupadoDeOBES)
        {
            CModoDemo modoDemo = Globals.g_pMundo.GetIntendencia().GetModoDemo();
            if (modoDemo.HayModoDemo())
                modoDemo.IniciarDemo();
            else
                this.SetMsg(EMsgFM.MFM_MISION_CONSEGUIDA);
            msgElegido = true;
        }
        // Fires once per arrival, because m_bPuedoAvisarDeObjetivosOlvidados is cleared here and
        // re-armed only after the VIPs leave the escape place.
        if (!msgElegido && this.m_bTodosVipsEnLugarHuida && !this.m_bObjetivosCumplidos && this.m_bPuedoAvisarDeObjetivosOlvidados)
        {
            this.SetMsg(EMsgFM.MFM_HUIDA_PERO_OBJETIVOS_NO_CONSEGUIDOS);
            msgElegido = true;
            this.m_bPuedoAvisarDeObjetivosOlvidados = false;
        }
        // The VIPs are in the zone and the targets are done, but with an escape vehicle they only
        // count as at the escape place inside it.
        if (!msgElegido && this.m_bTodosVipsEnZonaHuida && (this.m_bObjetivosCumplidos && this.m_bHayVehiculoHuida) && !this.m_bTodosVipsEnLugarHuida)
        {
            msgElegido = true;
            this.SetMsg(EMsgFM.MFM_TODO_CONSEGUIDO_PERO_VEHICULO_OLVIDADO);
        }
        // Some, but not all, fleeing VIPs are at the escape place while everything else is done.
        if (!msgElegido && this.m_bAlgunVipEnLugarHuida && this.m_bObjetivosCumplidos && (!this.m_bTodosVipsEnLugarHuida && this.m_bDespreocupadoDeOBES))
        {
            msgElegido = true;
            this.SetMsg(EMsgFM.MFM_TODO_CONSEGUIDO_PERO_VIPS_OLVIDADOS);
        }
        // Runs even when a branch above was chosen, so the objectives-forgotten warning is
        // re-armed on every tick away from the escape place.
        if (this.m_bTodosVipsEnLugarHuida)
            return;
        this.m_bPuedoAvisarDeObjetivosOlvidados = true;
    }

    /// <summary>
    /// A once-only message already seen is dropped, but bYaVisualizado is set either way. If a
    /// message is pending and the new one has strictly higher priority, the pending one is
    /// released: it is shown now when both delays exceed 25, and otherwise offered to accumulation.
    /// A new message of lower or equal priority is offered to accumulation instead. For example, a
    /// pending message with 60 ticks left, replaced by one with iRetardo 100, is shown at once;
    /// with 20 ticks left it would be offered to accumulation.
    /// </summary>
    private void SetMsg(EMsgFM eMsg)
    {
        uint eMsg1 = this.GetNMsgByEnum(eMsg);
        bool mostrar = true;
        if (this.m_aMensajes[(int)eMsg1].bSoloUnaVez && this.m_aMensajes[(int)eMsg1].bYaVisualizado)
            mostrar = false;
        this.m_aMensajes[(int)eMsg1].bYaVisualizado = true;
        if (mostrar && this.m_bHayMsgRetardado)
        {
            // Priority is compared through the enum's numeric values, so the order of
            // EPrioridadMFM decides which message wins.
            if ((int)this.m_aMensajes[(int)eMsg1].Prioridad > this.m_iPrioridadMsgRetardado)
            {
                this.m_bHayMsgRetardado = false;
                if (this.m_iTiempoMsgRetardado > 25 && this.m_aMensajes[(int)eMsg1].iRetardo > 25)
                    this.VisualizarMsg(this.m_uMsgRetardado);
                else
                    this.SugerirAcumularMsg(this.m_uMsgRetardado);
            }
            else
            {
                mostrar = false;
                this.SugerirAcumularMsg(eMsg1);
            }
        }
        if (!mostrar)
            return;
        // A message with iRetardo 0, such as MFM_MISION_CONSEGUIDA, is shown immediately; any
        // other message takes the single pending slot.
        if (this.m_aMensajes[(int)eMsg1].iRetardo > 0)
        {
            this.m_bHayMsgRetardado = true;
            this.m_iPrioridadMsgRetardado = (int)this.m_aMensajes[(int)eMsg1].Prioridad;
            this.m_iTiempoMsgRetardado = this.m_aMensajes[(int)eMsg1].iRetardo;
            this.m_uMsgRetardado = eMsg1;
        }
        else
            this.VisualizarMsg(eMsg1);
    }

    /// <summary>
    /// Scans every entry, and the last match wins; a value not in the table yields index 0.
    /// </summary>
    private uint GetNMsgByEnum(EMsgFM eMsg)
    {
        uint nMsgByEnum = 0;
        for (uint index = 0; index < 13U; ++index)
        {
            if (this.m_aMensajes[(int)index].Msg == eMsg)
                nMsgByEnum = index;
        }
        return nMsgByEnum;
    }

    /// <summary>
    /// Clears the accumulated list on each call. A pending all-VIPs-dead message whose condition no
    /// longer holds is not sent, and its bYaVisualizado is cleared so it can trigger again; every
    /// other message is routed to the game by its Tipo.
    /// </summary>
    private void VisualizarMsg(uint nMsg)
    {
        this.m_uCantMsgAcumulados = 0U;
        bool desmarcar = false;
        if (this.m_aMensajes[(int)nMsg].Msg == EMsgFM.MFM_TODOS_VIPS_MUERTOS && !this.m_bTodosVipsMuertosOCapturados)
            desmarcar = true;
        if (desmarcar)
        {
            this.m_aMensajes[(int)nMsg].bYaVisualizado = false;
        }
        else
        {
            switch (this.m_aMensajes[(int)nMsg].Tipo)
            {
                case ETipoMFM.MISION_FINALIZADA:
                case ETipoMFM.MISION_CONSEGUIDA:
                    CScore score = Globals.g_pMundo.GetIntendencia().GetScore();
                    // Without a score object, no completion notice is sent.
                    if (score == null)
                        break;
                    Globals.g_pJuego.AvisoIntendencia_MisionCompleta(this.m_aMensajes[(int)nMsg].GetString(), (int)score.GetPuntuacionGeneral(), (int)score.GetPuntuacionTiempoEmpleado(), (int)score.GetPuntuacionObjetivosSecundariosConseguidos(), (int)score.GetPuntuacionDanoRecibido(), (int)score.GetPuntuacionEnemigosNeutralizados(), (int)score.GetPuntuacionEnemigosSinDisparar(), (int)score.GetPuntuacionEnemigosSinMatar(), (int)score.GetPuntuacionVecesVisto(), (int)score.GetPuntuacionEscenariosVisitados());
                    break;
                case ETipoMFM.MISION_ABORTADA:
                    Globals.g_pJuego.AvisoIntendencia_MisionFracasada(this.m_aMensajes[(int)nMsg].GetString());
                    break;
                case ETipoMFM.CONTINUAR:
                    Globals.g_pJuego.AvisoIntendencia_Informativo(this.m_aMensajes[(int)nMsg].GetString());
                    break;
            }
        }
    }

    /// <summary>
    /// Recomputes every situation flag from the current units and flags; Run calls it before the
    /// checks on each tick.
    /// </summary>
    private void EstablecerFlagsDeSituacion()
    {
        // Starts true and is cleared by any VIP that is neither dead nor captured; with zero VIPs
        // it stays true.
        this.m_bTodosVipsMuertosOCapturados = true;
        this.m_bAlgunVipMuerto = false;
        for (uint index = 0; index < this.m_uCantBichosVip; ++index)
        {
            if (this.m_paBichosVip[(int)index].Bmt.pb.EstaMuerto())
                this.m_bAlgunVipMuerto = true;
            else if (!this.m_paBichosVip[(int)index].Bmt.EstaCapturado())
                this.m_bTodosVipsMuertosOCapturados = false;
        }
        // These flags are reset on every tick so that a condition that no longer holds does not
        // persist.
        this.m_bVehiculoHuidaDestruido = false;
        this.m_bTodosVipsEnVehiculoHuida = false;
        this.m_bAlgunVipEnVehiculoHuida = false;
        this.m_bVehiculoHuidaEnLugarHuida = false;
        this.m_bTodosVipsEnLugarHuida = false;
        this.m_bAlgunVipEnLugarHuida = false;
        this.m_bOBES_Abortados = false;
        this.m_bOBES_Conseguidos = false;
        this.m_bDespreocupadoDeOBES = false;
        if (this.m_bHayVehiculoHuida)
        {
            // With a vehicle, only VIPs with bTieneQueHuir count, and they must be inside it. For
            // example, with two such VIPs and one aboard, "some" is true and "all" is false.
            this.m_bVehiculoHuidaDestruido = this.m_VehiculoHuida.pb.EstaMuerto();
            this.m_bTodosVipsEnVehiculoHuida = true;
            for (uint index = 0; index < this.m_uCantBichosVip; ++index)
            {
                if (this.m_paBichosVip[(int)index].bTieneQueHuir)
                {
                    if (this.m_paBichosVip[(int)index].Bmt.EstaEnVehiculo(this.m_VehiculoHuida.pb))
                        this.m_bAlgunVipEnVehiculoHuida = true;
                    else
                        this.m_bTodosVipsEnVehiculoHuida = false;
                }
            }
            // With no escape zone configured, the vehicle counts as at the escape place wherever
            // it is.
            if (this.m_VehiculoHuida.EstaEnZonaIntendencia((uint)this.m_nZonaHuida) || !this.HayZonaHuida())
                this.m_bVehiculoHuidaEnLugarHuida = true;
            // The VIPs' in-vehicle status counts as being at the escape place only while the
            // vehicle is intact and at that place.
            if (!this.m_bVehiculoHuidaDestruido && this.m_bVehiculoHuidaEnLugarHuida)
            {
                this.m_bTodosVipsEnLugarHuida = this.m_bTodosVipsEnVehiculoHuida;
                this.m_bAlgunVipEnLugarHuida = this.m_bAlgunVipEnVehiculoHuida;
            }
        }
        // Without a vehicle, each fleeing VIP must be in the zone itself, or anywhere when no zone
        // is configured; with no fleeing VIPs, "all" stays true.
        if (!this.m_bHayVehiculoHuida)
        {
            this.m_bTodosVipsEnLugarHuida = true;
            for (uint index = 0; index < this.m_uCantBichosVip; ++index)
            {
                if (this.m_paBichosVip[(int)index].bTieneQueHuir)
                {
                    if (this.m_paBichosVip[(int)index].Bmt.EstaEnZonaIntendencia((uint)this.m_nZonaHuida) || !this.HayZonaHuida())
                        this.m_bAlgunVipEnLugarHuida = true;
                    else
                        this.m_bTodosVipsEnLugarHuida = false;
                }
            }
        }
        // Zone presence alone, ignoring the vehicle; ComprobarFinMisionSinModoDemo uses it to
        // detect a forgotten vehicle.
        this.m_bTodosVipsEnZonaHuida = true;
        for (uint index = 0; index < this.m_uCantBichosVip; ++index)
        {
            if (this.m_paBichosVip[(int)index].bTieneQueHuir && !this.m_paBichosVip[(int)index].Bmt.EstaEnZonaIntendencia((uint)this.m_nZonaHuida))
                this.m_bTodosVipsEnZonaHuida = false;
        }
        // Stops at the first raised flag. Each checked pair writes its message code into the
        // aborted entry, so that entry ends up holding the code of the raised pair; for example,
        // with pair A clear and pair B raised, A's code is written, then B's, and the loop ends.
        for (uint index = 0; index < this.m_uCantFlagsOBES_Abortados && !this.m_bOBES_Abortados; ++index)
        {
            if (this.m_auIdFlagOBES_Abortados[(int)index] != uint.MaxValue)
            {
                this.m_bOBES_Abortados = Globals.g_pMundo.GetIntendencia().GetFlags().IsTrue(this.m_auIdFlagOBES_Abortados[(int)index]);
                this.SetFliMsg(EMsgFM.MFM_OBJETIVOS_ESPECIALES_ABORTADOS, this.m_auMsgOBES_Abortados[(int)index]);
            }
        }
        if (this.m_uIdFlagOBES_Conseguidos != uint.MaxValue)
            this.m_bOBES_Conseguidos = Globals.g_pMundo.GetIntendencia().GetFlags().IsTrue(this.m_uIdFlagOBES_Conseguidos);
        // With no success flag configured, the special objectives do not block success.
        this.m_bDespreocupadoDeOBES = this.m_bOBES_Conseguidos || this.m_uIdFlagOBES_Conseguidos == uint.MaxValue;
        // With no targets configured, 0 equals 0, so the objectives count as done.
        this.m_bObjetivosCumplidos = this.m_uCantTargetsDestruidos != this.m_uCantTargets ? false : true;
        // At difficulty level 0, VIP deaths are ignored both for the messages and for marking the
        // mission aborted.
        if (Dificultad.GetNivelDificultadActual() == 0U)
            this.m_bAlgunVipMuerto = false;
        if (this.m_bAlgunVipMuerto || this.m_bOBES_Abortados)
            this.m_bMisionAbortada = true;
        else
            this.m_bMisionAbortada = false;
    }

    /// <summary>
    /// Only required messages are kept, each at most once, appended in the order they arrive.
    /// </summary>
    private void SugerirAcumularMsg(uint nMsg)
    {
        bool acumular = true;
        if (!this.m_aMensajes[(int)nMsg].bImprescindible)
            acumular = false;
        for (uint index = 0; index < this.m_uCantMsgAcumulados; ++index)
        {
            if ((int)this.m_paMsgAcumulados[(int)index] == (int)nMsg)
                acumular = false;
        }
        if (!acumular)
            return;
        this.m_paMsgAcumulados[(int)this.m_uCantMsgAcumulados] = nMsg;
        ++this.m_uCantMsgAcumulados;
    }

    /// <summary>
    /// Replaces the message code of that entry, which GetString then uses to fetch its text.
    /// </summary>
    private void SetFliMsg(EMsgFM eMsg, uint uFli) => this.m_aMensajes[(int)this.GetNMsgByEnum(eMsg)].uFli = uFli;

    /// <summary>
    /// Restores the defaults: the tracker is off until Init reads the config, -1 means no escape
    /// zone, and uint.MaxValue means no success flag.
    /// </summary>
    private void BorraVars()
    {
        this.m_nMsgFinalMisionEnEspera = 0U;
        this.m_EstadoGeneral = CFinalMision.TEstado.EST_NO_FUNCIONA;
        this.m_bHayVehiculoHuida = false;
        this.m_bHayMsgRetardado = false;
        this.m_bPuedoAvisarDeObjetivosOlvidados = true;
        this.m_bHeAvisadoYaDeVehiculoHuidaDestruido = false;
        this.m_bHeAvisadoYaDeVipMuerto = false;
        this.m_bObjetivosCumplidos = false;
        this.m_bMisionAbortada = false;
        this.m_uMsgRetardado = 0U;
        this.m_iPrioridadMsgRetardado = 0;
        this.m_iTiempoMsgRetardado = 0;
        this.m_uCantBichosVip = 0U;
        this.m_uCantTargets = 0U;
        this.m_uCantTargetsDestruidos = 0U;
        this.m_uCantMsgAcumulados = 0U;
        this.m_uCantFlagsOBES_Abortados = 0U;
        this.m_nZonaHuida = -1;
        this.m_uIdFlagOBES_Conseguidos = uint.MaxValue;
        this.m_uTamArrayMsgAcumulados = 13U;
        this.m_paBichosVip = null;
        this.m_paTargets = null;
        // The capacity equals the 13 messages, and SugerirAcumularMsg never stores the same index
        // twice.
        this.m_paMsgAcumulados = new uint[(int)this.m_uTamArrayMsgAcumulados];
        this.m_VehiculoHuida.Init();
        this.ResetMensajes();
    }

    /// <summary>
    /// Copies the static defaults into each entry and clears every bYaVisualizado.
    /// </summary>
    private void ResetMensajes()
    {
        for (uint nPos = 0; nPos < 13U; ++nPos)
            this.m_aMensajes[(int)nPos].Reset((int)nPos);
    }

    private bool HayZonaHuida() => this.m_nZonaHuida != -1;

    private enum TEstado
    {
        EST_NORMAL,
        EST_NO_FUNCIONA,
        EST_ESPERANDO_PERMISO_FINALMISION,
    }

    private enum AnonymousEnum2
    {
        MAX_CANT_FLAGS_OBES = 10,
    }

    /// <summary>
    /// Links a VIP's unit token to whether it must reach the escape place.
    /// </summary>
    private class TBichoVip : ISavRWSerialise
    {
        public bool bTieneQueHuir;

        public int Serialise(ISavRW _pRW)
        {
            this.Bmt.Serialise(_pRW);
            this.bTieneQueHuir = _pRW.savType(this.bTieneQueHuir);
            return 0;
        }

        public TBichoMasToken Bmt = new TBichoMasToken();
    }

    /// <summary>
    /// One entry per message: its fixed settings come from st_aMensajes, and bYaVisualizado tracks
    /// whether it has been triggered.
    /// </summary>
    private class TMensaje : ISavRWSerialise
    {
        /// <summary>
        /// The order of the entries is the index space used by GetNMsgByEnum, m_uMsgRetardado and
        /// m_paMsgAcumulados, and those indices are saved, so reordering changes what saved indices
        /// mean.
        /// </summary>
        public static st_Mensaje[] st_aMensajes = new st_Mensaje[13]
        {
            new st_Mensaje()
            {
                Msg = EMsgFM.MFM_HUIDA_PERO_OBJETIVOS_NO_CONSEGUIDOS,
                uFli = Base.STR2FLI('I', 'T', '0', '0'),
                Prioridad = EPrioridadMFM.BAJA,
                Tipo = ETipoMFM.CONTINUAR,
                iRetardo = 0,
                bImprescindible = false,
                bSoloUnaVez = false,
                bBuscarEnStrLocal = false
            },
            new st_Mensaje()
            {
                Msg = EMsgFM.MFM_TODO_CONSEGUIDO_PERO_VIPS_OLVIDADOS,
                uFli = Base.STR2FLI('I', 'T', '0', '1'),
                Prioridad = EPrioridadMFM.BAJA,
                Tipo = ETipoMFM.CONTINUAR,
                iRetardo = 150,
                bImprescindible = false,
                bSoloUnaVez = true,
                bBuscarEnStrLocal = false
            },
            new st_Mensaje()
            {
                Msg = EMsgFM.MFM_TODO_CONSEGUIDO_PERO_VEHICULO_OLVIDADO,
                uFli = Base.STR2FLI('I', 'T', '0', '4'),
                Prioridad = EPrioridadMFM.BAJA,
                Tipo = ETipoMFM.CONTINUAR,
                iRetardo = 100,
                bImprescindible = false,
                bSoloUnaVez = true,
                bBuscarEnStrLocal = false
            },
            new st_Mensaje()
            {
                Msg = EMsgFM.MFM_VEHICULO_HUIDA_DESTRUIDO_CONTINUA,
                uFli = Base.STR2FLI('I', 'T', '0', '6'),
                Prioridad = EPrioridadMFM.MEDIA,
                Tipo = ETipoMFM.CONTINUAR,
                iRetardo = 100,
                bImprescindible = true,
                bSoloUnaVez = true,
                bBuscarEnStrLocal = false
            },
            new st_Mensaje()
            {
                Msg = EMsgFM.MFM_UN_VIP_MUERTO,
                uFli = Base.STR2FLI('I', 'T', '0', '2'),
                Prioridad = EPrioridadMFM.ALTA,
                Tipo = ETipoMFM.CONTINUAR,
                iRetardo = 100,
                bImprescindible = false,
                bSoloUnaVez = true,
                bBuscarEnStrLocal = false
            },
            new st_Mensaje()
            {
                Msg = EMsgFM.MFM_TODO_CONSEGUIDO_PERO_ALGUN_MUERTO,
                uFli = Base.STR2FLI('I', 'T', '0', '5'),
                Prioridad = EPrioridadMFM.MAXIMA_A,
                Tipo = ETipoMFM.MISION_ABORTADA,
                iRetardo = 0,
                bImprescindible = false,
                bSoloUnaVez = true,
                bBuscarEnStrLocal = false
            },
            new st_Mensaje()
            {
                Msg = EMsgFM.MFM_MISION_CONSEGUIDA,
                uFli = Base.STR2FLI('I', 'T', '0', '7'),
                Prioridad = EPrioridadMFM.MAXIMA_A,
                Tipo = ETipoMFM.MISION_CONSEGUIDA,
                iRetardo = 0,
                bImprescindible = false,
                bSoloUnaVez = true,
                bBuscarEnStrLocal = false
            },
            new st_Mensaje()
            {
                Msg = EMsgFM.MFM_VEHICULO_HUIDA_DESTRUIDO_NO_CONTINUA,
                uFli = Base.STR2FLI('I', 'T', '0', '6'),
                Prioridad = EPrioridadMFM.MAXIMA_A,
                Tipo = ETipoMFM.MISION_ABORTADA,
                iRetardo = 100,
                bImprescindible = false,
                bSoloUnaVez = true,
                bBuscarEnStrLocal = false
            },
            new st_Mensaje()
            {
                Msg = EMsgFM.MFM_OBJETIVOS_ESPECIALES_ABORTADOS,
                uFli = Base.STR2FLI('-', '-', '-', '-'),
                Prioridad = EPrioridadMFM.MAXIMA_B,
                Tipo = ETipoMFM.CONTINUAR,
                iRetardo = 100,
                bImprescindible = true,
                bSoloUnaVez = true,
                bBuscarEnStrLocal = true
            },
            new st_Mensaje()
            {
                Msg = EMsgFM.MFM_TODOS_VIPS_MUERTOS,
                uFli = Base.STR2FLI('I', 'T', '0', '3'),
                Prioridad = EPrioridadMFM.MAXIMA_C,
                Tipo = ETipoMFM.MISION_ABORTADA,
                iRetardo = 100,
                bImprescindible = true,
                bSoloUnaVez = true,
                bBuscarEnStrLocal = false
            },
            new st_Mensaje()
            {
                Msg = EMsgFM.MFM_VICTORIA,
                uFli = Base.STR2FLI('I', 'T', '0', '8'),
                Prioridad = EPrioridadMFM.MAXIMA_A,
                Tipo = ETipoMFM.MISION_FINALIZADA,
                iRetardo = 100,
                bImprescindible = true,
                bSoloUnaVez = true,
                bBuscarEnStrLocal = false
            },
            new st_Mensaje()
            {
                Msg = EMsgFM.MFM_DERROTA,
                uFli = Base.STR2FLI('I', 'T', '0', '9'),
                Prioridad = EPrioridadMFM.MAXIMA_A,
                Tipo = ETipoMFM.MISION_FINALIZADA,
                iRetardo = 100,
                bImprescindible = true,
                bSoloUnaVez = true,
                bBuscarEnStrLocal = false
            },
            new st_Mensaje()
            {
                Msg = EMsgFM.MFM_MISION_FRACASADA,
                uFli = Base.STR2FLI('I', 'T', '1', '0'),
                Prioridad = EPrioridadMFM.MAXIMA_A,
                Tipo = ETipoMFM.MISION_ABORTADA,
                iRetardo = 100,
                bImprescindible = true,
                bSoloUnaVez = true,
                bBuscarEnStrLocal = false
            }
        };
        public EMsgFM Msg;
        public uint uFli;
        public EPrioridadMFM Prioridad;
        public ETipoMFM Tipo;
        /// <summary>
        /// Delay in Run ticks before the message shows; 0 shows it immediately.
        /// </summary>
        public int iRetardo = 0;
        /// <summary>
        /// Only messages with this set can be queued by SugerirAcumularMsg.
        /// </summary>
        public bool bImprescindible;
        /// <summary>
        /// With this set, SetMsg drops the message on every trigger after the first.
        /// </summary>
        public bool bSoloUnaVez;
        /// <summary>
        /// Chooses the mission string manager instead of the global one in GetString.
        /// </summary>
        public bool bBuscarEnStrLocal;
        public bool bYaVisualizado;

        /// <summary>
        /// Fields are read and written in this fixed order, which is part of the save format.
        /// </summary>
        public int Serialise(ISavRW _pRW)
        {
            this.Msg = (EMsgFM)_pRW.savType((uint)this.Msg);
            this.uFli = _pRW.savType(this.uFli);
            this.Prioridad = (EPrioridadMFM)_pRW.savType((byte)this.Prioridad);
            this.Tipo = (ETipoMFM)_pRW.savType((byte)this.Tipo);
            this.iRetardo = _pRW.savType(this.iRetardo);
            this.bImprescindible = _pRW.savType(this.bImprescindible);
            this.bSoloUnaVez = _pRW.savType(this.bSoloUnaVez);
            this.bBuscarEnStrLocal = _pRW.savType(this.bBuscarEnStrLocal);
            this.bYaVisualizado = _pRW.savType(this.bYaVisualizado);
            return 0;
        }

        public string GetString() => !this.bBuscarEnStrLocal ? Globals.g_pGestorStrGlobal.FindString(this.uFli, false) : Globals.g_pGestorStrMision.FindString(this.uFli, false);

        /// <summary>
        /// i must be in 0..12, because it indexes the static table directly.
        /// </summary>
        public void Reset(int i)
        {
            st_Mensaje stAMensaje = CFinalMision.TMensaje.st_aMensajes[i];
            this.Msg = stAMensaje.Msg;
            this.uFli = stAMensaje.uFli;
            this.Prioridad = stAMensaje.Prioridad;
            this.Tipo = stAMensaje.Tipo;
            this.iRetardo = stAMensaje.iRetardo;
            this.bImprescindible = stAMensaje.bImprescindible;
            this.bSoloUnaVez = stAMensaje.bSoloUnaVez;
            this.bBuscarEnStrLocal = stAMensaje.bBuscarEnStrLocal;
            this.bYaVisualizado = false;
        }
    }
}
