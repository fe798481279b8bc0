using System;
using static global::GlobalMembers;

public partial class CBicho:  CReceptorMensajes
{
  //----------------------------------------------
  //	Análogos a la interfaz del compor
  //----------------------------------------------
  //	Buscadores
  //	Devuelve un bicho del inventario que sea de un determinado tipo.
  public CBicho BuscaBichoEnInventarioDeTipo(TipoBicho Tipo)
  {
    if (m_pContenedor == null)
    {
      return null;
    }
    return m_pContenedor.GetBichoDeTipo(Tipo, null);
  }

  public uint GetNumBichosContenidos()
  {
    return GetContenedor().GetNumBichos();
  }

  public uint GetNumBichosDeTipo(TipoBicho Tipo)
  {
    if (m_pContenedor == null)
    {
      return 0U;
    }
    return (uint)m_pContenedor.GetNumBichosDeTipo(Tipo);
  }

  public bool CompruebaHayAlgunBichoDeTipo(TipoBicho Tipo)
  {
    if (m_pContenedor == null)
    {
      return  false;
    }
    return m_pContenedor.CompruebaHayAlgunBichoDeTipo(Tipo);
  }

  //	¿Lo puede meter en su inventario el bicho? (Se tienen en cuenta bandos)
  public bool EsTransferibleA(CBicho pBicho)
  {
    // A null target counts as transferable, and so does any holder faction not listed in the
    // switch.
    bool bRet = true ;

    if (pBicho != null)
    {
      if (m_bNoTransferiblePorUso)
      {
	bRet = false ;
      }
      else
      {
	// se comprueban relaciones entre el contenedor en el que se está y el bando del bicho
	CBicho pBichoPadre = (this.m_pBichoContenedorEnElQueEsta) ;
		
	if (pBichoPadre != null)
	{
	  uint contra_Tipo = pBichoPadre.GetTipoBando() ;
	  switch (contra_Tipo)
	  {
	    case TipoBando.TBA_NEUTRAL :
	      // From an object container, a German may take it only if the German is dead, dying,
	      // gagged or stunned, has visibility bit 8 set, or this bicho is marked transferable to
	      // Germans.
	      if (pBicho.GetTipoBando() == TipoBando.TBA_ALEMAN)
	      {
		// mirar entrar en bolsa
		bRet = pBicho.EstaMuertoOMuriendo() || pBicho.EstaAmordazado()
		       || pBicho.EstaAtontado() || pBicho.GetFlagsVisibilidad().IsSet(8)
		       || this.m_bSoyTransferibleAAleman ;
	      }
	      break ;
	    case TipoBando.TBA_ALEMAN :
	      // From a German holder it may be taken only if that holder is dead, dying or gagged, or
	      // if EsMovible allows it.
	      bRet = pBichoPadre.EstaMuertoOMuriendo() || pBichoPadre.EstaAmordazado() 
		     || this.EsMovible() ;
	      break ;
	  }
	}
	else
	{
	  // como no tiene padre, es autotransferible (y le saldrá un 0 en el undo)
	  bRet = false ;
	}
		
      }
    }
    return bRet ;
  }

	

  //	¿El bicho es movible por un aleman?
  public bool EsMovible() 
  {
    bool bRet = false ;
    bool bQuitting = false ;
    CBicho pDuenyo = m_pBichoContenedorEnElQueEsta;
	
    if (pDuenyo != null)
    {
      // cagata para los movimientos contínuos
      if (this.GetTipoBicho() == TipoBicho.TPB_CAJADEBOTELLAS)
      {
	bRet = false ;
      }
      else if (pDuenyo.EstaMuertoOMuriendo() || pDuenyo.EstaAmordazado())
      {
	// comprobar si es un scriptado que se le quitan TODAS las armas (y no debe dejarlas transferir)
	if (pDuenyo.GetFlags().IsSet(536870912u))
	{
	  bQuitting = true ;
	}
	else
	{
	  // respuesta 1 (1 a 2) Me importa un huevo los personajes importantes del juego
	  bRet = true ;
	}
      }
      else if ((pDuenyo.GetTipoBando() == TipoBando.TBA_ALEMAN && pDuenyo.GetFlagsVisibilidad().IsSet(8) == false ) 
	       || pDuenyo.EstaAtontado() )
      {
	bQuitting = true ;
      }
      else
      {
	// respuesta 2 (2 a 1) Me importan los personajes importantes del juego
	bRet = true ;
      }
      
      if ( bQuitting )
      {
	switch ( GetTipoBicho() )
	{
	  case TipoBicho.TPB_PISTOLA:
	  case TipoBicho.TPB_RIFLE:
	  case TipoBicho.TPB_RIFLEFRANCO:
	  case TipoBicho.TPB_CUCHILLO:
	  case TipoBicho.TPB_UNIFORME:
	  case TipoBicho.TPB_LANZALLAMAS:
	  case TipoBicho.TPB_BAZOOKA:
	  case TipoBicho.TPB_METRALLETA:
	  case TipoBicho.TPB_TRAJEGENERICO:
	    // Weapons and outfits keep bRet false, so they stay with the owner.
	    break;
	  default:
	    // los scriptados muertos que si dan el arma, no son movidos por los aleman (vendedora, ...)
	    bRet = true ;
	    break ;
	}
      }
    }
    return bRet ;
  }



  //	Manipuladores
  public void SetNoTransferiblePorUso(bool bNoTransferible)
  {
    m_bNoTransferiblePorUso = bNoTransferible ;
  }
  public bool EsTransferiblePorUso()
  {
    return !m_bNoTransferiblePorUso;
  }
	
  //	Sólo puede llamarse contra un bicho que esté dentro del inventario del bicho en cuestión.
  public void SacaDeInventarioSinPintar(CBicho pBicho)
  {
    this.SacaDeInventario(pBicho);
    pBicho.SetPintable(false);		//	Quitarle el pintado en el mundo.
  }
  public void SacaDeInventarioSinPintarEnPos(CBicho pBicho, TVector3 PosMundo, TSector pSector, int iEscenario)
  {
    this.SacaDeInventarioEnPos(pBicho, PosMundo, pSector, iEscenario);
    pBicho.SetPintable(false);		//	Quitarle el pintado en el mundo.
  }
  //	Sólo puede llamarse contra un bicho que esté dentro del inventario del bicho en cuestión.
  public void SacaDeInventario(CBicho pBicho)
  {
    TAngulo Ang = new TAngulo() ;
    TVector3 PosDestino = new TVector3() ;
    TSector pSectorDestino = null ;
    // Falls back to the owner's own angle, position and sector when no exit spot is found, so the
    // bicho is always placed somewhere in the world.
    bool bSacadoOk = CalculaPosSalidaDeContenedor(pBicho, ref pSectorDestino, ref PosDestino, Ang) ;
		
		

    if (!bSacadoOk)
    {
      Ang = GetAngulo();
      PosDestino = m_DescPos.Posicion;
      pSectorDestino = m_DescPos.pSector ;
    }
    // Unlike SacaDeInventarioEnPos, this ignores the return code and always sends message 42.
    m_pContenedor.SacaBichoEnPos(pBicho, PosDestino, pSectorDestino, this.m_nEscenario);
    pBicho.RecibeMensaje(42, null);
    if (m_pCompor != null)
    {
      m_pCompor.DecrementaPesoAcarreado(pBicho.GetPesoEnGramos());
    }
    if (m_pCuadricula != null)
    {
      m_pCuadricula.SacaBicho(pBicho);
    }
    // Clausulas empiricas:
    if (pBicho.GetTipoBicho() == TipoBicho.TPB_RIFLEFRANCO)			// Si es el rifle francotirador
    {
      IdAliado.Val pIdAlly = IdAliado.GetIdAliadoPorToken(this.GetToken()) ;
      if (  ( pIdAlly == IdAliado.Val.ID_FRANCOTIRADOR || pIdAlly == IdAliado.Val.ID_NATACHA) &&
	    (GetNumBichosDeTipo(TipoBicho.TPB_RIFLEFRANCO) == 0) )		// Y se ha quedado sin 
      {
	this.Anim_ApagaNodo("fusil") ;
      }
    }
  }
  public void SacaDeInventarioEnPos(CBicho pBicho, TVector3 PosMundo, TSector pSector, int iEscenario)
  {
    // Message 42 is sent only when the container reports _NO_ERROR, but the weight and grid
    // cleanup below still runs on failure.
    if (m_pContenedor.SacaBichoEnPos(pBicho, PosMundo, pSector, iEscenario) == Base.RET_OK)
    {
      //	Habrá caso que esto no sea tan seguro....
      pBicho.RecibeMensaje(42, null);
    }
    if (m_pCompor != null)
    {
      m_pCompor.DecrementaPesoAcarreado(pBicho.GetPesoEnGramos());
    }
    if (m_pCuadricula != null)
    {
      m_pCuadricula.SacaBicho(pBicho);
    }
    // Clausulas empiricas:
    if (pBicho.GetTipoBicho() == TipoBicho.TPB_RIFLEFRANCO)			// Si es el rifle francotirador
    {
      IdAliado.Val pIdAlly = IdAliado.GetIdAliadoPorToken(this.GetToken()) ;
      if ((  pIdAlly == IdAliado.Val.ID_FRANCOTIRADOR || pIdAlly == IdAliado.Val.ID_NATACHA) &&
	  (GetNumBichosDeTipo(TipoBicho.TPB_RIFLEFRANCO) == 0))		// Y se ha quedado sin 
      {
	this.Anim_ApagaNodo("fusil") ;
      }
    }
  }
  //	Sólo puede llamarse contra un bicho que esté dentro del inventario del bicho en cuestión.
  public void SacaDeInventarioSinInsertarEnMundo(CBicho pBicho)
  {
    // Takes the bicho out with no world position, for cases where another system becomes
    // responsible for it, like the worn suit above.
    m_pContenedor.SacaBichoSinPos(pBicho);
    pBicho.RecibeMensaje(42, null);

    if (m_pCuadricula != null)
    {
      m_pCuadricula.SacaBicho(pBicho);
    }
    if (m_pCompor != null)
    {
      m_pCompor.DecrementaPesoAcarreado(pBicho.GetPesoEnGramos());
    }
    // Clausulas empiricas:
    if (pBicho.GetTipoBicho() == TipoBicho.TPB_RIFLEFRANCO)			// Si es el rifle francotirador
    {
      IdAliado.Val pIdAlly = IdAliado.GetIdAliadoPorToken(this.GetToken()) ;
      if ( (	pIdAlly == IdAliado.Val.ID_FRANCOTIRADOR || pIdAlly == IdAliado.Val.ID_NATACHA) &&
	   (GetNumBichosDeTipo(TipoBicho.TPB_RIFLEFRANCO) == 0))		// Y se ha quedado sin 
      {
	this.Anim_ApagaNodo("fusil") ;
      }
    }
  }
	
  //	----------------------
  public void SetEnInventarioDeViaje(bool bDeViaje)
  {
    if ((this.m_pBichoContenedorEnElQueEsta != null) && (this.m_pBichoContenedorEnElQueEsta.GetContenedor() != null))
    {
      this.m_pBichoContenedorEnElQueEsta.GetContenedor().SetBichoDeViaje(this, bDeViaje);
    }
  }
  public bool GetEnInventarioDeViaje()
  {
    bool bRet = false;
    if ((this.m_pBichoContenedorEnElQueEsta != null) && (this.m_pBichoContenedorEnElQueEsta.GetContenedor() != null))
    {
      bRet = this.m_pBichoContenedorEnElQueEsta.GetContenedor().GetEstaBichoDeViaje(this);
    }
    return bRet ;
  }
  //	----------------------
  //	Encapsulación contenedor

  public void SetNoPintableEnInventario()
  {
    m_bNoPintableEnInventario = true;
  }
  public bool EsPintableEnInventario()
  {
    return !m_bNoPintableEnInventario;
  }
	
  public void CreateInventario()
  {
    // Mirem si se li ha de posar inventari pel token que te, això abans era de l'inventory.
    int iRet = Base.RET_OK;
    // A grid is created only for object-faction bichos with neither a grid nor a container yet, so
    // calling this twice builds nothing new.
    if (this.GetTipoBandoInicial() == TipoBando.TBA_NEUTRAL && this.m_pCuadricula == null && this.m_pContenedor == null)
    {
      TInfoCuadricula pInfoCuadricula = TablaInfo.FindInfoCuadriculaPorToken(this.GetToken());
      // A missing entry or CUADRICULA_NULA means this token gets no inventory.
      if (pInfoCuadricula != null && pInfoCuadricula.TipoCuadricula != TipoCuadricula.Val.CUADRICULA_NULA)
      {
	//	Creem primer el contenedor per defecte
	if (m_pContenedor == null)
	{
	  m_pContenedor = new CContenedor();
	  iRet = m_pContenedor != null ? Base.RET_OK : Base.RET_FAIL_TRAP();
	  
	  if (iRet == Base.RET_OK)
	  {
	    iRet = m_pContenedor.Init(this);
	  }
	}

	// The default container is built first; the grid is set only when both Init calls succeed.
	if (iRet == Base.RET_OK)
	{
	  //	Ara el inventari (Cuadricula)
	  CCuadriculaInv pInventario = new CCuadriculaInv();
	  iRet = pInventario != null ? Base.RET_OK : Base.RET_FAIL_TRAP();
		
	  if (iRet == Base.RET_OK)
	  {
	    iRet = pInventario.Init(this, pInfoCuadricula.iAncho, pInfoCuadricula.iAlto, pInfoCuadricula.TipoCuadricula);
	  }
	  if (iRet == Base.RET_OK)
	  {
	    this.PonCuadricula(pInventario);
	  }
	}
      }
    }
  }

	
  //	----------------------
  public void TransfiereAOtroInventario(CBicho pBichoATransferir, CBicho pDestino, int x, int y, bool bRotado)
  {
    //	Notificar al cacharro que el tiempo del contenedor en el que estaba se acaba, para que no se dispare un trigger 
    //	cutre después de que lo haya metido en otro contender los putos mapas
    pBichoATransferir.RecibeMensaje(44, pDestino) ;
    // Order matters here: the container transfer comes first, then the grid removal, then the
    // insertion into the destination grid, and the weights are adjusted only after both grids are
    // updated.
    m_pContenedor.TransfiereAOtro(pDestino.GetContenedor(), pBichoATransferir) ;
    if (this.m_pCuadricula != null)
    {
      m_pCuadricula.SacaBicho(pBichoATransferir) ;
    }
    CCuadriculaInv pInv = (pDestino.GetCuadricula()) ;
    if (pInv != null)
    {
      // The insertion result is ignored; callers pick x, y and rotation beforehand, as the
      // two-argument overload does with CompruebaSiCabe.
      _ = pInv.InsertaEnCoordenadas(pBichoATransferir, x, y, bRotado) ;
    }
		
    if (m_pCompor != null)
    {
      m_pCompor.DecrementaPesoAcarreado(pBichoATransferir.GetPesoEnGramos()) ;
    }
    if (pDestino.GetCompor() != null)
    {
      pDestino.GetCompor().IncrementaPesoAcarreado(pBichoATransferir.GetPesoEnGramos()) ;
    }
    // Message 45 is sent only after the container, grid and weights already reflect the new owner.
    pBichoATransferir.RecibeMensaje(45,null) ;
    // Clausulas empiricas:
    if (pBichoATransferir.GetTipoBicho() == TipoBicho.TPB_RIFLEFRANCO)			// Si es el rifle francotirador
    {
      IdAliado.Val pIdAllyOrigen = IdAliado.GetIdAliadoPorToken(this.GetToken()) ;
      IdAliado.Val pIdAllyDestino = IdAliado.GetIdAliadoPorToken(pDestino.GetToken());
      if ((pIdAllyOrigen == IdAliado.Val.ID_FRANCOTIRADOR || pIdAllyOrigen == IdAliado.Val.ID_NATACHA) &&
	  (GetNumBichosDeTipo(TipoBicho.TPB_RIFLEFRANCO) == 0))		// Y se ha quedado sin 
      {
	this.Anim_ApagaNodo("fusil") ;
      }
      // The destination turns on its "fusil" node on every transfer to a listed ally, even when it
      // already holds another sniper rifle.
      if ((pIdAllyDestino == IdAliado.Val.ID_FRANCOTIRADOR || pIdAllyDestino == IdAliado.Val.ID_NATACHA))
      {
	pDestino.Anim_EnciendeNodo("fusil") ;
      }
    }
    else
      if (pBichoATransferir.GetTipoBicho() == TipoBicho.TPB_TRAJEGENERICO)		// Si es el traje NIEVE
      {
	TInfoTraje pInfoTraje = (TInfoTraje)(pBichoATransferir.GetInfoEspecial());
	if ((pInfoTraje != null) && (pInfoTraje.TipoTraje == TTipoTraje.TRAJENIEVEALIADO))
	{
	  if (Misc.BichoEsAliado(pDestino))
	  {
	    // ID_WHISKY and ID_WILSON allies never put on the snow suit automatically.
	    if ((IdAliado.GetIdAliadoPorBicho(pDestino) != IdAliado.Val.ID_WHISKY) && (IdAliado.GetIdAliadoPorBicho(pDestino) != IdAliado.Val.ID_WILSON))
	    {
	      CComporUsuario pCompor = (CComporUsuario)(pDestino.GetCompor()) ;
	      // When any bit of 352 is set in the user flags, the snow suit is left in the inventory
	      // instead of being worn.
	      bool bVestibleTrajeNieveConTraje = !pCompor.GetFlagsUsuario().IsSet(352u) ;
		
	      if (bVestibleTrajeNieveConTraje)
	      {
		pCompor.SetTraje(pBichoATransferir);
		// The snow suit is put on through SetTraje, then removed from the destination's own
		// inventory without going back into the world, and then handed to SentenciaBicho.
		pDestino.SacaDeInventarioSinInsertarEnMundo(pBichoATransferir);
		Globals.g_pMundo.SentenciaBicho(pBichoATransferir);
	      }
	    }
	  }
	}
      }
  }
  public void TransfiereAOtroInventario(CBicho pBichoATransferir, CBicho pDestino)
  {
    int x = 0;
    int y = 0;
    bool bRotado = false;
    CCuadriculaInv pInventario = pDestino.GetCuadricula();
    // If the bicho does not fit, nothing is moved and nothing is reported; x, y and the rotation
    // are only valid when CompruebaSiCabe returns true.
    if (pInventario.CompruebaSiCabe(pBichoATransferir, ref x, ref y, ref bRotado))
    {
      this.TransfiereAOtroInventario(pBichoATransferir, pDestino, x, y, bRotado);
    }
  }
  public void TransfiereTodoLoQuePuedasAOtroInventario(CBicho pDestino)
  {
    uint uNumChilds = this.GetNumBichosContenidos() ;
    // The items are listed once before the loop: an item that does not fit stays in the
    // container, so each pass takes the next listed item rather than the first one again.
    System.Collections.Generic.List<CBicho> aBichos = new System.Collections.Generic.List<CBicho>() ;
    foreach (TInfoBichoContenido pInfoBicho in this.GetContenedor().GetListaBichosContenidos().realList)
    {
      if ((pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u)
      {
        aBichos.Add(pInfoBicho.pBicho) ;
      }
    }
	  
    // The count is taken once before the loop because each successful transfer shrinks the
    // container; a post-decrement test on a uint stops cleanly at zero without wrapping.
    for (int i = 0 ; uNumChilds-- != 0; i++)
    {
      // each listed item in turn, whether or not the one before it fitted
      this.TransfiereAOtroInventario(aBichos[i], pDestino) ;
    }
  }

	
  //	----------------------
  public void RecolocaEnCoordenadasInv(CBicho pBicho , int x , int y , bool bRotado)
  {
    m_pCuadricula.RecolocaBicho(pBicho , x , y , bRotado );
  }

  public CRemolque GetRemolque()
  {
    return this.m_pRemolque ;
  }

  //	----------------------
  public  void CambiaZonaSeleccionCilindro( float fRadio, float fAltura )
  {
    // Flag bit 8 of m_Flags2 locks the selection zone; all the CambiaZonaSeleccion methods do
    // nothing while it is set.
    if ( !m_Flags2.IsSet(8u) ) {
      CZonaSelCilindro pCil = null;
      if ( m_pZonaSeleccion!= null )
      {
	if (m_pZonaSeleccion.GetTipoZonaSeleccion() != 7)
	{
	  TVector3 Pos = m_pZonaSeleccion.GetPos() ;
	  // When the current zone is of another type, its position is saved and carried over to the
	  // new cylinder; type 7 is reused and resized in place.
	  m_pZonaSeleccion = null ;
	  pCil = new CZonaSelCilindro() ;
	  _ = pCil.Init( fRadio , fAltura ) ;
	  pCil.SetPos(Pos,0) ;
	}
	else
        {
	  pCil = (CZonaSelCilindro)(m_pZonaSeleccion);
	  pCil.SetAltura(fAltura);
	  pCil.SetRadio(fRadio);
	}
      }
      else
      {
	pCil = new CZonaSelCilindro();
	_ = pCil.Init( fRadio , fAltura );
      }

      this.SetZonaSeleccion(pCil);
    }
  }
  public  void   CambiaZonaSeleccionPoligono( float fAltura , string szVectores )
  {
    if ( !m_Flags2.IsSet(8u) )
    {
      // The old zone is dropped first, so if parsing fails the bicho is left with no selection
      // zone.
      m_pZonaSeleccion = null;
      // The polygon zone is rebuilt from a text description; the height uses the invariant culture
      // so a decimal comma never breaks parsing.
      string sTmp = "[ .VERTICES ( " + szVectores + " ) .ALTURA " + Convert.ToString(fAltura, System.Globalization.CultureInfo.InvariantCulture) + " ]";
      ByteBuffer pBuff = new ByteBuffer(sTmp);
      CMsb Msb;
      CInfoCMsb pInfo = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(pBuff, null);
      if (pInfo != null)
      {
	Msb = pInfo.GetMsb();
	CZonaSelPoly3d pPoly = new CZonaSelPoly3d();
	if (pPoly != null)
	{
	  _ = pPoly.Init(Msb);
	  m_pZonaSeleccion = pPoly;
	}
	// The loaded Msb is released right after Init, so the polygon must not keep depending on it
	// afterwards.
	Globals.g_pGestorCMsb.UnLoadMsb(pInfo);
		
      }
    }
  }
  public  void   CambiaZonaSeleccionCharco(int iRadio)
  {
    if ( !m_Flags2.IsSet(8u) )
    {
      CZonaSelCharco pCharco = null;
      if ( m_pZonaSeleccion != null )
      {
	// Type 13 is reused in place and only its radius changes; any other zone is replaced, keeping
	// its position.
	if (m_pZonaSeleccion.GetTipoZonaSeleccion() != 13)
	{
	  TVector3 Pos = m_pZonaSeleccion.GetPos() ;
	  m_pZonaSeleccion= null ;
	  pCharco = new CZonaSelCharco() ;
	  _ = pCharco.Init_SinMsb(iRadio);
	  pCharco.SetPos(Pos,0) ;
	}
	else
        {
	  pCharco = (CZonaSelCharco)(m_pZonaSeleccion);
	  pCharco.SetRadio(iRadio);
	}
      }
      else
      {
	pCharco = new CZonaSelCharco();
	_ = pCharco.Init_SinMsb(iRadio);
      }

      this.SetZonaSeleccion(pCharco);
    }
  }
  public  void   CambiaZonaSeleccionLinea( TVector3 vF )
  {
    if ( !m_Flags2.IsSet(8u) )
    {
      m_pZonaSeleccion = null;
      CZonaSeleccionLinea pZonaSelLinea = new CZonaSeleccionLinea();
      if ( pZonaSelLinea != null ) {
	_ = pZonaSelLinea.Init( this , vF, m_nEscenario ) ;
	m_pZonaSeleccion = pZonaSelLinea;
      }
    }
  }
  //----------------------------------------------
  //----------------------------------------------

  //----------------------------------------------
  //	Nuevo sistema de reservar y ocupar una posición
  public bool ReservaPosicion(CPosicion pPosicion)
  {
    // A position can only be reserved when it has no occupant; the reservation becomes a full
    // occupation later through OcupaPosicion.
    bool bRes = !pPosicion.HayOcupante() ;
    if (bRes)
    {
      m_pPosicion = pPosicion ;
      pPosicion.SetOcupanteSoloEnReserva(this) ;
    }
    return bRes ;
  }
  public void OcupaPosicion()
  {
    if (m_pPosicion != null) 
    {
      m_pPosicion.PasarDeReservaAOcupacionCompleta(this) ;
    }
  }
  public void EnganchaAPosicion(CPosicion pPosicion)
  {
    // Unlike ReservaPosicion, this takes the position at once without checking for a current
    // occupant.
    m_pPosicion = pPosicion ;
    pPosicion.SetOcupante(this) ;
  }
  public void DesenganchaDePosicion()
  {
    // Must only be called while attached to a position, because m_pPosicion is used here without a
    // null check.
    m_pPosicion.QuitaOcupanteConcreto(this) ;
    m_pPosicion = null ;
  }
  public bool TestEstaEnganchadoAPosicion() 
  {
    return m_pPosicion != null ;
  }
  public CPosicion GetPosicionEnganchado() 
  {
    return m_pPosicion ;
  }

  public void SetCambiandoPostura (bool bCambiando) 
  {
    m_bCambiandoPostura = bCambiando;
  }
  public bool EstaCambiandoPostura() 
  {
    return m_bCambiandoPostura;
  }
  //----------------------------------------------
  //	Queremos que el comportamiento se asemeje a un fantasma.
  public void SetFantasma(bool bEsFantasma)
  {
    this.m_bEsFantasma = bEsFantasma ;
  }
  public bool EsFantasma()
  {
    return this.m_bEsFantasma ;
  }

  //----------------------------------------------
  //	Pequeñas encapsulaciones, creadas pq hay personajes que son CDummy que no hacen animador pero quieren usar estas funciones...
  public void Anim_LanzaSangre(int iBloodType)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_LaunchBlood(iBloodType) ;
    }
  }
  public void Anim_HombreEnLlamas(bool bHombreEnllamas)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_HombreEnLlamas(bHombreEnllamas) ;
    }
  }
  public bool Anim_TieneSecuencia(uint nSeq)
  {
    if (m_pAnimador == null)
    {
      return false ;
    }
    return m_pAnimador.TieneSecuencia(nSeq) ;
  }

  //	---
  public void Anim_SetVisualComoPreferente()
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetVisualComoPreferente(true) ;
    }
    else if (m_pAnimador2d != null)
    {
      m_pAnimador2d.SetTipoVisualDinamicos(ETipoVisualDinamico.TVD_PREFERENTE) ;
    }
  } 
  public void Anim_SetVisualComoNoPreferente()
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetVisualComoNoPreferente() ;
    }
    else if (m_pAnimador2d != null)
    {
      m_pAnimador2d.SetTipoVisualDinamicos(ETipoVisualDinamico.TVD_NORMAL) ;
    }
  } 
  public void Anim_ActivaFramesRepresentativos(int iNumSecuencia) 
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_ActivaFramesRepresentativos(iNumSecuencia) ;
    }
  }
  public void Anim_SetPegoteExpresion(int Tipo) 
  {
    if (m_pAnimador!= null)
    {
      m_pAnimador.Anim_SetPegoteExpresion(Tipo) ;
    } 
    else if (m_pAnimador2d!= null)
    {
      m_pAnimador2d.Anim_SetPegoteExpresion(Tipo) ;
    }
  }

  //	---
  public void Anim_SetAlturaVolRender(float fAltura)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetAlturaVolRender(fAltura) ;
    }
  }
  public bool Anim_GetRadioVolRender(ref float pfRadio)
  {
    bool bRes = false;
    if (m_pAnimador != null)
    {
      bRes = m_pAnimador.Anim_GetRadioVolRender(ref pfRadio) ;
    }
    return bRes ;
  }
  public bool Anim_SetRadioVolRender(float fNuevoRadio)
  {
    bool bRes = false;
    if (m_pAnimador != null)
    {
      bRes = m_pAnimador.Anim_SetRadioVolRender(fNuevoRadio) ;
    }
    return bRes ;
  }

  //	---
  public void Anim_SetCirculoSeleccion(TipoCirculoSeleccion aSetting)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetCirculoSeleccion(aSetting) ;
    }
  }
  public void Anim_SetGiroArbitrario(float fX, float fY, float fZ)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetGiroArbitrario(fX, fY, fZ) ;
    }
  }
  public void Anim_FijarVisualDinamico_Ref(TVector3 vPos)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_FijarVisualDinamico_Ref(vPos) ;
    }
  }
  public void Anim_FijarAnguloVisualDinamico_Ref(TAngulo Ang)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_FijarAnguloVisualDinamico_Ref(Ang) ;
    }
  }
  public void Anim_QuitaFijarVisualDinamico_Ref()
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_QuitaFijarVisualDinamico_Ref() ;
    }
  }
  public void Anim_QuitaFijarAnguloVisualDinamico_Ref()
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_QuitaFijarAnguloVisualDinamico_Ref() ;
    }
  }
  public void Anim_FuerzaPosOrdenacion(TVector3 Pos)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_FuerzaPosOrdenacion(Pos) ;
    }
  }
  public void Anim_QuitaFuerzaPosOrdenacion()
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_QuitaFuerzaPosOrdenacion() ;
    }
  }

  //	Hace que se ignore la animación de andar para el que está muerto.
  public void Anim_Muerto(bool bMuerto)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_Muerto(bMuerto) ;
    }
  }

  //	Instrucciones de estado del animador
  public void Anim_Quieto(bool bQuieto)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_Quieto(bQuieto) ;
    }
  }
  public void Anim_SetFrameAbsolutoNormalizado(float fVal)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetFrameAbsolutoNormalizado(fVal) ;
    }
  }
  public float Anim_GetFrameAbsolutoNormalizado()
  {
    float fTmp = 0;
    if (m_pAnimador != null)
    {
      fTmp = m_pAnimador.Anim_GetFrameAbsolutoNormalizado() ;
    }
    return fTmp ;
  }
  public void Anim_SetModoQuieto(TModoQuieto mq)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetModoQuieto(mq) ;
    }
  }
  public void Anim_SetModoAvance(TModoAvance ma)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetModoAvance(ma) ;
    }
  }
  //	Metodo nuevo que decide el modo giro del animador. De momento sólo lo utilizan los personajes
  //	que pueden tener secuencias identicas (con el mismo nombre las dos) que sólo difieren en el nodo aron o no.
  //	El personaje luego decide si hay que aplicar fisicas o no:
  //	Ahora también podemos fijar un angulo de destino que el animador intentara alcanzar durante la animacion de giro
  //	o intentara alcanzar al final de la animación de giro antes de empezar una nueva secuencia.
  //	Si por el contrario ya no quieres fijar el angulo de destino para el giro, llama a la función
  //	que no tiene el parámetro TAngulo.
  public void Anim_SetModoGiro(TModoGiro mg, TAngulo GiroRealDeseado)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetModoGiro(mg, GiroRealDeseado) ;
    }
  }
  public void Anim_SetModoGiro(TModoGiro mg)
  {
    //	Pasamos un ángulo conocido de cero absoluto, para que el animador no intente seguir este giro.
    Anim_SetModoGiro(mg , TAngulo.c_ZeroAng) ;
  }
  //	Pega y quita los pegotes de herido.
  public void Anim_SetQuiereSecHerido(bool bQuiere , uint nSeq)
  {
    if (m_pAnimador != null)
    {
      if (bQuiere == true)
      {
	m_pAnimador.Anim_SetSecHerido(nSeq) ;
      }
      else
      {
	m_pAnimador.Anim_QuitaSecHerido() ;
      }
    }
  }
  public void Anim_SetSecuenciaQuietoEspecial(uint nSecEspecial)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetSecuenciaQuietoEspecial(nSecEspecial) ;
    }
  }
  public void Anim_SetSecLibre(uint nSeq , float fFrame = -1 , float fVelAvance = 1)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetSecLibre(nSeq, fFrame, fVelAvance) ;
    }
  }
  //----------------------------------------------
  public int Anim_SetSecLibre2D(string _pszNombreSecuencia)
  {
    // Returns 1 when there is no 2D animator; otherwise the result comes from SetSecuencia.
    int iErr = 1;
    if (m_pAnimador2d != null)
    {
      iErr = m_pAnimador2d.SetSecuencia(_pszNombreSecuencia, 0f);
    }
    return iErr;
  }
  //----------------------------------------------
  public void Anim_SetVelAvanceSecLibre(float fVelAvance)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetVelAvanceSecLibre(fVelAvance) ;
    }
  }
  public void Anim_QuitaSecLibre()
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_QuitaSecLibre() ;
    }
  }
  public int Anim_GetLongitudSecuencia(uint nSeq)
  {
    // Returns 1 when there is no 3D animator, so a caller dividing by the length never divides by
    // zero.
    int iRes = 1;
    if (m_pAnimador != null)
    {
      iRes = m_pAnimador.GetLongitudSecuencia(nSeq) ;
    }
    return iRes ;
  }

  public void Anim_GetPosRelGenSecuencia(uint nSeq, ref TVectorCyl pVec)
  {
    // The vector is cleared first, so without an animator the caller gets zero.
    SetZero(ref pVec) ;
    if (m_pAnimador != null)
    {
      m_pAnimador.GetPosRelGenSecuencia(nSeq , ref pVec) ;
    }
  }
  public TAngulo Anim_GetAngGenSecuencia(uint nSeq)
  {
    TAngulo pAng = new TAngulo();
    pAng.SetZero();
    if (m_pAnimador != null)
    {
      pAng = m_pAnimador.GetAngGenSecuencia(nSeq);
    }
    return pAng;
  }

  public bool Anim_TieneMarcaTiempo(uint nSeq)
  {
    bool bRes = false;
    if (m_pAnimador != null)
    {
      bRes = m_pAnimador.TieneMarcaTiempo(nSeq) ;
    }
    return bRes ;
  }
  //	Va a fijar la inhibición del giro de la cabeza del pj, de forma que siempre mirará al frente sin redondear la anatomía del animador.
  public void Anim_SetInhibeAngulaCabeza(bool bInhibeAngulaCabeza)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetInhibeAngulaCabeza(bInhibeAngulaCabeza) ;
    }
  }
  //	Ángulos fijados para consistencia con los scripts.
  public void Anim_SetAngulaCabezaHaciaPunto(bool bQuiere, TVector3 pvecTarget)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetAngulaCabezaHaciaPunto(bQuiere, pvecTarget) ;
    }
  }
  public void Anim_SetAngulaCabeza(bool bQuiere, TAngulo Ang)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetAngulaCabeza(bQuiere, Ang) ;
    }
  }
  public void Anim_FijaPosicionDisparo(TVector3 pDestPos)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_FijaPosicionDisparo(pDestPos) ;
    }
  }
  public void Anim_QuitaFijarPosicionDisparo()
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_QuitaFijarPosicionDisparo() ;
    }
  }
  public void DisparaConElevacion(TVector3 pDestPos, uint uAnim)
  {
    if (m_pGestorAnimDisparo != null)
    {
      // Any previous shooting manager is thrown away, so firing always starts from a fresh
      // manager.
      m_pGestorAnimDisparo = null ;
    }
    TVector3 pVec = pDestPos ;
    if (m_pAnimador != null)
    {
      // Normal sequence launching stays off while the shooting manager runs;
      // TerminaApuntaDisparaConElevacion turns it back on, and a failed Init calls it at once.
      m_pAnimador.SetLanzaSecuencias(false) ;
    }
    m_pGestorAnimDisparo = new CGestorAnimDisparoPeaton() ;
    if (m_pGestorAnimDisparo.Init(this, pVec, uAnim, false) != 0)
    {
      this.TerminaApuntaDisparaConElevacion() ;
    }
  }
  public void ApuntaConElevacion(TVector3 pDestPos, uint uAnim)
  {
    // Aiming reuses the current manager if there is one, and calls Init again with the aim flag
    // set to true.
    if (m_pGestorAnimDisparo == null)
    {
      m_pGestorAnimDisparo = new CGestorAnimDisparoPeaton() ;
    }
    if (m_pAnimador != null)
    {
      m_pAnimador.SetLanzaSecuencias(false) ;
    }
    TVector3 pVec = pDestPos ;
    if (m_pGestorAnimDisparo.Init(this, pVec, uAnim, true) != 0)
    {
      this.TerminaApuntaDisparaConElevacion() ;
    }
  }
  public void CambiaPosicionApuntaDisparaConElevacion(TVector3 pDestPos)
  {
    if (m_pGestorAnimDisparo != null)
    {
      TVector3 pVec = pDestPos ;
      m_pGestorAnimDisparo.SetPosObjetivo(pVec) ;
    }
  }
  public void TerminaApuntaDisparaConElevacion()
  {
    if (m_pGestorAnimDisparo != null)
    {
      m_pGestorAnimDisparo = null ;
    }
    m_pGestorAnimDisparo = null ;
    if (m_pAnimador != null)
    {
      m_pAnimador.SetLanzaSecuencias(true) ;
    }
  }
  public uint Anim_GetFrameMarcaTiempo(uint nSeq , string pszNombreMarca = null)
  {
    uint uTmp = 0;
    if (m_pAnimador != null)
    {
      uTmp = m_pAnimador.GetFrameMarcaTiempoNumSec(nSeq , pszNombreMarca) ;
    }
    return uTmp ;
  }
  public bool Anim_EstaSecEnFrame(uint nSeq , uint nFrame)
  {
    bool bRes = false;
    if (m_pAnimador != null)
    {
      bRes = m_pAnimador.EstaSecEnFrame(nSeq , nFrame) ;
    }
    return bRes ;
  }
  public bool Anim_EstaSecEnMarcaTiempo(uint nSeq)
  {
    bool bRes = false;
    if (m_pAnimador != null)
    {
      bRes = m_pAnimador.EstaSecEnMarcaTiempo(nSeq) ;
    }
    return bRes ;
  }
  //	Intento poner una interfase más cómoda para que un pindonguero pueda situar las cosas de forma cómoda en nodos del 
  //	padre, todo en euclídeas, y para luego poder borrarlo también de forma cómoda.
  public void Anim_Engancha(CBicho pBichoPadre)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Engancha(pBichoPadre) ;
    }
  }
  public void Anim_Desengancha()
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Desengancha() ;
    }
  }
  //	Funciones anatomía.
  public void Anim_ApagaNodo(string pszNodo)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_ApagaNodo(pszNodo) ;
    }
    // The dummy gets the same node change as the animator, so characters with no animator still
    // show or hide the node.
    if ( m_pDummy != null )
    {
      m_pDummy.Anim_ApagaNodo(pszNodo) ;
    }
  }
  public void Anim_EnciendeNodo(string pszNodo)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_EnciendeNodo(pszNodo) ;
    }
    if ( m_pDummy != null )
    {
      m_pDummy.Anim_EnciendeNodo(pszNodo) ;
    }
  }
  public void Anim_SetRecorte(TVector3 vp1, TVector3 vp2, float fAltura)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetRecorte(vp1 ,vp2, fAltura) ;
    }
  }
  public void Anim_QuitaRecorte()
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_QuitaRecorte() ;
    }
  }
  public void Anim_SetInclinacionHumano(float fAngle)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetInclinacionHumano(fAngle) ;
    }
  }
  public void Anim_SetInclinacionAnimal(float fAngle)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetInclinacionAnimal(fAngle) ;
    }
  }
  public void Anim_SetInclinacionHumanoEnVehiculo(float fAlfa, float fBeta)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetInclinacionHumanoEnVehiculo(fAlfa , fBeta) ;
    }
  }
  public void Anim_SetInclinacionMultipleHumano(float fInclinacionPiernas, float fInclinacionTronco)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetInclinacionMultipleHumano(fInclinacionPiernas, fInclinacionTronco) ;
    }
  }
  public void Anim_SetInclinacionFoco(float fAngle)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetInclinacionFoco(fAngle) ;
    }
  }
  public void Anim_SetEncorvamientoHumano(float fPiernas, float fBrazos)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetEncorvamientoHumano(fPiernas , fBrazos) ;
    }
  }
  public void Anim_SetTorsionTiburon(float fCabeza, float fDorsal, float fAntecola,float fCola)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetTorsionTiburon(fCabeza, fDorsal, fAntecola, fCola) ;
    }
  }
  public void Anim_SetTorsionMorsa(float fPecho, float fCuello, float fCola1, float fCola2, float fCola3, float fCola4)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetTorsionMorsa(fPecho, fCuello, fCola1, fCola2, fCola3, fCola4) ;
    }
  }
  public void Anim_SetTorsionCocodrilo(float fPecho, float fCuello, float fCola1, float fCola2, float fCola3, float fCola4)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetTorsionCocodrilo(fPecho, fCuello, fCola1, fCola2, fCola3, fCola4) ;
    }
  }
  public void Anim_SetInclinacionTiburon(float fCabeza, float fDorsal, float fAntecola,float fCola)
  {
    if (m_pAnimador != null)
    {
      m_pAnimador.Anim_SetInclinacionTiburon(fCabeza, fDorsal, fAntecola, fCola) ;
    }
  }
}
