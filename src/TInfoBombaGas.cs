/*
 * Holds a grenade count and an optional cable trap object, and saves or loads both, trap pointer
 * first.
 */
using UnityEngine;

public class TInfoBombaGas
{
  public uint uNumeroGranadas;
  public CBicho pTrampaCable;

  public int Serialise(ISavRW _pRW)
  {
    this.pTrampaCable = _pRW.savPtr(this.pTrampaCable);
    this.uNumeroGranadas = _pRW.savType(this.uNumeroGranadas);
    return 0;
  }
}
