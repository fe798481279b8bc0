/// <summary>
/// The localisation terms ("CharacterNames/...") of the characters whose keys KeyBindManager lists,
/// one per KeyBindActions.CharacterGroup and with the same numbers; the names are the ones
/// HUD_CharacterSlot builds from IdAliado.GetEnglishNameForAliadoID, upper-cased.
/// </summary>
public enum CharacterNameI2
{
	GREENBERET,
	SNIPER,
	DIVER,
	SAPPER,
	DRIVER,
	SPY,
	NATASHA,
	THIEF
}
