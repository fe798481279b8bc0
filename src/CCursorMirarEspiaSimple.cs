//Cursor personalizado para activar la lupa
public class CCursorMirarEspiaSimple : CCursorLogicoSimple
{
    public CCursorMirarEspiaSimple() : base()
    {
    }
    public override int Init()
    {
        //Liberar vars
        End();
        return base.Init();
    }

    /// <summary>
    /// Variables are cleared even when the cursor was not ok, so Init always starts from cleared
    /// state.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            //Liberar vars
            LiberaVars();
            base.End();
        }
        BorraVars();
    }

    //Si el bicho dado es sensible a la busqueda de la pistola
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado) { return false; }


    //Obtiene el CursorGrafico apropiado para lo que hay debajo del cursor
    //  Basado en info de CursorLogico y pInfoAliado
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable)
    {
        return CursorGrafico.Val.ESPIAMIRAR;
    }

    //Llamada poor visor
    //Ejecuta clicks en el mundo y todoooooo (hacer que renderice)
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
                // This graphic is constant, so every left click or double click sends the look
                // order, even when the sector is null.
                if (GetCursorGrafico(pPos,pBichoSeleccionado) == CursorGrafico.Val.ESPIAMIRAR)
                {
                    uOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ORDENA_MIRAR;
                    uOrden.u.Pos.Posicion = pPos.PosMundo;
                    uOrden.u.Pos.pSector = pPos.pSector;
                }
            }

            MandaOrden(uOrden);
        }
    }

    /// <summary>
    /// The ally info is fetched but unused; the right button always cancels this cursor.
    /// </summary>
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
    {
        TInfoAliado pInfoAliado = pBichoManejable.GetInfoAliado();
        return true;
    }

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
}
