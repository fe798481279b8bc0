/// <summary>
/// Adapts a SYSFILE handle to CFichero. Read, Write, Eof, Tell and Length pass straight through to
/// the handle. Init runs the base Init and then opens the path with the mode code for READ or
/// WRITE; if the handle is not open afterwards, base.End clears the ok flag and Init returns 1.
/// ReadLn reads one byte at a time until CR, LF or a failed read. After a CR it reads one more byte
/// and, if that byte is not LF, seeks back one with the code Seek uses for CUR, so CRLF, a lone CR
/// and a lone LF each end exactly one line. End closes the handle before the base End runs.
/// </summary>
public class CFicheroDisco : CFichero
{
	private SYSFILE m_hFile = new SYSFILE();

	public override int Read( byte[] pDestino, int iTamano )
	{
		return ( m_hFile.Read( pDestino, iTamano ) );
	}

	public override int Write( byte[] pOrigen, int iTamano )
	{
		return ( m_hFile.Write( pOrigen, iTamano ) );
	}


	public override int Write( string aString )
	{
		return ( m_hFile.Write( aString ) );
	}

	public override string ReadLn()
	{
		string pszReadStr = "";
		byte[] pszCar = new byte[2];

		while ( true ) {
			if ( m_hFile.Read( pszCar, 1 ) != 1 || pszCar[0] == 13 || pszCar[0] == 10 )
				break;
			pszReadStr += (char)pszCar[0];
		}

		if ( pszCar[0] == 13 ) {
			if ( m_hFile.Read( pszCar, 1 ) == 1 && pszCar[0] != 10 )
				m_hFile.Seek( -1, 4 );
		}

		return ( pszReadStr );
	}

	public override void WriteLn( string pOrigen )
	{
		m_hFile.Write( pOrigen );
		m_hFile.Write( "\r\n" );
	}

	public override bool Eof()
	{
		return ( m_hFile.Eof() );
	}

	public override int Seek( int ioffset, TTipoSeek TipoSeek )
	{
		int nSeekDummy = 0;

		switch ( TipoSeek ) {
		case TTipoSeek.CUR: nSeekDummy = 4; break;
		case TTipoSeek.SET: nSeekDummy = 5; break;
		case TTipoSeek.END: nSeekDummy = 6; break;
		}

		return ( m_hFile.Seek( ioffset, nSeekDummy ) );
	}

	public override int Tell()
	{
		return ( m_hFile.Tell() );
	}

	public override int Length()
	{
		return ( m_hFile.Length() );
	}

	//---
	public CFicheroDisco() {}

	public override void End()
	{
		if( IsOk() ) {
			LiberaVars();

			base.End();
		}
	}

	public int Init( string pszFile, CSistemaFicheros.TTipoOpen Type )
	{
		End();

		BorraVars();

		if( Init() == 0 ) {
			switch( Type ) {
				case CSistemaFicheros.TTipoOpen.READ:
					m_hFile.Open( pszFile, 1 );
					break;
				case CSistemaFicheros.TTipoOpen.WRITE:
					m_hFile.Open( pszFile, 2 );
					break;
			}
			if( !m_hFile.IsOpen() )
				base.End();
		}

		if( !IsOk() )
			return ( 1 );

		return ( 0 );
	}

	private void Close()
	{
		m_hFile.Close();
	}

	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
		Close();
	}
}
