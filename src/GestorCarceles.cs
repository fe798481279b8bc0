/// <summary>
/// Reads prison definitions from a keyed config block, turns their position names into position
/// objects once the world exists, and answers lookups for a patrol position or a free imprisonment
/// position, by prison name or by index. CGestorCarceles.Init builds one CCarcel for each indexed
/// child of the "CARCELES" key, and each CCarcel.Init stores only name tokens.
/// CGestorCarceles.PostInit must then run so that each prison swaps its tokens for CPosicion
/// references from the world's position bank. Serialise saves those resolved references rather than
/// the tokens, and a save holds only a flag when the object is not OK.
/// </summary>
public class CCarcel : ISavRWSerialise
{
  bool       m_bOk;
  string     m_szTokenCarcel;
  CPosicion m_pPosPatrulla;

 /// <summary>
 /// Keeps the names read in Init until PostInit resolves them; there are eight imprisonment slots,
 /// and a null entry marks an unused slot.
 /// </summary>
 private class TInicializacionCarcel
 {
    public string   szTokenPosicionPatrulla = new string( new char[32] );
    public string[] apszTokensPosicionesEncarcelamiento = new string[8]; 
 }

 TInicializacionCarcel   m_InicializacionCarcel = new TInicializacionCarcel();


 /// <summary>
 /// Uses the same slot indexing as the token array, so slot v stays null whenever token v is null.
 /// </summary>
 CPosicion[]             m_apConjuntoPosiciones = Arrays.NewArray<CPosicion>(8);


//métodos

  public CCarcel() { 
   m_bOk = false;
}


  public int Init(  CMsb pMsb )
 {
  int  iRes = 0;

  BorraVars();

  if( pMsb != null )
  {
     m_szTokenCarcel = pMsb.FindKeyedStr("NOMBRE", "");

     // parseamos el resto...
     string   szTmp = pMsb.FindKeyedStr("POSICION_PATRULLA", "");

     m_InicializacionCarcel.szTokenPosicionPatrulla = szTmp;

     // FindKeyedStr falls back to "" here, so a missing or empty POSICION_PATRULLA key makes Init
     // return 1 and leaves m_bOk false.
     if( m_InicializacionCarcel.szTokenPosicionPatrulla.Length==0 ) iRes = 1;

     if( iRes == 0 )
     {
        CMsb   pMsbPosCarcel = pMsb.FindKey("POSICIONES_CARCEL");
        
        // A missing POSICIONES_CARCEL key is not an error and leaves every slot null.
        if( pMsbPosCarcel != null )
        {
           int iNPos=  pMsbPosCarcel.GetNumIndexed();

           // Only the first eight indexed children are used; with three children, slots 0 to 2 get
           // names and slots 3 to 7 are set to null.
           for( int v=0; v<8;v++ )
           {
            if( v < iNPos )
            {
                 CMsb pMsbHijo = pMsbPosCarcel.GetByIndex( v );
                 m_InicializacionCarcel.apszTokensPosicionesEncarcelamiento[v] = pMsbHijo.GetStr();
            }
            else
            {
              m_InicializacionCarcel.apszTokensPosicionesEncarcelamiento[v] = null;
            }
            

           }

        }

     }
  }

  //
  //  gestionado de errores...
  //

  if( iRes == 0 )
  {
    m_bOk = true;
  }
  else
  {
    LiberaVars();
  }

  return(iRes);
 }



 public void End()
 {
		if( m_bOk == true )
		{
			LiberaVars();
			
			m_bOk = false;
		}
 }


 public void PostInit()
 {
  // Needs Globals.g_pMundo and its position bank to be ready, and stores the lookup result as
  // returned.
  m_pPosPatrulla = Globals.g_pMundo.GetBancoPosiciones().GetPosicionByName(m_InicializacionCarcel.szTokenPosicionPatrulla);


    int iPosPrisionerosDefinidas = 0;
    for(int v=0;v<8; v++ )
    {
      // pillamos puntero a ella
      if( m_InicializacionCarcel.apszTokensPosicionesEncarcelamiento[v] != null) 
      {
       m_apConjuntoPosiciones[v] = Globals.g_pMundo.GetBancoPosiciones().GetPosicionByName(m_InicializacionCarcel.apszTokensPosicionesEncarcelamiento[v]);
             
       iPosPrisionerosDefinidas++;
      }
    }

  int iIdAliadoPrisionerosDefinidos = 0;
  for( int v=0;v<8;v++ )
  {
     // buscamos el aliado al que corresponde este nombre de posición
     var   pIdAliado = IdAliado.GetPunteroAliadoPorId( (IdAliado.Val) v);

     if( pIdAliado != null) iIdAliadoPrisionerosDefinidos++;
  }


 }




 public bool IsOk()
 {
		return(m_bOk);
 }

 public string GetToken()
 {
  return( m_szTokenCarcel );
 }

 public CPosicion GetPosicionIrPatrulla()
 {
  return(m_pPosPatrulla);
 }

 public CPosicion GetPosicionEncarcelamiento()
 {
  CPosicion   pRes = null;

  // Returns the first filled slot in index order whose position has no occupant, and null when
  // every slot is empty or taken. It does not claim the position, so repeated calls return the
  // same one until HayOcupante reports true for it.
  for( int v=0; v<8 && pRes == null; v++ )
  {
   if( m_apConjuntoPosiciones[v] != null )
   {
    if( ! m_apConjuntoPosiciones[v].HayOcupante() ) pRes = m_apConjuntoPosiciones[v];
   }
  }

  return( pRes );
 }

 /*
  LA TÍPICA:
      - la asignación del save es Ok
 */ 
 public int Serialise( ISavRW  _pRW )
	{
   if( _pRW.IsReading() )
   {
      BorraVars(); // asunción básica - en una lectura las estructuras no están "ancladas", solo se
                   // empiezan a "anclar" con funciones de búsqueda (ByHandle) que pueden devolver 0
                   // si ambos campos del juego no están referenciados.
   }

   // When the saved flag is false nothing else is read, so the fields keep the values BorraVars
   // gave them.
   m_bOk            = _pRW.savType( m_bOk );

   if( m_bOk ==  true )
   {
      // Only the name and the resolved references are stored; the imprisonment name tokens are
      // not, and on a read BorraVars has already cleared them.
      m_szTokenCarcel = _pRW.savStandardSerialise( m_szTokenCarcel );

      m_pPosPatrulla = _pRW.savPtr(m_pPosPatrulla);

      for( int a=0;a<8;a++ )
      {
       m_apConjuntoPosiciones[a] =  _pRW.savPtr(m_apConjuntoPosiciones[a]);
      }
   }
 
   return(0);
	}

  //
  // VARIABLES  !! PRIVADISIMAS  !!
  //
  private void BorraVars()
  {
    m_szTokenCarcel = "";
    m_pPosPatrulla = null;
    
    for( int a=0;a<8;a++ ) 
    { 
       m_apConjuntoPosiciones[a] = null;
       m_InicializacionCarcel.apszTokensPosicionesEncarcelamiento[a] = null;
    }
    
  }

  /// <summary>
  /// Clears only the name tokens, while the resolved positions and the patrol position stay as they
  /// are.
  /// </summary>
  private void LiberaVars()
  {
    for( int a=0;a<8;a++ ) 
    { 
       m_InicializacionCarcel.apszTokensPosicionesEncarcelamiento[a] = null;
    }
  }
  

}

public class CGestorCarceles : ISavRWSerialise
{
 //
 // atributos
 //
 bool  m_bOk;

 CDynamicSet<CCarcel>   m_ConjuntoCarceles = new CDynamicSet<CCarcel>();



//
//<<<metodos
//

public CGestorCarceles()
{
  m_bOk = false;
}


 public int Init(  CMsb pMsb )
 {
  int   iRes = 0;

  BorraVars();

  if( pMsb != null )
  {
    // esperando a un bloque...de carceles...
    CMsb   pMsbCarceles = pMsb.FindKey("CARCELES");

    if( pMsbCarceles != null )
    {
       // A CARCELES block with no indexed children counts as a failure.
       int iNMuell = pMsbCarceles.GetNumIndexed();

       if( iNMuell != 0 )
       {       
           // Stops at the first prison that fails Init; prisons already inserted are removed again
           // by LiberaVars, which runs on any failure.
           for(int t=0;t<iNMuell && iRes==0 ;t++)
           {
              CCarcel   pCarcel = new CCarcel();

              if( pCarcel != null )
              {
                  if( pCarcel.Init( pMsbCarceles.GetByIndex(t) ) == 0 )
                  {
                   m_ConjuntoCarceles.Inserta( pCarcel );
                  }
                  else
                  {
                    iRes = 1;
                  }
                  
              }
              else
              {
                  iRes = 1;
              }
           }
       }
       else
       {
        iRes = 1;
       }
    }
    else
    {
     iRes = 1;
    }

  }
  else
  {
	 iRes = 1;
  }

  //
  // errores...
  //
  if( iRes == 0 )
  {
   m_bOk = true;
  }
  else
  {
   LiberaVars();
  }

  return(iRes);
 }

 public void End()
 {
		if( m_bOk == true )
		{
			LiberaVars();
			
			m_bOk = false;
		}
 }


 // al terminar la inicialización, hay otras inicializaciones que tienen que
 // tener todo definido y por tanto van en un postInit - este sería este caso..
 public void PostInit()
 {
   int    v;
   // Has to run after every position in the world is defined, because each prison looks up its
   // positions by name here.
   for(  v=0;v<m_ConjuntoCarceles.Cuenta();v++ )
   {
      CCarcel pCarcel = m_ConjuntoCarceles.GetElem(v);

      pCarcel.PostInit();

   }

 }

 public bool IsOk()
 {
		return(m_bOk);
 }

 //
 // métodos
 //
 public CPosicion GetPosicionIrPatrullaPorToken( string pszTokenCarcel )
 {
  CPosicion   pRes = null;

  for( int a=0; a<m_ConjuntoCarceles.Cuenta() && pRes == null; a++ )
  {
   CCarcel   pCarcel      = m_ConjuntoCarceles.GetElem(a);

   // Names compare case-insensitively and the loop stops at the first match, so with duplicate
   // names only the earliest prison is reachable through this method.
   if( pCarcel != null && Base.stricmp( pCarcel.GetToken(), pszTokenCarcel) == 0 )
   {
    pRes = pCarcel.GetPosicionIrPatrulla();
   }
  }

  return( pRes );
 }


 public CPosicion GetPosicionIrPatrullaPorIndice( int iIndice )
 {
  CPosicion   pRes = null;

  CCarcel   pCarcel      = m_ConjuntoCarceles.GetElem(iIndice);

  if( pCarcel != null  )
  {
    pRes = pCarcel.GetPosicionIrPatrulla();
  }
  
  return( pRes );
 }

 public CPosicion GetPosicionEnCarcelPorToken( string pszTokenCarcel )
 {
  CPosicion   pRes = null;

  for( int a=0; a<m_ConjuntoCarceles.Cuenta() && pRes == null; a++ )
  {
   CCarcel   pCarcel      = m_ConjuntoCarceles.GetElem(a);

   if( pCarcel != null && Base.stricmp( pCarcel.GetToken(), pszTokenCarcel) == 0 )
   {
    pRes = pCarcel.GetPosicionEncarcelamiento();
   }
  }

  return( pRes );
 }

 public CPosicion GetPosicionEnCarcelPorIndice( int iIndice  )
 {
  CPosicion   pRes = null;

  CCarcel   pCarcel      = m_ConjuntoCarceles.GetElem(iIndice);

  if( pCarcel != null )
  {
    pRes = pCarcel.GetPosicionEncarcelamiento();
  }
  
  return( pRes );
 }


 /// <summary>
 /// Returns -1 when no prison matches; otherwise the index can be passed to the PorIndice lookups.
 /// </summary>
 public int GetIndiceCarcelPorToken( string pszTokenCarcel )
 {
  int   iRes = -1;

  for( int a=0; a<m_ConjuntoCarceles.Cuenta() && iRes == -1; a++ )
  {
   CCarcel   pCarcel      = m_ConjuntoCarceles.GetElem(a);

   if( pCarcel != null && Base.stricmp( pCarcel.GetToken(), pszTokenCarcel) == 0 )
   {
    iRes = a;
   }
  }

  return( iRes );
 }





 public int Serialise( ISavRW  _pRW )
	{
   if( _pRW.IsReading() )
   {
      BorraVars(); // asunción básica - en una lectura las estructuras no están "ancladas", solo se
                   // empiezan a "anclar" con funciones de búsqueda (ByHandle) que pueden devolver 0
                   // si ambos campos del juego no están referenciados.
   }

   m_bOk            = _pRW.savType( m_bOk );

   if( m_bOk ==  true )
   {
      // The set reference is replaced by whatever savSerialiseSet returns, which on a read
      // rebuilds the prisons from the save.
      m_ConjuntoCarceles = _pRW.savSerialiseSet(m_ConjuntoCarceles);
   }
 
   return(0);
	}

  //
  // VARIABLES  !! PRIVADISIMAS  !!
  //
  private void BorraVars()
  {
  }

  private void LiberaVars()
  {
    // Reset and Vacia are both called to clear the set when initialisation fails and when End
    // runs.
    m_ConjuntoCarceles.Reset();
    m_ConjuntoCarceles.Vacia();
  }
} 
