// Writes the smallest BASE.PCK that the game's start-up (OriginalGame.Awake -> _InitialiseGame)
// needs to run through. Pack layout, as CGestorPack.InitUnityPackFile reads it (little-endian):
//   int32 count, then count entries of 72 bytes each:
//     bytes 0..63  name, ASCII, zero-padded (e.g. DATA\INTERFAZ\MAPEADOINPUT.MSB)
//     bytes 64..67 int32 size of the file's data
//     bytes 68..71 int32 offset of the file's data from the start of the pack
//   then the files' data. Names are looked up by Globals.StringHash (case-blind for a-z), so two
//   names with the same hash may not both be in one pack.
// Every other file start-up opens is tolerated missing (see START_NOTES.md at the root).
using System.IO;
using System.Text;

public static class StartPack
{
	public const string PackName = "BASE.PCK";

	// The one file start-up cannot go on without: CMapeadorInput.LeerFicheroConfiguracion reads it
	// (first from the output folder, then from here) and uses the result without a null check. A
	// text msb: a tagged block whose MAPEADO_JVKEYS entry is the (here empty) list of key mappings,
	// each of which would be ( JVKEY_NAME ( KEY_x MOU_y ... ) ).
	public const string MapeadoInputName = "DATA\\INTERFAZ\\MAPEADOINPUT.MSB";
	public const string MapeadoInputText = "[\r\n  .MAPEADO_JVKEYS\r\n  (\r\n  )\r\n]\r\n";

	static readonly string[][] s_files =
	{
		new[] { MapeadoInputName, MapeadoInputText },
	};

	public static byte[] Build()
	{
		const int ENTRY_SIZE = 72;
		const int NAME_SIZE = 64;

		using (MemoryStream ms = new MemoryStream())
		using (BinaryWriter w = new BinaryWriter(ms))
		{
			w.Write(s_files.Length);
			int offset = 4 + s_files.Length * ENTRY_SIZE;
			foreach (string[] f in s_files)
			{
				byte[] name = new byte[NAME_SIZE];
				Encoding.ASCII.GetBytes(f[0], 0, f[0].Length, name, 0);
				int size = Encoding.ASCII.GetByteCount(f[1]);
				w.Write(name);
				w.Write(size);
				w.Write(offset);
				offset += size;
			}
			foreach (string[] f in s_files)
			{
				w.Write(Encoding.ASCII.GetBytes(f[1]));
			}
			w.Flush();
			return ms.ToArray();
		}
	}

	public static void Write(string folder)
	{
		Directory.CreateDirectory(folder);
		File.WriteAllBytes(Path.Combine(folder, PackName), Build());
	}
}
