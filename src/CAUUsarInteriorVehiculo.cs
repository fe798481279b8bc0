/*
 * Moves a character to a vehicle and asks that vehicle to take it inside, as a small state machine
 * driven by user orders, per-tick `Run` calls and messages. An order stores the target vehicle and
 * starts a walk (`ST_YENDO_A_MONTAR`). On arrival the character first stands up if crouched
 * (`ST_LEVANTANDOSE`), then sends `MSG_QUIERO_ENTRAR` to the vehicle. If the vehicle accepts, the
 * action waits in `ST_ENTRANDO_EN_VEHICULO` until `MSG_YA_HAS_ENTRADO` arrives, which ends it.
 * `m_Estado` and `m_pVehiculo` are the only state; deactivation resets both, and `Serialise` saves
 * both.
 */
using UnityEngine;

public class CAUUsarInteriorVehiculo : CAcUsuario
{
  enum TEstado
  {
    ST_INACTIVA,
    ST_ENTRANDO_EN_VEHICULO,
    ST_YENDO_A_MONTAR,
    ST_LEVANTANDOSE,
    ST_FRENANDO
  }

  public CAUUsarInteriorVehiculo() 
  {
  }

  public override void End()  
  {
    if (IsOk())
    {
      LiberaVars();
      base.End();
    }
  }
  
  /// <summary>
  /// Clears the fields before the base init, so the action is inactive even when that init fails;
  /// returns 0 on success and 1 on failure.
  /// </summary>
  public override int Init(CMsb pMsb)
  {
    BorraVars();
    int iError = 1;

    if (base.Init(pMsb) == 0)
    {
      iError = 0;
    }

    return iError;
  }

  public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
  {
    int iError = 1;

    if (base.Attach(pBicho, pComporUsuario) == 0)
    {
      iError = 0;
    }
    
    return iError;
  }

  public override void Run()
  {
    base.Run();
    
    // `ST_INACTIVA` and `ST_ENTRANDO_EN_VEHICULO` do no per-tick work; the entering state only
    // ends through `MSG_YA_HAS_ENTRADO` in `RecibeMensaje`.
    switch (m_Estado)
    {
      case TEstado.ST_INACTIVA:
        break;
      
      case TEstado.ST_ENTRANDO_EN_VEHICULO:
        break;
      
      case TEstado.ST_YENDO_A_MONTAR:
      {
        Run_YendoAMontar();
        break;
      }
      
      case TEstado.ST_LEVANTANDOSE:
      {
        Run_Levantandose();
        break;
      }
      
      case TEstado.ST_FRENANDO:
      {
        Run_Frenando();
        break;
      }
    }
  }

  public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
  {
    bool bRespuesta = true;

    switch (pOrdenUsuario.m_Verbo)
    {
      case TOrdenUsuario.Verbo.Val.V_MONTA_INTERIOR_VEHICULO:
      {
        GestionaOrdenMontaVehiculoInterior(pOrdenUsuario);
        break;
      }
      
      case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
      {
        // Stopping only acts while walking to the vehicle; in every other state the order is still
        // reported as accepted, because `bRespuesta` stays true.
        if (m_Estado == TEstado.ST_YENDO_A_MONTAR)
        {
          // A crouched walker is braked and left in `ST_FRENANDO` until the move ends; otherwise
          // deactivation runs at once, and it calls `Para` because the state is still
          // `ST_YENDO_A_MONTAR`.
          if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO)
          {
            m_Estado = TEstado.ST_FRENANDO;
            m_pComporUsuario.Frena();
          }
          else
          {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
          }
        }
        break;
      }

      default:
      {
        // Returning false tells the caller this action did not handle the verb.
        bRespuesta = false;
        break;
      }
    }
    
    return bRespuesta;
  }

  public override bool RecibeMensaje(int iMensaje, object objParam)
  {
    bool bAceptado = false;

    TMensaje msg = (TMensaje)iMensaje;
    // Entry is confirmed: the camera is centred on the character, then the action ends.
    if (msg == TMensaje.MSG_YA_HAS_ENTRADO)
    {
      Misc.CentraCamaraEnBichoSiEsElActivo(m_pBicho);
      
      IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
      bAceptado = true;
    }

    // Short-circuit evaluation means the base class only sees the message when this class did not
    // accept it.
    bAceptado = bAceptado || base.RecibeMensaje(iMensaje, objParam);
    
    return bAceptado;
  }

  public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
  {
    // Activation is the same as receiving the order, so activating with
    // `V_MONTA_INTERIOR_VEHICULO` starts the walk.
    RecibeOrdenUsuario(pOrdenUsuario);
  }

  public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
  {
    // `Para` is only needed while a walk is under way, so it must run before the state is reset.
    if (m_Estado == TEstado.ST_YENDO_A_MONTAR)
    {
      m_pComporUsuario.Para();
    }
    
    m_Estado      = TEstado.ST_INACTIVA;
    m_pVehiculo   = null;
    
    m_pComporUsuario.ActivaIniciativaPropia(false);
  }

  public override bool CompruebaEstasActiva() 
  {
    return m_Estado != TEstado.ST_INACTIVA;
  }

  /// <summary>
  /// Once the vehicle has accepted the request, the action cannot be cancelled until the entry
  /// message arrives.
  /// </summary>
  public override bool CompruebaPuedesSerDesactivada() 
  {
    bool bPuede = (m_Estado != TEstado.ST_ENTRANDO_EN_VEHICULO);
    
    return bPuede; 
  }

  public override bool CompruebaPermitesTeletransporte()
  {
    // Teleport is refused while walking to the vehicle or entering it, because either would leave
    // `m_pVehiculo` out of step with the character's position.
    bool bPermiteTeletransporte = false;
    
    if ((m_Estado != TEstado.ST_YENDO_A_MONTAR) &&
        (m_Estado != TEstado.ST_ENTRANDO_EN_VEHICULO))
    {
      bPermiteTeletransporte = true;
    }
    
    return bPermiteTeletransporte;
  }
 
  public override IdAU.Val GetId()
  {
    return IdAU.Val.ID_AU_USAR_INTERIOR_VEHICULO;
  }
  
  public override void RellenaInfoAliado(TInfoAliado pInfoAliado) 
  {
    pInfoAliado.FlagsPuedeUsar.Set(CBicho.TFlagsUsar.FU_ESCOTILLA);
    // The usable and drivable flags are advertised in every state; only the entering flag depends
    // on `m_Estado`.
    pInfoAliado.FlagsPuedeConducir.Set(CBicho.TFlagsConducir.FCOND_WILLIS | CBicho.TFlagsConducir.FCOND_TANQUE | CBicho.TFlagsConducir.FCOND_ZODIAK | CBicho.TFlagsConducir.FCOND_CAMION | CBicho.TFlagsConducir.FCOND_PATRULLERA | CBicho.TFlagsConducir.FCOND_LANCHA_MOTORA | CBicho.TFlagsConducir.FCOND_BARCAZA);
    
    if (m_Estado == TEstado.ST_ENTRANDO_EN_VEHICULO)
    {
      pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_SALIENDO_ENTRANDO_HABITACULO);
    }
  }
  
  public override int Serialise(ISavRW _pRW)
  {
    // On load the fields are cleared first, so a failed base `Serialise` leaves the action
    // inactive; the field order must be the same for saving and loading.
    if (_pRW.IsReading())
    {
      BorraVars();
    }
    
    base.Serialise(_pRW);

    
    if (IsOk())
    {
      m_Estado    = (TEstado) _pRW.savType((byte)m_Estado);
      m_pVehiculo = _pRW.savPtr(m_pVehiculo);
    }
    
    return 0;
  }
  
  // ----------------------------------------------------------------------
  // Funciones de update de cada estado
  // ----------------------------------------------------------------------
  void Run_YendoAMontar()
  {
    // Walking and standing up both report progress through the movement state, which is read once
    // per tick here.
    CGestorMovimiento.TEstadoEjec EstadoMov = m_pComporUsuario.GetEstadoMovimiento();

    if (m_pVehiculo != null)
    {
      switch (EstadoMov)
      {
        case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
        {
          // A crouched arrival switches to the normal posture and waits in `ST_LEVANTANDOSE`; the
          // entry request is sent only when standing.
          if (m_pBicho.EstaAgachado())
          {
            m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
            m_Estado = TEstado.ST_LEVANTANDOSE;
          }
          else
          {
            EntraEnVehiculoInterior(m_pVehiculo);
          }
          break;
        }

        // Failure ends the action; any other movement state keeps the walk waiting.
        case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
        {
          IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
          break;
        }
      }
    }
    else
    {
      IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
  }
  
  void Run_Levantandose()
  {
    if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
    {
      // The request is sent only if the vehicle is still set and not dead.
      if ((m_pVehiculo != null) &&
          (!m_pVehiculo.EstaMuerto()))
      {
        EntraEnVehiculoInterior(m_pVehiculo);
      }
    }
  }

  void Run_Frenando()
  {
    // Both completion and failure of the brake end the action.
    if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
    {
      IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
  }
  
  // ----------------------------------------------------------------------
  void GestionaOrdenMontaVehiculoInterior(TOrdenUsuario pOrdenUsuario)
  {
    // Se permite reasignar la orden
    
    if (pOrdenUsuario.u.pBicho != null)
    {
      // A new order may replace the target while walking or standing up, but is ignored while
      // entering; a null target changes nothing.
      if (m_Estado != TEstado.ST_ENTRANDO_EN_VEHICULO)
      {
        bool bModoCorrer = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
  
        // Obtiene la postura mas adecuada para moverse
        
        CGestorEstadosLogicos.TEstadoLogico tPostura = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

        
        // `VeteABicho` returns 0 when the walk starts; only then are initiative, state and target
        // set, otherwise the action ends.
        if (m_pComporUsuario.VeteABicho(pOrdenUsuario.u.pBicho, bModoCorrer, tPostura, TTipoUso.USO_APROXIMAR) == 0)
        {
          m_pComporUsuario.ActivaIniciativaPropia(true);
          
          m_Estado    = TEstado.ST_YENDO_A_MONTAR;
          m_pVehiculo = pOrdenUsuario.u.pBicho;
        }
        else
        {
          IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
      }
    }
  }
  
  // ----------------------------------------------------------------------
  void EntraEnVehiculoInterior(CBicho pVehiculo)
  {
    if (pVehiculo != null)
    {
      // Nos pongo a la espera de ser introducidos en el vehiculo

      TMsgQuieroEntrar msg = new TMsgQuieroEntrar();
      
      msg.pBicho = m_pBicho;
      // The vehicle reports its answer in `msg.Error`, where 0 means the request was accepted.
      pVehiculo.RecibeMensaje((int)TMensaje.MSG_QUIERO_ENTRAR, msg);

      if (msg.Error == 0)
      {
        // From here the action waits for `MSG_YA_HAS_ENTRADO`.
        m_Estado = TEstado.ST_ENTRANDO_EN_VEHICULO;
      }
      else
      {
        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
      }
    }
  }
  
  // ----------------------------------------------------------------------
  void    BorraVars()
  {
    m_pVehiculo           = null;
    m_Estado              = TEstado.ST_INACTIVA;
  }

  void LiberaVars()
  {
    m_pVehiculo = null;
  }
  
  // ----
  TEstado             m_Estado;
  /// <summary>
  /// Target vehicle: set when a walk starts and cleared on deactivation, `End` and load.
  /// </summary>
  CBicho              m_pVehiculo;
}
