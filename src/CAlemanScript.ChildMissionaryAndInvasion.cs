/*
 * Runs the German soldier's behaviour for three situations: confronting a child he has seen,
 * scolding a missionary, and carrying out invasion operations that may pass through transfers or
 * cut or hook onto barbed wire. Each situation follows one pattern. Entry methods first call the
 * substate exit handler with the next substate, then record the new substate and start a movement,
 * gaze or animation request. Run methods dispatch on the current substate unless a vigilance check
 * reports something, and SubRun methods poll the movement manager, watcher or animation manager on
 * every run. When AlSalirDelEstado does not return ASR_NORMAL, the requested state is stored in
 * the m_Estado...Res fields and an intermediate state runs first.
 */
using UnityEngine;

public partial class CAlemanScript : CCompor
{
    #region FUNCIONES SCRIPT

    // Submáquina de estados correspondiente a Atendiendo al Niño:
    private void SubRun_In_AtendiendoNino_Encarando()
    {
        // Polls the watcher on every run. Paused and running change nothing, so the substate
        // simply waits until the watcher reports failure or completion.
        CVigilador.TEstadoPublico EstadoPublicoVigilador = m_pVigilador.GetEstadoPublico();
        switch (EstadoPublicoVigilador)
        {    
            case CVigilador.TEstadoPublico.STP_PAUSADO: break;
            case CVigilador.TEstadoPublico.STP_EJECUTANDO: break;
            
            // If the watcher fails, the child is sent to its confinement point and
            // m_bLoHaMandadoAConfinamiendoInANV is set. The soldier then switches to shooting at
            // the creature held in m_BichoVistoInANI.
            case CVigilador.TEstadoPublico.STP_FALLADO:
                m_pNinoInANI.RecibeMensaje((int)TMensaje.MSG_VE_A_PUNTO_DE_CONFINAMIENTO, null);
                m_bLoHaMandadoAConfinamiendoInANV = true;
                // A new CTargetVisto is built and filled by Asigna from m_BichoVistoInANI each
                // time, so the shooting state receives its own target object.
                CTargetVisto pTargetVistoTmp = new CTargetVisto();
                pTargetVistoTmp.Asigna(m_BichoVistoInANI);
                PonEnEstado_In_Disparando(pTargetVistoTmp);
                break;
             
            case CVigilador.TEstadoPublico.STP_CUMPLIDO:
                // Se queda mirando durante un tiempo hasta que se harta de mirar y suita al nino
                PonEnSubEstado_In_AtendiendoNino_EscuchandoChivatazoDeNino();
                break;
        }
    }
    
    private void SubRun_In_AtendiendoNino_EscuchandoChivatazoDeNino()
    {
        // The check runs before the decrement. With the timer at 3, runs one to three bring it to
        // 0 and the fourth run triggers. A timer that is already zero or negative triggers on the
        // first run.
        if (0 >= m_iTimerEscuchandoInANI)
        {
            m_pNinoInANI.RecibeMensaje((int)TMensaje.MSG_VE_A_PUNTO_DE_CONFINAMIENTO, null);
            m_bLoHaMandadoAConfinamiendoInANV = true;
            CTargetVisto pTargetVistoTmp = new CTargetVisto();
            pTargetVistoTmp.Asigna(m_BichoVistoInANI);
            PonEnEstado_In_Disparando(pTargetVistoTmp);
        }
        // The decrement also runs on the triggering run, which leaves the timer at -1.
        m_iTimerEscuchandoInANI--;
    }
    
    // Salida de los subestados del estado correspondiente a AtendiendoNinoVisto:
    private void AlSalirDelSubEstadoActual_In_AtendiendoNinoVisto(TSubEstadoIndep SubEstadoProximo)
    {
        // Ya tenemos que bajar la creatividad...
        m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ALEMAN_INTERES);

        // The switch reads the substate being left, while SubEstadoProximo is the one about to be
        // set. This is why every entry method calls this handler before SetSubEstadoIn.
        switch (m_SubEstadoIn)
        {
            case TSubEstadoIndep.SSTI_ANV_YENDO_HASTA_NINO:
                // Leaving the approach for anything other than the talk releases the child, unless
                // he was already sent to confinement. Going on to the talk keeps him, because the
                // talk sends its own message.
                if (   TSubEstadoIndep.SSTI_ANV_ECHANDO_CHARLA != SubEstadoProximo 
                    && false == m_bLoHaMandadoAConfinamiendoInANV)
                {
                    // Si vamos a otro sitio antes de echar la charla y no le hemos mandado antes ya
                    // volvemos a dejar al niño tranquilo.
                    m_NinoVistoInANV.pBicho.RecibeMensaje((int)TMensaje.MSG_VE_A_PUNTO_DE_CONFINAMIENTO, null);
                }
                break;
            // Leaving the talk releases the child if the flag is still false. It always removes
            // the animation sequence, whether or not the talk finished.
            case TSubEstadoIndep.SSTI_ANV_ECHANDO_CHARLA:
                if (false == m_bLoHaMandadoAConfinamiendoInANV)
                {
                    // Si estaba echando la charla y no le hemos mandado antes ya, volvemos a dejar al niño tranquilo.
                    m_NinoVistoInANV.pBicho.RecibeMensaje((int)TMensaje.MSG_VE_A_PUNTO_DE_CONFINAMIENTO, null);
                }
                // Y hay que parar la animación.
                QuitaSecuenciaAle();
                break;
        }
    }
    
    // Antes de hacer lo que haría PonEnEstado_In_AtendiendoNinoVisto, guardamos lo que hay que retomar después del
    // estado intermedio:
    private void AplazaEstado_In_AtendiendoNinoVisto(TAlSaRet AlSaRet, TBichoVisto BichoVisto)
    {
        // Stores the global and independent state to resume, together with the seen child. The
        // state can then be taken up with the same target after the intermediate state that
        // AlSaRet selects.
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_NINO_VISTO;
        m_NinoVistoInANV.CopyFrom(BichoVisto);
        EjecutaEstadoIntermedio(AlSaRet);
    }
    
    private void PonEnEstado_In_AtendiendoNinoVisto(TBichoVisto BichoVisto)
    {
        // AlSalirDelEstado runs the exit of the current state. Any result other than ASR_NORMAL
        // defers this entry behind an intermediate state instead of entering now.
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
        if (TAlSaRet.ASR_NORMAL != AlSaRet)
        {
            AplazaEstado_In_AtendiendoNinoVisto(AlSaRet, BichoVisto);
        }
        else
        {
            SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_NINO_VISTO, TSubEstadoIndep.SSTI_NULO);
            
            // The target is copied and the flag reset before the substate entry, because the
            // approach and the exit handler both read m_NinoVistoInANV and
            // m_bLoHaMandadoAConfinamiendoInANV.
            m_NinoVistoInANV.CopyFrom(BichoVisto);
             
            // Además, no le hemos mandado a confinamiento aún:
            m_bLoHaMandadoAConfinamiendoInANV = false;
            
            // Le avisamos a éste bicho de que alguien le busca:
            m_NinoVistoInANV.pBicho.RecibeMensaje((int)TMensaje.MSG_ESTATE_QUIETO, null);
    
            PonEnSubEstado_In_AtendiendoNinoVisto_YendoHastaNino();
        }
    }
     
    // Entrada de los subestados del estado correspondiente a AtendiendoNinoVisto:
    private void PonEnSubEstado_In_AtendiendoNinoVisto_YendoHastaNino()
    {
        // The exit handler runs while m_SubEstadoIn still holds the old substate. It is told the
        // next one so it can decide whether to release the child.
        AlSalirDelSubEstadoActual_In_AtendiendoNinoVisto(TSubEstadoIndep.SSTI_ANV_YENDO_HASTA_NINO);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ANV_YENDO_HASTA_NINO);
        // Walks toward the child at speed 3.0. Completion and failure both lead to the talk in
        // SubRun_In_AtendiendoNinoVisto_YendoHastaNino.
        m_pGMov.VeABicho(m_NinoVistoInANV.pBicho, 3.0f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, 
                         TTipoUso.USO_APROXIMAR, TTipoMovilidad.TMOV_ALEMAN, TipoMovimiento.ALEMAN_RUN);
    }

    private void PonEnSubEstado_In_AtendiendoNinoVisto_EchandoCharla()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoNinoVisto(TSubEstadoIndep.SSTI_ANV_ECHANDO_CHARLA);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ANV_ECHANDO_CHARLA);
        // The child is told he is being scolded. The talk ends when the animation manager reports
        // STE_CUMPLIDO in SubRun_In_AtendiendoNinoVisto_EchandoCharla.
        m_NinoVistoInANV.pBicho.RecibeMensaje((int)TMensaje.MSG_TE_ESTOY_REGANANDO, null);
        PonSecuenciaAle(MaletaDeAnimacionesScriptableObject.ALEMAN_ANI_NINO_VISTO, true);
    }

    // Ejecutar estado:
    private void Run_In_AtendiendoNinoVisto()
    {
        // TestSucedeAlgoEnVigilancia(false) is checked first on every run. When it returns true,
        // the substate is not advanced on that run.
        if (!TestSucedeAlgoEnVigilancia(false))
        {
            switch (m_SubEstadoIn)
            {
                case TSubEstadoIndep.SSTI_ANV_YENDO_HASTA_NINO:
                    SubRun_In_AtendiendoNinoVisto_YendoHastaNino();
                    break;
                case TSubEstadoIndep.SSTI_ANV_ECHANDO_CHARLA:
                    SubRun_In_AtendiendoNinoVisto_EchandoCharla();
                    break;
            }
        }
    }
    
    // Submáquina de estados correspondiente a AtendiendoNinoVisto:
    private void SubRun_In_AtendiendoNinoVisto_YendoHastaNino()
    {
        // STE_CUMPLIDO and STE_FALLADO both start the talk, so a child the soldier cannot reach is
        // still scolded from wherever the movement stopped.
        switch (m_pGMov.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO: break;
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                PonEnSubEstado_In_AtendiendoNinoVisto_EchandoCharla();
                break;
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO: break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                PonEnSubEstado_In_AtendiendoNinoVisto_EchandoCharla();
                break;
        }
    }

    private void SubRun_In_AtendiendoNinoVisto_EchandoCharla()
    {
        // Once the animation completes, the child is released and the flag is set so the exit
        // handler won't send the message a second time. Control then returns to the script if
        // there is one.
        if (CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO == m_pGestorAnimPeaton.GetEstado())
        {
            m_NinoVistoInANV.pBicho.RecibeMensaje((int)TMensaje.MSG_VE_A_PUNTO_DE_CONFINAMIENTO, null);
            m_bLoHaMandadoAConfinamiendoInANV = true;
            VuelveAlScriptSiHay();
        }
    }

    // Salida de los subestados del estado correspondiente a Atendiendo al Misionero:
    private void AlSalirDelSubEstadoActual_In_AtendiendoMisionero(TSubEstadoIndep SubEstadoProximo)
    {
        // Ya tenemos que bajar la creatividad...
        m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ALEMAN_INTERES);

        // Unlike the child version, staying in SSTI_ATM_YENDO_HASTA_MISIONERO is also excluded.
        // PonEnSubEstado_In_AtendiendoMisionero_YendoHastaMisionero calls this handler with that
        // same substate as the next one, and without this it would release the missionary it is
        // about to approach.
        switch (m_SubEstadoIn)
        {
            case TSubEstadoIndep.SSTI_ATM_YENDO_HASTA_MISIONERO:
                if (   TSubEstadoIndep.SSTI_ATM_ECHANDO_CHARLA != SubEstadoProximo
                    && TSubEstadoIndep.SSTI_ATM_YENDO_HASTA_MISIONERO != SubEstadoProximo
                    && false == m_bLoHaMandadoAConfinamiendoInATM)
                {
                    // Si vamos a otro sitio antes de echar la charla y no le hemos mandado antes ya
                    // volvemos a dejar al misionero tranquilo.
                    m_MisioneroInATM.pBicho.RecibeMensaje((int)TMensaje.MSG_VE_A_PUNTO_DE_CONFINAMIENTO, null);
                }
                break;
            // Leaving the talk releases the missionary if needed and stops the animation. It also
            // makes the soldier apartable again, undoing SetApartable(false) from the talk entry.
            case TSubEstadoIndep.SSTI_ATM_ECHANDO_CHARLA:
                if (false == m_bLoHaMandadoAConfinamiendoInATM)
                {
                    // Si estaba echando la charla y no le hemos mandado antes ya, volvemos a dejar al misionero
                    // tranquilo.
                    m_MisioneroInATM.pBicho.RecibeMensaje((int)TMensaje.MSG_VE_A_PUNTO_DE_CONFINAMIENTO, null);
                }
                // Y hay que parar la animación.
                if (TSubEstadoIndep.SSTI_ATM_ECHANDO_CHARLA == m_SubEstadoIn)
                {
                    QuitaSecuenciaAle();
                }
                // Y el Alemán volverá a ser apartable.
                m_pBicho.SetApartable(true);
                break;
        }
    }

    // Antes de hacer lo que haría PonEnEstado_In_AtendiendoMisionero, guardamos lo que hay que retomar después del
    // estado intermedio:
    private void AplazaEstado_In_AtendiendoMisionero(TAlSaRet AlSaRet, TBichoVisto BichoVisto)
    {
        // Same deferral as the child state: the state to resume and the missionary are stored
        // before the intermediate state runs.
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_MISIONERO;
        m_MisioneroInATM.CopyFrom(BichoVisto);
        EjecutaEstadoIntermedio(AlSaRet);
    }

    private void PonEnEstado_In_AtendiendoMisionero(TBichoVisto BichoVisto)
    {
        // Any result other than ASR_NORMAL defers entry, exactly as in
        // PonEnEstado_In_AtendiendoNinoVisto.
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
        if (TAlSaRet.ASR_NORMAL != AlSaRet)
        {
            AplazaEstado_In_AtendiendoMisionero(AlSaRet, BichoVisto);
        }
        else
        {
            // Unlike the child state, no MSG_ESTATE_QUIETO is sent here. The substate entry sends
            // MSG_ESTATE_QUIETO_Y_MIRAME and passes the soldier along with it.
            SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_MISIONERO, TSubEstadoIndep.SSTI_NULO);
            m_MisioneroInATM.CopyFrom(BichoVisto);
            m_bLoHaMandadoAConfinamiendoInATM = false;
            PonEnSubEstado_In_AtendiendoMisionero_YendoHastaMisionero();
        }
    }

    // Entrada de los subestados del estado correspondiente a AtendiendoMisionero:
    private void PonEnSubEstado_In_AtendiendoMisionero_YendoHastaMisionero()
    {
        // Le avisamos a éste bicho de que el alemán le busca:
        m_MisioneroInATM.pBicho.RecibeMensaje((int)TMensaje.MSG_ESTATE_QUIETO_Y_MIRAME, m_pBicho);

        // Si el misionero está lejos
        bool bBichosEstanMuyJuntos = false;
        // If the soldier may leave his spot, closeness is decided by Misc.BichosEstanJuntos for
        // German mobility. Otherwise Misc.Dist2DescPos between both positions is compared against
        // DIST2_PARA_REGANAR_A_MISIONERO_SIN_SALIR_DEL_SITIO.
        if (TestPuedeSalirDelSitio())
        {
            bBichosEstanMuyJuntos = Misc.BichosEstanJuntos(m_pBicho, m_MisioneroInATM.pBicho, TTipoMovilidad.TMOV_ALEMAN);
        }
        else
        {
            bBichosEstanMuyJuntos = Misc.Dist2DescPos(m_MisioneroInATM.pBicho.GetpDescPos(), m_pBicho.GetpDescPos())
                                    < DIST2_PARA_REGANAR_A_MISIONERO_SIN_SALIR_DEL_SITIO;
        }
        // There are three outcomes. If far, he walks to the missionary with
        // m_bYendoAMisioneroInATM set. If close but not facing him within 5.0, he stops and fixes
        // his gaze. If close and facing, he stops and starts the talk at once.
        if (false == bBichosEstanMuyJuntos)
        {
            // Se acerca a él
            AlSalirDelSubEstadoActual_In_AtendiendoMisionero(TSubEstadoIndep.SSTI_ATM_YENDO_HASTA_MISIONERO);
            SetSubEstadoIn(TSubEstadoIndep.SSTI_ATM_YENDO_HASTA_MISIONERO);
            VeABicho(m_MisioneroInATM.pBicho, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL,
                     TTipoUso.USO_APROXIMAR);
            // This flag makes SubRun poll the movement manager; when it is false, SubRun polls the
            // watcher instead.
            m_bYendoAMisioneroInATM = true;
        }
        else
        {
            // Si no está encarado hacia él, primero fija la vista en el misionero.
            if (false == Misc.CompruebaEstaEncaradoABicho(m_pBicho, m_MisioneroInATM.pBicho, 5.0f))
            {
                AlSalirDelSubEstadoActual_In_AtendiendoMisionero(TSubEstadoIndep.SSTI_ATM_YENDO_HASTA_MISIONERO);
                m_pGMov.Para();
                // The substate stays YENDO_HASTA_MISIONERO while the gaze is being fixed. Clearing
                // m_bYendoAMisioneroInATM below is what moves SubRun to the watcher branch.
                SetSubEstadoIn(TSubEstadoIndep.SSTI_ATM_YENDO_HASTA_MISIONERO);
                CTargetVisto pTargetVistoTmp = new CTargetVisto();
                pTargetVistoTmp.Init();
                pTargetVistoTmp.Asigna(m_MisioneroInATM.pBicho);
                // If the position check fails here, the return to the script is deferred to the
                // next run. The same failure inside SubRun returns at once.
                if (true == PosicionValidaFijaVista(pTargetVistoTmp.GetDescPos()))
                {
                    // Si la posición es válida fijo la vista en el misionero.
                    m_pVigilador.FijaVistaEnTarget(pTargetVistoTmp, 146u);
                }
                else
                {
                    // Si no, vuelvo al script en el siguiente run.
                    VuelveAlScriptSiHay_EnSiguienteRun();
                }
                m_bYendoAMisioneroInATM = false;
            }
            else
            {
                // Already close and facing: movement is stopped and the talk starts, skipping the
                // gaze step.
                m_pGMov.Para();
                PonEnSubEstado_In_AtendiendoMisionero_EchandoCharla();
            }
        }
    }
    
    private void PonEnSubEstado_In_AtendiendoMisionero_EchandoCharla()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoMisionero(TSubEstadoIndep.SSTI_ATM_ECHANDO_CHARLA);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATM_ECHANDO_CHARLA);
        // The soldier stays non-apartable for the whole talk. The ECHANDO_CHARLA case of the exit
        // handler restores it.
        m_pBicho.SetApartable(false);
        // Unlike the child's talk, the scold message carries m_pBicho. The same nino-visto
        // animation sequence is reused.
        m_MisioneroInATM.pBicho.RecibeMensaje((int)TMensaje.MSG_TE_ESTOY_REGANANDO, m_pBicho);
        PonSecuenciaAle(MaletaDeAnimacionesScriptableObject.ALEMAN_ANI_NINO_VISTO, true);
    }

    // Ejecutar estado:
    private void Run_In_AtendiendoMisionero()
    {
        if (!TestSucedeAlgoEnVigilancia(false))
        {
            switch (m_SubEstadoIn)
            {
                case TSubEstadoIndep.SSTI_ATM_YENDO_HASTA_MISIONERO:
                    SubRun_In_AtendiendoMisionero_YendoHastaMisionero();
                    break;
                case TSubEstadoIndep.SSTI_ATM_ECHANDO_CHARLA:
                    SubRun_In_AtendiendoMisionero_EchandoCharla();
                    break;
            }
        }
    }
    
    // Submáquina de estados correspondiente a AtendiendoMisionero:
    private void SubRun_In_AtendiendoMisionero_YendoHastaMisionero()
    {
        // m_bYendoAMisioneroInATM selects what to poll: the movement manager while walking up, the
        // watcher while fixing the gaze.
        if (m_bYendoAMisioneroInATM)
        {
            CGestorMovimiento.TEstadoEjec EstVis = m_pGMov.GetEstado();
            switch (EstVis)
            {
                case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO: break;
                case CGestorMovimiento.TEstadoEjec.STE_PAUSADO: break;
                
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    // No he podido llegar a él... Pues me vuelvo al script.
                    m_MisioneroInATM.pBicho.RecibeMensaje((int)TMensaje.MSG_VE_A_PUNTO_DE_CONFINAMIENTO, null);
                    m_bLoHaMandadoAConfinamiendoInATM = true;
                    VuelveAlScriptSiHay();
                    break;
                
                // Arrival clears the walking flag first, so from the next run the watcher is
                // polled for the gaze request made just below.
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    m_bYendoAMisioneroInATM = false;
                    // Me he acercado a él.
                    CTargetVisto pTargetVistoTmp = new CTargetVisto();
                    pTargetVistoTmp.Init();
                    pTargetVistoTmp.Asigna(m_MisioneroInATM.pBicho);
                    if (true == PosicionValidaFijaVista(pTargetVistoTmp.GetDescPos()))
                    {
                        // Si la posición es válida fijo la vista en el misionero.
                        m_pVigilador.FijaVistaEnTarget(pTargetVistoTmp, 146u);
                    }
                    else
                    {
                        // Si no, vuelvo al script.
                        VuelveAlScriptSiHay();
                    }
                    break;
            }
        }
        else
        {
            CVigilador.TEstadoPublico EstadoPublicoVigilador = m_pVigilador.GetEstadoPublico();
            // Paused and running only wait. The watcher's failure or completion decides whether he
            // gives up or starts the talk.
            switch (EstadoPublicoVigilador)
            {
                case CVigilador.TEstadoPublico.STP_PAUSADO:
                    break;
                case CVigilador.TEstadoPublico.STP_EJECUTANDO:
                    break;
                case CVigilador.TEstadoPublico.STP_FALLADO:
                    // No he podido fijar la vista... Me doy por vencido.
                    m_MisioneroInATM.pBicho.RecibeMensaje((int)TMensaje.MSG_VE_A_PUNTO_DE_CONFINAMIENTO, null);
                    m_bLoHaMandadoAConfinamiendoInATM = true;
                    VuelveAlScriptSiHay();
                    break;
                case CVigilador.TEstadoPublico.STP_CUMPLIDO:
                    // Vista fijada, puedo echar la charla.
                    PonEnSubEstado_In_AtendiendoMisionero_EchandoCharla();
                    break;
            }
        }
    }
    
    private void SubRun_In_AtendiendoMisionero_EchandoCharla()
    {
        // Mirrors the child's talk end: once the animation completes, he releases the missionary,
        // sets the flag and returns to the script.
        if (CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO == m_pGestorAnimPeaton.GetEstado())
        {
            m_MisioneroInATM.pBicho.RecibeMensaje((int)TMensaje.MSG_VE_A_PUNTO_DE_CONFINAMIENTO, null);
            m_bLoHaMandadoAConfinamiendoInATM = true;
            VuelveAlScriptSiHay();
        }
    }
    
    #endregion
    
    #region FUNCIONES COMUN
    // Comportamiento Huída:
    private void EntroEnComportamientoHuida()
    {
        // A sniper drops that mode on entry: the pistol is selected, m_bModoFrancotiradorActivado
        // is cleared and the view type is reset to VISTA_INICIAL. The invasion entry does the
        // same.
        if (TModoEspecial.ME_FRANCOTIRADOR == m_ModoEspecialQueSoy)
        {
            m_pDisparador.SeleccionaArmaTipo(IdArma.Val.ARMA_ALEMAN_PISTOLA);
            m_bModoFrancotiradorActivado = false;
            SetTipoVista(TTipoVistaAlemanScript.VISTA_INICIAL);
        }
        m_bYaHeEntradoEnComportamientoHuida = true;
        // Ally, missionary and attended are cleared from the watcher's seen-flags. Movement then
        // stops and the watcher is deactivated.
        CBitArray pFlagsAQuienVeo = m_pVigilador.GetFlagsAQuienVeo();
        pFlagsAQuienVeo.Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO);
        pFlagsAQuienVeo.Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_MISIONERO);
        pFlagsAQuienVeo.Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ATENDIDO);
        m_pGMov.Para();
        m_pVigilador.Desactivar();
    }
    
    private void SalgoDelComportamientoHuida()
    {
        // Only reactivates the watcher. The visibility flags cleared on entry and the sniper
        // settings are not restored here.
        m_pVigilador.Activar();
    }
    
    // Comportamiento Invasión:
    private void EntroEnComportamientoInvasion()
    {
        if (TModoEspecial.ME_FRANCOTIRADOR == m_ModoEspecialQueSoy)
        {
            m_pDisparador.SeleccionaArmaTipo(IdArma.Val.ARMA_ALEMAN_PISTOLA);
            m_bModoFrancotiradorActivado = false;
            SetTipoVista(TTipoVistaAlemanScript.VISTA_INICIAL);
        }
        // The invasion is marked in three places: FL_ESTA_INVADIENDO in m_uFlags, SetEnInvasion on
        // the senses, and FL_ALEMAN_EN_INVASION on the creature's second flag set.
        m_uFlags |= (uint)TFlags.FL_ESTA_INVADIENDO;
        m_bYaHeEntradoEnComportamientoInvasion = true;
        // Unlike flight, the ally flag is set rather than cleared and the watcher is activated
        // rather than deactivated. Missionary and attended are cleared in both cases.
        CBitArray pFlagsAQuienVeo = m_pVigilador.GetFlagsAQuienVeo();
        pFlagsAQuienVeo.Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_MISIONERO);
        pFlagsAQuienVeo.Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ATENDIDO);
        pFlagsAQuienVeo.Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO);
        m_pVigilador.Activar();
        m_pSentidos.SetEnInvasion(true);
        m_pBicho.GetFlags2().Set(CBicho.TFlags2.FL_ALEMAN_EN_INVASION);
    }

    // Salida de los subestados del estado correspondiente a Invasion:
    private void AlSalirDelSubEstadoActual_Iv_Invadiendo(TSubEstadoInvasion SubEstadoProximo)
    {
        // Ya tenemos que bajar la creatividad...
        m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ALEMAN_INTERES);

        // Leaving the cut withdraws the notice given to the fence. Leaving in the middle of
        // crouching or standing stops movement and finishes the posture change at once with
        // CambiaPosturaASaco.
        switch (m_SubEstadoIv)
        {
            // MSG_VOY_A_CORTARTE with false is sent whenever this substate is left, including
            // after the fence has already received MSG_ACTUASOBRE.
            case TSubEstadoInvasion.SSTV_INV_CORTANDO_ALAMBRADA:
                m_pBichoAlambradaIv.RecibeMensaje((int)TMensaje.MSG_VOY_A_CORTARTE, new MsgTypeContainer(false));
                break;
            case TSubEstadoInvasion.SSTV_INV_AGACHANDO:
                m_pGMov.Para();

                // Termina de agacharse de golpe
                m_pGMov.CambiaPosturaASaco(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO, null);
                break;
            case TSubEstadoInvasion.SSTV_INV_LEVANTANDO:
                m_pGMov.Para();
                m_pGMov.CambiaPosturaASaco(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
                break;
        }
    }
    
    // Antes de pasar a estado Invasion, si hay que hacer algo antes se hace.
    private void AplazaEstado_Gl_Invasion(TAlSaRet AlSaRet, TModoInvasion ModoInv)
    {
        // Only the global state and the invasion mode are stored. The intermediate state chosen by
        // AlSaRet runs before the invasion begins.
        m_EstadoGlRes = TEstadoGlobal.STG_INVASION;
        m_ModoInvGlIv = ModoInv;
        EjecutaEstadoIntermedio(AlSaRet);
    }

    private void PonEnEstado_Iv_Invadiendo()
    {
        // The result of AlSalirDelEstado is not used, so this entry has no deferral path, unlike
        // the attending states.
        AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
        SetEstadoIv(TEstadoInvasion.STV_INVADIENDO, TSubEstadoInvasion.SSTV_NULO);
        // Puts the creature back into the world lists with m_uFlagsListas. It then undoes the
        // disabled, hidden and ghost conditions: FL_INUTILIZADO is cleared, sight and hearing are
        // allowed, the creature becomes paintable, and the ghost flag is cleared both here and on
        // the creature.
        Globals.g_pMundo.MeteBichoEnListas(m_pBicho, m_uFlagsListas, true);
        m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
        m_pBicho.GetFlags().Clear(CBicho.TFlags.FL_INUTILIZADO);
        m_pBicho.GetVista().PermiteVista(true);
        m_pBicho.GetOido().PermiteOido(true);
        m_pBicho.SetPintable(true);
        m_uFlags &= ~(uint)TFlags.FL_ES_FANTASMA;
        m_pBicho.SetFantasma(false);
        // The invasion behaviour is entered before the first operation is fetched, so the watcher
        // and flags are already set when that operation's substate starts.
        EntroEnComportamientoInvasion();
        EjecutaSiguienteOperacion(true);
    }
    
    private void PonEnEstado_Iv_EsperandoComienzo()
    {
        // Only sets the state and a null substate. No exit handling or behaviour change happens
        // here.
        SetEstadoIv(TEstadoInvasion.STV_ESPERANDO_COMIENZO, TSubEstadoInvasion.SSTV_NULO);
    }
    
    // Entrada de los subestados del estado correspondiente a Invasión:
    private void PonEnSubEstado_Iv_Invadiendo_YendoAPunto()
    {
        AlSalirDelSubEstadoActual_Iv_Invadiendo(TSubEstadoInvasion.SSTV_INV_YENDO_A_PUNTO);
        SetSubEstadoIv(TSubEstadoInvasion.SSTV_INV_YENDO_A_PUNTO);

        // Si está activo el timer de ir agachado vamos agachados:
        CGestorEstadosLogicos.TEstadoLogico EstadoLogico = m_iTimerYendoAgachado != -1 ? CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO
                                                                                 : CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
        // m_iTimerYendoAgachado equal to -1 means inactive: normal posture, VEL_SIGUE_RAPIDO and
        // true as the third VeAPunto argument. Any other value, 0 included, means crouched, speed
        // 3.0 and false.
        bool matarSiAtacado = m_iTimerYendoAgachado != -1 ? false : true;
        float velocidad = m_iTimerYendoAgachado != -1 ? 3.0f : VEL_SIGUE_RAPIDO;
        // A non-zero return from VeAPunto is treated as an immediate failure. It goes straight to
        // the wait-after-failure substate instead of being polled.
        if (0 != m_pGMov.VeAPunto(m_pOpeAtenIvInv.DescPos, velocidad,
                                  matarSiAtacado, EstadoLogico, false, TTipoMovilidad.TMOV_ALEMAN, TipoMovimiento.ALEMAN_RUN))
        {
            PonEnSubEstado_Iv_Invadiendo_EsperandoGMovHaFallado();
        }
    }

    private void PonEnSubEstado_Iv_Invadiendo_YendoATransfer()
    {
        AlSalirDelSubEstadoActual_Iv_Invadiendo(TSubEstadoInvasion.SSTV_INV_YENDO_A_TRANSFER);
        SetSubEstadoIv(TSubEstadoInvasion.SSTV_INV_YENDO_A_TRANSFER);
        // The return value is not checked here. Failure is seen later through GetEstado in
        // SubRun_Iv_Invadiendo_YendoATransfer.
        m_pGMov.PasaPorTransfer(m_pOpeAtenIvInv.pBicho, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL,
                                false, TTipoMovilidad.TMOV_ALEMAN, TipoMovimiento.ALEMAN_RUN);
    }

    private void PonEnSubEstado_Iv_Invadiendo_CortandoAlambrada()
    {
        AlSalirDelSubEstadoActual_Iv_Invadiendo(TSubEstadoInvasion.SSTV_INV_CORTANDO_ALAMBRADA);
        SetSubEstadoIv(TSubEstadoInvasion.SSTV_INV_CORTANDO_ALAMBRADA);
        // The fence creature's special info is cast to TInfoAlambrada. Only the first of its
        // cutting positions is used as the destination.
        TInfoAlambrada pInfo = (TInfoAlambrada) m_pBichoAlambradaIv.GetInfoEspecial();

        // Si está activo el timer de ir agachado vamos agachados:
        CGestorEstadosLogicos.TEstadoLogico EstadoLogico = m_iTimerYendoAgachado != -1 ? CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO 
                                                                                 : CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
        // Same crouch rule as YendoAPunto: with the timer at -1 he goes standing at
        // VEL_SIGUE_RAPIDO, otherwise crouched at 3.0.
        bool matarSiAtacado = m_iTimerYendoAgachado != -1 ? false : true;
        float velocidad = m_iTimerYendoAgachado != -1 ? 3.0f : VEL_SIGUE_RAPIDO;
        TDescriptorPosicion Posicion = pInfo.GetPosicionCortarParaAleman()[0];
        
        if (0 != m_pGMov.VeAPunto(Posicion, velocidad,
                                  matarSiAtacado, EstadoLogico, false, TTipoMovilidad.TMOV_ALEMAN, TipoMovimiento.ALEMAN_RUN))
        {
            PonEnSubEstado_Iv_Invadiendo_EsperandoGMovHaFallado();
        }
        else
        {
            // Only a successful request sets m_bYendoAAlambrada and tells the fence, with true,
            // that it is about to be cut. The exit handler later sends false.
            m_bYendoAAlambrada = true;
            m_pBichoAlambradaIv.RecibeMensaje((int)TMensaje.MSG_VOY_A_CORTARTE, new MsgTypeContainer(true));
        }
    }

    private void PonEnSubEstado_Iv_Invadiendo_EnganchadoAAlambrada()
    {
        AlSalirDelSubEstadoActual_Iv_Invadiendo(TSubEstadoInvasion.SSTV_INV_ENGANCHANDO_A_ALAMBRADA);
        SetSubEstadoIv(TSubEstadoInvasion.SSTV_INV_ENGANCHANDO_A_ALAMBRADA);
        TInfoAlambrada pInfo = (TInfoAlambrada)m_pBichoAlambradaIv.GetInfoEspecial();
        CPosicion pPosEnganchada = pInfo.GetPosicionEsperar();
        // He hooks onto the fence's waiting position only when it exists and has no occupant.
        // Otherwise the next operation runs on the next run.
        if (null != pPosEnganchada && false == pPosEnganchada.HayOcupante())
        {
            if (0 != m_pGMov.VeYEnganchaAPosicion(pPosEnganchada, VEL_SIGUE_RAPIDO, true,
                                            CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoMovilidad.TMOV_ALEMAN, TipoMovimiento.ALEMAN_RUN))
            {
                PonEnSubEstado_Iv_Invadiendo_EsperandoGMovHaFallado();
            }
        }
        else
        {
            EjecutaSiguienteOperacion_EnProximoRun();
        }
    }
    
    private void PonEnSubEstado_Iv_Invadiendo_EsperandoGMovHaFallado()
    {
        AlSalirDelSubEstadoActual_Iv_Invadiendo(TSubEstadoInvasion.SSTV_INV_ESPERANDO_GMOV_FALLADO);
        SetSubEstadoIv(TSubEstadoInvasion.SSTV_INV_ESPERANDO_GMOV_FALLADO);
        // The failure wait timer is reloaded from the global parameter every time this substate is
        // entered.
        m_nTimer_Iv_EsperandoGMovHaFallado = m_nTimer_Iv_EsperandoGMovHaFallado_ParGlobal;
    }
    
    private void PonEnSubEstado_Iv_Invadiendo_Agachandose()
    {
        AlSalirDelSubEstadoActual_Iv_Invadiendo(TSubEstadoInvasion.SSTV_INV_AGACHANDO);
        SetSubEstadoIv(TSubEstadoInvasion.SSTV_INV_AGACHANDO);
        m_pGMov.Para();
        // The posture changes gradually with CambiaPostura. If this substate is left early, the
        // exit handler snaps it with CambiaPosturaASaco.
        m_pGMov.CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO, null);
    }

    private void PonEnSubEstado_Iv_Invadiendo_Levantandose()
    {
        AlSalirDelSubEstadoActual_Iv_Invadiendo(TSubEstadoInvasion.SSTV_INV_LEVANTANDO);
        SetSubEstadoIv(TSubEstadoInvasion.SSTV_INV_LEVANTANDO);
        m_pGMov.Para();
        m_pGMov.CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
    }

    // Ejecutar estado:
    private void Run_Iv_Invadiendo()
    {
        // No me interrumpas mientras corto la alambrada
        if (m_SubEstadoIv == TSubEstadoInvasion.SSTV_INV_CORTANDO_ALAMBRADA || m_SubEstadoIv == TSubEstadoInvasion.SSTV_INV_ENGANCHANDO_A_ALAMBRADA
            || false == TestSucedeAlgoEnVigilancia_Invasion(true))
        {
            // Cutting and hooking short-circuit past TestSucedeAlgoEnVigilancia_Invasion, so what
            // the watcher notices cannot interrupt them. Other substates run only when that test
            // returns false.
            switch (m_SubEstadoIv)
            {
                // SSTV_NULO does nothing. It is the substate set by PonEnEstado_Iv_Invadiendo and
                // PonEnEstado_Iv_EsperandoComienzo.
                case TSubEstadoInvasion.SSTV_NULO:
                    break;
                case TSubEstadoInvasion.SSTV_INV_YENDO_A_PUNTO:
                    SubRun_Iv_Invadiendo_YendoAPunto();
                    break;
                case TSubEstadoInvasion.SSTV_INV_YENDO_A_TRANSFER:
                    SubRun_Iv_Invadiendo_YendoATransfer();
                    break;
                case TSubEstadoInvasion.SSTV_INV_CORTANDO_ALAMBRADA:
                    SubRun_Iv_Invadiendo_CortandoAlambrada();
                    break;
                case TSubEstadoInvasion.SSTV_INV_ENGANCHANDO_A_ALAMBRADA:
                    SubRun_Iv_Invadiendo_EnganchadoAAlambrada();
                    break;
                case TSubEstadoInvasion.SSTV_INV_ESPERANDO_GMOV_FALLADO:
                    SubRun_Iv_Invadiendo_EsperandoGMovHaFallado();
                    break;
                case TSubEstadoInvasion.SSTV_INV_AGACHANDO:
                    SubRun_Iv_Invadiendo_Agachandose();
                    break;
                case TSubEstadoInvasion.SSTV_INV_LEVANTANDO:
                    SubRun_Iv_Invadiendo_Levantandose();
                    break;
            }
        }
    }
    
    private void SubRun_Iv_Invadiendo_YendoAPunto()
    {
        switch (m_pGMov.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: 
                // Reaching the point confirms the current operation with m_pInvasion before the
                // next one is fetched.
                m_pInvasion.ConfirmaOperacion();
                EjecutaSiguienteOperacion(true);
                break;
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO: break;
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO: break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO: 
                PonEnSubEstado_Iv_Invadiendo_EsperandoGMovHaFallado(); 
                break;
        }
    }

    private void SubRun_Iv_Invadiendo_YendoATransfer()
    {
        switch (m_pGMov.GetEstado())
        {
            // After the transfer he walks on to m_pOpeAtenIvInv.DescPos without confirming.
            // Confirmation happens only when that point is reached.
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: 
                PonEnSubEstado_Iv_Invadiendo_YendoAPunto();
                break;
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO: break;
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO: break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                // On failure, GetToken is called on the transfer creature when there is one, and
                // then the failure wait begins.
                if (null != m_pOpeAtenIvInv.pBicho)
                {
                    m_pOpeAtenIvInv.pBicho.GetToken();
                }
                PonEnSubEstado_Iv_Invadiendo_EsperandoGMovHaFallado();
                break;
        }
    }
    
    private void SubRun_Iv_Invadiendo_CortandoAlambrada()
    {
        if (m_bYendoAAlambrada)
        {
            switch (m_pGMov.GetEstado())
            {
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: 
                    m_bYendoAAlambrada = false;
                    // The animation is chosen by logical posture: crouched or lying uses the lying
                    // cut, anything else the standing cut. m_iTimerAnimacionCAL is set to that
                    // sequence's frame count.
                    if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO
                        || m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO)
                    {
                        // Para cortar la alambrada agachado
                        PonSecuenciaAle(MaletaDeAnimacionesScriptableObject.ALEMAN_CORTAR_ALAMBRADA_TUMBADO, false);
                        m_iTimerAnimacionCAL = m_pGestorAnimPeaton.GetNumFramesSecuencia(MaletaDeAnimacionesScriptableObject.ALEMAN_CORTAR_ALAMBRADA_TUMBADO);
                    }
                    else
                    {
                        // En todos los demás casos cortamos la alambrada de pie
                        PonSecuenciaAle(MaletaDeAnimacionesScriptableObject.ALEMAN_CORTAR_ALAMBRADA_DE_PIE, false);
                        m_iTimerAnimacionCAL = m_pGestorAnimPeaton.GetNumFramesSecuencia(MaletaDeAnimacionesScriptableObject.ALEMAN_CORTAR_ALAMBRADA_DE_PIE);
                    }
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO: break;
                case CGestorMovimiento.TEstadoEjec.STE_PAUSADO: break;
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO: 
                    PonEnSubEstado_Iv_Invadiendo_EsperandoGMovHaFallado(); 
                    break;
            }
        }
        else
        {
            // Comprobar si la animación ha llegado al momento de cortar la alambrada
            bool bHayQueCortar = false;
            // The posture is read again on every run to pick which sequence to test against
            // MARCA_TIEMPO_CORTAR_ALAMBRADA.
            if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO
                || m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO)
            {
                bHayQueCortar = m_pGestorAnimPeaton.CompruebaSecuenciaEstaEnMarcaDeTiempo(MaletaDeAnimacionesScriptableObject.ALEMAN_CORTAR_ALAMBRADA_TUMBADO, MARCA_TIEMPO_CORTAR_ALAMBRADA);
            }
            else
            {
                bHayQueCortar = m_pGestorAnimPeaton.CompruebaSecuenciaEstaEnMarcaDeTiempo(MaletaDeAnimacionesScriptableObject.ALEMAN_CORTAR_ALAMBRADA_DE_PIE, MARCA_TIEMPO_CORTAR_ALAMBRADA);
            }
            if (bHayQueCortar)
            {
                TInfoAlambrada pInfo = (TInfoAlambrada)m_pBichoAlambradaIv.GetInfoEspecial();
                // MSG_ACTUASOBRE goes to the fence on each run where the time-mark check returns
                // true.
                m_pBichoAlambradaIv.RecibeMensaje((int)TMensaje.MSG_ACTUASOBRE, null);
            }
            
            // One tick per run. With a 40-frame sequence the timer reaches 0 on the 40th run after
            // the one that started the animation. The sequence is then removed and the walk to the
            // point begins.
            m_iTimerAnimacionCAL--;
            if (0 == m_iTimerAnimacionCAL)
            {
                // Ya ha terminado la animación... me encamino al punto.
                m_pGestorAnimPeaton.QuitaSecuencia();
                // The exit handler called from YendoAPunto still sees CORTANDO_ALAMBRADA, so it
                // sends MSG_VOY_A_CORTARTE with false to the fence.
                PonEnSubEstado_Iv_Invadiendo_YendoAPunto();
            }
        }
    }    
    #endregion
}
