using System.Collections.Generic;

/// <summary>
/// Hearing sense of one character: each frame it rebuilds the list of logical sounds the character
/// hears, on its map or through a window it is looking out of.
/// </summary>
public class COido : ISavRWSerialise
{
    //------------ Flags privados ------------------------
  protected enum FlagsOido
  {
    FL_OIDO_ACTIVO = 0x1
  }

  //-----------------------------------------------------
  // Variables

  protected bool m_bOk;
  protected CBicho m_pBicho;
  protected CFlags m_Flags = new CFlags();
  protected bool m_bDesactivandoOido;

  // Para una serie de sonidos
  protected CLinkedListPtr<TSonLog> m_SonidosOidos = new CLinkedListPtr<TSonLog>();

  //-----------------------------------------------------
  // MÉTODOS PÚBLICOS

  public COido()
  {
    m_bOk = false;
  }

  /// End
  public virtual void End()
  {
    if (IsOk())
    {
      LiberaVars();
      m_bOk = false;
    }
  }

  /// Init
  ///- Si es el caso, esta función debería desinicializar los valores y luego inicializarlos.
  ///- Como mínimo, debe notificarse que es el padre de la secuencia (pBicho) y, en caso 
  /// de que hubiera subsecuencias, debe notificarse la preferencia.
  public int Init(CBicho pBicho)
  {
    End();
    // BorraVars leaves the active flag cleared, so the sense stays silent until PermiteOido(true).
    BorraVars();

    m_pBicho = pBicho;
    m_bOk = true;

    return 0;
  }
  
  /// IsOk
  public bool IsOk()
  {
    return m_bOk;
  }

  /// Run
  /// 
  /// Reseteo de sonidos oídos. Será el bicho el que tenga que comprobar si hay 
  /// sonidos oídos y actuar en consecuencia, para evitar malgastar recursos
  /// en asegurarse de que todos los OIDOS que requiera el bicho han sido
  /// ejecutados previamente.
  public virtual void Run()
  {
    // While the briefing plays nothing is heard, and the pending switch-off is left untouched
    // until the briefing ends.
    if (Globals.g_pJuego.GetIsPlayBriefing())
    {
        VaciarListaSonidosOidos();
        return;
    }

    // Switching off is deferred to the next Run so the list is emptied and the flag cleared
    // together; until then EstaActivo still reports true.
    if (m_bDesactivandoOido)
    {
      VaciarListaSonidosOidos();
      m_bDesactivandoOido = false;
      m_Flags.Clear((uint)FlagsOido.FL_OIDO_ACTIVO);
    }
    else 
    {
      if (EstaActivo())
      {
        CBicho pBichoConSector = null;
        
          // Borrar la lista de sonidos oídos
          VaciarListaSonidosOidos();

          // Precalcular si hay un cambio
          if (!(Globals.g_pJuego.IsInvisiblePorAlemanes() && m_pBicho.GetTipoBando() == TipoBando.TBA_ALIADO))
          {
              // The precalc decides whether this character needs a recalculation this frame and
              // may hand back another character whose sector is used, such as the one containing
              // it.
              if (Globals.g_pMundo.GetPreCalcOido().HayQueCalcularOidoBicho(m_pBicho, ref pBichoConSector))
              {
                  CalculaListaSonidosOidos(pBichoConSector);
              }
          }
      }
    }
  }


  /// EstaActivo
  /// 
  /// Devuelve si el OIDO está activo o no. 
  /// 
  /// El oído en principio está activo.
  public bool EstaActivo()
  {
    return m_Flags.IsSet((uint)FlagsOido.FL_OIDO_ACTIVO);
  }

  /// PermiteOido
  public void PermiteOido(bool bPerm)
  {
    if (bPerm)
    {
      m_Flags.Set((uint)FlagsOido.FL_OIDO_ACTIVO);
      // Enabling cancels a switch-off still pending from PermiteOido(false).
      m_bDesactivandoOido = false;
    }
    else
    {
      m_bDesactivandoOido = true;
    }
  }

  /// GetListaSonidosOidos()
  /// 
  /// Devuelve una referencia a la lista de sonidos oídos por este bicho.
  public CLinkedListPtr<TSonLog> GetListaSonidosOidos()
  {
    return m_SonidosOidos;
  }


  ///////////////////////////////////////////////////////////
  /// Serialise
  /// Se guarda en una partida

  public int miSav(ISavRW _pRW)
  {
    _pRW.SavSerialisePtrList(m_SonidosOidos);

    return 0;
  }
    /// <summary>
    /// When reading, fields are cleared first; if the saved m_bOk is false nothing else is read,
    /// leaving m_pBicho null and the sense inactive.
    /// </summary>
    public virtual int Serialise(ISavRW _pRW)
    {

        if (_pRW.IsReading())
        {
            BorraVars();
        }


        // Controles
        m_bOk = _pRW.savType(m_bOk);

        if (m_bOk)
        {
            // Variables miembro
            m_pBicho = _pRW.savPtr(m_pBicho);
            m_Flags.Serialise(_pRW);
            m_bDesactivandoOido = _pRW.savType(m_bDesactivandoOido);


            // Fin de serialise
            miSav(_pRW);
        }

        return 0;
    }


  ///////////////////////////////////////////////////////////
  /// VaciarListaSonidosOidos
  
  protected void VaciarListaSonidosOidos()
  {
    m_SonidosOidos.Vaciar();
  }


  ///////////////////////////////////////////////////////////
  /// CalculaListaSonidosOidos
  /// 
  /// Calcula qué sonidos de la lista de sonidos lógicos han sido oídos
  /// por este bicho. Si se oyen, se añaden a la lista.
  ///  
  /// Se le puede pasar de entrada un bicho con sector (puede ser distinto
  /// del bicho propietario).

  protected void CalculaListaSonidosOidos(CBicho pBichoConSector)
  {
    // Para todos los sonidos lógicos activos
    if (pBichoConSector != null && pBichoConSector.GetSector() != null)
    {
      LinkedListNode<TSonLog> pNodo = Globals.g_pMundo.GetpSonidosLogicos().GetListaSonidosActivos().realList.First;
      while (pNodo != null)
      {
        TSonLog pSonLog = pNodo.Value;
        if (pSonLog.pSector != null)
        {
          // A character never hears its own sounds.
          if (m_pBicho != pSonLog.pBicho)
          {
            // The window test runs only when the direct test fails, so a sound is inserted at most
            // once per frame.
            if (OigoSonido(pSonLog, pBichoConSector) || (m_pBicho.CompruebaEstaMirandoPorVentana() && OigoSonidoPorVentana(pSonLog)))
            {
               m_SonidosOidos.Inserta(pSonLog);
            }
          }
        }
        pNodo = pNodo.Next;
      }
    }
  }

  
  ///////////////////////////////////////////////////////////
  /// OigoSonido
  /// 
  /// Devuelve si se ha oído el sonido pasado de entrada. Lleva la cuenta
  /// de dónde está el bicho y dónde se ha producido el sonido, pudiéndose
  /// darse el caso de que ni el bicho ni el sonido estén en el mapa.
  /// 
  /// Si está fuera del mapa, por supuesto no se oye nada.

  protected bool OigoSonido(TSonLog pSonLogActivo, CBicho pBichoConSector)
  {
    // Distances are compared squared against fRadio_2 to avoid a square root; a radius of 10 means
    // Dist2 up to 100. Global sounds skip the distance test but still need the same map.
    return (pBichoConSector.GetSector().GetMapa() == pSonLogActivo.pSector.GetMapa() &&
      (pSonLogActivo.SonidoGlobal() || GlobalMembers.Dist2Vector(pBichoConSector.m_DescPos.Posicion, pSonLogActivo.Posicion) <= pSonLogActivo.fRadio_2));

  }
  protected bool OigoSonidoPorVentana(TSonLog pSonLogActivo)
  {
    // Position used is the spot seen through the window, not where the character stands.
    TDescriptorPosicion pDPosVentana = m_pBicho.GetPosALaQueMiroPorVentana();
    
    return (pDPosVentana.pSector.GetMapa() == pSonLogActivo.pSector.GetMapa() &&
       (pSonLogActivo.SonidoGlobal() || GlobalMembers.Dist2Vector(pDPosVentana.Posicion, pSonLogActivo.Posicion) <= pSonLogActivo.fRadio_2));

  }

  //-----------------------------------------------------
  // MÉTODOS PRIVADOS

  private void BorraVars()
  {
    m_pBicho = null;
    m_Flags.Clear((uint)FlagsOido.FL_OIDO_ACTIVO);
    m_bDesactivandoOido = false;
  }

  private void LiberaVars()
  {
    // Vaciar lista de sonidos oídos
    VaciarListaSonidosOidos();
  }

  //-----------------------------------------------------
  // Registro CLASS a través de fábrica

  public static string RegistroName(COido pObj)
  {
    return RegistroOidos.GetTipoOido(pObj);
  }

  public static COido RegistroCreate(string pszNombre)
  {
    return RegistroOidos.CreaOido(pszNombre);
  }

}
