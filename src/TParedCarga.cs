/*
 * Holds one wall record filled from a binary parser: start and end vertex indices, its own sector,
 * a signed other-side sector index and flags.
 */
using System;
using UnityEngine;

public class TParedCarga {
  public uint IndiceVerticeInicial;                         
  public uint IndiceVerticeFinal;                           
  public uint IndiceMiSector;                               
  public int IndiceSectorOtroLado;
  public uint Flags;

  public void Read(ByteBufferParser aParser)
	{
		IndiceVerticeInicial = aParser.ReadUint();
		IndiceVerticeFinal = aParser.ReadUint();
		IndiceMiSector = aParser.ReadUint();
		IndiceSectorOtroLado = aParser.ReadInt();
		Flags = aParser.ReadUint();
	}

}
