/*
 * Drives the cursor and click handling for peeking. It marks windows, doors, ladders and ladder
 * accesses the selected unit can look through, and turns left clicks into orders to peek through
 * them or to walk to a point. GetCursorGrafico and EvVisor_ClickEnMundo both rely on
 * EsSensibleABicho, so the highlighted cursor and the issued order agree. Two cursor fields hold
 * the idle and the active cursor; Init sets them and Serialise saves and restores them. Init must
 * run first, and End undoes it only on an initialised cursor.
 */
using System;
using UnityEngine;

///////////////////////////////////////////////////////////////////////////////////////////////////////

  public class CCursorAsomarSimple : CCursorLogicoSimple
  {
    /// <summary>
    /// This is the cursor shown when nothing under the pointer can be peeked through. It stays
    /// DEFECTO until Init succeeds.
    /// </summary>
    private CursorGrafico.Val m_nCursor;
    /// <summary>
    /// This is the cursor shown when the unit under the pointer passes EsSensibleABicho.
    /// </summary>
    private CursorGrafico.Val m_nCursorActivo;

    public CCursorAsomarSimple() : base() {}
    
    public override int Init()
    {
      BorraVars();

      // The cursors are set only when base initialisation returned 0. After a failed base Init,
      // both keep the DEFECTO value from BorraVars.
      if (base.Init() == 0)
      {
        m_nCursor = CursorGrafico.Val.NASOMAR;
        m_nCursorActivo = CursorGrafico.Val.ASOMAR;
      }
      
      // Returns 1 when the base left the cursor not ok, and 0 otherwise.
      if (!IsOk())
        return 1;
      
      return 0;
    }
  
    ///////////////////////////////////////////////////////////////////////////////////////////////////////

    public override void End()
    {
      // Teardown is skipped on a cursor that is not ok, so End before Init or a repeated End does
      // nothing.
      if (IsOk())
      {
        LiberaVars();
        
        base.End();
      }
    }
  

    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
    {
      TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();
      bool esSensible = false;

      // A unit hanging from a cable can look only through windows, and the check uses the cable it
      // hangs from. In every other state the window, door, ladder and ladder-access checks are
      // tried in turn, and any one is enough. For example, a window seen from a cable gets only
      // the cable check, never the plain window check.
      if(pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE
         && pBicho.GetTipoBicho() == TipoBicho.TPB_VENTANA)
      {
          esSensible = Misc.CompruebaPuedeMirarDesdeCable(pBicho, pInfoAliado.pCableDelQueCuelgo, pBichoSeleccionado);
      }
      else
      {
        esSensible = Misc.CompruebaPuedeMirarPorVentana(pBicho, pBichoSeleccionado)
        || Misc.CompruebaPuedeMirarPorPuerta(pBicho, pBichoSeleccionado)
        || Misc.CompruebaPuedeMirarPorEscala(pBicho, pBichoSeleccionado)
        || Misc.CompruebaPuedeMirarPorAccesoEscala(pBicho, pBichoSeleccionado);
      }
      return esSensible;
    }
    
    ///////////////////////////////////////////////////////////////////////////////////////////////////////
    
    public override bool EsSensibleAArea(CArea pArea, CBicho pBichoSeleccionado)
    {
      bool bRes = false;

      // Only a unit on a facade reacts to areas, and then only to facade areas. Any other state
      // returns false without looking at the area.
      if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA)
      {
        bRes = ((pArea.GetTipo() == TipoArea.TIPOAREA_FACHADA));
      }


      return bRes;
    }
    
    ///////////////////////////////////////////////////////////////////////////////////////////////////////

    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
      // The cursor starts as the idle cursor and switches to the active one only for a unit under
      // the pointer that passes EsSensibleABicho. Areas never change the cursor here.
      CursorGrafico.Val nCursorGrafico = m_nCursor;


      CBicho pBicho = pDescPosCursor.pBichoBajoCursor;

      if (pBicho != null)
      {
        if (EsSensibleABicho(pBicho, pBichoSeleccionado))
        {
          nCursorGrafico = m_nCursorActivo;
        }
      }
      return nCursorGrafico;
    }
    
    ///////////////////////////////////////////////////////////////////////////////////////////////////////

    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
      if ((pInfoPulsacion != null)&&(pBichoSeleccionado != null))
      {
        TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;

        TOrdenUsuario nuevaorden = new TOrdenUsuario();
        nuevaorden.RellenaValoresPorDefecto();

  
        switch (pInfoPulsacion.pEvInput.Tipo)
        {
          case (TEvInput.TTipo.RIGHTUNCLICK):
            // Releasing the right button on a facade, or while changing facade, stops peeking and
            // goes back to the wall. In any other state it gives V_DEJA_DE_IR.
            if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA || pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_CAMBIANDO_DE_FACHADA)
            {
              nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_PARED;
            }
            else
            {
              nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
            }
            break;
          case (TEvInput.TTipo.LEFTCLICK):
          case (TEvInput.TTipo.LEFTDOUBLECLICK):
            // A double click chooses the same verb as a single click and only switches the mode to
            // running.
            if(pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
            {
              nuevaorden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
            }

            if ((pDescPosCursor.pBichoBajoCursor != null)&& (EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado)))
            {
              // For a window, the verb depends on where the unit is: on a facade or changing
              // facade, on a cable, or elsewhere. In each case the window becomes the order's
              // target.
              if(pDescPosCursor.pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_VENTANA)
              {
                if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA || pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_CAMBIANDO_DE_FACHADA)
                {
                  nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER_EN_PARED;
                  nuevaorden.u.pBicho = pDescPosCursor.pBichoBajoCursor;
                }
                else if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE)
                {
                  nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER_EN_CABLE;
                  nuevaorden.u.pBicho = pDescPosCursor.pBichoBajoCursor;
                }
                else
                {
                  if (pDescPosCursor.pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_ESCALA)
                  {
                    nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_ESCALA;
                  }
                  else
                  {
                    nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER;
                  }
                nuevaorden.u.pBicho = pDescPosCursor.pBichoBajoCursor;
                }
              }
              else
              {
                // For a target that is not a window, TPB_ESCALA gets V_ASOMATE_A_ESCALA and every
                // other type gets the generic transfer verb. The unit under the cursor is the
                // target either way.
                if (pDescPosCursor.pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_ESCALA)
                {
                  nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_ESCALA;
                }
                else
                {
                  nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER;
                }
                nuevaorden.u.pBicho = pDescPosCursor.pBichoBajoCursor;
              }
              
            }
            else if ((pDescPosCursor.pSector != null) && ((pBichoSeleccionado.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ENFACHADA) && (pBichoSeleccionado.GetEstadoFisico() != CBicho.TEstadoFisico.FST_CAMBIANDO_DE_FACHADA)))
            {
              nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
              nuevaorden.u.Pos.Posicion = pDescPosCursor.PosMundo;
              nuevaorden.u.Pos.pSector = pDescPosCursor.pSector;
            }
            break;
          default:
            break;
        }

        MandaOrden(nuevaorden, false);
      }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////////////
    
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
    {
        // Returns true when the unit has no ally info or when bit 128 of FlagsGenerales is clear.
        TInfoAliado pInfoAliado = pBichoManejable.GetInfoAliado();
      
        bool bEsDesactiva = ((pInfoAliado == null) || !pInfoAliado.FlagsGenerales.IsSet(128u));


        return bEsDesactiva;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////////////

    public override int Serialise(ISavRW _pRW)
    {
      int iRes = 0;

      // When loading, both cursors are reset first, so a failed base read leaves them at DEFECTO.
      if (_pRW.IsReading())
      {
        BorraVars();
      }


      iRes = base.Serialise(_pRW);

      // The two cursors are read or written only after the base succeeded and the object is ok.
      // Each is stored as a single byte, so their enum values must lie in 0–255. Reading and
      // writing must keep this order: idle cursor, then active cursor.
      if (IsOk() && (iRes == 0))
      {
        m_nCursor = (CursorGrafico.Val)_pRW.savType((byte)(int)m_nCursor);
        m_nCursorActivo = (CursorGrafico.Val)_pRW.savType((byte)(int)m_nCursorActivo);
      }

      return iRes;
    }
    
    ///////////////////////////////////////////////////////////////////////////////////////////////////////
    

    private void RellenaOrdenUsuarioConClickIzquierdoEnFachada(TOrdenUsuario pOrden, TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
      pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_PARED;
      CAreaFachada pArea = (CAreaFachada)pDescPosCursor.pAreaBajoCursor;
      CFachada pFachada = pArea.GetFachada();
      TDescriptorPosicion pPosicionEnTejado = new TDescriptorPosicion();
      TDescriptorPosicion pPosicionParaArriba = new TDescriptorPosicion();
      pPosicionEnTejado.DP_NULL();
      pPosicionParaArriba.DP_NULL();

      if((pFachada.GetFlags() & 1u) == 0u)
      {
        pArea.CalcPointSobreBase(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo, ref pPosicionParaArriba.Posicion, ref pPosicionParaArriba.pSector);
      }

      TTipoElementoEnTejado pTipoTop = TTipoElementoEnTejado.ELEMENTO_NINGUNO;
      object pCableOValla = null;


      pArea.CalcPointSobreTejado(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo, ref pPosicionEnTejado.Posicion, ref pCableOValla, ref pTipoTop, ref pPosicionEnTejado.pSector);

      switch (pTipoTop)
      {
        case (TTipoElementoEnTejado.ELEMENTO_NINGUNO):
          pOrden.u.InfoAccesoAFachada.pFachada = pFachada;
          pOrden.u.InfoAccesoAFachada.PosAbajo = pPosicionParaArriba;
          pOrden.u.InfoAccesoAFachada.PosArriba = pPosicionEnTejado;
          pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_PARED;
          break;

        case (TTipoElementoEnTejado.ELEMENTO_CANALON):
          pOrden.u.InfoAccesoAFachadaDesdeCable.pFachada = pFachada;
          pOrden.u.InfoAccesoAFachadaDesdeCable.PosAbajo = pPosicionParaArriba;
          pOrden.u.InfoAccesoAFachadaDesdeCable.PosArriba = pPosicionEnTejado;
          pOrden.u.InfoAccesoAFachadaDesdeCable.pCable = (CCable)pCableOValla;
          pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_PARED_CON_CABLE;
          break;

        case (TTipoElementoEnTejado.ELEMENTO_VALLA):
          pOrden.u.InfoAccesoAFachadaDesdeValla.pFachada = pFachada;
          pOrden.u.InfoAccesoAFachadaDesdeValla.PosAbajo = pPosicionParaArriba;
          pOrden.u.InfoAccesoAFachadaDesdeValla.PosArriba = pPosicionEnTejado;
          pOrden.u.InfoAccesoAFachadaDesdeValla.pValla = (CBicho)pCableOValla;
          pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_PARED_CON_VALLA;
          break;
        default:
          break;
        }
    }
    
    ///////////////////////////////////////////////////////////////////////////////////////////////////////
  
    private void BorraVars()
    {
      // Both cursors are DEFECTO before Init, and Serialise starts from this state when loading.
      m_nCursor = CursorGrafico.Val.DEFECTO;
      m_nCursorActivo = CursorGrafico.Val.DEFECTO;
    }
    
    ///////////////////////////////////////////////////////////////////////////////////////////////////////

    private void LiberaVars()
    {
    }
  }
///////////////////////////////////////////////////////////////////////////////////////////////////////
