/*
 * Abstract base for files that can be read. Subclasses supply the raw Read, ReadLn, Eof, Seek,
 * Tell and Length, and the typed readers here (ReadInt, ReadFloat, ReadString and the rest) are
 * built on Read using one scratch array. A subclass's own Init must call the protected Init, which
 * sets the ok flag and creates the builder that ReadString needs. End clears the flag only if it
 * was set, so calling it twice does nothing. The write methods do nothing and return 0 unless a
 * subclass overrides them.
 */
using System;
using System.Text;

public abstract class CFichero : IDisposable
{
	public enum TTipoSeek
	{
		CUR,
		SET,
		END
	}

	private bool m_bOk;

	/// <summary>
	/// Scratch buffer shared by every typed read. It only grows, so it can be longer than the size
	/// a caller asked for.
	/// </summary>
	private byte[] m_tempArray;

	private StringBuilder m_stringBuilder;

	public abstract int Read( byte[] pDestino, int iTamano );
	public abstract string ReadLn();
	public abstract bool Eof();
	public abstract int Seek( int ioffset, TTipoSeek TipoSeek );
	public abstract int Tell();
	public abstract int Length();

	public virtual int Write( byte[] pOrigen, int iTamano )
	{
		return ( 0 );
	}

	public virtual int Write( string aString )
	{
		return ( 0 );
	}

	public virtual void WriteLn( string pOrigen )
	{
	}

	public bool IsOk()
	{
		return ( m_bOk );
	}

	protected CFichero()
	{
		m_bOk = false;
	}

	public virtual void Dispose()
	{
		End();
	}

	public virtual void End()
	{
		if( m_bOk ) {
			LiberaVars();

			m_bOk = false;
		}
	}

	/// <summary>
	/// Ends any earlier state first, so calling Init again is allowed. It must run before
	/// ReadString, because the builder is created here.
	/// </summary>
	protected int Init()
	{
		End();

		BorraVars();

		m_bOk = true;
		m_stringBuilder = new StringBuilder();

		return 0;
	}

	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
	}

	public int ReadInt()
	{
		byte[] size = TempArray( sizeof( int ) );

		Read( size, sizeof( int ) );

		// BitConverter decodes in the machine's byte order, so on a little-endian machine the
		// bytes 01 00 00 00 give 1.
		return BitConverter.ToInt32( size, 0 );
	}

	public uint ReadUint()
	{
		byte[] size = TempArray( sizeof( uint ) );

		Read( size, sizeof( uint ) );

		return BitConverter.ToUInt32( size, 0 );
	}

	public float ReadFloat()
	{
		byte[] size = TempArray( sizeof( float ) );

		Read( size, sizeof( float ) );

		return BitConverter.ToSingle( size, 0 );
	}

	public bool ReadBool()
	{
		byte[] size = TempArray( sizeof( byte ) );

		Read( size, sizeof( byte ) );

		return size[0] != 0;
	}

	public ushort ReadUshort()
	{
		byte[] size = TempArray( sizeof( short ) );

		Read( size, sizeof( short ) );

		return BitConverter.ToUInt16( size, 0 );
	}

	/// <summary>
	/// Always consumes length bytes but stops building the string at the first zero byte. For
	/// example, length 8 holding "AB" followed by zeros returns "AB" and still advances the cursor
	/// by 8. Each byte becomes one char directly.
	/// </summary>
	public string ReadString( int length )
	{
		byte[] pszDest = TempArray( length );

		Read( pszDest, length );

		m_stringBuilder.Clear();
		for ( int i = 0; i < length && pszDest[i] != 0; ++i ) {
			m_stringBuilder.Append( (char)pszDest[i] );
		}

		return m_stringBuilder.ToString();
	}

	private byte[] TempArray( int size )
	{
		if ( m_tempArray == null || m_tempArray.Length < size )
			m_tempArray = new byte[size];
		return m_tempArray;
	}
}
