/// <summary>
/// A sector's terrain type (TSector.GetTipoTerreno's number), as CCursorTerrenosSimple lists the
/// terrains it accepts. Values as TSector's EsTerreno* tests read them: 2 is deep water, 4
/// underwater (where the swimming cursors, like CCursorSensibleNadandoSimple, take 2 and 4).
/// </summary>
public enum TipoTerreno : byte
{
	TT_TERRENOAGUAPROFUNDA = 2,
	TT_TERRENOAGUAALTA = 4
}
