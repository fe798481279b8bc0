//Cursor para marcar un TGT en el entorno (tridente)
//Aparentemnte usa un sistema antiguo y poco claro, lo ideal sería el usado en el cursor de lanzar tabaco o el cuchillo (que usa mucho más CCursorLogicoSimple).
public class CCursorMarcarTargetSimple : CCursorLogicoSimple
{

    public CCursorMarcarTargetSimple() : base()
    {
    }
   
    public override int Init()
    {
        //Borrar vars
        BorraVars();
        base.Init();
        if (!IsOk()) return 1;//!OK
        return 0;//OK
    }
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
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
    {
        return false;
    }

    //Si el area dada es sensible a la busqueda del hacha
    public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
    {
        return false;
    }


    //Obtiene el CursorGrafico apropiado para lo que hay debajo del cursor
    //  Basado en info de CursorLogico y pInfoAliado
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
        //Predeterminado
        CursorGrafico.Val nRet = CursorGrafico.Val.PTOMIRA;

        return nRet;
    }


    //Llamada poor visor
    //Ejecuta clicks en el mundo
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        if (pInfoPulsacion != null && pBichoSeleccionado != null)
        {
            TOrdenUsuario uOrden = new TOrdenUsuario();
            uOrden.RellenaValoresPorDefecto();
            TDescPosicionCursor pPos = pInfoPulsacion.pDescPosCursor;

            switch (pInfoPulsacion.pEvInput.Tipo)
            {
                // Releasing the right button orders the soldier to keep watch from where it
                // stands, with no position.
                case TEvInput.TTipo.RIGHTUNCLICK:
                    {
                        uOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_COMO_ESTES;
                        break;
                    }
                case TEvInput.TTipo.LEFTCLICK:
                case TEvInput.TTipo.LEFTDOUBLECLICK:
                    {
                        // A left click without a sector leaves the verb at INVALIDO, so no order
                        // is sent.
                        if (pPos.pSector != null)
                        {
                            uOrden.u.Pos.pSector = pPos.pSector;
                            uOrden.u.Pos.Posicion = pPos.PosMundo;
                            uOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA;
                        }

                        break;
                    }

            }
            MandaOrden(uOrden);

        }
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
