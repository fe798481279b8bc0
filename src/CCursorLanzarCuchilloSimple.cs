/// <summary>
/// Chooses the LANZAR_CUCHILLO cursor graphic for what lies under the pointer and turns left clicks
/// into V_LANZA_CUCHILLO orders for the selected bicho. GetCursorGrafico and EvVisor_ClickEnMundo
/// share three private checks, one each for a bicho, a dummy and a bare position. Those checks get
/// reach from the SHOOT tests and the ally's range from AlcancesAliados, but run the tests only
/// while the active CSubInterfazMochila reports batch state 0; otherwise a check passes on its flag
/// and null tests alone. A bicho or dummy outranks the position, and a click never orders a throw
/// at a bare position.
/// </summary>
public class CCursorLanzarCuchilloSimple : CCursorLogicoSimple
{
    
    public CCursorLanzarCuchilloSimple() : base() {}

    /// <summary>
    /// Ends first, so a repeated Init starts from cleared state; End drops the OK flag and
    /// base.Init sets it again.
    /// </summary>
    public override int Init() { End(); return base.Init(); }
    public override void End() { LiberaVars(); BorraVars(); base.End(); }

    //Si el bicho dado es sensible a la busqueda
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado) { return pBicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_ACUCHILLABLE); }


    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable)
    {
        // Stays the result for a null cursor description, a null sector or deep water, even when a
        // reachable bicho is under the cursor.
        CursorGrafico.Val nRet = CursorGrafico.Val.NLANZAR_CUCHILLO;

        // Assumes the active sub-interface is a CSubInterfazMochila, as the cast requires; a
        // nonzero batch state turns off the range tests in all three checks.
        bool bComprobarRangoEscenario = ((CSubInterfazMochila)Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo()).GetEstadoBatch() == 0;

        if (pDescPosCursor != null && pDescPosCursor.pSector != null && !pDescPosCursor.pSector.EsTerrenoAguaProfunda())
        {
            //Dentro de rango?
            bool bPuedeLanzarABicho = CompruebaPuedeLanzarCuchilloABicho(pDescPosCursor.pBichoBajoCursor, pBichoManejable, bComprobarRangoEscenario);
            bool bPuedeLanzarADummy = CompruebaPuedeLanzarCuchilloADummy(pDescPosCursor.pDummyBajoCursor, pBichoManejable, bComprobarRangoEscenario);
            bool bPuedeLanzarAPosicion = CompruebaPuedeLanzarCuchilloAPosicion(pDescPosCursor.PosMundo, pDescPosCursor.pSector, pBichoManejable, bComprobarRangoEscenario);
            // Example: a flagged bicho out of range, no dummy, and reachable ground give bicho
            // false, dummy false, position true, so the result is LANZAR_CUCHILLO rather than the
            // active graphic.
            if (bPuedeLanzarABicho || bPuedeLanzarADummy) nRet = CursorGrafico.Val.LANZAR_CUCHILLO_ACT;
            else if (bPuedeLanzarAPosicion) nRet = CursorGrafico.Val.LANZAR_CUCHILLO;
        }

        return nRet;
    }

    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        if (pInfoPulsacion != null && pBichoSeleccionado != null)
        {
            TOrdenUsuario uOrden = new TOrdenUsuario();
            uOrden.RellenaValoresPorDefecto();
            TDescPosicionCursor pPos = pInfoPulsacion.pDescPosCursor;

            TEvInput.TTipo tClase = pInfoPulsacion.pEvInput.Tipo;
            if (tClase == TEvInput.TTipo.LEFTCLICK || tClase == TEvInput.TTipo.LEFTDOUBLECLICK)
            {
                // A double click sets the order to CORRE mode; the verb and target are chosen
                // below.
                if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK) uOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                bool bComprobarRangoEscenario = ((CSubInterfazMochila)Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo()).GetEstadoBatch() == 0;
                // Bicho is tried before dummy, matching the priority in GetCursorGrafico; with no
                // position branch, a click on open ground leaves the default verb.
                if (pPos.pBichoBajoCursor != null && EsSensibleABicho(pPos.pBichoBajoCursor, pBichoSeleccionado) && CompruebaPuedeLanzarCuchilloABicho(pPos.pBichoBajoCursor, pBichoSeleccionado, bComprobarRangoEscenario))
                {
                    uOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_CUCHILLO_A_BICHO;
                    uOrden.u.pBicho = pPos.pBichoBajoCursor;
                }
                else if(pPos.pDummyBajoCursor != null && CompruebaPuedeLanzarCuchilloADummy(pPos.pDummyBajoCursor, pBichoSeleccionado, bComprobarRangoEscenario))
                {
                    uOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_CUCHILLO_A_DUMMY;
                    uOrden.u.pDummy = pPos.pDummyBajoCursor;
                }
            }

            // Sent for every click with non-null arguments, right clicks and misses included;
            // MandaOrden forwards it only when the verb is not V_NULO.
            MandaOrden(uOrden);

        }
    }

   

    /// <summary>
    /// On reading, locals are cleared before the base restores the OK flag; a result other than
    /// RET_OK or RET_FAIL while OK releases locals and ends the cursor.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        int nErr = 0;
        if (_pRW.IsReading()) { BorraVars(); }
        nErr = base.Serialise(_pRW);
        if (IsOk() && nErr != Base.RET_OK && nErr != Base.RET_FAIL)
        {
            LiberaVars();
            base.End();
        }
        return nErr;
    }

    /// <summary>
    /// Needs a bicho with FL_CUR_ACUCHILLABLE and a selected bicho; with range checks off it
    /// returns true at once. With them on, a selected bicho looking through a window reaches only
    /// targets in the scenario it looks into, via the DeOtroEscenario test; otherwise the ordinary
    /// test is used.
    /// </summary>
    private bool CompruebaPuedeLanzarCuchilloABicho(CBicho pBichoBajoCursor,CBicho pBichoSeleccionado, bool bComprobarRango)
    {
        bool bRet = false;
        if (pBichoBajoCursor != null && pBichoBajoCursor.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_ACUCHILLABLE))
        {
            if (pBichoSeleccionado != null)
            {
                if (bComprobarRango)
                {
                    if (pBichoSeleccionado.CompruebaEstaMirandoPorVentana())
                    {
                        // A target in any other scenario leaves the result false without calling
                        // SHOOT.
                        if (pBichoSeleccionado.GetEscenarioAlQueMiroPorVentana() == pBichoBajoCursor.m_nEscenario)
                        {
                            IdAliado.Val nIDAliado = IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado);
                            bRet = SHOOT.Aliado_TestLanzaCuchilloBichoDeOtroEscenario(pBichoSeleccionado, pBichoBajoCursor, AlcancesAliados.GetAlcancePorAliado(nIDAliado), 0, 1f);
                        }
                    }
                    else
                    {
                        IdAliado.Val nIDAliado = IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado);
                        bRet = SHOOT.Aliado_TestLanzaCuchilloBicho(pBichoSeleccionado, pBichoBajoCursor, AlcancesAliados.GetAlcancePorAliado(nIDAliado), 0, 1f);
                    }
                }
                else bRet = true;
            }
        }
        return bRet;
    }

    /// <summary>
    /// Same rules as the bicho check, but the flag is read from the dummy's bicho and the scenario
    /// comes from the dummy itself.
    /// </summary>
    private bool CompruebaPuedeLanzarCuchilloADummy(CDummy pDummyBajoCursor, CBicho pBichoSeleccionado, bool bComprobarRango)
    {
        bool bRet = false;
        if (pDummyBajoCursor != null && pDummyBajoCursor.GetBicho().GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_ACUCHILLABLE))
        {
            if(pBichoSeleccionado !=null)
            {
                if (bComprobarRango)
                {
                    if (pBichoSeleccionado.CompruebaEstaMirandoPorVentana())
                    {
                        if (pBichoSeleccionado.GetEscenarioAlQueMiroPorVentana() == pDummyBajoCursor.GetEscenario())
                        {
                            IdAliado.Val nIDAliado = IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado);
                            bRet = SHOOT.Aliado_TestLanzaCuchilloDummyDeOtroEscenario(pBichoSeleccionado, pDummyBajoCursor, AlcancesAliados.GetAlcancePorAliado(nIDAliado), 0, 1f);

                        }
                    }
                    else
                    {
                        IdAliado.Val nIDAliado = IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado);
                        bRet = SHOOT.Aliado_TestLanzaCuchilloDummy(pBichoSeleccionado, pDummyBajoCursor, AlcancesAliados.GetAlcancePorAliado(nIDAliado), 0, 1f);
                    }
                }
                else bRet = true;
            }
        }
        return bRet;
    }

    /// <summary>
    /// Needs no flag, only a non-null sector that is not deep water and a selected bicho; in the
    /// window case the range is cast to int and TA_COMANDO is passed.
    /// </summary>
    private bool CompruebaPuedeLanzarCuchilloAPosicion(TVector3 Posicion, TSector pSector, CBicho pBichoSeleccionado, bool bComprobarRango)
    {
        bool bRet = false;
        if (pSector != null && pBichoSeleccionado!=null && !pSector.EsTerrenoAguaProfunda())
        {
            //Que estamos mirando por una ventana?
            if (bComprobarRango)
            {
                if (pBichoSeleccionado.CompruebaEstaMirandoPorVentana())
                {
                    //Alguien que no esta en tu escenario? (la ventana)
                    if (pBichoSeleccionado.GetEscenarioAlQueMiroPorVentana() == pSector.GetIndiceEscenario())
                    {
                        IdAliado.Val nIDAliado = IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado);
                        bRet = SHOOT.Aliado_TestLanzaCuchilloPosDeOtroEscenario(pBichoSeleccionado, Posicion, (int)AlcancesAliados.GetAlcancePorAliado(nIDAliado), TShootAliado.TA_COMANDO, 0, 1f);

                    }

                }
                else
                {
                    IdAliado.Val nIDAliado = IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado);
                    bRet = SHOOT.Aliado_TestLanzaCuchilloPos(pBichoSeleccionado, Posicion, AlcancesAliados.GetAlcancePorAliado(nIDAliado), 0, 1f);
                }
            }
            else bRet = true;
        }
        return bRet;
    }

    /// <summary>
    /// Both are empty; Init, End and Serialise still call them in the clear and release order.
    /// </summary>
    private void BorraVars()
    {
    }
    private void LiberaVars()
    {
    }
}
