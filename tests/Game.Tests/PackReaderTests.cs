/*
 * Writes a small BASE.PCK into a fresh temporary folder made the streaming assets path, then
 * checks CGestorPack finds entries by name in any case, reads them at their stored offsets, and
 * treats a missing pack as empty; each test puts the old path back in finally.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class PackReaderTests
{
	// Two files, names of odd and even length, data after the 72-byte entries.
	// The pack reader only opens BASE.PCK in the streaming assets folder, so each test gets its own.
	static string Folder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "pack-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>
	/// Arguments alternate name and contents; an odd last one is dropped by the halving.
	/// </summary>
	static string WritePack(string dir, params string[] nameData)
	{
		string path = Path.Combine(dir, "BASE.PCK");
		using (BinaryWriter w = new BinaryWriter(File.Create(path)))
		{
			// Each entry is a 64-byte name, a size and an offset, 72 bytes, after a 4-byte count,
			// so with two files data starts at 148: first at 148, second file at 153.
			int n = nameData.Length / 2, offset = 4 + n * 72;
			w.Write(n);
			for (int i = 0; i < n; i++)
			{
				byte[] name = new byte[64];
				// A name longer than 64 bytes makes CopyTo throw.
				Encoding.ASCII.GetBytes(nameData[2 * i]).CopyTo(name, 0);
				w.Write(name);
				w.Write(nameData[2 * i + 1].Length);
				w.Write(offset);
				offset += nameData[2 * i + 1].Length;
			}
			for (int i = 0; i < n; i++)
				w.Write(Encoding.ASCII.GetBytes(nameData[2 * i + 1]));
		}
		return path;
	}

	static string Read(CGestorPack pack, string name)
	{
		PAQ_CFichero f = pack.Find(name);
		byte[] buf = new byte[f.m_iTamano];
		// ReadFilePack returns the count read, which must be the whole entry.
		Assert.Equal(buf.Length, pack.ReadFilePack(f.m_iOffset, buf, buf.Length));
		return Encoding.ASCII.GetString(buf);
	}

	[Fact]
	public void EntriesAreFoundByNameWhateverTheCaseAndReadAtTheirOffsets()
	{
		GameStart.Ensure();
		string old = Application.streamingAssetsPath;
		Application.streamingAssetsPath = Folder();
		try
		{
			CGestorPack pack = new CGestorPack();
			Assert.Equal(0, pack.Init(WritePack(Application.streamingAssetsPath, "DATA\\A.TXT", "first", "DATA\\BB.TXT", "second file")));
			Assert.Equal("second file", Read(pack, "data\\bb.txt"));
			Assert.Equal("first", Read(pack, "Data\\a.txt"));
			Assert.Equal("second file", Read(pack, "DATA\\BB.TXT"));
			Assert.Null(pack.Find("DATA\\C.TXT"));
			pack.End();
		}
		finally
		{
			Application.streamingAssetsPath = old;
		}
	}

	[Fact]
	public void AMissingPackHoldsNoEntries()
	{
		GameStart.Ensure();
		string old = Application.streamingAssetsPath;
		Application.streamingAssetsPath = Folder();
		try
		{
			CGestorPack pack = new CGestorPack();
			// A missing pack is opened as an empty one: it holds no entries.
			Assert.Equal(0, pack.Init(Path.Combine(Application.streamingAssetsPath, "BASE.PCK")));
			Assert.Null(pack.Find("DATA\\A.TXT"));
		}
		finally
		{
			Application.streamingAssetsPath = old;
		}
	}
}
