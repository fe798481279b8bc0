/*
 * Runs a unit's bazooka action as a per-tick state machine. User orders arrive through
 * RecibeOrdenUsuario. The order handlers store one target (a creature, a dummy or a position) and
 * move m_uEstado into drawing, turning, firing or aiming. Run then advances the current state by
 * polling the shooting and movement helpers of m_pComporUsuario. Holstering goes through
 * Pri_EnfundaBazooka, a short tick wait and then IniciaDesactivacion, which releases the weapon.
 * The target fields are shared between the handlers and the Run steps, and the handlers clear all
 * of them before storing one, so a single target is pending.
 */
using System;
using UnityEngine;

public class CAUDispararBazooka : CAcUsuario
{
    /// <summary>
    /// States of the action; Run dispatches on these, and INACTIVA and QUIETO_APUNTANDO have no
    /// per-tick work.
    /// </summary>
    private enum TEstado
    {
        INACTIVA,
        DESENFUNDANDO,
        QUIETO_APUNTANDO,
        ENCARANDO_BICHO,
        ENCARANDO_DUMMY,
        ENCARANDO_POSICION,
        DISPARANDO_BICHO,
        DISPARANDO_DUMMY,
        DISPARANDO_POSICION,
        APUNTANDO_A_POSICION,
        ESPERANDO_ENFUNDADO,
        ENFUNDANDO
    }
    /// <summary>
    /// Angle in degrees passed as the margin to every Misc.CompruebaEstaEncaradoAPosicion facing
    /// check before a shot.
    /// </summary>
    private const float MARGEN_ANGULO = 5f;
    /// <summary>
    /// Compared with GDisparoGetEstado: 1 means a shot or holster is still playing, 3 means the
    /// draw has finished and the weapon is idle.
    /// </summary>
    private const uint ESTADO_GDISPARO_DISPARANDO = 1u;
    private const uint ESTADO_GDISPARO_QUIETO = 3u;
    private TEstado m_uEstado;
    /// <summary>
    /// Set when a holster order arrives mid-draw or mid-shot; Run_Desenfundando and the
    /// Run_Disparando steps honour it once the weapon is free.
    /// </summary>
    private bool m_bPendienteDeEnfundar;
    private CBicho m_pBichoADisparar;
    private CDummy m_pDummyADisparar;
    /// <summary>
    /// Counts Run ticks in ESPERANDO_ENFUNDADO; reset to 0 by Pri_EnfundaBazooka.
    /// </summary>
    private int m_iNumTicksAntesEnfundado;
    /// <summary>
    /// Pending position target; a null pSector means no position is pending, which
    /// Run_Desenfundando relies on.
    /// </summary>
    private TDescriptorPosicion m_PosADisparar = new TDescriptorPosicion();
    public CAUDispararBazooka()
    {
    }

    /// <summary>
    /// Releases state only if the base reports the action as valid, so calling End on a failed Init
    /// does nothing.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    
    /// <summary>
    /// Variables are cleared before base.Init so a failing Init still leaves defined state; returns
    /// 1 on failure and 0 on success.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        BorraVars();
        base.Init(pMsb);
        
        if (!IsOk())
            return 1;
        return 0;
    }
    
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }

    /// <summary>
    /// The base tick runs first, then only the current state's step; no step runs in INACTIVA or
    /// QUIETO_APUNTANDO until a new order changes the state.
    /// </summary>
    public override void Run()
    {
        base.Run();
        switch (m_uEstado)
        {
            case TEstado.DESENFUNDANDO:
                Run_Desenfundando();
                break;
            case TEstado.ENCARANDO_BICHO:
                Run_EncarandoBicho();
                break;
            case TEstado.ENCARANDO_DUMMY:
                Run_EncarandoDummy();
                break;
            case TEstado.ENCARANDO_POSICION:
                Run_EncarandoPosicion();
                break;
            case TEstado.DISPARANDO_BICHO:
                Run_DisparandoBicho();
                break;
            case TEstado.DISPARANDO_DUMMY:
                Run_DisparandoDummy();
                break;
            case TEstado.DISPARANDO_POSICION:
                Run_DisparandoPosicion();
                break;
            case TEstado.ENFUNDANDO:
                Run_Enfundando();
                break;
            case TEstado.APUNTANDO_A_POSICION:
                Run_ApuntandoAPosicion();
                break;
            case TEstado.ESPERANDO_ENFUNDADO:
                Run_EsperandoEnfundado();
                break;
        }
    }
    
    /// <summary>
    /// RAW verbs share handlers with the bazooka verbs; any other verb returns false so the caller
    /// knows it was not handled.
    /// </summary>
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bRecibida = true;
        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_BAZOOKA:
                GestionaOrdenDesenfundar();
                break;

            case TOrdenUsuario.Verbo.Val.V_DISPARA_A_BICHO_RAW:
            case TOrdenUsuario.Verbo.Val.V_DISPARA_BAZOOKA_A_BICHO:
                GestionaOrdenDispararABicho(pOrdenUsuario.u.pBicho);
                break;

            case TOrdenUsuario.Verbo.Val.V_DISPARA_A_POSICION_RAW:
            case TOrdenUsuario.Verbo.Val.V_DISPARA_BAZOOKA_A_POSICION:
                GestionaOrdenDispararAPosicion(pOrdenUsuario.u.Pos);
                break;

            case TOrdenUsuario.Verbo.Val.V_DISPARA_BAZOOKA_A_DUMMY:
                GestionaOrdenDispararADummy(pOrdenUsuario.u.pDummy);
                break;

            case TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION:
                GestionaOrdenApuntarADireccion(pOrdenUsuario.u.Pos);
                break;

            case TOrdenUsuario.Verbo.Val.V_ENFUNDA_BAZOOKA:
                GestionaOrdenEnfundar();
                break;

            default:
                bRecibida = false;
                break;
        }
        return bRecibida;
    }
    
    /// <summary>
    /// Weapon, state and targets are reset before dispatching, because the handlers branch on
    /// m_uEstado (for example on DESENFUNDANDO) and must not see a previous activation's values.
    /// </summary>
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        m_pComporUsuario.GDisparoSetArma(TTipoArma.ARMA_BAZOOKA);
        m_uEstado = TEstado.INACTIVA;
        ReseteaValoresDisparo();
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    /// <summary>
    /// Deactivation is usually two passes: the first starts holstering, and Run_Enfundando calls
    /// back here once in ENFUNDANDO to finish and release the weapon.
    /// </summary>
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // When the next action is ID_AU_APOSTARSE the bazooka is left in hand and the action only
        // marks itself inactive.
        if (m_pComporUsuario.GetIdAUProximaActivacion() == IdAU.Val.ID_AU_APOSTARSE)
        {
            m_uEstado = TEstado.INACTIVA;
            return;
        }
        
        // Holstering is started only if it is not already under way; if Pri_CompruebaPuedeDisparar
        // fails, the state is left unchanged.
        if (m_uEstado != TEstado.ENFUNDANDO)
        {
            if (m_uEstado != TEstado.ESPERANDO_ENFUNDADO)
                Pri_EnfundaBazooka();
        }
        else
        {
            // Final pass: the bazooka becomes transferable again and the shooting helper drops the
            // weapon.
            Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_BAZOOKA, false);
            m_pComporUsuario.GDisparoQuitaArma();
            // On a FORZADA deactivation the current animation sequence is left alone; otherwise it
            // is removed, and sequence 336 is set on the unit and its dummy if the unit is looking
            // through a window.
            if (Motivo != TMotivoDesactivacion.FORZADA)
            {
                m_pComporUsuario.QuitaSecuencia();
                if (m_pBicho.CompruebaEstaMirandoPorVentana())
                {
                    m_pComporUsuario.PonSecuencia(336);
                    m_pComporUsuario.PonSecuenciaDummy(336);
                }
                
            }
            m_pComporUsuario.ActivaIniciativaPropia(false);
            m_uEstado = TEstado.INACTIVA;
            m_bPendienteDeEnfundar = false;
            m_pComporUsuario.GDisparoQuitaArma();
        }
    }
    
    /// <summary>
    /// Active in every state except INACTIVA, including the wait and holster states.
    /// </summary>
    public override bool CompruebaEstasActiva()
    {
        return m_uEstado != TEstado.INACTIVA;
    }
    
    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }

    /// <summary>
    /// Adds bazooka flags on top of the base info: carrying, any non-inactive state counts as ready
    /// to fire, plus drawing and holstering.
    /// </summary>
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);
        
        if (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_BAZOOKA))
            pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_BAZOOKA);
        
        if (m_uEstado != TEstado.INACTIVA)
            pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_PREPARADO_PARA_DISPARAR);
        
        if (m_uEstado == TEstado.DESENFUNDANDO)
            pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_ESTA_DESENFUNDANDO);
        
        if (m_uEstado == TEstado.ENFUNDANDO)
            pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_ESTA_ENFUNDANDO);
    }
    
    public override bool CompruebaPermitesTeletransporte() {
        return true;
    }
    
    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_BAZOOKA;
    }

    /// <summary>
    /// When reading, BorraVars gives defaults first so a failing base leaves clean state; the field
    /// order here must match between save and load.
    /// </summary>
    public override Int32 Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        
        if (IsOk())
        {
            // The state is stored as a single byte, so TEstado must keep fewer than 256 values.
            m_uEstado = (TEstado) _pRW.savType((byte) m_uEstado);
            m_bPendienteDeEnfundar = _pRW.savType(m_bPendienteDeEnfundar);
            m_iNumTicksAntesEnfundado = _pRW.savType(m_iNumTicksAntesEnfundado);
            
            m_pBichoADisparar = _pRW.savPtr(m_pBichoADisparar);
            m_pDummyADisparar = _pRW.savPtr(m_pDummyADisparar);
            m_PosADisparar.Serialise(_pRW);
        }
        return 0;
    }

    private void BorraVars()
    {
        m_uEstado = TEstado.INACTIVA;
        m_bPendienteDeEnfundar = false;
        ReseteaValoresDisparo();
    }

    private void LiberaVars()
    {

    }

    //ORDENES  

    private void GestionaOrdenDesenfundar()
    {
        // Only acts if the unit carries a bazooka; a draw request the shooting helper refuses
        // plays a negation sound and deactivates at once.
        if (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_BAZOOKA))
        {
            // While the draw is under way the bazooka is marked non-transferable and the state
            // becomes DESENFUNDANDO, which Run_Desenfundando polls.
            int aDesenfunda = m_pComporUsuario.GDisparoDesenfunda();
            if (aDesenfunda == CComporDisparoPlayer.TEstDesenfundaArma.EDA_DESENFUNDANDO)
            {
                Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_BAZOOKA, true);
                m_uEstado = TEstado.DESENFUNDANDO;
                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                m_pBicho.ActivaIniciativaPropia(true);
            }
            else
            {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                IniciaDesactivacion();
            }
        }
    }
    
    /// <summary>
    /// Refused with a negation sound unless the unit can fire and has bazooka ammo.
    /// </summary>
    private void GestionaOrdenDispararABicho(CBicho pBicho)
    {
        if (Pri_CompruebaPuedeDisparar() && TieneBalas())
        {
            // Clearing first leaves the creature as the only pending target, which fixes the
            // branch Run_Desenfundando later takes.
            ReseteaValoresDisparo();
            m_pBichoADisparar = pBicho;
            
            TAngulo Margen = new TAngulo();
            Margen.SetGrados(MARGEN_ANGULO);
            // Weapon not drawn and not drawing: start turning toward the target and start the
            // draw; Run_EncarandoBicho fires once the unit is facing it.
            if (!m_pComporUsuario.GDisparoArmaDesenfundada() && m_uEstado != TEstado.DESENFUNDANDO)
            {
                m_uEstado = TEstado.ENCARANDO_BICHO;
                if (m_pBicho.GetTransferPorElQueMiro() == null && !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pBicho.GetDescPos_INSTANCE(), Margen))
                {
                    m_pComporUsuario.EncaraHaciaPosicion(pBicho.GetpDescPos());
                }
                    
                // If the draw cannot start, the action is deactivated, which begins holstering.
                if (m_pComporUsuario.GDisparoDesenfunda() != CComporDisparoPlayer.TEstDesenfundaArma.EDA_DESENFUNDANDO)
                    IniciaDesactivacion();
            }
            else
            {

                // Weapon drawn or drawing: turn first if needed, else fire now. The facing check
                // is skipped while the unit looks through a transfer, so it fires without turning.
                if (m_pBicho.GetTransferPorElQueMiro() == null && !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pBicho.GetDescPos_INSTANCE(), Margen))
                {
                    m_pComporUsuario.EncaraHaciaPosicion(pBicho.GetpDescPos());
                    m_uEstado = TEstado.ENCARANDO_BICHO;
                }
                else
                {
                    // A shot that does not start leaves the unit idle and aiming rather than
                    // failing the order.
                    if (m_pComporUsuario.GDisparoDisparaABicho(m_pBichoADisparar) == CComporDisparoPlayer.TEstDisparo.EDP_DISPARANDO)
                    {
                        m_uEstado = TEstado.DISPARANDO_BICHO;
                        m_pBicho.ActivaIniciativaPropia(true);
                    }
                    else
                        m_uEstado = TEstado.QUIETO_APUNTANDO;
                }
            }
        } else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
        }

    }        

    /// <summary>
    /// Same flow as GestionaOrdenDispararABicho with a position target, copied into m_PosADisparar
    /// after the reset so a later reset does not touch the caller's descriptor.
    /// </summary>
    private void GestionaOrdenDispararAPosicion(TDescriptorPosicion Pos)
    {
        if (Pri_CompruebaPuedeDisparar() && TieneBalas())
        {
            ReseteaValoresDisparo();
            m_PosADisparar.CopyFrom(Pos);
            
            TAngulo Margen = new TAngulo();
            Margen.SetGrados(MARGEN_ANGULO);
            if (!m_pComporUsuario.GDisparoArmaDesenfundada() && m_uEstado != TEstado.DESENFUNDANDO)
            {
                m_uEstado = TEstado.ENCARANDO_POSICION;
                if (m_pBicho.GetTransferPorElQueMiro() == null && !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, Pos, Margen))
                {
                    m_pComporUsuario.EncaraHaciaPosicion(Pos);
                }
                    
                if (m_pComporUsuario.GDisparoDesenfunda() != CComporDisparoPlayer.TEstDesenfundaArma.EDA_DESENFUNDANDO)
                    IniciaDesactivacion();
            }
            else
            {

                if (m_pBicho.GetTransferPorElQueMiro() == null && !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, Pos, Margen))
                {
                    m_pComporUsuario.EncaraHaciaPosicion(Pos);
                    m_uEstado = TEstado.ENCARANDO_POSICION;
                }
                else
                {
                    if (m_pComporUsuario.GDisparoDisparaAPosicion(m_PosADisparar) == CComporDisparoPlayer.TEstDisparo.EDP_DISPARANDO)
                    {
                        m_uEstado = TEstado.DISPARANDO_POSICION;
                        m_pBicho.ActivaIniciativaPropia(true);
                    }
                    else
                        m_uEstado = TEstado.QUIETO_APUNTANDO;
                }
            }
        } else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
        }
    }
    
    /// <summary>
    /// Same flow as GestionaOrdenDispararABicho with a dummy target; the dummy's position is read
    /// fresh for each facing check.
    /// </summary>
    private void GestionaOrdenDispararADummy(CDummy pDummy)
    {
        if (Pri_CompruebaPuedeDisparar() && TieneBalas())
        {
            ReseteaValoresDisparo();
            m_pDummyADisparar = pDummy;
            
            TAngulo Margen = new TAngulo();
            Margen.SetGrados(MARGEN_ANGULO);
            if (!m_pComporUsuario.GDisparoArmaDesenfundada() && m_uEstado != TEstado.DESENFUNDANDO)
            {
                m_uEstado = TEstado.ENCARANDO_DUMMY;
                if (m_pBicho.GetTransferPorElQueMiro() == null && !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pDummy.GetDescPos(), Margen))
                {
                    m_pComporUsuario.EncaraHaciaPosicion(pDummy.GetDescPos());
                }
                
                if (m_pComporUsuario.GDisparoDesenfunda() != CComporDisparoPlayer.TEstDesenfundaArma.EDA_DESENFUNDANDO)
                    IniciaDesactivacion();
            }
            else
            {

                if (m_pBicho.GetTransferPorElQueMiro() == null && !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pDummy.GetDescPos(), Margen))
                {
                    m_pComporUsuario.EncaraHaciaPosicion(pDummy.GetDescPos());
                    m_uEstado = TEstado.ENCARANDO_DUMMY;
                }
                else
                {
                    if (m_pComporUsuario.GDisparoDisparaADummy(m_pDummyADisparar) == CComporDisparoPlayer.TEstDisparo.EDP_DISPARANDO)
                    {
                        m_uEstado = TEstado.DISPARANDO_DUMMY;
                        m_pBicho.ActivaIniciativaPropia(true);
                    } else
                        m_uEstado = TEstado.QUIETO_APUNTANDO;
                }
            }
        } else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
        }
    }

    /// <summary>
    /// Aiming only turns the unit. It is accepted only while drawing, idle or already aiming, and
    /// only for a position that has a sector. No ammo check is made, since nothing is fired.
    /// </summary>
    private void GestionaOrdenApuntarADireccion(TDescriptorPosicion Pos)
    {
        if (Pri_CompruebaPuedeDisparar()) 
        {
            if (m_uEstado == TEstado.DESENFUNDANDO || m_uEstado == TEstado.QUIETO_APUNTANDO
                || m_uEstado == TEstado.APUNTANDO_A_POSICION)
            {
                if (Pos.pSector != null)
                {
                    m_pComporUsuario.EncaraHaciaPosicion(Pos);
                    m_uEstado = TEstado.APUNTANDO_A_POSICION;
                }
            }
        }
    }

    /// <summary>
    /// A second holster order while already holstering is ignored.
    /// </summary>
    private void GestionaOrdenEnfundar()
    {
        if (Pri_CompruebaPuedeDisparar() && m_uEstado != TEstado.ENFUNDANDO)
        {
            // Holstering cannot interrupt the draw, so it is deferred through the flag until
            // Run_Desenfundando sees the weapon idle.
            if (m_uEstado == TEstado.DESENFUNDANDO)
            {
                m_bPendienteDeEnfundar = true;
            }
            else
            {
                Pri_EnfundaBazooka();
                PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
            }
        }
    }
    
    
    // RUN    
    
    private void Run_Desenfundando()
    {
        // Waits until the shooting helper reports the idle value 3, then handles what queued up
        // during the draw. Holstering wins over any target, and targets are checked in order
        // creature, dummy, position; with nothing pending the unit just aims.
        if (m_pComporUsuario.GDisparoGetEstado() == ESTADO_GDISPARO_QUIETO)
        {
            if (m_bPendienteDeEnfundar)
            {
                Pri_EnfundaBazooka();
            } else if (m_pBichoADisparar != null)
            {
                // The handler is re-entered with the stored creature; since the state is no longer
                // treated as undrawn, it turns or fires directly.
                GestionaOrdenDispararABicho(m_pBichoADisparar);
            }
            else if (m_pDummyADisparar != null)
            {
                GestionaOrdenDispararADummy(m_pDummyADisparar);
            }
            else if (m_PosADisparar.pSector != null)
            {
                // A copy is passed because GestionaOrdenDispararAPosicion resets m_PosADisparar
                // before copying from its argument; passing the field itself would copy a cleared
                // position.
                TDescriptorPosicion PosPendiente = new TDescriptorPosicion();
                PosPendiente.CopyFrom(m_PosADisparar);
                GestionaOrdenDispararAPosicion(PosPendiente);
            }
            else
            {
                m_uEstado = TEstado.QUIETO_APUNTANDO;
            }
        }
    }

    /// <summary>
    /// Polled each tick until the unit faces the stored creature within MARGEN_ANGULO, then fires;
    /// the creature's current position is used, so a moving target is tracked.
    /// </summary>
    private void Run_EncarandoBicho()
    {
        TAngulo Margen = new TAngulo();
        Margen.SetGrados(MARGEN_ANGULO);
        bool Encarado = Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_pBichoADisparar.GetDescPos_INSTANCE(), Margen);
        if (Encarado)
        {
            DisparaBicho();
        }
    }
    
    private void Run_EncarandoDummy()
    {
        TAngulo Margen = new TAngulo();
        Margen.SetGrados(MARGEN_ANGULO);
        bool Encarado = Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_pDummyADisparar.GetDescPos(), Margen);
        if (Encarado)
        {
            DisparaDummy();
        }
    }

    private void Run_EncarandoPosicion()
    {
        TAngulo Margen = new TAngulo();
        Margen.SetGrados(MARGEN_ANGULO);
        bool Encarado = Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_PosADisparar, Margen);
        if (Encarado)
        {
            DisparaPosicion();
        }
    }
    /// <summary>
    /// Waits while the helper reports firing (1); any other value ends the shot. A deferred holster
    /// is then started.
    /// </summary>
    private void Run_DisparandoBicho()
    {
        if (m_pComporUsuario.GDisparoGetEstado() != ESTADO_GDISPARO_DISPARANDO)
        {
            ReseteaValoresDisparo();
            m_uEstado = TEstado.QUIETO_APUNTANDO;
            if (m_bPendienteDeEnfundar)
                Pri_EnfundaBazooka();
        }
    }
    
    private void Run_DisparandoDummy()
    {
        if (m_pComporUsuario.GDisparoGetEstado() != ESTADO_GDISPARO_DISPARANDO)
        {
            ReseteaValoresDisparo();
            m_uEstado = TEstado.QUIETO_APUNTANDO;
            if (m_bPendienteDeEnfundar)
                Pri_EnfundaBazooka();
        }
    }
    
    private void Run_DisparandoPosicion()
    {
        if (m_pComporUsuario.GDisparoGetEstado() != ESTADO_GDISPARO_DISPARANDO)
        {
            ReseteaValoresDisparo();
            m_uEstado = TEstado.QUIETO_APUNTANDO;
            if (m_bPendienteDeEnfundar)
                Pri_EnfundaBazooka();
        }
    }

    /// <summary>
    /// Once the helper no longer reports 1, the holster has played out and the second
    /// IniciaDesactivacion pass releases the weapon.
    /// </summary>
    private void Run_Enfundando()
    {
        if (m_pComporUsuario.GDisparoGetEstado() != ESTADO_GDISPARO_DISPARANDO)
        {
            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
            IniciaDesactivacion();
        }
    }

    /// <summary>
    /// Aiming ends as soon as the movement manager stops executing the turn.
    /// </summary>
    private void Run_ApuntandoAPosicion()
    {
        if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
            m_uEstado = TEstado.QUIETO_APUNTANDO;
    }

    /// <summary>
    /// Counter starts at 0, so it rises to 3 over three ticks and the fourth tick switches to
    /// ENFUNDANDO.
    /// </summary>
    private void Run_EsperandoEnfundado()
    {
        if (m_iNumTicksAntesEnfundado == 3)
            m_uEstado = TEstado.ENFUNDANDO;
        else
            m_iNumTicksAntesEnfundado++;
    }

    // INTERNAS    

    private void DisparaBicho()
    {
        // Conditions are checked again because they may have changed while turning; if they fail,
        // the state stays ENCARANDO_BICHO and the check repeats next tick.
        if (Pri_CompruebaPuedeDisparar() && TieneBalas())
        {
            if (m_pComporUsuario.GDisparoDisparaABicho(m_pBichoADisparar) == CComporDisparoPlayer.TEstDisparo.EDP_DISPARANDO)
            {
                m_uEstado = TEstado.DISPARANDO_BICHO;
                m_pBicho.ActivaIniciativaPropia(true);
            }
            else
                m_uEstado = TEstado.QUIETO_APUNTANDO;
            // The target is cleared whether or not the shot started, since the shooting helper has
            // already been given it.
            ReseteaValoresDisparo();
        }
    }
    
    private void DisparaDummy()
    {
        if (Pri_CompruebaPuedeDisparar() && TieneBalas())
        {
            if (m_pComporUsuario.GDisparoDisparaADummy(m_pDummyADisparar) == CComporDisparoPlayer.TEstDisparo.EDP_DISPARANDO)
                m_uEstado = TEstado.DISPARANDO_DUMMY;
            else
                m_uEstado = TEstado.QUIETO_APUNTANDO;
            ReseteaValoresDisparo();
        }
    }
    
    private void DisparaPosicion()
    {
        if (Pri_CompruebaPuedeDisparar() && TieneBalas())
        {
            if (m_pComporUsuario.GDisparoDisparaAPosicion(m_PosADisparar) == CComporDisparoPlayer.TEstDisparo.EDP_DISPARANDO)
                m_uEstado = TEstado.DISPARANDO_POSICION;
            else
                m_uEstado = TEstado.QUIETO_APUNTANDO;
            ReseteaValoresDisparo();
        }
    }

    /// <summary>
    /// Reads the ammo count from the unit's ally info; with no info the unit counts as having no
    /// ammo.
    /// </summary>
    private bool TieneBalas()
    {
        bool Ret = false;
        TInfoAliado InfoAliado = m_pBicho.GetInfoAliado();
        if (InfoAliado != null && InfoAliado.uNumBalasBazooka > 0)
            Ret = true;
        return Ret;
    }
    
    /// <summary>
    /// True only when the unit is in no vehicle compartment, is walking or crouched, and its
    /// container holds a bazooka.
    /// </summary>
    private bool Pri_CompruebaPuedeDisparar()
    {
        bool Ret = false;

        if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null)
        {
            bool EstaEnCondiciones = false;

            CBicho.TEstadoFisico Est = m_pBicho.GetEstadoFisico();
            if (Est == CBicho.TEstadoFisico.FST_ANDANDO || Est == CBicho.TEstadoFisico.FST_AGACHADO)
                EstaEnCondiciones = true;

            if (EstaEnCondiciones)
            {
                CContenedor Contenedor = m_pBicho.GetContenedor();
                if (Contenedor != null)
                {
                    if (Contenedor.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_BAZOOKA))
                        Ret = true;
                }
            }
        }

        return Ret;
    }
    
    /// <summary>
    /// Own initiative is turned off even when holstering cannot start; holstering then goes to
    /// ESPERANDO_ENFUNDADO with the tick counter and deferred flag cleared.
    /// </summary>
    private void Pri_EnfundaBazooka()
    {
        m_pComporUsuario.ActivaIniciativaPropia(false);
        if (Pri_CompruebaPuedeDisparar())
        {
            m_pComporUsuario.GDisparoEnfunda();
            m_bPendienteDeEnfundar = false;
            m_iNumTicksAntesEnfundado = 0;
            m_uEstado = TEstado.ESPERANDO_ENFUNDADO;
        }
        
    }
    
    /// <summary>
    /// Clears all three target kinds; the zero position and null sector form the no-position marker
    /// tested in Run_Desenfundando.
    /// </summary>
    private void ReseteaValoresDisparo()
    {
        m_pBichoADisparar = null;
        m_pDummyADisparar = null;
        m_PosADisparar.Posicion = TVector3.Zero;
        m_PosADisparar.pSector = null;
    }

}
