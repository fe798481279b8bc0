using System.IO;
using UnityEngine;
using Xunit;

public class PreferencesTests
{
	[Fact]
	public void SavedPreferencesAreReadBack()
	{
		GameStart.Ensure();
		CPreferencias p = new CPreferencias();
		Assert.Equal(0, p.InitFromFile());
		p.SetVolumenMusicaJuego(0.25f);
		p.SetTooltip(false);
		p.Save();
		CPreferencias again = new CPreferencias();
		Assert.Equal(0, again.InitFromFile());
		Assert.Equal(0.25f, again.GetVolumenMusicaJuego());
		Assert.False(again.GetTooltip());
	}

	[Fact]
	public void ABadOrMissingFileGivesTheDefaults()
	{
		GameStart.Ensure();
		string path = UnitySaveData.GetUnityName(CPreferencias.PREFERENCES_FILE);
		File.WriteAllText(path, "not a msb ((");
		CPreferencias p = new CPreferencias();
		Assert.Equal(0, p.InitFromFile());
		Assert.Equal(OriginalGame.DefaultPrefs().m_musicVolume, p.GetVolumenMusicaJuego());
		File.Delete(path);
		Assert.Equal(0, new CPreferencias().InitFromFile());
		Assert.True(File.Exists(path));
	}
}
