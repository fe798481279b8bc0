/// <summary>
/// Runs a state machine for a creature (the bicho) that rides inside a rail vehicle, taking one
/// step per Run call. Init reads the configuration and builds the helpers: rail patrol, rail path
/// tool, senses, and a turret watcher unless QUITARVISTA is set. The first Run attaches these
/// helpers to the vehicle, registers the trigger events, and either hides everything as a ghost or
/// starts the route. After that, a sighting makes the turret face and then fire, and an explosion
/// makes it face the blast and wait. MSG_TRIGGER messages wake the ghost, stop the route or switch
/// routes. Init must come before Attach, and Attach before PostInit and Run; Serialise restores
/// state and relinks the helpers.
/// </summary>
public class CConductorAleman : CCompor
{
   public CConductorAleman()
   {
      // Stays false until Init gets past base.Init, so End frees nothing for an instance that was
      // never set up.
      m_bOk = false;
   }


   //========================================================================================
   // Inicializador que se llama una sola vez justo después del constructor
   //========================================================================================
   public override int Init(CMsb pMsb)
   {
      int iError;

      // Clears every field first, so any key Init does not find keeps the neutral value BorraVars
      // gives it.
      BorraVars();

      iError = base.Init(pMsb);

      if (iError==0)
      {
         // When true, no turret watcher is created, and every later use of m_pVigTorreta is
         // guarded by this flag or by a null check.
         m_bQuitarVista = pMsb.FindKeyedBool("QUITARVISTA", false);
      }

      if (iError==0)
      {   
         // Componente propio inicializado via parámtros ---------------------
         m_pPatrullajeRail = new CPatrullajeRail();
         // The patrol takes its settings from its own PATRULLAJE_RAIL sub-block, which Init passes
         // along without checking it.
         CMsb pMsbPatroRail = pMsb.FindKey("PATRULLAJE_RAIL");
         m_pPatrullajeRail.Init(pMsbPatroRail);

         m_bEmpiezaFantasma = pMsb.FindKeyedBool("EMPIEZA_FANTASMA", false);

         m_uEventoReaccion = 0;
         // An event code is converted only if the string has exactly four characters; an empty or
         // wrong-length string leaves the code at 0, and Run_Inicio then does not register it.
         string strFli = pMsb.FindKeyedStr("EVENTO_REACCION", "");
         if ((strFli.Length != 0) && (strFli.Length == 4))
         {
            m_uEventoReaccion = Base.Str2Fli(strFli);
         }

         // Same four-character rule as the reaction event; otherwise m_uEventoParada keeps the 0
         // set by BorraVars.
         strFli = pMsb.FindKeyedStr("EVENTO_PARADA", "");
         if ((strFli.Length != 0) && (strFli.Length == 4))
         {
            m_uEventoParada = Base.Str2Fli(strFli);
         }

         // Marks the instance as needing cleanup in End, even if later steps below add nothing.
         m_bOk = true;

         // Eventos de ruta --------------------------------------------------
         CMsb pMsbEventos = pMsb.FindKey("EVENTOS_RUTA");
         // Without an EVENTOS_RUTA block the count stays 0 and the array stays null, so OnTrigger
         // and Run_Inicio loop zero times.
         if (pMsbEventos != null)
         {
            // One route event per indexed child; for example, three children give a three-entry
            // array, filled in order from each child's string.
            m_uCantidadDeEventosRuta = (uint)(pMsbEventos.GetNumIndexed());

            m_puEventosRuta = null;

            if (m_uCantidadDeEventosRuta != 0)
            {
               m_puEventosRuta = new uint[m_uCantidadDeEventosRuta];
            }

            for (uint u=0; u<m_uCantidadDeEventosRuta; ++u)
            {
               string strFliHex = pMsbEventos.GetByIndex((int)u).GetStr();
               m_puEventosRuta[u] = Base.Str2Fli(strFliHex);
            }
         }

         // Componentes accesorios -----------------------
         RailPathManager.RPM_CreateRailPathTool(ref m_pPathToolRail);
         // The path tool is created through RailPathManager, so LiberaVars must give it back
         // through the same manager.
         m_pPathToolRail.Init();

         if (m_bQuitarVista==false)
         {
            m_pVigTorreta = new CVigiladorTorreta();
            m_pVigTorreta.Init(null);  // <- Por si en el futuro necesita parámetros
         }

         // Senses are created here and not in Attach, because Attach, Run and Detach all call
         // m_pSentidos.
         m_pSentidos = new CASSentidos();
         m_pSentidos.Init();
      }

      // ST_INICIO makes the first Run call Run_Inicio; ST_INUTIL has no case in Run, so a failed
      // instance does nothing per step.
      if (iError==0)
      {
         m_Estado = TEstado.ST_INICIO;
      }
      else
      {
         m_Estado = TEstado.ST_INUTIL;
      }

      return iError;
   }
   
   //========================================================================================
   // Destrucción definitiva
   //========================================================================================
   public override void End()
   {
      // Guards against running LiberaVars twice, or on an instance whose Init failed.
      if (m_bOk==true)
      {
         //----------------------------------------------------------
         LiberaVars();
         m_bOk = false;

      }
   }

   //========================================================================================
   //========================================================================================
   public override void Run()
   {
      // A dead or dying creature skips the whole step, helpers included.
      if (m_pBicho.EstaMuertoOMuriendo()==false)
      {
         // Senses run before the state handler, so any event they detect this step is already
         // visible to SucedeAlgoEnVigilancia.
         m_pSentidos.Run();

         // ST_FANTASMA, ST_INUTIL and ST_NULO have no case, so only the helpers below run in those
         // states.
         switch (m_Estado)
         {
            case TEstado.ST_INICIO:
               Run_Inicio();
               break;

            // Following the route and being stopped both just watch for sightings or explosions;
            // the boolean result is not needed here.
            case TEstado.ST_SIGUIENDO_RUTA:
            case TEstado.ST_PARADO:
               SucedeAlgoEnVigilancia();
               break;

            case TEstado.ST_DISPARANDO:
               Run_Disparando();
               break;

            case TEstado.ST_ATENDIENDO_EXPLOSION:
               Run_AtendiendoExplosion();
               break;

            case TEstado.ST_MUERTO:
               break;
         }

         // The helpers run every step whatever the state, after the state handler has paused or
         // unpaused the patrol.
         m_pPathToolRail.Run();
         m_pPatrullajeRail.Run();
         if (m_bQuitarVista==false)
         {
            m_pVigTorreta.Run();
         }
      }
   }

   //========================================================================================
   // Recepcion de mensajes
   //========================================================================================
   public override void RecibeMensaje(int iMensaje, object objParam)
   {
      // Only MSG_TRIGGER reads pMTC; the other messages cast objParam directly to their own type.
      MsgTypeContainer pMTC = objParam as MsgTypeContainer;

      switch ((TMensaje)iMensaje)
      {
         case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA:
            Msg_PasajeroRecienEntradoPostCarga((CBicho)objParam);
            break;

         case TMensaje.MSG_TRIGGER:
            Msg_Trigger(pMTC.m_uint);
            break;

         case TMensaje.MSG_ERES_IMPACTADO:
            Msg_EresImpactado((TMsgImpacto)objParam);
            break;
      }

      // Every message, handled here or not, is passed on to the patrol after the local handling.
      m_pPatrullajeRail.RecibeMensaje(iMensaje, objParam);
   }

   //========================================================================================
   // Me acoplo a un bicho
   //========================================================================================
   public override int Attach(CBicho pBicho)
   {
      // Only the senses are attached to the creature now; the rail helpers and turret are attached
      // to the vehicle in Run_Inicio.
      m_pBicho = pBicho;

      m_pSentidos.Attach(pBicho);
      
      return 0;
   }

   //========================================================================================
   // Me bajo de un bicho
   //========================================================================================
   public override void Detach()
   {
      m_pSentidos.Detach();

      if (m_bQuitarVista==false)
      {
         m_pVigTorreta.Detach();
      }

      // ATENCIÓN: Este compor necesita hacer estas llamadas explícitas porque está usando el PatrullajeRail pero no el compor NHC
      m_pPatrullajeRail.DesligaRailPathTool();
      // The turret is unlinked from the patrol here even when QUITARVISTA left it null, because
      // the call goes to the patrol.
      m_pPatrullajeRail.DesligaVigiladorTorreta();

      m_pBicho = null;
   }



   //========================================================================================
   // Borra variables
   //========================================================================================
   public void BorraVars()
   {
      // Puts every field in its neutral state; both Init and a Serialise read call this before
      // filling fields.
      m_Estado              = TEstado.ST_NULO;
      m_SubEstado           = TSubEstado.SST_NULO;
      m_pVehiculo           = null;
      m_bEmpiezaFantasma    = false;
      m_uEventoReaccion     = 0;
      m_uEventoParada       = 0;
      m_uFlagsListasVehiculo= 0;
      m_pPathToolRail       = null;
      m_pPatrullajeRail     = null;
      m_pVigTorreta         = null;
      m_pSentidos           = null;
      m_bQuitarVista        = false;

      m_AngTorreta          = TAngulo.c_ZeroAng;

      m_uCantidadDeEventosRuta = 0;
      m_puEventosRuta       = null;

      m_pBicho              = null;

      // The target and the sound log are cleared in place, so these instances live as long as the
      // component.
      m_BichoTargetDIS.BorraVars();

      m_SonExplAEX.Borra();
      m_iTimerAEX = 0;

      m_bEnModoParado = false;
   }

   //========================================================================================
   // Libera variables
   //========================================================================================
   public void LiberaVars()
   {
      // Drops the helper references; only the path tool needs an explicit destroy, done through
      // its manager.
      m_pPatrullajeRail     = null;
      m_pVigTorreta         = null;
      m_pSentidos           = null;

      RailPathManager.RPM_DestroyRailPathTool(ref m_pPathToolRail);

      m_puEventosRuta       = null;
   }

   //========================================================================================
   // Inicialización posterior al acoplamiento
   //========================================================================================
   public override void PostInit()
   {
      // Done after attaching because it needs m_pBicho's view, which is only set once Attach has
      // run.
      if (m_bQuitarVista==true)
      {
         m_pBicho.GetVista().DesactivaVista();
      }
   }


   //--------------------------------------
   private enum TEstado
   {
      /// <summary>
      /// Main states; each is stored as a byte when saving, so the order of its members is part of
      /// the save format.
      /// </summary>
      ST_NULO,
      ST_INICIO,
      /// <summary>
      /// Set only when Init fails; Run has no case for it.
      /// </summary>
      ST_INUTIL,
      ST_FANTASMA,
      ST_SIGUIENDO_RUTA,
      ST_DISPARANDO,
      ST_ATENDIENDO_EXPLOSION,
      ST_PARADO,
      ST_MUERTO
   }

   /// <summary>
   /// Sub-states: DIS_ values are used only in ST_DISPARANDO, and AEX_ values only in
   /// ST_ATENDIENDO_EXPLOSION.
   /// </summary>
   private enum TSubEstado
   {
      SST_NULO,
      SST_DIS_ENCARANDO,
      SST_DIS_DISPARANDO,
      SST_AEX_ENCARANDO,
      SST_AEX_ESPERANDO
   }

   private TEstado         m_Estado;
   private TSubEstado      m_SubEstado;

   /// <summary>
   /// The vehicle the creature sits in, taken in Run_Inicio; the rail helpers and turret act on it.
   /// </summary>
   private CBicho          m_pVehiculo;


   private bool          m_bEmpiezaFantasma;
   private uint          m_uEventoReaccion;
   private uint          m_uEventoParada;
   /// <summary>
   /// The list flags of vehicle and creature, saved when they are taken out of the world lists as
   /// ghosts so that leaving ST_FANTASMA puts them back.
   /// </summary>
   private uint          m_uFlagsListasVehiculo;
   private uint          m_uFlagsListas;

   private CRailPathTool      m_pPathToolRail;
   private CPatrullajeRail    m_pPatrullajeRail;
   private CVigiladorTorreta  m_pVigTorreta;
   private CASSentidos        m_pSentidos;

   /// <summary>
   /// In the code shown it is only reset and saved.
   /// </summary>
   private TAngulo        m_AngTorreta;

   private bool           m_bQuitarVista;

   /// <summary>
   /// Number of entries in m_puEventosRuta; it is saved before the array and guards each loop over
   /// it.
   /// </summary>
   private uint           m_uCantidadDeEventosRuta;
   private uint[]         m_puEventosRuta;

   /// <summary>
   /// Number of Run steps to keep watching an explosion once the turret has faced it.
   /// </summary>
   private const int      TIEMPO_MIRANDO_EXPLOSION = 20;

   /// <summary>
   /// A copy of the sighting that started ST_DISPARANDO, so later steps aim and fire at the same
   /// position.
   /// </summary>
   private TBichoVisto    m_BichoTargetDIS = new TBichoVisto();
   private TMiTSonLog     m_SonExplAEX = new TMiTSonLog();
   private int            m_iTimerAEX;

   /// <summary>
   /// Stop latch: while it is set, any return to the route ends in ST_PARADO; only the reaction
   /// trigger clears it.
   /// </summary>
   bool m_bEnModoParado;


   //========================================================================================
   // ST_INICIO 
   //========================================================================================
      private void Run_Inicio()
      {
         // Runs only once, because every path below leaves ST_INICIO.
         m_pVehiculo = m_pBicho.GetBichoHabitaculoEnElQueEsta();

         // The patrol and path tool drive the vehicle, not the creature, and the patrol needs the
         // path tool linked before it moves.
         m_pPathToolRail.Attach(m_pVehiculo);
         m_pPatrullajeRail.Attach(m_pVehiculo);
         m_pPatrullajeRail.LigaRailPathTool(m_pPathToolRail);

         // Para que el vehículo quede efectivamente en el punto inicial del rail me hace falta que me haga un SetPos (antes de ponerme
         // en estado de fantasma) para que se produzca el Attach y haga una inicialización de lo que sea en función de donde está.
         m_pVehiculo.GetMotor().SetPosRailesAsociada(m_pVehiculo.GetPos(),
                                                     m_pVehiculo.GetSector(),
                                                     m_pVehiculo.GetAngulo());

         // When QUITARVISTA is set there is no turret, so attaching and linking are skipped.
         if (m_bQuitarVista==false)
         {
            m_pVigTorreta.Attach(m_pVehiculo,m_pBicho);
         }

         if (m_bQuitarVista==false)
         {
            m_pPatrullajeRail.LigaVigiladorTorreta(m_pVigTorreta);
         }

         // Adds these flags to the set of things the creature's view reacts to; the senses turn
         // matching sightings into EV_VEB_ALIADO and EV_VEB_HAB_ALIADO.
         CBitArray MisBits =  m_pBicho.GetVista().GetFlagsAQuienVeo();
         MisBits.Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO);
         MisBits.Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO);
         MisBits.Set((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);

         if (m_bQuitarVista==false)
         {
            // Saves the turret pose now so that the first PonEnEstado_SiguiendoRuta has a saved
            // pose to restore.
            m_pVigTorreta.SalvaPosAct();
         }

         // The ghost start takes both bodies out of the world lists, then hides and silences them;
         // leaving ST_FANTASMA later reverses each step in AlSalirDelEstado.
         if (m_bEmpiezaFantasma==true)
         {
            // Saved before removal so that AlSalirDelEstado puts each body back into the same
            // lists.
            m_uFlagsListasVehiculo = m_pVehiculo.GetFlagsListas();
            m_uFlagsListas = m_pBicho.GetFlagsListas();

            Globals.g_pMundo.SacaBichoDeListas(m_pVehiculo, m_uFlagsListasVehiculo, true);
            Globals.g_pMundo.SacaBichoDeListas(m_pBicho, m_uFlagsListas, true);

            m_pVehiculo.SetPintable(false);
            m_pVehiculo.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO);
            m_pBicho.GetVista().PermiteVista(false);
            m_pBicho.GetOido().PermiteOido(false);

            // The state is set directly, with no AlSalirDelEstado, since ST_INICIO has no exit
            // actions.
            m_Estado = TEstado.ST_FANTASMA;
         }
         else
         {
            // El puntero siempre debe cambiar cuando se pone encima del vehículo ------------------------------
            m_pVehiculo.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_INTERACTUABLE);
            // AlSalirDelEstado finds nothing to undo for ST_INICIO; this restores the pose saved
            // above and unpauses the patrol.
            PonEnEstado_SiguiendoRuta();
            m_pVehiculo.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_TANKE_ALEMAN);
         }

         // Each event is registered with the creature as receiver, so a fired event comes back to
         // RecibeMensaje as MSG_TRIGGER.
         if (m_uEventoReaccion!=0)
         {
            Globals.g_pMundo.GetIntendencia().Registra(m_uEventoReaccion, m_pBicho);
         }

         if (m_uEventoParada!=0)
         {
            Globals.g_pMundo.GetIntendencia().Registra(m_uEventoParada, m_pBicho);
         }

         // Route events are registered as well, so OnTrigger can later switch routes.
         for (uint u=0; u<m_uCantidadDeEventosRuta; ++u)
         {
            Globals.g_pMundo.GetIntendencia().Registra(m_puEventosRuta[u], m_pBicho);
         }
      }

      //====================================================================================
      // Cambio de estado
      //====================================================================================
      private void AlSalirDelEstado()
      {
         // Exit actions for the current state; callers must run this before changing m_Estado, or
         // the old state's undo step is lost.
         switch (m_Estado)
         {
            case TEstado.ST_FANTASMA:
               {
                  // Puts both bodies back into the lists saved when the ghost state began, then
                  // restores drawing, senses, cursor and visibility.
                  Globals.g_pMundo.MeteBichoEnListas(m_pVehiculo, m_uFlagsListasVehiculo, true);
                  Globals.g_pMundo.MeteBichoEnListas(m_pBicho, m_uFlagsListas, true);

                  m_pVehiculo.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
                  m_pBicho.GetVista().PermiteVista(true);
                  m_pBicho.GetOido().PermiteOido(true);
                  m_pVehiculo.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_INTERACTUABLE);
                  m_pVehiculo.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_TANKE_ALEMAN);

                  m_pVehiculo.SetPintable(true);
               }
               break;

            case TEstado.ST_SIGUIENDO_RUTA:
               {
                  // Leaving the route pauses the patrol and saves the turret pose, which
                  // PonEnEstado_SiguiendoRuta restores and unpauses later.
                  m_pPatrullajeRail.Pausa();
                  if (m_bQuitarVista==false)
                  {
                     m_pVigTorreta.SalvaPosAct();
                  }
               }
               break;

            case TEstado.ST_ATENDIENDO_EXPLOSION:
            case TEstado.ST_DISPARANDO:
               {
                  // Listens for explosions again; PonEnEstado_AtendiendoExplosion turned this off,
                  // and a shot that follows an explosion also passes through here.
                  m_pSentidos.HaceCasoAEvento(CASSentidos.TEvento.EV_OIR_EXPLOSION);
               }
               break;
         }
      }

      //====================================================================================
      // Cambio de estado
      //====================================================================================
      private void PonEnEstado_SiguiendoRuta()
      {
         // While the stop latch is set, a request to follow the route becomes ST_PARADO and the
         // patrol stays paused.
         if (m_bEnModoParado==true)
         {
            PonEnEstado_Parado();
         }
         else
         {
            // Called even when already on the route: the pause and save in the exit step are
            // undone at once by the restore and unpause below.
            AlSalirDelEstado();
            if (m_bQuitarVista==false)
            {
               m_pVigTorreta.RestauraPosSalvada();
            }
            m_Estado = TEstado.ST_SIGUIENDO_RUTA;
            m_pPatrullajeRail.DesPausa();
         }
      }

      //====================================================================================
      // Cambio de estado ST_DISPARANDO
      //====================================================================================
      private void PonEnEstado_Disparando(TBichoVisto BichoVisto)
      {
         // Without a turret watcher a sighting cannot be acted on, so the creature goes back to
         // the route (or to ST_PARADO when latched).
         if (m_pVigTorreta!=null)
         {
            AlSalirDelEstado();
            m_Estado = TEstado.ST_DISPARANDO;
            // Copies the sighting so the target outlives the sensation it came from.
            m_BichoTargetDIS.CopyFrom(BichoVisto);
            PonEnSubEstado_Disparando_Encarando();
         }
         else
         {
            // Por si fuera una compra sin vigilador de torreta la ignoro y me quedo igual que como estaba.
            PonEnEstado_SiguiendoRuta();
         }
      }

      //--------------------------------------------------
      // Cambio de SUBestado ST_DISPARANDO
      //--------------------------------------------------
      private void PonEnSubEstado_Disparando_Encarando()
      {
         m_SubEstado = TSubEstado.SST_DIS_ENCARANDO;
         // The turret turns toward where the target was seen; SubRun_Disparando_Encarando polls
         // its progress.
         m_pVigTorreta.EncaraAPos(m_BichoTargetDIS.DescPosVisto, true);
      }

      //--------------------------------------------------
      // Cambio de SUBestado ST_DISPARANDO
      //--------------------------------------------------
      private void PonEnSubEstado_Disparando_Disparando()
      {
         // The fire order goes to the vehicle with the seen position; SubRun_Disparando_Disparando
         // waits until the vehicle reports it finished.
         m_SubEstado = TSubEstado.SST_DIS_DISPARANDO;

         // FLI_MSG_INTERNO_ORDEN_DE_DISPARO ------------
         m_pVehiculo.RecibeMensaje((int)TMensaje.MSG_INTERNO_ORDEN_DE_DISPARO, m_BichoTargetDIS.DescPosVisto.Posicion);
      }

      //--------------------------------------------------
      // Run ST_DISPARANDO 
      //--------------------------------------------------
      private void Run_Disparando()
      {
         switch (m_SubEstado)
         {
            case TSubEstado.SST_DIS_ENCARANDO:
               SubRun_Disparando_Encarando();
               break;

            case TSubEstado.SST_DIS_DISPARANDO:
               SubRun_Disparando_Disparando();
               break;
         }
      }

      //--------------------------------------------------
      // SubRun SST_DIS_ENCARANDO
      //--------------------------------------------------
      private void SubRun_Disparando_Encarando()
      {
         // Only acts once the turret is idle or has finished turning; while it is still turning,
         // this step does nothing.
         CVigiladorTorreta.TEstadoEjec Estado = m_pVigTorreta.GetEstado();

         // Si no está encarando a nada (porque ya se ha encarado) me disparo y me voy a ST_DIS_DISPARANDO ------
         if ((Estado==CVigiladorTorreta.TEstadoEjec.STE_SIN_HACER_NADA) ||
             (Estado==CVigiladorTorreta.TEstadoEjec.STE_CUMPLIDO))
         {
            // Fires only if the turret ended up facing the target creature; if not, a new sighting
            // or explosion can take over, or the creature returns to the route.
            if (m_pVigTorreta.EstaEncaradoABicho(m_BichoTargetDIS.pBicho)==true)
            {
               PonEnSubEstado_Disparando_Disparando();
            }
            else
            if (SucedeAlgoEnVigilancia()==false)  // Si no sucede nada me salgo para no encargarme de obligar a seguir buscando.
            {
               PonEnEstado_SiguiendoRuta();
            }
         }
      }

      //--------------------------------------------------
      // SubRun SST_DIS_DISPARANDO
      //--------------------------------------------------
      private void SubRun_Disparando_Disparando()
      {
         // Waits on the vehicle's special info, which is cast to TInfoVehiculo, until the fire
         // order ends; a sighting still present then starts a new shot.
         if (((TInfoVehiculo)(m_pVehiculo.GetInfoEspecial())).EjecutandoOrdenDeDisparo()==false)
         {
            if (SucedeAlgoEnVigilancia()==false)  // Si no sucede nada me salgo para no encargarme de obligar a seguir buscando.
            {
               PonEnEstado_SiguiendoRuta();
            }
         }
      }

      //====================================================================================
      // Cambio de estado ST_ATENDIENDO_EXPLOSION
      //====================================================================================
      private void PonEnEstado_AtendiendoExplosion(TMiTSonLog SonLog)
      {
         // Exit actions run while m_Estado still holds the old state.
         AlSalirDelEstado();
         m_Estado = TEstado.ST_ATENDIENDO_EXPLOSION;

         m_SonExplAEX.CopyFrom(SonLog);
         // Explosions are ignored while one is being handled, so new blasts cannot restart this
         // state; AlSalirDelEstado turns them back on.
         m_pSentidos.NoHaceCasoAEvento(CASSentidos.TEvento.EV_OIR_EXPLOSION);

         PonEnSubEstado_AtendiendoExplosion_Encarando();
      }

      //--------------------------------------------------
      // Cambio de SUBestado SST_AEX_ENCARANDO
      //--------------------------------------------------
      private void PonEnSubEstado_AtendiendoExplosion_Encarando()
      {
         m_SubEstado = TSubEstado.SST_AEX_ENCARANDO;
         // Without a turret there is nothing to turn, so waiting starts at once; this is also why
         // SubRun_AtendiendoExplosion_Encarando can call m_pVigTorreta safely.
         if (m_pVigTorreta!=null)
         {
            m_pVigTorreta.EncaraAPos(m_SonExplAEX.DescPos.Posicion, true);    
         }
         else
         {
            PonEnSubEstado_AtendiendoExplosion_Esperando();
         }
      }

      //--------------------------------------------------
      // Cambio de SUBestado SST_AEX_ESPERANDO
      //--------------------------------------------------
      private void PonEnSubEstado_AtendiendoExplosion_Esperando()
      {
         m_SubEstado = TSubEstado.SST_AEX_ESPERANDO;
         // Starts the wait count at TIEMPO_MIRANDO_EXPLOSION.
         m_iTimerAEX = TIEMPO_MIRANDO_EXPLOSION;
      }

      //--------------------------------------------------
      // Run ST_ATENDIENDO_EXPLOSION 
      //--------------------------------------------------
      private void Run_AtendiendoExplosion()
      {
         // Me priorizo cualquier otro evento de vigilancia, sino pueden ocurrir ciclos raros
         if (SucedeAlgoEnVigilancia()==false)
         {
            // Only reached when no sighting took over; since explosions are ignored in this state,
            // only a sighting can end it early.
            switch (m_SubEstado)
            {
               case TSubEstado.SST_AEX_ENCARANDO:
                  SubRun_AtendiendoExplosion_Encarando();
                  break;

               case TSubEstado.SST_AEX_ESPERANDO:
                  SubRun_AtendiendoExplosion_Esperando();
                  break;
            }
         }
      }

      //--------------------------------------------------
      // SubRun SST_AEX_ENCARANDO
      //--------------------------------------------------
      private void SubRun_AtendiendoExplosion_Encarando()
      {
         // Moves on to waiting as soon as the turret is idle or has finished turning.
         CVigiladorTorreta.TEstadoEjec Estado = m_pVigTorreta.GetEstado();

         if ((Estado==CVigiladorTorreta.TEstadoEjec.STE_SIN_HACER_NADA) ||
             (Estado==CVigiladorTorreta.TEstadoEjec.STE_CUMPLIDO))
         {
            PonEnSubEstado_AtendiendoExplosion_Esperando();
         }
      }

      //--------------------------------------------------
      // SubRun SST_AEX_ESPERANDO
      //--------------------------------------------------
      private void SubRun_AtendiendoExplosion_Esperando()
      {
         // The check comes before the decrement: starting from 20, the count falls to 0 over 20
         // steps, and the return to the route happens on the 21st.
         if (m_iTimerAEX<=0)
         {
            PonEnEstado_SiguiendoRuta();
         }
         // After the return to the route the value drops below 0, but it is reset the next time
         // waiting starts.
         m_iTimerAEX--;
      }

      //====================================================================================
      // Cambio de estado ST_MUERTO
      //====================================================================================
      private void PonEnEstado_Muerto()
      {
         // Exit actions run first, so an interrupted shot or explosion check still turns explosion
         // hearing back on.
         AlSalirDelEstado();
         m_Estado = TEstado.ST_MUERTO;

         m_pBicho.PonFlagMuerto();

         // Quito interacciones -----------------------------------------
         m_pVehiculo.GetFlagsCursor().Clear(CBicho.TFlagsCursor.FL_CUR_INTERACTUABLE);
         // Clearing the cursor and visibility flags removes the vehicle as something to interact
         // with or to see as a tank.
         m_pVehiculo.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_TANKE_ALEMAN);

         // Quito visión y oido -----------------------------------------
         m_pBicho.GetVista().DesactivaVista();
         m_pBicho.GetOido().PermiteOido(false);
      }

      //====================================================================================
      // Cambio de estado ST_FANTASMA
      //====================================================================================
      private void PonEnEstado_Fantasma()
      {
         // Same steps as the ghost start in Run_Inicio, but the old state's exit actions run
         // first; the list flags are read again each time.
         AlSalirDelEstado();

         m_uFlagsListasVehiculo = m_pVehiculo.GetFlagsListas();
         m_uFlagsListas = m_pBicho.GetFlagsListas();

         Globals.g_pMundo.SacaBichoDeListas(m_pVehiculo, m_uFlagsListasVehiculo, true);
         Globals.g_pMundo.SacaBichoDeListas(m_pBicho, m_uFlagsListas, true);

         m_pVehiculo.SetPintable(false);
         m_pVehiculo.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO);
         m_pBicho.GetVista().PermiteVista(false);
         m_pBicho.GetOido().PermiteOido(false);

         m_Estado = TEstado.ST_FANTASMA;
      }

      //====================================================================================
      // Cambio de estado ST_PARADO
      //====================================================================================
      private void PonEnEstado_Parado()
      {
         AlSalirDelEstado();
         // Sets the latch, so later returns to the route also end here until the reaction trigger
         // clears it.
         m_bEnModoParado = true;
         m_Estado = TEstado.ST_PARADO;
      }



   //========================================================================================
   // Me llega mensaje de que tiene un pasajero nuevo
   //========================================================================================
   private void Msg_PasajeroRecienEntradoPostCarga(CBicho pBicho)
   {
      // Aquí no se tiene que hacer nada
   }

   //========================================================================================
   //========================================================================================
   private void Msg_Trigger(uint uFliEvento)
   {
      // The reaction event only wakes a ghost or a stopped creature; in any other state the same
      // code is compared with the stop event and then the route events.
      if (((m_Estado==TEstado.ST_FANTASMA) ||
           (m_Estado==TEstado.ST_PARADO)) &&
          (uFliEvento == m_uEventoReaccion))
      {
         // The latch is cleared first; otherwise PonEnEstado_SiguiendoRuta would send the creature
         // straight back to ST_PARADO.
         m_bEnModoParado = false;
         PonEnEstado_SiguiendoRuta();
         m_pVehiculo.SetFantasma(false);
      }
      else
      {
         // A stop event can arrive in any state, ghost included, and leads through the exit
         // actions into ST_PARADO.
         if (uFliEvento == m_uEventoParada)
         {
            PonEnEstado_Parado();
         }
         else
         {
            // Codes that are neither the reaction nor the stop event are checked against the route
            // events.
            OnTrigger(uFliEvento);
         }
      }
   }

   //========================================================================================
   // Me notifica de que me han aplicado un impacto
   //========================================================================================
   private void Msg_EresImpactado(TMsgImpacto pMsgImpacto)
   {
      // Ignores hits while dead or ghosted, and ignores a null message.
      if ((m_Estado!=TEstado.ST_MUERTO) &&
          (m_Estado!=TEstado.ST_FANTASMA) &&
          (pMsgImpacto!=null))
      {
         switch (pMsgImpacto.pImpacto.GetInfo().TipoDano)
         {
            case CImpacto.TTipoDano.TD_ENERGIA:
            {
               // Damage is taken off current life; for example 30 life and a 50-point hit leave
               // -20, which is at or below 0, so the creature dies.
               m_pBicho.SetVidaActual(m_pBicho.GetVidaActual() - pMsgImpacto.pImpacto.GetInfo().iDano);
               if (m_pBicho.GetVidaActual()<=0)
               {
                  // STATE CHANGE -------------------------------------
                  PonEnEstado_Muerto();
               }
               break;
            }
            // Instant death, and any damage type not listed, kill the creature at once.
            case CImpacto.TTipoDano.TD_MUERTE_INSTANTANEA:
            default:
                  // STATE CHANGE -----------------------------------
                  PonEnEstado_Muerto();
               break;

            // This damage type has no effect here.
            case CImpacto.TTipoDano.TD_MITAD_VIDA_INICIAL:
               break;
         }
      }
   }

   //========================================================================================
   // Compruebo si sucede algo relevante en lo que hace referencia a la vigilancia
   //========================================================================================
      private bool SucedeAlgoEnVigilancia()
      {
         // Si he detectado algo importante me reenrutizo ---------------------------------------
         bool bSens = false;
         // Returns true only if a sensation changed the state; callers use false to mean they must
         // go back to the route themselves.
         if (m_pSentidos.TestHayEventoInteres()==true)
         {
            CASSentidos.TSensacion Sens = m_pSentidos.GetEventoInteres(true);
            switch (Sens.Evento)
            {
               // Seeing either kind of target starts a shot at the creature seen.
               case CASSentidos.TEvento.EV_VEB_ALIADO:
               case CASSentidos.TEvento.EV_VEB_HAB_ALIADO:
                  // STATE CHANGE --------------------------------------------------------------------
                  PonEnEstado_Disparando(Sens.TargetVisto.GetBichoVisto());
                  bSens = true;
                  break;

               // An explosion heard leads to ST_ATENDIENDO_EXPLOSION using the sensation's sound
               // record.
               case CASSentidos.TEvento.EV_OIR_EXPLOSION:
                  // STATE CHANGE --------------------------------------------------------------------
                  PonEnEstado_AtendiendoExplosion(Sens.SonLog);
                  bSens = true;
                  break;

            }
         }
         // Any other event type is taken but causes no change, and false is returned.
         return bSens;
      }

   //=======================================================================================
   // Serializar
   //=======================================================================================
      private int miSav(ISavRW _pRW)
      {
         // The four helpers are serialised in a fixed order, which must be the same when reading
         // and when writing; the turret is null when QUITARVISTA was set.
         _pRW.savSerialiseInstance<CPatrullajeRail>(ref m_pPatrullajeRail);
         _pRW.savSerialiseInstance<CVigiladorTorreta>(ref m_pVigTorreta);
         _pRW.savSerialiseInstance<CRailPathTool>(ref m_pPathToolRail);
         _pRW.savSerialiseInstance<CASSentidos>(ref m_pSentidos);

         // Links between helpers are not saved, so after reading they are rebuilt as in
         // Run_Inicio, with the turret linked only if one exists.
         if (_pRW.IsReading())   // Al recuperar el juego me cargo y recupero las refe de los objetos
         {
            m_pPatrullajeRail.LigaRailPathTool(m_pPathToolRail);
            if (m_pVigTorreta!=null)
            {
               m_pPatrullajeRail.LigaVigiladorTorreta(m_pVigTorreta);
            }
         }

         return(0);
      }

      //==================
      private void OnTrigger(uint _uFli)
      {
         // Routes are selected by the event's four-character name, not by its numeric code.
         string strFli = Base.Fli2Str(_uFli);

         bool bEncontrado = false;
         // Stops at the first match; a code found in no entry changes nothing.
         for (uint iEvento=0; iEvento<m_uCantidadDeEventosRuta && bEncontrado==false; ++iEvento)
         {
            if (m_puEventosRuta[iEvento]==_uFli)
            {
               // Selects the route and goes back to following it; under the stop latch that
               // becomes ST_PARADO instead.
               m_pPatrullajeRail.SeleccionaRuta(strFli);
               PonEnEstado_SiguiendoRuta();
               bEncontrado = true;
            }
         }
      }

   //=======================================================================================
   // Serializar
   //=======================================================================================
   public override int Serialise(ISavRW _pRW)
   {
      // Before reading, everything is reset so fields missing from the save keep neutral values.
      if (_pRW.IsReading())  BorraVars();

      // The base class is serialised first, and the fields below are only handled when IsOk
      // reports true.
      base.Serialise(_pRW);
      if (IsOk())
      {
         // States are written as single bytes and cast back to the enums when read.
         m_Estado              = (TEstado)_pRW.savType((byte)m_Estado);
         m_SubEstado           = (TSubEstado)_pRW.savType((byte)m_SubEstado);
         m_pVehiculo           = _pRW.savPtr(m_pVehiculo);
         m_bEmpiezaFantasma    = _pRW.savType(m_bEmpiezaFantasma);
         m_uEventoReaccion     = _pRW.savType(m_uEventoReaccion);
         m_uEventoParada       = _pRW.savType(m_uEventoParada);
         m_uFlagsListas        = _pRW.savType(m_uFlagsListas);
         m_uFlagsListasVehiculo= _pRW.savType(m_uFlagsListasVehiculo);
         m_AngTorreta          = _pRW.savType(m_AngTorreta);
         m_BichoTargetDIS.Serialise(_pRW);
         m_SonExplAEX.Serialise(_pRW);
         m_iTimerAEX           = _pRW.savType(m_iTimerAEX);
         // The helpers are serialised mid-sequence, so the field order around this call is part of
         // the save format.
         miSav(_pRW);
         m_bQuitarVista        = _pRW.savType(m_bQuitarVista);
         m_uCantidadDeEventosRuta = _pRW.savType(m_uCantidadDeEventosRuta);
         // The count is read before the array, and a null array is stored as-is.
         m_puEventosRuta       = _pRW.savStandardSerialise(m_puEventosRuta);

         m_bEnModoParado       = _pRW.savType(m_bEnModoParado);
      }

      return(0);
   }
}
