using System;

using UnityEngine;

// ---------------------------------------------------------------------------------
public class CPuertaCorrediza : CCompor {

  // --- Miembros ---
  // -- Constantes --
  private const int RENDERVOL_NUM_VERTICES = 4;
  private const int NUM_CHORROS_PARTICULAS = 5;
  private const float RADIO_VOL_PARTICULAS = 30.0f;
  private const float ANCHO_MITAD_PUERTA = 5.0f;
  private const float ALTURA_VOL_PARTICULAS = 90.0f;
  private const int TIEMPO_VIDA_CHISPA = 3;
  private const float LONGITUD_CHISPA = 3.5f;

  // Informacion para la instancia
  private string    m_szAnim_A;
  private string    m_szAnim_B;
  private string    m_szPuertaQueSeCierra;  // La puerta que debe bloquearse al abrir la puerta corredera

  private int       m_iEstado;
  private TVector3  m_vPosA;
  private TVector3  m_vPosB;
  private TVector3  m_vVelA;
  private TVector3  m_vVelB;
  private uint      m_uNumFrames;
  private uint      m_uFrameActual;
  private uint      m_uNumFachadasAsociadas;
  private float     m_fDistRec;
  private float     m_fAltura;
  private float     m_fGrosor;
  private bool      m_bAbierta;
  private bool      m_bDoble;
  private bool      m_bEnganchadas;
  private bool      m_bMoverHaciaB;
  private bool      m_bEmpiezaAbierta;
  private bool      m_bHojasOclusoras;   // Suelen estar en entrenudos corredores donde no deberia haber oclusion

  // Informacion sobre la puerta para ser usada por la cámara
  private TInfoPuertaCorrediza m_Info = new TInfoPuertaCorrediza();

  // Sectores por donde pasan tanto los animadores (animaciones) como los volumenes de colision
  private CLinkedListPtr<TSector> m_SectoresDebajo = new CLinkedListPtr<TSector>();
  private CLinkedListPtr<TSector> m_SectoresEscape = new CLinkedListPtr<TSector>();
  private CLinkedListPtr<TSector> m_SectoresDebajoAbierta = new CLinkedListPtr<TSector>();
  private CLinkedListPtr<TSector> m_SectoresEscapeAbierta = new CLinkedListPtr<TSector>();

  // Iteradores de sectores
  private CLinkedListPtrIterator<TSector> m_TSector_Iter = new CLinkedListPtrIterator<TSector>();
  private CLinkedListPtrIterator<TSector> m_iSecsDebajoAbierta_Iter = new CLinkedListPtrIterator<TSector>();
  private CLinkedListPtrIterator<TSector> m_iSecsEscapeAbierta_Iter = new CLinkedListPtrIterator<TSector>();

  // Animadores  
  private CAnm2D    m_pAnim_A;
  private CAnm2D    m_pAnim_B;

  // Volumenes de colisión
  private TVolColEspecial   m_pVolCol_A;
  private TVolColEspecial   m_pVolCol_B;

  // Particulas electricas
  private CGestorParticulas  m_pParticulasChispa;
  private CRandom            m_Randomizer = new CRandom();

  // Estructura de chispas
  private class TChispa
  {
    public bool     bVisible;
    public uint     uID;
    public uint     uTiempoVida;
    public uint     uTiempoAparicion;
    public uint     uTick;
  };

  private CLinkedList<TChispa> m_Chispas = new CLinkedList<TChispa>();

  // Fachadas
  private uint[]    m_apFachadasAsociadas;

  // Estados (máquina de estados para la puerta)
  private const int ST_NADA    = 0;
  private const int ST_MOVIENDO = 1;

  // --- Métodos ---
  public CPuertaCorrediza() {

  }

  public override Int32 Init( CMsb _pMsb ) {
    this.End();

    // Limpiamos variables
    BorraVars();
    
    // Init base
    if( base.Init( _pMsb ) != 1) {
      m_bOk = this.init( _pMsb );
      if( !m_bOk ) {
        base.End();
      }
    }
    
    return m_bOk ? 0 : 1;
  }

  // Metodo para hacer la inicalizacion de tipo postinitializador. Cuando todos los
  // bichos estén creados.
  public override void PostInit() {
    CFlags pPuertaFlags = Globals.g_pMundo.GetModifDatPostInit().GetFlagsPuerta( m_pBicho.GetToken() );
    m_Info.bElectrificable = pPuertaFlags.IsSetFlagNum( (int)TFlagsPuerta.pues_ElectrificableActiva );
    m_Info.bElectrificada  = pPuertaFlags.IsSetFlagNum( (int)TFlagsPuerta.pues_ElectrificableElectrificada );

    // Obtenemos el vector de movimiento
    GlobalMembers.SubVector(ref m_vVelA, m_vPosB, m_vPosA);

    // Calculamos el ángulo y distancia para la puerta (necesario para inicializar animador y vols de colision)
    if( m_fDistRec == 0 ) {
      m_fDistRec = GlobalMembers.ModVector( m_vVelA );
    }
    if( m_bDoble ) {
      // Each leaf of a double door travels half the distance. Example: A to B is 40 units, so each
      // leaf travels 20.
      m_fDistRec *= 0.5f;
    }

    GlobalMembers.NormalizeVector(ref m_vVelA);
    // Per-frame velocity is distance over frame count. Example: 20 units in VEL_REC 10 gives 2
    // units per frame. VEL_REC must be non-zero or this divides by zero.
    GlobalMembers.ScaleVector(ref m_vVelA, m_vVelA, m_fDistRec / m_uNumFrames);
    if( m_bDoble ) {
      // The second leaf moves opposite to the first, so the two leaves part from the middle.
      GlobalMembers.ScaleVector(ref m_vVelB, m_vVelA, -1.0f);
      // Linked leaves move the same way: one leaf is set to twice the other's speed (and the
      // other's direction), so it covers the full span while the other covers half.
      if( m_bEnganchadas ) {
        if( m_bMoverHaciaB ) {
          GlobalMembers.ScaleVector(ref m_vVelA, m_vVelB, 2.0f);
        }
        else {
          GlobalMembers.ScaleVector(ref m_vVelB, m_vVelA, 2.0f);
        }
      }
    }

    TAngulo tAng = new TAngulo();
    tAng.SetFromVector( m_vPosB.x - m_vPosA.x,
                        m_vPosB.y - m_vPosA.y );

    init_animadores( tAng );
    init_vols_colision( tAng );

    CMapa pMapa = Globals.g_pMundo.GetMapaSectoresById( m_pBicho.m_nEscenario );

    // Las puertas dobles estan enganchadas:
    // La posición de B es la posición de A + vector de movimiento de A 
    if (m_bDoble && m_bEnganchadas)
    {
        TVector3 vMovimiento = new TVector3();
        GlobalMembers.SubVector(ref vMovimiento, m_vPosB, m_vPosA);
        GlobalMembers.NormalizeVector(ref vMovimiento);
        // Perpendicular to the travel direction in the XY plane. Leaf B is moved sideways by two
        // thicknesses plus 0.1 so its volume sits beside leaf A instead of overlapping it.
        TVector3 vMovimientoAux = new TVector3(-vMovimiento.y, vMovimiento.x, vMovimiento.z); 

        if (m_bMoverHaciaB)
            GlobalMembers.ScaleVector(ref vMovimientoAux, vMovimientoAux, (2.0f * m_fGrosor + 0.1f) * -1.0f);
        else
            GlobalMembers.ScaleVector(ref vMovimientoAux, vMovimientoAux, (2.0f * m_fGrosor + 0.1f) * 1.0f);

        // This must run before m_vPosB is updated, because mueve_volumenes falls back to the old
        // origin when the new position has no sector.
        mueve_volumenes(pMapa, m_pAnim_B, m_pVolCol_B, m_vPosB, vMovimientoAux);
        GlobalMembers.AddVector(ref m_vPosB, m_vPosB, vMovimientoAux);
    }

    // Primero insertamos el sector donde se encuentra el bicho, por si no se inserta
    // desde el archivo de texto.
    if( !m_SectoresDebajo.EstaInsertado( m_pBicho.GetSector() ) ) {
      m_SectoresDebajo.InsUltimo( m_pBicho.GetSector() );
    }

    // Si la puerta empieza abierta, actualizamos valores
    if( m_bEmpiezaAbierta ) {
      m_bAbierta = true;
      // Starting open, velocities are reversed so the next switch message (which reverses them
      // again) closes the door. The leaves are then moved the full stroke, velocity times frame
      // count.
      GlobalMembers.ScaleVector(ref m_vVelA, m_vVelA, -1.0f);
      GlobalMembers.ScaleVector(ref m_vVelB, m_vVelB, -1.0f);

      TVector3 vInc = m_vVelA;
      GlobalMembers.ScaleVector(ref vInc, m_vVelA, m_uNumFrames);

      mueve_volumenes( pMapa, m_pAnim_A, m_pVolCol_A, m_vPosA, vInc ); // Ponemos los volumenes en su sitio
      if( m_bDoble ) {
        GlobalMembers.ScaleVector(ref vInc, m_vVelB, m_uNumFrames);
        mueve_volumenes( pMapa, m_pAnim_B, m_pVolCol_B, m_vPosB, vInc );
      }
    }
    
    // Electrificable
    if (m_Info.bElectrificable)
      init_particulas();

    // Every setup path ends here, so sectors, volumes, facades and the linked door match the
    // starting open or closed state.
    this.refleja_estado_puerta();
  }

  // Método para destruir la instancia de la clase.
  public override void End() {
    if( IsOk() ) {
      LiberaVars();
      base.End();
    }
  }

  public override void Run() {
    switch( m_iEstado ) {
      case ST_MOVIENDO: 
        this.run_moviendo();
        break;
    }

    // Sparks only run while the door is both electrifiable and electrified; m_pParticulasChispa
    // exists only when electrifiable.
    if( m_Info.bElectrificable && m_Info.bElectrificada ) {
      run_fx_electricidad();
    }
  }

  public override void RecibeMensaje( Int32 _iMsg, System.Object objParam ) {
    // The parameter is optional; when it is not a MsgTypeContainer the switch handlers just skip
    // reporting back.
    MsgTypeContainer pbHePodidoHacerlo = objParam as MsgTypeContainer;
    TMensaje msgMessage = (TMensaje)_iMsg;
    switch( msgMessage ) {
      case TMensaje.MSG_TE_ELECTRIFICO :
        on_electrificar(true);
        break;
      case TMensaje.MSG_TE_DESELECTRIFICO :
        on_electrificar(false);
        break;
      case TMensaje.MSG_APAGATE:
        on_interruptor(false, pbHePodidoHacerlo);
        break;
      case TMensaje.MSG_ENCIENDETE:
        on_interruptor(true, pbHePodidoHacerlo);
        break;
      default:
        break;
    }

  }

  public override Int32 Attach( CBicho _pBicho ) {
    Int32 iDev = base.Attach( _pBicho );

    // 1 is the failure code in this class's Init methods, so the door type and info are only
    // registered on success.
    if( iDev != 1 ) {
      m_pBicho.SetTipoBicho( TipoBicho.TPB_PUERTA_CORREDIZA, m_Info );
    }

    return iDev;
  }

  public override void Detach() {
    base.Detach();
  }

  // Método para borrar las variables de la clase
  public void BorraVars() {
    m_iEstado           = ST_NADA;
    m_vPosA             = TVector3.Zero;
    m_vPosB             = TVector3.Zero;
    m_fDistRec          = 0.0f;
    m_fAltura           = 0.0f;
    m_fGrosor           = 0.0f;
    m_bDoble            = false;
    m_pAnim_A           = null;
    m_pAnim_B           = null;
    m_pVolCol_A         = null;
    m_pVolCol_B         = null;
    m_szAnim_A          = "";
    m_szAnim_B          = "";
    m_szPuertaQueSeCierra = "";
    m_bEnganchadas      = false;
    m_bMoverHaciaB      = false;
    m_bAbierta          = false;
    m_vVelA              = TVector3.Zero;
    m_vVelB              = TVector3.Zero;
    m_uNumFrames         = 0;
    m_uFrameActual       = 0;   
    m_bHojasOclusoras   = false;
    m_bEmpiezaAbierta   = false;
    m_pParticulasChispa  = null;
    m_uNumFachadasAsociadas = 0;
    m_apFachadasAsociadas = null;
    m_Info.bElectrificable           = false;
    m_Info.bElectrificada            = false;
  }

  public void LiberaVars() {
    

    if (m_pVolCol_A != null)
    {
      Globals.g_pMundo.UnregVolColisionEspecial(m_pVolCol_A);
      m_pVolCol_A.pVolCol = null;
      m_pVolCol_A = null;
      m_pAnim_A = null;
    }
    
    // Leaf B is released only for double doors, matching when it is created.
    if (m_bDoble && m_pVolCol_B != null)
    {
      Globals.g_pMundo.UnregVolColisionEspecial(m_pVolCol_B);
      m_pVolCol_B.pVolCol = null;
      m_pVolCol_B = null;
      m_pAnim_B = null;
    }
    

    // The iterator removes the current node and moves on, so this loop empties the spark list.
    CLinkedListIterator<TChispa> lliNodoChispa = new CLinkedListIterator<TChispa>(m_Chispas, true);
    while (!lliNodoChispa.IsAtEnd)
    {
      lliNodoChispa.BorraAct();
    }
    


    if (m_pParticulasChispa != null)
    {
      m_pParticulasChispa = null;
    }

    if (m_apFachadasAsociadas != null)
    {      
       m_apFachadasAsociadas = null;
    }
  }

  public Int32 Sav( ISavRW _pRW ) {
    _pRW.savSerialiseInstance<CAnm2D>(ref m_pAnim_A);
    _pRW.savSerialiseInstance<CAnm2D>(ref m_pAnim_B);

    _pRW.savSerialiseInstance<TVolColEspecial>(ref m_pVolCol_A);
    _pRW.savSerialiseInstance<TVolColEspecial>(ref m_pVolCol_B);

    return 0;
  }

  private bool init(CMsb _pMsb) {

    bool bDev = true;

    // Leemos los puntos
    _pMsb.FindKeyedVector3("PUNTO_A", ref m_vPosA);
    _pMsb.FindKeyedVector3("PUNTO_B", ref m_vPosB);

    // Leemos si tenemos que lanzar dos puertas
    m_bDoble           = _pMsb.FindKeyedBool("DOBLE", false);

    // Leemos si las puertas van enganchadas 
    if (m_bDoble)
    {
      m_bEnganchadas     = _pMsb.FindKeyedBool("ENGANCHADAS", false);

      // Leemos en caso de venir enganchadas hacia donde deberia de moverse la puerta
      if (m_bEnganchadas)
      {
        m_bMoverHaciaB     = _pMsb.FindKeyedBool("MOVER_HACIA_B", false);
      }
      
    }

    // Leemos la distancia recorrida
    m_fDistRec         = _pMsb.FindKeyedFloat("DIST_REC", 0.0f);

    // Leemos la velocidad de desplazamiento
    m_uNumFrames       = (uint)_pMsb.FindKeyedInt("VEL_REC", 0);

    // Animación de la puerta
    m_szAnim_A         = _pMsb.FindKeyedStr("ANIM_A", "");
    if (m_bDoble)
    {
      m_szAnim_B         = _pMsb.FindKeyedStr("ANIM_B", "");
    }

    // Altura sobre el suelo a la que viajará la puerta
    m_fAltura          = _pMsb.FindKeyedFloat("ALTURA",  0.0f);

    m_fGrosor          = _pMsb.FindKeyedFloat("GROSOR",  0.0f);

    m_bHojasOclusoras  = _pMsb.FindKeyedBool("HOJAS_OCLUSORAS", false); 
    
    // Busca si la puerta es una exterior. Como nos estamos asegurando de que la puerta 
    // que se pone operativa esta en el mapa de sectores que hay per se, esto cambia. La
    // busqueda la hacemos de la misma forma que se hace en CAbrirPuerta::init, recibiendo
    // el token del la puerta al cerrarse.
    m_szPuertaQueSeCierra = _pMsb.FindKeyedStr("PUERTA_ASOCIADA", "");

    // Si alguno de los MSBs que contienen los datos relativos a sectores y su escape
    // no existe, no usamos la lista de sectores.
    CMsb pSectoresDebajo            = _pMsb.FindKey("SECTORES_DEBAJO");
    CMsb pSectoresEscape            = _pMsb.FindKey("SECTORES_ESCAPE");
    CMsb pSectoresDebajoAbierta     = _pMsb.FindKey("SECTORES_DEBAJO_ABIERTA");
    CMsb pSectoresEscapeAbierta     = _pMsb.FindKey("SECTORES_ESCAPE_ABIERTA");

    // Requires an ESCENARIO key; FindKey returning null here would fail before any sector list is
    // read.
    CMapa pMapa = Globals.g_pMundo.GetMapaSectoresByName( _pMsb.FindKey( "ESCENARIO" ).GetStr() );

    // Ponemos sectores
    if( pSectoresDebajo != null && pSectoresEscape != null) {
      mete_sectores_en_lista( pMapa, pSectoresDebajo, m_SectoresDebajo, true );
      mete_sectores_en_lista( pMapa, pSectoresEscape, m_SectoresEscape, false );
    }

    // Ponemos sectores de debajo de la puerta abierta y los de escape
    if( pSectoresDebajoAbierta != null && pSectoresEscapeAbierta != null) {
      mete_sectores_en_lista( pMapa, pSectoresDebajoAbierta, m_SectoresDebajoAbierta, true );
      mete_sectores_en_lista( pMapa, pSectoresEscapeAbierta, m_SectoresEscapeAbierta, false );
    }   
    
    // Comprueba si la puerta empieza abierta
    m_bEmpiezaAbierta = _pMsb.FindKeyedBool( "EMPIEZA_ABIERTA", false );

    // Electrificable
    m_Info.bElectrificable = false;
    // Electrification is always off here; PostInit reads the real flags from the world's door
    // flags.
    m_Info.bElectrificada  = false;

    // Para poder empezar electrificada, debe empezar cerrada forzosamente
    if (m_Info.bElectrificada && m_bEmpiezaAbierta)
      m_Info.bElectrificada = false;

    // Array de fachadas a modificar y numero de fachadas a modificar
    CMsb pFachadasAsociadas = _pMsb.FindKey("FACHADAS");
    if (pFachadasAsociadas != null )
    {
      // Miramos cuantas fachadas hay
      m_uNumFachadasAsociadas = (uint)pFachadasAsociadas.GetNumIndexed();
      if (m_uNumFachadasAsociadas != 0)
      {
        // Reservamos memoria necesaria
        m_apFachadasAsociadas = new uint[m_uNumFachadasAsociadas];
        if (m_apFachadasAsociadas != null)
        {
          // Rellenamos array con tokens de fachadas
          for (uint uIterador = 0; uIterador < m_uNumFachadasAsociadas; uIterador++)
          {
            CMsb pFachadaNueva = pFachadasAsociadas.GetByIndex((Int32)uIterador);

            m_apFachadasAsociadas[uIterador] = (uint)pFachadaNueva.GetInt();
          }
        }
      }
    }

    if (!bDev)
    {
      LiberaVars();
    }
    
    return bDev;
  }

  private bool init_animadores(TAngulo _tAng)
  {
    TVector3 vDir = new TVector3();
    GlobalMembers.SubVector(ref vDir, m_vPosB, m_vPosA);

    TVector2[] apRenderVolRel = new TVector2[RENDERVOL_NUM_VERTICES];
    
    // Animación A
    init_vol( apRenderVolRel, _tAng, false );
    if( crea_animador( m_szAnim_A, m_vPosA, apRenderVolRel, ref m_pAnim_A ) ) {
      if( m_bDoble ) {
        init_vol( apRenderVolRel, _tAng, true);
        crea_animador( m_szAnim_B, m_vPosB, apRenderVolRel, ref m_pAnim_B );
      }
    }

    // Returns true only when every needed leaf has an animator.
    return m_pAnim_A!=null && (!m_bDoble || m_pAnim_B!=null);
  }
  //----------------------------
  private bool init_vols_colision(TAngulo _tAng)
  {
    TVector2[] apRenderVolRel = new TVector2[RENDERVOL_NUM_VERTICES];

    init_vol(apRenderVolRel, _tAng, false);
    if (crea_volcol_especial(m_vPosA, apRenderVolRel, ref m_pVolCol_A))
    {
      if (m_bDoble)
      {
        init_vol(apRenderVolRel, _tAng, true);
        crea_volcol_especial(m_vPosB, apRenderVolRel, ref m_pVolCol_B);
      }
    }
    return (m_pVolCol_A != null) && (!m_bDoble || m_pVolCol_B != null);
  }
  //----------------------------
  private bool init_particulas()
  {
    bool bRetVal = false;

    m_pParticulasChispa = new CGestorParticulas();

    if (m_pParticulasChispa != null)
    {
      m_Randomizer.Init(m_pBicho.GetToken());
      
      m_pParticulasChispa.Init((uint)m_pBicho.m_nEscenario, m_pBicho.GetPos(),
                                m_pBicho.GetAngulo(), NUM_CHORROS_PARTICULAS,
                                RADIO_VOL_PARTICULAS, ALTURA_VOL_PARTICULAS, false);

      TVector3 vInc = new TVector3();
      GlobalMembers.SubVector(ref vInc, m_vPosB ,m_vPosA);
      // Spark spawn points are spaced at a fifth of the door span, one for each of the five
      // streams.
      GlobalMembers.ScaleVector(ref vInc, vInc ,0.2f);
      TVector3 vAux = m_vPosA;
      // Perpendicular to the door in the XY plane, used to scatter sparks across the door
      // thickness.
      TVector3 vDir = new TVector3(-(m_vPosB.y - m_vPosA.y),(m_vPosB.x - m_vPosA.x),0.0f);
      GlobalMembers.NormalizeVector(ref vDir);

      // All sparks share one appearance delay; each later spark starts 2 ticks after the one
      // before, so they flash in sequence.
      uint uTiempoApar= m_Randomizer.GetRandUnsigned(250,75);
      uint uTick = uTiempoApar;

      for (uint uIterador = 0; uIterador < NUM_CHORROS_PARTICULAS; uIterador++)
      {
        TVector3 vPos = new TVector3();
        float fDesplazamiento = m_Randomizer.GetRandFloat(ANCHO_MITAD_PUERTA,-ANCHO_MITAD_PUERTA);
        vPos.x = vDir.x * fDesplazamiento;
        vPos.y = vDir.y * fDesplazamiento;
        // Random height for the spark, between the bounds 4 and ALTURA_VOL_PARTICULAS.
        vPos.z = m_Randomizer.GetRandFloat(ALTURA_VOL_PARTICULAS,4);

        TVector3 vAux2 = new TVector3();
        GlobalMembers.AddVector(ref vAux2, vAux, vPos);

        TVector3 vDirParticula = new TVector3();
        GlobalMembers.SubVector(ref vDirParticula, vAux2 ,vAux);
        GlobalMembers.NormalizeVector(ref vDirParticula);
        GlobalMembers.ScaleVector(ref vDirParticula, vDirParticula, LONGITUD_CHISPA);

        m_pParticulasChispa.SetParticula((Int32)uIterador, 6, vAux2, vDirParticula, 0 ,-1);
        GlobalMembers.AddVector(ref vAux,vAux,vInc);

        TChispa pNuevaChispa = new TChispa();
        if (pNuevaChispa != null)
        {
          pNuevaChispa.uID = uIterador;
          pNuevaChispa.bVisible = false;
          pNuevaChispa.uTiempoVida = TIEMPO_VIDA_CHISPA;
          pNuevaChispa.uTiempoAparicion = uTiempoApar;
          pNuevaChispa.uTick = uTick;

          m_Chispas.InsUltimo(pNuevaChispa);

          uTick += 2;
          // Sparks start hidden; run_fx_electricidad switches them on when their tick count runs
          // out.
          m_pParticulasChispa.DesactivaParticula((Int32)uIterador);
        }
      }
    }
    return(bRetVal);
  }
  //------------------------------
  private void init_vol( TVector2[] _apPoly, TAngulo _tAng, bool _bInverse ) {
    // The polygon is a rectangle along the local X axis with a width of twice m_fGrosor, then
    // rotated by the door angle.
    float fDistAct = GlobalMembers.DistVector( m_vPosA, m_vPosB );

    if( m_bDoble ) {
      fDistAct *= 0.5f;
      // Double leaves cover half the span, less 0.1, leaving a small gap between the two leaves.
      fDistAct -= 0.1f;
    }

    if( _bInverse ) fDistAct *= -1.0f;

    TVector2[] aux = new TVector2[RENDERVOL_NUM_VERTICES]{
                            new TVector2{ x = 0.0f,     y = m_fGrosor },
                            new TVector2{ x = 0.0f,     y = -m_fGrosor },
                            new TVector2{ x = fDistAct, y = -m_fGrosor },
                            new TVector2{ x = fDistAct, y = m_fGrosor } };

    // The inverse leaf points back from B and its vertices are read in reverse order, so the
    // winding stays the same after the sign flip.
    Int32 iInicio = _bInverse ? 3 : 0;
    Int32 iInc    = _bInverse ? -1 : 1;

    Single fAux0, fAux1;
    _tAng.SinCos( out fAux0, out fAux1 );

    for( UInt32 iIterador = 0; iIterador < RENDERVOL_NUM_VERTICES; ++iIterador ) {
      // Standard 2D rotation: SinCos gives the sine first and the cosine second.
      _apPoly[iIterador].x = aux[iInicio].x * fAux1 - aux[iInicio].y * fAux0;
      _apPoly[iIterador].y = aux[iInicio].x * fAux0 + aux[iInicio].y * fAux1;
      iInicio += iInc;
    }
  }

  private void run_moviendo() {

    // m_uFrameActual counts the frames left; at zero the movement is finished and the end-of-move
    // handlers run once.
    if (m_uFrameActual != 0)
    {
      // Obtenemos el mapa de sectores
      CMapa pMapaSec = Globals.g_pMundo.GetMapaSectoresById(m_pBicho.m_nEscenario);

      if (pMapaSec != null)
      {
      
                  mueve_volumenes(pMapaSec, m_pAnim_A, m_pVolCol_A, m_vPosA, m_vVelA);
                  if (m_bDoble)
                  {
                      mueve_volumenes(pMapaSec, m_pAnim_B, m_pVolCol_B, m_vPosB, m_vVelB);
                  }

                  m_uFrameActual--;
      }
    }
    // AQUI -> ANIMACION COMPLETADA
    else
    {
      m_iEstado = ST_NADA;

      // m_bAbierta was already flipped when the movement began, so it holds the destination state.
      if (!m_bAbierta) on_despues_de_cerrarse();
      else on_despues_de_abrirse();

      on_despues_de_abrirse_o_cerrarse();
    }
  }

  private void run_fx_electricidad()
  {
    // Spark timers advance only on ticks when the particles were drawn, so the flicker pauses
    // while they are not visible.
    if (m_pParticulasChispa.FueDibujadoElUltimoTick())
    {
      // Simular parpadeo como el de screen manager
      // Si la puerta no esta electrificada, y el gestor llega a su fin, no continuamos
      if (m_Info.bElectrificada || (!m_pParticulasChispa.IsFinished()))
      {
        // Recorremos lista de chispas
        CLinkedListIterator<TChispa> lliNodoChispa = new CLinkedListIterator<TChispa>(m_Chispas, true);
        for (; !lliNodoChispa.IsAtEnd; lliNodoChispa++)
        {
          TChispa pEntradaChispa = (TChispa)lliNodoChispa;

          if (pEntradaChispa.uTick != 0)
            pEntradaChispa.uTick--;
          else
          {
            if (pEntradaChispa.bVisible)
            {
              m_pParticulasChispa.DesactivaParticula((Int32)pEntradaChispa.uID);
              // A spark that has just hidden waits uTiempoAparicion ticks and comes back at a new
              // random height. A shown spark stays visible for uTiempoVida ticks.
              pEntradaChispa.uTick = pEntradaChispa.uTiempoAparicion;

              // Obtenemos posicion
              TInfoParticula pInfo = m_pParticulasChispa.GetInfoParticula(pEntradaChispa.uID);
              if (pInfo != null)
              {
                // Pasamos nueva posicion
                TVector3 vPos = pInfo.vPos;
                vPos.z = m_Randomizer.GetRandFloat(ALTURA_VOL_PARTICULAS, 4);

                m_pParticulasChispa.UpdatePosParticula((Int32)pEntradaChispa.uID, vPos);
              }            
            }
            else
            {
              m_pParticulasChispa.ActivaParticula((Int32)pEntradaChispa.uID);
              pEntradaChispa.uTick = pEntradaChispa.uTiempoVida;
            }

            pEntradaChispa.bVisible = !pEntradaChispa.bVisible;
          }
        }

        m_pParticulasChispa.Run();
      }
    }
  }

  private void on_interruptor(bool _bAbrir, MsgTypeContainer _pbHePodidoHacerlo) {
    bool bHePodidoHacerlo = false;

    // An electrified door ignores switch messages and reports failure.
    if( ( !m_Info.bElectrificable ) || ( !m_Info.bElectrificada ) ) {
      if( _bAbrir != m_bAbierta ) {
        // Los sectores por donde pasa la puerta se marcan desde que se inicia la animacion
        if( !hay_esquivables_en_sectores( m_bAbierta ? m_SectoresDebajo : m_SectoresDebajoAbierta ) ) {
          set_proximamente_intransitables( true, m_bAbierta ? m_SectoresDebajo : m_SectoresDebajoAbierta );

          // Cambiamos el estado de la puerta
          m_bAbierta = !m_bAbierta;
          if( m_bAbierta && ( m_iEstado != ST_MOVIENDO ) ) {
            // Opening is reflected at once. Closing is reflected only when the motion ends, in
            // on_despues_de_cerrarse.
            refleja_estado_puerta();  // Avisamos de que esta abierta lo antes posible
          }

          // Invertimos el movimiento de la puerta
          GlobalMembers.ScaleVector(ref m_vVelA, m_vVelA, -1.0f);
          GlobalMembers.ScaleVector(ref m_vVelB, m_vVelB, -1.0f);
          m_iEstado = ST_MOVIENDO;
          // Reversing mid-motion keeps the distance already covered. Example: with 10 frames and 3
          // still left, the reversed move takes 7 frames.
          m_uFrameActual = m_uNumFrames - m_uFrameActual;
                
          // Notificamos esquivable
          Globals.g_pMundo.NotificaNuevoVolEspEsquivable( m_pVolCol_A );
          if( m_bDoble ) Globals.g_pMundo.NotificaNuevoVolEspEsquivable( m_pVolCol_B );

          bHePodidoHacerlo = true;
        }
      }
    }

    // Si nos han pasado parametro
    if( _pbHePodidoHacerlo != null ) {
      _pbHePodidoHacerlo.m_bool = bHePodidoHacerlo;
    }

  }

  private void on_electrificar(bool _bElectrificar) {

    m_Info.bElectrificada = _bElectrificar;

  }

  private void on_despues_de_abrirse() {    
    // TOHIS|OFF
    set_proximamente_intransitables( false, m_SectoresDebajoAbierta );
  }

  private void on_despues_de_cerrarse() {     
    this.refleja_estado_puerta();
    
    // TOHIS|OFF
    set_proximamente_intransitables( false, m_SectoresDebajo );
  }

  private void on_despues_de_abrirse_o_cerrarse() {    
    // -SEE|OFF
    Globals.g_pMundo.NotificaEliminacionVolEspEsquivable( m_pVolCol_A );
    if( m_bDoble ) Globals.g_pMundo.NotificaEliminacionVolEspEsquivable( m_pVolCol_B );
  }

  // Se encarga de reflejar el estado de la puerta en sectores, volúmenes de colisión y fachadas.
  private void refleja_estado_puerta() {
    refleja_flags_sector();
    refleja_flags_volumenes();
    refleja_flags_fachadas();
    refleja_bloqueo_puerta_asociada();
  }

  // Flags de sector afectados
  private void refleja_flags_sector() {
    CCambiaSectores pCambiaSec = Globals.g_pMundo.GetCambiaSectores();
    if (pCambiaSec != null)
    {
      // Puerta está abierta, los sectores de abiertas estarán abiertos, quitamos flag de cerrada y flag de ocluir si procede
      if (m_bAbierta)
      {
        m_TSector_Iter.Set(m_SectoresDebajo, true);
        while (!m_TSector_Iter.IsAtEnd)
        {
          TSector pSec = (TSector)m_TSector_Iter;
          pCambiaSec.ActivaFlags(pSec, TSECS.TSEC_NOTRANSITABLE);
          if (m_bHojasOclusoras)
          {
            pCambiaSec.DesactivaFlags(pSec, TSECS.TSEC_OCCLUDER);
          }
          m_TSector_Iter++;
        }
        m_TSector_Iter.End();

        m_iSecsDebajoAbierta_Iter.Set(m_SectoresDebajoAbierta, true);
        m_iSecsEscapeAbierta_Iter.Set(m_SectoresEscapeAbierta, true);
        // The escape iterator advances together with the under iterator and is not checked for its
        // end, so the escape list must be at least as long as the under list.
        while ((!m_iSecsDebajoAbierta_Iter.IsAtEnd))
        {
          TSector pSecSolido = (TSector)m_iSecsDebajoAbierta_Iter;
          TSector pSecEscape = (TSector)m_iSecsEscapeAbierta_Iter;
          // Each solid sector is registered with its matching escape sector, in list order.
          Globals.g_pMundo.RegistraSectorConBichos(pSecSolido, pSecEscape, (m_bHojasOclusoras ? TSECS.TSEC_OCCLUDER : TSECS.TSEC_NOTHING), TSECS.TSEC_NOTRANSITABLE);
          m_iSecsDebajoAbierta_Iter++;
          m_iSecsEscapeAbierta_Iter++;
        }
        m_iSecsDebajoAbierta_Iter.End();
        m_iSecsEscapeAbierta_Iter.End();
      }
      // Puerta está cerrada, los sectores de cerradas estarán activos, si procede reflejamos flags de ocluir
      else
      {
        // These reuse the open-door iterators, but here they walk the closed-door lists.
        m_iSecsDebajoAbierta_Iter.Set(m_SectoresDebajo, true);
        m_iSecsEscapeAbierta_Iter.Set(m_SectoresEscape, true);
        while ((!m_iSecsDebajoAbierta_Iter.IsAtEnd))
        {
          TSector pSecSolido = (TSector)m_iSecsDebajoAbierta_Iter;
          TSector pSecEscape = (TSector)m_iSecsEscapeAbierta_Iter;
          Globals.g_pMundo.RegistraSectorConBichos(pSecSolido, pSecEscape, (m_bHojasOclusoras ? TSECS.TSEC_OCCLUDER : TSECS.TSEC_NOTHING), TSECS.TSEC_NOTRANSITABLE);
          m_iSecsDebajoAbierta_Iter++;
          m_iSecsEscapeAbierta_Iter++;
        }
        m_iSecsEscapeAbierta_Iter.End();
        m_iSecsDebajoAbierta_Iter.End();

        m_TSector_Iter.Set(m_SectoresDebajoAbierta, true);
        while (!m_TSector_Iter.IsAtEnd)
        {
          TSector pSec = (TSector)m_TSector_Iter;
          pCambiaSec.ActivaFlags(pSec, TSECS.TSEC_NOTRANSITABLE);
          if (m_bHojasOclusoras)
          {
            pCambiaSec.DesactivaFlags(pSec, TSECS.TSEC_OCCLUDER);
          }
          m_TSector_Iter++;
        }
        m_TSector_Iter.End();
        
      }
    }
  }

  // Flags de volumenes de colision
  private void refleja_flags_volumenes() {

    // Lo mas facil es crear las mascaras de volumenes y ponerlas en los volumenes
    uint uFlags;

    if (m_bAbierta) // La puerta esta abierta
    {
      // Solid ON por defecto
      uFlags = 1;

      // Nos fijamos ahora en el OCCLUDER 2
      if (m_bHojasOclusoras)
      {
        uFlags = uFlags | 2;
      }

      // Actualizamos el flag de VolColEspecial
      m_pVolCol_A.UpdateFlags(uFlags);

      if (m_bDoble)
      {
        m_pVolCol_B.UpdateFlags(uFlags);
      }
    }
    else                          // La puerta esta cerrada
    {
      // Solid OFF por defecto

      // Nos fijamos ahora en el OCCLUDER 2
      uFlags = (uint)(m_bHojasOclusoras ? TVolColEspecial.EFlags.FL_OCLUSOR : TVolColEspecial.EFlags.FL_CLEAR);

      // Actualizamos el flag de VolColEspecial
      m_pVolCol_A.UpdateFlags(uFlags);

      if (m_bDoble)
      {
        m_pVolCol_B.UpdateFlags(uFlags);
      }
    }
  }

  private void refleja_flags_fachadas() {
    for (uint uiFachada = 0; uiFachada < m_uNumFachadasAsociadas; uiFachada++)
    {
      // Obtenemos la fachada y se la pasamos
      CFachada pFachada = Globals.g_pMundo.FindFachadaPorIdNoConst(m_apFachadasAsociadas[uiFachada]);
      if (pFachada != null)
      {
        // Facades are walkable only while the door is closed.
        pFachada.SetTransitable(!m_bAbierta);
      }
    }
  }

  // Aqui se encierra a una puerta (en este caso a la puerta dentro de la casa del ecologista "puerta_sector")
  private void refleja_bloqueo_puerta_asociada() {
    if (m_szPuertaQueSeCierra.Length > 0)
    {
      CBicho pBichoAEncerrar = Globals.g_pMundo.GetBichoPorToken( m_szPuertaQueSeCierra, true );
      if ((pBichoAEncerrar != null) && (pBichoAEncerrar.GetTipoBicho() == TipoBicho.TPB_PUERTASECTOR))
      {
        // While this door is open, the linked sector door is held fixed; when this door closes, it
        // is released. Only doors of type TPB_PUERTASECTOR are affected.
        if (m_bAbierta)
          pBichoAEncerrar.RecibeMensaje((int)TMensaje.MSG_FIJADTE, null);
        else
          pBichoAEncerrar.RecibeMensaje((int)TMensaje.MSG_LIBERATE, null);
      }
    }    
  }

  // Pone la lista de sectores pasada por parámetros como la lista de sectores de la instancia actual.
  // La lista de sectores MSB se supone que estará relacionada con el mapa de sectores pasado por
  // parámetros.
  // Pasamos el mapa de sectores en caso de que lo pueda reutilizar
  private void mete_sectores_en_lista( CMapa _pMap, 
                    CMsb _pListaSectores, CLinkedListPtr<TSector> _ListaSectores, bool _bMarcar ) {

    // Numeros de sectores que van a haber en la secuencia
    Int32 iNumSecject = _pListaSectores.GetNumIndexed();

    for( Int32 iIndiceSect=0; iIndiceSect < iNumSecject; iIndiceSect++ ) {
        CMsb pSecDePuertaMSB = _pListaSectores.GetByIndex( iIndiceSect );

        TVector3 vPosSec = new TVector3();
        pSecDePuertaMSB.GetVector3(ref vPosSec);

        // Positions that fall in no sector are skipped without error, so a list can end up shorter
        // than its MSB entry.
        TSector pSec = _pMap.FindSector3D( vPosSec );
        if( pSec != null ) {
          if( _bMarcar ) {
            Globals.g_pMundo.GetCambiaSectores().ActivaFlags( pSec, TSECS.TSEC_CP_RIGHTZONE );
          }

            // Insertamos el sector en la lista
            _ListaSectores.InsUltimo( pSec );
        }
    }
  }

  // Marca un sector con el flag TSEC_CP_TOHIS. Usado para marcar sectores que se van a por donde va el animador de la
  // puerta y parte del ancho de la colisión, así el bicho sabe que no tiene que quedarse debajo la puerta.
  private void set_proximamente_intransitables( bool _bSet, CLinkedListPtr<TSector> _llSectores ) {
    CCambiaSectores pCambiaSec = Globals.g_pMundo.GetCambiaSectores();
    if( pCambiaSec != null ) {
      m_TSector_Iter.Set( _llSectores, true );
      while( !m_TSector_Iter.IsAtEnd ) {
        TSector pSectorActual = (TSector)m_TSector_Iter;

        if( _bSet ) {
            pCambiaSec.ActivaFlags( pSectorActual, TSECS.TSEC_CP_TOHIS );
        } else {
            pCambiaSec.DesactivaFlags( pSectorActual, TSECS.TSEC_CP_TOHIS );
        }

        m_TSector_Iter++;
      }
      m_TSector_Iter.End();
    }
  }

  private bool hay_esquivables_en_sectores( CLinkedListPtr<TSector> _llSectores ) {
    bool bRetVal = false;

    m_TSector_Iter.Set( _llSectores, true );
    // Stops at the first sector that has dodgeable creatures.
    while( (!bRetVal) && ( !m_TSector_Iter.IsAtEnd ) ) {

        // Tiene esquivables este sector?
        bRetVal = ((TSector)m_TSector_Iter).TieneBichosEsquivables();

        // Continuamos
        m_TSector_Iter++;
    }
    m_TSector_Iter.End();

    return bRetVal;
  }

  // Método de conveniencia, mueve los animadores y volumenes de colisión con el vector pasado.
  // Es conveniente pasar el mapa de sectores que usa este componente como atributo para no
  // tener que obtenerlo cada vez que se hace una actualizacion de posiciones.
  private void mueve_volumenes( CMapa _pMap, CAnm2D _pAnm2D, TVolColEspecial _pVolColEsp, 
                                  TVector3 _vPosOrigen, TVector3 _vVel ) {

    // Animador3D (posición)
    TVector3 vPosNueva = new TVector3();
    GlobalMembers.AddVector(ref vPosNueva, _pVolColEsp.vPos, _vVel);

    // Sectores
    TSector pSecPrincipal = _pVolColEsp.pSector,
        pSec;
    TVector3 vPosSector = new TVector3();
    vPosSector = _pVolColEsp.vPos;

    // When the volume has left all sectors, searching starts from the fallback sector and position
    // saved the last time this happened.
    if( pSecPrincipal == null ) {
      pSecPrincipal = _pVolColEsp.pSectorSecundario;
      vPosSector = _pVolColEsp.vPosSecundaria;
    }

    pSec = _pMap.FindSectorCercano( vPosSector, vPosNueva, pSecPrincipal );
    _pVolColEsp.pSector = pSec;
    _pVolColEsp.vPos = vPosNueva;
    _pAnm2D.SetPosicion( vPosNueva, -1 );

    if( pSec == null ) {
        // When the new position is in no sector, the search falls back to the owner's sector and
        // the leaf origin, so a later move can find its way back.
        _pVolColEsp.pSectorSecundario = _pMap.FindSectorCercano( m_pBicho.GetPos(), _vPosOrigen, m_pBicho.GetSector() );
        _pVolColEsp.vPosSecundaria = _vPosOrigen;
    }
  }

  private bool crea_animador(string _pszAnim, TVector3 _vPos, TVector2[] _apRenderPoly, ref CAnm2D _pRetAnm ) {
    CAnm2D pAnm2D = null;

    if( ( !string.IsNullOrEmpty( _pszAnim ) ) ) {
      if( (pAnm2D = new CAnm2D()) != null )
      {
        if( pAnm2D.Init( m_pBicho.m_nEscenario, RENDERVOL_NUM_VERTICES, _apRenderPoly, m_fAltura, _pszAnim ) != 1 )
        {
          // Creamos el angulo identidad
          TAngulo pAng = new TAngulo();
          pAng.SetGrados( 0.0f );
          pAnm2D.SetPosicion( _vPos, -1 );
          pAnm2D.SetAngulo( pAng );
          _pRetAnm = pAnm2D;
        }
        else
        {
          pAnm2D = null;
        }
      }
    }
    return ( pAnm2D != null );
  }

  private bool crea_volcol_especial(TVector3 _vPos, TVector2[] _apRenderPoly, ref TVolColEspecial _pRetVolEsp) {
    TVolColEspecial pVolEsp = new TVolColEspecial();
    if (pVolEsp != null)
    {
      CVolColisionPoligonal pVolCol = (CVolColisionPoligonal)RegistroVolColision.CreaVolColision("Poligono");
      if (pVolCol != null) {
        // Init returns 1 on failure; only a volume that initialized is registered with the world.
        if (pVolCol.Init(m_fAltura, RENDERVOL_NUM_VERTICES, _apRenderPoly) != 1) {
          pVolEsp.vPos = _vPos;
          pVolEsp.pSector = m_pBicho.GetSector().GetMapa().FindSector3D(_vPos);
          pVolEsp.pVolCol = pVolCol;
          pVolEsp.pSectorSecundario = null;
          pVolEsp.vPosSecundaria = TVector3.Zero;
          pVolEsp.tAng.SetGrados(0.0f);

          Globals.g_pMundo.RegVolColisionEspecial(pVolEsp);

          _pRetVolEsp = pVolEsp;
        } else {
          pVolCol = null;
        }
      }

      if( pVolCol == null ) {
        pVolEsp = null;
      }
    
    }
    return (pVolEsp != null);
  }

  public override int Serialise(ISavRW _pRW)
  {
    if (_pRW.IsReading())
    {
      // On load, all state is reset first so values read later are not mixed with stale ones.
      BorraVars();
    }

    base.Serialise(_pRW);

    if (IsOk())
    {
      m_szAnim_A = _pRW.savStandardSerialise(m_szAnim_A);
      m_szAnim_B = _pRW.savStandardSerialise(m_szAnim_B);
      m_szPuertaQueSeCierra = _pRW.savStandardSerialise(m_szPuertaQueSeCierra);

      m_iEstado = _pRW.savType(m_iEstado);
      m_vPosA = _pRW.savType(m_vPosA);
      m_vPosB = _pRW.savType(m_vPosB);
      m_vVelA = _pRW.savType(m_vVelA);
      m_vVelB = _pRW.savType(m_vVelB);
      m_uNumFrames = _pRW.savType(m_uNumFrames);
      m_uFrameActual = _pRW.savType(m_uFrameActual);
      m_uNumFachadasAsociadas = _pRW.savType(m_uNumFachadasAsociadas);
      m_fDistRec = _pRW.savType(m_fDistRec);
      m_fAltura = _pRW.savType(m_fAltura);
      m_fGrosor = _pRW.savType(m_fGrosor);

      m_bAbierta = _pRW.savType(m_bAbierta);
      m_bDoble = _pRW.savType(m_bDoble);
      m_bEnganchadas = _pRW.savType(m_bEnganchadas);
      m_bMoverHaciaB = _pRW.savType(m_bMoverHaciaB);
      m_bEmpiezaAbierta = _pRW.savType(m_bEmpiezaAbierta);
      m_bHojasOclusoras = _pRW.savType(m_bHojasOclusoras);

      m_Info.Serialise(_pRW);

      // Animators and collision volumes are serialised as instances.
      Sav(_pRW);
    
      _pRW.SavSerialisePtrList(m_SectoresDebajo);
      _pRW.SavSerialisePtrList(m_SectoresEscape);

      _pRW.SavSerialisePtrList(m_SectoresDebajoAbierta);
      _pRW.SavSerialisePtrList(m_SectoresEscapeAbierta);

      // Fachadas
      m_apFachadasAsociadas = _pRW.savStandardSerialise(m_apFachadasAsociadas);

      if (_pRW.IsReading())
      {
        // On load the door type is registered again and the spark particles are rebuilt, because
        // particles are not part of the saved data.
        m_pBicho.SetTipoBicho(TipoBicho.TPB_PUERTA_CORREDIZA, m_Info);

        // Electrificable
        if (m_Info.bElectrificable)
          init_particulas();
      }
    }
    return 0;
  }

}
