public partial class CMundo
{
	public void GetBichosInteresantesCercanos(CLinkedListPtr<CBicho> pLBCI, CBicho pBichoSel, pnfChequeaDelegate pnfChequea)
	{
        TVector2 VectorInicialD = new();
        TVector2 VectorInicialI = new();
        TVector2 VectorFinalD = new();
        TVector2 VectorFinalI = new();
        TVector2 Atras = new();
        TVector2 AtrasUnitario = new();      

        // The vision shape is worked out once from the selected character's position and facing,
        // then reused for every candidate.
        ElementosInteresantes.EI_PrecalculaDatosObelisco(pBichoSel.m_DescPos.Posicion, pBichoSel.GetAngulo(), ref VectorInicialD, ref VectorInicialI, ref VectorFinalD, ref VectorFinalI, ref Atras, ref AtrasUnitario);

		//para todo los bichos seleccionables
		for (var it = GetListaBichosSelecPref().realList.First; it != null; it = it.Next)
		{
			CBicho pBicho = it.Value;
			if (pBicho != null && pBicho.m_nEscenario == pBichoSel.m_nEscenario)
			{
				if (pnfChequea(pBichoSel, pBicho))
				{
					//si está en el obelisco de visón lo añadimos
					if (ElementosInteresantes.EI_EstaBichoDentroObelisto(pBichoSel.m_DescPos.Posicion, pBicho.m_DescPos.Posicion, ref VectorInicialD, ref VectorInicialI, ref VectorFinalD, ref VectorFinalI, ref Atras, ref AtrasUnitario) || pBichoSel.EstaEnAreaDeManejo(pBicho))
					{
						pLBCI.Inserta(pBicho);
					}
				}
			}
		}

		// Bichos preferidos
		for (var it = GetListaBichosSeleccionables().realList.First; it != null; it = it.Next)
		{
			CBicho pBicho = it.Value;
			if (pBicho != null && pnfChequea(pBichoSel, pBicho))
			{
				if (pBicho != null && pBicho.m_nEscenario == pBichoSel.m_nEscenario)
				{
					//si está en el obelisco de visón lo añadimos
					if (ElementosInteresantes.EI_EstaBichoDentroObelisto(pBichoSel.m_DescPos.Posicion, pBicho.m_DescPos.Posicion, ref VectorInicialD, ref VectorInicialI, ref VectorFinalD,
					ref VectorFinalI, ref Atras, ref AtrasUnitario) || pBichoSel.EstaEnAreaDeManejo(pBicho))
					{
						pLBCI.Inserta(pBicho);
					}
				}
			}
		}
	}

	public void GetBichosInteresantesPaDisparar(CLinkedListPtr<CBicho> pLBCI, CLinkedListPtr<CDummy> pLDCI, TDescriptorPosicion PosicionBicho, TAngulo Angulo, CFlags FlagsCursor)
	{
		// Without a sector there is no scenario index to compare against, so nothing is added.
		if (PosicionBicho.pSector == null)
		{
			// Si el bicho no tiene sector no hacemos nada.
			return;
		}

		//para todo los bichos seleccionables
		for (var it = GetListaBichosSelecPref().realList.First; it != null; it = it.Next)
		{
			CBicho pBicho = it.Value;
			if (pBicho != null)
			{
				if (pBicho.m_nEscenario == PosicionBicho.pSector.GetIndiceEscenario() && pBicho.GetFlagsCursor().IsAnySet(FlagsCursor.GetVal()))
				{
					TAngulo AnguloDistancia = new();
					AnguloDistancia.SetFromVector(pBicho.m_DescPos.Posicion.x - PosicionBicho.Posicion.x,
												  pBicho.m_DescPos.Posicion.y - PosicionBicho.Posicion.y);
					TAngulo Distancia = Angulo.GetDistancia(AnguloDistancia);

					//si está en el ángulo lo añadimos
					// hay que mirar si es calle transitable o es una calle larga
					if (GlobalMembers.Dist2VectorXY(pBicho.m_DescPos.Posicion, PosicionBicho.Posicion) > 70 * 70)
					{
						//calles largas y avenida pequeñas
						if (Distancia.EsMenorQue(TAngulo.c_45_Ang))
						{
							pLBCI.Inserta(pBicho);
						}
					}
					else
					{
						//calles transitables
						if (Distancia.EsMenorQue(TAngulo.c_90_Ang))
						{
							pLBCI.Inserta(pBicho);
						}
					}
				}

				// Añadimos sus dummies si estan
				if (pBicho.GetDummy() != null && pBicho.GetDummy().EstaActivo() && pBicho.GetDummy().GetEscenario() == PosicionBicho.pSector.GetIndiceEscenario() && pBicho.GetFlagsCursor().IsAnySet(FlagsCursor.GetVal()))
				{
					CDummy pDummy = pBicho.GetDummy();
					// lo añadimos si está en el obelisco de visón
					TAngulo AnguloDistancia = new();
					AnguloDistancia.SetFromVector(pDummy.GetPos().x - PosicionBicho.Posicion.x, pDummy.GetPos().y - PosicionBicho.Posicion.y);
					TAngulo Distancia = Angulo.GetDistancia(AnguloDistancia);

					//si está en el ángulo lo añadimos
					// hay que mirar si es calle transitable o es una calle larga
					if (GlobalMembers.Dist2VectorXY(pDummy.GetPos(), PosicionBicho.Posicion) > 70 * 70)
					{
						//calles largas y avenidas pequeñas
						if (Distancia.EsMenorQue(TAngulo.c_45_Ang))
						{
							pLDCI.Inserta(pDummy);
						}
					}
					else
					{
						//calles transitables
						if (Distancia.EsMenorQue(TAngulo.c_90_Ang))
						{
							pLDCI.Inserta(pDummy);
						}
					}
				}
			}
		}

		// Metemos los bichos preferidos luego empezamos a priotizar aquí.
		for (var it = GetListaBichosSeleccionables().realList.First; it != null; it = it.Next)
		{
			CBicho pBicho = it.Value;
			if (pBicho != null)
			{
				if (pBicho.m_nEscenario == PosicionBicho.pSector.GetIndiceEscenario() && pBicho.GetFlagsCursor().IsAnySet(FlagsCursor.GetVal()))
				{
					// lo añadimos si está en el obelisco de visón
					TAngulo AnguloDistancia = new();
					AnguloDistancia.SetFromVector(pBicho.m_DescPos.Posicion.x - PosicionBicho.Posicion.x,
												  pBicho.m_DescPos.Posicion.y - PosicionBicho.Posicion.y);
					TAngulo Distancia = Angulo.GetDistancia(AnguloDistancia);

					//si está en el ángulo lo añadimos
					// hay que mirar si es calle transitable o es una calle larga
					if (GlobalMembers.Dist2VectorXY(pBicho.m_DescPos.Posicion, PosicionBicho.Posicion) > 70 * 70)
					{
						//calles largas y avenida pequeñas
						if (Distancia.EsMenorQue(TAngulo.c_45_Ang))
						{
							pLBCI.Inserta(pBicho);
						}
					}
					else
					{
						//calles transitables
						if (Distancia.EsMenorQue(TAngulo.c_90_Ang))
						{
							pLBCI.Inserta(pBicho);
						}
					}
				}

				// Añadimos sus dummies si estan
				if (pBicho.GetDummy() != null && pBicho.GetDummy().EstaActivo() && pBicho.GetDummy().GetEscenario() == PosicionBicho.pSector.GetIndiceEscenario() && pBicho.GetFlagsCursor().IsAnySet(FlagsCursor.GetVal()))
				{
					CDummy pDummy = pBicho.GetDummy();
					// lo añadimos si está en el obelisco de visón
					TAngulo AnguloDistancia = new();
					AnguloDistancia.SetFromVector(pDummy.GetPos().x - PosicionBicho.Posicion.x, pDummy.GetPos().y - PosicionBicho.Posicion.y);
					TAngulo Distancia = Angulo.GetDistancia(AnguloDistancia);

					//si está en el ángulo lo añadimos
					// hay que mirar si es calle transitable o es una calle larga
					if (GlobalMembers.Dist2VectorXY(pDummy.GetPos(), PosicionBicho.Posicion) > 70 * 70)
					{
						//calles largas y avenidas pequeñas
						if (Distancia.EsMenorQue(TAngulo.c_45_Ang))
						{
							pLDCI.Inserta(pDummy);
						}
					}
					else
					{
						//calles transitables
						if (Distancia.EsMenorQue(TAngulo.c_90_Ang))
						{
							pLDCI.Inserta(pDummy);
						}
					}
				}
			}
		}
	}

	public void InsertaExplosion(TVector3 Pos, TSector pSector, TTipoExplosion TipoExplosion, CBicho pBichoCreador = null)
	{
		TRegistroTiposExplosion pRegistroTipoExplosion = TRegistroTiposExplosion.GetRegistroTiposExplosion(TipoExplosion);

		float fRadio = pRegistroTipoExplosion.fRadioIni;
		float fRadioFin = pRegistroTipoExplosion.fRadioFin;
		float fAltura = pRegistroTipoExplosion.fAltura;
		float fVelExpans = pRegistroTipoExplosion.fVelExpans;
		uint uDuracion = pRegistroTipoExplosion.uDuracion;

		// El tipo de explosión de granada es especial. Su radio y duración viene ajustado por un parámetro global.
		if (TipoExplosion == TTipoExplosion.EXPLO_GRANADA)
		{
			float RadioGranadaModoDificil = Globals.g_pParametrosGlobales.GetPorIndice_Float_RADIO_GRANADA_MODO_DIFICIL;

			switch (Dificultad.GetNivelDificultadActual())
			{
				// Difficulty 0 and 1 shrink the final radius and scale the duration by the same
				// ratio to the hard radius, so the expansion keeps the same pace. For example, a
				// base duration of 1000 with an easy radius of 150 and a hard radius of 300 gives
				// 150*1000/300 = 500.
				case 0:
					fRadioFin = Globals.g_pParametrosGlobales.GetPorIndice_Float_RADIO_GRANADA_MODO_FACIL;
					// The cast to uint truncates the fraction, and a hard radius of zero would
					// make the division undefined.
					uDuracion = (uint)((fRadioFin * uDuracion) / RadioGranadaModoDificil);
					break;
				case 1:
					fRadioFin = Globals.g_pParametrosGlobales.GetPorIndice_Float_RADIO_GRANADA_MODO_NORMAL;
					uDuracion = (uint)((fRadioFin * uDuracion) / RadioGranadaModoDificil);
					break;
				// On hard the duration stays at its registered value, because the ratio would be
				// 1.
				case 2:
					fRadioFin = RadioGranadaModoDificil;
					break;
				// Any other difficulty value keeps the registered radius and duration unchanged.
				default:
					break;
			}
		}

		// Creamos su descriptor
		CExplosionLogica p_ExplosionLogica = new();
		p_ExplosionLogica.Init(Pos, pSector, fRadio, fRadioFin, fAltura, fVelExpans, uDuracion, TipoExplosion, pBichoCreador);

		// Avisamos a todos los bichos del mundo por si se van a ver afectados por la explosión.
		m_ExplosionesTemporales.Inserta(p_ExplosionLogica);
	}

	public void InsertaExplosionGrafica(TVector3 Pos, TSector pSector, TTipoExplosionGrafica TipoExplosionGrafica)
	{
		// insertamos la explosion gráfica
		TRegistroTiposExplosionGrafica.InsertaExplosionGraficaEnMundo(Pos, pSector, TipoExplosionGrafica);
	}

	public CLinkedListPtr<CExplosionLogica> GetListaExplosiones()
	{
		return m_Explosiones;
	}

	public CBicho GetBichoPorToken(string pszTokenABuscar, bool bAvisarDelError = true)
	{
		CBicho pBicho = null;

		// Si tenemos al SAV_BICHOS, hemos de hacer el GetBicho.
		if (m_pSavBichos != null)
		{
			pBicho = m_pSavBichos.GetBicho(pszTokenABuscar);
		}
		// Sino, hemos de buscar en las listas normales.
		else
		{
			pBicho = m_Bichos.BuscaEnTodos(FuncCompararBichoPorToken, pszTokenABuscar); ;
		}

		return pBicho;
	}

	public CEnte GetEntePorToken(string pszTokenABuscar, bool bAvisarDelError = true)
	{
		CEnte pEnte = null;

		// Si tenemos al SAV_ENTES, hemos de hacer el GetEnte.
		if (m_pSavEntes != null)
		{
			pEnte = m_pSavEntes.GetEnte(pszTokenABuscar);
		}
		// Sino, hemos de buscar en las listas normales.
		else
		{
			for (var it = m_Entes.realList.First; it != null; it = it.Next)
			{
				CEnte pTmpEnte = it.Value;
				if (pTmpEnte != null && Base.strcmp(pTmpEnte.GetToken(), pszTokenABuscar) == 0)
				{
					return pTmpEnte;
				}
			}
		}

		return pEnte;
	}

	/// <summary>
	/// The character wins here when both share a token, which is the reverse of the overload below;
	/// ppEnte is filled only when no character matches.
	/// </summary>
	public void GetEnteOBichoPorToken(string pszTokenABuscar, ref CBicho ppBicho, ref CEnte ppEnte)
	{
		ppEnte = null;
		ppBicho = GetBichoPorToken(pszTokenABuscar, false);

		if (ppBicho == null)
		{
			ppEnte = GetEntePorToken(pszTokenABuscar, false);
		}
	}

	public CReceptorMensajes GetEnteOBichoPorToken(string pszTokenABuscar, bool bAvisarDelError = true)
	{
		// The entity is looked up first, so when a character and an entity share a token, messages
		// go only to the entity.
		CReceptorMensajes pRecMsj = GetEntePorToken(pszTokenABuscar, false); // Buscamos antes el ente, para evitar que se envien a la vez mensajes a bicho y ente con el mismo nombre.

		if (pRecMsj == null)
		{
			pRecMsj = GetBichoPorToken(pszTokenABuscar, false); // Si no está el ente, buscamos el bicho.
		}

		return pRecMsj;
	}

	public CArea GetAreaPorToken(string pszTokenABuscar, bool bAvisarDelError = true)
	{
		for (var it = m_ListaAreas.realList.First; it != null; it = it.Next)
		{
			CArea pArea = it.Value;
			if (pArea != null && Base.strcmp(pArea.GetNombre(), pszTokenABuscar) == 0)
			{
				return pArea;
			}
		}

		return null;
	}

	public CMundoRailes GetMundoRailes()
	{
		return m_pMundoRailes;
	}

	public CIntendencia GetIntendencia()
	{
		return m_pIntendencia;
	}

	public CChivato GetChivato()
	{
		return m_pChivato;
	}

	public CCambiaSectores GetCambiaSectores()
	{
		return m_pCambiaSectores;
	}

	public CGestorSonidosAmbiente GetGestorSonidosAmbiente()
	{
		return m_pGestorSonidosAmbiente;
	}

	public CTrazaLaser GetTrazaLaser()
	{
		return m_pTrazaLaser;
    }

    public CGestorTrazasLaser GetGestorTrazasLaser()
    {
		return m_pGestorTrazasLaser;
    }

    public CLinkedListPtr<CCable> GetListaCables()
	{
		return m_ListaCables;
    }

    public CCable FindCablePorToken(string pszNombre)
	{
		for (var it = m_ListaCables.realList.First; it != null; it = it.Next)
		{
			CCable pCable = it.Value;
			if (Base.strcmp(pCable.GetNombre(), pszNombre) == 0)
			{
				return pCable;
			}
		}

		return null;
	}

	public void EjecutaTodosCables()
	{
		for (var it = m_ListaCables.realList.First; it != null; it = it.Next)
		{
			CCable pCable = it.Value;
			pCable.Run();
		}
	}

	public CLinkedListPtr<CFachada> GetListaFachadas()
	{
		return m_ListaFachadas;
	}

	public CFachada FindFachadaPorId(uint uId)
	{
		return FindFachadaPorId_Interna(uId);
	}

	public CFachada FindFachadaPorIdNoConst(uint uId)
	{
		return FindFachadaPorId_Interna(uId);
	}

	public uint GetNumVisitaFachadas()
	{
		return m_uNumeroVisitaFachada;
	}

	public void ResetVisitaFachadas()
	{
		//los bichos tienen que preguntar cuando no han visitado ya la fachada
		if (m_uNumeroVisitaFachada < uint.MaxValue)
		{
			m_uNumeroVisitaFachada++;
		}
		else //overflow
		{
			// The counter wraps to 1 and every facade is set back to 0, so no facade keeps a stale
			// number that could match a future round.
			m_uNumeroVisitaFachada = 1;
			// hay que resetear todas las visitas de todos los objetos
			m_ListaFachadas_Itter.Init(m_ListaFachadas, true);
			while (!m_ListaFachadas_Itter.IsAtEnd)
			{
				CFachada pFachada = m_ListaFachadas_Itter;
				if (pFachada != null)
				{
					pFachada.SetNumVisita(0);
				}
				m_ListaFachadas_Itter++;
			}
			m_ListaFachadas_Itter.End();
		}
	}

	public CLinkedListPtr<CParedGolpeable> GetListaParedesGolpeables()
	{
		return m_ListaParedesGolpeables;
    }

    public CParedGolpeable FindParedGolpeablePorToken(string pszNombre)
	{
		for (var it = m_ListaParedesGolpeables.realList.First; it != null; it = it.Next)
		{
			CParedGolpeable pParedGolpeable = it.Value;
			if (Base.strcmp(pParedGolpeable.GetName(), pszNombre) == 0)
			{
				return pParedGolpeable;
			}
		}

		return null;
	}

	public void RegistraSectorConBichos(TSector _pSector, TSector _pSectorEscape, uint _uFlagsActivar, uint _uFlagsDesactivar)
	{
		TCambiaFlagsSectorYSacaBichos Sector = new();
		Sector.pSector = _pSector;
		Sector.pSectorEscape = _pSectorEscape;
		Sector.uFlagsActivar = _uFlagsActivar;
		Sector.uFlagsDesactivar = _uFlagsDesactivar;
		m_SectoresCambiaFlagsYSacaBichos.InsUltimo(Sector);
	}

	// Busca el sector de escape registrado. Sino lo encuentra devuelve NULL.
	public TSector GetSectorEscapeDeSectorConBichos(TSector _pSector)
	{
		// Only the first matching registration is used when a sector was registered more than
		// once.
		for (var it = m_SectoresCambiaFlagsYSacaBichos.realList.First; it != null; it = it.Next)
		{
			TCambiaFlagsSectorYSacaBichos pFlags = it.Value;
			if (_pSector == pFlags.pSector)
			{
				return pFlags.pSectorEscape;
			}
		}

		return null;
	}

	public void CambiaFlagsSectoresConBichos()
	{
		if (m_SectoresCambiaFlagsYSacaBichos.Cuenta() != 0)
		{
			CCambiaSectores pCambiaSectores = GetCambiaSectores();

			// Recorremos todos los sectores, desactívamos y activamos todos sus flags
			CLinkedListIterator<TCambiaFlagsSectorYSacaBichos> Iterador = new(m_SectoresCambiaFlagsYSacaBichos, true);
			while (!Iterador.IsAtEnd)
			{
				TCambiaFlagsSectorYSacaBichos pFlags = Iterador;
				pCambiaSectores.DesactivaFlags(pFlags.pSector, pFlags.uFlagsDesactivar);
				pCambiaSectores.ActivaFlags(pFlags.pSector, pFlags.uFlagsActivar);
				// Ya no es necesario avisar a los sonidos FISICO de que llegaron a nuevo sector... ya los desactiva desde el CMundo antes de llamar a esta función...
				Iterador.BorraAct();
			}
		}
	}

	public CLinkedListPtrPlus<CDummy> GetListaDummys()
	{
		return m_ListaDummys;
	}

    public CLinkedListPtrPlus<CDummy> GetListaDummysActivos()
    {
        return m_ListaDummysActivos;
	}

    public CLinkedListPtr<CDummy> GetListaDummysSeleccionables()
    {
        return m_ListaDummysSeleccionables;
	}

	public int InsertaDummy(CDummy pDummy)
	{
		// Se asume que todos los dummies que se desean insertar en el mundo son válidos
		int iError = 1;

		// Nothing happens if the decoy is already in the world, so it is never added twice to the
		// main list.
		if ((pDummy != null) && pDummy.IsOk() && !pDummy.EstaEnMundo())
		{
			//insertamos el dummy en la lista de dummys del mundo
			iError = 0;
			m_ListaDummys.Inserta(pDummy);
			pDummy.SetEstaEnMundo(true);
		}

        return (iError);
    }

    public int DesInsertaDummy(CBicho pBicho)
	{
		int iError = 1;
		CDummy pDummy = pBicho.GetDummy();

		if (pDummy != null)
		{
			iError = DesInsertaDummy(pDummy);
		}

		return (iError);
	}

	public int DesInsertaDummy(CDummy pDummy)
	{
		int iError = 1;

		// The return value stays 1 even after a successful removal, so callers cannot use it to
		// tell success from failure.
		if ((pDummy != null) && pDummy.IsOk() && pDummy.EstaEnMundo())
		{
			//sacamos el dummy de la lista de dummys del mundo
			m_ListaDummys.Saca(pDummy);
			pDummy.SetEstaEnMundo(false);
		}

		return (iError);
	}

	public CDummy FindDummyPorBicho(CBicho pBicho)
	{
		return m_ListaDummys.BuscaEnTodos(FuncCompararDummyPorBicho, pBicho);
	}

	public int InsertaDummyEnMundo(CDummy pNuevoDummy)
	{
		int iError = 1;

		// This overload skips the already-in-world check and also adds the decoy to the active
		// list without calling SetActivo.
		if ((pNuevoDummy != null) && pNuevoDummy.IsOk())
		{
			//insertamos el dummy en la lista de dummys del mundo
			m_ListaDummys.Inserta(pNuevoDummy);

			//insertamos el dummy en la lista de dummys activo del mundo
			m_ListaDummysActivos.Inserta(pNuevoDummy);

			pNuevoDummy.SetEstaEnMundo(true);
			iError = 0;
		}

		return (iError);
	}

	public int ActivaDummy(CDummy pDummy)
	{
		int iError = 1;

		if ((pDummy != null) && pDummy.IsOk() && pDummy.EstaEnMundo() && !pDummy.EstaActivo())
		{
			//insertamos el dummy en la lista de seleccionables si es seleccionable
			pDummy.GetBicho().SetDummySeleccionable(true);

			iError = 0;

			m_ListaDummysActivos.Inserta(pDummy);
			// Es necesario actualizar esto porque nos llaman muchos FISICOS del cine que antes que... :(
			m_ListaDummysActivos.Actualiza();

			pDummy.SetActivo(true);
		}

		return (iError);
	}

	public int DesactivaDummy(CDummy pDummy)
	{
		int iError = 1;

		if ((pDummy != null)
			&& pDummy.IsOk()
			&& pDummy.EstaEnMundo()
			&& pDummy.EstaActivo())
		{
			// Si el dummy es seleccionable, lo que hacemos es muy sencillo, lo sacamos de la lista
			// de dummys disponibles para el jugador.

			// Desinsertamos el dummy de la lista de seleccionables
			if (pDummy.GetSeleccionable())
			{
				pDummy.GetBicho().SetDummySeleccionable(false);
			}

			// Desinsertamos el dummy de la lista de dummys activos
			iError = DesinsertaDummyDeLista(pDummy, m_ListaDummysActivos);

			if (iError == 0)
			{
				pDummy.SetActivo(false);
				m_ListaDummysActivos.Actualiza();
			}
		}

		return (iError);
	}

	public int DesInsertaDummyDeMundo(CDummy pDummy)
	{
		int iError = 1;

		// This skips the IsOk check, and the return value stays 1 in every case.
		if ((pDummy != null) && pDummy.EstaEnMundo())
		{
			// Desinsertamos el dummy de la lista de dummys total
			DesinsertaDummyDeLista(pDummy, m_ListaDummys);
			pDummy.SetEstaEnMundo(false);

			// Desinsertamos el dummy de la lista de dummys activo si es activo
			if (pDummy.EstaActivo())
			{
				DesinsertaDummyDeLista(pDummy, m_ListaDummysActivos);
				m_ListaDummysActivos.Actualiza();
				pDummy.SetActivo(false);
			}
		}

		return (iError);
	}

	//resetear las visitas de los bichos
	public void ResetVisitaBichos()
	{
		// Optimización
		//
		// El reset visita de los bichos pasa de ser OOOO(nºBichos * nºPasos) a ser una comprobación que se hace sobre
		// el m_uNumeroVisitaBichos. Si el valor ha llegado a su valor máximo entonces se ejecuta el reset real de los bichos.
		if (IsOverFlow_ResetVisitaBichos())
		{
			ResetVisitaBichos_Siguiente();
		}
		else //overflow
		{
			ResetVisitaBichos_OverFlow();
		}
	}

	// Signinifica pasar de una ronda a otra.
	public void ResetVisitaBichos_Siguiente()
	{
		m_uNumeroVisitaBichos++;
	}

	// Significa que estamos en el umbral de la primera ronda
	public void ResetVisitaBichos_OverFlow()
	{
		// Restarting at 1 rather than 0 keeps the new round distinct from the 0 written into every
		// character below, so none of them reads as already visited.
		m_uNumeroVisitaBichos = 1;

		//Recorremos todos los bichos para marcarlos como que no visitados
		for (var it = m_Bichos.realList.First; it != null; it = it.Next)
		{
			CBicho pBicho = it.Value;
			if (pBicho != null)
			{
				pBicho.SetVisitaNum(0);
			}
		}
	}

	public uint GetVisitaActualBichos()
	{
		return m_uNumeroVisitaBichos;
	}

	public bool IsOverFlow_ResetVisitaBichos()
	{
		// Returns true while the character counter is below uint.MaxValue, so the next round can
		// take the next number; at the maximum the full reset runs instead.
		return m_uNumeroVisitaBichos < uint.MaxValue;
	}

	public CGestorSonidosLogicos GetpSonidosLogicos()
	{
		return m_pSonidosLogicos;
	}

	public CGestorSonidosFisicos GetpSonidosFisicos()
	{
		return m_pSonidosFisicos;
	}


	public int CalculaPuntoAccesoParaDesenrollarEscala(TPared pPared, TVector3 pPosPared, ref TVector3 pDestPos, ref TSector ppDestSector)
	{
		TAngulo pDestAngulo = new();

        // The angle result is discarded; only the position and sector reach the caller.
        return CalculaPuntoAccesoParaDesenrollarEscala(pPared, pPosPared, ref pDestPos, ref ppDestSector, ref pDestAngulo);
    }

	public int CalculaPuntoAccesoParaDesenrollarEscala(TPared pPared, TVector3 pPosPared, ref TVector3 pDestPos, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int iError = 1;

		TVector2 VEProy = new();

        TPared pParedGemela = pPared != null ? pPared.GetGemela() : null;

        if (IsOk()
			&& (pParedGemela != null)
			&& (pPared.PuedeDesplegarEscala(pPosPared, true)))
		{
			// Calculamos el punto exacto de separación en la pared ya sea por medio o en algún extremo translado naturalmente
			TVector2 VPos = new(pPosPared.x, pPosPared.y);
			TVector2 VParedNormal = new(-pParedGemela.VecPared.y, pParedGemela.VecPared.x);
			UtilGeometry.GEOM_CalcProyeccionPuntoSobreSegmento(VPos, pParedGemela.GetCoordInicial(), pParedGemela.GetCoordFinal(), ref VEProy, 0f);
			// Dist2Vector is squared, so 100 means a projection within 10 units of an end. Near
			// both ends the wall is short, and the middle is used.
			bool bExtInicio = GlobalMembers.Dist2Vector(VEProy, pParedGemela.GetCoordInicial()) < 100.0f;
			bool bExtFin = GlobalMembers.Dist2Vector(VEProy, pParedGemela.GetCoordFinal()) < 100.0f;

			// Si estamos al principio y al final quitamos el doce por doce
			if (bExtInicio && bExtFin)
			{
				GlobalMembers.AddVector(ref VEProy, pParedGemela.GetCoordInicial(), pParedGemela.GetCoordFinal());
				GlobalMembers.ScaleVector(ref VEProy, VEProy, 0.5f);
			}
			else if (bExtInicio || bExtFin)
			{
				TVector2 VVars = new();
				float fTranslate;
				GlobalMembers.SubVector(ref VVars, pParedGemela.GetCoordFinal(), pParedGemela.GetCoordInicial());
				GlobalMembers.NormalizeVector(ref VVars);
				if (bExtInicio)
				{
					VEProy = pParedGemela.GetCoordInicial();
					fTranslate = 10.0f;
				}
				else
				{
					VEProy = pParedGemela.GetCoordFinal();
					fTranslate = -10.0f;
				}
				GlobalMembers.ScaleVector(ref VVars, VVars, fTranslate);
				GlobalMembers.AddVector(ref VEProy, VEProy, VVars);
			}

			// Calculamos la salida del sector teniendo en cuenta la propagación por Valla. Lanzamos un rayo recto
			float fLambda;
			TPared pParedSalidaSector = null;
			// On a fence sector, a ray goes out along the wall normal to the far side. If it finds
			// no exit wall, the result stays at error.
			if (pParedGemela.GetSector().EsSectorValla())
			{
				fLambda = pParedGemela.GetSector().GetMapa().GetLambdaSalidaSector(pParedGemela.GetSector(), VEProy, VParedNormal, ref pParedSalidaSector);
				if (pParedSalidaSector != null)
				{
					GlobalMembers.ScaleVector(ref VParedNormal, VParedNormal, fLambda);
					GlobalMembers.AddVector(ref VEProy, VEProy, VParedNormal);
					iError = 0;
				}
			}
			else
			{
				iError = 0;
			}

			if (iError == 0)
			{
				// Determinamos el sector destino y la posición con salida válida en valla
				if (pParedGemela.GetSector().EsSectorValla())
				{
					// The exit wall's twin is used here so the point is pushed off it on the far
					// side of the fence.
					DefsMotores.SeparaParedSinSalirseDelSector(pParedSalidaSector.GetGemela(), VEProy, 10.0f, ref pDestPos);
				}
				else
				{
					DefsMotores.SeparaParedSinSalirseDelSector(pParedGemela, VEProy, 10.0f, ref pDestPos);
				}
				ppDestSector = pParedGemela.GetSector().EsSectorValla() ? pParedSalidaSector.GetOtroSector() : pParedGemela.GetSector();

				// Calculamos el angulo destino de la entidad
				TVector2 VVars = new();
				TVector2 VDir = new();
				// The destination angle is (dy, -dx) of the wall, which is perpendicular to it.
				GlobalMembers.SubVector(ref VVars, pParedGemela.GetCoordFinal(), pParedGemela.GetCoordInicial());
				VDir.x = VVars.y;
				VDir.y = -VVars.x;
				pDestAngulo.SetFromVector(VDir.x, VDir.y);
			}
		}

		return iError;
	}

	public int CalculaPuntoAccesoParaEnrollarEscala(CBicho pEscala, ref TVector3 pDestPos, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int iError = 1;

		TVector2 VEProy = new();
		TVector2 VPos = new();
		TVector2 VVars = new();
		TVector2 VDir = new();

		TInfoEscala pInfo = pEscala != null ? ((TInfoEscala)pEscala.GetInfoEspecial()) : null;
		TPared pPareBaja = pInfo != null ? pInfo.GetParedBajada() : null;
		TPared pPareSub = pInfo != null ? pInfo.GetParedSubida() : null;

		if (IsOk()
			&& (pPareSub != null)
			&& (pPareBaja != null)
			&& !pInfo.HayAlguienEnLaEscala())
		{
			// A ladder can be rolled up if the upper wall allows it, or if it is a sheet ladder
			// that does not reach the ground.
			if (pPareSub.PuedeRecogerEscala() || (pInfo.EsSabana() && !pInfo.GetTocaSuelo()))
			{
				// Calculamos el punto exacto de separación en la pared ya sea por medio o en algún extremo translado naturalmente
				VPos = new(pEscala.m_DescPos.Posicion.x, pEscala.m_DescPos.Posicion.y);
				TVector2 VParedNormal = new(-pInfo.GetParedBajada().VecPared.y, pInfo.GetParedBajada().VecPared.x);
				UtilGeometry.GEOM_CalcProyeccionPuntoSobreSegmento(VPos, pPareBaja.GetCoordInicial(), pPareBaja.GetCoordFinal(), ref VEProy, 0f);
				bool bExtInicio = GlobalMembers.Dist2Vector(VEProy, pPareBaja.GetCoordInicial()) < 100.0f;
				bool bExtFin = GlobalMembers.Dist2Vector(VEProy, pPareBaja.GetCoordFinal()) < 100.0f;

				// Si estamos al principio y al final quitamos el doce por doce
				if (bExtInicio && bExtFin)
				{
					GlobalMembers.AddVector(ref VEProy, pPareBaja.GetCoordInicial(), pPareBaja.GetCoordFinal());
					GlobalMembers.ScaleVector(ref VEProy, VEProy, 0.5f);
				}
				else if (bExtInicio || bExtFin)
				{
					GlobalMembers.SubVector(ref VVars, pPareBaja.GetCoordFinal(), pPareBaja.GetCoordInicial());
					GlobalMembers.NormalizeVector(ref VVars);
					float fTranslate;
					if (bExtInicio)
					{
						VEProy = pPareBaja.GetCoordInicial();
						fTranslate = 10.0f;
					}
					else
					{
						VEProy = pPareBaja.GetCoordFinal();
						fTranslate = -10.0f;
					}
					GlobalMembers.ScaleVector(ref VVars, VVars, fTranslate);
					GlobalMembers.AddVector(ref VEProy, VEProy, VVars);
				}

				// Calculamos la salida del sector teniendo en cuenta la propagación por Valla. Lanzamos un rayo recto
				float fLambda;
				TPared pParedSalidaSector = null;
				if (pInfo.EstaDesplegadaSobreValla())
				{
					fLambda = pInfo.GetParedBajada().GetSector().GetMapa().GetLambdaSalidaSector(pInfo.GetParedBajada().GetSector(), VEProy, VParedNormal, ref pParedSalidaSector);
					if (pParedSalidaSector != null)
					{
						GlobalMembers.ScaleVector(ref VParedNormal, VParedNormal, fLambda);
						GlobalMembers.AddVector(ref VEProy, VEProy, VParedNormal);
						iError = 0;
					}
				}
				else
				{
					iError = 0;
				}

				if (iError == 0)
				{
					// Determinamos el sector destino y la posición con salida válida en valla
					if (pInfo.EstaDesplegadaSobreValla())
					{
						DefsMotores.SeparaParedSinSalirseDelSector(pParedSalidaSector.GetGemela(), VEProy, 10.0f, ref pDestPos);
					}
					else
					{
						DefsMotores.SeparaParedSinSalirseDelSector(pInfo.GetParedBajada(), VEProy, 10.0f, ref pDestPos);
					}
					ppDestSector = pInfo.EstaDesplegadaSobreValla() ? pParedSalidaSector.GetOtroSector() : pInfo.GetParedBajada().GetSector();

					// Calculamos el angulo destino de la entidad
					GlobalMembers.SubVector(ref VVars, pInfo.GetParedBajada().GetCoordFinal(), pInfo.GetParedBajada().GetCoordInicial());
					VDir.x = VVars.y;
					VDir.y = -VVars.x;
					pDestAngulo.SetFromVector(VDir.x, VDir.y);
				}
			}
		}

		return iError;
	}

	// Desenrolla la escala dada sobre la pared y envía un mensaje a la escala para que establezca su sector y realice el movimiento de desenrollado
	public int DesenrollaEscalaEnPared(TPared pPared, CBicho pBicho, CBicho pEscala, TVector3 pPos)
	{
		TReposicionadoEscala ReposEscala = new();
		int iError = 1;
		TVector2 v2PosFinal = new();
		TVector2 EDelta = new();
		TVector2 VVars = new();
		float fLerpEscala = 0.0f;
		float fPosZ;
		TPared pPareGemela = pPared != null ? pPared.GetGemela() : null;

		if (  (pPared != null)
			&& (pBicho != null)
			&& (pEscala != null)
			&& (pPareGemela != null)
			&& (pPared.PuedeDesplegarEscala(pPos, false)))
		{
			if ((  pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA)
				|| (pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE) 
				|| (pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_SABANA))
			{
				// Calculamos el punto exacto de separación en la pared ya sea por medio o en algún extremo translado naturalmente
				TVector2 VPos = new(pBicho.m_DescPos.Posicion.x, pBicho.m_DescPos.Posicion.y);
				VVars = pPared.GetCoordInicial();
				EDelta = pPared.GetCoordFinal();
				// fLerpEscala is the fraction along the wall where the character's position
				// projects. It sets the height between the twin wall's start and end heights, so
				// 0.25 between heights 0 and 400 gives 100.
				UtilGeometry.GEOM_CalcProyeccionPuntoSobreSegmento(VPos, VVars, EDelta, ref v2PosFinal, 0f, ref fLerpEscala);
				fPosZ = pPareGemela.GetZInicial() + (fLerpEscala * (pPareGemela.GetZFinal() - pPareGemela.GetZInicial()));

				// Le enviamos un mensaje a la escala para que se desenrolle
				ReposEscala.pPared = pPareGemela;
				ReposEscala.v3PosEnPared = new(v2PosFinal.x, v2PosFinal.y, fPosZ);
				// The unroll message is sent before the one telling the ladder it is being stood
				// on.
				pEscala.RecibeMensaje(TMensaje.MSG_REPOSICIONAESCALA, ReposEscala);
				pEscala.RecibeMensaje(TMensaje.MSG_DESENROLLATE, pBicho);

				iError = 0;
			}
		}

		return iError;
	}

	// ordena a una escala que se enrolle en el bicho si es posible y pertinente
	public int EnrollarEscalaDePared(CBicho pEscala, CBicho pBicho)
	{
		int iError = 1;
		TInfoEscala pInfoEspecial = pEscala != null ? (TInfoEscala)pEscala.GetInfoEspecial() : null;

		if ((pEscala != null) && (pBicho != null))
		{
			// A plain ladder type can be unrolled on a wall but is never rolled back up.
			if ((pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE) || (pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_SABANA))
			{
				if (pInfoEspecial != null && pInfoEspecial.EstaDesplegada() && !pInfoEspecial.HayAlguienEnLaEscala())
				{
					pEscala.RecibeMensaje(TMensaje.MSG_ENROLLATE, pBicho);
					iError = 0;
				}
			}
		}
		return iError;
	}

	// ordena a una escala que se desenrolle por la ventana si es posible y pertinente
	public int DesenrollaEscalaPorVentana(CBicho pBicho, CBicho pVentana, CBicho pEscala)
	{
		TReposicionadoEscalaEnVentana ReposicionadoVentana = new();
		TInfoVentana pInfoVentana = pVentana != null ? (TInfoVentana)pVentana.GetInfoEspecial() : null;
		int iError = 1;

		if (  (pBicho != null)
			&& (pInfoVentana != null)
			&& (pInfoVentana.PuedeDesenrollarEscala())
			&& (pEscala != null))
		{
			if ((pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE) || (pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_SABANA))
			{
				// Generamos un mensaje para desplegar la escala que busca el NPC por medio de la ventana
				ReposicionadoVentana.pVentana = pVentana;			
				pEscala.RecibeMensaje(TMensaje.MSG_REPOSICIONAESCALA_EN_VENTANA, ReposicionadoVentana);
				pEscala.RecibeMensaje(TMensaje.MSG_DESENROLLATE, pBicho);
				iError = 0;
			}
		}
		return iError;
	}

	public int EnrollarEscalaDeVentana(CBicho pBicho, CBicho pVentana, CBicho pEscala)
	{
		TInfoEscala pInfoEspecial = pEscala != null ? (TInfoEscala)pEscala.GetInfoEspecial() : null;
		int iError = 1;

		if ((pEscala != null) && (pBicho != null))
		{
			// TPB_ESCALA_ENROLLABLE is tested twice, so only the roll-up and sheet types pass this
			// check.
			if ((pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE) || (pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE) || (pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_SABANA))
			{
				if ((pInfoEspecial != null) && pInfoEspecial.EstaDesplegada() && !pInfoEspecial.HayAlguienEnLaEscala())
				{
					pEscala.RecibeMensaje(TMensaje.MSG_ENROLLATE, pBicho);
					iError = 0;
				}
			}
		}
		return iError;
	}

	public bool ActivaEscala(CBicho pEscala)
	{
		return m_pGestorEscalas.ActivaEscala(pEscala);
	}

	public bool DesactivaEscala(CBicho pEscala)
	{
		return m_pGestorEscalas.DesactivaEscala(pEscala);
	}
}
