/// <summary>
/// A sector's terrain type (TSector.GetTipoTerreno's number), as CCursorTerrenosSimple lists the
/// terrains it accepts. Callers only cast numbers to it and back, so it names no values.
/// </summary>
public enum TipoTerreno : byte
{
}
