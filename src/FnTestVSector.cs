/// <summary>
/// Filter CFindSectorFlood applies to each neighbouring sector it reaches.
/// </summary>
public delegate bool FnTestVSector(TSector pSector);
