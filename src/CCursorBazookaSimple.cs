/*
 * Handles the cursor and mouse input while the selected unit uses a bazooka. GetCursorGrafico asks
 * Misc whether the unit under the cursor, the dummy under it or the floor point can be shot.
 * EvVisor_MouseMove reuses that answer to send aiming orders as the pointer moves. Left clicks
 * become shots at a unit, a dummy or a position, tried in that order. A right click with modifier
 * state 2 sets a zone to watch. The handlers read whether the active backpack sub-interface is in
 * batch mode; this feeds the Misc checks and, for clicks, rules out shots at a bare position.
 */
using UnityEngine;

///////////////////////////////////////////////////////////////////////////////////////////////////////

  public class CCursorBazookaSimple : CCursorLogicoSimple
  {
    public CCursorBazookaSimple() : base() { }

    ///////////////////////////////////////////////////////////////////////////////////////////////////////

    public override int Init()
    {

      // End runs first, so the cursor releases and clears its variables and the base ends before
      // the base initialises again.
      End();

      return base.Init();
    }
  
    ///////////////////////////////////////////////////////////////////////////////////////////////////////

    public override void End()
    {
      // There is no IsOk guard here, so this also runs from Init on a cursor that was never
      // initialised.
      LiberaVars();
      BorraVars();

      base.End();
    }
  
    ///////////////////////////////////////////////////////////////////////////////////////////////////////

    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
    {
      // A unit is sensitive whenever its cursor flags include FL_CUR_DISPARABLE. The selected unit
      // plays no part in this check.
      return pBicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_DISPARABLE);
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////////////

    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable)
    {
      // The cursor starts as NPUNTOMIRAGEN and becomes PUNTOMIRAGEN when any target can be shot.
      // Any batch state other than INACTIVO counts as batch mode.
      CursorGrafico.Val nCursorGrafico = CursorGrafico.Val.NPUNTOMIRAGEN;
      bool bEnModoBatch = (((CSubInterfazMochila)Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo()).GetEstadoBatch() != CSubInterfazMochila.TEstadoBatch.INACTIVO);

      if (pDescPosCursor != null)
      {
        bool bPuedeABicho = Misc.CompruebaPuedeDispararABicho(pDescPosCursor.pBichoBajoCursor, pBichoManejable, TTipoArma.ARMA_BAZOOKA, !bEnModoBatch);
        bool bPuedeADummy = Misc.CompruebaPuedeDispararADummy(pDescPosCursor.pDummyBajoCursor, pBichoManejable, TTipoArma.ARMA_BAZOOKA, !bEnModoBatch);
        bool bPuedeAPosicion = Misc.CompruebaPuedeDispararAPosicion(pDescPosCursor.PosMundo, pDescPosCursor.pSector, pBichoManejable, TTipoArma.ARMA_BAZOOKA, !bEnModoBatch);
        // A floor point counts only when no dummy is under the cursor, so a dummy that cannot be
        // shot blocks the ground behind it. For example, with no shootable unit, a dummy present,
        // bPuedeADummy false and bPuedeAPosicion true, the result is false.
        bool bSePuedeDisparar = (bPuedeABicho || bPuedeADummy || ((pDescPosCursor.pDummyBajoCursor == null) && bPuedeAPosicion));
        if (bSePuedeDisparar)
        {
          nCursorGrafico = CursorGrafico.Val.PUNTOMIRAGEN;
        }
      }
      return nCursorGrafico;
    }
    
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
      bool bEnModoBatch = (((CSubInterfazMochila)Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo()).GetEstadoBatch() != CSubInterfazMochila.TEstadoBatch.INACTIVO);

      if ((pInfoPulsacion != null) && (pBichoSeleccionado != null))
      {
        TOrdenUsuario nuevaorden = new TOrdenUsuario();
        nuevaorden.RellenaValoresPorDefecto();
        
        TDescPosicionCursor descPosCursor = pInfoPulsacion.pDescPosCursor;

        switch (pInfoPulsacion.pEvInput.Tipo)
        {
        case (TEvInput.TTipo.LEFTCLICK):
        case (TEvInput.TTipo.LEFTDOUBLECLICK):
          if(pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
          {
            nuevaorden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
          }

          // Targets are tried as unit, then dummy, then position. The first one Misc accepts sets
          // the verb and fills its target field.
          if ((descPosCursor.pBichoBajoCursor != null) && (Misc.CompruebaPuedeDispararABicho(descPosCursor.pBichoBajoCursor , pBichoSeleccionado, TTipoArma.ARMA_BAZOOKA, (!bEnModoBatch))))
          {
            nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_BAZOOKA_A_BICHO;
            nuevaorden.u.pBicho = descPosCursor.pBichoBajoCursor;
          }
          else if ((descPosCursor.pDummyBajoCursor != null) && (Misc.CompruebaPuedeDispararADummy(descPosCursor.pDummyBajoCursor, pBichoSeleccionado, TTipoArma.ARMA_BAZOOKA, (!bEnModoBatch))))
          {
            nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_BAZOOKA_A_DUMMY;
            nuevaorden.u.pDummy = descPosCursor.pDummyBajoCursor;
          }
          else if ((Misc.CompruebaPuedeDispararAPosicion(descPosCursor.PosMundo, descPosCursor.pSector, pBichoSeleccionado, TTipoArma.ARMA_BAZOOKA, true))&&((descPosCursor.pDummyBajoCursor == null) && (!bEnModoBatch)))
          {
            nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_BAZOOKA_A_POSICION;
            nuevaorden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
            nuevaorden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
          }
          break;
        case (TEvInput.TTipo.RIGHTCLICK):
          // Zone watching reacts only when the modifier key state equals 2 and a sector is under
          // the cursor. Otherwise the default order is sent.
          if (pInfoPulsacion.ModifKeyState == 2)
          {
            descPosCursor = pInfoPulsacion.pDescPosCursor;
            if (descPosCursor.pSector != null)
            {
              bool puedeVigilar = false;
              // A TPB_CHUSMA unit may always watch. Any other unit needs ally info and a true
              // result from PuedeApostarse.
              if (pBichoSeleccionado.GetTipoBicho() != TipoBicho.TPB_CHUSMA)
              {
                TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
                if (infoAliado != null)
                {
                  puedeVigilar = PuedeApostarse(infoAliado);
                }
              }
              else
              {
                puedeVigilar = true;
              }
              if (puedeVigilar)
              {
                // A unit looking through a window compares the sector's scene with its dummy's
                // scene; any other unit compares it with m_nEscenario. A sector in another scene
                // leaves the verb at its default.
                if (pBichoSeleccionado.CompruebaEstaMirandoPorVentana())
                {
                  if (descPosCursor.pSector.GetIndiceEscenario() == pBichoSeleccionado.GetDummy().GetEscenario())
                  {
                    nuevaorden.u.Pos.pSector = descPosCursor.pSector;
                    nuevaorden.u.Pos.Posicion = descPosCursor.PosMundo;
                    nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA;
                  }
                }
                else if(descPosCursor.pSector.GetIndiceEscenario() == pBichoSeleccionado.m_nEscenario)
                {
                  nuevaorden.u.Pos.pSector = descPosCursor.pSector;
                  nuevaorden.u.Pos.Posicion = descPosCursor.PosMundo;
                  nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA;
                }
              }
            }
          }
          break;
        default:
          break;
        }

        MandaOrden(nuevaorden, false);
      }
    }
        
    ///////////////////////////////////////////////////////////////////////////////////////////////////////

    public override void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton, CBicho pBichoSeleccionado)
    {
      bool bPuedeApuntar = false;
      if ((pBichoSeleccionado != null) && (pInfoRaton != null)&& ( pInfoRaton.pDescPosCursor != null) && (pInfoRaton.pDescPosCursor.pSector != null))
      {
        // Aiming is possible exactly when GetCursorGrafico would show PUNTOMIRAGEN, so mouse-move
        // aiming follows the same rules as the displayed cursor.
        bPuedeApuntar = (GetCursorGrafico(pInfoRaton.pDescPosCursor, pBichoSeleccionado) != CursorGrafico.Val.NPUNTOMIRAGEN);
      }

      if (bPuedeApuntar)
      {
        TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
        // An aim order is sent on every qualifying move, but only while FL_PREPARADO_PARA_DISPARAR
        // is set; otherwise no order is sent at all.
        if ((infoAliado != null) && (infoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_PREPARADO_PARA_DISPARAR)))
        {
          TOrdenUsuario nuevaorden = new TOrdenUsuario();
          nuevaorden.RellenaValoresPorDefecto();

          nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION;
          nuevaorden.u.Pos.Posicion = pInfoRaton.pDescPosCursor.PosMundo;
          nuevaorden.u.Pos.pSector = pInfoRaton.pDescPosCursor.pSector;

          MandaOrden(nuevaorden, false);
        }
      }
    }
    
    ///////////////////////////////////////////////////////////////////////////////////////////////////////

    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
    {
      TInfoAliado infoAliado = pBichoManejable.GetInfoAliado();
      // Returns true when there is no ally info or when FL_ESTA_DESENFUNDANDO is clear.
      bool bEsDesactiva = ((infoAliado == null) || !infoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_ESTA_DESENFUNDANDO));

      return bEsDesactiva;
    }
    
    ///////////////////////////////////////////////////////////////////////////////////////////////////////

    public override int Serialise(ISavRW _pRW)
    {
      // When loading, variables are reset before the base reads its data. This class adds nothing
      // of its own to the save.
      if (_pRW.IsReading())
      {
        BorraVars();
      }

      return base.Serialise(_pRW);
    }

    private void BorraVars()
    {
    }

    private void LiberaVars()
    {
    }

    private bool PuedeApostarse(TInfoAliado pInfoAliado)
    {
      bool bPuedeVigilar = false;
      // Watching needs FL_PUEDO_APOSTARME, and the last weapon used must be carried with more than
      // zero rounds. For example, ARMA_METRALLETA carried with uNumBalasMetralleta at 0 gives
      // false. Any weapon not listed in the switch also gives false.
      if (pInfoAliado.FlagsPuedo.IsSet(TInfoAliado.FL_PUEDO_APOSTARME))
      {
        switch (pInfoAliado.UltimaArmaUsadaGD)
        {
          case TTipoArma.ARMA_PISTOLA:
            bPuedeVigilar = ((pInfoAliado.FlagsLleva.IsSetFlagNum(TInfoAliado.FL_LLEVA_PISTOLA))&&(pInfoAliado.uNumBalasPistola > 0));
            break;
          case TTipoArma.ARMA_RIFLECORTO:
            bPuedeVigilar = ((pInfoAliado.FlagsLleva.IsSetFlagNum(TInfoAliado.FL_LLEVA_RIFLECORTO)) && (pInfoAliado.uNumBalasRifleCorto > 0));
            break;
          case TTipoArma.ARMA_METRALLETA:
            bPuedeVigilar = ((pInfoAliado.FlagsLleva.IsSetFlagNum(TInfoAliado.FL_LLEVA_METRALLETA)) && (pInfoAliado.uNumBalasMetralleta > 0));
            break;
          case TTipoArma.ARMA_BAZOOKA:
            bPuedeVigilar = ((pInfoAliado.FlagsLleva.IsSetFlagNum(TInfoAliado.FL_LLEVA_BAZOOKA)) && (pInfoAliado.uNumBalasBazooka > 0));
            break;
        }
      }
      return bPuedeVigilar;
    }
  }
