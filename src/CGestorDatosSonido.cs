/*
 * Maps four-character sound ids, held as Fli numbers, to the wave file names listed in
 * SONIDOS.LIS, and hands out loaded waves for them. Init parses that file from the static path
 * into 16 hash buckets of nodes and then preloads a fixed set of ids. GetSonido hashes an Fli to
 * its bucket, loads the node's waves on first use and picks one at random. The lookup, load and
 * clear methods share two iterator fields, so each method must end its iterator before another one
 * sets it.
 */
using System;

public class CGestorDatosSonido
{
	/// <summary>
	/// This value gives 2^4 = 16 buckets, and it is also the number of id characters that
	/// parse_data reads and fli_is_valid checks.
	/// </summary>
	public const uint TAM_BITS_TABLA_HASH = 4;
	public const uint TAM_TABLA_HASH = 16;
	/// <summary>
	/// This must stay equal to TAM_TABLA_HASH - 1, so that a masked sum is always a bucket index
	/// from 0 to 15.
	/// </summary>
	public const uint MASC_CALC_HASH = 15;
	public const String NOMBRE_FICHERO_LISTA_SONIDOS = "SONIDOS.LIS";
	public const char CAR_INICIO_LINEA = '*';

    static readonly string[] s_preloadList = {"EXB1", "LMAR", "LMPD", "TORR", "TKAR", "TKPD", "MAR1", "MAR0", "CIGA", "MEC4", "ABPT", "GAV1", "GAV2", "GAV3", "PAJ1", "TKMO", "LMMO", "GRI1", "GRI2"};
    static bool s_hasPreloaded = false;
    
    /// <summary>
    /// Holds one list-file entry: an Fli, its file names without extension, and one wave per name
    /// once they are loaded. iNumSonidos stays 0 until the load, which is how callers tell that a
    /// node is not loaded yet.
    /// </summary>
    private class TNodo
    {
        public uint				Fli;
		public int				iNumSonidos;
		public CWaveSound[]		apWaves;
		public CLinkedListPtr<String>	FileNames;
		public int				iLastWaveUsed;
		
		public TNodo()
		{
			Fli = 0;
			iNumSonidos = 0;
			apWaves = null;
			FileNames = null;
			iLastWaveUsed = -1;

		}

        /// <summary>
        /// Returns null when nothing is loaded and the only wave when there is one. Otherwise it
        /// returns a random index that differs from the previous pick: with 3 waves and a last pick
        /// of 2, a draw of 2 wraps to 0.
        /// </summary>
        public CWaveSound GetWave(CRandom _Randomizer)
        {
			CWaveSound			pWave = null;
			
			if( iNumSonidos != 0 ){
				
				if( iNumSonidos == 1 ){
					
					pWave = apWaves[0];
				
				}else{
					
					int			iIdxWave = _Randomizer.GetRandSigned( iNumSonidos - 1, 0 );

					if( iIdxWave == iLastWaveUsed ){
						
						iIdxWave = (iIdxWave < iNumSonidos -1) ? iIdxWave + 1 : 0;
					}
					
					pWave = apWaves[iIdxWave];

					iLastWaveUsed = iIdxWave;

				}
				
			}
			
			return pWave;
        }
		
	}

		
	// Variables
	private CLinkedListPtrIterator<TNodo>			m_TNodo_Iter = new CLinkedListPtrIterator<TNodo>();
	/// <summary>
	/// VaciaLista nests this string cursor inside m_TNodo_Iter, which works because they are
	/// separate objects. A method must not call another method that sets the same cursor before its
	/// own End.
	/// </summary>
	private CLinkedListPtrIterator<String>			m_string_iter = new CLinkedListPtrIterator<String>();
	/// <summary>
	/// Init gives each slot an empty list before parsing, because add_node inserts into the bucket
	/// without a null check.
	/// </summary>
	private CLinkedListPtr<TNodo>[]					m_TablaHash = Arrays.NewArray<CLinkedListPtr<TNodo>>((int)TAM_TABLA_HASH);

	// Atributos
	private uint											m_uCantSonidosCargados;
	private uint											m_uCantSonidosRegistrados;
	private String											m_szPathStatic = "";				// Path donde deben de estar los ficheros estáticos
	private String											m_szPathStream = "";				// Path donde deben de estar los ficheros de stream
	private bool											m_bOk;
	private CRandom											m_Randomizer = new CRandom();

	public CGestorDatosSonido(){
	
		m_bOk = false;
	}



	/// <summary>
	/// Returns 0 if the list file opened and 1 if it did not. Because parse_data returns true on
	/// every path, any opened file counts as success. The preload runs in both cases, and ids that
	/// are not in the table are skipped.
	/// </summary>
	public int Init(String pszPathStatic, String pszPathStream)
	{
		
		End();

		// Inicializamos la tabla hash
		int uEstado = 0;
		
		for( int i = 0; i < TAM_TABLA_HASH; i++ )
			if (uEstado == 0)
			{
				m_TablaHash[i] = new CLinkedListPtr<TNodo>();
				uEstado = (m_TablaHash[i] != null) ? 0 : 1;
			}
			else
				m_TablaHash[i] = null;

		m_uCantSonidosCargados = 0;
		m_uCantSonidosRegistrados = 0;
		SetPathStatic( pszPathStatic );
		SetPathStream( pszPathStream );

		m_Randomizer.Init( "ELEARROBA" );

		// This must follow the path and bucket setup above, because it reads the file under that
		// path and fills those buckets.
		uEstado = LeerFicheroListaSonidos();
		
		if (uEstado == 0)
			m_bOk = true;

        s_hasPreloaded = true;
        // Preload
        foreach (string name in s_preloadList)
        {
            PrecargarSonido(Base.Str2Fli(name));
        }

		return uEstado;
	}

	public static void PreloadCachedSounds(bool bForce)
	{
		if (Globals.g_pGestorDatosSonido != null && (!s_hasPreloaded || bForce))
		{
			// Preload
			s_hasPreloaded = true;
			foreach (string name in s_preloadList)
			{
				Globals.g_pGestorDatosSonido.PrecargarSonido(Base.Str2Fli (name));
			}
		}

	}

	public void End()
	{
		if(IsOk()){

			// Destruimos la lista de sonidos
			for( int i = 0; i < TAM_TABLA_HASH; i++ ){

				if( m_TablaHash[i] != null ){
					
					VaciaLista((uint) i);
						
					m_TablaHash[i] = null;
				}
			}
			
			m_bOk = false;
		}

	}

	//Comprueba que está inicializado
	public bool	IsOk()
	{
		return m_bOk;
	}

	public void PrecargarSonido(uint Fli)
	{
		TNodo			pNodo = GetNodoPorFli(Fli);

		if( (pNodo != null) && (pNodo.iNumSonidos == 0) ){

			PrecargarSonido(pNodo);
		}

	}

	/// <summary>
	/// The path must be non-empty, since its last character is read directly. A missing trailing
	/// backslash is added, so SND becomes SND\ and file names can be appended to it.
	/// </summary>
	public void SetPathStatic(String pszPath)
	{
		m_szPathStatic = pszPath;

		if (m_szPathStatic[m_szPathStatic.Length-1] != '\\')
			m_szPathStatic += "\\";
	}

	public void SetPathStream(String pszPath)
	{
		m_szPathStream = pszPath;

		if (m_szPathStream[m_szPathStream.Length-1] != '\\')
			m_szPathStream += "\\";
	}

	public String GetPathStatic()
	{
		return m_szPathStatic;
	}

	public String GetPathStream()
	{
		return m_szPathStream;
	}

	public String GetNombreFichero(uint Fli)
	{
		uint		uNumLista = CalcNumeroHash(Fli);

		TNodo		pNodo = BuscaSonidoEnLista(Fli, m_TablaHash[uNumLista]);

		return pNodo.FileNames.GetPrimero();
	}



	public int DrawTrazas(CRenderContext pRC, int iYBase)
	{
		return 0;
	}




	/// <summary>
	/// Drops every node's waves and zeroes its count but keeps its file names, so GetSonido loads
	/// the waves again on the next request.
	/// </summary>
	public void LiberarSonidosCargados()
	{
		int		i;
		TNodo		pActDato;

		for( i = 0; i < TAM_TABLA_HASH; i++ ){

			m_TNodo_Iter.Set(m_TablaHash[i], true);

			while( !m_TNodo_Iter.IsAtEnd )
			{
				pActDato = (TNodo) m_TNodo_Iter;

				if( pActDato != null ){

					for( int j = 0; j < pActDato.iNumSonidos; j++ ){

						pActDato.apWaves[j] = null;

					}

					pActDato.iNumSonidos = 0;
					pActDato.apWaves = null;

				}

				m_TNodo_Iter++;

			}
			
			m_TNodo_Iter.End();
		}
		
		m_uCantSonidosCargados = 0;
	}

	/// <summary>
	/// Returns null for an unregistered id. Clips load asynchronously, so a wave loaded by this
	/// call may not have a clip yet.
	/// </summary>
	public CWaveSound GetSonido(uint _uFli)
	{
		CWaveSound	pWaveSound = null;
		TNodo		pNodo = GetNodoPorFli(_uFli);

		if( pNodo != null ){

			// Si no están precargados los sonidos, los precargamos
			if( pNodo.iNumSonidos == 0 ){
				PrecargarSonido(pNodo);
			}

			pWaveSound = pNodo.GetWave(m_Randomizer);

		}

		return pWaveSound;
	}

 //-----------------------------------------------------------------------------

 //-----------------------------------------------------------------------------
 //-----------------------------------------------------------------------------
 //								PRIVATE
 //-----------------------------------------------------------------------------
 //-----------------------------------------------------------------------------

	private uint CalcNumeroHash(uint Fli)
	{
		// Adds the four bytes of Fli and keeps the low 4 bits. For example, bytes 0x41, 0x42, 0x43
		// and 0x44 sum to 266, and 266 & 15 gives bucket 10.
		uint	uLetra1, uLetra2, uLetra3, uLetra4;

		uLetra1 = (Fli & 0xFF);
		uLetra2 = ((Fli >> 8) & 0xFF);
		uLetra3 = ((Fli >> 16) & 0xFF);
		uLetra4 = ((Fli >> 24 ) & 0xFF);

		// Obtiene un numero entre el 0 y el 15.
		return ((uLetra1 + uLetra2 + uLetra3 + uLetra4) & MASC_CALC_HASH);
	}

	private TNodo BuscaSonidoEnLista( uint Fli, CLinkedListPtr<TNodo> pLista)
	{
		TNodo	pItem = null;
		m_TNodo_Iter.Set(pLista, true);
	
		while(!m_TNodo_Iter.IsAtEnd){

			TNodo		pAux = (TNodo) m_TNodo_Iter;

 			if( (pAux != null) && (pAux.Fli == Fli) ){
				pItem = pAux;
				break;
			}

			m_TNodo_Iter++;

		}
			
		m_TNodo_Iter.End();

		return pItem;
	}

	private void VaciaLista(uint nLista)
	{
		if(m_TablaHash[nLista] != null){
			
			m_TNodo_Iter.Set(m_TablaHash[nLista], true);

			while( !m_TNodo_Iter.IsAtEnd ){

				TNodo		pItem = (TNodo) m_TNodo_Iter;

				if( pItem != null ){

					if( pItem.iNumSonidos != 0 ){
						for( int i = 0; i < pItem.iNumSonidos; i++ ){
							pItem.apWaves[i] = null;
						}
						pItem.apWaves = null;
					}
					
					// Vaciamos la lista
					m_string_iter.Set(pItem.FileNames, true);
					
					while( !m_string_iter.IsAtEnd ){
						
						String			pszFileName = ((String) m_string_iter);

						m_string_iter.BorraAct();
					}
						
					m_string_iter.End();
					
					//Destruyo la lista de nombres de fichero
					pItem.FileNames = null;

					pItem = null;
				}

				m_TNodo_Iter.BorraAct();

			}
				
			m_TNodo_Iter.End();

		}

	}

	/// <summary>
	/// The buffer is one byte longer than the file, and that last byte is set to 0. That 0 is the
	/// terminator every scan in parse_data stops at.
	/// </summary>
	private int	LeerFicheroListaSonidos()
	{
		int			iOk = 1;
		
		String		szPath = m_szPathStatic;
		
		szPath += NOMBRE_FICHERO_LISTA_SONIDOS;

		CFichero	pFich = Globals.g_pSistemaFicheros.Open( szPath, CSistemaFicheros.TTipoOpen.READ, true );
		
		if(pFich != null){

			uint	uTam = (uint) pFich.Length();

			byte	[]aBuf = new byte[uTam + 1];

			pFich.Read(aBuf, (int)uTam);

			aBuf[uTam] = 0;
			
			iOk = (parse_data(aBuf) ? 0: 1);

			aBuf = null;

			Globals.g_pSistemaFicheros.Close(pFich);

		}

		return iOk;
	}

	/// <summary>
	/// Allocates one wave per file name and starts loading each from the static path plus the name;
	/// for example, SND\ and abc give SND\abc. Callers check that iNumSonidos is 0 first, because a
	/// second call replaces the array.
	/// </summary>
	private void PrecargarSonido( TNodo				_pNode )
	{
		_pNode.iNumSonidos = (int) _pNode.FileNames.Cuenta();

		_pNode.apWaves = new CWaveSound[_pNode.iNumSonidos];

		int				idx = 0;

		m_string_iter.Set(_pNode.FileNames, true);

		while( !m_string_iter.IsAtEnd ){

			String			szAux = ((String) m_string_iter); 

			String			szFullPath = String.Concat( m_szPathStatic, szAux );

			_pNode.apWaves[idx] = new CWaveSound();

			_pNode.apWaves[idx].Init( szFullPath, _pNode.Fli );

			idx++;

			m_uCantSonidosCargados++;

			m_string_iter++;
		}

		m_string_iter.End();

	}

	private TNodo GetNodoPorFli(uint Fli)
	{
		uint		uNumLista = CalcNumeroHash(Fli);

		return BuscaSonidoEnLista(Fli, m_TablaHash[uNumLista]);
	}


	/// <summary>
	/// Each '*' starts an entry: optional spaces, a 4-character alphanumeric id, then
	/// space-separated file names up to a carriage return or the terminator. For the line *ABCD
	/// a.wav b.wav, the id ABCD gets the names a and b. Bytes outside entries are skipped, and an
	/// entry with an invalid id is dropped.
	/// </summary>
	private bool parse_data(byte[] data)
	{
		bool	bOk = true;
		int		iPuntData = 0;
		String	szFli = "";
		String	szFileName = "";
		bool	bFinBucle = false;

		while(!bFinBucle){

			while( (data[iPuntData] != 0 ) && (data[iPuntData] != '*') ){
				iPuntData++;
			}

			if (data[iPuntData] == '*')		// Inicio de línea 
			{
				iPuntData++;					// Para saltarte el primer char.

				// Salta los espacios que haya separando el primer char.
				while(data[iPuntData] == ' ')	iPuntData++;

				szFli = "";
					
				for (uint i = 0; i < CGestorDatosSonido.TAM_BITS_TABLA_HASH; i++)
				{
					szFli += "" + (char) data[iPuntData++];
				}

					// Salta los espacios que haya separando la palabra que identifica 
					// al o a los ficheros que contenga y la palabra key.
				if( fli_is_valid(szFli) ){

					uint				uFli = Base.Str2Fli(szFli);
					CLinkedListPtr<string>	pListFileNames = new CLinkedListPtr<string>();

					while( data[iPuntData] == ' ' ) iPuntData++;

					while( (data[iPuntData] != 13) && (data[iPuntData] != 0) ){		// !! while no fin de línea
					
						szFileName = "";

						uint		uContfich = 0;
			
						while( (data[iPuntData] != ' ') && (data[iPuntData] != 13) && (data[iPuntData] != 0) ){

							szFileName += "" + (char) data[iPuntData++];
							uContfich++;

						}
				
						remove_extension(ref szFileName);
						
						pListFileNames.InsUltimo( szFileName );
				
						while( data[iPuntData] == ' ' ) iPuntData++;
			
					}

					add_node(uFli, pListFileNames);
					
				}

      }
      else
        bFinBucle = true;
    }

		return bOk;
	}

	/// <summary>
	/// Always inserts a new node and adds its name count to the registered total, so an id that is
	/// repeated in the file gets a second node.
	/// </summary>
	private void add_node( uint _uFli, CLinkedListPtr<string> _pFileNameList)
	{
		uint				uNumLista = CalcNumeroHash(_uFli);

		TNodo				pNodo = BuscaSonidoEnLista(_uFli, m_TablaHash[uNumLista]);

		pNodo = new TNodo();

		if(pNodo != null) {

			pNodo.Fli = _uFli;
			pNodo.FileNames = _pFileNameList;

			m_TablaHash[uNumLista].Inserta(pNodo);

			m_uCantSonidosRegistrados += _pFileNameList.Cuenta();
			
		}


	}

 //-----------------------------------------------------------------------------

	private int isalnum( char aLetter)
	{
		if (aLetter >= 'A' && aLetter <= 'Z') return 1;
		if (aLetter >= 'a' && aLetter <= 'z') return 1;
		if (aLetter >= '0' && aLetter <= '9') return 1;
		return 0;
	}

 //-----------------------------------------------------------------------------
  
	private bool fli_is_valid(String _pszFli)
	{
		bool	bRes = true;

		for (int i = 0; (bRes) && (i < TAM_BITS_TABLA_HASH); i++){
		
			if ( isalnum(_pszFli[i]) == 0 )	bRes = false;
			else					bRes = true;
		}
	
		return bRes;
	}

 //-----------------------------------------------------------------------------
  
	private void remove_extension(ref String	_pszFileName)
	{
		// Cuts at the last dot, so a.b.wav becomes a.b, and a name without a dot stays whole.
		int			pChPunto = _pszFileName.LastIndexOf('.');

    if (pChPunto >= 0)
		{
			_pszFileName = _pszFileName.Substring(0, pChPunto) ;
		}
	}
  //-----------------------------------------------------------------------------
}
