/*
 * Handles picking up a vehicle for one selected unit. A target qualifies only if its special info
 * is a TInfoVehiculo that EsCogible and has type TV_ZODIAC. GetCursorGrafico shows COGERZODIAK
 * over such a target and NCOGERZODIAK anywhere else. A left click on one sends V_COGE_BICHO, and
 * any other left click on a sector sends V_VETE_A_PUNTO. The class has no state of its own, so
 * saving only covers the base.
 */
using UnityEngine;

/////////////////////////////////////////////////////
public class CCursorCogerZodiakSimple : CCursorLogicoSimple
{
    //-----------------------------------------------------------------------------
    public CCursorCogerZodiakSimple()   { }
    //-----------------------------------------------------------------------------
    public override int Init()
    {
        BorraVars();

        // The base result is ignored. Readiness is judged by IsOk alone: 1 means not ready, 0
        // means ready.
        base.Init();

        if( IsOk() == false )
            return( 1 );

        return( 0 );
    }
    //-------------------------------------------------------------------------
    public override void End()
    {
        // End does nothing unless the object is initialised, so repeated calls are harmless.
        if( IsOk() )
        {
            LiberaVars();
            base.End();
        }
    }
    //-----------------------------------------------------------------------------
    public override bool EsSensibleABicho( CBicho pBicho, CBicho pBichoSeleccionado )
    { 
        bool bEsSensible = false;

        // A bicho with no special info gives null here and is not sensitive.
        TInfoVehiculo pInfoVehiculo = (TInfoVehiculo) pBicho.GetInfoEspecial();
        if( (pInfoVehiculo != null) && (pInfoVehiculo.EsCogible()) && (pInfoVehiculo.GetTipoVehiculo() == TTipoVehiculo.TV_ZODIAC )    )
            bEsSensible = true;
        return( bEsSensible );
    }
    //-----------------------------------------------------------------------------
    public override CursorGrafico.Val GetCursorGrafico( TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado )
    {
        // pDescPosCursor is read without a null check, so callers must always pass a cursor
        // description.
        CursorGrafico.Val nCursorAux = CursorGrafico.Val.NCOGERZODIAK;

        if( (pDescPosCursor.pBichoBajoCursor != null) && EsSensibleABicho( pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado ) )
            nCursorAux = CursorGrafico.Val.COGERZODIAK; 
                
        return( nCursorAux );
    }
    //-----------------------------------------------------------------------------
    public override void EvVisor_ClickEnMundo( TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado )
    {
        // The order is created before the null checks but is sent only when both arguments are
        // present.
        TOrdenUsuario pOrden = new TOrdenUsuario();    

        if( (pInfoPulsacion != null) && (pBichoSeleccionado != null) )
        {
            TDescPosicionCursor pPos = pInfoPulsacion.pDescPosCursor;

            pOrden.RellenaValoresPorDefecto();

            switch( pInfoPulsacion.pEvInput.Tipo )
            {
                case TEvInput.TTipo.RIGHTUNCLICK:
                {
                    // Releasing the right button sends V_DEJA_DE_IR only while FL_EN_MOVIMIENTO is
                    // set. Otherwise the default order goes out.
                    if( pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet( TInfoAliado.FL_EN_MOVIMIENTO ) )
                        pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
                }
                break;

                case TEvInput.TTipo.LEFTCLICK:
                case TEvInput.TTipo.LEFTDOUBLECLICK:
                {
                    // A double click sets CORRE for both the pick-up order and the move order.
                    if( pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK )
                        pOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;

                    // A sensitive zodiac takes priority. If the click misses one, the unit walks
                    // to the clicked point, provided a sector was hit.
                    if( (pPos.pBichoBajoCursor != null) && EsSensibleABicho( pPos.pBichoBajoCursor, pBichoSeleccionado )  )
                    {
                        pOrden.u.pBicho = pPos.pBichoBajoCursor;
                        pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_COGE_BICHO;
                    }
                    else if( pInfoPulsacion.pDescPosCursor.pSector != null )
                    {
                        pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;

                        pOrden.u.Pos.Posicion = pPos.PosMundo;
                        pOrden.u.Pos.pSector = pPos.pSector;
                    }
                    
                }
                break;

            } //switch( pInfoPulsacion.pEvInput.Tipo )
            
            // Unhandled input types and left clicks with no sector still send the default-filled
            // order.
            MandaOrden( pOrden );
        }
    }
    //-----------------------------------------------------------------------------
    public override bool CompruebaBotonDerechoDesactiva( CBicho pBichoSeleccionado ) 
    { 
        // While the unit is moving this returns false, so the right button stays live and can stop
        // it.
        bool bActiva = true;
        TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();

        if( pInfoAliado != null )
        {
            if( pInfoAliado.FlagsGenerales.IsSet( TInfoAliado.FL_EN_MOVIMIENTO )  )
                bActiva = false;     //no desactives el boton derecho
        }

        return( bActiva );
    }
    //-----------------------------------------------------------------------------
    public override int Serialise( ISavRW _pRW )     //SAV_ES 
    {
        int nFuncionResult = 0;

        if( _pRW.IsReading() )
            BorraVars();

        // Only base-class state is written or read. This class adds nothing to the save data.
        nFuncionResult = base.Serialise( _pRW );
        if( IsOk() && (nFuncionResult == 0) )
        {
            if( nFuncionResult != 0 )
            {
                LiberaVars();
                base.End();
            }
        }

        return( nFuncionResult );
    }
    //-----------------------------------------------------------------------------
    private void BorraVars()
    {
        
    }
    //-----------------------------------------------------------------------------
    private void LiberaVars()
    {
    }

}
