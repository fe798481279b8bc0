/*
 * Picks the cursor shape and the click order for one selected unit using a pick-up style action.
 * EsSensibleABicho is the shared test. GetCursorGrafico uses it to choose between m_nCursor and
 * m_nCursorActivo, and EvVisor_ClickEnMundo uses it to choose a target before
 * SeleccionaVerboCogerConBichoBajoCursor picks the verb. When the selected unit has a
 * pAlemanAlQueTransporto, both paths replace the normal test with the
 * FL_CCOGIBLE_ESTO_LO_COGE_EL_ALEMAN_TRASPORTADO flag and a deep-water sector check, each gated on
 * EstaMuerto. Init must run first to set the four fields, which Serialise then writes and reads
 * back in a fixed order.
 */
using UnityEngine;
/////////////////////////////////////////////////////
public class CCursorCogerSimple : CCursorLogicoSimple
{
    /// <summary>
    /// These bits are OR-ed into a local mask in EvVisor_ClickEnMundo. A mask still equal to zero
    /// means no target qualified, and only then can m_VerboDefecto apply.
    /// </summary>
    private const uint FL_NADA_DEBAJO = 0u;
    private const uint FL_BICHO_SENSIBLE_DEBAJO = 1u;           //has hecho focus en un bicho
    private const uint FL_ZONA_SENSIBLE_DEBAJO = 2u;             //has hecho focus en un area                                 
    
    /// <summary>
    /// Shown when nothing sensitive is under the cursor. m_nCursorActivo is shown when something
    /// is.
    /// </summary>
    private CursorGrafico.Val m_nCursor;
    private CursorGrafico.Val m_nCursorActivo;
    private TOrdenUsuario.Verbo.Val m_VerboDefecto;         //por ejemplo "ve alli"
    /// <summary>
    /// Set by Init and saved by Serialise together with the other three fields.
    /// </summary>
    private TOrdenUsuario.Verbo.Val m_VerboObjeto;          //por ejemplo "cojelo"
    
    public CCursorCogerSimple()   { }
    //-----------------------------------------------------------------------------
    public virtual int Init( CursorGrafico.Val _Cursor, CursorGrafico.Val _CursorActivo, TOrdenUsuario.Verbo.Val _VerboDefecto = TOrdenUsuario.Verbo.Val.V_NULO, TOrdenUsuario.Verbo.Val _VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO )
    {
        // Resetting first means a failed base.Init leaves DEFECTO and V_NULO in place rather than
        // values from an earlier setup.
        BorraVars();

        int nFuncionResult = base.Init();

        // The parameters are copied only after base initialisation succeeds. The method's own
        // result comes from IsOk: 1 means not ready, 0 means ready.
        if( nFuncionResult == 0 )
        {
            m_nCursor = _Cursor;
            m_nCursorActivo = _CursorActivo;
            m_VerboDefecto = _VerboDefecto;
            m_VerboObjeto = _VerboObjeto;
        }

        if( IsOk() == false )
            return( 1 );

        return( 0 );
    }
    //-------------------------------------------------------------------------
    public override void End()
    {
        // End does nothing unless the object is initialised, so calling it twice or before Init
        // has no effect here.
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

        // FlagsPuedeCoger says what the selected unit may take, and FlagsCogible says how the
        // target may be taken. pBichoSeleccionado must be non-null and have ally info, because
        // both are read without a check.
        CFlags FlagsPuedeCoger = pBichoSeleccionado.GetInfoAliado().FlagsPuedeCoger;
        CFlags FlagsCogible = pBicho.GetFlagsCogible();
        uint FlagsCogibleVal = FlagsCogible.GetVal();    

        // Transportable targets bypass every other rule. They are sensitive only when the selected
        // unit has a remolque that carries nothing, even if a pAlemanAlQueTransporto is set.
        if( FlagsCogible.IsSet( CBicho.TFlagsCoger.FC_TRANSPORTABLE ) )
        {
            if( (pBichoSeleccionado.GetRemolque() != null) && (pBichoSeleccionado.GetRemolque().LlevaAlgunBicho() == false) )
                bEsSensible = true;
        }
        else if( pBichoSeleccionado.GetInfoAliado().pAlemanAlQueTransporto == null )    
        {
            // At least one bit must be shared by the two masks. For example, a unit allowed bits 1
            // and 4 facing a target flagged 4 passes this test.
            if( FlagsPuedeCoger.IsAnySet( FlagsCogibleVal ) )
            {
                // A mochila counts only for its owner: the selected unit's IdAliado must equal
                // AliadoPropietario.
                if( pBicho.GetTipoBicho() == TipoBicho.TPB_MOCHILA )
                {
                    TInfoMochila pMochila = (TInfoMochila)pBicho.GetInfoEspecial();
                    if( IdAliado.GetIdAliadoPorBicho( pBichoSeleccionado ) == pMochila.AliadoPropietario )
                        bEsSensible = true;
                }
                else if( pBicho.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE )
                {
                    TInfoEscala pInfoEscala = (TInfoEscala)pBicho.GetInfoEspecial();
                    // An escala deployed from a window counts only for a unit looking out of that
                    // same window. An escala that is not deployed from a window counts for any
                    // unit that passed the flag test.
                    if( pInfoEscala.EstaDesplegadaDesdeVentana() )
                    {
                        if( pBichoSeleccionado.GetBichoVentanaAsomado() == pInfoEscala.GetVentanaDesdeLaCualEstaDesplegada() )
                            bEsSensible = true;
                    }
                    else
                    {
                        bEsSensible = true;   
                    }
                }
                else
                {
                    //en otro caso, ya nos sirve
                    if( (pBicho.GetTipoBando() != TipoBando.TBA_INDEFINIDO) && (pBicho.GetpDescPos().pSector.EsTerrenoAguaProfunda() == false) )
                        bEsSensible = true;
                }
            }
        }
        else
        {
            // While something is carried, the cogible masks are ignored. Only this usable flag
            // makes a non-transportable target sensitive.
            if( pBicho.GetFlagsUsable().IsSet( DEFtipos.FL_CCOGIBLE_ESTO_LO_COGE_EL_ALEMAN_TRASPORTADO  ))
                bEsSensible = true;
        }

        return( bEsSensible );
    }
    //-----------------------------------------------------------------------------
    public override bool EsSensibleAArea( CArea pAreaBajoCursor, CBicho pBichoSeleccionado  ) { return( false );} //las areas son estáticas y las trata el visor
    //-----------------------------------------------------------------------------
    public override CursorGrafico.Val GetCursorGrafico( TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado )
    {
        // This is the inactive cursor, which is also returned unchanged when pDescPosCursor is
        // null.
        CursorGrafico.Val nCursorAux = m_nCursor;

        if( pDescPosCursor != null )
        {
            if( pBichoSeleccionado.GetInfoAliado().pAlemanAlQueTransporto == null )
            {
                // The bicho test runs before the area test. EsSensibleAArea always returns false
                // in this class, so only a bicho can switch to m_nCursorActivo.
                if( (pDescPosCursor.pBichoBajoCursor != null) && EsSensibleABicho( pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado ) )
                    nCursorAux = m_nCursorActivo; 
                else if( (pDescPosCursor.pAreaBajoCursor != null) && EsSensibleAArea( pDescPosCursor.pAreaBajoCursor, pBichoSeleccionado ) )
                    nCursorAux = m_nCursorActivo; 
            }
            else
            {
                // While carrying, the active shape is DESCOGER rather than m_nCursorActivo. It
                // appears only when the carried unit EstaMuerto, so a living one keeps the default
                // cursor.
                if( (pDescPosCursor.pBichoBajoCursor != null) && (pDescPosCursor.pBichoBajoCursor.GetFlagsUsable().IsSet( DEFtipos.FL_CCOGIBLE_ESTO_LO_COGE_EL_ALEMAN_TRASPORTADO )) && (pBichoSeleccionado.GetInfoAliado().pAlemanAlQueTransporto.EstaMuerto()) )
                    nCursorAux = CursorGrafico.Val.DESCOGER; 
                else if( (pDescPosCursor.pSector != null) && ( pDescPosCursor.pSector.EsTerrenoAguaProfunda() ) && (pBichoSeleccionado.GetInfoAliado().pAlemanAlQueTransporto.EstaMuerto()) )
                    nCursorAux = CursorGrafico.Val.DESCOGER; 
            }
        }
            
        return( nCursorAux );
    }
    //-----------------------------------------------------------------------------
    public override void EvVisor_ClickEnMundo( TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado )
    {
        // If either argument is null, no order is sent at all.
        if( (pInfoPulsacion != null) && (pBichoSeleccionado != null) )
        {
        	// The order starts from its defaults and is sent even when no case below sets a verb.
        	TOrdenUsuario pOrden = new TOrdenUsuario();

            pOrden.RellenaValoresPorDefecto();

            switch( pInfoPulsacion.pEvInput.Tipo )
            {
                // Releasing the right button stops the unit only if FL_EN_MOVIMIENTO is set.
                // Otherwise the default order goes out.
                case TEvInput.TTipo.RIGHTUNCLICK:
                {
                    if( pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet( TInfoAliado.FL_EN_MOVIMIENTO ) )
                        pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
                }
                break;

                case TEvInput.TTipo.LEFTCLICK:
                case TEvInput.TTipo.LEFTDOUBLECLICK:
                {
                    // A double click only switches the mode to CORRE. The verb is chosen exactly
                    // as for a single click.
                    if( pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK )
                        pOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                    
                    uint nFlagsAux = FL_NADA_DEBAJO;
                    // pPos is read without a null check, so a left click needs a cursor
                    // description.
                    TDescPosicionCursor pPos = pInfoPulsacion.pDescPosCursor;  
                                       
                    if( pBichoSeleccionado.GetInfoAliado().pAlemanAlQueTransporto == null )
                    {
                        // This is the same test GetCursorGrafico uses, so the active cursor shape
                        // predicts that a click will target this bicho.
                        if( (pPos.pBichoBajoCursor != null) && EsSensibleABicho( pPos.pBichoBajoCursor, pBichoSeleccionado ) )
                        {
                            nFlagsAux |= FL_BICHO_SENSIBLE_DEBAJO;
                            pOrden.u.pBicho = pPos.pBichoBajoCursor;
                            pOrden.m_Verbo = SeleccionaVerboCogerConBichoBajoCursor( pPos.pBichoBajoCursor , pBichoSeleccionado );
                        }
                    }
                    else
                    {
                        // Carrying a German: an item flagged for him gets the V_TIRA_MUERTO order
                        // only when he is dead, matching when the cursor turns active for this.
                        if( (pPos.pBichoBajoCursor != null) && (pPos.pBichoBajoCursor.GetFlagsUsable().IsSet( DEFtipos.FL_CCOGIBLE_ESTO_LO_COGE_EL_ALEMAN_TRASPORTADO )) && (pBichoSeleccionado.GetInfoAliado().pAlemanAlQueTransporto.EstaMuerto()) )
                        {
                            // Setting this bit keeps the default-verb fallback below from
                            // overwriting V_TIRA_MUERTO.
                            nFlagsAux |= FL_BICHO_SENSIBLE_DEBAJO;
                            pOrden.u.pBicho = pPos.pBichoBajoCursor;
                            pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO;
                        }
                        else if( (pPos.pSector != null) && (pPos.pSector.EsTerrenoAguaProfunda()) && (pBichoSeleccionado.GetInfoAliado().pAlemanAlQueTransporto.EstaMuerto()) )
                        {
                            // The same bit is set even though the target is a position. Here its
                            // only role is to block the default-verb fallback.
                            nFlagsAux |= FL_BICHO_SENSIBLE_DEBAJO;
                            pOrden.u.Pos.Posicion = pPos.PosMundo;
                            pOrden.u.Pos.pSector = pPos.pSector;
                            pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO_A_POS;
                        }
                    }
                    
                    //CASO GENERAL
                    if( (nFlagsAux == FL_NADA_DEBAJO) && (m_VerboDefecto != TOrdenUsuario.Verbo.Val.V_NULO) && (pPos.pSector != null) )
                    {
                        // This is the fallback: nothing qualified, a default verb was given to
                        // Init, and the click hit a sector. The order sends m_VerboDefecto to the
                        // clicked world point.
                        pOrden.u.Pos.Posicion = pPos.PosMundo;
                        pOrden.u.Pos.pSector = pPos.pSector;
                        pOrden.m_Verbo = m_VerboDefecto;
                    }
                }
                break;

            } //switch( pInfoPulsacion.pEvInput.Tipo )

            
            // Input types other than the three handled above still send the default-filled order.
            MandaOrden( pOrden );
        }
    }
    //-----------------------------------------------------------------------------
    public override bool CompruebaBotonDerechoDesactiva( CBicho pBichoSeleccionado ) 
    { 
        // The result is false while the unit is moving, which keeps the right button live so that
        // releasing it can stop the unit. It is true otherwise, including when there is no ally
        // info.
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

        // Clearing before reading means that if the base read fails, these fields keep their
        // defaults instead of old values.
        if( _pRW.IsReading() )
            BorraVars();

        nFuncionResult = base.Serialise( _pRW );
        if( IsOk() && (nFuncionResult == 0) )
        {
            // The order and widths (byte, byte, short, short) define the saved layout, so changing
            // either makes existing saves unreadable. Cursor values must fit in a byte.
            m_nCursor = (CursorGrafico.Val)_pRW.savType( (byte) m_nCursor );
            m_nCursorActivo = (CursorGrafico.Val)_pRW.savType( (byte) m_nCursorActivo );
            m_VerboDefecto = (TOrdenUsuario.Verbo.Val) _pRW.savType( (short) m_VerboDefecto );
            m_VerboObjeto = (TOrdenUsuario.Verbo.Val) _pRW.savType( (short) m_VerboObjeto );
        }

        return( nFuncionResult );
    }
    //-----------------------------------------------------------------------------
    private void BorraVars()
    {
        // These are also the values left after a failed Serialise read.
        m_nCursor = CursorGrafico.Val.DEFECTO;
        m_nCursorActivo = CursorGrafico.Val.DEFECTO; 
        m_VerboDefecto = TOrdenUsuario.Verbo.Val.V_NULO;
        m_VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO;         
    }
    //-----------------------------------------------------------------------------
    private void LiberaVars()
    {
    }
    //-----------------------------------------------------------------------------
    private TOrdenUsuario.Verbo.Val SeleccionaVerboCogerConBichoBajoCursor( CBicho pBichoBajoCursor, CBicho pBichoSeleccionado )
    {
        // The verb stays V_COGE_BICHO unless the selected unit has an empty remolque. In that case
        // the target's flags are checked in order: FC_CADAVER, then FC_TRANSPORTABLE, then the bit
        // 2097152u. The first match wins.
        TOrdenUsuario.Verbo.Val p_VerboSeleccionado = TOrdenUsuario.Verbo.Val.V_COGE_BICHO;

        if( (pBichoSeleccionado.GetRemolque() != null) && (pBichoSeleccionado.GetRemolque().LlevaAlgunBicho() == false) )
        {
            if( (pBichoBajoCursor.GetFlagsCogible().IsSet( CBicho.TFlagsCoger.FC_CADAVER )) )
                p_VerboSeleccionado = TOrdenUsuario.Verbo.Val.V_COGE_CADAVER;
            else if( (pBichoBajoCursor.GetFlagsCogible().IsSet( CBicho.TFlagsCoger.FC_TRANSPORTABLE )) )
                p_VerboSeleccionado = TOrdenUsuario.Verbo.Val.V_TRANSPORTA_OBJETO;
			else if( (pBichoBajoCursor.GetFlagsCogible().IsSet( 2097152u )) )
                p_VerboSeleccionado = TOrdenUsuario.Verbo.Val.V_COGE_A_WHISKY;
        }

        return( p_VerboSeleccionado );
    }
}
