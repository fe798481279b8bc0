/*
 * Holds one user's profile: name, id, difficulty, the texts of saved games by slot, one record per
 * mission, and a table of creature types already explained in the notebook. Each mission record
 * keeps, for every difficulty level, its availability, medal, points by category and completion
 * time. Init builds a new profile or reads one from a ByteBufferParser, and Save writes the fields
 * in the order that reader expects. Missions are looked up by mission and directory name through
 * one shared iterator. CargarInformacionDeLibretaYaMostrada records this profile in a static field
 * as the one loaded into the world, and Save then merges back the types the world has explained
 * since.
 */
using System;
using System.Collections.Generic;

///////////////////////////////////////////////////////////////////////////////
//
// CUserPerfil
//
// Perfil de un usuario: nombre, dificultad, textos de las partidas grabadas,
// informacion de cada mision jugada (disponibilidad, puntos, condecoracion y
// tiempo por nivel de dificultad) y la tabla de tipos de bicho ya explicados
// en la libreta. CPerfiles los guarda todos en PERFILES.DAT.
//
///////////////////////////////////////////////////////////////////////////////
public class CUserPerfil
{
  // Marca de cabecera de cada usuario dentro del fichero de perfiles.
  private const uint SaveCodeUser = ('U'<<24) | ('S'<<16) | ('R'<<8) | ('1');

  // Anchos fijos de los campos de texto en el fichero.
  private const int LEN_NOMBRE     = 32;
  /// <summary>
  /// The directory and mission widths are used both by CInfoMision.Save and by CInfoMision.Load, so
  /// changing one of them changes the file layout for every profile.
  /// </summary>
  private const int LEN_DIRECTORIO = 64;
  private const int LEN_MISION     = 32;
  private const int LEN_TEXTO      = 64;
  /// <summary>
  /// LEN_FECHA is the width of both the date and the play-time string of a saved game.
  /// </summary>
  private const int LEN_FECHA      = 32;

  // Debe coincidir con el tamano de la tabla de tipos explicados de CMundo.
  private const int NUM_TIPOS_BICHO = 131;

  // Perfil cuya tabla de bichos explicados esta cargada en el mundo actual.
  private static CUserPerfil st_pPerfilEnMundo = null;

  //-----------------------------------------------------------------------------
  // TInfoPuntos: puntos de un concepto por nivel de dificultad
  //-----------------------------------------------------------------------------
  public class TInfoPuntos
  {
    /// <summary>
    /// One value per difficulty level, reached through Get and Set with the ND_ constants.
    /// </summary>
    public int iPuntosFacil;
    public int iPuntosNormal;
    public int iPuntosDificil;

    /// <summary>
    /// Any level other than the three ND_ constants returns 0, so an unknown level reads as no
    /// points.
    /// </summary>
    public int Get(uint uDif) {
      switch(uDif) {
        case Dificultad.ND_FACIL:   return iPuntosFacil;
        case Dificultad.ND_NORMAL:  return iPuntosNormal;
        case Dificultad.ND_DIFICIL: return iPuntosDificil;
      }
      return 0;
    }

    /// <summary>
    /// An unknown level is ignored and nothing is stored.
    /// </summary>
    public void Set(uint uDif, int iPuntos) {
      switch(uDif) {
        case Dificultad.ND_FACIL:   iPuntosFacil   = iPuntos; break;
        case Dificultad.ND_NORMAL:  iPuntosNormal  = iPuntos; break;
        case Dificultad.ND_DIFICIL: iPuntosDificil = iPuntos; break;
      }
    }

    /// <summary>
    /// Writes easy, normal and hard in that order; the uint cast keeps the bits of a negative
    /// value, which Load reads back with ReadInt.
    /// </summary>
    public void Save(ByteBufferParser aParser) {
      aParser.WriteUint((uint)iPuntosFacil);
      aParser.WriteUint((uint)iPuntosNormal);
      aParser.WriteUint((uint)iPuntosDificil);
    }

    public void Load(ByteBufferParser aParser) {
      iPuntosFacil   = aParser.ReadInt();
      iPuntosNormal  = aParser.ReadInt();
      iPuntosDificil = aParser.ReadInt();
    }
  }

  //-----------------------------------------------------------------------------
  // TTiempo: tiempo empleado en completar una mision. -1 en las horas indica
  // que la mision aun no se ha completado en ese nivel.
  //-----------------------------------------------------------------------------
  public class TTiempo
  {
    /// <summary>
    /// -1 means not completed at this level; EstaCompletada only looks at iHoras.
    /// </summary>
    public int iHoras = -1;
    public int iMinutos = -1;
    public int iSegundos = -1;

    /// <summary>
    /// Hours, minutes and seconds in that order; an unset -1 is written with all bits set.
    /// </summary>
    public void Save(ByteBufferParser aParser) {
      aParser.WriteUint((uint)iHoras);
      aParser.WriteUint((uint)iMinutos);
      aParser.WriteUint((uint)iSegundos);
    }

    public void Load(ByteBufferParser aParser) {
      iHoras    = aParser.ReadInt();
      iMinutos  = aParser.ReadInt();
      iSegundos = aParser.ReadInt();
    }
  }

  //-----------------------------------------------------------------------------
  // CInfoMision: lo que el perfil sabe de una mision
  //-----------------------------------------------------------------------------
  public class CInfoMision
  {
    /// <summary>
    /// Directory and mission name together identify the entry; GetMisionByName compares both,
    /// ignoring case.
    /// </summary>
    public string m_sDirectorio;
    public string m_sMision;

    // Disponibilidad por nivel de dificultad: 1 disponible, 0 bloqueada.
    private int[] m_aiDisponibilidad = new int[Dificultad.CANT_NIVELES_DIFICULTAD];
    // Condecoracion conseguida por nivel de dificultad (0 ninguna).
    private int[] m_aiCondecoracion = new int[Dificultad.CANT_NIVELES_DIFICULTAD];

    /// <summary>
    /// The general score; MisionCompletada compares a new result against it to decide whether all
    /// the category scores are replaced.
    /// </summary>
    public TInfoPuntos m_InfoPuntos        = new TInfoPuntos();
    public TInfoPuntos m_InfoPuntosTiempo  = new TInfoPuntos();
    public TInfoPuntos m_InfoPuntosObjSec  = new TInfoPuntos();
    public TInfoPuntos m_InfoPuntosHerido  = new TInfoPuntos();
    public TInfoPuntos m_InfoPuntosEnNeut  = new TInfoPuntos();
    public TInfoPuntos m_InfoPuntosEnSinD  = new TInfoPuntos();
    public TInfoPuntos m_InfoPuntosEnSinM  = new TInfoPuntos();
    public TInfoPuntos m_InfoPuntosNoDete  = new TInfoPuntos();
    public TInfoPuntos m_InfoPuntosEscVis  = new TInfoPuntos();
    /// <summary>
    /// Holds the number of game loads taken from the score, not a points value passed in by the
    /// caller.
    /// </summary>
    public TInfoPuntos m_InfoPuntosVecCar  = new TInfoPuntos();

    /// <summary>
    /// One completion time per level, selected by GetTiempo.
    /// </summary>
    public TTiempo m_TiempoFacil   = new TTiempo();
    public TTiempo m_TiempoNormal  = new TTiempo();
    public TTiempo m_TiempoDificil = new TTiempo();

    /// <summary>
    /// Null names become empty strings, so a new entry never stores null.
    /// </summary>
    public CInfoMision(string pszDirectorio, string pszMision) {
      m_sDirectorio = (pszDirectorio != null) ? pszDirectorio : "";
      m_sMision = (pszMision != null) ? pszMision : "";
    }

    //---------------------------------------------------------------------------
    // GetDisponibilidad / SetDisponibilidad
    //---------------------------------------------------------------------------
    public int GetDisponibilidad(uint uDif) {
      // The arrays are sized to CANT_NIVELES_DIFICULTAD and indexed by the level itself; a level
      // at or past that count returns 0 instead of throwing.
      return (uDif < Dificultad.CANT_NIVELES_DIFICULTAD) ? m_aiDisponibilidad[uDif] : 0;
    }

    /// <summary>
    /// An out-of-range level is ignored.
    /// </summary>
    public void SetDisponibilidad(uint uDif, int iDisponibilidad) {
      if(uDif < Dificultad.CANT_NIVELES_DIFICULTAD) {
        m_aiDisponibilidad[uDif] = iDisponibilidad;
      }
    }

    //---------------------------------------------------------------------------
    // GetPuntos: medallas de la puntuacion general en ese nivel
    //---------------------------------------------------------------------------
    public int GetPuntos(uint uDif) {
      // Only the general score; the category scores are read from their own TInfoPuntos fields.
      return m_InfoPuntos.Get(uDif);
    }

    //---------------------------------------------------------------------------
    // GetCondecoracion / SetCondecoracion
    //---------------------------------------------------------------------------
    public int GetCondecoracion(uint uDif) {
      return (uDif < Dificultad.CANT_NIVELES_DIFICULTAD) ? m_aiCondecoracion[uDif] : 0;
    }

    public void SetCondecoracion(uint uDif, int iCondecoracion) {
      if(uDif < Dificultad.CANT_NIVELES_DIFICULTAD) {
        m_aiCondecoracion[uDif] = iCondecoracion;
      }
    }

    //---------------------------------------------------------------------------
    // GetTiempo
    //---------------------------------------------------------------------------
    public TTiempo GetTiempo(uint uDif) {
      // An unknown level returns null; EstaCompletada treats that as not completed.
      switch(uDif) {
        case Dificultad.ND_FACIL:   return m_TiempoFacil;
        case Dificultad.ND_NORMAL:  return m_TiempoNormal;
        case Dificultad.ND_DIFICIL: return m_TiempoDificil;
      }
      return null;
    }

    //---------------------------------------------------------------------------
    // EstaCompletada: la mision tiene un tiempo apuntado en ese nivel
    //---------------------------------------------------------------------------
    public bool EstaCompletada(uint uDif) {
      // A fresh entry has iHoras -1 and so is not completed; MisionCompletada writes 0:0:0 when
      // there is no score, which still counts as completed.
      TTiempo pTiempo = GetTiempo(uDif);
      return (pTiempo != null) && (pTiempo.iHoras != -1);
    }

    //---------------------------------------------------------------------------
    // Save / Load
    //---------------------------------------------------------------------------
    public void Save(ByteBufferParser aParser) {
      // Layout: directory, mission, then availability and medal interleaved per level, the ten
      // points blocks, then the three times; Load must read in exactly this order.
      aParser.WriteString(m_sDirectorio, LEN_DIRECTORIO);
      aParser.WriteString(m_sMision, LEN_MISION);
      for(uint i = 0; i < Dificultad.CANT_NIVELES_DIFICULTAD; i++) {
        aParser.WriteUint((uint)m_aiDisponibilidad[i]);
        aParser.WriteUint((uint)m_aiCondecoracion[i]);
      }
      m_InfoPuntos.Save(aParser);
      m_InfoPuntosTiempo.Save(aParser);
      m_InfoPuntosObjSec.Save(aParser);
      m_InfoPuntosHerido.Save(aParser);
      m_InfoPuntosEnNeut.Save(aParser);
      m_InfoPuntosEnSinD.Save(aParser);
      m_InfoPuntosEnSinM.Save(aParser);
      m_InfoPuntosNoDete.Save(aParser);
      m_InfoPuntosEscVis.Save(aParser);
      m_InfoPuntosVecCar.Save(aParser);
      m_TiempoFacil.Save(aParser);
      m_TiempoNormal.Save(aParser);
      m_TiempoDificil.Save(aParser);
    }

    /// <summary>
    /// Mirrors Save field by field; the arrays keep the length they were created with.
    /// </summary>
    public void Load(ByteBufferParser aParser) {
      m_sDirectorio = aParser.ReadString(LEN_DIRECTORIO);
      m_sMision = aParser.ReadString(LEN_MISION);
      for(uint i = 0; i < Dificultad.CANT_NIVELES_DIFICULTAD; i++) {
        m_aiDisponibilidad[i] = aParser.ReadInt();
        m_aiCondecoracion[i] = aParser.ReadInt();
      }
      m_InfoPuntos.Load(aParser);
      m_InfoPuntosTiempo.Load(aParser);
      m_InfoPuntosObjSec.Load(aParser);
      m_InfoPuntosHerido.Load(aParser);
      m_InfoPuntosEnNeut.Load(aParser);
      m_InfoPuntosEnSinD.Load(aParser);
      m_InfoPuntosEnSinM.Load(aParser);
      m_InfoPuntosNoDete.Load(aParser);
      m_InfoPuntosEscVis.Load(aParser);
      m_InfoPuntosVecCar.Load(aParser);
      m_TiempoFacil.Load(aParser);
      m_TiempoNormal.Load(aParser);
      m_TiempoDificil.Load(aParser);
    }
  }

  //-----------------------------------------------------------------------------
  // CInfoPartida: texto de una partida grabada en un slot
  //-----------------------------------------------------------------------------
  private class CInfoPartida
  {
    /// <summary>
    /// Empty by default so a slot created by ChangeTextoPartida never holds null text.
    /// </summary>
    public string m_sTexto = "";
    public string m_sFecha = "";
    public string m_sTiempo = "";
  }

  // Miembros propiamente dichos
  private int m_iUserId;
  private string m_sUserName;
  private uint m_uDificultad;
  /// <summary>
  /// BorraVars replaces this list with a new one, so a reference taken earlier from
  /// GetListaMisiones keeps pointing at the old list.
  /// </summary>
  private CLinkedListPtr<CInfoMision> m_ListaMisiones = new CLinkedListPtr<CInfoMision>();
  /// <summary>
  /// Shared by Save and GetMisionByName; each sets it on the list before walking and ends it
  /// afterwards, so neither may be called inside the other's walk.
  /// </summary>
  private CLinkedListPtrIterator<CInfoMision> m_CInfoMision_Iter = new CLinkedListPtrIterator<CInfoMision>();
  /// <summary>
  /// Keyed by slot number, so writing the same slot again replaces its texts.
  /// </summary>
  private Dictionary<int, CInfoPartida> m_Partidas = new Dictionary<int, CInfoPartida>();
  /// <summary>
  /// Indexed by the integer value of TipoBicho.
  /// </summary>
  private bool[] m_aTiposBichoExplicados = new bool[NUM_TIPOS_BICHO];

  //-----------------------------------------------------------------------------
  // CUserPerfil
  //-------------
  public CUserPerfil() {
    // Until Init succeeds the profile has id -1 and an empty name.
    BorraVars();
  }

  //-----------------------------------------------------------------------------
  // Init: usuario nuevo. Devuelve 0 si ha ido bien.
  //------
  public int Init(string pszUserName, int iId) {
    // Clearing first means a rejected call leaves a cleared profile, not the previous user's data.
    BorraVars();
    // An empty name or a negative id returns 1.
    if(string.IsNullOrEmpty(pszUserName) || (iId < 0)) {
      return 1;
    }

    m_iUserId = iId;
    m_sUserName = pszUserName;
    // The difficulty comes from the global profiles object, not from the caller.
    m_uDificultad = Globals.g_pPerfiles.GetDificultad();

    // La primera mision de la campana queda disponible en todos los niveles.
    CCampaign pCampaign = (Globals.g_pGestorAplicacion != null) ? Globals.g_pGestorAplicacion.GetCampaign() : null;
    if((pCampaign != null) && (pCampaign.GetNumMisiones() > 0)) {
      CCampaign.TInfoMision pInfo = pCampaign.GetInfoMision(0);
      if(pInfo != null) {
        // The campaign's first mission is created with availability 1, which CrearMision applies
        // to every level.
        CrearMision(pInfo.m_sDirectorio, pInfo.m_sMision, 1);
      }
    }

    // Returns 0 even when there is no campaign and the mission list stays empty.
    return 0;
  }

  //-----------------------------------------------------------------------------
  // Init: usuario leido del fichero de perfiles. Devuelve 0 si ha ido bien.
  //------
  public int Init(ByteBufferParser aParser) {
    // Clearing first means fields not present in the buffer keep their defaults.
    BorraVars();

    // A wrong header returns 1 before anything else is read.
    if(aParser.ReadUint() != SaveCodeUser) {
      return 1;
    }

    m_iUserId = aParser.ReadInt();
    m_sUserName = aParser.ReadString(LEN_NOMBRE);
    m_uDificultad = aParser.ReadUint();
    // A stored level past the known range is replaced by ND_DEFECTO rather than rejected.
    if(m_uDificultad >= Dificultad.CANT_NIVELES_DIFICULTAD) {
      m_uDificultad = Dificultad.ND_DEFECTO;
    }

    // Partidas grabadas
    uint uPartidas = aParser.ReadUint();
    // The loop also stops at the end of the buffer, so a short file keeps the slots read so far.
    for(uint i = 0; (i < uPartidas) && !aParser.IsEof(); i++) {
      int iSlot = aParser.ReadInt();
      CInfoPartida pPartida = new CInfoPartida();
      pPartida.m_sTexto = aParser.ReadString(LEN_TEXTO);
      pPartida.m_sFecha = aParser.ReadString(LEN_FECHA);
      pPartida.m_sTiempo = aParser.ReadString(LEN_FECHA);
      // If a slot appears twice, the later record wins.
      m_Partidas[iSlot] = pPartida;
    }

    // Misiones
    uint uMisiones = aParser.ReadUint();
    // Entries are appended in file order with no duplicate check, unlike CrearMision.
    for(uint i = 0; (i < uMisiones) && !aParser.IsEof(); i++) {
      CInfoMision pMision = new CInfoMision("", "");
      pMision.Load(aParser);
      m_ListaMisiones.Inserta(pMision);
    }

    // Tabla de tipos de bicho explicados
    uint uTipos = aParser.ReadUint();
    // Every stored flag is read, even past NUM_TIPOS_BICHO, so the parser stays aligned with the
    // data that follows; extra flags are dropped and missing ones stay false.
    for(uint i = 0; i < uTipos; i++) {
      bool bExplicado = aParser.ReadBool();
      if(i < NUM_TIPOS_BICHO) {
        m_aTiposBichoExplicados[i] = bExplicado;
      }
    }

    // Validity is checked only after everything has been read, so a rejected profile still holds
    // the loaded data.
    if(string.IsNullOrEmpty(m_sUserName) || (m_iUserId < 0)) {
      return 1;
    }
    return 0;
  }

  //-----------------------------------------------------------------------------
  // Save
  //------
  public void Save(ByteBufferParser aParser) {
    // Si la libreta de este perfil esta cargada en el mundo, recoge los tipos que el
    // mundo haya explicado desde entonces.
    if((st_pPerfilEnMundo == this) && (Globals.g_pMundo != null)) {
      // The merge only sets flags: a type the world has explained becomes true, and nothing is
      // ever cleared.
      for(int i = 0; i < NUM_TIPOS_BICHO; i++) {
        if(Globals.g_pMundo.EstaTipoBichoEnArrayExplicados((TipoBicho)i)) {
          m_aTiposBichoExplicados[i] = true;
        }
      }
    }

    // Header first, then id, name and difficulty, in the order Init(ByteBufferParser) reads them.
    aParser.WriteUint(SaveCodeUser);
    aParser.WriteUint((uint)m_iUserId);
    aParser.WriteString(m_sUserName, LEN_NOMBRE);
    aParser.WriteUint(m_uDificultad);

    // Slot count, then each slot number with its three fixed-width strings.
    aParser.WriteUint((uint)m_Partidas.Count);
    foreach(KeyValuePair<int, CInfoPartida> item in m_Partidas) {
      aParser.WriteUint((uint)item.Key);
      aParser.WriteString(item.Value.m_sTexto, LEN_TEXTO);
      aParser.WriteString(item.Value.m_sFecha, LEN_FECHA);
      aParser.WriteString(item.Value.m_sTiempo, LEN_FECHA);
    }

    // Mission count, then each mission in list order.
    aParser.WriteUint(m_ListaMisiones.Cuenta());
    m_CInfoMision_Iter.Set(m_ListaMisiones);
    while(!m_CInfoMision_Iter.IsAtEnd) {
      ((CInfoMision)m_CInfoMision_Iter).Save(aParser);
      m_CInfoMision_Iter++;
    }
    m_CInfoMision_Iter.End();

    // NUM_TIPOS_BICHO is written as the count, then one byte per flag.
    aParser.WriteUint(NUM_TIPOS_BICHO);
    for(int i = 0; i < NUM_TIPOS_BICHO; i++) {
      aParser.WriteByte(m_aTiposBichoExplicados[i] ? (byte)1 : (byte)0);
    }
  }

  //-----------------------------------------------------------------------------
  // GetUserId / GetUserName / GetDificultad
  //-----------------------------------------------------------------------------
  public int GetUserId() {
    return m_iUserId;
  }

  public string GetUserName() {
    return m_sUserName;
  }

  public uint GetDificultad() {
    return m_uDificultad;
  }

  //-----------------------------------------------------------------------------
  // ChangeNameUser
  //----------------
  public void ChangeNameUser(string pszUserName) {
    // A null or empty name leaves the current one unchanged.
    if(!string.IsNullOrEmpty(pszUserName)) {
      m_sUserName = pszUserName;
    }
  }

  //-----------------------------------------------------------------------------
  // ChangeTextoPartida
  //--------------------
  public void ChangeTextoPartida(int iSlot, string pszTexto, string pszDate, string pszTimer) {
    CInfoPartida pPartida;
    // A missing slot is created here, so this call both adds and updates slots.
    if(!m_Partidas.TryGetValue(iSlot, out pPartida)) {
      pPartida = new CInfoPartida();
      m_Partidas[iSlot] = pPartida;
    }
    // Null texts are stored as empty strings.
    pPartida.m_sTexto = (pszTexto != null) ? pszTexto : "";
    pPartida.m_sFecha = (pszDate != null) ? pszDate : "";
    pPartida.m_sTiempo = (pszTimer != null) ? pszTimer : "";
  }

  //-----------------------------------------------------------------------------
  // ChangeDificultad: devuelve true si ha cambiado
  //------------------
  public bool ChangeDificultad(uint uDif) {
    // Returns false without changing anything when the level is out of range or already current.
    if((uDif < Dificultad.CANT_NIVELES_DIFICULTAD) && (m_uDificultad != uDif)) {
      m_uDificultad = uDif;
      return true;
    }
    return false;
  }

  //-----------------------------------------------------------------------------
  // GetListaMisiones
  //------------------
  public CLinkedListPtr<CInfoMision> GetListaMisiones() {
    // Returns the profile's own list, not a copy.
    return m_ListaMisiones;
  }

  //-----------------------------------------------------------------------------
  // GetMisionByName: null si el perfil no sabe nada de esa mision
  //-----------------
  public CInfoMision GetMisionByName(string pszMision, string pszDirectorio) {
    // Linear search; the first entry matching both names wins.
    CInfoMision pResult = null;
    m_CInfoMision_Iter.Set(m_ListaMisiones);
    while((!m_CInfoMision_Iter.IsAtEnd) && (pResult == null)) {
      CInfoMision pMision = (CInfoMision)m_CInfoMision_Iter;
      if(Base.EqualStringNoCase(pMision.m_sMision, pszMision) && Base.EqualStringNoCase(pMision.m_sDirectorio, pszDirectorio)) {
        pResult = pMision;
      }
      m_CInfoMision_Iter++;
    }
    m_CInfoMision_Iter.End();
    return pResult;
  }

  //-----------------------------------------------------------------------------
  // CrearMision: crea la entrada con esa disponibilidad en todos los niveles
  //-------------
  public CInfoMision CrearMision(string pszDirectorio, string pszMision, int iDisponibilidad) {
    // An existing entry is reused, but its availability is overwritten on every level, so passing
    // 0 locks a mission that was open.
    CInfoMision pMision = GetMisionByName(pszMision, pszDirectorio);
    if(pMision == null) {
      pMision = new CInfoMision(pszDirectorio, pszMision);
      m_ListaMisiones.Inserta(pMision);
    }
    for(uint i = 0; i < Dificultad.CANT_NIVELES_DIFICULTAD; i++) {
      pMision.SetDisponibilidad(i, iDisponibilidad);
    }
    return pMision;
  }

  //-----------------------------------------------------------------------------
  // MisionDaPuntos: las misiones de la campana, salvo los tutoriales, cuentan
  // para el rango
  //----------------
  public bool MisionDaPuntos(CInfoMision pMision) {
    // False when there is no mission or campaign, when the campaign does not hold the mission
    // (FindMision below 0), or when it is a tutorial.
    bool bResult = false;
    CCampaign pCampaign = (Globals.g_pGestorAplicacion != null) ? Globals.g_pGestorAplicacion.GetCampaign() : null;
    if((pMision != null) && (pCampaign != null)) {
      int iMision = pCampaign.FindMision(pMision.m_sMision, pMision.m_sDirectorio);
      bResult = (iMision >= 0) && !pCampaign.EsMisionTipoTutorial(iMision);
    }
    return bResult;
  }

  //-----------------------------------------------------------------------------
  // NotificaJugandoMision: la mision que se juega queda disponible en el nivel
  // actual. Devuelve true si el perfil ha cambiado.
  //-----------------------
  public bool NotificaJugandoMision(string pszDirectorio, string pszMision) {
    bool bCambio = false;
    // Uses the game's current difficulty from Dificultad, not the profile's m_uDificultad.
    uint uDif = Dificultad.GetNivelDificultadActual();
    CInfoMision pMision = GetMisionByName(pszMision, pszDirectorio);
    if(pMision == null) {
      pMision = new CInfoMision(pszDirectorio, pszMision);
      m_ListaMisiones.Inserta(pMision);
      bCambio = true;
    }
    // Only ever sets 1; an entry that already exists and is available at this level gives false.
    if(pMision.GetDisponibilidad(uDif) != 1) {
      pMision.SetDisponibilidad(uDif, 1);
      bCambio = true;
    }
    return bCambio;
  }

  //-----------------------------------------------------------------------------
  // MisionCompletada: apunta la puntuacion en el nivel actual (si mejora la que
  // habia) y deja disponible la mision siguiente
  //------------------
  public void MisionCompletada(string pszDirectorio, string pszMisionName,
                               int iPuntosGeneral, int iPuntosTiempo, int iPuntosObjSec,
                               int iPuntosHerido,  int iPuntosEnNeut, int iPuntosEnSinD,
                               int iPuntosEnSinM,  int iPuntosNoDete, int iPuntosEscVis,
                               string pszNextDirectorio, string pszNextMision)
  {
    // Everything below is recorded for the current game difficulty only.
    uint uDif = Dificultad.GetNivelDificultadActual();

    CInfoMision pMision = GetMisionByName(pszMisionName, pszDirectorio);
    if(pMision == null) {
      pMision = new CInfoMision(pszDirectorio, pszMisionName);
      m_ListaMisiones.Inserta(pMision);
    }
    // The completed mission itself is made available at this level.
    pMision.SetDisponibilidad(uDif, 1);

    CScore pScore = null;
    // Without a world or supplies object there is no score, and the time falls back to 0:0:0.
    if((Globals.g_pMundo != null) && (Globals.g_pMundo.GetIntendencia() != null)) {
      pScore = Globals.g_pMundo.GetIntendencia().GetScore();
    }

    // La condecoracion, una vez conseguida, se conserva.
    if((pScore != null) && (pScore.GetPuntuacionCondecoracioes() > 0)) {
      // The medal is only ever set, so a later run without one keeps it.
      pMision.SetCondecoracion(uDif, 1);
    }

    // Replaces all scores on the first completion at this level or when the general score is not
    // lower; with 800 stored, a new 750 keeps the old record and a new 800 replaces it.
    if(!pMision.EstaCompletada(uDif) || (iPuntosGeneral >= pMision.m_InfoPuntos.Get(uDif))) {
      pMision.m_InfoPuntos.Set(uDif, iPuntosGeneral);
      pMision.m_InfoPuntosTiempo.Set(uDif, iPuntosTiempo);
      pMision.m_InfoPuntosObjSec.Set(uDif, iPuntosObjSec);
      pMision.m_InfoPuntosHerido.Set(uDif, iPuntosHerido);
      pMision.m_InfoPuntosEnNeut.Set(uDif, iPuntosEnNeut);
      pMision.m_InfoPuntosEnSinD.Set(uDif, iPuntosEnSinD);
      pMision.m_InfoPuntosEnSinM.Set(uDif, iPuntosEnSinM);
      pMision.m_InfoPuntosNoDete.Set(uDif, iPuntosNoDete);
      pMision.m_InfoPuntosEscVis.Set(uDif, iPuntosEscVis);

      // Non-null because uDif is the current difficulty level.
      TTiempo pTiempo = pMision.GetTiempo(uDif);
      if(pScore != null) {
        uint uHoras = 0, uMin = 0, uSeg = 0;
        pScore.GetTiempoDeJuego(ref uHoras, ref uMin, ref uSeg);
        // The load count is stored with the points, read from the score.
        pMision.m_InfoPuntosVecCar.Set(uDif, (int)pScore.GetNumCargasDePartida());
        pTiempo.iHoras = (int)uHoras;
        pTiempo.iMinutos = (int)uMin;
        pTiempo.iSegundos = (int)uSeg;
      } else {
        // With no score the mission still becomes completed, with a zero time.
        pTiempo.iHoras = 0;
        pTiempo.iMinutos = 0;
        pTiempo.iSegundos = 0;
      }
    }

    // La mision siguiente queda disponible en este nivel.
    if(!string.IsNullOrEmpty(pszNextMision)) {
      // The next mission is created if needed and opened at this level only.
      CInfoMision pNext = GetMisionByName(pszNextMision, pszNextDirectorio);
      if(pNext == null) {
        pNext = new CInfoMision(pszNextDirectorio, pszNextMision);
        m_ListaMisiones.Inserta(pNext);
      }
      pNext.SetDisponibilidad(uDif, 1);
    }
  }

  //-----------------------------------------------------------------------------
  // CargarInformacionDeLibretaYaMostrada: pasa al mundo los tipos de bicho que
  // este usuario ya tiene explicados en la libreta
  //--------------------------------------
  public void CargarInformacionDeLibretaYaMostrada() {
    // Recorded even when there is no world, so a later Save still treats this profile as the
    // loaded one.
    st_pPerfilEnMundo = this;
    if(Globals.g_pMundo != null) {
      for(int i = 0; i < NUM_TIPOS_BICHO; i++) {
        if(m_aTiposBichoExplicados[i]) {
          // Only adds types to the world's table and never removes any.
          Globals.g_pMundo.ActualizaTipoBichoEnArrayExplicados((TipoBicho)i);
        }
      }
    }
  }

  //-----------------------------------------------------------------------------
  // BorraVars
  //-----------
  private void BorraVars() {
    m_iUserId = -1;
    m_sUserName = "";
    m_uDificultad = Dificultad.ND_DEFECTO;
    // A new list object is created rather than emptying the old one.
    m_ListaMisiones = new CLinkedListPtr<CInfoMision>();
    // The dictionary is emptied in place.
    m_Partidas.Clear();
    for(int i = 0; i < NUM_TIPOS_BICHO; i++) {
      m_aTiposBichoExplicados[i] = false;
    }
  }
}
