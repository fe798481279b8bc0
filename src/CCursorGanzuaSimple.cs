/*
 * A cursor whose behaviour depends on a TTipoCursorGanzua value, set at construction and restored
 * from saves: CURGANZUA_GANZUA or CURGANZUA_LLAVEMAESTRA. EsSensibleABicho decides which doors,
 * sector doors, boxes and safes react to that type. GetCursorGrafico and EvVisor_ClickEnMundo both
 * call it, so the graphic shown and the verb sent agree on what counts as a target. Left clicks
 * off a target fall back to walking to the point. Right-unclicks stop movement only while
 * FlagsGenerales bit 128 is set, the same bit CompruebaBotonDerechoDesactiva tests.
 */
using UnityEngine;

public class CCursorGanzuaSimple : CCursorLogicoSimple
{
    /// <summary>
    /// Any value other than the two named ones makes EsSensibleABicho return false for every
    /// CBicho, and leaves GetCursorGrafico at DEFECTO.
    /// </summary>
    private TTipoCursorGanzua TipoCursor;

    public CCursorGanzuaSimple(TTipoCursorGanzua nTipo)
    {
        this.TipoCursor = nTipo;
    }

    /// <summary>
    /// Returns base.Init's result unchanged.
    /// </summary>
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
    /// Only four TipoBicho values can react; every other type returns false. CURGANZUA_LLAVEMAESTRA
    /// matches only a door for which EstaCandada holds. CURGANZUA_GANZUA matches a door that is
    /// both EstaCerradaConLLave and EsForzable, a sector door that EstaBloqueada, a box that
    /// EstaCerradaConLlaves, or a safe whose bAbierta is false. A door can react to either type,
    /// depending on which condition it meets.
    /// </summary>
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
    {
        bool result = false;
        TipoBicho tipoBicho = pBicho.GetTipoBicho();
        switch (tipoBicho)
        {
            case TipoBicho.TPB_PUERTA:
                {
                    TInfoPuerta tinfoPuerta = (TInfoPuerta)pBicho.GetInfoEspecial();
                    if (tinfoPuerta.EstaCerradaConLLave() && tinfoPuerta.EsForzable() && this.TipoCursor == TTipoCursorGanzua.CURGANZUA_GANZUA)
                    {
                        result = true;
                    }
                    else if (tinfoPuerta.EstaCandada() && this.TipoCursor == TTipoCursorGanzua.CURGANZUA_LLAVEMAESTRA)
                    {
                        result = true;
                    }
                    break;
                }
            case TipoBicho.TPB_PUERTASECTOR:
                {
                    // A null sector-door info simply leaves the result false.
                    TInfoPuertaSector tinfoPuertaSector = (TInfoPuertaSector)pBicho.GetInfoEspecial();
                    if (tinfoPuertaSector != null && tinfoPuertaSector.EstaBloqueada() && this.TipoCursor == TTipoCursorGanzua.CURGANZUA_GANZUA)
                    {
                        result = true;
                    }
                    break;
                }
            case TipoBicho.TPB_CAJA:
                {
                    TInfoCaja tinfoCaja = (TInfoCaja)pBicho.GetInfoEspecial();
                    if (tinfoCaja.EstaCerradaConLlaves() && this.TipoCursor == TTipoCursorGanzua.CURGANZUA_GANZUA)
                    {
                        result = true;
                    }
                    break;
                }
            case TipoBicho.TPB_CAJAFUERTE:
                {
                    TInfoCajaFuerte tinfoCajaFuerte = (TInfoCajaFuerte)pBicho.GetInfoEspecial();
                    if (!tinfoCajaFuerte.bAbierta && this.TipoCursor == TTipoCursorGanzua.CURGANZUA_GANZUA)
                    {
                        result = true;
                    }
                    break;
                }
        }
        return result;
    }

    /// <summary>
    /// For a reacting CBicho under the cursor, the result is GANZUA or LLAVE, by type. A
    /// non-reacting CBicho, or no CBicho at all, gives NGANZUA or NLLAVE.
    /// </summary>
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
        CursorGrafico.Val result = CursorGrafico.Val.DEFECTO;
        if (pDescPosCursor.pBichoBajoCursor != null)
        {
            if (this.EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
            {
                TTipoCursorGanzua tipoCursor = this.TipoCursor;
                if (tipoCursor != TTipoCursorGanzua.CURGANZUA_GANZUA)
                {
                    if (tipoCursor == TTipoCursorGanzua.CURGANZUA_LLAVEMAESTRA)
                    {
                        result = CursorGrafico.Val.LLAVE;
                    }
                }
                else
                {
                    result = CursorGrafico.Val.GANZUA;
                }
            }
            else
            {
                TTipoCursorGanzua tipoCursor = this.TipoCursor;
                if (tipoCursor != TTipoCursorGanzua.CURGANZUA_GANZUA)
                {
                    if (tipoCursor == TTipoCursorGanzua.CURGANZUA_LLAVEMAESTRA)
                    {
                        result = CursorGrafico.Val.NLLAVE;
                    }
                }
                else
                {
                    result = CursorGrafico.Val.NGANZUA;
                }
            }
        }
        else
        {
            TTipoCursorGanzua tipoCursor = this.TipoCursor;
            if (tipoCursor != TTipoCursorGanzua.CURGANZUA_GANZUA)
            {
                if (tipoCursor == TTipoCursorGanzua.CURGANZUA_LLAVEMAESTRA)
                {
                    result = CursorGrafico.Val.NLLAVE;
                }
            }
            else
            {
                result = CursorGrafico.Val.NGANZUA;
            }
        }
        return result;
    }

    /// <summary>
    /// One default order is built, filled according to the input type, and sent once unless
    /// mandarOrden was cleared. Left clicks on a reacting CBicho target it. Other left clicks on a
    /// sector become V_VETE_A_PUNTO, and left clicks with no sector send the defaults. A
    /// right-unclick without bit 128, and any other input type, also send the default order.
    /// </summary>
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        if (pInfoPulsacion != null && pBichoSeleccionado != null)
        {
            bool mandarOrden = true;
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
                        TipoBicho tipoBicho = pDescPosCursor.pBichoBajoCursor.GetTipoBicho();
                        switch (tipoBicho)
                        {
                            // Doors and sector doors share the verb choice. A sector door reaches
                            // this point only with CURGANZUA_GANZUA, because EsSensibleABicho
                            // accepts it for no other type, so it always gets V_FUERZA_CERRADURA.
                            case TipoBicho.TPB_PUERTA:
                            case TipoBicho.TPB_PUERTASECTOR:
                                switch (this.TipoCursor)
                                {
                                    case TTipoCursorGanzua.CURGANZUA_GANZUA:
                                        tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_FUERZA_CERRADURA;
                                        break;
                                    case TTipoCursorGanzua.CURGANZUA_LLAVEMAESTRA:
                                        tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CON_LLAVE;
                                        break;
                                }
                                // Chest and safe clicks are only reached with the lock pick,
                                // because EsSensibleABicho rejects them for the master key. The
                                // mandarOrden=false paths simply guard against that.
                                break;
                            case TipoBicho.TPB_CAJA:
                                if (this.TipoCursor == TTipoCursorGanzua.CURGANZUA_GANZUA)
                                {
                                    tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_FUERZA_CAJA;
                                }
                                else
                                {
                                    mandarOrden = false;
                                }
                                break;
                            case TipoBicho.TPB_CAJAFUERTE:
                                if (this.TipoCursor == TTipoCursorGanzua.CURGANZUA_GANZUA)
                                {
                                    tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CAJA_FUERTE;
                                }
                                else
                                {
                                    mandarOrden = false;
                                }
                                break;
                        }
                        // This assignment sits after the switch, so every reacting CBicho becomes
                        // the target, even when mandarOrden is false and the order is then not
                        // sent.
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
            if (mandarOrden)
            {
                this.MandaOrden(tordenUsuario, false);
            }
        }
    }

    /// <summary>
    /// Returns true unless ally info exists and bit 128 is set, so a CBicho without ally info gets
    /// true.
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
    /// The base data comes first and TipoCursor after it, as one byte, so reading and writing
    /// depend on that order. The field is touched only when the base returns 0 and IsOk holds;
    /// otherwise it keeps the value given to the constructor.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        int result = 0;
        if (_pRW.IsReading())
        {
            this.BorraVars();
        }
        result = base.Serialise(_pRW);
        if (this.IsOk() && result == 0)
        {
            this.TipoCursor = (TTipoCursorGanzua)_pRW.savType((byte)this.TipoCursor);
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
