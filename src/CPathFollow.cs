/*
 * Moves a CBicho along a CGeometricPath by turning each path link into one order for the bicho's
 * motor, and issues the next order once the motor reports the previous one done. Init, then
 * AssignPath, then Start: Start reads the option bits and issues the first orders. After that, Run
 * is called repeatedly. Each call either advances along the path through Goto, which dispatches on
 * sector or non-sector nodes and on node type, or steps through a staged sector-door crossing
 * tracked in m_enmTipoEvento. Mode changes at nodes take two Goto calls: one walks to the change
 * point, the next performs the change. An optional 3D mode precomputes distances and heights along
 * the path so each order carries a target Z.
 */
using System;
using System.Collections.Generic;


/// <summary>
/// Keeps one following in progress per instance. Most methods assume m_pBicho and m_pGeometricPath
/// were set by Init and AssignPath.
/// </summary>
public class CPathFollow : ISavRWSerialise
{
    /// <summary>
    /// Bits for the Flags argument of Start. Each constant has its own bit, so they combine with |.
    /// Start copies each bit into a separate bool field, so later changes to Flags do not reach a
    /// following already started. For example, 0x01 | 0x04 = 0x05 sets m_bMovimientoFluido and
    /// m_bSeguimiento3D and clears the rest.
    /// </summary>
    public static class Flag
    {
        public const uint FLG_MOVIMIENTO_FLUIDO       = 0x01;
        public const uint FLG_USA_INERSIONES              = 0x02;
        public const uint FLG_SEGUIMIENTO3D                     = 0x04;
        public const uint FLG_ENCARA_NODO_INICIAL             = 0x08;
        public const uint FLG_PASA_POR_DEBAJO_DE_PUERTAS      = 0x10;
        public const uint FLG_AGACHATE_ANTE_SECTORES_SOLOAGACHADO=0x20;
        public const uint FLG_VA_A_TODA_HOSTIA                   =0x40;
    }


    /// <summary>
    /// Set by Init and cleared by End. AssignPath ignores any path while this is false. Serialise
    /// writes nothing after this flag when it is false.
    /// </summary>
    private           bool m_bOk;
    /// <summary>
    /// State reported by GetEstado. It is derived from the motor state by CalcEstadoLocal, or set
    /// directly on stop, failure or SetEstado.
    /// </summary>
    private           TPathFollowerEstado m_enmEstado;
    /// <summary>
    /// Gate for Run. Run_GestionMotor issues new orders, and Run_GestionEventos advances door
    /// phases, only while this is true. Stop, Frena and every failure path clear it.
    /// </summary>
    private           bool m_bAllowedFollowing;
    public  CBicho m_pBicho;
    private           CGeometricPath m_pGeometricPath;
    private           float m_fSpeed;
    private           bool m_bCorriendo;
    /// <summary>
    /// Index of the next link Goto will handle. Goto_NoUltimoLink increments it after each link.
    /// When it equals GetnLinks(), Goto_UltimoLink handles the end of the path instead.
    /// </summary>
    private           UInt32 m_nCurrLink;
    /// <summary>
    /// Index of the node whose outgoing link was last handled, as set in Goto_NoUltimoLink and
    /// returned by GetnCurrentNode.
    /// </summary>
    private           UInt32 m_nCurrNodeIndex;
    /// <summary>
    /// Set when the order just issued is the last one. The next ST_CUMPLIDO in Run_GestionMotor
    /// then ends following instead of calling Goto.
    /// </summary>
    private           bool m_bGottaStop;
    /// <summary>
    /// A mode change is pending. The order already issued walks to the change point, and the next
    /// Goto performs the change through EjecutaOrdenCambioDeModo.
    /// </summary>
    private           bool m_bOrdenDeCambio;
    /// <summary>
    /// True while the motor is executing a mode change. Goto issues no movement order while it is
    /// set. Run_GestionMotor clears it when the motor reports ST_CUMPLIDO.
    /// </summary>
    private           bool m_bEjecutandoCambio;
    private           bool m_bEsCambioADepieEnTiempoReal;
    /// <summary>
    /// Set right after a change is performed, so the same node does not order the change again when
    /// it is handled a second time. Cleared once a node is handled normally.
    /// </summary>
    private           bool m_bAcaboDePasarDeModo;
    /// <summary>
    /// Prevents GestionaPonerseDePie from repeating on consecutive Goto calls. Cleared alongside
    /// m_bAcaboDePasarDeModo.
    /// </summary>
    private           bool m_bAcaboDePonermeDePie;
    /// <summary>
    /// Which change EjecutaOrdenCambioDeModo performs. Copied from the node that requested it.
    /// </summary>
    private           TPathNode.TTipoCambio m_enmTipoCambio;
    private           bool m_bFrenando;
    private           bool m_bMovimientoFluido;
    private           bool m_bUsaInmersiones;
    private           bool m_bUsaRutaCambioAModoAgachado;
    private           bool m_bEncaramienosIniciales;
    private           bool m_bPasarPorDebajoDePuerta;
    private           bool m_bATodaHostia;
    private           bool m_bSeguimiento3D;
    /// <summary>
    /// How many transfer nodes of the path are still to be reserved by GestionEspecialTransfers.
    /// AssignPath loads it from the path.
    /// </summary>
    private           UInt32 m_uNumTransfersPorTratar;
    /// <summary>
    /// Node index of the last transfer reserved. The next scan starts one past it, so -1 means
    /// scanning from node 0.
    /// </summary>
    private           Int32 m_iIndiceUltimoTransfer;
    /// <summary>
    /// While true, Run goes to Run_GestionEventos instead of the motor loop. m_enmTipoEvento tells
    /// which door phase is active.
    /// </summary>
    private           bool m_bEsperandoEventoExternoAMotor;
    /// <summary>
    /// Door-crossing phases in the order they run. ABIERTA waits for the door, then T0, T1 and T2
    /// each wait for one motor order, and CERRADA ends the wait. EV_NINGUNO means no phase.
    /// </summary>
    private enum TTipoEvento
    {   EV_NINGUNO=0,
        EV_PUERTA_SECTOR_ABIERTA=1,
        EV_PUERTA_SECTOR_AL_FINAL_T0=2,
        EV_PUERTA_SECTOR_AL_FINAL_T1=3,
        EV_PUERTA_SECTOR_AL_FINAL_T2=4,
        EV_PUERTA_SECTOR_CERRADA=5,
    }
    private           TTipoEvento m_enmTipoEvento;
    /// <summary>
    /// The door's CBicho for every door phase. It is stored as object and cast back in
    /// Run_GestionEventos. MiSav saves it only when m_enmTipoEvento is a door type.
    /// </summary>
    private           System.Object m_pInfoEvento;
    /// <summary>
    /// Set by the Escala, AccesoEscala, Valla, Encaramarse and Acantilado handlers. Cleared when
    /// the motor reports completion or failure. Exposed through EjecutandoOrdenIninterrumpible.
    /// </summary>
    private           bool m_bEjecutandoOrdenIninterrumpible;
    /// <summary>
    /// When set, the next ST_CUMPLIDO in Run_GestionMotor switches m_fSpeed to the TVF_NADAR or
    /// TVF_NADAR_RAPIDO value, chosen by m_bCorriendo.
    /// </summary>
    private           bool m_bFijarVelocidadNadarAlAcabarOrden;
    /// <summary>
    /// Filled by the pPared.CalcDatos* calls while handling the link into a special node. Read
    /// later by EjecutaOrdenCambioDeModo, TrataNodoNoSector_Encaramarse and the teleport in
    /// Run_GestionMotor, so the filling link must be handled before the node that uses them.
    /// </summary>
    private           TVector3 m_vec3PosUsoMotor;
    private           TVector3 m_vec3PosPosterior;
    /// <summary>
    /// Set after an Encaramate order. When that order completes, Run_GestionMotor teleports the
    /// bicho to m_vec3PosPosterior before the next Goto.
    /// </summary>
    private           bool           m_bComienzoDesdePosEspecial;
    /// <summary>
    /// Set when Escala or EscalaDesdeAcceso is ordered. On failure Run_GestionMotor calls
    /// DejaDeEscalar while it is still set.
    /// </summary>
    private           bool           m_bEscalando;

    // Datos para el seguimiento a 3D
    private           float m_fZ0, m_fD0, m_fPendiente;
    /// <summary>
    /// Bicho position when 3D following started. Only stored and serialised here.
    /// </summary>
    private           TVector3 m_UltimaPosBicho;
    /// <summary>
    /// Number of entries of m_pListaPuntosRuta3D in use. The array itself may be longer, because
    /// InitListaPuntosRuta3D reuses a larger one.
    /// </summary>
    private           UInt32 m_uNumPuntosRuta3D;
    /// <summary>
    /// One entry per path point: the init point, each link point, then the end point. Each holds
    /// cumulative XY distance and height.
    /// </summary>
    private           TPuntoRuta3D[] m_pListaPuntosRuta3D;
    /// <summary>
    /// Index of the point the current slope aims at, and index of the point the current order heads
    /// to. CalcZ reads the second.
    /// </summary>
    private           UInt32 m_uPuntoDestinoRuta3D, m_uCurrPunto3D;

    // Datos para el análisis de puertas de sector.
    private            float[] m_afLambdas = new float[2];
    /// <summary>
    /// Scratch buffers of two entries, together with m_afLambdas, for
    /// CalcIntersecciones2DSegmentoConVolumen. Only entry 0 of the lambdas is read afterwards.
    /// </summary>
    private            TCortePoly[] m_aCortes = Arrays.NewArray<TCortePoly>(2);
    /// <summary>
    /// Walls shared between the door sector and the sector on each side, found by CalcParedComun.
    /// </summary>
    private           TPared m_pPared0, m_pPared1;
    /// <summary>
    /// Points where the line from the start side to the far side crosses m_pPared0 and m_pPared1.
    /// These are the T0 and T1 targets.
    /// </summary>
    private           TVector3 m_v3Pos0, m_v3Pos1;
    /// <summary>
    /// Copies of the door's two side positions. m_v3Fin is the last target of the crossing.
    /// </summary>
    private           TVector3 m_v3Inicio, m_v3Fin;

    // Publics
public CPathFollow()
{
    // m_bOk starts false, so the End inside the first Init does nothing.
    m_bOk = false;
}

    /// <summary>
    /// Calls End, then BorraVars, so a second Init drops the previous path and state before binding
    /// the new bicho. Always returns 0.
    /// </summary>
    public Int32 Init(CBicho pBicho)
    {
        End();
        BorraVars();
        Int32 iRet = 0;
        m_pBicho = pBicho;
        m_bOk = true;
        return (iRet);
    }
    /// <summary>
    /// Only acts on an initialised follower. It releases the 3D point list and makes AssignPath
    /// ignore paths until the next Init.
    /// </summary>
    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }
    public Boolean IsOk()
    {
        return (m_bOk);
    }

    /// <summary>
    /// Mode changes overwrite m_fSpeed through SetSpeedInterna, so a speed set here lasts only
    /// until the next change. bCorriendo also selects the running variants (TVF_CORRER,
    /// TVF_NADAR_RAPIDO) in those changes.
    /// </summary>
    public void SetSpeed(Single fSpeed, Boolean bCorriendo)
    {
        m_fSpeed = fSpeed;
        m_bCorriendo = bCorriendo;
    }
    /// <summary>
    /// Must follow Init and precede Start. Restarts the transfer scan by loading the transfer count
    /// and setting the last index to -1. A null path is ignored.
    /// </summary>
    public void AssignPath(CGeometricPath pGeometricPath)
    {
        if (IsOk() && (pGeometricPath != null))
        {
            m_pGeometricPath = pGeometricPath;
            m_uNumTransfersPorTratar = pGeometricPath.GetNumNodosTransfer();
            m_iIndiceUltimoTransfer = -1;
        }
    }

    public TPathFollowerEstado GetEstado()
    {
        return (m_enmEstado);
    }
    public Single GetSpeed()
    {
        return (m_fSpeed);
    }
    public CGeometricPath GetPath()
    {
        return (m_pGeometricPath);
    }
    public UInt32 GetCurrentLink()
    {
        return (m_nCurrLink);
    }
    public UInt32 GetnCurrentNode()
    {
        return (m_nCurrNodeIndex);
    }
    /// <summary>
    /// Does nothing if the motor EstaMuerto, or if 3D mode was asked for and
    /// InicializaSeguimiento3D fails. Otherwise it resets following, copies the flags, and either
    /// issues orders at once or leaves them to Run, depending on PolFrenado.
    /// </summary>
    public void Start(TPolFrenado PolFrenado, UInt32 Flags)
    {
        CMotor.TEstado enmEstado;
        UInt32 nIndiceNodoActual = 0, uNumLinksDelCamino = 0;
        m_bSeguimiento3D = ((Flags & Flag.FLG_SEGUIMIENTO3D) != 0);
        // These indices are set before the death check so InicializaSeguimiento3D starts its slope
        // at point 0.
        if (m_bSeguimiento3D)
        {
            m_uCurrPunto3D = 0;
            m_uPuntoDestinoRuta3D = 1;
        }

        if (!m_pBicho.GetMotor().EstaMuerto())
        {
            if (!m_bSeguimiento3D || (InicializaSeguimiento3D() == 0))
            {
                // Only clears state if a previous following was still allowed. m_nCurrLink is
                // reset just below in every case.
                ResetFollowing();
                m_nCurrLink = 0;
                m_bOrdenDeCambio = false;
                m_bMovimientoFluido = (Flags & Flag.FLG_MOVIMIENTO_FLUIDO) != 0;
                m_bUsaInmersiones = (Flags & Flag.FLG_USA_INERSIONES) != 0;
                m_bUsaRutaCambioAModoAgachado = (Flags & Flag.FLG_AGACHATE_ANTE_SECTORES_SOLOAGACHADO) != 0;
                m_bEncaramienosIniciales = (Flags & Flag.FLG_ENCARA_NODO_INICIAL) != 0;
                m_bPasarPorDebajoDePuerta = (Flags & Flag.FLG_PASA_POR_DEBAJO_DE_PUERTAS) != 0;
                m_bATodaHostia = (Flags & Flag.FLG_VA_A_TODA_HOSTIA) != 0;
                // A path marked with GetFlagParada stops the motor before the first order.
                if (m_pGeometricPath.GetFlagParada())
                    m_pBicho.GetMotor().Para();
                // POLF_NINGUNA issues orders now. POLF_FRENA brakes and POLF_ESPERA leaves the
                // current motor order running. In both of those, the first Goto happens from Run
                // once the motor reports ST_CUMPLIDO.
                switch (PolFrenado)
                {
                    case TPolFrenado.POLF_NINGUNA:
                        m_bFrenando = false;
                        enmEstado = CMotor.TEstado.ST_CUMPLIDO;
                        nIndiceNodoActual = 0;
                        uNumLinksDelCamino = m_pGeometricPath.GetnLinks() + 1;
                        // Keeps calling Goto while each order completes at once, with at most
                        // GetnLinks()+2 calls. With 3 links the bound is 4, so indices 0..4 give
                        // five calls; a sixth pass would be needed for the index to reach 5 and
                        // mark the path failed.
                        for (; (nIndiceNodoActual <= uNumLinksDelCamino) && !m_bGottaStop && !m_bEsperandoEventoExternoAMotor && enmEstado == CMotor.TEstado.ST_CUMPLIDO; nIndiceNodoActual++)
                        {
                            switch (enmEstado)
                            {
                                case CMotor.TEstado.ST_CUMPLIDO:
                                    Goto();
                                    break;
                                case CMotor.TEstado.ST_FALLADO:
                                    m_pBicho.NoUsareTransfer();
                                    break;
                                default:
                                    break;
                            }
                            // Reading the motor after each Goto decides whether the loop may issue
                            // the next order immediately.
                            enmEstado = m_pBicho.GetMotor().GetEstado();

                        }
                        break;
                    case TPolFrenado.POLF_FRENA:
                        m_pBicho.GetMotor().Frena();
                        m_bFrenando = true;
                        break;
                    case TPolFrenado.POLF_ESPERA:
                        m_bFrenando = true;
                        break;
                }

                // Only reachable from the POLF_NINGUNA loop. Means every order completed instantly
                // past the link count.
                if (nIndiceNodoActual > uNumLinksDelCamino)
                {
                    m_enmEstado = TPathFollowerEstado.PFOL_FALLADO;
                    enmEstado = CMotor.TEstado.ST_FALLADO;
                }
                else
                {
                    enmEstado = m_pBicho.GetMotor().GetEstado();
                    m_enmEstado = CalcEstadoLocal((UInt32)enmEstado);
                }
                // Run keeps driving only when the motor is executing. Otherwise any stop request
                // left by Goto is dropped.
                m_bAllowedFollowing = (m_enmEstado == TPathFollowerEstado.PFOL_EJECUTANDO);

                if (!m_bAllowedFollowing)
                    m_bGottaStop = false;
                // Reserves the first transfer of the path now, unless passing beneath doors or
                // already failed.
                if (!m_bPasarPorDebajoDePuerta && (m_enmEstado != TPathFollowerEstado.PFOL_FALLADO))
                    GestionEspecialTransfers();
            }
        }
    }

    /// <summary>
    /// Per-update entry point. A door wait takes priority over the motor loop.
    /// </summary>
    public void Run()
    {
        if (m_bEsperandoEventoExternoAMotor)
        {
            Run_GestionEventos();
        }
        else
        {
            Run_GestionMotor();
        }
    }

    /// <summary>
    /// Only acts while following. Clears every in-progress flag, stops the motor, makes it
    /// apartable again and reports PFOL_PARADO.
    /// </summary>
    public void Stop()
    {
        if (m_bAllowedFollowing)
        {
            m_bAllowedFollowing = false;
            m_bEjecutandoCambio = false;
            m_bAcaboDePasarDeModo = false;
            m_bEsperandoEventoExternoAMotor = false;
            m_bGottaStop = false;
            m_bComienzoDesdePosEspecial = false;
            m_bEscalando = false;
            m_bEsCambioADepieEnTiempoReal = false;
            m_bFijarVelocidadNadarAlAcabarOrden = false;
            m_pBicho.GetMotor().Para();
            m_pBicho.GetMotor().SetApartable(true);
            m_enmEstado = TPathFollowerEstado.PFOL_PARADO;
            m_bFrenando = false;
        }
    }

    /// <summary>
    /// Same clearing as Stop, but the motor brakes. The state stays PFOL_EJECUTANDO with
    /// m_bFrenando set, so Run_GestionMotor keeps polling the motor until it ends.
    /// </summary>
    public void Frena()
    {
        if (m_bAllowedFollowing)
        {
            m_bAllowedFollowing = false;
            m_bEjecutandoCambio = false;
            m_bAcaboDePasarDeModo = false;
            m_bEsperandoEventoExternoAMotor = false;
            m_bGottaStop = false;
            m_bComienzoDesdePosEspecial = false;
            m_bEscalando = false;
            m_bEsCambioADepieEnTiempoReal = false;
            m_bFijarVelocidadNadarAlAcabarOrden = false;
            m_pBicho.GetMotor().Frena();
            m_pBicho.GetMotor().SetApartable(true);
            m_enmEstado = TPathFollowerEstado.PFOL_EJECUTANDO;
            m_bFrenando = true;
        }
    }

    /// <summary>
    /// Relies on m_enmTipoEvento already being serialised, so reading knows whether a door pointer
    /// follows. For door types it reads into, or writes from, m_pInfoEvento as a CBicho. Always
    /// returns 0.
    /// </summary>
    public Int32 MiSav(ISavRW pRW)
    {
        switch (m_enmTipoEvento)
        {
            case TTipoEvento.EV_NINGUNO:
                break;
            case TTipoEvento.EV_PUERTA_SECTOR_ABIERTA:
            case TTipoEvento.EV_PUERTA_SECTOR_AL_FINAL_T0:
            case TTipoEvento.EV_PUERTA_SECTOR_AL_FINAL_T1:
            case TTipoEvento.EV_PUERTA_SECTOR_AL_FINAL_T2:
            case TTipoEvento.EV_PUERTA_SECTOR_CERRADA:
                if (pRW.IsReading())
                {
                    CBicho pBicho = pRW.savPtr((CBicho)null);
                    m_pInfoEvento = pBicho;
                }
                else
                {

                    pRW.savPtr((CBicho)m_pInfoEvento);
                }
                break;
            default:
                break;
        }

        return (0);
    }
    /// <summary>
    /// Each savType call both writes and reads in place, so the field order here is the stream
    /// format for both directions. On reading, BorraVars first puts every field at its default, so
    /// anything the stream does not set keeps that default.
    /// </summary>
    public Int32 Serialise(ISavRW pRW)
    {
        if (pRW.IsReading())
        {
            BorraVars();
        }
        m_bOk = pRW.savType(m_bOk);
        if (m_bOk)
        {
            // Enums go through the stream as a single byte each.
            m_enmEstado = (TPathFollowerEstado)pRW.savType((Byte)m_enmEstado);
            m_bAllowedFollowing = pRW.savType(m_bAllowedFollowing);
            m_pBicho = pRW.savPtr(m_pBicho);
            m_fSpeed = pRW.savType(m_fSpeed);
            m_bCorriendo = pRW.savType(m_bCorriendo);
            m_nCurrLink = pRW.savType(m_nCurrLink);
            m_nCurrNodeIndex = pRW.savType(m_nCurrNodeIndex);
            m_bGottaStop = pRW.savType(m_bGottaStop);
            m_bOrdenDeCambio = pRW.savType(m_bOrdenDeCambio);
            m_bEjecutandoCambio = pRW.savType(m_bEjecutandoCambio);
            m_bEsCambioADepieEnTiempoReal = pRW.savType(m_bEsCambioADepieEnTiempoReal);
            m_bAcaboDePasarDeModo = pRW.savType(m_bAcaboDePasarDeModo);
            m_bAcaboDePonermeDePie = pRW.savType(m_bAcaboDePonermeDePie);
            m_enmTipoCambio = (TPathNode.TTipoCambio)pRW.savType((Byte)m_enmTipoCambio);
            m_bFrenando = pRW.savType(m_bFrenando);
            m_bMovimientoFluido = pRW.savType(m_bMovimientoFluido);
            m_bUsaInmersiones = pRW.savType(m_bUsaInmersiones);
            m_bUsaRutaCambioAModoAgachado = pRW.savType(m_bUsaRutaCambioAModoAgachado);
            m_bEncaramienosIniciales = pRW.savType(m_bEncaramienosIniciales);
            m_bPasarPorDebajoDePuerta = pRW.savType(m_bPasarPorDebajoDePuerta);
            m_bATodaHostia = pRW.savType(m_bATodaHostia);
            m_bSeguimiento3D = pRW.savType(m_bSeguimiento3D);
            m_uNumTransfersPorTratar = pRW.savType(m_uNumTransfersPorTratar);
            m_iIndiceUltimoTransfer = pRW.savType(m_iIndiceUltimoTransfer);
            m_bEsperandoEventoExternoAMotor = pRW.savType(m_bEsperandoEventoExternoAMotor);
            m_enmTipoEvento = (TTipoEvento)pRW.savType((Byte)m_enmTipoEvento);
            m_bEjecutandoOrdenIninterrumpible = pRW.savType(m_bEjecutandoOrdenIninterrumpible);
            m_bFijarVelocidadNadarAlAcabarOrden = pRW.savType(m_bFijarVelocidadNadarAlAcabarOrden);
            m_vec3PosUsoMotor = pRW.savType(m_vec3PosUsoMotor);
            m_vec3PosPosterior = pRW.savType(m_vec3PosPosterior);
            m_bComienzoDesdePosEspecial = pRW.savType(m_bComienzoDesdePosEspecial);
            m_bEscalando = pRW.savType(m_bEscalando);
            m_fZ0 = pRW.savType(m_fZ0);
            m_fD0 = pRW.savType(m_fD0);
            m_fPendiente = pRW.savType(m_fPendiente);
            m_UltimaPosBicho = pRW.savType(m_UltimaPosBicho);
            m_uNumPuntosRuta3D = pRW.savType(m_uNumPuntosRuta3D);
            // m_uNumPuntosRuta3D is restored just before the array, so the two stay paired.
            m_pListaPuntosRuta3D = pRW.savSerialiseArray(m_pListaPuntosRuta3D);
            m_uPuntoDestinoRuta3D = pRW.savType(m_uPuntoDestinoRuta3D);
            m_uCurrPunto3D = pRW.savType(m_uCurrPunto3D);
            m_pPared0 = pRW.savPtr(m_pPared0);
            m_pPared1 = pRW.savPtr(m_pPared1);
            m_v3Pos0 = pRW.savType(m_v3Pos0);
            m_v3Pos1 = pRW.savType(m_v3Pos1);
            m_v3Inicio = pRW.savType(m_v3Inicio);
            m_v3Fin = pRW.savType(m_v3Fin);
            // Must stay after m_enmTipoEvento, whose value it tests.
            MiSav(pRW);
        }

        return (0);
    }


    /// <summary>
    /// Default state used by Init and by Serialise before reading. m_uPuntoDestinoRuta3D starts at
    /// 1, the same value Start gives it.
    /// </summary>
    private void BorraVars()
    {
        m_enmEstado = TPathFollowerEstado.PFOL_PARADO;
        m_bAllowedFollowing = false;
        m_pBicho = null;
        m_pGeometricPath = null;
        m_fSpeed = 0;
        m_bCorriendo = false;
        m_nCurrLink = 0;
        m_nCurrNodeIndex = 0;
        m_bGottaStop = false;
        m_bOrdenDeCambio = false;
        m_bEjecutandoCambio = false;
        m_bEsCambioADepieEnTiempoReal = false;
        m_bAcaboDePasarDeModo = false;
        m_bAcaboDePonermeDePie = false;
        m_enmTipoCambio = TPathNode.TTipoCambio.CHNG_ANDAR;
        m_bFrenando = false;
        m_bMovimientoFluido = false;
        m_bUsaInmersiones = false;
        m_bUsaRutaCambioAModoAgachado = false;
        m_bEncaramienosIniciales = false;
        m_bPasarPorDebajoDePuerta = false;
        m_bATodaHostia = false;
        m_bSeguimiento3D = false;
        m_uNumTransfersPorTratar = 0;
        m_iIndiceUltimoTransfer = 0;
        m_bEsperandoEventoExternoAMotor = false;
        m_enmTipoEvento = TTipoEvento.EV_NINGUNO;
        m_pInfoEvento = null;
        m_bEjecutandoOrdenIninterrumpible = false;
        m_bFijarVelocidadNadarAlAcabarOrden = false;
        m_vec3PosUsoMotor = TVector3.Zero;
        m_vec3PosPosterior = TVector3.Zero;
        m_bComienzoDesdePosEspecial = false;
        m_bEscalando = false;
        m_fZ0 = 0;
        m_fD0 = 0;
        m_fPendiente = 0;
        m_UltimaPosBicho = TVector3.Zero;
        m_uNumPuntosRuta3D = 0;
        m_pListaPuntosRuta3D = null;
        m_uPuntoDestinoRuta3D = 1;
        m_uCurrPunto3D = 0;
        m_pPared0 = null;
        m_pPared1 = null;
        m_v3Pos0 = TVector3.Zero;
        m_v3Pos1 = TVector3.Zero;
        m_v3Inicio = TVector3.Zero;
        m_v3Fin = TVector3.Zero;
    }
    /// <summary>
    /// Releases the 3D point list. InitListaPuntosRuta3D allocates a new one on the next 3D Start.
    /// </summary>
    private void LiberaVars()
    {
        m_pListaPuntosRuta3D = null;
    }

    /// <summary>
    /// Handles one step of the path. It performs any pending mode change first, then issues the
    /// order for the current link or for the path end. The result is 0 on success and non-zero on
    /// failure; Run_GestionMotor stops following on non-zero.
    /// </summary>
    private Int32 Goto()
    {
        Int32 iRet = 1;
        if (m_bSeguimiento3D)
        {
            // When the cursor reaches the current height target, a new target and slope are
            // computed from that point onward. The cursor then moves to the point the current
            // link leads to.
            m_uCurrPunto3D = m_nCurrLink;
            // Recomputes the slope from this point once the cursor has reached the point the
            // current slope aimed at.
            if (m_uCurrPunto3D == m_uPuntoDestinoRuta3D)
            {
                CalcZDestinoParcial(m_uPuntoDestinoRuta3D);
            }
            m_uCurrPunto3D++;
        }
        // A pending change takes precedence. Otherwise, with the crouch option on, a crouching
        // bicho that does not prefer crouching stands up again once its sector is not crouch-only.
        if (m_bOrdenDeCambio)
            EjecutaOrdenCambioDeModo();
        else if (m_bUsaRutaCambioAModoAgachado && !m_pBicho.EstaPreferentementeAgachado() &&
                 m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_AGACHADO &&
                 !m_pBicho.GetSector().EsSoloAgachado() && !m_bAcaboDePonermeDePie && !m_bAcaboDePasarDeModo)
            GestionaPonerseDePie();
        // While the change is executing no movement is ordered and the link index does not move.
        // The next Goto resumes the same link.
        if (!m_bEjecutandoCambio)
        {
            if (m_nCurrLink < m_pGeometricPath.GetnLinks())
                iRet = Goto_NoUltimoLink();
            else
                iRet = Goto_UltimoLink();
        }
        else
            iRet = 0;
        return (iRet);
    }


    /// <summary>
    /// For link 0 the current node is the path init node; for link k it is the destination of link
    /// k-1. With 3 links, calls with m_nCurrLink 0, 1 and 2 handle the init node, the end of link 0
    /// and the end of link 1.
    /// </summary>
    private Int32 Goto_NoUltimoLink()
    {
        Int32 iRet = 1;
        TPathNode pCurr;
        if (m_nCurrLink == 0)
        {
            pCurr = m_pGeometricPath.GetpInitNode();
            m_nCurrNodeIndex = 0;
        }
        else
        {
            pCurr = m_pGeometricPath.GetpLink(m_nCurrLink - 1).DestNode; //destNode
            m_nCurrNodeIndex = m_nCurrLink;
        }

        TNodeLink pNextLink = null;
        // A following link exists only before the last one, so for link 2 of 3 pNextLink stays
        // null and sector moves use the end point as next point.
        if (m_nCurrLink < (m_pGeometricPath.GetnLinks() - 1))
        {
            pNextLink = m_pGeometricPath.GetpLink(m_nCurrLink + 1);
        }

        TNodeLink pLink = m_pGeometricPath.GetpLink(m_nCurrLink);
        if (pCurr.IsSector())
        {
            iRet = TrataNodoSector(pCurr, pLink, pNextLink, m_pGeometricPath.GetpEndPoint());
        }
        else
        {
            iRet = TrataNodoNoSector(pCurr, pLink);
        }
        // On reaching an EsAutoTransferPeatones sector, the last link stops following there.
        // Otherwise it stops only if the path's final node lies in such a sector sharing the same
        // destination sector.
        if ((iRet == 0) && pLink.DestNode.pOwnerSector.EsAutoTransferPeatones())
        {
            if (m_nCurrLink == (m_pGeometricPath.GetnLinks() - 1)) // Estamos al final del camino.

                m_bGottaStop = true;

            else
            {
                // Aquí miramos a ver si estamos en un autotransfer y pretendemos seguir yendo sólo dentro de esos autotransfers 
                // y si así fuera, no pararíamos en el punto del link en el que estamos...
                TPathNode pFinal = m_pGeometricPath.GetpNode(m_pGeometricPath.GetnNodes() - 1);
                if ((pFinal != null) && (pFinal.pOwnerSector.EsAutoTransferPeatones()))
                {
                    CAutoTransfers.TATInfo pInfoCurrAT = Globals.g_pMundo.GetAutoTransferInfo(pLink.DestNode.pOwnerSector);
                    CAutoTransfers.TATInfo pInfoFinalAT = Globals.g_pMundo.GetAutoTransferInfo(pFinal.pOwnerSector);
                    m_bGottaStop = (pInfoCurrAT != null) && (pInfoFinalAT != null) && (pInfoFinalAT.GetSectorDestino() == pInfoCurrAT.GetSectorDestino());
                }
            }
        }
        // Advances even when the handler failed. TrataNodoSector decrements beforehand when the
        // same link must be handled again after a mode change.
        m_nCurrLink++;


        return (iRet);
    }

    /// <summary>
    /// Handles the end of the path. It may first order a walk to a change point, then an
    /// autotransfer or the final move to GetpEndPoint. Always returns 0.
    /// </summary>
    private Int32 Goto_UltimoLink()
    {
        TVector3 vec3End;
        vec3End = new TVector3();

        // With zero links there is no last link, and the code goes straight to the end-point move.
        TNodeLink pLink = m_pGeometricPath.GetnLinks() != 0 ? m_pGeometricPath.GetpLink(m_pGeometricPath.GetnLinks() - 1) : null;
        if ((pLink != null) && (pLink.DestNode.IsSector()) && (pLink.DestNode.bHayCambio))
        {
            if (m_bUsaInmersiones || m_bUsaRutaCambioAModoAgachado)
            {
                // Ordering the walk only when no change is pending and none was just done makes
                // the following Goto perform the change, and the one after that reach this method
                // with m_bAcaboDePasarDeModo set, so it moves on to the end point.
                if (!m_bOrdenDeCambio && !m_bAcaboDePasarDeModo)
                {
                    if (pLink.DestNode.enmTipoCambio == TPathNode.TTipoCambio.CHNG_ZAMBULLIMIENTO)
                        pLink.pPared.CalcDatosZambullirse(pLink.vec3Point, ref vec3End, ref m_vec3PosUsoMotor, ref m_vec3PosPosterior);
                    else
                        vec3End = pLink.DestNode.vec3PuntoCambioSrc;
                    if (m_bSeguimiento3D)
                    {
                        // Para seguimiento 3D se mete la posición para verse como si fuera obligada.
                        HazGotoVel3D(vec3End);
                    }
                    else
                    {
                        HazGotoVel2D(vec3End, m_pBicho.GetSector().TieneBichosEsquivables());
                    }
                    m_bOrdenDeCambio = true;
                    m_enmTipoCambio = pLink.DestNode.enmTipoCambio;
                    return (0);
                }

            }
        }
        // An autotransfer is ordered only if the bicho is not already in that sector. This branch
        // does not set m_bGottaStop.
        if ((pLink != null) && (pLink.DestNode.IsSectorAutoTransfer()) && (m_pBicho.GetSector() != pLink.DestNode.pOwnerSector))
        {
            m_pBicho.SetUltimoSectorAutoTransferPasado(m_pBicho.GetSector());
            m_pBicho.GetMotor().Autotransfer();
        }
        else
        {
            if (m_bSeguimiento3D)
                HazGotoVel3D(m_pGeometricPath.GetpEndPoint());
            else
                HazGotoVel2D(m_pGeometricPath.GetpEndPoint(), m_pBicho.GetSector().TieneBichosEsquivables());
            // The next completion in Run_GestionMotor ends following. The change flags are reset
            // for a later path.
            m_bGottaStop = true;
            m_bAcaboDePasarDeModo = false;
            m_bAcaboDePonermeDePie = false;
        }

        return (0);
    }

    /// <summary>
    /// Clears in-progress flags only if a following was active, and gives back apartable to the
    /// motor.
    /// </summary>
    private void ResetFollowing()
    {
        if (m_bAllowedFollowing)
        {
            m_bEsperandoEventoExternoAMotor = false;
            m_bAllowedFollowing = false;
            m_bGottaStop = false;
            m_bComienzoDesdePosEspecial = false;
            m_bEscalando = false;
            m_bEsCambioADepieEnTiempoReal = false;
            m_bFijarVelocidadNadarAlAcabarOrden = false;
            m_bEjecutandoCambio = false;
            m_enmEstado = TPathFollowerEstado.PFOL_PARADO;
            m_pBicho.GetMotor().SetApartable(true);
        }
    }


    /// <summary>
    /// Maps the motor state to the follower state. During an ABIERTA or CERRADA door wait, the
    /// result is PFOL_EJECUTANDO whatever the motor says. During T0–T2 the motor state decides,
    /// because those phases run motor orders. A wait with EV_NINGUNO gives PFOL_FALLADO.
    /// </summary>
    private TPathFollowerEstado CalcEstadoLocal(UInt32 EstadoMotor)
    {
        TPathFollowerEstado enmEstado;
        if (m_bEsperandoEventoExternoAMotor && m_enmTipoEvento != TTipoEvento.EV_PUERTA_SECTOR_AL_FINAL_T0 &&
            m_enmTipoEvento != TTipoEvento.EV_PUERTA_SECTOR_AL_FINAL_T1 && m_enmTipoEvento != TTipoEvento.EV_PUERTA_SECTOR_AL_FINAL_T2)
        {
            switch (m_enmTipoEvento)
            {
                case TTipoEvento.EV_PUERTA_SECTOR_ABIERTA:
                    enmEstado = TPathFollowerEstado.PFOL_EJECUTANDO;
                    break;
                case TTipoEvento.EV_PUERTA_SECTOR_CERRADA:
                    enmEstado = TPathFollowerEstado.PFOL_EJECUTANDO;
                    break;
                default:
                    enmEstado = TPathFollowerEstado.PFOL_FALLADO;
                    break;
            }
        }
        else
        {

            switch ((CMotor.TEstado)EstadoMotor)
            {
                case CMotor.TEstado.ST_SIN_HACER_NADA:
                    enmEstado = TPathFollowerEstado.PFOL_PARADO;
                    break;
                case CMotor.TEstado.ST_EJECUTANDO:
                    enmEstado = TPathFollowerEstado.PFOL_EJECUTANDO;
                    break;
                case CMotor.TEstado.ST_CUMPLIDO:
                    enmEstado = TPathFollowerEstado.PFOL_CUMPLIDO;
                    break;
                case CMotor.TEstado.ST_FALLADO:
                    enmEstado = TPathFollowerEstado.PFOL_FALLADO;
                    // A failed motor also calls NoUsareTransfer on the bicho.
                    m_pBicho.NoUsareTransfer();
                    break;
                default:
                    enmEstado = TPathFollowerEstado.PFOL_FALLADO;
                    break;
            }
        }

        return (enmEstado);
    }

    /// <summary>
    /// Handles a node that is a sector. It orders a walk to a change point when the node asks for a
    /// mode change, or an autotransfer, or a buscador move into another sector, or a plain move to
    /// the link point. Always returns 0.
    /// </summary>
    private Int32 TrataNodoSector(TPathNode pCurr, TNodeLink pLink, TNodeLink pNextLink, TVector3 pEndPoint)
    {

        TVector3 vec3;
        vec3 = new TVector3();

        // The change is ordered only when one of the change options is on and the change was not
        // just done, so the second pass over this node takes the else branch.
        if (pCurr.bHayCambio && (m_bUsaInmersiones || m_bUsaRutaCambioAModoAgachado) && !m_bAcaboDePasarDeModo)
        {
            m_bOrdenDeCambio = true;
            m_enmTipoCambio = pCurr.enmTipoCambio;
            // For CHNG_ZAMBULLIMIENTO the wall computes the walk target plus m_vec3PosUsoMotor and
            // m_vec3PosPosterior, which EjecutaOrdenCambioDeModo uses for the dive. Other changes
            // walk to vec3PuntoCambioSrc.
            if (m_enmTipoCambio == TPathNode.TTipoCambio.CHNG_ZAMBULLIMIENTO)
                pLink.pPared.CalcDatosZambullirse(pLink.vec3Point, ref vec3, ref m_vec3PosUsoMotor, ref m_vec3PosPosterior);
            else
                vec3 = pCurr.vec3PuntoCambioSrc;
            if (m_bSeguimiento3D)
            {
                // Para seguimiento 3D se mete la posición para que se vea como si estuviera obligada.
                HazGotoVel3D(vec3);
            }
            else
            {
                HazGotoVel2D(vec3, pCurr.pOwnerSector.TieneBichosEsquivables());
            }
            // For CHNG_ZAMBULLIMIENTO the link still advances, and the ZambulleteBuscador order
            // issued later carries on to m_vec3PosPosterior.
            if (m_enmTipoCambio != TPathNode.TTipoCambio.CHNG_ZAMBULLIMIENTO)
            {
                m_nCurrLink--; // porque Goto_NoUltimoLink incrementa el link antes de salir
            }
        }
        else
        {
            m_bOrdenDeCambio = false;
            if (pLink.DestNode.IsSectorAutoTransfer())
            {
                m_pBicho.SetUltimoSectorAutoTransferPasado(m_pBicho.GetSector());
                m_pBicho.GetMotor().Autotransfer();
            }
            else if (pLink.DestNode.IsSector() && (pLink.DestNode.pOwnerSector != m_pBicho.GetSector()))
            {
                TVector3 vec3NextPoint = (pLink.DestNode.bHayCambio && (m_bUsaInmersiones || m_bUsaRutaCambioAModoAgachado)) ? pLink.DestNode.vec3PuntoCambioSrc : (pNextLink != null ? pNextLink.vec3Point : pEndPoint);
                if (m_bSeguimiento3D)
                    HazGotoBuscador3D(pLink.vec3Point, pLink.pPared);
                else
                    HazGotoBuscador2D(pLink.vec3Point, pLink.pPared, vec3NextPoint, pCurr.pOwnerSector.TieneBichosEsquivables(), pLink.iTramo);
            }
            else
            {
                // For NODO_ENCARAMARSE and NODO_ACANTILADO the wall computes the approach point
                // and fills the motor positions that the next node's handler uses.
                switch (pLink.DestNode.enmType)
                {
                    case TPathNode.TTipoNodo.NODO_ENCARAMARSE:
                        pLink.pPared.CalcDatosEncaramarse(pLink.vec3Point, ref vec3, ref m_vec3PosUsoMotor, ref m_vec3PosPosterior);
                        break;
                    case TPathNode.TTipoNodo.NODO_ACANTILADO:
                        pLink.pPared.CalcDatosAcantilado(pLink.vec3Point, ref vec3, ref m_vec3PosUsoMotor, ref m_vec3PosPosterior);
                        break;
                    default:
                        vec3 = pLink.vec3Point;
                        break;
                }
                if (m_bSeguimiento3D)
                {
                    // Para seguimiento 3D se mete la posición degenerá en tipo no sector.
                    HazGotoVel3D(vec3);
                }
                else
                {
                    HazGotoVel2D(vec3, pCurr.pOwnerSector.TieneBichosEsquivables());
                }
            }
            m_bAcaboDePasarDeModo = false;
            m_bAcaboDePonermeDePie = false;
        }
        return (0);
    }

    /// <summary>
    /// Dispatches on node type. The result is 1 when either argument is null or the type is not
    /// listed, and Run_GestionMotor treats that as failure.
    /// </summary>
    private Int32 TrataNodoNoSector(TPathNode pCurr, TNodeLink pLink)
    {
        Int32 iRet = 1;
        if ((pCurr != null) && (pLink != null))
        {
            switch (pCurr.enmType)
            {
                case TPathNode.TTipoNodo.NODO_ESCALA:
                    iRet = TrataNodoNoSector_Escala(pCurr, pLink);
                    break;
                case TPathNode.TTipoNodo.NODO_ACCESO_ESCALA:
                    iRet = TrataNodoNoSector_AccesoEscala(pCurr, pLink);
                    break;
                case TPathNode.TTipoNodo.NODO_TRANSFER:
                    iRet = TrataNodoNoSector_Transfer(pCurr, pLink);
                    break;
                case TPathNode.TTipoNodo.NODO_BARRA:
                    iRet = TrataNodoNoSector_Barra(pCurr, pLink);
                    break;
                case TPathNode.TTipoNodo.NODO_VALLA:
                    iRet = TrataNodoNoSector_Valla(pCurr, pLink);
                    break;
                case TPathNode.TTipoNodo.NODO_ENCARAMARSE:
                    iRet = TrataNodoNoSector_Encaramarse(pCurr, pLink);
                    break;
                case TPathNode.TTipoNodo.NODO_PUERTA_SECTOR:
                    iRet = TrataNodoNoSector_PuertaSector(pCurr, pLink);
                    break;
                case TPathNode.TTipoNodo.NODO_ACANTILADO:
                    iRet = TrataNodoNoSector_Acantilado(pCurr, pLink);
                    break;
            }
        }

        return (iRet);
    }

    /// <summary>
    /// Always returns 0. With uIndex above 0 it orders attaching to the wall's escala, from water
    /// if the current sector EsTerrenoAcuatico. With uIndex 0 it orders Sube or Baja on the escala
    /// the motor already holds.
    /// </summary>
    private Int32 TrataNodoNoSector_Escala(TPathNode pCurr, TNodeLink pLink)
    {

        if (pCurr.uIndex > 0)
        {
            TPared pPared = pCurr.pOwnerSector.GetPared(pCurr.nParam);
            if (m_pBicho.GetSector().EsTerrenoAcuatico())
            {
                m_pBicho.GetMotor().PegateAEscalaDesdeAgua(pPared.GetEscala(), true);
            }
            else
            {
                m_pBicho.GetMotor().Escala(pPared.GetEscala(), true, m_pBicho.GetVelocidadEscalar());
                m_bEscalando = true;
            }
            m_bEjecutandoOrdenIninterrumpible = true;
        }
        else
        {
            TSector pNuevoSector = pLink.DestNode.pOwnerSector;
            CBicho pBichoEscala = m_pBicho.GetMotor().GetEscala();
            TInfoEscala pInfoEscala = pBichoEscala != null ? (TInfoEscala)pBichoEscala.GetInfoEspecial() : null;
            if (pInfoEscala != null)
            {
                // The end sector is the other-escenario sector when SubeAOtroEscenario is true,
                // otherwise GetSectorAlto. Reaching it means Sube; any other destination means
                // Baja.
                TSector pSectorFin = pInfoEscala.SubeAOtroEscenario() ? pInfoEscala.GetSectorSubidaOtroEscenario() : pInfoEscala.GetSectorAlto();
                if (pNuevoSector == pSectorFin)
                {
                    m_pBicho.GetMotor().Sube();
                }
                else
                {
                    m_pBicho.GetMotor().Baja();
                }
                m_bEjecutandoOrdenIninterrumpible = true;
            }
        }

        return (0);
    }

    private Int32 TrataNodoNoSector_AccesoEscala(TPathNode pCurr, TNodeLink pLink)
    {
        // nParam picks the entry by position in the sector's access list, as
        // GetAccesoEscalaDeSector counts it.
        m_pBicho.GetMotor().EscalaDesdeAcceso(GetAccesoEscalaDeSector(pCurr.pOwnerSector, pCurr.nParam), m_pBicho.GetVelocidadEscalar());
        m_bEjecutandoOrdenIninterrumpible = true;
        m_bEscalando = true;

        return (0);
    }

    /// <summary>
    /// Runs the bicho's LogicTransfer for this node's transfer, then reserves the next transfer
    /// further along the path.
    /// </summary>
    private Int32 TrataNodoNoSector_Transfer(TPathNode pCurr, TNodeLink pLink)
    {
        m_pBicho.LogicTransfer(pCurr.pOwnerSector.GetpTransfer());
        if (!m_bPasarPorDebajoDePuerta)
        {
            GestionEspecialTransfers();
        }

        return (0);
    }

    /// <summary>
    /// Issues no order and reports success.
    /// </summary>
    private Int32 TrataNodoNoSector_Barra(TPathNode pCurr, TNodeLink pLink)
    {
        return (0);
    }

    /// <summary>
    /// nParam indexes the sector's fence connectivity list. If the landing sector is deep water,
    /// the speed switches to swimming once the jump completes.
    /// </summary>
    private Int32 TrataNodoNoSector_Valla(TPathNode pCurr, TNodeLink pLink)
    {
        Int32 iRet = 0;
        TConectividadValla pConect = pCurr.pOwnerSector.m_pConectividadesPorValla.GetpElem((Int32)pCurr.nParam);
        m_pBicho.GetMotor().SaltaVallaBuscador(pConect.pValla, pConect.PosIni, pConect.PosFin);
        m_bEjecutandoOrdenIninterrumpible = true;
        m_bFijarVelocidadNadarAlAcabarOrden = pConect.pSectorFin.EsTerrenoAguaProfunda();
        return (iRet);
    }


    /// <summary>
    /// Uses the motor positions filled while handling the previous link, and asks for the teleport
    /// to m_vec3PosPosterior once the order completes.
    /// </summary>
    private Int32 TrataNodoNoSector_Encaramarse(TPathNode pCurr, TNodeLink pLink)
    {

        TPared pPared = pCurr.pOwnerSector.GetPared(pCurr.nParam);
        m_pBicho.GetMotor().Encaramate(pPared, m_vec3PosUsoMotor, m_vec3PosPosterior);
        m_bComienzoDesdePosEspecial = true;
        m_bEjecutandoOrdenIninterrumpible = true;

        return (0);
    }

    /// <summary>
    /// Sends the open message to the door and starts the ABIERTA wait, returning 0. The wait starts
    /// only when the door then reports state 0 or 2, or always when passing beneath doors. With no
    /// door, or any other state, it returns 1, which Run_GestionMotor treats as failure.
    /// </summary>
    private Int32 TrataNodoNoSector_PuertaSector(TPathNode pCurr, TNodeLink pLink)
    {
        CBicho pBichoPuertaSector;
        TInfoPuertaSector pInfoPuertaSector;
        Boolean bEsperandoParaRecorrerla = false;
        Int32 iRetMetodo = 1;
        pBichoPuertaSector = Globals.g_pMundo.GetPuertaSector(pCurr.pOwnerSector);
        pInfoPuertaSector = pBichoPuertaSector != null ? (TInfoPuertaSector)pBichoPuertaSector.GetInfoEspecial() : null;
        if (pInfoPuertaSector != null)
        {
            if (!m_bPasarPorDebajoDePuerta)
            {
                pBichoPuertaSector.RecibeMensaje((int)TMensaje.MSG_ABRE_PUERTASECTOR, m_pBicho);
                bEsperandoParaRecorrerla = pInfoPuertaSector.GetEstado() == 0 || pInfoPuertaSector.GetEstado() == 2;
            }
            else
            {
                bEsperandoParaRecorrerla = true;
            }

            if (bEsperandoParaRecorrerla)
            {
                // The bicho is made non-apartable while waiting at the door. Later door phases set
                // it back to apartable.
                m_pBicho.GetMotor().SetApartable(false);
                m_bEsperandoEventoExternoAMotor = true;
                m_enmTipoEvento = TTipoEvento.EV_PUERTA_SECTOR_ABIERTA;
                m_pInfoEvento = pBichoPuertaSector;
                iRetMetodo = 0;
            }
        }

        return (iRetMetodo);
    }

    /// <summary>
    /// Jumps from the wall. If the sector beyond the wall is deep water, the speed switches to
    /// swimming once the jump completes.
    /// </summary>
    private Int32 TrataNodoNoSector_Acantilado(TPathNode pCurr, TNodeLink pLink)
    {
        TPared pPared = pCurr.pOwnerSector.GetPared(pCurr.nParam);
        m_pBicho.GetMotor().SaltaPorAcantilado(pPared);
        m_bEjecutandoOrdenIninterrumpible = true;
        m_bFijarVelocidadNadarAlAcabarOrden = pPared.pOtroSector.EsTerrenoAguaProfunda();

        return (0);
    }

    /// <summary>
    /// Orders a 3D move whose Z comes from the current slope. With a slope giving 1.25, a target at
    /// z 1 is raised to 1.25, while a target at z 2 is kept above the slope and lifted to 2.3.
    /// </summary>
    private void HazGotoVel3D(TVector3 pPos)
    {
        UInt32 uFlags = 0;
        if (m_bEncaramienosIniciales)
            uFlags |= (UInt32)CMotor.TMiFlag.MOV_ENCARAM_INICIAL;
        if (m_bCorriendo)
            uFlags |= (UInt32)CMotor.TMiFlag.MOV_CORRIENDO;
        if (m_bMovimientoFluido)
            uFlags |= (UInt32)CMotor.TMiFlag.MOV_FLUIDO;

        // Con el seguimiento a tres dimensiones, al destino se le mete la Z que debería traer encima en ese punto,
        // teniendo en cuenta la inclinación.
        TVector3 v3AjustaPos = pPos;
        Single fZDest = CalcZ();
        if (fZDest < v3AjustaPos.z)
        {
            v3AjustaPos.z += 0.3f;
        }
        else
        {
            v3AjustaPos.z = fZDest;
        }

        m_pBicho.GetMotor().Goto3D(v3AjustaPos, m_fSpeed, uFlags);

    }
    /// <summary>
    /// Builds the movement flags from the options copied in Start. Bicho avoidance selects the
    /// GotoVelEsquiv variant.
    /// </summary>
    private void HazGotoVel2D(TVector3 pPos, Boolean bEsquivables)
    {
        UInt32 uFlags = 0;
        if (m_bEncaramienosIniciales)
            uFlags |= (UInt32)CMotor.TMiFlag.MOV_ENCARAM_INICIAL;
        if (m_bCorriendo)
            uFlags |= (UInt32)CMotor.TMiFlag.MOV_CORRIENDO;
        if (m_bMovimientoFluido)
            uFlags |= (UInt32)CMotor.TMiFlag.MOV_FLUIDO;
        if (bEsquivables)
            m_pBicho.GetMotor().GotoVelEsquiv(pPos, m_fSpeed, uFlags);
        else
            m_pBicho.GetMotor().GotoVel(pPos, m_fSpeed, uFlags);
    }

    /// <summary>
    /// 3D buscador move with the same Z adjustment as HazGotoVel3D. Nothing is ordered when there
    /// is no wall.
    /// </summary>
    private void HazGotoBuscador3D(TVector3 pPos, TPared pPared)
    {
        if (pPared != null)
        {
            UInt32 uFlags = 0;
            if (m_bEncaramienosIniciales)
                uFlags |= (UInt32)CMotor.TMiFlag.MOV_ENCARAM_INICIAL;
            if (m_bCorriendo)
                uFlags |= (UInt32)CMotor.TMiFlag.MOV_CORRIENDO;
            if (m_bMovimientoFluido)
                uFlags |= (UInt32)CMotor.TMiFlag.MOV_FLUIDO;

            // Con el seguimiento a tres dimensiones, al destino se le mete la Z que debería traer encima en ese punto,
            // teniendo en cuenta la inclinación.
            TVector3 v3AjustaPos = pPos;
            Single fZDest = CalcZ();
            if (fZDest < v3AjustaPos.z)
            {
                v3AjustaPos.z += 0.3f;
            }
            else
            {
                v3AjustaPos.z = fZDest;
            }
            m_pBicho.GetMotor().GotoBuscador3D(v3AjustaPos, pPared, m_fSpeed, uFlags);
        }
    }
    /// <summary>
    /// Nothing is ordered when there is no wall. iTramo reaches only the avoidance variant; the
    /// default -1 is used by the door phases.
    /// </summary>
    private void HazGotoBuscador2D(TVector3 pPos, TPared pPared, TVector3 pNextPoint, Boolean bEsquivables, Int32 iTramo = -1)
    {
        UInt32 uFlags = 0;
        if (pPared != null)
        {
            if (m_bEncaramienosIniciales)
                uFlags |= (UInt32)CMotor.TMiFlag.MOV_ENCARAM_INICIAL;
            if (m_bCorriendo)
                uFlags |= (UInt32)CMotor.TMiFlag.MOV_CORRIENDO;
            if (m_bMovimientoFluido)
                uFlags |= (UInt32)CMotor.TMiFlag.MOV_FLUIDO;
            if (bEsquivables)
                m_pBicho.GetMotor().GotoBuscEsquiv(pPos, pPared, m_fSpeed, pNextPoint, uFlags, iTramo);
            else
                m_pBicho.GetMotor().GotoBuscador(pPos, pPared, m_fSpeed, pNextPoint, uFlags);
        }
    }


    /// <summary>
    /// Performs the pending change and clears the order. Each branch skips the motor call when the
    /// bicho is already in the target physical state. m_bEjecutandoCambio records whether the motor
    /// took a running order, and m_bAcaboDePasarDeModo blocks a repeat at the same node.
    /// </summary>
    private void EjecutaOrdenCambioDeModo()
    {
        if (m_bOrdenDeCambio)
        {
            if (m_enmTipoCambio == TPathNode.TTipoCambio.CHNG_ZAMBULLIMIENTO)
            {
                if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_NADANDO)
                {
                    TAngulo Ang0;
                    Ang0 = new TAngulo();

                    TVector3 vec3SentancioPos;
                    vec3SentancioPos = new TVector3();
                    // Direction from the use position to the later position. The same angle is
                    // given for both ends of the ZambulleteBuscador order.
                    GlobalMembers.SubVector(ref vec3SentancioPos, m_vec3PosPosterior, m_vec3PosUsoMotor);

                    Ang0.SetFromVector(vec3SentancioPos.x, vec3SentancioPos.y);
                    // Both sectors are searched near the computed points, starting from the
                    // bicho's position and sector.
                    TSector pSectorActual = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, m_vec3PosUsoMotor, m_pBicho.GetSector());
                    TSector pSectorFin = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, m_vec3PosPosterior, m_pBicho.GetSector());
                    m_pBicho.GetMotor().ZambulleteBuscador(m_vec3PosUsoMotor, pSectorActual, Ang0, m_vec3PosPosterior, pSectorFin, Ang0, !m_bATodaHostia);
                    SetSpeedInterna(GetVelocidadEnCartesianas(m_pBicho, (m_bCorriendo ? TTipoVelocidadFollower.TVF_NADAR_RAPIDO : TTipoVelocidadFollower.TVF_NADAR)));
                }
                m_bEjecutandoCambio = (m_pBicho.GetMotor().GetEstado() == CMotor.TEstado.ST_EJECUTANDO);
                m_bAcaboDePasarDeModo = true;
            }
            else if (m_enmTipoCambio == TPathNode.TTipoCambio.CHNG_NADAR)
            {
                if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_NADANDO)
                {
                    SetSpeedInterna(GetVelocidadEnCartesianas(m_pBicho, (m_bCorriendo ? TTipoVelocidadFollower.TVF_NADAR_RAPIDO : TTipoVelocidadFollower.TVF_NADAR)));
                    m_pBicho.GetMotor().SetModoNadar();
                }
                m_bEjecutandoCambio = (m_pBicho.GetMotor().GetEstado() == CMotor.TEstado.ST_EJECUTANDO);
                m_bAcaboDePasarDeModo = true;
            }
            else if (m_enmTipoCambio == TPathNode.TTipoCambio.CHNG_ANDAR)
            {
                // CHNG_ANDAR becomes a crouch change for a bicho that prefers crouching, with the
                // TVF_ARRASTRARSE speed.
                if (m_pBicho.EstaPreferentementeAgachado())
                {
                    if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_AGACHADO)
                    {
                        SetSpeedInterna(GetVelocidadEnCartesianas(m_pBicho, TTipoVelocidadFollower.TVF_ARRASTRARSE));
                        m_pBicho.GetMotor().SetModoAgachado();
                    }
                }
                else if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ANDANDO)
                {
                    SetSpeedInterna(GetVelocidadEnCartesianas(m_pBicho, (m_bCorriendo ? TTipoVelocidadFollower.TVF_CORRER : TTipoVelocidadFollower.TVF_ANDAR)));
                    m_pBicho.GetMotor().SetModoAndar();
                }
                m_bEjecutandoCambio = (m_pBicho.GetMotor().GetEstado() == CMotor.TEstado.ST_EJECUTANDO);
                m_bAcaboDePasarDeModo = true;
            }
            else if (m_enmTipoCambio == TPathNode.TTipoCambio.CHNG_AGACHA)
            {
                if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_AGACHADO)
                {
                    SetSpeedInterna(GetVelocidadEnCartesianas(m_pBicho, TTipoVelocidadFollower.TVF_ARRASTRARSE));
                    m_pBicho.GetMotor().SetModoAgachado();
                }
                m_bEjecutandoCambio = (m_pBicho.GetMotor().GetEstado() == CMotor.TEstado.ST_EJECUTANDO);
                m_bAcaboDePasarDeModo = true;
            }
            m_bOrdenDeCambio = false;
        }

    }

    /// <summary>
    /// Switches to walking with the walk or run speed. It marks the stand-up so Goto does not
    /// repeat it, and so Run_GestionMotor sets the speed again when the motor finishes.
    /// </summary>
    private void GestionaPonerseDePie()
    {
        SetSpeedInterna(GetVelocidadEnCartesianas(m_pBicho, (m_bCorriendo ? TTipoVelocidadFollower.TVF_CORRER : TTipoVelocidadFollower.TVF_ANDAR)));
        m_pBicho.GetMotor().SetModoAndar();
        m_bEjecutandoCambio = (m_pBicho.GetMotor().GetEstado() == CMotor.TEstado.ST_EJECUTANDO);
        m_bAcaboDePonermeDePie = true;
        m_bEsCambioADepieEnTiempoReal = true;
    }


    /// <summary>
    /// Internal speed changes bypass m_bCorriendo, which SetSpeed would also overwrite.
    /// </summary>
    private void SetSpeedInterna(Single fSpeed)
    {
        m_fSpeed = fSpeed;
    }

    /// <summary>
    /// Returns 0 once the point list is built and the first slope is computed from m_uCurrPunto3D,
    /// and 1 otherwise. Start does nothing on 1.
    /// </summary>
    private Int32 InicializaSeguimiento3D()
    {
        Int32 iRet = 1;
        if (m_bSeguimiento3D && (InitListaPuntosRuta3D() == 0))
        {
            CalcZDestinoParcial(m_uCurrPunto3D);
            m_UltimaPosBicho = m_pBicho.m_DescPos.Posicion;
            iRet = 0;
        }
        return (iRet);
    }

    /// <summary>
    /// Builds GetnLinks()+2 points. Example: init (0,0,0), links at (3,4,1) and (3,10,1), end
    /// (6,14,4) give distances 0, 5, 11, 16 and heights 0, 1, 1, 4. Distances are XY only, so
    /// height does not count towards them.
    /// </summary>
    private Int32 InitListaPuntosRuta3D()
    {
        Int32 iRet = 1;
        UInt32 uNumPuntosNecesarios = m_pGeometricPath.GetnLinks() + 2;
        Single fSum = 0;
        TVector3 v3Aki;
        v3Aki = new TVector3();
        // A larger existing array is reused and only its first entries are rewritten.
        if ((m_pListaPuntosRuta3D == null) || (m_uNumPuntosRuta3D < uNumPuntosNecesarios))
        {
            m_pListaPuntosRuta3D = Arrays.NewArray<TPuntoRuta3D>(uNumPuntosNecesarios);
        }
        if (m_pListaPuntosRuta3D != null)
        {
            m_uNumPuntosRuta3D = uNumPuntosNecesarios;
            for (UInt32 i = 0; i < uNumPuntosNecesarios; i++)
            {
                if (i == 0)
                {
                    m_pListaPuntosRuta3D[i].fDistRecorridaHastaAki = 0;
                    m_pListaPuntosRuta3D[i].fZAki = m_pGeometricPath.GetpInitPoint().z;
                    v3Aki = m_pGeometricPath.GetpInitPoint();
                }
                else if (i < (m_pGeometricPath.GetnLinks() + 1))
                {
                    TNodeLink pLink = m_pGeometricPath.GetpLink(i - 1);
                    fSum += GlobalMembers.DistVectorXY(v3Aki, pLink.vec3Point);
                    m_pListaPuntosRuta3D[i].fDistRecorridaHastaAki = fSum;
                    m_pListaPuntosRuta3D[i].fZAki = pLink.vec3Point.z;
                    v3Aki = pLink.vec3Point;
                }
                else
                {
                    fSum += GlobalMembers.DistVectorXY(v3Aki, m_pGeometricPath.GetpEndPoint());
                    m_pListaPuntosRuta3D[i].fDistRecorridaHastaAki = fSum;
                    m_pListaPuntosRuta3D[i].fZAki = m_pGeometricPath.GetpEndPoint().z;
                }
            }
            iRet = 0;
        }

        return (iRet);
    }
    /// <summary>
    /// From point uInicio, chooses the later point seen at the steepest upward angle in the
    /// distance–height plane, so no later point lies above the resulting line. With the list above
    /// and uInicio 0 the angles are 11.3°, 5.2° and 14.0°, so point 3 is chosen with slope 4/16 =
    /// 0.25. Returns that point's height; nothing changes when uInicio is the last point.
    /// </summary>
    private Single CalcZDestinoParcial(UInt32 uInicio)
    {
        Single fZRet = 0;
        if (uInicio < m_uNumPuntosRuta3D - 1)
        {
            m_uPuntoDestinoRuta3D = m_uNumPuntosRuta3D - 1;
            fZRet = m_pListaPuntosRuta3D[m_uPuntoDestinoRuta3D].fZAki;
            m_fZ0 = m_pListaPuntosRuta3D[uInicio].fZAki;
            m_fD0 = m_pListaPuntosRuta3D[uInicio].fDistRecorridaHastaAki;
            Single fNumerador = fZRet - m_pListaPuntosRuta3D[uInicio].fZAki;
            Single fDenominador = m_pListaPuntosRuta3D[m_uPuntoDestinoRuta3D].fDistRecorridaHastaAki - m_pListaPuntosRuta3D[uInicio].fDistRecorridaHastaAki;
            // Two points at the same distance give a fixed slope of 1000 instead of dividing by
            // zero.
            m_fPendiente = fDenominador != 0 ? fNumerador / fDenominador : 1000;
            Single fMaxAngle = -1000;
            TAngulo AngAki;
            AngAki = new TAngulo();
            for (UInt32 i = uInicio + 1; i < m_uNumPuntosRuta3D; i++)
            {
                Single fNAki = m_pListaPuntosRuta3D[i].fZAki - m_pListaPuntosRuta3D[uInicio].fZAki;
                Single fDAki = m_pListaPuntosRuta3D[i].fDistRecorridaHastaAki - m_pListaPuntosRuta3D[uInicio].fDistRecorridaHastaAki;
                AngAki.SetAtan2(fNAki, fDAki);
                Single fAnguloAki = AngAki.GetGrados();
                if (fAnguloAki > fMaxAngle)
                {
                    fZRet = m_pListaPuntosRuta3D[i].fZAki;
                    fMaxAngle = fAnguloAki;
                    m_uPuntoDestinoRuta3D = i;
                    m_fPendiente = fDAki != 0 ? fNAki / fDAki : 1000;
                }
            }
        }
        return (fZRet);
    }

    /// <summary>
    /// Height of the slope line at the cursor point: Z0 + slope × (distance − D0). With Z0 0, D0 0,
    /// slope 0.25 and point 1 at distance 5, it gives 1.25. It is 0 outside 3D mode.
    /// </summary>
    private Single CalcZ()
    {
        Single fZRet = 0;
        if (m_bSeguimiento3D)
        {
            fZRet = m_fZ0 + m_fPendiente * (m_pListaPuntosRuta3D[m_uCurrPunto3D].fDistRecorridaHastaAki - m_fD0);
        }
        return (fZRet);
    }

    /// <summary>
    /// Releases the bicho's current transfer, then reserves the next transfer node after the last
    /// one handled. Example: with transfers at nodes 2 and 5, the first call reserves 2, the next
    /// reserves 5, and a third only releases. The counter drops even when no node is found.
    /// </summary>
    private void GestionEspecialTransfers()
    {
        m_pBicho.NoUsareTransfer();
        if (m_uNumTransfersPorTratar != 0)
        {
            // Buscamos el siguiente transfer del camino tras el último tratado
            CBicho pTransferIns = null;

            // Casting -1+1 gives 0, so the first scan starts at node 0.
            for (UInt32 indice = (UInt32)(m_iIndiceUltimoTransfer + 1); (pTransferIns == null) && (indice < m_pGeometricPath.GetnNodes()); indice++)
            {
                TPathNode pAki = m_pGeometricPath.GetpNode(indice);
                if (pAki.IsTransfer())
                {
                    pTransferIns = pAki.pOwnerSector.GetpTransfer();
                    m_iIndiceUltimoTransfer = (Int32)indice;
                }
            }
            if (pTransferIns != null)
            {
                m_pBicho.UsareTransfer(pTransferIns, CBicho.TUsoTransfer.UTR_PASAR);
            }
            m_uNumTransfersPorTratar--;
        }
    }
    /// <summary>
    /// Finds the walls between the start side and the door and between the door and the far side.
    /// It then crosses each wall with the line from p0 towards p1 to get the two crossing points,
    /// with heights. Returns 0 when these are found, 1 when an argument is null or a wall is
    /// missing.
    /// </summary>
    private Int32 CalcParedesYPuntosPuertaSector(CBicho pBichoPuertaSector, TDescriptorPosicion p0, TDescriptorPosicion p1)
    {
        Int32 iRetMetodo = 1;
        if ((pBichoPuertaSector != null) && (p0 != null) && (p1 != null))
        {
            TVector2 v0 = new TVector2(p0.Posicion.x, p0.Posicion.y);
            TVector2 v1 = new TVector2(p1.Posicion.x, p1.Posicion.y);
            m_v3Inicio = p0.Posicion;
            m_v3Fin = p1.Posicion;
            m_pPared0 = CalcParedComun(p0.pSector, pBichoPuertaSector.GetSector()); // Se anda desde el sector bicho0 hasta la puerta
            m_pPared1 = CalcParedComun(pBichoPuertaSector.GetSector(), p1.pSector); // Se anda desde la puerta hasta el sector bicho1.
            TVector2 Veje = new TVector2(p1.Posicion.x - p0.Posicion.x, p1.Posicion.y - p0.Posicion.y);
            if ((m_pPared0 != null) && (m_pPared1 != null))
            {
                TVector2 v0Buscado;
                v0Buscado = new TVector2();
                TVector2 v1Buscado;
                v1Buscado = new TVector2();
                // Both intersections use the same origin v0 and direction Veje, so the two points
                // lie on one line through the door.
                UtilGeometry.GEOM_CalculateSegmentSemilineIntersection(m_pPared0.pV0.Coords, m_pPared0.pV1.Coords, v0, Veje, ref v0Buscado);
                UtilGeometry.GEOM_CalculateSegmentSemilineIntersection(m_pPared1.pV0.Coords, m_pPared1.pV1.Coords, v0, Veje, ref v1Buscado);
                m_v3Pos0 = new TVector3(v0Buscado.x, v0Buscado.y, m_pPared0.pSector.GetAltura(v0Buscado.x, v0Buscado.y));
                m_v3Pos1 = new TVector3(v1Buscado.x, v1Buscado.y, m_pPared1.pSector.GetAltura(v1Buscado.x, v1Buscado.y));
                iRetMetodo = 0;
                // Passing beneath a door pulls each point towards the centre of its outer sector:
                // pared0's own sector, and the sector of pared1's twin. Then, if a point falls
                // inside an avoidable volume, it is moved out along the segment back towards the
                // start or end position.
                if (m_bPasarPorDebajoDePuerta)
                {
                    iRetMetodo = 1;
                    m_pPared0.pSector.TiraHaciaCentroide(ref m_v3Pos0);
                    m_pPared1.GetGemela().pSector.TiraHaciaCentroide(ref m_v3Pos1);
                    m_v3Pos0.z = m_pPared0.pSector.GetAltura(m_v3Pos0);
                    m_v3Pos1.z = m_pPared1.GetGemela().pSector.GetAltura(m_v3Pos1);
                    // Lo primero que se comprueba es que al acercarnos a la puerta no entramos en otro volumen esquivable
                    TAlgoEsquivable pAlgo0 = m_pPared0.pSector.CalcAlgoEsquivableContenedorDePunto(m_v3Pos0);
                    if (pAlgo0 != null)
                    {
                        Veje = new TVector2(m_v3Inicio.x, m_v3Inicio.y); // OJO!!!! Nos aseguramos que nos queda fuera de éste sector, para que compruebe bien el segmento.
                        v0 = new TVector2(m_v3Pos0.x, m_v3Pos0.y);
                        GlobalMembers.SubVector(ref Veje, Veje, v0);
                        if (CVolColision.CalcIntersecciones2DSegmentoConVolumen(v0, Veje, pAlgo0.GetVolColision(),
                                                                                 pAlgo0.GetPosicion(), pAlgo0.GetAngulo(), m_afLambdas, m_aCortes) == 1)
                        {
                            // The first cut of the segment with the volume is pushed 0.1 further
                            // along Veje. The point is accepted only while that stays before the
                            // segment leaves the sector. With v0 (2,0), Veje (−4,0) and cut 0.25,
                            // the new point is (0.6,0).
                            m_afLambdas[0] += 0.1f;
                            TPared pParedIrse0 = null;
                            if (m_pPared0.pSector.GetMapa().GetLambdaSalidaSector(m_pPared0.pSector, v0, Veje, ref pParedIrse0) > m_afLambdas[0])
                            {
                                m_v3Pos0.x = v0.x + Veje.x * m_afLambdas[0];
                                m_v3Pos0.y = v0.y + Veje.y * m_afLambdas[0];
                                m_v3Pos0.z = m_pPared0.pSector.GetAltura(m_v3Pos0);
                                iRetMetodo = 0;
                            }
                        }
                    }
                    else
                    {
                        iRetMetodo = 0;// No tiene fallo.
                    }

                    // Y ahora el punto 1
                    pAlgo0 = m_pPared1.GetGemela().pSector.CalcAlgoEsquivableContenedorDePunto(m_v3Pos1);
                    if ((pAlgo0 != null) && (iRetMetodo == 0))
                    {
                        iRetMetodo = 1;
                        Veje = new TVector2(m_v3Fin.x, m_v3Fin.y); // OJO!!!! Nos aseguramos que nos queda fuera de éste sector, para que compruebe bien el segmento.
                        v1 = new TVector2(m_v3Pos1.x, m_v3Pos1.y);
                        GlobalMembers.SubVector(ref Veje, Veje, v1);
                        if (CVolColision.CalcIntersecciones2DSegmentoConVolumen(v1, Veje, pAlgo0.GetVolColision(),
                                                                                 pAlgo0.GetPosicion(), pAlgo0.GetAngulo(), m_afLambdas, m_aCortes) == 1)
                        {
                            m_afLambdas[0] += 0.1f;
                            TPared pParedIrse1 = null;
                            // Intersección con al menos una de las paredes.
                            if (m_pPared1.GetGemela().pSector.GetMapa().GetLambdaSalidaSector(m_pPared1.GetGemela().pSector, v1, Veje, ref pParedIrse1) > m_afLambdas[0])
                            {
                                m_v3Pos1.x = v1.x + Veje.x * m_afLambdas[0];
                                m_v3Pos1.y = v1.y + Veje.y * m_afLambdas[0];
                                m_v3Pos1.z = m_pPared1.GetGemela().GetSector().GetAltura(m_v3Pos1);
                                iRetMetodo = 0;
                            }
                        }
                    }
                    else
                    {
                        iRetMetodo = 0;// No tiene fallo.
                    }
                }
            }
        }

        return (iRetMetodo);
    }


    /// <summary>
    /// First wall of pSrc whose other side is pDest. Null when either sector is null or no such
    /// wall exists.
    /// </summary>
    private TPared CalcParedComun(TSector pSrc, TSector pDest)
    {
        if (pSrc != null && pDest != null)
        {
            for (UInt32 i = 0; i < pSrc.GetNumParedes(); i++)
            {
                TPared pPared = pSrc.GetPared(i);
                if (pPared != null && pPared.pOtroSector == pDest)
                {
                    return (pPared);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Dispatches the active door phase with the door bicho and its info. Nothing runs once
    /// following is no longer allowed.
    /// </summary>
    private void Run_GestionEventos()
    {
        if (m_bEsperandoEventoExternoAMotor && m_bAllowedFollowing)
        {
            switch (m_enmTipoEvento)
            {
                case TTipoEvento.EV_NINGUNO:
                    break;
                case TTipoEvento.EV_PUERTA_SECTOR_ABIERTA:
                    Run_GestionEventos_PuertaSectorAbierta((CBicho)m_pInfoEvento, (TInfoPuertaSector)(((CBicho)(m_pInfoEvento)).GetInfoEspecial()));
                    break;
                case TTipoEvento.EV_PUERTA_SECTOR_AL_FINAL_T0:
                    Run_GestionEventos_PuertaSectorAlFinalT0((CBicho)m_pInfoEvento, (TInfoPuertaSector)(((CBicho)(m_pInfoEvento)).GetInfoEspecial()));
                    break;
                case TTipoEvento.EV_PUERTA_SECTOR_AL_FINAL_T1:
                    Run_GestionEventos_PuertaSectorAlFinalT1((CBicho)m_pInfoEvento, (TInfoPuertaSector)(((CBicho)(m_pInfoEvento)).GetInfoEspecial()));
                    break;
                case TTipoEvento.EV_PUERTA_SECTOR_AL_FINAL_T2:
                    Run_GestionEventos_PuertaSectorAlFinalT2((CBicho)m_pInfoEvento, (TInfoPuertaSector)(((CBicho)(m_pInfoEvento)).GetInfoEspecial()));
                    break;
                case TTipoEvento.EV_PUERTA_SECTOR_CERRADA:
                    Run_GestionEventos_PuertaSectorCerrada((CBicho)m_pInfoEvento, (TInfoPuertaSector)(((CBicho)(m_pInfoEvento)).GetInfoEspecial()));
                    break;
                default:
                    break;
            }
        }
    }


    /// <summary>
    /// Issues further orders while the motor is idle between them, bounded like the loop in Start.
    /// It stops at the first order that keeps the motor executing, at a door wait, or when
    /// following ends. It then sets m_enmEstado from the outcome.
    /// </summary>
    private void Run_GestionMotor()
    {
        CMotor.TEstado enmEstado;
        UInt32 nIndiceNodoActual, uNumLinksDelCamino;
        Int32 iMal = 1;
        if (m_bAllowedFollowing)
        {
            uNumLinksDelCamino = m_pGeometricPath.GetnLinks() + 1;
            nIndiceNodoActual = 0;

            enmEstado = m_pBicho.GetMotor().GetEstado();
            iMal = 0;
            while ((nIndiceNodoActual <= uNumLinksDelCamino) && m_bAllowedFollowing && !m_bEsperandoEventoExternoAMotor && (enmEstado != CMotor.TEstado.ST_EJECUTANDO))
            {
                switch (enmEstado)
                {
                    case CMotor.TEstado.ST_CUMPLIDO:
                        // Completion of any order ends the escala, stand-up and swim-speed cases
                        // and clears the per-order flags before deciding what comes next.
                        if (m_bEscalando)
                        {
                            m_bEscalando = false;
                        }
                        if (m_bEsCambioADepieEnTiempoReal)
                        {
                            SetSpeedInterna(GetVelocidadEnCartesianas(m_pBicho, (m_bCorriendo ? TTipoVelocidadFollower.TVF_CORRER : TTipoVelocidadFollower.TVF_ANDAR)));
                            m_bEsCambioADepieEnTiempoReal = false;
                        }
                        if (m_bFijarVelocidadNadarAlAcabarOrden)
                        {
                            SetSpeedInterna(GetVelocidadEnCartesianas(m_pBicho, (m_bCorriendo ? TTipoVelocidadFollower.TVF_NADAR_RAPIDO : TTipoVelocidadFollower.TVF_NADAR)));
                            m_bFijarVelocidadNadarAlAcabarOrden = false;
                        }
                        m_bEjecutandoOrdenIninterrumpible = false;
                        m_bEjecutandoCambio = false;
                        m_bFrenando = false;
                        // The final order has completed, so following ends. The motor state then
                        // maps to PFOL_CUMPLIDO through CalcEstadoLocal.
                        if (m_bGottaStop)
                        {
                            m_bAllowedFollowing = false;
                            m_bGottaStop = false;
                        }
                        else
                        {

                            if (m_bComienzoDesdePosEspecial)
                            {
                                // After an Encaramate, the bicho is teleported to
                                // m_vec3PosPosterior at the height of the nearest sector. The
                                // stored Z is kept when no sector is found.
                                TSector pSectorInicial = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, m_vec3PosPosterior, m_pBicho.GetSector());
                                m_vec3PosPosterior.z = pSectorInicial != null ? pSectorInicial.GetAltura(m_vec3PosPosterior) : m_vec3PosPosterior.z;
                                m_pBicho.GetMotor().Teleport(pSectorInicial, m_vec3PosPosterior, m_pBicho.GetAngulo(), true);
                                m_bComienzoDesdePosEspecial = false;
                            }
                            iMal = Goto();
                        }

                        break;
                    case CMotor.TEstado.ST_FALLADO:
                        m_bEjecutandoOrdenIninterrumpible = false;
                        m_bAllowedFollowing = false;
                        m_bGottaStop = false;
                        m_bFrenando = false;
                        m_pBicho.NoUsareTransfer();
                        iMal = 1;
                        if (m_bEscalando)
                        {
                            m_pBicho.GetMotor().DejaDeEscalar();
                            m_bEscalando = false;
                        }
                        break;
                    default:
                        break;
                }
                // A non-zero Goto result is handled like a motor failure and ends the loop.
                if (iMal == 0)
                {
                    enmEstado = m_pBicho.GetMotor().GetEstado();
                    nIndiceNodoActual++;
                }
                else
                {
                    enmEstado = CMotor.TEstado.ST_FALLADO;
                    m_bEjecutandoOrdenIninterrumpible = false;
                    m_bAllowedFollowing = false;
                    m_bGottaStop = false;
                    m_bFrenando = false;
                    m_pBicho.NoUsareTransfer();
                }
            }
            if (nIndiceNodoActual > uNumLinksDelCamino)
                m_enmEstado = TPathFollowerEstado.PFOL_FALLADO;
            else if (iMal == 0)
                m_enmEstado = CalcEstadoLocal((UInt32)enmEstado);
            else
                m_enmEstado = TPathFollowerEstado.PFOL_FALLADO;
        }
        else if (m_enmEstado == TPathFollowerEstado.PFOL_EJECUTANDO && EstaFrenando())
        {
            // After Frena, the motor is polled until the brake ends, which reports completion or
            // failure.
            enmEstado = m_pBicho.GetMotor().GetEstado();
            switch (enmEstado)
            {
                case CMotor.TEstado.ST_CUMPLIDO:
                    m_enmEstado = TPathFollowerEstado.PFOL_CUMPLIDO;
                    m_bEjecutandoOrdenIninterrumpible = false;
                    break;
                case CMotor.TEstado.ST_FALLADO:
                    m_enmEstado = TPathFollowerEstado.PFOL_FALLADO;
                    m_pBicho.NoUsareTransfer();
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Waits until the door is open, or goes on at once when passing beneath doors. It picks the
    /// near side by the bicho's sector, computes the crossing points, then starts phase T0 towards
    /// m_v3Pos0. If the points cannot be computed, following fails.
    /// </summary>
    private void Run_GestionEventos_PuertaSectorAbierta(CBicho pBichoPuertaSector, TInfoPuertaSector pInfoPuertaSector)
    {
        if (pBichoPuertaSector != null && pInfoPuertaSector != null)
        {
            if (m_bPasarPorDebajoDePuerta || pInfoPuertaSector.EstaAbierta())
            {
                TDescriptorPosicion p0, p1;
                // If the bicho is in the sector of GetPos0Inicial, that is the start side;
                // otherwise the two positions swap, so the crossing works from either side.
                if (m_pBicho.GetSector() == pInfoPuertaSector.GetPos0Inicial().pSector)
                {
                    p0 = pInfoPuertaSector.GetPos0Inicial();
                    p1 = pInfoPuertaSector.GetPos1Inicial();
                }
                else
                {
                    p0 = pInfoPuertaSector.GetPos1Inicial();
                    p1 = pInfoPuertaSector.GetPos0Inicial();
                }
                Int32 iRetGestionEventos = CalcParedesYPuntosPuertaSector(pBichoPuertaSector, p0, p1);
                if (iRetGestionEventos == 0)
                {
                    m_enmTipoEvento = TTipoEvento.EV_PUERTA_SECTOR_AL_FINAL_T0;
                    m_pBicho.GetMotor().SetApartable(true);
                    if (m_bPasarPorDebajoDePuerta)
                    {
                        HazGotoVel2D(m_v3Pos0, m_pBicho.GetSector().TieneBichosEsquivables());
                    }
                    else
                    {
                        HazGotoBuscador2D(m_v3Pos0, m_pPared0, m_v3Pos1, m_pBicho.GetSector().TieneBichosEsquivables());
                    }
                }
                else
                {
                    m_bEsperandoEventoExternoAMotor = false;
                    m_bAllowedFollowing = false;
                    m_bGottaStop = false;
                    m_bFrenando = false;
                    m_pBicho.NoUsareTransfer();
                    m_enmEstado = TPathFollowerEstado.PFOL_FALLADO;
                }
                m_bEjecutandoOrdenIninterrumpible = false;
            }
        }
    }

    /// <summary>
    /// Ends the door wait, so the next Run resumes the motor loop with the next link. m_nCurrLink
    /// already moved past the door node.
    /// </summary>
    private void Run_GestionEventos_PuertaSectorCerrada(CBicho pBichoPuertaSector, TInfoPuertaSector pInfoPuertaSector)
    {
        if (pBichoPuertaSector != null && pInfoPuertaSector != null)
        {
            m_bEsperandoEventoExternoAMotor = false;
            m_pBicho.GetMotor().SetApartable(true);
        }
    }

    /// <summary>
    /// When the move to m_v3Pos0 completes, it orders the buscador move through the door to
    /// m_v3Pos1 as phase T1. Passing beneath, it does not wait for the motor: the bicho is
    /// transferred straight to m_v3Pos1 and walks to m_v3Fin as phase T2.
    /// </summary>
    private void Run_GestionEventos_PuertaSectorAlFinalT0(CBicho pBichoPuertaSector, TInfoPuertaSector pInfoPuertaSector)
    {
        if (pBichoPuertaSector != null && pInfoPuertaSector != null)
        {
            CMotor.TEstado enmEstadoMotor = m_bPasarPorDebajoDePuerta ? CMotor.TEstado.ST_CUMPLIDO : m_pBicho.GetMotor().GetEstado();
            switch (enmEstadoMotor) // Cuando llegamos a la pos0 del player respecto de la puerta
            {                       // vamos a la posición opuesta a través de la puerta.
                case CMotor.TEstado.ST_CUMPLIDO:
                    if (m_bPasarPorDebajoDePuerta)
                    {
                        m_enmTipoEvento = TTipoEvento.EV_PUERTA_SECTOR_AL_FINAL_T2;
                        m_pBicho.Transfer(m_v3Pos1, m_pPared1.GetGemela().GetSector(), m_pBicho.GetAngulo());
                        HazGotoVel2D(m_v3Fin, m_pBicho.GetSector().TieneBichosEsquivables());
                    }
                    else
                    {
                        m_enmTipoEvento = TTipoEvento.EV_PUERTA_SECTOR_AL_FINAL_T1;
                        HazGotoBuscador2D(m_v3Pos1, m_pPared1, m_v3Fin, m_pBicho.GetSector().TieneBichosEsquivables());
                    }
                    break;
                case CMotor.TEstado.ST_FALLADO:
                    m_bAllowedFollowing = false;
                    m_bGottaStop = false;
                    m_bFrenando = false;
                    m_pBicho.NoUsareTransfer();
                    m_enmEstado = TPathFollowerEstado.PFOL_FALLADO;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// When the bicho reaches m_v3Pos1, it orders the final walk to m_v3Fin as phase T2.
    /// </summary>
    private void Run_GestionEventos_PuertaSectorAlFinalT1(CBicho pBichoPuertaSector, TInfoPuertaSector pInfoPuertaSector)
    {
        if (pBichoPuertaSector != null && pInfoPuertaSector != null)
        {
            switch (m_pBicho.GetMotor().GetEstado())
            {
                case CMotor.TEstado.ST_CUMPLIDO:
                    m_enmTipoEvento = TTipoEvento.EV_PUERTA_SECTOR_AL_FINAL_T2;
                    HazGotoVel2D(m_v3Fin, m_pBicho.GetSector().TieneBichosEsquivables());
                    break;
                case CMotor.TEstado.ST_FALLADO:
                    m_bAllowedFollowing = false;
                    m_bGottaStop = false;
                    m_bFrenando = false;
                    m_pBicho.NoUsareTransfer();
                    m_enmEstado = TPathFollowerEstado.PFOL_FALLADO;
                    break;
                default:
                    break;
            }
        }
    }


    /// <summary>
    /// When m_v3Fin is reached, it switches to CERRADA and handles it at once, so the wait ends in
    /// this same call.
    /// </summary>
    private void Run_GestionEventos_PuertaSectorAlFinalT2(CBicho pBichoPuertaSector, TInfoPuertaSector pInfoPuertaSector)
    {
        if (pBichoPuertaSector != null && pInfoPuertaSector != null)
        {
            switch (m_pBicho.GetMotor().GetEstado())
            {
                case CMotor.TEstado.ST_CUMPLIDO:
                    m_pBicho.GetMotor().SetApartable(false);
                    m_bEsperandoEventoExternoAMotor = true;
                    m_enmTipoEvento = TTipoEvento.EV_PUERTA_SECTOR_CERRADA;
                    m_pInfoEvento = pBichoPuertaSector;
                    Run_GestionEventos_PuertaSectorCerrada(pBichoPuertaSector, pInfoPuertaSector);
                    break;
                case CMotor.TEstado.ST_FALLADO:
                    m_bAllowedFollowing = false;
                    m_bGottaStop = false;
                    m_bFrenando = false;
                    m_pBicho.NoUsareTransfer();
                    m_enmEstado = TPathFollowerEstado.PFOL_FALLADO;
                    break;
                default:
                    break;
            }
        }
    }

    public Boolean EstaFrenando()
    {
        return (m_bFrenando);
    }

    public void SetEstado(TPathFollowerEstado Estado)
    {
        m_enmEstado = Estado;
    }


    /// <summary>
    /// True only during the ABIERTA phase, not during T0–T2.
    /// </summary>
    public Boolean EsperandoAQueSeAbraUnaPuerta()
    {
        return (m_bEsperandoEventoExternoAMotor && m_enmTipoEvento == TTipoEvento.EV_PUERTA_SECTOR_ABIERTA);
    }


    public Boolean EsperandoAQueSeCierreUnaPuerta()
    {
        return (m_bEsperandoEventoExternoAMotor && m_enmTipoEvento == TTipoEvento.EV_PUERTA_SECTOR_CERRADA);
    }


    /// <summary>
    /// The door bicho's sector during an ABIERTA or CERRADA wait, otherwise null.
    /// </summary>
    public TSector GetSectorPuertaQueNosHaceEsperar()
    {
        TSector pSectorPuertaSector = null;
        if (m_bEsperandoEventoExternoAMotor)
        {
            if (m_enmTipoEvento == TTipoEvento.EV_PUERTA_SECTOR_CERRADA || m_enmTipoEvento == TTipoEvento.EV_PUERTA_SECTOR_ABIERTA)
            {
                pSectorPuertaSector = ((CBicho)m_pInfoEvento).GetSector();
            }
        }

        return (pSectorPuertaSector);
    }

    public Boolean EjecutandoOrdenIninterrumpible()
    {
        return (m_bEjecutandoOrdenIninterrumpible);
    }



    /// <summary>
    /// Returns the entry at position param of the sector's access list, counting from 0. Null when
    /// the sector or list is null or param is past the end.
    /// </summary>
    private static CBicho GetAccesoEscalaDeSector(TSector pSector, UInt32 param)
    {
        if (pSector != null)
        {
            CLinkedListPtr<CBicho> MLinkedListAccEsc = Globals.g_pMundo.GetListaAccesosEscalaSector(pSector);

            if (MLinkedListAccEsc != null)
            {
                UInt32 uIndice = 0;
                for (LinkedListNode<CBicho> it = MLinkedListAccEsc.realList.First; it != null; it = it.Next)
                {
                    if(uIndice == param)
                    {
                        return it.Value;

                    }
                    uIndice++;
                }
            }
        }

        return null;
    }


    /// <summary>
    /// Uses the bicho's own speeds when it has prefixed ones, otherwise the built-in values. A type
    /// not listed gives 0.1.
    /// </summary>
    private static Single GetVelocidadEnCartesianas(CBicho pBicho, TTipoVelocidadFollower TipoVel)
    {
        Single fVelRet = 0.1f;
        if (pBicho.TieneVelocidadesPrefijadas())
        {
            switch (TipoVel)
            {
                case TTipoVelocidadFollower.TVF_ANDAR:
                    fVelRet = (pBicho.GetVelocidadAndar());
                    break;
                case TTipoVelocidadFollower.TVF_CORRER:
                    fVelRet = (pBicho.GetVelocidadCorrer());
                    break;
                case TTipoVelocidadFollower.TVF_ARRASTRARSE:
                    fVelRet = (pBicho.GetVelocidadArrastrarse());
                    break;
                case TTipoVelocidadFollower.TVF_NADAR:
                    fVelRet = (pBicho.GetVelocidadNadar());
                    break;
                case TTipoVelocidadFollower.TVF_NADAR_RAPIDO:
                    fVelRet = (pBicho.GetVelocidadNadarRapido());
                    break;
                case TTipoVelocidadFollower.TVF_BUCEAR:
                    fVelRet = (pBicho.GetVelocidadBucear());
                    break;
                case TTipoVelocidadFollower.TVF_BUCEAR_RAPIDO:
                    fVelRet = (pBicho.GetVelocidadBucearRapido());
                    break;
                case TTipoVelocidadFollower.TVF_TREPAR:
                    fVelRet = (pBicho.GetVelocidadTrepar());
                    break;
                default:
                    break;
            }

        }
        else
        {
            switch (TipoVel)
            {
                case TTipoVelocidadFollower.TVF_ANDAR:
                    fVelRet = (3.5f);
                    break;
                case TTipoVelocidadFollower.TVF_CORRER:
                    fVelRet = (5f);
                    break;
                case TTipoVelocidadFollower.TVF_ARRASTRARSE:
                    fVelRet = (2f);
                    break;
                case TTipoVelocidadFollower.TVF_NADAR:
                    fVelRet = (2.9f);
                    break;
                case TTipoVelocidadFollower.TVF_NADAR_RAPIDO:
                    fVelRet = (3.8f);
                    break;
                case TTipoVelocidadFollower.TVF_BUCEAR:
                    fVelRet = (2f);
                    break;
                case TTipoVelocidadFollower.TVF_BUCEAR_RAPIDO:
                    fVelRet = (3f);
                    break;
                case TTipoVelocidadFollower.TVF_TREPAR:
                    fVelRet = (2f);
                    break;
                default:
                    break;
            }
        }
        return (fVelRet);

    }

    /// <summary>
    /// One path point for 3D following: the XY distance travelled from the path start up to this
    /// point, and the height there.
    /// </summary>
    private class TPuntoRuta3D : ISavRWSerialise
    {
        public Single fDistRecorridaHastaAki;
        public Single fZAki;
        #region ISavRWSerialise
        public Int32 Serialise(ISavRW pRW)
        {
            fDistRecorridaHastaAki = pRW.savType(fDistRecorridaHastaAki);
            fZAki = pRW.savType(fZAki);
            return (0);
        }
        #endregion ISavRWSerialise
    };


}
