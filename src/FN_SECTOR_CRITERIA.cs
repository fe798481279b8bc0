/// <summary>
/// Condition a sector must meet for a move, a drop or a trace to go into it.
/// </summary>
public delegate bool FN_SECTOR_CRITERIA(TSector pSector);
