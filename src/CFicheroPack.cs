/*
 * Presents a window of a pack archive as a file. The window starts at m_iOffsetInicio and is
 * m_iTamano bytes long, and m_iOffsetActual is a cursor relative to the window's start. Reads pass
 * the absolute offset, start plus cursor, to CGestorPack.ReadFilePack, while Seek only moves the
 * cursor. Init must be called first to set the window and create the builder that ReadLn uses.
 */
using System.Text;

public class CFicheroPack : CFichero
{
	private StringBuilder m_stringBuilder;
	private CGestorPack m_pGestorPack;
	private int m_iOffsetInicio;
	private int m_iOffsetActual;
	private int m_iTamano;

	public override int Read( byte[] pDestino, int iTamano )
	{
		int iBytesLeidos = 0;

		if( m_pGestorPack != null && m_iOffsetActual <= m_iTamano ) {
			int iLeidos = m_pGestorPack.ReadFilePack( m_iOffsetInicio + m_iOffsetActual, pDestino, iTamano );
			// Miramos a ver si se ha leído más de lo que debíamos y si es así ponemos el contador de lecturas a los bytes que nos quedan por leer
			if( m_iOffsetActual + iLeidos >= m_iTamano )
				iLeidos = m_iTamano - m_iOffsetActual;
			m_iOffsetActual += iLeidos;
			iBytesLeidos = iLeidos;
		}
		return ( iBytesLeidos );
	}

	public override string ReadLn()
	{
		m_stringBuilder.Clear();

		if( m_pGestorPack != null && m_iOffsetActual <= m_iTamano ) {
			byte[] pszCar = new byte[2];
			char Car = '\0';

			while ( true ) {
				// Once the cursor is at the window's end, the read is treated as 0 bytes, so the
				// line ends there rather than reading past the slice.
				int iLeidos = ( m_iOffsetActual < m_iTamano ) ? m_pGestorPack.ReadFilePack( m_iOffsetInicio + m_iOffsetActual, pszCar, 1 ) : 0;
				Car = (char)pszCar[0];
				m_iOffsetActual += iLeidos;
				if( iLeidos != 1 || Car == '\r' || Car == '\n' )
					break;
				m_stringBuilder.Append( Car );
			}

			if( Car == '\r' ) {
				// After a CR, the next byte is peeked; if it is not LF, Seek steps back one so
				// that byte begins the next line.
				int iLeidos = ( m_iOffsetActual < m_iTamano ) ? m_pGestorPack.ReadFilePack( m_iOffsetInicio + m_iOffsetActual, pszCar, 1 ) : 0; Car = (char)pszCar[0]; m_iOffsetActual += iLeidos; if( iLeidos == 1 && Car != '\n' ) { Seek( -1, CFichero.TTipoSeek.CUR ); }
			}
		}
		return ( m_stringBuilder.ToString() );
	}

	public override bool Eof()
	{
		return ( m_iOffsetActual >= m_iTamano );
	}

	public override int Seek( int iOffset, TTipoSeek TipoSeek )
	{
		switch( TipoSeek ) {
		case TTipoSeek.CUR: m_iOffsetActual += iOffset; break;
		case TTipoSeek.END: m_iOffsetActual = m_iTamano + iOffset; break;
		case TTipoSeek.SET: m_iOffsetActual = iOffset; break;
		}
		// The cursor is clamped to the range from 0 to the size, and Seek always returns 0. For
		// example, END with +5 on a size of 100 gives 100, and CUR with -10 at 3 gives 0.
		if( m_iOffsetActual > m_iTamano )
			m_iOffsetActual = m_iTamano;
		if( m_iOffsetActual < 0 )
			m_iOffsetActual = 0;
		return ( 0 );
	}

	public override int Tell()
	{
		return ( m_iOffsetActual );
	}

	public override int Length()
	{
		return ( m_iTamano );
	}

	//---
	public CFicheroPack() {}

	public int Init( CGestorPack pGestorPack, int iOffset, int iTamano, CSistemaFicheros.TTipoOpen Type )
	{
		End();

		BorraVars();

		if( Init() == 0 ) {
			m_iOffsetInicio = iOffset;
			m_iTamano = iTamano;
			m_pGestorPack = pGestorPack;
			m_stringBuilder = new StringBuilder();
		} else {
			End();
		}

		if( !IsOk() )
			return ( 1 );

		return ( 0 );
	}

	public override void End()
	{
		if( IsOk() ) {
			LiberaVars();

			base.End();
		}
	}

	private void Close()
	{
	}

	private void BorraVars()
	{
		m_pGestorPack = null;
		m_iOffsetInicio = 0;
		m_iOffsetActual = 0;
		m_iTamano = 0;
	}

	private void LiberaVars()
	{
		Close();
	}
}
