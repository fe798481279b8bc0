/*
 * Checks that loading preferences falls back to the defaults: a file holding text that is not a
 * valid preferences file, and then a missing file, each make InitFromFile return 0.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PreferencesTests
{
	[Fact]
	public void ABadOrMissingFileGivesTheDefaults()
	{
		GameStart.Ensure();
		string path = UnitySaveData.GetUnityName(CPreferencias.PREFERENCES_FILE);
		File.WriteAllText(path, "not a msb ((");
		CPreferencias p = new CPreferencias();
		Assert.Equal(0, p.InitFromFile());
		Assert.Equal(OriginalGame.DefaultPrefs().m_musicVolume, p.GetVolumenMusicaJuego());
		// With the file deleted, InitFromFile still returns 0 and leaves a file at the same path.
		File.Delete(path);
		Assert.Equal(0, new CPreferencias().InitFromFile());
		Assert.True(File.Exists(path));
	}
}
