/*
 * Drives a unit that lays a cable trap between two points. A first order stores point 1 and walks
 * there; a second order stores point 2 and either starts laying at once, if the unit is already
 * waiting at point 1, or sets a flag so laying starts on arrival. Laying drops the trap at point 1
 * and moves the unit with the grappling cable, and each frame while the motor runs the trap is
 * sent its two end positions. Motor success tells the trap it is finished; motor failure or
 * cancellation puts the trap back in inventory or removes it. The state, both flags and both
 * points are reset by IniciaDesactivacion, while the cached trap reference stays set.
 */
using System;
using UnityEngine;

/*------------------------------------------
	Accin que realiza un bicho que puede tender una trampa de cable.
  ----------------------------------------*/
public class CAUTenderTrampaCable : CAcUsuario
{
    //// Tipos privados:
    private enum TEstado
    {
        INACTIVA,
        YENDO_PRIMER_PUNTO,
        /// <summary>
        /// Has no Run handler: the unit stays put until a V_TIENDE_TRAMPA_CABLE order arrives or
        /// the action is cancelled.
        /// </summary>
        ESPERANDO_SEGUNDO_PUNTO,
        COLOCANDO_TRAMPA_ENTRE_2_PUNTOS,
        FRENANDO
    }

    /// <summary>
    /// Added to the z of both ends sent to the trap each frame, so a point at z 0 is sent as z 15.
    /// </summary>
    private const float ALTURA_TRAMPA_CABLE = 15f;

    //// Atributos:
    // Generales:
    TEstado m_uEstado;

    /// <summary>
    /// Set only after the walk to point 1 was accepted; RellenaInfoAliado publishes point 1 while
    /// it is true.
    /// </summary>
    bool m_bRecibidoPrimerPunto;
    /// <summary>
    /// Marks that point 2 arrived while still walking to point 1, so Run_YendoAPrimerPunto lays the
    /// trap on arrival instead of waiting.
    /// </summary>
    bool m_bRecibidoSegundoPunto;

    /// <summary>
    /// A null pSector means the point is unset; GestionaOrdenTenderTrampa relies on this for both
    /// points.
    /// </summary>
    TDescriptorPosicion m_DescPosPunto1 = new TDescriptorPosicion();
    TDescriptorPosicion m_DescPosPunto2 = new TDescriptorPosicion();

    /// <summary>
    /// Kept between activations and checked again in PuedoTenderTrampaCable before each new first
    /// point.
    /// </summary>
    CBicho m_pTrampaCable;
    
    //// Métodos:
    // De construcción, destrucción, inicialización, etc.
    public CAUTenderTrampaCable()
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
    public override int Init(CMsb pMsb)
    {
        BorraVars();
        return(base.Init(pMsb));
    }
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return(base.Attach(pBicho, pComporUsuario));
    }
    public override void Run()
    {
        base.Run();
        // INACTIVA and ESPERANDO_SEGUNDO_PUNTO need no per-frame work, so they have no case here.
        switch (m_uEstado)
        {
            case TEstado.YENDO_PRIMER_PUNTO: Run_YendoAPrimerPunto(); break;
            case TEstado.COLOCANDO_TRAMPA_ENTRE_2_PUNTOS: Run_ColocandoTrampaEntre2Puntos(); break;
            case TEstado.FRENANDO: Run_Frenando(); break;
        }
    }
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bRes = true;
        switch (pOrdenUsuario.m_Verbo)
        {
            // Returns true for the verbs handled here and false for anything else; two verbs share
            // the cancel handler.
            case TOrdenUsuario.Verbo.Val.V_RECUERDA_PUNTO_TRAMPA_CABLE: GestionaOrdenPrimerPunto(pOrdenUsuario); break;
            case TOrdenUsuario.Verbo.Val.V_TIENDE_TRAMPA_CABLE: GestionaOrdenTenderTrampa(pOrdenUsuario);  break;
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
            case TOrdenUsuario.Verbo.Val.V_ANULA_TENDER_TRAMPA_CABLE:GestionaOrdenDejaDeIr(pOrdenUsuario); break;
            default: bRes = false ; break;
        }
        return (bRes);
    }

    public override bool RecibeMensaje(int iMensaje, System.Object objParam)
    {
        TMensaje uMsg = (TMensaje)iMensaje;
        bool bRes = true;

        switch (uMsg)
        {
            // The cable is released and the action ends without calling RecogeTrampa, so the trap
            // is not returned to inventory here.
            case TMensaje.MSG_LINEA_COLISION_DESTRUIDA:
                m_pBicho.GetMotor().SueltaCableGarfio();
                IniciaDesactivacion();
                break;
            default:
                bRes = false;
                break;
        }

        // Because of short-circuit evaluation the base class sees the message only when this class
        // did not handle it.
        return (bRes || base.RecibeMensaje(iMensaje, objParam));
    }
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }
    /// <summary>
    /// Motivo is not read; every call stops movement, frees the trap for transfer and clears both
    /// points and flags, but keeps m_pTrampaCable.
    /// </summary>
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        m_pComporUsuario.Para();
        m_pComporUsuario.ActivaIniciativaPropia(false);
        if (m_pTrampaCable != null)
            m_pTrampaCable.SetNoTransferiblePorUso(false);
        m_pBicho.GetMotor().SetApartable(true);
        m_bRecibidoPrimerPunto = m_bRecibidoSegundoPunto = false;
        m_DescPosPunto1.DP_NULL();
        m_DescPosPunto2.DP_NULL();
        m_uEstado = TEstado.INACTIVA;
    }

    public override bool CompruebaEstasActiva()
    {
        return ((m_uEstado != (int)TEstado.INACTIVA));
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
        return (true);
    }

    public override IdAU.Val GetId()
    {
        return (IdAU.Val.ID_AU_TENDERTRAMPACABLE);
    }
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);
        CContenedor pContenedor;
        pContenedor = m_pBicho.GetContenedor();
        if (pContenedor != null && pContenedor.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_TRAMPACABLE))
        {
            pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_CABLETRAMPA);
        }
        if (m_bRecibidoPrimerPunto)
        {
            pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_HAY_PUNTO_TRAMPA_CABLE);
            pInfoAliado.PosPrimerPuntoTrampaCable.CopyFrom(m_DescPosPunto1);
        }
        // Only raised while the cable is being laid, not while walking or waiting.
        if (m_uEstado == TEstado.COLOCANDO_TRAMPA_ENTRE_2_PUNTOS)
            pInfoAliado.FlagsGenerales2.Set(TInfoAliado.FL_GESTIONANDO_PUNTO_2_TRAMPA_CABLE);
    }

    /// <summary>
    /// When reading, all fields are reset first; the field order here must match between writing
    /// and reading.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk())
        {
            m_uEstado = (TEstado)_pRW.savType((System.Byte)m_uEstado);
            m_bRecibidoPrimerPunto = _pRW.savType(m_bRecibidoPrimerPunto);
            m_bRecibidoSegundoPunto = _pRW.savType(m_bRecibidoSegundoPunto);
            m_DescPosPunto1.Serialise(_pRW);
            m_DescPosPunto2.Serialise(_pRW);
            m_pTrampaCable = _pRW.savPtr(m_pTrampaCable);
        }
        return (0);
    }

    // Otros(propios):
    // Run
    private void Run_YendoAPrimerPunto()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                // Point 2 already received: lay at once; otherwise wait for it.
                if (m_bRecibidoSegundoPunto)
                {
                    //Ya he llegado, me pongo en mi nuevo estado a la espera de la orden
                    TiendeTrampa();
                    m_uEstado = TEstado.COLOCANDO_TRAMPA_ENTRE_2_PUNTOS;
                }
                else
                    m_uEstado = TEstado.ESPERANDO_SEGUNDO_PUNTO;
                
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                IniciaDesactivacion();
                break;
        }
    }
    /// <summary>
    /// Polls the motor rather than the movement manager, since laying is done by the grappling
    /// cable motion started in TiendeTrampa.
    /// </summary>
    private void Run_ColocandoTrampaEntre2Puntos()
    {
        switch (m_pBicho.GetMotor().GetEstado())
        {
            case CMotor.TEstado.ST_CUMPLIDO: 
                //Soltar el cable garfio.
                m_pBicho.GetMotor().SueltaCableGarfio();
                MandaMensajeTerminadoATrampaCable();
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;
            case CMotor.TEstado.ST_FALLADO:
                //Soltar el cable garfio.
                m_pBicho.GetMotor().SueltaCableGarfio();
                RecogeTrampa();
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;
            case CMotor.TEstado.ST_EJECUTANDO:
                // Sent every frame while moving so the trap tracks the unit's current position.
                MandaMensajeDeRecolocacionATrampa();
                break;
        
        }
    }

    private void Run_Frenando()
    {
        // Ends on any state other than executing, so both completed and failed braking finish the
        // action.
        if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
            IniciaDesactivacion();
    }

    private void GestionaOrdenPrimerPunto(TOrdenUsuario pOrdenUsuario)
    {
        // If the position has no sector the order is ignored and the current state is left as it
        // was.
        if( PuedoTenderTrampaCable() )
        {
            if (pOrdenUsuario.u.Pos.pSector != null)
            {
                //Vamos a por nuestro primer punto
                m_DescPosPunto1.CopyFrom(pOrdenUsuario.u.Pos);
                // Always walks, never runs, in the normal logical state; the trap is reserved and
                // the state changes only if the walk is accepted.
                if (m_pComporUsuario.VeteAPunto(m_DescPosPunto1.Posicion, m_DescPosPunto1.pSector, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL) == 0)
                {
                    m_pTrampaCable.SetNoTransferiblePorUso(true);
                    PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                    m_pComporUsuario.ActivaIniciativaPropia(true);
                    m_uEstado = TEstado.YENDO_PRIMER_PUNTO;
                    m_bRecibidoPrimerPunto = true;
                }
                else
                {
                    //No hemos sido capaces de tender la trampa de cable...
                    IniciaDesactivacion();
                }
           
            }
        }
        else
        {
            //No hemos sido capaces de tender la trampa de cable...
            IniciaDesactivacion();
        }

    }

    private void GestionaOrdenTenderTrampa(TOrdenUsuario pOrdenUsuario)
    {
        // Needs a stored point 1 and a valid order position; otherwise the order does nothing.
        if (m_DescPosPunto1.pSector != null && pOrdenUsuario.u.Pos.pSector != null)
        {
            // Point 2 is captured once: later orders do not overwrite it, and none are taken while
            // laying.
            if (m_DescPosPunto2.pSector == null && m_uEstado != TEstado.COLOCANDO_TRAMPA_ENTRE_2_PUNTOS)
            {
                m_DescPosPunto2.CopyFrom(pOrdenUsuario.u.Pos);
            }
            if (m_uEstado == TEstado.ESPERANDO_SEGUNDO_PUNTO)
            {
                //Estabamos esperando un 2 punto
                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                //No me puedo mover, estoy tendiendo la trampa
                m_pBicho.GetMotor().SetApartable(false);

                // The unit was made non-pushable just before, so it is not moved aside while the
                // cable is laid.
                TiendeTrampa();
                m_uEstado = TEstado.COLOCANDO_TRAMPA_ENTRE_2_PUNTOS;
            }
            else
            {
                // Still on the way to point 1 (or in another state), so only the flag is set for
                // Run_YendoAPrimerPunto.
                m_bRecibidoSegundoPunto = true;
            }
        }
    }

    private void GestionaOrdenDejaDeIr(TOrdenUsuario pOrdenUsuario)
    {
        switch (m_uEstado)
        {
            case TEstado.YENDO_PRIMER_PUNTO:
                m_pComporUsuario.Frena();
                m_uEstado = TEstado.FRENANDO;
                break;
            case TEstado.COLOCANDO_TRAMPA_ENTRE_2_PUNTOS:
                m_pBicho.GetMotor().SueltaCableGarfio();
                RecogeTrampa();
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;
            // Covers ESPERANDO_SEGUNDO_PUNTO, FRENANDO and INACTIVA: the action simply ends.
            default:
            IniciaDesactivacion();
            break;
        }
    }
    private bool PuedoTenderTrampaCable()
    {
       
        bool bRes = false;
        // A cached trap no longer held by this unit is dropped so a fresh one is searched for.
        if (m_pTrampaCable != null && m_pTrampaCable.GetBichoContenedorEnElQueEsta() != m_pBicho)
            m_pTrampaCable = null;
        if (m_pTrampaCable == null)
        {
            // The trap is looked up when none carried is cached, and the unit is then linked to it
            // as the one laying it.
            m_pTrampaCable = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_TRAMPACABLE);
        if (m_pTrampaCable != null)
            {
                ((TInfoTrampaCable)m_pTrampaCable.GetInfoEspecial()).pBichoQueMeTiende = m_pBicho;
                bRes = true;
            }

        }
        else
        {
            // The cached trap is usable only while this unit still contains it, and it is linked
            // again each time.
            bRes = (m_pTrampaCable.GetBichoContenedorEnElQueEsta() == m_pBicho);
            if (bRes)
                ((TInfoTrampaCable)m_pTrampaCable.GetInfoEspecial()).pBichoQueMeTiende = m_pBicho;
        }
        return (bRes);
    }

    private void TiendeTrampa()
    {
        //El primer paso de la operacin seria tender la trampa, habrian varias formas de hacer esto
        //1 - Decirle a la trampa que nos siga a la primera posicion, y desde 2, enviar una ordeb de veteaXdestino = b
        //2 - Ponerla a tender de una sola vez

        m_pTrampaCable.SetNoTransferiblePorUso(false);
        // Placed at point 1 without being drawn, in the unit's own escenario; it shows once the
        // position updates reach it.
        m_pBicho.SacaDeInventarioSinPintarEnPos(m_pTrampaCable, m_DescPosPunto1.Posicion, m_DescPosPunto1.pSector, m_pBicho.m_nEscenario);
        // From here the motor moves the unit with the grappling cable using both stored points,
        // and Run_ColocandoTrampaEntre2Puntos watches its state.
        m_pBicho.GetMotor().MueveteConCableGarfio(m_DescPosPunto2, m_DescPosPunto1);
        //Desde este punto,lo que toque lo hace el cablegarfio


    }

    private void MandaMensajeDeRecolocacionATrampa()
    {
        TMsgPosicionesTrampaCable pMsg = new TMsgPosicionesTrampaCable();
        // Pos1 stays fixed at point 1 while Pos2 follows the unit, so the trap spans from the
        // anchor to the unit as it moves.
        pMsg.Pos1.CopyFrom(m_DescPosPunto1);
        pMsg.Pos1.Posicion.z += ALTURA_TRAMPA_CABLE; //Es para que salga toda de golpe.
        pMsg.Pos2.CopyFrom(m_pBicho.GetDescPos_INSTANCE());
        pMsg.Pos2.Posicion.z += ALTURA_TRAMPA_CABLE;
        m_pTrampaCable.RecibeMensaje((int)TMensaje.MSG_ACTUALIZAR_POSICIONES, pMsg);
    }

    private void MandaMensajeTerminadoATrampaCable()
    {
        // The final end is point 2, not the unit's current position.
        m_pTrampaCable.RecibeMensaje((int)TMensaje.MSG_FIN_CAMINO, m_DescPosPunto2);
    }
    //Si no se ha colocado la trampa se recoge, es el caso de haberse cancelado la operacin
    private void RecogeTrampa()
    {
        // If the trap fits, it is unlinked and inserted with the before and after updates; if its
        // special info is null nothing happens.
        if (m_pBicho.CompruebaSiCabeEnInventario(m_pTrampaCable))
        {
            TInfoTrampaCable pInfoTrampaCable = (TInfoTrampaCable)m_pTrampaCable.GetInfoEspecial();
            if (pInfoTrampaCable != null)
            {
                pInfoTrampaCable.pBichoQueMeTiende = null; //Dejo de conectarme
                m_pComporUsuario.ActualizaAntesDeInsertar(m_pTrampaCable);
                m_pBicho.InsertaEnInventario(m_pTrampaCable, false, -1,-1);
                m_pComporUsuario.ActualizaTrasInsertar(m_pTrampaCable);
            }
        }
        else
        {
            //Si NO SE PUEDE DEVOLVER, PUES SE BORRA
            m_pTrampaCable.RecibeMensaje((int)TMensaje.MSG_BICHO_SACADO_DE_RANGO, null);
        }
    }

    // Otros(propios):
    private void BorraVars()
    {
        // Used by Init and before reading a save, so each starts from an inactive state with no
        // points and no trap.
        m_uEstado = TEstado.INACTIVA;
        m_bRecibidoPrimerPunto = m_bRecibidoSegundoPunto = false;
        m_pTrampaCable = null;
        m_DescPosPunto1.DP_NULL();
        m_DescPosPunto2.DP_NULL();
    }
    private void LiberaVars() { }
}
