using UnityEngine;

public partial class CAlemanScript : CCompor
{
    private void SubRun_In_AtendiendoSenuelo_BuscandoSenuelo()
    {
        if( m_bHaLLegadoInASE == false )
        {
            switch( m_pGMov.GetEstado() )
            {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                m_bHaLLegadoInASE = true;
                // Arrival switches the check from the movement manager to the animation manager,
                // so the else branch waits for the breaking animation to finish.
                PonSecuenciaAle( (uint)CAnimador.TSecSimple_ALE.SEC_ALE_ROMPER_SENUELO, true );
                // Vigila, pero cuando haya movimiento la seguirá igualmente.
                PonPegote(22, -1);
                break;

            // If the path to the decoy cannot be followed, the guard gives up and goes back to the
            // script without any animation.
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                VuelveAlScriptSiHay();
                break;
                            
            }
        }
        else
        {
            switch( m_pGestorAnimPeaton.GetEstado() )
            {
            case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
                QuitaSecuenciaAle();
                QuitaPegote();
                // Only after the decoy has been broken several times (count of 3 or more) does the
                // guard go on to smash it; otherwise he simply goes back to the script.
                if( m_nCuentaRomperSenuelo >= NUMERO_DE_VEZ_EN_LA_QUE_ROMPER_EL_SENUELO )
                {
                    PonEnSubEstado_In_AtendiendoSenuelo_RompiendoSenuelo();
                }
                else
                {
                    VuelveAlScriptSiHay();
                }
                break;
            }
        }
    }
    private void SubRun_In_AtendiendoSenuelo_RompiendoSenuelo()
    {
        switch( m_pGestorAnimPeaton.GetEstado() )
        {
        case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
            if( m_pGestorAnimPeaton.TestTieneMarcaDeTiempo((uint)CAlemanAnim.TMarcaDeTiempo_ALE.MT_ALE_DESTROZA_BOTES) == false )
            {
                // Reached only when the smash animation has no time mark; with a mark, the message
                // is sent in the running case instead, so it is not sent twice.
                m_SonLogInASE.pBicho.RecibeMensaje( (int)TMensaje.MEN_APARECE_SENUELO_2, null );
            }
            QuitaSecuenciaAle();
            QuitaPegote();
            VuelveAlScriptSiHay();
            break;
                                
        case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
            if( m_pGestorAnimPeaton.TestTieneMarcaDeTiempo((uint)CAlemanAnim.TMarcaDeTiempo_ALE.MT_ALE_DESTROZA_BOTES) == true )
            {
                // The message is sent when the animation crosses its time mark, so the decoy
                // reacts in step with the blow rather than when the animation ends.
                if( m_pGestorAnimPeaton.CompruebaSecuenciaEstaEnMarcaDeTiempo((uint)CAlemanAnim.TMarcaDeTiempo_ALE.MT_ALE_DESTROZA_BOTES, null) == true )
                {
                    m_SonLogInASE.pBicho.RecibeMensaje( (int)TMensaje.MEN_APARECE_SENUELO_2, null );
                }
            }
            break;
        }
    }
    /// <summary>
    /// Clears the temporary frozen-state flag and removes the marker whatever state comes next;
    /// SubEstadoProximo is not read.
    /// </summary>
    private void AlSalirDelSubEstadoActual_In_AtendiendoExplosion(TSubEstadoIndep SubEstadoProximo)
    {
        // VISIBILIDAD
        m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ALEMAN_INTERES);

        // PEGOTE
        switch (m_SubEstadoIn)
        {
            case TSubEstadoIndep.SSTI_NULO:
            case TSubEstadoIndep.SSTI_ATE_YENDO_HASTA_EXPLOSION:
            case TSubEstadoIndep.SSTI_ATE_MIRANDO_ALREDEDOR:
            case TSubEstadoIndep.SSTI_ATE_MIRANDO_FIJO:
				// Si se sale del estado, no forzamos a quitar el pegote de información inmediata.
				// El control directorio debe ser el que determine si se debe quitar el pegote.
				// No. Porque ahora la acción ATACANDO_DESISTIENDO hará que las vigilancias duren más
				// tiempo antes de desistir y luego nos llama del ATACANDO_DESISTIENDO a la vigilancia
				// para que reanudemos el script y entonces perdíamos la información que bullíamos.
                QuitaPegote();
                break;

        }
    }
    /// <summary>
    /// Stores the state and target as pending so that EjecutaEstadoIntermedio can finish the
    /// current state's exit first; the target is copied so later changes to the caller's descriptor
    /// do not affect it.
    /// </summary>
    private void AplazaEstado_In_AtendiendoExplosion(
        TAlSaRet AlSaRet, TDescriptorPosicion _DescPos )
    {
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_EXPLOSION;
        m_DescPosDestinoATE.CopyFrom(_DescPos);

        EjecutaEstadoIntermedio( AlSaRet );
    }
    private void PonEnEstado_In_AtendiendoExplosion(TDescriptorPosicion _DescPos)
    {
        // The weapon is kept drawn when leaving the current state, since an explosion calls for
        // alertness.
        TAlSaRet AlSaRet = AlSalirDelEstado( TFlagAlSalir.FL_ALS_NO_ENFUNDA );
        if( AlSaRet != TAlSaRet.ASR_NORMAL )
        {
            AplazaEstado_In_AtendiendoExplosion( AlSaRet, _DescPos );
            return;
        }

        // The state is set before the movement is stopped and the target copied, so the subsequent
        // sub-state calls see STI_ATENDIENDO_EXPLOSION.
        SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_EXPLOSION, TSubEstadoIndep.SSTI_NULO);

        // INTERRUMPIMOS EL MOVIMIENTO ACTUAL.
        m_pGMov.Para();
        m_DescPosDestinoATE.CopyFrom(_DescPos);

        // A guard tied to his spot never walks; he only stares at the point, if it can be seen
        // from there.
        if (TestPuedeSalirDelSitio() == true)
        {
            PonEnSubEstado_In_AtendiendoExplosion_YendoHastaExplosion();
            return;
        }

        PonEnSubEstado_In_AtendiendoExplosion_MirandoFijo();
    }
    private void Run_In_AtendiendoExplosion()
    {
        // Any sighting during the reaction takes priority and skips the sub-state update for this
        // run.
        if( TestSucedeAlgoEnVigilancia(false) == false )
        {
            switch( m_SubEstadoIn )
            {
            case TSubEstadoIndep.SSTI_ATE_YENDO_HASTA_EXPLOSION:
                SubRun_In_AtendiendoExplosion_YendoHastaExplosion();
                break;

            case TSubEstadoIndep.SSTI_ATE_MIRANDO_ALREDEDOR:
                SubRun_In_AtendiendoExplosion_MirandoAlrededor();
                break;

            case TSubEstadoIndep.SSTI_ATE_MIRANDO_FIJO:
                SubRun_In_AtendiendoExplosion_MirandoFijo();
                break;
            }
        }
    }
    private void PonEnSubEstado_In_AtendiendoExplosion_YendoHastaExplosion()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoExplosion(TSubEstadoIndep.SSTI_ATE_YENDO_HASTA_EXPLOSION);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATE_YENDO_HASTA_EXPLOSION);

        // PEGOTE.
        PonPegote(ID_PEGOTE_ANIM_MIRAR_SORPRENDIDO, TIEMPO_SORPRESA_ATE);
        
        // En jefe final, la velocidad es 3, lo cual falla metafísicamente.
        VeAPuntoParaCuandoLoPuedasVer(m_DescPosDestinoATE, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
    }
    private void SubRun_In_AtendiendoExplosion_YendoHastaExplosion()
    {
        switch( m_pGMov.GetEstado() )
        {
        // Even if the path fails, the guard looks around from wherever he stopped.
        case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
        case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            PonEnSubEstado_In_AtendiendoExplosion_MirandoAlrededor();
            break;
        }
    }
    private void PonEnSubEstado_In_AtendiendoExplosion_MirandoAlrededor()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoExplosion( TSubEstadoIndep.SSTI_ATE_MIRANDO_ALREDEDOR );
        SetSubEstadoIn( TSubEstadoIndep.SSTI_ATE_MIRANDO_ALREDEDOR );

        // Lo ponemos a mirar alrededor.
        m_pVigilador.MirarAlrededor();

        // El pegote sigue, pero ahora será vigilación normal si no pasa nada.
        PonPegote(22, -1);
    }
    private void SubRun_In_AtendiendoExplosion_MirandoAlrededor()
    {
        switch( m_pVigilador.GetEstadoPublico() )
        {
        case CVigilador.TEstadoPublico.STP_CUMPLIDO:
        case CVigilador.TEstadoPublico.STP_FALLADO:
            QuitaPegote();
            // Hemos terminado Vigilador, continuamos el control del script.
            // La explosión no nos ha matado, sólo nos va a llamar la atención.
            VuelveAlScriptSiHay();
            break;
        }
    }
    private void PonEnSubEstado_In_AtendiendoExplosion_MirandoFijo()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoExplosion( TSubEstadoIndep.SSTI_ATE_MIRANDO_FIJO );
        SetSubEstadoIn( TSubEstadoIndep.SSTI_ATE_MIRANDO_FIJO );

        // No estamos en el mismo escenario que la explosión o estamos fuera de la ventana.
        if( PosicionValidaFijaVista(m_DescPosDestinoATE) == true )
        {
            // Lo ponemos a mirar.
            m_pVigilador.FijaVistaEnPunto( m_DescPosDestinoATE, (uint) TModoOjo.MOJ_ALE_AGITANDOSE );

            // Este valor es totalmente empírico. Es el tiempo que hemos probado 
            // que un alemán mira hacia la ventana tras oir la explosión.
            m_iTimerInATE = TIEMPO_MIRANDO_FIJO_ATE;

            // El pegote sigue, pero ahora será vigilación normal si no pasa nada.
            // El barril visible (por lo menos en jefe final) explotará, claro,
            // pero el origen del pegote no estará visible en ese momento.
            PonPegote(22, -1);
        }
        else
        {
            // Deferred to the next run, since this can be called from inside the state's own entry
            // code.
            VuelveAlScriptSiHay_EnSiguienteRun();
        }
    }
    private void SubRun_In_AtendiendoExplosion_MirandoFijo()
    {
        // Post-decrement: the test sees the value before it drops, so a timer of 150 returns to
        // the script on the 151st run, not the 150th.
        if( m_iTimerInATE-- == 0 )
        {
            VuelveAlScriptSiHay();
        }
    }













    private void AlSalirDelSubEstadoActual_In_AtendiendoDisparo(TSubEstadoIndep SubEstadoProximo)
    {
        // VISIBILIDAD
        m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ALEMAN_INTERES);

        // PEGOTE
        switch (m_SubEstadoIn)
        {
            case TSubEstadoIndep.SSTI_NULO:
            case TSubEstadoIndep.SSTI_ATD_YENDO_HASTA_SONIDO_DISPARO:
            case TSubEstadoIndep.SSTI_ATD_MIRANDO_ALREDEDOR:
            case TSubEstadoIndep.SSTI_ATD_MIRANDO_FIJO:
                QuitaPegote();
                break;

        }
    }
    private void AplazaEstado_In_AtendiendoDisparo(
        TAlSaRet AlSaRet, TDescriptorPosicion DescPos )
    {
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_DISPARO;
        m_DescPosInATD.CopyFrom(DescPos);

        EjecutaEstadoIntermedio(AlSaRet);
    }
    /// <summary>
    /// Re-entering while already reacting to a shot does nothing, so repeated shots do not restart
    /// the approach.
    /// </summary>
    private void PonEnEstado_In_AtendiendoDisparo(TDescriptorPosicion DescPos)
    {
        // NOTA. No podemos comprobar que esto es sólo activable para estados normales porque
        //       muy posiblemente alguno de esos estados haya aplazado el cambio de estado
        //       y sólo nos falta finalizar el proceso, sin intermedios.
        if (m_EstadoIn != TEstadoIndep.STI_ATENDIENDO_DISPARO)
        {
            TFlagAlSalir FlagAlSalir;

            // Si estamos en el mismo escenario y estamos mirando por ventana, no hay que enfundar.
            // El jugador ya está claro que no está ahí y ya sabríamos lo que ha pasado.
            // Pero si no estamos en el mismo escenario, sí hay que enfundar.
            if (m_pBicho.m_nEscenario == DescPos.pSector.GetIndiceEscenario() && m_pBicho.CompruebaEstaMirandoPorVentana() == true)
            {
                FlagAlSalir = TFlagAlSalir.FL_ALS_NO_ENFUNDA;
            }
            else
            {
                FlagAlSalir = TFlagAlSalir.FL_ALS_NULO;
            }

            TAlSaRet AlSaRet = AlSalirDelEstado(FlagAlSalir);
            if (AlSaRet != TAlSaRet.ASR_NORMAL)
            {
                AplazaEstado_In_AtendiendoDisparo(AlSaRet, DescPos);
                return;
            }

            // INTERRUMPIMOS EL MOVIMIENTO ACTUAL.
            m_pGMov.Para();

            SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_DISPARO, TSubEstadoIndep.SSTI_NULO);
            m_DescPosInATD.CopyFrom(DescPos);

            if (TestPuedeSalirDelSitio() == true)
            {
                PonEnSubEstado_In_AtendiendoDisparo_YendoHastaSonidoDisparo();
                return;
            }

            PonEnSubEstado_In_AtendiendoDisparo_MirandoFijo();
        }
    }
    private void Run_In_AtendiendoDisparo()
    {
        if (TestSucedeAlgoEnVigilancia(true) == false)
        {
            switch (m_SubEstadoIn)
            {
                case TSubEstadoIndep.SSTI_ATD_YENDO_HASTA_SONIDO_DISPARO:
                    SubRun_In_AtendiendoDisparo_YendoHastaSonidoDisparo();
                    break;

                case TSubEstadoIndep.SSTI_ATD_MIRANDO_ALREDEDOR:
                    SubRun_In_AtendiendoDisparo_MirandoAlrededor();
                    break;

                case TSubEstadoIndep.SSTI_ATD_MIRANDO_FIJO:
                    SubRun_In_AtendiendoDisparo_MirandoFijo();
                    break;
            }
        }
    }
    private void PonEnSubEstado_In_AtendiendoDisparo_YendoHastaSonidoDisparo()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoDisparo(TSubEstadoIndep.SSTI_ATD_YENDO_HASTA_SONIDO_DISPARO);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATD_YENDO_HASTA_SONIDO_DISPARO);

        // PEGOTE.
        PonPegote(ID_PEGOTE_ANIM_MIRAR_SORPRENDIDO, TIEMPO_SORPRESA_ATD);

        // En jefe final, la velocidad es 3, lo cual falla metafísicamente.
        VeAPuntoParaCuandoLoPuedasVer(m_DescPosInATD, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
    }
    private void SubRun_In_AtendiendoDisparo_YendoHastaSonidoDisparo()
    {
        switch (m_pGMov.GetEstado())
        {
            // Unlike the explosion case, a failed approach leads to staring at the spot, and only
            // a completed approach leads to looking around.
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                PonEnSubEstado_In_AtendiendoDisparo_MirandoFijo();
                break;

            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                PonEnSubEstado_In_AtendiendoDisparo_MirandoAlrededor();
                break;
        }
    }

    private void PonEnSubEstado_In_AtendiendoDisparo_MirandoAlrededor()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoDisparo(TSubEstadoIndep.SSTI_ATD_MIRANDO_ALREDEDOR);
        // Movement is stopped here because a completed approach can still leave residual movement
        // active.
        m_pGMov.Para();
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATD_MIRANDO_ALREDEDOR);

        // Lo ponemos a mirar alrededor.
        m_pVigilador.MirarAlrededor();

        // El pegote sigue, pero ahora será vigilación normal si no pasa nada.
        PonPegote(22, -1);
    }
    private void SubRun_In_AtendiendoDisparo_MirandoAlrededor()
    {
        switch (m_pVigilador.GetEstadoPublico())
        {
        case CVigilador.TEstadoPublico.STP_CUMPLIDO:
        case CVigilador.TEstadoPublico.STP_FALLADO:
            QuitaPegote();

            // Hemos terminado Vigilador, continuamos el control del script.
            // El disparo no nos ha matado, sólo nos va a llamar la atención.
            VuelveAlScriptSiHay();
            break;
        }
    }

    /// <summary>
    /// The sub-state exit runs only on the valid-view branch, so a point that cannot be seen leaves
    /// the previous marker and sub-state untouched until the next run.
    /// </summary>
    private void PonEnSubEstado_In_AtendiendoDisparo_MirandoFijo()
    {
        // No estamos en el mismo escenario que el disparo o estamos fuera de la ventana.
        if (PosicionValidaFijaVista(m_DescPosInATD) == true)
        {
            // Lo hacemos aquí y no arriba porque si se aplaza el cambio de estado,
            // no queremos tocar las variables del aleman o del vigilador. 
            // De paso, tocamos lo mínimo imprescindible para ir a mirar al sitio.
            AlSalirDelSubEstadoActual_In_AtendiendoDisparo(TSubEstadoIndep.SSTI_ATD_MIRANDO_FIJO);
            SetSubEstadoIn(TSubEstadoIndep.SSTI_ATD_MIRANDO_FIJO);

            m_pGMov.Para();
            m_pVigilador.FijaVistaEnPunto(m_DescPosInATD, (uint)TModoOjo.MOJ_ALE_AGITANDOSE);

            // Este valor es totalmente empírico. Es el tiempo que hemos probado 
            // que un alemán mira hacia la ventana tras oir el disparo.
            m_iTimerInATD = TIEMPO_MIRANDO_FIJO_ATD;

            // El pegote sigue, pero ahora será vigilación normal si no pasa nada.
            PonPegote(22, -1);
        }
        else
        {
            VuelveAlScriptSiHay_EnSiguienteRun();
        }
    }
    private void SubRun_In_AtendiendoDisparo_MirandoFijo()
    {
        // Same post-decrement as for explosions: 150 gives 151 runs of staring at the shot before
        // the script resumes.
        if (m_iTimerInATD-- == 0)
        {
            VuelveAlScriptSiHay();
        }
    }


    /// <summary>
    /// With bYendoHastaPosicion false, the guard attaches to the position where he stands;
    /// otherwise he walks to it first.
    /// </summary>
    private void PonEnEstado_Sc_EnganchandoAPosicion(
        CPosicion pPosicion, 
        bool bYendoHastaPosicion, 
        CGestorEstadosLogicos.TEstadoLogico EstadoLogico = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, 
        float _fVel = VEL_SIGUE_RAPIDO,
        bool bAvanzaScriptAlFinal = true )
    {
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
        if( AlSaRet != TAlSaRet.ASR_NORMAL )
        {
            AplazaEstado_Sc_EnganchandoAPosicion(
                AlSaRet, pPosicion, bYendoHastaPosicion, EstadoLogico, _fVel, bAvanzaScriptAlFinal );
            return;
        }

        SetEstadoSc(TEstadoScript.STS_ENGANCHANDO_A_POSICION, TSubEstadoScript.SSTS_NULO);

        m_pVigilador.Escanear();

        m_bAvanzaScriptAlFinalScENA = bAvanzaScriptAlFinal;
        m_pGMov.Para();
        if( bYendoHastaPosicion == true )
        {
            m_pGMov.VeYEnganchaAPosicion( 
                pPosicion, 
                _fVel, 
                ( _fVel <= 3f )? false: true,
                EstadoLogico,
                TTipoMovilidad.TMOV_ALEMAN,
                75u );
        }
        else
        {
            m_pGMov.EnganchaAPosicion( pPosicion );
        }
    }
    private void AplazaEstado_Sc_EnganchandoAPosicion(
        TAlSaRet AlSaRet, CPosicion pPosicion, bool bYendoHastaPosicion,
        CGestorEstadosLogicos.TEstadoLogico EstadoLogico, float _fVel, bool bAvanzaScriptAlFinal )
    {
        m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
        m_EstadoScRes = TEstadoScript.STS_ENGANCHANDO_A_POSICION;
        // All arguments are stored so that the deferred entry can rebuild the same call after the
        // intermediate state.
        m_pPosicionScENA = pPosicion;
        m_bYendoHastaPosicionScENA = bYendoHastaPosicion;
        m_StLogScENA = EstadoLogico;
        m_fVelENA = _fVel;
        m_bAvanzaScriptAlFinalScENA = bAvanzaScriptAlFinal;

        EjecutaEstadoIntermedio( AlSaRet );
    }
    private void Run_Sc_EnganchandoAPosicion()
    {
        if( TestSucedeAlgoEnVigilancia_Script(true) == false )
        {
            switch( m_pGMov.GetEstado() )
            {
            // Success and failure are treated alike; m_bAvanzaScriptAlFinalScENA alone decides
            // whether the script advances or repeats the current line.
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                // Estaba desenfundado, lo sigo estando.
                if( m_ModoEspecialQueSoy == TModoEspecial.ME_FRANCOTIRADOR )
                {
                    SeleccionaRifleFrancotiradorSiTieneBalas();
                }
                // Si me he movido y no tengo ningún pegote de nerviosismo, me pongo uno.
                // Para que luego no me derren.
                if( EstoyNervioso() == true )
                {
                    // Only starts the calm countdown if none is already running, so an active
                    // countdown is not lengthened.
                    if( m_TicksParaRecuperarLaCalma == 0 )
                    {
                        m_TicksParaRecuperarLaCalma = m_uParGlobalTicksParaCalma;
                    }
                }

                // CONTINUAMOS CON EL SCRIPT.
                if( m_bAvanzaScriptAlFinalScENA == true )
                {
                    // Si ha llegado al sitio, es el momento de avanzar a la siguiente línea.
                    EjecutaSiguienteLineaScript();
                }
                else
                {
                    // Si simplemente ha fallado la manipulación, seguimos con la misma línea de script de nuevo.
                    // Si estamos esperando a que se despeje el movimiento, no acabará nunca.
                    EjecutaLineaActualScript();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Maps the current pose to a pose suitable for moving: upright poses become normal, low poses
    /// become crouched, and any other pose is kept as it is.
    /// </summary>
    private CGestorEstadosLogicos.TEstadoLogico GetEstadoLogicoMasConvenienteParaMoverme()
    {
        CGestorEstadosLogicos.TEstadoLogico _pEstadoLogico;
        CGestorEstadosLogicos.TEstadoLogico _pEstadoLogicoQueTengoAhora;

        _pEstadoLogicoQueTengoAhora = m_pBicho.GetGEL().GetEstadoLogico();

        switch( _pEstadoLogicoQueTengoAhora )
        {
        case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
        case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_LATERAL:
        case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_LATERAL:
        case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_DE_PIE:
        case CGestorEstadosLogicos.TEstadoLogico.EL_MEDIA_ALTURA:
        case CGestorEstadosLogicos.TEstadoLogico.EL_VIGILANDO_VENTANA:
            _pEstadoLogico = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
            break;

        case CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO:
        case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
        case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO:
        case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
        case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_ABAJO:
            _pEstadoLogico = CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO;
            break;

        default:
            _pEstadoLogico = _pEstadoLogicoQueTengoAhora;
            break;
        }

        return _pEstadoLogico;
    }
    private void AlSalirDelSubEstadoActual_Sc_VigilandoZona(TSubEstadoScript SubEstadoProximo)
    {
        // Quitar el flag temporal del congelado.
        m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ALEMAN_INTERES);
    }
    private void AplazaEstado_Sc_VigilandoZona(
        TAlSaRet AlSaRet, int iTiempo )
    {
        m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
        m_EstadoScRes = TEstadoScript.STS_VIGILANDO_ZONA;
        // Only the time is stored here; a negative value is turned into the unlimited flag when
        // the deferred entry calls PonEnEstado_Sc_VigilandoZona again.
        m_iTimerTotalScVIZ = iTiempo;

        EjecutaEstadoIntermedio( AlSaRet );
    }
    /// <summary>
    /// A negative time means the guard watches the zone with no limit; zero or more ends the duty
    /// after that many runs.
    /// </summary>
    private void PonEnEstado_Sc_VigilandoZona(int iTiempo)
    {
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
        if( AlSaRet != TAlSaRet.ASR_NORMAL )
        {
            AplazaEstado_Sc_VigilandoZona( AlSaRet, iTiempo );
            return;
        }

        SetEstadoSc(TEstadoScript.STS_VIGILANDO_ZONA, TSubEstadoScript.SSTS_NULO);

        if (iTiempo < 0)
        {
            m_bInfinitoScVIZ = true;
        }
        else
        {
            m_bInfinitoScVIZ = false;
            m_iTimerTotalScVIZ = iTiempo;
        }

        // El alemán no se puede apartar mientras se está manteniendo en esta zona.
        m_pBicho.SetApartable( false );

        m_pDisparador.SetTiempoDisparo( CTiemposDisparador.TTiempo.TM_CORTO );

        // Quiere dispararse antes pero hay otro aliado que al lado.
        // Así no se mueven todos a la vez con las vigilancias al llegar al estado.
        if( HayAliadosEnLaZona() == true )
        {
            PonEnSubEstado_Sc_VigilandoZona_EsperandoEntreDisp( TTiempoVIZ.TIEMPO_VIZ_CORTO );
        }
        else
        {
            PonEnSubEstado_Sc_VigilandoZona_Vigilando();
        }
    }
    private void PonEnSubEstado_Sc_VigilandoZona_Vigilando()
    {
        AlSalirDelSubEstadoActual_Sc_VigilandoZona( TSubEstadoScript.SSTS_VIZ_VIGILANDO );
        SetSubEstadoSc( TSubEstadoScript.SSTS_VIZ_VIGILANDO );

        //Particularidades
        m_pVigilador.Escanear();
    }
    private void PonEnSubEstado_Sc_VigilandoZona_EsperandoEntreDisp( TTiempoVIZ TiempoEspera )
    {
        AlSalirDelSubEstadoActual_Sc_VigilandoZona( TSubEstadoScript.SSTS_VIZ_ESPERANDO_ENTRE_DISP );
        SetSubEstadoSc( TSubEstadoScript.SSTS_VIZ_ESPERANDO_ENTRE_DISP );

        m_pVigilador.SetCabezaLibre();

        // Quiere dispararse antes pero hay otro aliado que al lado.
        // Así no se mueven todos a la vez con las vigilancias al llegar al estado.
        // O cuando haya puesto un TiempoSiguiente CORTO (detrás de aparición).
        if( TiempoEspera == TTiempoVIZ.TIEMPO_VIZ_CORTO )
        {
            // HAY QUE PONERLO PEQUEÑO, PORQUE NOSOTROS TRAS APARECER LANZAMOS UN DISPARO,
            // PERO NO NOS OBLIGA A ACABAR LA VIGILANCIA. SI NO HE RECUERDO MAL [ACUALIZADO A 14/09/2010]
            // ACABAREMOS SIENDO COMO UN CASO MÁS DE DisparadorEntreDisp.
            // [ACTUALIZADO A JUNIO 2011. TEST]
            m_iTimerEsperaScVIZ = m_pRandom.GetRandSigned( MAX_RAND_CORTO, MIN_RAND_CORTO );
        }
        else if( TiempoEspera == TTiempoVIZ.TIEMPO_VIZ_NORMAL )
        {
            // Waits between bursts are longer than the entry wait.
            m_iTimerEsperaScVIZ = m_pRandom.GetRandSigned( MAX_RAND_NORMAL, MIN_RAND_NORMAL );
        }
    }
    private void PonEnSubEstado_Sc_VigilandoZona_Desenfundando()
    {
        AlSalirDelSubEstadoActual_Sc_VigilandoZona( TSubEstadoScript.SSTS_VIZ_DESENFUNDANDO );
        SetSubEstadoSc( TSubEstadoScript.SSTS_VIZ_DESENFUNDANDO );

        m_pVigilador.SetCabezaLibre();

        // Por fin toca Fuego. La vigilancia debe seguir su camino normal tras fuego.
        PriDesenfundaArma();
    }
    private void PonEnSubEstado_Sc_VigilandoZona_Disparando()
    {
        AlSalirDelSubEstadoActual_Sc_VigilandoZona( TSubEstadoScript.SSTS_VIZ_DISPARANDO );
        SetSubEstadoSc( TSubEstadoScript.SSTS_VIZ_DISPARANDO );

        m_pVigilador.SetCabezaLibre();

        // Half the time the burst is a single shot; otherwise it comes from GetRandSigned(3, 1).
        if( m_pRandom.GetRandUnsigned(2, 1) == 1 )
        {
            m_iDispQuedanScVIZ = 1;
        }
        else
        {
            m_iDispQuedanScVIZ = m_pRandom.GetRandSigned( MAX_CANT_DISPAROS, MIN_CANT_DISPAROS );
        }
        
        // A blank shot: a warning that makes noise without hitting anyone.
        m_pDisparador.DisparoFogueo();
    }
    private void PonEnSubEstado_Sc_VigilandoZona_Enfundando()
    {
        AlSalirDelSubEstadoActual_Sc_VigilandoZona( TSubEstadoScript.SSTS_VIZ_ENFUNDANDO );
        SetSubEstadoSc( TSubEstadoScript.SSTS_VIZ_ENFUNDANDO );

        m_pVigilador.SetCabezaLibre();

        m_pDisparador.EnfundaArmaConAnimacion();
    }
    private void Run_Sc_VigilandoZona()
    {
        if( TestSucedeAlgoEnVigilancia_Script(true) == false )
        {
            switch (m_SubEstadoSc)
            {
            case TSubEstadoScript.SSTS_VIZ_VIGILANDO:
                SubRun_Sc_VigilandoZona_Vigilando();
                break;

            case TSubEstadoScript.SSTS_VIZ_ENFUNDANDO:
                SubRun_Sc_VigilandoZona_Enfundando();
                break;

            case TSubEstadoScript.SSTS_VIZ_DISPARANDO:
                SubRun_Sc_VigilandoZona_Disparando();
                break;

            case TSubEstadoScript.SSTS_VIZ_ESPERANDO_ENTRE_DISP:
                SubRun_Sc_VigilandoZona_EsperandoEntreDisp();
                break;

            case TSubEstadoScript.SSTS_VIZ_DESENFUNDANDO:
                SubRun_Sc_VigilandoZona_Desenfundando();
                break;

            }

            if( m_bInfinitoScVIZ == false )
            {
                // The time limit only ends the duty while no weapon animation or blank shot is in
                // progress; drawing, firing or holstering always finishes first, even with the
                // timer already at or below zero.
                if (m_iTimerTotalScVIZ <= 0 &&
                    m_SubEstadoSc != TSubEstadoScript.SSTS_VIZ_ENFUNDANDO &&
                    m_SubEstadoSc != TSubEstadoScript.SSTS_VIZ_DISPARANDO &&
                    m_SubEstadoSc != TSubEstadoScript.SSTS_VIZ_DESENFUNDANDO)
                {
                    EjecutaSiguienteLineaScript();
                }

                // The counter keeps falling below zero while a weapon animation blocks the exit,
                // so the exit test uses <= 0 rather than == 0.
                m_iTimerTotalScVIZ--;
            }
        }
    }
    private void SubRun_Sc_VigilandoZona_Vigilando()
    {
        // An ally arriving in the zone starts the wait that leads to warning shots.
        if( HayAliadosEnLaZona() == true )
        {
            PonEnSubEstado_Sc_VigilandoZona_EsperandoEntreDisp( TTiempoVIZ.TIEMPO_VIZ_CORTO );
        }
    }
    private void SubRun_Sc_VigilandoZona_EsperandoEntreDisp()
    {
        if (m_iTimerEsperaScVIZ <= 0)
        {
            // When the wait ends, shots are fired only if allies are still present; otherwise the
            // guard goes back to plain watching.
            if (HayAliadosEnLaZona() == true)
            {
                PonEnSubEstado_Sc_VigilandoZona_Desenfundando();
            }
            else
            {
                PonEnSubEstado_Sc_VigilandoZona_Vigilando();
            }
        }
        // Decrements after the check, so a wait of 3 reaches the test at 3, 2, 1 and 0 and leaves
        // on the fourth run; the counter may go below zero but is always reset on the next entry.
        m_iTimerEsperaScVIZ--;
    }
    private void SubRun_Sc_VigilandoZona_Desenfundando()
    {
        // examina si el disparador ha acabado
        switch (m_pDisparador.GetEstado())
        {
            case CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA:
                PonEnSubEstado_Sc_VigilandoZona_Disparando();
                break;
        }
    }
    private void SubRun_Sc_VigilandoZona_Disparando()
    {
        // examina si el disparador ha acabado
        switch (m_pDisparador.GetEstado())
        {
            case CGestorDisparador.TEstado.ST_CUMPLIDO:
            case CGestorDisparador.TEstado.ST_FALLADO:
                // Once the total time has run out, no more shots are fired and the guard holsters,
                // so the exit test in Run_Sc_VigilandoZona can pass.
                if( m_iTimerTotalScVIZ > 0 || m_bInfinitoScVIZ == true )
                {
                    // A burst only continues while an ally is still in the zone; if the zone
                    // empties, the remaining shots are dropped.
                    m_iDispQuedanScVIZ--;
                    if( m_iDispQuedanScVIZ > 0 && HayAliadosEnLaZona() == true )
                    {
                        m_pDisparador.DisparoFogueo();
                    }
                    else
                    {
                        // A guard who is not standing normally holsters before waiting again; one
                        // standing normally keeps the weapon drawn and goes straight back to
                        // waiting.
                        if( m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL )
                        {
                            PonEnSubEstado_Sc_VigilandoZona_Enfundando();
                        }
                        else
                        {
                            PonEnSubEstado_Sc_VigilandoZona_EsperandoEntreDisp( TTiempoVIZ.TIEMPO_VIZ_NORMAL );
                        }
                    }
                }
                else
                {
                    PonEnSubEstado_Sc_VigilandoZona_Enfundando();
                }
                break;
        }
    }
    private void SubRun_Sc_VigilandoZona_Enfundando()
    {
        switch( m_pDisparador.GetEstado() )
        {
        case CGestorDisparador.TEstado.ST_CUMP_ENFUNDA:
            if( HayAliadosEnLaZona() == true )
            {
                PonEnSubEstado_Sc_VigilandoZona_EsperandoEntreDisp( TTiempoVIZ.TIEMPO_VIZ_NORMAL );
            }
            else
            {
                PonEnSubEstado_Sc_VigilandoZona_Vigilando();
            }
            break;
        }
    }
    private void AlSalirDelSubEstadoActual_Sc_AlemanEnHabitaculo(TSubEstadoScript _tSiguienteSubEstado)
    {
        SalDelSubEstado_SAB( _tSiguienteSubEstado );
    }
    private void AplazaEstado_Sc_AlemanEnHabitaculo(TAlSaRet _AlSaRet )
    {
        m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
        m_EstadoScRes = TEstadoScript.STS_ALEMAN_EN_HABITACULO;

        EjecutaEstadoIntermedio( _AlSaRet );
    }

    /// <summary>
    /// The table and drinking time are stored before the exit check, so a deferred entry still has
    /// them when it resumes.
    /// </summary>
    private void PonEnEstado_Sc_AlemanEnHabitaculo( CBicho _pBichoMesa, uint _uTiempoBebiendo )
    {
        m_pBichoMesaSAB = _pBichoMesa;
        m_uTiempoBebiendoSAB = _uTiempoBebiendo;

        TAlSaRet _AlSaRet;

        _AlSaRet = AlSalirDelEstado( TFlagAlSalir.FL_ALS_NULO );
        if( _AlSaRet != TAlSaRet.ASR_NORMAL )
        {
            AplazaEstado_Sc_AlemanEnHabitaculo( _AlSaRet );
            return;
        }

        SetEstadoSc(TEstadoScript.STS_ALEMAN_EN_HABITACULO, TSubEstadoScript.SSTS_NULO);
        
        PasaEstado_SAB( TSubEstadoScript.SSTS_SAB_IR_A_LA_CAMA, false );
    }
    private void Run_Sc_AlemanEnHabitaculo()
    {
        // The movement states check for sightings first, while sitting, drinking and standing up
        // run their own update unconditionally.
        switch( m_SubEstadoSc )
        {
        case TSubEstadoScript.SSTS_SAB_IR_A_LA_CAMA:
            if( TestSucedeAlgoEnVigilancia_Script(true) == false )
            {
                SubRun_Sc_AlemanEnHabitaculo_IrALaCama();
            }
            break;
        case TSubEstadoScript.SSTS_SAB_SENTANDOSE:
            SubRun_Sc_AlemanEnHabitaculo_Sentandose();
            break;
        case TSubEstadoScript.SSTS_SAB_BEBIENDO:
            SubRun_Sc_AlemanEnHabitaculo_Bebiendo();
            break;
        case TSubEstadoScript.SSTS_SAB_LEVANTANDOSE:
            SubRun_Sc_AlemanEnHabitaculo_Levantandose();
            break;
        case TSubEstadoScript.SSTS_SAB_YENDO_ORIGEN_EVENTO:
            if( TestSucedeAlgoEnVigilancia_Script(true) == false )
            {
                SubRun_Sc_AlemanEnHabitaculo_YendoOrigenEvento();
            }
            break;
        case TSubEstadoScript.SSTS_SAB_MIRANDO_ALREDEDOR:
            if( TestSucedeAlgoEnVigilancia_Script(true) == false )
            {
                SubRun_Sc_AlemanEnHabitaculo_MirandoAlrededor();
            }
            break;
        // While drugged, the state stays idle and only a message can move it on.
        case TSubEstadoScript.SSTS_SAB_NARCOTIZADO:
            // NO TIENE QUE HACER NADA HASTA QUE LE LLAME A DESPERTAR EN MENSAJE.
            break;
        // An unknown sub-state sends the guard back to the script, so he is never stuck.
        default:
            VuelveAlScriptSiHay();
            break;
        }
    }

}
