/*
 * Converts rank names and rank numbers in both directions. GetRangoPorString turns a name into 0
 * to 3, comparing without regard to case. GetStringDeRangoTraje turns a rank number into display
 * text through the global string manager.
 */
using System;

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

public static class Ranges
{
	public const int RANGO_NINGUNO=0;
	public const int RANGO_SOLDADO=1;
	public const int RANGO_CABO=2;
	public const int RANGO_OFICIAL=3;

	/// <summary>
	/// Indexed by the RANGO_ constants, so its order must follow them. RANGO_NINGUNO reuses the
	/// soldier entry.
	/// </summary>
	static UInt32[] s_auFliStrRangoTraje=new UInt32[]{ Base.STR2FLI('R','S','O','L'),	//RANGO_NINGUNO
														Base.STR2FLI('R','S','O','L'),	//RANGO_SOLDADO
														Base.STR2FLI('R','C','A','B'),	//RANGO_CABO
														Base.STR2FLI('R','O','F','I')	//RANGO_OFICIAL
													 };
	public static string GetStringDeRangoTraje(vint32 RangoTraje)
	{
		return Globals.g_pGestorStrGlobal.FindString(s_auFliStrRangoTraje[RangoTraje],false);
	}
	public static vint32 GetRangoPorString(string pszRango)
	{
		// Any name that matches no branch keeps this 0, the same value as RANGO_NINGUNO.
		vint32 iRango = 0;
		if(Base.stricmp(pszRango,"RANGO_NINGUNO")==0)
		{
			iRango=0;
		}
		else
		if(Base.stricmp(pszRango,"RANGO_SOLDADO")==0)
		{
			iRango=1;
		}
		else
		if(Base.stricmp( pszRango,"RANGO_CABO")==0)
		{

			iRango=2;
		}
		else
		if(Base.stricmp(pszRango,"RANGO_OFICIAL")==0)
		{
			iRango=3;
		}

		return iRango;
	}

}
