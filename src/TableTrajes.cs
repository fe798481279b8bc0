/*
 * Converts a suit name from data into a TTipoTraje, comparing it without regard to case against
 * each known name in turn.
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

public static class TableTrajes
{
	public static TTipoTraje GetTipoTrajePorString(string pszNombreTraje)
	{
		// A name that matches no branch keeps this default. For example, "trajebuzo" gives
		// TRAJEBUZO, while an unknown name gives NINGUNTRAJE, the same result as the explicit
		// NINGUNTRAJE match.
		TTipoTraje eTipoTraje=TTipoTraje.NINGUNTRAJE;

		if(Base.stricmp(pszNombreTraje,"TRAJENIEVE")==0)
		{
			eTipoTraje=TTipoTraje.TRAJENIEVE;
		}
		else
		if(Base.stricmp(pszNombreTraje,"TRAJEBUZO")==0)
		{
			eTipoTraje=TTipoTraje.TRAJEBUZO;
		}
		else
		if(Base.stricmp(pszNombreTraje,"TRAJEPRESO")==0)
		{
			eTipoTraje=TTipoTraje.TRAJEPRESO;
		}
		else
		if(Base.stricmp(pszNombreTraje,"VESTIDONATACHA")==0)
		{
			eTipoTraje=TTipoTraje.VESTIDONATACHA;
		}
		else
		if(Base.stricmp(pszNombreTraje,"UNIFORME")==0)
		{
			eTipoTraje=TTipoTraje.UNIFORME;
		}
		else
		if(Base.stricmp(pszNombreTraje,"NINGUNTRAJE")==0)
		{
			eTipoTraje=TTipoTraje.NINGUNTRAJE;
		}
		else
		if(Base.stricmp(pszNombreTraje,"TRAJENIEVEALIADO")==0)
		{
			// This exact check does not conflict with the TRAJENIEVE branch above, since only a
			// full-name match counts.
			eTipoTraje=TTipoTraje.TRAJENIEVEALIADO;
		}

		return eTipoTraje;
	}
}
