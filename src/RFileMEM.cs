// Almacena 64Kb en un buffer y mantiene la correspondencia con el fichero real,
// para no tener que hacer fseek en el fichero en cada lectura.
public class RFileMEM
{
	/// <summary>
	/// Cache page size; must stay a power of two because the mask and the round-down below rely on
	/// it.
	/// </summary>
	const int FILEMEM_BUFFER = 65536;
	const int FILEMEM_BUFFER_MASK = 65535;

	private int pos;
	private int size;
	private int hw_pos;
	private System.IO.FileStream m_file;
	private byte[] cache;
	public const int SEEK_SET = 0;
	public const int SEEK_CUR = 1;
	public const int SEEK_END = 2;

	public RFileMEM()
	{
		cache = null;
	}

	public RFileMEM(System.IO.FileStream i_file)
	{
		m_file = i_file;
		cache = new byte[FILEMEM_BUFFER];
		// File length is captured once; writes made afterwards do not extend the readable size.
		size = (int)m_file.Length;
	}

	public void Close()
	{
		m_file.Close();
		cache = null;
	}

	/// <summary>
	/// Only moves the logical position; the disk is touched on the next Read or Write.
	/// </summary>
	public int Seek(int offset, int origin)
	{
		switch (origin)
		{
			case SEEK_SET:
				pos = offset;
				break;
			case SEEK_CUR:
				pos += offset;
				break;
			case SEEK_END:
				pos = size + offset;
				break;
		}
		return 0;
	}

	public int Write(byte[] pBuf, int nBytes)
	{
		m_file.Seek(pos, System.IO.SeekOrigin.Begin);
		m_file.Write(pBuf, 0, nBytes);
		pos += nBytes;
		// Drop the cached page so the next Read reloads it from disk.
		hw_pos = 0;
		return nBytes;
	}

	public int Read(byte[] pBuf, int nBytes)
	{
		// Reads are clipped at end of file, e.g. pos 90, size 100, request 20 reads 10.
		if ((pos + nBytes) > size) nBytes = size - pos;
		int bytes_read = 0;

		// - the page with the start is loaded => ok
		// - the page with the start isn't loaded but they are correlatives => causes lots of data to be loaded (we waste disk)
		// - they aren't correlatives => causes a lot of seekings
		// - must be optimized in disk access
		int avail = hw_pos - (pos & ~(FILEMEM_BUFFER - 1));
		// Refills when the page holding pos is not the loaded one; hw_pos is the file offset just
		// past the cached bytes.
		if (avail <= 0 || avail > FILEMEM_BUFFER)
		{
			// Rounds down to the page start, e.g. pos 70000 gives 65536.
			hw_pos = (pos & ~(FILEMEM_BUFFER - 1));
			m_file.Seek(hw_pos, System.IO.SeekOrigin.Begin);
			avail = System.Math.Min(size - hw_pos, FILEMEM_BUFFER);
			m_file.Read(cache, 0, avail);
			hw_pos += avail;
		}

		// this page always absolute bytes
		avail = hw_pos - pos;

		int offsetedpos = (pos & FILEMEM_BUFFER_MASK);
		int offset = 0;
		// Requests crossing a page boundary copy what is cached, then load the following page
		// sequentially.
		while (nBytes > avail)
		{
			System.Buffer.BlockCopy(cache, offsetedpos, pBuf, offset, avail);
			bytes_read += avail;
			offset += avail;
			nBytes -= avail;
			pos += avail;

			avail = System.Math.Min(size - hw_pos, FILEMEM_BUFFER);
			m_file.Read(cache, 0, avail);
			hw_pos += avail;
			offsetedpos = 0;
		}
		if (nBytes > 0)
		{
			System.Buffer.BlockCopy(cache, offsetedpos, pBuf, offset, nBytes);
			pos += nBytes;
			bytes_read += nBytes;
		}
		return bytes_read;
	}

	public int GetPos()
	{
		return pos;
	}

	public bool feof()
	{
		return pos >= size;
	}
}
