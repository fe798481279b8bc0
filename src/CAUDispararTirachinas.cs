/*
 * Lets a character draw a slingshot, aim it, fire it at another character, a dummy or a position,
 * and holster it again, using a state machine in m_uEstado that advances once per tick.
 * RecibeOrdenUsuario routes each order verb to a Gestiona handler. The handler stores the target,
 * sets the state and asks the owning user behaviour's firing component to draw, turn or shoot. Run
 * then advances the current state by polling that component's state, the movement state or the
 * facing angle. A holster order given while drawing is remembered in m_bPendienteDeEnfundar and
 * carried out when drawing or shooting ends. Holstering waits a few ticks in ESPERANDO_ENFUNDADO,
 * passes through ENFUNDANDO, and then IniciaDesactivacion releases the weapon and returns to
 * INACTIVA.
 */
using UnityEngine;

public class CAUDispararTirachinas : CAcUsuario
{
  // ***********************  METODOS PUBLICOS
  public CAUDispararTirachinas()
  {
  }
  // ---------------------------------------------------------------------------

  public override void End()
  {
    // Cleanup runs only when the action is in a valid state; otherwise both LiberaVars and
    // base.End are skipped.
    if(IsOk()){
      LiberaVars();
      base.End();
    }
  }

  // ---------------------------------------------------------------------------

  public override int Init(CMsb pMsb)
  {
    // Fields are cleared before base.Init, so the action starts INACTIVA with no target even if
    // base initialisation fails; the return is 0 on success and 1 otherwise.
    BorraVars();
    base.Init(pMsb);
    if(IsOk())
      return 0;
    return 1;
  }

  // ---------------------------------------------------------------------------

  public override int Attach(CBicho pBicho,CComporUsuario pComporUsuario)
  {
    return(base.Attach(pBicho,pComporUsuario));
  }

  // ---------------------------------------------------------------------------

  public override void Run()
  {
    base.Run();
    // Por si tenemos que actuar nosotros, ver como la dirige cada switch-case

    switch(m_uEstado){
      
      // The three ENCARANDO states check the facing angle each tick and fire once the character is
      // within MARGEN_ANGULO of the target.
      case TEstado.ENCARANDO_BICHO:
        Run_EncarandoBicho();
        break;
      case TEstado.ENCARANDO_DUMMY:
        Run_EncarandoDummy();
        break;
      case TEstado.ENCARANDO_POSICION:
        Run_EncarandoPosicion();
        break;
      // The DISPARANDO states wait until the firing component stops reporting TPTE_DISPARANDO.
      case TEstado.DISPARANDO_BICHO:
        Run_DisparandoBicho();
        break;
      case TEstado.DISPARANDO_DUMMY:
        Run_DisparandoDummy();
        break;
      case TEstado.DISPARANDO_POSICION:
        Run_DisparandoPosicion();
        break;
      case TEstado.DESENFUNDANDO: // se esta desenfundando el arma
        Run_Desenfundando();
        break;
      case TEstado.ENFUNDANDO: // se esta enfundando el arma
        Run_Enfundando();
        break;
      case TEstado.APUNTANDO_A_POSICION:
        Run_ApuntandoAPosicion();
        break;
      case TEstado.ESPERANDO_ENFUNDADO: // se esta enfundando el arma
        Run_EsperandoEnfundado();
        break;
      // INACTIVA and QUIETO_APUNTANDO have no per-tick work; only orders move them to another
      // state.
      case TEstado.QUIETO_APUNTANDO:
      default:
        // nada que ejecutar en el Run
        break;

    }
  }

  // ---------------------------------------------------------------------------

  public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
  {
    // Returns true for the six slingshot verbs and false for any other verb, so the caller knows
    // the order was not handled here.
    bool HaDetectadoOrdenUsuario = true;
    TOrdenUsuario.Verbo.Val Orden;

    Orden = pOrdenUsuario.m_Verbo;
    switch(Orden){
      case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_TIRACHINAS:
        GestionaOrdenDesenfundar();
        break;
      case TOrdenUsuario.Verbo.Val.V_DISPARA_TIRACHINAS_A_BICHO:
        GestionaOrdenDispararABicho(pOrdenUsuario.u.pBicho);
        break;
      case TOrdenUsuario.Verbo.Val.V_DISPARA_TIRACHINAS_A_POSICION:
        GestionaOrdenDispararAPosicion(pOrdenUsuario.u.Pos);
        break;
      case TOrdenUsuario.Verbo.Val.V_DISPARA_TIRACHINAS_A_DUMMY:
        GestionaOrdenDispararADummy(pOrdenUsuario.u.pDummy);
        break;
      case TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION:
        GestionaOrdenApuntarADireccion(pOrdenUsuario.u.Pos);
        break;
      case TOrdenUsuario.Verbo.Val.V_ENFUNDA_TIRACHINAS:
        GestionaOrdenEnfundar();
        break;
      default:
        HaDetectadoOrdenUsuario = false;
        break;
    }
    return(HaDetectadoOrdenUsuario);
  }

  // -----------------------------------------

  public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
  {
    // The weapon type, the state and the stored target are reset before the first order is
    // dispatched, so its handler sees no leftover target from an earlier activation.
    m_pComporUsuario.GDisparoSetArma(TTipoArma.ARMA_TIRACHINAS);
    m_uEstado = TEstado.INACTIVA;  
    ReseteaValoresDisparo();
    RecibeOrdenUsuario(pOrdenUsuario);
  }

  // -----------------------------------------

  public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
  {
    // If the next action to activate is ID_AU_APOSTARSE, this action drops straight to INACTIVA
    // and skips every holstering step.
    if(m_pComporUsuario.GetIdAUProximaActivacion()==IdAU.Val.ID_AU_APOSTARSE)
      // Automaticamente desactiiva este comportamiento el de apostarse
      m_uEstado = TEstado.INACTIVA;  
    else {
      // Deactivation completes only from ENFUNDANDO, which Run_Enfundando reaches and then calls
      // back into this method. It clears the inventory lock, removes the weapon and resets the
      // animation sequence.
      if(m_uEstado==TEstado.ENFUNDANDO){
        Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho,TipoBicho.TPB_TIRACHINAS,false);
        m_pComporUsuario.GDisparoQuitaArma();
        // On POR_SUSTITUCION the current sequence is left alone. Otherwise it is cleared, and the
        // EA_MIRA sequence is set if the character is looking through a window.
        if(Motivo != TMotivoDesactivacion.POR_SUSTITUCION){
          m_pComporUsuario.QuitaSecuencia();
          if(m_pBicho.CompruebaEstaMirandoPorVentana()){
            m_pComporUsuario.PonSecuencia(EA_MIRA); 
            m_pComporUsuario.PonSecuenciaDummy(EA_MIRA); 
          }
        }
        m_pComporUsuario.ActivaIniciativaPropia(false);
        m_uEstado = TEstado.INACTIVA;  
        m_bPendienteDeEnfundar = false;
        m_pComporUsuario.GDisparoQuitaArma();
      }
      else if(m_uEstado!=TEstado.ESPERANDO_ENFUNDADO)
        Pri_EnfundaTirachinas();
    }
  }

  // -----------------------------------------

  public override bool CompruebaEstasActiva()
  {
    // Every state except INACTIVA counts as active, including the holstering states.
    return(m_uEstado!=TEstado.INACTIVA);
  }

  // -----------------------------------------

  public override bool CompruebaPuedesSerDesactivada()
  {
    return(true);
  }

  // -----------------------------------------

  public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
  {
    base.RellenaInfoAliado(pInfoAliado);

    m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_TIRACHINAS);
    // The drawn flag is set for any active state; the extra flags mark the drawing and holstering
    // states, whose animation sequences differ.
    if(m_uEstado!=TEstado.INACTIVA)
      pInfoAliado.FlagsGenerales.Set(EIBFG_TIRACHINAS_DESENFUNDADO);
    if(m_uEstado==TEstado.DESENFUNDANDO)
      pInfoAliado.FlagsGenerales.Set(EIBFG_CAMBIA_SEC_DESENFUNDAR_TIRACHINAS);
    if(m_uEstado==TEstado.ENFUNDANDO)
      pInfoAliado.FlagsGenerales.Set(EIBFG_CAMBIA_SEC_ENFUNDAR_ARMA);
  }
 
  // -----------------------------------------

  public override bool CompruebaPermitesTeletransporte()
  {
    return(true);
  }

  // -----------------------------------------

  public override IdAU.Val GetId()
  {
    return(IdAU.Val.ID_AU_DISPARAR_TIRACHINAS);
  }


  // ***********************  METODOS PROTEGIDOS

  public override int Serialise(ISavRW _pRW)
  {
    // When reading, fields are cleared first, so they keep the inactive defaults if the base
    // serialisation leaves the action not OK.
    if(_pRW.IsReading())
      BorraVars();

    base.Serialise(_pRW);
    if(IsOk()){            
      // Write and read go through the same calls in the same order. The state travels as a byte,
      // so the numeric values of TEstado must stay stable.
      m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
      m_bPendienteDeEnfundar = _pRW.savType(m_bPendienteDeEnfundar);
      m_iNumTicksAntesEnfundado = _pRW.savType(m_iNumTicksAntesEnfundado);
      
      // The targets are saved as object references through savPtr together with the position
      // descriptor, so a pending shot survives a save and load.
      m_pBichoADisparar = _pRW.savPtr(m_pBichoADisparar);
      m_pDummyADisparar = _pRW.savPtr(m_pDummyADisparar);
      m_PosADisparar.Serialise(_pRW);
    }
    return(0);
  }




  // ***************************  METODOS PRIVADOS

  private void BorraVars()
  {
    m_uEstado = TEstado.INACTIVA;
    m_bPendienteDeEnfundar = false;
    ReseteaValoresDisparo();
  }

  // ---------------------------------------------------------------------------

  private void LiberaVars()
  {
  }

  // ---------------------------------------------------------------------------

  private void GestionaOrdenDesenfundar()
  {
    // Without a slingshot in the inventory the order is ignored with no feedback.
    // GDisparoDesenfunda returning 0 means drawing started; the slingshot is then locked as
    // non-transferable and Run_Desenfundando waits for drawing to finish.
    if(m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_TIRACHINAS)){
      if(m_pComporUsuario.GDisparoDesenfunda()==0){
        Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho,TipoBicho.TPB_TIRACHINAS,true);
        m_uEstado = TEstado.DESENFUNDANDO;
        PonerEfectoAfirmacion(m_pBicho,TTiposSonidos.TS_EMPEZAR);
        m_pBicho.ActivaIniciativaPropia(true);
      }
      else {
        // If drawing could not start, a negation sound plays and deactivation begins.
        PonerEfectoNegacion(m_pBicho,TTiposSonidos.TS_NEGACION);
        IniciaDesactivacion();
      }
    }
  }

  // ---------------------------------------------------------------------------


  private void GestionaOrdenDispararABicho(CBicho pBicho)
  {
    // All three fire handlers follow this flow. With the weapon drawn or being drawn, the
    // character either turns and waits in ENCARANDO_BICHO or fires at once. Without the weapon, it
    // turns if needed and starts drawing.
    if(Pri_CompruebaPuedeDisparar()){
      // Clearing before storing leaves only one kind of target set at a time; Run_Desenfundando
      // relies on that to pick which target to resume.
      ReseteaValoresDisparo();
      m_pBichoADisparar = pBicho;
      TAngulo MargenAngulo=new TAngulo();
      // SetGrados takes degrees, so with MARGEN_ANGULO = 5 the character counts as facing the
      // target when within 5 degrees of it.
      MargenAngulo.SetGrados(MARGEN_ANGULO);

      if(m_pComporUsuario.GDisparoArmaDesenfundada() || m_uEstado==TEstado.DESENFUNDANDO ){
        // While looking through a transfer (GetTransferPorElQueMiro is non-null), the facing check
        // is skipped and the shot is attempted straight away.
        if(m_pBicho.GetTransferPorElQueMiro()==null && !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho,pBicho.GetDescPos_INSTANCE(),MargenAngulo)){
          m_pComporUsuario.EncaraHaciaPosicion(pBicho.GetpDescPos());
          m_uEstado = TEstado.ENCARANDO_BICHO;
        }
        else if(m_pComporUsuario.GDisparoDisparaABicho(m_pBichoADisparar)==0){
          m_uEstado = TEstado.DISPARANDO_BICHO;
          m_pBicho.ActivaIniciativaPropia(true);
        }
        else
          m_uEstado = TEstado.QUIETO_APUNTANDO;
      }
      else {
        // The state is set to ENCARANDO_BICHO before drawing starts, so a later tick fires once
        // facing is reached. If GDisparoDesenfunda returns non-zero, the action deactivates
        // instead.
        m_uEstado = TEstado.ENCARANDO_BICHO;
        if(m_pBicho.GetTransferPorElQueMiro()==null && !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho,pBicho.GetDescPos_INSTANCE(),MargenAngulo))
          m_pComporUsuario.EncaraHaciaPosicion(pBicho.GetpDescPos());
        if(m_pComporUsuario.GDisparoDesenfunda()!=0)
          IniciaDesactivacion();
      }
    }
    else
      PonerEfectoNegacion(m_pBicho,TTiposSonidos.TS_NEGACION);
  }
                                  
  // ---------------------------------------------------------------------------

  private void GestionaOrdenDispararAPosicion(TDescriptorPosicion Pos)
  {
    if(Pri_CompruebaPuedeDisparar()){
      ReseteaValoresDisparo();
      // The position is copied into the field's own descriptor, which ReseteaValoresDisparo has
      // just cleared.
      m_PosADisparar.CopyFrom(Pos);
      TAngulo MargenAngulo=new TAngulo();
      MargenAngulo.SetGrados(MARGEN_ANGULO);

      if(m_pComporUsuario.GDisparoArmaDesenfundada() || m_uEstado==TEstado.DESENFUNDANDO ){
        if(m_pBicho.GetTransferPorElQueMiro()==null && !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho,Pos,MargenAngulo)){
          m_pComporUsuario.EncaraHaciaPosicion(Pos);
          m_uEstado = TEstado.ENCARANDO_POSICION;
        }
        else if(m_pComporUsuario.GDisparoDisparaAPosicion(m_PosADisparar)==0){
          m_uEstado = TEstado.DISPARANDO_POSICION;
          m_pBicho.ActivaIniciativaPropia(true);
        }
        else
          m_uEstado = TEstado.QUIETO_APUNTANDO;
      }
      else {
        m_uEstado = TEstado.ENCARANDO_POSICION;
        if(m_pBicho.GetTransferPorElQueMiro()==null && !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho,Pos,MargenAngulo))
          m_pComporUsuario.EncaraHaciaPosicion(Pos);
        if(m_pComporUsuario.GDisparoDesenfunda()!=0)
          IniciaDesactivacion();
      }
    }
    else
      PonerEfectoNegacion(m_pBicho,TTiposSonidos.TS_NEGACION);
  }
                                  
  // ---------------------------------------------------------------------------

  private void GestionaOrdenDispararADummy(CDummy pDummy)
  {
    if(Pri_CompruebaPuedeDisparar()){
      ReseteaValoresDisparo();
      m_pDummyADisparar = pDummy;
      TAngulo MargenAngulo=new TAngulo();
      MargenAngulo.SetGrados(MARGEN_ANGULO);

      // Same flow as the character target, using the dummy's position descriptor for the facing
      // test and the turn.
      if(m_pComporUsuario.GDisparoArmaDesenfundada() || m_uEstado==TEstado.DESENFUNDANDO ){
        if(m_pBicho.GetTransferPorElQueMiro()==null && !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho,pDummy.GetDescPos(),MargenAngulo)){
          m_pComporUsuario.EncaraHaciaPosicion(pDummy.GetDescPos());
          m_uEstado = TEstado.ENCARANDO_DUMMY;
        }
        else if(m_pComporUsuario.GDisparoDisparaADummy(m_pDummyADisparar)==0){
          m_uEstado = TEstado.DISPARANDO_DUMMY;
          m_pBicho.ActivaIniciativaPropia(true);
        }
        else
          m_uEstado = TEstado.QUIETO_APUNTANDO;
      }
      else {
        m_uEstado = TEstado.ENCARANDO_DUMMY;
        if(m_pBicho.GetTransferPorElQueMiro()==null && !Misc.CompruebaEstaEncaradoAPosicion(m_pBicho,pDummy.GetDescPos(),MargenAngulo))
          m_pComporUsuario.EncaraHaciaPosicion(pDummy.GetDescPos());
        if(m_pComporUsuario.GDisparoDesenfunda()!=0)
          IniciaDesactivacion();
      }
    }
    else
      PonerEfectoNegacion(m_pBicho,TTiposSonidos.TS_NEGACION);
  }
  // ---------------------------------------------------------------------------

  private void GestionaOrdenApuntarADireccion(TDescriptorPosicion Pos)
  {
    // Aiming is accepted only while drawing, standing aimed or already aiming. A position whose
    // pSector is null is ignored, and in every other state the order does nothing.
    if(Pri_CompruebaPuedeDisparar()){
      switch(m_uEstado){
        case TEstado.DESENFUNDANDO: 
        case TEstado.QUIETO_APUNTANDO:   
        case TEstado.APUNTANDO_A_POSICION:   
          if(Pos.pSector!=null){
            m_pComporUsuario.EncaraHaciaPosicion(Pos);
            m_uEstado = TEstado.APUNTANDO_A_POSICION;
          }
          break;
        default:
          break;
      }
    }
  }

  // ---------------------------------------------------------------------------

  private void GestionaOrdenEnfundar()
  {
    // The order is ignored if the slingshot cannot be used or is already being holstered. While
    // drawing it is deferred through m_bPendienteDeEnfundar and carried out when drawing ends.
    if(Pri_CompruebaPuedeDisparar() && m_uEstado!=TEstado.ENFUNDANDO){
      if(m_uEstado==TEstado.DESENFUNDANDO)
        m_bPendienteDeEnfundar = true;
      else{
        Pri_EnfundaTirachinas();
        PlaySonidoESA(m_pBicho,TTiposSonidos.TS_ORDEN_CUMPLIDA);
      }
    }
  }





  // -----------------------------------------------------------------------------
  
  private void Run_EncarandoBicho()
  {
    // The turn was already started by the order handler; this only detects when it is close enough
    // to fire.
    TAngulo MargenAngulo=new TAngulo();
    MargenAngulo.SetGrados(MARGEN_ANGULO);
    if(Misc.CompruebaEstaEncaradoAPosicion(m_pBicho,m_pBichoADisparar.GetDescPos_INSTANCE(),MargenAngulo))
      DisparaBicho();
  }

  // --------------------------------------

  private void Run_EncarandoDummy()
  {
    TAngulo MargenAngulo=new TAngulo();
    MargenAngulo.SetGrados(MARGEN_ANGULO);
    if(Misc.CompruebaEstaEncaradoAPosicion(m_pBicho,m_pDummyADisparar.GetDescPos(),MargenAngulo))
      DisparaDummy();
  }

  // --------------------------------------

  private void Run_EncarandoPosicion()
  {
    TAngulo MargenAngulo=new TAngulo();
    MargenAngulo.SetGrados(MARGEN_ANGULO);
    if(Misc.CompruebaEstaEncaradoAPosicion(m_pBicho,m_PosADisparar,MargenAngulo))
      DisparaPosicion();
  }

  // --------------------------------------

  private void Run_DisparandoBicho()
  {
    // Any firing-component state other than TPTE_DISPARANDO ends the shot. The target is cleared,
    // the state returns to QUIETO_APUNTANDO, and a deferred holster runs now.
    if(m_pComporUsuario.GDisparoGetEstado()!=TPTE_DISPARANDO){
      ReseteaValoresDisparo();
      m_uEstado = TEstado.QUIETO_APUNTANDO;
      if(m_bPendienteDeEnfundar)
        Pri_EnfundaTirachinas();
    }
  }

  // --------------------------------------

  private void Run_DisparandoDummy()
  {
    if(m_pComporUsuario.GDisparoGetEstado()!=TPTE_DISPARANDO){
      ReseteaValoresDisparo();
      m_uEstado = TEstado.QUIETO_APUNTANDO;
      if(m_bPendienteDeEnfundar)
        Pri_EnfundaTirachinas();
    }
  }
  // --------------------------------------

  private void Run_DisparandoPosicion()
  {
    if(m_pComporUsuario.GDisparoGetEstado()!=TPTE_DISPARANDO){
      ReseteaValoresDisparo();
      m_uEstado = TEstado.QUIETO_APUNTANDO;
      if(m_bPendienteDeEnfundar)
        Pri_EnfundaTirachinas();
    }
  }
  // -----------------------------------

  private void Run_Desenfundando()
  {
    // Se comprueba si ya ha acabado
    if(m_pComporUsuario.GDisparoGetEstado()==TPTE_QUIETO_APUNTANDO){
      // Drawing is finished when the firing component reports TPTE_QUIETO_APUNTANDO. A deferred
      // holster takes priority over any stored target.
      if(m_bPendienteDeEnfundar)
        Pri_EnfundaTirachinas();
      else {
        if(m_pBichoADisparar!=null)
          GestionaOrdenDispararABicho(m_pBichoADisparar);
        else if(m_pDummyADisparar!=null)
          GestionaOrdenDispararADummy(m_pDummyADisparar);
        else if(m_PosADisparar.pSector!=null) {
          // A copy is needed because GestionaOrdenDispararAPosicion first calls
          // ReseteaValoresDisparo, which would wipe m_PosADisparar before it is copied back. The
          // character and dummy calls work without a copy because the parameter already holds the
          // reference.
          TDescriptorPosicion PosPendiente=new TDescriptorPosicion();
          PosPendiente.CopyFrom(m_PosADisparar);
          GestionaOrdenDispararAPosicion(PosPendiente);
        }
        else
          m_uEstado = TEstado.QUIETO_APUNTANDO;
      }
    }
  }

  // --------------------------------------

  private void Run_Enfundando()
  {
    // Once the firing component leaves TPTE_DISPARANDO, the order-done sound plays. Because the
    // state is ENFUNDANDO, IniciaDesactivacion takes its release branch.
    if(m_pComporUsuario.GDisparoGetEstado()!=TPTE_DISPARANDO){
      PlaySonidoESA(m_pBicho,TTiposSonidos.TS_ORDEN_CUMPLIDA);
      IniciaDesactivacion();
    }
  }

  // -----------------------------------
  private void Run_ApuntandoAPosicion()
  {
    // Aiming ends as soon as the movement manager is no longer executing the turn.
    if(m_pComporUsuario.GetEstadoMovimiento()!=CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
      m_uEstado = TEstado.QUIETO_APUNTANDO;
  }
  // --------------------------------
  private void Run_EsperandoEnfundado()
  {
    // The counter starts at 0 in Pri_EnfundaTirachinas. With the limit of 3, ticks 1 to 3 raise it
    // to 3 and tick 4 switches to ENFUNDANDO.
    if(m_iNumTicksAntesEnfundado==NUM_TICKS_DISPARANDO_ANTES_DE_ENFUNDAR)
      m_uEstado = TEstado.ENFUNDANDO;
    else
      m_iNumTicksAntesEnfundado=m_iNumTicksAntesEnfundado+1;
  }
  // --------------------------------
  private void DisparaBicho()
  {
    // Fires only if the character can still fire. The state is set regardless of the call's return
    // value, and the target is cleared right after the shot is sent.
    if(Pri_CompruebaPuedeDisparar()){
      m_uEstado = TEstado.DISPARANDO_BICHO;
      m_pBicho.ActivaIniciativaPropia(true);
      m_pComporUsuario.GDisparoDisparaABicho(m_pBichoADisparar);
      ReseteaValoresDisparo();
    }
  }

  // -----------------------------------
  private void DisparaDummy()
  {
    if(Pri_CompruebaPuedeDisparar()){
      m_uEstado = TEstado.DISPARANDO_DUMMY;
      m_pComporUsuario.GDisparoDisparaADummy(m_pDummyADisparar);
      ReseteaValoresDisparo();
    }
  }

  // ------------------------------------
  private void DisparaPosicion()
  {
    if(Pri_CompruebaPuedeDisparar()){
      m_uEstado = TEstado.DISPARANDO_POSICION;
      m_pComporUsuario.GDisparoDisparaAPosicion(m_PosADisparar);
      ReseteaValoresDisparo();
    }
  }

  // -----------------------------------

  private bool Pri_CompruebaPuedeDisparar()
  {
    // Firing is allowed only when GetBichoHabitaculoEnElQueEsta returns null, the physical state
    // is FST_ANDANDO or FST_AGACHADO, and the character's container holds a slingshot.
    bool Puede = false;
    if(m_pBicho.GetBichoHabitaculoEnElQueEsta()==null){
      bool EstadoCompatible = false;
      CBicho.TEstadoFisico Estado = m_pBicho.GetEstadoFisico();
      if(Estado==CBicho.TEstadoFisico.FST_ANDANDO || Estado==CBicho.TEstadoFisico.FST_AGACHADO)
        EstadoCompatible = true;

      if(EstadoCompatible){
        CContenedor pCont = m_pBicho.GetContenedor();
        if(pCont!=null){
          if(pCont.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_TIRACHINAS))
            Puede = true;
        }
      }
    }
    return(Puede);
  }

  // -----------------------------------
  // Solo se debe llamar a esta funcion desde un estado en que se pueda enfundar

  private void Pri_EnfundaTirachinas()
  {
    // Own initiative is turned off first, even when holstering cannot proceed. In that case the
    // state and m_bPendienteDeEnfundar are left unchanged.
    m_pComporUsuario.ActivaIniciativaPropia(false);
    if(Pri_CompruebaPuedeDisparar()){
      m_pComporUsuario.GDisparoEnfunda();
      m_bPendienteDeEnfundar = false;
      m_iNumTicksAntesEnfundado = 0;
      m_uEstado = TEstado.ESPERANDO_ENFUNDADO;
    }
  }

  /// <summary>
  /// A null pSector is the marker for "no position target" that Run_Desenfundando and
  /// GestionaOrdenApuntarADireccion check.
  /// </summary>
  private void ReseteaValoresDisparo()
  {
    m_pBichoADisparar = null;
    m_pDummyADisparar = null;                
    m_PosADisparar.Posicion = TVector3.Zero;
    m_PosADisparar.pSector = null;
  }



  /// <summary>
  /// Facing tolerance in degrees, and the number of ticks spent in ESPERANDO_ENFUNDADO before
  /// ENFUNDANDO.
  /// </summary>
  const float MARGEN_ANGULO = 5;
  const int NUM_TICKS_DISPARANDO_ANTES_DE_ENFUNDAR = 3;

  /// <summary>
  /// Compared with the value returned by GDisparoGetEstado.
  /// </summary>
  const uint TPTE_DISPARANDO = 1;
  const uint TPTE_QUIETO_APUNTANDO = 3;

  const uint EA_MIRA = 336;

  /// <summary>
  /// Bit flags set on FlagsGenerales in RellenaInfoAliado.
  /// </summary>
  const uint EIBFG_CAMBIA_SEC_DESENFUNDAR_TIRACHINAS = 0x8000;
  const uint EIBFG_CAMBIA_SEC_ENFUNDAR_ARMA = 0x10000;
  const uint EIBFG_TIRACHINAS_DESENFUNDADO = 0x20000;

  TEstado m_uEstado;
  /// <summary>
  /// Set when a holster order arrives during DESENFUNDANDO. It is cleared only when holstering
  /// actually starts or the action fully deactivates.
  /// </summary>
  bool m_bPendienteDeEnfundar;


  // -------------------
  // Se serializan estas

  CBicho              m_pBichoADisparar;
  CDummy              m_pDummyADisparar;
  TDescriptorPosicion m_PosADisparar = new TDescriptorPosicion();
  /// <summary>
  /// Meaningful only in ESPERANDO_ENFUNDADO; it is reset to 0 whenever holstering starts.
  /// </summary>
  int                 m_iNumTicksAntesEnfundado;

  // ----------

  private enum TEstado
  {
    /// <summary>
    /// Values follow declaration order from 0 and are saved as a byte, so reordering members
    /// changes how saved states load.
    /// </summary>
    INACTIVA=0,              // No esta activa la accion

    DESENFUNDANDO,
    QUIETO_APUNTANDO,        // NO se esta disparando y no se esta intentando disparar, solo puede estar quieto apuntando (no encarando) a un bicho, posicion o dummy paralos que esta en modo de desenfundado
    ENCARANDO_BICHO,         // Intentando disparar a un bicho, pero aun no ha llegado a encararse 
    ENCARANDO_DUMMY,         // Intentando disparar a un dummy, pero aun no ha llegado a encararse 
    ENCARANDO_POSICION,      // Intentando disparar a una posicion, pero aun no ha llegado a encararse 
    DISPARANDO_BICHO,        // Ha encarado bien al bicho y tiene el gesto de disparar activo
    DISPARANDO_DUMMY,        // Ha encarado bien al dummy y tiene el gesto de disparar activo
    DISPARANDO_POSICION,     // Ha encarado bien a la posicion y tiene el gesto de disparar activo
    APUNTANDO_A_POSICION,    // Encarando una direccion concreta
    ESPERANDO_ENFUNDADO,     // Tiene que permanecer unos ticks apuntando para enfundar tras disparar, para poder decodificar cuendo esta apuntando porque dispara y no puede enfundar
    ENFUNDANDO,              // Para que por seguridad pasen algunos ticks entre que manda el run el enfundar y se desactiva.
  };
}
