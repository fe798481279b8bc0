/*
 * Keeps a uniform inventory in 10 slots: the first uNumUnidades hold uniform types, slot 0 being
 * the one worn, the rest ID_UNIFORME_NULL. Uniforms are added at the end, and rotating sends the
 * worn one to the last used slot, which is how SacaUniformeActual removes it. When the worn
 * uniform changes, RecalculaDatosUniforme copies bEsDeNieve, bEsJapones and Aspecto from a freshly
 * created uniform and updates the owner's grid graphic.
 */
using UnityEngine;
public class TInfoTraje : IInventoryItem
{
	public TInfoTraje()
	{
	}

	public TTipoTraje TipoTraje;
	public int RangoTraje;
	public bool bEsDeNieve;
	public bool bEsJapones;
	public int iZonaInvisiblePreso;

	public int iNumRetales;
	public int iNumRetalesInicial;

	public uint uNumUnidades;
	public TipoAspecto Aspecto;

	// "Puntero" al bicho que lo contiene
	public CBicho m_pBicho;

	// Cosillas que afectan al manejo de los uniformes en general
	public TTiposUniforme [] m_aTablaTiposTrajes = new TTiposUniforme[10];

	public TTiposUniforme GetTipoUniformeActual()
	{
		return (m_aTablaTiposTrajes[0]);
	}

	public uint GetInventoryCount()
	{
		return uNumUnidades;	
	}

	/// <summary>
	/// Example: [A,B,C] rotates to [B,C,A], A is taken from slot 2, leaving [B,C] with B worn; with
	/// one uniform no rotation happens and that one is taken.
	/// </summary>
	public TTiposUniforme SacaUniformeActual()
	{
		TTiposUniforme IdUniforme;	

		RotaUnUniforme();
		IdUniforme = m_aTablaTiposTrajes[uNumUnidades-1];
		m_aTablaTiposTrajes[uNumUnidades-1] = TTiposUniforme.ID_UNIFORME_NULL;
		uNumUnidades--;
		RecalculaDatosUniforme();

		return IdUniforme;
	}

	// Pone un uniforme el primero de los disponibles en el inventario
	public bool MeteUniforme(TTiposUniforme IdUniforme)
	{
		bool bRes = false;
		if (uNumUnidades < m_aTablaTiposTrajes.Length)
		{
			bRes = true;
			m_aTablaTiposTrajes[uNumUnidades] = IdUniforme;
			uNumUnidades++;
		}


		return bRes;
	}

	// Rota los uniformes hasta que el uniforme activo es distinto del que se pasa
	public void RotaHastaUniformeDistinto()
	{
		TTiposUniforme IdUniformeActual;
		IdUniformeActual = GetTipoUniformeActual();

		// Stops at the first rotation that brings a different type to slot 0, or after
		// uNumUnidades rotations if all match.
		for (uint iIndice = 0; GetTipoUniformeActual() == IdUniformeActual && iIndice < uNumUnidades; iIndice++)
		{
			RotaUnUniforme();
		}


		if (GetTipoUniformeActual() != IdUniformeActual)
		{
			RecalculaDatosUniforme();
		}
	}

	public int PasaUniformes(TInfoTraje InfoTraje)
	{
		uint iCount = 0;
		
		// Copies up to the first empty slot of the other table, leaving it unchanged; the count
		// returned includes uniforms MeteUniforme rejected for lack of room.
		for (;iCount < InfoTraje.m_aTablaTiposTrajes.Length && InfoTraje.m_aTablaTiposTrajes[iCount] != TTiposUniforme.ID_UNIFORME_NULL; iCount++)
		{
			MeteUniforme(InfoTraje.m_aTablaTiposTrajes[iCount]);
		}

		return (int) iCount;

	}

	/// <summary>
	/// Empties every slot but leaves uNumUnidades as it was.
	/// </summary>
	public void IniTabUniformes ()
	{
		for (int ii = 0; ii < 10; ii++)
		{
			m_aTablaTiposTrajes[ii] = TTiposUniforme.ID_UNIFORME_NULL;
		}
	}

	public int Serialise(ISavRW _pRW)
	{
		TipoTraje	= (TTipoTraje) _pRW.savType((byte)TipoTraje);
		RangoTraje	= _pRW.savType(RangoTraje);
		bEsDeNieve	= _pRW.savType(bEsDeNieve);
		bEsJapones	= _pRW.savType(bEsJapones);
		iZonaInvisiblePreso = _pRW.savType(iZonaInvisiblePreso);

		iNumRetales = _pRW.savType(iNumRetales);
		iNumRetalesInicial = _pRW.savType(iNumRetalesInicial);

		uNumUnidades = _pRW.savType(uNumUnidades);
		Aspecto		= (TipoAspecto) _pRW.savType((byte)Aspecto);
		m_pBicho = _pRW.savPtr(m_pBicho);
		
		for (int iii = 0; iii < m_aTablaTiposTrajes.Length; iii++)
		{
			m_aTablaTiposTrajes[iii] = (TTiposUniforme)_pRW.savType((byte)m_aTablaTiposTrajes[iii]);
		}

		return 0;
	}

	// Funciones privadas para la gestión del inventario
	private bool RotaUnUniforme ()
	{
		bool bRes = false;
		// Rotates only when slot 1 holds a uniform: slots 1 to count-1 move down one and the worn
		// type goes to the last used slot.
		if (m_aTablaTiposTrajes[1] != TTiposUniforme.ID_UNIFORME_NULL)
		{
			TTiposUniforme IdUniformeActual;
			IdUniformeActual = GetTipoUniformeActual();
			bRes = true;
			for (int ii=1; ii < uNumUnidades; ii++)
			{
				m_aTablaTiposTrajes[ii-1] = m_aTablaTiposTrajes[ii];
			}
			m_aTablaTiposTrajes[uNumUnidades-1] = IdUniformeActual;
		}

		return bRes;
	}

	private void RecalculaDatosUniforme ()
	{
		// A temporary uniform bicho supplies the data, and SentenciaBicho is called on it once
		// copied.
		CBicho pBicho = new CBicho();

		pBicho = Misc.CreaUniforme(GetTipoUniformeActual());
		pBicho.SetPintable(false);

		TInfoTraje pInfo = (TInfoTraje)pBicho.GetInfoEspecial();
		bEsDeNieve	= pInfo.bEsDeNieve;
		bEsJapones	= pInfo.bEsJapones;
		Aspecto		= pInfo.Aspecto;

		m_pBicho.SetGfxEnCuad(pBicho.GetInfoBichoEnCuadricula().IdGfxEnCuad);
		Globals.g_pMundo.SentenciaBicho(pBicho);
	}
}
