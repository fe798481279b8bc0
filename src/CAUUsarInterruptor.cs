/*
 * Makes a character use a switch: it walks to the switch if needed, turns to face it, plays a use
 * animation and notifies the switch once. `Init` builds a bitmask of usable switch types from the
 * `INTERRUPTORES` config list. A `V_USA_INTERRUPTOR` order either turns the character at once or
 * starts a walk, and `Run` then advances through `E_GOTO_INTERRUPTOR`, `E_ORIENTA` and
 * `E_USANDO_INTERRUPTOR` by polling the movement and animation managers. The switch receives
 * `MSG_INTERRUPTOR_USADO` at the animation's time mark, at the animation's end, or on early
 * deactivation. `m_bInterruptorUsado` makes sure that happens only once per use.
 */
using UnityEngine;

public class CAUUsarInterruptor : CAcUsuario
{
  private const string STR_MSB_INTERRUPTORES = "INTERRUPTORES";

  private enum TEstado
  {
    /// <summary>
    /// `E_NULO` is the cleared value from `BorraVars`; `Run` ignores it, but `CompruebaEstasActiva`
    /// counts only `E_INACTIVA` as inactive.
    /// </summary>
    E_NULO = 0,
    E_INACTIVA,
    E_GOTO_INTERRUPTOR,
    E_ORIENTA,
    E_USANDO_INTERRUPTOR,
  }

  // -----------------
  private TEstado m_uEstado;
  /// <summary>
  /// Bitmask of switch types this character may use; the base `INTERRUPTOR` bit is always present.
  /// </summary>
  private uint    m_uTiposInterruptorUsables;
  /// <summary>
  /// True once the current switch has been notified; guards against a second notification.
  /// </summary>
  private bool    m_bInterruptorUsado;
  private CBicho  m_pBichoInterruptor;

  // -----------------
  public CAUUsarInterruptor()
    : base()
  {
  }

  // -----------------
  public override void End()
  {
    if (IsOk() == true)
    {
      LiberaVars();
      base.End();
    }
  }

  // -----------------
  public override int Init(CMsb _pMsb)
  {
    int iError = 1;
    
    BorraVars();
    
    // The default type is set before the config is read, so it survives a missing or empty list.
    m_uTiposInterruptorUsables = (uint) CComporInterruptor.TipoInterruptor.INTERRUPTOR;

    if (base.Init(_pMsb) == 0)
    {
      if (_pMsb != null)
      {
        CMsb pCfg = _pMsb.FindKey(STR_MSB_INTERRUPTORES);
        if (pCfg != null)
        {
          // Each indexed entry is a type name whose bit is ORed in; repeated names are harmless
          // because OR is idempotent.
          uint uNumElem = (uint) pCfg.GetNumIndexed();
          for (uint i = 0; i < uNumElem; ++i)
          {
            string sTipo = pCfg.GetByIndex((int)i).GetStr();
            m_uTiposInterruptorUsables |= CComporInterruptor.GetTipoInterruptorPorNombre(sTipo);
          }
        }
      }

      // Inicializa el AU

      m_uEstado = TEstado.E_INACTIVA;

      // Retorno

      iError = 0;
    }

    return(iError);
  }

  // -----------------
  public override int Attach(CBicho _pBicho, CComporUsuario _pComporUsuario)
  {
    int iError = 1;

    if (base.Attach(_pBicho, _pComporUsuario) == 0)
    {
      iError = 0;
    }

    return(iError);
  }

  // -----------------
  public override bool RecibeMensaje(int iMensaje, object objParam)
  {
    bool bAceptado = false;

    // No message is accepted, and the base class is not consulted.
    return(bAceptado);
  }

  // -----------------
  public override bool RecibeOrdenUsuario(TOrdenUsuario _pOrdenUsuario)
  {
    bool bAceptada = true;

    switch (_pOrdenUsuario.m_Verbo)
    {
      case TOrdenUsuario.Verbo.Val.V_USA_INTERRUPTOR:
      {
        ProcesaOrdenUsarInterruptor(_pOrdenUsuario);
        break;
      }

      default:
      {
        bAceptada = false;
        break;
      }
    }

    return(bAceptada);
  }

  // -----------------
  public override void Run()
  {
    // `E_NULO` falls to `default` and does nothing.
    switch (m_uEstado)
    {
      case TEstado.E_INACTIVA:
      {
        break;
      }

      case TEstado.E_GOTO_INTERRUPTOR:
      {
        RunGotoInterruptor();
        break;
      }

      case TEstado.E_ORIENTA:
      {
        RunOrienta();
        break;
      }

      case TEstado.E_USANDO_INTERRUPTOR:
      {
        RunUsandoInterruptor();
        break;
      }

      default:
      {
        break;
      }
    }
  }

  // -----------------
  public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario _pOrdenUsuario)
  {
    // Activation is handled exactly like receiving the order.
    RecibeOrdenUsuario(_pOrdenUsuario);
  }

  // -----------------
  public override void IniciaDesactivacion(TMotivoDesactivacion _tMotivo = TMotivoDesactivacion.FIN_ACCION)
  {
    // An `INTERNA` reason keeps the current animation sequence; any other reason removes it.
    if (_tMotivo != TMotivoDesactivacion.INTERNA)
    {
      m_pComporUsuario.QuitaSecuencia();
    }

    // Stopping mid-use before the notification still applies the sequence's representative frames
    // and notifies the switch, so an interrupted use still triggers it once.
    if (m_uEstado == TEstado.E_USANDO_INTERRUPTOR)
    {
      if (m_bInterruptorUsado == false)
      {
        m_pComporUsuario.ActivaFramesRepresentativos(GetSecuencia());
        NotificaUso(m_pBichoInterruptor);
      }
    }

    m_pComporUsuario.ActivaIniciativaPropia(false);
    m_pComporUsuario.Para();

    // `BorraVars` sets `E_NULO` and clears the target and flag; the state is then forced to
    // `E_INACTIVA`. The type mask is kept.
    BorraVars();
    m_uEstado = TEstado.E_INACTIVA;
  }

  // -----------------
  public override bool CompruebaEstasActiva()
  {
    return(m_uEstado == TEstado.E_INACTIVA) ? (false) : (true);
  }

  // -----------------
  public override bool CompruebaPuedesSerDesactivada()
  {
    return(true);
  }

  // -----------------
  public override bool CompruebaPermitesTeletransporte()
  {
    // Teleport is refused only while the use animation plays.
    return(m_uEstado == TEstado.E_USANDO_INTERRUPTOR) ? (false) : (true);
  }

  // -----------------
  public override IdAU.Val GetId()
  {
    return(IdAU.Val.ID_AU_USAR_INTERRUPTOR);
  }

  // -----------------
  public override void RellenaInfoAliado(TInfoAliado _pInfoAliado)
  {
    // The base class fills its part before the null check on the parameter.
    base.RellenaInfoAliado(_pInfoAliado);

    if (_pInfoAliado != null)
    {
      _pInfoAliado.FlagsPuedeUsar.Set(CBicho.TFlagsUsar.FU_INTERRUPTOR);

      _pInfoAliado.uTipoInterruptoresUsables = m_uTiposInterruptorUsables;

      if (m_uEstado == TEstado.E_USANDO_INTERRUPTOR)
      {
        _pInfoAliado.FlagsGenerales2.Set(TInfoAliado.FL_ESTA_USANDO_INTERRUPTOR);
      }
    }
  }

  // -----------------
  private void RunGotoInterruptor()
  {
    // Arrival starts the turn toward the switch; an executing walk keeps waiting and failure ends
    // the action.
    CGestorMovimiento.TEstadoEjec tEjec = m_pComporUsuario.GetEstadoMovimiento();
    switch(tEjec)
    {
      case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
      {
        OrientateHaciaInterruptor(m_pBichoInterruptor);
        break;
      }

      case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
      {
        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        break;
      }
    }
  }

  // -----------------
  private void RunOrienta()
  {
    CGestorMovimiento.TEstadoEjec tEjec = m_pComporUsuario.GetEstadoMovimiento();
    switch(tEjec)
    {
      // Once the turn is done, the dramatic window is opened and the use sequence is queued before
      // the state changes to `E_USANDO_INTERRUPTOR`.
      case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
      {
        LanzarVentanaDramatica();

        m_pComporUsuario.PonSecuencia(GetSecuencia());
        m_uEstado = TEstado.E_USANDO_INTERRUPTOR;
        break;
      }

      case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
      {
        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        break;
      }
    }
  }

  // -----------------
  private void RunUsandoInterruptor()
  {
    // This state is driven by the animation manager, not the movement manager.
    CGestorAnimPeaton.TEstadoEjecucion tEjec = m_pComporUsuario.GetEstadoAnim();
    switch(tEjec)
    {
      case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
      {
        // The notification fires at the sequence's time mark; the flag stops repeats if the mark
        // is reported on several ticks.
        if (SecuenciaEnMarcaDeTiempo() == true)
        {
          if (m_bInterruptorUsado == false)
          {
            NotificaUso(m_pBichoInterruptor);
          }
        }
        break;
      }
      
      case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
      {
        // Fallback for a sequence that ended without its mark triggering the notification.
        if (m_bInterruptorUsado == false)
        {
          NotificaUso(m_pBichoInterruptor);
        }

        PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        break;
      }
    }
  }

  // -----------------
  private void ProcesaOrdenUsarInterruptor(TOrdenUsuario _pOrdenUsuario)
  {
    bool bAceptada = false;
    
    CBicho pBichoInterruptor = _pOrdenUsuario.u.pBicho;
    if (pBichoInterruptor != null)
    {
      bool bModoCorrer = ( _pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE );
      CGestorEstadosLogicos.TEstadoLogico tPostura = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

      // The target is stored before the reach check; on failure, deactivation clears it again.
      m_pBichoInterruptor = pBichoInterruptor;

      // Within reach the walk is skipped, so no start sound is played and own initiative is not
      // enabled.
      if (m_pBicho.EstaEnAreaDeManejo(pBichoInterruptor))
      {
        OrientateHaciaInterruptor(m_pBichoInterruptor);
        bAceptada = true;
      }
      else
      {
        // Inicia el goto

        if (m_pComporUsuario.VeteABicho(pBichoInterruptor, bModoCorrer, tPostura, TTipoUso.USO_APROXIMAR) == 0)
        {
          // Envia el mensaje de que la orden esta aceptada

          PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);

          // Marca el modo de ejecucion

          m_pComporUsuario.ActivaIniciativaPropia(true);

          // Marca el estado global

          m_uEstado = TEstado.E_GOTO_INTERRUPTOR;
          bAceptada = true;
        }
      }
    }

    // Niega la orden si procede

    if (bAceptada == false)
    {
      // Reached with a null target or when `VeteABicho` fails to start the walk.
      PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
      IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
  }

  // -----------------
  private void OrientateHaciaInterruptor(CBicho _pBichoInterruptor)
  {
    if (_pBichoInterruptor != null)
    {
      // Calcula el angulo desde el bicho a su bicho destino

      TVector3 Dir;
      Dir = new TVector3();
      // `Dir` is the switch's position minus the character's; only its x and y build the angle.
      GlobalMembers.SubVector(ref Dir, _pBichoInterruptor.GetPos(), m_pBicho.GetPos());
      TAngulo angIni;
      angIni = new TAngulo();
      angIni.SetFromVector(Dir.x, Dir.y);
      // The turn is tracked through the movement state, which `RunOrienta` polls.
      m_pComporUsuario.GiraSobreMundo(angIni);
      m_uEstado = TEstado.E_ORIENTA;
    }
    else
    {
      IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
  }

  // -----------------
  private void NotificaUso(CBicho _pBichoInterruptor)
  {
    if (_pBichoInterruptor != null)
    {
      // The user character is passed as the message parameter.
      _pBichoInterruptor.RecibeMensaje((int) TMensaje.MSG_INTERRUPTOR_USADO, m_pBicho);
    }

    // Set even when there is no switch, so a later call sends nothing.
    m_bInterruptorUsado = true;
  }

  // -----------------
  private bool SecuenciaEnMarcaDeTiempo()
  {
    bool bRespuesta = false;

    // With a time mark, the answer is whether the sequence is at it. Without one, the answer is
    // true when the character lacks the sequence or the animation has completed.
    if (m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(GetSecuencia()) == true)
    {
      bRespuesta = m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(GetSecuencia(), null);
    }
    else
    {
      bRespuesta = (m_pBicho.Anim_TieneSecuencia(GetSecuencia()) == false) ||
                   (m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO);
    }

    return(bRespuesta);
  }

  // -----------------
  private uint GetSecuencia()
  {
    // One id is used standing and another crouched; it is re-evaluated on every call, so all
    // callers follow the current posture.
    uint uSecuencia = 770u;
    
    if (m_pBicho.EstaAgachado() == true)
    {
      uSecuencia = 771u;
    }
    
    return(uSecuencia);
  }

  // -----------------
  private void LanzarVentanaDramatica()
  {
    if (m_pBichoInterruptor != null)
    {
      TInfoPosDramatica tInfoPosDramatica = new TInfoPosDramatica();
      tInfoPosDramatica.BorraVars();

      // The dramatic window opens only when the switch has special info whose position data names
      // a sector; otherwise the use goes on without it.
      TINFOINTERRUPTOR pInfoInterruptorSector = (TINFOINTERRUPTOR) m_pBichoInterruptor.GetInfoEspecial();
      if (pInfoInterruptorSector != null)
      {
        pInfoInterruptorSector.GetDatosPosVentanaDramatica(tInfoPosDramatica);

        if (tInfoPosDramatica.Pos.pSector != null)
        {
          m_pComporUsuario.InitVentanaDramatica(tInfoPosDramatica, 
                                                CComporUsuario.TTipoVentanaDramatica.TVD_INTERRUPTOR, 
                                                pInfoInterruptorSector.bTiempoVisualizacionLargo);
        }
      }
    }
    else
    {
      // Uses the default reason, `FIN_ACCION`.
      IniciaDesactivacion();
    }
  }

  // -----------------
  private void BorraVars()
  {
    m_uEstado       = TEstado.E_NULO;
    m_pBichoInterruptor = null;
    m_bInterruptorUsado = false;
  }

  // -----------------
  private void LiberaVars()
  {
  }
  
  // -----------------
  public override int Serialise(ISavRW _pRW)
  {
    // On load the fields are cleared first; the fields are read and written in the same order, and
    // only when the base object is valid.
    if (_pRW.IsReading() == true)
    {
      BorraVars();
    }

    base.Serialise(_pRW);

    if (IsOk()==true)
    {
      m_uEstado                   = (TEstado)     _pRW.savType((byte) m_uEstado);
      m_uTiposInterruptorUsables  =               _pRW.savType(m_uTiposInterruptorUsables);
      m_bInterruptorUsado         =               _pRW.savType(m_bInterruptorUsado);
      m_pBichoInterruptor         =               _pRW.savPtr(m_pBichoInterruptor);
    }

    return(0);
  }
}
