/// <summary>
/// Keeps the player's information entries (clues, objectives, secondary objectives, zones), each
/// with visible and achieved flags, and updates them from named action sequences and game events,
/// all loaded from a CMsb configuration tree. Init reads four info lists into one array in a fixed
/// order, storing each entry's optional event codes as a TAccionPar record. It then reads the
/// sequences, whose actions refer to entries by name and so need the entries loaded first.
/// RecibeEvento first runs every sequence triggered by the event, then applies each entry's own
/// event actions. Index-based queries check bounds and answer false or unknown for bad indexes, and
/// Serialise writes or restores the counts and arrays in a fixed order.
/// </summary>
public class CIntInfoJug : ISavRWSerialise
{
	// Atributos

	private const string MSBKEY_LISTA_GENERICAS = "INFOS";
	private const string MSBKEY_LISTA_OBJETIVOS = "OBJETIVOS";
	private const string MSBKEY_LISTA_OBJETIVOSSEC = "OBJETIVOS_SEC";
	private const string MSBKEY_LISTA_PISTAS = "PISTAS";
	private const string MSBKEY_LISTA_SECUENCIAS = "SECUENCIAS";

	/// <summary>
	/// Keys read inside each info entry; TIPO is only read for entries from the generic list,
	/// because the other lists already give the type.
	/// </summary>
	private const string MSBKEY_TIPO_INFO = "TIPO";
	private const string MSBKEY_NOMBRE_INFO = "NOMBRE";
	private const string MSBKEY_VISIBLE_INICIALMENTE = "VISINI";
	private const string MSBKEY_EVENTO_INFO = "EVENTO";

	/// <summary>
	/// These share their text with the info keys but are looked up inside a sequence node, so the
	/// repeated values don't clash.
	/// </summary>
	private const string MSBKEY_NOMBRE_SECUENCIA = "NOMBRE";
	private const string MSBKEY_EVENTO_SECUENCIA = "EVENTO";

	private const string MSBKEY_LISTA_ACCIONES = "ACCIONES";
	private const string MSBKEY_TIPO_ACCION = "TIPOACCION";
	private const string MSBKEY_NOMBRE_INFO_ACCION = "NOMBREINFO";

	private const string MSBKEY_EJECUTAR_SECUENCIA_SOLO_UNA_VEZ = "SOLO_UNA_VEZ";

	/// <summary>
	/// Optional per-entry event codes; an absent key leaves the code at 0.
	/// </summary>
	private const string MSBKEY_EV_VISIBLE = "EVVIS";
	private const string MSBKEY_EV_INVISIBLE = "EVINV";
	private const string MSBKEY_EV_CONSEGUIDO = "EVCON";
	private const string MSBKEY_EV_PENDIENTE = "EVPEN";

	/// <summary>
	/// Stored as uFliEv when a sequence has no EVENTO key. RecibeEvento compares uFliEv with the
	/// incoming event, so such a sequence runs from that loop only for an event equal to this
	/// value.
	/// </summary>
	private const uint NINGUN_EVENTO = 0xffffffff;

	/// <summary>
	/// Returned by the name lookups. Every index check in this class tests uIndex &lt; count, so
	/// this value is rejected as long as a count stays below it.
	/// </summary>
	private const uint IND_INVALIDO = 0xffffffff;

	private bool m_bOk;
	/// <summary>
	/// m_paAccionPar is sized to m_uCantInfos, but only its first m_uCantAccionPar records are
	/// filled and scanned.
	/// </summary>
	private uint m_uCantInfos;
	private uint m_uCantAccionPar;
	private uint m_uCantSecuencias;
	private TInfo[] m_paInfos;
	private TSecuencia[] m_paSecuencias;
	private TAccionPar[] m_paAccionPar;

	/// <summary>
	/// Order must match TTipoInfo, because a loop index is cast to the enum in GetTipoInfo and the
	/// enum indexes this array in GetLitTipoInfo.
	/// </summary>
	private static string[] st_pszTiposInfo = new []
	{
		"PISTA",
		"OBJETIVO",
		"OBJETIVO_SEC",
		"ZONA"
	};

	/// <summary>
	/// Order must match TTipoAccion for the same reason: GetTipoAccion casts the matching index,
	/// and GetLitTipoAccion indexes back.
	/// </summary>
	private static string[] st_pszTiposAccion = new []
	{
		"OCULTAR_TODO",
		"CONSEGUIDO",
		"NO_CONSEGUIDO",
		"VISUALIZAR",
		"OCULTAR",
		"VIS_ZONA",
		"OCULTAR_ZONA",
	};


	// Clases y Tipos auxiliares

	public enum TTipoInfo : uint
	{
		TI_PISTA = 0,
		TI_OBJETIVO,
		TI_OBJETIVO_SEC,
		TI_ZONA,

		/// <summary>
		/// CANT_TIPOS_INFO equals the number of real types (4) and bounds the lookup loops.
		/// TI_DESCONOCIDA is what a failed lookup returns.
		/// </summary>
		CANT_TIPOS_INFO,
		TI_DESCONOCIDA = 0xffffffff
	}
	
	private class TInfo : ISavRWSerialise
	{
		public TTipoInfo Tipo;
		public bool bVisible;
		public bool bConseguido;		
		public string szNombre;
		
		public int Serialise( ISavRW _pRW )
		{
			// The same call reads or writes depending on _pRW, and the returned value is stored
			// back, so this field order is the saved format.
			Tipo = (TTipoInfo) _pRW.savType( (uint) Tipo );
			bVisible = _pRW.savType( bVisible );
			bConseguido = _pRW.savType( bConseguido );
			szNombre = _pRW.savStandardSerialise( szNombre );
			return 0;
		}
	};

	public enum TTipoAccion : uint
	{
		TA_OCULTAR_TODO = 0,
		TA_CONSEGUIDO,
		TA_NO_CONSEGUIDO,
		TA_VISUALIZAR,
		TA_OCULTAR,
		TA_VIS_ZONA,
		TA_OCULTAR_ZONA,

		CANT_TIPOS_ACCION,
		TA_DESCONOCIDA = 0xffffffff
	}
	
	private class TAccion : ISavRWSerialise
	{
		public TTipoAccion Tipo;
		public uint uIndInfo;
		/// <summary>
		/// Zone number from the zone registry, cast to uint when passed to Activar or Desactivar.
		/// </summary>
		public int uZona;
		public uint uTipoZona;

		/// <summary>
		/// True for the types that change one entry through uIndInfo; EjecutarSecuencia sends these
		/// to EjecutarAccion.
		/// </summary>
		public bool IsDeManual()
		{
			return	Tipo == TTipoAccion.TA_CONSEGUIDO ||
					Tipo == TTipoAccion.TA_CONSEGUIDO ||
					Tipo == TTipoAccion.TA_NO_CONSEGUIDO ||
					Tipo == TTipoAccion.TA_VISUALIZAR ||
					Tipo == TTipoAccion.TA_OCULTAR;
		}

		/// <summary>
		/// True for the types handled by EjecutarAccionDeZonas, which use uZona and uTipoZona
		/// instead of uIndInfo.
		/// </summary>
		public bool IsDeZona()
		{
			return	Tipo == TTipoAccion.TA_VIS_ZONA ||
					Tipo == TTipoAccion.TA_OCULTAR_ZONA;
		}

		public int Serialise( ISavRW _pRW )
		{
			Tipo = (TTipoAccion) _pRW.savType( (uint) Tipo );
			uIndInfo = _pRW.savType( uIndInfo );
			uZona = _pRW.savType( uZona );
			uTipoZona = _pRW.savType( uTipoZona );
			return 0;
		}
	};
	
	private class TSecuencia : ISavRWSerialise
	{
		public string	szNombre;
		public uint		uCantAcciones;
		/// <summary>
		/// Event code that triggers this sequence in RecibeEvento, or NINGUN_EVENTO.
		/// </summary>
		public uint		uFliEv;
		public bool		bEjecutarSoloUnaVez;
		public bool		bYaEjecutadaAlgunaVez;

		public TAccion[] paAcciones;
		
		public TSecuencia(  )
		{
			paAcciones = null;
		}
		public int Serialise( ISavRW _pRW )
		{
			szNombre = _pRW.savStandardSerialise( szNombre );
			uCantAcciones = _pRW.savType( uCantAcciones );
			uFliEv = _pRW.savType( uFliEv );
			bEjecutarSoloUnaVez = _pRW.savType( bEjecutarSoloUnaVez );
			bYaEjecutadaAlgunaVez = _pRW.savType( bYaEjecutadaAlgunaVez );
			// paAcciones is saved after uCantAcciones, which keeps the count that loops over it.
			paAcciones = _pRW.savSerialiseArray( paAcciones );
			return 0;
		}
	};

	/// <summary>
	/// One record per entry that has at least one event code; RecibeEvento maps EVCON, EVVIS, EVINV
	/// and EVPEN to achieved, shown, hidden and not-achieved.
	/// </summary>
	private class TAccionPar : ISavRWSerialise
	{
		public uint		uIndInfo;
		public uint		uEvVis;
		public uint		uEvInv;
		public uint		uEvCon;		
		public uint		uEvPen;		

		public TAccionPar(  )
		{
			uEvVis = 0;		// Si esta no se pone, en serialisar los logs no recoge el campo y no se incializa.
			uEvInv = 0;		// Problemas encontrados tras hacer el refactoring erroneo de la serialisacion de 
			uEvCon = 0;		// los logs (entre 2020_10_28 y 2020_11_4), antes del faulty testing en la version 1.02
			uEvPen = 0;
		}
		public int Serialise( ISavRW _pRW )
		{
			uIndInfo = _pRW.savType( uIndInfo );
			uEvVis = _pRW.savType( uEvVis );
			uEvInv = _pRW.savType( uEvInv );
			uEvCon = _pRW.savType( uEvCon );
			uEvPen = _pRW.savType( uEvPen );
			return 0;
		}
	};


	// Metodos
	
	public CIntInfoJug( )
	{
		// Stays false until Init succeeds or Serialise restores a saved true.
		m_bOk = false;
	}

	
	public void Dispose()
	{
		End();
	}
	
	public bool IsOk()
	{
		return m_bOk;
	}
	
	/// <summary>
	/// Returns the first nonzero error code. A null pMsb gives empty tables and a successful
	/// result.
	/// </summary>
	public int Init( CMsb pMsb )
	{
		End();
		
		int iIdErr = 0;
		BorraVars();
		
		if( pMsb != null )
		{
			if( iIdErr == 0 )
			{
				// Entries must load before sequences, because Init_Secuencia turns entry names
				// into indexes with BuscarInfo_Ind.
				iIdErr = Init_ListasInfos(	pMsb.FindKey( MSBKEY_LISTA_GENERICAS ),
											pMsb.FindKey( MSBKEY_LISTA_OBJETIVOS ),
											pMsb.FindKey( MSBKEY_LISTA_OBJETIVOSSEC ),
											pMsb.FindKey( MSBKEY_LISTA_PISTAS ) );
			}
			
			if( iIdErr == 0 )
			{
				iIdErr = Init_ListaSecuencias(	pMsb.FindKey( MSBKEY_LISTA_SECUENCIAS ) );
			}
		}
		
		m_bOk = ( iIdErr == 0 );
		return iIdErr;
	}
	
	public void End( )
	{
		if( IsOk() )
		{
			m_bOk = false;

			LiberaVars();
		}
	}

	/// <summary>
	/// Sequences run before the per-entry events, so the per-entry events win on the same event.
	/// Example: if a sequence hides entry 3 and entry 3's EVVIS code is the same event, entry 3
	/// ends visible.
	/// </summary>
	public void RecibeEvento( uint Ev )
	{
		uint u;

		// Ejecutar secuencia si coincide el evento
		for( u = 0; u < m_uCantSecuencias; u++ )
		{
			// Every sequence with a matching event runs, not only the first one.
			if( m_paSecuencias[u].uFliEv == Ev )
			{
				EjecutarSecuencia( u );
			}
		}

		// Actualizar el estado segun vengan eventos
		uint EvActual = Ev;
		for( u = 0; u < m_uCantAccionPar; u++ )
		{
			TAccionPar pAccionPar = m_paAccionPar[u];
			
			// Inside one record the checks run in the order achieved, shown, hidden, not achieved.
			// If EVCON and EVPEN hold the same code, the entry ends not achieved.
			if( pAccionPar.uEvCon == EvActual )
			{
				EjecutarAccion( CIntInfoJug.TTipoAccion.TA_CONSEGUIDO, pAccionPar.uIndInfo );
			}
			
			if( pAccionPar.uEvVis == EvActual )
			{
				EjecutarAccion( CIntInfoJug.TTipoAccion.TA_VISUALIZAR, pAccionPar.uIndInfo );
			}

			if( pAccionPar.uEvInv == EvActual )
			{
				EjecutarAccion( CIntInfoJug.TTipoAccion.TA_OCULTAR, pAccionPar.uIndInfo );
			}

			if( pAccionPar.uEvPen == EvActual )
			{
				EjecutarAccion( CIntInfoJug.TTipoAccion.TA_NO_CONSEGUIDO, pAccionPar.uIndInfo );
			}
		}
	}
	
	/// <summary>
	/// A name that matches no entry does nothing.
	/// </summary>
	public void EjecutarAccion( TTipoAccion Tipo, string pszNombreInfo )
	{
		TInfo pInfo = BuscarInfo_Punt( pszNombreInfo );
		
		if( pInfo != null )
		{
			EjecutarAccion( Tipo, pInfo );
		}
	}
	
	/// <summary>
	/// An out-of-range index does nothing, including IND_INVALIDO stored for an action whose entry
	/// name was not found at load.
	/// </summary>
	public void EjecutarAccion( TTipoAccion Tipo, uint uIndInfo )
	{
		if( uIndInfo < m_uCantInfos )
		{
			EjecutarAccion( Tipo, m_paInfos[uIndInfo] );
		}
	}
	
	/// <summary>
	/// Actions run in list order. OCULTAR_TODO clears only the visible flags, so a later VISUALIZAR
	/// in the same sequence can show an entry again.
	/// </summary>
	public void EjecutarSecuencia( uint uSec )
	{
		if( uSec < m_uCantSecuencias )
		{
			var pSec = m_paSecuencias[uSec];
			
			// A repeatable sequence always runs; a run-once sequence runs only while it has not
			// run yet.
			if( ! pSec.bEjecutarSoloUnaVez || ! pSec.bYaEjecutadaAlgunaVez )
			{
				uint u;
				
				for( u = 0; u < pSec.uCantAcciones; u++ )
				{
					if( pSec.paAcciones[u].IsDeManual() )
					{
						EjecutarAccion( pSec.paAcciones[u].Tipo, pSec.paAcciones[u].uIndInfo );
					}
					
					if( pSec.paAcciones[u].IsDeZona() )
					{
						EjecutarAccionDeZonas( pSec.paAcciones[u] );
					}

					if( pSec.paAcciones[u].Tipo == TTipoAccion.TA_OCULTAR_TODO )
					{
						for( uint uInfo = 0; uInfo < m_uCantInfos; uInfo++ )
						{
							m_paInfos[uInfo].bVisible = false;
						}
					}
				}
			}
			
			// Set on every call with a valid index, even when the actions were skipped or the
			// sequence is repeatable.
			pSec.bYaEjecutadaAlgunaVez = true;
		}
	}
	
	public void EjecutarSecuencia( string pszNombre )
	{
		uint u = GetSecuencia( pszNombre );		
		
		if( u != IND_INVALIDO )
		{
			EjecutarSecuencia( u );
		}
	}
	
	/// <summary>
	/// Case-insensitive; returns the first match, so a later sequence with a duplicate name can't
	/// be reached by name.
	/// </summary>
	public uint GetSecuencia( string pszNombre )
	{
		uint u;
		uint uInd = IND_INVALIDO;
		
		for( u = 0; u < m_uCantSecuencias && uInd == IND_INVALIDO; u++ )
		{
			if( Base.EqualStringNoCase( m_paSecuencias[u].szNombre, pszNombre ) )
			{
				uInd = u;
			}
		}
		
		return uInd;
	}

	public uint GetIndInfo( string pszNombre )
	{
		return BuscarInfo_Ind( pszNombre );
	}
	
	public bool IsInfoConseguida( uint uInd )
	{
		return uInd < m_uCantInfos && m_paInfos[uInd].bConseguido;
	}

	public void SetInfoConseguida( uint uInd )
	{
		if( uInd < m_uCantInfos )
		{
			m_paInfos[uInd].bConseguido = true;
		}
	}

	public bool IsInfoVisible( uint uInd )
	{
		return uInd < m_uCantInfos && m_paInfos[uInd].bVisible;
	}

	public TTipoInfo GetTipoInfo( uint uInd )
	{
		if( uInd < m_uCantInfos )
			return m_paInfos[uInd].Tipo;
		
		return TTipoInfo.TI_DESCONOCIDA;
	}

	/// <summary>
	/// Case-insensitive. An unmatched name gives TA_DESCONOCIDA, which is neither manual, zone nor
	/// OCULTAR_TODO, so that action does nothing when its sequence runs.
	/// </summary>
	public TTipoAccion GetTipoAccion( string pszNombreTipo )
	{
		TTipoAccion Res = TTipoAccion.TA_DESCONOCIDA;
		
		uint u;
		for( u = 0; u < (uint)TTipoAccion.CANT_TIPOS_ACCION && Res == TTipoAccion.TA_DESCONOCIDA; u++ )
		{
			if( Base.EqualStringNoCase( pszNombreTipo, st_pszTiposAccion[u] ) )
			{
				Res = (TTipoAccion)u;
			}
		}
		
		return Res;
	}

	public void SetInfoVisible( uint uInd, bool bHacerVisible = true )
	{
		if( uInd < m_uCantInfos )
		{
			m_paInfos[uInd].bVisible = bHacerVisible;
		}
	}
	
	public uint GetCantidadInfos()
	{
		return m_uCantInfos;
	}

	/// <summary>
	/// Counts entries of type TI_OBJETIVO_SEC, whether they came from their own list or from the
	/// generic list with TIPO set.
	/// </summary>
	public uint GetNumObjetivosSecundarios()
	{
		uint uNum = 0;
		
		for( uint u = 0; u < m_uCantInfos; u++ )
		{
			if( m_paInfos[u].Tipo == TTipoInfo.TI_OBJETIVO_SEC )
			{
				++uNum;
			}
		}
		return uNum;
	}

	public uint GetNumObjetivosSecundariosConseguidos()
	{
		uint uNum = 0;

		for( uint u = 0; u < m_uCantInfos; u++ )
		{
			if( m_paInfos[u].Tipo == TTipoInfo.TI_OBJETIVO_SEC && m_paInfos[u].bConseguido )
			{
				++uNum;
			}
		}
		return uNum;
	}
	
	/// <summary>
	/// Counts are handled before the arrays, and this order is the saved format.
	/// </summary>
	public int Serialise( ISavRW _pRW )
	{
		m_bOk = _pRW.savType( m_bOk );
		m_uCantInfos = _pRW.savType( m_uCantInfos );
		m_uCantAccionPar = _pRW.savType( m_uCantAccionPar );
		m_uCantSecuencias = _pRW.savType( m_uCantSecuencias );
		m_paInfos = _pRW.savSerialiseArray( m_paInfos );
		m_paSecuencias = _pRW.savSerialiseArray( m_paSecuencias );
		m_paAccionPar = _pRW.savSerialiseArray( m_paAccionPar );
		
		return 0;
	}
	
	/// <summary>
	/// Total size is the sum of the four lists. Indexes are assigned in the order generic,
	/// objectives, secondary, clues; with 2 generic and 3 objectives, the objectives take indexes 2
	/// to 4. iIdErr holds the result of the last entry read in a list, and a nonzero value skips
	/// the later lists.
	/// </summary>
	private int Init_ListasInfos( CMsb pMsbGen, CMsb pMsbObj, CMsb pMsbObjSec, CMsb pMsbPistas )
	{
		int iIdErr = 0;

		m_uCantInfos = 0;
		if( pMsbGen != null )
			m_uCantInfos += (uint) pMsbGen.GetNumIndexed();
		if( pMsbObj != null )
			m_uCantInfos += (uint) pMsbObj.GetNumIndexed();
		if( pMsbObjSec != null )
			m_uCantInfos += (uint) pMsbObjSec.GetNumIndexed();
		if( pMsbPistas != null )
			m_uCantInfos += (uint) pMsbPistas.GetNumIndexed();
	
		if( m_uCantInfos > 0 )
		{
			// Allocated only for a positive total. With zero entries the arrays stay null and
			// every loop bound is 0.
			m_paInfos = Arrays.NewArray<TInfo>( m_uCantInfos );
			// At most one TAccionPar per entry, so sizing it to the entry count is enough.
			m_paAccionPar = Arrays.NewArray<TAccionPar>( m_uCantInfos );
		}
		
		m_uCantAccionPar = 0;
		
		uint uIndInfo = 0;
		if( pMsbGen != null && iIdErr == 0 )
		{
			for( int i = 0; i < pMsbGen.GetNumIndexed(); i++ )
			{
				iIdErr = Init_Info( pMsbGen.GetByIndex(i), uIndInfo, TTipoInfo.TI_DESCONOCIDA );
				
				++uIndInfo;
			}
		}
		
		if( pMsbObj != null && iIdErr == 0 )
		{
			for( int i = 0; i < pMsbObj.GetNumIndexed(); i++ )
			{
				iIdErr = Init_Info( pMsbObj.GetByIndex(i), uIndInfo, TTipoInfo.TI_OBJETIVO );
				
				++uIndInfo;
			}
		}
		
		if( pMsbObjSec != null && iIdErr == 0 )
		{
			for( int i = 0; i < pMsbObjSec.GetNumIndexed(); i++ )
			{
				iIdErr = Init_Info( pMsbObjSec.GetByIndex(i), uIndInfo, TTipoInfo.TI_OBJETIVO_SEC );
				
				++uIndInfo;
			}
		}
		
		if( pMsbPistas != null && iIdErr == 0 )
		{
			for( int i = 0; i < pMsbPistas.GetNumIndexed(); i++ )
			{
				iIdErr = Init_Info( pMsbPistas.GetByIndex(i), uIndInfo, TTipoInfo.TI_PISTA );
				
				++uIndInfo;
			}
		}

		return iIdErr;
	}
	
	/// <summary>
	/// A missing or empty list leaves m_uCantSecuencias at 0. The result is the last sequence's
	/// code.
	/// </summary>
	private int Init_ListaSecuencias( CMsb pMsb )
	{
		int iIdErr = 0;

		if( pMsb != null && pMsb.GetNumIndexed() > 0 )
		{
			m_uCantSecuencias = (uint)pMsb.GetNumIndexed();
			m_paSecuencias = Arrays.NewArray<TSecuencia>( m_uCantSecuencias );
			
			for( uint u = 0; u < m_uCantSecuencias; u++ )
			{
				iIdErr = Init_Secuencia( pMsb.GetByIndex((int) u), u );
			}
		}
		
		return iIdErr;
	}
	
	/// <summary>
	/// Tipo comes from the list the entry belongs to; TI_DESCONOCIDA means the generic list, where
	/// the type is read from TIPO. An unrecognised TIPO string leaves the entry TI_DESCONOCIDA.
	/// </summary>
	private int Init_Info( CMsb pMsb, uint Ind, TTipoInfo Tipo )
	{
		int iIdErr = 0;
		
		TInfo pInfo = m_paInfos[Ind];
		
		pInfo.Tipo = Tipo;
		
		if( iIdErr == 0 && pInfo.Tipo == TTipoInfo.TI_DESCONOCIDA )
		{
			// Recupero el tipo
			string pszTipo = pMsb.FindKeyedStr_OBL( MSBKEY_TIPO_INFO, ref iIdErr );
			pInfo.Tipo = GetTipoInfo( pszTipo );
		}
		
		if( iIdErr == 0 )
		{
			pInfo.szNombre = pMsb.FindKeyedStr_OBL( MSBKEY_NOMBRE_INFO, ref iIdErr );
		}
		
		if( iIdErr == 0 )
		{
			// VISINI is optional and defaults to hidden.
			pInfo.bVisible = pMsb.FindKeyedBool( MSBKEY_VISIBLE_INICIALMENTE, false );
		}
		
		if( iIdErr == 0 )
		{
			uint uEvVis = 0;
			uint uEvInv = 0;
			uint uEvCon = 0;
			uint uEvPen = 0;

			CMsb pMsbKey = pMsb.FindKey( MSBKEY_EV_VISIBLE );
			if( pMsbKey != null )
				uEvVis = Base.Str2Fli(pMsbKey.GetStr());

			pMsbKey = pMsb.FindKey( MSBKEY_EV_INVISIBLE );
			if( pMsbKey != null )
				uEvInv = Base.Str2Fli(pMsbKey.GetStr());

			pMsbKey = pMsb.FindKey( MSBKEY_EV_CONSEGUIDO );
			if( pMsbKey != null )
				uEvCon = Base.Str2Fli(pMsbKey.GetStr());

			pMsbKey = pMsb.FindKey( MSBKEY_EV_PENDIENTE );
			if( pMsbKey != null )
				uEvPen = Base.Str2Fli(pMsbKey.GetStr());
			
			// A record is taken only when some code is nonzero, which keeps m_uCantAccionPar at or
			// below m_uCantInfos.
			if( uEvVis != 0 || uEvInv != 0 || uEvCon != 0 || uEvPen != 0 )
			{
				TAccionPar pAccionPar = m_paAccionPar[m_uCantAccionPar];
				++m_uCantAccionPar;
				
				pAccionPar.uIndInfo = Ind;
				pAccionPar.uEvCon = uEvCon;
				pAccionPar.uEvInv = uEvInv;
				pAccionPar.uEvVis = uEvVis;
				pAccionPar.uEvPen = uEvPen;
			}
		}
		
		// Every loaded entry starts not achieved.
		pInfo.bConseguido = false;
		
		return iIdErr;
	}
	
	/// <summary>
	/// Each action node is positional: child 0 is the action type name, child 1 the entry or zone
	/// name, and for zone actions child 2 the zone type name.
	/// </summary>
	private int Init_Secuencia( CMsb pMsb, uint Ind )
	{
		int iIdErr = 0;
		
		TSecuencia pSec = m_paSecuencias[Ind];
		
		if( iIdErr == 0 )
		{
			pSec.szNombre = pMsb.FindKeyedStr_OBL( MSBKEY_NOMBRE_SECUENCIA, ref iIdErr );
		}
		
		if( iIdErr == 0 )
		{
			pSec.uFliEv = NINGUN_EVENTO;
			// The empty default leaves uFliEv at NINGUN_EVENTO.
			string pszEvento = pMsb.FindKeyedStr( MSBKEY_EVENTO_SECUENCIA, "" );
			
			if( pszEvento.Length > 0 )
			{
				pSec.uFliEv = Base.Str2Fli( pszEvento );
			}
		}

		if( iIdErr == 0 )
		{
			// SOLO_UNA_VEZ defaults to true, so sequences run once unless the key says otherwise.
			pSec.bEjecutarSoloUnaVez = pMsb.FindKeyedBool( MSBKEY_EJECUTAR_SECUENCIA_SOLO_UNA_VEZ, true );
		}

		CMsb pMsbAcciones = pMsb.FindKey( MSBKEY_LISTA_ACCIONES );
		if( iIdErr == 0 )
		{
			pSec.uCantAcciones = (uint) pMsbAcciones.GetNumIndexed();
			pSec.paAcciones = Arrays.NewArray<CIntInfoJug.TAccion>( pSec.uCantAcciones );
			
			for( uint u = 0; u < pSec.uCantAcciones && iIdErr == 0; u++ )
			{
				CIntInfoJug.TAccion Accion = pSec.paAcciones[u];
				CMsb pMsbAccion = pMsbAcciones.GetByIndex((int) u);
				
				if( iIdErr == 0 )
				{
					string szTipoAccion = pMsbAccion.GetByIndex(0).GetStr();
					Accion.Tipo = GetTipoAccion( szTipoAccion );
				}
				
				if( iIdErr == 0 && Accion.IsDeManual() )
				{
					string szInfo = pMsbAccion.GetByIndex(1).GetStr();
					// An unknown name stores IND_INVALIDO, which EjecutarAccion later ignores.
					Accion.uIndInfo = BuscarInfo_Ind( szInfo );
				}
		
				if( iIdErr == 0 && Accion.IsDeZona() )
				{
					string szZona = pMsbAccion.GetByIndex(1).GetStr();
					// Reads the world's zone registry, so the zones must already be loaded when
					// this runs.
					Accion.uZona = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona( szZona, true );
				}

				if( iIdErr == 0 && Accion.IsDeZona() )
				{
					string szTipoZona = pMsbAccion.GetByIndex(2).GetStr();					
					// WARNING: Si no se pone el IDErr aqui para este metodo, atacandolo por ref, aparece un II_ERR_INVALID_CMSB_VALUE sin avisar de que es aqui...
					Accion.uTipoZona = Globals.g_pMundo.GetIntendencia().GetZonasVisParaPlayer().GetTipoPorNombre( szTipoZona, ref iIdErr, "INFOJUG" );
				}
			}
		}

		// Every loaded sequence starts as never run.
		pSec.bYaEjecutadaAlgunaVez = false;

		return iIdErr;
	}
	
	/// <summary>
	/// Drops only the arrays; the counts are reset by BorraVars, which Init calls.
	/// </summary>
	private void LiberaVars()
	{
		m_paInfos = null;
		m_paSecuencias = null;
		m_paAccionPar = null;
	}
	
	private void BorraVars()
	{
		m_paInfos = null;
		m_paSecuencias = null;
		m_paAccionPar = null;
		m_uCantInfos = 0;
		m_uCantSecuencias = 0;
		m_uCantAccionPar = 0;
	}
	
	/// <summary>
	/// String-to-type lookup used by Init_Info; the public GetTipoInfo(uint) reads an entry's
	/// stored type.
	/// </summary>
	private TTipoInfo GetTipoInfo( string pszNombreTipo )
	{
		TTipoInfo Res = TTipoInfo.TI_DESCONOCIDA;
		
		uint u;
		for( u = 0; u < (uint)TTipoInfo.CANT_TIPOS_INFO && Res == TTipoInfo.TI_DESCONOCIDA; u++ )
		{
			if( Base.EqualStringNoCase( pszNombreTipo, st_pszTiposInfo[u] ) )
			{
				Res = (TTipoInfo)u;
			}
		}
		
		return Res;
	}
	
	/// <summary>
	/// Returns the first case-insensitive match, or null. Used by the name-based EjecutarAccion.
	/// </summary>
	private TInfo BuscarInfo_Punt( string pszNombre )
	{
		TInfo pInfo = null;
		
		uint u;
		for( u = 0; u < m_uCantInfos && pInfo == null; u++ )
		{
			if( Base.EqualStringNoCase( m_paInfos[u].szNombre, pszNombre ) )
			{
				pInfo = m_paInfos[u];
			}
		}
		
		return pInfo;
	}

	/// <summary>
	/// Same matching as BuscarInfo_Punt, but returns the index, or IND_INVALIDO.
	/// </summary>
	private uint BuscarInfo_Ind( string pszNombre )
	{
		uint u;
		
		for( u = 0; u < m_uCantInfos; u++ )
		{
			if( Base.EqualStringNoCase( m_paInfos[u].szNombre, pszNombre ) )
			{
				return u;
			}
		}
		
		return IND_INVALIDO;
	}
	
	/// <summary>
	/// Any value at or above CANT_TIPOS_INFO, TI_DESCONOCIDA included, gets the fixed unknown text.
	/// </summary>
	private string GetLitTipoInfo( TTipoInfo Tipo )
	{
		string pszRes = null;
		
		if( Tipo < TTipoInfo.CANT_TIPOS_INFO )
		{
			pszRes = st_pszTiposInfo[(int)Tipo];
		}
		else
		{
			pszRes = "TIPO INFO DESCONOCIDA";
		}
		
		return pszRes;
	}

	private string GetLitTipoAccion( TTipoAccion Tipo )
	{
		string pszRes = null;
		
		if( Tipo < TTipoAccion.CANT_TIPOS_ACCION )
		{
			pszRes = st_pszTiposAccion[(int)Tipo];
		}
		else
		{
			pszRes = "TIPO ACCION DESCONOCIDA";
		}
		
		return pszRes;
	}
	
	/// <summary>
	/// Only the four manual types change the entry; any other type falls through and does nothing.
	/// </summary>
	private void EjecutarAccion( TTipoAccion Tipo, TInfo pInfo )
	{
		switch( Tipo )
		{
			case CIntInfoJug.TTipoAccion.TA_CONSEGUIDO:
				pInfo.bConseguido = true;
				break;
			
			case CIntInfoJug.TTipoAccion.TA_NO_CONSEGUIDO:
				pInfo.bConseguido = false;
				break;

			case CIntInfoJug.TTipoAccion.TA_VISUALIZAR:
				pInfo.bVisible = true;
				break;

			case CIntInfoJug.TTipoAccion.TA_OCULTAR:
				pInfo.bVisible = false;
				break;
		}
	}

	/// <summary>
	/// Showing a zone passes its stored zone type; hiding needs only the zone number.
	/// </summary>
	private void EjecutarAccionDeZonas( TAccion pAccion )
	{
		switch( pAccion.Tipo )
		{
			case TTipoAccion.TA_VIS_ZONA:
				Globals.g_pMundo.GetIntendencia().GetZonasVisParaPlayer().Activar( (uint) pAccion.uZona, pAccion.uTipoZona );
				break;
			
			case TTipoAccion.TA_OCULTAR_ZONA:
				Globals.g_pMundo.GetIntendencia().GetZonasVisParaPlayer().Desactivar( (uint) pAccion.uZona );
				break;
		}
	}

}
