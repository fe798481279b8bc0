using UnityEngine;


/// <summary>
/// Pistol weapon. A live shot by a character of the ALEMAN side carries a fixed damage value; other
/// sides use the impact's default damage. A missed pistol shot plays sounds only and never creates
/// a muzzle flash.
/// </summary>
public class CShootPistola : CShoot
{

  /*______PUBLIC___________________________________________________________*/

	// CONSTRUCTORAS / DESTRUCTORAS --------------------------
  public CShootPistola()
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
      // The logical sound codes are four characters packed into one uint and are the same for
      // every side; only the physical shot sound depends on the side.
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
    // is still held; BorraVars would otherwise drop it first.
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
    // A blank shot with no destination only fills the shot info and plays sounds; there is no hit
    // check or notification.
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
    // The destination uses the shooter's own scene, so the origin is built with "not the same
    // location" set to false.
    ArmaUtil.ArmaUtil_SetInfoDisparo_Posicion(m_InfoDisparo, pDest, m_pBicho.m_nEscenario);

    // Dispara
    ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
    ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

    // Determina si es de fogueo
    bool bFogueo = ArmaUtil.ArmaUtil_CheckDisparoDeFogueo(m_InfoDisparo);

    // Determina el destino
    int iEscenario = m_pBicho.m_nEscenario;

    // Determina si lleva dano especifico
    bool   bDanioEspecifico;
    // The damage value is 0 unless the shooter is on the ALEMAN side.
    uint uDanioEspecifico;
    GetDanioEspecifico(m_pBicho, out bDanioEspecifico, out uDanioEspecifico);

    // Notifica puntualmente si el tiro es hacia una posición invisible
    ArmaUtil.ArmaUtil_NotificaBalaEnPos(m_pBicho, m_InfoOrigen.bAsomadoOrigen, CImpacto.TTipoImpacto.PISTOLA, bFogueo, pDest, iEscenario, bDanioEspecifico, uDanioEspecifico);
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
    ArmaUtil.ArmaUtil_SetInfoDisparo_Posicion(m_InfoDisparo, pDest, iEscenario);

    // Dispara
    ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
    ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

    // Determina si es de fogueo
    bool bFogueo = ArmaUtil.ArmaUtil_CheckDisparoDeFogueo(m_InfoDisparo);

    // Determina el destino
    int iEscenarioTarget = iEscenario;

    // Determina si lleva dano especifico
    bool   bDanioEspecifico;
    uint uDanioEspecifico;
    GetDanioEspecifico(m_pBicho, out bDanioEspecifico, out uDanioEspecifico);

    // Notifica puntualmente si el tiro es hacia una posición invisible
    ArmaUtil.ArmaUtil_NotificaBalaEnPos(m_pBicho, m_InfoOrigen.bAsomadoOrigen, CImpacto.TTipoImpacto.PISTOLA, bFogueo, pDest, iEscenarioTarget, bDanioEspecifico, uDanioEspecifico);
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
    // A null descriptor means an unaimed shot, which always hits; only an aimed shot runs the hit
    // test.
    if (pDescriptorPosTarget!=null)
      bImpacto = ArmaUtil.ArmaUtil_TestImpacto_Bicho(pBicho, pDescriptorPosTarget);

    // On a miss, DisparoFallado is given the same descriptor that the hit test used.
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
      bImpacto = ArmaUtil.ArmaUtil_TestImpacto_Dummy(pDummy, pDescriptorPosTarget);;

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
    // The pistol's miss fills the shot info and plays sounds only; no flash is created here,
    // unlike the rifle.
    ArmaUtil.ArmaUtil_SetInfoDisparo_Fallado(m_InfoDisparo, pDescriptorPosTarget);

    // Dispara
    ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
    ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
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
	}
	////

  public override int Serialise(ISavRW _pRW)
  {
    // Stays ERR_NONE unless base.Serialise reports an error; the struct Serialise results are not
    // assigned to it.
    int iERR = Base.RET_OK;
    {
      // On load, everything is cleared first so no state from the previous shot mixes with the
      // loaded values.
      if( _pRW.IsReading() )
      {
        // Borra las variables
        BorraVars();
			}
    
      // The base data comes first in the stream; writing and reading must keep the same order.
      iERR = base.Serialise( _pRW );
  
      if ( IsOk() && iERR==Base.RET_OK )
      {
        if (_pRW.IsReading())
        {
          m_pRandom = new CRandom();
          m_pRandom.Init( m_pBicho.GetToken() );
        }

        // Origin, then shot, then sounds: this order is part of the save format and must match on
        // load and save.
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
    // A new impact object is built for each hit, so settings never carry over from the previous
    // shot.
    CImpacto Impacto = new CImpacto();
    ConfiguraImpacto(Impacto,pBicho);
    ArmaUtil.ArmaUtil_ComunicaImpacto(pInfoOrigen, pInfoDisparo, Impacto);
	}
  ////
  private void ComunicaImpacto_Dummy( TAUT_InfoOrigen pInfoOrigen, TAUT_InfoDisparo pInfoDisparo, CDummy     pDummy  )
  {
    // Comunica estar impactado con el protagonista
    ComunicaImpacto_Bicho(pInfoOrigen, pInfoDisparo, pDummy.GetBicho());
	}
	////

  private string GetFogonazoRes()
  {
    // Determina el número de ejemplares
    int iTotal = s_pszRandomFogonazo.Length;

    //-----------------

    uint r = m_pRandom.GetRandUnsigned((uint)(iTotal-1),0);  
 
    // The upper bound passed is the count minus one (2 for the three names), and the result
    // indexes the array directly, so the bound must change with the array.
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
      uSon = SHOOT.Aliado_GetFliPistola();
    else
    if (pBicho.GetTipoBando()==TipoBando.TBA_ALEMAN)
      // Robado del aleman
      uSon = SHOOT.Aleman_GetFliPistola();

    // Retorno
    return uSon;
  }
  ////


  private void GetDanioEspecifico(CBicho pBicho, out bool pbDanioEspecifico, out uint puDanioEspecifico)
  {
    // Parte de la consideración no hay valor específico
    pbDanioEspecifico = false;
    // These outputs are always assigned before the side check, so callers get false/0 for any
    // non-ALEMAN side.
    puDanioEspecifico = 0;
    
    // Si el disparo lo ha hecho un bicho de bando alemán, se le poma un daño
    if (pBicho.GetTipoBando()==TipoBando.TBA_ALEMAN)
    {
      // Asume que hay dano específico
      pbDanioEspecifico = true;

      // Determina el valor del dano
      puDanioEspecifico = SHOOT.Aleman_GetDanioImpactoPistola();
    }
  }
  ////

  private void ConfiguraImpacto( CImpacto pImpacto, CBicho pBicho, ref bool pbHayDanioEspecifico)
  {
    // This variant exposes only the flag; the damage value is discarded.
    uint uValorDanioEspecifico=0;
    ConfiguraImpacto(pImpacto,pBicho,out pbHayDanioEspecifico,out uValorDanioEspecifico);
  }

  /// <summary>
  /// This variant is used on hits; the flag and the value are discarded after the impact is
  /// configured.
  /// </summary>
  private void ConfiguraImpacto( CImpacto pImpacto, CBicho pBicho)
  {
    uint uValorDanioEspecifico=0;
    bool bHayDanioEspecifico = false;
    ConfiguraImpacto(pImpacto,pBicho,out bHayDanioEspecifico,out uValorDanioEspecifico);
  }


  /// <summary>
  /// The damage is taken from the shooter (m_pBicho), not from the target passed in; the target is
  /// not used here.
  /// </summary>
  private void ConfiguraImpacto( CImpacto pImpacto, CBicho pBicho, out bool pbHayDanioEspecifico, out uint puDanioEspecifico)
  {
    bool bHayDanioEspecifico = false;
    uint uValorDanioEspecifico = 0;

    // Con la propia funcion de disparo (directa) determina el dano especifico
    GetDanioEspecifico(m_pBicho,out bHayDanioEspecifico,out uValorDanioEspecifico);

    // Configura el impacto
    pImpacto.Set(CImpacto.TTipoImpacto.PISTOLA);
    
    // Ajusta valores especificos, si los hay
    if (bHayDanioEspecifico)
    {
        // The uint damage is cast to int for SetDano; a value above int.MaxValue would turn
        // negative.
        pImpacto.SetDano((int)uValorDanioEspecifico);
		}

    // Los parámetros de salida con los valores de referencia
    pbHayDanioEspecifico = bHayDanioEspecifico;
    puDanioEspecifico = uValorDanioEspecifico;
  }
  ////

  private int miSav(ISavRW _pRW)
  {
    // A presence flag is written first. On load it decides whether a random generator is created
    // and then read.
    if (_pRW.savType(m_pRandom!=null))
    {
      if (_pRW.IsReading())
        m_pRandom = new CRandom();

      m_pRandom.Serialise(_pRW);
     }

		// Always returns 0, whatever the stream does.
		return 0;
  }
	////
	
	/*______MIEMBROS_________________________________________________________*/

  private static readonly string[] s_pszRandomFogonazo = { "BalaExpl_1_1", "BalaExpl_2_1", "BalaExpl_3_1"};
	
	// Miembros Privados
	
  protected void BorraVars()
  {
		// The base is cleared first, then the shot structs are reset in place. They are allocated
		// once per instance and never replaced.
		base.BorraVars();

    ArmaUtil.ArmaUtil_SetInfoOrigen_Null(m_InfoOrigen);
    ArmaUtil.ArmaUtil_SetInfoDisparo_Null(m_InfoDisparo);
    ArmaUtil.ArmaUtil_SetSonidosDisparo_Null(m_SonidosDisparo);
		
    // The flash reference is only dropped here, not destroyed; destruction happens in LiberaVars.
    m_pRandom     = null;
    m_pVSG_Fogonazo = null;
	}
	////
  
  protected void LiberaVars()
  {
    // Delega en miembros
    m_pRandom     = null;

    // The effect is destroyed through ref, so the field is updated before BorraVars runs.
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
	
  /// <summary>
  /// These three structs are reused for every shot, so each shot overwrites the previous shot's
  /// data.
  /// </summary>
  private TAUT_InfoOrigen    m_InfoOrigen    = new TAUT_InfoOrigen   ();
  private TAUT_InfoDisparo   m_InfoDisparo   = new TAUT_InfoDisparo  ();
  private TAUT_SonidosDisparo  m_SonidosDisparo = new TAUT_SonidosDisparo();
};
