using UnityEngine;
using Xunit;

public class KeyBindTests
{
	[Fact]
	public void SavedKeyBindingsAreLoadedBack()
	{
		GameStart.Ensure();
		KeyBindActions saved = new KeyBindActions();
		saved.keyBindVersion = 3.5f;
		saved.configurableKeyBinds[KeyCode.Alpha1].usableKey = false;
		LoadSaveKeybinds.Save(saved);
		KeyBindActions loaded = null;
		LoadSaveKeybinds.Load(ref loaded);
		Assert.Equal(3.5f, loaded.keyBindVersion);
		Assert.False(loaded.configurableKeyBinds[KeyCode.Alpha1].usableKey);
		Assert.Equal(saved.configurableKeyBinds.Count, loaded.configurableKeyBinds.Count);
		Assert.NotNull(loaded.configurableKeyBinds[KeyCode.Alpha1].ExecuteJvkeyAction);
	}
}
