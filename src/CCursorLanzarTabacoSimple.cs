/// <summary>
/// Decides whether the selected bicho can throw a TPB_TABACO bicho held in its container at the
/// point under the cursor, shows LANZARTABACO or NLANZARTABACO accordingly, and sends a
/// V_LANZARTABACO order at that position on a left click. The click handler recomputes the graphic,
/// so an order is issued exactly when the cursor shows LANZARTABACO. All reach rules live in
/// PuedeLanzarTabaco.
/// </summary>
public class CCursorLanzarTabacoSimple : CCursorLogicoSimple
{
    public CCursorLanzarTabacoSimple() : base()
    {
    }

    public override int Init()
    {
        //Borrar vars
        BorraVars();
        base.Init();
        // Returns 0 when the base left the cursor OK and 1 otherwise, rather than passing on the
        // base's return value.
        if (!IsOk()) return 1;//!OK
        return 0;//OK
    }
    /// <summary>
    /// Acts only while OK, so a second End in a row releases nothing.
    /// </summary>
    public override void End()
    {
        //Liberar vars
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    //Si el bicho dado es sensible a la busqueda del hacha
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoManejable)
    {
        return false;
    }

    //Si el area dada es sensible a la busqueda del hacha
    public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoManejable)
    {
        return false;
    }


    //Obtiene el CursorGrafico apropiado para lo que hay debajo del cursor
    //  Basado en info de CursorLogico y pInfoAliado
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable)
    {
        //Predeterminado
        CursorGrafico.Val nRet = CursorGrafico.Val.NLANZARTABACO;
        // PuedeLanzarTabaco already rejects a null cursor description or sector, which keeps the
        // pSector reads after it from dereferencing null; deep water is then ruled out here.
        if (PuedeLanzarTabaco(pDescPosCursor, pBichoManejable)
            && pDescPosCursor.pSector != null && !pDescPosCursor.pSector.EsTerrenoAguaProfunda()
            )
        {
                nRet = CursorGrafico.Val.LANZARTABACO;
        }
        return nRet;
    }

    //Llamada poor visor
    //Ejecuta clicks en el mundo
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoManejable)
    {
        // Only a single left click acts; a double click sends nothing.
        if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTCLICK)
        {
            TOrdenUsuario uOrden = new TOrdenUsuario();
            uOrden.RellenaValoresPorDefecto();

            // For NLANZARTABACO the default order reaches MandaOrden, which drops it if its verb
            // is V_NULO.
            CursorGrafico.Val cgCG = GetCursorGrafico(pInfoPulsacion.pDescPosCursor, pBichoManejable);

            switch (cgCG)
            {
                case CursorGrafico.Val.LANZARTABACO:
                    uOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_LANZARTABACO;
                    uOrden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
                    uOrden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;

                    break;
                case CursorGrafico.Val.NLANZARTABACO:
                    {
                    }
                    break;
            }

            MandaOrden(uOrden);

        }
    }

   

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
    /// Requires a sector, a selected bicho whose container holds a TPB_TABACO bicho, and a
    /// transitable sector. The target sector's scenario must then match the one seen through a
    /// TPB_VENTANA transfer, or the bicho's own scenario otherwise; this match holds even with
    /// range checks off, when only the SHOOT test is skipped.
    /// </summary>
    private bool PuedeLanzarTabaco(TDescPosicionCursor pPosCursor, CBicho pBichoManejable)
    {
        // Only carries the cursor position into the SHOOT tests.
        TDescriptorPosicion DescPos = new TDescriptorPosicion();
        if (pPosCursor != null)
        {
            DescPos.pSector = pPosCursor.pSector;
            DescPos.Posicion = pPosCursor.PosMundo;
        }

        bool bRet = false;    
        
        bRet =
                pPosCursor != null && pPosCursor.pSector != null
                && pBichoManejable != null
            && pBichoManejable.GetContenedor().CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_TABACO)
                  && pPosCursor.pSector.EsTransitable()
               ;
        // Computed before bRet is used, so the CSubInterfazMochila cast runs on every call.
        bool bComprobarRangoEscenario = ((CSubInterfazMochila)Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo()).GetEstadoBatch() == 0;
        if (bRet)
        {
            bRet = false;
            TInfoAliado pInfoAliado = pBichoManejable.GetInfoAliado();
            // A bicho without ally info can never throw.
            if (pInfoAliado != null)
            {
                if (pInfoAliado.pTransferPorElQueCotilleo != null && pInfoAliado.pTransferPorElQueCotilleo.GetTipoBicho() == TipoBicho.TPB_VENTANA)
                {
                    //Alguien que no esta en tu escenario? (la ventana)

                    if (pBichoManejable.GetEscenarioAlQueMiroPorVentana() == pPosCursor.pSector.GetIndiceEscenario())
                    {
                        // Example: batch state 2 makes bComprobarRangoEscenario false, so the OR
                        // short-circuits to true without calling SHOOT.
                        bRet = !bComprobarRangoEscenario ||  SHOOT.Aliado_TestLanzaTabacoPosDeOtroEscenario(pBichoManejable, DescPos.Posicion, pPosCursor.pSector.GetIndiceEscenario(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)), 0, 1f);
                    }

                }
                else
                {
                    if (pBichoManejable.m_nEscenario == pPosCursor.pSector.GetIndiceEscenario())
                        bRet = !bComprobarRangoEscenario ||  SHOOT.Aliado_TestLanzaTabacoPos(pBichoManejable, DescPos.Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)), 0, 1f);
                }

            }

        }
        return bRet;
    }
    private void BorraVars()
    {
    }
    private void LiberaVars()
    {
    }

}
