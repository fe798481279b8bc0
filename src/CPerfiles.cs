/*
 * Keeps the list of player profiles, a global difficulty and, for each mission, a bit mask of
 * collected breadcrumbs, and stores all of them in one save file. Init loads that file through
 * CargaFicheroPerfiles, and if loading fails or finds no users it creates a single default
 * profile. Each method that changes data finds the profile by id, passes the change on to it and
 * then calls Save, which rewrites the whole file. The file holds, in order, a signature word, the
 * next free id, the difficulty, the user count, each profile and finally the breadcrumb table. All
 * walks over the list share one iterator field, so each method ends its walk before calling
 * another method that reuses it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

///////////////////////////////////////////////////////////////////////////////
//
// CPerfiles
//
///////////////////////////////////////////////////////////////////////////////
public class CPerfiles
{
  /// <summary>
  /// Name of the save entry that Save writes and CargaFicheroPerfiles reads.
  /// </summary>
  public const string FILEPERFILES = "PERFILES.DAT";

  private bool m_bOk;

  // Miembros propiamente dichos
  private int m_iLastUserId;
  /// <summary>
  /// Global difficulty; ChangeDificultad only accepts values 0 to 2.
  /// </summary>
  private uint m_uDificultad;
  /// <summary>
  /// One iterator shared by every walk over m_ListaUser. Each walk calls Set, advances, then calls
  /// End, and no walk may start while another is still open.
  /// </summary>
  private CLinkedListPtrIterator<CUserPerfil> m_CUserPerfil_Iter = new CLinkedListPtrIterator<CUserPerfil>();
  /// <summary>
  /// Maps a mission name to a 32-bit mask of collected breadcrumb indices. It is saved after the
  /// profiles, with each name written in a field 16 wide.
  /// </summary>
  private readonly Dictionary<string, uint> m_breadcrumbs = new Dictionary<string, uint>();

  private CLinkedListPtr<CUserPerfil> m_ListaUser = new CLinkedListPtr<CUserPerfil>();

  //-----------------------------------------------------------------------------
  // CPerfiles
  //--------------
  public CPerfiles()
  {
    m_bOk = false;
  }

  //-----------------------------------------------------------------------------
  // Init
  //------
  public int Init() {
    int iResult = 0;
    End();
    BorraVars();

    // A nonzero result (wrong signature, zero users, or a profile that failed to parse) leads to
    // one default profile being created; profiles read before a failure stay in the list.
    if (CargaFicheroPerfiles() != 0) {
      // Llamamos a CreaUsuario... si no lo carga... y lo dejamos con un usuario con nombre "DEFAULT"
      string pszNameDefault = Globals.g_pGestorStrGlobal.FindString("DEFA", false);
      // Falls back to a fixed name when the string table gives no entry or an empty one.
      if( (pszNameDefault == null) || (pszNameDefault == "") )
      {
        pszNameDefault = "DEFAULT";
      }
      CreaUsuario(pszNameDefault);
    }

    if (iResult == 0) {
      m_bOk = true;
    } else {
      LiberaVars();
    }

    // Returns 0 when the object is ready and 1 otherwise.
    return !IsOk() ? 1 : 0;
  }

  //-----------------------------------------------------------------------------
  // End
  //------
  public void End() {
    if(m_bOk) {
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
  // GetNumPerfiles
  //----------------
  public int GetNumPerfiles() {
    return (int)m_ListaUser.Cuenta();
  }

  //-----------------------------------------------------------------------------
  // GetUserPerfilByIndice
  //-----------------------
  public CUserPerfil GetUserPerfilByIndice(int iIndice) {
    // Counts positions from the start of the list, so index 2 returns the third profile visited. A
    // negative or too large index walks the whole list and returns null.
    CUserPerfil pUserResult = null;
    int iIndexCount = 0;

    m_CUserPerfil_Iter.Set(m_ListaUser);
    while((!m_CUserPerfil_Iter.IsAtEnd) && (pUserResult == null)) {
      CUserPerfil pUser = (CUserPerfil)m_CUserPerfil_Iter;
      if(iIndexCount == iIndice) {
        pUserResult = pUser;
      }    
      iIndexCount++;
      m_CUserPerfil_Iter++;
    }
    m_CUserPerfil_Iter.End();

    return pUserResult;
  }

  //-----------------------------------------------------------------------------
  // GetUserPerfilById
  //-------------------
  public CUserPerfil GetUserPerfilById(int iId) {
    CUserPerfil pUserResult = null;

    // Stops at the first profile whose id matches; returns null when none matches.
    m_CUserPerfil_Iter.Set(m_ListaUser);
    while((!m_CUserPerfil_Iter.IsAtEnd) && (pUserResult == null)) {
      CUserPerfil pUser = (CUserPerfil)m_CUserPerfil_Iter;
      if((pUser.GetUserId() == iId)) {
        pUserResult = pUser;
      }    
      m_CUserPerfil_Iter++;
    }
    m_CUserPerfil_Iter.End();

    return pUserResult;
  }

  /// <summary>
  /// Returns the id of the first profile whose name matches without regard to case, or -1 when no
  /// name matches.
  /// </summary>
  public int GetUserIdByName(string pszName) {
    int iIdResult = -1;
    m_CUserPerfil_Iter.Set(m_ListaUser);
    while((!m_CUserPerfil_Iter.IsAtEnd) && (iIdResult == -1)) {
      CUserPerfil pUser = (CUserPerfil)m_CUserPerfil_Iter;
      if(Base.EqualStringNoCase(pUser.GetUserName(), pszName)) {
        iIdResult = pUser.GetUserId();
      }    
      m_CUserPerfil_Iter++;
    }
    m_CUserPerfil_Iter.End();

    return iIdResult;
  }
    
  //-----------------------------------------------------------------------------
  // GetDificultad
  //---------------
  public uint GetDificultad() {
    return m_uDificultad;
  }

  //-----------------------------------------------------------------------------
  // BorrarUsuario
  //---------------
  public void BorrarUsuario(int iId) {
    // After BorraAct the loop exits through bFinded, so the iterator is not advanced past the
    // removed entry; only the first profile with this id is removed.
    bool bFinded = false;
    m_CUserPerfil_Iter.Set(m_ListaUser);
    while((!m_CUserPerfil_Iter.IsAtEnd) && (!bFinded)) {
      CUserPerfil pUser = (CUserPerfil)m_CUserPerfil_Iter;
      if(pUser.GetUserId() == iId) {
        m_CUserPerfil_Iter.BorraAct();
        bFinded = true;
      } else {
        m_CUserPerfil_Iter++;
      }
    }
    m_CUserPerfil_Iter.End();

    // Sets the next id to the highest remaining id plus one, so deleting the top profile lets its
    // id be used again. Example: with ids 0, 1 and 4, deleting 4 makes the next id 2; an empty
    // list gives -1 + 1 = 0.
    m_iLastUserId = GetLastUseId()+1;
    Save();
  }

  //-----------------------------------------------------------------------------
  // CreaUsuario
  //-------------
  public int CreaUsuario(string pszUserName) {
    // Returns the new profile's id, or -1 when the profile's Init fails; in that case the id
    // counter is not changed and nothing is saved.
    int iUserResult = -1;
    
    CUserPerfil pUser = new CUserPerfil();
    if(pUser.Init(pszUserName, m_iLastUserId) == 0){
      iUserResult = m_iLastUserId;
      m_ListaUser.Inserta(pUser);
      m_iLastUserId++;
      Save();
    } else {
      pUser = null;
    }

    return iUserResult;
  }

  //-----------------------------------------------------------------------------
  // ChangeNameUser
  //----------------
  public void ChangeNameUser(int idUser, string pszUserName) {
    // An unknown id still causes a save of the unchanged data.
    CUserPerfil pUser = GetUserPerfilById(idUser);
    if(pUser != null) {
      pUser.ChangeNameUser(pszUserName);
    }
    
    // Guarda el cambio en el fichero de perfiles.
    Save();
  }

  //-----------------------------------------------------------------------------
  // ChangeTextoPartida
  //--------------------
  public void ChangeTextoPartida(int idUser, int iSlot, string pszTexto, string pszDate, string pszTimer) {
    CUserPerfil pUser = GetUserPerfilById(idUser);
    if(pUser != null) {
      pUser.ChangeTextoPartida(iSlot, pszTexto, pszDate, pszTimer);
    }

    // Guarda el cambio en el fichero de perfiles.
    Save();
  }

  //-----------------------------------------------------------------------------
  // ChangeDificultadUser
  //----------------------
  public void ChangeDificultadUser(int idUser, uint uDif) {
    CUserPerfil pUser = GetUserPerfilById(idUser);
    bool bGuardar = false;
    if(pUser != null) {
      // CUserPerfil.ChangeDificultad reports whether anything changed, so the file is rewritten
      // only when a value really changes.
      bGuardar = pUser.ChangeDificultad(uDif);
    }
    
    // Guarda el cambio en el fichero de perfiles.
    if(bGuardar) {
      Save();
    }
  }

  //-----------------------------------------------------------------------------
  // ChangeDificultad
  //------------------
  public void ChangeDificultad(uint uDif) {
    // Values of 3 and above are ignored, and setting the value already held does not write the
    // file.
    if( (uDif < 3) && (m_uDificultad != uDif) ) {
      m_uDificultad = uDif;
      // Guarda el cambio en el fichero de perfiles.
      Save();  
    }
  }

  //-----------------------------------------------------------------------------
  // MisionCompletada
  //------------------
  public void MisionCompletada(int idUser, string pszDirectorio, string pszMisionName, 
                               int iPuntosGeneral, int iPuntosTiempo, int iPuntosObjSec, 
                               int iPuntosHerido,  int iPuntosEnNeut, int iPuntosEnSinD, 
                               int iPuntosEnSinM,  int iPuntosNoDete, int iPuntosEscVis,
                               string pszNextDirectorio, string pszNextMision)
  {
    CUserPerfil pUser = GetUserPerfilById(idUser);
    if(pUser != null) {
      pUser.MisionCompletada(pszDirectorio, pszMisionName, iPuntosGeneral, iPuntosTiempo, iPuntosObjSec,
                             iPuntosHerido, iPuntosEnNeut, iPuntosEnSinD, iPuntosEnSinM, iPuntosNoDete, iPuntosEscVis,
                             pszNextDirectorio, pszNextMision);
    }
    // Guarda el cambio en el fichero de perfiles.
    Save();
  }
  
  //-----------------------------------------------------------------------------
  // NotificaJugandoMision
  //-----------------------
  public void NotificaJugandoMision(int idUser, string pszDirectorio, string pszMisionName) {
    CUserPerfil pUser = GetUserPerfilById(idUser);
    // Saves only when the profile reports that its state changed.
    if((pUser != null)&&(pUser.NotificaJugandoMision(pszDirectorio, pszMisionName))) {
      Save();
    }
  }
  
  //-----------------------------------------------------------------------------
  // HasCollectedBreadcrumb
  //------------------------
  public bool HasCollectedBreadcrumb(string aMission, int anIndex)
  {
    if (!m_breadcrumbs.TryGetValue(aMission, out uint bitfield))
      bitfield = 0;

    // Tests one bit of the mission's mask; a mission with no entry reads as 0. Example: index 3
    // tests mask 8.
    return (bitfield & (1 << anIndex)) != 0;
  }

  //-----------------------------------------------------------------------------
  // SetCollectedBreadcrumb
  //------------------------
  public void SetCollectedBreadcrumb(string aMission, int aCrumbIndex)
  {
    if (!m_breadcrumbs.TryGetValue(aMission, out uint bitfield))
      bitfield = 0;

    // Sets bit aCrumbIndex. Example: a mask of 0b0001 with index 2 becomes 0b0101. Each call
    // rewrites the whole save file.
    bitfield = bitfield | (1U << aCrumbIndex);
    m_breadcrumbs[aMission] = bitfield;

    Save();
  }

  public void FlushCollectedBreadcrumbs(string aMission, uint someFlags)
  {
    if (!m_breadcrumbs.TryGetValue(aMission, out uint bitfield))
      bitfield = 0;

    // Adds a whole set of flags at once with OR, so crumbs already collected are never cleared,
    // and then saves once.
    bitfield |= someFlags;
    m_breadcrumbs[aMission] = bitfield;

    Save();
  }

  private void LoadBreadcrumbs(ByteBufferParser aParser)
  {
    // Clears the table first so it matches the file exactly. The file holds a count followed by
    // that many name and mask pairs, in the same order SaveBreadcrumbs writes them.
    m_breadcrumbs.Clear();

    uint count = aParser.ReadUint();
    for (uint i = 0; i < count; i++)
    {
      string mission = aParser.ReadString(16);
      uint bitfield = aParser.ReadUint();

      m_breadcrumbs[mission] = bitfield;
    }
  }

  private void SaveBreadcrumbs(ByteBufferParser aParser)
  {
    // The count is written first so LoadBreadcrumbs knows how many pairs to read. Pairs are
    // written in dictionary enumeration order, and loading does not depend on that order.
    aParser.WriteUint((uint)m_breadcrumbs.Count);
    foreach (KeyValuePair<string, uint> item in m_breadcrumbs)
    {
      aParser.WriteString(item.Key, 16);
      aParser.WriteUint(item.Value);
    }
  }

  //-----------------------------------------------------------------------------
  // Save
  //------
  public void Save() {
    try {
      ByteBufferParser aByteBufferParser = new ByteBufferParser();
      Debug.Log("PERFFILES 0");
      // Packs the four characters into one 32-bit signature word, which CargaFicheroPerfiles
      // checks before it reads anything else.
      const uint SaveCode = ('P'<<24) | ('E'<<16) | ('R'<<8) | ('1');

      uint uUsers = m_ListaUser.Cuenta();
      Debug.Log("PERFFILES 1");

      // Guardamos
      aByteBufferParser.WriteUint(SaveCode);
      // The order of fields here must match the reads in CargaFicheroPerfiles exactly.
      aByteBufferParser.WriteUint((uint)m_iLastUserId);
      aByteBufferParser.WriteUint(m_uDificultad);
      aByteBufferParser.WriteUint(uUsers);
      Debug.Log("PERFFILES 2");
    
      // Guardamos los usuarios
      m_CUserPerfil_Iter.Set(m_ListaUser);
      while(!m_CUserPerfil_Iter.IsAtEnd) {
        ((CUserPerfil)m_CUserPerfil_Iter).Save(aByteBufferParser);
        m_CUserPerfil_Iter++;
      }
      m_CUserPerfil_Iter.End();
      Debug.Log("PERFFILES 3");

      // Breadcrumbs are written after all profiles, so they can only be read once every profile
      // has been read.
      SaveBreadcrumbs(aByteBufferParser);
      Debug.Log("PERFFILES 4");

      UnitySaveData.Save(FILEPERFILES, aByteBufferParser.m_buffer);
      Debug.Log("PERFFILES 5");
    } catch {
      // Any exception while building or writing the buffer is logged and swallowed, so callers
      // never see a save failure.
      Debug.LogError("PERFFILES ERROR");
    }
  }

  //-----------------------------------------------------------------------------
  // NotificaCambioTablaBichosExplicados
  //-------------------------------------
  public void NotificaCambioTablaBichosExplicados() {
    Save();
  }
  
  //-----------------------------------------------------------------------------
  // BorraVars
  //-----------
  private void BorraVars() {
    m_iLastUserId = 0;
    // The difficulty starts from the game's default preferences until a value from the file
    // replaces it.
    m_uDificultad = (uint)OriginalGame.DefaultPrefs().m_difficulty;
  }

  //-----------------------------------------------------------------------------
  // LiberaVars
  //------------
  private void LiberaVars() {
    // Recorremos los usuarios liberando la memoria
    m_CUserPerfil_Iter.Set(m_ListaUser);
    while(!m_CUserPerfil_Iter.IsAtEnd) {
      CUserPerfil pUser = (CUserPerfil)m_CUserPerfil_Iter;
      m_CUserPerfil_Iter++;
    }
    m_CUserPerfil_Iter.End();
  }

  //-----------------------------------------------------------------------------
  // CargaFicheroPerfiles
  //----------------------
  private int CargaFicheroPerfiles() {
    int iResult = 2;

    ByteBufferParser aByteBufferParser = new ByteBufferParser(UnitySaveData.Load(FILEPERFILES));

    uint uUsers = 0;
    iResult = 0;
    
    // Leemos
    const uint SaveCode = ('P'<<24) | ('E'<<16) | ('R'<<8) | ('1');
    // A buffer whose first word is not the signature returns 2 before any field is copied into the
    // members.
    if (aByteBufferParser.ReadUint() != SaveCode) {
      return 2;
    }
    m_iLastUserId = (int)aByteBufferParser.ReadUint();
    m_uDificultad = aByteBufferParser.ReadUint();
    uUsers = aByteBufferParser.ReadUint();
    // A file with zero users returns 1, so Init adds the default profile; the breadcrumb table is
    // not read in this case.
    if(uUsers == 0) {
      return 1;
    }
    
    // Leemos los usuarios
    for(uint i = 0 ; (i < uUsers) && (iResult == 0) ; i++) {
      if (!CargaUsuario(aByteBufferParser)) {
        iResult = 1;
      }
    }

    if (iResult == 0) {
      LoadBreadcrumbs(aByteBufferParser);
    }
    return iResult;
  }

  //-----------------------------------------------------------------------------
  // CargaUsuario
  //--------------
  private bool CargaUsuario(ByteBufferParser aParser) {
    bool bResult = false;

    CUserPerfil pUser = new CUserPerfil();
    // The profile reads its own fields from the shared parser, which moves the parser on to the
    // next profile; a profile that fails is not added.
    if(pUser.Init(aParser) == 0){
      m_ListaUser.Inserta(pUser);
      bResult = true;
    } else {
      pUser = null;
    }

    return (bResult);
  }

  //-----------------------------------------------------------------------------
  // GetLastUseId
  //--------------
  private int GetLastUseId() {
    // Returns the largest id in the list, or -1 when the list is empty.
    int iResult = -1;
    m_CUserPerfil_Iter.Set(m_ListaUser);
    while(!m_CUserPerfil_Iter.IsAtEnd) {
      CUserPerfil pUser = (CUserPerfil)m_CUserPerfil_Iter;
      if(pUser.GetUserId() > iResult) {
        iResult = pUser.GetUserId();
      }
      m_CUserPerfil_Iter++;
    }
    m_CUserPerfil_Iter.End();

    return iResult;
  }
}
