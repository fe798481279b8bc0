///////////////////////////////////////////////////////////////////////////////////////////////////////

public class CCursorAsomadoSimple : CCursorLogicoSimple
{
  /// <summary>
  /// The cursor is usable only after Init; End undoes Init, and Serialise resets the class's
  /// variables before the base reads saved data.
  /// </summary>
  public CCursorAsomadoSimple() : base() { }

  ///////////////////////////////////////////////////////////////////////////////////////////////////////

  public override int Init()
  {
    BorraVars();

    base.Init();

    // Init returns 0 on success and 1 when the base left the cursor not ok. The value returned by
    // base.Init is ignored, so only IsOk decides the result.
    if (!IsOk())
      return 1;

    return 0;
  }

  ///////////////////////////////////////////////////////////////////////////////////////////////////////

  public override void End()
  {
    // Teardown runs only on an initialised cursor, so calling End twice or before Init does
    // nothing. Variables are released before the base ends.
    if (IsOk())
    {
      LiberaVars();

      base.End();
    }
  }

  ///////////////////////////////////////////////////////////////////////////////////////////////////////

  public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
  {
    // The cursor is chosen in priority order. A ladder or hook under the cursor comes first, then
    // the cable hanging from the window the unit leans out of, then a climbable area. Anything
    // else keeps DEFECTO. The left-click branch of EvVisor_ClickEnMundo tests the same three cases
    // in the same order, so the cursor matches what a click would order.
    CursorGrafico.Val nCursorGrafico = CursorGrafico.Val.DEFECTO;

    // The selected unit is assumed non-null here; pInfoAliado may be null, and a unit without it
    // gets no cable cursor.
    TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();

    // This class's EsSensibleABicho accepts only the three types in the switch below, so entering
    // this branch always gives USAR_ESCALA.
    if ((pDescPosCursor.pBichoBajoCursor != null) && (EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado)))
    {
      switch (pDescPosCursor.pBichoBajoCursor.GetTipoBicho())
      {
        case (TipoBicho.TPB_ESCALA_ENROLLABLE):
        case (TipoBicho.TPB_GANCHO):
        case (TipoBicho.TPB_ESCALA_SABANA):
          nCursorGrafico = CursorGrafico.Val.USAR_ESCALA;
          break;
      }
    }
    else if ((CursorSobreCable(pBichoSeleccionado.GetBichoVentanaAsomado(), pDescPosCursor)) && (pInfoAliado != null) && (pInfoAliado.FlagsGenerales2.IsSet(TInfoAliado.FL_SALTO_A_CABLE)))
    {
      // The cable cursor needs three things. The window the unit leans from must have a cable, the
      // cursor must be over that cable, and the ally must have FL_SALTO_A_CABLE set in
      // FlagsGenerales2.
      nCursorGrafico = CursorGrafico.Val.PASAR_CABLE;
    }
    else if (EsSensibleAArea(pDescPosCursor.pAreaBajoCursor, pBichoSeleccionado))
    {
      nCursorGrafico = CursorGrafico.Val.ESCALAR;
    }


    return nCursorGrafico;
  }

  ///////////////////////////////////////////////////////////////////////////////////////////////////////

  public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
  {
    // A unit is sensitive only when the selected unit has ally info with FL_ASOMADO_A_VENTANA and
    // FL_MIRO_A_ESCENARIO_2D set and FL_ASOMANDO clear. A non-ally selected unit or a null target
    // gives false.
    bool esSensible = false;

    TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();

    if ((pInfoAliado != null) &&
         (pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_ASOMADO_A_VENTANA)) &&
         (pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_MIRO_A_ESCENARIO_2D)) &&
         (!pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_ASOMANDO)) &&
         (pBicho != null))
    {
      switch (pBicho.GetTipoBicho())
      {
        // Only these three types count; every other type leaves the result false.
        case (TipoBicho.TPB_ESCALA_ENROLLABLE):
        case (TipoBicho.TPB_ESCALA_SABANA):
        case (TipoBicho.TPB_GANCHO):
          esSensible = true;
          break;
      }
    }

    return esSensible;
  }

  ///////////////////////////////////////////////////////////////////////////////////////////////////////

  public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
  {
    // This method uses the same flag gate as EsSensibleABicho. After that, the area counts if the
    // unit could climb it either as a facade or as a wall, and either check is enough.
    bool esSensible = false;

    TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();

    if ((pInfoAliado != null) &&
        (pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_ASOMADO_A_VENTANA)) &&
        (pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_MIRO_A_ESCENARIO_2D)) &&
        (!pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_ASOMANDO)) &&
        (pAreaBajoCursor != null))
    {
      if ((Misc.CompruebaPuedeTreparPorFachada(pAreaBajoCursor, pBichoSeleccionado)) ||
         (Misc.CompruebaPuedeTreparPorMuro(pAreaBajoCursor, pBichoSeleccionado)))
      {
        esSensible = true;
      }
    }

    return esSensible;
  }

  ///////////////////////////////////////////////////////////////////////////////////////////////////////

  public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
  {
    // A click with no event or no selected unit sends nothing. Otherwise an order is always sent,
    // even when no case matched and the order only holds the defaults from
    // RellenaValoresPorDefecto.
    if ((pInfoPulsacion != null) && (pBichoSeleccionado != null))
    {
      TOrdenUsuario nuevaorden = new TOrdenUsuario();
      nuevaorden.RellenaValoresPorDefecto();

      switch (pInfoPulsacion.pEvInput.Tipo)
      {
        case (TEvInput.TTipo.RIGHTUNCLICK):
          // Releasing the right button stops leaning. The verb is picked by physical state: the
          // facade variant, the cable variant, or the plain verb in any other state.
          if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA)
          {
            nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_PARED;
          }
          else if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE)
          {
            nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_CABLE;
          }
          else
          {
            nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE;
          }
          break;
        case (TEvInput.TTipo.LEFTCLICK):
        case (TEvInput.TTipo.LEFTDOUBLECLICK):
          TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
          // Left clicks act only while the ally has a transfer it is peeking through. Without one,
          // the order keeps its default verb and no target.
          if (infoAliado != null && infoAliado.pTransferPorElQueCotilleo != null)
          {
            // The branches are tried in order and the first match wins: ladder or hook, cable,
            // climbable area, the ways back through the transfer, and finally a jump to the
            // ground. For example, a click on a hook gives V_SAL_DE_VENTANA_A_GANCHO even if the
            // cursor is also over the cable.
            if (EsSensibleABicho(pInfoPulsacion.pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
            {
              nuevaorden.m_Verbo = GetVerboEstandoElBichoAsomadoAlMundo2D(pInfoPulsacion.pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado);
            }
            else if ((CursorSobreCable(pBichoSeleccionado.GetBichoVentanaAsomado(), pInfoPulsacion.pDescPosCursor)) && (infoAliado.FlagsGenerales2.IsSet(TInfoAliado.FL_SALTO_A_CABLE)))
            {
              nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_CABLE;
            }
            else if (EsSensibleAArea(pInfoPulsacion.pDescPosCursor.pAreaBajoCursor, pBichoSeleccionado))
            {
              nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_FACHADA;
            }
            else if ((pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA) && ((Misc.CompruebaPuedeColarsePorVentana(infoAliado.pTransferPorElQueCotilleo, pBichoSeleccionado))))
            {
              nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO_EN_PARED;
            }
            else if ((pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE))
            {
              nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO_EN_CABLE;
            }
            else if ((pBichoSeleccionado.CompruebaEstaMirandoPorAccesoEscala()) ||
                     (pBichoSeleccionado.CompruebaEstaMirandoPorEscala()) ||
                     (pBichoSeleccionado.CompruebaEstaMirandoPorPuerta())|| 
                     (pBichoSeleccionado.CompruebaEstaMirandoPorGancho()))
            { //Estamos mirando por una escala o una puerta desde el transfer por el que estamos miranodo... nos vamos por ese transfer.
              nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO;
            }
            else if (Misc.CompruebaPuedeColarsePorVentana(infoAliado.pTransferPorElQueCotilleo, pBichoSeleccionado))
            {
              nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO;
            }
            else if (infoAliado != null && infoAliado.FlagsGenerales2.IsSet(TInfoAliado.FL_SALTO_CON_IMPULSO)
              && pInfoPulsacion.pDescPosCursor.pSector != null
              && pInfoPulsacion.pDescPosCursor.iEsc == pBichoSeleccionado.GetDummy().GetEscenario())
            {
              nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_SUELO;
            }

            // The transfer is stored as the order's target whatever verb was chosen, including the
            // default verb when no branch matched.
            nuevaorden.u.pBicho = infoAliado.pTransferPorElQueCotilleo;
          }
          break;
        default:
          break;
      }


      MandaOrden(nuevaorden, false);
    }
  }

  ///////////////////////////////////////////////////////////////////////////////////////////////////////

  
  public override int Serialise(ISavRW _pRW)
  {
    // When loading, variables are reset before the base reads its data. This class adds nothing of
    // its own to the save.
    if (_pRW.IsReading())
    {
      BorraVars();
    }

    return base.Serialise(_pRW);
  }

  ///////////////////////////////////////////////////////////////////////////////////////////////////////

  private void BorraVars()
  {
  }

  ///////////////////////////////////////////////////////////////////////////////////////////////////////

  private void LiberaVars()
  {
  }

  ///////////////////////////////////////////////////////////////////////////////////////////////////////

  private TOrdenUsuario.Verbo.Val GetVerboEstandoElBichoAsomadoAlMundo2D(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado)
  {
    // V_NULO is returned for a null unit or for any type other than the two ladders and the hook.
    // Ladders give the ladder verb and the hook gives the hook verb.
    TOrdenUsuario.Verbo.Val nVerbo = TOrdenUsuario.Verbo.Val.V_NULO;

    TInfoAliado pInfoAliadoSelec = pBichoSeleccionado.GetInfoAliado();

    if (pBichoBajoCursor != null)
    {
      switch (pBichoBajoCursor.GetTipoBicho())
      {
        case (TipoBicho.TPB_ESCALA_ENROLLABLE):
        case (TipoBicho.TPB_ESCALA_SABANA):
          nVerbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_ESCALA;
          break;
        case (TipoBicho.TPB_GANCHO):
          nVerbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_GANCHO;
          break;
      }
    }

    return nVerbo;
  }

  ///////////////////////////////////////////////////////////////////////////////////////////////////////

  private bool CursorSobreCable(CBicho pVentana, TDescPosicionCursor pDescPosCursor)
  {
    // A null window, or a window with no special info or no cable, gives false. The cast throws if
    // GetInfoEspecial returns an object that is not a TInfoVentana.
    TInfoVentana pInfoVentana = pVentana != null ? (TInfoVentana)pVentana.GetInfoEspecial() : null;
    bool bEstamosSobreElCable = false;
    
    if(pInfoVentana != null && pInfoVentana.TieneCable())
    {
      CCable pCable = pInfoVentana.GetCable();
      // The hit test uses the cursor's map position and world transform, not its world position.
      if (Misc.CursorEstaSobreCable(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo, pCable))
      {
        bEstamosSobreElCable = true;
      }
    }
    return bEstamosSobreElCable;
  }
}
