/*
 * Holds one sector record filled from a binary parser, including a nested zone map and a
 * two-by-three bounding box.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

public class TSectorCarga {
  //Muros
  public uint NMuros;
  public uint TipoTerreno;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
  public float[] EcuacionPlano = new float[3];
  public uint Flags;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
  public float[] VecMovimiento = new float[2];
  public TMapaZonas ListaZonas = new TMapaZonas();
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
  public float[][] BoundingBox3D = { new float[3], new float[3] };

  /// <summary>
  /// The stream order differs from the declaration order: Flags comes before EcuacionPlano, and the
  /// zone map's own data sits between the movement vector and the bounding box.
  /// </summary>
  public void Read(ByteBufferParser aParser)
	{
		NMuros = aParser.ReadUint();
		TipoTerreno = aParser.ReadUint();
		Flags = aParser.ReadUint();
		for (int i = 0; i < EcuacionPlano.Length; i++)
			EcuacionPlano[i] = aParser.ReadFloat();
		for (int i = 0; i < VecMovimiento.Length; i++)
			VecMovimiento[i] = aParser.ReadFloat();
		ListaZonas.Read(aParser);
		for (int i = 0; i < 2; i++)
			for (int j = 0; j < 3; j++)
				BoundingBox3D[i][j] = aParser.ReadFloat();
	}
}
