using UnityEngine;

public class CAUDispararRifleCorto : CAcUsuario
{
    public CAUDispararRifleCorto() { }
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
        ESPERANDO_ENFUNDADO,   //Practica para ganar tiempo de animación antes de enfundar
        ENFUNDANDO
    }
    private TEstado m_uEstado;
    private const float MARGEN_ANGULO = 5.0f;
    private bool m_bPendienteDeEnfundar;

    TDescriptorPosicion m_PosADisparar = new TDescriptorPosicion();
    CBicho m_pBichoADisparar;
    CDummy m_pDummyADisparar;

    int m_iNumTicksAntesEnfundado;

    // Public Methods

    public override void End()
    {
        // Only tears down once initialised; a failed Init leaves End without effect.
        if (IsOk() == true)
        {
            LiberaVars();

            base.End();
        }
    }

    // Redefine CObjetoGenerico
    public override int Init(CMsb pMsb)
    {
        BorraVars();

        base.Init(pMsb);

        // Returns 0 on success and 1 if the base did not end up valid.
        return IsOk() ? 0 : 1;
    }

    //Redefine CMetaAccion: ciudada
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return(base.Attach(pBicho, pComporUsuario));
    }

    public override void Run()
    {
        base.Run();

            //1ª parte.
            switch (m_uEstado)
            {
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

                case TEstado.DESENFUNDANDO:
                        Run_Desenfundando();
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

                case TEstado.QUIETO_APUNTANDO:
                    break;
            }
    }

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bRes = true;

        switch(pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_RIFLECORTO:
                    GestionaOrdenDesenfundar();
                    break;

            case TOrdenUsuario.Verbo.Val.V_DISPARA_A_BICHO_RAW:     //La mantenemos por temas de compatibilidad con secuencias en CAU_DISPARA_A_BICHO
                                                                    //Ya dispara con lujo de detalles a través de la orden CAU_DISPARA_RIFLECORTO_A_BICHO
            case TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLECORTO_A_BICHO:
                    GestionaOrdenDispararABicho(pOrdenUsuario.u.pBicho);
                    break;

            case TOrdenUsuario.Verbo.Val.V_DISPARA_A_POSICION_RAW:  //La mantenemos por temas de compatibilidad con secuencias en CAU_DISPARA_A_POSICION
                                                                    //Ya dispara con lujo de detalles a través de la orden CAU_DISPARA_RIFLECORTO_A_POSICION
            case TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLECORTO_A_POSICION:
                    GestionaOrdenDispararAPosicion(pOrdenUsuario.u.Pos);
                    break;

            case TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLECORTO_A_DUMMY:
                    GestionaOrdenDispararADummy(pOrdenUsuario.u.pDummy);
                    break;

            case TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION:
                    GestionaOrdenApuntarADireccion(pOrdenUsuario.u.Pos);
                    break;

            case TOrdenUsuario.Verbo.Val.V_ENFUNDA_RIFLECORTO:
                    GestionaOrdenEnfundar();
                    break;

            default:
                    bRes = false;
                    break;
        }

        return bRes;
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        //Normalmente, el Rifle vendrá ya pre-escogido por la acción de movimiento. Lo ha encontrado en inventario o mochila.
        m_pComporUsuario.GDisparoSetArma(TTipoArma.ARMA_RIFLECORTO);

        // INACTIVA is set before the order is handled, so the draw and fire handlers treat this as
        // a fresh start and not as a draw in progress.
        m_uEstado = TEstado.INACTIVA;

        ReseteaValoresDisparo();

        // The return value is ignored; an order this action does not handle leaves the state as
        // INACTIVA.
        RecibeOrdenUsuario(pOrdenUsuario);  //Siempre va a generar un evento que me activa, así que no me hace falta marcarme como "activo" aquí.
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {        
        // When the next action takes a covering position, the rifle is dropped at once, with no
        // holster wait. If the holster sequence is running, it is removed first so it does not
        // keep playing under the new action.
        if(m_pComporUsuario.GetIdAUProximaActivacion() == IdAU.Val.ID_AU_APOSTARSE)
        {
            if(m_uEstado == TEstado.ENFUNDANDO)
            {
                //Tengo que cancelar una secuencia de enfundado que estoy ejecutando.
                m_pComporUsuario.QuitaSecuencia();
                m_pComporUsuario.GDisparoQuitaArma();
            }
            m_uEstado = TEstado.INACTIVA;

            return;
        }
        
        switch(m_uEstado)
        {       
            // Deactivation is asked for again while pre-holstering; nothing is done so the tick
            // count is not restarted.
            case TEstado.ESPERANDO_ENFUNDADO:
                        //Ya estoy pre-enfundando, no hago nada más.
                        break;

            case TEstado.ENFUNDANDO:
                        //En principio sólo me llegará un mensaje de desactivado cuando termine la secuencia de 
                        //enfundado. Así que, olvídate de esta acción, y todo lo demás...
                        Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_RIFLE, false);
                        m_pComporUsuario.GDisparoQuitaArma();

                        if (Motivo != TMotivoDesactivacion.FIN_ACCION)
                        {
                            //Estoy saliendo de la acción "mientras" enfunda. Tengo que programar una nueva secuencia
                            //de fin de enfundado, por si tiene que ordenarle algo (como ir a agacharse).
                            //NOTA: Esto es un poco chapucero, pero es por no añadir un nuevo estado FIN_ENFUNDANDO
                            //      al animador (que requeriría meter todas las nuevas secuencias en ese animador, ahora mismo
                            //      coincido con todas las secuencias que usa el pre-enfundado).

                            m_pComporUsuario.QuitaSecuencia();

                            //El bicho tiene que estar viendolo por una ventana para que ponga la secuencia. Sino no la pone.
                            if (m_pBicho.CompruebaEstaMirandoPorVentana())
                            {
                                m_pComporUsuario.PonSecuencia(336u);
                                m_pComporUsuario.PonSecuenciaDummy(336u);
                            }
                        }

                        // Own initiative is turned off before leaving, matching the true set when
                        // drawing or firing.
                        m_pComporUsuario.ActivaIniciativaPropia(false);

                        m_uEstado = TEstado.INACTIVA;
                        m_bPendienteDeEnfundar = false;

                        break;

            // Every other state, including INACTIVA, starts pre-holstering. Pri_EnfundaRifleCorto
            // only changes state if the character can still shoot, so otherwise the state is left
            // as it is.
            default:    //En los demás estados tengo que enfundar, activo el pre-enfundado.
                        Pri_EnfundaRifleCorto();
                        break;
        }    
    }      

    public override bool CompruebaEstasActiva()
    {
        return (m_uEstado != TEstado.INACTIVA);
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);

        // The carry flag depends only on having a rifle, so it is reported even while the action
        // is inactive.
        if (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_RIFLE) == true)
        {
            pInfoAliado.FlagsLleva.SetFlagNum(42u);
        }

        //"Transitorios": sólo tienen sentido si específicamente estoy realizando la acción

            //Estoy disparando (incluido desenfundando o enfundando, que van incluidos en los estados "ENFUNDANDO" y "DESENFUNDANDO".
        if (m_uEstado != TEstado.INACTIVA)
        {
            pInfoAliado.FlagsGenerales.Set(131072u);
        }

        if (m_uEstado == TEstado.DESENFUNDANDO)
        {
            pInfoAliado.FlagsGenerales.Set(32768u);
        }

        if (m_uEstado == TEstado.ENFUNDANDO)
        {
            pInfoAliado.FlagsGenerales.Set(65536u);
        }
    }

    public override bool CompruebaPermitesTeletransporte()
    {
        return true;
    }

    public override IdAU.Val GetId() { return (IdAU.Val.ID_AU_DISPARARRIFLECORTO); }

    public override int Serialise(ISavRW _pRW)
    {
        // Clearing first means fields not read back keep their defaults rather than values left
        // from before the load.
        if(_pRW.IsReading())
        {
            //No es estrictamente necesario, porque Init me va a llamar, pero voy a mantener este cutre patrón "_RESERVA".
            BorraVars();
        }

        base.Serialise(_pRW);

        if(IsOk() == true)
        {
            // The state is stored as a byte, so TEstado must stay under 256 values and keep its
            // order for saves to load.
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            m_bPendienteDeEnfundar = _pRW.savType(m_bPendienteDeEnfundar);
            m_iNumTicksAntesEnfundado = _pRW.savType(m_iNumTicksAntesEnfundado);
            // Targets are saved as references, so they must be objects the save system can
            // restore.
            m_pBichoADisparar = _pRW.savPtr(m_pBichoADisparar);
            m_pDummyADisparar = _pRW.savPtr(m_pDummyADisparar);
            m_PosADisparar.Serialise(_pRW);
        }

        return(0);
    }

    // Private Methods

    void BorraVars()
    {
        m_uEstado = TEstado.INACTIVA;
        m_bPendienteDeEnfundar = false;

        ReseteaValoresDisparo();
    }

    void LiberaVars()
    {
    }

    void GestionaOrdenDesenfundar()
    {
        if(m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_RIFLE) == true)
        {
            if(m_pComporUsuario.GDisparoDesenfunda() == 0)
            {
                Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_RIFLE, true);
                m_uEstado = TEstado.DESENFUNDANDO;

                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                m_pBicho.ActivaIniciativaPropia(true);
            }
            else
            {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);

                IniciaDesactivacion();  //No he logrado desenfundar, así que me desactivo.
            }
        }
    }

    void GestionaOrdenDispararABicho(CBicho pBicho)
    {
        if(Pri_CompruebaPuedeDisparar() == true)
        {
            ReseteaValoresDisparo();

            m_pBichoADisparar = pBicho;

            TAngulo angulo;
            angulo = new TAngulo();        
            angulo.SetGrados(MARGEN_ANGULO);

            // DESENFUNDANDO is excluded so a fire order during a draw does not start a second
            // draw; it only replaces the target, and Run_Desenfundando fires at it when the draw
            // ends.
            if(!m_pComporUsuario.GDisparoArmaDesenfundada() &&
                m_uEstado != TEstado.DESENFUNDANDO)
            {
                //No tengo el rifle desenfundado. Me pongo a desenfundar y a encararme.
                //Si el que miro me está transfiriendo alguna cosa, prefiero no girarme, y disparar directamente.
                Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_RIFLE, true);
                // The state is set before the draw is requested; if the draw fails,
                // IniciaDesactivacion sees an aiming state and starts pre-holstering.
                m_uEstado = TEstado.ENCARANDO_BICHO;
                // With the character looking at someone handing it something, it does not turn,
                // and fires at once after drawing.
                if (m_pBicho.GetTransferPorElQueMiro() == null
                        && Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pBicho.GetDescPos_INSTANCE(), angulo) == false)
                {
                    m_pComporUsuario.EncaraHaciaPosicion(pBicho.GetpDescPos());
                }

                if (m_pComporUsuario.GDisparoDesenfunda() != 0)
                {
                    IniciaDesactivacion();
                }
            }
            else
            {
                //Ya tengo el rifle desenfundado. O me encaro hacia el bicho (y empiezo a ejecutar el disparo) o disparo sin encarame
                //Si el que miro me está transfiriendo alguna cosa, prefiero no girarme, y disparar directamente.
                if (m_pBicho.GetTransferPorElQueMiro() == null
                        && Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pBicho.GetDescPos_INSTANCE(), angulo) == false)
                {
                    m_pComporUsuario.EncaraHaciaPosicion(pBicho.GetpDescPos());
                    m_uEstado = TEstado.ENCARANDO_BICHO;
                }
                else
                {
                    // A nonzero result means the shot was refused; the rifle stays drawn and aimed
                    // and the user hears a refusal.
                    if(m_pComporUsuario.GDisparoDisparaABicho(m_pBichoADisparar) == 0)
                    {
                        m_uEstado = TEstado.DISPARANDO_BICHO;
                        m_pBicho.ActivaIniciativaPropia(true);
                    }
                    else
                    {
                        m_uEstado = TEstado.QUIETO_APUNTANDO;
                        PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                    }
                }
            }
        }
        else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
        }
    }

    void GestionaOrdenDispararAPosicion(TDescriptorPosicion Pos)
    {
        if (Pri_CompruebaPuedeDisparar() == true)
        {
            ReseteaValoresDisparo();

            m_PosADisparar.CopyFrom(Pos);

            TAngulo angulo;
            angulo = new TAngulo();
            angulo.SetGrados(MARGEN_ANGULO);

            if (!m_pComporUsuario.GDisparoArmaDesenfundada() &&
                 m_uEstado != TEstado.DESENFUNDANDO)
            {
                Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_RIFLE, true);
                m_uEstado = TEstado.ENCARANDO_POSICION;
                if (m_pBicho.GetTransferPorElQueMiro() == null
                        && Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, Pos, angulo) == false)
                {
                    m_pComporUsuario.EncaraHaciaPosicion(Pos);
                }

                if (m_pComporUsuario.GDisparoDesenfunda() != 0)
                {
                    IniciaDesactivacion();
                }
            }
            else
            {
                if (m_pBicho.GetTransferPorElQueMiro() == null
                        && Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, Pos, angulo) == false)
                {
                    m_pComporUsuario.EncaraHaciaPosicion(Pos);
                    m_uEstado = TEstado.ENCARANDO_POSICION;
                }
                else
                {
                    if(m_pComporUsuario.GDisparoDisparaAPosicion(m_PosADisparar) == 0)
                    {
                        m_uEstado = TEstado.DISPARANDO_POSICION;
                        m_pBicho.ActivaIniciativaPropia(true);
                    }
                    else
                    {
                        m_uEstado = TEstado.QUIETO_APUNTANDO;
                        PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                    }
                }
            }
        }
        else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
        }
    }

    void GestionaOrdenDispararADummy(CDummy pDummy)
    {
        if (Pri_CompruebaPuedeDisparar() == true)
        {
            ReseteaValoresDisparo();

            m_pDummyADisparar = pDummy;

            TAngulo angulo;
            angulo = new TAngulo();
            angulo.SetGrados(MARGEN_ANGULO);

            if (!m_pComporUsuario.GDisparoArmaDesenfundada() &&
                  m_uEstado != TEstado.DESENFUNDANDO)
            {
                Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_RIFLE, true);
                m_uEstado = TEstado.ENCARANDO_DUMMY;
                if (m_pBicho.GetTransferPorElQueMiro() == null
                        && Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pDummy.GetDescPos(), angulo) == false)
                {
                    m_pComporUsuario.EncaraHaciaPosicion(pDummy.GetDescPos());
                }

                if (m_pComporUsuario.GDisparoDesenfunda() != 0)
                {
                    IniciaDesactivacion();
                }
            }
            else
            {
                if (m_pBicho.GetTransferPorElQueMiro() == null
                        && Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pDummy.GetDescPos(), angulo) == false)
                {
                    m_pComporUsuario.EncaraHaciaPosicion(pDummy.GetDescPos());
                    m_uEstado = TEstado.ENCARANDO_DUMMY;
                }
                else
                {
                    if(m_pComporUsuario.GDisparoDisparaADummy(m_pDummyADisparar) == 0)
                    {
                        m_uEstado = TEstado.DISPARANDO_DUMMY;
                        m_pBicho.ActivaIniciativaPropia(true);
                    }
                    else
                    {
                        m_uEstado = TEstado.QUIETO_APUNTANDO;
                        PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                    }
                }
            }
        }
        else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
        }
    }

    void GestionaOrdenApuntarADireccion(TDescriptorPosicion Pos)
    {
        if (Pri_CompruebaPuedeDisparar() == true)
        {
            //Compruebo que no esto disparando actualmente.
            switch(m_uEstado)
            {
                case TEstado.QUIETO_APUNTANDO:
                case TEstado.DESENFUNDANDO:
                case TEstado.APUNTANDO_A_POSICION:
                        // A position with a null sector is ignored, leaving the current state
                        // unchanged.
                        if (Pos.pSector != null)
                        {
                            m_pComporUsuario.EncaraHaciaPosicion(Pos);
                            m_uEstado = TEstado.APUNTANDO_A_POSICION;
                        }

                        break;

                default:
                        break;
            }
        }
    }

    void GestionaOrdenEnfundar()
    {
        if(Pri_CompruebaPuedeDisparar() == true)
        {
            if(m_uEstado != TEstado.ENFUNDANDO)
            {
                // Holstering cannot cut a draw short; the flag is honoured by Run_Desenfundando or
                // at the end of a shot.
                if(m_uEstado == TEstado.DESENFUNDANDO)
                {
                    //Hay que esperar a acabar de desenfundar, así que programo un enfundado "pendiente".
                    m_bPendienteDeEnfundar = true;
                }
                else
                {
                    //Pongo en marcha la secuencia de enfundado.
                    Pri_EnfundaRifleCorto();
                }
            }
        }
    }


    //Orden: Micro-gestión

    void Run_EncarandoBicho()
    {
        TAngulo angulo;
        angulo = new TAngulo();
        angulo.SetGrados(MARGEN_ANGULO);

        // m_pBichoADisparar must not be null here; every path into ENCARANDO_BICHO stores a target
        // before the state is set.
        if (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_pBichoADisparar.GetDescPos_INSTANCE(), angulo) == true)
        {
            DisparaBicho();
        }
    }

    void Run_EncarandoDummy()
    {
        TAngulo angulo;
        angulo = new TAngulo();
        angulo.SetGrados(MARGEN_ANGULO);

        if (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_pDummyADisparar.GetDescPos(), angulo) == true)
        {
            DisparaDummy();
        }
    }

    void Run_EncarandoPosicion()
    {
        TAngulo angulo;
        angulo = new TAngulo();
        angulo.SetGrados(MARGEN_ANGULO);

        if (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_PosADisparar, angulo) == true)
        {
            DisparaPosicion();
        }
    }

    void Run_DisparandoBicho()
    {
        //Cambio de estado cuando mi secuencia de disparo ha acabado.
        if(m_pComporUsuario.GDisparoGetEstado() != CComporUsuario_Disparo.TDisparo_Estado.DISPARO_SECUENCIA )
        {
            // The target is cleared as soon as the shot sequence ends, so a later
            // Run_Desenfundando or a re-entry into this state finds no stale target and falls
            // through to QUIETO_APUNTANDO.
            ReseteaValoresDisparo();
            m_uEstado = TEstado.QUIETO_APUNTANDO;

            if (m_bPendienteDeEnfundar == true)
            {
                Pri_EnfundaRifleCorto();
            }
        }
    }

    void Run_DisparandoDummy()
    {
        //Cambio de estado cuando mi secuencia de disparo ha acabado.
        if (m_pComporUsuario.GDisparoGetEstado() != CComporUsuario_Disparo.TDisparo_Estado.DISPARO_SECUENCIA)
        {
            ReseteaValoresDisparo();
            m_uEstado = TEstado.QUIETO_APUNTANDO;

            if (m_bPendienteDeEnfundar == true)
            {
                Pri_EnfundaRifleCorto();
            }
        }
    }

    void Run_DisparandoPosicion()
    {
        //Cambio de estado cuando mi secuencia de disparo ha acabado.
        if (m_pComporUsuario.GDisparoGetEstado() != CComporUsuario_Disparo.TDisparo_Estado.DISPARO_SECUENCIA)
        {
            ReseteaValoresDisparo();
            m_uEstado = TEstado.QUIETO_APUNTANDO;

            if (m_bPendienteDeEnfundar == true)
            {
                Pri_EnfundaRifleCorto();
            }
        }
    }

    void Run_Desenfundando()
    {
        if (m_pComporUsuario.GDisparoGetEstado() == CComporUsuario_Disparo.TDisparo_Estado.DESENFUNDADO)
        {
            //Pintar el rifle ya se ha encargado el comportamiento automático del arma.
            if(m_bPendienteDeEnfundar == true)
            {
                //Me han dado una orden de enfundado, así que no inicio nada más.
                Pri_EnfundaRifleCorto();
            }
            else if(m_pBichoADisparar != null)
            {
                // Reuses the order handler with the stored target. That handler resets the shot
                // values before copying the argument back, so the reference is reassigned from the
                // parameter, not lost.
                GestionaOrdenDispararABicho(m_pBichoADisparar);
            }
            else if(m_pDummyADisparar != null)
            {
                GestionaOrdenDispararADummy(m_pDummyADisparar);
            }
            //Que compruebe que tiene alguna posición entre sus propiedades antes de hacer nada.
            else if(m_PosADisparar.pSector != null)
            {
                // A copy of m_PosADisparar is passed; ReseteaValoresDisparo runs before CopyFrom
                // and zeroes m_PosADisparar, so the copy keeps the original target.
                TDescriptorPosicion PosCopia = new TDescriptorPosicion();
                PosCopia.CopyFrom(m_PosADisparar);
                GestionaOrdenDispararAPosicion(PosCopia);
            }
            else
            {
                m_uEstado = TEstado.QUIETO_APUNTANDO;
            }
        }
    }

    void Run_Enfundando()
    {
        // Any shooting state other than DISPARO_SECUENCIA counts as done, so holstering finishes
        // once the holster sequence is no longer running.
        if (m_pComporUsuario.GDisparoGetEstado() != CComporUsuario_Disparo.TDisparo_Estado.DISPARO_SECUENCIA)
        {
            //Me enfundo, me aviso, me desactivo y salgo pitando
            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA); //Si está dentro de un vehículo, hablo con los demás.
            IniciaDesactivacion();
        }
    }
    
    void Run_ApuntandoAPosicion()
    {
        //Siempre aguardo a que acabe de estar ejecutada la secuencia movimiento.
        if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            m_uEstado = TEstado.QUIETO_APUNTANDO;
        }
    }

    void Run_EsperandoEnfundado()
    {
        //Espero pacientemente...
        if(m_iNumTicksAntesEnfundado >= 3)
        {
            m_uEstado = TEstado.ENFUNDANDO;
        }
        else
        {
            ++m_iNumTicksAntesEnfundado;
        }
    }
    
    void DisparaBicho()
    {
        if (Pri_CompruebaPuedeDisparar() == true)
        {
            m_uEstado = TEstado.DISPARANDO_BICHO;

            m_pBicho.ActivaIniciativaPropia(true);

            m_pComporUsuario.GDisparoDisparaABicho(m_pBichoADisparar);

            // The target is cleared right after the shot is handed over, so DISPARANDO_BICHO only
            // waits for the sequence to end and never re-reads m_pBichoADisparar.
            ReseteaValoresDisparo();
        }
    }

    void DisparaDummy()
    {
        if (Pri_CompruebaPuedeDisparar() == true)
        {
            m_uEstado = TEstado.DISPARANDO_DUMMY;

            m_pComporUsuario.GDisparoDisparaADummy(m_pDummyADisparar);

            ReseteaValoresDisparo();
        }
    }

    void DisparaPosicion()
    {
        if (Pri_CompruebaPuedeDisparar() == true)
        {
            m_uEstado = TEstado.DISPARANDO_POSICION;

            m_pComporUsuario.GDisparoDisparaAPosicion(m_PosADisparar);

            ReseteaValoresDisparo();
        }
    }

    /// <summary>
    /// Shooting needs the character outside any vehicle, walking or crouched, and a rifle in its
    /// container; any other case returns false.
    /// </summary>
    bool Pri_CompruebaPuedeDisparar()
    {
        bool bRes = false;

        if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null)
        {
            bool bPermiteDisparar = false;

            if ((m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ANDANDO) ||
                    (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_AGACHADO))
            {
                bPermiteDisparar = true;
            }

            if (bPermiteDisparar == true)
            {
                CContenedor pContenedorEsteBicho = m_pBicho.GetContenedor();

                if ((pContenedorEsteBicho != null) &&
                        pContenedorEsteBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_RIFLE) == true)
                {
                    bRes = true;
                }
            }
        }

        return bRes;
    }

    void Pri_EnfundaRifleCorto()
    {
        // Own initiative is dropped even when holstering cannot start, so the character does not
        // keep acting on its own.
        m_pComporUsuario.ActivaIniciativaPropia(false);

        if ( Pri_CompruebaPuedeDisparar() == true )
        {
            m_pComporUsuario.GDisparoEnfunda();

            // Clearing the pending flag here stops the draw or shot handlers from starting a
            // second holster.
            m_bPendienteDeEnfundar = false;
            m_iNumTicksAntesEnfundado = 0;
            m_uEstado = TEstado.ESPERANDO_ENFUNDADO;
        }
    }

    void ReseteaValoresDisparo()
    {
        m_pBichoADisparar = null;
        m_pDummyADisparar = null;

        // A zero position with a null sector is the "no position target" value checked by
        // Run_Desenfundando.
        m_PosADisparar.Posicion = TVector3.Zero;
        m_PosADisparar.pSector = null;
    }
}
