using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

/// <summary>
/// Text template loaded from a .MAC file: a header of parameter lines ending with a line whose
/// first word starts with "---", then the body. The body uses $name for a value. "$$name ... $$" is
/// kept only when the caller passes name, and "$$!name ... $$" only when it doesn't.
/// </summary>
public class CDefMacroMsb : IDisposable
{
	private bool m_bOk;
	private string m_pacNombreFileMacro;
	private ByteBuffer m_pacTextoMacro = new ByteBuffer();
	private Dictionary<int, string> m_listParameters = new Dictionary<int, string>();
	private StringBuilder m_stringBuilder;

	public CDefMacroMsb()
	{
		m_bOk = false;
	}

	public void Dispose()
	{
		End();
	}

	public int Init( string pszFile )
	{
		int iResult = 0;

		End();
		BorraVars();

		m_stringBuilder = new StringBuilder();

		ByteBuffer bbFichMacro;

		bbFichMacro = CSistemaFicheros.CargaFicheroAscii( "DATA\\MACROS\\" + pszFile + ".MAC", CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE );
		if ( bbFichMacro.GetSize() > 0 )
		{
			// The body starts right after the first "---" in the file, so no earlier header text
			// may contain "---". The rest of that marker line, including its line break, becomes
			// part of the body.
			int pos = bbFichMacro.FindString( "---" );
			if ( pos >= 0 )
			{
				m_pacTextoMacro.Copy( bbFichMacro, pos + 3 );
				// The header is parsed from the start of the whole file, not from the body
				// position.
				if ( CargaParametrosMacro( bbFichMacro ) != 0 )
					iResult = 1;
		   }
			else {
				iResult = 1;
			}
		}
		else {
			iResult = 1;
		}

		if ( iResult == 0 )
		  {
		  m_bOk = true;
		  m_pacNombreFileMacro = pszFile;
		  }
		else
			LiberaVars();

		return iResult;
	}

	public void End()
	{
		if( m_bOk ) {
			LiberaVars();

			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	/// <summary>
	/// Se le pasa una referencia de CInfoParamMacroMsb con los valores asignados a parámetros que se van a expandir en la macro.
	/// Si todo ha ido bien se le devuelve a la referencia CCadenaDinamica pExpand el resultado de expandir dos $$ la macro
	/// </summary>
	/// <param name="pCadenaDinamica"></param>
	/// <param name="pInfoParamMacroMsb"></param>
	/// <returns></returns>
	public int Expand( CCadenaDinamica pCadenaDinamica, CInfoParamMacroMsb pInfoParamMacroMsb )
	{
		int iResult = 0;
		if ( !pCadenaDinamica.IsOk()  )
			pCadenaDinamica.Init();

		if ( CheckInfoParamMacroMsb( pInfoParamMacroMsb ) == 0 ) {
			ByteBufferParser aMacroTextParser = new ByteBufferParser( m_pacTextoMacro );

			// Stops at the first 0 byte or the first failing parameter, leaving the output partly
			// expanded.
			while ( aMacroTextParser.PeekByte( 0 ) != 0 && iResult == 0 ) {
				byte By = aMacroTextParser.PeekByte( 0 );
				char c = ( char )aMacroTextParser.PeekByte( 1 );

				// Miramos si hay parametros opcionales o referenciados
				if ( By == '$' ) {
					if ( c == '$' ) {
						iResult = TesteaSiOpcional( pInfoParamMacroMsb, aMacroTextParser, pCadenaDinamica );
					}
					else {
						iResult = ExpandParametro( pInfoParamMacroMsb, aMacroTextParser, pCadenaDinamica );
					}
				}
				else {
					pCadenaDinamica.InsertaChar( ( char )aMacroTextParser.PeekByte( 0 ) );
					if ( aMacroTextParser.PeekByte( 0 ) != 0 )
						aMacroTextParser.AdvanceCursor();
				}
			}

			// The terminating 0 char is appended even when a parameter failed.
			pCadenaDinamica.InsertaChar( ( char )( 0 ) );
		}
		else {
			iResult = 1;
		}
		return iResult;
	}

	public string GetFileName()
	{
		return m_pacNombreFileMacro;
	}

	/// <summary>
	/// Carga los parámetros que usará la macro desde el propio archivo MAC (puede que pronto haya que statisfacerlos externamente)
	/// </summary>
	/// <param name="aBuffer"></param>
	/// <returns></returns>
	private int CargaParametrosMacro( ByteBuffer aBuffer )
	{
		string pszNombreParametro;
		string pszTipoParámetro;
		string pszValorPorDefecto;
		bool bFinLeido = false;

		ByteBufferParser aParser = new ByteBufferParser( aBuffer );

		do {
			bool bEspacioLeido = false;

			// Saltamos blancos y bolas del * inicial de la parte de las de los parámetros
			SaltaBlancos( aParser );

			// Leemos el parámetro y salamos blancos.
			pszNombreParametro = LeeWord( aParser );
			bEspacioLeido = SaltaBlancos( aParser );

			// Leemos el tipo de parámetro y saltamos los blancos que da igual lo que haya son caracteres válidos para la catena por defecto.
			// En principio solo soportamos cadenas
			pszTipoParámetro = LeeWord( aParser );
			SaltaBlancos( aParser );

			// Leemos toda la cadena por defecto hasta el final de la línea
			pszValorPorDefecto = LeeHastaFinLinea( aParser );

			// Miramos si nos han acabado los parámetros y si no es así creamos uno en la lista de parámetros.
			bFinLeido = ( Base.strncmp( pszNombreParametro, "---", 3 ) == 0 );
			// Blank lines and lines whose first word starts with '#' are skipped. The second word
			// is the key that $name is looked up by, and the rest of the line is its default
			// value.
			if ( !bFinLeido && pszNombreParametro.Length > 0 && pszNombreParametro[0] != '#' ) {
				// Hay veces que la última palabra que se lee contiene el principio de la catena por defecto asociada al parámetro
				// por eso rectificamos metiendo un blanco detrás del parámetro
				if ( bEspacioLeido )
					pszValorPorDefecto += " ";
				InsertaParametroMacro( pszTipoParámetro, pszValorPorDefecto );
			}
		}
		while ( !bFinLeido && aParser.PeekByte( 0 ) != 0 );

		return bFinLeido ? 0 : 1;
	}

	/// <summary>
	/// Inserta un nuevo parámetro en la lista de parámetros de la macro
	/// </summary>
	/// <param name="pszNombreParametro"></param>
	/// <param name="pszValorPorDefecto"></param>
	private void InsertaParametroMacro( string pszNombreParametro, string pszValorPorDefecto )
	{
		// Keyed by hash, so two names with equal hashes are one parameter. Dictionary.Add throws
		// ArgumentException on a repeated key.
		m_listParameters.Add ( Globals.StringHash( pszNombreParametro), pszValorPorDefecto);
	}

	/// <summary>
	/// Busca en la lista de parámetros declarados en la macro, si está el parámetro "pszParam" y devuelve su valor por defecto otherwise devuelve NULL
	/// </summary>
	/// <param name="pszParam"></param>
	/// <returns></returns>
	private string BuscaValorParametro(string pszParam)
	{
		if(!m_listParameters.TryGetValue(Globals.StringHash(pszParam), out string retVal))
			return null;
		return retVal;
	}

	private int CheckInfoParamMacroMsb( CInfoParamMacroMsb pInfoParamMacroMsb )
	{
		return 0;
	}
	/// <summary>
	/// Busca en la lista de parámetros declarados de la macro alguno pasado como opcional y lee a ver si está activado o no.
	/// En caso de estar desactivado retorna la posición de la macro fuera de él y en caso de estar activado deja la posición tal y como estaba.
	/// La sintáxis usada en la macro es: $$! Parámetro text text text $$
	/// </summary>
	/// <param name="pInfoParamMacroMsb"></param>
	/// <param name="aParser"></param>
	/// <param name="pExpand"></param>
	/// <returns></returns>
	private int TesteaSiOpcional( CInfoParamMacroMsb pInfoParamMacroMsb, ByteBufferParser aParser, CCadenaDinamica pExpand )
	{
		int iResult = 0;

		aParser.AdvanceCursor();
		aParser.AdvanceCursor();

		// A "$$" followed by space, CR, LF or end of text is the closing marker of a kept section
		// and is just consumed. Any other character after "$$" opens a section, so a closing "$$"
		// must be followed by one of those.
		if ( aParser.PeekByte( 0 ) != ' ' && aParser.PeekByte( 0 ) != 13 && aParser.PeekByte( 0 ) != 10 && aParser.PeekByte( 0 ) != 0 ) {
			bool bOpcional = ( aParser.PeekByte( 0 ) == '!' );

			if ( bOpcional )
				aParser.AdvanceCursor();

			string pszParametro = LeeWord( aParser );

			// Miramos si el parámetro existe
			bool bExistParametro = m_listParameters.ContainsKey(Globals.StringHash(pszParametro) );
			// An undeclared name is reported and fails the expansion, but the keep-or-skip
			// decision is still made from what the caller passed.
			if ( !bExistParametro ) {
				Debug.LogError( "ERR: TestSiOptional Error within the macro " + m_pacNombreFileMacro + " Reference is made to '" + pszParametro + "' which is not a parameter" );
				iResult = 1;
			}

			CInfoParamMacroMsb.TItemParam pItemParam;
			pItemParam = pInfoParamMacroMsb.BuscaValorParametro( pszParametro );

			// Skipping ends at the first "$$" and consumes it, so sections can't nest.
			if ( ( pItemParam == null && !bOpcional ) || ( pItemParam != null && bOpcional ) ) {
				// No se expande, nos saltamos la macro.
				bool bFinMacro = false;

				while ( aParser.PeekByte( 0 ) != 0 && !bFinMacro ) {
					if ( aParser.PeekByte( 0 ) == '$' && aParser.PeekByte( 1 ) == '$' ) {
						bFinMacro = true;
						aParser.AdvanceCursor();
					}
					aParser.AdvanceCursor();
				}
			}
		}

		return iResult;
	}

	/// <summary>
	/// Expande el código de la macro inyectando los parámetros que haya que expandir por sus valores
	/// </summary>
	/// <param name="pInfoParamMacroMsb"></param>
	/// <param name="aParser"></param>
	/// <param name="pExpand"></param>
	/// <returns></returns>
	private int ExpandParametro( CInfoParamMacroMsb pInfoParamMacroMsb, ByteBufferParser aParser, CCadenaDinamica pExpand )
	{
		int iResult = 0;

		// Nos saltamos el $ 
		aParser.AdvanceCursor();

		// Names end only at space, tab, CR, LF, '*' or end of text, so punctuation right after
		// $name becomes part of the name.
		string pszParametro=LeeWord(aParser);

		// The builder is shared with LeeWord; the name was already copied out by ToString before
		// this Clear.
		m_stringBuilder.Clear();

		// En la macro
		string pszValorParámetro = BuscaValorParametro( pszParametro );

		if (!string.IsNullOrEmpty(pszValorParámetro))
			m_stringBuilder.Append(pszValorParámetro);

		// Null means not declared; a declared empty default is not an error here.
		if (pszValorParámetro == null ) {
			Debug.LogError( "ERR: Expand Parameter Error within the macro " + m_pacNombreFileMacro + " Reference is made to '" + pszParametro + "' which is not a Parameter" );
			iResult = 1;
		}

		// En el InfoParamMacroMsb
		CInfoParamMacroMsb.TItemParam pItemParam;
		pItemParam = pInfoParamMacroMsb.BuscaValorParametro( pszParametro );
		if ( pItemParam != null ) {
			ByteBuffer pBuff;
			pBuff =  pItemParam.pacValor . GetCadena();
			m_stringBuilder.Clear();
			for ( int i = 0; i < pBuff.GetSize(); ++i ) {
				// The passed value ends at its first 0 byte.
				char c = ( char )pBuff.FetchU8( i );
				if ( c == 0 )
					break;
				m_stringBuilder.Append(c);
			}
		}

		if ( !( m_stringBuilder.Length==0 ) )
		    {
		    for( int i = 0; i < m_stringBuilder.Length; ++i ) {
				pExpand.InsertaChar(m_stringBuilder[i]) ;
			}
  		}

		// An empty expansion is an error, whether from an empty default with nothing passed or
		// from an empty passed value.
		if ( m_stringBuilder.Length == 0 ) {
			Console.Write( "ERR: Error the parameter {0} has not been passed to the macro {1} and is necessary\r\n", pszParametro, m_pacNombreFileMacro );
			iResult = 1;
		}

		return iResult;
	}

	private void BorraVars()
	{
		m_pacTextoMacro.Allocate( 0 );
		m_pacNombreFileMacro = "";
	}

	private void LiberaVars()
	{
		m_pacTextoMacro.Allocate( 0 );
		m_pacNombreFileMacro = "";
		m_listParameters . Clear();
	}

	//Parsing Util method
	private static bool SaltaBlancos( ByteBufferParser aParser )
	{
		bool bBlancoLeido=false;

		while ( ( aParser.PeekByte( 0 ) != 0 ) && ( aParser.PeekByte( 0 ) == ' ' || aParser.PeekByte( 0 ) == '*' ) ) {
			if ( aParser.PeekByte( 0 ) == '*' )
				bBlancoLeido=true;
			aParser.AdvanceCursor();
		}
		return bBlancoLeido;
	}

	private string LeeWord( ByteBufferParser aParser )
	{
		m_stringBuilder.Clear();
		while ( ( aParser.PeekByte( 0 ) != 0 )
		                && ( aParser.PeekByte( 0 ) != ' ' )
		                && ( aParser.PeekByte( 0 ) != 13 )
		                && ( aParser.PeekByte( 0 ) != 10 )
		                && ( aParser.PeekByte( 0 ) != '\t' ) 
		                && ( aParser.PeekByte( 0 ) != '*' ) ) {
			char c= ( char )aParser.PeekByte( 0 );
			m_stringBuilder.Append(c);
			aParser.AdvanceCursor();
		}
		
		return m_stringBuilder.ToString();
	}

	private static string LeeHastaFinLinea( ByteBufferParser aParser )
	{
		string pszLinea="";
		while ( aParser.PeekByte( 0 ) != 0 && aParser.PeekByte( 0 ) != 13 && aParser.PeekByte( 0 ) != 10 ) {
			char c = ( char )aParser.PeekByte( 0 );
			pszLinea+= c;
			aParser.AdvanceCursor();
		}
				
		// Consumes up to two line-end bytes, so "\r\n" counts as one break, but "\n\n" also
		// swallows a blank line.
		if ( aParser.PeekByte( 0 ) == 13 || aParser.PeekByte( 0 ) == 10 )
			aParser.AdvanceCursor();
		if ( aParser.PeekByte( 0 ) == 13 || aParser.PeekByte( 0 ) == 10 )
			aParser.AdvanceCursor();
		return pszLinea;
	}
}
