/// <summary>
/// Moves an invading unit across a map graph one edge at a time and describes each step as a
/// TOperacion. Init places the unit on the first edge of a start node. GetSiguienteOperacion then
/// asks EligeAristaPotencial for the allowed edge with the lowest aged weight at the node the
/// current edge leads to, and stores it only as a potential edge and direction. ConfirmaOperacion
/// makes that choice current, and SiguienteOperacion does both steps. Serialise stores edges by id
/// and resolves them against the world's invasion map on load.
/// </summary>
public class CInvasion : ISavRWSerialise
{
	public enum TipoOperacion {NULA=0, ESCALA, ESCALA_CON_TRANSFER, ESCALA_CON_ALAMBRADA, ESCALA_FINAL_CON_POSICION, ESCALA_RUTA};

	/// <summary>
	/// Result of one step. DescPos is the destination node's position descriptor, and Tipo says
	/// which other field counts: pBicho for transfer and fence edges, pPosicion for final edges
	/// with positions, sTokenRuta for route edges.
	/// </summary>
	public class TOperacion : ISavRWSerialise
	{
		public TipoOperacion 	Tipo;
	  public TDescriptorPosicion	DescPos = new TDescriptorPosicion();

		public CBicho 		pBicho;
		public CPosicion	pPosicion;
		public string		sTokenRuta;

		public TOperacion() {Tipo = TipoOperacion.NULA; DescPos.DP_NULL(); pBicho=null; pPosicion=null;}

		/// <summary>
		/// The same calls both write and read, so this field order is the saved format and must
		/// stay fixed.
		/// </summary>
		public int Serialise(ISavRW _pRW)
		{
			Tipo = (TipoOperacion)(_pRW.savType((byte)Tipo));
	  	DescPos.Serialise(_pRW);
			pBicho = _pRW.savPtr(pBicho);
			pPosicion = _pRW.savPtr(pPosicion);
			sTokenRuta = _pRW.savStandardSerialise(sTokenRuta);

			return 0;
		}
	}

  public  CInvasion() {m_bOk=false;}

  /// <summary>
  /// Returns 0 and sets m_bOk on success, or 1 when the start node has no edges. A token that names
  /// no node falls back to node 0. Must run before GetSiguienteOperacion, which dereferences the
  /// current edge.
  /// </summary>
  public  int  Init(MI_CMapa pMapa,  string TokenNodoInicial) {
  int iRet=0;

    BorraVars();
    m_pMapa = pMapa;
  MI_CNodo pNodoInicial = pMapa.GetNodo(TokenNodoInicial);

    if (pNodoInicial==null) pNodoInicial = pMapa.GetNodo(0);

  CLinkedListPtrIterator<MI_CArista> iter = pNodoInicial.GetIterAristas();
    // Assigning the iterator takes the edge it points at, so the node's first listed edge becomes
    // current.
    if (! iter.IsAtEnd) m_pAristaActual = iter; else m_pAristaActual = null;
    if (m_pAristaActual==null) iRet |= 1;
    else m_uSentidoActual = 1 - m_pAristaActual.GetSentido(pNodoInicial);
    pNodoInicial.EndIterAristas();

    m_bOk =(iRet==0);
    return (iRet!=0) ?  1 : 0;
  }

  public  void  End() {
    LiberaVars();
  }

  public  void  SiguienteOperacion(TOperacion pOp) {  GetSiguienteOperacion(pOp);  ConfirmaOperacion();  }

  public  void  GetSiguienteOperacion(TOperacion pOp) {
int  iNumPosicion=-1;

    pOp.Tipo = TipoOperacion.NULA;
    if  (EligeAristaPotencial( ref  iNumPosicion)) {
    MI_CNodo pNodoDestino = m_pAristaPotencial.GetNodoDestino(m_uSentidoPotencial);

      pOp.DescPos.CopyFrom(pNodoDestino.GetDescPos());

      switch (m_pAristaPotencial.GetTipo()) {
        case MI_CArista.TipoArista.NORMAL  :
          pOp.Tipo = TipoOperacion.ESCALA;  pOp.pBicho=null;  pOp.pPosicion=null;  pOp.sTokenRuta="";  break;
        case MI_CArista.TipoArista.TRANSFER  :
          pOp.Tipo = TipoOperacion.ESCALA_CON_TRANSFER;  pOp.pBicho=m_pAristaPotencial.GetBichoAsociado(m_uSentidoPotencial);  pOp.pPosicion=null;  pOp.sTokenRuta="";  break;
        case MI_CArista.TipoArista.ALAMBRADA  :
          pOp.Tipo = TipoOperacion.ESCALA_CON_ALAMBRADA;  pOp.pBicho=m_pAristaPotencial.GetBichoAsociado(m_uSentidoPotencial);  pOp.pPosicion=null;  pOp.sTokenRuta="";  break;
        case MI_CArista.TipoArista.FINAL_CON_POSICION  :
          // iNumPosicion holds the first free slot that PuedoElegirArista found on this edge.
          pOp.Tipo = TipoOperacion.ESCALA_FINAL_CON_POSICION;  pOp.pBicho=null;  pOp.pPosicion=m_pAristaPotencial.GetPosicionAsociada((uint)iNumPosicion);  pOp.sTokenRuta="";  break;
        case MI_CArista.TipoArista.RUTA  :
          pOp.Tipo = TipoOperacion.ESCALA_RUTA;  pOp.pBicho=null;  pOp.pPosicion=null;  pOp.sTokenRuta=m_pAristaPotencial.GetTokenRutaAsociada();  break;
        default  :
          break;
      }
    } else {
      // Reached when no edge was chosen and m_pAristaPotencial was left null. Both branches point
      // it back at the current edge, so ConfirmaOperacion never stores null, and Tipo stays NULA.
      if  (! m_pAristaActual.SentidoValido(1 - m_uSentidoActual)) {
        m_pAristaPotencial = m_pAristaActual;  m_uSentidoPotencial = 1 - m_uSentidoActual;
      } else {
        // Otherwise the unit stays on the current edge and direction.
        m_pAristaPotencial = m_pAristaActual;  m_uSentidoPotencial = m_uSentidoActual;
      }
    }
  }

  public  void  ConfirmaOperacion() {  m_pAristaActual = m_pAristaPotencial;  m_uSentidoActual = m_uSentidoPotencial;  }

  public  bool  IsOk() {  return m_bOk;  }

  public  int Serialise(ISavRW _pRW)
  {
    // A load starts from cleared fields. If the saved m_bOk is false, the rest is skipped and the
    // fields stay cleared.
    if (_pRW.IsReading()) BorraVars();

    m_bOk = _pRW.savType(m_bOk);
    if (m_bOk)
    {
      m_uSentidoActual=_pRW.savType(m_uSentidoActual);
      m_uSentidoPotencial=_pRW.savType(m_uSentidoPotencial);

      miSav(_pRW);
    }

    return 0;
  }

  private  void  BorraVars() {
    m_pMapa=null;
    m_pAristaActual=null;
    m_pAristaPotencial=null;
    m_uSentidoActual=0;
    m_uSentidoPotencial=0;
  }

  private  void  LiberaVars() {}

  private int  miSav(ISavRW pRW)
  {
  uint uIdArista;

    // The map is not saved. On load it comes from the world, and edges are looked up in it by the
    // stored ids, with a null edge written as uint.MaxValue.
    if (pRW.IsReading()) m_pMapa = Globals.g_pMundo.GetMapaInvasion();

    uIdArista = ((pRW.IsWriting()) && (m_pAristaActual!=null))  ?  m_pAristaActual.GetId(): uint.MaxValue;
    uIdArista = pRW.savType(uIdArista);
    if  ((pRW.IsReading()) && (m_pMapa!=null))
      m_pAristaActual = m_pMapa.GetAristaPorId(uIdArista);

    uIdArista = ((pRW.IsWriting()) && (m_pAristaPotencial!=null))  ?  m_pAristaPotencial.GetId(): uint.MaxValue;
    uIdArista = pRW.savType(uIdArista);
    if  ((pRW.IsReading()) && (m_pMapa!=null))
      m_pAristaPotencial = m_pMapa.GetAristaPorId(uIdArista);

    return 0;
  }

  /// <summary>
  /// Among the origin node's edges, the loop skips the last proposed edge, and also the current one
  /// unless nothing was proposed. Of the rest it keeps the lowest aged weight that
  /// PuedoElegirArista allows, and since the test is strict, weights 5, 3, 3 select the first 3. If
  /// none qualifies, the current edge reversed is tried. Because the last proposal is excluded, a
  /// repeated call without confirming offers a different edge.
  /// </summary>
  private  bool  EligeAristaPotencial( ref  int  puNumPosicion) {
    MI_CNodo  pNodoOrigen = m_pAristaActual.GetNodoDestino(m_uSentidoActual);

    uint  uMenorPeso = uint.MaxValue;

    MI_CArista  pAristaSel=null;
    CLinkedListPtrIterator<MI_CArista> iter = pNodoOrigen.GetIterAristas();

    while  (! iter.IsAtEnd) {
    MI_CArista  pAristaPot = (MI_CArista)iter;
     uint uSentidoPotencial = pAristaPot.GetSentido(pNodoOrigen);
     uint  uPeso = pAristaPot.GetPesoEnvejecido();
     MI_CArista.TipoArista  eTipoArista = pAristaPot.GetTipo();

      if  ((m_pAristaPotencial==null) || (pAristaPot!=m_pAristaActual)) {
        if  ((pAristaPot!=m_pAristaPotencial) &&  (uPeso<uMenorPeso) && (PuedoElegirArista(pAristaPot, uSentidoPotencial, ref  puNumPosicion))) {
          pAristaSel = pAristaPot;  uMenorPeso = uPeso;
        }
      }

      iter++;
    }

    pNodoOrigen.EndIterAristas();

    m_pAristaPotencial = pAristaSel;
    if  ((m_pAristaPotencial==null) && (PuedoElegirArista(m_pAristaActual, (1-m_uSentidoActual), ref  puNumPosicion))) {
      m_pAristaPotencial = m_pAristaActual;
    }

    if  (m_pAristaPotencial!=null) {
      if  (m_pAristaActual!=null)  m_pAristaPotencial.ActualizaPeso();   // si estamos en una posicion NO los actualizamos
      m_uSentidoPotencial = m_pAristaPotencial.GetSentido(pNodoOrigen);
      MI_CArista.TipoArista  eTipoArista = m_pAristaPotencial.GetTipo();
    }

    return  m_pAristaPotencial!=null;
  }

  /// <summary>
  /// The direction must be valid before any type check. A fence edge passes unless it is being cut
  /// with no waiting position. A final edge passes only with a non-null, unoccupied slot, and
  /// puNumPosicion gets the first one: slot 0 taken and slot 1 free gives 1. A failed check leaves
  /// puNumPosicion unchanged.
  /// </summary>
  private static  bool  PuedoElegirArista(MI_CArista  pArista, uint  uSentido, ref  int  puNumPosicion) {
  bool  bRet=pArista.SentidoValido(uSentido);

    if  (bRet) {
    MI_CArista.TipoArista  eTipoArista = pArista.GetTipo();

      switch (eTipoArista) {
        case MI_CArista.TipoArista.ALAMBRADA  :
          {
          TInfoAlambrada  pInfoAlambrada = (TInfoAlambrada)(pArista.GetBichoAsociado(uSentido).GetInfoEspecial());

            bRet = (! pInfoAlambrada.SiendoCortada()) || (pInfoAlambrada.GetPosicionEsperar()!=null);
            break;
          }

        case MI_CArista.TipoArista.FINAL_CON_POSICION  :
          {
          bool  bPosicionLibre = false;

            for  (uint  i=0;  (i<pArista.GetNumPosiciones())  &&  (! bPosicionLibre);  i++) {
              if  ( (pArista.GetPosicionAsociada(i)!=null) && (! pArista.GetPosicionAsociada(i).HayOcupante()) ) {
                bPosicionLibre=true;  puNumPosicion=(int)i;
              }
            }

            bRet = bPosicionLibre;
            break;
          }

        default  :
          break;
      }
    }

    return  bRet;
  }

  private  MI_CMapa    m_pMapa;
  private  MI_CArista  m_pAristaActual;
  private  MI_CArista  m_pAristaPotencial;
  private  uint        m_uSentidoActual;
  private  uint        m_uSentidoPotencial;
  private  bool        m_bOk;
}
