/// <summary>
/// Builds a fixed table of 93 cursor objects, one slot per CLS.Val id, so other code can fetch a
/// ready cursor by its id. Init constructs every cursor and clears the table. It then runs each
/// cursor's own Init in a fixed order and stores each one that succeeds through
/// AddCursorLogicoSimple. After the first three entries, any error skips all remaining steps, and a
/// failed run wipes the whole table again. FindCursorLogicoSimple is the read side, returning the
/// stored cursor or null, and End empties the table. The table and the s_bOk flag are static, so
/// all callers share one set of cursors, and lookups return only null until an Init has filled the
/// slots.
/// </summary>
public class CTablaCLS
{
    /// <summary>
    /// Set to true only at the end of an Init in which every step returned 0. End uses it to decide
    /// whether to clear the table, and IsOk returns it.
    /// </summary>
    static bool s_bOk;

    public static int Init()
    {
        // Error accumulator, where 0 means every step so far succeeded. Most failures set it to 1,
        // but blocks that assign a cursor's Init result directly pass that result through
        // unchanged.
        int iError = 0;
       // Every cursor is constructed up front, before the table is cleared, even those whose Init
       // will later be skipped after an error. Only cursors that pass their Init and registration
       // end up in the table.
       CCursorFlechaSimple pCUR_FLECHA_S=new CCursorFlechaSimple();

        CCursorFlechaWhiskySimple pCUR_FLECHA_WHISKY_S = new CCursorFlechaWhiskySimple();
        CCursorSensibleSimple pCUR_SENSIBLE_S = new CCursorSensibleSimple();
        CCursorArmaSimple pARMA_S = new CCursorArmaSimple();
        CCursorAcuchillarSimple pCUR_CUCHILLO_S = new CCursorAcuchillarSimple();
        CCursorEspecial pCUR_ESPECIAL_S = new CCursorEspecial();
        CCursorCogerSimple pCUR_COGER_S = new CCursorCogerSimple();
        CCursorConducirSimple pCUR_CONDUCIR_S = new CCursorConducirSimple();
        CCursorEscalarSimple pCUR_ESCALAR_S = new CCursorEscalarSimple();
        CCursorDisparoVehiculoSimple pCUR_VEHICULO_DISPARA_S = new CCursorDisparoVehiculoSimple();
        // The four explosive cursors share one class. They are told apart only by the
        // TTipoExplosivo value each gets in its Init call further down, and each is registered
        // under its own CLS id.
        CCursorPonerExplosivoSimple pCUR_BOMBA_ACT_S = new CCursorPonerExplosivoSimple();
        CCursorPonerExplosivoSimple pCUR_BOMBA_TIEMPO_S = new CCursorPonerExplosivoSimple();
        CCursorPonerExplosivoSimple pCUR_MINA_S = new CCursorPonerExplosivoSimple();
        CCursorPonerExplosivoSimple pCUR_MINACONTRACARRO_S = new CCursorPonerExplosivoSimple();
        CCursorNadarSimple pCUR_NADAR_S = new CCursorNadarSimple();
        CCursorMirillaSimple pCUR_MIRILLA_S = new CCursorMirillaSimple();
        CCursorDistraerEspiaSimple pCUR_GORRA_S = new CCursorDistraerEspiaSimple();
        CCursorDistraerNatachaSimple pCUR_PINTALABIOS_S = new CCursorDistraerNatachaSimple();
        CCursorArmaEstaticaSimple pCUR_ARMA_ESTATICA_S = new CCursorArmaEstaticaSimple();
        CCursorExaminarSimple pCUR_EXAMINAR_S = new CCursorExaminarSimple();
        CCursorRepararSimple pCUR_REPARAR_S = new CCursorRepararSimple();
        CCursorGranadaSimple pGRANADA_S = new CCursorGranadaSimple();

        CCursorAsomarSimple pCUR_ASOMAR_S = new CCursorAsomarSimple();
        CCursorApuntarVentanaSimple pCUR_APUNTAR_TRANSFER_S = new CCursorApuntarVentanaSimple();
        CCursorRifleVentanaSimple pCUR_RIFLE_TRANSFER_S = new CCursorRifleVentanaSimple();
        CCursorChusmaFlechaSimple pCUR_CHUSMA_FLECHA_S = new CCursorChusmaFlechaSimple();
        CCursorChusmaSensibleSimple pCUR_CHUSMA_SENSIBLE_S = new CCursorChusmaSensibleSimple();
        CCursorChusmaArmaSimple pCUR_CHUSMA_ARMA_S = new CCursorChusmaArmaSimple();
        CCursorCableSimple pCUR_CABLE_S = new CCursorCableSimple();

        CCursorBucearSimple pCUR_BUCEAR_S = new CCursorBucearSimple();
        CCursorMarcarTargetSimple pCUR_MARCAR_TARGET_S = new CCursorMarcarTargetSimple();
        CCursorApostarseSimple pCUR_APOSTARSE_S = new CCursorApostarseSimple();
        CCursorApostarVentanaSimple pCUR_VIGILAR_VENTANA_S = new CCursorApostarVentanaSimple();
        CCursorBotiquinSimple pCUR_BOTIQUIN_S = new CCursorBotiquinSimple();
        CCursorTenazasSimple pCUR_TENAZAS_S = new CCursorTenazasSimple();
        CCursorSopleteSimple pCUR_SOPLETE_S = new CCursorSopleteSimple();
        CCursorSiguemeSimple pCUR_SIGUEME_S = new CCursorSiguemeSimple();
        CCursorQuedateSimple pCUR_QUEDATE_S = new CCursorQuedateSimple();
        CCursorLanzaLlamasSimple pCUR_LANZALLAMAS_S = new CCursorLanzaLlamasSimple();
        CCursorBazookaSimple pCUR_BAZOOKA_S = new CCursorBazookaSimple();
        CCursorPrismaticosSimple pCUR_PRISMATICOS_S = new CCursorPrismaticosSimple();
        CCursorDetectorSimple pCUR_DETECTOR_S = new CCursorDetectorSimple();
        // One class serves both the lock-pick and master-key cursors. The variant is fixed here by
        // the constructor argument, and both later get a parameterless Init.
        CCursorGanzuaSimple pCUR_GANZUA_S = new CCursorGanzuaSimple(TTipoCursorGanzua.CURGANZUA_GANZUA);
        CCursorGanzuaSimple pCUR_LLAVE_S = new CCursorGanzuaSimple(TTipoCursorGanzua.CURGANZUA_LLAVEMAESTRA);
        CCursorRomperCuelloSimple pCUR_ROMPER_CUELLO_S = new CCursorRomperCuelloSimple();
        CCursorJeringuillaSimple pCUR_JERINGUILLA_S = new CCursorJeringuillaSimple();
        CCursorEnterrarseSimple pCUR_ENTERRARSE_S = new CCursorEnterrarseSimple();
        CCursorGolpearSimple pCUR_GOLPEAR_S = new CCursorGolpearSimple();
        CCursorMolotovSimple pCUR_MOLOTOV_S = new CCursorMolotovSimple();
        CCursorAsomadoSimple pCUR_ASOMADO_S = new CCursorAsomadoSimple();
        CCursorCrampearSimple pCUR_CRAMPEAR_FACHADA_S = new CCursorCrampearSimple();
        CCursorTreparSimple pCUR_TREPAR_FACHADA_S = new CCursorTreparSimple();
        CCursorPegarseABichoSimple pCUR_PEGARSE_A_BICHO_S = new CCursorPegarseABichoSimple();
        CCursorComidaPerroSimple pCUR_COMIDAPERRO_S = new CCursorComidaPerroSimple();
        CCursorUsarComidaPecesSimple pCUR_USARCOMIDAPECES_S = new CCursorUsarComidaPecesSimple();
        CCursorArponSimple pCUR_DISPARAR_ARPON_S = new CCursorArponSimple();
        CCursorLanzarTabacoSimple pCUR_LANZARTABACO_S = new CCursorLanzarTabacoSimple();
        CCursorPegadoParedSimple pCUR_PEGADOPARED_S = new CCursorPegadoParedSimple();
        CCursorMetralletaSimple pCUR_METRALLETA_S = new CCursorMetralletaSimple();
        CCursorEscalaEnrollableSimple pCUR_ESCALA_ENROLLABLE_S = new CCursorEscalaEnrollableSimple();
        CCursorAmordazarSimple pCUR_AMORDAZAR_S = new CCursorAmordazarSimple();
        CCursorRifleCortoSimple pCUR_RIFLECORTO_S = new CCursorRifleCortoSimple();
        CCursorTirachinasSimple pCUR_TIRACHINAS_S = new CCursorTirachinasSimple();
        CCursorCepoSimple pCUR_CEPO_S = new CCursorCepoSimple();
        CCursorTrampaFosoSimple pCUR_TRAMPAFOSO_S = new CCursorTrampaFosoSimple();
        CCursorTrampaCableSimple pCUR_TRAMPACABLE_S = new CCursorTrampaCableSimple();
        CCursorSensibleBuceandoSimple pCUR_SENSIBLE_BUCEANDO_S = new CCursorSensibleBuceandoSimple();
        CCursorSensibleVentanaSimple pCUR_SENSIBLE_VENTANA_S = new CCursorSensibleVentanaSimple();
        CCursorMirarEspiaSimple pCUR_ESPIAMIRAR_S = new CCursorMirarEspiaSimple();
        CCursorVeAPuntoEspiaSimple pCUR_ESPIAIRA_S = new CCursorVeAPuntoEspiaSimple();
        CCursorInterrogarSimple pCUR_INTERROGAR_S = new CCursorInterrogarSimple();
        CCursorMunecoSimple pCUR_MUNECO_S = new CCursorMunecoSimple();
        CCursorSenueloSimple pCUR_SENUELO_S = new CCursorSenueloSimple();
        CCursorNarcotizarSimple pCUR_NARCOTIZAR_S = new CCursorNarcotizarSimple();
        CCursorUsarBotellaSimple pCUR_USAR_BOTELLA_S = new CCursorUsarBotellaSimple();

        CCursorCogerZodiakSimple pCUR_COGER_ZODIAK_S = new CCursorCogerZodiakSimple();
        CCursorSensibleNadandoSimple pCUR_SENSIBLE_NADANDO_S = new CCursorSensibleNadandoSimple();
        CCursorGolpearConBotellaSimple pCUR_GOLPEAR_CON_BOTELLA_S = new CCursorGolpearConBotellaSimple();
        CCursorPuntoParacaidasSimple pCUR_PUNTO_PARACAIDAS_S = new CCursorPuntoParacaidasSimple();
        CCursorLanzarCuchilloSimple pCUR_LANZAR_CUCHILLO_S = new CCursorLanzarCuchilloSimple();
        CCursorEspejoSimple pCUR_ESPEJO_S = new CCursorEspejoSimple();
        CCursorGarfioSimple pCUR_GARFIO_S = new CCursorGarfioSimple();
        CCursorBombaHumoSimple pCUR_BOMBA_HUMO_S = new CCursorBombaHumoSimple();
        CCursorBombaGasSimple pCUR_BOMBA_GAS_S = new CCursorBombaGasSimple();
        CCursorSensibleCargandoCuerpoSimple pCUR_SENSIBLE_CARGAR_CUERPO = new CCursorSensibleCargandoCuerpoSimple();
        CCursorUsarBotellaNarcotizadaSimple pCUR_USAR_BOTELLA_NARCOTIZADA_S = new CCursorUsarBotellaNarcotizadaSimple();
        CCursorComidaPerroNarcotizadaSimple pCUR_COMIDA_PERRO_NARCOTIZADA_S = new CCursorComidaPerroNarcotizadaSimple();
        CCursorEscalaDeSabanasSimple pCUR_ESCALA_DE_SABANAS_S = new CCursorEscalaDeSabanasSimple();

        uint uiCont;

        // Clears every slot first, so a repeated Init starts from an empty table instead of
        // keeping cursors from an earlier run. The bound 93 must match the array's declared
        // length.
        for (uiCont = 0; uiCont < 93u; uiCont++)
        {
            s_apTablaCLS[uiCont] = null;
        }

        // The first three entries are not gated on iError, so their Init calls always run, even
        // when an earlier one has failed.
        if (pCUR_FLECHA_S != null)
        {
            if (pCUR_FLECHA_S.Init() == 0)
            {
                // iError is still 0 here, so plain assignment takes whatever AddCursorLogicoSimple
                // returns: 0, or 1 if the id does not fit the table.
                iError = AddCursorLogicoSimple(CLS.Val.CUR_FLECHA_S, pCUR_FLECHA_S);
            }
            else
            {
                iError = 1;
            }
        }

        // Runs whatever the first entry produced, because nothing here tests iError.
        if (pCUR_FLECHA_WHISKY_S != null)
        {
            if (pCUR_FLECHA_WHISKY_S.Init() == 0)
            {
                // The |= keeps a failure already recorded by the first entry. For example, an
                // iError of 1 stays 1 (1 | 0) when this registration succeeds.
                iError |= AddCursorLogicoSimple(CLS.Val.CUR_FLECHA_WHISKY_S, pCUR_FLECHA_WHISKY_S);
            }
            else
            {
                // An Init failure overwrites the accumulator with 1, whatever it held before.
                iError = 1;
            }
        }

        // Third and last ungated entry. After it, a 1 left by any of the first three is enough to
        // skip everything below.
        if (pCUR_SENSIBLE_S != null)
        {
            if (pCUR_SENSIBLE_S.Init(CursorGrafico.Val.FLECHA, CursorGrafico.Val.FLECHA, 0,
                                     TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO,
                                     TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR, false) == 0)
            {
                iError |= AddCursorLogicoSimple(CLS.Val.CUR_SENSIBLE_S, pCUR_SENSIBLE_S);
            }
            else
            {
                iError = 1;
            }
        }

        // From here on, every block also requires iError == 0, so the first failure stops all
        // later cursors from being initialised or registered. Because nothing runs after a
        // failure, plain assignment here loses no earlier error.
        if (pARMA_S != null && iError == 0)
        {
            if (pARMA_S.Init(CursorGrafico.Val.NPUNTOMIRAGEN, CursorGrafico.Val.PUNTOMIRAGEN, 2,
                             TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_POSICION, TTipoArma.ARMA_PISTOLA) == 0)
            {
                // The pistol slot id matches the ARMA_PISTOLA value passed to this cursor's Init
                // just above.
                iError = AddCursorLogicoSimple(CLS.Val.CUR_PISTOLA_S, pARMA_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (pCUR_CUCHILLO_S != null && iError == 0)
        {
            // Unlike the sensitive cursor, which passed FLECHA for both graphics, this Init gets a
            // distinct CUCHILLO/CUCHILLO_ACT pair and three verbs.
            if (pCUR_CUCHILLO_S.Init(CursorGrafico.Val.CUCHILLO, CursorGrafico.Val.CUCHILLO_ACT, 4,
                                     TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO, TOrdenUsuario.Verbo.Val.V_ACUCHILLA,
                                     TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR, false) == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_CUCHILLO_S, pCUR_CUCHILLO_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (pCUR_ESPECIAL_S != null && iError == 0)
        {
            if (pCUR_ESPECIAL_S.Init() == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_ESPECIAL_S, pCUR_ESPECIAL_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (pCUR_COGER_S != null && iError == 0)
        {
            if (pCUR_COGER_S.Init(CursorGrafico.Val.COGER, CursorGrafico.Val.COGER_ACT, TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO, TOrdenUsuario.Verbo.Val.V_COGE_BICHO) ==
                0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_COGER_S, pCUR_COGER_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (pCUR_CONDUCIR_S != null && iError == 0)
        {
            if (pCUR_CONDUCIR_S.Init(CursorGrafico.Val.CONDUCIR, TOrdenUsuario.Verbo.Val.V_CONDUCE_A_PUNTO,
                                     TOrdenUsuario.Verbo.Val.V_DEJA_DE_CONDUCIR, 0, false) == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_CONDUCIR_S, pCUR_CONDUCIR_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (pCUR_ESCALAR_S != null && iError == 0)
        {
            if (pCUR_ESCALAR_S.Init() == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_ESCALAR_S, pCUR_ESCALAR_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (pCUR_VEHICULO_DISPARA_S != null && iError == 0)
        {
            if (pCUR_VEHICULO_DISPARA_S.Init() == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_VEHICULO_DISPARA_S, pCUR_VEHICULO_DISPARA_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (pCUR_BOMBA_ACT_S != null && iError == 0)
        {
            // BOMBA_ACTIVABLE is the only thing that distinguishes this instance from the other
            // three CCursorPonerExplosivoSimple cursors. Swapping the type values between these
            // blocks would store the wrong variant under each id.
            if (pCUR_BOMBA_ACT_S.Init(CCursorPonerExplosivoSimple.TTipoExplosivo.BOMBA_ACTIVABLE) == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_BOMBA_ACT_S, pCUR_BOMBA_ACT_S);
            }
            else
            {
                iError = 1;
            }
        }

        // Same class as the block above; only the BOMBA_TIEMPO argument and the CUR_BOMBA_TIEMPO_S
        // slot differ.
        if (pCUR_BOMBA_TIEMPO_S != null && iError == 0)
        {
            if (pCUR_BOMBA_TIEMPO_S.Init(CCursorPonerExplosivoSimple.TTipoExplosivo.BOMBA_TIEMPO) == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_BOMBA_TIEMPO_S, pCUR_BOMBA_TIEMPO_S);
            }
            else
            {
                iError = 1;
            }
        }

        // Third explosive instance, configured with MINA and stored under CUR_MINA_S.
        if (pCUR_MINA_S != null && iError == 0)
        {
            if (pCUR_MINA_S.Init(CCursorPonerExplosivoSimple.TTipoExplosivo.MINA) == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_MINA_S, pCUR_MINA_S);
            }
            else
            {
                iError = 1;
            }
        }

        // Fourth explosive instance, configured with MINACONTRACARRO and stored under its own
        // slot.
        if (pCUR_MINACONTRACARRO_S != null && iError == 0)
        {
            if (pCUR_MINACONTRACARRO_S.Init(CCursorPonerExplosivoSimple.TTipoExplosivo.MINACONTRACARRO) == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_MINACONTRACARRO_S, pCUR_MINACONTRACARRO_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (pCUR_NADAR_S != null && iError == 0)
        {
            if (pCUR_NADAR_S.Init() == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_NADAR_S, pCUR_NADAR_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (pCUR_MIRILLA_S != null && iError == 0)
        {
            if (pCUR_MIRILLA_S.Init() == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_MIRILLA_S, pCUR_MIRILLA_S);
            }
            else
            {
                iError = 1;
            }
        }

        // This block and the similar ones below skip the null test and take the cursor's Init
        // return value directly as iError. A non-zero code from Init therefore becomes the
        // method's result unchanged instead of being turned into 1.
        if (iError == 0)
        {
            iError = pCUR_GORRA_S.Init();

            if (iError == 0)
            {
                // Reached only when Init returned 0, so the registration result alone decides
                // iError.
                iError = AddCursorLogicoSimple(CLS.Val.CUR_GORRA_S, pCUR_GORRA_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_PINTALABIOS_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_PINTALABIOS_S, pCUR_PINTALABIOS_S);
            }
        }

        if (pCUR_ARMA_ESTATICA_S != null && iError == 0)
        {
            if (pCUR_ARMA_ESTATICA_S.Init() == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_ARMA_ESTATICA_S, pCUR_ARMA_ESTATICA_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (pCUR_EXAMINAR_S != null && iError == 0)
        {
            if (pCUR_EXAMINAR_S.Init() == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_EXAMINAR_S, pCUR_EXAMINAR_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (pCUR_REPARAR_S != null && iError == 0)
        {
            if (pCUR_REPARAR_S.Init(CursorGrafico.Val.NREPARAR, CursorGrafico.Val.REPARAR, TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO, TOrdenUsuario.Verbo.Val.V_REPARA_VEHICULO, TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR) == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_REPARAR_S, pCUR_REPARAR_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (pGRANADA_S != null && iError == 0)
        {
            if (pGRANADA_S.Init() == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_GRANADA_S, pGRANADA_S);
            }
            else
            {
                iError = 1;
            }
        }

        // Same direct-assignment form. CCursorAsomarSimple and the CCursorAsomadoSimple registered
        // further down are separate classes with separate ids.
        if (iError == 0)
        {
            iError = pCUR_ASOMAR_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_ASOMAR_S, pCUR_ASOMAR_S);
            }
        }

        if (pCUR_APUNTAR_TRANSFER_S != null && iError == 0)
        {
            if (pCUR_APUNTAR_TRANSFER_S.Init(CursorGrafico.Val.NAPUNVEN, CursorGrafico.Val.APUNVEN, TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO, TOrdenUsuario.Verbo.Val.V_APUNTA_POR_TRANSFER, TOrdenUsuario.Verbo.Val.V_DEJA_DE_APUNTAR_POR_TRANSFER) == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_APUNTAR_TRANSFER_S, pCUR_APUNTAR_TRANSFER_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (iError == 0)
        {
            iError = pCUR_RIFLE_TRANSFER_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_RIFLE_TRANSFER_S, pCUR_RIFLE_TRANSFER_S);
            }
        }

        if (pCUR_CHUSMA_FLECHA_S != null && iError == 0)
        {
            if (pCUR_CHUSMA_FLECHA_S.Init() == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_CHUSMA_FLECHA_S, pCUR_CHUSMA_FLECHA_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (pCUR_CHUSMA_SENSIBLE_S != null && iError == 0)
        {
            if (pCUR_CHUSMA_SENSIBLE_S.Init() == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_CHUSMA_SENSIBLE_S, pCUR_CHUSMA_SENSIBLE_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (pCUR_CHUSMA_ARMA_S != null && iError == 0)
        {
            if (pCUR_CHUSMA_ARMA_S.Init() == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_CHUSMA_ARMA_S, pCUR_CHUSMA_ARMA_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (pCUR_CABLE_S != null && iError == 0)
        {
            if (pCUR_CABLE_S.Init() == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_CABLE_S, pCUR_CABLE_S);
            }
            else
            {
                iError = 1;
            }
        }

        if (pCUR_BUCEAR_S != null && iError == 0)
        {
            if (pCUR_BUCEAR_S.Init() == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_BUCEAR_S, pCUR_BUCEAR_S);
            }
            else
            {
                iError = 1;
            }
        }

        // Init is folded into the condition, and && short-circuiting means it runs only when the
        // cursor exists and iError is 0. The else-if repeats those two tests, so it fires only
        // when Init itself returned non-zero. If iError was already set, neither branch runs and
        // the earlier error stands.
        if (pCUR_MARCAR_TARGET_S != null && iError == 0 && pCUR_MARCAR_TARGET_S.Init() == 0)
        {
            iError = AddCursorLogicoSimple(CLS.Val.CUR_MARCAR_TARGET_S, pCUR_MARCAR_TARGET_S);
        }
        else if (pCUR_MARCAR_TARGET_S != null && iError == 0)
        {
            // Gives the same outcome as the else branches of the longer blocks: an Init failure is
            // reported as 1.
            iError = 1;
        }

        if (pCUR_APOSTARSE_S != null && iError == 0 && pCUR_APOSTARSE_S.Init() == 0)
        {
            iError = AddCursorLogicoSimple(CLS.Val.CUR_APOSTARSE_S, pCUR_APOSTARSE_S);
        }
        else if (pCUR_APOSTARSE_S != null && iError == 0)
        {
            iError = 1;
        }

        // Same short-circuit form, with an Init that takes two graphics and two verbs. Those
        // arguments are evaluated only when the first two tests pass.
        if (pCUR_VIGILAR_VENTANA_S != null && iError == 0 &&
            pCUR_VIGILAR_VENTANA_S.Init(CursorGrafico.Val.NAPVEN, CursorGrafico.Val.APVEN, TOrdenUsuario.Verbo.Val.V_VIGILA_EN_VENTANA, TOrdenUsuario.Verbo.Val.V_DEJA_DE_VIGILAR_EN_VENTANA) == 0)
        {
            iError = AddCursorLogicoSimple(CLS.Val.CUR_VIGILAR_VENTANA_S, pCUR_VIGILAR_VENTANA_S);
        }
        else if (pCUR_VIGILAR_VENTANA_S != null && iError == 0)
        {
            iError = 1;
        }

        // Last block in the folded-condition form; the blocks below return to the
        // direct-assignment form.
        if (pCUR_BOTIQUIN_S != null && iError == 0 && pCUR_BOTIQUIN_S.Init() == 0)
        {
            iError = AddCursorLogicoSimple(CLS.Val.CUR_BOTIQUIN_S, pCUR_BOTIQUIN_S);
        }
        else if (pCUR_BOTIQUIN_S != null && iError == 0)
        {
            iError = 1;
        }

        // Block order matters only when something fails. Slots are chosen by id, not by position,
        // but a failure leaves every later cursor uninitialised and unregistered.
        if (iError == 0)
        {
            iError = pCUR_TENAZAS_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_TENAZAS_S, pCUR_TENAZAS_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_SOPLETE_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_SOPLETE_S, pCUR_SOPLETE_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_SIGUEME_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_SIGUEME_S, pCUR_SIGUEME_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_QUEDATE_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_QUEDATE_S, pCUR_QUEDATE_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_LANZALLAMAS_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_LANZALLAMAS_S, pCUR_LANZALLAMAS_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_BAZOOKA_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_BAZOOKA_S, pCUR_BAZOOKA_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_PRISMATICOS_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_PRISMATICOS_S, pCUR_PRISMATICOS_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_DETECTOR_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_DETECTOR_S, pCUR_DETECTOR_S);
            }
        }

        // Parameterless Init; the lock-pick variant was already chosen when this object was
        // constructed.
        if (iError == 0)
        {
            iError = pCUR_GANZUA_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_GANZUA_S, pCUR_GANZUA_S);
            }
        }

        // Same class as the previous block, but built with CURGANZUA_LLAVEMAESTRA and stored under
        // CUR_LLAVE_S.
        if (iError == 0)
        {
            iError = pCUR_LLAVE_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_LLAVE_S, pCUR_LLAVE_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_ROMPER_CUELLO_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_ROMPER_CUELLO_S, pCUR_ROMPER_CUELLO_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_JERINGUILLA_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_JERINGUILLA_S, pCUR_JERINGUILLA_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_ENTERRARSE_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_ENTERRARSE_S, pCUR_ENTERRARSE_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_GOLPEAR_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_GOLPEAR_S, pCUR_GOLPEAR_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_MOLOTOV_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_MOLOTOV_S, pCUR_MOLOTOV_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_ASOMADO_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_ASOMADO_S, pCUR_ASOMADO_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_CRAMPEAR_FACHADA_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_CRAMPEAR_FACHADA_S, pCUR_CRAMPEAR_FACHADA_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_TREPAR_FACHADA_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_TREPAR_FACHADA_S, pCUR_TREPAR_FACHADA_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_PEGARSE_A_BICHO_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_PEGARSE_A_BICHO_S, pCUR_PEGARSE_A_BICHO_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_COMIDAPERRO_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_COMIDAPERRO_S, pCUR_COMIDAPERRO_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_USARCOMIDAPECES_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_USARCOMIDAPECES_S, pCUR_USARCOMIDAPECES_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_DISPARAR_ARPON_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_DISPARAR_ARPON_S, pCUR_DISPARAR_ARPON_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_LANZARTABACO_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_LANZARTABACO_S, pCUR_LANZARTABACO_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_PEGADOPARED_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_PEGADOPARED_S, pCUR_PEGADOPARED_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_METRALLETA_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_METRALLETA_S, pCUR_METRALLETA_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_ESCALA_ENROLLABLE_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_ESCALA_ENROLLABLE_S, pCUR_ESCALA_ENROLLABLE_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_AMORDAZAR_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_AMORDAZAR_S, pCUR_AMORDAZAR_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_RIFLECORTO_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_RIFLECORTO_S, pCUR_RIFLECORTO_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_TIRACHINAS_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_TIRACHINAS_S, pCUR_TIRACHINAS_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_CEPO_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_CEPO_S, pCUR_CEPO_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_TRAMPAFOSO_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_TRAMPAFOSO_S, pCUR_TRAMPAFOSO_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_TRAMPACABLE_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_TRAMPACABLE_S, pCUR_TRAMPACABLE_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_SENSIBLE_BUCEANDO_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_SENSIBLE_BUCEANDO_S, pCUR_SENSIBLE_BUCEANDO_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_SENSIBLE_VENTANA_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_SENSIBLE_VENTANA_S, pCUR_SENSIBLE_VENTANA_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_ESPIAMIRAR_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_ESPIAMIRAR_S, pCUR_ESPIAMIRAR_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_ESPIAIRA_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_ESPIAIRA_S, pCUR_ESPIAIRA_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_INTERROGAR_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_INTERROGAR_S, pCUR_INTERROGAR_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_MUNECO_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_MUNECO_S, pCUR_MUNECO_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_SENUELO_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_SENUELO_S, pCUR_SENUELO_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_NARCOTIZAR_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_NARCOTIZAR_S, pCUR_NARCOTIZAR_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_USAR_BOTELLA_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_USAR_BOTELLA_S, pCUR_USAR_BOTELLA_S);
            }
        }

        // From here to the end, every block has the direct-assignment form, so whichever cursor
        // fails first supplies the code that Init returns.
        if (iError == 0)
        {
            iError = pCUR_COGER_ZODIAK_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_COGER_ZODIAK_S, pCUR_COGER_ZODIAK_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_SENSIBLE_NADANDO_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_SENSIBLE_NADANDO_S, pCUR_SENSIBLE_NADANDO_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_GOLPEAR_CON_BOTELLA_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_GOLPEAR_CON_BOTELLA_S, pCUR_GOLPEAR_CON_BOTELLA_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_PUNTO_PARACAIDAS_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_PUNTO_PARACAIDAS_S, pCUR_PUNTO_PARACAIDAS_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_LANZAR_CUCHILLO_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_LANZAR_CUCHILLO_S, pCUR_LANZAR_CUCHILLO_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_ESPEJO_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_ESPEJO_S, pCUR_ESPEJO_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_GARFIO_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_GARFIO_S, pCUR_GARFIO_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_BOMBA_HUMO_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_BOMBA_HUMO_S, pCUR_BOMBA_HUMO_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_BOMBA_GAS_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_BOMBA_GAS_S, pCUR_BOMBA_GAS_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_SENSIBLE_CARGAR_CUERPO.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_SENSIBLE_CARGAR_CUERPO, pCUR_SENSIBLE_CARGAR_CUERPO);
            }
        }

        // The narcotised bottle and dog-food cursors are separate classes with their own ids,
        // independent of the plain bottle and dog-food cursors registered earlier.
        if (iError == 0)
        {
            iError = pCUR_USAR_BOTELLA_NARCOTIZADA_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_USAR_BOTELLA_NARCOTIZADA_S,
                                               pCUR_USAR_BOTELLA_NARCOTIZADA_S);
            }
        }

        if (iError == 0)
        {
            iError = pCUR_COMIDA_PERRO_NARCOTIZADA_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_COMIDA_PERRO_NARCOTIZADA_S,
                                               pCUR_COMIDA_PERRO_NARCOTIZADA_S);
            }
        }

        // Last entry. Its outcome is the final value of iError, which decides below whether the
        // table is kept or wiped.
        if (iError == 0)
        {
            iError = pCUR_ESCALA_DE_SABANAS_S.Init();

            if (iError == 0)
            {
                iError = AddCursorLogicoSimple(CLS.Val.CUR_ESCALA_DE_SABANAS_S, pCUR_ESCALA_DE_SABANAS_S);
            }
        }

        // Any non-zero result discards every cursor already registered. A failed Init therefore
        // leaves all 93 slots null, and FindCursorLogicoSimple returns null for every id.
        if (iError != 0)
        {
            for (uiCont = 0; uiCont < 93u; uiCont++)
            {
                s_apTablaCLS[uiCont] = null;
            }
        }
        else
        {
            // Reached only when every step returned 0; this is the only place the flag is set.
            s_bOk = true;
        }

        // Returns 0 on success. Otherwise it returns 1 or the non-zero code returned by one of the
        // cursors' own Init calls.
        return iError;
    }

    /// <summary>
    /// Drops the table's references to all cursors. It acts only when s_bOk is set, and End leaves
    /// the flag as it is.
    /// </summary>
    public static void End()
    {
        // When no Init has ever succeeded, the table is left untouched; a failed Init has already
        // emptied it anyway.
        if (s_bOk)
        {
            int iCont;

            // Walks all 93 slots. The bound must stay equal to the array's declared length, just
            // like the loops in Init.
            for (iCont = 0; iCont < 93; iCont++)
            {
                s_apTablaCLS[iCont] = null;
            }
        }
    }

    /// <summary>
    /// Reports the flag written by a successful Init. End does not change it, so a true value does
    /// not prove the slots are still filled.
    /// </summary>
    public static bool IsOk()
    {
        return s_bOk;
    }

    /// <summary>
    /// Maps an id straight to its slot and returns null when the id is outside 0 to 92 or the slot
    /// is empty, so callers must check for null. For example, CUR_PISTOLA_S after a successful Init
    /// gives the pistol cursor, while any id after a failed Init gives null.
    /// </summary>
    public static CCursorLogicoSimple FindCursorLogicoSimple(CLS.Val IDCursorLogicoSimple)
    {
        CCursorLogicoSimple pCCursorLogicoSimple = null;

        // Both bounds are checked against the real array length, so an id of 93 or more, or a
        // negative cast, yields null instead of throwing.
        if ((int)IDCursorLogicoSimple < s_apTablaCLS.Length && (int)IDCursorLogicoSimple >= 0)
        {
            // The slot may still be null for an in-range id: before Init, after a failed Init,
            // after End, or when nothing was registered under that id.
            pCCursorLogicoSimple = s_apTablaCLS[(int)IDCursorLogicoSimple];
        }

        return pCCursorLogicoSimple;
    }


    /// <summary>
    /// Fixed at 93 slots indexed by the integer value of CLS.Val. The literal 93 in Init, End and
    /// AddCursorLogicoSimple must stay equal to this length, or those loops and the bound check
    /// would disagree with the array.
    /// </summary>
    private static CCursorLogicoSimple[] s_apTablaCLS = new CCursorLogicoSimple[93];

    /// <summary>
    /// Stores a cursor in the slot for its id. It returns 0 on success, and also when the cursor is
    /// null, in which case nothing is stored. It returns 1 when the id is 93 or more.
    /// </summary>
    private static int AddCursorLogicoSimple(CLS.Val IDCursorLogicoSimple, CCursorLogicoSimple pCursorLogicoSimple)
    {
        int iError = 0;

        // A null cursor is skipped without an error, so its slot keeps whatever it already held.
        if (pCursorLogicoSimple != null)
        {
            // Only the upper bound is tested here, and it is tested against the literal 93 rather
            // than the array length.
            if ((int)IDCursorLogicoSimple < 93)
            {
                // Overwrites any cursor already in this slot, so if two registrations share an id,
                // the later one wins.
                s_apTablaCLS[(int)IDCursorLogicoSimple] = pCursorLogicoSimple;
            }
            else
            {
                // Init takes this 1 as its result. After the first three entries, that stops the
                // remaining cursors, and at the end it clears the whole table.
                iError = 1;
            }
        }

        // 0 when the cursor was stored or was null; 1 only for an id beyond the table.
        return iError;
    }

} // Final de CTablaCLS
