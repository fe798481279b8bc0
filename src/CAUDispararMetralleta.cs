

/// <summary>
/// Runs the machine-gun action as a per-tick state machine over TEstado. Orders reach
/// RecibeOrdenUsuario, which sends them to the Gestiona* handlers; each handler clears the stored
/// targets, keeps one creature, dummy or position, and then draws the weapon, turns toward the
/// target, or fires at once. Run is called every tick. Facing states fire once the body is within
/// MARGEN_ANGULO, and drawing, firing and holstering states poll the shooting state through
/// m_pComporUsuario. Holstering waits three ticks in ESPERANDO_ENFUNDADO, moves to ENFUNDANDO, and
/// ends in IniciaDesactivacion. Serialise saves and restores the state, the pending-holster flag,
/// the tick counter and the targets.
/// </summary>
public class CAUDispararMetralleta : CAcUsuario
{
  // Types

  private enum TEstado
  {
    /// <summary>
    /// INACTIVA is the only state for which CompruebaEstasActiva returns false, and Run does no
    /// per-tick work in it.
    /// </summary>
    INACTIVA,

    DESENFUNDANDO,
    /// <summary>
    /// Weapon drawn with no pending target; reached when a firing sequence ends or a shot request
    /// is refused.
    /// </summary>
    QUIETO_APUNTANDO,
    ENCARANDO_BICHO,
    ENCARANDO_DUMMY,
    ENCARANDO_POSICION,
    DISPARANDO_BICHO,
    DISPARANDO_DUMMY,
    DISPARANDO_POSICION,
    APUNTANDO_A_POSICION,
    /// <summary>
    /// Holster already requested; Run_EsperandoEnfundado counts ticks here before switching to
    /// ENFUNDANDO.
    /// </summary>
    ESPERANDO_ENFUNDADO,
    ENFUNDANDO
  };

  // Variables

  // private:
  private const float MARGEN_ANGULO = 5.0f;

  private TEstado m_uEstado;
  /// <summary>
  /// Set when a holster order arrives while drawing; checked when the draw or a firing sequence
  /// finishes, and cleared by Pri_EnfundaMetralleta.
  /// </summary>
  private bool m_bPendienteDeEnfundar;
  /// <summary>
  /// Run_Desenfundando checks the stored targets in this order: creature, then dummy, then
  /// position. ReseteaValoresDisparo clears all of them before each new order stores one.
  /// </summary>
  private CBicho m_pBichoADisparar;
  private CDummy m_pDummyADisparar;
  /// <summary>
  /// A position counts as set only while its pSector is non-null. The instance is reused: it is
  /// filled with CopyFrom and cleared by ReseteaValoresDisparo.
  /// </summary>
  private TDescriptorPosicion m_PosADisparar = new TDescriptorPosicion();
  /// <summary>
  /// Reset to 0 by Pri_EnfundaMetralleta and increased up to 3 by Run_EsperandoEnfundado.
  /// </summary>
  private int m_iNumTicksAntesEnfundado;

  // Constructors

  public CAUDispararMetralleta() { }

  // Destructors

  public override void End()
  {
    if (IsOk())
    {
      LiberaVars();
      base.End();
    }
  }

  // Methods

  public override int Init(CMsb pMsb)
  {
    // Clearing runs before base.Init, so the state is INACTIVA even when Init fails and 1 is
    // returned.
    BorraVars();
    base.Init(pMsb);
    if (!IsOk()) return 1;

    return 0;
  }

  public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
  {
    return base.Attach(pBicho, pComporUsuario);
  }

  public override void Run()
  {
    base.Run();

    switch (m_uEstado)
    {
      case TEstado.ENCARANDO_BICHO: Run_EncarandoBicho(); break;
      case TEstado.ENCARANDO_DUMMY: Run_EncarandoDummy(); break;
      case TEstado.ENCARANDO_POSICION: Run_EncarandoPosicion(); break;
      case TEstado.DISPARANDO_BICHO: Run_DisparandoBicho(); break;
      case TEstado.DISPARANDO_DUMMY: Run_DisparandoDummy(); break;
      case TEstado.DISPARANDO_POSICION: Run_DisparandoPosicion(); break;
      case TEstado.DESENFUNDANDO: Run_Desenfundando(); break;
      case TEstado.ENFUNDANDO: Run_Enfundando(); break;
      case TEstado.APUNTANDO_A_POSICION: Run_ApuntandoAPosicion(); break;
      case TEstado.ESPERANDO_ENFUNDADO: Run_EsperandoEnfundado(); break;

      // These states wait for a new order and need no per-tick work.
      case TEstado.INACTIVA:
      case TEstado.QUIETO_APUNTANDO:
      default: break;
    }
  }

  // común para bichos y para el jugador
  public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
  {
    bool bFoundVerb = true;

    switch (pOrdenUsuario.m_Verbo)
    {
      case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_METRALLETA:
        GestionaOrdenDesenfundar();
        break;

      // The RAW verbs and the machine-gun verbs are handled the same way.
      case TOrdenUsuario.Verbo.Val.V_DISPARA_A_BICHO_RAW:
      case TOrdenUsuario.Verbo.Val.V_DISPARA_METRALLETA_A_BICHO:
        GestionaOrdenDispararABicho(pOrdenUsuario.u.pBicho);
        break;

      case TOrdenUsuario.Verbo.Val.V_DISPARA_A_POSICION_RAW:
      case TOrdenUsuario.Verbo.Val.V_DISPARA_METRALLETA_A_POSICION:
        GestionaOrdenDispararAPosicion(pOrdenUsuario.u.Pos);
        break;

      case TOrdenUsuario.Verbo.Val.V_DISPARA_METRALLETA_A_DUMMY:
        GestionaOrdenDispararADummy(pOrdenUsuario.u.pDummy);
        break;

      case TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION:
        GestionaOrdenApuntarADireccion(pOrdenUsuario.u.Pos);
        break;

      case TOrdenUsuario.Verbo.Val.V_ENFUNDA_METRALLETA:
        GestionaOrdenEnfundar();
        break;

      // Any verb not listed returns false.
      default:
        bFoundVerb = false;
        break;
    }

    return bFoundVerb;
  }

  public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
  {
    // Selects the machine gun and starts from INACTIVA with no targets, so the order is handled
    // from a clean state.
    m_pComporUsuario.GDisparoSetArma(TTipoArma.ARMA_METRALLETA);

    m_uEstado = TEstado.INACTIVA;
    ReseteaValoresDisparo();

    RecibeOrdenUsuario(pOrdenUsuario);
  }

  public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
  {
    // NOTA: esta rutina solo recibe un motivo de desactivación por si
    // en el futuro es interesante poder desactivarla automáticamente por otro motivo
    // distinto de haber acabado la acción
    IdAU.Val uNuevaAU = m_pComporUsuario.GetIdAUProximaActivacion();
    bool bDesactivacionPorCambioAUporApostarse = false;

    // A switch to ID_AU_APOSTARSE skips the normal holster path.
    if (uNuevaAU == IdAU.Val.ID_AU_APOSTARSE)
    {
      bDesactivacionPorCambioAUporApostarse = true;
    }

    if (bDesactivacionPorCambioAUporApostarse)
    {
      // In that case a holster already playing is cut: its sequence and the weapon are removed.
      // Any other state just goes to INACTIVA.
      if (m_uEstado == TEstado.ENFUNDANDO)
      {
        m_pComporUsuario.QuitaSecuencia();
        m_pComporUsuario.GDisparoQuitaArma();
      }

      m_uEstado = TEstado.INACTIVA;
    }
    else
    {
      // ENFUNDANDO is reached only after the holster wait, so this branch is the final teardown.
      // It makes the gun transferable again, removes the weapon, turns off own initiative and
      // clears the pending flag.
      if (m_uEstado == TEstado.ENFUNDANDO)
      {
        Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_METRALLETA, false);
        m_pComporUsuario.GDisparoQuitaArma();

        // For any reason other than FIN_ACCION, the current sequence is dropped. If the creature
        // is looking through a window, the window holster sequence is put on both the creature and
        // its dummy.
        if (Motivo != TMotivoDesactivacion.FIN_ACCION)
        {
          m_pComporUsuario.QuitaSecuencia();

          if (m_pBicho.CompruebaEstaMirandoPorVentana())
          {
            m_pComporUsuario.PonSecuencia((uint)CBicho.TAccionesEnQueVive.A_ENFUNDANDOMETRALLETAMIRANDOPORVENTANA);
            m_pComporUsuario.PonSecuenciaDummy((uint)CBicho.TAccionesEnQueVive.A_ENFUNDANDOMETRALLETAMIRANDOPORVENTANA);
          }
        }

        m_pComporUsuario.ActivaIniciativaPropia(false);

        m_uEstado = TEstado.INACTIVA;
        m_bPendienteDeEnfundar = false;

        m_pComporUsuario.GDisparoQuitaArma();
      }
      else
      {
        // Starts holstering unless it is already under way. Example: from QUIETO_APUNTANDO,
        // Pri_EnfundaMetralleta gives ESPERANDO_ENFUNDADO, then ENFUNDANDO three ticks later. When
        // the sequence stops, Run_Enfundando calls this method again and takes the ENFUNDANDO
        // branch. If Pri_CompruebaPuedeDisparar fails, the state is left as it was.
        if (m_uEstado != TEstado.ESPERANDO_ENFUNDADO)
        {
          Pri_EnfundaMetralleta();
        }
      }
    }
  }

  public override bool CompruebaEstasActiva()
  {
    return (m_uEstado != TEstado.INACTIVA);
  }

  public override bool CompruebaPuedesSerDesactivada()
  {
    return true;
  }

  public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
  {
    base.RellenaInfoAliado(pInfoAliado);

    // This flag depends on the inventory, not on the action state.
    if (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_METRALLETA))
    {
      pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_METRALLETA);
    }

    // Any active state, including drawing and holstering, shows the ally as ready to fire on the
    // ally panel.
    if (m_uEstado != TEstado.INACTIVA)
      pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_PREPARADO_PARA_DISPARAR);

    if (m_uEstado == TEstado.DESENFUNDANDO)
      pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_ESTA_DESENFUNDANDO);

    if (m_uEstado == TEstado.ENFUNDANDO)
      pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_ESTA_ENFUNDANDO);
  }

  public override bool CompruebaPermitesTeletransporte()
  {
    return true;
  }

  public override IdAU.Val GetId()
  {
    return IdAU.Val.ID_AU_DISPARARMETRALLETA;
  }

  public override int Serialise(ISavRW _pRW)
  {
    // When reading, defaults are set first. Each savType or savPtr call passes the current value
    // and assigns the result back, so the same calls serve both reading and writing.
    if (_pRW.IsReading())
      BorraVars();

    base.Serialise(_pRW);

    if (IsOk())
    {
      // The state is stored as a single byte.
      m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
      m_bPendienteDeEnfundar = _pRW.savType(m_bPendienteDeEnfundar);
      m_iNumTicksAntesEnfundado = _pRW.savType(m_iNumTicksAntesEnfundado);

      m_pBichoADisparar = _pRW.savPtr(m_pBichoADisparar);
      m_pDummyADisparar = _pRW.savPtr(m_pDummyADisparar);

      m_PosADisparar.Serialise(_pRW);
    }

    return 0;
  }

  // private:

  private void BorraVars()
  {
    m_uEstado = TEstado.INACTIVA;
    m_bPendienteDeEnfundar = false;
    ReseteaValoresDisparo();
  }

  private void LiberaVars()
  {
  }

  /// <summary>
  /// Does nothing if the creature carries no machine gun. A result of 0 from GDisparoDesenfunda
  /// means the draw started. The gun is then locked in the inventory, and Run_Desenfundando waits
  /// for DESENFUNDADO. Any other result plays the refusal sound and deactivates.
  /// </summary>
  private void GestionaOrdenDesenfundar()
  {
    if (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_METRALLETA))
    {
      if (m_pComporUsuario.GDisparoDesenfunda() == 0)
      {
        Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_METRALLETA, true);
        m_uEstado = TEstado.DESENFUNDANDO;

        PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
        m_pBicho.ActivaIniciativaPropia(true);
      }
      else
      {
        PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
        IniciaDesactivacion();
      }
    }
  }

  /// <summary>
  /// If the weapon is not drawn, this draws it and waits in ENCARANDO_BICHO, turning toward the
  /// target if needed. If it is drawn, this turns if the body is more than MARGEN_ANGULO off, or
  /// otherwise fires at once. A refused shot leaves QUIETO_APUNTANDO.
  /// </summary>
  private void GestionaOrdenDispararABicho(CBicho pBicho)
  {
    if (Pri_CompruebaPuedeDisparar())
    {
      ReseteaValoresDisparo();
      m_pBichoADisparar = pBicho;

      TAngulo AnguloVerificacion = new TAngulo();
      AnguloVerificacion.SetGrados(MARGEN_ANGULO);

      // The draw branch is skipped while already in DESENFUNDANDO, so a second draw is not
      // requested.
      if ((!m_pComporUsuario.GDisparoArmaDesenfundada()) && (m_uEstado != TEstado.DESENFUNDANDO))
      {
        Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_METRALLETA, true);
        m_uEstado = TEstado.ENCARANDO_BICHO;

        // While the creature looks through a transfer, the facing check and the turn are both
        // skipped.
        if (
          (m_pBicho.GetTransferPorElQueMiro() == null) &&
          (!Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pBicho.GetDescPos_INSTANCE(), AnguloVerificacion))
        )
          m_pComporUsuario.EncaraHaciaPosicion(pBicho.GetpDescPos());

        // A non-zero result means the draw could not start, and the action shuts down.
        if (m_pComporUsuario.GDisparoDesenfunda() != 0)
        {
          IniciaDesactivacion();
        }
      }
      else
      {
        if (
          (m_pBicho.GetTransferPorElQueMiro() == null) &&
          (!Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pBicho.GetDescPos_INSTANCE(), AnguloVerificacion))
        )
        {
          m_pComporUsuario.EncaraHaciaPosicion(pBicho.GetpDescPos());
          m_uEstado = TEstado.ENCARANDO_BICHO;
        }
        else
        {
          // A result of 0 means the firing sequence started; Run_DisparandoBicho then waits for it
          // to end.
          if (m_pComporUsuario.GDisparoDisparaABicho(m_pBichoADisparar) == 0)
          {
            m_uEstado = TEstado.DISPARANDO_BICHO;
            m_pBicho.ActivaIniciativaPropia(true);
          }
          else
          {
            m_uEstado = TEstado.QUIETO_APUNTANDO;
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
          }
        }
      }
    }
    else
    {
      PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
    }
  }

  private void GestionaOrdenDispararAPosicion(TDescriptorPosicion Pos)
  {
    if (Pri_CompruebaPuedeDisparar())
    {
      ReseteaValoresDisparo();
      // The copy has to come after ReseteaValoresDisparo, which clears m_PosADisparar.
      m_PosADisparar.CopyFrom(Pos);

      TAngulo AnguloVerificacion = new TAngulo();
      AnguloVerificacion.SetGrados(MARGEN_ANGULO);

      if ((!m_pComporUsuario.GDisparoArmaDesenfundada()) && (m_uEstado != TEstado.DESENFUNDANDO))
      {
        Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_METRALLETA, true);
        m_uEstado = TEstado.ENCARANDO_POSICION;

        if (
          (m_pBicho.GetTransferPorElQueMiro() == null) &&
          (!Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, Pos, AnguloVerificacion))
        )
          m_pComporUsuario.EncaraHaciaPosicion(Pos);

        if (m_pComporUsuario.GDisparoDesenfunda() != 0)
        {
          IniciaDesactivacion();
        }
      }
      else
      {
        // This follows the same draw, turn and fire steps as GestionaOrdenDispararABicho, using
        // the stored position.
        if (
            (m_pBicho.GetTransferPorElQueMiro() == null) &&
            (!Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, Pos, AnguloVerificacion))
          )
        {
          m_pComporUsuario.EncaraHaciaPosicion(Pos);
          m_uEstado = TEstado.ENCARANDO_POSICION;
        }
        else
        {
          if (m_pComporUsuario.GDisparoDisparaAPosicion(m_PosADisparar) == 0)
          {
            m_uEstado = TEstado.DISPARANDO_POSICION;
            m_pBicho.ActivaIniciativaPropia(true);
          }
          else
          {
            m_uEstado = TEstado.QUIETO_APUNTANDO;
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
          }
        }
      }
    }
    else
    {
      PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
    }
  }

  /// <summary>
  /// This follows the same draw, turn and fire steps as GestionaOrdenDispararABicho, using the
  /// dummy's position from GetDescPos.
  /// </summary>
  private void GestionaOrdenDispararADummy(CDummy pDummy)
  {
    if (Pri_CompruebaPuedeDisparar())
    {
      ReseteaValoresDisparo();
      m_pDummyADisparar = pDummy;

      TAngulo AnguloVerificacion = new TAngulo();
      AnguloVerificacion.SetGrados(MARGEN_ANGULO);

      if ((!m_pComporUsuario.GDisparoArmaDesenfundada()) && (m_uEstado != TEstado.DESENFUNDANDO))
      {
        Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_METRALLETA, true);
        m_uEstado = TEstado.ENCARANDO_DUMMY;

        if (
          (m_pBicho.GetTransferPorElQueMiro() == null) &&
          (!Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pDummy.GetDescPos(), AnguloVerificacion))
        )
          m_pComporUsuario.EncaraHaciaPosicion(pDummy.GetDescPos());

        if (m_pComporUsuario.GDisparoDesenfunda() != 0)
        {
          IniciaDesactivacion();
        }
      }
      else
      {
        if (
          (m_pBicho.GetTransferPorElQueMiro() == null) &&
          (!Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pDummy.GetDescPos(), AnguloVerificacion))
        )
        {
          m_pComporUsuario.EncaraHaciaPosicion(pDummy.GetDescPos());
          m_uEstado = TEstado.ENCARANDO_DUMMY;
        }
        else
        {
          if (m_pComporUsuario.GDisparoDisparaADummy(m_pDummyADisparar) == 0)
          {
            m_uEstado = TEstado.DISPARANDO_DUMMY;
            m_pBicho.ActivaIniciativaPropia(true);
          }
          else
          {
            m_uEstado = TEstado.QUIETO_APUNTANDO;
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
          }
        }
      }
    }
    else
    {
      PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
    }
  }

  private void GestionaOrdenApuntarADireccion(TDescriptorPosicion Pos)
  {
    if (Pri_CompruebaPuedeDisparar())
    {
      // Aiming is accepted only in these three states, and only for a position with a sector. The
      // turn is then tracked by Run_ApuntandoAPosicion.
      switch (m_uEstado)
      {
        case TEstado.DESENFUNDANDO:
        case TEstado.QUIETO_APUNTANDO:
        case TEstado.APUNTANDO_A_POSICION:
          {
            if (Pos.pSector != null)
            {
              m_pComporUsuario.EncaraHaciaPosicion(Pos);
              m_uEstado = TEstado.APUNTANDO_A_POSICION;
            }
          }
          break;

        default:
          // la secuencia de desenfundo debe acabar y se ignora
          // el resto de los estados significan que ya se estaba disparando y no se puede interrumpir
          break;
      }
    }
  }

  private void GestionaOrdenEnfundar()
  {
    // The order is ignored when the weapon can't be used or holstering is already in its final
    // phase.
    if ((Pri_CompruebaPuedeDisparar()) && (m_uEstado != TEstado.ENFUNDANDO))
    {
      if (m_uEstado == TEstado.DESENFUNDANDO)
      {
        // como no está bien desenfundada no puede buscarse la secuencia de enfunde correcta
        // la demoro hasta que termine el desenfundo
        m_bPendienteDeEnfundar = true;
      }
      else
      {
        Pri_EnfundaMetralleta();
      }
    }
  }

  /// <summary>
  /// No timeout: this keeps checking every tick until the angle is within MARGEN_ANGULO (5
  /// degrees).
  /// </summary>
  private void Run_EncarandoBicho()
  {
    TAngulo AnguloVerificacion = new TAngulo();
    AnguloVerificacion.SetGrados(MARGEN_ANGULO);

    if (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_pBichoADisparar.GetDescPos_INSTANCE(), AnguloVerificacion))
      DisparaBicho();
  }

  private void Run_EncarandoDummy()
  {
    TAngulo AnguloVerificacion = new TAngulo();
    AnguloVerificacion.SetGrados(MARGEN_ANGULO);

    if (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_pDummyADisparar.GetDescPos(), AnguloVerificacion))
      DisparaDummy();
  }

  private void Run_EncarandoPosicion()
  {
    TAngulo AnguloVerificacion = new TAngulo();
    AnguloVerificacion.SetGrados(MARGEN_ANGULO);

    if (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_PosADisparar, AnguloVerificacion))
      DisparaPosicion();
  }

  /// <summary>
  /// This waits until the shooting component leaves DISPARO_SECUENCIA. It then returns to
  /// QUIETO_APUNTANDO and carries out any deferred holster.
  /// </summary>
  private void Run_DisparandoBicho()
  {
    uint uEstado = m_pComporUsuario.GDisparoGetEstado();
    if (uEstado != CComporUsuario_Disparo.TDisparo_Estado.DISPARO_SECUENCIA)
    {
      ReseteaValoresDisparo();
      m_uEstado = TEstado.QUIETO_APUNTANDO;

      if (m_bPendienteDeEnfundar)
        Pri_EnfundaMetralleta();
    }
  }

  private void Run_DisparandoDummy()
  {
    uint uEstado = m_pComporUsuario.GDisparoGetEstado();
    if (uEstado != CComporUsuario_Disparo.TDisparo_Estado.DISPARO_SECUENCIA)
    {
      ReseteaValoresDisparo();
      m_uEstado = TEstado.QUIETO_APUNTANDO;

      if (m_bPendienteDeEnfundar)
        Pri_EnfundaMetralleta();
    }
  }

  private void Run_DisparandoPosicion()
  {
    uint uEstado = m_pComporUsuario.GDisparoGetEstado();
    if (uEstado != CComporUsuario_Disparo.TDisparo_Estado.DISPARO_SECUENCIA)
    {
      ReseteaValoresDisparo();
      m_uEstado = TEstado.QUIETO_APUNTANDO;

      if (m_bPendienteDeEnfundar)
        Pri_EnfundaMetralleta();
    }
  }

  /// <summary>
  /// Once the draw reaches DESENFUNDADO, a deferred holster takes priority. Otherwise the stored
  /// target order is reissued, which now takes the drawn-weapon path.
  /// </summary>
  private void Run_Desenfundando()
  {
    if (m_pComporUsuario.GDisparoGetEstado() == CComporUsuario_Disparo.TDisparo_Estado.DESENFUNDADO)
    {
      if (m_bPendienteDeEnfundar)
      {
        Pri_EnfundaMetralleta();
      }
      else
      {
        if (m_pBichoADisparar != null)
          GestionaOrdenDispararABicho(m_pBichoADisparar);
        else if (m_pDummyADisparar != null)
          GestionaOrdenDispararADummy(m_pDummyADisparar);
        else if (m_PosADisparar.pSector != null)
        {
          // A copy is passed because GestionaOrdenDispararAPosicion clears m_PosADisparar before
          // copying from its argument. Passing the field itself would copy an already cleared
          // position.
          TDescriptorPosicion PosGuardada = new TDescriptorPosicion();
          PosGuardada.CopyFrom(m_PosADisparar);
          GestionaOrdenDispararAPosicion(PosGuardada);
        }
        else
          m_uEstado = TEstado.QUIETO_APUNTANDO;
      }
    }
  }

  private void Run_Enfundando()
  {
    // When the holster sequence stops, the state is still ENFUNDANDO, so IniciaDesactivacion runs
    // the final teardown branch.
    if (m_pComporUsuario.GDisparoGetEstado() != CComporUsuario_Disparo.TDisparo_Estado.DISPARO_SECUENCIA)
    {
      PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
      IniciaDesactivacion();
    }
  }

  private void Run_ApuntandoAPosicion()
  {
    // si el comportamiento del control de movimiento no ha encontrado richa
    // se pasa a un estado en el no se puede mover la metralleta
    if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
      m_uEstado = TEstado.QUIETO_APUNTANDO;
  }

  private void Run_EsperandoEnfundado()
  {
    // Example: starting from 0, the calls see 0, 1 and 2 and increase the counter. The fourth call
    // sees 3 and switches to ENFUNDANDO.
    if (m_iNumTicksAntesEnfundado == 3)
      m_uEstado = TEstado.ENFUNDANDO;
    else
      m_iNumTicksAntesEnfundado++;
  }

  /// <summary>
  /// The state is set before the shot call. The targets are cleared right after it, so a later
  /// Run_Desenfundando does not fire at them again.
  /// </summary>
  private void DisparaBicho()
  {
    if (Pri_CompruebaPuedeDisparar())
    {
      m_uEstado = TEstado.DISPARANDO_BICHO;
      m_pBicho.ActivaIniciativaPropia(true);

      m_pComporUsuario.GDisparoDisparaABicho(m_pBichoADisparar);
      ReseteaValoresDisparo();
    }
  }

  private void DisparaDummy()
  {
    if (Pri_CompruebaPuedeDisparar())
    {
      m_uEstado = TEstado.DISPARANDO_DUMMY;
      m_pComporUsuario.GDisparoDisparaADummy(m_pDummyADisparar);
      ReseteaValoresDisparo();
    }
  }

  private void DisparaPosicion()
  {
    if (Pri_CompruebaPuedeDisparar())
    {
      m_uEstado = TEstado.DISPARANDO_POSICION;
      m_pComporUsuario.GDisparoDisparaAPosicion(m_PosADisparar);
      ReseteaValoresDisparo();
    }
  }

  /// <summary>
  /// Returns true only when GetBichoHabitaculoEnElQueEsta is null, the physical state is
  /// FST_ANDANDO or FST_AGACHADO, and the creature's container holds a machine gun. A null
  /// container gives false.
  /// </summary>
  private bool Pri_CompruebaPuedeDisparar()
  {
    bool bPuedeDisparar = false;

    if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null)
    {
      bool bEstaEnCondicionesDePoderSacarla = false;

      CBicho.TEstadoFisico eTipoEF = m_pBicho.GetEstadoFisico();
      if ((eTipoEF == CBicho.TEstadoFisico.FST_ANDANDO) ||
          (eTipoEF == CBicho.TEstadoFisico.FST_AGACHADO))
      {
        bEstaEnCondicionesDePoderSacarla = true;
      }

      if (bEstaEnCondicionesDePoderSacarla)
      {
        CContenedor pContenedor = m_pBicho.GetContenedor();
        if (pContenedor != null)
        {
          if (pContenedor.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_METRALLETA))
          {
            bPuedeDisparar = true;
          }
        }
      }
    }

    return bPuedeDisparar;
  }

  private void Pri_EnfundaMetralleta()
  {
    // Own initiative is turned off even when the holster can't start; in that case the state does
    // not change.
    m_pComporUsuario.ActivaIniciativaPropia(false);

    if (Pri_CompruebaPuedeDisparar())
    {
      m_pComporUsuario.GDisparoEnfunda();
      m_bPendienteDeEnfundar = false;
      m_iNumTicksAntesEnfundado = 0;
      m_uEstado = TEstado.ESPERANDO_ENFUNDADO;
    }
  }

  private void ReseteaValoresDisparo()
  {
    m_pBichoADisparar = null;
    m_pDummyADisparar = null;
    // A null pSector marks the position as unset for Run_Desenfundando.
    m_PosADisparar.Posicion = TVector3.Zero;
    m_PosADisparar.pSector = null;
  }
}
