using UnityEngine;
using System.Collections.Generic;

/* --------------------------- ZONA CLASE CAlemanScript ---------------------------- */
public partial class CAlemanScript : CCompor {

    /* ----- PROCS ----- */

    /* -------- ESTADO INDEPENDIENTE --------- */

    /* SubEstado Disparando */

    /* Desenfundando o encarando a target para disparar */
    void SubRun_In_Disparando_Encarando()
    {
        // primero comprobamos si estamos desenfundando
        if (m_bDesenfundandoArma)
        {
            CGestorDisparador.TEstado Est = m_pDisparador.GetEstado();
            switch(Est)
            {
            case CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA:
                break;
                
            case CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA:
                // paramos de desenfundar
                m_bDesenfundandoArma = false;
                // fijamos vista
                if (PosicionValidaFijaVista(m_TargetVistoDisparadoInDIS.GetDescPos()))
                {
                    m_pVigilador.FijaVistaEnTarget(m_TargetVistoDisparadoInDIS, 2/*TICKS_ENCARAR_TARGET*/);
                }
                else
                {
                    VuelveAlScriptSiHay();
                }
                break;
            }
        }
        // comprobamos si no, estamos arrodillándonos
        else if (m_bArrodillandoseInDIS)
        {
            CGestorMovimiento.TEstadoEjec Est = m_pGMov.GetEstado();
            switch(Est)
            {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                break;
                
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                // paramos de arrodillarnos
                m_bArrodillandoseInDIS = false;
                // fijamos vista
                if (PosicionValidaFijaVista(m_TargetVistoDisparadoInDIS.GetDescPos()))
                {
                    m_pVigilador.FijaVistaEnTarget(m_TargetVistoDisparadoInDIS, 2/*TICKS_ENCARAR_TARGET*/);
                }
                else
                {
                    VuelveAlScriptSiHay();
                }
                break;
            }
        }
        // sino ya estamos encarando a target
        else
        {
            CVigilador.TEstadoPublico Estado = m_pVigilador.GetEstadoPublico();
            switch(Estado)
            {
            case CVigilador.TEstadoPublico.STP_CUMPLIDO:
            case CVigilador.TEstadoPublico.STP_FALLADO:
                // comprobamos si el target que estábamos mirando sigue muerto, en ese 
                // caso no le disparamos más, y nos ponemos a buscarlo (claro que se seguirá
                // alertando a los compañeros que estén lejos)
                if (m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
                {
                    PonEnSubEstado_In_Disparando_Buscando(false, false);
                    return;
                }
                // mientras sigamos viéndolo, le seguimos disparando
                if (Si_VeoTargetVistoAhora_Actualiza(m_TargetVistoDisparadoInDIS))
                {
                    // SI ESTOY NERVIOSO o TESTEAMOS INICIATIVA PROPIA DE TARGET (ESO SI, TIENE Q ESTAR VIVO, NO MUERTO NI MURIÉNDOSE)
                    // SE LO CARGAMOS
                    if (EstoyNervioso() || (m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy() != null && m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy().CompruebaTienesIniciativaPropia()))
                        PonEnSubEstado_In_Disparando_Disparando();
                    // SINO, ME QUEDO ENCARADO HACIA ÉL SIN DISPARARLE
                    else
                    {
                        PonEnSubEstado_In_Disparando_ApuntandoFijo();
                    }
                }
                // si no le veo, le pierdo y me pongo a buscarlo
                else
                {
                    PonEnSubEstado_In_Disparando_Buscando(false, false);
                }
                break;

            default:
                break;
            }
        }
    }

    /* Pasa cuando se ha perdido a target y se miran alrededor para verlo */
    void SubRun_In_Disparando_Buscando()
    {
        switch (m_pGMov.GetEstado())
        {
        case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
        case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
            break;

        case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            PonEnSubEstado_In_Disparando_MirandoAlrededor();
            break;

        case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
            // Failing to reach the search point reports the ally as lost to the intendance, using
            // the last known position, before looking around.
            Globals.g_pMundo.GetIntendencia().EVI_PerdidoAliado(m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy()
                , m_TargetVistoDisparadoInDIS.GetDescPosBicho());
            PonEnSubEstado_In_Disparando_MirandoAlrededor();
            break;
        }
    }

    void SubRun_In_Disparando_MirandoAlrededor()
    {
        switch(m_pVigilador.GetEstadoPublico())
        {
        case CVigilador.TEstadoPublico.STP_CUMPLIDO:
        case CVigilador.TEstadoPublico.STP_FALLADO:
            // The first run in which the watcher is facing a point or target ends the search:
            // control goes back to the script and the marker is removed.
            VuelveAlScriptSiHay();
            QuitaPegote();
            break;
        }
    }

    /* Disparando siguiendo la pista y mirando alrededor */
    void SubRun_In_Disparando_SiguiendoPista()
    {
        switch (m_pGMov.GetEstado())
        {
        case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
        case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
            break;

        case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
        case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
            // The next point is tried whether the move succeeded or failed, so an unreachable
            // point is skipped rather than ending the trail.
            if (!VeASiguientePuntoDePista())
            {
                PonEnSubEstado_In_Disparando_MirandoAlrededor();
            }
            break;
        }
    }
    
    /* Disparando tal cual */
    void SubRun_In_Disparando_Disparando()
    {
        CGestorDisparador.TEstado Est;
        if (m_bDesenfundandoArma)
        {
            Est = m_pDisparador.GetEstado();
            switch(Est)
            {
            case CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA:
                break;

            case CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA:
                m_bDesenfundandoArma = false;
                // veo el target pues disparamos
                if (VeoTargetAhora(m_TargetVistoDisparadoInDIS))
                {
                    bool bDisparar = true;
                    //Mira si está en modo conductor de arma estática
                    if (m_ModoEspecialQueSoy == TModoEspecial.ME_CONDUCTOR_ARMA_ESTATICA)
                    {
                        // A driver of a static weapon whose target is in range hands over to that
                        // mode instead of shooting the handheld weapon.
                        if (TestTargetATiroDeArmaEstatica(m_TargetVistoDisparadoInDIS.GetBicho()) == ETARGET_A_TIRO.T_OBJETIVO_EN_RANGO)
                        {
                            //Se pone en el ModoIndependiente CONDUCTOR_ARMA_ESTATICA
                            PonEnModo_Independiente(TEstadoIndep.STI_CONDUCTOR_ARMA_ESTATICA, m_TargetVistoDisparadoInDIS.GetDescPos());
                            bDisparar = false;
                        }
                            
                    }
                    if(bDisparar)
                        m_pDisparador.DisparoATarget(m_TargetVistoDisparadoInDIS);
                    
                }
                // si no veo el target, lo busco
                else
                {
                    PonEnSubEstado_In_Disparando_Buscando(false, false);

                }
                break;
            }
        }
        else
        {
            Est = m_pDisparador.GetEstado();
            switch (Est)
            {
            case CGestorDisparador.TEstado.ST_EJECUTANDO:
            case CGestorDisparador.TEstado.ST_EJEC_ENFUNDA:
            case CGestorDisparador.TEstado.ST_CUMP_ENFUNDA:
            case CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA:
                break;

            case CGestorDisparador.TEstado.ST_CUMPLIDO:
            case CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA:
            case CGestorDisparador.TEstado.ST_FALLADO:
                // comprobamos munición
                if (ComprobarMunicionDespuesDeDisparo())
                {
                    // si el target estaba muerto, entonces salimos de estado independiente
                    if (m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
                    {
                        //Si lo he matado yo
                        if (m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy().GetBichoQueMeMato() == m_pBicho)
                        {
                            PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_CADAVER, m_TargetVistoDisparadoInDIS.GetBichoVisto());
                        }
                        else
                        {
                            PonEnSubEstado_In_Disparando_MirandoAlrededor();
                        }
                        
                    }
                    // si no lo testeamos
                    else
                    {
                        // The target is alive and ammo remains: the shot timer is shortened before
                        // the next burst is ordered.
                        m_pDisparador.DecrTiempoDisparo();

                        // si no lo vemos, nos ponemos a buscarlo
                        if (!VeoTargetAhora(m_TargetVistoDisparadoInDIS))
                        {
                            PonEnSubEstado_In_Disparando_Buscando(false, false);
                        }
                        // sino seguimos disparando.
                        else
                        {
                            PonEnSubEstado_In_Disparando_Disparando();
                        }
                    }
                }
                break;
            }
        }
    }

    void SubRun_In_Disparando_YendoATransfer()
    {
        switch (m_pGMov.GetEstado())
        {
        case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
        case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
            break;
            
        case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
        case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
            PonEnSubEstado_In_Disparando_MirandoAlrededor();
            break;
        }
    }

    /* Mira hacia target y QUEDA QUIETO SEGUN SOSPECHOSO o y mira descuidadamente */
    void SubRun_In_Disparando_ApuntandoFijo()
    {
        if (m_uTimerApuntandoFijoDIS != 0)
        {
            m_uTimerApuntandoFijoDIS--;
            // Progress fraction drives the marker: with m_uParGlobalTicksApuntadoFijoDIS at 100
            // and 50 ticks left, 20 * 50/100 gives 10, so the value falls from 20 toward 0 as the
            // timer runs out.
            PonPegote((int)(20.0f * ((float)m_uTimerApuntandoFijoDIS / (float)m_uParGlobalTicksApuntadoFijoDIS)), -1);
        }
        // Checked after the decrement, so the tick that brings the timer to zero turns nervous at
        // once; a timer that was already zero also sets nervous again on every run.
        if(m_uTimerApuntandoFijoDIS == 0)
        {
            SetNervioso();
            QuitaPegote();
        }

        // primero comprobamos si estamos desenfundando
        if (m_bDesenfundandoArma)
        {
            CGestorDisparador.TEstado Est = m_pDisparador.GetEstado();
            switch (Est)
            {
            case CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA:
                break;

            case CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA:
                // fijamos vista
                if (PosicionValidaFijaVista(m_TargetVistoDisparadoInDIS.GetDescPos()))
                {
                    m_pVigilador.FijaVistaEnTarget(m_TargetVistoDisparadoInDIS, 2/*TICKS_ENCARAR_TARGET*/);
                }
                else
                {
                    VuelveAlScriptSiHay();
                }
                // paramos de desenfundar
                m_bDesenfundandoArma = false;
                break;
            }
        }
        else
        {
            // si estoy nervioso o el target toma la iniciativa, pasamos a disparar de nuevo
            if(EstoyNervioso() || (m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy() != null && m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy().CompruebaTienesIniciativaPropia()))
            {
                // Nervous is set here too when only the target's initiative triggered the change,
                // so later checks in the same run and the alarm below see it.
                SetNervioso();
                // A target that died while being aimed at is searched for rather than faced, so no
                // shooting starts against a dead body.
                if(!m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
                    PonEnSubEstado_In_Disparando_Encarando();
                else//Si el target esta muerto vuelvo a buscar
                    PonEnSubEstado_In_Disparando_Buscando(false, false);
            }
                    
            // si no lo veo, quito el pegote y me pongo nervioso
            else if (!VeoTargetAhora(m_TargetVistoDisparadoInDIS))
            {
                QuitaPegote();
                SetNervioso();
            }
        }
        // Runs on every tick while nervous, including the tick where nervousness was just set
        // above, so the alarm keeps being raised for as long as this substate lasts.
        if(EstoyNervioso())
            LanzaAlarma(true);
    }

    void SubRun_In_Disparando_BuscandoFalladoEncarando()
    {
        if (m_bDesenfundandoArma)
        {
            CGestorDisparador.TEstado Est = m_pDisparador.GetEstado();
            switch (Est)
            {
            case CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA:
                break;

            case CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA:
                // fijamos vista
                if (PosicionValidaFijaVista(m_TargetVistoDisparadoInDIS.GetDescPos()))
                {
                    m_pVigilador.FijaVistaEnTarget(m_TargetVistoDisparadoInDIS, 2/*TICKS_ENCARAR_TARGET*/);
                }
                else
                {
                    VuelveAlScriptSiHay();
                }
                // paramos de desenfundar
                m_bDesenfundandoArma = false;
                //ponemos el timer
                m_iTimerInDIS = TIEMPO_ENCARANDO_FALLADOBUSCANDO_DIS;
                break;
            }
        }
        else if (m_bArrodillandoseInDIS)
        {
            CGestorMovimiento.TEstadoEjec Est = m_pGMov.GetEstado();
            switch (Est)
            {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                break;

            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:

                // fijamos vista
                if (PosicionValidaFijaVista(m_TargetVistoDisparadoInDIS.GetDescPos()))
                {
                    m_pVigilador.FijaVistaEnTarget(m_TargetVistoDisparadoInDIS, 2/*TICKS_ENCARAR_TARGET*/);
                }
                else
                {
                    VuelveAlScriptSiHay();
                }

                // paramos de arrodillarnos
                m_bArrodillandoseInDIS = false;
                m_iTimerInDIS = TIEMPO_ENCARANDO_FALLADOBUSCANDO_DIS;
                break;
            }
        }
        else
        {
            // Checked before the decrement, so the timer is held at zero instead of wrapping below
            // it.
            if (m_iTimerInDIS == 0)
            {
                VuelveAlScriptSiHay();
            }
            else
            {
                m_iTimerInDIS--;
            }
        }
    }

    /* Sigue la zona perdida hasta que se acaben los puntos y se ponga a mirar alrededor */
    void SubRun_In_Disparando_Buscando_SiguiendoZonaPerdida()
    {
        switch (m_pGMov.GetEstado())
        {
        case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
        case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
            break;

        case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
        case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
            if (!VeASiguientePuntoDeZonaPerdida())
            {
                PonEnSubEstado_In_Disparando_MirandoAlrededor();
            }
            break;
        }
    }

    /* -------- UTILS SUBESTADO DISPARANDO --------- */

    bool VeAPrimerPuntoDePista()
    {
        m_nPuntoDePistaInDIS = 0;
        return VeASiguientePuntoDePista();
    }

    bool VeASiguientePuntoDePista()
    {
        bool bHayPunto = false;

        TPistaInfo Par = (TPistaInfo)m_pBichoPistaInDIS.GetInfoEspecial();

        // si estamos en el primer punto, ponemos la lista a seguir
        if (m_nPuntoDePistaInDIS == 0 && Par != null)
        {
            // The trail list is chosen only on the first point; later calls reuse m_nPistaID, so
            // the target must not change in the middle of a trail.
            TPistaInfo.TItemHistorial pVictim = Par.GetInfoBicho(m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy());
            // Par is tested before use here, so a trail owner without trail info returns false
            // below on the first point.
            m_nPistaID = pVictim.GetIDList();
        }

        // Returns false once the index reaches the count of points for the list, which is what
        // sends the callers to looking around; a list with zero points ends the trail at once.
        if (Par != null && m_nPuntoDePistaInDIS < Par.GetNumPuntosPorID(m_nPistaID))
        {
            TPistaInfo.TPuntoInspec Pu = Par.GetPuntoDeIDPorIndice(m_nPistaID, m_nPuntoDePistaInDIS);
            VeAPunto(Pu.DescPos, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);
            // Advanced after the move is ordered, so the index always names the next point to
            // visit, not the current one.
            m_nPuntoDePistaInDIS++;
            bHayPunto = true;
        }
        else
        {
            bHayPunto = false;
        }

        return bHayPunto;
    }

    void ResetTickSinVerTargetInDIS()
    {
        m_nTicksSinVerTargetInDIS = 0;
    }

    /* ----- ZONA PERDIDA (DIS) ---------- */

    bool VeAPrimerPuntoDeZonaPerdida()
    {
        m_nZonaPerdida_PuntoActual = 0;
        return VeASiguientePuntoDeZonaPerdida();
    }

    bool VeASiguientePuntoDeZonaPerdida()
    {
        bool bRetCodigo = true;
        CZonaPerdida pZP = Globals.g_pMundo.GetZonasPerdidas().GetZonaPerdida((uint)m_nZonaPerdidaID);
        // Same rule as the trail: reaching the point count ends the lost zone and the caller falls
        // back to looking around.
        if (m_nZonaPerdida_PuntoActual >= pZP.GetCantidadDePuntos())
        {
            bRetCodigo = false;
        }
        else
        {
            TDescriptorPosicion pDP = new TDescriptorPosicion();
            pDP.Posicion = pZP.GetPunto(m_nZonaPerdida_PuntoActual);
            // The sector is looked up in the map of the zone's own scenario, not the soldier's,
            // because the move needs a sector that contains the point.
            pDP.pSector = Globals.g_pMundo.GetMapaSectoresById(pZP.GetIndiceEscenario()).FindSector(pDP.Posicion);
            VeAPunto(pDP, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);
            m_nZonaPerdida_PuntoActual++;
        }
        return bRetCodigo;
    }

    //Establece la patrulla para que vaya a detener a un aliado
    bool MandaPatrullaADetenerAliado(CBicho _pBitxo)
    {
        bool v_bAmigoDetenido = false;
        if (_pBitxo != null)
        {
            TPatrullaInfoAliadoDetener v_Paramus = new TPatrullaInfoAliadoDetener();
            v_Paramus.BorraVars();
            v_Paramus.SetAliado(_pBitxo);
            if (Globals.g_pMundo.GetIntendencia() != null
                && Globals.g_pMundo.GetIntendencia().GetZonas() != null)
            {
                // -1 means the sector belongs to no zone; in that case no patrol is asked and the
                // result stays false.
                int v_nZonaID = Globals.g_pMundo.GetIntendencia().GetZonas().GetZonaDelSector(_pBitxo.GetSector(), 1u);
                if (v_nZonaID != -1)
                {
                    //Recorro la lista de entidades
                    for (LinkedListNode<CEnte> l_Node = Globals.g_pMundo.GetIntendencia().GetZonas().GetListaEntes((uint)v_nZonaID).realList.First;
                        l_Node != null && !v_bAmigoDetenido;
                        l_Node = l_Node.Next)
                    {
                        CEnte l_pEnte = l_Node.Value;
                        if (l_pEnte != null)
                        {
                            // Message 224 lets each entity fill in v_Paramus; the shared parameter
                            // object carries the result between iterations, so its state after
                            // each call decides whether to stop.
                            l_pEnte.RecibeMensaje(224, v_Paramus);
                            CBicho l_pAmigo = v_Paramus.VaADetenerAAlguienYa();
                            //Si el amigo es nulo, siginifica que se ha encontrado el amigo a detener o el amigo a detener es el que ordena
                            if (l_pAmigo == null || l_pAmigo == _pBitxo)
                                v_bAmigoDetenido = true;
                        }
                    }
                }
            }
        }

        return v_bAmigoDetenido;
    }

    //---------------------MAQ Estados (funciones abstractas)------------------------------------
    //Atento a apostados
    /**
     * Desenfunda el arma, pues comienza a dispararse en un TIEMPO ATENTO A APOSTADOS 
     */
    void PriDesenfundaArma()
    {
        // With the watch timer still running the draw plays its animation; at zero the weapon
        // appears drawn at once.
        if (m_iTimerAtentoAApostados != 0)
        {
            m_pDisparador.DesenfundaArma();
        }
        else 
            m_pDisparador.DesenfundaArmaSinAnimacion();
    }

    /* -------- ESTADO INDEPENDIENTE --------- */
    void PonEnModo_CambiandoArma()
    {
        // The mode and state are left before the global state is changed, and the flag keeps the
        // weapon from being holstered by that exit, since holstering is handled below.
        AlSalirDelModo(TFlagAlSaModo.FLASM_NULO);
        AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);

        // me pongo en estado STANDARD, CAMBIA_ARMA
        SetFlagsDeEstado_Gl(TEstadoGlobal.STG_CAMBIANDO_ARMA);
        m_EstadoGl = TEstadoGlobal.STG_CAMBIANDO_ARMA;
        m_bDesenfundandoArma = false;
        m_bEnfundandoArma = false;
        // si estamos ejecutando alguna animación de desenfundar, la dejamos terminar
        if (!m_pDisparador.TestArmaEnfundada())
        {
            if (m_pDisparador.GetEstado() == CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA)
            {
                m_bDesenfundandoArma = true;
            }
            else if (m_pDisparador.GetEstado() == CGestorDisparador.TEstado.ST_EJEC_ENFUNDA)
            {
                m_bEnfundandoArma = true;
            }
            else if (m_pDisparador.TestArmaDesenfundada())
            {
                m_pDisparador.EnfundaArmaConAnimacion();
                m_bEnfundandoArma = true;
            }
        }
    }

    void Run_Gl_CambiandoArma()
    {
        // si estamos desenfundando con animación, dejamos que termine, 
        // y cuando acabe empezamos a enfundar la nueva arma
        if (m_bDesenfundandoArma)
        {
            CGestorDisparador.TEstado Est = m_pDisparador.GetEstado();
            switch (Est)
            {
                case CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA:
                    // The holster starts only once the draw has finished, since both animations
                    // run on the same shooter.
                    m_pDisparador.EnfundaArmaConAnimacion();
                    m_bEnfundandoArma = true;
                    break;
            }
        }

        // una vez enfundada, seleccionamos la pistola
        if (m_pDisparador.TestArmaEnfundada())
        {
            m_pDisparador.SeleccionaArmaTipo(IdArma.Val.ARMA_ALEMAN_PISTOLA);
            VuelveAlScriptSiHay();        
        }
    }

    bool ComprobarMunicionDespuesDeDisparo()
    {
        bool bContinuar = true;

        // Disparo correcto, comprobamos munición
        if (!m_pDisparador.CheckArmaConBalas())
        {
            // Running out of ammo ends the shooting logic for this tick; callers must not go on
            // using the target after a false return.
            PonEnModo_CambiandoArma();
            bContinuar = false;
        }
        return bContinuar;
    }

    void AlSalirDelSubEstadoActual_In_DisparandoQuieto(TSubEstadoIndep SubEstadoProximo)
    {
        //Quitamos la flag de disparar
        m_pBicho.GetFlagsVisibilidad().Clear(10);
        // dependiendo de en qué situación estamos hay cuestiones a tener en cuenta
        switch (m_SubEstadoIn)
        {
        case TSubEstadoIndep.SSTI_DIQ_DISPARANDO:
            // siempre que le tomemos fobia a un no disparamos más, aunque la siguiente 
            // vez que le volvamos a ver, no le tomaremos fobia directamente y le seguiremos, sino
            // habrá un bucle entre seguir y no disparar/disparar... si no hay nueva tirada de no dispar
            Notifica_TeDejoDeDisparar(m_TargetVistoInDIQ);
            break;

        case TSubEstadoIndep.SSTI_DIQ_MIRANDO_FIJO:
            // si estábamos mirando para alguien fijamente, quitamos el temporizador de mirar
            // fijamente al target (que el icono del target este flasheando)
            QuitaPegote();
            break;

        case TSubEstadoIndep.SSTI_NULO:
        case TSubEstadoIndep.SSTI_DIQ_ENCARANDO:
        case TSubEstadoIndep.SSTI_DIQ_SALIENDO_DE_VENTANA:
        case TSubEstadoIndep.SSTI_DIQ_MIRANDO_ALREDEDOR:
            break;
        }
    }

    //ESTADOS
    void AplazaEstado_In_DisparandoQuieto(TAlSaRet AlSaRet, CTargetVisto TargetVisto)
    {
        // nos ponemos como res el estado pedido
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_DISPARANDO_QUIETO;
        m_TargetVistoInDIQ.Asigna(TargetVisto);

        EjecutaEstadoIntermedio(AlSaRet);
    }

    void PonEnEstado_In_DisparandoQuieto(CTargetVisto TargetVisto)
    {
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);
        // If the current state cannot be left yet, the request is stored as the pending state and
        // is run later with the same target.
        if (AlSaRet != TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_In_DisparandoQuieto(AlSaRet, TargetVisto);
            return;
        }
        
        // pasamos mando de target a quien sea
        Notifica_TeTomoDeTarget(TargetVisto);

        // si el target que tenemos, es el que noqueamos o similar nos pasamos el mando a nosotros
        if(m_bFocoAsociado && m_pBichoFoco != null && m_pFoco != null)
        {
            // Message 217 passes the target on to the associated light holder so that it keeps
            // pointing at the same target.
            m_pBichoFoco.RecibeMensaje(217, TargetVisto);
        }

        // si no estamos en DISPARANDO ni DISPARANDO_QUIETO, ponemos el pegote
        bool bReinicia = m_EstadoGl == TEstadoGlobal.STG_INDEPENDIENTE && (m_EstadoIn == TEstadoIndep.STI_DISPARANDO || m_EstadoIn == TEstadoIndep.STI_DISPARANDO_QUIETO);
        SetEstadoIn(TEstadoIndep.STI_DISPARANDO_QUIETO, TSubEstadoIndep.SSTI_NULO);
        m_TargetVistoInDIQ.CopyFrom(TargetVisto);
        m_pSentidos.SetDisparando(true);

        if (!bReinicia)
        {
            PonPegote(21, TIEMPO_ADMIRACION_DIQ);
        }

        // si está en la ventana, salimos
        if (m_pBicho.CompruebaEstaMirandoPorVentana())
        {
            // si le vemos en la misma dimensión, encaramos y disparamos
            if (m_TargetVistoInDIQ.GetBichoAunqueSeaDummy().m_nEscenario == m_pBicho.m_nEscenario)
            {
                // salimos de la ventana, pero sin enfundar
                PonEnSubEstado_In_DisparandoQuieto_SaliendoDeVentana();
            }
            else
            {
                PonEnSubEstado_In_DisparandoQuieto_Encarando();
            }
        }
        // si no, nos ponemos a disparar
        else
        {
            PonEnSubEstado_In_DisparandoQuieto_Encarando();
        }

        // desactivamos la apartabilidad
        m_pBicho.SetApartable(false);
    }

    void PonEnSubEstado_In_DisparandoQuieto_SaliendoDeVentana()
    {
        AlSalirDelSubEstadoActual_In_DisparandoQuieto(TSubEstadoIndep.SSTI_DIQ_SALIENDO_DE_VENTANA);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_DIQ_SALIENDO_DE_VENTANA);

        // Leaving a window needs the weapon holstered first; a draw in progress is let finish, and
        // only with nothing to holster does the posture change right away.
        if (m_pDisparador.TestArmaDesenfundada())
        {
            m_bEnfundandoArma = true;
            m_pDisparador.EnfundaArmaConAnimacion();
        }
        else if (m_pDisparador.GetEstado() == CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA)
        {
            m_bEnfundandoArma = true;
        }
        else
        {
            m_bEnfundandoArma = false;
            m_pGMov.CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
        }
    }

    void PonEnSubEstado_In_DisparandoQuieto_Encarando()
    {
        m_pGMov.Para();
        m_bArrodillandoseInDIQ = false;

        // Below a window, with the target in the same scenario, the soldier kneels first; facing
        // happens later in the run loop.
        if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO
            && m_TargetVistoInDIQ.GetEscenario() == m_pBicho.m_nEscenario)
        {
            // nos arrodillamos
            AlSalirDelSubEstadoActual_In_DisparandoQuieto(TSubEstadoIndep.SSTI_DIQ_ENCARANDO);
            SetSubEstadoIn(TSubEstadoIndep.SSTI_DIQ_ENCARANDO);
            m_pGMov.CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO, null);
            m_bArrodillandoseInDIQ = true;
        }
        // si no, pasamos el sistema estandar
        else
        {
            // comprobamos si estamos enfocando hacia target, si no es así no vemos a nadie
            if (Misc.CompruebaEstaEncaradoATargetVisto(m_pBicho, m_TargetVistoInDIQ, 5.0f))
            {
                // comprobamos si vemos a target, en ese caso ejecutamos la acción normal
                if (Si_VeoTargetVistoAhora_Actualiza(m_TargetVistoInDIQ))
                {
                    // si no está muerto o muriéndose, disparamos
                    if(!m_TargetVistoInDIQ.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
                        PonEnSubEstado_In_DisparandoQuieto_Disparando();
                    else//Si esta muerto cambiamos de estado
                        PonEnSubEstado_In_DisparandoQuieto_MirandoFijo();
                    
                }
                // sino, mirada fija
                else
                {
                    PonEnSubEstado_In_DisparandoQuieto_MirandoFijo();
                }
            }
            // si no estamos encarando, encaramos
            else
            {
                // encaramos siempre y cuando podamos, si no pasamos a estado de mirar fijamente
                if (PosicionValidaFijaVista(m_TargetVistoInDIQ.GetDescPos()))
                {
                    AlSalirDelSubEstadoActual_In_DisparandoQuieto(TSubEstadoIndep.SSTI_DIQ_ENCARANDO);
                    SetSubEstadoIn(TSubEstadoIndep.SSTI_DIQ_ENCARANDO);
                    m_pVigilador.FijaVistaEnTarget(m_TargetVistoInDIQ, 2/*TICKS_ENCARAR_TARGET*/);
                }
                else
                {
                    PonEnSubEstado_In_DisparandoQuieto_MirandoFijo();
                }
            }
        }
    }

    void PonEnSubEstado_In_DisparandoQuieto_Disparando()
    {
        AlSalirDelSubEstadoActual_In_DisparandoQuieto(TSubEstadoIndep.SSTI_DIQ_DISPARANDO);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_DIQ_DISPARANDO);

        // desenfundamos, y cuando haya desenfundado disparamos

        // si quedamos encarados no tendremos que encararla para disparar
        if (PosicionValidaFijaVista(m_TargetVistoInDIQ.GetDescPos()))
        {
            m_pVigilador.FijaVistaEnTarget(m_TargetVistoInDIQ, 2/*TICKS_ENCARAR_TARGET*/);
        }

        // siempre que le tomemos fobia a un no disparamos más, aunque la siguiente 
        // vez que le volvamos a ver, no le tomaremos fobia directamente y le seguiremos, sino
        // habrá un bucle entre seguir y no disparar/disparar... si no hay nueva tirada de no dispar
        Notifica_TeEstoyDisparando(m_TargetVistoInDIQ);

        // si ya estaba desenfundada disparamos
        if(m_pDisparador.TestArmaDesenfundada())
        {
            m_bDesenfundandoArma = false;
            bool bDisparar = true;
            //Mira si está en modo conductor de arma estática
            if (m_ModoEspecialQueSoy == TModoEspecial.ME_CONDUCTOR_ARMA_ESTATICA)
            {
                if (TestTargetATiroDeArmaEstatica(m_TargetVistoInDIQ.GetBicho()) == ETARGET_A_TIRO.T_OBJETIVO_EN_RANGO)
                {
                    //Se pone en el ModoIndependiente CONDUCTOR_ARMA_ESTATICA
                    PonEnModo_Independiente(TEstadoIndep.STI_CONDUCTOR_ARMA_ESTATICA, m_TargetVistoInDIQ.GetDescPos());
                    bDisparar = false;
                }
                            
            }
            if(bDisparar)
                m_pDisparador.DisparoATarget(m_TargetVistoInDIQ);
        }
        // si no estamos desenfundados, lo hacemos
        else
        {
            // A draw already in progress is not restarted; the flag makes the run loop shoot once
            // it ends.
            if (m_pDisparador.GetEstado() == CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA)
            {
                m_bDesenfundandoArma = true;
            }
            else
            {
                PriDesenfundaArma();
                m_bDesenfundandoArma = true;
            }
        }

        //Añado este vector de cara a target
        m_pBicho.GetFlagsVisibilidad().Set(10);
    }

    void PonEnSubEstado_In_DisparandoQuieto_MirandoFijo()
    {
        m_pGMov.Para();

        // si el target que nos manda está en la misma habitación que el personaje, "o por la 
        // ventana tal que", miramos fijamente para el target
        int nMiEscen;
        // While looking through a window the dummy's scenario counts as the soldier's own, so
        // targets seen through the window can be stared at.
        if (m_pBicho.CompruebaEstaMirandoPorVentana())
            nMiEscen = m_pBicho.GetDummy().GetEscenario();
        else
            nMiEscen = m_pBicho.m_nEscenario;

        if (nMiEscen == m_TargetVistoInDIQ.GetEscenario())
        {
            AlSalirDelSubEstadoActual_In_DisparandoQuieto(TSubEstadoIndep.SSTI_DIQ_MIRANDO_FIJO);
            SetSubEstadoIn(TSubEstadoIndep.SSTI_DIQ_MIRANDO_FIJO);
            m_iTimerInDIQ = TIEMPO_MIRANDO_FIJO;
            if (PosicionValidaFijaVista(m_TargetVistoInDIQ.GetDescPos())) 
            {
                m_pVigilador.FijaVistaEnTarget(m_TargetVistoInDIQ, 2/*TICKS_ENCARAR_TARGET*/);
            }
            else
            {
                // Deferred to the next run so that the substate, timer and marker below are still
                // set on this call.
                VuelveAlScriptSiHay_EnSiguienteRun();
            }

            PonPegote(22, TIEMPO_MIRANDO_FIJO);
        }
        // si no, volvemos al script
        else
        {
            VuelveAlScriptSiHay();
        }
    }

    void PonEnSubEstado_In_DisparandoQuieto_MirandoAlrededor()
    {
        AlSalirDelSubEstadoActual_In_DisparandoQuieto(TSubEstadoIndep.SSTI_DIQ_MIRANDO_ALREDEDOR);

        SetSubEstadoIn(TSubEstadoIndep.SSTI_DIQ_MIRANDO_ALREDEDOR);
        m_iTimerInDIQ = TIEMPO_MIRANDO_ALREDEDOR;
    }
    
    void ProcesaEventos_In_DisparandoQuieto(ref bool pbContinuaNormal, ref bool pbQuedaEventoPorProcesar)
    {
        //Se guarda el valor del flag de desenfundando
        bool bDesenfundando = m_pDisparador.EstaEjecutando();
        
        // By default the event is treated as handled and normal running goes on; only unknown
        // events stay pending.
        pbQuedaEventoPorProcesar = false;
        pbContinuaNormal = true;

        if (m_pSentidos.TestHayEventoInteres())
        {
            CASSentidos.TSensacion Sens = m_pSentidos.GetEventoInteres(true);

            switch (Sens.Evento)
            {
            case CASSentidos.TEvento.EV_VEB_DETENIDO:
                // si el detenido es el que estamos atendiendo en target, eliminamos el segundo temporizador
                if (Sens.TargetVisto.GetBichoAunqueSeaDummy() == m_TargetVistoInDIQ.GetBichoAunqueSeaDummy())
                {
                    QuitaPegote();
                    VuelveAlScriptSiHay();
                }
                break;

            // veo a un aliado
            case CASSentidos.TEvento.EV_VEB_ALIADO:

                switch (m_SubEstadoIn)
                {
                case TSubEstadoIndep.SSTI_DIQ_MIRANDO_FIJO:
                case TSubEstadoIndep.SSTI_DIQ_SALIENDO_DE_VENTANA:
                case TSubEstadoIndep.SSTI_DIQ_MIRANDO_ALREDEDOR:
                    // si no estamos atendiendo a un target primario, vamos a él a detenerlo
                    if (!bDesenfundando)
                    {
                        PonEnModo_Independiente_DisparandoTarget(Sens.TargetVisto);
                        pbContinuaNormal = false;
                    }
                    break;

                case TSubEstadoIndep.SSTI_DIQ_ENCARANDO:
                case TSubEstadoIndep.SSTI_DIQ_DISPARANDO:
                    // si es el mismo que atendíamos, actualizamos el target visto
                    if (Sens.TargetVisto.GetBichoAunqueSeaDummy() == m_TargetVistoInDIQ.GetBichoAunqueSeaDummy())
                    {
                        // Refreshing the known target also passes the new data to the light
                        // holder, as on entry.
                        m_TargetVistoInDIQ.Actualiza();
                        if (m_bFocoAsociado && m_pBichoFoco != null && m_pFoco != null)
                        {
                            m_pBichoFoco.RecibeMensaje(217, m_TargetVistoInDIQ);
                        }
                    }
                    // SI NO, es que está viendo a otro compañero
                    else
                    {
                        // si no estamos atendiendo a un target primario, vamos a él a detenerlo
                        if (!bDesenfundando)
                        {
                            // efectivamente vamos a él a decirle que se pare
                            Sens.TargetVisto.Actualiza();
                            PonEnModo_Independiente_DisparandoTarget(Sens.TargetVisto);
                            pbContinuaNormal = false;
                        }
                    }
                    break;

                default:
                    break;
                }
                break;

            // oímos un disparo, nos importa si estamos disparando quieto o independiente
            case CASSentidos.TEvento.EV_OIR_DISPARO:
                // si estamos desenfundando no nos importa
                if (bDesenfundando)
                    break;

                if (Sens.TargetVisto.GetBichoAunqueSeaDummy() == null || Sens.TargetVisto.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
                    break;

                bool bMismoTarget = Sens.TargetVisto.GetBichoAunqueSeaDummy() == m_TargetVistoInDIQ.GetBichoAunqueSeaDummy();
                bool bMirandoAlrededorFijo = m_SubEstadoIn == TSubEstadoIndep.SSTI_DIQ_MIRANDO_FIJO
                            || m_SubEstadoIn == TSubEstadoIndep.SSTI_DIQ_MIRANDO_ALREDEDOR;

                // The same target heard while staring or looking around is faced again; while
                // facing or shooting only its data is refreshed, and shots from others are
                // ignored.
                if (bMismoTarget && bMirandoAlrededorFijo)
                {
                    // si es el mismo que atendíamos, y buscamos posiciones posibles, pasamos a encarar
                    // hacia esas posiciones
                    m_TargetVistoInDIQ.Asigna(Sens.TargetVisto);
                    PonEnSubEstado_In_DisparandoQuieto_Encarando();
                    
                }
                else if (bMismoTarget && !bMirandoAlrededorFijo)
                {
                    // si es el mismo que atendíamos, estamos disparando, no quitamos la vista de él
                    m_TargetVistoInDIQ.Asigna(Sens.TargetVisto);
                }
                break;

            default:
                // Events this state does not handle are left for the caller to process.
                pbQuedaEventoPorProcesar = true;
                break;
            }
        }
    }
}
