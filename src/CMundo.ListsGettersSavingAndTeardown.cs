/*
 * Keeps CMundo's side lists of bombs, mines on the map, chusmas, bicho types marked as explained,
 * hazard zones, special collision volumes and running chuminadas, and finds mines near a position
 * through each map's bicho hash grid. Serialise reads or writes the whole world in one fixed field
 * order, builds temporary bicho and ente save tables while reading, and calls PostCarga at the
 * end. The private methods tear objects down: sentenced bichos and entes are unlinked from their
 * lists, the world and the cursor, and the DestruyeTodos helpers empty whole lists. Many loops
 * share iterator fields that each walk repositions with Set.
 */
using System;
using System.Collections.Generic;

public partial class CMundo
{
  /// <summary>
  /// Fails at once for null or for a bomb not in m_ListaBombas. Otherwise the bomb is taken out of
  /// the list and then always passed to SacaMinaDeMapa, so it also leaves the map hash and the
  /// mines list. The result reflects only the removal from m_ListaBombas, not the mine removal.
  /// </summary>
  public int SacaBombaDeLista(CBicho pBomba)
  {
    int Retorno = Base.RET_FAIL;

    if (pBomba == null || !m_ListaBombas.EstaInsertado(pBomba))
      return Retorno;

    if (m_ListaBombas.Saca(pBomba))
      Retorno = Base.RET_OK;

    SacaMinaDeMapa(pBomba);

    return Retorno;
  }

  public CLinkedListPtr<CBicho> GetListaBombas() => m_ListaBombas;

  /// <summary>
  /// The bicho is added to its map's hash as a bomb before the list checks run. RET_FAIL is
  /// returned for null, for a mine already in m_ListaMinasEnMapa, or when Inserta fails; the hash
  /// insertion has happened in the last two cases as well.
  /// </summary>
  public int MeteMinaEnMapa(CBicho pMina)
  {
    int Retorno = Base.RET_FAIL;

    if (pMina != null)
      pMina.GetSector().GetMapa().GetHashBichos().InsertaBomba(pMina);

    if (pMina == null || m_ListaMinasEnMapa.EstaInsertado(pMina) ||
        !m_ListaMinasEnMapa.Inserta(pMina))
      return Retorno;

    Retorno = Base.RET_OK;

    return Retorno;
  }

  /// <summary>
  /// Mirrors MeteMinaEnMapa: the bicho is taken out of its map's hash first, whether or not it is
  /// in m_ListaMinasEnMapa. RET_OK is returned only when the list held it and Saca succeeded.
  /// </summary>
  public int SacaMinaDeMapa(CBicho pMina)
  {
    int Retorno = Base.RET_FAIL;

    if (pMina != null)
      pMina.GetSector().GetMapa().GetHashBichos().QuitaBomba(pMina);

    if (pMina == null || !m_ListaMinasEnMapa.EstaInsertado(pMina) || !m_ListaMinasEnMapa.Saca(pMina))
      return Retorno;

    Retorno = Base.RET_OK;

    return Retorno;
  }

  /// <summary>
  /// Fills pConjunto with mines whose XY distance to Posicion is under fRadio plus the mine
  /// collision radius, looking only in the hash cells that the square of side 2*fRadio around the
  /// point covers. The set is emptied first, and RET_OK is returned even when nothing is found or
  /// the position has no sector.
  /// </summary>
  public int GetListaMinasCercanas(TDescriptorPosicion Posicion, float fRadio, CDynamicSet<CBicho> pConjunto)
  {
    int Retorno = Base.RET_FAIL;

    pConjunto.Vacia();

    Retorno = Base.RET_OK;

    // -10000f marks the cached mine radius as not yet computed. It is then taken from the first
    // TPB_MINA in the bicho list when that mine has a cylindrical collision volume, and set to 0
    // otherwise. Once stored, the value is kept and is also saved by Serialise.
    if (m_fRadioColisionMina == -10000f)
    {
      CBicho pMina = null;
      foreach (CBicho pActualBicho in GetListaBichos().realList)
      {
        if (pActualBicho.GetTipoBicho() == TipoBicho.TPB_MINA)
        {
          pMina = pActualBicho;
          break;
        }
      }

      if (pMina != null && pMina.GetVolColision().GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_CILINDRICO)
        m_fRadioColisionMina = ((CVolColisionCilindro)pMina.GetVolColision()).GetRadio();
      else
        m_fRadioColisionMina = 0f;
    }

    // The distance test is done on squared values so no square root is needed. For example, fRadio
    // 3 and a mine radius of 0.5 give r2 = 3.5 * 3.5 = 12.25.
    float r2 = (fRadio + m_fRadioColisionMina);
    r2 *= r2;

    // A mine can sit in several cells. Clearing the visit marks and setting them on each hit keeps
    // the same mine from being added twice.
    Globals.g_pMundo.ResetVisitaBichos();

    if (Posicion.pSector != null)
    {
      CHashBicho pHash = Posicion.pSector.GetMapa().GetHashBichos();
      if (pHash != null)
      {
        // The cell indices of the corner points are not clamped by this call. Rows and columns
        // outside the grid are skipped inside the loops.
        TVectorI2 Min = pHash.GetIJCeldaUnsafe(Posicion.Posicion.x - fRadio, Posicion.Posicion.y - fRadio);
        TVectorI2 Max = pHash.GetIJCeldaUnsafe(Posicion.Posicion.x + fRadio, Posicion.Posicion.y + fRadio);

        for (int j = Min.y; j <= Max.y; ++j)
        {
          if (j < 0 || j >= pHash.GetDimY())
            continue;
          for (int i = Min.x; i <= Max.x; ++i)
          {
            if (i < 0 || i >= pHash.GetDimX())
              continue;

            TCelda pCelda = pHash.GetCelda(i, j);

            if (pCelda != null && pCelda.pConjuntoBombas != null)
            {
              CBicho[] aBichos = pCelda.pConjuntoBombas.m_paElementos;
              // Only the first Cuenta slots of the backing array are read, and null slots are
              // skipped.
              int Cuenta = pCelda.pConjuntoBombas.Cuenta();

              for (int n = 0; n < Cuenta; ++n)
              {
                CBicho pBicho = aBichos[n];
                if (pBicho != null && !pBicho.GetVisitado() && GlobalMembers.Dist2VectorXY(Posicion.Posicion, pBicho.m_DescPos.Posicion) < r2)
                {
                  pBicho.SetVisitado();
                  pConjunto.Inserta(pBicho);
                }
              }
            }
          }
        }
      }
    }

    return Retorno;
  }

  /// <summary>
  /// Always returns RET_OK. A null or already present chusma is ignored, so calling it twice leaves
  /// a single entry.
  /// </summary>
  public int MeteChusmaEnLista(CBicho pChusma)
  {
    int Retorno = Base.RET_OK;

    if (pChusma != null && !m_ListaChusmas.EstaInsertado_NotSameRef(pChusma))
      m_ListaChusmas.Inserta(pChusma);

    return Retorno;
  }

  /// <summary>
  /// Always returns RET_OK, even when the chusma was not in the set.
  /// </summary>
  public int SacaChusmaDeLista(CBicho pChusma)
  {
    int Retorno = Base.RET_OK;

    if (pChusma != null && m_ListaChusmas.EstaInsertado_NotSameRef(pChusma))
      m_ListaChusmas.Saca(pChusma);

    return Retorno;
  }

  public CDynamicSet<CBicho> GetListaChusmas() => m_ListaChusmas;

  /// <summary>
  /// Marks the type in m_aTiposBichoNoExplicados and notifies the profiles only when the entry goes
  /// from false to true. A repeated call does nothing.
  /// </summary>
  public int MeteTipoBichoEnArrayExplicados(TipoBicho IdTipoBicho)
  {
    int Retorno = Base.RET_OK;

    if (!m_aTiposBichoNoExplicados[(int)IdTipoBicho])
    {
      m_aTiposBichoNoExplicados[(int)IdTipoBicho] = true;
      if (Globals.g_pPerfiles != null)
        Globals.g_pPerfiles.NotificaCambioTablaBichosExplicados();
    }

    return Retorno;
  }

  /// <summary>
  /// Reads the same array that MeteTipoBichoEnArrayExplicados and
  /// ActualizaTipoBichoEnArrayExplicados set to true.
  /// </summary>
  public bool EstaTipoBichoEnArrayExplicados(TipoBicho IdTipoBicho) => m_aTiposBichoNoExplicados[(int)IdTipoBicho];

  /// <summary>
  /// Sets the type's entry to true without the profile notification that
  /// MeteTipoBichoEnArrayExplicados sends. InsertarTiposDeBichoInicialmenteExplicados uses it while
  /// building the initial table.
  /// </summary>
  public int ActualizaTipoBichoEnArrayExplicados(TipoBicho IdTipoBicho)
  {
    int Retorno = Base.RET_OK;

    m_aTiposBichoNoExplicados[(int)IdTipoBicho] = true;

    return Retorno;
  }

  /// <summary>
  /// RET_FAIL for null, for a bicho already in the list, or when Inserta fails. Each bicho is
  /// therefore kept at most once.
  /// </summary>
  public int MeteEnListaNoPermiteBombaCerca(CBicho pBicho)
  {
    int Retorno = Base.RET_FAIL;

    if (pBicho == null || m_ListaNoPermitenBombaCerca.EstaInsertado(pBicho) ||
        !m_ListaNoPermitenBombaCerca.Inserta(pBicho))
      return Retorno;

    Retorno = Base.RET_OK;

    return Retorno;
  }

  /// <summary>
  /// RET_FAIL unless the bicho is non-null, is present in the list, and Saca succeeds.
  /// </summary>
  public int SacaDeListaNoPermiteBombaCerca(CBicho pBicho)
  {
    int Retorno = Base.RET_FAIL;

    if (pBicho == null || !m_ListaNoPermitenBombaCerca.EstaInsertado(pBicho) ||
        !m_ListaNoPermitenBombaCerca.Saca(pBicho))
      return Retorno;

    Retorno = Base.RET_OK;

    return Retorno;
  }

  public CLinkedListPtr<CBicho> GetListaNoPermitenBombaCerca() => m_ListaNoPermitenBombaCerca;

  public CBancoPosiciones GetBancoPosiciones() => m_pBancoPosiciones;
  public MI_CMapa GetMapaInvasion() => m_pMapaInvasion;

  /// <summary>
  /// The script block holds the chuminada type name at index 0 and its init data at index 1. The
  /// chuminada is appended to m_Chuminadas only when Init does not return RET_FAIL. RET_FAIL is
  /// also returned when the registry creates nothing. Any other Init code is passed back unchanged.
  /// </summary>
  public int CreaChuminada_FromScript(CMsb _pChumiBlock)
  {
    int Retorno = Base.RET_FAIL;

    // Tipo Chuminada.
    string sTipoChumi = _pChumiBlock.GetByIndex(0).GetStr();

    // Datos de inicializacion de la chuminada.
    CMsb pBlockInitData = _pChumiBlock.GetByIndex(1);

    // Creamos la chuminada del tipo indicado y la inicializamos con los datos indicados.
    CChuminada pChumi = RegistroChumis.CreaChuminada(sTipoChumi);
    if (pChumi != null)
    {
      Retorno = pChumi.Init(pBlockInitData);
      if (Retorno != Base.RET_FAIL)
      {
        // Insertamos la chuminada.
        m_Chuminadas.InsUltimo(pChumi);
      }
      else
        pChumi = null;
    }

    return Retorno;
  }

  /// <summary>
  /// Walks m_Chuminadas from the start and stops at the first match. It returns null when no
  /// chuminada has that ID. It repositions the shared m_Chuminadas_Iter that Run_Chuminadas and
  /// Borra_Chuminada also use.
  /// </summary>
  public CChuminada GetChuminadaPorID(int _ID)
  {
    CChuminada pChumiEncontrado = null;

    // Recorremos la lista de chuminadas hasta encontrar la chuminada que busca el script.
    m_Chuminadas_Iter.Set(m_Chuminadas, true);
    while (pChumiEncontrado == null && !m_Chuminadas_Iter.IsAtEnd)
    {
      CChuminada pChumi = (CChuminada)m_Chuminadas_Iter;
      if (pChumi.GetID() == _ID)
        pChumiEncontrado = pChumi;
      m_Chuminadas_Iter++;
    }
    m_Chuminadas_Iter.End();

    return pChumiEncontrado;
  }

  /// <summary>
  /// Post-increment hands out the current value, so a counter at 5 returns 5 and then holds 6. The
  /// counter is saved by Serialise, so IDs keep counting up after a load.
  /// </summary>
  public int GetNextChumiID() => m_iNextChumiID++;

  /// <summary>
  /// Each chuminada runs once per call in list order, and the ones that report HaTerminado are
  /// removed. The iterator moves on with ++ only when nothing was removed, because BorraAct already
  /// leaves it on the next node.
  /// </summary>
  public void Run_Chuminadas()
  {
    m_Chuminadas_Iter.Set(m_Chuminadas, true);
    while (!m_Chuminadas_Iter.IsAtEnd)
    {
      CChuminada pChumi = (CChuminada)m_Chuminadas_Iter;
      pChumi.Run();
      if (pChumi.HaTerminado())
        m_Chuminadas_Iter.BorraAct();
      else
        m_Chuminadas_Iter++;
    }
    m_Chuminadas_Iter.End();
  }

  public void Inserta_Chuminada(CChuminada pChumi)
  {
    // Insertamos la chuminada.
    m_Chuminadas.InsUltimo(pChumi);
  }

  /// <summary>
  /// The walk does not stop at the first match, so every entry equal to pChumi is removed.
  /// </summary>
  public void Borra_Chuminada(CChuminada pChumi)
  {
    // Recorremos la lista de chuminadas hasta encontrar la chuminada que busca el script.
    m_Chuminadas_Iter.Set(m_Chuminadas, true);
    while (!m_Chuminadas_Iter.IsAtEnd)
    {
      if ((CChuminada)m_Chuminadas_Iter == pChumi)
        m_Chuminadas_Iter.BorraAct();
      else
        m_Chuminadas_Iter++;
    }
    m_Chuminadas_Iter.End();
  }

  /// <summary>
  /// The registry result is cast to CChumi_Humo without a null check. The chuminada is queued only
  /// when Init does not return RET_FAIL.
  /// </summary>
  public int Chumi_CreaHumo(int _iEscenario, TVector3 _tPos, uint _uNumParticulas
                           , uint _uEsperaCreacion, bool _bDark, uint _uDuracion, TVector3 _pVel)
  {
    CChumi_Humo pChumi = (CChumi_Humo)RegistroChumis.CreaChuminada("HUMO");
    int Retorno = pChumi.Init(_iEscenario, _tPos, _uNumParticulas, _uEsperaCreacion, _bDark, _uDuracion, _pVel);
    if (Retorno != Base.RET_FAIL)
      m_Chuminadas.InsUltimo(pChumi);
    else
      pChumi = null;
    return Retorno;
  }

  /// <summary>
  /// Same as the overload above, but passes TVector3.Invalid as the velocity.
  /// </summary>
  public int Chumi_CreaHumo(int _iEscenario, TVector3 _tPos, uint _uNumParticulas
                            , uint _uEsperaCreacion, bool _bDark, uint _uDuracion)
  {
    CChumi_Humo pChumi = (CChumi_Humo)RegistroChumis.CreaChuminada("HUMO");
    int Retorno = pChumi.Init(_iEscenario, _tPos, _uNumParticulas, _uEsperaCreacion, _bDark, _uDuracion, TVector3.Invalid);
    if (Retorno != Base.RET_FAIL)
      m_Chuminadas.InsUltimo(pChumi);
    else
      pChumi = null;
    return Retorno;
  }

  /// <summary>
  /// The registry result is cast to CChumi_HumoBote. _uDuracion is passed for both duration
  /// parameters of Init, and the last argument is false.
  /// </summary>
  public int Chumi_CreaHumoBote(int _iEscenario, TVector3 _tPos, uint _uNumParticulas
                                , uint _uEsperaCreacion, bool _bDark, uint _uDuracion, TVector3 _pVel)
  {
    CChumi_HumoBote pChumi = (CChumi_HumoBote)RegistroChumis.CreaChuminada("HUMO_BOTE");
    int Retorno = pChumi.Init(_iEscenario, _tPos, _uNumParticulas, _uEsperaCreacion, _bDark, _uDuracion, _uDuracion, _pVel, false);
    if (Retorno != Base.RET_FAIL)
      m_Chuminadas.InsUltimo(pChumi);
    else
      pChumi = null;
    return Retorno;
  }

  /// <summary>
  /// Same as the overload above, with TVector3.Invalid as the velocity.
  /// </summary>
  public int Chumi_CreaHumoBote(int _iEscenario, TVector3 _tPos, uint _uNumParticulas
                                , uint _uEsperaCreacion, bool _bDark, uint _uDuracion)
  {
    CChumi_HumoBote pChumi = (CChumi_HumoBote)RegistroChumis.CreaChuminada("HUMO_BOTE");
    int Retorno = pChumi.Init(_iEscenario, _tPos, _uNumParticulas, _uEsperaCreacion, _bDark, _uDuracion, _uDuracion, TVector3.Invalid, false);
    if (Retorno != Base.RET_FAIL)
      m_Chuminadas.InsUltimo(pChumi);
    else
      pChumi = null;
    return Retorno;
  }

  public CLinkedListPtr<TZonaPeligrosa> GetListaZonasPeligrosas() => m_ListaZonasPeligrosas;

  /// <summary>
  /// Returns -1 and adds nothing when pSector is null. Otherwise the zone gets the next value of
  /// m_iNextIdZonaPeligrosa, so IDs grow by one per inserted zone. That ID is the handle
  /// EliminaZonaPeligrosa expects.
  /// </summary>
  public int InsertaZonaPeligrosa(int iEscenario, TSector pSector, TVector3 vPos, float fRadio, float fAltura)
  {
    int iIdZonaPeligrosa = -1;

    if (pSector != null)
    {
      TZonaPeligrosa pZonaPeligrosa = new TZonaPeligrosa();
      pZonaPeligrosa.iId = m_iNextIdZonaPeligrosa++;
      pZonaPeligrosa.iEscenario = iEscenario;
      pZonaPeligrosa.pSector = pSector;
      pZonaPeligrosa.vPos = vPos;
      pZonaPeligrosa.fRadio = fRadio;
      pZonaPeligrosa.fAltura = fAltura;
      m_ListaZonasPeligrosas.Inserta(pZonaPeligrosa);

      iIdZonaPeligrosa = pZonaPeligrosa.iId;
    }

    return iIdZonaPeligrosa;
  }

  /// <summary>
  /// Removes every zone in the list whose iId matches. An unknown ID leaves the list unchanged.
  /// </summary>
  public void EliminaZonaPeligrosa(int iIdZonaPeligrosa)
  {
    m_TZonaPeligrosa_Iter.Set(m_ListaZonasPeligrosas, true);
    while (!m_TZonaPeligrosa_Iter.IsAtEnd)
    {
      if (((TZonaPeligrosa)m_TZonaPeligrosa_Iter).iId == iIdZonaPeligrosa)
        m_TZonaPeligrosa_Iter.BorraAct();
      else
        m_TZonaPeligrosa_Iter++;
    }
    m_TZonaPeligrosa_Iter.End();
  }

  /// <summary>
  /// Usado para cargar desde dentro de unity.
  /// </summary>
  public int CargaWithMisAndBas(CMsb pMsbMis, CMsb pMsbBas, ISavRW _pRW)
  {
    // The two blocks are held in these fields only while Serialise runs, and are cleared again
    // before returning.
    m_pmsbCargaPartida = pMsbMis;
    m_pmsbCargaPartidaBas = pMsbBas;

    int iResult = this.Serialise(_pRW);

    m_pmsbCargaPartida = null;
    m_pmsbCargaPartidaBas = null;

    return iResult;
  }

  /// <summary>
  /// Returns null when there is no scenario manager. Otherwise the request is passed on to that
  /// manager.
  /// </summary>
  public CGestorCargaDin GetGestoCargaDin()
  {
    if (m_pGestorEscenarios == null)
      return null;

    return m_pGestorEscenarios.GetGestoCargaDin();
  }
  /// <summary>
  /// Returns the flag as an int: 1 when in combat, 0 otherwise.
  /// </summary>
  public int EstaEnCombate() => (m_bEnCombate) ? (1) : (0);
  public void SetEnCombate(Boolean bEnCombate) => this.m_bEnCombate = bEnCombate;

  /// <summary>
  /// Bichos without a sector are skipped, since the visible hash is reached through the sector's
  /// map.
  /// </summary>
  public void Add_HashBichosVisibles_BichosVisibles()
  {
    foreach (CBicho pActualBicho in m_BichosVisibles.realList)
    {
      if (pActualBicho != null && pActualBicho.GetSector() != null)
        pActualBicho.GetSector().GetMapa().GetHashBichosVisibles().InsertaBicho(pActualBicho);
    }
  }

  /// <summary>
  /// Same as Add_HashBichosVisibles_BichosVisibles, but for the active dummies and with
  /// InsertaDummy.
  /// </summary>
  public void Add_HashBichosVisibles_Dummys()
  {
    foreach (CDummy pActualBicho in m_ListaDummysActivos.realList)
    {
      if (pActualBicho != null && pActualBicho.GetSector() != null)
        pActualBicho.GetSector().GetMapa().GetHashBichosVisibles().InsertaDummy(pActualBicho);
    }
  }

  public void RegVolColisionEspecial(TVolColEspecial _pVolEspecial) => m_ListaVolColisionEspecial.InsUltimo(_pVolEspecial);

  /// <summary>
  /// Stops after the first node equal to _pVolEspecial, so a volume registered twice needs two
  /// calls to be fully removed.
  /// </summary>
  public void UnregVolColisionEspecial(TVolColEspecial _pVolEspecial)
  {
    bool bFound = false;
    CLinkedListIterator<TVolColEspecial> ilist = new CLinkedListIterator<TVolColEspecial>(m_ListaVolColisionEspecial, true);

    while (!bFound && !ilist.IsAtEnd)
    {
      if ((TVolColEspecial)ilist == _pVolEspecial)
      {
        ilist.BorraAct();
        bFound = true;
      }

      ilist++;
    }
  }

  public CLinkedList<TVolColEspecial> GetListaVolColisionEspecial() => m_ListaVolColisionEspecial;

  public CGestorRastros GetGestorRastros() => m_pGestorRastros;
  public CZonasAlarma GetZonasAlarma() => m_pZonasAlarma;
  public CLanzadorGranadas GetLanzadorGranadas() => m_pLanzadorGranadas;
  public uint GetCantExitPoints() => m_uCantExitPoints;
  public TDescriptorPosicion[] GetTablaExitPoints() => m_paExitPoints;
  /// <summary>
  /// The index is not checked against GetCantExitPoints.
  /// </summary>
  public TDescriptorPosicion GetExitPoint(uint i) => m_paExitPoints[i];

  /// <summary>
  /// Clears the first 131 entries of the type table. It then marks the type of each bicho that has
  /// a nonzero cogible flag value and none of the five listed flags set, and that sits inside a
  /// container whose ally ID is neither ID_NULO nor ID_CHUSMA. Marking goes through
  /// ActualizaTipoBichoEnArrayExplicados, so no profile notification is sent.
  /// </summary>
  public void InsertarTiposDeBichoInicialmenteExplicados()
  {
    int iNumTiposBichos = 131;
    for (int i = 0; i < iNumTiposBichos; i++)
      m_aTiposBichoNoExplicados[i] = false;

    foreach (CBicho pActualBicho in GetListaBichos().realList)
    {
      // The first check skips types that are already marked, so only the first qualifying bicho of
      // a type does any work.
      if (!this.EstaTipoBichoEnArrayExplicados(pActualBicho.GetTipoBicho()) && pActualBicho.GetFlagsCogible().GetVal() > 0)
      {
        bool bRecogidoPorAliado = false;

        // Vemos si el bicho lo lleva un aliado o es un bicho que recogen los aliados
        if (!(pActualBicho.GetFlagsCogible().IsSet(CBicho.TFlagsCoger.BFLAGCG_To_Ramasear)
              || pActualBicho.GetFlagsCogible().IsSet(CBicho.TFlagsCoger.FC_IMPEDIR_COGER_LANZANDOSE)
              || pActualBicho.GetFlagsCogible().IsSet(CBicho.TFlagsCoger.BFLAGCG_ImpedirRamaseoEnCfg)
              || pActualBicho.GetFlagsCogible().IsSet(CBicho.TFlagsCoger.BFLAGCG_EncimaMesa)
              || pActualBicho.GetFlagsCogible().IsSet(CBicho.TFlagsCoger.BFLAGCG_DisimuladoCon_CanCab_o_Similar))
             && pActualBicho.GetBichoContenedorEnElQueEsta() != null)
        {
          CBicho pContenedorOri = pActualBicho.GetBichoContenedorEnElQueEsta();
          if ((IdAliado.GetIdAliadoPorBicho(pContenedorOri) != IdAliado.Val.ID_NULO) 
              && (IdAliado.GetIdAliadoPorBicho(pContenedorOri) != IdAliado.Val.ID_CHUSMA))
            bRecogidoPorAliado = true;
        }

        if (bRecogidoPorAliado)
          this.ActualizaTipoBichoEnArrayExplicados(pActualBicho.GetTipoBicho());
      }
    }
  }

  public CGestorCarceles GetGestorCarceles() => m_pGestorCarceles;
  public CGestorPuntosHuidaDisimulo GetGestorPuntosHuidaDisimulo() => m_pGestorPuntosHuidaDisimulo;
  public CGestorPuntosHuidaDentroDelMapa GetGestorPuntosHuidaDentroDelMapa() => m_pGestorPuntosHuidaDentroDelMapa;
  public CGestorEscalas GetGestorEscalas() => m_pGestorEscalas;
  /// <summary>
  /// A negative scenario index returns false without reading the table.
  /// </summary>
  public Boolean EsVisibleEscenario(int iEscenario) => (iEscenario >= 0) ? m_pabEscenariosVisibles[iEscenario] : false;
  public CPreCalcVistas GetPreCalcVistas() => m_pPreCalcVistas;
  public CPreCalcOido GetPreCalcOido() => m_pPreCalcOido;

  /// <summary>
  /// Calls SetPintable(false) on each bicho in m_Bichos, and on the bicho of each active dummy,
  /// whose sector lies in zone iID of map uIDMapa. Entries with no sector are skipped.
  /// </summary>
  public void HazNoPintablesBichosDeZonaID(Int32 uIDMapa, uint iID)
  {
    for (System.Collections.Generic.LinkedListNode<CBicho> pActBichoNode = m_Bichos.realList.First;
         pActBichoNode != null; pActBichoNode = pActBichoNode.Next)
    {
      CBicho pActBicho = pActBichoNode.Value;
      if (pActBicho != null && pActBicho.GetSector() != null &&
          pActBicho.GetSector().GetEstaEnZona(iID, uIDMapa))
      {
        pActBicho.SetPintable(false);
      }
    }

    for (System.Collections.Generic.LinkedListNode<CDummy> pActDum = m_ListaDummysActivos.realList.First;
         pActDum != null; pActDum = pActDum.Next)
    {
      CDummy pActualDummy = pActDum.Value;

      if (pActualDummy != null && pActualDummy.GetBicho() != null && pActualDummy.GetBicho().GetSector() != null
          && pActualDummy.GetBicho().GetSector().GetEstaEnZona(iID, uIDMapa))
      {
        pActualDummy.GetBicho().SetPintable(false);
      }
    }
  }

  /// <summary>
  /// Looks the zone up by name in map uIDMapa of the world's sector set, and passes its index to
  /// HazNoPintablesBichosDeZonaID.
  /// </summary>
  public void HazNoPintablesBichosDeZonaName(Int32 uIDMapa, String pszName)
  {
    CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(uIDMapa);

    this.HazNoPintablesBichosDeZonaID(uIDMapa, (uint)pMapa.GetIndiceZona(pMapa.GetZona(pszName)));
  }

  public CModifDatPostInit GetModifDatPostInit() => m_pModifDatPostInit;

  /// <summary>
  /// The same call order serves both directions: each savType call writes the field, and when
  /// reading it returns the stored value. Reordering, adding or removing a step therefore changes
  /// the save format, and the read and write paths have to stay matched.
  /// </summary>
  public int Serialise(ISavRW _pRW)
  {
    // On reading, the world's variables are cleared first so the loaded data does not mix with
    // what was there before.
    if (_pRW.IsReading())
      //Borramos las variables por si acaso!
      this.BorraVars();

    // When m_bOk is false, nothing after this flag is saved or loaded, and PostCarga is not
    // called.
    m_bOk = _pRW.savType(m_bOk);

    if (m_bOk)
    {
      ActualizaListasPlus();

      // When writing, this stores the current bicho count. When reading, it returns the saved
      // count, which sizes the CSavBichos table before MiSavCreaListaBichosYEntes runs.
      uint uCantBichos = _pRW.savType(m_Bichos.Cuenta());

      if (_pRW.IsReading())
      {
        m_pSavBichos = new CSavBichos();
        m_pSavBichos.Init((int)uCantBichos);
      }

      uint uCantEntes = _pRW.savType(m_Entes.Cuenta());

      if (_pRW.IsReading())
      {
        m_pSavEntes = new CSavEntes();
        m_pSavEntes.Init((int)uCantEntes);
      }

      this.MiSavCreaListaBichosYEntes(_pRW);

      m_DatosLuzAmbiente.Serialise(_pRW);

      m_iNextChumiID = _pRW.savType(m_iNextChumiID);

      m_uiColorVistaAlemanCerca = _pRW.savType(m_uiColorVistaAlemanCerca);
      m_uiColorVistaAlemanLejos = _pRW.savType(m_uiColorVistaAlemanLejos);
      m_uiColorVistaAlemanRangoFoco = _pRW.savType(m_uiColorVistaAlemanRangoFoco);
      m_uiColorVistaAliadoCerca = _pRW.savType(m_uiColorVistaAliadoCerca);
      m_uiColorVistaAliadoLejos = _pRW.savType(m_uiColorVistaAliadoLejos);
      m_uiColorVistaAliadoRangoFoco = _pRW.savType(m_uiColorVistaAliadoRangoFoco);

      m_AngQuesitosBichosInteresantesCercanos = _pRW.savType(m_AngQuesitosBichosInteresantesCercanos);

      m_acDirectorioMision = _pRW.savStandardSerialise(m_acDirectorioMision);

      m_aTiposBichoNoExplicados = _pRW.savStandardSerialise(m_aTiposBichoNoExplicados);

      this.MiSav(_pRW);

      this.MiSavListaBichos(_pRW);

      this.MiSavBalas(_pRW);

      this.MiSavPuertasSector(_pRW);

      m_uCantExitPoints = _pRW.savType(m_uCantExitPoints);
      // The exit point count is saved before the array itself.
      m_paExitPoints = _pRW.savSerialiseArray<TDescriptorPosicion>(m_paExitPoints);

      this.MiSavListaEntes(_pRW);

      this.MiSavDespuesdeBichosYEntes(_pRW);

      _pRW.SavSerialisePtrList(m_ListaBombas);
      _pRW.SavSerialisePtrList(m_ListaMinasEnMapa);
      // Only the chusma set takes the returned object back. The other pointer lists are filled in
      // place.
      m_ListaChusmas = _pRW.savSerialisePtrSet(m_ListaChusmas);
      _pRW.SavSerialisePtrList(m_ListaNoPermitenBombaCerca);
      _pRW.SavSerialisePtrList(m_ListaDummysSeleccionables);
      _pRW.SavSerialiseList<TCambiaFlagsSectorYSacaBichos>(m_SectoresCambiaFlagsYSacaBichos);

      m_iTonoHuellas = _pRW.savType(m_iTonoHuellas);

      m_bPintarAliasPiesBichosEnOrilla = _pRW.savType(m_bPintarAliasPiesBichosEnOrilla);

      m_bEsMisionInfiltracion = _pRW.savType(m_bEsMisionInfiltracion);

      m_bEnCombate = _pRW.savType(m_bEnCombate);

      m_AutoTransfers.Serialise(_pRW);

      this.MiSavNamespaces(_pRW);

      this.MiSavUltimo(_pRW);

      m_fRadioColisionMina = _pRW.savType(m_fRadioColisionMina);

      // The save tables live only for the length of this call.
      m_pSavBichos = null;
      m_pSavEntes = null;

      // PostCarga runs only after a complete read, once every field above has been loaded.
      if (_pRW.IsReading())
        this.PostCarga();
    }

    return Base.RET_OK;
  }

  private void ReparteMensajesDiferidos() => m_Buzon.ReparteMensajesDiferidos();

  /// <summary>
  /// Every entry is set to false first. The table then marks the scenarios shown by each enabled
  /// viewer of the current layout, plus the dramatic window when it is visible. With no window
  /// manager the table stays all false.
  /// </summary>
  private void CalculaTablaDeEscenariosVisibles(Boolean[] pabEscenariosVisibles)
  {
    int iNumEscenarios = pabEscenariosVisibles.Length;

    for (int iIndiceEscenario = 0; iIndiceEscenario < iNumEscenarios; iIndiceEscenario++)
      pabEscenariosVisibles[iIndiceEscenario] = false;

    CGestorVentanasVisor pGestorVentanas = Globals.g_pJuego.GetGestorVentanasVisor();

    if (pGestorVentanas != null)
    {
      int iCantVisores = pGestorVentanas.GetCantVisoresFormatoActual();
      for (int iIndiceVisorMundo = 0; iIndiceVisorMundo < iCantVisores; iIndiceVisorMundo++)
      {
        CVentanaVisorMundo pVisor = pGestorVentanas.GetVentanaVisorMundo(iIndiceVisorMundo);

        if (pVisor.GetDeshabilitada())
          continue;

        CGestorVentanasVisor.RellenaInfoVentana(pVisor, pabEscenariosVisibles);
      }

      if (pGestorVentanas.IsVentanaDramaticaVisible())
      {
        CVentanaVisorMundo pVisor = pGestorVentanas.GetVisorMundoDramatica();
        if (pVisor != null)
          CGestorVentanasVisor.RellenaInfoVentana(pVisor, pabEscenariosVisibles);
      }
    }
  }

  /// <summary>
  /// Does nothing and returns RET_FAIL when the bicho is null or not in the world. The
  /// FL_MUNDO_ESTA flag is cleared even when removal from m_Bichos fails. The per-scenario manager
  /// is updated only when that removal returned RET_OK.
  /// </summary>
  private int SacaBichoDeMundo(CBicho pElBicho)
  {
    int iResult;

    //Si no esta en el mundo salimos ya.
    if (pElBicho != null && pElBicho.EstaEnMundo())
    {
      //Lo sacamos de la lista normal opcionalmente.
      iResult = SacaBichoDeLista(pElBicho, m_Bichos);

      //Si esta en el mundo lo quitamos
      pElBicho.GetEstadoEnMundo().DesactivaFlagsMundo((ushort)CEstadoEnMundo.FlagsEnMundo.FL_MUNDO_ESTA);

      //..Y lo sacamos del mapa en menos de nada si ha salido ok de la lista.
      if (iResult == Base.RET_OK)
        m_pGestorBichosPorEsc.SacaBichoDeListaMundo(pElBicho);
    }
    else
      iResult = Base.RET_FAIL;

    return iResult;
  }

  /// <summary>
  /// Like SacaBichoDeMundo but for entes: RET_FAIL for null or for an ente outside the world, with
  /// no per-scenario manager step.
  /// </summary>
  private int SacaEnteDeMundo(CEnte pElEnte)
  {
    int iResult;

    //Si no esta en el mundo salimos ya.
    if (pElEnte != null && pElEnte.EstaEnMundo())
    {
      //Lo sacamos de la lista normal opcionalmente.
      iResult = SacaEnteDeLista(pElEnte, m_Entes);

      //Si esta en el mundo , o en algun mapa lo quitamos
      pElEnte.GetEstadoEnMundo().DesactivaFlagsMundo((ushort)CEstadoEnMundo.FlagsEnMundo.FL_MUNDO_ESTA);
    }
    else
      iResult = Base.RET_FAIL;

    return iResult;
  }

  /// <summary>
  /// Each sentenced bicho is taken, in order, out of the lists named by its list flags, out of the
  /// world, off the cursor description, out of the flashable, animator and both side lists, and its
  /// dummy out of the selectable dummies and the world. Only then is the bicho removed from
  /// m_BichosSentenciados. BorraAct moves to the next node, so the loop has no ++.
  /// </summary>
  private void DestruyeBichosSentenciados()
  {
    m_bicho_Iter.Set(m_BichosSentenciados, true);
    while (!m_bicho_Iter.IsAtEnd)
    {
      CBicho pActualBicho = (CBicho)m_bicho_Iter;

      if (pActualBicho.GetFlagsListas() != 0)
        this.SacaBichoDeListas(pActualBicho, pActualBicho.GetFlagsListas(), false);

      this.SacaBichoDeMundo(pActualBicho);

      // Vemos si justo el bicho que borramos es el bicho que esta en la posicion del cursor.
      if (Globals.g_pJuego != null && Globals.g_pJuego.GetGestorVentanasVisor() != null)
      {
        TDescPosicionCursor Desc = new TDescPosicionCursor();
        int UltimaVentana = 0;
        Globals.g_pJuego.GetGestorVentanasVisor().GetDescPosicionCursor(Desc, ref UltimaVentana);
        // When the destroyed bicho is the one under the cursor, the cursor description is stored
        // back without it and the hovered window's description is invalidated, so neither keeps
        // the removed bicho.
        if (Desc.pBichoBajoCursor == pActualBicho)
        {
          Desc.pBichoBajoCursor = null;
          Globals.g_pJuego.GetGestorVentanasVisor().SetDescPosicionCursor(Desc, UltimaVentana);

          CVentanaVisorMundo pVentanaConCursor = Globals.g_pJuego.GetGestorVentanasVisor().GetVentanaVisorMundoConRatonEncima();
          if (pVentanaConCursor != null)
            pVentanaConCursor.InvalidaDescripcionPosicionCursor();
        }
      }

      this.SacaBichoDeListaFlasheableAdicional(pActualBicho);
      m_BichosConAnimador.Saca(pActualBicho);

      // Lo sacamos de las listas de los bandos
      m_BichosBandoAleman.Saca(pActualBicho);
      m_BichosBandoAliado.Saca(pActualBicho);

      // Si esta dummyficado destruimos tb el dummy
      CDummy pDum = pActualBicho.GetDummy();
      if (pDum != null)
      {
        // Primero, si el dummy esta en la lista de seleccionables, lo sacamos
        bool bFound = false;
        m_CDummy_Iter.Set(m_ListaDummysSeleccionables, true);
        while (!bFound && !m_CDummy_Iter.IsAtEnd)
        {
          if ((CDummy)m_CDummy_Iter == pDum)
          {
            m_CDummy_Iter.BorraAct();
            bFound = true;
          }

          m_CDummy_Iter++;
        }
        m_CDummy_Iter.End();

        //quitamos el dummy del mundo..
        this.DesInsertaDummyDeMundo(pDum);

        //borramos el dummy.
        pDum = null;
      }

      //borramos el bicho!
      pActualBicho = null;

      //Quitamos el bicho de la lista de los bichos sentenciados.
      m_bicho_Iter.BorraAct();
    }
    m_bicho_Iter.End();
  }

  /// <summary>
  /// Each sentenced ente is taken out of the world and then out of m_EntesSentenciados. BorraAct
  /// advances the iterator.
  /// </summary>
  private void DestruyeEntesSentenciados()
  {
    m_Entes_Iter.Set(m_EntesSentenciados, true);
    while (!m_Entes_Iter.IsAtEnd)
    {
      CEnte pActualEnte = (CEnte)m_Entes_Iter;
      this.SacaEnteDeMundo(pActualEnte);
      //borramos el bicho!
      pActualEnte = null;
      //Quitamos el bicho de la lista de los bichos sentenciados.
      m_Entes_Iter.BorraAct();
    }
    m_Entes_Iter.End();
  }

  /// <summary>
  /// Actualiza is called before the walk and again after Vaciar. Each bicho gets End() before the
  /// list is emptied.
  /// </summary>
  private void DestruyeTodosBichos()
  {
    m_Bichos.Actualiza();

    foreach (CBicho pBicho in m_Bichos.realList)
      pBicho.End();

    m_Bichos.Vaciar();

    this.m_Bichos.Actualiza();
  }

  /// <summary>
  /// Entes are only unlinked, since they have no End() to call.
  /// </summary>
  private void DestruyeTodosEntes()
  {
    // Los entes no tienen End()
    m_Entes_Iter.Set(m_Entes, true);
    while (!m_Entes_Iter.IsAtEnd)
    {
      CEnte pEnte = (CEnte)m_Entes_Iter;
      m_Entes_Iter.BorraAct();
    }
    m_Entes_Iter.End();
  }

  /// <summary>
  /// Explosion nodes are unlinked one by one with no per-item teardown.
  /// </summary>
  private void DestruyeTodasExplosiones()
  {
    m_NodeExplosion_Iter.Set(m_Explosiones, true);
    while (!m_NodeExplosion_Iter.IsAtEnd)
    {
      CExplosionLogica pExpl = (CExplosionLogica)m_NodeExplosion_Iter;
      m_NodeExplosion_Iter.BorraAct();
    }
  }

  private void DestruyeTodosCables()
  {
    m_NodeCablesIt.Set(m_ListaCables, true);
    while (!m_NodeCablesIt.IsAtEnd)
    {
      CCable pCable = (CCable)m_NodeCablesIt;
      m_NodeCablesIt.BorraAct();
    }
    m_NodeCablesIt.End();
  }

  private void DestruyeTodasFachadas()
  {
    m_ListaFachadas_Itter.Set(m_ListaFachadas, true);
    while (!m_ListaFachadas_Itter.IsAtEnd)
    {
      CFachada pFachada = (CFachada)m_ListaFachadas_Itter;
      m_ListaFachadas_Itter.BorraAct();
    }
    m_ListaFachadas_Itter.End();
  }

  private void DestruyeTodasParedesGolpeables()
  {
    m_CParedGolpeable_Iter.Set(m_ListaParedesGolpeables, true);
    while (!m_CParedGolpeable_Iter.IsAtEnd)
    {
      CParedGolpeable pParedGolpeable = (CParedGolpeable)m_CParedGolpeable_Iter;
      m_CParedGolpeable_Iter.BorraAct();
    }
    m_CParedGolpeable_Iter.End();
  }

  /// <summary>
  /// Same pattern as DestruyeTodosBichos: End() on each non-null dummy, then the list is emptied
  /// between two Actualiza calls.
  /// </summary>
  private void DestruyeTodosDummys()
  {
    m_ListaDummys.Actualiza();
    
    foreach (CDummy pDummy in m_ListaDummys.realList)
    {
      if (pDummy != null)
        pDummy.End();
    }

    m_ListaDummys.Vaciar();

    this.m_ListaDummys.Actualiza();
  }

  /**
   * Desinserta el dummy de la lista rapida de los dummys
   */
  private int DesinsertaDummyDeLista(CDummy pDummy, CLinkedListPtrPlus<CDummy> pLista)
  {
    pLista.Saca(pDummy);
    return 0;
  }

  private void DestruyeDetectoresExplosion()
  {
    m_DetectoresExplosion_Iter.Set(m_DetectoresExplosion, true);
    while (!m_DetectoresExplosion_Iter.IsAtEnd)
    {
      CDetectorExpl pDetecExpl = (CDetectorExpl)m_DetectoresExplosion_Iter;
      m_DetectoresExplosion_Iter.BorraAct();
    }
    m_DetectoresExplosion_Iter.End();
  }

  private void DestruyeFarolas()
  {
    m_Farolas_Iter.Set(m_Farolas, true);
    while (!m_Farolas_Iter.IsAtEnd)
    {
      CFarola pFarola = (CFarola)m_Farolas_Iter;
      m_Farolas_Iter.BorraAct();
    }
    m_Farolas_Iter.End();
  }

  private void DestruyeFocos()
  {
    m_Focos_Iter.Set(m_Focos, true);
    while (!m_Focos_Iter.IsAtEnd)
    {
      CFocoLogico pFoco = (CFocoLogico)m_Focos_Iter;
      m_Focos_Iter.BorraAct();
    }
    m_Focos_Iter.End();
  }

  private void DestruyeZonasPuerta()
  {
    m_ZonasPuerta_Iter.Set(m_ZonasPuerta, true);
    while (!m_ZonasPuerta_Iter.IsAtEnd)
    {
      m_ZonasPuerta_Iter.BorraAct();
    }
    m_ZonasPuerta_Iter.End();
  }

  private void DestruyeChuminadas()
  {
    m_Chuminadas_Iter.Set(m_Chuminadas, true);
    while (!m_Chuminadas_Iter.IsAtEnd)
    {
      m_Chuminadas_Iter.BorraAct();
    }
    m_Chuminadas_Iter.End();
  }

  /// <summary>
  /// Resets the hazard zone list with Init instead of removing zones one by one.
  /// </summary>
  private void DestruyeZonasPeligrosas() => m_ListaZonasPeligrosas.Init();

  /// <summary>
  /// Runs in three phases. It clears each map's zone tables, marks the sectors of living bichos
  /// from both side lists and of active dummies, and then copies each map's per-zone result into
  /// the FL_ZONA_CON_ALEMANES and FL_ZONA_CON_ALIADOS flags. The flags are set or cleared on every
  /// pass, so zones that were emptied lose them.
  /// </summary>
  private void RevisaZonasConBichos()
  {
    // Limpiamos los mapas de zonas a false.
    for (uint uMapa =0; uMapa< Globals.g_pMundo.GetMundoSectores().GetNumMapas();++uMapa)
    {
      CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(uMapa);

      TMapaZonas.ClearMapaZonas(pMapa.GetpZonasConAlemanes());

      TMapaZonas.ClearMapaZonas(pMapa.GetpZonasConAliados());
    }

    // Consideramos alemanes.
    foreach (CBicho pBicho in m_BichosBandoAleman.realList)
    {
      if (pBicho == null || pBicho.EstaMuerto())
        continue;

      TSector pSector = pBicho.GetSector();
      if (pSector == null)
        continue;

      this.ConsideraSectorConAlemanes(pSector);
    }

    // Consideramos aliados.
    foreach (CBicho pBicho in m_BichosBandoAliado.realList)
    {
      if (pBicho == null || pBicho.EstaMuerto())
        continue;

      TSector pSector = pBicho.GetSector();
      // A bicho in m_BichosBandoAliado counts only when its GetTipoBando() is 0. For example, a
      // member of that list with bando 1 leaves the zone tables unchanged.
      if (pSector == null || pBicho.GetTipoBando() != 0)
        continue;

      this.ConsideraSectorConAliados(pSector);
    }

    foreach (CDummy pDummy in m_ListaDummysActivos.realList)
    {
      if (pDummy == null)
        continue;

      TSector pSector = pDummy.GetSector();
      if (pSector == null)
        continue;

      // A dummy's side comes from its bicho: 0 marks the sector in the aliados table, 1 in the
      // alemanes table, and any other value marks nothing.
      switch (pDummy.GetBicho().GetTipoBando())
      {
        case 0: this.ConsideraSectorConAliados(pSector); break;
        case 1: this.ConsideraSectorConAlemanes(pSector); break;
        default: break;
      }
    }

    for (uint uMapa = 0; uMapa < Globals.g_pMundo.GetMundoSectores().GetNumMapas(); ++uMapa)
    {
      CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(uMapa);

      for (uint i =0; i < pMapa.GetNumZonas(); ++i)
      {
        CFlags pFlagsZona = pMapa.GetZonas()[(int)i].m_Flags;

        if (pMapa.ZonaTieneAlemanes(i))
          pFlagsZona.Set(CZona.FL_ZONA_CON_ALEMANES);
        else
          pFlagsZona.Clear(CZona.FL_ZONA_CON_ALEMANES);

        if (pMapa.ZonaTieneAliados(i))
          pFlagsZona.Set(CZona.FL_ZONA_CON_ALIADOS);
        else
          pFlagsZona.Clear(CZona.FL_ZONA_CON_ALIADOS);

      }
    }
  }

  /// <summary>
  /// Calls Run on each bicho in m_BichosEjecutables in list order, once per call.
  /// </summary>
  private void EjecutaBichos()
  {
    for (System.Collections.Generic.LinkedListNode<CBicho> pActBichoNode = m_BichosEjecutables.realList.First;
         pActBichoNode != null; pActBichoNode = pActBichoNode.Next)
      pActBichoNode.Value.Run();
  }
};
