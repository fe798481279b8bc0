/// <summary>
/// Keeps the logical posture of one attached CBicho, such as normal, kneeling, lying, at a window
/// or behind cover. Parallel static tables, indexed by the state value, map that posture to hurt,
/// death and weapon animation sequences, collision heights, periscope height, physical state, a
/// printable name and a transfer flag. A change of state happens in two steps: IniciaCambioLogico
/// stores a pending state and associated bicho and marks the bicho as changing posture.
/// FinalizaCambioLogico commits that state, updates the bicho's crouch-preference flag and clears
/// the changing mark, while DescartaCambioLogico commits the current state again instead. Attach
/// must come after Init, because state changes and most getters call into m_pBicho, and Serialise
/// saves and restores the state pair, weapon and pointers.
/// </summary>
public class CGestorEstadosLogicos: ISavRWSerialise
{
   /// <summary>
   /// Values 0 to 11 index every per-state table in this class, so a new state needs an entry at
   /// the same position in each table. EL_CANT_ESTADOS is the count, 12.
   /// </summary>
   public enum TEstadoLogico : uint
   {
      EL_NORMAL = 0                         ,
      EL_ARRODILLADO                        ,
      EL_TUMBADO                            ,
      EL_VENTANA_ABAJO                      ,
      EL_VENTANA_LATERAL                    ,
      EL_AGACHADO                           ,
      EL_PARAPETADO_ABAJO                   ,
      EL_PARAPETADO_LATERAL                 ,
      EL_PARAPETADO_DE_PIE                  ,
      EL_MEDIA_ALTURA                       ,
      EL_VIGILANDO_VENTANA                  ,
      EL_BUSCANDO_EN_VENTANA                ,

      /// <summary>
      /// EstadoValido rejects this value and anything above it.
      /// </summary>
      EL_CANT_ESTADOS                       ,

      /// <summary>
      /// GetEstadoLogicoByStr produces this value when no name matches, because its uint counter
      /// wraps from 0 to 0xffffffff.
      /// </summary>
      EL_INVALIDO = 0xffffffff
   };
   enum TTipoZonaSelec
   {
      TZS_NULO = 0 ,
      TZS_CILINDRO ,
      TZS_CHARCO   ,
   };

   /// <summary>
   /// Stores both sequences as uint so they compare directly with the values taken from the
   /// s_auMorir tables.
   /// </summary>
   private class TInfoAnimsMuerte
   {
      public TInfoAnimsMuerte( Sequence ani1, Sequence ani2 )
      {
         uNumSecMorir = (uint) ani1;
         uNumSecMuerto = (uint) ani2;
      }
      public uint uNumSecMorir;
      public uint uNumSecMuerto;
   };


   /// <summary>
   /// Maps a dying sequence to the sequence that follows it; BuscaSecMuertoPorSecMorir searches it
   /// from the start and stops at the first match. SEC_TUMBADO_MORIR is listed twice, so only the
   /// first pair is ever returned for it, and a dying sequence not listed here, such as SEC_MORIR0,
   /// yields uint.MaxValue.
   /// </summary>
   private static readonly CGestorEstadosLogicos.TInfoAnimsMuerte[] sTblAnimsMuerte = new CGestorEstadosLogicos.TInfoAnimsMuerte[]
   {
      new CGestorEstadosLogicos.TInfoAnimsMuerte( Sequence.SEC_ARROD_MORIR , Sequence.SEC_ARROD_MORIR_QUIETO ) ,
      new CGestorEstadosLogicos.TInfoAnimsMuerte( Sequence.SEC_VA_MUERTO , Sequence.SEC_VA_MUERTO_QUIETO ) ,
      new CGestorEstadosLogicos.TInfoAnimsMuerte( Sequence.SEC_TUMBADO_MORIR , Sequence.SEC_TUMBADO_MORIR_QUIETO ) ,
      new CGestorEstadosLogicos.TInfoAnimsMuerte( Sequence.SEC_MA_MUERTO , Sequence.SEC_MA_MUERTO_QUIETO ) ,
      new CGestorEstadosLogicos.TInfoAnimsMuerte( Sequence.SEC_APO_ALT_MUERTO , Sequence.SEC_APO_ALT_MUERTO_QUIETO ) ,
      new CGestorEstadosLogicos.TInfoAnimsMuerte( Sequence.SEC_TUMBADO_MORIR , Sequence.SEC_TUMBADO_MORIR ) ,
      new CGestorEstadosLogicos.TInfoAnimsMuerte( Sequence.SEC_MUERTO , Sequence.SEC_MUERTO_QUIETO ) ,
      new CGestorEstadosLogicos.TInfoAnimsMuerte( Sequence.SEC_MUERTO2 , Sequence.SEC_MUERTO2_QUIETO ) ,
      new CGestorEstadosLogicos.TInfoAnimsMuerte( Sequence.SEC_MUERTO3 , Sequence.SEC_MUERTO3_QUIETO ) ,
      new CGestorEstadosLogicos.TInfoAnimsMuerte( Sequence.SEC_MORIR_CUCHILLO_CUELLO , Sequence.SEC_MORIR_CUCHILLO_CUELLO_QUIETO ) ,
      new CGestorEstadosLogicos.TInfoAnimsMuerte( Sequence.SEC_EXPLOSION_0 , Sequence.SEC_EXPLOSION_0_QUIETO ) ,
      new CGestorEstadosLogicos.TInfoAnimsMuerte( Sequence.SEC_EXPLOSION_1 , Sequence.SEC_EXPLOSION_1_QUIETO ) ,
      new CGestorEstadosLogicos.TInfoAnimsMuerte( Sequence.SEC_EXPLOSION_2 , Sequence.SEC_EXPLOSION_2_QUIETO ) ,
      new CGestorEstadosLogicos.TInfoAnimsMuerte( Sequence.SEC_EXPLOSION_3 , Sequence.SEC_EXPLOSION_3_QUIETO ) ,
      new CGestorEstadosLogicos.TInfoAnimsMuerte( Sequence.SEC_PA_MUERTO , Sequence.SEC_PA_MUERTO_QUIETO ) ,
      new CGestorEstadosLogicos.TInfoAnimsMuerte( Sequence.SEC_VV_MUERTO , Sequence.SEC_VV_MUERTO_QUIETO ) 
   };
   
   //-------
   //Animaciones Herido.
   //-------
   static readonly uint[] s_auHeridoNORMAL                 = new uint[] { (uint)Sequence.SEC_HERIDO };
   /// <summary>
   /// Candidate hurt sequences per logical state, in enum order; each list holds one sequence, and
   /// several states share SEC_HERIDO.
   /// </summary>
   static readonly uint[] s_auHeridoARRODILLADO            = new uint[] { (uint)Sequence.SEC_ARROD_HERIDO };
   static readonly uint[] s_auHeridoTUMBADO                = new uint[] { (uint)Sequence.SEC_TUMBADO_HERIDO };
   static readonly uint[] s_auHeridoVENTANA_ABAJO          = new uint[] { (uint)Sequence.SEC_VA_HERIDO };
   static readonly uint[] s_auHeridoVENTANA_LATERAL        = new uint[] { (uint)Sequence.SEC_HERIDO };
   static readonly uint[] s_auHeridoAGACHADO               = new uint[] { (uint)Sequence.SEC_TUMBADO_HERIDO };
   static readonly uint[] s_auHeridoPARAPETADO_ABAJO       = new uint[] { (uint)Sequence.SEC_HERIDO };
   static readonly uint[] s_auHeridoPARAPETADO_LATERAL     = new uint[] { (uint)Sequence.SEC_HERIDO };
   static readonly uint[] s_auHeridoPARAPETADO_DE_PIE      = new uint[] { (uint)Sequence.SEC_APO_ALT_HERIDO };
   static readonly uint[] s_auHeridoMEDIA_ALTURA           = new uint[] { (uint)Sequence.SEC_MA_HERIDO };
   static readonly uint[] s_auHeridoVIGILANDO_VENTANA      = new uint[] { (uint)Sequence.SEC_HERIDO };
   static readonly uint[] s_auHeridoBUSCANDO_EN_VENTANA    = new uint[] { (uint)Sequence.SEC_HERIDO };

   /// <summary>
   /// Indexed by (uint) current state in GetNumSecuenciaHerido, so the order must match
   /// TEstadoLogico.
   /// </summary>
   static readonly uint[][] s_apuSecuenciasHerido          = new uint[][]{ s_auHeridoNORMAL               ,
   s_auHeridoARRODILLADO          ,
   s_auHeridoTUMBADO              ,
   s_auHeridoVENTANA_ABAJO        ,
   s_auHeridoVENTANA_LATERAL      ,
   s_auHeridoAGACHADO             ,
   s_auHeridoPARAPETADO_ABAJO     ,
   s_auHeridoPARAPETADO_LATERAL   ,
   s_auHeridoPARAPETADO_DE_PIE    ,
   s_auHeridoMEDIA_ALTURA         ,
   s_auHeridoVIGILANDO_VENTANA    ,
   s_auHeridoBUSCANDO_EN_VENTANA  };

   /// <summary>
   /// Candidate counts kept in step with s_apuSecuenciasHerido by taking each list's Length;
   /// EligeSecuencia uses them as the modulus, so no list may be empty.
   /// </summary>
   static readonly uint[] s_auNumSecuenciasHerido          = new uint[]{ (uint)s_auHeridoNORMAL.Length,
   (uint)s_auHeridoARRODILLADO.Length,
   (uint)s_auHeridoTUMBADO.Length,
   (uint)s_auHeridoVENTANA_ABAJO.Length,
   (uint)s_auHeridoVENTANA_LATERAL.Length,
   (uint)s_auHeridoAGACHADO.Length,
   (uint)s_auHeridoPARAPETADO_ABAJO.Length,
   (uint)s_auHeridoPARAPETADO_LATERAL.Length,
   (uint)s_auHeridoPARAPETADO_DE_PIE.Length,
   (uint)s_auHeridoMEDIA_ALTURA.Length,
   (uint)s_auHeridoVIGILANDO_VENTANA.Length,
   (uint)s_auHeridoBUSCANDO_EN_VENTANA.Length };

   //-------
   //Animaciones Morir.
   //-------
   static readonly uint[] s_auMorirNORMAL                 = new uint[] { (uint)Sequence.SEC_MORIR0, (uint)Sequence.SEC_MORIR1, (uint)Sequence.SEC_MORIR2 };
   /// <summary>
   /// Candidate death sequences per state; NORMAL and BUSCANDO_EN_VENTANA offer three, and
   /// EligeSecuencia picks among them.
   /// </summary>
   static readonly uint[] s_auMorirARRODILLADO            = new uint[] { (uint)Sequence.SEC_ARROD_MORIR };
   static readonly uint[] s_auMorirTUMBADO                = new uint[] { (uint)Sequence.SEC_TUMBADO_MORIR };
   static readonly uint[] s_auMorirVENTANA_ABAJO          = new uint[] { (uint)Sequence.SEC_VA_MUERTO };
   static readonly uint[] s_auMorirVENTANA_LATERAL        = new uint[] { (uint)Sequence.SEC_MORIR0 };
   static readonly uint[] s_auMorirAGACHADO               = new uint[] { (uint)Sequence.SEC_TUMBADO_MORIR };
   static readonly uint[] s_auMorirPARAPETADO_ABAJO       = new uint[] { (uint)Sequence.SEC_PA_MUERTO };
   static readonly uint[] s_auMorirPARAPETADO_LATERAL     = new uint[] { (uint)Sequence.SEC_MORIR0 };
   static readonly uint[] s_auMorirPARAPETADO_DE_PIE      = new uint[] { (uint)Sequence.SEC_APO_ALT_MUERTO };
   static readonly uint[] s_auMorirMEDIA_ALTURA           = new uint[] { (uint)Sequence.SEC_MA_MUERTO };
   static readonly uint[] s_auMorirVIGILANDO_VENTANA      = new uint[] { (uint)Sequence.SEC_VV_MUERTO };
   static readonly uint[] s_auMorirBUSCANDO_EN_VENTANA    = new uint[] { (uint)Sequence.SEC_MORIR0, (uint)Sequence.SEC_MORIR1, (uint)Sequence.SEC_MORIR2 };


   /// <summary>
   /// Indexed by (uint) current state in GetNumSecuenciaMorir; the order must match TEstadoLogico.
   /// </summary>
   static readonly uint[][] s_apuSecuenciasMorir          = new uint[][]{ s_auMorirNORMAL               ,
   s_auMorirARRODILLADO          ,
   s_auMorirTUMBADO              ,
   s_auMorirVENTANA_ABAJO        ,
   s_auMorirVENTANA_LATERAL      ,
   s_auMorirAGACHADO             ,
   s_auMorirPARAPETADO_ABAJO     ,
   s_auMorirPARAPETADO_LATERAL   ,
   s_auMorirPARAPETADO_DE_PIE    ,
   s_auMorirMEDIA_ALTURA         ,
   s_auMorirVIGILANDO_VENTANA    ,
   s_auMorirBUSCANDO_EN_VENTANA  };

   /// <summary>
   /// Counts derived from each list's Length, so adding a candidate to a list updates its count.
   /// </summary>
   static readonly uint[] s_auNumSecuenciasMorir          = new uint[]{ (uint)s_auMorirNORMAL.Length,
   (uint)s_auMorirARRODILLADO.Length,
   (uint)s_auMorirTUMBADO.Length,
   (uint)s_auMorirVENTANA_ABAJO.Length,
   (uint)s_auMorirVENTANA_LATERAL.Length,
   (uint)s_auMorirAGACHADO.Length,
   (uint)s_auMorirPARAPETADO_ABAJO.Length,
   (uint)s_auMorirPARAPETADO_LATERAL.Length,
   (uint)s_auMorirPARAPETADO_DE_PIE.Length,
   (uint)s_auMorirMEDIA_ALTURA.Length,
   (uint)s_auMorirVIGILANDO_VENTANA.Length,
   (uint)s_auMorirBUSCANDO_EN_VENTANA.Length };

   /// <summary>
   /// Collision-volume height per state, returned by GetAltVolColision_Normal; for example
   /// EL_TUMBADO (index 2) gives 20.
   /// </summary>
   static readonly float[] s_afAlturasNormal = new float[]
   {
     50.0f       ,
     35.0f       ,
     20.0f   ,
     35.0f,
     50.0f     ,
     20.0f            ,
     35.0f ,
     50.0f ,
     50.0f  ,
     50.0f    ,
     50.0f            ,
     50.0f
   };

   /// <summary>
   /// Height while aiming; its values are currently the same as s_afAlturasNormal.
   /// </summary>
   static readonly float[] s_afAlturasApuntando = new float[]
   {
     50.0f       ,
     35.0f       ,
     20.0f   ,
     35.0f,
     50.0f     ,
     20.0f            ,
     35.0f ,
     50.0f ,
     50.0f  ,
     50.0f    ,
     50.0f            ,
     50.0f
   };

   /// <summary>
   /// Differs from s_afAlturasNormal only at EL_MEDIA_ALTURA (index 9), which gives 35 instead of
   /// 50.
   /// </summary>
   static readonly float[] s_afAlturasPeriscopio = new float[]
   {
     50.0f       ,
     35.0f       ,
     20.0f   ,
     35.0f,
     50.0f     ,
     20.0f            ,
     35.0f ,
     50.0f ,
     50.0f  ,
     35.0f    ,
     50.0f            ,
     50.0f
   };

   /// <summary>
   /// Used both for printing and, through GetEstadoLogicoByStr, for parsing, so renaming an entry
   /// changes the text that scripts must use.
   /// </summary>
   static readonly string[] s_asNombre = new string[]
   {
      "NORMAL"                        ,
      "ARRODILLADO"                   ,
      "TUMBADO"                       ,
      "VENTANA_ABAJO"                 ,
      "VENTANA_LATERAL"               ,
      "AGACHADO"                      ,
      "PARAPETADO_ABAJO"               ,
      "PARAPETADO_LATERAL"            ,
      "PARAPETADO_DE_PIE"             ,
      "MEDIA_ALTURA"                  ,
      "VIGILANDO_VENTANA"             ,
      "BUSCANDO_EN_VENTANA"           ,
   };

   /// <summary>
   /// True for exactly the four window states, the same set that CompruebaEsEstadoLogicoDeVentana
   /// accepts.
   /// </summary>
   static readonly bool[] s_abNecesitaTransfer = new bool[]
   {
      false                          ,
      false                          ,
      false                          ,
      true                           ,
      true                           ,
      false                          ,
      false                          ,
      false                          ,
      false                          ,
      false                          ,
      true                           ,
      true
   };

   /// <summary>
   /// Physical state per logical state; NORMAL maps to FST_ANDANDO and MEDIA_ALTURA to
   /// FST_ENCORVADO, and PARAPETADO_LATERAL shares the lateral-window value.
   /// </summary>
   static readonly CBicho.TEstadoFisico[] s_aEstFis = new CBicho.TEstadoFisico[]
   {
      CBicho.TEstadoFisico.FST_ANDANDO                ,
      CBicho.TEstadoFisico.FST_ARRODILLADO            ,
      CBicho.TEstadoFisico.FST_TUMBADO                ,
      CBicho.TEstadoFisico.FST_VENTANA_ABAJO          ,
      CBicho.TEstadoFisico.FST_VENTANA_LATERAL        ,
      CBicho.TEstadoFisico.FST_AGACHADO               ,
      CBicho.TEstadoFisico.FST_PARAPETADO_ABAJO       ,
      CBicho.TEstadoFisico.FST_VENTANA_LATERAL        ,//Intencionado.
      CBicho.TEstadoFisico.FST_PARAPETADO_ALTO        ,
      CBicho.TEstadoFisico.FST_ENCORVADO              ,
      CBicho.TEstadoFisico.FST_VIGILANDO_VENTANA      ,
      CBicho.TEstadoFisico.FST_BUSCANDO_EN_VENTANA
   };

   /// <summary>
   /// Set by Init, cleared by End, and it decides whether Serialise handles the remaining fields.
   /// </summary>
   bool                    m_bOk                       ;
   /// <summary>
   /// Set by Attach and cleared by BorraVars; state changes, heights and sequence choice
   /// dereference it.
   /// </summary>
   CBicho                  m_pBicho                    ;
   /// <summary>
   /// Committed state that all getters answer for; m_uEstadoLogicoPotencial differs from it only
   /// between IniciaCambioLogico and FinalizaCambioLogico.
   /// </summary>
   TEstadoLogico           m_uEstadoLogicoActual       ;
   TEstadoLogico           m_uEstadoLogicoPotencial    ;

   CBicho                 m_pBichoAsociadoActual      ; //Si hay algo en la m_uEstadoLogicoActual, cuál es?
   CBicho                 m_pBichoAsociadoPotencial   ; //Si hay algo en la m_uEstadoLogicoPotencial, cuál es?

   /// <summary>
   /// Changed only by SetArma and Serialise; BorraVars leaves it as it was.
   /// </summary>
   IdArma.Val              m_IdArma                    ;
  
   /// <summary>
   /// The comparison is on uint, so EL_INVALIDO (0xffffffff) is rejected as well.
   /// </summary>
   static bool EstadoValido( uint uEstado )
   {
      if( uEstado >= (uint)TEstadoLogico.EL_CANT_ESTADOS )
      {
         return false;
      }
      return true;
   }


   /// <summary>
   /// Picks the weapon animation set for the current posture, with some states sharing one set. All
   /// twelve valid states have a case, so null comes only from an out-of-range state or from
   /// CNomAnimArmas itself; callers turn null into uint.MaxValue.
   /// </summary>
   CNomAnimArmas.TInfoAnimArma GetInfoAnimArma()
   {
      CNomAnimArmas.TInfoAnimArma pInfoAnim = null;
      switch( m_uEstadoLogicoActual )
      {
      case TEstadoLogico.EL_NORMAL              :
      case TEstadoLogico.EL_MEDIA_ALTURA:
         pInfoAnim = CNomAnimArmas.GetInfoAnimDePiePorId( m_IdArma );
         break;
      case TEstadoLogico.EL_ARRODILLADO         :
         pInfoAnim = CNomAnimArmas.GetInfoAnimArrodilladoPorId( m_IdArma );
         break;
      case TEstadoLogico.EL_TUMBADO             :
      case TEstadoLogico.EL_AGACHADO            :
         pInfoAnim = CNomAnimArmas.GetInfoAnimTumbadoPorId( m_IdArma );
         break;
      case TEstadoLogico.EL_PARAPETADO_ABAJO    :
         pInfoAnim = CNomAnimArmas.GetInfoAnimParapetadoAbajoPorId( m_IdArma );
         break;
      case TEstadoLogico.EL_VENTANA_ABAJO       :
         pInfoAnim = CNomAnimArmas.GetInfoAnimVentanaAbajoPorId( m_IdArma );
         break;
      case TEstadoLogico.EL_VENTANA_LATERAL     :
      case TEstadoLogico.EL_PARAPETADO_LATERAL  :
         pInfoAnim = CNomAnimArmas.GetInfoAnimVentanaLateralPorId( m_IdArma );
         break;
      case TEstadoLogico.EL_PARAPETADO_DE_PIE   :
         pInfoAnim = CNomAnimArmas.GetInfoAnimAposAltoPorId( m_IdArma );
         break;
      case TEstadoLogico.EL_VIGILANDO_VENTANA   :
         pInfoAnim = CNomAnimArmas.GetInfoAnimVigilandoVentanaPorId( m_IdArma );
         break;
      case TEstadoLogico.EL_BUSCANDO_EN_VENTANA   :
         pInfoAnim = CNomAnimArmas.GetInfoAnimBuscandoEnVentanaPorId( m_IdArma );
         break;
      }
      return pInfoAnim;
   }

   /// <summary>
   /// Only the four window states have a dummy set; every other state returns null, and the Dummy
   /// getters then give uint.MaxValue.
   /// </summary>
   CNomAnimArmas.TInfoAnimArma GetInfoAnimArmaDummy()
   {
      CNomAnimArmas.TInfoAnimArma pInfoAnim = null;
      switch( m_uEstadoLogicoActual )
      {
      case TEstadoLogico.EL_VENTANA_ABAJO       :
         pInfoAnim = CNomAnimArmas.GetInfoAnimDummyVentanaAbajoPorId( m_IdArma );
         break;
      case TEstadoLogico.EL_VENTANA_LATERAL     :
         pInfoAnim = CNomAnimArmas.GetInfoAnimDummyVentanaLateralPorId( m_IdArma );
         break;
      case TEstadoLogico.EL_VIGILANDO_VENTANA   :
         pInfoAnim = CNomAnimArmas.GetInfoAnimDummyVigilandoVentanaPorId( m_IdArma );
         break;
      case TEstadoLogico.EL_BUSCANDO_EN_VENTANA   :
        pInfoAnim = CNomAnimArmas.GetInfoAnimDummyBuscandoEnVentanaPorId( m_IdArma );
         break;
      }
      return pInfoAnim;
   }

   #region INTERFAZ_PUBLICA 

   /// <summary>
   /// The manager reports not OK until Init runs.
   /// </summary>
   public CGestorEstadosLogicos()
   {
      m_bOk = false;
   }

   /// <summary>
   /// pMsb is not read. BorraVars clears m_pBicho, so Attach has to be called after Init.
   /// </summary>
   public int Init( CMsb pMsb )
   {
      int iRes = Base.RET_OK;
      BorraVars();

      m_bOk = true;
      return iRes;
   }

   /// <summary>
   /// Guarded by m_bOk, so a second call does nothing.
   /// </summary>
   public void End()
   {
      if( m_bOk )
      {
         LiberaVars(); 
         m_bOk = false;
      }
   }

   public bool IsOk()
   {
      return m_bOk;
   }

   public void Attach( CBicho pBicho )
   {
      m_pBicho = pBicho;
   }

   public void Detach()
   {
      m_pBicho = null;
   }

   /// <summary>
   /// Makes an immediate change by running both halves, so the bicho's changing-posture mark goes
   /// on and straight off again.
   /// </summary>
   public void PonEstadoLogico( TEstadoLogico EstadoLogico, CBicho pBichoAsociado = null )
   {
      IniciaCambioLogico( EstadoLogico, pBichoAsociado );
      FinalizaCambioLogico();
   }

   /// <summary>
   /// Only the pending pair changes here; GetEstadoLogico and all table lookups keep answering for
   /// the old posture until FinalizaCambioLogico.
   /// </summary>
   public void IniciaCambioLogico( TEstadoLogico EstadoLogico, CBicho pBichoAsociado = null )
   {
      m_uEstadoLogicoPotencial = EstadoLogico;
      m_pBichoAsociadoPotencial = pBichoAsociado;

      //NOTA: Tiene que setearse DESPUÉS de las dos anteriores.
      m_pBicho.SetCambiandoPostura( true );
   }

   /// <summary>
   /// Commits the pending state and associated bicho set by IniciaCambioLogico, or restored by
   /// DescartaCambioLogico.
   /// </summary>
   public void FinalizaCambioLogico()
   {
      m_uEstadoLogicoActual = m_uEstadoLogicoPotencial;
      m_pBichoAsociadoActual = m_pBichoAsociadoPotencial;

      // Sets the crouch preference for TUMBADO and AGACHADO and clears it for the seven upright or
      // window states; ARRODILLADO, VENTANA_ABAJO and PARAPETADO_ABAJO leave the flag as it was.
      switch( m_uEstadoLogicoActual )
      {
      case TEstadoLogico.EL_NORMAL:
      case TEstadoLogico.EL_VENTANA_LATERAL:
      case TEstadoLogico.EL_PARAPETADO_LATERAL:
      case TEstadoLogico.EL_PARAPETADO_DE_PIE:
      case TEstadoLogico.EL_MEDIA_ALTURA:
      case TEstadoLogico.EL_VIGILANDO_VENTANA:
      case TEstadoLogico.EL_BUSCANDO_EN_VENTANA:
         m_pBicho.QuitaFlagPreferentementeAgachado();
         break;
      case TEstadoLogico.EL_TUMBADO:
      case TEstadoLogico.EL_AGACHADO:
         m_pBicho.PonFlagPreferentementeAgachado();
         break;
      }

      m_pBicho.SetCambiandoPostura( false ); //NOTA: Tiene que setearse DESPUÉS de todo.
   }

   /// <summary>
   /// Copies the committed pair back over the pending one before finalising, so the posture stays
   /// the same but the crouch flag is reapplied and the changing-posture mark is cleared.
   /// </summary>
   public void DescartaCambioLogico()
   {
      m_uEstadoLogicoPotencial = m_uEstadoLogicoActual;
      m_pBichoAsociadoPotencial = m_pBichoAsociadoActual;
      FinalizaCambioLogico();
   }

   public TEstadoLogico GetEstadoLogico()
   {
      return m_uEstadoLogicoActual;
   }

   public  CBicho GetBichoAsociado()
   {
      return m_pBichoAsociadoActual;
   }

   /// <summary>
   /// Returns null outside window states. Inside one, it requires a non-null associated bicho and
   /// casts that bicho's GetInfoEspecial() result to TInfoVentana.
   /// </summary>
   public TInfoVentana GetVentanaAsociada()
   {
      TInfoVentana pInfoVentana = null;
      if( CompruebaEstaEnVentana() )
      {
         pInfoVentana = (TInfoVentana) ( m_pBichoAsociadoActual.GetInfoEspecial() );
      }
      return pInfoVentana;
   }

   /// <summary>
   /// Accepts the same four states that s_abNecesitaTransfer marks true.
   /// </summary>
   public bool CompruebaEsEstadoLogicoDeVentana( TEstadoLogico EstadoLogico )
   {
      bool bRes;
      switch( EstadoLogico )
      {
      case TEstadoLogico.EL_VENTANA_ABAJO       :
      case TEstadoLogico.EL_VENTANA_LATERAL     :
      case TEstadoLogico.EL_VIGILANDO_VENTANA   :
      case TEstadoLogico.EL_BUSCANDO_EN_VENTANA :
         bRes = true;
         break;
      default:
         bRes = false;
      break;
      }
      return bRes;
   }

   public bool CompruebaEstaEnVentana()
   {
      return CompruebaEsEstadoLogicoDeVentana( GetEstadoLogico() );
   }

   /// <summary>
   /// An id of 0 is ignored, so the previous weapon stays selected.
   /// </summary>
   public void SetArma( IdArma.Val _id )
   {
      if( _id != 0 )
      {
         m_IdArma  = _id;
      }
   }

   /// <summary>
   /// uint.MaxValue means no sequence is available; the other five weapon-sequence getters use the
   /// same marker.
   /// </summary>
   public uint GetNumSecuenciaDesenfundar()
   {
      uint uNum = uint.MaxValue;
      CNomAnimArmas.TInfoAnimArma pInfoAnim = GetInfoAnimArma();
      if( pInfoAnim != null )
      {
         uNum = pInfoAnim.uAnimDesenfundar;
      }
      return uNum;
   }

   public uint GetNumSecuenciaDisparar()
   {
      uint uNum = uint.MaxValue;
      CNomAnimArmas.TInfoAnimArma pInfoAnim = GetInfoAnimArma();
      if( pInfoAnim != null )
      {
         uNum = pInfoAnim.uAnimDisparar;
      }
      return uNum;
   }

   public uint GetNumSecuenciaEnfundar()
   {
      uint uNum = uint.MaxValue;
      CNomAnimArmas.TInfoAnimArma pInfoAnim = GetInfoAnimArma();
      if( pInfoAnim != null )
      {
         uNum = pInfoAnim.uAnimEnfundar;
      }
      return uNum;
   }

   /// <summary>
   /// Same as the non-dummy getters but uses the window-only dummy tables, so outside window states
   /// the result is uint.MaxValue.
   /// </summary>
   public uint GetNumSecuenciaDummyDesenfundar()
   {
      uint uNum = uint.MaxValue;
      CNomAnimArmas.TInfoAnimArma pInfoAnim = GetInfoAnimArmaDummy();
      if( pInfoAnim != null )
      {
         uNum = pInfoAnim.uAnimDesenfundar;
      }
      return uNum;
   }

   public uint GetNumSecuenciaDummyDisparar()
   {
      uint uNum = uint.MaxValue;
      CNomAnimArmas.TInfoAnimArma pInfoAnim = GetInfoAnimArmaDummy();
      if( pInfoAnim != null )
      {
         uNum = pInfoAnim.uAnimDisparar;
      }
      return uNum;
   }

   public uint GetNumSecuenciaDummyEnfundar()
   {
      uint uNum = uint.MaxValue;
      CNomAnimArmas.TInfoAnimArma pInfoAnim = GetInfoAnimArmaDummy();
      if( pInfoAnim != null )
      {
         uNum = pInfoAnim.uAnimEnfundar;
      }
      return uNum;
   }

   /// <summary>
   /// Indexes without calling EstadoValido, so the current state must be between 0 and 11.
   /// </summary>
   public uint GetNumSecuenciaHerido()
   {
      return EligeSecuencia( s_apuSecuenciasHerido[(uint)m_uEstadoLogicoActual], 
                             s_auNumSecuenciasHerido[(uint)m_uEstadoLogicoActual],
                             m_pBicho );
   }

   /// <summary>
   /// For EL_NORMAL, EligeSecuencia chooses among SEC_MORIR0, SEC_MORIR1 and SEC_MORIR2; the other
   /// states offer one candidate, except BUSCANDO_EN_VENTANA, which offers the same three.
   /// </summary>
   public uint GetNumSecuenciaMorir()
   {
      return EligeSecuencia( s_apuSecuenciasMorir[(uint)m_uEstadoLogicoActual], 
                             s_auNumSecuenciasMorir[(uint)m_uEstadoLogicoActual],
                             m_pBicho );

   }

   /// <summary>
   /// Meant to receive a value from GetNumSecuenciaMorir; it gives uint.MaxValue when
   /// sTblAnimsMuerte has no row for that sequence.
   /// </summary>
   public uint GetNumSecuenciaMuerto( uint uSecMorir )
   {
      return BuscaSecMuertoPorSecMorir( uSecMorir );
   }

   /// <summary>
   /// The dummy hurt and death choices reuse the normal tables and the bicho's own animations.
   /// </summary>
   public uint GetNumSecuenciaDummyHerido()
   {
      return GetNumSecuenciaHerido();
   }

   public uint GetNumSecuenciaDummyMorir()
   {
      return GetNumSecuenciaMorir();
   }

   /// <summary>
   /// Falls back to the bicho's collision-volume height when the state is out of range or the bicho
   /// is in FST_BUCEANDO.
   /// </summary>
   public float GetAltVolColision_Normal()
   {
      float fAlt = m_pBicho.GetVolColision().GetAltura();
      if( EstadoValido( (uint) m_uEstadoLogicoActual ) && m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_BUCEANDO )
      {
         fAlt = s_afAlturasNormal[(uint)m_uEstadoLogicoActual];
      }
      return fAlt;
   }

   public float GetAltVolColision_Apuntando()
   {
      float fAlt = m_pBicho.GetVolColision().GetAltura();
      if( EstadoValido( (uint) m_uEstadoLogicoActual ) && m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_BUCEANDO )
      {
         fAlt = s_afAlturasApuntando[(uint)m_uEstadoLogicoActual];
      }
      return fAlt;
   }

   /// <summary>
   /// Shooting uses the aiming heights.
   /// </summary>
   public float GetAltVolColision_Disparando()
   {
      return GetAltVolColision_Apuntando();
   }

   /// <summary>
   /// The three render heights reuse the collision heights.
   /// </summary>
   public float GetAltVolRender_Normal()
   {
      return GetAltVolColision_Normal();
   }

   public float GetAltVolRender_Apuntando()
   {
      return GetAltVolColision_Apuntando();
   }

   public float GetAltVolRender_Disparando()
   {
      return GetAltVolColision_Disparando();
   }

   /// <summary>
   /// Returns -1 for an out-of-range state.
   /// </summary>
   public float GetAlturaPeriscopio()
   {
      if( !EstadoValido( (uint) m_uEstadoLogicoActual ) )
      {
         return -1.0f;
      }
      return s_afAlturasPeriscopio[(uint) m_uEstadoLogicoActual];
   }

   /// <summary>
   /// Passes a fixed 20 to CambiaZonaSeleccionCharco.
   /// </summary>
   public void SetZonaSelec_Muerto()
   {
      m_pBicho.CambiaZonaSeleccionCharco( 20 );
   }

   #endregion INTERFAZ_PUBLICA



    #region INTERFAZ_ESTATICA 

   /// <summary>
   /// Returns false for an out-of-range state instead of reading past the table.
   /// </summary>
   public static bool NecesitaTransfer( TEstadoLogico EstadoLogico )
   {
      if( !EstadoValido( (uint) EstadoLogico ) )
      {
         return false;
      }

      return s_abNecesitaTransfer[ (uint)EstadoLogico ];
   }

   /// <summary>
   /// Returns "INVALIDO" for an out-of-range state; GetEstadoLogicoByStr only tests indices 0 to
   /// 11, so that text never parses back to a state.
   /// </summary>
   public static string GetLitEstadoLogico( TEstadoLogico EstadoLogico )
   {
      if( !EstadoValido( (uint) EstadoLogico ) )
      {
         return "INVALIDO";
      }
      return s_asNombre[ (uint)EstadoLogico ];
   }

   //NOTA: Usar sólo para parseos, scripts, etc. 
   public static TEstadoLogico GetEstadoLogicoByStr( string pszLit )
   {
      // The post-decrement tests the old value and then looks up the new one. Starting at 12,
      // indices 11 down to 0 are tried; for "TUMBADO", indices 11 to 3 fail and 2 matches. If
      // nothing matches, the check at 0 stops the loop after uIter wraps to 0xffffffff, which is
      // EL_INVALIDO.
      uint uIter = (uint) TEstadoLogico.EL_CANT_ESTADOS;
      while( uIter-- != 0 && !Base.EqualString( GetLitEstadoLogico( (TEstadoLogico)uIter ) , pszLit ) )
      {
      }

      return (TEstadoLogico)uIter;
   }

   /// <summary>
   /// NUM_ESTADOS_FISICOS is returned as the marker for an out-of-range state.
   /// </summary>
   public static CBicho.TEstadoFisico GetEstadoFisico( TEstadoLogico EstadoLogico )
   {
      if( !EstadoValido( (uint) EstadoLogico ) )
      {
         return CBicho.TEstadoFisico.NUM_ESTADOS_FISICOS;
      }
      return s_aEstFis[ (uint)EstadoLogico ];
   }

   #endregion INTERFAZ_ESTATICA



   #region METODOS_PRIVADOS 

   /// <summary>
   /// Resets both states to EL_NORMAL and clears m_pBicho and both associated pointers; m_IdArma
   /// and m_bOk are not touched.
   /// </summary>
   void BorraVars()
   {
      m_pBicho = null;
      m_uEstadoLogicoActual = m_uEstadoLogicoPotencial = TEstadoLogico.EL_NORMAL;

      m_pBichoAsociadoActual = m_pBichoAsociadoPotencial = null;
   }

   void LiberaVars()
   {
   }

   #endregion METODOS_PRIVADOS


   #region INTERFAZ_SERIALISE 

   /// <summary>
   /// On read, fields are cleared first. m_bOk is handled before the rest and gates it, so a
   /// manager saved before Init restores only that flag. Fields must be read in the same order they
   /// are written, and the weapon id is stored in a single byte.
   /// </summary>
   public int Serialise( ISavRW _pRW )
   {
      if( _pRW.IsReading() )
      {
         BorraVars();
      }

      m_bOk = _pRW.savType( m_bOk );
      if( m_bOk )
      {
         m_pBicho                = _pRW.savPtr( m_pBicho );
         m_uEstadoLogicoActual   = (TEstadoLogico)_pRW.savType( (uint) m_uEstadoLogicoActual );
         m_uEstadoLogicoPotencial= (TEstadoLogico)_pRW.savType( (uint) m_uEstadoLogicoPotencial );
         m_IdArma                = (IdArma.Val) ( _pRW.savType( (byte)m_IdArma ) );
      
         m_pBichoAsociadoActual   = _pRW.savPtr( m_pBichoAsociadoActual );
         m_pBichoAsociadoPotencial= _pRW.savPtr( m_pBichoAsociadoPotencial );
      }


      return Base.RET_OK;
   }

   #endregion INTERFAZ_SERIALISE


   /// <summary>
   /// When bYaTaMsb is false, the node is first narrowed to its ESTADO_LOGICO key. Returns 1 only
   /// when the text matches no state name, and pEstadoLogico is then EL_INVALIDO. A missing key or
   /// a null node returns RET_OK with pEstadoLogico unchanged.
   /// </summary>
   public static int LeerEnumEstadoLogicoDesdeMsb( CMsb pMsb               , 
                                                     ref TEstadoLogico pEstadoLogico, 
                                                     bool bYaTaMsb               , 
                                                     string pszLugar             ,
                                                     TEstadoLogico EstadoLogicoDefecto  = TEstadoLogico.EL_INVALIDO )
   {
      int iRes = Base.RET_OK;

      if( !bYaTaMsb && pMsb != null )
      {
         pMsb = pMsb.FindKey( "ESTADO_LOGICO" );
      }


      if( pMsb != null )
      {
         string strEstadoLogico = pMsb.GetStr();
         pEstadoLogico = GetEstadoLogicoByStr( strEstadoLogico );
         if( pEstadoLogico == TEstadoLogico.EL_INVALIDO )
         {
            iRes = 1;
         }
      } 

      return iRes;
   }

   //--------------------------------------------------
   //--------------------------------------------------
   //-----------------PRIVADOS.------------------------
   //--------------------------------------------------
   //--------------------------------------------------



   //--------------------------------------
   static uint BuscaSecMuertoPorSecMorir( uint uSecMorir )
   {
      // uint.MaxValue means not found, and the loop condition also stops at the first match.
      uint uNumRes = uint.MaxValue;
      for( int ii=0; ii<sTblAnimsMuerte.Length && uNumRes == uint.MaxValue; ++ii )
      {
         if( sTblAnimsMuerte[ii].uNumSecMorir == uSecMorir )
         {
            uNumRes = sTblAnimsMuerte[ii].uNumSecMuerto;
         }
      }
      return uNumRes;
   }



   /// <summary>
   /// Starts at index uPrimeraSec % uNumSec and walks backwards, trying at most uNumSec candidates.
   /// With three candidates and round 4, it tries index 1, then 0, then 2; the last one tried is
   /// returned even if the bicho lacks it. An empty list would divide by zero.
   /// </summary>
   static uint EligeSecuencia( uint[] pSec, uint uNumSec, CBicho pBicho )
   {
      uint uResSec;
      uint uCuenta = uNumSec;
      
      uint uPrimeraSec = (uint)Globals.g_pJuego.GetVueltaPartida();
      
      do
      {
         uResSec = pSec[(uPrimeraSec+uCuenta)%uNumSec];
         uCuenta--;
      }while( uCuenta != 0 && !pBicho.Anim_TieneSecuencia(uResSec) );
      
      return uResSec;
   }


} //CGestorEstadosLogicos
