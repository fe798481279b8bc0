/*
 * Picks the cursor image and builds the click order for the selected character from what lies
 * under the mouse: another entity, a climbable wall or facade, or a sector of terrain. Init stores
 * a default cursor and two configured verbs, one for left clicks on a sector that nothing else
 * claims and one for right clicks. GetCursorGrafico and EvVisor_ClickEnMundo run parallel decision
 * chains. The first returns a CursorGrafico value through the SeleccionaCursor* and
 * GetCursorPuerta* helpers. The second fills a TOrdenUsuario through the SeleccionaVerbo* and
 * RellenaOrden* helpers and hands it to MandaOrden, with a flag telling whether its verb is listed
 * in VerbosQueDesactivanItem. Serialise writes or reads the configured fields after the base
 * class's data.
 */
using UnityEngine;
using Petardas;

/// <summary>
/// Overrides the sensitivity checks, cursor choice, right-button rule, click handling, End and
/// Serialise of CCursorLogicoSimple, and relies on it for Init, IsOk and MandaOrden.
/// </summary>
public class CCursorSensibleSimple : CCursorLogicoSimple
{
  /// <summary>
  /// Equals the length of VerbosQueDesactivanItem and the bound 4 in the scan at the end of
  /// EvVisor_ClickEnMundo; all three must agree if a verb is added to the table.
  /// </summary>
  private const uint NUMVERBOSQUEDESACTIVANITEM = 4;

  /// <summary>
  /// Cursor that GetCursorGrafico returns when none of its rules picks another one; set by Init and
  /// reset to DEFECTO by BorraVars.
  /// </summary>
  private CursorGrafico.Val m_nCursor;

  /// <summary>
  /// Stored by Init and persisted as a single byte, so the enum value must fit in 0..255 to survive
  /// a save and load.
  /// </summary>
  private CursorGrafico.Val m_nCursorActivo;

  /// <summary>
  /// Verb sent for a left click on a sector when no entity, area or water branch claimed the click;
  /// the fallback only runs while this is nonzero.
  /// </summary>
  private TOrdenUsuario.Verbo.Val m_VerboObjeto;

  /// <summary>
  /// Default right-click verb; SeleccionaVerboBotonDerecho returns it unless one of its state or
  /// flag tests picks a more specific verb.
  /// </summary>
  private TOrdenUsuario.Verbo.Val m_VerboBotonDcho;

  /// <summary>
  /// Flags given to Init and persisted by Serialise as a full uint.
  /// </summary>
  private uint m_FlagsSensibilidad;

  /// <summary>
  /// Returned as is by CompruebaBotonDerechoDesactiva, whatever character is passed.
  /// </summary>
  private bool m_bBotonDerechoDesactiva;

  /// <summary>
  /// Orders whose verb matches an entry here reach MandaOrden with bDesactivaItem set to true;
  /// EvVisor_ClickEnMundo compares the finished order's verb against each entry in turn.
  /// </summary>
  private static TOrdenUsuario.Verbo.Val[] VerbosQueDesactivanItem=new TOrdenUsuario.Verbo.Val[4]
  {
    TOrdenUsuario.Verbo.Val.V_COGE_CADAVER,
    TOrdenUsuario.Verbo.Val.V_TRANSPORTA_OBJETO,
    TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO,
    TOrdenUsuario.Verbo.Val.V_NADA_A_PUNTO
  };

  /// <summary>
  /// Leaves every field at its C# default; Init must run before use because it resets and assigns
  /// them.
  /// </summary>
  public CCursorSensibleSimple()
  {
  }

  /// <summary>
  /// Returns 0 on success and 1 otherwise, decided by IsOk and not by the base return code; the
  /// optional arguments default to no flags, no verbs and a right button that does not deactivate.
  /// </summary>
  public int Init(CursorGrafico.Val _Cursor, CursorGrafico.Val _CursorActivo, uint _FlagsSensibilidad = 0u, TOrdenUsuario.Verbo.Val _VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO, TOrdenUsuario.Verbo.Val _VerboBotonDcho = TOrdenUsuario.Verbo.Val.V_NULO, bool _bBotonDerechoDesactiva = false)
  {
    // Clearing first means a failed base Init leaves the fields at their defaults instead of
    // values from an earlier use of this object.
    BorraVars();
    // The six fields are only assigned when the base Init reports 0.
    if (base.Init() == 0)
    {
      m_nCursor = _Cursor;
      m_nCursorActivo = _CursorActivo;
      m_FlagsSensibilidad = _FlagsSensibilidad;
      m_bBotonDerechoDesactiva = _bBotonDerechoDesactiva;
      m_VerboObjeto = _VerboObjeto;
      m_VerboBotonDcho = _VerboBotonDcho;
    }
    return IsOk() ? 0 : 1;
  }

  public override void End()
  {
    // Does nothing while IsOk is false, so the release and base.End only run for an object that
    // reached a valid state.
    if (IsOk())
    {
      LiberaVars();
      base.End();
    }
  }

  /// <summary>
  /// Both GetCursorGrafico and the left-click path call this virtual, so an override changes the
  /// cursor and the order together.
  /// </summary>
  public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
  {
    return Misc.CursorSensibleAliadoEsSensibleABicho(pBicho, pBichoSeleccionado);
  }

  public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
  {
    // True when the area under the cursor is a facade or a wall the selected character can climb;
    // the click path tests the wall case first, so an area passing both is ordered as a wall.
    if (Misc.CompruebaPuedeTreparPorFachada(pAreaBajoCursor, pBichoSeleccionado) || Misc.CompruebaPuedeTreparPorMuro(pAreaBajoCursor, pBichoSeleccionado))
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Starts from m_nCursor and overwrites the result step by step, so a later matching test beats
  /// an earlier one; with no position description the default comes back unchanged.
  /// </summary>
  public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
  {
    CursorGrafico.Val result = m_nCursor;
    if (pDescPosCursor != null)
    {
      // An auto-transfer sector sets PASO, but anything the state switch below picks replaces it.
      if (pDescPosCursor.pSector != null && pDescPosCursor.pSector.EsAutoTransferPeatones())
      {
        result = CursorGrafico.Val.PASO;
      }
      // With flag 1u set on the selected character, all entity, area and terrain rules are skipped
      // and the result stays at m_nCursor or PASO.
      if (!pBichoSeleccionado.GetFlags().IsSet(1u))
      {
        CBicho pBichoBajoCursor = pDescPosCursor.pBichoBajoCursor;
        CArea pAreaBajoCursor = pDescPosCursor.pAreaBajoCursor;
        TInfoAliado Aliado = pBichoSeleccionado.GetInfoAliado();
        // Only the listed physical states change the cursor; in any other state the result is
        // m_nCursor or PASO.
        switch (pBichoSeleccionado.GetEstadoFisico())
        {
          case CBicho.TEstadoFisico.FST_ANDANDO:
          case CBicho.TEstadoFisico.FST_AGACHADO:
          case CBicho.TEstadoFisico.FST_PEGADO_PARED:
            // Entity rules take priority over a climbable area, which takes priority over
            // deep-water or underwater terrain.
            if (pBichoBajoCursor != null && EsSensibleABicho(pBichoBajoCursor, pBichoSeleccionado))
            {
              // USAR is only a starting value: any matching branch of the chain below overwrites
              // it, so an activable entity that is also usable shows the usable cursor.
              if (Misc.EsBichoActivable(pBichoBajoCursor, pBichoSeleccionado))
              {
                result = CursorGrafico.Val.USAR;
              }
              // The order of this chain decides the cursor when an entity passes several tests;
              // SeleccionaVerboOrdenConBichoBajoCursor tests in its own order, for example flag
              // 256u before EstaAtontado and flag 2048u after it.
              if (Misc.CompruebaBichoEsUsable(pBichoBajoCursor, pBichoSeleccionado, pDescPosCursor))
              {
                result = SeleccionaCursorBichoUsable(pBichoBajoCursor, pBichoSeleccionado);
              }
              else if (Misc.CompruebaBichoEsConducible(pBichoBajoCursor, pBichoSeleccionado))
              {
                result = SeleccionaCursorBichoConducible(pBichoBajoCursor, pBichoSeleccionado);
              }
              else if (Misc.CompruebaBichoEsCogible(pBichoBajoCursor, pBichoSeleccionado, pDescPosCursor))
              {
                result = SeleccionaCursorBichoCogible(pBichoBajoCursor, pBichoSeleccionado);
              }
              else if (Misc.CompruebaBichoEsExaminable(pBichoBajoCursor, pBichoSeleccionado))
              {
                result = SeleccionaCursorBichoExaminable(pBichoBajoCursor, pBichoSeleccionado);
              }
              else if (pBichoBajoCursor.GetFlagsCursor().IsSet(2048u) && !pBichoBajoCursor.GetFlags().IsSet(33554432u) && !pBichoBajoCursor.EstaMuertoOMuriendo())
              {
                result = CursorGrafico.Val.INTERACTUAR;
              }
              else if (pDescPosCursor.pBichoBajoCursor != null && pDescPosCursor.pBichoBajoCursor.GetFlagsCursor().IsSet(256u))
              {
                result = CursorGrafico.Val.INTERACTUAR;
              }
              else if (pBichoBajoCursor.EstaAtontado())
              {
                result = CursorGrafico.Val.AMORDAZAR;
              }
              else if (Misc.CompruebaBichoEsDesactivable(pBichoBajoCursor, pBichoSeleccionado))
              {
                result = CursorGrafico.Val.DESACTIVAR;
              }
              else if (Misc.CompruebaBichoEsPuertaDerribable(pBichoBajoCursor, pBichoSeleccionado))
              {
                result = GetCursorPuerta(pBichoBajoCursor, pBichoSeleccionado);
              }
            }
            else if (EsSensibleAArea(pAreaBajoCursor, pBichoSeleccionado))
            {
              result = CursorGrafico.Val.ESCALAR;
            }
            else if (pDescPosCursor.pSector != null && (pDescPosCursor.pSector.EsTerrenoAguaProfunda() || pDescPosCursor.pSector.EsTerrenoSubmarino()) && Aliado != null && Aliado.FlagsPuedo.IsSet(4u))
            {
              result = CursorGrafico.Val.NADAR;
            }
            break;
          // While carrying something, only doors, sector doors and the drop targets below change
          // the cursor.
          case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
            if (pBichoBajoCursor != null && EsSensibleABicho(pBichoBajoCursor, pBichoSeleccionado))
            {
              // Doors use the same GetCursorPuerta and GetCursorPuertaSector as the usable path,
              // but without the FlagsPuedeUsar tests that SeleccionaCursorBichoUsable applies
              // first.
              if (pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_PUERTA)
              {
                result = GetCursorPuerta(pBichoBajoCursor, pBichoSeleccionado);
              }
              else if (pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_PUERTASECTOR)
              {
                result = GetCursorPuertaSector(pBichoBajoCursor, pBichoSeleccionado);
              }
              else if (pBichoBajoCursor.GetFlagsUsable().IsSet(33554432u) && Aliado.pAlemanAlQueTransporto != null && pBichoSeleccionado.GetInfoAliado().pAlemanAlQueTransporto.EstaMuerto())
              {
                result = CursorGrafico.Val.DESCOGER;
              }
            }
            else if (pDescPosCursor != null && pDescPosCursor.pSector != null && pDescPosCursor.pSector.EsTerrenoAguaProfunda() && Aliado.pAlemanAlQueTransporto != null && pBichoSeleccionado.GetInfoAliado().pAlemanAlQueTransporto.EstaMuerto())
            {
              result = CursorGrafico.Val.DESCOGER;
            }
            break;
          // While in FST_PASANDO_CANALON, only a window under the cursor changes it, to SALTVEN.
          case CBicho.TEstadoFisico.FST_PASANDO_CANALON:
            if (pBichoBajoCursor != null && pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_VENTANA)
            {
              result = CursorGrafico.Val.SALTVEN;
            }
            break;
        }
      }
    }
    return result;
  }

  /// <summary>
  /// The answer is fixed by Init or Serialise and does not depend on the character passed in.
  /// </summary>
  public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
  {
    return m_bBotonDerechoDesactiva;
  }

  /// <summary>
  /// Builds one TOrdenUsuario per click and, past the early return, always passes it to MandaOrden,
  /// even when no verb was chosen; input types other than the three handled below send the defaults
  /// from RellenaValoresPorDefecto.
  /// </summary>
  public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
  {
    TOrdenUsuario tOrdenUsuario = new TOrdenUsuario();
    tOrdenUsuario.RellenaValoresPorDefecto();
    // No order is sent when the input or the character is missing, when the character is in either
    // habitaculo state, or while GetTransferPorElQueMiro returns a transfer.
    if (pInfoPulsacion == null || pBichoSeleccionado == null || pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENHABITACULO || pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO || pBichoSeleccionado.GetTransferPorElQueMiro() != null)
    {
      return;
    }
    TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
    TInfoAliado pAliado = pBichoSeleccionado.GetInfoAliado();
    // A double click only adds the CORRE mode; the verb comes from the same left-click branch as a
    // single click, which passes the running state on to verb selection.
    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
    {
      tOrdenUsuario.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
    }
    switch (pInfoPulsacion.pEvInput.Tipo)
    {
      // The right button acts on release, with the verb from SeleccionaVerboBotonDerecho.
      case TEvInput.TTipo.RIGHTUNCLICK:
        tOrdenUsuario.m_Verbo = SeleccionaVerboBotonDerecho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado);
        break;
      case TEvInput.TTipo.LEFTCLICK:
      case TEvInput.TTipo.LEFTDOUBLECLICK:
        // With general flag 262144u set, a left click always yields one of the two
        // V_SAL_DEL_ESCONDITE verbs and none of the entity, area or water branches run.
        if (pAliado.FlagsGenerales.IsSet(262144u))
        {
          pAliado = pBichoSeleccionado.GetInfoAliado();
          CBicho pBichoEscondite = pAliado.pBichoEscondite;
          // The angled verb is only used when the clicked sector shares a scenario with the hiding
          // spot's sector; otherwise the plain verb is sent with no angle.
          if (pDescPosCursor.pSector != null && Misc.CompruebaSectoresPertenecenAlMismoEscenario(pDescPosCursor.pSector, pBichoEscondite.GetSector()))
          {
            pAliado = pBichoSeleccionado.GetInfoAliado();
            pBichoEscondite = pAliado.pBichoEscondite;
            TVector3 Pos = pBichoEscondite.GetPos();
            TVector3 dirSalida = default(TVector3);
            // SubVector is given the clicked world point and the hiding spot's position, and
            // SetFromVector then reads only x and y of the result, so height plays no part in the
            // exit angle.
            GlobalMembers.SubVector(ref dirSalida, pDescPosCursor.PosMundo, Pos);
            TAngulo pAngulo = default(TAngulo);
            pAngulo.SetFromVector(dirSalida.x, dirSalida.y);
            tOrdenUsuario.u.Angulo.CopyFrom(pAngulo);
            tOrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE_CON_ANGULO;
          }
          else
          {
            tOrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE;
          }
        }
        else
        {
          // Marks that a branch claimed the click; it blocks the m_VerboObjeto fallback even when
          // that branch left the verb unset, as with a door that fails CompruebaPuertaEsUsable.
          bool bOrdenAsignada = false;
          if (pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
          {
            bOrdenAsignada = true;
            // A door only gets a target and verb when it is usable; any other sensitive entity
            // always gets them, although the chosen verb may still be V_NULO.
            if (pDescPosCursor.pBichoBajoCursor.GetTipoBicho() != TipoBicho.TPB_PUERTA || Misc.CompruebaPuertaEsUsable(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
            {
              tOrdenUsuario.u.pBicho = pDescPosCursor.pBichoBajoCursor;
              tOrdenUsuario.m_Verbo = SeleccionaVerboOrdenConBichoBajoCursor(pBichoSeleccionado, pDescPosCursor, tOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
            }
          }
          else if (EsSensibleAArea(pDescPosCursor.pAreaBajoCursor, pBichoSeleccionado))
          {
            // The wall test wins here although EsSensibleAArea tests the facade first; the facade
            // builder is only called when the wall test failed.
            if (Misc.CompruebaPuedeTreparPorMuro(pDescPosCursor.pAreaBajoCursor, pBichoSeleccionado))
            {
              RellenaOrdenUsuarioConClickIzquierdoEnMuro(tOrdenUsuario, pDescPosCursor, pBichoSeleccionado);
            }
            else
            {
              RellenaOrdenUsuarioConClickIzquierdoEnFachada(tOrdenUsuario, pDescPosCursor, pBichoSeleccionado);
            }
            bOrdenAsignada = true;
          }
          else if (pDescPosCursor.pSector != null && (pDescPosCursor.pSector.EsTerrenoAguaProfunda() || pDescPosCursor.pSector.EsTerrenoSubmarino()) && pAliado != null)
          {
            // Dropping the carried character needs deep water, not just underwater terrain, and a
            // carried character for which EstaMuerto or EstaAmordazado holds; it is tested before
            // swimming, so it wins when both apply.
            if (pAliado.pAlemanAlQueTransporto != null && pDescPosCursor.pSector.EsTerrenoAguaProfunda() && (pBichoSeleccionado.GetInfoAliado().pAlemanAlQueTransporto.EstaMuerto() || pBichoSeleccionado.GetInfoAliado().pAlemanAlQueTransporto.EstaAmordazado()))
            {
              bOrdenAsignada = true;
              tOrdenUsuario.u.Pos.Posicion = pDescPosCursor.PosMundo;
              tOrdenUsuario.u.Pos.pSector = pDescPosCursor.pSector;
              // V_TIRA_MUERTO_A_POS is not in VerbosQueDesactivanItem while V_NADA_A_PUNTO is, so
              // only the swimming order below sets bDesactivaItem.
              tOrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO_A_POS;
            }
            else if (pAliado.FlagsPuedo.IsSet(4u))
            {
              bOrdenAsignada = true;
              tOrdenUsuario.u.Pos.Posicion = pDescPosCursor.PosMundo;
              tOrdenUsuario.u.Pos.pSector = pDescPosCursor.pSector;
              tOrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_NADA_A_PUNTO;
            }
          }
          // Fallback for an unclaimed click: the configured verb is aimed at the clicked point and
          // sector, but only in the eleven physical states listed; in any other state the verb
          // keeps its default.
          if (!bOrdenAsignada && pDescPosCursor.pSector != null && m_VerboObjeto != 0)
          {
            switch (pBichoSeleccionado.GetEstadoFisico())
            {
              case CBicho.TEstadoFisico.FST_ANDANDO:
              case CBicho.TEstadoFisico.FST_AGACHADO:
              case CBicho.TEstadoFisico.FST_PEGADO_PARED:
              case CBicho.TEstadoFisico.FST_ARRODILLADO:
              case CBicho.TEstadoFisico.FST_TUMBADO:
              case CBicho.TEstadoFisico.FST_VENTANA_ABAJO:
              case CBicho.TEstadoFisico.FST_VENTANA_LATERAL:
              case CBicho.TEstadoFisico.FST_PARAPETADO_LATERAL:
              case CBicho.TEstadoFisico.FST_PARAPETADO_ABAJO:
              case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
              case CBicho.TEstadoFisico.FST_VIGILANDO_VENTANA:
                tOrdenUsuario.u.Pos.Posicion = pDescPosCursor.PosMundo;
                tOrdenUsuario.u.Pos.pSector = pDescPosCursor.pSector;
                tOrdenUsuario.m_Verbo = m_VerboObjeto;
                break;
            }
          }
        }
        break;
    }
    // Linear scan that stops after the first match. Example: V_NADA_A_PUNTO matches at index 3 and
    // sets bDesactivaItem to true, while V_NULO matches no entry and leaves it false.
    int nVerbo = 0;
    bool bDesactivaItem = false;
    for (; nVerbo < 4 && !bDesactivaItem; nVerbo++)
    {
      if (VerbosQueDesactivanItem[nVerbo] == tOrdenUsuario.m_Verbo)
      {
        bDesactivaItem = true;
      }
    }
    // Sent whatever its verb, V_NULO included.
    MandaOrden(tOrdenUsuario, bDesactivaItem);
  }

  /// <summary>
  /// The base data comes first, then the six fields in a fixed order and width; reading and writing
  /// share this code, so any change here changes the save format both ways.
  /// </summary>
  public override int Serialise(ISavRW _pRW)
  {
    int result = 0;
    if (_pRW.IsReading())
    {
      // On load the fields are reset first, so a failed base read leaves defaults and not stale
      // values.
      BorraVars();
    }
    result = base.Serialise(_pRW);
    // The fields are only read or written when the base call returned 0 and IsOk holds; otherwise
    // the stream holds only base data.
    if (IsOk() && result == 0)
    {
      // Cursors pass through one byte and verbs through a 16-bit short, so values outside those
      // ranges would not come back unchanged after the casts.
      m_nCursor = (CursorGrafico.Val)_pRW.savType((byte)m_nCursor);
      m_nCursorActivo = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorActivo);
      m_VerboObjeto = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboObjeto);
      m_VerboBotonDcho = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboBotonDcho);
      m_FlagsSensibilidad = _pRW.savType(m_FlagsSensibilidad);
      m_bBotonDerechoDesactiva = _pRW.savType(m_bBotonDerechoDesactiva);
    }
    return result;
  }

  /// <summary>
  /// Common reset used by Init and by Serialise before reading.
  /// </summary>
  private void BorraVars()
  {
    m_nCursor = CursorGrafico.Val.DEFECTO;
    m_nCursorActivo = CursorGrafico.Val.DEFECTO;
    m_FlagsSensibilidad = 0u;
    m_bBotonDerechoDesactiva = false;
    m_VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO;
    m_VerboBotonDcho = TOrdenUsuario.Verbo.Val.V_NULO;
  }

  private void LiberaVars()
  {
  }

  /// <summary>
  /// Three tiers: a boardable habitaculo, then cursor flag 16384u, then a switch on the entity
  /// type; FLECHA is returned when the chosen tier's case sets nothing.
  /// </summary>
  private CursorGrafico.Val SeleccionaCursorBichoUsable(CBicho pBichoBajoCursor, CBicho pBichoManejable)
  {
    CursorGrafico.Val result = CursorGrafico.Val.FLECHA;
    TInfoAliado Aliado = pBichoManejable.GetInfoAliado();
    CHabitaculo habitaculo = pBichoBajoCursor.GetHabitaculo();
    // A habitaculo counts only when the entity is not a TPB_ASIENTOESCONDITE and either
    // CalcNumAlemanes returns 0 or EsMontableAunHabiendoAlemanes is true; otherwise the entity
    // falls through to the flag and type checks.
    if (habitaculo != null && pBichoBajoCursor.GetTipoBicho() != TipoBicho.TPB_ASIENTOESCONDITE && (habitaculo.CalcNumAlemanes() == 0 || habitaculo.EsMontableAunHabiendoAlemanes()))
    {
      switch (habitaculo.GetTipo())
      {
        // CAMA keeps FLECHA, ASCENSOR shows USAR only while TengoIniciativaMovimiento is false,
        // and TANQUE_ANFIBIO is not listed here, so it takes the default USAR, unlike in
        // SeleccionaCursorBichoConducible.
        case CHabitaculo.TType.CAMA:
          break;
        case CHabitaculo.TType.CAMION:
        case CHabitaculo.TType.TANQUE:
        case CHabitaculo.TType.WILLIS:
          result = CursorGrafico.Val.USAR_VEHICT;
          break;
        case CHabitaculo.TType.ZODIAC:
        case CHabitaculo.TType.LANCHA_MOTORA:
          result = CursorGrafico.Val.USAR_VEHICAGUA;
          break;
        case CHabitaculo.TType.ASCENSOR:
          if (!pBichoBajoCursor.GetMotor().TengoIniciativaMovimiento())
          {
            result = CursorGrafico.Val.USAR;
          }
          break;
        default:
          result = CursorGrafico.Val.USAR;
          break;
      }
    }
    else if (pBichoBajoCursor.GetFlagsCursor().IsSet(16384u))
    {
      if (pBichoManejable.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_TENAZAS) != null)
      {
        result = CursorGrafico.Val.TENAZAS;
      }
      else
      {
        result = CursorGrafico.Val.CONTENAZAS;
      }
    }
    else
    {
      switch (pBichoBajoCursor.GetTipoBicho())
      {
        case TipoBicho.TPB_INTERRUPTOR:
          result = CursorGrafico.Val.USAR;
          break;
        case TipoBicho.TPB_ACCESOCABLE:
        case TipoBicho.TPB_POSTE:
          result = CursorGrafico.Val.TREPAR_POSTE;
          break;
        case TipoBicho.TPB_PUERTA:
          // A door needs flag 4u in FlagsPuedeUsar; without it the cursor stays FLECHA.
          if (Aliado.FlagsPuedeUsar.IsSet(4u))
          {
            result = GetCursorPuerta(pBichoBajoCursor, pBichoManejable);
          }
          break;
        case TipoBicho.TPB_VENTANA:
          if (Misc.CompruebaPuedeSaltarPorVentana(pBichoBajoCursor, pBichoManejable) || Misc.CompruebaPuedeColarsePorVentana(pBichoBajoCursor, pBichoManejable))
          {
            result = CursorGrafico.Val.SALTVEN;
          }
          break;
        case TipoBicho.TPB_ESCALA:
        case TipoBicho.TPB_ESCALA_ENROLLABLE:
        case TipoBicho.TPB_ESCALA_SABANA:
          result = CursorGrafico.Val.USAR_ESCALA;
          break;
        case TipoBicho.TPB_GANCHO:
          result = CursorGrafico.Val.USAR_ESCALA;
          break;
        case TipoBicho.TPB_TRAMPOLIN:
          result = CursorGrafico.Val.TIRARSE;
          break;
        // Hiding spots of all three types share one rule: nothing changes while general flag
        // 262144u is set or the info is missing; ESCONDERSE needs free places and either a spot
        // not EsParaCanijos or a character with flag 1024u; otherwise NESCONDERSE. Example: a spot
        // with 0 free places shows NESCONDERSE even to a character with flag 1024u.
        case TipoBicho.TPB_ESCONDITE:
          {
            TInfoEscondite infoEscondite = (TInfoEscondite)pBichoBajoCursor.GetInfoEspecial();
            if (infoEscondite != null && !Aliado.FlagsGenerales.IsSet(262144u))
            {
              if (infoEscondite.GetNumSitiosLibres() != 0)
              {
                if (infoEscondite.EsParaCanijos())
                {
                  if (pBichoManejable.GetFlags().IsSet(1024u))
                  {
                    result = CursorGrafico.Val.ESCONDERSE;
                  }
                  else
                  {
                    result = CursorGrafico.Val.NESCONDERSE;
                  }
                }
                else
                {
                  result = CursorGrafico.Val.ESCONDERSE;
                }
              }
              else
              {
                result = CursorGrafico.Val.NESCONDERSE;
              }
            }
            break;
          }
        // Same rule as TPB_ESCONDITE, read from TInfoEsconditeFosa.
        case TipoBicho.TPB_ESCONDITEFOSA:
          {
            TInfoEsconditeFosa infoFosa = (TInfoEsconditeFosa)pBichoBajoCursor.GetInfoEspecial();
            if (infoFosa != null && !Aliado.FlagsGenerales.IsSet(262144u))
            {
              if (infoFosa.GetNumSitiosLibres() != 0)
              {
                if (infoFosa.EsParaCanijos())
                {
                  if (pBichoManejable.GetFlags().IsSet(1024u))
                  {
                    result = CursorGrafico.Val.ESCONDERSE;
                  }
                  else
                  {
                    result = CursorGrafico.Val.NESCONDERSE;
                  }
                }
                else
                {
                  result = CursorGrafico.Val.ESCONDERSE;
                }
              }
              else
              {
                result = CursorGrafico.Val.NESCONDERSE;
              }
            }
            break;
          }
        // Same rule again, read from TInfoAsientoEscondite; this type reaches the switch because
        // the habitaculo tier excludes it.
        case TipoBicho.TPB_ASIENTOESCONDITE:
          {
            TInfoAsientoEscondite infoAsiento = (TInfoAsientoEscondite)pBichoBajoCursor.GetInfoEspecial();
            if (infoAsiento != null && !Aliado.FlagsGenerales.IsSet(262144u))
            {
              if (infoAsiento.GetNumSitiosLibres() != 0)
              {
                if (infoAsiento.EsParaCanijos())
                {
                  if (pBichoManejable.GetFlags().IsSet(1024u))
                  {
                    result = CursorGrafico.Val.ESCONDERSE;
                  }
                  else
                  {
                    result = CursorGrafico.Val.NESCONDERSE;
                  }
                }
                else
                {
                  result = CursorGrafico.Val.ESCONDERSE;
                }
              }
              else
              {
                result = CursorGrafico.Val.NESCONDERSE;
              }
            }
            break;
          }
        case TipoBicho.TPB_PUERTASECTOR:
          {
            // Sector doors need flag 4194304u in FlagsPuedeUsar; otherwise the cursor stays
            // FLECHA.
            bool bPuedeUsar = false;
            if (pBichoManejable.GetInfoAliado().FlagsPuedeUsar.IsSet(4194304u))
            {
              bPuedeUsar = true;
            }
            if (bPuedeUsar)
            {
              result = GetCursorPuertaSector(pBichoBajoCursor, pBichoManejable);
            }
            break;
          }
        case TipoBicho.TPB_RADIO:
        case TipoBicho.TPB_RADIO_SIMPLE:
          result = CursorGrafico.Val.USAR;
          break;
        case TipoBicho.TPB_ACCESOESCALA:
          result = CursorGrafico.Val.USAR_ESCALA;
          break;
        case TipoBicho.TPB_CAJAFUERTE:
          {
            TInfoCajaFuerte infoCajaFuerte = (TInfoCajaFuerte)pBichoBajoCursor.GetInfoEspecial();
            // GANZUA only for a closed safe when FlagsLleva has flag number 30; that same flag
            // number gates every GANZUA cursor and every V_FUERZA_CERRADURA verb in this class.
            if (infoCajaFuerte != null && !infoCajaFuerte.bAbierta && Aliado.FlagsLleva.IsSetFlagNum(30))
            {
              result = CursorGrafico.Val.GANZUA;
            }
            break;
          }
        case TipoBicho.TPB_CAJA:
        case TipoBicho.TPB_CAJA_GRANADAS:
          {
            TInfoCaja infoCaja = (TInfoCaja)pBichoBajoCursor.GetInfoEspecial();
            if (infoCaja != null && infoCaja.EstaCerradaConLlaves() && Aliado.FlagsLleva.IsSetFlagNum(30))
            {
              result = CursorGrafico.Val.GANZUA;
            }
            break;
          }
        case TipoBicho.TPB_TELEFONO:
          {
            TInfoTelefono infoTelefono = (TInfoTelefono)pBichoBajoCursor.GetInfoEspecial();
            // A telephone shows USAR only while bOcupado is false; missing info leaves FLECHA.
            if (infoTelefono != null && !infoTelefono.bOcupado)
            {
              result = CursorGrafico.Val.USAR;
            }
            break;
          }
        // Any unlisted type shows USAR when activable and SENSIBLE otherwise, so it never returns
        // FLECHA.
        default:
          if (Misc.EsBichoActivable(pBichoBajoCursor, pBichoManejable))
          {
            result = CursorGrafico.Val.USAR;
          }
          else
          {
            result = CursorGrafico.Val.SENSIBLE;
          }
          break;
      }
    }
    return result;
  }

  private CursorGrafico.Val SeleccionaCursorBichoCogible(CBicho pBichoBajoCursor, CBicho pBichoManejable)
  {
    CursorGrafico.Val result;
    // Entities with grid info show COGER_ACT when they fit in the inventory or Misc.GetArmaSumable
    // finds a weapon to merge with, and COGER otherwise; entities without grid info always show
    // COGER_ACT. Example: a full inventory and no matching weapon gives COGER.
    if (pBichoBajoCursor.GetInfoBichoEnCuadricula() != null)
    {
      result = ((!pBichoManejable.CompruebaSiCabeEnInventario(pBichoBajoCursor) && Misc.GetArmaSumable(pBichoManejable, pBichoBajoCursor) == null) ? CursorGrafico.Val.COGER : CursorGrafico.Val.COGER_ACT);
    }
    else
    {
      result = CursorGrafico.Val.COGER_ACT;
    }
    return result;
  }

  /// <summary>
  /// USAR_VEHICT is the starting value and is kept when there is no habitaculo, or when
  /// CalcNumAlemanes is above 0 and EsMontableAunHabiendoAlemanes is false.
  /// </summary>
  private CursorGrafico.Val SeleccionaCursorBichoConducible(CBicho pBichoBajoCursor, CBicho pBichoManejable)
  {
    CursorGrafico.Val result = CursorGrafico.Val.USAR_VEHICT;
    TInfoAliado Aliado = pBichoManejable.GetInfoAliado();
    CHabitaculo habitaculo = pBichoBajoCursor.GetHabitaculo();
    if (habitaculo != null)
    {
      if (habitaculo.CalcNumAlemanes() == 0 || habitaculo.EsMontableAunHabiendoAlemanes())
      {
        switch (habitaculo.GetTipo())
        {
          case CHabitaculo.TType.CAMION:
          case CHabitaculo.TType.TANQUE:
          case CHabitaculo.TType.TANQUE_ANFIBIO:
          case CHabitaculo.TType.WILLIS:
            result = CursorGrafico.Val.USAR_VEHICT;
            break;
          case CHabitaculo.TType.ZODIAC:
          case CHabitaculo.TType.LANCHA_MOTORA:
            result = CursorGrafico.Val.USAR_VEHICAGUA;
            break;
          // An ascensor whose motor has movement initiative shows FLECHA here instead of keeping
          // the starting value.
          case CHabitaculo.TType.ASCENSOR:
            if (!pBichoBajoCursor.GetMotor().TengoIniciativaMovimiento())
            {
              result = CursorGrafico.Val.USAR;
            }
            else
            {
              result = CursorGrafico.Val.FLECHA;
            }
            break;
          default:
            result = CursorGrafico.Val.USAR;
            break;
        }
      }
    }
    return result;
  }

  /// <summary>
  /// ECAJA for an open safe, a box not locked with keys and any cabinet; TPB_CAJA_GRANADAS is not
  /// listed, so it always shows FLECHA here.
  /// </summary>
  private CursorGrafico.Val SeleccionaCursorBichoExaminable(CBicho pBichoBajoCursor, CBicho pBichoManejable)
  {
    CursorGrafico.Val result = CursorGrafico.Val.FLECHA;
    switch (pBichoBajoCursor.GetTipoBicho())
    {
      case TipoBicho.TPB_CAJAFUERTE:
        if (((TInfoCajaFuerte)pBichoBajoCursor.GetInfoEspecial()).bAbierta)
        {
          result = CursorGrafico.Val.ECAJA;
        }
        break;
      case TipoBicho.TPB_CAJA:
        if (!((TInfoCaja)pBichoBajoCursor.GetInfoEspecial()).EstaCerradaConLlaves())
        {
          result = CursorGrafico.Val.ECAJA;
        }
        break;
      case TipoBicho.TPB_ARMARIO:
        result = CursorGrafico.Val.ECAJA;
        break;
    }
    return result;
  }

  /// <summary>
  /// Verb counterpart of the entity rules in GetCursorGrafico: V_ACTUAR_SOBRE is the starting value
  /// for an activable entity, and the else-if chain replaces it only where a branch assigns, so
  /// conditional branches can leave V_ACTUAR_SOBRE or V_NULO in place.
  /// </summary>
  private TOrdenUsuario.Verbo.Val SeleccionaVerboOrdenConBichoBajoCursor(CBicho pBichoSeleccionado, TDescPosicionCursor pDescPosCursor, bool bCorriendo)
  {
    CBicho pBichoBajoCursor = pDescPosCursor.pBichoBajoCursor;
    TOrdenUsuario.Verbo.Val result = TOrdenUsuario.Verbo.Val.V_NULO;
    TInfoAliado Aliado = pBichoSeleccionado.GetInfoAliado();
    CFlags flagsPuedeConducir = Aliado.FlagsPuedeConducir;
    CFlags flagsConducible = pBichoBajoCursor.GetFlagsConducible();
    bool bPuertaDerribable = Misc.CompruebaBichoEsPuertaDerribable(pBichoBajoCursor, pBichoSeleccionado);
    TipoBicho tipoBicho = pBichoBajoCursor.GetTipoBicho();
    if (Misc.EsBichoActivable(pBichoBajoCursor, pBichoSeleccionado))
    {
      result = TOrdenUsuario.Verbo.Val.V_ACTUAR_SOBRE;
    }
    // A breakable door goes down the usable path even when CompruebaBichoEsUsable fails, which is
    // how SeleccionaVerboOrdenConBichoUsableBajoCursor can reach V_DERRIBAR_PUERTA.
    if (bPuertaDerribable || Misc.CompruebaBichoEsUsable(pBichoBajoCursor, pBichoSeleccionado, pDescPosCursor))
    {
      result = SeleccionaVerboOrdenConBichoUsableBajoCursor(pBichoBajoCursor, pBichoSeleccionado, bCorriendo);
    }
    else if (flagsPuedeConducir.GetVal() != 0 && flagsConducible.GetVal() != 0 && flagsPuedeConducir.IsAnySet(flagsConducible.GetVal()))
    {
      result = SeleccionaVerboOrdenConBichoConducibleBajoCursor(pBichoBajoCursor, pBichoSeleccionado);
    }
    else if (Misc.CompruebaBichoEsCogible(pBichoBajoCursor, pBichoSeleccionado, pDescPosCursor))
    {
      result = SeleccionaVerboOrdenConBichoCogibleBajoCursor(pBichoBajoCursor, pBichoSeleccionado);
    }
    else if (pBichoBajoCursor.GetFlagsCursor().IsSet(256u) && Aliado.FlagsPuedo.IsSet(1u))
    {
      result = TOrdenUsuario.Verbo.Val.V_LIBERACHUSMA;
    }
    else if (pBichoBajoCursor.EstaAtontado())
    {
      result = TOrdenUsuario.Verbo.Val.V_AMORDAZA;
    }
    else if (pBichoBajoCursor.GetFlagsCursor().IsSet(2048u) && !pBichoBajoCursor.GetFlags().IsSet(33554432u))
    {
      result = TOrdenUsuario.Verbo.Val.V_INTERACTUO_CONTIGO;
    }
    else if (Misc.CompruebaBichoEsDesactivable(pBichoBajoCursor, pBichoSeleccionado))
    {
      result = TOrdenUsuario.Verbo.Val.V_DESACTIVA_DETONADOR;
    }
    else
    {
      // Remaining types: cabinets are examined; boxes are examined when unlocked or forced when
      // locked and flag number 30 is carried; safes are examined when open or forced when closed
      // with that flag; every other type keeps the starting verb.
      switch (tipoBicho)
      {
        case TipoBicho.TPB_ARMARIO:
          result = TOrdenUsuario.Verbo.Val.V_EXAMINA_BICHO;
          break;
        case TipoBicho.TPB_CAJA:
        case TipoBicho.TPB_CAJA_GRANADAS:
          if (((TInfoCaja)pBichoBajoCursor.GetInfoEspecial()).EstaCerradaConLlaves())
          {
            if (Aliado.FlagsLleva.IsSetFlagNum(30))
            {
              result = TOrdenUsuario.Verbo.Val.V_FUERZA_CERRADURA;
            }
          }
          else
          {
            result = TOrdenUsuario.Verbo.Val.V_EXAMINA_BICHO;
          }
          break;
        case TipoBicho.TPB_CAJAFUERTE:
          {
            TInfoCajaFuerte infoCajaFuerte = (TInfoCajaFuerte)pBichoBajoCursor.GetInfoEspecial();
            if (infoCajaFuerte != null)
            {
              if (infoCajaFuerte.bAbierta)
              {
                result = TOrdenUsuario.Verbo.Val.V_EXAMINA_BICHO;
              }
              else if (Aliado.FlagsLleva.IsSetFlagNum(30))
              {
                result = TOrdenUsuario.Verbo.Val.V_FUERZA_CERRADURA;
              }
            }
            break;
          }
      }
    }
    return result;
  }

  /// <summary>
  /// Same three tiers as SeleccionaCursorBichoUsable, habitaculo, flag 16384u, then entity type,
  /// returning V_NULO wherever the matching case assigns nothing.
  /// </summary>
  private TOrdenUsuario.Verbo.Val SeleccionaVerboOrdenConBichoUsableBajoCursor(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado, bool bCorriendo)
  {
    TOrdenUsuario.Verbo.Val result = TOrdenUsuario.Verbo.Val.V_NULO;
    CHabitaculo habitaculo = pBichoBajoCursor.GetHabitaculo();
    if (habitaculo != null && pBichoBajoCursor.GetTipoBicho() != TipoBicho.TPB_ASIENTOESCONDITE && (habitaculo.CalcNumAlemanes() == 0 || habitaculo.EsMontableAunHabiendoAlemanes()))
    {
      switch (habitaculo.GetTipo())
      {
        // TANQUE and WILLIS give V_USA_ARMA_ESTATICA, ASCENSOR gives V_USA_ASCENSOR only while
        // TengoIniciativaMovimiento is false, and every other habitaculo type, CAMA included,
        // gives V_MONTA_VEHICULO, which is one of the verbs in VerbosQueDesactivanItem.
        case CHabitaculo.TType.TANQUE:
        case CHabitaculo.TType.WILLIS:
          result = TOrdenUsuario.Verbo.Val.V_USA_ARMA_ESTATICA;
          break;
        case CHabitaculo.TType.ASCENSOR:
          if (!pBichoBajoCursor.GetMotor().TengoIniciativaMovimiento())
          {
            result = TOrdenUsuario.Verbo.Val.V_USA_ASCENSOR;
          }
          break;
        default:
          result = TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO;
          break;
      }
    }
    else
    {
      // Cursor flag 16384u ends the search here: V_CORTA_ALAMBRADA with TPB_TENAZAS in the
      // inventory and V_NULO without, whatever the entity type.
      if (pBichoBajoCursor.GetFlagsCursor().IsSet(16384u))
      {
        if (pBichoSeleccionado.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_TENAZAS) != null)
        {
          result = TOrdenUsuario.Verbo.Val.V_CORTA_ALAMBRADA;
        }
        return result;
      }
      TInfoAliado Aliado = pBichoSeleccionado.GetInfoAliado();
      TipoBicho tipoBicho = pBichoBajoCursor.GetTipoBicho();
      switch (tipoBicho)
      {
        case TipoBicho.TPB_INTERRUPTOR:
          result = TOrdenUsuario.Verbo.Val.V_USA_INTERRUPTOR;
          break;
        case TipoBicho.TPB_PUERTA:
          {
            TInfoPuerta infoPuerta = (TInfoPuerta)pBichoBajoCursor.GetInfoEspecial();
            if (infoPuerta != null)
            {
              pBichoSeleccionado.GetInfoAliado();
              // Door verbs need CompruebaElModoAlEntrarEsValido; after that, IsInvulnerable or
              // IsInvulnerableProtas gives V_USA_TRANSFER past every lock and seal.
              if (Misc.CompruebaElModoAlEntrarEsValido(pBichoBajoCursor, pBichoSeleccionado))
              {
                if (Globals.g_pJuego.IsInvulnerable() || Globals.g_pJuego.IsInvulnerableProtas())
                {
                  result = TOrdenUsuario.Verbo.Val.V_USA_TRANSFER;
                }
                else if (Misc.CompruebaBichoEsPuertaDerribable(pBichoBajoCursor, pBichoSeleccionado))
                {
                  result = TOrdenUsuario.Verbo.Val.V_DERRIBAR_PUERTA;
                }
                else if (infoPuerta.EstaSellada())
                {
                  if (pBichoSeleccionado.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_SOPLETE) != null)
                  {
                    result = TOrdenUsuario.Verbo.Val.V_ABRE_CON_SOPLETE;
                  }
                }
                else if (infoPuerta.EstaCerradaConLLave())
                {
                  if (infoPuerta.EsForzable() && pBichoSeleccionado.GetInfoAliado().FlagsLleva.IsSetFlagNum(30))
                  {
                    result = TOrdenUsuario.Verbo.Val.V_FUERZA_CERRADURA;
                  }
                }
                else if (infoPuerta.EstaCandada())
                {
                  // EstaCandada doors need flag number 48 in FlagsLleva, the same number the
                  // sector-door case uses.
                  if (pBichoSeleccionado.GetInfoAliado().FlagsLleva.IsSetFlagNum(48))
                  {
                    result = TOrdenUsuario.Verbo.Val.V_ABRE_CON_LLAVE;
                  }
                }
                else
                {
                  result = TOrdenUsuario.Verbo.Val.V_USA_TRANSFER;
                }
              }
            }
            break;
          }
        case TipoBicho.TPB_VENTANA:
          // From a gutter the character always gets V_CUELATE_POR_TRANSFER_DESDE_CANALON;
          // otherwise jumping is tried before slipping through, and the jump verb is chosen by
          // Misc with the running state.
          if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CANALON)
          {
            result = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_DESDE_CANALON;
          }
          else if (Misc.CompruebaPuedeSaltarPorVentana(pBichoBajoCursor, pBichoSeleccionado))
          {
            result = Misc.SeleccionaVerboSaltoPorVentana(pBichoSeleccionado, pBichoBajoCursor, bCorriendo);
          }
          else if (Misc.CompruebaPuedeColarsePorVentana(pBichoBajoCursor, pBichoSeleccionado))
          {
            result = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER;
          }
          break;
        case TipoBicho.TPB_ESCALA:
        case TipoBicho.TPB_ESCALA_ENROLLABLE:
        case TipoBicho.TPB_ESCALA_SABANA:
          result = TOrdenUsuario.Verbo.Val.V_USA_ESCALA;
          break;
        case TipoBicho.TPB_GANCHO:
          result = TOrdenUsuario.Verbo.Val.V_USA_GARFIO;
          break;
        case TipoBicho.TPB_ACCESOESCALA:
          result = TOrdenUsuario.Verbo.Val.V_USA_ACCESO_A_ESCALA;
          break;
        case TipoBicho.TPB_POSTE:
          result = TOrdenUsuario.Verbo.Val.V_USA_POSTE_CON_CABLE;
          break;
        case TipoBicho.TPB_CAJAFUERTE:
          {
            TInfoCajaFuerte infoCajaFuerte = (TInfoCajaFuerte)pBichoBajoCursor.GetInfoEspecial();
            if (infoCajaFuerte != null)
            {
              if (!infoCajaFuerte.bAbierta)
              {
                if (Aliado.FlagsLleva.IsSetFlagNum(30))
                {
                  result = TOrdenUsuario.Verbo.Val.V_ABRE_CAJA_FUERTE;
                }
              }
              else
              {
                result = TOrdenUsuario.Verbo.Val.V_EXAMINA_BICHO;
              }
            }
            break;
          }
        case TipoBicho.TPB_TRAMPOLIN:
          result = TOrdenUsuario.Verbo.Val.V_USA_TRAMPOLIN;
          break;
        case TipoBicho.TPB_VEHICULO_INTERIOR:
          result = TOrdenUsuario.Verbo.Val.V_MONTA_INTERIOR_VEHICULO;
          break;
        case TipoBicho.TPB_ASIENTO_CONDUCTOR:
          result = TOrdenUsuario.Verbo.Val.V_SIENTATE_EN_CONDUCTOR;
          break;
        case TipoBicho.TPB_ASIENTO_ARTILLERO:
          result = TOrdenUsuario.Verbo.Val.V_SIENTATE_EN_ARTILLERO;
          break;
        case TipoBicho.TPB_ESCOTILLA:
          result = TOrdenUsuario.Verbo.Val.V_SAL_POR_ESCOTILLA;
          break;
        case TipoBicho.TPB_ESCONDITE:
          {
            TInfoEscondite infoEscondite = (TInfoEscondite)pBichoBajoCursor.GetInfoEspecial();
            if (infoEscondite != null && (!infoEscondite.EsParaCanijos() || pBichoSeleccionado.GetFlags().IsSet(1024u)) && !Aliado.FlagsGenerales.IsSet(262144u) && infoEscondite.GetNumSitiosLibres() != 0)
            {
              result = TOrdenUsuario.Verbo.Val.V_ESCONDETE;
            }
            break;
          }
        case TipoBicho.TPB_ESCONDITEFOSA:
          {
            // When the carried character is one for which EstaMuerto or EstaAmordazado holds, a
            // pit always gives V_TIRA_MUERTO before any hiding test.
            if (Aliado.pAlemanAlQueTransporto != null && (Aliado.pAlemanAlQueTransporto.EstaMuerto() || Aliado.pAlemanAlQueTransporto.EstaAmordazado()))
            {
              result = TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO;
              break;
            }
            TInfoEsconditeFosa infoFosa = (TInfoEsconditeFosa)pBichoBajoCursor.GetInfoEspecial();
            if (infoFosa != null && (!infoFosa.EsParaCanijos() || pBichoSeleccionado.GetFlags().IsSet(1024u)) && !Aliado.FlagsGenerales.IsSet(262144u) && infoFosa.GetNumSitiosLibres() != 0)
            {
              result = TOrdenUsuario.Verbo.Val.V_ESCONDETE;
            }
            break;
          }
        case TipoBicho.TPB_ASIENTOESCONDITE:
          {
            TInfoAsientoEscondite infoAsiento = (TInfoAsientoEscondite)pBichoBajoCursor.GetInfoEspecial();
            if (infoAsiento != null && (!infoAsiento.EsParaCanijos() || pBichoSeleccionado.GetFlags().IsSet(1024u)) && !Aliado.FlagsGenerales.IsSet(262144u) && infoAsiento.GetNumSitiosLibres() != 0)
            {
              result = TOrdenUsuario.Verbo.Val.V_ESCONDETE;
            }
            break;
          }
        case TipoBicho.TPB_PUERTASECTOR:
          {
            // Sector doors open directly under invulnerability; otherwise an EsForzable door needs
            // flag number 30, an EstaCandada door flag number 48, and any other door only needs
            // EstaBloqueada to be false.
            TInfoPuertaSector infoPuertaSector = (TInfoPuertaSector)pBichoBajoCursor.GetInfoEspecial();
            if (Globals.g_pJuego.IsInvulnerable() || Globals.g_pJuego.IsInvulnerableProtas())
            {
              result = TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR;
            }
            else if (infoPuertaSector.EsForzable())
            {
              if (Aliado.FlagsLleva.IsSetFlagNum(30))
              {
                result = TOrdenUsuario.Verbo.Val.V_FUERZA_CERRADURA;
              }
            }
            else if (infoPuertaSector.EstaCandada())
            {
              if (Aliado.FlagsLleva.IsSetFlagNum(48))
              {
                result = TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR;
              }
            }
            else if (!infoPuertaSector.EstaBloqueada())
            {
              result = TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR;
            }
            break;
          }
        case TipoBicho.TPB_RADIO:
        case TipoBicho.TPB_RADIO_SIMPLE:
          result = TOrdenUsuario.Verbo.Val.V_USA_RADIO;
          break;
        case TipoBicho.TPB_CAJA:
        case TipoBicho.TPB_CAJA_GRANADAS:
          {
            TInfoCaja infoCaja = (TInfoCaja)pBichoBajoCursor.GetInfoEspecial();
            if (infoCaja != null && infoCaja.EstaCerradaConLlaves() && Aliado.FlagsLleva.IsSetFlagNum(30))
            {
              result = TOrdenUsuario.Verbo.Val.V_FUERZA_CERRADURA;
            }
            break;
          }
        // Telephones get V_USA_TELEFONO whatever bOcupado is; only the cursor reads that field.
        case TipoBicho.TPB_TELEFONO:
          result = TOrdenUsuario.Verbo.Val.V_USA_TELEFONO;
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Flag branches come first and the inventory test only runs when none of them is taken.
  /// tieneRemolque is true only for a GetRemolque result with no entity in it. Example: flag 1u and
  /// no free remolque falls through to the inventory test, while flag 65536u and no free remolque
  /// returns V_NULO at once.
  /// </summary>
  private TOrdenUsuario.Verbo.Val SeleccionaVerboOrdenConBichoCogibleBajoCursor(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado)
  {
    TOrdenUsuario.Verbo.Val result = TOrdenUsuario.Verbo.Val.V_NULO;
    CFlags flags = pBichoBajoCursor.GetFlagsCogible();
    bool tieneRemolque = false;
    if (pBichoSeleccionado.GetRemolque() != null && !pBichoSeleccionado.GetRemolque().LlevaAlgunBicho())
    {
      tieneRemolque = true;
    }
    if (flags.IsSet(1u) && tieneRemolque)
    {
      result = TOrdenUsuario.Verbo.Val.V_COGE_CADAVER;
    }
    else if (flags.IsSet(65536u))
    {
      if (tieneRemolque)
      {
        result = TOrdenUsuario.Verbo.Val.V_TRANSPORTA_OBJETO;
      }
    }
    else if (flags.IsSet(2097152u) && tieneRemolque)
    {
      if (!pBichoBajoCursor.GetFlags().IsSet(33554432u))
      {
        result = TOrdenUsuario.Verbo.Val.V_COGE_A_WHISKY;
      }
    }
    else if (pBichoSeleccionado.CompruebaSiCabeEnInventario(pBichoBajoCursor) || Misc.GetArmaSumable(pBichoSeleccionado, pBichoBajoCursor) != null)
    {
      // Ladders and hooks are only picked up while HayAlguienEnLaEscala or HayAlguienEnElGancho is
      // false.
      if (pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE)
      {
        if (!((TInfoEscala)pBichoBajoCursor.GetInfoEspecial()).HayAlguienEnLaEscala())
        {
          result = TOrdenUsuario.Verbo.Val.V_COGE_BICHO;
        }
      }
      else if (pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_ESCALA_SABANA)
      {
        if (!((TInfoEscala)pBichoBajoCursor.GetInfoEspecial()).HayAlguienEnLaEscala())
        {
          result = TOrdenUsuario.Verbo.Val.V_COGE_BICHO;
        }
      }
      else if (pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_GANCHO)
      {
        if (!((TInfoGancho)pBichoBajoCursor.GetInfoEspecial()).HayAlguienEnElGancho())
        {
          result = TOrdenUsuario.Verbo.Val.V_COGE_BICHO;
        }
      }
      else
      {
        // A TPB_VEHICULO whose TInfoVehiculo reports TV_ZODIAC is never picked up through this
        // path.
        bool bEsZodiac = false;
        if (pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_VEHICULO)
        {
          bEsZodiac = ((TInfoVehiculo)pBichoBajoCursor.GetInfoEspecial()).GetTipoVehiculo() == TTipoVehiculo.TV_ZODIAC;
        }
        if (!bEsZodiac)
        {
          result = TOrdenUsuario.Verbo.Val.V_COGE_BICHO;
        }
      }
    }
    else
    {
      // Runs during click handling, so every left click on an entity that neither fits nor merges
      // with a weapon plays TS_NO_MAS_PESO and gets V_NULO.
      Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(pBichoSeleccionado, TTiposSonidos.TS_NO_MAS_PESO);
    }
    return result;
  }

  /// <summary>
  /// Same habitaculo mapping as the first tier of SeleccionaVerboOrdenConBichoUsableBajoCursor, but
  /// without the TPB_ASIENTOESCONDITE exclusion; a missing habitaculo, or one with CalcNumAlemanes
  /// above 0 that EsMontableAunHabiendoAlemanes rejects, gives V_NULO.
  /// </summary>
  private TOrdenUsuario.Verbo.Val SeleccionaVerboOrdenConBichoConducibleBajoCursor(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado)
  {
    TOrdenUsuario.Verbo.Val result = TOrdenUsuario.Verbo.Val.V_NULO;
    CHabitaculo habitaculo = pBichoBajoCursor.GetHabitaculo();
    if (habitaculo != null)
    {
      if (habitaculo.CalcNumAlemanes() == 0 || habitaculo.EsMontableAunHabiendoAlemanes())
      {
        switch (habitaculo.GetTipo())
        {
          case CHabitaculo.TType.TANQUE:
          case CHabitaculo.TType.WILLIS:
            result = TOrdenUsuario.Verbo.Val.V_USA_ARMA_ESTATICA;
            break;
          case CHabitaculo.TType.ASCENSOR:
            if (!pBichoBajoCursor.GetMotor().TengoIniciativaMovimiento())
            {
              result = TOrdenUsuario.Verbo.Val.V_USA_ASCENSOR;
            }
            break;
          default:
            result = TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO;
            break;
        }
      }
    }
    return result;
  }

  private TOrdenUsuario.Verbo.Val SeleccionaVerboBotonDerecho(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado)
  {
    bool bPuedeActuar = true;
    TOrdenUsuario.Verbo.Val result = TOrdenUsuario.Verbo.Val.V_NULO;
    // The eleven FST_ states listed return V_NULO; in any other state m_VerboBotonDcho is the
    // default and the first matching test below replaces it.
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
      case CBicho.TEstadoFisico.FST_EN_PARACAIDAS:
        bPuedeActuar = false;
        break;
    }
    if (bPuedeActuar)
    {
      result = m_VerboBotonDcho;
      TInfoAliado Aliado = pBichoSeleccionado.GetInfoAliado();
      // Tests run in a fixed priority: general flag 4096u, any bit of mask 2147487488u, the gutter
      // state, then flags 262144u, 524288u and 128u; only the first match counts.
      if (Aliado.FlagsGenerales.IsSet(4096u))
      {
        result = TOrdenUsuario.Verbo.Val.V_DEJA_DE_APUNTAR_POR_TRANSFER;
      }
      else if (Aliado.FlagsGenerales.IsAnySet(2147487488u))
      {
        result = TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE;
      }
      else if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CANALON)
      {
        result = TOrdenUsuario.Verbo.Val.V_DEJA_CANALON;
      }
      else if (Aliado.FlagsGenerales.IsSet(262144u))
      {
        // General flag 262144u also blocks every hiding-spot cursor and verb in this class and
        // turns left clicks into V_SAL_DEL_ESCONDITE verbs.
        result = TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE;
      }
      else if (Aliado.FlagsGenerales.IsSet(524288u))
      {
        result = TOrdenUsuario.Verbo.Val.V_SAL_DEL_HOYO;
      }
      else if (Aliado.FlagsGenerales.IsSet(128u) && pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(128u))
      {
        result = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
      }
    }
    return result;
  }

  /// <summary>
  /// Lock states are tested before door type: EstaSellada gives SOPLETE or CONSOPLETE and
  /// EstaCandada gives LLAVE or CONLLAVE, each chosen by bUsable. Missing door info gives
  /// PUERTA_CERR.
  /// </summary>
  private CursorGrafico.Val GetCursorPuerta(CBicho pPuerta, CBicho pBichoSeleccionado)
  {
    CursorGrafico.Val result = CursorGrafico.Val.PUERTA;
    bool bUsable = Misc.CompruebaPuertaEsUsable(pPuerta, pBichoSeleccionado);
    TInfoAliado Aliado = pBichoSeleccionado.GetInfoAliado();
    TInfoPuerta TPuerta = (TInfoPuerta)pPuerta.GetInfoEspecial();
    if (TPuerta != null)
    {
      if (TPuerta.EstaSellada())
      {
        if (bUsable)
        {
          result = CursorGrafico.Val.SOPLETE;
        }
        else
        {
          result = CursorGrafico.Val.CONSOPLETE;
        }
      }
      else if (TPuerta.EstaCandada())
      {
        if (bUsable)
        {
          result = CursorGrafico.Val.LLAVE;
        }
        else
        {
          result = CursorGrafico.Val.CONLLAVE;
        }
      }
      else if (TPuerta.EsForzable())
      {
        // EsForzable doors ignore bUsable and depend only on flag number 30 in FlagsLleva: GANZUA
        // with it, PUERTA_CERR without.
        if (pBichoSeleccionado.GetInfoAliado().FlagsLleva.IsSetFlagNum(30))
        {
          result = CursorGrafico.Val.GANZUA;
        }
        else
        {
          result = CursorGrafico.Val.PUERTA_CERR;
        }
      }
      else
      {
        // Only a door with none of the three lock states reaches this switch; unlisted types keep
        // PUERTA, and TP_PASO_ENTRE_INTERIORES keeps PUERTA when not usable.
        switch (TPuerta.GetTipoPuerta())
        {
          case TInfoPuerta.TP_AGUJERO:
          case TInfoPuerta.TP_TRAMPILLA_SUBMARINA:
            if (bUsable)
            {
              result = CursorGrafico.Val.AGUJERO;
            }
            else
            {
              result = CursorGrafico.Val.NAGUJERO;
            }
            break;
          case TInfoPuerta.TP_PASO_ENTRE_INTERIORES:
            if (bUsable)
            {
              result = CursorGrafico.Val.PASO;
            }
            break;
          case TInfoPuerta.TP_PUERTA:
            if (TPuerta.EstaCerradaConLLave())
            {
              if (!TPuerta.EstaDerribada() && bUsable && Aliado.FlagsPuedo.IsSet(131072u))
              {
                result = CursorGrafico.Val.PUERTA_CERR;
              }
              else
              {
                result = CursorGrafico.Val.PUERTA_CERR;
              }
            }
            else if (!bUsable)
            {
              result = CursorGrafico.Val.PUERTA_CERR;
            }
            else
            {
              result = CursorGrafico.Val.PUERTA;
            }
            break;
          case TInfoPuerta.TP_PUERTA_ACUATICA:
            if (bUsable)
            {
              result = CursorGrafico.Val.USAR_VEHICAGUA;
            }
            else
            {
              result = CursorGrafico.Val.NUSAR_VEHICAGUA;
            }
            break;
          case TInfoPuerta.TP_AVION:
            if (TPuerta.EstaSellada())
            {
              if (bUsable)
              {
                result = CursorGrafico.Val.SOPLETE;
              }
              else
              {
                result = CursorGrafico.Val.CONSOPLETE;
              }
            }
            else if (!bUsable)
            {
              result = CursorGrafico.Val.NUSAR_VEHICAIRE;
            }
            else
            {
              result = CursorGrafico.Val.USAR_VEHICAIRE;
            }
            break;
          case TInfoPuerta.TP_PUERTA_ESCALA:
            result = CursorGrafico.Val.USAR_ESCALA;
            break;
        }
      }
    }
    else
    {
      result = CursorGrafico.Val.PUERTA_CERR;
    }
    return result;
  }

  /// <summary>
  /// Two passes: the lock state sets a first cursor and may clear bUsable, then the type switch
  /// runs whenever the cursor is still PUERTA or the door is not usable. Example: an EstaCandada
  /// TP_PUERTA door that is not usable first gets CONLLAVE, then the switch turns it into
  /// PUERTA_CERR; GANZUA survives only when CompruebaPuertaSectorEsUsable returned true.
  /// </summary>
  private CursorGrafico.Val GetCursorPuertaSector(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado)
  {
    bool bUsable = Misc.CompruebaPuertaSectorEsUsable(pBichoBajoCursor, pBichoSeleccionado);
    CursorGrafico.Val result = CursorGrafico.Val.PUERTA;
    TInfoPuertaSector infoPuertaSector = (TInfoPuertaSector)pBichoBajoCursor.GetInfoEspecial();
    if (infoPuertaSector.EstaCandada())
    {
      if (bUsable)
      {
        result = CursorGrafico.Val.LLAVE;
      }
      else
      {
        result = CursorGrafico.Val.CONLLAVE;
      }
    }
    else if (infoPuertaSector.EsForzable())
    {
      if (pBichoSeleccionado.GetInfoAliado().FlagsLleva.IsSetFlagNum(30))
      {
        result = CursorGrafico.Val.GANZUA;
      }
      else
      {
        // Clearing bUsable sends an EsForzable door without flag number 30 into the switch, so a
        // TP_PUERTA type ends on PUERTA_CERR.
        bUsable = false;
      }
    }
    else if (!infoPuertaSector.EstaBloqueada())
    {
      result = CursorGrafico.Val.PUERTA;
    }
    // An EstaBloqueada door keeps the starting PUERTA, so it always enters the switch with the
    // bUsable found at the top.
    if (result == CursorGrafico.Val.PUERTA || !bUsable)
    {
      switch (infoPuertaSector.GetTipoPuerta())
      {
        case TInfoPuerta.TP_AGUJERO:
        case TInfoPuerta.TP_TRAMPILLA_SUBMARINA:
          if (bUsable)
          {
            result = CursorGrafico.Val.AGUJERO;
          }
          else
          {
            result = CursorGrafico.Val.NAGUJERO;
          }
          break;
        case TInfoPuerta.TP_PASO_ENTRE_INTERIORES:
          if (bUsable)
          {
            result = CursorGrafico.Val.PASO;
          }
          break;
        case TInfoPuerta.TP_PUERTA:
          if (bUsable)
          {
            result = CursorGrafico.Val.PUERTA;
          }
          else
          {
            result = CursorGrafico.Val.PUERTA_CERR;
          }
          break;
        case TInfoPuerta.TP_PUERTA_ACUATICA:
          if (bUsable)
          {
            result = CursorGrafico.Val.USAR_VEHICAGUA;
          }
          else
          {
            result = CursorGrafico.Val.NUSAR_VEHICAGUA;
          }
          break;
        case TInfoPuerta.TP_AVION:
          if (bUsable)
          {
            result = CursorGrafico.Val.USAR_VEHICAIRE;
          }
          else
          {
            result = CursorGrafico.Val.NUSAR_VEHICAIRE;
          }
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Called only after Misc.CompruebaPuedeTreparPorMuro passed, which the cast to
  /// CAreaMuroEscalable depends on; CalcPoints fills InfoPosiciones slots 0 and 1 with positions
  /// and sectors from the map point and world transform.
  /// </summary>
  private void RellenaOrdenUsuarioConClickIzquierdoEnMuro(TOrdenUsuario pOrden, TDescPosicionCursor pInfoCursor, CBicho pBichoSeleccionado)
  {
    ((CAreaMuroEscalable)pInfoCursor.pAreaBajoCursor).CalcPoints(pInfoCursor.PosMapa, pInfoCursor.pTransMundo, ref pOrden.u.InfoPosiciones.Pos[0].Posicion, ref pOrden.u.InfoPosiciones.Pos[0].pSector, ref pOrden.u.InfoPosiciones.Pos[1].Posicion, ref pOrden.u.InfoPosiciones.Pos[1].pSector);
    pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ESCALA_MURO;
  }

  /// <summary>
  /// Builds a climb order from a point at the bottom of the facade and one on its roof, with the
  /// verb and extra data chosen by what CalcPointSobreTejado finds there.
  /// </summary>
  private void RellenaOrdenUsuarioConClickIzquierdoEnFachada(TOrdenUsuario pOrden, TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
  {
    // Precondition: the area must be a CAreaFachada, since this direct cast throws for any other
    // type; the null check only covers a missing area.
    CAreaFachada cAreaFachada = (CAreaFachada)pDescPosCursor.pAreaBajoCursor;
    if (cAreaFachada == null)
    {
      return;
    }
    CFachada cFachada = cAreaFachada.GetFachada();
    TDescriptorPosicion Sobretejado = new TDescriptorPosicion();
    TDescriptorPosicion SobreBase = new TDescriptorPosicion();
    Sobretejado.DP_NULL();
    SobreBase.DP_NULL();
    // With flag 1 set on the facade, no bottom point is computed and SobreBase stays as DP_NULL
    // left it.
    if ((cFachada.GetFlags() & 1) == 0)
    {
      cAreaFachada.CalcPointSobreBase(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo, ref SobreBase.Posicion, ref SobreBase.pSector);
    }
    TTipoElementoEnTejado TipoElementoEnTejado = TTipoElementoEnTejado.ELEMENTO_NINGUNO;
    object Elemento = null;
    cAreaFachada.CalcPointSobreTejado(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo, ref Sobretejado.Posicion, ref Elemento, ref TipoElementoEnTejado, ref Sobretejado.pSector);
    // With no sector for either point the order is left untouched; the caller still sets
    // bOrdenAsignada, so the m_VerboObjeto fallback does not run and the default order is sent.
    if (SobreBase.pSector == null && Sobretejado.pSector == null)
    {
      return;
    }
    // ELEMENTO_NINGUNO and ELEMENTO_SALIDA build a plain V_TREPA_PARED, ELEMENTO_CANALON adds
    // Elemento cast to CCable, and ELEMENTO_VALLA adds it cast to CBicho; any other element type
    // leaves the verb unset.
    switch (TipoElementoEnTejado)
    {
      case TTipoElementoEnTejado.ELEMENTO_NINGUNO:
      case TTipoElementoEnTejado.ELEMENTO_SALIDA:
        pOrden.u.InfoAccesoAFachada.pFachada = cFachada;
        pOrden.u.InfoAccesoAFachada.PosAbajo = SobreBase;
        pOrden.u.InfoAccesoAFachada.PosArriba = Sobretejado;
        pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_PARED;
        break;
      case TTipoElementoEnTejado.ELEMENTO_CANALON:
        pOrden.u.InfoAccesoAFachadaDesdeCable.pFachada = cFachada;
        pOrden.u.InfoAccesoAFachadaDesdeCable.PosAbajo = SobreBase;
        pOrden.u.InfoAccesoAFachadaDesdeCable.PosArriba = Sobretejado;
        pOrden.u.InfoAccesoAFachadaDesdeCable.pCable = (CCable)Elemento;
        pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_PARED_CON_CABLE;
        break;
      case TTipoElementoEnTejado.ELEMENTO_VALLA:
        pOrden.u.InfoAccesoAFachadaDesdeValla.pFachada = cFachada;
        pOrden.u.InfoAccesoAFachadaDesdeValla.PosAbajo = SobreBase;
        pOrden.u.InfoAccesoAFachadaDesdeValla.PosArriba = Sobretejado;
        pOrden.u.InfoAccesoAFachadaDesdeValla.pValla = (CBicho)Elemento;
        pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_PARED_CON_VALLA;
        break;
    }
  }
}
