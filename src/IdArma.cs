/*
 * Defines weapon ids as a nested enum. ARMA_NULO is 0 and every later value counts up by one in
 * declaration order.
 */
using System;
using UnityEngine;


using uint8 = System.Byte;
using uint16 = System.UInt16;
using uint32 = System.UInt32;
using uint64 = System.UInt64;
using int8 = System.SByte;
using int16 = System.Int16;
using int32 = System.Int32;
using int64 = System.Int64;
using size_t = System.UInt64;
using vint32 = System.Int32;
using vint64 = System.Int64;
using TCHART = System.Char;

public class IdArma
{
	public enum Val : int
	{
		ARMA_NULO = 0,

		//TIENEN BALAS
		ARMA_ALEMAN_Z,
		ARMA_ALEMAN_PISTOLA,
		ARMA_COMANDO_PISTOLAS,
		ARMA_ALIADO_PISTOLA,
		ARMA_ALIADO_FUSIL,
		ARMA_ALIADOSCRIPT_PISTOLA,

		ARMA_ALEMAN_FUSIL,
		ARMA_ALEMAN_RIFLEFRANCO,
		ARMA_ALIADOSCRIPT_FUSIL,

		//NO TIENEN BALAS
		ARMA_ALIADO_BAZOOKA,
		ARMA_ALEMAN_ARPON,
		ARMA_ALIADO_ARPON,
		ARMA_ALEMAN_GRANADA_GRANADERO,
		ARMA_ALIADO_GRANADA_GRANADERO,

		//TIENEN BALAS
		ARMA_CHUSMA_PISTOLA,
		ARMA_CHUSMA_FUSIL,
		ARMA_CHUSMA_METRALLETA,
		ARMA_CHUSMA_RIFLEFRANCO,

		//NO TIENEN BALAS.
		ARMA_CHUSMA_ARPON,
		ARMA_CHUSMA_BAZOOKA,
		ARMA_CHUSMA_GRANADA_GRANADERO,

		/// <summary>
		/// One past the last weapon id, so its value is 22. Inserting an entry in the middle
		/// renumbers every value after it.
		/// </summary>
		ARMA_ULTIMO
	}
}
