/*
 * Manages one soldier's AI component across its life cycle: BorraVars returns every field to its
 * neutral value, Attach binds the component to a CBicho, and Detach and LiberaVars unbind it and
 * drop its references. Attach works from m_szAniInicial. It creates or attaches weapons, adds a
 * generic suit when none is carried, and sets language, rank, fire resistance and how disguises
 * are recognised. It also preloads voice sounds and picks the primary and secondary weapon ids.
 * Attach dereferences the sub-components (disparador, sentidos, GMov, vigilador, muerte, script
 * follower, animation manager, random) without null checks, so they must be assigned after
 * BorraVars, which nulls most of them, and before Attach. The remaining methods answer queries:
 * whether the soldier may leave its post, whether it is awake, whether it is fire-resistant, which
 * weapon node it carries and how it recognises disguises.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Runtime.ConstrainedExecution;

public partial class CAlemanScript : CCompor
{
    public static void InitStatic()
    {
        return;
    }
    public static void EndStatic()
    {
        return;
    }
    /// <summary>
    /// Resets the whole state: references become null, counters and flags 0, positions DP_NULL,
    /// strings empty, and embedded target or bicho records are cleared through their own BorraVars
    /// or Clear. It also nulls m_pDisparador, m_pSentidos, m_pGMov, m_pVigilador, m_pSigueScript,
    /// m_pGestorAnimPeaton and m_pRandom, which Attach uses unguarded. m_pMuerte and
    /// m_AnguloInicial are left untouched.
    /// </summary>
    public void BorraVars()
    {
        m_TargetVisto_In_CAE.Clear();
        m_LastTargetVisto_In_CAE.Clear();
        m_DescPos_Orientar_In_CAE.DP_NULL();
        m_nTimer_In_ConductorArmaEstatica = 0;
        m_bConductorArmaEstatica_EstaEncaradaATarget = false;
        m_bConductorArmaEstatica_AtiendeSonidos = true;
        m_bYaHeEntradoEnComportamientoHuida = false;
        m_bSoyBuzo = false;
        m_nTimerInAES = 0;
        m_DescPosInAES.DP_NULL();
        m_DescPosUltimoSenuelo.DP_NULL();
        m_bNuncaMasAtenderSenuelo = false;
        m_nCuentaRomperSenuelo = 0;
        m_nTiempoSenuelo = 0;
        m_nTiempoTabaco = 0;
        m_nTiempoCadaver = 0;
        m_nTiempoEnModoAtontado = 0;
        m_nTiempoEnModoAtontadoFacil = 0;
        m_nTiempoEnModoEmpujado = 0;
        m_nTiempoGolpePared = 0;
        m_DescPosInATD.DP_NULL();
        m_nCantidadDeEventosRuta = 0;
        m_pnEventosRuta = null;
        m_pBichoTabaco = null;
        m_iTimerInATT = 0;
        m_iTimerInATT_MarcaTiempo = 0;
        m_uFaseAnimFumar = 0;
        m_bSoloFumarATT = false;
        m_bEscanearPorOrdenTL_PONTE_A_ESCANEAR = true;
        m_iTimerGlEmpujado = 0;
        m_bSaliendoDeAtontado = false;
        m_iTimerGlAtontado = 0;
        m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
        m_uTicksAtontado = 0;
        m_uEstadoCTC = 0;
        m_uFlagsCTC = 0;
        m_uTimerCTC = 0;
        m_uEstadoAYA = 0;
        m_uFlagsAYA = 0;
        m_uTimerAYA = 0;
        m_bArmaMetidaOSacadaInventario = false;
        m_bNoMirarAlPerro = false;
        m_bTengoLinterna = false;
        m_pLinterna = null;
        m_fTimeLinterna = 0.0f;
        m_bFocoAsociado = false;
        m_pFoco = null;
        m_pBichoFoco = null;
        m_TokenFoco.SetString("");
        m_bYaHeEntradoEnComportamientoInvasion = false;
        // Unlike most timers, this one and several below (zone, orange trace, blinking, binocular
        // sequence) start at -1 rather than 0; keep those start values when adding fields.
        m_iTimerYendoAgachado = -1;
        m_bEjecutaSiguienteOperacion_EnProximoRun = false;
        m_nTiempoEnFoso = 0u;
        m_uTimerGlTrampaFoso = 0;
        m_uEstadoEnFoso = 0;
        m_uFlagsEnFoso = 0;
        m_uFlagsListasTF = 0;
        m_pBichoFoso = null;
        m_pBicho_Notificado_TeTomoDeTarget = null;
        m_pBicho_Notificado_TeEstoyApuntando = null;
        m_pBicho_Notificado_TeEstoyDisparando = null;
        m_pBichoAlambrada = null;
        // Zeroes every slot of the delayed target-position buffer whatever its length, and the
        // next line sends the write index back to the first slot.
        for (int i = 0; i < m_av3DelayPosTarget.Length; ++i)
        {
            m_av3DelayPosTarget[i] = TVector3.Zero;
        }
        m_nNextPosTargetDelay = 0;
        m_fTimeMiraFrancotirador = 0.0f;
        m_bFrancotiradorSegundoDisparo = false;
        m_bYendoAAlambrada = false;
        m_iTimerAnimacionCAL = 0;
        m_pBichoAlambradaIv = null;
        m_nTimer_Iv_EsperandoGMovHaFallado = 0;
        m_nTimer_Iv_EsperandoGMovHaFallado_ParGlobal = 0;
        m_iTimerSc_VigiaMirandoPorPrismaticos = 0;
        m_bEsperaInfinitaSc_VigiaMirandoPorPrismaticos = false;
        m_szTokenArtilleroDeVigia = "";
        m_pBichoArtilleroDeVigia = null;
        m_TargetVistoInDIV.BorraVars();
        m_nTiempoParaSiguienteOrdenDisparoDIV = 0;
        m_iTimerMirandoFijoInDIV = 0;
        m_szZonaDisparoCanon = "";
        m_nZonaDisparoCanon = -1;
        m_pBichoCanonDeArtillero = null;
        m_AnguloInicialCanonDeArtillero.Set(TAngulo.c_ZeroAng);
        m_pParametrosVistaInicial = null;
        m_pParametrosVistaEspecial = null;
        m_iTimer = 0;
        m_pBichoAQuienTortura = null;
        m_TipoTortura = TTipoTortura.TTR_BOFETADA_MEJILLA_IZQUIERDA;
        m_szTokenBichoTorturado = "";
        m_EstadoGl = TEstadoGlobal.STG_NULO;
        m_EstadoIn = TEstadoIndep.STI_NULO;
        m_EstadoSc = TEstadoScript.STS_NULO;
        m_EstadoIv = TEstadoInvasion.STV_NULO;
        m_SubEstadoIn = TSubEstadoIndep.SSTI_NULO;
        m_SubEstadoSc = TSubEstadoScript.SSTS_NULO;
        m_SubEstadoIv = TSubEstadoInvasion.SSTV_NULO;
        m_pVigilador = null;
        m_pDisparador = null;
        m_pSigueScript = null;
        m_PosTargetScDIP.pSector = null;
        m_pBicho = null;
        m_pStScript = null;
        m_uFlags = 0u;
        m_uFlagsListas = 0u;
        m_pGestorAnimPeaton = null;
        m_pSentidos = null;
        m_bLlevadoGlMUE = false;
        m_pBichoQueMeLlevaGlMUE = null;
        m_pGMov = null;
        m_pInvasion = null;
        m_pOpeAtenIvInv = null;
        m_pBichoResInDIM = null;
        m_pBichoTargetScDIP = null;
        m_pEnElQueSeAposta = null;
        m_pBichoAcechandoSigiloso = null;
        m_iTimerScESP = 0;
        // This animation field, and the sequence fields further down, start at
        // TIEMPO_INFINITO_BEBIENDO rather than zero.
        m_uAnimScESP = TIEMPO_INFINITO_BEBIENDO;
        m_pBichoTransferInDIS = null;
        m_pRutaScSRU = null;
        m_sAnimScLAN = "";
        m_pPosicionScENA = null;
        m_bHeInterrumpidoScript = false;
        m_pRandom = null;
        m_bPegotePuesto = false;
        m_pPosicionInicial = null;
        m_bStoppedCachePuesta = false;
        m_bEmpiezaEnInvasion = false;
        m_pNinoInANI = null;
        m_bLoHaMandadoAConfinamiendoInANV = false;
        m_Nerviosismo = TNerviosismo.NERV_EN_CALMA;
        m_TicksParaRecuperarLaCalma = 0u;
        m_uParGlobalTicksParaCalma = 0u;
        m_bDesenfundandoArma = false;
        m_SensaPisadaInATP.PisadaInfo.pBicho = null;
        m_pBichoPisada = null;
        m_SensaPisadaInATP.DescPos.DP_NULL();
        m_bQuitarAlFinalLAN = false;
        m_BichoAlemanAtontado_InATA.BorraVars();
        m_iTimerInATA = 0;
        m_bYendoAAlemanAtontadoInATA = false;
        m_bSiendoAtendidoPorMiATA = false;
        m_ModoEspecialQueSoy = TModoEspecial.ME_INDEFINIDO;
        m_bModoFrancotiradorActivado = false;
        m_nCuentaAtras_Disparo_SoyFrancotirador = 0;
        // End is called on any existing sniper-scope visual before its reference is dropped; the
        // null check lets BorraVars run when no visual was ever created or it was already cleared.
        if (m_pVisualDinMiraFranco != null)
        {
            m_pVisualDinMiraFranco.End();
        }
        m_pVisualDinMiraFranco = null;
        m_SonLogInAPA.Borra();
        m_SonLogInASE.Borra();
        m_szAniInicial = "";
        m_DescPosInicial.DP_NULL();
        m_DescPosYendoInAPA.DP_NULL();
        m_PosTargetScDIP.DP_NULL();
        m_DescPosScYAP.DP_NULL();
        m_DescPosMuerto.DP_NULL();
        m_pBichoPistaInDIS = null;
        m_bEnfundandoArma = false;
        m_TargetVistoDisparadoInDIS.BorraVars();
        m_TargetVistoInDIQ.BorraVars();
        m_TargetVistoQueMeDistrae.BorraVars();
        m_DescPosDestinoIDO.DP_NULL();
        m_uTimerIDO = 0u;
        m_uEventosIDO = 0u;
        m_uEstadoIDO = 0u;
        m_bMensajeDistrayendoRecibido = false;
        m_uParGlobalTicksApuntadoFijoDIS = 0u;
        m_uTimerApuntandoFijoDIS = 0u;
        m_BichoCadaverInATC.BorraVars();
        m_bHaMiradoCadaverInATC = false;
        m_bEnPxInATC = false;
        m_iTimerInATC = 0;
        m_bAproxVistaATC = false;
        m_bParaSiLoVeriasATC = false;
        m_bPosAsesinoAtendida = false;
        m_uTimerATC = 0u;
        m_BichoTransferScAPO.BorraVars();
        m_BichoTargetInDIM.BorraVars();
        m_BichoHabInATH.BorraVars();
        m_BichoHabInAHV.BorraVars();
        m_BichoVictimaInATV.BorraVars();
        m_UltBichoImpacto.BorraVars();
        m_BichoVistoInANI.BorraVars();
        m_NinoVistoInANV.BorraVars();
        m_MisioneroInATM.BorraVars();
        m_UltDummyImpacto.BorraVars();
        m_BichoCadaverInAEA.BorraVars();
        m_pAsesinoAEA = null;
        m_uTimerAEA = 0u;
        m_DDescPosDestinoFGP.Clear();
        m_uTimerFGP = 0u;
        m_fParGlobalMinDistLanzamientoGAV = 0.0f;
        m_BichoVistoGAV.Clear();
        m_PosDestinoGAV.DP_NULL();
        m_uTimerGAV = 0u;
        m_fParGlobalMinDistLanzamientoGAG = 0.0f;
        m_BichoVistoGAG.Clear();
        m_DescPosGrupoGAG.DP_NULL();
        m_uTimerGAG = 0u;
        m_DDescPos_In_GAPDP.Clear();
        m_uTimerGAPDP = 0u;
        m_iIdZonaPeligrosa = -1;
        m_iTimerZonaPeligrosa = -1;
        m_uNumGranadas = 0u;
        m_uIdArmaNormal = IdArma.Val.ARMA_NULO;
        m_uArmaAntesDeAtontado = IdArma.Val.ARMA_NULO;
        m_uTimerAIP = 0u;
        m_bMovilidadPuntosInteresantes = false;
        m_pBichoCamaADD = null;
        m_descPosSonidoADD.DP_NULL();
        m_uTimerADD = 0u;
        m_bDormilonConVista = false;
        m_TargetVistoAEF.Clear();
        m_uTimerAEF = 0u;
        m_uTimerVistaAEF = 0u;
        m_ListaAlemanesEnCaminoATP.Init();
        m_descPosDondeMeQuitaronElUniforme.DP_NULL();
        m_uNumAlemanesMeHanVistoATP = 0u;
        // Only a start value; Attach replaces it with a random delay drawn from m_pRandom.
        m_uTimerPendiente = MIN_TICKS_COMPROBACION_PENDIENTES;
        m_DescPosDestinoATE.DP_NULL();
        m_iTimerInATE = 0;
        m_pBichoMesaSAB = null;
        m_descPosEventoSAB.DP_NULL();
        m_uTimerSAB = 0u;
        m_uTiempoBebiendoSAB = 0u;
        m_pHabitaculoEEH = null;
        m_pAnimCostumbristaPAC = null;
        m_iTimerEjecucionPAC = 0u;
        m_uTimerPAC = 0u;
        m_uVeces1PAC = 0u;
        m_uVeces2PAC = 0u;
        m_uTimerDDV = 0u;
        m_uNumVecesEnvenenado = 0u;
        m_pBichoTelefonoCET = null;
        m_descPosDestinoCET.DP_NULL();
        m_uTimerCET = 0u;
        m_TargetVistoCBT.Clear();
        m_uTimerCBT = 0u;
        m_uTimerMarcaCBT = 0u;
        m_uFlagsAAL = 0u;
        m_uTimerAnimAAL = 0u;
        m_uTimerAAL = 0u;
        m_TargetVistoAAL.Clear();
        m_descposTargetATG.DP_NULL();
        m_iTicksEnDeslumbrado = 0;
        m_iTicksEnEmborrachado = 0;
        m_DescposMolotovInATM.DP_NULL();
        m_iTimerATM = 0;
        m_uSecuenciaPuesta = TIEMPO_INFINITO_BEBIENDO;
        m_DescposOrientarseAlSalirDeHabitaculo.DP_NULL();
        m_bHayQueOrientarseAlSalirDeHabitaculo = false;
        m_uSecuenciaPrismaticos = TIEMPO_INFINITO_BEBIENDO;
        m_iTimerSecuenciaPrismaticos = -1;
        m_iTimerAtentoAApostados = 0;
        m_TicksInmune = 0;
        m_iTimerInDandoAlarma = 0;
        m_bSoyIgnifugo = false;
        m_pBicho_Foso_in_ATF = null;
        m_pBichoConTrazaNaranja = null;
        m_iTimerTrazaNaranja = -1;
        m_iNumTicksAParpadear = -1;
        m_iNumTicksParpadeando = -1;
        m_szToolTip = "";
        m_ArmaPrincipal = IdArma.Val.ARMA_NULO;
        m_ArmaSecundaria = IdArma.Val.ARMA_NULO;
        m_iTicksSinRunVigilador = 0;
    }
    /// <summary>
    /// Drops only the references to sub-components and shared data, leaving counters and flags as
    /// they are. Unlike BorraVars it also nulls m_pMuerte, and it ends the AIP destination set.
    /// </summary>
    public void LiberaVars()
    {
        m_pVigilador = null;
        m_pDisparador = null;
        m_pMuerte = null;
        m_pSigueScript = null;
        m_pStScript = null;
        m_pGestorAnimPeaton = null;
        m_pSentidos = null;
        m_pGMov = null;
        m_pInvasion = null;
        m_pOpeAtenIvInv = null;
        m_pRandom = null;
        m_pParametrosVistaInicial = null;
        m_pParametrosVistaEspecial = null;
        m_pnEventosRuta = null;
        m_pAnimCostumbristaPAC = null;
        m_ConjuntoDestinosAIP.End();
    }
    /// <summary>
    /// Binds this component to pBicho and configures it from m_szAniInicial, which must be set
    /// beforehand, as must m_uNumGranadas and m_ModoEspecialQueSoy. It returns 0 on every path.
    /// </summary>
    public override int Attach(CBicho pBicho)
    {
        CBicho pBichoTrajeInicial;
        bool bGenerado = false;

        m_pBicho = pBicho;

        TDescApariencia descAparienciaAni = new TDescApariencia();
        // Appearance read from the ani string; its bEsJapo decides which pistol variant is created
        // below.
        IdentificacionAni.AniIdentif_GetDesc(descAparienciaAni, m_szAniInicial);

        // Ver si tenemos armas virtuales
        if (Globals.g_pParametrosGlobales.GetArmaVirtual())
        {
            // With virtual weapons no inventory item is created, so bGenerado stays false and the
            // primary-weapon block below is skipped, leaving m_uIdArmaNormal at its previous
            // value.
            TipoBicho tipoArmaVirtual = ArmaInventario.GetTipoBichoArmaDelAni(m_pBicho, m_szAniInicial);
            m_pDisparador.Attach(pBicho, m_szAniInicial, tipoArmaVirtual);
        }
        else
        {
            // Crear el arma que nos corresponda
            ArmaInventario.CreaArmaEnInventarioDelAni(m_pBicho, m_szAniInicial, ref bGenerado);

            // No se ha podido generar el arma
            if (!bGenerado)
            {
                // Records in m_uFlags that weapon creation failed.
                m_uFlags |= 0x08000000u;
            }
            // Este bicho tiene rifle francotirador. Ver si no le hemos dado ya la Walter y si no darselo
            else if ((m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_RIFLEFRANCO, null) != null)
            || (m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_GRANADA_GRANADERO, null) != null))
            {
                // The pistol is added only when none is already in the container, so a sniper or
                // grenadier never ends up with two.
                if (m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_PISTOLA, null) == null)
                {
                    ArmaInventario.CreaArmaEnInventario(m_pBicho, IdArma.Val.ARMA_ALEMAN_PISTOLA, descAparienciaAni.bEsJapo);
                }
            }

            // Llamar al attach combate
            m_pDisparador.Attach(pBicho, m_szAniInicial, TipoBicho.TPB_NULL);
        }

        // Meter el arma principal eligiéndola
        if (bGenerado)
        {
            m_uIdArmaNormal = m_pDisparador.GetTipoArmaSeleccionada();

            // The grenade count must already be set, since BorraVars zeroes it. The grenadier flag
            // is then set on the bicho and the grenade casing is removed from the grid.
            if (m_uNumGranadas != 0)
            {
                // Se le mete el flag
                m_pBicho.GetFlags().Set(0x01000000u);

                // Buscarle la carca para eliminarla y que despues no aparezca
                CBicho pBichoCarcasa = m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_GRANADA_GRANADERO, null);

                if (pBichoCarcasa != null)
                {
                    m_pBicho.GetCuadricula().SacaBicho(pBichoCarcasa);
                }
            }
        }
        // Sub-components are attached to the bicho first; the vigilador and muerte are linked to
        // m_pGMov only after it is attached. Detach undoes this in reverse: it unlinks each one
        // before detaching it.
        m_pSigueScript.Attach(pBicho);
        m_pSentidos.Attach(pBicho);
        m_pGMov.Attach(pBicho);
        m_pVigilador.Attach(pBicho);
        m_pVigilador.LigaGestorMovimiento(m_pGMov);
        m_pMuerte.Attach(pBicho);
        m_pMuerte.LigaGestorMovimiento(m_pGMov);

        m_pSentidos.SetTipoReconoce(CASSentidos.TTipoReconoceDisfrazados.RECONOCE_SOLO_A_CORTA_A_TODOS_MENOS_ESPIA_Y_NATACHA);

        // Clears all visibility flags on the bicho's dummy.
        pBicho.GetDummy().GetFlagsVisibilidad().Set(0);

        // Cambio de Uniforme si quiero
        pBichoTrajeInicial = m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_TRAJEGENERICO, null);

        // Only a soldier carrying no generic suit gets one here, and it starts at rank 0. If
        // uniforms are virtual, or the ani gives no uniform string or the load fails, the rank
        // stays 0.
        if (pBichoTrajeInicial == null)
        {
            m_pBicho.SetRango(0);

            if (false == Globals.g_pParametrosGlobales.GetUniformeVirtual())
            {
                string nombreUniforme = "";
                string anioUniforme = "";
                if (IdentificacionAni.AniIdentif_GetStringUniforme(ref anioUniforme, 2, m_szAniInicial))
                {
                    // InvariantCulture keeps '.' as the decimal separator, because the text is
                    // parsed as macro source. The f format gives two decimals, so a position of
                    // (1.5, 0, -3.25) becomes "( 1.50 0.00 -3.25 )".
                    nombreUniforme = string.Format(CultureInfo.InvariantCulture,
    " MACRO {0}  Token U_{1}  PosMundo [ .XYZ ( {2:f} {3:f} {4:f} ) .ESC {5} ]  ENDMACRO ", anioUniforme, m_pBicho.GetToken(),
    m_pBicho.m_DescPos.Posicion.x, m_pBicho.m_DescPos.Posicion.y, m_pBicho.m_DescPos.Posicion.z, Globals.g_pMundo.GetNameEscenarioMundoVisual(m_pBicho.m_nEscenario));

                    // Cargar el "Ani" (en realidad Msb) y meterlo en el inventario.
                    CInfoCMsb infoMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(nombreUniforme),
    (Globals.g_pJuego != null) ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);

                    if (infoMsb != null)
                    {
                        CMsb msb = infoMsb.GetMsb();
                        // The suit is built as a new bicho, registered in the world and lists like
                        // any spawned bicho, and then moved into this soldier's inventory.
                        pBichoTrajeInicial = new CBicho();
                        pBichoTrajeInicial.Init(msb, null);

                        // Meterlo (momentaneamente) en el mundo
                        Globals.g_pMundo.MeteBichoEnMundo(pBichoTrajeInicial);
                        // Meterlo en las listas de actualización, render, ... como si fuera un nuevo bicho
                        Globals.g_pMundo.MeteBichoEnListas(pBichoTrajeInicial, 77u, true);

                        m_pBicho.InsertaEnInventario(pBichoTrajeInicial, false, -1, -1);
                        // The rank comes from the suit's special info; the cast requires that info
                        // to be a TInfoTraje.
                        m_pBicho.SetRango(((TInfoTraje)pBichoTrajeInicial.GetInfoEspecial()).RangoTraje);

                        if (m_pBicho.GetRango() == 3)
                        {
                            m_pSentidos.SetTipoReconoce(CASSentidos.TTipoReconoceDisfrazados.RECONOCE_A_ESPIA_Y_NATACHA_A_CORTA);
                        }
                    }

					// The loaded msb is released after the suit is built, on both outcomes of the
					// null check.
					Globals.g_pGestorCMsb.UnLoadMsb(infoMsb);
                }
            }
        }

        pBichoTrajeInicial = m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_TRAJEGENERICO, null);

        // German is the default when the ani yields no appearance description.
        m_pBicho.SetHabloEnAleman(true);
        TDescApariencia descAparienciaTraje_In_pBT = descAparienciaAni;
        if (IdentificacionAni.AniIdentif_GetDesc(descAparienciaTraje_In_pBT, m_szAniInicial))
        {

            // German is turned off before a language is chosen, so a Japanese soldier is never
            // flagged as German too; any other description sets German back on.
            m_pBicho.SetHabloEnAleman(false);

            if (descAparienciaTraje_In_pBT.bEsJapo == true)
            {
                m_pBicho.SetHabloEnJapones(true);
            }
            else
            {
                m_pBicho.SetHabloEnAleman(true);
            }

            // Gestapo gets the widest recognition, overriding whatever was set above, and the SS
            // flag.
            if (descAparienciaTraje_In_pBT.bEsGestapo == true)
            {
                m_pSentidos.SetTipoReconoce(CASSentidos.TTipoReconoceDisfrazados.RECONOCE_A_TODOS_A_TODAS_LAS_DISTANCIAS);
                m_pBicho.PonFlagAlemanSS();
            }

            // The rank from the appearance overrides the one taken from an added suit.
            m_pBicho.SetRango(descAparienciaTraje_In_pBT.RangoTraje);

            m_bSoyIgnifugo = descAparienciaTraje_In_pBT.bEsIgnifugo;
            // The fire-resistance flag is kept here for EsIgnifugo and also passed to the death
            // component.
            m_pMuerte.SetIgnifugo(m_bSoyIgnifugo);
        }

        // Hace falta almacenar la posición inicial
        m_DescPosInicial.CopyFrom(m_pBicho.GetpDescPos());
        m_AnguloInicial.CopyFrom(m_pBicho.GetAngulo());

        // Actualizar el gestor de animaciones genericas del peatón
        m_pGestorAnimPeaton.Attach(m_pBicho);

        // Precargar los sonidos de voz
        if (m_pBicho.GetHabloEnAleman() == true)
        {
            // Todos Alemanes
            PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'L', 'A', 'R'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'L', '0', '1'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'L', '0', '2'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'L', '0', '3'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'L', '0', '4'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'L', '0', '5'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'L', '0', '6'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'L', '0', '7'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'L', '0', '8'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'L', '0', '9'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'L', '1', '0'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'L', '1', '5'));
        }
        else if (m_pBicho.GetHabloEnJapones() == true)
        {
            // Todos Japos
            PrimSonidos.PreloadSonido(Base.STR2FLI('J', 'P', 'A', 'L'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('J', 'P', '0', '1'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('J', 'P', '0', '2'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('J', 'P', '0', '3'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('J', 'P', '0', '4'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('J', 'P', '0', '5'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('J', 'P', '0', '6'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('J', 'P', '0', '7'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('J', 'P', '0', '8'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('J', 'P', '0', '9'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('J', 'P', '1', '0'));
            PrimSonidos.PreloadSonido(Base.STR2FLI('J', 'P', '1', '5'));
        }

        // m_pRandom must be initialised from the token before the pending-check delay below is
        // drawn from it.
        m_pRandom.Init(m_pBicho.GetToken());

        // PostCarga applies the soldier type again after loading.
        m_pBicho.SetTipoBicho(TipoBicho.TPB_SOLDADO, m_InfoAlescript);

        m_pGMov.LigaDisparador(m_pDisparador);

        // Ver si somos FRANCOTIRADOR
        if (m_ModoEspecialQueSoy == TModoEspecial.ME_FRANCOTIRADOR)
        {
            // Sniper mode must be chosen before Attach; later changes do not set this flag.
            m_pBicho.GetFlags().Set(0x00010000u);
        }

        m_uTimerPendiente = m_pRandom.GetRandUnsigned(MAX_TICKS_COMPROBACION_PENDIENTES, MIN_TICKS_COMPROBACION_PENDIENTES);

        ActualizaInfoEspecial();

        // Sacar las armas de fuego
        if (m_pBicho.GetContenedor().CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_RIFLE))
        {
            m_ArmaPrincipal = IdArma.Val.ARMA_ALEMAN_FUSIL;
        }
        if (m_pBicho.GetContenedor().CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_RIFLEFRANCO))
        {
            m_ArmaPrincipal = IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO;
        }
        if (m_pBicho.GetContenedor().CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_METRALLETA))
        {
            m_ArmaPrincipal = IdArma.Val.ARMA_ALEMAN_Z;
        }
        if (m_pBicho.GetContenedor().CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_ARPON))
        {
            m_ArmaPrincipal = IdArma.Val.ARMA_ALEMAN_ARPON;
        }
        if (m_pBicho.GetContenedor().CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_PISTOLA))
        {
            m_ArmaSecundaria = IdArma.Val.ARMA_ALEMAN_PISTOLA;
        }
        return 0;
    }
    /// <summary>
    /// Releases the sub-components: each one is unlinked from m_pGMov before it is detached, and
    /// m_pGMov is detached only after both. Once m_pBicho is null, methods that use it must not run
    /// until Attach is called again.
    /// </summary>
    public override void Detach()
    {
        m_pMuerte.DesligaGestorMovimiento();
        m_pMuerte.Detach();

        m_pVigilador.DesligaGestorMovimiento();
        m_pVigilador.Detach();


        m_pGMov.Detach();
        m_pSentidos.Detach();

        m_pGestorAnimPeaton.Detach();
        m_pSigueScript.Detach();
        m_pDisparador.Detach();

        // Borrar tipo
        m_pBicho = null;
    }
    /// <summary>
    /// An explicit tooltip takes precedence over the one derived from the ani. A derived id of 0
    /// leaves the tooltip unchanged.
    /// </summary>
    public override void PostInit()
    {
        if (m_szToolTip.Length > 0)
        {
            m_pBicho.SetToolTip((Base.Str2Fli(m_szToolTip)));
        }
        else if (m_szAniInicial.Length > 0)
        {
            uint fliTooltip = IdentificacionAni.AniIdentif_GetFliTooltip(m_szAniInicial);
            if (fliTooltip != 0)
            {
                m_pBicho.SetToolTip(fliTooltip);
            }
        }
    }
    /// <summary>
    /// Unlike Attach, this tolerates a null script follower.
    /// </summary>
    public override void PostCarga()
    {
        if (m_pSigueScript != null)
        {
            m_pSigueScript.PostCargaBichos();
        }
        m_pBicho.SetTipoBicho(TipoBicho.TPB_SOLDADO, m_InfoAlescript);
    }
    /// <summary>
    /// Decides by priority. A soldier already fleeing may always leave, even as an active sniper.
    /// An active sniper never may. Otherwise the script decides, and with no script the 4 bit of
    /// m_uFlags decides. The result is also passed to the senses as their movable state.
    /// </summary>
    public bool TestPuedeSalirDelSitio()
    {
        bool bRet = false;

        if (m_bYaHeEntradoEnComportamientoHuida == true)
        {
            bRet = true;
        }
        else if (m_ModoEspecialQueSoy == TModoEspecial.ME_FRANCOTIRADOR && m_bModoFrancotiradorActivado == true)
        {
            bRet = false;
        }
        // Pulso respuesta del Script. Si no hay script me quedo con lo de antes
        else if (m_pSigueScript.TieneScript() == true)
        {
            bRet = m_pSigueScript.Fl_SalirDelSitio();
        }
        else
        {
            bRet = ((m_uFlags & 4u) != 0);
        }

        // Se lo digo a los sentidos
        if (m_pSentidos != null)
        {
            m_pSentidos.SetMovible(bRet);
        }

        return (bRet);
    }
    /// <summary>
    /// Same chain as TestPuedeSalirDelSitio but without the sniper rule and without updating the
    /// senses. An active sniper with no script and the 4 bit set gets true here but false there.
    /// </summary>
    public bool TestPuedeSalirDelSitioInfoEsp()
    {
        bool bRet = false;

        if (m_bYaHeEntradoEnComportamientoHuida == true)
        {
            bRet = true;
        }
        else if (m_pSigueScript.TieneScript() == true)
        {
            bRet = m_pSigueScript.Fl_SalirDelSitio();
        }
        else
        {
            bRet = ((m_uFlags & 4u) != 0);
        }

        return (bRet);
    }

    /// <summary>
    /// Only the nine states listed count as awake. STG_INICIO, STG_NULO and every other state
    /// return false.
    /// </summary>
    public bool EstaDespierto()
    {
        bool bDespierto = false;

        switch (m_EstadoGl)
        {
            case TEstadoGlobal.STG_INDEPENDIENTE:
            case TEstadoGlobal.STG_ENFUNDAR:
            case TEstadoGlobal.STG_ATONTADO:
            case TEstadoGlobal.STG_CAE_TRAMPA_CABLE:
            case TEstadoGlobal.STG_ATADO_Y_AMORDAZADO:
            case TEstadoGlobal.STG_HUYENDO_SIN_ROPA_O_SIN_ARMA:
            case TEstadoGlobal.STG_EMPUJADO:
            case TEstadoGlobal.STG_HUYENDO_DE_ZONA_DE_ATROPELLO:
            case TEstadoGlobal.STG_CAMBIANDO_ARMA:
                bDespierto = true;
                break;
            case TEstadoGlobal.STG_INICIO:
                break;
            default:
                break;
        }

        return bDespierto;
    }
    public bool EsIgnifugo()
    {
        return m_bSoyIgnifugo;
    }
    /// <summary>
    /// The node name comes from the disparador's last weapon, and the method always returns true.
    /// </summary>
    public override bool GetStrNodoArmaQueLLevas(ref string szStringArma)
    {
        m_pDisparador.GetNombreNodoUltimaArma(ref szStringArma);
        return true;
    }
    /// <summary>
    /// Returns the senses' current recognition mode, as set in Attach, as its integer value.
    /// </summary>
    public override int GetTiposReconoceDisfrazados()
    {
        return (int)m_pSentidos.GetTipoReconoce();
    }
}
