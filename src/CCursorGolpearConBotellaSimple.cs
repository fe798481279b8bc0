/*
 * Marks which CBicho can be targeted: living TPB_PATRULLERO and TPB_SOLDADO, and TPB_CHUSMA of
 * bando TBA_ALEMAN. GetCursorGrafico shows GOLPEARCONBOTELLA over such a target and
 * NGOLPEARCONBOTELLA otherwise. A left click on a target sends V_ATONTA with that CBicho as
 * target, and other left clicks walk to the point. A right-unclick stops movement only while
 * FlagsGenerales bit 128 is set. The class keeps no state of its own.
 */
using UnityEngine;

public class CCursorGolpearConBotellaSimple : CCursorLogicoSimple
{
    public CCursorGolpearConBotellaSimple()
    {
    }

    public override int Init()
    {
        this.BorraVars();
        return base.Init();
    }

    public override void End()
    {
        if (this.IsOk())
        {
            this.LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Dead or dying CBicho never react. TPB_CHUSMA reacts only when GetTipoBando is TBA_ALEMAN,
    /// and every other type gives false.
    /// </summary>
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
    {
        bool result = false;
        if (!pBicho.EstaMuertoOMuriendo())
        {
            TipoBicho tipoBicho = pBicho.GetTipoBicho();
            switch (tipoBicho)
            {
                case TipoBicho.TPB_PATRULLERO:
                case TipoBicho.TPB_SOLDADO:
                    result = true;
                    break;
                case TipoBicho.TPB_CHUSMA:
                    if (pBicho.GetTipoBando() == TipoBando.TBA_ALEMAN)
                    {
                        result = true;
                    }
                    break;
            }
        }
        return result;
    }

    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
        CursorGrafico.Val result = CursorGrafico.Val.NGOLPEARCONBOTELLA;
        if (pDescPosCursor.pBichoBajoCursor != null && this.EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
        {
            result = CursorGrafico.Val.GOLPEARCONBOTELLA;
        }
        return result;
    }

    /// <summary>
    /// One default order is built and sent per call. It goes out unchanged for left clicks that hit
    /// neither a target nor a sector, for right-unclicks without bit 128, and for any other input
    /// type.
    /// </summary>
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        if (pInfoPulsacion != null && pBichoSeleccionado != null)
        {
            TOrdenUsuario tordenUsuario = new TOrdenUsuario();
            tordenUsuario.RellenaValoresPorDefecto();
            TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
            TEvInput.TTipo tipo = pInfoPulsacion.pEvInput.Tipo;
            if (tipo != TEvInput.TTipo.RIGHTUNCLICK)
            {
                if (tipo == TEvInput.TTipo.LEFTCLICK || tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
                {
                    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
                    {
                        tordenUsuario.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                    }
                    if (pDescPosCursor.pBichoBajoCursor != null && this.EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
                    {
                        tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_ATONTA;
                        tordenUsuario.u.pBicho = pDescPosCursor.pBichoBajoCursor;
                    }
                    else if (pInfoPulsacion.pDescPosCursor.pSector != null)
                    {
                        tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
                        tordenUsuario.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
                        tordenUsuario.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
                    }
                }
            }
            else if (pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(128U))
            {
                tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
            }
            this.MandaOrden(tordenUsuario, false);
        }
    }

    /// <summary>
    /// Returns false only when ally info exists with bit 128 set.
    /// </summary>
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
    {
        bool result = true;
        TInfoAliado infoAliado = pBichoManejable.GetInfoAliado();
        if (infoAliado != null && infoAliado.FlagsGenerales.IsSet(128U))
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Adds nothing to the save beyond the base data, so the result is the base's.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        int result = 0;
        if (_pRW.IsReading())
        {
            this.BorraVars();
        }
        result = base.Serialise(_pRW);
        if (this.IsOk() && result == 0 && result != 0)
        {
            this.LiberaVars();
            base.End();
        }
        return result;
    }

    private void BorraVars()
    {
    }

    private void LiberaVars()
    {
    }
}
