/*
 * Decides for one controllable unit whether a TPB_COMIDA_PERRO item can be thrown at the cursor
 * point. A left click then becomes a V_LANZARCOMIDAPERRO order aimed at that point.
 * GetCursorGrafico shows COMIDAPERRO only when PuedeLanzarComida succeeds on a sector that is not
 * deep water, submarine or off the map, and shows NCOMIDAPERRO otherwise. EvVisor_ClickEnMundo
 * calls it again to decide the order, so cursor and click never disagree. PuedeLanzarComida checks
 * the contenedor and transitability, then a scenario match and a SHOOT range test, which a
 * non-INACTIVO batch state skips.
 */
using UnityEngine;

/////////////////////////////////////////////////////
public class CCursorComidaPerroSimple : CCursorLogicoSimple
{
    //-----------------------------------------------------------------------------
    public CCursorComidaPerroSimple()   { }
    //-----------------------------------------------------------------------------
    public override int Init()
    {
        // Ending first releases any earlier setup, because End acts only on an initialised object.
        End();

        int nFuncionResult = base.Init();

        return( nFuncionResult );
    }
    //-------------------------------------------------------------------------
    public override void End()
    {
        // No work is done unless IsOk, so End is harmless when repeated.
        if( IsOk() )
        {
            LiberaVars();
            base.End();
        }
    }
    //-----------------------------------------------------------------------------
    public override CursorGrafico.Val GetCursorGrafico( TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable )
    {
        CursorGrafico.Val nCursorAux = CursorGrafico.Val.NCOMIDAPERRO;
                    
        // The sector must exist before any sector method runs. The terrain checks then exclude
        // deep water, submarine terrain and points off the map.
        if( (pDescPosCursor.pSector != null) && (PuedeLanzarComida( pDescPosCursor, pBichoManejable ) ) && (pDescPosCursor.pSector.EsTerrenoAguaProfunda() == false) 
        && (pDescPosCursor.pSector.EsTerrenoSubmarino() == false) && (pDescPosCursor.pSector.EstaFueraDelMapa() == false) )
            nCursorAux = CursorGrafico.Val.COMIDAPERRO; 
        
        return( nCursorAux );
    }
    //-----------------------------------------------------------------------------
    public override void EvVisor_ClickEnMundo( TInfoEventoRaton pInfoPulsacion, CBicho pBichoManejable )
    {
        // Only LEFTCLICK is handled, so other inputs send no order. pInfoPulsacion is dereferenced
        // without a check.
        if( pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTCLICK ) 
        {
            TOrdenUsuario pOrden = new TOrdenUsuario();
            pOrden.RellenaValoresPorDefecto();

            // This re-runs the cursor decision so that the click follows the same rules as the
            // displayed shape.
            switch( GetCursorGrafico( pInfoPulsacion.pDescPosCursor, pBichoManejable ) )
            {
                case CursorGrafico.Val.COMIDAPERRO:
                {
                    // The throw target is the clicked world position and its sector.
                    pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_LANZARCOMIDAPERRO;
                    pOrden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
                    pOrden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
                }
                break;
                // With the inactive shape nothing is filled in, and the default order is still
                // sent.
                case CursorGrafico.Val.NCOMIDAPERRO:
                break;
            }

            MandaOrden( pOrden );
        }
    }
    //-----------------------------------------------------------------------------
    public override bool CompruebaBotonDerechoDesactiva( CBicho pBichoSeleccionado ) 
    { 
        // The result is false while the unit moves, keeping the right button able to stop it, and
        // true otherwise.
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

        // Only base-class state is saved or loaded. This class has no fields of its own.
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
    private bool PuedeLanzarComida( TDescPosicionCursor pPosCursor, CBicho pBichoManejable )
    {
        TDescriptorPosicion DescPosAux = new TDescriptorPosicion();
        DescPosAux.pSector = pPosCursor.pSector;
        DescPosAux.Posicion = pPosCursor.PosMundo;

        bool bSePuedeLanzar = false;

        // Evaluation stops at the first false term, so the contenedor is asked only when a unit is
        // present.
        bSePuedeLanzar = ( (pPosCursor != null) && (pPosCursor.pSector != null) && (pBichoManejable != null) && 
            (pBichoManejable.GetContenedor().CompruebaHayAlgunBichoDeTipo( TipoBicho.TPB_COMIDA_PERRO ) == true) && (pPosCursor.pSector.EsTransitable())
            );

        // The active sub-interface is cast and used directly, so it must be a CSubInterfazMochila
        // at this point.
        bool bModoBatch = ( Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() as CSubInterfazMochila).GetEstadoBatch() != CSubInterfazMochila.TEstadoBatch.INACTIVO;
        
        if( bSePuedeLanzar )
        {
            // Start from false. Only a scenario match followed by batch mode or a passed range
            // test turns it true again.
            bSePuedeLanzar = false;

            TInfoAliado pInfoAliado = pBichoManejable.GetInfoAliado();
            if( pInfoAliado != null )
            {
                // A unit looking through a window can only target the scenario it is watching, and
                // uses the cross-scenario range test.
                if( pInfoAliado.pTransferPorElQueCotilleo != null )
                {
                    if(     pBichoManejable.GetEscenarioAlQueMiroPorVentana() == pPosCursor.pSector.GetIndiceEscenario()   )
                        bSePuedeLanzar = bModoBatch || SHOOT.Aliado_TestLanzaTabacoPosDeOtroEscenario( 
                        pBichoManejable,
                        DescPosAux.Posicion,                                    
                        pPosCursor.pSector.GetIndiceEscenario(),                        
                        AlcancesAliados.GetAlcancePorAliado(
                        IdAliado.GetIdAliadoPorBicho( pBichoManejable ) 
                        ) , 
                        DEFescenografia.ALCANCE_ALIADO_FUERA_DE_ESCENARIO, 
                        1.0f );
                }
                else
                {
                    // Otherwise the target sector must be in the unit's own scenario.
                    if( pBichoManejable.m_nEscenario == pPosCursor.pSector.GetIndiceEscenario() ) 
                        bSePuedeLanzar = bModoBatch || SHOOT.Aliado_TestLanzaTabacoPos( 
                        pBichoManejable, 
                        DescPosAux.Posicion,                                
                        AlcancesAliados.GetAlcancePorAliado(
                        IdAliado.GetIdAliadoPorBicho( pBichoManejable ) 
                    ),
                    DEFescenografia.ALCANCE_ALIADO_FUERA_DE_ESCENARIO, 
                    1.0f );
                }
            }
        }

        return( bSePuedeLanzar );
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
