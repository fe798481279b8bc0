//  CGestorParticulas
public class CGestorParticulas
{
  /// <summary>
  /// Effect type codes kept in TInfoParticula.iTipo. GetTipoSistemaParticulas maps config literals
  /// to them, InitParticula maps them to particle-system classes, and EsConstante splits them
  /// between the two update policies in Run.
  /// </summary>
  public const int GPS_CHAPOTEO_NORMAL = 0;
  public const int GPS_CHAPOTEO_SUAVE = 1;
  public const int GPS_CHAPOTEO_ESTELA = 2;
  public const int GPS_CHAPOTEO_ESTELA_EMBARCACION = 3;
  public const int GPS_CHAPOTEO_DUCHA = 4;
  public const int GPS_CHISPA_NORMAL = 5;
  public const int GPS_CHISPA_SMALL = 6;
  public const int GPS_LLAMA_SOPLETE = 7;
  public const int GPS_BUBBLES_SUPERFICIE = 8;
  public const int GPS_BUBBLES_UNDERWATER = 9;
  public const int GPS_BUBBLES_ARPON = 10;
  public const int GPS_HUMILLO = 11;
  public const int GPS_HUMO_TREN = 12;
  public const int GPS_CHAPOTEO_ESTELA_EMBARCACION_GORDA = 13;

  /// <summary>
  /// Sentinel used only inside GetTipoSistemaParticulas to detect an unmatched literal; it is
  /// always replaced before the method returns.
  /// </summary>
  private const uint GPS_VALOR_INVALIDO = 0xffffffff;
  private bool m_bOk;
  private bool m_bIsFinished;
  private bool m_bVisualDinamicoFondo;
  /// <summary>
  /// Current schedule tick. Run reads it from the hooked animator's frame each time, or adds one
  /// per Run when no animator is hooked.
  /// </summary>
  private int m_iTickActual;
  private uint m_uEscenario;
  private uint m_uParticulas;
  private TVector3 m_Posicion;
  private TAngulo m_Angulo;
  /// <summary>
  /// One slot per effect id, sized by Init. It is null before Init succeeds and after End, and
  /// every method checks for that.
  /// </summary>
  private TInfoParticula[] m_aInfoParticulas;
  private CAnimador m_pAnimadorAQEE;

  public CGestorParticulas()
  {
    m_bOk = false;
  }
  public void Dispose()
  {
    this.End();
  }
  public bool IsOk()
  {
    return m_bOk;
  }
  public bool IsFinished()
  {
    return m_bIsFinished;
  }
  /// <summary>
  /// Returns 0 on success and 1 when the scenario has no description or its GetEmv() is null. On
  /// failure the slot array stays null, so the other methods do nothing. The leading End and
  /// BorraVars let Init be called again on a used instance, but they also drop any hooked animator,
  /// so EnganchaAnimador must be called after Init.
  /// </summary>
  public int Init( uint uEscenario, TVector3 vPos, TAngulo Ang, uint uMaxParticulas, float fRadioVol = -1.0f, float fAlturaVol = -1.0f, bool bVisualDinamicoFondo = false )
  {
    this.End();
    this.BorraVars();

    m_uEscenario = uEscenario;
    m_uParticulas = uMaxParticulas;
    m_Posicion = vPos;
    m_Angulo.CopyFrom( Ang );
    m_bVisualDinamicoFondo = bVisualDinamicoFondo;

    CDescEscenario pEsc = Globals.g_pMundo.GetDescEscenario( (int)m_uEscenario );
    if (pEsc != null && pEsc.GetEmv() != null)
    {
      // Each slot starts unconfigured. SetParticula must be called for an id before Run will
      // create anything for it.
      this.m_aInfoParticulas = Arrays.NewArray<TInfoParticula>( m_uParticulas );
      for( uint uiCont = 0; uiCont < this.m_uParticulas; uiCont++ )
      {
        m_aInfoParticulas[uiCont].bOk = false;
        m_aInfoParticulas[uiCont].pParticula = null;
      }

      m_bOk = true;
    }

    return m_bOk ? 0 : 1;
  }
  public void End()
  {
    if (this.IsOk())
    {
      this.LiberaVars();
      m_bOk = false;
    }
  }

  /// <summary>
  /// Call once per game tick. The flag starts as finished and is cleared if any configured slot is
  /// not finished, so a manager with no configured slots reports finished.
  /// </summary>
  public void Run()
  {
    this.m_bIsFinished = true;

    if( this.m_aInfoParticulas != null )
    {
      if( m_pAnimadorAQEE != null )
        m_iTickActual = (int)m_pAnimadorAQEE.GetFotogramaActual();

      for( uint uiCont = 0; uiCont < this.m_uParticulas; uiCont++ )
      {
        TInfoParticula pInfoParticula = this.m_aInfoParticulas[uiCont];
        if (pInfoParticula.bOk)
        {
          // Constant types (all but CHAPOTEO_NORMAL and CHAPOTEO_SUAVE) are created once the start
          // tick is reached and then kept running. Past iTickEnd, a once-only slot is deactivated
          // and deleted when its system reports finished. A repeating slot is only told to stop
          // emitting, and because its system object stays set it is not created again.
          if (EsConstante((int)uiCont))
          {
            if (m_iTickActual >= pInfoParticula.iTickIni && !pInfoParticula.bDesactivada && pInfoParticula.pParticula == null)
              this.InitParticula((int)uiCont);

            this.RunParticula((int)uiCont);

            if (pInfoParticula.iTickEnd != -1 && m_iTickActual > pInfoParticula.iTickEnd)
              if (pInfoParticula.bOnce)
              {
                this.DesactivaParticula((int)uiCont);
                if (pInfoParticula.bFinished)
                  this.BorraParticula((int)uiCont);
              }
              else
                if (pInfoParticula.pParticula != null)
                  pInfoParticula.pParticula.DesactivarSistema();
          }
          else
          {
            // One-shot types restart at each start. The system is torn down past iTickEnd, or in
            // the five ticks from iTickIni - 4 to iTickIni. For example, with iTickIni 10, ticks 6
            // to 9 end it and leave it off, while at tick 10 it is ended and the next check
            // creates a fresh one.
            if ((pInfoParticula.iTickEnd != -1 && m_iTickActual > pInfoParticula.iTickEnd) ||
                (m_iTickActual <= pInfoParticula.iTickIni && (m_iTickActual + 4) >= pInfoParticula.iTickIni))
              this.EndParticula((int)uiCont);

            // Creation needs the tick inside [iTickIni, iTickEnd] (no upper bound when iTickEnd is
            // -1), no live system, and a slot that is not deactivated.
            if (m_iTickActual >= pInfoParticula.iTickIni && (pInfoParticula.iTickEnd == -1 || m_iTickActual <= pInfoParticula.iTickEnd) &&
                pInfoParticula.pParticula == null && !pInfoParticula.bDesactivada)
              this.InitParticula((int)uiCont);

            this.RunParticula( (int)uiCont );

            // Once a once-only slot's system has finished, BorraParticula sets bOk to false, so
            // later passes skip the slot.
            if (pInfoParticula.bOnce && pInfoParticula.bFinished)
              this.BorraParticula( (int)uiCont );
          }

          if (!pInfoParticula.bFinished)
            m_bIsFinished = false;
        }
      }

      // With no animator the counter advances after the pass. The first Run after Init therefore
      // sees tick 0.
      if (m_pAnimadorAQEE == null)
        m_iTickActual++;
    }
  }

  public void SetPos( TVector3 vPos ) { m_Posicion = vPos; }
  public void SetAngulo( TAngulo Ang ) { m_Angulo.CopyFrom( Ang ); }
  public TVector3 GetPos() { return m_Posicion; }
  public int GetEscenario() { return (int)m_uEscenario; }
  /// <summary>
  /// Only changes the stored scenario index. Systems created afterwards receive the new value;
  /// systems that already exist are not touched.
  /// </summary>
  public void Transfer( uint uEscenario ) { m_uEscenario = uEscenario; }

  /// <summary>
  /// This animator's current frame drives m_iTickActual. Passing null returns the manager to
  /// counting ticks itself.
  /// </summary>
  public void EnganchaAnimador( CAnimador pAnimador ) { m_pAnimadorAQEE = pAnimador; }

  /// <summary>
  /// Configures slot iIDParticula with no range check, so the id must be below the count given to
  /// Init. The slot is left with no live system; Run creates it when the tick reaches iTickIni. An
  /// iTickEnd of -1 means the effect has no end.
  /// </summary>
  public void SetParticula( int iIDParticula, int iTipo, TVector3 vPos, TVector3 vDir, int iTickIni, int iTickEnd = -1 )
  {
    if( this.m_aInfoParticulas != null )
    {
      TInfoParticula pInfoParticula = this.m_aInfoParticulas[iIDParticula];
      pInfoParticula.bOk = true;
      pInfoParticula.bFinished = false;
      pInfoParticula.bDesactivada = false;
      pInfoParticula.bOnce = false;
      pInfoParticula.iTipo = iTipo;
      pInfoParticula.iTickIni = iTickIni;
      pInfoParticula.iTickEnd = iTickEnd;
      pInfoParticula.vPos = vPos;
      pInfoParticula.vDir = vDir;
      pInfoParticula.pParticula = null;
    }
  }

  /// <summary>
  /// Applies only to slots already configured. SetParticula resets the flag to false.
  /// </summary>
  public void ParticulaSetOnce( int iIDParticula, bool bOnce = true )
  {
    if (this.m_aInfoParticulas != null && m_aInfoParticulas[iIDParticula].bOk)
      m_aInfoParticulas[iIDParticula].bOnce = bOnce;
  }
  /// <summary>
  /// Clears the deactivated flag so Run may create the system again, and reactivates a live system.
  /// </summary>
  public void ActivaParticula( int iIDParticula )
  {
    if (this.m_aInfoParticulas != null && m_aInfoParticulas[iIDParticula].bOk)
    {
      TInfoParticula pInfoParticula = this.m_aInfoParticulas[iIDParticula];
      pInfoParticula.bDesactivada = false;

      if (pInfoParticula.pParticula != null)
        pInfoParticula.pParticula.ActivarSistema(false);
    }
  }
  public void ActivaParticulas()
  {
    for( uint uiCont = 0; uiCont < m_uParticulas; uiCont++ )
      this.ActivaParticula((int)uiCont);
  }

  /// <summary>
  /// The flag stops Run from creating a system for this slot until ActivaParticula is called. A
  /// live system is told to stop emitting but stays until it is ended or deleted.
  /// </summary>
  public void DesactivaParticula( int iIDParticula )
  {
    if (this.m_aInfoParticulas != null && m_aInfoParticulas[iIDParticula].bOk)
    {
      TInfoParticula pInfoParticula = this.m_aInfoParticulas[iIDParticula];
      pInfoParticula.bDesactivada = true;

      if (pInfoParticula.pParticula != null)
        pInfoParticula.pParticula.DesactivarSistema();
    }
  }
  public void DesactivaParticulas()
  {
    for( uint uiCont = 0; uiCont < m_uParticulas; uiCont++ )
      this.DesactivaParticula( (int)uiCont );
  }

  /// <summary>
  /// Only stores the value. RunParticula passes vPos and vDir to the live system before each of its
  /// Run calls.
  /// </summary>
  public void UpdatePosParticula( int iIDParticula, TVector3 vPos )
  {
    if (this.m_aInfoParticulas != null)
      this.m_aInfoParticulas[iIDParticula].vPos = vPos;
  }
  public void UpdateDirParticula( int iIDParticula, TVector3 vDir )
  {
    if (this.m_aInfoParticulas != null)
      this.m_aInfoParticulas[iIDParticula].vDir = vDir;
  }

  /// <summary>
  /// Acts only on a live system, handing it the slot and the creature through SetRot. The slot's
  /// stored vDir is left unchanged.
  /// </summary>
  public void UpdateDirParticula( int iIDParticula, CBicho bicho )
  {
    if (this.m_aInfoParticulas != null && bicho != null && m_aInfoParticulas[iIDParticula].pParticula != null)
      m_aInfoParticulas[iIDParticula].pParticula.SetRot(m_aInfoParticulas[iIDParticula], bicho);
  }

  public bool FueDibujadoElUltimoTick() { return true; }

  /// <summary>
  /// Returns null when the id is out of range or no slot array exists. Otherwise it returns the
  /// slot object itself, so writes through it reach Run.
  /// </summary>
  public TInfoParticula GetInfoParticula( uint _uIDParticula )
  {
    TInfoParticula aux = null;
    if( _uIDParticula < m_uParticulas && this.m_aInfoParticulas != null )
      aux = this.m_aInfoParticulas[_uIDParticula];

    return aux;
  }

  /// <summary>
  /// Resets to the state before Init. A slot count of 0 turns every loop over slots into a no-op.
  /// </summary>
  private void BorraVars()
  {
    this.m_bIsFinished = true;
    this.m_uEscenario = 0;
    this.m_uParticulas = 0;
    this.m_iTickActual = 0;
    this.m_aInfoParticulas = null;
    this.m_pAnimadorAQEE = null;
  }

  /// <summary>
  /// Tears down each slot's system before dropping the array. It runs from End only while m_bOk is
  /// set.
  /// </summary>
  private void LiberaVars()
  {
    for( uint uiCont = 0; uiCont < this.m_uParticulas; uiCont++ )
      this.EndParticula( (int)uiCont );

    this.m_aInfoParticulas = null;
  }

  /// <summary>
  /// Does nothing for a slot that already has a system. An unrecognised type creates nothing, and
  /// Run calls this again on later ticks while its conditions hold.
  /// </summary>
  private void InitParticula( int iIDParticula )
  {
    if (this.m_aInfoParticulas != null && m_aInfoParticulas[iIDParticula].pParticula == null)
    {
      switch( this.m_aInfoParticulas[iIDParticula].iTipo )
      {
        case GPS_CHAPOTEO_NORMAL:
        case GPS_CHAPOTEO_SUAVE:
        case GPS_CHAPOTEO_ESTELA:
        case GPS_CHAPOTEO_ESTELA_EMBARCACION:
        case GPS_CHAPOTEO_DUCHA:
        case GPS_CHAPOTEO_ESTELA_EMBARCACION_GORDA:
          this.InitChapoteo(iIDParticula);
          break;
        case GPS_CHISPA_NORMAL:
        case GPS_CHISPA_SMALL:
          this.InitChispa(iIDParticula);
          break;
        case GPS_LLAMA_SOPLETE:
          this.InitLlama(iIDParticula);
          break;
        case GPS_BUBBLES_SUPERFICIE:
        case GPS_BUBBLES_UNDERWATER:
        case GPS_BUBBLES_ARPON:
          this.InitBubbles(iIDParticula);
          break;
        case GPS_HUMILLO:
          this.InitHumillo(iIDParticula);
          break;
        case GPS_HUMO_TREN:
          this.InitHumoTren(iIDParticula);
          break;
      }
    }
  }
  /// <summary>
  /// Stops the system abruptly and ends it, but keeps the slot configured. The slot is marked
  /// finished, so Run can create it again or free a once-only slot.
  /// </summary>
  private void EndParticula( int iIDParticula )
  {
    if( this.m_aInfoParticulas != null && this.m_aInfoParticulas[iIDParticula].bOk)
    {
      TInfoParticula pInfoParticula = this.m_aInfoParticulas[iIDParticula];
      if (pInfoParticula.pParticula != null)
      {
        pInfoParticula.pParticula.ApagarSistemaBruscamente();
        pInfoParticula.pParticula.End();
      }

      pInfoParticula.pParticula = null;
      pInfoParticula.bFinished = true;
    }
  }
  /// <summary>
  /// Performs the same teardown as EndParticula and also unconfigures the slot. With bOk false, Run
  /// skips the slot until SetParticula is called again.
  /// </summary>
  private void BorraParticula( int iIDParticula )
  {
    if (this.m_aInfoParticulas != null && m_aInfoParticulas[iIDParticula].bOk)
    {
      TInfoParticula pInfoParticula = this.m_aInfoParticulas[iIDParticula];
      if (pInfoParticula.pParticula != null)
      {
        pInfoParticula.pParticula.ApagarSistemaBruscamente();
        pInfoParticula.pParticula.End();
      }

      pInfoParticula.pParticula = null;
      pInfoParticula.bFinished = false;
      pInfoParticula.bOk = false;
    }
  }
  /// <summary>
  /// Refreshes bFinished from the system first. A finished system is no longer run, but it is kept
  /// until Run ends or deletes it. Otherwise the latest position and direction are passed in before
  /// the system's Run.
  /// </summary>
  private void RunParticula( int iIDParticula )
  {
    if (m_aInfoParticulas != null && m_aInfoParticulas[iIDParticula].bOk && m_aInfoParticulas[iIDParticula].pParticula != null )
    {
      TInfoParticula pInfoParticula = this.m_aInfoParticulas[iIDParticula];
      pInfoParticula.bFinished = pInfoParticula.pParticula.IsFinished();

      if (!pInfoParticula.bFinished)
      {
        pInfoParticula.pParticula.SetPos(pInfoParticula.vPos);
        pInfoParticula.pParticula.SetDireccion(pInfoParticula.vDir);
        pInfoParticula.pParticula.Run();
      }
    }
  }

  /// <summary>
  /// True for the types Run treats as constant. CHAPOTEO_NORMAL, CHAPOTEO_SUAVE and any unknown
  /// code give false and take the one-shot path.
  /// </summary>
  private bool EsConstante(int iIDParticula)
  {
    bool bRetorno = false;
    
    if (m_aInfoParticulas != null)
    {
      switch (this.m_aInfoParticulas[iIDParticula].iTipo)
      {
        case GPS_CHAPOTEO_ESTELA:
        case GPS_CHAPOTEO_ESTELA_EMBARCACION:
        case GPS_CHAPOTEO_DUCHA:
        case GPS_CHISPA_NORMAL:
        case GPS_CHISPA_SMALL:
        case GPS_LLAMA_SOPLETE:
        case GPS_BUBBLES_SUPERFICIE:
        case GPS_BUBBLES_UNDERWATER:
        case GPS_BUBBLES_ARPON:
        case GPS_HUMILLO:
        case GPS_HUMO_TREN:
        case GPS_CHAPOTEO_ESTELA_EMBARCACION_GORDA:
          bRetorno = true;
          break;
      }
    }
    
    return bRetorno;
  }

  /// <summary>
  /// Chooses the splash kind and the Unity particle system from the slot type. Unknown types fall
  /// back to the normal splash.
  /// </summary>
  private void InitChapoteo( int iIDParticula )
  {
    if (m_aInfoParticulas != null && m_aInfoParticulas[iIDParticula].pParticula == null)
    {
      GameToUnity.ParticleSystem iTipoParticula;
      ChapoteoType iTipoChapoteo;
      TInfoParticula pInfoParticula = this.m_aInfoParticulas[iIDParticula];
      CPSystemChapoteo pPSChapoteo;
      switch( this.m_aInfoParticulas[iIDParticula].iTipo )
      {
        case GPS_CHAPOTEO_NORMAL:
          iTipoChapoteo = ChapoteoType.CHAPOTEO_NORMAL;
          iTipoParticula = GameToUnity.ParticleSystem.SwimingParticles1;
          break;
        case GPS_CHAPOTEO_SUAVE:
          iTipoChapoteo = ChapoteoType.CHAPOTEO_SUAVE;
          iTipoParticula = GameToUnity.ParticleSystem.SwimingParticles2;
          break;
        case GPS_CHAPOTEO_ESTELA:
          iTipoChapoteo = ChapoteoType.CHAPOTEO_ESTELA;
          iTipoParticula = GameToUnity.ParticleSystem.WakeZodiak;
          break;
        case GPS_CHAPOTEO_ESTELA_EMBARCACION:
          iTipoChapoteo = ChapoteoType.CHAPOTEO_ESTELA_EMBARCACION;
          // Finds the vehicle of the controlled creature. When several creatures are selected it
          // uses the first one; otherwise it uses the creature of the active interface.
          CBicho pBichoEnEmbarcación = null;

          if (!Globals.g_pJuego.GetSupraInterfaz().ElSubInterfazActivoEsMultiple())
          {
            if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetBicho() != null)
              pBichoEnEmbarcación = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetBicho().GetBichoHabitaculoEnElQueEsta();
          }
          else
            pBichoEnEmbarcación = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple().GetListaBichosSeleccionados().GetPrimero().GetBichoHabitaculoEnElQueEsta();

          // The speedboat wake is the default. It is kept when no vehicle is found or the vehicle
          // is neither ZODIAC nor TANQUE_ANFIBIO.
          iTipoParticula = GameToUnity.ParticleSystem.WakeSpeedboat;

          if (pBichoEnEmbarcación != null &&
              pBichoEnEmbarcación.GetHabitaculo() != null)
          {
            switch (pBichoEnEmbarcación.GetHabitaculo().GetTipo())
            {
              case CHabitaculo.TType.ZODIAC:
                iTipoParticula = GameToUnity.ParticleSystem.WakeZodiak;
                break;
              case CHabitaculo.TType.TANQUE_ANFIBIO:
                iTipoParticula = GameToUnity.ParticleSystem.WakeAnfibia;
                break;
            }
          }
          break;
        case GPS_CHAPOTEO_ESTELA_EMBARCACION_GORDA:
          iTipoChapoteo = ChapoteoType.CHAPOTEO_ESTELA_EMBARCACION_GORDA;
          iTipoParticula = GameToUnity.ParticleSystem.WakeAnfibia;
          break;
        case GPS_CHAPOTEO_DUCHA:
          iTipoChapoteo = ChapoteoType.CHAPOTEO_DUCHA;
          int iEscenario = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario();
          // Mission code "PA" in scenario 0 of the selected world viewer uses the fountain effect;
          // every other case uses the shower spray.
          if (Globals.g_pGlobalInfo.GetMision() == "PA" && iEscenario == 0)
            iTipoParticula = GameToUnity.ParticleSystem.FountainWater;
          else
            iTipoParticula = GameToUnity.ParticleSystem.ShowerSpray;
          break;
        default:
          iTipoChapoteo = ChapoteoType.CHAPOTEO_NORMAL;
          iTipoParticula = GameToUnity.ParticleSystem.SwimingParticles1;
          break;
      }
      
      pPSChapoteo = new CPSystemChapoteo();
      // Init returns 1 on failure. On success the system is activated and stored in the slot. On
      // failure the slot stays empty, so a later Run tries again; the other Init helpers follow
      // the same pattern.
      if( pPSChapoteo.Init( iTipoParticula, pInfoParticula.vPos, pInfoParticula.vDir, iTipoChapoteo, (int)this.m_uEscenario ) != 1 )
      {
        pPSChapoteo.ActivarSistema(false);
        pInfoParticula.pParticula = pPSChapoteo;
      }
      else
        pPSChapoteo = null;
    }
  }

  private void InitChispa( int iIDParticula )
  {
    if (this.m_aInfoParticulas != null && this.m_aInfoParticulas[iIDParticula].pParticula == null)
    {
      TInfoParticula pInfoParticula = this.m_aInfoParticulas[iIDParticula];
      CPSystemChispas pPSChispas = new CPSystemChispas();
      if (pPSChispas.Init(GameToUnity.ParticleSystem.Sparks, pInfoParticula.vPos, pInfoParticula.vDir, (int)this.m_uEscenario) != 1)
      {
        pPSChispas.ActivarSistema(false);
        pInfoParticula.pParticula = pPSChispas;
      }
      else
        pPSChispas = null;
    }
  }

  private void InitLlama( int iIDParticula )
  {
    if (this.m_aInfoParticulas != null && this.m_aInfoParticulas[iIDParticula].pParticula == null)
    {
      int iTipoParticula;
      TInfoParticula pInfoParticula = this.m_aInfoParticulas[iIDParticula];
      CPSystemSmallFire pPSSmall;

      switch (this.m_aInfoParticulas[iIDParticula].iTipo)
      {
        case GPS_LLAMA_SOPLETE:
          // Both branches pass the value 10 (GPS_BUBBLES_ARPON) as the fire system's first
          // argument, and no scenario index is given.
          iTipoParticula = GPS_BUBBLES_ARPON;
          break;
        default:
          iTipoParticula = GPS_BUBBLES_ARPON;
          break;
      }

      pPSSmall = new CPSystemSmallFire();
      if (pPSSmall.Init((uint)iTipoParticula, pInfoParticula.vPos, pInfoParticula.vDir) != 1)
      {
        pPSSmall.ActivarSistema(false);
        pInfoParticula.pParticula = pPSSmall;
      }
      else
        pPSSmall = null;
    }
  }
  private void InitBubbles( int iIDParticula )
  {
    if (m_aInfoParticulas != null && m_aInfoParticulas[iIDParticula].pParticula == null)
    {
      int iP_Speed;
      int iP_Size;
      bool bStartDelay;
      TInfoParticula pInfoParticula = m_aInfoParticulas[iIDParticula];

      // Speed and size per bubble type: surface 25/80 with a delayed start, underwater 30/80,
      // harpoon 50/0. Unknown types use the surface values.
      switch (m_aInfoParticulas[iIDParticula].iTipo)
      {
        case GPS_BUBBLES_SUPERFICIE:
          iP_Speed = 25;
          iP_Size = 80;
          bStartDelay = true;
          break;
        case GPS_BUBBLES_UNDERWATER:
          iP_Speed = 30;
          iP_Size = 80;
          bStartDelay = false;
          break;
        case GPS_BUBBLES_ARPON:
          iP_Speed = 50;
          iP_Size = 0;
          bStartDelay = false;
          break;
        default:
          iP_Speed = 25;
          iP_Size = 80;
          bStartDelay = true;
          break;
      }

      CPSystemBubbles pPSBubbles = new CPSystemBubbles();
      // Creation uses a zero direction instead of the slot's vDir, although RunParticula passes
      // vDir on every later run.
      if (pPSBubbles.Init((uint)iP_Speed, pInfoParticula.vPos, TVector3.Zero, (uint)iP_Size, bStartDelay) != 1)
      {
        // Colours come from the current scenario's description when it exists; otherwise the
        // system keeps its own colours.
        CDescEscenario pEscenario = Globals.g_pMundo.GetDescEscenario( (int)m_uEscenario );
        if (pEscenario != null)
          pPSBubbles.SetColors( pEscenario.GetBubblesColorR1(), pEscenario.GetBubblesColorG1(), pEscenario.GetBubblesColorB1(), pEscenario.GetBubblesColorR2(), pEscenario.GetBubblesColorG2(), pEscenario.GetBubblesColorB2() );
        
        pPSBubbles.ActivarSistema(false);
        pInfoParticula.pParticula = pPSBubbles;
      }
      else
        pPSBubbles = null;
    }
  }

  private void InitHumillo( int iIDParticula )
  {
    if (this.m_aInfoParticulas != null && this.m_aInfoParticulas[iIDParticula].pParticula == null)
    {
      TInfoParticula pInfoParticula = this.m_aInfoParticulas[iIDParticula];
      CPSystemHumillo pPSHumillo = new CPSystemHumillo();
      if( pPSHumillo.Init( GameToUnity.ParticleSystem.Tobacco, pInfoParticula.vPos, pInfoParticula.vDir, (int)this.m_uEscenario) != 1)
      {
        pPSHumillo.ActivarSistema(false);
        pInfoParticula.pParticula = pPSHumillo;
      }
      else
        pPSHumillo = null;
    }
  }

  /// <summary>
  /// Uses the same system class as InitHumillo and differs only in the Unity effect, TrainSmoke
  /// instead of Tobacco.
  /// </summary>
  private void InitHumoTren( int iIDParticula )
  {
    if (this.m_aInfoParticulas != null && this.m_aInfoParticulas[iIDParticula].pParticula == null)
    {
      TInfoParticula pInfoParticula = this.m_aInfoParticulas[iIDParticula];
      CPSystemHumillo pPSHumillo = new CPSystemHumillo();
      if (pPSHumillo.Init(GameToUnity.ParticleSystem.TrainSmoke, pInfoParticula.vPos, pInfoParticula.vDir, (int)this.m_uEscenario) != 1)
      {
        pPSHumillo.ActivarSistema(false);
        pInfoParticula.pParticula = pPSHumillo;
      }
      else
        pPSHumillo = null;
    }
  }

  /// <summary>
  /// Matches a config literal to a type code without regard to case. Any unmatched literal gives
  /// GPS_CHAPOTEO_ESTELA (2), never the sentinel. For example, "humo_tren" gives 12 and "HUMO"
  /// gives 2.
  /// </summary>
  public static uint GetTipoSistemaParticulas( string pszLit )
  {
    uint uiRetorno = GPS_VALOR_INVALIDO;

    if (Base.EqualStringNoCase(pszLit, "CHAPOTEO_NORMAL"))
      uiRetorno = GPS_CHAPOTEO_NORMAL;
    if (Base.EqualStringNoCase(pszLit, "CHAPOTEO_SUAVE"))
      uiRetorno = GPS_CHAPOTEO_SUAVE;
    if (Base.EqualStringNoCase(pszLit, "CHAPOTEO_ESTELA" ))
      uiRetorno = GPS_CHAPOTEO_ESTELA;
    if (Base.EqualStringNoCase(pszLit, "CHAPOTEO_ESTELA_EMBARCACION"))
      uiRetorno = GPS_CHAPOTEO_ESTELA_EMBARCACION;
    if (Base.EqualStringNoCase(pszLit, "CHAPOTEO_DUCHA"))
      uiRetorno = GPS_CHAPOTEO_DUCHA;
    if (Base.EqualStringNoCase(pszLit, "CHISPA_NORMAL"))
      uiRetorno = GPS_CHISPA_NORMAL;
    if (Base.EqualStringNoCase(pszLit, "CHISPA_SMALL"))
      uiRetorno = GPS_CHISPA_SMALL;
    if (Base.EqualStringNoCase(pszLit, "LLAMA_SOPLETE"))
      uiRetorno = GPS_LLAMA_SOPLETE;
    if (Base.EqualStringNoCase(pszLit, "BUBBLES_SUPERFICIE"))
      uiRetorno = GPS_BUBBLES_SUPERFICIE;
    if (Base.EqualStringNoCase(pszLit, "BUBBLES_UNDERWATER"))
      uiRetorno = GPS_BUBBLES_UNDERWATER;
    if (Base.EqualStringNoCase(pszLit, "BUBBLES_ARPON"))
      uiRetorno = GPS_BUBBLES_ARPON;
    if (Base.EqualStringNoCase(pszLit, "HUMILLO" ))
      uiRetorno = GPS_HUMILLO;
    if (Base.EqualStringNoCase(pszLit, "HUMO_TREN"))
      uiRetorno = GPS_HUMO_TREN;
    if (Base.EqualStringNoCase(pszLit, "CHAPOTEO_ESTELA_EMBARCACION_GORDA"))
      uiRetorno = GPS_CHAPOTEO_ESTELA_EMBARCACION_GORDA;

    if (uiRetorno == GPS_VALOR_INVALIDO)
      uiRetorno = GPS_CHAPOTEO_ESTELA;

    return uiRetorno;
  }
}
