// en la clase CGestorTrazasLaser se pueden activar y desactivar pares CBicho origen / CBicho (o CDummy) destino con lo que save qué trazas de láser pintar en cada momento !
public class CGestorTrazasLaser : ISavRWSerialise {
  /// <summary>
  /// Handle passed by ref to LaserInstance.FetchInstance on every polygon draw, so the same handle
  /// carries over from one call to the next; this class never assigns it itself.
  /// </summary>
  private uint m_laserInstanceHandle;
  private bool m_bOk;

  /// <summary>
  /// One iterator is shared by Run and both DesactivaTrazaLaser overloads; each of them Sets it at
  /// the start and Ends it before returning, so none of them may call another list-walking method
  /// in between.
  /// </summary>
  CLinkedListPtrIterator<TTrazaLaser> m_TTrazaLaser_Iter = new CLinkedListPtrIterator<TTrazaLaser>();
  /// <summary>
  /// Holds only traces activated with bForever true; one-shot traces are drawn at once and never
  /// stored here.
  /// </summary>
  private CLinkedListPtr<TTrazaLaser> m_ListaTrazasLaser = new CLinkedListPtr<TTrazaLaser>();

  public CGestorTrazasLaser() {
    m_bOk = false;
  }

  public bool IsOk() {
    return m_bOk;
  }
  /// <summary>
  /// Calls End first, so calling Init again releases the previous list before the manager is marked
  /// ok again; it always returns 0.
  /// </summary>
  public int Init() {
    End();
    //Inits
    BorraVars();
    //FlagOk
    m_bOk = true;
    return 0;
  }
  public void End() {
    if(IsOk()){
      LiberaVars();
      m_bOk = false;
    }
  }

  /// <summary>
  /// Walks the stored traces, drawing those that are active and deleting those that can no longer
  /// be drawn. The iterator is advanced only when an entry is kept; the delete branch relies on
  /// BorraAct to move on.
  /// </summary>
  public void Run() {
    m_TTrazaLaser_Iter.Set(m_ListaTrazasLaser, true);
    while(!m_TTrazaLaser_Iter.IsAtEnd) {
      TTrazaLaser pTrazaLaser = (TTrazaLaser)m_TTrazaLaser_Iter;
      bool bBorrar = (pTrazaLaser.pBichoOrigen == null);
      if(!bBorrar) {
        if(pTrazaLaser.pBichoDestino != null) {
          // A bicho destination that is inside a container, cabin or trailer bicho makes the entry
          // be deleted, not just hidden.
          bBorrar = pTrazaLaser.pBichoDestino.GetBichoContenedorEnElQueEsta() != null || pTrazaLaser.pBichoDestino.GetBichoHabitaculoEnElQueEsta() != null || pTrazaLaser.pBichoDestino.GetBichoRemolqueEnElQueEsta() != null;
        } else if(pTrazaLaser.pDummyDestino != null) {
          // A dummy destination is judged by the bicho it belongs to, using the same three
          // containment checks.
          bBorrar = pTrazaLaser.pDummyDestino.GetBicho().GetBichoContenedorEnElQueEsta() != null || pTrazaLaser.pDummyDestino.GetBicho().GetBichoHabitaculoEnElQueEsta() != null || pTrazaLaser.pDummyDestino.GetBicho().GetBichoRemolqueEnElQueEsta() != null;
        } else {
          bBorrar = true; // sin destino
        }
      }
      // A kept entry that is not EstaActiva stays in the list undrawn, so it draws again once the
      // origin sees the destination.
      if(!bBorrar) {
        if(pTrazaLaser.EstaActiva()) {
          CreateTrazaLaser(pTrazaLaser);
        }
        ++m_TTrazaLaser_Iter;
      } else {
        pTrazaLaser = null;
        m_TTrazaLaser_Iter.BorraAct();
      }
    }
    m_TTrazaLaser_Iter.End();
  }

  /// <summary>
  /// With bForever false the trace is drawn once through the private CreateTrazaLaser and nothing
  /// is stored; with true it is stored for Run. A null origin or destination does nothing, and
  /// repeated calls with true insert duplicate entries.
  /// </summary>
  public void ActivaTrazaLaser(CBicho pOrigen, CBicho pDestino, uint uTCL, bool bForever = false) {
    if(pOrigen != null && pDestino != null) {
      if(bForever == false) {
        TTrazaLaser pTrace = new TTrazaLaser();
        pTrace.pBichoOrigen = pOrigen;
        pTrace.pBichoDestino = pDestino;
        pTrace.uTCL = uTCL;
        CreateTrazaLaser(pTrace);
      } else {
        TTrazaLaser pTrace = new TTrazaLaser();
        pTrace.pBichoOrigen = pOrigen;
        pTrace.pBichoDestino = pDestino;
        pTrace.uTCL = uTCL;
        m_ListaTrazasLaser.Inserta(pTrace);
      }
    }
  }

  /// <summary>
  /// The colour type is stored on the entry, as in the other overload.
  /// </summary>
  public void ActivaTrazaLaser(CBicho pOrigen, CDummy pDestino, uint uTCL, bool bForever = false) {
    // pBichoDestino stays null here, which makes the private CreateTrazaLaser and Run take their
    // dummy-destination branches.
    if(pOrigen != null && pDestino != null) {
      if(bForever == false) {
        TTrazaLaser pTrace = new TTrazaLaser();
        pTrace.pBichoOrigen = pOrigen;
        pTrace.pDummyDestino = pDestino;
        pTrace.uTCL = uTCL;
        CreateTrazaLaser(pTrace);
      } else {
        TTrazaLaser pTrace = new TTrazaLaser();
        pTrace.pBichoOrigen = pOrigen;
        pTrace.pDummyDestino = pDestino;
        pTrace.uTCL = uTCL;
        m_ListaTrazasLaser.Inserta(pTrace);
      }
    }
  }

  /// <summary>
  /// Deletes every entry whose origin and bicho destination match by reference, not only the first
  /// match.
  /// </summary>
  public void DesactivaTrazaLaser(CBicho pOrigen, CBicho pDestino) {
    m_TTrazaLaser_Iter.Set(m_ListaTrazasLaser, true);
    while(!m_TTrazaLaser_Iter.IsAtEnd) {
      TTrazaLaser pTrace = (TTrazaLaser)m_TTrazaLaser_Iter;
      if(pTrace.pBichoOrigen == pOrigen && pTrace.pBichoDestino == pDestino) {
        pTrace = null;
        m_TTrazaLaser_Iter.BorraAct();
      } else {
        ++m_TTrazaLaser_Iter;
      }
    }
    m_TTrazaLaser_Iter.End();
  }

  /// <summary>
  /// Same walk as the bicho overload, matching the dummy destination instead.
  /// </summary>
  public void DesactivaTrazaLaser(CBicho pOrigen, CDummy pDestino) {
    m_TTrazaLaser_Iter.Set(m_ListaTrazasLaser, true);
    while(!m_TTrazaLaser_Iter.IsAtEnd) {
      TTrazaLaser pTrace = (TTrazaLaser)m_TTrazaLaser_Iter;
      if(pTrace.pBichoOrigen == pOrigen && pTrace.pDummyDestino == pDestino) {
        pTrace = null;
        m_TTrazaLaser_Iter.BorraAct();
      } else {
        ++m_TTrazaLaser_Iter;
      }
    }
    m_TTrazaLaser_Iter.End();
  }
  
  public void CreateTrazaLaser(CBicho pBichoVisto, TDescriptorPosicion OrigenVista, byte r, byte g, byte b)
  {
    // The beam aims at the top of the target: its collision volume height is added to z, or
    // nothing if it has none.
    TVector3 DestinoVista = pBichoVisto.m_DescPos.Posicion;
    DestinoVista.z += pBichoVisto.GetVolColision() != null ? pBichoVisto.GetVolColision().GetAltura() : 0;

    TVector3 dir1 = default(TVector3);
    GlobalMembers.SubVector(ref dir1, pBichoVisto.m_DescPos.Posicion, OrigenVista.Posicion);

    TVector3 dir2 = default(TVector3);
    GlobalMembers.SubVector(ref dir2, DestinoVista, OrigenVista.Posicion);

    // Top edge of the band follows dir2; the lower edge, bestBaseTop, runs 9 units below it, so
    // the beam is drawn as a 9-unit-tall strip. dir1, aimed at the target's base, is only used for
    // the sector intersection test.
    TVector3 bestBaseTop = dir2;
    bestBaseTop.z -= 9.0f;

    CTraceline traceline = new CTraceline(); traceline.Init(OrigenVista.Posicion, DestinoVista, OrigenVista.pSector);
    int iEscenario = OrigenVista.pSector.GetIndiceEscenario();
    float fLambdaInicial = 0.0f;
    // Unlike the dummy overload, no sector walk is done: one strip from lambda 0 to 1 is drawn in
    // the traceline's current sector right after Init.
    CreatePolyFromLine(iEscenario, OrigenVista.Posicion, dir2, dir1, bestBaseTop, fLambdaInicial, 1.0f, traceline.GetSectorActual(), r, g, b);
  }

  public void CreateTrazaLaser(CDummy pDummyVisto, TDescriptorPosicion OrigenVista, byte r, byte g, byte b)
  {
    TVector3 DestinoVista = pDummyVisto.GetPos();
    // A dummy with no collision volume is treated as 20 units tall.
    DestinoVista.z += pDummyVisto.GetVolColision() != null ? pDummyVisto.GetVolColision().GetAltura() : 20;

    TVector3 dir1 = default(TVector3);
    GlobalMembers.SubVector(ref dir1, pDummyVisto.GetPos(), OrigenVista.Posicion);

    TVector3 dir2 = default(TVector3);
    GlobalMembers.SubVector(ref dir2, DestinoVista, OrigenVista.Posicion);

    TVector3 bestBaseTop = dir2;
    bestBaseTop.z -= 9.0f;

    CTraceline traceline = new CTraceline(); traceline.Init(OrigenVista.Posicion, DestinoVista, OrigenVista.pSector);
    int iEscenario = OrigenVista.pSector.GetIndiceEscenario();
    float fLambdaInicial = 0.0f;
    // For each wall the traceline crosses, the piece from the previous lambda to the wall lambda
    // is drawn in the sector just left. Example: walls at 0.3 and 0.7 give pieces [0,0.3],
    // [0.3,0.7], then the final [0.7,1.0] after the loop.
    while (traceline.NoChoqueYDestinoNoAlcanzadoPeroPermiteCambioASectorInferior()) {
      // Computed before drawing: a missing or occluding next sector tells ChocaSi to stop the walk
      // at that wall.
      bool bChoca = (traceline.GetSectorActual() == null || traceline.GetSectorActual().EsOclusor());
      float fLambda = traceline.GetLambdaPared();
      CreatePolyFromLine(iEscenario, OrigenVista.Posicion, dir2, dir1, bestBaseTop, fLambdaInicial, fLambda, traceline.GetSectorAnterior(), r, g, b);
      fLambdaInicial = fLambda;
      traceline.ChocaSi(bChoca);
    }
    CreatePolyFromLine(iEscenario, OrigenVista.Posicion, dir2, dir1, bestBaseTop, fLambdaInicial, 1.0f, traceline.GetSectorActual(), r, g, b);
  }
  
  public void CreateTrazaLaserChivato(TVector3 PosTestigo, TDescriptorPosicion OrigenVista, byte r, byte g, byte b)
  {
    // The target point is used as is, so dir1 and dir2 are equal and the intersection test uses
    // the same line as the top edge.
    TVector3 DestinoVista = PosTestigo;
    
    TVector3 dir1 = default(TVector3);
    GlobalMembers.SubVector(ref dir1, PosTestigo, OrigenVista.Posicion);

    TVector3 dir2 = default(TVector3);
    GlobalMembers.SubVector(ref dir2, DestinoVista, OrigenVista.Posicion);
    TVector3 bestBaseTop = dir2;
    // This band is 4 units tall instead of 9.
    bestBaseTop.z -= 4.0f; // esto se ve bien y no tapa a nadie

    CTraceline traceline = new CTraceline(); traceline.Init(OrigenVista.Posicion, DestinoVista, OrigenVista.pSector);
    int iEscenario = OrigenVista.pSector.GetIndiceEscenario();
    float fLambdaInicial = 0.0f;
    while (traceline.NoChoqueYDestinoNoAlcanzadoPeroPermiteCambioASectorInferior()) {
      bool bChoca = (traceline.GetSectorActual() == null || traceline.GetSectorActual().EsOclusor());
      float fLambda = traceline.GetLambdaPared();
      CreatePolyFromLine(iEscenario, OrigenVista.Posicion, dir2, dir1, bestBaseTop, fLambdaInicial, fLambda, traceline.GetSectorAnterior(), r, g, b);
      fLambdaInicial = fLambda;
      traceline.ChocaSi(bChoca);
    }
    CreatePolyFromLine(iEscenario, OrigenVista.Posicion, dir2, dir1, bestBaseTop, fLambdaInicial, 1.0f, traceline.GetSectorActual(), r, g, b);
  }
  
  public int MiSav(ISavRW _pRW) {
    {
      // Each TTrazaLaser writes its origin, both destinations and colour type through its own
      // Serialise.
      _pRW.SavSerialiseList<TTrazaLaser>(m_ListaTrazasLaser);
    }
    return 0;
  }
  //<Serialisation>
  public int Serialise(ISavRW _pRW) {
    //File format
    if(_pRW.IsReading()) {
      BorraVars();
    }
    // The ok flag goes first; the list is written or read only when it is true, so a save taken
    // before Init holds no list.
    m_bOk = _pRW.savType(m_bOk);
    //
    if(m_bOk) {
      MiSav(_pRW);
    }
    return 0;
  }
  //</Serialisation>
  private void BorraVars() {
  }
  private void LiberaVars() {
    m_ListaTrazasLaser.End();
  }

  /// <summary>
  /// Draws only when the origin has an active local view with a sector, the scenario it is really
  /// in (or that scenario's parent) is being shown by some viewer, and the destination is in that
  /// same scenario. When pBichoDestino is null the dummy is used, which every caller guarantees is
  /// set.
  /// </summary>
  private void CreateTrazaLaser(TTrazaLaser pTrazaLaser) {
    CVista pVista = pTrazaLaser.pBichoOrigen.GetVista();
    if(pVista != null) { // CPV_Humano o CPV_HumanoBot o CPV_Natural o CPV_CameraMan, por poner un ejemplo
      if(pVista.EstaActiva()) {
        if(pVista.GetTipoVista() == CVista.TIPO_VS.TV_LOCAL) {
          TOrigenVista OrigenVista = new TOrigenVista();
          pVista.CalcSourceVista(OrigenVista);
          if(OrigenVista.DescPos.pSector != null) {
            CEscenarioMundoVisual pEmv = Globals.g_pMundo.GetDescEscenario(OrigenVista.DescPos.pSector.GetIndiceEscenario()).GetEmv(); // GETINDICEESCENARIO -->> IMPORTANTISIMO BUSCAR EL EMV EN FUNCION DE EL ESCENARIO REAL (SI NO ALGUNOS LAZERS SE VEN Y OTROS NO Y VICE-VERSA)
            if(pEmv != null) {
              if(pEmv.TeEstaVisualizandoAlgunVisor() || (pEmv.GetEMVPadre() != null && pEmv.GetEMVPadre().TeEstaVisualizandoAlgunVisor())) {
                //-- Se ve el escenario visual en el que estoy, activo traza
                byte r = 0, g = 0, b = 0;
                // Turns the stored colour type into the r, g, b bytes handed down to every polygon
                // of this trace.
                TiposColorTrazasLaser.GetRGBTipoColorTrazaLaser(pTrazaLaser.uTCL, ref r, ref g, ref b);
                if(pTrazaLaser.pBichoDestino != null) {
                  if(pTrazaLaser.pBichoDestino.m_nEscenario == OrigenVista.DescPos.pSector.GetIndiceEscenario()) {
                    CreateTrazaLaser(pTrazaLaser.pBichoDestino, OrigenVista.DescPos, r, g, b);
                  }
                } else {
                  if(pTrazaLaser.pDummyDestino.GetEscenario() == OrigenVista.DescPos.pSector.GetIndiceEscenario()) {
                    CreateTrazaLaser(pTrazaLaser.pDummyDestino, OrigenVista.DescPos, r, g, b);
                  }
                }
              }
            }
          }
        }
      }
    }
  }

  private void CreateVisualDinamico(int iEscenario, TVector3[] pVertices, byte _r, byte _g, byte _b)
  {
    // Skips scenarios that are not visible, unless picture-in-picture is enabled both globally and
    // for this scenario.
    if(OriginalGame.IsScenarioVisibleSafe(iEscenario) == false) // con PIP ON, vemos el escenario donde están los visores sí o sí (aunque los visores estén apagados también).
    {
      if(!PipManager.isEnabled || !PipManager.IsScenarioEnabled(iEscenario, -1)) {
        return;
      }
    };
    CDescEscenario mydesc_escenario = Globals.g_pMundo.GetDescEscenario(iEscenario);
    LaserInstance laserinstance = LaserInstance.FetchInstance(ref this.m_laserInstanceHandle, mydesc_escenario.Is3D());
    if (laserinstance != null) {
      uint usolid_number = GlobalMembers.GE_MakeColor(_r, _g, _b);
      // Alpha goes into the top byte: a ViewconeAlpha of 0.5 gives 127.5, truncated to 127,
      // shifted left 24.
      uint ualpha = (uint)(OriginalGameOptions.ViewconeAlpha * 255f) << 24;
      laserinstance.BeginPoly();
      // The CUSTOM colour slot is overwritten for each polygon, so it always holds this trace's
      // colour when AddToPoly runs.
      ColorMonoCache.addColour(usolid_number, ualpha, ColorMonoCache.ColourID.CUSTOM);
      laserinstance.AddToPoly(pVertices, 4, ColorMonoCache.ColourID.CUSTOM, false);
      laserinstance.EndPoly();
    }
  }
  
  /// <summary>
  /// Builds quads with corners top at start, top at end, lower at end, lower at start. If the base
  /// line crosses the sector boundary inside [0,1], the strip is split at that lambda into two
  /// quads sharing their middle edge.
  /// </summary>
  private void CreatePolyFromLine(int iEscenario, TVector3 PuntoOrigen, TVector3 DireccionTop, TVector3 DireccionBase, TVector3 DireccionMedia, float fLambdaInicial, float fLambdaFinal, TSector pSector, byte _r, byte _g, byte _b)
  {
    TVector2 PuntoInterseccion = new TVector2();
    float fLambdaIntersect = CVolColision.IntersecaSegmentoSector(PuntoOrigen, DireccionBase, pSector, ref PuntoInterseccion);
    if(fLambdaIntersect < 0 || fLambdaIntersect > 1.0f) {
      TVector3[] vertices = new TVector3[4];
      GlobalMembers.AddScaledVector(ref vertices[1 - 1], PuntoOrigen, DireccionTop, fLambdaInicial);
      GlobalMembers.AddScaledVector(ref vertices[2 - 1], PuntoOrigen, DireccionTop, fLambdaFinal);
      GlobalMembers.AddScaledVector(ref vertices[3 - 1], PuntoOrigen, DireccionMedia, fLambdaFinal);
      GlobalMembers.AddScaledVector(ref vertices[4 - 1], PuntoOrigen, DireccionMedia, fLambdaInicial);
      // Lower corners that fall below the sector's floor height are raised onto it, so the band
      // does not sink into the ground.
      float fAltura = pSector.GetAltura(vertices[4 - 1]);
      if(vertices[4 - 1].z < fAltura) {
        vertices[4 - 1].z = fAltura;
      }
      float fAltura2 = pSector.GetAltura(vertices[3 - 1]);
      if(vertices[3 - 1].z < fAltura2) {
        vertices[3 - 1].z = fAltura2;
      }

      CreateVisualDinamico(iEscenario, vertices, _r, _g, _b);
    } else {
      TVector3[] vertices = new TVector3[4];
      TVector3[] vertices2 = new TVector3[4];

      GlobalMembers.AddScaledVector(ref vertices[1 - 1], PuntoOrigen, DireccionTop, fLambdaInicial);
      GlobalMembers.AddScaledVector(ref vertices[4 - 1], PuntoOrigen, DireccionMedia, fLambdaInicial);
      GlobalMembers.AddScaledVector(ref vertices[2 - 1], PuntoOrigen, DireccionTop, fLambdaIntersect);
      GlobalMembers.AddScaledVector(ref vertices[3 - 1], PuntoOrigen, DireccionMedia, fLambdaIntersect);
      GlobalMembers.AddScaledVector(ref vertices2[2 - 1], PuntoOrigen, DireccionTop, fLambdaFinal);
      GlobalMembers.AddScaledVector(ref vertices2[3 - 1], PuntoOrigen, DireccionMedia, fLambdaFinal);
      vertices2[1 - 1] = vertices[2 - 1];
      vertices2[4 - 1] = vertices[3 - 1];
      
      //-- Comprobamos altura por escenario
      float fAltura = pSector.GetAltura(vertices[4 - 1]);
      if(vertices[4 - 1].z < fAltura) {
        vertices[4 - 1].z = fAltura;
      }
      float fAltura2 = pSector.GetAltura(vertices2[3 - 1]);
      if(vertices2[3 - 1].z < fAltura2) {
        vertices2[3 - 1].z = fAltura2;
      }
      
      CreateVisualDinamico(iEscenario, vertices, _r, _g, _b);
      CreateVisualDinamico(iEscenario, vertices2, _r, _g, _b);
    }
  }

  private static TVector3[] CreateVisualDinamico_BufferVertices = new TVector3[4];
}
