/*
 * Provides a cursor mode configured entirely through Init parameters. These are a bit mask of
 * creature cursor flags, an idle and an active graphic, and three verbs for ground clicks,
 * creature clicks and right releases. A creature counts as sensitive when any of its cursor flags
 * matches the mask. That switches the graphic to the active one and makes a left click target the
 * creature with the object verb. Otherwise a left click on a sector uses the default verb at that
 * point. Serialise writes and reads this configuration after the base data, so a loaded cursor
 * behaves like the one that was saved.
 */
using System;

public class CCursorFlagsSimple : CCursorLogicoSimple
{
    /// <summary>
    /// Bit values combined into nFlagsBajoCursor by the click handler. Zero means nothing sensitive
    /// was found.
    /// </summary>
    const uint FL_NADA_DEBAJO=0;
    const uint FL_BICHO_SENSIBLE_DEBAJO=1;
    const uint FL_ZONA_SENSIBLE_DEBAJO=2;

    /// <summary>
    /// Tested with IsAnySet, so a single matching bit is enough.
    /// </summary>
    uint m_FlagsSensibilidad; // Flags del bicho/área que lo hacen sensible
    CursorGrafico.Val m_nCursor;
    CursorGrafico.Val m_nCursorActivo;
    TOrdenUsuario.Verbo.Val m_VerboDefecto;
    TOrdenUsuario.Verbo.Val m_VerboObjeto;
    TOrdenUsuario.Verbo.Val m_VerboBotonDerecho;
    bool m_bActuaSobreManejable;
    bool m_bBotonDerechoDesactiva;

    public CCursorFlagsSimple()
    {}

    /// <summary>
    /// BorraVars runs first, so if base.Init fails every field keeps its cleared default (DEFECTO
    /// cursors, V_NULO verbs) and 1 is returned.
    /// </summary>
    public virtual int Init(CursorGrafico.Val _Cursor, CursorGrafico.Val _CursorActivo, 
        uint _FlagsSensibilidad, 
        TOrdenUsuario.Verbo.Val _VerboDefecto = TOrdenUsuario.Verbo.Val.V_NULO, 
        TOrdenUsuario.Verbo.Val _VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO, 
        TOrdenUsuario.Verbo.Val _VerboBotonDerecho= TOrdenUsuario.Verbo.Val.V_NULO, 
        bool _bActuaSobreManejable = false,
        bool _bBotonDerechoDesactiva = true)
    {
        BorraVars();

        if (base.Init() == 0)
        {
            m_nCursor = _Cursor;
            m_nCursorActivo = _CursorActivo;
            m_FlagsSensibilidad = _FlagsSensibilidad;
            m_VerboDefecto = _VerboDefecto;
            m_VerboObjeto = _VerboObjeto;
            m_VerboBotonDerecho = _VerboBotonDerecho;
            m_bActuaSobreManejable = _bActuaSobreManejable;
            m_bBotonDerechoDesactiva = _bBotonDerechoDesactiva;
        }
        if (!IsOk())
            return 1;

        return 0;
    }
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
    {
        bool bSensible = false;
        if (pBicho != null)
        {
            if (pBicho.GetFlagsCursor().IsAnySet(m_FlagsSensibilidad))
            {
                bSensible = true;
            }
        }
        return (bSensible);
    }

    /// <summary>
    /// Areas are never sensitive in this class, so the area branch of GetCursorGrafico never
    /// selects the active graphic.
    /// </summary>
    public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
    {
        return false;
    }

    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
        CursorGrafico.Val nCursorGrafico = m_nCursor;

        if (pDescPosCursor != null)
        {
            if (pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
                nCursorGrafico = m_nCursorActivo;
            else if (pDescPosCursor.pAreaBajoCursor != null && EsSensibleAArea(pDescPosCursor.pAreaBajoCursor, pBichoSeleccionado))
                nCursorGrafico = m_nCursorActivo;
        }
        return (nCursorGrafico);
    }
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        if (pInfoPulsacion == null)
            return;
        if (pBichoSeleccionado == null)
            return;
        TOrdenUsuario pOrden = new TOrdenUsuario();
        pOrden.RellenaValoresPorDefecto();

        TDescPosicionCursor pDescPosCursorPrincipal = pInfoPulsacion.pDescPosCursor;

        TEvInput.TTipo nTipoEvento = pInfoPulsacion.pEvInput.Tipo;
        switch (nTipoEvento)
        {
            case TEvInput.TTipo.RIGHTUNCLICK:
                {
                    // A right release always sends m_VerboBotonDerecho, which is V_NULO unless
                    // Init set it.
                    pOrden.m_Verbo = m_VerboBotonDerecho;
                }
                break;
            case TEvInput.TTipo.LEFTCLICK:
            case TEvInput.TTipo.LEFTDOUBLECLICK:
                {
                    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
                        pOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                    uint nFlagsBajoCursor = FL_NADA_DEBAJO;
                    CBicho pBichoEnElPunto = pDescPosCursorPrincipal.pBichoBajoCursor;

                    // Si hay un bicho bajo el cursor
                    if (pBichoEnElPunto != null)
                    {
                        if (EsSensibleABicho(pBichoEnElPunto, pBichoSeleccionado))
                        {
                            nFlagsBajoCursor |= FL_BICHO_SENSIBLE_DEBAJO;
                            pOrden.u.pBicho = pBichoEnElPunto;
                        }
                    }
                    
                    // With no sensitive creature, the default verb is used only when it is
                    // configured and the click hit a sector. Otherwise the order keeps the verb
                    // from RellenaValoresPorDefecto.
                    if (nFlagsBajoCursor == FL_NADA_DEBAJO)
                    {
                        // Verbo sobre posición y sector si es válida
                        if (m_VerboDefecto != TOrdenUsuario.Verbo.Val.V_NULO && pDescPosCursorPrincipal.pSector != null)
                        {
                            pOrden.u.Pos.Posicion = pDescPosCursorPrincipal.PosMundo;
                            pOrden.u.Pos.pSector = pDescPosCursorPrincipal.pSector;

                            pOrden.m_Verbo = m_VerboDefecto;
                        }
                    }
                    else
                    {
                        // Verbo sobre objeto(s) bajo el cursor
                        pOrden.m_Verbo = m_VerboObjeto;
                    }
                }
                break;
        }

        // The order is sent for every event type once a selection exists, including those where no
        // verb was set.
        MandaOrden(pOrden, false);
    }
    public override bool CompruebaActuaSobreManejable()
    { return m_bActuaSobreManejable; }
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
    { return m_bBotonDerechoDesactiva; }

    public override int Serialise(ISavRW _pRW)
    {
        int nError = 0;

        if (_pRW.IsReading())
            BorraVars();
        nError = base.Serialise(_pRW);
        // Fields are transferred only when the base succeeded. Their order and widths must match
        // between writing and reading.
        if (IsOk() && nError == 0)
        {
            m_FlagsSensibilidad = _pRW.savType(m_FlagsSensibilidad);
            // Cursors are stored as a byte and verbs as Int16, so their enum values must fit those
            // widths to survive a save and load.
            m_nCursor = (CursorGrafico.Val)_pRW.savType((byte)m_nCursor);
            m_nCursorActivo = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorActivo);
            m_VerboDefecto = (TOrdenUsuario.Verbo.Val)_pRW.savType((Int16)m_VerboDefecto);
            m_VerboObjeto = (TOrdenUsuario.Verbo.Val)_pRW.savType((Int16)m_VerboObjeto);
            m_VerboBotonDerecho = (TOrdenUsuario.Verbo.Val)_pRW.savType((Int16)m_VerboBotonDerecho);
            m_bActuaSobreManejable = _pRW.savType(m_bActuaSobreManejable);
            m_bBotonDerechoDesactiva = _pRW.savType(m_bBotonDerechoDesactiva);
        }
        return (nError);
    }
    private void BorraVars()
    {
        m_nCursor = CursorGrafico.Val.DEFECTO;
        m_nCursorActivo = CursorGrafico.Val.DEFECTO;
        m_FlagsSensibilidad = 0;
        m_VerboDefecto = TOrdenUsuario.Verbo.Val.V_NULO;
        m_VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO;
        m_VerboBotonDerecho = TOrdenUsuario.Verbo.Val.V_NULO;
        m_bBotonDerechoDesactiva = false;
        m_bActuaSobreManejable = false;
    }
    private void LiberaVars()
    {}
}
