/// <summary>
/// Gives the selected CBicho a pistol cursor and turns clicks into shooting orders. Over a CBicho
/// or an empty world point, it shows the active cursor when a pistol shot passes the check and the
/// out-of-range cursor otherwise. A left click or double click runs the same two checks to build a
/// shoot-at-CBicho or shoot-at-position order. Both checks call SHOOT with the range that
/// AlcancesAliados gives for the selected CBicho's ally id. Init sets the cursor pair and the
/// sensitivity flag, BorraVars clears them, and Serialise saves or loads them after the base data.
/// </summary>
public class CCursorChusmaArmaSimple : CCursorLogicoSimple
{
    /// <summary>
    /// Shown when the target or position passes the shooting check. It stays DEFECTO until a
    /// successful Init.
    /// </summary>
    CursorGrafico.Val m_nCursorActivo = CursorGrafico.Val.DEFECTO;
    /// <summary>
    /// Returned by default, so it is also shown when the cursor description or the selected CBicho
    /// is null.
    /// </summary>
    CursorGrafico.Val m_nCursorFueraRango = CursorGrafico.Val.DEFECTO;
    /// <summary>
    /// Tested against each CBicho's cursor flags in EsSensibleABicho. It is 0 until Init sets it to
    /// 2.
    /// </summary>
    uint m_uFlagsSensibilidad = 0;

    public CCursorChusmaArmaSimple()
    {
    }

    ////////////////////////////////////////////////////////////////////////
    public override int Init()
    {
        // End does nothing unless IsOk, so calling Init again first releases the state of the
        // earlier Init.
        End();
        BorraVars();

        // The cursor values and the flag are set only when the base Init returns 0. Otherwise they
        // keep the DEFECTO/0 values from BorraVars.
        if ( base.Init() == 0 )
        {
            m_nCursorActivo = CursorGrafico.Val.PISTOLA;
            m_nCursorFueraRango = CursorGrafico.Val.NPISTOLA;
            m_uFlagsSensibilidad = 2;
        }

        // The result follows IsOk rather than the base return value: 0 means ready and 1 means
        // failed.
        return (!IsOk() ? 1 : 0);
    }

    ////////////////////////////////////////////////////////////////////////
    public override void End()
    {
        // With this guard, calling End before Init or calling it twice does nothing.
        if ( IsOk() )
        {
            LiberaVars();
            base.End();
        }
    }

    ////////////////////////////////////////////////////////////////////////
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
    {
        bool b = false;

        // A null CBicho is never sensitive.
        if(pBicho != null)
            b = pBicho.GetFlagsCursor().IsSet(m_uFlagsSensibilidad);

        return b;
    }

    ////////////////////////////////////////////////////////////////////////
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
        CursorGrafico.Val nCursor = m_nCursorFueraRango;

        if (pDescPosCursor != null && pBichoSeleccionado != null)
        {
            CBicho pBicho = pDescPosCursor.pBichoBajoCursor;

            // A CBicho under the cursor takes precedence. The world position is tested only when
            // there is none.
            if (pBicho != null)
            {
                if (CompruebaPuedeDispararABicho(pBicho, pBichoSeleccionado))
                    nCursor = m_nCursorActivo;
            }
            else
            {
                if (CompruebaPuedeDispararAPosicion(pDescPosCursor.PosMundo, pBichoSeleccionado))
                    nCursor = m_nCursorActivo;
            }
        }

        return nCursor;
    }

    ////////////////////////////////////////////////////////////////////////
    // Evento de click. Ha llegado la mano requerida en InfoPulsacion...
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        // The defaults are filled in first because the order is sent even when no branch sets a
        // verb, for example on a right click or when both checks fail.
        TOrdenUsuario TOrdenNueva = new TOrdenUsuario();
        TOrdenNueva.RellenaValoresPorDefecto();

        if (pInfoPulsacion != null && pBichoSeleccionado != null)
        { 
            if(pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTCLICK
                || pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
            {
                // The CBicho shot is tried first, and a position shot is the fallback whenever
                // that check fails.
                if (CompruebaPuedeDispararABicho(pInfoPulsacion.pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
                {
                    TOrdenNueva.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_BICHO;
                    TOrdenNueva.u.pBicho = pInfoPulsacion.pDescPosCursor.pBichoBajoCursor;
                }
                else
                {
                    if (CompruebaPuedeDispararAPosicion(pInfoPulsacion.pDescPosCursor.PosMundo, pBichoSeleccionado))
                    {
                        TOrdenNueva.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_POSICION;
                        TOrdenNueva.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
                        TOrdenNueva.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
                    }
                }
            }
        }

        MandaOrden(TOrdenNueva, false);
    }

    ////////////////////////////////////////////////////////////////////////
    public override int Serialise(ISavRW _pRW)
    {
        int n = 0;

        // Clearing before a read means a failed base read leaves the DEFECTO/0 values in place.
        if (_pRW.IsReading())
            BorraVars();

        n = base.Serialise(_pRW);

        // The field order must match between write and read: active cursor as a byte, out-of-range
        // cursor as a byte, then the flag word.
        if (IsOk() && n == 0)
        {
            m_nCursorActivo = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorActivo);
            m_nCursorFueraRango = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorFueraRango);
            m_uFlagsSensibilidad = _pRW.savType(m_uFlagsSensibilidad);
        }

        return n;
    }

    ////////////////////////////////////////////////////////////////////////
    void BorraVars()
    {
        m_nCursorActivo = CursorGrafico.Val.DEFECTO;
        m_nCursorFueraRango = CursorGrafico.Val.DEFECTO;
        m_uFlagsSensibilidad = 0;
    }


    ////////////////////////////////////////////////////////////////////////
    void LiberaVars()
    {
    }

    ////////////////////////////////////////////////////////////////////////
    bool CompruebaPuedeDispararABicho(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado)
    {
        // The range comes from AlcancesAliados through the selected CBicho's ally id. The position
        // check passes the same trailing arguments, so change both together.
        bool b = SHOOT.Aliado_TestDisparaPistolaBicho(pBichoSeleccionado, pBichoBajoCursor,
            AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado)),
            0, 1.0f);

        return b;
    }

    ////////////////////////////////////////////////////////////////////////
    bool CompruebaPuedeDispararAPosicion(TVector3 Pos, CBicho pBichoSeleccionado)
    {
        bool b = SHOOT.Aliado_TestDisparaPistolaPos(pBichoSeleccionado, Pos,
            AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado)),
            0, 1.0f);

        return b;
    }
}
