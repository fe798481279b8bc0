/*
 * Runs a user action that walks a character to a vehicle, boards it, drives it and gets it out
 * again. The same action also handles balloon orders and putting a suit on or taking it off.
 * Orders arrive through RecibeOrdenUsuario and engine messages through RecibeMensaje, and both set
 * m_uEstado and m_pVehiculo. Run then polls those each tick to advance walking, standing up,
 * braking or leaving. The vehicle is driven only by messages, either a goto target or per-frame
 * key state. IniciaDesactivacion resets the action to INACTIVA and forgets the vehicle.
 */
using UnityEngine;

/// <summary>
/// Overrides the CAcUsuario hooks for activation, per-tick running, order and message handling,
/// ally info and save/load.
/// </summary>
public class CAUUsarVehiculo : CAcUsuario {
  /// <summary>
  /// States of the action. Run does per-tick work only for YENDO_A_MONTAR,
  /// LEVANTANDOSE_PARA_USAR_VEHICULO, SALIENDO and FRENANDO. In the other states the action waits
  /// for orders or messages.
  /// </summary>
  private enum TEstado {
    INACTIVA, 
    YENDO_A_MONTAR, 
    A_BORDO, 
    CONDUCIENDO, 
    LEVANTANDOSE_PARA_USAR_VEHICULO, 
    SALIENDO, 
    FRENANDO
  };
  
  TEstado m_uEstado;
  /// <summary>
  /// True while the vehicle is steered from key state. Outside BorraVars, each place that clears it
  /// also calls NotificaFinControlPorTeclado and sends MSG_RETIRA_TODAS_LAS_TECLAS_PULSADAS, so
  /// setting and clearing must stay paired with those calls.
  /// </summary>
  bool m_bControladoPorTeclado;
  
  
  /// <summary>
  /// Set by MSG_COLISION_DINAMICA to whether the object hit is the target vehicle. Run_YendoAMontar
  /// reads it to treat a failed walk as an arrival when the character ended up touching the
  /// vehicle.
  /// </summary>
  bool m_bHeColisionadoConVehiculo;
  /// <summary>
  /// Set when leaving by swimming from deep water, and cleared by Run_Saliendo once the character
  /// is outside.
  /// </summary>
  bool m_bSaltandoDeZodiac;
  /// <summary>
  /// Vehicle being approached or occupied, null while inactive. Run ends the action as soon as this
  /// vehicle is dead or dying.
  /// </summary>
  CBicho m_pVehiculo;
  
  /// <summary>
  /// Iterator reused by BuscarTrajeTipo on every search to walk the container's contents.
  /// </summary>
  CLinkedListPtrIterator<TInfoBichoContenido> m_TInfoBichoContenido_Iter = new CLinkedListPtrIterator<TInfoBichoContenido>();
  /// <summary>
  /// Suit found by the last put-on order, held only until Pri_PonteTraje hands it to the behaviour.
  /// </summary>
  CBicho m_pTrajeAPonerse;
  /// <summary>
  /// Read from PUEDE_DISPARAR in Init. In this class it is used only to set a flag in
  /// RellenaInfoAliado.
  /// </summary>
  bool m_bPuedoDisparar;
  

  public CAUUsarVehiculo() {
    
  }

  /// <summary>
  /// Tears down only when IsOk holds. LiberaVars runs before base.End, so the vehicle reference is
  /// dropped before the base finishes.
  /// </summary>
  override public void End() {
    if (IsOk()) {
      LiberaVars(); 
      base.End();      
    }
  }
  
  /// <summary>
  /// Returns 0 on success and 1 otherwise, following base.Init. BorraVars runs before the base
  /// call, so the fields start reset even when the base init fails.
  /// </summary>
  override public int Init(CMsb pMsb) {
    BorraVars();
      
    int iRes = 1;
    if (base.Init(pMsb) == 0) {
      m_bPuedoDisparar = pMsb.FindKeyedBool("PUEDE_DISPARAR", false);
      
      
      iRes = 0;      
    }

    return (iRes);
  }

  /// <summary>
  /// Adds nothing to base.Attach and only passes its 0 success code through.
  /// </summary>
  override public int Attach(CBicho pBicho, CComporUsuario pComporUsuario) {    
    int iRes = 1;
    if (base.Attach(pBicho, pComporUsuario) == 0) {

      iRes = 0;
    }

    return (iRes);
  }

  /// <summary>
  /// A dead or dying vehicle ends the action before any state handler runs, whatever the current
  /// state is.
  /// </summary>
  override public void Run() {
    base.Run();

    if (m_pVehiculo != null && m_pVehiculo.EstaMuertoOMuriendo()) {
      IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
    else {
      switch (m_uEstado) {
        case TEstado.YENDO_A_MONTAR:
          Run_YendoAMontar();
          break;

        case TEstado.LEVANTANDOSE_PARA_USAR_VEHICULO:
          Run_LevantandoseParaUsarVehiculo();
          break;

        case TEstado.SALIENDO:
          Run_Saliendo();
          break;

        case TEstado.FRENANDO:
          Run_Frenando();
          break;
      }
    }
  }

  /// <summary>
  /// Returns false only for verbs this action does not handle. Orders blocked in multi mode still
  /// return true, so they are absorbed rather than left for another action.
  /// </summary>
  override public bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario) {
    bool bRecibida = true;

    // =============================================================
    // Por si un jugador en modo multi le dice a su zodiac lo que tiene que hacer
    bool bPuedeRecibirOrden = true;
    // The block applies only while on board with a vehicle and while the active sub-interface is
    // the multiple one. Outside that case, every verb reaches the main switch.
    if (m_uEstado == TEstado.A_BORDO && m_pVehiculo != null && Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() == Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple()) {
      switch (pOrdenUsuario.m_Verbo) {
        // Si en el MOvimiento del personaje podemos seleccionar una pareja,
        // no le pueden llegar estas ordenes
        case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_PISTOLA:
        case TOrdenUsuario.Verbo.Val.V_ENFUNDA_ARMA:
        case TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO:
        case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:

        case TOrdenUsuario.Verbo.Val.V_AGACHATE:
        case TOrdenUsuario.Verbo.Val.V_LEVANTATE:
        case TOrdenUsuario.Verbo.Val.V_AGACHA_LEVANTA:

        // Si en el Movimiento podemos montar a
        // alguien (es decir es personaje), no le pueden llegar estas ordenes
        case TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO:
          bPuedeRecibirOrden = false;
          break;
      }
    }
    // =============================================================

    if (bPuedeRecibirOrden) {
      switch (pOrdenUsuario.m_Verbo) {
        // =============================================================
        case TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO:
          GestionaOrdenMontaVehiculo(pOrdenUsuario);
          break;

        // Balloon occupants are handled first. A floating balloon gets the new point directly, and
        // one already travelling is told to land and then given the point. Other balloon states
        // ignore the order.
        case TOrdenUsuario.Verbo.Val.V_CONDUCE_A_PUNTO: {
          // Piloto
          TInfoGloboAerostatico pInfoGlobo = null;
          TEstadoInternoGloboAerostatico uEstadoGlobo;

          if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null && m_pBicho.GetBichoHabitaculoEnElQueEsta().GetTipoBicho() == TipoBicho.TPB_GLOBOAEROSTATICO) {
            CBicho pGlobo = m_pBicho.GetBichoHabitaculoEnElQueEsta();

            pInfoGlobo = (TInfoGloboAerostatico)(pGlobo.GetInfoEspecial());
            if (pInfoGlobo != null) {
              uEstadoGlobo = pInfoGlobo.GetEstadoInterno();
              
              // Lo he puesto con if por si van saliendo otros casos que tb interese gestionar
              if (uEstadoGlobo == TEstadoInternoGloboAerostatico.E_GA_FLOTANDO) {
                pGlobo.RecibeMensaje((int)(TMensaje.MSG_PONTE_A_PUNTO), pOrdenUsuario.u.Pos.Posicion);
              }
              else if (uEstadoGlobo == TEstadoInternoGloboAerostatico.E_GA_YENDO) {
                pGlobo.RecibeMensaje((int)(TMensaje.MSG_ATERRIZA), null);
                pGlobo.RecibeMensaje((int)(TMensaje.MSG_PONTE_A_PUNTO), pOrdenUsuario.u.Pos.Posicion);
              }              
            }
          }
          else if (m_pBicho.GetUsaHab().EstaConduciendo() && m_uEstado == TEstado.A_BORDO && m_pVehiculo != null) {
            TMsgPilotoGoto pMsgPiloto = new TMsgPilotoGoto();

            pMsgPiloto.vec3DestPos = pOrdenUsuario.u.Pos.Posicion;
            if (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE) {
              pMsgPiloto.velDeseada = TTipoVelVeh.VEL_TURBO;
            }
            else {
              pMsgPiloto.velDeseada = TTipoVelVeh.VEL_NORMAL;
            }
            PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
            m_pVehiculo.RecibeMensaje((int)(TMensaje.MSG_PILOTEA_GOTO), pMsgPiloto);
          }          
          break;
        }

        // For a balloon the stop order becomes a landing request. For other vehicles it ends the
        // current goto, and only when on board.
        case TOrdenUsuario.Verbo.Val.V_DEJA_DE_CONDUCIR: {
          if (m_pBicho.GetUsaHab().EstaConduciendo()) {
            if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null && m_pBicho.GetBichoHabitaculoEnElQueEsta().GetTipoBicho() == TipoBicho.TPB_GLOBOAEROSTATICO) {
              m_pBicho.GetBichoHabitaculoEnElQueEsta().RecibeMensaje((int)(TMensaje.MSG_ATERRIZA), null);
            }
            else if (m_uEstado == TEstado.A_BORDO && m_pVehiculo != null) {
              PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
              m_pVehiculo.RecibeMensaje((int)(TMensaje.MSG_PILOTO_FIN_GOTO), null);
            }
          }
          break;
        }

        // Deep water forces a swimming exit. Anywhere else the exit is crouched or standing,
        // following the character's preferred posture. In both paths an active goto is ended
        // first, and the state moves to SALIENDO only if Salir succeeds, so a refused exit leaves
        // the character A_BORDO.
        case TOrdenUsuario.Verbo.Val.V_SAL_DE_VEHICULO: {
          if (m_uEstado == TEstado.A_BORDO && m_pVehiculo != null) {
            if (m_pBicho.GetBichoHabitaculoEnElQueEsta().GetSector().EsTerrenoAguaProfunda()) {
              if (m_pBicho.GetUsaHab().EstaConduciendo()) {
                m_pVehiculo.RecibeMensaje((int)(TMensaje.MSG_PILOTO_FIN_GOTO), null);
              }
              // Keyboard control is released only after a successful exit, and the vehicle is told
              // to drop all held keys.
              if (m_pBicho.GetUsaHab().Salir(TTipoSalida.TS_NADANDO)) {
                if (m_bControladoPorTeclado) {
                  m_bControladoPorTeclado = false;
                  Globals.g_pJuego.GetSupraInterfaz().NotificaFinControlPorTeclado(m_pBicho);
                  m_pVehiculo.RecibeMensaje((int)(TMensaje.MSG_RETIRA_TODAS_LAS_TECLAS_PULSADAS), null);
                }
                PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
                m_uEstado = TEstado.SALIENDO;
                m_bSaltandoDeZodiac = true;
              }
            }
            else {
              if (m_pBicho.GetUsaHab().EstaConduciendo()) {
                m_pVehiculo.RecibeMensaje((int)(TMensaje.MSG_PILOTO_FIN_GOTO), null);
              }

              bool bAgachado = m_pBicho.EstaPreferentementeAgachado();

              // Parece que no funciona bien.
              // Los bichos normales solo sallen bien del tanque si están agachados
              // en lugar de depende de la orden recibida. (De momento se queda así)
              TTipoSalida tipoDeSalida = bAgachado ? TTipoSalida.TS_AGACHADO : TTipoSalida.TS_DEPIE;
              
              if (m_pBicho.GetUsaHab().Salir(tipoDeSalida)) {
                if (m_bControladoPorTeclado) {
                  m_bControladoPorTeclado = false;
                  Globals.g_pJuego.GetSupraInterfaz().NotificaFinControlPorTeclado(m_pBicho);
                  m_pVehiculo.RecibeMensaje((int)(TMensaje.MSG_RETIRA_TODAS_LAS_TECLAS_PULSADAS), null);
                }
                PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
                m_uEstado = TEstado.SALIENDO;
              }
            }
          }
          break;
        }

        // -------------------------------------------------------------
        case TOrdenUsuario.Verbo.Val.V_EMPIEZA_CONTROL_POR_TECLADO:
          // The flag guard keeps repeated start or stop orders from resending the interface
          // notification or the vehicle message.
          if (m_pBicho.GetUsaHab().EstaConduciendo() && m_pVehiculo != null && !m_bControladoPorTeclado) {
            Globals.g_pJuego.GetSupraInterfaz().NotificaComienzaControlPorTeclado(m_pBicho);
            m_pVehiculo.RecibeMensaje((int)(TMensaje.MSG_CONTROLA_VEHICULO_POR_TECLADO), null);
            m_bControladoPorTeclado = true;
          }
          break;

        // -------------------------------------------------------------
        case TOrdenUsuario.Verbo.Val.V_TERMINA_CONTROL_POR_TECLADO:
          if (m_pBicho.GetUsaHab().EstaConduciendo() && m_pVehiculo != null && m_bControladoPorTeclado) {
            Globals.g_pJuego.GetSupraInterfaz().NotificaFinControlPorTeclado(m_pBicho);
            m_pVehiculo.RecibeMensaje((int)(TMensaje.MSG_RETIRA_TODAS_LAS_TECLAS_PULSADAS), null);
            m_bControladoPorTeclado = false;
          }
          break;

        // -------------------------------------------------------------
        case TOrdenUsuario.Verbo.Val.V_VEHICULO_DISPARA_BICHO:
          // Firing orders are forwarded without checking the state; they need only a target and a
          // known vehicle.
          if (pOrdenUsuario.u.pBicho != null && m_pVehiculo != null) {
            m_pVehiculo.RecibeMensaje((int)(TMensaje.MSG_DISPARA_A_BICHO), pOrdenUsuario.u.pBicho);
          }
          break;

        // -------------------------------------------------------------
        case TOrdenUsuario.Verbo.Val.V_VEHICULO_DISPARA_POSICION:
          if (pOrdenUsuario.u.Pos.pSector != null && m_pVehiculo != null) {
            m_pVehiculo.RecibeMensaje((int)(TMensaje.MSG_DISPARA_A_POSICION), pOrdenUsuario.u.Pos.Posicion);
          }
          break;

        // -------------------------------------------------------------
        case TOrdenUsuario.Verbo.Val.V_CONDUCE_SEGUN_TECLADO: {
          // Per-frame keyboard driving. It refreshes m_pVehiculo from the cabin the character is
          // in and switches keyboard control on the first time. It then copies the six key flags
          // into a message for the vehicle each time the order arrives.
          if (m_pBicho.GetUsaHab().EstaConduciendo()) {
            m_pVehiculo = m_pBicho.GetBichoHabitaculoEnElQueEsta();

            if (m_pVehiculo != null) {
              if (!m_bControladoPorTeclado) {
                Globals.g_pJuego.GetSupraInterfaz().NotificaComienzaControlPorTeclado(m_pBicho);
                m_pVehiculo.RecibeMensaje((int)(TMensaje.MSG_CONTROLA_VEHICULO_POR_TECLADO), null);
                m_bControladoPorTeclado = true;
              }

              TMsgPilotoInfoControl pTMsgPilotoInfoControl = new TMsgPilotoInfoControl();

              pTMsgPilotoInfoControl.bLeftKey = pOrdenUsuario.u.InfoControlTeclado.bIzquierda;
              pTMsgPilotoInfoControl.bRightKey = pOrdenUsuario.u.InfoControlTeclado.bDerecha;
              pTMsgPilotoInfoControl.bUpKey = pOrdenUsuario.u.InfoControlTeclado.bArriba;
              pTMsgPilotoInfoControl.bDownKey = pOrdenUsuario.u.InfoControlTeclado.bAbajo;
              pTMsgPilotoInfoControl.bTurbo = pOrdenUsuario.u.InfoControlTeclado.bTurbo;
              pTMsgPilotoInfoControl.bSuperTurbo = pOrdenUsuario.u.InfoControlTeclado.bSuperTurbo;
              m_pVehiculo.RecibeMensaje((int)(TMensaje.MSG_PILOTA_SEGUN_CONTROL_TECLADO), pTMsgPilotoInfoControl);
            }
          }
          break;
        }

        // -------------------------------------------------------------
        case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
          // Stopping matters only while walking to the vehicle. In the normal logical state the
          // character brakes, and Run_Frenando ends the action when the movement finishes. In any
          // other logical state the action ends at once.
          if (m_uEstado == TEstado.YENDO_A_MONTAR) {
            if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL) {
              m_uEstado = TEstado.FRENANDO;
              m_pComporUsuario.Frena();
            }
            else {
              IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
          }
          break;
        // -------------------------------------------------------------

        // =============================================================
        case TOrdenUsuario.Verbo.Val.V_DESPEGA:
          // Take-off and landing act on whatever cabin the character is in, with no check that it
          // is a balloon.
          GestionaOrdenDespegaEnGlobo();
          break;

        case TOrdenUsuario.Verbo.Val.V_ATERRIZA:
          GestionaOrdenAterrizaEnGlobo();
          break;
        // =============================================================

        // =============================================================
        // Ponerse Trajes
        // Nieve
        case TOrdenUsuario.Verbo.Val.V_PONTE_TRAJENIEVE:
          // Each suit order searches the character's container for a matching type and rank. The
          // uniform orders pass ranks 1 to 3, and the other suits use the default rank 0.
          GestionaOrdenPonerseTraje(TTipoTraje.TRAJENIEVE);
          break;
        case TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_NIEVE_ALIADO:
          GestionaOrdenPonerseTraje(TTipoTraje.TRAJENIEVEALIADO);
          break;
        // Buzo
        case TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_BUZO:
          GestionaOrdenPonerseTraje(TTipoTraje.TRAJEBUZO);
          break;
        case TOrdenUsuario.Verbo.Val.V_PONTE_VESTIDONATACHA:
          GestionaOrdenPonerseTraje(TTipoTraje.VESTIDONATACHA);
          break;
        
        // uniformes        
        case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_SOLDADO:
          GestionaOrdenPonerseTraje(TTipoTraje.UNIFORME, 1);
          break;
        case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_PATRULLERO:
          GestionaOrdenPonerseTraje(TTipoTraje.UNIFORME, 1);
          break;
        case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_CABO:
          GestionaOrdenPonerseTraje(TTipoTraje.UNIFORME, 2);
          break;
        case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_OFICIAL:
          GestionaOrdenPonerseTraje(TTipoTraje.UNIFORME, 3);
          break;        
        case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_SOLDADO_JAPONES:
          GestionaOrdenPonerseTraje(TTipoTraje.UNIFORME, 1);
          break;        
        
        case TOrdenUsuario.Verbo.Val.V_QUITAR_TRAJE:
          GestionaOrdenQuitarseTraje();
          break;
        // =============================================================

        default: // Si llega algo que no está aquí es que no es para nosotros y seguramente será para la AUFallecer
          bRecibida = false;
          break;

      }
    }
    return (bRecibida);
  }

  /// <summary>
  /// Handles the collision and start-in-cabin messages itself and passes any other message to the
  /// base handler.
  /// </summary>
  override public bool RecibeMensaje(int iMensaje, object objParam) {
    bool bRecibido = true;

    switch ((TMensaje)iMensaje) {
      case TMensaje.MSG_COLISION_DINAMICA:
        // Each collision overwrites the flag. Bumping another object after the vehicle sets it
        // back to false.
        m_bHeColisionadoConVehiculo = (CBicho)objParam == m_pVehiculo;
        break;

      // Used when the character is already inside a cabin. The vehicle is taken from that cabin,
      // and keyboard control is switched on if this character drives a key-controlled cabin.
      // Movement then stops and the state goes straight to A_BORDO without any walking.
      case TMensaje.MSG_EMPIEZO_EN_HABITACULO:
        m_pVehiculo = m_pBicho.GetBichoHabitaculoEnElQueEsta();
        if (m_pVehiculo != null) {
          CHabitaculo pHabitaculo = m_pVehiculo.GetHabitaculo();

          if (pHabitaculo != null) {
            if (m_pBicho.GetUsaHab().EstaConduciendo() && ((pHabitaculo.GetnFlags() & CHabitaculo.FLG_CONTROL_POR_TECLAS) != 0)) {
              Globals.g_pJuego.GetSupraInterfaz().NotificaComienzaControlPorTeclado(m_pBicho);
              m_pVehiculo.RecibeMensaje((int)(TMensaje.MSG_CONTROLA_VEHICULO_POR_TECLADO), null);
              m_bControladoPorTeclado = true;
            }

            m_pComporUsuario.Para();
            m_uEstado = TEstado.A_BORDO;
          }
        }
        break;

      default:
        bRecibido = base.RecibeMensaje(iMensaje, objParam);
        break;

    }
    return (bRecibido || base.RecibeMensaje(iMensaje, objParam));
  }

  /// <summary>
  /// Activation replays the triggering order through the normal order handler, so the first order
  /// and later ones share one path.
  /// </summary>
  override public void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario) {
    RecibeOrdenUsuario(pOrdenUsuario);
  }

  /// <summary>
  /// Same for messages: activation goes through RecibeMensaje, for example
  /// MSG_EMPIEZO_EN_HABITACULO when starting inside a vehicle.
  /// </summary>
  override public void IniciaActivacionPorMensaje(int iMensaje, object uParam) {
    RecibeMensaje(iMensaje, uParam);
  }

  /// <summary>
  /// In every state, keyboard control is released, the vehicle is forgotten and own initiative is
  /// switched off. Only the walk to the vehicle also stops movement. The release message is sent
  /// before m_pVehiculo is cleared, because it goes to that vehicle.
  /// </summary>
  override public void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION) {
    switch (m_uEstado) {
      case TEstado.YENDO_A_MONTAR:
        m_pComporUsuario.Para();
        break;

      case TEstado.A_BORDO:          
        break;

      default:
        // Nada
        break;
    }

    if (m_bControladoPorTeclado) {
      m_bControladoPorTeclado = false;
      Globals.g_pJuego.GetSupraInterfaz().NotificaFinControlPorTeclado(m_pBicho);
      m_pVehiculo.RecibeMensaje((int)(TMensaje.MSG_RETIRA_TODAS_LAS_TECLAS_PULSADAS), null);
    }

    m_uEstado = TEstado.INACTIVA;
    m_pVehiculo = null;
    m_pComporUsuario.ActivaIniciativaPropia(false);
    m_bHeColisionadoConVehiculo = false;
  }

  override public bool CompruebaEstasActiva() {
    return (m_uEstado != TEstado.INACTIVA);
  }

  /// <summary>
  /// Refuses deactivation only while getting out, so an exit in progress continues until
  /// Run_Saliendo sees the character outside.
  /// </summary>
  override public bool CompruebaPuedesSerDesactivada() {
    return (! (m_uEstado == TEstado.SALIENDO));
  }

  override public bool CompruebaPermitesTeletransporte() {
    bool bPermiteTeletransporte = false;

    // Esta se puede desactivar para el teletransporte en cualquier estado excepto el de "YENDO_A_MONTAR"

    if (m_uEstado != TEstado.YENDO_A_MONTAR) {
      bPermiteTeletransporte = true;
    }

    return (bPermiteTeletransporte);
  }

  override public IdAU.Val GetId() { return (IdAU.Val.ID_AU_USAR_VEHICULO); }

  /// <summary>
  /// Publishes driving information for allies. While on board or driving it sets keyboard on or
  /// off; while leaving it sets the entering/leaving flag; in other states it adds no state flag.
  /// </summary>
  override public void RellenaInfoAliado(TInfoAliado pInfoAliado) {
    base.RellenaInfoAliado(pInfoAliado);

    pInfoAliado.FlagsPuedeConducir.Set(m_pBicho.GetFlagsPuedeConducir().GetVal());

    switch (m_uEstado) {
      case TEstado.A_BORDO:
      case TEstado.CONDUCIENDO:
        if (m_bControladoPorTeclado) {
          pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_TECLADO_ON);
        }
        else {
          pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_TECLADO_OFF);
        }
        break;

      case TEstado.SALIENDO:
        pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_SALIENDO_ENTRANDO_HABITACULO);
        break;

      default:
        // Nada
        break;
    }


    // Por si puede disparar
    if (m_bPuedoDisparar) {
      pInfoAliado.FlagsPuedo.Set(TInfoAliado.FL_PUEDO_DISPARAR_VEHICULOS);
    }

  }

  /// <summary>
  /// Fields are read and written in this fixed order, with the state stored as a byte, so saved
  /// data depends on both. When reading, BorraVars clears the fields first, and they are restored
  /// only if IsOk holds after the base. The method returns 0 in every case.
  /// </summary>
  override public int Serialise(ISavRW _pRW) {
    if (_pRW.IsReading()) {
      BorraVars();
    }
    
    base.Serialise(_pRW);

    if (IsOk()) {
      m_uEstado = (TEstado)_pRW.savType((byte)(m_uEstado));
      m_bControladoPorTeclado = _pRW.savType(m_bControladoPorTeclado);
      m_bHeColisionadoConVehiculo = _pRW.savType(m_bHeColisionadoConVehiculo);
      m_bSaltandoDeZodiac = _pRW.savType(m_bSaltandoDeZodiac);
      m_pVehiculo = _pRW.savPtr(m_pVehiculo);
      m_pTrajeAPonerse = _pRW.savPtr(m_pTrajeAPonerse);
      m_bPuedoDisparar = _pRW.savType(m_bPuedoDisparar);
    }

    return (0);
  }

  
  
  /// <summary>
  /// Polls the movement result. On arrival the character boards, or first stands up if crouched. A
  /// failed path still counts as arrival when the character collided with the vehicle; otherwise
  /// the action ends. While the movement is still running nothing happens.
  /// </summary>
  void Run_YendoAMontar() {
    CGestorMovimiento.TEstadoEjec uEstadoMov;
    
    uEstadoMov = m_pComporUsuario.GetEstadoMovimiento();
    
    if (m_pVehiculo != null) {
      // Ha llegado o no ha llegado
      switch (uEstadoMov) {
        case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
          if (! m_pBicho.EstaAgachado()) {
            EntraEnVehiculo(m_pVehiculo);          
          }
          else {
            m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL); //  -> ME PONGO EN PIE
            m_uEstado = TEstado.LEVANTANDOSE_PARA_USAR_VEHICULO;
          }
          break;

        case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
          // Si no he colisionado contra el vehículo es que no he encontrado camino hasta él
          if (m_bHeColisionadoConVehiculo == false) {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
          }
          else {
            if (! m_pBicho.EstaAgachado()) {
              EntraEnVehiculo(m_pVehiculo);
            }
            else {
              m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL); //  -> ME PONGO EN PIE
              m_uEstado = TEstado.LEVANTANDOSE_PARA_USAR_VEHICULO;
            }
          }
          break;

      }
    }
    else { // Si me han destruido el vehículo, lo dejo
      IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
  }

  
  
  /// <summary>
  /// Boards once the stand-up movement is no longer executing and the vehicle exists and is not
  /// dead. Until then it waits, and Run's check ends the action if the vehicle dies.
  /// </summary>
  void Run_LevantandoseParaUsarVehiculo() {
    // Ya he terminado de levantarme?
    if ((m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO) && m_pVehiculo != null && m_pVehiculo.EstaMuerto() == false) {
      EntraEnVehiculo(m_pVehiculo);      
    }
  }

  
  
  /// <summary>
  /// Ends the action once UsaHab reports the character is no longer inside, which also leaves
  /// SALIENDO.
  /// </summary>
  void Run_Saliendo() {
    if (! m_pBicho.GetUsaHab().EstaDentro()) {
      if (m_bSaltandoDeZodiac) {
        m_bSaltandoDeZodiac = false;
      }

      IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }

  }

  
  
  /// <summary>
  /// Ends the action once the braking movement finishes, whether it succeeded or failed.
  /// </summary>
  void Run_Frenando() {
    if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO) {
      IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
  }

  
  
  /// <summary>
  /// Starts the walk only when the target has a cabin, the character can use cabins and is not
  /// already on board. VeteABicho returning 0 means the walk began. Any other result, or a failed
  /// precondition, plays the refusal effect and ends the action.
  /// </summary>
  void GestionaOrdenMontaVehiculo(TOrdenUsuario pOrdenUsuario) {
    if (pOrdenUsuario.u.pBicho != null && pOrdenUsuario.u.pBicho.GetHabitaculo() != null && m_pBicho.GetUsaHab() != null && (m_uEstado != TEstado.A_BORDO)) {
      m_pComporUsuario.ActivaIniciativaPropia(true);

      bool bCorrer = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);

      m_pVehiculo = pOrdenUsuario.u.pBicho;
      if (m_pVehiculo != null) {
        CGestorEstadosLogicos.TEstadoLogico pEL = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

        if (m_pComporUsuario.VeteABicho(m_pVehiculo, bCorrer, pEL, TTipoUso.USO_VEHICULO) == 0) {
          PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
          m_uEstado = TEstado.YENDO_A_MONTAR;
        }
        else {
          PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
          IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
      }
      else {
        PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
      }
    }
    else {
      PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
      IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
  }
  
  
  
  /// <summary>
  /// Does nothing when no matching suit is carried. Otherwise it swaps the current suit for the one
  /// found.
  /// </summary>
  void GestionaOrdenPonerseTraje(TTipoTraje TrajeAPonerse, int Rango = 0) {
    // Busco en el contenedor por si hubiera un traje
    m_pTrajeAPonerse = BuscarTrajeTipo(TrajeAPonerse, Rango);
    if (m_pTrajeAPonerse != null) {
      Pri_PonteTraje();
    }
  }
  
  
  
  /// <summary>
  /// Removes the suit only if one is worn, so the order is ignored otherwise.
  /// </summary>
  void GestionaOrdenQuitarseTraje() {
    if (m_pComporUsuario.GetTrajePuesto() != null) {
      Pri_QuitaTraje();
    }
  }

  
  
  /// <summary>
  /// Sends MSG_DESPEGA to the current cabin, and does nothing when the character is not in one.
  /// </summary>
  void GestionaOrdenDespegaEnGlobo() {
    // Busco el globo en el que estoy
    CBicho pGlobo = m_pBicho.GetBichoHabitaculoEnElQueEsta();

    if (pGlobo != null) {
      pGlobo.RecibeMensaje((int)(TMensaje.MSG_DESPEGA), null);
    }
  }
  
  
  
  /// <summary>
  /// The landing order is sent as MSG_DESCIENDE. The stop-driving order for balloons uses
  /// MSG_ATERRIZA instead.
  /// </summary>
  void GestionaOrdenAterrizaEnGlobo() {
    // Busco el globo en el que estoy
    CBicho pGlobo = m_pBicho.GetBichoHabitaculoEnElQueEsta();

    if (pGlobo != null) {
      pGlobo.RecibeMensaje((int)(TMensaje.MSG_DESCIENDE), null);
    }
  }

  
  
  /// <summary>
  /// Linear search of the character's container that stops at the first suit whose type and rank
  /// both match. It returns null when there is no container or no match. For example, a rank 2
  /// uniform order skips a rank 1 uniform and keeps looking. End releases the shared iterator after
  /// the loop.
  /// </summary>
  CBicho BuscarTrajeTipo(TTipoTraje TipoTraje, int Rango = 0) {
    CBicho pTraje = null;

    if (m_pBicho.GetContenedor() != null) {
      CLinkedListPtr<TInfoBichoContenido> pListaBichosContenidos = m_pBicho.GetContenedor().GetListaBichosContenidos();

      m_TInfoBichoContenido_Iter.Set(pListaBichosContenidos);

      while (m_TInfoBichoContenido_Iter.IsAtEnd == false && pTraje == null) {
        TInfoBichoContenido pInfoBichoContenido = (TInfoBichoContenido)(m_TInfoBichoContenido_Iter);

        // es un Traje y el traje es el que busco
        if (pInfoBichoContenido.pBicho.GetTipoBicho() == TipoBicho.TPB_TRAJEGENERICO && ((TInfoTraje)(pInfoBichoContenido.pBicho.GetInfoEspecial())).TipoTraje == TipoTraje && ((TInfoTraje)(pInfoBichoContenido.pBicho.GetInfoEspecial())).RangoTraje == Rango) {
          pTraje = pInfoBichoContenido.pBicho;
        }

        m_TInfoBichoContenido_Iter++;
      }
      m_TInfoBichoContenido_Iter.End();
    }

    return (pTraje);
  }

  
  
  /// <summary>
  /// Boards through UsaHab.Entrar, setting A_BORDO and stopping movement on success and ending the
  /// action on refusal. Keyboard control is taken only when this character drives a key-controlled
  /// cabin. In the multiple sub-interface the interface is notified, but the vehicle is not
  /// switched to keys and the flag stays false.
  /// </summary>
  void EntraEnVehiculo(CBicho pVehiculo) {
    if (pVehiculo != null) {
      CHabitaculo pHabitaculo = pVehiculo.GetHabitaculo();

      if (m_pBicho.GetUsaHab().Entrar(pVehiculo, false)) {
        if (m_pBicho.GetUsaHab().EstaConduciendo() && ((pHabitaculo.GetnFlags() & CHabitaculo.FLG_CONTROL_POR_TECLAS) != 0)) {
          Globals.g_pJuego.GetSupraInterfaz().NotificaComienzaControlPorTeclado(m_pBicho);
          if (Globals.g_pJuego.GetSupraInterfaz().ElSubInterfazActivoEsMultiple() == false) {
            m_pVehiculo.RecibeMensaje((int)(TMensaje.MSG_CONTROLA_VEHICULO_POR_TECLADO), null);
            m_bControladoPorTeclado = true;
          }

          if (pHabitaculo.GetTipo() == CHabitaculo.TType.TANQUE) {            
            m_pVehiculo.RecibeMensaje((int)(TMensaje.MSG_EMPIEZO_EN_HABITACULO), null);
          }

        }

        // Every successful entry notifies the interface, whether or not the character drives.
        Globals.g_pJuego.GetSupraInterfaz().NotificaEntradaEnVehiculo();
        m_pComporUsuario.Para();
        m_uEstado = TEstado.A_BORDO;
      }
      else {
        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
      }
    }
  }
  
  /// <summary>
  /// Any worn suit is removed first so that only one is set. The pending reference is cleared after
  /// the handover.
  /// </summary>
  void Pri_PonteTraje() {
    if (m_pComporUsuario.GetTrajePuesto() != null) {
      Pri_QuitaTraje();
    }

    m_pComporUsuario.SetTraje(m_pTrajeAPonerse);
    m_pTrajeAPonerse = null;
  }
  
  void Pri_QuitaTraje() {
    m_pComporUsuario.SetTraje(null);
  }
  
  
  /// <summary>
  /// Resets the state fields to their idle values without notifying the interface or the vehicle.
  /// It runs before Init and before loading saved data.
  /// </summary>
  void BorraVars() {
    m_pVehiculo = null;

    m_uEstado = TEstado.INACTIVA;

    m_bControladoPorTeclado = false;
    m_bSaltandoDeZodiac = false;
    m_bHeColisionadoConVehiculo = false;

    m_pTrajeAPonerse = null;
    
    m_bPuedoDisparar = false;
  }

  /// <summary>
  /// On End only the vehicle reference is dropped; the other fields are reset by BorraVars at the
  /// next Init or load.
  /// </summary>
  void LiberaVars() {
    m_pVehiculo = null;
  }
}
