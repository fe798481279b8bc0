/*
 * Keeps only an initialised flag. Init calls End, clears variables and then sets the flag,
 * returning 0 when it succeeds. End frees variables only when the flag is set. Serialise stores
 * the flag and, when reading, clears variables first.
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

public class CStatusGeneral
{
	bool m_bOk;

	public CStatusGeneral()
	{
		m_bOk=false;
	}
	public int Init()
	{
		int iRes=0;

		// End runs first, so a second Init frees the earlier state before starting again.
		End();

		BorraVars();

		//Inicializo cosas
		if(iRes==0)
		{
			m_bOk=true;
		}	
		else
		{
			//BORRA TODOS LOS RECURSOS INICIALIZADOS ANTES QUE HAYA FALLADO
			LiberaVars();
		}

		if(!IsOk())
		{
			return 1;
		}

		return 0;
	}
	public void End()
	{
		if(m_bOk)
		{
			LiberaVars();

			//NO BORRAR
			m_bOk=false;
		}
	}
	public bool IsOk()
	{
		return m_bOk;
	}

	//ISavRWSerialise
	public int Serialise(ISavRW _pRW)
	{
		if(_pRW.IsReading())
		{
			BorraVars();
		}

		m_bOk=_pRW.savType(m_bOk);

		return 0;
	}

	void BorraVars()
	{

	}
	void LiberaVars()
	{

	}
}
