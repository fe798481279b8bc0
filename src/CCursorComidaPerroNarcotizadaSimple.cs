/*
 * Decides for one controllable unit whether a TPB_COMIDA_PERRO_NARCOTIZADA item can be thrown at
 * the cursor point, and turns a left click into a V_LANZARCOMIDAPERRO_NARCOTIZADA order.
 * GetCursorGrafico is the single decision point, combining PuedeLanzarComida with terrain checks
 * on the sector. EvVisor_ClickEnMundo calls it again, so the order sent always matches the cursor
 * shape. PuedeLanzarComida requires the item in the unit's contenedor and a transitable sector,
 * then runs a SHOOT range test for the unit's own scenario or for one seen through a window. A
 * non-INACTIVO batch state bypasses the range test.
 */
using UnityEngine;

/////////////////////////////////////////////////////
public class CCursorComidaPerroNarcotizadaSimple : CCursorLogicoSimple
{
    //-----------------------------------------------------------------------------
    public CCursorComidaPerroNarcotizadaSimple()   { }
    //-----------------------------------------------------------------------------
    public override int Init()
    {
        // End acts only when already initialised, so calling Init again first releases the
        // previous setup.
        End();

        // The base result is returned unchanged, so 0 still means success.
        int nFuncionResult = base.Init();

        return( nFuncionResult );
    }
    //-------------------------------------------------------------------------
    public override void End()
    {
        if( IsOk() )
        {
            LiberaVars();
            base.End();
        }
    }
    //-----------------------------------------------------------------------------
    public override CursorGrafico.Val GetCursorGrafico( TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable )
    {
        CursorGrafico.Val nCursorAux = CursorGrafico.Val.NCOMIDAPERRO_NARCO;
                            
        // The null sector check comes first so the later sector calls are reached only with a
        // sector. The throw must pass, and the sector must be neither deep water, submarine nor
        // off the map.
        if( (pDescPosCursor.pSector != null) && (PuedeLanzarComida( pDescPosCursor, pBichoManejable ) ) && (pDescPosCursor.pSector.EsTerrenoAguaProfunda() == false) 
        && (pDescPosCursor.pSector.EsTerrenoSubmarino() == false) && (pDescPosCursor.pSector.EstaFueraDelMapa() == false) )
            nCursorAux = CursorGrafico.Val.COMIDAPERRO_NARCO; 
        
        return( nCursorAux );
    }
    //-----------------------------------------------------------------------------
    public override void EvVisor_ClickEnMundo( TInfoEventoRaton pInfoPulsacion, CBicho pBichoManejable )
    {
        // Only a plain left click is handled. Double clicks and right-button events send nothing.
        // pInfoPulsacion must be non-null because it is read directly.
        if( pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTCLICK ) 
        {
            TOrdenUsuario pOrden = new TOrdenUsuario();
            pOrden.RellenaValoresPorDefecto();

            // Recomputing the cursor keeps the click rule identical to what the player saw.
            switch( GetCursorGrafico( pInfoPulsacion.pDescPosCursor, pBichoManejable ) )
            {
                case CursorGrafico.Val.COMIDAPERRO_NARCO:
                {
                    pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_LANZARCOMIDAPERRO_NARCOTIZADA;
                    pOrden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
                    pOrden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
                }
                break;
                // For the inactive shape the default-filled order is still sent below.
                case CursorGrafico.Val.NCOMIDAPERRO_NARCO:
                break;
            }

            MandaOrden( pOrden );
        }
    }
    //-----------------------------------------------------------------------------
    public override bool CompruebaBotonDerechoDesactiva( CBicho pBichoSeleccionado ) 
    { 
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
        // Only Posicion from this descriptor is passed on to the range tests.
        TDescriptorPosicion DescPosAux = new TDescriptorPosicion();
        DescPosAux.pSector = pPosCursor.pSector;
        DescPosAux.Posicion = pPosCursor.PosMundo;

        bool bSePuedeLanzar = false;

        // Short-circuit order matters: the contenedor is queried only for a non-null unit, and
        // transitability is checked only once an item is present.
        bSePuedeLanzar = ( (pPosCursor != null) && (pPosCursor.pSector != null) && (pBichoManejable != null) && 
            (pBichoManejable.GetContenedor().CompruebaHayAlgunBichoDeTipo( TipoBicho.TPB_COMIDA_PERRO_NARCOTIZADA )) && (pPosCursor.pSector.EsTransitable())
            );

        // The active sub-interface must be a CSubInterfazMochila here, because the cast result is
        // used directly. Any batch state other than INACTIVO later bypasses the range test.
        bool bModoBatch = ( Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() as CSubInterfazMochila).GetEstadoBatch() != CSubInterfazMochila.TEstadoBatch.INACTIVO;
        
        if( bSePuedeLanzar )
        {
            // Reset so the result becomes true only through a scenario match below. Missing ally
            // info leaves it false.
            bSePuedeLanzar = false;

            TInfoAliado pInfoAliado = pBichoManejable.GetInfoAliado();
            if( pInfoAliado != null )
            {
                // With pTransferPorElQueCotilleo set, the unit throws into the scenario it sees
                // through a window. The target sector must belong to that scenario, and the
                // cross-scenario test gets the target scenario index.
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
                    // Otherwise the target must be in the unit's own scenario m_nEscenario, and
                    // the single-scenario range test applies.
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

        // True only if every stage passed: present item, transitable sector, matching scenario,
        // and either batch mode or a passed range test.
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
