/*
 * Holds a width and height pair that can be copied field by field.
 */
using UnityEngine;

public struct TVideoMode {
  public uint uSizeX;
  public uint uSizeY;

  public void CopyFrom(TVideoMode aSrc)
  {
    this.uSizeX = aSrc.uSizeX;
    this.uSizeY = aSrc.uSizeY;
  }
}
