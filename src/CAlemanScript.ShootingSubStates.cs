
// Clase que representa el comportamiento de un aleman
public partial class CAlemanScript : CCompor {

    //----------------------------------------
    // Subestado IN = DISPARANDO
    //----------------------------------------
    //
    // Nota: supongo que estoy persiguiendo/disparando un target,
    // que en determinados casos me avisaran de que no lo dispare, ahora
    // el mismo se compone de una serie de objetivos concatenados, que
    // son los  que tengo que ir comprobando en  orden. Y si uno falla
    // pues paso al siguiente.

    private void PonEnSubEstado_In_Disparando_Encarando()
    {
        // Stops movement first, so a still-running walk cannot move the soldier while it turns.
        m_pGMov.Para();
        // Inicialmente me encaro, debo de comprobar que hasta ahora no me haya
        // pillado el cambio de pos
        if (Misc.CompruebaEstaEncaradoATargetVisto(m_pBicho, m_TargetVistoDisparadoInDIS, 5.0F))
        {
            // If facing could not be set up, nothing else happens here; the script has been
            // scheduled to resume.
            if (Pri_PonEncarando())
            {
                if (!VeoTargetAhora(m_TargetVistoDisparadoInDIS))
                {
                    // Resulta que desde que me encare, perdi al target
                    // Asi que voy a buscarlo
                    PonEnSubEstado_In_Disparando_Buscando();
                    return;
                }
                // Nervous soldiers, or targets that have their own initiative, are shot at once.
                // Everyone else first aims and holds.
                if (EstoyNervioso()
                 || (m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy() != null && m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy().CompruebaTienesIniciativaPropia()))
                {
                    PonEnSubEstado_In_Disparando_Disparando();
                    return;
                }
                PonEnSubEstado_In_Disparando_ApuntandoFijo();
                return;
            }
        }
        else
        {
            // The exit hook is given the sub-state being entered, even when that is the current
            // one.
            AlSalirDelSubEstadoActual_In_Disparando(TSubEstadoIndep.SSTI_DIS_ENCARANDO);
            // Me reencaro
            // Ponemos subestado pertinente
            SetSubEstadoIn(TSubEstadoIndep.SSTI_DIS_ENCARANDO);
            // Me pongo NO apartable para no separarme de la situacion
            m_pBicho.SetApartable(false);
            // Me encaro
            Pri_PonEncarando();
        }
    }

    /// <summary>
    /// Returns false only when no facing action was possible; in that case a return to the script
    /// on the next run has been scheduled.
    /// </summary>
    private bool Pri_PonEncarando()
    {
        bool bExitoFase = true;
        bool bEnVentana = m_pBicho.GetGEL().CompruebaEstaEnVentana();
        bool bMirandoPorVentana = m_pBicho.CompruebaEstaMirandoPorVentana();
        bool bEscenarioCorrecto = m_pBicho.m_nEscenario == m_TargetVistoDisparadoInDIS.GetEscenario();
        // Both flags are reset so that only the branch taken below sets its own flag.
        m_bArrodillandoseInDIS = false;
        m_bDesenfundandoArma = false;
        // At a window in the target's scenario the soldier kneels rather than turning. At a window
        // it is not looking through, it draws its weapon instead.
        if (bEnVentana && bEscenarioCorrecto)
        { // Me arrodillo
            m_pGMov.CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO, null);
            m_bArrodillandoseInDIS = true;
        }
        else if (bEnVentana && !bMirandoPorVentana)
        { // Me bajo, desenfundo y apunto
                PriDesenfundaArma();
            m_bDesenfundandoArma = true;
        }
        else if (PosicionValidaFijaVista(m_TargetVistoDisparadoInDIS.GetDescPos()))
        {
            m_pVigilador.FijaVistaEnTarget(m_TargetVistoDisparadoInDIS, 2); // Me encaro
        }
        else
        {
            VuelveAlScriptSiHay_EnSiguienteRun();
            bExitoFase = false;
        }
        return bExitoFase;
    }


    /// <summary>
    /// bIgnoraZonasPerdida skips the lost-zone branch. bIgnoraIntuicion walks straight to the last
    /// known position and skips the guessed one.
    /// </summary>
    private void PonEnSubEstado_In_Disparando_Buscando(
        bool bIgnoraZonasPerdida = false,
        bool bIgnoraIntuicion = false)
    {
        // No bicho null check is made here, and a target seen at a window ends the search and
        // returns to the script.
        if ( m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy().GetFlagsVisibilidad().IsSet(CBicho.FLAG_VISIBILIDAD_EN_VENTANA)) {
            VuelveAlScriptSiHay();
            return;
        }

        // Ponemos subestado pertinente
        m_pBicho.SetApartable(true);

        // Tenemos que hacer el ejercicio de sacar los peatones del transfer
        if (m_TargetVistoDisparadoInDIS.GetDescPosBicho().pSector.EsAutoTransferPeatones()) {
            CAutoTransfers.TATInfo pATInfo = Globals.g_pMundo.GetAutoTransferInfo(m_TargetVistoDisparadoInDIS.GetDescPosBicho().pSector);
            TBichoVisto bichoVisto = new TBichoVisto();
            bichoVisto.DescPosVisto.Posicion = pATInfo.GetPosicionDestino();
            bichoVisto.DescPosVisto.pSector = pATInfo.GetSectorDestino();
            bichoVisto.pBicho = m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy();
            m_TargetVistoDisparadoInDIS.Asigna(bichoVisto);
            m_TargetVistoDisparadoInDIS_PosIntuida.Intuye(m_TargetVistoDisparadoInDIS);
        }

        // Comprobamos Zonas Perdidas
        int nZonaPerdidaID = 0;
        // A lost zone takes priority over walking to any point, and the ordinary search sub-state
        // is then never entered.
        if (!bIgnoraZonasPerdida
        && Globals.g_pMundo.GetZonasPerdidas() != null
        && Globals.g_pMundo.GetZonasPerdidas().EstaSectorEnZonaPerdida(m_TargetVistoDisparadoInDIS.GetDescPosBicho().pSector, ref nZonaPerdidaID) )
        {
            // Ponemos los casos especiales mails interesantes de comportamiento
            PonEnSubEstado_In_Disparando_Buscando_SiguiendoZonaPerdida(nZonaPerdidaID);
            return;
        }

        AlSalirDelSubEstadoActual_In_Disparando(TSubEstadoIndep.SSTI_DIS_BUSCANDO);

        // Tendra pensado un lugar donde puede estar en relacion a su comportamiento
        // vamos a ver si vemos este punto

        // Ponemos Subestado
        SetSubEstadoIn(TSubEstadoIndep.SSTI_DIS_BUSCANDO);

        // Intento ver a la intuicion
        int errVe;
        // Any nonzero errVe counts as failure. It starts at 1, so the last-known position is tried
        // whenever the guess is skipped or missing.
        errVe = 1;
        if (!bIgnoraIntuicion && m_TargetVistoDisparadoInDIS.EsBicho())
        {
            // Supongo que el target es un BICHO, dado que tenemos un acerto en la 
            // intuicion en tanto en cuanto es logico que en las funciones que pongan
            // un Target no bicho, no tenga intuicion
            TDescriptorPosicion descPosIntuida = m_TargetVistoDisparadoInDIS_PosIntuida.GetDescPosIntuida();
            // A guess without a sector is taken as having no guess at all.
            if (descPosIntuida.pSector != null)
            {
                errVe = VeAPunto(descPosIntuida, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);
            }
        }





        // Intentamos ir al target a la posicion vista
        if (errVe != 0)
        {
            // Ha fallado vee a intuicion posible. En este caso
            // Nos vamos a la visto (seguro que no tendremos animacion)
            errVe = VeAPunto(m_TargetVistoDisparadoInDIS.GetDescPosBicho(), VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);
        }

        // If both walks fail, the soldier stops and faces instead of leaving the chase.
        if (errVe != 0)
        {
            // Hay un error yendo a la posicion del sonido
            PonEnSubEstado_In_Disparando_BuscandoFalladoEncarando();
            return;
        }
    }


    private void PonEnSubEstado_In_Disparando_MirandoAlrededor()
    {
        // Ponemos subestado pertinente
        m_pBicho.SetApartable(true);
        AlSalirDelSubEstadoActual_In_Disparando(TSubEstadoIndep.SSTI_DIS_MIRANDO_ALREDEDOR);
        m_pGMov.Para();
        SetSubEstadoIn(TSubEstadoIndep.SSTI_DIS_MIRANDO_ALREDEDOR);
        m_pVigilador.MirarAlrededor();
        // The -1 is passed through to PonPegote unchanged.
        PonPegote((int)CTareasComportamiento.TPegotes.PEG_BUSCAn, -1);
    }

    private void PonEnSubEstado_In_Disparando_SiguiendoPista(CBicho pBichoPista)
    {
        // Ponemos subestado pertinente
        m_pBicho.SetApartable(true);
        AlSalirDelSubEstadoActual_In_Disparando(TSubEstadoIndep.SSTI_DIS_SIGUIENDO_PISTA);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_DIS_SIGUIENDO_PISTA);
        // The clue object must be stored before VeAPrimerPuntoDePista, which starts the walk.
        m_pBichoPistaInDIS = pBichoPista;
        VeAPrimerPuntoDePista();
    }

    private void PonEnSubEstado_In_Disparando_Disparando()
    {
        AlSalirDelSubEstadoActual_In_Disparando(TSubEstadoIndep.SSTI_DIS_DISPARANDO);
        m_pGMov.Para();
        SetSubEstadoIn(TSubEstadoIndep.SSTI_DIS_DISPARANDO);
        // Notifies the target and sets nervousness before aiming. Nervousness makes later facing
        // go straight to firing.
        Notifica_TeEstoyDisparando(m_TargetVistoDisparadoInDIS);
        SetNervioso();

        if (PosicionValidaFijaVista(m_TargetVistoDisparadoInDIS.GetDescPos()))
        {
            m_pVigilador.FijaVistaEnTarget(m_TargetVistoDisparadoInDIS, 146); // Me encaro
        }

        // Me pongo NO apartable para no perder la situacion
        m_pBicho.SetApartable(false);

        // SI tengo un arma lista (si no, no me espero), disparo
        if (m_pDisparador.TestArmaDesenfundada())
        {
            // Dependiendo de mi modo especial y del tiempo de transcurso
            // del mismo
            bool bEsperarenVez = true;
            // Comprobamos que pasa con modo = ME_CONDUCTOR_ARMA_ESTATICA
            if (m_ModoEspecialQueSoy == TModoEspecial.ME_CONDUCTOR_ARMA_ESTATICA
            && TestTargetATiroDeArmaEstatica(m_TargetVistoDisparadoInDIS.GetBicho()) == ETARGET_A_TIRO.T_OBJETIVO_EN_RANGO)
            {
                // Nos marchamos sin disparar
                PonEnModo_Independiente(TEstadoIndep.STI_CONDUCTOR_ARMA_ESTATICA, m_TargetVistoDisparadoInDIS.GetDescPos());
                bEsperarenVez = false;
            }

            // Aqui ya tenemos que esperarnos a que nos de vez
            if (bEsperarenVez)
            {
                m_pDisparador.DisparoATarget(m_TargetVistoDisparadoInDIS);
                m_bDesenfundandoArma = false;
            }
        }
        else
        {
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
        // The seen-shooting flag is set whether a shot was fired or the weapon is only being
        // drawn.
        m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ALEMAN_INTERES);
    }

    private void PonEnSubEstado_In_Disparando_YendoATransfer(CBicho pBichoTransfer)
    {
        AlSalirDelSubEstadoActual_In_Disparando(TSubEstadoIndep.SSTI_DIS_YENDO_A_TRANSFER);
        // Ponemos Subestado
        SetSubEstadoIn(TSubEstadoIndep.SSTI_DIS_YENDO_A_TRANSFER);
        // Me pongo Apartable para que si me lo estoy currando y me viene un target visible os parta la crisma
        m_pBicho.SetApartable(true);
        // El transfer sobre el que estoy
        m_pBichoTransferInDIS = pBichoTransfer;
        // Intentamos pasar por el bicho Transfer en cuestion
        PasaPorTransfer(m_pBichoTransferInDIS, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
    }

    private void PonEnSubEstado_In_Disparando_YendoATransferVentana(CBicho pBichoTransfer)
    {
        // The window is stored before any branch, because the search started below may run the
        // transfer logic.
        m_pBichoTransferInDIS = pBichoTransfer;
        // In 2D scenarios the target is moved to the window's far side and the guess is ignored.
        // In 3D the normal search with the guess is used.
        if (Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(m_pBicho.m_nEscenario).Is2D())
        {
            // A window's special info is assumed to be TInfoVentana; the cast throws if it is some
            // other type.
            TInfoVentana pInfoVentana = (TInfoVentana)pBichoTransfer.GetInfoEspecial();
            // The position is edited in place through GetpDescPosBicho, so the target itself takes
            // the window's destination.
            TDescriptorPosicion descTarget = m_TargetVistoDisparadoInDIS.GetpDescPosBicho();
            descTarget.Posicion = pInfoVentana.GetPosDestino();
            descTarget.pSector = pInfoVentana.GetSectorDestino();
            PonEnSubEstado_In_Disparando_Buscando(false, true);
        }
        else
        {
            PonEnSubEstado_In_Disparando_Buscando(false, false);
        }
    }


    private void PonEnSubEstado_In_Disparando_ApuntandoFijo()
    {
        AlSalirDelSubEstadoActual_In_Disparando(TSubEstadoIndep.SSTI_DIS_APUNTANDO_FIJO);
        m_pGMov.Para();
        SetSubEstadoIn(TSubEstadoIndep.SSTI_DIS_APUNTANDO_FIJO);
        m_pBicho.SetApartable(false);
        m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ALEMAN_INTERES);
        // The alert voice is skipped underwater. The language chosen depends on the soldier's
        // speech flags.
        if (!m_pBicho.GetSector().EsTerrenoSubmarino())
        {
            if (m_pBicho.GetHabloEnAleman())
            {
                PrimSonidos.PlaySonidoFisicoPos(
                    Base.STR2FLI('A', 'L', '0', '1'),
                    m_pBicho.GetPos(),
                    m_pBicho.m_nEscenario,
                    "AL01",
                    0.75f);
            }
            else if (m_pBicho.GetHabloEnJapones())
            {
                PrimSonidos.PlaySonidoFisicoPos(
                    Base.STR2FLI('J', 'P', '0', '1'),
                    m_pBicho.GetPos(),
                    m_pBicho.m_nEscenario,
                    "JP01",
                    0.75f);
            }
        }
        // Loads the hold-aim countdown from the global tick setting.
        m_uTimerApuntandoFijoDIS = m_uParGlobalTicksApuntadoFijoDIS;
        Notifica_TeEstoyApuntando(m_TargetVistoDisparadoInDIS);
        if (PosicionValidaFijaVista(m_TargetVistoDisparadoInDIS.GetDescPos()))
        {
            bool bEsperarenVez = true;
            if (m_ModoEspecialQueSoy == TModoEspecial.ME_CONDUCTOR_ARMA_ESTATICA
            && TestTargetATiroDeArmaEstatica(m_TargetVistoDisparadoInDIS.GetBicho()) == ETARGET_A_TIRO.T_OBJETIVO_EN_RANGO)
            {
                // Nos marchamos sin disparar
                PonEnModo_Independiente(TEstadoIndep.STI_CONDUCTOR_ARMA_ESTATICA, m_TargetVistoDisparadoInDIS.GetDescPos());
                bEsperarenVez = false;
            }

            // Aqui ya tenemos que esperarnos a que nos de vez
            if (bEsperarenVez)
            {
                // Por si acaso me ha encontrado un soldado aliado, le toca
                // decirme que me retire....
                if (m_TargetVistoDisparadoInDIS.Asignado())
                {
                    MandaPatrullaADetenerAliado(m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy());
                }
                PriDesenfundaArma();
                m_bDesenfundandoArma = true;
                m_pVigilador.FijaVistaEnTarget(m_TargetVistoDisparadoInDIS, 2);
            }
        }
        else
        {
            // If the target position cannot be looked at, aiming is dropped and the script resumes
            // next run.
            VuelveAlScriptSiHay_EnSiguienteRun();
        }
    }

    private void PonEnSubEstado_In_Disparando_BuscandoFalladoEncarando()
    {
        AlSalirDelSubEstadoActual_In_Disparando(TSubEstadoIndep.SSTI_DIS_BUSCANDOFALLADO_ENCARANDO);
        m_pGMov.Para();
        // Ponemos Subestado
        SetSubEstadoIn(TSubEstadoIndep.SSTI_DIS_BUSCANDOFALLADO_ENCARANDO);
        // Caso especial mal
        m_iTimerInDIS = TIEMPO_ENCARANDO_FALLADOBUSCANDO_DIS;
        m_bArrodillandoseInDIS = false;
        m_bDesenfundandoArma = false;
        //-----------------------------
        // Me pongo NO apartable para no separarme del target
        m_pBicho.SetApartable(false);
        // Me encaro
        bool bEnVentana = m_pBicho.GetGEL().CompruebaEstaEnVentana();
        bool bMirandoPorVentana = m_pBicho.CompruebaEstaMirandoPorVentana();
        bool bEscenarioCorrecto = m_pBicho.m_nEscenario == m_TargetVistoDisparadoInDIS.GetEscenario();
        // These are the same posture rules as Pri_PonEncarando, but a failure here does not stop
        // the sub-state from being set.
        if (bEnVentana
         && bEscenarioCorrecto)
        { // Me arrodillo
            m_pGMov.CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO, null);
            m_bArrodillandoseInDIS = true;
        }
        else if (bEnVentana && !bMirandoPorVentana)
        { // Me bajo,desenfundo y apunto
                PriDesenfundaArma();
            m_bDesenfundandoArma = true;
        }
        else if (PosicionValidaFijaVista(m_TargetVistoDisparadoInDIS.GetDescPos()))
        {
            m_pVigilador.FijaVistaEnTarget(m_TargetVistoDisparadoInDIS, 2); // Me encaro
        }
        else
        {
            VuelveAlScriptSiHay_EnSiguienteRun();
        }
    }

    /// <summary>
    /// The zone ID is stored before the first point is sought. If there is no first point, the
    /// soldier looks around instead.
    /// </summary>
    private void PonEnSubEstado_In_Disparando_Buscando_SiguiendoZonaPerdida(int nZonaPerdidaID)
    {
        // Ponemos subestado pertinente
        m_pBicho.SetApartable(true);
        AlSalirDelSubEstadoActual_In_Disparando(TSubEstadoIndep.SSTI_DIS_BUSCANDO_SIGUIENDO_ZONA_PERDIDA);
        // Ponemos Subestado
        SetSubEstadoIn(TSubEstadoIndep.SSTI_DIS_BUSCANDO_SIGUIENDO_ZONA_PERDIDA);
        // Caso especial mal
        m_nZonaPerdidaID = nZonaPerdidaID;

        // Tendra pensado un lugar donde puede estar en relacion a su comportamiento
        // vamos a ver si vemos este punto
        if (!VeAPrimerPuntoDeZonaPerdida())
        {
            // En realidad deberiamos de llamar a Pri_PonEnSituacion...
            PonEnSubEstado_In_Disparando_MirandoAlrededor();
        }
    }

    /// <summary>
    /// By default this continues normally with nothing pending. Unknown events are marked pending,
    /// so the vigilance test is skipped.
    /// </summary>
    private void ProcesaEventos_In_Disparando(
        ref bool pbContinuaNormal,
        ref bool pbQuedaEventoPorProcesar)
    {
        // Miramos si estan disparando
        bool bEstanDisparando = m_pDisparador.EstaEjecutando();
        pbQuedaEventoPorProcesar = false;
        pbContinuaNormal = true;

        // Casos mal
        bool bVoyPorMi = m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_BUSCANDO
        || m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_MIRANDO_ALREDEDOR
        || m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_SIGUIENDO_PISTA
        || m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_YENDO_A_TRANSFER;

        if (m_pSentidos.TestHayEventoInteres())
        {
            // Takes the event of interest with true, so it is not handled twice.
            CASSentidos.TSensacion pTSensacion = m_pSentidos.GetEventoInteres(true);
            switch (pTSensacion.Evento)
            {
                // A wall knock only redirects a moving soldier. The guess is skipped because the
                // knock position is put straight into the target.
                case CASSentidos.TEvento.EV_OIR_GOLPE_EN_PARED:
                    if (bVoyPorMi)
                    {
                        TDescriptorPosicion descPos = m_TargetVistoDisparadoInDIS.GetpDescPosBicho();
                        descPos.Posicion = pTSensacion.SonLog.DescPos.Posicion;
                        descPos.pSector = pTSensacion.SonLog.DescPos.pSector;
                        PonEnSubEstado_In_Disparando_Buscando(false, true);
                        return;
                    }
                    break;

                case CASSentidos.TEvento.EV_OIR_CAER_CUERPO:
                    // Body-fall sounds are ignored once invasion behaviour has started, and when
                    // the falling bicho is dead.
                    if (!m_bYaHeEntradoEnComportamientoInvasion
                    && pTSensacion.SonLog.pBicho != null
                    && !pTSensacion.SonLog.pBicho.EstaMuertoOMuriendo())
                    {
                        // A moving soldier re-searches at the sound and skips the lost zones. An
                        // engaged one only updates the position.
                        if (pTSensacion.SonLog.pBicho == m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy() && bVoyPorMi)
                        {
                            m_TargetVistoDisparadoInDIS.Asigna(pTSensacion.SonLog.pBicho, pTSensacion.SonLog.DescPos);
                            m_TargetVistoDisparadoInDIS_PosIntuida.Intuye(m_TargetVistoDisparadoInDIS);
                            ResetTickSinVerTargetInDIS();
                            PonEnSubEstado_In_Disparando_Buscando(true, false);
                            return;
                        }
                        else if (pTSensacion.SonLog.pBicho == m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy() && !bVoyPorMi)
                        {
                            m_TargetVistoDisparadoInDIS.Asigna(pTSensacion.SonLog.pBicho, pTSensacion.SonLog.DescPos);
                            m_TargetVistoDisparadoInDIS_PosIntuida.Intuye(m_TargetVistoDisparadoInDIS);
                            ResetTickSinVerTargetInDIS();
                        }
                    }
                    break;

                case CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA:
                    if (pTSensacion.SonLog.pBicho != null
                    && !pTSensacion.SonLog.pBicho.EstaMuertoOMuriendo())
                    {
                        if (pTSensacion.SonLog.pBicho == m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy() && bVoyPorMi)
                        {
                            // Actualizamos la posicion del target, y nos vamos a donde la han sentido
                            m_TargetVistoDisparadoInDIS.Asigna(pTSensacion.SonLog.pBicho, pTSensacion.SonLog.DescPos);
                            m_TargetVistoDisparadoInDIS_PosIntuida.Intuye(m_TargetVistoDisparadoInDIS);
                            ResetTickSinVerTargetInDIS();
                            PonEnSubEstado_In_Disparando_Buscando(true, false);
                            return;
                        }
                        else if (pTSensacion.SonLog.pBicho == m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy() && !bVoyPorMi)
                        {
                            // Actualizamos la posicion del target, y seguimos haciendo lo que estemos
                            // haciendo (disparar en este caso)
                            m_TargetVistoDisparadoInDIS.Asigna(pTSensacion.SonLog.pBicho, pTSensacion.SonLog.DescPos);
                            m_TargetVistoDisparadoInDIS_PosIntuida.Intuye(m_TargetVistoDisparadoInDIS);
                            ResetTickSinVerTargetInDIS();
                        }
                    }
                    break;

                case CASSentidos.TEvento.EV_VEB_DETENIDO:
                    // Me han visto un aliado que me ha detenido,
                    // Si el soldado detenido soy yo, me salgo de aqui qiutandome el pegote
                    if (pTSensacion.TargetVisto.GetBichoAunqueSeaDummy() == m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy())
                    {
                        QuitaPegote();
                        // No quiero que me busque, le vuelo yo que era el unico tarao que habia por ahi
                        VuelveAlScriptSiHay();
                        pbContinuaNormal = false;
                    }
                    break;

                case CASSentidos.TEvento.EV_VEB_ALIADO:
                case CASSentidos.TEvento.EV_VED_ALIADO:
                case CASSentidos.TEvento.EV_COL_ALIADO:
                case CASSentidos.TEvento.EV_VEB_HAB_ALIADO:
                    // Me han encontrado a un aleman aliado, para mi esto
                    // depende en gran medida de la actuacion que estoy llevando
                    // hasta ahora, pero ehhh el caso es que estoy basando mi supervivencia
                    switch (m_SubEstadoIn)
                    {
                        case TSubEstadoIndep.SSTI_DIS_BUSCANDO:
                        case TSubEstadoIndep.SSTI_DIS_MIRANDO_ALREDEDOR:
                        case TSubEstadoIndep.SSTI_DIS_SIGUIENDO_PISTA:
                        case TSubEstadoIndep.SSTI_DIS_YENDO_A_TRANSFER:
                        case TSubEstadoIndep.SSTI_DIS_BUSCANDOFALLADO_ENCARANDO:
                        case TSubEstadoIndep.SSTI_DIS_BUSCANDO_SIGUIENDO_ZONA_PERDIDA:
                            // Me he enganado y he llegado hasta un aliado, voy a resolver con el la situacion
                            if (!bEstanDisparando
                             && pTSensacion.TargetVisto.GetBichoAunqueSeaDummy() != null
                             && !pTSensacion.TargetVisto.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
                            {
                                PonEnModo_Independiente_DisparandoTarget(pTSensacion.TargetVisto);
                                pbContinuaNormal = false;
                            }
                            break;

                        case TSubEstadoIndep.SSTI_DIS_ENCARANDO:
                        case TSubEstadoIndep.SSTI_DIS_DISPARANDO:
                        case TSubEstadoIndep.SSTI_DIS_APUNTANDO_FIJO:
                            // Me han mirado desde ese puesto viendome, dado que estamos aquno Target tendra actualizado
                            // Y este aunque sea dummy seguramente dejara el parametro intacto
                            if (pTSensacion.TargetVisto.GetBichoAunqueSeaDummy() == m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy())
                            {
                                m_TargetVistoDisparadoInDIS.Asigna(pTSensacion.TargetVisto);
                                m_TargetVistoDisparadoInDIS_PosIntuida.Intuye(m_TargetVistoDisparadoInDIS);
                                ResetTickSinVerTargetInDIS();
                            }
                            else
                            {
                                // me estan diciendo que hay un aliado italiano que ve a un aleman distinto al que estoy persiguiendo, me ha visto
                                // desde otra posicion, me claro!! voy a liarme a porrazos con el
                                if (!bEstanDisparando)
                                {
                                    PonEnModo_Independiente_DisparandoTarget(pTSensacion.TargetVisto);
                                    pbContinuaNormal = false;
                                }
                            }
                            break;

                        default:
                            // No hago caso a aliados italianos:
                            break;
                    }
                    break;
                case CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE:
                case CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO:
                case CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE_VISTO:
                case CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO_VISTO:
                    // No lo considero un sonido/visto prohibido si es un Target y ademas me ha matao
                    // asi que aqui EN TODOS LOS CASOS me salgo si !da la cosilla
                    if (!bEstanDisparando)
                    {
                        bool bSalirse = true;
                        if (pTSensacion.TargetVisto.GetBichoAunqueSeaDummy() == m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy()
                        && pTSensacion.TargetVisto.GetBichoAunqueSeaDummy().GetBichoQueMeMato() == m_pBicho)
                        {
                            pTSensacion.TargetVisto.Actualiza();
                            // He dado con el asesino, la que lo ha stromao otras veces....
                            // Me transfiero a modo atendiendo victima, y a ver lo que pasa... eso si
                            // me salgo siempre del script, aunque el atendiendo victima no haga nada
                            PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_VICTIMA, pTSensacion.TargetVisto.GetBichoVisto());
                            pbContinuaNormal = false;
                            bSalirse = false;
                        }

                        // En otro caso me voy a tomar por culo, y de paso activamos el protocolo de no disparar
                        if (bSalirse)
                        {
                            VuelveAlScriptSiHay();
                            pbContinuaNormal = false;
                        }
                    }
                    break;
                case CASSentidos.TEvento.EV_VEB_ALEMAN_DISP:
                case CASSentidos.TEvento.EV_VEB_ALEMAN_HERIDO:
                case CASSentidos.TEvento.EV_VED_ALEMAN_DISP:
                case CASSentidos.TEvento.EV_VEB_ALEMAN_APUN:
                case CASSentidos.TEvento.EV_VED_ALEMAN_APUN:
                    if (pTSensacion.TargetVisto.GetBichoAunqueSeaDummy() != null
                    && !pTSensacion.TargetVisto.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
                    {
                        bool bEsMiTarget = pTSensacion.TargetVisto.GetBichoAunqueSeaDummy() == m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy();
                        // Caso mal
                        bVoyPorMi = m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_BUSCANDO
                        || m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_MIRANDO_ALREDEDOR
                        || m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_SIGUIENDO_PISTA
                        || m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_YENDO_A_TRANSFER
                        || m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_BUSCANDO_SIGUIENDO_ZONA_PERDIDA;
                        if (bEsMiTarget && bVoyPorMi)
                        {
                            m_TargetVistoDisparadoInDIS.Asigna(pTSensacion.TargetVisto);// Lo actualizo
                            m_TargetVistoDisparadoInDIS_PosIntuida.Intuye(m_TargetVistoDisparadoInDIS);
                            ResetTickSinVerTargetInDIS();

                            // Me transfiero como si me hubiera visto con modo ME_POR_DEFECTO
                            if (!bEstanDisparando && !m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
                            {
                                PonEnModo_Independiente_DisparandoTarget(pTSensacion.TargetVisto);
                                pbContinuaNormal = false;
                            }
                        }
                    }
                    break;
                case CASSentidos.TEvento.EV_OIR_DISPARO:
                    // Shots heard mid-burst are ignored. A copy is made so the sensation's own
                    // target is left unchanged.
                    if (!bEstanDisparando)
                    {
                        CTargetVisto TargetSonido = new CTargetVisto();
                        TargetSonido.Asigna(pTSensacion.TargetVisto);
                        if (TargetSonido.GetBichoAunqueSeaDummy() != null
                         && !TargetSonido.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
                        {
                            bool bEsMiTarget = TargetSonido.GetBichoAunqueSeaDummy() == m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy();
                            // Caso mal
                            bVoyPorMi = m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_BUSCANDO
                            || m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_MIRANDO_ALREDEDOR
                            || m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_SIGUIENDO_PISTA
                            || m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_YENDO_A_TRANSFER
                            || m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_BUSCANDO_SIGUIENDO_ZONA_PERDIDA;
                            if (bEsMiTarget && bVoyPorMi)
                            {
                                m_TargetVistoDisparadoInDIS.Asigna(TargetSonido);// Lo actualizo
                                m_TargetVistoDisparadoInDIS_PosIntuida.Intuye(m_TargetVistoDisparadoInDIS);
                                ResetTickSinVerTargetInDIS();
                                PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_DISPARO, m_TargetVistoDisparadoInDIS);
                                pbContinuaNormal = false;
                            }
                            else if (bEsMiTarget && !bVoyPorMi)
                            {
                                // No me transiero. Sólo me actualizo, pues en 
                                // Las fases de encarar, apuntar_fijo, disparando ya se hara todo
                                // automaticamente
                                m_TargetVistoDisparadoInDIS.Asigna(TargetSonido);// Lo actualizo
                                m_TargetVistoDisparadoInDIS_PosIntuida.Intuye(m_TargetVistoDisparadoInDIS);
                                ResetTickSinVerTargetInDIS();
                            }
                            else
                            {
                                // Ha disparado otro aleman, me transfiero a por el
                                PonEnModo_Independiente_DisparandoTarget(pTSensacion.TargetVisto);
                                pbContinuaNormal = false;
                            }
                        }
                    }
                    break;
                case CASSentidos.TEvento.EV_VEB_GRUPO_ALIADO:
                    // Me han encontrado a grupo de aliado, para mi esto es que me hacen 
                    // un regalo
                    if (!bEstanDisparando)
                    {
                        if (pTSensacion.TargetVisto.Asignado())
                        {                             // Me transfiero
                            PonEnModo_Independiente(TEstadoIndep.STI_GRANADERO_ATACA_GRUPO, pTSensacion.TargetVisto);
                            pbContinuaNormal = false;
                        }
                    }
                    else
                    {
                        // Me sigo comportando de forma estupida
                        pbQuedaEventoPorProcesar = true; // Lo dejo vivo, dado que quiero que procese esto una vez termine de dispar, claro
                    }
                    break;
                default:
                    pbQuedaEventoPorProcesar = true;
                    break;
            }
        }
    }


    private void Run_In_Disparando()
    {
        bool bContinuaNormal = false;
        bool bQuedaEventoPorProcesar = false;
        // Counts ticks without sight of the target; the sense reactions reset it whenever the
        // target's position is updated, and the clue test reads it.
        m_nTicksSinVerTargetInDIS++;

        ////////////////////
        // Buscamos eventos
        ////////////////////
        ProcesaEventos_In_Disparando(ref bContinuaNormal, ref bQuedaEventoPorProcesar);

        // No he procesado ningun evento, se tiene 1 posibilidad mas de continuar
        // el script, pero si quedas eventos por procesar, no se puede dar esta posibilidad
        if (bQuedaEventoPorProcesar) {
            // Tenemos esta opportunidad, e miramos si ya estan disparando
            if (!m_pDisparador.EstaEjecutando()) {
                // Resulta que no estaba disparando, el script no me ha proporcioando eventos
                // de interes,  pero la eleccion de remanente la voy  a dejar en manos de si
                // me han  mirado muchas veces  y sin encontrar/disparar etc, etc,  que es lo
                // normal que me pasa:
                bContinuaNormal = !TestSucedeAlgoEnVigilancia(false); // false = No lo has pasao
            }
        }

        /////////////////////////////////////
        // Buscamos Pistas a lo Siguieni Pregon SI 
        // HA EJECUTADO SINO PORQUE LE HA
        // DA LA PISTA ACABA DE EJECUTAR LOS
        // DISPAROS
        /////////////////////////////////////		
        if (bContinuaNormal  // SI no ha salido por alguna rama anterior
        && !VeoTargetAhora(m_TargetVistoDisparadoInDIS)) {
            CBicho pBichoPista = null;
            // A clue is not followed while one is already being followed, so the current trail is
            // kept.
            if (m_pSentidos.TestHaPasadoPorUnaPista(m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy(), m_nTicksSinVerTargetInDIS, ref pBichoPista)
            && m_SubEstadoIn != TSubEstadoIndep.SSTI_DIS_SIGUIENDO_PISTA) {
                // Paso por una pista, pillado el tio, me voy a "Siguiendo_pista"
                PonEnSubEstado_In_Disparando_SiguiendoPista(pBichoPista);
                bContinuaNormal = false;
            }
        }

        /////////////////////////////////////////////////
        // Buscamos Transfers las normas de sonidos
        // estan aplicadas. Incluso si _BUSCANDOFALLADO
        // voy a los sonidos.
        /////////////////////////////////////////////////
        if (bContinuaNormal
        && !VeoTargetAhora(m_TargetVistoDisparadoInDIS)) {
            CBicho pBichoT = null;
            // Chases through a door or window are throttled: after one is taken, further ones are
            // ignored until TRANSFER_TIME_LIMIT main-loop updates have passed. With a limit of 30,
            // a transfer taken at update 100 blocks new ones until update 130.
            bool quierotransferirmeapesardenuestraregladelastimaquesetranferiomuypocotiempoatras = (OriginalGame.s_mainLoopUpdateIndex - m_lastTransferTime) < TRANSFER_TIME_LIMIT;
            // The chase is skipped when already heading to a transfer, so a second door sensed on
            // the way does not restart the walk.
            if (m_pSentidos.TestSeHaMetidoPorUnTransfer(m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy(), ref pBichoT)
            && m_SubEstadoIn != TSubEstadoIndep.SSTI_DIS_YENDO_A_TRANSFER && !quierotransferirmeapesardenuestraregladelastimaquesetranferiomuypocotiempoatras) {
                // Se ha metido por un transfer, yendo en su persecucion plz
                TipoBicho eTB = pBichoT.GetTipoBicho();
                if (eTB == TipoBicho.TPB_VENTANA) {
                    // Añadimos la norma del tiempo desde el ultimo transfer
                    m_lastTransferTime = OriginalGame.s_mainLoopUpdateIndex;
                    PonEnSubEstado_In_Disparando_YendoATransferVentana(pBichoT);
                    bContinuaNormal = false;
                }
                else if (eTB == TipoBicho.TPB_PUERTA) {
                    // Porque soy capaz de distinguir las puertas y no puedo pasar por ellas
                    bool bPasoPorAqui = true;
                    TInfoPuerta pInfoPuerta = (TInfoPuerta)pBichoT.GetInfoEspecial();
                    // Doors marked SoloPasanCanijos are not followed; pInfoPuerta may be null, and
                    // then the door counts as passable.
                    if (pInfoPuerta != null && pInfoPuerta.SoloPasanCanijos()) {
                        bPasoPorAqui = false;
                    }
                    if (bPasoPorAqui) {
                        // Claaaareee, subyo tracas un bichillo trnasfer entonces...
                        // Nota: esta fijado como el tercero por bASSentidos(en secuneci de transfers)
                        // Añadimos la norma del tiempo desde el ultimo transfer
                        m_lastTransferTime = OriginalGame.s_mainLoopUpdateIndex;
                        PonEnSubEstado_In_Disparando_YendoATransfer(pBichoT);
                        bContinuaNormal = false;
                    }
                }
            }
        }

        //////////////////////////////////////////////
        // Buscamos Habitaculos, sólo en casoes MAL
        // Vamos estan aplicadas las normas de ruidos
        // y transfers. Buscandofallado etc... van a
        // ellos
        //////////////////////////////////////////////
        if (bContinuaNormal
        && !VeoTargetAhora(m_TargetVistoDisparadoInDIS)) {
            CBicho pBichoHabitaculo = m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy();
            if (pBichoHabitaculo != null) {
                CBicho pBichoHabitaculoReal;
                pBichoHabitaculoReal = pBichoHabitaculo.GetBichoHabitaculoEnElQueEsta();
                // The target counts as inside a cubicle only when it has a cubicle and no sector
                // of its own; the chase then restarts on the cubicle itself.
                if (pBichoHabitaculoReal != null
                && pBichoHabitaculo.GetSector() == null) {
                    // Me salgo del disparo
                    m_pDisparador.Para();
                    // Vamos a proceder en consecuencia, a atender el asunto
                    CTargetVisto pTargetHab = new CTargetVisto();
                    pTargetHab.Asigna(pBichoHabitaculoReal);
                    PonEnEstado_In_Disparando(pTargetHab);
                    bContinuaNormal = false;
                }
            }
        }

        /////////////////////////////////////////////////
        // Busco bicho visible en habitaculo a buscar !!
        /////////////////////////////////////////////////  
        if (bContinuaNormal) {
            CBicho pBichoBVBH = m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy();
            // This check runs even while the target is visible: a target flagged as in a searched
            // cubicle always ends the chase.
            if (pBichoBVBH != null
            && pBichoBVBH.GetFlagsVisibilidad().IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO_VACIO)) {
                m_pDisparador.Para();
                PonEnEstado_In_AtendiendoHabVacio(m_TargetVistoDisparadoInDIS.GetBichoVisto());
                bContinuaNormal = false;
            }
        }

        /////////////////////////////////////////////////
        // Buscamos esconditos
        /////////////////////////////////////////////////
        if (bContinuaNormal
        && !VeoTargetAhora(m_TargetVistoDisparadoInDIS)) {
            CBicho pBicho = null;
            if (m_pSentidos.TestSeHaMetidoPorUnEscondite(m_TargetVistoDisparadoInDIS.GetBichoAunqueSeaDummy(), ref pBicho)
            && m_SubEstadoIn != TSubEstadoIndep.SSTI_DIS_YENDO_A_TRANSFER
            && pBicho != null) {
                // Sé ha metido por un transfer, yendo en su persecucion plz
                TipoBicho eTB = pBicho.GetTipoBicho();
                // Only hiding spots and pits restart the chase on the hiding object; other object
                // types found here are ignored.
                if (eTB == TipoBicho.TPB_ESCONDITE || eTB == TipoBicho.TPB_ESCONDITEFOSA) {
                    m_pDisparador.Para();
                    // Me forzo pintomatas :-)
                    CTargetVisto pTarget = new CTargetVisto();
                    pTarget.Asigna(pBicho);
                    PonEnEstado_In_Disparando(pTarget);
                    bContinuaNormal = false;
                }
            }
        }

        /////////////////////////////////////////////////
        // En otro caso, el procesado es uno según el
        // subStado que tengamos
        /////////////////////////////////////////////////
        if (bContinuaNormal) {
            // Seguimos actuando normal
            switch (m_SubEstadoIn) {
                case TSubEstadoIndep.SSTI_DIS_ENCARANDO:
                    SubRun_In_Disparando_Encarando();
                    break;
                case TSubEstadoIndep.SSTI_DIS_BUSCANDO:
                    SubRun_In_Disparando_Buscando();
                    break;
                case TSubEstadoIndep.SSTI_DIS_MIRANDO_ALREDEDOR:
                    SubRun_In_Disparando_MirandoAlrededor();
                    break;
                case TSubEstadoIndep.SSTI_DIS_SIGUIENDO_PISTA:
                    SubRun_In_Disparando_SiguiendoPista();
                    break;
                case TSubEstadoIndep.SSTI_DIS_DISPARANDO:
                    SubRun_In_Disparando_Disparando();
                    break;
                case TSubEstadoIndep.SSTI_DIS_APUNTANDO_FIJO:
                    SubRun_In_Disparando_ApuntandoFijo();
                    break;
                case TSubEstadoIndep.SSTI_DIS_BUSCANDOFALLADO_ENCARANDO:
                    SubRun_In_Disparando_BuscandoFalladoEncarando();
                    break;
                case TSubEstadoIndep.SSTI_DIS_BUSCANDO_SIGUIENDO_ZONA_PERDIDA:
                    // In the lost-zone sub-state both runners are ticked every frame, the zone one
                    // first and then the transfer one.
                    SubRun_In_Disparando_Buscando_SiguiendoZonaPerdida();
                    SubRun_In_Disparando_YendoATransfer();
                    break;
                case TSubEstadoIndep.SSTI_DIS_YENDO_A_TRANSFER:
                    SubRun_In_Disparando_YendoATransfer();
                    break;
            }
        }
    }
}
