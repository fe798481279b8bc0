/*
 * Describes a named spot in the world that one creature can occupy, built by Init from a config
 * node: name, angle, position descriptor, optional target zone, logical state and a transfer
 * object. A creature can either reserve the spot or fully occupy it, and only full occupancy locks
 * the transfer object when that object is a door or window. Serialise stores the occupant as a
 * token; on read, MiSav drops pointers and looks the target zone up again. PostCargaBichos later
 * turns the token back into a creature. PostInit can replace the spot's position with the transfer
 * object's own position.
 */
using System.Globalization;

///////////////////////////////////////////////////////////////////////////////
//
// CPosicion
//
///////////////////////////////////////////////////////////////////////////////
public class CPosicion : ISavRWSerialise
{
  /// <summary>
  /// Bit returned by GetFlagBySz for the literal PARAPETO_ABAJO.
  /// </summary>
  public const uint F_PARAPETO_ABAJO = 1 << 0;

  private bool m_bOk;

  // Miembros propiamente dichos
  private string m_szNombre;
  private bool m_bHayNombreValido;
  private CBicho m_pOcupante;
  /// <summary>
  /// Token of the occupant, kept next to the pointer because only the token is serialised; an empty
  /// token means no occupant.
  /// </summary>
  private string m_szTokenOcupante = "";
  /// <summary>
  /// True when the occupant only holds a reservation; the transfer object is locked only when this
  /// is false.
  /// </summary>
  private bool m_bSoloEstaReservada;
  private TDescriptorPosicion m_DPos = new TDescriptorPosicion();
  private CGestorEstadosLogicos.TEstadoLogico m_EstadoLogico;
  private string m_szZonaTarget;
  private uint m_uEscZonaTarget;
  private TAngulo m_Angulo;
  /// <summary>
  /// The creature used as the transfer object, read by token from the TRANSFER key; its pBicho may
  /// be null.
  /// </summary>
  private TBichoToken m_Transfer = new TBichoToken();
  private CZona m_pZonaTarget;

  //-----------------------------------------------------------------------------
  // CPosicion
  //------
  public CPosicion()
  {
    m_bOk = false;
  }

  //-----------------------------------------------------------------------------
  // Init
  //------
  public int Init(CMsb pMsb)
  {
    int iResult = 0;

    End();
    BorraVars();

    if(pMsb != null) {
      // Vemos si tiene nombre la posición.
      CMsb pMsbNombre = pMsb.FindKey("NOMBRE");
      if(pMsbNombre != null) {
        m_szNombre = pMsbNombre.GetStr();
        m_bHayNombreValido = true;
      }
      
      if(iResult == 0) {
        CMsb pMsbAngulo = pMsb.FindKey("ANGULO");
        if (pMsbAngulo != null) {
          pMsbAngulo.GetAngulo(ref m_Angulo);
        } else {
          // Without an ANGULO key the angle is zero degrees.
          m_Angulo.SetGrados(0);
        }
      }
      
      string szDescpos = string.Format(CultureInfo.InvariantCulture, "Pos de Posicion: {0}", m_szNombre);
      iResult = TDescriptorPosicion.Init_DPos(pMsb, m_DPos, false, szDescpos, false);

      if(iResult == 0) {
        // Leemos la ZONA_TARGET
        CMsb pZonaTarget = pMsb.FindKey("ZONA_TARGET");
        // ZONA_TARGET must have exactly two indexed values, the zone name and then the scenario
        // name; any other shape leaves the target zone unset.
        if((pZonaTarget != null)&&(pZonaTarget.GetNumIndexed() == 2)) {
          m_szZonaTarget = pZonaTarget.GetByIndex(0).GetStr();
          string szEscenario = pZonaTarget.GetByIndex(1).GetStr();
          m_uEscZonaTarget = (uint)Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szEscenario);
          m_pZonaTarget = Globals.g_pMundo.GetMundoSectores().GetMapa(m_uEscZonaTarget).GetZona(m_szZonaTarget);
        }
      }
      
      if(iResult == 0) {
        string szInfoTipo = string.Format(CultureInfo.InvariantCulture, "Posicion: {0}", m_szNombre);
        iResult = CGestorEstadosLogicos.LeerEnumEstadoLogicoDesdeMsb(pMsb, ref m_EstadoLogico, false, szInfoTipo, CGestorEstadosLogicos.TEstadoLogico.EL_INVALIDO);
      }
      
      if(iResult == 0) {
        TBichoToken.LeerBichoTokenDesdeMsb(pMsb.FindKey("TRANSFER"), m_Transfer);
        m_Transfer.BuscaPuntero(true);
      }
    }

    // A failing step skips the steps after it and leaves the spot not ready, and Init returns that
    // step's code.
    if(iResult == 0) {
      m_bOk = true;
    }

    return iResult;
  }

  //-----------------------------------------------------------------------------
  // End
  //------
  public void End() {
    if(IsOk()) {
      LiberaVars();
      m_bOk = false;
    }
  }

  //-----------------------------------------------------------------------------
  // IsOk
  //------
  public bool IsOk() {
    return m_bOk;
  }

  //-----------------------------------------------------------------------------
  // PostInit
  //----------
  public void PostInit() {
    // Only logical states that need a transfer take the transfer creature's position descriptor,
    // replacing the one read in Init. If the transfer did not resolve to a creature, the spot
    // keeps its own position.
    if(CGestorEstadosLogicos.NecesitaTransfer(GetEstadoLogico())) {
      if(m_Transfer.pBicho != null) {
        m_DPos.CopyFrom(m_Transfer.pBicho.GetDescPos_INSTANCE()); 
      }
    }
  }

  //-----------------------------------------------------------------------------
  // GetNombre
  //-----------
  public string GetNombre() {
    return m_szNombre;
  }

  //-----------------------------------------------------------------------------
  // GetOcupante
  //-------------
  public CBicho GetOcupante() {
    return m_pOcupante;
  }

  //-----------------------------------------------------------------------------
  // GetDPos
  //---------
  public TDescriptorPosicion GetDPos() {
    return m_DPos;
  }

  //-----------------------------------------------------------------------------
  // GetAngulo
  //-----------
  public TAngulo GetAngulo() {
    return m_Angulo;
  }

  //-----------------------------------------------------------------------------
  // GetEstadoLogico
  //-----------------
  public CGestorEstadosLogicos.TEstadoLogico GetEstadoLogico() {
    return m_EstadoLogico;
  }

  //-----------------------------------------------------------------------------
  // GetTransfer
  //-------------
  public CBicho GetTransfer() {
    return m_Transfer.pBicho;
  }

  //-----------------------------------------------------------------------------
  // GetZonaTarget
  //---------------
  public CZona GetZonaTarget() {
    return m_pZonaTarget;
  }
  
  //-----------------------------------------------------------------------------
  // HayOcupante
  //-------------
  public bool HayOcupante() {
    return m_pOcupante != null;
  }
  
  //-----------------------------------------------------------------------------
  // HayOcupanteCompleto
  //---------------------
  public bool HayOcupanteCompleto() {
    // A reservation counts as an occupant for HayOcupante but not here.
    return (m_pOcupante != null)&&(!m_bSoloEstaReservada);
  }
  
  //-----------------------------------------------------------------------------
  // SetOcupante
  //-------------
  public void SetOcupante(CBicho pOcupante) {
    // AsignaOcupante ignores the new creature if one is already there, but the reserved flag is
    // still cleared and the transfer object still locked.
    AsignaOcupante(pOcupante);
    m_bSoloEstaReservada = false;
    BloquearTransfer();
  }
  
  //-----------------------------------------------------------------------------
  // SetOcupanteSoloEnReserva
  //--------------------------
  public void SetOcupanteSoloEnReserva(CBicho pOcupante) {
    AsignaOcupante(pOcupante);
    // Reserving the spot does not lock the transfer object.
    m_bSoloEstaReservada = true;
  }
  
  //-----------------------------------------------------------------------------
  // QuitaOcupanteConcreto
  //-----------------------
  public void QuitaOcupanteConcreto(CBicho pOcupante) {
    // Frees the spot only when the given creature is the current occupant.
    if(GetOcupante() == pOcupante) {
      QuitaOcupante();
    } else if(GetOcupante() != null) {
      CBicho p = GetOcupante();
      _ = p.GetToken();
    }
  }

  //-----------------------------------------------------------------------------
  // PonerEnReserva
  //----------------
  public void PonerEnReserva(CBicho pOcupante) {
    // Keeps the occupant but drops it to a reservation and unlocks the transfer object.
    m_bSoloEstaReservada = true;
    DesbloquearTransfer();
  }
  
  //-----------------------------------------------------------------------------
  // PasarDeReservaAOcupacionCompleta
  //----------------------------------
  public void PasarDeReservaAOcupacionCompleta(CBicho pOcupante) {
    m_bSoloEstaReservada = false;
    BloquearTransfer();
  }

  //-----------------------------------------------------------------------------
  // SetNombre
  //-----------
  public void SetNombre(string pszNombre) {
    m_bHayNombreValido = true;
    m_szNombre = pszNombre;
  }

  //-----------------------------------------------------------------------------
  // GetDPosImpacto
  //----------------
  public TDescriptorPosicion GetDPosImpacto() {
    return m_DPos;
  }
    
  //-----------------------------------------------------------------------------
  // GetEscenario
  //--------------
  public int GetEscenario() {
    // Returns -1 (uint.MaxValue cast to int) when the descriptor has no sector.
    uint uResult = uint.MaxValue;
    
    if(m_DPos.pSector != null) {
      uResult = (uint)m_DPos.pSector.GetIndiceEscenario();
    }
    return (int)uResult;
  }

  public bool TieneNombreValido() {
    return m_bHayNombreValido;
  }

  public void PostCargaBichos() {
    // Call this after all creatures are loaded: it turns the saved token back into a creature and
    // does the same for the transfer pointer.
    if(m_szTokenOcupante.Length != 0) {
      m_pOcupante = Globals.g_pMundo.GetBichoPorToken(m_szTokenOcupante);
    }
    m_Transfer.BuscaPuntero();
  }

  public int Serialise(ISavRW _pRW)
  {
    // Reading and writing use this same order, so a new field must go in the same place for both.
    m_szNombre = _pRW.savStandardSerialise(m_szNombre);
    m_szZonaTarget = _pRW.savStandardSerialise(m_szZonaTarget);
    m_bOk = _pRW.savType(m_bOk);
    m_bHayNombreValido = _pRW.savType(m_bHayNombreValido);
    m_bSoloEstaReservada = _pRW.savType(m_bSoloEstaReservada);
    m_szTokenOcupante = _pRW.savStandardSerialise(m_szTokenOcupante);
    m_EstadoLogico = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType((uint)m_EstadoLogico);
    m_uEscZonaTarget = _pRW.savType(m_uEscZonaTarget);
    m_Angulo = _pRW.savType(m_Angulo);

    m_DPos.Serialise(_pRW);
    m_Transfer.Serialise(_pRW);
    // MiSav runs last so the zone lookup uses the zone name and scenario id that were just
    // restored.
    MiSav(_pRW);
    return 0;
  }

  //-----------------------------------------------------------------------------
  // BorraVars
  //-----------
  private void BorraVars() {
    m_szTokenOcupante = "";
    m_szNombre = "";
    m_szZonaTarget = "";
    m_pOcupante = null;
    m_pZonaTarget = null;
    m_bHayNombreValido = false;
    m_bSoloEstaReservada = false;
    m_EstadoLogico = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
    m_uEscZonaTarget = 0;
    m_Angulo.SetZero();
    m_DPos.DP_NULL();
  }
  
  //-----------------------------------------------------------------------------
  // LiberaVars
  //------------
  private void LiberaVars() {
  }

  //-----------------------------------------------------------------------------
  // GetFlagBySz
  //-------------
  private uint GetFlagBySz(string pszLit) {
    uint uResult = 0;
    if(Base.EqualStringNoCase(pszLit, "PARAPETO_ABAJO")) {
      uResult |= F_PARAPETO_ABAJO;
    }
    return uResult;
  }

  //-----------------------------------------------------------------------------
  // MiSav
  //-----
  private int MiSav(ISavRW pRW) {
    // On read, pointers from before the load are dropped; the occupant is restored later by
    // PostCargaBichos.
    if(pRW.IsReading()) {
      m_pOcupante = null;
      m_pZonaTarget = null;
    }
    if(pRW.IsReading()) {
      if(m_szZonaTarget.Length != 0) {
        // An empty zone name leaves the target zone null.
        m_pZonaTarget = Globals.g_pMundo.GetMundoSectores().GetMapa(m_uEscZonaTarget).GetZona(m_szZonaTarget);
      }
    }
    return 0;
  }
  
  //-----------------------------------------------------------------------------
  // AsignaOcupante
  //----------------
  private void AsignaOcupante(CBicho pOcupante) {
    // The first creature to arrive keeps the spot: an existing occupant stays, and the new
    // creature's token is never stored.
    if(!HayOcupante()) {
      m_pOcupante = pOcupante;
      m_szTokenOcupante = pOcupante.GetToken();
    }
  }

  private void BloquearTransfer()
  {
    // Este metodo se usa para bloquear una puerta (normalmente para animarle desde un script). 
    if (m_Transfer.pBicho != null)
    {
      // Only windows and doors have a lock state here, and other creature types are left alone.
      // Locking is skipped when the object is already locked.
      switch (m_Transfer.pBicho.GetTipoBicho())
      {
      case TipoBicho.TPB_VENTANA:
      {
        TInfoVentana psVentana = (TInfoVentana)m_Transfer.pBicho.GetInfoEspecial();
        if (!psVentana.EstaBloqueado())
        {
          psVentana.TeEstoyBloqueando();
        }
        break;
      }
      case TipoBicho.TPB_PUERTA:
      {
        TInfoPuerta psPuerta = (TInfoPuerta)m_Transfer.pBicho.GetInfoEspecial();
        if (!psPuerta.EstaBloqueado())
        {
          psPuerta.TeEstoyBloqueando();
        }
        break;
      }
      }
    }
  }
  private void DesbloquearTransfer()
  {
    if (m_Transfer.pBicho != null)
    {
      switch (m_Transfer.pBicho.GetTipoBicho())
      {
      case TipoBicho.TPB_VENTANA:
      {
        TInfoVentana psVentana = (TInfoVentana)m_Transfer.pBicho.GetInfoEspecial();
        psVentana.DejoDeBloquearte();
        break;
      }
      case TipoBicho.TPB_PUERTA:
      {
        TInfoPuerta psPuerta = (TInfoPuerta)m_Transfer.pBicho.GetInfoEspecial();
        psPuerta.DejoDeBloquearte();
        break;
      }
      }
    }
  }
  
  //-----------------------------------------------------------------------------
  // QuitaOcupante
  //---------------
  private void QuitaOcupante() {
    m_pOcupante = null;
    m_szTokenOcupante = "";
    // Unlocks only if the spot was fully occupied, matching the lock taken by SetOcupante or
    // PasarDeReservaAOcupacionCompleta; a reservation alone never held the lock.
    if((m_Transfer.pBicho != null)&&(!m_bSoloEstaReservada)) {
      DesbloquearTransfer();
    }
    m_bSoloEstaReservada = false;
  }
}
