/*
 * Gives a world object the behaviour of a telephone linked to a sibling phone, and gives another
 * object the behaviour of tongs that can be picked up. Picking up an idle phone sends its sibling
 * a ring message carrying whether the call is the right one, and the caller then waits on a
 * countdown. A ringing phone loops a ring sound and tells the configured callee to pick up partway
 * through; on pick-up it counts down the talk time, playing the conversation only for a right
 * call. Each non-idle state is driven by one counter ticked in Run, and Cuelga returns the phone
 * to idle after telling the objects involved. Phones see each other's busy and ringing flags
 * through the TInfoTelefono a phone registers on its object, and tokens read in Init become object
 * references only in PostInit.
 */
using UnityEngine;

//-----------------------------------------------------------------------------------------
// TInfoTelefono
//
// Info del telefono
//-----------------------------------------------------------------------------------------

public class TInfoTelefono
{
    /// <summary>
    /// Set while this phone is placing a call or in conversation; an idle phone will not call a
    /// sibling whose flag is set, and Cuelga clears it.
    /// </summary>
    public bool bOcupado;
    /// <summary>
    /// Set when a ring message arrives and cleared on pick-up or hang-up; a caller that hangs up
    /// checks it on the sibling to decide whether to end the sibling's ring.
    /// </summary>
    public bool bSonando;
    /// <summary>
    /// The linked phone that a pick-up rings; it stays null when no sibling token is configured,
    /// and then picking up an idle phone does nothing.
    /// </summary>
    public CBicho pTelefonoHermano;
    /// <summary>
    /// Position, scenario, angles and zoom filled in Init and handed out through
    /// GetDatosPosVentanaDramatica.
    /// </summary>
    public TInfoPosDramatica InfoVentanaDramatica = new TInfoPosDramatica();

    /// <summary>
    /// Fills the caller's object from the stored data, using CopyFrom for the angles and position
    /// and plain assignment for zoom and scenario; a null argument leaves nothing to fill.
    /// </summary>
    public void GetDatosPosVentanaDramatica(TInfoPosDramatica pInfoPosDramatica)
    {
        if (pInfoPosDramatica != null)
        {
            pInfoPosDramatica.AngGiro.CopyFrom(InfoVentanaDramatica.AngGiro);
            pInfoPosDramatica.AngIncl.CopyFrom(InfoVentanaDramatica.AngIncl);
            pInfoPosDramatica.fNivelZoom = InfoVentanaDramatica.fNivelZoom;
            pInfoPosDramatica.Pos.CopyFrom(InfoVentanaDramatica.Pos);
            pInfoPosDramatica.uEscenario = InfoVentanaDramatica.uEscenario;
        }
    }

    /// <summary>
    /// The flags, sibling pointer and dramatic data go through in a fixed order that reading and
    /// writing share, so changing the order breaks old saves; always returns 0.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        bOcupado = _pRW.savType(bOcupado);
        bSonando = _pRW.savType(bSonando);
        pTelefonoHermano = _pRW.savPtr(pTelefonoHermano);
        // Ventana dramatica
        InfoVentanaDramatica.Serialise(_pRW);

        return 0;
    }
}


//-----------------------------------------------------------------------------------------
// TMsgDescolgar
//
// Se manda junto con un mensaje de que alguien ha descolgado para saber quien ha sido y
// si le tiene que mandar a coger el telefono.
//-----------------------------------------------------------------------------------------
public class TMsgDescolgar
{
    /// <summary>
    /// The object that picked up; the caller keeps it so it can be told when its wait ends.
    /// </summary>
    public CBicho pBichoQueDescuelga;
    /// <summary>
    /// True for a right call and false for a wrong one; it chooses between the _BUENA and _ERRONEA
    /// states.
    /// </summary>
    public bool bMandaBichoAPunto;
}

//-----------------------------------------------------------------------------------------
// CComporTelefono
//
// Gestiona un telefono, enlazado con su telefono hermano, al que hace sonar cuando
// alguien lo descuelga.
//-----------------------------------------------------------------------------------------
public class CComporTelefono : CCompor
{
    #region Defines
    /// <summary>
    /// Defaults, counted in Run calls, used when the config lacks the key; with all four defaults a
    /// ringing phone tells its callee to pick up on the 51st call, and a right call then lasts 100
    /// calls.
    /// </summary>
    const int TIEMPO_AL_TELEFONO_LLAMADA_BUENA_DEFECTO = 100;
    const int TIEMPO_AL_TELEFONO_LLAMADA_ERRONEA_DEFECTO = 50;
    const int TIEMPO_SONANDO_DEFECTO = 100;
    const int MOMENTO_COGER_TELEFONO_DEFECTO = 50;
    /// <summary>
    /// Streamed only when a right call is answered; a wrong call plays no conversation.
    /// </summary>
    const string CONVERSACION_TELEFONICA = "CONVTELE.WAV";
    /// <summary>
    /// Also the volume of the ring loop.
    /// </summary>
    const float VOL_CONVERSACION = 0.75f;
    #endregion

    #region Declaraciones

    //-------------------------------------------------------------------------------------
    // TEstado
    //-------------------------------------------------------------------------------------
    enum TEstado
    {
        /// <summary>
        /// ESPERANDO_ means this phone was picked up and waits while its sibling rings, SONANDO_
        /// means this phone is ringing, CON_TIO_ means the ringing phone was answered and the talk
        /// time runs; the value is saved as a byte.
        /// </summary>
        INACTIVO,
        ESPERANDO_LLAMADA_ERRONEA, 
        ESPERANDO_LLAMADA_BUENA,
        SONANDO_LLAMADA_ERRONEA,
        SONANDO_LLAMADA_BUENA,
        CON_TIO_LLAMADA_ERRONEA,
        CON_TIO_LLAMADA_BUENA,
    }
    #endregion
    #region Variables
    
    /// <summary>
    /// Destination sent to the callee when a right call ends; it stays at the cleared position when
    /// the config has no POS_A_LA_QUE_MANDAR block.
    /// </summary>
    TDescriptorPosicion m_PosALaQueMandar = new TDescriptorPosicion();

    /// <summary>
    /// Registered on the object in Attach and again after loading, so a sibling reads these same
    /// flags.
    /// </summary>
    TInfoTelefono m_InfoTelefono = new TInfoTelefono();

    TEstado m_uEstado;
    string m_szTokenHermano;
    string m_szTokenBichoAlQueLlaman;
    /// <summary>
    /// Set on every pick-up and told MSG_BICHO_TERMINA_EL_TELEFONO when a caller's wait ends;
    /// Cuelga clears it.
    /// </summary>
    CBicho m_pBichoQueMeDescuelga;
    /// <summary>
    /// The object expected to answer when this phone rings, resolved from its token in PostInit;
    /// every use checks it for null.
    /// </summary>
    CBicho m_pBichoAlQueLlaman;
    int m_iTiempoAlTelefonoLlamadaBuena;
    int m_iTiempoAlTelefonoLlamadaErronea;
    int m_iTiempoSonando;
    int m_iMomentoCogerTelefono;
    /// <summary>
    /// One countdown shared by every non-idle state; each state change reloads it and Cuelga resets
    /// it to 0.
    /// </summary>
    int m_iContadorTiempo;
    /// <summary>
    /// Event raised when a right call is placed; 0 means none.
    /// </summary>
    uint m_uEventoAlHacerLlamadaBuena;
    /// <summary>
    /// Handle of the looping ring, kept so pick-up or hang-up can stop that loop.
    /// </summary>
    uint m_uIdSonidoTelefono;

    #endregion

    #region Metodos publicos
    public CComporTelefono()
    {
    }
    //-----------------------------------------------------------------------------------------
    // Init
    //-----------------------------------------------------------------------------------------
    public override int Init(CMsb pMsb)
    {
        // Ending and clearing first means a second Init does not keep tokens, counters or links
        // from the previous config.
        End();
        int iResult = 0;
        BorraVars();
        iResult = base.Init(pMsb);
        if (iResult == Base.RET_OK)
        {
            // Only the token strings are kept here; they become references in PostInit, after the
            // objects they name exist.
            m_szTokenHermano = pMsb.FindKeyedStr("TOKEN_HERMANO");
            m_szTokenBichoAlQueLlaman = pMsb.FindKeyedStr("TOKEN_BICHO_AL_QUE_LLAMAN");

            // Ventana dramatica
            CMsb pMsbPosDramatica;
            // The dramatic data is read only when CON_VENTANA_DRAMATICA is true and a
            // POS_DRAMATICA block exists; otherwise it keeps the values cleared by BorraVars.
            if (pMsb.FindKeyedBool("CON_VENTANA_DRAMATICA"))
            {
                pMsbPosDramatica = pMsb.FindKey("POS_DRAMATICA");
                if (pMsbPosDramatica != null)
                {

                    pMsbPosDramatica.FindKeyedVector3("XYZ", ref m_InfoTelefono.InfoVentanaDramatica.Pos.Posicion);
                    string szEscenario = pMsbPosDramatica.FindKeyedStr("ESC");
                    // The scenario name becomes an id, and that scenario's map finds the 3D sector
                    // holding the position.
                    m_InfoTelefono.InfoVentanaDramatica.uEscenario = (uint)Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szEscenario);
                    m_InfoTelefono.InfoVentanaDramatica.Pos.pSector = Globals.g_pMundo.GetMundoSectores() .GetMapa(m_InfoTelefono.InfoVentanaDramatica.uEscenario).FindSector3D(m_InfoTelefono.InfoVentanaDramatica.Pos.Posicion);
                    // Ang giro
                    CMsb pMsbAngGiro = pMsb.FindKey("ANGGIRO");
                    // The angles are looked up on pMsb itself, and each keeps its cleared value
                    // when its key is absent.
                    if (pMsbAngGiro != null)
                    {
                        pMsbAngGiro.GetAngulo(ref m_InfoTelefono.InfoVentanaDramatica.AngGiro);
                    }
                    // Ang Incl
                    CMsb pMsbAngIncl = pMsb.FindKey("ANGINCL");
                    if (pMsbAngIncl != null)
                    {
                        pMsbAngIncl.GetAngulo(ref m_InfoTelefono.InfoVentanaDramatica.AngIncl);
                    }
                    m_InfoTelefono.InfoVentanaDramatica.fNivelZoom = pMsb.FindKeyedFloat("NIVELZOOM");
                }
            }

            // Same chain as above (name, scenario id, map, sector), here for the place the callee
            // is sent after a right call.
            CMsb pMsbPosALaQueMandar = pMsb.FindKey("POS_A_LA_QUE_MANDAR");
            if (pMsbPosALaQueMandar != null)
            {
                pMsbPosALaQueMandar.FindKeyedVector3("XYZ", ref m_PosALaQueMandar.Posicion);
                string szEscenario = pMsbPosALaQueMandar.FindKeyedStr("ESC");
                int iEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szEscenario);
                m_PosALaQueMandar.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iEscenario).FindSector3D(m_PosALaQueMandar.Posicion);
            }
            // Each duration falls back to its default when the key is missing.
            m_iTiempoAlTelefonoLlamadaBuena = pMsb.FindKeyedInt("TIEMPO_ENGANCHADO_LLAMADA_BUENA", TIEMPO_AL_TELEFONO_LLAMADA_BUENA_DEFECTO);
            m_iTiempoAlTelefonoLlamadaErronea = pMsb.FindKeyedInt("TIEMPO_ENGANCHADO_LLAMADA_ERRONEA", TIEMPO_AL_TELEFONO_LLAMADA_ERRONEA_DEFECTO);
            m_iTiempoSonando = pMsb.FindKeyedInt("TIEMPO_SONANDO", TIEMPO_SONANDO_DEFECTO);
            m_iMomentoCogerTelefono = pMsb.FindKeyedInt("TIEMPO_HASTA_COGER_TELEFONO", MOMENTO_COGER_TELEFONO_DEFECTO);
            string szEvento = pMsb.FindKeyedStr("EVENTO_AL_HACER_LLAMADA_BUENA");
            // An empty string leaves the event id at 0, which turns the event off.
            if (szEvento.Length > 0)
                m_uEventoAlHacerLlamadaBuena = Base.Str2Fli(szEvento);
            // When the base init succeeds, Init returns the preload result, so a failed ring
            // preload fails Init even after the config was read.
            iResult = PrimSonidos.PreloadSonido(Base.STR2FLI('R', 'I', 'N', 'G'));

        }
        return iResult;
    }
    //-----------------------------------------------------------------------------------------
    // End
    //-----------------------------------------------------------------------------------------
    public override void End()
    {
        // End does nothing unless IsOk holds, which lets Init call it first on a component that is
        // not set up yet.
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    //-----------------------------------------------------------------------------------------
    // Run
    //-----------------------------------------------------------------------------------------
    public override void Run()
    {
        // The idle state has no per-frame work here. A call on the line, right or wrong, is
        // counted down and then hung up.
        switch (m_uEstado)
        {
            case TEstado.ESPERANDO_LLAMADA_BUENA: Run_EsperandoLlamadaBuena(); break;
            case TEstado.ESPERANDO_LLAMADA_ERRONEA: Run_EsperandoLlamadaErronea(); break;
            case TEstado.SONANDO_LLAMADA_BUENA: Run_SonandoLlamadaBuena(); break;
            case TEstado.SONANDO_LLAMADA_ERRONEA: Run_SonandoLlamadaErronea(); break;
            case TEstado.CON_TIO_LLAMADA_ERRONEA: Run_ConTio(); break;
            case TEstado.CON_TIO_LLAMADA_BUENA: Run_ConTio(); break;
        }
    }
    //-----------------------------------------------------------------------------------------
    // PostInit
    //-----------------------------------------------------------------------------------------
    public override void PostInit()
    {
        // An empty token, the BorraVars value, leaves the reference null: without a sibling
        // nothing rings, without a callee nobody is told to answer or leave.
        if (m_szTokenHermano.Length > 0)
        {
            m_InfoTelefono.pTelefonoHermano = Globals.g_pMundo.GetBichoPorToken(m_szTokenHermano, true);
            Debug.Assert(m_InfoTelefono.pTelefonoHermano != null);
        }
        if (m_szTokenBichoAlQueLlaman.Length > 0)
        {
            m_pBichoAlQueLlaman = Globals.g_pMundo.GetBichoPorToken(m_szTokenBichoAlQueLlaman, true);
            Debug.Assert(m_pBichoAlQueLlaman != null);
        }

    }
    //-----------------------------------------------------------------------------------------
    // Attach
    //-----------------------------------------------------------------------------------------
    public override int Attach(CBicho pBicho)
    {
        // Registering m_InfoTelefono as the object's info is what the sibling's cast of
        // GetInfoEspecial to TInfoTelefono relies on, and FU_TELEFONO marks the phone usable until
        // a call clears it.
        int iResult = base.Attach(pBicho);
        if (iResult == Base.RET_OK)
        {
            // Indicamos que estamos en un telefono
            m_pBicho.SetTipoBicho(TipoBicho.TPB_TELEFONO, m_InfoTelefono);
            // Como máximo puede ser usable
            m_pBicho.GetFlagsUsable().Set(CBicho.TFlagsUsar.FU_TELEFONO);
        }
        return iResult;
    }
    //-----------------------------------------------------------------------------------------
    // Detach
    //-----------------------------------------------------------------------------------------
    public override void Detach()
    {
        // Only drops the object reference; the type and flag set in Attach are not undone here.
        m_pBicho = null;
    }
    //-----------------------------------------------------------------------------------------
    // BorraVars
    //-----------------------------------------------------------------------------------------
    public void BorraVars()
    {
        // Returns the phone to idle with no links, durations, counter, sound handle or event; Init
        // and loading both start from this.
        m_uEstado = TEstado.INACTIVO;
        m_InfoTelefono.pTelefonoHermano = null;
        m_szTokenHermano = "";
        m_InfoTelefono.bOcupado = false;
        m_InfoTelefono.bSonando = false;
        m_pBichoAlQueLlaman = null;
        m_pBichoQueMeDescuelga = null;
        m_PosALaQueMandar.DP_NULL();
        m_szTokenBichoAlQueLlaman = "";
        m_iTiempoAlTelefonoLlamadaBuena = 0;
        m_iTiempoAlTelefonoLlamadaErronea = 0;
        m_iTiempoSonando = 0;
        m_iMomentoCogerTelefono = 0;
        m_iContadorTiempo = 0;
        m_InfoTelefono.InfoVentanaDramatica.BorraVars();
        m_uIdSonidoTelefono = 0;
        m_uEventoAlHacerLlamadaBuena = 0;
    }
    //-----------------------------------------------------------------------------------------
    // LiberaVars
    //-----------------------------------------------------------------------------------------
    public void LiberaVars()
    {
    }
    //-----------------------------------------------------------------------------------------
    // RecibeMensaje
    //-----------------------------------------------------------------------------------------
    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        // The as-cast gives null for any other parameter type, and only the ring case reads pMsg.
        MsgTypeContainer pMsg = objParam as MsgTypeContainer;
        switch ((TMensaje)iMensaje)
        {
            // What a pick-up does depends on the current state; see GestionaMensajeDeDescolgar.
            case TMensaje.MSG_TE_DESCUELGO:
                GestionaMensajeDeDescolgar(objParam as TMsgDescolgar);
                break;
            // A hang-up from outside runs the same reset as a countdown reaching 0.
            case TMensaje.MSG_TE_CUELGO:
                Cuelga();
                break;
            case TMensaje.MSG_HAZ_RING_RING:
                {
                    // There is no state check: in any state the ring overwrites the countdown, the
                    // sound handle and the state.
                    m_InfoTelefono.bSonando = true;
                    // The bool in the container chooses the right-call or wrong-call ringing
                    // state.
                    bool bLlamadaBuena = pMsg.m_bool;
                    m_iContadorTiempo = m_iTiempoSonando;
                    // The ring loops at the object's position and scenario until pick-up or Cuelga
                    // stops it by this handle.
                    m_uIdSonidoTelefono = PrimSonidos.PlaySonidoFisicoBucladoPos(Base.STR2FLI('R', 'I', 'N', 'G'), m_pBicho.GetpPos(), m_pBicho.m_nEscenario, VOL_CONVERSACION);
                    if (bLlamadaBuena)
                        m_uEstado = TEstado.SONANDO_LLAMADA_BUENA;
                    else
                        m_uEstado = TEstado.SONANDO_LLAMADA_ERRONEA;
                }
                break;
            default:
                break;
        }
    }

    public override int Serialise(ISavRW _pRW)
    {
        // Clearing before a load means anything not in the save, such as the tokens, starts empty
        // instead of keeping old values.
        if (_pRW.IsReading())
            BorraVars();

        // Ojo, el método base se debe llamar antes
        base.Serialise(_pRW);

        // The phone's own fields are saved or loaded only when IsOk holds after the base has run.
        if (IsOk())
        {
            // The state goes through a byte in both directions, so it takes one byte in the save.
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            m_pBichoQueMeDescuelga = _pRW.savPtr(m_pBichoQueMeDescuelga);
            m_pBichoAlQueLlaman = _pRW.savPtr(m_pBichoAlQueLlaman);
            m_PosALaQueMandar.Serialise(_pRW);
            m_InfoTelefono.Serialise(_pRW);
            m_iTiempoAlTelefonoLlamadaBuena = _pRW.savType(m_iTiempoAlTelefonoLlamadaBuena);
            m_iTiempoAlTelefonoLlamadaErronea = _pRW.savType(m_iTiempoAlTelefonoLlamadaErronea);
            m_iTiempoSonando = _pRW.savType(m_iTiempoSonando);
            m_iMomentoCogerTelefono = _pRW.savType(m_iMomentoCogerTelefono);
            // The countdown is saved, so a loaded call goes on with the same number of Run calls
            // left.
            m_iContadorTiempo = _pRW.savType(m_iContadorTiempo);
            m_uEventoAlHacerLlamadaBuena = _pRW.savType(m_uEventoAlHacerLlamadaBuena);
            m_uIdSonidoTelefono = _pRW.savType(m_uIdSonidoTelefono);

            // After a load the object is registered again with the restored info, so a sibling
            // reads the loaded flags.
            if (_pRW.IsReading())
                m_pBicho.SetTipoBicho(TipoBicho.TPB_TELEFONO, m_InfoTelefono);
        }
        // Always returns 0, whatever base.Serialise returned.
        return 0;
    }
    #endregion

    #region Metodos privados

    //---------------------------------------------------------------------------------------
    // Run_EsperandoLlamadaBuena
    //
    //---------------------------------------------------------------------------------------
    private void Run_EsperandoLlamadaBuena()
    {
        // Counts this phone's own ring time, set at pick-up; with 3 left the counter goes 3, 2, 1,
        // 0 and the fourth call hangs up.
        if (m_iContadorTiempo != 0)
        {
            m_iContadorTiempo--;
        }
        else
        {
            Cuelga();
        }
    }
    //---------------------------------------------------------------------------------------
    // Run_EsperandoLlamadaErronea
    //
    //---------------------------------------------------------------------------------------
    private void Run_EsperandoLlamadaErronea()
    {
        // Same countdown as for a right call; the waiting states also share one branch in Cuelga.
        if (m_iContadorTiempo != 0)
        {
            m_iContadorTiempo--;
        }
        else
        {
            Cuelga();
        }
    }
    //---------------------------------------------------------------------------------------
    // Run_SonandoLlamadaBuena
    //
    //---------------------------------------------------------------------------------------
    private void Run_SonandoLlamadaBuena()
    {
        if (m_iContadorTiempo != 0)
        {
            // The callee is told once, when the counter equals ring time minus pick-up moment,
            // tested before the decrement: 100 and 50 fire on the 51st call, a moment of 0 fires
            // on the first, and a moment equal to or above the ring time never fires.
            if (m_pBichoAlQueLlaman != null && m_iContadorTiempo == m_iTiempoSonando - m_iMomentoCogerTelefono)
            {
                m_pBichoAlQueLlaman.RecibeMensaje((int)TMensaje.MSG_BICHO_COGE_EL_TELEFONO, m_pBicho);
            }
            m_iContadorTiempo--;
        }
        else
        {
            // Nobody answered in time; Cuelga stops the loop and tells the callee the call is
            // over.
            Cuelga();
        }
    }
    //---------------------------------------------------------------------------------------
    // Run_SonandoLlamadaErronea
    //
    //---------------------------------------------------------------------------------------
    private void Run_SonandoLlamadaErronea()
    {
        if (m_iContadorTiempo != 0)
        {
            // Same as for a right call; the two kinds differ only when answered, where a wrong
            // call gets the shorter talk time and no conversation audio.
            if (m_pBichoAlQueLlaman != null && m_iContadorTiempo == m_iTiempoSonando - m_iMomentoCogerTelefono)
            {
                m_pBichoAlQueLlaman.RecibeMensaje((int)TMensaje.MSG_BICHO_COGE_EL_TELEFONO, m_pBicho);
            }
            m_iContadorTiempo--;
        }
        else
        {
            Cuelga();
        }
    }
    //---------------------------------------------------------------------------------------
    // Run_ConTio
    //
    //---------------------------------------------------------------------------------------
    private void Run_ConTio()
    {
        // Both conversation states share this countdown; Cuelga uses the state to decide whether
        // the callee is sent to a position or just released.
        if (m_iContadorTiempo != 0)
        {
            m_iContadorTiempo--;
        }
        else
        {
            Cuelga();
        }
    }
    //---------------------------------------------------------------------------------------
    // GestionaMensajeDeDescolgar
    //
    // Se encarga de gestionar el cambio de estado cuando cojo el telefono
    //---------------------------------------------------------------------------------------
    private void GestionaMensajeDeDescolgar(TMsgDescolgar param)
    {
        // Cleared first so that a null param leaves no old picker-up behind.
        m_pBichoQueMeDescuelga = null;
        bool bMandarBichoAPunto = false;
        // A null param changes nothing else, and the state stays as it was.
        if (param != null)
        {
            bMandarBichoAPunto = param.bMandaBichoAPunto;
            m_pBichoQueMeDescuelga = param.pBichoQueDescuelga;
            // Only idle and ringing states react; a pick-up while waiting or talking just replaces
            // m_pBichoQueMeDescuelga.
            switch (m_uEstado)
            {
                case TEstado.INACTIVO:
                    {
                        // An idle phone places a call only if it has a sibling that is not busy;
                        // otherwise it stays idle and sends no reply.
                        if (m_InfoTelefono.pTelefonoHermano != null)
                        {
                            // The cast expects the sibling's info to be a TInfoTelefono; any other
                            // non-null type throws InvalidCastException.
                            TInfoTelefono pInfoTelefonoHermano = (TInfoTelefono)m_InfoTelefono.pTelefonoHermano.GetInfoEspecial();
                            if (pInfoTelefonoHermano.bOcupado == false)
                            {
                                // The container carries bMandarBichoAPunto so the ring message
                                // says which kind of call this is.
                                m_InfoTelefono.pTelefonoHermano.RecibeMensaje((int)TMensaje.MSG_TE_HAZ_RING_RING, new MsgTypeContainer(bMandarBichoAPunto));
                                // The caller waits its own ring time; with defaults, if the
                                // sibling is answered after 50 calls and talks 100 more, the
                                // caller's 100 run out first, and its Cuelga, finding the sibling
                                // busy, sends MSG_TE_TERMINA_EL_RING.
                                m_iContadorTiempo = m_iTiempoSonando;
                                if (bMandarBichoAPunto)
                                {
                                    m_uEstado = TEstado.ESPERANDO_LLAMADA_BUENA;
                                }
                                else
                                {
                                    m_uEstado = TEstado.ESPERANDO_LLAMADA_ERRONEA;
                                }
                                m_InfoTelefono.bOcupado = true;
                                m_InfoTelefono.bSonando = false;
                                // The phone stays unusable until Cuelga sets FU_TELEFONO again.
                                m_pBicho.GetFlagsUsable().Clear(CBicho.TFlagsUsar.FU_TELEFONO);
                                // The event is raised only for a right call and only when one is
                                // configured.
                                if (bMandarBichoAPunto && m_uEventoAlHacerLlamadaBuena != 0)
                                {
                                    Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEventoAlHacerLlamadaBuena);
                                }
                            }
                        }
                    }
                    break;
                // Answering a ring: the loop stops, the counter is reloaded with the talk time,
                // and the phone is busy and unusable until Cuelga.
                case TEstado.SONANDO_LLAMADA_BUENA:
                    PrimSonidos.StopSonidoFisicoBuclado(m_uIdSonidoTelefono);
                    m_iContadorTiempo = m_iTiempoAlTelefonoLlamadaBuena;
                    m_InfoTelefono.bSonando = false;
                    m_InfoTelefono.bOcupado = true;
                    m_pBicho.GetFlagsUsable().Clear(CBicho.TFlagsUsar.FU_TELEFONO);
                    Globals.g_pMundo.GetpSonidosFisicos().PlayStream(CONVERSACION_TELEFONICA, OriginalGame.VolumeType.Sfx, VOL_CONVERSACION);
                    m_uEstado = TEstado.CON_TIO_LLAMADA_BUENA;
                    break;
                // Same as a right call but with the wrong-call talk time and no conversation
                // stream.
                case TEstado.SONANDO_LLAMADA_ERRONEA:
                    PrimSonidos.StopSonidoFisicoBuclado(m_uIdSonidoTelefono);
                    m_iContadorTiempo = m_iTiempoAlTelefonoLlamadaErronea;
                    m_InfoTelefono.bSonando = false;
                    m_InfoTelefono.bOcupado = true;
                    m_pBicho.GetFlagsUsable().Clear(CBicho.TFlagsUsar.FU_TELEFONO);
                    m_uEstado = TEstado.CON_TIO_LLAMADA_ERRONEA;
                    break;
            }
        }
    }
    //---------------------------------------------------------------------------------------
    // Cuelga
    //
    // Sea el estado que sea vuelve a dejar el telefono colgado como estaba al principio
    //---------------------------------------------------------------------------------------
    private void Cuelga()
    {
        // Each state first tells the objects it involved; idle takes the default branch and gets
        // only the common reset below.
        switch (m_uEstado)
        {
            case TEstado.ESPERANDO_LLAMADA_BUENA:
            case TEstado.ESPERANDO_LLAMADA_ERRONEA:
                m_InfoTelefono.bOcupado = false;
                // The sibling's ring is ended only while it is busy or still ringing, so a sibling
                // that already hung up gets no message.
                TInfoTelefono pInfoTelefonoHermano = (TInfoTelefono)m_InfoTelefono.pTelefonoHermano.GetInfoEspecial();
                if (pInfoTelefonoHermano.bOcupado || pInfoTelefonoHermano.bSonando)
                {
                    m_InfoTelefono.pTelefonoHermano.RecibeMensaje((int)TMensaje.MSG_TE_TERMINA_EL_RING, null);
                }
                // The picker-up stored at pick-up is told its wait is over.
                m_pBichoQueMeDescuelga.RecibeMensaje((int)TMensaje.MSG_BICHO_TERMINA_EL_TELEFONO, null);
                break;
            case TEstado.SONANDO_LLAMADA_BUENA:
            case TEstado.SONANDO_LLAMADA_ERRONEA:
                // An unanswered ring: the loop stops and the callee, if any, is released.
                PrimSonidos.StopSonidoFisicoBuclado(m_uIdSonidoTelefono);
                m_InfoTelefono.bSonando = false;
                if (m_pBichoAlQueLlaman != null)
                {
                    m_pBichoAlQueLlaman.RecibeMensaje((int)TMensaje.MSG_BICHO_TERMINA_EL_TELEFONO, null);
                }
                break;
            // Wrong call over: the callee is released without a destination.
            case TEstado.CON_TIO_LLAMADA_ERRONEA:
                m_InfoTelefono.bOcupado = false;
                if (m_pBichoAlQueLlaman != null)
                {
                    m_pBichoAlQueLlaman.RecibeMensaje((int)TMensaje.MSG_BICHO_TERMINA_EL_TELEFONO, null);
                }
                break;
            // Only a right call sends the callee on, to m_PosALaQueMandar.
            case TEstado.CON_TIO_LLAMADA_BUENA:
                m_InfoTelefono.bOcupado = false;
                if (m_pBichoAlQueLlaman != null)
                {
                    m_pBichoAlQueLlaman.RecibeMensaje((int)TMensaje.MSG_BICHO_SALE_Y_MANDA_A_POS, m_PosALaQueMandar);
                }
                break;
            default:
                break;
        }
        // Common reset for every state: idle, counter 0, picker-up forgotten and the phone usable
        // again.
        m_uEstado = TEstado.INACTIVO;
        m_iContadorTiempo = 0;
        m_pBichoQueMeDescuelga = null;
        m_pBicho.GetFlagsUsable().Set(CBicho.TFlagsUsar.FU_TELEFONO);
    }
    #endregion
}

//-----------------------------------------------------------------------------------------
// CComporTenazas
//
// Gestiona las tenazas, que se pueden coger
//-----------------------------------------------------------------------------------------
public class CComporTenazas : CCompor
{
    #region Metodos publicos
    public CComporTenazas()
    {
    }
    //-----------------------------------------------------------------------------------------
    // Init
    //-----------------------------------------------------------------------------------------
    public override int Init(CMsb pMsb)
    {
        // Same End-then-base pattern as the phone, but with no config keys of its own.
        End();
        int iResult = 0;

        iResult = base.Init(pMsb);
        return iResult;
    }
    //-----------------------------------------------------------------------------------------
    // End
    //-----------------------------------------------------------------------------------------
    public override void End()
    {
        // Does nothing unless IsOk holds, so the End call at the start of Init is harmless on a
        // new component.
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    //-----------------------------------------------------------------------------------------
    // RecibeMensaje
    //-----------------------------------------------------------------------------------------
    public override void RecibeMensaje(int iMensaje, object objParam)
    {
    }
    //-----------------------------------------------------------------------------------------
    // Attach
    //-----------------------------------------------------------------------------------------
    public override int Attach(CBicho pBicho)
    {
        // The object becomes a TPB_TENAZAS with no special info and is marked cogible with
        // FC_TENAZAS; messages are ignored and no state of its own is kept.
        int iResult = base.Attach(pBicho);
        if (iResult == Base.RET_OK)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_TENAZAS, null);
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_TENAZAS);
        }
        return iResult;
    }
    //-----------------------------------------------------------------------------------------
    // Detach
    //-----------------------------------------------------------------------------------------
    public override void Detach()
    {
        // Only drops the object reference; the type and flag set in Attach stay.
        m_pBicho = null;
    }

    //-----------------------------------------------------------------------------------------
    // BorraVars
    //-----------------------------------------------------------------------------------------
    public void BorraVars()
    {
    }
    //-----------------------------------------------------------------------------------------
    // LiberaVars
    //-----------------------------------------------------------------------------------------
    public void LiberaVars()
    {
    }

    #endregion

    public override int Serialise(ISavRW _pRW)
    {
        // BorraVars is empty, so a load only runs the base serialisation; always returns 0.
        if (_pRW.IsReading()) BorraVars();

        // Ojo, el método base se debe llamar antes
        base.Serialise(_pRW);
        
        return 0;
    }

}
