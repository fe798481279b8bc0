/*
 * Picks the arrow cursor's graphic and turns mouse clicks into orders for the selected CBicho,
 * which has an owner (pDuenoWhisky) and a control range checked by Misc.WhiskyDentroRangoControl.
 * GetCursorGrafico and EvVisor_ClickEnMundo both test the same things first, in the same order:
 * whether the CBicho is out of control range, then whether bit 262144 of FlagsGenerales is set.
 * Only after that do they look at the sector under the cursor. Right-unclicks go through
 * SeleccionaVerboBotonDerecho, which fills the caller's order object in place. The class keeps no
 * state of its own, since BorraVars and LiberaVars are empty.
 */
using Unity.Mathematics;
using UnityEngine;

public class CCursorFlechaWhiskySimple : CCursorLogicoSimple
{
    public CCursorFlechaWhiskySimple()
    {
    }

    /// <summary>
    /// Vars are cleared before base.Init runs. The base's return value is discarded, and the result
    /// is recomputed from IsOk: 0 when ready, 1 otherwise.
    /// </summary>
    public override int Init()
    {
        BorraVars();
        base.Init();
        if (!IsOk())
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Release happens only while IsOk holds, so End on an object that is not ok does nothing.
    /// </summary>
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
        return Misc.CursorFlechaWhiskyEsSensibleABicho(pBicho, pBichoSeleccionado);
    }

    /// <summary>
    /// Areas never react to this cursor, whatever lies under it.
    /// </summary>
    public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
    {
        return false;
    }

    /// <summary>
    /// The first matching case wins, so the order of the tests sets the priority. With no selection
    /// the result is NFLECHA. Being out of control range beats everything else, then bit 262144,
    /// then an auto-transfer sector (PASO), then a sector in a TZVP_HUIDA zone (ESCAPE), then a
    /// point within the owner threshold. If nothing matches, NFLECHA is kept.
    /// </summary>
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
        CursorGrafico.Val cursorGrafico = CursorGrafico.Val.NFLECHA;
        if (pBichoSeleccionado != null)
        {
            TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
            if (!Misc.WhiskyDentroRangoControl(pBichoSeleccionado))
            {
                cursorGrafico = CursorGrafico.Val.VOLVER_CON_DUENO;
            }
            else if (infoAliado.FlagsGenerales.IsSet(262144U))
            {
                cursorGrafico = CursorGrafico.Val.SALIR_ESCONDITE;
            }
            else if (pDescPosCursor.pSector != null && pDescPosCursor.pSector.EsAutoTransferPeatones())
            {
                cursorGrafico = CursorGrafico.Val.PASO;
            }
            else if (pDescPosCursor.pSector != null && Globals.g_pMundo.GetIntendencia().GetZonasVisParaPlayer().EstaSecEnZonaConTipo(pDescPosCursor.pSector, CZonasVisParaPlayer.TZVP_HUIDA))
            {
                cursorGrafico = CursorGrafico.Val.ESCAPE;
            }
            else if (pDescPosCursor.pSector != null && Misc.WhiskyDentroRangoControl(pBichoSeleccionado) && GlobalMembers.Dist2Vector(pDescPosCursor.PosMundo, infoAliado.pDuenoWhisky.GetPos()) <= 90000f)
            {
                // NADAR needs both terrain type 2 under the cursor and bit 4 of FlagsPuedo. If
                // either is missing, the graphic is DEFECTO.
                if (pDescPosCursor.pSector.GetTipoTerreno() == 2U && infoAliado != null && infoAliado.FlagsPuedo.IsSet(4U))
                {
                    cursorGrafico = CursorGrafico.Val.NADAR;
                }
                else
                {
                    cursorGrafico = CursorGrafico.Val.DEFECTO;
                }
            }
        }
        return cursorGrafico;
    }

    /// <summary>
    /// Returns false for every selection.
    /// </summary>
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
    {
        return false;
    }

    /// <summary>
    /// Builds one order with default values, lets the input type pick the verb, and sends it once
    /// with MandaOrden. Input types other than right-unclick and left single or double click keep
    /// the defaults, and that order is still sent. When the physical-state check fails, nothing is
    /// sent at all.
    /// </summary>
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        TOrdenUsuario tordenUsuario = new TOrdenUsuario();
        tordenUsuario.RellenaValoresPorDefecto();
        if (pInfoPulsacion != null && pBichoSeleccionado != null && this.CompruebaEstaEnEstadoFisicoAdecuadoParaRecibirClick(pBichoSeleccionado))
        {
            TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
            TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
            switch (pInfoPulsacion.pEvInput.Tipo)
            {
                case TEvInput.TTipo.RIGHTUNCLICK:
                    this.SeleccionaVerboBotonDerecho(tordenUsuario, pInfoPulsacion, pBichoSeleccionado);
                    break;
                case TEvInput.TTipo.LEFTCLICK:
                case TEvInput.TTipo.LEFTDOUBLECLICK:
                    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
                    {
                        // A double click only switches the mode to CORRE. The verb is chosen
                        // exactly as for a single click.
                        tordenUsuario.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                    }
                    if (infoAliado.FlagsGenerales.IsSet(262144U))
                    {
                        infoAliado = pBichoSeleccionado.GetInfoAliado();
                        CBicho pBichoEscondite = infoAliado.pBichoEscondite;
                        // If the cursor's sector is in the same scenario as the hideout's sector,
                        // the exit carries a direction. Otherwise a plain V_SAL_DEL_ESCONDITE is
                        // used, which also covers a null cursor sector.
                        if (pDescPosCursor.pSector != null && Misc.CompruebaSectoresPertenecenAlMismoEscenario(pDescPosCursor.pSector, pBichoEscondite.GetSector()))
                        {
                            infoAliado = pBichoSeleccionado.GetInfoAliado();
                            pBichoEscondite = infoAliado.pBichoEscondite;
                            TVector3 pos = pBichoEscondite.GetPos();
                            TVector3 pVector = default(TVector3);
                            // SubVector fills pVector from the cursor point and the hideout
                            // position. Only its x and y feed SetFromVector, so height plays no
                            // part in the direction.
                            GlobalMembers.SubVector(ref pVector, pDescPosCursor.PosMundo, pos);
                            TAngulo angDireccion = default(TAngulo);
                            angDireccion.SetFromVector(pVector.x, pVector.y);
                            tordenUsuario.u.Angulo.CopyFrom(angDireccion);
                            tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE_CON_ANGULO;
                        }
                        else
                        {
                            tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE;
                        }
                    }
                    else if (!Misc.WhiskyDentroRangoControl(pBichoSeleccionado) && infoAliado.pDuenoWhisky != null)
                    {
                        tordenUsuario.u.pBicho = infoAliado.pDuenoWhisky;
                        tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_VUELVE_CON_DUENO;
                        tordenUsuario.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                    }
                    else
                    {
                        if (pDescPosCursor.pSector != null)
                        {
                            // Deep-water and underwater sectors try swimming first. The break
                            // below leaves the switch directly, so the walk test is skipped, but
                            // MandaOrden still runs.
                            if (pDescPosCursor.pSector.EsTerrenoAguaProfunda() || pDescPosCursor.pSector.EsTerrenoSubmarino())
                            {
                                if (Misc.WhiskyDentroRangoControl(pBichoSeleccionado) && GlobalMembers.Dist2Vector(pDescPosCursor.PosMundo, infoAliado.pDuenoWhisky.GetPos()) <= 90000f && infoAliado != null && infoAliado.FlagsPuedo.IsSet(4U))
                                {
                                    tordenUsuario.u.Pos.Posicion = pDescPosCursor.PosMundo;
                                    tordenUsuario.u.Pos.pSector = pDescPosCursor.pSector;
                                    tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_NADA_A_PUNTO;
                                    break;
                                }
                            }
                        }
                        // This walk test runs whenever the swim test did not send a swim order,
                        // including deep water without bit 4 of FlagsPuedo. It needs a transitable
                        // sector inside the owner threshold. If it fails too, the order goes out
                        // with its default verb.
                        if (pDescPosCursor.pSector != null && pDescPosCursor.pSector.EsTransitable() && Misc.WhiskyDentroRangoControl(pBichoSeleccionado) && GlobalMembers.Dist2Vector(pDescPosCursor.PosMundo, infoAliado.pDuenoWhisky.GetPos()) <= 90000f)
                        {
                            tordenUsuario.u.Pos.Posicion = pDescPosCursor.PosMundo;
                            tordenUsuario.u.Pos.pSector = pDescPosCursor.pSector;
                            // A CBicho already in FST_NADANDO gets V_SAL_DEL_AGUA_EN_PUNTO for the
                            // same point and sector, set just above.
                            if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO)
                            {
                                tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_AGUA_EN_PUNTO;
                            }
                            else
                            {
                                tordenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
                            }
                        }
                    }
                    break;
            }
            this.MandaOrden(tordenUsuario, false);
        }
    }

    /// <summary>
    /// On read, the vars are cleared before base.Serialise. The class adds no fields to the save,
    /// so the result is the base's.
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

    /// <summary>
    /// Returns true only for the thirteen listed states. FST_EN_EXTERIOR_HABITACULO and any
    /// unlisted state give false, and then EvVisor_ClickEnMundo drops the click without sending any
    /// order.
    /// </summary>
    private bool CompruebaEstaEnEstadoFisicoAdecuadoParaRecibirClick(CBicho pBichoSeleccionado)
    {
        bool result = false;
        switch (pBichoSeleccionado.GetEstadoFisico())
        {
            case CBicho.TEstadoFisico.FST_ANDANDO:
            case CBicho.TEstadoFisico.FST_NADANDO:
            case CBicho.TEstadoFisico.FST_AGACHADO:
            case CBicho.TEstadoFisico.FST_PEGADO_PARED:
            case CBicho.TEstadoFisico.FST_ARRODILLADO:
            case CBicho.TEstadoFisico.FST_TUMBADO:
            case CBicho.TEstadoFisico.FST_VENTANA_ABAJO:
            case CBicho.TEstadoFisico.FST_VENTANA_LATERAL:
            case CBicho.TEstadoFisico.FST_PASANDO_CANALON:
            case CBicho.TEstadoFisico.FST_PARAPETADO_LATERAL:
            case CBicho.TEstadoFisico.FST_PARAPETADO_ABAJO:
            case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
            case CBicho.TEstadoFisico.FST_VIGILANDO_VENTANA:
                result = true;
                break;
            case CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO:
                break;
        }
        return result;
    }

    /// <summary>
    /// Writes the verb into pOrden, which the caller sends afterwards. It starts from V_NULO, so
    /// during the ten listed states the order carries V_NULO.
    /// </summary>
    private void SeleccionaVerboBotonDerecho(TOrdenUsuario pOrden, TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        bool puedeActuar = true;
        pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_NULO;
        switch (pBichoSeleccionado.GetEstadoFisico())
        {
            case CBicho.TEstadoFisico.FST_CAYENDO:
            case CBicho.TEstadoFisico.FST_SALTANDO_VALLA:
            case CBicho.TEstadoFisico.FST_ENCARAMANDOSE:
            case CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER:
            case CBicho.TEstadoFisico.FST_SALTANDO:
            case CBicho.TEstadoFisico.FST_ESCALANDO_MURO:
            case CBicho.TEstadoFisico.FST_COGIENDO_MURO:
            case CBicho.TEstadoFisico.FST_SOLTANDO_MURO:
            case CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO:
            case CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO:
                puedeActuar = false;
                break;
        }
        if (puedeActuar)
        {
            // V_DEJA_DE_IR is the fallback in every other state. It stays when bit 262144 is set
            // but pDescPosCursor is null, and when the CBicho is neither flagged nor in
            // FST_NADANDO; FST_NADANDO instead gets V_PARA_NADAR below.
            pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
            TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
            if (infoAliado.FlagsGenerales.IsSet(262144U))
            {
                TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
                if (pDescPosCursor != null)
                {
                    infoAliado = pBichoSeleccionado.GetInfoAliado();
                    CBicho pBichoEscondite = infoAliado.pBichoEscondite;
                    // Same choice as for the left click: a cursor sector in the hideout's scenario
                    // yields an exit with an angle, and anything else yields a plain exit.
                    if (pDescPosCursor.pSector != null && Misc.CompruebaSectoresPertenecenAlMismoEscenario(pDescPosCursor.pSector, pBichoEscondite.GetSector()))
                    {
                        infoAliado = pBichoSeleccionado.GetInfoAliado();
                        pBichoEscondite = infoAliado.pBichoEscondite;
                        TVector3 pos = pBichoEscondite.GetPos();
                        TVector3 pVector = default(TVector3);
                        GlobalMembers.SubVector(ref pVector, pDescPosCursor.PosMundo, pos);
                        TAngulo angDireccion = default(TAngulo);
                        angDireccion.SetFromVector(pVector.x, pVector.y);
                        pOrden.u.Angulo.CopyFrom(angDireccion);
                        pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE_CON_ANGULO;
                        return;
                    }
                    pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE;
                    return;
                }
            }
            else if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO)
            {
                pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_PARA_NADAR;
            }
        }
    }
}
