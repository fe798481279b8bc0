using System;

public class CGestorArmamento 
{
    bool   m_bOk                      = false;   

    UInt32 m_uTime                    = 0;
    UInt32 m_uTimeLastActualizacion;

    UInt32 m_uMarca                   = 0;

    CBicho m_pBicho                   = null;

    CLinkedListPtr<CArmaGestionada>     m_LLArmasGestionadas      = new CLinkedListPtr<CArmaGestionada>();
    CLinkedListPtr<CCargadorGestionado> m_LLCargadoresGestionados = new CLinkedListPtr<CCargadorGestionado>();
    CDynamicSet<TArmaCargada>           m_CDArmasCargadas         = new CDynamicSet<TArmaCargada>();

    
    CArmaGestionada  m_ArmaPorDefecto = new CArmaGestionada();
    

    // variables auxiliares, creadas para evitarmos tener que crear estas variables cada vez que
    // se ejecuta una función y que \"eso fragmenta el heap"
    CLinkedListPtrIterator<TInfoBichoContenido> m_TInfoBichoContenido_Iter  = new CLinkedListPtrIterator<TInfoBichoContenido>();
    CLinkedListPtrIterator<CArmaGestionada>     m_CArmaGestionada_Iter      = new CLinkedListPtrIterator<CArmaGestionada>();
    CLinkedListPtrIterator<CCargadorGestionado> m_CCargadorGestionado_Iter  = new CLinkedListPtrIterator<CCargadorGestionado>();
    

 public  CGestorArmamento()
 {
		BorraVars();
 }


 public int  Init(CBicho pBichoArmado)
 {
		m_bOk               = true;
		m_pBicho            = pBichoArmado;
		m_uTime             = 0;
		// This differs from the starting time of 0, so the first unforced Actualiza is never
		// skipped as already done.
		m_uTimeLastActualizacion   = 65535;

    if( m_bOk ) m_bOk =  ! InitArmasGestionadas();
    if( m_bOk ) m_bOk =  ! InitCargadoresGestionados();

    // The forced refresh fills the managed lists and the loaded set straight away. Init fails if
    // that refresh reports an error.
    if( m_bOk ) m_bOk =  ! Actualiza(true);

    if( ! m_bOk )  return(1);

    return(0);
 }



 public void End()
 {
		LiberaVars();

		m_bOk = false;
 }


 public bool IsOk()
 {
  return(m_bOk);
 }


 public void BorraVars()
 {
		m_bOk               = false;
		m_pBicho            = null;

		m_uTime             = 0;
		m_uTimeLastActualizacion   = 65535;
 }


 public void LiberaVars()
 {
    FreeArmasGestionadas();
		FreeCargadoresGestionados();
 }

 public void Run()
 {
	m_uTime++;
 } 

 //
 //  settings para todo 
 //

 // devuelve TRUE si se ha hecho alguna actualizacion
 public bool Actualiza( bool bForzada = false )
 {
    // This is false while Run has not advanced m_uTime since the last refresh. Repeat calls in the
    // same tick then do nothing unless forced.
    bool bNuevaActualizacion =  ! ( m_uTimeLastActualizacion == m_uTime );
    bool bHizoOperaciones = false;

    if( (bForzada == true) || (bNuevaActualizacion == true) )
    {
        bool bHayCambios     = false;
   		bool bOtroHayCambios = false;

      bHizoOperaciones |= ActualizaArmasContenidas      ( m_pBicho.GetContenedor(), ref  bHayCambios );
      bHizoOperaciones |= ActualizaCargadoresContenidos ( m_pBicho.GetContenedor(), ref  bOtroHayCambios );

      // The loaded set is only rebuilt when something changed or the caller forced it. Otherwise
      // the weapon-to-magazine pairings made earlier are kept.
      if( (bForzada == true) || (bHayCambios) || (bOtroHayCambios == true) )
      {
      	// actualizamos el array de armas cargadas
      	GeneraArmasCargadas();
      }

      // actualizamos time de la última actualización hecha
      m_uTimeLastActualizacion = m_uTime;
    }
  
    return(bHizoOperaciones);
 }


 public int  SetArmaPorDefecto( TipoBicho uTipoBichoArma, CBicho pBichoPortador )
 {
   int iRes = m_ArmaPorDefecto.Init(uTipoBichoArma, pBichoPortador);

   // The loaded set is rebuilt so the new default weapon shows up in it at once.
   Actualiza(true); 

   return(iRes);
 }
    


 //  
 //
 //    Acceso a armamento gestionado
 //
 //
 public bool CheckArmaValida( TArmaCargada pArmaCargada )
 {
   bool yaExisteArmaGestionada  = false;
   bool yaExisteCargador        = false;
   bool bRes                    = false;


   for( int iArmaActual=0, iArmaTop=m_CDArmasCargadas.Cuenta();
            (iArmaActual!=iArmaTop) && (bRes==false);
                                                    iArmaActual++ )
   {
        TArmaCargada pArmaEnTest = m_CDArmasCargadas.GetpElem(iArmaActual);

        yaExisteArmaGestionada  = (pArmaEnTest.pArmaGestionada == pArmaCargada.pArmaGestionada);
        yaExisteCargador        = (pArmaEnTest.pCargadorGestionado == pArmaCargada.pCargadorGestionado);

        if( yaExisteArmaGestionada && yaExisteCargador ) 
        {

          CBicho        pBichoArma1 =  pArmaEnTest.pArmaGestionada.GetBichoArma();
          CBicho        pBichoArma2 = pArmaCargada.pArmaGestionada.GetBichoArma();

          bool bCargador = true;
          // With no magazine on the stored entry, a match on the weapon alone is enough. This
          // avoids reading through a null magazine.
          if( pArmaEnTest.pCargadorGestionado != null )
          {
            bCargador = (pArmaEnTest.pCargadorGestionado.GetBichoCargador() == pArmaCargada.pCargadorGestionado.GetBichoCargador());
          }
                          
          if( yaExisteArmaGestionada && bCargador ) bRes = true;
          
        }
   }

   return( bRes );
 }




 // en caso de armas que require balas, comprueba si el cargador
 // tiene balas, acertando solo si no estan vacíos...
 public bool CheckArmaConBalas( TArmaCargada pArmaEnTest )
 {
    bool bRes;

    if( pArmaEnTest.pArmaGestionada.RequiereCargador() )
    {
          // necesita cargador para funcionar...
          if( pArmaEnTest.pCargadorGestionado != null )
          {
             bRes = (  pArmaEnTest.pCargadorGestionado.GetBalas() != 0);
          }
          else 
          {
               bRes = false;
          }
    }
    else
    {
         // si no necesita cargador "funciona" siempre...
         // asi que no miramos el cargador que pudiera tener asociado...
         bRes = true;
    }

    return( bRes );
 }



 public bool GetArmaTipo( IdArma.Val    IdArma,
                          TArmaCargada   pArmaCargada )
 {
   TArmaCargada pArmaTest = null;

   for( int iArmaActual=0, iArmaTop=m_CDArmasCargadas.Cuenta();
            (iArmaActual!=iArmaTop) && (pArmaTest==null);
                                                      iArmaActual++ )
   {
        TArmaCargada pArmaEnTest = m_CDArmasCargadas.GetpElem(iArmaActual);

        if( pArmaEnTest.pArmaGestionada.GetTipo() == IdArma )
        {
          pArmaTest = pArmaEnTest;
        }
   }

   if( pArmaTest != null )
   {
     pArmaCargada.CopyFrom(pArmaTest);
   }

   return( pArmaTest != null  );
 }





 public bool GetArmaOptima( TArmaCargada   pArmaCargada )
 {
   TArmaCargada pArma = null;
   int  iArma;
   int  iArmaTop;

   for( iArma=0, iArmaTop=m_CDArmasCargadas.Cuenta(); iArma!=iArmaTop; iArma++ )
   {
        TArmaCargada pArmaEnTest = m_CDArmasCargadas.GetpElem(iArma);

        // The first entry is accepted even without ammo. Later entries only win with a strictly
        // higher priority, and an entry without ammo scores 0. With equal priorities the earlier
        // entry is kept.
        if( pArma == null )
        {
          // la primera arma la aceptamos por narices....
          
          pArma = pArmaEnTest;
        }
        else
        {
          // de ahí en adelante ...
          uint    uPrioridadActual = 0;

          if( CheckArmaConBalas(pArmaEnTest) )
          {
               uPrioridadActual = pArmaEnTest.pArmaGestionada.GetPrioridad();
          }

          // The current best is compared by its priority, taken as 0 if it has no ammo. A usable
          // weapon always replaces a current best without ammo.
          bool bMejorConBalas   = CheckArmaConBalas(pArma);
          uint uPrioridadMejor  = 0;

          if( bMejorConBalas )
          {
               uPrioridadMejor = pArma.pArmaGestionada.GetPrioridad();
          }

          if( uPrioridadActual > uPrioridadMejor ||
              ( !bMejorConBalas && CheckArmaConBalas(pArmaEnTest) ) )
          {
            pArma = pArmaEnTest;
          }
        }
   }

   bool bRes = ( pArma != null );

   // If the chosen weapon still has no ammo, the caller gets an entry with both pointers null and
   // false, not the chosen weapon.
   if( pArma != null &&
        CheckArmaConBalas(pArma) == false )
   {
      // forzamos que no tenga balas...

   	TArmaCargada  pArmaVacia = new TArmaCargada();

   	pArmaVacia.pArmaGestionada    = null;
    pArmaVacia.pCargadorGestionado = null;

		pArma = pArmaVacia;
		bRes  = false;
   }


   if( pArma!=null )
   {
     pArmaCargada.CopyFrom(pArma);
   }

   return( bRes );
 }




 public TArmaCargadaHandler GetArmaCargadaHandler(TArmaCargada pArmaGestionada)
 {
  TArmaCargadaHandler hArmaCargada = new TArmaCargadaHandler();

  hArmaCargada.hArma.CopyFrom( GetArmaHandler(pArmaGestionada.pArmaGestionada) );
  hArmaCargada.hCargador.CopyFrom( GetCargadorHandler(pArmaGestionada.pCargadorGestionado) );

  return( hArmaCargada );
 }



 public TArmaCargada GetArmaCargadaPorHandler(TArmaCargadaHandler  hArmaCargada )
 {
   TArmaCargada  pArmaCargada = null;

   CArmaGestionada      pArmaGestionada     = GetArmaPorHandler(     hArmaCargada.hArma );
   CCargadorGestionado  pCargadorGestionado = GetCargadorPorHandler( hArmaCargada.hCargador );

   for( int iArmaActual=0, iArmaTop=m_CDArmasCargadas.Cuenta();
            (iArmaActual!=iArmaTop) && (pArmaCargada==null);
                                                      iArmaActual++ )
   {
        TArmaCargada pArmaEnTest = m_CDArmasCargadas.GetpElem(iArmaActual);

        bool bArmasIguales = ( pArmaEnTest.pArmaGestionada == pArmaGestionada );
        bool bCargadoresIguales = ( pArmaEnTest.pCargadorGestionado == pCargadorGestionado );

        if( bArmasIguales && bCargadoresIguales )
        {
          pArmaCargada = pArmaEnTest;
        }
   }

   return( pArmaCargada );
 }



 //
 //  serialisation
 //
 public  int Serialise(ISavRW _pRW)
 {

    if( _pRW.IsReading() ) 
    {
          BorraVars(); // asunción básica - en una lectura las estructuras no están "ancladas", solo se
                       // empiezan a "anclar" con funciones de búsqueda (ByHandle) que pueden devolver 0
                       // si ambos campos del juego no están referenciados.
    }

    // Only the flag is stored for an instance that failed or was never started. Reading it back
    // leaves the fields as cleared by BorraVars.
    m_bOk            = _pRW.savType( m_bOk );
    

    if( m_bOk == true )
    {
       m_pBicho             = _pRW.savPtr(m_pBicho);
	     m_uTime              = _pRW.savType(m_uTime);
	     m_uTimeLastActualizacion    = _pRW.savType(m_uTimeLastActualizacion);
       m_uMarca             = _pRW.savType(m_uMarca);

       m_ArmaPorDefecto.Serialise(_pRW);

       _pRW.SavSerialiseList(m_LLArmasGestionadas);
       _pRW.SavSerialiseList(m_LLCargadoresGestionados);

       MiSav(_pRW);
    }

    return(0);
 }

 public int MiSav(ISavRW _pRW)
 {
  // When writing, the set is refreshed before the count is taken, so the count matches the
  // entries saved below.
  if( _pRW.IsWriting() ) Actualiza(false);

  int iNArmasCargadas = _pRW.savType( m_CDArmasCargadas.Cuenta() );

  if( _pRW.IsWriting() )
  {
    // al guardar, nos aseguramos de que el SET sea correcto...
    Actualiza(false);

    // guardamos los handlers del conjunto
    for( int  a=0; a!=iNArmasCargadas; a++ )
    {
       TArmaCargada          pArmaCargada = m_CDArmasCargadas.GetpElem(a);
       TArmaCargadaHandler   hArmaCargada = new TArmaCargadaHandler();

       hArmaCargada.hArma.CopyFrom( GetArmaHandler(pArmaCargada.pArmaGestionada) );
       hArmaCargada.hCargador.CopyFrom( GetCargadorHandler(pArmaCargada.pCargadorGestionado) );

       // Each entry is four pointers in a fixed order: weapon carrier, weapon, magazine, magazine
       // carrier. The reading branch must use the same order.
       _pRW.savPtr(hArmaCargada.hArma.pBichoPortador);
       _pRW.savPtr(hArmaCargada.hArma.pBichoArma);
       _pRW.savPtr(hArmaCargada.hCargador.pBichoCargador);
       _pRW.savPtr(hArmaCargada.hCargador.pBichoPortador);
    }

  }
  else
  {
    // vaciamos el set
    m_CDArmasCargadas.Vacia();

    // recogemos los handlers....
    for( int  a=0; a!=iNArmasCargadas; a++ )
    {
       TArmaCargadaHandler  hArmaCargada = new TArmaCargadaHandler();

       hArmaCargada.hArma.pBichoPortador   = _pRW.savPtr((CBicho)null);
       hArmaCargada.hArma.pBichoArma       = _pRW.savPtr((CBicho)null);

       hArmaCargada.hCargador.pBichoCargador  = _pRW.savPtr((CBicho)null);
       hArmaCargada.hCargador.pBichoPortador  = _pRW.savPtr((CBicho)null);

       TArmaCargada pArmaCargada = new TArmaCargada();

       // Entries are rebuilt through the handlers, so the weapon and magazine lists must already
       // be read. Serialise reads them just before calling this.
       pArmaCargada.pArmaGestionada = GetArmaPorHandler(hArmaCargada.hArma);
       pArmaCargada.pCargadorGestionado = GetCargadorPorHandler(hArmaCargada.hCargador);

       m_CDArmasCargadas.Inserta( pArmaCargada );
    }
  }
  
  return(0);
 }


 //
//  VARIABLES PRIVADISIMAS
//
     
///////////////////////////
//
// armamento cargado
//
///////////////////////////
bool InitArmasCargadas()
{
  return(  m_CDArmasCargadas.Init(1) != 0  );
}


void ResetArmasCargadas()
{
	m_CDArmasCargadas.Vacia();
}


bool GeneraArmasCargadas()
{
   // vamos buscando armas gestionadas como locas...

   ResetArmasCargadas();

   bool   bHayError = false;

   m_CArmaGestionada_Iter.Set( m_LLArmasGestionadas, true );


   while( (m_CArmaGestionada_Iter.IsAtEnd==false) && (bHayError==false) )
   {
     TArmaCargada         pArmaGestionada = new TArmaCargada();
     CArmaGestionada      pArmaGestionadaActual =  (CArmaGestionada)m_CArmaGestionada_Iter;
     CCargadorGestionado  pCargadorGestionado = null;

     // vemos si es una arma que requiere cargador y lo buscamos...
     if( pArmaGestionadaActual.RequiereCargador() )
     {
          // The first managed magazine that fits the weapon and still has rounds is chosen. Two
          // weapons of one kind can end up sharing the same magazine.
          pCargadorGestionado = BuscaCargadorParaArma(pArmaGestionadaActual);
     }

     // rellenamos la info
     pArmaGestionada.pArmaGestionada = pArmaGestionadaActual;
     pArmaGestionada.pCargadorGestionado = pCargadorGestionado;

     // la posición que corresponde es la del final de la lista
		m_CDArmasCargadas.Inserta( pArmaGestionada );

     m_CArmaGestionada_Iter++;
   }

   m_CArmaGestionada_Iter.End();
   
   // The default weapon always goes last and never has a magazine. GetArmaPorHandler recognises it
   // by a null weapon Bicho.
   if(  m_ArmaPorDefecto.CheckValida() )
   {
        TArmaCargada   pArmaPorDefecto = new TArmaCargada();

        pArmaPorDefecto.pArmaGestionada     = m_ArmaPorDefecto;
        pArmaPorDefecto.pCargadorGestionado = null;

        m_CDArmasCargadas.Inserta(pArmaPorDefecto);
   }
  

   return(bHayError);
}


CCargadorGestionado BuscaCargadorParaArma(CArmaGestionada pArmaGestionada)
{
	m_CCargadorGestionado_Iter.Set(m_LLCargadoresGestionados, true);
	
	CCargadorGestionado pCargador;
	CCargadorGestionado pCargadorElegido = null;
	
	while( m_CCargadorGestionado_Iter.IsAtEnd == false &&
	       pCargadorElegido == null )
	{
		pCargador = (CCargadorGestionado)m_CCargadorGestionado_Iter;

		bool    bMontable = pCargador.CheckSoportaArma(pArmaGestionada);
		bool    bUtil     = pCargador.GetBalas() != 0;
		
		if( bMontable && bUtil ) pCargadorElegido = pCargador;
		
		m_CCargadorGestionado_Iter++;
	}
	
	m_CCargadorGestionado_Iter.End();
	
	return( pCargadorElegido );
}



void FreeArmasCargadas()
{
	m_CDArmasCargadas.End();
}
///////////////////////////
//
// armamento
//
///////////////////////////

bool InitArmasGestionadas()
{
	return( m_LLArmasGestionadas.Init() != 0 );
}



// recorre los objetos del contenedor pasabdo por parámetro y actualiza las armas gestionadas,
// añadiendo las que están y quitando las que hayan sido borradas
// ... y devuelve en el boolean pbHayModificaciones si ha hecho algún cambio
bool ActualizaArmasContenidas( CContenedor pContenedor, ref bool pbHayModificaciones )
{
	bool bError = false;

	pbHayModificaciones = false;

	// Bumping the mark first puts every existing weapon out of date. Only the weapons found again
	// in the container get the new mark, and the rest are removed in
	// BorraArmasGestionadasMarcadas.
	NewMarcado();
	
	if ( pContenedor != null )
	{
		CLinkedListPtr<TInfoBichoContenido>			LL = pContenedor.GetListaBichosContenidos();
		
		m_TInfoBichoContenido_Iter.Set(LL, true);
		
		while( m_TInfoBichoContenido_Iter.IsAtEnd==false && bError==false)
		{
			CBicho	pBicho = ((TInfoBichoContenido)m_TInfoBichoContenido_Iter).pBicho;
			
			if( EsArma(pBicho)==true )
			{
				CArmaGestionada		pArmaGestionada = ArmaGestionada(pBicho);
				
				if( pArmaGestionada == null )
				{
					// hay un arma nueva, la buscamos en los ya gestionados, y si no apuntamos a ella con una nueva,
					// para irla gestionando...
					pbHayModificaciones = true;
				
					CArmaGestionada   pNewArmaGestionada = ApuntaArmaGestionada( pBicho );

					if( pNewArmaGestionada != null )
					{
						// apuntado correctamente...
						pNewArmaGestionada.SetMarca( GetMarcaActual() );
					}
					else
					{
						// UPSSSS!!!
						bError = true;
					}
				}
				else
				{
					// existía una arma gestionada para este objeto...actualizamos la marca
					// y sanseacabou
					pArmaGestionada.SetMarca( GetMarcaActual() );
				}
			
			}

		
			m_TInfoBichoContenido_Iter++;
		}
		
		m_TInfoBichoContenido_Iter.End();
	}
	
	// Removal runs even when the container is null. In that case nothing was re-marked, so every
	// managed weapon is dropped and this reports a change.
	pbHayModificaciones = pbHayModificaciones | BorraArmasGestionadasMarcadas();

	return(bError);
}

  

CArmaGestionada ApuntaArmaGestionada(CBicho pBicho)
{
		bool                bError = false;
		CArmaGestionada     pArmaGestionada = new CArmaGestionada();

		if( pArmaGestionada != null)
		{
			if( pArmaGestionada.Init( pBicho, m_pBicho ) == 0 )
			{
				if( m_LLArmasGestionadas.Inserta( pArmaGestionada ) == false )
				{
					bError = true;
				}
			}
			else
			{
				bError = true;
			}
		}
		else
		{
			bError =  true;
		}


		if( bError == true && pArmaGestionada != null )
		{
				pArmaGestionada.End();
				pArmaGestionada = null;
		}

		return( pArmaGestionada );
}
		


CArmaGestionada ArmaGestionada(CBicho pBicho)
{
		CArmaGestionada	pArmaResult = null;
		
		m_CArmaGestionada_Iter.Set(m_LLArmasGestionadas, true);
		
		while( m_CArmaGestionada_Iter.IsAtEnd == false &&
		       pArmaResult == null )
		{
			 CArmaGestionada   pArmaGestionada = (CArmaGestionada)m_CArmaGestionada_Iter;

			 if( pBicho == pArmaGestionada.GetBichoArma() ) pArmaResult = pArmaGestionada;
		
			 m_CArmaGestionada_Iter++;
		}
		
		m_CArmaGestionada_Iter.End();
		
		return( pArmaResult );
}
		


bool EsArma(CBicho pBicho)
{
	TipoBicho uTipo = pBicho.GetTipoBicho();

	return(uTipo == TipoBicho.TPB_PISTOLA ||
				 uTipo == TipoBicho.TPB_RIFLE ||
				 uTipo == TipoBicho.TPB_BAZOOKA ||
				 uTipo == TipoBicho.TPB_RIFLEFRANCO ||
				 uTipo == TipoBicho.TPB_METRALLETA ||
				 uTipo == TipoBicho.TPB_ARPON ||
				 uTipo == TipoBicho.TPB_GRANADA_GRANADERO
				);
}

// busca los handlers de un arma gestionada, devolviéndolos en una variable del tipo
// TArmaGesHandler
// IMPORTANTE: en caso de que vengan valores nulos, entonces será un arma por
// defecto
//
TArmaGesHandler GetArmaHandler(CArmaGestionada  pArmaGestionada)
{
  TArmaGesHandler   pArmaHandler = new TArmaGesHandler();


  pArmaHandler.pBichoArma = null;
  pArmaHandler.pBichoPortador = null;
  
  if( pArmaGestionada != null )
  {
     pArmaHandler.pBichoArma     = pArmaGestionada.GetBichoArma();
     pArmaHandler.pBichoPortador = pArmaGestionada.GetBichoPortador();
  }

  return( pArmaHandler );
}



// busca un arma en un CArmaGestionada por los handlers del arma
// IMPORTANTE: si el arma es NULLO, entonces estamos hablando del arma por defecto, y devolvemos el arma por defecto...
CArmaGestionada GetArmaPorHandler(TArmaGesHandler hArma )
{
   CArmaGestionada pResultado = null;

   // A null weapon Bicho in the handler always resolves to the default weapon, whether or not that
   // one is valid.
   if(  CheckSiArmaHandlerEsArmaPorDefecto(hArma)==false )
   {
     m_CArmaGestionada_Iter.Set( m_LLArmasGestionadas, true );

     while( m_CArmaGestionada_Iter.IsAtEnd == false &&
           pResultado == null )
     {
        CArmaGestionada   pArmaGestionada = (CArmaGestionada)m_CArmaGestionada_Iter;

        bool    bMismoArma = (pArmaGestionada.GetBichoArma()     == hArma.pBichoArma);
        bool  bMismoPortador = (pArmaGestionada.GetBichoPortador() == hArma.pBichoPortador);

        if( bMismoArma &&
            bMismoPortador )
        {
          pResultado = pArmaGestionada;
        }
            
        m_CArmaGestionada_Iter++;
     }

     m_CArmaGestionada_Iter.End();
   }
   else
   {
      pResultado = m_ArmaPorDefecto;
   }

   return( pResultado );
}
    

// comprueba si el arma a evaluar es un arma "por defecto"
// de forma que al actualizar no nos cargemos la información interna,
// y por defecto se tiene arma siempre
//
bool CheckSiArmaHandlerEsArmaPorDefecto(TArmaGesHandler hArma )
{
   // siempre que el puntero a Bicho del arma sea null, estamos hablando
   // del arma por defecto
   return( hArma.pBichoArma == null );

}

   

// borra las armas gestionadas que no tienen marcas actualizadas...
bool BorraArmasGestionadasMarcadas()
{
		bool         bRes = false;

		m_CArmaGestionada_Iter.Set(m_LLArmasGestionadas, true);

		while( m_CArmaGestionada_Iter.IsAtEnd == false )
		{
			 CArmaGestionada   pArmaGestionada = (CArmaGestionada)m_CArmaGestionada_Iter;
			
			 if( ! CheckMarcado( pArmaGestionada.GetMarca() ) )
			 {
			     pArmaGestionada.End();
					pArmaGestionada = null;
					
					// BorraAct is followed by the iterator increment below. That pairing assumes
					// BorraAct leaves the iterator where the increment skips nothing.
					m_CArmaGestionada_Iter.BorraAct();
					
					bRes = true;
			 }
			 
			 m_CArmaGestionada_Iter++;
		}
		
		m_CArmaGestionada_Iter.End();
		
		return( bRes );
}
		


void FreeArmasGestionadas()
{

	m_CArmaGestionada_Iter.Set(m_LLArmasGestionadas, true);
	
	while( m_CArmaGestionada_Iter.IsAtEnd == false )
	{
       ((CArmaGestionada)m_CArmaGestionada_Iter).End();
       // There is no increment here, so the loop only ends if BorraAct moves the iterator forward
       // or empties the list.
       m_CArmaGestionada_Iter.BorraAct();
	}
	
	m_CArmaGestionada_Iter.End();

	m_LLArmasGestionadas.End();
}


///////////////////////////
//
// cargadores
//
///////////////////////////

bool InitCargadoresGestionados()
{
	return( m_LLCargadoresGestionados.Init() != 0 );
}



// pasa el contenedor, busca los nuevos cargadores gestionados, los que ya no están los borra ...
// ... y devuelve si hay o no modificaciones en la lista
bool ActualizaCargadoresContenidos( CContenedor pContenedor, ref bool pbHayModificaciones )
{
	bool bError = false;

	pbHayModificaciones = false;

	// Starting a second mark here means the magazine pass never compares against marks left by the
	// weapon pass. Each list is refreshed against its own pass.
	NewMarcado();
	
	if ( pContenedor != null )
	{
		CLinkedListPtr<TInfoBichoContenido>     LL = pContenedor.GetListaBichosContenidos();
		
		m_TInfoBichoContenido_Iter.Set(LL, true);
		
		while( m_TInfoBichoContenido_Iter.IsAtEnd==false && bError==false)
		{
			CBicho	pBicho = ((TInfoBichoContenido)m_TInfoBichoContenido_Iter).pBicho;
			
			if( EsCargador(pBicho)==true )
			{
				// Magazines with zero rounds are never marked. An empty magazine that was managed
				// before is therefore removed in this same pass.
				bool  bConBalas = (GetBalas(pBicho)!=0);
				
				if( bConBalas )			
				{
					CCargadorGestionado	pCargadorGestionado = CargadorGestionado(pBicho);
				
					if( pCargadorGestionado == null )
					{
						// hay un cargador nuevo, 
						pbHayModificaciones = true;
				
						CCargadorGestionado   pNewCargadorGestionado = ApuntaCargadorGestionado( pBicho );

						if( pNewCargadorGestionado != null )
						{
							// apuntado correctamente, actualizamos su marca...
							pNewCargadorGestionado.SetMarca( GetMarcaActual() );
						}
						else
						{
							// UPSSSS!!!
							bError = true;
						}
					}
					else
					{
						// existía un CargadorGestionado gestionado para este objeto...actualizamos la marca
						// y sanseacabou
						pCargadorGestionado.SetMarca( GetMarcaActual() );
					}
				}
			
			}
		
			m_TInfoBichoContenido_Iter++;
		}
		
		m_TInfoBichoContenido_Iter.End();
	}
	
	// With a null container every managed magazine is dropped here, for the same reason as with
	// the weapons.
	pbHayModificaciones = pbHayModificaciones | BorraCargadoresGestionadosMarcados();

	return(bError);
}


  

CCargadorGestionado ApuntaCargadorGestionado(CBicho pBicho)
{
		bool                   bError = false;
		CCargadorGestionado   pCargadorGestionado = new CCargadorGestionado();

		if( pCargadorGestionado != null)
		{
			if( pCargadorGestionado.Init( pBicho, m_pBicho ) == 0 )
			{
				if( m_LLCargadoresGestionados.Inserta( pCargadorGestionado ) == false )
				{
					bError = true;
				}
			}
			else
			{
				bError = true;
			}
		}
		else
		{
			bError =  true;
		}


		if( bError == true && pCargadorGestionado != null )
		{
				pCargadorGestionado.End();
				pCargadorGestionado = null;
		}

		return( pCargadorGestionado );
}
		


CCargadorGestionado CargadorGestionado(CBicho pBicho)
{
		CCargadorGestionado	pCargadorResult = null;
		
		m_CCargadorGestionado_Iter.Set(m_LLCargadoresGestionados, true);
		
		bool bSeguir = true;
		while( m_CCargadorGestionado_Iter.IsAtEnd == false && bSeguir )
		{
			 CCargadorGestionado   pCargadorGestionado = (CCargadorGestionado)m_CCargadorGestionado_Iter;

			 if( pBicho == pCargadorGestionado.GetBichoCargador() )
			 {
				  pCargadorResult = pCargadorGestionado;
				  bSeguir = false;
			 }
		
			 m_CCargadorGestionado_Iter++;
		}
		
		m_CCargadorGestionado_Iter.End();
		
		return( pCargadorResult );
}
		


bool EsCargador(CBicho pBicho)
{
	return( pBicho.GetTipoBicho() == TipoBicho.TPB_CARGADOR );
}



int  GetBalas(CBicho pBichoCargador)
{
	// This assumes every magazine Bicho carries TInfoCargador as its special info. Any other type
	// fails the cast.
	int    iBalas = (int)((TInfoCargador)pBichoCargador.GetInfoEspecial()).uNumBalas;

	return(iBalas);
}


TCargadorGesHandler GetCargadorHandler(CCargadorGestionado  pCargadorGestionado)
{
  TCargadorGesHandler   pCargadorHandler = new TCargadorGesHandler();


  pCargadorHandler.pBichoCargador = null;
  pCargadorHandler.pBichoPortador = null;
  
  if( pCargadorGestionado != null )
  {
     pCargadorHandler.pBichoCargador = pCargadorGestionado.GetBichoCargador();
     pCargadorHandler.pBichoPortador = pCargadorGestionado.GetBichoPortador();
  }

  return( pCargadorHandler );
}



CCargadorGestionado GetCargadorPorHandler(TCargadorGesHandler hCargador )
{

   CCargadorGestionado pResultado = null;

   m_CCargadorGestionado_Iter.Set( m_LLCargadoresGestionados, true );
        
   bool bSeguir = true;
   while( m_CCargadorGestionado_Iter.IsAtEnd == false 
          && pResultado == null
          && bSeguir )
   {
        CCargadorGestionado   pCargadorGestionado = (CCargadorGestionado)m_CCargadorGestionado_Iter;

        bool    bMismoCargador= ( pCargadorGestionado.GetBichoCargador()  == hCargador.pBichoCargador );
        bool  bMismoPortador = ( pCargadorGestionado.GetBichoPortador() == hCargador.pBichoPortador );

        if( bMismoCargador &&
            bMismoPortador )
        {
          pResultado = pCargadorGestionado;
          bSeguir = false;
        }
            
        m_CCargadorGestionado_Iter++;
   }

   m_CCargadorGestionado_Iter.End();

   return( pResultado );
}
    

// borra los CargadorGestionados que no tienen marcas actualizadas...
bool BorraCargadoresGestionadosMarcados()
{
		bool         bRes = false;

		m_CCargadorGestionado_Iter.Set(m_LLCargadoresGestionados, true);

		while( m_CCargadorGestionado_Iter.IsAtEnd == false )
		{
			 CCargadorGestionado   pCargadorGestionado = (CCargadorGestionado)m_CCargadorGestionado_Iter;
			
			 if( ! CheckMarcado( pCargadorGestionado.GetMarca() ) )
			 {
					pCargadorGestionado.End();
					pCargadorGestionado = null;
					
					m_CCargadorGestionado_Iter.BorraAct();
					
					bRes = true;
			 }
			 
			 m_CCargadorGestionado_Iter++;
		}
		
		m_CCargadorGestionado_Iter.End();
		
		return( bRes );
}
		


void FreeCargadoresGestionados()
{

	m_CCargadorGestionado_Iter.Set(m_LLCargadoresGestionados, true);
	
	while( m_CCargadorGestionado_Iter.IsAtEnd == false )
	{
      ((CCargadorGestionado)m_CCargadorGestionado_Iter).End();
      // As with the weapons, the loop only ends if BorraAct moves the iterator forward.
      m_CCargadorGestionado_Iter.BorraAct();
	}
	
	m_CCargadorGestionado_Iter.End();

	m_LLCargadoresGestionados.End();
}

	 
/////////////////////
//
// Marcado
//
/////////////////////

// al entrar en una actualización, hay que apuntar que estamos marcando de nuevo....
void NewMarcado()
{
		m_uMarca++;
}

// cuando hacermos una serie de actualizaciones, podemos pasar a cada una de las funciones
// pasandoles esta marca, de forma que hacer todos los arboles lógicos en una sola
//funcion...
uint GetMarcaActual()
{
		return(m_uMarca);
}

/// <summary>
/// A managed item counts as seen in this pass only when its mark equals the current counter. Every
/// pass bumps the counter, so anything not re-marked in that pass fails the test and is removed.
/// </summary>
bool CheckMarcado(uint bMarcaATestear)
{
		return( m_uMarca == bMarcaATestear );
}






}
