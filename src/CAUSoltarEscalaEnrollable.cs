using UnityEngine;
using System;


/*------------------------------------------
	Action que realiza un bicho que puede soltar la escala enrollable.
  ----------------------------------------*/
public class CAUSoltarEscalaEnrollable : CAcUsuario
{
    //// Tipos privados:
    private enum TEstado
    {
        /// <summary>
        /// INACTIVA is the reset value; CompruebaEstasActiva treats every other state as active.
        /// </summary>
        INACTIVA,
        GIRANDO,
        YENDO,
        SOLTANDO,
        FRENANDO,
        ESPERANDO_MENSAJE
    }

    //// Atributos:
    // Generales:
    TEstado m_uEstado;
    /// <summary>
    /// Null means the ladder goes out through a window, so m_pVentana decides the drop path in
    /// Suelta.
    /// </summary>
    TPared m_pPared;    //Si es null, es por ventana
    CBicho m_pEscala;
    CBicho m_pVentana;  //Si es null, no la deja por ventana
    /// <summary>
    /// Set once the ladder has actually left the inventory, so a kill during SOLTANDO drops it only
    /// if this is still false.
    /// </summary>
    bool m_bSoltado;    //Antigua m_bFixEscala, para evitar el bug de que esté mucho tiempo sin caer la escala
    bool m_bLlegoMensaje;
    TipoBicho  m_TipoEscala;

    TDescriptorPosicion m_DescPosSoltar = new TDescriptorPosicion(); //Posición en la que está parada, donde dejará la escala
    
    //// Métodos:
    // De construcción, destrucción, inicialización, etc.
    public CAUSoltarEscalaEnrollable()
    {

    }
    /// <summary>
    /// Releases only when IsOk reports a valid object; otherwise the base End is never called
    /// either.
    /// </summary>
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
        // Fields are cleared before the base Init so that a failed init still leaves the action
        // INACTIVA.
        BorraVars();
        base.Init(pMsb);
        if (!IsOk())
            return (1); //Hubo problemas
        return (0); //Si llega aqu es que fu bien
    }
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        int iRes = 1;
        BorraVars();
        if (base.Attach(pBicho, pComporUsuario) == 0)
        {
            iRes = 0;
        }
        return iRes;
    }
    public override void Run()
    {
        base.Run();
        // INACTIVA has no handler, so an idle action only runs the base Run.
        switch (m_uEstado)
        {
            case TEstado.YENDO: Run_Yendo(); break;
            case TEstado.GIRANDO: Run_Girando(); break;
            case TEstado.SOLTANDO: Run_Soltando(); break;
            case TEstado.FRENANDO:Run_Frenando(); break;
            case TEstado.ESPERANDO_MENSAJE:Run_Esperando(); break;
        }
    }

    public override bool RecibeMensaje(int iMensaje, System.Object objParam)
    {
        TMensaje uMsg = (TMensaje)iMensaje;
        bool bRes = false;
        
        switch (uMsg)
        {
            // The world sends this when the unrolled ladder has settled; Run_Esperando polls the
            // flag and finishes.
            case TMensaje.MSG_FIN_OPERACION_ESCALA_DESPLEGABLE:
                m_bLlegoMensaje = true;
                bRes = true;
                break;
        }
        return (bRes);
    }
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bRes = true;
        switch (pOrdenUsuario.m_Verbo)
        {
            // Sheet ladders and roll-up ladders share the same flow; only m_TipoEscala changes
            // which item is fetched.
            case TOrdenUsuario.Verbo.Val.V_DEJA_ESCALA_SABANA:
                m_TipoEscala = TipoBicho.TPB_ESCALA_SABANA;
                GestionaOrdenSoltarEscala(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_DEJA_ESCALA:
                m_TipoEscala = TipoBicho.TPB_ESCALA_ENROLLABLE;
                GestionaOrdenSoltarEscala(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_SACA_ESCALA_SABANA_POR_VENTANA:
                m_TipoEscala = TipoBicho.TPB_ESCALA_SABANA;
                GestionaOrdenSoltarEscalaPorVentana(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_SACA_ESCALA_POR_VENTANA:
                m_TipoEscala = TipoBicho.TPB_ESCALA_ENROLLABLE;
                GestionaOrdenSoltarEscalaPorVentana(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                GestionaOrdenDejaDeIr(pOrdenUsuario); 
                break;
            default: bRes = false; break;
        }
        return (bRes);
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Activation reuses the order path, so an order with any other verb is ignored and the
        // action stays INACTIVA.
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // Only a cancellation removes the running sequence; a normal finish lets it play out.
        if (Motivo != TMotivoDesactivacion.FIN_ACCION)
            m_pComporUsuario.QuitaSecuencia();

        // If the unit dies mid-animation before the drop frame, jump the sequence to its key
        // frames and drop now so the ladder is not left in the inventory.
        if (m_bSoltado == false && m_uEstado == TEstado.SOLTANDO && m_pEscala != null) //SOLO si me han matado
        {
            //Me mataron en mitad de hacer la secuencia que suelta la escala, pero ya estaba por soltar, terminemos aqu la secuencia
            m_pComporUsuario.ActivaFramesRepresentativos(GetNumSec());
            Suelta();
        }
        else if (m_pEscala != null)
        {
            //No ha pasado de GIRANDO, en efecto ahora dara un TIRON raro, pero es algo muy poco probable, porque TIENE QUE ser cogible para compobarse a otra accin
            m_pEscala.SetNoTransferiblePorUso(false);
        }

        m_pBicho.SetApartable(true);
        m_pComporUsuario.Para();
        // Every path out of the action ends here, so each field that the orders set is reset to
        // its idle value.
        m_uEstado = TEstado.INACTIVA;
        m_pEscala = null;
        m_pPared = null;
        m_pVentana = null;
        m_pComporUsuario.ActivaIniciativaPropia(false);
        m_DescPosSoltar.DP_NULL();
        m_bSoltado = false;
        m_bLlegoMensaje = false;
    }

    public override bool CompruebaEstasActiva()
    {
        return ((m_uEstado != (int)TEstado.INACTIVA));
    }
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);
        if (m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_ESCALA_ENROLLABLE) != null)
            pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_ESCALA_ENROLLABLE);
        if(m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_ESCALA_SABANA) != null)
            pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_ESCALA_SABANAS);
    }

    public override IdAU.Val GetId()
    {
        return (IdAU.Val.ID_AU_SOLTAR_ESCALA_ENROLLABLE);
    }
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);
        if (IsOk())
        {
            // Read and write order must stay the same. The states and ladder type are stored as a
            // byte, so each enum must stay below 256.
            m_uEstado       = (TEstado)_pRW.savType((System.Byte)m_uEstado);
            m_pEscala       = _pRW.savPtr(m_pEscala);
            m_pPared        = _pRW.savPtr(m_pPared);
            m_pVentana      = _pRW.savPtr(m_pVentana);
            m_DescPosSoltar.Serialise(_pRW);
            m_bSoltado      = _pRW.savType(m_bSoltado);
            m_bLlegoMensaje = _pRW.savType(m_bLlegoMensaje);
            m_TipoEscala    = (TipoBicho)_pRW.savType((System.Byte)m_TipoEscala);
        }

        return (0);
    }
    // Otros(propios): 
    // Run
    private void Run_Yendo()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                //Ya he llegado al punto donde debo dejar la escala, ahora fijo mi vista hacia la pared en dnde quiero que se clave la escala
                if (m_pVentana != null)
                {
                    m_uEstado = TEstado.GIRANDO;
                
                    //Pedimos que se gire de espaldas a la ventana
                    TAngulo angSalida = new TAngulo();
                    // Facing the window angle plus 180 degrees turns the unit's back to the
                    // window; for example, a window at 90 gives 270.
                    angSalida.SetGrados(m_pVentana.GetAngulo().GetGrados() + 180.0f);
                    m_pComporUsuario.GiraSobreMundo(angSalida);
                }
                else
                {
                    //Pedimos que se gire a la pared que voy a mirar
                    m_uEstado = TEstado.GIRANDO;
                    // For a wall drop the unit turns to face the access point that was worked out
                    // for this wall.
                    m_pComporUsuario.EncaraHaciaPosicion(m_DescPosSoltar);
                }

                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                //No ha sido posible llegar a mi destino, cancelemos la operacin
                IniciaDesactivacion();
                break;
        }
    }
    private void Run_Girando()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                //Activo la secuencia en la que dejo la escala
                m_pComporUsuario.ActivaIniciativaPropia(true);
                // Until the action ends the unit cannot be pushed aside, so other units cannot
                // move it during the drop animation.
                m_pBicho.SetApartable(false);
                m_pComporUsuario.PonSecuencia(GetNumSec());
                m_uEstado = TEstado.SOLTANDO;
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                //No he sido capaz de girarme ante la posicin donde debo dejar la escala, cancelo la operacin
                IniciaDesactivacion();
                break;
        }
    }
    private void Run_Soltando()
    {
        //Hay que comprobar que no se ha cambiado de grado logico, ni de lado en mitad de la operacin...
        if (PuedoSoltar() == false)
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            return;
        }

        CGestorAnimPeaton.TEstadoEjecucion estadoAnim = m_pComporUsuario.GetEstadoAnim();
        switch (estadoAnim)
        {
            case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
                //El eFecto de la secuencia ha sido aplicado (Ha pasado por el frame correcto), por lo que el bicho puede dejar la escala con seguridad
                if (m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(GetNumSec()))
                {
                    Suelta();
                    m_bSoltado = true;
                    // After Suelta the state is ESPERANDO_MENSAJE, so this branch runs only once.
                    break;
                }
                break;
            case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
            // The animation ended or failed. If it had no time mark, the drop never ran, so do it
            // here before deactivating.
            case CGestorAnimPeaton.TEstadoEjecucion.STE_SEC_QUITADA:
                //Si no se ha consumido la marca de tiempo (La escala no se ha soltado) pero hay marca de tiempo, soltamos la escala
                if(m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(GetNumSec()) == false)
                {
                    Suelta();
                    m_bSoltado = true;
                }

                IniciaDesactivacion();
                break;
        }
    }
    private void Run_Frenando()
    {
        if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
    private void Run_Esperando()
    {
        if (m_bLlegoMensaje)
        {
            //Hay que restaurar el entorno en el que estban los bichos
            if (m_pVentana != null && Misc.TestBichoEsElActivo(m_pBicho)  && Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() != m_pBicho.m_nEscenario)
            {
                //Quito la marca de que miro por la ventana en esa ventana
                m_pBicho.SetMirandoPorVentana(m_pVentana,false);
                Misc.GestionaCamaraAlDejarDeAsomarAVentana(m_pBicho, m_pVentana);
                //Lo saco de la ventana para re-reposicionarlo (Durante la operación como la escala está enredada en la propia ventana, no es capaz de sacar bien la acción de bajarse de la ventana).
                m_pBicho.QuitaDeLaVentana();
            }
            IniciaDesactivacion();
        }
    }
  
    // Otros(propios):
    private void BorraVars()
    {
        m_uEstado = TEstado.INACTIVA;
        m_pEscala = null;
        m_pPared = null;
        m_DescPosSoltar.DP_NULL();
        // m_TipoEscala falls back to the roll-up ladder, the same default that a save without an
        // order would carry.
        m_bSoltado = m_bLlegoMensaje = false;
        m_pVentana = null;
        m_TipoEscala = TipoBicho.TPB_ESCALA_ENROLLABLE;
    }
    private void LiberaVars() { }

    private void GestionaOrdenSoltarEscala(TOrdenUsuario pOrdenUsuario)
    {
        m_pComporUsuario.Para();
        if (m_pEscala != null)
            m_pEscala.SetNoTransferiblePorUso(false);
        m_pVentana = null;
       
        // This can be null when the unit carries no ladder of this type; PuedoSoltar rejects that
        // case before it is used.
        m_pEscala = m_pBicho.GetContenedor().GetBichoDeTipo(m_TipoEscala, null);

        TDescriptorPosicion pDescPosSoltar = new TDescriptorPosicion();  //Aquí almacenamos donde debe quedarse (Comprobado resituación)
        pDescPosSoltar.Posicion = m_DescPosSoltar.Posicion;
        pDescPosSoltar.pSector = m_DescPosSoltar.pSector;
        if ( PuedoSoltar(pOrdenUsuario.u.InfoPared.pPared) )
        {
            //Voy a por la escala
            m_uEstado = TEstado.YENDO;

            //Capturamos la pared en donde debemos incrustar la escala
            m_pPared = pOrdenUsuario.u.InfoPared.pPared; //Asumimos que el puntero sigue siendo valido...
            bool bQuiereCorrer = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE ? true : false);
            
            //Obtengo el mejor estado lgico posible
            CGestorEstadosLogicos.TEstadoLogico mejorEstado = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
            
            //Un apaarejo
            m_pEscala.SetNoTransferiblePorUso(true);
            
            // The order's click point is replaced by an access point computed for the wall,
            // written into m_DescPosSoltar.
            Globals.g_pMundo.CalculaPuntoAccesoParaDesenrollarEscala(m_pPared, pOrdenUsuario.u.InfoPared.Pos.Posicion, ref m_DescPosSoltar.Posicion, ref m_DescPosSoltar.pSector);
            // A nonzero result means no path to the point; signal refusal and reset, which also
            // unlocks the ladder.
            if ( m_pComporUsuario.VeteAPunto(m_DescPosSoltar, bQuiereCorrer, mejorEstado) != 0)
            {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                return;
            }
            PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
        }
        else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    private void GestionaOrdenSoltarEscalaPorVentana(TOrdenUsuario pOrdenUsuario)
    {
        m_pComporUsuario.Para();
        if (m_pEscala != null)
            m_pEscala.SetNoTransferiblePorUso(false);

        m_pEscala = m_pBicho.GetContenedor().GetBichoDeTipo(m_TipoEscala, null);   
        // Set before the check because PuedoSoltarPorVentana reads it; the check needs a window
        // that is not blocked.
        m_pVentana = pOrdenUsuario.u.pBicho;
        if (PuedoSoltarPorVentana())
        {
            //Voy a por la escala
            m_uEstado = TEstado.YENDO;

            bool bQuiereCorrer = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE ? true : false);
            //Obtengo el mejor estado lgico posible
            CGestorEstadosLogicos.TEstadoLogico mejorEstado = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

            //Un apaarejo
            m_pEscala.SetNoTransferiblePorUso(true);

            if ( m_pComporUsuario.VeteABicho(m_pVentana,bQuiereCorrer, mejorEstado,TTipoUso.USO_DESENROLLAR_ESCALA_POR_VENTANA) != 0)
            {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                return;
            }
            PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
        }
        else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
   
    private void GestionaOrdenDejaDeIr(TOrdenUsuario pOrdenUsuario)
    {
        switch (m_uEstado)
        {
            case TEstado.GIRANDO:
                //Si estbamos girando cancelo la operacin.
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;
            case TEstado.YENDO:
                // Braking only applies while standing; a crouched unit ends the action at once.
                if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL) //Si nos han dado la orden mientras estbamos agachados hemos terminado la operacin
                {
                    m_uEstado = TEstado.FRENANDO;
                    m_pComporUsuario.Frena();
                }
                else
                {
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION); //No es el estado lgico normal, no hay que pasar a estado de frenando.
                }
                break;
        }
    }
    private void Suelta()
    {
        if (m_pVentana != null)
        {
            //Soltar por la ventana
            TInfoVentana pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();

            // Through a window, the ladder is placed at the window's sibling on the far side, in
            // that sibling's scenario.
            m_pBicho.SacaDeInventarioEnPos(m_pEscala, pInfoVentana.GetHermano().GetPos(),pInfoVentana.GetHermano().GetSector(), pInfoVentana.GetHermano().GetSector().GetIndiceEscenario());
            m_pVentana.SetNoTransferiblePorUso(false);
            //Soltar estando agarrado a una pared, tenemos que soltar la escala en la pared, y decir al otro extremo de la escala que hemos bajado 
            Globals.g_pMundo.DesenrollaEscalaPorVentana(m_pBicho, m_pVentana, m_pEscala);

            if (Misc.TestBichoEsElActivo(m_pBicho))
            {
                //Quito la marca de que miro por la ventana en esa ventana
                m_pBicho.SetMirandoPorVentana(m_pVentana,false);
                Misc.GestionaCamaraAlAsomarAVentana(m_pBicho, m_pVentana);
                //Lo saco de la ventana para re-reposicionarlo (Durante la operación como la escala está enredada en la propia ventana, no es capaz de sacar bien la acción de bajarse de la ventana).
                m_pBicho.QuitaDeLaVentana();
            }
        }
        else
        {
            //Soltar normalmente
            m_pBicho.SacaDeInventarioEnPos(m_pEscala, m_DescPosSoltar.Posicion, m_DescPosSoltar.pSector, m_DescPosSoltar.pSector.GetIndiceEscenario());
            //Soltar estando agarrado a una pared, tenemos que soltar la escala en la pared, y decir al otro extremo de la escala que hemos bajado 
            Globals.g_pMundo.DesenrollaEscalaEnPared(m_pPared, m_pBicho, m_pEscala, m_DescPosSoltar.Posicion);
        }

        // The drop is complete only once MSG_FIN_OPERACION_ESCALA_DESPLEGABLE arrives.
        m_uEstado = TEstado.ESPERANDO_MENSAJE;
    }

    private uint GetNumSec()
    {
        //Obtenemos numero de la secuencia en funcin de si estamos de pie o agachados
        bool bFlancoIzq, bAgachado;
        bFlancoIzq = m_pEscala.GetFlagsCogible().IsSet(CBicho.TFlagsCoger.FC_FLANCO_IZQ);

        // UInt32.MaxValue is what callers get for any logical state other than standing or
        // crouched.
        uint iSec = UInt32.MaxValue;
        switch (m_pBicho.GetGEL().GetEstadoLogico())
        {
            case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL: iSec = (uint)CGestorAnimPeaton.TSecAnimPer.SAP2_SUELTA_ESCALA; break;
            case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO: iSec = (uint)CGestorAnimPeaton.TSecAnimPer.SAP2_SUELTA_ESCALA_AGACHADO; break;
        }

        return (iSec);
    }

    /// <summary>
    /// The wall argument is accepted but not checked; only being outside a vehicle and holding a
    /// ladder count.
    /// </summary>
    private bool PuedoSoltar(TPared pPared = null)
    {
        bool bRes = false;
        if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null && m_pEscala != null)
        {
            bRes = true;
        }
        return (bRes);
    }

    private bool PuedoSoltarPorVentana()
    {
        bool bRes = false;
        if ( m_pEscala != null &&  m_pVentana != null && !((TInfoVentana)m_pVentana.GetInfoEspecial()).EstaBloqueado())
        {
            bRes = true;
        }
        return (bRes);
    }
}
