/*
 * Holds an on/off set of 128 zones packed into four 32-bit blocks. Static helpers clear, test and
 * set zone bits, and Read loads the blocks from a parser in order 0 to 3.
 */
using UnityEngine;

public class TMapaZonas
{
	public const int NUM_MAX_ZONAS = 128;
	public uint[] Bloque = new uint[4]; // 128 bits
	

	public static void ClearMapaZonas( TMapaZonas pMapaZonas )
	{
		pMapaZonas.Bloque[0] = 0;
		pMapaZonas.Bloque[1] = 0;
		pMapaZonas.Bloque[2] = 0;
		pMapaZonas.Bloque[3] = 0;
	}

	public static bool ZonaActivada( TMapaZonas MapaZonas, uint uZona )
	{
		// Zone z lives in block z >> 5, bit z & 31, so zone 37 is block 1, bit 5; zones of 128 and
		// above fall outside the array.
		uint uBloque = uZona >> 5;
		bool bActivado = (MapaZonas.Bloque[uBloque] & ( ((uint)1) << (int)(uZona & 0x1F) )) != 0;
		return bActivado;
	}

	public static void ActivaZona( TMapaZonas pMapaZonas, uint uZona )
	{
		uint uBloque = uZona >> 5;
		pMapaZonas.Bloque[uBloque] |= (((uint)1) << (int)(uZona & 0x1F));
	}

	public void Read( ByteBufferParser aParser )
	{
		for ( int k = 0; k < Bloque.Length; ++k )
		{
			Bloque[k] = aParser.ReadUint();
		}
	}

}
