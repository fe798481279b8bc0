/*
 * Plays one ambient sound set up from a CMsb key block. Init reads the points, scenario, sound id,
 * volume and delay list, and preloads the sound. A non-continuous sound is driven by calling Run
 * once per tick: Run counts down the current delay, plays a one-shot, then steps cyclically to the
 * next delay. A continuous sound is instead started by PlaySiContinuo, stopped by
 * DesactivarSiContinuo and muted or restored by Desactivar, all through the id kept in
 * m_uIdPlaySon. Serialise reads or writes every field so the countdown position survives a save
 * and load.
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

public class CSonidoAmbiente:ISavRWSerialise
{
	bool m_bOk;
	bool m_bOmniPresente;
	bool m_bContinuo;
	bool m_bYaHechoPrimerRun;
	float m_fVol; //!< Entre 0 y 1. No tiene en cuenta el volumen general del sonido fisico.

	/// <summary>
	/// Ticks left before the next one-shot play; Run lowers it by one per call.
	/// </summary>
	vint32 m_iTiempoRetardoActual;
	UInt32 m_uFliSonido;
	UInt32 m_uEscenario;

	UInt32 m_uCantRetardos;
	/// <summary>
	/// Position in m_paiRetardos of the delay now counting down; it wraps to 0 after the last
	/// entry.
	/// </summary>
	UInt32 m_uIndiceRetardoActual;

	/// <summary>
	/// Id returned by the looped play in PlaySiContinuo and passed back by DesactivarSiContinuo and
	/// Desactivar.
	/// </summary>
	UInt32 m_uIdPlaySon;

	UInt32 m_iNumPoints;
	TVector3[] m_pvPos;
	vint32[] m_paiRetardos;

	public CSonidoAmbiente()
	{
		m_bOk=false;
	}
	/// <summary>
	/// Every field is reset first, so calling Init again keeps nothing from an earlier setup. iRes
	/// is never changed, so Init returns 0 and leaves IsOk true.
	/// </summary>
	public vint32 Init(CMsb _Par)
	{
		vint32 iRes = 0;
		CMsb pMsb;
		const string pszXYZ="XYZ";
		const string pszESC="ESC";

		m_bOmniPresente=false;
		m_bContinuo=false;

		m_uFliSonido=0;
		m_uEscenario=0;

		m_uCantRetardos=0;
		m_uIndiceRetardoActual=0;
		
		m_iTiempoRetardoActual=0;

		m_uIdPlaySon=0;

		m_paiRetardos=null;

		m_iNumPoints=0;
		m_pvPos=null;

		pMsb=_Par.FindKey(pszXYZ);
		if(pMsb!=null)
		{
			// Each indexed child under XYZ is one point, and its first three indexed values are
			// read as x, y and z.
			m_iNumPoints=(UInt32)pMsb.GetNumIndexed();
			if(m_iNumPoints>0)
			{
				m_pvPos=new TVector3[m_iNumPoints];

				for(size_t f=0;f<m_iNumPoints;f++)
				{
					CMsb pMsbXYZ=pMsb.GetByIndex((vint32)f);

					m_pvPos[f].x=pMsbXYZ.GetByIndex(0).GetFloat();
					m_pvPos[f].y=pMsbXYZ.GetByIndex(1).GetFloat();
					m_pvPos[f].z=pMsbXYZ.GetByIndex(2).GetFloat();
				}
			}	
		}

		m_uEscenario=(UInt32)Globals.g_pMundo.GetIdEscenarioMundoVisualByName(_Par.FindKeyedStr(pszESC, ""));


		m_bOmniPresente=_Par.FindKeyedBool("OMNIPRESENTE",false);

		m_uFliSonido=Base.Str2Fli(_Par.FindKeyedStr("FLISONIDO", ""));
		PrimSonidos.PreloadSonido(m_uFliSonido);

		m_bContinuo=_Par.FindKeyedBool("CONTINUO",false);

		//Proceso de retardos
		pMsb=_Par.FindKey("RETARDOS");
		if(pMsb!=null)
		{
			if(pMsb.GetNumIndexed()>0)
			{
				m_uCantRetardos=(UInt32)pMsb.GetNumIndexed();
				m_paiRetardos=new vint32[m_uCantRetardos];
				for(size_t f=0;f<m_uCantRetardos;f++)
				{
					m_paiRetardos[f]=pMsb.GetByIndex((vint32)f).GetInt();
				}

				// The countdown starts at the first delay. With RETARDOS 100, 50, the first play
				// comes after 100 Run calls, then 50, then 100 again.
				m_iTiempoRetardoActual=m_paiRetardos[0];
			}
		}

		m_fVol=_Par.FindKeyedFloat("VOL", 0.75f);	

		m_bOk=(iRes==0);

		return iRes;
	}
	public void End()
	{
		if(IsOk())
		{
			m_bOk=false;

			if(m_paiRetardos!=null)
			{
				m_paiRetardos=null;
			}

			if(m_pvPos!=null)
			{
				m_pvPos=null;
			}
		}
	}
	public bool IsOk()
	{ 
		return m_bOk;
	}
	public void Run()
	{
		if(!m_bContinuo)
		{
			// With a delay of 1, this reaches 0 on the first call, so the sound plays on that same
			// tick.
			m_iTiempoRetardoActual--;
			if(m_iTiempoRetardoActual<=0)
			{
				if(m_bOmniPresente)
				{
					// OMNIPRESENTE plays the sound across the whole scenario, ignoring the points.
					PrimSonidos.Play_SonidoFisicoEscenario(m_uFliSonido,(vint32)m_uEscenario,3,0,m_fVol);
				}
				else
				{
					PrimSonidos.Play_SonidoFisicoPos(m_uFliSonido,m_pvPos[0],(vint32)m_uEscenario,3,null,m_fVol);
				}

				// With two delays the index goes 0, 1, 0, …, cycling through the list in order.
				m_uIndiceRetardoActual++;
				if(m_uIndiceRetardoActual>=m_uCantRetardos)
				{
					m_uIndiceRetardoActual=0;
				}

				m_iTiempoRetardoActual=m_paiRetardos[m_uIndiceRetardoActual];
			}
		}
	}
	public void DesactivarSiContinuo()
	{
		if(m_bContinuo)
		{
			PrimSonidos.StopSonidoFisicoBuclado(m_uIdPlaySon);
		}
	}
	public void PlaySiContinuo()
	{
		if(m_bContinuo)
		{
			if(m_bOmniPresente)
			{
				m_uIdPlaySon=PrimSonidos.Play_SonidoFisicoBucladoEscenario(m_uFliSonido,(vint32)m_uEscenario,3,m_fVol,0);
			}
			else
			{
				// The looped positional sound receives the full point list, while the one-shot in
				// Run uses only the first point.
				m_uIdPlaySon=PrimSonidos.Play_SonidoFisicoBucladoVector(m_uFliSonido,m_pvPos,(vint32)m_iNumPoints,(vint32)m_uEscenario,3,m_fVol);
			}
		}
	}
	public void Desactivar(bool _bDesactivar)
	{
		// Passing true sets the volume to 0 without stopping the sound; false restores m_fVol.
		PrimSonidos.SetVolumenSonidoFisico(m_uIdPlaySon,(_bDesactivar)?0:m_fVol);
	}

	//ISavRWSerialise
	public int Serialise(ISavRW _pRW)
	{
		//ANTES DE SERIALIZAR FILAS Y COLUMNAS PARA ARRAYS 2D
		//Y QUE NO SEAN PUNTEROS QUE SE INICIALIZAN EN Init().
		//SERIALIZA ANTES COSAS QUE SE USAN EN INIT PARA PODER
		//USARSE AL CARGAR
		m_bOk=_pRW.savType(m_bOk);
		m_bOmniPresente=_pRW.savType(m_bOmniPresente);
		m_bContinuo=_pRW.savType(m_bContinuo);
		m_bYaHechoPrimerRun=_pRW.savType(m_bYaHechoPrimerRun);
		m_fVol=_pRW.savType(m_fVol); 

		m_iTiempoRetardoActual=_pRW.savType(m_iTiempoRetardoActual);
		m_uFliSonido=_pRW.savType(m_uFliSonido);
		m_uEscenario=_pRW.savType(m_uEscenario);

		m_uCantRetardos=_pRW.savType(m_uCantRetardos);
		m_uIndiceRetardoActual=_pRW.savType(m_uIndiceRetardoActual);

		m_uIdPlaySon=_pRW.savType(m_uIdPlaySon);

		m_iNumPoints=_pRW.savType(m_iNumPoints);

		// The arrays come after the scalar fields, so the counts are read before the arrays are
		// rebuilt on load.
		m_paiRetardos=_pRW.savStandardSerialise(m_paiRetardos);
		m_pvPos=_pRW.savStandardSerialise(m_pvPos);

		return 0;
	}
}
