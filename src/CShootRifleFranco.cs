using UnityEngine;


/// <summary>
/// Sniper rifle weapon. It never sets a specific damage, and on a miss with a sector it shows a
/// random flash at the missed point.
/// </summary>
public class CShootRifleFranco : CShoot
{

  /*______PUBLIC___________________________________________________________*/

	// CONSTRUCTORAS / DESTRUCTORAS --------------------------
  public CShootRifleFranco()
  {
    // Inicializaciones
    BorraVars();

	}

	// METODOS -----------------------------------------------
  public override int Init(CBicho pBicho)
  {
    // Finaliza si estaba en uso
		End();

    // Delega en la base la inicialización
    int iERR = base.Init(pBicho);

    // Inicializaciones
    if (iERR==Base.RET_OK)
    {
      // Determina el sonido de la clase
      uint uSon = GetSonidoDisparo(pBicho);

      // Mete los sonidos en el struct de disparo
      m_SonidosDisparo.uSonidoFisico_Disparo = uSon;
      // The logical sound codes are four characters packed into one uint, identical for every
      // side; only the physical sound depends on the side.
      m_SonidosDisparo.uSonidoLogico_Fogueo  = Base.STR2FLI('F','O','G','U');// "FOGU";
      m_SonidosDisparo.uSonidoLogico_Disparo = Base.STR2FLI('D','I','S','P');// "DISP";
      m_SonidosDisparo.uSonidoLogico_Ping    = Base.STR2FLI('P','I','N','G');// "PING";
  	}
  
    // Creacion del random
    m_pRandom = new CRandom();

    // Init del random con el token
    m_pRandom.Init( pBicho.GetToken() );

		// Retorno
    return( iERR );
	}

	////

  public override void End()
  {
    // Own state is released before base.End so the flash effect is destroyed while its reference
    // is still held.
    LiberaVars();

		base.End();
	}
	////

  public override void Run()
  {
    // Actualiza el fogonazo
    ArmaUtil.ArmaUtil_RunFogonazoFX(ref m_pVSG_Fogonazo);
	}
	////
	
  public override void DisparaFogueo()
  {
    // Inicializa la info de los structs
    ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false); // Si hubiera dudas, false
    // A blank shot with no destination only plays sounds; there is no hit check and no
    // notification.
    ArmaUtil.ArmaUtil_SetInfoDisparo_Fogueo(m_InfoDisparo);

    // Y dispara
    ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
    ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
	}
	////


  public override void DisparaPos(TVector3 pDest)
  {
    // Inicializa la info de los structs
    ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false); // Si hubiera dudas, false
    // The destination uses the shooter's own scene; the notification after this passes false/0
    // because the rifle carries no specific damage.
    ArmaUtil.ArmaUtil_SetInfoDisparo_Posicion(m_InfoDisparo, pDest, m_pBicho.m_nEscenario);

    // Dispara
    ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
    ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

    // Determina si es de fogueo
    bool bFogueo = ArmaUtil.ArmaUtil_CheckDisparoDeFogueo(m_InfoDisparo);

    // Determina el destino
    int iEscenario = m_pBicho.m_nEscenario;

    // Notifica puntualmente si el tiro es hacia una posición invisible
    ArmaUtil.ArmaUtil_NotificaBalaEnPos(m_pBicho, m_InfoOrigen.bAsomadoOrigen, CImpacto.TTipoImpacto.RIFLE, bFogueo, pDest, iEscenario, false, 0);
	}
	////


  public override void DisparaPosFogueo(TVector3 pDest)
  {
    // Inicializa la info de los structs
    ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false); // Si hubiera dudas, false
    ArmaUtil.ArmaUtil_SetInfoDisparo_Fogueo(m_InfoDisparo, pDest, m_pBicho.m_nEscenario);

    // Dispara
    ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
    ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
	}
	////
  
  public override void DisparaPosDeOtroEscenario(TVector3 pDest, int iEscenario)
  {
    // Inicializa la info de los structs
    ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, true); // Su ubicación NO es la misma que la del disparador
    // The target scene comes from the caller, and the origin is marked as being in a different
    // location.
    ArmaUtil.ArmaUtil_SetInfoDisparo_Posicion(m_InfoDisparo, pDest, iEscenario);

    // Dispara
    ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
    ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

    // Determina si es de fogueo
    bool bFogueo = ArmaUtil.ArmaUtil_CheckDisparoDeFogueo(m_InfoDisparo);

    // Determina el destino
    int iEscenarioTarget = iEscenario;

    // Notifica puntualmente si el tiro es hacia una posición invisible
    ArmaUtil.ArmaUtil_NotificaBalaEnPos(m_pBicho, m_InfoOrigen.bAsomadoOrigen, CImpacto.TTipoImpacto.RIFLE, bFogueo, pDest, iEscenarioTarget, false, 0);
	}
	////
  public override void DisparaPosFogueoDeOtroEscenario(TVector3 pDest, int iEscenario)
  {
    // Inicializa la info de los structs
    ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, true); // Su ubicación NO es la misma que la del disparador
    ArmaUtil.ArmaUtil_SetInfoDisparo_Fogueo(m_InfoDisparo, pDest, iEscenario);

    // Dispara
    ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
    ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
	}
	////
	
  // PARA BICHO y DUMMY

  public override void DisparaBicho(CBicho pBicho, TDescriptorPosicion pDescriptorPosTarget = null)
  {
    // Determina si es un tiro que debe impactar
    bool   bImpacto = true; // Defecto: solo los tiros dirigidos/apuntados pueden fallar
    // A null descriptor means an unaimed shot that always hits; only an aimed shot runs the hit
    // test.
    if (pDescriptorPosTarget!=null)
      bImpacto = ArmaUtil.ArmaUtil_TestImpacto_Bicho(pBicho, pDescriptorPosTarget);

    // On a miss, DisparoFallado creates the flash at the descriptor's position when it has a
    // sector.
    if (bImpacto)
    {
      // Inicializa la info de los structs
      ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false); // Si hubiera dudas, false
      ArmaUtil.ArmaUtil_SetInfoDisparo_Bicho(m_InfoDisparo, pBicho);

      // Dispara
      ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
      ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

      // Comunica el impacto
      ComunicaImpacto_Bicho(m_InfoOrigen, m_InfoDisparo, pBicho);
    }
    else
    {
      // No impacta. Es un disparo fallado, Un tiro dirigido falla: al sitio
     	DisparoFallado(pDescriptorPosTarget);
    }
	}
	////

  public override void DisparaBichoDeOtroEscenario(CBicho pBicho, TDescriptorPosicion pDescriptorPosTarget = null)
  {
    // Determina si es un tiro que debe impactar
    bool   bImpacto = true; // Defecto: solo los tiros dirigidos/apuntados pueden fallar
    if (pDescriptorPosTarget!=null)
      bImpacto = ArmaUtil.ArmaUtil_TestImpacto_Bicho(pBicho, pDescriptorPosTarget);

    if (bImpacto)
    {
      // Inicializa la info de los structs
      ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, true); // Su ubicación NO es la misma que la del disparador
      ArmaUtil.ArmaUtil_SetInfoDisparo_Bicho(m_InfoDisparo, pBicho);

      // Dispara
      ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
      ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

      // Comunica el impacto
      ComunicaImpacto_Bicho(m_InfoOrigen, m_InfoDisparo, pBicho);
    }
    else
    {
      // No impacta. Es un disparo fallado, Un tiro dirigido falla: al sitio
     	DisparoFallado(pDescriptorPosTarget);
    }
	}
	////

  public override void DisparaDummy(CDummy pDummy, TDescriptorPosicion pDescriptorPosTarget = null)
  {
    // Determina si es un tiro que debe impactar
    bool   bImpacto = true; // Defecto: solo los tiros dirigidos/apuntados pueden fallar
    if (pDescriptorPosTarget!=null)
      bImpacto = ArmaUtil.ArmaUtil_TestImpacto_Dummy(pDummy, pDescriptorPosTarget);

    if (bImpacto)
    {
      // Inicializa la info de los structs
      ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false); // Si hubiera dudas, false
      ArmaUtil.ArmaUtil_SetInfoDisparo_Dummy(m_InfoDisparo, pDummy);

      // Dispara
      ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
      ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

      // Comunica el impacto
      ComunicaImpacto_Dummy(m_InfoOrigen, m_InfoDisparo, pDummy);
    }
    else
    {
      // No impacta. Es un disparo fallado, Un tiro dirigido falla: al sitio
     	DisparoFallado(pDescriptorPosTarget);
    }
  }
	////

  public override void DisparaDummyDeOtroEscenario(CDummy pDummy, TDescriptorPosicion pDescriptorPosTarget = null)
  {
    // Determina si es un tiro que debe impactar
    bool   bImpacto = true; // Defecto: solo los tiros dirigidos/apuntados pueden fallar
    if (pDescriptorPosTarget!=null)
      bImpacto = ArmaUtil.ArmaUtil_TestImpacto_Dummy(pDummy, pDescriptorPosTarget);
    if (bImpacto)
    {
      // Inicializa la info de los structs
      ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, true); // Su ubicación NO es la misma que la del disparador
      ArmaUtil.ArmaUtil_SetInfoDisparo_Dummy(m_InfoDisparo, pDummy);

      // Dispara
      ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
      ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

      // Comunica el impacto
      ComunicaImpacto_Dummy(m_InfoOrigen, m_InfoDisparo, pDummy);
    }
    else
    {
      // No impacta. Es un disparo fallado, Un tiro dirigido falla: al sitio
     	DisparoFallado(pDescriptorPosTarget);
    }
  }
	////

  // PARA PRECISO

  public override void DisparoFallado(TDescriptorPosicion pDescriptorPosTarget)
  {
    // Inicializa la info de los structs
    ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false); // Si hubiera dudas, false
    // The shot info is filled and the sounds are played before the flash, so a miss sounds the
    // same with or without a flash.
    ArmaUtil.ArmaUtil_SetInfoDisparo_Fallado(m_InfoDisparo, pDescriptorPosTarget);

    // Dispara
    ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
    ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
    // Fallo no visible no debe crear fogonazo (misma consideración que para los GUARDIA: ver SDBicho.isGuardia)
    // - Lo lógico es que !visible ==> fogueo; por lo tanto, éste sería el if totalmente válido
    if (pDescriptorPosTarget.pSector != null)
    {
      // The flash goes into the scene of the target sector, not the shooter's scene.
      int iEscenario = pDescriptorPosTarget.pSector.GetIndiceEscenario();
      string szRes = this.GetFogonazoRes();
      // The flash field is passed by ref, so a new flash occupies the single slot that Run
      // updates.
      ArmaUtil.ArmaUtil_CreaFogonazoFX(ref m_pVSG_Fogonazo, pDescriptorPosTarget.Posicion, iEscenario, szRes);
    }
	}
	////
  public override void DisparoFalladoEnOtroEscenario(TDescriptorPosicion pDescriptorPosTarget)
  {
    // Inicializa la info de los structs
    ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, true); // Su ubicación NO es la misma que la del disparador
    ArmaUtil.ArmaUtil_SetInfoDisparo_Fallado(m_InfoDisparo, pDescriptorPosTarget);

    // Dispara
    ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
    ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
    // Crea el fogonazo en el punto del fallo si hay sector
    if (pDescriptorPosTarget.pSector != null)
    {
      // Same flash rule as a same-scene miss: the scene comes from the sector, and no sector means
      // no flash.
      int iEscenario = pDescriptorPosTarget.pSector.GetIndiceEscenario();
      string szRes = this.GetFogonazoRes();
      ArmaUtil.ArmaUtil_CreaFogonazoFX(ref m_pVSG_Fogonazo, pDescriptorPosTarget.Posicion, iEscenario, szRes);
    }
  }
	////

  public override int Serialise(ISavRW _pRW)
  {
    // Stays ERR_NONE unless base.Serialise reports an error; the struct results are not assigned
    // to it.
    int iERR = Base.RET_OK;
    {
      // On load, everything is cleared first so no state from the previous shot mixes with the
      // loaded values.
      if( _pRW.IsReading() )
      {
        // Borra las variables
        BorraVars();
			}
    
      iERR = base.Serialise( _pRW );
  
      if ( IsOk() && iERR==Base.RET_OK )
      {
        if (_pRW.IsReading())
        {
          m_pRandom = new CRandom();
          m_pRandom.Init( m_pBicho.GetToken() );
        }

        // Origin, then shot, then sounds: this order is part of the save format.
        m_InfoOrigen.    Serialise(_pRW);
        m_InfoDisparo.   Serialise(_pRW);
        m_SonidosDisparo.Serialise(_pRW);

        if (iERR!=Base.RET_OK) { LiberaVars();     base.End(); }
			}
		}
    return iERR;
	}
	////

	/*______PRIVATE__________________________________________________________*/

	// METODOS -----------------------------------------------

  private void ComunicaImpacto_Bicho( TAUT_InfoOrigen pInfoOrigen, TAUT_InfoDisparo pInfoDisparo, CBicho    pBicho )
  {
    CImpacto Impacto = new CImpacto();
    // A rifle impact takes the type's default damage; no specific value is ever set.
    Impacto.Set(CImpacto.TTipoImpacto.RIFLE);
    ArmaUtil.ArmaUtil_ComunicaImpacto(pInfoOrigen, pInfoDisparo, Impacto);
	}
  ////
  private void ComunicaImpacto_Dummy( TAUT_InfoOrigen pInfoOrigen, TAUT_InfoDisparo pInfoDisparo, CDummy     pDummy  )
  {
    // Comunica estar impactado con el protagonista
    ComunicaImpacto_Bicho(m_InfoOrigen, pInfoDisparo, pDummy.GetBicho());
	}
	////

  private string GetFogonazoRes()
  {
    // Determina el número de ejemplares
    int iTotal = s_pszRandomFogonazo.Length;

    //-----------------

    uint r = m_pRandom.GetRandUnsigned((uint)(iTotal-1),0);  

    // The bound passed is the count minus one (2 for three names), and the result indexes the
    // array directly.
    return s_pszRandomFogonazo[(int)r];

  }
  ////
	
	

  private uint GetSonidoDisparo(CBicho pBicho)
  {
    // Por defecto, nada
    uint uSon = 0;
    
    // A side that is neither ALIADO nor ALEMAN keeps sound 0.
    if (pBicho.GetTipoBando()==TipoBando.TBA_ALIADO)
      // Robado del aliado
      uSon = SHOOT.Aliado_GetFliRifle();
    else
    if (pBicho.GetTipoBando()==TipoBando.TBA_ALEMAN)
      // Robado del aleman
      uSon = SHOOT.Aleman_GetFliRifleFranco();

    // Retorno
    return uSon;
  }
  ////


  private int miSav(ISavRW _pRW)
  {
    // A presence flag is written first; on load it decides whether a random generator is created
    // and then read.
    if (_pRW.savType(m_pRandom!=null))
    {
      if (_pRW.IsReading())
        m_pRandom = new CRandom();

      m_pRandom.Serialise(_pRW);
     }

		return 0;
  }
	////
	
	/*______MIEMBROS_________________________________________________________*/

  private static readonly string[] s_pszRandomFogonazo = { "BalaExpl_1_1", "BalaExpl_2_1", "BalaExpl_3_1"};
	
	// Miembros Privados
  protected void BorraVars()
  {
		// The base is cleared first; the shot structs are reset in place because they are
		// allocated once per instance.
		base.BorraVars();

    ArmaUtil.ArmaUtil_SetInfoOrigen_Null(m_InfoOrigen);
    ArmaUtil.ArmaUtil_SetInfoDisparo_Null(m_InfoDisparo);
    ArmaUtil.ArmaUtil_SetSonidosDisparo_Null(m_SonidosDisparo);
		
    m_pRandom     = null;
    m_pVSG_Fogonazo = null;
	}
	////
  
  protected void LiberaVars()
  {
    // Delega en miembros
    m_pRandom     = null;

    // The effect is destroyed through ref before BorraVars drops the reference.
    ArmaUtil.ArmaUtil_DestruyeFogonazoFX(ref m_pVSG_Fogonazo);

    // Borrado de variables
    BorraVars();

    // Borrado en la base
    base.LiberaVars();
	}
	////
	
	
	// MIEMBROS ----------------------------------------------
  private CVisualSimpleAnimation  m_pVSG_Fogonazo;

  /// <summary>
  /// Seeded with the character's token in Init, so flash choices follow that token.
  /// </summary>
  private CRandom     m_pRandom;
	
  private TAUT_InfoOrigen    m_InfoOrigen    = new TAUT_InfoOrigen   ();
  private TAUT_InfoDisparo   m_InfoDisparo   = new TAUT_InfoDisparo  ();
  private TAUT_SonidosDisparo  m_SonidosDisparo = new TAUT_SonidosDisparo();
};
