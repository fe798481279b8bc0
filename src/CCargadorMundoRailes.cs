
/// <summary>
/// Builds rail systems inside a world object from a parsed script, one system per indexed entry.
/// Each system's node and edge arrays are sized from counts, then filled from NODOS and ARISTAS.
/// Edges first store only the ids of their end nodes. A pass per node then turns those ids into
/// references and builds the node's list of attached edges, after which edge lengths are computed.
/// Init must supply the target world before Carga is called.
/// </summary>
public class CCargadorMundoRailes
{
  private bool m_bOk;
  private CMundoRailes m_pMundoRailes;

  public CCargadorMundoRailes() {
    m_bOk=false;
  }
  public void Dispose() {
    End();
  }
  public int Init(CMundoRailes pMundoRailes) {
    End();
    BorraVars();
    m_pMundoRailes=pMundoRailes;
    m_bOk=true;
    return(0);
  }
  public void End() {
    if(IsOk()) {
      LiberaVars();
      m_bOk=false;
    }
  }
  public bool IsOk() {
    return(m_bOk);
  }
  /// <summary>
  /// Returns 0 without touching the list when there are no entries or InitListaSistemas fails. iRes
  /// holds the result of the latest LoadSistemaRailes call. A failing Init or array setup ends the
  /// loop through bok without changing iRes; a final 1 clears every system.
  /// </summary>
  public int Carga(CMsb pMsb) {
    CSistemaRailes pCurrSistemaRailes;
    CMsb pMsbSistema;
    uint uNumSistemasRailes;
    uint i;
    int iRes=0;

    uNumSistemasRailes=(uint)pMsb.GetNumIndexed();
    if(uNumSistemasRailes>0 && m_pMundoRailes.InitListaSistemas(uNumSistemasRailes)==0) {
      bool bok=true;
      for(i=0; bok && i<uNumSistemasRailes; i++) {
        pMsbSistema=pMsb.GetByIndex((int)i);
        pCurrSistemaRailes=m_pMundoRailes.GetSistemaRailes(i);
        if(pCurrSistemaRailes.Init()!=0)
          bok=false;
        else {
          uint uNumNodos=0;
          uint uNumAristas=0;
          // The counts are needed first because the node and edge arrays are allocated before
          // anything is read into them.
          Estadistica(pMsbSistema, ref uNumNodos, ref uNumAristas);
          bok=(pCurrSistemaRailes.InitNodos(uNumNodos)==0 && pCurrSistemaRailes.InitAristas(uNumAristas)==0);
          if(bok) {
            int iIdEscenario;
            // A missing ESCENARIO key passes an empty name to the lookup; the resulting id is
            // later copied into every node of the system.
            string pszString=pMsbSistema.FindKeyedStr("ESCENARIO","");
            iIdEscenario=Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pszString);
            pCurrSistemaRailes.SetEscenario(iIdEscenario);
            iRes=LoadSistemaRailes(pMsbSistema,pCurrSistemaRailes);
          }
        }
      }
    }
    if(iRes==1)   // Error
      m_pMundoRailes.ClearListaSistemas();
    return(iRes);
  }
  private void BorraVars() {
    m_pMundoRailes=null;
  }
  private void LiberaVars() {
  }
  private void Estadistica(CMsb pMsbSistema, ref uint puNumNodos, ref uint puNumAristas)
  {
    CMsb lpMsbAux;

    puNumAristas=puNumNodos=0;
    lpMsbAux=pMsbSistema.FindKey("NODOS");
    if(lpMsbAux != null)  puNumNodos = (uint)lpMsbAux.GetNumIndexed();
    lpMsbAux=pMsbSistema.FindKey("ARISTAS");
    if(lpMsbAux != null)  puNumAristas = (uint)lpMsbAux.GetNumIndexed();
  }
  private int LoadSistemaRailes(CMsb pMsbSistema,CSistemaRailes pCurrSistemaRailes)
  {
    uint uNumNodos,uNumAristas;
    CMsb pMsbNodos,pMsbNodo;
    CMsb pMsbAristas,pMsbArista;

    uNumNodos=uNumAristas=0;

    uint i;
    TRailNodo pCurrNodo;
    pMsbNodos=pMsbSistema.FindKey("NODOS");
    if(pMsbNodos != null) {
      uNumNodos=(uint)pMsbNodos.GetNumIndexed();
      for(i=0;i<uNumNodos;i++) {
        pCurrNodo = pCurrSistemaRailes.GetNodo(i);
        pMsbNodo=pMsbNodos.GetByIndex((int)i);
        // A missing ID defaults to 0. Edges refer to nodes by this id, not by array index.
        pCurrNodo.uId=(uint)pMsbNodo.FindKeyedInt("ID",0);
        pCurrNodo.uEscenario=(uint)pCurrSistemaRailes.GetEscenario();
        pCurrNodo.pSistemaRailes=pCurrSistemaRailes;
        pMsbNodo.FindKeyedVector3("POS",ref pCurrNodo.vec3Pos);
        // The attached-edge list is built later by RellenaConectividad, once all edges have been
        // read.
        pCurrNodo.uNumAristasSalientes=0;
        pCurrNodo.ppAristasSalientes=null;
      }
    }

    TRailArista pCurrArista;
    pMsbAristas=pMsbSistema.FindKey("ARISTAS");
    if(pMsbAristas != null) {
      uNumAristas=(uint)pMsbAristas.GetNumIndexed();
      for(i=0;i<uNumAristas;i++) {
        pCurrArista=pCurrSistemaRailes.GetArista(i);
        pMsbArista=pMsbAristas.GetByIndex((int)i);
        string strTipoArista = pMsbArista.FindKeyedStr("TIPO","");
        pCurrArista.uId=(uint)pMsbArista.FindKeyedInt("ID",0);        
        pCurrArista.bEsDeManiobra=pMsbArista.FindKeyedBool("MANIOBRAS",false);
        // Only a TIPO of NORMAL sets the type; any other value leaves enmTipoArista as it already
        // was. RellenaConectividad skips edges whose type is not TA_NORMAL.
        if(Base.EqualStringNoCase(strTipoArista,"NORMAL"))
          pCurrArista.enmTipoArista=TTipoArista.TA_NORMAL;
        // The end pointers start null and are resolved from the NODO0 and NODO1 ids. An id that
        // matches no node leaves its pointer null.
        pCurrArista.pNodo0=null;
        pCurrArista.uNodo0Id=(uint)pMsbArista.FindKeyedInt("NODO0",0);
        pCurrArista.pNodo1=null;
        pCurrArista.uNodo1Id=(uint)pMsbArista.FindKeyedInt("NODO1",0);
        pMsbArista.FindKeyedVector2("R1",ref pCurrArista.vec2VecControlR1);
        pMsbArista.FindKeyedVector2("R4",ref pCurrArista.vec2VecControlR4);
      }
    }

    int iRes = 0;
    // Stops at the first node that returns non-zero, so later nodes get no attached edges.
    for (i = 0; iRes == 0 && i < pCurrSistemaRailes.GetNumNodos(); i++)
    {
      pCurrNodo = pCurrSistemaRailes.GetNodo(i);
      iRes = RellenaConectividad(pCurrNodo, pCurrSistemaRailes);
    }

    // Runs after the connectivity pass, so each edge's end pointers are already set wherever its
    // ids matched a node.
    for (i = 0; i < uNumAristas; i++)
    {
      pCurrArista = pCurrSistemaRailes.GetArista(i);
      pCurrArista.fLen = UtilRailes.RAILUT_CalcLenArista(pCurrArista, 0.0001f);
    }

    return (iRes);
  }

  /// <summary>
  /// Makes two passes over all edges: the first counts matches to size the array, the second fills
  /// it and sets the edge's end pointers. An edge that touches the node at both ends is listed
  /// twice. For node 5 with edges (5,7), (3,5) and (5,5), the count is 4 and the list is e0, e1,
  /// e2, e2.
  /// </summary>
  private int RellenaConectividad(TRailNodo pNodo,CSistemaRailes pCurrSistemaRailes) {
  int iRes=1;

  uint i;
  uint uCont=0;
    for(i=0;i<pCurrSistemaRailes.GetNumAristas();i++) {
    TRailArista pCurrArista;
    TTipoArista tipo;

      pCurrArista=pCurrSistemaRailes.GetArista(i);
      tipo=pCurrArista.enmTipoArista;
      if(tipo==TTipoArista.TA_NORMAL) {
        if(pCurrArista.uNodo0Id==pNodo.uId) uCont++;
        if(pCurrArista.uNodo1Id==pNodo.uId) uCont++;
      }
    }

    pNodo.ppAristasSalientes = new TRailArista[ uCont];
    if(pNodo.ppAristasSalientes!=null) {
      pNodo.uNumAristasSalientes = uCont;
      uint uContIdx=0;
      for(i=0;i<pCurrSistemaRailes.GetNumAristas();i++) {
        TRailArista pCurrArista;
        TTipoArista tipo;

        pCurrArista=pCurrSistemaRailes.GetArista(i);
        tipo=pCurrArista.enmTipoArista;
        if(tipo==TTipoArista.TA_NORMAL) {
          if(pCurrArista.uNodo0Id==pNodo.uId) {
            pCurrArista.pNodo0=pNodo;
            pNodo.ppAristasSalientes[uContIdx++]=pCurrArista;
          }
          if(pCurrArista.uNodo1Id==pNodo.uId) {
            pCurrArista.pNodo1=pNodo;
            pNodo.ppAristasSalientes[uContIdx++]=pCurrArista;
          }
        }
      }

      iRes=0;
    }
    return(iRes);
  }
}
