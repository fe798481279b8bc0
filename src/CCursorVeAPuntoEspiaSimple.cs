/*
 * Decides whether the creature stored as pBichoDistraido in the controlled creature's ally info
 * can be sent to the point under the cursor, and turns a left click on such a point into a move
 * order. GetCursorGrafico holds the whole test and the click handler reuses it, so the two agree.
 * The distance limit is read from global parameters in Init, zeroed in End and carried through
 * Serialise.
 */
using Unity.Mathematics;
using UnityEngine;

public class CCursorVeAPuntoEspiaSimple : CCursorLogicoSimple
{
    /// <summary>
    /// Exclusive upper bound on the distance from the controlled creature to the clicked point;
    /// zero after BorraVars.
    /// </summary>
    private uint m_uMaxDistanciaPermitida;

    public CCursorVeAPuntoEspiaSimple()
    {
    }
    public override int Init()
    {
        // End runs first so a repeated Init starts from zeroed state.
        End();
        base.Init();
        // Loaded before the IsOk check, so it is set even when Init returns 1.
        m_uMaxDistanciaPermitida = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXDISTANCIAORDENAR_2;
        if (!IsOk()) { return 1; }

        return 0;
    }
    public override void End()
    {
        if (IsOk() == true)
        {
            LiberaVars();
            base.End();
        }
        // Runs whether or not the cursor was initialised, so the limit is always zero afterwards.
        BorraVars();
    }
    /// <summary>
    /// Returns false for every creature, so this cursor never reacts to one.
    /// </summary>
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
    {
        return false;
    }
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable)
    {
        CursorGrafico.Val eAccion = CursorGrafico.Val.NESPIAVEAPUNTO;

        if (pDescPosCursor != null)
        {
            if (pDescPosCursor.pSector != null)
            {
                if (pBichoManejable != null)
                {
                    if (pBichoManejable.GetInfoAliado().pBichoDistraido != null)
                    {
                        CBicho pEspia;
                        pEspia = pBichoManejable.GetInfoAliado().pBichoDistraido;

                        TVector3 posCam = pEspia.GetPos();
                        TSector sector = pEspia.GetSector();
                        TVector3 posMundo = pDescPosCursor.PosMundo;
                        TSector sectorMundo = pDescPosCursor.pSector;
                        // The line is traced from the distracted creature's position, in its own
                        // sector, with TMOV_ALEMAN movement; the distance is checked only if it
                        // passes.
                        if (sector.GetMapa().TraceLineMoveConMovilidadYEsquivables(posCam, posMundo, sector, TTipoMovilidad.TMOV_ALEMAN) == true)
                        {
                            // Measured from the controlled creature, not from the one that would
                            // move; with a limit of 20, 19.5 passes and 20 does not.
                            float fDistancia = GlobalMembers.Dist2Vector(pBichoManejable.GetPos(), pDescPosCursor.PosMundo);
                            if (fDistancia < m_uMaxDistanciaPermitida)
                            {
                                eAccion = CursorGrafico.Val.ESPIAVEAPUNTO;
                            }
                        }
                    }
                }
            }
        }
        return eAccion;
    }
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        if (pInfoPulsacion != null && pBichoSeleccionado != null)
        {
            TOrdenUsuario NuevaOrden = new TOrdenUsuario();
            NuevaOrden.RellenaValoresPorDefecto();
            TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;

            Debug.Assert(pInfoPulsacion.pEvInput != null);
            TEvInput.TTipo ev = pInfoPulsacion.pEvInput.Tipo;
            switch (ev)
            {
                case TEvInput.TTipo.LEFTCLICK:
                case TEvInput.TTipo.LEFTDOUBLECLICK:
                    {
                        CursorGrafico.Val eAccion = GetCursorGrafico(pDescPosCursor, pBichoSeleccionado);
                        if (eAccion == CursorGrafico.Val.ESPIAVEAPUNTO)
                        {
                            NuevaOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ORDENA_IR_A_PUNTO;
                            NuevaOrden.u.Pos.Posicion = pDescPosCursor.PosMundo;
                            NuevaOrden.u.Pos.pSector = pDescPosCursor.pSector;
                        }
                    }
                    break;
            }
            // Sent after the switch for every event type; when no branch filled it, the order
            // holds only its default values.
            MandaOrden(NuevaOrden, false);
        }
    }
    /// <summary>
    /// Returns true for any creature; pBichoManejable must not be null, since GetInfoAliado is
    /// called on it.
    /// </summary>
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
    {
        TInfoAliado pInfoAliadoMesa = pBichoManejable.GetInfoAliado();

        return true;
    }
    public override int Serialise(ISavRW _pRW)
    {
        int iRes = 0;
        // Clearing before reading means a failed load leaves the limit at zero rather than a stale
        // value.
        if (_pRW.IsReading() == true) { BorraVars(); }

        iRes = base.Serialise(_pRW);
        if (IsOk() && iRes == 0)
        {
            // savType's result is stored back, so this one line writes the field or, when reading,
            // replaces it.
            m_uMaxDistanciaPermitida = _pRW.savType(m_uMaxDistanciaPermitida);
            if (iRes != 0)
            {
                LiberaVars();
                base.End();
            }
        }
        return iRes;
    }
    private void BorraVars()
    {
        m_uMaxDistanciaPermitida = 0;
    }
    private void LiberaVars()
    {
    }
}
