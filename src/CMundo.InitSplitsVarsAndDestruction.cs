/*
 * Loads a mission world in stages. Each Init_split method takes the status left by the previous
 * one and runs its steps only while that status is 0. It returns 0 for success or a nonzero code,
 * and Init_splitBichos returns 3 while creatures remain. Data comes from two parsed sections,
 * m_pMsb_Mis and m_pMsb_Bas, looked up by key, and many keys are optional, so a missing one just
 * skips its step. The splits depend on their order: objects built early, such as the logical-sound
 * manager, the script group manager and the invasion map, are used by later splits, and
 * Init_split11 either marks the world ready or calls LiberaVars. BorraVars resets fields to
 * defaults, LiberaVars ends and drops what a loaded world holds, and the remaining methods forward
 * destruction, damage, script and informer requests to managers that stay null when their section
 * was absent.
 */
using System;
using UnityEngine;

public partial class CMundo
{
    /// <summary>
    /// Stage 4 of loading covers rails, exit points, cables, hittable walls, view colors, prison
    /// and escape-point managers, logical and physical sounds, and the collision detector. Each
    /// block runs only while RetVal is still 0, so the first nonzero result is carried through to
    /// the return.
    /// </summary>
    public int Init_split4(int RetVal)
    {
       
       Debug.Log($"[LoadGame] Split 4");
 
       if(RetVal == 0){
          // RAILES_NUEVOS is read from the mission section only. Without it, rails are not
          // initialized and RetVal stays 0.
          CMsb pMsbPorAliados = this.m_pMsb_Mis.FindKey("RAILES_NUEVOS");
          if(pMsbPorAliados != null)
          {
             RetVal = this.Init_Railes(pMsbPorAliados);
          }
       }
 
       if(RetVal == 0){
          // GetCMsbApropiado picks the EXIT_POINTS section from the mission and base data, and its
          // result goes straight to Init_ExitPoints with no null check here.
          RetVal = this.Init_ExitPoints(MsbFile.GetCMsbApropiado(this.m_pMsb_Mis, this.m_pMsb_Bas, "EXIT_POINTS"));
       }
       
       if(RetVal == 0)
       {
          // A missing CABLES section skips cable setup and leaves RetVal at 0.
          CMsb pMsb = MsbFile.GetCMsbApropiado(this.m_pMsb_Mis, this.m_pMsb_Bas, "CABLES");
          if(pMsb != null)
          {
             RetVal = this.Init_Cables(pMsb);
          }
       }
 
       if(RetVal == 0)
       {
          CMsb pMsb = this.m_pMsb_Mis.FindKey("PAREDES_GOLPEABLES");
          if(pMsb != null)
          {
             // The wall list must initialize with 0 before its entries are read. If the list Init
             // fails, Init_ParedesGolpeables is skipped and RetVal is left at 0.
             if(this.m_ListaParedesGolpeables.Init() == 0)
             {
                RetVal = this.Init_ParedesGolpeables(pMsb);
             }
          }
       }
 
       if(RetVal == 0){
          CMsb pMsbColorAlemanCerca = this.m_pMsb_Mis.FindKey("COLORVISTAALEMANCERCA");
          if(pMsbColorAlemanCerca != null)
          {
             // Each color key holds three indexed integers, used in order as the three
             // GE_MakeColor components. The byte cast keeps only the low 8 bits in the default
             // unchecked context, so 300 becomes 44. A missing key leaves the current value, such
             // as the default BorraVars gives the near and far colors.
             this.m_uiColorVistaAlemanCerca = GlobalMembers.GE_MakeColor((byte)(pMsbColorAlemanCerca.GetByIndex(0).GetInt()), (byte)(pMsbColorAlemanCerca.GetByIndex(1).GetInt()), (byte)(pMsbColorAlemanCerca.GetByIndex(2).GetInt()));
          }
          CMsb pMsbColorAlemanLejos = this.m_pMsb_Mis.FindKey("COLORVISTAALEMANLEJOS");
          if(pMsbColorAlemanLejos != null)
          {
             this.m_uiColorVistaAlemanLejos = GlobalMembers.GE_MakeColor((byte)(pMsbColorAlemanLejos.GetByIndex(0).GetInt()), (byte)(pMsbColorAlemanLejos.GetByIndex(1).GetInt()), (byte)(pMsbColorAlemanLejos.GetByIndex(2).GetInt()));
          }
          CMsb pMsbColorAlemanRangoFoco = this.m_pMsb_Mis.FindKey("COLORVISTAALEMANRANGOFOCO");
          if(pMsbColorAlemanRangoFoco != null)
          {
             this.m_uiColorVistaAlemanRangoFoco = GlobalMembers.GE_MakeColor((byte)(pMsbColorAlemanRangoFoco.GetByIndex(0).GetInt()), (byte)(pMsbColorAlemanRangoFoco.GetByIndex(1).GetInt()), (byte)(pMsbColorAlemanRangoFoco.GetByIndex(2).GetInt()));
          }
          else
          {
             // The focus-range colors get no default in BorraVars, so when their key is missing
             // they are set here to the fixed 255, 0, 255 value.
             this.m_uiColorVistaAlemanRangoFoco = GlobalMembers.GE_MakeColor(255, 0, 255);
             RetVal = this.Init_GestorPuntosHuidaDentroDelMapa(  this.m_pMsb_Mis);
          }
          CMsb pMsbColorAliadoCerca = this.m_pMsb_Mis.FindKey("COLORVISTAALIADOCERCA");
          if(pMsbColorAliadoCerca != null)
          {
             this.m_uiColorVistaAliadoCerca = GlobalMembers.GE_MakeColor((byte)(pMsbColorAliadoCerca.GetByIndex(0).GetInt()), (byte)(pMsbColorAliadoCerca.GetByIndex(1).GetInt()), (byte)(pMsbColorAliadoCerca.GetByIndex(2).GetInt()));
          }
          CMsb pMsbColorAliadoLejos = this.m_pMsb_Mis.FindKey("COLORVISTAALIADOLEJOS");
          if(pMsbColorAliadoLejos != null)
          {
             this.m_uiColorVistaAliadoLejos = GlobalMembers.GE_MakeColor((byte)(pMsbColorAliadoLejos.GetByIndex(0).GetInt()), (byte)(pMsbColorAliadoLejos.GetByIndex(1).GetInt()), (byte)(pMsbColorAliadoLejos.GetByIndex(2).GetInt()));
          }
          CMsb pMsbColorAliadoRangoFoco = this.m_pMsb_Mis.FindKey("COLORVISTAALIADORANGOFOCO");
          if(pMsbColorAliadoRangoFoco != null)
          {
             this.m_uiColorVistaAliadoRangoFoco = GlobalMembers.GE_MakeColor((byte)(pMsbColorAliadoRangoFoco.GetByIndex(0).GetInt()), (byte)(pMsbColorAliadoRangoFoco.GetByIndex(1).GetInt()), (byte)(pMsbColorAliadoRangoFoco.GetByIndex(2).GetInt()));
          }
          else
          {
             this.m_uiColorVistaAliadoRangoFoco = GlobalMembers.GE_MakeColor(255, 0, 255);
          }
       }
 
       if(RetVal == 0){
          CMsb pMsbGestorCarceles = this.m_pMsb_Mis.FindKey("GESTOR_CARCELES");
          // FindKey may give null here, and the result is passed to Init_GestorCarceles without a
          // check.
          RetVal = this.Init_GestorCarceles( pMsbGestorCarceles );
       }
 
       if(RetVal == 0){
          RetVal = this.Init_GestorPuntosHuidaDisimulo(m_pMsb_Mis);
       }
 
       if(RetVal == 0){
          RetVal = Init_GestorPuntosHuidaDentroDelMapa(m_pMsb_Mis);
       }
 
       if(RetVal == 0){
          // The logical-sound manager created here is used again in Init_split10, which sets its
          // per-sound radii from the global parameters.
          this.m_pSonidosLogicos = new CGestorSonidosLogicos();
          RetVal = this.m_pSonidosLogicos.Init();
       }
       
       if(RetVal == 0){
          // m_pSonidosFisicos is not created in this split, so it must already be assigned before
          // loading reaches this point. Its Init receives the DATA\SONIDOS folder path.
          RetVal = this.m_pSonidosFisicos.Init("DATA\\SONIDOS\\");
       }
       
       // Puesto aquí para evitar errores cuando el CMundo es cargado desde fuera del juego
       if(RetVal == 0)
       {
          this.m_pDetectorColisiones = new CDetectorColisiones();
          if(this.m_pDetectorColisiones != null)
          {
             RetVal = this.m_pDetectorColisiones.Init();
          }
          else
          {
             RetVal = 1;
          }
       }
       
       return RetVal;
    
    }
    
    /// <summary>
    /// Loads the BICHOS list in batches so the caller can spread it over several calls. It returns
    /// 3 while creatures remain, 0 when the last batch is done or the list is empty, and 1 when a
    /// batch reports a nonzero status. Progress is kept in m_InitBocho_Count, m_InitBocho_Split,
    /// m_InitBicho_index and m_InitBicho_pMsbInterno, which are not reset here, so a new load must
    /// start with the count and index at 0. apMsb is read only on the call that finds the count at
    /// 0.
    /// </summary>
    public int Init_splitBichos(int RetVal, CMsb apMsb, int aPercentAdd) 
    {
       int aBreakBichos = 1;
       
       if(RetVal == 0)
       {
          if (this.m_InitBocho_Count == 0) 
          {
             this.m_InitBicho_pMsbInterno = apMsb.FindKey("BICHOS");
             this.m_InitBocho_Count = this.m_InitBicho_pMsbInterno != null ? this.m_InitBicho_pMsbInterno.GetNumIndexed() : 0;

             // Lists of up to 50 creatures load one per call. Longer lists load count / 50 per
             // call, so 120 creatures give batches of 2 and 60 calls.
             this.m_InitBocho_Split = this.m_InitBocho_Count <= 50 ? 1 : (this.m_InitBocho_Count / 50);

             if (this.m_InitBocho_Count == 0) 
             {
                // An empty or absent list ends here with 0. The count stays 0, so any later call
                // looks the key up again.
                return 0; //Sin criaturas no inicializamos
             }
          }
          
          if(this.m_InitBicho_pMsbInterno != null && this.m_InitBicho_index < m_InitBocho_Count){
             // The last batch is cut to what is left. With 101 creatures the batch size is 2; at
             // index 100, 100 + 2 is not below 101, so actualSplit = 101 - 100 = 1.
             int actualSplit = this.m_InitBicho_index + this.m_InitBocho_Split < m_InitBocho_Count ? m_InitBocho_Split : m_InitBocho_Count - this.m_InitBicho_index;
             // aBreakBichos takes the status of the batch call, which is the status of the last
             // creature in the batch.
             aBreakBichos = this.Init_Bichos(this.m_InitBicho_pMsbInterno, null, this.m_InitBicho_index, actualSplit);
             
             // Progress covers 50 points starting at aPercentAdd. With aPercentAdd 20, 120
             // creatures and index 58 before a batch of 2, it sets 20 + (60 * 50) / 120 = 45.
             Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CM, CBarraProgreso.InternalEnum.CM_BICHOS, (aPercentAdd + ((m_InitBicho_index + actualSplit) * 50) / m_InitBocho_Count));
             this.m_InitBicho_index += actualSplit;
          }
        
          // When no batch ran because the index had already reached the count, aBreakBichos keeps
          // its initial 1 and this sets 1. The caller must therefore stop calling once it gets 0.
          if (this.m_InitBicho_pMsbInterno != null && aBreakBichos != 0) 
          {
             RetVal = 1;
          }
       }

       // 3 asks the caller to call again. It is only returned while RetVal is still 0.
       if (RetVal == 0 && this.m_InitBicho_index < m_InitBocho_Count) 
       {
          RetVal = 3;
       }
       
       return RetVal;
    }

    /// <summary>
    /// Stage 5 loads sibling transfers, ENTES, INTENDENCIA, ZONAS_PERDIDAS_ALEMANES and
    /// SONIDOSAMBIENTE. Each section is optional; when one is present, any nonzero result from its
    /// Init is reduced to 1.
    /// </summary>
    public int Init_split5(int RetVal)
    {
        Debug.Log($"[LoadGame] Split 5");
        
        // This check runs before RetVal is tested, so it happens even when an earlier split has
        // already failed.
        MsbFile.ComprobarNoKeyEnMisYBas(this.m_pMsb_Bas, this.m_pMsb_Mis, "TRANSFERS_HERMANOS");

        if(RetVal == 0)
        {
           // Unlike the other keys in this split, TRANSFERS_HERMANOS is read from the base section
           // when there is one, and from the mission section only when m_pMsb_Bas is null.
           CMsb pMsb = (this.m_pMsb_Bas != null ? this.m_pMsb_Bas : this.m_pMsb_Mis).FindKey("TRANSFERS_HERMANOS");
           int iBreak = 1;
           if(pMsb != null)
           {
              iBreak = this.Init_TransfersHermanos(pMsb);
           }
           if(pMsb != null && iBreak != 0)
           {
              RetVal = 1;
           }
        }
 
        if(RetVal == 0)
        {
           // Here and in the blocks below, a missing key leaves RetVal at 0. The local status
           // starts at 1 but only counts when the section was found.
           CMsb pMsbEntes = this.m_pMsb_Mis.FindKey("ENTES");
           int Entes_Break = 1;
           if(pMsbEntes != null)
           {
              Entes_Break = this.Init_Entes(pMsbEntes);
           }
           if(pMsbEntes != null && Entes_Break != 0)
           {
              RetVal = 1;
           }
        }
 
        if(RetVal == 0){
           CMsb pMsbIntendencia = this.m_pMsb_Mis.FindKey("INTENDENCIA");
           int Break = 1;
           if(pMsbIntendencia != null)
           {
              Break = this.Init_Intendencia(pMsbIntendencia);
           }
           if(pMsbIntendencia != null && Break != 0)
           {
              RetVal = 1;
           }
        }
 
        if(RetVal == 0)
        {
           CMsb pMsbZonasPerdidasAlemanes = this.m_pMsb_Mis.FindKey("ZONAS_PERDIDAS_ALEMANES");
           int Index = 1;
           if(pMsbZonasPerdidasAlemanes != null)
           {
              Index = this.Init_ZonasPerdidasAlemanes(pMsbZonasPerdidasAlemanes);
           }
           if(pMsbZonasPerdidasAlemanes != null && Index != 0)
           {
              RetVal = 1;
           }
        }
 
        if(RetVal == 0){
           CMsb pMsbAmbiente = this.m_pMsb_Mis.FindKey("SONIDOSAMBIENTE");
           int Index = 1;
           if(pMsbAmbiente != null)
           {
              Index = this.Init_SonidosAmbiente(pMsbAmbiente);
           }
           if(pMsbAmbiente != null && Index != 0)
           {
              RetVal = 1;
           }
        }
 
        return RetVal;
    }
    
    /// <summary>
    /// Stage 6 builds the facade list from FACHADAS, taken from the base section when present and
    /// otherwise from the mission section. It then resets the two visit counters.
    /// </summary>
    public int Init_split6(int RetVal)
    {
      Debug.Log($"[LoadGame] Split 6");
       
      if(RetVal == 0)
      {
         CMsb pMsbFachadas = (this.m_pMsb_Bas != null ? this.m_pMsb_Bas : this.m_pMsb_Mis);
         
         MsbFile.ComprobarNoKeyEnMisYBas(this.m_pMsb_Bas, this.m_pMsb_Mis, "FACHADAS");
         
         CMsb pFachadas = pMsbFachadas.FindKey("FACHADAS");
         if(pFachadas != null)
         {
            // If the facade list fails to initialize, the facades are not loaded and RetVal stays
            // 0.
            if(this.m_ListaFachadas.Init() == 0)
            {
               RetVal = this.Init_Fachadas(pFachadas);
            }
         }
 
         if(RetVal == 0)
         {
            // Both visit counters go back to 1, the value BorraVars also gives them, once the
            // facades loaded without error.
            this.m_uNumeroVisitaFachada = 1;
            this.m_uNumeroVisitaBichos = 1;
         }
      }
      return RetVal;
    }
    
    /// <summary>
    /// Stage 7 creates the invasion map only when MAPA_INVASION is in the mission section.
    /// Otherwise m_pMapaInvasion is not touched and RetVal is returned unchanged.
    /// </summary>
    public int Init_split7(int RetVal)
    {
        Debug.Log($"[LoadGame] Split 7");
        
        if(RetVal == 0)
        {
           if ( this.m_pMsb_Mis.FindKey("MAPA_INVASION") != null)
           {
              this.m_pMapaInvasion = new MI_CMapa();
              RetVal = this.m_pMapaInvasion.Init(this.m_pMsb_Mis.FindKey("MAPA_INVASION"));
           }
        }
        return RetVal;
    }
    
    public int Init_split8(int RetVal)
    {
      Debug.Log($"[LoadGame] Split 8");
      
      // The position bank is created even when RetVal is already nonzero. Its Init receives the
      // BANCOPOSICIONES section, which may be null.
      this.m_pBancoPosiciones = new CBancoPosiciones();
      if(RetVal == 0)
      {
         RetVal = this.m_pBancoPosiciones.Init(this.m_pMsb_Mis.FindKey("BANCOPOSICIONES"));
      }
      
      // The invasion map only exists when its key was present in Init_split7, hence the null check
      // before this second pass over the same MAPA_INVASION section.
      if(RetVal == 0 && this.GetMapaInvasion() != null)
      {
         RetVal = this.GetMapaInvasion().InitPostBichos(this.m_pMsb_Mis.FindKey("MAPA_INVASION"));
      }
      
      // The allied pointer table and the progress entry set to 100 run whatever RetVal holds.
      IdAliado.InicializaTablaPunterosAliados();
      
      Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CM, CBarraProgreso.InternalEnum.CM_INTENDENCIA, 100);
        
      return RetVal;
    }
    
    public int Init_split9(int RetVal)
    {
 
       Debug.Log($"[LoadGame] Split 9");
 
       // Stage 9 builds new instances of these five objects on every load. Their Init results are
       // not checked, so they cannot change RetVal.
       if(RetVal == 0)
       {
          this.m_pChivato = new CChivato();//ponemos una nueva instancia siempre (está sin inicializar)
          this.m_pChivato.Init();//hacemos el init siempre x si cambiamos de nivel (ej: de LaPresa a Carcel o viceversa) (y como viene de una carpeta separada de datos, necesario hacer init siempre) 
          this.m_pTrazaLaser = new CTrazaLaser();
          this.m_pTrazaLaser.Init();//hacemos el init siempre x si cambiamos de nivel (ej: de LaPresa a Carcel o viceversa) (y como viene de una carpeta separada de datos, necesario hacer init siempre) 
          this.m_pGestorTrazasLaser = new CGestorTrazasLaser();
          this.m_pGestorTrazasLaser.Init();//hacemos el init siempre x si cambiamos de nivel (ej: de LaPresa a Carcel o viceversa) (y como viene de una carpeta separada de datos, necesario hacer init siempre) 
          this.m_pTestigoVistas = new CTestigo();
          this.m_pTestigoVistas.Init();//hacemos el init siempre x si cambiamos de nivel (ej: de LaPresa a Carcel o viceversa) (y como viene de una carpeta separada de datos, necesario hacer init siempre) 
          this.m_pGestorInfoUtilPlayer = new CGestorInfoUtilPlayer();
          this.m_pGestorInfoUtilPlayer.Init();
       }
       if(RetVal == 0)
       {
          this.m_pGestorReaccionAlemanes = new CGestorReaccionAlemanes();
          // The German reaction manager is the first object in this split whose Init result
          // decides RetVal.
          RetVal = this.m_pGestorReaccionAlemanes.Init();
       }
 
       if(RetVal == 0)
       {
          this.m_pGestorGruposScript = new CGestorGruposScript();
 
          CMsb pMsb = null;
          CInfoCMsb pInfoCMsb = null;
          // GRUPOS_SCRIPT is taken from the mission section or through FILE_GRUPOS_SCRIPT under
          // m_pszDirectorio. pMsb can come back null and is still passed to Init.
          bool bMsb = MsbFile.GetCMsb_o_CargaMsbFile(this.m_pMsb_Mis, "GRUPOS_SCRIPT", "FILE_GRUPOS_SCRIPT", this.m_pszDirectorio, ref pMsb, ref pInfoCMsb);
          RetVal = this.m_pGestorGruposScript.Init(pMsb);
          if(bMsb)
          {
             // When bMsb is true, the info it filled in is unloaded right after Init, so the
             // manager has to take what it needs from pMsb during Init.
             Globals.g_pGestorCMsb.UnLoadMsb(pInfoCMsb);
          }
       }
 
      return RetVal;
    }
    
    /// <summary>
    /// Stage 10 finishes the script groups and then loads particles, explosion detectors, FAROLAS,
    /// CHUMINADAS, HUELLAS, two mission flags, sound radii, auto transfers, per-scenario door
    /// lists, trails, alarm zones, the grenade launcher and the destruction managers.
    /// </summary>
    public int Init_split10(int RetVal)
    {
       Debug.Log($"[LoadGame] Split 10");
       
       if(RetVal == 0)
       {
          if(RetVal == 0)
          {
             // m_pGestorGruposScript comes from Init_split9, so that split must have run first.
             // This call's outcome does not affect RetVal.
             this.m_pGestorGruposScript.PostCargaBichos();
          }
       }
       
       if(RetVal == 0)
       {
          // The particle manager is created even without a PARTICULAS section; only its Init is
          // skipped then. That Init's result is not checked.
          this.m_pGestorParticulasIndependientes = new CGestorParticulasIndependientes();
          CMsb pMsbParticulasIndependientes = this.m_pMsb_Mis.FindKey("PARTICULAS");
          if (pMsbParticulasIndependientes != null)
          {
             this.m_pGestorParticulasIndependientes.Init(pMsbParticulasIndependientes);
          }
       }
 
       if(RetVal == 0)
       {
          // These sections are looked up with FindKey and passed on even when missing, so each
          // Init receives null in that case.
          RetVal = this.Init_DetectoresExplosion(this.m_pMsb_Mis.FindKey("DETECTORES_EXPLOSION"));
       }
       
       if(RetVal == 0)
       {
          RetVal = this.Init_Farolas(MsbFile.GetCMsbApropiado(this.m_pMsb_Mis, this.m_pMsb_Bas, "FAROLAS"));
       }
 
       if(RetVal == 0){
          RetVal = this.Init_Chuminadas(this.m_pMsb_Mis.FindKey("CHUMINADAS"));
       }
       
       if(RetVal == 0)
       {
          RetVal = this.Init_Huellas(this.m_pMsb_Mis.FindKey("HUELLAS"));
       }
       
       if(RetVal == 0)
       {
          CMsb pMsb = this.m_pMsb_Mis.FindKey("PINTAR_ALIAS_PIES_BICHOS_EN_ORILLA");
          if(pMsb != null)
          {
             this.m_bPintarAliasPiesBichosEnOrilla = pMsb.GetBool();
          }
          else //Valor por defecto
          {
             // A missing key gives true, and the same default applies to INFILTRACION below.
             this.m_bPintarAliasPiesBichosEnOrilla = true;
          }
       }
 
       if(RetVal == 0)
       {
          CMsb pMsbAuxi = this.m_pMsb_Mis.FindKey("INFILTRACION");
          if(pMsbAuxi != null)
          {
             this.m_bEsMisionInfiltracion = pMsbAuxi.GetBool();
          }
          else //Valor por defecto
          {
             this.m_bEsMisionInfiltracion = true;
          }
       }
 
       if(RetVal == 0)
       {
          // Actualiza el número de pulsaciones que es necesario realizar para mantener un punto en la
          // escala de ruido de los enemigos. Antes de esto el número de pulsaciones era 3 para todos
          // los niveles, ahora podemos definir un intervalo de pulsaciones para cada nivel.
          int iNumSonidos = Globals.g_pParametrosGlobales.GetNumInfoRadioSonidoLogico();
          for(int i = 0; i < iNumSonidos; i++)
          {
             // Each entry of the global table sets one logical-sound radius, keyed by its Fli, on
             // the manager from Init_split4. Null entries are skipped.
             CParametrosGlobales.TInfoRadioSonidoLogico pInfoRadioSonido = Globals.g_pParametrosGlobales.GetInfoRadioSonidoLogico(i);
             if(pInfoRadioSonido != null)
             {
                this.m_pSonidosLogicos.SetRadioSonidoLogico(pInfoRadioSonido.Fli, pInfoRadioSonido.iRadio);
             }
          }
       }
 
       if(RetVal == 0)
       {
          RetVal = this.m_AutoTransfers.Init(MsbFile.GetCMsbApropiado(this.m_pMsb_Mis, this.m_pMsb_Bas, "AUTOTRANSFERS"));
       }
 
       if (RetVal == 0)
       {
          RetVal = 1;
          // There is one door list per visual scenario. With 4 scenarios this allocates 4 lists,
          // then initializes them in order and stops at the first Init that returns nonzero.
          this.m_uNumListasDePuertasSector = (uint)this.m_pGestorEscenarios.GetNumEscenariosMundoVisual();
          this.m_paListasDePuertasSector = new CLinkedListPtr<CBicho>[this.m_uNumListasDePuertasSector];
          if (this.m_paListasDePuertasSector != null)
          {
             RetVal = 0;
             for (uint i = 0; i < this.m_uNumListasDePuertasSector; i++)
             {
                if (RetVal == 0)
                {
                   this.m_paListasDePuertasSector[i] = new CLinkedListPtr<CBicho>();
                   RetVal = (this.m_paListasDePuertasSector[i] != null) ? (0) : (1);
                }
                else
                {
                   this.m_paListasDePuertasSector[i] = null;
                }
             }
             for (uint i = 0; RetVal == 0 && i < m_uNumListasDePuertasSector; i++)
             {
                RetVal = this.m_paListasDePuertasSector[i].Init();
             }
          }
       }
 
       if (RetVal == 0)
       {
          // m_pGestorRastros is not created in this file's splits, so it must already exist when
          // loading reaches this point.
          RetVal = this.m_pGestorRastros.Init();
       }
 
       if (RetVal == 0)
       {
          this.m_pZonasAlarma = new CZonasAlarma();
          if (this.m_pZonasAlarma != null)
          {
             RetVal = this.m_pZonasAlarma.Init();
          }
          else
          {
             RetVal = 1;
          }
       }
 
       if (RetVal == 0)
       {
          this.m_pLanzadorGranadas = new CLanzadorGranadas();
          if (this.m_pLanzadorGranadas != null)
          {
             RetVal = this.m_pLanzadorGranadas.Init();
          }
          else
          {
             RetVal = 1;
          }
       }
 
       if (RetVal == 0)
       {
          // Each destruction manager is created only when its section exists, so the field can
          // stay null. ActivaDestrozoLogico, ActivaDestrozoGrafico and ActivaScriptEventos check
          // for that.
          CMsb pMsbDestrozosLogicos = this.m_pMsb_Mis.FindKey("DESTROZOS_LOGICOS");
          if (pMsbDestrozosLogicos != null)
          {
             this.m_pGestorDestrozosLogicos = new CGestorDestrozosLogicos();
             if (this.m_pGestorDestrozosLogicos != null)
             {
                RetVal = this.m_pGestorDestrozosLogicos.Init(pMsbDestrozosLogicos);
             }
             else
             {
                RetVal = 1;
             }
          }
       }
 
       if (RetVal == 0)
       {
          CMsb pMsbDestrozosGraficos = this.m_pMsb_Mis.FindKey("DESTROZOS_GRAFICOS");
          if (pMsbDestrozosGraficos != null)
          {
             this.m_pGestorDestrozosGraficos = new CGestorDestrozosGraficos();
             if (m_pGestorDestrozosGraficos != null)
             {
                RetVal = this.m_pGestorDestrozosGraficos.Init(pMsbDestrozosGraficos);
             }
             else
             {
                RetVal = 1;
             }
          }
       }
 
       if (RetVal == 0)
       {
          CMsb pMsbParedesRotas = this.m_pMsb_Mis.FindKey("LINEAS_PAREDES_ROMPIBLES");
          if (pMsbParedesRotas != null)
          {
             this.m_pGestorParedesRotas = new CGestorParedesRotas();
             // Without LINEAS_PAREDES_ROMPIBLES or SCRIPTS_EVENTOS_DESTRUCCION the matching
             // manager is not created and RetVal is left unchanged.
             RetVal = this.m_pGestorParedesRotas.Init(pMsbParedesRotas);
          }
       }
 
       if (RetVal == 0)
       {
          CMsb pMsbScriptEventosDestruccion = this.m_pMsb_Mis.FindKey("SCRIPTS_EVENTOS_DESTRUCCION");
          if (pMsbScriptEventosDestruccion != null)
          {
             this.m_pGestorScriptsEventos = new CGestorScriptsEventos();
             RetVal = this.m_pGestorScriptsEventos.Init(pMsbScriptEventosDestruccion);
          }
       }
        return RetVal;
    }
    
    /// <summary>
    /// The last stage applies the FUERA_DE_JUEGO entries and builds the view and hearing
    /// precalculations and the visible-scenario array. It then either marks the world ready and
    /// runs PostInit, or releases it with LiberaVars. The value returned comes from IsOk, not from
    /// RetVal.
    /// </summary>
    public int Init_split11(int RetVal)
    {
        
       Debug.Log($"[LoadGame] Split 11");
       
       if(RetVal == 0)
       {
          CMsb pMsbFuera = this.m_pMsb_Mis.FindKey("FUERA_DE_JUEGO");
          if(pMsbFuera != null)
          {
             // Each indexed entry names a scenario with ESC. It may also carry a ZONA_SECTORES
             // zone name and a FACHADAS list of facade IDs, and the two parts are handled
             // independently.
             uint iMaxNumSives = (uint)pMsbFuera.GetNumIndexed();
             for (uint i = 0; i < iMaxNumSives; i++)
             {
                CMsb pMsbSive = pMsbFuera.GetByIndex((int)i);
                Debug.Assert(pMsbSive != null);
                string pszSCN = pMsbSive.FindKeyedStr("ESC", "");
                CMsb pMsbZonaSectoresAux = pMsbSive.FindKey("ZONA_SECTORES");
                if(pMsbZonaSectoresAux != null)
                {
                   // A missing ESC gives an empty name. The zone part needs both the map and the
                   // sector changer, or it is skipped.
                   CMapa pMapa = this.GetMapaSectoresByName(pszSCN);
                   CCambiaSectores pCambiaSectores = this.GetCambiaSectores();
                   if(pMapa != null && pCambiaSectores != null)
                   {
                      int IndiceZona = pMapa.GetIndiceZona(pMsbZonaSectoresAux.GetStr());
                      // -1 means the map has no zone of that name, so its sectors are left
                      // untouched.
                      if(IndiceZona != -1)
                      {
                         uint iNumSectores = pMapa.GetNumSectores();
                         for (uint j = 0; j < iNumSectores; j++)
                         {
                            TSector pSector = pMapa.GetSector(j);
                            if(pSector.GetEstaEnZona((uint)IndiceZona))
                            {
                               // Every sector in the zone gets the 131072u flag through
                               // ActivaFlags. The loop below applies the same flag to the map's
                               // overlapping sectors.
                               pCambiaSectores.ActivaFlags(pSector, 131072u);
                            }
                         }
                         iNumSectores = pMapa.GetNumSuperpuestos();
                         for (uint j = 0; j < iNumSectores; j++)
                         {
                            TSector pSector = pMapa.GetSectorSuperpuesto(j);
                            Debug.Assert(pSector != null);
                            if(pSector.GetEstaEnZona((uint)IndiceZona))
                            {
                               pCambiaSectores.ActivaFlags(pSector, 131072u);
                            }
                         }
                      }
                   }
                }
                CMsb pMsbFachadas4Deactt = pMsbSive.FindKey("FACHADAS");
                if(pMsbFachadas4Deactt != null)
                {
                   uint iMaxFachadas = (uint)pMsbFachadas4Deactt.GetNumIndexed();
                   for (uint j = 0; j < iMaxFachadas; j++)
                   {
                      CFachada pFachada = this.FindFachadaPorIdNoConst((uint)pMsbFachadas4Deactt.GetByIndex((int)j).GetInt());
                      if(pFachada != null)
                      {
                         // Listed facades that are found are made non-passable; IDs with no facade
                         // are ignored.
                         pFachada.SetTransitable(false);
                      }
                   }
                }
             }
          }
       }
 
       if(RetVal == 0)
       {
          this.m_pPreCalcVistas = new CPreCalcVistas();
          // The precalculation is sized by the scenario count, and only an Init result of exactly
          // 1 counts as failure. The hearing one below follows the same rule.
          if(this.m_pPreCalcVistas == null || this.m_pPreCalcVistas.Init((uint)this.GetGestorEscenarios().GetCantEscenarios()) == 1)
          {
             RetVal = 1;
          }
       }
       
       if(RetVal == 0)
       {
          this.m_pPreCalcOido = new CPreCalcOido();
          if((this.m_pPreCalcOido == null) || this.m_pPreCalcOido.Init((uint) this.GetGestorEscenarios().GetCantEscenarios()) == 1)
          {
             RetVal = 1;
          }
       }
 
       if(RetVal == 0){
          // One visibility flag per scenario, all false when created.
          this.m_pabEscenariosVisibles = new bool[this.GetGestorEscenarios().GetCantEscenarios()];
          //Son los últimos inits del mundo, que no tienen sucesores ( XD )
          this.m_bOk = true;
          this.PostInit();
       }else{
          // Any failure in the splits that reaches here releases what was built so far.
          this.LiberaVars();
       }
       
       if(!this.IsOk()) {
          return 1;
       }
       return 0;
    }

    /**
    Inicializa todos los bichos en un bloque 
    @param MSB con la lista de bichos
    @param Bicho padre
    @start desde donde empezar a inicializar
    @count cantidad de bichos a inicializar
    @return estado
    */
    public int Init_Bichos(CMsb pMsbListaBichos, CBicho _padre, int aStart, int aNumToInit) {
        // Initializes aNumToInit creatures starting at index aStart. It does not stop on a nonzero
        // status; iRet ends as the status of the last creature, or 0 when aNumToInit is 0 or less.
        int iRet = 0;
        for(int lBucle = 0; lBucle < aNumToInit; lBucle++) {
            iRet = this.Init_Bichos(pMsbListaBichos, _padre, aStart + lBucle);
        }
      
        return iRet;
    }

    /**
     Inicializa todos los bichos de la lista
     @param MSB con la lista de bichos
     @param Bicho padre
     @return estado
     */
     public int Init_Bichos(CMsb pMsbListaBichos, CBicho _padre) {
         int RetVal = 0;
         // Stops at the first nonzero status. Progress runs from 0 toward 50: with 10 creatures,
         // index 3 sets (3 * 50) / 10 = 15. An empty list skips the loop, so there is no division
         // by zero.
         for(int Index = pMsbListaBichos.GetNumIndexed(), lBucle = 0; lBucle < Index && RetVal == 0; lBucle++) {
            RetVal = this.Init_Bichos(pMsbListaBichos, _padre, lBucle);
            Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CM, CBarraProgreso.InternalEnum.CM_BICHOS, ((lBucle * 50) / Index));
         }
      
         return RetVal;
      }

	//Esta es la que realmente inicializa, lo demás es envoltorios
	public int Init_Bichos(CMsb pMsbListaBichos, CBicho _padre, int i) {
		// 0 is returned both when the creature is added and when it is skipped by difficulty or
		// dropped for a repeated token. Any other value comes from a failed step.
		int RetVal = 0;

		// ---- Config de DIFICULTAD de BICHO
		if(!this.Init_HayQueIgnorarBichoPorDificultad(pMsbListaBichos.GetByIndex(i)))
		{
			CBicho pBicho = new CBicho();
		
			if(RetVal == 0)
			{
				var itemMSB = pMsbListaBichos.GetByIndex(i);
				if(itemMSB == null)
				{
					RetVal = 1;
				}
				else
				{
					RetVal = pBicho.Init(itemMSB, _padre);
				}
			}
			
			if(RetVal == 0){
				//Comprobamos si ya existe el token
				if(this.GetBichoPorToken(pBicho.GetToken(), false) == null) {
					// The creature enters the world before its lists are set up and before it is
					// placed with its parent.
					this.MeteBichoEnMundo(pBicho);
				
					if(RetVal == 0)
					{
						var itemMSB = pMsbListaBichos.GetByIndex(i);
						if(itemMSB == null)
						{
							RetVal = 1;
						}
						else
						{
							RetVal = Init_Bicho_Listas(itemMSB, pBicho);
						}
					}

					// With a parent, the creature goes through Preentrada when the parent has
					// GetHabitaculo. Otherwise it goes into the parent's GetContenedor: via the
					// inventory when it has grid info, directly otherwise. A parent with neither
					// makes the entry return 1.
					if(_padre != null) {
						if(_padre.GetHabitaculo() !=  null)
						{
							pBicho.GetUsaHab().Preentrada(_padre);
						}
						else if(_padre.GetContenedor() != null)
						{
							if(pBicho.GetInfoBichoEnCuadricula() != null){
								_padre.InsertaEnInventario(pBicho, false, -1, -1);
							}
							else{
								_padre.GetContenedor().InsertaBicho(pBicho);
							}
						}
						else
						{
							RetVal = 1;
						}
					}
				}else
				{
					var pBichoBorrado = pBicho;
					pBicho = null;
					pBichoBorrado.End();

				}
			}
			
			// Any nonzero status ends the creature built for this entry.
			if(RetVal != 0){
				var pBichoBorrado = pBicho;
				pBicho = null;
				pBichoBorrado.End();
			}
		}
      
		return RetVal;
	}
    
    /// <summary>
    /// Builds a CTransfersHermanos from the section and reports 1 when IsOk is false afterwards.
    /// The return value of its Init is not used.
    /// </summary>
    public int Init_TransfersHermanos(CMsb _pData) {
        CTransfersHermanos pTransfersHermanos = new CTransfersHermanos();
        
        pTransfersHermanos.Init(_pData);
        
        if(!pTransfersHermanos.IsOk()
        )
            return 1;
        return 0;
    }
    
    /// <summary>
    /// Puts fields into their empty state: references become null, the exit-point count and next ID
    /// become 0, and the near and far view colors get fixed defaults. No End is called on any
    /// manager here; that is done by LiberaVars.
    /// </summary>
    public void BorraVars() {
        this.m_iNextChumiID = 0;         // Para el Init3
        this.m_uCantExitPoints = 0;
        this.m_paExitPoints = null;
        this.m_AngQuesitosBichosInteresantesCercanos = TAngulo.c_ZeroAng;
        this.m_pMundoSectores = null;
        this.m_pCreadorTramosPared = null;
        this.m_pMundoRailes = null;
        this.m_acDirectorioMision = "";
        this.m_pGestorEscenarios = null;
        this.m_pGestorDatosAnimacion = null;
        this.m_pIntendencia = null;
        this.m_pZonasPerdidasAlemanes = null;
        this.m_pSavBichos = null;
        this.m_pSavEntes = null;
        this.m_pCreadorNombresAutomatico = null;
        this.m_pChivato = null;
        this.m_pTrazaLaser = null;
        this.m_pGestorTrazasLaser = null;
        this.m_pGestorInfoUtilPlayer = null;
        this.m_pTestigoVistas = null;
        this.m_pDetectorColisiones = null;
        this.m_pGestorSonidosAmbiente = null;
        this.m_pSonidosLogicos = null;
        this.m_pGestorReaccionAlemanes = null;
        this.m_pGestorGruposScript = null;
        this.m_pGestorParticulasIndependientes = null;
        this.m_pBancoPosiciones = null;
        this.m_pMapaInvasion = null;
        this.m_pModifDatPostInit = null;
        this.m_pGestorBichosPorEsc = null;
        this.m_pabEscenariosVisibles = null;
        // These near and far defaults remain when the mission section has no matching color key in
        // Init_split4. The focus-range colors get theirs in Init_split4 instead.
        this.m_uiColorVistaAlemanCerca = GlobalMembers.GE_MakeColor(16, 56, 24);
        this.m_uiColorVistaAlemanLejos = GlobalMembers.GE_MakeColor(16, 32, 8);
        this.m_uiColorVistaAliadoCerca = GlobalMembers.GE_MakeColor(80, 48, 08);
        this.m_uiColorVistaAliadoLejos = GlobalMembers.GE_MakeColor(56, 40, 24);

        this.m_bEnCombate = false;

        this.m_uNumeroVisitaFachada = 1;          // Numero del último recorrido realizado en el mundo
        this.m_uNumeroVisitaBichos = 1;           // Numero del último recorrido realizado en el mundo
        this.m_DatosLuzAmbiente.BorraVars();
        this.m_uNumListasDePuertasSector = 0;
        this.m_paListasDePuertasSector = null;
        this.m_pZonasAlarma = null;
        this.m_pLanzadorGranadas = null;
        this.m_pSonidosFisicos = null;
        this.m_pGestorEscalas = null;
        this.m_pGestorAccesosEscalas = null;
        this.m_pGestorTransfers = null;
        this.m_pCambiaSectores = null;
        this.m_pGestorRastros = null;
        this.m_pGestorDestrozosLogicos = null;
        this.m_pGestorDestrozosGraficos = null;
        this.m_pGestorParedesRotas = null;
        this.m_pGestorScriptsEventos = null;
        this.m_pGestorCarceles = null;
        this.m_pGestorPuntosHuidaDisimulo = null;
        this.m_pGestorPuntosHuidaDentroDelMapa = null;

        //PreCalculos
        this.m_pPreCalcVistas = null;
        this.m_pPreCalcOido = null;
    }
    
    /// <summary>
    /// Tears down a loaded world. It empties the particle, bullet, effect and area lists and
    /// destroys creatures, entities, explosions, cables, facades and the other world objects. It
    /// then calls End on each manager that has one before dropping it, and it is what Init_split11
    /// runs when loading fails.
    /// </summary>
    public void LiberaVars() {

        this.m_pCreadorTramosPared = null;

        this.m_Particulas.Init();
        this.m_Balas.Init();
        this.m_Efectos.Init();

        this.DestruyeTodosBichos();

        this.DestruyeTodosEntes();
        this.DestruyeTodasExplosiones();
        this.DestruyeTodosCables();
        this.DestruyeTodasFachadas();

        this.DestruyeTodasParedesGolpeables();
        this.DestruyeTodosDummys();
        this.DestruyeDetectoresExplosion();
        this.DestruyeFarolas();
        this.DestruyeFocos();
        this.DestruyeZonasPuerta();
        this.DestruyeChuminadas();

        this.m_pMundoSectores = null;
        this.m_pMundoRailes = null;
        this.m_paExitPoints = null;
        this.m_pDetectorColisiones = null;
        this.m_pGestorEscenarios = null;
        this.m_pIntendencia = null;
        this.m_pGestorBichosPorEsc = null;
        this.m_pZonasPerdidasAlemanes = null;
        this.m_pGestorDatosAnimacion = null;
        this.m_pGestorSonidosAmbiente = null;
        this.m_pGestorGruposScript = null;
        this.m_pGestorParticulasIndependientes = null;
        this.m_pGestorReaccionAlemanes = null;
        this.m_pSonidosLogicos = null;
        this.m_pCreadorNombresAutomatico = null;
        this.m_ListaAreas.Init();
        this.m_pGestorRastros.End();
        this.m_pChivato = null;
        this.m_pTrazaLaser = null;
        this.m_pGestorTrazasLaser = null;
        this.m_pGestorInfoUtilPlayer = null;
        this.m_pTestigoVistas = null;
        this.m_pBancoPosiciones = null;
        this.m_pMapaInvasion = null;

        for(uint i = 0; i < m_uNumListasDePuertasSector; i++) {
            m_paListasDePuertasSector = null;
        }

        m_paListasDePuertasSector = null;
        params_ch.Done();
        vista_comp.Done();

        if(m_pZonasAlarma != null) {
            m_pZonasAlarma.End();
            m_pZonasAlarma = null;
        }

        if(m_pLanzadorGranadas != null) {
            m_pLanzadorGranadas.End();
            m_pLanzadorGranadas = null;
        }

        if(m_ListaChusmas != null) {
            m_ListaChusmas.Vacia();
            m_ListaChusmas = null;
        }

        if(m_pSonidosFisicos != null) {
            m_pSonidosFisicos.End();
        }

        m_pSonidosFisicos = null;

        if(m_pGestorEscalas != null) {
            m_pGestorEscalas.End();
        }

        m_pGestorEscalas = null;

        if(m_pGestorAccesosEscalas != null) {
            m_pGestorAccesosEscalas.End();
        }

        m_pGestorAccesosEscalas = null;

        if(m_pGestorTransfers != null) {
            m_pGestorTransfers.End();
        }

        m_pGestorTransfers = null;

        if(m_pCambiaSectores != null) {
            m_pCambiaSectores.End();
        }

        m_pCambiaSectores = null;

        if(m_pGestorRastros != null) {
            m_pGestorRastros = null;
        }

        m_pGestorRastros = null;

        if(m_pModifDatPostInit != null) {
            m_pModifDatPostInit.End();
        }

        m_pModifDatPostInit = null;

        if(m_pGestorDestrozosLogicos != null) {
            m_pGestorDestrozosLogicos.End();
        }

        m_pGestorDestrozosLogicos = null;

        if(m_pGestorDestrozosGraficos != null) {
            m_pGestorDestrozosGraficos.End();
        }

        m_pGestorDestrozosGraficos = null;

        if(m_pGestorCarceles != null) {
            m_pGestorCarceles.End();
        }

        m_pGestorCarceles = null;

        if(m_pGestorParedesRotas != null) {
            m_pGestorParedesRotas.End();
        }

        m_pGestorParedesRotas = null;

        if(m_pGestorScriptsEventos != null) {
            m_pGestorScriptsEventos.End();
        }

        m_pGestorScriptsEventos = null;

        if(m_pGestorPuntosHuidaDisimulo != null) {
            m_pGestorPuntosHuidaDisimulo.End();
        }

        m_pGestorPuntosHuidaDisimulo = null;

        if(m_pGestorPuntosHuidaDentroDelMapa != null) {
            m_pGestorPuntosHuidaDentroDelMapa.End();
        }

        m_pGestorPuntosHuidaDentroDelMapa = null;

        this.DestruyeZonasPeligrosas();
        this.m_LineasColision.Reset();
        this.m_pabEscenariosVisibles = null;
        if(this.m_pPreCalcVistas != null) {
            this.m_pPreCalcVistas.End();
        }

        this.m_pPreCalcVistas = null;

        if(this.m_pPreCalcOido != null) {
            this.m_pPreCalcOido.End();
        }

        this.m_pPreCalcOido = null;

        // Liberamos la memoria externa de la tabla de Ocultacion
        // Asi evitamos coger "memoria prestada" de la tabla idres de Ocultacion
        CHashBicho.GestorMemoriaExterno_End();
        // Both hash tables release their external memory at the very end, after every creature and
        // manager above is gone.
        CHashBichoVisibles.GestorMemoriaExterno_End();
        
    }

    /**
    Busca el iD de una destruccion
    @param Escenario ID del escenario
    @param Destruccion destruccion
    @return ID de la destrucción
    */
    public uint GetIdDestruccionMapa(int iEscenario, string pszDestruccion) {

        // uint.MaxValue is returned when the scenario is not found, and it is also the value the
        // by-name ActivaDestruccionMapa treats as no match.
        uint DevolverIDDestruccion = uint.MaxValue;

        CDescEscenario pEscenarioCargado;

        pEscenarioCargado = this.GetDescEscenario(iEscenario);
        if(pEscenarioCargado != null) {
            DevolverIDDestruccion = pEscenarioCargado.GetIdDestruccionMapa(pszDestruccion);
        }

        return DevolverIDDestruccion;
    }

    /**
    Activa o desactiva una destrucción
    @param iEscenario ID del escenario
    @param uIDDestruccion ID de la destrucción
    @param bActiva Activa o desactiva
    */
    public void ActivaDestruccionMapa(int iEscenario, uint uIDDestruccion, bool bActiva) {
        CDescEscenario pEscenarioCargado;

        // An unknown scenario makes the call do nothing.
        pEscenarioCargado = this.GetDescEscenario(iEscenario);
        if(pEscenarioCargado != null) {
            pEscenarioCargado.ActivaDestruccionMapa(uIDDestruccion, bActiva);
        }
    }

    /**
    Activa o desactiva una destrucción
    @param iEscenario ID del escenario
    @param pszDestruccion Nombre de la destrucción
    @param bActiva Activa o desactiva
    */
    public void ActivaDestruccionMapa(int iEscenario, string pszDestruccion, bool bActiva) {
        CDescEscenario pEscenarioCargado;

        pEscenarioCargado = this.GetDescEscenario(iEscenario);
        if(pEscenarioCargado != null) {
            uint uIDDestruccion = pEscenarioCargado.GetIdDestruccionMapa(pszDestruccion);
            // The name is resolved in the same scenario; uint.MaxValue means no destruction of
            // that name, and nothing is changed.
            if(uIDDestruccion != uint.MaxValue) {
                pEscenarioCargado.ActivaDestruccionMapa(uIDDestruccion, bActiva);
            }
        }
    }

    /**
    Activa un destrozo lógico
    @param uFliDestrozo
    */
    public void ActivaDestrozoLogico(uint uFliDestrozo) {
        // Does nothing when DESTROZOS_LOGICOS was absent at load, since the manager is then never
        // created.
        if(this.m_pGestorDestrozosLogicos != null) {
            this.m_pGestorDestrozosLogicos.ActivaDestrozo(uFliDestrozo);
        }
    }

    /**
    Activa un destrozo gráfico
    @param uFliDestrozo
    */
    public void ActivaDestrozoGrafico(uint uFliDestrozo) {
        // Does nothing when DESTROZOS_GRAFICOS was absent at load.
        if(m_pGestorDestrozosGraficos != null) {
            m_pGestorDestrozosGraficos.ActivaDestrozo(uFliDestrozo);
        }
    }

    /**
    Activa un script de desencadenamiento de eventos
    @param uFliScript
    */
    public void ActivaScriptEventos(uint uFliScript) {
        // Does nothing when SCRIPTS_EVENTOS_DESTRUCCION was absent at load.
        if(m_pGestorScriptsEventos != null) {
            m_pGestorScriptsEventos.ActivaScript(uFliScript);
        }
    }

    /**
    Activa el chivato
    @param pointer al bicho en cuestion, puede ser NULL
    */

    public void ActivaChivato(CBicho pBicho) {
        // The view witness is deactivated first, then pBicho is shown permanently and
        // unconditionally with NORMAL priority.
        if(this.m_pTestigoVistas != null) {
            this.m_pTestigoVistas.DesActiva();
        }

        if(this.m_pGestorInfoUtilPlayer != null) {
            this.m_pGestorInfoUtilPlayer.VerPermanentementeIncondicionalmente(pBicho, CGestorInfoUtilPlayer.TPrioridad.NORMAL);
        }
    }

    /**
    Activa el chivato automático
    @param pointer al bicho en cuestion, puede ser NULL
    */

    public void ActivaChivatoAutomatico(CBicho pBicho) {
        // Same order as ActivaChivato, but through VerPermanentemente with ALTA priority.
        if(this.m_pTestigoVistas != null) {
            this.m_pTestigoVistas.DesActiva();
        }

        if(this.m_pGestorInfoUtilPlayer != null) {
            this.m_pGestorInfoUtilPlayer.VerPermanentemente(pBicho, CGestorInfoUtilPlayer.TPrioridad.ALTA);
        }
    }

    /**
    Desactiva el chivato automático
    */
    public void DesActivaChivato() {
        // Only clears what the player info manager shows. The witness deactivated by the two
        // activate methods is not reactivated here.
        if(this.m_pGestorInfoUtilPlayer != null) {
            this.m_pGestorInfoUtilPlayer.NoVerNinguno();
        }
    }
}
