/*
 * Gives a bicho the clue role. Init reads start and end points and two lists of inspection points
 * from the CMsb data, and Attach registers the bicho as TPB_PISTA with m_info as its special info.
 * RecibeMensaje and Run then keep a history of colliding bichos of bando 0 in m_info. While that
 * history has entries the bicho sits in the world's ALERTADOR list, and it leaves that list once
 * the history empties. PostInit looks up sectors still missing on the points, and Serialise
 * reloads the info and registers it again on load.
 */
using System;

public class CComporPista : CCompor
{
	private static CMsb s_pdata;
	private CLinkedListPtrIterator<TPistaInfo.TItemHistorial> m_TPistaInfo_TItemHistorial_Iter = new CLinkedListPtrIterator<TPistaInfo.TItemHistorial>();
	private TPistaInfo m_info = new TPistaInfo();

	public CComporPista()
	{
		m_bOk = false;
	}

	// redefinibles
	public override int Init(CMsb _pdata)
	{
		TVector3 vPuntoInicial = new TVector3();
		TVector3 vPuntoFinal = new TVector3();

		// End and BorraVars run before base.Init so a second Init starts from empty point arrays
		// with both counts at zero; if base.Init fails nothing more is read and its code is
		// returned as is.
		End();

		BorraVars();

		int i_res = base.Init(_pdata);
		if (i_res != Base.RET_FAIL)
		{
			s_pdata = _pdata;
			s_pdata.FindKeyedVector3(("PUNTO_INICIAL"), ref vPuntoInicial);
			// Only x and y of the keyed vectors are copied into the start and end points.
			m_info.punto_inicial.x = vPuntoInicial.x;
			m_info.punto_inicial.y = vPuntoInicial.y;

			s_pdata.FindKeyedVector3(("PUNTO_FINAL"), ref vPuntoFinal);
			m_info.punto_final.x = vPuntoFinal.x;
			m_info.punto_final.y = vPuntoFinal.y;

			// Vamos a inspeccionar los puntos de delante.
			CMsb Msb_Inspec_delante = s_pdata.FindKey(("PUNTOS_DELANTE"));
			if (Msb_Inspec_delante != null)
			{
				uint n_puntos = (uint)Msb_Inspec_delante.GetNumIndexed();
				if (n_puntos != 0)
				{
					// The array is sized to every entry, but a point is only stored when it passes
					// the check below, so unumpuntos_delante, not the array length, gives the
					// valid count. Example: 5 entries where one sector lookup fails leaves a
					// length of 5 and a count of 4.
					m_info.apuntos_delante = Arrays.NewArray<TPistaInfo.TPuntoInspec>(n_puntos);
					for (uint i = 0; i < n_puntos; ++i)
					{
						bool bHayQueAniadirlo = true;
						CMsb Msb_Punto = Msb_Inspec_delante.GetByIndex((int)i);

						// An entry with exactly three indexed values is x, y, z only and is kept
						// with a null sector; any other entry has its sector name at index 3 and
						// is dropped when FindSector3D finds nothing for that map.
						bool bEsVacio = Msb_Punto.GetNumIndexed() == 3;
						TVector3 vPos = new TVector3(Msb_Punto.GetByIndex(0).GetFloat(), Msb_Punto.GetByIndex(1).GetFloat(), Msb_Punto.GetByIndex(2).GetFloat());

						TSector pSector = null;
						if (!bEsVacio)
						{
							string str_SectorName = Msb_Punto.GetByIndex(3).GetStr();
							pSector = Globals.g_pMundo.GetMapaSectoresByName(str_SectorName).FindSector3D(vPos);
							bHayQueAniadirlo = (pSector != null);
						}

						if (bHayQueAniadirlo)
						{
							m_info.apuntos_delante[m_info.unumpuntos_delante].DescPos.Posicion = vPos;
							m_info.apuntos_delante[m_info.unumpuntos_delante].DescPos.pSector = pSector;
							m_info.unumpuntos_delante++;
						}
					}
				}
			}

			// Vamos a inspeccionar los puntos de detras.
			Msb_Inspec_delante = _pdata.FindKey(("PUNTOS_DETRAS"));
			if (Msb_Inspec_delante != null)
			{
				uint n_puntos = (uint)Msb_Inspec_delante.GetNumIndexed();
				if (n_puntos != 0)
				{
					m_info.apuntos_detras = Arrays.NewArray<TPistaInfo.TPuntoInspec>(n_puntos);
					for (uint i = 0; i < n_puntos; ++i)
					{
						bool bHayQueAniadirlo = true;
						CMsb Msb_Punto = Msb_Inspec_delante.GetByIndex((int)i);

						bool bEsVacio = Msb_Punto.GetNumIndexed() == 3;
						TVector3 vPos = new TVector3(Msb_Punto.GetByIndex(0).GetFloat(), Msb_Punto.GetByIndex(1).GetFloat(), Msb_Punto.GetByIndex(2).GetFloat());

						TSector pSector = null;
						if (!bEsVacio)
						{
							string str_SectorName = Msb_Punto.GetByIndex(3).GetStr();
							pSector = Globals.g_pMundo.GetMapaSectoresByName(str_SectorName).FindSector3D(vPos);
							bHayQueAniadirlo = (pSector != null);
						}

						if (bHayQueAniadirlo)
						{
							m_info.apuntos_detras[m_info.unumpuntos_detras].DescPos.Posicion = vPos;
							m_info.apuntos_detras[m_info.unumpuntos_detras].DescPos.pSector = pSector;
							m_info.unumpuntos_detras++;
						}
					}
				}
			}
		}

		return i_res;
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
			m_bOk = false;
		}
	}

	// propios
	public void BorraVars()
	{
		m_info.unumpuntos_delante = 0;
		m_info.unumpuntos_detras = 0;
		m_info.apuntos_delante = null;
		m_info.apuntos_detras = null;
	}

	public void LiberaVars()
	{
		// Steps the iterator from the start of the history to its end and then closes it; the
		// arrays are dropped after that.
		m_TPistaInfo_TItemHistorial_Iter.Set(m_info.historial, true);
		while (!m_TPistaInfo_TItemHistorial_Iter.IsAtEnd)
		{
			m_TPistaInfo_TItemHistorial_Iter++;
		}
		m_TPistaInfo_TItemHistorial_Iter.End(); // porque cambias el primero de la lista.

		m_info.apuntos_delante = null;
		m_info.apuntos_detras = null;
	}

	// virtuales
	public override int Attach(CBicho pBicho)
	{
		base.Attach(pBicho);
		m_pBicho.SetTipoBicho(TipoBicho.TPB_PISTA, m_info);

		// Visibility flag 18 is set here and cleared again in Detach.
		m_pBicho.GetFlagsVisibilidad().Set(18);
		m_pBicho.SetVisibleEnLibreta(false);

		return (0);
	}

	public override void Detach()
	{
		m_pBicho.GetFlagsVisibilidad().Clear(18);
		m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, 0);

		base.Detach();
	}

	public override void RecibeMensaje(int _imsg, object objParam)
	{
		TMensaje _Msg = (TMensaje)_imsg;

		switch (_Msg)
		{
			case TMensaje.MSG_COLISION_DINAMICA:
				{
					CBicho pProbable = (CBicho)objParam;
					if (pProbable != null)
					{
						if (pProbable.GetTipoBando() == 0)
						{
							// The empty check comes before the add, so the bicho is only put into
							// the ALERTADOR list on the first entry of a new history.
							if (m_info.GetNumBichosHistorial() == 0)
							{   // hasta ahora no habia historial asi que hay que meterlo en lista.
								Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)enlistaMundo.IndexCLDC_ALERTADOR, true);
							}

							m_info.AddBichoHistorial(pProbable);

							// This check after the add takes the bicho back out of the list when
							// the history is still empty after AddBichoHistorial.
							if (m_info.GetNumBichosHistorial() == 0)
							{   // Ya no hay historial asi que lo quitamos de lista.
								Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)enlistaMundo.IndexCLDC_ALERTADOR, true);
							}
						}
					}
				}
				break;
		}

	}


	public override void Run()
	{
		// para cuando no tenemos a nadie en la lista, aun damos un buen rato antes de olvidarnos de porque estamos aqui.
		if (m_info.GetNumBichosHistorial() != 0)
		{
			// GestionaHistorial runs only while the history has entries; the removal below happens
			// on the tick that empties it.
			m_info.GestionaHistorial();

			if (m_info.GetNumBichosHistorial() == 0)
			{   // Ya no hay historial asi que lo quitamos de lista.
				Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)enlistaMundo.IndexCLDC_ALERTADOR, true);
			}
		}
	}

	public override void PostInit()
	{
		// Posicion fina por si acaso.
		for (uint i = 0; i < m_info.unumpuntos_delante; ++i)
		{
			TPistaInfo.TPuntoInspec pPunto = m_info.apuntos_delante[i];
			if (pPunto.DescPos.pSector == null)
			{
				// A point stored with a null sector, that is a three-value entry, gets its sector
				// from the map of the scenario that holds the bicho's current sector, searched at
				// the point's position.
				CMapa pMapa = Globals.g_pMundo.GetMapaSectoresById(m_pBicho.GetSector().GetIndiceEscenario());
				if (pMapa != null)
				{
					pPunto.DescPos.pSector = pMapa.FindSector3D(pPunto.DescPos.Posicion);
				}
			}
		}

		// Posicion fina por si acaso.
		for (uint i = 0; i < m_info.unumpuntos_detras; ++i)
		{
			TPistaInfo.TPuntoInspec pPunto = m_info.apuntos_detras[i];
			if (pPunto.DescPos.pSector == null)
			{
				CMapa pMapa = Globals.g_pMundo.GetMapaSectoresById(m_pBicho.GetSector().GetIndiceEscenario());
				if (pMapa != null)
				{
					pPunto.DescPos.pSector = pMapa.FindSector3D(pPunto.DescPos.Posicion);
				}
			}
		}

	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// On load the point arrays and counts are reset before the base and the info are read.
			BorraVars();
		}

		base.Serialise(_pRW);

		if (IsOk())
		{
			m_info.Serialise(_pRW);
			// los punteros a Array no se serialisan correctamente... asi que hay que reasignarlos en load.
			if (_pRW.IsReading())
			{
				// Once the info has been read it is registered with the bicho as its TPB_PISTA
				// info again.
				m_pBicho.SetTipoBicho(TipoBicho.TPB_PISTA, m_info);
			}
		}

		return (0);
	}
}
