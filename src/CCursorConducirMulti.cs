/*
 * Handles moving several selected units at once, walking or driving each one depending on where it
 * is. GetCursorGrafico shows m_nCursor only when every unit is inside a habitaculo whose flags
 * lack bit 1u, and FLECHA otherwise. EvVisor_ClickEnMundo walks the same list and builds a verb
 * per unit: walk or drive to the clicked point, or stop on right-button release. It forwards each
 * valid order through CSubInterfazMultiple when
 * Misc.AliadoPuedeRecibirOrdenesEstandoEnMultiseleccion allows it. Both methods share
 * m_CBicho_Iter, setting it at the start and ending it afterwards, so they must not run nested.
 */
using UnityEngine;

/////////////////////////////////////////////////////
public class CCursorConducirMulti : CCursorLogicoMulti
{
    private CursorGrafico.Val m_nCursor;
    private TOrdenUsuario.Verbo.Val m_VerboObjeto;         
    private TOrdenUsuario.Verbo.Val m_VerboBotonDcho;
    /// <summary>
    /// Bicho and area sensitivity test these bits with IsAnySet.
    /// </summary>
    private uint m_FlagsSensibilidad;
    /// <summary>
    /// Returned as is by CompruebaBotonDerechoDesactiva. It is fixed by Init or a save load.
    /// </summary>
    private bool m_bBotonDerechoDesactiva;

    /// <summary>
    /// This iterator is shared between GetCursorGrafico and EvVisor_ClickEnMundo. Each one resets
    /// it with Set and releases it with End.
    /// </summary>
    private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();
    //-----------------------------------------------------------------------------
    public CCursorConducirMulti()   { }
    //-----------------------------------------------------------------------------
    public int Init( CursorGrafico.Val _Cursor, TOrdenUsuario.Verbo.Val _VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO, TOrdenUsuario.Verbo.Val _VerboBotonDcho = TOrdenUsuario.Verbo.Val.V_NULO, uint _FlagsSensibilidad = 0u, bool _bBotonDerechoDesactiva = false )
    {
        // BorraVars resets every field except m_FlagsSensibilidad. That field gets its value only
        // in the successful-init branch below.
        BorraVars();
        if( base.Init() == 0 )
        {
            m_nCursor = _Cursor;
            m_VerboObjeto = _VerboObjeto;
            m_VerboBotonDcho = _VerboBotonDcho;
            m_FlagsSensibilidad = _FlagsSensibilidad;
            m_bBotonDerechoDesactiva = _bBotonDerechoDesactiva;
        }
        
        if( IsOk() == false )
            return( 1 );

        return( 0 );
    }
    //-------------------------------------------------------------------------
    public override void End()
    {
        // Unlike the single-selection cursors, End runs unconditionally, even before Init.
        LiberaVars();                           
        base.End();
    }
    //-----------------------------------------------------------------------------
    public override CursorGrafico.Val GetCursorGrafico( TDescPosicionCursor pDescPosCursor, CLinkedListPtr<CBicho> pListaBichosManejables )
    {
        // This is the fallback shape whenever any unit fails the test below.
        CursorGrafico.Val nCursorAux = CursorGrafico.Val.FLECHA;

        bool bOk = true;

        m_CBicho_Iter.Set( pListaBichosManejables );
        // The loop stops once one unit fails. An empty list never enters it, so bOk stays true and
        // m_nCursor is returned.
        while( (m_CBicho_Iter.IsAtEnd == false) & bOk )
        {
            CBicho pBicho = ((CBicho)m_CBicho_Iter).GetBichoHabitaculoEnElQueEsta();
            if( pBicho != null )
            {
                CHabitaculo pHabitaculo = pBicho.GetHabitaculo();
                // A habitaculo with bit 1u set in its flags disqualifies the whole selection.
                if( (pHabitaculo == null) || (pHabitaculo.GetnFlags() & 1u) != 0 )
                    bOk = false;
            }

            // A unit on foot also fails. For example, two units in a vehicle plus one on foot give
            // FLECHA.
            if( (pBicho == null) || (pBicho.GetHabitaculo() == null) )
                bOk = false;

            m_CBicho_Iter++;
        }
        m_CBicho_Iter.End();

        if( bOk )
            nCursorAux = m_nCursor;  

        return( nCursorAux );
    }
    //-----------------------------------------------------------------------------
    public override bool EsSensibleABicho( CBicho pBicho, CLinkedListPtr<CBicho> pListaBichosManejables  )
    { 
        bool bEsSensible = false;

        // A null bicho is never sensitive. Otherwise it needs at least one cursor flag in common
        // with m_FlagsSensibilidad.
        if( (pBicho != null) && (pBicho.GetFlagsCursor().IsAnySet( m_FlagsSensibilidad ) ) )
            bEsSensible = true;

        return( bEsSensible );
    }
    //-----------------------------------------------------------------------------
    public override bool EsSensibleAArea( CArea pAreaBajoCursor, CLinkedListPtr<CBicho> pListaBichosManejables  )
    {
        bool bEsSensible = false;

        // Areas follow the same rule as bichos, using the area's own cursor flags.
        if( (pAreaBajoCursor != null) && (pAreaBajoCursor.GetFlagsCursor().IsAnySet( m_FlagsSensibilidad ) ) )
            bEsSensible = true; 

        return( bEsSensible );
    }
    //-----------------------------------------------------------------------------
    public override bool CompruebaBotonDerechoDesactiva()
    {
        return( m_bBotonDerechoDesactiva );
    }
    //-----------------------------------------------------------------------------
    public override void EvVisor_ClickEnMundo( TInfoEventoRaton pInfoPulsacion, CLinkedListPtr<CBicho> pListaBichosManejables )
    {
        // One order object is reused for every unit. Each iteration overwrites its verb and
        // position before deciding whether to send it.
        bool bOrdenValida = false;

        TOrdenUsuario pOrden = new TOrdenUsuario();
        pOrden.RellenaValoresPorDefecto();
        
        if( (pInfoPulsacion != null) && (pListaBichosManejables != null ) )
        { 
            m_CBicho_Iter.Set( pListaBichosManejables );

        	// Fetched once for the whole loop, because every accepted order goes through this
        	// sub-interface.
        	CSubInterfazMultiple pSubInterfazMultipleActiva = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple();

	        // Comprobar si está controlando vehículo
	        // pasarle la orden de conducir
            while( m_CBicho_Iter.IsAtEnd == false )
            {
                CBicho pBicho = ((CBicho)m_CBicho_Iter);
                // Resetting per unit keeps one unit's valid order from causing a send for the next
                // unit.
                bOrdenValida = false;
                switch( pInfoPulsacion.pEvInput.Tipo )
                {
                    case TEvInput.TTipo.LEFTCLICK:
                    case TEvInput.TTipo.LEFTDOUBLECLICK:
                    {
                        // Once set by a double click, CORRE applies to every unit in the list.
                        if( pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK )
                            pOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;

                        // Without a clicked sector no unit gets a left-click order.
                        if( (pInfoPulsacion.pDescPosCursor != null) && (pInfoPulsacion.pDescPosCursor.pSector != null) )
                        {
	                        // On foot he walks; in a vehicle he drives. Inside a cabin that is not
	                        // a vehicle he gets no order.
	                        if( pBicho.GetBichoHabitaculoEnElQueEsta() == null )
	                        {
	                            pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
	                            pOrden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
	                            pOrden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
	                            bOrdenValida = true;							
	                        }
	                        else if( pBicho.GetBichoHabitaculoEnElQueEsta().GetTipoBicho() == TipoBicho.TPB_VEHICULO )
	                        {
	                            pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_CONDUCE_A_PUNTO;
	                            pOrden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
	                            pOrden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
	                            bOrdenValida = true;	
	                        }
                    	}
                    }
                    break;
                    case TEvInput.TTipo.RIGHTUNCLICK:
                    {
                        // On right release, a unit on foot gets V_DEJA_DE_IR. Any unit inside a
                        // habitaculo gets V_DEJA_DE_CONDUCIR, including one that is not in a
                        // vehicle.
                        if( pBicho.GetBichoHabitaculoEnElQueEsta() == null )
                        {
                            pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
                            bOrdenValida = true;
                        }
                        else
                        {
                            pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_CONDUCIR;
                            bOrdenValida = true;
                        }
                    }
                    break;
                }

                // Both a built verb and the multiselection check are needed. Units that fail are
                // skipped silently and the loop continues.
                if( bOrdenValida && Misc.AliadoPuedeRecibirOrdenesEstandoEnMultiseleccion( pBicho ) )
                    pSubInterfazMultipleActiva.MandaOrdenABichoSeleccionado( pOrden, pBicho );                                            

                // The iterator advances for every unit, whether or not an order was sent.
                m_CBicho_Iter++;
            }
            m_CBicho_Iter.End();
        }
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
            // Fields are saved in the order byte, short, short, uint, bool. Changing this sequence
            // or the widths breaks existing saves.
            m_nCursor = (CursorGrafico.Val) _pRW.savType( (byte) m_nCursor );
            m_VerboObjeto = (TOrdenUsuario.Verbo.Val) _pRW.savType( (short) m_VerboObjeto );
            m_VerboBotonDcho = (TOrdenUsuario.Verbo.Val) _pRW.savType( (short) m_VerboBotonDcho );
            m_FlagsSensibilidad = _pRW.savType( m_FlagsSensibilidad );
            m_bBotonDerechoDesactiva = _pRW.savType( m_bBotonDerechoDesactiva );
        }

        return( nFuncionResult );
    }
    //-----------------------------------------------------------------------------
    public override void BorraVars()
    {
        // These reset values also remain if the base read in Serialise fails.
        m_nCursor = CursorGrafico.Val.DEFECTO;
        m_VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO;
        m_VerboBotonDcho = TOrdenUsuario.Verbo.Val.V_NULO;
        m_bBotonDerechoDesactiva = false;
    }
    //-----------------------------------------------------------------------------
    public override void LiberaVars()
    {
    }
}
