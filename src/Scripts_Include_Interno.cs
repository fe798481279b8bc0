/*
 * Turns script configuration nodes (CMsb) into runtime objects: conditions, positions, attitudes,
 * flag masks and lists of predefined positions. It also saves and restores references to scripts
 * and groups. Init_Condicion reads the type token at index 0 and hands the node to a private
 * builder for that type. Flag names are resolved to bits by comparing them with the literal each
 * bit maps to. Most Init/Leer helpers return 0 on success and 1 on a problem. TStScript.Serialise
 * and miSav go through the same ISavRW calls for writing and reading, so the field order must stay
 * the same in both directions.
 */
using System;
using System.Globalization;


/// <summary>
/// Pairs a target creature with a position descriptor for a shot; Reset clears both.
/// </summary>
public class TTargetDisparoScript
{
  public CBicho pVictima;
  public TDescriptorPosicion DPos;
  public TTargetDisparoScript( )
  {
    // DPos must exist before Reset runs, because Reset calls DP_NULL on it.
    DPos = new TDescriptorPosicion();
    Reset();
  }
  public void Reset()
  {
    pVictima = null;
    DPos.DP_NULL( );
  }
};

public class TMsgPuedesMatar
{
  public CBicho pBichoVictima;
  public bool bPuedes;
}

public class TMsgEjecutaScript
{
  public CScript  pScript;
  public CGrupoScript pGrupo;
  public CDatoScript pParametros;
  public uint uIdLanzamiento;
  public bool bLanzado;
  public bool bConservarScriptActual;
  public bool bEjecutarScriptATodaCosta;
};

/// <summary>
/// Script state kept per owner: availability, the current and last finished scripts, and their
/// launch ids. Both ids start at NUM_INVALIDO_SCRIPT, meaning no launch yet.
/// </summary>
public class TStScript : ISavRWSerialise
{
  public bool bDisponibleParaScript;
  public uint uIdLanzamientoUltScriptFinalizado;
  public uint uIdLanzamientoScriptAct;
  public TActitudScript ActitudScript;
  public CScript pScriptAct;
  public CScript pUltScriptFinalizado;

  public TStScript()
  {
    pScriptAct = null;
    pUltScriptFinalizado = null;
    bDisponibleParaScript = true;
    ActitudScript = TActitudScript.TAS_INDEFINIDO;
    uIdLanzamientoUltScriptFinalizado = Scripts_IncludeInterno.NUM_INVALIDO_SCRIPT;
    uIdLanzamientoScriptAct = Scripts_IncludeInterno.NUM_INVALIDO_SCRIPT;
  }
  /// <summary>
  /// Each field takes the result of savType, so one call sequence handles both saving and loading.
  /// Adding or reordering a field changes the stream layout on both sides.
  /// </summary>
  public int Serialise( ISavRW _pRW )
  {
    bDisponibleParaScript = _pRW.savType( bDisponibleParaScript );
    uIdLanzamientoUltScriptFinalizado = _pRW.savType( uIdLanzamientoUltScriptFinalizado );
    uIdLanzamientoScriptAct = _pRW.savType( uIdLanzamientoScriptAct );
    // The enum goes through the stream as a uint and is cast back on return.
    ActitudScript = (TActitudScript) _pRW.savType( (uint) ActitudScript );
    miSav( _pRW );
    return 0;
  }
  /// <summary>
  /// Writes the current script reference before the last finished one; loading depends on that
  /// order.
  /// </summary>
  public int miSav( ISavRW _pRW )
  {
    Scripts_IncludeInterno.Sav_pScript( ref pScriptAct, _pRW );
    Scripts_IncludeInterno.Sav_pScript( ref pUltScriptFinalizado, _pRW );
    return 0;
  }
};

/// <summary>
/// Base condition is always met; subclasses override SeCumple.
/// </summary>
public class TCondicion
{
  public TTipoCondicion Tipo;
  public virtual bool SeCumple()
  {
    return( true );
  }
};

/// <summary>
/// Met only once something external sets bCumplida, which starts false. uEv holds the event value
/// parsed by Init_Condicion_Evento.
/// </summary>
public class TCondicion_Evento : TCondicion
{
  public uint uEv;
  public bool bCumplida;
  public override bool SeCumple()
  {
    return( bCumplida );
  }
  public TCondicion_Evento()
  {
    bCumplida = false;
  }
};

/// <summary>
/// Met when the group's public state satisfies the flag mask. pGrupo stays null until
/// Init_Condicion_FlagsGrupo assigns it, so SeCumple needs that assignment first.
/// </summary>
public class TCondicion_FlagsGrupo : TCondicion
{
  public CGrupoScript pGrupo;
  public CFlags Flags;
  public TCondicion_FlagsGrupo()
  {
    pGrupo = null;
    Flags = new CFlags();
    Flags.ClearAll();
  }
  public override bool SeCumple()
  {
    return( pGrupo.CumplesFlagsEstadoPublico( Flags.GetVal() ) ); 
  }
};


public class Scripts_IncludeInterno
{
  /// <summary>
  /// UInt32.MaxValue is the "none" sentinel for both script line numbers and script launch ids.
  /// </summary>
  public const uint NUM_INVALIDO_LINEA_SCRIPT = UInt32.MaxValue;
  public const uint NUM_INVALIDO_SCRIPT = UInt32.MaxValue;

  // Tokens de las condiciones de los scripts
  static readonly string[] pszTokensTipos = {
    "EVENTO",
    "FLAGS_GRUPO"
  };

  public static int Init_EstadoLogico( CMsb pMsb, bool bYaTaMsb, ref CGestorEstadosLogicos.TEstadoLogico pEstadoLogico, string pszScript, string pszGrupo, uint nLinea )
  { // FORMATO: ESTADO_LOGICO  <ENUM>
    string szLinea = String.Format( CultureInfo.InvariantCulture, "Script: {0}, GrupoScript: {1}, Linea: {2:D}", pszScript, pszGrupo, nLinea );
    return( CGestorEstadosLogicos.LeerEnumEstadoLogicoDesdeMsb( pMsb, ref pEstadoLogico, bYaTaMsb, szLinea, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL ) );
  }
  /// <summary>
  /// pActitud is reset to TAS_INDEFINIDO before any lookup, so a null node or a missing
  /// ACTITUD_SCRIPT key leaves it undefined and still returns 0. Only a key whose string matches no
  /// known attitude returns 1.
  /// </summary>
  public static int Init_ActitudScript( CMsb pMsb, bool bYaTaMsb, ref TActitudScript pActitud, string pszScript, string pszGrupo, uint nLinea )
  {// FORMATO: ACTITUD_SCRIPT<str>
    int iRetVal = 0;
    pActitud = TActitudScript.TAS_INDEFINIDO;
    
    if( null != pMsb )
    {
      CMsb pActitudScriptMsb;
      if( bYaTaMsb ) pActitudScriptMsb = pMsb;
      else pActitudScriptMsb = pMsb.FindKey( "ACTITUD_SCRIPT" );

      if( null != pActitudScriptMsb )
      {
        string szActitud = pActitudScriptMsb.GetStr();
        pActitud = GetActitudScriptByStr( szActitud );
        if( TActitudScript.TAS_INDEFINIDO == pActitud )
        {
          iRetVal = 1;
        }
      }
    }
    return( iRetVal );
  }
  /// <summary>
  /// Adds bits to pFlags without clearing it first. Each indexed name is matched first against the
  /// predefined bits (while FlagPublicoGrupoScriptEsPredefinido holds), then against the group's
  /// own configured flags. An unknown name sets the result to 1, but the loop goes on, so later
  /// names are still applied.
  /// </summary>
  public static int Init_FlagsEstadoPublicoGrupo( CMsb pMsb, CFlags pFlags, string pszScript, string pszGrupo, CGrupoScript pGrupo )
  {
    int iRetVal = 0;
    if( null != pMsb && 0 < pMsb.GetNumIndexed() )
    {
      uint uCont;

      for( int i=0; i<pMsb.GetNumIndexed(); i++ )
      {
        bool bFlagEncontrado = false;
        string szFlag = pMsb.GetByIndex( i ).GetStr();
        for( uCont=0; CGrupoScript.FlagPublicoGrupoScriptEsPredefinido( uCont ) && bFlagEncontrado == false; uCont++ )
        {
          uint uFlag = ( 1u << (int) uCont );
          if( Base.EqualStringNoCase( szFlag, Scripts_IncludeInterno.GetLitFlagPredefEstadoPublicoGrupo( uFlag ) ) )
          {
            bFlagEncontrado = true;          
            pFlags.Set( uFlag );
          }
        }
        if( bFlagEncontrado == false )
        {
          // Set is called with whatever the group returns. The name only counts as found when that
          // bit value is nonzero.
          uint uBitFlag = pGrupo.GetFlagConfiguradoEstadoPublico( szFlag );
          pFlags.Set( uBitFlag );
          bFlagEncontrado = ( 0 != uBitFlag );
        }
        if( bFlagEncontrado == false )
        {
          iRetVal = 1;
        }
      }
    }
    return( iRetVal );
  }

  /// <summary>
  /// Returns 0 with a null condition when the CONDICION node is missing or has no indexed entries.
  /// An unrecognised type token returns 1 with a null condition. The builders hand out their object
  /// before checking parameters, so a failure from them can still come with a non-null condition.
  /// </summary>
  public static int Init_Condicion( CMsb pMsb, bool bYaTaMsb, ref TCondicion ppCondicion, string pszScript, string pszGrupo )
  {
    // En el pergamino del script pondremos, dentro de 'ENTRADA', un 
    // ARRAY 'CONDICION' indicando un tipo de condicion y dependiendo de 
    // este tipo, indicará más cosas. Los tipos de condiciones son
    // con el formato:
    /*
              CONDICION
              []
                "tipo_condición"
                parámetro_C1
                parámetro_C2
                ...
    */
    // Las condiciones que hay son:
    // EVENTO
    // FLAGS_GRUPO 
    int iRetVal;
    
    CMsb pMsbCondicion;
    if( bYaTaMsb ) pMsbCondicion = pMsb;
    else pMsbCondicion = pMsb.FindKey( "CONDICION" );
    
    TCondicion pTempCondicion = null;
    int iEstado = 0;
    
    if( null != pMsbCondicion && 0 < pMsbCondicion.GetNumIndexed() )
    {
      TTipoCondicion uTipo = TTipoCondicion.TCND_INDEFINIDO;
      uint uCont;
      string szTipoCondicion = pMsbCondicion.GetByIndex( 0 ).GetStr();
      // The bound 2 is the number of entries in pszTokensTipos, and a token's position is cast
      // straight to TTipoCondicion. Token order must match the enum values, and a new token needs
      // this bound raised.
      for( uCont=0; uCont<2; uCont++ )
      {
        if( Base.EqualStringNoCase( Scripts_IncludeInterno.pszTokensTipos[ uCont ], szTipoCondicion ) )
        {
          uTipo = (TTipoCondicion) uCont;
        }
      }
      switch( uTipo )
      {
        case TTipoCondicion.TCND_EVENTO:
          iEstado = Scripts_IncludeInterno.Init_Condicion_Evento( pMsbCondicion, ref pTempCondicion, pszScript, pszGrupo );
          break;
        case TTipoCondicion.TCND_FLAGS_GRUPO:
          iEstado = Scripts_IncludeInterno.Init_Condicion_FlagsGrupo( pMsbCondicion, ref pTempCondicion, pszScript, pszGrupo );
          break;
        case TTipoCondicion.TCND_INDEFINIDO:
          iEstado = 1;
          break;
      }
    }
    ppCondicion = pTempCondicion;
    iRetVal = iEstado;

    return( iRetVal );
  }
  
  
  /// <summary>
  /// Expects "POS x y z sector". With no node, the position becomes zero and the sector null. A
  /// node with fewer than four entries is dropped without touching DPos. In both cases the result
  /// is 1 only when bAvisarNoHay is true.
  /// </summary>
  public static int Init_DPos( CMsb pMsb, bool bYaTaMsb, TDescriptorPosicion pDPos, string pszScript, string pszGrupo, uint nLinea, bool bAvisarNoHay = true )
  {
    int iRetVal = 0;
    
    CMsb pMsbPos = null;
    if( null != pMsb )
    {
      if( bYaTaMsb ) pMsbPos = pMsb;
      else pMsbPos = pMsb.FindKey( "POS" );
    }
    if( null == pMsbPos )
    {
      pDPos.pSector = null;
      pDPos.Posicion = TVector3.Zero;
      if( bAvisarNoHay ) iRetVal = 1;
    }
    
    if( null != pMsbPos && pMsbPos.GetNumIndexed() < 4 )
    {
      if( bAvisarNoHay ) iRetVal = 1;
      pMsbPos = null;
    }
    
    // "POS <r> <r> <r> <str>
    string szNombreSector = "";
    if( null != pMsbPos )
    {
      // The coordinates are stored before the sector is resolved, so a failed lookup still leaves
      // them in DPos.
      pDPos.Posicion.x = pMsbPos.GetByIndex( 0 ).GetFloat();
      pDPos.Posicion.y = pMsbPos.GetByIndex( 1 ).GetFloat();
      pDPos.Posicion.z = pMsbPos.GetByIndex( 2 ).GetFloat();
      szNombreSector = pMsbPos.GetByIndex( 3 ).GetStr();
    }
    
    // The sector name is turned into a visual scenario id (-1 means unknown, giving 1). The sector
    // containing the position is then searched in that map, and a null result gives 1.
    if( iRetVal == 0 && null != pMsbPos )
    {
      int iEscenarioMundoVisual = Globals.g_pMundo.GetIdEscenarioMundoVisualByName( szNombreSector );
      if( -1 == iEscenarioMundoVisual ) iRetVal = 1;
      if( iRetVal == 0 )
      {
        pDPos.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa( iEscenarioMundoVisual ).FindSector3D( pDPos.Posicion );
        if( null == pDPos.pSector ) iRetVal = 1;
      }
    }
    
    return( iRetVal );
  }

  /// <summary>
  /// POSICIONES may be an array of names or a single string; each name is looked up in the world's
  /// position bank. The ref outputs are written only on full success, so on failure the caller's
  /// values stay as they were. A missing node returns 1.
  /// </summary>
  public static int LeerListaPosPredefDesdeMsb( CMsb pMsb, bool bYaTaMsb, ref UInt32 pCantPosiciones, ref CPosicion[] ppapPosiciones, string pszScript, string pszGrupo, bool bAvisarDeError = true )
  {
    int iRetVal = 0;
    CPosicion[] apPosiciones = null;
    UInt32 uCantPosiciones;

    CMsb pMsbLista = null;
    if( null != pMsb )
    {
      if( bYaTaMsb ) pMsbLista = pMsb;
      else pMsbLista = pMsb.FindKey( "POSICIONES" );
    }
    
    if( null != pMsbLista )
    {
      if( 0 < pMsbLista.GetNumIndexed() )
      {
        uCantPosiciones = (UInt32) pMsbLista.GetNumIndexed();
        apPosiciones = new CPosicion[ uCantPosiciones ];
        // The loop stops at the first name the bank does not know. Example: ["A","X","B"] with X
        // unknown never looks up B.
        for( uint uCont = 0; uCont<uCantPosiciones && iRetVal == 0; uCont++ )
        {
          string szPosPredef = pMsbLista.GetByIndex( (int) uCont ).GetStr();
          apPosiciones[ uCont ] = Globals.g_pMundo.GetBancoPosiciones().GetPosicionByName( szPosPredef );
          if( null == apPosiciones[ uCont ] ) iRetVal = 1;
        }
      }
      else
      {
        // A node with no indexed entries is read as one name, giving a count of 1.
        uCantPosiciones = 1;
        apPosiciones = new CPosicion[ uCantPosiciones ];
        string szPosPredef = pMsbLista.GetStr();
        apPosiciones[ 0 ] = Globals.g_pMundo.GetBancoPosiciones().GetPosicionByName( szPosPredef );
        if( null == apPosiciones[ 0 ] ) iRetVal = 1;
      }
      
      if( iRetVal == 0 )
      {
        pCantPosiciones = uCantPosiciones;
        ppapPosiciones = apPosiciones;
      }
      else
      {
        apPosiciones = null;
      }
    }
    else
    {
      iRetVal = 1;
    }
    
    return( iRetVal );
  }
  
  /// <summary>
  /// Clears pFlags first, then tries every one of the 32 bits for each name, comparing
  /// case-insensitively with GetLitFlagReactividadScript. Example: "salir_del_sitio" sets
  /// SALIR_DEL_SITIO. Unknown names make the result 1 without stopping the loop.
  /// </summary>
  public static int LeerFlagsReactividadDesdeMsb( CMsb pMsb, CFlags pFlags, string pszScript, string pszGrupo, uint nLinea )
  {
    int iRetVal = 0;
    
    pFlags.ClearAll();
    
    if( null != pMsb && 0 < pMsb.GetNumIndexed() )
    {
      uint uCont;

      for( int i=0; i<pMsb.GetNumIndexed(); i++ )
      {
        bool bFlagEncontrado = false;
        string szFlag = pMsb.GetByIndex( i ).GetStr();
        for( uCont=0; uCont<32u && bFlagEncontrado == false; uCont++ )
        {
          uint uFlag = ( 1u << (int) uCont );
          if( Base.EqualStringNoCase( szFlag, Scripts_IncludeInterno.GetLitFlagReactividadScript( uFlag ) ) )
          {
            bFlagEncontrado = true;          
            pFlags.Set( uFlag );
          }
        }
        if( bFlagEncontrado == false )
        {
          iRetVal = 1;
        }
      }
    }
    return( iRetVal );
  }


  public static uint GetEventoCondicion( TCondicion pCondicion )
  {
    // The cast requires a TCondicion_Evento; any other TCondicion subtype throws
    // InvalidCastException.
    return( ( (TCondicion_Evento) pCondicion).uEv );
  }
  /// <summary>
  /// Only bit value 1 has a name; every other value gives "DESCONOCIDO".
  /// Init_FlagsEstadoPublicoGrupo matches names against this.
  /// </summary>
  public static string GetLitFlagPredefEstadoPublicoGrupo( uint uFlag )
  {
    string szRetVal = "DESCONOCIDO";
    if( 1 == uFlag ) szRetVal = "TODOS_MIEMBROS_MUERTOS";
    return szRetVal;
  }
  
  /// <summary>
  /// Lists the five known flags in a fixed order, each followed by the terminator. Example:
  /// VER_ENEMIGOS and SALIR_DEL_SITIO set, bConRetLinea false gives "REACTIVO_VER_ENEMIGOS
  /// SALIR_DEL_SITIO " with a trailing space. When no flag is set, the text is "NINGUN FLAG\n"
  /// whatever the terminator.
  /// </summary>
  public static void GetStringFlagsReactividadScript( CFlags Flags, ref string pszLit, bool bConRetLinea = true )
  {
    string szTerminador;
    if( bConRetLinea ) szTerminador = "\n";
    else szTerminador = " ";
    
    pszLit = "";
    if( Flags.IsSet( CConstantesScripts.REACTIVO_VER_ENEMIGOS ) )
    {
      pszLit = pszLit + Scripts_IncludeInterno.GetLitFlagReactividadScript( CConstantesScripts.REACTIVO_VER_ENEMIGOS );
      pszLit = pszLit + szTerminador;
    }
    if( Flags.IsSet( CConstantesScripts.REACTIVO_OIR_SONIDOS ) )
    {
      pszLit = pszLit + Scripts_IncludeInterno.GetLitFlagReactividadScript( CConstantesScripts.REACTIVO_OIR_SONIDOS );
      pszLit = pszLit + szTerminador;
    }
    if( Flags.IsSet( CConstantesScripts.SALIR_DEL_SITIO ) )
    {
      pszLit = pszLit + Scripts_IncludeInterno.GetLitFlagReactividadScript( CConstantesScripts.SALIR_DEL_SITIO );
      pszLit = pszLit + szTerminador;
    }
    if( Flags.IsSet( CConstantesScripts.ATENDER_CADAVERES ) )
    {
      pszLit = pszLit + Scripts_IncludeInterno.GetLitFlagReactividadScript( CConstantesScripts.ATENDER_CADAVERES );
      pszLit = pszLit + szTerminador;
    }
    if( Flags.IsSet( CConstantesScripts.ATENDER_DISTRACCIONES ) )
    {
      pszLit = pszLit + Scripts_IncludeInterno.GetLitFlagReactividadScript( CConstantesScripts.ATENDER_DISTRACCIONES );
      pszLit = pszLit + szTerminador;
    }
    if( pszLit.Length == 0 )
    {
      pszLit = "NINGUN FLAG\n";
    }
  }
  
  /// <summary>
  /// The reverse of the name matching in LeerFlagsReactividadDesdeMsb. The switch needs the
  /// CConstantesScripts values to be distinct constants.
  /// </summary>
  public static string GetLitFlagReactividadScript( uint uFlag )
  {
    string szRetVal = "DESCONOCIDO";
    switch( uFlag )
    {
      case CConstantesScripts.REACTIVO_VER_ENEMIGOS: szRetVal = "REACTIVO_VER_ENEMIGOS"; break;
      case CConstantesScripts.REACTIVO_OIR_SONIDOS: szRetVal = "REACTIVO_OIR_SONIDOS"; break;
      case CConstantesScripts.SALIR_DEL_SITIO: szRetVal = "SALIR_DEL_SITIO"; break;
      case CConstantesScripts.ATENDER_CADAVERES: szRetVal = "ATENDER_CADAVERES"; break;
      case CConstantesScripts.ATENDER_DISTRACCIONES: szRetVal = "ATENDER_DISTRACCIONES"; break;
    }
    return( szRetVal );
  }  
  
  public static bool EsLitMsbIndex( CMsb pMsb, int iIndice, string pszLit )
  {
    bool bRetval = false;
    // The count check keeps GetByIndex in range; a null node or too-short node gives false.
    if( null != pMsb && pMsb.GetNumIndexed() > iIndice )
    {
      if( Base.EqualStringNoCase( pMsb.GetByIndex( iIndice ).GetStr(), pszLit ) )
      {
        bRetval = true;
      }
    }
    return( bRetval );
  }

  // Estas son funciones locales, que no se exportan a la zona publica.

  private static int Init_Condicion_FlagsGrupo( CMsb pMsb, ref TCondicion ppCondicion, string pszScript, string pszGrupo )
  { // "FLAGS_GRUPO <str_grupo> []
    // Expects "FLAGS_GRUPO group [flags]", so at least three entries. The group is resolved by
    // name before its flags are parsed, because configured flag names are looked up in that group.
    int iRetVal = 0;

    TCondicion_FlagsGrupo pCondicion = new TCondicion_FlagsGrupo();
    ppCondicion = pCondicion;
    pCondicion.Tipo = TTipoCondicion.TCND_FLAGS_GRUPO;
    
    if( null != pMsb && pMsb.GetNumIndexed() > 2 )
    {
      string szGrupo = pMsb.GetByIndex( 1 ).GetStr();
      pCondicion.pGrupo = Globals.g_pMundo.GetGestorGruposScript().GetGrupoByName( szGrupo );
      if( null == pCondicion.pGrupo )
      {
        iRetVal = 1;
      }
      if( iRetVal == 0 )
      {
        iRetVal = Init_FlagsEstadoPublicoGrupo( pMsb.GetByIndex( 2 ), pCondicion.Flags, pszScript, pszGrupo, pCondicion.pGrupo );
      }
    }
    else
    {
      iRetVal = 1;
    }
    return( iRetVal );    
  }
  
  /// <summary>
  /// Expects "EVENTO value"; entry 1 is converted with Base.Str2Fli. The node is not null-checked
  /// here, so the caller must pass one. With fewer than two entries the result is 1 and uEv stays
  /// 0.
  /// </summary>
  private static int Init_Condicion_Evento( CMsb pMsb, ref TCondicion ppCondicion, string pszScript, string pszGrupo )
  { // "EVENTO <r>"
    int iRetVal = 0;
    
    TCondicion_Evento pCondicion = new TCondicion_Evento();
    ppCondicion = pCondicion;
    pCondicion.Tipo = TTipoCondicion.TCND_EVENTO;
    
    if( pMsb.GetNumIndexed() > 1 )
    {
      string szEv = pMsb.GetByIndex( 1 ).GetStr();
      pCondicion.uEv = Base.Str2Fli( szEv );
    }
    else
    {
      iRetVal = 1;
    }

    return( iRetVal );    
  }
    
  /// <summary>
  /// Matching ignores case; any text not listed gives TAS_INDEFINIDO, which Init_ActitudScript
  /// reports as 1.
  /// </summary>
  private static TActitudScript GetActitudScriptByStr( string szLit )
  {
    TActitudScript uRetVal = TActitudScript.TAS_INDEFINIDO;
    if( Base.EqualStringNoCase( szLit, "DISPARANDO_APOSTADO" ) )
    {
      uRetVal = TActitudScript.TAS_DISPARANDO_APOSTADO;
    }
    else if( Base.EqualStringNoCase( szLit, "ESPERANDO_PARA_APOSTARSE" ) )
    {
      uRetVal = TActitudScript.TAS_ESPERANDO_PARA_APOSTARSE;
    }
    else if( Base.EqualStringNoCase( szLit, "CORRIENDO_Y_DISPARANDO" ) )
    {
      uRetVal = TActitudScript.TAS_CORRIENDO_Y_DISPARANDO;
    }
    else if( Base.EqualStringNoCase( szLit, "ACERCANDO" ) )
    {
      uRetVal = TActitudScript.TAS_ACERCANDO;
    }
    else if( Base.EqualStringNoCase( szLit, "APOSTADO" ) )
    {
      uRetVal = TActitudScript.TAS_APOSTADO;
    }
    else if( Base.EqualStringNoCase( szLit, "CORRIENDO" ) )
    {
      uRetVal = TActitudScript.TAS_CORRIENDO;
    }
    else if( Base.EqualStringNoCase( szLit, "ANDANDO_TRANQUILO" ) )
    {
      uRetVal = TActitudScript.TAS_ANDANDO_TRANQUILO;
    }
    else if( Base.EqualStringNoCase( szLit, "TUMBADO_ASUSTADO" ) )
    {
      uRetVal = TActitudScript.TAS_TUMBADO_ASUSTADO;
    }
    else if( Base.EqualStringNoCase( szLit, "DISPARANDO" ) )
    {
      uRetVal = TActitudScript.TAS_DISPARANDO;
    }
    else if( Base.EqualStringNoCase( szLit, "RESERVA" ) )
    {
      uRetVal = TActitudScript.TAS_RESERVA;
    }

    return uRetVal;
  }


  /// <summary>
  /// Output names carry the TAS_ prefix, so they differ from the literals GetActitudScriptByStr
  /// accepts. Values outside the listed members give "--DESCONOCIDO--".
  /// </summary>
  private static string GetLitActitudScript( TActitudScript Actitud )
  {
    string szRetVal;
    switch( Actitud )
    {
      case TActitudScript.TAS_DISPARANDO_APOSTADO: szRetVal = "TAS_DISPARANDO_APOSTADO"; break;
      case TActitudScript.TAS_ESPERANDO_PARA_APOSTARSE: szRetVal = "TAS_ESPERANDO_PARA_APOSTARSE"; break;
      case TActitudScript.TAS_CORRIENDO_Y_DISPARANDO: szRetVal = "TAS_CORRIENDO_Y_DISPARANDO"; break;
      case TActitudScript.TAS_ACERCANDO: szRetVal = "TAS_ACERCANDO"; break;
      case TActitudScript.TAS_APOSTADO: szRetVal = "TAS_APOSTADO"; break;
      case TActitudScript.TAS_CORRIENDO: szRetVal = "TAS_CORRIENDO"; break;
      case TActitudScript.TAS_ANDANDO_TRANQUILO: szRetVal = "TAS_ANDANDO_TRANQUILO"; break;
      case TActitudScript.TAS_TUMBADO_ASUSTADO: szRetVal = "TAS_TUMBADO_ASUSTADO"; break;
      case TActitudScript.TAS_DISPARANDO: szRetVal = "TAS_DISPARANDO"; break;
      case TActitudScript.TAS_RESERVA: szRetVal = "TAS_RESERVA"; break;
      case TActitudScript.TAS_INDEFINIDO: szRetVal = "TAS_INDEFINIDO"; break;
      default: szRetVal = "--DESCONOCIDO--"; break;
    }
    return( szRetVal );
  }

  /// <summary>
  /// A constant is recognised only as a two-entry node, with the type name at index 0; any other
  /// shape is undefined.
  /// </summary>
  private static TTipoDatoScript ObtenerTipoDatoScriptConstanteDeUnMsb( CMsb pMsb )
  {
    TTipoDatoScript uRetVal = TTipoDatoScript.TDS_INDEFINIDO;
    if( 2 == pMsb.GetNumIndexed() )
    {
      uRetVal = CDatoScript.GetTipoDatoScriptBySz( pMsb.GetByIndex( 0 ).GetStr() );
    }
    return( uRetVal );
  }

  // Funciones Exportadas

  public static void Sav_pGrupoScript( ref CGrupoScript ppGrupo, ISavRW _pRW )
  { // El grupo se indexa por su nombre, que es inmutable.
    // A presence bool goes first. The group is then stored by name and found again by name on
    // load. If the saved pointer was null, nothing else is read and ppGrupo is left as it was; an
    // unknown name loads as null.
    CGrupoScript pGrupo = ppGrupo;
    if( _pRW.savType( null != pGrupo ) )
    {
      if( _pRW.IsWriting() )
      {
        Sav_GrabaString( pGrupo.GetNombreString(), _pRW );
      }
      else
      {
        string szGrupo = "";
        Sav_CargaString( ref szGrupo, _pRW );
        pGrupo = Globals.g_pMundo.GetGestorGruposScript().GetGrupoByName( szGrupo );
        ppGrupo = pGrupo;
      }
    }
  }

  /// <summary> Salva una referencia de un tipo Script: su grupo y su número dentro del grupo. </summary> 
  public static void Sav_pScript( ref CScript ppScript, ISavRW _pRW )
  {
    // Layout: presence bool, group reference, then the script's number within that group. Loading
    // calls GetScript on the reloaded group, so that group must resolve to non-null.
    CScript pScript = ppScript;
    if( _pRW.savType( null != pScript ) )
    {
      // The null check keeps this line from dereferencing a null script.
      CGrupoScript pGrupo = ( pScript != null ? pScript.GetGrupo() : null );
      Sav_pGrupoScript( ref pGrupo, _pRW );
      if( _pRW.IsWriting() )
      {
        _pRW.savType( pScript.GetGrupo().GetNumScript( pScript ) ); // así cargaré según su propio método como si estuviera indexado.
      }
      else
      {
        uint uNumScript = _pRW.savType( (uint) 0 );
        ppScript = pGrupo.GetScript( uNumScript );
      }
    }
  }

  /// <summary> A partir de un msb de dato determina el tipo de dato: si es un nombre de una variable, una constante de tipo Wsad, D3DXVECTOR3, etc. </summary> 
  public static TTipoDatoScript ObtenerTipoDatoScriptDeUnMsb( CMsb pMsb, CCjtoVarScript pCjtoVar )
  {
    // Order of checks: atomic variable, indexed variable, function return type, condition (always
    // TDS_BOOL), then constant. Each later check runs only while the type is still undefined,
    // except the indexed-variable check. Without pCjtoVar, variables stay undefined and fall
    // through to the function and constant checks.
    TTipoDatoScript uRetVal = TTipoDatoScript.TDS_INDEFINIDO;
    
    // Antes de reconocer un dato como constante comprueba que no sea una variable local.
    // Si es una variable determina el tipo que tiene.
    if( TVarScript.EsUnaVariableAtomica( pMsb ) )
    {
      string pszNombreVariable = "";
      TVarScript.ExtraeNombreVariable( pMsb, ref pszNombreVariable );
      if( pCjtoVar != null )
      {
        uRetVal = pCjtoVar.GetTipoVar( pszNombreVariable, 0 );
      }
    }
    // For an indexed variable, GetTipoVar gives the whole list's type, so GetTipoSimple reduces it
    // to the element type.
    if( TVarScript.EsUnaVariableIndice( pMsb ) )
    { // Hay que determinar que es una var indice puesto que el tipo devuelto por el cjto  es el de la lista completa 
      // y no serviria para determinar la coherencia.
      string pszNombreVariable = "";
      TVarScript.ExtraeNombreVariable(pMsb, ref pszNombreVariable );
      if( pCjtoVar != null )
      {
        uRetVal = CDatoListaScript.GetTipoSimple( pCjtoVar.GetTipoVar( pszNombreVariable, 0 ) );
      }
    }
    if( TTipoDatoScript.TDS_INDEFINIDO == uRetVal ) // Si no es una variable comprobar si es una función.
    {
      if( CGestorFuncionesScript.EsUnaFuncion( pMsb ) )
      {
        string pszNombreFuncion = "";
        // The function number comes from the name, and the return type from that number.
        CGestorFuncionesScript.ExtraeNombreFuncion( pMsb, ref pszNombreFuncion );
        // Averiguar el tipo de dato que devuelve la función.
        uRetVal = Globals.g_pMundo.GetGestorGruposScript().GetGestorFuncionesScript().GetTipoDevuelto( Globals.g_pMundo.GetGestorGruposScript().GetGestorFuncionesScript().GetNumFuncionBySz( pszNombreFuncion ) );
      }
    }
    // Comprobamos que sea una condición.
    if( TTipoDatoScript.TDS_INDEFINIDO == uRetVal )
    {
      if( CCondicionScript.EsUnaCondicion( pMsb ) )
      {
        uRetVal = TTipoDatoScript.TDS_BOOL;
      }
    }
    
    if( TTipoDatoScript.TDS_INDEFINIDO == uRetVal ) // Si no es nada de lo anterior comprobar si es una constante.
    {
      uRetVal = ObtenerTipoDatoScriptConstanteDeUnMsb( pMsb );
    }
    return( uRetVal );
  }



  public static void Sav_CargaString( ref string psz, ISavRW _pRW )
  // Servicio que se encarga de cargar un String mediante el interfaz RW que pasa el gestor de scripts.
  {
    // Passes a null string and keeps the value returned by savStandardSerialise as the loaded
    // string.
    psz = _pRW.savStandardSerialise( (string) null );
  }

  public static void Sav_GrabaString( string psz, ISavRW _pRW )
  // Servicio que se encarga de salvar un String mediante el interfaz RW que pasa el gestor de scripts.
  {
    _pRW.savStandardSerialise( psz );
  }
}
