/*
 * Opens a lowercase path through the global file system and checks its bytes equal the uppercase
 * file of that name in the test data folder.
 */
using System.IO;
using System.Text;
using Xunit;

public class PackTests
{
	[Fact]
	public void FilesAreFoundInThePackByNameWhateverTheCase()
	{
		GameStart.Ensure();
		CFichero f = Globals.g_pSistemaFicheros.Open("data\\interfaz\\mapeadoinput.msb", CSistemaFicheros.TTipoOpen.READ);
		Assert.NotNull(f);
		byte[] buf = new byte[f.Length()];
		Assert.Equal(buf.Length, f.Read(buf, buf.Length));
		Assert.Equal(File.ReadAllText(Path.Combine(HostRun.DataFolder, "DATA", "INTERFAZ", "MAPEADOINPUT.MSB")), Encoding.ASCII.GetString(buf));
	}
}
