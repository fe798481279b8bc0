/// <summary>
/// Shows the PUNTOMIRAGEN cursor when the selected bicho can shoot with ARMA_METRALLETA at what
/// lies under the pointer, and turns input into orders: left clicks fire at a bicho, a dummy or an
/// empty position, a Shift right-button release sets up a V_VIGILA_ZONA watch, and mouse moves send
/// V_APUNTA_A_DIRECCION while the ally is ready to fire. Reach comes from the Misc shooting checks,
/// with range tests on only while the active CSubInterfazMochila reports batch state 0.
/// EvVisor_MouseMove reuses GetCursorGrafico, so both agree on when the pointer counts as a target.
/// </summary>
public class CCursorMetralletaSimple : CCursorLogicoSimple
{
    public CCursorMetralletaSimple() : base()
    {
    }

    /// <summary>
    /// Ends first, so repeated Init calls start from cleared state before the base sets the OK
    /// flag.
    /// </summary>
    public override int Init()
    {
        //Liberar vars
        End();
        return base.Init();
    }
    public override void End()
    {
        //Liberar vars
        LiberaVars();
        BorraVars();
        base.End();
    }

    //Si el bicho dado es sensible a la busqueda de la pistola
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado) { return pBicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_DISPARABLE); }


    //Obtiene el CursorGrafico apropiado para lo que hay debajo del cursor
    //  Basado en info de CursorLogico y pInfoAliado
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable)
    {
        // Default for a null cursor description or any target the checks reject.
        CursorGrafico.Val nRet = CursorGrafico.Val.NPUNTOMIRAGEN;

        // Assumes the active sub-interface is a CSubInterfazMochila, as the cast requires; a
        // nonzero batch state disables the range tests passed to Misc.
        bool bComprobarRangoEscenario = ((CSubInterfazMochila)Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo()).GetEstadoBatch() == 0;

        if (pDescPosCursor != null)
        {
            //Dentro de rango?
            bool bPuedeDispararABicho = Misc.CompruebaPuedeDispararABicho(pDescPosCursor.pBichoBajoCursor, pBichoManejable, TTipoArma.ARMA_METRALLETA, bComprobarRangoEscenario);
            bool bPuedeDispararADummy = Misc.CompruebaPuedeDispararADummy(pDescPosCursor.pDummyBajoCursor, pBichoManejable, TTipoArma.ARMA_METRALLETA, bComprobarRangoEscenario);
            bool bPuedeDispararAPosicion = Misc.CompruebaPuedeDispararAPosicion(pDescPosCursor.PosMundo, pDescPosCursor.pSector, pBichoManejable, TTipoArma.ARMA_METRALLETA, bComprobarRangoEscenario);
            // A position counts only when neither a bicho nor a dummy is under the cursor.
            // Example: an out-of-range bicho over reachable ground gives bicho false, dummy false
            // and the position ignored, so NPUNTOMIRAGEN.
            if (bPuedeDispararABicho || bPuedeDispararADummy || (pDescPosCursor.pBichoBajoCursor == null && pDescPosCursor.pDummyBajoCursor == null && bPuedeDispararAPosicion))
                nRet = CursorGrafico.Val.PUNTOMIRAGEN;
        }

        return nRet;
    }

    //Llamada poor visor
    //Ejecuta clicks en el mundo y todoooooo (hacer que renderice)
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        // Read before the null test, so the cast runs on every click.
        bool bComprobarRangoEscenario = ((CSubInterfazMochila)Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo()).GetEstadoBatch() == 0;
        if (pInfoPulsacion != null && pBichoSeleccionado != null)
        {
            TOrdenUsuario uOrden = new TOrdenUsuario();
            uOrden.RellenaValoresPorDefecto();
            TDescPosicionCursor pPos = pInfoPulsacion.pDescPosCursor;
            TEvInput.TTipo tClase = pInfoPulsacion.pEvInput.Tipo;
            switch (tClase)
            {
                case TEvInput.TTipo.LEFTCLICK:
                case TEvInput.TTipo.LEFTDOUBLECLICK:
                    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK) uOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                    // Same order and same position rule as GetCursorGrafico, so a left click fires
                    // at what the active graphic marked; when nothing qualifies the default verb
                    // is left.
                    if (pPos.pBichoBajoCursor != null && Misc.CompruebaPuedeDispararABicho(pPos.pBichoBajoCursor, pBichoSeleccionado, TTipoArma.ARMA_METRALLETA, bComprobarRangoEscenario))
                    {
                        uOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_METRALLETA_A_BICHO;
                        uOrden.u.pBicho = pPos.pBichoBajoCursor;
                    }
                    else if (pPos.pDummyBajoCursor != null && Misc.CompruebaPuedeDispararADummy(pPos.pDummyBajoCursor, pBichoSeleccionado, TTipoArma.ARMA_METRALLETA, bComprobarRangoEscenario))
                    {
                        uOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_METRALLETA_A_DUMMY;
                        uOrden.u.pDummy = pPos.pDummyBajoCursor;
                    }
                    else if(pPos.pBichoBajoCursor == null && pPos.pDummyBajoCursor == null 
                        && Misc.CompruebaPuedeDispararAPosicion(pPos.PosMundo, pPos.pSector, pBichoSeleccionado, TTipoArma.ARMA_METRALLETA, bComprobarRangoEscenario))
                    {
                        uOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_METRALLETA_A_POSICION;
                        uOrden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
                        uOrden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
                    }
                    break;

                case TEvInput.TTipo.RIGHTUNCLICK:

                    // Compared by equality, so the watch order needs the modifier state to be
                    // exactly INST_SHIFT; a plain right release sends only the default order.
                    if (pInfoPulsacion.ModifKeyState == TEvInput.TState.INST_SHIFT)
                    {
                        pPos = pInfoPulsacion.pDescPosCursor;
                        if (pPos.pSector != null)
                        {
                            bool bPuedeApostarse = false;
                            // A bicho that is not TPB_CHUSMA needs ally info and a passing
                            // PuedeApostarse; without ally info it cannot take up the watch.
                            if (pBichoSeleccionado.GetTipoBicho() != TipoBicho.TPB_CHUSMA)
                            {
                                TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();
                                if (pInfoAliado != null)
                                {
                                    bPuedeApostarse = PuedeApostarse(pInfoAliado);
                                }
                            }
                            else
                            {
                                //Las chusmas pueden apostarse sin gastar municion
                                bPuedeApostarse = true;
                            }

                            if (bPuedeApostarse)
                            {
                                // Through a window the target sector must be in the scenario of
                                // the bicho's dummy; otherwise it must be in the bicho's own
                                // m_nEscenario. A mismatch leaves no verb.
                                if (pBichoSeleccionado.CompruebaEstaMirandoPorVentana())
                                {
                                    if (pPos.pSector.GetIndiceEscenario() == pBichoSeleccionado.GetDummy().GetEscenario())
                                    {
                                        uOrden.u.Pos.pSector = pPos.pSector;
                                        uOrden.u.Pos.Posicion = pPos.PosMundo;
                                        uOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA;
                                    }
                                }
                                else
                                {
                                    if (pPos.pSector.GetIndiceEscenario() == pBichoSeleccionado.m_nEscenario)
                                    {
                                        uOrden.u.Pos.pSector = pPos.pSector;
                                        uOrden.u.Pos.Posicion = pPos.PosMundo;
                                        uOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA;
                                    }
                                }

                            }
                        }
                    }
                    break;
            }

            // Sent for every click with non-null arguments; MandaOrden forwards it only when a
            // verb other than V_NULO was set.
            MandaOrden(uOrden);

        }
    }

    /// <summary>
    /// Runs on each mouse move: when the cursor would show a target and the ally carries
    /// FL_PREPARADO_PARA_DISPARAR, it sends a fresh V_APUNTA_A_DIRECCION order at the pointer's
    /// world position. Nothing is sent off-target or without ally info.
    /// </summary>
    public override void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton, CBicho pBichoSeleccionado)
    {
        bool bIndicadorActivo = false;
        // A cursor description without a sector never aims, even over a bicho the graphic would
        // mark.
        if (pBichoSeleccionado != null && pInfoRaton != null && pInfoRaton.pDescPosCursor != null && pInfoRaton.pDescPosCursor.pSector != null)
        {
            bIndicadorActivo = GetCursorGrafico(pInfoRaton.pDescPosCursor, pBichoSeleccionado) != CursorGrafico.Val.NPUNTOMIRAGEN;
        }

        //Indicador direccional
        if (bIndicadorActivo)
        {
            TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();
            if (pInfoAliado != null && pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_PREPARADO_PARA_DISPARAR))
            {
                TOrdenUsuario uOrden = new TOrdenUsuario();
                uOrden.RellenaValoresPorDefecto();
                uOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION;
                uOrden.u.Pos.Posicion = pInfoRaton.pDescPosCursor.PosMundo;
                uOrden.u.Pos.pSector = pInfoRaton.pDescPosCursor.pSector;
                MandaOrden(uOrden);
            }
        }
    }

   
    /// <summary>
    /// Returns false only when ally info exists and FL_ESTA_DESENFUNDANDO is set; a bicho with no
    /// ally info yields true.
    /// </summary>
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
    {
        TInfoAliado pInfoAliado = pBichoManejable.GetInfoAliado();
        return pInfoAliado == null || !pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_ESTA_DESENFUNDANDO);//Si tienes el disparo forzado no interrumpe la acción del botón derecho, les deja la opción de seguir apuntando
    }

    /// <summary>
    /// Any nonzero base result while OK releases locals and ends the cursor; reading clears locals
    /// first.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        int nErr = 0;
        if (_pRW.IsReading()) { BorraVars(); }
        nErr = base.Serialise(_pRW);
        if (IsOk() && nErr != 0)
        {
            LiberaVars();
            base.End();
        }
        return nErr;
    }



    private void BorraVars()
    {
    }
    private void LiberaVars()
    {
    }

    /// <summary>
    /// Needs FL_PUEDO_APOSTARME, then checks the weapon in UltimaArmaUsadaGD: it must be carried
    /// and have more than zero rounds. Any weapon outside the four listed cases gives false.
    /// Example: ARMA_RIFLECORTO carried with uNumBalasRifleCorto at 0 gives false.
    /// </summary>
    private bool PuedeApostarse(TInfoAliado pInfoAliado)
    {
        bool bPuedeApostarse = false;
        if (pInfoAliado.FlagsPuedo.IsSet(TInfoAliado.FL_PUEDO_APOSTARME))
        {
            switch (pInfoAliado.UltimaArmaUsadaGD)
            {
                case TTipoArma.ARMA_PISTOLA:
                    bPuedeApostarse = pInfoAliado.FlagsLleva.IsSetFlagNum(TInfoAliado.FL_LLEVA_PISTOLA) && pInfoAliado.uNumBalasPistola > 0;
                    break;

                case TTipoArma.ARMA_RIFLECORTO:
                    bPuedeApostarse = pInfoAliado.FlagsLleva.IsSetFlagNum(TInfoAliado.FL_LLEVA_RIFLECORTO) && pInfoAliado.uNumBalasRifleCorto > 0;
                    break;

                case TTipoArma.ARMA_METRALLETA:
                    bPuedeApostarse = pInfoAliado.FlagsLleva.IsSetFlagNum(TInfoAliado.FL_LLEVA_METRALLETA) && pInfoAliado.uNumBalasMetralleta > 0;
                    break;

                case TTipoArma.ARMA_BAZOOKA:
                    bPuedeApostarse = pInfoAliado.FlagsLleva.IsSetFlagNum(TInfoAliado.FL_LLEVA_BAZOOKA) && pInfoAliado.uNumBalasBazooka > 0;
                    break;
            }

        }
        return bPuedeApostarse;
    }
}
