/*
 * Cursor logic for a selected character who is swimming. It chooses which cursor graphic to show
 * for whatever lies under the pointer, and it turns mouse clicks into a user order sent through
 * MandaOrden. GetCursorGrafico and EvVisor_ClickEnMundo test things in the same priority: first a
 * creature accepted by EsSensibleABicho, then a facade area the character can climb, then the
 * terrain type of the sector under the cursor. Init clears this class's variables before
 * initialising the base class, and End tears both down only while IsOk holds.
 */
using System;

public class CCursorSensibleNadandoSimple : CCursorLogicoSimple
{

    /// <summary>
    /// Does nothing; setup happens in Init.
    /// </summary>
    public CCursorSensibleNadandoSimple() { }

    /// <summary>
    /// Clears local variables before base.Init runs. Returns 1 when IsOk is false afterwards and 0
    /// on success.
    /// </summary>
    public override int Init()
    {
        this.BorraVars();

        base.Init();
        if (this.IsOk() == false)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// When IsOk is false, neither LiberaVars nor base.End runs.
    /// </summary>
    public override void End()
    {
        if (this.IsOk() == true)
        {
            this.LiberaVars();

            base.End();
        }
    }



    /// <summary>
    /// This answer decides both the cursor graphic and the click handling for the creature under
    /// the cursor.
    /// </summary>
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoManejable)
    {
        return Misc.CursorSensibleNadandoEsSensibleABicho(pBicho, pBichoManejable);
    }

    /// <summary>
    /// Callers cast the area under the cursor to CAreaFachada once this returns true.
    /// </summary>
    public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoManejable)
    {
        return Misc.CompruebaPuedeTreparPorFachada(pAreaBajoCursor, pBichoManejable);
    }

    /// <summary>
    /// Starts from DEFECTO and keeps it whenever no case below matches.
    /// </summary>
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable)
    {
        CursorGrafico.Val curGr = CursorGrafico.Val.DEFECTO;

        if (pDescPosCursor.pBichoBajoCursor != null && this.EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoManejable))
        {
            // The vehicle cursors need a habitáculo and a pass from CompruebaBichoEsConducible.
            // Any habitáculo type other than ZODIAC, LANCHA_MOTORA or ELEFANTE leaves DEFECTO.
            CHabitaculo pHabitaculo = pDescPosCursor.pBichoBajoCursor.GetHabitaculo();
            if (pHabitaculo != null && this.CompruebaBichoEsConducible(pDescPosCursor.pBichoBajoCursor, pBichoManejable))
            {
                CHabitaculo.TType HabTipo = pHabitaculo.GetTipo();
                switch (HabTipo)
                {
                    case CHabitaculo.TType.ZODIAC:
                    case CHabitaculo.TType.LANCHA_MOTORA:
                        curGr = CursorGrafico.Val.USAR_VEHICAGUA;
                        break;
                    case CHabitaculo.TType.ELEFANTE:
                        curGr = CursorGrafico.Val.USAR;
                        break;
                }
            }
            else
            {
                // Reached when the creature has no habitáculo or fails the drivability check. A
                // door shows AGUJERO only if Misc.CompruebaElModoAlEntrarEsValido agrees; other
                // types keep DEFECTO.
                TipoBicho eTipo = pDescPosCursor.pBichoBajoCursor.GetTipoBicho();
                switch (eTipo)
                {
                    case TipoBicho.TPB_PUERTA:
                        if (Misc.CompruebaElModoAlEntrarEsValido(pDescPosCursor.pBichoBajoCursor, pBichoManejable) == true)
                        {
                            curGr = CursorGrafico.Val.AGUJERO;
                        }
                        break;
                    case TipoBicho.TPB_ESCALA:
                    case TipoBicho.TPB_ESCALA_SABANA:
                        curGr = CursorGrafico.Val.USAR_ESCALA;
                        break;
                }
            }
        }
        else
        {
            // With no sector under the cursor, no terrain or facade cursor is possible.
            if (pDescPosCursor.pSector != null)
            {
                uint uSectorTipoTerreno = pDescPosCursor.pSector.GetTipoTerreno();
                if (this.EsSensibleAArea(pDescPosCursor.pAreaBajoCursor, pBichoManejable))
                {
                    CAreaFachada pAreaFachada = pDescPosCursor.pAreaBajoCursor as CAreaFachada;
                    // The base point on the facade is computed only when bit 1 of the facade flags
                    // is clear; otherwise FachMasCerca keeps what DP_NULL set.
                    TDescriptorPosicion FachMasCerca = new TDescriptorPosicion();
                    FachMasCerca.DP_NULL();
                    if ((pAreaFachada.GetFachada().GetFlags() & 1u) == 0)
                    {
                        pAreaFachada.CalcPointSobreBase(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo, ref FachMasCerca.Posicion, ref FachMasCerca.pSector);
                    }
                    // A climbable area shows ESCALAR only when the base sector has terrain type 2;
                    // a base over type 4 stays DEFECTO. Because of the else-if, a climbable area
                    // never shows NADAR.
                    if (FachMasCerca.pSector != null && FachMasCerca.pSector.GetTipoTerreno() == 2u)
                    {
                        curGr = CursorGrafico.Val.ESCALAR;
                    }
                }
                else if (uSectorTipoTerreno == 2u || uSectorTipoTerreno == 4u)
                {//es agua
                    // Types 2 and 4 both count as water; any other terrain keeps DEFECTO.
                    curGr = CursorGrafico.Val.NADAR;
                }
            }
        }
        return curGr;
    }

    /// <summary>
    /// The right button never deactivates this cursor.
    /// </summary>
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
    {
        return false;
    }

    /// <summary>
    /// Builds one order from defaults and sends it whenever both arguments are non-null. This
    /// includes event types not handled below and clicks that match no case, which still carry the
    /// default verb.
    /// </summary>
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        if (pInfoPulsacion != null && pBichoSeleccionado != null)
        {
            TOrdenUsuario Ord = new TOrdenUsuario();
            Ord.RellenaValoresPorDefecto();

            TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
            // Sentinel for a missing sector; it matches neither 2 nor 4.
            uint uSectorTipoTerreno = 0xFFFFFFFF;
            bool bCorre = false;
            if (pDescPosCursor.pSector != null)
            {
                uSectorTipoTerreno = pDescPosCursor.pSector.GetTipoTerreno();
            }

            switch (pInfoPulsacion.pEvInput.Tipo)
            {
                case TEvInput.TTipo.RIGHTUNCLICK:
                    // Releasing the right button orders the swimmer to stop.
                    Ord.m_Verbo = TOrdenUsuario.Verbo.Val.V_PARA_NADAR;
                    break;
                case TEvInput.TTipo.LEFTCLICK:
                case TEvInput.TTipo.LEFTDOUBLECLICK:
                    // A double click sets running mode. bCorre later decides whether the crouch
                    // preference is cleared or set.
                    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
                    {
                        Ord.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                        bCorre = true;
                    }
                    // Same priority as the cursor graphic. Here, though, any habitáculo yields
                    // V_MONTA_VEHICULO without the CompruebaBichoEsConducible check.
                    if (pDescPosCursor.pBichoBajoCursor != null && this.EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
                    {
                        if (pDescPosCursor.pBichoBajoCursor.GetHabitaculo() != null)
                        {
                            Ord.m_Verbo = TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO;
                        }
                        else
                        {
                            TipoBicho eTipo = pDescPosCursor.pBichoBajoCursor.GetTipoBicho();
                            switch (eTipo)
                            {
                                case TipoBicho.TPB_PUERTA:
                                    Ord.m_Verbo = TOrdenUsuario.Verbo.Val.V_USA_TRANSFER_ACUATICO;
                                    break;
                                case TipoBicho.TPB_ESCALA:
                                case TipoBicho.TPB_ESCALA_SABANA:
                                    Ord.m_Verbo = TOrdenUsuario.Verbo.Val.V_USA_ESCALA;
                                    break;
                            }
                        }
                        // The creature is stored as the target whatever verb was chosen; a
                        // creature of another type keeps the default verb.
                        Ord.u.pBicho = pDescPosCursor.pBichoBajoCursor;
                    }
                    else if (this.EsSensibleAArea(pDescPosCursor.pAreaBajoCursor, pBichoSeleccionado))
                    {
                        // The same base-point computation as in GetCursorGrafico, including the
                        // facade flag test.
                        CAreaFachada pAreaFachada = pDescPosCursor.pAreaBajoCursor as CAreaFachada;
                        TDescriptorPosicion FachMasCerca = new TDescriptorPosicion();
                        FachMasCerca.DP_NULL();
                        if ((pAreaFachada.GetFachada().GetFlags() & 1u) == 0)
                        {
                            pAreaFachada.CalcPointSobreBase(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo, ref FachMasCerca.Posicion, ref FachMasCerca.pSector);
                        }
                        // The climb order needs a base sector but, unlike the cursor, does not
                        // require terrain type 2. Without a base sector the order keeps its
                        // default verb.
                        if (FachMasCerca.pSector != null)
                        {
                            Ord.u.InfoAccesoAFachada.pFachada = pAreaFachada.GetFachada();
                            Ord.u.InfoAccesoAFachada.PosAbajo = FachMasCerca;
                            Ord.m_Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_PARED_DESDE_AGUA;
                        }
                    }
                    else if (pDescPosCursor.pSector != null)
                    {
                        // Targets the clicked world position unless a nearer valid point replaces
                        // it below.
                        Ord.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
                        Ord.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
                        if (uSectorTipoTerreno == 2u ||
                            uSectorTipoTerreno == 4u)
                        {
                            // Water terrain (2 or 4) means swim to the point.
                            Ord.m_Verbo = TOrdenUsuario.Verbo.Val.V_NADA_A_PUNTO;
                        }
                        else
                        {
                            if (pInfoPulsacion.pDescPosCursor.pSector.EsTransitable() == true)
                            {
                                // Walkable land means leave the water at that point.
                                Ord.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_AGUA_EN_PUNTO;

                                if (bCorre == true)
                                {
                                    // When running, the crouch preference is cleared, but only if
                                    // the logical state is non-zero.
                                    if (pBichoSeleccionado.GetGEL().GetEstadoLogico() != 0)
                                    {
                                        pBichoSeleccionado.QuitaFlagPreferentementeAgachado();
                                    }
                                }
                                else
                                {
                                    // When walking, crouching is preferred unless the character is
                                    // already in EL_AGACHADO.
                                    if (pBichoSeleccionado.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO)
                                    {
                                        pBichoSeleccionado.PonFlagPreferentementeAgachado();
                                    }
                                }
                            }
                            else
                            {
                                // A non-walkable click is moved to the nearest valid point from
                                // CSEC.PuntoValidoMasCercano. If none is found, the order keeps
                                // the clicked position and the default verb.
                                TVector3 Out = default(TVector3);
                                TSector pSectorOut = null;
                                if (CSEC.PuntoValidoMasCercano(pInfoPulsacion.pDescPosCursor.PosMundo, pInfoPulsacion.pDescPosCursor.pSector, ref pSectorOut, ref Out) == true)
                                {
                                    Ord.u.Pos.Posicion = Out;
                                    Ord.u.Pos.pSector = pSectorOut;
                                    // The same water or land choice is repeated on the substituted
                                    // sector. A substitute that is neither water nor walkable
                                    // leaves the default verb.
                                    if (pSectorOut.GetTipoTerreno() == 2u ||
                                        pSectorOut.GetTipoTerreno() == 4u)
                                    {
                                        Ord.m_Verbo = TOrdenUsuario.Verbo.Val.V_NADA_A_PUNTO;
                                    }
                                    else
                                    {
                                        if (pSectorOut.EsTransitable() == true)
                                        {
                                            Ord.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_AGUA_EN_PUNTO;
                                            if (bCorre == true)
                                            {
                                                // Unlike the direct case, the crouch flag here is
                                                // cleared or set without checking the logical state.
                                                pBichoSeleccionado.QuitaFlagPreferentementeAgachado();
                                            }
                                            else
                                            {
                                                pBichoSeleccionado.PonFlagPreferentementeAgachado();
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
            // Sent with false as the second argument even when no verb was chosen.
            this.MandaOrden(Ord, false);
        }
    }

    /// <summary>
    /// When reading, local variables are cleared before the base class loads its state. Returns the
    /// base result unchanged.
    /// </summary>
    public override Int32 Serialise(ISavRW _pRW)
    {
        Int32 iRet = 0;

        if (_pRW.IsReading() == true)
        {
            this.BorraVars();
        }

        iRet = base.Serialise(_pRW);

        if (this.IsOk() == true && iRet == 0)
        {
            if (iRet != 0)
            {
                this.LiberaVars();
                base.End();
            }
        }

        return iRet;

    }

    /// <summary>
    /// True only when the creature has a habitáculo with CalcNumAlemanes() equal to 0, both flag
    /// sets are non-zero, and the handler's flags report IsAnySet against the vehicle's value. For
    /// example, vehicle flags of 0 fail at once, whatever the handler's flags are.
    /// </summary>
    private bool CompruebaBichoEsConducible(CBicho pBichoBajoCursor, CBicho pBichoManejable)
    {
        bool bRet = false;
        CFlags pFlagsBichoBajoCursor = pBichoBajoCursor.GetFlagsConducible();
        CFlags pFlagsBichoManejable = pBichoManejable.GetInfoAliado().FlagsPuedeConducir;

        CHabitaculo pHabitaculo = pBichoBajoCursor.GetHabitaculo();
        if (pHabitaculo != null && pHabitaculo.CalcNumAlemanes() == 0 &&
            pFlagsBichoBajoCursor.GetVal() != 0 && pFlagsBichoManejable.GetVal() != 0
            && pFlagsBichoManejable.IsAnySet(pFlagsBichoBajoCursor.GetVal()) == true)
        {
            bRet = true;
        }
        return bRet;
    }


    /// <summary>
    /// Empty; called from Init and from Serialise when reading.
    /// </summary>
    private void BorraVars()
    {
    }

    /// <summary>
    /// Empty; called from End before base.End.
    /// </summary>
    private void LiberaVars()
    {
    }
}
